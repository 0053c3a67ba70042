/*
 * Loads an image file into a bitmap for display and keeps its path.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Brarenix.DraneVel.UI
{
    public class ImageModel
    {
        public ImageModel(string imageFile)
        {
            BitmapImage _image = new BitmapImage();
            _image.BeginInit();
            // imageFile must be absolute; a relative path makes the Uri constructor throw.
            _image.UriSource = new Uri(imageFile,
                                   UriKind.Absolute);
            // OnLoad reads the whole image during EndInit, so the file is not held open
            // afterwards.
            _image.CacheOption = BitmapCacheOption.OnLoad;
            _image.EndInit();

            Image = _image;
            Path = imageFile;
        }

        public ImageSource Image { get; }

        public string Path { get; }
    }
}
