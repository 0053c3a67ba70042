/*
 * Manages the vehicle_years lookup table and derives the year list offered for a vehicle library.
 * AddUpdate comes in three layers: the password overload opens a connection, the connection
 * overload wraps the work in a transaction it commits, and the transaction overload does the
 * duplicate check and insert. Delete, GetAll and Update each open their own connection and run a
 * single statement with no transaction. GetByLibrary does not read vehicle_years at all; it builds
 * years from the start and end columns of the library's published, non-deleted vehicles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;

namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleYearController
    {
        public VehicleYearController()
        {
            
        }

        /// <summary>
        /// Returns false without throwing when anything other than a VehicleException fails, for
        /// example opening the connection. VehicleException is rethrown to the caller.
        /// </summary>
        public Boolean AddUpdate(VehicleYear yearObj, string password)
        {
            Boolean returnValue = false;
            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    conn.Open();
                    // The connection overload closes and disposes conn before it returns.
                    returnValue = AddUpdate(yearObj, conn);
                    
                }
                catch (VehicleException vex)
                {
                    throw vex;
                }
                catch (Exception ex)
                {
                    // just ignore the problem
                }
                finally
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Opens the connection if it is not open, then runs the transaction overload inside a new
        /// transaction and commits on success. Any other exception rolls back and returns false.
        /// The finally block closes and disposes the connection, so callers cannot reuse it
        /// afterwards.
        /// </summary>
        public Boolean AddUpdate(VehicleYear yearObj, SQLiteConnection connection)
        {
            Boolean returnValue = false;
            SQLiteTransaction transaction = null;
            try
            {
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    connection.Open();
                }
                transaction = connection.BeginTransaction();
                returnValue = AddUpdate(yearObj, transaction);
                transaction.Commit();
            }
            catch (VehicleException vex)
            {
                throw vex;
            }
            catch (Exception ex)
            {
                // just ignore the problem
                if (transaction != null && connection.State == System.Data.ConnectionState.Open)
                {
                    // Rollback runs only when a transaction was begun and the connection is still
                    // open, so it is skipped when BeginTransaction failed.
                    transaction.Rollback();
                    Console.WriteLine(ex.Message);
                }
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
                connection.Close();
                connection.Dispose();
            }
            return returnValue;
        }

        /// <summary>
        /// Treats the trimmed name as the key of vehicle_years. A count of 0 inserts the year, a
        /// count of 1 leaves it alone, and more than 1 is an error. Returns true unless it throws.
        /// </summary>
        public Boolean AddUpdate(VehicleYear yearObj, SQLiteTransaction transaction)
        {   
            try
            {
                string query = "select count(*) from vehicle_years where name = @name";
                using (var cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = query;
                    cmd.Parameters.Add(new SQLiteParameter("@name", yearObj.Name.Trim()));
                    cmd.ExecuteNonQuery();
                    int returnInt = Convert.ToInt32(cmd.ExecuteScalar());
                    if (returnInt > 1)
                    {
                        cmd.Dispose();
                        // This exception is thrown inside the try, so the catch below replaces it
                        // and callers see the generic add-year message instead.
                        throw new VehicleException("Unable to add year. To many already exist");
                    }
                    else if (returnInt != 1)
                    {
                        // if it returns 1 the year already exist no need to do anything
                        string query1 = "insert into vehicle_years(name) values(@name)";
                        using (var cmd1 = new SQLiteCommand())
                        {
                            cmd1.Transaction = transaction;
                            cmd1.CommandText = query1;
                            cmd1.Parameters.Add(new SQLiteParameter("@name", yearObj.Name.Trim()));
                            cmd1.ExecuteNonQuery();
                            cmd1.Dispose();
                        }
                    }
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Every failure, including the duplicate case above, leaves as a VehicleException,
                // which the outer overloads rethrow rather than swallow.
                throw new VehicleException("Unable to add year. Error occured addUpdate function.");
            }
            return true;
        }

        /// <summary>
        /// Deletes the row with that id on its own connection, outside any transaction. It returns
        /// true even when no row matched.
        /// </summary>
        public Boolean Delete(int id, string password)
        {

            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand("delete from vehicle_years where id = @id", conn))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@id", id));
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
                conn.Close();
                conn.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Collects distinct year strings from each vehicle's start and end, then returns them as
        /// VehicleYear objects in descending string order.
        /// </summary>
        public List<VehicleYear> GetByLibrary(string library_name, string password)
        {
            List<VehicleYear> list = new List<VehicleYear>();
            List<string> strlist = new List<string>();

            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {

                string current_year = "";
                conn.Open();

                // Get today's date and extract the current year as a string
                DateTime today = DateTime.Now;  // sets the variable to today's date
                current_year = today.Year.ToString();

                // Determine the year(s) via the start (Year number(s), and/or alpha numeric(s)) and end date in the vehicle record
                string query0 = "select start as start_year, end as end_year " +
                               "from vehicles where vehicle_library_id in (select id from vehicle_libraries where name = @name) and published = 1 and is_deleted = 0 order by start ";
                          
                // Rows come from every library whose name matches, ordered by start. NULL start or
                // end values are read as empty strings.
                using (var cmd = new SQLiteCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandText = query0;
                    cmd.Parameters.Add(new SQLiteParameter("@name", library_name));
                    
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            string start_year = "";
                            string end_year = "";

                            if (!rdr.IsDBNull(rdr.GetOrdinal("start_year")))
                            {
                                start_year = rdr.GetString(rdr.GetOrdinal("start_year"));
                            }

                            if (!rdr.IsDBNull(rdr.GetOrdinal("end_year")))
                            {
                                end_year = rdr.GetString(rdr.GetOrdinal("end_year"));
                            }

                            // Ok, If start is a number AND end is a number or blank generate a range
                            int start_num_year;
                            bool start_is_numeric = Int32.TryParse(start_year, out start_num_year);
                            int end_num_year;
                            bool end_is_numeric = false;
                            // A blank end is replaced by the current year and counts as numeric,
                            // so a start of "2021" with no end expands through this year.
                            if (end_year == "")
                            {
                                end_num_year = Convert.ToInt32(current_year);
                                end_is_numeric = true;
                            }
                            else
                            {
                                end_is_numeric = Int32.TryParse(end_year, out end_num_year);
                            }

                            if (start_is_numeric & end_is_numeric)   // if both dates are all numeric (0-9)
                            {
                                
                                // Each year from start to end is added once. For example, start
                                // "2018" and end "2020" add "2018", "2019" and "2020", while a
                                // start above the end adds nothing.
                                for (int i = start_num_year; i <= end_num_year; i++)
                                {
                                    if (strlist.IndexOf(i.ToString()) == -1)
                                    {
                                        strlist.Add(i.ToString());
                                    }
                                }
                            }

                            else   // else one of the dates is alpha
                            {
                                // If "Start" does not already exist put it in the strlist
                                if (strlist.IndexOf(start_year) == -1)
                                {
                                    // Reached when start or end is not a number, so no range is
                                    // expanded. Start "1990" with end "Present" adds just those
                                    // two strings, and a NULL start adds an empty entry.
                                    strlist.Add(start_year);
                                }

                                // If there is an "End" date and no item in strlist contains the End date
                                if ((strlist.IndexOf(end_year) == -1) && (end_year != ""))
                                {
                                    strlist.Add(end_year);
                                }
                            }

                        }
                    }
                    cmd.Dispose();
                }

                // Once complete sort the list into place
                strlist = strlist.OrderBy(q => q).ToList();   // sorts by default from lowest to highest sort order
                strlist.Reverse();                           // Reverses the sort order from highest to lowest

                conn.Close();
                conn.Dispose();
            }

            foreach (string vehicle_year in strlist)
            {
                // Id is 0 because these years are derived from vehicles, not read from
                // vehicle_years.
                VehicleYear vc = new VehicleYear(0, vehicle_year);
                list.Add(vc);
            }

            return list;
        }

        /// <summary>
        /// Returns every vehicle_years row with its stored id, ordered by name.
        /// </summary>
        public List<VehicleYear> GetAll(string password)
        {
            List<VehicleYear> list = new List<VehicleYear>();
            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {

                conn.Open();
                using (var cmd = new SQLiteCommand("select * from vehicle_years order by name", conn))
                {
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            VehicleYear vc = new VehicleYear(rdr.GetInt32(rdr.GetOrdinal("id")), rdr.GetString(rdr.GetOrdinal("name")));
                            list.Add(vc);
                        }
                    }
                    cmd.Dispose();
                }

                conn.Close();
                conn.Dispose();
            }

            return list;
        }

        /// <summary>
        /// Overwrites the name of the row with that id using the trimmed name, without the count
        /// check AddUpdate performs. Returns true whether or not a row matched.
        /// </summary>
        public Boolean Update(VehicleYear yearObj, string password)
        {

            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand("update vehicle_years set name = @name where id= @id", conn))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@name", yearObj.Name.Trim()));
                    cmd.Parameters.Add(new SQLiteParameter("@id", yearObj.Id));
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }

                conn.Close();
                conn.Dispose();
            }

            return true;
        }
    }
}
