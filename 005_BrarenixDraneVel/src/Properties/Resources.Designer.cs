namespace Brarenix.DraneVel.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brarenix.DraneVel.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string _cancel {
            get {
                return ResourceManager.GetString("_cancel", resourceCulture);
            }
        }
        
        internal static string ACCESS_DENIED {
            get {
                return ResourceManager.GetString("ACCESS_DENIED", resourceCulture);
            }
        }
        
        internal static string apply {
            get {
                return ResourceManager.GetString("apply", resourceCulture);
            }
        }
        
        internal static string BACKGROUND {
            get {
                return ResourceManager.GetString("BACKGROUND", resourceCulture);
            }
        }
        
        internal static string BROWSE {
            get {
                return ResourceManager.GetString("BROWSE", resourceCulture);
            }
        }
        
        internal static string camera_adjustment_note {
            get {
                return ResourceManager.GetString("camera_adjustment_note", resourceCulture);
            }
        }
        
        internal static string camera_calibration_note_1 {
            get {
                return ResourceManager.GetString("camera_calibration_note_1", resourceCulture);
            }
        }
        
        internal static string camera_calibration_note_2 {
            get {
                return ResourceManager.GetString("camera_calibration_note_2", resourceCulture);
            }
        }
        
        internal static string camera_calibration_note_3 {
            get {
                return ResourceManager.GetString("camera_calibration_note_3", resourceCulture);
            }
        }
        
        internal static string CANCEL {
            get {
                return ResourceManager.GetString("CANCEL", resourceCulture);
            }
        }
        
        internal static string CLICK_HERE {
            get {
                return ResourceManager.GetString("CLICK_HERE", resourceCulture);
            }
        }
        
        internal static string CLOSE {
            get {
                return ResourceManager.GetString("CLOSE", resourceCulture);
            }
        }
        
        internal static string CONNECTION_ERROR {
            get {
                return ResourceManager.GetString("CONNECTION_ERROR", resourceCulture);
            }
        }
        
        internal static string create_1page_swatch {
            get {
                return ResourceManager.GetString("create_1page_swatch", resourceCulture);
            }
        }
        
        internal static string create_swatch {
            get {
                return ResourceManager.GetString("create_swatch", resourceCulture);
            }
        }
        
        internal static string ERROR {
            get {
                return ResourceManager.GetString("ERROR", resourceCulture);
            }
        }
        
        internal static string FILE {
            get {
                return ResourceManager.GetString("FILE", resourceCulture);
            }
        }
        
        internal static string GRID {
            get {
                return ResourceManager.GetString("GRID", resourceCulture);
            }
        }
        
        internal static string GUIDELINE {
            get {
                return ResourceManager.GetString("GUIDELINE", resourceCulture);
            }
        }
        
        internal static string KITCUT {
            get {
                return ResourceManager.GetString("KITCUT", resourceCulture);
            }
        }
        
        internal static string KITCUT_ADD_ROW {
            get {
                return ResourceManager.GetString("KITCUT_ADD_ROW", resourceCulture);
            }
        }
        
        internal static string KITCUT_ADD_ROW_DESC {
            get {
                return ResourceManager.GetString("KITCUT_ADD_ROW_DESC", resourceCulture);
            }
        }
        
        internal static string KITCUT_CANCEL {
            get {
                return ResourceManager.GetString("KITCUT_CANCEL", resourceCulture);
            }
        }
        
        internal static string KITCUT_CONSUMING {
            get {
                return ResourceManager.GetString("KITCUT_CONSUMING", resourceCulture);
            }
        }
        
        internal static string KITCUT_DELIVERY_NUMBER {
            get {
                return ResourceManager.GetString("KITCUT_DELIVERY_NUMBER", resourceCulture);
            }
        }
        
        internal static string KITCUT_ERROR_POSTING {
            get {
                return ResourceManager.GetString("KITCUT_ERROR_POSTING", resourceCulture);
            }
        }
        
        internal static string KITCUT_ERROR_T_RETUNR_MISSING {
            get {
                return ResourceManager.GetString("KITCUT_ERROR_T_RETUNR_MISSING", resourceCulture);
            }
        }
        
        internal static string KITCUT_EXCEPTION {
            get {
                return ResourceManager.GetString("KITCUT_EXCEPTION", resourceCulture);
            }
        }
        
        internal static string KITCUT_I_Box_PRT {
            get {
                return ResourceManager.GetString("KITCUT_I_Box_PRT", resourceCulture);
            }
        }
        
        internal static string KITCUT_I_BOX_PRT_LENGTH {
            get {
                return ResourceManager.GetString("KITCUT_I_BOX_PRT_LENGTH", resourceCulture);
            }
        }
        
        internal static string KITCUT_I_CR_PRT {
            get {
                return ResourceManager.GetString("KITCUT_I_CR_PRT", resourceCulture);
            }
        }
        
        internal static string KITCUT_I_CR_PRT_LENGTH {
            get {
                return ResourceManager.GetString("KITCUT_I_CR_PRT_LENGTH", resourceCulture);
            }
        }
        
        internal static string KITCUT_I_CSLOC {
            get {
                return ResourceManager.GetString("KITCUT_I_CSLOC", resourceCulture);
            }
        }
        
        internal static string KITCUT_I_PBIN {
            get {
                return ResourceManager.GetString("KITCUT_I_PBIN", resourceCulture);
            }
        }
        
        internal static string KITCUT_I_PSLOC {
            get {
                return ResourceManager.GetString("KITCUT_I_PSLOC", resourceCulture);
            }
        }
        
        internal static string KITCUT_I_PSLOC_LENGTH {
            get {
                return ResourceManager.GetString("KITCUT_I_PSLOC_LENGTH", resourceCulture);
            }
        }
        
        internal static string KITCUT_MEASUREMENT_TYPE {
            get {
                return ResourceManager.GetString("KITCUT_MEASUREMENT_TYPE", resourceCulture);
            }
        }
        
        internal static string KITCUT_MEI_M {
            get {
                return ResourceManager.GetString("KITCUT_MEI_M", resourceCulture);
            }
        }
        
        internal static string KITCUT_MEI_P {
            get {
                return ResourceManager.GetString("KITCUT_MEI_P", resourceCulture);
            }
        }
        
        internal static string KITCUT_MISSING_DATA {
            get {
                return ResourceManager.GetString("KITCUT_MISSING_DATA", resourceCulture);
            }
        }
        
        internal static string KITCUT_MISSING_VALUES {
            get {
                return ResourceManager.GetString("KITCUT_MISSING_VALUES", resourceCulture);
            }
        }
        
        internal static string KITCUT_NOT_NUMERIC {
            get {
                return ResourceManager.GetString("KITCUT_NOT_NUMERIC", resourceCulture);
            }
        }
        
        internal static string KITCUT_P_QUANTITY {
            get {
                return ResourceManager.GetString("KITCUT_P_QUANTITY", resourceCulture);
            }
        }
        
        internal static string KITCUT_PART_NUMBER {
            get {
                return ResourceManager.GetString("KITCUT_PART_NUMBER", resourceCulture);
            }
        }
        
        internal static string KITCUT_POST_JOB {
            get {
                return ResourceManager.GetString("KITCUT_POST_JOB", resourceCulture);
            }
        }
        
        internal static string KITCUT_PRODUCING {
            get {
                return ResourceManager.GetString("KITCUT_PRODUCING", resourceCulture);
            }
        }
        
        internal static string KITCUT_QUANTITY {
            get {
                return ResourceManager.GetString("KITCUT_QUANTITY", resourceCulture);
            }
        }
        
        internal static string KITCUT_ROLL_NUMBER {
            get {
                return ResourceManager.GetString("KITCUT_ROLL_NUMBER", resourceCulture);
            }
        }
        
        internal static string KITCUT_SAVE {
            get {
                return ResourceManager.GetString("KITCUT_SAVE", resourceCulture);
            }
        }
        
        internal static string KITCUT_SAVE_DEFAULT_INFO {
            get {
                return ResourceManager.GetString("KITCUT_SAVE_DEFAULT_INFO", resourceCulture);
            }
        }
        
        internal static string KITCUT_SETUP_DEFAULTS {
            get {
                return ResourceManager.GetString("KITCUT_SETUP_DEFAULTS", resourceCulture);
            }
        }
        
        internal static string KITCUT_SQUARE_FOOT {
            get {
                return ResourceManager.GetString("KITCUT_SQUARE_FOOT", resourceCulture);
            }
        }
        
        internal static string KITCUT_SUCCESS {
            get {
                return ResourceManager.GetString("KITCUT_SUCCESS", resourceCulture);
            }
        }
        
        internal static string LAST_UPD_SAVED {
            get {
                return ResourceManager.GetString("LAST_UPD_SAVED", resourceCulture);
            }
        }
        
        internal static string MAINFRAME {
            get {
                return ResourceManager.GetString("MAINFRAME", resourceCulture);
            }
        }
        
        internal static string MAINMENU {
            get {
                return ResourceManager.GetString("MAINMENU", resourceCulture);
            }
        }
        
        internal static string NO_CUTTER_INSTALLED {
            get {
                return ResourceManager.GetString("NO_CUTTER_INSTALLED", resourceCulture);
            }
        }
        
        internal static string NO_PRINTER_INSTALLED {
            get {
                return ResourceManager.GetString("NO_PRINTER_INSTALLED", resourceCulture);
            }
        }
        
        internal static string NO_PRODUCTS_FOUND {
            get {
                return ResourceManager.GetString("NO_PRODUCTS_FOUND", resourceCulture);
            }
        }
        
        internal static string NOTE {
            get {
                return ResourceManager.GetString("NOTE", resourceCulture);
            }
        }
        
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        internal static string PALETTE {
            get {
                return ResourceManager.GetString("PALETTE", resourceCulture);
            }
        }
        
        internal static string REG_ACTIVATE {
            get {
                return ResourceManager.GetString("REG_ACTIVATE", resourceCulture);
            }
        }
        
        internal static string REG_ADDRESS {
            get {
                return ResourceManager.GetString("REG_ADDRESS", resourceCulture);
            }
        }
        
        internal static string REG_ADDRESS2 {
            get {
                return ResourceManager.GetString("REG_ADDRESS2", resourceCulture);
            }
        }
        
        internal static string REG_CANCEL {
            get {
                return ResourceManager.GetString("REG_CANCEL", resourceCulture);
            }
        }
        
        internal static string REG_CITY {
            get {
                return ResourceManager.GetString("REG_CITY", resourceCulture);
            }
        }
        
        internal static string REG_COMPANY {
            get {
                return ResourceManager.GetString("REG_COMPANY", resourceCulture);
            }
        }
        
        internal static string REG_COUNTRY {
            get {
                return ResourceManager.GetString("REG_COUNTRY", resourceCulture);
            }
        }
        
        internal static string REG_DONGLE_SN {
            get {
                return ResourceManager.GetString("REG_DONGLE_SN", resourceCulture);
            }
        }
        
        internal static string REG_EMAIL {
            get {
                return ResourceManager.GetString("REG_EMAIL", resourceCulture);
            }
        }
        
        internal static string REG_EMAIL_CONFIRM {
            get {
                return ResourceManager.GetString("REG_EMAIL_CONFIRM", resourceCulture);
            }
        }
        
        internal static string REG_FAX {
            get {
                return ResourceManager.GetString("REG_FAX", resourceCulture);
            }
        }
        
        internal static string REG_FIRST_NAME {
            get {
                return ResourceManager.GetString("REG_FIRST_NAME", resourceCulture);
            }
        }
        
        internal static string REG_INVALID_EMAIL {
            get {
                return ResourceManager.GetString("REG_INVALID_EMAIL", resourceCulture);
            }
        }
        
        internal static string REG_INVALID_ENTRIES {
            get {
                return ResourceManager.GetString("REG_INVALID_ENTRIES", resourceCulture);
            }
        }
        
        internal static string REG_LAST_NAME {
            get {
                return ResourceManager.GetString("REG_LAST_NAME", resourceCulture);
            }
        }
        
        internal static string REG_MISMATCH_EMAIL {
            get {
                return ResourceManager.GetString("REG_MISMATCH_EMAIL", resourceCulture);
            }
        }
        
        internal static string REG_NOTE {
            get {
                return ResourceManager.GetString("REG_NOTE", resourceCulture);
            }
        }
        
        internal static string REG_NOTE1 {
            get {
                return ResourceManager.GetString("REG_NOTE1", resourceCulture);
            }
        }
        
        internal static string REG_OPTIN1 {
            get {
                return ResourceManager.GetString("REG_OPTIN1", resourceCulture);
            }
        }
        
        internal static string REG_OPTIN2 {
            get {
                return ResourceManager.GetString("REG_OPTIN2", resourceCulture);
            }
        }
        
        internal static string REG_PHONE {
            get {
                return ResourceManager.GetString("REG_PHONE", resourceCulture);
            }
        }
        
        internal static string REG_PHONE_EXT {
            get {
                return ResourceManager.GetString("REG_PHONE_EXT", resourceCulture);
            }
        }
        
        internal static string REG_SERIAL_NUM {
            get {
                return ResourceManager.GetString("REG_SERIAL_NUM", resourceCulture);
            }
        }
        
        internal static string REG_STATE_PROV {
            get {
                return ResourceManager.GetString("REG_STATE_PROV", resourceCulture);
            }
        }
        
        internal static string REG_SUBMIT {
            get {
                return ResourceManager.GetString("REG_SUBMIT", resourceCulture);
            }
        }
        
        internal static string REG_SUCCESS {
            get {
                return ResourceManager.GetString("REG_SUCCESS", resourceCulture);
            }
        }
        
        internal static string REG_ZIP_POSTAL {
            get {
                return ResourceManager.GetString("REG_ZIP_POSTAL", resourceCulture);
            }
        }
        
        internal static string REGISTER {
            get {
                return ResourceManager.GetString("REGISTER", resourceCulture);
            }
        }
        
        internal static string REMOTE_DEVICE_ISSUE {
            get {
                return ResourceManager.GetString("REMOTE_DEVICE_ISSUE", resourceCulture);
            }
        }
        
        internal static string RETRY {
            get {
                return ResourceManager.GetString("RETRY", resourceCulture);
            }
        }
        
        internal static string RULER {
            get {
                return ResourceManager.GetString("RULER", resourceCulture);
            }
        }
        
        internal static string SAVED {
            get {
                return ResourceManager.GetString("SAVED", resourceCulture);
            }
        }
        
        internal static string SEARCHING_FOR_PRODUCTS {
            get {
                return ResourceManager.GetString("SEARCHING_FOR_PRODUCTS", resourceCulture);
            }
        }
        
        internal static string SELECT_PRODUCTS_FROM_LIST {
            get {
                return ResourceManager.GetString("SELECT_PRODUCTS_FROM_LIST", resourceCulture);
            }
        }
        
        internal static string SENDING_JOB {
            get {
                return ResourceManager.GetString("SENDING_JOB", resourceCulture);
            }
        }
        
        internal static string SIGNBLANK {
            get {
                return ResourceManager.GetString("SIGNBLANK", resourceCulture);
            }
        }
        
        internal static string SIGNBLANK_BORDER {
            get {
                return ResourceManager.GetString("SIGNBLANK_BORDER", resourceCulture);
            }
        }
        
        internal static string SIGNBLANK_SHADOW {
            get {
                return ResourceManager.GetString("SIGNBLANK_SHADOW", resourceCulture);
            }
        }
        
        internal static string SIGNBLANKFILL {
            get {
                return ResourceManager.GetString("SIGNBLANKFILL", resourceCulture);
            }
        }
        
        internal static string SMARTBAR {
            get {
                return ResourceManager.GetString("SMARTBAR", resourceCulture);
            }
        }
        
        internal static string SPOOLING {
            get {
                return ResourceManager.GetString("SPOOLING", resourceCulture);
            }
        }
        
        internal static string STATUS {
            get {
                return ResourceManager.GetString("STATUS", resourceCulture);
            }
        }
        
        internal static string SUBMIT {
            get {
                return ResourceManager.GetString("SUBMIT", resourceCulture);
            }
        }
        
        internal static string SUBMITTED {
            get {
                return ResourceManager.GetString("SUBMITTED", resourceCulture);
            }
        }
        
        internal static string THEME {
            get {
                return ResourceManager.GetString("THEME", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_ADD_NEW_TYPE {
            get {
                return ResourceManager.GetString("CALTAFEN_ADD_NEW_TYPE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_ADD_NOTE {
            get {
                return ResourceManager.GetString("CALTAFEN_ADD_NOTE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_ALL {
            get {
                return ResourceManager.GetString("CALTAFEN_ALL", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_BACKGROUND_PROCESS_UNDERWAY {
            get {
                return ResourceManager.GetString("CALTAFEN_BACKGROUND_PROCESS_UNDERWAY", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_BOX_NUMBER {
            get {
                return ResourceManager.GetString("CALTAFEN_BOX_NUMBER", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_BRAND {
            get {
                return ResourceManager.GetString("CALTAFEN_BRAND", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_BRAND_ {
            get {
                return ResourceManager.GetString("CALTAFEN_BRAND_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_BROWSE {
            get {
                return ResourceManager.GetString("CALTAFEN_BROWSE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_BUILD {
            get {
                return ResourceManager.GetString("CALTAFEN_BUILD", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CAR_TYPE {
            get {
                return ResourceManager.GetString("CALTAFEN_CAR_TYPE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CAR_TYPE_ {
            get {
                return ResourceManager.GetString("CALTAFEN_CAR_TYPE_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CATEGORY {
            get {
                return ResourceManager.GetString("CALTAFEN_CATEGORY", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CATEGORY_ {
            get {
                return ResourceManager.GetString("CALTAFEN_CATEGORY_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CI_MISSING_OR_INVALID {
            get {
                return ResourceManager.GetString("CALTAFEN_CI_MISSING_OR_INVALID", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CI_SAVED {
            get {
                return ResourceManager.GetString("CALTAFEN_CI_SAVED", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CLASSIC {
            get {
                return ResourceManager.GetString("CALTAFEN_CLASSIC", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_COMFORT {
            get {
                return ResourceManager.GetString("CALTAFEN_COMFORT", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CONFIRM {
            get {
                return ResourceManager.GetString("CALTAFEN_CONFIRM", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CONFIRM_DELETE_NOTE {
            get {
                return ResourceManager.GetString("CALTAFEN_CONFIRM_DELETE_NOTE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CREATE_REPORT {
            get {
                return ResourceManager.GetString("CALTAFEN_CREATE_REPORT", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CREATED {
            get {
                return ResourceManager.GetString("CALTAFEN_CREATED", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CUSTOMER_INFO_TAB {
            get {
                return ResourceManager.GetString("CALTAFEN_CUSTOMER_INFO_TAB", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CUSTOMER_NOTE {
            get {
                return ResourceManager.GetString("CALTAFEN_CUSTOMER_NOTE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CUSTOMER_NOTE_SAVED {
            get {
                return ResourceManager.GetString("CALTAFEN_CUSTOMER_NOTE_SAVED", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CUSTOMER_NOTE_SUBMITTED {
            get {
                return ResourceManager.GetString("CALTAFEN_CUSTOMER_NOTE_SUBMITTED", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CUT_LOGS_TAB {
            get {
                return ResourceManager.GetString("CALTAFEN_CUT_LOGS_TAB", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CUT_ORDER_NUMBER_TO_LONG {
            get {
                return ResourceManager.GetString("CALTAFEN_CUT_ORDER_NUMBER_TO_LONG", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CUT_REASON_TO_LONG {
            get {
                return ResourceManager.GetString("CALTAFEN_CUT_REASON_TO_LONG", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_CUT_VIN_TO_LONG {
            get {
                return ResourceManager.GetString("CALTAFEN_CUT_VIN_TO_LONG", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_DATABASE_WINDOW {
            get {
                return ResourceManager.GetString("CALTAFEN_DATABASE_WINDOW", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_DATE {
            get {
                return ResourceManager.GetString("CALTAFEN_DATE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_DB_SAVE_LOCATION_NOT_EMPTY {
            get {
                return ResourceManager.GetString("CALTAFEN_DB_SAVE_LOCATION_NOT_EMPTY", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_DELETE {
            get {
                return ResourceManager.GetString("CALTAFEN_DELETE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_DESIGN_FILE_STILL_DOWNLOADING {
            get {
                return ResourceManager.GetString("CALTAFEN_DESIGN_FILE_STILL_DOWNLOADING", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_DOWNLOAD_STATUS {
            get {
                return ResourceManager.GetString("CALTAFEN_DOWNLOAD_STATUS", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_DOWNLOADING_PLEASE_WAIT {
            get {
                return ResourceManager.GetString("CALTAFEN_DOWNLOADING_PLEASE_WAIT", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_EDIT_TYPES {
            get {
                return ResourceManager.GetString("CALTAFEN_EDIT_TYPES", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_EFFICIENCY_ {
            get {
                return ResourceManager.GetString("CALTAFEN_EFFICIENCY_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_EMAIL {
            get {
                return ResourceManager.GetString("CALTAFEN_EMAIL", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_EMAIL_ {
            get {
                return ResourceManager.GetString("CALTAFEN_EMAIL_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_EMPTY_LIBRARY {
            get {
                return ResourceManager.GetString("CALTAFEN_EMPTY_LIBRARY", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_EXPORT_CVS {
            get {
                return ResourceManager.GetString("CALTAFEN_EXPORT_CVS", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_EXPORT_TO_CSV {
            get {
                return ResourceManager.GetString("CALTAFEN_EXPORT_TO_CSV", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FACTORY_NOTE {
            get {
                return ResourceManager.GetString("CALTAFEN_FACTORY_NOTE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FEET {
            get {
                return ResourceManager.GetString("CALTAFEN_FEET", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FIELD_ERROR {
            get {
                return ResourceManager.GetString("CALTAFEN_FIELD_ERROR", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILE_OUT_OF_DATE {
            get {
                return ResourceManager.GetString("CALTAFEN_FILE_OUT_OF_DATE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_ {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_BRAND {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_BRAND", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_CATEGORY {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_CATEGORY", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_CONSUMPTION_TAB {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_CONSUMPTION_TAB", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_DOES_NOT_EXIST {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_DOES_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_INV_TAB {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_INV_TAB", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_INVENTORY_REPORT_TAB {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_INVENTORY_REPORT_TAB", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_LENGTH_ {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_LENGTH_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_LOCK_FAILED {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_LOCK_FAILED", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_MATERIAL_COST_ {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_MATERIAL_COST_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_NAME {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_NAME", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_NAME_ {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_NAME_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_ROLL_COST_PER {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_ROLL_COST_PER", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_SCAN_LOT_NUM {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_SCAN_LOT_NUM", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_SCAN_MAT_NUM {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_SCAN_MAT_NUM", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_TYPE {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_TYPE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_TYPE_ {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_TYPE_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_WIDTH {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_WIDTH", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FILM_WIDTH_ {
            get {
                return ResourceManager.GetString("CALTAFEN_FILM_WIDTH_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FIRSTNAME {
            get {
                return ResourceManager.GetString("CALTAFEN_FIRSTNAME", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FIRSTNAME_ {
            get {
                return ResourceManager.GetString("CALTAFEN_FIRSTNAME_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FLAG_RATE {
            get {
                return ResourceManager.GetString("CALTAFEN_FLAG_RATE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FLAG_RATE_ {
            get {
                return ResourceManager.GetString("CALTAFEN_FLAG_RATE_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_FROM {
            get {
                return ResourceManager.GetString("CALTAFEN_FROM", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_ID {
            get {
                return ResourceManager.GetString("CALTAFEN_ID", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_IMPORT_VEHICLE_ERROR {
            get {
                return ResourceManager.GetString("CALTAFEN_IMPORT_VEHICLE_ERROR", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_INCHES {
            get {
                return ResourceManager.GetString("CALTAFEN_INCHES", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_INCLUDE_BOX_NUM {
            get {
                return ResourceManager.GetString("CALTAFEN_INCLUDE_BOX_NUM", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_INVALID_USER_PASS {
            get {
                return ResourceManager.GetString("CALTAFEN_INVALID_USER_PASS", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_INVENTORY_UNITS {
            get {
                return ResourceManager.GetString("CALTAFEN_INVENTORY_UNITS", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_INVENTORY_UNITS_ {
            get {
                return ResourceManager.GetString("CALTAFEN_INVENTORY_UNITS_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_IS_VALID {
            get {
                return ResourceManager.GetString("CALTAFEN_IS_VALID", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_JOB_REPORT_TAB {
            get {
                return ResourceManager.GetString("CALTAFEN_JOB_REPORT_TAB", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_LAST_MONTH {
            get {
                return ResourceManager.GetString("CALTAFEN_LAST_MONTH", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_LASTNAME {
            get {
                return ResourceManager.GetString("CALTAFEN_LASTNAME", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_LASTNAME_ {
            get {
                return ResourceManager.GetString("CALTAFEN_LASTNAME_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_LCF_PROBLEM {
            get {
                return ResourceManager.GetString("CALTAFEN_LCF_PROBLEM", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_LENGTH_ {
            get {
                return ResourceManager.GetString("CALTAFEN_LENGTH_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_LIBRARY_STILL_LOADING {
            get {
                return ResourceManager.GetString("CALTAFEN_LIBRARY_STILL_LOADING", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_LOGIN {
            get {
                return ResourceManager.GetString("CALTAFEN_LOGIN", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_LOGIN_WINDOW {
            get {
                return ResourceManager.GetString("CALTAFEN_LOGIN_WINDOW", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_LOT_NUMBER {
            get {
                return ResourceManager.GetString("CALTAFEN_LOT_NUMBER", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_LOT_NUMBER_ {
            get {
                return ResourceManager.GetString("CALTAFEN_LOT_NUMBER_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MAKE_ {
            get {
                return ResourceManager.GetString("CALTAFEN_MAKE_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MAT_NUM {
            get {
                return ResourceManager.GetString("CALTAFEN_MAT_NUM", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MAT_NUM_ {
            get {
                return ResourceManager.GetString("CALTAFEN_MAT_NUM_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MESSAGE {
            get {
                return ResourceManager.GetString("CALTAFEN_MESSAGE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MISSING_DATA {
            get {
                return ResourceManager.GetString("CALTAFEN_MISSING_DATA", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MISSING_DESIGN_FILE {
            get {
                return ResourceManager.GetString("CALTAFEN_MISSING_DESIGN_FILE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MISSING_DESIGN_FILE_PLEASE_WAIT {
            get {
                return ResourceManager.GetString("CALTAFEN_MISSING_DESIGN_FILE_PLEASE_WAIT", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MISSING_FILM {
            get {
                return ResourceManager.GetString("CALTAFEN_MISSING_FILM", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MISSING_USER_DESIGN_FILE {
            get {
                return ResourceManager.GetString("CALTAFEN_MISSING_USER_DESIGN_FILE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MISSING_VEHICLEDB {
            get {
                return ResourceManager.GetString("CALTAFEN_MISSING_VEHICLEDB", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MODEL_ {
            get {
                return ResourceManager.GetString("CALTAFEN_MODEL_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_MONTH {
            get {
                return ResourceManager.GetString("CALTAFEN_MONTH", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NEED_FILE_LOCATION {
            get {
                return ResourceManager.GetString("CALTAFEN_NEED_FILE_LOCATION", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NEED_LIBRARY {
            get {
                return ResourceManager.GetString("CALTAFEN_NEED_LIBRARY", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NEW {
            get {
                return ResourceManager.GetString("CALTAFEN_NEW", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NEW_CUT {
            get {
                return ResourceManager.GetString("CALTAFEN_NEW_CUT", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NO_INTERNET {
            get {
                return ResourceManager.GetString("CALTAFEN_NO_INTERNET", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NO_INTERNET_DOWNLOADING_PATTERN {
            get {
                return ResourceManager.GetString("CALTAFEN_NO_INTERNET_DOWNLOADING_PATTERN", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NO_TRIM {
            get {
                return ResourceManager.GetString("CALTAFEN_NO_TRIM", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NOTES {
            get {
                return ResourceManager.GetString("CALTAFEN_NOTES", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NOTHING_OCCURRED {
            get {
                return ResourceManager.GetString("CALTAFEN_NOTHING_OCCURRED", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NOTHING_SELECTED {
            get {
                return ResourceManager.GetString("CALTAFEN_NOTHING_SELECTED", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NUM_CONNECTIONS {
            get {
                return ResourceManager.GetString("CALTAFEN_NUM_CONNECTIONS", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_NUM_CUTS {
            get {
                return ResourceManager.GetString("CALTAFEN_NUM_CUTS", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_OPEN {
            get {
                return ResourceManager.GetString("CALTAFEN_OPEN", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_OPEN_ALTERNATE_VEHICLE_DESIGN {
            get {
                return ResourceManager.GetString("CALTAFEN_OPEN_ALTERNATE_VEHICLE_DESIGN", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_ORDER_NUM_ {
            get {
                return ResourceManager.GetString("CALTAFEN_ORDER_NUM_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_ORIG_ROLL_LENGTH {
            get {
                return ResourceManager.GetString("CALTAFEN_ORIG_ROLL_LENGTH", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PASSWORD {
            get {
                return ResourceManager.GetString("CALTAFEN_PASSWORD", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PASSWORD_ {
            get {
                return ResourceManager.GetString("CALTAFEN_PASSWORD_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PASSWORD_MISSING {
            get {
                return ResourceManager.GetString("CALTAFEN_PASSWORD_MISSING", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PASSWORDS_NO_MATCH {
            get {
                return ResourceManager.GetString("CALTAFEN_PASSWORDS_NO_MATCH", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PATTERN_DOWNLOAD_ERROR {
            get {
                return ResourceManager.GetString("CALTAFEN_PATTERN_DOWNLOAD_ERROR", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PATTERN_NAMES_ {
            get {
                return ResourceManager.GetString("CALTAFEN_PATTERN_NAMES_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PER_SQ_FT {
            get {
                return ResourceManager.GetString("CALTAFEN_PER_SQ_FT", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PERFORMANCE {
            get {
                return ResourceManager.GetString("CALTAFEN_PERFORMANCE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PHONE_ {
            get {
                return ResourceManager.GetString("CALTAFEN_PHONE_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PIECES_ {
            get {
                return ResourceManager.GetString("CALTAFEN_PIECES_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PINNACLE {
            get {
                return ResourceManager.GetString("CALTAFEN_PINNACLE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PLEASE_WAIT {
            get {
                return ResourceManager.GetString("CALTAFEN_PLEASE_WAIT", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PLEASE_WAIT_DOWNLOADING {
            get {
                return ResourceManager.GetString("CALTAFEN_PLEASE_WAIT_DOWNLOADING", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PPF_6_GLOSS {
            get {
                return ResourceManager.GetString("CALTAFEN_PPF_6_GLOSS", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PPF_6_MATTE {
            get {
                return ResourceManager.GetString("CALTAFEN_PPF_6_MATTE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PPF_8 {
            get {
                return ResourceManager.GetString("CALTAFEN_PPF_8", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PRINT_ {
            get {
                return ResourceManager.GetString("CALTAFEN_PRINT_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_PROCESS_STILL_RUNNING_QUESTION {
            get {
                return ResourceManager.GetString("CALTAFEN_PROCESS_STILL_RUNNING_QUESTION", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RATE_ {
            get {
                return ResourceManager.GetString("CALTAFEN_RATE_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RATES_TAB {
            get {
                return ResourceManager.GetString("CALTAFEN_RATES_TAB", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_REASON_FOR_CUT_ {
            get {
                return ResourceManager.GetString("CALTAFEN_REASON_FOR_CUT_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT_REASON_1 {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT_REASON_1", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT_REASON_10 {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT_REASON_10", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT_REASON_11 {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT_REASON_11", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT_REASON_2 {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT_REASON_2", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT_REASON_3 {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT_REASON_3", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT_REASON_4 {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT_REASON_4", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT_REASON_5 {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT_REASON_5", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT_REASON_6 {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT_REASON_6", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT_REASON_7 {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT_REASON_7", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT_REASON_8 {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT_REASON_8", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_RECUT_REASON_9 {
            get {
                return ResourceManager.GetString("CALTAFEN_RECUT_REASON_9", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_REMOVE {
            get {
                return ResourceManager.GetString("CALTAFEN_REMOVE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_REMOVE_TYPE {
            get {
                return ResourceManager.GetString("CALTAFEN_REMOVE_TYPE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_REPASSWORD {
            get {
                return ResourceManager.GetString("CALTAFEN_REPASSWORD", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_REQUIRED {
            get {
                return ResourceManager.GetString("CALTAFEN_REQUIRED", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_REVENUE {
            get {
                return ResourceManager.GetString("CALTAFEN_REVENUE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_REVENUE_ {
            get {
                return ResourceManager.GetString("CALTAFEN_REVENUE_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_ROLE_ {
            get {
                return ResourceManager.GetString("CALTAFEN_ROLE_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_ROLE_REMOTE_ {
            get {
                return ResourceManager.GetString("CALTAFEN_ROLE_REMOTE_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_ROLL_COST {
            get {
                return ResourceManager.GetString("CALTAFEN_ROLL_COST", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_ROLL_COST_ {
            get {
                return ResourceManager.GetString("CALTAFEN_ROLL_COST_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_ROLL_LEN {
            get {
                return ResourceManager.GetString("CALTAFEN_ROLL_LEN", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_SAFETY_STOCK {
            get {
                return ResourceManager.GetString("CALTAFEN_SAFETY_STOCK", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_SAFETY_STOCK_ {
            get {
                return ResourceManager.GetString("CALTAFEN_SAFETY_STOCK_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_SAVE {
            get {
                return ResourceManager.GetString("CALTAFEN_SAVE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_SAVE_PDF {
            get {
                return ResourceManager.GetString("CALTAFEN_SAVE_PDF", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_SCAN_FILM_ {
            get {
                return ResourceManager.GetString("CALTAFEN_SCAN_FILM_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_SELECT_FILE_WINDOW_TITLE {
            get {
                return ResourceManager.GetString("CALTAFEN_SELECT_FILE_WINDOW_TITLE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_SQ_FT_INV {
            get {
                return ResourceManager.GetString("CALTAFEN_SQ_FT_INV", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_SQ_UNITS_ {
            get {
                return ResourceManager.GetString("CALTAFEN_SQ_UNITS_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_STATUS {
            get {
                return ResourceManager.GetString("CALTAFEN_STATUS", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_THIS_MONTH {
            get {
                return ResourceManager.GetString("CALTAFEN_THIS_MONTH", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_THIS_WEEK {
            get {
                return ResourceManager.GetString("CALTAFEN_THIS_WEEK", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_THIS_YEAR {
            get {
                return ResourceManager.GetString("CALTAFEN_THIS_YEAR", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_TO {
            get {
                return ResourceManager.GetString("CALTAFEN_TO", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_TODAY {
            get {
                return ResourceManager.GetString("CALTAFEN_TODAY", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_TOTAL_CUT_TIME_ {
            get {
                return ResourceManager.GetString("CALTAFEN_TOTAL_CUT_TIME_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_UNABLE_TO_CONNECT_DB {
            get {
                return ResourceManager.GetString("CALTAFEN_UNABLE_TO_CONNECT_DB", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_UNABLE_TO_LOCATE_VEHICLE {
            get {
                return ResourceManager.GetString("CALTAFEN_UNABLE_TO_LOCATE_VEHICLE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_UNABLE_TO_VALIDATE_PIN_CORP {
            get {
                return ResourceManager.GetString("CALTAFEN_UNABLE_TO_VALIDATE_PIN_CORP", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_USER {
            get {
                return ResourceManager.GetString("CALTAFEN_USER", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_USER_CONFIRM_DELETE {
            get {
                return ResourceManager.GetString("CALTAFEN_USER_CONFIRM_DELETE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_USER_LABOR_RATE_ {
            get {
                return ResourceManager.GetString("CALTAFEN_USER_LABOR_RATE_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_USER_NOTHING_SELECTED_TO_DEL {
            get {
                return ResourceManager.GetString("CALTAFEN_USER_NOTHING_SELECTED_TO_DEL", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_USERNAME {
            get {
                return ResourceManager.GetString("CALTAFEN_USERNAME", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_USERNAME_ {
            get {
                return ResourceManager.GetString("CALTAFEN_USERNAME_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_USERS_TAB {
            get {
                return ResourceManager.GetString("CALTAFEN_USERS_TAB", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_V_LOAD_LOG_WINDOW_TITLE {
            get {
                return ResourceManager.GetString("CALTAFEN_V_LOAD_LOG_WINDOW_TITLE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_VEH_DATABASE_SETUP_WINDOW {
            get {
                return ResourceManager.GetString("CALTAFEN_VEH_DATABASE_SETUP_WINDOW", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_VEH_DB_CREATOR_DESC {
            get {
                return ResourceManager.GetString("CALTAFEN_VEH_DB_CREATOR_DESC", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_VEH_DB_SAVE_PATH {
            get {
                return ResourceManager.GetString("CALTAFEN_VEH_DB_SAVE_PATH", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_VEHICLE {
            get {
                return ResourceManager.GetString("CALTAFEN_VEHICLE", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_VEHICLE_NOTES {
            get {
                return ResourceManager.GetString("CALTAFEN_VEHICLE_NOTES", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_VIN_ {
            get {
                return ResourceManager.GetString("CALTAFEN_VIN_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_VISION {
            get {
                return ResourceManager.GetString("CALTAFEN_VISION", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_WIDTH_ {
            get {
                return ResourceManager.GetString("CALTAFEN_WIDTH_", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_YEAR {
            get {
                return ResourceManager.GetString("CALTAFEN_YEAR", resourceCulture);
            }
        }
        
        internal static string CALTAFEN_YEAR_ {
            get {
                return ResourceManager.GetString("CALTAFEN_YEAR_", resourceCulture);
            }
        }
        
        internal static string WAITING_TO_BE_SUBMITTED {
            get {
                return ResourceManager.GetString("WAITING_TO_BE_SUBMITTED", resourceCulture);
            }
        }
        
        internal static string WORKSPACE {
            get {
                return ResourceManager.GetString("WORKSPACE", resourceCulture);
            }
        }
        
        internal static string WORKSPACE_COLORS {
            get {
                return ResourceManager.GetString("WORKSPACE_COLORS", resourceCulture);
            }
        }
    }
}
