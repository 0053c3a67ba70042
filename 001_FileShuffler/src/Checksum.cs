/*
 * Produces, for one source file, a local path that can be read, a SHA-256 hash of its contents and
 * a modified time. Calculate first removes any earlier download, then fetches a remote file, over
 * SFTP through WinSCP or through WebClient for other schemes, and hashes the local result. The
 * download stays on disk until the next Calculate or Cleanup, so callers read Filename in between.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using WinSCP;

namespace FileShuffler
{
    /// <summary>
    /// The local copy of one source file, its hash and its modified date. A remote (FTP or SFTP)
    /// file is downloaded into the temp folder with the file's credentials; Cleanup deletes that copy.
    /// </summary>
    public class Checksum
    {
        private string downloadFolder;

        /// <summary>Local path of the file: the source itself, or the downloaded copy.</summary>
        public string Filename { get; set; }
        /// <summary>SHA-256 of the contents, hex.</summary>
        public string Hash { get; set; }
        public DateTime FileModified { get; set; }

        public void Calculate(ShufflerFile file, string tempPath)
        {
            // Removing the previous download here lets one Checksum be reused for file after file
            // without leaving copies behind.
            Cleanup();
            Filename = file.Filename;
            FileModified = file.ModifiedDate;
            if (file.IsRemote)
            {
                Uri uri = new Uri(file.Filename);
                string remotePath = Uri.UnescapeDataString(uri.AbsolutePath);
                // Ten random lower-case letters give each download its own folder, so the copy
                // keeps the remote file name without clashing with other files in tempPath.
                downloadFolder = Path.Combine(tempPath, ProcessedFile.RandomString(10, true));
                Directory.CreateDirectory(downloadFolder);
                Filename = Path.Combine(downloadFolder, Path.GetFileName(remotePath));
                if (uri.Scheme == "sftp")
                {
                    using (Session session = new Session())
                    {
                        // System.Uri knows no default port for sftp, so Port is -1 when the URI
                        // names none; Math.Max turns that into 0, which WinSCP takes as the
                        // protocol's default port.
                        session.Open(new SessionOptions
                        {
                            Protocol = Protocol.Sftp,
                            HostName = uri.Host,
                            PortNumber = Math.Max(uri.Port, 0),
                            UserName = file.Username,
                            Password = file.Password,
                            SshPrivateKeyPath = file.PrivateKeyFile,
                            SshHostKeyFingerprint = file.SshHostKeyFingerprint
                        });
                        // GetFileToDirectory keeps the remote name, so the copy lands at the
                        // Filename built above.
                        session.GetFileToDirectory(remotePath, downloadFolder);
                    }
                }
                else
                {
                    NetworkCredential credential = new NetworkCredential(file.Username, file.Password);
                    using (WebClient client = new WebClient { Credentials = credential })
                    {
                        client.DownloadFile(uri, Filename);
                    }
                    // Only FTP asks the server for a time stamp after the download; every other
                    // remote file, SFTP included, keeps the ShufflerFile's date.
                    if (uri.Scheme == "ftp")
                    {
                        FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
                        request.Credentials = credential;
                        request.Method = WebRequestMethods.Ftp.GetDateTimestamp;
                        using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                        {
                            FileModified = response.LastModified;
                        }
                    }
                }
            }
            else
            {
                // A local file's date is read from the disk, in local time, and replaces the
                // ShufflerFile's date.
                FileModified = File.GetLastWriteTime(Filename);
            }

            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = File.OpenRead(Filename))
            {
                // BitConverter gives dash-separated upper-case pairs; removing the dashes and
                // lowering the case gives 64 hex characters, so bytes 0A FF become "0aff".
                Hash = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>Deletes the downloaded copy, if there is one.</summary>
        public void Cleanup()
        {
            if (downloadFolder != null && Directory.Exists(downloadFolder))
            {
                Directory.Delete(downloadFolder, true);
            }
            // Clearing the field makes a second Cleanup, or the one at the start of Calculate, do
            // nothing.
            downloadFolder = null;
        }
    }
}
