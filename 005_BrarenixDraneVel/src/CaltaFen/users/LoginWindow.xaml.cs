/*
 * Shows a login dialog that checks a chosen local user and password through UserController, then
 * either opens the database window or records a film cut. In "local_db" mode, or when the
 * manager's tracking/reporting flag is not 1, the cut rows are collapsed and only the login is
 * used. Otherwise the constructor refreshes film inventory and rates, and the combo boxes are
 * filled in the order film, lot, box. Scans and selection changes refill the later boxes from the
 * earlier ones. A completed cut locks the chosen stock on the server and hands a CacheLog to the
 * manager, and closing the window unlocks any stock id still held in remote_film_id.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using ClrInterface;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Text;
using System;
using Brarenix.DraneVel.Common;


namespace Brarenix.DraneVel.CaltaFen.users
{
    public partial class LoginWindow : Window
    {



        /// <summary>
        /// These fields are static, so every LoginWindow shares them, and each constructor call
        /// overwrites the values the other instances see.
        /// </summary>
        private static String pin = "";
        private static String msn = "";
        private static String url = "";
        private static String type = "";
        private static CaltaFenManager tcManager = null;
        /// <summary>
        /// Set true as soon as the password is accepted, before the cut data is checked, so it can
        /// be true while the window stays open after a validation failure.
        /// </summary>
        public Boolean login_success = false;
        private String parentWnd = "";

        /// <summary>
        /// Filled only in tracking mode by the constructor; the film, lot and box lists, the scan
        /// lookup and the cut lookup all read from this list.
        /// </summary>
        List<FilmInventory> filmInventory = new List<FilmInventory>();
        List<Rate> rates = new List<Rate>();

        IBrarenixGenericCallback genericCallback;
        /// <summary>
        /// True while a scan is applying its own selections; it makes the loaders skip the
        /// empty-value refills that selection-change events trigger.
        /// </summary>
        private bool is_scanning;
        /// <summary>
        /// Id of the server-side stock that this window has locked, or 0 when none is held;
        /// Window_Closing unlocks any non-zero id that remains.
        /// </summary>
        private int remote_film_id;


        public LoginWindow(CaltaFenManager tcManager_in, IBrarenixGenericCallback genericCallback_in, String parentWnd_in, String pin_in, String msn_in, String url_in, String type_in)
        {
            tcManager = tcManager_in;
            genericCallback = genericCallback_in;
            parentWnd = parentWnd_in;
            pin = pin_in;
            url = url_in;
            msn = msn_in;
            type = type_in;
            InitializeComponent();

            // In "local_db" mode the window is a plain login, so the cut rows are hidden and no
            // inventory or rates are loaded.
            if (type == "local_db") {
                hideCutFields();
                return;
            } else {
                if (tcManager.Tracking_Reporting() == 1)
                {
                    // The refresh runs before the local reads below, so the controllers return
                    // inventory and rates after the update.
                    tcManager.UpdateFilmInvetoryAndRates();
                    FilmInventoryController fic = new FilmInventoryController();
                    filmInventory = fic.GetAll(pin);
                    RateController rc = new RateController();
                    rates = rc.GetAll(pin);
                    // Order matters: LoadFilms selects the first film so Film.Text holds a value
                    // for the lot list, and the lot list then sets Lot_number.Text for the box
                    // list.
                    LoadFilms();
                    LoadLotNumbers("", Film.Text);
                    LoadBoxNumbers("", Lot_number.Text);
                    LoadVins();
                    LoadOrderNumbers();
                    LoadRates();
                    LoadReason();
                    Reason_Label.Foreground = Brushes.Gray;
                }
                else {
                    hideCutFields();
                }
            
            }
            // Localize string
            LoginButton.Content = LocalizationManager.Instance.LocalizeString(Properties.Resources.OK);
        }



        /// <summary>
        /// Collapses all eighteen cutter rows to zero height and shrinks the window to 165 so that
        /// only the login fields remain visible.
        /// </summary>
        private void hideCutFields()
        {
            Height = 165;
            cutter_row1.Height = new GridLength(0);
            cutter_row2.Height = new GridLength(0);
            cutter_row3.Height = new GridLength(0);
            cutter_row4.Height = new GridLength(0);
            cutter_row5.Height = new GridLength(0);
            cutter_row6.Height = new GridLength(0);
            cutter_row7.Height = new GridLength(0);
            cutter_row8.Height = new GridLength(0);
            cutter_row9.Height = new GridLength(0);
            cutter_row10.Height = new GridLength(0);
            cutter_row11.Height = new GridLength(0);
            cutter_row12.Height = new GridLength(0);
            cutter_row13.Height = new GridLength(0);
            cutter_row14.Height = new GridLength(0);
            cutter_row15.Height = new GridLength(0);
            cutter_row16.Height = new GridLength(0);
            cutter_row17.Height = new GridLength(0);
            cutter_row18.Height = new GridLength(0);
        }

        /// <summary>
        /// Pressing Return submits exactly as the OK button does.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Login_Click(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Puts a blank entry first and selects it, followed by every username that GetAll returns
        /// for this pin with false as its second argument.
        /// </summary>
        private void Local_Users_Loaded(object sender, RoutedEventArgs e)
        {
            UserController userController = new UserController();
            List<String> uList = new List<String>();
            uList.Add("");
            foreach (User u in userController.GetAll(pin, false))
            {
                uList.Add(u.Username);
            }
            (sender as ComboBox).ItemsSource = uList;
            (sender as ComboBox).SelectedIndex = 0;
        }

        /// <summary>
        /// Clears earlier yellow highlights, checks the credentials, then either opens the database
        /// window or validates and records a cut; every return before the final Close leaves the
        /// window open for correction.
        /// </summary>
        private void Login_Click(object sender, RoutedEventArgs e)
        {
            Vin.Background = Brushes.White;
            Reason.Background = Brushes.White;
            Order_number.Background = Brushes.White;
            Film.Background = Brushes.White;
            Lot_number.Background = Brushes.White;
            Box_number.Background = Brushes.White;
            // With the default blank entry still selected, an empty username is passed to Login.
            String username = Username.SelectedItem.ToString();
            String password = Password.Password.Trim();
            UserController u = new UserController();
            if(u.Login(username, password, pin, msn, url)) {
                login_success = true;



                // Admin rights are given only for a Role of exactly "Admin"; the login window
                // closes before the database window is opened.
                if (type == "local_db")
                {
                    User logged_in_user = u.GetByUser(username, pin);
                    Boolean is_admin = false;
                    if (logged_in_user.Role == "Admin")
                    {
                        is_admin = true;
                    }
                    Close();
                    OpenDatabaseWindow(logged_in_user, is_admin);
                }
                else {
                // The log always carries the remote id of the logged-in user; when tracking is off
                // it is the only field set before the log reaches SetCacheLog.
                User logged_in_user = u.GetByUser(username, pin);
                    Boolean hasError = false;
                    CacheLog cacheLog = new CacheLog();
                    Vehicle vehicle = new Vehicle();
                    StringBuilder sb = new StringBuilder("Cut");
                    sb.Append(": ");
                    cacheLog.User_Remote_id = logged_in_user.Remote_Id;

                    if (tcManager.Tracking_Reporting() == 1)
                    {

                        // Empty fields are marked yellow and collected in hasError so all of them
                        // show at once, whereas an over-long value stops at once with its own
                        // message.
                        if (Film.Text == "")
                        {
                            Film.Background = Brushes.Yellow;
                            hasError = true;
                        }
                        cacheLog.FilmName = Film.Text;

                        if (Lot_number.Text == "")
                        {
                            Lot_number.Background = Brushes.Yellow;
                            hasError = true;
                        }
                        cacheLog.LotNumber = Lot_number.Text;

                        if (Box_number.Text == "")
                        {
                            Box_number.Background = Brushes.Yellow;
                            hasError = true;
                        }
                        cacheLog.BoxNumber = Box_number.Text;

                        if (Vin.Text == "")
                        {
                            Vin.Background = Brushes.Yellow;
                            hasError = true;
                        }
                        else
                        {
                            // VIN and order number are capped at 60 characters and the reason at
                            // 200; a 61-character VIN is rejected here even though it is filled
                            // in.
                            if (Vin.Text.Length > 60)
                            {
                                Vin.Background = Brushes.Yellow;
                                System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_CUT_VIN_TO_LONG));
                                return;
                            }
                            cacheLog.VIN = Vin.Text;
                        }

                        if (Order_number.Text == "")
                        {
                            Order_number.Background = Brushes.Yellow;
                            // Besides Background, the system window brush inside the control's own
                            // resources is set to yellow, so parts of its template drawn with that
                            // brush turn yellow as well.
                            Order_number.Resources[SystemColors.WindowBrushKey] = Brushes.Yellow;
                            hasError = true;
                        }
                        else
                        {
                            if (Order_number.Text.Length > 60)
                            {
                                Order_number.Background = Brushes.Yellow;
                                System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_CUT_ORDER_NUMBER_TO_LONG));
                                return;
                            }
                            cacheLog.OrderNumber = Order_number.Text;
                        }
                         

                        // A reason is required only for a recut, that is when New cut is not
                        // checked.
                        if (New_cut.IsChecked == false)
                        {
                            if (Reason.Text == "")
                            {
                                Reason.Background = Brushes.Yellow;
                                hasError = true;
                            }
                            else
                            {
                                if (Reason.Text.Length > 200)
                                {
                                    Reason.Background = Brushes.Yellow;
                                    System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_CUT_REASON_TO_LONG));
                                    return;
                                }
                                cacheLog.Reason = Reason.Text;
                            }
                        }


                        if (hasError)
                        {
                            System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_MISSING_DATA));
                            return;
                        }

                        remote_film_id = 0;
                        // Stock is matched by lot and box only, not by film name; the first
                        // matching row supplies material, brand, category, width, price and remote
                        // id.
                        foreach (FilmInventory fi in filmInventory)
                        {
                            if (fi.Lot_number == Lot_number.Text && fi.Box_number == Box_number.Text)
                            {
                                cacheLog.MaterialNumber = fi.Material_number;
                                cacheLog.FilmBrand = fi.Brand;
                                cacheLog.FilmType = fi.Category;
                                cacheLog.FilmWidth = fi.Film_width;
                                cacheLog.Price_per_sq_ft = fi.Price_per_sqr_foot;
                                cacheLog.Remote_film_inventory_id = fi.Remote_Id;
                                remote_film_id = fi.Remote_Id;
                                // A matching row without a material number counts as missing film,
                                // and the id is cleared before any lock is taken.
                                if (fi.Material_number == "")
                                {
                                    System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_MISSING_FILM));
                                    remote_film_id = 0;
                                    return;
                                }
                                break;
                            }
                        }
                        // The value is still 0 when no row matched, because it is cleared before
                        // the search.
                        if (remote_film_id == 0)
                        {
                            System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_MISSING_FILM));
                            return;
                        }


                        FilmInventoryController fic2 = new FilmInventoryController();
                        try
                        {
                            // Stock is locked on the server before the cut so that other stations
                            // cannot use it. If the lock fails the id is cleared, so closing does
                            // not unlock a roll this station does not hold.
                            if (!fic2.RemoteLock(remote_film_id, tcManager.Get_Remote_URL(), msn, pin))
                            {
                                System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_FILM_LOCK_FAILED));
                                remote_film_id = 0;
                                return;
                            }
                        }
                        catch (VehicleException ve)
                        {
                            System.Windows.Forms.MessageBox.Show(ve.Message);
                            remote_film_id = 0;
                            return;
                        }


                        // The rate is picked by comparing the Rate box text with each car type; if
                        // none matches, the rate fields of the log keep their defaults.
                        foreach (Rate ra in rates)
                        {
                            if (Rate.Text == ra.Car_Type)
                            {
                                cacheLog.Revenue = ra.Revenue;
                                cacheLog.FlagRate = ra.Flag_rate;
                                cacheLog.CarType = ra.Car_Type;
                                cacheLog.RateFilmType = ra.Film_Type;
                                break;
                            }
                        }


                        if (New_cut.IsChecked == false)
                        {
                            cacheLog.Is_New_Cut = false;
                            cacheLog.Reason = Reason.Text;
                        }
                        else {
                            cacheLog.Is_New_Cut = true;
                        }

                        VehicleController vc = new VehicleController();
                        // A current vehicle id of 0 means no vehicle, so a placeholder name is
                        // used instead of a lookup.
                        if (tcManager.Current_Vehicle_Id() != 0) {
                            vehicle = vc.GetById(tcManager.Current_Vehicle_Id(), true, pin);
                            sb.Append(vehicle.DisplayName);
                        } else {
                            vehicle.UniqueName = "unknown design";
                            sb.Append("unknown design");
                        }
                    }

                    // In tracking mode this is reached only after validation, the stock lookup and
                    // a successful lock; without tracking it is reached right after login.
                    tcManager.SetCacheLog(cacheLog);

                    // Cleared before Close so that Window_Closing does not unlock the stock this
                    // cut has just used; the server lock is left in place.
                    remote_film_id = 0;
                    Close();
                }

            } else {
                // A rejected login leaves the window open and login_success unchanged.
                System.Windows.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_INVALID_USER_PASS));
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
 
        /// <summary>
        /// Hands the parent window name and callback given to the constructor on to the manager,
        /// together with the user and admin flag.
        /// </summary>
        public void OpenDatabaseWindow(User user, Boolean is_admin)
        {
            tcManager.OpenDatabaseWindow(parentWnd, genericCallback, user, is_admin);
        }

        /// <summary>
        /// Lists each unlocked film name once, in inventory order, and selects the first; unlike
        /// the lot and box lists it has no blank entry.
        /// </summary>
        private void LoadFilms() {

            if (!is_scanning)
            {
                List<String> films = new List<String>();
                foreach (FilmInventory fi in filmInventory)
                {
                    if (!fi.Is_locked && !films.Contains(fi.Film_Name))
                    {
                        films.Add(fi.Film_Name);
                    }

                }
                Film.ItemsSource = films;
                Film.SelectedIndex = 0;

            }
        }

        /// <summary>
        /// Lists each unlocked lot of the given film once behind a blank entry at index 0, and
        /// selects the entry equal to value; it runs unless a scan is active and value is empty.
        /// </summary>
        private void LoadLotNumbers(String value, String film_name)
        {
            if (!is_scanning || value != "")
            {
                // c is the index the next added lot will get, starting at 1 because index 0 holds
                // the blank entry.
                int c = 1;
                int si = 0;
                List<String> lot_numbers = new List<String>();
                lot_numbers.Add("");
                foreach (FilmInventory fi in filmInventory)
                {
                    if (!fi.Is_locked && film_name == fi.Film_Name && !lot_numbers.Contains(fi.Lot_number))
                    {
                        lot_numbers.Add(fi.Lot_number);
                        if (value == fi.Lot_number)
                        {
                            si = c;
                        }
                        ++c;
                    }

                }
                // With exactly one real lot the list has Count 2 and that lot is selected even
                // when value is empty, e.g. blank plus "L7" gives index 1.
                if (lot_numbers.Count == 2)
                {
                    si = 1;
                }
                Lot_number.ItemsSource = lot_numbers;
                Lot_number.SelectedIndex = si;
            }
        }

        /// <summary>
        /// Follows the same pattern as LoadLotNumbers, filtered by both the selected film and the
        /// given lot.
        /// </summary>
        private void LoadBoxNumbers(String value, String lot_number)
        {

            if (!is_scanning || value != "")
            {
                // The film comes from the current Film selection rather than from an argument, so
                // Film must already hold the intended film.
                String film_name = (Film.SelectedItem as string);
                int c = 1;
                int si = 0;
                List<String> box_numbers = new List<String>();
                box_numbers.Add("");
                foreach (FilmInventory fi in filmInventory)
                {
                    if (!fi.Is_locked && film_name == fi.Film_Name && lot_number == fi.Lot_number && !box_numbers.Contains(fi.Box_number))
                    {
                        box_numbers.Add(fi.Box_number);
                        if (value == fi.Box_number)
                        {
                            si = c;
                        }
                        ++c;
                    }

                }
                if (box_numbers.Count == 2)
                {
                    si = 1;
                }
                Box_number.ItemsSource = box_numbers;
                Box_number.SelectedIndex = si;
            }
        }

        /// <summary>
        /// Offers the VINs stored in earlier cut logs for this pin, so earlier values can be picked
        /// again.
        /// </summary>
        private void LoadVins()
        {
            CacheLogController clc = new CacheLogController();
            List<String> Vins = clc.GetAllVINs(pin);
            Vin.ItemsSource = Vins;
        }

        /// <summary>
        /// Offers the order numbers stored in earlier cut logs for this pin.
        /// </summary>
        private void LoadOrderNumbers()
        {
            CacheLogController clc = new CacheLogController();
            List<String> OrderNumbers = clc.GetAllOrderNumbers(pin);
            Order_number.ItemsSource = OrderNumbers;
        }

        /// <summary>
        /// One entry per rate, duplicates kept, first one selected; Login_Click later finds the
        /// rate by matching this text against Car_Type.
        /// </summary>
        private void LoadRates() {
            List<String> list_rates = new List<String>();
            foreach (Rate r in rates)
            {
                
                list_rates.Add(r.Car_Type);
            }
            Rate.ItemsSource = list_rates;
            Rate.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills eleven localized recut reasons; no entry is preselected.
        /// </summary>
        private void LoadReason()
        {
            List<String> reasons = new List<String>();
            reasons.Add(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RECUT_REASON_1));
            reasons.Add(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RECUT_REASON_2));
            reasons.Add(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RECUT_REASON_3));
            reasons.Add(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RECUT_REASON_4));
            reasons.Add(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RECUT_REASON_5));
            reasons.Add(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RECUT_REASON_6));
            reasons.Add(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RECUT_REASON_7));
            reasons.Add(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RECUT_REASON_8));
            reasons.Add(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RECUT_REASON_9));
            reasons.Add(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RECUT_REASON_10));
            reasons.Add(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_RECUT_REASON_11));
            Reason.ItemsSource = reasons;
        }

        /// <summary>
        /// Enables the reason box only for a recut, when New cut is unchecked, and shows its label
        /// grey or black to match.
        /// </summary>
        private void Recut_Click(object sender, RoutedEventArgs e) {
            if(New_cut.IsChecked == true) {
                Reason.IsEnabled = false;
                Reason_Label.IsEnabled = false;
                Reason_Label.Foreground = Brushes.Gray;
            }else{
                Reason.IsEnabled = true;
                Reason_Label.IsEnabled = false;
                Reason_Label.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Reads the scanned code when the scan field loses focus, then selects the matching film,
        /// lot and box from unlocked inventory; an empty or blank code does nothing.
        /// </summary>
        private void Scan_film_LostFocus(object sender, RoutedEventArgs e)
        {
            String scanned_code = Scan_film.Text.Trim();
            if (scanned_code != "")
            {
                is_scanning = true;
                Boolean found = false;
                Boolean material_search = true;
                // Substring(0, 1) is safe here because scanned_code is not empty after the check
                // above.
                String firstChar = scanned_code.Substring(0, 1);
                int n;
                bool isNumeric = int.TryParse(firstChar, out n);
                String lot_number = "";
                String box_number = "";

                // After a leading "P" the rest is a material number, and the field is rewritten to
                // it.
                if (firstChar == "P")
                {
                    Scan_film.Text = scanned_code.Substring(1);
                }
                else if (isNumeric && scanned_code.Length < 11)
                {
                    Scan_film.Text = scanned_code;
                }
                else
                {

                    // Any other code loses its first character and is read as lot and box.
                    material_search = false;
                    String[] v = scanned_code.Substring(1).Split(' ');
                    // With spaces, the first part is the lot and the last non-empty part the box:
                    // "L123  45" gives "123", "", "45", so lot "123" and box "45".
                    if (v.Length > 1)
                    {
                        lot_number = v[0];
                        box_number = "";
                        foreach (String vp in v)
                        {
                            if (vp != "")
                            {
                                box_number = vp;
                            }
                        }
                    }
                    else
                    {
                        // Without spaces, the first ten characters form the lot and the rest the
                        // box, e.g. "X1234567890AB" gives lot "1234567890" and box "AB"; a shorter
                        // value becomes the lot with an empty box.
                        String vp = scanned_code.Substring(1);
                        lot_number = vp.Length >= 10 ? vp.Substring(0, 10) : vp;
                        box_number = vp.Length >= 10 ? vp.Substring(10) : "";
                    }
                }


                // The loop does not stop at a match, so when several rows match, the selections
                // made for the last one remain.
                foreach (FilmInventory fi in filmInventory)
                {
                    if (!fi.Is_locked)
                    {
                        if (material_search)
                        {
                            if (fi.Material_number == Scan_film.Text)
                            {
                                int c_film_index = 0;
                                foreach (Object film in Film.ItemsSource)
                                {
                                    if ((String)film == fi.Film_Name)
                                    {
                                        Film.SelectedIndex = c_film_index;
                                        found = true;
                                        break;
                                    }
                                    ++c_film_index;
                                }
                                // Cleared before reloading so that these empty-value calls
                                // actually run and the lot and box lists follow the film just
                                // selected.
                                is_scanning = false;
                                LoadLotNumbers("", Film.Text);
                                LoadBoxNumbers("", Lot_number.Text);
                            }
                        }
                        else if (fi.Lot_number == lot_number && fi.Box_number == box_number)
                        {
                            int c_film_index = 0;
                            foreach (Object film in Film.ItemsSource)
                            {
                                if ((String)film == fi.Film_Name)
                                {
                                    Film.SelectedIndex = c_film_index;
                                    found = true;
                                    break;
                                }
                                ++c_film_index;
                            }
                            // These calls run while is_scanning is still true because their values
                            // are non-empty, whereas the Film change event fired above passes an
                            // empty value and is skipped.
                            LoadLotNumbers(fi.Lot_number, Film.Text);
                            LoadBoxNumbers(fi.Box_number, Lot_number.Text);

                        }
                    }

                }
                // found is set only when a matching row's film is present in the Film list.
                if (!found)
                {
                    System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Brarenix.DraneVel.Properties.Resources.CALTAFEN_FILM_DOES_NOT_EXIST));
                }
                is_scanning = false;
            }
        }



        /// <summary>
        /// Refills the lot list for the newly selected film; any exception, such as a null from a
        /// sender that is not a ComboBox, is written to the console rather than raised.
        /// </summary>
        private void Film_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            try
            {
                String film_name = (sender as ComboBox).SelectedItem as string;
                LoadLotNumbers("", film_name);
            } catch (Exception e){
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Refills the box list for the newly selected lot, handling exceptions the same way as
        /// Film_Changed.
        /// </summary>
        private void Lot_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            try
            {
                String lot_number = (sender as ComboBox).SelectedItem as string;
                LoadBoxNumbers("", lot_number);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Releases the server lock while an id is still held; on a VehicleException the id is
        /// cleared and the window closes anyway.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (remote_film_id != 0)
            {
                try
                {
                    FilmInventoryController fic = new FilmInventoryController();
                    fic.RemoteUnLock(remote_film_id, tcManager.Get_Remote_URL(), msn, pin);
                }
                catch (VehicleException)
                {
                    remote_film_id = 0;
                }
            }
        }
    }
}
