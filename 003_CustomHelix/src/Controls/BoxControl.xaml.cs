/*
 * Edits a box's parameters in a form and, on each valid change, builds a new Box into the main
 * window's DataContext, then moves the window's UnfoldCamera so the result stays in view. Saved
 * values are loaded from a text file before any handlers are attached. Every later edit runs
 * reloadShape, which reads all inputs again, and then repositionCamera, which reads the new Box,
 * so that order must hold. Submit writes the current values back to the file and ends the process,
 * and Cancel ends it without saving.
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
    /// Interaction logic for BoxControl.xaml
    /// </summary>
    public partial class BoxControl : UserControl
    {
        MainWindow mWin;
        /// <summary>
        /// Relative path, resolved against the process working directory; the file holds one value
        /// per line in the order reloadShape writes them.
        /// </summary>
        String filePathName = "Custom3D\\Saves\\BoxParam.bin";

        public BoxControl(MainWindow mainWin)
        {
            this.mWin = mainWin;
            this.InitializeComponent();
            this.initializeShape();
        }
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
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

        private void submitButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The file is written before the shape is built; if parsing or writing throws, the
                // catch swallows it and the window stays open.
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
            // Fields are restored before the handlers below are attached, so filling them fires no
            // rebuild on half-restored data. The file needs at least five lines or the indexing
            // throws, and the boolean line is the True/False text that WriteLine(bool) produces.
            if (File.Exists(this.filePathName))
            {
                String[] paramValues = File.ReadAllLines(this.filePathName);
                ((TextBox)this.FindName("width")).Text = paramValues[0];
                ((TextBox)this.FindName("length")).Text = paramValues[1];
                ((TextBox)this.FindName("height")).Text = paramValues[2];
                ((TextBox)this.FindName("spacing")).Text = paramValues[3];
                ((CheckBox)this.FindName("openTop")).IsChecked = Convert.ToBoolean(paramValues[4]);
            }

            ((TextBox)this.FindName("width")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("length")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("height")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ((TextBox)this.FindName("spacing")).TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            CheckBox openTop = (CheckBox)this.FindName("openTop");
            openTop.Checked += new RoutedEventHandler(checkBox_Changed);
            openTop.Unchecked += new RoutedEventHandler(checkBox_Changed);

            reloadShape();
            repositionCamera();
        }
        private void reloadShape(Boolean sendToSignLab = false)
        {
            double width = Convert.ToDouble(((TextBox)this.FindName("width")).Text);
            double length = Convert.ToDouble(((TextBox)this.FindName("length")).Text);
            double height = Convert.ToDouble(((TextBox)this.FindName("height")).Text);
            double spacing = Convert.ToDouble(((TextBox)this.FindName("spacing")).Text);
            Boolean openTop = ((CheckBox)this.FindName("openTop")).IsChecked.Value;

            if (sendToSignLab)
            {
                StreamWriter file = new StreamWriter(this.filePathName);
                file.WriteLine(width);
                file.WriteLine(length);
                file.WriteLine(height);
                file.WriteLine(spacing);
                file.WriteLine(openTop);
                file.Close();
            }

            mWin.DataContext = null;
            // The last Box argument mirrors sendToSignLab.
            if (sendToSignLab)
                mWin.DataContext = new CustomHelix.Shapes.Box(width, length, height, spacing, openTop, true);
            else
                mWin.DataContext = new CustomHelix.Shapes.Box(width, length, height, spacing, openTop, false);
        }
        private void repositionCamera()
        {
            PerspectiveCamera unfoldCamera = (PerspectiveCamera)mWin.FindName("UnfoldCamera");

            double xAux = ((Box)mWin.DataContext).getFinalX();
            double yAux = ((Box)mWin.DataContext).getFinalY();
            double aux = 0;
            // Takes the larger of the two extents, with ties going to X, and puts the camera on
            // the Z axis at that value over sin(π/6), which is twice the extent: finalX 40 and
            // finalY 25 give (0, 0, 80).
            if (xAux >= yAux) aux = xAux;
            if (yAux > xAux) aux = yAux;
            unfoldCamera.Position = new Point3D(0, 0, (aux / (Math.Sin(Math.PI / 6))));
        }
    }
}
