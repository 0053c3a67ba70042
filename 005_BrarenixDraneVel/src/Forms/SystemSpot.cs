/*
 * Edits a table of named spot colours kept in SpotAppend.xml under the application's startup
 * folder. OnLoadForm reads the file into the SpotColor DataSet and binds its first table to three
 * grids through DataViews filtered on the type column. The filters are '2' for the Lab grid, '0'
 * for the grid under the RGB label and '1' for the grid under the CMYK label. Each grid has its
 * own CellValidating handler that fills in defaults and range-checks entries, while the DataError
 * and CellEndEdit handlers are shared through the sender. Saving writes the whole DataSet back to
 * the same path, and the other button closes without writing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Brarenix.DraneVel.Properties;
using Brarenix.DraneVel.Utilities;

namespace Brarenix.DraneVel.Forms
{
    public class SystemSpot : Form
    {
        private IContainer components;

        /// <summary>
        /// Shows rows whose type is '2', with f1 to f3 headed L, a and b, and is checked by
        /// OnG1CellValidating.
        /// </summary>
        internal DataGridView DataGridView1;

        internal TextBox TextBox1;

        internal Button ReadXmlButton;

        internal Button ShowSchemaButton;

        /// <summary>
        /// Holds the file contents, and all three grids view its first table, so an edit in any
        /// grid changes what OnSaveNExit writes.
        /// </summary>
        internal DataSet SpotColor;

        internal Button Button1;

        /// <summary>
        /// Shows rows whose type is '0' and sits under the RGB label.
        /// </summary>
        internal DataGridView DataGridView2;

        /// <summary>
        /// Shows rows whose type is '1' and sits under the CMYK label; it is the only grid that
        /// keeps f4 visible.
        /// </summary>
        internal DataGridView DataGridView3;

        internal Label Label1;

        internal Label Label2;

        internal Label Label3;

        internal Button Button2;

        internal Button Button3;

        public SystemSpot()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that centering uses the client size set there.
            CenterToScreen();
        }

        /// <summary>
        /// Gives a bound column a new header, centres its header and cell text, and sets a minimum
        /// width. The column is looked up by its data name, so that name must exist in the bound
        /// table, or the lookup yields null and the next line throws. The header text is more than
        /// a label, because the validation handlers choose their checks by comparing against it.
        /// </summary>
        private void SetColumsName(ref DataGridView dataGridView, string szCurCol, string szNewCol, int nMinimumWidth)
        {
            DataGridViewColumn column = dataGridView.Columns[szCurCol];
            column.HeaderText = szNewCol;
            column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            column.MinimumWidth = nMinimumWidth;
        }

        private void OnLoadForm(object sender, EventArgs e)
        {
            string startupPath = Application.StartupPath;

            // OnSaveNExit builds the same path, so loading and saving use the same file.
            startupPath += "\\PDF\\Resource\\SpotAppend.xml";

            // If the file is missing or unreadable, the form is disposed, the path is reported and
            // the method returns before any grid is bound.
            try
            {
                SpotColor.ReadXml(startupPath);
            }
            catch (Exception ex)
            {
                Dispose();
                MessageBox.Show(Translator.Translate(Resources.REG_NOTE) + startupPath, Translator.Translate(Resources.REG_NOTE), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                ex.ToString();
                return;
            }

            // Each view wraps the same table, and only its RowFilter differs; the filter is a
            // string comparison on the type column.
            DataView dataView = new DataView();
            dataView.Table = SpotColor.Tables[0];

            DataColumn[] primaryKey = new DataColumn[1]
            {
        dataView.Table.Columns[0]
            };
            // Column 0 becomes the key, so its values must be unique across all three types. A
            // duplicate entered in any grid raises a ConstraintException that reaches
            // OnDataGridDataError.
            dataView.Table.PrimaryKey = primaryKey;
            dataView.AllowDelete = true;
            dataView.AllowEdit = true;
            dataView.RowFilter = "type = '2'";
            DataGridView1.DataSource = dataView;
            SetColumsName(ref DataGridView1, "name", Translator.Translate(Resources.REG_NOTE), 200);
            SetColumsName(ref DataGridView1, "f1", "L", 60);
            SetColumsName(ref DataGridView1, "f2", "a", 60);
            SetColumsName(ref DataGridView1, "f3", "b", 60);
            // Lab uses three values, so f4 and type are hidden here; the validating handler fills
            // in the type.
            DataGridView1.Columns["f4"].Visible = false;
            DataGridView1.Columns["type"].Visible = false;
            DataGridView1.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font(DataGridView1.Font, System.Drawing.FontStyle.Bold);

            DataView dataView2 = new DataView();
            dataView2.Table = SpotColor.Tables[0];

            DataColumn[] primaryKey2 = new DataColumn[1]
            {
        dataView2.Table.Columns[0]
            };
            dataView2.Table.PrimaryKey = primaryKey2;
            dataView2.AllowDelete = true;
            dataView2.AllowEdit = true;
            dataView2.RowFilter = "type = '0'";
            DataGridView2.DataSource = dataView2;
            SetColumsName(ref DataGridView2, "name", Translator.Translate(Resources.REG_NOTE), 200);
            SetColumsName(ref DataGridView2, "f1", Translator.Translate(Resources.REG_NOTE), 60);
            SetColumsName(ref DataGridView2, "f2", Translator.Translate(Resources.REG_NOTE), 60);
            SetColumsName(ref DataGridView2, "f3", Translator.Translate(Resources.REG_NOTE), 60);
            DataGridView2.Columns["f4"].Visible = false;
            DataGridView2.Columns["type"].Visible = false;
            DataGridView2.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font(DataGridView2.Font, System.Drawing.FontStyle.Bold);

            DataView dataView3 = new DataView();
            dataView3.Table = SpotColor.Tables[0];

            DataColumn[] primaryKey3 = new DataColumn[1]
            {
        dataView3.Table.Columns[0]
            };
            dataView3.Table.PrimaryKey = primaryKey3;
            dataView3.AllowDelete = true;
            dataView3.AllowEdit = true;
            dataView3.RowFilter = "type = '1'";
            DataGridView3.DataSource = dataView3;
            SetColumsName(ref DataGridView3, "name", Translator.Translate(Resources.REG_NOTE), 200);
            SetColumsName(ref DataGridView3, "f1", Translator.Translate(Resources.REG_NOTE), 60);
            SetColumsName(ref DataGridView3, "f2", Translator.Translate(Resources.REG_NOTE), 60);
            SetColumsName(ref DataGridView3, "f3", Translator.Translate(Resources.REG_NOTE), 60);
            // Unlike the other two grids, this one shows f4 as a fourth value, and only type is
            // hidden.
            SetColumsName(ref DataGridView3, "f4", Translator.Translate(Resources.REG_NOTE), 60);
            DataGridView3.Columns["type"].Visible = false;
            DataGridView3.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font(DataGridView3.Font, System.Drawing.FontStyle.Bold);
        }

        /// <summary>
        /// Runs when a Lab cell is about to lose focus. It fills defaults into the row first, then
        /// flags an empty cell under the translated header, then skips range checks for the new-row
        /// placeholder. Finally it cancels the edit when L is outside 0 to 100, or a or b is
        /// outside -128 to 127.
        /// </summary>
        private void OnG1CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            decimal result;
            string headerText = DataGridView1.Columns[e.ColumnIndex].HeaderText;

            // Index 5 is treated as the type cell. When it is empty, index 4 gets '0' and type
            // gets '2', the value this view filters on, so the row stays visible in this grid.
            if (DBNull.Value.Equals(DataGridView1.Rows[e.RowIndex].Cells[5].Value))
            {
                DataGridView1.Rows[e.RowIndex].Cells[4].Value = "0";
                DataGridView1.Rows[e.RowIndex].Cells[5].Value = "2";
            }

            // Replaces DBNull with 0 at indices 1 through Count-3. With six columns that covers 1
            // to 3 and leaves the last two to the step above.
            for (int i = 1; i < DataGridView1.Columns.Count - 2; i++)
            {
                if (DBNull.Value.Equals(DataGridView1.Rows[e.RowIndex].Cells[i].Value))
                {
                    DataGridView1.Rows[e.RowIndex].Cells[i].Value = 0;
                }
            }

            // Sets the error text but leaves e.Cancel false, so an empty value still commits, and
            // OnDataGridCellEndEdit then clears the text.
            if (headerText.Equals(Translator.Translate(Resources.REG_NOTE)) && string.IsNullOrEmpty(e.FormattedValue.ToString()))
            {
                DataGridView1.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
            }

            // The defaults above have already been written, even for the placeholder row.
            if (DataGridView1.Rows[e.RowIndex].IsNewRow)
            {
                return;
            }

            if (headerText.Equals("L"))
            {
                // Example: '100.5' parses but exceeds 100, so the cell keeps focus and shows an
                // error; text that does not parse fails the same way.
                if (!decimal.TryParse(e.FormattedValue.ToString(), out result) || result < 0.0m || result > 100m)
                {
                    DataGridView1.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
                    e.Cancel = true;
                }
            }

            if (headerText.Equals("a"))
            {
                // Both -128 and 127 are accepted, but -128.5 is rejected.
                if (!decimal.TryParse(e.FormattedValue.ToString(), out result) || result < -128.0m || result > 127m)
                {
                    DataGridView1.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
                    e.Cancel = true;
                }
            }

            if (headerText.Equals("b"))
            {
                if (!decimal.TryParse(e.FormattedValue.ToString(), out result) || result < -128.0m || result > 127m)
                {
                    DataGridView1.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Follows the flow of OnG1CellValidating with type '0', but values must be whole numbers
        /// from 0 to 255. Its three range checks compare the header against the same translated
        /// text that SetColumsName gave to each visible column of this grid.
        /// </summary>
        private void OnG2CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            int result;
            string headerText = DataGridView2.Columns[e.ColumnIndex].HeaderText;

            // When the type cell is empty, index 4 gets '0' and type gets '0', which matches this
            // view's filter.
            if (DBNull.Value.Equals(DataGridView2.Rows[e.RowIndex].Cells[5].Value))
            {
                DataGridView2.Rows[e.RowIndex].Cells[4].Value = "0";
                DataGridView2.Rows[e.RowIndex].Cells[5].Value = "0";
            }

            for (int i = 1; i < DataGridView2.Columns.Count - 2; i++)
            {
                if (DBNull.Value.Equals(DataGridView2.Rows[e.RowIndex].Cells[i].Value))
                {
                    DataGridView2.Rows[e.RowIndex].Cells[i].Value = 0;
                }
            }

            if (headerText.Equals(Translator.Translate(Resources.REG_NOTE)) && string.IsNullOrEmpty(e.FormattedValue.ToString()))
            {
                DataGridView2.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
            }

            if (DataGridView2.Rows[e.RowIndex].IsNewRow)
            {
                return;
            }

            if (headerText.Equals(Translator.Translate(Resources.REG_NOTE)))
            {
                // Example: '256' fails the range and '12.5' fails the int parse, so both cancel,
                // while '255' passes.
                if (!int.TryParse(e.FormattedValue.ToString(), out result) || result < 0 || result > 255)
                {
                    DataGridView2.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
                    e.Cancel = true;
                }
            }

            if (headerText.Equals(Translator.Translate(Resources.REG_NOTE)))
            {
                if (!int.TryParse(e.FormattedValue.ToString(), out result) || result < 0 || result > 255)
                {
                    DataGridView2.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
                    e.Cancel = true;
                }
            }

            if (headerText.Equals(Translator.Translate(Resources.REG_NOTE)))
            {
                if (!int.TryParse(e.FormattedValue.ToString(), out result) || result < 0 || result > 255)
                {
                    DataGridView2.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Follows the same flow for type '1', with whole numbers from 0 to 100 and four range
        /// checks, because f4 is shown here.
        /// </summary>
        private void OnG3CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            int result;
            string headerText = DataGridView3.Columns[e.ColumnIndex].HeaderText;
            // Only the type cell is set, to '1'. Index 4 is visible in this grid and is left to
            // the loop below.
            if (DBNull.Value.Equals(DataGridView3.Rows[e.RowIndex].Cells[5].Value))
            {
                DataGridView3.Rows[e.RowIndex].Cells[5].Value = "1";
            }

            // The bound is Count-1, so f4 also gets 0. With six columns that covers indices 1 to
            // 4.
            for (int i = 1; i < DataGridView3.Columns.Count - 1; i++)
            {
                if (DBNull.Value.Equals(DataGridView3.Rows[e.RowIndex].Cells[i].Value))
                {
                    DataGridView3.Rows[e.RowIndex].Cells[i].Value = 0;
                }
            }

            if (headerText.Equals(Translator.Translate(Resources.REG_NOTE)) && string.IsNullOrEmpty(e.FormattedValue.ToString()))
            {
                DataGridView3.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
            }

            if (DataGridView3.Rows[e.RowIndex].IsNewRow)
            {
                return;
            }

            if (headerText.Equals(Translator.Translate(Resources.REG_NOTE)))
            {
                // Example: '101' is rejected, while '0' and '100' pass.
                if (!int.TryParse(e.FormattedValue.ToString(), out result) || result < 0 || result > 100)
                {
                    DataGridView3.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
                    e.Cancel = true;
                }
            }

            if (headerText.Equals(Translator.Translate(Resources.REG_NOTE)))
            {
                if (!int.TryParse(e.FormattedValue.ToString(), out result) || result < 0 || result > 100)
                {
                    DataGridView3.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
                    e.Cancel = true;
                }
            }

            if (headerText.Equals(Translator.Translate(Resources.REG_NOTE)))
            {
                if (!int.TryParse(e.FormattedValue.ToString(), out result) || result < 0 || result > 100)
                {
                    DataGridView3.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
                    e.Cancel = true;
                }
            }

            if (headerText.Equals(Translator.Translate(Resources.REG_NOTE)))
            {
                if (!int.TryParse(e.FormattedValue.ToString(), out result) || result < 0 || result > 100)
                {
                    DataGridView3.Rows[e.RowIndex].ErrorText = Translator.Translate(Resources.REG_NOTE);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Shared by all three grids. It shows a box with the translated text for every data error
        /// before it checks the context.
        /// </summary>
        private void OnDataGridDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            string REG_NOTE = Translator.Translate(Resources.REG_NOTE);
            string message = Translator.Translate(Resources.REG_NOTE);

            MessageBox.Show(message, REG_NOTE);

            // When a commit fails, the row's error text is cleared; when a cell change fails, a
            // second box is shown.
            if (e.Context == DataGridViewDataErrorContexts.Commit)
            {
                ((DataGridView)sender).Rows[e.RowIndex].ErrorText = string.Empty;
            }
            else if (e.Context == DataGridViewDataErrorContexts.CurrentCellChange)
            {
                message = "Cell change";
                MessageBox.Show(message);
            }
            else if (e.Context != DataGridViewDataErrorContexts.Parsing && e.Context != DataGridViewDataErrorContexts.LeaveControl && e.Exception is ConstraintException)
            {
                // A constraint violation outside the parsing and leave-control contexts, such as a
                // duplicate key in column 0, is marked on the row and the cell and is not
                // rethrown.
                message = "an error";
                DataGridView dataGridView = (DataGridView)sender;
                dataGridView.Rows[e.RowIndex].ErrorText = message;
                dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = message;
                e.ThrowException = false;
            }
        }

        /// <summary>
        /// Clears the row error once an edit ends. CellEndEdit is not raised while a cancelled
        /// validation keeps the cell in edit mode.
        /// </summary>
        private void OnDataGridCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            ((DataGridView) sender).Rows[e.RowIndex].ErrorText = string.Empty;
        }

        /// <summary>
        /// Writes the whole DataSet, rows of all three types, over the file read at load, then
        /// closes the form.
        /// </summary>
        private void OnSaveNExit(object sender, EventArgs e)
        {
            string startupPath = Application.StartupPath;
            startupPath += "\\PDF\\Resource\\SpotAppend.xml";
            SpotColor.WriteXml(startupPath);
            Close();
        }

        /// <summary>
        /// Closes the form, and this path does not write the file.
        /// </summary>
        private void OnExitNoSave(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Disposes components only when called through Dispose() and not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, places and wires the controls. Each grid gets its own CellValidating handler
        /// and shares OnDataGridCellEndEdit and OnDataGridDataError. Button2 saves and closes,
        /// Button3 closes, and Load runs OnLoadForm. TextBox1, ReadXmlButton and ShowSchemaButton
        /// are created hidden. BeginInit and EndInit bracket the grids and the DataSet so that
        /// their settings apply together.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridView1 = new System.Windows.Forms.DataGridView();
            TextBox1 = new System.Windows.Forms.TextBox();
            ReadXmlButton = new System.Windows.Forms.Button();
            ShowSchemaButton = new System.Windows.Forms.Button();
            SpotColor = new System.Data.DataSet();
            Button1 = new System.Windows.Forms.Button();
            DataGridView2 = new System.Windows.Forms.DataGridView();
            DataGridView3 = new System.Windows.Forms.DataGridView();
            Label1 = new System.Windows.Forms.Label();
            Label2 = new System.Windows.Forms.Label();
            Label3 = new System.Windows.Forms.Label();
            Button2 = new System.Windows.Forms.Button();
            Button3 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)DataGridView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)SpotColor).BeginInit();
            ((System.ComponentModel.ISupportInitialize)DataGridView2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)DataGridView3).BeginInit();
            SuspendLayout();
            DataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            DataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGridView1.Location = new System.Drawing.Point(7, 618);
            DataGridView1.Margin = new System.Windows.Forms.Padding(4);
            DataGridView1.Name = "DataGridView1";
            DataGridView1.Size = new System.Drawing.Size(880, 246);
            DataGridView1.TabIndex = 0;
            DataGridView1.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(OnG1CellValidating);
            DataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(OnDataGridCellEndEdit);
            DataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(OnDataGridDataError);
            TextBox1.Location = new System.Drawing.Point(893, 47);
            TextBox1.Margin = new System.Windows.Forms.Padding(4);
            TextBox1.Multiline = true;
            TextBox1.Name = "TextBox1";
            TextBox1.Size = new System.Drawing.Size(248, 393);
            TextBox1.TabIndex = 1;
            TextBox1.Visible = false;
            ReadXmlButton.Location = new System.Drawing.Point(984, 562);
            ReadXmlButton.Margin = new System.Windows.Forms.Padding(4);
            ReadXmlButton.Name = "ReadXmlButton";
            ReadXmlButton.Size = new System.Drawing.Size(159, 43);
            ReadXmlButton.TabIndex = 2;
            ReadXmlButton.Text = Brarenix.DraneVel.Utilities.Translator.Translate(Brarenix.DraneVel.Properties.Resources.REG_NOTE);
            ReadXmlButton.UseVisualStyleBackColor = true;
            ReadXmlButton.Visible = false;
            ShowSchemaButton.Location = new System.Drawing.Point(973, 462);
            ShowSchemaButton.Margin = new System.Windows.Forms.Padding(4);
            ShowSchemaButton.Name = "ShowSchemaButton";
            ShowSchemaButton.Size = new System.Drawing.Size(169, 46);
            ShowSchemaButton.TabIndex = 3;
            ShowSchemaButton.Text = Brarenix.DraneVel.Utilities.Translator.Translate(Brarenix.DraneVel.Properties.Resources.REG_NOTE);
            ShowSchemaButton.UseVisualStyleBackColor = true;
            ShowSchemaButton.Visible = false;
            SpotColor.DataSetName = Brarenix.DraneVel.Properties.Resources.REG_NOTE;
            Button1.Location = new System.Drawing.Point(984, 514);
            Button1.Margin = new System.Windows.Forms.Padding(4);
            Button1.Name = "Button1";
            Button1.Size = new System.Drawing.Size(159, 41);
            Button1.TabIndex = 4;
            Button1.Text = Brarenix.DraneVel.Utilities.Translator.Translate(Brarenix.DraneVel.Properties.Resources.REG_NOTE);
            Button1.UseVisualStyleBackColor = true;
            DataGridView2.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            DataGridView2.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGridView2.Location = new System.Drawing.Point(7, 322);
            DataGridView2.Margin = new System.Windows.Forms.Padding(4);
            DataGridView2.Name = "DataGridView2";
            DataGridView2.Size = new System.Drawing.Size(880, 246);
            DataGridView2.TabIndex = 5;
            DataGridView2.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(OnG2CellValidating);
            DataGridView2.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(OnDataGridCellEndEdit);
            DataGridView2.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(OnDataGridDataError);
            DataGridView3.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            DataGridView3.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGridView3.Location = new System.Drawing.Point(7, 38);
            DataGridView3.Margin = new System.Windows.Forms.Padding(4);
            DataGridView3.Name = "DataGridView3";
            DataGridView3.Size = new System.Drawing.Size(880, 246);
            DataGridView3.TabIndex = 6;
            DataGridView3.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(OnG3CellValidating);
            DataGridView3.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(OnDataGridCellEndEdit);
            DataGridView3.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(OnDataGridDataError);
            Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            Label1.Location = new System.Drawing.Point(386, 583);
            Label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            Label1.Name = "Label1";
            Label1.Size = new System.Drawing.Size(53, 25);
            Label1.TabIndex = 7;
            Label1.Text = "Lab";
            Label2.AutoSize = true;
            Label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            Label2.Location = new System.Drawing.Point(375, 7);
            Label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            Label2.Name = "Label2";
            Label2.Size = new System.Drawing.Size(60, 20);
            Label2.TabIndex = 8;
            Label2.Text = "CMYK";
            Label3.AutoSize = true;
            Label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            Label3.Location = new System.Drawing.Point(383, 292);
            Label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            Label3.Name = "Label3";
            Label3.Size = new System.Drawing.Size(49, 20);
            Label3.TabIndex = 9;
            Label3.Text = "RGB";
            Button2.Location = new System.Drawing.Point(293, 880);
            Button2.Margin = new System.Windows.Forms.Padding(4);
            Button2.Name = "Button2";
            Button2.Size = new System.Drawing.Size(144, 42);
            Button2.TabIndex = 10;
            Button2.Text = Brarenix.DraneVel.Utilities.Translator.Translate(Brarenix.DraneVel.Properties.Resources.REG_NOTE);
            Button2.UseVisualStyleBackColor = true;
            Button2.Click += new System.EventHandler(OnSaveNExit);
            Button3.Location = new System.Drawing.Point(447, 880);
            Button3.Margin = new System.Windows.Forms.Padding(4);
            Button3.Name = "Button3";
            Button3.Size = new System.Drawing.Size(144, 42);
            Button3.TabIndex = 11;
            Button3.Text = Brarenix.DraneVel.Utilities.Translator.Translate(Brarenix.DraneVel.Properties.Resources.REG_NOTE);
            Button3.UseVisualStyleBackColor = true;
            Button3.Click += new System.EventHandler(OnExitNoSave);
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(893, 934);
            Controls.Add(Button3);
            Controls.Add(Button2);
            Controls.Add(Label3);
            Controls.Add(Label2);
            Controls.Add(Label1);
            Controls.Add(DataGridView3);
            Controls.Add(DataGridView2);
            Controls.Add(Button1);
            Controls.Add(ShowSchemaButton);
            Controls.Add(ReadXmlButton);
            Controls.Add(TextBox1);
            Controls.Add(DataGridView1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            Margin = new System.Windows.Forms.Padding(4);
            Name = "SystemSpot";
            Text = Brarenix.DraneVel.Utilities.Translator.Translate(Brarenix.DraneVel.Properties.Resources.REG_NOTE);
            Load += new System.EventHandler(OnLoadForm);
            ((System.ComponentModel.ISupportInitialize)DataGridView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)SpotColor).EndInit();
            ((System.ComponentModel.ISupportInitialize)DataGridView2).EndInit();
            ((System.ComponentModel.ISupportInitialize)DataGridView3).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
