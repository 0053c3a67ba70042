// Stands in for Emgu CV's Image<TColor, TDepth>: an image of one colour type, held in an OpenCvSharp matrix.
using System;
using System.Drawing;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public class Image<TColor, TDepth> : IInputOutputArray, IDisposable where TColor : struct, IColor
    {
        internal readonly OpenCvSharp.Mat CvMat;

        internal Image(OpenCvSharp.Mat cvMat)
        {
            CvMat = cvMat;
        }

        public Image(Bitmap bmp)
        {
            CvMat = CvConvert.FromBitmap(bmp, typeof(TColor));
        }

        /// <summary>A Mat sharing this image's data.</summary>
        public Mat Mat { get { return new Mat(CvMat); } }

        public Size Size { get { return new Size(CvMat.Cols, CvMat.Rows); } }

        /// <summary>A mask that is 255 where every channel lies within [lower, higher].</summary>
        public Image<Gray, TDepth> InRange(TColor lower, TColor higher)
        {
            OpenCvSharp.Mat mask = new OpenCvSharp.Mat();
            OpenCvSharp.Cv2.InRange(CvMat, lower.MCvScalar.ToScalar(), higher.MCvScalar.ToScalar(), mask);
            return new Image<Gray, TDepth>(mask);
        }

        public Bitmap ToBitmap()
        {
            return CvConvert.ToBitmap(CvMat);
        }

        public OpenCvSharp.Mat GetInputArray() { return CvMat; }

        public void Dispose()
        {
            CvMat.Dispose();
        }
    }
}
