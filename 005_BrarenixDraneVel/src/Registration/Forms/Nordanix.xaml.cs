/*
 * A registration form control. The constructor stores the owning RegistrationForm, builds a
 * RegistrationManager from the endpoint, and fills the country drop-down from the parent's country
 * map. When the user submits, every entry is copied into a Registrant, which is handed with that
 * manager to DefaultForm.Register. Both click handlers rely on the stored parent, which supplies
 * the Msn and is the window that gets closed.
 */
using Brarenix.DraneVel.Common;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using Brarenix.DraneVel.Registration.Models;

namespace Brarenix.DraneVel.Registration.Forms
{
    /// <summary>
    /// Interaction logic for Nordanix.xaml
    /// </summary>
    public partial class Nordanix : UserControl
    {
        private RegistrationForm parent;
        /// <summary>
        /// Only this map's values reach the drop-down, so its keys play no part in this control.
        /// </summary>
        private Dictionary<string, string> countries = new Dictionary<string, string>();
        private RegistrationManager manager;

        public Nordanix(RegistrationForm parent_in, string endpoint)
        {
            InitializeComponent();

            parent = parent_in;
            manager = new RegistrationManager(endpoint);

            // Replaces the empty dictionary from the field initializer with the parent's map.
            countries = parent.GetCountries();

            // Items are added in the dictionary's enumeration order. Because only values are
            // added, the combo box holds display names, and Submit_Click reads that display name
            // back as Country.Text.
            foreach (KeyValuePair<string, string> country_pair in countries)
            {
                Country.Items.Add(country_pair.Value);
            }

            // Preselects the first country, so the Country text is non-empty on submit whenever
            // the list has entries.
            Country.SelectedIndex = 0;

            Txt_reg_form.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REGISTER);
            Txt_reg_note.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_NOTE);
            // Field captions get a trailing colon after localization. The heading, note, opt-in
            // texts and button captions are used exactly as returned.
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
            CancelButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.REG_CANCEL);
            SubmitButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.SUBMIT);
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            Registrant registrant = new Registrant();
            // The Msn is not typed by the user. It comes from the registration type held by the
            // parent window.
            registrant.Msn = parent.registrationType.Msn;
            // Free-text fields are trimmed, so for example " AB12 " is sent as "AB12".
            registrant.DongleNumber = DongleNumber.Text.Trim();
            registrant.SerialNumber = SerialNumber.Text.Trim();
            registrant.Company = Company.Text.Trim();
            registrant.FirstName = Firstname.Text.Trim();
            registrant.LastName = Lastname.Text.Trim();
            registrant.Address = Address.Text.Trim();
            registrant.Address2 = Address2.Text.Trim();
            registrant.City = City.Text.Trim();
            // Country and state are copied untrimmed and only when non-empty. An empty value
            // leaves the Registrant's own default for that property rather than an empty string.
            if (Country.Text != "")
            {
                registrant.Country = Country.Text;
            }
            if (StateProv.Text != "")
            {
                registrant.StateProv = StateProv.Text;
            }
            registrant.ZipPostal = ZipPostal.Text.Trim();
            registrant.Phone = Phone.Text.Trim();
            registrant.PhoneExt = PhoneExt.Text.Trim();
            registrant.Fax = Fax.Text.Trim();
            registrant.Email = Email.Text.Trim();
            // Both e-mail entries are passed on as typed after trimming, and this handler does not
            // compare them.
            registrant.EmailConfirmed = EmailConfirm.Text.Trim();
            // The filled Registrant and this control's manager are passed on without any checks
            // here.
            DefaultForm.Register(manager, registrant);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the owning window and discards whatever was entered.
            parent.Close();
        }
    }
}
