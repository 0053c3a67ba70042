using System;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Threading;
using PSQueueNet.RemoteCommunication;

namespace Brarenix.DraneVel.RemoteCommunications
{
    /// <summary>
    /// Keeps information of the remote VPM
    /// </summary>
    public class RemoteVPMInfo : IRemoteVPMInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteVPMInfo" /> class.
        /// </summary>
        public RemoteVPMInfo()
        {
            // Until Load or a caller sets it, an unreachable VPM counts as remote.
            IsLocalCache = false;
        }

        /// <summary>
        /// Gets or sets the VPM Information
        /// </summary>
        /// <value>The vpm info.</value>
        public VPMInfo Info { get; set; }

        /// <summary>
        /// Gets or sets the MEX address.
        /// </summary>
        /// <value>The mex address.</value>
        public Uri Address { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is local.
        /// </summary>
        public bool IsLocal
        {
            get
            {
                // Live information wins. The cached flag is used only while Info is null.
                if (Info != null)
                    return (Info.MachineID == RemoteVPMList.Instance.MachineID);
                return IsLocalCache;
            }
        }

        /// <summary>
        /// Gets the name of the VPM.
        /// </summary>
        public string VPMName
        {
            get
            {
                if (Info != null)   // It will be null if it is not active yet
                    return Info.DisplayName;
                // The cached name comes from the persistent store when the VPM did not answer
                // during loading.
                return CachedVPMName;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is local.
        /// </summary>
        public bool IsLocalCache { get; set; }

        /// <summary>
        /// Gets or sets the name of the cached VPM.
        /// </summary>
        public string CachedVPMName { get; set; }

        /// <summary>
        /// Gets the full name of the queue.
        /// </summary>
        /// <param name="queueName">Name of the queue.</param>
        /// <returns>The full queue name</returns>
        public string QueueDisplayName(string queueName)
        {
            // An inactive VPM yields an empty string rather than a partial name.
            if (Info == null)   // It will be null if it is not active yet
                return string.Empty;
            return queueName + " - " + this.VPMName;
        }

        /// <summary>
        /// Updates the virtual printer information to keep
        /// the virtual printer up to date
        /// </summary>
        /// <returns>true if the info was updated correctly</returns>
        public bool UpdateInformation()
        {
            RemoteVPMCommunicator communicator = new RemoteVPMCommunicator();
            VPMInfo newInfo = null;
            // A failed query leaves the previous Info untouched.
            if (communicator.QueryVPMInfo(Address, out newInfo))
            {
                Info = newInfo;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Sends the job over to the remote VPMs
        /// </summary>
        /// <param name="jobFile">Full path to the spool file to transfer over the wire.</param>
        /// <param name="queue">The queue to which the job will be submitted into the VPM</param>
        /// <returns>true if successful</returns>
        public bool SendJob(string jobFile, string queue)
        {
            // IsLocal is read once here. A local VPM gets six attempts with 5 seconds between
            // them, which is up to 25 seconds of waiting plus each attempt's timeouts. A remote
            // VPM gets a single attempt.
            int maxRetries = IsLocal ? 6 : 1;

            int tries = 1;
            RemoteVPMCommunicator communicator = new RemoteVPMCommunicator();
            bool success = false;
            while (!success && tries <= maxRetries)
            {
                if (tries > 1)
                {
                    // Wait a bit, this is mostly for virtual printers that are starting up
                    Thread.Sleep(TimeSpan.FromSeconds(5));
                }

                // Missing Info is fetched again before each attempt, so a VPM that starts up
                // between tries can still receive the job.
                if (Info != null || UpdateInformation())
                    success = communicator.SendJob(jobFile, this, queue);

                ++tries;
            }

            return success;
        }
        
        /// <inheritdoc />
        public bool CanPrint
        {
            get
            {
                if (Info != null)
                {
                    foreach (var queue in Info.QueueList)
                    {
                        if (queue.CanPrint)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <inheritdoc />
        public bool CanCut
        {
            get
            {
                if (Info != null)
                {
                    foreach (var queue in Info.QueueList)
                    {
                        if (queue.CanCut)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <inheritdoc />
        public void GetQueueList(out StringCollection queues, bool fetchPrintProducts, bool fetchCutProducts)
        {
            queues = new StringCollection();
            if(Info != null)
            {
                foreach(var queue in Info.QueueList)
                {
                    // A queue that can both cut and print appears only once, even when both flags
                    // are set.
                    if ( (fetchCutProducts && queue.CanCut) || (fetchPrintProducts && queue.CanPrint) )
                        queues.Add(this.QueueDisplayName(queue.Name));
                }
            }
        }

        /// <inheritdoc />
        public bool GetCutterFromQueueName(string queueName, out string cutter)
        {
            cutter = null;
            if (Info == null)
                return false;
            foreach (var queue in Info.QueueList)
            {
                // This is an ordinal, case-sensitive match. The first queue with the name wins,
                // and true is returned even when its cutter name is null.
                if(string.Equals(queue.Name, queueName))
                {
                    cutter = queue.CutterName;
                    return true;
                }
            }
            return false;
        }
    }
}
