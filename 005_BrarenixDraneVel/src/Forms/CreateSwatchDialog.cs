/*
 * Dialog that writes a PostScript swatch job into a queue's hot folder. The radio buttons choose a
 * swatch mode, and their CheckedChanged handlers enable only the spot combos and tint boxes that
 * mode uses. The tint TextChanged handlers clamp typed values to the range 0 to 100. OnCreate maps
 * the mode to a resource .dat file under the startup folder. When a queue name is set, it writes a
 * .ps file containing a header, /name def lines built from the controls and public fields, the
 * resource file's text, and, for the CMY and CMYK modes, a closing call.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Globalization;

using Brarenix.DraneVel.Utilities;
using Brarenix.DraneVel.Properties;

namespace Brarenix.DraneVel.Forms
{
	/// <summary>
	/// In InitializeComponent, Spot2RadioButton.Checked is set before its handler is attached, so
	/// the opening enabled states come from the designer values rather than from a handler run.
	/// </summary>
	public class CreateSwatchDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		internal System.Windows.Forms.RadioButton Cmyk1SpotRadioButton;
		internal System.Windows.Forms.RadioButton Cmy1SpotRadioButton;
		internal System.Windows.Forms.Label TitleLabel;
		internal System.Windows.Forms.Button CreateButton;
		internal System.Windows.Forms.TextBox Tint4TextBox;
		internal System.Windows.Forms.TextBox Tint3TextBox;
		internal System.Windows.Forms.TextBox Tint2TextBox;
		internal System.Windows.Forms.TextBox Tint1TextBox;
		internal System.Windows.Forms.Label Tint4Label;
		internal System.Windows.Forms.Label Tint3Label;
		internal System.Windows.Forms.Label Tint2Label;
		internal System.Windows.Forms.Label Tint1Label;
		internal System.Windows.Forms.Label Spot4Label;
		internal System.Windows.Forms.Label Spot3Label;
		internal System.Windows.Forms.Label Spot2Label;
		internal System.Windows.Forms.Label Spot1Label;
		internal System.Windows.Forms.ComboBox Spot4ComboBox;
		internal System.Windows.Forms.ComboBox Spot3ComboBox;
		internal System.Windows.Forms.ComboBox Spot2ComboBox;
		internal System.Windows.Forms.ComboBox Spot1ComboBox;
		internal System.Windows.Forms.RadioButton Spot34TintRadioButton;
		internal System.Windows.Forms.RadioButton Spot31TintRadioButton;
		internal System.Windows.Forms.RadioButton Spot3RadioButton;
		internal System.Windows.Forms.RadioButton Spot2RadioButton;
		internal System.Windows.Forms.Button DoneButton;
		internal System.Windows.Forms.Label StartColorLabel;
		internal System.Windows.Forms.ComboBox Spot1StepSizeComboBox;
		internal System.Windows.Forms.Label Spot1StepSizeLabel;
		internal System.Windows.Forms.Label ColorLabel;
		internal System.Windows.Forms.ComboBox Spot2StepSizeComboBox;
		internal System.Windows.Forms.Label Spot2StepSizeLabel;

		/// <summary>
		/// These public fields are never assigned in this class; OnCreate reads all five, so they
		/// need values before Create is clicked.
		/// </summary>
		public string m_szQName="";
		public string szColorVariation="";
		public string m_szQueueName ="";
		public bool m_bVariable;
		public string m_szHotFolder="";

		public CreateSwatchDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent so that ClientSize is already set when the form is
			// centred.
			this.CenterToScreen();
		}

		private void OnLoadPage(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Builds the queue's AutoLoad path from the startup folder. OnCreate only checks whether
		/// the result is null; the file it writes goes into m_szHotFolder.
		/// </summary>
		private string GetAutoHotFolder()
		{
			string szFolder=null;

			// A null or empty queue name returns null, and OnCreate then writes no output file.
			if(!String.IsNullOrEmpty(m_szQName))
			{

				szFolder = System.Windows.Forms.Application.StartupPath;
				// szFolder is the Application.StartupPath 
				// plus \Queues\ plus the queue name plus \AutoLoad\
				szFolder += "\\Queues\\";
				szFolder += m_szQName;
				szFolder += "\\AutoLoad\\";
			}
			return szFolder;
		
		}// End GetAutoHotFolder

		/// <summary>
		/// Each radio handler applies its layout without reading Checked, so it runs both for the
		/// button being checked and for the one being cleared. Spot1ComboBox is never disabled by
		/// any of them.
		/// </summary>
		private void OnRadio2xSpotCheckedChanged(object sender, System.EventArgs e)
		{
			TitleLabel.Text = Translator.Translate(Resources.REG_NOTE);
			Spot2ComboBox.Enabled = true;
			Spot3ComboBox.Enabled = true;
			Spot4ComboBox.Enabled = false;
			Tint1TextBox.Enabled = false;
			Tint2TextBox.Enabled = false;
			Tint3TextBox.Enabled = false;
			Tint4TextBox.Enabled = false;

		}

		/// <summary>
		/// Three spots plus one tint: the Spot2 to Spot4 combos and only the first tint box are
		/// enabled.
		/// </summary>
		private void OnRadio3xSpot1TintsCheckedChanged(object sender, System.EventArgs e)
		{
			TitleLabel.Text = Translator.Translate(Resources.REG_NOTE);
			Spot2ComboBox.Enabled = true;
			Spot3ComboBox.Enabled = true;
			Spot4ComboBox.Enabled = true;
			Tint1TextBox.Enabled = true;
			Tint2TextBox.Enabled = false;
			Tint3TextBox.Enabled = false;
			Tint4TextBox.Enabled = false;
		}

		/// <summary>
		/// Three spots plus four tints: every spot combo and all four tint boxes are enabled.
		/// </summary>
		private void OnRadio3xSpot4TintsCheckedChanged(object sender, System.EventArgs e)
		{
			TitleLabel.Text = Translator.Translate(Resources.REG_NOTE);
			Spot2ComboBox.Enabled = true;
			Spot3ComboBox.Enabled = true;
			Spot4ComboBox.Enabled = true;

			Tint1TextBox.Enabled = true;
			Tint2TextBox.Enabled = true;
			Tint3TextBox.Enabled = true;
			Tint4TextBox.Enabled = true;
		}	

		/// <summary>
		/// CMY plus one spot uses only Spot1 and the first tint, which becomes /MyTint in OnCreate.
		/// </summary>
		private void OnRadioCmy1xSpotCheckedChanged(object sender, System.EventArgs e)
		{
			TitleLabel.Text = Translator.Translate(Resources.REG_NOTE);
			Spot2ComboBox.Enabled = false;
			Spot3ComboBox.Enabled = false;
			Spot4ComboBox.Enabled = false;
			Tint1TextBox.Enabled = true;
			Tint2TextBox.Enabled = false;
			Tint3TextBox.Enabled = false;
			Tint4TextBox.Enabled = false;
		}

		/// <summary>
		/// Same layout as the CMY mode; OnCreate tells the two apart through /MyBlack.
		/// </summary>
		private void OnRadioCmyk1xSpotCheckedChanged(object sender, System.EventArgs e)
		{
			TitleLabel.Text = Translator.Translate(Resources.REG_NOTE);
			Spot2ComboBox.Enabled = false;
			Spot3ComboBox.Enabled = false;
			Spot4ComboBox.Enabled = false;
			Tint1TextBox.Enabled = true;
			Tint2TextBox.Enabled = false;
			Tint3TextBox.Enabled = false;
			Tint4TextBox.Enabled = false;
		}

		/// <summary>
		/// Text that TryParse rejects, such as an empty box or "abc", is left as it is. "-5"
		/// becomes zero and "150" becomes 100, while "40" passes unchanged.
		/// </summary>
		private void OnTint1TextChanged(object sender, System.EventArgs e)
		{
			decimal decZero = new decimal(0.0);
			decimal decOneHundred = new decimal(100.0);

			double dValue;
			if(!Double.TryParse(Tint1TextBox.Text, out dValue))
				return;
			if(dValue < 0.0)
				Tint1TextBox.Text = decZero.ToString();
			// This re-reads Text instead of using dValue, so after a negative value is replaced it
			// compares the new zero. Setting Text raises TextChanged again, and that rerun sees an
			// in-range value and changes nothing.
			if(Convert.ToDouble(Tint1TextBox.Text) > 100.0)
				Tint1TextBox.Text = decOneHundred.ToString();
		}

		private void OnTint2TextChanged(object sender, System.EventArgs e)
		{
			decimal decZero = new decimal(0.0);
			decimal decOneHundred = new decimal(100.0);

			double dValue;
			if(!Double.TryParse(Tint2TextBox.Text, out dValue))
				return;
			if(dValue < 0.0)
				Tint2TextBox.Text = decZero.ToString();
			if(Convert.ToDouble(Tint2TextBox.Text) > 100.0)
				Tint2TextBox.Text = decOneHundred.ToString();
		}

		private void OnTint3TextChanged(object sender, System.EventArgs e)
		{
			decimal decZero = new decimal(0.0);
			decimal decOneHundred = new decimal(100.0);

			double dValue;
			if(!Double.TryParse(Tint3TextBox.Text, out dValue))
				return;
			if(dValue < 0.0)
				Tint3TextBox.Text = decZero.ToString();
			if(Convert.ToDouble(Tint3TextBox.Text) > 100.0)
				Tint3TextBox.Text = decOneHundred.ToString();
		}

		private void OnTint4TextChanged(object sender, System.EventArgs e)
		{
			decimal decZero = new decimal(0.0);
			decimal decOneHundred = new decimal(100.0);

			double dValue;
			if(!Double.TryParse(Tint4TextBox.Text, out dValue))
				return;
			if(dValue < 0.0)
				Tint4TextBox.Text = decZero.ToString();
			if(Convert.ToDouble(Tint4TextBox.Text) > 100.0)
				Tint4TextBox.Text = decOneHundred.ToString();
		}

		private void OnDone(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The checked mode picks the swatch title, the menu text and the resource file. The
		/// hot-folder branch then writes the job, in the order header, variation defs, primaries,
		/// tints, resource text, and closing call.
		/// </summary>
		private void OnCreate(object sender, System.EventArgs e)
		{
			SaveFileDialog saveFileDialog1 = new SaveFileDialog();

			string inFile ="";
			string appDir = "";
			string name ="";
			string menuname = "";

			appDir = System.Windows.Forms.Application.StartupPath;
			// Every resource .dat file is looked up in the PDF\Resource folder below the
			// executable's folder.
			appDir += @"\PDF\Resource\";

			if(Spot2RadioButton.Checked)
			{
				name = "2xSpot Swatch";
				menuname ="1 pages of 2xSPOT tints";

				if(m_bVariable)
					inFile = appDir + "2xSpotData.dat";
				else
					inFile = appDir + "2xSpotData.dat";

			}
			else if(Spot3RadioButton.Checked)
			{
				name = "3xSpot Swatch";
				menuname ="12 pages of 3xSPOT tints";

				if(m_bVariable)
					inFile = appDir + "3xSpotData.dat";
				else
					inFile = appDir + "3xSpotData.dat";

			}
			else if(Spot31TintRadioButton.Checked)
			{
				name = "3xSpot + 1xTint Swatch";
				menuname ="12 pages of 3xSPOT + 1xTint tints";

				// With m_bVariable set, this mode switches to the four-spot variation title and
				// its own data file.
				if(m_bVariable)
				{
					name = "4xSpot Swatch";
					menuname ="1 page of 4xSpot Swatch - 2 fixed and 2 variation";

					appDir += "4Spot Swatch.dat";
				}
				else
					appDir += "3xSpot1xTintData.dat";

				inFile = appDir;

			}
			else if(Spot34TintRadioButton.Checked)
			{
				name = "3xSpot + 4xTint Swatch";
				menuname ="12 pages of 3xSPOT + 4xTint tints";

				inFile = appDir + "3xSpot4xTintData.dat";
			}
			else if(Cmy1SpotRadioButton.Checked)
			{
				name = "CMY + One %Spot Swatch";
				menuname ="CMY + %Spot";

				inFile = appDir + "CMY+Spot.dat";
			}
			else if(Cmyk1SpotRadioButton.Checked)
			{
				name = "CMYK + One %Spot Swatch";
				menuname ="CMYK + %Spot";

				inFile = appDir + "CMYK+Spot.dat";
			}

			//See if the file exists.
			StreamReader srDataFile = null;

			// If no option is checked, inFile stays empty, File.Exists returns false, and the
			// message box path is taken.
			if(File.Exists(inFile))
				srDataFile = File.OpenText(inFile);
			else
			{
				MessageBox.Show(this, 
					String.Format(Translator.Translate(Resources.REG_NOTE), inFile), 
					Translator.Translate(Resources.REG_NOTE));
				return;
			}

			saveFileDialog1.Filter = "ps files (*.ps)|*.ps|All files (*.*)|*.*" ;
			saveFileDialog1.FilterIndex = 1 ;
			saveFileDialog1.RestoreDirectory = true ;
			saveFileDialog1.DefaultExt = ".ps";

			string File_Out = "";
			StreamWriter swOutFile;

			// Check for AutoHotFolder
			if(GetAutoHotFolder() != null)
			{
				// If the AutoHotFolder is not there display a message and return.
				if(!Directory.Exists(m_szHotFolder))
				{
					MessageBox.Show(this, 
						String.Format(Translator.Translate(Resources.REG_NOTE), m_szQueueName), 
						Translator.Translate(Resources.REG_NOTE));
					// The reader was opened before the folder check, so it is closed here before
					// the early return.
					if(srDataFile != null)
						srDataFile.Close();
					return;
				}

				File_Out = m_szHotFolder;
				File_Out += "\\";
				// At most the first five characters of the queue name: queue Proof01 gives
				// Proof.ps, queue Q1 gives Q1.ps.
				File_Out += m_szQName.Substring(0,Math.Min(5,m_szQName.Length));
				File_Out += ".ps";

				// Each run overwrites the same file name for a given queue, so an earlier job of
				// that name is deleted first.
				if(File.Exists(File_Out))
					File.Delete(File_Out);

				swOutFile = File.CreateText(File_Out);
				swOutFile.WriteLine("%!PS-Adobe-3.0");
				swOutFile.WriteLine("%%Title: " + name);
				swOutFile.WriteLine("%");
				swOutFile.WriteLine("% Created 2/6/11 by Jane Doe");
				swOutFile.WriteLine("% Last modified 2/6/11 by Jane Doe");
				swOutFile.WriteLine("%");
				swOutFile.WriteLine("% Brarenix Swatch print");
				swOutFile.WriteLine("%"); 
				swOutFile.WriteLine("% PrintNoBlack - Procedure to print " + menuname);
				swOutFile.WriteLine("%");
				swOutFile.WriteLine();

				// Handle the Color Variations
				if(m_bVariable)
				{
					swOutFile.WriteLine("% Color Variation Enabled");
					// Both step-size combos need a selected item; with no selection, SelectedItem
					// is null and the ToString call throws.
					swOutFile.WriteLine("/ColorVariation1 " + this.Spot1StepSizeComboBox.SelectedItem.ToString() + " def");
					swOutFile.WriteLine("/ColorVariation2 " + this.Spot2StepSizeComboBox.SelectedItem.ToString() + " def");
					swOutFile.WriteLine();
					// Extra PostScript text supplied by the caller is copied verbatim after the
					// two variation defs.
					if( szColorVariation.Length > 0)
						swOutFile.WriteLine(szColorVariation);
				}

				// Combo text is placed inside PostScript string parentheses, so each spot name
				// becomes a string literal.
				swOutFile.WriteLine("/Primary1 (" + this.Spot1ComboBox.Text + ") def");
				swOutFile.WriteLine("/Primary2 (" + this.Spot2ComboBox.Text + ") def");

				if(Spot3RadioButton.Checked)
				{
					swOutFile.WriteLine("/Primary3 (" + Spot3ComboBox.Text + ") def");
				}
				else if(Spot31TintRadioButton.Checked)
				{
					swOutFile.WriteLine("/Primary3 (" + Spot3ComboBox.Text + ") def");
					swOutFile.WriteLine("/Primary4 (" + Spot4ComboBox.Text + ") def");

					if(m_bVariable)
					{
						swOutFile.WriteLine();
					}
					else
					{
						double temp = Convert.ToDouble(Tint1TextBox.Text)/100;

						swOutFile.WriteLine("/MyTint " + temp.ToString(CultureInfo.InvariantCulture) + " def");
					}


				}
				else if(Spot34TintRadioButton.Checked)
				{
					swOutFile.WriteLine("/Primary3 (" + Spot3ComboBox.Text + ") def");
					swOutFile.WriteLine("/Primary4 (" + Spot4ComboBox.Text + ") def");

					// The defaults 10, 25, 50 and 75 become MyTint1 to MyTint4 values of 0.1,
					// 0.25, 0.5 and 0.75.
					double dTemp = Convert.ToDouble(Tint1TextBox.Text)/100;
					swOutFile.WriteLine("/MyTint1 " + dTemp.ToString(CultureInfo.InvariantCulture) + " def");
					dTemp = Convert.ToDouble(Tint2TextBox.Text)/100;
					swOutFile.WriteLine("/MyTint2 " + dTemp.ToString(CultureInfo.InvariantCulture) + " def");
					dTemp = Convert.ToDouble(Tint3TextBox.Text)/100;
					swOutFile.WriteLine("/MyTint3 " + dTemp.ToString(CultureInfo.InvariantCulture) + " def");
					dTemp = Convert.ToDouble(Tint4TextBox.Text)/100;
					swOutFile.WriteLine("/MyTint4 " + dTemp.ToString(CultureInfo.InvariantCulture) + " def");
				}
				else if(Cmy1SpotRadioButton.Checked || Cmyk1SpotRadioButton.Checked)
				{
					double dTemp = Convert.ToDouble(Tint1TextBox.Text)/100;
					swOutFile.WriteLine("/MyTint " + dTemp.ToString(CultureInfo.InvariantCulture) + " def");
				}

				// PostScript is read top to bottom, so the definitions written above already exist
				// when the copied resource text is interpreted.
				if (srDataFile != null)
					swOutFile.Write(srDataFile.ReadToEnd());

				//Print the PS Method
				if(Cmy1SpotRadioButton.Checked)
				{
					// Only the CMY and CMYK modes append the PrintNoBlack call in this method,
					// with MyBlack 0 for CMY and 1 for CMYK.
					swOutFile.WriteLine("/MyBlack 0 def");
					swOutFile.WriteLine("PrintNoBlack");
					swOutFile.WriteLine(Convert.ToChar(4)); //Flush the buffer 
				}
				else if(Cmyk1SpotRadioButton.Checked)
				{
					swOutFile.WriteLine("/MyBlack 1 def");
					swOutFile.WriteLine("PrintNoBlack");
					swOutFile.WriteLine(Convert.ToChar(4)); //Flush the buffer 
				}

				// The writer is closed before the reader, which ends the output file before its
				// source is released.
				swOutFile.Close();
				if(srDataFile != null)
					srDataFile.Close();


			}// End HotFolder
		}

		/// <summary>
		/// These selection handlers are empty; the combos' Text is read only when OnCreate writes
		/// the file.
		/// </summary>
		private void OnComboBoxSpot1SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		private void OnComboBoxSpot2SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		private void OnComboBoxPageSpot3SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		private void OnComboBoxTintSpot4SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit dispose, while base.Dispose runs
			// in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Cmyk1SpotRadioButton = new System.Windows.Forms.RadioButton();
			this.Cmy1SpotRadioButton = new System.Windows.Forms.RadioButton();
			this.TitleLabel = new System.Windows.Forms.Label();
			this.CreateButton = new System.Windows.Forms.Button();
			this.Tint4TextBox = new System.Windows.Forms.TextBox();
			this.Tint3TextBox = new System.Windows.Forms.TextBox();
			this.Tint2TextBox = new System.Windows.Forms.TextBox();
			this.Tint1TextBox = new System.Windows.Forms.TextBox();
			this.Tint4Label = new System.Windows.Forms.Label();
			this.Tint3Label = new System.Windows.Forms.Label();
			this.Tint2Label = new System.Windows.Forms.Label();
			this.Tint1Label = new System.Windows.Forms.Label();
			this.Spot4Label = new System.Windows.Forms.Label();
			this.Spot3Label = new System.Windows.Forms.Label();
			this.Spot2Label = new System.Windows.Forms.Label();
			this.Spot1Label = new System.Windows.Forms.Label();
			this.Spot4ComboBox = new System.Windows.Forms.ComboBox();
			this.Spot3ComboBox = new System.Windows.Forms.ComboBox();
			this.Spot2ComboBox = new System.Windows.Forms.ComboBox();
			this.Spot1ComboBox = new System.Windows.Forms.ComboBox();
			this.Spot34TintRadioButton = new System.Windows.Forms.RadioButton();
			this.Spot31TintRadioButton = new System.Windows.Forms.RadioButton();
			this.Spot3RadioButton = new System.Windows.Forms.RadioButton();
			this.Spot2RadioButton = new System.Windows.Forms.RadioButton();
			this.DoneButton = new System.Windows.Forms.Button();
			this.StartColorLabel = new System.Windows.Forms.Label();
			this.Spot1StepSizeComboBox = new System.Windows.Forms.ComboBox();
			this.Spot1StepSizeLabel = new System.Windows.Forms.Label();
			this.ColorLabel = new System.Windows.Forms.Label();
			this.Spot2StepSizeComboBox = new System.Windows.Forms.ComboBox();
			this.Spot2StepSizeLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Cmyk1SpotRadioButton
			// 
			this.Cmyk1SpotRadioButton.AutoSize = true;
			this.Cmyk1SpotRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Cmyk1SpotRadioButton.Location = new System.Drawing.Point(18, 219);
			this.Cmyk1SpotRadioButton.Name = "Cmyk1SpotRadioButton";
			this.Cmyk1SpotRadioButton.Size = new System.Drawing.Size(129, 20);
			this.Cmyk1SpotRadioButton.TabIndex = 7;
			this.Cmyk1SpotRadioButton.Text = Translator.Translate(Resources.REG_NOTE);
			this.Cmyk1SpotRadioButton.UseVisualStyleBackColor = true;
			this.Cmyk1SpotRadioButton.CheckedChanged += new System.EventHandler(this.OnRadioCmyk1xSpotCheckedChanged);

			// 
			// Cmy1SpotRadioButton
			// 
			this.Cmy1SpotRadioButton.AutoSize = true;
			this.Cmy1SpotRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Cmy1SpotRadioButton.Location = new System.Drawing.Point(18, 193);
			this.Cmy1SpotRadioButton.Name = "Cmy1SpotRadioButton";
			this.Cmy1SpotRadioButton.Size = new System.Drawing.Size(118, 20);
			this.Cmy1SpotRadioButton.TabIndex = 6;
			this.Cmy1SpotRadioButton.Text = Translator.Translate(Resources.REG_NOTE);
			this.Cmy1SpotRadioButton.UseVisualStyleBackColor = true;
			this.Cmy1SpotRadioButton.CheckedChanged += new System.EventHandler(this.OnRadioCmy1xSpotCheckedChanged);

			// 
			// TitleLabel
			// 
			this.TitleLabel.AutoSize = true;
			this.TitleLabel.Location = new System.Drawing.Point(15, 10);
			this.TitleLabel.Name = "TitleLabel";
			this.TitleLabel.Size = new System.Drawing.Size(230, 13);
			this.TitleLabel.TabIndex = 72;
			this.TitleLabel.Text = Translator.Translate(Resources.REG_NOTE);

			// 
			// CreateButton
			// 
			this.CreateButton.Location = new System.Drawing.Point(178, 310);
			this.CreateButton.Name = "CreateButton";
			this.CreateButton.Size = new System.Drawing.Size(68, 30);
			this.CreateButton.TabIndex = 20;
			this.CreateButton.Text = Translator.Translate(Resources.REG_NOTE);
			this.CreateButton.UseVisualStyleBackColor = true;
			this.CreateButton.Click += new System.EventHandler(this.OnCreate);
			// 
			// Tint4TextBox
			// 
			this.Tint4TextBox.Enabled = false;
			this.Tint4TextBox.Location = new System.Drawing.Point(428, 266);
			this.Tint4TextBox.Name = "Tint4TextBox";
			this.Tint4TextBox.Size = new System.Drawing.Size(42, 20);
			this.Tint4TextBox.TabIndex = 19;
			this.Tint4TextBox.Text = "75";
			this.Tint4TextBox.TextChanged += new System.EventHandler(this.OnTint4TextChanged);
			// 
			// Tint3TextBox
			// 
			this.Tint3TextBox.Enabled = false;
			this.Tint3TextBox.Location = new System.Drawing.Point(329, 265);
			this.Tint3TextBox.Name = "Tint3TextBox";
			this.Tint3TextBox.Size = new System.Drawing.Size(42, 20);
			this.Tint3TextBox.TabIndex = 17;
			this.Tint3TextBox.Text = "50";
			this.Tint3TextBox.TextChanged += new System.EventHandler(this.OnTint3TextChanged);
			// 
			// Tint2TextBox
			// 
			this.Tint2TextBox.Enabled = false;
			this.Tint2TextBox.Location = new System.Drawing.Point(221, 266);
			this.Tint2TextBox.Name = "Tint2TextBox";
			this.Tint2TextBox.Size = new System.Drawing.Size(42, 20);
			this.Tint2TextBox.TabIndex = 15;
			this.Tint2TextBox.Text = "25";
			this.Tint2TextBox.TextChanged += new System.EventHandler(this.OnTint2TextChanged);
			// 
			// Tint1TextBox
			// 
			this.Tint1TextBox.Enabled = false;
			this.Tint1TextBox.Location = new System.Drawing.Point(118, 266);
			this.Tint1TextBox.Name = "Tint1TextBox";
			this.Tint1TextBox.Size = new System.Drawing.Size(42, 20);
			this.Tint1TextBox.TabIndex = 13;
			this.Tint1TextBox.Text = "10";
			this.Tint1TextBox.TextChanged += new System.EventHandler(this.OnTint1TextChanged);
			// 
			// Tint4Label
			// 
			this.Tint4Label.AutoSize = true;
			this.Tint4Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Tint4Label.Location = new System.Drawing.Point(382, 266);
			this.Tint4Label.Name = "Tint4Label";
			this.Tint4Label.Size = new System.Drawing.Size(40, 16);
			this.Tint4Label.TabIndex = 18;
			this.Tint4Label.Text = Translator.Translate(Resources.REG_NOTE);
			// 
			// Tint3Label
			// 
			this.Tint3Label.AutoSize = true;
			this.Tint3Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Tint3Label.Location = new System.Drawing.Point(283, 266);
			this.Tint3Label.Name = "Tint3Label";
			this.Tint3Label.Size = new System.Drawing.Size(40, 16);
			this.Tint3Label.TabIndex = 16;
			this.Tint3Label.Text = Translator.Translate(Resources.REG_NOTE);
			// 
			// Tint2Label
			// 
			this.Tint2Label.AutoSize = true;
			this.Tint2Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Tint2Label.Location = new System.Drawing.Point(175, 266);
			this.Tint2Label.Name = "Tint2Label";
			this.Tint2Label.Size = new System.Drawing.Size(40, 16);
			this.Tint2Label.TabIndex = 14;
			this.Tint2Label.Text = Translator.Translate(Resources.REG_NOTE);
			// 
			// Tint1Label
			// 
			this.Tint1Label.AutoSize = true;
			this.Tint1Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Tint1Label.Location = new System.Drawing.Point(72, 266);
			this.Tint1Label.Name = "Tint1Label";
			this.Tint1Label.Size = new System.Drawing.Size(40, 16);
			this.Tint1Label.TabIndex = 12;
			this.Tint1Label.Text = Translator.Translate(Resources.REG_NOTE);
			// 
			// Spot4Label
			// 
			this.Spot4Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Spot4Label.Location = new System.Drawing.Point(204, 198);
			this.Spot4Label.Name = "Spot4Label";
			this.Spot4Label.Size = new System.Drawing.Size(92, 16);
			this.Spot4Label.TabIndex = 62;
			this.Spot4Label.Text = Translator.Translate(Resources.REG_NOTE);
			this.Spot4Label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Spot3Label
			// 
			this.Spot3Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Spot3Label.Location = new System.Drawing.Point(204, 171);
			this.Spot3Label.Name = "Spot3Label";
			this.Spot3Label.Size = new System.Drawing.Size(92, 16);
			this.Spot3Label.TabIndex = 61;
			this.Spot3Label.Text = Translator.Translate(Resources.REG_NOTE);
			this.Spot3Label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Spot2Label
			// 
			this.Spot2Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Spot2Label.Location = new System.Drawing.Point(204, 144);
			this.Spot2Label.Name = "Spot2Label";
			this.Spot2Label.Size = new System.Drawing.Size(92, 16);
			this.Spot2Label.TabIndex = 60;
			this.Spot2Label.Text = Translator.Translate(Resources.REG_NOTE);
			this.Spot2Label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Spot1Label
			// 
			this.Spot1Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Spot1Label.Location = new System.Drawing.Point(204, 117);
			this.Spot1Label.Name = "Spot1Label";
			this.Spot1Label.Size = new System.Drawing.Size(92, 16);
			this.Spot1Label.TabIndex = 59;
			this.Spot1Label.Text = Translator.Translate(Resources.REG_NOTE);
			this.Spot1Label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Spot4ComboBox
			// 
			this.Spot4ComboBox.Enabled = false;
			this.Spot4ComboBox.FormattingEnabled = true;
			this.Spot4ComboBox.Location = new System.Drawing.Point(303, 197);
			this.Spot4ComboBox.Name = "Spot4ComboBox";
			this.Spot4ComboBox.Size = new System.Drawing.Size(154, 21);
			this.Spot4ComboBox.TabIndex = 11;
			this.Spot4ComboBox.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxTintSpot4SelectedIndexChanged);
			// 
			// Spot3ComboBox
			// 
			this.Spot3ComboBox.Enabled = false;
			this.Spot3ComboBox.FormattingEnabled = true;
			this.Spot3ComboBox.Location = new System.Drawing.Point(303, 170);
			this.Spot3ComboBox.Name = "Spot3ComboBox";
			this.Spot3ComboBox.Size = new System.Drawing.Size(154, 21);
			this.Spot3ComboBox.TabIndex = 10;
			this.Spot3ComboBox.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxPageSpot3SelectedIndexChanged);
			// 
			// Spot2ComboBox
			// 
			this.Spot2ComboBox.FormattingEnabled = true;
			this.Spot2ComboBox.Location = new System.Drawing.Point(303, 143);
			this.Spot2ComboBox.Name = "Spot2ComboBox";
			this.Spot2ComboBox.Size = new System.Drawing.Size(154, 21);
			this.Spot2ComboBox.TabIndex = 9;
			this.Spot2ComboBox.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxSpot1SelectedIndexChanged);
			// 
			// Spot1ComboBox
			// 
			this.Spot1ComboBox.FormattingEnabled = true;
			this.Spot1ComboBox.Location = new System.Drawing.Point(303, 116);
			this.Spot1ComboBox.Name = "Spot1ComboBox";
			this.Spot1ComboBox.Size = new System.Drawing.Size(154, 21);
			this.Spot1ComboBox.TabIndex = 8;
			this.Spot1ComboBox.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxSpot2SelectedIndexChanged);
			// 
			// Spot34TintRadioButton
			// 
			this.Spot34TintRadioButton.AutoSize = true;
			this.Spot34TintRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Spot34TintRadioButton.Location = new System.Drawing.Point(18, 167);
			this.Spot34TintRadioButton.Name = "Spot34TintRadioButton";
			this.Spot34TintRadioButton.Size = new System.Drawing.Size(116, 20);
			this.Spot34TintRadioButton.TabIndex = 5;
			this.Spot34TintRadioButton.Text = Translator.Translate(Resources.REG_NOTE);
			this.Spot34TintRadioButton.UseVisualStyleBackColor = true;
			this.Spot34TintRadioButton.CheckedChanged += new System.EventHandler(this.OnRadio3xSpot4TintsCheckedChanged);
			// 
			// Spot31TintRadioButton
			// 
			this.Spot31TintRadioButton.AutoSize = true;
			this.Spot31TintRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Spot31TintRadioButton.Location = new System.Drawing.Point(18, 141);
			this.Spot31TintRadioButton.Name = "Spot31TintRadioButton";
			this.Spot31TintRadioButton.Size = new System.Drawing.Size(116, 20);
			this.Spot31TintRadioButton.TabIndex = 4;
			this.Spot31TintRadioButton.Text = Translator.Translate(Resources.REG_NOTE);
			this.Spot31TintRadioButton.UseVisualStyleBackColor = true;
			this.Spot31TintRadioButton.CheckedChanged += new System.EventHandler(this.OnRadio3xSpot1TintsCheckedChanged);
			// 
			// Spot3RadioButton
			// 
			this.Spot3RadioButton.AutoSize = true;
			this.Spot3RadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Spot3RadioButton.Location = new System.Drawing.Point(18, 115);
			this.Spot3RadioButton.Name = "Spot3RadioButton";
			this.Spot3RadioButton.Size = new System.Drawing.Size(67, 20);
			this.Spot3RadioButton.TabIndex = 3;
			this.Spot3RadioButton.Text = Translator.Translate(Resources.REG_NOTE);
			this.Spot3RadioButton.UseVisualStyleBackColor = true;
			this.Spot3RadioButton.CheckedChanged += new System.EventHandler(this.OnRadio2xSpotCheckedChanged);
			// 
			// Spot2RadioButton
			// 
			this.Spot2RadioButton.AutoSize = true;
			this.Spot2RadioButton.Checked = true;
			this.Spot2RadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Spot2RadioButton.Location = new System.Drawing.Point(18, 89);
			this.Spot2RadioButton.Name = "Spot2RadioButton";
			this.Spot2RadioButton.Size = new System.Drawing.Size(67, 20);
			this.Spot2RadioButton.TabIndex = 2;
			this.Spot2RadioButton.TabStop = true;
			this.Spot2RadioButton.Text = Translator.Translate(Resources.REG_NOTE);
			this.Spot2RadioButton.UseVisualStyleBackColor = true;
			this.Spot2RadioButton.CheckedChanged += new System.EventHandler(this.OnRadio2xSpotCheckedChanged);
			// 
			// DoneButton
			// 
			this.DoneButton.Location = new System.Drawing.Point(255, 310);
			this.DoneButton.Name = "DoneButton";
			this.DoneButton.Size = new System.Drawing.Size(68, 30);
			this.DoneButton.TabIndex = 21;
			this.DoneButton.Text = Translator.Translate(Resources.REG_NOTE);
			this.DoneButton.UseVisualStyleBackColor = true;
			this.DoneButton.Click += new System.EventHandler(this.OnDone);
			// 
			// StartColorLabel
			// 
			this.StartColorLabel.AutoSize = true;
			this.StartColorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.StartColorLabel.Location = new System.Drawing.Point(15, 31);
			this.StartColorLabel.Name = "StartColorLabel";
			this.StartColorLabel.Size = new System.Drawing.Size(70, 16);
			this.StartColorLabel.TabIndex = 59;
			this.StartColorLabel.Text = Translator.Translate(Resources.REG_NOTE);
			// 
			// Spot1StepSizeComboBox
			// 
			this.Spot1StepSizeComboBox.FormattingEnabled = true;
			this.Spot1StepSizeComboBox.Location = new System.Drawing.Point(131, 56);
			this.Spot1StepSizeComboBox.Name = "Spot1StepSizeComboBox";
			this.Spot1StepSizeComboBox.Size = new System.Drawing.Size(86, 21);
			this.Spot1StepSizeComboBox.TabIndex = 0;
			// 
			// Spot1StepSizeLabel
			// 
			this.Spot1StepSizeLabel.AutoSize = true;
			this.Spot1StepSizeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Spot1StepSizeLabel.Location = new System.Drawing.Point(15, 58);
			this.Spot1StepSizeLabel.Name = "Spot1StepSizeLabel";
			this.Spot1StepSizeLabel.Size = new System.Drawing.Size(106, 16);
			this.Spot1StepSizeLabel.TabIndex = 59;
			this.Spot1StepSizeLabel.Text = Translator.Translate(Resources.REG_NOTE);
			// 
			// ColorLabel
			// 
			this.ColorLabel.AutoSize = true;
			this.ColorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ColorLabel.Location = new System.Drawing.Point(96, 31);
			this.ColorLabel.Name = "ColorLabel";
			this.ColorLabel.Size = new System.Drawing.Size(47, 16);
			this.ColorLabel.TabIndex = 59;
			this.ColorLabel.Text = Translator.Translate(Resources.REG_NOTE);
			// 
			// Spot2StepSizeComboBox
			// 
			this.Spot2StepSizeComboBox.FormattingEnabled = true;
			this.Spot2StepSizeComboBox.Location = new System.Drawing.Point(371, 56);
			this.Spot2StepSizeComboBox.Name = "Spot2StepSizeComboBox";
			this.Spot2StepSizeComboBox.Size = new System.Drawing.Size(86, 21);
			this.Spot2StepSizeComboBox.TabIndex = 1;
			// 
			// Spot2StepSizeLabel
			// 
			this.Spot2StepSizeLabel.AutoSize = true;
			this.Spot2StepSizeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Spot2StepSizeLabel.Location = new System.Drawing.Point(259, 58);
			this.Spot2StepSizeLabel.Name = "Spot2StepSizeLabel";
			this.Spot2StepSizeLabel.Size = new System.Drawing.Size(106, 16);
			this.Spot2StepSizeLabel.TabIndex = 59;
			this.Spot2StepSizeLabel.Text = Translator.Translate(Resources.REG_NOTE);
			// 
			// CreateSwatchDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(554, 377);
			this.Controls.Add(this.Cmyk1SpotRadioButton);
			this.Controls.Add(this.Cmy1SpotRadioButton);
			this.Controls.Add(this.TitleLabel);
			this.Controls.Add(this.CreateButton);
			this.Controls.Add(this.Tint4TextBox);
			this.Controls.Add(this.Tint3TextBox);
			this.Controls.Add(this.Tint2TextBox);
			this.Controls.Add(this.Tint1TextBox);
			this.Controls.Add(this.Tint4Label);
			this.Controls.Add(this.Tint3Label);
			this.Controls.Add(this.Tint2Label);
			this.Controls.Add(this.Tint1Label);
			this.Controls.Add(this.Spot4Label);
			this.Controls.Add(this.Spot3Label);
			this.Controls.Add(this.Spot2Label);
			this.Controls.Add(this.Spot2StepSizeLabel);
			this.Controls.Add(this.Spot1StepSizeLabel);
			this.Controls.Add(this.ColorLabel);
			this.Controls.Add(this.StartColorLabel);
			this.Controls.Add(this.Spot1Label);
			this.Controls.Add(this.Spot4ComboBox);
			this.Controls.Add(this.Spot3ComboBox);
			this.Controls.Add(this.Spot2ComboBox);
			this.Controls.Add(this.Spot2StepSizeComboBox);
			this.Controls.Add(this.Spot1StepSizeComboBox);
			this.Controls.Add(this.Spot1ComboBox);
			this.Controls.Add(this.Spot34TintRadioButton);
			this.Controls.Add(this.Spot31TintRadioButton);
			this.Controls.Add(this.Spot3RadioButton);
			this.Controls.Add(this.Spot2RadioButton);
			this.Controls.Add(this.DoneButton);
			this.Name = "CreateSwatchDialog";
			this.Text = Translator.Translate(Resources.REG_NOTE);
			this.Load += new System.EventHandler(this.OnLoadPage);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


	}
}
