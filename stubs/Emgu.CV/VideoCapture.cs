// Stands in for Emgu CV's VideoCapture. There is no camera here: camera number N (an OpenCV index,
// plus 700 for the DirectShow backend) serves the frames of the N-th file in the CAMERA_FILES setting
// (an environment variable: image or video files separated by the path separator, the same list
// the DirectShowLib stand-in reports as devices). A file name opens that file. An image serves the
// same frame again and again; a video plays its frames and starts over at its end.
using System;
using System.Collections.Generic;
using System.Threading;
using Emgu.CV.CvEnum;

namespace Emgu.CV
{
    public class VideoCapture : IDisposable
    {
        /// <summary>The capture properties of each camera, kept while the program runs, as a driver keeps them.</summary>
        private static readonly Dictionary<int, Dictionary<CapProp, double>> s_properties = new Dictionary<int, Dictionary<CapProp, double>>();

        private readonly Dictionary<CapProp, double> m_properties;
        private OpenCvSharp.Mat m_still;
        private OpenCvSharp.VideoCapture m_video;
        private Thread m_grabThread;
        private volatile bool m_bGrabbing;

        /// <summary>Raised on the grab thread for each frame, between Start and Stop.</summary>
        public event EventHandler ImageGrabbed;

        public VideoCapture(int camIndex)
        {
            // OpenCV index: backend (a multiple of 100) plus camera number.
            int camera = camIndex % 100;
            lock (s_properties)
            {
                if (!s_properties.TryGetValue(camera, out m_properties))
                {
                    // Each stand-in camera offers these; any other property reads -1 (not offered).
                    m_properties = new Dictionary<CapProp, double>
                    {
                        { CapProp.Brightness, 128 }, { CapProp.Contrast, 128 }, { CapProp.Saturation, 128 },
                        { CapProp.Sharpness, 128 }, { CapProp.Focus, 0 }, { CapProp.Autofocus, 1 }
                    };
                    s_properties[camera] = m_properties;
                }
            }

            string[] files = DirectShowLib.DsDevice.CameraFiles();
            if (camera < files.Length)
            {
                Open(files[camera]);
            }
        }

        public VideoCapture(string fileName)
        {
            m_properties = new Dictionary<CapProp, double>();
            Open(fileName);
        }

        private void Open(string fileName)
        {
            m_still = OpenCvSharp.Cv2.ImRead(fileName, OpenCvSharp.ImreadModes.Color);
            if (m_still.Empty())
            {
                m_still.Dispose();
                m_still = null;
                m_video = new OpenCvSharp.VideoCapture(fileName);
            }
        }

        /// <summary>True when a file serves this camera's frames.</summary>
        public bool IsOpened
        {
            get { return m_still != null || (m_video != null && m_video.IsOpened()); }
        }

        /// <summary>Frame width and height are those of the frames served; the camera keeps its other values.</summary>
        public bool SetCaptureProperty(CapProp property, double value)
        {
            lock (m_properties)
            {
                if (!m_properties.ContainsKey(property))
                {
                    return property == CapProp.FrameWidth || property == CapProp.FrameHeight;
                }
                m_properties[property] = value;
                return true;
            }
        }

        public double GetCaptureProperty(CapProp property)
        {
            lock (m_properties)
            {
                if (property == CapProp.FrameWidth || property == CapProp.FrameHeight)
                {
                    if (m_still != null)
                        return property == CapProp.FrameWidth ? m_still.Cols : m_still.Rows;
                    if (m_video != null && m_video.IsOpened())
                        return property == CapProp.FrameWidth ? m_video.FrameWidth : m_video.FrameHeight;
                    return 0;
                }
                double value;
                return m_properties.TryGetValue(property, out value) ? value : -1;
            }
        }

        /// <summary>The next frame (BGR), or null when there is none.</summary>
        public Mat QueryFrame()
        {
            lock (m_properties)
            {
                if (m_still != null)
                {
                    return new Mat(m_still.Clone());
                }
                if (m_video == null || !m_video.IsOpened())
                {
                    return null;
                }
                OpenCvSharp.Mat frame = new OpenCvSharp.Mat();
                if (!m_video.Read(frame) || frame.Empty())
                {
                    m_video.Set(OpenCvSharp.VideoCaptureProperties.PosFrames, 0);
                    if (!m_video.Read(frame) || frame.Empty())
                    {
                        frame.Dispose();
                        return null;
                    }
                }
                return new Mat(frame);
            }
        }

        /// <summary>Starts the grab thread, which raises ImageGrabbed about 30 times a second.</summary>
        public void Start()
        {
            if (m_bGrabbing) return;
            m_bGrabbing = true;
            m_grabThread = new Thread(() =>
            {
                while (m_bGrabbing)
                {
                    EventHandler handler = ImageGrabbed;
                    if (handler != null) handler(this, EventArgs.Empty);
                    Thread.Sleep(33);
                }
            });
            m_grabThread.IsBackground = true;
            m_grabThread.Start();
        }

        public void Stop()
        {
            m_bGrabbing = false;
            Thread thread = m_grabThread;
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(1000);
            }
            m_grabThread = null;
        }

        public void Dispose()
        {
            Stop();
            lock (m_properties)
            {
                if (m_still != null) m_still.Dispose();
                if (m_video != null) m_video.Dispose();
                m_still = null;
                m_video = null;
            }
        }
    }
}
