/*
 * Reads and writes trim names in the vehicle_trims table, keyed by vehicle id. AddUpdate and
 * Delete run inside a transaction the caller owns, so they never commit or roll back and can be
 * grouped with other writes for the same vehicle. Any failure in them is printed to the console
 * and rethrown as VehicleException. GetByLibraryYearMakeModelTrim instead opens its own connection
 * for the given password. It returns the distinct trim names of published, non-deleted vehicles
 * that match a library, make, model and year.
 */
using Brarenix.DraneVel.Common;
using Brarenix.DraneVel.Properties;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleTrimController
    {
        /// <summary>
        /// Inserts the trim only when no row has the same vehicle id and trimmed name, so a
        /// repeated call with the same data changes nothing. It returns true in both cases and
        /// signals failure by throwing, never by returning false.
        /// </summary>
        public bool AddUpdate(VehicleTrim vehicleTrim, SQLiteTransaction transaction)
        {
            try
            {
                string query = "select count(*) from vehicle_trims where vehicle_id = @vehicle_id and name = @name";
                using (var cmd = new SQLiteCommand())
                {
                    // Only the transaction is assigned, so the count and the insert both take part
                    // in the caller's transaction and are committed or rolled back with it.
                    cmd.Transaction = transaction;
                    cmd.CommandText = query;

                    cmd.Parameters.Add(new SQLiteParameter("@vehicle_id", vehicleTrim.Vehicle_id));
                    // The name is trimmed here and in the insert, so " Base " and "Base" count as
                    // the same trim. A null Name throws inside Trim and surfaces as the
                    // VehicleException below.
                    cmd.Parameters.Add(new SQLiteParameter("@name", vehicleTrim.Name.Trim()));
                    cmd.ExecuteNonQuery();
                    int returnInt = Convert.ToInt32(cmd.ExecuteScalar());
                    // Any count above zero means the trim already exists. For example, a count of
                    // 1 skips the insert and returns true.
                    if (returnInt > 0)
                    {
                        return true;
                    }
                    else
                    {
                        string query1 = "insert into vehicle_trims (name, vehicle_id) values (@name, @vid)";
                        using (var cmd1 = new SQLiteCommand())
                        {
                            cmd1.Transaction = transaction;
                            cmd1.CommandText = query1;
                            cmd1.Parameters.Add(new SQLiteParameter("@name", vehicleTrim.Name.Trim()));
                            cmd1.Parameters.Add(new SQLiteParameter("@vid", vehicleTrim.Vehicle_id));
                            cmd1.ExecuteNonQuery();
                            cmd1.Dispose();
                        }
                    }

                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The original exception is only written to the console. Callers receive a
                // VehicleException with a fixed message and no inner exception.
                Console.WriteLine(ex.Message);
                throw new VehicleException("Unable to add vehicle trim. Error occured addUpdate function.");
            }
            return true;
        }

        /// <summary>
        /// Removes every trim row of the given vehicle in one statement inside the caller's
        /// transaction. Deleting zero rows is not an error and still returns true.
        /// </summary>
        public bool Delete(int vehicle_id, SQLiteTransaction transaction)
        {

            try
            {
                string query = "delete from vehicle_trims where vehicle_id = @vid";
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
                throw new VehicleException("Unable to delete vehicle trims. Error occured Delete function.");
            }
            return true;
        }

        /// <summary>
        /// Picks one of two queries depending on whether year parses as an integer. It binds the
        /// same year string to both year placeholders and turns each distinct name into a
        /// VehicleTrim.
        /// </summary>
        public List<VehicleTrim> GetByLibraryYearMakeModelTrim(string library_name, string year, string make, string model, string password)
        {
            List<VehicleTrim> list = new List<VehicleTrim>();
            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                conn.Open();
                // Check to see if year is a single numeric or a string
                int year_value;
                // A year such as "2015" parses and selects the range query, while text such as
                // "Classic" fails to parse and selects the exact-match query.
                bool year_is_int = Int32.TryParse(year, out year_value);
                string query = "";
                if (year_is_int)
                {
                    // A vehicle qualifies when start <= year and its end is either >= year or
                    // empty. With year "2015", a vehicle running from "2010" with an empty end is
                    // included. Because the query starts from vehicle_models, a matching model
                    // with no trim row yields a NULL name.
                    query = "select distinct(Trims.name) FROM vehicle_models " +
                    "LEFT JOIN vehicle_trims AS Trims ON (Trims.vehicle_id = vehicle_models.vehicle_id) " +
                    "LEFT JOIN vehicle_makes AS Makes ON(Makes.vehicle_id = vehicle_models.vehicle_id) " +
                    "LEFT JOIN vehicles AS Vehicle ON(Vehicle.id = vehicle_models.vehicle_id) " +
                    "WHERE Vehicle.vehicle_library_id = (select id from vehicle_libraries where name = @library_name) " +
                    "AND Makes.name = @make " +
                    "AND vehicle_models.name = @model " +
                    "AND Vehicle.start <= @year0 AND(Vehicle.end >= @year1 or Vehicle.end = '') AND Vehicle.published = 1 AND Vehicle.is_deleted = 0 ";
                }
                else
                {
                    // The year text must equal the vehicle's start or its end. For example,
                    // "Classic" matches a vehicle whose start is "Classic".
                    query = "select distinct(vehicle_trims.name) FROM vehicle_trims " +
                    "LEFT JOIN vehicle_models AS Models ON (Models.vehicle_id = vehicle_trims.vehicle_id) " +
                    "LEFT JOIN vehicle_makes AS Makes ON(Makes.vehicle_id = vehicle_trims.vehicle_id) " +
                    "LEFT JOIN vehicles AS Vehicle ON(Vehicle.id = vehicle_trims.vehicle_id) " +
                    "WHERE Vehicle.vehicle_library_id = (select id from vehicle_libraries where name = @library_name) " +
                    "AND Makes.name = @make " +
                    "AND Models.name = @model " +
                    "AND published = 1 AND (start = @year0 or end = @year1) AND Vehicle.is_deleted = 0";
                }

                using (var cmd = new SQLiteCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandText = query;
                    cmd.Parameters.Add(new SQLiteParameter("@library_name", library_name));
                    cmd.Parameters.Add(new SQLiteParameter("@make", make));
                    cmd.Parameters.Add(new SQLiteParameter("@model", model));
                    cmd.Parameters.Add(new SQLiteParameter("@year0", year));
                    cmd.Parameters.Add(new SQLiteParameter("@year1", year));

                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            string name = "";
                            // NULL names become the localized no-trim label instead of being
                            // skipped, so a model without trims still produces an entry.
                            if (rdr.IsDBNull(rdr.GetOrdinal("name")))
                            {
                                name = LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_NO_TRIM);
                            }
                            else
                            {
                                name = rdr.GetString(rdr.GetOrdinal("name"));
                            }

                            // Only the name comes from the row; the other two constructor
                            // arguments are fixed at 0.
                            VehicleTrim vt = new VehicleTrim(0, name, 0);
                            list.Add(vt);
                        }

                    }
                    cmd.Dispose();
                }

                conn.Close();
                conn.Dispose();
            }
            return list;
        }
    }
}
