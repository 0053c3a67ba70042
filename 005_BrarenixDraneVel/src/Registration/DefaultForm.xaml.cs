/*
 * A WPF user control that collects a product registrant's details, checks them and submits them
 * for registration. The constructor loads the country list from the parent RegistrationForm,
 * copies the dongle and serial numbers, sets localized labels and applies the default styles.
 * Changing the country fills the StateProv list and the provinces field, and IsValid later reads
 * that field. Submit copies the form into a Registrant. IsValid outlines every missing or
 * mismatched field in red, and only a valid registrant is passed to Register, which sends it
 * through RegistrationManager and shows the reply in a message box.
 */
using Brarenix.DraneVel.Common;
using Brarenix.DraneVel.Properties;
using Brarenix.DraneVel.Registration;
using Brarenix.DraneVel.Registration.Models;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;

namespace Brarenix.DraneVel.Registration
{
    /// <summary>
    /// Interaction logic for DefaultForm.xaml
    /// </summary>
    public partial class DefaultForm : UserControl
    {
        /// <summary>
        /// The owning window. It supplies the registration type, the country, state and province
        /// lists, the window title and the close action.
        /// </summary>
        private RegistrationForm parent;
        /// <summary>
        /// Maps a country key to its display name. The combo box holds only display names, so the
        /// selected text is mapped back to a key by searching the values (see IsValid and
        /// Country_Changed). The constructor replaces this empty instance.
        /// </summary>
        private Dictionary<string, string> countries = new Dictionary<string, string>();
        /// <summary>
        /// Set only by Country_Changed and read by IsValid for the state/province check, so it
        /// holds whichever list was loaded last.
        /// </summary>
        private Dictionary<string, string> provinces;
        /// <summary>
        /// Border colour restored on every field by ResetMissingFields before each validation pass.
        /// </summary>
        private SolidColorBrush default_color_brush = Brushes.Silver;
        /// <summary>
        /// Border colour that IsValid puts on each field that fails a check.
        /// </summary>
        private SolidColorBrush error_color_brush = Brushes.Red;
        /// <summary>
        /// The constructor replaces this instance with one built from the endpoint, so every later
        /// Register and IsStateProvRequired call goes to that endpoint.
        /// </summary>
        private RegistrationManager manager = new RegistrationManager();
        /// <summary>
        /// Builds the form from the parent's registration type. It needs parent_ to be fully set
        /// up, because the country list, dongle number, serial number and product name are all read
        /// from it here.
        /// </summary>
        public DefaultForm(RegistrationForm parent_, string endpoint)
        {
            InitializeComponent();
            this.parent = parent_;
            countries = this.parent.GetCountries();
            manager = new RegistrationManager(endpoint);
            DongleNumber.Text = this.parent.registrationType.DongleNumber;
            SerialNumber.Text = this.parent.registrationType.SerialNumber;
            // Only display names are added, so the list follows the dictionary's enumeration order
            // and keeps no keys of its own.
            foreach (KeyValuePair<string, string> country in countries)
                Country.Items.Add(country.Value);
            Country.SelectedIndex = 0;
            Logo.Source = new BitmapImage(new System.Uri("pack://application:,,,/BrarenixDraneVel;component/Images/BrareNix.png", System.UriKind.Absolute));
            parent.Title = "Registration Form";
            Txt_reg_form.Text = parent.registrationType.ProductName;
            Txt_reg_note.Text = "Please fill in this form in order to register your product";
            // Field labels get a trailing colon after localization; the opt-in texts and the
            // submit caption below do not.
            Txt_Dongle_SN.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_DONGLE_SN) + ":";
            Txt_Serial_Num.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_SERIAL_NUM) + ":";
            Txt_Company.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_COMPANY) + ":";
            Txt_fname.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_FIRST_NAME) + ":";
            Txt_lname.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_LAST_NAME) + ":";
            Txt_address.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_ADDRESS) + ":";
            Txt_address2.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_ADDRESS2) + ":";
            Txt_city.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_CITY) + ":";
            Txt_country.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_COUNTRY) + ":";
            Txt_state_prov.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_STATE_PROV) + ":";
            Txt_zip.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_ZIP_POSTAL) + ":";
            Txt_phone.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_PHONE) + ":";
            Txt_phone_ext.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_PHONE_EXT) + ":";
            Txt_email.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_EMAIL) + ":";
            Txt_email_confirm.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_EMAIL_CONFIRM) + ":";
            Txt_fax.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_FAX) + ":";
            Txt_optin1.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_OPTIN1);
            Txt_optin2.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_OPTIN2);
            SubmitButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_SUBMIT);
            address1.Text = "100 Sample Street\nAnytown, ST, 00001\nTel: 1-800-555-0100";
            address2.Text = "200 Placeholder Avenue, Suite 100\n Anycity, PR, A1A 1A1\nTel: 1 - 800 - 555 - 0100";
            address3.Text = "Example House, Sample Way\nSometown, County, UK, AA1 1AA\nTel: ++44(0) 1632 - 960000";
            // Any name other than "Special" takes the default branch of SetStyle.
            SetStyle("Default");
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            // Copies the form into a new Registrant, validates it and submits it only if every
            // check passes.
            Registrant registrant = new Registrant();
            registrant.Msn = parent.registrationType.Msn;
            registrant.DongleNumber = DongleNumber.Text.Trim();
            registrant.SerialNumber = SerialNumber.Text.Trim();
            registrant.Company = Company.Text.Trim();
            registrant.FirstName = Firstname.Text.Trim();
            registrant.LastName = Lastname.Text.Trim();
            registrant.Address = Address.Text.Trim();
            registrant.Address2 = Address2.Text.Trim();
            registrant.City = City.Text.Trim();
            // The Country and StateProv texts are not trimmed, and the property is left unset when
            // the box is empty.
            if (Country.Text != "")
            {
                registrant.Country = Country.Text;
            }
            // StateProv texts "1" and "2" are treated like an empty selection and are not copied.
            // Because the operator is the non-short-circuit &, all three comparisons are
            // evaluated.
            if (StateProv.Text != "" & StateProv.Text != "1" & StateProv.Text != "2")
            {
                registrant.StateProv = StateProv.Text;
            }
            registrant.ZipPostal = ZipPostal.Text.Trim();
            registrant.Phone = Phone.Text.Trim();
            registrant.PhoneExt = PhoneExt.Text.Trim();
            registrant.Fax = Fax.Text.Trim();
            registrant.Email = Email.Text.Trim();
            registrant.EmailConfirmed = EmailConfirm.Text.Trim();
            // IsChecked is a nullable bool, so an indeterminate (null) state counts as not opted
            // in.
            if (Optin_yes.IsChecked == true)
            {
                registrant.Optin = true;
            }
            else
            {
                registrant.Optin = false;
            }
            // IsValid may already have shown an email message box. In that case the general
            // invalid-entries box below follows it.
            if (IsValid(registrant))
            {
                System.Console.WriteLine("VALID");

                Register(manager, registrant);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_INVALID_ENTRIES));
            }
        }

        /// <summary>
        /// Registers the registrant and shows the answer; ShortForm and Nordanix submit through it too.
        /// </summary>
        internal static void Register(RegistrationManager manager, Registrant registrant)
        {
            // The reply is read by key. "isRegistered" must equal exactly "yes" for success; any
            // other value shows the "message" entry. The dictionary indexer throws if the reply
            // lacks a key that is read.
            Dictionary<string, string> output = manager.Register(registrant);
            if (output["isRegistered"] == "yes")
            {
                System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_SUCCESS));
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Failed To Register. Message: " + output["message"]);
            }
        }

        /// <summary>
        /// Closes the window through the parent without validating or sending anything.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            parent.CloseWindow();
        }

        /// <summary>
        /// Runs every check with no early return, so all failing fields are outlined in red in one
        /// pass. It returns true only when none of them fails.
        /// </summary>
        public bool IsValid(Registrant registrant)
        {
            bool isValid = true;
            // Clears earlier red borders first, so fields fixed since the last attempt go back to
            // the default colour.
            ResetMissingFields();
            // Finds the key of the selected country by its display name. If two entries share a
            // name, the first one enumerated wins.
            string countryKey = countries.Where(x => x.Value == Country.Text).FirstOrDefault().Key;
            if (registrant.DongleNumber.Trim() == "")
            {
                DongleNumber.BorderBrush = error_color_brush;
                isValid = false;
            }

            if (registrant.SerialNumber.Trim() == "")
            {
                SerialNumber.BorderBrush = error_color_brush;
                isValid = false;
            }

            if (registrant.FirstName.Trim() == "")
            {
                Firstname.BorderBrush = error_color_brush;
                isValid = false;
            }

            if (registrant.Company.Trim() == "")
            {
                Company.BorderBrush = error_color_brush;
                isValid = false;
            }

            if (registrant.LastName.Trim() == "")
            {
                Lastname.BorderBrush = error_color_brush;
                isValid = false;
            }

            if (registrant.Address.Trim() == "")
            {
                Address.BorderBrush = error_color_brush;
                isValid = false;
            }

            if (registrant.City.Trim() == "")
            {
                City.BorderBrush = error_color_brush;
                isValid = false;
            }
            if (countryKey == "")
            {
                CountryBorder.BorderBrush = error_color_brush;
                isValid = false;
            } else
            {
                // The manager decides per country key whether a state or province is required. If
                // it is, the selected text is mapped to a key in provinces, and the keys "", "1"
                // and "2" count as no selection.
                bool isStateProvRequired = manager.IsStateProvRequired(countryKey);
                if (isStateProvRequired)
                {
                    string stateProvKey = provinces.Where(x => x.Value == StateProv.Text).FirstOrDefault().Key;
                    if (stateProvKey == "" || stateProvKey == "1" || stateProvKey == "2")
                    {
                        StateProvBorder.BorderBrush = error_color_brush;
                        isValid = false;
                    }
                }
            }

            // Reads the phone text box directly; the value matches registrant.Phone because both
            // are trimmed.
            if (Phone.Text.Trim() == "")
            {
                Phone.BorderBrush = error_color_brush;
                isValid = false;
            }

            if (registrant.Email.Trim() == "")
            {
                Email.BorderBrush = error_color_brush;
                isValid = false;
            }

            if (registrant.EmailConfirmed.Trim() == "")
            {
                EmailConfirm.BorderBrush = error_color_brush;
                isValid = false;
            }

            // The match and format checks run only when both email fields are filled, because
            // empty ones were already flagged above.
            if (registrant.Email.Trim() != "" & registrant.EmailConfirmed.Trim() != "")
            {
                if (registrant.Email.Trim().ToLower() == registrant.EmailConfirmed.Trim().ToLower())
                {
                    // The format is checked only when the two addresses match, so this block shows
                    // at most one message box per attempt: invalid format or mismatch.
                    if (!registrant.IsValidEmail())
                    {
                        Email.BorderBrush = error_color_brush;
                        EmailConfirm.BorderBrush = error_color_brush;
                        isValid = false;
                        System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_INVALID_EMAIL));
                    }
                }
                else
                {
                    Email.BorderBrush = error_color_brush;
                    EmailConfirm.BorderBrush = error_color_brush;
                    System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_MISMATCH_EMAIL));
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Also resets Address2, ZipPostal, PhoneExt and Fax, which IsValid never marks, and the
        /// two border elements that frame the combo boxes.
        /// </summary>
        public void ResetMissingFields()
        {
            DongleNumber.BorderBrush = default_color_brush;
            SerialNumber.BorderBrush = default_color_brush;
            Company.BorderBrush = default_color_brush;
            Firstname.BorderBrush = default_color_brush;
            Lastname.BorderBrush = default_color_brush;
            Address.BorderBrush = default_color_brush;
            Address2.BorderBrush = default_color_brush;
            City.BorderBrush = default_color_brush;
            CountryBorder.BorderBrush = default_color_brush;
            StateProvBorder.BorderBrush = default_color_brush;
            ZipPostal.BorderBrush = default_color_brush;
            Phone.BorderBrush = default_color_brush;
            PhoneExt.BorderBrush = default_color_brush;
            Fax.BorderBrush = default_color_brush;
            Email.BorderBrush = default_color_brush;
            EmailConfirm.BorderBrush = default_color_brush;
        }

        /// <summary>
        /// Builds resource key names from fixed prefixes plus a suffix, then looks up a Style in
        /// this control's Resources for each label, text box, combo box and the submit button.
        /// </summary>
        public void SetStyle(string style_name)
        {
            // For example, "Style_TextBlock_" plus "Default" gives "Style_TextBlock_Default". The
            // button prefix has no underscore, so it becomes "SimpleButtonDefault".
            StringBuilder TextBlockStyleName = new StringBuilder("Style_TextBlock_");
            StringBuilder TextBoxStyleName = new StringBuilder("Style_TextBox_");
            StringBuilder ButtonStyleName = new StringBuilder("SimpleButton");
            StringBuilder CountryBoxStyleName = new StringBuilder("Style_ComboBox_");
            StringBuilder CountryBoxItemStyleName = new StringBuilder("Style_ComboBoxItem_");
            // Both branches append the same "Default" suffix. They differ only in the key used for
            // the button's first style assignment.
            if(style_name == "Special")
            {
                TextBlockStyleName.Append("Default");
                TextBoxStyleName.Append("Default");
                ButtonStyleName.Append("Default");
                CountryBoxStyleName.Append("Default");
                CountryBoxItemStyleName.Append("Default");
                SubmitButton.Style = (Style)Resources["SpecialButton"];
            }
            else
            {
                TextBlockStyleName.Append("Default");
                TextBoxStyleName.Append("Default");
                ButtonStyleName.Append("Default");
                CountryBoxStyleName.Append("Default");
                CountryBoxItemStyleName.Append("Default");
                SubmitButton.Style = (Style)Resources["SimpleButton"];
            }
            // Each label's Style comes from the single TextBlock key built above, so every label
            // shares one style.
            Txt_reg_form.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_reg_note.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_Dongle_SN.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_Serial_Num.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_Company.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_fname.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_lname.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_address.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_address2.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_city.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_country.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_state_prov.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_zip.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_phone_ext.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_phone.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_email.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_email_confirm.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_fax.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_Note1.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_Country1.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_Country2.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_Country3.Style = (Style)Resources[TextBlockStyleName.ToString()];
            address1.Style = (Style)Resources[TextBlockStyleName.ToString()];
            address2.Style = (Style)Resources[TextBlockStyleName.ToString()];
            address3.Style = (Style)Resources[TextBlockStyleName.ToString()];
            email1.Style = (Style)Resources[TextBlockStyleName.ToString()];
            email2.Style = (Style)Resources[TextBlockStyleName.ToString()];
            email3.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_Disclaimer.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_Disclaimer2.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_optin1.Style = (Style)Resources[TextBlockStyleName.ToString()];
            Txt_optin2.Style = (Style)Resources[TextBlockStyleName.ToString()];

            // Every text box shares the one TextBox style key.
            DongleNumber.Style = (Style)Resources[TextBoxStyleName.ToString()];
            SerialNumber.Style = (Style)Resources[TextBoxStyleName.ToString()];
            Company.Style = (Style)Resources[TextBoxStyleName.ToString()];
            Firstname.Style = (Style)Resources[TextBoxStyleName.ToString()];
            Lastname.Style = (Style)Resources[TextBoxStyleName.ToString()];
            Address.Style = (Style)Resources[TextBoxStyleName.ToString()];
            Address2.Style = (Style)Resources[TextBoxStyleName.ToString()];
            City.Style = (Style)Resources[TextBoxStyleName.ToString()];
            ZipPostal.Style = (Style)Resources[TextBoxStyleName.ToString()];
            Phone.Style = (Style)Resources[TextBoxStyleName.ToString()];
            PhoneExt.Style = (Style)Resources[TextBoxStyleName.ToString()];
            Email.Style = (Style)Resources[TextBoxStyleName.ToString()];
            EmailConfirm.Style = (Style)Resources[TextBoxStyleName.ToString()];
            Fax.Style = (Style)Resources[TextBoxStyleName.ToString()];

            // Assigns the button style again, from the built key, after the branch above.
            SubmitButton.Style = (Style)Resources[ButtonStyleName.ToString()];
            // The country and state/province combo boxes share the same box style and the same
            // item container style.
            Country.Style = (Style)Resources[CountryBoxStyleName.ToString()];
            StateProv.Style = (Style)Resources[CountryBoxStyleName.ToString()];
            Country.ItemContainerStyle = (Style)Resources[CountryBoxItemStyleName.ToString()];
            StateProv.ItemContainerStyle = (Style)Resources[CountryBoxItemStyleName.ToString()];
        }

        /// <summary>
        /// Rebuilds the state/province list whenever the country selection changes, and shows or
        /// clears the required marker.
        /// </summary>
        private void Country_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Items were added as strings, so SelectedItem casts straight to string. It is null
            // when nothing is selected.
            var item = (sender as ComboBox).SelectedItem as string;
            string countryKey = countries.Where(x => x.Value == item).FirstOrDefault().Key;
            bool isStateProvRequired = manager.IsStateProvRequired(countryKey);
            if(isStateProvRequired)
            {
                
                // An asterisk marks the state/province as required.
                StateProv_req.Text = "*";
                // Only the keys "US" and "CA" load a new list. For any other key that needs a
                // state, provinces stays as it was before the list is rebuilt from it.
                if (countryKey == "US")
                {
                    provinces = parent.GetStates();
                }
                else if (countryKey == "CA")
                {
                    provinces = parent.GetProvinces();
                }
                // The combo box is cleared before it is filled, so entries from an earlier country
                // do not pile up.
                StateProv.Items.Clear();
                foreach (KeyValuePair<string, string> state in provinces)
                    StateProv.Items.Add(state.Value);
                // The first entry is selected by default. IsValid rejects it when its key is "",
                // "1" or "2".
                StateProv.SelectedIndex = 0;
            } else
            {
                // When no state is required, the list is emptied, so Submit_Click sees empty
                // StateProv text and leaves StateProv unset.
                StateProv.Items.Clear();
                StateProv_req.Text = "";
            }
            
        }

        /// <summary>
        /// Opens the hyperlink's absolute URI with the system's default handler instead of
        /// navigating inside the control. Marking the event handled stops it from routing further.
        /// </summary>
        private void OnNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        /// <summary>
        /// Does the same as OnNavigate, but passes the URI through a ProcessStartInfo.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
