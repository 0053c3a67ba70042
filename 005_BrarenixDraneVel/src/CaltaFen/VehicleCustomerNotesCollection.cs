/*
 * Groups a list of Vehicle objects with the Machine_sn and Pin strings.
 */
using System.Collections.Generic;

namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleCustomerNotesCollection
    {
        public VehicleCustomerNotesCollection()
        {
            // Only the list is created; the two strings stay null until assigned.
            Vehicles = new List<Vehicle>();
        }

        public List<Vehicle> Vehicles
        {
            get;
            set;
        }

        public string Machine_sn
        {
            get;
            set;
        }

        public string Pin
        {
            get;
            set;
        }
    }
}
