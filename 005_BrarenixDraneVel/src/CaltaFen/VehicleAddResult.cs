/*
 * Holds an outcome as plain settable data: a success flag, two date strings, two counts, and lists
 * of downloads, load logs and libraries.
 */
using System.Collections.Generic;

namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleAddResult
    {
        public VehicleAddResult()
        {
            // Date starts as an empty string but UTC_Date is left null, so the two need different
            // empty checks.
            Date = "";
            Downloads = new List<VehicleDownload>();
            Load_logs = new List<VehicleLoadLog>();
            Libraries = new List<VehicleLibrary>();
            // Both flags start false, so a result reads as failed until a caller sets them; the
            // two counts default to 0.
            Success = false;
            HasPatternStatus = false;
        }

        public bool Success
        {
            get;
            set;
        }

        public string Date
        {
            get;
            set;
        }

        public string UTC_Date
        {
            get;
            set;
        }

        public int Processed_count
        {
            get;
            set;
        }

        public List<VehicleDownload> Downloads
        {
            get;
            set;
        }

        public List<VehicleLoadLog> Load_logs
        {
            get;
            set;
        }

        public int Load_count
        {
            get;
            set;
        }

        public List<VehicleLibrary> Libraries
        {
            get;
            set;
        }

        public bool HasPatternStatus
        {
            get;
            set;
        }
    }
}
