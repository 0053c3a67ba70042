/*
 * Completes a vehicle import. Pending downloads from the import result are turned into load-log
 * entries. Those logs and the result's libraries are then written to the vehicle database in one
 * SQLite transaction. After the commit, the server gets a JSON confirmation with the machine
 * serial, pin, local IP, import date and build details. A download failure only shows a localized
 * message box, and the import carries on. Locked or busy database errors roll back and return
 * silently, while most other failures roll back and surface as VehicleException.
 */
using Brarenix.DraneVel.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Brarenix.DraneVel.Properties;
using System.Web.Script.Serialization;

namespace Brarenix.DraneVel.CaltaFen
{
    partial class VehicleController
    {
        #region VEHICLE_IMPORT
        public void import_vehicles_Part2(String msn, String pin, String server, Boolean is_trial, VehicleAddResult importResult, String build_date, String build_number)
        {
            var vehicle_pin = pin;
            // In trial mode the database is opened with the default password instead of the
            // caller's pin, but the caller's pin is still sent to the server below.
            if (is_trial)
            {
                vehicle_pin = Connection.GetDefaultPassword();
            }
            using (SQLiteConnection conn = Connection.GetVehicleConnection(vehicle_pin))
            {
                SQLiteTransaction trans = null;
                VehicleLibraryController vlc = new VehicleLibraryController();

                VehicleDownloadController vdc = new VehicleDownloadController();
                VehicleLoadLogController vllc = new VehicleLoadLogController();
                
                var serializer = new JavaScriptSerializer();
                try
                {
                    List<VehicleLoadLog> logsToUpdate = new List<VehicleLoadLog>();
                    try
                    {
                        // If processing throws, logsToUpdate stays an empty list, so UpdateLogs
                        // gets nothing to update, yet the libraries are still stored.
                        logsToUpdate = vdc.process_downloads(importResult.Downloads, importResult.Date);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_PATTERN_DOWNLOAD_ERROR));
                    }
                    
                    // The connection is opened only after downloads are processed, so the download
                    // work holds no connection or transaction.
                    conn.Open();
                    trans = conn.BeginTransaction();

                    // The count passed is one past Processed_count; for example, 4 processed gives
                    // 5.
                    vllc.UpdateLogs(logsToUpdate, importResult.Processed_count + 1, trans);

                    foreach (var library in importResult.Libraries)
                    {
                        // Every library shares trans, so a failure in any one rolls back all
                        // libraries together with the log updates.
                        vlc.AddUpdate(library, false, trans);
                    }

                    trans.Commit();
                    trans.Dispose();
                    // Nulling trans after disposing it keeps the catch blocks from rolling back,
                    // and the finally block from disposing, a transaction that is already
                    // committed.
                    trans = null;

                    // The server is notified only after the commit, so a failed request cannot
                    // undo the stored libraries and logs (nor be hidden by a rollback of it).
                    HttpWebRequest confirm_request = (HttpWebRequest)WebRequest.Create(server + "/export_vehicles_successfull/");
                    confirm_request.ContentType = "application/json";
                    confirm_request.Method = "POST";
                    using (var streamWriter = new StreamWriter(confirm_request.GetRequestStream()))
                    {
                        List<KeyValuePair<string, string>> params_ = new List<KeyValuePair<string, string>>();
                        params_.Add(new KeyValuePair<string, string>("machine_sn", msn));
                        params_.Add(new KeyValuePair<string, string>("pin", pin));
                        params_.Add(new KeyValuePair<string, string>("ip", Connection.GetLocalIPAddress()));
                        params_.Add(new KeyValuePair<string, string>("date", importResult.Date));
                        params_.Add(new KeyValuePair<string, string>("build_date", build_date));
                        params_.Add(new KeyValuePair<string, string>("build_number", build_number));

                        // JavaScriptSerializer writes the list as a JSON array of objects with Key
                        // and Value properties, not as one flat object.
                        String json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(params_);
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    var httpResponse = (HttpWebResponse)confirm_request.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        // The response is parsed so that malformed JSON throws; the parsed value
                        // itself is discarded.
                        serializer.DeserializeObject(result);
                    }
                }
                catch (VehicleException ve)
                {
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    throw ve;
                }
                catch (SQLiteException se)
                {
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    // Locked and busy errors end the import quietly after rollback, with no
                    // exception or message for the caller.
                    if (se.ErrorCode == (int)SQLiteErrorCode.Locked)
                    {
                        return;
                    }
                    if (se.ErrorCode == (int)SQLiteErrorCode.Busy)
                    {
                        return;
                    }
                    throw new VehicleException("Database Error: " + se.Message);
                }
                catch (Exception e)
                {
                    // When the connection is not open, the exception is swallowed and the method
                    // returns normally.
                    if (conn.State == ConnectionState.Open)
                    {
                        if (trans != null)
                        {
                            trans.Rollback();
                        }
                        // Failures of the confirmation request after the commit arrive here with
                        // trans null, so they are raised as VehicleException while the stored data
                        // stays committed.
                        throw new VehicleException("Error occured Vehicle.import_vehicles_Part2 function. " + e.Message);
                    }
                    
                }
                finally
                {
                    if (trans != null)
                    {
                        trans.Dispose();
                    }

                    conn.Close();
                    GC.Collect();
                    // This clears every pooled SQLite connection in the process, not only this
                    // one.
                    SQLiteConnection.ClearAllPools();
                }
                conn.Dispose();
            }
        }
        #endregion
    }
}
