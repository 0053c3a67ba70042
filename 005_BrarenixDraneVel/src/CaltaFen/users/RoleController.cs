/*
 * Keeps the local roles table in line with roles identified by a remote id, all inside a SQLite
 * transaction the caller supplies. AddUpdate finds the local row by remote_id, then updates it or
 * inserts it, and writes the local id back onto the role it was given. HideAll sets is_deleted to
 * 1 on every row, and a role keeps that value until AddUpdate writes its own is_deleted. Any
 * failure reaches the caller as a VehicleException carrying the inner message.
 */
using System;
using System.Data.SQLite;
using System.Linq;

namespace Brarenix.DraneVel.CaltaFen.users
{
    class RoleController
    {
        public RoleController()
        {
        }

        /// <summary>
        /// Returns the same instance it was given, with Id set to the local row id, so callers see
        /// the change through their own reference.
        /// </summary>
        public Role AddUpdate(Role role, SQLiteTransaction transaction)
        {
            Role obj = role;
            // -1 means no matching row was found. If several rows share the remote_id, the loop
            // keeps the id of the last non-null one it reads.
            int num = -1;
            try
            {

                string selectQuery = "select id from roles where remote_id = @remote_id ";
                SQLiteCommand sQLiteCommand = new SQLiteCommand();
                sQLiteCommand.Transaction = transaction;
                sQLiteCommand.CommandText = selectQuery;
                sQLiteCommand.Parameters.Add(new SQLiteParameter("@remote_id", role.Remote_Id));
                SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                while (sQLiteDataReader.Read())
                {
                    if (!sQLiteDataReader.IsDBNull(sQLiteDataReader.GetOrdinal("id")))
                    {
                        num = sQLiteDataReader.GetInt32(sQLiteDataReader.GetOrdinal("id"));
                    }
                }
                sQLiteCommand.Dispose();

                // For an existing row, name and is_deleted are overwritten and remote_id is left
                // as it is.
                if (num != -1)
                {
                    obj.Id = num;
                    SQLiteCommand cmd = new SQLiteCommand()
                    {
                        Transaction = transaction,
                        CommandText = "update roles SET name = @name, is_deleted = @is_deleted "
                        + " WHERE id = @id "
                    };
                    cmd.Parameters.Add(new SQLiteParameter("@name", role.Name));
                    cmd.Parameters.Add(new SQLiteParameter("@is_deleted", role.Is_deleted));
                    cmd.Parameters.Add(new SQLiteParameter("@id", num));
                    cmd.ExecuteNonQuery();
                }
                else
                {

                    SQLiteCommand cmd = new SQLiteCommand()
                    {
                        Transaction = transaction,
                        CommandText = "insert into roles (name, remote_id, is_deleted) "
                            + " VALUES (@name, @remote_id, @is_deleted )"
                    };
                    cmd.Parameters.Add(new SQLiteParameter("@name", role.Name));
                    cmd.Parameters.Add(new SQLiteParameter("@remote_id", role.Remote_Id));
                    cmd.Parameters.Add(new SQLiteParameter("@is_deleted", role.Is_deleted));
                    cmd.ExecuteNonQuery();

                    // The insert returns no id here, so the same lookup runs again to read the id
                    // SQLite assigned. For example, a new role with remote_id 7 gets its Id from
                    // the row just inserted.
                    sQLiteCommand = new SQLiteCommand();
                    sQLiteCommand.Transaction = transaction;
                    sQLiteCommand.CommandText = selectQuery;
                    sQLiteCommand.Parameters.Add(new SQLiteParameter("@remote_id", role.Remote_Id));
                    sQLiteDataReader = sQLiteCommand.ExecuteReader();
                    while (sQLiteDataReader.Read())
                    {
                        if (!sQLiteDataReader.IsDBNull(sQLiteDataReader.GetOrdinal("id")))
                        {
                            obj.Id = sQLiteDataReader.GetInt32(sQLiteDataReader.GetOrdinal("id"));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Only the original exception's message is kept. Its type and stack trace are not
                // passed on.
                throw new VehicleException("Error occured RoleController.AddUpdate function. " + exception.Message);
            }
            return obj;
        }

        /// <summary>
        /// Marks every role as deleted, with no filter, inside the given transaction.
        /// </summary>
        public void HideAll(SQLiteTransaction transaction)
        {
            try
            {

                string convertString = "update roles set is_deleted = 1"; 
                SQLiteCommand sQLiteCommand = new SQLiteCommand()
                {
                    Transaction = transaction,
                    CommandText = convertString
                };
                sQLiteCommand.ExecuteNonQuery();

            }
            catch (Exception exception)
            {
                throw new VehicleException("Error occured RoleController.HideAll function. " + exception.Message);
            }
        }
    }
}
