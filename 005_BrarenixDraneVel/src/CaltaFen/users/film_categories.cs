/*
 * Stores film categories as rows of the film_types table and reads them back. AddUpdate is the
 * sync path: it runs on the caller's transaction, matches rows by remote_id, and then updates or
 * inserts. For an insert it resolves the parent brand through the brand's remote id, so the brand
 * must already be stored for the link to hold. Add, Update, Delete and GetByBrand each open their
 * own connection from a password, and only Add takes a static lock while it computes the next id.
 * Delete marks rows with is_deleted = 1, and GetByBrand leaves out such rows and the rows of
 * deleted brands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Brarenix.DraneVel.CaltaFen.users
{
    #region "FilmCategory Class"
    /// <summary>
    /// One film_types row. Brand_id is the local brand id, while Remote_Id and Remote_Brand_Id are
    /// the values AddUpdate matches against remote_id columns.
    /// </summary>
    class FilmCategory
    {
        public FilmCategory()
        {
            // Starts as not deleted, so a category built in code and passed to AddUpdate writes
            // is_deleted = 0 unless the caller sets it otherwise.
            this.Is_deleted = 0;
        }

        public int Id { get; set; }
        public int Brand_id { get; set; }
        public string Name { get; set; }
        public int Is_deleted { get; set; }
        public int Remote_Id { get; set; }
        public int Remote_Brand_Id { get; set; }
    }
    #endregion

    class FilmCategoryController
    {
        public FilmCategoryController()
        { }
        #region "Add/Update Film Category from BTA"
        /// <summary>
        /// Returns the same object it was given, with Id set to the local row id, so the caller's
        /// instance is changed too. Every command is bound only to the caller's transaction, so
        /// nothing is committed here. Any failure is rethrown as VehicleException carrying the
        /// original message.
        /// </summary>
        public FilmCategory AddUpdate(FilmCategory category, SQLiteTransaction transaction)
        {
            FilmCategory ret_category = category;
            // -1 means no row has this remote id. When several rows share the remote id, the loop
            // keeps the last one read.
            int db_id = -1;
            try
            {
                string sql = "select id from film_types where remote_id = @remote_id ";
                SQLiteCommand command = new SQLiteCommand();
                command.Transaction = transaction;
                command.CommandText = sql;
                command.Parameters.Add(new SQLiteParameter("@remote_id", category.Remote_Id));
                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("id")))
                    {
                        db_id = reader.GetInt32(reader.GetOrdinal("id"));
                    }
                }
                command.Dispose();
                // Remote_Brand_Id is not used on this path: only name, is_deleted and modified
                // change, so an existing row keeps its current brand_id.
                if (db_id != -1)
                {
                    ret_category.Id = db_id;
                    SQLiteCommand updateCommand = new SQLiteCommand();
                    updateCommand.Transaction = transaction;
                    updateCommand.CommandText = "update film_types set name = @name, is_deleted = @is_deleted, " +
                        " modified = CURRENT_TIMESTAMP where id = @id ";
                    updateCommand.Parameters.Add(new SQLiteParameter("@name", category.Name));
                    updateCommand.Parameters.Add(new SQLiteParameter("@is_deleted", category.Is_deleted));
                    updateCommand.Parameters.Add(new SQLiteParameter("@id", db_id));
                    updateCommand.ExecuteNonQuery();
                }
                else
                {
                    // Resolves the local brand id from the brand's remote id. If no brand row
                    // matches, brand_id stays -1 and the category is inserted with brand_id -1, so
                    // brands should be synced first in the same transaction.
                    string sql1 = "select id from brands where remote_id = @remote_id ";
                    command = new SQLiteCommand();
                    command.Transaction = transaction;
                    command.CommandText = sql1;
                    command.Parameters.Add(new SQLiteParameter("@remote_id", category.Remote_Brand_Id));
                    reader = command.ExecuteReader();
                    int brand_id = -1;
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("id")))
                        {
                            brand_id = reader.GetInt32(reader.GetOrdinal("id"));
                        }
                    }
                    command.Dispose();
                    SQLiteCommand addCommand = new SQLiteCommand();
                    addCommand.Transaction = transaction;
                    addCommand.CommandText = "insert into film_types (name, created, modified, remote_id, is_deleted, brand_id) " +
                        " VALUES (@name, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, @remote_id, @is_deleted, @brand_id )";
                    addCommand.Parameters.Add(new SQLiteParameter("@name", category.Name));
                    addCommand.Parameters.Add(new SQLiteParameter("@remote_id", category.Remote_Id));
                    addCommand.Parameters.Add(new SQLiteParameter("@is_deleted", category.Is_deleted));
                    addCommand.Parameters.Add(new SQLiteParameter("@brand_id", brand_id));
                    addCommand.ExecuteNonQuery();
                    // The insert lets the database choose the id, so the row is read back by
                    // remote_id to fill ret_category.Id. For example, remote id 40 stored as local
                    // row 12 returns Id 12.
                    command = new SQLiteCommand();
                    command.Transaction = transaction;
                    command.CommandText = sql;
                    command.Parameters.Add(new SQLiteParameter("@remote_id", category.Remote_Id));
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("id")))
                        {
                            ret_category.Id = reader.GetInt32(reader.GetOrdinal("id"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps every failure, including a VehicleException thrown inside, so callers see
                // one exception type with this prefix.
                throw new VehicleException("Error occured FilmCategoryController.AddUpdate function. " + ex.Message);
            }
            return ret_category;
        }
        #endregion
        #region "_syncLogObject"
        /// <summary>
        /// Static, so it is shared by every FilmCategoryController in the process. Only Add takes
        /// it, which keeps two concurrent Adds from reading the same max(id)+1. It does not order
        /// inserts made by AddUpdate or by other classes.
        /// </summary>
        private static readonly object _syncLogObject = new object();
        #endregion

        #region "Add/Update Film_Category"
        /// <summary>
        /// Inserts a locally made type whose id is max(id)+1; for example, with ids 1, 2 and 7 the
        /// new row gets 8. Any error is only written to the console and gives false; true once the
        /// row is written.
        /// </summary>
        public bool Add(FilmCategory filmCateory, string db_password)
        {
            lock (_syncLogObject)
            {
                using (SQLiteConnection conn = Connection.GetVehicleConnection(db_password))
                {
                    try
                    {
                        conn.Open();

                        // Stays 1 when the table is empty, because max(id) is then NULL and the
                        // null check skips the read.
                        int last_new_id = 1;
                        SQLiteCommand cmd_new = new SQLiteCommand("select max(id)+1 as new_id from film_types", conn);
                        SQLiteDataReader rd_new = cmd_new.ExecuteReader();

                        while (rd_new.Read())
                        {
                            if (!rd_new.IsDBNull(rd_new.GetOrdinal("new_id")))
                            {
                                last_new_id = rd_new.GetInt32(rd_new.GetOrdinal("new_id"));
                            }
                        }
                        cmd_new.Dispose();
                        //add new
                        SQLiteCommand cmd = new SQLiteCommand("insert into film_types (id, brand_id, name, `created`, `modified` ) " +
                            " values (@id, @brand_id, @name, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP )", conn);

                        // Only id, brand_id and name are written. The object's Is_deleted and
                        // Remote_Id are ignored, so those columns take whatever the table
                        // supplies.
                        cmd.Parameters.Add(new SQLiteParameter("@id", last_new_id));
                        cmd.Parameters.Add(new SQLiteParameter("@brand_id", filmCateory.Brand_id));
                        cmd.Parameters.Add(new SQLiteParameter("@name", filmCateory.Name));

                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                        return true;
                    }
                    catch (Exception e)
                    {
                        // Nothing is printed when Open itself failed, so such an error is dropped
                        // silently and the method returns false.
                        if (conn.State == System.Data.ConnectionState.Open)
                            Console.WriteLine(e.Message);
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            return false;
        }
        #endregion

        #region "Update Film_Category"
        /// <summary>
        /// Errors other than VehicleException are only written to the console and give false; true
        /// once the row is written.
        /// </summary>
        public bool Update(FilmCategory filmCategory, string password)
        {
            // Becomes true as soon as ExecuteNonQuery returns without error. The affected row
            // count is not checked, so an id with no row still gives true.
            bool result = false;
            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    conn.Open();
                    // is_deleted is not part of this statement, so Update cannot restore a deleted
                    // category. Brand_id is written exactly as given.
                    SQLiteCommand cmd = new SQLiteCommand("update film_types set name = @name, brand_id = @brand_id, modified = CURRENT_TIMESTAMP WHERE id = @id", conn);
                    cmd.Parameters.Add(new SQLiteParameter("@name", filmCategory.Name));
                    cmd.Parameters.Add(new SQLiteParameter("@brand_id", filmCategory.Brand_id));
                    cmd.Parameters.Add(new SQLiteParameter("@id", filmCategory.Id));

                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    result = true;
                }
                catch (VehicleException ext)
                {
                    throw ext;
                }
                catch (Exception e)
                {
                    if (conn.State == System.Data.ConnectionState.Open)
                        Console.WriteLine(e.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            return result;
        }
        #endregion

        #region "Delete Film_Category"
        public bool Delete(int id, string password)
        {
            // Id 1 is never marked deleted and gives false. Every other id gives true, even when
            // no row has that id, and errors from Open or the update propagate to the caller.
            if (id == 1)
            {
                return false;
            }
            SQLiteConnection conn = Connection.GetVehicleConnection(password);
            conn.Open();
            // Soft delete: the row stays in the table. The is_deleted = 0 filters in GetByBrand
            // and in the film name and length lookups that join through film_types then leave it
            // out.
            SQLiteCommand cmd = new SQLiteCommand("update film_types set is_deleted = 1 where id = @id", conn);
            cmd.Parameters.Add(new SQLiteParameter("@id", id));

            cmd.ExecuteNonQuery();
            conn.Close();

            return true;
        }
        #endregion

        #region "Get Film_Cateogories"
        /// <summary>
        /// The brand is matched by name, so if several non-deleted brands share that name, their
        /// categories are merged into one list sorted by category name. A null brand name is sent
        /// as an empty string. Only Id, Brand_id and Name are filled; the remote ids stay 0, and
        /// Is_deleted stays 0, which agrees with the filter.
        /// </summary>
        public List<FilmCategory> GetByBrand(string brand_name, string password)
        {
            List<FilmCategory> list = new List<FilmCategory>();
            SQLiteConnection conn = Connection.GetVehicleConnection(password);
            conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand("select * from film_types WHERE is_deleted = 0 AND brand_id in (select id from brands where is_deleted = 0 AND name = @brand_name) order by name", conn))
            {
                cmd.Parameters.Add(new SQLiteParameter("@brand_name", brand_name ?? string.Empty));
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        FilmCategory filmCategory = new FilmCategory();
                        filmCategory.Id = reader.GetInt32(reader.GetOrdinal("id"));
                        filmCategory.Brand_id = reader.GetInt32(reader.GetOrdinal("brand_id"));
                        filmCategory.Name = reader.GetString(reader.GetOrdinal("name"));
                        list.Add(filmCategory);
                    }
                }
            }
            conn.Close();
            return list;
        }
        #endregion


    }
}
