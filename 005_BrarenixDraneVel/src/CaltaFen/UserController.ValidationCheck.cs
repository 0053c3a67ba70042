/*
 * Reads and refreshes a "last_validation_check_date" entry in the params table, over the SQLite
 * connection that Connection.GetVehicleConnection returns for a password. It also defines two
 * plain data classes: a user validation result and a CacheLog record. The two static methods open,
 * use and close their own connection on each call. Both write the same "yyyy-MM-dd HH:mm:ss" text
 * form, which DateTime.Parse reads back in GetLastValidationCheckDate.
 */
#define wpf

using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.ServiceModel;
using System.Web;
using Path = System.IO.Path;
using System.Net.Mail;
using System.Xml.Schema;
using Newtonsoft.Json;

using System.Net.NetworkInformation;

namespace Brarenix.DraneVel.CaltaFen
{
    public partial class UserController
    {
        /// <summary>
        /// Returns the stored check date. If no value is found, it stores the current local time
        /// first and returns that. Any failure leaves the result at new DateTime(), which is
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime GetLastValidationCheckDate(string password)
        {
            string sql = "select value from params where name = 'last_validation_check_date'";
            DateTime LastValidationCheckDate = new DateTime();
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    string value = "";

                    using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    {
                        SQLiteDataReader reader;
                        command.ExecuteNonQuery();
                        using (reader = command.ExecuteReader())
                        {
                            // If several rows match, each one overwrites value, so the last row
                            // read wins.
                            while (reader.Read())
                            {
                                value = reader.GetString(reader.GetOrdinal("value"));
                            }
                        }
                    }

                    // Empty here means either no matching row was read or the stored text was
                    // itself empty.
                    if (value == "")
                    {
                        // Uses the same format that UpdateLastValidationCheckDate writes, so later
                        // reads parse the same shape of text.
                        value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                        // This UPDATE only changes an existing params row. When the row is
                        // missing, the current time is still returned for this call.
                        using (SQLiteCommand command = new SQLiteCommand(@"UPDATE params SET value = @val WHERE name = 'last_validation_check_date'", connection))
                        {
                            command.Parameters.Add(new SQLiteParameter("@val", value));
                            command.ExecuteNonQuery();
                        }
                    }

                    // DateTime.Parse uses the current culture. Text that cannot be parsed throws,
                    // and the catch below turns that into the default DateTime result.
                    LastValidationCheckDate = DateTime.Parse(value);
                }
                catch (Exception ex)
                {
                    // The error is only printed to the console. The caller cannot tell a failure
                    // from a stored DateTime.MinValue.
                    Console.WriteLine(ex.Message);
                    
                }
                finally
                {
                    connection.Close();
                }

                connection.Dispose();

                return LastValidationCheckDate;
            }
        }


        /// <summary>
        /// Overwrites the stored check date with the current local time. Every exception is
        /// swallowed, so a failed open or update gives the caller no sign.
        /// </summary>
        public static void UpdateLastValidationCheckDate(string password)
        {
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();

                    string value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteCommand command = new SQLiteCommand(@"UPDATE params SET value = @val WHERE name = 'last_validation_check_date'", connection))
                    {
                        command.Parameters.Add(new SQLiteParameter("@val", value));
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception)
                {
                    
                }
                finally
                {
                    connection.Close();
                }

                connection.Dispose();
            }
        }
    }


    /// <summary>
    /// Holds the outcome of a user validation. A new instance reports success, DaysRemaining of -1
    /// and empty Error and ExpiryDate strings until a caller changes them.
    /// </summary>
    public class UserValidationResult
    {
        public UserValidationResult()
        {
            Success = true;
            DaysRemaining = -1;
            Error = "";
            ExpiryDate = "";
        }

        public bool Success { get; set; }
        public string Error { get; set; }
        public int DaysRemaining { get; set; }
        public string ExpiryDate { get; set; }
    }

    /// <summary>
    /// Record of one logged activity with its film usage figures. The constructor gives Vehicle and
    /// Parts non-null starting objects, sets Is_New_Cut to true, and sets Is_pushed and Vehicle_id
    /// to 0.
    /// </summary>
    public class CacheLog
    {
        /// <summary>
        /// Backing field for Timestamp. Its setter also keeps Timestamp_str in step with it.
        /// </summary>
        private DateTime Timestamp_;

        public CacheLog()
        {
            Is_pushed = 0;
            Vehicle_id = 0;
            Unique_name = "";
            Is_New_Cut = true;
            Vehicle = new Vehicle();
            Parts = new List<CacheLogPart>();
            Year = "";
        }

        // id
        public int Id { get; set; }

        // remote_id for users
        public int User_Remote_id { get; set; }


        // vehicle / raw data
        public int Vehicle_id { get; set; }
        public Vehicle Vehicle { get; set; }

        public string Unique_name { get; set; }
        public string Machine_sn { get; set; }
        public string Pin { get; set; }
        public string IP { get; set; }
        public string Activity { get; set; }

        public string Type { get; set; }
        public string Year { get; set; }
        public string Years { get; set; }

        public int Is_pushed { get; set; }
        public string Username { get; set; }

        public DateTime Timestamp
        {
            get
            {
                return Timestamp_;
            }
            set
            {
                Timestamp_ = value;
                // For example, setting 14:05:09 on some day stores "…-… 14:05:09" with a 24-hour
                // clock and zero-padded fields, the same format the params date uses.
                Timestamp_str = value.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        /// <summary>
        /// Has its own setter. Assigning it directly does not change Timestamp, so the two agree
        /// only when values arrive through the Timestamp setter.
        /// </summary>
        public string Timestamp_str { get; set; }

        public string VIN { get; set; } // Vehicle Identification Number

        public string OrderNumber { get; set; } // Web orderNumber

        // For film usage report
        public int Remote_film_inventory_id { get; set; }
        public string FilmBrand { get; set; }
        public string FilmName { get; set; }
        public string FilmType { get; set; }
        public double FilmWidth { get; set; }
        public string MaterialNumber { get; set; }
        public string LotNumber { get; set; }
        public string BoxNumber { get; set; }
        public double Price_per_sq_ft { get; set; }
        public double Revenue { get; set; }
        public double FlagRate { get; set; }
        public string CarType { get; set; }
        public string RateFilmType { get; set; }
        public double TemplateLength { get; set; }
        public double TemplateWidth { get; set; }
        public double TemplateSquareFt { get; set; }
        public int NumberOfParts { get; set; }
        public string PatternNames { get; set; }
        public double Effeciency { get; set; }
        public double SquareFtUsed { get; set; }
        public double WasteSquareFt { get; set; }

        public bool Is_New_Cut { get; set; }
        public string Reason { get; set; }
        public double SpoilageSquareFt { get; set; }

        public List<CacheLogPart> Parts { get; set; }
        public double LabourRate { get; set; }
    }
}
