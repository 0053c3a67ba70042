/*
 * Holds a roll's id, name, remaining length and warning length, using the same four values that
 * Material's second constructor takes.
 */
namespace Brarenix.DraneVel
{
    /// <summary>
    /// ROLL ITEM DTO X
    /// </summary>
    public class RollItemX
    {
        /// <summary>
        /// Starts with id and both lengths at zero and an empty name.
        /// </summary>
        public RollItemX() {
            this.Id = 0;
            this.Name = "";
            this.LengthRemaining = 0;
            this.WarningLength = 0;
        }

        public RollItemX(int id, string name, double lengthRemaining, double warningLength)
        {
            this.Id = id;
            this.Name = name;
            this.LengthRemaining = lengthRemaining;
            this.WarningLength = warningLength;
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public double LengthRemaining { get; set; }
        public double WarningLength { get; set; }
    }
}
