/*
 * Holds rule and transaction id lists, both created empty so callers can add immediately.
 */
using System.Collections.Generic;

namespace FileShuffler
{
    public class ProcessResult
    {
        public ProcessResult()
        {
            Rule_Ids = new List<int>();
            Transaction_Ids = new List<int>();
        }
        public List<int> Rule_Ids { get; set; }
        public List<int> Transaction_Ids { get; set; }
    }
}
