/*
 * Runs the vehicle import, film stock and log upload code against a local Server on a free port.
 * Each test resets the shared vehicle database, copies the server's sample data into a temporary
 * folder that EditData can change between calls, and starts with an empty design folder.
 * Controllers or CaltaFenManager are then called with the server's url, and the results are
 * checked in the local database and in what server.Posted recorded. Dispose stops the server
 * before deleting the copied data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using Brarenix.DraneVel.CaltaFen;
using Brarenix.DraneVel.CaltaFen.users;
using CaltaFenServer;
using ClrInterface;
using Xunit;

namespace Enterprise.Tests.CaltaFen
{
    /// <summary>
    /// The import, film stock and log upload code against the CaltaFen stand-in, started on a free
    /// 127.0.0.1 port with a copy of its sample data.
    /// </summary>
    [Collection("tvehicles.db")]
    public class CaltaFenServerTests : IDisposable
    {
        const string Msn = "MSN-0001";
        const string Pin = TVehiclesDb.Pin;
        /// <summary>
        /// This is a per-test copy, so edits made through EditData never reach the sample data.
        /// </summary>
        readonly string data;
        readonly Server server;
        readonly string url;

        public CaltaFenServerTests()
        {
            TVehiclesDb.Reset();
            data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            CopyFolder(Path.Combine(TVehiclesDb.Folder, "data"), data);
            server = new Server(data, Ports.Free());
            server.Start();
            // Every request path is appended to this base, as the download URL checked below
            // shows.
            url = server.Url + "api";
            // The design folder as Initialize leaves it (SetupDesignFolders), empty.
            if (Directory.Exists(Connection.GetFileLocation()))
                Directory.Delete(Connection.GetFileLocation(), true);
            // The folder is recreated, so each test begins with no designs on disk.
            Directory.CreateDirectory(Connection.GetFileLocation());
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(data, true);
        }

        /// <summary>
        /// Subfolders are created before files are copied. The extra CreateDirectory on the target
        /// is needed when the source has no subfolders, and it does nothing when the target already
        /// exists.
        /// </summary>
        static void CopyFolder(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, to));
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(from, to));
        }

        /// <summary>
        /// Loads a JSON array from the copied data as dictionaries, passes it through edit and
        /// writes the result back. The edit may drop, change or replace rows, and the server's
        /// later answers reflect the edited file.
        /// </summary>
        void EditData(string file, Func<List<Dictionary<string, object>>, IEnumerable<Dictionary<string, object>>> edit)
        {
            var js = new JavaScriptSerializer();
            var rows = ((object[])js.DeserializeObject(File.ReadAllText(Path.Combine(data, file)))).Cast<Dictionary<string, object>>().ToList();
            File.WriteAllText(Path.Combine(data, file), js.Serialize(edit(rows).ToArray()));
        }

        [Fact]
        public void ImportPart1AndPart2BringTheLibraryAndItsVehiclesIn()
        {
            var vehicles = new VehicleController();
            VehicleAddResult result = vehicles.import_vehicles_Part1(Msn, Pin, url, false);

            Assert.True(result.Success);
            Assert.Equal("Lib A", result.Libraries.Single().Name);
            // Empty ids are dropped before the sorted set is compared.
            Assert.Equal(new[] { "3", "4", "99" }, VehicleLibraryController.GetAvailableOldIDs(Pin).Where(i => i != "").OrderBy(i => i));
            Vehicle focus = vehicles.Search("Lib A", "2016", "Ford", "Focus", "Titanium", Pin);
            Assert.NotEqual(0, focus.Id);
            Assert.Equal("Approved", new VehiclePatternStatusController().GetPattern(focus.Id, Pin).Name);
            Assert.NotEqual(0, vehicles.Search("Lib A", "2025", "Toyota", "Camry", "", Pin).Id);

            // Both designs are new, so both are queued, each with its server checksum and the zip
            // URL of its part number.
            Assert.Equal(new[] { "F-100.tcf", "T-200.tcf" }, result.Downloads.Select(d => d.Filename).OrderBy(f => f));
            // Each download is tied to its vehicle by Local_id.
            VehicleDownload focus_design = result.Downloads.Single(d => d.Local_id == focus.Id);
            string served = Path.Combine(data, "designs", "F-100", "F-100.tcf");
            Assert.Equal(Connection.GetFileChecksum(served), focus_design.Check_sum);
            // The vehicle stores the same hash as the server file's checksum.
            Assert.Equal(focus.Template_hash, focus_design.Check_sum);
            Assert.Equal(url + "/download_file_for_signlab_v2/" + Msn + "/" + Pin + "/F-100/template", focus_design.Remote_path);
            // The local path is the design folder plus the make's lowercase folder and a trailing
            // slash.
            Assert.Equal(Connection.GetFileLocation() + "ford/", focus_design.Local_path);

            // Part2's download of a missing file completes in FileDownloaded, which names the WPF
            // progress bar and cannot run under Mono; designs already in place are kept as they are.
            foreach (VehicleDownload download in result.Downloads)
            {
                Directory.CreateDirectory(download.Local_path);
                File.Copy(Path.Combine(data, "designs", Path.GetFileNameWithoutExtension(download.Filename), download.Filename), download.Local_path + download.Filename);
            }
            // The date string and build number passed here are the values the success report must
            // carry.
            vehicles.import_vehicles_Part2(Msn, Pin, url, false, result, "2026-01-02 03:04:05", "77");

            Assert.Equal(focus.Id, vehicles.HasAccess(focus_design.Local_path + focus_design.Filename, Pin));
            // Exactly one success report reached the server.
            var success = (Dictionary<string, string>)server.Posted("export_vehicles_successfull").Single();
            Assert.Equal(Msn, success["machine_sn"]);
            Assert.Equal(result.Date, success["date"]);
            Assert.Equal("77", success["build_number"]);

            // The next run asks only for what changed since the library's new date: nothing, until
            // the server withdraws the Focus.
            EditData("deleted_vehicles.json", rows => rows.Select(r => { r["part_number"] = "F-100"; r["deleted"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); return r; }));
            VehicleAddResult again = vehicles.import_vehicles_Part1(Msn, Pin, url, false);
            Assert.Empty(again.Downloads);
            Assert.Contains(again.Load_logs, l => l.Message == "Removed a deleted record: Lib A-Ford-Ka");
            // After the withdrawal, HasAccess returns -1 for the file that matched the vehicle
            // before.
            Assert.Equal(-1, vehicles.HasAccess(focus_design.Local_path + focus_design.Filename, Pin));
        }

        [Fact]
        public void InitializesImportStoresItsOwnLog()
        {
            // The designs are in place, as the download would leave them (see above).
            foreach (string design in new[] { "ford/F-100", "toyota/T-200" })
            {
                Directory.CreateDirectory(Connection.GetFileLocation() + Path.GetDirectoryName(design));
                File.Copy(Path.Combine(data, "designs", Path.GetFileName(design), Path.GetFileName(design) + ".tcf"), Connection.GetFileLocation() + design + ".tcf");
            }
            CaltaFenManager.url = url;
            CaltaFenManager.msn = Msn;
            CaltaFenManager.pin = Pin;
            // ImportData_ takes no url, machine or pin arguments, so the static fields on
            // CaltaFenManager are set before it runs.
            CaltaFenManager.Instance.ImportData_(new ClrActionEvent(ClrActionEvent.ActionType.CALTAFEN, null), "2026-01-02 03:04:05", "77");

            // Its "updated local db" log counts the run as a connection.
            Assert.Equal(1, new CacheLogController().GetSummary(Pin)["all_connections"]);
        }

        [Fact]
        public void AnImportTheServerRefusesChangesNothing()
        {
            // A wrong pin is refused: the exception says the import is not allowed, and no library
            // is stored under the real pin.
            VehicleException refused = Assert.Throws<VehicleException>(() => new VehicleController().import_vehicles_Part1(Msn, "0000", url, false));
            Assert.False(refused.Is_allowed);
            Assert.Empty(new VehicleLibraryController().GetAll(Pin));
        }

        [Fact]
        public void FilmStockRatesAndCatalogueAreImportedAndWithdrawnRowsRemoved()
        {
            var films = new FilmInventoryController();
            films.Import_Data(Msn, Pin, url);

            List<FilmInventory> stock = films.GetAll(Pin);
            Assert.Equal(new[] { "LOT0000001", "LOT0000002" }, stock.Select(f => f.Lot_number));
            Assert.Equal(0.42, stock[1].Price_per_sqr_foot);
            // The ordinal sort puts "SUV" first, because 'U' (0x55) sorts before 'e' (0x65).
            Assert.Equal(new[] { "SUV", "Sedan" }, new RateController().GetAll(Pin).Select(r => r.Car_Type).OrderBy(c => c, StringComparer.Ordinal));
            // Each catalogue level found its parent by the parent's server id.
            Assert.Equal(100, new FilmLengthController().GetByFilmWidth(60, "Gloss Black", "Wrap", "3M", Pin).Single().Material_Number);

            // Roll 12 and rate 22 are removed, and the brand list is replaced by a single row.
            EditData("film_inventory.json", rows => rows.Where(r => Convert.ToInt32(r["id"]) != 12));
            EditData("film_rates.json", rows => rows.Where(r => Convert.ToInt32(r["id"]) != 22));
            EditData("brands.json", rows => new[] { new Dictionary<string, object> { { "id", 9 }, { "name", "Avery" } } });
            // The roll is locked on the server before the second import, and the local copy then
            // reports Is_locked, so lock state is taken from the server.
            Assert.True(films.RemoteLock(11, url, Msn, Pin));
            films.Import_Data(Msn, Pin, url);

            FilmInventory roll = films.GetAll(Pin).Single();
            Assert.Equal(11, roll.Remote_Id);
            Assert.True(roll.Is_locked);
            Assert.Equal("Sedan", new RateController().GetAll(Pin).Single().Car_Type);
            Assert.Equal(new[] { "Avery" }, new BrandController().GetAll(Pin).Select(b => b.Name));
            using (var conn = Connection.GetVehicleConnection(Pin))
            {
                conn.Open();
                // The import records a last-updated value, which is read here through a
                // transaction on the open connection.
                Assert.NotEqual("", new VehicleDBStructureController().GetFilmInventoryLastUpdated(conn.BeginTransaction()));
            }
        }

        [Fact]
        public void AFilmRollIsLockedForOneMachineUntilItIsReleased()
        {
            var films = new FilmInventoryController();
            Assert.True(films.RemoteLock(11, url, Msn, Pin));
            // A second machine cannot lock a roll that is held, and the message it gets contains
            // "in use".
            VehicleException in_use = Assert.Throws<VehicleException>(() => films.RemoteLock(11, url, "MSN-0002", "5678"));
            Assert.Contains("in use", in_use.Message);

            Assert.True(films.RemoteUnLock(11, url, Msn, Pin));
            Assert.True(films.RemoteLock(11, url, "MSN-0002", "5678"));
            // LoginWindow keeps the lock for the cut; the cut's log, which names the roll, ends it.
            CaltaFenManager.url = url;
            CaltaFenManager.Instance.SetCacheLog(new CacheLog { Remote_film_inventory_id = 11, Machine_sn = "MSN-0002", Activity = "Cut: unknown design" });
            // Logging a cut for the roll and machine in the cache log releases that machine's
            // lock, so the first machine can lock the roll again.
            CaltaFenManager.Instance.LogActivity("cut", false);
            Assert.True(films.RemoteLock(11, url, Msn, Pin));
            // Without the server the lock is not taken.
            server.Dispose();
            // With the server stopped, RemoteLock returns false instead of throwing.
            Assert.False(films.RemoteLock(12, url, Msn, Pin));
        }

        [Fact]
        public void PushLogsSendsTheUnsentLogsOnce()
        {
            var logs = new CacheLogController();
            logs.AddLog(new CacheLog { Type = "cut", Machine_sn = Msn, Activity = "Cut: unknown design" }, Pin);
            logs.AddLog(new CacheLog { Type = "cut", Machine_sn = Msn, Activity = "Cut: second" }, Pin);
            // This log is already marked as pushed, so it is never sent.
            logs.AddLog(new CacheLog { Type = "tvechicle_update", Machine_sn = Msn, Activity = "updated local db", Is_pushed = 1 }, Pin);

            logs.PushLogs(url, Msn, Pin, false);
            // The second push finds nothing unsent, so the server holds exactly the two cut logs.
            logs.PushLogs(url, Msn, Pin, false);

            List<object> sent = server.Posted("vehicle_log_updates_v2");
            // The logs are sorted by activity before comparing, so send order does not matter.
            Assert.Equal(new[] { "Cut: second", "Cut: unknown design" }, sent.Select(l => (string)((Dictionary<string, object>)l)["Activity"]).OrderBy(a => a));
            Assert.Empty(logs.GetLogsToPush(Pin));
        }
    }
}
