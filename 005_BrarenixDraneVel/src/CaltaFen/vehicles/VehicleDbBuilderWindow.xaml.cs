/*
 * Fetches the libraries the server offers for msn at url when the window loads and keeps them in
 * searchResult. Build_Click copies the selected libraries, with the fetched PatternStatuses, into
 * a new result and hands it to the import, which runs inside DownloadProgressBar.Execute. The
 * window closes only after a finished import; a cancel or a failed import leaves it open for
 * another try.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Brarenix.DraneVel.Common;

namespace Brarenix.DraneVel.CaltaFen.vehicles
{
    /// <summary>
    /// Corporate vehicle database builder: lists the libraries the server offers this machine and
    /// imports the chosen ones, with their designs, into the local database under a progress bar.
    /// </summary>
    public partial class VehicleDbBuilderWindow : Window
    {
        private string msn;
        private string url;
        /// <summary>
        /// Starts empty, so Build_Click still has a result to read when the server request in
        /// Window_Loaded fails and never replaces it.
        /// </summary>
        private CorpSearchResult searchResult = new CorpSearchResult();

        public VehicleDbBuilderWindow(string msn_in, string url_in)
        {
            msn = msn_in;
            url = url_in;

            InitializeComponent();

            Title = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_VEH_DATABASE_SETUP_WINDOW);
            Description.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_VEH_DB_CREATOR_DESC);
            BuildButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_BUILD);
            CancelButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.CANCEL);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                VehicleLibraryController lController = new VehicleLibraryController();
                searchResult = lController.GetAllFromServer(msn, url);
                LibraryList.ItemsSource = searchResult.Libraries;
            }
            catch (Exception ex)
            {
                // On failure the list gets no items, so Build_Click can only report that no
                // library is chosen.
                Console.WriteLine(ex.Message);
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_UNABLE_TO_VALIDATE_PIN_CORP));
            }
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            if (LibraryList.SelectedItems.Count == 0)
            {
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_NEED_LIBRARY));
                return;
            }

            // A fresh result, so the import sees only the chosen libraries, while the pattern
            // statuses stay those the server sent with the whole list.
            CorpSearchResult chosen = new CorpSearchResult();
            chosen.PatternStatuses = searchResult.PatternStatuses;
            foreach (VehicleLibrary library in LibraryList.SelectedItems)
            {
                chosen.Libraries.Add(library);
            }

            // The corporate pin is the one the library list was requested with.
            DownloadDialogResult result = DownloadProgressBar.Execute(this,
                LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_PLEASE_WAIT_DOWNLOADING),
                (bw, we) => (object)new VehicleController().import_new_vehicle_db(chosen, msn, "CORP", url, 0, bw, we));

            // A null result or a cancel returns without a message and keeps the window open.
            if (result == null || result.Cancelled) return;

            if (result.OperationFailed)
            {
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_IMPORT_VEHICLE_ERROR) + "\n" + result.Error.Message);
                return;
            }

            // A finished import returns its per-vehicle error lines; the window reports only how
            // many there are and still closes.
            List<VehicleLoadLog> error_logs = (List<VehicleLoadLog>)result.Result;
            if (error_logs.Count > 0)
            {
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.CALTAFEN_IMPORT_VEHICLE_ERROR) + " (" + error_logs.Count + ")");
            }

            Close();
        }
    }
}
