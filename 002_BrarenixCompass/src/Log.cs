/*
 * Holds one log entry: Msn, serial number, type, object id, project, language, a hit count that
 * starts at zero, free-form data and a creation time.
 */
using System;


namespace Brarenix.Compass
{
    public class Log
    {
        public Log()
        {
            HitCount = 0;
        }

        public string Msn { get; set; }

        public string CD_Serial_Num { get; set; }
        public string Type { get; set; }
        public string ObjectID { get; set; }

        public string Project { get; set; }
        public string Language { get; set; }
        public int HitCount { get; set; }

        public string Data { get; set; }

        public DateTime Created { get; set; }
    }
}
