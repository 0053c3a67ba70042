using Brarenix.DraneVel.Common;

namespace Brarenix.DraneVel.Utilities
{
    /// <summary>
    /// The Forms' name for localizing a text; it hands on to LocalizationManager.
    /// </summary>
    public static class Translator
    {
        public static string Translate(string text)
        {
            return LocalizationManager.Instance.LocalizeString(text);
        }
    }
}
