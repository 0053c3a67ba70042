// Stand-in for the vendor's CaltaFen web service: an HttpListener on 127.0.0.1 that answers the
// endpoints the plug-in calls from a data folder (machines, libraries, vehicles with their design
// files, pattern statuses, deleted vehicles, users, film stock, rates and catalogue), keeps what the
// plug-in posts (activity logs, notes, custom design checksums) and locks film rolls per machine until
// the cut log names them. The licence check always refuses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace CaltaFenServer
{
    public class Server : IDisposable
    {
        static readonly string[] Endpoints = {
            "export_for_signlab_libraries", "export_for_signlab_vehicles", "export_deleted_vehicles", "export_vehicles_successfull",
            "download_file_for_signlab_v2", "redownload_file_for_signlab_v2", "log_activity", "vehicle_log_updates_v2",
            "log_customer_notes", "handle_custom_templates", "pull_customers_users", "valid_msn",
            "export_film_inventory_and_rates", "lock_film_inventory", "unlock_film_inventory" };

        readonly string data;
        readonly HttpListener listener = new HttpListener();
        readonly JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        readonly object sync = new object();
        readonly Dictionary<int, string> locks = new Dictionary<int, string>();
        readonly Dictionary<string, List<string[]>> custom_checksums = new Dictionary<string, List<string[]>>();

        /// <summary>
        /// What the plug-in posted, by endpoint name, in arrival order.
        /// </summary>
        public readonly Dictionary<string, List<object>> Received = new Dictionary<string, List<object>>();

        /// <summary>
        /// Listens on http://127.0.0.1:port/ and, when httpsPort is not 0, also on
        /// https://127.0.0.1:httpsPort/ for the two endpoints the plug-in sends to https on port
        /// 443 (under Mono the certificate is {httpsPort}.cer and .pvk in .mono/httplistener of the
        /// user's configuration folder).
        /// </summary>
        public Server(string dataFolder, int port, int httpsPort = 0)
        {
            data = dataFolder;
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            if (httpsPort != 0)
                listener.Prefixes.Add("https://127.0.0.1:" + httpsPort + "/");
        }

        public string Url { get; private set; }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        public List<object> Posted(string endpoint)
        {
            lock (sync)
                return Received.ContainsKey(endpoint) ? new List<object>(Received[endpoint]) : new List<object>();
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            try
            {
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                List<string> path = ctx.Request.Url.AbsolutePath.Split('/').Where(s => s != "").Select(Uri.UnescapeDataString).ToList();
                int at = path.FindIndex(s => Endpoints.Contains(s));
                object answer = at < 0 ? "CaltaFen stand-in" : Answer(path[at], path.Skip(at + 1).ToList(), body, ctx.Response);
                byte[] bytes = answer as byte[] ?? Encoding.UTF8.GetBytes(answer as string ?? json.Serialize(answer));
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                ctx.Response.StatusCode = 500;
                byte[] bytes = Encoding.UTF8.GetBytes(e.Message);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            finally
            {
                ctx.Response.Close();
            }
        }

        object Answer(string endpoint, List<string> args, string body, HttpListenerResponse response)
        {
            Dictionary<string, string> form = Form(body);
            string msn = form.ContainsKey("machine_sn") ? form["machine_sn"] : "";
            string pin = form.ContainsKey("pin") ? form["pin"] : "";
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

            switch (endpoint)
            {
                case "valid_msn":
                    return new Dictionary<string, object> { { "success", 0 }, { "error", "The licence of this machine could not be validated." } };
                case "log_activity":
                case "log_customer_notes":
                    object posted = json.DeserializeObject(body);
                    Record(endpoint, posted);
                    // A cut's log ends the lock its machine took on the roll for that cut.
                    if (endpoint == "log_activity")
                        foreach (Dictionary<string, object> log in (object[])posted)
                            lock (sync)
                            {
                                int roll = Convert.ToInt32(log["Remote_film_inventory_id"]);
                                if ((string)log["Type"] == "cut" && locks.ContainsKey(roll) && locks[roll] == (string)log["Machine_sn"])
                                    locks.Remove(roll);
                            }
                    return Ok();
                case "vehicle_log_updates_v2":
                    if (!Known(args[0], args[1])) return Refused();
                    foreach (object log in (object[])json.DeserializeObject(body))
                        Record(endpoint, log);
                    return Ok();
                case "handle_custom_templates":
                    return CustomTemplates((Dictionary<string, object>)json.DeserializeObject(body));
                case "download_file_for_signlab_v2":
                case "redownload_file_for_signlab_v2":
                    return File(endpoint, args, response);
            }

            if (!Known(msn, pin)) return Refused();
            switch (endpoint)
            {
                case "export_for_signlab_libraries":
                    bool corp = pin == "CORP";
                    var statuses = List("pattern_statuses.json");
                    return new Dictionary<string, object> {
                        { "message", "" }, { "date", now },
                        { "utc_date", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) },
                        { "enable_pattern_status", statuses.Any() ? "1" : "0" },
                        { "pattern_statuses", statuses.Select(s => Wrap("VehiclePatternStatus", s)).ToArray() },
                        { "libraries", List("libraries.json").Select(l => corp ? CorpLibrary(l) : l).ToArray() } };
                case "export_for_signlab_vehicles":
                    return new Dictionary<string, object> { { "message", "" }, { "Vehicles", Vehicles(form["library_id"], form["date"]) } };
                case "export_deleted_vehicles":
                    string since = form["date"].Replace("_", ":");
                    return new Dictionary<string, object> { { "message", "" }, { "Vehicles", List("deleted_vehicles.json")
                        .Where(d => string.CompareOrdinal((string)d["deleted"], since) >= 0).Select(d => new Dictionary<string, object> {
                            { "VehicleLibrary", new Dictionary<string, object> { { "name", d["library"] } } },
                            { "Vehicle", new Dictionary<string, object> { { "part_number", d["part_number"] } } },
                            { "VehicleMake", new[] { Named(d["make"]) } }, { "VehicleModel", new[] { Named(d["model"]) } },
                            { "VehicleTrim", d["trim"] == null ? new object[0] : new[] { Named(d["trim"]) } } }).ToArray() } };
                case "export_vehicles_successfull":
                    Record(endpoint, form);
                    return Ok();
                case "pull_customers_users":
                    return new Dictionary<string, object> { { "message", "" }, { "users", List("users.json").ToArray() },
                        { "customer", json.DeserializeObject(System.IO.File.ReadAllText(Path.Combine(data, "customer.json"))) } };
                case "export_film_inventory_and_rates":
                    lock (sync)
                        return new Dictionary<string, object> { { "message", "" }, { "date", now },
                            { "FilmInventories", List("film_inventory.json").Select(f => { f["is_locked"] = locks.ContainsKey(Convert.ToInt32(f["id"])) ? 1 : 0; return Wrap("FilmInventory", f); }).ToArray() },
                            { "FilmRates", List("film_rates.json").Select(r => Wrap("FilmRate", r)).ToArray() },
                            { "Brands", List("brands.json").Select(b => Wrap("Brand", b)).ToArray() },
                            { "FilmTypes", List("film_types.json").Select(t => Wrap("FilmType", t)).ToArray() },
                            { "FilmNames", List("film_names.json").Select(n => Wrap("FilmName", n)).ToArray() },
                            { "FilmWidths", List("film_widths.json").Select(w => Wrap("FilmWidth", w)).ToArray() },
                            { "FilmLengths", List("film_lengths.json").Select(l => Wrap("FilmLength", l)).ToArray() } };
                case "lock_film_inventory":
                case "unlock_film_inventory":
                    int id = int.Parse(form["film_inventory_id"]);
                    if (!List("film_inventory.json").Any(f => Convert.ToInt32(f["id"]) == id))
                        return Message("Unknown film roll " + id + ".");
                    lock (sync)
                    {
                        if (locks.ContainsKey(id) && locks[id] != msn)
                            return Message("Film roll " + id + " is in use on another machine.");
                        if (endpoint == "lock_film_inventory") locks[id] = msn; else locks.Remove(id);
                    }
                    return Ok();
            }
            throw new InvalidOperationException("Unhandled endpoint " + endpoint);
        }

        /// <summary>
        /// The library's vehicles changed after since ("" for all), each with the MD5 of its design
        /// file as template_hash.
        /// </summary>
        object[] Vehicles(string library_id, string since)
        {
            double since_unix = since == "" ? double.MinValue
                : (DateTime.ParseExact(since, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            return List("vehicles.json").Where(v => Convert.ToString(v["library_id"]) == library_id)
                .Where(v => Convert.ToDouble(((Dictionary<string, object>)v["Vehicle"])["modified"]) > since_unix)
                .Select(v =>
                {
                    var vehicle = (Dictionary<string, object>)v["Vehicle"];
                    vehicle["template_hash"] = Md5(Path.Combine(data, "designs", (string)vehicle["part_number"], (string)vehicle["design_filename"]));
                    v.Remove("library_id");
                    return v;
                }).ToArray();
        }

        object File(string endpoint, List<string> args, HttpListenerResponse response)
        {
            // download: msn/pin/part/(template|preview); redownload: msn/pin/library/part
            string part = endpoint == "redownload_file_for_signlab_v2" ? args[3] : args[2];
            string folder = Path.Combine(data, "designs", part);
            if (!Known(args[0], args[1]) || !Directory.Exists(folder))
            {
                response.StatusCode = 404;
                return "Not found";
            }
            if (endpoint == "download_file_for_signlab_v2" && args[3] == "preview")
            {
                var vehicle = List("vehicles.json").First(v => (string)((Dictionary<string, object>)v["Vehicle"])["part_number"] == part);
                var preview = ((object[])vehicle["VehiclePreview"]).Cast<Dictionary<string, object>>().First(p => Convert.ToInt32(p["preview_type"]) == 2);
                return System.IO.File.ReadAllBytes(Path.Combine(data, "previews", (string)preview["filename"]));
            }
            using (MemoryStream zip = new MemoryStream())
            {
                using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                    foreach (string file in Directory.GetFiles(folder))
                        using (Stream entry = archive.CreateEntry(Path.GetFileName(file)).Open())
                        {
                            byte[] bytes = System.IO.File.ReadAllBytes(file);
                            entry.Write(bytes, 0, bytes.Length);
                        }
                return zip.ToArray();
            }
        }

        /// <summary>
        /// Keeps the machine's custom design checksums and answers with all of them (IncludeAll
        /// "1") or with the ones just sent.
        /// </summary>
        object CustomTemplates(Dictionary<string, object> request)
        {
            string msn = (string)request["Machine_sn"];
            if (!Known(msn, (string)request["Pin"])) return Refused();
            List<string[]> sent = ((object[])request["CustomInfo"]).Cast<Dictionary<string, object>>()
                .Select(c => new[] { (string)c["Vehicle_library"], (string)c["Template_hash"] }).ToList();
            List<string[]> answer;
            lock (sync)
            {
                if (!custom_checksums.ContainsKey(msn)) custom_checksums[msn] = new List<string[]>();
                foreach (string[] c in sent)
                    if (!custom_checksums[msn].Any(k => k[0] == c[0] && k[1] == c[1])) custom_checksums[msn].Add(c);
                answer = (string)request["IncludeAll"] == "1" ? new List<string[]>(custom_checksums[msn]) : sent;
                Record("handle_custom_templates", request);
            }
            return new Dictionary<string, object> { { "message", "" },
                { "checksums", answer.Select(c => new Dictionary<string, object> { { "library_name", c[0] }, { "checksum", c[1] } }).ToArray() } };
        }

        bool Known(string msn, string pin)
        {
            return List("machines.json").Any(m => (string)m["msn"] == msn && ((string)m["pin"] == pin || pin == "CORP"));
        }

        List<Dictionary<string, object>> List(string file)
        {
            return ((object[])json.DeserializeObject(System.IO.File.ReadAllText(Path.Combine(data, file)))).Cast<Dictionary<string, object>>().ToList();
        }

        Dictionary<string, string> Form(string body)
        {
            var form = new Dictionary<string, string>();
            if (body.TrimStart().StartsWith("[{\"Key\""))
                foreach (Dictionary<string, object> pair in (object[])json.DeserializeObject(body))
                    form[(string)pair["Key"]] = (string)pair["Value"];
            return form;
        }

        void Record(string endpoint, object posted)
        {
            lock (sync)
            {
                if (!Received.ContainsKey(endpoint)) Received[endpoint] = new List<object>();
                Received[endpoint].Add(posted);
            }
            Console.WriteLine("received " + endpoint);
        }

        static string Md5(string file)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(System.IO.File.ReadAllBytes(file)).Select(b => b.ToString("x2")));
        }

        static object CorpLibrary(Dictionary<string, object> library)
        {
            return Wrap("VehicleLibrary", new Dictionary<string, object> { { "id", Convert.ToString(library["id"]) }, { "name", library["name"] },
                { "sort_order", library.ContainsKey("sort_order") ? Convert.ToString(library["sort_order"]) : null },
                { "old_ids", library.ContainsKey("old_ids") ? library["old_ids"] : null } });
        }

        static Dictionary<string, object> Wrap(string name, object value) { return new Dictionary<string, object> { { name, value } }; }
        static Dictionary<string, object> Named(object name) { return new Dictionary<string, object> { { "name", name } }; }
        static Dictionary<string, object> Ok() { return Message(""); }
        static Dictionary<string, object> Refused() { return Message("The machine serial number does not match the PIN."); }
        static Dictionary<string, object> Message(string text) { return new Dictionary<string, object> { { "message", text } }; }
    }
}
