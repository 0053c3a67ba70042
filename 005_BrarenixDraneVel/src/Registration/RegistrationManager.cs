/*
 * Sends registration and validation requests as JSON POSTs to the endpoint held in `server`, and
 * returns each outcome as a small string dictionary rather than throwing. `Register` and
 * `ValidationCheck` use the same exchange: build an ordered list of key/value pairs, serialize it,
 * write it to the request stream, then read the reply and decide the outcome from its "message"
 * field. Any exception along that path is caught and turned into the returned message. Alongside
 * this sit a pass-through to a native encryption export, a Base64 binary-serialization helper and
 * a state/province rule.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using Brarenix.DraneVel.Registration.Models;

namespace Brarenix.DraneVel.Registration
{
    class RegistrationManager
    {
        /// <summary>
        /// The library is loaded by name on the first call to `Encrypt`, not when the class loads,
        /// so a missing file shows up then as a `DllNotFoundException`.
        /// </summary>
        private const string DllFilePath = "SLConfig.dll";

        [DllImport(DllFilePath, CallingConvention = CallingConvention.Cdecl)]
        private static extern string EncryptWebData(ref string in_, out string out_);
        /// <summary>
        /// `data` is passed by value into this method, so any rewrite the native call makes through
        /// `ref` reaches only this local copy and never the caller's string.
        /// </summary>
        public static string Encrypt(string data, out string data_out)
        {
            return EncryptWebData(ref data, out data_out);
        }
        
        /// <summary>
        /// Both request methods read this field at call time, so changing it after construction
        /// redirects later calls.
        /// </summary>
        public string server = "";

        public RegistrationManager()
        {
            server = "http://registration.example/product_registration.php";
        }

        /// <summary>
        /// The endpoint is not checked here; a null or malformed value fails inside
        /// `WebRequest.Create`, and that error is returned as the result message.
        /// </summary>
        public RegistrationManager(string endpoint)
        {
            server = endpoint;
        }

        public Dictionary<string, string> Register(Registrant registrant)
        {
            
            // Defaults are set first so that every early failure still returns both keys, with
            // "isRegistered" left at "no".
            Dictionary<string, string> results = new Dictionary<string, string>();
            results["message"] = "";
            results["isRegistered"] = "no";

            try
            {
                // Create a new HttpWebRequest object.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(server);
                request.ContentType = "application/json";
                request.Method = "POST";

                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    // A list of pairs keeps the field order fixed, but `JavaScriptSerializer`
                    // writes it as an array of objects with "Key" and "Value" properties, not as
                    // one flat JSON object.
                    List<KeyValuePair<string, string>> jsonObj = new List<KeyValuePair<string, string>>();
                    jsonObj.Add(new KeyValuePair<string, string>("msn", registrant.Msn));
                    jsonObj.Add(new KeyValuePair<string, string>("dongle_number", registrant.DongleNumber));
                    jsonObj.Add(new KeyValuePair<string, string>("serial_number", registrant.SerialNumber));
                    jsonObj.Add(new KeyValuePair<string, string>("first_name", registrant.FirstName));
                    jsonObj.Add(new KeyValuePair<string, string>("last_name", registrant.LastName));
                    jsonObj.Add(new KeyValuePair<string, string>("company", registrant.Company));
                    jsonObj.Add(new KeyValuePair<string, string>("address", registrant.Address));
                    jsonObj.Add(new KeyValuePair<string, string>("address2", registrant.Address2));
                    jsonObj.Add(new KeyValuePair<string, string>("city", registrant.City));
                    jsonObj.Add(new KeyValuePair<string, string>("country", registrant.Country));
                    jsonObj.Add(new KeyValuePair<string, string>("state_prov", registrant.StateProv));
                    jsonObj.Add(new KeyValuePair<string, string>("zip_postal", registrant.ZipPostal));
                    jsonObj.Add(new KeyValuePair<string, string>("phone", registrant.Phone));
                    jsonObj.Add(new KeyValuePair<string, string>("phone_ext", registrant.PhoneExt));
                    jsonObj.Add(new KeyValuePair<string, string>("fax", registrant.Fax));
                    jsonObj.Add(new KeyValuePair<string, string>("email", registrant.Email));
                    // The Boolean opt-in flag is sent as the string "1" or "0".
                    if (registrant.Optin)
                        jsonObj.Add(new KeyValuePair<string, string>("optin", "1"));
                    else
                        jsonObj.Add(new KeyValuePair<string, string>("optin", "0"));
                    
                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    string json = jss.Serialize(jsonObj);

                    // The body must be fully written before `GetResponse` is called, and leaving
                    // the `using` block disposes the writer, which also closes the request stream.
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                // Get Response
                var httpResponse = (HttpWebResponse)request.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string result = streamReader.ReadToEnd();
                    // `MaxJsonLength` is raised to its maximum so that a long reply is not
                    // rejected by the serializer's default length limit.
                    JavaScriptSerializer jss = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue };
                    dynamic jsObj = jss.DeserializeObject(result);
                    // An empty "message" counts as success, and any other text is passed back as
                    // the reason. If the reply has no "message" key, the indexer throws and the
                    // catch below reports it.
                    if (jsObj["message"] != "")
                        results["message"] = jsObj["message"];
                    else
                        results["isRegistered"] = "yes";
                }
            }
            catch (Exception er)
            {
                // This also catches the `WebException` that `GetResponse` throws for error status
                // codes, so HTTP failures never leave this method.
                results["message"] = "Error Occurred Processing Registrant: " + er.Message;
            }

            return results;
        }

        /// <summary>
        /// Uses the same exchange as `Register` but sends only the identifiers named below, and
        /// reports through "isValid" instead of "isRegistered".
        /// </summary>
        public Dictionary<string, string> ValidationCheck(string msn, string customer_product_id)
        {
            Dictionary<string, string> results = new Dictionary<string, string>();
            results["message"] = "";
            results["isValid"] = "no";

            try
            {
                // Create a new HttpWebRequest object.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(server);
                request.ContentType = "application/json";
                request.Method = "POST";

                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    List<KeyValuePair<string, string>> jsonObj = new List<KeyValuePair<string, string>>();
                    jsonObj.Add(new KeyValuePair<string, string>("machinsn", msn));
                    jsonObj.Add(new KeyValuePair<string, string>("customer_product_id", customer_product_id));

                    // "action" and "message_id" are always sent as empty strings.
                    jsonObj.Add(new KeyValuePair<string, string>("action", ""));
                    jsonObj.Add(new KeyValuePair<string, string>("message_id", ""));
                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    string json = jss.Serialize(jsonObj);

                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                // Get Response
                var httpResponse = (HttpWebResponse)request.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string result = streamReader.ReadToEnd();
                    JavaScriptSerializer jss = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue };
                    dynamic jsObj = jss.DeserializeObject(result);
                    if (jsObj["message"] != "")
                        results["message"] = jsObj["message"];
                    else
                        results["isValid"] = "yes";
                }
            }
            catch (Exception er)
            {
                results["message"] = "Error Occurred Validating: " + er.Message;
            }

            return results;
        }
    
        /// <summary>
        /// The object graph must be marked serializable, or `Serialize` throws. That exception is
        /// not caught here, unlike the errors in the request methods.
        /// </summary>
        public string ObjectToString(object obj)
        {
            using (var ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, obj);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive. For example, "US" and "Canada" return true, while
        /// "us" or "United States" return false.
        /// </summary>
        public bool IsStateProvRequired(string abbrev)
        {
            if (abbrev == "Canada" || abbrev == "CA" || abbrev == "US")
                return true;
            return false;
        }
    }
}
