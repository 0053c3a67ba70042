/*
 * Stores and reads vehicle model names in the SQLite vehicle database. The three AddUpdate
 * overloads form a chain. The password overload opens a connection, the connection overload wraps
 * the work in a transaction and commits it, and the transaction overload does the
 * select-then-update-or-insert keyed by vehicle id. Because of this chain, a caller that already
 * holds a transaction can batch this write with others. Delete also runs inside a caller's
 * transaction. GetByLibraryYearMake opens its own connection and returns distinct model names for
 * a library, a year and a make.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleModelController
    {
        /// <summary>
        /// Opens a connection from the password and hands it to the connection overload. A
        /// VehicleException from deeper levels reaches the caller. Any other exception, such as a
        /// failure inside Open, is swallowed and the method returns false; its message is printed
        /// only when the connection was already open.
        /// </summary>
        public bool AddUpdate(VehicleModel vehicleModel, string password)
        {
            bool success = false;
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    success = AddUpdate(vehicleModel, connection);
                }
                catch (VehicleException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return success;
        }

        /// <summary>
        /// Wraps one upsert in its own transaction. The connection is opened if needed and is
        /// closed in finally on every path, so a caller that passes an open connection gets it back
        /// closed.
        /// </summary>
        public bool AddUpdate(VehicleModel vehicleModel, SQLiteConnection connection)
        {
            bool success = false;
            SQLiteTransaction transaction = null;
            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                // Begun before the write so the count and the update or insert commit together.
                // Commit is reached only when the transaction overload returned without throwing.
                transaction = connection.BeginTransaction();
                success = AddUpdate(vehicleModel, transaction);
                transaction.Commit();
            }
            catch (VehicleException ex)
            {
                // The transaction overload turns every failure into a VehicleException, so this is
                // the usual failure path. Commit was skipped, and the transaction is only disposed
                // in finally.
                throw ex;
            }
            catch (Exception ex)
            {
                // Reached for failures outside the transaction overload, such as Open or
                // BeginTransaction. A rollback happens only if a transaction had already been
                // created, and the method then returns false.
                if (connection.State == ConnectionState.Open)
                {
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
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
            }
            return success;
        }

        /// <summary>
        /// Upserts by vehicle id inside the caller's transaction and never commits or closes
        /// anything itself. A count above zero updates the name of every row with that vehicle id,
        /// and zero inserts one new row. The name is trimmed in both branches. A null Name throws
        /// and is turned into VehicleException like any other failure. Returns true whenever it
        /// does not throw.
        /// </summary>
        public bool AddUpdate(VehicleModel vehicleModel, SQLiteTransaction transaction)
        {
            try
            {
                String sql_select = "select count(*) from vehicle_models where vehicle_id = @vehicle_id";
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql_select;
                    cmd.Parameters.Add(new SQLiteParameter("@vehicle_id", vehicleModel.Vehicle_id));
                    cmd.ExecuteNonQuery();
                    // ExecuteScalar returns the single count value; for example, 2 existing rows
                    // give 2 > 0 and take the update branch.
                    if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                    {
                        String s = "update vehicle_models set name = @name where vehicle_id = @vid";
                        using (SQLiteCommand cmd2 = new SQLiteCommand())
                        {
                            cmd2.Transaction = transaction;
                            cmd2.CommandText = s;
                            cmd2.Parameters.Add(new SQLiteParameter("@name", vehicleModel.Name.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@vid", vehicleModel.Vehicle_id));
                            cmd2.ExecuteNonQuery();
                            cmd2.Dispose();
                        }
                    }
                    else
                    {
                        String i = "insert into vehicle_models (name, vehicle_id) values (@name, @vid)";
                        using (SQLiteCommand cmd2 = new SQLiteCommand())
                        {
                            cmd2.Transaction = transaction;
                            cmd2.CommandText = i;
                            cmd2.Parameters.Add(new SQLiteParameter("@name", vehicleModel.Name.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@vid", vehicleModel.Vehicle_id));
                            cmd2.ExecuteNonQuery();
                            cmd2.Dispose();
                        }
                    }
                    cmd.Dispose();
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // The original message goes only to the console; callers see only this fixed text.
                throw new VehicleException("Unable to add vehicle make. Error occured addUpdate function.");
            }
        }

        /// <summary>
        /// Removes every model row for the vehicle within the caller's transaction. Returns true
        /// even when no row matched, and turns any error into VehicleException.
        /// </summary>
        public bool Delete(int vehicle_id, SQLiteTransaction transaction)
        {
            try
            {
                String i = "delete from vehicle_models where vehicle_id = @vid";
                SQLiteCommand cmd2 = new SQLiteCommand()
                {
                    Transaction = transaction,
                    CommandText = i
                };
                cmd2.Parameters.Add(new SQLiteParameter("@vid", vehicle_id));
                cmd2.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to delete vehicle model. Error occured Delete function.");
            }
            return true;
        }

        /// <summary>
        /// Returns the names of models whose vehicle is published, not deleted and in the named
        /// library, filtered by make, made distinct and sorted by name. The year text decides which
        /// of three queries runs.
        /// </summary>
        public List<VehicleModel> GetByLibraryYearMake(string library_name, string year, string make, string password)
        {
            List<VehicleModel> models = new List<VehicleModel>();
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                connection.Open();
                int year_int = 0;
                bool year_is_int = Int32.TryParse(year, out year_int);
                String sql = "";
                // For a numeric year, the vehicle's start..end range must cover it. For
                // non-numeric text, start or end must equal the text exactly.
                if (year_is_int)
                {
                    // A year later than the current calendar year excludes vehicles with an empty
                    // end. For the current year or an earlier one, an empty end also matches, so
                    // open-ended vehicles count as covering it.
                    if (DateTime.Now.Year < year_int)
                    {
                        // Makes.name must equal @make in the WHERE clause, so models with no
                        // matching make row are dropped despite the LEFT JOIN.
                        sql = "select distinct(vehicle_models.name) FROM vehicle_models " +
                            "   LEFT JOIN vehicle_makes AS Makes ON (Makes.vehicle_id = vehicle_models.vehicle_id) " +
                            " WHERE vehicle_models.vehicle_id IN " +
                            "       (select id from vehicles WHERE start <= @year0 AND (end >= @year1) AND published = 1 AND is_deleted = 0 " +
                            "         AND vehicle_library_id = (select id from vehicle_libraries WHERE name = @library_name ))" +
                            "   AND Makes.name = @make" +
                            " ORDER BY vehicle_models.name";
                    }
                    else
                    {
                        sql = "select distinct(vehicle_models.name) FROM vehicle_models " +
                            "   LEFT JOIN vehicle_makes AS Makes ON (Makes.vehicle_id = vehicle_models.vehicle_id) " +
                            " WHERE vehicle_models.vehicle_id IN " +
                            "       (select id from vehicles WHERE start <= @year0 AND (end >= @year1 or end = '') AND published = 1 AND is_deleted = 0 " +
                            "         AND vehicle_library_id = (select id from vehicle_libraries WHERE name = @library_name ))" +
                            "   AND Makes.name = @make" +
                            " ORDER BY vehicle_models.name";
                    }
                }
                else
                {
                    sql = "select distinct(vehicle_models.name) FROM vehicle_models " +
                        "   LEFT JOIN vehicle_makes AS Makes ON (Makes.vehicle_id = vehicle_models.vehicle_id) " +
                        " WHERE vehicle_models.vehicle_id IN " +
                        "       (select id from vehicles WHERE published = 1 AND (start = @year0 or end = @year1) AND is_deleted = 0 " +
                        "         AND vehicle_library_id = (select id from vehicle_libraries WHERE name = @library_name ))" +
                        "   AND Makes.name = @make" +
                        " ORDER BY vehicle_models.name";
                }
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Connection = connection;
                    cmd.CommandText = sql;
                    // The same year string is bound twice because the queries refer to @year0 and
                    // @year1 separately; the raw text is bound, not year_int.
                    cmd.Parameters.Add(new SQLiteParameter("@year0", year));
                    cmd.Parameters.Add(new SQLiteParameter("@year1", year));
                    cmd.Parameters.Add(new SQLiteParameter("@library_name", library_name));
                    cmd.Parameters.Add(new SQLiteParameter("@make", make));
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Only the name is read from each row. The other two constructor
                            // arguments are passed as 0, so returned models carry no database ids.
                            VehicleModel model = new VehicleModel(0, reader.GetString(reader.GetOrdinal("name")), 0);
                            models.Add(model);
                        }
                    }
                    cmd.Dispose();
                }
                connection.Close();
                connection.Dispose();
            }
            return models;
        }
    }
}
