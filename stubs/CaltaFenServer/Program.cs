// Stand-in for the vendor's CaltaFen web service: starts Server on 127.0.0.1 at the port of the
// "Port" setting (App.config), and with TLS on 443, where the plug-in always sends its licence
// check and user import, answering from the data folder given as the first argument.
using System;
using System.Configuration;
using System.IO;

namespace CaltaFenServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            string data = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            int port = int.Parse(ConfigurationManager.AppSettings["Port"] ?? "8090");
            using (Server server = new Server(data, port, 443))
            {
                server.Start();
                Console.WriteLine("CaltaFen stand-in on " + server.Url + "api (data: " + data + "); Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
