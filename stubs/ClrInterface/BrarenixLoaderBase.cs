// Stand-in for the native host's interop assembly (ClrInterface): the base of the plug-in object the
// host creates. The host names its ini file (m_iniPath) before calling Initialized, then hands each
// user action to Event. The loader is also the host's settings store, backed by that ini file, its
// generic callback and its localizer, which hands texts to the host's m_localize when the host sets it.
namespace ClrInterface
{
    public abstract class BrarenixLoaderBase : IBrarenixPersistentStore, IBrarenixGenericCallback, IBrarenixLocalizer
    {
        public delegate string LocalizeCallback(string text);

        public string m_iniPath;
        public LocalizeCallback m_localize;

        public virtual void Initialized()
        {
        }

        public virtual bool Event(ClrEvent evt)
        {
            return false;
        }

        // False when the host named no ini file or the key is missing or empty.
        public bool Read(string section, string key, out string value)
        {
            value = string.IsNullOrEmpty(m_iniPath) ? "" : new IniFile(m_iniPath).Read(key, section);
            return value.Length > 0;
        }

        public void Write(string section, string key, string value)
        {
            if (!string.IsNullOrEmpty(m_iniPath))
                new IniFile(m_iniPath).Write(key, value, section);
        }

        public string Localize(string text)
        {
            return m_localize != null ? m_localize(text) : null;
        }
    }
}
