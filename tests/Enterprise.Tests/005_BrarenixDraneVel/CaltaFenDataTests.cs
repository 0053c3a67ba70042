/*
 * Tests for the CaltaFen data controllers, each run against a tvehicles.db rebuilt from the schema
 * script. The test class constructor calls Reset, so every test starts from an empty schema. All
 * tests sit in one xUnit collection, so they run one after another on the single file. AddVehicle
 * stores libraries and vehicles through the controllers themselves. The tests then read the data
 * back through searches, picklists, cut logs, notes, the film catalogue, the film inventory and
 * the company info, passing the shared Pin on every call.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Brarenix.DraneVel.CaltaFen;
using Brarenix.DraneVel.CaltaFen.users;
using Xunit;

namespace Enterprise.Tests.CaltaFen
{
    /// <summary>
    /// The CaltaFen controllers all use tvehicles.db beside the plug-in, so their tests share one
    /// collection and start from a file made from the shipped schema.
    /// </summary>
    [CollectionDefinition("tvehicles.db")]
    public class TVehiclesDb
    {
        /// <summary>
        /// The pin given to every controller call, and to Connection.GetVehicleConnection when a
        /// test reads or writes rows directly.
        /// </summary>
        public const string Pin = "1234";

        public static string Folder
        {
            // The folder of the assembly that defines Vehicle; Reset looks for tvehicles.db and
            // tvehicles.sql there.
            get { return Path.GetDirectoryName(typeof(Vehicle).Assembly.Location); }
        }

        public static void Reset()
        {
            // Clears pooled connections first, so no connection left from an earlier test keeps
            // the old file open while it is deleted.
            SQLiteConnection.ClearAllPools();
            string db = Path.Combine(Folder, "tvehicles.db");
            // File.Delete does nothing when the file is absent, so the very first run needs no
            // special case.
            File.Delete(db);
            // Opening a connection on the missing file creates an empty database, and the whole
            // schema script then runs as one ExecuteNonQuery.
            using (var conn = new SQLiteConnection("Data Source=" + db))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(File.ReadAllText(Path.Combine(Folder, "tvehicles.sql")), conn))
                    cmd.ExecuteNonQuery();
            }
        }

        public static string TempFile(string content)
        {
            // Each call gives a new random name in the temp folder with a .tcf extension; the
            // tests never delete these files.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".tcf");
            // The content decides the file's checksum, so the tests give each file distinct text
            // whenever HasAccess has to tell files apart.
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Stores a published vehicle the way the import does, returning its id.
        /// </summary>
        public static int AddVehicle(string library, string start, string end, string make, string model, string part, string hash, params string[] trims)
        {
            // The library is stored and committed in its own transaction before the vehicle, and
            // its Id goes into the vehicle. The picklist test adds "Lib A" three times yet expects
            // only two library names, so the same name is expected to reuse one row.
            int library_id;
            using (SQLiteConnection conn = Connection.GetVehicleConnection(Pin))
            {
                conn.Open();
                SQLiteTransaction tx = conn.BeginTransaction();
                library_id = new VehicleLibraryController().AddUpdate(new VehicleLibrary(0, library, DateTime.Now), true, tx).Id;
                tx.Commit();
            }

            DateTime now = DateTime.Now;
            // Id 0 marks a new vehicle, and the design file name is the part number plus ".tcf"
            // (F-100 gives F-100.tcf). Every timestamp gets the same now.
            var vehicle = new Vehicle(0, 0, library_id, start, end, part + ".tcf", "", true, hash, 0, part, "", "", now, now, now, now, now);
            // Make, model and trims are given by name only, with id 0.
            vehicle.Make = new VehicleMake(0, make, 0);
            vehicle.Model = new VehicleModel(0, model, 0);
            foreach (string trim in trims)
                vehicle.Trims.Add(new VehicleTrim(0, trim, 0));
            // Every vehicle stored here gets the single type "Sedan".
            vehicle.Types.Add(new VehicleType(0, "Sedan", 0));
            // Returns the vehicle id. Storing the same part again is expected to return the same
            // id, as the checksum test checks.
            return new VehicleController().AddUpdate(vehicle, Pin);
        }
    }

    [Collection("tvehicles.db")]
    public class CaltaFenDataTests
    {
        const string Pin = TVehiclesDb.Pin;

        public CaltaFenDataTests()
        {
            // xUnit builds a new instance for each test, so this reset runs before every test.
            TVehiclesDb.Reset();
        }

        [Fact]
        public void LocalUsersAreAddedLoggedInWithTheSaltedHashAndListedWithoutTheAdmin()
        {
            var users = new UserController();
            // The Admin account is added first and its result is not checked. Later lines depend
            // on it: GetAll(true) lists it, and Delete(1) fails.
            users.Add(new User { Username = "Admin", Password = "root", First_name = "Ann", Last_name = "Zed", Role = "Admin" }, Pin);
            // Username and password carry spaces. Login with "jdoe" and "pw1" is expected to
            // succeed, and the next Add with "jdoe" counts as a duplicate, so both values are
            // expected to be trimmed before storing.
            Assert.True(users.Add(new User { Username = "jdoe ", Password = " pw1 ", First_name = "John", Last_name = "Doe", Role = "User", Email = "j@d.example" }, Pin));
            // A second account with a taken username is not stored, and Add says so.
            Assert.False(users.Add(new User { Username = "jdoe", Password = "other", First_name = "Jim", Last_name = "Dean" }, Pin));

            Assert.True(users.Login("jdoe", "pw1", Pin, "MSN", "http://127.0.0.1"));
            Assert.False(users.Login("jdoe", "other", Pin, "MSN", "http://127.0.0.1"));
            // An empty password is expected to fail even for an existing user.
            Assert.False(users.Login("jdoe", "", Pin, "MSN", "http://127.0.0.1"));
            using (var conn = Connection.GetVehicleConnection(Pin))
            {
                conn.Open();
                // Reads the raw column. The stored value must be 40 characters long and differ
                // from the password as given.
                string stored = (string)new SQLiteCommand("select password from users where username = 'jdoe'", conn).ExecuteScalar();
                Assert.Equal(40, stored.Length);
                Assert.NotEqual(" pw1 ", stored);
                // An account synced from the server keeps its server id.
                new SQLiteCommand("update users set remote_id = 40000 where username = 'jdoe'", conn).ExecuteNonQuery();
            }

            // GetAll(Pin, false) leaves the admin out; with true the admin comes after jdoe.
            Assert.Equal(new[] { "jdoe" }, users.GetAll(Pin, false).Select(u => u.Username));
            Assert.Equal(new[] { "jdoe", "Admin" }, users.GetAll(Pin, true).Select(u => u.Username));
            Assert.Equal("Admin", users.GetByUser("Admin", Pin).Role);
            User john = users.GetByUser("jdoe", Pin);
            Assert.Equal("User", john.Role);
            Assert.Equal("j@d.example", john.Email);
            // The remote_id written straight into the table comes back as Remote_Id.
            Assert.Equal(40000, john.Remote_Id);

            // Id 1 (the first account) cannot be deleted; others are hidden from the list.
            Assert.False(users.Delete(1, Pin));
            Assert.True(users.Delete(john.Id, Pin));
            // With john deleted and the admin excluded, the list is expected to be empty.
            Assert.Empty(users.GetAll(Pin, false));
        }

        [Fact]
        public void ACutLogIsStoredWithItsPartsAndReadBackForPushing()
        {
            // A cut log with a vehicle, a reason, a template area and two parts. The second part
            // carries the set names Door and Mirror, joined with "~" in its name.
            var log = new CacheLog { Type = "cut", Machine_sn = "MSN1", Activity = "Cut: Lib: Ford-Focus 2016", VIN = "VIN42", OrderNumber = "ORD7" };
            log.Vehicle.Make.Name = "Ford";
            log.Vehicle.Model.Name = "Focus";
            log.Vehicle.Trims.Add(new VehicleTrim("SE"));
            log.Vehicle.Start_year = "2015";
            log.Vehicle.End_year = "2018";
            log.Is_New_Cut = false;
            log.Reason = "Torn";
            log.TemplateSquareFt = 3.25;
            log.Parts.Add(new CacheLogPart { Name = "Hood", Square_ft = 2.5 });
            log.Parts.Add(new CacheLogPart { Name = "Door~Mirror", Square_ft = 0.75, Set_n1 = "Door", Set_n2 = "Mirror" });

            var logs = new CacheLogController();
            Assert.True(logs.AddLog(log, Pin));
            // This log is already marked pushed (Is_pushed = 1), so GetLogsToPush is expected to
            // return only the cut log.
            logs.AddLog(new CacheLog { Type = "tvechicle_update", Machine_sn = "MSN1", Activity = "updated local db", Is_pushed = 1 }, Pin);

            CacheLog back = Assert.Single(logs.GetLogsToPush(Pin));
            Assert.Equal("cut", back.Type);
            Assert.Equal("Ford", back.Vehicle.Make.Name);
            Assert.Equal("SE", back.Vehicle.Trims.Single().Name);
            Assert.False(back.Is_New_Cut);
            Assert.Equal("Torn", back.Reason);
            Assert.Equal(3.25, back.TemplateSquareFt);
            Assert.Equal(new[] { "Hood", "Door~Mirror" }, back.Parts.Select(p => p.Name));
            Assert.Equal("Mirror", back.Parts[1].Set_n2);
            // VINs and order numbers are collected from the logs; only the cut log has them, so
            // each list has one entry.
            Assert.Equal(new[] { "VIN42" }, logs.GetAllVINs(Pin));
            Assert.Equal(new[] { "ORD7" }, logs.GetAllOrderNumbers(Pin));

            // A log added after the read is not marked with the ones read.
            logs.AddLog(new CacheLog { Type = "tvechicle_update", Machine_sn = "MSN1", Activity = "added meanwhile" }, Pin);
            // The test expects back.Id to bound the marking, so rows with a later id stay pending.
            logs.MarkAllPushed(Pin, back.Id);
            Assert.Equal("added meanwhile", Assert.Single(logs.GetLogsToPush(Pin)).Activity);
        }

        [Fact]
        public void AStoredVehicleIsFoundByItsChoicesAndByItsDesignChecksum()
        {
            string design = TVehiclesDb.TempFile("design of a focus");
            // The temp file's checksum becomes the vehicle's stored hash, which HasAccess later
            // matches against the same file.
            string hash = Connection.GetFileChecksum(design);
            int id = TVehiclesDb.AddVehicle("Lib A", "2015", "2018", "Ford", "Focus", "F-100", hash, "SE", "Titanium");
            int bare = TVehiclesDb.AddVehicle("Lib A", "2017", "", "Toyota", "Camry", "T-200", "0000");
            var vehicles = new VehicleController();

            // 2016 falls inside 2015–2018 and Titanium is one of the trims, so the Focus is found
            // with its library loaded.
            Vehicle found = vehicles.Search("Lib A", "2016", "Ford", "Focus", "Titanium", Pin);
            Assert.Equal(id, found.Id);
            Assert.Equal("F-100", found.Part_number);
            Assert.Equal("Lib A", found.Library.Name);
            // A miss returns a Vehicle with Id 0 rather than null: 2019 is past the end year, and
            // "Lib B" has no vehicles.
            Assert.Equal(0, vehicles.Search("Lib A", "2019", "Ford", "Focus", "SE", Pin).Id);
            Assert.Equal(0, vehicles.Search("Lib B", "2016", "Ford", "Focus", "SE", Pin).Id);
            // The "no trim" entry of the trim list finds a vehicle without trims; an open end
            // year covers every later year.
            string no_trim = Brarenix.DraneVel.Common.LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_NO_TRIM);
            Assert.Equal(bare, vehicles.Search("Lib A", "2030", "Toyota", "Camry", no_trim, Pin).Id);

            Assert.Equal(id, vehicles.HasAccess(design, Pin));
            // A file whose checksum matches no vehicle gives -1. A converted vehicle gives 0 (see
            // the custom design test), so callers can tell the two apart.
            Assert.Equal(-1, vehicles.HasAccess(TVehiclesDb.TempFile("unknown"), Pin));

            // Storing the same part again updates the row and replaces its trims.
            Assert.Equal(id, TVehiclesDb.AddVehicle("Lib A", "2015", "2019", "Ford", "Focus", "F-100", hash, "ST"));
            Vehicle again = vehicles.GetById(id, true, Pin);
            Assert.Equal("2019", again.End_year);
            Assert.Equal(new[] { "ST" }, again.Trims.Select(t => t.Name).Distinct());
            // UniqueName joins the library name and part number with "||".
            Assert.Equal("Lib A||F-100", again.UniqueName);
        }

        [Fact]
        public void ThePicklistsCascadeFromLibraryToTrim()
        {
            // Four vehicles for the cascade. The hash strings only need to differ from one
            // another.
            TVehiclesDb.AddVehicle("Lib A", "2015", "2018", "Ford", "Focus", "F-100", "1", "SE", "Titanium");
            TVehiclesDb.AddVehicle("Lib A", "2017", "", "Toyota", "Camry", "T-200", "2");
            TVehiclesDb.AddVehicle("Lib A", "2016", "2016", "Ford", "Fiesta", "F-300", "3", "ST");
            TVehiclesDb.AddVehicle("Classic", "Pre-1990", "", "Ford", "Model A", "C-1", "4");

            Assert.Equal(new[] { "Classic", "Lib A" }, new VehicleLibraryController().GetAll(Pin).Select(l => l.Name));

            List<string> years = new VehicleYearController().GetByLibrary("Lib A", Pin).Select(y => y.Name).ToList();
            // The Camry's open end year stretches the years up to the current one, newest first.
            // For a current year Y, "Lib A" lists Y − 2015 + 1 years, ending at 2015.
            Assert.Equal(DateTime.Now.Year.ToString(), years.First());
            Assert.Equal("2015", years.Last());
            Assert.Equal(DateTime.Now.Year - 2015 + 1, years.Count);
            // A non-numeric year such as "Pre-1990" comes back as its own single entry.
            Assert.Equal(new[] { "Pre-1990" }, new VehicleYearController().GetByLibrary("Classic", Pin).Select(y => y.Name));

            var makes = new VehicleMakeController();
            Assert.Equal(new[] { "Ford" }, makes.GetByLibraryYear("Lib A", "2015", Pin).Select(m => m.Name));
            // In 2015 only the Focus exists. In 2018 the Focus (to 2018) and the Camry (from 2017,
            // open) both match, and the makes are listed alphabetically.
            Assert.Equal(new[] { "Ford", "Toyota" }, makes.GetByLibraryYear("Lib A", "2018", Pin).Select(m => m.Name));
            Assert.Equal(new[] { "Ford" }, makes.GetByLibraryYear("Classic", "Pre-1990", Pin).Select(m => m.Name));

            var models = new VehicleModelController();
            // The Fiesta covers only 2016, so it appears for 2016 but not for 2017.
            Assert.Equal(new[] { "Fiesta", "Focus" }, models.GetByLibraryYearMake("Lib A", "2016", "Ford", Pin).Select(m => m.Name));
            Assert.Equal(new[] { "Focus" }, models.GetByLibraryYearMake("Lib A", "2017", "Ford", Pin).Select(m => m.Name));

            var trims = new VehicleTrimController();
            // Sorted here because the test does not check the order of the two trims.
            Assert.Equal(new[] { "SE", "Titanium" }, trims.GetByLibraryYearMakeModelTrim("Lib A", "2016", "Ford", "Focus", Pin).Select(t => t.Name).OrderBy(n => n));
            // A model stored without trims still yields exactly one trim entry.
            Assert.Single(trims.GetByLibraryYearMakeModelTrim("Lib A", "2020", "Toyota", "Camry", Pin));
        }

        [Fact]
        public void CustomDesignsAndCustomerNotesAreKeptPerVehicle()
        {
            string design = TVehiclesDb.TempFile("original");
            int id = TVehiclesDb.AddVehicle("Lib A", "2015", "2018", "Ford", "Focus", "F-100", Connection.GetFileChecksum(design), "SE");
            var vehicles = new VehicleController();

            string custom = TVehiclesDb.TempFile("my own version");
            // The custom design is attached to the vehicle and comes back in Search results as its
            // Custom_Design_Files.
            Assert.True(vehicles.AddCustomDesign(id, custom, Pin));
            Assert.Equal(custom, vehicles.Search("Lib A", "2016", "Ford", "Focus", "SE", Pin).Custom_Design_Files.Single().Filename);
            // A vehicle the user has converted no longer grants access by checksum.
            Assert.Equal(0, vehicles.HasAccess(custom, Pin));
            // The unpushed checksum is that of the custom file, not the original design, and it
            // carries the library name.
            VehicleCustomInfo unpushed = vehicles.GetAllUnPushedChecksums(Pin).Single();
            Assert.Equal("Lib A", unpushed.Vehicle_library);
            Assert.Equal(Connection.GetFileChecksum(custom), unpushed.Template_hash);

            Assert.True(vehicles.AddCustomerNotes(id, "draft", 0, 0, Pin));
            // The third argument is 0 for "draft" and 1 for "sent". Ordered by note text, their
            // statuses are expected as SAVED and WAITING_TO_BE_SUBMITTED.
            Assert.True(vehicles.AddCustomerNotes(id, "sent", 1, 0, Pin));
            List<VehicleNote> notes = vehicles.GetVehicleNotes(id, Pin);
            Assert.Equal(new[] { "SAVED", "WAITING_TO_BE_SUBMITTED" }, notes.OrderBy(n => n.Note).Select(n => n.Status));

            // Only the note with status WAITING_TO_BE_SUBMITTED is expected among the unpushed
            // notes, attached to its vehicle.
            Vehicle with_notes = vehicles.GetAllUnPushedNotes(Pin).Single();
            Assert.Equal("F-100", with_notes.Part_number);
            Assert.Equal(new[] { "sent" }, with_notes.Notes.Select(n => n.Note));

            // Marking pushed moves that note to SUBMITTED and empties the unpushed list.
            vehicles.CustomerNotesMarkPushed(Pin);
            Assert.Empty(vehicles.GetAllUnPushedNotes(Pin));
            Assert.Contains("SUBMITTED", vehicles.GetVehicleNotes(id, Pin).Select(n => n.Status));
            // Deletes one of the two notes read earlier, leaving one.
            vehicles.DeleteVehicleNote(notes.First().Id, Pin);
            Assert.Single(vehicles.GetVehicleNotes(id, Pin));
        }

        [Fact]
        public void TheFilmCatalogueIsMirroredAndLookedUpLevelByLevel()
        {
            using (SQLiteConnection conn = Connection.GetVehicleConnection(Pin))
            {
                conn.Open();
                SQLiteTransaction tx = conn.BeginTransaction();
                // Each catalogue level refers to its parent by server id: category 20 to brand 10,
                // name 30 to category 20, and so on down to the length. Lookups then go by names
                // and values.
                new BrandController().AddUpdate(new Brand { Remote_Id = 10, Name = "3M" }, tx);
                new FilmCategoryController().AddUpdate(new FilmCategory { Remote_Id = 20, Remote_Brand_Id = 10, Name = "Wrap" }, tx);
                new FilmNameController().AddUpdate(new FilmName { Remote_Id = 30, Remote_Film_Type_Id = 20, Name = "Gloss Black" }, tx);
                new FilmWidthController().AddUpdate(new FilmWidth { Remote_Id = 40, Remote_Film_Name_Id = 30, Value = 60 }, tx);
                new FilmLengthController().AddUpdate(new FilmLength { Remote_Id = 50, Remote_Film_Width_Id = 40, Value = 150, Material_Number = 1234 }, tx);
                tx.Commit();
            }

            Brand brand = new BrandController().GetAll(Pin).Single();
            Assert.Equal("3M", brand.Name);
            FilmCategory category = new FilmCategoryController().GetByBrand("3M", Pin).Single();
            Assert.Equal("Wrap", category.Name);
            Assert.Equal("Gloss Black", new FilmNameController().GetByCategory("Wrap", "3M", Pin).Single().Name);
            Assert.Equal(60, new FilmWidthController().GetByFilmName("Gloss Black", "Wrap", "3M", Pin).Single().Value);
            FilmLength length = new FilmLengthController().GetByFilmWidth(60, "Gloss Black", "Wrap", "3M", Pin).Single();
            Assert.Equal(150, length.Value);
            Assert.Equal(1234, length.Material_Number);
            // This overload takes length and width together and returns a single FilmLength with
            // its material number.
            Assert.Equal(1234, new FilmLengthController().GetByFilmWidth(150, 60, "Gloss Black", "Wrap", "3M", Pin).Material_Number);

            // A fractional width or length from the server comes back as it was stored.
            using (SQLiteConnection conn = Connection.GetVehicleConnection(Pin))
            {
                conn.Open();
                SQLiteTransaction tx = conn.BeginTransaction();
                new FilmWidthController().AddUpdate(new FilmWidth { Remote_Id = 41, Remote_Film_Name_Id = 30, Value = 54.5 }, tx);
                new FilmLengthController().AddUpdate(new FilmLength { Remote_Id = 51, Remote_Film_Width_Id = 40, Value = 12.5 }, tx);
                tx.Commit();
            }
            // Widths and lengths come back in ascending order, with fractions kept: 54.5 before
            // 60, and 12.5 before 150.
            Assert.Equal(new[] { 54.5, 60 }, new FilmWidthController().GetByFilmName("Gloss Black", "Wrap", "3M", Pin).Select(w => w.Value));
            Assert.Equal(new[] { 12.5, 150 }, new FilmLengthController().GetByFilmWidth(60, "Gloss Black", "Wrap", "3M", Pin).Select(l => l.Value));

            // Local edits: a renamed type and a new name under it stay in the same catalogue.
            category.Name = "Wrap Film";
            // Updates the category read back from GetByBrand, so it carries its local Id.
            Assert.True(new FilmCategoryController().Update(category, Pin));
            Assert.Equal("Wrap Film", new FilmCategoryController().GetByBrand("3M", Pin).Single().Name);
            Assert.True(new FilmNameController().Add(new FilmName { Film_category_id = category.Id, Name = "Matte Grey" }, Pin));
            // An entry left without a name is not stored, and Add says so.
            Assert.False(new FilmNameController().Add(new FilmName { Film_category_id = category.Id }, Pin));
            // A category with no name is refused the same way as a film name with no name.
            Assert.False(new FilmCategoryController().Add(new FilmCategory { Brand_id = brand.Id }, Pin));
            Assert.Equal(new[] { "Gloss Black", "Matte Grey" }, new FilmNameController().GetByCategory("Wrap Film", "3M", Pin).Select(n => n.Name));
            brand.Name = "3M Co";
            Assert.True(new BrandController().Update(brand, Pin));
            // After the brand is renamed, its categories are found under the new name.
            Assert.Equal("Wrap Film", new FilmCategoryController().GetByBrand("3M Co", Pin).Single().Name);
        }

        [Fact]
        public void AFilmRollIsAddedChangedAndRemovedByItsLocalId()
        {
            var films = new FilmInventoryController();
            Assert.True(films.AddUpdate(new FilmInventory { Brand = "3M", Category = "Wrap", Film_Name = "Gloss Black", Lot_number = "LOT1", Box_number = "B1", Film_width = 60 }, Pin));
            // The second roll has no width set.
            Assert.True(films.AddUpdate(new FilmInventory { Brand = "3M", Category = "Wrap", Film_Name = "Matte Grey", Lot_number = "LOT2", Box_number = "B2" }, Pin));

            // Rolls made here share server id 0: the local id alone decides which row changes.
            FilmInventory roll = films.GetAll(Pin).First();
            roll.Lot_number = "LOT3";
            films.AddUpdate(roll, Pin);
            // The edited roll keeps its place ahead of LOT2 rather than being stored as a new row.
            Assert.Equal(new[] { "LOT3", "LOT2" }, films.GetAll(Pin).Select(f => f.Lot_number));

            Assert.True(films.Delete(roll.Id, Pin));
            // A second delete of the same id returns false.
            Assert.False(films.Delete(roll.Id, Pin));
            Assert.Equal("LOT2", films.GetAll(Pin).Single().Lot_number);
        }

        [Fact]
        public void CompanyInfoIsSavedOnlyWhenNameAndAddressAreGiven()
        {
            var company = new CustomerInfoController();
            // The name is stored trimmed, as the next assertions expect.
            Assert.True(company.Update(new CustomerInfo { Name = " Acme Wraps ", Address = "1 Main St", Tracking_reporting = 1 }, Pin));

            CustomerInfo saved = company.Get(Pin);
            Assert.Equal("Acme Wraps", saved.Name);
            Assert.Equal("1 Main St", saved.Address);
            Assert.Equal(1, saved.Tracking_reporting);

            // Invalid input throws VehicleException instead of returning false: an empty name
            // here, and a 301-character address on the next line.
            Assert.Throws<VehicleException>(() => company.Update(new CustomerInfo { Name = "", Address = "2 Side St" }, Pin));
            Assert.Throws<VehicleException>(() => company.Update(new CustomerInfo { Name = "Other", Address = new string('x', 301) }, Pin));
            // The rejected updates leave the saved record unchanged.
            Assert.Equal("Acme Wraps", company.Get(Pin).Name);
        }
    }
}
