// Stands in for Emgu CV's CvInvoke: the calibration and warping calls of the camera calibration,
// handed on to OpenCvSharp's Cv2.
using System.Drawing;
using System.Linq;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public static class CvInvoke
    {
        public static double CalibrateCamera(MCvPoint3D32f[][] objectPoints, PointF[][] imagePoints, Size imageSize,
            IInputOutputArray cameraMatrix, IInputOutputArray distortionCoeffs, CalibType calibrationType,
            MCvTermCriteria termCriteria, out Mat[] rotationVectors, out Mat[] translationVectors)
        {
            OpenCvSharp.Mat[] objects = objectPoints.Select(view => (OpenCvSharp.Mat)OpenCvSharp.Mat.FromArray(
                view.Select(p => new OpenCvSharp.Point3f(p.X, p.Y, p.Z)).ToArray())).ToArray();
            OpenCvSharp.Mat[] images = imagePoints.Select(view => (OpenCvSharp.Mat)OpenCvSharp.Mat.FromArray(
                view.Select(ToPoint2f).ToArray())).ToArray();
            // OpenCV 4 fits only with more residuals (two per point) than unknowns: 9 of the lens
            // model plus 6 per view. With fewer points the lens is taken as free of distortion, with
            // its principal point in the centre (2 unknowns).
            OpenCvSharp.CalibrationFlags flags = (OpenCvSharp.CalibrationFlags)calibrationType;
            // Emgu hands the calibration type to OpenCV unchanged; this stub adds the fixing flags
            // below itself when the views have too few points.
            if (2 * imagePoints.Sum(view => view.Length) <= 9 + 6 * imagePoints.Length)
            {
                flags |= OpenCvSharp.CalibrationFlags.FixPrincipalPoint | OpenCvSharp.CalibrationFlags.ZeroTangentDist
                    | OpenCvSharp.CalibrationFlags.FixK1 | OpenCvSharp.CalibrationFlags.FixK2 | OpenCvSharp.CalibrationFlags.FixK3;
            }
            // Where Emgu throws a CvException on an OpenCV error, this stub catches it and gives
            // NaN matrices, one empty Mat per view and a NaN error.
            try
            {
                double error = OpenCvSharp.Cv2.CalibrateCamera(objects, images, new OpenCvSharp.Size(imageSize.Width, imageSize.Height),
                    cameraMatrix.GetInputArray(), distortionCoeffs.GetInputArray(),
                    out OpenCvSharp.Mat[] rvecs, out OpenCvSharp.Mat[] tvecs, flags,
                    new OpenCvSharp.TermCriteria((OpenCvSharp.CriteriaTypes)termCriteria.Type, termCriteria.MaxIter, termCriteria.Epsilon));
                rotationVectors = rvecs.Select(m => new Mat(m)).ToArray();
                translationVectors = tvecs.Select(m => new Mat(m)).ToArray();
                return error;
            }
            catch (OpenCvSharp.OpenCVException)
            {
                // Points that give no initial estimate (all in one place, as before the targets are
                // placed) leave the camera undetermined: NaN, which the caller checks for.
                cameraMatrix.GetInputArray().SetTo(double.NaN);
                distortionCoeffs.GetInputArray().SetTo(double.NaN);
                rotationVectors = objectPoints.Select(view => new Mat()).ToArray();
                translationVectors = objectPoints.Select(view => new Mat()).ToArray();
                return double.NaN;
            }
            finally
            {
                foreach (OpenCvSharp.Mat m in objects.Concat(images)) m.Dispose();
            }
        }

        public static void Undistort(IInputArray src, IOutputArray dst, IInputArray cameraMatrix, IInputArray distortionCoeffs,
            IInputArray newCameraMatrix = null)
        {
            OpenCvSharp.Cv2.Undistort(src.GetInputArray(), dst.GetInputArray(), cameraMatrix.GetInputArray(),
                distortionCoeffs.GetInputArray(), In(newCameraMatrix));
        }

        public static void UndistortPoints(IInputArray src, IOutputArray dst, IInputArray cameraMatrix, IInputArray distCoeffs,
            IInputArray R = null, IInputArray P = null)
        {
            OpenCvSharp.Cv2.UndistortPoints(src.GetInputArray(), dst.GetInputArray(), cameraMatrix.GetInputArray(),
                distCoeffs.GetInputArray(), In(R), In(P));
        }

        public static Mat GetPerspectiveTransform(PointF[] src, PointF[] dest)
        {
            return new Mat(OpenCvSharp.Cv2.GetPerspectiveTransform(src.Select(ToPoint2f), dest.Select(ToPoint2f)));
        }

        public static void WarpPerspective(IInputArray src, IOutputArray dst, IInputArray mapMatrix, Size dsize)
        {
            OpenCvSharp.Cv2.WarpPerspective(src.GetInputArray(), dst.GetInputArray(), mapMatrix.GetInputArray(),
                new OpenCvSharp.Size(dsize.Width, dsize.Height));
        }

        private static OpenCvSharp.Point2f ToPoint2f(PointF p)
        {
            return new OpenCvSharp.Point2f(p.X, p.Y);
        }

        private static OpenCvSharp.InputArray In(IInputArray array)
        {
            return array == null ? null : (OpenCvSharp.InputArray)array.GetInputArray();
        }
    }
}
