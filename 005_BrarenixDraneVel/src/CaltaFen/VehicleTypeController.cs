/*
 * Keeps vehicle_types rows, one per vehicle id and trimmed name, inside a transaction supplied by
 * the caller. AddUpdate inserts a type only when that pair is absent, and Delete clears all types
 * of a vehicle. Both print failures to the console and throw VehicleException, and both return
 * true otherwise.
 */
using System;
using System.Data.SQLite;
using System.Linq;

namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleTypeController
    {
        public bool AddUpdate(VehicleType vehicleType, SQLiteTransaction transaction)
        {
            try {
                string query = "select count(*) from vehicle_types where vehicle_id = @vehicle_id and name = @name";
                using (var cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = query;

                    cmd.Parameters.Add(new SQLiteParameter("@vehicle_id", vehicleType.Vehicle_id));
                    cmd.Parameters.Add(new SQLiteParameter("@name", vehicleType.Name.Trim()));
                    cmd.ExecuteNonQuery();
                    int returnInt = Convert.ToInt32(cmd.ExecuteScalar());
                    // The insert runs only on a count of 0. A count of 1 or more leaves the table
                    // unchanged, so calls with "Sedan" and " Sedan " store one row.
                    if (returnInt == 0)
                    {
                        string query2 = "insert into vehicle_types (name, vehicle_id) values (@name, @vid)";
                        using (var cmd2 = new SQLiteCommand())
                        {
                            cmd2.Transaction = transaction;
                            cmd2.CommandText = query2;
                            cmd2.Parameters.Add(new SQLiteParameter("@name", vehicleType.Name.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@vid", vehicleType.Vehicle_id));
                            cmd2.ExecuteNonQuery();
                            cmd2.Dispose();
                        }
                    }
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Any caught exception, including one raised by Trim on a null Name, reaches
                // callers only as this fixed-message VehicleException.
                throw new VehicleException("Unable to add vehicle type. Error occured addUpdate function.");
            }
            return true;
        }

        /// <summary>
        /// Deletes every type row of the vehicle in the caller's transaction. Zero matching rows
        /// still returns true.
        /// </summary>
        public bool Delete(int vehicle_id, SQLiteTransaction transaction)
        {
            try
            {
                string query = "delete from vehicle_types where vehicle_id = @vid";
                using (var cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = query;
                    cmd.Parameters.Add(new SQLiteParameter("@vid", vehicle_id));
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw new VehicleException("Unable to delete vehicle types. Error occured Delete function.");
            }
            return true;
        }

    }
}
