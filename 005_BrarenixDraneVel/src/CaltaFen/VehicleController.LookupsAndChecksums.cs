/*
 * Reads and writes vehicle records in a SQLite database that is opened with a password. It loads a
 * vehicle by id, searches for a published vehicle by library, make, year, model and trim, and
 * looks up ids and template hashes inside a transaction the caller supplies. It also keeps a table
 * of template checksums and gathers the notes and user templates that are still unpushed. Every
 * method that takes a password opens and disposes its own connection through
 * Connection.GetVehicleConnection; GetIdByData and is_new_design only run on the caller's
 * transaction. The GetAllUnPushed methods only read rows, and MarkCustomTemplatePushed later sets
 * is_pushed on the user templates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.ComponentModel;
using Brarenix.DraneVel.Common;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows;
using System.Globalization;

namespace Brarenix.DraneVel.CaltaFen
{
    partial class VehicleController
    {

        /// <summary>
        /// Loads one vehicle by id. With complete_record the query also joins the library, make,
        /// model and trim names; without it only the vehicles columns are read. When no row
        /// matches, the returned Vehicle keeps its default values and its Id stays 0. Any failure
        /// is rethrown as a VehicleException that carries the original message.
        /// </summary>
        public Vehicle GetById(int vehicle_id, bool complete_record, string password)
        {
            Vehicle vehicle = new Vehicle();

            // v1.3 : attempt to open DB separate from catalog DB

            try
            {
                using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
                {
                    connection.Open();

                    using (var cmd = new SQLiteCommand())
                    {
                        String sql;

                        if (complete_record)
                        {
                            // The LEFT JOINs can multiply rows. A vehicle with three trim rows
                            // yields three result rows with the same Vehicle columns and different
                            // trim_name values. A vehicle with no trims still yields one row, with
                            // trim_name NULL.
                            sql = "select Vehicle.*, Models.name as model_name, Makes.name as make_name, Trims.name as trim_name, Libraries.name as library_name " +
                                  " FROM vehicles as Vehicle " +
                                  "LEFT JOIN vehicle_libraries AS Libraries ON (Libraries.id = Vehicle.vehicle_library_id) " +
                                  "LEFT JOIN vehicle_models AS Models ON (Models.vehicle_id = Vehicle.id) " +
                                  "LEFT JOIN vehicle_makes AS Makes ON(Makes.vehicle_id = Vehicle.id) " +
                                  "LEFT JOIN vehicle_trims AS Trims ON(Trims.vehicle_id = Vehicle.id) " +
                                  "WHERE Vehicle.id = @id ";

                            // The id is bound as a parameter rather than spliced into the SQL
                            // text.
                            cmd.Connection = connection;
                            cmd.CommandText = sql;
                            cmd.Parameters.Add(new SQLiteParameter("@id", vehicle_id));
                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {

                                while (reader.Read())
                                {

                                    // Id is 0 until the first row has been read, so only that row
                                    // fills the scalar fields, DisplayName and UniqueName. Later
                                    // rows repeat the same vehicle columns and only add trims
                                    // below.
                                    if (vehicle.Id == 0)
                                    {
                                        vehicle.Id = reader.GetInt32(reader.GetOrdinal("id"));
                                        vehicle.Library.Name = reader.GetString(reader.GetOrdinal("library_name"));
                                        vehicle.Make.Name = reader.GetString(reader.GetOrdinal("make_name"));
                                        vehicle.Model.Name = reader.GetString(reader.GetOrdinal("model_name"));

                                        StringBuilder description = new StringBuilder("");
                                        StringBuilder years = new StringBuilder("");
                                        StringBuilder full_display = new StringBuilder("");
                                        StringBuilder unique_name = new StringBuilder("");

                                        // sets the Display Name for the Vehicle
                                        if (description.ToString() == "")
                                        {
                                            // The description takes the form "library:
                                            // make-model", plus "-trim" when the first row has a
                                            // trim. For example, library L, make M, model X and
                                            // trim T give "L: M-X-T".
                                            description.Append(reader.GetString(reader.GetOrdinal("library_name"))).Append(": ");
                                            description.Append(reader.GetString(reader.GetOrdinal("make_name"))).Append("-");
                                            description.Append(reader.GetString(reader.GetOrdinal("model_name")));

                                            if (!reader.IsDBNull(reader.GetOrdinal("trim_name")))
                                            {
                                                description.Append("-").Append(reader.GetString(reader.GetOrdinal("trim_name")));
                                            }

                                            // The year range is written as "start-end", with "now"
                                            // in place of end when the end column is NULL or
                                            // empty. For example, start S with no end gives
                                            // "S-now".
                                            years.Append(reader.GetString(reader.GetOrdinal("start"))).Append("-");
                                            if (!reader.IsDBNull(reader.GetOrdinal("end")))
                                            {
                                                if (reader.GetString(reader.GetOrdinal("end")) != "")
                                                {
                                                    years.Append(reader.GetString(reader.GetOrdinal("end")));
                                                }
                                                else
                                                {
                                                    years.Append("now");
                                                }
                                            }
                                            else
                                            {
                                                years.Append("now");
                                            }
                                        }
                                        else if (!reader.IsDBNull(reader.GetOrdinal("trim_name")))
                                        {
                                            VehicleTrim trim = new VehicleTrim();
                                            trim.Name = reader.GetString(reader.GetOrdinal("trim_name"));
                                            vehicle.Trims.Add(trim);
                                            description.Append(",").Append(reader.GetString(reader.GetOrdinal("trim_name")));
                                        }
                                        // The description and the year range are joined with one
                                        // space, as in "L: M-X-T S-now".
                                        vehicle.DisplayName = full_display.Append(description.ToString()).Append(" ").Append(years.ToString()).ToString();

                                        // Library name and part number are joined by "||", so the
                                        // same part number in two libraries gives two different
                                        // UniqueName values.
                                        unique_name.Append(reader.GetString(reader.GetOrdinal("library_name"))).Append("||");
                                        unique_name.Append(reader.GetString(reader.GetOrdinal("part_number")));
                                        vehicle.UniqueName = unique_name.ToString();

                                        vehicle.Vehicle_library_id = reader.GetInt32(reader.GetOrdinal("vehicle_library_id"));
                                        vehicle.Design_filename = reader.GetString(reader.GetOrdinal("design_filename"));
                                        vehicle.Design_file_path = reader.GetString(reader.GetOrdinal("design_file_path"));
                                        vehicle.Part_number = reader.GetString(reader.GetOrdinal("part_number"));
                                        vehicle.Start_year = reader.GetString(reader.GetOrdinal("start"));
                                        // A NULL end column is stored as an empty End_year, the
                                        // same open range the display name shows as "now".
                                        vehicle.End_year = reader.IsDBNull(reader.GetOrdinal("end")) ? "" : reader.GetString(reader.GetOrdinal("end"));
                                        vehicle.Library.Name = reader.GetString(reader.GetOrdinal("library_name"));
                                        vehicle.Make.Name = reader.GetString(reader.GetOrdinal("make_name"));
                                        vehicle.Model.Name = reader.GetString(reader.GetOrdinal("model_name"));
                                        if (!reader.IsDBNull(reader.GetOrdinal("software_notes")))
                                        {
                                            vehicle.Software_notes = reader.GetString(reader.GetOrdinal("software_notes"));
                                        }
                                        // Modified is filled only on the complete path; the basic
                                        // path below leaves it at its default.
                                        vehicle.Modified = reader.GetDateTime(reader.GetOrdinal("modified"));

                                    }

                                    // This runs for every row, the first one included, so each
                                    // non-null trim_name adds one VehicleTrim. A vehicle with no
                                    // trim rows ends with an empty Trims list.
                                    if (!reader.IsDBNull(reader.GetOrdinal("trim_name")))
                                    {
                                        vehicle.Trims.Add(new VehicleTrim(reader.GetString(reader.GetOrdinal("trim_name"))));
                                    }
                                }
                            }
                        }
                        else
                        {

                            // Without joins there is one row per id, and names, trims,
                            // DisplayName, UniqueName and Modified all stay unset.
                            sql = "select Vehicle.* FROM vehicles as Vehicle " +
                                   "WHERE Vehicle.id = @id ";

                            cmd.Connection = connection;
                            cmd.CommandText = sql;
                            cmd.Parameters.Add(new SQLiteParameter("@id", vehicle_id));
                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {

                                while (reader.Read())
                                {

                                    vehicle.Id = reader.GetInt32(reader.GetOrdinal("id"));
                                    vehicle.Vehicle_library_id = reader.GetInt32(reader.GetOrdinal("vehicle_library_id"));
                                    vehicle.Design_filename = reader.GetString(reader.GetOrdinal("design_filename"));
                                    vehicle.Design_file_path = reader.GetString(reader.GetOrdinal("design_file_path"));
                                    vehicle.Part_number = reader.GetString(reader.GetOrdinal("part_number"));
                                    vehicle.Start_year = reader.GetString(reader.GetOrdinal("start"));
                                    vehicle.End_year = reader.IsDBNull(reader.GetOrdinal("end")) ? "" : reader.GetString(reader.GetOrdinal("end"));
                                    if (!reader.IsDBNull(reader.GetOrdinal("software_notes")))
                                    {
                                        vehicle.Software_notes = reader.GetString(reader.GetOrdinal("software_notes"));
                                    }
                                }

                            }
                        }



                        cmd.Dispose();
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Only the inner exception's message is kept; its type and stack trace are not
                // carried into the VehicleException.
                throw new VehicleException("Error occured VehicleController.GetByID function. " + ex.Message);
            }



            return vehicle;
        }


        /// <summary>
        /// Returns each vehicle that has at least one note with is_pushed = 0. Each entry carries
        /// its library name, part number and template hash, plus the text of those notes that are
        /// both unpushed and submitted. No flag is changed here.
        /// </summary>
        public List<Vehicle> GetAllUnPushedNotes(string password)
        {
            List<Vehicle> vehicles = new List<Vehicle>();

            try
            {
                using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
                {
                    connection.Open();

                    using (var cmd = new SQLiteCommand())
                    {
                        string sql = "SELECT Vehicle.*, Libraries.name as library_name " +
                                    " FROM vehicles as Vehicle " +
                                    "LEFT JOIN vehicle_libraries AS Libraries ON (Libraries.id = Vehicle.vehicle_library_id) " +
                                    "WHERE Vehicle.id in (SELECT vehicle_id FROM Vehicle_notes WHERE is_pushed = 0 ) ";

                        // This query adds is_submitted = 1, which the outer filter lacks. A
                        // vehicle whose only unpushed notes are unsubmitted is therefore still
                        // returned, with an empty Notes list.
                        string sql_notes = "SELECT notes FROM Vehicle_notes WHERE is_pushed = 0 AND is_submitted = 1 AND vehicle_id = @id";

                        cmd.Connection = connection;
                        cmd.CommandText = sql;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {

                            Vehicle vehicle = new Vehicle();

                            while (reader.Read())
                            {

                                // A new Vehicle is created for every row, so each list entry is a
                                // separate object rather than the same one overwritten.
                                vehicle = new Vehicle();
                                vehicle.Id = reader.GetInt32(reader.GetOrdinal("id"));

                                vehicle.Library.Name = reader.GetString(reader.GetOrdinal("library_name"));
                                vehicle.Part_number = reader.GetString(reader.GetOrdinal("part_number"));
                                vehicle.Library.Name = reader.GetString(reader.GetOrdinal("library_name"));
                                vehicle.Template_hash = reader.GetString(reader.GetOrdinal("template_hash"));

                                // The notes query runs on the same connection while the outer
                                // reader is still open, once per vehicle row. Three matching
                                // vehicles therefore cost four queries in all.
                                using (var cmdNotes = new SQLiteCommand())
                                {
                                    cmdNotes.Connection = connection;
                                    cmdNotes.CommandText = sql_notes;
                                    cmdNotes.Parameters.Add(new SQLiteParameter("@id", reader.GetInt32(reader.GetOrdinal("id"))));
                                    using (SQLiteDataReader readerNotes = cmdNotes.ExecuteReader())
                                    {
                                        while (readerNotes.Read())
                                        {

                                            VehicleNote note = new VehicleNote();
                                            // Vehicle_id is taken from the outer row because the
                                            // notes query selects only the notes column.
                                            note.Vehicle_id = reader.GetInt32(reader.GetOrdinal("id")); //Grabs ID from the Vehicle
                                            note.Note = readerNotes.GetString(readerNotes.GetOrdinal("notes"));

                                            vehicle.Notes.Add(note);
                                        }
                                    }
                                }
                                vehicles.Add(vehicle);
                            }
                        }
                        cmd.Dispose();
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new VehicleException("Error occured VehicleController.GetAllUnPushedNotes function. " + ex.Message);
            }



            return vehicles;
        }


        /// <summary>
        /// Finds a vehicle id by library name and part number inside the caller's transaction. No
        /// connection is opened or closed here, so the caller owns the transaction's lifetime.
        /// Returns -1 when nothing matches; when several rows match, the last one read wins.
        /// </summary>
        public int GetIdByData(string library_name, string part_number, SQLiteTransaction transaction)
        {
            int id = -1;
            try
            {
                String sql;

                // The subquery turns the library name into its id. An unknown name yields NULL,
                // and the equality test then matches no row, which leaves the result at -1.
                sql = "select Vehicle.id FROM vehicles as Vehicle " +
                      "WHERE Vehicle.vehicle_library_id = (select id from vehicle_libraries where name = @library) " +
                      "AND Vehicle.part_number = @part_number ";

                using (var cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@library", library_name));
                    cmd.Parameters.Add(new SQLiteParameter("@part_number", part_number));
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(reader.GetOrdinal("id")))
                            {
                                id = reader.GetInt32(reader.GetOrdinal("id"));
                            }
                        }
                    }
                    cmd.Dispose();
                }


            }
            catch (Exception ex)
            {
                throw new VehicleException("Error occured VehicleController.GetByData function. " + ex.Message);
            }



            return id;
        }

        /// <summary>
        /// Looks up one published vehicle by library, make and year, optionally narrowed by model
        /// and trim, then loads that vehicle's user template files. It has no try/catch, so SQLite
        /// errors reach the caller unwrapped, not as a VehicleException.
        /// </summary>
        public Vehicle Search(string library, string year, string make, string model, string trim , string password)
        {
            Vehicle vehicle = new Vehicle();

            // v1.3 : force DB to open outside of catalog DB
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                connection.Open();
                int int_year;
                // The year text chooses the filter. An integer year selects vehicles whose range
                // covers it; anything else, such as a blank year, requires start or end to equal
                // the text exactly.
                Boolean is_int = Int32.TryParse(year, out int_year);
                String sql;
                if (is_int)
                {
                    // This is the range test: start <= year and end >= year, with an empty end
                    // meaning open-ended. For year Y, a vehicle with start S and end "" matches
                    // whenever S <= Y.
                    sql = "select Vehicle.*, Libraries.name as Lib_name FROM vehicles as Vehicle " +
                         "LEFT JOIN vehicle_models AS Models ON (Models.vehicle_id = Vehicle.id) " +
                         "LEFT JOIN vehicle_makes AS Makes ON(Makes.vehicle_id = Vehicle.id) " +
                         "LEFT JOIN vehicle_trims AS Trims ON(Trims.vehicle_id = Vehicle.id) " +
                         "LEFT JOIN vehicle_libraries AS Libraries ON(Libraries.id = Vehicle.vehicle_library_id) " +
                         "WHERE Libraries.name = @library " +
                         "AND Makes.name = @make " +
                         "AND Vehicle.start <= @year0 AND(Vehicle.end >= @year1 or Vehicle.end = '') AND Vehicle.published = 1 ";
                }
                else
                {
                    // v1.2 : Fix for custom designs no longer showing after pressing "Show All"
                    sql = "select Vehicle.*, Libraries.name as Lib_name FROM vehicles as Vehicle " +
                            "LEFT JOIN vehicle_models AS Models ON (Models.vehicle_id = Vehicle.id) " +
                            "LEFT JOIN vehicle_makes AS Makes ON(Makes.vehicle_id = Vehicle.id) " +
                            "LEFT JOIN vehicle_trims AS Trims ON(Trims.vehicle_id = Vehicle.id) " +
                            "LEFT JOIN vehicle_libraries AS Libraries ON(Libraries.id = Vehicle.vehicle_library_id) " +
                            "WHERE Libraries.name = @library " +
                            "AND Makes.name = @make " +
                            "AND published = 1 AND (start = @year0 or end = @year1) ";                    
                }

                // An empty model or trim adds no condition, so it accepts any value, including a
                // vehicle that has no model or trim row.
                if (model != "")
                {

                    sql += "AND Models.name = @model ";
                }
                if (trim != "")
                {
                    // The localized "no trim" label acts as a marker: it matches vehicles with no
                    // trim row through the NULL that the LEFT JOIN produces, and no @trim value is
                    // bound for it.
                    if (LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_NO_TRIM) == trim)
                    {
                        sql += "AND Trims.name is null ";                        
                    }
                    else
                    {
                        sql += "AND Trims.name = @trim ";
                    }
                }

                using (var cmd = new SQLiteCommand())
                {
                    cmd.Connection = connection;
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@library", library));
                    // Both year placeholders get the same text; each appears once in either SQL
                    // form.
                    cmd.Parameters.Add(new SQLiteParameter("@year0", year));
                    cmd.Parameters.Add(new SQLiteParameter("@year1", year));
                    cmd.Parameters.Add(new SQLiteParameter("@make", make));
                    // Parameters are added under the same conditions that added their
                    // placeholders, so every placeholder in the final SQL has a value bound to it.
                    if (model != "")
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@model", model));
                    }
                    if (trim != "")
                    {
                        if (LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_NO_TRIM) != trim)
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@trim", trim));
                        }
                    }
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {

                        // Each row overwrites the same Vehicle. When the joins or several matching
                        // vehicles yield more rows, the fields end up holding the last row read.
                        while (reader.Read())
                        {

                            vehicle.Id = reader.GetInt32(reader.GetOrdinal("id"));
                            vehicle.Unlocked = reader.GetInt32(reader.GetOrdinal("unlocked"));
                            vehicle.Vehicle_library_id = reader.GetInt32(reader.GetOrdinal("vehicle_library_id"));
                            vehicle.Library.Name = reader.GetString(reader.GetOrdinal("Lib_name"));
                            vehicle.Design_filename = reader.GetString(reader.GetOrdinal("design_filename"));
                            vehicle.Design_file_path = reader.GetString(reader.GetOrdinal("design_file_path"));
                            vehicle.Part_number = reader.GetString(reader.GetOrdinal("part_number"));
                            vehicle.Template_hash = reader.GetString(reader.GetOrdinal("template_hash"));


                            
                            
                        }
                    }
                    cmd.Dispose();
                }

                // Id stays 0 when no row matched. In that case the design query is skipped and a
                // default Vehicle is returned.
                if (vehicle.Id != 0)
                {
                    String sql_2 = "SELECT * FROM vehicle_user_templates WHERE vehicle_id = @vehicle_id";
                    using (var cmd = new SQLiteCommand())
                    {
                        cmd.Connection = connection;
                        cmd.CommandText = sql_2;
                        cmd.Parameters.Add(new SQLiteParameter("@vehicle_id", vehicle.Id));
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {

                            TimeZoneInfo est = Connection.EasternTimeZone();
                            while (reader.Read())
                            {
                                VehicleCustomDesign design = new VehicleCustomDesign();
                                design.Filename = reader.GetString(reader.GetOrdinal("filename"));
                                // When the hide column is NULL, Hide is left unset and the only
                                // trace is a console line. The design is still added to the list.
                                design.Modified = reader.GetDateTime(reader.GetOrdinal("modified"));
                                                               
                                if (!reader.IsDBNull(reader.GetOrdinal("hide")))
                                {
                                    design.Hide = reader.GetBoolean(reader.GetOrdinal("hide"));                                    
                                }
                                else
                                {
                                    Console.WriteLine("NULL VALUE RECEIVED");
                                }
                                vehicle.Custom_Design_Files.Add(design);

                              

                            }
                        }
                        cmd.Dispose();
                    }
                }



                connection.Close();
                connection.Dispose();
            }


            return vehicle;
        }


        /// <summary>
        /// Returns the id of the vehicle_custom_tempate_access row for this library and hash,
        /// inserting the row first when the pair is absent. Repeated calls with the same pair
        /// return the same id and do not insert again.
        /// </summary>
        public long AddChecksum(int library_id, string hash , string password)
        {

            long id = 0;
            try
            {
                using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
                {
                    connection.Open();

                    bool exists_already = false;
                    using (var cmd = new SQLiteCommand())
                    {
                        String sql = "SELECT id FROM vehicle_custom_tempate_access WHERE vehicle_library_id = @lib_id AND template_hash = @hash";

                        cmd.Connection = connection;
                        cmd.CommandText = sql;
                        cmd.Parameters.Add(new SQLiteParameter("@lib_id", library_id));
                        cmd.Parameters.Add(new SQLiteParameter("@hash", hash));

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            // If the pair is stored more than once, the id of the last row read is
                            // kept.
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("id")))
                                {
                                    exists_already = true;
                                    id = reader.GetInt32(reader.GetOrdinal("id"));
                                }
                            }
                        }

                        if (exists_already == false)
                        {
                            // created is filled by SQLite's CURRENT_TIMESTAMP, so the stored time
                            // comes from the database clock in UTC.
                            sql = "INSERT INTO vehicle_custom_tempate_access (vehicle_library_id, template_hash, created)" +
                                 "VALUES ( @lib_id, @hash, CURRENT_TIMESTAMP )";

                            cmd.CommandText = sql;
                            cmd.Parameters.Add(new SQLiteParameter("@lib_id", library_id));
                            cmd.Parameters.Add(new SQLiteParameter("@hash", hash));

                            cmd.ExecuteReader();
                        }
                        cmd.Dispose();
                    }

                    if (exists_already == false)
                    {
                        using (var cmd = new SQLiteCommand())
                        {
                            // last_insert_rowid() is tracked per connection, so it must run on
                            // this same connection, after the insert and before the connection
                            // closes. It returns the rowid the insert just received, which becomes
                            // the returned id.
                            string getLastIdQuery = "select last_insert_rowid()";
                            cmd.CommandText = getLastIdQuery;
                            cmd.Connection = connection;
                            id = (Int64)cmd.ExecuteScalar();


                            cmd.Dispose();
                        }
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new VehicleException("Error occured VehicleController.AddChecksum function. " + ex.Message);
            }

            return id;
        }


        /// <summary>
        /// Deletes every vehicle_custom_tempate_access row whose ID is not in the comma-separated
        /// list. The list is therefore the set of ids to keep, not the set to delete.
        /// </summary>
        public void CleanupChecksums(string ids , string password)
        {
            try
            {
                using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
                {
                    connection.Open();

                    using (var cmd = new SQLiteCommand())
                    {
                        List<string> id_params = new List<string>();
                        // Each part is trimmed and parsed as an integer, and parts that don't
                        // parse are skipped. A null list counts as empty. For example, "3, 7,x,"
                        // binds @id0=3 and @id1=7 and builds "not in (@id0,@id1)", with the values
                        // bound rather than spliced into the SQL.
                        foreach (string part in (ids ?? "").Split(','))
                        {
                            long id_value;
                            if (Int64.TryParse(part.Trim(), out id_value))
                            {
                                string param_name = "@id" + id_params.Count;
                                id_params.Add(param_name);
                                cmd.Parameters.Add(new SQLiteParameter(param_name, id_value));
                            }
                        }

                        String sql = "DELETE FROM vehicle_custom_tempate_access WHERE ID not in ("+String.Join(",", id_params)+")";

                        cmd.Connection = connection;
                        cmd.CommandText = sql;

                        cmd.ExecuteReader();
                        cmd.Dispose();
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new VehicleException("Error occured VehicleController.AddChecksum function. " + ex.Message);
            }
        }

        /// <summary>
        /// Collects the hash and library name of each vehicle_user_templates row with is_pushed =
        /// 0. It only reads; the flags are changed by MarkCustomTemplatePushed.
        /// </summary>
        public List<VehicleCustomInfo> GetAllUnPushedChecksums(string password)
        {
            List<VehicleCustomInfo> results = new List<VehicleCustomInfo>();
            try
            {
                using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
                {
                    connection.Open();

                    using (var cmd = new SQLiteCommand())
                    {
                        // The LEFT JOINs keep a template whose vehicle or library row is missing.
                        // Its library name comes back NULL and is stored as an empty string.
                        string sql = "SELECT vehicle_user_templates.template_hash, vehicle_libraries.name FROM vehicle_user_templates "+
                                     " LEFT JOIN vehicles ON (vehicles.id = vehicle_user_templates.vehicle_id)  " +
                                     " LEFT JOIN vehicle_libraries ON (vehicle_libraries.id = vehicles.vehicle_library_id) " +
                                     " WHERE vehicle_user_templates.is_pushed = 0";

                        cmd.Connection = connection;
                        cmd.CommandText = sql;                        
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {

                            VehicleCustomInfo record = new VehicleCustomInfo();

                            while (reader.Read())
                            {

                                // A new record is created for every row, so each result entry is a
                                // separate object.
                                record = new VehicleCustomInfo();

                          

                                if (!reader.IsDBNull(reader.GetOrdinal("name")))
                                {
                                    record.Vehicle_library = reader.GetString(reader.GetOrdinal("name"));                                    
                                }
                                else
                                {
                                    record.Vehicle_library = "";                                    
                                }
                                record.Template_hash = reader.GetString(reader.GetOrdinal("template_hash"));                               
                                
                                results.Add(record);
                            }
                        }
                        cmd.Dispose();
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new VehicleException("Error occured VehicleController.GetAllUnPushedChecksums function. " + ex.Message);
            }

            return results;
        }



        /// <summary>
        /// Sets is_pushed = 1 on every row still at 0 when the update runs, not only on rows an
        /// earlier GetAllUnPushedChecksums call returned. A template added between the two calls is
        /// therefore marked without ever being read.
        /// </summary>
        public void MarkCustomTemplatePushed(string password)
        {
            try
            {
                using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
                {
                    connection.Open();

                    using (var cmd = new SQLiteCommand())
                    {
                        string sql = "UPDATE vehicle_user_templates SET is_pushed = 1 WHERE is_pushed = 0 ";
                        
                        cmd.Connection = connection;
                        cmd.CommandText = sql;
                        cmd.ExecuteReader();
                        cmd.Dispose();
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new VehicleException("Error occured VehicleController.MarkCustomTemplatePushed function. " + ex.Message);
            }
        }


        /// <summary>
        /// Reports whether no vehicles row has this template hash, using the caller's transaction.
        /// One or more matches give false, and none gives true.
        /// </summary>
        public bool is_new_design(string template_hash , SQLiteTransaction transaction)
        {
            bool is_new = true;
            try
            {
                String sql = "select id from vehicles where template_hash = @template_hash";
                var cmd = new SQLiteCommand()
                {
                    Transaction = transaction,
                    CommandText = sql
                };
                cmd.Parameters.Add(new SQLiteParameter("@template_hash", template_hash));
                SQLiteDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    is_new = false;
                }



            }
            catch (VehicleException ex)
            {
                // A VehicleException raised inside the try passes on as a VehicleException rather
                // than being wrapped again.
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other error is only written to the console; the VehicleException that
                // replaces it carries no inner message.
                Console.WriteLine(ex.Message);
                throw new VehicleException("Error occured VehicleController.is_new_design function.");
            }
            return is_new;
        }


        /// <summary>
        /// Parses text in the exact form "yyyy-MM-dd HH:mm:ss", with 24-hour hours and the
        /// invariant culture. Null or empty input returns default(DateTime), which is
        /// DateTime.MinValue. Any other shape makes ParseExact throw a FormatException.
        /// </summary>
        public DateTime string_to_datetime(String date_str)
        {
            DateTime date;
            date = new DateTime();

            if (date_str != null && date_str != "")
            {
                date = DateTime.ParseExact(date_str, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }



            return date;
        }

        #region private data
        /// <summary>
        /// Because it is static, this one object is shared by every VehicleController instance, and
        /// readonly keeps the reference from changing.
        /// </summary>
        private static readonly object _syncLogObject = new object();
        #endregion
    }
}
