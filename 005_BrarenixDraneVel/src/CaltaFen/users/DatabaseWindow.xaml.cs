/*
 * Runs a tabbed management window over users, customer details, film stock, cut logs and rates,
 * reading and writing them through controller classes that are handed the stored pin. The
 * constructor saves the session values in static fields, then fills the users, customer, stock,
 * cut-log and rates tabs. The film pickers cascade from brand down to roll length, and each level
 * queries with the selections above it. Three report tabs write PDFs to temp files and show them
 * in an embedded browser, keeping the file names in fields that the Save and Print buttons read.
 * ReleasePDF frees and deletes a shown file before it is rewritten and when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Brarenix.DraneVel.Common;
using System.IO;
using Microsoft.Win32;
using Brarenix.DraneVel.Properties;
using Brarenix.DraneVel.CaltaFen.vehicles;
using System.ComponentModel;

namespace Brarenix.DraneVel.CaltaFen.users
{
    /// <summary>
    /// Interaction logic for DatabaseWindow.xaml
    /// </summary>
    public partial class DatabaseWindow : Window
    {
        /// <summary>
        /// The session values are static, so constructing another window replaces them for every
        /// open instance. The controller calls below read pin from here.
        /// </summary>
        private static string pin = "";
        private static string msn = "";
        private static string url = "";
        private static User user = new User();
        /// <summary>
        /// Its only use is to decide whether the local role box can be edited when a user row is
        /// picked.
        /// </summary>
        private static bool is_admin = false;
        /// <summary>
        /// This background marks a field that fails a check. The ResetFieldColors methods paint the
        /// fields white again before each validation.
        /// </summary>
        private SolidColorBrush Error_color = Brushes.Yellow;

        /// <summary>
        /// These are the temp PDF paths for the report tabs. An empty string means no report file
        /// exists yet, and SavePDF, PrintPDF and ReleasePDF all test for that.
        /// </summary>
        private string pdf_filename_displayed = "";
        private string pdf_filename_printed = "";
        private string pdf_filename_film_inventory = "";
        private string pdf_filename_film_consumption = "";

        public DatabaseWindow(string pin_in, string msn_in, string url_in, User user_in, bool is_admin_in)
        {
            // The statics are assigned before any list is filled, because the Populate calls below
            // and the Loaded handlers that query data all pass pin.
            pin = pin_in;
            msn = msn_in;
            url = url_in;
            user = user_in;
            is_admin = is_admin_in;

            InitializeComponent();

            // Tab headers can only be set after InitializeComponent, because the named tab
            // controls do not exist before it runs. Each resource string goes through the
            // localization manager.
            usersTab.Header = LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_USERS_TAB);
            customerInfoTab.Header = LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_CUSTOMER_INFO_TAB);
            filmInventoryTab.Header = LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_FILM_INV_TAB);
            cutLogTab.Header = LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_CUT_LOGS_TAB);
            ratesTab.Header = LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RATES_TAB);
            jobReportTab.Header = LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_JOB_REPORT_TAB);
            filmInventoryReportTab.Header = LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_FILM_INVENTORY_REPORT_TAB);
            filmConsumptionTab.Header = LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_FILM_CONSUMPTION_TAB);

            // Users
            PopulateUsersList();

            // Customer Info
            CustomerInfoController m_CustomerInfoController = new CustomerInfoController();
            // The company name and address boxes are filled from the stored customer record. The
            // film price boxes are not filled here.
            CustomerInfo customerInfo = m_CustomerInfoController.Get(pin);
            Address.Text = customerInfo.Address;
            Company_Name.Text = customerInfo.Name;

            // Inventory
            PopulateFilmInventorysLists();
            // The brand picker was filled just above; this call loads the stock grid itself.
            PopulateFilmInventoryList();

            // job cut list
            PopulateCutLogList();

            // Rates
            PopulateRatesList();
        }

        private void Remote_User_Roles_Loaded(object sender, RoutedEventArgs e)
        {
            // A remote user can only be given the Customer role here, and it is preselected.
            List<string> m_remote_user_roles = new List<string>();
            m_remote_user_roles.Add("Customer");
            (sender as ComboBox).ItemsSource = m_remote_user_roles;
            (sender as ComboBox).SelectedIndex = 0;
        }

        private void Local_User_Roles_Loaded(object sender, RoutedEventArgs e)
        {
            // The local roles offered are Admin and User, with Admin preselected at index 0.
            List<string> m_roles = new List<string>();
            m_roles.Add("Admin");
            m_roles.Add("User");
            (sender as ComboBox).ItemsSource = m_roles;
            (sender as ComboBox).SelectedIndex = 0;
        }

        #region User Management
        /// <summary>
        /// Rebinds the grid to a fresh list from the controller. Save and Remove call it so that
        /// the grid shows the stored state.
        /// </summary>
        private void PopulateUsersList()
        {
            UserController m_UserController = new UserController();
            List<User> users = m_UserController.GetAll(pin, false);
            UsersList.ItemsSource = users;
        }

        private void User_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Highlights left by an earlier failed save are cleared before the picked user is
            // shown.
            ResetFieldColors_User();

            try
            {
                // A click that lands on no row yields null here. Reading Id then throws, and the
                // empty catch leaves the fields as they were.
                User selected_user = (User)UsersList.CurrentItem;

                User_Id.Text = selected_user.Id.ToString();
                Remote_Role.Text = selected_user.Remote_Role;
                User_Username.Text = selected_user.Username;
                // The stored password is never shown. Save sends whatever is in this box, so
                // unless a new one is typed it sends an empty string.
                User_Password.Password = "";
                User_Firstname.Text = selected_user.First_name;
                User_Lastname.Text = selected_user.Last_name;
                User_Email.Text = selected_user.Email;
                User_Phone.Text = selected_user.Phone;
                User_Role.Text = selected_user.Role;
                if (is_admin)
                {
                    // Only admin can edit local user role
                    User_Role.IsEnabled = true;
                }
                else
                {
                    User_Role.IsEnabled = false;
                }
            }
            catch (Exception m_Excep)
            {
            }
        }

        private void New_User_Click(object sender, RoutedEventArgs e)
        {
            ResetFieldColors_User();

            // Clearing the id makes the next Save add a new user instead of updating one. The
            // remote role is reset to its only option.
            User_Id.Text = "";
            Remote_Role.Text = "Customer";
            User_Username.Text = "";
            User_Password.Password = "";
            User_Firstname.Text = "";
            User_Lastname.Text = "";
            User_Email.Text = "";
            User_Phone.Text = "";
            User_Role.Text = "";
        }

        private void Save_User_Click(object sender, RoutedEventArgs e)
        {
            ResetFieldColors_User();

            // Every check runs even after one fails, so all the bad fields are highlighted in one
            // pass.
            bool m_error = false;

            // First and last names must be 1 to 49 characters after trimming. A 50-character name
            // fails, and so does one made only of spaces.
            if (User_Firstname.Text.Trim() == "" || User_Firstname.Text.Trim().Length > 49)
            {
                User_Firstname.Background = Error_color;
                m_error = true;
            }
            if (User_Lastname.Text.Trim() == "" || User_Lastname.Text.Trim().Length > 49)
            {
                User_Lastname.Background = Error_color;
                m_error = true;
            }

            // The email must be 1 to 149 trimmed characters before the address check in the else
            // branch is tried.
            if (User_Email.Text.Trim() == "" || User_Email.Text.Trim().Length > 149)
            {
                User_Email.Background = Error_color;
                m_error = true;
            }
            else
            {
                try
                {
                    System.Net.Mail.MailAddress m_Mail_addr = new System.Net.Mail.MailAddress(User_Email.Text.Trim());
                    if (!m_Mail_addr.Address.Equals(User_Email.Text.Trim()))
                    {
                        User_Email.Background = Error_color;
                        m_error = true;
                    }
                }
                catch
                {
                    User_Email.Background = Error_color;
                    m_error = true;
                }
            }

            // The phone must be 1 to 44 trimmed characters; its content is not checked.
            if (User_Phone.Text.Trim() == "" || User_Phone.Text.Trim().Length > 44)
            {
                User_Phone.Background = Error_color;
                m_error = true;
            }

            // Nothing is written when any field failed, and the message asks the user to fix the
            // highlighted fields.
            if (m_error)
            {
                System.Windows.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_FIELD_ERROR));
                return;
            }

            UserController m_UserController = new UserController();

            User m_User = new User();

            // Text fields are stored trimmed, while the password is taken exactly as typed.
            m_User.Username = User_Username.Text.Trim();
            m_User.Password = User_Password.Password;
            m_User.First_name = User_Firstname.Text.Trim();
            m_User.Last_name = User_Lastname.Text.Trim();
            m_User.Email = User_Email.Text.Trim();
            m_User.Phone = User_Phone.Text.Trim();
            m_User.Role = User_Role.Text.Trim();
            m_User.Remote_Role = Remote_Role.Text;

            // An empty id means the form came from New or was cleared after a save, so the user is
            // added. Otherwise the id shown from the picked row selects the record to update.
            if (User_Id.Text == "")
            {
                m_UserController.Add(m_User, pin);
            }
            else
            {
                m_User.Id = Convert.ToInt32(User_Id.Text);
                m_UserController.Update(m_User, pin);
            }

            // The grid is reloaded and the form cleared. A second Save without picking a row
            // therefore adds another user.
            PopulateUsersList();

            New_User_Click(sender, e);

        }

        private void Remove_User_Click(object sender, RoutedEventArgs e)
        {
            ResetFieldColors_User();

            // Confirmation is asked first, and only a Yes goes on to the selection check and the
            // delete.
            if (System.Windows.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_USER_CONFIRM_DELETE), LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_CONFIRM), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if (User_Id.Text == "")
                {
                    System.Windows.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_USER_NOTHING_SELECTED_TO_DEL));
                    return;
                }

                // The id shown in the form names the record to delete, so the user removed is the
                // one last loaded into the form.
                int m_id = Convert.ToInt32(User_Id.Text);
                UserController m_UserController = new UserController();
                m_UserController.Delete(m_id, pin);

                PopulateUsersList();

                New_User_Click(sender, e);
            }
        }

        /// <summary>
        /// Only the four validated fields are reset; username, password and role are never
        /// highlighted.
        /// </summary>
        private void ResetFieldColors_User()
        {
            User_Firstname.Background = Brushes.White;
            User_Lastname.Background = Brushes.White;
            User_Email.Background = Brushes.White;
            User_Phone.Background = Brushes.White;
        }
        #endregion

        #region Customer Info
        private void Save_Customer_Info(object sender, RoutedEventArgs e)
        {
            // Earlier highlights on the customer-tab fields are cleared before checking again.
            ResetFieldColors_CI();

            bool m_error = false;

            // The stored record is read first, so saving keeps the tracking setting the server gave.
            CustomerInfo customerInfo = new CustomerInfoController().Get(pin);

            // Id 1 is set on every save, whatever id the stored record had.
            customerInfo.Id = 1;
            customerInfo.Address = Address.Text;
            customerInfo.Name = Company_Name.Text;

            // The company name must be 1 to 200 trimmed characters and the address 1 to 300. Only
            // the length check trims; the text is saved as typed, surrounding spaces included.
            if (customerInfo.Name.Trim() == "" || customerInfo.Name.Trim().Length > 200)
            {
                Company_Name.Background = Error_color;
                m_error = true;
            }

            if (customerInfo.Address.Trim() == "" || customerInfo.Address.Trim().Length > 300)
            {
                Address.Background = Error_color;
                m_error = true;
            }

            if (m_error)
            {
                System.Windows.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_CI_MISSING_OR_INVALID));
                return;
            }

            // The update goes through a second controller instance, and the confirmation appears
            // only after Update returns.
            CustomerInfoController m_CustomerInfoController = new CustomerInfoController();
            m_CustomerInfoController.Update(customerInfo, pin);
            System.Windows.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_CI_SAVED));
        }

        /// <summary>
        /// Enables exactly one of the two film frames. A checked Llumar mode enables its own frame;
        /// unchecked or null enables the other. The labels of the disabled frame are greyed to
        /// match.
        /// </summary>
        private void Customer_Mode_Changed()
        {
            if (Llumar_Mode.IsChecked == true)
            {
                Llumar_Frame.IsEnabled = true;
                txt_vision.Foreground = Brushes.Black;
                txt_performance.Foreground = Brushes.Black;
                txt_ppf6_gloss.Foreground = Brushes.Black;
                txt_ppf6_matte.Foreground = Brushes.Black;
                txt_ppf8.Foreground = Brushes.Black;

                Formula_One_Frame.IsEnabled = false;
                txt_classic.Foreground = Brushes.LightGray;
                txt_comfort.Foreground = Brushes.LightGray;
                txt_pinnacle.Foreground = Brushes.LightGray;
            }
            else
            {
                Formula_One_Frame.IsEnabled = true;
                txt_classic.Foreground = Brushes.Black;
                txt_comfort.Foreground = Brushes.Black;
                txt_pinnacle.Foreground = Brushes.Black;

                Llumar_Frame.IsEnabled = false;
                txt_vision.Foreground = Brushes.LightGray;
                txt_performance.Foreground = Brushes.LightGray;
                txt_ppf6_gloss.Foreground = Brushes.LightGray;
                txt_ppf6_matte.Foreground = Brushes.LightGray;
                txt_ppf8.Foreground = Brushes.LightGray;
            }
        }

        /// <summary>
        /// Whichever control raised the event, the layout is decided from Llumar_Mode alone.
        /// </summary>
        private void Customer_Info_Mode_Checked(object sender, RoutedEventArgs e)
        {
            Customer_Mode_Changed();

        }

        private void ResetFieldColors_CI()
        {
            Address.Background = Brushes.White;
            Company_Name.Background = Brushes.White;
            Vision.Background = Brushes.White;
            Performance.Background = Brushes.White;
            PPF_6_Gloss.Background = Brushes.White;
            PPF_6_Matte.Background = Brushes.White;
            PPF_8.Background = Brushes.White;
            Classic.Background = Brushes.White;
            Comfort.Background = Brushes.White;
            Pinnacle.Background = Brushes.White;
        }
        #endregion

        #region Film Inventory
        /// <summary>
        /// Only brand names go into the picker. Selecting index 0 makes the first brand the
        /// starting point of the cascade.
        /// </summary>
        private void PopulateFilmInventorysLists()
        {
            // Brands
            BrandController m_BrandController = new BrandController();
            List<Brand> brands = m_BrandController.GetAll(pin);

            List<string> brands_list = new List<string>();
            foreach (Brand brand in brands)
            {
                brands_list.Add(brand.Name);
            }

            FilmBrandList.ItemsSource = brands_list;
            FilmBrandList.SelectedIndex = 0;
        }

        /// <summary>
        /// A change at one level refreshes every level below it, top down. Each Update reads the
        /// selections made by the ones before it, so the order is category, name, width, then
        /// length.
        /// </summary>
        private void FilmBrandList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateFilmCategoryList();
            UpdateFilmNameList();
            UpdateFilmWidthList();
            UpdateFilmLengthList();
        }

        private void FilmCategoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateFilmNameList();
            UpdateFilmWidthList();
            UpdateFilmLengthList();
        }

        private void FilmNameList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateFilmWidthList();
            UpdateFilmLengthList();
        }

        private void FilmWidthList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateFilmLengthList();
        }

        /// <summary>
        /// Picking a length only reloads that roll's details; the lists above are left alone.
        /// </summary>
        private void FilmLengthList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateFilmLengthData();
        }

        /// <summary>
        /// Copies the brand into the form, loads its categories and selects the first, or clears
        /// the category when the brand has none. With no brand selected, both boxes and the list
        /// are emptied.
        /// </summary>
        private void UpdateFilmCategoryList()
        {
            string brand = "";
            if (FilmBrandList.Items.Count > 0)
            {
                brand = FilmBrandList.SelectedItem.ToString();
            }

            if (brand == null || brand == "")
            {
                Film_brand.Text = "";
                Film_category.Text = "";
                FilmCategoryList.ItemsSource = new List<string>();
                return;
            }

            Film_brand.Text = brand;

            // Film categories
            FilmCategoryController m_FilmCategoryController = new FilmCategoryController();
            List<FilmCategory> categories = m_FilmCategoryController.GetByBrand(brand, pin);

            List<string> categories_list = new List<string>();
            foreach (FilmCategory category in categories)
            {
                categories_list.Add(category.Name);
            }

            FilmCategoryList.ItemsSource = categories_list;
            // Selecting index 0 puts the first category into the form, so the lower levels start
            // from the first entry.
            if (categories_list.Count > 0)
            {
                FilmCategoryList.SelectedIndex = 0;
                Film_category.Text = FilmCategoryList.SelectedItem.ToString();
            }
            else
            {
                Film_category.Text = "";
            }
        }

        /// <summary>
        /// Needs both a brand and a category. If either is missing, the name list and box are
        /// emptied, which in turn leaves width and length without a name to query.
        /// </summary>
        private void UpdateFilmNameList()
        {
            string brand = "";
            if (FilmBrandList.Items.Count > 0)
            {
                brand = FilmBrandList.SelectedItem.ToString();
            }

            string category = "";
            if ((FilmCategoryList.Items.Count > 0) && (FilmCategoryList.SelectedItem != null))
            {
                category = FilmCategoryList.SelectedItem.ToString();
            }

            if (brand == "" || category == "")
            {
                Film_name.Text = "";
                FilmNameList.ItemsSource = new List<string>();
                return;
            }

            // Film names
            FilmNameController m_FilmNameController = new FilmNameController();
            // Names are requested for the category within its brand, matching how categories are
            // looked up per brand above.
            List<FilmName> names = m_FilmNameController.GetByCategory(category, brand, pin);

            List<string> names_list = new List<string>();
            foreach (FilmName name in names)
            {
                names_list.Add(name.Name);
            }

            FilmNameList.ItemsSource = names_list;
            if (names_list.Count > 0)
            {
                FilmNameList.SelectedIndex = 0;
                Film_name.Text = FilmNameList.SelectedItem.ToString();
            }
            else
            {
                Film_name.Text = "";
            }
        }

        /// <summary>
        /// Needs brand, category and name. The widths of that film are fetched and turned into
        /// strings for the picker.
        /// </summary>
        private void UpdateFilmWidthList()
        {
            string brand = "";
            if (FilmBrandList.Items.Count > 0)
            {
                brand = FilmBrandList.SelectedItem.ToString();
            }

            string category = "";
            if ((FilmCategoryList.Items.Count > 0) && (FilmCategoryList.SelectedItem != null))
            {
                category = FilmCategoryList.SelectedItem.ToString();
            }

            string name = "";
            if ((FilmNameList.Items != null) && (FilmNameList.Items.Count > 0) && (FilmNameList.SelectedItem != null))
            {
                name = FilmNameList.SelectedItem.ToString();
            }

            if (name == "" || brand == "" || category == "")
            {
                Film_width.Text = "";
                FilmWidthList.ItemsSource = new List<string>();
                return;
            }
            
            // Film widths
            FilmWidthController m_FilmWidthController = new FilmWidthController();
            List<FilmWidth> widths = m_FilmWidthController.GetByFilmName(name, category, brand, pin);

            List<string> widths_list = new List<string>();
            foreach (FilmWidth width in widths)
            {
                // Widths are listed as strings. UpdateFilmLengthList and UpdateFilmLengthData turn
                // the selected one back into an int with Convert.ToInt32.
                widths_list.Add(Convert.ToString(width.Value));
            }

            FilmWidthList.ItemsSource = widths_list;
            if (widths_list.Count > 0)
            {
                FilmWidthList.SelectedIndex = 0;
                Film_width.Text = FilmWidthList.SelectedItem.ToString();
            }
            else
            {
                Film_width.Text = "";
            }
        }

        /// <summary>
        /// Width 0 stands for no width picked, so a zero width stops the lookup just as an empty
        /// name does.
        /// </summary>
        private void UpdateFilmLengthList()
        {
            string brand = "";
            if (FilmBrandList.Items.Count > 0)
            {
                brand = FilmBrandList.SelectedItem.ToString();
            }

            string category = "";
            if ((FilmCategoryList.Items.Count > 0) && (FilmCategoryList.SelectedItem != null))
            {
                category = FilmCategoryList.SelectedItem.ToString();
            }

            string name = "";
            if ((FilmNameList.Items != null) && (FilmNameList.Items.Count > 0) && (FilmNameList.SelectedItem != null))
            {
                name = FilmNameList.SelectedItem.ToString();
            }

            int width = 0;
            if ((FilmWidthList.Items != null) && (FilmWidthList.Items.Count > 0) && (FilmWidthList.SelectedItem != null))
            {
                width = Convert.ToInt32(FilmWidthList.SelectedItem.ToString());
            }

            // When any level is missing, the roll length box and list are emptied and the material
            // number keeps its old text.
            if (width == 0 || name == "" || brand == "" || category == "")
            {
                Original_roll_legth.Text = "";
                FilmLengthList.ItemsSource = new List<string>();
                return;
            }
            
            // Film lengths
            FilmLengthController m_FilmLengthController = new FilmLengthController();
            List<FilmLength> lengths = m_FilmLengthController.GetByFilmWidth(width, name, category, brand, pin);

            List<string> lengths_list = new List<string>();
            foreach (FilmLength length in lengths)
            {
                lengths_list.Add(Convert.ToString(length.Value));
            }

            FilmLengthList.ItemsSource = lengths_list;
            if (lengths_list.Count > 0)
            {
                FilmLengthList.SelectedIndex = 0;
                Original_roll_legth.Text = FilmLengthList.SelectedItem.ToString();
                // The material number comes from the first length record, which is the one
                // selected at index 0.
                Material_number.Text = lengths[0].Material_Number.ToString();
            }
            else
            {
                Original_roll_legth.Text = "";
            }
        }

        /// <summary>
        /// Looks up the single length record matching all five selections and shows its length and
        /// material number.
        /// </summary>
        private void UpdateFilmLengthData()
        {
            string brand = "";
            if (FilmBrandList.Items.Count > 0)
            {
                brand = FilmBrandList.SelectedItem.ToString();
            }

            string category = "";
            if ((FilmCategoryList.Items.Count > 0) && (FilmCategoryList.SelectedItem != null))
            {
                category = FilmCategoryList.SelectedItem.ToString();
            }

            string name = "";
            if ((FilmNameList.Items != null) && (FilmNameList.Items.Count > 0) && (FilmNameList.SelectedItem != null))
            {
                name = FilmNameList.SelectedItem.ToString();
            }

            int width = 0;
            if ((FilmWidthList.Items != null) && (FilmWidthList.Items.Count > 0) && (FilmWidthList.SelectedItem != null))
            {
                width = Convert.ToInt32(FilmWidthList.SelectedItem.ToString());
            }

            int length = 0;
            if ((FilmLengthList.Items != null) && (FilmLengthList.Items.Count > 0) && (FilmLengthList.SelectedItem != null))
            {
                length = Convert.ToInt32(FilmLengthList.SelectedItem.ToString());
            }

            // Any missing selection clears both boxes instead of querying.
            if (length == 0 || width == 0 || name == "" || brand == "" || category == "") 
            {
                Original_roll_legth.Text = "";
                Material_number.Text = "";
                return;
            }

            // Film Length Data
            FilmLengthController m_FilmLengthController = new FilmLengthController();
            // This overload also takes the length and returns one record. An Id of 0 is handled as
            // no match and clears both boxes.
            FilmLength filmLength = m_FilmLengthController.GetByFilmWidth(length, width, name, category, brand, pin);
            if (filmLength.Id != 0)
            {
                Original_roll_legth.Text = filmLength.Value.ToString();
                Material_number.Text = filmLength.Material_Number.ToString();
            }
            else
            {
                Original_roll_legth.Text = "";
                Material_number.Text = "";
            }
        }


        /// <summary>
        /// The roll picked in the stock list; null for a new roll.
        /// </summary>
        private FilmInventory selected_film_inventory = null;

        /// <summary>
        /// The stock grid is bound straight to the controller's list, and Save edits those same
        /// objects when a row is picked.
        /// </summary>
        private void PopulateFilmInventoryList()
        {
            FilmInventoryController m_FilmInventoryController = new FilmInventoryController();
            FilmInventoryList.ItemsSource = m_FilmInventoryController.GetAll(pin);
        }

        private void FilmInventory_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetFieldColors_FilmInventory();

            // A click that lands on no row leaves the form as it is.
            FilmInventory selected_film = FilmInventoryList.CurrentItem as FilmInventory;
            if (selected_film == null)
            {
                return;
            }

            // The picked object itself is kept, so Save changes it in place and Remove deletes it
            // by its Id.
            selected_film_inventory = selected_film;
            Film_brand.Text = selected_film.Brand;
            Film_category.Text = selected_film.Category;
            Film_name.Text = selected_film.Film_Name;
            Film_width.Text = selected_film.Film_width.ToString();
            Original_roll_legth.Text = selected_film.Original_roll_length.ToString();
            Film_inventory_units.Text = selected_film.Inventory_units.ToString();
            Box_number.Text = selected_film.Box_number;
            Material_number.Text = selected_film.Material_number;
            Lot_number.Text = selected_film.Lot_number;
            Roll_cost.Text = selected_film.Roll_cost.ToString();
            Sq_ft_inventory.Text = selected_film.Sqr_foot_of_inventory.ToString();
            Roll_cost_per.Text = selected_film.Price_per_sqr_foot.ToString();
        }

        private void New_Film_Inventory_Click(object sender, RoutedEventArgs e)
        {
            ResetFieldColors_FilmInventory();

            // Dropping the picked roll makes the next Save create a new record.
            selected_film_inventory = null;
            Film_brand.Text = "";
            Film_category.Text = "";
            Film_name.Text = "";
            Film_width.Text = "";
            Original_roll_legth.Text = "";
            Film_inventory_units.Text = "";
            Box_number.Text = "";
            Material_number.Text = "";
            Lot_number.Text = "";
            Roll_cost.Text = "";
            Sq_ft_inventory.Text = "";
            Roll_cost_per.Text = "";
        }

        private void Save_Film_Inventory_Click(object sender, RoutedEventArgs e)
        {
            ResetFieldColors_FilmInventory();

            // Every field is checked, so each bad one is coloured.
            double width, length, units, cost;
            // Name, lot and box number are checked as text. Width, length, units and cost must
            // parse as numbers of 0 or more. The parsed numbers are used only when every check
            // passes.
            bool m_error = !CheckFilmInventoryText(Film_name);
            m_error |= !CheckFilmInventoryText(Lot_number);
            m_error |= !CheckFilmInventoryText(Box_number);
            m_error |= !CheckFilmInventoryNumber(Film_width, out width);
            m_error |= !CheckFilmInventoryNumber(Original_roll_legth, out length);
            m_error |= !CheckFilmInventoryNumber(Film_inventory_units, out units);
            m_error |= !CheckFilmInventoryNumber(Roll_cost, out cost);

            if (m_error)
            {
                System.Windows.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_FIELD_ERROR));
                return;
            }

            // A picked roll keeps its ids, lock, remaining length and prices; a new roll is full.
            FilmInventory m_film = selected_film_inventory ?? new FilmInventory { Remaining_length = length };
            // Brand, category and material number are copied trimmed, without checks.
            m_film.Brand = Film_brand.Text.Trim();
            m_film.Category = Film_category.Text.Trim();
            m_film.Film_Name = Film_name.Text.Trim();
            m_film.Lot_number = Lot_number.Text.Trim();
            m_film.Box_number = Box_number.Text.Trim();
            m_film.Material_number = Material_number.Text.Trim();
            // The parsed numbers are stored, not the text, so "12.50" is saved as 12.5.
            m_film.Film_width = width;
            m_film.Original_roll_length = length;
            m_film.Inventory_units = units;
            m_film.Roll_cost = cost;

            FilmInventoryController m_FilmInventoryController = new FilmInventoryController();
            m_FilmInventoryController.AddUpdate(m_film, pin);

            // After saving, the grid is reloaded and the form cleared, which also forgets the
            // picked roll.
            PopulateFilmInventoryList();

            New_Film_Inventory_Click(sender, e);
        }

        /// <summary>
        /// The trimmed text must be 1 to 100 characters, the size of its column.
        /// </summary>
        private bool CheckFilmInventoryText(TextBox box)
        {
            if (box.Text.Trim() == "" || box.Text.Trim().Length > 100)
            {
                box.Background = Error_color;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The text must be a number of 0 or more.
        /// </summary>
        private bool CheckFilmInventoryNumber(TextBox box, out double value)
        {
            // TryParse uses the current culture, so the decimal separator follows the machine's
            // settings. "-1" parses but fails the range check. "abc" fails parsing and leaves
            // value at 0.
            if (!double.TryParse(box.Text.Trim(), out value) || value < 0)
            {
                box.Background = Error_color;
                return false;
            }
            return true;
        }

        private void Remove_Film_Inventory_Click(object sender, RoutedEventArgs e)
        {
            ResetFieldColors_FilmInventory();

            if (System.Windows.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_USER_CONFIRM_DELETE), LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_CONFIRM), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The picked roll, not the form text, decides which record is deleted.
                if (selected_film_inventory == null)
                {
                    System.Windows.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_NOTHING_SELECTED));
                    return;
                }

                FilmInventoryController m_FilmInventoryController = new FilmInventoryController();
                m_FilmInventoryController.Delete(selected_film_inventory.Id, pin);

                PopulateFilmInventoryList();

                New_Film_Inventory_Click(sender, e);
            }
        }

        /// <summary>
        /// Writes the stock with the stock list's columns, every value quoted.
        /// </summary>
        private void Export_Film_Inventory_Click(object sender, RoutedEventArgs e)
        {
            // The public properties of FilmInventory set both the header names and the value
            // order. A property added to the type therefore appears in the export.
            System.Reflection.PropertyInfo[] columns = typeof(FilmInventory).GetProperties();
            StringBuilder sb = new StringBuilder(string.Join(",", columns.Select(c => c.Name)) + "\n");
            foreach (FilmInventory m_film in new FilmInventoryController().GetAll(pin))
            {
                // Convert.ToString turns a null property into an empty string before CSVLine joins
                // the row.
                sb.Append(CacheLogController.CSVLine(columns.Select(c => Convert.ToString(c.GetValue(m_film)))) + "\n");
            }

            // The whole file is built before the dialog opens; cancelling discards it and nothing
            // is written.
            SaveFileDialog m_SaveFileDialog = new SaveFileDialog();
            m_SaveFileDialog.Filter = "CSV|*.csv";
            if (m_SaveFileDialog.ShowDialog() == true)
            {
                // WriteAllText replaces any existing file at the chosen path.
                System.IO.File.WriteAllText(m_SaveFileDialog.FileName, sb.ToString());
            }
        }

        private void ResetFieldColors_FilmInventory()
        {
            Film_inventory_units.Background = Brushes.White;
            Film_name.Background = Brushes.White;
            Box_number.Background = Brushes.White;
            Film_width.Background = Brushes.White;
            Original_roll_legth.Background = Brushes.White;
            Lot_number.Background = Brushes.White;
            Roll_cost.Background = Brushes.White;
        }
        #endregion

        #region Cut Log
        private void CutLog_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        
        /// <summary>
        /// Loads every cut record into the cut-log grid.
        /// </summary>
        private void PopulateCutLogList()
        {
            CacheLogController m_CacheLogController = new CacheLogController();
            List<CacheLog> cacheLogs = m_CacheLogController.GetAllCuts(pin);
            CutLogsList.ItemsSource = cacheLogs;
        }

        private void Export_Job_Cut_CSV_Click(object sender, RoutedEventArgs e)
        {
            CacheLogController m_CacheLogController = new CacheLogController();
            List<CacheLog> m_cacheLogs = m_CacheLogController.GetAllCuts(pin);

            // The header comes first and each record is prefixed with a newline, so the file has
            // no trailing newline.
            StringBuilder sb = new StringBuilder(CacheLogController.CSV_HEADER);

            foreach (CacheLog m_CacheLog in m_cacheLogs)
            {
                sb.Append("\n").Append(m_CacheLogController.CSVLine(m_CacheLog));
            }

            SaveFileDialog m_SaveFileDialog = new SaveFileDialog();
            // This dialog sets no file filter, so the name is used exactly as chosen.
            if (m_SaveFileDialog.ShowDialog() == true)
            {
                Console.WriteLine(m_SaveFileDialog.FileName);
                System.IO.File.WriteAllText(m_SaveFileDialog.FileName, sb.ToString());
            }
        }
        #endregion

        #region Rates
        private void Export_To_CSV_Click(object sender, RoutedEventArgs e)
        {
            // The rates tab's export button writes the same cut-log CSV as the cut-log tab.
            Export_Job_Cut_CSV_Click(sender, e);
        }

        private void PopulateRatesList()
        {
            // Loads all rates into the rates grid.
            RateController m_RateController = new RateController();
            List<Rate> Rates = m_RateController.GetAll(pin);
            RateList.ItemsSource = Rates;
        }

        private void Rate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void Rates_Film_Type_Loaded(object sender, RoutedEventArgs e)
        {
            List<string> m_film_types = new List<string>();
            (sender as ComboBox).ItemsSource = m_film_types;
            (sender as ComboBox).SelectedIndex = 0;
        }

        private void Rates_Car_Type_Loaded(object sender, RoutedEventArgs e)
        {
            List<string> m_car_types = new List<string>();
            (sender as ComboBox).ItemsSource = m_car_types;
            (sender as ComboBox).SelectedIndex = 0;
        }
        #endregion

        #region Job Report
        /// <summary>
        /// "All" is placed first and preselected. Create_JobReport passes the selected text to
        /// GetAllCuts as the user filter.
        /// </summary>
        private void Users_Loaded(object sender, RoutedEventArgs e)
        {
            UserController m_UserController = new UserController();
            List<User> users = m_UserController.GetAll(pin, false);

            List<string> users_list = new List<string>();
            users_list.Add("All");
            foreach (User user in users)
            {
                users_list.Add(user.Username);
            }

            (sender as ComboBox).ItemsSource = users_list;
            (sender as ComboBox).SelectedIndex = 0;
        }

        private void Vins_Loaded(object sender, RoutedEventArgs e)
        {
            CacheLogController m_CacheLogController = new CacheLogController();
            // The VIN list from the cut log gets "All" inserted at index 0, selected by default.
            // The job report reads it the same way as the user box.
            List<string> vins = m_CacheLogController.GetAllVINs(pin);
            vins.Insert(0, "All");

            (sender as ComboBox).ItemsSource = vins;
            (sender as ComboBox).SelectedIndex = 0;
        }

        private void JobReport_Today_Checked(object sender, RoutedEventArgs e)
        {
            // Both pickers get the current date and time, and the report receives them unchanged.
            JobReportFromDate.SelectedDate = DateTime.Now;
            JobReportToDate.SelectedDate = DateTime.Now;
        }

        private void JobReport_ThisWeek_Checked(object sender, RoutedEventArgs e)
        {
            // The week runs from Sunday midnight to the last millisecond of Saturday, taken from
            // GetStartOfWeek and GetEndOfWeek.
            JobReportFromDate.SelectedDate = GetStartOfWeek(DateTime.Now);
            JobReportToDate.SelectedDate = GetEndOfWeek(DateTime.Now);
        }

        private void JobReport_ThisMonth_Checked(object sender, RoutedEventArgs e)
        {
            DateTime m_DateTime = DateTime.Now;
            // The range runs from the first to the last day of the current month; DaysInMonth
            // gives 29 for February in a leap year.
            JobReportFromDate.SelectedDate = new DateTime(m_DateTime.Year, m_DateTime.Month, 1);
            JobReportToDate.SelectedDate = new DateTime(m_DateTime.Year, m_DateTime.Month, DateTime.DaysInMonth(m_DateTime.Year, m_DateTime.Month));
        }

        private void JobReport_LastMonth_Checked(object sender, RoutedEventArgs e)
        {
            // AddMonths(-1) clamps the day, so March 31 becomes the last day of February and
            // January becomes December of the previous year. Only the year and month are used
            // after that.
            DateTime m_DateTime = DateTime.Now.AddMonths(-1);
            JobReportFromDate.SelectedDate = new DateTime(m_DateTime.Year, m_DateTime.Month, 1);
            JobReportToDate.SelectedDate = new DateTime(m_DateTime.Year, m_DateTime.Month, DateTime.DaysInMonth(m_DateTime.Year, m_DateTime.Month));
        }

        private void Create_JobReport_Click(object sender, RoutedEventArgs e)
        {
            // One PDFCreator serves every attempt.
            PDFCreator m_PDFCreator = new PDFCreator();

            bool created = false;
            int attempts = 0;
            // Tries up to three passes to build and show the PDF without an exception. A failed
            // pass clears the file name, so the next pass writes to a new random path instead of
            // the same one.
            while (created == false && attempts++ < 3)
            {
                if (pdf_filename_displayed == "")
                {
                    // Twelve random characters plus a fixed suffix under the temp folder name the
                    // file, and later Creates reuse that name.
                    pdf_filename_displayed = System.IO.Path.GetTempPath() + RandomString(12) + "_j_r_.pdf";
                }

                try
                {
                    // The old report is released first, so the same path can be rewritten once the
                    // browser no longer holds it.
                    ReleasePDF(JobReport_Pdf, pdf_filename_displayed);

                    CustomerInfo m_CustomerInfo = new CustomerInfoController().Get(pin);
                    // Cut records are filtered by the selected user and VIN texts; an empty combo
                    // gives null for either.
                    List<CacheLog> m_CacheLogs = new CacheLogController().GetAllCuts(pin, JobReport_User.SelectedItem as string, JobReport_Vin.SelectedItem as string);

                    // An empty date picker falls back to now.
                    DateTime fromDate = JobReportFromDate.SelectedDate ?? DateTime.Now;
                    DateTime toDate = JobReportToDate.SelectedDate ?? DateTime.Now;
                    m_PDFCreator.CreateJobReportDocument(pdf_filename_displayed, "Job Report", m_CustomerInfo, fromDate, toDate, m_CacheLogs);

                    WebBrowser m_WebBrowser = new WebBrowser();
                    // The fragment after the path asks the PDF viewer to hide its toolbar and
                    // navigation pane.
                    m_WebBrowser.Navigate(new Uri(pdf_filename_displayed + "#toolbar=0&navpanes=0"));
                    JobReport_Pdf.Content = m_WebBrowser;

                    created = true;
                }
                catch (Exception m_Excep)
                {
                    // Exceptions are not logged. After three failures the name stays empty, so
                    // Save and Print then do nothing.
                    pdf_filename_displayed = "";
                }
            }
        }

        private void SavePDF_JobReport_Click(object sender, RoutedEventArgs e)
        {
            SavePDF(pdf_filename_displayed);
        }

        /// <summary>
        /// Copies a created report (an empty name: none yet) to the file the user chooses.
        /// </summary>
        private void SavePDF(string filename)
        {
            // The file name is tested first, so when no report exists the dialog never opens.
            SaveFileDialog m_SaveFileDialog = new SaveFileDialog();
            if (filename != "" && m_SaveFileDialog.ShowDialog() == true)
            {
                Console.WriteLine(m_SaveFileDialog.FileName);
                // Copy overwrites the chosen file. The temp file stays in place for the frame and
                // for later Creates.
                File.Copy(filename, m_SaveFileDialog.FileName, true);
            }
        }

        private void Print_JobReport_Click(object sender, RoutedEventArgs e)
        {
            PrintPDF(pdf_filename_displayed);
        }

        /// <summary>
        /// Hands a created report (an empty name: none yet) to the PDF program's print verb.
        /// </summary>
        private void PrintPDF(string filename)
        {
            try
            {
                if (filename != "")
                {
                    // UseShellExecute is needed for a verb. The print verb goes to whatever
                    // program is registered for the file type, and any failure, such as none being
                    // registered, is only written to the console.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filename) { Verb = "print", UseShellExecute = true });
                }
            }
            catch (Exception m_Excep)
            {
                Console.WriteLine(m_Excep.Message);
            }
        }

        #endregion

        #region Film Inventory Report
        private void CreateReport_FilmInventory_Click(object sender, RoutedEventArgs e)
        {
            // The lambda runs inside CreatePDF's try, so errors while fetching stock or customer
            // data are caught there too. The checkbox decides whether box numbers go into the
            // report.
            pdf_filename_film_inventory = CreatePDF(FilmInventory_Pdf, pdf_filename_film_inventory, filename =>
                new PDFCreator().CreateFilmInventoryDocument(filename, "Film Inventory Report", new CustomerInfoController().Get(pin),
                    new FilmInventoryController().GetAll(pin), Film_inventory_include_box_number.IsChecked == true));
        }
        private void SavePDF_FilmInventory_Click(object sender, RoutedEventArgs e)
        {
            SavePDF(pdf_filename_film_inventory);
        }

        private void Print_FilmInventory_Click(object sender, RoutedEventArgs e)
        {
            PrintPDF(pdf_filename_film_inventory);
        }

        #endregion

        #region Film Consumption Report
        private void FilmConsumption_Today_Checked(object sender, RoutedEventArgs e)
        {
            // Sets both consumption pickers to now, as the job report's Today button does; the
            // other range buttons below mirror the job report's too.
            FilmConsumptionFromDate.SelectedDate = DateTime.Now;
            FilmConsumptionToDate.SelectedDate = DateTime.Now;
        }

        private void FilmConsumption_ThisWeek_Checked(object sender, RoutedEventArgs e)
        {
            FilmConsumptionFromDate.SelectedDate = GetStartOfWeek(DateTime.Now);
            FilmConsumptionToDate.SelectedDate = GetEndOfWeek(DateTime.Now);
        }

        private void FilmConsumption_ThisMonth_Checked(object sender, RoutedEventArgs e)
        {
            DateTime m_DateTime = DateTime.Now;
            FilmConsumptionFromDate.SelectedDate = new DateTime(m_DateTime.Year, m_DateTime.Month, 1);
            FilmConsumptionToDate.SelectedDate = new DateTime(m_DateTime.Year, m_DateTime.Month, DateTime.DaysInMonth(m_DateTime.Year, m_DateTime.Month));
        }

        private void FilmConsumption_LastMonth_Checked(object sender, RoutedEventArgs e)
        {
            DateTime m_DateTime = DateTime.Now.AddMonths(-1);
            FilmConsumptionFromDate.SelectedDate = new DateTime(m_DateTime.Year, m_DateTime.Month, 1);
            FilmConsumptionToDate.SelectedDate = new DateTime(m_DateTime.Year, m_DateTime.Month, DateTime.DaysInMonth(m_DateTime.Year, m_DateTime.Month));
        }

        /// <summary>
        /// Every cut record and the chosen date range go to the PDF writer. The returned name
        /// replaces the stored one and becomes "" on failure.
        /// </summary>
        private void Create_FilmConsumption_Click(object sender, RoutedEventArgs e)
        {
            // Empty date pickers fall back to today, as in the job report.
            pdf_filename_film_consumption = CreatePDF(FilmConsumption_Pdf, pdf_filename_film_consumption, filename =>
                new PDFCreator().CreateFilmConsumptionDocument(filename, "Film Consumption Report", new CustomerInfoController().Get(pin),
                    FilmConsumptionFromDate.SelectedDate ?? DateTime.Now, FilmConsumptionToDate.SelectedDate ?? DateTime.Now, new CacheLogController().GetAllCuts(pin)));
        }

        private void SavePDF_FilmConsumption_Click(object sender, RoutedEventArgs e)
        {
            SavePDF(pdf_filename_film_consumption);
        }

        private void Print_FilmConsumption_Click(object sender, RoutedEventArgs e)
        {
            PrintPDF(pdf_filename_film_consumption);
        }

        #endregion

        public static DateTime GetStartOfWeek(DateTime dt)
        {
            // DayOfWeek counts Sunday as 0, so subtracting it goes back to Sunday; a Wednesday (3)
            // goes back 3 days. The time is then set to midnight.
            DateTime m_DateTime = dt.Subtract(TimeSpan.FromDays((int)dt.DayOfWeek));
            return new DateTime(m_DateTime.Year, m_DateTime.Month, m_DateTime.Day, 0, 0, 0, 0); ;
        }

        public static DateTime GetEndOfWeek(DateTime dt)
        {
            // The result is six days after that Sunday at 23:59:59.999, the last millisecond of
            // Saturday.
            DateTime m_DateTime = GetStartOfWeek(DateTime.Now).AddDays(6);
            return new DateTime(m_DateTime.Year, m_DateTime.Month, m_DateTime.Day, 23, 59, 59, 999);
        }

        /// <summary>
        /// One shared generator is used, so calls in quick succession do not start again from the
        /// same time-based seed.
        /// </summary>
        private static Random random = new Random();
        public static string RandomString(int length)
        {
            // Each of the length positions takes a character at a random index into these 36
            // symbols. Twelve positions give 36^12, about 4.7e18, possible names, so temp files
            // rarely collide.
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Writes a report with create and shows it in its tab's frame, as the job report is
        /// shown: the frame's previous report is released and its file written again (a new temp
        /// file the first time). Returns the file's name, or "" when the report could not be
        /// written, so that the next Create starts a new file.
        /// </summary>
        private string CreatePDF(Frame frame, string filename, Action<string> create)
        {
            try
            {
                // With an empty name nothing is released. Otherwise the old file is deleted and
                // then written again under the same name.
                ReleasePDF(frame, filename);
                if (filename == "")
                {
                    filename = System.IO.Path.GetTempPath() + RandomString(12) + "_r_.pdf";
                }
                // create writes the PDF at filename. An exception from it, or from setting up the
                // browser, lands in the catch, which returns "".
                create(filename);

                WebBrowser m_WebBrowser = new WebBrowser();
                m_WebBrowser.Navigate(new Uri(filename + "#toolbar=0&navpanes=0"));
                frame.Content = m_WebBrowser;
                return filename;
            }
            catch (Exception m_Excep)
            {
                Console.WriteLine(m_Excep.Message);
                return "";
            }
        }

        /// <summary>
        /// Deletes the temp PDF shown in a report tab's frame. The embedded browser holds the file
        /// open, so it has to be disposed and detached from the frame before File.Delete can
        /// succeed. Any failure is only written to the console, so a file that is still locked
        /// never stops the caller from going on.
        /// </summary>
        private void ReleasePDF(Frame frame, string filename)
        {
            // An empty name means no report file has been created yet.
            if (filename != "")
            {
                try
                {
                    // If the file is already gone, the release is skipped and the frame's content
                    // stays in place.
                    if (File.Exists(filename))
                    {
                        (frame.Content as WebBrowser).Dispose();
                        frame.Content = null;
                        GC.Collect(); //force garbage collection, since it appears to not be disposing properly
                        // Waiting for finalizers and collecting again lets objects freed by those
                        // finalizers be reclaimed before the delete.
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                        File.Delete(filename);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }


        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Each report tab's temp file is released and deleted as the window closes.
            ReleasePDF(JobReport_Pdf, pdf_filename_displayed);
            ReleasePDF(FilmInventory_Pdf, pdf_filename_film_inventory);
            ReleasePDF(FilmConsumption_Pdf, pdf_filename_film_consumption);

            // The printed-file name must be non-empty and its file must exist before it is
            // deleted.
            if (pdf_filename_printed != "" && File.Exists(pdf_filename_printed))
            {
                File.Delete(pdf_filename_printed);
            }
        }
    }
}
