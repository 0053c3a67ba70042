/*
 * Exercises PortConnectionList as an ordered list whose items are compared by value. The tests
 * cover single-item and range operations, and check that bad indexes, counts, null items and a
 * capacity below the count throw without changing the list. Port builds items, and Ips reduces a
 * list to its peer addresses for comparison.
 */
using System;
using System.Linq;
using BelviVio.ControlEnum;
using Xunit;

namespace Enterprise.Tests.ControlEnum
{
    // The list rules live in the native SyriTra library (the stand-in in stubs/SyriTra).
    public class PortConnectionListTests
    {
        private static PortConnection Port(string ip, int port)
        {
            // controllerPort is always port + 1, so a test can recover the port it passed by
            // subtracting one.
            return new PortConnection { peerIp = ip, peerPort = port, controllerPort = port + 1 };
        }

        private static string[] Ips(PortConnectionList list)
        {
            return list.Select(p => p.peerIp).ToArray();
        }

        [Fact]
        public void AddInsertAndRemoveKeepTheOrderAndCompareByValue()
        {
            var list = new PortConnectionList();
            list.Add(Port("10.0.0.1", 23));
            list.Add(Port("10.0.0.3", 23));
            list.Insert(1, Port("10.0.0.2", 24));
            // Index 3 equals Count here, so this insert appends.
            list.Insert(3, Port("10.0.0.4", 25));

            Assert.Equal(new[] { "10.0.0.1", "10.0.0.2", "10.0.0.3", "10.0.0.4" }, Ips(list));
            Assert.Equal(25, list[3].controllerPort - 1);
            // A newly built item with equal values is found, so matching does not depend on
            // reference identity.
            Assert.Equal(2, list.IndexOf(Port("10.0.0.3", 23)));
            // Only the port differs (24 against 23), which is enough for the item not to match.
            bool found = list.Contains(Port("10.0.0.3", 24));
            Assert.False(found);

            Assert.True(list.Remove(Port("10.0.0.2", 24)));
            // Remove returns false, not an exception, once the item is gone.
            Assert.False(list.Remove(Port("10.0.0.2", 24)));
            // Trace: the list is 1,3,4; RemoveAt(0) leaves 3,4; setting [1] gives 3,5.
            list.RemoveAt(0);
            list[1] = Port("10.0.0.5", 26);
            Assert.Equal(new[] { "10.0.0.3", "10.0.0.5" }, Ips(list));
        }

        [Fact]
        public void RangeOperationsWorkOnTheGivenSlice()
        {
            var list = new PortConnectionList();
            for (int i = 1; i <= 5; i++)
                list.Add(Port("10.0.0." + i, 23));

            // The slice is a separate list: it still reads 2,3,4 after the source is reversed, and
            // InsertRange uses it in that order.
            using (PortConnectionList middle = list.GetRange(1, 3))
            {
                Assert.Equal(new[] { "10.0.0.2", "10.0.0.3", "10.0.0.4" }, Ips(middle));
                // Trace: Reverse(1,3) gives 1,4,3,2,5; RemoveRange(0,1) gives 4,3,2,5; InsertRange
                // at index 4 (the count) appends 2,3,4.
                list.Reverse(1, 3);
                list.RemoveRange(0, 1);
                list.InsertRange(4, middle);
            }
            Assert.Equal(new[] { "10.0.0.4", "10.0.0.3", "10.0.0.2", "10.0.0.5", "10.0.0.2", "10.0.0.3", "10.0.0.4" }, Ips(list));
            Assert.Equal(6, list.LastIndexOf(Port("10.0.0.4", 23)));
        }

        [Fact]
        public void OutOfRangeIndexesAndNullItemsThrowAndLeaveTheListAsItWas()
        {
            var list = new PortConnectionList();
            list.Add(Port("10.0.0.1", 23));
            list.Add(Port("10.0.0.2", 23));

            Assert.Equal("index", Assert.Throws<ArgumentOutOfRangeException>(() => list[2]).ParamName);
            Assert.Throws<ArgumentOutOfRangeException>(() => list.RemoveAt(-1));
            // Inserting at Count is allowed, but 3 is past Count (2).
            Assert.Throws<ArgumentOutOfRangeException>(() => list.Insert(3, Port("10.0.0.3", 23)));
            Assert.Equal("count", Assert.Throws<ArgumentOutOfRangeException>(() => list.GetRange(0, -1)).ParamName);
            // Both arguments are in range on their own, but together they run past the end, which
            // raises ArgumentException.
            Assert.Throws<ArgumentException>(() => list.RemoveRange(1, 2));
            Assert.Throws<ArgumentNullException>(() => list.Add(null));
            // A capacity below the current count is rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => list.Capacity = 1);

            Assert.Equal(new[] { "10.0.0.1", "10.0.0.2" }, Ips(list));
        }
    }
}
