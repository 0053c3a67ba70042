using System;
using ClrInterface;
using System.Collections.Specialized;
using Brarenix.DraneVel.Common;
using Brarenix.DraneVel.Properties;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.ServiceModel;
using PSQueueNet.RemoteCommunication;
using System.Globalization;

namespace Brarenix.DraneVel.RemoteCommunications
{
    /// <summary>
    /// Helper class for generating remote spoolers from the spool directory
    /// </summary>
    internal class NetSpoolerHelper
    {
        /// <summary>
        /// Interrogates a RVPM for its page size
        /// </summary>
        /// <param name="actionEvt">Clr action event - InData -> [0] = VPM name, OutData -> [width, height, xSteps, ySteps]</param>
        /// <returns>true if successful</returns>
        public static bool InterrogatePageSize(ClrActionEvent actionEvt)
        {
            StringCollection inData = actionEvt.GetInData();

            // An empty input gives false and leaves the out data unset.
            if (inData.Count > 0)
            {
                string queueName;
                IRemoteVPMInfo vpm;
                // Passing true refreshes the matched VPM's information after its queue name is
                // found.
                if (RemoteVPMList.Instance.GetVPMAndQueueFromDisplayName(inData[0], out vpm, out queueName, true) == false)
                    return false;

                double width = 0;
                double height = 0;
                double xSteps = 1;
                double ySteps = 1;

                Func<IRemoteConnection, bool> action = (remoteConnection) =>
                {
                    // Only a return code of 1 counts as success. Any other value makes this method
                    // return false.
                    return (remoteConnection.InterrogatePageSize(queueName, out width, out height, out xSteps, out ySteps) == 1);
                };

                // Page size queries get 10 seconds. Uploads elsewhere get 20 minutes.
                if (RemoteVPMCommunicator.ConnectAndDoAction(new EndpointAddress(vpm.Address), action, new TimeSpan(0, 0, 10)) == false)
                    return false;

                StringCollection outData = new StringCollection();
                // Invariant culture keeps the decimal separator a period, so 210.5 is never
                // written as "210,5" on a machine with a comma locale.
                outData.Add(width.ToString(CultureInfo.InvariantCulture));
                outData.Add(height.ToString(CultureInfo.InvariantCulture));
                outData.Add(xSteps.ToString(CultureInfo.InvariantCulture));
                outData.Add(ySteps.ToString(CultureInfo.InvariantCulture));
                actionEvt.SetOutData(outData);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prepares the job and passes it to the remote VPM
        /// </summary>
        /// <param name="actionEvt">The clr action associated with the job</param>
        /// <returns>true</returns>
        public static bool PrepareAndSendJob(ClrActionEvent actionEvt)
        {
            StringCollection parameters = actionEvt.GetInData();

            // Four values are needed: the job folder, the display name, the attribute text and the
            // parent window handle.
            if (parameters.Count > 3)
            {
                GenericActionWindow gaw = new GenericActionWindow(() =>
                {
                    if (PrepareAndSendSpool(parameters[0], parameters[1], parameters[2]) == true)
                    {
                        if (actionEvt.m_onSuccess != null)
                            actionEvt.m_onSuccess(); return true;
                    }
                    if (actionEvt.m_onError != null)
                        actionEvt.m_onError();
                    return false;

                }, true, LocalizationManager.Instance.LocalizeString(Properties.Resources.SPOOLING),
                LocalizationManager.Instance.LocalizeString(Properties.Resources.SENDING_JOB), LocalizationManager.Instance.LocalizeString(Properties.Resources.CONNECTION_ERROR));
                BrarenixInteropHelper.SetParent(parameters[3], gaw, null);
                gaw.ShowDialog();
            }
            // This always returns true. The outcome is reported only through the success and error
            // callbacks.
            return true;
        }

        /// <summary>
        /// Prepares the spool of the job and passing of job to remote VPM
        /// </summary>
        /// <param name="jobFolder">The unprocessed job data</param>
        /// <param name="displayName">The remote VPM's display name</param>
        /// <param name="attributeDescription">A list of attributes that describes the job</param>
        /// <returns>true only if the job was passed to the remote VPM</returns>
        static bool PrepareAndSendSpool(string jobFolder, string displayName, string attributeDescription)
        {
            // Create spool.xml in the job folder
            using (StreamWriter xmlWriter = File.CreateText(Path.Combine(jobFolder, "Spool.xml")))
            {
                // Spool.xml has to exist before CreateFromDirectory runs, so that it ends up in
                // the archive.
                xmlWriter.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                // attributeDescription is written raw inside the start tag, so it must already be
                // well-formed, escaped attribute text.
                xmlWriter.WriteLine("<spool " + attributeDescription + ">");
                xmlWriter.WriteLine("\t<files>");
                // Add all of the spools to spool.xml
                string[] spoolFiles = Directory.GetFiles(Path.Combine(jobFolder, "Spool"), "*.spl", SearchOption.TopDirectoryOnly);
                foreach (string spoolFile in spoolFiles)
                {
                    // Only .spl files directly inside the Spool subfolder are listed. An empty
                    // folder gives an empty files element.
                    xmlWriter.WriteLine("\t\t<file name=\"" + SecurityElement.Escape(Path.GetFileName(spoolFile)) + "\"/>");
                }
                xmlWriter.WriteLine("\t</files>");
                xmlWriter.WriteLine("</spool>");
            }

            // The archive is a sibling of the job folder, not inside it, so zipping never picks up
            // the archive itself.
            string newspz = jobFolder + ".spz";
            int tries = 0;
            Random rnd = new Random();
            // If ten random names are also taken, the job is abandoned and the folder is left in
            // place.
            while (File.Exists(newspz))
            {
                ++tries;
                if (tries > 10)
                    return false;
                newspz = jobFolder + rnd.Next() + ".spz";
            }

            // Zip the job folder, then delete the job folder, and pass the file
            ZipFile.CreateFromDirectory(jobFolder, newspz, CompressionLevel.Fastest, false);
            // The folder is removed before sending, so from here on the archive is the only copy
            // of the job.
            Directory.Delete(jobFolder, true);

            bool ret = false;

            IRemoteVPMInfo remoteInfo = null;
            string queueName;
            if(RemoteVPMList.Instance.GetVPMAndQueueFromDisplayName(displayName, out remoteInfo, out queueName, true) == true)
                ret = remoteInfo.SendJob(newspz, queueName);


            // The archive is deleted whether or not the send succeeded.
            File.Delete(newspz);
            return ret;
        }
    }
}
