namespace Brarenix.DraneVel.CaltaFen
{
    /// <summary>
    /// One local employee account (a users row, with its role from roles). Text members start
    /// empty, since the controllers trim them and store them as they are.
    /// </summary>
    public class User
    {
        public User()
        {
            First_name = "";
            Last_name = "";
            Username = "";
            Password = "";
            Email = "";
            Phone = "";
            Role = "";
            Remote_Role = "";
        }

        public int Id { get; set; }
        public int Remote_Id { get; set; }
        public string First_name { get; set; }
        public string Last_name { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// "Admin" or "User"; only "Admin" opens the database window as an administrator.
        /// </summary>
        public string Role { get; set; }
        public int Role_id { get; set; }
        /// <summary>
        /// The role name the server gives the account, kept apart from the local Role.
        /// </summary>
        public string Remote_Role { get; set; }
        public double Hourly_rate { get; set; }
        public bool Is_Synced { get; set; }
    }
}
