// Stands in for DirectShowLib's device enumeration. There is no DirectShow here: the video input
// devices are the files of the CAMERA_FILES setting (an environment variable, files separated by
// the path separator), in that order; the Emgu.CV VideoCapture stand-in serves their frames.
using System;
using System.IO;
using System.Linq;

namespace DirectShowLib
{
    public static class FilterCategory
    {
        /// <summary>CLSID_VideoInputDeviceCategory.</summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class DsDevice
    {
        private DsDevice(string name, string devicePath)
        {
            Name = name;
            DevicePath = devicePath;
        }

        /// <summary>The file name without its extension.</summary>
        public string Name { get; private set; }

        /// <summary>The file's full path.</summary>
        public string DevicePath { get; private set; }

        public static DsDevice[] GetDevicesOfCat(Guid filterCategory)
        {
            if (filterCategory != FilterCategory.VideoInputDevice)
            {
                return new DsDevice[0];
            }
            return CameraFiles().Select(file => new DsDevice(Path.GetFileNameWithoutExtension(file), Path.GetFullPath(file))).ToArray();
        }

        /// <summary>The CAMERA_FILES list, which the VideoCapture stand-in serves too.</summary>
        internal static string[] CameraFiles()
        {
            return (Environment.GetEnvironmentVariable("CAMERA_FILES") ?? "").Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
