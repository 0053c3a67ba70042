/*
 * Defines the Rate record for film rates and a controller that keeps the local film_rates table in
 * step with a remote list. AddUpdate and DeleteUnavailable both run on a transaction the caller
 * provides. A sync pass can therefore upsert each incoming rate by remote_id, drop rows whose
 * remote ids are no longer listed, and commit once. GetAll opens its own vehicle connection from a
 * password and returns every rate ordered by film type. Database errors are rewrapped as
 * VehicleException with the inner message appended.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;

namespace Brarenix.DraneVel.CaltaFen.users
{
    /// <summary>
    /// Plain data carrier for one film_rates row. Flag_rate and Revenue start at 0, which is also
    /// the value GetAll leaves in place when the column is NULL.
    /// </summary>
    public class Rate
    {
        public Rate()
        {
            this.Flag_rate = 0;
            this.Revenue = 0;
        }

        public int Id { get; set; }
        public int Remote_Id { get; set; }
        public string Film_Type { get; set; }
        public string Car_Type { get; set; }
        public double Flag_rate { get; set; }
        public double Revenue { get; set; }

    }

    public class RateController
    {
        private static readonly object _syncLogObject = new object();

        public RateController()
        {
        }

        /// <summary>
        /// Looks up the local row by remote_id. It either updates that row and refreshes modified,
        /// or inserts a new row with created and modified both set to the current timestamp.
        /// Returns true on success; failures surface only as VehicleException, never as false.
        /// </summary>
        public bool AddUpdate(Rate rate, SQLiteTransaction transaction)
        {
            // -1 means no row exists yet; if several rows match, the last id read wins.
            int id = -1;
            try
            {
                string command = "select id from film_rates where remote_id = @remote_id ";
                using (SQLiteCommand sqlCommand = new SQLiteCommand())
                {
                    sqlCommand.Transaction = transaction;
                    sqlCommand.CommandText = command;
                    sqlCommand.Parameters.Add(new SQLiteParameter("@remote_id", rate.Remote_Id));
                    using (var reader = sqlCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(reader.GetOrdinal("id")))
                            {
                                id = reader.GetInt32(reader.GetOrdinal("id"));
                            }
                        }
                        sqlCommand.Dispose();
                    }
                        
                        
                    
                    if (id != -1)
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cmd.Transaction = transaction;
                            // remote_id is rewritten with the same value it was matched on.
                            cmd.CommandText = "update film_rates set film_type = @film_type, remote_id = @remote_id, revenue = @revenue, flag_rate = @flag_rate, " +
                            " car_type = @car_type, modified = CURRENT_TIMESTAMP where id = @id ";
                            cmd.Parameters.Add(new SQLiteParameter("@film_type", rate.Film_Type));
                            cmd.Parameters.Add(new SQLiteParameter("@remote_id", rate.Remote_Id));
                            cmd.Parameters.Add(new SQLiteParameter("@revenue", rate.Revenue));
                            cmd.Parameters.Add(new SQLiteParameter("@flag_rate", rate.Flag_rate));
                            cmd.Parameters.Add(new SQLiteParameter("@car_type", rate.Car_Type));
                            cmd.Parameters.Add(new SQLiteParameter("@id", id));
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }
                    }
                    else
                    {
                        // CURRENT_TIMESTAMP is evaluated by SQLite, so created and modified take
                        // the database's clock rather than a value sent from this code.
                        string insert_sql = "insert into film_rates ( remote_id, film_type, revenue, car_type, flag_rate, modified, created ) " +
                            " values ( @remote_id, @film_type, @revenue, @car_type, @flag_rate, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP )";
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cmd.Transaction = transaction;
                            cmd.CommandText = insert_sql;
                            cmd.Parameters.Add(new SQLiteParameter("@remote_id", rate.Remote_Id));
                            cmd.Parameters.Add(new SQLiteParameter("@film_type", rate.Film_Type));
                            cmd.Parameters.Add(new SQLiteParameter("@revenue", rate.Revenue));
                            cmd.Parameters.Add(new SQLiteParameter("@car_type", rate.Car_Type));
                            cmd.Parameters.Add(new SQLiteParameter("@flag_rate", rate.Flag_rate));
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }   
                    }
                    sqlCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                throw new VehicleException("Error occured RateController.AddUpdate function. " + e.Message);
            }

            return true;
        }

        public bool DeleteUnavailable(string ids, SQLiteTransaction transaction)
        {
            try
            {
                string delete_sql = "";
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();

                // Only the exact empty string takes this branch. Null falls through to the else
                // branch, where it is treated as "" and yields a single parameter @id0 bound to an
                // empty string.
                if(ids == "")
                {
                    delete_sql = "delete from film_rates" ;
                }else
                {
                    string[] parts = (ids ?? "").Split(',');
                    List<string> names = new List<string>();
                    for (int i = 0; i < parts.Length; i++)
                    {
                        // Parameter names are generated from the index, so the list's contents
                        // never enter the SQL text itself.
                        string name = "@id" + i;
                        string part = parts[i].Trim();
                        long value;
                        names.Add(name);
                        parameters.Add(new SQLiteParameter(name, long.TryParse(part, out value) ? (object)value : part));
                    }
                    // The not-in list is built from the same names, in the same order, as the
                    // parameters added below.
                    delete_sql = "delete from film_rates where remote_id not in (" + string.Join(", ", names) + ")" ;
                }

                using (SQLiteCommand sqlCommand = new SQLiteCommand())
                {
                    sqlCommand.Transaction = transaction;
                    sqlCommand.CommandText = delete_sql;
                    sqlCommand.Parameters.AddRange(parameters.ToArray());
                    sqlCommand.ExecuteNonQuery();
                    sqlCommand.Dispose();
                }
                    
            }
            catch (Exception e)
            {
                throw new VehicleException("Error occured RateController.DeleteAll function. " + e.Message);
            }

            return true;
        }

        /// <summary>
        /// Reads all rows on a fresh connection. Id and Remote_Id are not read, so they stay 0 in
        /// the returned rates. Returns an empty list for an empty table.
        /// </summary>
        public List<Rate> GetAll(string password)
        {
            List<Rate> item = new List<Rate>();

            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                connection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("select * from film_rates order by film_type", connection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Rate rate = new Rate();
                            rate.Film_Type = reader.GetString(reader.GetOrdinal("film_type"));
                            rate.Car_Type = reader.GetString(reader.GetOrdinal("car_type"));
                            // A NULL flag_rate or revenue leaves the constructor's 0 in place.
                            if (!reader.IsDBNull(reader.GetOrdinal("flag_rate")))
                            {
                                rate.Flag_rate = reader.GetDouble(reader.GetOrdinal("flag_rate"));
                            }
                            if (!reader.IsDBNull(reader.GetOrdinal("revenue")))
                            {
                                rate.Revenue = reader.GetDouble(reader.GetOrdinal("revenue"));
                            }

                            item.Add(rate);
                        }
                    }
                    cmd.Dispose();
                }
                connection.Close();
                connection.Dispose();
            }
            return item;
        }
    }    
}
