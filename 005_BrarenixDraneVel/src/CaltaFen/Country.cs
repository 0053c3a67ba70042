namespace Brarenix.DraneVel.CaltaFen
{
    public class Country
    {
        public Country(int id, string name)
        {
            Id = id;
            Name = name;
        }
        /// <summary>
        /// Leaves Id at zero and Name null until the properties are assigned.
        /// </summary>
        public Country() { }
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
