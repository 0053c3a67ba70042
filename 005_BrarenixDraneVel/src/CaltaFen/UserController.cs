/*
 * Stores and reads application users in a SQLite database through System.Data.SQLite. Each public
 * method either opens its own connection from Connection.GetVehicleConnection, using the database
 * password it is given, or joins a transaction the caller already holds. Update comes in three
 * layers, from password to connection to transaction, so a caller can enter at whichever level it
 * already has. UpdateRole and AddUpdate run only inside a caller's transaction and match users by
 * remote_id rather than by the local id. Deletion is soft: Delete sets is_deleted = 1, GetAll
 * hides such rows, and Update and AddUpdate set the flag back to 0. Failures are mostly logged to
 * the console and turned into false or an unfilled User, while the transaction-level methods
 * rethrow them as VehicleException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;

namespace Brarenix.DraneVel.CaltaFen
{
    public partial class UserController
    {
        /// <summary>
        /// Static, so one lock is shared by every UserController instance; only Add takes it.
        /// </summary>
        private static readonly Object _syncLogObject = new Object();
        public UserController() { }


        /// <summary>
        /// Inserts a new user after two uniqueness checks, returning true on success and false on
        /// any failure. It opens and closes its own connection, so it cannot join a caller's
        /// transaction the way Update and AddUpdate can.
        /// </summary>
        public bool Add(User user, string db_password)
        {
            // The new id is computed from max(id)+1 before the insert, so holding this lock keeps
            // two concurrent Add calls in this process from computing the same id.
            lock (_syncLogObject)
            {
                using (SQLiteConnection connection = Connection.GetVehicleConnection(db_password))
                {
                    try
                    {
                        connection.Open();

                        // Username uniqueness is checked on the trimmed value, the same value that
                        // is stored later, so "bob " and "bob" count as the same username.
                        SQLiteCommand command = new SQLiteCommand("select count(*) from users where username = @username", connection);
                        command.Parameters.Add(new SQLiteParameter("@username", user.Username.Trim()));
                        command.ExecuteNonQuery();

                        // The count used for the decision comes from ExecuteScalar here, not from
                        // the ExecuteNonQuery call above.
                        int count = Convert.ToInt32(command.ExecuteScalar());

                        if (count > 0)
                        {
                            command.Dispose();
                            connection.Close();

                            // This exception is caught by the catch below in the same method, so
                            // the caller sees only a false return, not this message.
                            throw new VehicleException("Unable to add user. The username entered already exists.");
                        }

                        command.Dispose();

                        // The first and last names are compared case-insensitively and after
                        // trimming, so "Ann Lee" blocks a later "ann LEE". Both names must match
                        // for the insert to be refused.
                        SQLiteCommand command2 = new SQLiteCommand("select count(*) from users where lower(first_name) = lower(@fname) and lower(last_name) = lower(@lname)", connection);
                        command2.Parameters.Add(new SQLiteParameter("@fname", user.First_name.Trim()));
                        command2.Parameters.Add(new SQLiteParameter("@lname", user.Last_name.Trim()));
                        command2.ExecuteNonQuery();

                        int count2 = Convert.ToInt32(command2.ExecuteScalar());

                        if (count2 > 0)
                        {
                            command2.Dispose();
                            connection.Close();

                            throw new VehicleException("Unable to add user. The first name and last entered already exists.");
                        }

                        command2.Dispose();

                        // This is the fallback id. On an empty table max(id) is NULL, NULL+1 is
                        // NULL, the IsDBNull check below skips it, and the first user gets id 1.
                        int id = 1;

                        // This computes the next id. For example, with ids 1, 2 and 5 present,
                        // new_id is 6, so the ids in between are never reused.
                        SQLiteCommand command3 = new SQLiteCommand("select max(id)+1 as new_id from users", connection);
                        SQLiteDataReader reader = command3.ExecuteReader();

                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(reader.GetOrdinal("new_id")))
                            {
                                id = reader.GetInt32(reader.GetOrdinal("new_id"));
                            }
                        }

                        command3.Dispose();

                        // The hash is computed even when the password is empty, but it is bound
                        // only when the trimmed password is non-empty.
                        string password_hash = Connection.GetHashString(user.Password.Trim());

                        string query = "insert into users (id, first_name, last_name, `username`, `email`, `role`, `phone`, " +
                            "  `hourly_rate`, `created`, `modified` ";


                        // The password column and its value are added in matching pairs here and
                        // below. For a password of "  " the trimmed value is "", so the insert
                        // lists ten columns and leaves password out, and the row gets whatever the
                        // table's default is.
                        if (user.Password.Trim() != "")
                        {
                            query += ", `password` ";
                        }

                        query += ") ";

                        // created and modified both come from SQLite's CURRENT_TIMESTAMP, so they
                        // hold the same value on insert.
                        query += " values (@id, @fname, @lname, @username, @email, @role, @phone, " +
                            " @rate, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP ";

                        if (user.Password.Trim() != "")
                        {
                            query += ", @password ";
                        }

                        query += ") ";

                        SQLiteCommand command4 = new SQLiteCommand(query, connection);
                        command4.Parameters.Add(new SQLiteParameter("@id", id));
                        command4.Parameters.Add(new SQLiteParameter("@fname", user.First_name.Trim()));
                        command4.Parameters.Add(new SQLiteParameter("@lname", user.Last_name.Trim()));
                        command4.Parameters.Add(new SQLiteParameter("@username", user.Username.Trim()));
                        command4.Parameters.Add(new SQLiteParameter("@email", user.Email.Trim()));
                        command4.Parameters.Add(new SQLiteParameter("@role", user.Role.Trim()));
                        command4.Parameters.Add(new SQLiteParameter("@phone", user.Phone.Trim()));
                        // Hourly_rate is bound without trimming, unlike the string fields above.
                        command4.Parameters.Add(new SQLiteParameter("@rate", user.Hourly_rate));

                        if (user.Password.Trim() != "")
                        {
                            command4.Parameters.Add(new SQLiteParameter("@password", password_hash));
                        }

                        command4.ExecuteNonQuery();
                        command4.Dispose();
                    }
                    catch (Exception e)
                    {
                        // The message is printed only when the connection is still open, so a
                        // failure in Open itself is not logged.
                        if (connection.State == System.Data.ConnectionState.Open)
                        {
                            Console.WriteLine(e.Message);
                        }
                        // Every failure, including the duplicate checks above, returns false.
                        return false;
                    }
                    finally
                    {
                        connection.Close();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Opens a connection with the given database password and passes it to the connection
        /// overload of Update. A VehicleException is rethrown to the caller; any other exception is
        /// logged and the method returns false.
        /// </summary>
        public bool Update(User user, string password)
        {
            bool update_success = false;

            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                try
                {
                    connection.Open();
                    update_success = this.Update(user, connection);
                }
                catch (VehicleException ve)
                {
                    throw ve;
                }
                catch (Exception e)
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return update_success;
        }

        /// <summary>
        /// Wraps the transaction overload of Update in a transaction of its own and commits it on
        /// success.
        /// </summary>
        public bool Update(User user, SQLiteConnection connection)
        {
            bool update_success = false;
            SQLiteTransaction transaction = null;
            try
            {

                transaction = connection.BeginTransaction();

                update_success = this.Update(user, transaction);

                transaction.Commit();
            }
            catch (VehicleException ve)
            {
                // A VehicleException from the inner Update leaves here without Commit or an
                // explicit Rollback; the finally block still disposes the transaction.
                throw ve;
            }
            catch (Exception e)
            {
                // Other exceptions roll back the transaction only while the connection is open,
                // and then the method returns false.
                if (connection.State == System.Data.ConnectionState.Open)
                {
                    transaction.Rollback();
                    Console.WriteLine(e.Message);
                }
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }

            return update_success;
        }

        /// <summary>
        /// Rewrites the editable fields of the user whose local id is user.Id. The caller owns the
        /// transaction and must commit or roll it back.
        /// </summary>
        public bool Update(User user, SQLiteTransaction transaction)
        {
            try
            {
                string query = "select count(*) from users where id = @id";

                using (SQLiteCommand command = new SQLiteCommand())
                {


                    command.Transaction = transaction;
                    command.CommandText = query;

                    command.Parameters.Add(new SQLiteParameter("@id", user.Id));
                    command.ExecuteNonQuery();

                    int count = Convert.ToInt32(command.ExecuteScalar());

                    // Only a count above one stops the update. With a count of zero the update
                    // still runs, matches no row, and the method returns true.
                    if (count > 1)
                    {
                        command.Dispose();

                        throw new VehicleException("Unable to update user. To many already exist");
                    }

                    // Username, password, hourly_rate and role_id are not touched here. Setting
                    // is_deleted = 0 also restores a user that Delete had soft-deleted.
                    string query2 = "update users set first_name = @fname, last_name = @lname, email = @email, role = @role, is_deleted = 0, ";
                    query2 += " phone = @phone, modified = CURRENT_TIMESTAMP where id = @id";

                    using (SQLiteCommand command2 = new SQLiteCommand())
                    {

                        command2.Transaction = transaction;
                        command2.CommandText = query2;

                        command2.Parameters.Add(new SQLiteParameter("@fname", user.First_name.Trim()));
                        command2.Parameters.Add(new SQLiteParameter("@lname", user.Last_name.Trim()));
                        command2.Parameters.Add(new SQLiteParameter("@email", user.Email.Trim()));
                        command2.Parameters.Add(new SQLiteParameter("@role", user.Role.Trim()));
                        command2.Parameters.Add(new SQLiteParameter("@phone", user.Phone.Trim()));
                        command2.Parameters.Add(new SQLiteParameter("@id", user.Id));

                        command2.ExecuteNonQuery();
                        command2.Dispose();
                    }

                    command.Dispose();
                }

            }

            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                throw new VehicleException("Unable to add user. Error occured addUpdate function.");
            }

            return true;
        }

        /// <summary>
        /// Sets the local role_id of the user whose remote_id is remote_user_id to the local id of
        /// the role whose remote_id is remote_role_id. If no role has that remote id, the subquery
        /// yields NULL and role_id becomes NULL. If no user matches, nothing changes and the method
        /// still returns true.
        /// </summary>
        public bool UpdateRole(int remote_user_id, int remote_role_id, SQLiteTransaction transaction)
        {
            try
            {
                string query = "update users set role_id = (select id from roles where remote_id = @remote_role_id) where remote_id = @remote_id";

                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = query;
                    command.Parameters.Add(new SQLiteParameter("@remote_role_id", remote_role_id));
                    command.Parameters.Add(new SQLiteParameter("@remote_id", remote_user_id));

                    command.ExecuteNonQuery();

                    // release
                    command.Dispose();
                }
            }

            catch (Exception e)
            {
                throw new VehicleException("Unable to UpdateRole for user. Error occured UpdateRole function. error: " + e.Message);
            }

            return true;
        }

        /// <summary>
        /// Soft-deletes a user by setting is_deleted = 1, so the row stays and can be restored by
        /// Update or AddUpdate.
        /// </summary>
        public bool Delete(int id, string password)
        {
            // The user with id 1 can never be deleted through this method; the request is refused
            // with false before any connection is opened.
            if (id == 1)
            {
                return false;
            }

            // There is no try here, so open or query errors propagate to the caller. The method
            // returns true even when no row has the given id.
            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand("update users set is_deleted = 1 where id = @id", connection))
                {
                    command.Parameters.Add(new SQLiteParameter("@id", id));

                    command.ExecuteNonQuery();
                    command.Dispose();
                }

                connection.Close();
                connection.Dispose();
            }

            return true;
        }


        /// <summary>
        /// Returns every user that is not soft-deleted, sorted by last name and then first name. It
        /// fills names, email, phone, username, id and a display role, but not password, remote id
        /// or role id.
        /// </summary>
        public List<User> GetAll(string password, bool include_admin)
        {
            List<User> users = new List<User>();

            using (SQLiteConnection connection = Connection.GetVehicleConnection(password))
            {
                connection.Open();

                string query = "";

                // The two queries differ only in the username filter. With include_admin false,
                // the row whose username is exactly 'Admin' is left out; the comparison uses
                // SQLite's default case-sensitive collation.
                if (include_admin)
                {
                    // The LEFT JOIN keeps users that have no matching role row; for them role_name
                    // is NULL and the fallback below applies.
                    query = "select users.*, Role.name as role_name from users " +
                            " LEFT JOIN roles AS Role ON (Role.id = users.role_id) " +
                            " WHERE users.is_deleted = 0 order by last_name, first_name";
                }
                else
                {
                    query = "select users.*, Role.name as role_name from users " +
                            " LEFT JOIN roles AS Role ON (Role.id = users.role_id) " +
                            " WHERE users.is_deleted = 0 AND users.username != 'Admin' order by last_name, first_name";
                }


                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {


                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            User user = new User();

                            user.First_name = reader.GetString(reader.GetOrdinal("first_name"));
                            user.Last_name = reader.GetString(reader.GetOrdinal("last_name"));
                            user.Email = reader.GetString(reader.GetOrdinal("email"));
                            user.Phone = reader.GetString(reader.GetOrdinal("phone"));
                            user.Username = reader.GetString(reader.GetOrdinal("username"));
                            user.Id = reader.GetInt16(reader.GetOrdinal("id"));

                            // The role name is resolved in order. The joined roles.name wins;
                            // otherwise the legacy text column role maps "Admin" to "Admin" and
                            // any other value to "User"; if both are NULL the role is "User". For
                            // example, role_id NULL with role "Manager" gives "User".
                            if (!reader.IsDBNull(reader.GetOrdinal("role_name")))
                            {
                                user.Role = reader.GetString(reader.GetOrdinal("role_name"));
                            }
                            else if (!reader.IsDBNull(reader.GetOrdinal("role")))
                            {
                                if (reader.GetString(reader.GetOrdinal("role")) == "Admin")
                                {
                                    user.Role = "Admin";
                                }
                                else
                                {
                                    user.Role = "User";
                                }
                            }
                            else
                            {
                                user.Role = "User";
                            }

                            users.Add(user);
                        }
                    }
                }


                connection.Close();

                connection.Dispose();
            }

            return users;
        }


        /// <summary>
        /// Looks up one user by trimmed username, joined to its role as in GetAll, and also reads
        /// remote_id and role_id. Soft-deleted users are not filtered out here.
        /// </summary>
        public User GetByUser(string username, string db_password)
        {
            User user = new User();

            using (SQLiteConnection connection = Connection.GetVehicleConnection(db_password))
            {
                try
                {
                    connection.Open();

                    using (SQLiteCommand command = new SQLiteCommand("select users.*, Role.name as role_name from users " +
                      " LEFT JOIN roles AS Role ON (Role.id = users.role_id)  " +
                      " where username = @username", connection))
                    {
                        command.Parameters.Add(new SQLiteParameter("@username", username.Trim()));
                        command.ExecuteNonQuery();

                        // If no row matches, the loop never runs and the caller gets a freshly
                        // constructed User. If several rows match, each one overwrites the fields
                        // and the last row read wins.
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                user.First_name = reader.GetString(reader.GetOrdinal("first_name"));
                                user.Last_name = reader.GetString(reader.GetOrdinal("last_name"));
                                user.Email = reader.GetString(reader.GetOrdinal("email"));
                                user.Phone = reader.GetString(reader.GetOrdinal("phone"));
                                user.Username = reader.GetString(reader.GetOrdinal("username"));
                                user.Id = reader.GetInt16(reader.GetOrdinal("id"));
                                user.Remote_Id = reader.GetInt32(reader.GetOrdinal("remote_id"));

                                if (!reader.IsDBNull(reader.GetOrdinal("role_name")))
                                {
                                    user.Role = reader.GetString(reader.GetOrdinal("role_name"));
                                }

                                else if (!reader.IsDBNull(reader.GetOrdinal("role")))
                                {
                                    if (reader.GetString(reader.GetOrdinal("role")) == "Admin")
                                    {
                                        user.Role = "Admin";
                                    }
                                    else
                                    {
                                        user.Role = "User";
                                    }
                                }
                                else
                                {
                                    user.Role = "User";
                                }

                                // role_id is stored as read, independent of which branch above
                                // chose the Role text.
                                user.Role_id = reader.GetInt32(reader.GetOrdinal("role_id"));

                            }
                        }

                        command.Dispose();
                    }
                }
                catch (Exception)
                {
                    System.Data.ConnectionState state = connection.State;
                }
                finally
                {
                    connection.Close();
                }

                connection.Dispose();
            }

            return user;
        }

        /// <summary>
        /// Loads a minimal user by local id, filling only Id, first and last name, email and remote
        /// id. Soft-deleted users are returned too.
        /// </summary>
        public User GetById(int id, string db_password)
        {
            User user = new User();

            using (SQLiteConnection connection = Connection.GetVehicleConnection(db_password))
            {
                try
                {
                    connection.Open();

                    SQLiteCommand command = new SQLiteCommand("select * from users where id = @id", connection);
                    command.Parameters.Add(new SQLiteParameter("@id", id));

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Id is set only when a row is found, so for an unknown id the
                            // returned User stays as the constructor left it.
                            user.Id = id;

                            user.First_name = reader.GetString(reader.GetOrdinal("first_name"));
                            user.Last_name = reader.GetString(reader.GetOrdinal("last_name"));
                            user.Email = reader.GetString(reader.GetOrdinal("email"));
                            // remote_id is an integer column, read as in GetByUser.
                            user.Remote_Id = reader.GetInt32(reader.GetOrdinal("remote_id"));
                        }
                    }

                    command.Dispose();
                }
                catch (Exception e)
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return user;
        }

        /// <summary>
        /// Checks a username and password against the stored hash. The password is trimmed and
        /// hashed with Connection.GetHashString, the same way Add stores it, so the two must stay
        /// in step for logins to succeed.
        /// </summary>
        public bool Login(string username, string password, string db_password, string msn, string url)
        {
            bool isValidLogin = false;

            using (SQLiteConnection connection = Connection.GetVehicleConnection(db_password))
            {
                try
                {
                    connection.Open();

                    string hashed_password = Connection.GetHashString(password.Trim());

                    using (SQLiteCommand command = new SQLiteCommand("select count(*) from users where username = @username and password = @password", connection))
                    {
                        command.Parameters.Add(new SQLiteParameter("@username", username.Trim()));
                        command.Parameters.Add(new SQLiteParameter("@password", hashed_password));

                        command.ExecuteNonQuery();

                        // A login is valid only when exactly one row matches. Zero rows, or two
                        // rows with the same username and hash, both give false.
                        if (Convert.ToInt32(command.ExecuteScalar()) == 1)
                        {
                            isValidLogin = true;
                        }

                        command.Dispose();
                    }
                }
                catch (Exception e)
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return isValidLogin;
        }

        /// <summary>
        /// Inserts or updates a user keyed by remote_id inside the caller's transaction and returns
        /// the user with its local Id set. Any failure is rethrown as VehicleException, leaving
        /// commit or rollback to the caller.
        /// </summary>
        public User AddUpdate(User user, SQLiteTransaction transaction)
        {
            User newUser = user;

            // The value -1 means that no local row has this remote_id yet; it decides between the
            // update branch and the insert branch below.
            int id = -1;

            try
            {
                string query = "select id from users where remote_id = @remote_id ";

                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = query;
                    command.Parameters.Add(new SQLiteParameter("@remote_id", user.Remote_Id));

                    SQLiteDataReader reader = command.ExecuteReader();

                    // If several rows share the remote_id, the last id read is the one used.
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(reader.GetOrdinal("id")))
                        {
                            id = reader.GetInt32(reader.GetOrdinal("id"));
                        }
                    }

                    // Release
                    command.Dispose();
                }

                // Existing user: the local row is overwritten and restored from soft deletion.
                // Unlike Add, the values are bound as given, without Trim or GetHashString, so the
                // password field is stored exactly as the caller supplied it.
                if (id != -1)
                {
                    newUser.Id = id;

                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = "update users set first_name = @first_name, last_name = @last_name, username = @username, is_deleted = 0, " +
                            " password = @password, email = @email, phone = @phone, modified = CURRENT_TIMESTAMP where id = @id ";

                        command.Parameters.Add(new SQLiteParameter("@first_name", user.First_name));
                        command.Parameters.Add(new SQLiteParameter("@last_name", user.Last_name));
                        command.Parameters.Add(new SQLiteParameter("@username", user.Username));
                        command.Parameters.Add(new SQLiteParameter("@password", user.Password));
                        command.Parameters.Add(new SQLiteParameter("@email", user.Email));
                        command.Parameters.Add(new SQLiteParameter("@phone", user.Phone));
                        command.Parameters.Add(new SQLiteParameter("@id", id));

                        command.ExecuteNonQuery();
                        command.Dispose();
                    }
                    return newUser;
                } 
                
                // New user: no id is supplied, the role text is fixed to 'User', and role_id is
                // left unset; UpdateRole can set role_id later.
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = "insert into users (first_name, last_name, username, password, email, phone, " +
                    " created, modified, remote_id, role, is_deleted) " +
                    " VALUES (@first_name, @last_name, @username, @password, @email, @phone, " +
                    " CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, @remote_id, 'User', 0 )";

                    command.Parameters.Add(new SQLiteParameter("@first_name", user.First_name));
                    command.Parameters.Add(new SQLiteParameter("@last_name", user.Last_name));
                    command.Parameters.Add(new SQLiteParameter("@username", user.Username));
                    command.Parameters.Add(new SQLiteParameter("@password", user.Password));
                    command.Parameters.Add(new SQLiteParameter("@email", user.Email));
                    command.Parameters.Add(new SQLiteParameter("@phone", user.Phone));
                    command.Parameters.Add(new SQLiteParameter("@remote_id", user.Remote_Id));


                    command.ExecuteNonQuery();
                    command.Dispose();
                }

                // Re-runs the remote_id lookup from the start of the method to learn the id the
                // database assigned to the row just inserted, and copies it into the returned
                // user.
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = query;
                    command.Parameters.Add(new SQLiteParameter("@remote_id", user.Remote_Id));

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(reader.GetOrdinal("id")))
                            {
                                newUser.Id = reader.GetInt32(reader.GetOrdinal("id"));
                            }
                        }

                        // Release
                        command.Dispose();
                    }
                }
            }

            catch (Exception e)
            {
                // The original exception's message is appended, so the cause stays visible in the
                // VehicleException that reaches the caller.
                throw new VehicleException("Error occured UsereController.Process function. " + e.Message);
            }

            return newUser;
        }
    }
}
