/*
 * Shows a web page in a hosted WinForms browser and writes the user's answer to result_file.
 * Navigating to an address containing yes.txt or no.txt writes "yes" or "no" and closes the
 * window. Http and https addresses are opened outside the window through Process.Start, and their
 * navigation is cancelled. A popup whose status text is a non-web address is downloaded into the
 * same file. In .htm and .html pages, each link gets a click handler that opens its href outside
 * the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Brarenix.Compass {
    /// <summary>
    /// Interaction logic for QuestionWindow.xaml
    /// </summary>
    public partial class QuestionWindow : Window {
        /// <summary>
        /// Path written when the user answers; empty until the constructor sets it.
        /// </summary>
        private string result_file = "";

        public QuestionWindow(string url, string r_filename) {
            InitializeComponent();
            result_file = r_filename;

            // The cast requires the host's Child to be a WinForms WebBrowser; anything else throws
            // here.
            System.Windows.Forms.WebBrowser wb = (System.Windows.Forms.WebBrowser)pvo_website.Child;

            wb.Navigate(url);
            wb.IsWebBrowserContextMenuEnabled = false;
            wb.AllowWebBrowserDrop = false;

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// A popup whose status text is an address other than http or https is downloaded straight
        /// into the result file and cancelled instead of opening a window.
        /// </summary>
        private void WebBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e) {
            System.Windows.Forms.WebBrowser wb = (System.Windows.Forms.WebBrowser)sender;
            Uri target;
            if (wb.StatusText.ToString().ToLower().IndexOf("http:") == -1 && wb.StatusText.ToString().ToLower().IndexOf("https:") == -1
                && Uri.TryCreate(wb.StatusText.ToString(), UriKind.Absolute, out target)) {
                System.Net.WebClient client = new System.Net.WebClient();
                // This download is synchronous, so the window waits for it before cancelling the
                // popup and closing.
                client.DownloadFile(target, result_file);
                e.Cancel = true;
                client.Dispose();
                this.Close();
            }
             }

        private void WebBrowser_DocumentCompleted(object sender_, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e) {
            string s = ((System.Windows.Forms.WebBrowser)sender_).Url.ToString();
            try {
                string[] splitted = s.ToLower().Split(new char[] { '.' });

                // The answer pages and the logging page are skipped, so their links keep their
                // normal navigation.
                if (s.IndexOf("allow_logging.htm") == -1 && s.IndexOf("yes.txt") == -1 && s.IndexOf("no.txt") == -1) {
                    if (splitted[splitted.Length - 1] == "htm" || splitted[splitted.Length - 1] == "html") {
                        // An error here, such as a page with no document, is swallowed by the
                        // catch below, and the page stays usable.
                        foreach (object lnk in MainWebBrwoser.Document.Links) {
                            ((System.Windows.Forms.HtmlElement)lnk).AttachEventHandler("onclick", LinkClicked);
                        }
                    }
                 }
            }
            catch (Exception) {
            }
        }

        void LinkClicked(object sender, EventArgs e) {
            System.Windows.Forms.HtmlElement targetElement = MainWebBrwoser.Document.ActiveElement;
            try {
                string outText = targetElement.OuterHtml;
                int hrefIndex = outText.IndexOf("href=");
                if (hrefIndex > -1 && outText.Length > hrefIndex + 6) {
                    string target = outText.Substring(hrefIndex + 6);
                    int closingQuoteIndex = target.IndexOf("\"");
                    target = target.Substring(0, closingQuoteIndex);
        
                    Uri webTarget = AsWebAddress(target);
                    if (webTarget != null) {
                        System.Diagnostics.Process.Start(webTarget.AbsoluteUri);
                    }
                 }
            }
            catch (Exception) {
            }
        }


        /// <summary>
        /// Returns the Uri only for an absolute http or https address, otherwise null. For example,
        /// "mailto:a@b" and a relative path both give null.
        /// </summary>
        private static Uri AsWebAddress(string target) {
            Uri uri;
            if (Uri.TryCreate(target, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)) {
                return uri;
            }
            return null;
        }

        private void MainWebBrwoser_Navigating(object sender_, System.Windows.Forms.WebBrowserNavigatingEventArgs e) {
            string s = e.Url.ToString().ToLower();
            // This runs before the yes/no checks, so any address containing http: or https: is
            // cancelled here. The answer checks below only see non-web addresses.
            if (s.IndexOf("http:") > -1 || s.IndexOf("https:") > -1) {
                if (AsWebAddress(s) != null) {
                    System.Diagnostics.Process.Start(e.Url.AbsoluteUri);
                }
                e.Cancel = true;
                return;
            }
              if (s.IndexOf("yes.txt") > -1 || s.IndexOf("yes.txt") > -1) {
                // Overwrites any earlier content, then cancels the navigation so the answer page
                // is never shown.
                System.IO.File.WriteAllText(result_file, "yes");
                e.Cancel = true;
                this.Close();
                return;
            }

            if (s.IndexOf("no.txt") > -1 || s.IndexOf("no.txt") > -1) {
                System.IO.File.WriteAllText(result_file, "no");
                e.Cancel = true;
                this.Close();
                return;
            }
        }
    }
}
