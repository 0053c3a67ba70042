/*
 * Imports vehicle libraries from a remote server into the local SQLite vehicle database, all
 * inside one transaction. import_vehicles_Part1 reads the database setup date, posts the machine
 * serial and pin to the library export endpoint, refreshes pattern statuses, and passes each
 * listed library to AddLibrary together with the open transaction and the serializer. AddLibrary
 * posts to the vehicle export endpoint, stores each returned vehicle with its related records and
 * collects load logs and queued downloads. The caller then asks the server for deleted vehicles,
 * removes the ones held locally, logs library additions and removals plus a summary, and commits;
 * any failure rolls the whole import back.
 */
using ClrInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using System.IO.Ports;
using System.Web;
using System.Runtime.Serialization.Json;
using System.Windows.Controls;
using System.Windows.Media;
using Brarenix.DraneVel.CaltaFen;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;

namespace Brarenix.DraneVel.CaltaFen
{
    internal partial class VehicleController
    {

        /// <summary>
        /// Returns a VehicleAddResult whose Success is set only after the commit; the downloads it
        /// carries are queued but not fetched here.
        /// </summary>
        public VehicleAddResult import_vehicles_Part1(string msn, string pin, string remote_url, bool is_trial)
        {
            // A trial opens the local database with Connection.GetDefaultPassword(), while both
            // server requests still send the caller's pin.
            string trial_pass = pin;
            if (is_trial == true)
            {
                trial_pass = Connection.GetDefaultPassword();
            }

            int processed_count = 0;
            VehicleLibraryController vehicle_library_controller = new VehicleLibraryController();
            VehicleDownloadController vehicle_download_controller = new VehicleDownloadController();
            VehicleLoadLogController vehicle_load_log_controller = new VehicleLoadLogController();

            VehicleAddResult result = new VehicleAddResult();


            // Collects the deletion, library-change and summary entries, which are written apart
            // from the per-vehicle logs gathered in load_logs.
            List<VehicleLoadLog> createLog = new List<VehicleLoadLog>();

            // The transaction is started only after the first server reply has been checked, so it
            // stays null on early failures; each catch tests for null before rolling back.
            using (SQLiteConnection conn = Connection.GetVehicleConnection(trial_pass))
            {
                SQLiteTransaction transaction = null;
                
                List<VehicleDownload> downloads = new List<VehicleDownload>();
                List<VehicleLoadLog> load_logs = new List<VehicleLoadLog>();

                try
                {
                    conn.Open();
                    // setup_date is the fallback "since" value for the deleted-vehicles request
                    // when no library has an oldest date.
                    string setup_date = "";
                    string param_date = "";
                    string command_text = "select value from params where name = 'database_setup_date'";
                    using (SQLiteCommand cmd = new SQLiteCommand(command_text, conn))
                    {
                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                if (!dr.IsDBNull(dr.GetOrdinal("value")))
                                {
                                    setup_date = dr.GetString(dr.GetOrdinal("value"));
                                    // Colons become underscores, so a stored value with "12:30" in
                                    // it is sent as "12_30"; if no row exists or its value is
                                    // NULL, setup_date stays empty.
                                    setup_date = setup_date.Replace(":", "_");
                                }
                            }
                        }
                    }

                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(remote_url + "/export_for_signlab_libraries/");
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Method = "POST";

                    // The request body is a JSON-serialized list of key/value pairs rather than a
                    // plain object; the deleted-vehicles request and AddLibrary build theirs the
                    // same way.
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {

                        List<KeyValuePair<string, string>> post_data = new List<KeyValuePair<string, string>>();
                        post_data.Add(new KeyValuePair<string, string>("machine_sn", msn));
                        post_data.Add(new KeyValuePair<string, string>("pin", pin));
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        string json = serializer.Serialize(post_data);
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        string result_data = streamReader.ReadToEnd();

                        JavaScriptSerializer ser = new JavaScriptSerializer();
                        // The limit is raised to int.MaxValue because the whole library list, and
                        // later the deleted-vehicle list through the same serializer, is read as
                        // one string.
                        ser.MaxJsonLength = int.MaxValue;
                        dynamic res = ser.DeserializeObject(result_data);
                     

                        // Any non-empty message from the server aborts before the transaction
                        // exists; the error is rethrown as-is by the VehicleException catch.
                        if (res["message"] != "")
                        {
                            throw new VehicleException("Error occured importing vehicles: " + res["message"], false);
                        }

                        transaction = conn.BeginTransaction();

                        // Read inside the transaction and before any library is rewritten, so it
                        // reflects the libraries as they stood before this import.
                        var oldest_date = vehicle_library_controller.GetOldestDate(transaction);
                        
                        param_date = res["date"];
                        result.Date = param_date;
                        // A reply without utc_date throws when indexed, so UTC_Date falls back to
                        // the local date value.
                        try
                        {
                            result.UTC_Date = res["utc_date"];
                        } catch(Exception)
                        {
                            result.UTC_Date = res["date"];
                        }
                       

                        // CHECK FOR NEW OR DELETES LIBRARIES

                        List<string> old_library_names = vehicle_library_controller.GetAllLibraryNames(transaction);
                        // Every library is deactivated before the listed ones are written back
                        // through AddLibrary.
                        vehicle_library_controller.Deactivate_all(transaction);

                        // A missing or unreadable enable_pattern_status only logs to the console;
                        // HasPatternStatus keeps its default.
                        try
                        {
                            if (Convert.ToString(res["enable_pattern_status"]) == "1")
                            {
                                result.HasPatternStatus = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                        // Any failure while reading pattern statuses ends the loop silently;
                        // statuses already passed to AddUpdate stay in the transaction and the
                        // import continues.
                        try
                        {
                            // UPDATE PATTERN STATUS
                            
                            VehiclePatternStatusController pattern_status_controller = new VehiclePatternStatusController();
                            int inner_count = 0;

                            while (inner_count < res["pattern_statuses"].Length)
                            {
                                VehiclePatternStatus vehiclePatternStatus = new VehiclePatternStatus();
                                vehiclePatternStatus.Id = Convert.ToInt32(res["pattern_statuses"][inner_count]["VehiclePatternStatus"]["id"]);
                                vehiclePatternStatus.Name = res["pattern_statuses"][inner_count]["VehiclePatternStatus"]["name"];
                                vehiclePatternStatus.Color = res["pattern_statuses"][inner_count]["VehiclePatternStatus"]["rgb"];
                                vehiclePatternStatus.TextColor = res["pattern_statuses"][inner_count]["VehiclePatternStatus"]["textrgb"];
                                pattern_status_controller.AddUpdate(vehiclePatternStatus, transaction);
                                inner_count++;

                            }


                        }
                        catch (Exception)
                        {

                        }
                        

                        int library_index = 0;
                        while (library_index < res["libraries"].Length)
                        {
                            var name = res["libraries"][library_index]["name"];
                             
                            // Entries with a null or empty name are skipped without being stored
                            // or logged.
                            if (name != null && name != "")
                            {

                                string library_name = res["libraries"][library_index]["name"];
                                string library_id = res["libraries"][library_index]["id"];
                                string old_id = "";
                                // If old_ids is absent the indexer throws and old_id stays empty.
                                try
                                {
                                    if(res["libraries"][library_index]["old_ids"] != null)
                                    {
                                        old_id = res["libraries"][library_index]["old_ids"];
                                    }
                                } catch(Exception)
                                {

                                }
                                // 99 is used when the server sends a null sort_order.
                                int sort_order = 99;
                                if (res["libraries"][library_index]["sort_order"] != null)
                                {
                                    sort_order = Convert.ToInt32(res["libraries"][library_index]["sort_order"]);
                                }

                                // false makes AddLibrary request only vehicles changed since the
                                // library's stored date, or all of them for a library not yet
                                // stored.
                                bool in_batch = false;

                                // Each call shares this transaction and serializer; a
                                // VehicleException thrown inside it, such as a server message,
                                // rolls back everything done so far.
                                VehicleAddResult add_library_result = this.AddLibrary(library_id, library_name, old_id, sort_order, param_date, remote_url, msn, pin, ser, in_batch, 0, transaction);
                                downloads.AddRange(add_library_result.Downloads);
                                load_logs.AddRange(add_library_result.Load_logs);
                                // processed_count accumulates every record counted in this run.
                                // It is later reported in the summary log.
                                processed_count += add_library_result.Processed_count;
                                // AddLibrary always adds the stored library first, so index 0 is
                                // the library just written.
                                if (add_library_result.Libraries.Count > 0)
                                {
                                    result.Libraries.Add(add_library_result.Libraries[0]);
                                }

                            }
                            library_index++;
                        }
                 

                        // Both log writes below use current_load_count + 1, so every entry from
                        // this run, per-vehicle and summary alike, shares one load number.
                        int current_load_count = vehicle_load_log_controller.GetCurrentLoadCount(transaction);
                        result.Load_count = current_load_count + 1;
                        result.Processed_count = current_load_count;
                        result.Downloads = downloads;
                        if (load_logs.Count > 0)
                        {
                            vehicle_load_log_controller.AddLogs(load_logs, current_load_count + 1, transaction);
                        }

                        // Deletions are requested since the oldest library date, or since the
                        // setup date when that is empty, so no deletion made after the earliest
                        // stored library was written is missed.
                        string get_deleted_date = setup_date;
                        if (oldest_date != "")
                        {
                            get_deleted_date = oldest_date;
                        }
                        HttpWebRequest httpWebRequest2 = (HttpWebRequest)WebRequest.Create(remote_url + "/export_deleted_vehicles/");
                        httpWebRequest2.ContentType = "application/json";
                        httpWebRequest2.Method = "POST";

                        using (var streamWriter = new StreamWriter(httpWebRequest2.GetRequestStream()))
                        {

                            List<KeyValuePair<string, string>> post_data = new List<KeyValuePair<string, string>>();
                            post_data.Add(new KeyValuePair<string, string>("machine_sn", msn));
                            post_data.Add(new KeyValuePair<string, string>("pin", pin));
                            post_data.Add(new KeyValuePair<string, string>("date", get_deleted_date));
                            JavaScriptSerializer serializer2 = new JavaScriptSerializer();
                            string json = serializer2.Serialize(post_data);
                            streamWriter.Write(json);
                            streamWriter.Flush();
                            streamWriter.Close();
                        }

                        HttpWebResponse httpResponse2 = (HttpWebResponse)httpWebRequest2.GetResponse();
                        using (var streamReader2 = new StreamReader(httpResponse2.GetResponseStream()))
                        {
                            string result_data2 = streamReader2.ReadToEnd();
                            dynamic res2 = ser.DeserializeObject(result_data2);

                            int count = res2["Vehicles"].Length;
                            for (int i = 0; i < count; i++)
                            {
                                string library_name = res2["Vehicles"][i]["VehicleLibrary"]["name"];
                                string vehicle_part_number = res2["Vehicles"][i]["Vehicle"]["part_number"];

                                // -1 means no local vehicle matches this library name and part
                                // number, so nothing needs removing and nothing is logged.
                                int deleted_id = GetIdByData(library_name, vehicle_part_number, transaction);
                                if (deleted_id != -1)
                                {
                                    // Builds the same library-make-model[-trim] label AddLibrary
                                    // uses, taking only the first make, model and trim; an empty
                                    // make or model array would throw here.
                                    string deleted_make = res2["Vehicles"][i]["VehicleMake"][0]["name"];
                                    string deleted_model = res2["Vehicles"][i]["VehicleModel"][0]["name"];
                                    string deleted_name = library_name + "-" + deleted_make + "-" + deleted_model;

                                    if (res2["Vehicles"][i]["VehicleTrim"].Length > 0)
                                    {
                                        string deleted_trim = res2["Vehicles"][i]["VehicleTrim"][0]["name"];
                                        if (deleted_trim != null)
                                        {
                                            deleted_name = deleted_name + "-" + deleted_trim;
                                        }
                                    }

                                    VehicleLoadLog load_log_temp = new VehicleLoadLog();
                                    {
                                        load_log_temp.Vehicle_id = 0;
                                        load_log_temp.Is_valid = 1;
                                        load_log_temp.Message = "Removed a deleted record: " + deleted_name;
                                    }

                                    // Only a deletion that Delete reports as successful is logged
                                    // and counted.
                                    if (Delete(deleted_id, transaction) == true)
                                    {
                                        createLog.Add(load_log_temp);
                                        processed_count++;
                                    }

                                }
                            }
                        }


                        // CHECK IF NEW AND DELETED LIBRARIES
                        List<string> new_library_names = vehicle_library_controller.GetAllLibraryNames(transaction);
                        // The name lists from before and after this import are compared: names
                        // only in the later list are logged as added, names only in the earlier
                        // list as removed.
                        List<string> real_deleted_libs = old_library_names.Except(new_library_names).ToList();
                        foreach (string added_library_name in new_library_names.Except(old_library_names).ToList())
                        {
                            //add log
                            VehicleLoadLog load_log_temp = new VehicleLoadLog();
                            {
                                load_log_temp.Vehicle_id = 0;
                                load_log_temp.Is_valid = 1;
                                load_log_temp.Message = "Added Library: " + added_library_name;
                                load_log_temp.Vehicle = "";
                            }
                            // Inserting at index 0 puts library entries ahead of the deletion
                            // entries; because the removed-library loop inserts afterwards,
                            // removed entries end up before added ones, each group in reverse
                            // order.
                            createLog.Insert(0, load_log_temp);


                            processed_count++;

                        }
                        //DELETED LIBS
                        foreach (string removed_library_name in real_deleted_libs)
                        {
                            //add log
                            VehicleLoadLog load_log_temp = new VehicleLoadLog();
                            {
                                load_log_temp.Vehicle_id = 0;
                                load_log_temp.Is_valid = 1;
                                load_log_temp.Message = "Removed Library: " + removed_library_name;
                                load_log_temp.Vehicle = "";
                            }
                            createLog.Insert(0, load_log_temp);


                            processed_count++;

                        }

                        //summary log
                        VehicleLoadLog load_log_temp2 = new VehicleLoadLog();
                        {
                            load_log_temp2.Vehicle_id = 0;
                            load_log_temp2.Is_valid = 1;
                            load_log_temp2.Message = "Processed " + processed_count + " records.";
                            load_log_temp2.Is_summary = 1;
                        }
                        createLog.Add(load_log_temp2);

                        // The per-vehicle logs were already written above; this second write adds
                        // deletions, library changes and the summary under the same load number.
                        vehicle_load_log_controller.AddLogs(createLog, current_load_count + 1, transaction);
                        result.Load_logs.AddRange(createLog);

                        // Runs before the commit, so the pruning is rolled back together with
                        // everything else if the commit is not reached.
                        vehicle_load_log_controller.DeleteOldRecords(transaction);

                        transaction.Commit();
                        result.Success = true;
                    }
                }
                catch (VehicleException vf)
                {
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }

                    // Rolled back, then rethrown so the caller sees the server's message or the
                    // AddLibrary error.
                    throw vf;
                }
                catch (SQLiteException x)
                {
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }

                    switch (x.ErrorCode)
                    {
                        // Busy and Locked return the result with Success still false instead of
                        // throwing; the finally block still runs first.
                        case (int)SQLiteErrorCode.Busy:
                            return result; // dev purposes override
                        case (int)SQLiteErrorCode.Locked:
                            return result; // dev purposes override
                        default:
                            // Every other SQLite error is wrapped, with the SQLite message kept in
                            // the text.
                            throw new VehicleException("Database Error: " + x.Message);
                    }
                }
                catch (Exception err)
                {
                    // If the connection never opened, the error is not rethrown and the method
                    // falls through to return a result with Success false.
                    if (conn.State == ConnectionState.Open)
                    {
                        if (transaction != null)
                        {
                            transaction.Rollback();
                        }

                        throw new VehicleException("Error occured Vehicle.import_vehicles_Part1 function. " + err.Message);
                    }
                }
                finally
                {
                    // Runs on every path, including the early returns above: it disposes the
                    // transaction, closes the connection and clears all SQLite connection pools.
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                    conn.Close();
                    conn.Dispose();
                    GC.Collect();
                    SQLiteConnection.ClearAllPools();
                }


            }

