/*
 * A short activation form that collects only the dongle and serial numbers and adds the Msn from
 * the owning RegistrationForm. The resulting Registrant goes to DefaultForm.Register if IsValid
 * accepts it; otherwise the user sees a localized message box.
 */
using Brarenix.DraneVel.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Diagnostics;
using Brarenix.DraneVel.Registration.Models;

namespace Brarenix.DraneVel.Registration.Forms
{
    /// <summary>
    /// Interaction logic for ShortForm.xaml
    /// </summary>
    public partial class ShortForm : UserControl
    {
        private RegistrationForm parent;
        private RegistrationManager manager = new RegistrationManager();
        public ShortForm(RegistrationForm parent_, string endpoint)
        {
            InitializeComponent();
            // The logo uses a pack URI into the BrarenixDraneVel assembly's Images folder, so the
            // image must be built into that assembly as a resource.
            Logo.Source = new BitmapImage(new Uri("pack://application:,,,/BrarenixDraneVel;component/Images/nordanix.png", UriKind.Absolute));
            CancelButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_CANCEL);
            SubmitButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_ACTIVATE);
            
            parent = parent_;
            // Replaces the field-initialized manager with one bound to the given endpoint, and
            // Submit_Click uses this one.
            manager = new RegistrationManager(endpoint);
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            Registrant new_registrant = new Registrant();
            new_registrant.Msn = parent.registrationType.Msn;
            new_registrant.DongleNumber = DongleNumber.Text.Trim();
            new_registrant.SerialNumber = SerialNumber.Text.Trim();
            // Only the three fields above are set, so every other Registrant property keeps its
            // default.
            if (IsValid(new_registrant))
            {
                DefaultForm.Register(manager, new_registrant);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_INVALID_ENTRIES));
            }
        }

        public bool IsValid(Registrant registrant)
        {
            return true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // This form closes its parent through CloseWindow, whereas the full form calls Close.
            parent.CloseWindow();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Passes the link's absolute URI to Process.Start. Setting Handled stops the event
            // from being routed to further handlers.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

    }
}
