// Stand-in for an HTML renderer, which can't be had here: it does not lay the page out, it puts the
// page's text, one block a line, onto A4 pages of a PDF written with PDFsharp.
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace HtmlRenderer
{
    public static class PdfRenderer
    {
        public static void RenderToPdf(string html, string pdfPath)
        {
            if (GlobalFontSettings.FontResolver == null && System.Environment.OSVersion.Platform == System.PlatformID.Unix)
                GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();

            string text = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/div|/h\d|/tr|/li|/title)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</t[dh]>", " ", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));

            var lines = new List<string>();
            foreach (string line in text.Split('\n'))
                if (line.Trim().Length > 0)
                    lines.Add(Regex.Replace(line.Trim(), @"\s+", " "));

            var document = new PdfDocument();
            // CSS is ignored: every line is drawn in 11-point Arial, where an HTML renderer would
            // honour the page's styles.
            var font = new XFont("Arial", 11);
            XGraphics gfx = null;
            double y = 0;
            foreach (string line in lines.Count > 0 ? lines : new List<string> { "" })
            {
                if (gfx == null || y > 800)
                {
                    gfx?.Dispose();
                    PdfPage page = document.AddPage();
                    gfx = XGraphics.FromPdfPage(page);
                    y = 50;
                }
                gfx.DrawString(line, font, XBrushes.Black, 50, y);
                y += 16;
            }
            gfx.Dispose();
            document.Save(pdfPath);
        }
    }
}
