/*
 * Holds the registration form's fields as plain settable properties, all null until set except
 * Optin, which starts false; IsValidEmail is the only logic and checks only Email.
 */
using System;
using System.Net.Mail;

namespace Brarenix.DraneVel.Registration.Models
{
    /// <summary>
    /// The data a registration form collects and RegistrationManager.Register posts.
    /// </summary>
    public class Registrant
    {
        public string Msn { get; set; }
        public string DongleNumber { get; set; }
        public string SerialNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string Address { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string StateProv { get; set; }
        public string ZipPostal { get; set; }
        public string Phone { get; set; }
        public string PhoneExt { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string EmailConfirmed { get; set; }
        public bool Optin { get; set; }

        /// <summary>
        /// True when Email is one plain address such as name@example.com.
        /// </summary>
        public bool IsValidEmail()
        {
            try
            {
                // A null, empty or badly formed Email makes the constructor throw, and the catch
                // turns that into false.
                MailAddress address = new MailAddress(Email);
                return address.Address == Email;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
