/*
 * Writes preview records for vehicles into vehicle_previews within a caller's transaction and
 * removes them again. AddUpdate treats the pair of vehicle id and filename as the lookup key. It
 * counts matches, updates the single match or inserts a new row, then re-runs the lookup to return
 * the row id. Delete clears all previews of one vehicle. Neither method opens, commits or closes
 * anything, so the caller owns the connection and the transaction and decides whether the writes
 * persist.
 */
using System;
using System.Data.SQLite;
namespace Brarenix.DraneVel.CaltaFen
{
    internal class VehiclePreviewController
    {
        /// <summary>
        /// Returns the id of the stored preview, or -1 when neither lookup reads a row with a
        /// non-null id. Any failure is rethrown as VehicleException with the original message
        /// appended. This includes a null Name, Filename, Preview_file_path or Part_number reaching
        /// Trim.
        /// </summary>
        public int AddUpdate(VehiclePreview preview, SQLiteTransaction transaction)
        {
            int preview_id = -1;
            try
            {
                string sql = "select id from vehicle_previews where vehicle_id = @vid and filename = @filename";
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@vid", preview.Vehicle_id));
                    cmd.Parameters.Add(new SQLiteParameter("@filename", preview.Filename));
                    // Counts rows for this vehicle and filename: exactly one means update, and
                    // zero or several mean insert.
                    int cnt = 0;
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(reader.GetOrdinal("id")))
                            {
                                preview_id = reader.GetInt32(reader.GetOrdinal("id"));
                            }
                            cnt++;
                        }
                    }
                    // On update, the row is addressed by the id just read and created is left
                    // unchanged; only modified is refreshed from the preview.
                    if (cnt == 1)
                    {
                        String s2 = "update vehicle_previews set name = @name, filename= @filename, preview_file_path = @preview_file_path, sqr_foot = @sqr_foot, " +
                            " part_number = @part_number, modified = @modified, preview_type = @preview_type where id = @id";
                        using (SQLiteCommand cmd2 = new SQLiteCommand())
                        {
                            cmd2.Transaction = transaction;
                            cmd2.CommandText = s2;
                            cmd2.Parameters.Add(new SQLiteParameter("@name", preview.Name.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@filename", preview.Filename.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@preview_file_path", preview.Preview_file_path.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@sqr_foot", preview.Sqr_foot));
                            cmd2.Parameters.Add(new SQLiteParameter("@part_number", preview.Part_number.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@modified", preview.Modified));
                            cmd2.Parameters.Add(new SQLiteParameter("@preview_type", preview.Preview_type));
                            cmd2.Parameters.Add(new SQLiteParameter("@id", preview_id));
                            cmd2.ExecuteNonQuery();
                            cmd2.Dispose();
                        }
                    }
                    else
                    {
                        // The insert supplies no id, so the database assigns one; the lookup below
                        // is what retrieves it.
                        String s = "insert into vehicle_previews(name, filename, preview_file_path, sqr_foot, part_number, vehicle_id, preview_type, modified, created ) " +
                            " values(@name, @filename, @preview_file_path, @sqr_foot, @part_number, @vehicle_id, @preview_type, @modified, @created )";
                        using (SQLiteCommand cmd2 = new SQLiteCommand())
                        {
                            cmd2.Transaction = transaction;
                            cmd2.CommandText = s;
                            cmd2.Parameters.Add(new SQLiteParameter("@name", preview.Name.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@filename", preview.Filename.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@preview_file_path", preview.Preview_file_path.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@sqr_foot", preview.Sqr_foot));
                            cmd2.Parameters.Add(new SQLiteParameter("@part_number", preview.Part_number.Trim()));
                            cmd2.Parameters.Add(new SQLiteParameter("@vehicle_id", preview.Vehicle_id));
                            cmd2.Parameters.Add(new SQLiteParameter("@preview_type", preview.Preview_type));
                            cmd2.Parameters.Add(new SQLiteParameter("@modified", preview.Modified));
                            cmd2.Parameters.Add(new SQLiteParameter("@created", preview.Created));
                            cmd2.ExecuteNonQuery();
                            cmd2.Dispose();
                        }
                    }

                    // Re-runs the first lookup with the same parameters to pick up the id of the
                    // row just written. When several rows match, the id of the last row read is
                    // returned.
                    using (SQLiteCommand cmd3 = new SQLiteCommand())
                    {
                        cmd3.Transaction = transaction;
                        cmd3.CommandText = sql;
                        cmd3.Parameters.Add(new SQLiteParameter("@vid", preview.Vehicle_id));
                        cmd3.Parameters.Add(new SQLiteParameter("@filename", preview.Filename));
                        using (SQLiteDataReader reader = cmd3.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("id")))
                                {
                                    preview_id = reader.GetInt32(reader.GetOrdinal("id"));
                                }
                            }
                        }
                        cmd3.Dispose();
                    }
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to add preview. Error occured addUpdate function. " + e.Message);
            }
            return preview_id;
        }

        /// <summary>
        /// Deletes every preview of the vehicle in the caller's transaction. Zero matching rows
        /// still returns true, and errors become VehicleException.
        /// </summary>
        public bool Delete(int vehicle_id, SQLiteTransaction transaction)
        {
            try
            {
                String sql = "delete from vehicle_previews where vehicle_id = @vid";
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@vid", vehicle_id));
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to delete vehicle previews. Error occured Delete function.");
            }
            return true;
        }
    }
}
