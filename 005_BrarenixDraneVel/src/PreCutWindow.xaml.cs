/*
 * Runs a pre-cut check for the host. ShowWindow asks the host for pre-cut data as JSON and stops
 * with a message if the host reports one. Otherwise it shows a modal dialog when there are
 * materials or installer codes to pick from. The constructor fills the roll list, disables empty
 * selectors and removes the VIN and work order rows when they are not required. Cut_Click
 * validates the form, builds a tilde-separated result and closes the dialog with success.
 * ShowWindow then hands the host a success flag and that result string as output data.
 */
using ClrInterface;
using System;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Text;

namespace Brarenix.DraneVel
{
    /// <summary>
    /// Interaction logic for PreCutWindow.xaml
    /// </summary>
    public partial class PreCutWindow : Window
    {
        /// <summary>
        /// Returns false when the host message stops the cut or any exception is thrown, and true
        /// otherwise, even when the user cancels; a cancel is reported through the first output
        /// entry instead.
        /// </summary>
        public static bool ShowWindow(ClrActionEvent clrActionEvent)
        {
            try
            {
                StringCollection inData = clrActionEvent.GetInData();

                // The first input entry is the cut length text, or an empty string when the host
                // passes no input.
                string cut_length_str = inData.Count > 0 ? inData[0] : "";

                // The buffer's capacity of 102400 characters is passed to the host together with
                // the buffer, and the text in the buffer is read back afterwards.
                StringBuilder dataIn = new StringBuilder(102400);
                clrActionEvent.m_processEvent("precut", "some info to pass to the query", dataIn, dataIn.Capacity);

                // Drops the first character and the last two characters of the reply and removes
                // every backslash before parsing. A reply shorter than three characters makes
                // Substring throw, which the catch turns into a false return.
                string result = dataIn.ToString().Substring(1, dataIn.ToString().Length - 3).Replace("\\", "");

                StringCollection outData = new StringCollection();

                PreCutData data = JsonConvert.DeserializeObject<PreCutData>(result);

                bool ok = false;
                string return_result = "";
                // A non-empty host message stops the cut: the message is shown and the method
                // returns false without opening the dialog.
                if (data.message != "")
                {
                    MessageBox.Show(data.message);
                    outData.Add("0");
                    return false;
                }
                else
                {
                    // With no materials and no installer codes there is nothing to ask, so the cut
                    // proceeds without showing the dialog and with an empty result. A null
                    // materials list counts as empty.
                    if ((data.materials?.Count ?? 0) > 0 || data.installer_codes.Count > 0)
                    {
                        PreCutWindow preCutWindow = new PreCutWindow(data, cut_length_str);
                        // ShowDialog blocks until Cut_Click or Cancel_Click sets DialogResult, and
                        // only a true result counts as success.
                        if (preCutWindow.ShowDialog() == true)
                        {
                            ok = true;
                        }

                        // After a cancel this is still empty, since only a Cut_Click that passes
                        // validation assigns return_result.
                        return_result = preCutWindow.GetResult();
                    }else
                    {
                        ok = true;
                    }
                    
                }

                // The output always has two entries: "1" or "0", then the result string, for
                // example ["1", "7~name~WO1~VIN1"].
                if (ok)
                {
                    outData.Add("1");
                }
                else
                {
                    outData.Add("0");
                }


                outData.Add(return_result);

                clrActionEvent.SetOutData(outData);
            }
            catch (Exception ex)
            {
                // The error is only written to the console, and no output data is set on this
                // path.
                Console.WriteLine(ex.Message);
                return false;
            }


            return true;
        }

        private double cut_length;
        private List<string> installCodes = new List<string>();
        private List<InstallerCode> InstallCodeObjs = new List<InstallerCode>();
        /// <summary>
        /// These start as true and are cleared in the constructor when the host does not require
        /// the field, which turns off the matching empty-field check in Cut_Click.
        /// </summary>
        private bool cut_requires_vin = true;
        private bool cut_requires_work_order_num = true;

        /// <summary>
        /// Stays empty until Cut_Click passes validation; ShowWindow reads it through GetResult.
        /// </summary>
        public string return_result = "";

