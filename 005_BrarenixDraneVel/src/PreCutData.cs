/*
 * Matches the JSON the host returns for a pre-cut query, which ShowWindow deserializes to decide
 * whether to stop, skip or show the dialog.
 */
using System.Collections.Generic;

namespace Brarenix.DraneVel
{
    public class PreCutData
    {
        public PreCutData() {
            cut_requires_vin = false;
            cut_requires_work_order_num = false;
            message = "";
            timeout = "";
            token = "";
            valid_user = "";
            // Materials is not initialized here, so it stays null unless the JSON supplies it;
            // callers treat null as an empty list.
            installer_codes = new List<InstallerCode>();
        }

        /// <summary>
        /// These two flags decide whether the VIN and work order rows stay in the dialog and must
        /// be filled in.
        /// </summary>
        public bool cut_requires_vin { get; set; }
        public bool cut_requires_work_order_num { get; set; }
        public string message { get; set; }
        public string timeout { get; set; }
        public string token { get; set; }
        public string valid_user { get; set; }
        public List<InstallerCode> installer_codes { get; set; }
        public List<Material> materials { get; set; }
    }
}
