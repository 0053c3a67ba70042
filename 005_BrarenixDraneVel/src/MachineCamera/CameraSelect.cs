/*
 * Shows a modal dialog where the user picks a DirectShow video input device, watches a live
 * preview and tunes brightness, contrast, saturation, sharpness and focus, then returns the choice
 * as one ';'-separated string. Run splits the caller's arguments, the constructor lists the
 * devices and opens the selected one through SetupCamera, and the capture's ImageGrabbed event
 * feeds ProcessFrame, which stores a frame and invalidates the preview area so that OnPaint draws
 * and then disposes it. ProcessFrame and OnPaint coordinate through volatile flags and the _locker
 * lock, and m_bCameraSetup parks both while SetupCamera rebuilds the capture. Choosing another
 * device only sets a flag, which a later OnPaint turns into a new SetupCamera call. Apply, Cancel
 * and Abort set m_bAbort before closing, so no further frame is taken.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using Emgu.CV;
using Emgu.CV.CvEnum;
using DirectShowLib;

using Brarenix.DraneVel.Common;

namespace Brarenix.DraneVel.MachineCamera
{
    public partial class CameraSelect : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shared by ProcessFrame, OnPaint and every Close call, so the form cannot close while a
        /// frame is being grabbed or drawn.
        /// </summary>
        private static readonly object _locker = new object();

        public delegate void DelegateAbort();
        /// <summary>
        /// Holds Abort so that other code can close the dialog through a delegate.
        /// </summary>
        public DelegateAbort myAbort;
        /// <summary>
        /// m_bWait stays set from the moment a frame is grabbed until a paint has finished, so
        /// ProcessFrame drops frames while one is still waiting to be drawn. m_bEraseBackground
        /// asks the next paint to redraw the whole background, and the other two flags guard
        /// against re-entry into capture and drawing.
        /// </summary>
        volatile bool m_bWait = false;
        volatile bool m_bEraseBackground = false;
        volatile bool m_bSkipImageDraw = false;
        volatile bool m_bSkipCameraCapture = false;
        /// <summary>
        /// Starts true so that frame and paint handlers do nothing until SetupCamera has built the
        /// first capture.
        /// </summary>
        volatile bool m_bCameraSetup = true;
        volatile VideoCapture m_capture = null;
        DirectShowLib.DsDevice[] m_capDevices;
        /// <summary>
        /// Frame handed from ProcessFrame to OnPaint; OnPaint disposes both the Mat and its Bitmap
        /// after drawing them, so each frame is drawn at most once.
        /// </summary>
        volatile Mat m_image = null;
        volatile Bitmap m_bmpImage = null;
        /// <summary>
        /// Preview target in form coordinates, fitted to the frame's aspect ratio by SetupCamera
        /// and OnResize.
        /// </summary>
        Rectangle m_rcImage = new Rectangle();
        Rectangle m_rcPrevImage = new Rectangle();
        int m_nCurrentIndex = 0;
        bool m_bCameraChange = false;
        double m_dFrameWidth = 0;
        double m_dFrameHeight = 0;
        public volatile bool m_bAbort = false;
        string m_sBrightness = "";
        string m_sContrast = "";
        string m_sSaturation = "";
        string m_sSharpness = "";
        string m_sFocus = "";
        /// <summary>
        /// Start values for the sliders; -1 marks a property that the camera reported as having no
        /// value, and such a property's controls are hidden.
        /// </summary>
        double m_dDefaultBrightness = 0;
        double m_dDefaultContrast = 0;
        double m_dDefaultSaturation = 0;
        double m_dDefaultSharpness = 0;
        double m_dDefaultFocus = 0;
        /// <summary>
        /// Positions of the fields in the ';'-separated argument string that Run splits.
        /// </summary>
        const int _DEVICE_PATH =  0;
        const int _NAME = 1;
        const int _BRIGHTNESS = 2;
        const int _CONTRAST = 3;
        const int _SATURATION = 4;
        const int _SHARPNESS = 5;
        const int _FOCUS = 6;
        const int _AUTO_FOCUS = 7;
        const int _POSITIONING_MODE = 8;
        const int _CAMERA_WIDTH = 9;
        const int _CAMERA_HEIGHT = 10;
        /// <summary>
        /// Stays "CANCELED" unless an error path writes "ERROR ..." or Apply writes the "ADD;..."
        /// result.
        /// </summary>
        string m_sReturnValue = "CANCELED";
        /// <summary>
        /// Added to the device's index in the combo box to form the index passed to VideoCapture.
        /// </summary>
        int DSHOW = 700;
        public string m_sError = "";
        string m_sDevicePath = "";
        bool m_bAutoFocus = true;
        bool m_bPositioningMode = false;
        /// <summary>
        /// Requested frame size when adding a camera; when editing, the size is read from the
        /// arguments.
        /// </summary>
        int m_nCameraWidth = 1280;
        int m_nCameraHeight = 720;

        /// <summary>
        /// Runs the whole dialog synchronously: the dialog is shown only when the constructor did
        /// not abort, and the capture is stopped and disposed before the form so that no frame
        /// event reaches a disposed form.
        /// </summary>
        public static String Run(string sArguments)
        {
            CameraSelect cameraCap = new CameraSelect(sArguments.Split(';'));
            if (cameraCap.m_bAbort == false)
            {
                cameraCap.ShowDialog();
            }
            if (cameraCap.m_capture != null)
            {
                cameraCap.m_capture.Stop();
                cameraCap.m_capture.Dispose();
                cameraCap.m_capture = null;
            }
            String sReturnValue = cameraCap.m_sReturnValue;
            cameraCap.Dispose();
            return sReturnValue;
        }

        /// <summary>
        /// The arguments need at least 9 fields for a new camera (device path "NONE") and 11 when
        /// editing, because those indices are read without a length check, and the bool.Parse and
        /// double.Parse calls throw on malformed values.
        /// </summary>
        public CameraSelect(String[] args)
        {
            myAbort = Abort;
            InitializeComponent();

            m_sDevicePath = args[_DEVICE_PATH];
            m_bAutoFocus = bool.Parse(args[_AUTO_FOCUS]);
            m_bPositioningMode = bool.Parse(args[_POSITIONING_MODE]);

            TranslateUI();

            if (m_bPositioningMode == true)
            {
                brightnessText.Hide();
                brightnessSlider.Hide();
                contrastText.Hide();
                contrastSlider.Hide();
                saturationText.Hide();
                saturationSlider.Hide();
                sharpnessText.Hide();
                sharpnessSlider.Hide();
                btnResetSettings.Hide();
                nameTxt.Enabled = false;
            }

            // A '.' decimal separator makes the parsing independent of the current culture, so
            // "0.5" parses the same way on every machine.
            NumberFormatInfo number = new NumberFormatInfo();
            number.NumberDecimalSeparator = ".";

            m_capDevices = DirectShowLib.DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
            foreach (DsDevice device in m_capDevices)
            {
                cameraCmb.Items.Add(device.Name);
            }

            // With no device, the dialog closes during construction and Run skips ShowDialog
            // because m_bAbort is set.
            if (cameraCmb.Items.Count == 0)
            {
                m_bAbort = true;
                m_sReturnValue = String.Format("ERROR {0}", LocalizationManager.Instance.LocalizeString("(*v*)No camera found"));
                Close();
                return;
            }

            if (m_sDevicePath != "NONE")
            {
                bool bDeviceFound = false;
                nameTxt.Text = args[_NAME];
                m_dDefaultBrightness = double.Parse(args[_BRIGHTNESS], number);
                m_dDefaultContrast = double.Parse(args[_CONTRAST], number);
                m_dDefaultSaturation = double.Parse(args[_SATURATION], number);
                m_dDefaultSharpness = double.Parse(args[_SHARPNESS], number);
                m_dDefaultFocus = double.Parse(args[_FOCUS], number);
                m_nCameraWidth = int.Parse(args[_CAMERA_WIDTH], number);
                m_nCameraHeight = int.Parse(args[_CAMERA_HEIGHT], number);

                // The loop does not stop at the first match, so with duplicate device paths the
                // last one wins. Setting SelectedIndex raises SelectedIndexChanged, which stores
                // the index in m_nCurrentIndex before SetupCamera reads it.
                for (int i = 0; i < m_capDevices.Length; i++)
                {
                    if (m_capDevices[i].DevicePath == m_sDevicePath)
                    {
                        cameraCmb.SelectedIndex = i;
                        bDeviceFound = true;
                    }
                }

                if (bDeviceFound == false)
                {
                    m_bAbort = true;
                    m_sReturnValue = String.Format("ERROR {0}", LocalizationManager.Instance.LocalizeString("(*v*)No Camera Found"));
                    Close();
                    return;
                }

                // When editing, the device is fixed and only its name and settings can be changed.
                cameraCmb.Enabled = false;
            }
            else
            {
                cameraCmb.SelectedIndex = 0;
            }


            if (cameraCmb.SelectedIndex < 0 || cameraCmb.SelectedIndex >= m_capDevices.Length)
            {
                m_bAbort = true;
                m_sReturnValue = String.Format("ERROR {0} {1}. {2} {3}.", LocalizationManager.Instance.LocalizeString("(*v*)Invalid Camera"), cameraCmb.SelectedIndex,
                    LocalizationManager.Instance.LocalizeString("(*v*)Camera number"), m_capDevices.Length);
                Close();
                return;
            }

            // Opens the device at m_nCurrentIndex and reports a failure only through m_bAbort,
            // which is checked next.
            SetupCamera();

            if (m_bAbort == true)
            {
                m_bAbort = true;
                m_sReturnValue = String.Format("ERROR {0}", LocalizationManager.Instance.LocalizeString("(*v*)Camera Initialization Failed"));
                Close();
                return;
            }

            nameTxt.KeyDown += new KeyEventHandler(nameTxt_KeyDown);
            // Lays out the controls and computes the preview rectangle for the current window
            // size; the event argument is never read, so null is acceptable.
            OnResize(null);
        }

        /// <summary>
        /// Setting m_bAbort first makes ProcessFrame return early; taking the lock waits for any
        /// frame grab or draw in progress to finish before closing.
        /// </summary>
        public void Abort()
        {
            m_bAbort = true;
            lock (_locker)
            {
                Close();
            }
        }

        /// <summary>
        /// Also caches the localized label prefixes that the slider handlers join with the current
        /// value, e.g. "Brightness: 128".
        /// </summary>
        public void TranslateUI()
        {
            cameraLbl.Text = LocalizationManager.Instance.LocalizeString("(*v*)Camera");
            nameLbl.Text = LocalizationManager.Instance.LocalizeString("(*v*)Name");
            cancelBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Cancel");
            cameraPreview.Text = LocalizationManager.Instance.LocalizeString("(*v*)Camera Preview");
            btnResetSettings.Text = LocalizationManager.Instance.LocalizeString("(*v*)Reset");
            autoFocusCb.Text = LocalizationManager.Instance.LocalizeString("(*v*)Auto Focus");

            m_sBrightness = LocalizationManager.Instance.LocalizeString("(*v*)Brightness");
            m_sContrast = LocalizationManager.Instance.LocalizeString("(*v*)Contrast");
            m_sSaturation = LocalizationManager.Instance.LocalizeString("(*v*)Saturation");
            m_sSharpness = LocalizationManager.Instance.LocalizeString("(*v*)Sharpness");
            m_sFocus = LocalizationManager.Instance.LocalizeString("(*v*)Focus");

            if (m_bPositioningMode == false)
            {
                if (m_sDevicePath == "NONE")
                {
                    Text = LocalizationManager.Instance.LocalizeString("(*v*)Add Camera");
                }
                else
                {
                    Text = LocalizationManager.Instance.LocalizeString("(*v*)Edit Camera");
                }

                controlsTxt.Text = LocalizationManager.Instance.LocalizeString("(*v*)Camera Settings Guide");
            }
            else
            {
                Text = LocalizationManager.Instance.LocalizeString("(*v*)Camera Position");
                controlsTxt.Text = LocalizationManager.Instance.LocalizeString("(*v*)Camera Positioning Guide");
            }

            // The button caption follows the mode: Next in positioning mode, otherwise save or add
            // depending on whether an existing device path was passed.
            if (m_bPositioningMode == true)
            {
                addBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Next");
            }
            else if (m_sDevicePath != "NONE")
            {
                addBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Save Camera Settings");
            }
            else
            {
                addBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Add Camera");
            }
        }

        /// <summary>
        /// Takes the camera's current property values as the defaults; a value of -1 makes the
        /// matching controls hidden later.
        /// </summary>
        public void GetInitialSettings()
        {
            m_dDefaultBrightness = m_capture.GetCaptureProperty(CapProp.Brightness);
            m_dDefaultContrast = m_capture.GetCaptureProperty(CapProp.Contrast);
            m_dDefaultSaturation = m_capture.GetCaptureProperty(CapProp.Saturation);
            m_dDefaultSharpness = m_capture.GetCaptureProperty(CapProp.Sharpness);
            m_dDefaultFocus = m_capture.GetCaptureProperty(CapProp.Focus);
        }

        /// <summary>
        /// Each known value is copied to its slider, its label and the camera. Slider values must
        /// lie within the sliders' 0 to 255 range or the TrackBar assignment throws. Setting
        /// autoFocusCb.Checked raises CheckedChanged when the state changes, which sends the
        /// autofocus state to the camera.
        /// </summary>
        public void SetInitialSliderValues()
        {
            if (m_dDefaultBrightness != -1)
            {
                brightnessSlider.Value = (int)m_dDefaultBrightness;
                brightnessText.Text = m_sBrightness + ": " + ((int)m_dDefaultBrightness).ToString();
                m_capture.SetCaptureProperty(CapProp.Brightness, m_dDefaultBrightness);
            }

            if (m_dDefaultContrast != -1)
            {
                contrastSlider.Value = (int)m_dDefaultContrast;
                contrastText.Text = m_sContrast + ": " + ((int)m_dDefaultContrast).ToString();
                m_capture.SetCaptureProperty(CapProp.Contrast, m_dDefaultContrast);
            }

            if (m_dDefaultSaturation != -1)
            {
                saturationSlider.Value = (int)m_dDefaultSaturation;
                saturationText.Text = m_sSaturation + ": " + ((int)m_dDefaultSaturation).ToString();
                m_capture.SetCaptureProperty(CapProp.Saturation, m_dDefaultSaturation);
            }

            if (m_dDefaultSharpness != -1)
            {
                sharpnessSlider.Value = (int)m_dDefaultSharpness;
                sharpnessText.Text = m_sSharpness + ": " + ((int)m_dDefaultSharpness).ToString();
                m_capture.SetCaptureProperty(CapProp.Sharpness, m_dDefaultSharpness);
            }

            if (m_dDefaultFocus != -1)
            {
                focusSlider.Value = (int)m_dDefaultFocus;
                focusText.Text = m_sFocus + ": " + ((int)m_dDefaultFocus).ToString();
                m_capture.SetCaptureProperty(CapProp.Focus, m_dDefaultFocus);
            }
            else
            {
                // Without a focus value, only automatic focus remains available.
                m_bAutoFocus = true;
            }

            focusSlider.Enabled = !m_bAutoFocus;
            autoFocusCb.Checked = m_bAutoFocus;
        }


        /// <summary>
        /// Positioning mode hides the image controls but still shows focus, because focus is hidden
        /// only when it has no value.
        /// </summary>
        public void ShowHideControls()
        {
            if (m_dDefaultBrightness == -1 || m_bPositioningMode == true)
            {
                brightnessText.Hide();
                brightnessSlider.Hide();
            }
            else
            {
                brightnessText.Show();
                brightnessSlider.Show();
            }

            if (m_dDefaultContrast == -1 || m_bPositioningMode == true)
            {
                contrastText.Hide();
                contrastSlider.Hide();
            }
            else
            {
                contrastText.Show();
                contrastSlider.Show();
            }

            if (m_dDefaultSaturation == -1 || m_bPositioningMode == true)
            {
                saturationText.Hide();
                saturationSlider.Hide();
            }
            else
            {
                saturationText.Show();
                saturationSlider.Show();
            }

            if (m_dDefaultSharpness == -1 || m_bPositioningMode == true)
            {
                sharpnessText.Hide();
                sharpnessSlider.Hide();
            }
            else
            {
                sharpnessText.Show();
                sharpnessSlider.Show();
            }

            if (m_dDefaultFocus == -1)
            {
                focusText.Hide();
                focusSlider.Hide();
                autoFocusCb.Hide();
            }
            else
            {
                focusText.Show();
                focusSlider.Show();
                autoFocusCb.Show();
            }
        }

        /// <summary>
        /// Writes the stored defaults back, touching focus only in manual mode;
        /// SetInitialSliderValues then syncs the sliders and labels to those defaults.
        /// </summary>
        public void ResetSettings()
        {
            m_capture.SetCaptureProperty(CapProp.Brightness, m_dDefaultBrightness);
            m_capture.SetCaptureProperty(CapProp.Contrast, m_dDefaultContrast);
            m_capture.SetCaptureProperty(CapProp.Saturation, m_dDefaultSaturation);
            m_capture.SetCaptureProperty(CapProp.Sharpness, m_dDefaultSharpness);

            if (!m_bAutoFocus)
            {
                m_capture.SetCaptureProperty(CapProp.Focus, m_dDefaultFocus);
            }

            SetInitialSliderValues();
        }

        /// <summary>
        /// The order matters: m_bCameraSetup is raised first so that the frame and paint handlers
        /// stop using the old capture before it is disposed, and it is cleared only after the new
        /// capture has started.
        /// </summary>
        public void SetupCamera()
        {
            m_bCameraSetup = true;
            Thread.Sleep(100);
            if (m_capture != null)
            {
                m_capture.Stop();
                m_capture.Dispose();
                m_capture = null;
            }
            Thread.Sleep(100);
            m_capture = new VideoCapture(m_nCurrentIndex + DSHOW);
            if (m_capture == null || !m_capture.IsOpened)
            {
                m_bAbort = true;
                return;
            }

            // New cameras, and stored settings whose brightness is -1, take their defaults from
            // the device itself; otherwise the values parsed from the arguments are kept.
            if (m_sDevicePath == "NONE" || m_dDefaultBrightness == -1)
            {
                GetInitialSettings();
            }

            ShowHideControls();

            SetInitialSliderValues();

            m_capture.SetCaptureProperty(CapProp.FrameWidth, m_nCameraWidth);
            m_capture.SetCaptureProperty(CapProp.FrameHeight, m_nCameraHeight);
            if (m_bAutoFocus)
            {
                m_capture.SetCaptureProperty(CapProp.Autofocus, 1);
            }

            // The device may not accept the requested size, so the size actually in use is read
            // back after a pause, and the preview is fitted to that size.
            Thread.Sleep(500);
            m_dFrameWidth = m_capture.GetCaptureProperty(CapProp.FrameWidth);
            m_dFrameHeight = m_capture.GetCaptureProperty(CapProp.FrameHeight);

            m_rcPrevImage = m_rcImage;
            Rectangle rcClient = cameraPreview.ClientRectangle;
            m_rcImage = cameraPreview.ClientRectangle;
            m_rcImage.Location = cameraPreview.Location;
            // The height is reduced by 20 and then 5 px are removed on each side. E.g. with a
            // 750x750 client area and a 1280x720 frame, the rectangle becomes 740x720, the ratio
            // 1.78 exceeds 1.03, the height becomes 416, and the offset is (5, 167) to centre it.
            m_rcImage.Height -= 20;
            m_rcImage.Inflate(-5, -5);
            double dRectRatio = m_dFrameWidth / m_dFrameHeight;
            double dClientWidthHeightRatio = (double)m_rcImage.Width / (double)m_rcImage.Height;
            if (dRectRatio > dClientWidthHeightRatio)
            {
                m_rcImage.Height = (int)(m_rcImage.Width / dRectRatio);
            }
            else
            {
                m_rcImage.Width = (int)(m_rcImage.Height * dRectRatio);
            }

            m_rcImage.Offset((rcClient.Width - m_rcImage.Width) / 2, (rcClient.Height - m_rcImage.Height) / 2);

            // From here on, every grabbed frame reaches ProcessFrame.
            m_capture.ImageGrabbed += ProcessFrame;
            m_capture.Start();

            m_bCameraSetup = false;
            m_bCameraSetup = false;

        }

        /// <summary>
        /// Grabs at most one frame per paint cycle: m_bWait stays set until OnPaint finishes, so
        /// frames that arrive in between are dropped. Abort checks before and after QueryFrame keep
        /// a closing form from being invalidated; on those paths the flags stay set, so no later
        /// frame is taken either.
        /// </summary>
        private void ProcessFrame(object sender, EventArgs arg)
        {
            if (m_bAbort || m_bCameraSetup
                || m_bSkipCameraCapture == true)
            {
                return;
            }

            if (m_bWait == false
                && m_bEraseBackground == false
                && m_capture != null)
            {
                m_bWait = true;
                m_bSkipCameraCapture = true;
                lock (_locker)
                {
                    if (m_bAbort)
                    {
                        return;
                    }

                    m_image = m_capture.QueryFrame();

                    if (m_bAbort)
                    {
                        return;
                    }

                    // No frame: the flags are released so the next ImageGrabbed event can try
                    // again.
                    if (m_image == null)
                    {
                        m_bWait = false;
                        m_bSkipCameraCapture = false;
                        return;
                    }

                    m_bmpImage = m_image.Bitmap;

                    // Only the preview rectangle is invalidated, so a normal frame repaints just
                    // the image.
                    Invalidate(m_rcImage);
                }
                m_bSkipCameraCapture = false;
            }
        }

        /// <summary>
        /// Has three stages: a full background erase that ends the paint early, drawing the pending
        /// frame, then applying a pending camera change. Each path clears m_bWait, which lets
        /// ProcessFrame take the next frame.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {        
            if (m_bCameraSetup == true)
            {
                return;
            }

            if (m_bEraseBackground)
            {
                PaintEventArgs newEvent = new PaintEventArgs(e.Graphics, ClientRectangle);
                base.OnPaint(newEvent);
                m_bEraseBackground = false;
                m_bWait = false;
                return;
            }
           
            if (m_bSkipImageDraw == false)
            {
                m_bSkipImageDraw = true;
                lock (_locker)
                {
                    if (m_bmpImage != null)
                    {
                        // The frame is scaled from its full pixel size into m_rcImage, then
                        // disposed at once because ProcessFrame makes a new Bitmap for each frame.
                        e.Graphics.DrawImage(m_bmpImage, m_rcImage, 0, 0,
                            m_bmpImage.Width, m_bmpImage.Height, GraphicsUnit.Pixel);
                        m_bmpImage.Dispose();
                        m_bmpImage = null;
                        if (m_image != null)
                        {
                            m_image.Dispose();
                            m_image = null;
                        }
                    }
                }
                m_bSkipImageDraw = false;
            }
            
            // A camera change from the combo box is applied here rather than in its handler, so
            // the capture is rebuilt on the paint thread outside the frame lock; a full erase then
            // clears the old preview.
            if (m_bCameraChange)
            {
                m_bCameraChange = false;
                SetupCamera();
                nameTxt.Focus();
                m_bEraseBackground = true;
                Invalidate();
            }
            m_bWait = false;
        }
        /// <summary>
        /// The background is painted only when an erase was requested, so an ordinary frame is
        /// drawn over the previous image without clearing it first.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (m_bEraseBackground)
            {
                PaintEventArgs newEvent = new PaintEventArgs(e.Graphics, ClientRectangle);
                base.OnPaintBackground(newEvent);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // When the window's horizontal centre lies on the screen's X or Width value, or one
            // pixel left of it, the window moves 2 px left; when it lies one pixel right of it,
            // the window moves 2 px right.
            Rectangle rcScreen1 = Screen.FromControl(this).Bounds;
            double dMainCenter = Bounds.X + Bounds.Width / 2;

            if ((rcScreen1.Width - 1 == dMainCenter) ||
                (rcScreen1.X - 1 == dMainCenter) ||
                (rcScreen1.Width == dMainCenter) ||
                (rcScreen1.X == dMainCenter))
            {
                Location = new System.Drawing.Point(Location.X - 2, Location.Y);
            }

            if (rcScreen1.Width + 1 == dMainCenter ||
                rcScreen1.X + 1 == dMainCenter)
            {
                Location = new System.Drawing.Point(Location.X + 2, Location.Y);
            }

            Rectangle rcClient = ClientRectangle;

            Point ptGroupLoc = groupBottomBtns.Location;
            // The bottom button group is pinned 10 px above the bottom edge and made 20 px
            // narrower than the client area; the buttons are 12 px narrower than the group.
            ptGroupLoc.Y = rcClient.Height - ((groupBottomBtns.Height + 10));
            groupBottomBtns.Location = ptGroupLoc;
            groupBottomBtns.Width = (rcClient.Width - 20);
            addBtn.Width = groupBottomBtns.Width - 12;
            cancelBtn.Width = groupBottomBtns.Width - 12;

            Point ptGroupLoc2 = groupRightCtrls.Location;
            ptGroupLoc2.X = rcClient.Width - ((groupRightCtrls.Width + 10));
            groupRightCtrls.Location = ptGroupLoc2;
            // This reduces to the bottom group's top minus the right group's top, so the right
            // group fills the space down to the buttons.
            groupRightCtrls.Height = rcClient.Height - (rcClient.Height - ptGroupLoc.Y) - ptGroupLoc2.Y;

            // The height left after five label and slider pairs (measured with the brightness
            // pair), the reset button and 30 px is split into five gaps. E.g. 573 - 5*(20+69) - 30
            // - 30 = 68, giving 13.6, cast to 13 below.
            var controlSpacing = (groupRightCtrls.Height - ((brightnessText.Height + brightnessSlider.Height) * 5) - btnResetSettings.Height - 30) / 5.0;

            brightnessText.Location = new System.Drawing.Point(brightnessText.Location.X, 20);
            brightnessSlider.Location = new System.Drawing.Point(brightnessSlider.Location.X, brightnessText.Bottom);

            contrastText.Location = new System.Drawing.Point(contrastText.Location.X, brightnessSlider.Bottom + (int)controlSpacing);
            contrastSlider.Location = new System.Drawing.Point(contrastSlider.Location.X, contrastText.Bottom);

            saturationText.Location = new System.Drawing.Point(saturationText.Location.X, contrastSlider.Bottom + (int)controlSpacing);
            saturationSlider.Location = new System.Drawing.Point(saturationSlider.Location.X, saturationText.Bottom);

            sharpnessText.Location = new System.Drawing.Point(sharpnessText.Location.X, saturationSlider.Bottom + (int)controlSpacing);
            sharpnessSlider.Location = new System.Drawing.Point(sharpnessSlider.Location.X, sharpnessText.Bottom);

            focusText.Location = new System.Drawing.Point(focusText.Location.X, sharpnessSlider.Bottom + (int)controlSpacing);
            autoFocusCb.Location = new System.Drawing.Point(autoFocusCb.Location.X, focusText.Top);
            focusSlider.Location = new System.Drawing.Point(focusSlider.Location.X, focusText.Bottom);

            btnResetSettings.Location = new System.Drawing.Point(btnResetSettings.Location.X, groupRightCtrls.Height - btnResetSettings.Height - 10);

            // The preview fills the area from its left edge to 10 px before the right group, and
            // down to the top of the bottom group.
            cameraPreview.Width = ptGroupLoc2.X - 10 - cameraPreview.Location.X;
            cameraPreview.Height = ptGroupLoc.Y - cameraPreview.Location.Y;

            // The combo box gets half of the width that is left after both labels and 30 px of
            // gaps; the name box stretches to the preview's right edge.
            int width = cameraPreview.Width;
            width -= cameraLbl.Width;
            width -= nameLbl.Width;
            width -= 30;

            cameraCmb.Location = new System.Drawing.Point(cameraLbl.Right + 5, cameraCmb.Top);
            cameraCmb.Width = width / 2;

            nameLbl.Location = new System.Drawing.Point(cameraCmb.Right + 20, nameLbl.Top);
            nameTxt.Location = new System.Drawing.Point(nameLbl.Right + 5, nameTxt.Top);
            nameTxt.Width = cameraPreview.Right - nameTxt.Left;

            // Fits the frame's aspect ratio into the whole preview, without the margins that
            // SetupCamera removes. E.g. with a 1000x600 preview and a 1280x720 frame, the ratio
            // 1.78 exceeds 1.67, so the height becomes 562 and the offset is (0, 19).
            Rectangle newClientRect = cameraPreview.ClientRectangle;
            m_rcImage = cameraPreview.ClientRectangle;
            m_rcImage.Location = cameraPreview.Location;
            double dRectRatio = m_dFrameWidth / m_dFrameHeight;
            double dClientWidthHeightRatio = (double)m_rcImage.Width / (double)m_rcImage.Height;
            if (dRectRatio > dClientWidthHeightRatio)
            {
                m_rcImage.Height = (int)(m_rcImage.Width / dRectRatio);
            }
            else
            {
                m_rcImage.Width = (int)(m_rcImage.Height * dRectRatio);

            }

            m_rcImage.Offset((newClientRect.Width - m_rcImage.Width) / 2, (newClientRect.Height - m_rcImage.Height) / 2);

            m_bEraseBackground = true;
            Invalidate();

            groupBottomBtns.Invalidate();
            groupRightCtrls.Invalidate();
        }

        /// <summary>
        /// Only records the request; the capture is rebuilt on a later paint. The constructor's
        /// SelectedIndex assignments also pass through here.
        /// </summary>
        private void cameraCmb_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_nCurrentIndex = cameraCmb.SelectedIndex;
            m_bCameraChange = true;
        }

        /// <summary>
        /// Leaves the dialog open when the name is empty. Otherwise it builds e.g. "ADD;&lt;device
        /// path&gt;;Cam1;128;32;64;0;-1;true;", where focus is -1 when the camera has no focus
        /// value and the auto focus flag is written in lower case.
        /// </summary>
        public void Apply()
        {
            if (nameTxt.Text.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString("(*v*)Name Field Empty"),
                    LocalizationManager.Instance.LocalizeString("(*v*)Error"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }

            NumberFormatInfo number = new NumberFormatInfo();
            number.NumberDecimalSeparator = ".";

            String sRegKeyWrite = "ADD;";
            sRegKeyWrite += m_capDevices[m_nCurrentIndex].DevicePath + ";";
            sRegKeyWrite += string.Format("{0};{1};{2};{3};{4};{5};{6};",
                nameTxt.Text,
                Convert.ToString(brightnessSlider.Value, number),
                Convert.ToString(contrastSlider.Value, number),
                Convert.ToString(saturationSlider.Value, number),
                Convert.ToString(sharpnessSlider.Value, number),
                Convert.ToString(m_dDefaultFocus != -1 ? focusSlider.Value : -1, number),
                Convert.ToString(autoFocusCb.Checked).ToLower());

            m_sReturnValue = sRegKeyWrite;
            // As in Abort, m_bAbort stops frame processing, and the lock keeps Close from running
            // during a frame grab or draw.
            m_bAbort = true;
            lock (_locker)
            {
                Close();
            }
        }

        private void addBtn_Click(object sender, EventArgs e)
        {
            Apply();
        }

        private void nameTxt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Apply();
            }
        }

        /// <summary>
        /// m_sReturnValue is left unchanged, so Run returns "CANCELED" unless an error was
        /// recorded.
        /// </summary>
        private void cancelBtn_Click(object sender, EventArgs e)
        {
            m_bAbort = true;
            lock (_locker)
            {
                Close();
            }
        }

        /// <summary>
        /// Each slider handler sends its value to the camera at once, so the preview shows the
        /// change, and refreshes the label.
        /// </summary>
        private void brightnessSlider_Scroll(object sender, EventArgs e)
        {
            m_capture.SetCaptureProperty(CapProp.Brightness, brightnessSlider.Value);
            brightnessText.Text = m_sBrightness + ": " + brightnessSlider.Value.ToString();
        }

        private void contrastSlider_Scroll(object sender, EventArgs e)
        {
            m_capture.SetCaptureProperty(CapProp.Contrast, contrastSlider.Value);
            contrastText.Text = m_sContrast + ": " + contrastSlider.Value.ToString();
        }

        private void saturationSlider_Scroll(object sender, EventArgs e)
        {
            m_capture.SetCaptureProperty(CapProp.Saturation, saturationSlider.Value);
            saturationText.Text = m_sSaturation + ": " + saturationSlider.Value.ToString();
        }

        private void sharpnessSlider_Scroll(object sender, EventArgs e)
        {
            m_capture.SetCaptureProperty(CapProp.Sharpness, sharpnessSlider.Value);
            sharpnessText.Text = m_sSharpness + ": " + sharpnessSlider.Value.ToString();
        }

        /// <summary>
        /// Ignored in automatic focus mode; the slider is also disabled then.
        /// </summary>
        private void focusSlider_Scroll(object sender, EventArgs e)
        {
            if (!m_bAutoFocus)
            {
                m_capture.SetCaptureProperty(CapProp.Focus, focusSlider.Value);
                focusText.Text = m_sFocus + ": " + focusSlider.Value.ToString();
            }
        }

        private void btnResetSettings_Click(object sender, EventArgs e)
        {
            ResetSettings();
        }

        private void autoFocusCb_CheckedChanged(object sender, EventArgs e)
        {
            m_bAutoFocus = autoFocusCb.Checked;

            // Returns before touching the camera when no capture exists yet.
            if (m_capture == null)
                return;

            if (m_bAutoFocus)
            {
                m_capture.SetCaptureProperty(CapProp.Autofocus, 1);
                focusSlider.Enabled = false;
            }
            else
            {
                // On switching to manual focus, the slider starts from the camera's current focus,
                // or 0 when the camera reports -1.
                m_capture.SetCaptureProperty(CapProp.Autofocus, 0);
                
                if (m_capture.GetCaptureProperty(CapProp.Focus) == -1)
                {
                    focusSlider.Value = 0;
                }
                else
                {
                    focusSlider.Value = (int)m_capture.GetCaptureProperty(CapProp.Focus);
                }

                focusSlider.Enabled = true;
                focusText.Text = m_sFocus + ": " + focusSlider.Value.ToString();
            }
        }
    }
}
