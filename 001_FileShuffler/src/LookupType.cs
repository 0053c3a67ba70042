using System;

namespace FileShuffler
{
    /// <summary>The type of a rule, a condition, a comparison or a date: an id from the tables (see DbManager).</summary>
    public class LookupType
    {
        public int Id { get; set; }
    }

    /// <summary>The type of a rule action: one of ACTION_TYPES, or one of HEADER_FILETYPE.</summary>
    public class ActionKind : LookupType
    {
        public bool IsHeaderFile()
        {
            return Enum.IsDefined(typeof(HEADER_FILETYPE), Id);
        }
    }

    public enum ACTION_TYPES
    {
        MOVE = 1,
        COPY = 2
    }

    /// <summary>Action types that write a .jhdr header next to each copied file.</summary>
    public enum HEADER_FILETYPE
    {
        PREDEFINED = 3,
        NORDEVIK = 4,
        AUTO_MATCHING = 5,
        BRARENIX = 6
    }
}
