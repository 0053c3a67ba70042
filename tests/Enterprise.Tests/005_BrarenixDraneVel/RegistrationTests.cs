using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Brarenix.DraneVel.Registration;
using Brarenix.DraneVel.Registration.Models;
using Newtonsoft.Json;
using Xunit;

namespace Enterprise.Tests.BrarenixDraneVel
{
    public class RegistrationTests
    {
        /// <summary>
        /// Answers one POST with the given JSON and hands back the body it received.
        /// </summary>
        private static Task<string> ServeOnce(HttpListener listener, string reply)
        {
            return Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                byte[] answer = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
                return body;
            });
        }

        [Fact]
        public async Task RegisterPostsTheRegistrantAndReportsTheServersAnswer()
        {
            string endpoint = "http://127.0.0.1:" + Ports.Free() + "/product_registration.php";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(endpoint.Substring(0, endpoint.LastIndexOf('/') + 1));
            listener.Start();
            try
            {
                Registrant registrant = new Registrant
                {
                    Msn = "MSN-1", DongleNumber = "D-42", SerialNumber = "S-7", FirstName = "Ann", LastName = "Lee",
                    Company = "Signs Ltd", Address = "1 Main St", Address2 = "", City = "Town", Country = "Canada",
                    StateProv = "Ontario", ZipPostal = "A1A 1A1", Phone = "555", PhoneExt = "", Fax = "",
                    Email = "ann@example.com", EmailConfirmed = "ann@example.com", Optin = true
                };
                RegistrationManager manager = new RegistrationManager(endpoint);

                Task<string> served = ServeOnce(listener, "{\"message\":\"\"}");
                Dictionary<string, string> accepted = manager.Register(registrant);
                Assert.Equal("yes", accepted["isRegistered"]);
                Assert.Equal("", accepted["message"]);

                var posted = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(await served);
                Assert.Contains(new KeyValuePair<string, string>("msn", "MSN-1"), posted);
                Assert.Contains(new KeyValuePair<string, string>("dongle_number", "D-42"), posted);
                Assert.Contains(new KeyValuePair<string, string>("state_prov", "Ontario"), posted);
                Assert.Contains(new KeyValuePair<string, string>("optin", "1"), posted);

                served = ServeOnce(listener, "{\"message\":\"Serial number unknown\"}");
                Dictionary<string, string> refused = manager.Register(registrant);
                Assert.Equal("no", refused["isRegistered"]);
                Assert.Equal("Serial number unknown", refused["message"]);
                await served;
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void AnUnreachableServerIsReportedNotThrown()
        {
            RegistrationManager manager = new RegistrationManager("http://127.0.0.1:" + Ports.Free() + "/product_registration.php");
            Dictionary<string, string> result = manager.Register(new Registrant { Msn = "MSN-1" });
            Assert.Equal("no", result["isRegistered"]);
            Assert.StartsWith("Error Occurred Processing Registrant: ", result["message"]);
        }

        [Fact]
        public void OnlyAPlainAddressIsAValidEmail()
        {
            Assert.True(new Registrant { Email = "ann@example.com" }.IsValidEmail());
            Assert.False(new Registrant { Email = "ann.example.com" }.IsValidEmail());
            Assert.False(new Registrant { Email = "Ann <ann@example.com>" }.IsValidEmail());
            Assert.False(new Registrant { Email = "" }.IsValidEmail());
        }
    }
}