            return result;


        }

        /// <summary>
        /// Fetches one library's vehicles from the server and stores them, with their make, model,
        /// trims, types, previews and pattern status, inside the caller's transaction. The library
        /// keeps its stored date (import_vehicles_Part2 saves it with date once the files are in),
        /// so only vehicles changed since then are asked for; in_batch asks for all of them. A
        /// design whose checksum is new, or whose file is missing, is queued for download.
        /// Vehicles ending before template_ignore_end_year (0 keeps all) are left out.
        /// </summary>
        public VehicleAddResult AddLibrary(string library_id, string library_name, string old_ids, int sort_order, string date,
            string remote_url, string msn, string pin, JavaScriptSerializer js, bool in_batch, int template_ignore_end_year, SQLiteTransaction transaction)
        {
            // result.Date carries the caller's date through unchanged; this method fills
            // Libraries, Downloads, Load_logs and Processed_count.
            VehicleAddResult result = new VehicleAddResult();
            result.Date = date;
            VehicleLibraryController vehicle_library_controller = new VehicleLibraryController();

            VehicleLibrary stored_library = vehicle_library_controller.GetByName(library_name, transaction);
            string since_date = "";
            // An Id above 0 means the library was stored before; its Last_Updated, formatted as
            // "yyyy-MM-dd HH:mm:ss", becomes the "since" filter, and an empty string asks for
            // every vehicle.
            if (!in_batch && stored_library.Id > 0)
            {
                since_date = stored_library.Last_Updated.ToString("yyyy-MM-dd HH:mm:ss");
            }

            // A null old_ids becomes an empty string; the new library starts with Id 0 and the
            // date parsed by string_to_datetime.
            VehicleLibrary library = new VehicleLibrary(0, library_name, old_ids ?? "", string_to_datetime(date));
            library.Sort_Order = sort_order;
            // The returned library supplies the Id that every vehicle below is linked to.
            library = vehicle_library_controller.AddUpdate(library, true, transaction);
            result.Libraries.Add(library);

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(remote_url + "/export_for_signlab_vehicles/");
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";

            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                List<KeyValuePair<string, string>> post_data = new List<KeyValuePair<string, string>>();
                post_data.Add(new KeyValuePair<string, string>("machine_sn", msn));
                post_data.Add(new KeyValuePair<string, string>("pin", pin));
                post_data.Add(new KeyValuePair<string, string>("library_id", library_id));
                post_data.Add(new KeyValuePair<string, string>("date", since_date));
                streamWriter.Write(js.Serialize(post_data));
                streamWriter.Flush();
                streamWriter.Close();
            }

            dynamic res;
            HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
            {
                res = js.DeserializeObject(streamReader.ReadToEnd());
            }

            // Thrown inside the caller's transaction; the library row written above is undone only
            // when the caller rolls back.
            if (res["message"] != "")
            {
                throw new VehicleException("Error occured importing vehicles: " + res["message"], false);
            }

            for (int i = 0; i < res["Vehicles"].Length; i++)
            {
                dynamic item = res["Vehicles"][i];
                dynamic v = item["Vehicle"];

                // A null end year becomes empty text, which fails TryParse, so such a vehicle is
                // never filtered out.
                string end_year = v["end"] ?? "";
                int end_year_int;
                // With template_ignore_end_year at 2010, an end of "2008" is skipped and "2012" is
                // kept; 0 or less turns the filter off.
                if (template_ignore_end_year > 0 && Int32.TryParse(end_year, out end_year_int) && end_year_int < template_ignore_end_year)
                {
                    continue;
                }

                // The server sends its dates as Unix time.
                Vehicle vehicle = new Vehicle(0, Convert.ToInt32(v["unlocked"]), library.Id, v["start"], end_year,
                    v["design_filename"], v["design_file_path"], Convert.ToInt32(v["published"]) == 1, v["template_hash"],
                    Convert.ToInt32(v["designer_id"]), v["part_number"], v["software_notes"], v["administrator_notes"],
                    unix_to_datetime(v["mod_date"]), unix_to_datetime(v["preview_modified"]), unix_to_datetime(v["last_publish_date"]),
                    unix_to_datetime(v["created"]), unix_to_datetime(v["modified"]));
                vehicle.Library = library;
                // Only the status Id is set here; the status rows themselves come from the
                // caller's pattern status step.
                vehicle.PatternStatus.Id = Convert.ToInt32(v["status_id"]);
                // Only the first make and model are used, so an empty array throws and ends the
                // whole import.
                vehicle.Make = new VehicleMake(0, item["VehicleMake"][0]["name"], 0);
                vehicle.Model = new VehicleModel(0, item["VehicleModel"][0]["name"], 0);
                string vehicle_name = library_name + "-" + vehicle.Make.Name + "-" + vehicle.Model.Name;
                foreach (dynamic trim in item["VehicleTrim"])
                {
                    vehicle.Trims.Add(new VehicleTrim(0, trim["name"], 0));
                }
                // Only the first trim goes into the label; all trims are still stored on the
                // vehicle.
                if (vehicle.Trims.Count > 0)
                {
                    vehicle_name = vehicle_name + "-" + vehicle.Trims[0].Name;
                }
                foreach (dynamic type in item["VehicleType"])
                {
                    vehicle.Types.Add(new VehicleType(0, type["name"], 0));
                }
                foreach (dynamic preview in item["VehiclePreview"])
                {
                    vehicle.Previews.Add(new VehiclePreview(0, preview["name"], 0, preview["filename"], preview["preview_file_path"],
                        Convert.ToString(preview["sqr_foot"]), vehicle.Part_number, Convert.ToInt32(preview["preview_type"]),
                        unix_to_datetime(preview["created"]), unix_to_datetime(preview["modified"])));
                }

                // Asked before the vehicle is stored, since storing it makes its checksum known.
                bool new_design = is_new_design(vehicle.Template_hash, transaction);
                // Checked before AddUpdate writes the vehicle, so the log can tell "Added" from
                // "Updated".
                bool is_new_vehicle = GetIdByData(library_name, vehicle.Part_number, transaction) == -1;
                vehicle = AddUpdate(vehicle, transaction);

                // The design folder is the local file root plus the server's design_file_path; the
                // file itself is looked for in that folder.
                string local_path = Connection.GetFileLocation() + vehicle.Design_file_path;
                // A download is also queued when the checksum is already known but the file is not
                // on disk, so a deleted local file is fetched again.
                if (new_design || !File.Exists(local_path + vehicle.Design_filename))
                {
                    // The server vehicle id, the URL-encoded pin and the part number are placed in
                    // the URL path, with "template" as the final segment and as the download type.
                    VehicleDownload vehicle_download = new VehicleDownload(Convert.ToInt32(v["id"]), vehicle.Design_filename, local_path,
                        remote_url + "/download_file_for_signlab_v2/" + msn + "/" + WebUtility.UrlEncode(pin) + "/" + vehicle.Part_number + "/template",
                        "template", vehicle.Template_hash, vehicle_name);
                    // Local_id links the download to the stored row, whose Id is only known after
                    // AddUpdate.
                    vehicle_download.Local_id = vehicle.Id;
                    result.Downloads.Add(vehicle_download);
                }

                // The log names the design file with its extension changed to zip; is_valid is
                // true for every vehicle stored here.
                VehicleLoadLog load_log = new VehicleLoadLog(vehicle.Id, Path.ChangeExtension(vehicle.Design_filename, "zip"), true,
                    (is_new_vehicle ? "Added: " : "Updated: ") + vehicle_name);
                load_log.Vehicle = vehicle_name;
                result.Load_logs.Add(load_log);
                // Counts every vehicle stored in this call, whether or not a download was queued;
                // vehicles skipped by the end-year filter are not counted.
                result.Processed_count++;
            }

            return result;
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC (a number or its text) to local time; null or empty gives
        /// DateTime.MinValue.
        /// </summary>
        private DateTime unix_to_datetime(object unix_time)
        {
            // Convert.ToString makes numeric and text values compare alike, so both null and empty
            // text take this branch.
            if (unix_time == null || Convert.ToString(unix_time) == "")
            {
                return new DateTime();
            }
            // Invariant culture keeps a value like "1.5" readable under any locale; 86400 gives
            // one day after the epoch in UTC, which is then shifted to local time.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Convert.ToDouble(unix_time, System.Globalization.CultureInfo.InvariantCulture)).ToLocalTime();
        }

    }
}
