/*
 * Lets a subclass that names itself as T write and read itself as one protobuf message with a
 * fixed 32-bit length prefix. Errors are turned into false on write and null on read instead of
 * exceptions.
 */
using System;
using System.IO;
using ProtoBuf;

namespace IBot.DTO
{
    public abstract class Report<T> where T : Report<T>
    {
        public bool Serialize(string path)
        {
            Stream stream = null;
            try
            {
                // An exception from opening the file propagates, because only the serializer call
                // catches exceptions.
                stream = File.OpenWrite(path);
                return Serialize(stream);
            }
            finally
            {
                stream?.Close();
            }
        }

        public bool Serialize(Stream stream)
        {
            try
            {
                // The cast holds because each subclass passes itself as T, as CoinSummary and
                // Summary do.
                Serializer.SerializeWithLengthPrefix(stream, (T)this, PrefixStyle.Fixed32);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static T Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return Deserialize(stream);
            }
        }

        public static T Deserialize(Stream stream)
        {
            try
            {
                // Reading must use the same Fixed32 prefix style that Serialize wrote, or the
                // length is misread.
                return Serializer.DeserializeWithLengthPrefix<T>(stream, PrefixStyle.Fixed32);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
