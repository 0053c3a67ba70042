/*
 * Links roles to permissions in a local SQLite database, where the caller names each role and
 * permission by its remote id. RolePermission carries those ids. The controller's Add maps each
 * remote id to a local roles or permissions id, then inserts a roles_permissions row unless that
 * pair is already linked. Every command runs inside the caller's transaction, so DeleteAll and a
 * series of Add calls can be committed or rolled back together.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;


namespace Brarenix.DraneVel.CaltaFen.users
{
	class RolePermission
	{
		public RolePermission() 
		{ 
		
		}

		public int Id { get; set; }
		public int Role_Id { get; set; }
		public int Permission_Id { get; set; }
		/// <summary>
		/// Add reads only the two Remote_ ids; Id, Role_Id and Permission_Id are not consulted when
		/// linking.
		/// </summary>
		public int Remote_Role_Id { get; set; }
		public int Remote_Permission_Id { get; set; }

	}


	class RolePermissionController
	{
		public RolePermissionController()
		{ 
		
		}

		/// <summary>
		/// this function use to add new RolePermission 
		/// if there are no match reocrd in local database and remote id provided is exist in local database 
		/// it will be assigned to role
		/// </summary>
		/// <param name="rolePermission">RolePermission object</param>
		///  				
		public bool Add(RolePermission rolePermission, SQLiteTransaction transaction)
		{
			// Stays -1 unless a matching roles_permissions row is found, and -1 is what triggers
			// the insert further down.
			int id = -1;

			try
			{
				int roleId = -1;
				String sqlGetRole = "select id from roles where remote_id = @remote_role_id";
				SQLiteCommand cmdGetRole = new SQLiteCommand();
				cmdGetRole.Transaction = transaction;
				cmdGetRole.CommandText = sqlGetRole;
				cmdGetRole.Parameters.Add(new SQLiteParameter("@remote_role_id", rolePermission.Remote_Role_Id));
				SQLiteDataReader reader = cmdGetRole.ExecuteReader();
				// If several roles share the remote id, the last row read wins; if no row matches,
				// roleId stays -1.
				while (reader.Read())
				{
					if (!reader.IsDBNull(reader.GetOrdinal("id")))
					{
						roleId = reader.GetInt32(reader.GetOrdinal("id"));
					}
				}
				cmdGetRole.Dispose();

				//No role with remote_Id provided
				if (roleId == -1)
				{
					// Returns false without writing anything, so callers can tell a missing role
					// from a successful link.
					return false;
				}

				int permissionId = -1;
				String sqlGetPermission = "select id from permissions where remote_id = @remote_permission_id";
				SQLiteCommand cmdGetPermission = new SQLiteCommand();
				cmdGetPermission.Transaction = transaction;
				cmdGetPermission.CommandText = sqlGetPermission;

				cmdGetPermission.Parameters.Add(new SQLiteParameter("@remote_permission_id", rolePermission.Remote_Permission_Id));
				reader = cmdGetPermission.ExecuteReader();
				while (reader.Read())
				{
					if (!reader.IsDBNull(reader.GetOrdinal("id")))
					{
						permissionId = reader.GetInt32(reader.GetOrdinal("id"));
					}
				}
				cmdGetPermission.Dispose();

				//No permission with remote_Id provided
				if (permissionId == -1)
				{
					return false;
				}


				// Prevents a duplicate link: if role 3 and permission 7 are already linked, id is
				// set, the insert is skipped, and Add still returns true.
				string sqlcheck = "select id from roles_permissions where permission_id = @permission_id AND role_id = @role_id";
				SQLiteCommand cmdcheck = new SQLiteCommand();
				cmdcheck.Transaction = transaction;
				cmdcheck.CommandText = sqlcheck;

				cmdcheck.Parameters.Add(new SQLiteParameter("@role_id", roleId));
				cmdcheck.Parameters.Add(new SQLiteParameter("@permission_id", permissionId));
				reader = cmdcheck.ExecuteReader();
				while (reader.Read())
				{
					if (!reader.IsDBNull(reader.GetOrdinal("id")))
					{
						id = reader.GetInt32(reader.GetOrdinal("id"));
					}
				}
				cmdcheck.Dispose();

				if (id == -1)
				{
					string sql = "insert into roles_permissions (role_id, permission_id) " +
							   " VALUES (@role_id, @permission_id)";
					SQLiteCommand cmd = new SQLiteCommand()
					{
						Transaction = transaction,
						CommandText = sql
					};

					cmd.Parameters.Add(new SQLiteParameter("@role_id", roleId));
					cmd.Parameters.Add(new SQLiteParameter("@permission_id", permissionId));
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception e)
			{
				// Any failure is rethrown carrying only the original message text, so the inner
				// exception and its stack trace are not kept.
				throw new VehicleException("Error occured RolePermissionController.Add function. " + e.Message);
			}


			return true;
		}

		/// <summary>
		/// this function use to delete All RolePermission
		/// </summary>
		///            
		public void DeleteAll(SQLiteTransaction transaction)
		{
			try
			{
				// Removes every link but leaves the roles and permissions tables untouched; the
				// delete is undone if the caller rolls back the transaction.
				string sql = "delete from roles_permissions";
				SQLiteCommand cmd = new SQLiteCommand()
				{
					Transaction = transaction,
					CommandText = sql
				};

				cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				throw new VehicleException("Error occured RolePermissionController.DeleteAll function. " + e.Message);
			}
		}
	}
}
