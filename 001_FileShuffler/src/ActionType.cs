using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace FileShuffler
{
    /// <summary>One action of a rule (table rule_actions): where files go and how.</summary>
    public class ActionType
    {
        /// <summary>Id -1 stands for "no action"; the engine tests for it.</summary>
        public ActionType()
        {
            Id = -1;
            Type = new ActionKind();
            Folder = "";
            FileExistsAction = "skip";
            Action_filename = "";
        }

        public int Id { get; set; }
        public int Rule_id { get; set; }
        public ActionKind Type { get; set; }
        /// <summary>Destination folder.</summary>
        public string Folder { get; set; }
        /// <summary>"skip", "rename" or "overwrite".</summary>
        public string FileExistsAction { get; set; }
        /// <summary>Name (without .jhdr) of a predefined header in the Actions folder.</summary>
        public string Action_filename { get; set; }

        /// <summary>The rule's actions, header actions first: the engine applies a header action
        /// to the copy and move actions that come after it.</summary>
        public static List<ActionType> GetForRule(int rule_id)
        {
            return DbManager.Query("SELECT * FROM rule_actions WHERE rule_id = @rule_id ORDER BY id", "@rule_id", rule_id).Rows.Cast<DataRow>()
                .Select(row => new ActionType
                {
                    Id = Convert.ToInt32(row["id"]),
                    Rule_id = rule_id,
                    Type = new ActionKind { Id = Convert.ToInt32(row["type_id"]) },
                    Folder = (string)row["folder"],
                    FileExistsAction = (string)row["file_exists_action"],
                    Action_filename = (string)row["action_filename"]
                })
                .OrderBy(a => a.Type.IsHeaderFile() ? 0 : 1).ToList();
        }
    }
}
