/*
 * Holds one film roll's stock record as settable properties, covering its brand and lot
 * identifiers, width and lengths, unit and square-foot counts, and cost figures, and starts each
 * new record unlocked.
 */
namespace Brarenix.DraneVel.CaltaFen
{
    public class FilmInventory
    {
        public int Id { get; set; }
        public int Remote_Id { get; set; }
        public bool Is_locked { get; set; }
        public string Brand { get; set; }
        public string Category { get; set; }
        public string Film_Name { get; set; }
        public string Lot_number { get; set; }
        public double Film_width { get; set; }
        public double Original_roll_length { get; set; }
        public double Remaining_length { get; set; }
        public double Inventory_units { get; set; }
        public string Box_number { get; set; }
        public string Material_number { get; set; }
        /// <summary>
        /// The square footage, roll cost and price per square foot are stored values; nothing here
        /// computes them from the width or lengths or keeps them in step.
        /// </summary>
        public double Sqr_foot_of_inventory { get; set; }
        public double Roll_cost { get; set; }
        public double Price_per_sqr_foot { get; set; }

        public FilmInventory()
        {
            this.Is_locked = false;
        }
    }
}
