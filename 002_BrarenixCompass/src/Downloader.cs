/*
 * Downloads a list of zip files from a server into one folder, with at most thread_count downloads
 * running at once, and returns the last error message recorded (or an empty string if none).
 * DownloadZips starts each file through StartDownload, which takes a slot and runs downloadFile on
 * a new thread; downloadFile begins an async WebClient download whose completion goes to
 * FileDownloaded. The static counters are shared by all of these. Each file frees its slot and
 * lowers remaining_count exactly once, either in downloadFile's catch or in FileDownloaded.
 * DownloadZips busy-waits on those counters until every file is done.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.IO;
using System.Windows;
using System.Threading;
using System.Security.Cryptography;


namespace Brarenix.Compass {
    public class Downloader {
        static readonly object _syncLogObject = new object();

        /// <summary>
        /// thread_count caps concurrent downloads; thread_current_count and remaining_count are
        /// changed under _syncLogObject and reach zero once every file has finished or failed.
        /// They are volatile because the wait loops read them without the lock.
        /// </summary>
        static int thread_count = 1;
        static volatile int thread_current_count = 0;
        static volatile int remaining_count = 0;
        static int file_count = 0;

        /// <summary>
        /// Shared by every thread and instance, so each new failure overwrites the last one and
        /// only the latest message is returned. The constructor resets it to empty.
        /// </summary>
        static string errorMessage = "";

        public Downloader() {
            errorMessage = "";
        }

        public string DownloadZips(string server, List<string> zipFiles, string extractToFolder, string msn) {
            // Set before any download starts so the final wait cannot see zero early. For an empty
            // list it is 0, both loops are skipped and the current errorMessage is returned at
            // once.
            remaining_count = zipFiles.Count();
            for (int i = 0; i < zipFiles.Count(); i++) {
                // Spins without sleeping until a running download frees its slot.
                while (thread_current_count >= thread_count) {
                }
                StartDownload(server, zipFiles[i], extractToFolder, msn);
            }


            // Both counters must reach zero: a slot can be freed while the file is still counted
            // as remaining, and the reverse cannot happen.
            while (thread_current_count != 0 || remaining_count != 0) {
            }

            return errorMessage;
        }

        public Thread StartDownload(string server, string zipFile, string extractToFolder, string msn) {
            // The thread only starts the async download and ends soon after, but its slot stays
            // taken until the completion handler or the catch in downloadFile releases it.
            Thread t1 = new Thread(new ThreadStart(() => downloadFile(server, zipFile, extractToFolder, msn)));
            while (thread_current_count >= thread_count) { }
            // Incremented before Start, under the lock, so the caller's wait loop sees the slot as
            // taken before the thread can release it.
            lock (_syncLogObject) { thread_current_count++; }

            t1.Start();
            return t1;
        }

        public static void downloadFile(string server, string zipFile, string extractToFolder, string msn) {
            // Use a client to do the actual download
            using (var client = new WebClient()) {
                try {
                    string[] slashparts = zipFile.Split(new char[] { '/' });

                    // Built by plain concatenation, so server must already end with its trailing
                    // slash; msn and zipFile are URL-encoded as query values.
                    string downloadUrl = server + "download_zip_file.php?msn=" + WebUtility.UrlEncode(msn) + "&file=" + WebUtility.UrlEncode(zipFile);
                    // Keeps only the part after the last slash. For example "maps/a/b.zip" gives
                    // "b.zip", saved to extractToFolder + "b.zip", so extractToFolder needs its
                    // trailing separator.
                    string download_file = slashparts[slashparts.Length - 1];

                    client.Proxy = null;
                    client.DownloadProgressChanged += Client_DownloadProgressChanged;
                    client.DownloadFileCompleted += FileDownloaded;
                    // Stores the local path on the client so FileDownloaded can read it back from
                    // the sender.
                    client.QueryString.Add("zipfile", extractToFolder + download_file);
                    client.DownloadFileAsync(new Uri(downloadUrl), extractToFolder + download_file);
                }
                catch (Exception e) {
                    errorMessage = "Error downloadFile: " + e.Message;
                    Console.WriteLine(errorMessage);
                    // Releases the slot and counts the file as done so the wait loops in
                    // DownloadZips can finish.
                    lock (_syncLogObject) {
                        thread_current_count--;
                        remaining_count--;
                    }
                }
            }
        }

        public static void FileDownloaded(object sender, AsyncCompletedEventArgs e) {
            WebClient wb = ((System.Net.WebClient)sender);

            // A failed request has no response to verify; its error is kept and its slot freed.
            if (e.Error != null) {
                errorMessage = "failed to download file - " + e.Error.Message;
                Console.WriteLine(errorMessage);
                lock (_syncLogObject) {
                    thread_current_count--;
                    remaining_count--;
                }
                return;
            }

            // The local path stored by downloadFile.
            string zipfile = wb.QueryString["zipfile"];
            WebHeaderCollection responseHeaders = wb.ResponseHeaders;
            string incoming_md5 = "";
            string local_md5 = "";
            // Looks for a header named exactly "HashValue"; if it appears more than once, the last
            // value wins.
            for (int i = 0; i < responseHeaders.Count; i++) {
                if (responseHeaders.GetKey(i) == "HashValue") {
                    incoming_md5 = responseHeaders.Get(i);
                }
            }

            if (File.Exists(zipfile)) {
                using (var md5 = MD5.Create()) {
                    using (var stream = File.OpenRead(zipfile)) {
                        // Formats the MD5 as lowercase hex without dashes, for example "0A-1B"
                        // becomes "0a1b", to compare with the header text.
                        local_md5 = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                    }
                }
            }

            if (incoming_md5 != local_md5) {
                errorMessage = "failed to checksum match";
            }

            lock (_syncLogObject) {
                file_count++;
            }

            try {
                if (!File.Exists(zipfile)) {
                    errorMessage = "failed to download file - doesn't exist";
                    Console.WriteLine(errorMessage);
                }
             } catch (Exception err) {
                errorMessage = "FAILED: FileDownloaded" + err.Message;
                Console.Write(errorMessage);
            }


            // Every path that gets past the error check ends here, so each completed file is
            // counted down once.
            lock (_syncLogObject) {
                thread_current_count--;
                remaining_count--;
            }
        }


        private static void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
        }
    }
}
