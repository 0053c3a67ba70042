// Stand-in for the native host's interop assembly (ClrInterface): the base of every event the host
// hands to the plug-in's BrarenixLoaderBase.Event.
namespace ClrInterface
{
    public class ClrEvent
    {
    }
}
