/*
 * Pairs a vehicle library string with a template hash; both stay null until set, as the
 * constructor assigns nothing.
 */
using System;

namespace Brarenix.DraneVel.CaltaFen
{
    public class VehicleCustomInfo
    {
        public VehicleCustomInfo()
        {
        }

        public String Vehicle_library
        {
            get;
            set;
        }

        public string Template_hash
        {
            get;
            set;
        }
    }
}