        public PreCutWindow(PreCutData data, string length_str)
        {
            InitializeComponent();

            try
            {
                // Parses with the current culture; text that is not a number throws and is handled
                // by the catch below.
                cut_length = Convert.ToDouble(length_str);

                if ((data.materials?.Count ?? 0) == 0 && data.installer_codes.Count == 0)
                {
                    this.DialogResult = false;
                    this.Close();
                }

                List<Material> rollitems = new List<Material>();
                // A placeholder at index 0 with id 0, which Cut_Click treats as "no material
                // chosen".
                rollitems.Add(new Material(0, "-Select-", 0, 0));
                for (int i = 0; i < (data.materials?.Count ?? 0); i++)
                {
                    rollitems.Add(new Material(
                        data.materials[i].id, 
                        data.materials[i].name, 
                        data.materials[i].remaining_length, 
                        data.materials[i].warning_length));
                }
                Roll.ItemsSource = rollitems;
                Roll.SelectedIndex = 0;

                // With no materials the box is disabled, so Cut_Click skips every material check
                // and the placeholder's id 0 goes into the result.
                if ((data.materials?.Count ?? 0) == 0)
                {
                    Label_Roll.IsEnabled = false;
                    Roll.IsEnabled = false;
                }

                installCodes = new List<string>();
                for (int i = 0; i < data.installer_codes.Count; i++)
                {
                    InstallerCode o = new InstallerCode();
                    o.id = data.installer_codes[i].id;
                    o.code = data.installer_codes[i].code;
                    o.name = data.installer_codes[i].name;
                    // Keeps each code together with its name so Cut_Click can map an entered code
                    // to an installer name.
                    InstallCodeObjs.Add(o);
                    installCodes.Add(o.code);
                }

                // A disabled code box makes Cut_Click skip code validation, so the installer name
                // in the result stays empty.
                if (data.installer_codes.Count == 0)
                {
                    Label_InstallerCode.IsEnabled = false;
                    this.InstallerCode.IsEnabled = false;
                }

                if (data.cut_requires_vin == false)
                {
                    cut_requires_vin = false;
                    vin_row.Children.Clear();
                    // Row 6 is removed before row 5 so the first removal does not shift the
                    // second. The work order rows 3 and 4 lie above, so their indexes stay valid.
                    // The grid needs at least seven row definitions for this to work.
                    GridItems.RowDefinitions.RemoveAt(6);
                    GridItems.RowDefinitions.RemoveAt(5);
                }

                if (data.cut_requires_work_order_num == false)
                {
                    cut_requires_work_order_num = false;
                    workorder_row.Children.Clear();
                    // Row 4 is removed before row 3 for the same reason: removing the higher index
                    // first leaves the lower one unchanged.
                    GridItems.RowDefinitions.RemoveAt(4);
                    GridItems.RowDefinitions.RemoveAt(3);
                }

                this.Topmost = true;                
            }
            catch (Exception)
            {
                this.DialogResult = false;
                this.Close();
            }

            
            
        }


        public string GetResult()
        {
            return return_result;
        }

        private void Cut_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder formErrors = new StringBuilder();
            // Read before the checks because its id also goes into the result; while the box is
            // disabled this is still the placeholder.
            Material selectedRoll = (Material)Roll.SelectedItem;

            if (Roll.IsEnabled)
            {
                if (selectedRoll.id == 0)
                {
                    formErrors.Append("- ");
                    formErrors.Append("Select Material");
                }else if (selectedRoll.remaining_length < this.cut_length)
                {
                    formErrors.Append("- ");
                    formErrors.Append("Selected material's length remaining: ");
                    formErrors.Append(selectedRoll.remaining_length.ToString(
                        "#,##0.00", System.Globalization.CultureInfo.CurrentCulture
                        ));
                    formErrors.Append(". Length required for cut: ");
                    formErrors.Append(this.cut_length);
                }
                else if (selectedRoll.remaining_length <= selectedRoll.warning_length)
                {
                    StringBuilder tmp_warning = new StringBuilder("Warning: Material remaining ");
                    tmp_warning.Append(selectedRoll.remaining_length.ToString(
                        "#,##0.00", System.Globalization.CultureInfo.CurrentCulture
                        ));
                    tmp_warning.Append(". And after cut ");
                    tmp_warning.Append((selectedRoll.remaining_length - this.cut_length).ToString(
                        "#,##0.00", System.Globalization.CultureInfo.CurrentCulture
                        ));
                    MessageBox.Show(tmp_warning.ToString());
                }
            }

            string enteredCode = InstallerCode.Password.Trim();
            string installerName = "";
            string separator;
            if (InstallerCode.IsEnabled)
            {
                bool codeFound = false;
                if (enteredCode != "")
                {
                    // Every entry is scanned without stopping, so when codes repeat, the last
                    // matching entry's name is used; an empty entry never matches.
                    foreach (InstallerCode codeObj in InstallCodeObjs)
                    {
                        if (enteredCode == codeObj.code)
                        {
                            installerName = codeObj.name;
                            codeFound = true;
                        }
                    }
                }

                if (!codeFound)
                {
                    // Each error after the first starts on a new line, so the message becomes a
                    // list of items that each begin with a dash.
                    if (formErrors.ToString() != "")
                    {
                        formErrors.Append("\n");
                    }
                    formErrors.Append("- ");
                    formErrors.Append("Invalid Installation Code");
                }
            }

            if (cut_requires_vin && VIN.Text.Trim() == "")
            {
                if (formErrors.ToString() != "")
                {
                    formErrors.Append("\n");
                }
                formErrors.Append("- ");
                formErrors.Append("VIN is required");
            }

            if (cut_requires_work_order_num && WorkOrder.Text.Trim() == "")
            {
                if (formErrors.ToString() != "")
                {
                    formErrors.Append("\n");
                }
                formErrors.Append("- ");
                formErrors.Append("Work Order number is required");
            }


            // All errors are shown together, and the dialog stays open so the user can correct
            // them.
            if (formErrors.ToString() != "")
            {
                MessageBox.Show(formErrors.ToString());
                return;
            }

            separator = "~";
            // Joins roll id, installer name, work order and VIN with "~". For example, roll 7,
            // work order "WO1" and VIN "VIN1" give "7~name~WO1~VIN1".
            return_result = selectedRoll.id + separator + installerName + separator + WorkOrder.Text.Trim() + separator + VIN.Text.Trim();
            // Setting DialogResult to true closes the dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
