/*
 * Edits an open cone's parameters and, on each valid change, builds a new OpenCone into the main
 * window's DataContext, then moves the UnfoldCamera to fit it. The autoMinimize checkbox switches
 * the cut and nesting angle boxes between input and output. While it is on, their change handlers
 * are detached and the boxes are read-only, and after each rebuild they are overwritten with the
 * angles the new OpenCone reports. Saved values come from a ten-line text file before handlers are
 * attached. Submit writes that file and ends the process, and Cancel ends it without saving.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CustomHelix.Shapes;
using System.Windows.Media.Media3D;

namespace CustomHelix.Controls
{
    /// <summary>
    /// Interaction logic for OpenConeControl.xaml
    /// </summary>
    public partial class OpenConeControl : UserControl
    {
        MainWindow mWin;
        /// <summary>
        /// The two angle lines hold whatever the boxes showed at submit, whether computed or typed.
        /// </summary>
        String filePathName = "Custom3D\\Saves\\OpenConeParam.bin";

        public OpenConeControl(MainWindow mainWin)
        {
            this.mWin = mainWin;
            this.InitializeComponent();
            this.initializeShape();
        }
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // A nonzero value or the literal "0" rebuilds, while "0.0" and similar text is
                // ignored; a parse failure in this or any other box that reloadShape reads is
                // swallowed and leaves the previous cone shown.
                if (Convert.ToDouble(((TextBox)sender).Text) != 0 ||
                    ((TextBox)sender).Text == "0")
                {
                    reloadShape();
                    // Writing the computed angles does not loop back here, because minimising
                    // detaches those two boxes' handlers. It must follow reloadShape so the angles
                    // come from the new cone.
                    if (autoMinimize.IsChecked.Value)
                    {
                        ((TextBox)this.FindName("cutAngle")).Text = ((OpenCone)mWin.DataContext).getCutAngle().ToString();
                        ((TextBox)this.FindName("nestingAngle")).Text = ((OpenCone)mWin.DataContext).getNestAngle().ToString();
                    }
                    repositionCamera();
                }
            }
            catch (Exception exception) { }
        }

        private void submitButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The file is written before the shape is built and the process exits; an
                // exception from parsing or writing is swallowed and the window stays open.
                reloadShape(true);
                Environment.Exit(0);
            }
            catch (Exception exception) { }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Environment.Exit(0);
        }

        private void initializeShape()
        {
            if (File.Exists(this.filePathName))
            {
                // Needs at least ten lines or the indexing throws. Setting autoMinimize here runs
                // neither MinimizeArea nor UndoMinimizeArea, since those handlers are attached
                // further down.
                String[] paramValues = File.ReadAllLines(this.filePathName);
                ((TextBox)this.FindName("resolution")).Text = paramValues[0];
                ((TextBox)this.FindName("baseWidth")).Text = paramValues[1];
                ((TextBox)this.FindName("topWidth")).Text = paramValues[2];
                ((TextBox)this.FindName("height")).Text = paramValues[3];
                ((TextBox)this.FindName("topAngle")).Text = paramValues[4];
                ((TextBox)this.FindName("baseAngle")).Text = paramValues[5];
                ((TextBox)this.FindName("topSpinAngle")).Text = paramValues[6];
                ((CheckBox)this.FindName("autoMinimize")).IsChecked = Convert.ToBoolean(paramValues[7]);
                ((TextBox)this.FindName("cutAngle")).Text = paramValues[8];
                ((TextBox)this.FindName("nestingAngle")).Text = paramValues[9];
            }

            ((TextBox)this.FindName("resolution")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("baseWidth")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("topWidth")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("height")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("baseAngle")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("topAngle")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("topSpinAngle")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            // cutAngle and nestingAngle are live only while minimising is off: they are attached
            // here when it starts off, UndoMinimizeArea attaches them and MinimizeArea detaches
            // them.
            CheckBox minimize = (CheckBox)this.FindName("autoMinimize");
            // Attaching only when off keeps each box hooked at most once, because every later
            // toggle removes or adds exactly one handler.
            if (!minimize.IsChecked.Value)
            {
                ((TextBox)this.FindName("cutAngle")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
                ((TextBox)this.FindName("nestingAngle")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            }
            minimize.Checked += new RoutedEventHandler(MinimizeArea);
            minimize.Unchecked += new RoutedEventHandler(UndoMinimizeArea);
            
            // The cone is built from the values now in the boxes, and only then can its angles be
            // read back. The two angle boxes are then overwritten with those angles whether or not
            // minimising is on. When it is off, their handlers are already attached, so each
            // change of text fires textBox_TextChanged and rebuilds the cone again.
            reloadShape();
            repositionCamera();

            ((TextBox)this.FindName("cutAngle")).Text = ((OpenCone)mWin.DataContext).getCutAngle().ToString();
            ((TextBox)this.FindName("nestingAngle")).Text = ((OpenCone)mWin.DataContext).getNestAngle().ToString();
        }
        private void reloadShape(Boolean sendToSignLab = false)
        {
            double resolution = Convert.ToDouble(((TextBox)this.FindName("resolution")).Text);
            double baseWidth = Convert.ToDouble(((TextBox)this.FindName("baseWidth")).Text);
            double topWidth = Convert.ToDouble(((TextBox)this.FindName("topWidth")).Text);
            double height = Convert.ToDouble(((TextBox)this.FindName("height")).Text);
            double topAngle = Convert.ToDouble(((TextBox)this.FindName("topAngle")).Text);
            double baseAngle = Convert.ToDouble(((TextBox)this.FindName("baseAngle")).Text);
            double topSpinAngle = Convert.ToDouble(((TextBox)this.FindName("topSpinAngle")).Text);
            // With autoMinimize on, the two angle values read next are the ones written back by
            // the last rebuild, not user input.
            Boolean autoMinimize = ((CheckBox)this.FindName("autoMinimize")).IsChecked.Value;
            double minCutAngle = Convert.ToDouble(((TextBox)this.FindName("cutAngle")).Text);
            double minNestAngle = Convert.ToDouble(((TextBox)this.FindName("nestingAngle")).Text);

            // The write order must match the indices read in initializeShape.
            if (sendToSignLab)
            {
                StreamWriter file = new StreamWriter(this.filePathName);
                file.WriteLine(resolution);
                file.WriteLine(baseWidth);
                file.WriteLine(topWidth);
                file.WriteLine(height);
                file.WriteLine(topAngle);
                file.WriteLine(baseAngle);
                file.WriteLine(topSpinAngle);
                file.WriteLine(autoMinimize);
                file.WriteLine(minCutAngle);
                file.WriteLine(minNestAngle);
                file.Close();
            }

            mWin.DataContext = null;
            // The final constructor argument mirrors sendToSignLab.
            if (sendToSignLab)
                mWin.DataContext = new CustomHelix.Shapes.OpenCone(resolution, baseWidth, topWidth, height, topAngle,
                                                               baseAngle, topSpinAngle, autoMinimize, minCutAngle,
                                                               minNestAngle, true);
            else
                mWin.DataContext = new CustomHelix.Shapes.OpenCone(resolution, baseWidth, topWidth, height, topAngle,
                                                               baseAngle, topSpinAngle, autoMinimize, minCutAngle,
                                                               minNestAngle, false);
        }
        private void repositionCamera()
        {
            PerspectiveCamera unfoldCamera = (PerspectiveCamera)mWin.FindName("UnfoldCamera");

            double xAux = ((OpenCone)mWin.DataContext).getFinalX();
            double yAux = ((OpenCone)mWin.DataContext).getFinalY();
            double aux = 0;
            // Ties go to X. The camera sits at twice the larger extent, since sin(π/6) is 0.5, so
            // finalX 30 and finalY 50 give (0, 0, 100).
            if (xAux >= yAux) aux = xAux;
            if (yAux > xAux) aux = yAux;
            unfoldCamera.Position = new Point3D(0, 0, (aux / (Math.Sin(Math.PI / 6))));
        }
        private void MinimizeArea(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox cutAngle = (TextBox)this.FindName("cutAngle");
                // Removing an equal delegate (same method and target) unhooks the handler added
                // earlier. Doing it before the boxes are written below keeps those writes from
                // rebuilding again.
                cutAngle.TextChanged -= new TextChangedEventHandler(textBox_TextChanged);
                cutAngle.IsReadOnly = true;
                TextBox nestAngle = (TextBox)this.FindName("nestingAngle");
                nestAngle.TextChanged -= new TextChangedEventHandler(textBox_TextChanged);
                nestAngle.IsReadOnly = true;
                // Rebuilds with autoMinimize now true, then shows the angles the new cone reports.
                reloadShape();
                ((TextBox)this.FindName("cutAngle")).Text = ((OpenCone)mWin.DataContext).getCutAngle().ToString();
                ((TextBox)this.FindName("nestingAngle")).Text = ((OpenCone)mWin.DataContext).getNestAngle().ToString();
                repositionCamera();
            }
            catch (Exception exception) { }
        }
        private void UndoMinimizeArea(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox cutAngle = (TextBox)this.FindName("cutAngle");
                // Re-attaches the handlers and unlocks the boxes. They keep the last computed
                // angles, which become the input for the rebuild below.
                cutAngle.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
                cutAngle.IsReadOnly = false;
                TextBox nestAngle = (TextBox)this.FindName("nestingAngle");
                nestAngle.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
                nestAngle.IsReadOnly = false;
                reloadShape();
                repositionCamera();
            }
            catch (Exception exception) { }
        }
    }
}
