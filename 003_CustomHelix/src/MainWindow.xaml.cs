/*
 * Shows one shape-editing control at a time in the DynamicControls panel. It starts with an
 * OpenConeControl, and when the list selection changes it swaps in a control that it finds by
 * reflection, passing this window to its constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CustomHelix.Controls;

namespace CustomHelix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            newShape();
        }

        public void newShape()
        {
            DynamicControls.Children.Clear();
            OpenConeControl x = new OpenConeControl(this);
            DynamicControls.Children.Add(x);
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The type name is "CustomHelix.Controls." plus the selected TextBlock's Name plus
            // "Control", so an item named "Box" would load BoxControl. If no such type exists,
            // Type.GetType returns null and CreateInstance throws before the panel is cleared.
            UIElement x = (UIElement)Activator.CreateInstance(Type.GetType("CustomHelix.Controls." + ((TextBlock)((ListBox)sender).SelectedItem).Name + "Control"), this);
            DynamicControls.Children.Clear();
            DynamicControls.Children.Add(x);
        }
    }
}
