using System.Windows;
using System.Windows.Controls;

namespace PSQueueNet.CxFColors
{
    /// <summary>
    /// Interaction logic for CxFCSPickerDlg.xaml
    /// </summary>
    public partial class CxFCSPickerDlg : Window
    {
        // the value selects the color space for a given file
        public int m_nCxFColorSpace { get; private set; }

        /// <summary>
        /// Defaults to 0 to match LAB_rd being checked initially in the XAML.
        /// </summary>
        public CxFCSPickerDlg(string DialogTitle)
        {
            InitializeComponent();
            this.m_nCxFColorSpace = 0;
            this.Title = DialogTitle;
        }

        /// <summary>
        /// Wired to Click rather than Checked, so the value changes only on user clicks, not on
        /// programmatic checks.
        /// </summary>
        private void ColorSpacesSelect_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == null)
                return;

            // Which CxFColorSpace is selected?
            // order logically from most commonly used to least commonly used
            RadioButton rd = sender as RadioButton;

            // These values must match GetColorValuesString's indexes; CMYK+N (4) has no button and
            // cannot be chosen here.
            if (rd == this.LAB_rd)
            {// CIE_L*a*b (LAB)
                m_nCxFColorSpace = 0;
            }
            else if (rd == this.LAB_FOGRA_rd)
            {// CIE_L*a*b (lab) Fogra
                m_nCxFColorSpace = 1;
            }
            else if (rd == this.CMYK_rd)
            {// CMYK
                m_nCxFColorSpace = 2;
            }
            else if (rd == this.RGB_rd)
            {// RGB
                m_nCxFColorSpace = 3;
            }
        }

        /// <summary>
        /// Process OK click
        /// </summary>
        private void on_OK_Click(object sender, RoutedEventArgs e)
        {
            // Set the Dialog result to true to indicate the user clicked OK
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Process Cancel click
        /// </summary>
        private void on_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Set the Dialog result to false to indicate the user clicked Cancel
            this.DialogResult = false;
            this.Close();
        }
    }
}
