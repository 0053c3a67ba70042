/*
 * Carries one note attached to a vehicle, with its text, status, creation time and two integer
 * flags that a new note starts at 0.
 */
using System;
namespace Brarenix.DraneVel.CaltaFen
{
    public class VehicleNote
    {
        public VehicleNote()
        {
            this.Is_submitted = 0;
            this.Is_pushed = 0;
        }
        public int Id { get; set; }
        public int Vehicle_id { get; set; }
        public string Note  { get; set; }
        public string Status { get; set; }
        public int Is_submitted { get; set; }
        public int Is_pushed { get; set; }
        public DateTime Created { get; set; }
    }
}
