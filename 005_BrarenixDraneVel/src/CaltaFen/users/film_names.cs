/*
 * Stores film names in film_names, each tied to a film type through film_type_id. AddUpdate syncs
 * one name inside the caller's transaction by remote_id and links a new row to the type found by
 * its remote id. Add, Update, Delete and GetByCategory each open their own connection from a
 * password, and only Add serializes on this class's static lock while it picks max(id)+1. Unlike
 * film types, Delete removes the row outright. GetByCategory finds names through a type name and a
 * brand name, leaving out deleted rows at each level.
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
    #region "class FilmName"
    /// <summary>
    /// One film_names row. Remote_Id and Remote_Film_Type_Id are the values AddUpdate matches
    /// against remote_id columns.
    /// </summary>
    class FilmName
    {
        public FilmName()
        {
            // Starts as not deleted, so AddUpdate writes is_deleted = 0 unless the caller sets it.
            this.Is_deleted = 0;
        }


        public int Id { get; set; }
        /// <summary>
        /// Filled from and written to film_type_id.
        /// </summary>
        public int Film_category_id { get; set; }
        public string Name { get; set; }
        public int Is_deleted { get; set; }
        public int Remote_Id { get; set; }
        public int Remote_Film_Type_Id { get; set; }
    }
    #endregion

    class FilmNameController
    {
        public FilmNameController()
        { }

        #region "Add/Update Film Name from BTA"
        /// <summary>
        /// Returns the object it was given, with Id set to the local row. Every command runs only
        /// on the caller's transaction, and any error is rethrown as VehicleException with the
        /// original message appended.
        /// </summary>
        public FilmName AddUpdate(FilmName name, SQLiteTransaction transaction)
        {
            FilmName ret_name = name;
            int db_id = -1;
            try
            {
                string sql = "select id from film_names where remote_id = @remote_id ";
                SQLiteCommand command = new SQLiteCommand();
                command.Transaction = transaction;
                command.CommandText = sql;
                command.Parameters.Add(new SQLiteParameter("@remote_id", name.Remote_Id));
                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("id")))
                    {
                        db_id = reader.GetInt32(reader.GetOrdinal("id"));
                    }
                }
                command.Dispose();
                // An existing row only gets name, is_deleted and modified refreshed.
                // Remote_Film_Type_Id is not used here, so the row stays under its current type.
                if (db_id != -1)
                {
                    ret_name.Id = db_id;
                    SQLiteCommand updateCommand = new SQLiteCommand();
                    updateCommand.Transaction = transaction;
                    updateCommand.CommandText = "update film_names set name = @name, is_deleted = @is_deleted, " +
                        " modified = CURRENT_TIMESTAMP where id = @id ";
                    updateCommand.Parameters.Add(new SQLiteParameter("@name", name.Name));
                    updateCommand.Parameters.Add(new SQLiteParameter("@is_deleted", name.Is_deleted));
                    updateCommand.Parameters.Add(new SQLiteParameter("@id", db_id));
                    updateCommand.ExecuteNonQuery();
                }
                else
                {
                    // Looks up the local film type by its remote id. With no match, category_id
                    // stays -1 and the name is stored with film_type_id -1, so types must be
                    // synced before their names.
                    string sql1 = "select id from film_types where remote_id = @remote_id ";
                    command = new SQLiteCommand();
                    command.Transaction = transaction;
                    command.CommandText = sql1;
                    command.Parameters.Add(new SQLiteParameter("@remote_id", name.Remote_Film_Type_Id));
                    reader = command.ExecuteReader();
                    int category_id = -1;
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("id")))
                        {
                            category_id = reader.GetInt32(reader.GetOrdinal("id"));
                        }
                    }
                    command.Dispose();
                    SQLiteCommand addCommand = new SQLiteCommand();
                    addCommand.Transaction = transaction;
                    addCommand.CommandText = "insert into film_names (name, created, modified, remote_id, is_deleted, film_type_id) " +
                        " VALUES (@name, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, @remote_id, @is_deleted, @film_type_id )";
                    addCommand.Parameters.Add(new SQLiteParameter("@name", name.Name));
                    addCommand.Parameters.Add(new SQLiteParameter("@remote_id", name.Remote_Id));
                    addCommand.Parameters.Add(new SQLiteParameter("@is_deleted", name.Is_deleted));
                    addCommand.Parameters.Add(new SQLiteParameter("@film_type_id", category_id));
                    addCommand.ExecuteNonQuery();
                    // Reads back the id the insert produced, using the same remote_id query. For
                    // example, remote id 9 stored as local row 31 sets Id to 31.
                    command = new SQLiteCommand();
                    command.Transaction = transaction;
                    command.CommandText = sql;
                    command.Parameters.Add(new SQLiteParameter("@remote_id", name.Remote_Id));
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("id")))
                        {
                            ret_name.Id = reader.GetInt32(reader.GetOrdinal("id"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new VehicleException("Error occured FilmNameController.AddUpdate function. " + ex.Message);
            }
            return ret_name;
        }
        #endregion

        #region "Add/Update Film_Name"
        /// <summary>
        /// The new id is max(id)+1, and 1 on an empty table, which is a NULL max. Errors are only
        /// written to the console and give false; true once the row is written.
        /// </summary>
        public bool Add(FilmName filmName, string db_password)
        {
            // Takes this class's own lock, not FilmCategoryController's. It therefore only keeps
            // concurrent Adds of film names from reading the same max(id).
            lock (_syncLogObject)
            {
                using (SQLiteConnection conn = Connection.GetVehicleConnection(db_password))
                {
                    try
                    {
                        conn.Open();

                        int last_new_id = 1;
                        SQLiteCommand cmd_new = new SQLiteCommand("select max(id)+1 as new_id from film_names", conn);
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
                        SQLiteCommand cmd = new SQLiteCommand("insert into film_names (id, film_type_id, name, `created`, `modified` ) " +
                            " values (@id, @film_category_id, @name, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP )", conn);

                        // Only id, film_type_id and name are written. The object's Is_deleted and
                        // Remote_Id are ignored, so those columns take whatever the table
                        // supplies.
                        cmd.Parameters.Add(new SQLiteParameter("@id", last_new_id));
                        cmd.Parameters.Add(new SQLiteParameter("@film_category_id", filmName.Film_category_id));
                        cmd.Parameters.Add(new SQLiteParameter("@name", filmName.Name));

                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                        return true;
                    }
                    catch (Exception e)
                    {
                        // A failure in Open is not printed, so the method returns false with no
                        // message.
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

        #region "Update Film_Name"
        /// <summary>
        /// Errors other than VehicleException are only written to the console and give false; true
        /// once the row is written.
        /// </summary>
        public bool Update(FilmName filmName, string password)
        {
            // Becomes true whenever the update runs without error, even if no row has filmName.Id.
            bool result = false;
            using (SQLiteConnection conn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    conn.Open();
                    // Film_category_id is written to film_type_id, so this can move a name to
                    // another type. is_deleted is not touched.
                    SQLiteCommand cmd = new SQLiteCommand("update film_names set name = @name, film_type_id = @film_category_id, modified = CURRENT_TIMESTAMP WHERE id = @id", conn);
                    cmd.Parameters.Add(new SQLiteParameter("@name", filmName.Name));
                    cmd.Parameters.Add(new SQLiteParameter("@film_category_id", filmName.Film_category_id));
                    cmd.Parameters.Add(new SQLiteParameter("@id", filmName.Id));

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

        #region "Delete Film_Name"
        public bool Delete(int id, string password)
        {
            // Id 1 is refused with false. Any other id returns true even when nothing was deleted,
            // and errors from Open or the delete reach the caller.
            if (id == 1)
            {
                return false;
            }
            SQLiteConnection conn = Connection.GetVehicleConnection(password);
            conn.Open();
            // Removes the row itself rather than setting is_deleted. A later AddUpdate with the
            // same remote id therefore finds nothing and inserts a new row under a new id.
            SQLiteCommand cmd = new SQLiteCommand("delete from film_names where id = @id", conn);
            cmd.Parameters.Add(new SQLiteParameter("@id", id));

            cmd.ExecuteNonQuery();
            conn.Close();

            return true;
        }
        #endregion

        #region "Get Film_Names"
        /// <summary>
        /// Names are found by type name and brand name, so equally named types under equally named
        /// brands are merged into one list. Null names become empty strings, and results are sorted
        /// by name. Only Id, Film_category_id and Name are filled.
        /// </summary>
        public List<FilmName> GetByCategory(string film_category, string brand_name, string password)
        {
            List<FilmName> list = new List<FilmName>();
            SQLiteConnection conn = Connection.GetVehicleConnection(password);
            conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand("select * from film_names WHERE is_deleted = 0 AND film_type_id in ( select id from film_types WHERE is_deleted = 0 AND name = @film_category AND brand_id in (select id from brands WHERE is_deleted = 0 AND name = @brand_name)) order by name", conn))
            {
                cmd.Parameters.Add(new SQLiteParameter("@film_category", film_category ?? string.Empty));
                cmd.Parameters.Add(new SQLiteParameter("@brand_name", brand_name ?? string.Empty));
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        FilmName filmName = new FilmName();
                        filmName.Id = reader.GetInt32(reader.GetOrdinal("id"));
                        filmName.Film_category_id = reader.GetInt32(reader.GetOrdinal("film_type_id"));
                        filmName.Name = reader.GetString(reader.GetOrdinal("name"));
                        list.Add(filmName);
                    }
                }
            }
            conn.Close();
            return list;
        }
        #endregion

        #region "_syncLogObject"
        /// <summary>
        /// Static and private to this class, so it is shared by every FilmNameController in the
        /// process but is separate from FilmCategoryController's lock.
        /// </summary>
        private static readonly object _syncLogObject = new object();
        #endregion

    }
}
