/*
 * Serves fake ZIP downloads from an HttpListener on a free local port, on a background thread, and
 * records each request. It then runs Downloader.DownloadZips with a timeout. The returned string
 * is empty on success, or the first error when a hash does not match or a request fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brarenix.Compass;
using Xunit;

namespace Enterprise.Tests.Compass
{
    // A stand-in for the download server on 127.0.0.1: download_zip_file.php answers with the file
    // and its MD5 in the HashValue header; "corrupt" files arrive with another file's hash and
    // "missing" ones get a 404.
    public class DownloaderTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string server;
        /// <summary>
        /// The trailing separator lets the tests build file paths by plain concatenation, as in
        /// folder + "a.zip".
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dl_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        /// <summary>
        /// Written by the serving thread, so every access takes a lock.
        /// </summary>
        private readonly List<string> requests = new List<string>();

        public DownloaderTests()
        {
            server = "http://127.0.0.1:" + Ports.Free() + "/";
            listener.Prefixes.Add(server);
            listener.Start();
            // A background thread does not keep the test process alive. It ends when Close in
            // Dispose makes GetContext throw.
            new Thread(Serve) { IsBackground = true }.Start();
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(folder, true);
        }

        private static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                string file = ctx.Request.QueryString["file"];
                lock (requests)
                    requests.Add(ctx.Request.Url.AbsolutePath + " msn=" + ctx.Request.QueryString["msn"] + " file=" + file);
                byte[] body = Encoding.UTF8.GetBytes("zip bytes of " + file);
                // A 404 still sends the body, but without a HashValue header.
                if (file.Contains("missing"))
                    ctx.Response.StatusCode = 404;
                else
                    ctx.Response.Headers.Add("HashValue", Md5(file.Contains("corrupt") ? Encoding.UTF8.GetBytes("other") : body));
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        private string Download(params string[] files)
        {
            // Runs on the pool with a 30-second limit, so a hang fails the test instead of
            // blocking the run.
            Task<string> run = Task.Run(() => new Downloader().DownloadZips(server, files.ToList(), folder, "MSN 1&2"));
            Assert.True(run.Wait(TimeSpan.FromSeconds(30)), "DownloadZips did not return");
            return run.Result;
        }

        [Fact]
        public void DownloadsEachFileIntoTheFolderAndChecksItsHash()
        {
            // Each file is saved under the last segment of its path, so packages/en/b.zip becomes
            // b.zip.
            Assert.Equal("", Download("packages/a.zip", "packages/en/b.zip"));

            Assert.Equal("zip bytes of packages/a.zip", File.ReadAllText(folder + "a.zip"));
            Assert.Equal("zip bytes of packages/en/b.zip", File.ReadAllText(folder + "b.zip"));
            // Sorted because the order in which the requests arrive is not asserted.
            Assert.Equal(new[] { "/download_zip_file.php msn=MSN 1&2 file=packages/a.zip", "/download_zip_file.php msn=MSN 1&2 file=packages/en/b.zip" },
                requests.OrderBy(r => r));
        }

        [Fact]
        public void AHashMismatchOrAFailedRequestIsReturnedAsTheError()
        {
            Assert.Equal("failed to checksum match", Download("packages/corrupt.zip"));
            Assert.StartsWith("failed to download file", Download("packages/missing.zip", "packages/a.zip"));
            // A new Downloader succeeds again after the earlier failures.
            Assert.Equal("", Download("packages/a.zip"));
        }
    }
}
