/*
 * Fills nine text boxes from the current KitCutParams values when the window opens. On Save it
 * trims each box, writes the nine [DEFAULTS] keys to kitcut.ini, copies the same trimmed values
 * into KitCutParams and closes. The file is written before memory, so an exception part way leaves
 * any keys already written in the file, KitCutParams unchanged, and the window open with the error
 * shown.
 */
using System;
using System.IO;
using System.Windows;
using Brarenix.DraneVel.Common;

namespace Brarenix.DraneVel.OEM
{
    /// <summary>
    /// Edits the [DEFAULTS] of kitcut.ini that KitCutWindow.CreateWindow loads into KitCutParams.
    /// Save writes them to the file and to KitCutParams, so rows added or reset from now on use
    /// them; Cancel keeps the old ones.
    /// </summary>
    public partial class KitCutDefaultsWindow : Window
    {
        public KitCutDefaultsWindow()
        {
            this.InitializeComponent();
            this.IBoxPrtTextBox.Text = KitCutParams.Default_i_box_prt();
            this.ICrPrtTextBox.Text = KitCutParams.Default_i_cr_prt();
            this.ICslocTextBox.Text = KitCutParams.Default_i_csloc();
            this.IPbinTextBox.Text = KitCutParams.Default_i_pbin();
            this.IPslocTextBox.Text = KitCutParams.Default_i_psloc();
            this.MeiPTextBox.Text = KitCutParams.Default_unit_of_measurement_product();
            this.ProdQuantityTextBox.Text = KitCutParams.Default_prod_quantity();
            this.MeiMTextBox.Text = KitCutParams.Default_unit_of_measurement_material();
            this.SapServerTextBox.Text = KitCutParams.Default_sap_server();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The file sits in a Brarenix folder under the machine-wide application data
                // folder, so every user of the machine shares one set of defaults.
                string ini_file_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brarenix\\kitcut.ini");
                IniFile ini = new IniFile(ini_file_path);
                // Each Write takes key, value and section. Each key is paired with the box behind
                // one KitCutParams default, e.g. MEI_M with MeiMTextBox and
                // Default_unit_of_measurement_material.
                ini.Write("I_BOX_PRT", this.IBoxPrtTextBox.Text.Trim(), "DEFAULTS");
                ini.Write("I_CR_PRT", this.ICrPrtTextBox.Text.Trim(), "DEFAULTS");
                ini.Write("I_CSLOC", this.ICslocTextBox.Text.Trim(), "DEFAULTS");
                ini.Write("I_PBIN", this.IPbinTextBox.Text.Trim(), "DEFAULTS");
                ini.Write("I_PSLOC", this.IPslocTextBox.Text.Trim(), "DEFAULTS");
                ini.Write("MEI_P", this.MeiPTextBox.Text.Trim(), "DEFAULTS");
                ini.Write("DEFAULT_P_QUANTITY", this.ProdQuantityTextBox.Text.Trim(), "DEFAULTS");
                ini.Write("MEI_M", this.MeiMTextBox.Text.Trim(), "DEFAULTS");
                ini.Write("SAP_SERVER", this.SapServerTextBox.Text.Trim(), "DEFAULTS");

                // The values are trimmed the same way as for the file, so memory and kitcut.ini
                // agree. This matters because the is_valid methods of KitCutProduct and
                // KitCutMaterial compare row values to these defaults exactly, without trimming.
                KitCutParams.Default_i_box_prt(this.IBoxPrtTextBox.Text.Trim());
                KitCutParams.Default_i_cr_prt(this.ICrPrtTextBox.Text.Trim());
                KitCutParams.Default_i_csloc(this.ICslocTextBox.Text.Trim());
                KitCutParams.Default_i_pbin(this.IPbinTextBox.Text.Trim());
                KitCutParams.Default_i_psloc(this.IPslocTextBox.Text.Trim());
                KitCutParams.Default_unit_of_measurement_product(this.MeiPTextBox.Text.Trim());
                KitCutParams.Default_prod_quantity(this.ProdQuantityTextBox.Text.Trim());
                KitCutParams.Default_unit_of_measurement_material(this.MeiMTextBox.Text.Trim());
                KitCutParams.Default_sap_server(this.SapServerTextBox.Text.Trim());
                // Closing comes only after both the file and memory are written. On an exception
                // the window stays open with the operator's text, so Save can be tried again.
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(LocalizationManager.Instance.LocalizeString(Properties.Resources.ERROR) + ":\n" + ex.Message);
            }
        }
    }
}
