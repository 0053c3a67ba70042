/*
 * Holds a vehicle trim name with optional database and vehicle ids; the shorter constructors leave
 * the ids at 0, and the empty one leaves the name null.
 */
namespace Brarenix.DraneVel.CaltaFen
{
    public class VehicleTrim
    {
        public VehicleTrim()
        {
        }

        public VehicleTrim(string name)
        {
            this.Name = name;
        }

        public VehicleTrim(int id, string name, int vehicle_id)
        {
            this.Id = id;
            this.Name = name;
            this.Vehicle_id = vehicle_id;
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public int Vehicle_id { get; set; }
    }
}
