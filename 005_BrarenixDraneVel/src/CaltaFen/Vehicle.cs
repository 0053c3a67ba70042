using System;
using System.Collections.Generic;
using System.Text;

namespace Brarenix.DraneVel.CaltaFen
{
    /// <summary>
    /// This is the top level object in the Vehicle hierarchy. 
    /// </summary>
    public class Vehicle
    {
        /// <summary>
        /// Default constructor. Sets the unique ID to 0.
        /// </summary>
        public Vehicle()
        {
            // The constructor and object initialisers are the only places a vehicle starts with Id
            // 0.
            Id = 0;
            Custom_Design_Files = new List<VehicleCustomDesign>();
            // Library, Make and Model are created empty so SetDisplayName can read their names
            // without a null check.
            Library = new VehicleLibrary();
            Make = new VehicleMake();
            Model = new VehicleModel();
            Trims = new List<VehicleTrim>();
            Notes = new List<VehicleNote>();
            // Types, Previews and Downloads are not created here and stay null, unlike in the full
            // constructor.
            PatternStatus = new VehiclePatternStatus();
        }

        /// <summary>
        /// The custom constructor. 
        /// </summary>
        /// <param name="id">The unique identifier from the database.</param>
        /// <param name="vehicle_library_id">Table relationship.</param>
        /// <param name="start_year">Starting year(s) of applicablilty.</param>
        /// <param name="end_year">End year(s) of applicablilty.</param>
        /// <param name="design_filename">File name of design file, being *.TC3 or *.TP3.</param>
        /// <param name="design_file_path">Path to the file on the server.</param>
        /// <param name="published">True when unlocked, inverse of unlocked parameter.</param>
        /// <param name="template_hash">Verification hash.</param>
        /// <param name="designer_id">Table relationship to admins.</param>
        /// <param name="part_number">The designer assigned part number.</param>
        /// <param name="software_notes">Retired.</param>
        /// <param name="administrator_notes">Retired.</param>
        /// <param name="mod_date">Modification date in Unix time since 1970-01-01 00:00:00.</param>
        /// <param name="preview_modified">Modification date of preview image file on server in Unix time.</param>
        /// <param name="last_publish_date">Last time (UTC) this data was made avaialable for use. Date is in Unix time.</param>
        /// <param name="created">Entry data in database in Unix time.</param>
        /// <param name="modified">Last data time in database in Unix time.</param>
        public Vehicle(
            int id, int unlocked, int vehicle_library_id, string start_year,
            string end_year, string design_filename, string design_file_path,
            bool published, string template_hash, int designer_id, string part_number,
            string software_notes, string administrator_notes,
            DateTime mod_date, DateTime preview_modified, DateTime last_publish_date,
            DateTime created, DateTime modified)
        {
            Id = id;
            Unlocked = unlocked;
            Vehicle_library_id = vehicle_library_id;
            Start_year = start_year;
            End_year = end_year;
            Design_filename = design_filename;
            Design_file_path = design_file_path;
            Published = published;
            Template_hash = template_hash;
            Designer_id = designer_id;
            Part_number = part_number;
            Software_notes = software_notes;
            Administrator_notes = administrator_notes;
            Mod_date = mod_date;
            Preview_modified = preview_modified;
            Last_publish_date = last_publish_date;
            // Make and Model are created empty so SetDisplayName can read their names
            // without a null check.
            Make = new VehicleMake();
            Model = new VehicleModel();
            PatternStatus = new VehiclePatternStatus();
            Created = created;
            Modified = modified;
            Library = new VehicleLibrary();
            Trims = new List<VehicleTrim>();
            Types = new List<VehicleType>();
            Previews = new List<VehiclePreview>();
            Downloads = new List<VehicleDownload>();
            Custom_Design_Files = new List<VehicleCustomDesign>();
            Notes = new List<VehicleNote>();
        }

        /// <summary>
        /// The unique key on the database.
        /// </summary>
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as an int, separately from Published; the constructor does not derive one from
        /// the other.
        /// </summary>
        public int Unlocked
        {
            get;
            set;
        }

        public int Vehicle_library_id
        {
            get;
            set;
        }

        /// <summary>
        /// Held as text, so Years() joins the values as given without checking them as numbers.
        /// </summary>
        public string Start_year
        {
            get;
            set;
        }

        public string End_year
        {
            get;
            set;
        }

        public string Design_filename
        {
            get;
            set;
        }

        public string Design_file_path
        {
            get;
            set;
        }

        public bool Published
        {
            get;
            set;
        }

        public string Template_hash
        {
            get;
            set;
        }

        public int Designer_id
        {
            get;
            set;
        }

        public string Part_number
        {
            get;
            set;
        }

        public string Software_notes
        {
            get;
            set;
        }

        public string Administrator_notes
        {
            get;
            set;
        }

        public DateTime Mod_date
        {
            get;
            set;
        }

        public DateTime Preview_modified
        {
            get;
            set;
        }

        public DateTime Last_publish_date
        {
            get;
            set;
        }

        public List<VehicleCustomDesign> Custom_Design_Files
        {
            get;
            set;
        }

        public DateTime Created
        {
            get;
            set;
        }

        public DateTime Modified
        {
            get;
            set;
        }

        public VehicleLibrary Library
        {
            get;
            set;
        }

        public VehicleMake Make
        {
            get;
            set;
        }

        public VehicleModel Model
        {
            get;
            set;
        }

        public List<VehicleTrim> Trims
        {
            get;
            set;
        }

        public List<VehicleType> Types
        {
            get;
            set;
        }

        public List<VehiclePreview> Previews
        {
            get;
            set;
        }

        public VehiclePatternStatus PatternStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Formats start year and end year.
        /// </summary>
        /// <returns>A string which is formated for display.</returns>
        public string Years()
        {
            // Example: "2015" and "2018" give "2015 - 2018"; a null year leaves that side empty.
            return Start_year + " - " + End_year;
        }

        public List<VehicleDownload> Downloads
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Builds "Library: Make-Model -Trim Year", for example "Lib: Ford-F150 -XL 2016". The trim
        /// part is left out only when trim is exactly "". A null trim fails that test and appends "
        /// -" with nothing after it.
        /// </summary>
        public void SetDisplayName(string year, string trim)
        {
            StringBuilder display = new StringBuilder("");
            display.Append(Library.Name).Append(": ");
            display.Append(Make.Name).Append("-");
            display.Append(Model.Name);
            // Only the empty string is skipped, so a trim of spaces still adds " -" and the
            // spaces.
            if (trim != "")
            {
                display.Append(" -");
                display.Append(trim);
            }
            // The space goes in even when year is empty, leaving a trailing space.
            display.Append(" ");
            display.Append(year);
            this.DisplayName = display.ToString();
        }

        public String UniqueName
        {
            get;
            set;
        }

        public List<VehicleNote> Notes
        {
            get;
            set;
        }
    }
}
