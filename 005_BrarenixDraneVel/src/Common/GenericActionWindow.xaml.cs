using System;
using System.Threading.Tasks;
using System.Windows;

namespace Brarenix.DraneVel.Common
{
    /// <summary>
    /// Shows a message and a progress bar while an action runs on a worker thread; shows the error
    /// message when the action fails.
    /// </summary>
    public partial class GenericActionWindow : Window
    {
        private readonly Func<bool> action;
        private readonly bool closeOnSuccess;
        private readonly string errorMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericActionWindow" /> class.
        /// </summary>
        /// <param name="action">The action to run; returns true if successful.</param>
        /// <param name="closeOnSuccess">Close the window as soon as the action succeeds.</param>
        /// <param name="title">The window title.</param>
        /// <param name="message">The message shown while the action runs.</param>
        /// <param name="errorMessage">The message shown when the action fails.</param>
        public GenericActionWindow(Func<bool> action, bool closeOnSuccess, string title, string message, string errorMessage)
        {
            InitializeComponent();
            this.action = action;
            this.closeOnSuccess = closeOnSuccess;
            this.errorMessage = errorMessage;
            Title = title;
            Message.Text = message;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            bool success = false;
            try
            {
                success = await Task.Run(action);
            }
            catch (Exception)
            {
            }

            Progress.Visibility = Visibility.Collapsed;
            if (success && closeOnSuccess)
            {
                Close();
                return;
            }
            if (!success)
                Message.Text = errorMessage;
            CloseButton.Visibility = Visibility.Visible;
        }
    }
}
