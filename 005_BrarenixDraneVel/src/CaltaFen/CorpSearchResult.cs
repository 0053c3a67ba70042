/*
 * Groups a list of libraries and a list of pattern statuses, with nothing in this class linking
 * the two lists.
 */
using System.Collections.Generic;

namespace Brarenix.DraneVel.CaltaFen
{
    public class CorpSearchResult
    {
        public CorpSearchResult()
        {
            // Both lists start empty, not null, so callers can add or iterate at once.
            Libraries = new List<VehicleLibrary>();
            PatternStatuses = new List<VehiclePatternStatus>();
        }

        public List<VehicleLibrary> Libraries
        {
            get;
            set;
        }

        public List<VehiclePatternStatus> PatternStatuses
        {
            get;
            set;
        }
    }
}
