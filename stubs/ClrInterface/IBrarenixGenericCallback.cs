// Stand-in for the native host's interop assembly (ClrInterface): the host's callback object that
// the plug-in hands on with the windows it parents to the host. The plug-in calls nothing on it.
namespace ClrInterface
{
    public interface IBrarenixGenericCallback
    {
    }
}
