/*
 * Loads a rule's source folders from the folders table and talks to their servers. FTPQuery lists
 * an FTP directory. GenerateSftpFingerPrint reads an SFTP host key and saves it to the folder's
 * row, so later WinSCP sessions can check the host.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using WinSCP;

namespace FileShuffler
{
    /// <summary>A watched source folder of a rule (table folders): local, UNC, ftp:// or sftp://.</summary>
    public class Folder
    {
        public int Id { get; set; }
        public int Rule_id { get; set; }
        public string Path { get; set; }
        public string Username { get; set; }
        /// <summary>Stored encrypted (DbManager.Encrypt).</summary>
        public string Password { get; set; }
        public string SshHostKeyFingerprint { get; set; }
        public string PrivateKeyFile { get; set; }
        public bool IncudeSubFolders { get; set; }

        private static List<Folder> Read(DataTable table)
        {
            // The string casts rely on the schema's NOT NULL columns. include_subfolders is stored
            // as an integer, and any non-zero value means true.
            return table.Rows.Cast<DataRow>().Select(row => new Folder
            {
                Id = Convert.ToInt32(row["id"]),
                Rule_id = Convert.ToInt32(row["rule_id"]),
                Path = (string)row["path"],
                Username = (string)row["username"],
                Password = (string)row["password"],
                SshHostKeyFingerprint = (string)row["ssh_host_key_fingerprint"],
                PrivateKeyFile = (string)row["private_key_file"],
                IncudeSubFolders = Convert.ToInt32(row["include_subfolders"]) != 0
            }).ToList();
        }

        public static List<Folder> GetForRule(int rule_id)
        {
            return Read(DbManager.Query("SELECT * FROM folders WHERE rule_id = @rule_id ORDER BY id", "@rule_id", rule_id));
        }

        /// <summary>The folders of the active automated rules, a rule's folders together.</summary>
        public static List<Folder> GetAutomatedActiveFolders()
        {
            // Ordering by rule_id first keeps each rule's folders next to each other, in id order
            // within a rule.
            return Read(DbManager.Query("SELECT folders.* FROM folders JOIN rules ON rules.id = folders.rule_id "
                + "WHERE rules.active = 1 AND rules.mode = 'automated' ORDER BY folders.rule_id, folders.id"));
        }

        public static void UpdateFingerprint(int folder_id, string fingerprint)
        {
            DbManager.Execute("UPDATE folders SET ssh_host_key_fingerprint = @fingerprint WHERE id = @id", "@fingerprint", fingerprint, "@id", folder_id);
        }

        /// <summary>The file names in an FTP folder, read with this folder's user name.</summary>
        public List<string> FTPQuery(string path, string password)
        {
            // Adding the slash makes the path end the same way whether or not it was stored with
            // one.
            if (!path.EndsWith("/")) path += "/";
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(path);
            // With no user name, no credentials are set and FtpWebRequest logs in anonymously. The
            // password comes in as a parameter because the Password property holds the encrypted
            // form.
            if (Username != "")
            {
                request.Credentials = new NetworkCredential(Username, password);
            }
            request.Method = WebRequestMethods.Ftp.ListDirectory;

            List<string> names = new List<string>();
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                string name;
                // Reads one name per line and stops at the end of the stream or at the first empty
                // line.
                while (!string.IsNullOrEmpty(name = reader.ReadLine()))
                {
                    names.Add(name);
                }
            }
            return names;
        }

        /// <summary>Fetches the SFTP server's host key fingerprint and stores it here and in the database.</summary>
        public void GenerateSftpFingerPrint()
        {
            Uri uri = new Uri(Path);
            using (Session session = new Session())
            {
                // Scanning needs no password, only host, port and user name. The port is mapped
                // from -1 to 0 as in Checksum, and "SHA-256" picks the fingerprint type.
                SshHostKeyFingerprint = session.ScanFingerprint(new SessionOptions
                {
                    Protocol = Protocol.Sftp,
                    HostName = uri.Host,
                    PortNumber = Math.Max(uri.Port, 0),
                    UserName = Username
                }, "SHA-256");
            }
            // The fingerprint is saved by Id, so the folder must have come from the database for
            // its row to change.
            UpdateFingerprint(Id, SshHostKeyFingerprint);
        }
    }
}
