using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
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
                if (szInData.Count > 5)
                {
                    if (!string.IsNullOrEmpty(szInData[3]))
                        WorkspaceThemeWindow.PaletteColorsPassedIn = szInData[3].Split(',');
                    if (!string.IsNullOrEmpty(szInData[5]))
                        WorkspaceThemeWindow.PaletteColorsHexValUC = szInData[5].Split(',');
                }

                WorkspaceBackgroundWindow window = new WorkspaceBackgroundWindow(store);
                Common.BrarenixInteropHelper.SetParent(szInData[0], window, null);
                if (window.ShowDialog() == true)
                    window.SaveBackground(store);
            }

            return true;
        }

        public WorkspaceBackgroundWindow(IBrarenixPersistentStore store)
        {
            InitializeComponent();

            // The palette list is built as WorkspaceThemeWindow builds it, and the names are then
            // trimmed of their spot marker so SaveWorkspaceColor finds them.
            List<object> newList = WorkspaceThemeWindow.PaletteColorsPassedIn.Select(hexShopValue => new ColorModel(hexShopValue)).ToList<object>();
            for (int i = 0; i < newList.Count; i++)
                ((ColorModel)newList[i]).ColorHexaValue = Convert.ToUInt32(WorkspaceThemeWindow.PaletteColorsHexValUC[i], 16);
            for (int i = 0; i < WorkspaceThemeWindow.PaletteColorsPassedIn.Length; i++)
                WorkspaceThemeWindow.PaletteColorsPassedIn[i] = WorkspaceThemeWindow.PaletteColorsPassedIn[i].TrimEnd('_');

            string imageDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Background");
            if (Directory.Exists(imageDirectory))
            {
                List<string> images = Directory.GetFiles(imageDirectory, "*.*", SearchOption.TopDirectoryOnly).Where(file => file.ToLower().EndsWith("jpg") || file.ToLower().EndsWith("png") || file.ToLower().EndsWith(".bmp")).ToList();
                newList.AddRange(images.Select(imgFile => new ImageModel(imgFile)));
            }
            BackgroundPicker.SetWorkspaceColors(newList);
            WorkspaceThemeWindow.InitializeColorPicker(BackgroundPicker, "Preferences", "BackgroundColor", store, 0xFFFFFF);

            store.Read("backgroundimage", "path", out var imagePath);
            if (File.Exists(imagePath))
            {
                BackgroundPicker.SetSelectedValue(new ImageModel(imagePath));
            }
        }

        /// <summary>
        /// A chosen colour is written only when it is in the palette; choosing it clears the image
        /// path, and choosing an image stores its path.
        /// </summary>
        public void SaveBackground(IBrarenixPersistentStore store)
        {
            WorkspaceThemeWindow.SaveWorkspaceColor(BackgroundPicker, "Preferences", "BackgroundColor", store);

            ImageModel imageModel = BackgroundPicker.SelectedValue as ImageModel;
            store.Write("backgroundimage", "path", imageModel != null ? imageModel.Path : "");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
