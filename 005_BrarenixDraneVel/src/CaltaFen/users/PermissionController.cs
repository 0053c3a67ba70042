/*
 * Synchronises permission records keyed by a remote id into a local SQLite permissions table, and
 * reads back the permissions granted to a role. AddUpdate runs inside a transaction that the
 * caller supplies and owns. It looks the permission up by remote_id, then either updates the
 * matching row or inserts a new one and reads its local id back. GetPermissions opens its own
 * customer connection from a password and joins through roles_permissions to return names and
 * constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;

namespace Brarenix.DraneVel.CaltaFen.users
{
    class PermissionController
    {
        public PermissionController()
        {
        }

        /// <summary>
        /// Upserts by remote id and returns the same Permission object it was given, with Id set to
        /// the local row id. Every command joins the caller's transaction, so nothing is committed
        /// here. Any failure is rethrown as a VehicleException that carries only the inner message.
        /// </summary>
        public Permission AddUpdate(Permission permission, SQLiteTransaction transaction)
        {
            Permission item = permission;

            // -1 marks that no local row was found. It stays -1 if the select returns no rows or
            // returns only a NULL id.
            int id = -1;
            try
            {
                string command = "select id from permissions where remote_id = @remote_id ";
                SQLiteCommand sqlCommand1 = new SQLiteCommand();
                sqlCommand1.Transaction = transaction;
                sqlCommand1.CommandText = command;
                sqlCommand1.Parameters.Add(new SQLiteParameter("@remote_id", permission.Remote_Id));
                var reader1 = sqlCommand1.ExecuteReader();
                // If several rows share the remote id, the id of the last row read is kept.
                while (reader1.Read())
                {
                    if (!reader1.IsDBNull(reader1.GetOrdinal("id")))
                    {
                        id = reader1.GetInt32(reader1.GetOrdinal("id"));
                    }
                }
                sqlCommand1.Dispose();

                if (id != -1)
                {
                    item.Id = id;

                    SQLiteCommand sqlCommand = new SQLiteCommand();
                    sqlCommand.Transaction = transaction;
                    // remote_id is the lookup key and is left unchanged. Only name, constant and
                    // is_deleted are overwritten.
                    sqlCommand.CommandText = "update permissions set name = @name, constant = @constant, is_deleted = @is_deleted " +
                        " where id = @id ";
                    sqlCommand.Parameters.Add(new SQLiteParameter("@name", permission.Name));
                    sqlCommand.Parameters.Add(new SQLiteParameter("@constant", permission.Constant));
                    sqlCommand.Parameters.Add(new SQLiteParameter("@is_deleted", permission.Is_deleted));
                    sqlCommand.Parameters.Add(new SQLiteParameter("@id", id));
                    sqlCommand.ExecuteNonQuery();
                }else
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand();
                    sqlCommand.Transaction = transaction;
                    sqlCommand.CommandText = "insert into permissions (name, constant, remote_id, is_deleted) " +
                        " VALUES (@name, @constant, @remote_id, @is_deleted )";
                    sqlCommand.Parameters.Add(new SQLiteParameter("@name", permission.Name));
                    sqlCommand.Parameters.Add(new SQLiteParameter("@constant", permission.Constant));
                    sqlCommand.Parameters.Add(new SQLiteParameter("@remote_id", permission.Remote_Id));
                    sqlCommand.Parameters.Add(new SQLiteParameter("@is_deleted", permission.Is_deleted));
                    sqlCommand.ExecuteNonQuery();

                    // The same select is run again after the insert to learn the id SQLite
                    // assigned; for example, a new row given id 12 makes item.Id 12.
                    SQLiteCommand sqlCommand2 = new SQLiteCommand();
                    sqlCommand2.Transaction = transaction;
                    sqlCommand2.CommandText = command;
                    sqlCommand2.Parameters.Add(new SQLiteParameter("@remote_id", permission.Remote_Id));
                    var reader2 = sqlCommand2.ExecuteReader();
                    while (reader2.Read())
                    {
                        if (!reader2.IsDBNull(reader2.GetOrdinal("id")))
                        {
                            item.Id = reader2.GetInt32(reader2.GetOrdinal("id"));
                        }
                    }
                }
                
            }
            catch (Exception e)
            {
                throw new VehicleException("Error occured PermissionController.AddUpdate function. " + e.Message);
            }

            return item;
        }

        /// <summary>
        /// Returns an empty list when the role has no permissions. Each Permission carries only
        /// Name and Constant, and its other properties keep their defaults.
        /// </summary>
        public List<Permission> GetPermissions(int role_id, string password)
        {
            List<Permission> item = new List<Permission>();
            // The connection is opened here and closed after every row has been read.
            SQLiteConnection connect = Connection.GetCustomerConnection(password);
            connect.Open();
            using (SQLiteCommand cmd = new SQLiteCommand("select * from permissions WHERE id in (select permission_id from roles_permissions where role_id = @role_id)", connect))
            {
                cmd.Parameters.Add(new SQLiteParameter("@role_id", role_id));
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Permission permission = new Permission();
                        permission.Name = reader.GetString(reader.GetOrdinal("name"));
                        permission.Constant = reader.GetString(reader.GetOrdinal("constant"));
                        item.Add(permission);
                    }
                }
            }
            connect.Close();
            return item;
        }
    }
}
