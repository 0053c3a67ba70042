using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace FileShuffler
{
    /// <summary>A rule (table rules) with its source folders, conditions and actions.</summary>
    public class Rule
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>1 pull all files, 2 files matching all conditions, 3 files matching any.</summary>
        public LookupType Type { get; set; }
        /// <summary>"automated" (its folders are polled) or "manual" (run by a barcode scan).</summary>
        public string Mode { get; set; }
        public bool Active { get; set; }
        /// <summary>UTC.</summary>
        public DateTime LastProcessedDate { get; set; }
        public List<Folder> Folders { get; set; }
        public List<RuleCondition> Conditions { get; set; }
        public List<ActionType> Actions { get; set; }

        /// <summary>
        /// "manual" or "automated": the active rules of that mode; "single": the rule rule_id;
        /// anything else: every rule.
        /// </summary>
        public static List<Rule> GetAllForProcessing(string mode, int rule_id = 0)
        {
            string where = mode == "single" ? "id = @id" : mode == "manual" || mode == "automated" ? "active = 1 AND mode = @mode" : "1 = 1";
            return DbManager.Query("SELECT * FROM rules WHERE " + where + " ORDER BY id", "@id", rule_id, "@mode", mode).Rows.Cast<DataRow>()
                .Select(row =>
                {
                    int id = Convert.ToInt32(row["id"]);
                    return new Rule
                    {
                        Id = id,
                        Name = (string)row["name"],
                        Type = new LookupType { Id = Convert.ToInt32(row["type_id"]) },
                        Mode = (string)row["mode"],
                        Active = Convert.ToInt32(row["active"]) != 0,
                        LastProcessedDate = DbManager.FromDbDate(row["last_processed_date"], DateTimeKind.Utc),
                        Folders = Folder.GetForRule(id),
                        Conditions = RuleCondition.GetForRule(id),
                        Actions = ActionType.GetForRule(id)
                    };
                }).ToList();
        }

        public static void Deactivate(int rule_id)
        {
            DbManager.Execute("UPDATE rules SET active = 0 WHERE id = @id", "@id", rule_id);
        }

        public static void Processed(int rule_id)
        {
            DbManager.Execute("UPDATE rules SET last_processed_date = @date WHERE id = @id", "@date", DbManager.ToDbDate(DateTime.UtcNow), "@id", rule_id);
        }
    }
}
