namespace Brarenix.DraneVel.CaltaFen.users
{
    /// <summary>
    /// One row of the brands table, the top of the film catalogue.
    /// </summary>
    class Brand
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The key that matches this row against the server's records; Id is the local key.
        /// </summary>
        public int Remote_Id { get; set; }
    }
}
