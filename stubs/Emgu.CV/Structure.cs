// Stands in for Emgu CV's structures (Emgu.CV.Structure): the colour types and value types the camera forms use.
using OpenCvSharp;

namespace Emgu.CV.Structure
{
    /// <summary>A colour type of an Image; its channel values as a scalar.</summary>
    public interface IColor
    {
        MCvScalar MCvScalar { get; }
    }

    public struct Bgr : IColor
    {
        public MCvScalar MCvScalar { get; set; }
    }

    public struct Hsv : IColor
    {
        public MCvScalar MCvScalar { get; set; }
    }

    public struct Gray : IColor
    {
        public MCvScalar MCvScalar { get; set; }
    }

    public struct Bgra : IColor
    {
        public Bgra(double blue, double green, double red, double alpha)
        {
            MCvScalar = new MCvScalar(blue, green, red, alpha);
        }

        public MCvScalar MCvScalar { get; set; }
    }

    public struct MCvScalar
    {
        public double V0, V1, V2, V3;

        public MCvScalar(double v0, double v1, double v2, double v3)
        {
            V0 = v0; V1 = v1; V2 = v2; V3 = v3;
        }

        internal Scalar ToScalar() { return new Scalar(V0, V1, V2, V3); }
    }

    public struct MCvPoint3D32f
    {
        public float X, Y, Z;

        public MCvPoint3D32f(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }
    }

    /// <summary>Termination criteria; the default value (type 0) leaves OpenCV's own defaults.</summary>
    public struct MCvTermCriteria
    {
        public int Type;
        public int MaxIter;
        public double Epsilon;
    }
}
