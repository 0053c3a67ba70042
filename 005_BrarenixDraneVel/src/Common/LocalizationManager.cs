using ClrInterface;

namespace Brarenix.DraneVel.Common
{
    /// <summary>
    /// Translates the plug-in's texts through the host's localizer, which BrarenixLoader.Initialized
    /// sets. Texts the host does not translate come back with their "(*v*)" marker removed.
    /// </summary>
    public class LocalizationManager
    {
        private const string Marker = "(*v*)";

        private static readonly LocalizationManager instance = new LocalizationManager();

        public static LocalizationManager Instance
        {
            get { return instance; }
        }

        public IBrarenixLocalizer Localizer { get; set; }

        public string LocalizeString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            string localized = Localizer != null ? Localizer.Localize(text) : null;
            return string.IsNullOrEmpty(localized) ? text.Replace(Marker, "") : localized;
        }
    }
}
