/*
 * Holds one vehicle library record: its id, name, old ids, sort order and last-updated date, with
 * constructors that fill some fields and default the rest.
 */
using System;

namespace Brarenix.DraneVel.CaltaFen {
    public class VehicleLibrary {
        /// <summary>
        /// Defaults are Id -1 and Sort_Order 99; Name stays null.
        /// </summary>
        public VehicleLibrary() {
            Id = -1;
            Old_Ids = "";
            Sort_Order = 99;
        }

        public VehicleLibrary(int id, string name) {
            Id = id;
            Name = name;
            Old_Ids = "";
            Sort_Order = 99;
            Last_Updated = new DateTime();
        }

        public VehicleLibrary(int id, string name, DateTime date) {
            Id = id;
            Name = name;
            Old_Ids = "";
            Sort_Order = 99;
            Last_Updated = date;
        }

        public VehicleLibrary(int id, string name, string old_ids, DateTime date) {
            Id = id;
            Name = name;
            Old_Ids = old_ids;
            Sort_Order = 99;
            Last_Updated = date;
        }

        /// <summary>
        /// Int32.Parse throws on text that is not an integer. This constructor leaves Sort_Order at
        /// 0 and Last_Updated at DateTime.MinValue.
        /// </summary>
        public VehicleLibrary(string id, string name) {
            Id = Int32.Parse(id);
            Old_Ids = "";
            Name = name;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Old_Ids { get; set; }
        public int Sort_Order { get; set; }
        public DateTime Last_Updated { get; set; }
    }
}
