/*
 * Edits a TubeCut shape's four numbers and three flags, builds a new TubeCut into the main
 * window's DataContext on each valid change, and moves the UnfoldCamera to fit it. The
 * intersectingSurface checkbox switches between two modes. Checked relabels it and the viewRecTube
 * checkbox and locks the recipient diameter box, while the two view checkboxes only trigger a
 * rebuild. Values are restored from a text file before any handlers are attached. Submit saves
 * them there and ends the process, and Cancel ends it without saving.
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
    /// Interaction logic for TubeCutControl.xaml
    /// </summary>
    public partial class TubeCutControl : UserControl
    {
        MainWindow mWin;
        /// <summary>
        /// Relative to the process working directory; one value per line.
        /// </summary>
        String filePathName = "Custom3D\\Saves\\TubeCutParam.bin";

        public TubeCutControl(MainWindow mainWin)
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
                // ignored; a parse failure in any box that reloadShape reads is swallowed and
                // leaves the last shape shown.
                if (Convert.ToDouble(((TextBox)sender).Text) != 0 ||
                    ((TextBox)sender).Text == "0")
                {
                    reloadShape();
                    repositionCamera();
                }
            }
            catch (Exception exception) { }
        }
        private void checkBox_Changed(object sender, RoutedEventArgs e)
        {
            reloadShape();
            repositionCamera();
        }

        /// <summary>
        /// The recipient diameter box becomes read-only, but reloadShape still reads its value and
        /// passes it to TubeCut.
        /// </summary>
        private void intSurface_Checked(object sender, RoutedEventArgs e)
        {
            ((CheckBox)sender).Content = "Flat";
            ((CheckBox)this.FindName("viewRecTube")).Content = "Rec. Surface";
            ((TextBox)this.FindName("recipientTubeDiameter")).IsReadOnly = true;
            reloadShape();
            repositionCamera();
        }

        /// <summary>
        /// Restores the pipe labels and makes the recipient diameter editable again before
        /// rebuilding.
        /// </summary>
        private void intSurface_Unchecked(object sender, RoutedEventArgs e)
        {
            ((CheckBox)sender).Content = "Pipe";
            ((CheckBox)this.FindName("viewRecTube")).Content = "Rec. Pipe";
            ((TextBox)this.FindName("recipientTubeDiameter")).IsReadOnly = false;
            reloadShape();
            repositionCamera();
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
                // There must be at least seven lines, in the write order used by reloadShape.
                // Restoring happens before the checkbox handlers are attached, so a restored flat
                // state gets its labels and read-only flag once they are.
                String[] paramValues = File.ReadAllLines(this.filePathName);
                ((TextBox)this.FindName("cutTubeDiameter")).Text = paramValues[0];
                ((TextBox)this.FindName("cutTubeWallDepth")).Text = paramValues[1];
                ((TextBox)this.FindName("angleOfIntersection")).Text = paramValues[2];
                ((TextBox)this.FindName("recipientTubeDiameter")).Text = paramValues[3];
                ((CheckBox)this.FindName("intersectingSurface")).IsChecked = Convert.ToBoolean(paramValues[4]);
                ((CheckBox)this.FindName("viewRecTube")).IsChecked = Convert.ToBoolean(paramValues[5]);
                ((CheckBox)this.FindName("viewCutTube")).IsChecked = Convert.ToBoolean(paramValues[6]);
            }
            
            ((TextBox)this.FindName("cutTubeDiameter")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("cutTubeWallDepth")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("angleOfIntersection")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("recipientTubeDiameter")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            CheckBox intersectingSurfaceBox = (CheckBox)this.FindName("intersectingSurface");
            intersectingSurfaceBox.Checked += new RoutedEventHandler(intSurface_Checked);
            intersectingSurfaceBox.Unchecked += new RoutedEventHandler(intSurface_Unchecked);
            // Calling the handler directly also runs reloadShape and repositionCamera, so in the
            // checked state the shape is built twice at startup. The handler does not use its
            // event args, so passing null is harmless.
            if (intersectingSurfaceBox.IsChecked.Value)
                intSurface_Checked(intersectingSurfaceBox, null);
            CheckBox viewRecTubeBox = (CheckBox)this.FindName("viewRecTube");
            viewRecTubeBox.Checked += new RoutedEventHandler(checkBox_Changed);
            viewRecTubeBox.Unchecked += new RoutedEventHandler(checkBox_Changed);
            CheckBox viewCutTubeBox = (CheckBox)this.FindName("viewCutTube");
            viewCutTubeBox.Checked += new RoutedEventHandler(checkBox_Changed);
            viewCutTubeBox.Unchecked += new RoutedEventHandler(checkBox_Changed);

            // This final build uses every input, and repositionCamera then reads the result.
            reloadShape();
            repositionCamera();
        }
        private void reloadShape(Boolean sendToSignLab = false)
        {
            double tDiameter = Convert.ToDouble(((TextBox)this.FindName("cutTubeDiameter")).Text);
            double wallDepth = Convert.ToDouble(((TextBox)this.FindName("cutTubeWallDepth")).Text);
            double angleOfIntersection = Convert.ToDouble(((TextBox)this.FindName("angleOfIntersection")).Text);
            double rTubeDiameter = Convert.ToDouble(((TextBox)this.FindName("recipientTubeDiameter")).Text);
            Boolean intSurface = ((CheckBox)this.FindName("intersectingSurface")).IsChecked.Value;
            Boolean viewRecTube = ((CheckBox)this.FindName("viewRecTube")).IsChecked.Value;
            Boolean viewCutTube = ((CheckBox)this.FindName("viewCutTube")).IsChecked.Value;

            // Saved in the same order initializeShape reads back. The three flags are written as
            // True/False text, which Convert.ToBoolean accepts.
            if (sendToSignLab)
            {
                StreamWriter file = new StreamWriter(this.filePathName);
                file.WriteLine(tDiameter);
                file.WriteLine(wallDepth);
                file.WriteLine(angleOfIntersection);
                file.WriteLine(rTubeDiameter);
                file.WriteLine(intSurface);
                file.WriteLine(viewRecTube);
                file.WriteLine(viewCutTube);
                file.Close();
            }

            mWin.DataContext = null;
            // The last constructor argument mirrors sendToSignLab.
            if (sendToSignLab)
                mWin.DataContext = new CustomHelix.Shapes.TubeCut(tDiameter, wallDepth, angleOfIntersection,
                                                                rTubeDiameter, intSurface, viewRecTube, viewCutTube, true);
            else
                mWin.DataContext = new CustomHelix.Shapes.TubeCut(tDiameter, wallDepth, angleOfIntersection,
                                                                rTubeDiameter, intSurface, viewRecTube, viewCutTube, false);
        }
        private void repositionCamera()
        {
            PerspectiveCamera unfoldCamera = (PerspectiveCamera)mWin.FindName("UnfoldCamera");

            double xAux = ((TubeCut)mWin.DataContext).getFinalX();
            double yAux = ((TubeCut)mWin.DataContext).getFinalY();
            double aux = 0;
            // Ties go to X. The camera sits at twice the larger extent, since sin(π/6) is 0.5, so
            // finalX 12 and finalY 18 give (0, 0, 36).
            if (xAux >= yAux) aux = xAux;
            if (yAux > xAux) aux = yAux;
            unfoldCamera.Position = new Point3D(0, 0, (aux / (Math.Sin(Math.PI / 6))));
        }
    }
}
