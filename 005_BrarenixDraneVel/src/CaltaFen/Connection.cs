using System;
using System.Data.SQLite;
using System.Linq;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Reflection;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Brarenix.DraneVel.CaltaFen
{
    /// <summary>
    /// Builds SQLite connections to two database files in the assembly folder and changes the
    /// password of the main one.
    /// </summary>
    class Connection
    {
        private string appFileName = Environment.GetCommandLineArgs()[0];

        public static string getAppFolder()
        {
            string szAppFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
            return szAppFolder;
        }

        #region Database Connection
        /// <summary>
        /// getAppFolder supplies the trailing separator. The files are not keyed: the served
        /// System.Data.SQLite throws on any "Password=" key, so no connection string carries one.
        /// </summary>
        private static string Vehicle_db = "Data Source=" + getAppFolder() + "tvehicles.db;Version=3;";
        private static string Vehicle_c_db = "Data Source=" + getAppFolder() + "tvehicles_c.db;Version=3;";
        private static string default_password = "DEFAULT_DB_PASSWORD";
        public static bool online_mode = true;
        public static DateTime application_start_date = Convert.ToDateTime("2016-01-01 12:00:00");

        /// <summary>
        /// If the main file opens, a non-trial, non-corp install with a real pin "re-keys" it to
        /// the pin, which SetConnection now only checks (the files carry no password, see
        /// Vehicle_db). Returns false only when the file does not open.
        /// </summary>
        public static bool FirstTimeConnectionSetup(string pin, bool is_trial, bool is_corp)
        {
            // Checks for Password Protection
            if (IsServerConnected(default_password))
            {
                // Internal Version Not Protected
                // Continue On
                // External Version With Open Pin
                if (!is_trial && !is_corp)
                {
                    // Does Vehicle Pin Exist
                    if (pin != "NO_PIN")
                    {
                        // This Condition Will Keep The Version As Is
                        if (SetConnection(default_password, pin) == false)
                            return false;
                    }
                }
            }
            else
            {
                // There Is A Problem
                // Or We Are Using A Pin 
                if (!IsServerConnected(pin))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only the main file is concerned, and no key is changed (see SetConnection). A failure is
        /// ignored.
        /// </summary>
        public static void RevertPasswordsToDefault(string pin)
        {
            if (IsServerConnected(pin))
            {
                SetConnection(pin, default_password);
            }
        }

        /// <summary>
        /// This opens the same file as GetVehicleConnection.
        /// </summary>
        public static SQLiteConnection GetCustomerConnection(string password)
        {
            return GetConnection("vehicles", password);
        }

        public static SQLiteConnection GetVehicleConnection(string password)
        {
            return GetConnection("vehicles", password);
        }

        public static SQLiteConnection GetVehicleBackupConnection(string password)
        {
            return GetConnection("vehicles_c", password);
        }

        /// <summary>
        /// Any name other than "vehicles_c" selects the main file. The connection is returned
        /// unopened, and the caller owns opening and disposal.
        /// </summary>
        public static SQLiteConnection GetConnection(string db, string password)
        {
            string con = Vehicle_db;
            if (db == "vehicles_c") con = Vehicle_c_db;

            SQLiteConnection conn = new SQLiteConnection(con);
            return conn;
        }

        /// <summary>
        /// The file is not re-keyed (see Vehicle_db); this only checks that it opens. Any exception
        /// returns false.
        /// </summary>
        public static bool SetConnection(string current_password, string new_password)
        {
            try
            {
                string con = Vehicle_db;

                using (SQLiteConnection conn = new SQLiteConnection(con))
                {
                    conn.Open();
                    conn.Close();
                    conn.Dispose();
                }
            }
            catch(Exception e)
            {
                return false;
            }

            return true;
        }

        public static bool IsServerConnected(string password)
        {
            SQLiteConnection conn = null;
            using (conn = new SQLiteConnection(Vehicle_db))
            {
                try
                {
                    conn.Open();
                    // The query forces SQLite to read the file, so a file without a params table
                    // returns false.
                    using (var command = new SQLiteCommand("select * from params where id = 1", conn))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                        }
                    }

                    conn.Close();
                    conn.Dispose();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    return false;
                }
            }

            return true;
        }
       

        #endregion

        public static string GetDefaultPassword()
        {
            return default_password;
        }

        /// <summary>
        /// The US Eastern zone: "Eastern Standard Time" is its Windows registry id; elsewhere it is
        /// "America/New_York".
        /// </summary>
        public static TimeZoneInfo EasternTimeZone()
        {
            return TimeZoneInfo.FindSystemTimeZoneById(Environment.OSVersion.Platform == PlatformID.Win32NT ? "Eastern Standard Time" : "America/New_York");
        }

        public static string GetFileLocation()
        {
            return getAppFolder() + "vehicle_templates" + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// SHA-1 over the UTF-8 bytes, giving 20 bytes.
        /// </summary>
        public static byte[] GetHash(string inputString)
        {
            HashAlgorithm algorithm = SHA1.Create();
            return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        public static string GetHashString(string inputString)
        {
            // The salt is prepended before hashing. The result is 40 lowercase hex characters.
            string salt = "HASH_SALT_PLACEHOLDER";
            StringBuilder sb = new StringBuilder();
            foreach (byte b in GetHash(salt + inputString))
                sb.Append(b.ToString("X2"));

            return sb.ToString().ToLower();
        }

        /// <summary>
        /// MD5 of the whole file as 32 lowercase hex characters. FileMode.Open throws when the file
        /// is missing.
        /// </summary>
        public static string GetFileChecksum(string fileName)
        {
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();

            byte[] hash = provider.ComputeHash(fs);
            fs.Close();
            fs.Dispose();

            StringBuilder checksum = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
                checksum.Append(hash[i].ToString("x2"));
            return checksum.ToString();
        }

        /// <summary>
        /// Returns the first IPv4 address DNS gives for this host name, and throws when there is
        /// none.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("Local IP Address Not Found!");
        }

        /// <summary>
        /// Keeps only the scheme and the text up to the first slash after it.
        /// </summary>
        public static string GetServerDomain(string url)
        {
            string domain = "";

            bool https = false;
            if (url.IndexOf("https://") > -1)
            {
                domain = url.Replace("https://", "");
                https = true;
            }
            else if (url.IndexOf("http://") > -1)
                domain = url.Replace("http://", "");

            if (domain.IndexOf("/") > -1)
                domain = domain.Substring(0, domain.IndexOf("/"));

            if (https == true)
                domain = "https://" + domain;
            else
                domain = "http://" + domain;

            return domain;
        }

        /// <summary>
        /// True when the URL can be opened for reading; nothing is read. Any exception gives false.
        /// </summary>
        public static bool CheckForInternetConnection(string url)
        {
            try
            {
                using (var client = new WebClient())
                using (var stream = client.OpenRead(url))
                    return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
