/*
 * Plain holder for a trim level: an id, a name and the id of the vehicle model it belongs to.
 */
namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleTrimLevel
    {

        public VehicleTrimLevel(int id, string name, int vehicle_model_id)
        {
            this.Id = id;
            this.Name = name;
            this.Vehicle_model_id = vehicle_model_id;

        }

        public int Id { get; set; }

        public string Name { get; set; }

        public int Vehicle_model_id { get; set; }
    }
}
