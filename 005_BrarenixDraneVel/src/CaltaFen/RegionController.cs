/*
 * Reads and writes rows of the regions table in a SQLite database whose connection comes from
 * Connection.GetCustomerConnection with a password, mapping each row's id, name and country_id to
 * a Region. Upserts pass down three AddUpdate overloads: the password form opens a connection, the
 * connection form wraps the work in a transaction and commits it, and the transaction form checks
 * by id whether to update or insert. import_all feeds regions downloaded as JSON into that same
 * transaction form, so a whole import can share one caller-owned transaction. The remaining
 * methods each open their own connection for a single query or statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Net;
namespace Brarenix.DraneVel.CaltaFen
{
    class RegionController
    {
        /// <summary>
        /// Returns false instead of throwing when a non-VehicleException escapes, such as a failed
        /// Open. A VehicleException from the lower overloads reaches the caller.
        /// </summary>
        public Boolean AddUpdate(Region region, String password)
        {
            bool ret = false;
            using (SQLiteConnection sqlite_conn = Connection.GetCustomerConnection(password))
            {
                try
                {
                    sqlite_conn.Open();
                    ret = AddUpdate(region, sqlite_conn);
                }
                catch (VehicleException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    if (sqlite_conn.State == ConnectionState.Open)
                        Console.WriteLine(ex.Message);
                }
                finally
                {
                    sqlite_conn.Close();
                }
            }
            return ret;
        }
        /// <summary>
        /// Opens the connection if needed, runs the upsert in its own transaction and commits. On a
        /// non-VehicleException the transaction is rolled back if the connection is still open, the
        /// message is logged and false is returned. The finally block closes the connection even
        /// when the caller passed it in already open, so the caller must reopen it before using it
        /// again.
        /// </summary>
        public Boolean AddUpdate(Region region, SQLiteConnection connection)
        {
            bool ret = false;
            SQLiteTransaction transaction = null;
            try
            {
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                transaction = connection.BeginTransaction();
                ret = AddUpdate(region, transaction);
                transaction.Commit();
            }
            catch (VehicleException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                if (connection.State == ConnectionState.Open)
                {
                    transaction.Rollback();
                    Console.WriteLine(ex.Message);
                }
            }
            finally
            {
                if (transaction != null)
                    transaction.Dispose();
                connection.Close();
            }
            return ret;
        }
        /// <summary>
        /// Works only through the given transaction and neither commits nor rolls back, leaving
        /// that to the caller. Any exception inside, including the VehicleException raised for
        /// duplicate ids, is logged and replaced with a generic VehicleException, so callers see
        /// only that type from here.
        /// </summary>
        public Boolean AddUpdate(Region region, SQLiteTransaction transaction)
        {
            try
            {
                string query = "select count(*) from regions where id = @id";
                SQLiteCommand sqlite_cmd = new SQLiteCommand
                {
                    Transaction = transaction,
                    CommandText = query
                };
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@id", region.Id));
                sqlite_cmd.ExecuteNonQuery();
                // The count decides the branch: 0 inserts a row with the given id, 1 updates name
                // and country_id of that row, and any count above 1 throws instead of writing.
                int exist = Convert.ToInt32(sqlite_cmd.ExecuteScalar());
                if (exist > 1)
                    throw new VehicleException("Unable to add region. To many already exist");
                else if (exist == 1)
                {
                    string queryUpdate = "update regions set name = @name, country_id = @country_id where id = @id";
                    SQLiteCommand sqlite_cmdUpdate = new SQLiteCommand
                    {
                        Transaction = transaction,
                        CommandText = queryUpdate
                    };
                    // Name is trimmed before it is stored, so " North " is saved as "North". A
                    // null Name throws at this call and ends up as the generic VehicleException.
                    sqlite_cmdUpdate.Parameters.Add(new SQLiteParameter("@name", region.Name.Trim()));
                    sqlite_cmdUpdate.Parameters.Add(new SQLiteParameter("@country_id", region.Country_id));
                    sqlite_cmdUpdate.Parameters.Add(new SQLiteParameter("@id", region.Id));
                    sqlite_cmdUpdate.ExecuteNonQuery();

                }
                else
                {
                    string queryInsert = "insert into regions(id, name, country_id) values(@id, @name, @country_id)";
                    SQLiteCommand sqlite_cmdInsert = new SQLiteCommand
                    {
                        Transaction = transaction,
                        CommandText = queryInsert
                    };
                    sqlite_cmdInsert.Parameters.Add(new SQLiteParameter("@id", region.Id));
                    sqlite_cmdInsert.Parameters.Add(new SQLiteParameter("@name", region.Name.Trim()));
                    sqlite_cmdInsert.Parameters.Add(new SQLiteParameter("@country_id", region.Country_id));
                    sqlite_cmdInsert.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw new VehicleException("Unable to add region. Error occured addUpdate function.");
            }
            return true;
        }
        /// <summary>
        /// Deletes by id and returns true whether or not a row matched, because the affected-row
        /// count from ExecuteNonQuery is not checked.
        /// </summary>
        public Boolean Delete(int id, String password)
        {
            SQLiteConnection sqlite_conn = Connection.GetCustomerConnection(password);
            sqlite_conn.Open();
            SQLiteCommand cmd = new SQLiteCommand("delete from regions where id = @id", sqlite_conn);
            cmd.Parameters.Add(new SQLiteParameter("@id", id));
            cmd.ExecuteNonQuery();
            sqlite_conn.Close();
            return true;
        }
        public Region GetById(int region_id, String password)
        {
            // Starts as a default Region, so an id with no row yields that object rather than
            // null. If several rows share the id, the last one read is the one returned.
            Region ret = new Region();
            SQLiteConnection sqlite_conn = Connection.GetCustomerConnection(password);
            sqlite_conn.Open();
            string query = "select * from regions where id = @region_id";
            SQLiteCommand cmd = new SQLiteCommand
            {
                Connection = sqlite_conn,
                CommandText = query
            };
            cmd.Parameters.Add(new SQLiteParameter("@region_id", region_id));
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    ret = new Region(reader.GetInt32(reader.GetOrdinal("id")), reader.GetString(reader.GetOrdinal("name")), reader.GetInt32(reader.GetOrdinal("country_id")));
                }
            }
            sqlite_conn.Close();
            return ret;
        }
        public List<Region> GetAll(String password)
        {
            List<Region> ret = new List<Region>();
            SQLiteConnection sqlite_conn = Connection.GetCustomerConnection(password);
            sqlite_conn.Open();
            // Rows come back sorted by name and each becomes a Region built from id, name and
            // country_id. An empty table gives an empty list.
            using (SQLiteCommand cmd = new SQLiteCommand("select * from regions order by name", sqlite_conn))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        Region obj = new Region(reader.GetInt32(reader.GetOrdinal("id")), reader.GetString(reader.GetOrdinal("name")), reader.GetInt32(reader.GetOrdinal("country_id")));
                        ret.Add(obj);
                    }
            }
            sqlite_conn.Close();
            return ret;
        }
        /// <summary>
        /// Uses the same row mapping as GetAll, limited to one country_id and also sorted by name.
        /// A country with no regions gives an empty list.
        /// </summary>
        public List<Region> Get_by_country(int country_id, String password)
        {
            List<Region> ret = new List<Region>();
            SQLiteConnection sqlite_conn = Connection.GetCustomerConnection(password);
            sqlite_conn.Open();
            string query = "select * from regions where country_id = @country_id order by name";
            SQLiteCommand cmd = new SQLiteCommand
            {
                Connection = sqlite_conn,
                CommandText = query
            };
            cmd.Parameters.Add(new SQLiteParameter("@country_id", country_id));
            using (SQLiteDataReader reader = cmd.ExecuteReader())
                while (reader.Read())
                {
                    Region obj = new Region(reader.GetInt32(reader.GetOrdinal("id")), reader.GetString(reader.GetOrdinal("name")), reader.GetInt32(reader.GetOrdinal("country_id")));
                    ret.Add(obj);
                }
            sqlite_conn.Close();
            return ret;
        }
        /// <summary>
        /// Updates without checking that the row exists and without a transaction. An id with no
        /// row changes nothing and still returns true.
        /// </summary>
        public Boolean Update(Region region, String password)
        {
            SQLiteConnection sqlite_conn = Connection.GetCustomerConnection(password);
            sqlite_conn.Open();
            SQLiteCommand cmd = new SQLiteCommand("update regions set name = @name, country_id = @country_id where id= @id", sqlite_conn);
            cmd.Parameters.Add(new SQLiteParameter("@name", region.Name.Trim() ));
            cmd.Parameters.Add(new SQLiteParameter("@country_id", region.Country_id));
            cmd.Parameters.Add(new SQLiteParameter("@id", region.Id));
            cmd.ExecuteNonQuery();
            sqlite_conn.Close();
            return true;
        }
        /// <summary>
        /// Writes each downloaded region through the given transaction, which the caller opens and
        /// later commits or rolls back. The URL is server, "regions/export/" and msn joined
        /// directly, with no separator added.
        /// </summary>
        public void import_all(SQLiteTransaction transaction, WebClient client, string server, string msn)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string response = client.DownloadString(server + "regions/export/" + msn);
            // JavaScriptSerializer turns a JSON array into object[] and each JSON object into a
            // dictionary. The response is therefore read as an array whose items each hold a
            // "Region" object with id, name and country_id.
            dynamic dynObj = (serializer.DeserializeObject(response));
            for (var data = 0; data < dynObj.Length; data++)
            {
                Console.WriteLine(dynObj[data]["Region"]["id"] + " " + dynObj[data]["Region"]["name"]);
                // Both values start at 0 and keep it if their conversion fails. The failure is
                // only logged, and the region is still passed on with id 0 or country 0. If the id
                // converts but the country does not, the id is kept.
                int region_id = 0;
                int region_Country = 0;
                try
                {
                    region_id = Convert.ToInt32(dynObj[data]["Region"]["id"]);
                    region_Country = Convert.ToInt32(dynObj[data]["Region"]["country_id"]);
                }
                catch (FormatException e)
                {
                    Console.WriteLine("Input string is not a sequence of digits." + e.Message);
                }
                catch (OverflowException e)
                {
                    Console.WriteLine("The number cannot fit in an Int32. " + e.Message);
                }
                Region lc = new Region(region_id, dynObj[data]["Region"]["name"], region_Country);
                // A failure here comes out as a VehicleException and ends the loop. Regions
                // already written stay in the transaction for the caller to commit or roll back.
                AddUpdate(lc, transaction);
            }
        }
    }
}
