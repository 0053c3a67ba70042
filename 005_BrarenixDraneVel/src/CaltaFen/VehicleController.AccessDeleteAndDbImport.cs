/*
 * Looks up a file's template checksum to find a usable vehicle, soft-deletes one vehicle or
 * empties all vehicle tables, and imports a downloaded vehicle database together with its load
 * logs. Each public method opens its own SQLite connection through
 * Connection.GetVehicleConnection. Writes run inside one transaction that is committed at the end
 * or rolled back on failure. Delete(int, string) owns the connection and transaction and hands the
 * transaction to Delete(int, SQLiteTransaction), which only issues the update. The import applies
 * pattern statuses, then libraries via AddLibrary, then file downloads, then log rows, and finally
 * records the setup date, all before one commit.
 */
using System;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Windows.Documents;

namespace Brarenix.DraneVel.CaltaFen
{
    partial class VehicleController
    {
        /// <summary>
        /// Returns -1 when the checksum matches nothing, 0 when it matches only through a user
        /// template or an unlocked-template row, and the vehicle id when it matches a live vehicle
        /// that has no user template. The three queries run in order, and each later one runs only
        /// while the result is still -1.
        /// </summary>
        public int HasAccess(string filename, string password)
        {
            // This checksum is the single value compared against template_hash in all three
            // queries.
            string patt_checksum = Connection.GetFileChecksum(filename);
            int vehicle_id = -1;
            // The caller's password opens the connection, so a wrong password makes Open throw,
            // and that failure is swallowed by the catch below.
            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    conn.Open();

                    // check to see its in the list of vehicles. vehicles with user templates are not valid
                    String strSQL1 = "SELECT vehicles.id, UserTemplates.id as user_template_id FROM vehicles " +
                    "LEFT JOIN vehicle_libraries AS Libraries ON (Libraries.id = vehicles.vehicle_library_id) " +
                    "LEFT JOIN vehicle_user_templates AS UserTemplates ON (UserTemplates.vehicle_id = vehicles.id) " +
                    " WHERE Libraries.is_available = 1 AND vehicles.is_deleted = 0 " +
                    " AND (vehicles.template_hash = @hash OR UserTemplates.template_hash = @hash2) ";
                    // The first query keeps only vehicles in available libraries that are not
                    // deleted, and matches either the vehicle's own hash or the hash of a user
                    // template joined to it.
                    using (SQLiteCommand com = new SQLiteCommand())
                    {
                        com.Connection = conn;
                        com.CommandText = strSQL1;
                        // The same checksum is bound twice, as @hash and @hash2, one for each side
                        // of the OR in the WHERE clause.
                        com.Parameters.Add(new SQLiteParameter("@hash", patt_checksum));
                        com.Parameters.Add(new SQLiteParameter("@hash2", patt_checksum));
                        using (SQLiteDataReader dr = com.ExecuteReader())
                        {
                            // Every row overwrites vehicle_id, so the last row read decides. For
                            // example, rows (5, null) then (5, 9) end as 0, while the reverse
                            // order ends as 5.
                            while (dr.Read())
                            {
                                // having an ID means its valid that vehicle
                                if (!dr.IsDBNull(dr.GetOrdinal("id")))
                                {
                                    // having a user_template_id means user has converted. return no access
                                    if (!dr.IsDBNull(dr.GetOrdinal("user_template_id")))
                                    {
                                        // A non-null user_template_id makes this row report 0
                                        // instead of the vehicle's id.
                                        vehicle_id = 0;
                                    }
                                    else
                                    {
                                        vehicle_id = dr.GetInt32(dr.GetOrdinal("id"));
                                    }
                                }
                            }
                        }
                        com.Dispose();
                    }

                    // The second query runs only when the first found no usable row. It looks for
                    // user templates with this hash that are stored with vehicle_id 0.
                    if (vehicle_id == -1)
                    {
                        string strSQL2 = "select vehicle_id FROM vehicle_user_templates WHERE template_hash = @hash and vehicle_id = 0";
                        using (SQLiteCommand com = new SQLiteCommand())
                        {
                            com.Connection = conn;
                            com.CommandText = strSQL2;
                            com.Parameters.Add(new SQLiteParameter("@hash", patt_checksum));
                            using (SQLiteDataReader dr = com.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    if (!dr.IsDBNull(dr.GetOrdinal("vehicle_id")))
                                    {
                                        // Any matching row sets the result to 0. The row's column
                                        // value is only tested for null, not returned.
                                        vehicle_id = 0;
                                    }
                                }
                            }
                            com.Dispose();
                        }
                    }

