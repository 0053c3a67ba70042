/*
 * Exception raised when vehicle downloads fail, carrying an Is_allowed flag that stays true unless
 * the two-argument constructor sets it.
 */
using System;

namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleException : Exception
    {
        public bool Is_allowed = true;

        public VehicleException() { }
        public VehicleException(string message) : base(message) { }
        public VehicleException (string message, bool allowed):base(message)
        {
            this.Is_allowed = allowed;
        }
    }
}
