/*
 * Fetches a vehicle's preview image from a server into the temporary folder.
 * GetVehiclePreviewImage reads the file name and part number of the vehicle's type-2 preview and
 * builds a download URL. It then checks that the target stays inside the temp folder and starts
 * the download on a new thread. The path is returned at once, so the file may not exist yet when
 * the caller receives it.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Threading;
namespace Brarenix.DraneVel.CaltaFen
{

    internal class VehiclePreviewDownloadController
    {
        public VehiclePreviewDownloadController()
        {
        }

        /// <summary>
        /// Returns the temp path the image is being written to. It returns an empty string when no
        /// type-2 preview row exists, when its filename is empty, or when the resolved target lies
        /// outside the temp folder. If several rows match, the last one read decides.
        /// </summary>
        public string GetVehiclePreviewImage(int vehicle_id, string server, string msn, string pin, string password)
        {
            string preview_file_name = "";
            string part_number = "";
            SQLiteConnection connection = Connection.GetVehicleConnection(password);
            connection.Open();
            using (SQLiteCommand cmd = new SQLiteCommand("select id, filename, part_number from vehicle_previews where vehicle_id = @vehicle_id and preview_type =@type", connection))
            {
                cmd.Parameters.Add(new SQLiteParameter("@vehicle_id", vehicle_id));
                cmd.Parameters.Add(new SQLiteParameter("@type", 2));
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("id")))
                        {
                            preview_file_name = reader.GetString(reader.GetOrdinal("filename"));
                            part_number = reader.GetString(reader.GetOrdinal("part_number"));
                        }
                    }
                }
                    
            }
            connection.Close();
            if (preview_file_name != "" && preview_file_name != null)
            {
                // The URL has the form
                // server/download_file_for_signlab_v2/msn/pin/part_number/preview, and only the
                // pin is URL-encoded.
                string from_url = @"" + server + "/download_file_for_signlab_v2/" + msn + "/" + WebUtility.UrlEncode(pin) + "/" + part_number + "/preview";
                
                string preview_path = System.IO.Path.GetTempPath() + preview_file_name;
                // A stored filename such as ..\x.png would resolve above the temp folder; such a
                // file is not downloaded.
                if (!IsInsideFolder(System.IO.Path.GetTempPath(), preview_path))
                {
                    return "";
                }
                StartImageDownload(from_url, preview_path);
                return preview_path;
            }
            return "";
        }

        /// <summary>
        /// Compares normalized full paths, ignoring case. The added trailing separator keeps a
        /// sibling like C:\Temp2 from passing as inside C:\Temp. The length check rejects the
        /// folder itself, and any path error, such as invalid characters, yields false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                string base_dir = Path.GetFullPath(folder);
                if (!base_dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    base_dir += Path.DirectorySeparatorChar;
                }
                string full_path = Path.GetFullPath(path);
                return full_path.StartsWith(base_dir, StringComparison.OrdinalIgnoreCase) && full_path.Length > base_dir.Length;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the started thread so a caller can wait on it with Join.
        /// </summary>
        public Thread StartImageDownload(string from_path, string to_path)
        {
            Thread dt = new Thread(() => downloadImage(from_path, to_path));
            dt.Start();
            return dt;
        }

        /// <summary>
        /// Starts an asynchronous download of from_path into to_path. Errors raised while starting
        /// it are printed rather than thrown.
        /// </summary>
        public static void downloadImage(string from_path, string to_path)
        {
            using (WebClient Client = new WebClient())
            {
                try
                {
                    Client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(Client_DownloadProgressChanged);
                    Client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(FileImageDownloaded);
                    Client.QueryString.Add("from_path", from_path);
                    Client.QueryString.Add("to_path", to_path);
                    Client.DownloadFileAsync(new Uri(from_path), to_path);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ERROR: " + ex.Message);
                }
            }
        }
        public static void FileImageDownloaded(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
        }

        private static readonly object _syncLogObject = new object();
        private static void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }
    }
}
