namespace Brarenix.DraneVel.CaltaFen.users
{
    /// <summary>
    /// One row of the roles table, synced from the server by remote_id.
    /// </summary>
    class Role
    {
        public Role()
        {
            Is_deleted = 0;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int Remote_Id { get; set; }
        public int Is_deleted { get; set; }
    }
}
