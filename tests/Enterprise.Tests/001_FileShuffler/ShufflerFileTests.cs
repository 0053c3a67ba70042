/*
 * Checks ShufflerFile.Merge and Intersect, which match files on more than the name: a different
 * password makes the same path count as a different file.
 */
using System.Collections.Generic;
using FileShuffler;
using Xunit;

namespace Enterprise.Tests.FileShufflerTests
{
    public class ShufflerFileTests
    {
        private static ShufflerFile F(string name, string pass = "") => new ShufflerFile(name, "user", pass, "");

        [Fact]
        public void MergeAddsOnlyFilesNotYetInTheFirstList()
        {
            List<ShufflerFile> first = new List<ShufflerFile> { F("/in/a.pdf"), F("/in/b.pdf") };
            ShufflerFile c = F("/in/c.pdf");
            // The second c is skipped because the first c is already in the list by then, and
            // a.pdf with another password is added.
            List<ShufflerFile> merged = ShufflerFile.Merge(first, new List<ShufflerFile> { F("/in/b.pdf"), c, F("/in/c.pdf"), F("/in/a.pdf", "other") });

            Assert.Equal(new[] { "/in/a.pdf", "/in/b.pdf", "/in/c.pdf", "/in/a.pdf" }, merged.ConvertAll(f => f.Filename));
            Assert.Same(c, merged[2]);
            Assert.Same(first, merged);
            // When the first list is empty, Merge returns the second list object itself.
            Assert.Same(first, ShufflerFile.Merge(new List<ShufflerFile>(), first));
        }

        [Fact]
        public void IntersectKeepsTheFirstListsFilesThatTheSecondHas()
        {
            ShufflerFile a = F("/in/a.pdf");
            a.IsPDFSplit = true;
            // Duplicates in the first list are kept. IsPDFSplit does not affect matching, but the
            // password does, so b is dropped.
            List<ShufflerFile> both = ShufflerFile.Intersect(
                new List<ShufflerFile> { a, F("/in/b.pdf"), F("/in/a.pdf") },
                new List<ShufflerFile> { F("/in/a.pdf"), F("/in/b.pdf", "other") });

            Assert.Equal(new[] { "/in/a.pdf", "/in/a.pdf" }, both.ConvertAll(f => f.Filename));
            Assert.Same(a, both[0]);
            Assert.Empty(ShufflerFile.Intersect(new List<ShufflerFile> { a }, new List<ShufflerFile>()));
        }
    }
}
