using System;
// System.Data.SQLite package is used to connect with the SQLite database (.db) file.
using System.Data.SQLite;


namespace Brarenix.DraneVel.CaltaFen.users
{
    /// <summary>
    /// This class manages the Customer Information within the system including get and update.
    /// In the SQLite database table naming customer_info
    /// </summary>
    class CustomerInfoController
    {
        /// <summary>
        /// Update company information in the customer_info table. 
        /// This function opens a new connection.
        /// </summary>
        /// <param name="customer"></param>
        /// <param name="password">Password of the database file</param>
        /// <exception cref="VehicleException"></exception>
        public bool Update(CustomerInfo customer, string password)
        {
            // Stays false when a non-VehicleException failure is caught below, so false means the
            // update did not take effect.
            bool isSuccess = false;

            using (SQLiteConnection cnn = Connection.GetVehicleConnection(password))
            {
                try
                {
                    cnn.Open();
                    isSuccess = this.Update(customer, cnn);
                }
                catch (VehicleException)
                {
                    // Validation and update errors pass through unchanged; only other failures are
                    // logged and turned into a false result.
                    throw;
                }
                catch (Exception e)
                {
                    // The message is printed only if the connection was open, so a failure in Open
                    // itself returns false silently.
                    if (cnn.State == System.Data.ConnectionState.Open)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                finally
                {
                    cnn.Close();
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Update company information using an open connection inside a new transaction.
        /// </summary>
        /// <param name="customer"></param>
        /// <param name="connection"></param>
        /// <exception cref="VehicleException"></exception>
        public bool Update(CustomerInfo customer, SQLiteConnection connection)
        {
            bool isSuccess = false;

            // Held outside the try so the catch and finally blocks can reach it; it stays null if
            // BeginTransaction throws.
            SQLiteTransaction sqlite_transaction = null;
            try
            {
                sqlite_transaction = connection.BeginTransaction();
                isSuccess = this.Update(customer, sqlite_transaction);
                // Commit is reached only when the inner Update returned without throwing; that
                // method always returns true.
                sqlite_transaction.Commit();
            }
            catch (VehicleException)
            {
                throw;
            }
            catch (Exception e)
            {
                if (connection.State == System.Data.ConnectionState.Open)
                {
                    // Rollback runs only while the connection is still open; the row is left as it
                    // was before this call.
                    sqlite_transaction.Rollback();
                    Console.WriteLine(e.Message);
                }
            }
            finally
            {
                if (sqlite_transaction != null)
                {
                    sqlite_transaction.Dispose();
                }
            }

            return isSuccess;
        }

        /// <summary>
        ///     This function will update the existing company information in the table called customer_info.
        /// </summary>
        /// <param name="customer"></param>
        /// <param name="transaction"></param>
        /// <exception cref="VehicleException"></exception>
        public bool Update(CustomerInfo customer, SQLiteTransaction transaction)
        {
            try
            {
                // Name and Address must be non-null; a null value raises a NullReferenceException,
                // which the catch below wraps as a VehicleException.
                if (customer.Name.Trim() == "")
                {
                    throw new VehicleException("Data Validation: Company Name is empty.");
                }

                // Limits apply after trimming, so "  Acme  " counts as 4 characters against the
                // 200 limit.
                if (customer.Name.Trim().Length > 200)
                {
                    throw new VehicleException("Data Validation: Company Name is to large.");
                }

                if (customer.Address.Trim().Length == 0)
                {
                    throw new VehicleException("Data Validation: Company Address is empty.");
                }

                if (customer.Address.Trim().Length > 300)
                {
                    throw new VehicleException("Data Validation: Company Address is to large.");
                }

                string sql = "update customer_info set name = @name, address = @address, tracking_reporting = @tracking_reporting, " +
                    "modified = CURRENT_TIMESTAMP WHERE id = @id";

                // The command gets no connection of its own; it runs on the transaction's
                // connection.
                SQLiteCommand command = new SQLiteCommand
                {
                    Transaction = transaction,
                    CommandText = sql,
                };


                command.Parameters.Add(new SQLiteParameter("@name", customer.Name.Trim()));
                command.Parameters.Add(new SQLiteParameter("@address", customer.Address.Trim()));
                command.Parameters.Add(new SQLiteParameter("@tracking_reporting", customer.Tracking_reporting));
                // If no row has this id, nothing is updated and the method still returns true.
                command.Parameters.Add(new SQLiteParameter("@id", customer.Id));

                command.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                // Every failure here, validation included, is rethrown as VehicleException, so the
                // two outer overloads let it propagate instead of returning false.
                throw new VehicleException("Error occured CustomerInfoController.Update function. " + e.Message);
            }

            return true;
        }



        /// <summary>
        /// Get the customer object from the database
        /// </summary>
        /// <param name="msn">password of the vehicle: To decrypt the file.</param>
        /// <returns></returns>
        /// <exception cref="VehicleException"></exception>
        public CustomerInfo Get(string msn)
        {
            var customer = new CustomerInfo();
            // Unlike Update, this connection is not disposed, and an exception skips the Close
            // below.
            SQLiteConnection cnn = Connection.GetVehicleConnection(msn);

            cnn.Open();

            string query = "select * from customer_info where id = 1";
            SQLiteCommand command = new SQLiteCommand();
            command.Connection = cnn;
            command.CommandText = query;

            using (var reader = command.ExecuteReader())
            {
                // At most one row matches id 1; if none does, the defaults are returned and Name
                // and Address stay null.
                while (reader.Read())
                {
                    customer.Id = reader.GetInt32(reader.GetOrdinal("id"));
                    customer.Address = reader.GetString(reader.GetOrdinal("address"));
                    customer.Name = reader.GetString(reader.GetOrdinal("name"));
                    customer.Tracking_reporting = reader.GetInt32(reader.GetOrdinal("tracking_reporting"));
                }
            }

            cnn.Close();

            return customer;
        }
    }

}
