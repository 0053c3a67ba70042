/*
 * Holds a region's id, name and country id, filled by the three-argument constructor or by the
 * settable properties.
 */
namespace Brarenix.DraneVel.CaltaFen
{
    public class Region
    {
        public Region(int id, string name, int country_id)
        {
            Id = id;
            Name = name;
            Country_id = country_id;
        }
        /// <summary>
        /// Leaves Id and Country_id at 0 and Name null until they are set.
        /// </summary>
        public Region() { }
        public int Id { get; set; }
        public string Name { get; set; }
        public int Country_id { get; set; }
    }
}
