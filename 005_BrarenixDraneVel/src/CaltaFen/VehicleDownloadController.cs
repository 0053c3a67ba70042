/*
 * Downloads vehicle design files in parallel, each as a zip that is unpacked into the download's
 * local folder and checked against an expected checksum. process_downloads starts one thread per
 * download through StartDownload, which waits until fewer than thread_count slots are taken. Each
 * thread either skips a file whose existing checksum already matches or starts an asynchronous
 * WebClient download whose completion runs FileDownloaded. FileDownloaded extracts the archive,
 * logs the outcome through AddLog and queues mismatched or unreadable downloads in
 * failed_downloads, which process_downloads then retries once with forcing on. The counters, logs
 * and failed list are static, so every instance and the completion handler share them.
 */
using Brarenix.DraneVel.CaltaFen.vehicles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;

namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleDownloadController
    {
        /// <summary>
        /// Lock taken around counter increments and decrements and around logs.Add, since those run
        /// from worker threads and completion callbacks at the same time.
        /// </summary>
        protected static readonly object _syncLogObject = new object();
        /// <summary>
        /// Maximum number of downloads in flight; StartDownload and the launch loops spin until
        /// thread_current_count drops below it. With 6 and 10 downloads, the seventh waits until a
        /// skip, an error or a completed download frees a slot.
        /// </summary>
        protected static int thread_count = 6;
        /// <summary>
        /// Slots in use. It is raised before a thread starts and lowered only when that download is
        /// finished: on a checksum skip, on a failure to start, or in FileDownloaded. It is not
        /// lowered when the thread itself ends, since the thread returns as soon as the
        /// asynchronous download has been started.
        /// </summary>
        protected static volatile int thread_current_count = 0;
        /// <summary>
        /// Counts downloads not yet finished. The caller's wait loops exit only when this and
        /// thread_current_count both reach zero, so every path through a download must decrement
        /// both exactly once. Both are volatile because the wait loops read them without the lock.
        /// </summary>
        protected static volatile int remaining_count = 0;
        /// <summary>
        /// Running tallies of completion callbacks, extracted entries, skipped files and finished
        /// downloads, incremented as downloads progress.
        /// </summary>
        protected static int file_count = 0;
        protected static int zip_count = 0;
        protected static int skip_count = 0;
        protected static int total_worked_on = 0;
        /// <summary>
        /// Downloads whose extraction failed or whose checksum did not match after extraction;
        /// process_downloads retries these with forcing on.
        /// </summary>
        protected static List<VehicleDownload> failed_downloads = new List<VehicleDownload>();
        /// <summary>
        /// Outcome entries collected by AddLog and returned by process_downloads.
        /// </summary>
        protected static List<VehicleLoadLog> logs = new List<VehicleLoadLog>();
        /// <summary>
        /// Progress reporter and its work arguments, kept static so the static download and
        /// completion methods can report progress; set by the BackgroundWorker overload of
        /// process_downloads.
        /// </summary>
        protected static BackgroundWorker bw = null;
        protected static DoWorkEventArgs we = null;

        /// <summary>
        /// Runs every download, spins until all have released their slot and remaining count, then
        /// retries the failed ones once with forcing. Any exception is rethrown as a
        /// VehicleException carrying the inner message.
        /// </summary>
        public List<VehicleLoadLog> process_downloads(List<VehicleDownload> downloads, string date_dowloaded)
        {
            try
            {

                remaining_count = downloads.Count;

                for (int i = 0; i < downloads.Count; i++)
                {
                    while(thread_current_count >= thread_count);
                    // The empty while above spins until a slot is free; StartDownload repeats the
                    // same wait before taking the slot.
                    this.StartDownload(downloads[i], false);
                }

                // Busy-waits until every download is done; both counters are checked because a
                // download holds a slot from its start until a skip, an error or its completion
                // handler releases it.
                do
                {

                } while (thread_current_count != 0 || remaining_count != 0);

                if (failed_downloads.Count() > 0)
                {

                    // The retry pass resets both counters before starting: remaining_count to the
                    // number of failures, and thread_current_count to zero because the first pass
                    // has already drained it.
                    remaining_count = failed_downloads.Count;
                    thread_current_count = 0;
                    // The retried downloads can add to failed_downloads from their own completion
                    // handlers, so this loop enumerates a copy of it.
                    foreach (VehicleDownload v in failed_downloads.ToList())
                    {
                        // Forced, so the checksum skip is bypassed and existing files are
                        // overwritten on extraction; FileDownloaded logs failures for forced
                        // downloads instead of only queueing them.
                        this.StartDownload(v, true);
                    }
                    do
                    {

                    } while (thread_current_count != 0 || remaining_count != 0);
                }
                
                
            }
            catch (Exception e)
            {
                // Only the original exception's message is kept, not its type or stack.
                throw new VehicleException("Unable to download vehicle design(s). ERROR: " + e.Message);
            }

            // Returns the shared static list, not a copy.
            return logs;
        }

        /// <summary>
        /// Same two-pass flow as the overload above, but it stores the BackgroundWorker and its
        /// arguments and passes "ProgressBar" as the type, so skips and completions report
        /// progress.
        /// </summary>
        public List<VehicleLoadLog> process_downloads(List<VehicleDownload> downloads, string date_dowloaded, BackgroundWorker bw_in, DoWorkEventArgs we_in)
        {
            try
            {
                bw = bw_in;
                we = we_in;
                // Integer division, so this is 0 for any count above 1; an empty list (nothing to
                // download) gives 0 too.
                int percent = downloads.Count > 0 ? 1 / downloads.Count : 0;
                
                remaining_count = downloads.Count;

                for (int i=0; i < downloads.Count; i++)
                {
                    while (thread_current_count >= thread_count) ;
                    this.StartDownload(downloads[i], false,"ProgressBar");
                }

                do
                {

                } while (thread_current_count != 0 || remaining_count != 0);

                if (failed_downloads.Count() > 0)
                {

                    remaining_count = failed_downloads.Count;
                    thread_current_count = 0;
                    foreach (VehicleDownload v in failed_downloads.ToList())
                    {
                        StartDownload(v, true, "ProgressBar");
                    }
                    do
                    {

                    } while (thread_current_count != 0 || remaining_count != 0);
                }


            }
            catch (Exception e)
            {
                // The inner message is printed to the console and replaced by a fixed message in
                // the thrown exception.
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to add to vehicle download table. Error occured in adding function.");
            }

            return logs;
        }
        
        /// <summary>
        /// Creates the worker thread, waits for a free slot, takes it under the lock and starts the
        /// thread. The slot is taken before Start because the download releases it itself, and a
        /// checksum skip can do so at once. Returns the started thread; the callers shown ignore
        /// it.
        /// </summary>
        public Thread StartDownload(VehicleDownload vehicleDownload, bool forceDownload)
        {
            
            Thread th = new Thread(() => {

                downloadFile(vehicleDownload, forceDownload);
            });

            do
            {

            } while (thread_current_count >= thread_count) ;

            lock (_syncLogObject) {
                thread_current_count = thread_current_count + 1;
            }
            th.Start();

            return th;
        }

        /// <summary>
        /// Same as the overload above, but passes type on to downloadFile, where "ProgressBar"
        /// turns on progress reporting.
        /// </summary>
        public Thread StartDownload(VehicleDownload vehicleDownload, bool forceDownload, string type)
        {

            Thread th = new Thread(() => {

                
                downloadFile(vehicleDownload, forceDownload, type);
            });

            do
            {

            } while (thread_current_count >= thread_count);
            
            lock (_syncLogObject)
            {
                thread_current_count = thread_current_count + 1;
            }
            th.Start();

            return th;
        }

        /// <summary>
        /// Runs on a worker thread. Creates the target folder if needed, then either skips a file
        /// whose local checksum already matches, releasing its slot and remaining count here, or
        /// starts an asynchronous download. A started download's counters are released later by
        /// FileDownloaded; if an exception occurs before the start, they are released in the catch.
        /// </summary>
        public static void downloadFile(VehicleDownload vehicleDownload, bool forceDownload)
        {

            using (WebClient client = new WebClient())
            {
                if (!Directory.Exists(vehicleDownload.Local_path))
                {
                    Directory.CreateDirectory(vehicleDownload.Local_path);
                }

                try
                {
                    bool skip_download = false;

                    // Local_path and Filename are joined by plain concatenation, so Local_path has
                    // to end with a directory separator. A forced download never checks the
                    // checksum.
                    if (File.Exists(vehicleDownload.Local_path + vehicleDownload.Filename) && !forceDownload)
                    {
                        if (Connection.GetFileChecksum(vehicleDownload.Local_path + vehicleDownload.Filename) == vehicleDownload.Check_sum)
                        {
                            skip_download = true;
                            lock (_syncLogObject)
                            {
                                thread_current_count = thread_current_count - 1;
                                remaining_count = remaining_count - 1;
                                skip_count = skip_count + 1;
                            }
                        }

                    }
                    
                    if (!skip_download || forceDownload)
                    {
                        // For example, Filename "car.dat" gives "car.zip", which is saved in
                        // Local_path.
                        string zipfile = Path.ChangeExtension(vehicleDownload.Filename, "zip");

                        // The QueryString pairs carry this download's details to FileDownloaded,
                        // which reads them back from the sending client; WebClient also appends
                        // them to the request URL.
                        client.DownloadProgressChanged += Client_DownloadProgressChanged;
                        client.DownloadFileCompleted += FileDownloaded;
                        client.QueryString.Add("zipfile", vehicleDownload.Local_path + zipfile);
                        client.QueryString.Add("filename", vehicleDownload.Filename);
                        client.QueryString.Add("check_sum", vehicleDownload.Check_sum);
                        client.QueryString.Add("folder", vehicleDownload.Local_path);
                        client.QueryString.Add("remote_path", vehicleDownload.Remote_path);
                        client.QueryString.Add("local_id", vehicleDownload.Local_id.ToString());
                        client.QueryString.Add("vehicle_desc", vehicleDownload.Vehicle);
                        // FileDownloaded compares this value with "1" to decide whether to
                        // overwrite existing files and whether to log failures.
                        if (forceDownload) {
                            client.QueryString.Add("force_download", "1");
                        }
                        else
                        {
                            client.QueryString.Add("force_download", "0");
                        }

                        client.DownloadFileAsync(new Uri(vehicleDownload.Remote_path), vehicleDownload.Local_path + zipfile);
                    }
                    else
                    {
                        // A skip is logged as valid (1); the error path below logs 0.
                        AddLog(vehicleDownload.Local_id,1,"File already exists",vehicleDownload.Vehicle);
                    }

                }
                catch (Exception e)
                {
                    Console.WriteLine("ERROR UPDLOADING FILE: " + vehicleDownload.Local_path + vehicleDownload.Filename + " message: " + e.Message);
                    // If anything before the download starts throws, such as reading the checksum
                    // or building the URI, the error is logged and the slot and remaining count
                    // are released here, since no completion callback will run.
                    AddLog(vehicleDownload.Local_id, 0, "Error: Failed to download file: " + vehicleDownload.Local_path + vehicleDownload.Filename, vehicleDownload.Vehicle);
                    lock (_syncLogObject)
                    {
                        thread_current_count = thread_current_count - 1;
                        remaining_count = remaining_count - 1;
                    }
                }
            }
        }

        public bool DownloadMissingFile(VehicleDownload vehicleDownload)
        {
            // Downloads a single file outside the batch. It resets the counters to one pending and
            // none in use, starts the download, then spins until the completion handler or the
            // error path releases both, and returns true.
            remaining_count = 1;
            thread_current_count = 0;

            StartDownloadMissingFile(vehicleDownload);

            do
            {
            } while (thread_current_count != 0 || remaining_count != 0);
            return true;
        }
        
        public Thread StartDownloadMissingFile(VehicleDownload vehicleDownload)
        {
            // Sets the same counters again, then takes the slot without waiting on thread_count.
            remaining_count = 1;
            thread_current_count = 0;            
            Thread th = new Thread(() =>
            {

                downloadMissingFile(vehicleDownload);
            });

            lock (_syncLogObject)
            {
                thread_current_count = thread_current_count + 1;
            }
            th.Start();

            return th;
        }

        /// <summary>
        /// Unlike downloadFile, this never skips on the checksum. If the download fails to start,
        /// the counters are released here so that DownloadMissingFile can return.
        /// </summary>
        public void downloadMissingFile(VehicleDownload vehicleDownload)
        {

            using (WebClient client = new WebClient())
            {
                if (!Directory.Exists(vehicleDownload.Local_path))
                {
                    Directory.CreateDirectory(vehicleDownload.Local_path);
                }

                try
                {
                    string zipfile = Path.ChangeExtension(vehicleDownload.Filename, "zip");

                    client.DownloadProgressChanged += Client_DownloadProgressChanged;
                    client.DownloadFileCompleted += FileDownloaded;
                    client.QueryString.Add("zipfile", vehicleDownload.Local_path + zipfile);
                    client.QueryString.Add("filename", vehicleDownload.Filename);
                    client.QueryString.Add("check_sum", vehicleDownload.Check_sum);
                    client.QueryString.Add("folder", vehicleDownload.Local_path);
                    client.QueryString.Add("remote_path", vehicleDownload.Remote_path);
                    client.QueryString.Add("local_id", vehicleDownload.Local_id.ToString());
                    client.QueryString.Add("vehicle_desc", vehicleDownload.Vehicle);
                    // Never forced, so FileDownloaded keeps existing extracted files and queues a
                    // checksum mismatch without logging it.
                    client.QueryString.Add("force_download", "0");


                    client.DownloadFileAsync(new Uri(vehicleDownload.Remote_path), vehicleDownload.Local_path + zipfile);


                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    lock (_syncLogObject)
                    {
                        thread_current_count = thread_current_count - 1;
                        remaining_count = remaining_count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Same as the two-argument downloadFile, but adds a "type" pair to the query string. On a
        /// checksum skip it also calls the progress reporter with the static bw and we, whatever
        /// type is.
        /// </summary>
        public static void downloadFile(VehicleDownload vehicleDownload, bool forceDownload,string type)
        {

            using (WebClient client = new WebClient())
            {
                if (!Directory.Exists(vehicleDownload.Local_path))
                {
                    Directory.CreateDirectory(vehicleDownload.Local_path);
                }

                try
                {
                    bool skip_download = false;

                    if (File.Exists(vehicleDownload.Local_path + vehicleDownload.Filename) && !forceDownload)
                    {
                        if (Connection.GetFileChecksum(vehicleDownload.Local_path + vehicleDownload.Filename) == vehicleDownload.Check_sum)
                        {
                            skip_download = true;
                            lock (_syncLogObject)
                            {
                                thread_current_count = thread_current_count - 1;
                                remaining_count = remaining_count - 1;
                                skip_count = skip_count + 1;
                            }
                        }

                    }
                    
                    if (!skip_download || forceDownload)
                    {
                        string zipfile = Path.ChangeExtension(vehicleDownload.Filename, "zip");

                        client.DownloadProgressChanged += Client_DownloadProgressChanged;
                        client.DownloadFileCompleted += FileDownloaded;
                        client.QueryString.Add("zipfile", vehicleDownload.Local_path + zipfile);
                        client.QueryString.Add("filename", vehicleDownload.Filename);
                        client.QueryString.Add("check_sum", vehicleDownload.Check_sum);
                        client.QueryString.Add("folder", vehicleDownload.Local_path);
                        client.QueryString.Add("remote_path", vehicleDownload.Remote_path);
                        client.QueryString.Add("local_id", vehicleDownload.Local_id.ToString());
                        client.QueryString.Add("type", type);
                        client.QueryString.Add("vehicle_desc", vehicleDownload.Vehicle);
                        if (forceDownload)
                        {
                            client.QueryString.Add("force_download", "1");
                        }
                        else
                        {
                            client.QueryString.Add("force_download", "0");
                        }

                        client.DownloadFileAsync(new Uri(vehicleDownload.Remote_path), vehicleDownload.Local_path + zipfile);
                    }
                    else
                    {
                        AddLog(vehicleDownload.Local_id, 1, "File already exists", vehicleDownload.Vehicle);

                        // remaining_count has already been lowered for this skip when it is
                        // reported.
                        DownloadProgressBar.ReportWithCancellationCheck(bw,we,10, remaining_count + " remain to be downloaded",1);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ERROR UPDLOADING FILE: " + vehicleDownload.Local_path + vehicleDownload.Filename + " message: " + e.Message);
                    AddLog(vehicleDownload.Local_id, 0, "Error: Failed to download file: " + vehicleDownload.Local_path + vehicleDownload.Filename, vehicleDownload.Vehicle);
                    lock (_syncLogObject)
                    {
                        thread_current_count = thread_current_count - 1;
                        remaining_count = remaining_count - 1;
                    }
                }
            }
        }

        private static void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Completion handler for every asynchronous download, run on whatever thread WebClient
        /// raises it on. It reads the download's details back from the sender's QueryString, checks
        /// that the zip exists and is not empty, extracts each entry and compares each extracted
        /// file's checksum with the expected one. It ends by releasing one slot and one remaining
        /// count, which lets the spin loops finish.
        /// </summary>
        public static void FileDownloaded(Object sender, AsyncCompletedEventArgs e)
        {

            string zipfile = ((WebClient)sender).QueryString["zipfile"];
            string folder = ((WebClient)sender).QueryString["folder"];
            string check_sum = ((WebClient)sender).QueryString["check_sum"];
            string filename = ((WebClient)sender).QueryString["filename"];
            string remote_path = ((WebClient)sender).QueryString["remote_path"];
            string local_id = ((WebClient)sender).QueryString["local_id"];
            string force_download = ((WebClient)sender).QueryString["force_download"];
            string vehicle_desc = ((WebClient)sender).QueryString["vehicle_desc"];

            // Only downloads started with type "ProgressBar" report here, and they report the
            // count before this download is subtracted.
            if (!string.IsNullOrEmpty(((WebClient)sender).QueryString["type"]))
            {
                if (((WebClient)sender).QueryString["type"] == "ProgressBar")
                {
                    DownloadProgressBar.ReportWithCancellationCheck(bw, we, 10, remaining_count + " remain to be downloaded", 1);
                }
            }

            bool delete_zip = false;

            lock (_syncLogObject) {
                file_count = file_count + 1;
            } 

            // Starts true and is cleared when any entry is queued for a retry or left in place.
            // The zip is deleted only when every entry was extracted and matched, or when the file
            // was empty.
            delete_zip = true;
            try
            {
                // A missing or empty zip is logged as a failure but not queued for a retry.
                if (!File.Exists(zipfile)) {
                    AddLog(int.Parse(local_id), 0, "Failed: missing file", vehicle_desc);
                } else {

                    FileInfo fileInfo = new FileInfo(zipfile);
                    if (fileInfo.Length == 0) {
                        AddLog(int.Parse(local_id), 0, "Failed: empty file", vehicle_desc);
                    } else {
                        using (ZipArchive archive = ZipFile.OpenRead(zipfile))
                        {
                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                // Stops entries whose names climb out of folder. For example,
                                // folder C:\v\ with entry ..\x.dat resolves to C:\x.dat, which
                                // does not start with C:\v\, so the throw sends the whole archive
                                // to the catch below, where it is queued as an unzipping failure.
                                if (!IsInsideFolder(folder, entry.FullName))
                                {
                                    throw new InvalidDataException("Archive entry outside of target folder: " + entry.FullName);
                                }

                                // Existing files are not overwritten unless the download is forced,
                                // and otherwise count as success without a checksum check, and the zip is kept.
                                if (!File.Exists(folder + entry.FullName) || force_download == "1")
                                {
                                    entry.ExtractToFile(Path.Combine(folder, entry.FullName), true);
                                    zip_count = zip_count + 1;
                        
                                    // Each entry is compared with the download's single checksum.
                                    // A mismatch re-queues the whole download with Error
                                    // "checksum" and keeps the zip.
                                    if (Connection.GetFileChecksum(folder + entry.FullName) != check_sum)
                                    {
                                        VehicleDownload vehicleDownload = new VehicleDownload();
                                        vehicleDownload.Check_sum = check_sum;
                                         vehicleDownload.Local_path = folder;
                                         vehicleDownload.Remote_path = remote_path;
                                         vehicleDownload.Filename = filename;
                                         vehicleDownload.Local_id = int.Parse(local_id);
                                         vehicleDownload.Vehicle = vehicle_desc;
                                         vehicleDownload.Error = "checksum";

                                         failed_downloads.Add(vehicleDownload);
                                         delete_zip = false;
                                         // On the first, unforced pass a mismatch is only queued,
                                         // and the retry decides what gets logged; on the forced
                                         // retry it is logged as a failure.
                                         if (force_download == "1") {
                                             AddLog(int.Parse(local_id), 0, "Failed: File check sum does not match", vehicle_desc);
                                         }
                                        
                                    }
                                    else
                                    {
                                        AddLog(int.Parse(local_id), 1, "Success", vehicle_desc);
                                    }
                                }
                                else
                                {
                                    delete_zip = false;
                                    AddLog(int.Parse(local_id), 1, "Success", vehicle_desc);
                                }
                            }
                        }
                    }

                    if (delete_zip)
                    {
                        try
                        {
                            // A failed delete is printed and otherwise ignored.
                            File.Delete(zipfile);
                        }
                        catch (Exception e2)
                        {
                            Console.WriteLine(e2.Message);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // Any exception while opening or extracting the zip, including an entry outside
                // the folder, re-queues the download with Error "unzipping"; as above, only a
                // forced attempt logs the failure.
                VehicleDownload vehicleDownload = new VehicleDownload();
                vehicleDownload.Check_sum = check_sum;
                vehicleDownload.Local_path = folder;
                vehicleDownload.Remote_path = remote_path;
                vehicleDownload.Filename = filename;
                vehicleDownload.Local_id = int.Parse(local_id);
                vehicleDownload.Vehicle = vehicle_desc;
                vehicleDownload.Error = "unzipping";

                failed_downloads.Add(vehicleDownload);
                if (force_download == "1")
                {
                    AddLog(int.Parse(local_id), 0, "Failed: unable unzip file", vehicle_desc);
                }
            }

            // Releases the slot and the remaining count taken for this download, whatever the
            // outcome above.
            lock (_syncLogObject)
            {
                thread_current_count = thread_current_count - 1;
                remaining_count = remaining_count - 1;
                total_worked_on = total_worked_on + 1;
            }
        }

        /// <summary>
        /// Resolves both the folder and the folder joined with the entry name to full paths, then
        /// checks that the second starts with the first, ignoring case. The added trailing
        /// separator stops a sibling such as C:\vx\a.dat from passing for folder C:\v. A null or
        /// empty folder means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string entryName)
        {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }
            string target = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(folder) ? "." : folder, entryName));
            return target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Appends one outcome under the lock, since completion handlers on several threads call it
        /// at the same time. In the calls shown, is_valid is 1 for a success or skip and 0 for a
        /// failure.
        /// </summary>
        public static void AddLog(int vehicle_id, int is_valid, string message, string vehicle)
        {
            lock (_syncLogObject)
            {
                VehicleLoadLog vehicleLoadLog = new VehicleLoadLog();
                vehicleLoadLog.Vehicle_id = vehicle_id;
                vehicleLoadLog.Is_valid = is_valid;
                vehicleLoadLog.Message = message;
                vehicleLoadLog.Vehicle = vehicle;
                logs.Add(vehicleLoadLog);
            }
        }
    }
}
