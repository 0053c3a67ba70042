// Stand-in for the native host's interop assembly (ClrInterface): the host's settings store, read
// and written by section and key.
namespace ClrInterface
{
    public interface IBrarenixPersistentStore
    {
        bool Read(string section, string key, out string value);

        void Write(string section, string key, string value);
    }
}
