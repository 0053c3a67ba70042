using System;
using System.Collections.Generic;
using System.Linq;

namespace PSQueueNet.CxFColors
{
    /// <summary>
    /// Asks the user which colour space to import; m_nCxF_CS stays -1 when the dialog is cancelled
    /// or closed.
    /// </summary>
    public class CxFCSPicker
    {
        public int m_nCxF_CS { get; private set; } = -1;

        /// <summary>
        /// args holds optional texts in this order: title, message shown when colours exist, and
        /// message shown when there are none.
        /// </summary>
        public CxFCSPicker(CxFFile cxf_File, ref List<string> args)
        {
            // need to deteremine the color space(s) availble
            string title = args.Count() > 0 ? args[0] : "";
            string colorSpaceNotAvailMessage = args.Count() > 1 ? args[1] : "";
            string noColorSpacesMessage = args.Count() > 2 ? args[2] : "";

            CxFCSPickerDlg cxfCSPickerDlg = new CxFCSPickerDlg(title);
            if (cxf_File.m_CxFColors.Count() > 0)
            {// get colour spaces from file
                // Availability is judged from the first colour only, so later colours may lack the
                // chosen space.
                CxFColorObject thisColor = cxf_File.m_CxFColors.First();
                cxfCSPickerDlg.text_message.Text = colorSpaceNotAvailMessage;
                cxfCSPickerDlg.LAB_rd.IsEnabled = thisColor.ColorValuesLAB.Count == 3;
                cxfCSPickerDlg.LAB_FOGRA_rd.IsEnabled = thisColor.ColorValuesFogra.Count == 3;
                cxfCSPickerDlg.CMYK_rd.IsEnabled = thisColor.ColorValuesCMYK.Count == 4;
                cxfCSPickerDlg.RGB_rd.IsEnabled = thisColor.ColorValuesRGB.Count == 3;
                // LAB is checked in the XAML. When it is disabled, the first available space is
                // checked and clicked instead, so OK without another choice returns that space.
                System.Windows.Controls.RadioButton firstAvailable = cxfCSPickerDlg.ColorSpacesGrp.Children.OfType<System.Windows.Controls.RadioButton>().FirstOrDefault(rb => rb.IsEnabled);
                if (!cxfCSPickerDlg.LAB_rd.IsEnabled && firstAvailable != null)
                {
                    firstAvailable.IsChecked = true;
                    firstAvailable.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }
            }
            else
            {// NO COLOURS IN FILE, SOMETHING WRONG WITH FILE
                cxfCSPickerDlg.text_message.Text = noColorSpacesMessage;
                cxfCSPickerDlg.LAB_rd.IsChecked = false;

                // Assumes every child of the group is a RadioButton; any other element would make
                // cs_rb null and throw.
                foreach (System.Windows.UIElement child in cxfCSPickerDlg.ColorSpacesGrp.Children)
                {
                    System.Windows.Controls.RadioButton cs_rb = child as System.Windows.Controls.RadioButton;
                    cs_rb.IsEnabled = false;
                    cs_rb.Visibility = System.Windows.Visibility.Hidden;
                }
            }

            // Display the dialog box and read the response
            bool? Result = cxfCSPickerDlg.ShowDialog();
            if (Result.HasValue)
            {
                if (Result == true)
                {
                    // Set which color space to use.
                    m_nCxF_CS = cxfCSPickerDlg.m_nCxFColorSpace;
                }
            }
        }
    }
}
