extern alias Companion;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Brarenix.DraneVel.RemoteCommunications;
using ClrInterface;
using Xunit;
using CompanionIni = Companion::IniFile;

namespace Enterprise.Tests.RemoteCommunications
{
    // RemoteVPMList is one instance per process: these tests run one after another and each loads
    // the list it needs from its own store.
    public class RemoteCommunicationsTests : IDisposable
    {
        private class Host : BrarenixLoaderBase
        {
        }

        /// <summary>
        /// xUnit makes a new instance of this class for every test, so each test gets its own
        /// folder and its own queue ID.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "rc_" + Guid.NewGuid().ToString("N"));
        private readonly Guid queueID = Guid.NewGuid();

        public RemoteCommunicationsTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Removes the share, the hot folders and every INI file the test wrote.
            Directory.Delete(dir, true);
        }

        private Host Store(string name)
        {
            // Each name is a separate INI file in the test folder, so two stores in one test never
            // share entries.
            return new Host { m_iniPath = Path.Combine(dir, name) };
        }

        // A hot-folder spooler: psqueue.xrl naming two queues, and their hot folders.
        private Uri HotFolderSpooler()
        {
            string share = Path.Combine(dir, "share");
            Directory.CreateDirectory(Path.Combine(share, "hot1"));
            Directory.CreateDirectory(Path.Combine(share, "hot2"));
            // The two queues differ in printer, cutter and hot-folder spelling (with and without a
            // leading slash). The filter and selection tests rely on those differences, and the
            // job test relies on "/hot1" resolving under the share.
            File.WriteAllText(Path.Combine(share, "psqueue.xrl"),
                "<PSQUEUE><Queue_ID>" + queueID + "</Queue_ID><REMOTEACCESS><AppName>Spooler</AppName><MachineName>HF1</MachineName><Queues>" +
                "<Queue><Queue_Name>Print and Cut</Queue_Name><Printer>P1</Printer><Cutter>Cutter</Cutter><HotFolder>/hot1</HotFolder></Queue>" +
                "<Queue><Queue_Name>Cut Only</Queue_Name><Printer>Null Printer</Printer><Cutter>C2</Cutter><HotFolder>hot2</HotFolder></Queue>" +
                "</Queues></REMOTEACCESS></PSQUEUE>");
            // A file URI. Its text is stored as the VPM address, and LocalPath turns it back into
            // the folder.
            return new Uri(share);
        }

        private static string FreeMexAddress()
        {
            // Only this entry's address and name are checked, after a save and a load.
            return "net.tcp://127.0.0.1:" + Ports.Free() + "/mex";
        }

        private static void AddEntry(Host store, int index, string uri, string type, string name)
        {
            // Each call overwrites the count with its own index, so entries must be added in
            // ascending order: adding 1 then 2 leaves "2".
            store.Write("Remote VPMS", "Number of Remote", index.ToString());
            store.Write("Remote VPMS", "VPM" + index, uri);
            // The per-entry section is named after the address itself.
            store.Write("Remote VPMS-" + uri, "IsLocal", "False");
            store.Write("Remote VPMS-" + uri, "Name", name);
            store.Write("Remote VPMS-" + uri, "type", type);
        }

        // Load runs on worker threads: wait until the list holds count entries, and return what
        // Save writes for it then, keyed "section|key".
        private static Dictionary<string, string> LoadAndSave(IBrarenixPersistentStore store, int count)
        {
            // Load returns before the entries are in the list, so the result is polled.
            RemoteVPMList.Instance.Load(store);
            return Saved(count);
        }

        private static Dictionary<string, string> Saved(int count)
        {
            // 200 tries 50 ms apart, so about 10 seconds before giving up.
            for (int i = 0; i < 200; i++)
            {
                // A fresh store on each pass, so keys from an earlier pass cannot linger.
                var saved = new MemoryStore();
                RemoteVPMList.Instance.Save(saved);
                if (saved.Values["Remote VPMS|Number of Remote"] == count.ToString())
                    return saved.Values;
                Thread.Sleep(50);
            }
            throw new TimeoutException("the list did not load");
        }

        /// <summary>
        /// Keys are "section|key" and compare case-sensitively, so assertions must use the exact
        /// casing Save writes.
        /// </summary>
        private class MemoryStore : IBrarenixPersistentStore
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

