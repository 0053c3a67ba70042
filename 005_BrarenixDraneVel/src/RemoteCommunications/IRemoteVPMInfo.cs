using System;
using System.Collections.Specialized;

namespace Brarenix.DraneVel.RemoteCommunications
{
    /// <summary>
    /// A remote VPM (spooler) the host can send jobs to: a PSQueue.Net server or a hot folder
    /// </summary>
    public interface IRemoteVPMInfo
    {
        /// <summary>
        /// Gets or sets the address of the VPM (its MEX endpoint, or the hot folder share).
        /// </summary>
        Uri Address { get; set; }

        /// <summary>
        /// Gets a value indicating whether the VPM runs on this machine.
        /// </summary>
        bool IsLocal { get; }

        /// <summary>
        /// Gets the name of the VPM.
        /// </summary>
        string VPMName { get; }

        /// <summary>
        /// Gets a value indicating whether any queue of the VPM can print.
        /// </summary>
        bool CanPrint { get; }

        /// <summary>
        /// Gets a value indicating whether any queue of the VPM can cut.
        /// </summary>
        bool CanCut { get; }

        /// <summary>
        /// Gets the display name of a queue of this VPM.
        /// </summary>
        /// <param name="queueName">Name of the queue.</param>
        /// <returns>The display name</returns>
        string QueueDisplayName(string queueName);

        /// <summary>
        /// Updates the virtual printer information
        /// </summary>
        /// <returns>true if the info was updated correctly</returns>
        bool UpdateInformation();

        /// <summary>
        /// Sends the job over to the VPM
        /// </summary>
        /// <param name="jobFile">Full path to the spool file.</param>
        /// <param name="queue">The queue the job is submitted into</param>
        /// <returns>true if successful</returns>
        bool SendJob(string jobFile, string queue);

        /// <summary>
        /// Gets the display names of the queues that can print and/or cut.
        /// </summary>
        void GetQueueList(out StringCollection queues, bool fetchPrintProducts, bool fetchCutProducts);

        /// <summary>
        /// Gets the cutter of a queue.
        /// </summary>
        /// <returns>true if the queue was found</returns>
        bool GetCutterFromQueueName(string queueName, out string cutter);
    }
}
