using System;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using PSQueueNet.RemoteCommunication;

namespace Brarenix.DraneVel.RemoteCommunications
{
    /// <summary>
    /// Handles the remote communication of sending the spools and remoting them to the VPM
    /// </summary>
    /// <remarks>Contains the data for one connection</remarks>
    internal class RemoteVPMCommunicator
    {
        /// <summary>
        /// Initializes a new instance of the RemoteCommunicator class.
        /// </summary>
        public RemoteVPMCommunicator() { }

        /// <summary>
        /// Sends the job over to the remote VPM
        /// </summary>
        /// <param name="jobFile">Full path to the spool file to transfer over the wire.</param>
        /// <param name="queueName">The queue to which the job will be submitted into the VPM</param>
        /// <returns>true if successful</returns>
        public bool SendJob(string jobFile, IRemoteVPMInfo remoteInfo, string queueName)
        {
            Func<IRemoteConnection, bool> action = (remoteConnection) =>
            {
                // Only RemoteVPMInfo instances upload. For any other implementation the action
                // returns true without sending anything.
                if (remoteInfo is RemoteVPMInfo)
                {
                    var info = remoteInfo as RemoteVPMInfo;
                    // Info carries the ID used as the encryption key, so a VPM that has not
                    // answered yet cannot upload.
                    if (info.Info == null) return false;

                    using (FileStream fileStream = new FileStream(jobFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 64 * 1024))
                    {
                        MD5 theHash = MD5.Create();
                        
                        // Get the file contents needed for the server to verify the file
                        int buffsize = 1024 * 1024 * 10;
                        byte[] buffer = new byte[buffsize];
                        // The checksum covers only this one read. That is at most 10 MiB
                        // (10,485,760 bytes), and Read may return fewer.
                        int bytesRead = fileStream.Read(buffer, 0, buffsize);
                        // This rewinds the stream so the upload sends the file from its first
                        // byte, not from after the hashed block.
                        fileStream.Position = 0;

                        // Create the metadata for the file upload
                        FileUploadMetadata meta = new FileUploadMetadata();
                        meta.QueueName = queueName;
                        meta.FileName = Path.GetFileName(jobFile);
                        meta.Checksum = Convert.ToBase64String(theHash.ComputeHash(buffer, 0, bytesRead));
                        // The checksum is used both as the IV source and as the encrypted payload.
                        meta.FileInfo = CreateFileInfoString(info.Info.ID.ToString(), meta.Checksum, meta.Checksum);

                        // Prepare the file to be sent
                        FileUpload file = new FileUpload();
                        file.Metadata = meta;
                        file.FileStream = fileStream;

                        // Send the file
                        remoteConnection.UploadFile(file);
                    }
                }

                // Success
                return true;
            };

            // Uploads get 20 minutes. Info and page size queries get 10 seconds.
            return ConnectAndDoAction(new EndpointAddress(remoteInfo.Address), action, new TimeSpan(0,20,0));
        }

        /// <summary>
        /// Gets the virtual printer information
        /// </summary>
        /// <param name="mexAddress">The mex endpoint of the server</param>
        /// <param name="info">The returned vpm information</param>
        /// <returns>If it was successful in getting the info</returns>
        public bool QueryVPMInfo(Uri mexAddress, out VPMInfo info)
        {
            VPMInfo myInfo = new VPMInfo();
            Func<IRemoteConnection, bool> action = (remoteConnection) =>
            {
                // Whatever GetVPMInfo returns, including null, is passed out as success.
                myInfo = remoteConnection.GetVPMInfo();
                return true;
            };

            if (ConnectAndDoAction(new EndpointAddress(mexAddress), action, new TimeSpan(0, 0, 10)) == true)
            {
                info = myInfo;
                return true;
            }
            
            info = null;
            return false;
        }

        
        /// <summary>
        /// Creates the vpm channel factory.
        /// </summary>
        /// <param name="mexAddress">The MEX address of the remote VPM.</param>
        /// <param name="factory">The created channel factory.</param>
        /// <param name="sendTimeout">The send timeout for the connection.</param>
        /// <returns>If successful and able to create the factory.</returns>
        static bool CreateChannelFactory(EndpointAddress mexAddress,
                                       ref ChannelFactory<IRemoteConnection> factory,
                                       TimeSpan sendTimeout)
        {
            // Resolve contacts the MEX endpoint and throws on network failure. ConnectAndDoAction
            // catches that.
            ServiceEndpointCollection coll = MetadataResolver.Resolve(typeof(IRemoteConnection), mexAddress);
            // Anything other than exactly one resolved endpoint counts as failure, and the factory
            // stays unset.
            if (coll.Count != 1)
                return false; //Something is wrong

            // The timeout is set on the resolved binding before the factory is built from it.
            coll[0].Binding.SendTimeout = sendTimeout;
            factory = new ChannelFactory<IRemoteConnection>(coll[0].Binding, coll[0].Address);


            return true;
        }

