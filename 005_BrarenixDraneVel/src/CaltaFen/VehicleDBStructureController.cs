/*
 * Brings the vehicle SQLite database and its backup up to the current schema, and reads and writes
 * the film-inventory timestamp in params. CheckForUpdates reads db_version from the main database
 * and runs the coded 1.1, 1.2 and 1.3 steps where the stored version is below them. It then walks
 * versions from 1.4 upward in 0.1 steps, applying each embedded db_changes script that exists.
 * Every step opens the main and backup databases in turn and, in one transaction per database,
 * writes the new db_version and changes the schema. The manifest resource list is cached in a
 * static field on the first lookup.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;

namespace Brarenix.DraneVel.CaltaFen
{
    public class VehicleDBStructureController
    {
        /// <summary>
        /// Filled by ResourceExists on its first call with the assembly's manifest resource names,
        /// then reused for every later lookup; null until then.
        /// </summary>
        public static string[] resourceNames;

        /// <summary>
        /// Trial and corporate modes open the main database with the default password instead of
        /// the pin. The steps return a success flag that is not checked here. db_version is not
        /// re-read between steps, so a database at 1.0 runs 1.1, 1.2 and 1.3 in that order.
        /// </summary>
        public static void CheckForUpdates(string pin, bool is_trial, bool is_corp)
        {
            string db_password = pin;
            if ((is_trial || is_corp))
            {
                db_password = Connection.GetDefaultPassword();
            }
            // Stays "1" when params has no db_version row or the read fails. has_version then
            // stays false, which makes AlterStructureV1_1 insert the row instead of updating it.
            string version = "1";
            bool has_version = false;
            using (SQLiteConnection conn = Connection.GetVehicleConnection(db_password))
            {
                try
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        cmd.CommandText = "SELECT value FROM params WHERE name = 'db_version'";
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("value")))
                                {
                                    version = reader.GetString(reader.GetOrdinal("value"));
                                    has_version = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    // Read errors are only printed, and the upgrade goes on with whatever version
                    // was read, "1" by default.
                    Console.WriteLine(x.Message);
                }
                finally
                {
                    conn.Close();
                }
            }

            double db_version = 100;
            // TryParse writes 0 on failure, so a stored value that is not an invariant-culture
            // number counts as older than every step, and all of them run.
            double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out db_version);

            if (1.10 > db_version) //pass all before 1.1
            {
                AlterStructureV1_1(db_version, has_version, db_password);
            }

            if (1.20 > db_version) //pass all before 1.2
            {
                AlterStructureV1_2(db_version, db_password);
            }

            // Same threshold check as the two above; 1.3 is the last step coded in C#, and later
            // ones come from embedded scripts.
            if (1.30 > db_version)
            {
                AlterStructureV1_3(db_version, db_password);
            }

            // The loop only stops at the first version above db_version that has no embedded
            // script. Script resources must therefore run in sequence with no gaps, or the steps
            // after a gap are never reached.
            double start_version = 1.4;

            while (true)
            {
                // Versions at or below the stored one are stepped over without a resource lookup;
                // for example, a stored 1.5 skips 1.4 and 1.5 and first checks 1.6.
                if (start_version > db_version)
                {
                    // Invariant formatting keeps the dot, which is then turned into an underscore,
                    // so 1.5 becomes db_changes_1_5.txt.
                    string change = "Brarenix.DraneVel.CaltaFen.Resources.db_changes_" + start_version.ToString(CultureInfo.InvariantCulture).Replace(".", "_") + ".txt";

                    // Whole numbers format without a decimal part: 2 gives "2", so "_0" is added
                    // to get db_changes_2_0.txt. AlterStructure builds the same name, and the two
                    // must agree.
                    if (start_version % 1.0 == 0)
                    {
                        change = "Brarenix.DraneVel.CaltaFen.Resources.db_changes_" + start_version.ToString(CultureInfo.InvariantCulture).Replace(".", "_") + "_0.txt";
                    }

                    if (!ResourceExists(change))
                        break;

                    // Passes the invariant string so that AlterStructure stores it as the new
                    // db_version and rebuilds the same resource name.
                    AlterStructure(start_version.ToString(CultureInfo.InvariantCulture), db_password);
                }

                // Rounding through a two-decimal string removes floating-point drift: 1.4 + 0.1 is
                // 1.5000000000000002, which formats as "1.50" and reads back as 1.5, so names and
                // comparisons stay exact. Both the format and the parse use the current culture.
                start_version = Convert.ToDouble(String.Format("{0:0.00}", start_version + 0.1));
            }
        }

        /// <summary>
        /// Does an exact, case-sensitive match against the cached resource list, loading the list
        /// on the first call.
        /// </summary>
        public static bool ResourceExists(string resourceName)
        {
            if (resourceNames == null)
            {
                resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            }

            return resourceNames.Contains(resourceName);
        }

        /// <summary>
        /// Reads film_inventory_updated from params on the caller's transaction. Returns "" when
        /// the row is missing or its value is null, and with several rows the last one read wins.
        /// Any failure is rethrown as VehicleException carrying the original message.
        /// </summary>
        public string GetFilmInventoryLastUpdated(SQLiteTransaction transaction)
        {
            string ret = "";
            try
            {
                string sql = "select value from params where name = 'film_inventory_updated'";
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(reader.GetOrdinal("value")))
                            {
                                ret = reader.GetString(reader.GetOrdinal("value"));
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                throw new VehicleException("Error occured GetFilmInventoryLastUpdated function. " + x.Message);
            }
            return ret;
        }
        
        /// <summary>
        /// Overwrites film_inventory_updated inside the caller's transaction and returns the given
        /// date. An absent row is not created: the update then changes nothing and still returns
        /// date.
        /// </summary>
        public string UpdateFilmInventoryLastUpdated(string date, SQLiteTransaction transaction)
        {
            try
            {
                string sql = "update params set value = @value where name = 'film_inventory_updated'";
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@value", date));
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception x)
            {
                throw new VehicleException("Error occured UpdateFilmInventoryLastUpdated function. " + x.Message);
            }
            return date;
        }

        /// <summary>
        /// Applies the first step to the main database (given password) and then the backup
        /// (default password), each in its own transaction. A failure on one database sets the
        /// result to false, but the other is still tried. has_version comes from the main
        /// database's read and is used for both.
        /// </summary>
        public static bool AlterStructureV1_1(double current_version, bool has_version, string password)
        {
            bool success = true;
            SQLiteTransaction transaction = null;
            List<SQLiteConnection> db = new List<SQLiteConnection>();

            db.Add(Connection.GetVehicleConnection(password));
            db.Add(Connection.GetVehicleBackupConnection(Connection.GetDefaultPassword()));

            foreach (SQLiteConnection conn in db)
            {
                try
                {
                    conn.Open();
                    // The version write and the column change share this transaction. If the ALTER
                    // throws, disposing the uncommitted transaction rolls back the version too, so
                    // the step can run again on the next check.
                    transaction = conn.BeginTransaction();

                    string version = "1.1";
                    bool updated = false;

                    // Without a db_version row, one is inserted. With one, it is only raised when
                    // below 1.1. If neither applies, nothing changes and the transaction commits
                    // empty.
                    if (!has_version)
                    {
                        string sql = "insert into params (name, value) values ('db_version', @version)";
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cmd.Transaction = transaction;
                            cmd.CommandText = sql;
                            cmd.Parameters.Add(new SQLiteParameter("@version", version));
                            cmd.ExecuteNonQuery();
                        }
                        updated = true;
                    }
                    else if (Convert.ToDouble(version) > current_version)
                    {
                        string sql = "update params set value = @version where name = 'db_version'";
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cmd.Transaction = transaction;
                            cmd.CommandText = sql;
                            cmd.Parameters.Add(new SQLiteParameter("@version", version));
                            cmd.ExecuteNonQuery();
                        }
                        updated = true;
                    }

                    if (updated)
                    {

                        // Adds is_summary with a default of 0, then marks existing rows whose
                        // message starts with Processed as summaries (LIKE is case-insensitive for
                        // ASCII in SQLite).
                        string sql2 = "alter table vehicle_load_logs add column is_summary integer default 0";
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cmd.Transaction = transaction;
                            cmd.CommandText = sql2;
                            cmd.ExecuteNonQuery();
                        }

                        sql2 = "update vehicle_load_logs set is_summary = 1 where message like 'Processed%'";
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cmd.Transaction = transaction;
                            cmd.CommandText = sql2;
                            cmd.ExecuteNonQuery();
                        }
                    }

                    transaction.Commit();
                }
                catch (Exception x)
                {
                    success = false;
                }
                finally
                {
                    // transaction is still null if Open fails on the first database before
                    // BeginTransaction runs.
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                    conn.Close();
                    conn.Dispose();
                }
            }
            return success;
        }

        /// <summary>
        /// Sets db_version to 1.2 on both databases without comparing versions, then adds the
        /// is_pushed and type columns to cache_activity_log and backfills type.
        /// </summary>
        public static bool AlterStructureV1_2(double current_version, string password)
        {
            bool success = true;
            SQLiteTransaction transaction = null;
            List<SQLiteConnection> db = new List<SQLiteConnection>();

            db.Add(Connection.GetVehicleConnection(password));
            db.Add(Connection.GetVehicleBackupConnection(Connection.GetDefaultPassword()));

            foreach (SQLiteConnection conn in db)
            {
                try
                {
                    conn.Open();
                    transaction = conn.BeginTransaction();

                    string sql = "update params set value = @version where name = 'db_version'";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql;
                        cmd.Parameters.Add(new SQLiteParameter("@version", "1.2"));
                        cmd.ExecuteNonQuery();
                    }

                    string sql2 = "alter table cache_activity_log add column is_pushed integer default 0";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql2;
                        cmd.ExecuteNonQuery();
                    }

                    sql2 = "alter table cache_activity_log add column type varchar(40)";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql2;
                        cmd.ExecuteNonQuery();
                    }

                    // Order matters: rows starting with Cut are tagged first, so the next update,
                    // which only touches null types, labels just the remaining rows.
                    sql2 = "update cache_activity_log SET type = 'cut' WHERE activity like 'Cut%'";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql2;
                        cmd.ExecuteNonQuery();
                    }

                    sql2 = "update cache_activity_log SET type = 'tvechicle_update' WHERE type is null";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql2;
                        cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch (Exception x)
                {
                    success = false;
                }
                finally
                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                    conn.Close();
                    conn.Dispose();
                }
            }
            return success;
        }

        /// <summary>
        /// Sets db_version to 1.3 on both databases and adds vehicle_id to cache_activity_log,
        /// setting every existing row to 0.
        /// </summary>
        public static bool AlterStructureV1_3(double current_version, string password)
        {
            bool success = true;
            SQLiteTransaction transaction = null;
            List<SQLiteConnection> db = new List<SQLiteConnection>();

            db.Add(Connection.GetVehicleConnection(password));
            db.Add(Connection.GetVehicleBackupConnection(Connection.GetDefaultPassword()));

            foreach (SQLiteConnection conn in db)
            {
                try
                {
                    conn.Open();
                    transaction = conn.BeginTransaction();

                    string sql = "update params set value = @version where name = 'db_version'";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql;
                        cmd.Parameters.Add(new SQLiteParameter("@version", "1.3"));
                        cmd.ExecuteNonQuery();
                    }

                    string sql2 = "alter table cache_activity_log add column vehicle_id integer default 0";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql2;
                        cmd.ExecuteNonQuery();
                    }

                    sql2 = "update cache_activity_log set vehicle_id = 0";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql2;
                        cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch (Exception x)
                {
                    success = false;
                }
                finally
                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                    conn.Close();
                    conn.Dispose();
                }
            }
            return success;
        }

        /// <summary>
        /// Runs one embedded SQL script against the main and backup databases. version must be the
        /// invariant string of the step, such as "1.5"; it is written to params and selects
        /// db_changes_1_5.txt. Returns false if either database failed, after printing the error.
        /// </summary>
        public static bool AlterStructure(string version, string password)
        {
            bool success = true;
            SQLiteTransaction transaction = null;
            List<SQLiteConnection> db = new List<SQLiteConnection>();

            db.Add(Connection.GetVehicleConnection(password));
            db.Add(Connection.GetVehicleBackupConnection(Connection.GetDefaultPassword()));

            Assembly _assembly;

            _assembly = Assembly.GetExecutingAssembly();
            string change = "Brarenix.DraneVel.CaltaFen.Resources.db_changes_" + version.Replace(".", "_") + ".txt";

            if (Convert.ToDouble(version, CultureInfo.InvariantCulture) % 1.0 == 0)
            {
                change = "Brarenix.DraneVel.CaltaFen.Resources.db_changes_" + version.Replace(".", "_") + "_0.txt";
            }

            string contents = "";
            // The script is read once, before any connection opens and outside the try, so a
            // missing resource throws to the caller; CheckForUpdates checks ResourceExists first.
            using (Stream stream = _assembly.GetManifestResourceStream(change))
            using (StreamReader reader = new StreamReader(stream))
            {
                contents = reader.ReadToEnd();
            }

            foreach (SQLiteConnection conn in db)
            {
                try
                {
                    conn.Open();
                    transaction = conn.BeginTransaction();

                    string sql = "update params set value = @version where name = 'db_version'";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql;
                        cmd.Parameters.Add(new SQLiteParameter("@version", version));
                        cmd.ExecuteNonQuery();
                    }

                    // The whole script is sent as one command text, in the same transaction as the
                    // version update. A failing statement therefore leaves neither the script's
                    // changes nor the new version committed.
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = contents;
                        cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                catch (Exception x)
                {
                    Console.WriteLine(x.Message);
                    success = false;
                }
                finally
                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                    conn.Close();
                    conn.Dispose();
                }
            }
            return success;
        }
    }
}
