/*
 * Defines the contracts for uploading files to remote queues and for describing the hosts that
 * offer those queues and what each queue can do. FileUpload is a message contract: its metadata
 * travels as a header and the file content as the body stream. The other types are data contracts
 * whose ExtensionData keeps members they do not declare across deserialize and serialize. Queues
 * inside a VPMInfo are kept in a set keyed on queue name regardless of case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;


namespace PSQueueNet.RemoteCommunication
{
    [MessageContract]
    public class FileUpload
    {
        /// <summary>
        /// MustUnderstand makes the receiving side reject the message unless it processes this
        /// header.
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public FileUploadMetadata Metadata { get; set; }

        /// <summary>
        /// Keeps the file content as the only body member, separate from the header, so it can be
        /// read as a stream.
        /// </summary>
        [MessageBodyMember(Order = 1)]
        public Stream FileStream { get; set; }
    }

    [DataContract(Name = "FileUploadMetadata", Namespace = "http://www.vpm-contracts.example/VPM/FileUpdateMetadata/2015/02")]
    public class FileUploadMetadata : IExtensibleDataObject
    {
        /// <summary>
        /// Filled by the serializer with members this class does not declare, and written back out
        /// when the object is serialized again.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public string QueueName { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FileInfo { get; set; }

        [DataMember]
        public string Checksum { get; set; }
    }

    [DataContract(Name = "VPMInfo", Namespace = "http://www.vpm-contracts.example/VPM/VPMInfo/2015/02")]
    public class VPMInfo : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public HashSet<RemoteQueueInfo> QueueList { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public Guid MachineID { get; set; }

        [DataMember]
        public bool IsProductionSpooler { get; set; }

        public VPMInfo()
        {
            // Instances built by this constructor treat "Queue1" and "QUEUE1" as one entry, so
            // adding the second is ignored.
            QueueList = new HashSet<RemoteQueueInfo>(new RemoteQueueInfo.Comparer());
        }
    }

    [DataContract(Name = "RemoteQueueInfo", Namespace = "http://www.vpm-contracts.example/VPM/RemoteQueueInfo/2015/02")]
    public class RemoteQueueInfo : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember(Name = "Name")]
        public string Name { get; set; }

        [DataMember(Name = "CanCut")]
        public bool CanCut { get; set; }

        [DataMember(Name = "CanPrint")]
        public bool CanPrint { get; set; }

        [DataMember(Name = "IccName")]
        public string IccName { get; set; }

        [DataMember(Name = "CanRip")]
        public bool CanRip { get; set; }

        [DataMember(Name = "CanSpool")]
        public bool CanSpool { get; set; }

        [DataMember(Name = "IsLayerDevice")]
        public bool IsLayerDevice { get; set; }

        [DataMember(Name = "PrinterLongName")]
        public string PrinterLongName { get; set; }

        [DataMember(Name = "CutterName")]
        public string CutterName { get; set; }

        [DataMember(Name = "DisplayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Only Name decides equality, compared ignoring case with invariant culture rules. Equals
        /// and GetHashCode use the same comparer, so equal names always hash alike.
        /// </summary>
        public class Comparer : IEqualityComparer<RemoteQueueInfo>
        {
            public bool Equals(RemoteQueueInfo one, RemoteQueueInfo two)
            {
                return StringComparer.InvariantCultureIgnoreCase.Equals(one.Name, two.Name);
            }

            public int GetHashCode(RemoteQueueInfo item)
            {
                return StringComparer.InvariantCultureIgnoreCase.GetHashCode(item.Name);
            }
        }
    }
}
