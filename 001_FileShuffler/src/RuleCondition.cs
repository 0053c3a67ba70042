using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace FileShuffler
{
    /// <summary>One condition of a rule (table rule_conditions); the ids are listed in DbManager.</summary>
    public class RuleCondition
    {
        public int Id { get; set; }
        public int Rule_id { get; set; }
        /// <summary>What is tested: name, extension, date, barcode, PDF split or header template.</summary>
        public LookupType Type { get; set; }
        /// <summary>How a text is compared: contains, equal, starts with, ends with.</summary>
        public LookupType ConditionType { get; set; }
        public string Text { get; set; }
        public LookupType DateType { get; set; }
        public string DateValue { get; set; }
        public bool OlderThan { get; set; }

        public static List<RuleCondition> GetForRule(int rule_id)
        {
            return DbManager.Query("SELECT * FROM rule_conditions WHERE rule_id = @rule_id ORDER BY id", "@rule_id", rule_id).Rows.Cast<DataRow>()
                .Select(row => new RuleCondition
                {
                    Id = Convert.ToInt32(row["id"]),
                    Rule_id = rule_id,
                    Type = new LookupType { Id = Convert.ToInt32(row["type_id"]) },
                    ConditionType = new LookupType { Id = Convert.ToInt32(row["comparison_type_id"]) },
                    Text = (string)row["text"],
                    DateType = new LookupType { Id = Convert.ToInt32(row["date_type_id"]) },
                    DateValue = (string)row["date_value"],
                    OlderThan = Convert.ToInt32(row["older_than"]) != 0
                }).ToList();
        }
    }
}
