/*
 * Holds one registration record as settable properties with no behaviour. Only `IsTrial` gets a
 * default value, and every string property stays null until a caller assigns it.
 */
using System;

namespace Brarenix.DraneVel.Registration
{
    public class RegistrationType
    {
        /// <summary>
        /// A new record starts as a trial, so callers must set `IsTrial` to false explicitly for a
        /// non-trial registration.
        /// </summary>
        public RegistrationType()
        {
            IsTrial = true;
        }

        public String Type { get; set; }
        public String Msn { get; set; }
        public String SerialNumber { get; set; }

        public String Csn { get; set; }
        public String ProductName { get; set; }
        public Boolean IsTrial { get; set; }
        public String ProductDescription { get; set; }
        public String ProductType { get; set; }
        public String ReleaseName { get; set; }
        public String DongleNumber { get; set; }
        public String DongleID { get; set; }
        public String DongleSerial { get; set; }
        public String CodeVersion { get; set; }
    }
}
