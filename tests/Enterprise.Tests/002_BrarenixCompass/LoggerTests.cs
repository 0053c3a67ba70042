/*
 * Checks the Logger's SQLite store from end to end. The constructor deletes the database file and
 * calls InitDB, so every test starts from a fresh schema, and Dispose deletes the file again.
 * Query opens a connection from Logger.GetConnection and runs raw SQL, both to read rows and to
 * make UPDATE or INSERT changes that the Logger has no method for. The tests cover schema creation
 * and rebuild, the repeat counting in AddLog, reading and clearing logs, and the pending user
 * profiles that UsersReported clears.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Brarenix.Compass;
using Xunit;

namespace Enterprise.Tests.Compass
{
    // Logger keeps one database at a fixed place (compass.db under CommonApplicationData); each test
    // starts from a fresh one.
    public class LoggerTests : IDisposable
    {
        /// <summary>
        /// The path is built by plain string concatenation, with no separator added between the
        /// folder and the file name.
        /// </summary>
        private readonly string db = Logger.getPath() + "compass.db";

        public LoggerTests()
        {
            // File.Delete does not throw when the file is absent, so the first test of a run needs
            // no existing database.
            File.Delete(db);
            Logger.InitDB();
        }

        public void Dispose()
        {
            File.Delete(db);
        }

        /// <summary>
        /// Each row comes back as its fields joined by "|", so (2, "M2", "CD2") becomes "2|M2|CD2".
        /// Statements that return no rows, such as UPDATE or INSERT, still run and give an empty
        /// list.
        /// </summary>
        private static List<string> Query(string sql)
        {
            var rows = new List<string>();
            using (SQLiteConnection conn = Logger.GetConnection())
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                conn.Open();
                using (SQLiteDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, r.FieldCount).Select(i => Convert.ToString(r.GetValue(i)))));
            }
            return rows;
        }

        [Fact]
        public void InitDbCreatesTheSchemaAndRebuildsAnUnreadableFile()
        {
            // The three table names come back in alphabetical order.
            Assert.Equal(new[] { "logs", "params", "users" }, Query("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name"));
            Assert.Equal(new[] { "1" }, Query("SELECT value FROM params WHERE name = 'db_version'"));

            Logger.AddLog("M1", "CD1", "open", "7", "Suite", "en", "x", 7);
            // Calling InitDB again on a readable database keeps the existing data, so one log is
            // still there.
            Logger.InitDB();
            Assert.Single(Logger.GetAllLogs());

            // Once the file holds plain text it is no longer a database, and InitDB rebuilds it at
            // version 1 with no logs.
            File.WriteAllText(db, "not a database");
            Logger.InitDB();
            Assert.Equal(new[] { "1" }, Query("SELECT value FROM params WHERE name = 'db_version'"));
            Assert.Empty(Logger.GetAllLogs());
        }

        [Fact]
        public void AddLogCountsARepeatWithinTheDayWindowAndStartsANewRowAfterIt()
        {
            Logger.AddLog("M1", "CD1", "open", "7", "Suite", "en", "x", 7);
            Logger.AddLog("M2", "CD2", "open", "7", "Suite", "en", "x", 7);
            // This call differs from the first only in its language argument. Three calls leave
            // two rows, so it was counted on an existing row instead of being added as a new one.
            Logger.AddLog("M1", "CD1", "open", "7", "Suite", "de", "x", 7);
            Assert.Equal(new[] { "2|M2|CD2", "1|M1|CD1" }, Query("SELECT hit_count, msn, cd_serial_number FROM logs ORDER BY id"));

            // Every row's created time is moved ten days back, so the next identical AddLog falls
            // outside the repeat window.
            Query("UPDATE logs SET created = datetime('now', '-10 days')");
            Logger.AddLog("M1", "CD1", "open", "7", "Suite", "en", "x", 7);
            // A third row starts with a count of 1, and the earlier counts stay as they were.
            Assert.Equal(new[] { "2", "1", "1" }, Query("SELECT hit_count FROM logs ORDER BY id"));
        }

        [Fact]
        public void GetAllLogsReadsEveryRowAndDeleteAllLogsEmptiesThem()
        {
            Logger.AddLog("M1", "CD1", "open", "7", "Suite", "en", new string('d', 250), 7);
            Logger.AddLog("M2", "CD2", "print", "8", "Cutter", "de", "y", 7);

            List<Log> logs = Logger.GetAllLogs();
            Assert.Equal(2, logs.Count);
            Log first = logs[0];
            Assert.Equal(new[] { "M1", "CD1", "open", "7", "Suite", "en" },
                new[] { first.Msn, first.CD_Serial_Num, first.Type, first.ObjectID, first.Project, first.Language });
            // The 250-character data argument is read back only 199 characters long.
            Assert.Equal(199, first.Data.Length);
            Assert.Equal(1, first.HitCount);
            // Duration makes the gap positive, so a Created value slightly ahead of UtcNow also
            // passes.
            Assert.True((DateTime.UtcNow - first.Created).Duration() < TimeSpan.FromMinutes(5));

            Logger.DeleteAllLogs();
            Assert.Empty(Logger.GetAllLogs());
        }

        [Fact]
        public void GetAllUsersReadsThePendingProfilesUntilTheyAreReported()
        {
            // AddUser reads the screen size through WPF, which Mono lacks; the rows are written here.
            Query("INSERT INTO users (product, version, language, os, msn, resolution_width, resolution_height, cd_serial_number, printer_list, cutter_list, is_dirty) "
                + "VALUES ('Suite', '2.1', 'en', 'Microsoft Windows 7', 'M1', '1920', '1080', 'CD1', 'canon,hp', 'c1', 1), "
                + "('Suite', '2.0', 'de', 'Microsoft Windows 7', 'M1', '1920', '1080', 'CD1', '', '', 0)");

            // Only the row with is_dirty = 1 is returned; the row with 0 counts as already
            // reported.
            User user = Assert.Single(Logger.GetAllUsers());
            Assert.Equal(new[] { "Suite", "2.1", "en", "Microsoft Windows 7", "M1", "1920", "1080", "CD1", "canon,hp", "c1" },
                new[] { user.Product, user.Version, user.Language, user.Os, user.Msn, user.Resolution_Width, user.Resolution_Height,
                        user.CD_Serial_Number, user.Printer_List, user.Cutter_List });

            Logger.UsersReported();
            Assert.Empty(Logger.GetAllUsers());
        }
    }
}
