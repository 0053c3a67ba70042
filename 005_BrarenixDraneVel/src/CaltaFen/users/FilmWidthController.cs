/*
 * Keeps film width rows in a local SQLite database in step with remote data, and reads them back
 * for one film. AddUpdate runs inside a transaction the caller supplies. It looks for a row by
 * remote id and updates that row if it exists. Otherwise it finds the local film name id for the
 * remote film name id, inserts a new row, and queries again to learn the new local id.
 * GetByFilmName opens its own connection with the given password and returns widths that are not
 * deleted, where the film name, film type and brand all match by name.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Brarenix.DraneVel.CaltaFen.users
{
    class FilmWidthController
    {
        private static readonly object _syncLogObject = new object();

        public FilmWidthController() { }
        /// <summary>
        /// Add film widths if not found arleady in local db. If found arleady then consider remote db as master and override the local db with new values. 
        /// </summary>
        public FilmWidth AddUpdate(FilmWidth width, SQLiteTransaction transaction)
        {
            FilmWidth width_obj = width;
            // A value of -1 means no local row was found for this remote id, and it picks the
            // update or insert branch below.
            int width_id = -1;
            try
            {
                // The remote id links a remote width to its local row. The same query text is used
                // again after the insert to read back the id SQLite assigned.
                String width_exist_query = "select id from film_widths where remote_id = @remote_id ";
                SQLiteCommand width_com = new SQLiteCommand();
                width_com.Transaction = transaction;
                width_com.CommandText = width_exist_query;
                width_com.Parameters.Add(new SQLiteParameter("@remote_id", width.Remote_Id));
                SQLiteDataReader reader = width_com.ExecuteReader();
                // If several rows share a remote_id, the id read last is the one kept.
                while (reader.Read())
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("id")))
                        width_id = reader.GetInt32(reader.GetOrdinal("id"));
                }
                width_com.Dispose();
                // The remote side wins here. Value and is_deleted are overwritten and modified is
                // refreshed, while created and film_name_id keep their stored values.
                if (width_id != -1)
                {
                    // The Id set here is the local id, so the caller gets its local key back.
                    width_obj.Id = width_id;
                    //update
                    SQLiteCommand update_com = new SQLiteCommand()
                    {
                        Transaction = transaction,
                        CommandText =
                        "update film_widths set value = @value, is_deleted = @is_deleted, " +
                        " modified = CURRENT_TIMESTAMP where id = @id "
                    };
                    update_com.Parameters.Add(new SQLiteParameter("@value", width.Value));
                    update_com.Parameters.Add(new SQLiteParameter("@is_deleted", width.Is_deleted));
                    update_com.Parameters.Add(new SQLiteParameter("@id", width_id));
                    update_com.ExecuteNonQuery();
                }
                else
                {
                    //Get ID of Film Name for this width.
                    String film_name_exist_query = "select id from film_names where remote_id = @remote_id ";
                    width_com = new SQLiteCommand();
                    width_com.Transaction = transaction;
                    width_com.CommandText = film_name_exist_query;
                    width_com.Parameters.Add(new SQLiteParameter("@remote_id", width.Remote_Film_Name_Id));
                    reader = width_com.ExecuteReader();
                    // If no film name has this remote id, -1 stays and is stored as the
                    // film_name_id of the new row.
                    int film_name_id = -1;
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("id")))
                            film_name_id = reader.GetInt32(reader.GetOrdinal("id"));
                    }
                    width_com.Dispose();

                    //insert
                    SQLiteCommand insert_com = new SQLiteCommand()
                    {
                        Transaction = transaction,
                        CommandText =
                        "insert into film_widths (value, created, modified, remote_id, is_deleted, film_name_id) " +
                        " VALUES (@value, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, @remote_id, @is_deleted, @film_name_id )"
                    };
                    insert_com.Parameters.Add(new SQLiteParameter("@value", width.Value));
                    insert_com.Parameters.Add(new SQLiteParameter("@remote_id", width.Remote_Id));
                    insert_com.Parameters.Add(new SQLiteParameter("@is_deleted", width.Is_deleted));
                    insert_com.Parameters.Add(new SQLiteParameter("@film_name_id", film_name_id));
                    // remote_id is written so that later calls with the same remote width take the
                    // update branch.
                    insert_com.ExecuteNonQuery();
                    //get id
                    width_com = new SQLiteCommand();
                    width_com.Transaction = transaction;
                    width_com.CommandText = width_exist_query;
                    width_com.Parameters.Add(new SQLiteParameter("@remote_id", width.Remote_Id));
                    reader = width_com.ExecuteReader();
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("id")))
                            width_obj.Id = reader.GetInt32(reader.GetOrdinal("id"));
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message of the caught exception is carried into VehicleException, so
                // its type and stack trace are not passed on.
                throw new VehicleException("Error occured FilmWidthController.AddUpdate function. " + e.Message);
            }
            return width_obj;
        }
        /// <summary>
        /// Get Widths of the given film name
        /// </summary>
        public List<FilmWidth> GetByFilmName(String film_name, String film_category, String brand_name, String password)
        {
            List<FilmWidth> widths = new List<FilmWidth>();
            // Each call opens its own connection with the password. It does not use the caller's
            // transaction, so it only sees data already committed.
            SQLiteConnection cnn = Connection.GetVehicleConnection(password);
            cnn.Open();
            // The nested subqueries require that the width, film name, film type and brand are all
            // not deleted. A width under a deleted brand is left out even if its own is_deleted is
            // 0.
            using (SQLiteCommand command = new SQLiteCommand("select * from film_widths WHERE is_deleted = 0 AND " +
                "film_name_id in (select id from film_names WHERE is_deleted = 0 AND " +
                    "name = @film_name AND film_type_id in (select id from film_types WHERE is_deleted = 0 AND name = @film_category " +
                    "AND brand_id in (select id from brands WHERE is_deleted = 0 AND name = @brand_name))) " +
                    "order by value", cnn))
            {
                // Null arguments are bound as empty strings. For example, a null film_name matches
                // only film names stored as "".
                command.Parameters.Add(new SQLiteParameter("@film_name", film_name ?? ""));
                command.Parameters.Add(new SQLiteParameter("@film_category", film_category ?? ""));
                command.Parameters.Add(new SQLiteParameter("@brand_name", brand_name ?? ""));
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        FilmWidth width = new FilmWidth();
                        // Only id, film_name_id and value are filled in. Fields such as the remote
                        // id and is_deleted keep their defaults on the returned objects.
                        width.Id = reader.GetInt32(reader.GetOrdinal("id"));
                        width.Film_name_Id = reader.GetInt32(reader.GetOrdinal("film_name_id"));
                        // Value is read as a double, so fractional widths are kept.
                        width.Value = reader.GetDouble(reader.GetOrdinal("value"));
                        widths.Add(width);
                    }
                }
            }
            cnn.Close();
            return widths;
        }
    }
}
