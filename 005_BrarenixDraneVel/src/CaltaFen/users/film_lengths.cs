/*
 * Stores film lengths in film_lengths and looks them up through the chain of brand, film type,
 * film name and film width. AddUpdate syncs one length inside the caller's transaction, matching
 * on remote_id and attaching a new row to the width found by its remote id. Both GetByFilmWidth
 * overloads walk the chain by brand name, category name, film name and width value, skipping any
 * deleted level. The first overload returns every matching length; the second returns only one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;

namespace Brarenix.DraneVel.CaltaFen.users
{
    /// <summary>
    /// One film_lengths row. The get methods put film_width_id into Film_name_Id, and only
    /// AddUpdate uses Remote_Film_Width_Id, to find the parent width.
    /// </summary>
    class FilmLength
    {
        public FilmLength()
        {
            // Starts as not deleted, so AddUpdate writes is_deleted = 0 unless the caller sets it.
            this.Is_deleted = 0;
        }
        public int Id { get; set; }
        public int Film_name_Id { get; set; }
        public int Material_Number { get; set; }
        public double Value { get; set; }
        public int Is_deleted { get; set; }
        public int Remote_Id { get; set; }
        public int Remote_Film_Width_Id { get; set; }
    }


    class FilmLengthController
    {
        public FilmLengthController()
        { }
        #region "Add/Update Film_Length from BTA"
        /// <summary>
        /// Same upsert pattern as the category sync: the returned object is the one passed in, with
        /// Id set to the local row. All commands use only the caller's transaction, and any failure
        /// comes back as VehicleException.
        /// </summary>
        public FilmLength AddUpdate(FilmLength length, SQLiteTransaction transaction)
        {
            FilmLength ret_length = length;
            int db_id = -1;
            try
            {
                string sql = "select id from film_lengths where remote_id = @remote_id ";
                SQLiteCommand command = new SQLiteCommand();
                command.Transaction = transaction;
                command.CommandText = sql;
                command.Parameters.Add(new SQLiteParameter("@remote_id", length.Remote_Id));
                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    if (!reader.IsDBNull(reader.GetOrdinal("id")))
                    {
                        db_id = reader.GetInt32(reader.GetOrdinal("id"));
                    }
                }
                command.Dispose();
                // An existing row gets a new value, is_deleted and material_number, but its
                // film_width_id is left as it was.
                if (db_id != -1)
                {
                    ret_length.Id = db_id;
                    SQLiteCommand updateCommand = new SQLiteCommand();
                    updateCommand.Transaction = transaction;
                    updateCommand.CommandText = "update film_lengths set value = @value, is_deleted = @is_deleted, material_number = @material_number, " +
                        " modified = CURRENT_TIMESTAMP where id = @id ";
                    updateCommand.Parameters.Add(new SQLiteParameter("@value", length.Value));
                    updateCommand.Parameters.Add(new SQLiteParameter("@is_deleted", length.Is_deleted));
                    updateCommand.Parameters.Add(new SQLiteParameter("@material_number", length.Material_Number));
                    updateCommand.Parameters.Add(new SQLiteParameter("@id", db_id));
                    updateCommand.ExecuteNonQuery();
                }
                else
                {
                    // width_id stays -1 when the parent width's remote id is not stored yet. The
                    // new length is then inserted with film_width_id -1, so the width should be
                    // synced first in the same transaction.
                    string sql1 = "select id from film_widths where remote_id = @remote_id ";
                    command = new SQLiteCommand();
                    command.Transaction = transaction;
                    command.CommandText = sql1;
                    command.Parameters.Add(new SQLiteParameter("@remote_id", length.Remote_Film_Width_Id));
                    reader = command.ExecuteReader();
                    int width_id = -1;
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("id")))
                        {
                            width_id = reader.GetInt32(reader.GetOrdinal("id"));
                        }
                    }
                    command.Dispose();
                    SQLiteCommand addCommand = new SQLiteCommand();
                    addCommand.Transaction = transaction;
                    addCommand.CommandText = "insert into film_lengths (value, created, modified, remote_id, is_deleted, film_width_id, material_number) " +
                        " VALUES (@value, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, @remote_id, @is_deleted, @film_width_id, @material_number )";
                    addCommand.Parameters.Add(new SQLiteParameter("@value", length.Value));
                    addCommand.Parameters.Add(new SQLiteParameter("@remote_id", length.Remote_Id));
                    addCommand.Parameters.Add(new SQLiteParameter("@is_deleted", length.Is_deleted));
                    addCommand.Parameters.Add(new SQLiteParameter("@film_width_id", width_id));
                    addCommand.Parameters.Add(new SQLiteParameter("@material_number", length.Material_Number));
                    addCommand.ExecuteNonQuery();
                    // Reads the database-chosen id back by remote_id. If several rows carry that
                    // remote id, the last one read wins.
                    command = new SQLiteCommand();
                    command.Transaction = transaction;
                    command.CommandText = sql;
                    command.Parameters.Add(new SQLiteParameter("@remote_id", length.Remote_Id));
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("id")))
                        {
                            ret_length.Id = reader.GetInt32(reader.GetOrdinal("id"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new VehicleException("Error occured FilmLengthController.AddUpdate function. " + ex.Message);
            }
            return ret_length;
        }
        #endregion
        #region "Get Film_Lengths"
        /// <summary>
        /// film_width is an int compared with the stored value, so width 50 matches a stored 50 or
        /// 50.0, but a stored 50.5 cannot be reached through this method. Null names are sent as
        /// empty strings, and rows come back sorted by length value.
        /// </summary>
        public List<FilmLength> GetByFilmWidth(int film_width, string film_name, string film_category, string brand_name, string password)
        {
            List<FilmLength> list = new List<FilmLength>();
            SQLiteConnection conn = Connection.GetVehicleConnection(password);
            conn.Open();
            // Each nested IN requires is_deleted = 0 at its own level, so deleting a brand, type,
            // name or width hides every length below it.
            using (SQLiteCommand cmd = new SQLiteCommand("select * from film_lengths WHERE is_deleted = 0 AND film_width_id in (select id from film_widths WHERE is_deleted = 0 AND value = @film_width AND film_name_id " +
                "in (select id from film_names WHERE is_deleted = 0 AND name = @film_name AND film_type_id in (select id from film_types WHERE is_deleted = 0 AND name = @film_category AND brand_id in (select id from brands WHERE is_deleted = 0 AND name = @brand_name)))) order by value", conn))
            {
                cmd.Parameters.Add(new SQLiteParameter("@film_width", film_width));
                cmd.Parameters.Add(new SQLiteParameter("@film_name", film_name ?? string.Empty));
                cmd.Parameters.Add(new SQLiteParameter("@film_category", film_category ?? string.Empty));
                cmd.Parameters.Add(new SQLiteParameter("@brand_name", brand_name ?? string.Empty));
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        FilmLength filmLength = new FilmLength();
                        filmLength.Id = reader.GetInt32(reader.GetOrdinal("id"));
                        // film_width_id lands in Film_name_Id, so callers reading that property
                        // get the width id.
                        filmLength.Film_name_Id = reader.GetInt32(reader.GetOrdinal("film_width_id"));
                        // The value is read as a double, so a stored length of 12.5 comes back
                        // as 12.5.
                        filmLength.Value = reader.GetDouble(reader.GetOrdinal("value"));
                        filmLength.Material_Number = reader.GetInt32(reader.GetOrdinal("material_number"));
                        list.Add(filmLength);
                    }
                }
            }
            conn.Close();
            return list;
        }

        /// <summary>
        /// Adds a length value to the filters and returns one object instead of a list. With no
        /// match, it returns a fresh FilmLength whose Id, Value and Material_Number are 0, so
        /// callers must test Id rather than null. With several matches, each row read overwrites
        /// the previous one, so the last row wins.
        /// </summary>
        public FilmLength GetByFilmWidth(int film_length, int film_width, string film_name, string film_category, string brand_name, string password)
        {
            FilmLength filmLength = new FilmLength();
            SQLiteConnection conn = Connection.GetVehicleConnection(password);
            conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand("select * from film_lengths WHERE is_deleted = 0 AND value = @film_length AND film_width_id in (select id from film_widths WHERE is_deleted = 0 AND value = @film_width AND film_name_id " +
                "in (select id from film_names WHERE is_deleted = 0 AND name = @film_name AND film_type_id in (select id from film_types WHERE is_deleted = 0 AND name = @film_category AND brand_id in (select id from brands WHERE is_deleted = 0 AND name = @brand_name)))) order by value", conn))
            {
                // film_length is an int, so only whole-number stored lengths, such as 30 or 30.0,
                // can match.
                cmd.Parameters.Add(new SQLiteParameter("@film_length", film_length));
                cmd.Parameters.Add(new SQLiteParameter("@film_width", film_width));
                cmd.Parameters.Add(new SQLiteParameter("@film_name", film_name ?? string.Empty));
                cmd.Parameters.Add(new SQLiteParameter("@film_category", film_category ?? string.Empty));
                cmd.Parameters.Add(new SQLiteParameter("@brand_name", brand_name ?? string.Empty));
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        filmLength.Id = reader.GetInt32(reader.GetOrdinal("id"));
                        filmLength.Film_name_Id = reader.GetInt32(reader.GetOrdinal("film_width_id"));
                        filmLength.Value = reader.GetDouble(reader.GetOrdinal("value"));
                        filmLength.Material_Number = reader.GetInt32(reader.GetOrdinal("material_number"));
                    }
                }
            }
            conn.Close();
            return filmLength;
        }
        #endregion

    }
}
