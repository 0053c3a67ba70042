/*
 * Shows a centred waiting window whose picture box loads images/loading.gif. Both browser handlers
 * are empty, so they change nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brarenix.Compass
{
    /// <summary>
    /// Interaction logic for PleaseWaitWindow.xaml
    /// </summary>
    public partial class PleaseWaitWindow : Window
    {
        public PleaseWaitWindow()
        {
            InitializeComponent();
            pictureBox.ImageLocation = "images/loading.gif";

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void WebBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
         }

        private void WebBrowser_DocumentCompleted(object sender_, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
        }
    }
}
