/*
 * Plain data holder pairing a make name with the vehicle it belongs to. The controller's reads
 * fill only Name and leave both ids at 0.
 */
namespace Brarenix.DraneVel.CaltaFen
{
    public class VehicleMake
    {
        public VehicleMake()
        {

        }


        public VehicleMake(int id, string name, int vehicle_id)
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
