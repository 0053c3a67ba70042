// Stand-in for the native side of the private heap library (its global functions, "Module1"),
// which can't be had. It keeps only the state ManagedInit drives: whether the heap is initialised.
namespace PrivateSmartHeap
{
    internal static class Module1
    {
        internal static bool Initialised { get; private set; }

        internal static void VoidInitialise()
        {
            Initialised = true;
        }

        internal static void Reset()
        {
            Initialised = false;
        }
    }
}
