// Stand-in for the remote VPM (PSQueue.Net spooler) server program: hosts VpmService on net.tcp with
// security off and streamed transfers, its metadata (mex) endpoint at the address the settings give,
// and answers WS-Discovery with that mex address in the scope the plug-in's selector looks for.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using System.Xml;
using PSQueueNet.RemoteCommunication;

namespace VpmServer
{
    public static class Program
    {
        public static ServiceHost Start(string mexAddress, string serviceAddress, VpmService service, bool discovery)
        {
            var binding = new NetTcpBinding(SecurityMode.None)
            {
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = long.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,
                ReceiveTimeout = TimeSpan.FromMinutes(20),
                SendTimeout = TimeSpan.FromMinutes(20)
            };
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(IRemoteConnection), binding, serviceAddress);
            host.Description.Behaviors.Add(new ServiceMetadataBehavior());
            ServiceEndpoint mex = host.AddServiceEndpoint(typeof(IMetadataExchange), MetadataExchangeBindings.CreateMexTcpBinding(), mexAddress);
            if (discovery)
            {
                var discoveryBehavior = new EndpointDiscoveryBehavior();
                discoveryBehavior.Scopes.Add(new Uri("net.tcp://www.vendor.example/vpm"));
                mex.Behaviors.Add(discoveryBehavior);
                host.Description.Behaviors.Add(new ServiceDiscoveryBehavior());
                host.AddServiceEndpoint(new UdpDiscoveryEndpoint());
            }
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            var queues = new List<QueueSettings>();
            foreach (string name in (settings["Queues"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                queues.Add(QueueSettings.Parse(name.Trim(), settings["Queue." + name.Trim()] ?? ""));

            string displayName = settings["DisplayName"];
            if (string.IsNullOrEmpty(displayName))
                displayName = "Production Spooler - " + Dns.GetHostName();
            var service = new VpmService(displayName, new Guid(settings["ID"]), new Guid(settings["MachineID"]), settings["SpoolFolder"], queues);

            ServiceHost host = Start(settings["MexAddress"], settings["ServiceAddress"], service, settings["Discovery"] == "true");
            Console.WriteLine(displayName + ": metadata at " + settings["MexAddress"] + ", service at " + settings["ServiceAddress"]);
            Console.WriteLine("Press Enter to stop.");
            Console.ReadLine();
            host.Close();
        }
    }
}
