/*
 * Shows a modal web page and returns a command picked in it. ShowInfoScreen checks the stored show
 * setting and opens the window on the URL from the event's input data. After the dialog closes, it
 * hands back Results and saves the checkbox state. The navigation handler fills Results.
 */
using Brarenix.DraneVel.Common;
using ClrInterface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Brarenix.DraneVel.UI
{
    /// <summary>
    /// Interaction logic for InfoScreen.xaml
    /// </summary>
    public partial class InfoScreen : System.Windows.Window
    {
        private Uri StartingURL { get; set; }
        private string CurrentLocale { get; set; }

        private List<string> MRUList { get; set; }
        private List<string> Results { get; set; }
        private bool DoNotShowAgain { get; set; }

        /// <summary>
        /// Returns true even when the screen is not shown, and then writes no output data and no
        /// setting.
        /// </summary>
        public static bool ShowInfoScreen(ClrActionEvent actionEvent, IBrarenixPersistentStore store)
        {
            //First check if we are going to show the screen
            bool bShow = true;
            string showSetting;
            // A missing or unparsable setting leaves the screen shown.
            if (store.Read("InfoDialog", "Show", out showSetting))
            {
                if (!bool.TryParse(showSetting, out bShow))
                {
                    bShow = true;
                }
            }
            var data = actionEvent.GetInData();
            // Needs at least two input items: the first goes to SetParent and the second is the
            // start URL.
            if (data.Count > 1 && bShow == true)
            {
                var screen = new InfoScreen();
                BrarenixInteropHelper.SetParent(data[0], screen, null);
                // Must be set before ShowDialog, because Window_Loaded navigates to it while the
                // dialog opens.
                screen.StartingURL = new Uri(data[1]);
                screen.ShowDialog();

                System.Collections.Specialized.StringCollection retVal = new System.Collections.Specialized.StringCollection();
                foreach (string result in screen.Results)
                {
                    retVal.Add(result);
                }
                actionEvent.SetOutData(retVal);

                // Stores the inverse of the checkbox, so a ticked box saves False.
                store.Write("InfoDialog", "Show", (!screen.DoNotShowAgain).ToString());
            }
            return true;
        }

        public InfoScreen()
        {
            DoNotShowAgain = false;
            Results = new List<string>();
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.WebBrowser wb = this.WebBrowser.Child as System.Windows.Forms.WebBrowser;
            if (wb != null)
            {
                wb.IsWebBrowserContextMenuEnabled = false;
                wb.AllowWebBrowserDrop = false;
                wb.Navigate(StartingURL);
            }
        }

        private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (e.Url.Scheme == Uri.UriSchemeHttps ||
                 e.Url.Scheme == Uri.UriSchemeHttp)
            {
                return;
            }

            if (String.Compare(e.Url.Scheme, "brarenix", true) == 0)
            {
                e.Cancel = true;
                Results.Add("command");
                Results.Add(e.Url.Host);
                this.Close();
                return;
            }

            // Any other scheme is blocked, and the welcome panel replaces the browser.
            e.Cancel = true;

            this.Welcome.Visibility = Visibility.Visible;
            this.WebBrowser.Visibility = Visibility.Hidden;
            return;
        }

        private void ShowAgainCheck_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked leaves the previous choice in place.
            if (this.ShowAgainCheck.IsChecked.HasValue)
            {
                DoNotShowAgain = this.ShowAgainCheck.IsChecked.Value;
            }
        }
    }
}
