/*
 * Holds a body type with an id, a name and a trim level id, all three set through its one
 * constructor.
 */
namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleBodyType
    {
        /// <summary>
        /// With no parameterless constructor, every instance must be built with all three values
        /// supplied.
        /// </summary>
        public VehicleBodyType(int id, string name, int vehicle_trim_level_id)
        {
            this.Id = id;
            this.Name = name;
            this.Vehicle_trim_level_id = vehicle_trim_level_id;
        }

        public int Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public int Vehicle_trim_level_id
        {
            get;
            set;
        }
    }
}
