/*
 * Fills blank design names from their file names, then shows the designs with the original at
 * index 0 selected; Hide and Delete stay enabled only for custom entries. Open checks that a
 * custom file exists before setting Selected_Filename and closing. Hide and Delete write to the
 * database through VehicleController, then change the same VehicleCustomDesign objects and list
 * the caller passed in, so the caller sees those changes after the window closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Brarenix.DraneVel.Common;

namespace Brarenix.DraneVel.CaltaFen.vehicles
{
    /// <summary>
    /// Lets the user open the original design of a vehicle or one of the custom designs saved for
    /// it. The first entry is the original; only custom designs can be hidden (changes no longer
    /// tracked) or deleted (the record goes, the file stays on disk). Selected_Filename stays
    /// empty when the window is closed without a choice.
    /// </summary>
    public partial class VehicleSelectFileWindow : Window
    {
        private int vehicle_id;
        private string password;
        /// <summary>
        /// The caller's own list, not a copy; Delete_Click removes entries from it.
        /// </summary>
        private List<VehicleCustomDesign> designs;

        public string Selected_Filename { get; set; }

        public VehicleSelectFileWindow(int vehicle_id_in, List<VehicleCustomDesign> designs_in, string password_in)
        {
            vehicle_id = vehicle_id_in;
            designs = designs_in;
            password = password_in;
            Selected_Filename = "";

            InitializeComponent();

            Title = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_SELECT_FILE_WINDOW_TITLE);
            Prompt.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_OPEN_ALTERNATE_VEHICLE_DESIGN);
            OpenButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_OPEN);
            DeleteButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_DELETE);
            CancelButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.CANCEL);

            foreach (VehicleCustomDesign design in designs)
            {
                // Example: an unnamed design with Filename designs\front.dat is listed as
                // front.dat, and that name is written into the caller's object too.
                if (design.Name == null || design.Name == "")
                {
                    design.Name = Path.GetFileName(design.Filename);
                }
            }

            DesignList.ItemsSource = designs;
            DesignList.SelectedIndex = 0;
        }

        private void DesignList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VehicleCustomDesign design = DesignList.SelectedItem as VehicleCustomDesign;
            // Index 0 is the original; -1 (nothing selected) also counts as not custom, so both
            // controls are disabled.
            bool is_custom = DesignList.SelectedIndex > 0;
            HideCheck.IsEnabled = is_custom;
            DeleteButton.IsEnabled = is_custom;
            HideCheck.IsChecked = design != null && design.Hide;
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            VehicleCustomDesign design = DesignList.SelectedItem as VehicleCustomDesign;
            if (design == null) return;

            // The original may still be downloading, which the caller handles; a custom file must
            // be on disk.
            if (DesignList.SelectedIndex > 0 && !File.Exists(design.Filename))
            {
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_MISSING_USER_DESIGN_FILE));
                return;
            }

            Selected_Filename = design.Filename;
            Close();
        }

        private void Hide_Click(object sender, RoutedEventArgs e)
        {
            VehicleCustomDesign design = DesignList.SelectedItem as VehicleCustomDesign;
            if (design == null || DesignList.SelectedIndex == 0) return;

            VehicleController vController = new VehicleController();
            // By the time Click fires, the check box has already toggled, so IsChecked is the
            // state being requested; design.Hide changes only if the database update succeeds,
            // otherwise the box is set back to match it.
            if (vController.UpdateTrackingStatusUserTemplate(vehicle_id, design.Filename, HideCheck.IsChecked == true, password))
            {
                design.Hide = HideCheck.IsChecked == true;
            }
            else
            {
                HideCheck.IsChecked = design.Hide;
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            VehicleCustomDesign design = DesignList.SelectedItem as VehicleCustomDesign;
            if (design == null || DesignList.SelectedIndex == 0) return;

            VehicleController vController = new VehicleController();
            vController.DeleteCustomDesign(design.Filename, password);

            // After the controller call, the entry is taken out of the shared list and the list
            // control is refreshed, since a plain List raises no change notice; the selection then
            // returns to the original.
            designs.Remove(design);
            DesignList.Items.Refresh();
            DesignList.SelectedIndex = 0;
        }
    }
}
