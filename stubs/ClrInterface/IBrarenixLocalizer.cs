// Stand-in for the native host's interop assembly (ClrInterface): the host's translation of the
// plug-in's texts.
namespace ClrInterface
{
    public interface IBrarenixLocalizer
    {
        // The host's text for text, or null when the host has none.
        string Localize(string text);
    }
}
