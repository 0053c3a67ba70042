/*
 * Holds a name, a numeric area and five string fields as plain settable properties, with no checks
 * or behaviour of its own.
 */
using System;

namespace Brarenix.DraneVel.CaltaFen
{
    public class CacheLogPart
    {
        public CacheLogPart()
        {
            // Only the area gets a start value here; Name and the five Set_n strings stay null
            // until a caller assigns them.
            Square_ft = 0.0;
        }

        public String Name
        {
            get;
            set;
        }

        public double Square_ft
        {
            get;
            set;
        }

        public string Set_n1
        {
            get;
            set;
        }

        public string Set_n2
        {
            get;
            set;
        }

        public string Set_n3
        {
            get;
            set;
        }

        public string Set_n4
        {
            get;
            set;
        }

        public string Set_n5
        {
            get;
            set;
        }
    }
}
