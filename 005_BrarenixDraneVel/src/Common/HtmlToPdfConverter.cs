using System.Collections.Specialized;
using System.IO;
using ClrInterface;

namespace Brarenix.DraneVel.Common
{
    /// <summary>
    /// The host's HTML_TO_PDF action. In-data: [0] the HTML file, [1] the PDF file to write.
    /// Out-data: [0] the PDF file written.
    /// </summary>
    public static class HtmlToPdfConverter
    {
        public static bool ProcessEvent(ClrActionEvent actionEvt)
        {
            StringCollection inData = actionEvt.GetInData();
            if (inData.Count < 2)
                return false;

            Convert(File.ReadAllText(inData[0]), inData[1]);
            actionEvt.SetOutData(new StringCollection { inData[1] });
            return true;
        }

        public static void Convert(string html, string pdfPath)
        {
            HtmlRenderer.PdfRenderer.RenderToPdf(html, pdfPath);
        }
    }
}
