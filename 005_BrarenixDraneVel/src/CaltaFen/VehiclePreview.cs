/*
 * Carries one row of vehicle_previews: the file name and path of a preview image, its part number
 * and square-foot text, a type code and timestamps, all set through the constructor.
 */
using System;
namespace Brarenix.DraneVel.CaltaFen
{
    public class VehiclePreview
    {
        public VehiclePreview(int id, string name, int vehicle_id, string filename, string preview_file_path, 
            string sqr_foot, string part_number, int preview_type, DateTime created, DateTime modified)
        {
            this.Id = id;
            this.Name = name;
            this.Vehicle_id = vehicle_id;
            this.Filename = filename;
            this.Preview_file_path = preview_file_path;
            this.Sqr_foot = sqr_foot;
            this.Part_number = part_number;
            this.Preview_type = preview_type;
            this.Created = created;
            this.Modified = modified;
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public int Vehicle_id { get; set; }
        public string Filename { get; set; }
        public string Preview_file_path { get; set; }
        public string Sqr_foot { get; set; }
        public string Part_number { get; set; }
        /// <summary>
        /// Type 2 is the kind that VehiclePreviewDownloadController looks up when it downloads an
        /// image.
        /// </summary>
        public int Preview_type { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
    }
}
