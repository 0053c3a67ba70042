// Stand-in for the remote VPM (PSQueue.Net spooler) service behind IRemoteConnection: it reports the
// queues its settings name, answers their page sizes and stores uploaded jobs per queue.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using PSQueueNet.RemoteCommunication;

namespace VpmServer
{
    public class QueueSettings
    {
        public RemoteQueueInfo Info;
        public double Width, Height, XSteps, YSteps;

        // "CanPrint=true;CanCut=false;CutterName=;Width=1371.6;Height=50000;XSteps=1;YSteps=1"
        public static QueueSettings Parse(string name, string text)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in text.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    values[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
            }
            Func<string, string> get = key => values.ContainsKey(key) ? values[key] : "";
            Func<string, double> num = key => get(key) == "" ? 0 : double.Parse(get(key), CultureInfo.InvariantCulture);
            return new QueueSettings
            {
                Info = new RemoteQueueInfo
                {
                    Name = name,
                    DisplayName = name,
                    CanPrint = get("CanPrint") == "true",
                    CanCut = get("CanCut") == "true",
                    CutterName = get("CutterName"),
                    CanSpool = true
                },
                Width = num("Width"),
                Height = num("Height"),
                XSteps = num("XSteps"),
                YSteps = num("YSteps")
            };
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class VpmService : IRemoteConnection
    {
        private readonly VPMInfo info = new VPMInfo();
        private readonly Dictionary<string, QueueSettings> queues = new Dictionary<string, QueueSettings>(StringComparer.InvariantCultureIgnoreCase);
        private readonly string spoolFolder;

        public VpmService(string displayName, Guid id, Guid machineID, string spoolFolder, IEnumerable<QueueSettings> queueSettings)
        {
            info.DisplayName = displayName;
            info.ID = id;
            info.MachineID = machineID;
            info.IsProductionSpooler = true;
            foreach (QueueSettings queue in queueSettings)
            {
                queues[queue.Info.Name] = queue;
                info.QueueList.Add(queue.Info);
            }
            this.spoolFolder = spoolFolder;
        }

        public VPMInfo GetVPMInfo()
        {
            return info;
        }

        public int InterrogatePageSize(string queueName, out double width, out double height, out double xSteps, out double ySteps)
        {
            width = height = 0;
            xSteps = ySteps = 1;
            QueueSettings queue;
            if (queueName == null || !queues.TryGetValue(queueName, out queue))
                return 0;
            width = queue.Width;
            height = queue.Height;
            xSteps = queue.XSteps;
            ySteps = queue.YSteps;
            return 1;
        }

        public void UploadFile(FileUpload file)
        {
            FileUploadMetadata meta = file.Metadata;
            QueueSettings queue;
            if (meta == null || meta.QueueName == null || !queues.TryGetValue(meta.QueueName, out queue))
                throw new FaultException("Unknown queue");

            string folder = Path.Combine(spoolFolder, queue.Info.Name);
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, Path.GetFileName(meta.FileName));
            using (FileStream output = File.Create(target))
                file.FileStream.CopyTo(output);

            // The checksum is the MD5 of the first 10 MiB of the file.
            byte[] head = new byte[1024 * 1024 * 10];
            int read;
            using (FileStream input = File.OpenRead(target))
                read = input.Read(head, 0, head.Length);
            if (Convert.ToBase64String(MD5.Create().ComputeHash(head, 0, read)) != meta.Checksum)
            {
                File.Delete(target);
                throw new FaultException("Checksum mismatch");
            }
            Console.WriteLine("Received " + target);
        }
    }
}
