/*
 * Reads and writes rows of the vehicle_libraries SQLite table and fetches the library list from a
 * remote server. Methods that take a password open their own connection through
 * Connection.GetVehicleConnection. Methods that take a SQLiteTransaction run their commands inside
 * the caller's transaction and leave commit or rollback to it. GetAllFromServer turns a JSON reply
 * into a CorpSearchResult of libraries and pattern statuses, and Deactivate_all and AddUpdate let
 * those results be written back: deactivation clears is_available on every row, and AddUpdate sets
 * it to 1 again for each library it stores. Most failures are rethrown as VehicleException, though
 * some paths only write to the console or show a message box.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using Brarenix.DraneVel.Common;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;

namespace Brarenix.DraneVel.CaltaFen
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls, connections and
    /// transactions.
    /// </summary>
    class VehicleLibraryController
    {

        public VehicleLibraryController()
        { }

        /// <summary>
        /// Opens a connection from the password and delegates to the connection overload. A
        /// duplicate name reaches the caller as VehicleException. Any other exception is caught and
        /// written to the console only when the connection had already opened, and the method then
        /// returns false, so false means a failure other than a duplicate.
        /// </summary>
        public bool Add(VehicleLibrary libraryObj, string password)
        {
            bool return_val = false;
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    return_val = Add(libraryObj, connection);

                }
                catch (VehicleException vex)
                {
                    throw vex;
                }
                catch (Exception e)
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return return_val;
        }

        /// <summary>
        /// The caller owns the connection and must have opened it, because this overload neither
        /// opens nor closes it. It returns true on success and throws rather than returning false.
        /// </summary>
        public bool Add(VehicleLibrary libraryObj, SQLiteConnection connection)
        {
                // The match uses lower() on both sides and the trimmed name, so "Cars " is
                // rejected when "cars" exists. AddUpdate and GetByName compare names without
                // lower().
                string sqlNameCount = "select count(*) from vehicle_libraries where lower(name) = lower(@name)";
                               
                SQLiteCommand cmdNameCount = new SQLiteCommand(sqlNameCount, connection);
                cmdNameCount.Parameters.Add(new SQLiteParameter("@name", libraryObj.Name.Trim()));
                cmdNameCount.ExecuteNonQuery();

                // ExecuteScalar returns the single count value, and any count above zero aborts
                // before the insert runs.
                if (Convert.ToInt32(cmdNameCount.ExecuteScalar()) > 0)
                {
                    throw new VehicleException("Unable to add library. It already exists");
                }

                string sqlLastId = "select max(id)+1 as new_id from vehicle_libraries";
                SQLiteCommand cmdLastId = new SQLiteCommand(sqlLastId, connection);

                int id = 0;
                SQLiteDataReader rdrLastId = cmdLastId.ExecuteReader();
                while (rdrLastId.Read())
                {
                    if (!rdrLastId.IsDBNull(rdrLastId.GetOrdinal("new_id")))
                    {
                        id = rdrLastId.GetInt32(rdrLastId.GetOrdinal("new_id"));
                    }
                }


                // Only the name is written, so last_updated, is_available, sort_order and old_ids
                // take the table's column defaults.
                string sql = "insert into vehicle_libraries(name) values(@name)";
                SQLiteCommand cmd = new SQLiteCommand(sql, connection);
                cmd.Parameters.Add(new SQLiteParameter("@name", libraryObj.Name.Trim()));
                cmd.ExecuteNonQuery();
                
                return true;

        }

        /// <summary>
        /// Inserts or updates a row keyed on the trimmed name inside the caller's transaction, then
        /// returns the same object with Id set to the stored row's id. Any exception is logged and
        /// rethrown as VehicleException with the original message appended.
        /// </summary>
        public VehicleLibrary AddUpdate(VehicleLibrary libraryObj, bool ignore_date, SQLiteTransaction transaction)
        {
            int id = -1;

            try
            {
                // This plain equality has no lower(), unlike the check in Add, so how letter case
                // is treated depends on the column's collation.
                string sql = "select id from vehicle_libraries where name = @name";
                int library_count = 0;

                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@name", libraryObj.Name.Trim()));

                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            if (!rdr.IsDBNull(rdr.GetOrdinal("id")))
                            {
                                id = rdr.GetInt32(rdr.GetOrdinal("id"));
                            }
                            // Every matching row is counted, so the update branch below runs only
                            // when exactly one library has the name. Zero matches and several
                            // matches both fall through to an insert.
                            library_count++;

                        }
                    }

                    cmd.Dispose();

                }


                if (library_count == 1)
                {
                    // Updating a row also re-enables it. If Deactivate_all ran earlier in the same
                    // transaction, this is what makes the library visible again.
                    StringBuilder sqlUpdate = new StringBuilder("update vehicle_libraries set name = @name, is_available = 1, sort_order = @sort_order, old_ids = @old_ids ");

                    // When ignore_date is true, the stored last_updated is left as it is, and the
                    // @date parameter is neither used nor added.
                    if (!ignore_date)
                    {
                        sqlUpdate.Append(", last_updated = @date ");
                    }
                    sqlUpdate.Append("WHERE id = @id");

                    using (SQLiteCommand cmdUpdate = new SQLiteCommand())
                    {
                        cmdUpdate.Transaction = transaction;
                        cmdUpdate.CommandText = sqlUpdate.ToString();
                        cmdUpdate.Parameters.Add(new SQLiteParameter("@name", libraryObj.Name.Trim()));
                        cmdUpdate.Parameters.Add(new SQLiteParameter("@sort_order", libraryObj.Sort_Order));
                        cmdUpdate.Parameters.Add(new SQLiteParameter("@old_ids", libraryObj.Old_Ids));

                        if (!ignore_date)
                        {
                            cmdUpdate.Parameters.Add(new SQLiteParameter("@date", libraryObj.Last_Updated));
                        }
                        
                        cmdUpdate.Parameters.Add(new SQLiteParameter("@id", id));
                        cmdUpdate.ExecuteNonQuery();
                        cmdUpdate.Dispose();

                    }
                }
                else
                {
                    // New rows are always created with is_available set to 1.
                    string sqlInsert = "insert into vehicle_libraries(name, last_updated, is_available, sort_order, old_ids) values(@name, @date, 1, @sort_order, @old_ids)";

                    using (SQLiteCommand cmdInsert = new SQLiteCommand())
                    {
                        cmdInsert.Transaction = transaction;
                        cmdInsert.CommandText = sqlInsert;
                        cmdInsert.Parameters.Add(new SQLiteParameter("@name", libraryObj.Name.Trim()));

                   
                        // The insert always needs a date, so when ignore_date is set the value
                        // comes from Connection.application_start_date instead of the object.
                        if (!ignore_date)
                        {
                            cmdInsert.Parameters.Add(new SQLiteParameter("@date", libraryObj.Last_Updated));
                        }
                        else
                        {
                            cmdInsert.Parameters.Add(new SQLiteParameter("@date", Connection.application_start_date));
                        }

                        cmdInsert.Parameters.Add(new SQLiteParameter("@sort_order", libraryObj.Sort_Order));
                        cmdInsert.Parameters.Add(new SQLiteParameter("@old_ids", libraryObj.Old_Ids));

                    
                        cmdInsert.ExecuteNonQuery();
                        cmdInsert.Dispose();
                    }
                }

                // The id is read again by name after the write, because the insert path has no
                // other way to learn the new id. When several rows share the name, the last row
                // read wins. If no row is found, id keeps its earlier value, which starts at -1.
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@name", libraryObj.Name.Trim()));

                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            if (!rdr.IsDBNull(rdr.GetOrdinal("id")))
                            {
                                id = rdr.GetInt32(rdr.GetOrdinal("id"));
                            }
                        }
                    }

                    cmd.Dispose();

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw new VehicleException("Unable to add library. Error occured addUpdate function. " + ex.Message);
            }

            // This line is reached only when the whole try block succeeded.
            libraryObj.Id = id;

            return libraryObj;

        }

        /// <summary>
        /// Opens its own connection and deletes the row with the given id. It returns true whether
        /// or not a row matched, and exceptions from opening the connection or running the command
        /// reach the caller.
        /// </summary>
        public bool Delete(int id, string password)
        {
            SQLiteConnection connection = Connection.GetVehicleConnection(password);
            connection.Open();

            string sql = "delete from vehicle_libraries where id = @id";
            SQLiteCommand cmd = new SQLiteCommand(sql, connection);

            cmd.Parameters.Add(new SQLiteParameter("@id", id));

            cmd.ExecuteNonQuery();

            connection.Close();

            return true;

        }

        /// <summary>
        /// Joins the old_ids of every available row into one comma-separated string and splits it
        /// into an array. On any error the message goes to the console, and whatever was gathered
        /// so far is returned, which is at least the seed.
        /// </summary>
        public static string[] GetAvailableOldIDs(string password)
        {
            // The builder starts with "99", so the returned array always begins with that element.
            // The emptiness check below is therefore always true, and every value gets a leading
            // comma. Example: rows holding "4,7" and "12" give "99,4,7,12", which splits into four
            // strings.
            StringBuilder string_ids = new StringBuilder("99");

            try
            {
                using (SQLiteConnection rdrConnection = Connection.GetVehicleConnection(password))
                {
                    rdrConnection.Open();

                    using (SQLiteCommand cmdGetAvailIDs = new SQLiteCommand("select old_ids from vehicle_libraries where is_available = 1", rdrConnection))
                    {
                        using (SQLiteDataReader rdr = cmdGetAvailIDs.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                // Null and empty values are skipped so they add no empty entries
                                // to the array.
                                if (!rdr.IsDBNull(rdr.GetOrdinal("old_ids")) && rdr.GetString(rdr.GetOrdinal("old_ids")) != "")
                                {

                                    if (string_ids.ToString() != "")
                                    {
                                        string_ids.Append(",");
                                    }

                                    string_ids.Append(rdr.GetString(rdr.GetOrdinal("old_ids")));
                                }
                            }

                            cmdGetAvailIDs.Dispose();
                        }
                    }

                  

                    rdrConnection.Close();
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return string_ids.ToString().Split(new[] { ',' });
         

        }


        /// <summary>
        /// When no row has the id, the result is the object from the parameterless constructor.
        /// When several rows match, the last one read is kept. last_updated must be non-null,
        /// because GetDateTime is called without a null check.
        /// </summary>
        public VehicleLibrary GetById(int library_id, string password)
        {
            VehicleLibrary libraryObj = new VehicleLibrary();

            SQLiteConnection rdrConnection = Connection.GetVehicleConnection(password);
            rdrConnection.Open();

            string sql = "select * from vehicle_libraries where id = @library_id";

            SQLiteCommand cmd = new SQLiteCommand
            {
                Connection = rdrConnection,
                CommandText = sql
            };

            cmd.Parameters.Add(new SQLiteParameter("@library_id", library_id));

            using (SQLiteDataReader rdr = cmd.ExecuteReader())
            {
                while (rdr.Read())
                {
                    libraryObj = new VehicleLibrary(rdr.GetInt32(rdr.GetOrdinal("id")), rdr.GetString(rdr.GetOrdinal("name")), rdr.GetDateTime(rdr.GetOrdinal("last_updated")));
                }
            }

            rdrConnection.Close();

            return libraryObj;

        }

        /// <summary>
        /// Works like GetById but matches on the exact, untrimmed name. With duplicate names, the
        /// last row read is returned.
        /// </summary>
        public VehicleLibrary GetByName(string name, string password)
        {
            VehicleLibrary libraryObj = new VehicleLibrary();

            SQLiteConnection rdrConnection = Connection.GetVehicleConnection(password);
            rdrConnection.Open();

            string sql = "select * from vehicle_libraries where name = @name";

            SQLiteCommand cmd = new SQLiteCommand
            {
                Connection = rdrConnection,
                CommandText = sql
            };

            cmd.Parameters.Add(new SQLiteParameter("@name", name));

            using (SQLiteDataReader rdr = cmd.ExecuteReader())
            {
                while (rdr.Read())
                {
                    libraryObj = new VehicleLibrary(rdr.GetInt32(rdr.GetOrdinal("id")), rdr.GetString(rdr.GetOrdinal("name")), rdr.GetDateTime(rdr.GetOrdinal("last_updated")));
                }
            }

            rdrConnection.Close();

            return libraryObj;

        }

        /// <summary>
        /// Transaction-bound form of the name lookup. Rows with a null id are skipped, the name is
        /// not trimmed, and any error is rethrown as VehicleException.
        /// </summary>
        public VehicleLibrary GetByName(string name, SQLiteTransaction transaction)
        {
            VehicleLibrary libraryObj = new VehicleLibrary();

            try
            {
                string sql = "select * from vehicle_libraries where name = @name";

                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@name", name));

                    SQLiteDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        if (!rdr.IsDBNull(rdr.GetOrdinal("id")))
                        {
                            libraryObj = new VehicleLibrary(rdr.GetInt32(rdr.GetOrdinal("id")), rdr.GetString(rdr.GetOrdinal("name")), rdr.GetDateTime(rdr.GetOrdinal("last_updated")));
                        }
                    }

                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new VehicleException("Unable to get library. Error occured GetByName function. " + ex.Message);
            }

            return libraryObj;

        }

        /// <summary>
        /// Returns the oldest last_updated as "yyyy-MM-dd HH:mm:ss" text, the same pattern
        /// string_to_datetime parses, or "" when nothing is found.
        /// </summary>
        public string GetOldestDate(SQLiteTransaction transaction)
        {
            string oldest_date = "";
            VehicleLibrary libraryObj = new VehicleLibrary();

            try
            {
                // In SQLite, a bare column next to min() takes its value from the row that holds
                // the minimum, so min_date is the formatted oldest timestamp. An empty table
                // yields one row of NULLs, which leaves oldest_date as "".
                string sql = "select min(last_updated), strftime( '%Y-%m-%d %H:%M:%S', last_updated) min_date from vehicle_libraries";

                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;

                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            if (!rdr.IsDBNull(rdr.GetOrdinal("min_date")))
                            {
                                oldest_date = rdr.GetString(rdr.GetOrdinal("min_date"));
                            }
                        }
                    }
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new VehicleException("Unable to get oldest library date. Error occured GetOldestDate function. " + ex.Message);
            }

            return oldest_date;

        }
        /// <summary>
        /// Lists available libraries ordered by sort_order and then name, filling in only id and
        /// name. On any failure it logs the message, shows a localized connection-error message box
        /// and returns the partial or empty list instead of letting the exception reach the caller.
        /// </summary>
        public List<VehicleLibrary> GetAll(string password)
        {
            List<VehicleLibrary> libraryList = new List<VehicleLibrary>();
            try
            {
                using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
                {
                    connection.Open();
                   
                    using (SQLiteCommand cmd = new SQLiteCommand("select * from vehicle_libraries where is_available = 1 order by sort_order, name", connection))
                    {
                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                VehicleLibrary library = new VehicleLibrary(rdr.GetInt32(rdr.GetOrdinal("id")), rdr.GetString(rdr.GetOrdinal("name")));
                                libraryList.Add(library);

                            }
                            cmd.Dispose();
                        }
                    }
                  
                   
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_UNABLE_TO_CONNECT_DB));
            }

            return libraryList;

        }

        /// <summary>
        /// Returns only the names of available libraries, in descending name order, read inside the
        /// caller's transaction. Failures become VehicleException.
        /// </summary>
        public List<string> GetAllLibraryNames(SQLiteTransaction transaction)
        {
            List<string> libraryList = new List<string>();

            try
            {
                string sql = "select name from vehicle_libraries where is_available = 1 order by name desc";

                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                   
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;

                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            libraryList.Add(rdr.GetString(rdr.GetOrdinal("name")));
                        }
                    }

                    cmd.Dispose();
                }


            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw new VehicleException("Unable to query libraries. Error occured GetAllLibraryNames function. " + ex.Message);
            }

            return libraryList;

        }


        /// <summary>
        /// Posts the machine serial number to url plus a fixed export path and parses the JSON
        /// reply into a CorpSearchResult. The request and the response are both synchronous, and
        /// network or HTTP errors from GetRequestStream or GetResponse reach the caller unwrapped.
        /// </summary>
        public CorpSearchResult GetAllFromServer(string msn, string url)
        {
           

            CorpSearchResult searchResult = new CorpSearchResult();
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url + "/export_for_signlab_libraries/");
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";

            using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                // JavaScriptSerializer writes this list as a JSON array of objects with Key and
                // Value properties, not as a single object of name/value pairs.
                var data = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("machine_sn",msn),
                new KeyValuePair<string, string>("pin","CORP")
            };
                var serializer = new JavaScriptSerializer();
                string json = serializer.Serialize(data);
                streamWriter.Write(json);
                streamWriter.Flush();
                streamWriter.Close();
            }
            using (StreamReader strReader = new StreamReader(((HttpWebResponse)(httpWebRequest.GetResponse())).GetResponseStream()))
            {
                string responseMessage = strReader.ReadToEnd();

                // Raising MaxJsonLength to int.MaxValue lifts the serializer's default size limit
                // for the reply. The result is used dynamically, so a missing key or a wrong type
                // fails only at run time.
                dynamic datamodel = new JavaScriptSerializer
                {
                    MaxJsonLength = int.MaxValue
                }.DeserializeObject(responseMessage);

                // A non-empty message field means the server refused the request, and its text is
                // carried into the exception.
                if ((datamodel["message"]) != "")
                {
                    throw new VehicleException("Unable to retrieve libraries from server: " + datamodel["message"], false);
                }

                // One timestamp from the reply is applied to every library below. A missing or
                // empty date gives DateTime.MinValue.
                DateTime lastUpdateDate = string_to_datetime(datamodel["date"]);

                int patternsCount = 0;

                // Put all patterns into a list
                try
                {
                    // The empty catch around this loop means a malformed or missing
                    // pattern_statuses stops collecting statuses but keeps those already added,
                    // and library parsing still runs.
                    for (; patternsCount < datamodel["pattern_statuses"].Length; patternsCount++)
                    {
                        VehiclePatternStatus status = new VehiclePatternStatus();
                        status.Id = Convert.ToInt32(datamodel["pattern_statuses"][patternsCount]["VehiclePatternStatus"]["id"]);
                        status.Name = datamodel["pattern_statuses"][patternsCount]["VehiclePatternStatus"]["name"];
                        status.Color = datamodel["pattern_statuses"][patternsCount]["VehiclePatternStatus"]["rgb"];
                        status.TextColor = datamodel["pattern_statuses"][patternsCount]["VehiclePatternStatus"]["textrgb"];

                        searchResult.PatternStatuses.Add(status);
                    }
                }
                catch (Exception)
                {
                }

                // Put all vehicle libraries into a list
                for (int count = 0; count < datamodel["libraries"].Length; count++)
                {
                    // Int32.Parse needs the id to arrive as a JSON string. Unlike the statuses
                    // loop, nothing here catches a failure, so one bad library entry aborts the
                    // whole call.
                    int libraryId = Int32.Parse(datamodel["libraries"][count]["VehicleLibrary"]["id"]);
                    string libraryName = datamodel["libraries"][count]["VehicleLibrary"]["name"];
                    VehicleLibrary library = new VehicleLibrary(libraryId, libraryName, lastUpdateDate);

                    // sort_order and old_ids are optional, and when they are null the object keeps
                    // its own values.
                    if (datamodel["libraries"][count]["VehicleLibrary"]["sort_order"] != null)
                    {
                        library.Sort_Order = Int32.Parse(datamodel["libraries"][count]["VehicleLibrary"]["sort_order"]);
                    }

                    if (datamodel["libraries"][count]["VehicleLibrary"]["old_ids"] != null)
                    {
                        library.Old_Ids = datamodel["libraries"][count]["VehicleLibrary"]["old_ids"];
                    }

                    searchResult.Libraries.Add(library);
                }

            }

            return searchResult;
        }

        /// <summary>
        /// Parses only the exact "yyyy-MM-dd HH:mm:ss" pattern with the invariant culture, so
        /// 24-hour time and two-digit fields are required. Null or "" returns DateTime.MinValue,
        /// and any other mismatch throws FormatException.
        /// </summary>
        public DateTime string_to_datetime(string date_str)
        {
            DateTime newDate = new DateTime();

            if (date_str != null && date_str != "")
            {
                newDate = DateTime.ParseExact(date_str, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

            }

            return newDate;

        }

        /// <summary>
        /// Renames the row with the given id and re-enables it, using its own connection.
        /// sort_order, old_ids and last_updated are left unchanged, and true is returned even when
        /// no row matched.
        /// </summary>
        public bool Update(VehicleLibrary libraryObj, string password)
        {
            SQLiteConnection connection = Connection.GetVehicleConnection(password);
            connection.Open();

            string sql = "update vehicle_libraries set name = @name, is_available = 1 where id= @id";
            SQLiteCommand cmd = new SQLiteCommand(sql, connection);
          
            cmd.Parameters.Add(new SQLiteParameter("@name", libraryObj.Name.Trim()));
            cmd.Parameters.Add(new SQLiteParameter("@id", libraryObj.Id));

            cmd.ExecuteNonQuery();
            connection.Close();

            return true;
        }

        /// <summary>
        /// Clears is_available on every row inside the caller's transaction without deleting
        /// anything. Rows then stay hidden from GetAll, GetAllLibraryNames and GetAvailableOldIDs
        /// until AddUpdate or Update sets the flag again, and rolling back the transaction restores
        /// the earlier flags.
        /// </summary>
        public bool Deactivate_all(SQLiteTransaction transaction)
        {
            try
            {
                string sql = "update vehicle_libraries set is_available = 0";

                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw new VehicleException("Unable to deactivate libraries. Error occured addUpdate function.");
            }

            return true;
        }

    }

}
