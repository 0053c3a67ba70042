using System;
using PrivateSmartHeap;
using Xunit;

namespace Enterprise.Tests.PrivateSmartHeapTests
{
    public class ManagedInitTests
    {
        [Fact]
        public void ConstructingInitialisesTheHeapAndOnlyDisposeResetsIt()
        {
            var init = new ManagedInit();
            Assert.True(Module1.Initialised);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.True(Module1.Initialised);
            init.Dispose();
            Assert.False(Module1.Initialised);
            GC.KeepAlive(init);
        }
    }
}
