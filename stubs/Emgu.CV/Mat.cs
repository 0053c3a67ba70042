// Stands in for Emgu CV's Mat, UMat and array interfaces: matrices and images whose data and work
// are handed on to OpenCvSharp.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public interface IInputArray
    {
        /// <summary>The OpenCvSharp matrix that holds the data.</summary>
        OpenCvSharp.Mat GetInputArray();
    }

    public interface IOutputArray : IInputArray { }

    public interface IInputOutputArray : IOutputArray { }

    public class Mat : IInputOutputArray, IDisposable
    {
        internal readonly OpenCvSharp.Mat CvMat;

        internal Mat(OpenCvSharp.Mat cvMat)
        {
            CvMat = cvMat;
        }

        public Mat() : this(new OpenCvSharp.Mat()) { }

        public Mat(string fileName, ImreadModes mode)
            : this(OpenCvSharp.Cv2.ImRead(fileName, (OpenCvSharp.ImreadModes)mode)) { }

        /// <summary>A header over data (not copied); a step of 0 means rows without padding.</summary>
        public Mat(int rows, int cols, DepthType type, int channels, IntPtr data, int step)
            : this(OpenCvSharp.Mat.FromPixelData(rows, cols, OpenCvSharp.MatType.MakeType((int)type, channels), data, step)) { }

        public static Mat Eye(int rows, int cols, DepthType type, int channels)
        {
            return new Mat(OpenCvSharp.Mat.Eye(rows, cols, OpenCvSharp.MatType.MakeType((int)type, channels)).ToMat());
        }

        public static Mat Zeros(int rows, int cols, DepthType type, int channels)
        {
            return new Mat(OpenCvSharp.Mat.Zeros(rows, cols, OpenCvSharp.MatType.MakeType((int)type, channels)).ToMat());
        }

        public int Width { get { return CvMat.Cols; } }

        public int Height { get { return CvMat.Rows; } }

        /// <summary>The frame as a new Bitmap (24 bpp, or 32 bpp ARGB for four channels).</summary>
        public Bitmap Bitmap { get { return CvConvert.ToBitmap(CvMat); } }

        public OpenCvSharp.Mat GetInputArray() { return CvMat; }

        public void CopyTo(IOutputArray dst)
        {
            CvMat.CopyTo(dst.GetInputArray());
        }

        /// <summary>Copies the elements in row order into data, as far as data reaches.</summary>
        public void CopyTo<T>(T[] data) where T : struct
        {
            OpenCvSharp.Mat src = CvMat.IsContinuous() ? CvMat : CvMat.Clone();
            int bytes = (int)Math.Min(src.Total() * src.ElemSize(), (long)data.Length * Marshal.SizeOf(typeof(T)));
            byte[] buffer = new byte[bytes];
            Marshal.Copy(src.Data, buffer, 0, bytes);
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(buffer, 0, handle.AddrOfPinnedObject(), bytes);
            }
            finally
            {
                handle.Free();
                if (src != CvMat) src.Dispose();
            }
        }

        public void SetTo(MCvScalar value, IInputArray mask)
        {
            CvMat.SetTo(value.ToScalar(), mask == null ? null : mask.GetInputArray());
        }

        public Image<TColor, TDepth> ToImage<TColor, TDepth>() where TColor : struct, IColor
        {
            return new Image<TColor, TDepth>(CvConvert.ToColor(CvMat, typeof(TColor)));
        }

        public void Dispose()
        {
            CvMat.Dispose();
        }
    }

    /// <summary>Emgu's OpenCL matrix; here an ordinary Mat.</summary>
    public class UMat : Mat
    {
    }

    /// <summary>Colour conversions and Bitmap copies. A matrix of 1, 3 or 4 channels is Gray, Bgr or Bgra.</summary>
    internal static class CvConvert
    {
        internal static OpenCvSharp.Mat ToColor(OpenCvSharp.Mat src, Type color)
        {
            OpenCvSharp.Mat dst = new OpenCvSharp.Mat();
            if (color == typeof(Hsv))
            {
                using (OpenCvSharp.Mat bgr = ToColor(src, typeof(Bgr)))
                {
                    OpenCvSharp.Cv2.CvtColor(bgr, dst, OpenCvSharp.ColorConversionCodes.BGR2HSV);
                }
                return dst;
            }

            int channels = src.Channels();
            int wanted = color == typeof(Gray) ? 1 : color == typeof(Bgra) ? 4 : 3;
            if (channels == wanted)
            {
                src.CopyTo(dst);
                return dst;
            }

            OpenCvSharp.ColorConversionCodes code =
                wanted == 1 ? (channels == 3 ? OpenCvSharp.ColorConversionCodes.BGR2GRAY : OpenCvSharp.ColorConversionCodes.BGRA2GRAY) :
                wanted == 3 ? (channels == 1 ? OpenCvSharp.ColorConversionCodes.GRAY2BGR : OpenCvSharp.ColorConversionCodes.BGRA2BGR) :
                (channels == 1 ? OpenCvSharp.ColorConversionCodes.GRAY2BGRA : OpenCvSharp.ColorConversionCodes.BGR2BGRA);
            OpenCvSharp.Cv2.CvtColor(src, dst, code);
            return dst;
        }

        /// <summary>OpenCV copies the 8-bit pixels straight into the locked bitmap, whose rows it is given.</summary>
        internal static Bitmap ToBitmap(OpenCvSharp.Mat src)
        {
            bool alpha = src.Channels() == 4;
            Bitmap bmp = new Bitmap(src.Cols, src.Rows, alpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            using (OpenCvSharp.Mat mat = ToColor(src, alpha ? typeof(Bgra) : typeof(Bgr)))
            using (OpenCvSharp.Mat pixels = OpenCvSharp.Mat.FromPixelData(bmp.Height, bmp.Width,
                       alpha ? OpenCvSharp.MatType.CV_8UC4 : OpenCvSharp.MatType.CV_8UC3, data.Scan0, data.Stride))
            {
                mat.CopyTo(pixels);
            }
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>The bitmap, read as BGRA in place, as a matrix of the given colour type.</summary>
        internal static OpenCvSharp.Mat FromBitmap(Bitmap bmp, Type color)
        {
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                using (OpenCvSharp.Mat bgra = OpenCvSharp.Mat.FromPixelData(bmp.Height, bmp.Width, OpenCvSharp.MatType.CV_8UC4, data.Scan0, data.Stride))
                {
                    return ToColor(bgra, color);
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }
    }
}
