/*
 * Stores and reads country rows (id and name) in a SQLite countries table reached through a
 * password-based customer connection. The three AddUpdate overloads form a chain: the password
 * version opens a connection, the connection version wraps the work in a transaction, and the
 * transaction version does the insert-or-update by id. Delete, GetById, GetAll and Update each
 * open and close their own connection. import_all downloads a JSON country list from a server and
 * upserts each entry through the transaction overload, so its caller owns that transaction and
 * must commit it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Net;
using System.Reflection;
using System.Web.Script.Serialization;

namespace Brarenix.DraneVel.CaltaFen
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class CountryController
    {
        /// <summary>
        /// Adds a new country entry in the countries database
        /// Country table contains a list of all countries that can be downloaded and names can be updated in full customer database
        /// </summary>   
        public Boolean AddUpdate(Country country, string password)
        {
            Boolean returnVal = false;
            // The opened connection is handed to the connection overload, which closes it in its
            // own finally block.
            using (SQLiteConnection conn = Connection.GetCustomerConnection(password))
            {
                try
                {
                    conn.Open();
                    // Stays false only when a non-VehicleException error is caught below; those
                    // are printed rather than rethrown.
                    returnVal = AddUpdate(country, conn);
                }
                catch(VehicleException ve)
                {
                    // VehicleException reaches the caller, so upsert failures are not hidden
                    // behind a false result.
                    throw ve;
                }
                catch (Exception e)
                {
                    //If there is an open connection and an error occurs, close and display error
                    if (conn.State == ConnectionState.Open)
                    {
                        // The message is printed only while the connection is still open; either
                        // way the method returns false.
                        Console.WriteLine(e.Message);
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Opens the connection if it is closed and runs the upsert in a new transaction. It always
        /// closes the connection afterwards, so a caller cannot keep using it open.
        /// </summary>
        public Boolean AddUpdate(Country country, SQLiteConnection connection)
        {
            Boolean returnVal = false;
            SQLiteTransaction transaction = null;
            try
            {
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                //Begin new save transaction
                transaction = connection.BeginTransaction();

                //Execute the INSERT/UPDATE with the method accepting transaction
                returnVal = AddUpdate(country, transaction);

                // Reached only if the upsert returned. The transaction overload turns every
                // failure into VehicleException, so the generic catch below sees only failures
                // from Open, BeginTransaction or Commit.
                transaction.Commit();
            }
            catch(VehicleException ve)
            {
                throw ve;
            }
            catch (Exception e)
            {
                //Only display error message if there is an open connection error
                if (connection.State == ConnectionState.Open)
                {
                    // Rollback is attempted only while the connection is open and a transaction
                    // was started.
                    if (transaction != null)
                        transaction.Rollback();
                    Console.WriteLine(e.Message);
                }
            }
            finally
            {
                // Runs whether or not the commit succeeded, so the transaction is disposed and the
                // connection closed on every path.
                if (transaction != null)
                    transaction.Dispose();

                connection.Close();
            }
            return returnVal;
        }

        /// <summary>
        /// Inserts or updates one row by id inside the caller's transaction without committing. It
        /// returns true on success and throws VehicleException on any failure.
        /// </summary>
        public Boolean AddUpdate(Country country, SQLiteTransaction transaction)
        {
            try
            {
                string sql = "select count(*) from countries where id = @id";
                var cmd = new SQLiteCommand
                {
                    Transaction = transaction,
                    CommandText = sql
                };

                cmd.Parameters.Add(new SQLiteParameter("@id", country.Id));
                cmd.ExecuteNonQuery();
                // The row count picks the action. For example, id 44 present once means update,
                // absent means insert, and more than one means an error.
                int count = Convert.ToInt32(cmd.ExecuteScalar());

                if(count > 1)
                {
                    // This exception is itself caught below and replaced by the generic
                    // VehicleException.
                    throw new VehicleException("Unable to add country. To many already exist");
                }

                if(count == 1)
                {
                    sql = "update countries set name = @name where id = @id";

                    SQLiteCommand update_command = new SQLiteCommand
                    {
                        Transaction = transaction,
                        CommandText = sql
                    };
                    // The name is trimmed before storing, so " France " is saved as "France". A
                    // null Name throws here and surfaces as the VehicleException below.
                    update_command.Parameters.Add(new SQLiteParameter("@name", country.Name.Trim()));
                    update_command.Parameters.Add(new SQLiteParameter("@id", country.Id));
                    update_command.ExecuteNonQuery();
                }
                else
                {
                    // Reached when count is 0, so the id is new to the table.
                    var insertSql = "insert into countries(id, name) values(@id, @name)";
                    SQLiteCommand insert_command = new SQLiteCommand
                    {
                        Transaction = transaction,
                        CommandText = insertSql
                    };
                    insert_command.Parameters.Add(new SQLiteParameter("@id", country.Id));
                    insert_command.Parameters.Add(new SQLiteParameter("@name", country.Name.Trim()));
                    insert_command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Every failure, including the duplicate check above, is printed and then replaced
                // by this one message.
                throw new VehicleException("Unable to add country. Error occured addUpdate function.");
            }
            return true;
        }

        /// <summary>
        /// Deletes a country entry in the countries database
        /// Country table contains a list of all countries that can be downloaded and names can be updated in full customer database
        /// </summary>   
        public Boolean Delete(int id, string password)
        {
            // Returns true whether or not any row had this id, so deleting a missing id is not
            // reported.
            SQLiteConnection conn = Connection.GetCustomerConnection(password);
            conn.Open();
            SQLiteCommand cmd = new SQLiteCommand("delete from countries where id = @id", conn);
            cmd.Parameters.Add(new SQLiteParameter("@id", id));
            cmd.ExecuteNonQuery();
            conn.Close();
            return true;
        }

        /// <summary>
        /// Retrieves singular entry from the countries database based on the country id
        /// Country table contains a list of all countries that can be downloaded and names can be updated in full customer database
        /// </summary>   
        public Country GetById(int country_id, string password)
        {
            // If no row matches, this default-constructed Country is returned. If several match,
            // the last row read wins.
            Country country = new Country();
            SQLiteConnection conn = Connection.GetCustomerConnection(password);
            conn.Open();
            string sql = "select * from countries where id = @country_id";
            var cmd = new SQLiteCommand()
            {
                Connection = conn,
                CommandText = sql
            };

            cmd.Parameters.Add(new SQLiteParameter("@country_id", country_id));

            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    country = new Country(
                        reader.GetInt32(reader.GetOrdinal("id")),
                        reader.GetString(reader.GetOrdinal("name")));

                }
            }
            conn.Close();
            return country;
        }

        /// <summary>
        /// Returns every row sorted by name, or an empty list when the table is empty.
        /// </summary>
        public List<Country> GetAll(string password)
        {
            List<Country> countries = new List<Country>();
            SQLiteConnection conn = Connection.GetCustomerConnection(password);
            conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand("select * from countries order by name", conn))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Country country = new Country(
                            reader.GetInt32(reader.GetOrdinal("id")),
                            reader.GetString(reader.GetOrdinal("name")));

                        countries.Add(country);
                    }
                }
            }
            conn.Close();
            return countries;
        }

        public Boolean Update(Country country, string password)
        {
            SQLiteConnection conn = Connection.GetCustomerConnection(password);
            conn.Open();
            // Unlike AddUpdate, this only changes an existing row. A missing id inserts nothing
            // and still returns true.
            SQLiteCommand cmd = new SQLiteCommand("update countries set name = @name where id= @id", conn);
            cmd.Parameters.Add(new SQLiteParameter("@name", country.Name.Trim()));
            cmd.Parameters.Add(new SQLiteParameter("@id", country.Id));
            cmd.ExecuteNonQuery();
            conn.Close();
            return true;
        }

        //This method imports all countries from the main database for combo box usages
        public void import_all(SQLiteTransaction transaction, WebClient client, string server, string msn)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // The request URL is server followed by "countries/export/" and msn. The JSON body
            // must hold a "Country" array whose items have id and name.
            string raw_response = client.DownloadString(server + "countries/export/" + msn);
            dynamic deserialObject = serializer.DeserializeObject(raw_response);

            for (int i = 0; i < deserialObject["Country"].Length; i++)
            {
                Console.WriteLine(deserialObject["Country"][i]["id"] + " " + deserialObject["Country"][i]["name"]);
                // If conversion fails, the message is printed and id stays 0, so the entry is
                // still upserted under id 0.
                int id = 0;
                try
                {
                    id = Convert.ToInt32(deserialObject["Country"][i]["id"]);
                }
                catch (FormatException e)
                {
                    Console.WriteLine("Input string is not a sequence of digits. " + e.Message);
                }
                catch (OverflowException e)
                {
                    Console.WriteLine("The number cannot fit in an Int32." + e.Message);
                }
                // The name is passed untrimmed; AddUpdate trims it before saving.
                Country country = new Country(id, deserialObject["Country"][i]["name"]);
                // Shares the caller's transaction. A VehicleException from any entry stops the
                // loop, leaving the commit or rollback to the caller.
                AddUpdate(country, transaction);
            }
        }
    }
}
