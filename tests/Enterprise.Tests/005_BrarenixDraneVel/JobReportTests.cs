/*
 * Checks the job, film inventory and film consumption PDF reports, the cut list filters and the
 * CSV export of cuts. Each test resets the shared vehicle database and stores vehicles, employee
 * accounts and cut logs with chosen times. PDF reports are turned into text by pdftotext and
 * searched for their lines. The reports receive every stored cut and the chosen date range, so the
 * range filtering checked here is done by PDFCreator.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Brarenix.DraneVel.CaltaFen;
using Brarenix.DraneVel.CaltaFen.users;
using Xunit;

namespace Enterprise.Tests.CaltaFen
{
    [Collection("tvehicles.db")]
    public class JobReportTests
    {
        const string Pin = TVehiclesDb.Pin;

        /// <summary>
        /// Fields set on a passed-in log, such as user, VIN or film, are kept; only type, machine,
        /// activity and vehicle are overwritten.
        /// </summary>
        static void StoreCut(int vehicle_id, DateTime when, CacheLog log = null)
        {
            log = log ?? new CacheLog();
            log.Type = "cut";
            log.Machine_sn = "MSN1";
            log.Activity = "cut";
            log.Vehicle_id = vehicle_id;
            Assert.True(new CacheLogController().AddLog(log, Pin));
            // AddLog stamps the row with the current time; the report is about the time set here.
            using (var conn = Connection.GetVehicleConnection(Pin))
            {
                conn.Open();
                // The newest row is the one AddLog has just written, so cuts must be stored one at
                // a time for the right row to get the time.
                var cmd = new SQLiteCommand("update cache_activity_log set created = @created where id = (select max(id) from cache_activity_log)", conn);
                cmd.Parameters.Add(new SQLiteParameter("@created", when));
                cmd.ExecuteNonQuery();
            }
        }

        // An employee account as the server's user import stores it.
        static void StoreUser(int remote_id, string username)
        {
            using (var conn = Connection.GetVehicleConnection(Pin))
            {
                conn.Open();
                // Without the Commit, the row would be rolled back when the connection is
                // disposed.
                SQLiteTransaction tx = conn.BeginTransaction();
                new UserController().AddUpdate(new User { Remote_Id = remote_id, Username = username }, tx);
                tx.Commit();
            }
        }

        // The text pdftotext reads from the report that create writes.
        static string ReportText(Action<string> create)
        {
            string pdf = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "_r_.pdf");
            create(pdf);
            // -layout keeps the columns on one line each, and "-" sends the text to standard
            // output.
            var p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            // Standard output is read to the end before WaitForExit, so a full pipe cannot block
            // the process.
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            File.Delete(pdf);
            return text;
        }

        [Fact]
        public void TheJobReportOfARangeListsTheStoredCompanyAndOnlyThatRangesCuts()
        {
            TVehiclesDb.Reset();
            int ford = TVehiclesDb.AddVehicle("Lib", "2015", "2018", "Ford", "Focus", "P1", "h1");
            int kia = TVehiclesDb.AddVehicle("Lib", "2019", "2021", "Kia", "Rio", "P2", "h2");
            int audi = TVehiclesDb.AddVehicle("Lib", "2010", "2012", "Audi", "A4", "P3", "h3");
            // The cuts fall one minute before the range, at its first instant, late on its last
            // day and on the day after. Only the two April cuts count, so the end date covers the
            // whole of 30 April.
            StoreCut(audi, new DateTime(2026, 3, 31, 23, 59, 0));
            StoreCut(ford, new DateTime(2026, 4, 1, 0, 0, 0));
            StoreCut(kia, new DateTime(2026, 4, 30, 18, 5, 0));
            StoreCut(audi, new DateTime(2026, 5, 1, 8, 0, 0));
            new CustomerInfoController().Update(new CustomerInfo { Name = "Acme Tint", Address = "1 Main St" }, Pin);

            // As the database window hands them on: the stored company and every stored cut.
            string text = ReportText(pdf => new PDFCreator().CreateJobReportDocument(pdf, "Job Report", new CustomerInfoController().Get(Pin),
                new DateTime(2026, 4, 1), new DateTime(2026, 4, 30), new CacheLogController().GetAllCuts(Pin)));
            Assert.Contains("Job Report", text);
            Assert.Contains("Acme Tint", text);
            Assert.Contains("1 Main St", text);
            Assert.Contains("2026-04-01 00:00 | 2015 - 2018 Ford Focus", text);
            Assert.Contains("2026-04-30 18:05 | 2019 - 2021 Kia Rio", text);
            Assert.DoesNotContain("Audi", text);
            // Two cuts fall in the range.
            Assert.Contains("Cuts: 2", text);
        }

        [Fact]
        public void TheJobReportTakesTheCutsOfTheChosenUserAndVinOrOfAll()
        {
            TVehiclesDb.Reset();
            StoreUser(7, "ann");
            StoreUser(8, "bob");
            int ford = TVehiclesDb.AddVehicle("Lib", "2015", "2018", "Ford", "Focus", "P1", "h1");
            StoreCut(ford, new DateTime(2026, 4, 1), new CacheLog { User_Remote_id = 7, VIN = "V1" });
            StoreCut(ford, new DateTime(2026, 4, 2), new CacheLog { User_Remote_id = 8, VIN = "V1" });
            StoreCut(ford, new DateTime(2026, 4, 3), new CacheLog { User_Remote_id = 7, VIN = "V2" });

            // "All" means no filter on that field; results are sorted by time and shown as
            // username/VIN.
            Func<string, string, string> chosen = (user, vin) => string.Join(" ",
                new CacheLogController().GetAllCuts(Pin, user, vin).OrderBy(c => c.Timestamp).Select(c => c.Username + "/" + c.VIN));
            Assert.Equal("ann/V1 bob/V1 ann/V2", chosen("All", "All"));
            Assert.Equal("ann/V1 ann/V2", chosen("ann", "All"));
            Assert.Equal("ann/V1 bob/V1", chosen("All", "V1"));
            Assert.Equal("bob/V1", chosen("bob", "V1"));
        }

        [Fact]
        public void TheCutLogExportWritesTheFieldsOfAStoredCut()
        {
            TVehiclesDb.Reset();
            StoreUser(7, "ann");
            int ford = TVehiclesDb.AddVehicle("Lib", "2015", "2018", "Ford", "Focus", "P1", "h1");
            // The order number contains a comma and the film name contains quotes, to test CSV
            // quoting.
            StoreCut(ford, new DateTime(2026, 4, 1, 9, 30, 0), new CacheLog { User_Remote_id = 7, VIN = "V1", OrderNumber = "O-1, rush",
                FilmBrand = "3M", FilmName = "Gloss \"8\"", TemplateSquareFt = 12.5 });

            // A cut made with nobody logged in stores remote user 0, as every local account does.
            new UserController().Add(new User { First_name = "Cy", Last_name = "Clerk", Username = "clerk", Password = "", Email = "", Role = "User", Phone = "" }, Pin);
            StoreCut(ford, new DateTime(2026, 4, 2, 10, 0, 0), new CacheLog { VIN = "V2" });

            var logs = new CacheLogController();
            var cuts = logs.GetAllCuts(Pin).OrderBy(c => c.Timestamp).ToList();
            // Every field is quoted, and an inner quote is doubled, as in "Gloss ""8""".
            Assert.Equal("\"2026-04-01 09:30:00\",\"MSN1\",\"cut\",\"cut\",\"0\",\"2015 - 2018 Ford Focus\",\"V1\",\"O-1, rush\",\"3M\",\"Gloss \"\"8\"\"\",\"12.5\",\"ann\"",
                logs.CSVLine(cuts[0]));
            // A cut with no user ends with an empty film, a square footage of 0 and an empty
            // username.
            Assert.EndsWith(",\"V2\",\"\",\"\",\"\",\"0\",\"\"", logs.CSVLine(cuts[1]));
            // Filtering by the local account finds nothing, so remote user 0 is not matched to it.
            Assert.Empty(logs.GetAllCuts(Pin, "clerk", "All"));
        }

        [Fact]
        public void TheFilmInventoryReportListsTheStoredRollsWithTheirBoxNumbersWhenAsked()
        {
            TVehiclesDb.Reset();
            using (var conn = Connection.GetVehicleConnection(Pin))
            {
                conn.Open();
                SQLiteTransaction tx = conn.BeginTransaction();
                var films = new FilmInventoryController();
                films.AddUpdate(new FilmInventory { Remote_Id = 1, Brand = "3M", Category = "PPF", Film_Name = "Gloss", Lot_number = "LOT1", Box_number = "B7", Film_width = 60, Original_roll_length = 50, Remaining_length = 42.5 }, tx);
                films.AddUpdate(new FilmInventory { Remote_Id = 2, Brand = "Avery", Category = "Tint", Film_Name = "Matte", Lot_number = "LOT2", Box_number = "B9", Film_width = 30, Original_roll_length = 100, Remaining_length = 100 }, tx);
                tx.Commit();
            }

            // The same report is made with and without box numbers.
            foreach (bool with_box in new[] { true, false })
            {
                string text = ReportText(pdf => new PDFCreator().CreateFilmInventoryDocument(pdf, "Film Inventory Report",
                    new CustomerInfoController().Get(Pin), new FilmInventoryController().GetAll(Pin), with_box));
                Assert.Contains(with_box ? "3M PPF Gloss | LOT1 | B7 | 60 | 50 | 42.5" : "3M PPF Gloss | LOT1 | 60 | 50 | 42.5", text);
                Assert.Contains(with_box ? "Avery Tint Matte | LOT2 | B9 | 30 | 100 | 100" : "Avery Tint Matte | LOT2 | 30 | 100 | 100", text);
                // The word "Box" appears only when box numbers are asked for.
                Assert.Equal(with_box, text.Contains("Box"));
                Assert.Contains("Rolls: 2", text);
            }
        }

        [Fact]
        public void TheFilmConsumptionReportSumsTheSquareFeetOfEachFilmInTheRange()
        {
            TVehiclesDb.Reset();
            int ford = TVehiclesDb.AddVehicle("Lib", "2015", "2018", "Ford", "Focus", "P1", "h1");
            // The 31 March cut is outside the range. Inside it, the first film sums to 10.5 + 2 =
            // 12.5 and the second to 4, for a total of 16.5.
            StoreCut(ford, new DateTime(2026, 3, 31), new CacheLog { FilmBrand = "3M", FilmName = "Gloss", TemplateSquareFt = 100 });
            StoreCut(ford, new DateTime(2026, 4, 1), new CacheLog { FilmBrand = "3M", FilmName = "Gloss", TemplateSquareFt = 10.5 });
            StoreCut(ford, new DateTime(2026, 4, 2), new CacheLog { FilmBrand = "Avery", FilmName = "Matte", TemplateSquareFt = 4 });
            StoreCut(ford, new DateTime(2026, 4, 30), new CacheLog { FilmBrand = "3M", FilmName = "Gloss", TemplateSquareFt = 2 });

            string text = ReportText(pdf => new PDFCreator().CreateFilmConsumptionDocument(pdf, "Film Consumption Report", new CustomerInfoController().Get(Pin),
                new DateTime(2026, 4, 1), new DateTime(2026, 4, 30), new CacheLogController().GetAllCuts(Pin)));
            Assert.Contains("2026-04-01 - 2026-04-30", text);
            Assert.Contains("3M Gloss | 12.5", text);
            Assert.Contains("Avery Matte | 4", text);
            Assert.Contains("Sq ft: 16.5", text);
        }
    }
}
