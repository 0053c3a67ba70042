/*
 * Holds one file download record: remote and local ids, file name, local and remote paths, type,
 * checksum, an error text and the vehicle it belongs to.
 */
using System;

namespace Brarenix.DraneVel.CaltaFen
{
    public class VehicleDownload
    {
        public VehicleDownload()
        {

        }

        /// <summary>
        /// Fills every property except Local_id and Error, which stay 0 and null.
        /// </summary>
        public VehicleDownload(int remote_id, string filename, string local_path, string remote_path, string type, string check_sum, string vehicle)
        {
            Filename = filename;
            Local_path = local_path;
            Remote_path = remote_path;
            Type = type;
            Check_sum = check_sum;
            Remote_id = remote_id;
            Vehicle = vehicle;
        }

        public int Remote_id { get; set; }
        public int Local_id { get; set; }
        public string Filename { get; set; }
        public string Local_path { get; set; }
        public string Remote_path { get; set; }
        public string Type { get; set; }
        public string Check_sum { get; set; }
        public string Error { get; set; }
        public string Vehicle { get; set; }
    }
}
