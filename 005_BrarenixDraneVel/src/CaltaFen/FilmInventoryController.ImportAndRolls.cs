using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Net;
using Brarenix.DraneVel.CaltaFen.users;

namespace Brarenix.DraneVel.CaltaFen
{
    partial class FilmInventoryController
    {
        /// <summary>
        /// Replaces the local film stock, film rates and film catalogue with the server's lists in
        /// one transaction: every roll and rate is upserted by its server id, the ones the server no
        /// longer lists are removed, the catalogue is mirrored (ImportCatalogue), and the server's
        /// date is kept as film_inventory_updated (sent back next time).
        /// A server message aborts with a VehicleException; without a connection the local lists
        /// stay as they are.
        /// </summary>
        public void Import_Data(string msn, string pin, string remote_url)
        {
            using (SQLiteConnection conn = Connection.GetVehicleConnection(pin))
            {
                SQLiteTransaction transaction = null;
                try
                {
                    conn.Open();
                    transaction = conn.BeginTransaction();
                    VehicleDBStructureController structure_controller = new VehicleDBStructureController();

                    JObject res = Post(remote_url + "/export_film_inventory_and_rates/", msn, pin,
                        new KeyValuePair<string, string>("date", structure_controller.GetFilmInventoryLastUpdated(transaction)));

                    List<string> inventory_ids = new List<string>();
                    foreach (JToken item in res["FilmInventories"])
                    {
                        JToken f = item["FilmInventory"];
                        FilmInventory film = new FilmInventory();
                        film.Remote_Id = (int)f["id"];
                        film.Brand = (string)f["film_brand"] ?? "";
                        film.Category = (string)f["film_type"] ?? "";
                        film.Film_Name = (string)f["film_name"] ?? "";
                        film.Lot_number = (string)f["lot_number"] ?? "";
                        film.Box_number = (string)f["box_number"] ?? "";
                        film.Material_number = (string)f["material_number"] ?? "";
                        film.Film_width = (double?)f["width"] ?? 0;
                        film.Original_roll_length = (double?)f["original_roll_length"] ?? 0;
                        film.Remaining_length = (double?)f["length_remaining"] ?? 0;
                        film.Inventory_units = (double?)f["inventory_units"] ?? 0;
                        film.Roll_cost = (double?)f["roll_cost"] ?? 0;
                        film.Price_per_sqr_foot = (double?)f["price_per_sq_ft"] ?? 0;
                        film.Is_locked = ((int?)f["is_locked"] ?? 0) == 1;
                        AddUpdate(film, transaction);
                        inventory_ids.Add(film.Remote_Id.ToString());
                    }
                    DeleteUnavailable(string.Join(",", inventory_ids), transaction);

                    RateController rate_controller = new RateController();
                    List<string> rate_ids = new List<string>();
                    foreach (JToken item in res["FilmRates"])
                    {
                        JToken r = item["FilmRate"];
                        Rate rate = new Rate();
                        rate.Remote_Id = (int)r["id"];
                        rate.Film_Type = (string)r["film_type"] ?? "";
                        rate.Car_Type = (string)r["car_type"] ?? "";
                        rate.Revenue = (double?)r["revenue"] ?? 0;
                        rate.Flag_rate = (double?)r["flag_rate"] ?? 0;
                        rate_controller.AddUpdate(rate, transaction);
                        rate_ids.Add(rate.Remote_Id.ToString());
                    }
                    rate_controller.DeleteUnavailable(string.Join(",", rate_ids), transaction);

                    ImportCatalogue(res, transaction);

                    structure_controller.UpdateFilmInventoryLastUpdated((string)res["date"] ?? "", transaction);
                    transaction.Commit();
                }
                catch (WebException e)
                {
                    Console.WriteLine(e.Message);
                }
                finally
                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Mirrors the server's film catalogue: every brand is hidden, then brands, film types,
        /// names, widths and lengths are upserted by server id in that order (a listed brand is shown
        /// again), each new entry finding its parent by the parent's server id.
        /// </summary>
        private void ImportCatalogue(JObject res, SQLiteTransaction transaction)
        {
            BrandController brand_controller = new BrandController();
            brand_controller.HideAll(transaction);
            foreach (JToken item in res["Brands"])
            {
                JToken b = item["Brand"];
                brand_controller.AddUpdate(new Brand { Remote_Id = (int)b["id"], Name = (string)b["name"] ?? "" }, transaction);
            }

            FilmCategoryController category_controller = new FilmCategoryController();
            foreach (JToken item in res["FilmTypes"])
            {
                JToken t = item["FilmType"];
                category_controller.AddUpdate(new FilmCategory { Remote_Id = (int)t["id"], Remote_Brand_Id = (int)t["brand_id"],
                    Name = (string)t["name"] ?? "" }, transaction);
            }

            FilmNameController name_controller = new FilmNameController();
            foreach (JToken item in res["FilmNames"])
            {
                JToken n = item["FilmName"];
                name_controller.AddUpdate(new FilmName { Remote_Id = (int)n["id"], Remote_Film_Type_Id = (int)n["film_type_id"],
                    Name = (string)n["name"] ?? "" }, transaction);
            }

            FilmWidthController width_controller = new FilmWidthController();
            foreach (JToken item in res["FilmWidths"])
            {
                JToken w = item["FilmWidth"];
                width_controller.AddUpdate(new FilmWidth { Remote_Id = (int)w["id"], Remote_Film_Name_Id = (int)w["film_name_id"],
                    Value = (double)w["value"] }, transaction);
            }

            FilmLengthController length_controller = new FilmLengthController();
            foreach (JToken item in res["FilmLengths"])
            {
                JToken l = item["FilmLength"];
                length_controller.AddUpdate(new FilmLength { Remote_Id = (int)l["id"], Remote_Film_Width_Id = (int)l["film_width_id"],
                    Value = (double)l["value"], Material_Number = (int?)l["material_number"] ?? 0 }, transaction);
            }
        }

        /// <summary>
        /// Saves a roll edited in the database window: Id 0 adds it as a new row, any other Id
        /// updates that row. Returns true once written; a failure throws a VehicleException.
        /// </summary>
        public bool AddUpdate(FilmInventory film, string password)
        {
            string sql = film.Id == 0
                ? "insert into film_inventories (remote_id, film_brand, film_type, film_name, lot_number, width, original_roll_length, length_remaining, "
                    + " inventory_units, box_number, material_number, roll_cost, price_per_sq_ft, is_locked, created, modified) values (@remote_id, @brand, "
                    + " @film_type, @film_name, @lot_number, @width, @original_roll_length, @length_remaining, @inventory_units, @box_number, @material_number, "
                    + " @roll_cost, @price_per_sq_ft, @is_locked, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP)"
                : "update film_inventories set remote_id = @remote_id, film_brand = @brand, film_type = @film_type, film_name = @film_name, "
                    + " lot_number = @lot_number, width = @width, original_roll_length = @original_roll_length, length_remaining = @length_remaining, "
                    + " inventory_units = @inventory_units, box_number = @box_number, material_number = @material_number, roll_cost = @roll_cost, "
                    + " price_per_sq_ft = @price_per_sq_ft, is_locked = @is_locked, modified = CURRENT_TIMESTAMP where id = @id";
            try
            {
                using (SQLiteConnection conn = Connection.GetCustomerConnection(password))
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    conn.Open();
                    cmd.Parameters.Add(new SQLiteParameter("@remote_id", film.Remote_Id));
                    cmd.Parameters.Add(new SQLiteParameter("@brand", film.Brand ?? ""));
                    cmd.Parameters.Add(new SQLiteParameter("@film_type", film.Category ?? ""));
                    cmd.Parameters.Add(new SQLiteParameter("@film_name", film.Film_Name ?? ""));
                    cmd.Parameters.Add(new SQLiteParameter("@lot_number", film.Lot_number ?? ""));
                    cmd.Parameters.Add(new SQLiteParameter("@width", film.Film_width));
                    cmd.Parameters.Add(new SQLiteParameter("@original_roll_length", film.Original_roll_length));
                    cmd.Parameters.Add(new SQLiteParameter("@length_remaining", film.Remaining_length));
                    cmd.Parameters.Add(new SQLiteParameter("@inventory_units", film.Inventory_units));
                    cmd.Parameters.Add(new SQLiteParameter("@box_number", film.Box_number));
                    cmd.Parameters.Add(new SQLiteParameter("@material_number", film.Material_number));
                    cmd.Parameters.Add(new SQLiteParameter("@roll_cost", film.Roll_cost));
                    cmd.Parameters.Add(new SQLiteParameter("@price_per_sq_ft", film.Price_per_sqr_foot));
                    cmd.Parameters.Add(new SQLiteParameter("@is_locked", film.Is_locked ? 1 : 0));
                    cmd.Parameters.Add(new SQLiteParameter("@id", film.Id));
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw new VehicleException("Error occured FilmInventoryController.AddUpdate function. " + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Removes the roll with this local id; false when there is none.
        /// </summary>
        public bool Delete(int id, string password)
        {
            using (SQLiteConnection conn = Connection.GetCustomerConnection(password))
            using (SQLiteCommand cmd = new SQLiteCommand("delete from film_inventories where id = @id", conn))
            {
                conn.Open();
                cmd.Parameters.Add(new SQLiteParameter("@id", id));
                return cmd.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// Asks the server to lock the roll with this server id for this machine. True once it is
        /// locked; false when the server cannot be reached. A refusal (the roll is in use, or the
        /// machine is unknown) throws a VehicleException carrying the server's message.
        /// </summary>
        public bool RemoteLock(int remote_film_inventory_id, string remote_url, string msn, string pin)
        {
            return PostRoll("lock_film_inventory", remote_film_inventory_id, remote_url, msn, pin);
        }

        /// <summary>
        /// Releases this machine's lock on the roll. A refusal throws a VehicleException.
        /// </summary>
        public bool RemoteUnLock(int remote_film_inventory_id, string remote_url, string msn, string pin)
        {
            return PostRoll("unlock_film_inventory", remote_film_inventory_id, remote_url, msn, pin);
        }

        /// <summary>
        /// Posts the roll's server id to the endpoint; false when the server cannot be reached.
        /// </summary>
        private bool PostRoll(string endpoint, int remote_film_inventory_id, string remote_url, string msn, string pin)
        {
            try
            {
                Post(remote_url + "/" + endpoint + "/", msn, pin,
                    new KeyValuePair<string, string>("film_inventory_id", remote_film_inventory_id.ToString()));
            }
            catch (WebException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Posts machine_sn, pin and the extra pair as the Key/Value array the server reads, and
        /// returns the reply; a non-empty "message" in it throws a VehicleException.
        /// </summary>
        private JObject Post(string url, string msn, string pin, KeyValuePair<string, string> extra)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "application/json";
            request.Method = "POST";

            List<KeyValuePair<string, string>> post_data = new List<KeyValuePair<string, string>>();
            post_data.Add(new KeyValuePair<string, string>("machine_sn", msn));
            post_data.Add(new KeyValuePair<string, string>("pin", pin));
            post_data.Add(extra);
            using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                streamWriter.Write(JsonConvert.SerializeObject(post_data));
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                JObject res = JObject.Parse(reader.ReadToEnd());
                if ((string)res["message"] != "")
                {
                    throw new VehicleException((string)res["message"], false);
                }
                return res;
            }
        }
    }
}
