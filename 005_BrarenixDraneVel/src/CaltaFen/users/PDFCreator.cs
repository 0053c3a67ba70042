using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Brarenix.DraneVel.CaltaFen.users
{
    /// <summary>
    /// Writes the reports of the database window as PDF files.
    /// </summary>
    class PDFCreator
    {
        /// <summary>
        /// The job report: the company, the period and one line per cut whose day lies from
        /// date_from to date_to (both days included), oldest first, then the number of cuts.
        /// Throws when the file cannot be written.
        /// </summary>
        public void CreateJobReportDocument(string filename, string title, CustomerInfo customerInfo, DateTime date_from, DateTime date_to, List<CacheLog> cacheLogs)
        {
            List<CacheLog> cuts = CutsInRange(cacheLogs, date_from, date_to);
            List<string> lines = new List<string>();

            foreach (CacheLog log in cuts)
            {
                Vehicle vehicle = log.Vehicle ?? new Vehicle();
                lines.Add(log.Timestamp.ToString("yyyy-MM-dd HH:mm") + " | "
                    + log.Years + " " + vehicle.Make.Name + " " + vehicle.Model.Name + " | "
                    + log.VIN + " | " + log.OrderNumber + " | "
                    + log.FilmBrand + " " + log.FilmName + " | "
                    + log.TemplateSquareFt.ToString("0.##") + " | " + log.Username);
            }

            WriteDocument(filename, title, customerInfo, date_from.ToString("yyyy-MM-dd") + " - " + date_to.ToString("yyyy-MM-dd"),
                "Date | Vehicle | VIN | Order | Film | Sq ft | User", lines, "Cuts: " + cuts.Count);
        }

        /// <summary>
        /// The film inventory report: the company, the day it is made and one line per stored
        /// roll in the given order (its box number only when include_box_number), then the
        /// number of rolls. Throws when the file cannot be written.
        /// </summary>
        public void CreateFilmInventoryDocument(string filename, string title, CustomerInfo customerInfo, List<FilmInventory> rolls, bool include_box_number)
        {
            List<string> lines = rolls.Select(roll => roll.Brand + " " + roll.Category + " " + roll.Film_Name + " | " + roll.Lot_number + " | "
                + (include_box_number ? roll.Box_number + " | " : "")
                + roll.Film_width.ToString("0.##") + " | " + roll.Original_roll_length.ToString("0.##") + " | " + roll.Remaining_length.ToString("0.##")).ToList();

            WriteDocument(filename, title, customerInfo, DateTime.Now.ToString("yyyy-MM-dd"),
                "Film | Lot | " + (include_box_number ? "Box | " : "") + "Width | Length | Remaining", lines, "Rolls: " + rolls.Count);
        }

        /// <summary>
        /// The film consumption report: the company, the period and one line per film (brand and
        /// name) with the square feet of its cuts in the period, as the job report chooses them,
        /// then the total. Throws when the file cannot be written.
        /// </summary>
        public void CreateFilmConsumptionDocument(string filename, string title, CustomerInfo customerInfo, DateTime date_from, DateTime date_to, List<CacheLog> cacheLogs)
        {
            List<CacheLog> cuts = CutsInRange(cacheLogs, date_from, date_to);
            List<string> lines = cuts.GroupBy(log => log.FilmBrand + " " + log.FilmName)
                .OrderBy(film => film.Key)
                .Select(film => film.Key + " | " + film.Sum(log => log.TemplateSquareFt).ToString("0.##"))
                .ToList();

            WriteDocument(filename, title, customerInfo, date_from.ToString("yyyy-MM-dd") + " - " + date_to.ToString("yyyy-MM-dd"),
                "Film | Sq ft", lines, "Sq ft: " + cuts.Sum(log => log.TemplateSquareFt).ToString("0.##"));
        }

        /// <summary>
        /// The cuts whose day lies from date_from to date_to (both days included), oldest first.
        /// </summary>
        private List<CacheLog> CutsInRange(List<CacheLog> cacheLogs, DateTime date_from, DateTime date_to)
        {
            return cacheLogs
                .Where(log => log.Timestamp.Date >= date_from.Date && log.Timestamp.Date <= date_to.Date)
                .OrderBy(log => log.Timestamp)
                .ToList();
        }

        /// <summary>
        /// The layout the reports share: the title, the company's name and address, the period,
        /// the column header, one line a row (a new page when one is full), then the summary.
        /// </summary>
        private void WriteDocument(string filename, string title, CustomerInfo customerInfo, string period, string header, List<string> rows, string summary)
        {
            if (GlobalFontSettings.FontResolver == null && Environment.OSVersion.Platform == PlatformID.Unix)
                GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();

            PdfDocument document = new PdfDocument();
            document.Info.Title = title;
            XFont titleFont = new XFont("Arial", 16, XFontStyleEx.Bold);
            XFont font = new XFont("Arial", 9);
            XGraphics gfx = null;
            double y = 0;

            Action<string, XFont, double> line = (text, f, height) =>
            {
                if (gfx == null || y > 800)
                {
                    if (gfx != null) gfx.Dispose();
                    gfx = XGraphics.FromPdfPage(document.AddPage());
                    y = 50;
                }
                gfx.DrawString(text ?? "", f, XBrushes.Black, 40, y);
                y += height;
            };

            line(title, titleFont, 24);
            line(customerInfo.Name, font, 13);
            foreach (string addressLine in (customerInfo.Address ?? "").Split('\n'))
            {
                line(addressLine.TrimEnd('\r'), font, 13);
            }
            line(period, font, 24);
            line(header, font, 16);

            foreach (string row in rows)
            {
                line(row, font, 13);
            }

            line("", font, 11);
            line(summary, font, 13);

            gfx.Dispose();
            document.Save(filename);
        }
    }
}