                    // The third query runs only if both earlier queries found nothing.
                    if (vehicle_id == -1)
                    {
                        // check to see if its the list of unlocked templates
                        using (SQLiteCommand com = new SQLiteCommand())
                        {
                            com.Connection = conn;
                            // The LEFT JOIN adds no filter because no library column appears in
                            // the WHERE clause. Any access row carrying this hash therefore
                            // counts, whatever the state of its library.
                            com.CommandText =
                                "SELECT vehicle_custom_tempate_access.id FROM vehicle_custom_tempate_access " +
                                "LEFT JOIN vehicle_libraries ON(vehicle_custom_tempate_access.vehicle_library_id = vehicle_libraries.id) " +
                                "WHERE vehicle_custom_tempate_access.template_hash = @hash";

                            com.Parameters.Add(new SQLiteParameter("@hash", patt_checksum));

                            using (SQLiteDataReader dr = com.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    if (!dr.IsDBNull(dr.GetOrdinal("id")))
                                    {
                                        vehicle_id = 0;
                                    }
                                }
                            }
                            com.Dispose();
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Errors are only printed, never rethrown. The method then returns whatever
                    // vehicle_id held when the failure happened, which is -1 if it happened before
                    // any match.
                    System.Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }
            return vehicle_id;
        }

        /// <summary>
        /// Wraps the single-vehicle delete in its own connection and transaction. It returns true
        /// after a commit and false after any failure that is not a VehicleException.
        /// VehicleException errors from the inner overload propagate to the caller.
        /// </summary>
        public bool Delete(int id, string password)
        {
            SQLiteTransaction transaction = null;
            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    conn.Open();
                    // The transaction is passed into the overload below, which sets no connection
                    // on its command and relies on this transaction instead.
                    transaction = conn.BeginTransaction();
                    Delete(id, transaction);
                    transaction.Commit();
                }
                catch (VehicleException ex)
                {
                    throw ex;
                }
                catch (Exception)
                {
                    // The rollback is attempted only while the connection is still open. A failure
                    // inside Open itself goes straight to returning false.
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        transaction.Rollback();
                    }
                    return false;
                }
                finally
                {
                    // The transaction is disposed whether it was committed or rolled back.
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                    conn.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Performs a soft delete by setting is_deleted to 1, which makes the first query in
        /// HasAccess skip the vehicle. It returns true even when no row has the id, because the
        /// affected-row count is ignored. For example, id 42 with no such row still yields true.
        /// </summary>
        public bool Delete(int id, SQLiteTransaction transaction)
        {
            VehicleMakeController c_m = new VehicleMakeController();
            VehicleModelController c_mo = new VehicleModelController();
            VehicleTrimController c_tr = new VehicleTrimController();
            VehicleTypeController c_ty = new VehicleTypeController();
            VehiclePreviewController c_p = new VehiclePreviewController();

            try
            {
                string strSQL = "update vehicles set is_deleted = 1 where id = @id";
                using (SQLiteCommand com = new SQLiteCommand())
                {
                    // No Connection is assigned to the command. It relies on the transaction
                    // supplied by the caller, so the caller must open the connection and begin the
                    // transaction first.
                    com.Transaction = transaction;
                    com.CommandText = strSQL;
                    com.Parameters.Add(new SQLiteParameter("@id", id));
                    com.ExecuteNonQuery();
                    com.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as VehicleException, which the password overload lets
                // through rather than turning it into false.
                throw new VehicleException("Error occured VehicleController.Delete function. " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Hard-deletes every row from the six vehicle tables in one transaction. Either all six
        /// are emptied or, after a rollback, none are. It returns false on an error that is not a
        /// VehicleException.
        /// </summary>
        public bool DeleteAll(string password)
        {
            SQLiteTransaction transaction = null;
            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    conn.Open();
                    // Trims, types, makes, models, user templates, and then vehicles are deleted
                    // in this order, all on the same transaction.
                    transaction = conn.BeginTransaction();

                    string strSQL = "delete from vehicle_trims";
                    using (SQLiteCommand com = new SQLiteCommand())
                    {
                        com.Transaction = transaction;
                        com.CommandText = strSQL;
                        com.ExecuteNonQuery();
                        com.Dispose();
                    }

                    strSQL = "delete from vehicle_types";
                    using (SQLiteCommand com = new SQLiteCommand())
                    {
                        com.Transaction = transaction;
                        com.CommandText = strSQL;
                        com.ExecuteNonQuery();
                        com.Dispose();
                    }

                    strSQL = "delete from vehicle_makes";
                    using (SQLiteCommand com = new SQLiteCommand())
                    {
                        com.Transaction = transaction;
                        com.CommandText = strSQL;
                        com.ExecuteNonQuery();
                        com.Dispose();
                    }

                    strSQL = "delete from vehicle_models";
                    using (SQLiteCommand com = new SQLiteCommand())
                    {
                        com.Transaction = transaction;
                        com.CommandText = strSQL;
                        com.ExecuteNonQuery();
                        com.Dispose();
                    }

                    strSQL = "delete from vehicle_user_templates";
                    using (SQLiteCommand com = new SQLiteCommand())
                    {
                        com.Transaction = transaction;
                        com.CommandText = strSQL;
                        com.ExecuteNonQuery();
                        com.Dispose();
                    }

                    strSQL = "delete from vehicles";
                    using (SQLiteCommand com = new SQLiteCommand())
                    {
                        com.Transaction = transaction;
                        com.CommandText = strSQL;
                        com.ExecuteNonQuery();
                        com.Dispose();
                    }

                    transaction.Commit();
                }
                catch (VehicleException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    // Non-vehicle errors are rolled back, logged to the console and reported as false.
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        transaction.Rollback();
                        // The message is printed only when the connection was open. A failure
                        // while opening returns false silently.
                        Console.WriteLine(ex.Message);
                    }
                    return false;
                }
                finally
                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                    conn.Close();
                }
                conn.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Applies the data in corpSearchResult to the local database and writes load logs. It
        /// returns only the log entries whose Is_valid is 0, so an empty list means nothing was
        /// flagged invalid. bw and we are passed on so the download step can report progress.
        /// </summary>
        public System.Collections.Generic.List<VehicleLoadLog> import_new_vehicle_db(
            CorpSearchResult corpSearchResult,
            string msn,
            string pin,
            string remote_url,
            int template_ignore_end_year,
            System.ComponentModel.BackgroundWorker bw,
            System.ComponentModel.DoWorkEventArgs we)
        {
            // This list is filled only at the end, from the combined load and download logs.
            System.Collections.Generic.List<VehicleLoadLog> error_logs = new System.Collections.Generic.List<VehicleLoadLog>();
            // This is the sum of Processed_count from every AddLibrary call. It is reported in the
            // summary log entry.
            int total_processes_count = 0;
            // The import uses the default password rather than one supplied by the caller.
            string password = Connection.GetDefaultPassword();

            VehicleLibraryController c_l = new VehicleLibraryController();
            VehiclePatternStatusController c_p = new VehiclePatternStatusController();
            VehicleDownloadController c_d = new VehicleDownloadController();
            VehicleLoadLogController c_v = new VehicleLoadLogController();

            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                System.Collections.Generic.List<VehicleDownload> downloads = new System.Collections.Generic.List<VehicleDownload>();
                System.Collections.Generic.List<VehicleLoadLog> load_logs = new System.Collections.Generic.List<VehicleLoadLog>();
                SQLiteTransaction transaction = null;
                try
                {
                    conn.Open();
                    string max_file_date = "";
                    var js = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // Raising MaxJsonLength to Int32.MaxValue keeps the serializer from rejecting
                    // large JSON payloads. The serializer is created once and shared by every
                    // AddLibrary call.
                    js.MaxJsonLength = System.Int32.MaxValue;
                    transaction = conn.BeginTransaction();

                    // BEGIN LOADING
                    max_file_date = "";

                    //Add Pattern status updates
                    for (int ps = 0; ps < corpSearchResult.PatternStatuses.Count; ps++)
                    {
                        // Pattern statuses are written before any library, in list order, on the
                        // same transaction.
                        c_p.AddUpdate(corpSearchResult.PatternStatuses[ps], transaction);
                    }

                    for (int s = 0; s < corpSearchResult.Libraries.Count; s++)
                    {
                        // in_batch is always true here and is passed to AddLibrary with the
                        // transaction.
                        System.Boolean in_batch = true;
                        // Passed to AddLibrary as its sort order; the same value is used for every
                        // library.
                        int sort_order = 99;

                        // Each library's timestamp is formatted as "yyyy-MM-dd HH:mm:ss" before it
                        // is passed in. The result carries pending downloads, load logs, a
                        // processed count, and a date.
                        VehicleAddResult result = AddLibrary(
                        corpSearchResult.Libraries[s].Id.ToString(),
                        corpSearchResult.Libraries[s].Name,
                        corpSearchResult.Libraries[s].Old_Ids,
                        sort_order,
                        corpSearchResult.Libraries[s].Last_Updated.ToString("yyyy-MM-dd HH:mm:ss"),
                        remote_url,
                        msn,
                        pin,
                        js,
                        in_batch,
                        template_ignore_end_year, transaction);

                        downloads.AddRange(result.Downloads);
                        load_logs.AddRange(result.Load_logs);
                        total_processes_count += result.Processed_count;

                        // Only the first non-empty result.Date is kept, and later dates are never
                        // compared. If the first library returns "", the second library's date is
                        // used.
                        if (max_file_date == "")
                        {
                            max_file_date = result.Date;
                        }
                    }

                    // The progress maximum is set to the number of queued downloads before any
                    // download starts.
                    Brarenix.DraneVel.CaltaFen.vehicles.DownloadProgressBar.UpdateMaxCount(bw, we, "Starting file download Total Required: " + downloads.Count, downloads.Count);

                    // The load count is read before this run writes any logs. Both AddLogs calls
                    // below pass total_load_count + 1, so every log from this run shares one
                    // number.
                    int total_load_count = c_v.GetCurrentLoadCount(transaction);

                    // Downloads receive max_file_date but not the transaction.
                    System.Collections.Generic.List<VehicleLoadLog> download_logs = c_d.process_downloads(downloads, max_file_date, bw, we);
                    // Only a leading entry whose message exactly equals "Processed 0 records." is
                    // removed. Any later or differently worded entry stays.
                    if (download_logs.Count > 0 && download_logs[0].Message == "Processed 0 records.")
                    {
                        download_logs.RemoveAt(0);
                    }

                    System.Collections.Generic.List<string> libNames = c_l.GetAllLibraryNames(transaction);
                    // Each name is inserted at index 0, so the names end up in reverse order ahead
                    // of the download logs. Names A then B give B, A, then the download entries.
                    // The list covers every library returned by GetAllLibraryNames, not only the
                    // ones imported in this run.
                    foreach (string libName in libNames)
                    {
                        VehicleLoadLog vll = new VehicleLoadLog();
                        vll.Vehicle_id = 0;
                        vll.Is_valid = 1;
                        vll.Message = "Added Library: " + libName;
                        vll.Vehicle = "";
                        download_logs.Insert(0, vll);
                    }

                    // Library load logs are stored only when there are any. download_logs is
                    // always stored, because it always gains the summary entry.
                    if (load_logs.Count > 0)
                    {
                        c_v.AddLogs(load_logs, total_load_count + 1, transaction);
                    }

                    VehicleLoadLog summary = new VehicleLoadLog();
                    summary.Vehicle_id = 0;
                    summary.Is_valid = 1;
                    // With 120 processed records the message reads "Processed 120 records", with
                    // no trailing period.
                    summary.Message = "Processed" + " " + total_processes_count + " " + "records";
                    summary.Is_summary = 1;
                    download_logs.Add(summary);

                    c_v.AddLogs(download_logs, total_load_count + 1, transaction);

                    // Load logs and download logs are merged so that a single pass can pick out
                    // the invalid entries.
                    load_logs.AddRange(download_logs);

                    for (int e = 0; e < load_logs.Count; e++)
                    {
                        if (load_logs[e].Is_valid == 0)
                        {
                            error_logs.Add(load_logs[e]);
                        }
                    }

                    //Store database setup date
                    string t_sql = "select value from params where name = 'database_setup_date'";
                    // found becomes true if at least one params row is named database_setup_date.
                    System.Boolean found = false;
                    // These params commands are built on conn without the transaction object.
                    // SQLite still runs them on the same connection, inside the transaction that
                    // is open.
                    using (SQLiteCommand cmd = new SQLiteCommand(t_sql, conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                found = true;
                            }
                        }
                        cmd.Dispose();
                    }

                    // The existing row is updated, or a new one is inserted. The stored value is
                    // max_file_date, which stays "" when no library returned a date.
                    if (found)
                    {
                        //update database_setup_date
                        using (SQLiteCommand cmd = new SQLiteCommand("update params set value = @date where name = 'database_setup_date'", conn))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@date", max_file_date));
                            cmd.ExecuteReader();
                            cmd.Dispose();
                        }
                    }
                    else
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand("insert into params (value, name) values (@date, 'database_setup_date')", conn))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@date", max_file_date));
                            cmd.ExecuteReader();
                            cmd.Dispose();
                        }
                    }

                    //Commit all the work so far.
                    transaction.Commit();
                    transaction.Dispose();
                }
                catch (VehicleException ex)
                {
                    throw ex;
                }
                catch (SQLiteException ex)
                {

                    // Locked and Busy errors get the same function-named message. Any other SQLite
                    // error becomes a "Database Error:" VehicleException. This branch does no
                    // explicit rollback, and the transaction is only disposed in finally.
                    if (((System.Runtime.InteropServices.ExternalException)ex).ErrorCode == (int)SQLiteErrorCode.Locked)
                    {
                        throw new VehicleException("Error occured Vehicle.import_new_vehicle_db function. " + ex.Message);
                    }
                    else if (((System.Runtime.InteropServices.ExternalException)ex).ErrorCode == (int)SQLiteErrorCode.Busy)
                    {
                        throw new VehicleException("Error occured Vehicle.import_new_vehicle_db function. " + ex.Message);
                    }
                    else
                    {
                        throw new VehicleException("Database Error: " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    // If the connection is not open, nothing is thrown here, and the method
                    // returns error_logs as built so far, which is empty at this point.
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        if (transaction != null)
                        {
                            transaction.Rollback();
                        }
                        throw new VehicleException("Error occured Vehicle.import_new_vehicle_db function. " + ex.Message);
                    }
                }
                finally
                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                    conn.Close();
                    // The garbage collection is forced and every SQLite connection pool is
                    // cleared, not just this connection's.
                    System.GC.Collect();
                    SQLiteConnection.ClearAllPools();
                }
                conn.Dispose();
            }
            // The caller receives only the invalid entries. The full logs are kept in the database
            // through AddLogs.
            return error_logs;
        }
    }
}