        /// <summary>
        /// Connects to a PSQueue.Net VPM, and does the action
        /// </summary>
        /// <param name="mexAddress">The mex address of the remote VPM server.</param>
        /// <param name="action">The service action to complete.</param>
        /// <param name="sendTimeout">The timeout used to cancel the operation.</param>
        /// <returns>If the operation was successful.</returns>
        public static bool ConnectAndDoAction(EndpointAddress mexAddress, Func<IRemoteConnection, bool> action, TimeSpan sendTimeout)
        {
            bool success = false;
            try
            {
                ChannelFactory<IRemoteConnection> factory = null;
                // When no factory is created it stays null, so CreateChannel throws and the catch
                // below turns that into false.
                CreateChannelFactory(mexAddress, ref factory, sendTimeout);
                IRemoteConnection connection = factory.CreateChannel();

                // If channel setup is ok, send the Job
                if (connection != null)
                {
                    // The action's own result is returned. If the action throws, the exception is
                    // logged like a connection error and the result is false.
                    success = action(connection);
                    if (connection is IClientChannel)
                        ((IClientChannel)connection).Close();
                }
                factory.Close();
            }
            catch (Exception ex)
            {
                // Only the message reaches an attached debugger. Nothing is rethrown.
                System.Diagnostics.Debugger.Log(1, "CommunicationException", ex.Message);
            }

            return success;
        }

        /// <summary>
        /// Creates the file information string.
        /// </summary>
        /// <param name="key">The secret key (the GUID of the remote VPM)</param>
        /// <param name="initalVector">The initial vector generated by the MD5 hash of the checksum</param>
        /// <param name="fileData">The data to encrypt</param>
        /// <returns>The file information string</returns>
        private string CreateFileInfoString(string key, string initalVector, string fileData)
        {
            // Example: a 24-character checksum C gives "24:" + C + the current date and time in
            // the current culture.
            string originalString = fileData.Length + ":" + fileData + DateTime.Now.ToString();
            byte[] encrypted;
            // Create an AesCryptoServiceProvider object
            // with the specified key and IV.
            using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
            {
                // Resize cuts longer input to 16 bytes and pads shorter input with zeros, which
                // gives an AES-128 key.
                byte[] key128bit = Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(key)));
                Array.Resize(ref key128bit, 16);
                aesAlg.Key = key128bit;
                // A Base64 MD5 checksum is 24 characters long, so the IV is the UTF-8 bytes of its
                // first 16 characters.
                byte[] iv128bit = Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(initalVector)));
                Array.Resize(ref iv128bit, 16);
                aesAlg.IV = iv128bit;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key,
                                                                    aesAlg.IV);
                // Create the streams used for encryption.
                using (MemoryStream memory = new MemoryStream())
                {
                    using (CryptoStream stream = new CryptoStream(memory, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter writer = new StreamWriter(stream))
                        {
                            writer.Write(originalString);
                        }
                        // This is read after the writer's dispose, which closes the CryptoStream
                        // and writes the final padded block. Reading earlier would leave that
                        // block out.
                        encrypted = memory.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return Convert.ToBase64String(encrypted);
        }
    }
}
