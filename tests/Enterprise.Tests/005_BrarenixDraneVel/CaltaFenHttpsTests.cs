using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Brarenix.DraneVel.CaltaFen;
using Brarenix.DraneVel.CaltaFen.users;
using CaltaFenServer;
using Xunit;

namespace Enterprise.Tests.CaltaFen
{
    /// <summary>
    /// A certificate for 127.0.0.1 where Mono's HttpListener reads it for port 443
    /// (.mono/httplistener under XDG_CONFIG_HOME), made once: the listener keeps the first one it
    /// loads for the port.
    /// </summary>
    public class LocalCertificate : IDisposable
    {
        public readonly string Config = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public readonly X509Certificate2 Certificate;

        static void OpenSsl(string args)
        {
            var p = Process.Start(new ProcessStartInfo("openssl", args) { UseShellExecute = false, RedirectStandardError = true });
            p.StandardError.ReadToEnd();
            p.WaitForExit();
        }

        public LocalCertificate()
        {
            string listener = Path.Combine(Config, ".mono", "httplistener");
            Directory.CreateDirectory(listener);
            do
            {
                OpenSsl("req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=127.0.0.1 -keyout \"" + Config + "/key.pem\" -out \"" + Config + "/cert.pem\"");
                OpenSsl("x509 -in \"" + Config + "/cert.pem\" -outform DER -out \"" + listener + "/443.cer\"");
                OpenSsl("rsa -in \"" + Config + "/key.pem\" -outform PVK -pvk-none -out \"" + listener + "/443.pvk\"");
            }
            // Mono's TLS may fail the handshake when the private exponent is a byte shorter than the
            // modulus, which leaves the .pvk's last byte zero; such a key is made again.
            while (File.ReadAllBytes(Path.Combine(listener, "443.pvk")).Last() == 0);
            Certificate = new X509Certificate2(Path.Combine(listener, "443.cer"));
        }

        public void Dispose()
        {
            Directory.Delete(Config, true);
        }
    }

    /// <summary>
    /// The two calls the code always sends to https://&lt;host&gt;/ on port 443, served by the
    /// stand-in with a certificate only these tests trust.
    /// </summary>
    [Collection("tvehicles.db")]
    public class CaltaFenHttpsTests : IDisposable, IClassFixture<LocalCertificate>
    {
        const string Msn = "MSN-0001";
        const string Pin = TVehiclesDb.Pin;
        readonly string old_config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        readonly Server server;

        public CaltaFenHttpsTests(LocalCertificate local)
        {
            TVehiclesDb.Reset();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", local.Config);
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => cert.GetCertHashString() == local.Certificate.Thumbprint;

            server = new Server(Path.Combine(TVehiclesDb.Folder, "data"), Ports.Free(), 443);
            server.Start();

            CaltaFenManager.url = server.Url + "api";
            CaltaFenManager.msn = Msn;
            CaltaFenManager.pin = Pin;
        }

        public void Dispose()
        {
            server.Dispose();
            ServicePointManager.ServerCertificateValidationCallback = null;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old_config);
        }

        [Fact]
        public void TheServersLicenceRefusalKeepsTheCutFromBeingAuthorised()
        {
            // The check runs at most once a day: the last one was yesterday.
            using (var conn = Connection.GetVehicleConnection(Pin))
            {
                conn.Open();
                new SQLiteCommand("update params set value = '" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss") + "' where name = 'last_validation_check_date'", conn).ExecuteNonQuery();
            }
            MethodInfo validate = typeof(CaltaFenManager).GetMethod("ValidateUser", BindingFlags.NonPublic | BindingFlags.Instance);

            // PreCut and LoadDesign answer "failed" whenever Success is false.
            var result = (UserValidationResult)validate.Invoke(CaltaFenManager.Instance, new object[] { Pin });
            Assert.False(result.Success);
            Assert.Equal("The licence of this machine could not be validated.", result.Error);
            // A refusal is not stored as today's check, so the next cut asks again.
            Assert.True(UserController.GetLastValidationCheckDate(Pin).Date < DateTime.Today);
            Assert.False(((UserValidationResult)validate.Invoke(CaltaFenManager.Instance, new object[] { Pin })).Success);
        }

        [Fact]
        public void UsersAndCompanyInfoAreImportedFromTheServer()
        {
            var users = new UserController();
            users.Add(new User { Username = "owner", Password = "x", First_name = "Olga", Last_name = "Owner", Role = "Admin" }, Pin);
            users.Add(new User { Username = "gone", Password = "x", First_name = "Gary", Last_name = "Gone" }, Pin);

            Assert.Equal(1, users.import_users(Msn, Pin, CaltaFenManager.url));

            // The server's password hash uses the same salt, so its users log in here; local
            // users the server does not list are removed, except the first account.
            Assert.True(users.Login("jdoe", "secret", Pin, Msn, CaltaFenManager.url));
            Assert.Equal(new[] { "jdoe", "owner" }, users.GetAll(Pin, true).ConvertAll(u => u.Username));
            CustomerInfo company = new CustomerInfoController().Get(Pin);
            Assert.Equal("Acme Wraps", company.Name);
            Assert.Equal("1 Main St\nSuite 2", company.Address);
            Assert.Equal(1, company.Tracking_reporting);
        }
    }
}
