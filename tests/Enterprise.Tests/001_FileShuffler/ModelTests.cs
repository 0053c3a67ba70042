/*
 * Checks FileShuffler's database models against rows written straight into its tables by TestDb.
 * One test sets up rules in each mode with their folders, conditions and actions. It then checks
 * which rules and polled folders each query returns, and the order of their parts. Further tests
 * cover the processed timestamp, deactivation, Log transaction numbering, and round-tripping
 * folder passwords through Encrypt/Decrypt.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using FileShuffler;
using Xunit;

namespace Enterprise.Tests.FileShufflerTests
{
    /// <summary>Writes rows the way a rule is defined: straight into FileShuffler's tables.</summary>
    internal static class TestDb
    {
        /// <summary>
        /// Parameters are given as alternating name/value pairs. The row id is read on the same
        /// connection that ran the insert, because SQLite tracks the last inserted row per
        /// connection.
        /// </summary>
        public static int Insert(string sql, params object[] parameters)
        {
            using (SQLiteConnection conn = DbManager.GetConnection())
            using (SQLiteCommand cmd = DbManager.Command(conn, sql, parameters))
            {
                cmd.ExecuteNonQuery();
                return (int)conn.LastInsertRowId;
            }
        }

        public static int AddRule(string name, int type_id, string mode, bool active)
        {
            return Insert("INSERT INTO rules (name, type_id, mode, active) VALUES (@n, @t, @m, @a)", "@n", name, "@t", type_id, "@m", mode, "@a", active ? 1 : 0);
        }

        public static int AddFolder(int rule_id, string path, bool subfolders = false)
        {
            return Insert("INSERT INTO folders (rule_id, path, include_subfolders) VALUES (@r, @p, @s)", "@r", rule_id, "@p", path, "@s", subfolders ? 1 : 0);
        }
    }

    [Collection("FileShuffler database")]
    public class ModelTests
    {
        [Fact]
        public void RulesAreSelectedForProcessingWithTheirFoldersConditionsAndActions()
        {
            // The database is shared and never emptied, so a fresh tag keeps this test's names and
            // paths apart from earlier runs.
            string tag = Guid.NewGuid().ToString("N");
            int manual = TestDb.AddRule("manual " + tag, 2, "manual", true);
            int folder = TestDb.AddFolder(manual, "/in/" + tag, true);
            TestDb.Insert("INSERT INTO rule_conditions (rule_id, type_id, comparison_type_id, text) VALUES (@r, 5, 3, '')", "@r", manual);
            TestDb.Insert("INSERT INTO rule_conditions (rule_id, type_id, date_type_id, date_value, older_than) VALUES (@r, 4, 3, '2', 1)", "@r", manual);
            int copy = TestDb.Insert("INSERT INTO rule_actions (rule_id, type_id, folder, file_exists_action) VALUES (@r, 2, '/out', 'rename')", "@r", manual);
            // Inserted after the copy action, yet the assertions below expect it first in
            // rule.Actions.
            int header = TestDb.Insert("INSERT INTO rule_actions (rule_id, type_id, folder) VALUES (@r, @t, '/out')", "@r", manual, "@t", (int)HEADER_FILETYPE.NORDEVIK);
            int inactive = TestDb.AddRule("inactive " + tag, 1, "manual", false);
            int automated = TestDb.AddRule("automated " + tag, 1, "automated", true);
            int polled = TestDb.AddFolder(automated, "/polled/" + tag);

            // Only active rules in manual mode come back, so the inactive and the automated rule
            // are both excluded.
            List<Rule> manualRules = Rule.GetAllForProcessing("manual");
            Assert.DoesNotContain(manualRules, r => r.Id == inactive || r.Id == automated);
            Rule rule = Assert.Single(manualRules, r => r.Id == manual);
            Assert.Equal(2, rule.Type.Id);
            Assert.Equal(folder, Assert.Single(rule.Folders).Id);
            Assert.True(rule.Folders[0].IncudeSubFolders);
            // Conditions keep their insertion order: type 5, then type 4.
            Assert.Equal(new[] { 5, 4 }, rule.Conditions.Select(c => c.Type.Id));
            Assert.Equal(3, rule.Conditions[0].ConditionType.Id);
            Assert.True(rule.Conditions[1].OlderThan);
            Assert.Equal("2", rule.Conditions[1].DateValue);
            Assert.Equal(new[] { header, copy }, rule.Actions.Select(a => a.Id));
            Assert.True(rule.Actions[0].Type.IsHeaderFile());
            Assert.False(rule.Actions[1].Type.IsHeaderFile());
            Assert.Equal("rename", rule.Actions[1].FileExistsAction);

            // With "single" and an id, the rule is returned even though it is inactive, with an
            // empty folder list.
            Rule single = Assert.Single(Rule.GetAllForProcessing("single", inactive));
            Assert.Equal("inactive " + tag, single.Name);
            Assert.Empty(single.Folders);

            // Only folders of active automated rules are polled, so the manual rule's folder is
            // absent.
            List<Folder> polledFolders = Folder.GetAutomatedActiveFolders();
            Assert.Contains(polledFolders, f => f.Id == polled && f.Rule_id == automated);
            Assert.DoesNotContain(polledFolders, f => f.Id == folder);

            Rule.Processed(manual);
            DateTime processed = Rule.GetAllForProcessing("single", manual)[0].LastProcessedDate;
            Assert.Equal(DateTimeKind.Utc, processed.Kind);
            // The stamp must read back as UTC and fall between 5 seconds before and 1 second after
            // now.
            Assert.InRange(processed, DateTime.UtcNow.AddSeconds(-5), DateTime.UtcNow.AddSeconds(1));

            Rule.Deactivate(automated);
            Assert.DoesNotContain(Folder.GetAutomatedActiveFolders(), f => f.Id == polled);
        }

        [Fact]
        public void LogAddStartsATransactionWhenGivenNoneAndKeepsAGivenOne()
        {
            // Transaction_Id is left at 0 here, so Add allocates a new transaction and fills in
            // both ids.
            Log first = Log.Add(new Log(7) { From = "/in/a.pdf", To = "/out/a.pdf", Note = "File copied" });
            Assert.True(first.Id > 0);
            Assert.True(first.Transaction_Id > 0);

            Log second = Log.Add(new Log(7) { Transaction_Id = first.Transaction_Id, Note = "File moved" });
            Assert.Equal(first.Transaction_Id, second.Transaction_Id);
            Assert.NotEqual(first.Id, second.Id);

            // A later log with no transaction gets a higher transaction number than the first.
            Log next = Log.Add(new Log(0));
            Assert.True(next.Transaction_Id > first.Transaction_Id);

            List<Log> rows = Log.GetForTransaction(first.Transaction_Id);
            // Rows of one transaction come back in insertion order.
            Assert.Equal(new[] { "File copied", "File moved" }, rows.Select(l => l.Note));
            Assert.Equal("/out/a.pdf", rows[0].To);
        }

        [Fact]
        public void StoredFolderPasswordsDecryptToWhatWasEncrypted()
        {
            // The non-ASCII letter checks that encoding survives the round trip.
            string stored = DbManager.Encrypt("s3cret pässword");
            Assert.NotEqual("s3cret pässword", stored);
            Assert.Equal("s3cret pässword", DbManager.Decrypt(stored));
        }
    }
}
