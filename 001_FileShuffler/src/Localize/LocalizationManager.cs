namespace Brarenix.Localize
{
    /// <summary>
    /// Localises this program's texts. FileShuffler carries no translations, so a text comes back
    /// as written, with its "(*v*)" marker removed.
    /// </summary>
    public static class LocalizationManager
    {
        public static string Localize(string text)
        {
            return text == null ? null : text.Replace("(*v*)", "");
        }
    }
}
