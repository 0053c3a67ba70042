using System.ServiceModel;

namespace PSQueueNet.RemoteCommunication
{
    /// <summary>
    /// The service a PSQueue.Net VPM offers to remote clients
    /// </summary>
    [ServiceContract]
    public interface IRemoteConnection
    {
        /// <summary>
        /// Gets the information of the VPM and its queues.
        /// </summary>
        [OperationContract]
        VPMInfo GetVPMInfo();

        /// <summary>
        /// Gets the page size of a queue.
        /// </summary>
        /// <returns>1 if successful</returns>
        [OperationContract]
        int InterrogatePageSize(string queueName, out double width, out double height, out double xSteps, out double ySteps);

        /// <summary>
        /// Receives a job file (streamed) into the queue its metadata names.
        /// </summary>
        [OperationContract]
        void UploadFile(FileUpload file);
    }
}
