using System.Collections.Specialized;
using System.Windows;
using ClrInterface;

namespace Brarenix.DraneVel.UI
{
    /// <summary>
    /// The background part of WorkspaceThemeWindow on its own: a palette colour or an image from
    /// the Background folder, stored under [Preferences] BackgroundColor and [backgroundimage] path
    /// as WorkspaceThemeWindow stores them.
    /// </summary>
    public partial class WorkspaceBackgroundWindow : Window
    {
        /// <summary>
        /// The in-data layout is WorkspaceThemeWindow's: [0] is the parent passed to SetParent, [3]
        /// is the palette colour names and [5] their hex values in the same order (kept from an
        /// earlier call when fewer than six entries come). With fewer than two entries no dialog is
        /// shown. The result is always true; the store is written only when OK closes the dialog.
        /// </summary>
        public static bool ShowWindow(ClrActionEvent actionEvent, IBrarenixPersistentStore store)
        {
            StringCollection szInData = actionEvent.GetInData();
            if (szInData.Count > 1)
            {
                WorkspaceThemeWindow.ReadPalette(szInData);

                WorkspaceBackgroundWindow window = new WorkspaceBackgroundWindow(store);
                Common.BrarenixInteropHelper.SetParent(szInData[0], window, null);
                if (window.ShowDialog() == true)
                    WorkspaceThemeWindow.SaveBackground(window.BackgroundPicker, store);
            }

            return true;
        }

        public WorkspaceBackgroundWindow(IBrarenixPersistentStore store)
        {
            InitializeComponent();
            WorkspaceThemeWindow.InitializeBackgroundPicker(BackgroundPicker, WorkspaceThemeWindow.PaletteModels(), store);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
