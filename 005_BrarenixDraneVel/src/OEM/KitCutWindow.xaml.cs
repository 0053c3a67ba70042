/*
 * Hosts a single WPF form where an operator enters a delivery number, produced parts and consumed
 * material rolls, then posts them as one SOAP request and reports the reply. A host drives it
 * through DoAction, which can create the window (after loading defaults from an ini file into
 * KitCutParams), destroy it, or drop cut sizes into the material rows. Each grid is backed by
 * three parallel TextBox lists whose index x is one row, so every row-adding method appends to all
 * three together. Post_Click validates the rows, fills KitCutParams.Products and Materials with
 * the valid ones, sends the envelope and clears the form only after a reply with no error items.
 * The frame's Close is greyed out and cancelled, so only DestroyWindow closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml;
using Brarenix.DraneVel.Common;
using ClrInterface;

namespace Brarenix.DraneVel.OEM
{
    /// <summary>
    /// Interaction logic for KitCutWindow.xaml
    /// </summary>
    public partial class KitCutWindow : Window
    {
        /// <summary>
        /// Win32 flags for EnableMenuItem. MF_BYCOMMAND is zero, so passing MF_GRAYED alone still
        /// selects the item by its command ID, here SC_CLOSE, the system menu's Close entry.
        /// </summary>
        private const UInt32 MF_BYCOMMAND = 0x00000000;
        private const UInt32 MF_GRAYED = 0x00000001;
        private const UInt32 SC_CLOSE = 0xF060;
        private const Int32 WM_SHOWWINDOW = 0x00000018;

        /// <summary>
        /// Parallel row lists: entry x of Product_PartNumberFields, Product_QuantityFields and
        /// Product_MeasureTypeFields are the three boxes of product row x. The posting, reset and
        /// row-adding code index them together, so the three lists must keep equal lengths.
        /// </summary>
        private List<TextBox> Product_PartNumberFields = new List<TextBox>();
        public List<TextBox> Product_QuantityFields = new List<TextBox>();
        public List<TextBox> Product_MeasureTypeFields = new List<TextBox>();

        /// <summary>
        /// Same parallel layout for the material grid: the roll number, size and unit boxes of
        /// material row x share index x.
        /// </summary>
        private List<TextBox> Material_RollNumberFields = new List<TextBox>();
        private List<TextBox> Material_SquareFootFields = new List<TextBox>();
        public List<TextBox> Material_MeasureTypeMFields = new List<TextBox>();

        /// <summary>
        /// The single open window, or null when none is open. CreateWindow refuses to make a second
        /// one, MaterialCut calls are dropped while it is null, and MyWindow_Closing only cancels
        /// closes of the window stored here.
        /// </summary>
        private static KitCutWindow Instance { get; set; }

        /// <summary>
        /// Used in OnSourceInitialized to fetch the window's system menu. Passing false returns the
        /// menu in use rather than reverting it to the default.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        /// Greys out a system-menu item; here it is used only on the Close command.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool EnableMenuItem(IntPtr hMenu, UInt32 uIDEnableItem, UInt32 uEnable);

        /// <summary>
        /// Entry point for host commands: the first in-data string names the action and the second
        /// carries its argument. Returns false only when in-data is empty, or when CreateWindow or
        /// MaterialCut lacks its argument; unknown action names fall through and still return true.
        /// </summary>
        public static bool DoAction(ClrActionEvent actionEvent)
        {
            var inData = actionEvent.GetInData();
            if (inData.Count < 1) return false;

            switch (inData[0])
            {
                case "CreateWindow":
                    if (inData.Count < 2) return false;
                    CreateWindow(inData[1]);
                    break;
                case "DestroyWindow":
                    DestroyWindow();
                    break;
                case "MaterialCut":
                    if (inData.Count < 2) return false;
                    // With no window open, the cut data is discarded and no window is created for
                    // it.
                    KitCutWindow.Instance?.MaterialCut(inData[1]);
break;
            }
            return true;
        }

        /// <summary>
        /// Creates and shows the window once, handing parentWnd to the interop helper; a second
        /// call while one is open does nothing. Defaults are read from, or seeded into, an ini file
        /// under the common application data folder before the window is built, because the
        /// constructor fills its boxes from KitCutParams.
        /// </summary>
        public static void CreateWindow(string parentWnd)
        {
            if (Instance != null) return;

            string ini_file_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brarenix\\kitcut.ini");
            // Built-in fallbacks for every DEFAULTS key. They are used both to write a new ini
            // file and to fill any key that the existing file leaves empty.
            string I_BOX_PRT = "NO23";
            string I_CR_PRT = "NO24";
            string I_CSLOC = "PPSF";
            string I_PBIN = "YCUTOUT";
            string I_PSLOC = "MDC";
            string MEI_P = "EA";
            string MEI_M = "SF";
            string DEFAULT_P_QUANTITY = "1";
            string SAP_SERVER = "https://sap-gateway.example/Routing/RoutingService.svc/secure";
            try
            {
                // A missing file is created with all keys at once. File.AppendText creates the
                // file, and the folder is created first because the writer fails on a missing
                // directory.
                if (!File.Exists(ini_file_path))
                {
                    string dir = Path.GetDirectoryName(ini_file_path);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    using (StreamWriter fs = File.AppendText(ini_file_path))
                    {
                        fs.WriteLine("[DEFAULTS]");
                        fs.WriteLine("I_BOX_PRT=" + I_BOX_PRT);
                        fs.WriteLine("I_CR_PRT=" + I_CR_PRT);
                        fs.WriteLine("I_CSLOC=" + I_CSLOC);
                        fs.WriteLine("I_PBIN=" + I_PBIN);
                        fs.WriteLine("I_PSLOC=" + I_PSLOC);
                        fs.WriteLine("MEI_P=" + MEI_P);
                        fs.WriteLine("MEI_M=" + MEI_M);
                        fs.WriteLine("DEFAULT_P_QUANTITY=" + DEFAULT_P_QUANTITY);
                        fs.WriteLine("SAP_SERVER=" + SAP_SERVER);
                    }
                }

                // Each key follows the same steps: an empty result from Read is replaced by the
                // built-in value, then the key is read again and pushed to KitCutParams, so a
                // value edited in the file wins over the built-in one. Example: a file line
                // I_CSLOC= with nothing after it gets the built-in value written, and that value
                // is then loaded.
                IniFile ini = new IniFile(ini_file_path);
                //I_BOX_PRT
                if (ini.Read("I_BOX_PRT", "DEFAULTS") == "")
                {
                    ini.Write("I_BOX_PRT", I_BOX_PRT, "DEFAULTS");
                }
                KitCutParams.Default_i_box_prt(ini.Read("I_BOX_PRT", "DEFAULTS"));

                //I_CR_PRT
                if (ini.Read("I_CR_PRT", "DEFAULTS") == "")
                {
                    ini.Write("I_CR_PRT", I_CR_PRT, "DEFAULTS");
                }
                KitCutParams.Default_i_cr_prt(ini.Read("I_CR_PRT", "DEFAULTS"));

                //I_CSLOC
                if (ini.Read("I_CSLOC", "DEFAULTS") == "")
                {
                    ini.Write("I_CSLOC", I_CSLOC, "DEFAULTS");
                }
                KitCutParams.Default_i_csloc(ini.Read("I_CSLOC", "DEFAULTS"));

                //I_PBIN
                if (ini.Read("I_PBIN", "DEFAULTS") == "")
                {
                    ini.Write("I_PBIN", I_PBIN, "DEFAULTS");
                }
                KitCutParams.Default_i_pbin(ini.Read("I_PBIN", "DEFAULTS"));

                //I_PSLOC
                if (ini.Read("I_PSLOC", "DEFAULTS") == "")
                {
                    ini.Write("I_PSLOC", I_PSLOC, "DEFAULTS");
                }
                KitCutParams.Default_i_psloc(ini.Read("I_PSLOC", "DEFAULTS"));

                //MEI_P
                if (ini.Read("MEI_P", "DEFAULTS") == "")
                {
                    ini.Write("MEI_P", MEI_P, "DEFAULTS");
                }
                KitCutParams.Default_unit_of_measurement_product(ini.Read("MEI_P", "DEFAULTS"));

                //DEFAULT_P_QUANTITY
                if (ini.Read("DEFAULT_P_QUANTITY", "DEFAULTS") == "")
                {
                    ini.Write("DEFAULT_P_QUANTITY", DEFAULT_P_QUANTITY, "DEFAULTS");
                }
                KitCutParams.Default_prod_quantity(ini.Read("DEFAULT_P_QUANTITY", "DEFAULTS"));

                //MEI_M
                if (ini.Read("MEI_M", "DEFAULTS") == "")
                {
                    ini.Write("MEI_M", MEI_M, "DEFAULTS");
                }
                KitCutParams.Default_unit_of_measurement_material(ini.Read("MEI_M", "DEFAULTS"));

                //SAP_SERVER
                if (ini.Read("SAP_SERVER", "DEFAULTS") == "")
                {
                    ini.Write("SAP_SERVER", SAP_SERVER, "DEFAULTS");
                }
                KitCutParams.Default_sap_server(ini.Read("SAP_SERVER", "DEFAULTS"));
            }
            catch (Exception ex)
            {
                // Any failure while reading or writing the file is only reported. The window is
                // still created below, using whatever KitCutParams already held.
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.ERROR) + ":\n" + ex.Message);
            }

            // The window is stored in Instance before being parented and shown, so the Closing
            // check and MaterialCut see it from the start.
            Instance = new KitCutWindow();
            BrarenixInteropHelper.SetParent(parentWnd, Instance, null);
            Instance.Show();
        }

        /// <summary>
        /// Closes the open window if there is one; with none open, window is null and nothing
        /// happens.
        /// </summary>
        public static void DestroyWindow()
        {
            // Instance is cleared first, so MyWindow_Closing lets this close through.
            KitCutWindow window = Instance;
            Instance = null;
            window?.Close();
        }
        private void MyWindow_Closing(object sender, CancelEventArgs e)
        {
            // Every close request of the open window is cancelled. Together with the greyed
            // system-menu Close, the operator cannot shut the window from its frame; only
            // DestroyWindow closes it.
            e.Cancel = Instance == this;
        }

        /// <summary>
        /// The native handle exists only from SourceInitialized onward, so the system-menu Close
        /// entry is greyed here rather than in the constructor. MyWindow_Closing covers any close
        /// request that still arrives.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var windowInteropHelper = new WindowInteropHelper(this);
            EnableMenuItem(GetSystemMenu(windowInteropHelper.Handle, false), SC_CLOSE, MF_GRAYED);
        }
        /// <summary>
        /// Boxes are registered in the lists before the loops below fill them, because the loops
        /// walk those lists. The defaults come from KitCutParams, so CreateWindow must have loaded
        /// them first.
        /// </summary>
        public KitCutWindow()
        {
            this.InitializeComponent();
            this.DeliveryNumberInputTextBox.Focus();
            this.initialize_arrays();
            this.Closing += MyWindow_Closing;

            foreach (TextBox textBox in this.Product_QuantityFields)
            {
                textBox.Text = KitCutParams.Default_prod_quantity();
            }
            foreach (TextBox textBox in this.Product_MeasureTypeFields)
            {
                textBox.Text = KitCutParams.Default_unit_of_measurement_product();
            }
            foreach (TextBox textBox in this.Material_MeasureTypeMFields)
            {
                textBox.Text = KitCutParams.Default_unit_of_measurement_material();
            }
        }

        /// <summary>
        /// Registers the four product rows and four material rows declared in XAML, in row order;
        /// rows added later append after index 3.
        /// </summary>
        private void initialize_arrays()
        {
            this.Product_PartNumberFields.Add(this.PartNumberInputTextBox0);
            this.Product_PartNumberFields.Add(this.PartNumberInputTextBox1);
            this.Product_PartNumberFields.Add(this.PartNumberInputTextBox2);
            this.Product_PartNumberFields.Add(this.PartNumberInputTextBox3);

            this.Product_QuantityFields.Add(this.QuantityInputTextBox0);
            this.Product_QuantityFields.Add(this.QuantityInputTextBox1);
            this.Product_QuantityFields.Add(this.QuantityInputTextBox2);
            this.Product_QuantityFields.Add(this.QuantityInputTextBox3);

            this.Product_MeasureTypeFields.Add(this.MeasureTypeInputTextBox0);
            this.Product_MeasureTypeFields.Add(this.MeasureTypeInputTextBox1);
            this.Product_MeasureTypeFields.Add(this.MeasureTypeInputTextBox2);
            this.Product_MeasureTypeFields.Add(this.MeasureTypeInputTextBox3);

            this.Material_RollNumberFields.Add(this.RollNumberInputTextBox0);
            this.Material_RollNumberFields.Add(this.RollNumberInputTextBox1);
            this.Material_RollNumberFields.Add(this.RollNumberInputTextBox2);
            this.Material_RollNumberFields.Add(this.RollNumberInputTextBox3);

            this.Material_SquareFootFields.Add(this.SquareFootInputTextBox0);
            this.Material_SquareFootFields.Add(this.SquareFootInputTextBox1);
            this.Material_SquareFootFields.Add(this.SquareFootInputTextBox2);
            this.Material_SquareFootFields.Add(this.SquareFootInputTextBox3);

            this.Material_MeasureTypeMFields.Add(this.MeasureTypeMInputTextBox0);
            this.Material_MeasureTypeMFields.Add(this.MeasureTypeMInputTextBox1);
            this.Material_MeasureTypeMFields.Add(this.MeasureTypeMInputTextBox2);
            this.Material_MeasureTypeMFields.Add(this.MeasureTypeMInputTextBox3);
        }

        /// <summary>
        /// Appends one product row to GridProducing, with an empty part-number box and quantity and
        /// unit boxes prefilled with defaults. The row index is the list count taken before
        /// appending, so with the four XAML rows the first added row is index 4 and its boxes get
        /// the suffix 4.
        /// </summary>
        private void addRowToProducts()
        {
            //First Add A new Row Definition to my grid control using below code
            RowDefinition objRowDefinition = new RowDefinition();
            objRowDefinition.Height = new GridLength(26);
            this.GridProducing.RowDefinitions.Add(objRowDefinition);

            int newRow_iteration = this.Product_PartNumberFields.Count;

            TextBox t1 = new TextBox();
            t1.Width = 147;
            t1.Name = "PartNumberInputTextBox" + newRow_iteration.ToString();
            // Add textbox to the Grid
            Grid.SetRow(t1, newRow_iteration);
            Grid.SetColumn(t1, 0);
            this.GridProducing.Children.Add(t1);

            TextBox t2 = new TextBox();
            t2.Width = 147;
            t2.Name = "QuantityInputTextBox" + newRow_iteration.ToString();
            t2.Text = KitCutParams.Default_prod_quantity();
            // Tab passes over the quantity and unit boxes, so they are reached only by clicking,
            // while the part-number box stays a tab stop.
            t2.AcceptsTab = false;
            t2.IsTabStop = false;
            // Add textbox to the Grid
            Grid.SetRow(t2, newRow_iteration);
            Grid.SetColumn(t2, 1);
            this.GridProducing.Children.Add(t2);

            TextBox t3 = new TextBox();
            t3.Width = 147;
            t3.Name = "MeasureTypeInputTextBox" + newRow_iteration.ToString();
            t3.Text = KitCutParams.Default_unit_of_measurement_product();
            t3.AcceptsTab = false;
            t3.IsTabStop = false;
            // Add textbox to the Grid
            Grid.SetRow(t3, newRow_iteration);
            Grid.SetColumn(t3, 2);
            this.GridProducing.Children.Add(t3);

            // The lists are extended only after the count above was read, so that count still
            // matches the new row's index.
            this.Product_PartNumberFields.Add(t1);
            this.Product_QuantityFields.Add(t2);
            this.Product_MeasureTypeFields.Add(t3);
        }

        /// <summary>
        /// Material counterpart of addRowToProducts on GridConsuming. The size box is left empty
        /// and stays a tab stop, while the unit box is prefilled and skipped by Tab. MaterialCut
        /// relies on the new row landing at the end of the lists.
        /// </summary>
        private void addRowToMaterials()
        {
            //First Add A new Row Definition to my grid control using below code
            RowDefinition objRowDefinition = new RowDefinition();
            objRowDefinition.Height = new GridLength(26);
            this.GridConsuming.RowDefinitions.Add(objRowDefinition);

            int newRow_iteration = this.Material_RollNumberFields.Count;

            TextBox t1 = new TextBox();
            t1.Width = 147;
            t1.Name = "RollNumberInputTextBox" + newRow_iteration.ToString();
            // Add textbox to the Grid
            Grid.SetRow(t1, newRow_iteration);
            Grid.SetColumn(t1, 0);
            this.GridConsuming.Children.Add(t1);

            TextBox t2 = new TextBox();
            t2.Width = 147;
            t2.Name = "SquareFootInputTextBox" + newRow_iteration.ToString();
            // Add textbox to the Grid
            Grid.SetRow(t2, newRow_iteration);
            Grid.SetColumn(t2, 1);
            this.GridConsuming.Children.Add(t2);

            TextBox t3 = new TextBox();
            t3.Width = 147;
            t3.Name = "MeasureTypeMInputTextBox" + newRow_iteration.ToString();
            t3.Text = KitCutParams.Default_unit_of_measurement_material();
            t3.AcceptsTab = false;
            t3.IsTabStop = false;
            // Add textbox to the Grid
            Grid.SetRow(t3, newRow_iteration);
            Grid.SetColumn(t3, 2);
            this.GridConsuming.Children.Add(t3);

            this.Material_RollNumberFields.Add(t1);
            this.Material_SquareFootFields.Add(t2);
            this.Material_MeasureTypeMFields.Add(t3);
        }

        /// <summary>
        /// Validates the form, builds the SOAP envelope, posts it and reports the outcome. The form
        /// is cleared only after a reply without error items, so in every other case the operator
        /// can correct the rows and resend.
        /// </summary>
        private void Post_Click(object sender, RoutedEventArgs e)
        {
            // Fresh lists on each attempt keep rows from an earlier attempt out of this post; they
            // are then filled only with rows that pass validation.
            KitCutParams.Products(new List<KitCutProduct>());
            KitCutParams.Materials(new List<KitCutMaterial>());
            // Yellow marks from a previous attempt are cleared before the rows are checked again.
            this.reset_field_colours();

            bool contains_errors = false;
            // An empty delivery number is flagged, but building continues so that every faulty box
            // is marked in one pass. KitCutParams.Delivery_number then keeps its earlier value and
            // I_VBELN is written from it, though the request is not sent.
            if (this.DeliveryNumberInputTextBox.Text.Trim() == "")
            {
                contains_errors = true;
                this.DeliveryNumberInputTextBox.Background = Brushes.Yellow;
            }
            else
            {
                KitCutParams.Delivery_number(this.DeliveryNumberInputTextBox.Text.Trim());
            }

            StringBuilder sb_errors = new StringBuilder();
            StringBuilder sb_success = new StringBuilder();
            try
            {
                // The envelope is built in memory. CloseOutput false keeps the stream open after
                // the writer closes, so it can be rewound and copied into the request.
                using (MemoryStream stm = new MemoryStream())
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = Encoding.UTF8;
                    settings.OmitXmlDeclaration = false;
                    settings.CloseOutput = false;
                    using (XmlWriter doc_writer = XmlWriter.Create(stm, settings))
                    {
                        //write the xml
                        doc_writer.WriteStartDocument();
                        // SOAP 1.1 Envelope and Body, then the call element whose children,
                        // written below, are the request parameters.
                        doc_writer.WriteStartElement("SOAP-ENV", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                        doc_writer.WriteStartElement("Body", "http://schemas.xmlsoap.org/soap/envelope/");
                        doc_writer.WriteStartElement("yq1", "_-SOLDEREN_-MD_CALTAFEN_RFC", "urn:sap-com:document:sap:rfc:functions");
                        doc_writer.WriteElementString("I_BOX_PRT", KitCutParams.Default_i_box_prt());
                        doc_writer.WriteElementString("I_CR_PRT", KitCutParams.Default_i_cr_prt());
                        doc_writer.WriteElementString("I_CSLOC", KitCutParams.Default_i_csloc());
                        doc_writer.WriteElementString("I_PBIN", KitCutParams.Default_i_pbin());
                        doc_writer.WriteElementString("I_PSLOC", KitCutParams.Default_i_psloc());
                        doc_writer.WriteElementString("I_VBELN", KitCutParams.Delivery_number());
                        // Each material row is checked by KitCutMaterial.is_valid. A valid row
                        // goes both into the envelope as an item and into KitCutParams.Materials;
                        // each of the three named empty results marks one box yellow and sets
                        // contains_errors. Any other result leaves the row out without marking it,
                        // and because is_valid returns a single result, at most one box per row is
                        // marked per attempt.
                        doc_writer.WriteStartElement("T_CONSUME");
                        int ItemCount = this.Material_RollNumberFields.Count;
                        for (int x = 0; x < ItemCount; x++)
                        {
                            KitCutMaterial material = new KitCutMaterial(this.Material_RollNumberFields[x].Text, this.Material_SquareFootFields[x].Text, this.Material_MeasureTypeMFields[x].Text);
                            string valid = material.is_valid();
                            if (valid == "valid")
                            {
                                KitCutParams.Materials().Add(material);
                                doc_writer.WriteStartElement("item");
                                // Values are written from the boxes as typed, untrimmed;
                                // WriteElementString escapes markup characters in the text.
                                doc_writer.WriteElementString("CHARG", this.Material_RollNumberFields[x].Text);
                                doc_writer.WriteElementString("CLABS", this.Material_SquareFootFields[x].Text);
                                doc_writer.WriteElementString("MEINS", this.Material_MeasureTypeMFields[x].Text);
                                doc_writer.WriteEndElement();
                            }
                            else if (valid == "empty-roll_number")
                            {
                                contains_errors = true;
                                this.Material_RollNumberFields[x].Background = Brushes.Yellow;
                            }
                            else if (valid == "empty-size")
                            {
                                contains_errors = true;
                                this.Material_SquareFootFields[x].Background = Brushes.Yellow;
                            }
                            else if (valid == "empty-measurement_type")
                            {
                                contains_errors = true;
                                this.Material_MeasureTypeMFields[x].Background = Brushes.Yellow;
                            }
                        }
                        doc_writer.WriteEndElement();
                        // Product rows follow the same scheme through KitCutProduct, going into
                        // T_MAKING and KitCutParams.Products.
                        doc_writer.WriteStartElement("T_MAKING");
                        ItemCount = this.Product_PartNumberFields.Count;
                        for (int x = 0; x < ItemCount; x++)
                        {
                            KitCutProduct product = new KitCutProduct(this.Product_PartNumberFields[x].Text, this.Product_QuantityFields[x].Text, this.Product_MeasureTypeFields[x].Text);
                            string valid = product.is_valid();
                            if (valid == "valid")
                            {
                                KitCutParams.Products().Add(product);
                                doc_writer.WriteStartElement("item");
                                doc_writer.WriteElementString("MATNR", this.Product_PartNumberFields[x].Text);
                                doc_writer.WriteElementString("CLABS", this.Product_QuantityFields[x].Text);
                                doc_writer.WriteElementString("MEINS", this.Product_MeasureTypeFields[x].Text);
                                doc_writer.WriteEndElement();
                            }
                            else if (valid == "empty-part_number")
                            {
                                contains_errors = true;
                                this.Product_PartNumberFields[x].Background = Brushes.Yellow;
                            }
                            else if (valid == "empty-quantity")
                            {
                                contains_errors = true;
                                this.Product_QuantityFields[x].Background = Brushes.Yellow;
                            }
                            else if (valid == "empty-measurement_type")
                            {
                                contains_errors = true;
                                this.Product_MeasureTypeFields[x].Background = Brushes.Yellow;
                            }
                        }
                        doc_writer.WriteEndElement();
                        // An empty T_RETURN is sent; the reply's T_RETURN is read below for its
                        // result messages.
                        doc_writer.WriteStartElement("T_RETURN");
                        doc_writer.WriteEndElement();
                        doc_writer.WriteEndDocument();
                        // Close flushes the writer, so the stream holds the whole document before
                        // it is rewound.
                        doc_writer.Close();
                    }
                    // Any flagged box stops the post here, after all rows have been checked and
                    // marked; nothing is sent.
                    if (contains_errors == true)
                    {
                        MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.KITCUT_MISSING_VALUES));
                        return;
                    }
                    // Even with no flagged box, a post needs at least one valid product and one
                    // valid material.
                    if (KitCutParams.Products().Count == 0 || KitCutParams.Materials().Count == 0)
                    {
                        MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.KITCUT_MISSING_DATA));
                        return;
                    }
                    // The writer left the stream position at the end; without rewinding, CopyTo
                    // would send an empty body.
                    stm.Seek(0, SeekOrigin.Begin);
                    // The endpoint is the server setting loaded from the ini file, and the request
                    // authenticates with the current Windows user's credentials.
                    HttpWebRequest request = WebRequest.CreateHttp(KitCutParams.Default_sap_server());
                    request.Method = "POST";
                    request.UseDefaultCredentials = true;
                    request.ContentType = "text/xml";

                    using (Stream soapXML = request.GetRequestStream())
                    {
                        stm.CopyTo(soapXML);
                        soapXML.Close();
                    }

                    try
                    {
                        // GetResponse throws WebException for error HTTP statuses, and those are
                        // handled in the catch below.
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                        {
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                var outputDoc = new XmlDocument();
                                outputDoc.Load(response.GetResponseStream());
                                response.Close();

                                // local-name() matches Envelope, Body and Fault whatever prefix or
                                // namespace the reply uses. A fault is shown and ends the post
                                // without clearing the form.
                                XmlNode fault = outputDoc.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*[local-name() = 'Fault']");
                                if (fault != null)
                                {
                                    KitCutWindow.ProcessSOAPFault(outputDoc);
                                    return;
                                }

                                // T_RETURN is looked up anywhere in the reply; a reply that lacks
                                // it is reported as an error in the else branch.
                                XmlNode returnTable = outputDoc.SelectSingleNode("//T_RETURN");
                                if (returnTable != null)
                                {
                                    // The predicate compares the TYPE child's text exactly: items
                                    // of type E count as errors, type S as successes, and other
                                    // types are ignored.
                                    XmlNodeList errs = returnTable.SelectNodes("item[TYPE='E']");
                                    if (errs.Count > 0)
                                    {
                                        contains_errors = true;
                                        foreach (XmlNode err in errs)
                                        {
                                            // Messages are joined with a newline between them,
                                            // each prefixed with " - ", so two errors A and B give
                                            // " - A\n - B". An item without a MESSAGE child
                                            // throws, and the outer catch reports it as a posting
                                            // error.
                                            string errorMessage = err.SelectSingleNode("MESSAGE").InnerText;
                                            if (sb_errors.ToString() != "")
                                            {
                                                sb_errors.Append("\n");
                                            }
                                            sb_errors.Append(" - ");
                                            sb_errors.Append(errorMessage);
                                        }
                                    }
                                    XmlNodeList successes = returnTable.SelectNodes("item[TYPE='S']");
                                    if (successes.Count > 0)
                                    {
                                        foreach (XmlNode success in successes)
                                        {
                                            string successMessage = success.SelectSingleNode("MESSAGE").InnerText;
                                            if (sb_success.ToString() != "")
                                            {
                                                sb_success.Append("\n");
                                            }
                                            sb_success.Append(" - ");
                                            sb_success.Append(successMessage);
                                        }
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.KITCUT_ERROR_T_RETUNR_MISSING));
                                    return;
                                }
                            }
                            else
                            {
                                MessageBox.Show("HTTP Error: " + response.StatusDescription);
                                return;
                            }
                        }
                        // Returned error items are shown and the form is kept for correction. With
                        // none, the success messages are shown and execution goes on to
                        // reset_fields.
                        if (sb_errors.ToString() != "")
                        {
                            MessageBox.Show(sb_errors.ToString());
                            return;
                        }
                        else if (!contains_errors)
                        {
                            MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.KITCUT_SUCCESS) + "\n" + sb_success.ToString());
                        }
                    }
                    catch (WebException ex)
                    {
                        // An error status still carries a body, which is parsed as a SOAP fault.
                        // If parsing fails or the body holds no Fault, the handler below shows the
                        // HTTP status description instead. With no response at all, such as after
                        // a connection failure, the exception message is shown.
                        if (ex.Response != null)
                        {
                            try
                            {
                                var outputDoc = new XmlDocument();
                                outputDoc.Load(ex.Response.GetResponseStream());
                                ex.Response.Close();
                                KitCutWindow.ProcessSOAPFault(outputDoc);
                                return;
                            }
                            catch
                            {
                                // The cast holds because the request was created by
                                // WebRequest.CreateHttp.
                                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.KITCUT_EXCEPTION) + "\n" + ((HttpWebResponse)ex.Response).StatusDescription);
                                return;
                            }
                        }
                        else
                        {
                            MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.KITCUT_EXCEPTION) + "\n" + ex.Message);
                            return;
                        }
                    }
                }
                // Reached only when the reply had a T_RETURN with no error items; the form is
                // cleared for the next delivery.
                this.reset_fields();
            }
            catch (Exception ex)
            {
                // Catches failures outside the GetResponse handling, such as writing the envelope,
                // opening the request stream, or a reply item missing MESSAGE.
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.KITCUT_ERROR_POSTING) + "\n" + ex.Message);
            }
        }

        /// <summary>
        /// Builds one message from the Fault's faultstring, plus a non-empty detail on an indented
        /// second line. It throws when the Fault element or its faultstring is absent; Post_Click
        /// either checks for the Fault first or calls this inside a try.
        /// </summary>
        private static void ProcessSOAPFault(XmlDocument soapFault)
        {
            XmlNode fault = soapFault.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*[local-name() = 'Fault']");
            string error_msg = fault.SelectSingleNode("faultstring").InnerText;
            XmlNode detail = fault.SelectSingleNode("detail");
            if (detail != null && !string.IsNullOrEmpty(detail.InnerText))
            {
                error_msg += "\n  " + detail.InnerText;
            }
            MessageBox.Show("SOAP Fault: " + error_msg);
        }

        /// <summary>
        /// Opens the defaults editor modelessly, owned by this window so that it stays in front of
        /// it, and keeps it off the taskbar.
        /// </summary>
        private void SetupDefaults_Click(object sender, RoutedEventArgs e)
        {
            var kitCutDefaults = new KitCutDefaultsWindow
            {
                ShowInTaskbar = false,
                Owner = this
            };
            kitCutDefaults.Show();
        }

        /// <summary>
        /// Puts a cut size into the first material row with an empty size box, then moves focus to
        /// the next row's roll-number box, adding rows so that box exists. With four rows (0 to 3):
        /// if row 1 is the first empty one, it is filled and row 2 gets focus; if only row 3 is
        /// empty, it is filled and row 4 is added and focused; if all are filled, row 4 is added
        /// and filled, then row 5 is added and focused.
        /// </summary>
        public void MaterialCut(string cutData)
        {
            int ItemCount = this.Material_SquareFootFields.Count;
            bool newRowAdded = false;
            for (int x = 0; x < ItemCount; x++)
            {
                // Only an exactly empty string counts as free; a box holding spaces is treated as
                // filled.
                if (this.Material_SquareFootFields[x].Text == "")
                {
                    this.Material_SquareFootFields[x].Text = cutData;
                    if (x + 1 == ItemCount)
                    {
                        this.addRowToMaterials();
                    }
                    // x + 1 is in range here, because a row was just added when x was the last
                    // index.
                    this.Material_RollNumberFields[x + 1].Focus();
                    newRowAdded = true;
                    break;
                }
            }
            // Reached only when no size box was empty. ItemCount still holds the earlier row
            // count, so it indexes the first row added here.
            if (!newRowAdded)
            {
                this.addRowToMaterials();
                this.Material_SquareFootFields[ItemCount].Text = cutData;
                this.addRowToMaterials();
                this.Material_RollNumberFields[ItemCount + 1].Focus();
            }
        }

        /// <summary>
        /// Resets every row, including added ones: part, roll and size boxes are emptied, quantity
        /// and unit boxes get their defaults, and yellow marks are removed. Rows added during the
        /// session stay in the grids.
        /// </summary>
        private void reset_fields()
        {
            this.DeliveryNumberInputTextBox.Background = Brushes.White;
            this.DeliveryNumberInputTextBox.Text = "";

            int ItemCount = this.Product_PartNumberFields.Count;
            for (int x = 0; x < ItemCount; x++)
            {
                this.Product_PartNumberFields[x].Background = Brushes.White;
                this.Product_QuantityFields[x].Background = Brushes.White;
                this.Product_MeasureTypeFields[x].Background = Brushes.White;

                this.Product_PartNumberFields[x].Text = "";
                this.Product_QuantityFields[x].Text = KitCutParams.Default_prod_quantity();
                this.Product_MeasureTypeFields[x].Text = KitCutParams.Default_unit_of_measurement_product();
            }
            ItemCount = this.Material_RollNumberFields.Count;
            for (int x = 0; x < ItemCount; x++)
            {
                this.Material_RollNumberFields[x].Background = Brushes.White;
                this.Material_SquareFootFields[x].Background = Brushes.White;
                this.Material_MeasureTypeMFields[x].Background = Brushes.White;

                this.Material_RollNumberFields[x].Text = "";
                this.Material_SquareFootFields[x].Text = "";
                this.Material_MeasureTypeMFields[x].Text = KitCutParams.Default_unit_of_measurement_material();
            }
        }

        /// <summary>
        /// Removes only the yellow marks and keeps every typed value, so that Post_Click can
        /// re-mark just the boxes that still fail.
        /// </summary>
        private void reset_field_colours()
        {
            this.DeliveryNumberInputTextBox.Background = Brushes.White;

            int ItemCount = this.Product_PartNumberFields.Count;
            for (int x = 0; x < ItemCount; x++)
            {
                this.Product_PartNumberFields[x].Background = Brushes.White;
                this.Product_QuantityFields[x].Background = Brushes.White;
                this.Product_MeasureTypeFields[x].Background = Brushes.White;
            }
            ItemCount = this.Material_RollNumberFields.Count;
            for (int x = 0; x < ItemCount; x++)
            {
                this.Material_RollNumberFields[x].Background = Brushes.White;
                this.Material_SquareFootFields[x].Background = Brushes.White;
                this.Material_MeasureTypeMFields[x].Background = Brushes.White;
            }
        }

        private void DeliveryNumberInputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void AddProductRow_Click(object sender, RoutedEventArgs e)
        {
            this.addRowToProducts();
        }

        /// <summary>
        /// Assigns the localized description as the button's tooltip each time this tooltip event
        /// is raised.
        /// </summary>
        private void AddProductRow_toolTip(object sender, ToolTipEventArgs e)
        {
            this.AddProductRowButton.ToolTip = LocalizationManager.Instance.LocalizeString(Properties.Resources.KITCUT_ADD_ROW_DESC);
        }

        private void AddMaterialRow_Click(object sender, RoutedEventArgs e)
        {
            this.addRowToMaterials();
        }

        /// <summary>
        /// Same as AddProductRow_toolTip, for the material button.
        /// </summary>
        private void AddMaterialRow_toolTip(object sender, ToolTipEventArgs e)
        {
            this.AddMaterialRowButton.ToolTip = LocalizationManager.Instance.LocalizeString(Properties.Resources.KITCUT_ADD_ROW_DESC);
        }
    }
}
