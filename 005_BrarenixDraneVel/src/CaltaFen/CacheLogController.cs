/*
 * Keeps a local SQLite log of machine activity, both cuts with their vehicle, film, template and
 * part details and other activity types such as the 'tvechicle_update' rows, and reads it back for
 * summaries, lookup lists, CSV export and upload. AddLog writes one log row and its part rows in a
 * single transaction. PushLogs gets every unsent row with its parts from GetLogsToPush, posts them
 * as JSON and, when the reply's message is empty, calls MarkAllPushed with the highest id it sent.
 * Every database method opens its own connection from Connection.GetVehicleConnection with the
 * caller's password and closes it before returning, so nothing is kept between calls.
 * VehicleException passes through those methods, while other exceptions are written to the console
 * and an empty, partial or false result is returned.
 */
using Brarenix.DraneVel.CaltaFen.users;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;


namespace Brarenix.DraneVel.CaltaFen
{
    /// <summary>
    /// Holds no fields; each database method below opens, uses and closes its own connection, so
    /// calls do not depend on each other except through the rows they read and write.
    /// </summary>
    class CacheLogController
    {
        public CacheLogController()
        {
        }

        /// <summary>
        /// Writes one row to cache_activity_log and, in the same transaction, one vehicle_parts row
        /// per entry in log.Parts. Only a VehicleException reaches the caller. Any other exception
        /// is written to the console, the transaction is disposed without a commit, and false is
        /// returned.
        /// </summary>
        public bool AddLog(CacheLog log, String password)
        {
            // Stays true unless an exception other than VehicleException is caught, so the caller
            // gets false only for a failed write.
            Boolean result = true;
            // Declared outside the try so that finally can dispose it; if Open or BeginTransaction
            // throws, it is still null and the dispose is skipped.
            SQLiteTransaction myTrans = null;

            // The password is handed to Connection.GetVehicleConnection, so the rows go to
            // whichever database that password opens; readers must use the same password to see
            // them.
            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    conn.Open();
                    // The log insert, the id lookup and every part insert share this transaction,
                    // so Commit keeps all of them together; if anything throws first, disposing
                    // the uncommitted transaction in finally rolls every row from this call back.
                    myTrans = conn.BeginTransaction();

                    DateTime datetime = DateTime.Now;
                    // ConvertTime applies daylight saving for the given instant, so summer entries
                    // get the daylight offset.
                    TimeZoneInfo eastern_timezone = Connection.EasternTimeZone();
                    // Going through UTC first makes the result Eastern wall-clock time whatever
                    // zone the machine is set to, so the created column holds Eastern time and not
                    // the machine's own local time.
                    datetime = TimeZoneInfo.ConvertTime(datetime.ToUniversalTime(), eastern_timezone);

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = myTrans;

                        // The comparison is exact and case-sensitive; any other type, "Cut"
                        // included, takes the short insert below, which fills only the seven
                        // common columns and leaves every cut column NULL.
                        if (log.Type == "cut")
                        {
                            cmd.CommandText = "insert into cache_activity_log (machine_sn, ip, activity, type, is_pushed, vehicle_id, created, "
                                                                        + " make, model, trim, start_year, end_year, film_brand, film_type, film_name, film_width, material_number, lot_number, box_number, material_cost_per_foot, "
                                                                        + " template_length, template_width, template_area_sq_ft, waste_sq_ft, spoilage_sq_ft, efficiency, remote_user_id, number_of_parts, pattern_names, vin, order_number, "
                                                                        + " is_new_cut, reason, flag_rate, revenue, rate_film_type, car_type ) "
                                                                        + " VALUES (@machine_sn, @ip, @activity, @type, @is_pushed, @vid, @dateTime, "
                                                                        + " @make, @model, @trim, @start_year, @end_year, @film_brand, @film_type, @film_name, @film_width, @material_number, @lot_number, @box_number, @material_cost_per_foot, "
                                                                        + " @template_length, @template_width, @template_area_sq_ft, @waste_sq_ft, @spoilage_sq_ft, @efficiency, @remote_user_id, @number_of_parts, @pattern_names, @vin, @order_number, "
                                                                        + " @is_new_cut, @reason, @flag_rate, @revenue, @rate_film_type, @car_type )";
                        } else
                        {
                            cmd.CommandText = "insert into cache_activity_log (machine_sn, ip, activity, type, is_pushed, vehicle_id, created) "
                                                                        + " VALUES (@machine_sn, @ip, @activity, @type, @is_pushed, @vid, @dateTime) ";
                        }
                        
                        // The seven common parameters are bound for both statements, so their
                        // names must appear as placeholders in either CommandText chosen above.
                        cmd.Parameters.Add(new SQLiteParameter("@machine_sn", log.Machine_sn));
                        cmd.Parameters.Add(new SQLiteParameter("@ip", log.IP));
                        cmd.Parameters.Add(new SQLiteParameter("@activity", log.Activity));
                        cmd.Parameters.Add(new SQLiteParameter("@type", log.Type));
                        cmd.Parameters.Add(new SQLiteParameter("@is_pushed", log.Is_pushed));
                        cmd.Parameters.Add(new SQLiteParameter("@vid", log.Vehicle_id));
                        // Bound as a DateTime value, which later reads back with GetDateTime and
                        // which GetSummary groups by day, month and year with strftime.
                        cmd.Parameters.Add(new SQLiteParameter("@dateTime", datetime));

                        // Uses the same test as the choice of statement, so the cut parameters are
                        // bound exactly when the long insert needs them; both tests must change
                        // together.
                        if ( log.Type == "cut")
                        {
                            // get all the trims names and concatenate it
                            StringBuilder trimBuilder = new StringBuilder();
                            // Trim names are appended with no separator, so trims "LX" and "Sport"
                            // give "LXSport". A cut log must carry a Vehicle with Make, Model and
                            // Trims set; a null one throws here, and the method returns false with
                            // nothing written.
                            foreach ( VehicleTrim trim in log.Vehicle.Trims )
                            {
                                trimBuilder.Append(trim.Name);
                            }

                            cmd.Parameters.Add(new SQLiteParameter("@make", log.Vehicle.Make.Name));
                            cmd.Parameters.Add(new SQLiteParameter("@model", log.Vehicle.Model.Name));
                            cmd.Parameters.Add(new SQLiteParameter("@trim", trimBuilder.ToString() ));
                            cmd.Parameters.Add(new SQLiteParameter("@start_year", log.Vehicle.Start_year));
                            cmd.Parameters.Add(new SQLiteParameter("@end_year", log.Vehicle.End_year));
                            cmd.Parameters.Add(new SQLiteParameter("@film_brand", log.FilmBrand));
                            cmd.Parameters.Add(new SQLiteParameter("@film_type", log.FilmType));
                            cmd.Parameters.Add(new SQLiteParameter("@film_name", log.FilmName));
                            cmd.Parameters.Add(new SQLiteParameter("@film_width", log.FilmWidth));
                            cmd.Parameters.Add(new SQLiteParameter("@material_number", log.MaterialNumber));
                            cmd.Parameters.Add(new SQLiteParameter("@lot_number", log.LotNumber));
                            cmd.Parameters.Add(new SQLiteParameter("@box_number", log.BoxNumber));
                            // The column material_cost_per_foot is filled from Price_per_sq_ft,
                            // and GetLogsToPush reads it back into that same property.
                            cmd.Parameters.Add(new SQLiteParameter("@material_cost_per_foot", log.Price_per_sq_ft));
                            cmd.Parameters.Add(new SQLiteParameter("@template_length", log.TemplateLength));
                            cmd.Parameters.Add(new SQLiteParameter("@template_width", log.TemplateWidth));
                            cmd.Parameters.Add(new SQLiteParameter("@template_area_sq_ft", log.TemplateSquareFt));
                            cmd.Parameters.Add(new SQLiteParameter("@waste_sq_ft", log.WasteSquareFt));
                            cmd.Parameters.Add(new SQLiteParameter("@spoilage_sq_ft", log.SpoilageSquareFt));
                            cmd.Parameters.Add(new SQLiteParameter("@efficiency", log.Effeciency));
                            // Stores the remote id of the user, not a local one; GetAllCuts turns
                            // it into a local username through the users table.
                            cmd.Parameters.Add(new SQLiteParameter("@remote_user_id", log.User_Remote_id));
                            cmd.Parameters.Add(new SQLiteParameter("@number_of_parts", log.NumberOfParts));
                            cmd.Parameters.Add(new SQLiteParameter("@pattern_names", log.PatternNames));
                            cmd.Parameters.Add(new SQLiteParameter("@vin", log.VIN));
                            cmd.Parameters.Add(new SQLiteParameter("@order_number", log.OrderNumber));

                            // A new cut is written as 1 and a recut as 0. GetLogsToPush treats a
                            // non-null 0 as false and any other non-null value as true.
                            if ( log.Is_New_Cut ) {
                                cmd.Parameters.Add(new SQLiteParameter("@is_new_cut", 1));
                            }
                            else
                            {
                                // The cast is needed because a literal 0 converts implicitly to
                                // any enum, so without it C# would choose the
                                // SQLiteParameter(string, DbType) constructor and bind no value at
                                // all; the literal 1 has no such conversion and already reaches
                                // the object overload.
                                cmd.Parameters.Add(new SQLiteParameter("@is_new_cut", (object)0));
                            }

                            cmd.Parameters.Add(new SQLiteParameter("@reason", log.Reason));
                            cmd.Parameters.Add(new SQLiteParameter("@flag_rate", log.FlagRate));
                            cmd.Parameters.Add(new SQLiteParameter("@revenue", log.Revenue));
                            cmd.Parameters.Add(new SQLiteParameter("@rate_film_type", log.RateFilmType));
                            cmd.Parameters.Add(new SQLiteParameter("@car_type", log.CarType));
                        }

                        // Inserts the single log row; its new rowid is read straight after, on the
                        // same connection.
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                    }

