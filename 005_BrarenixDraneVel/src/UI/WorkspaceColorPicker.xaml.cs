using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Brarenix.DraneVel.UI
{
    /// <summary>
    /// A drop-down of palette colours (ColorModel) and, for the background, image files
    /// (ImageModel).
    /// </summary>
    public partial class WorkspaceColorPicker : UserControl
    {
        private List<object> items = new List<object>();

        public WorkspaceColorPicker()
        {
            InitializeComponent();
        }

        public void SetWorkspaceColors(List<object> colors)
        {
            items = colors ?? new List<object>();
            ColorList.ItemsSource = items;
        }

        /// <summary>
        /// The colours only; images in the list are left out.
        /// </summary>
        public IEnumerable<ColorModel> WorkspaceColors
        {
            get { return items.OfType<ColorModel>(); }
        }

        /// <summary>
        /// Selects a list entry: a ColorModel by reference, an ImageModel by its file path (the
        /// caller may build a new ImageModel for a stored path). A value not in the list leaves the
        /// selection unchanged.
        /// </summary>
        public void SetSelectedValue(object value)
        {
            ImageModel image = value as ImageModel;
            object item = image == null
                ? items.FirstOrDefault(i => i == value)
                : items.OfType<ImageModel>().FirstOrDefault(i => string.Equals(i.Path, image.Path, StringComparison.OrdinalIgnoreCase));
            if (item != null)
                ColorList.SelectedItem = item;
        }

        public object SelectedValue
        {
            get { return ColorList.SelectedItem; }
        }
    }
}
