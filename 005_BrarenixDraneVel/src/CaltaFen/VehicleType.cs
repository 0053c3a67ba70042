/*
 * Plain holder for a vehicle type: an id, a type name and the id of the vehicle it belongs to.
 */
namespace Brarenix.DraneVel.CaltaFen
{
    public class VehicleType
    {
        public VehicleType(int id, string name, int vehicle_id)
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
