/*
 * Keeps a local SQLite film_inventories table in line with a list of film rolls keyed by
 * remote_id. AddUpdate inserts or updates one roll, and DeleteUnavailable removes every row whose
 * remote_id is not in a comma-separated list. Both run on a transaction passed in by the caller,
 * so the caller owns the connection, the commit and the rollback. GetAll opens its own
 * password-based connection and reads every row back, sorted by brand, type and name. The two
 * write methods rethrow any failure as VehicleException carrying the original message, while
 * GetAll lets reader errors reach its caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Controls;

namespace Brarenix.DraneVel.CaltaFen
{
    partial class FilmInventoryController
    {
        
        public FilmInventoryController()
        {
            
        }

        /// <summary>
        /// Works as an upsert keyed on remote_id. It first looks up the local id, then updates that
        /// row or inserts a new one. It returns true on success and throws on any failure, so it
        /// never returns false.
        /// </summary>
        public bool AddUpdate(FilmInventory film, SQLiteTransaction transaction)
        {
            // -1 means no matching row was found. It stays -1 when the select returns no rows or
            // only a null id.
            int id = -1;

            try
            {

                string sql = "select id from film_inventories where remote_id = @remote_id ";

                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;

                    cmd.Parameters.Add(new SQLiteParameter("@remote_id", film.Remote_Id));

                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        // If several rows share the same remote_id, the loop keeps the last id
                        // read, and only that row is updated.
                        while (dr.Read())
                        {
                            if (dr.IsDBNull(dr.GetOrdinal("id")) == false)
                            {
                                id = dr.GetInt32(dr.GetOrdinal("id"));
                            }
                        }
                    }

                    cmd.Dispose();
                }

                if (id != -1)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;

                        // Every data column is overwritten and modified is stamped, while created
                        // is left unchanged. Unlike the insert, text values are written as given,
                        // without Trim, so a null Brand or Film_Name reaches the database here
                        // instead of throwing.
                        cmd.CommandText = "update film_inventories set film_brand = @brand, film_type = @film_type, film_name = @film_name, remote_id = @remote_id, width = @film_width, "
                            + " Original_roll_length = @Original_roll_length, length_remaining = @remaining_length, Inventory_units = @Inventory_units, Box_number = @Box_number, Material_number = @Material_number, "
                            + " Roll_cost = @Roll_cost, price_per_sq_ft = @price_per_sq_ft, lot_number = @lot_number, is_locked = @is_locked, "
                            + " modified = CURRENT_TIMESTAMP where id = @id ";

                        // SQLite has no boolean type, so the flag is stored as 1 or 0. GetAll
                        // reads 1 as true and any other value as false.
                        int isLocked = 0;
                        if (film.Is_locked) { isLocked = 1; }
                        cmd.Parameters.Add(new SQLiteParameter("@brand", film.Brand));
                        cmd.Parameters.Add(new SQLiteParameter("@film_type", film.Category));
                        cmd.Parameters.Add(new SQLiteParameter("@film_name", film.Film_Name));
                        cmd.Parameters.Add(new SQLiteParameter("@remote_id", film.Remote_Id));
                        cmd.Parameters.Add(new SQLiteParameter("@film_width", film.Film_width));
                        cmd.Parameters.Add(new SQLiteParameter("@Original_roll_length", film.Original_roll_length));
                        cmd.Parameters.Add(new SQLiteParameter("@remaining_length", film.Remaining_length));
                        cmd.Parameters.Add(new SQLiteParameter("@Inventory_units", film.Inventory_units));
                        cmd.Parameters.Add(new SQLiteParameter("@Box_number", film.Box_number));
                        cmd.Parameters.Add(new SQLiteParameter("@Material_number", film.Material_number));
                        cmd.Parameters.Add(new SQLiteParameter("@Roll_cost", film.Roll_cost));
                        cmd.Parameters.Add(new SQLiteParameter("@price_per_sq_ft", film.Price_per_sqr_foot));
                        cmd.Parameters.Add(new SQLiteParameter("@lot_number", film.Lot_number));
                        cmd.Parameters.Add(new SQLiteParameter("@is_locked", isLocked));
                        cmd.Parameters.Add(new SQLiteParameter("@id", id));

                        cmd.ExecuteNonQuery();

                        cmd.Dispose();
                    }
                }
                else
                {


                    // Sets modified and created to the same CURRENT_TIMESTAMP. Parameter names
                    // differ in case from the update's, but each command only has to match its own
                    // names.
                    string insertSql = "insert into film_inventories ( remote_id, film_brand, film_type, film_name, Lot_number, width, Original_roll_length, length_remaining, "
                                      + " Inventory_units, Box_number, Material_number, Roll_cost, price_per_sq_ft, is_locked, modified, created ) "
                                      + " values ( @remote_id, @brand, @film_type, @film_name, @lot_number, @film_width, @original_roll_length, @remaining_length, "
                                      + " @inventory_units, @box_number, @material_number, @roll_cost, @price_per_sq_ft, @is_locked, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP )";

                    int isLocked = 0;
                    if (film.Is_locked) { isLocked = 1; }

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = insertSql;

                        cmd.Parameters.Add(new SQLiteParameter("@remote_id", film.Remote_Id));
                        // Trim throws on a null string, and the catch turns that into a
                        // VehicleException. So an insert needs Brand, Category, Film_Name and
                        // Lot_number to be non-null.
                        cmd.Parameters.Add(new SQLiteParameter("@brand", film.Brand.Trim()));
                        cmd.Parameters.Add(new SQLiteParameter("@film_type", film.Category.Trim()));
                        cmd.Parameters.Add(new SQLiteParameter("@film_name", film.Film_Name.Trim()));
                        cmd.Parameters.Add(new SQLiteParameter("@lot_number", film.Lot_number.Trim()));
                        cmd.Parameters.Add(new SQLiteParameter("@film_width", film.Film_width));
                        cmd.Parameters.Add(new SQLiteParameter("@original_roll_length", film.Original_roll_length));
                        cmd.Parameters.Add(new SQLiteParameter("@remaining_length", film.Remaining_length));
                        cmd.Parameters.Add(new SQLiteParameter("@inventory_units", film.Inventory_units));
                        cmd.Parameters.Add(new SQLiteParameter("@box_number", film.Box_number));
                        cmd.Parameters.Add(new SQLiteParameter("@material_number", film.Material_number));
                        cmd.Parameters.Add(new SQLiteParameter("@roll_cost", film.Roll_cost));
                        cmd.Parameters.Add(new SQLiteParameter("@price_per_sq_ft", film.Price_per_sqr_foot));
                        cmd.Parameters.Add(new SQLiteParameter("@is_locked", isLocked));

                        cmd.ExecuteNonQuery();

                        cmd.Dispose();
                    }

                }
            }
            catch (Exception ex)
            {
                // Only the original message is carried over into the new exception, not its type
                // or stack trace.
                throw new VehicleException("Error occured FilmInventoryController.AddUpdate function. " + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Deletes every row whose remote_id is not listed in ids. An empty string deletes every
        /// row. A null ids fails at Split and surfaces as VehicleException.
        /// </summary>
        public bool DeleteUnavailable(string ids, SQLiteTransaction transaction)
        {

            try
            {
                string sql = "";
                // Stays empty on the delete-all path, so the binding loop below adds no
                // parameters.
                string[] idParts = new string[0];

                if (ids == "")
                {
                    sql = "delete from film_inventories";
                }
                else
                {
                    // For example, "12, 7,abc" gives three parts and the SQL "where remote_id not
                    // in (@remote_id0, @remote_id1, @remote_id2)". The loop below binds values to
                    // those same indexed names, so both loops must walk idParts in the same order.
                    idParts = ids.Split(',');
                    List<string> paramNames = new List<string>();
                    for (int index = 0; index < idParts.Length; index++)
                    {
                        paramNames.Add("@remote_id" + index);
                    }
                    sql = "delete from film_inventories where remote_id not in (" + string.Join(", ", paramNames) + ")";
                }

                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;

                    for (int index = 0; index < idParts.Length; index++)
                    {
                        string part = idParts[index].Trim();
                        long number;
                        // Parts that parse as a long are bound as integers, such as " 7", which is
                        // trimmed to 7. Anything else, such as "abc", is bound as text. An empty
                        // part from "12,,7" is bound as an empty string.
                        object value = long.TryParse(part, out number) ? (object)number : part;
                        cmd.Parameters.Add(new SQLiteParameter("@remote_id" + index, value));
                    }

                    cmd.ExecuteNonQuery();

                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new VehicleException("Error occured FilmInventoryController.DeleteAll function. " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Uses its own connection from Connection.GetCustomerConnection rather than a caller's
        /// transaction. An empty table gives an empty list, not null.
        /// </summary>
        public List<FilmInventory> GetAll(string password)
        {

            List<FilmInventory> list = new List<FilmInventory>();

            using (SQLiteConnection conn = Connection.GetCustomerConnection(password))
            {

                conn.Open();

                // select * means each column is found by name through GetOrdinal, so the column
                // order in the table does not matter.
                string sql = "select * from film_inventories order by film_brand, film_type, film_name";

                using (SQLiteCommand cmd = new SQLiteCommand())
                {

                    cmd.Connection = conn;
                    cmd.CommandText = sql;

                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            FilmInventory obj = new FilmInventory();
                            // id, is_locked, remote_id, film_brand, film_type, film_name,
                            // lot_number and width are read without a null check. A null in any of
                            // them throws out of GetAll, because this method has no catch.
                            obj.Id = dr.GetInt32(dr.GetOrdinal("id"));

                            if (dr.GetInt32(dr.GetOrdinal("is_locked")) == 1)
                            {
                                obj.Is_locked = true;
                            }
                            else
                            {
                                obj.Is_locked = false;
                            }

                            // remote_id is read as a 32-bit int, while DeleteUnavailable can bind
                            // ids as 64-bit longs.
                            obj.Remote_Id = dr.GetInt32(dr.GetOrdinal("remote_id"));
                            obj.Brand = dr.GetString(dr.GetOrdinal("film_brand"));
                            obj.Category = dr.GetString(dr.GetOrdinal("film_type"));
                            obj.Film_Name = dr.GetString(dr.GetOrdinal("film_name"));
                            obj.Lot_number = dr.GetString(dr.GetOrdinal("lot_number"));
                            // width is read as single-precision float, while the lengths and costs
                            // below are read as double.
                            obj.Film_width = dr.GetFloat(dr.GetOrdinal("width"));

                            // For each nullable column, a null skips the assignment and leaves the
                            // property at whatever FilmInventory sets by default.
                            if (dr.IsDBNull(dr.GetOrdinal("original_roll_length")) == false)
                            {
                                obj.Original_roll_length = dr.GetDouble(dr.GetOrdinal("original_roll_length"));
                            }

                            if (dr.IsDBNull(dr.GetOrdinal("length_remaining")) == false)
                            {
                                obj.Remaining_length = dr.GetDouble(dr.GetOrdinal("length_remaining"));
                            }

                            if (dr.IsDBNull(dr.GetOrdinal("inventory_units")) == false)
                            {
                                obj.Inventory_units = dr.GetDouble(dr.GetOrdinal("inventory_units"));
                            }              

                            if (dr.IsDBNull(dr.GetOrdinal("box_number")) == false)
                            {
                                obj.Box_number = dr.GetString(dr.GetOrdinal("box_number"));
                            }

                            if (dr.IsDBNull(dr.GetOrdinal("material_number")) == false)
                            {
                                obj.Material_number = dr.GetString(dr.GetOrdinal("material_number"));
                            }

                            // square_ft_of_inventory is read here but is written by neither the
                            // insert nor the update in AddUpdate.
                            if (dr.IsDBNull(dr.GetOrdinal("square_ft_of_inventory")) == false)
                            {
                                obj.Sqr_foot_of_inventory = dr.GetDouble(dr.GetOrdinal("square_ft_of_inventory"));
                            }

                            if (dr.IsDBNull(dr.GetOrdinal("roll_cost")) == false)
                            {
                                obj.Roll_cost = dr.GetDouble(dr.GetOrdinal("roll_cost"));
                            }

                            if (dr.IsDBNull(dr.GetOrdinal("price_per_sq_ft")) == false)
                            {
                                obj.Price_per_sqr_foot = dr.GetDouble(dr.GetOrdinal("price_per_sq_ft"));
                            }

                            // Rows are added in the order of the query's brand, type and name
                            // sort, so the list keeps that order.
                            list.Add(obj);
                        }
                    }

                    cmd.Dispose();
                }

                // The using block would dispose the connection anyway, so these explicit calls
                // only close it before the list is returned.
                conn.Close();
                conn.Dispose();
            }

            return list;
        }

    }
}
