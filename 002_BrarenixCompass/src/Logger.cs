/*
 * Keeps a local SQLite database, compass.db, in a Brarenix\Compass folder under the machine-wide
 * application data folder. The database has a users table with one environment record per product
 * and language, and a logs table whose repeated entries are merged by counting them. The static
 * connection string is built from getPath when the class is first used. InitDB has to run before
 * the data methods so that the params, users and logs tables exist. AddUser and AddLog each look
 * up a matching row and then insert, update or leave it; GetAllUsers and UsersReported read and
 * clear changed users, GetAllLogs and DeleteAllLogs read and empty the logs, and FriendlyName
 * supplies the operating system name from the registry.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Brarenix.Compass
{
    /// <summary>
    /// Every member is static, and the only shared state is the connection string field, so callers
    /// never create an instance.
    /// </summary>
    public class Logger
    {

        /// <summary>
        /// Builds the folder one level at a time (application data, then Brarenix, then Compass)
        /// and creates each level that is missing. It returns the path with a trailing separator,
        /// so callers can append a file name directly, as in getPath() + "compass.db".
        /// </summary>
        public static string getPath()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            string appName = "Brarenix";

            appData = appData + Path.DirectorySeparatorChar + appName;
            if (!Directory.Exists(appData)) {
                Directory.CreateDirectory(appData);
            }

            appData = appData + Path.DirectorySeparatorChar + "Compass";
            if (!Directory.Exists(appData)) {
                Directory.CreateDirectory(appData);
            }

            // The trailing separator is what the connection string field and InitDB rely on when
            // they append "compass.db" with no separator of their own.
            return appData + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Static initializer, so the first use of Logger calls getPath and creates the
        /// Brarenix\Compass folders before any connection is built.
        /// </summary>
        private static string Log_db = "Data Source=" + getPath() + "compass.db;Version=3;";

        // check the version of compass.db and recreate it with its tables when it is missing or unreadable
        public static void InitDB()
        {
            // This is the same file that the connection string field points at, so the check and
            // rebuild below act on the database every other method opens.
            string filePath = getPath() + "compass.db";
            // Zero means "no usable version". It stays zero when the file is missing, when the
            // query throws, or when params has no db_version row, and zero is the only value that
            // triggers the rebuild further down.
            int dbVersion = 0;
            if (File.Exists(filePath))
            {
                try
                {
                    using (SQLiteConnection conn = GetConnection())
                    {
                        conn.Open();
                        // The version is stored as text in a name/value table rather than in a
                        // typed column, so it is converted below.
                        string statementData = "SELECT value FROM params WHERE name = 'db_version'";
                        using (SQLiteCommand cmdData = new SQLiteCommand())
                        {
                            cmdData.Connection = conn;
                            cmdData.CommandText = statementData;
                            SQLiteDataReader dataReaderData = cmdData.ExecuteReader();
                            // If params somehow holds several db_version rows, the value read last
                            // is the one kept.
                            while (dataReaderData.Read())
                            {
                                // Text that is not a number makes Convert.ToInt32 throw a
                                // FormatException, which lands in the catch below and leads to the
                                // file being deleted and rebuilt.
                                dbVersion = Convert.ToInt32(dataReaderData.GetString(dataReaderData.GetOrdinal("value")));
                            }
                            cmdData.Dispose();
                        }
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    new Exception(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ERROR checking compass.db. " + ex.Message);
                    // An unreadable or malformed file is removed here. dbVersion is still zero, so
                    // the block below recreates the database from scratch.
                    File.Delete(filePath);
                }
            }
            // Any nonzero version, whether 1 or something else, leaves the existing file and its
            // data untouched; only a missing or unreadable version starts a rebuild.
            if (dbVersion == 0)
            {
                if (File.Exists(filePath))
                {
                    // The file can still be here when it opened fine but had no db_version row, so
                    // it is removed before being recreated.
                    File.Delete(filePath);
                }

                try
                {
                    // An empty file is written first so that its access rules can be changed
                    // before SQLite starts using it.
                    File.WriteAllText(filePath, "");

                    // Windows access rules only: Mono has no file ACLs and throws on them.
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    {
                        FileInfo fileInfo = new FileInfo(filePath);
                        FileSecurity fileSecurity = fileInfo.GetAccessControl();
                        // Grants the well-known Everyone group full control of the database file,
                        // which lets accounts other than the one that created it open and write
                        // it.
                        fileSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                                                            FileSystemRights.FullControl,
                                                                            AccessControlType.Allow));
                        fileInfo.SetAccessControl(fileSecurity);
                    }
                    // Writes an empty SQLite database file at the same path, ready for the CREATE
                    // statements.
                    SQLiteConnection.CreateFile(filePath);
                    // This connection is built from its own string, not through GetConnection, and
                    // it is opened just before the statements run.
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + getPath() + "compass.db"))
                    {
                        // The statements run in array order. params must be created before index 1
                        // inserts into it, and a failure partway through leaves the tables created
                        // so far in place.
                        string[] statements = new string[4];
                        statements[0] = "CREATE TABLE params ( "
                                       + "name varchar(20),"
                                       + "value varchar(100));";

                        // Storing version 1 is what makes the next InitDB call skip the rebuild,
                        // since any nonzero value counts as an existing database.
                        statements[1] = "INSERT INTO params (name,value) values ('db_version', '1');";

                        statements[2] = "CREATE TABLE users ( "
                                       + "id integer primary key, "
                                       + "os varchar(100) DEFAULT NULL, "
                                       + "product varchar(100) DEFAULT NULL, "
                                       + "language varchar(10) DEFAULT NULL, "
                                       + "version varchar(20) DEFAULT NULL, "
                                       + "msn varchar(80) DEFAULT NULL, "
                                       + "resolution_width varchar(20) DEFAULT NULL, "
                                       + "resolution_height varchar(20) DEFAULT NULL, "
                                       + "cd_serial_number varchar(40), "
                                       + "printer_list text, "
                                       + "cutter_list text, "
                                       + "is_dirty BOOL, "
                                       + "modified datetime DEFAULT NULL, "
                                       + "created datetime DEFAULT NULL); ";

                        // hit_count counts how often AddLog saw the same entry inside its time
                        // window. more_data is never written by AddLog, so it stays NULL.
                        statements[3] = "CREATE TABLE logs ( "
                                       + "id integer primary key, "
                                       + "msn varchar(80) DEFAULT NULL, "
                                       + "cd_serial_number varchar(40), "
                                       + "type varchar(10) DEFAULT NULL, "
                                       + "objectID varchar(30) DEFAULT NULL, "
                                       + "product varchar(100) DEFAULT NULL, "
                                       + "language varchar(5) DEFAULT NULL, "
                                       + "hit_count INTEGER, "
                                       + "data varchar(200) DEFAULT NULL, "
                                       + "more_data varchar(100) DEFAULT NULL, "
                                       + "created datetime DEFAULT NULL); ";



                        conn.Open();
                        SQLiteCommand cmd = new SQLiteCommand();
                        // A new command is made for each statement on the one open connection; the
                        // command created before the loop is simply replaced.
                        foreach (string statement in statements)
                        {
                            cmd = new SQLiteCommand(statement, conn);
                            cmd.ExecuteNonQuery();
                        }
                        cmd.Dispose();
                        conn.Close();
                    }
                }
                catch(Exception ex)
                {
                    // Unlike the version check above, errors while creating the database reach the
                    // caller, with a timestamp added in front of the message.
                    throw new Exception(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ERROR initializing compass.db. " + ex.Message);
                }

            }
        }

        // get the connection to compass.db
        public static SQLiteConnection GetConnection()
        {
            // Returns a new, unopened connection on each call. Each caller opens it and disposes
            // of it within its own using block.
            return new SQLiteConnection(Log_db);
        }

        /// <summary>
        /// Records the environment of one product and language pair. It inserts a new row when none
        /// exists, rewrites the row when any stored field differs, and writes nothing when
        /// everything matches. Each write sets is_dirty to 1 so that GetAllUsers will return the
        /// row.
        /// </summary>
        public static void AddUser(string product_name, string product_version, string lang, string msn, 
                                   string cd_serial_number, string printer_list_, string cutter_list_)
        {
            using (SQLiteConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();

                    // The comma lists are lowercased and sorted so the same devices in a different
                    // order compare equal to the stored value; for example, "HP,Canon" becomes
                    // "canon,hp". A null list throws here, which ends in the catch below with
                    // nothing written.
                    string[] tmp = printer_list_.ToLower().Split(',');
                    Array.Sort(tmp, delegate(string x, string y) { return string.Compare(x, y); });
                    string printer_list = string.Join(",", tmp);

                    tmp = cutter_list_.ToLower().Split(',');
                    Array.Sort(tmp, delegate(string x, string y) { return string.Compare(x, y); });
                    string cutter_list = string.Join(",", tmp);

                    // The operating system name is part of the comparison below, so a changed
                    // registry product name or service pack counts as a change.
                    string friendlyName = FriendlyName();

                    // These values come from WPF SystemParameters, which reports the primary
                    // screen size in device-independent units rather than raw pixels.
                    double resWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
                    double resHeight = System.Windows.SystemParameters.PrimaryScreenHeight;

                    // Only product and language identify the row. Version, OS, serial number,
                    // device lists and resolution are fields that are compared, not lookup keys.
                    string statement = "SELECT * FROM users WHERE product = @product AND language = @lang";

                    bool unchanged = false;
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        int id = 0;
                        cmd.Connection = conn;
                        cmd.CommandText = statement;
                        cmd.Parameters.Add(new SQLiteParameter("@product", product_name));
                        cmd.Parameters.Add(new SQLiteParameter("@lang", lang));
                        SQLiteDataReader dataReader = cmd.ExecuteReader();
                        // If several rows share the product and language, id ends up as the last
                        // row read, while unchanged becomes true if any one of the rows matches.
                        while (dataReader.Read())
                        {
                            id = dataReader.GetInt32(dataReader.GetOrdinal("id"));
                            if (product_version == dataReader.GetString(dataReader.GetOrdinal("version")) &&
                                msn == dataReader.GetString(dataReader.GetOrdinal("msn")) &&
                                friendlyName == dataReader.GetString(dataReader.GetOrdinal("os")) &&
                                lang == dataReader.GetString(dataReader.GetOrdinal("language")) && 
                                printer_list == dataReader.GetString(dataReader.GetOrdinal("printer_list")) && 
                                cutter_list == dataReader.GetString(dataReader.GetOrdinal("cutter_list")) && 
                                resWidth == Convert.ToDouble(dataReader.GetString(dataReader.GetOrdinal("resolution_width"))) && 
                                resHeight == Convert.ToDouble(dataReader.GetString(dataReader.GetOrdinal("resolution_height"))) && 
                                cd_serial_number == dataReader.GetString(dataReader.GetOrdinal("cd_serial_number"))) {
                                unchanged = true;
                            }
                        }
                        cmd.Dispose();
                        // SQLite gives integer primary keys positive values, so an id still at 0
                        // means no row was found for this product and language.
                        if (id == 0)
                        {
                            using (SQLiteCommand insertCmd = new SQLiteCommand())
                            {
                                // is_dirty starts at 1, and modified and created both take
                                // SQLite's CURRENT_TIMESTAMP, which is in UTC.
                                string InsertCmd = "INSERT INTO users (product, version, language, os, resolution_width, resolution_height, msn, cd_serial_number, printer_list, cutter_list, is_dirty, modified, created) "
                                                 + " VALUES (@product, @version, @lang, @os, @res_w, @res_h, @msn, @cd_serial_number, @printer_list, @cutter_list, 1, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP)";
                                insertCmd.Connection = conn;
                                insertCmd.CommandText = InsertCmd.ToString();
                                insertCmd.Parameters.Add(new SQLiteParameter("@product", product_name));
                                insertCmd.Parameters.Add(new SQLiteParameter("@version", product_version));
                                insertCmd.Parameters.Add(new SQLiteParameter("@lang", lang));
                                insertCmd.Parameters.Add(new SQLiteParameter("@os", friendlyName));
                                insertCmd.Parameters.Add(new SQLiteParameter("@res_w", resWidth));
                                insertCmd.Parameters.Add(new SQLiteParameter("@res_h", resHeight));
                                insertCmd.Parameters.Add(new SQLiteParameter("@msn", msn));
                                insertCmd.Parameters.Add(new SQLiteParameter("@cd_serial_number", cd_serial_number));
                                insertCmd.Parameters.Add(new SQLiteParameter("@printer_list", printer_list));
                                insertCmd.Parameters.Add(new SQLiteParameter("@cutter_list", cutter_list));
                                insertCmd.ExecuteNonQuery();
                                insertCmd.Dispose();
                            }
                        }
                        else if (!unchanged)
                        {
                            using (SQLiteCommand updCmd = new SQLiteCommand())
                            {                                
                                string UpdateCmd = "UPDATE users SET product = @product, version = @version, os = @os, resolution_width = @res_w, resolution_height = @res_h, msn = @msn, "
                                                 + " cd_serial_number = @cd_serial_number, printer_list = @printer_list, cutter_list = @cutter_list, language = @lang, "
                                                 + " is_dirty = 1, modified = CURRENT_TIMESTAMP WHERE id = @id ";
                                updCmd.Connection = conn;
                                updCmd.CommandText = UpdateCmd.ToString();
                                updCmd.Parameters.Add(new SQLiteParameter("@product", product_name));
                                updCmd.Parameters.Add(new SQLiteParameter("@version", product_version));
                                updCmd.Parameters.Add(new SQLiteParameter("@os", friendlyName));
                                updCmd.Parameters.Add(new SQLiteParameter("@res_w", resWidth));
                                updCmd.Parameters.Add(new SQLiteParameter("@res_h", resHeight));
                                updCmd.Parameters.Add(new SQLiteParameter("@msn", msn));
                                updCmd.Parameters.Add(new SQLiteParameter("@cd_serial_number", cd_serial_number));
                                updCmd.Parameters.Add(new SQLiteParameter("@printer_list", printer_list));
                                updCmd.Parameters.Add(new SQLiteParameter("@cutter_list", cutter_list));
                                updCmd.Parameters.Add(new SQLiteParameter("@lang", lang));
                                updCmd.Parameters.Add(new SQLiteParameter("@id", id));
                                updCmd.ExecuteNonQuery();
                                updCmd.Dispose();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are printed rather than rethrown, so the caller cannot tell whether
                    // the row was written.
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    // Closing in finally runs on both the normal and the error path, before the
                    // using block disposes of the connection.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Merges repeated entries. If a row with the same objectID, type, product, language and
        /// data was created within the last number_days_old days, its hit_count goes up by one;
        /// otherwise a new row is inserted with a count of 1.
        /// </summary>
        public static void AddLog(string msn, string cd_serial_number, string type, string objID, string product, string lang, string data, int number_days_old)
        {
            using (SQLiteConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();

                    // number_days_old is an int, so only its digits (and a possible minus sign)
                    // are joined into the SQL. date('now','-7 days') gives the start of that day
                    // in UTC, and created is full timestamp text that compares greater than the
                    // bare date, so rows from the cutoff day itself still match.
                    string statement = "SELECT id FROM logs WHERE objectID = @objID AND type = @type AND product = @product "
                                     + "AND language = @lang AND data = @data AND created > date('now','-" + number_days_old + " days')";

                    // The shortened value is used for both the lookup and the insert, so a long
                    // message keeps matching its own stored copy. For example, 250 characters
                    // become the first 199. Null data throws at Length and ends in the catch.
                    string _new_data = data;
                    if (data.Length > 200)
                    {
                        _new_data = data.Substring(0, 199);
                    }

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        int id = 0;
                        cmd.Connection = conn;
                        cmd.CommandText = statement;
                        cmd.Parameters.Add(new SQLiteParameter("@objID", objID));
                        cmd.Parameters.Add(new SQLiteParameter("@type", type));
                        cmd.Parameters.Add(new SQLiteParameter("@product", product));
                        cmd.Parameters.Add(new SQLiteParameter("@lang", lang));
                        cmd.Parameters.Add(new SQLiteParameter("@data", _new_data));
                        SQLiteDataReader dataReader = cmd.ExecuteReader();
                        // If more than one row matches, only the last id read is updated.
                        while (dataReader.Read())
                        {
                            id = dataReader.GetInt32(dataReader.GetOrdinal("id"));
                        }
                        cmd.Dispose();
                        if (id == 0)
                        {
                            using (SQLiteCommand insertCmd = new SQLiteCommand())
                            {
                                // New rows start with hit_count 1. The msn and serial number are
                                // stored here, but they are not part of the lookup above.
                                string InsertCmd = "INSERT INTO logs(type, objectID, product, language, hit_count, data, msn, cd_serial_number, created) "
                                                 + " VALUES(@type, @objID, @product, @lang, 1, @data, @msn, @cd_serial_number, CURRENT_TIMESTAMP)";
                                insertCmd.Connection = conn;
                                insertCmd.CommandText = InsertCmd;
                                insertCmd.Parameters.Add(new SQLiteParameter("@type", type));
                                insertCmd.Parameters.Add(new SQLiteParameter("@objID", objID));
                                insertCmd.Parameters.Add(new SQLiteParameter("@product", product));
                                insertCmd.Parameters.Add(new SQLiteParameter("@lang", lang));
                                insertCmd.Parameters.Add(new SQLiteParameter("@data", _new_data));
                                insertCmd.Parameters.Add(new SQLiteParameter("@msn", msn));
                                insertCmd.Parameters.Add(new SQLiteParameter("@cd_serial_number", cd_serial_number));
                                insertCmd.ExecuteNonQuery();
                                insertCmd.Dispose();
                            }
                        }
                        else
                        {
                            using (SQLiteCommand updCmd = new SQLiteCommand())
                            {
                                // Moving created to now on each hit restarts the window, so an
                                // entry repeated at least once every number_days_old days keeps
                                // adding to the same row with no end.
                                string UpdateCmd = "UPDATE logs SET hit_count = hit_count+1, msn = @msn, cd_serial_number = @cd_serial_number, created = CURRENT_TIMESTAMP WHERE id = @id";
                                updCmd.Connection = conn;
                                updCmd.CommandText = UpdateCmd;
                                updCmd.Parameters.Add(new SQLiteParameter("@msn", msn));
                                updCmd.Parameters.Add(new SQLiteParameter("@cd_serial_number", cd_serial_number));
                                updCmd.Parameters.Add(new SQLiteParameter("@id", id));
                                updCmd.ExecuteNonQuery();
                                updCmd.Dispose();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns only rows flagged is_dirty, meaning those AddUser has written since the last
        /// UsersReported call. NULL columns leave the matching User property at its default. If an
        /// error occurs, the list holds whatever rows were read before it, and may be empty.
        /// </summary>
        public static List<User> GetAllUsers()
        {
            List<User> list = new List<User>();
            using (SQLiteConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();
                    string statement = "SELECT * FROM users where is_dirty = 1";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        cmd.CommandText = statement;
                        SQLiteDataReader dataReader = cmd.ExecuteReader();
                        while (dataReader.Read())
                        {
                            User u = new User();
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("product")))
                            {
                                u.Product = dataReader.GetString(dataReader.GetOrdinal("product"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("language")))
                            {
                                u.Language = dataReader.GetString(dataReader.GetOrdinal("language"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("version")))
                            {
                                u.Version = dataReader.GetString(dataReader.GetOrdinal("version"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("os")))
                            {
                                u.Os = dataReader.GetString(dataReader.GetOrdinal("os"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("msn")))
                            {
                                u.Msn = dataReader.GetString(dataReader.GetOrdinal("msn"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("resolution_width")))
                            {
                                // Resolution is passed on as the stored text and is not converted
                                // back to a number.
                                u.Resolution_Width = dataReader.GetString(dataReader.GetOrdinal("resolution_width"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("resolution_height")))
                            {
                                u.Resolution_Height = dataReader.GetString(dataReader.GetOrdinal("resolution_height"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("cd_serial_number")))
                            {
                                u.CD_Serial_Number = dataReader.GetString(dataReader.GetOrdinal("cd_serial_number"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("printer_list")))
                            {
                                u.Printer_List = dataReader.GetString(dataReader.GetOrdinal("printer_list"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("cutter_list")))
                            {
                                u.Cutter_List = dataReader.GetString(dataReader.GetOrdinal("cutter_list"));
                            }

                            list.Add(u);
                        }
                        cmd.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            return list;
        }

        /// <summary>
        /// Returns every log row, in the order SQLite gives without an ORDER BY, with the same NULL
        /// and error handling as GetAllUsers.
        /// </summary>
        public static List<Log> GetAllLogs()
        {
            List<Log> list = new List<Log>();
            using (SQLiteConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();
                    string statement = "SELECT * FROM logs";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        cmd.CommandText = statement;
                        SQLiteDataReader dataReader = cmd.ExecuteReader();
                        while (dataReader.Read())
                        {
                            Log log = new Log();
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("msn")))
                            {
                                log.Msn = dataReader.GetString(dataReader.GetOrdinal("msn"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("type")))
                            {
                                log.Type = dataReader.GetString(dataReader.GetOrdinal("type"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("objectID")))
                            {
                                log.ObjectID = dataReader.GetString(dataReader.GetOrdinal("objectID"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("product")))
                            {
                                // The product column is copied into the Project property.
                                log.Project = dataReader.GetString(dataReader.GetOrdinal("product"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("language")))
                            {
                                log.Language = dataReader.GetString(dataReader.GetOrdinal("language"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("hit_count")))
                            {
                                log.HitCount = dataReader.GetInt32(dataReader.GetOrdinal("hit_count"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("data")))
                            {
                                log.Data = dataReader.GetString(dataReader.GetOrdinal("data"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("created")))
                            {
                                // created holds CURRENT_TIMESTAMP text, which the SQLite provider
                                // parses into a DateTime here.
                                log.Created = dataReader.GetDateTime(dataReader.GetOrdinal("created"));
                            }
                            if (!dataReader.IsDBNull(dataReader.GetOrdinal("cd_serial_number")))
                            {
                                log.CD_Serial_Num = dataReader.GetString(dataReader.GetOrdinal("cd_serial_number"));
                            }
                            list.Add(log);
                        }
                        cmd.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            return list;
        }

        /// <summary>
        /// Clears is_dirty on every row, so the next GetAllUsers returns only rows AddUser writes
        /// after this call. A row written between a GetAllUsers read and this call is cleared
        /// without ever having been returned.
        /// </summary>
        public static void UsersReported()
        {
            using (SQLiteConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();
                    string updCmd = "update users set is_dirty = 0";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        cmd.CommandText = updCmd;
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Removes every log row, so later AddLog calls find no earlier match and start new rows
        /// with hit_count 1.
        /// </summary>
        public static void DeleteAllLogs()
        {
            using (SQLiteConnection conn = GetConnection())
            {
                try
                {
                    conn.Open();
                    string deleteCmd = "DELETE FROM logs";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        cmd.CommandText = deleteCmd;
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns "" when the subkey does not exist or when any exception occurs, including a
        /// value that is not a string. If the subkey exists but has no such value, GetValue yields
        /// null and that null is returned.
        /// </summary>
        public static string HKLM_GetString(string path, string key)
        {
            try
            {
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path);
                if (rk == null) return "";
                return (string)rk.GetValue(key);
            }
            catch { return ""; }
        }

        /// <summary>
        /// Builds a readable Windows name from the ProductName and CSDVersion registry values. For
        /// example, "Windows 7 Professional" with "Service Pack 1" becomes "Microsoft Windows 7
        /// Professional Service Pack 1".
        /// </summary>
        public static string FriendlyName()
        {
            string ProductName = HKLM_GetString("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName");
            string CSDVersion = HKLM_GetString("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "CSDVersion");
            if (ProductName != "")
            {
                // "Microsoft " is added only when the product name does not already begin with
                // "Microsoft", and the service pack is added only when CSDVersion is not the empty
                // string.
                return (ProductName.StartsWith("Microsoft") ? "" : "Microsoft ") + ProductName +
                            (CSDVersion != "" ? " " + CSDVersion : "");
            }
            // An empty ProductName, such as one caused by the registry read failing, gives an
            // empty name, and AddUser then stores and compares that empty string.
            return "";
        } 
        
        
    }

}
