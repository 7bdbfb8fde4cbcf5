/*
 * Keeps values as MessagePack files in a Cacher folder under the app data directory, one file per
 * key, with the key passed through Shuffle(420) as the file name. The static TryStore, TryRetrieve
 * and TryRemove work directly on the files and report failure as false. Get and AddOrUpdate wrap
 * them for ILocalStorageProvider, through which DI serves the class as one shared instance.
 */
using MsgPack;
using MsgPack.Serialization;
using System;
using System.IO;
using PelneVan.Core;

namespace telrizo.FOMO.Core
{
    public class MsgPackCacher:ILocalStorageProvider, IInjectable
    {
        /// <summary>
        /// The path is resolved and the folder created on every access, so a deleted folder is
        /// recreated before the next read or write.
        /// </summary>
        public static string DirPath
        {
            get
            {
                var p = Path.Combine(DI.Resolve<IGetDataDir>().Work(), "Cacher");
                if (!Directory.Exists(p))
                    Directory.CreateDirectory(p);
                return p;
            }
        }

        public static object locker = new object();
        public static bool TryStore(string key, object data)
        {
            // Null is never written, so storing null leaves any earlier value in place.
            if (data == null)
                return false;
            try
            {
                key = key.Shuffle(420);
                lock (locker)
                {
                    // Serialized by runtime type, while TryRetrieve reads by T; a value stored as
                    // one type must be read back as the same type.
                    var sz = MessagePackSerializer.Get(data.GetType());
                    var ms = new MemoryStream();
                    sz.Pack(ms, data);
                    ms.Position = 0;
                    var bts = new byte[ms.Length];
                    var ind = 0;
                    // Read may return fewer bytes than asked for, so the loop keeps copying until
                    // all ms.Length bytes are in bts.
                    while (ind < ms.Length)
                        ind += ms.Read(bts, ind, Convert.ToInt32(ms.Length) - ind);
                    File.WriteAllBytes(Path.Combine(DirPath, key), bts);
                    return true;
                }
            }
            catch (Exception ex)
            {
                CoreApp.doCatch(ex);
                return false;
            }
        }

        public static bool TryRetrieve<T>(string key, out T data)
        {
            data = default;
            try
            {
                key = key.Shuffle(420);
                lock (locker)
                {
                    var fn = Path.Combine(DirPath, key);
                    if (!File.Exists(fn))
                        return false;
                    var bts = File.ReadAllBytes(fn);
                    // An empty file counts as absent.
                    if (bts != null && bts.Length == 0)
                        return false;
                    var sz = MessagePackSerializer.Get<T>();
                    var ms = new MemoryStream(bts);
                    data = sz.Unpack(ms);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Unreadable data or a type mismatch ends here; data stays at default, and the
                // error is shown only in debug mode.
                CoreApp.doCatch(ex);
                return false;
            }
        }

        public static bool TryRemove(string key)
        {
            try
            {
                key = key.Shuffle(420);
                var fn = Path.Combine(DirPath, key);
                if (!File.Exists(fn))
                    return false;
                File.Delete(fn);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public T Get<T>(string key, T dflt = default)
        {
            // TryRetrieve sets its out value to default before trying, so dflt is returned
            // explicitly on failure.
            var rs = dflt;
            if (TryRetrieve<T>(key, out rs))
                return rs;
            return dflt;
        }

        public void AddOrUpdate(string key, object val)
        {
            TryStore(key, val);
        }
    }
}
