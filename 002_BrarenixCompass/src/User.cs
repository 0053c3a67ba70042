/*
 * Holds one user's product, version, language, OS, Msn, screen width and height, CD serial number,
 * and printer and cutter lists, all as strings.
 */
using System;

namespace Brarenix.Compass
{
    public class User
    {
        public User()
        {
           
        }

        public string Product { get; set; }
        public string Version { get; set; }
        public string Language { get; set; }
        public string Os { get; set; }

        public string Msn { get; set; }

        public string Resolution_Width { get; set; }
        public string Resolution_Height { get; set; }
        public string CD_Serial_Number { get; set; }
        public string Printer_List { get; set; }

        public string Cutter_List { get; set; }

        


    }
}
