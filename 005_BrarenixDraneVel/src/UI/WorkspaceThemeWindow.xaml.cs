/*
 * Edits the workspace look: the theme, gridline, guideline, sign blank fill, border and shadow
 * colors, and the background. ShowWindow splits comma-separated palette and scheme strings from
 * the action event's input data into static arrays, then builds the window, whose constructor
 * turns those arrays into picker models and selects each picker's stored value. On a true dialog
 * result the selections are written back to the store, and the chosen sign blank fill color and
 * its palette index go back as output data. Because the arrays are static and read by the
 * constructor and the save methods, ReadPalette must run before the window is constructed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ClrInterface;

namespace Brarenix.DraneVel.UI
{
    /// <summary>
    /// Interaction logic for WorkspaceThemeWindow.xaml
    /// </summary>
    public partial class WorkspaceThemeWindow : Window
    {
        /// <summary>
        /// Set only by SaveWorkspaceColor for the sign blank fill picker when its color is found in
        /// the palette. Nothing shown resets these static fields, so they keep values from an
        /// earlier opening of the window.
        /// </summary>
        public static string szSelSignBlankFillColor = "";
        public static string nSelSignBlankFillIndex = "";

        private ColorThemeType colorTheme;
        public ColorThemeType ColorTheme { get { return colorTheme; } set { colorTheme = value; } }

        /// <summary>
        /// Yields every ColorThemeType value in declaration order: Light, then Dark.
        /// </summary>
        public IEnumerable<ColorThemeType> ColorThemes
        {
            get
            {
                return Enum.GetValues(typeof(ColorThemeType)).Cast<ColorThemeType>();
            }
        }

        /// <summary>
        /// Split from input item 1; stays null when that item is empty.
        /// </summary>
        public static string[] ColorScheme = null;
        /// <summary>
        /// Input item 3 holds the palette names and input item 5 holds their hex values.
        /// PaletteModels pairs the two arrays by position.
        /// </summary>
        public static string[] PaletteColorsPassedIn = new string[0];
        public static string[] PaletteColorsHexValUC = new string[0];

        /// <summary>
        /// Input item 0 identifies the parent window handed to SetParent. With fewer than two input
        /// items nothing is shown. The method returns true whether the dialog is saved or
        /// cancelled.
        /// </summary>
        public static bool ShowWindow(ClrActionEvent actionEvent, IBrarenixPersistentStore store)
        {
            StringCollection szInData = actionEvent.GetInData();
            if (szInData.Count > 1)
            {
                if (!string.IsNullOrEmpty(szInData[1]))
                    ColorScheme = szInData[1].Split(',');

                ReadPalette(szInData);

                WorkspaceThemeWindow window = new WorkspaceThemeWindow(store);
                Common.BrarenixInteropHelper.SetParent(szInData[0], window, null);
                bool? dialogResult = window.ShowDialog();
                // Only a true result, set by Button_Click, saves. Any other close leaves the store
                // and the output data untouched.
                if (dialogResult.HasValue)
                {
                    if (dialogResult.Value == true)
                    {
                        window.SaveWorkspacesColors(store);

                        StringCollection szOutData = new StringCollection();

                        // With no recorded fill color, opaque white is returned alone, without an
                        // index.
                        if (!string.IsNullOrEmpty(szSelSignBlankFillColor))
                        {
                            szOutData.Add(szSelSignBlankFillColor);
                            szOutData.Add(nSelSignBlankFillIndex);
                        }
                        else
                            szOutData.Add("#FFFFFFFF");

                        actionEvent.SetOutData(szOutData);
                    }
                }
            }

            return true;
        }

        internal static void ReadPalette(StringCollection szInData)
        {
            // Items 3 and 5 are read only when there are at least six items. Otherwise the arrays
            // keep whatever they held before.
            if (szInData.Count > 5)
            {
                if (!string.IsNullOrEmpty(szInData[3]))
                    PaletteColorsPassedIn = szInData[3].Split(',');
                if (!string.IsNullOrEmpty(szInData[5]))
                    PaletteColorsHexValUC = szInData[5].Split(',');
            }
        }

        public WorkspaceThemeWindow(IBrarenixPersistentStore store)
        {
            DataContext = this;
            InitializeComponent();

            // A stored "2" selects Dark. Any other number, or a missing or unparsable value,
            // selects Light.
            store.Read("Preferences", "Theme", out var theme);
            int themeNum = 1;

            if (int.TryParse(theme, out themeNum))
            {
                switch (themeNum)
                {
                    case 1:
                    default:
                        ColorTheme = ColorThemeType.Light;
                        break;
                    case 2:
                        ColorTheme = ColorThemeType.Dark;
                        break;
                }
            }
            else
                ColorTheme = ColorThemeType.Light;

            ThemeList.SelectedValue = ColorTheme;

            List<object> newList = PaletteModels();

            //ColorPicker
            GridPicker.SetWorkspaceColors(newList);
            // The last argument is the fallback used when the stored setting is missing or
            // unparsable.
            InitializeColorPicker(GridPicker, "Preferences", "GridlineColor", store, 0x7F7F7F);
            GuidePicker.SetWorkspaceColors(newList);
            InitializeColorPicker(GuidePicker, "Preferences", "GuidelineColor", store, 0x00FF00);
            SBFillPicker.SetWorkspaceColors(newList);
            InitializeColorPicker(SBFillPicker, "Preferences", "SignblankFillColor", store, 0xFFFFFF, false, true);
            SBBorderPicker.SetWorkspaceColors(newList);
            InitializeColorPicker(SBBorderPicker, "Preferences", "SignblankBorderColor", store, 0x000000);
            SBShadowPicker.SetWorkspaceColors(newList);
            InitializeColorPicker(SBShadowPicker, "Preferences", "SignblankShadowColor", store, 0x7F7F7F);

            // The shadow controls are hidden when ShadowScaler is missing, unparsable or 0. The
            // picker's selection is still saved.
            store.Read("Preferences", "ShadowScaler", out var shadowScaler);
            if (!int.TryParse(shadowScaler, out var shadowScalerValue))
                shadowScalerValue = 0;
            if (shadowScalerValue == 0)
            {
                SBShadowPicker.Visibility = Visibility.Collapsed;
                SBShadowText.Visibility = Visibility.Collapsed;
            }
            else
            {
                SBShadowPicker.Visibility = Visibility.Visible;
                SBShadowText.Visibility = Visibility.Visible;
            }

            InitializeBackgroundPicker(BackgroundPicker, newList, store);
        }

        /// <summary>
        /// Each palette name becomes a ColorModel whose value is the same-index entry of
        /// PaletteColorsHexValUC parsed as base 16, so "7F7F7F" gives 8355711. The hex array must
        /// have at least as many entries as the name array.
        /// </summary>
        internal static List<object> PaletteModels()
        {
            List<object> newList = PaletteColorsPassedIn.Select(hexShopValue => new ColorModel(hexShopValue)).ToList<object>();
            for (int i = 0; i < newList.Count(); i++)
            {
                ColorModel color = newList.ElementAt(i) as ColorModel;
                if (color != null)
                    color.ColorHexaValue = Convert.ToUInt32(PaletteColorsHexValUC.ElementAt(i), 16);
            }

            // The models are built first, so they see the raw names. After this loop the array
            // used by SaveWorkspaceColor holds the trimmed names: any name containing an
            // underscore loses all its trailing underscores, so "Red_" becomes "Red".
            for (int i = 0; i < PaletteColorsPassedIn.Count(); i++)
            {
                if (PaletteColorsPassedIn[i].LastIndexOf("_") != -1)
                    PaletteColorsPassedIn[i] = PaletteColorsPassedIn[i].TrimEnd('_');
            }
            return newList;
        }

        /// <summary>
        /// The picker lists the palette colors followed by the top-level files in the Background
        /// folder under the app base directory. A file is listed when its name ends in "jpg", "png"
        /// or ".bmp", ignoring case.
        /// </summary>
        internal static void InitializeBackgroundPicker(WorkspaceColorPicker picker, List<object> newList, IBrarenixPersistentStore store)
        {
            List<object> BGList = newList;
            string imageDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Background");
            if (Directory.Exists(imageDirectory))
            {
                List<string> images = Directory.GetFiles(imageDirectory, "*.*", SearchOption.TopDirectoryOnly).Where(file => file.ToLower().EndsWith("jpg") || file.ToLower().EndsWith("png") || file.ToLower().EndsWith(".bmp")).ToList();
                BGList = newList.Concat(images.Select(imgFile => new ImageModel(imgFile)).ToList<object>()).ToList<object>();
            }
            picker.SetWorkspaceColors(BGList);
            InitializeColorPicker(picker, "Preferences", "BackgroundColor", store, 0xFFFFFF);

            // The stored image is selected after the color, and only if its file still exists.
            store.Read("backgroundimage", "path", out var imagePath);
            if (File.Exists(imagePath))
            {
                picker.SetSelectedValue(new ImageModel(imagePath));
            }
        }

        /// <summary>
        /// The setting is parsed as a decimal uint, matching what SaveWorkspaceColor writes. When
        /// it is unparsable, defaultHexVal is used, and a default of 0 falls back to 0xFFFFFF. If
        /// no palette color matches, white is tried. If white is also missing, the picker's
        /// selection is left unchanged.
        /// </summary>
        internal static void InitializeColorPicker(WorkspaceColorPicker picker, string header, string setting, IBrarenixPersistentStore store, uint defaultHexVal = 0, bool bColorScheme = false, bool bSignBlankFillColors = false)
        {
            // Selected Value
            store.Read(header, setting, out var colorValue);
            uint val = 0;

            if (!uint.TryParse(colorValue, out val))
                val = defaultHexVal != 0 ? defaultHexVal : 0xFFFFFF;

            bool bFound = false;
            foreach (ColorModel color in picker.WorkspaceColors.OfType<ColorModel>())
            {
                if (color.ColorHexaValue == val)
                {
                    picker.SetSelectedValue(color);
                    bFound = true;
                    break;
                }
            }

            if (!bFound)
            {
                const uint defaultColorVal = 0xFFFFFF;

                val = defaultColorVal;

                foreach (ColorModel color in picker.WorkspaceColors.OfType<ColorModel>())
                {
                    if (color.ColorHexaValue == val)
                    {
                        picker.SetSelectedValue(color);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false and writes nothing when the selection is not a ColorModel, such as an
        /// image, or when its FillColor text is not in the chosen array. Otherwise the value is
        /// stored in decimal. With bSignBlankFillColors set, the color's array index and fill text
        /// are also kept for ShowWindow's output.
        /// </summary>
        internal static bool SaveWorkspaceColor(WorkspaceColorPicker picker, string header, string setting, IBrarenixPersistentStore store, bool bColorScheme = false, bool bSignBlankFillColors = false)
        {
            int ndx = 0;
            ColorModel selectedColor = picker.SelectedValue as ColorModel;
            if (selectedColor == null)
                return false;
            else
            {
                if (bColorScheme == false)
                    ndx = Array.IndexOf(PaletteColorsPassedIn, selectedColor.FillColor.ToString());
                else
                    ndx = Array.IndexOf(ColorScheme, selectedColor.FillColor.ToString());
            }

            // is this color valid?
            if (ndx != -1)
            {
                store.Write(header, setting, selectedColor.ColorHexaValue.ToString());

                if (bSignBlankFillColors)
                {
                    nSelSignBlankFillIndex = Convert.ToString(ndx);
                    szSelSignBlankFillColor = selectedColor.FillColor.ToString();
                }

                return true;
            }
            else
                return false;
        }

        public void SaveWorkspacesColors(IBrarenixPersistentStore store)
        {
            // Light is written as 1 and Dark as 2, the same numbers the constructor reads back.
            int theme = 0;

            switch (ColorTheme)
            {
                case ColorThemeType.Light:
                default:
                    theme = 1;
                    break;
                case ColorThemeType.Dark:
                    theme = 2;
                    break;
            }

            store.Write("Preferences", "Theme", theme.ToString());

            SaveWorkspaceColor(GridPicker, "Preferences", "GridlineColor", store);
            SaveWorkspaceColor(GuidePicker, "Preferences", "GuidelineColor", store);
            SaveWorkspaceColor(SBFillPicker, "Preferences", "SignblankFillColor", store, false, true);
            SaveWorkspaceColor(SBBorderPicker, "Preferences", "SignblankBorderColor", store);
            SaveWorkspaceColor(SBShadowPicker, "Preferences", "SignblankShadowColor", store);
            SaveBackground(BackgroundPicker, store);
        }

        /// <summary>
        /// An image selection fails the color write, so BackgroundColor keeps its last value while
        /// the image path is stored. A color selection clears the stored path to an empty string.
        /// </summary>
        internal static void SaveBackground(WorkspaceColorPicker picker, IBrarenixPersistentStore store)
        {
            SaveWorkspaceColor(picker, "Preferences", "BackgroundColor", store);

            ImageModel imageModel = picker.SelectedValue as ImageModel;
            if (imageModel != null)
            {
                store.Write("backgroundimage", "path", imageModel.Path);
            }
            else
            {
                store.Write("backgroundimage", "path", "");
            }
        }

        /// <summary>
        /// Keeps alpha, so a half-transparent GDI color stays half-transparent in WPF.
        /// </summary>
        public static System.Windows.Media.Color ToMediaColor(Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }


        private void ThemeList_SelectionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Setting DialogResult to true is what lets ShowWindow save. Close ends the modal
        /// ShowDialog call.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        public enum ColorThemeType
        {
            Light,
            Dark
        }
    }
}
