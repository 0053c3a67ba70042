/*
 * Turns a color string into a brush for display and a tooltip listing the color's red, green and
 * blue values.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Brarenix.DraneVel.UI
{
    public class ColorModel
    {
        public ColorModel(string hexValue)
        {
            String colorString = "RGB";
            // A string with an underscore is labeled SC and loses its last underscore before
            // parsing, so "#FF_00FF00" parses as "#FF00FF00" and shows "SC: 0 255 0".
            int pos = hexValue.LastIndexOf("_");

            if (pos != -1)
            {
                colorString = "SC";
                hexValue = hexValue.Remove(pos, 1).Insert(pos, "");
            }


            var convertFromString = (Color)System.Windows.Media.ColorConverter.ConvertFromString(hexValue);
            FillColor = new SolidColorBrush(convertFromString);

            ctrlToolTip = String.Format("{0}: {1} {2} {3}", colorString,
                convertFromString.R.ToString(),
                convertFromString.G.ToString(),
                convertFromString.B.ToString());
        }

        public Brush FillColor { get; }

        public string ctrlToolTip { get; set; }

        public uint ColorHexaValue { get; set; }
    }
}
