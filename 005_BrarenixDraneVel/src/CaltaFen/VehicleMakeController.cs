/*
 * Maintains the vehicle_makes table, whose rows link a make name to a vehicle_id, and answers
 * which make names exist for a library and year. AddUpdate is layered like the log writes. The
 * password overload opens a connection, the connection overload runs a transaction, and the
 * transaction overload does an insert-or-update keyed by vehicle_id. The password overloads of
 * Delete, GetAll and Update work directly on their own connection without a transaction. The read
 * methods return distinct names only.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;


namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleMakeController
    {
        /// <summary>
        /// Returns the inner result on success and rethrows VehicleException. Any other exception
        /// makes it return false. The connection overload closes the connection, and this finally
        /// block closes and disposes it again.
        /// </summary>
        public bool AddUpdate(VehicleMake vehicleMake, string password)
        {
            bool result = false;
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    result = AddUpdate(vehicleMake, connection);
                    return result;
                }
                catch (VehicleException ex)
                {
                    throw ex;
                }
                catch (Exception e)
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        Console.WriteLine(e.Message);
                    }
                    return false;
                }
                finally
                {

                    connection.Close();
                    connection.Dispose();

                }
            }
        }


        /// <summary>
        /// Wraps the upsert in a transaction and commits it. Upsert errors arrive as
        /// VehicleException and are rethrown. Other failures roll back when a transaction exists
        /// and yield false. The connection is closed in finally even when the caller supplied it.
        /// </summary>
        public bool AddUpdate(VehicleMake vehicleMake, SQLiteConnection connection)
        {
            bool result = false;
            SQLiteTransaction transaction = null;
            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                transaction = connection.BeginTransaction();
                result = AddUpdate(vehicleMake, transaction);
                transaction.Commit();
                return result;
            }
            catch (VehicleException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                if (connection.State == ConnectionState.Open && transaction != null)
                {
                    transaction.Rollback();
                    Console.WriteLine(e.Message);
                }

                return false;
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
                connection.Close();
            }
        }


        /// <summary>
        /// Counts the existing rows for the vehicle. With exactly 1 it renames that row, with 0 it
        /// inserts a new one, and with 2 or more it changes nothing yet still returns true. The
        /// name is trimmed before storing, and a null Name throws inside the try and surfaces as
        /// VehicleException.
        /// </summary>
        public bool AddUpdate(VehicleMake vehicleMake, SQLiteTransaction transaction)
        {
            //AddUpdate vehicle make
            try
            {
                string text = "select count(*) from vehicle_makes where vehicle_id = @vehicle_id";
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = text;
                    cmd.Parameters.Add(new SQLiteParameter("@vehicle_id", vehicleMake.Vehicle_id));
                    cmd.ExecuteNonQuery();
                    // ExecuteScalar returns the count(*) value as a boxed integer, which is
                    // converted here to choose between update and insert.
                    Int32 vmakeCount = Convert.ToInt32(cmd.ExecuteScalar());


                    if (vmakeCount == 1)
                    {
                        string cmd2_text = "update vehicle_makes set name = @name where vehicle_id = @vehicle_id";
                        using (SQLiteCommand cmd2 = new SQLiteCommand())
                        {
                            cmd2.Transaction = transaction;
                            cmd2.CommandText = cmd2_text;
                            cmd2.Parameters.Add(new SQLiteParameter("@name", vehicleMake.Name.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@vehicle_id", vehicleMake.Vehicle_id));
                            cmd2.ExecuteNonQuery();
                            cmd2.Dispose();
                        }
                    }
                    else if (vmakeCount == 0)
                    {
                        string cmd2_text = "insert into vehicle_makes(name, vehicle_id) values(@name, @vehicle_id)";
                        using (SQLiteCommand cmd2 = new SQLiteCommand())
                        {
                            cmd2.Transaction = transaction;
                            cmd2.CommandText = cmd2_text;
                            cmd2.Parameters.Add(new SQLiteParameter("@name", vehicleMake.Name.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@vehicle_id", vehicleMake.Vehicle_id));
                            cmd2.ExecuteNonQuery();
                            cmd2.Dispose();
                        }

                    }
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to add vehicle make. Error occured addUpdate function.");

            }
            return true;
        }


        /// <summary>
        /// Deletes a single make by its row id, not by vehicle_id. Exceptions from opening or
        /// executing propagate unchanged; otherwise true is returned.
        /// </summary>
        public bool Delete(int id, string password)
        {

            SQLiteConnection connection = Connection.GetVehicleConnection(password);
            connection.Open();

            //Delete vehicle make
            using (SQLiteCommand cmd = new SQLiteCommand("delete from vehicle_makes where id = @id", connection))
            {
                cmd.Parameters.Add(new SQLiteParameter("@id", id));
                cmd.ExecuteNonQuery();
            }

            connection.Close();
            return true;
        }


        /// <summary>
        /// Removes every make row linked to a vehicle inside the caller's transaction. Failures are
        /// printed and become VehicleException.
        /// </summary>
        public bool Delete(int vehicle_id, SQLiteTransaction transaction)
        {
            try
            {
                string text = "delete from vehicle_makes where vehicle_id = @vid";
                SQLiteCommand cmd = new SQLiteCommand();

                cmd.Transaction = transaction;
                cmd.CommandText = text;

                cmd.Parameters.Add(new SQLiteParameter("@vid", vehicle_id));
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to delete vehicle make. Error occured Delete function.");
            }
            return true;
        }


        /// <summary>
        /// Returns distinct make names, sorted, for published and non-deleted vehicles in the named
        /// library that match the year. year is bound as text in every branch; TryParse only
        /// chooses which query runs.
        /// </summary>
        public List<VehicleMake> GetByLibraryYear(string library_name, string year, string password)
        {
            List<VehicleMake> list = new List<VehicleMake>();

            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {                
                connection.Open();

                String text = "";
                int year_int;
                bool is_int = int.TryParse(year, out year_int);

                if (is_int)
                {
                    // A year later than the current one matches only vehicles whose end is on or
                    // after it, so open-ended vehicles with an empty end are left out. For the
                    // current year or earlier, end = '' also matches, so open-ended vehicles are
                    // included.
                    if (DateTime.Now.Year < year_int)
                    {
                        text = "select distinct(name) from vehicle_makes where vehicle_id in " +
                        " (select id from vehicles where start <= @year0 and (end >= @year1) and published = 1 and is_deleted = 0 " +
                        " and vehicle_library_id = (select id from vehicle_libraries where name = @name ))" +
                        " order by name";
                    }
                    else
                    {
                        //end = '' are for the no ending vehicles.
                        text = "select distinct(name) from vehicle_makes where vehicle_id in " +
                        " (select id from vehicles where start <= @year0 and (end >= @year1 or end = '') and published = 1 and is_deleted = 0 " +
                        " and vehicle_library_id = (select id from vehicle_libraries where name = @name ))" +
                        " order by name";
                    }

                }
                else
                {
                    // When year is not a number, the query uses exact text matches on either start
                    // or end instead of a range.
                    text = "select distinct(name) from vehicle_makes where vehicle_id in " +
                        " (select id from vehicles where published = 1 and (start = @year0 or end = @year1) and is_deleted = 0 " +
                        " and vehicle_library_id = (select id from vehicle_libraries where name = @name ))" +
                        " order by name";
                }


                SQLiteCommand comm = new SQLiteCommand();
                comm.Connection = connection;
                comm.CommandText = text;
                comm.Parameters.Add(new SQLiteParameter("@year0", year));
                comm.Parameters.Add(new SQLiteParameter("@year1", year));
                comm.Parameters.Add(new SQLiteParameter("@name", library_name));
                
                using (SQLiteDataReader result = comm.ExecuteReader())
                {
                    while (result.Read())
                    {
                        // Only the name column is read, so Id and Vehicle_id are 0 in every
                        // result.
                        VehicleMake vehicleMake = new VehicleMake(0, result.GetString(result.GetOrdinal("name")), 0);
                        list.Add(vehicleMake);
                    }
                }
                comm.Dispose();
                connection.Close();
                connection.Dispose();
            }

            return list;
        }


        /// <summary>
        /// Returns every distinct make name across all vehicles and libraries, in name order, each
        /// with ids 0. Exceptions propagate unchanged.
        /// </summary>
        public List<VehicleMake> GetAll(string password)
        {
            List<VehicleMake> list = new List<VehicleMake>();

            SQLiteConnection connection = Connection.GetVehicleConnection(password);
            connection.Open();


            using (SQLiteCommand cmd = new SQLiteCommand("select distinct(name) as n_name from vehicle_makes order by name", connection))
            {
                using (SQLiteDataReader result = cmd.ExecuteReader())
                {
                    while (result.Read())
                    {
                        VehicleMake make = new VehicleMake(0, result.GetString(result.GetOrdinal("n_name")), 0);
                        list.Add(make);
                    }
                }

            }
            connection.Close();

            return list;
        }

        /// <summary>
        /// Renames every make row for make.Vehicle_id on its own connection, without a transaction.
        /// It returns true even when no row matched, and the name is trimmed as in AddUpdate.
        /// </summary>
        public bool Update(VehicleMake make, string password)
        {


            SQLiteConnection connection = Connection.GetVehicleConnection(password);
            connection.Open();

            //Update vehicle make information
            SQLiteCommand comm = new SQLiteCommand("update vehicle_makes set name = @name where vehicle_id= @vid", connection);
            comm.Parameters.Add(new SQLiteParameter("@name", make.Name.Trim()));
            comm.Parameters.Add(new SQLiteParameter("@vid", make.Vehicle_id));
            comm.ExecuteNonQuery();


            connection.Close();
            return true;
        }


    }
}
