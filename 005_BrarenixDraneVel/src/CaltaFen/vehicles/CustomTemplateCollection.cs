/*
 * Groups a list of VehicleCustomInfo entries with Machine_sn and Pin strings. A new instance
 * starts with an empty list and IncludeAll set to "1".
 */
using System.Collections.Generic;

namespace Brarenix.DraneVel.CaltaFen.vehicles
{
    public class CustomTemplateCollection
    {
        //Constructor
        public CustomTemplateCollection()
        {
            CustomInfo = new List<VehicleCustomInfo>();
            IncludeAll = "1";
        }

        //Variables
        public List<VehicleCustomInfo> CustomInfo { get; set; }
        public string Machine_sn { get; set; }
        public string Pin { get; set; }
        public string IncludeAll { get; set; }
    }
}
