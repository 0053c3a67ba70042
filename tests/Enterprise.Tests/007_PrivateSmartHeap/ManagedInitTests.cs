/*
 * Checks that constructing ManagedInit sets Module1.Initialised. Collecting an undisposed instance
 * must leave it set, and only Dispose clears it.
 */
using System;
using System.Runtime.CompilerServices;
using PrivateSmartHeap;
using Xunit;

namespace Enterprise.Tests.PrivateSmartHeapTests
{
    public class ManagedInitTests
    {
        // An instance dropped without Dispose: collecting it must leave the heap initialised.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Abandon()
        {
            new ManagedInit();
        }

        [Fact]
        public void ConstructingInitialisesTheHeapAndOnlyDisposeResetsIt()
        {
            // Abandon is kept out of line so that no local in this frame keeps the instance alive
            // during GC.Collect.
            Abandon();
            Assert.True(Module1.Initialised);
            GC.Collect();
            // Waiting lets any finalizer run before Initialised is checked again.
            GC.WaitForPendingFinalizers();
            Assert.True(Module1.Initialised);

            new ManagedInit().Dispose();
            Assert.False(Module1.Initialised);
        }
    }
}
