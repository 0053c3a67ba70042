/*
 * Manages one SQLite database file and provides the helpers every table class uses. Each Execute
 * or Query opens its own connection through GetConnection, which runs the CREATE TABLE IF NOT
 * EXISTS statements once per process. It then builds a command from name, value pairs and closes
 * the connection before returning. Dates are kept as invariant text so they sort and compare as
 * strings. Folder passwords pass through Encrypt and Decrypt with a key derived the same way in
 * every run.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace FileShuffler
{
    /// <summary>
    /// Owns FileShuffler's database, fileshuffler.db beside the program. Its tables are created at
    /// first use. Ids the engine reads: rules.type_id 1 all files, 2 all conditions, 3 any condition;
    /// rules.mode 'automated' (polled) or 'manual' (barcode); rule_conditions.type_id 1 name,
    /// 2 extension, 3 created date, 4 modified date, 5 barcode, 6 PDF split, 7 header template;
    /// comparison_type_id 1 contains, 2 equal, 3 starts with, 4 ends with; date_type_id 1 minutes,
    /// 2 hours, 3 days, 4 weeks, 5 months, other: date_value is a date; rule_actions.type_id see
    /// ACTION_TYPES and HEADER_FILETYPE.
    /// </summary>
    public static class DbManager
    {
        /// <summary>
        /// The database sits next to the assembly, so each installed copy of the program in its own
        /// folder keeps its own database.
        /// </summary>
        public static readonly string DbPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "fileshuffler.db");
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private static readonly object createLock = new object();
        /// <summary>
        /// The flag is set under createLock only after all schema statements succeed; if one
        /// throws, the next GetConnection runs them again.
        /// </summary>
        private static bool created;

        private static readonly string[] schema =
        {
            "CREATE TABLE IF NOT EXISTS rules (id INTEGER PRIMARY KEY, name TEXT NOT NULL DEFAULT '', type_id INTEGER NOT NULL DEFAULT 1, "
                + "mode TEXT NOT NULL DEFAULT 'automated', active INTEGER NOT NULL DEFAULT 1, last_processed_date TEXT)",
            "CREATE TABLE IF NOT EXISTS folders (id INTEGER PRIMARY KEY, rule_id INTEGER NOT NULL, path TEXT NOT NULL, username TEXT NOT NULL DEFAULT '', "
                + "password TEXT NOT NULL DEFAULT '', ssh_host_key_fingerprint TEXT NOT NULL DEFAULT '', private_key_file TEXT NOT NULL DEFAULT '', "
                + "include_subfolders INTEGER NOT NULL DEFAULT 0)",
            "CREATE TABLE IF NOT EXISTS rule_conditions (id INTEGER PRIMARY KEY, rule_id INTEGER NOT NULL, type_id INTEGER NOT NULL, "
                + "comparison_type_id INTEGER NOT NULL DEFAULT 1, text TEXT NOT NULL DEFAULT '', date_type_id INTEGER NOT NULL DEFAULT 0, "
                + "date_value TEXT NOT NULL DEFAULT '', older_than INTEGER NOT NULL DEFAULT 0)",
            "CREATE TABLE IF NOT EXISTS rule_actions (id INTEGER PRIMARY KEY, rule_id INTEGER NOT NULL, type_id INTEGER NOT NULL, folder TEXT NOT NULL, "
                + "file_exists_action TEXT NOT NULL DEFAULT 'skip', action_filename TEXT NOT NULL DEFAULT '')",
            "CREATE TABLE IF NOT EXISTS logs (id INTEGER PRIMARY KEY, rule_id INTEGER NOT NULL DEFAULT 0, transaction_id INTEGER NOT NULL, "
                + "from_path TEXT, to_path TEXT, note TEXT, created TEXT NOT NULL)",
            "CREATE TABLE IF NOT EXISTS processed_files (id INTEGER PRIMARY KEY, rule_id INTEGER NOT NULL, filename TEXT, is_remote INTEGER NOT NULL, "
                + "hash TEXT, file_modified TEXT, log_id INTEGER, created TEXT NOT NULL)"
        };

        /// <summary>An open connection; the tables are created the first time.</summary>
        public static SQLiteConnection GetConnection()
        {
            // Default Timeout lets a command wait up to 30 seconds on a locked database before
            // failing.
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + DbPath + ";Version=3;Default Timeout=30;");
            conn.Open();
            lock (createLock)
            {
                if (!created)
                {
                    foreach (string statement in schema)
                    {
                        using (SQLiteCommand cmd = Command(conn, statement))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    created = true;
                }
            }
            return conn;
        }

        /// <summary>A command on conn, with its parameters given as name, value pairs.</summary>
        public static SQLiteCommand Command(SQLiteConnection conn, string sql, params object[] parameters)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, conn);
            // Walks the pairs two at a time. An odd trailing name is ignored, so ("@a", 1, "@b")
            // adds only @a. A null value becomes SQL NULL through DBNull.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            }
            return cmd;
        }

        public static int Execute(string sql, params object[] parameters)
        {
            using (SQLiteConnection conn = GetConnection())
            using (SQLiteCommand cmd = Command(conn, sql, parameters))
            {
                // Returns the number of rows changed; the connection is closed on return.
                return cmd.ExecuteNonQuery();
            }
        }

        public static DataTable Query(string sql, params object[] parameters)
        {
            using (SQLiteConnection conn = GetConnection())
            using (SQLiteCommand cmd = Command(conn, sql, parameters))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                DataTable table = new DataTable();
                // The table is filled before the reader and connection are disposed, so callers
                // can use its rows after the call.
                table.Load(reader);
                return table;
            }
        }

        public static string ToDbDate(DateTime date)
        {
            // Fixed-width 24-hour text in the invariant culture sorts in time order. Its first ten
            // characters are the yyyy-MM-dd part that the DeleteEntriesOlderThan queries cut out.
            return date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime FromDbDate(object value, DateTimeKind kind)
        {
            DateTime date;
            // DBNull, as for a rule never processed, and text in any other format both fall
            // through to DateTime.MinValue.
            if (value is string && DateTime.TryParseExact((string)value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                // SpecifyKind only tags the value and converts no time zone, so the caller must
                // pass the kind the text was written in.
                return DateTime.SpecifyKind(date, kind);
            }
            return DateTime.SpecifyKind(DateTime.MinValue, kind);
        }

        // Folder passwords are stored as base64 of a random IV followed by the AES cipher text.
        private static readonly byte[] key = DeriveKey();

        private static byte[] DeriveKey()
        {
            // PBKDF2 over a fixed passphrase and salt with 1000 iterations gives the same 32-byte
            // AES-256 key in every run, so passwords stored earlier still decrypt.
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes("FileShuffler folder password", Encoding.UTF8.GetBytes("FileShuffler"), 1000))
            {
                return derive.GetBytes(32);
            }
        }

        public static string Encrypt(string plain)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // A fresh IV for each call makes two encryptions of the same password differ;
                // Decrypt reads the IV back from the front of the stored bytes.
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] data = Encoding.UTF8.GetBytes(plain);
                    // With the default CBC mode and PKCS7 padding, the cipher text is a whole
                    // number of 16-byte blocks. An empty password still yields one block, so 16 IV
                    // bytes plus 16 give 32 bytes, or 44 base64 characters.
                    byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    byte[] stored = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(stored, 0);
                    cipher.CopyTo(stored, aes.IV.Length);
                    return Convert.ToBase64String(stored);
                }
            }
        }

        public static string Decrypt(string encrypted)
        {
            // Text that is not base64 throws FormatException here.
            byte[] stored = Convert.FromBase64String(encrypted);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = new byte[16];
                // The first 16 bytes are the IV that Encrypt wrote, one AES block long. Input
                // shorter than 16 bytes makes this copy throw.
                Array.Copy(stored, iv, 16);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // A wrong key or altered bytes usually surface as a CryptographicException
                    // from the padding check.
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(stored, 16, stored.Length - 16));
                }
            }
        }
    }
}
