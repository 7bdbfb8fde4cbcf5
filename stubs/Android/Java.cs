// Stand-in for Mono.Android's Java bindings (Java.Lang, Java.Lang.Reflect, Java.IO, Javax.Net): the base
// object, class handles over .NET types and field reflection over .NET fields.
using System;
using System.Reflection;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public Class Class => Class.FromType(GetType());
		public virtual void Dispose() { }
	}

	public class Class : Object
	{
		public Type Type { get; private set; }
		public static Class FromType(Type type) => new Class { Type = type };

		public Reflect.Field GetDeclaredField(string name)
		{
			var f = Type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f == null) throw new MissingFieldException(Type.FullName, name);
			return new Reflect.Field(f);
		}
	}
}

namespace Java.Lang.Reflect
{
	public class Field : Object
	{
		readonly FieldInfo info;
		public Field(FieldInfo info) { this.info = info; }
		/// <summary>Non-public fields may be written only while this is true, as in Java.</summary>
		public bool Accessible { get; set; }

		public void SetBoolean(Object obj, bool value)
		{
			if (!Accessible && !info.IsPublic) throw new FieldAccessException(info.Name);
			info.SetValue(obj, value);
		}
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
		public string AbsolutePath { get; }
	}

	public class FileDescriptor : Java.Lang.Object
	{
		public string Path { get; internal set; }
	}
}

// Namespaces the app imports without naming a type from them.
namespace Javax.Net { internal class Anchor { } }
namespace Javax.Net.Ssl { internal class Anchor { } }
