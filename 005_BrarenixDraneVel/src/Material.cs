/*
 * Holds one material roll offered in the pre-cut dialog, with the remaining length and warning
 * threshold that decide whether a cut of a given length is refused, warned about or allowed.
 */
namespace Brarenix.DraneVel
{
    public class Material
    {
        public Material()
        {
            id = 0;
            name = "";
            length = 0;
            width = 0;
            remaining_length = 0;
            warning_length = 0;
        }

        /// <summary>
        /// Leaves length and width at their default of 0, since only the four given values are set.
        /// </summary>
        public Material(int id_, string name_, double lengthRemaining, double warningLength)
        {
            id = id_;
            name = name_;
            remaining_length = lengthRemaining;
            warning_length = warningLength;
        }

        public int id { get; set; }
        public string name { get; set; }
        public double length { get; set; }
        public double width { get; set; }
        /// <summary>
        /// Cut_Click refuses the cut when this is below the cut length, and warns when it is at or
        /// below warning_length.
        /// </summary>
        public double remaining_length { get; set; }
        public double warning_length { get; set; }
    }
}