                    // Every part row written below points at this id through its
                    // cache_activity_log_id column.
                    int cache_log_id = 0;

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = myTrans;
                        // last_insert_rowid is kept per connection, so it returns the id of the
                        // log row inserted just above and not a row from another connection; it
                        // must run before the part inserts, each of which would change it.
                        cmd.CommandText = "select last_insert_rowid() as last_id";
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("last_id")))
                                {
                                    cache_log_id = reader.GetInt32(reader.GetOrdinal("last_id"));
                                }
                            }
                        }
                    }

                    // One insert per part, in list order; an empty Parts list writes only the log
                    // row, and a null list throws, which returns false and rolls the log row back
                    // too.
                    foreach (CacheLogPart part in log.Parts)
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cmd.Transaction = myTrans;
                            // Square footage and the five set values are copied exactly as given;
                            // GetLogsToPush reads them back under the same column names.
                            cmd.CommandText = "insert into vehicle_parts ( cache_activity_log_id, name, square_ft, set_n1, set_n2, set_n3, set_n4, set_n5)"
                                                + " values (@cache_activity_log_id, @name, @square_ft, @set_n1, @set_n2, @set_n3, @set_n4, @set_n5)";
                            cmd.Parameters.Add(new SQLiteParameter("@cache_activity_log_id", cache_log_id));
                            cmd.Parameters.Add(new SQLiteParameter("@name", part.Name));
                            cmd.Parameters.Add(new SQLiteParameter("@square_ft", part.Square_ft));
                            cmd.Parameters.Add(new SQLiteParameter("@set_n1", part.Set_n1));
                            cmd.Parameters.Add(new SQLiteParameter("@set_n2", part.Set_n2));
                            cmd.Parameters.Add(new SQLiteParameter("@set_n3", part.Set_n3));
                            cmd.Parameters.Add(new SQLiteParameter("@set_n4", part.Set_n4));
                            cmd.Parameters.Add(new SQLiteParameter("@set_n5", part.Set_n5));
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }
                    }

                    // Commit is the last step of the try, so the rows are kept only when every
                    // insert before it has succeeded.
                    myTrans.Commit();
                }
                catch (VehicleException e)
                {
                    // A VehicleException leaves the method only after finally has disposed the
                    // uncommitted transaction, so nothing from this call stays in the database.
                    throw e;
                }
                catch (Exception e)
                {
                    // false tells the caller that neither the log row nor any part row was stored.
                    result = false;
                    // The message is printed only when the connection is open; if opening it
                    // failed, false is returned without any output.
                    if (conn.State == ConnectionState.Open)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                finally
                {
                    if (myTrans != null)
                    {
                        // Disposing a transaction that was never committed rolls it back; after a
                        // successful Commit it only releases the object.
                        myTrans.Dispose();
                    }

                    conn.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Flags every row that is still unsent, up to id last_id, as sent. This runs as one UPDATE
        /// in a transaction. Running it again when nothing is pending changes no rows.
        /// </summary>
        public bool MarkAllPushed(String password, int last_id)
        {
            Boolean result = true;
            SQLiteTransaction myTrans = null;

            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    conn.Open();
                    // A single UPDATE, so every matching row is flagged or none is.
                    myTrans = conn.BeginTransaction();

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = myTrans;
                        // Ids only grow (AUTOINCREMENT), so rows added after GetLogsToPush read
                        // the table are above last_id and stay unsent.
                        cmd.CommandText = "update cache_activity_log SET is_pushed = 1 WHERE is_pushed = 0 AND id <= @last_id";
                        // PushLogs passes the highest Id among the logs it just uploaded, so rows
                        // at or below it that are still unsent become flagged.
                        cmd.Parameters.Add(new SQLiteParameter("@last_id", last_id));
                        // The number of changed rows is not checked; zero changed rows is not
                        // treated as a failure.
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                    }

                    myTrans.Commit();
                    myTrans.Dispose();
                }
                catch (VehicleException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    // On failure the flags stay 0, so the same rows are read again by the next
                    // GetLogsToPush and uploaded once more.
                    if (conn.State == ConnectionState.Open)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                finally
                {
                    if (myTrans != null)
                    {
                        myTrans.Dispose();
                    }

                    conn.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Counts cuts and connection days for the current year, the current month and all time,
        /// under the keys year_cuts, month_cuts, all_cuts, year_connections, month_connections and
        /// all_connections. The three cut queries must run first because each connection figure
        /// adds the matching cut count: 2 distinct days with 'tvechicle_update' rows this month and
        /// 5 cuts this month give month_connections 7. If a query throws, keys added before it are
        /// kept and the later ones are missing, so a caller reading a key by index can get
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<string, int> GetSummary(String password)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            SQLiteTransaction myTrans = null;

            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    conn.Open();

                    // The current period comes from the machine's local clock, while the created
                    // values hold Eastern time as AddLog writes them.
                    int year = DateTime.Now.Year;
                    int month = DateTime.Now.Month;
                    int day = DateTime.Now.Day;

                    // Builds MM-YYYY to match strftime('%m-%Y'); month 3 gives "03-" followed by
                    // the four-digit year, and the zero pad is needed because %m always yields two
                    // digits.
                    StringBuilder month_and_year = new StringBuilder();
                    if (month < 10)
                    {
                        month_and_year.Append("0");
                    }
                    month_and_year.Append(month);
                    month_and_year.Append("-");
                    month_and_year.Append(year);

                    StringBuilder day_month_and_year = new StringBuilder();
                    if ( day < 10)
                    {
                        day_month_and_year.Append("0");
                    }
                    day_month_and_year.Append(day);
                    day_month_and_year.Append("-");
                    day_month_and_year.Append(month_and_year.ToString());

                    // get all the cuts made in the year
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    // An aggregate without GROUP BY always returns exactly one row, so each key is
                    // added once and Add never meets a duplicate. count(strftime(...)) counts
                    // every cut row whose created value parses as a date, not distinct days;
                    // strftime returns NULL for unparseable values and count skips NULL.
                    cmd.CommandText = "SELECT count(strftime('%d-%m-%Y', created)) AS as_count FROM cache_activity_log WHERE strftime('%Y', created) = @year_date AND type = 'cut'";
                    // strftime('%Y') yields four-digit text, which year.ToString() matches for any
                    // four-digit year.
                    cmd.Parameters.Add(new SQLiteParameter("@year_date", year.ToString()));
                    SQLiteDataReader myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (!myReader.IsDBNull(myReader.GetOrdinal("as_count")))
                        {
                            result.Add("year_cuts", myReader.GetInt32(myReader.GetOrdinal("as_count")));
                        }
                    }
                    myReader.Close();
                    cmd.Dispose();

                    // get all the cuts made in the month
                    cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    // Matches on month and year together, so the same month in an earlier year is
                    // not counted.
                    cmd.CommandText = "SELECT count(strftime('%d-%m-%Y', created)) AS as_count FROM cache_activity_log WHERE strftime('%m-%Y', created) = @month_year_date AND type = 'cut'";
                    cmd.Parameters.Add(new SQLiteParameter("@month_year_date", month_and_year.ToString() ));
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (!myReader.IsDBNull(myReader.GetOrdinal("as_count")))
                        {
                            result.Add("month_cuts", myReader.GetInt32(myReader.GetOrdinal("as_count")));
                        }
                    }
                    myReader.Close();
                    cmd.Dispose();

                    // get all the cuts
                    cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    // count(*) counts every cut row, including any whose created value does not
                    // parse as a date.
                    cmd.CommandText = "SELECT count(*) AS as_count FROM cache_activity_log WHERE type = 'cut'";
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (!myReader.IsDBNull(myReader.GetOrdinal("as_count")))
                        {
                            result.Add("all_cuts", myReader.GetInt32(myReader.GetOrdinal("as_count")));
                        }
                    }
                    myReader.Close();
                    cmd.Dispose();

                    // get distinct days connected in the year
                    cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    // Counts distinct days, so several 'tvechicle_update' rows on one day count
                    // once; the day string also holds month and year, so the same day number in
                    // different months stays separate.
                    cmd.CommandText = "SELECT count(distinct strftime('%d-%m-%Y', created)) as as_count FROM cache_activity_log WHERE strftime('%Y', created) = @year_date AND type = 'tvechicle_update'";
                    cmd.Parameters.Add(new SQLiteParameter("@year_date", year.ToString()));
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (!myReader.IsDBNull(myReader.GetOrdinal("as_count")))
                        {
                            // Reads year_cuts, which the first query added; moving this query
                            // ahead of it would throw KeyNotFoundException, which the catch below
                            // turns into a dictionary with missing keys.
                            result.Add("year_connections", (myReader.GetInt32(myReader.GetOrdinal("as_count")) + result["year_cuts"]));
                        }
                    }
                    myReader.Close();
                    cmd.Dispose();


                    cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    // The same distinct-day count as above, limited to the current month through
                    // the MM-YYYY string.
                    cmd.CommandText = "SELECT count(distinct strftime('%d-%m-%Y', created)) as as_count FROM cache_activity_log WHERE strftime('%m-%Y', created) = @month_year_date AND type = 'tvechicle_update'";
                    cmd.Parameters.Add(new SQLiteParameter("@month_year_date", month_and_year.ToString()));
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (!myReader.IsDBNull(myReader.GetOrdinal("as_count")))
                        {
                            // Adds month_cuts, so the second cut query must already have run.
                            result.Add("month_connections", (myReader.GetInt32(myReader.GetOrdinal("as_count")) + result["month_cuts"]));
                        }
                    }
                    myReader.Close();
                    cmd.Dispose();

                    cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    // No date filter: distinct update days over the whole table.
                    cmd.CommandText = "SELECT count(distinct strftime('%d-%m-%Y', created)) as as_count FROM cache_activity_log WHERE type = 'tvechicle_update'";
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (!myReader.IsDBNull(myReader.GetOrdinal("as_count")))
                        {
                            // Adds all_cuts; an update day and a cut on the same day are counted
                            // once each, not merged.
                            result.Add("all_connections", ( myReader.GetInt32(myReader.GetOrdinal("as_count")) + result["all_cuts"] ));
                        }
                    }
                    myReader.Close();
                    cmd.Dispose();
                }
                catch (VehicleException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    // The dictionary is returned with whatever keys were added before the failure.
                    if (conn.State == ConnectionState.Open)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                finally
                {
                    if (myTrans != null)
                    {
                        myTrans.Dispose();
                    }

                    conn.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns each distinct part number of the vehicles named by cut rows; NULL part numbers
        /// are skipped, and no ORDER BY is given, so the order is whatever SQLite returns.
        /// </summary>
        public List<string> GetAllPartNumbers(String password)
        {
            List<string> result = new List<string>();
            SQLiteTransaction myTrans = null;
            VehicleController vehicleController = new VehicleController();
            {
                using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
                {
                    try
                    {
                        conn.Open();
                        // The transaction wraps a single read, and committing it only ends it.
                        myTrans = conn.BeginTransaction();

                        // getting all the part numbers from the cuts
                        SQLiteCommand cmd = new SQLiteCommand();
                        cmd.Transaction = myTrans;
                        // The subquery collects the vehicle_id of every cut, so a vehicle cut many
                        // times contributes its part number once, and a cut whose vehicle_id
                        // matches no vehicles row contributes nothing.
                        cmd.CommandText = "select distinct(part_number) from vehicles where id in ( select vehicle_id from cache_activity_log where type = 'cut')";
                        SQLiteDataReader myReader = cmd.ExecuteReader();
                        while (myReader.Read())
                        {
                            if (!myReader.IsDBNull(myReader.GetOrdinal("part_number")))
                            {
                                result.Add(myReader.GetString(myReader.GetOrdinal("part_number")));
                            }
                        }
                        cmd.Dispose();

                        myTrans.Commit();
                        
                    }
                    catch (VehicleException e)
                    {
                        throw e;
                    }
                    catch (Exception e)
                    {
                        // On error the list keeps the part numbers read before the failure and is
                        // returned as is.
                        if (conn.State == ConnectionState.Open)
                        {
                            Console.WriteLine(e.Message);
                        }
                    }
                    finally
                    {
                        if (myTrans != null)
                        {
                            myTrans.Dispose();
                        }

                        conn.Close();
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Returns each distinct order number recorded on cut rows; NULL is skipped, and an empty
        /// string is kept as a value of its own.
        /// </summary>
        public List<string> GetAllOrderNumbers(String password)
        {
            List<string> result = new List<string>();
            SQLiteTransaction myTrans = null;
            VehicleController vehicleController = new VehicleController();
            {
                using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
                {
                    try
                    {
                        conn.Open();
                        myTrans = conn.BeginTransaction();

                        // getting all the order numbers from the cuts
                        SQLiteCommand cmd = new SQLiteCommand();
                        cmd.Transaction = myTrans;
                        // distinct works on the exact stored text, so values differing only in
                        // case or spacing appear as separate entries.
                        cmd.CommandText = "select distinct(order_number) from cache_activity_log where type = 'cut'";
                        SQLiteDataReader myReader = cmd.ExecuteReader();
                        while (myReader.Read())
                        {
                            if (!myReader.IsDBNull(myReader.GetOrdinal("order_number")))
                            {
                                result.Add(myReader.GetString(myReader.GetOrdinal("order_number")));
                            }
                        }
                        cmd.Dispose();

                        myTrans.Commit();

                    }
                    catch (VehicleException e)
                    {
                        throw e;
                    }
                    catch (Exception e)
                    {
                        // On error the order numbers read so far are returned.
                        if (conn.State == ConnectionState.Open)
                        {
                            Console.WriteLine(e.Message);
                        }
                    }
                    finally
                    {
                        if (myTrans != null)
                        {
                            myTrans.Dispose();
                        }

                        conn.Close();
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Returns each distinct VIN recorded on cut rows, with the same NULL handling as the
        /// order-number list.
        /// </summary>
        public List<string> GetAllVINs(String password)
        {
            List<string> result = new List<string>();
            SQLiteTransaction myTrans = null;
            VehicleController vehicleController = new VehicleController();
            {
                using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
                {
                    try
                    {
                        conn.Open();
                        myTrans = conn.BeginTransaction();

                        // getting all the VINs from the cuts
                        SQLiteCommand cmd = new SQLiteCommand();
                        cmd.Transaction = myTrans;
                        // As with order numbers, VINs that differ only in case or spacing are
                        // listed separately.
                        cmd.CommandText = "select distinct(vin) from cache_activity_log where type = 'cut'";
                        SQLiteDataReader myReader = cmd.ExecuteReader();
                        while (myReader.Read())
                        {
                            if (!myReader.IsDBNull(myReader.GetOrdinal("vin")))
                            {
                                result.Add(myReader.GetString(myReader.GetOrdinal("vin")));
                            }
                        }
                        cmd.Dispose();

                        myTrans.Commit();

                    }
                    catch (VehicleException e)
                    {
                        throw e;
                    }
                    catch (Exception e)
                    {
                        // On error the VINs read so far are returned.
                        if (conn.State == ConnectionState.Open)
                        {
                            Console.WriteLine(e.Message);
                        }
                    }
                    finally
                    {
                        if (myTrans != null)
                        {
                            myTrans.Dispose();
                        }

                        conn.Close();
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Joins each cut with its vehicle row; with an inner join, cuts whose vehicle_id matches
        /// no vehicles row are left out. Only the common columns, VIN, order number, film brand and
        /// name, template area and remote user id are copied; the other cut fields keep the values
        /// CacheLog starts with. The username is looked up per cut with a second query on the same
        /// connection while the reader is still open.
        /// </summary>
        public List<CacheLog> GetAllCuts(String password)
        {
            List<CacheLog> result = new List<CacheLog>();
            VehicleController vehicleController = new VehicleController();

            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    conn.Open();

                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    cmd.CommandText = "select cache_activity_log.*, vehicles.* FROM cache_activity_log "
                                                                + "JOIN vehicles ON vehicles.id = cache_activity_log.vehicle_id "
                                                                + "WHERE type = 'cut' ";
                    using (SQLiteDataReader myReader = cmd.ExecuteReader())
                    {
                        while (myReader.Read())
                        {
                            // Rows without an id are skipped.
                            if (!myReader.IsDBNull(myReader.GetOrdinal("id")))
                            {
                                CacheLog log = new CacheLog();
                                
                                // Set to the current machine's address, not to the ip column
                                // stored with the row.
                                log.IP = Connection.GetLocalIPAddress();
                                log.Machine_sn = myReader.GetString(myReader.GetOrdinal("machine_sn"));
                                log.Activity = myReader.GetString(myReader.GetOrdinal("activity"));
                                log.Type = myReader.GetString(myReader.GetOrdinal("type"));
                                log.Is_pushed = myReader.GetInt32(myReader.GetOrdinal("is_pushed"));
                                log.Timestamp = myReader.GetDateTime(myReader.GetOrdinal("created"));
                                log.Vehicle_id = myReader.GetInt32(myReader.GetOrdinal("vehicle_id"));

                                if (myReader.GetInt32(myReader.GetOrdinal("vehicle_id")) != 0)
                                {
                                    // Loads the vehicle through VehicleController with the same
                                    // password, and Years is taken from it for the Vehicle column
                                    // of the CSV export.
                                    log.Vehicle = vehicleController.GetById(log.Vehicle_id, true, password);

                                    log.Years = log.Vehicle.Years();
                                }
                                
                                if (!myReader.IsDBNull(myReader.GetOrdinal("vin")))
                                {
                                    log.VIN = myReader.GetString(myReader.GetOrdinal("vin"));
                                }

                                if (!myReader.IsDBNull(myReader.GetOrdinal("order_number")))
                                {
                                    log.OrderNumber = myReader.GetString(myReader.GetOrdinal("order_number"));
                                }

                                if (!myReader.IsDBNull(myReader.GetOrdinal("film_brand")))
                                {
                                    log.FilmBrand = myReader.GetString(myReader.GetOrdinal("film_brand"));
                                }

                                if (!myReader.IsDBNull(myReader.GetOrdinal("film_name")))
                                {
                                    log.FilmName = myReader.GetString(myReader.GetOrdinal("film_name"));
                                }

                                if (!myReader.IsDBNull(myReader.GetOrdinal("template_area_sq_ft")))
                                {
                                    log.TemplateSquareFt = myReader.GetDouble(myReader.GetOrdinal("template_area_sq_ft"));
                                }

                                // The cut stores the server's id of the user; the name is the local
                                // account that carries that remote id. A cut made with nobody logged
                                // in stores 0, the remote id of every local account, and names no user.
                                if (!myReader.IsDBNull(myReader.GetOrdinal("remote_user_id")))
                                {
                                    log.User_Remote_id = myReader.GetInt32(myReader.GetOrdinal("remote_user_id"));
                                }

                                // Only positive remote ids are looked up; 0 leaves Username unset.
                                if (log.User_Remote_id > 0)
                                {
                                    // ExecuteScalar returns the first column of the first row, or
                                    // null when no local account carries that remote id, and the
                                    // as string cast keeps that null, so such a cut has no
                                    // username.
                                    SQLiteCommand userCmd = new SQLiteCommand("select username from users where remote_id = @remote_id", conn);
                                    userCmd.Parameters.Add(new SQLiteParameter("@remote_id", log.User_Remote_id));
                                    log.Username = userCmd.ExecuteScalar() as string;
                                    userCmd.Dispose();
                                }

                                result.Add(log);
                            }
                        }
                    }

                    cmd.Dispose();

                }
                catch (VehicleException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    // On error the cuts read before the failure are returned.
                    if (conn.State == ConnectionState.Open)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// The cuts of one user and one VIN, as the job report chooses them; "All" in place of
        /// either keeps every one.
        /// </summary>
        public List<CacheLog> GetAllCuts(String password, string username, string vin)
        {
            // Filters in memory after loading every cut, so each call runs the full query and one
            // user lookup per cut. Matching is exact and case-sensitive; a cut with no user has a
            // null Username and appears only under "All".
            return GetAllCuts(password).Where(log => (username == "All" || log.Username == username) && (vin == "All" || log.VIN == vin)).ToList();
        }

        /// <summary>
        /// The first line of the cut log export; CSVLine writes each cut's fields in this order.
        /// </summary>
        public const string CSV_HEADER = "Date,Machine,Activity,Type,Pushed,Vehicle,VIN,Order,Film brand,Film name,Sq ft,User";

        /// <summary>
        /// One cut as a line of the export.
        /// </summary>
        public string CSVLine(CacheLog log)
        {
            // Fields follow CSV_HEADER, twelve in all. Vehicle is Years, make and model joined by
            // spaces, so log.Vehicle must be set, as GetAllCuts does for any cut with a non-zero
            // vehicle_id. "0.##" keeps at most two decimals and drops trailing zeros, so 12.5
            // gives "12.5" and 40 gives "40"; it uses the current culture, so the separator may be
            // a comma, which the quoting keeps inside its field.
            return CSVLine(new[] { log.Timestamp_str, log.Machine_sn, log.Activity, log.Type, log.Is_pushed.ToString(),
                log.Years + " " + log.Vehicle.Make.Name + " " + log.Vehicle.Model.Name, log.VIN, log.OrderNumber,
                log.FilmBrand, log.FilmName, log.TemplateSquareFt.ToString("0.##"), log.Username });
        }

        /// <summary>
        /// Fields as a line of an export. Every field is quoted, a quote inside doubled, so a
        /// comma in an activity or order number stays in its field.
        /// </summary>
        public static string CSVLine(IEnumerable<string> fields)
        {
            // A null field becomes an empty quoted field, a"b becomes "a""b" with its surrounding
            // quotes, and an empty sequence gives an empty string; line breaks inside a field are
            // kept inside its quotes.
            return string.Join(",", fields.Select(field => "\"" + (field ?? "").Replace("\"", "\"\"") + "\""));
        }

        /// <summary>
        /// Builds the upload payload from every row with is_pushed = 0, including the non-cut rows.
        /// The password is copied into Pin and the row id into Id on each log, so both become part
        /// of the serialized JSON.
        /// </summary>
        public List<CacheLog> GetLogsToPush(String password)
        {
            List<CacheLog> result = new List<CacheLog>();
            SQLiteTransaction myTrans = null;
            VehicleController vehicleController = new VehicleController();

            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    conn.Open();
                    myTrans = conn.BeginTransaction();

                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Transaction = myTrans;
                    // Reads unsent rows of every type, with no ORDER BY; PushLogs takes the
                    // largest Id rather than the last element, so the order does not matter for
                    // marking.
                    cmd.CommandText = "select * from cache_activity_log where is_pushed = 0";
                    SQLiteDataReader myReader = cmd.ExecuteReader();

                    while (myReader.Read())
                    {
                        if (!myReader.IsDBNull(myReader.GetOrdinal("id")))
                        {
                            CacheLog log = new CacheLog();
                            // The current machine's address is sent, not the stored ip column.
                            log.IP = Connection.GetLocalIPAddress();

                            // Kept so PushLogs can pass the highest id of this batch to
                            // MarkAllPushed.
                            log.Id = myReader.GetInt32(myReader.GetOrdinal("id"));
                            log.Machine_sn = myReader.GetString(myReader.GetOrdinal("machine_sn"));
                            log.Pin = password;
                            log.Activity = myReader.GetString(myReader.GetOrdinal("activity"));
                            log.Type = myReader.GetString(myReader.GetOrdinal("type"));
                            log.Is_pushed = myReader.GetInt32(myReader.GetOrdinal("is_pushed"));
                            log.Timestamp = myReader.GetDateTime(myReader.GetOrdinal("created"));

                            // vehicle_id 0 means the row names no vehicle, and then Unique_name is
                            // left unset; otherwise the vehicle is loaded only for its UniqueName.
                            if (myReader.GetInt32(myReader.GetOrdinal("vehicle_id")) != 0)
                            {
                                Vehicle vehicle = vehicleController.GetById(myReader.GetInt32(myReader.GetOrdinal("vehicle_id")), true, password);
                                log.Unique_name = vehicle.UniqueName;
                            }

                            // Make, model, trim and years come from the copies stored with the
                            // cut, not from the current vehicles table; non-cut rows have NULL in
                            // these columns, so the fields keep their starting values.
                            if (!myReader.IsDBNull(myReader.GetOrdinal("make")))
                            {
                                log.Vehicle.Make.Name = myReader.GetString(myReader.GetOrdinal("make"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("model")))
                            {
                                log.Vehicle.Model.Name = myReader.GetString(myReader.GetOrdinal("model"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("trim")))
                            {
                                // The stored trim is the concatenation written by AddLog, so it
                                // comes back as one VehicleTrim holding all the names.
                                log.Vehicle.Trims.Add(new VehicleTrim(myReader.GetString(myReader.GetOrdinal("trim"))));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("start_year")))
                            {
                                log.Vehicle.Start_year = myReader.GetString(myReader.GetOrdinal("start_year"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("end_year")))
                            {
                                log.Vehicle.End_year = myReader.GetString(myReader.GetOrdinal("end_year"));
                            }

                            if ( !myReader.IsDBNull(myReader.GetOrdinal("film_brand")))
                            {
                                log.FilmBrand = myReader.GetString(myReader.GetOrdinal("film_brand"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("film_type")))
                            {
                                log.FilmType = myReader.GetString(myReader.GetOrdinal("film_type"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("film_name")))
                            {
                                log.FilmName = myReader.GetString(myReader.GetOrdinal("film_name"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("film_width")))
                            {
                                log.FilmWidth = myReader.GetDouble(myReader.GetOrdinal("film_width"));
                            }

                            if ( !myReader.IsDBNull(myReader.GetOrdinal("material_number")))
                            {
                                log.MaterialNumber = myReader.GetString(myReader.GetOrdinal("material_number"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("lot_number")))
                            {
                                log.LotNumber = myReader.GetString(myReader.GetOrdinal("lot_number"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("box_number")))
                            {
                                log.BoxNumber = myReader.GetString(myReader.GetOrdinal("box_number"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("material_cost_per_foot")))
                            {
                                log.Price_per_sq_ft = myReader.GetDouble(myReader.GetOrdinal("material_cost_per_foot"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("template_length")))
                            {
                                log.TemplateLength = myReader.GetDouble(myReader.GetOrdinal("template_length"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("template_width")))
                            {
                                log.TemplateWidth = myReader.GetDouble(myReader.GetOrdinal("template_width"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("template_area_sq_ft")))
                            {
                                log.TemplateSquareFt = myReader.GetDouble(myReader.GetOrdinal("template_area_sq_ft"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("waste_sq_ft")))
                            {
                                log.WasteSquareFt = myReader.GetDouble(myReader.GetOrdinal("waste_sq_ft"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("spoilage_sq_ft")))
                            {
                                log.SpoilageSquareFt = myReader.GetDouble(myReader.GetOrdinal("spoilage_sq_ft"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("efficiency")))
                            {
                                log.Effeciency = myReader.GetDouble(myReader.GetOrdinal("efficiency"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("remote_user_id")))
                            {
                                log.User_Remote_id = myReader.GetInt32(myReader.GetOrdinal("remote_user_id"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("number_of_parts")))
                            {
                                log.NumberOfParts = myReader.GetInt32(myReader.GetOrdinal("number_of_parts"));
                            }

                            if ( !myReader.IsDBNull(myReader.GetOrdinal("pattern_names")))
                            {
                                log.PatternNames = myReader.GetString(myReader.GetOrdinal("pattern_names"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("vin")))
                            {
                                log.VIN = myReader.GetString(myReader.GetOrdinal("vin"));
                            }

                            if (!myReader.IsDBNull(myReader.GetOrdinal("order_number")))
                            {
                                log.OrderNumber = myReader.GetString(myReader.GetOrdinal("order_number"));
                            }

                            // Non-cut rows have NULL here and keep the starting value of
                            // Is_New_Cut.
                            if ( !myReader.IsDBNull(myReader.GetOrdinal("is_new_cut")) )
                            {
                                if ( myReader.GetInt32(myReader.GetOrdinal("is_new_cut")) == 0 )
                                {
                                    log.Is_New_Cut = false;
                                }
                                else
                                {
                                    log.Is_New_Cut = true;
                                }
                            }

                            if ( !myReader.IsDBNull(myReader.GetOrdinal("reason") ))
                            {
                                log.Reason = myReader.GetString(myReader.GetOrdinal("reason"));
                            }

                            if ( !myReader.IsDBNull(myReader.GetOrdinal("flag_rate") ) )
                            {
                                log.FlagRate = myReader.GetDouble(myReader.GetOrdinal("flag_rate"));
                            }

                            if ( !myReader.IsDBNull(myReader.GetOrdinal("revenue") ) )
                            {
                                log.Revenue = myReader.GetDouble(myReader.GetOrdinal("revenue"));
                            }

                            if ( !myReader.IsDBNull(myReader.GetOrdinal("rate_film_type")) )
                            {
                                log.RateFilmType = myReader.GetString(myReader.GetOrdinal("rate_film_type"));
                            }

                            if ( !myReader.IsDBNull(myReader.GetOrdinal("car_type") ) )
                            {
                                log.CarType = myReader.GetString(myReader.GetOrdinal("car_type"));
                            }

                            // fetch all the parts for this log
                            SQLiteCommand cmd2 = new SQLiteCommand();
                            cmd2.Transaction = myTrans;
                            // name is aliased as a_name, and the reads below must use that alias.
                            cmd2.CommandText = "select id, name as a_name, square_ft, set_n1, set_n2, set_n3, set_n4, set_n5 from vehicle_parts where cache_activity_log_id = @log_id";
                            // The row's own id is the key that AddLog stored in each part's
                            // cache_activity_log_id.
                            int part_log_id = myReader.GetInt32(myReader.GetOrdinal("id"));
                            cmd2.Parameters.Add(new SQLiteParameter("@log_id", part_log_id));
                            SQLiteDataReader myReader2 = cmd2.ExecuteReader();
                            while ( myReader2.Read())
                            {
                                if (!myReader2.IsDBNull(myReader2.GetOrdinal("id")))
                                {
                                    CacheLogPart logPart = new CacheLogPart();
                                    
                                    if ( !myReader2.IsDBNull(myReader2.GetOrdinal("a_name")) )
                                    {
                                        logPart.Name = myReader2.GetString(myReader2.GetOrdinal("a_name"));
                                    }

                                    if ( !myReader2.IsDBNull(myReader2.GetOrdinal("square_ft")) )
                                    {
                                        logPart.Square_ft = myReader2.GetDouble(myReader2.GetOrdinal("square_ft"));
                                    }

                                    if ( !myReader2.IsDBNull(myReader2.GetOrdinal("set_n1")) )
                                    {
                                        logPart.Set_n1 = myReader2.GetString(myReader2.GetOrdinal("set_n1"));
                                    }

                                    if ( !myReader2.IsDBNull(myReader2.GetOrdinal("set_n2")) )
                                    {
                                        logPart.Set_n2 = myReader2.GetString(myReader2.GetOrdinal("set_n2"));
                                    }

                                    if ( !myReader2.IsDBNull(myReader2.GetOrdinal("set_n3")) )
                                    {
                                        logPart.Set_n3 = myReader2.GetString(myReader2.GetOrdinal("set_n3"));
                                    }

                                    if ( !myReader2.IsDBNull(myReader2.GetOrdinal("set_n4")) )
                                    {
                                        logPart.Set_n4 = myReader2.GetString(myReader2.GetOrdinal("set_n4"));
                                    }

                                    if ( !myReader2.IsDBNull(myReader2.GetOrdinal("set_n5")) )
                                    {
                                        logPart.Set_n5 = myReader2.GetString(myReader2.GetOrdinal("set_n5"));
                                    }

                                    // Parts are added in the order SQLite returns them; a log with
                                    // no part rows is sent with an empty Parts list.
                                    log.Parts.Add(logPart);
                                }
                            }

                            result.Add(log);
                        }
                    }

                    // The transaction covered only reads, so committing just ends it.
                    myTrans.Commit();
                }
                catch (VehicleException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    // Clearing means a partial batch is never uploaded: PushLogs sees an empty
                    // list, sends nothing, and the rows stay unsent for the next call.
                    result.Clear();
                    if (conn.State == ConnectionState.Open)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                finally
                {
                    if (myTrans != null)
                    {
                        myTrans.Dispose();
                    }

                    conn.Close();
                }
            }

            return result;
        }

        public void GeneratePDF(CustomerInfo customerInfo, DateTime date_from, DateTime date_to, String filename)
        {
            var resource = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\images\\zenvalin.png";
        }

        /// <summary>
        /// Turns every kind of line break into an HTML &lt;br/&gt;; null or empty input is returned
        /// unchanged, so null stays null.
        /// </summary>
        public String RemoveLineEndings(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            string lineSeparator = ((char)0x2028).ToString();
            string paragraphSeparator = ((char)0x2029).ToString();

            // "\r\n" must be replaced first: "a\r\nb" becomes "a<br/>b", whereas replacing "\n"
            // first would leave "a\r<br/>b" and then give "a<br/><br/>b".
            return value.Replace("\r\n", "<br/>")
                        .Replace("\n", "<br/>")
                        .Replace("\r", "<br/>")
                        .Replace(lineSeparator, "<br/>")
                        .Replace(paragraphSeparator, "<br/>");
        }

        /// <summary>
        /// Uploads all unsent log rows in one POST and flags them as sent only when the server
        /// replies with an empty message. Every failure, whether reading, network, an error status
        /// or an unexpected reply, is only printed, so the caller gets no signal and the same rows
        /// are sent again on the next call.
        /// </summary>
        public void PushLogs(String server, String msn, String pin, bool is_trial)
        {
            try
            {
                // create json
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // In trial mode the database is opened with the default password; the pin is still
                // what goes into the URL.
                string password = Connection.GetDefaultPassword();
                if (!is_trial)
                {
                    password = pin;
                }
                
                // An empty list, whether nothing is pending or the read failed, means no request
                // is made at all.
                List<CacheLog> logs = GetLogsToPush(password);
                // Checking the count first also keeps the Max call below from running on an empty
                // sequence, which would throw.
                if (logs.Count() > 0)
                {
                    bool result = false;
                    // The pin is URL-encoded so characters such as / or ? stay within one path
                    // segment; server and msn are used exactly as given.
                    var request = (HttpWebRequest)WebRequest.Create(server + "/vehicle_log_updates_v2/" + msn + "/" + WebUtility.UrlEncode(pin));
                    request.ContentType = "application/json";
                    request.Method = "POST";

                    using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        // The whole batch goes out as one JSON array of the CacheLog objects.
                        string json = new JavaScriptSerializer().Serialize(logs);
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    // GetResponse throws a WebException for an error status, which the outer catch
                    // prints, so nothing is marked.
                    var httpResponse = (HttpWebResponse)request.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var responseText = streamReader.ReadToEnd();
                        dynamic json = serializer.DeserializeObject(responseText);
                        // Success only when message is exactly an empty string; any other message
                        // leaves the rows unsent, and a reply without a message key throws and
                        // ends up in the catch below.
                        if (json["message"] == "")
                        {
                            result = true;
                        }
                    }

                    if (result)
                    {
                        // The same password that read the logs must be used here, so the same
                        // database file is updated; only the rows read above are marked.
                        MarkAllPushed(password, logs.Max(l => l.Id));
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are not rethrown; since the rows keep is_pushed = 0, the next call
                // sends them again.
                Console.WriteLine(e.Message);
            }
        }
    }
}
