// Stands in for Emgu CV's enumerations (Emgu.CV.CvEnum), with OpenCV's values, for the members the camera forms use.
namespace Emgu.CV.CvEnum
{
    public enum DepthType
    {
        Cv32F = 5,
        Cv64F = 6
    }

    public enum ImreadModes
    {
        Color = 1
    }

    public enum CalibType
    {
        Default = 0
    }

    /// <summary>Capture properties, numbered as OpenCV's CAP_PROP_* values.</summary>
    public enum CapProp
    {
        FrameWidth = 3,
        FrameHeight = 4,
        Brightness = 10,
        Contrast = 11,
        Saturation = 12,
        Sharpness = 20,
        Focus = 28,
        Autofocus = 39
    }
}

// The camera forms import these two namespaces but use nothing from them.
namespace Emgu.CV.Util { }
namespace Emgu.CV.XPhoto { }
