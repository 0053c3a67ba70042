/*
 * Plain holder pairing a year row's id with its name text.
 */
namespace Brarenix.DraneVel.CaltaFen
{
    class VehicleYear
    {
        public VehicleYear(int id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public int Id { get; set; }

        public string Name { get; set; }
    }
}
