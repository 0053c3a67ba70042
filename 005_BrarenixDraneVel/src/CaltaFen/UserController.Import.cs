/*
 * Pulls a customer's user list and customer record from a remote server and mirrors them into the
 * local vehicle SQLite database in one transaction. import_users posts the machine serial and pin
 * to the remote host. It inserts or updates each returned user through AddUpdate, deletes local
 * users the response did not cover, and writes the customer record through CustomerInfoController.
 * All writes share the transaction, so they take effect together at the commit or not at all. Busy
 * or locked database errors end the import without an exception.
 */
using Brarenix.DraneVel.CaltaFen.users;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using System.Data.SQLite;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using System.Timers;
using System.Web.UI.WebControls;
using System.Windows.Controls;

namespace Brarenix.DraneVel.CaltaFen
{
    public partial class UserController
    {
        /// <summary>
        /// Returns 0 unless the response holds a convertible customer.Customer.tracking_reporting
        /// value. The same pin opens the local database and is sent in the remote request.
        /// </summary>
        public int import_users(string msn, string pin, string remote_url)
        {
            string connection_pin = pin;
            int tracking_reporting = 0;
            VehicleLibraryController vehiclelibrarycontroller = new VehicleLibraryController();
            VehicleDownloadController vehicledownloadcontroller = new VehicleDownloadController();
            VehicleLoadLogController vehicleloadlogcontroller = new VehicleLoadLogController();
            // Collects the local ids to keep, seeded with 1 so that row is never deleted and the
            // list is never empty. Example: if AddUpdate returns ids 5 and 9, the list becomes
            // "1,5,9".
            StringBuilder userIdListSB = new StringBuilder("1");
            using (SQLiteConnection conn = Connection.GetVehicleConnection(connection_pin))
            {
                SQLiteTransaction transaction = null;
                List<VehicleDownload> download_log = new List<VehicleDownload>();
                List<VehicleLoadLog> load_log_data = new List<VehicleLoadLog>();
                try
                {
                    conn.Open();
                    // Every write below joins this transaction, and the commit near the end is the
                    // only point where they take effect.
                    transaction = conn.BeginTransaction();
                    Uri myUri = new Uri(remote_url);
                    // Only the host of remote_url is used. Its scheme, port and path are dropped,
                    // and the request always goes over HTTPS to this fixed path.
                    var httpRequest = (HttpWebRequest)WebRequest.Create("https://" + myUri.Host + "/users/pull_customers_users/");

                    httpRequest.ContentType = "application/json";
                    httpRequest.Method = "POST";

                    using (StreamWriter streamWriter = new StreamWriter(httpRequest.GetRequestStream()))
                    {
                        List<KeyValuePair<string, string>> nameValuecollection = new List<KeyValuePair<string, string>>();
                        nameValuecollection.Add(new KeyValuePair<string, string>("machine_sn", msn));
                        nameValuecollection.Add(new KeyValuePair<string, string>("pin", pin));
                        // The body is a JSON array with one entry per pair, machine_sn and pin,
                        // rather than one object with two properties.
                        string jsonRequest = new JavaScriptSerializer().Serialize(nameValuecollection);

                        streamWriter.Write(jsonRequest);
                        streamWriter.Flush();
                        // The request stream is closed before GetResponse so the body is complete
                        // when the request is sent.
                        streamWriter.Close();
                        var httpResponse = (HttpWebResponse)httpRequest.GetResponse();

                        using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            var responseText = streamReader.ReadToEnd();
                            // MaxJsonLength is raised so a large user list does not exceed the
                            // serializer's default limit and throw.
                            var serializer = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };
                            // The result is nested dictionaries and arrays read by key below. Keys
                            // such as message, users and customer are indexed directly, so the
                            // response must carry them, null if empty, or the lookup throws into
                            // the general handler.
                            dynamic data = serializer.DeserializeObject(responseText);


                            // A non-empty message is treated as a server-side error. The
                            // connection is closed and the message is carried out in a
                            // VehicleException before anything has been written.
                            if (data["message"] != null && data["message"] != "")
                            {

                                if (transaction != null)
                                {
                                    transaction.Dispose();
                                }
                                conn.Close();
                                GC.Collect();
                                SQLiteConnection.ClearAllPools();
                                throw new VehicleException("Error occured importing users: " + data["message"], false);
                            }

                            if (data["users"] != null)
                            {
                                for (int i = 0; i < data["users"].Length; i++)
                                {
                                    // Entries with a missing or empty username are skipped, so
                                    // they are neither stored nor kept out of the delete below.
                                    if (data["users"][i]["User"]["username"] != null && data["users"][i]["User"]["username"] != "")
                                    {
                                        User user = new User();
                                        // Imported users always get the local role User and are
                                        // marked unsynced. The server's role name is kept
                                        // separately in Remote_Role.
                                        user.Role = "User";
                                        user.Is_Synced = false;
                                        if (data["users"][i]["User"]["id"] != null)
                                        {
                                            // Convert.ToInt32 accepts the id whether the JSON held
                                            // a number or a numeric string. A non-numeric string
                                            // throws and aborts the import.
                                            user.Remote_Id = Convert.ToInt32(data["users"][i]["User"]["id"]);
                                        }
                                        user.Username = data["users"][i]["User"]["username"];
                                        if (data["users"][i]["User"]["password"] != null)
                                        {
                                            user.Password = data["users"][i]["User"]["password"];
                                        }
                                        if (data["users"][i]["User"]["first_name"] != null)
                                        {
                                            user.First_name = data["users"][i]["User"]["first_name"];
                                        }
                                        if (data["users"][i]["User"]["last_name"] != null)
                                        {
                                            user.Last_name = data["users"][i]["User"]["last_name"];
                                        }
                                        if (data["users"][i]["User"]["email"] != null)
                                        {
                                            user.Email = data["users"][i]["User"]["email"];
                                        }
                                        if (data["users"][i]["User"]["phone"] != null)
                                        {
                                            user.Phone = data["users"][i]["User"]["phone"];
                                        }

                                        if (data["users"][i]["Role"]["role_name"] != null)
                                        {
                                            user.Remote_Role = data["users"][i]["Role"]["role_name"];
                                        }

                                        try
                                        {
                                            // AddUpdate returns the stored user, and its Id is the
                                            // local row id added to the keep list.
                                            user = AddUpdate(user, transaction);
                                            userIdListSB.Append(",").Append(user.Id);
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(ex.Message);
                                            // A failed record aborts the import, so no user is
                                            // deleted for lack of an id in the list.
                                            throw;
                                        }
                                    }
                                }
                            }
                            if (userIdListSB.ToString() != "")
                            {
                                using (SQLiteCommand cmd = new SQLiteCommand())
                                {
                                    cmd.Transaction = transaction;
                                    // Removes every local user not added or updated in this run,
                                    // apart from id 1.
                                    cmd.CommandText = "DELETE FROM users WHERE id not in (" + userIdListSB.ToString() + ")";
                                    // Runs inside the import transaction, so the delete is undone
                                    // if a later step fails before the commit.
                                    cmd.ExecuteNonQuery();
                                    cmd.Dispose();
                                }
                            }
                            if (data["customer"] != null)
                            {
                                CustomerInfo customerInfo = new CustomerInfo();
                                // Customer data is always written as the record with id 1.
                                customerInfo.Id = 1;
                                CustomerInfoController customerInfoController = new CustomerInfoController();
                                if (data["customer"]["Customer"]["name"] != null)
                                {
                                    customerInfo.Name = data["customer"]["Customer"]["name"];
                                }
                                StringBuilder address = new StringBuilder();
                                if (data["customer"]["Customer"]["address1"] != null)
                                {
                                    address.Append(data["customer"]["Customer"]["address1"]);
                                }
                                if (data["customer"]["Customer"]["address2"] != null)
                                {
                                    // address2 follows a newline even when address1 is absent. For
                                    // example, "A" and "B" give "A\nB", and "B" alone gives "\nB".
                                    // With neither line, Address is an empty string.
                                    address.Append("\n").Append(data["customer"]["Customer"]["address2"]);
                                }
                                customerInfo.Address = address.ToString();
                                try
                                {
                                    if (data["customer"]["Customer"]["tracking_reporting"] != null)
                                    {
                                        // tracking_reporting carries this value out as the return
                                        // value. If the conversion throws, Tracking_reporting stays
                                        // unset and tracking_reporting keeps its previous value.
                                        tracking_reporting = Convert.ToInt16(data["customer"]["Customer"]["tracking_reporting"]);
                                        customerInfo.Tracking_reporting = tracking_reporting;
                                    }
                                }
                                catch (Exception)
                                {

                                }
                                // Runs with whatever fields were filled; a missing name is left
                                // unset.
                                customerInfoController.Update(customerInfo, transaction);
                            }
                            // Commits the user upserts, the delete and the customer update
                            // together.
                            transaction.Commit();
                            transaction.Dispose();
                        }


                    }
                }
                catch (VehicleException ex)
                {
                    // Lets the server-message error pass out without being rewrapped by the
                    // general handler below.
                    throw ex;
                }
                catch (SQLiteException ex)
                {
                    // A busy or locked database ends the import without an error. Nothing is
                    // committed, and the caller gets tracking_reporting as read so far, which is 0
                    // unless the customer block was already reached.
                    if (ex.ErrorCode == (int)SQLiteErrorCode.Busy)
                        return tracking_reporting;
                    else if (ex.ErrorCode == (int)SQLiteErrorCode.Locked)
                        return tracking_reporting;
                    else
                        throw new VehicleException("Database Error: " + ex.Message);
                }
                catch (Exception ex)
                {
                    // Other errors are rolled back and rethrown only while the connection is open.
                    // Otherwise the exception is swallowed and tracking_reporting is returned.
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        if (transaction != null) transaction.Rollback();
                        // Wraps any other failure in a VehicleException, such as an HTTP error
                        // from GetResponse, a failed AddUpdate or a missing key in the response.
                        throw new VehicleException("Error occured Vehicle.import_users function. " + ex.Message);
                    }
                }
                finally

                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                    // Runs on every exit, including the early returns and throws. ClearAllPools
                    // then closes pooled SQLite connections so none stays open on the database
                    // file.
                    conn.Close();
                    GC.Collect();
                    SQLiteConnection.ClearAllPools();
                }
                // Reached only when the try block finishes or its error is swallowed. On the other
                // paths, the using statement disposes the connection.
                conn.Dispose();
            }
            // Returns 0 on paths that read no tracking_reporting value, including a swallowed
            // error.
            return tracking_reporting;
        }

    }
}
