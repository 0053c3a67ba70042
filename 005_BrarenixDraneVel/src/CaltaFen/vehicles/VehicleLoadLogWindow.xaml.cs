/*
 * Fills the run list once, when the window is built, from the summary the controller reads with
 * password. Picking a run asks the controller for the lines that share that run's Load_count and
 * shows them in the detail list.
 */
using System.Windows;
using System.Windows.Controls;
using Brarenix.DraneVel.Common;

namespace Brarenix.DraneVel.CaltaFen.vehicles
{
    /// <summary>
    /// The vehicle import runs, newest first, and the per-vehicle lines of the run picked.
    /// </summary>
    public partial class VehicleLoadLogWindow : Window
    {
        private string password;

        public VehicleLoadLogWindow(string password_in)
        {
            password = password_in;

            InitializeComponent();

            Title = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_V_LOAD_LOG_WINDOW_TITLE);
            SummaryDateColumn.Header = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_DATE);
            SummaryMessageColumn.Header = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_MESSAGE);
            DetailVehicleColumn.Header = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_VEHICLE);
            DetailValidColumn.Header = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_IS_VALID);
            DetailMessageColumn.Header = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_MESSAGE);

            VehicleLoadLogController controller = new VehicleLoadLogController();
            SummaryList.ItemsSource = controller.GetSummary(password);
        }

        private void SummaryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VehicleLoadLog run = SummaryList.SelectedItem as VehicleLoadLog;
            // A cleared selection returns early, so the detail list keeps the lines of the run
            // picked before.
            if (run == null) return;

            VehicleLoadLogController controller = new VehicleLoadLogController();
            // The picked run's Load_count selects its lines; each selection reads them again
            // rather than reusing earlier results.
            DetailList.ItemsSource = controller.GetByLoadCount(run.Load_count, password);
        }
    }
}
