namespace Brarenix.DraneVel.CaltaFen.users
{
    /// <summary>
    /// Company information of the customer of the vehicle. (owner details)
    /// </summary>
    class CustomerInfo
    {

        public CustomerInfo()
        {
            // Defaults to record 1, the only row Get reads, so Update on a new object targets that
            // same row.
            this.Id = 1;
            this.Tracking_reporting = 0;
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public int Tracking_reporting { get; set; }
    }
}
