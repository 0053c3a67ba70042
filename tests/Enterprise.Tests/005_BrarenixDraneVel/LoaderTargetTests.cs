using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Brarenix.DraneVel.Common;
using Brarenix.DraneVel.Utilities;
using Brarenix.DraneVel.WorkOrders;
using ClrInterface;
using Xunit;

namespace Enterprise.Tests.DraneVel
{
    public class LoaderTargetTests
    {
        static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ext);
        }

        static string PdfText(string pdf)
        {
            var p = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text;
        }

        [Fact]
        public void HtmlToPdfWritesThePagesTextIntoThePdf()
        {
            string html = TempFile(".html"), pdf = TempFile(".pdf");
            File.WriteAllText(html, "<html><head><title>t</title></head><body><h1>Invoice &amp; notes</h1><p>Second line</p></body></html>");
            var evt = new ClrActionEvent(ClrActionEvent.ActionType.HTML_TO_PDF, new StringCollection { html, pdf });

            Assert.True(HtmlToPdfConverter.ProcessEvent(evt));
            Assert.Equal(pdf, evt.GetOutData()[0]);
            string text = PdfText(pdf);
            Assert.Contains("Invoice & notes", text);
            Assert.Contains("Second line", text);
        }

        [Fact]
        public void WorkOrderListsTheOrdersEntries()
        {
            string pdf = TempFile(".pdf");
            var evt = new ClrActionEvent(ClrActionEvent.ActionType.WORK_ORDER, new StringCollection { pdf, "Customer=A <B>", "Quantity=3" });

            Assert.True(WorkOrderGenerator.CreateWorkOrder(evt));
            string text = PdfText(pdf);
            Assert.Contains("Work Order", text);
            Assert.Contains("Customer: A <B>", text);
            Assert.Contains("Quantity: 3", text);
        }

        [Fact]
        public async Task UploadFilePostsTheFileAndHandsBackTheAnswer()
        {
            string url = "http://127.0.0.1:" + Ports.Free() + "/upload/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            try
            {
                Task<string> server = Task.Run(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes("stored");
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                    return body;
                });
                string file = TempFile(".txt");
                File.WriteAllText(file, "job contents");
                var evt = new ClrActionEvent(ClrActionEvent.ActionType.UPLOAD_FILE, new StringCollection { file, url });

                Assert.True(WebHelper.UploadFile(evt));
                Assert.Equal("stored", evt.GetOutData()[0]);
                Assert.Contains("job contents", await server);
            }
            finally
            {
                listener.Close();
            }

            var failed = new ClrActionEvent(ClrActionEvent.ActionType.UPLOAD_FILE, new StringCollection { TempFile(".txt"), url });
            Assert.False(WebHelper.UploadFile(failed));
            Assert.NotEmpty(failed.GetOutData()[0]);
        }
    }
}
