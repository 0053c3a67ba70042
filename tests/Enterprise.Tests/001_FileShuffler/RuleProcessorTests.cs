/*
 * Runs RuleProcessor's static jobs against the shared database and a temporary folder for each
 * test. The jobs covered are removing old logs and processed-file rows by a cutoff day, copying an
 * action file while logging it inside a transaction, and reading the file list from a PDF
 * splitter's XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FileShuffler;
using Xunit;

namespace Enterprise.Tests.FileShufflerTests
{
    [Collection("FileShuffler database")]
    public class RuleProcessorTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "fs-" + Guid.NewGuid().ToString("N"));

        public RuleProcessorTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CleanupDeletesLogAndProcessedRowsFromBeforeTheCutoffDay()
        {
            string tag = Guid.NewGuid().ToString("N");
            DateTime cutoff = DateTime.Now.AddMonths(-3);
            foreach (DateTime day in new[] { cutoff.AddDays(-1), cutoff, DateTime.Now })
            {
                // Every row is stamped 23:59:59, so only the day decides whether it is kept.
                string created = day.ToString("yyyy-MM-dd") + " 23:59:59";
                TestDb.Insert("INSERT INTO logs (transaction_id, note, created) VALUES (1, @n, @c)", "@n", tag, "@c", created);
                TestDb.Insert("INSERT INTO processed_files (rule_id, filename, is_remote, created) VALUES (1, @n, 0, @c)", "@n", tag, "@c", created);
            }

            // The argument is a number of months. With cutoff day D, the row from D-1 is deleted,
            // while the rows from D and today stay.
            RuleProcessor.Cleanup(3);

            foreach (string table in new[] { "logs", "processed_files" })
            {
                string column = table == "logs" ? "note" : "filename";
                // Rows are filtered by this test's tag, and the first 10 characters of created are
                // the yyyy-MM-dd part.
                List<string> left = DbManager.Query("SELECT created FROM " + table + " WHERE " + column + " = @n ORDER BY created", "@n", tag)
                    .Rows.Cast<System.Data.DataRow>().Select(r => ((string)r["created"]).Substring(0, 10)).ToList();
                Assert.Equal(new[] { cutoff.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd") }, left);
            }
        }

        [Fact]
        public void CopyActionFileReplacesTheTargetAndLogsInTheTransaction()
        {
            string from = Path.Combine(dir, "template.jhdr");
            string to = Path.Combine(dir, "job.jhdr");
            File.WriteAllText(from, "<JHDR/>");
            File.WriteAllText(to, "old");

            // Passing 0 opens a new transaction, whose id is returned. Passing that id back
            // returns it unchanged. The existing target is overwritten.
            int transaction = RuleProcessor.CopyActionFile(3, 0, from, to);
            Assert.Equal("<JHDR/>", File.ReadAllText(to));
            Assert.Equal(transaction, RuleProcessor.CopyActionFile(3, transaction, from, to));

            List<Log> rows = Log.GetForTransaction(transaction);
            Assert.Equal(2, rows.Count);
            Assert.All(rows, l => { Assert.Equal(from, l.From); Assert.Equal(to, l.To); Assert.Equal(3, l.Rule_Id); });
            Assert.Equal("Copied Action File: " + from, rows[0].Note);

            // ThrowsAny also accepts subtypes such as FileNotFoundException for the missing
            // source.
            Assert.ThrowsAny<IOException>(() => RuleProcessor.CopyActionFile(3, 0, Path.Combine(dir, "missing.jhdr"), to));
        }

        [Fact]
        public void GetPDFSplitFilesListsTheSplittersFileElements()
        {
            string xml = Path.Combine(dir, "tmpPDF-abc.xml");
            // Only File elements count, in document order, so the Count element between them is
            // skipped.
            File.WriteAllText(xml, "<?xml version=\"1.0\"?>\n<Files>\n <File>/out/a-1.pdf</File>\n <Count>2</Count>\n <File>/out/a-2.pdf</File>\n</Files>");

            Assert.Equal(new[] { "/out/a-1.pdf", "/out/a-2.pdf" }, RuleProcessor.GetPDFSplitFiles(xml));
            // A missing XML file gives an empty list, not an exception.
            Assert.Empty(RuleProcessor.GetPDFSplitFiles(Path.Combine(dir, "none.xml")));
        }
    }
}
