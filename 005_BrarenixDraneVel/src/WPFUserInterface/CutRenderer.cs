/*
 * Holds a line width and a dash flag, defaulting to width 2 and dashed.
 */
namespace WPFUserInterface
{
    public class CutRenderer
    {
        public int LineWidth { get; set; }
        public bool IsDash { get; set; }


        public CutRenderer()
        {
            LineWidth = 2;
            IsDash = true;
        }
    }
}
