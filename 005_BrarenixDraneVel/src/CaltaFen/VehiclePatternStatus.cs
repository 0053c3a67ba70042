/*
 * Holds a vehicle pattern status, a named status with a fill colour and a text colour, and moves
 * it to and from the vehicle_pattern_status table. AddUpdate writes a status by its id inside a
 * caller's transaction. GetPattern opens its own connection and looks up the status assigned to a
 * vehicle through the vehicle's status_id column. A fresh VehiclePatternStatus carries fallback
 * values, and GetPattern returns exactly those when no status row is found.
 */
using System;
using System.Data.SQLite;
using System.Text;
namespace Brarenix.DraneVel.CaltaFen
{
    public class VehiclePatternStatus
    {
        /// <summary>
        /// Fallback state: id 0 and the name "Unclassified", with both colours held as
        /// comma-separated component strings, the same text format that is read back from the color
        /// and textcolor columns.
        /// </summary>
        public VehiclePatternStatus()
        {
            Id = 0;
            Name = "Unclassified";
            Color = "255,255,255";
            TextColor = "211,211,211";
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public string TextColor { get; set; }
    }
    public class VehiclePatternStatusController
    {
        /// <summary>
        /// Upserts by the status's own id within the caller's transaction, committing nothing here.
        /// Exactly one matching row leads to an update of the name and colours; any other count
        /// inserts a new row with the supplied id. The name is trimmed and the colours are stored
        /// as given. Any failure, including a null Name, becomes a VehicleException carrying the
        /// original message. Returns true when it does not throw.
        /// </summary>
        public bool AddUpdate(VehiclePatternStatus patternStatus, SQLiteTransaction transaction)
        {
            int pattern_id = -1;
            try
            {
                string sql = "select id from vehicle_pattern_status where id = @id";
                
                int cnt = 0;
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = sql;
                    cmd.Parameters.Add(new SQLiteParameter("@id", patternStatus.Id));
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // pattern_id stays -1 unless a non-null id is read. The update below
                            // uses it, and it equals patternStatus.Id when the row exists.
                            if (!reader.IsDBNull(reader.GetOrdinal("id")))
                            {
                                pattern_id = reader.GetInt32(reader.GetOrdinal("id"));
                                }
                                cnt++;
                            }
                    }
                    cmd.Dispose();
                }
                if (cnt ==  1){
                    StringBuilder builder = new StringBuilder("update vehicle_pattern_status set name = @name, color = @color, textcolor = @textcolor ");
                    builder.Append("WHERE id = @id");
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = builder.ToString();
                        cmd.Parameters.Add(new SQLiteParameter("@name", patternStatus.Name.Trim()));
                        cmd.Parameters.Add(new SQLiteParameter("@color", patternStatus.Color));
                        cmd.Parameters.Add(new SQLiteParameter("@textcolor", patternStatus.TextColor));
                        cmd.Parameters.Add(new SQLiteParameter("@id", pattern_id));
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                    }
                }
                else
                {
                    string insert_builder = "insert into vehicle_pattern_status(id, name, color, textcolor) values(@id, @name, @color, @textcolor)";
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = insert_builder;
                        cmd.Parameters.Add(new SQLiteParameter("@id", patternStatus.Id));
                        cmd.Parameters.Add(new SQLiteParameter("@name", patternStatus.Name.Trim()));
                        cmd.Parameters.Add(new SQLiteParameter("@color", patternStatus.Color));
                        cmd.Parameters.Add(new SQLiteParameter("@textcolor", patternStatus.TextColor));
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new VehicleException("Unable to add vehicle_pattern_status. Error occured addUpdate function. " + e.Message);
            }
            return true;
        }
        /// <summary>
        /// Fills a default status from the vehicle's assigned status row. If the vehicle does not
        /// exist, has no status_id, or points at a missing status, no row is read and the
        /// "Unclassified" defaults come back. Errors are printed and swallowed, so a partly filled
        /// status may be returned.
        /// </summary>
        public VehiclePatternStatus GetPattern(int vehicle_id, string password)
        {
            VehiclePatternStatus status = new VehiclePatternStatus();
            try
            {
                using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
                {
                    connection.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM vehicle_pattern_status WHERE id = (SELECT status_id FROM vehicles WHERE id = @id)", connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@id", vehicle_id));
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            // If several rows come back, the fields of the last one read win.
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(reader.GetOrdinal("id")))
                                {
                                    status.Id = reader.GetInt32(reader.GetOrdinal("id"));
                                    status.Name = reader.GetString(reader.GetOrdinal("name"));
                                    status.Color = reader.GetString(reader.GetOrdinal("color"));
                                    status.TextColor = reader.GetString(reader.GetOrdinal("textcolor"));
                                }
                            }
                        }
                        cmd.Dispose();
                    }
                    connection.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return status;
        }
    }
}
