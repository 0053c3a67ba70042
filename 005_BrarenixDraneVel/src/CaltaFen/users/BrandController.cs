/*
 * Stores and reads brand records in a SQLite brands table and maps them to Brand objects.
 * AddUpdate and HideAll run inside a transaction the caller owns. Add, Update, Delete and GetAll
 * open their own connection through Connection.GetVehicleConnection with the given password.
 * Removal never deletes rows; it sets is_deleted to 1, and GetAll returns only rows where it is 0.
 * If a caller runs HideAll and then AddUpdate for each incoming brand in the same transaction,
 * only the brands passed in stay visible, because AddUpdate sets is_deleted back to 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Brarenix.DraneVel.CaltaFen.users;
using Brarenix.DraneVel.CaltaFen;
using Newtonsoft.Json;

namespace Brarenix.DraneVel.CaltaFen.users
{
    class BrandController
    {
        /// <summary>
        /// Static, so every BrandController instance shares this one lock. Only Add takes it, which
        /// keeps Add's max(id)+1 read and its insert together against other Add calls in the same
        /// process.
        /// </summary>
        private static readonly object _syncLogObject = new object();

        public BrandController()
        {

        }



        /// <summary>
        /// Matches on remote_id rather than Id. If a row is found, it rewrites that row's name,
        /// clears is_deleted and copies the row id into the brand. Otherwise it inserts a row and
        /// reads it back to learn the new id. For example, if remote_id 42 is stored under id 7,
        /// the result has Id 7 and the row is updated. brand2 refers to the same object as brand,
        /// so the caller's instance is changed too. Any failure is rethrown as a VehicleException
        /// that carries only the original message.
        /// </summary>
        public Brand AddUpdate(Brand brand, SQLiteTransaction transaction)
        {
            Brand brand2 = brand;

            // -1 is the "not found" marker. If several rows share a remote_id, the loop keeps the
            // id of the last row read.
            int id = -1;
            try
            {
                string sql2 = "select id from brands where remote_id = @remote_id ";

                SQLiteCommand cmd3 = new SQLiteCommand();
                cmd3.Transaction = transaction;
                cmd3.CommandText = sql2;
                cmd3.Parameters.Add(new SQLiteParameter("@remote_id", brand.Remote_Id));
                SQLiteDataReader reader3 = cmd3.ExecuteReader();
                while (reader3.Read())
                {
                    if (!reader3.IsDBNull(reader3.GetOrdinal("id")))
                    {
                        id = reader3.GetInt32(reader3.GetOrdinal("id"));
                    }
                }
                cmd3.Dispose();

                // An update on an existing row resets modified but leaves created as it was.
                if (id != -1)
                {
                    brand2.Id = id;
                    //Update
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Transaction = transaction;
                    cmd.CommandText = "update brands set name = @name, remote_id = @remote_id, is_deleted = 0, " +
                                      " modified = CURRENT_TIMESTAMP where id = @id ";
                    cmd.Parameters.Add(new SQLiteParameter("@name", brand.Name));
                    cmd.Parameters.Add(new SQLiteParameter("@remote_id", brand.Remote_Id));
                    cmd.Parameters.Add(new SQLiteParameter("@id", id));



                    cmd.ExecuteNonQuery();
                }
                else
                {
                    //Insert

                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Transaction = transaction;
                    cmd.CommandText = "insert into brands (name, created, modified, remote_id, is_deleted) " +
                                      " VALUES (@name, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, @remote_id, 0 )";
                    cmd.Parameters.Add(new SQLiteParameter("@name", brand.Name));
                    cmd.Parameters.Add(new SQLiteParameter("@remote_id", brand.Remote_Id));
                    cmd.ExecuteNonQuery();

                    // The insert sets no id itself, so the same remote_id lookup is run again to
                    // fetch the id the database assigned.
                    cmd3 = new SQLiteCommand();
                    cmd3.Transaction = transaction;
                    cmd3.CommandText = sql2;
                    cmd3.Parameters.Add(new SQLiteParameter("@remote_id", brand.Remote_Id));
                    reader3 = cmd3.ExecuteReader();
                    while (reader3.Read())
                    {
                        if (!reader3.IsDBNull(reader3.GetOrdinal("id")))
                        {
                            brand2.Id = reader3.GetInt32(reader3.GetOrdinal("id"));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new VehicleException("Error occured BrandController.AddUpdate function. " + e.Message);
            }
            return brand2;
        }


        /// <summary>
        /// Picks the next id as max(id)+1 and inserts it explicitly together with the name, for
        /// example ids 1 to 5 give 6. remote_id and is_deleted are not set here. Returns true on
        /// success. On any exception it writes the message to the console, but only if the
        /// connection is still open, and then returns false.
        /// </summary>
        public bool Add(Brand brand, string db_password)
        {
            lock (_syncLogObject)
            {
                using (SQLiteConnection connection = Connection.GetVehicleConnection(db_password))
                {
                    try
                    {
                        connection.Open();
                        // On an empty table max(id) is NULL, so the IsDBNull check leaves the
                        // default of 1.
                        int id = 1;
                        SQLiteCommand cmd2 = new SQLiteCommand("select max(id)+1 as new_id from brands", connection);
                        SQLiteDataReader reader2 = cmd2.ExecuteReader();
                        while (reader2.Read())
                        {
                            if (!reader2.IsDBNull(reader2.GetOrdinal("new_id")))
                            {
                                id = reader2.GetInt32(reader2.GetOrdinal("new_id"));
                            }
                        }
                        cmd2.Dispose();
                        SQLiteCommand cmd = new SQLiteCommand("insert into brands (id, name, `created`, `modified` ) " +
                        " values (@id, @name, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP )", connection);
                        cmd.Parameters.Add(new SQLiteParameter("@id", id));
                        cmd.Parameters.Add(new SQLiteParameter("@name", brand.Name));
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                        return true;
                    }
                    catch (Exception ex)
                    {
                        if (connection.State == System.Data.ConnectionState.Open) Console.WriteLine(ex.Message);
                    }
                    finally
                    {
                        // This runs even after the return in the try block, so the connection is
                        // closed on both paths.
                        connection.Close();
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Changes only the name and modified stamp of the row with brand.Id. Returns true once the
        /// statement runs, even if no row had that id. A VehicleException is rethrown; any other
        /// exception is printed if the connection is open and gives false.
        /// </summary>
        public bool Update(Brand brand, string password)
        {
            bool result = false;
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    SQLiteCommand cmd = new SQLiteCommand("update brands set name = @name, modified = CURRENT_TIMESTAMP WHERE id = @id", connection);
                    cmd.Parameters.Add(new SQLiteParameter("@name", brand.Name));
                    cmd.Parameters.Add(new SQLiteParameter("@id", brand.Id));
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    result = true;
                }
                catch (VehicleException ex)
                {
                    throw ex;
                }
                catch (Exception e1)
                {
                    if (connection.State == System.Data.ConnectionState.Open) Console.WriteLine(e1.Message);
                }
                finally
                {
                    connection.Close();
                }
            }
            return result;
        }
        /// <summary>
        /// Flags every brand row as deleted inside the caller's transaction, with no filter. Errors
        /// are wrapped in VehicleException as in AddUpdate.
        /// </summary>
        public void HideAll(SQLiteTransaction transaction)
        {
            try
            {
                string sql = "update brands set is_deleted = 1";
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Transaction = transaction;
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();


            }
            catch (Exception e)
            {
                throw new VehicleException("Error occured BrandController.HideAll function. " + e.Message);
            }
        }

        /// <summary>
        /// The brand with id 1 is never hidden and gives false. For any other id it sets is_deleted
        /// and returns true, whether or not a row matched.
        /// </summary>
        public bool Delete(int id, string password)
        {
            if (id == 1) return false;
            SQLiteConnection connection = Connection.GetVehicleConnection(password);
            connection.Open();
            SQLiteCommand cmd = new SQLiteCommand("update brands set is_deleted = 1 where id = @id", connection);
            cmd.Parameters.Add(new SQLiteParameter("@id", id));
            cmd.ExecuteNonQuery();
            connection.Close();
            return true;
        }




        /// <summary>
        /// Returns the brands not flagged as deleted, sorted by name. Only Id and Name are filled
        /// on each Brand. A row with a NULL name would make GetString throw.
        /// </summary>
        public List<Brand> GetAll(string password)
        {
            List<Brand> brands = new List<Brand>();

            SQLiteConnection connection = Connection.GetVehicleConnection(password);
            connection.Open();
            using (SQLiteCommand cmd = new SQLiteCommand("select * from brands WHERE is_deleted = 0 order by name", connection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Brand brand = new Brand();
                        brand.Id = reader.GetInt32(reader.GetOrdinal("id"));
                        brand.Name = reader.GetString(reader.GetOrdinal("name"));
                        brands.Add(brand);
                    }
                }
            }
            connection.Close();
            return brands;
        }
    }
}
