using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Brarenix.DraneVel.CaltaFen;
using Brarenix.DraneVel.CaltaFen.users;
using Xunit;

namespace Enterprise.Tests.CaltaFen
{
    public class JobReportTests
    {
        static CacheLog Cut(DateTime when, string vin)
        {
            var log = new CacheLog { Timestamp = when, VIN = vin, Type = "cut", Years = "2015 - 2018" };
            log.Vehicle.Make.Name = "Ford";
            log.Vehicle.Model.Name = "F150";
            return log;
        }

        [Fact]
        public void JobReportListsOnlyTheCutsOfTheRange()
        {
            string pdf = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "_j_r_.pdf");
            var info = new CustomerInfo { Name = "Acme Tint", Address = "1 Main St" };
            var logs = new List<CacheLog>
            {
                Cut(new DateTime(2026, 3, 31, 23, 59, 0), "VINBEFORE"),
                Cut(new DateTime(2026, 4, 1, 0, 0, 0), "VINFIRSTDAY"),
                Cut(new DateTime(2026, 4, 30, 18, 5, 0), "VINLASTDAY"),
                Cut(new DateTime(2026, 5, 1, 8, 0, 0), "VINAFTER"),
            };

            new PDFCreator().CreateJobReportDocument(pdf, "Job Report", info, new DateTime(2026, 4, 1), new DateTime(2026, 4, 30), logs);

            var p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            File.Delete(pdf);
            Assert.Contains("Acme Tint", text);
            Assert.Contains("2026-04-01 00:00 | 2015 - 2018 Ford F150 | VINFIRSTDAY", text);
            Assert.Contains("VINLASTDAY", text);
            Assert.DoesNotContain("VINBEFORE", text);
            Assert.DoesNotContain("VINAFTER", text);
            Assert.Contains("Cuts: 2", text);
        }
    }
}
