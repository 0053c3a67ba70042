/*
 * Describes one design file tied to a vehicle id, with two flags, a file name, a display name, a
 * note and a modification time.
 */
using System;

namespace Brarenix.DraneVel.CaltaFen
{
    public class VehicleCustomDesign
    {
        public VehicleCustomDesign()
        {
            // Both flags start false; the strings stay null and Modified holds DateTime.MinValue
            // until set.
            this.IsPrimary = false;
            this.Hide = false;
        }

        public int Vehicle_id
        {
            get;
            set;
        }

        public bool IsPrimary
        {
            get;
            set;
        }

        public string Filename
        {
            get;
            set;
        }

        public bool Hide
        {
            get;
            set;
        }

        public DateTime Modified
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }

        public string Note
        {
            get;
            set;
        }
    }
}
