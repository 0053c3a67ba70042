/*
 * Pairs one Msn with a list of Log entries; the list starts empty, so entries can be added right
 * away.
 */
using System.Collections.Generic;

namespace Brarenix.Compass
{
    public class LogGroup
    {
        public LogGroup()
        {
            Logs = new List<Log>();
        }
        public string Msn { get; set; }

        public List<Log> Logs { get; set; }
    }

}
