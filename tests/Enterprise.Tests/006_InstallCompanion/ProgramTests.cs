/*
 * Runs the installer companion's entry point inside the test process against a temporary INI file.
 * One test checks that -vd records the port of a matching controller. Another checks that -vq
 * registers the local spooler as a single remote VPMS. A third checks that a missing second
 * argument only prints a message. Each test gets its own directory from the constructor, and
 * Dispose deletes it and clears the SYRITRA_CONTROLLERS variable.
 */
extern alias Companion;
using System;
using System.IO;
using System.Net.NetworkInformation;
using Xunit;
using CompanionIni = Companion::IniFile;

namespace Enterprise.Tests.InstallCompanion
{
    // The controllers the SyriTra stand-in "discovers" come from the file SYRITRA_CONTROLLERS names.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps test instances and parallel runs from sharing a directory.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ic_" + Guid.NewGuid().ToString("N"));
        private readonly string ini;

        public ProgramTests()
        {
            Directory.CreateDirectory(dir);
            ini = Path.Combine(dir, "product.ini");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SYRITRA_CONTROLLERS", null);
            Directory.Delete(dir, true);
        }

        private static void Main(params string[] args)
        {
            // Reflection calls the companion's Main. The args array is wrapped in object[] so that
            // it is passed as Main's single string[] parameter. Exceptions arrive wrapped in
            // TargetInvocationException.
            typeof(CompanionIni).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void VisionDiscoveryWritesThePortOfTheControllerWhoseOemStringStartsWithAModel()
        {
            string controllers = Path.Combine(dir, "controllers.txt");
            File.WriteAllLines(controllers, new[] { "Other Cutter 9.0 10.0.0.9", "VM-3000 Rev B 10.1.2.3", "Plotter X 10.0.0.7" });
            Environment.SetEnvironmentVariable("SYRITRA_CONTROLLERS", controllers);
            File.WriteAllLines(ini, new[] { "[setup]", "NumMachModels=2", "MachModelLong1=Big Press", "MachModelLong2=VM-3000" });

            Main("-vd", ini);

            var read = new CompanionIni(ini);
            Assert.Equal("10.1.2.3", read.Read("IPAddr", "Port Setup"));
            Assert.Equal("23", read.Read("IPPort", "Port Setup"));
            Assert.Equal("11", read.Read("PortType", "Port Setup"));
            Assert.Equal("Vision Machine - Production Spooler - " + IPGlobalProperties.GetIPGlobalProperties().HostName,
                read.Read("Netspooler Name", "Port Setup"));
        }

        [Fact]
        public void VisionQueueRegistersTheLocalSpoolerInOneRemoteVpmsSection()
        {
            IPGlobalProperties env = IPGlobalProperties.GetIPGlobalProperties();

            Main("-vq", ini);

            var read = new CompanionIni(ini);
            // The section is looked up as "remote vpms", "Remote VPMS" and in upper case, which
            // requires case-insensitive lookup. The check on the next lines confirms the [Remote
            // VPMS] header is written only once.
            Assert.Equal("1", read.Read("Number of Remote", "remote vpms"));
            string mex = read.Read("VPM1", "Remote VPMS");
            // The host name is followed by a dot, and the address must end with port 1314 and
            // /mex.
            Assert.StartsWith("net.tcp://" + env.HostName + ".", mex);
            Assert.EndsWith(":1314/mex", mex);
            Assert.True(Uri.IsWellFormedUriString(mex, UriKind.Absolute));
            Assert.Single(File.ReadAllLines(ini), l => l.Trim().Equals("[Remote VPMS]", StringComparison.OrdinalIgnoreCase));
            string section = "Remote VPMS-" + mex;
            Assert.Equal("True", read.Read("IsLocal", section));
            Assert.Equal("Production Spooler - " + env.HostName, read.Read("Name", section));
            Assert.Equal("Brarenix.DraneVel.RemoteCommunications.RemoteVPMInfo", read.Read("type", section.ToUpperInvariant()));
        }

        [Fact]
        public void FewerThanTwoArgumentsOnlyReportsIt()
        {
            TextWriter old = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // A single argument is below the two needed, so only the message is printed and no
                // INI file is created.
                Main("-vq");
            }
            finally
            {
                Console.SetOut(old);
            }
            Assert.Equal("Not enough parameters", output.ToString().Trim());
            Assert.False(File.Exists(ini));
        }
    }
}
