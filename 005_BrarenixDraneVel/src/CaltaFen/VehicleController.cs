/*
 * Saves vehicles, with their make, model, trims, types and previews, plus user design files,
 * design tracking flags and customer notes, to an SQLite database reached through a password.
 * Saving a vehicle runs through three layers. The password overload gets a connection, the
 * connection overload opens it and wraps one transaction, and the transaction overload does the
 * select-then-update-or-insert and rewrites the child rows through other controllers. Each other
 * public method opens its own connection, runs its statements in one transaction, commits, and
 * then disposes the transaction and closes the connection in a finally block. VehicleException is
 * rethrown to callers, while other exceptions are printed or dropped and the method returns its
 * default result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Data;
using Brarenix.DraneVel.Common;
using Brarenix.DraneVel.Properties;

namespace Brarenix.DraneVel.CaltaFen
{
    internal partial class VehicleController
    {
        /// <summary>
        /// VehicleController 
        /// </summary>
        public VehicleController()
        {
        }

        /// <summary>
        /// Gets a connection for the password and hands it to the connection overload, returning
        /// the saved vehicle's row id. The inner overload opens, closes and disposes this
        /// connection itself, so the using block here only guarantees disposal if that call never
        /// ran its finally block.
        /// </summary>
        public int AddUpdate(Vehicle vehicle, string password)
        {
            // Stays -1 unless the inner save returns normally, so -1 tells the caller nothing was
            // saved.
            int vehicle_id = -1;

            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                // Add or Update vehicle
                try
                {
                    vehicle_id = AddUpdate(vehicle, connection);
                }
                catch (VehicleException vex)
                {
                    // VehicleException carries failures from the transaction-level save, so it
                    // goes up to the caller instead of being reduced to -1.
                    throw vex;
                }
                catch (Exception ex)
                {
                    // Any other exception is printed only while the connection still reports Open,
                    // and the method then returns -1.
                    if (connection.State == ConnectionState.Open)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            return vehicle_id;
        }

        /// <summary>
        /// Opens the connection, runs the transaction-level save inside a single transaction and
        /// commits, so the vehicle row and all its child rows are stored together or not at all.
        /// The connection is closed and disposed before returning, so the caller cannot use it
        /// afterwards. Returns the saved id, or -1 when a non-VehicleException is caught.
        /// </summary>
        public int AddUpdate(Vehicle vehicle, SQLiteConnection connection)
        {
            // Placeholder whose Id of -1 is what gets returned if the save fails before
            // result_vehicle is replaced.
            Vehicle result_vehicle = new Vehicle();
            result_vehicle.Id = -1;

            // Add or Update vehicle
            SQLiteTransaction transaction = null;

            try
            {
                connection.Open();
                transaction = connection.BeginTransaction();

                // The transaction overload wraps every internal failure in VehicleException, which
                // skips the Rollback below. The finally block still disposes the transaction, and
                // disposing an uncommitted SQLite transaction rolls it back.
                result_vehicle = AddUpdate(vehicle, transaction);

                // Commit comes only after the vehicle row and every child write have succeeded.
                transaction.Commit();
                transaction.Dispose();
            }
            catch (VehicleException vex)
            {
                throw vex;
            }
            catch (Exception ex)
            {
                // Rollback is attempted only when the connection reached Open. If Open itself
                // failed, there is nothing to roll back.
                if (connection.State == ConnectionState.Open)
                {
                    transaction.Rollback();
                    Console.WriteLine(ex.Message);
                }
            }
            finally
            {
                // Runs on success and failure alike, so the transaction and the connection are
                // released whichever path was taken.
                if (transaction != null)
                {
                    transaction.Dispose();
                }

                connection.Close();
                connection.Dispose();
            }

            // On success result_vehicle is the same object the transaction overload returned, so
            // this is the id it stamped onto it.
            return result_vehicle.Id;
        }

        /// <summary>
        /// Looks the vehicle up by part_number and vehicle_library_id, then updates the matching
        /// row or inserts a new one and reads its id back. It then writes make and model and
        /// replaces trims, types and previews, stamping vehicle_id on every child. It does not
        /// commit, so the caller owns the transaction and decides the outcome. Sets vehicle.Id and
        /// returns the same instance it was given.
        /// </summary>
        public Vehicle AddUpdate(Vehicle vehicle, SQLiteTransaction transaction)
        {
            // A fresh child controller is created for each call. Each one receives this same
            // transaction, so child writes commit or roll back with the vehicle row.
            VehicleMakeController vehicleMakeController = new VehicleMakeController();
            VehicleModelController vehicleModelController = new VehicleModelController();
            VehicleTrimController vehicleTrimController = new VehicleTrimController();
            VehicleTypeController vehicleTypeController = new VehicleTypeController();
            VehiclePreviewController vehiclePreviewController = new VehiclePreviewController();

            // -1 means no stored row matched, and that value is what decides between the update
            // and insert branches below.
            int vehicle_id = -1;
            // Only one thread at a time that locks the same _syncLogObject can run this body, so
            // two concurrent saves cannot both miss the lookup and both insert.
            lock (_syncLogObject)
            {
                try
                {
                    // part_number together with vehicle_library_id identifies a vehicle. The
                    // insert branch reuses this same sql string to read back the new id, so it is
                    // only reassigned in the update branch.
                    string sql = @"select id from vehicles where part_number = @part_number and vehicle_library_id = @vehicle_library_id ";

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql;
                        cmd.Parameters.Add(new SQLiteParameter("@part_number", vehicle.Part_number));
                        cmd.Parameters.Add(new SQLiteParameter("@vehicle_library_id", vehicle.Vehicle_library_id));

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            // If several rows match, each read overwrites vehicle_id, so the id
                            // from the last row returned wins.
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("id")))
                                {
                                    vehicle_id = reader.GetInt32(reader.GetOrdinal("id"));
                                }
                            }
                        }

                        // Trims
                        bool is_new_vehicle = true;

                        // An existing row was found, so this is an update. is_new_vehicle is set
                        // to false so that the old trims and types get cleared below before the
                        // new ones are written.
                        if (vehicle_id != -1)
                        {
                            is_new_vehicle = false;

                            // Overwrites every stored column from the vehicle, created included.
                            // It sets last_loaded_date to now and forces is_deleted to 0, so a row
                            // previously flagged deleted becomes live again when saved with the
                            // same key.
                            sql = @"update vehicles set vehicle_library_id = @vehicle_library_id, start = @start_year, end = @end_year, design_filename = @design_filename, " +
                                " design_file_path = @design_file_path, published = @published, template_hash = @template_hash, designer_id = @designer_id, part_number = @part_number, " +
                                " software_notes = @software_notes, administrator_notes = @administrator_notes, mod_date = @mod_date, unlocked = @unlocked, status_id = @status_id, " +
                                " preview_modified = @preview_modified, last_publish_date = @last_publish_date, created = @created, modified = @modified, last_loaded_date = CURRENT_TIMESTAMP, is_deleted = 0 where id = @id ";

                            using (SQLiteCommand cmdu = new SQLiteCommand())
                            {
                                cmdu.Transaction = transaction;
                                cmdu.CommandText = sql;

                                cmdu.Parameters.Add(new SQLiteParameter("@vehicle_library_id", vehicle.Vehicle_library_id));
                                cmdu.Parameters.Add(new SQLiteParameter("@start_year", vehicle.Start_year));
                                cmdu.Parameters.Add(new SQLiteParameter("@end_year", vehicle.End_year));
                                cmdu.Parameters.Add(new SQLiteParameter("@design_filename", vehicle.Design_filename));
                                cmdu.Parameters.Add(new SQLiteParameter("@design_file_path", vehicle.Design_file_path));
                                cmdu.Parameters.Add(new SQLiteParameter("@published", vehicle.Published));
                                cmdu.Parameters.Add(new SQLiteParameter("@template_hash", vehicle.Template_hash));
                                cmdu.Parameters.Add(new SQLiteParameter("@designer_id", vehicle.Designer_id));
                                cmdu.Parameters.Add(new SQLiteParameter("@part_number", vehicle.Part_number));
                                cmdu.Parameters.Add(new SQLiteParameter("@software_notes", vehicle.Software_notes));
                                cmdu.Parameters.Add(new SQLiteParameter("@administrator_notes", vehicle.Administrator_notes));
                                cmdu.Parameters.Add(new SQLiteParameter("@mod_date", vehicle.Mod_date));
                                cmdu.Parameters.Add(new SQLiteParameter("@unlocked", vehicle.Unlocked));
                                // status_id is read from vehicle.PatternStatus.Id, so
                                // PatternStatus must be set. A null throws here, and the catch
                                // below turns that into a VehicleException.
                                cmdu.Parameters.Add(new SQLiteParameter("@status_id", vehicle.PatternStatus.Id));
                                cmdu.Parameters.Add(new SQLiteParameter("@preview_modified", vehicle.Preview_modified));
                                cmdu.Parameters.Add(new SQLiteParameter("@last_publish_date", vehicle.Last_publish_date));
                                cmdu.Parameters.Add(new SQLiteParameter("@created", vehicle.Created));
                                cmdu.Parameters.Add(new SQLiteParameter("@modified", vehicle.Modified));
                                cmdu.Parameters.Add(new SQLiteParameter("@id", vehicle_id));
                                cmdu.ExecuteNonQuery();
                                cmdu.Dispose();
                            }
                        }
                        else
                        {
                            using (SQLiteCommand cmdu = new SQLiteCommand())
                            {
                                cmdu.Transaction = transaction;

                                // New rows get last_loaded_date set to now and is_deleted set to
                                // 0. The database assigns the id, and this command does not return
                                // it.
                                cmdu.CommandText = "insert into vehicles(vehicle_library_id, start, end, design_filename, design_file_path, unlocked, " +
                                    " published, template_hash, designer_id, part_number, software_notes, administrator_notes, status_id, mod_date, preview_modified, last_publish_date, " +
                                    " created, modified, last_loaded_date, is_deleted) " +
                                    " VALUES (@vehicle_library_id, @start_year, @end_year, @design_filename, @design_file_path, @unlocked, " +
                                    " @published, @template_hash, @designer_id, @part_number, @software_notes, @administrator_notes, @status_id, " +
                                    " @mod_date, @preview_modified, @last_publish_date, @created, @modified, CURRENT_TIMESTAMP, 0 )";

                                cmdu.Parameters.Add(new SQLiteParameter("@vehicle_library_id", vehicle.Vehicle_library_id));
                                cmdu.Parameters.Add(new SQLiteParameter("@start_year", vehicle.Start_year));
                                cmdu.Parameters.Add(new SQLiteParameter("@end_year", vehicle.End_year));
                                cmdu.Parameters.Add(new SQLiteParameter("@design_filename", vehicle.Design_filename));
                                cmdu.Parameters.Add(new SQLiteParameter("@design_file_path", vehicle.Design_file_path));
                                cmdu.Parameters.Add(new SQLiteParameter("@unlocked", vehicle.Unlocked));
                                cmdu.Parameters.Add(new SQLiteParameter("@published", vehicle.Published));
                                cmdu.Parameters.Add(new SQLiteParameter("@template_hash", vehicle.Template_hash));
                                cmdu.Parameters.Add(new SQLiteParameter("@designer_id", vehicle.Designer_id));
                                cmdu.Parameters.Add(new SQLiteParameter("@part_number", vehicle.Part_number));
                                cmdu.Parameters.Add(new SQLiteParameter("@software_notes", vehicle.Software_notes));
                                cmdu.Parameters.Add(new SQLiteParameter("@administrator_notes", vehicle.Administrator_notes));
                                cmdu.Parameters.Add(new SQLiteParameter("@status_id", vehicle.PatternStatus.Id));
                                cmdu.Parameters.Add(new SQLiteParameter("@mod_date", vehicle.Mod_date));
                                cmdu.Parameters.Add(new SQLiteParameter("@preview_modified", vehicle.Preview_modified));
                                cmdu.Parameters.Add(new SQLiteParameter("@last_publish_date", vehicle.Last_publish_date));
                                cmdu.Parameters.Add(new SQLiteParameter("@created", vehicle.Created));
                                cmdu.Parameters.Add(new SQLiteParameter("@modified", vehicle.Modified));
                                cmdu.ExecuteNonQuery();
                                cmdu.Dispose();
                            }

                            // sql still holds the original lookup in this branch, so re-running it
                            // fetches the id just inserted. The child writes below then use that
                            // id, with the last matching row winning as before.
                            using (SQLiteCommand cmdu = new SQLiteCommand())
                            {
                                cmdu.Transaction = transaction;
                                cmdu.CommandText = sql;
                                cmdu.Parameters.Add(new SQLiteParameter("@part_number", vehicle.Part_number));
                                cmdu.Parameters.Add(new SQLiteParameter("@vehicle_library_id", vehicle.Vehicle_library_id));

                                using (SQLiteDataReader reader = cmdu.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        if (!reader.IsDBNull(reader.GetOrdinal("id")))
                                        {
                                            vehicle_id = reader.GetInt32(reader.GetOrdinal("id"));
                                        }
                                    }
                                }

                                cmdu.Dispose();
                            }
                        }

                        // Make - only one Make for a vehicle
                        vehicle.Make.Vehicle_id = vehicle_id;
                        // Make and model are passed to their controllers' AddUpdate without a
                        // delete first. Whether an older make or model row is replaced depends on
                        // those controllers.
                        vehicleMakeController.AddUpdate(vehicle.Make, transaction);

                        // Model - only one model for a vehicle
                        vehicle.Model.Vehicle_id = vehicle_id;
                        vehicleModelController.AddUpdate(vehicle.Model, transaction);

                        // Trim(s)
                        if (is_new_vehicle == false)
                        {
                            // Only an existing vehicle can already have trims, so they are deleted
                            // first. The stored set then matches vehicle.Trims exactly, and an
                            // empty list leaves the vehicle with no trims.
                            vehicleTrimController.Delete(vehicle_id, transaction);
                        }

                        for (int counter = 0; counter < vehicle.Trims.Count; counter++)
                        {
                            // Each trim is pointed at the resolved vehicle id before saving, which
                            // matters for a new vehicle whose id was unknown until the insert.
                            vehicle.Trims[counter].Vehicle_id = vehicle_id;
                            vehicleTrimController.AddUpdate(vehicle.Trims[counter], transaction);
                        }

                        // Type(s)
                        if (is_new_vehicle == false)
                        {
                            // Types follow the same replace rule as trims: cleared for an existing
                            // vehicle, then rewritten from vehicle.Types.
                            vehicleTypeController.Delete(vehicle_id, transaction);
                        }

                        for (int counter = 0; counter < vehicle.Types.Count; counter++)
                        {
                            vehicle.Types[counter].Vehicle_id = vehicle_id;
                            vehicleTypeController.AddUpdate(vehicle.Types[counter], transaction);
                        }

                        // Previews(s)
                        vehiclePreviewController.Delete(vehicle_id, transaction);

                        // Previews are deleted just above for new and existing vehicles alike,
                        // then re-added. Each preview's Id is replaced with the value the preview
                        // controller returns, so the caller's objects carry the new ids.
                        for (int counter = 0; counter < vehicle.Previews.Count; counter++)
                        {
                            vehicle.Previews[counter].Vehicle_id = vehicle_id;
                            vehicle.Previews[counter].Id = vehiclePreviewController.AddUpdate(vehicle.Previews[counter], transaction);
                        }

                        cmd.Dispose();
                    }
                }
                catch (Exception exception)
                {
                    // Every failure, including a null Make, Model, Trims, Types or Previews,
                    // surfaces as VehicleException with the original message appended. The
                    // original exception object is not attached to it.
                    throw new VehicleException("Error occured VehicleController.AddUpdate function. " + exception.Message);
                }
            }

            // Reached only when no exception escaped, so vehicle.Id is unchanged whenever the save
            // fails.
            vehicle.Id = vehicle_id;

            return vehicle;
        }

        /// <summary>
        /// Records a user design file against a vehicle, keyed by vehicle_id and the lower-cased
        /// filename, and stores the file's current checksum. Returns true once the save is
        /// committed.
        /// </summary>
        public bool AddCustomDesign(int vehicle_id, string filename, string password)
        {
            // Becomes true only after the commit, so any caught exception leaves the result false.
            bool save = false;

            SQLiteTransaction transaction = null;
            int result_vehicle_user_template_id = -1;

            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    transaction = connection.BeginTransaction();

                    // The checksum is computed before any statement runs. If reading the file
                    // throws, nothing is written and the method returns false, unless the
                    // exception is a VehicleException.
                    string checksum = Connection.GetFileChecksum(filename);

                    // Both sides are lower-cased, so a stored "Panel.SVG" matches an argument of
                    // "panel.svg" for the same vehicle and is updated rather than duplicated.
                    string sql = @"select id from vehicle_user_templates where vehicle_id = @vehicle_id and lower(filename) = @filename";

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql;

                        cmd.Parameters.Add(new SQLiteParameter("@vehicle_id", vehicle_id));
                        cmd.Parameters.Add(new SQLiteParameter("@filename", filename.ToLower()));

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // As with the vehicle lookup, the last matching row's id is kept
                                // when several rows match.
                                if (!reader.IsDBNull(reader.GetOrdinal("id")))
                                {
                                    result_vehicle_user_template_id = reader.GetInt32(reader.GetOrdinal("id"));
                                }
                            }
                        }

                        cmd.Dispose();
                    }

                    if (result_vehicle_user_template_id != -1)
                    {
                        using (SQLiteCommand cmdu = new SQLiteCommand())
                        {
                            cmdu.Transaction = transaction;
                            cmdu.CommandText = "update vehicle_user_templates set filename = @filename, template_hash = @hash, " +
                                " modified = CURRENT_TIMESTAMP where id = @id ";

                            // filename is stored as passed, not lower-cased, so the row keeps the
                            // casing of the most recent save.
                            cmdu.Parameters.Add(new SQLiteParameter("@filename", filename));
                            cmdu.Parameters.Add(new SQLiteParameter("@hash", checksum));
                            cmdu.Parameters.Add(new SQLiteParameter("@id", result_vehicle_user_template_id));

                            cmdu.ExecuteNonQuery();
                            cmdu.Dispose();
                        }
                    }
                    else
                    {
                        using (SQLiteCommand cmdu = new SQLiteCommand())
                        {
                            cmdu.Transaction = transaction;
                            // New rows start with hide set to 0, and created and modified both set
                            // to now.
                            cmdu.CommandText = "insert into vehicle_user_templates (vehicle_id, filename, template_hash, hide, created, modified) " +
                                " VALUES (@vehicle_id, @filename, @hash, 0, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP) ";

                            cmdu.Parameters.Add(new SQLiteParameter("@vehicle_id", vehicle_id));
                            cmdu.Parameters.Add(new SQLiteParameter("@filename", filename));
                            cmdu.Parameters.Add(new SQLiteParameter("@hash", checksum));

                            cmdu.ExecuteNonQuery();
                            cmdu.Dispose();
                        }
                    }

                    transaction.Commit();
                    transaction.Dispose();
                    save = true;
                }
                catch (VehicleException vex)
                {
                    throw vex;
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
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }

            return save;
        }

        /// <summary>
        /// Function to update customdesign tracking status
        /// </summary>
        public bool UpdateTrackingStatusUserTemplate(int id, string filename, bool ignore, string password)
        {
            bool isUpdated = false;
            SQLiteTransaction transaction = null;
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    transaction = connection.BeginTransaction();

                    string checksum = Connection.GetFileChecksum(filename);

                    using (SQLiteCommand cmdu = new SQLiteCommand())
                    {
                        cmdu.Transaction = transaction;
                        cmdu.CommandText = "update vehicle_user_templates set hide = @ignoreChanges WHERE vehicle_id = @id AND filename = @filename";

                        // hide becomes 1 when ignore is true and 0 otherwise.
                        if (ignore)
                        {
                            cmdu.Parameters.Add(new SQLiteParameter("@ignoreChanges", 1));
                        }
                        else
                        {
                            cmdu.Parameters.Add(new SQLiteParameter("@ignoreChanges", "0"));
                        }
                        cmdu.Parameters.Add(new SQLiteParameter("@id", id));
                        cmdu.Parameters.Add(new SQLiteParameter("@filename", filename));

                        cmdu.ExecuteNonQuery();
                        cmdu.Dispose();
                    }
                    transaction.Commit();
                    transaction.Dispose();
                    // The affected-row count is not checked, so true is returned even when no row
                    // matched.
                    isUpdated = true;
                }
                catch (VehicleException vex)
                {
                    throw vex;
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
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }
            return isUpdated;
        }
        
        /// <summary>
        /// Function to save customer notes
        /// </summary>
        public bool AddCustomerNotes(int vehicle_id, string note, int is_submitted, int is_pushed, string password)
        {
            bool isUpdated = false;
            SQLiteTransaction transaction = null;
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    transaction = connection.BeginTransaction();

                    using (SQLiteCommand cmdu = new SQLiteCommand())
                    {
                        cmdu.Transaction = transaction;
                        cmdu.CommandText = "INSERT INTO vehicle_notes ( vehicle_id, notes, is_submitted, is_pushed, created ) " +
                                                            " values ( @vehicle_id, @notes, @is_submitted, @is_pushed, CURRENT_TIMESTAMP ) ";
                        cmdu.Parameters.Add(new SQLiteParameter("@vehicle_id", vehicle_id));
                        cmdu.Parameters.Add(new SQLiteParameter("@notes", note));
                        cmdu.Parameters.Add(new SQLiteParameter("@is_submitted", is_submitted));
                        cmdu.Parameters.Add(new SQLiteParameter("@is_pushed", is_pushed));

                        cmdu.ExecuteNonQuery();
                        cmdu.Dispose();

                        isUpdated = true;
                    }
                    transaction.Commit();
                    transaction.Dispose();
                }
                catch (VehicleException vex)
                {
                    throw vex;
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
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }
            return isUpdated;
        }


        /// <summary>
        /// Function to gets vehicle notes
        /// </summary>
        public List<VehicleNote> GetVehicleNotes(int vehicle_id, string password)
        {
            List<VehicleNote> vehicleNoteList = new List<VehicleNote>();
            SQLiteTransaction transaction = null;
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    transaction = connection.BeginTransaction();

                    using (SQLiteCommand cmdu = new SQLiteCommand())
                    {
                        cmdu.Transaction = transaction;
                        cmdu.CommandText = @"SELECT * FROM vehicle_notes WHERE vehicle_id = @id order by created desc";

                        cmdu.Parameters.Add(new SQLiteParameter("@id", vehicle_id));

                        cmdu.ExecuteNonQuery();

                        using (SQLiteDataReader reader = cmdu.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Rows whose id is null are skipped entirely.
                                if (!reader.IsDBNull(reader.GetOrdinal("id")))
                                {
                                    VehicleNote _vehicleNote = new VehicleNote();
                                    _vehicleNote.Id = reader.GetInt32(reader.GetOrdinal("id"));
                                    _vehicleNote.Vehicle_id = reader.GetInt32(reader.GetOrdinal("vehicle_id"));
                                    _vehicleNote.Note = reader.GetString(reader.GetOrdinal("notes"));
                                    _vehicleNote.Is_submitted = reader.GetInt16(reader.GetOrdinal("is_submitted"));
                                    _vehicleNote.Is_pushed = reader.GetInt16(reader.GetOrdinal("is_pushed"));
                                    // is_submitted 1 with is_pushed 1 gives SUBMITTED, and
                                    // is_submitted 1 with is_pushed 0 gives
                                    // WAITING_TO_BE_SUBMITTED. is_submitted 0 gives SAVED whatever
                                    // is_pushed holds.
                                    if (_vehicleNote.Is_submitted == 1)
                                    {
                                        if (_vehicleNote.Is_pushed == 1)
                                        {
                                            _vehicleNote.Status = LocalizationManager.Instance.LocalizeString(Resources.SUBMITTED);
                                        } else
                                        {
                                            _vehicleNote.Status = LocalizationManager.Instance.LocalizeString(Resources.WAITING_TO_BE_SUBMITTED);
                                        }
                                    }
                                    else
                                    {
                                        _vehicleNote.Status = LocalizationManager.Instance.LocalizeString(Resources.SAVED);
                                    }
                                    _vehicleNote.Created = reader.GetDateTime(reader.GetOrdinal("created"));
                                    vehicleNoteList.Add(_vehicleNote);
                                }
                            }
                        }
                        cmdu.Dispose();
                    }
                    // The transaction only wrapped reads here, so the commit just ends it.
                    transaction.Commit();
                    transaction.Dispose();
                }
                catch (VehicleException vex)
                {
                    throw vex;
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
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }
            return vehicleNoteList;
        }

        /// <summary>
        /// Function to mark pushed
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool CustomerNotesMarkPushed(string password)
        {
            bool isUpdated = false;
            SQLiteTransaction transaction = null;
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    transaction = connection.BeginTransaction();

                    using (SQLiteCommand cmdu = new SQLiteCommand())
                    {
                        cmdu.Transaction = transaction;
                        cmdu.CommandText = "update vehicle_notes set is_pushed = 1 WHERE is_pushed = 0";

                        cmdu.ExecuteNonQuery();
                        cmdu.Dispose();

                        isUpdated = true;
                    }
                    transaction.Commit();
                    transaction.Dispose();
                }
                catch (VehicleException vex)
                {
                    throw vex;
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
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }

                    connection.Close();
                    connection.Dispose();
                }
            }
            return isUpdated;
        }

        /// <summary>
        /// Deletes one note by its row id, and an id with no row deletes nothing. Exceptions other
        /// than VehicleException are caught without logging, so the result is true in every case
        /// that returns and does not say whether a row was removed.
        /// </summary>
        public bool DeleteVehicleNote(int vehile_note_id, string password)
        {
            SQLiteTransaction transaction = null;
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    transaction = connection.BeginTransaction();

                    using (SQLiteCommand cmdu = new SQLiteCommand())
                    {
                        cmdu.Transaction = transaction;
                        cmdu.CommandText = "delete from vehicle_notes WHERE id = @id";

                        cmdu.Parameters.Add(new SQLiteParameter("@id", vehile_note_id));

                        cmdu.ExecuteNonQuery();

                        // Commit happens inside the command block, straight after the delete.
                        transaction.Commit();
                        transaction.Dispose();
                    }
                }
                catch (VehicleException vex)
                {
                    throw vex;
                }
                catch (Exception)
                {
                    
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
            }
            return true;
        }

        /// <summary>
        /// Function to delete custom design
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="password"></param>
        public void DeleteCustomDesign(string filename, string password)
        {
            SQLiteTransaction transaction = null;

            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    transaction = connection.BeginTransaction();

                    using (SQLiteCommand cmdu = new SQLiteCommand())
                    {
                        cmdu.Transaction = transaction;
                        cmdu.CommandText = "delete from vehicle_user_templates WHERE filename = @filename";

                        cmdu.Parameters.Add(new SQLiteParameter("@filename", filename));

                        cmdu.ExecuteNonQuery();

                        // Commit follows the delete directly, and the finally block then releases
                        // the transaction and the connection.
                        transaction.Commit();
                        transaction.Dispose();
                    }
                }
                catch (VehicleException vex)
                {
                    throw vex;
                }
                catch (Exception)
                {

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
            }
        }

    }
}
