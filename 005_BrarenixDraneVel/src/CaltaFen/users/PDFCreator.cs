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
            if (GlobalFontSettings.FontResolver == null && Environment.OSVersion.Platform == PlatformID.Unix)
                GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();

            List<CacheLog> cuts = cacheLogs
                .Where(log => log.Timestamp.Date >= date_from.Date && log.Timestamp.Date <= date_to.Date)
                .OrderBy(log => log.Timestamp)
                .ToList();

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
            line(date_from.ToString("yyyy-MM-dd") + " - " + date_to.ToString("yyyy-MM-dd"), font, 24);
            line("Date | Vehicle | VIN | Order | Film | Sq ft | User", font, 16);

            foreach (CacheLog log in cuts)
            {
                Vehicle vehicle = log.Vehicle ?? new Vehicle();
                line(log.Timestamp.ToString("yyyy-MM-dd HH:mm") + " | "
                    + log.Years + " " + vehicle.Make.Name + " " + vehicle.Model.Name + " | "
                    + log.VIN + " | " + log.OrderNumber + " | "
                    + log.FilmBrand + " " + log.FilmName + " | "
                    + log.TemplateSquareFt.ToString("0.##") + " | " + log.Username, font, 13);
            }

            line("", font, 11);
            line("Cuts: " + cuts.Count, font, 13);

            gfx.Dispose();
            document.Save(filename);
        }
    }
}
