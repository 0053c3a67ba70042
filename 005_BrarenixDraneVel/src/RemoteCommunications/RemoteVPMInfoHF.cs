/*
 * Reads a hot-folder spooler's description from a psqueue.xrl XML file at its address, and sends
 * jobs by writing them, encrypted, into one queue's hot folder. UpdateInformation has to run
 * first: it fills QueueList, QueueID and VPMName, and SendJob, the queue queries and IsLocal read
 * only that state. A job is written to the hot folder of the queue with the matching name. The
 * file gets a new GUID as its name and the .spe extension, and it is encrypted with a key derived
 * from QueueID and the queue name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Brarenix.DraneVel.RemoteCommunications
{
    /// <summary>
    /// Handles the hotfolder spooler used by High Frequency (deprecated)
    /// </summary>
    public class RemoteVPMInfoHF : IRemoteVPMInfo
    {
        // Queue information
        class Queue
        {
            /// <summary>
            /// One entry from the Queues element. Name is matched against the queue names callers
            /// pass, and HotFolder is the folder under Address that receives jobs.
            /// </summary>
            public string Printer { get; set; }

            public string Cutter { get; set; }

            public string Name { get; set; }

            public string HotFolder { get; set; }

            public bool CanCut
            {
                get
                {
                    // A cutter counts only when it is set and is not "None" in any casing, so both
                    // "none" and an empty value give false.
                    return (!string.IsNullOrEmpty(Cutter) && (string.Compare(Cutter, "None", true) != 0));
                }
            }

            /// <summary>
            /// Returns true if the queue can print.
            /// </summary>
            public bool CanPrint
            {
                get
                {
                    // Printers follow the same rule: "Null Printer", compared ignoring case, means
                    // the queue cannot print.
                    return (!string.IsNullOrEmpty(Printer) && (string.Compare(Printer, "Null Printer", true) != 0));
                }
            }
        }

        #region IRemoteVPMInfo Members

        /// <inheritdoc />
        public Uri Address { get; set; }

        /// <inheritdoc />
        public bool IsLocal
        {
            get
            {
                // Compares the Queue_ID read by UpdateInformation with the machine ID held by
                // RemoteVPMList. Before a successful load, QueueID is Guid.Empty.
                return (QueueID == RemoteVPMList.Instance.MachineID);
            }
        }
        #endregion

        /// <inheritdoc />
        public string VPMName { get; private set; }

        /// <summary>
        /// Gets the queue id.
        /// </summary>
        /// <value>The queue id.</value>
        private Guid QueueID { get; set; }

        /// <summary>
        /// Gets the queue list.
        /// </summary>
        private List<Queue> QueueList { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteVPMInfoHF" /> class.
        /// </summary>
        public RemoteVPMInfoHF()
        {
            // The list is created empty, so the queue queries work before any load and return
            // nothing.
            this.QueueList = new List<Queue>();
        }

        /// <summary>
        /// Updates the virtual printer information to keep
        /// the virtual printer up to date
        /// </summary>
        /// <returns>true if the info was updated correctly</returns>
        public bool UpdateInformation()
        {
            try
            {
                // The list is cleared first, so a failed load does not keep the queues from an
                // earlier load.
                this.QueueList.Clear();
                // Address.ToString() is used as a folder path, and the file is read directly from
                // that folder.
                var document = XDocument.Load(Path.Combine(Address.ToString(), "psqueue.xrl"));

                // First() throws InvalidOperationException when an element is missing, and new
                // Guid throws FormatException on a malformed ID. Both are caught below and turned
                // into false.
                this.QueueID = new Guid(document.Root.Descendants("Queue_ID").First().Value);

                var remoteAccess = document.Root.Descendants("REMOTEACCESS").First();

                // To keep in sync with the ID
                this.VPMName = remoteAccess.Descendants("AppName").First().Value + " - " + remoteAccess.Descendants("MachineName").First().Value;

                // Every child of Queues becomes one Queue. Each child must contain Printer,
                // Cutter, Queue_Name and HotFolder, or First() throws while AddRange enumerates
                // the query.
                var queueList = from item in remoteAccess.Elements("Queues").Elements()
                                select new Queue
                                { 
                                    Printer = item.Descendants("Printer").First().Value, 
                                    Cutter = item.Descendants("Cutter").First().Value,
                                    Name = item.Descendants("Queue_Name").First().Value,
                                    HotFolder = item.Descendants("HotFolder").First().Value
                                };
                this.QueueList.AddRange(queueList);
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (Exception ex)
                when
                (
                ex is IOException ||
                ex is UnauthorizedAccessException ||
                ex is System.Net.WebException ||
                ex is System.Xml.XmlException ||
                ex is FormatException
                )
            {
                // Only the listed exception types become false; any other exception reaches the
                // caller.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the job over to the remote VPM
        /// </summary>
        /// <param name="jobFile">Full path to the spool file to transfer over the wire.</param>
        /// <param name="queue">The queue to which the job will be submitted into the VPM</param>
        /// <returns>true if successful</returns>
        public bool SendJob(string jobFile, string queue)
        {
            // Check if queue exists
            var  queueList = from item in this.QueueList
                             where item.Name == queue
                             select item;

            // Names match with ordinal, case-sensitive equality, and an unknown queue fails before
            // anything is written to disk.
            if(queueList.Any() == false)
                return false;
            
            try
            {
                // Encrypt the file, and pass it to the hot folder
                var path = this.Address.LocalPath;
                // Leading slashes are removed because Path.Combine discards the earlier parts when
                // a later part is rooted, which would drop the Address path.
                var folder = queueList.First().HotFolder.TrimStart('/', '\\');
                // A new GUID for each job keeps file names unique, so FileMode.Create below does
                // not overwrite another job's file.
                var fileID = Guid.NewGuid();
                using (FileStream destStream = new FileStream(Path.Combine(path, folder, fileID.ToString() + ".spe"), FileMode.Create))
                {
                    using (RijndaelManaged rm = new RijndaelManaged())
                    {
                        // From here on, fileID holds QueueID, which is the password for key
                        // derivation; the file name was already fixed from the random GUID above.
                        fileID = QueueID;
                        // The salt is the queue name repeated ten times, e.g. queue "A" gives
                        // "AAAAAAAAAA". Rfc2898DeriveBytes needs at least 8 salt bytes, so an
                        // empty queue name throws ArgumentException, which is caught below.
                        Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(fileID.ToString(), Encoding.UTF8.GetBytes(String.Concat(Enumerable.Repeat<string>(queue, 10))));
                        // Key bytes are taken before IV bytes from the same generator. With
                        // RijndaelManaged's defaults of a 256-bit key and a 128-bit block, that is
                        // 32 bytes and then 16 bytes, and a reader must derive them in the same
                        // order.
                        using (CryptoStream cs = new CryptoStream(destStream, rm.CreateEncryptor(rfc.GetBytes(rm.KeySize / 8), rfc.GetBytes(rm.BlockSize / 8)), CryptoStreamMode.Write))
                        {
                            using (FileStream srcStream = new FileStream(jobFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                // Disposing the CryptoStream after the copy writes the final
                                // padded block, so the file is complete only once the using blocks
                                // end.
                                srcStream.CopyTo(cs);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
                when
                (
                ex is ArgumentException || 
                ex is ArgumentNullException || 
                ex is ArgumentOutOfRangeException || 
                ex is InvalidOperationException || 
                ex is IOException || 
                ex is System.Security.SecurityException || 
                ex is UnauthorizedAccessException
                )
            {
                return false;
            }
           
            return true;


        }

        #region IRemoteVPMInfo Members

        /// <inheritdoc />
        public string QueueDisplayName(string queueName)
        {
            // Joins the queue and VPM names, e.g. queue "Q1" on VPM "App - PC" gives "Q1 - App -
            // PC". RemoteVPMList strips the " - " + VPMName suffix to get the queue name back.
            return queueName + " - " + this.VPMName;
        }

        /// <inheritdoc />
        public void GetQueueList(out System.Collections.Specialized.StringCollection queues, bool fetchPrintProducts, bool fetchCutProducts)
        {
            queues = new System.Collections.Specialized.StringCollection();
            foreach (var queue in this.QueueList)
            {
                // A queue is listed when it matches either requested capability, so with both
                // flags false the list is empty.
                if ((fetchCutProducts && queue.CanCut) || (fetchPrintProducts && queue.CanPrint))
                    queues.Add(this.QueueDisplayName(queue.Name));
            }
        }

        /// <inheritdoc />
        public bool CanPrint
        {
            get
            {
                // Returns true as soon as any loaded queue can print, and false when no queues are
                // loaded.
                foreach (var queue in this.QueueList)
                {
                    if (queue.CanPrint)
                        return true;
                }
                return false;
            }
        }

        /// <inheritdoc />
        public bool CanCut
        {
            get
            {
                // Returns true as soon as any loaded queue can cut, and false when no queues are
                // loaded.
                foreach (var queue in this.QueueList)
                {
                    if (queue.CanCut)
                        return true;
                }
                return false;
            }
        }

        /// <inheritdoc />
        public bool GetCutterFromQueueName(string queueName, out string cutter)
        {
            cutter = null;
            foreach (var queue in QueueList)
            {
                if (string.Equals(queue.Name, queueName))
                {
                    // The first queue with exactly this name (case-sensitive) wins, and cutter
                    // stays null when nothing matches.
                    cutter = queue.Cutter;
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
