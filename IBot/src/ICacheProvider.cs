/*
 * A named byte store that Cachable uses to write, read and drop payloads; each Try method reports
 * whether it succeeded.
 */
namespace IBot
{
    public interface ICacheProvider
    {
        bool TryStore(string name, byte[] data);
        bool TryRetrieve(string name, out byte[] data);
        bool TryRemove(string name);
    }
}
