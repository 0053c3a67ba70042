using System.Net;
using System.Net.Sockets;

namespace Enterprise.Tests
{
    /// <summary>A loopback port that nothing listens on, for the servers the tests start.</summary>
    static class Ports
    {
        public static int Free()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
