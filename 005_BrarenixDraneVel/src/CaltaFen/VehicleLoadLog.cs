/*
 * Holds one row of the vehicle_load_logs table, or one grouped summary line built from such rows,
 * for a numbered load run. The three constructors fill different subsets. The default one suits
 * rows read back field by field. The vehicle_id one records a single vehicle's outcome. The
 * five-argument one carries a summary group with its position, count and time. Is_valid is an int
 * flag and Valid is its text form, whose wording depends on the constructor that set it.
 */
using System;


namespace Brarenix.DraneVel.CaltaFen
{
    public class VehicleLoadLog
    {
        public VehicleLoadLog()
        {
            this.Is_summary = 0;
            this.Message = " ";
            this.Vehicle = " ";
            // Load_count and Total start at -1 rather than 0. This Load_count is not what gets
            // stored, because the controller's Add takes the run number as its own argument.
            this.Load_count = -1;
            this.Total = -1;
            this.Is_valid = 1;
            this.Index = 0;
            this.Valid = "";
            this.Created = System.DateTime.Now;
        }
        /// <summary>
        /// Used for a per-vehicle result. Valid becomes YES or NO to match Is_valid, and Load_count
        /// stays 0 because it is never assigned here.
        /// </summary>
        public VehicleLoadLog(int vehicle_id, string zip, bool isValid, string message)
        {
            this.Vehicle_id = vehicle_id;
            this.Zip_file = zip;
            if (isValid)
            {
                this.Is_valid = 1;
                this.Valid = "YES";
            }
            else
            {
                this.Is_valid = 0;
                this.Valid = "NO";
            }
            this.Total = -1;
            this.Is_summary = 0;
            this.Vehicle = " ";
            this.Index = 0;
            this.Message = message;
            this.Created = System.DateTime.Now;
        }
        public VehicleLoadLog(int index, string message, int load_count, int total, DateTime created)
        {
            this.Index = index;
            this.Is_summary = 0;
            this.Message = message;
            this.Load_count = load_count;
            this.Total = total;
            this.Is_valid = 1;
            this.Valid = "YES";
            this.Vehicle = " ";
            this.Created = created;
        }
        public int Id { get; set; }
        public int Is_summary { get; set; }
        public int Vehicle_id { get; set; }
        public string Vehicle { get; set; }
        public string Zip_file { get; set; }
        public int Is_valid { get; set; }
        public string Valid { get; set; }
        public string Message { get; set; }
        public int Load_count { get; set; }
        public int Index { get; set; }
        public int Total { get; set; }
        public DateTime Created { get; set; }
    }
}
