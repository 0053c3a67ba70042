namespace Brarenix.DraneVel.OEM
{
    /// <summary>
    /// One "Consuming" row of a kit: the roll used, the area cut from it and its unit.
    /// </summary>
    public class KitCutMaterial
    {
        private readonly string roll_number;
        private readonly string size;
        private readonly string measurement_type;

        public KitCutMaterial(string rollNumber, string size, string measurementType)
        {
            this.roll_number = rollNumber ?? "";
            this.size = size ?? "";
            this.measurement_type = measurementType ?? "";
        }

        /// <summary>
        /// "valid", the first missing field as "empty-roll_number", "empty-size" or
        /// "empty-measurement_type", or "empty" for a row the operator left untouched (no roll
        /// number, no size and the default unit or none), which the post skips.
        /// </summary>
        public string is_valid()
        {
            if (this.roll_number.Trim() == "" && this.size.Trim() == ""
                && (this.measurement_type.Trim() == "" || this.measurement_type == KitCutParams.Default_unit_of_measurement_material()))
            {
                return "empty";
            }
            if (this.roll_number.Trim() == "")
            {
                return "empty-roll_number";
            }
            if (this.size.Trim() == "")
            {
                return "empty-size";
            }
            if (this.measurement_type.Trim() == "")
            {
                return "empty-measurement_type";
            }
            return "valid";
        }
    }
}
