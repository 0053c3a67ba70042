/*
 * Reads and writes the vehicle_load_logs table, where each load run is numbered by load_count and
 * holds detail rows (is_summary 0) and summary rows (is_summary 1). Writes come in layers: a
 * password overload opens a connection, a connection overload wraps the work in a transaction and
 * commits it, and a transaction overload issues the SQL, so callers can join an outer transaction
 * at any level. Housekeeping removes rows by age and trims detail rows by run count. The read
 * methods turn summary groups, or one run's detail rows, back into VehicleLoadLog objects. Most
 * failures are printed to the console and rethrown as VehicleException.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Collections.Generic;
using System.Data;

namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleLoadLogController
    {
        /// <summary>
        /// Inserts one log inside the caller's transaction. The run number comes from the
        /// load_count argument, not log.Load_count. created is set by SQLite's CURRENT_TIMESTAMP,
        /// which is UTC, so log.Created, Zip_file, Index and Total are not stored. Any failure is
        /// printed and replaced by a VehicleException, which the AddLogs overloads let propagate.
        /// </summary>
        public void Add(VehicleLoadLog log, int load_count, SQLiteTransaction transaction)
        {
            try
            {
                {
                    string text = "insert into vehicle_load_logs(vehicle_id, is_summary, vehicle, is_valid, message, load_count, created) values(@vehicle_id, @is_summary, @vehicle, @is_valid, @message, @load_count, CURRENT_TIMESTAMP)";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = text;
                        cmd.Parameters.Add(new SQLiteParameter("@vehicle_id", log.Vehicle_id));
                        cmd.Parameters.Add(new SQLiteParameter("@is_summary", log.Is_summary));
                        cmd.Parameters.Add(new SQLiteParameter("@vehicle", log.Vehicle));
                        cmd.Parameters.Add(new SQLiteParameter("@is_valid", log.Is_valid));
                        cmd.Parameters.Add(new SQLiteParameter("@message", log.Message));
                        cmd.Parameters.Add(new SQLiteParameter("@load_count", load_count));
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to add vehicle load log. Error occured add function.");
            }

        }


        /// <summary>
        /// Rewrites the summary flag, validity and message of the rows matching both the log's
        /// vehicle and the given run. Other columns keep their stored values, and a pair with no
        /// matching row changes nothing and raises no error.
        /// </summary>
        public void Update(VehicleLoadLog log, int load_count, SQLiteTransaction transaction)
        {
            //not updating if no vehicle_id
            if (log.Vehicle_id == 0)
            {
                return;
            }
            try
            {

                string text = "update vehicle_load_logs set is_summary = @is_summary, is_valid = @is_valid, message = @message " +
                    " WHERE vehicle_id = @vehicle_id AND load_count = @load_count";
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = text;
                    cmd.Parameters.Add(new SQLiteParameter("@is_summary", log.Is_summary));
                    cmd.Parameters.Add(new SQLiteParameter("@is_valid", log.Is_valid));
                    cmd.Parameters.Add(new SQLiteParameter("@message", log.Message));
                    cmd.Parameters.Add(new SQLiteParameter("@vehicle_id", log.Vehicle_id));
                    cmd.Parameters.Add(new SQLiteParameter("@load_count", load_count));
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to add vehicle load log. Error occured add function.");
            }
        }

        /// <summary>
        /// Removes every log row of a vehicle across all runs, summary and detail alike. The
        /// driver's error text is appended to the VehicleException message, and true is returned
        /// only when no exception occurred.
        /// </summary>
        public bool Delete(int vehicle_id, SQLiteTransaction transaction)
        {
            try
            {
                string text = "delete from vehicle_load_logs where vehicle_id = @vid";
                SQLiteCommand cmd = new SQLiteCommand();

                cmd.Transaction = transaction;
                cmd.CommandText = text;

                cmd.Parameters.Add(new SQLiteParameter("@vid", vehicle_id));
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new VehicleException("Unable to delete vehicle load log. Error occured Delete function. " + e.Message);
            }

            return true;
        }


        /// <summary>
        /// The row delete runs in the caller's transaction. A failure in either the delete or the
        /// file loop is printed and rethrown as VehicleException, so a file error after a
        /// successful delete still fails the call.
        /// </summary>
        public void DeleteOldRecords(SQLiteTransaction transaction)
        {
            try
            {
                //Delete records older than 60 days
                string text = "delete from vehicle_load_logs where created <= date('now','-60 day')";
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = text;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }

                //Delete zip files
                string[] files = Directory.GetFiles(Connection.GetFileLocation(), "*.zip", SearchOption.AllDirectories);
                // GetFiles with AllDirectories returns .zip files from every subfolder, and each
                // one is deleted regardless of its age. File deletions are outside the
                // transaction, so a later rollback restores rows but not files.
                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to delete old vehicle load logs. Error occured DeleteOldRecords function.");
            }
        }

        /// <summary>
        /// Entry point for callers that have no connection: it opens one from the password and
        /// hands it to the connection overload. A VehicleException is rethrown, but any other
        /// exception ends the call normally with no rethrow.
        /// </summary>
        public void AddLogs(List<VehicleLoadLog> logs, int load_count, string password)
        {
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    AddLogs(logs, load_count, connection);
                    return;
                }
                catch (VehicleException ex)
                {
                    throw ex;
                }
                catch (Exception)
                {
                    return;

                }
                finally
                {
                    connection.Close();
                }
            }
        }


        /// <summary>
        /// Commits only after every log in the batch has been added. Errors from Add already arrive
        /// as VehicleException and are rethrown. The generic branch covers failures such as
        /// opening, beginning or committing. The finally block closes the connection even when the
        /// caller supplied it already open.
        /// </summary>
        public void AddLogs(List<VehicleLoadLog> logs, int load_count, SQLiteConnection connection)
        {
            SQLiteTransaction transaction = null;
            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                transaction = connection.BeginTransaction();
                AddLogs(logs, load_count, transaction);
                transaction.Commit();
                return;
            }
            catch (VehicleException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                // Rollback is attempted only when a transaction was actually begun on a still-open
                // connection. A failure in Open or BeginTransaction leaves transaction null.
                if (connection.State == System.Data.ConnectionState.Open && transaction != null)
                {
                    transaction.Rollback();
                    Console.WriteLine(e.Message);
                }
                return;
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
        /// Inserts the logs in list order, all with the same run number. The first failing Add
        /// stops the loop and leaves earlier inserts to the surrounding transaction. An empty list
        /// inserts nothing.
        /// </summary>
        public void AddLogs(List<VehicleLoadLog> logs, int load_count, SQLiteTransaction transaction)
        {
            foreach (VehicleLoadLog log in logs)
            {
                Add(log, load_count, transaction);
            }

        }

        /// <summary>
        /// Applies Update to each log for one run. Logs with Vehicle_id 0 are skipped inside Update
        /// itself.
        /// </summary>
        public void UpdateLogs(List<VehicleLoadLog> logs, int load_count, SQLiteTransaction transaction)
        {
            foreach (VehicleLoadLog log in logs)
            {
                Update(log, load_count, transaction);
            }

        }

        /// <summary>
        /// Returns the highest run number stored, for example 4 when runs 3 and 4 exist. On an
        /// empty table max() yields NULL, the IsDBNull check skips it, and the result stays 0.
        /// </summary>
        public int GetCurrentLoadCount(SQLiteTransaction transaction)
        {
            int load_count = 0;
            try
            {
                String text = "select max(load_count) as num from vehicle_load_logs";
                using (SQLiteCommand comm = new SQLiteCommand())
                {
                    comm.Transaction = transaction;
                    comm.CommandText = text;
                    SQLiteDataReader result = comm.ExecuteReader();
                    while (result.Read())
                    {
                        if (!(result.IsDBNull(result.GetOrdinal("num"))))
                        {
                            load_count = result.GetInt32(result.GetOrdinal("num"));
                        }
                    }
                    comm.Dispose();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to get load count. Error occured GetCurrentLoadCount function.");
            }
            return load_count;

        }

        /// <summary>
        /// Deletes every row of one run, summary and detail, on its own connection and outside any
        /// transaction, so the delete takes effect as soon as it executes. Errors are printed and
        /// become a VehicleException.
        /// </summary>
        public void DeleteLoadCountRecords(int load_count, string password)
        {
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    string text = "delete from vehicle_load_logs WHERE load_count = @load_count";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = connection;
                        cmd.CommandText = text;
                        cmd.Parameters.Add(new SQLiteParameter("@load_count", load_count));
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                    }
                    return;
                }

                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    throw new VehicleException("Unable to rollback. Error occured DeleteLoadCountRecords function.");
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Removes the detail rows of at most one run per call: the lowest run number, and only
        /// when more than five runs still have detail rows. For example, with detail rows for runs
        /// 2 to 8 the count is 7, min returns 2, and run 2's detail rows go, leaving six runs until
        /// the next call.
        /// </summary>
        public void Cleanup(SQLiteTransaction transaction)
        {
            int total = 0;
            try
            {
                // Only detail rows are counted here, since summary rows are kept by the delete
                // below; a run whose detail rows are gone no longer counts toward the five.
                string text = "select count(distinct(load_count)) as num from vehicle_load_logs where is_summary = 0";
                SQLiteCommand comm = new SQLiteCommand();
                comm.Transaction = transaction;
                comm.CommandText = text;
                SQLiteDataReader result = comm.ExecuteReader();


                while (result.Read())
                {
                    if (!(result.IsDBNull(result.GetOrdinal("num"))))
                    {
                        total = result.GetInt32(result.GetOrdinal("num"));
                    }
                }

                //delete history after 5 records
                //delete oldest record by load count

                if (total > 5)
                {

                    // The 0 default is only kept if min() returns NULL. That cannot occur in this
                    // branch, because a count above 5 means detail rows exist in the same
                    // transaction.
                    int min_load_count = 0;
                    text = "select min(load_count) as num from vehicle_load_logs where is_summary = 0";
                    comm = new SQLiteCommand();
                    comm.Transaction = transaction;
                    comm.CommandText = text;
                    result = comm.ExecuteReader();


                    while (result.Read())
                    {
                        if (!(result.IsDBNull(result.GetOrdinal("num"))))
                        {
                            min_load_count = result.GetInt32(result.GetOrdinal("num"));
                        }
                    }


                    // The is_summary = 0 filter keeps that run's summary rows, so GetSummary can
                    // still list the run after its details are gone.
                    string sql_text = "delete from vehicle_load_logs where load_count = @load_count and is_summary = 0";
                    SQLiteCommand cmd = new SQLiteCommand();

                    cmd.Transaction = transaction;
                    cmd.CommandText = sql_text;
                    cmd.Parameters.Add(new SQLiteParameter("@load_count", min_load_count));
                    cmd.ExecuteNonQuery();


                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to get load count. Error occured GetCurrentLoadCount function.");
            }

        }

        /// <summary>
        /// Builds one entry per distinct load_count and message pair among summary rows, newest run
        /// first. Total is the number of summary rows in that pair, and Index is a 1-based
        /// position. The msn argument goes to GetVehicleConnection where other methods pass the
        /// password.
        /// </summary>
        public List<VehicleLoadLog> GetSummary(string msn)
        {
            List<VehicleLoadLog> result = new List<VehicleLoadLog>();
            using (SQLiteConnection connection = Connection.GetVehicleConnection(msn))
            {
                connection.Open();

                // created was stored in UTC, so it is shifted to local time and printed with
                // two-digit month and day. When a group has several rows, SQLite takes created
                // from one of them, since that column is neither grouped nor aggregated.
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT load_count, message, strftime( '%m/%d/%Y %H:%M:%S', datetime(created,  'localtime')) a_date, count(load_count) as total " +
                  " FROM vehicle_load_logs WHERE is_summary = 1 GROUP BY load_count, message ORDER BY load_count desc", connection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        int index = 0;
                        while (reader.Read())
                        {
                            if (!(reader.IsDBNull(reader.GetOrdinal("load_count"))))
                            {

                                index++;
                                string a_date = reader.GetString(reader.GetOrdinal("a_date"));
                                DateTime created = new DateTime();

                            if (a_date != "" && a_date != null)
                                {
                                    // The single M and d in the pattern also accept the two-digit
                                    // values strftime produces. InvariantCulture keeps the slash
                                    // separator independent of the machine's locale. An empty date
                                    // leaves created at DateTime.MinValue.
                                    created = DateTime.ParseExact(a_date, "M/d/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                                }

                                string message = reader.GetString(reader.GetOrdinal("message"));
                                int load_count = reader.GetInt32(reader.GetOrdinal("load_count"));
                                int total = reader.GetInt32(reader.GetOrdinal("total"));
                                result.Add(new VehicleLoadLog(index, message, load_count, total, created));
                            }

                        }
                    }
                    cmd.Dispose();
                }
                connection.Close();
                connection.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Lists one run's detail rows with invalid ones first, since is_valid 0 sorts before 1,
        /// then by message. Rows with a NULL message are skipped and do not advance Index. Valid is
        /// set to Invalid or Valid rather than the constructors' YES or NO. Vehicle keeps the
        /// default single space when its column is NULL.
        /// </summary>
        public List<VehicleLoadLog> GetByLoadCount(int load_count, string msn)
        {
            List<VehicleLoadLog> logs = new List<VehicleLoadLog>();
            using (SQLiteConnection connection = Connection.GetVehicleConnection(msn))
            {
                connection.Open();

                String text = "select * from vehicle_load_logs " +
                "WHERE load_count = @load_count AND is_summary = 0 " +
                "ORDER BY is_valid, message";
                try
                {
                    using (SQLiteCommand comm = new SQLiteCommand(text, connection))
                    {
                        comm.Parameters.Add(new SQLiteParameter("@load_count", load_count));
                        using (SQLiteDataReader result = comm.ExecuteReader())
                        {
                            int counter = 0;
                            while (result.Read())
                            {
                                if (!(result.IsDBNull(result.GetOrdinal("message"))))
                                {
                                    counter++;

                                    VehicleLoadLog log = new VehicleLoadLog();
                                    log.Index = counter;
                                    log.Message = result.GetString(result.GetOrdinal("message"));
                                    if (!(result.IsDBNull(result.GetOrdinal("vehicle"))))
                                    {
                                        log.Vehicle = result.GetString(result.GetOrdinal("vehicle"));
                                    }
                                    log.Is_valid = result.GetInt32(result.GetOrdinal("is_valid"));
                                    if (log.Is_valid == 0)
                                    {
                                        log.Valid = "Invalid";
                                    }
                                    else
                                    {
                                        log.Valid = "Valid";
                                    }
                                    logs.Add(log);
                                }

                            }
                        }
                        comm.Dispose();
                    }
                }
                catch (Exception e)
                {
                    // A read error is only printed, so the caller receives whatever logs were
                    // collected before the failure, possibly an empty list.
                    Console.WriteLine(e.Message);
                }
                connection.Close();
                connection.Dispose();
            }
            return logs;
        }


    }
}