            public bool Read(string section, string key, out string value)
            {
                return Values.TryGetValue(section + "|" + key, out value);
            }

            public void Write(string section, string key, string value)
            {
                Values[section + "|" + key] = value;
            }
        }

        /// <summary>
        /// inData fills the event in order. moreThanOne receives the last request the list sends to
        /// the host, or null if it sends none.
        /// </summary>
        private static StringCollection QueueComboItems(out string moreThanOne, params string[] inData)
        {
            var data = new StringCollection();
            data.AddRange(inData);
            var evt = new ClrActionEvent(ClrActionEvent.ActionType.QUEUECOMBOITEMS, data);
            string asked = null;
            evt.m_processEvent = (request, info, buffer, capacity) => asked = request;
            Assert.True(RemoteVPMList.Instance.GetListOfQueueDisplayNames(evt));
            moreThanOne = asked;
            return evt.GetOutData();
        }

        [Fact]
        public void InitializedLoadsTheSpoolerInstallCompanionRegisteredAndKeepsItsCachedName()
        {
            string ini = Path.Combine(dir, "product.ini");
            // Runs the companion with -vq, which writes the local spooler into product.ini. The
            // values read back are the expected ones.
            typeof(CompanionIni).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-vq", ini } });
            // Same INI file the companion just wrote.
            var loader = new global::DraneVel.BrarenixLoader { m_iniPath = ini };
            string mex, name;
            loader.Read("Remote VPMS", "VPM1", out mex);
            loader.Read("Remote VPMS-" + mex, "Name", out name);

            // Initialized loads the list on worker threads; Saved(1) waits for it.
            loader.Initialized();
            Dictionary<string, string> saved = Saved(1);

            Assert.Equal(mex, saved["Remote VPMS|VPM1"]);
            Assert.Equal(name, saved["Remote VPMS-" + mex + "|Name"]);
            Assert.Equal("True", saved["Remote VPMS-" + mex + "|IsLocal"]);
            Assert.Equal("Brarenix.DraneVel.RemoteCommunications.RemoteVPMInfo", saved["Remote VPMS-" + mex + "|type"]);
            Assert.True(RemoteVPMList.Instance.IsLocalVPMConnected());
        }

        [Fact]
        public void SaveThenLoadKeepsTheList()
        {
            Host first = Store("first.ini");
            // No name is given: the loaded entry is named from AppName and MachineName in
            // psqueue.xrl, giving "Spooler - HF1".
            AddEntry(first, 1, HotFolderSpooler().ToString(), typeof(RemoteVPMInfoHF).ToString(), "");
            AddEntry(first, 2, FreeMexAddress(), typeof(RemoteVPMInfo).ToString(), "Far Spooler");
            Dictionary<string, string> loaded = LoadAndSave(first, 2);

            Host second = Store("second.ini");
            // Saving the loaded list to a second file and loading that file checks that a saved
            // list loads back the same entries.
            RemoteVPMList.Instance.Save(second);
            Dictionary<string, string> reloaded = LoadAndSave(second, 2);

            // The numbering follows the list's order, which may change; the entries must not.
            Func<Dictionary<string, string>, IEnumerable<string>> entries = values =>
                values.Where(v => v.Key.StartsWith("Remote VPMS-")).Select(v => v.Key + "=" + v.Value).OrderBy(s => s);
            Assert.Equal(entries(loaded), entries(reloaded));
            Assert.Contains("Spooler - HF1", loaded.Values);
            Assert.Contains("Far Spooler", loaded.Values);
        }

        [Fact]
        public void QueueComboItemsAreQueueDashVpmNameFilteredByPrintAndCut()
        {
            Host ini = Store("product.ini");
            AddEntry(ini, 1, HotFolderSpooler().ToString(), typeof(RemoteVPMInfoHF).ToString(), "");
            LoadAndSave(ini, 1);
            string moreThanOne;

            // in: refresh, print queues, cut queues, try to select one
            Assert.Equal(new[] { "Print and Cut - Spooler - HF1", "Cut Only - Spooler - HF1" },
                QueueComboItems(out moreThanOne, "true", "true", "true", "false").Cast<string>());
            // With cut queues off, the cut-only queue drops out.
            Assert.Equal(new[] { "Print and Cut - Spooler - HF1" },
                QueueComboItems(out moreThanOne, "false", "true", "false", "false").Cast<string>());

            // Selecting keeps one queue, the first whose cutter is not called "Cutter", and tells
            // the host there were more.
            Assert.Equal(new[] { "Cut Only - Spooler - HF1" },
                QueueComboItems(out moreThanOne, "false", "true", "true", "true").Cast<string>());
            Assert.Equal("true", moreThanOne);
        }

        [Fact]
        public void RefreshingAHotFolderSpoolerWhoseFileIsBrokenOrGoneListsNoQueues()
        {
            Host ini = Store("product.ini");
            Uri share = HotFolderSpooler();
            AddEntry(ini, 1, share.ToString(), typeof(RemoteVPMInfoHF).ToString(), "");
            LoadAndSave(ini, 1);
            string moreThanOne;

            // A truncated file that does not parse.
            File.WriteAllText(Path.Combine(share.LocalPath, "psqueue.xrl"), "<PSQUEUE>");
            Assert.Empty(QueueComboItems(out moreThanOne, "true", "true", "true", "false"));

            File.Delete(Path.Combine(share.LocalPath, "psqueue.xrl"));
            Assert.Empty(QueueComboItems(out moreThanOne, "true", "true", "true", "false"));
        }

        [Fact]
        public void AJobReachesTheHotFolderAsAnEncryptedSpeThatDecryptsToTheSpz()
        {
            Host ini = Store("product.ini");
            Uri share = HotFolderSpooler();
            AddEntry(ini, 1, share.ToString(), typeof(RemoteVPMInfoHF).ToString(), "");
            LoadAndSave(ini, 1);

            // A job is a folder with a Spool subfolder holding the spool files.
            string job = Path.Combine(dir, "job1");
            Directory.CreateDirectory(Path.Combine(job, "Spool"));
            File.WriteAllText(Path.Combine(job, "Spool", "page1.spl"), "spool data");

            // NetSpoolerHelper.PrepareAndSendJob runs this behind its (WPF) progress window.
            MethodInfo prepareAndSendSpool = typeof(NetSpoolerHelper).GetMethod("PrepareAndSendSpool", BindingFlags.NonPublic | BindingFlags.Static);
            // The destination is a display name, "queue - VPM name". The third argument ends up as
            // attributes of the spool element.
            Assert.True((bool)prepareAndSendSpool.Invoke(null, new object[] { job, "Print and Cut - Spooler - HF1", "copies=\"2\"" }));

            // Both the job folder and the intermediate .spz are gone after sending.
            Assert.False(Directory.Exists(job));
            Assert.False(File.Exists(job + ".spz"));
            // Only the chosen queue's hot folder receives the file.
            string spe = Assert.Single(Directory.GetFiles(Path.Combine(share.LocalPath, "hot1")));
            Assert.EndsWith(".spe", spe);
            Assert.Empty(Directory.GetFiles(Path.Combine(share.LocalPath, "hot2")));

            var decrypted = new MemoryStream();
            using (var rm = new RijndaelManaged())
            {
                // The password is the queue ID text and the salt is the queue name repeated ten
                // times in UTF-8 (130 bytes). Key and IV come from the same stream, key first: 32
                // then 16 bytes at the default Rijndael sizes.
                var rfc = new Rfc2898DeriveBytes(queueID.ToString(), Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("Print and Cut", 10))));
                using (var input = File.OpenRead(spe))
                using (var cs = new CryptoStream(input, rm.CreateDecryptor(rfc.GetBytes(rm.KeySize / 8), rfc.GetBytes(rm.BlockSize / 8)), CryptoStreamMode.Read))
                    cs.CopyTo(decrypted);
            }
            // Rewind before the archive reads the decrypted bytes.
            decrypted.Position = 0;
            using (var zip = new ZipArchive(decrypted))
            {
                string spoolXml = new StreamReader(zip.GetEntry("Spool.xml").Open()).ReadToEnd();
                Assert.Contains("<spool copies=\"2\">", spoolXml);
                Assert.Contains("<file name=\"page1.spl\"/>", spoolXml);
                ZipArchiveEntry spl = zip.Entries.Single(e => e.Name == "page1.spl");
                Assert.Equal("spool data", new StreamReader(spl.Open()).ReadToEnd());
            }
        }
    }
}
