/*
 * Fills in setup values in a sectioned key-value settings file, chosen by the command line: the
 * first argument picks a mode and the second names the file. Discovery mode finds controllers on
 * the network and matches each one's OEM string against the model prefixes listed in the file's
 * setup section. For a match, it records that controller's address and port settings. Queue mode
 * records one remote spooler endpoint built from this machine's host and domain name.
 */
using System;
using BelviVio.ControlEnum;
using System.Net.NetworkInformation;

namespace InstallCompanion
{
    class Program
    {
        static void Main(string[] args)
        {
            // Both a mode flag and a file path are required; an unrecognized flag falls through
            // and nothing is written.
            if (args.Length < 2)
            {
                Console.WriteLine("Not enough parameters");
                return;
            }

            if (args[0] == "-vd")
            {
                VisionDiscovery(args[1]);
            }
            else if (args[0] == "-vq")
            {
                VisionQueue(args[1]);
            }
        }

        static void VisionDiscovery(string iniFilePath)
        {
            Discoverer disc = new Discoverer();

            DiscoveryResponseList disc_resp = new DiscoveryResponseList();
            disc.DiscoverControllers(disc_resp);

            IniFile myIni = new IniFile(iniFilePath);
            string sNumEntries = myIni.Read("NumMachModels", "setup");


            foreach (DiscoveryResponse disc_cont in disc_resp)
            {
                // The count is reparsed on every pass, and a non-numeric value throws. If several
                // controllers match, each overwrites the same keys, so the last match wins.
                for (int i = 1; i <= int.Parse(sNumEntries); i++)
                {
                    // Build the Ini Entry of the machine to look for.
                    string sMachEntry = myIni.Read("MachModelLong" + i.ToString(), "setup");

                    if (disc_cont.oemString.StartsWith(sMachEntry))
                    {
                        myIni.Write("IPAddr", disc_cont.eth0Ip, "Port Setup");
                        myIni.Write("IPPort", "23", "Port Setup");
                        myIni.Write("PortType", "11", "Port Setup");
                    }
                }
            }
            // Written even when no controller matched.
            myIni.Write("Netspooler Name", "Vision Machine - Production Spooler - " + IPGlobalProperties.GetIPGlobalProperties().HostName, "Port Setup");
        }

        static void VisionQueue(string iniFilePath)
        {
            IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();
            // Mono on Linux reports "(none)" when the machine has no domain.
            string fullHostName = ipProperties.HostName + "." + ipProperties.DomainName.Replace("(none)", "");

            IniFile myIni = new IniFile(iniFilePath);
            
            myIni.Write("Number of Remote", "1", "Remote VPMS");
            myIni.Write("VPM1", "net.tcp://" + fullHostName + ":1314/mex", "remote VPMS");

            string iniSection = "Remote VPMS-net.tcp://" + fullHostName + ":1314/mex";
            myIni.Write("IsLocal", "True", iniSection);
            myIni.Write("Name", "Production Spooler - " + ipProperties.HostName, iniSection);
            myIni.Write("type", "Brarenix.DraneVel.RemoteCommunications.RemoteVPMInfo", iniSection);
        }
    }
}
