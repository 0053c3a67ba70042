namespace Brarenix.DraneVel.OEM
{
    /// <summary>
    /// One "Producing" row of a kit: the part made, how many and its unit.
    /// </summary>
    public class KitCutProduct
    {
        private readonly string part_number;
        private readonly string quantity;
        private readonly string measurement_type;

        public KitCutProduct(string partNumber, string quantity, string measurementType)
        {
            this.part_number = partNumber ?? "";
            this.quantity = quantity ?? "";
            this.measurement_type = measurementType ?? "";
        }

        /// <summary>
        /// "valid", the first missing field as "empty-part_number", "empty-quantity" or
        /// "empty-measurement_type", or "empty" for a row the operator left untouched (no part
        /// number, and quantity and unit at their defaults or blank), which the post skips.
        /// </summary>
        public string is_valid()
        {
            if (this.part_number.Trim() == ""
                && (this.quantity.Trim() == "" || this.quantity == KitCutParams.Default_prod_quantity())
                && (this.measurement_type.Trim() == "" || this.measurement_type == KitCutParams.Default_unit_of_measurement_product()))
            {
                return "empty";
            }
            if (this.part_number.Trim() == "")
            {
                return "empty-part_number";
            }
            if (this.quantity.Trim() == "")
            {
                return "empty-quantity";
            }
            if (this.measurement_type.Trim() == "")
            {
                return "empty-measurement_type";
            }
            return "valid";
        }
    }
}
