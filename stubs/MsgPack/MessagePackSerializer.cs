// Stand-in for MsgPack.Cli's MsgPack.Serialization.MessagePackSerializer (Get<T>() / Get(Type), Pack, Unpack),
// written from the app's calls; the bytes are made and read by the MessagePack package.
using System;
using System.IO;
using global::MessagePack;
using global::MessagePack.Resolvers;

namespace MsgPack.Serialization
{
	/// <summary>
	/// Serializes the public members of any type (no attributes needed). DateTime values keep their
	/// Kind, so a value reads back as it was written.
	/// </summary>
	public class MessagePackSerializer
	{
		static readonly MessagePackSerializerOptions Options = MessagePackSerializerOptions.Standard
			.WithResolver(CompositeResolver.Create(NativeDateTimeResolver.Instance, ContractlessStandardResolver.Instance));

		readonly Type _type;

		internal MessagePackSerializer(Type type)
		{
			_type = type;
		}

		public static MessagePackSerializer<T> Get<T>() => new MessagePackSerializer<T>();

		public static MessagePackSerializer Get(Type targetType) => new MessagePackSerializer(targetType);

		public void Pack(Stream stream, object objectTree)
			=> global::MessagePack.MessagePackSerializer.Serialize(_type, stream, objectTree, Options);

		protected object UnpackObject(Stream stream)
			=> global::MessagePack.MessagePackSerializer.Deserialize(_type, stream, Options);
	}

	public class MessagePackSerializer<T> : MessagePackSerializer
	{
		internal MessagePackSerializer() : base(typeof(T))
		{
		}

		public T Unpack(Stream stream) => (T)UnpackObject(stream);
	}
}
