/*
 * Serves as the host's entry point for vehicle template work. The host sends a ClrActionEvent
 * whose first input string names an action, and ProcessEvent dispatches on it. The actions set up
 * licensing and the local vehicle database, list libraries down to trims, load a design file,
 * match opened files against the database, save custom designs, gate and log cuts, and shut down.
 * Most state lives in static fields that every call shares, such as the connection details, the
 * download flags, the selection and the vehicle on the canvas. "Initialize" has to run first. For
 * non-corporate setups it starts ImportData on a background thread, and other actions read
 * is_db_downloading to refuse work until the database part of that import has finished.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;

using ClrInterface;
using Brarenix.DraneVel.Common;
using Brarenix.DraneVel.Properties;
using Brarenix.DraneVel.CaltaFen.vehicles;
using Brarenix.DraneVel.CaltaFen.users;

using System.Threading;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

using System.Web;
using System.Web.Script.Serialization;
using System.Net;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Discovery;
using System.Globalization;


namespace Brarenix.DraneVel.CaltaFen
{
    /// <summary>
    /// Caltafen Singleton class to manage vehicle templates (Singleton)
    /// </summary>
    public class CaltaFenManager
    {   
        /// <summary>
        /// Built on the first read of Instance; Lazy&lt;T&gt; in its default mode creates the value
        /// once even when several threads ask at the same time. Most fields below are static, so
        /// every instance of the class shares them; only utc_hour_diff and viewing_alternate_file
        /// belong to the instance.
        /// </summary>
        private static readonly Lazy<CaltaFenManager> lazyInstance = new Lazy<CaltaFenManager>(() => new CaltaFenManager());

        public static CaltaFenManager Instance
        {
            get { return lazyInstance.Value; }
        }

        //Variables
        public static string url = "";
        /// <summary>
        /// Server domain worked out from url during Initialize and passed to
        /// Connection.CheckForInternetConnection before each download attempt.
        /// </summary>
        public static string domain = "";
        /// <summary>
        /// Machine serial sent with the server requests below. For corporate setups, Initialize
        /// replaces it with the PIN stripped of '#' characters.
        /// </summary>
        public static string msn = "";
        /// <summary>
        /// NO_PIN marks that no PIN is set. It stays when inData[4] is empty or looks like a url,
        /// and Initialize puts it back after a corporate PIN moves into msn. When is_trial is
        /// false, pin is also used as the local database password in place of the default one.
        /// </summary>
        public static string pin = "NO_PIN";

        /// <summary>
        /// Set when Initialize gets a corporate flag of "1". Corporate setups open the database
        /// builder window instead of importing, and they skip the user, film, notes, checksum and
        /// log pushes that the import otherwise does.
        /// </summary>
        public static Boolean is_corp = false;
        /// <summary>
        /// Starts true and is cleared only when Initialize gets "1" in the trial slot. While it is
        /// true, the default password from Connection is used for the local database and LogCut
        /// records nothing.
        /// </summary>
        public static Boolean is_trial = true;
        /// <summary>
        /// Set once Initialize has connected, and cleared when the import throws a
        /// VehicleException. The Library listing returns false while it is false.
        /// </summary>
        public static Boolean is_active = false;
        /// <summary>
        /// True for the whole import, both database and files. While it is set, LoadDesign reports
        /// DOWNLOADING instead of fetching a missing design file itself.
        /// </summary>
        public static Boolean is_downloading = false;
        /// <summary>
        /// True only until the database part of the import is done (part one, plus users and film
        /// data for licensed setups). Listing, saving, cut logging, and the login, log and database
        /// windows all refuse to run while it is set.
        /// </summary>
        public static Boolean is_db_downloading = false;
        /// <summary>
        /// Starts true so ShutDown returns at once when no import ever ran. Initialize clears it
        /// before starting an import, and the import's finally block sets it back.
        /// </summary>
        public static Boolean is_init_complete = true;

        /// <summary>
        /// Value returned by the user import. When it equals 1, PreCut on a licensed setup asks for
        /// a login, with box and lot numbers, before allowing a cut.
        /// </summary>
        public static int tracking_reporting = 0;
        /// <summary>
        /// Host window handle string from Initialize. It is used to parent the corporate database
        /// window and the design picker opened by LoadDesign.
        /// </summary>
        public static String parentWindow = "";
        /// <summary>
        /// Id of the vehicle whose design was last loaded, or last matched on open. A value of 0
        /// means none: the notes window does not open and a cut is logged as an unknown design. The
        /// pattern status action also treats -1 as having no vehicle.
        /// </summary>
        public static int canvas_vehicle_id = 0;
        /// <summary>
        /// Result of the first import step. LoadDesign reads its pending Downloads to tell whether
        /// a file is still on its way, ShutDown uses its Load_count, and the pattern status action
        /// reads HasPatternStatus.
        /// </summary>
        private static VehicleAddResult importResult = new VehicleAddResult();

        /// <summary>
        /// Log entry being built for the next activity. LoadDesign and a matched OpenFile start a
        /// fresh one, LogCut fills it, and LogActivity sends or stores it; SetCacheLog lets outside
        /// code replace it.
        /// </summary>
        public static CacheLog cutLog = new CacheLog(); //cutlog string   

        /// <summary>
        /// Set after LoadDesign hands a path to the host, so the OpenFile that follows for that
        /// file skips the database lookup. Failed validations also set it, and every OpenFile call
        /// clears it.
        /// </summary>
        private static Boolean bypass_file_open_check = false;
        /// <summary>
        /// Hours added to server dates before they are shown. ImportData_ computes it, so it stays
        /// 0 until an import has reached that step.
        /// </summary>
        public int utc_hour_diff;

        /// <summary>
        /// Year chosen in the Make listing. LogCut prefers it over the vehicle's year range when
        /// building the display name, and a matched OpenFile copies it into the new cut log. The
        /// Library and Year listings clear it.
        /// </summary>
        private static String selected_year = "";
        /// <summary>
        /// Trim of the last design loaded, passed to SetDisplayName in LogCut. The Library, Year,
        /// Make and Model listings clear it.
        /// </summary>
        private static String selected_trim = "";
        /// <summary>
        /// True when the user picked a custom design instead of the original in LoadDesign. The
        /// pattern status action then reports blank values, and OpenFile reports the file name
        /// instead of the vehicle description.
        /// </summary>
        private Boolean viewing_alternate_file = false;

        /// <summary>
        /// CaltaFen manager public functions
        /// </summary>
        public Boolean Get_Is_Downloading()
        {
            return CaltaFenManager.is_downloading;
        }

        /// <summary>
        /// CaltaFen callback and event handler
        /// </summary>
        public Boolean ProcessEvent(ClrActionEvent evt, IBrarenixPersistentStore store, IBrarenixGenericCallback genericCallback)
        {

            // inData[0] names the action and the rest are its arguments. The action name is
            // removed below so each case indexes its own arguments from 0. Results go back through
            // evt.SetOutData and the Boolean return. An empty collection, an empty action name or
            // an action no case handles gives false.
            StringCollection inData = evt.GetInData();
            
            if (inData.Count > 0)
            {   

                if (String.IsNullOrEmpty(inData[0]))
                {
                    return false;
                }

                // Starts as the default password. Most actions swap in the PIN when the setup is
                // not a trial, so this value ends up used only for trials.
                String default_pass = Connection.GetDefaultPassword();

                StringCollection outData = new StringCollection();
                VehicleDownloadController dC = new VehicleDownloadController();
                VehicleController vC = new VehicleController();
                
                StringCollection resultSave = new StringCollection();

                String function = inData[0];

                inData.RemoveAt(0);

                switch (function)
                {
                    case "Initialize":
                        // Initialize needs eight arguments in this order: url, machine serial,
                        // corporate flag, trial flag, PIN, parent window, build date and build
                        // number.
                        if (inData.Count < 8) return false;

                        //setup variables
                        url = inData[0].ToLower();
                        // The url is lowercased before the check, and an empty url shows a
                        // localized message and stops setup before any other field is touched.
                        if (url == "" || url == null)
                        {
                            MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_LCF_PROBLEM));
                            return false;
                        }
                        msn = inData[1];
                        // The PIN is taken from inData[4] only when it is not empty and does not
                        // look like a url. Otherwise the previous PIN (initially "NO_PIN") stays in
                        // place.
                        if (inData[4] != "" && inData[4].ToLower().IndexOf("http") == -1) pin = inData[4];
                        // The domain comes from the url and is kept for the connectivity checks
                        // made before each download.
                        domain = Connection.GetServerDomain(url);

                        String corp_model_machine = inData[2];
                        String is_corp_string = corp_model_machine;
                        String trial_string = inData[3];

                        // Corporate setups use the PIN as the machine serial: a PIN of "#1234"
                        // gives msn "1234", and pin goes back to NO_PIN. If no usable PIN arrived
                        // in this call, the pin already held is used, which may itself be NO_PIN.
                        if (is_corp_string == "1")
                        {
                            is_corp = true;
                            msn = pin.Replace("#", "");
                            pin = "NO_PIN";
                        }

                        // A trial flag of "1" marks a licensed setup. Any other value leaves
                        // is_trial as it was.
                        if (trial_string == "1") is_trial = false;

                        parentWindow = inData[5];
                        String build_date = "";

                        DateTime dt;
                        try
                        {
                            // The first format has two spaces before the day, which matches a
                            // one-digit day padded with a space; the second try handles a single
                            // space. If both fail, the current time is used. Either way the result
                            // is rewritten as year-month-day with a 24-hour time for the import.
                            dt = DateTime.ParseExact(inData[6], "MMM  d yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                            build_date = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dt);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.Message);
                            try
                            {
                                dt = DateTime.ParseExact(inData[6], "MMM d yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                                build_date = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dt);
                            }
                            catch (Exception e2)
                            {
                                //fail-safe
                                Console.WriteLine(e2.Message);
                                build_date = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                            }
                        }

                        String build_number = inData[7];

                        //ensure the .db file exists
                        if (!File.Exists(Connection.getAppFolder() + @"tvehicles.db"))
                        {
                            MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_MISSING_VEHICLEDB));
                            return false;
                        }


                        // Connection setup, folder creation and the structure update check run in
                        // this order, and all of them run before anything reads the database.
                        if (!Connection.FirstTimeConnectionSetup(pin, is_trial, is_corp))
                        {
                            MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_UNABLE_TO_CONNECT_DB));
                            return false;
                        }

                        // Creates the design folder and its templates subfolder under the file
                        // location, so downloads have somewhere to go.
                        CaltaFenManager.SetupDesignFolders(Connection.GetFileLocation());

                        VehicleDBStructureController.CheckForUpdates(pin, is_trial, is_corp);

                        // The setup counts as active from here on, whether or not the import
                        // started below later succeeds.
                        is_active = true;

                        // Corporate setups go straight to the database builder window and never
                        // start the import, so the download flags keep their starting values.
                        if (is_corp)
                        {
                            OpenVehicleDatabaseWindow(parentWindow, genericCallback);
                        } else
                        {
                        
                            //allow app to continue
                            is_downloading = true;
                            // The flags go up before m_onSuccess, so the host can carry on while
                            // listings and saves still report that the background process is
                            // underway.
                            is_db_downloading = true;
                            is_init_complete = false;
                            
                            // m_onSuccess is called here so the import does not hold up the host.
                            // It is called again when the import ends, or right away when there is
                            // no connection.
                            if (evt.m_onSuccess != null)
                            {
                                evt.m_onSuccess();
                            }

                            // ImportData starts its own thread and returns at once, so
                            // ProcessEvent returns true while the import goes on. That thread's
                            // finally block clears the flags and calls m_onSuccess again.
                            if (Connection.CheckForInternetConnection(domain))
                            {
                                //do all the file importing
                                ImportData(evt, build_date, build_number);
                            } else
                            {
                                // Without a connection the flags are cleared at once, so nothing
                                // waits on an import that never started.
                                is_downloading = false;
                                is_db_downloading = false;
                                is_init_complete = true;

                                if (evt.m_onSuccess != null) evt.m_onSuccess();
                                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_NO_INTERNET));
                            }
                    }

                        // Initialize reports true once setup has passed, whether or not the import
                        // started, and whatever the import later does.
                        return true;
                    case "VehicleLoadLogsWindow":
                        // For the window actions, inData[0] is the parent window handle.
                        if (inData.Count < 1) return false;
                        OpenVehicleLogWindow(inData[0], genericCallback);
                        return true;
                    case "VehicleDbSetupWindow":
                        if (inData.Count < 1) return false;

                        // Non-corporate setups get true here without any window opening.
                        if (!is_corp) return true; //allow them to open until installing web license file

                        OpenVehicleDatabaseWindow(inData[0], genericCallback);
                        return true;
                    case "VehicleNotesWindow":
                        if (inData.Count < 1) return false;
                        OpenVehicleNotesWindow(inData[0], genericCallback);
                        return true;
                    case "RetrieveItemsList":
                        if (inData.Count < 1) return false;

                        //if it's a trial, use the default pass, it's not, any pass will work
                        if (!is_trial) default_pass = pin;

                        // inData[0] names the level. Later indexes carry the earlier choices in
                        // the order library, year, make, model, so each level needs one more
                        // argument than the level before it.
                        switch (inData[0])
                        {
                            case "Library":
                                //get list of libraries
                                if (is_db_downloading)
                                {
                                    // While the database is still downloading, the only item sent
                                    // back is a localized "still loading" text, and the case still
                                    // returns true.
                                    outData.Add(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_LIBRARY_STILL_LOADING));
                                    evt.SetOutData(outData);
                                    break;
                                }

                                if (!is_active) return false; 

                                VehicleLibraryController vLibraryController = new VehicleLibraryController();

                                // The libraries are read with the password picked above. Picking a
                                // library starts a new selection, so the remembered year and trim
                                // are cleared before the names go out.
                                List<VehicleLibrary> libraries = vLibraryController.GetAll(default_pass);

                                //pass out each library in the stringcollection
                                selected_year = "";
                                selected_trim = "";
                                foreach (VehicleLibrary vehicleLibrary in libraries)
                                {
                                    outData.Add(vehicleLibrary.Name);
                                }

                                evt.SetOutData(outData);
                                break;
                            case "Year":
                                //get list of years using library (first index)
                                if (inData.Count < 2) return false; //make sure they have library

                                VehicleYearController vYearController = new VehicleYearController();
                                List<VehicleYear> years = vYearController.GetByLibrary(inData[1], default_pass);

                                //for each year in the libary, pass it out in the stringcollection
                                selected_year = "";
                                selected_trim = "";
                            
                                // An empty library shows a message and sets no out data. The case
                                // still returns true.
                                if (years.Count == 0) 
                                {
                                    MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_EMPTY_LIBRARY));
                                    break;
                                }

                                foreach (VehicleYear vehicleYear in years)
                                {
                                    outData.Add(vehicleYear.Name);
                                }

                                evt.SetOutData(outData);
                                break;                             
                            case "Make":
                                //get list of makes using library (first index) and year (second index)
                                if (inData.Count < 3) return false; //make sure they have library and year

                                VehicleMakeController vMakeController = new VehicleMakeController();

                                List<VehicleMake> makes = new List<VehicleMake>();

                                // The year chosen at this level is remembered for LogCut and
                                // OpenFile, and the trim is cleared because the selection has
                                // moved back up.
                                selected_year = inData[2];
                                selected_trim = "";
                                makes = vMakeController.GetByLibraryYear(inData[1], inData[2], default_pass);

                                //for each make, pass it out in the stringcollection
                                foreach (VehicleMake vehicleMake in makes)
                                {
                                    outData.Add(vehicleMake.Name);
                                }

                                evt.SetOutData(outData);
                                break;                            
                            case "Model":
                                //get list of models using library (first index), year (second index), and make (third index)
                                if (inData.Count < 4) return false; //make sure they have library, year, and make

                                VehicleModelController vModelController = new VehicleModelController();
                                List<VehicleModel> models = vModelController.GetByLibraryYearMake(inData[1], inData[2], inData[3], default_pass);

                                //for each model, pass it out in the stringcollection
                                selected_trim = "";
                                // Listing models clears the trim but keeps the chosen year.
                                foreach (VehicleModel vehicleModel in models)
                                {
                                    outData.Add(vehicleModel.Name);
                                }

                                evt.SetOutData(outData);
                                break;                            
                            case "Trim":
                                //get list of trims using library (first index), year (second index), make (third index), and model (fourth index)
                                if (inData.Count < 5) return false; //make sure they have library, year, make, and model

                                VehicleTrimController vTrimController = new VehicleTrimController();
                                // Trims are only listed here. selected_trim is set later, by
                                // LoadDesign.
                                List<VehicleTrim> trims = vTrimController.GetByLibraryYearMakeModelTrim(inData[1], inData[2], inData[3], inData[4], default_pass);

                                //for each trim, pass it out in the stringcollection
                                foreach (VehicleTrim vehicleTrim in trims)
                                {
                                    outData.Add(vehicleTrim.Name);
                                }

                                evt.SetOutData(outData);
                                break;
                        }

                        // Reaching this point returns true even for a level name no case handles,
                        // which sends no out data.
                        return true;
                    case "VehiclePatternStatus":
                        // The output is "1", the status name, each comma-separated part of Color,
                        // then each comma-separated part of TextColor; a Color with three parts
                        // adds three items. When no vehicle is set or the import found no pattern
                        // status, the output is "0" and an empty string.
                        if (canvas_vehicle_id != -1 && importResult.HasPatternStatus)
                        {
                            //1 = has custom pattern status
                            outData.Add("1");

                            //check to see if we are viewing the original
                            if (viewing_alternate_file)
                            {
                                // A custom file has no stored status, so a new
                                // VehiclePatternStatus supplies the blank name and colors in the
                                // same layout as a real one.
                                VehiclePatternStatus patternStatus = new VehiclePatternStatus(); //blank pattern status

                                outData.Add(patternStatus.Name); //blank
                            
                                //blank status colors
                                String[] statusColors = patternStatus.Color.Split(',');
                                for (int i = 0; i < statusColors.Length; i++) outData.Add(statusColors[i]);
                                String[] textColors = patternStatus.TextColor.Split(',');
                                for (int i = 0; i < textColors.Length; i++) outData.Add(textColors[i]);

                            } else
                            {
                                //set and pass out name and status type
                                if (!is_trial) default_pass = pin;

                                VehiclePatternStatusController vPatternStatusController = new VehiclePatternStatusController();
                                // The status is looked up for the vehicle on the canvas, using the
                                // PIN as the password on licensed setups.
                                VehiclePatternStatus patternStatus = vPatternStatusController.GetPattern(canvas_vehicle_id, default_pass);

                                outData.Add(patternStatus.Name); //name

                                //status colors
                                String[] statusColors = patternStatus.Color.Split(',');
                                for (int i = 0; i < statusColors.Length; i++) outData.Add(statusColors[i]);
                                String[] textColors = patternStatus.TextColor.Split(',');
                                for (int i = 0; i < textColors.Length; i++) outData.Add(textColors[i]);
                            }
                        } else
                        {
                            //0 = does not have custom pattern status
                            outData.Add("0");

                            //blank...
                            outData.Add("");
                        }

                        evt.SetOutData(outData);
                        return true;
                    case "LoadDesign":  
                        // The five arguments go to the vehicle search, and inData[4] is also kept
                        // as the selected trim. Each load starts from the original file, so the
                        // alternate-file flag is cleared first.
                        if (inData.Count < 5) return false;

                        viewing_alternate_file = false;

                        //if it's a trial, use the default pass, it's not, any pass will work
                        if (!is_trial) default_pass = pin;

                        VehiclePreviewDownloadController vVehiclePreviewDownloadController = new VehiclePreviewDownloadController();
                        Vehicle selected_vehicle = vC.Search(inData[0], inData[1], inData[2],inData[3],inData[4], default_pass);

                        // A search result with Id 0 counts as not found, and the load stops with a
                        // message.
                        if (selected_vehicle.Id == 0)
                        {
                            MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_UNABLE_TO_LOCATE_VEHICLE));
                            return false;
                        }

                        //validate the user
                        UserValidationResult validationResult = ValidateUser(default_pass);
                        
                        // On a failed validation the output keeps its layout with an empty path
                        // and an empty preview. Then comes "expired", the date and "failed", or
                        // "error", the message and "failed"; with neither set, only the two empty
                        // items go out. The bypass flag is set so an OpenFile that follows skips
                        // the lookup.
                        if (!validationResult.Success)
                        {
                            outData.Add(""); //design file location
                            bypass_file_open_check = true; //yep, bypass...
                            outData.Add(""); //base64 string

                            if (validationResult.ExpiryDate != "")
                            {
                                outData.Add("expired");
                                outData.Add(validationResult.ExpiryDate);
                                outData.Add("failed");
                            } else if (validationResult.Error != "")
                            {
                                outData.Add("error");
                                outData.Add(validationResult.Error);
                                outData.Add("failed");
                            }
                            

                            evt.SetOutData(outData);
                            return false;
                        }
                        // The trim is remembered only once validation has passed, and LogCut uses
                        // it for the display name.
                        selected_trim = inData[4];

                        //1. we have a design that is actively blocking the download...
                            //just let them know they never got it in the first place...
                        Boolean have_file = true;
                        // If this vehicle's file is still queued in the import's download list,
                        // the user is told it is still downloading and no load is attempted.
                        if (importResult.Downloads.Count > 0)
                        {
                            foreach(VehicleDownload vehicleDownload in importResult.Downloads){
                                if (vehicleDownload.Local_id == selected_vehicle.Id)
                                {
                                    have_file = false;
                                    break;
                                }
                            }
                        }

                        // The design path is the file location plus the vehicle's relative path
                        // and file name. The preview bundle is the same path with a zip extension,
                        // so "x.tcf" pairs with "x.zip".
                        String chosen_file = Connection.GetFileLocation() + selected_vehicle.Design_file_path + selected_vehicle.Design_filename;
                        String preview_bundle = Path.ChangeExtension(chosen_file, ".zip"); //filename with a zip extension
                        
                        String base64 = "";
                        
                        if (have_file)
                        {
                            String base64_switch = "";

                            // The preview image is fetched before any file check, so it goes out
                            // even when a custom design is the one finally chosen.
                            base64 = vVehiclePreviewDownloadController.GetVehiclePreviewImage(selected_vehicle.Id, url, msn, pin, default_pass);

                            //look to see if main file exists (and download if not)
                            if (!File.Exists(chosen_file)) //if it's not the orginal file, try to download it
                            {
                                // base64_switch records why the original file is unavailable:
                                // DOWNLOADING, MISSING_FILE or NO_CONNECTION. It is acted on only
                                // if the original ends up chosen, so a custom design can still
                                // load while the original is missing.
                                if (Connection.CheckForInternetConnection(domain))
                                {
                                    //remove the existing zip file
                                    if (File.Exists(preview_bundle))
                                    {
                                        // An old bundle is removed before the redownload, so a
                                        // stale zip is not left next to the new file.
                                        File.Delete(preview_bundle);
                                    }

                                    String local_path = Connection.GetFileLocation();
                                    // The redownload address is url, the fixed path, msn, the
                                    // encoded PIN, the encoded library name and the part number.
                                    // Encoding keeps characters such as spaces or '#' in the PIN
                                    // or library name from breaking the path.
                                    String url_path = url + "/redownload_file_for_signlab_v2/" + msn + "/" + WebUtility.UrlEncode(pin) + "/" + WebUtility.UrlEncode(selected_vehicle.Library.Name) + "/" + selected_vehicle.Part_number;
                                    // Parent-directory parts are stripped and a backslash is
                                    // appended, so a relative path of "..\templates\a" becomes
                                    // "templates\a\" under the local file location.
                                    String design_file_path_send = selected_vehicle.Design_file_path.Replace("..\\", "");
                                    design_file_path_send = design_file_path_send.Replace("../", "") + @"\";

                                    // A running import already owns the downloads, so no second
                                    // fetch is started, and the switch records DOWNLOADING.
                                    if (is_downloading)
                                    {
                                        //we're downloading, let em know...
                                        base64_switch = "DOWNLOADING";
                                    } else
                                    {
                                        // The single download reuses the vehicle id as its local
                                        // id, along with the template hash. The extra checksum
                                        // field is left empty.
                                        VehicleDownload individual_download = new VehicleDownload(
                                            selected_vehicle.Id,
                                            selected_vehicle.Design_filename, //file name
                                            local_path + design_file_path_send, //local path only
                                            url_path, //download url path
                                            "template",
                                            selected_vehicle.Template_hash, //template hash
                                            "" //not going to use extra file checksums locally
                                        );
                                        individual_download.Local_id = selected_vehicle.Id;
                        
                                        //set final flag here
                                        if (!dC.DownloadMissingFile(individual_download))
                                        {  
                                            base64_switch = "MISSING_FILE";
                                        }
                                    }
                                } else
                                {
                                    base64_switch = "NO_CONNECTION";
                                }
                            }

                            //check to see if design has an extra design file list -- if so build array and show window
                            if (selected_vehicle.Custom_Design_Files.Count > 0)
                            {
                                // The vehicle is read again by id to get its modified date and
                                // display name. The date is shifted by utc_hour_diff, so a
                                // modified time of 10:00 with a difference of 5 shows as 15:00.
                                Vehicle vehicle_with_cf = vC.GetById(selected_vehicle.Id, true, default_pass);
                                List<VehicleCustomDesign> designs = new List<VehicleCustomDesign>();
                                VehicleCustomDesign originalDesign = new VehicleCustomDesign();
                                originalDesign.Filename = chosen_file;
                                originalDesign.Modified = vehicle_with_cf.Modified.AddHours(utc_hour_diff);
                                originalDesign.Name = vehicle_with_cf.DisplayName;
                                originalDesign.Hide = false;

                                // The original design is always first in the list. A custom design
                                // is added only if its file still exists on disk.
                                designs.Add(originalDesign);

                                foreach (VehicleCustomDesign custom_design in selected_vehicle.Custom_Design_Files)
                                {
                                    if (File.Exists(custom_design.Filename))
                                    {
                                        designs.Add(custom_design);
                                    }
                                }

                                //open the select file window
                                if (designs.Count > 1) //if only one file, use it
                                {
                                    // The picker opens only when at least one custom file exists
                                    // besides the original; otherwise the original path stays
                                    // chosen. The picker is a modal dialog parented to the host
                                    // window.
                                    VehicleSelectFileWindow vehicleSelectFileWindow = new VehicleSelectFileWindow(selected_vehicle.Id, designs, default_pass);
                                    BrarenixInteropHelper.SetParent(parentWindow, vehicleSelectFileWindow, genericCallback);
                                    BrarenixInteropHelper.EnableWindow(parentWindow, false);
                                    BrarenixInteropHelper.EnableWindow(parentWindow, true);
                                    vehicleSelectFileWindow.ShowDialog();

                                    // Closing the picker without a choice cancels the load with
                                    // false and no out data.
                                    if (vehicleSelectFileWindow.Selected_Filename == "" || vehicleSelectFileWindow.Selected_Filename == null)
                                    {
                                        return false;
                                    }

                                    chosen_file = vehicleSelectFileWindow.Selected_Filename;

                                    // Choosing a custom file sets viewing_alternate_file. Choosing
                                    // the original applies the same missing-file checks as the
                                    // branch below for vehicles without custom files.
                                    if (originalDesign.Filename != chosen_file)
                                    {
                                        //this is a custom file...
                                        viewing_alternate_file = true;
                                    } else
                                    {
                                        //it is the original file..., but what if the file is missing?
                                        switch (base64_switch)
                                        {
                                            case "DOWNLOADING":
                                                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_MISSING_DESIGN_FILE_PLEASE_WAIT));
                                                return false;
                                            case "MISSING_FILE":
                                                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_MISSING_DESIGN_FILE));
                                                return false;
                                            case "NO_CONNECTION":
                                                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_NO_INTERNET_DOWNLOADING_PATTERN));
                                                return false;
                                        }
                                    }
                                }
                        } else
                            {
                                //not a custom file...
                                switch (base64_switch)
                                {
                                    case "DOWNLOADING":
                                        MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_MISSING_DESIGN_FILE_PLEASE_WAIT));
                                        return false;
                                    case "MISSING_FILE":
                                        MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_MISSING_DESIGN_FILE));
                                        return false;
                                    case "NO_CONNECTION":
                                        MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_NO_INTERNET_DOWNLOADING_PATTERN));
                                        return false;
                                }
                            }

                        } else
                        {
                            //1. they don't have the file...
                            MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_DESIGN_FILE_STILL_DOWNLOADING));
                            // Returning here leaves the canvas vehicle and cut log unchanged.
                            return false;
                        }

                        //check for the existence of the main file
                        if (!File.Exists(chosen_file))
                        {
                            // Whatever path was chosen, original or custom, must exist before it
                            // is handed to the host.
                            MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_MISSING_DESIGN_FILE));
                            return false;
                        }

                        //delete the download bundle
                        if (File.Exists(preview_bundle))
                        {
                            // The bundle is removed once a file has been settled on.
                            File.Delete(preview_bundle);
                        }


                        //now prepare cut log
                        canvas_vehicle_id = selected_vehicle.Id;
                        // The vehicle becomes the canvas vehicle and gets a fresh cut log only
                        // after every check has passed, so a cancelled or failed load leaves the
                        // previous ones in place.
                        cutLog = new CacheLog();

                        //pass out the file path and the preview image
                        outData.Add(chosen_file);
                        bypass_file_open_check = true; //don't search on file open, just pass it through.
                        outData.Add(base64);
                        
                        // The remaining days are added only when the server sent a value other
                        // than -1.
                        if (validationResult.DaysRemaining != -1)
                        {
                            outData.Add("expires");
                            outData.Add(validationResult.DaysRemaining.ToString());
                        }

                        evt.SetOutData(outData);
                        return true;
                    case "OpenFile":
                        // An empty OpenFile still clears the bypass flag, so the flag cannot carry
                        // over to the next call.
                        if (inData.Count < 1)
                        {
                            bypass_file_open_check = false;
                            return false;
                        }

                        StringCollection resultOpenFile = new StringCollection();

                        String full_path = inData[0];
                        String extension = Path.GetExtension(full_path).ToLower();

                        // Only .emn and .tcf files are looked up. The extension is lowercased
                        // first, so ".TCF" counts too. Any other file passes with "1" and its file
                        // name.
                        if (Array.IndexOf(new []{".emn",".tcf"}, extension) == -1)
                        {
                            //not a tcf or emn file -- let them through
                            bypass_file_open_check = false;//reset...

                            resultOpenFile.Add("1");
                            resultOpenFile.Add(Path.GetFileName(full_path)); //file name since it's not in the db
                            evt.SetOutData(resultOpenFile);
                            return true;
                        }


                        Vehicle vehicle = new Vehicle();
                        
                        if (!is_trial) default_pass = pin;

                        //if the bypass file check is enabled, don't do the search
                        if (bypass_file_open_check)
                        {
                            // The flag is cleared before it is used, so only the OpenFile right
                            // after a LoadDesign skips the search.
                            bypass_file_open_check = false; //reset check so next one works

                            resultOpenFile.Add("1");

                            if (viewing_alternate_file)
                            {
                                resultOpenFile.Add(Path.GetFileName(full_path));
                            } else
                            {

                                // For the original design, the description is built from the
                                // canvas vehicle as start-end years, make, model and its trims
                                // joined by '/', giving for example "S-E, Make, Model, A/B".
                                vehicle = vC.GetById(canvas_vehicle_id, true, default_pass);

                                //set and pass out name (first index)
                                StringBuilder cut_log_vehicle = new StringBuilder(vehicle.Start_year);
                                cut_log_vehicle.Append("-");
                                cut_log_vehicle.Append(vehicle.End_year);
                                cut_log_vehicle.Append(", ");
                                cut_log_vehicle.Append(vehicle.Make.Name);
                                cut_log_vehicle.Append(", ");
                                cut_log_vehicle.Append(vehicle.Model.Name);
                                cut_log_vehicle.Append(", ");

                                StringBuilder trim_display = new StringBuilder();
                                // A slash goes before every trim but the first. A vehicle with no
                                // trims leaves the description ending in ", ".
                                foreach (VehicleTrim trim in vehicle.Trims)
                                {
                                    if (trim_display.ToString() != "")
                                    {
                                        trim_display.Append("/");
                                    }
                                    trim_display.Append(trim.Name);
                                }

                                cut_log_vehicle.Append(trim_display.ToString());

                                resultOpenFile.Add(cut_log_vehicle.ToString());
                            }

                            evt.SetOutData(resultOpenFile);
                            return true;
                        }

                       
                        bypass_file_open_check = false; //reset check so next one works

                        // Runs a partial checksum sync in the calling thread first, so the
                        // server's checksums are added to the local table before HasAccess checks
                        // this path.
                        HandleCustomChecksums(false);

                        // HasAccess returns -1 when nothing matches and a positive id for a known
                        // vehicle. Any other value is a match without a vehicle, for which only
                        // the file name is reported.
                        int vehicle_id = vC.HasAccess(full_path, default_pass); 

                        //update the cut log function
                        if (vehicle_id != -1) //-1 means no database results...
                        {
                            canvas_vehicle_id = vehicle_id;

                            // A match starts a new cut log that carries the year chosen in the
                            // listings.
                            cutLog = new CacheLog();
                            cutLog.Year = selected_year;
                            resultOpenFile.Add("1");

                            if (vehicle_id > 0)
                            {
                                vehicle = vC.GetById(vehicle_id, true, default_pass);

                                //set and pass out name (first index)
                                StringBuilder cut_log_vehicle = new StringBuilder(vehicle.Start_year);
                                cut_log_vehicle.Append("-");
                                cut_log_vehicle.Append(vehicle.End_year);
                                cut_log_vehicle.Append(", ");
                                cut_log_vehicle.Append(vehicle.Make.Name);
                                cut_log_vehicle.Append(", ");
                                cut_log_vehicle.Append(vehicle.Model.Name);
                                cut_log_vehicle.Append(", ");

                                StringBuilder trim_display = new StringBuilder();
                                foreach (VehicleTrim trim in vehicle.Trims)
                                {
                                    if (trim_display.ToString() != "")
                                    {
                                        trim_display.Append("/");
                                    }
                                    trim_display.Append(trim.Name);
                                }

                                cut_log_vehicle.Append(trim_display.ToString());

                                resultOpenFile.Add(cut_log_vehicle.ToString());
                            } else
                            {
                                resultOpenFile.Add(Path.GetFileName(full_path)); //file name since it's not in the db
                            }
                        } else
                        {
                            //file is not in the library!!
                            resultOpenFile.Add("0");
                            // A file that is not in the library gives "0" and false, and the
                            // canvas vehicle stays as it was.
                            evt.SetOutData(resultOpenFile);
                            return false;
                        }

                        evt.SetOutData(resultOpenFile);

                        return true;
                    case "OldLibraryFileCheck":
                        if (inData.Count < 1) return false;

                        StringCollection resultOldLibraryFileCheck = new StringCollection();

                        if (!is_trial) default_pass = pin;

                        // The id is trimmed and then compared exactly against the old library ids,
                        // so case differences count as a mismatch.
                        String file_orig_id = inData[0].Trim();

                        if (Array.IndexOf(VehicleLibraryController.GetAvailableOldIDs(default_pass), file_orig_id) >= 0)
                        {
                            resultOldLibraryFileCheck.Add("1");
                            evt.SetOutData(resultOldLibraryFileCheck);
                            return true;
                        }

                        resultOldLibraryFileCheck.Add("0");
                        evt.SetOutData(resultOldLibraryFileCheck);
                        return false;
                    case "SaveFile":
                        if (inData.Count < 1) return false;

                        if (!is_trial) default_pass = pin;

                        // Saving is refused while the database import runs.
                        if (is_db_downloading)
                        {
                            MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_BACKGROUND_PROCESS_UNDERWAY));
                            return false;
                        }

                        //add the saved file as a custom design
                        vC.AddCustomDesign(canvas_vehicle_id, inData[0], default_pass);
                        // The saved path is recorded against the canvas vehicle. Checksums are
                        // then pushed on a new thread, so the save returns without waiting on the
                        // server.
                        HandleCustomChecksumsAsAThread(); //send update to server
                        return true;
                    case "PreCut":

                        if (!is_trial) default_pass = pin;

                        UserValidationResult preCutValidationResult = ValidateUser(default_pass);
                        
                        // A failed validation gives "0" and then the same expired or error triple
                        // as LoadDesign. The bypass flag is set in case a file is still open.
                        if (!preCutValidationResult.Success)
                        {
                            outData.Add("0");
                            bypass_file_open_check = true; //in case we still have an opened file...

                            if (preCutValidationResult.ExpiryDate != "")
                            {
                                outData.Add("expired");
                                outData.Add(preCutValidationResult.ExpiryDate);
                                outData.Add("failed");
                            } else if (preCutValidationResult.Error != "")
                            {
                                outData.Add("error");
                                outData.Add(preCutValidationResult.Error);
                                outData.Add("failed");
                            }
                            

                            evt.SetOutData(outData);
                            
                            return false;
                        }
                    
                        // Licensed setups may need a login: the cut is refused while the database
                        // imports, a login is asked for when tracking_reporting is 1, and
                        // otherwise the output is "1". Trial setups are allowed at once with "1".
                        if (!is_trial)
                        {   

                            //check to see if there is a background process running -- if so fail
                            if (is_db_downloading)
                            {
                                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_BACKGROUND_PROCESS_UNDERWAY));
                            }
                            else if (CaltaFenManager.tracking_reporting == 1)
                            {
                                //check to see if we have a valid box and lot code, if not, then prompt for it...
                                try
                                {   
                                    // inData[0] is passed as the parent window. After a successful
                                    // login, the cut is still refused with "0" if cutLog's box or
                                    // lot number is null.
                                    if (this.OpenDatabaseLoginWindow("cut", genericCallback, inData[0]))
                                    {
                                        //check for the properties
                                        if (cutLog.BoxNumber == null || cutLog.LotNumber == null)
                                        {
                                            outData.Add("0"); //failed login

                                            if (preCutValidationResult.DaysRemaining != -1)
                                            {
                                                outData.Add("expires");
                                                outData.Add(preCutValidationResult.DaysRemaining.ToString());
                                            }

                                            evt.SetOutData(outData);
                                            return false;
                                        }

                                        outData.Add("1");

                                        if (preCutValidationResult.DaysRemaining != -1)
                                        {
                                            outData.Add("expires");
                                            outData.Add(preCutValidationResult.DaysRemaining.ToString());
                                        }

                                        evt.SetOutData(outData);
                                        return true;
                                    }
                                    else
                                    {
                                        outData.Add("0"); //failed login

                                        if (preCutValidationResult.DaysRemaining != -1)
                                        {
                                            outData.Add("expires");
                                            outData.Add(preCutValidationResult.DaysRemaining.ToString());
                                        }

                                        evt.SetOutData(outData);

                                        return false;
                                    }
                                }
                                catch (Exception ex) {
                                    //fail safe!!!
                                    Console.WriteLine(ex.Message);
                                }
                            } else
                            {
                                outData.Add("1");

                                if (preCutValidationResult.DaysRemaining != -1)
                                {
                                    outData.Add("expires");
                                    outData.Add(preCutValidationResult.DaysRemaining.ToString());
                                }

                                evt.SetOutData(outData);

                                return false;
                            }
                        } else
                        {
                            outData.Add("1");

                            if (preCutValidationResult.DaysRemaining != -1)
                            {
                                outData.Add("expires");
                                outData.Add(preCutValidationResult.DaysRemaining.ToString());
                            }

                            evt.SetOutData(outData);
                            return true;
                        }

                        // This point is reached when the database was still importing or the login
                        // step threw. The cut is refused with "0", plus the remaining days when
                        // known.
                        outData.Add("0"); //failed login

                        if (preCutValidationResult.DaysRemaining != -1)
                        {
                            outData.Add("expires");
                            outData.Add(preCutValidationResult.DaysRemaining.ToString());
                        }

                        evt.SetOutData(outData);
                        return false;
                    case "LogCut":
                        // Needs nine arguments: template width, template length, part count, film
                        // used, efficiency, template square inches, pattern names, per-pattern
                        // square inches and film width. Trial setups skip logging but still report
                        // true.
                        if (inData.Count < 9) return false;

                        //log in the cut
                        if (is_trial) return true;
                                                
                        cutLog.Machine_sn = msn;
                        cutLog.Pin = pin; 

                        // Numbers are parsed with the invariant culture, so "12.5" reads the same
                        // on any locale. A value that does not parse leaves the earlier field
                        // value in cutLog.
                        Double temp_num = 0; int temp_num3 = 0;
                        if (Double.TryParse(inData[0], NumberStyles.Float, CultureInfo.InvariantCulture, out temp_num))
                        {
                            cutLog.TemplateWidth = temp_num; //inches
                        }

                        if (Double.TryParse(inData[1], NumberStyles.Float, CultureInfo.InvariantCulture, out temp_num))
                        {
                            cutLog.TemplateLength = temp_num; //inches
                        }

                        if (int.TryParse(inData[2], NumberStyles.Float, CultureInfo.InvariantCulture, out temp_num3))
                        {
                            cutLog.NumberOfParts = temp_num3;
                        }

                        if (Double.TryParse(inData[4], NumberStyles.Float, CultureInfo.InvariantCulture, out temp_num))
                        {
                            //efficiency should be passed in with %, 98%
                            cutLog.Effeciency = temp_num;
                        }

                        if (Double.TryParse(inData[8], NumberStyles.Float, CultureInfo.InvariantCulture, out temp_num))
                        {
                            //width of the film used in inches
                            cutLog.FilmWidth = temp_num;
                        }

                        if (Double.TryParse(inData[3], NumberStyles.Float, CultureInfo.InvariantCulture, out temp_num))
                        {
                            //send in inches
                            cutLog.SquareFtUsed = temp_num;
                        }

                        //template sq ft total
                        if (Double.TryParse(inData[5], NumberStyles.Float, CultureInfo.InvariantCulture, out temp_num))
                        {
                            // Square inches become square feet by dividing by 144 and rounding to
                            // three places: 288 gives 2, and 100 gives 0.694.
                            cutLog.TemplateSquareFt = Math.Round(temp_num / 144, 3);
                        }

                        // Waste is the used amount minus the template area, rounded to four
                        // places; 3 used and 2 for the template gives 1.
                        cutLog.WasteSquareFt = Math.Round(cutLog.SquareFtUsed - cutLog.TemplateSquareFt, 4); //inches

                        // When the log is not for a new cut, the whole template area counts as
                        // spoilage.
                        if (!cutLog.Is_New_Cut)
                        {
                            cutLog.SpoilageSquareFt = cutLog.TemplateSquareFt;
                        }

                        cutLog.PatternNames = inData[6].Trim();
                        String tpl_sq_in = inData[7].Trim();
                        cutLog.Parts = new List<CacheLogPart>();

                        // Pattern names and per-pattern square inches are parallel comma lists.
                        // The shorter list is padded so that each name gets an area.
                        String[] cut_pattern_names = cutLog.PatternNames.Split(',');
                        String[] cut_pattern_dimensions = tpl_sq_in.Split(',');

                        //check to see if patterns and square inches match...
                        if (cut_pattern_names.Length < cut_pattern_dimensions.Length)
                        {
                            //we have a case where the patterns are out of wack...
                            for (int w = 0; w < cut_pattern_dimensions.Length - cut_pattern_names.Length; w++)
                            {
                                // Missing names become "Unknown": names "Hood,Door" with areas
                                // "10,20,30" become "Hood,Door,Unknown".
                                if (cutLog.PatternNames != "") cutLog.PatternNames += ",";
                                cutLog.PatternNames += "Unknown";
                            }

                            cut_pattern_names = cutLog.PatternNames.Split(',');
                        } else if (cut_pattern_names.Length > cut_pattern_dimensions.Length)
                        {
                            //we have a case where the square inches are out of wack...
                            String new_sq_in = inData[7].Trim();

                            for (int w = 0; w < cut_pattern_names.Length - cut_pattern_dimensions.Length; w++)
                            {
                                // Missing areas become "0": names "A,B,C" with areas "10" give
                                // "10,0,0".
                                if (new_sq_in != "") new_sq_in += ",";
                                new_sq_in += "0";
                            }

                            cut_pattern_dimensions = new_sq_in.Split(',');
                        }
                       
                        // If the lists still differ, as when an empty name list is padded without
                        // a leading comma, the else branch logs one part holding all names and the
                        // template area.
                        if (cut_pattern_names.Length == cut_pattern_dimensions.Length)
                        {
                            //we have an array of single or multi set patterns...
                            int count = 0;
                            foreach (String pattern_dim in cut_pattern_dimensions)
                            {
                                // A name containing '~' is a set. "Door~Fender" keeps the full
                                // string as the part name and fills Set_n1 and Set_n2, and only
                                // the first five members are stored. A single name that is blank
                                // becomes "Unknown".
                                String[] sub_pattern_names = cut_pattern_names[count].Split('~');
                                CacheLogPart clp = new CacheLogPart();

                                if (sub_pattern_names.Length == 1)
                                {
                                    //single...
                                    if (sub_pattern_names[0].Trim() == "")
                                    {
                                        clp.Name = "Unknown";
                                    } else
                                    {
                                        clp.Name = sub_pattern_names[0].Trim();
                                    }

                                    if (Double.TryParse(pattern_dim, NumberStyles.Float, CultureInfo.InvariantCulture, out temp_num))
                                    {
                                        clp.Square_ft = Math.Round(temp_num / 144, 3);
                                    }
                                } else
                                {
                                    //multi...
                                    clp.Name = cut_pattern_names[count];

                                    int set_counter = 0;
                                    if (Double.TryParse(pattern_dim, NumberStyles.Float, CultureInfo.InvariantCulture, out temp_num))
                                    {
                                        clp.Square_ft = Math.Round(temp_num / 144, 3);
                                    }

                                    foreach (String sub_pattern in sub_pattern_names)
                                    {
                                        switch (set_counter)
                                        {
                                            case 0:
                                                clp.Set_n1 = sub_pattern;
                                            break;
                                            case 1:
                                                clp.Set_n2 = sub_pattern;
                                            break;
                                            case 2:
                                                clp.Set_n3 = sub_pattern;
                                            break;
                                            case 3:
                                                clp.Set_n4 = sub_pattern;
                                            break;
                                            case 4:
                                                clp.Set_n5 = sub_pattern;
                                            break;
                                        }

                                        set_counter++;
                                    }
                                }

                                cutLog.Parts.Add(clp);

                                count++;
                            }
                        } else
                        {
                            //we are not sure, just put it all in one field
                            CacheLogPart clp = new CacheLogPart();
                            clp.Name = cutLog.PatternNames;
                            clp.Square_ft = cutLog.TemplateSquareFt;
                            cutLog.Parts.Add(clp);
                        }
        

                        //looks like we are downloading, hold the cut log until vehicle data is loaded
                        if (is_db_downloading)
                        {
                            // The log is built before this check, but nothing is sent or stored
                            // while the database imports.
                            MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_BACKGROUND_PROCESS_UNDERWAY));
                            return false;
                        }

                        StringBuilder sb_cutAdd = new StringBuilder("Cut");
                        sb_cutAdd.Append(": ");

                        String unique_name = "";
                        // With a canvas vehicle, the display name uses the year from the Make
                        // listing if one was chosen, else the vehicle's start-end years, plus the
                        // selected trim. The vehicle's unique name and the vehicle itself go into
                        // the log.
                        if (canvas_vehicle_id != 0)
                        {
                            selected_vehicle = vC.GetById(canvas_vehicle_id, true, pin);

                            if (selected_year != "")
                            {
                                selected_vehicle.SetDisplayName(selected_year, selected_trim);
                            } else
                            {
                                selected_vehicle.SetDisplayName(selected_vehicle.Start_year + "-" + selected_vehicle.End_year, selected_trim);
                            }

                            cutLog.Activity = "Cut: " + selected_vehicle.DisplayName;
                            sb_cutAdd.Append(selected_vehicle.DisplayName);
                            unique_name = selected_vehicle.UniqueName;
                            cutLog.Vehicle = selected_vehicle;
                        }
                        else
                        {
                            //design form...
                            sb_cutAdd.Append("unknown design");
                            cutLog.Activity = sb_cutAdd.ToString();
                        }

                        // Serial, PIN, unique name and vehicle id are set after the vehicle
                        // branch, so both branches carry them. LogActivity then tries to send the
                        // log right away.
                        cutLog.Machine_sn = msn;
                        cutLog.Pin = pin;
                        cutLog.Unique_name = unique_name;
                        cutLog.Vehicle_id = canvas_vehicle_id;

                        LogActivity("cut", false); 

                        return true;
                    case "VehicleHasNotes":
                        // Always answers "1" without looking anything up.
                        resultSave.Add("1");
                        evt.SetOutData(resultSave);
                        return true;
                    case "LocalDatabaseLoginWindow":
                        //check to see if there is a background process running -- if so fail
                        if (is_db_downloading)
                        {
                            MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_BACKGROUND_PROCESS_UNDERWAY));
                            return false;
                        }

                        // inData[0] is the parent window. The login result is not used for a local
                        // database login, and the action reports true.
                        OpenDatabaseLoginWindow("local_db", genericCallback, inData[0]);
                        return true;
                    case "ShutDown":
                        //Clean out logs!!!
                        if (!is_trial) default_pass = pin;

                        //wait to shutdown until the imnport is complete
                        do
                        {
                            // Shutdown waits in this loop while an import runs. Once the database
                            // part is done but the files are not, the load-count records from
                            // importResult are deleted and the loop exits. With no import running,
                            // is_init_complete is already true, so the body runs once and deletes
                            // nothing.
                            if (!is_db_downloading && !is_init_complete)
                            {
                                VehicleLoadLogController vLoadLogController = new VehicleLoadLogController();
                                vLoadLogController.DeleteLoadCountRecords(importResult.Load_count, default_pass);
                                break;
                            }
                        } while (!is_init_complete);

                        return true;
                }
            }

            // Reached for an empty collection or an action name that no case handles.
            return false;
        }

        public Thread ImportData(ClrActionEvent evt, String build_date, String build_number)
        {   
            // The import runs on a new thread, and the thread is returned at once. ProcessEvent
            // ignores it, so callers learn the import has ended only through m_onSuccess and the
            // flags.
            Thread thread = new Thread(() => ImportData_(evt, build_date, build_number));
            thread.Start();
            return thread;
        }

        public void ImportData_(ClrActionEvent evt, String build_date, String build_number)
        {   
            // Order matters here. Part one fills importResult and the database, users and film
            // data follow for licensed non-corporate setups, and only then is is_db_downloading
            // cleared, so lists open while part two downloads the files.
            VehicleController vHelper = new VehicleController();

            try
            {   
                //do this first so it will show  until download is complete
                if (evt.m_processEvent != null) evt.m_processEvent("Start Download Timer", null, null, 0);

                // importResult is replaced as a whole, so from here on LoadDesign and ShutDown
                // read the new download list and load count. The host's timer and status messages
                // go out only when m_processEvent is set.
                importResult = vHelper.import_vehicles_Part1(msn, pin, url, is_trial);

                //take UTC and box time to determine hours different for any date display
                DateTime temp_date = vHelper.string_to_datetime(importResult.Date);
                DateTime temp_utc_date = vHelper.string_to_datetime(importResult.UTC_Date);

                // The hour offset between server UTC and local box time, taken from the full
                // timestamps so it holds across midnight. For example, UTC 15:00 and local 10:00
                // give 5, and UTC 02:00 and local 22:00 the day before give 4. Any display date for
                // a design adds this many hours (see originalDesign.Modified).
                utc_hour_diff = (int)Math.Round((temp_utc_date - temp_date).TotalHours);

                if (!is_trial && !is_corp)
                {   
                    //imports users from the server
                    UserController uController = new UserController();
                    // The user import's return value decides whether cuts need an employee login;
                    // see PreCut.
                    tracking_reporting = uController.import_users(msn, pin, url);

                    // Film inventory and rates are refreshed in the same licensed, non-corporate
                    // step as the users.
                    UpdateFilmInvetoryAndRates();
                }


                if (evt.m_processEvent != null) evt.m_processEvent("Update Library List", null, null, 0);

                // Clearing this flag before part two lets listing, saving and cut logging run
                // while files are still downloading.
                is_db_downloading = false;

                if (evt.m_processEvent != null) evt.m_processEvent("Update Status Message - Downloading Files", null, null, 0);

                // Part two gets importResult, which LoadDesign also reads to see which files are
                // still pending.
                vHelper.import_vehicles_Part2(msn, pin, url, is_trial, importResult, build_date, build_number);
                
                //Log this download activity >> to send when we log in
                cutLog.Activity = "updated local db";
                // The update is recorded with is_pushed true, so LogActivity stores it locally
                // marked as pushed, without a network call.
                cutLog.Machine_sn = msn;
                cutLog.Unique_name = "";
                LogActivity("tvechicle_update", true);

                // Notes go up first, then a full checksum refresh; both are skipped for trial and
                // corporate setups.
                if (!is_trial && !is_corp)
                {
                    //send up any old customer notes
                    PushVehicleNotes();

                    //send up any old custom checksums
                    HandleCustomChecksums(true);
                }

                // Recording the validation date here means ValidateUser will not contact the
                // server again on the same calendar day.
                String password = Connection.GetDefaultPassword();
                if (!is_trial) password = pin;

                //finally set the last updated date for the password
                UserController.UpdateLastValidationCheckDate(password);

                //clean up memory...  because these were passed by reference, the items should be removed...
                importResult.Downloads = new List<VehicleDownload>();
                importResult.Load_logs = new List<VehicleLoadLog>();
                importResult.Libraries = new List<VehicleLibrary>();
                return;
            } catch (VehicleException e)
            {
                // A VehicleException ends the setup: is_active goes false, so the Library listing
                // stops working until another Initialize.
                CaltaFenManager.is_active = false;
                is_downloading = false;
                is_db_downloading = false;
                is_init_complete = true;

                if (!e.Is_allowed && !is_trial) //if the MSN doesn't apply to the PIN or the pin is not authorized
                {
                    //reset the info
                    Connection.RevertPasswordsToDefault(CaltaFenManager.pin);
                }

                MessageBox.Show(e.Message);
                return;
            } catch (Exception e)
            {
                // Other failures leave is_active set and only show the localized import error with
                // the exception message.
                is_downloading = false;
                is_db_downloading = false;
                is_init_complete = true;
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_IMPORT_VEHICLE_ERROR) + " " + e.Message);
                return;
            } finally
            {
                // The finally block runs after the normal return and after both catches. So the
                // flags are always cleared, the host is always told, the timer is stopped, and for
                // licensed non-corporate setups pending logs are pushed even after a failure.
                is_downloading = false;
                is_db_downloading = false;

                is_init_complete = true;

                if (evt.m_onSuccess != null)
                {
                    evt.m_onSuccess();
                }

                //make sure to turn off the timer...
                if (evt.m_processEvent != null) evt.m_processEvent("Stop Download Timer", null, null, 0);

                if (!is_trial && !is_corp)
                {
                    CacheLogController cController = new CacheLogController();
                    cController.PushLogs(url, msn, pin, is_trial);
                }
            }
        }

        public void UpdateFilmInvetoryAndRates()
        {
            // Film inventory data is imported with the current serial, PIN and url; the import
            // calls this for licensed non-corporate setups.
            FilmInventoryController fService = new FilmInventoryController();
            fService.Import_Data(
                CaltaFenManager.msn, 
                CaltaFenManager.pin, 
                CaltaFenManager.url
            );
        }
        public void OpenVehicleDatabaseWindow(String parentWnd, IBrarenixGenericCallback genericCallback)
        {
            // Opens the builder modally over parentWnd: the parent is disabled while the dialog
            // runs and enabled again once it closes.
            String default_pass = Connection.GetDefaultPassword();
            VehicleDbBuilderWindow vWindow = new VehicleDbBuilderWindow(CaltaFenManager.msn, CaltaFenManager.url);
            BrarenixInteropHelper.SetParent(parentWnd, vWindow, genericCallback);
            BrarenixInteropHelper.EnableWindow(parentWnd, false);
            vWindow.ShowDialog();
            BrarenixInteropHelper.EnableWindow(parentWnd, true);
        }

        public void OpenVehicleNotesWindow(String parentWnd, IBrarenixGenericCallback genericCallback)
        {
            String default_pass = Connection.GetDefaultPassword();
            if (!is_trial) default_pass = CaltaFenManager.pin;

            // The notes window needs a vehicle on the canvas; with canvas_vehicle_id at 0 nothing
            // opens.
            if (canvas_vehicle_id != 0) { 

                VehicleNotesWindow vWindow = new VehicleNotesWindow(this, default_pass, canvas_vehicle_id);
                BrarenixInteropHelper.SetParent(parentWnd, vWindow, genericCallback);
                BrarenixInteropHelper.EnableWindow(parentWnd, false);
                vWindow.ShowDialog();
                BrarenixInteropHelper.EnableWindow(parentWnd, true);
            }
        }

        public void OpenVehicleLogWindow(String parentWnd, IBrarenixGenericCallback genericCallback)
        {

            // Refused while the database imports. Unlike the other windows here, the load log
            // window is modeless and shown in the taskbar, and any error while opening it goes to
            // the console.
            if (is_db_downloading)
            {
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_BACKGROUND_PROCESS_UNDERWAY));
                return;
            }

            try
            {   
                String default_pass = Connection.GetDefaultPassword();
                if (!is_trial) default_pass = CaltaFenManager.pin;
                VehicleLoadLogWindow vWindow = new VehicleLoadLogWindow(default_pass);
                vWindow.ShowInTaskbar = true;
                vWindow.Show();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void OpenDatabaseWindow(String parentWnd, IBrarenixGenericCallback genericCallback, User user, Boolean is_admin)
        {

            // Refused while the database imports. Otherwise the window gets the user, the admin
            // flag and the password for this setup, and it blocks the parent window while open.
            if (is_db_downloading)
            {
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_BACKGROUND_PROCESS_UNDERWAY));
                return;
            }

            String default_pass = Connection.GetDefaultPassword();
            if (!is_trial) default_pass = CaltaFenManager.pin;

            DatabaseWindow dWindow = new DatabaseWindow(default_pass, CaltaFenManager.msn, CaltaFenManager.url, user, is_admin);
            BrarenixInteropHelper.SetParent(parentWnd, dWindow, genericCallback);
            BrarenixInteropHelper.EnableWindow(parentWnd, false);
            dWindow.ShowDialog();
            BrarenixInteropHelper.EnableWindow(parentWnd, true);
        }

        public Boolean OpenDatabaseLoginWindow(String type, IBrarenixGenericCallback genericCallback, String parentWnd)
        {

            // Returns false while the database imports. For type "cut" the result is the window's
            // login_success; any other type returns true once the window closes.
            if (is_db_downloading)
            {
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CALTAFEN_BACKGROUND_PROCESS_UNDERWAY));
                return false;
            }

            String default_pass = Connection.GetDefaultPassword();
            if (!is_trial) default_pass = CaltaFenManager.pin;

            LoginWindow lWindow = new LoginWindow(this, genericCallback, parentWnd, default_pass, CaltaFenManager.msn, CaltaFenManager.url, type);
            BrarenixInteropHelper.SetParent(parentWnd, lWindow, genericCallback);
            BrarenixInteropHelper.EnableWindow(parentWnd, false);
            lWindow.ShowDialog();
            BrarenixInteropHelper.EnableWindow(parentWnd, true);

            if (type == "cut")
            {
                if (lWindow.login_success)
                {
                    //we got a successful login for an employee...
                    return true;
                } else
                {
                    return false;
                }
            }

            return true; //just leave it at that...
        }

        public void LogActivity(String type, Boolean is_pushed)
        {
            // The type and PIN are stamped on cutLog first. With is_pushed the log is stored
            // locally as already pushed. Otherwise it is posted to url plus "/log_activity" as a
            // one-item JSON list.
            String default_pass = Connection.GetDefaultPassword();
            if (!is_trial) default_pass = CaltaFenManager.pin;
            
            CacheLogController lController = new CacheLogController();
            cutLog.Type = type;
            cutLog.Pin = CaltaFenManager.pin;

            //if it's a local log...let's just push it, otherwise just save it.
            if (is_pushed)
            {
                cutLog.Is_pushed = 1;
                lController.AddLog(cutLog, default_pass);
            } else
            {

                // Stops the outer catch from storing the log a second time when the failure comes
                // after the local save.
                Boolean already_hit_cacheController = false;

                try
                {   
                    //send up logs..
                    JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "/log_activity");
                    request.ContentType = "application/json";
                    request.Method = "POST";

                    List<CacheLog> cutLogs = new List<CacheLog>();
                    cutLogs.Add(cutLog);

                    using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                    {   
                        string baseLog = new JavaScriptSerializer().Serialize(cutLogs);
                        streamWriter.Write(baseLog);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    var response = (HttpWebResponse)request.GetResponse();
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        try
                        {   
                            //read back results
                            var result = reader.ReadToEnd();

                            dynamic responseFromServer = json_serializer.DeserializeObject(result);
                            // An empty "message" in the reply counts as accepted and marks the log
                            // pushed. Any other reply, or a parse error, leaves it unpushed, but
                            // it is stored locally either way.
                            if (responseFromServer["message"] == "")
                            {
                                cutLog.Is_pushed = 1;
                            }


                        } catch (Exception) {
                            //can't log this error
                        }

                        lController.AddLog(cutLog, default_pass);
                        already_hit_cacheController = true;
                    }
                } catch (Exception)
                {   
                    // A failure while connecting, sending or reading the response stores the log
                    // locally unpushed, unless it was already saved.
                    if (!already_hit_cacheController) lController.AddLog(cutLog, default_pass);
                    return;
                }

            }
        }

        /// <summary>
        /// Pushes any notes from the db up the cloud
        /// </summary>
        public void PushVehicleNotes()
        {
            // Collects the notes not yet pushed and posts them to url plus "/log_customer_notes"
            // with the serial and PIN. Nothing is sent when there are none.
            String default_pass = Connection.GetDefaultPassword();
            if (!is_trial) default_pass = CaltaFenManager.pin;

            VehicleController vController = new VehicleController();

            try
            {   
                //send up notes..
                VehicleCustomerNotesCollection vehicles = new VehicleCustomerNotesCollection();
                vehicles.Vehicles = vController.GetAllUnPushedNotes(default_pass);

                if (vehicles.Vehicles.Count == 0)
                {
                    return;
                }

                JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "/log_customer_notes");
                request.ContentType = "application/json";
                request.Method = "POST";

                vehicles.Machine_sn = msn;
                vehicles.Pin = pin;

                using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                {   
                    string notes = new JavaScriptSerializer().Serialize(vehicles);
                    streamWriter.Write(notes);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                var response = (HttpWebResponse)request.GetResponse();
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    try
                    {   
                        //read back results
                        var result = reader.ReadToEnd();

                        dynamic responseFromServer = json_serializer.DeserializeObject(result);
                        // Notes are marked pushed only when the reply's "message" is empty. Every
                        // error is swallowed, so a failed push does not end the import.
                        if (responseFromServer["message"] == "")
                        {
                            vController.CustomerNotesMarkPushed(default_pass);
                        }

                    } catch (Exception e) {
                        //can't log this error
                        Console.WriteLine(e.Message);
                    }
                }
            } catch (Exception)
            {   
                //we dont need to do anything with this error...
            }

        }

        /// <summary>
        /// Pushes any custom file checksums to server (allow server to remove files that have not been re-added)
        /// </summary>
        public Thread HandleCustomChecksumsAsAThread()
        {   
            // Runs a full refresh on a new thread; SaveFile and a successful ValidateUser use it
            // so they do not wait on the server.
            Thread checksumThread = new Thread(() => HandleCustomChecksums(true));
            checksumThread.Start();
            return checksumThread;
        }

        public void HandleCustomChecksums(Boolean refresh_all)
        {

            // Posts the checksums not yet pushed to url plus "/handle_custom_templates", then adds
            // every checksum the server sends back to the local table. Every error is swallowed.
            String default_pass = Connection.GetDefaultPassword();
            if (!is_trial) default_pass = CaltaFenManager.pin;

            VehicleController vController = new VehicleController();

            try
            {   
                //send up checksums..
               CustomTemplateCollection custom_template_collection = new CustomTemplateCollection();
               custom_template_collection.CustomInfo = vController.GetAllUnPushedChecksums(default_pass);
               
                JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "/handle_custom_templates");
                request.ContentType = "application/json";
                request.Method = "POST";

                custom_template_collection.Machine_sn = msn;
                custom_template_collection.Pin = pin;

                // Without refresh_all, IncludeAll is set to "0"; with it, the collection's own
                // value is sent.
                if (!refresh_all) {
                    custom_template_collection.IncludeAll = "0";
                }

                using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                {   
                    string checksums = new JavaScriptSerializer().Serialize(custom_template_collection);
                    streamWriter.Write(checksums);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                var response = (HttpWebResponse)request.GetResponse();
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    try
                    {   
                        //read back results
                        var result = reader.ReadToEnd();

                        dynamic responseFromServer = json_serializer.DeserializeObject(result);
                        //define the library outside the loop so it is only looked up when the name changes
                        VehicleLibrary vehicleLibrary = new VehicleLibrary();
                        VehicleLibraryController libraryController = new VehicleLibraryController();

                        if (responseFromServer["message"] == "")
                        {
                            // Gathers the local ids returned by AddChecksum as a comma list, such
                            // as "4,9", which CleanupChecksums receives on a full refresh.
                            StringBuilder checksum_list = new StringBuilder();
                            int counter = 0;
                            // The reply's "checksums" entries are read in order, each with a
                            // library_name and a checksum.
                            while (counter < responseFromServer["checksums"].Length)
                            {
                                if (vehicleLibrary.Name != responseFromServer["checksums"][counter]["library_name"])
                                {
                                    vehicleLibrary = libraryController.GetByName(responseFromServer["checksums"][counter]["library_name"], default_pass);
                                }

                                //look to see if we have the row available
                                long checksum_local = vController.AddChecksum(vehicleLibrary.Id, responseFromServer["checksums"][counter]["checksum"], default_pass);

                                if (checksum_list.ToString() != "") checksum_list.Append(",");
                                checksum_list.Append(checksum_local);
                                counter++;
                            }

                            //remove the checksums if they exist on the server but not locally...
                            if (refresh_all)
                            {
                                // Only a full refresh passes the list to CleanupChecksums and
                                // marks custom templates pushed; the partial run from OpenFile
                                // only adds checksums.
                                vController.CleanupChecksums(checksum_list.ToString(), default_pass);
                                vController.MarkCustomTemplatePushed(default_pass);
                            }
                        
                        }

                    } catch (Exception e) {
                        Console.WriteLine(e.Message);
                    }
                }
            } catch (Exception)
            {
                //we dont need to do anything with this error...
            }
        }

        /// <summary>
        /// Validates the hidden credentials to ensure the customer is using a valid pin...
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private UserValidationResult ValidateUser(string password)
        {

            // The server is only asked when at least a day has passed since the last recorded
            // check, or when the calendar day has changed. Otherwise the result is returned as
            // newly constructed, with no request made.
            UserValidationResult result = new UserValidationResult();

            DateTime myDate = UserController.GetLastValidationCheckDate(password);
            DateTime curDate = DateTime.Now;
      
            TimeSpan sp = curDate - myDate;

            // For example, a check at 23:50 and a call at 00:10 the next day still reach the
            // server, because the day numbers differ.
            if (sp.Hours >= 24 || sp.Days >= 1 || curDate.Day != myDate.Day)
            {

                try
                {   
                    //send up credentials..
                    JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                    Uri uri = new Uri(url);

                    // Only the host part of url is kept. The request goes over https to the fixed
                    // validation path, with msn and pin form-encoded in the body.
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://" + uri.Host + "/customer_machine_serials/valid_msn");
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Method = "POST";

             
                    using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                    {   
                        System.Collections.Specialized.NameValueCollection outgoingQueryString = HttpUtility.ParseQueryString(string.Empty);
                        outgoingQueryString.Add("msn", msn); //machine sn
                        outgoingQueryString.Add("pin", pin);

                        String paramsFormatted = outgoingQueryString.ToString();

                        streamWriter.Write(paramsFormatted);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    var response = (HttpWebResponse)request.GetResponse();
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        try
                        {   
                            //read back results
                            var resp = reader.ReadToEnd();

                            dynamic responseFromServer = json_serializer.DeserializeObject(resp);

                            // Each top-level key of the JSON reply is handled by name, and unknown
                            // keys are ignored.
                            foreach (KeyValuePair<string, object> item in responseFromServer)
                            {
                                switch (item.Key)
                                {
                                    case "success":
                                        //will return 0 or 1
                                        var success = item.Value;
                                        // success counts only when the deserializer yields an int.
                                        // A 1 also records now as the last check date, a 0 marks
                                        // failure, and any other value leaves Success as it was.
                                        if (success is int)
                                        {
                                            int val = (int)success;
                                            switch (val)
                                            {
                                                case 0:
                                                    result.Success = false;
                                                break;
                                                case 1:
                                                    result.Success = true;
                                                    UserController.UpdateLastValidationCheckDate(password);
                                                break;
                                            }
                                        }
                                    break;
                                    case "days_remaining":
                                        // days_remaining is converted to an int; expiry and error
                                        // are copied as strings and drive the expired or error
                                        // output in LoadDesign and PreCut.
                                        result.DaysRemaining = Convert.ToInt32(item.Value);
                                    break;
                                    case "expiry":
                                        //if the license has expired, this will contain the date of expiry
                                        result.ExpiryDate = (string)item.Value;
                                    break;
                                    case "error":
                                        result.Error = (string)item.Value;
                                    break;
                                }
                            }
                                

                        } catch (Exception e) {
                            Console.WriteLine(e.Message);
                        }
                    }
                } catch (Exception)
                {
                    //we dont need to do anything with this error...
                }




                //push up custom design numbers if they exist..
                if (result.Success)
                {
                    // A failure to reach or read the server is swallowed, leaving the result as
                    // far as it had been filled. A successful check also starts a background
                    // checksum push.
                    HandleCustomChecksumsAsAThread();
                }
            }
            
            return result;
        }

        /// <summary>
        /// Creates the local design and template folders if they are missing
        /// </summary>
        /// <param name="local_path"></param>
        public static void SetupDesignFolders(String local_path)
        {
            // local_path must end with a separator, since "templates\" is appended directly:
            // "base\" gives "base\templates\".
            if (!Directory.Exists(local_path)) Directory.CreateDirectory(local_path);
            if (!Directory.Exists(local_path + @"templates\")) Directory.CreateDirectory(local_path + @"templates\");
        }

        public void SetCacheLog(CacheLog log)
        {
            // Replaces the log that the next LogActivity call will send or store.
            cutLog = log;
        }

        public int Tracking_Reporting()
        {
            return CaltaFenManager.tracking_reporting;
        }

        public int Current_Vehicle_Id()
        {
            return CaltaFenManager.canvas_vehicle_id;
        }

        public String Get_Remote_URL()
        {
            return CaltaFenManager.url;
        }
    }
}
