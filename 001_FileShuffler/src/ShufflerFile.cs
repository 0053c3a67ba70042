using System;
using System.Collections.Generic;

namespace FileShuffler
{
    /// <summary>
    /// Describes a local or remote file together with the credentials needed to reach it.
    /// </summary>
    public class ShufflerFile
    {
        /// <summary>
        /// Leaves every property at its default, including a null pdfSpltFiles list and null
        /// strings.
        /// </summary>
        public ShufflerFile()
        {
        }

        public ShufflerFile(string filename, string user, string pass, string private_key_file)
        {
            Filename = filename;
            RenameToFilename = "";
            Username = user;
            Password = pass;
            if (Filename.ToLower().StartsWith("ftp") || Filename.ToLower().StartsWith("sftp") || Filename.ToLower().StartsWith("http") || Filename.ToLower().StartsWith("https"))
            {
                IsRemote = true;
            }
            else
            {
                IsRemote = false;
            }
            pdfSpltFiles = new List<string>(); ;
            IsPDFSplit = false;
            pdfPageCount = 0;
            SshHostKeyFingerprint = "";
            this.PrivateKeyFile = private_key_file;
            // Equals DateTime.MinValue, meaning no modification date is known.
            ModifiedDate = new DateTime();
        }

        public ShufflerFile(string filename, string user, string pass, string sshHostKeyFingerprint, string private_key_file, DateTime modDate)
        {
            Filename = filename;
            RenameToFilename = "";
            Username = user;
            Password = pass;
            if (Filename.ToLower().StartsWith("ftp") || Filename.ToLower().StartsWith("sftp") || Filename.ToLower().StartsWith("http") || Filename.ToLower().StartsWith("https"))
            {
                IsRemote = true;
            }
            else
            {
                IsRemote = false;
            }
            pdfSpltFiles = new List<string>(); ;
            IsPDFSplit = false;
            pdfPageCount = 0;
            SshHostKeyFingerprint = sshHostKeyFingerprint;
            this.PrivateKeyFile = private_key_file;
            ModifiedDate = modDate;
        }

        /// <summary>
        /// Local or Remote file name
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// New Filename of remote file
        /// </summary>
        public string RenameToFilename { get; set; }

        /// <summary>
        /// Username of remote file
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password of remote file
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Date modified of file
        /// </summary>
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// sshHostKeyFingerprint of remote file
        /// </summary>
        public string SshHostKeyFingerprint { get; set; }

        /// <summary>
        /// Private Key File of remote file
        /// </summary>
        public string PrivateKeyFile { get; set; }

        /// <summary>
        /// Is remote file
        /// </summary>
        public bool IsRemote { get; set; }

        /// <summary>
        /// Is PDF Split
        /// </summary>
        public bool IsPDFSplit { get; set; }

        /// <summary>
        /// List of split pdfs
        /// </summary>
        public List<string> pdfSpltFiles { get; set; }

        /// <summary>
        /// Page count of the pdf
        /// </summary>
        public int pdfPageCount { get; set; }

        /// <summary>
        /// Compare to another ShufflerFile
        /// </summary>
        /// <param name="sf">ShufflerFile object to compare to</param>
        /// <returns>True if objects are equalivant, false otherwise</returns>
        public bool Equals(ShufflerFile sf)
        {
            // This is an overload, not an override of Object.Equals, so List.Contains and LINQ
            // still compare references. Only Filename, Username and Password are compared, and a
            // null sf throws.
            if (Filename != sf.Filename)
            {
                return false;
            }

            if (Username != sf.Username)
            {
                return false;
            }

            if (Password != sf.Password)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Merge 2 ShufflerFile lists
        /// </summary>
        /// <param name="shufflerFiles1">First Shuffler File list</param>
        /// <param name="shufflerFiles2">Second Shuffler File list</param>
        /// <returns>A merged combination of both lists</returns>
        static public List<ShufflerFile> Merge(List<ShufflerFile> shufflerFiles1, List<ShufflerFile> shufflerFiles2)
        {
            // If either list is empty, the other list itself is returned, not a copy.
            if (shufflerFiles1.Count == 0)
            {
                return shufflerFiles2;
            }
            else if (shufflerFiles2.Count == 0)
            {
                return shufflerFiles1;
            }

            // This is the first list itself, so the caller's first list gains the added entries.
            List<ShufflerFile> mergedList = shufflerFiles1;

            foreach (ShufflerFile sf1 in shufflerFiles2)
            {
                bool found = false;
                // mergedList grows as entries are added, so a repeat within the second list is
                // added only once. Repeats already present in the first list stay.
                foreach (ShufflerFile sf2 in mergedList)
                {
                    if (sf2.Equals(sf1))
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    mergedList.Add(sf1);
                }
            }
            return mergedList;
        }

        /// <summary>
        /// Intersect 2 ShufflerFile lists
        /// </summary>
        /// <param name="shufflerFiles1">First Shuffler File list</param>
        /// <param name="shufflerFiles2">Second Shuffler File list</param>
        /// <returns>Intersection of both lists</returns>
        static public List<ShufflerFile> Intersect(List<ShufflerFile> shufflerFiles1, List<ShufflerFile> shufflerFiles2)
        {
            List<ShufflerFile> returnVal = new List<ShufflerFile>();
            // Keeps first-list order, and keeps each first-list repeat that has a match in the
            // second list.
            foreach (ShufflerFile sf1 in shufflerFiles1)
            {
                bool found = false;
                foreach (ShufflerFile sf2 in shufflerFiles2)
                {
                    if (sf2.Equals(sf1))
                    {
                        found = true;
                    }
                }

                if (found)
                {
                    returnVal.Add(sf1);
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Convert a string list to ShufflerFile remote files
        /// </summary>
        /// <param name="files">String list</param>
        /// <returns>ShufflerFile remote file list</returns>
        static public List<ShufflerFile> ToRemoteFiles(string[] files)
        {
            List<ShufflerFile> shufflerFileFiles = new List<ShufflerFile>();
            for (int i = 0; i < files.Length; i++)
            {
                // Credentials, host fingerprint and key file are empty. IsRemote still follows
                // each name's prefix, so plain local paths come out not remote.
                shufflerFileFiles.Add(new ShufflerFile(files[i], "", "", ""));
            }

            return shufflerFileFiles;
        }
    }
}
