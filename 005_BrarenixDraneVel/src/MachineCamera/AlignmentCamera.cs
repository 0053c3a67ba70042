/*
 * A Windows Forms dialog lets a user mark where a printed calibration sheet lies in a camera
 * photo, then shows that photo corrected for lens distortion and perspective. Run splits a
 * ';'-separated argument string and may first ask for camera settings through CameraSelect. It
 * then builds the form, shows it modally and returns m_sReturnValue, which holds an ERROR text on
 * failure, plain APPLY in silent mode, or an APPLY record of every point. PreformShapeDetection
 * matches the numbered targets placed in the left pane against media positions from
 * GetImagePoints, fits an OpenCV camera model to them and warps the photo into m_bmpAreaImage for
 * the right pane. Markers are stored in unzoomed screen coordinates, and PointZoomAdjust and
 * FindCorners convert between mouse, screen and camera pixels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Numerics;
using System.Runtime.InteropServices;
using Brarenix.DraneVel.Common;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Emgu.CV.XPhoto;
using DirectShowLib;
using System.Threading;

namespace Brarenix.DraneVel.MachineCamera
{
	/// <summary>Class for alignment calibration </summary>
	public class AlignmentCamera : Form
	{
		/// <summary>Command type for program</summary>
		private const int _TYPE = 0;
		/// <summary>Full save location destination</summary>
		private const int _IMAGE_SAVE_LOCATION = 1;
		/// <summary>Camera device path</summary>
		private const int _DEVICE_PATH = 2;
		/// <summary>Print media width</summary>
		private const int _MEDIA_WIDTH = 3;
		/// <summary>Print media height</summary>
		private const int _MEDIA_HEIGHT = 4;
		/// <summary>Initial accuracy level for precise alignment</summary>
		private const int _ACCURACY_LEVEL = 5;
        /// <summary>e.g. (x0,y0),(x1,y1),(x2,y2),(x3,y3)</summary>
        private const int _CORNER_POINTS = 6;
		/// <summary>Calibration point fine tune distortion offsets</summary>
		private const int _CALIBRATION_OFFSETS = 7;
		/// <summary>Anchor points for plane calibration </summary>
		private const int _CAMERA_CALIBRATION_POINTS = 8;
		/// <summary>Print media image with grid overlay for plane calibration</summary>
		private const int _OVERLAY_IMAGE = 9;
		/// <summary>Client width size for window to resize ui controls correctly</summary>
		private const int _CLIENT_WIDTH = 10;
		/// <summary>Client height size for window to resize ui controls correctly</summary>
		private const int _CLIENT_HEIGHT = 11;
		/// <summary>Client (x,y) position for window to resize ui controls correctly</summary>
		private const int _WINDOW_POS = 12;
		/// <summary>Empty offset between corner points and edge of print area. These get added to _LMARGIN, _TMARGIN, etc. </summary>
		private const int _IMAGE_MARGINS = 13;
		/// <summary>Left margin</summary>
		private const int _LMARGIN = 14;
		/// <summary>Top margin</summary>
		private const int _TMARGIN = 15;
		/// <summary>Right margin</summary>
		private const int _RMARGIN = 16;
		/// <summary>Bottom margin</summary>
		private const int _BMARGIN = 17;
		/// <summary>Camara name for selection</summary>
		private const int _NAME = 18;
		/// <summary>Brightness level for printing (0.0 to 1.0)</summary>
		private const int _BRIGHTNESS = 19;
		/// <summary>Contrast level for printing</summary>
		private const int _CONTRAST = 20;
		/// <summary>Saturation level for printing</summary>
		private const int _SATURATION = 21;
		/// <summary>Sharpness level for printing</summary>
		private const int _SHARPNESS = 22;
		/// <summary>Focus value stated in Program Options</summary>
		private const int _FOCUS = 23;
		/// <summary>Autofocus setting stated in Program Options</summary>
		private const int _AUTO_FOCUS = 24;
		// <summary>fixfile check in Program Options</summary>
		private const int _FILECLEANUP = 25;
		// <summary>fix file in Program Options</summary>
		private const int _FILECLEANUP_NAME = 26;
		/// <summary>Camera Width</summary>
		private const int _CAMERA_WIDTH = 27;
		/// <summary>Camera height</summary>
		private const int _CAMERA_HEIGHT = 28;

		/// <summary>
		/// m_bSilent (type "silent") keeps the form hidden and only saves a rectified photo;
		/// m_bStream (type "stream") keeps Run from showing the form at all.
		/// </summary>
		public bool m_bSilent = false, m_bStream = false;
		/// <summary>
		/// These texts are compared against the first argument; any other value leaves the silent,
		/// quick and stream flags all false.
		/// </summary>
		private static string sSilent = "silent", sQuick = "quick", sStream = "stream";
		/// <summary>
		/// When the device-path argument equals this text, photos come from a file chosen in an
		/// open dialog instead of a camera, and the camera-position button is hidden.
		/// </summary>
		private static string sImportImage = "ImportImage";

		/// <summary>
		/// In quick mode Initialize does not call StartCalibration, so the form opens in anchor
		/// mode, and OnPaint never draws the overlay grid.
		/// </summary>
		private bool m_bQuickCalibration = false, m_bImportImage = false;
		/// <summary>
		/// Margins are in the same units as the media size; subtracted from the media they give the
		/// printable rectangle used by GetImagePoints and by the overlay placement.
		/// </summary>
		private int m_nImageMargins, m_nLMargin, m_nTMargin, m_nRMargin, m_nBMargin;
		/// <summary>
		/// Position in m_capDevices, passed as the capture index to VideoCapture; it stays 0 for an
		/// empty device path or an imported image.
		/// </summary>
		private int m_nCurrentDeviceIndex;

		/// <summary>
		/// Stream constructor: the copy delegate is stored before Initialize, so it is in place
		/// before any frame reaches SetPhoto.
		/// </summary>
		public AlignmentCamera(string[] args, CopyBitmapDelegate cbd)
		{
			m_CBD = cbd;
			Initialize(args);
		}
		/// <summary>
		/// m_CBD stays null here, so SetPhoto cannot be used with this instance.
		/// </summary>
		public AlignmentCamera(string[] args)
		{
			Initialize(args);
		}

		#region Initialization
		/// <summary>
		/// Reads the ';'-split arguments by the index constants, picks a camera, takes the first
		/// photo and builds the UI. Any failure sets m_bAbort and an ERROR text and returns at
		/// once, leaving the later steps undone. Order matters: margins and media size come before
		/// the overlay fractions and half-line sizes, and those come before GetImagePoints. The
		/// photo must exist before ResizeControls sizes the panes from its aspect ratio. The combo
		/// selection sets the point count before the final detection runs.
		/// </summary>
		public void Initialize(string[] args)
		{
			int nClientWidth = 0, nClientHeight = 0;
			int[] coordinates;

			// Room for four anchors followed by up to m_nMaxNumberOfPoints numbered targets, 17
			// boxes with the default 13. Indexes 0-3 are anchors and 4 onward are targets, each
			// starting as a 25x25 box at (200,200).
			m_rcCornerPoints = new Rectangle[m_nMaxNumberOfPoints + 4];
			for (int i = 0; i < m_nMaxNumberOfPoints + 4; i++)
			{
				m_rcCornerPoints[i] = new Rectangle(new Point(200, 200), new Size(25, 25));
			}

			// One label rectangle per marker, filled in once the saved points are loaded.
			m_rcText = new Rectangle[m_nMaxNumberOfPoints + 4];

            // Only the first matching mode is set; an unknown type gives the normal interactive
            // run with target placement.
            if (args[_TYPE] == sSilent)
            {
                m_bSilent = true;
            }
            else if (args[_TYPE] == sQuick)
            {
                m_bQuickCalibration = true;
            }
            else if (args[_TYPE] == sStream)
            {
                m_bStream = true;
                myAbort = new DelegateAbort(Abort);
            }
            if (args[_DEVICE_PATH] == sImportImage)
			{
				m_bImportImage = true;
			}

			// A '.' decimal separator makes the numeric arguments parse the same under any user
			// locale; applyBtn_Click writes its results back in this same format.
			System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
			nfi.NumberDecimalSeparator = ".";

			m_strSaveLoc = args[_IMAGE_SAVE_LOCATION];

			m_sDevicePath = args[_DEVICE_PATH];
			m_sName = args[_NAME];

			m_nImageMargins = int.Parse(args[_IMAGE_MARGINS]);
			m_nLMargin = int.Parse(args[_LMARGIN]);
			m_nTMargin = int.Parse(args[_TMARGIN]);
			m_nRMargin = int.Parse(args[_RMARGIN]);
			m_nBMargin = int.Parse(args[_BMARGIN]);

			m_szMedia.Width = float.Parse(args[_MEDIA_WIDTH], nfi);
			m_szMedia.Height = float.Parse(args[_MEDIA_HEIGHT], nfi);

			// Fraction of the media covered by the printable area, which ResizeControls uses to
			// place the overlay in the right pane. Example: media width 14, image margin 1 and
			// zero side margins give a width scale of 1 - 2/14 = 0.857 and an X position of 1/14 =
			// 0.071.
			m_dOverlayWidthScale = 1.0 - (((m_nImageMargins * 2.0) + m_nLMargin + m_nRMargin) / m_szMedia.Width);
			m_dOverlayHeightScale = 1.0 - (((m_nImageMargins * 2.0) + m_nTMargin + m_nBMargin) / m_szMedia.Height);

			m_dOverlayXPosition = (m_nImageMargins + m_nLMargin) / m_szMedia.Width;
			m_dOverlayYPosition = (m_nImageMargins + m_nTMargin) / m_szMedia.Height;

			// The half-line sizes are a fixed fraction of the printable width and height, and
			// GetImagePoints moves the outer targets inward by them. Example: a printable width of
			// 12 gives 0.001992032 * 12 = 0.0239.
			m_fHalfLineWidth = (float)0.001992032;
			m_fHalfLineWidth *= (m_szMedia.Width - (m_nImageMargins * 2.0f) - m_nLMargin - m_nRMargin);
			m_fHalfLineHeight = (float)0.001992032;
			m_fHalfLineHeight *= (m_szMedia.Height - (m_nImageMargins * 2.0f) - m_nTMargin - m_nBMargin);

			// Both fonts are 2 px shorter than a marker box, so 23 px; ResizeControls rebuilds the
			// support font to fit the point-support box.
			m_ftPointNumbers = new Font(DefaultFont.FontFamily, m_rcCornerPoints[0].Height - 2, FontStyle.Bold, GraphicsUnit.Pixel);
			m_ftPointSupportNumbers = new Font(DefaultFont.FontFamily, m_rcCornerPoints[0].Height - 2, FontStyle.Bold, GraphicsUnit.Pixel);
			m_sfText = new StringFormat();
			m_sfText.Alignment = StringAlignment.Center;
			m_sfText.LineAlignment = StringAlignment.Center;

			m_dBrightness = double.Parse(args[_BRIGHTNESS], nfi);
			m_dContrast = double.Parse(args[_CONTRAST], nfi);
			m_dSaturation = double.Parse(args[_SATURATION], nfi);
			m_dSharpness = double.Parse(args[_SHARPNESS], nfi);
			m_dFocus = double.Parse(args[_FOCUS], nfi);
			// bool.Parse accepts only the words true or false, in any case, and throws on any
			// other text.
			m_bAutoFocus = bool.Parse(args[_AUTO_FOCUS]);

			m_nCameraWidth = int.Parse(args[_CAMERA_WIDTH], nfi);
			m_nCameraHeight = int.Parse(args[_CAMERA_HEIGHT], nfi);

			// A fix-file value of 1 makes TakePhoto read its frame from the named file, and only
			// then is the file-name argument read.
			m_nFixFile = int.Parse(args[_FILECLEANUP]);
			if (m_nFixFile == 1)
			{
				m_FixFileName = args[_FILECLEANUP_NAME];
			}

			// The timer delays shape detection until 600 ms after the last arrow-key nudge;
			// ArrowSupport_PreviewKeyDown restarts it and OnNudgeRedraw stops it.
			m_timeNudgeRedraw = new System.Windows.Forms.Timer();
			m_timeNudgeRedraw.Tick += new EventHandler(OnNudgeRedraw);
			m_timeNudgeRedraw.Interval = 600;

			bool bFoundDevice = false;
			m_capDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

			// An empty device path, or an imported image, selects the first video input device. A path
			// that matches no device aborts the run with an error return, and the form is not shown.
			if(m_sDevicePath.Length == 0 || m_bImportImage)
            {
				m_nCurrentDeviceIndex = 0;
				bFoundDevice = true;
			}
			else
            {
				int cnt = 0;
				foreach (DsDevice device in m_capDevices)
				{
					if (device.DevicePath == m_sDevicePath)
					{
						m_nCurrentDeviceIndex = cnt;
						bFoundDevice = true;
						break;
					}
					cnt++;
				}
			}
			
			if (!bFoundDevice)
			{
				m_bAbort = true;
				m_sReturnValue = String.Format("ERROR {0}",LocalizationManager.Instance.LocalizeString("(*v*)Camera not found"));
				return;
			}

			// A null image after this call means the camera or the import gave no frame, and the
			// run ends with an error before any UI is built.
			TakePhoto(m_bSilent);
			if (m_image == null)
			{
				m_sReturnValue = string.Format("ERROR {0}", LocalizationManager.Instance.LocalizeString("(*v*)Camera Initialization Failed"));
				m_bAbort = true;
				return;
			}
			
			// Media-unit target positions for the default level are computed now; the combo
			// selection further down recomputes them for the saved level.
			GetImagePoints();

			// Controls exist only from here on, and uiGroup.Height is used by every pane layout
			// and coordinate conversion that follows.
			InitializeComponent();

			if(m_bImportImage)
			{
				videoBtn.Hide();
			}

			nClientWidth = int.Parse(args[_CLIENT_WIDTH]);
			nClientHeight = int.Parse(args[_CLIENT_HEIGHT]);
			// The window position arrives as 'x,y' with '.' decimals and is truncated to whole
			// pixels; it is applied only when exactly two values are present.
			coordinates = args[_WINDOW_POS].Split(',').Select(s => (int)Convert.ToDouble(s, nfi)).ToArray();

			// A stored client size restores the earlier window geometry; a zero width or height
			// opens the window maximized instead.
			if (nClientWidth != 0 && nClientHeight != 0)
			{
				this.SetClientSizeCore(nClientWidth, nClientHeight);
				this.StartPosition = FormStartPosition.Manual;
				if (coordinates.Length == 2) this.Location = new Point(coordinates[0], coordinates[1]);
			}
			else
			{
				this.WindowState = FormWindowState.Maximized;
			}

			// The overlay image and input handlers are set up only for interactive runs, because
			// silent mode never draws or takes input.
			if (!m_bSilent)
			{
				if (!System.IO.File.Exists(args[_OVERLAY_IMAGE]))
				{
					m_sReturnValue = string.Format("ERROR {0} {1}", LocalizationManager.Instance.LocalizeString("(*v*)Calibration image not found at"), args[_OVERLAY_IMAGE]);
					m_bAbort = true;
					return;
				}


				// This color matrix zeroes every RGB input term and its translation row adds 1 to
				// red, so each drawn pixel becomes pure red at 30% of its own alpha; pixels that
				// the accuracy masks made transparent stay invisible.
				m_ImageAttributes = new System.Drawing.Imaging.ImageAttributes();
				System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix(new float[][] {
				new float[] { 0, 0, 0, 0, 0 },
				new float[] { 0, 0, 0, 0, 0 },
				new float[] { 0, 0, 0, 0, 0 },
				new float[] { 0, 0, 0, 0.30F, 0 },
				new float[] { 1, 0, 0, 0, 1}});
				m_ImageAttributes.SetColorMatrix(cm, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

				m_fullImgOverlay = Image.FromFile(args[_OVERLAY_IMAGE]);
				if (m_fullImgOverlay == null)
				{
					m_sReturnValue = string.Format("ERROR {0} {1}", LocalizationManager.Instance.LocalizeString("(*v*)Calibration image not found at"), args[_OVERLAY_IMAGE]);
					m_bAbort = true;
					return;
				}

				TranslateUI();
				InitializeEventHandlers();
			}

			// Combo entries are labeled from 1, while SelectedIndex (0-2) is the accuracy level
			// itself.
			for (int i = 0; i < m_nMaxAccuracyLevel; i++)
			{
				accuracyCombo.Items.Add(string.Format("{0}: {1}", LocalizationManager.Instance.LocalizeString("(*v*)Accuracy Level"), i + 1));
			}

			m_nAccuracyLevel = int.Parse(args[_ACCURACY_LEVEL]);
			// Setting SelectedIndex raises accuracyCombo_SelectedIndexChanged, which calls
			// ChangeAccuracyLevel to set the point count, the media points and the masked overlay;
			// bSuppressRedraw stops that handler from running detection and repainting before the
			// saved points are loaded.
			this.bSuppressRedraw = true;
			accuracyCombo.SelectedIndex = m_nAccuracyLevel;
			this.bSuppressRedraw = false;

			// Saved positions are loaded in three passes: the four anchors, the fine-tune offsets,
			// and the numbered targets, which also set how many targets count as placed.
			LoadPoints(args[_CORNER_POINTS], false, false);
			LoadPoints(args[_CALIBRATION_OFFSETS], true, false);
			LoadPoints(args[_CAMERA_CALIBRATION_POINTS], false, true);

			ResetCalibrationPoints();

			// translate 30 pixel to the right for display
			for (int i = 0; i < m_rcCornerPoints.Length; i++)
			{
				// Each label sits 30 px to the right of its marker and is 35 px wide, the layout
				// that ResizeControls and mouse dragging keep.
				m_rcText[i] = m_rcCornerPoints[i];
				m_rcText[i].Offset(30, 0);
				m_rcText[i].Width = 35;
			}

			// m_rcOriginalRect is the base for m_dScaleWidth and m_dScaleHeight in ResizeControls,
			// whose ratio between the new and previous scale moves the markers.
			m_rcOriginalRect = m_rcImage;

			// Two back buffers: g2 takes the camera image and markers at unzoomed screen
			// positions, and g composes the zoomed view of g2, the right pane and the buttons
			// before rendering to the form.
			myContext = new BufferedGraphicsContext();
			g = myContext.Allocate(CreateGraphics(), m_rcImage);

			// create the second graphic buffer
			myContext2 = new BufferedGraphicsContext();
			g2 = myContext2.Allocate(CreateGraphics(), m_rcImage);

			// Builds the first rectified image from the loaded targets; ResizeControls and
			// SavePhoto run detection again later.
			PreformShapeDetection();

			ResizeRedraw = true;

			// Initialize calibration if not silent startup
			ResizeControls();
			// Silent runs write the rectified PNG and report plain APPLY with no point data.
			if (m_bSilent)
			{
				SavePhoto();
				m_sReturnValue = "APPLY";
				return;
			}
			else
			{
				if(!m_bQuickCalibration)
                {
					StartCalibration();
				}
			}			
		}

		/// <summary>
		/// Parses one comma-separated field with '.' decimals. Offsets fill m_ptCalibrationOffsets
		/// pair by pair as floats, while anchors and targets are truncated to whole pixels. Values
		/// must come in x,y pairs: an odd count, more pairs than there are slots, or fewer than
		/// eight anchor values throws an index exception.
		/// </summary>
		public void LoadPoints(string strLoadPoints, bool bCalibration, bool bCameraPoints)
		{
			System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
			nfi.NumberDecimalSeparator = ".";

			if (bCalibration)
			{
				float[] loadCalibration = strLoadPoints.Split(',').Select(s => Convert.ToSingle(s, nfi)).ToArray();

				for (int i = 0; i < loadCalibration.Length; i += 2)
				{
					m_ptCalibrationOffsets[i / 2] = new PointF(loadCalibration[i], loadCalibration[i + 1]);
				}
			}
			else
			{
				if (bCameraPoints)
				{
					int[] loadExtendedPoints = strLoadPoints.Split(',').Select(s => (int)Convert.ToDouble(s, nfi)).ToArray();

					for (int i = 0; i < loadExtendedPoints.Length; i += 2)
					{
						// Targets fill the boxes from index 4 on. m_nCurrentPlacementPoint becomes
						// one past the last non-zero pair, so a zero pair before it still counts
						// as placed; for example '5,6,0,0,7,8' gives a count of 3.
						m_rcCornerPoints[4 + i / 2].Location = new Point(loadExtendedPoints[i], loadExtendedPoints[i + 1]);
						if (m_rcCornerPoints[4 + i / 2].Location != Point.Empty)
						{
							m_nCurrentPlacementPoint = i / 2 + 1;
						}
					}
				}
				else
				{
					int[] loadPoints = strLoadPoints.Split(',').Select(s => (int)Convert.ToDouble(s, nfi)).ToArray();

					m_rcCornerPoints[0].Location = new Point(loadPoints[0], loadPoints[1]);
					m_rcCornerPoints[1].Location = new Point(loadPoints[2], loadPoints[3]);
					m_rcCornerPoints[2].Location = new Point(loadPoints[4], loadPoints[5]);
					m_rcCornerPoints[3].Location = new Point(loadPoints[6], loadPoints[7]);
				}
			}
		}
		/// <summary>
		/// Subscribes the handler on every control and, recursively, on every nested one, so arrow
		/// keys reach ArrowSupport_PreviewKeyDown whichever button or combo box has focus.
		/// </summary>
		public void ArrowSupport(Control.ControlCollection cControls, PreviewKeyDownEventHandler pkdehArrowSupport)
		{
			foreach (Control cControl in cControls)
			{
				cControl.PreviewKeyDown += new PreviewKeyDownEventHandler(pkdehArrowSupport);

				Control.ControlCollection cNestedControls = cControl.Controls;

				if (cNestedControls.Count != 0)
					ArrowSupport(cNestedControls, pkdehArrowSupport);
			}
		}

		/// <summary>
		/// The mouse handlers go on the form itself, because both panes are painted directly onto
		/// the form rather than hosted in controls.
		/// </summary>
		public void InitializeEventHandlers()
		{
			PreviewKeyDownEventHandler pkdehArrowSupport = new PreviewKeyDownEventHandler(ArrowSupport_PreviewKeyDown);
			this.ArrowSupport(this.Controls, pkdehArrowSupport);
			this.KeyPreview = true;

			this.MouseDown += new MouseEventHandler(CornerControl_MouseDown);
			this.MouseMove += new MouseEventHandler(CornerControl_MouseMove);
			this.MouseUp += new MouseEventHandler(CornerControl_MouseUp);
			this.MouseWheel += new MouseEventHandler(CornerControl_MouseWheel);
		}

		/// <summary>
		/// m_sPlacePoints is the text shown in the black right pane until all targets are placed.
		/// </summary>
		public void TranslateUI()
		{
			this.Text = LocalizationManager.Instance.LocalizeString("(*v*)Camera Calibration");
			this.photoBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Update Picture");
			this.resetBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Reset");
			this.videoBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Camera Position");
			this.applyBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Apply");
			this.cancelBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Cancel");
			this.guideLabel.Text = LocalizationManager.Instance.LocalizeString("(*v*)Drag the four black anchor points to the four corners of the platten.");
			m_sPlacePoints = LocalizationManager.Instance.LocalizeString("(*v*)Drag all numbered targets to the corresponding intersections.");
		}

		/// <summary>
		/// Fills m_image and its BGR, HSV and two bitmap copies from a single frame. In import mode
		/// the frame comes from a chosen file, and a canceled dialog leaves the previous image as
		/// it was. Otherwise the camera is opened fresh, configured, read once and released again,
		/// so no device stays open between photos.
		/// </summary>
		public void TakePhoto(bool bFinalPhoto = false)
		{
			if (m_bImportImage)
			{
				OpenFileDialog ofdImport = new OpenFileDialog();

				if (ofdImport.ShowDialog() == DialogResult.OK)
				{
					m_image = new Mat(ofdImport.FileName, ImreadModes.Color);
					m_bgrImg = m_image.ToImage<Bgr, Byte>();
					m_img = m_image.ToImage<Hsv, Byte>();
					m_bmpImage = m_bgrImg.ToBitmap();
					m_bmpAreaImage = m_bgrImg.ToBitmap();
				}

				return;
			}

            // Adding DSHOW to the device index asks OpenCV for its DirectShow backend, matching
            // the DirectShow device list that produced the index.
            m_capture = new VideoCapture(m_nCurrentDeviceIndex + DSHOW );
			if (m_capture == null)
			{
				m_bAbort = true;
				return;
			}

			bool noErrors = true;
			noErrors &= m_capture.SetCaptureProperty(CapProp.FrameWidth, m_nCameraWidth);
			noErrors &= m_capture.SetCaptureProperty(CapProp.FrameHeight, m_nCameraHeight);

			// A setting of -1 leaves the camera's own value unchanged. Manual focus is used only
			// with autofocus off, and autofocus is turned off before the focus value is written.
			if (m_dBrightness != -1)
				noErrors &= m_capture.SetCaptureProperty(CapProp.Brightness, m_dBrightness);
			if (m_dContrast != -1)
				noErrors &= m_capture.SetCaptureProperty(CapProp.Contrast, m_dContrast);
			if (m_dSaturation != -1)
				noErrors &= m_capture.SetCaptureProperty(CapProp.Saturation, m_dSaturation);
			if (m_dSharpness != -1)
				noErrors &= m_capture.SetCaptureProperty(CapProp.Sharpness, m_dSharpness);
			if (m_bAutoFocus)
				noErrors &= m_capture.SetCaptureProperty(CapProp.Autofocus, 1);
			if (m_dFocus != -1 && !m_bAutoFocus)
			{
				noErrors &= m_capture.SetCaptureProperty(CapProp.Autofocus, 0);
				noErrors &= m_capture.SetCaptureProperty(CapProp.Focus, m_dFocus);
			}

			// Waits two seconds between configuring the device and grabbing the frame.
			Thread.Sleep(2000);

			// With the fix-file option the frame comes from m_FixFileName through a second
			// capture; the camera opened above is still released afterwards.
			if (m_nFixFile == 1)
			{
				VideoCapture capture2 = new VideoCapture(m_FixFileName);
				m_image = capture2.QueryFrame();
				capture2.Dispose();
				capture2 = null;
			}
			else
			{
				m_image = m_capture.QueryFrame();
			}
			
			m_capture.Dispose();
			m_capture = null;

			if (m_image == null)
				return;

			// m_bmpImage feeds the left pane, and m_bmpAreaImage holds the same unrectified frame
			// until PreformShapeDetection replaces it.
			m_bgrImg = m_image.ToImage<Bgr, Byte>();
			m_img = m_image.ToImage<Hsv, Byte>();
			m_bmpImage = m_bgrImg.ToBitmap();
			m_bmpAreaImage = m_bgrImg.ToBitmap();
		}

		/// <summary>
		/// Rectifies the current photo again and writes it as a PNG to the save-location argument;
		/// nothing is written when no rectified bitmap exists.
		/// </summary>
		public void SavePhoto()
		{
			PreformShapeDetection();

			if (m_bmpAreaImage != null)
			{
				m_bmpAreaImage.Save(m_strSaveLoc, System.Drawing.Imaging.ImageFormat.Png);
			}
		}
		/// <summary>
		/// Applies the OpenCV pinhole distortion model forward to pixel points. Each point is
		/// normalized with fx, fy, cx and cy from the row-major 3x3 matrix, scaled by the radial
		/// k1, k2 and k3 terms, shifted by the tangential p1 and p2 terms and mapped back to
		/// pixels; distCoeffs needs at least five rows. Example: fx = fy = 1000, cx = 640, cy =
		/// 360, k1 = 0.1 and other terms 0 take (1140, 360) to x = 0.5, r2 = 0.25 and factor 1.025,
		/// giving (1152.5, 360).
		/// </summary>
		public PointF[] Distort(PointF[] points, Mat cameraMatrix, Mat distCoeffs)
		{
			PointF[] pointsDistorted = new PointF[points.Length];

			double[] matrixData = new double[9];
			cameraMatrix.CopyTo(matrixData);

			double[] distCoeffsData = new double[distCoeffs.Height];
			distCoeffs.CopyTo(distCoeffsData);

			double cx = matrixData[2];
			double cy = matrixData[5];
			double fx = matrixData[0];
			double fy = matrixData[4];
			double k1 = distCoeffsData[0];
			double k2 = distCoeffsData[1];
			double p1 = distCoeffsData[2];
			double p2 = distCoeffsData[3];
			double k3 = distCoeffsData[4];

			for (int i = 0; i < points.Length; i++)
			{
				double x = (points[i].X - cx) / fx;
				double y = (points[i].Y - cy) / fy;
				double r2 = x * x + y * y;
				double xout = x * (1 + k1 * r2 + k2 * r2 * r2 + k3 * r2 * r2 * r2);
				double yout = y * (1 + k1 * r2 + k2 * r2 * r2 + k3 * r2 * r2 * r2);

				//Tangential distortion
				xout = xout + (2 * p1 * x * y + p2 * (r2 + 2 * x * x));
				yout = yout + (p1 * (r2 + 2 * y * y) + 2 * p2 * x * y);

				xout = xout * fx + cx;
				yout = yout * fy + cy;

				pointsDistorted[i] = new PointF((float)xout, (float)yout);
			}

			return (pointsDistorted);
		}

		/// <summary>
		/// Fits a single-view camera model to the placed targets, then warps the photo onto the
		/// media plane. Object points are m_ptDst in media units at z = 0, and image points are the
		/// target centers in camera pixels from FindCorners. Both lists need m_nNumberOfPoints
		/// entries, which ChangeAccuracyLevel keeps in step. The frame and the four corner targets
		/// are undistorted alike, and their homography to the four media corners gives the
		/// right-pane image; nothing happens without a photo.
		/// </summary>
		public void PreformShapeDetection()
		{
			if(m_image == null)
            {
				return;
            }

            float nWidth = m_szMedia.Width;
            float nHeight = m_szMedia.Height;
            UMat uimageOutput = new UMat();
            UMat uimageInput = new UMat();

            // Camera-pixel centers of every target for the current level; targets not yet placed
            // still sit at their default or loaded box position.
            PointF[] ptDst = FindCorners(true, true, true);

            MCvPoint3D32f[][] objectPoints = new MCvPoint3D32f[1][];
            objectPoints[0] = new MCvPoint3D32f[this.m_ptDst.Length];
            for (int i = 0; i < this.m_ptDst.Length; i++)
            {
                objectPoints[0][i] = new MCvPoint3D32f(this.m_ptDst[i].X, this.m_ptDst[i].Y, 0);
            }


            // Start values are an identity camera matrix and eight zero distortion terms, which
            // CalibrateCamera replaces with the fitted model.
            Mat cameraMatrix = Mat.Eye(3, 3, DepthType.Cv64F, 1);
            Mat distCoeffs = Mat.Zeros(8, 1, DepthType.Cv64F, 1);
            PointF[][] imagePoints = new PointF[1][] { ptDst };


            // UndistortPoints takes a 1xN two-channel float Mat. The array is pinned only while a
            // Mat wraps its memory, and CopyTo gives mat_src44Corners its own data before the
            // handle is freed in finally.
            Mat mat_src44Corners = new Mat();
            GCHandle handle_src44Corners = default;
            try
            {
                handle_src44Corners = GCHandle.Alloc(ptDst, GCHandleType.Pinned);
                IntPtr pointer_src44Corners = handle_src44Corners.AddrOfPinnedObject();
                new Mat(1, ptDst.Length, DepthType.Cv32F, 2, pointer_src44Corners, 0).CopyTo(mat_src44Corners);
            }
            finally
            {
                if (handle_src44Corners.IsAllocated)
                    handle_src44Corners.Free();
            }

            CvInvoke.CalibrateCamera(objectPoints, imagePoints, m_bgrImg.Size, cameraMatrix, distCoeffs, CalibType.Default, new MCvTermCriteria(), out Mat[] rvecs, out Mat[] tvecs);

            // The whole frame is corrected with the fitted model into uimageOutput at the camera's
            // pixel size.
            CvInvoke.Undistort(m_bgrImg, uimageOutput, cameraMatrix, distCoeffs);

            Mat dstkp = new Mat();

            PointF[] undistortedPoints = new PointF[ptDst.Length];

            // Passing cameraMatrix as the new projection returns the undistorted points in pixel
            // coordinates of the undistorted frame rather than normalized ones, so they line up
            // with uimageOutput.
            CvInvoke.UndistortPoints(mat_src44Corners, dstkp, cameraMatrix, distCoeffs, null, cameraMatrix);
            dstkp.CopyTo(undistortedPoints);

            // Only targets 1-4, which GetImagePoints puts at the printable corners, define the
            // perspective transform; the other targets only shape the distortion fit.
            PointF[] src44Corners = new PointF[] {
            undistortedPoints[0],
            undistortedPoints[1],
            undistortedPoints[2],
            undistortedPoints[3]
            };
            PointF[] dst44Corners = new PointF[]
            {
            m_ptDst[0],//first
            m_ptDst[1],//second
            m_ptDst[2],
            m_ptDst[3]
            };
            // A NaN first point means undistortion gave no usable corner, and then the undistorted
            // frame is shown without the warp.
            if (!float.IsNaN(src44Corners[0].X))
            {
                Mat M = CvInvoke.GetPerspectiveTransform(src44Corners, dst44Corners);

                // The warp output size is the media width and height truncated to integers, so
                // media units become output pixels one for one; media 14 x 16 gives a 14 x 16
                // pixel image.
                Size s = new System.Drawing.Size((int)nWidth, (int)nHeight);
                if (uimageInput != null && M != null)
                {
                    CvInvoke.WarpPerspective(uimageOutput, uimageInput, M, s);
                }



            }
            else
            {
                uimageOutput.CopyTo(uimageInput);
            }
            m_bmpAreaImage = uimageInput.ToImage<Bgr, Byte>().ToBitmap();


            // m_bAlignmentChange tells OnPaint to redraw the right pane, and clearing
            // m_bStreamWait lets ProcessFrame take the next camera frame.
            m_bAlignmentChange = true;
            m_bStreamWait = false;
        }


		/// <summary>
		/// Computes target positions on the media, in media units, inside the printable area.
		/// Targets 1-4 are its corners and 5 its center; level 1 adds the top, right, bottom and
		/// left edge midpoints as 6-9, and level 2 adds the quarter points as 10-13. Outer points
		/// move inward by the half-line size and quarter points by half of it. Example: media 14 x
		/// 16 with image margin 1 gives a printable 12 x 14, center (7, 8) and target 1 at about
		/// (1.024, 1.028).
		/// </summary>
		public void GetImagePoints()
		{
			float nCenterX = m_nImageMargins + m_nLMargin + ((m_szMedia.Width - (m_nImageMargins * 2) - m_nLMargin - m_nRMargin) / 2);
			float nCenterY = m_nImageMargins + m_nTMargin + ((m_szMedia.Height - (m_nImageMargins * 2) - m_nTMargin - m_nBMargin) / 2);
			float nWidth = m_szMedia.Width - (m_nImageMargins * 2) - m_nLMargin - m_nRMargin;
			float nHeight = m_szMedia.Height - (m_nImageMargins * 2) - m_nTMargin - m_nBMargin;

			// The array is sized by m_nNumberOfPoints, so ChangeAccuracyLevel sets the count
			// before calling here.
			m_ptDst = new PointF[m_nNumberOfPoints];

			if (m_nAccuracyLevel >= 0)
			{
				m_ptDst[0] = new PointF(m_nImageMargins + m_nLMargin + m_fHalfLineWidth, m_nImageMargins + m_nTMargin + m_fHalfLineHeight);
				m_ptDst[1] = new PointF(m_szMedia.Width - m_nRMargin - m_nImageMargins - m_fHalfLineWidth, m_nImageMargins + m_nTMargin + m_fHalfLineHeight);
				m_ptDst[2] = new PointF(m_nImageMargins + m_nLMargin + m_fHalfLineWidth, m_szMedia.Height - m_nBMargin - m_nImageMargins - m_fHalfLineHeight);
				m_ptDst[3] = new PointF(m_szMedia.Width - m_nRMargin - m_nImageMargins - m_fHalfLineWidth, m_szMedia.Height - m_nBMargin - m_nImageMargins - m_fHalfLineHeight);
				m_ptDst[4] = new PointF(nCenterX, nCenterY);
            }
			if (m_nAccuracyLevel >= 1)
			{
				m_ptDst[5] = new PointF(nCenterX, m_nImageMargins + m_nTMargin + m_fHalfLineHeight);
				m_ptDst[6] = new PointF(m_szMedia.Width - m_nImageMargins - m_nRMargin - m_fHalfLineWidth, nCenterY);
				m_ptDst[7] = new PointF(nCenterX, m_szMedia.Height - m_nImageMargins - m_nBMargin - m_fHalfLineHeight);
				m_ptDst[8] = new PointF(m_nImageMargins + m_nLMargin + m_fHalfLineWidth, nCenterY);
			}
			if (m_nAccuracyLevel >= 2)
			{
				m_ptDst[9] = new PointF((nWidth * 0.25f) + m_nImageMargins + m_nLMargin + (m_fHalfLineWidth / 2), (nHeight * 0.25f) + m_nImageMargins + m_nTMargin + (m_fHalfLineHeight / 2));
				m_ptDst[10] = new PointF((nWidth * 0.75f) + m_nImageMargins + m_nLMargin - (m_fHalfLineWidth / 2), (nHeight * 0.25f) + m_nImageMargins + m_nTMargin + (m_fHalfLineHeight / 2));
				m_ptDst[11] = new PointF((nWidth * 0.25f) + m_nImageMargins + m_nLMargin + (m_fHalfLineWidth / 2), (nHeight * 0.75f) + m_nImageMargins + m_nTMargin - (m_fHalfLineHeight / 2));
				m_ptDst[12] = new PointF((nWidth * 0.75f) + m_nImageMargins + m_nLMargin - (m_fHalfLineWidth / 2), (nHeight * 0.75f) + m_nImageMargins + m_nTMargin - (m_fHalfLineHeight / 2));
			}
		}

		private delegate PointF LoadPoint(PointF pbAnchor);
		private delegate PointF corner(Rectangle pbAnchor);
		/// <summary>
		/// Returns either the four anchors or the m_nNumberOfPoints targets from box 4 onward. With
		/// bReferencePosition, each box's top-left becomes its center in camera pixels: subtract
		/// the pane origin, add the half size, then scale by bitmap size over pane size. Example:
		/// origin X 10, box X 207, half width 13, bitmap 1280 and pane 914 give (207 - 10 + 13) *
		/// 1.4004 = 294.1. Without it the raw screen top-left comes back, the form applyBtn_Click
		/// saves and LoadPoints reads.
		/// </summary>
		private PointF[] FindCorners(bool bCalibrationCorners = false, bool bReorder = true, bool bReferencePosition = true)
		{
			corner cPosition;
			cPosition = delegate (Rectangle PbAnchor)
		    {
				if (bReferencePosition)
				{
					PointF pbAdjusted = PbAnchor.Location;
					pbAdjusted.X -= m_nXPadding;
					pbAdjusted.Y -= (m_nXPadding * 2) + uiGroup.Height;
					pbAdjusted.X += m_nCornerHalfWidth;
					pbAdjusted.Y += m_nCornerHalfHeight;
					pbAdjusted.X *= (float)((m_bmpImage.Width) / (double)m_rcImage.Width);
					pbAdjusted.Y *= (float)((m_bmpImage.Height) / (double)m_rcImage.Height);
					return (pbAdjusted);
				}
				return PbAnchor.Location;
			};

			PointF[] p = new PointF[bCalibrationCorners ? m_nNumberOfPoints : 4];

			if (!bCalibrationCorners)
			{
				for (int i = 0; i < 4; i++)
				{
					p[i] = cPosition(m_rcCornerPoints[i]);
				}
			}
			else
			{
				for (int i = 0; i < m_nNumberOfPoints; i++)
				{
					p[i] = cPosition(m_rcCornerPoints[i + 4]);
				}
			}

            return p;
		}
        #endregion

        #region Resize/Redraw
        /// <summary>
        /// Places the two panes side by side under uiGroup, with m_nXPadding around them. The
        /// camera pane keeps the photo's aspect ratio and the right pane the media's, at one shared
        /// height. viewRatio is their combined width per unit height; a form wider than that is
        /// height-limited, otherwise width-limited. Example: photo 1280x720 (1.778), media 14x16
        /// (0.875) and free area 1364 x 600 give 2.273 &lt; 2.653, so the camera pane is 914 x 514
        /// and the right pane 450 wide.
        /// </summary>
        public void ResizeControls()
		{
			int nHeight = this.ClientSize.Height - (m_nXPadding * 3) - uiGroup.Height;
			int nWidth = this.ClientSize.Width - (m_nXPadding * 3);

			if (m_image != null)
			{
				double imageRatio = ((double)m_image.Width / (double)m_image.Height);
				double mediaRatio = ((m_szMedia.Width) / (double)m_szMedia.Height);
				double viewRatio = imageRatio + mediaRatio;
				double formRatio = (double)(nWidth) / nHeight;

				if (viewRatio < formRatio)
				{
					m_rcImage = new Rectangle(m_nXPadding, m_nXPadding * 2 + uiGroup.Height, (int)(nHeight * imageRatio + 0.5), nHeight);
					m_rcAreaImage = new Rectangle(m_rcImage.Right + m_nXPadding, m_nXPadding * 2 + uiGroup.Height, (int)(nHeight * mediaRatio + 0.5), nHeight);
				}
				else
				{
					m_rcImage = new Rectangle(m_nXPadding, m_nXPadding * 2 + uiGroup.Height, (int)(nWidth * (imageRatio / viewRatio) + 0.5), (int)(nWidth / viewRatio + 0.5));
					m_rcAreaImage = new Rectangle(m_rcImage.Right + m_nXPadding, m_nXPadding * 2 + uiGroup.Height, (int)(nWidth * (mediaRatio / viewRatio) + 0.5), (int)(nWidth / viewRatio + 0.5));
				}

				// The overlay rectangle is the printable part of the right pane, from the
				// fractions computed in Initialize.
				m_rcOverlayImage = new Rectangle((int)(m_rcAreaImage.Left + (m_rcAreaImage.Width * m_dOverlayXPosition) + 0.5), (int)(m_rcAreaImage.Top + (m_rcAreaImage.Height * m_dOverlayYPosition) + 0.5), (int)((m_rcAreaImage.Width * m_dOverlayWidthScale) + 0.5), (int)((m_rcAreaImage.Height * m_dOverlayHeightScale) + 0.5));

				// create zoom button
				int nZoomButtonSize = m_rcImage.Width / 30;

				if (nZoomButtonSize > 48)
					nZoomButtonSize = 48;
				else if (nZoomButtonSize < 16)
					nZoomButtonSize = 16;

				int nZoomButtonOffset = nZoomButtonSize / 2;

				m_nZoomBtnSize = nZoomButtonSize;
				m_rcZoomIn = new Rectangle(m_rcImage.Right - nZoomButtonSize - nZoomButtonOffset, m_rcImage.Top + nZoomButtonOffset, nZoomButtonSize, nZoomButtonSize);
				m_rcZoomOut = new Rectangle(m_rcImage.Right - nZoomButtonSize - nZoomButtonOffset, m_rcImage.Top + nZoomButtonSize + nZoomButtonOffset, nZoomButtonSize, nZoomButtonSize);
				m_rcAreaZoomIn = new Rectangle(m_rcAreaImage.Right - nZoomButtonSize - nZoomButtonOffset, m_rcAreaImage.Top + nZoomButtonOffset, nZoomButtonSize, nZoomButtonSize);
				m_rcAreaZoomOut = new Rectangle(m_rcAreaImage.Right - nZoomButtonSize - nZoomButtonOffset, m_rcAreaImage.Top + nZoomButtonSize + nZoomButtonOffset, nZoomButtonSize, nZoomButtonSize);
				m_rcPointSupport = new Rectangle(m_rcImage.Left + nZoomButtonOffset, m_rcImage.Top + nZoomButtonOffset, nZoomButtonSize * 3, nZoomButtonSize);

				m_ftPointSupportNumbers.Dispose();
				m_ftPointSupportNumbers = new Font(DefaultFont.FontFamily, m_rcPointSupport.Height - m_nZoomIconPadding * 2, FontStyle.Bold, GraphicsUnit.Pixel);

				m_nZoomIconWidth = nZoomButtonSize / 10;
				if (m_nZoomIconWidth < 1)
					m_nZoomIconWidth = 1;

				m_nZoomIconPadding = nZoomButtonSize / 5;

				// Markers are stored in screen coordinates, so on a resize each box center is
				// scaled about the pane origin by the ratio of new to previous pane size. Example:
				// a pane going from 800 to 1200 wide gives 1.5, and a box at local X 187 (center
				// 200) moves to center 300, local X 287. This is skipped before the buffers exist.
				if (g != null)
				{
					// Update corner point sizes

					double oldWidthScale = m_dScaleWidth;
					double oldHeightScale = m_dScaleHeight;

					m_dScaleWidth = (double)m_rcImage.Width / (double)m_rcOriginalRect.Width;
					m_dScaleHeight = (double)m_rcImage.Height / (double)m_rcOriginalRect.Height;

					oldWidthScale = m_dScaleWidth / oldWidthScale;
					oldHeightScale = m_dScaleHeight / oldHeightScale;


					for (int i = 0; i < m_rcCornerPoints.Length; i++)
					{
						m_rcCornerPoints[i].Offset(-m_nXPadding, -(m_nXPadding * 2) - uiGroup.Height);

						m_rcCornerPoints[i].X = (int)(((m_rcCornerPoints[i].X + m_nCornerHalfWidth) * oldWidthScale) + 0.5) - m_nCornerHalfWidth;
						m_rcCornerPoints[i].Y = (int)(((m_rcCornerPoints[i].Y + m_nCornerHalfHeight) * oldHeightScale) + 0.5) - m_nCornerHalfHeight;

						m_rcCornerPoints[i].Offset(m_nXPadding, m_nXPadding * 2 + uiGroup.Height);

						// translate 30 pixel to the right for display
						m_rcText[i] = m_rcCornerPoints[i];
						m_rcText[i].Offset(30, 0);
						m_rcText[i].Width = 35;
					}
					// Both back buffers are rebuilt for the new size: g covers the whole client
					// area, and g2 covers the camera pane plus a 10 px border.
					g.Dispose();
					g = myContext.Allocate(this.CreateGraphics(), new Rectangle(Point.Empty, ClientSize));

					Rectangle rcDifference = m_rcImage;
					rcDifference.Inflate(10, 10);

					g2.Dispose();
					g2 = myContext2.Allocate(this.CreateGraphics(), rcDifference);
				}
			}

			int nControlY = m_nXPadding;
			int nControlX = m_nXPadding;
			uiGroup.Width = ClientSize.Width - m_nXPadding * 2;
			uiGroup.Location = new Point(nControlX, nControlY);

			// Detection runs again so the rectified image matches the rescaled marker positions.
			PreformShapeDetection();

			m_bEraseBackground = true;
			this.Invalidate();
		}

		/// <summary>
		/// Minimized windows are skipped, since their zero client size would give negative pane
		/// sizes.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			if (this.WindowState != FormWindowState.Minimized)
			{
				// m_bSuppressResize skips exactly one resize and is then cleared.
				if (!m_bSuppressResize)
				{
					ResizeControls();
					return;
				}

				m_bSuppressResize = false;
			}
		}
		/// <summary>
		/// Draws in two stages. The unzoomed camera image and markers go into g2. g2 is then copied
		/// to a bitmap, and its visible window (pane size divided by zoom, starting at the pan
		/// offset) is scaled into the camera pane on g. The right pane, when flagged, is drawn on g
		/// and zoomed the same way from g's own content. Buttons and the point-support box go on g,
		/// which is rendered to the screen before the clips are reset.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			Pen penBlack = new Pen(Color.Black, 3);
			Pen penRed = new Pen(Color.FromArgb(255, 255, 0, 0), 2);
			Pen penGreen = new Pen(Color.FromArgb(255, 0, 128, 0), 2);
			Pen penBlue = new Pen(Color.FromArgb(255, 0, 0, 255), 2);
			Pen penSupportLine = new Pen(Color.FromArgb(120, 0, 255, 0), 2);
			Pen penSupportBox = new Pen(Color.FromArgb(80, 0, 255, 0), 2);
			Pen penZoom = new Pen(Color.FromArgb(255, 0, 0, 0), m_nZoomIconWidth);
			Brush brushSupportBlocks = new SolidBrush(Color.FromArgb(120, 255, 255, 255));
			Brush brushNumbersRed = new SolidBrush(Color.FromArgb(255, 255, 0, 0));
			Brush brushNumbersGreen = new SolidBrush(Color.FromArgb(255, 0, 128, 0));
			Brush brushNumbersBlue = new SolidBrush(Color.FromArgb(255, 0, 0, 255));
			Brush brushSupportNumbers = new SolidBrush(Color.FromArgb(255, 255, 255, 255));
			Brush brushBlackFrame = new SolidBrush(Color.FromArgb(255, 0, 0, 0));

			// During a drag only the invalidated area is redrawn: the clip rectangle is moved to
			// unzoomed buffer coordinates through PointZoomAdjust, its size is divided by the
			// zoom, and 3 px are added around it.
			if (m_bPointMoveRedraw)
			{
				Rectangle rc = new Rectangle(Point.Empty, pe.ClipRectangle.Size);
				rc.Width /= m_nCurrentZoom;
				rc.Height /= m_nCurrentZoom;
				rc.Location = PointZoomAdjust(pe.ClipRectangle.Location);
				rc.Inflate(3, 3);

				g.Graphics.Clip = new Region(rc);
				g2.Graphics.Clip = new Region(rc);
				m_bPointMoveRedraw = false;
			}
			else if (m_nCurrentZoom != 1 && !m_bAlignmentChange)
			{
				// When zoomed, drawing is limited to the part of the camera pane that is visible;
				// this is skipped on alignment changes, since the same clip on g would also cut
				// off the right pane.
				Rectangle rc = m_rcImage;
				rc.Width /= m_nCurrentZoom;
				rc.Height /= m_nCurrentZoom;
				rc.Offset((int)m_dCurrentXOff, (int)m_dCurrentYOff);

				g.Graphics.Clip = new Region(rc);
				g2.Graphics.Clip = new Region(rc);
			}

			if (m_image != null)
			{
				g2.Graphics.DrawImage(m_bmpImage, m_rcImage, 0, 0, m_bmpImage.Width, m_bmpImage.Height, GraphicsUnit.Pixel);

				if (m_bAlignmentChange)
				{
					// The right pane shows the rectified image and overlay only once every target
					// for the level is placed; before that it is filled black and shows the
					// placement text.
					if (m_nCurrentPlacementPoint >= m_nNumberOfPoints)
					{
						g.Graphics.DrawImage(m_bmpAreaImage, m_rcAreaImage, 0, 0, m_bmpAreaImage.Width, m_bmpAreaImage.Height, GraphicsUnit.Pixel);
						g.Graphics.DrawRectangle(penBlack, m_rcAreaImage);

						if (!m_bQuickCalibration)
						{
							if (m_imgOverlay != null)
							{
								g.Graphics.DrawImage(m_imgOverlay, m_rcOverlayImage, 0, 0, m_imgOverlay.Width, m_imgOverlay.Height, GraphicsUnit.Pixel, m_ImageAttributes);
							}
						}
					}
					else
					{
						g.Graphics.FillRectangle(brushBlackFrame, m_rcAreaImage);
						g.Graphics.DrawString(m_sPlacePoints, m_ftPointNumbers, brushSupportNumbers, m_rcAreaImage, m_sfText);
					}
				}
			} 

			// Draw anchor points
			if (!m_bCalibrate)
			{
                // Anchor mode draws the four anchors in blue, leaving out the one that is
                // selected.
                for (int i = 0; i < 4; i++)
                {
                    if (m_nSelectedPoint != i)
                    {
                        g2.Graphics.DrawLine(penBlue, m_rcCornerPoints[i].Left + m_nCornerHalfWidth, m_rcCornerPoints[i].Top, m_rcCornerPoints[i].Left + m_nCornerHalfWidth, m_rcCornerPoints[i].Bottom);
                        g2.Graphics.DrawLine(penBlue, m_rcCornerPoints[i].Left, m_rcCornerPoints[i].Top + m_nCornerHalfHeight, m_rcCornerPoints[i].Right, m_rcCornerPoints[i].Top + m_nCornerHalfHeight);
                        g2.Graphics.DrawEllipse(penBlue, m_rcCornerPoints[i]);
                    }
                }
			}
			else
			{
				// Targets are drawn only up to the number placed so far. Labels 1-5 are red, 6-9
				// green and 10-13 blue, the same colors by which ChangeAccuracyLevel keeps overlay
				// lines for levels 0, 1 and 2.
				for (int i = 4; i < m_nNumberOfPoints + 4; i++)
				{
					if (i - 3 > m_nCurrentPlacementPoint)
						break;

					Pen pen;
					Brush brush;

					if (i - 3 <= 5)
					{
						pen = penRed;
						brush = brushNumbersRed;
					}
					else if (i - 3 <= 9)
					{
						pen = penGreen;
						brush = brushNumbersGreen;
					}
					else
					{
						pen = penBlue;
						brush = brushNumbersBlue;
					}

					int currentNumber = i - 3;

					g2.Graphics.DrawLine(pen, m_rcCornerPoints[i].Left + m_nCornerHalfWidth, m_rcCornerPoints[i].Top, m_rcCornerPoints[i].Left + m_nCornerHalfWidth, m_rcCornerPoints[i].Bottom);
					g2.Graphics.DrawLine(pen, m_rcCornerPoints[i].Left, m_rcCornerPoints[i].Top + m_nCornerHalfHeight, m_rcCornerPoints[i].Right, m_rcCornerPoints[i].Top + m_nCornerHalfHeight);
					g2.Graphics.DrawEllipse(pen, m_rcCornerPoints[i]);
					g2.Graphics.DrawString(currentNumber.ToString(), m_ftPointNumbers, brush, m_rcText[i]);
				}
			}

			// A negative pane width, from a client area smaller than the padding plus uiGroup,
			// skips the compositing below.
			if(m_rcImage.Width < 0)
            {
				return;
            }

			g.Graphics.Clip = new Region(pe.ClipRectangle);
			int nImageWidth = m_rcImage.Width / m_nCurrentZoom;
			int nImageHeight = m_rcImage.Height / m_nCurrentZoom;
			Point ptImageSource = new Point(m_rcImage.Left + (int)m_dCurrentXOff, m_rcImage.Top + (int)m_dCurrentYOff);
			Point ptOriginalCoord = m_rcImage.Location;

			// graphics buffer for shape detection output
			Bitmap bmpBuffer = new Bitmap(m_rcImage.Width + ptOriginalCoord.X, m_rcImage.Height + ptOriginalCoord.Y);
			Graphics gBuffer = Graphics.FromImage(bmpBuffer);

			// The bitmap reaches from the client origin, so g2, which holds screen coordinates,
			// renders into it unshifted and the source rectangle can use screen coordinates
			// directly.
			g2.Render(gBuffer);
			gBuffer.Dispose();

			Rectangle rcSource = new Rectangle(ptImageSource, new Size(nImageWidth, nImageHeight));
			Rectangle rcDestination = m_rcImage;

			g.Graphics.DrawImage(bmpBuffer, rcDestination, rcSource, GraphicsUnit.Pixel);
			bmpBuffer.Dispose();

			g.Graphics.DrawRectangle(penBlack, rcDestination);
			g.Graphics.FillRectangle(brushSupportBlocks, m_rcZoomIn.Left, m_rcZoomIn.Top, m_rcZoomIn.Width, m_rcZoomOut.Bottom - m_rcZoomIn.Top);

			g.Graphics.DrawRectangle(penZoom, m_rcZoomIn);
			g.Graphics.DrawRectangle(penZoom, m_rcZoomOut);
			g.Graphics.DrawLine(penZoom, (m_rcZoomIn.Left + m_rcZoomIn.Right) / 2, m_rcZoomIn.Top + m_nZoomIconPadding, (m_rcZoomIn.Left + m_rcZoomIn.Right) / 2, m_rcZoomIn.Bottom - m_nZoomIconPadding);
			g.Graphics.DrawLine(penZoom, m_rcZoomIn.Left + m_nZoomIconPadding, (m_rcZoomIn.Top + m_rcZoomIn.Bottom) / 2, m_rcZoomIn.Right - m_nZoomIconPadding, (m_rcZoomIn.Top + m_rcZoomIn.Bottom) / 2);
			g.Graphics.DrawLine(penZoom, m_rcZoomOut.Left + m_nZoomIconPadding, (m_rcZoomOut.Top + m_rcZoomOut.Bottom) / 2, m_rcZoomOut.Right - m_nZoomIconPadding, (m_rcZoomOut.Top + m_rcZoomOut.Bottom) / 2);

			// The point-support box is shown while targets remain, and clicking it places the next
			// one.
			if (m_nCurrentPlacementPoint < m_nNumberOfPoints)
			{
				g.Graphics.FillRectangle(brushSupportBlocks, m_rcPointSupport.Left, m_rcPointSupport.Top, m_rcPointSupport.Width, m_rcPointSupport.Height);
				g.Graphics.DrawRectangle(penZoom, m_rcPointSupport);
			}

			Pen penCurrentNumbers;
			Brush brushCurrentNumbers;

			// The color of the next target to place, picked with the same 1-5, 6-9 and 10-13 bands
			// as the labels, since the counter is one less than that target's label.
			if (m_nCurrentPlacementPoint < 5)
			{
				penCurrentNumbers = penRed;
				brushCurrentNumbers = brushNumbersRed;
			}
			else if (m_nCurrentPlacementPoint < 9)
			{
				penCurrentNumbers = penGreen;
				brushCurrentNumbers = brushNumbersGreen;
			}
			else
			{
				penCurrentNumbers = penBlue;
				brushCurrentNumbers = brushNumbersBlue;
			}

			Rectangle rcPlusSlot = m_rcPointSupport;
			rcPlusSlot.Width = m_nZoomBtnSize;
			rcPlusSlot.Inflate(-m_nZoomIconPadding, -m_nZoomIconPadding);

			Rectangle rcPointNumberBox = m_rcPointSupport;
			rcPointNumberBox.Width = m_rcPointSupport.Width - m_nZoomBtnSize;
			rcPointNumberBox.X += m_nZoomBtnSize;
			rcPointNumberBox.Y += m_nZoomIconPadding / 2;

			// A label such as '3/5' for the next target and the total; strings under five
			// characters get a leading space, giving ' 3/5' but '10/13'.
			string strCurrentNumber = string.Format("{0}/{1}", m_nCurrentPlacementPoint + 1, m_nNumberOfPoints);

			if(strCurrentNumber.Length <5)
            {
				strCurrentNumber = string.Format(" {0}", strCurrentNumber);
			}
			
			if (m_nCurrentPlacementPoint <= m_nNumberOfPoints - 1)
			{
				g.Graphics.DrawLine(penCurrentNumbers, rcPlusSlot.Left, (rcPlusSlot.Top + rcPlusSlot.Bottom) / 2, rcPlusSlot.Right, (rcPlusSlot.Top + rcPlusSlot.Bottom) / 2);
				g.Graphics.DrawLine(penCurrentNumbers, (rcPlusSlot.Left + rcPlusSlot.Right) / 2, rcPlusSlot.Top, (rcPlusSlot.Left + rcPlusSlot.Right) / 2, rcPlusSlot.Bottom);
				g.Graphics.DrawEllipse(penCurrentNumbers, rcPlusSlot);

				g.Graphics.DrawString(strCurrentNumber, m_ftPointSupportNumbers, brushCurrentNumbers, rcPointNumberBox);
			}

			// The right pane's zoomed copy and buttons are redrawn only on an alignment change,
			// which then clears the flag; otherwise g keeps its earlier content there. The flag
			// stays set while targets are still missing.
			if (m_bAlignmentChange)
			{
				if (m_nCurrentPlacementPoint >= m_nNumberOfPoints)
				{
					int nImageWidth2 = m_rcAreaImage.Width / m_nCurrentAreaZoom;
					int nImageHeight2 = m_rcAreaImage.Height / m_nCurrentAreaZoom;
					Point ptImageSource2 = new Point(m_rcAreaImage.Left + (int)m_dCurrentAreaXOff, m_rcAreaImage.Top + (int)m_dCurrentAreaYOff);
					Point ptOriginalCoord2 = m_rcAreaImage.Location;

					// graphics buffer for shape detection output
					Bitmap bmpBuffer2 = new Bitmap(m_rcAreaImage.Width + ptOriginalCoord2.X, m_rcAreaImage.Height + ptOriginalCoord2.Y);
					Graphics gBuffer2 = Graphics.FromImage(bmpBuffer2);

					g.Render(gBuffer2);
					gBuffer2.Dispose();

					Rectangle rcSource2 = new Rectangle(ptImageSource2, new Size(nImageWidth2, nImageHeight2));
					Rectangle rcDestination2 = m_rcAreaImage;

					g.Graphics.DrawImage(bmpBuffer2, rcDestination2, rcSource2, GraphicsUnit.Pixel);
					bmpBuffer2.Dispose();


					g.Graphics.DrawRectangle(penBlack, rcDestination2);
					g.Graphics.FillRectangle(brushSupportBlocks, m_rcAreaZoomIn.Left, m_rcAreaZoomIn.Top, m_rcAreaZoomIn.Width, m_rcAreaZoomOut.Bottom - m_rcAreaZoomIn.Top);

					g.Graphics.DrawRectangle(penZoom, m_rcAreaZoomIn);
					g.Graphics.DrawRectangle(penZoom, m_rcAreaZoomOut);
					g.Graphics.DrawLine(penZoom, (m_rcAreaZoomIn.Left + m_rcAreaZoomIn.Right) / 2, m_rcAreaZoomIn.Top + m_nZoomIconPadding, (m_rcAreaZoomIn.Left + m_rcAreaZoomIn.Right) / 2, m_rcAreaZoomIn.Bottom - m_nZoomIconPadding);
					g.Graphics.DrawLine(penZoom, m_rcAreaZoomIn.Left + m_nZoomIconPadding, (m_rcAreaZoomIn.Top + m_rcAreaZoomIn.Bottom) / 2, m_rcAreaZoomIn.Right - m_nZoomIconPadding, (m_rcAreaZoomIn.Top + m_rcAreaZoomIn.Bottom) / 2);
					g.Graphics.DrawLine(penZoom, m_rcAreaZoomOut.Left + m_nZoomIconPadding, (m_rcAreaZoomOut.Top + m_rcAreaZoomOut.Bottom) / 2, m_rcAreaZoomOut.Right - m_nZoomIconPadding, (m_rcAreaZoomOut.Top + m_rcAreaZoomOut.Bottom) / 2);

					m_bAlignmentChange = false;
				}
			}
			
			g.Render();
			g.Graphics.ResetClip();
			g2.Graphics.ResetClip();

			penBlack.Dispose();
			penBlue.Dispose();
			penRed.Dispose();
			penGreen.Dispose();
			penSupportLine.Dispose();
			penSupportBox.Dispose();
			penZoom.Dispose();
			brushSupportBlocks.Dispose();
			brushNumbersRed.Dispose();
			brushNumbersGreen.Dispose();
			brushNumbersBlue.Dispose();
			brushSupportNumbers.Dispose();
			brushBlackFrame.Dispose();
		}

		/// <summary>
		/// Silent mode turns every show request into hidden, so the form never appears.
		/// </summary>
		protected override void SetVisibleCore(bool value)
		{
			if (m_bSilent)
			{
				value = false;
			}

			base.SetVisibleCore(value);
		}

		/// <summary>
		/// Erasing happens only when a full redraw was asked for. It clears the form and, through
		/// the second call, the camera-pane area of back buffer g; clearing the flag lets later
		/// paints draw straight over the buffer.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (m_bEraseBackground)
			{
				base.OnPaintBackground(e);

				PaintEventArgs e2 = new PaintEventArgs(g.Graphics, m_rcImage);
				base.OnPaintBackground(e2);

				m_bEraseBackground = false;
			}
		}

		/// <summary>
		/// Runs once after the nudge delay and then stops the timer; the next arrow key starts it
		/// again.
		/// </summary>
		private void OnNudgeRedraw(object source, EventArgs e)
		{
			PreformShapeDetection();

			m_bEraseBackground = false;
			this.Invalidate();

			// dealegate the button repeat timer
			m_timeNudgeRedraw.Stop();
		}
		/// <summary>
		/// An arrow key moves the selected marker and its label by one unzoomed pixel and repaints
		/// at once. Restarting the timer defers the slower PreformShapeDetection until 600 ms after
		/// the last key. IsInputKey is set for arrows even with no selection, so arrows never move
		/// focus between controls.
		/// </summary>
		private void ArrowSupport_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
			{
				if (m_nSelectedPoint != -1)
				{
					if (e.KeyCode == Keys.Left)
					{
						m_rcCornerPoints[m_nSelectedPoint].X -= 1;
						m_rcText[m_nSelectedPoint].X -= 1;
					}

					if (e.KeyCode == Keys.Right)
					{
						m_rcCornerPoints[m_nSelectedPoint].X += 1;
						m_rcText[m_nSelectedPoint].X += 1;
					}

					if (e.KeyCode == Keys.Up)
					{
						m_rcCornerPoints[m_nSelectedPoint].Y -= 1;
						m_rcText[m_nSelectedPoint].Y -= 1;
					}

					if (e.KeyCode == Keys.Down)
					{
						m_rcCornerPoints[m_nSelectedPoint].Y += 1;
						m_rcText[m_nSelectedPoint].Y += 1;
					}

					m_bEraseBackground = false;
					this.Invalidate();

					m_timeNudgeRedraw.Stop();
					m_timeNudgeRedraw.Start();
				}

				e.IsInputKey = true;
			}
		}
		#endregion

		#region Mouse Events
		/// <summary>
		/// Keeps the pan offset within [0, pane size * (1 - 1/zoom)], so the source window of pane
		/// size / zoom stays inside the pane; a 914 px pane at zoom 2 allows 0-457.
		/// </summary>
		public void BoundZoom()
		{
			if (m_dCurrentXOff < 0)
			{
				m_dCurrentXOff = 0;
			}
			else if (m_dCurrentXOff > m_rcImage.Width * (1.0 - (1.0 / m_nCurrentZoom)))
			{
				m_dCurrentXOff = m_rcImage.Width * (1.0 - (1.0 / m_nCurrentZoom));
			}

			if (m_dCurrentYOff < 0)
			{
				m_dCurrentYOff = 0;
			}
			else if (m_dCurrentYOff > m_rcImage.Height * (1.0 - (1.0 / m_nCurrentZoom)))
			{
				m_dCurrentYOff = m_rcImage.Height * (1.0 - (1.0 / m_nCurrentZoom));
			}
		}
		/// <summary>
		/// Applies the same bounds to the right pane's pan, using that pane's own zoom.
		/// </summary>
		public void BoundAreaZoom()
		{
			if (m_dCurrentAreaXOff < 0)
			{
				m_dCurrentAreaXOff = 0;
			}
			else if (m_dCurrentAreaXOff > m_rcAreaImage.Width * (1.0 - (1.0 / m_nCurrentAreaZoom)))
			{
				m_dCurrentAreaXOff = m_rcAreaImage.Width * (1.0 - (1.0 / m_nCurrentAreaZoom));
			}

			if (m_dCurrentAreaYOff < 0)
			{
				m_dCurrentAreaYOff = 0;
			}
			else if (m_dCurrentAreaYOff > m_rcAreaImage.Height * (1.0 - (1.0 / m_nCurrentAreaZoom)))
			{
				m_dCurrentAreaYOff = m_rcAreaImage.Height * (1.0 - (1.0 / m_nCurrentAreaZoom));
			}
		}
		/// <summary>
		/// Turns a mouse position into the unzoomed screen coordinates that markers are stored in:
		/// subtract the pane origin, divide by the zoom, add the pan and add the origin back. It
		/// relies on the camera pane starting at (m_nXPadding, 2 * m_nXPadding + uiGroup.Height),
		/// as ResizeControls lays it out. Example: origin (10, 135), zoom 2, pan (100, 50) and
		/// mouse (410, 335) give (310, 285).
		/// </summary>
		public Point PointZoomAdjust(Point point)
		{
			point.X -= m_nXPadding;
			point.Y -= (m_nXPadding * 2) + uiGroup.Height;

			point.X /= m_nCurrentZoom;
			point.Y /= m_nCurrentZoom;
			point.X += (int)m_dCurrentXOff;
			point.Y += (int)m_dCurrentYOff;

			point.X += m_nXPadding;
			point.Y += (m_nXPadding * 2) + uiGroup.Height;

			return (point);
		}
		/// <summary>
		/// Doubles or halves the zoom of whichever pane holds the point, within 1-16; at a limit
		/// the value is clamped and nothing else changes. Zooming in adds the point's pane offset
		/// divided by the new zoom to the pan, and zooming out subtracts it divided by twice the
		/// new zoom, both with integer division. Example: zooming from 1 to 2 at 400 px into the
		/// pane adds 200 to the pan.
		/// </summary>
		public void OnZoom(int nDelta, Point ptZoom)
		{
			if (m_rcImage.Contains(ptZoom))
			{
				if (nDelta < 0)
				{
					m_nCurrentZoom /= 2;
				}
				else
				{
					m_nCurrentZoom *= 2;
				}

				if (m_nCurrentZoom < 1)
				{
					m_nCurrentZoom = 1;
					return;
				}
				else if (m_nCurrentZoom > 16)
				{
					m_nCurrentZoom = 16;
					return;
				}

				if (nDelta > 0)
				{
					m_dCurrentXOff += (ptZoom.X - m_rcImage.X) / (m_nCurrentZoom);
					m_dCurrentYOff += (ptZoom.Y - m_rcImage.Y) / (m_nCurrentZoom);
				}
				else
				{
					m_dCurrentXOff -= (ptZoom.X - m_rcImage.X) / (m_nCurrentZoom * 2);
					m_dCurrentYOff -= (ptZoom.Y - m_rcImage.Y) / (m_nCurrentZoom * 2);
				}

				BoundZoom();

				m_bEraseBackground = false;
				this.Invalidate();
			}
			else if (m_rcAreaImage.Contains(ptZoom))
			{
				if (nDelta < 0)
				{
					m_nCurrentAreaZoom /= 2;
				}
				else
				{
					m_nCurrentAreaZoom *= 2;
				}

				if (m_nCurrentAreaZoom < 1)
				{
					m_nCurrentAreaZoom = 1;
					return;
				}
				else if (m_nCurrentAreaZoom > 16)
				{
					m_nCurrentAreaZoom = 16;
					return;
				}

				if (nDelta > 0)
				{
					m_dCurrentAreaXOff += (ptZoom.X - m_rcAreaImage.X) / (m_nCurrentAreaZoom);
					m_dCurrentAreaYOff += (ptZoom.Y - m_rcAreaImage.Y) / (m_nCurrentAreaZoom);
				}
				else
				{
					m_dCurrentAreaXOff -= (ptZoom.X - m_rcAreaImage.X) / (m_nCurrentAreaZoom * 2);
					m_dCurrentAreaYOff -= (ptZoom.Y - m_rcAreaImage.Y) / (m_nCurrentAreaZoom * 2);
				}

				BoundAreaZoom();
				// A right-pane zoom changes what that pane shows, so it is flagged for OnPaint to
				// redraw.
				m_bAlignmentChange = true;

				m_bEraseBackground = false;
				this.Invalidate();
			}
		}
		/// <summary>
		/// Puts the next target at the click position in unzoomed coordinates and selects it, so
		/// the same press can drag it at once, then raises the placed count. Nothing happens once
		/// every target is placed.
		/// </summary>
		public void OnPointSupportClick(Point ptMouse)
		{
			if (m_nCurrentPlacementPoint <= m_nNumberOfPoints - 1)
			{
				m_nSelectedPoint = m_nCurrentPlacementPoint + 4;
				m_rcCornerPoints[m_nSelectedPoint].Location= PointZoomAdjust(ptMouse);
				m_bEraseBackground = false;
				this.Invalidate(m_rcPointSupport);

				m_nCurrentPlacementPoint++;
			}
			
		}
		private void CornerControl_MouseWheel(object sender, MouseEventArgs e)
		{
			OnZoom(e.Delta, e.Location);
		}

		/// <summary>
		/// A left click picks the first marker under the zoom-adjusted cursor: anchors only in
		/// anchor mode, targets only in target mode. With no marker hit, the zoom buttons and the
		/// point-support box are checked in raw screen coordinates, since they are drawn unzoomed.
		/// m_ptMouseLocation starts a pan for left or middle drags.
		/// </summary>
		private void CornerControl_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// search for clicked point and select
				m_nSelectedPoint = -1;

				for (int i = 0; i < m_nNumberOfPoints + 4; i++)
				{
					if (m_rcCornerPoints[i].Contains(PointZoomAdjust(e.Location)))
					{
						if (i <= 3 && !m_bCalibrate)
						{
							m_nSelectedPoint = i;
							break;
						}
						else if (i > 3 && m_bCalibrate)
						{
							m_nSelectedPoint = i;
							break;
						}
					}
				}
				// if no point found check buttons
				if (m_nSelectedPoint == -1)
				{
					if (m_rcZoomIn.Contains(e.Location))
					{
						OnZoom(1, new Point((m_rcImage.Left + m_rcImage.Right) / 2, (m_rcImage.Top + m_rcImage.Bottom) / 2));
					}
					else if (m_rcZoomOut.Contains(e.Location))
					{
						OnZoom(-1, new Point((m_rcImage.Left + m_rcImage.Right) / 2, (m_rcImage.Top + m_rcImage.Bottom) / 2));
					}
					else if (m_rcAreaZoomIn.Contains(e.Location))
					{
						OnZoom(1, new Point((m_rcAreaImage.Left + m_rcAreaImage.Right) / 2, (m_rcAreaImage.Top + m_rcAreaImage.Bottom) / 2));
					}
					else if (m_rcAreaZoomOut.Contains(e.Location))
					{
						OnZoom(-1, new Point((m_rcAreaImage.Left + m_rcAreaImage.Right) / 2, (m_rcAreaImage.Top + m_rcAreaImage.Bottom) / 2));
					}
					else if (m_rcPointSupport.Contains(e.Location))
					{
						OnPointSupportClick(e.Location);
					}

					m_rcRedraw = new Rectangle(e.Location.X - (m_nCornerHalfWidth * m_nCurrentZoom), e.Location.Y - (m_nCornerHalfHeight * m_nCurrentZoom), (m_nCornerHalfWidth * 2 + m_rcText[0].Width) * m_nCurrentZoom, m_nCornerHalfHeight * m_nCurrentZoom * 2);
					m_rcRedraw.Inflate(3 * m_nCurrentZoom, 3 * m_nCurrentZoom);
				}

				m_ptMouseLocation = e.Location;
				this.Focus();
			}
			else if (e.Button == MouseButtons.Middle)
			{
				m_ptMouseLocation = e.Location;
				this.Focus();
			}
		}

		/// <summary>
		/// Dragging a selected marker puts its center at the zoom-adjusted cursor, clamped so the
		/// whole box stays inside the camera pane, and moves its label along. Both the old and the
		/// new redraw rectangle are invalidated with the point-move flag, so OnPaint clips to the
		/// changed area. A middle drag, or a left drag with nothing selected, pans the pane under
		/// the cursor instead.
		/// </summary>
		private void CornerControl_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && m_nSelectedPoint != -1)
			{
				Point ptMouse = PointZoomAdjust(e.Location);

				int nMouseX = ptMouse.X;
				int nMouseY = ptMouse.Y;

				if (nMouseX - m_nCornerHalfWidth < m_rcImage.Left)
				{
					nMouseX = m_rcImage.Left + m_nCornerHalfWidth;
				}
				if (nMouseX + m_nCornerHalfWidth > m_rcImage.Right)
				{
					nMouseX = m_rcImage.Right - m_nCornerHalfWidth;
				}

				if (nMouseY - m_nCornerHalfHeight < m_rcImage.Top)
				{
					nMouseY = m_rcImage.Top + m_nCornerHalfHeight;
				}
				if (nMouseY + m_nCornerHalfHeight > m_rcImage.Bottom)
				{
					nMouseY = m_rcImage.Bottom - m_nCornerHalfHeight;
				}

				m_rcCornerPoints[m_nSelectedPoint].X = nMouseX - m_nCornerHalfWidth;
				m_rcCornerPoints[m_nSelectedPoint].Y = nMouseY - m_nCornerHalfHeight;

				m_rcText[m_nSelectedPoint].X = nMouseX - m_nCornerHalfWidth + 30;
				m_rcText[m_nSelectedPoint].Y = nMouseY - m_nCornerHalfHeight;

				m_ptMouseLocation = e.Location;

				// draw region clipping for point move
				m_bEraseBackground = false;
				m_bPointMoveRedraw = true;
				this.Invalidate(m_rcRedraw);

				// Covers the marker and its 35 px label scaled by the zoom, plus a 3 * zoom
				// margin; at zoom 2 that is 122 x 52, inflated to 134 x 64.
				m_rcRedraw = new Rectangle(e.Location.X - (m_nCornerHalfWidth * m_nCurrentZoom), e.Location.Y - (m_nCornerHalfHeight * m_nCurrentZoom), (m_nCornerHalfWidth * 2 + m_rcText[0].Width) * m_nCurrentZoom, m_nCornerHalfHeight * m_nCurrentZoom * 2);
				m_rcRedraw.Inflate(3 * m_nCurrentZoom, 3 * m_nCurrentZoom);

				m_bEraseBackground = false;
				m_bPointMoveRedraw = true;
				this.Invalidate(m_rcRedraw);
			}
			else if (e.Button == MouseButtons.Middle || (e.Button == MouseButtons.Left && m_nSelectedPoint == -1))
			{
				if (m_rcImage.Contains(e.Location))
				{
					// Panning moves opposite to the drag and in source pixels: at zoom 4, dragging
					// 40 px to the right lowers the offset by 10.
					m_dCurrentXOff += (double)(m_ptMouseLocation.X - e.X) / (m_nCurrentZoom);
					m_dCurrentYOff += (double)(m_ptMouseLocation.Y - e.Y) / (m_nCurrentZoom);

					BoundZoom();
					m_ptMouseLocation = e.Location;

					m_bEraseBackground = false;
					this.Invalidate();
				}
				else if (m_rcAreaImage.Contains(e.Location))
				{
					m_dCurrentAreaXOff += (double)(m_ptMouseLocation.X - e.X) / (m_nCurrentAreaZoom);
					m_dCurrentAreaYOff += (double)(m_ptMouseLocation.Y - e.Y) / (m_nCurrentAreaZoom);

					BoundAreaZoom();
					m_ptMouseLocation = e.Location;

					m_bAlignmentChange = true;

					m_bEraseBackground = false;
					this.Invalidate();
				}
			}
		}
		/// <summary>
		/// Detection runs only when the left button is released, so a drag moves markers but does
		/// not update the rectified image.
		/// </summary>
		private void CornerControl_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				PreformShapeDetection();

				m_bEraseBackground = false;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Moves rcCalibrate to one corner width from rcCorner, along the direction toward
		/// rcOppositeCorner; coincident corners use the (1,1) diagonal. Example: a corner at (0,0),
		/// opposite corner at (300,400) and width 25 give the unit vector (0.6, 0.8), so (15, 20);
		/// coincident corners give (17, 17).
		/// </summary>
		public void RepositionCorner(ref Rectangle rcCalibrate, Rectangle rcCorner, Rectangle rcOppositeCorner)
		{
			float fCornerWidth = rcCorner.Width;
			System.Numerics.Vector2 vDifference = new System.Numerics.Vector2(rcOppositeCorner.Location.X - rcCorner.Location.X, rcOppositeCorner.Location.Y - rcCorner.Location.Y);
			if (vDifference.X == 0 && vDifference.Y == 0)
			{
				vDifference = new System.Numerics.Vector2(1, 1);
			}

			vDifference = System.Numerics.Vector2.Normalize(vDifference);
			vDifference = System.Numerics.Vector2.Multiply(vDifference, fCornerWidth);

			rcCalibrate.Location = new Point(rcCorner.Location.X + (int)vDifference.X, rcCorner.Location.Y + (int)vDifference.Y);
		}

		public void ResetCalibrationPoints()
		{
		}

		/// <summary>
		/// Switches to target mode: boxes 4 onward become the drawn and selectable markers, the
		/// guide text explains placement and fine-tuning, and the preview is rebuilt.
		/// </summary>
		public void StartCalibration()
		{
			ResetCalibrationPoints();

			m_bCalibrate = true;
			m_nSelectedPoint = -1;

			this.applyBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Apply");
			this.cancelBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Cancel");
			this.guideLabel.Text = String.Format("{0}\n{1}\n{2}", 
				LocalizationManager.Instance.LocalizeString("(*v*)1. Placement: Drag all numbered targets to the corresponding intersections."),
				LocalizationManager.Instance.LocalizeString("(*v*)2: Fine-tuning: Use zoom to inspect and adjust placed targets one-by-one (red lines should overlap black lines exactly with no visible distortions in the right-pane preview)."),
				LocalizationManager.Instance.LocalizeString("(*v*)For better results, continue alignment and select the next Accuracy Level to place more targets."));

			PreformShapeDetection();

			m_bEraseBackground = true;
			this.Invalidate();
		}
		public void ApplyCalibration()
		{
		}
		/// <summary>
		/// Returns to anchor mode, takes a new photo from the camera unless importing, and rebuilds
		/// the preview.
		/// </summary>
		public void StopCalibration()
		{
			m_bCalibrate = false;
			m_nSelectedPoint = -1;

			if(!m_bImportImage)
				TakePhoto();

			PreformShapeDetection();

			m_bEraseBackground = true;
			this.Invalidate();

			this.applyBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Apply");
			this.cancelBtn.Text = LocalizationManager.Instance.LocalizeString("(*v*)Cancel");
			this.guideLabel.Text = LocalizationManager.Instance.LocalizeString("(*v*)Drag the four black anchor points to the four corners of the platten.");
		}
		#endregion

		#region Command Buttons
		/// <summary>
		/// Takes a new frame, from the camera or a chosen file, and rebuilds the preview with the
		/// markers where they are.
		/// </summary>
		private void photoBtn_Click(object sender, EventArgs e)
        {
			TakePhoto();

			PreformShapeDetection();

			m_bEraseBackground = true;
			this.Invalidate();
        }
		
		/// <summary>
		/// Writes m_nNumberOfPoints offsets as 'x,y' pairs, joined by commas and ending in ';', in
		/// the caller's '.' format.
		/// </summary>
		public string WriteCalibrationOffsetString(System.Globalization.NumberFormatInfo nfi)
		{
			string strWrite = "";

			for (int i = 0; i < m_nNumberOfPoints; i++)
			{
				strWrite += String.Format("{0},{1}", Convert.ToString(m_ptCalibrationOffsets[i].X, nfi), Convert.ToString(m_ptCalibrationOffsets[i].Y, nfi));

				if (i != m_nNumberOfPoints - 1)
				{
					strWrite += ",";
				}
			}

			strWrite += ";";
			return (strWrite);
		}

		/// <summary>
		/// Same layout for any point list: 'x0,y0,x1,y1;'.
		/// </summary>
		public string WritePointsString(PointF[] points, System.Globalization.NumberFormatInfo nfi)
		{
			string strWrite = "";

			for (int i = 0; i < points.Length; i++)
			{
				strWrite += String.Format("{0},{1}", Convert.ToString(points[i].X, nfi), Convert.ToString(points[i].Y, nfi));

				if (i != points.Length - 1)
				{
					strWrite += ",";
				}
			}

			strWrite += ";";
			return (strWrite);
		}

		/// <summary>
		/// In target mode, StopCalibration runs first and the handler calls itself again, so the
		/// result is always written from anchor mode after a fresh photo. It saves the rectified
		/// PNG and builds
		/// 'APPLY;level;anchors;offsets;targets;clientW,clientH;x,y;focus;autofocus;' from raw
		/// screen positions with '.' decimals. The record goes into m_sReturnValue and the form
		/// closes.
		/// </summary>
		private void applyBtn_Click(object sender, EventArgs e)
		{
			if (!m_bCalibrate)
			{
				SavePhoto();
				PointF[] myPoints = FindCorners(false, false, false);
				PointF[] myPointsCalibration = FindCorners(true, false, false);

				System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
				nfi.NumberDecimalSeparator = ".";

				string strWrite = String.Format("APPLY;");

				strWrite += String.Format("{0};", m_nAccuracyLevel);
				strWrite += String.Format("{0},{1},{2},{3},{4},{5},{6},{7};", Convert.ToString(myPoints[0].X, nfi), Convert.ToString(myPoints[0].Y, nfi), Convert.ToString(myPoints[1].X, nfi), Convert.ToString(myPoints[1].Y, nfi), Convert.ToString(myPoints[2].X, nfi), Convert.ToString(myPoints[2].Y, nfi), Convert.ToString(myPoints[3].X, nfi), Convert.ToString(myPoints[3].Y, nfi));
				strWrite += WriteCalibrationOffsetString(nfi);
				strWrite += WritePointsString(myPointsCalibration, nfi);
				strWrite += String.Format("{0},{1};", this.ClientSize.Width, this.ClientSize.Height);
				strWrite += String.Format("{0},{1};", this.Location.X, this.Location.Y);
				strWrite += String.Format("{0};{1};", Convert.ToString(m_dFocus, nfi), m_bAutoFocus ? "true" : "false");

				m_sReturnValue = strWrite;

				this.Close();
			}
			else
			{
				StopCalibration();

				this.applyBtn_Click(sender, e);
			}
		}
		/// <summary>
		/// Closing without Apply leaves m_sReturnValue at its default CANCELED.
		/// </summary>
		private void cancelBtn_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Maps levels 0, 1 and 2 to 5, 9 and 13 targets; any other value keeps the count. It
		/// recomputes the media points and, outside silent mode, rebuilds the overlay from the full
		/// grid image. Lines for levels above the current one are erased by color: red (B 0, G 0, R
		/// 200-255) below level 0, green below 1, blue below 2, each set to transparent black.
		/// Level 0 thus keeps only red lines, and level 1 keeps red and green.
		/// </summary>
		public void ChangeAccuracyLevel(int nAccuracy)
		{
			// only level 0, 1, 2 supported
			m_nAccuracyLevel = nAccuracy;

			if (nAccuracy == 0)
			{
				m_nNumberOfPoints = 5;
			}
			else if (nAccuracy == 1)
			{
				m_nNumberOfPoints = 9;
			}
			else if (nAccuracy == 2)
			{
				m_nNumberOfPoints = 13;
			}

			GetImagePoints();

			if (!m_bSilent)
			{
				Image<Bgra, byte> img = new Image<Bgra, byte>((Bitmap)m_fullImgOverlay);
				Mat mat = img.Mat;


				if (m_nAccuracyLevel < 0)
				{
					Image<Gray, byte> imgMask = img.InRange(new Bgra(0, 0, 200, 1), new Bgra(0, 0, 255, 255));
					mat.SetTo(new MCvScalar(0, 0, 0, 0), imgMask);
				}
				if (m_nAccuracyLevel < 1)
				{
					Image<Gray, byte> imgMask = img.InRange(new Bgra(0, 200, 0, 1), new Bgra(0, 255, 0, 255));
					mat.SetTo(new MCvScalar(0, 0, 0, 0), imgMask);
				}
				if (m_nAccuracyLevel < 2)
				{
					Image<Gray, byte> imgMask = img.InRange(new Bgra(200, 0, 0, 1), new Bgra(255, 0, 0, 255));
					mat.SetTo(new MCvScalar(0, 0, 0, 0), imgMask);
				}

				mat.CopyTo(img);

				m_imgOverlay = img.ToBitmap();
			}
		}
		/// <summary>
		/// Moving focus to the photo button stops later arrow keys, which nudge markers, from also
		/// changing the combo selection. Detection and repaint are skipped while Initialize sets
		/// the level.
		/// </summary>
		private void accuracyCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			ChangeAccuracyLevel(accuracyCombo.SelectedIndex);
			//update image and ui
			photoBtn.Focus();
			if (!bSuppressRedraw)
			{
				PreformShapeDetection();

				m_bEraseBackground = true;
				this.Invalidate();
			}
		}
		/// <summary>
		/// After confirmation every marker, anchors included, goes back to the 25x25 box at
		/// (200,200), and the placed count drops to 0, so targets must be placed again.
		/// </summary>
		private void resetButton_Click(object sender, EventArgs e)
        {
			string strMessage = LocalizationManager.Instance.LocalizeString("(*v*)Warning, this will reset the current positions of the calibration points.");
			string strCaption = LocalizationManager.Instance.LocalizeString("(*v*)Reset Points");
			MessageBoxButtons btnStyle = MessageBoxButtons.OKCancel;

			if (System.Windows.Forms.MessageBox.Show(strMessage, strCaption, btnStyle) == DialogResult.OK)
            {
				m_nCurrentPlacementPoint = 0;
				for (int i = 0; i < m_rcCornerPoints.Length; i++)
				{
					m_rcCornerPoints[i] = new Rectangle(new Point(200, 200), new Size(25, 25));
				}

				PreformShapeDetection();

				m_bEraseBackground = true;
				this.Invalidate();
			}			
        }

        /// <summary>
        /// Acts only with no capture open, which holds between photos because TakePhoto releases
        /// the camera. CameraSelect gets the current settings joined by ';'. An ADD reply gives new
        /// focus and autofocus values in fields 7 and 8, and a new photo is then taken.
        /// </summary>
        private void videoBtn_Click(object sender, EventArgs e)
        {
			if (m_capture == null)
            {
				string strReturn = CameraSelect.Run(string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}", m_sDevicePath, m_sName, m_dBrightness, m_dContrast, m_dSaturation, m_dSharpness, m_dFocus, m_bAutoFocus.ToString().ToLower(), "true", m_nCameraWidth, m_nCameraHeight));

				if (strReturn.StartsWith("ADD"))
				{
					System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
					nfi.NumberDecimalSeparator = ".";

					string[] tokens = strReturn.Split(';');

					m_dFocus = double.Parse(tokens[7], nfi);

					m_bAutoFocus = bool.Parse(tokens[8]);

					TakePhoto();

					PreformShapeDetection();

					m_bEraseBackground = true;
					this.Invalidate();
				}
			}
		}

        /// <summary>
        /// Opens the device for streaming at a fixed 1920x1080, with autofocus if enabled, and
        /// attaches ProcessFrame to the grab event before capture starts. m_bStreamCameraSetup
        /// stays true throughout, so frames arriving meanwhile are ignored; any earlier capture is
        /// stopped and released first.
        /// </summary>
        public void SetupCamera()
        {
			m_bStreamCameraSetup = true;

			Thread.Sleep(100);

			if (m_capture != null)
			{
				m_capture.Stop();
				m_capture.Dispose();
				m_capture = null;
			}

			Thread.Sleep(100);

			m_capture = new VideoCapture(m_nCurrentDeviceIndex + DSHOW);
			if (m_capture == null)
			{
				m_bAbort = true;
				return;
			}

			m_capture.SetCaptureProperty(CapProp.FrameWidth, 1920);
			m_capture.SetCaptureProperty(CapProp.FrameHeight, 1080);

			if (m_bAutoFocus)
				m_capture.SetCaptureProperty(CapProp.Autofocus, 1);

			Thread.Sleep(500);
			m_capture.ImageGrabbed += ProcessFrame;
			m_capture.Start();

			m_bStreamCameraSetup = false;
		}

		/// <summary>
		/// _locker orders a frame query against the Close in Abort; threadRunning marks that
		/// StreamThread has started and StopThread has not yet run.
		/// </summary>
		private readonly static Object _locker = new Object();
		private static bool threadRunning = false;



		/// <summary>
		/// Camera runs faster than DWF is updating the graphics. This causes a hang/lock otherwise, to moderate framerate to image processing speed.
		/// </summary>
		private void ProcessFrame(object sender, EventArgs arg)
		{
			// Frames are dropped while aborting, while SetupCamera runs, or while an earlier frame
			// is still being processed.
			if (m_bAbort || this.m_bStreamCameraSetup || this.m_bStreamSkipCameraCapture)
				return;

			// m_bStreamWait lets one frame in at a time and PreformShapeDetection clears it at its
			// end; an empty frame clears both flags so the next grab is tried.
			if (!m_bStreamWait && m_capture != null)
			{
				m_bStreamWait = true;
				m_bStreamSkipCameraCapture = true;
				lock (_locker)
				{
					// Abort can set m_bAbort while this thread waits for or holds the lock;
					// returning then leaves both flags set, so no later frame is processed.
					if (m_bAbort) return;
					if (m_image != null)
					{
						m_image.Dispose();
					}
					m_image = m_capture.QueryFrame();
					if (m_bAbort) return;
					if (m_image == null)
					{
						m_bStreamWait = false;
						m_bStreamSkipCameraCapture = false;
						return;

					}
					if (m_bgrImg != null)
					{
						m_bgrImg.Dispose();
					}
					m_bgrImg = m_image.ToImage<Bgr, Byte>();
				}
				// Rectification and hand-off run outside the lock, so Abort waits only for the
				// frame query itself.
				PreformShapeDetection(); 
				SetPhoto();
				m_bStreamSkipCameraCapture = false;
			}
		}

		#region DLL.
		/// <summary>
		/// Volatile because ProcessFrame runs on the capture's grab thread while other code sets
		/// and reads these flags.
		/// </summary>
		private volatile bool m_bStreamWait = false;
        private volatile bool m_bStreamSkipCameraCapture=false;
		public DelegateAbort myAbort;
		public delegate void DelegateAbort();
		public IntPtr m_streamBitmap;
		public IntPtr m_streamPointer;
		public Bitmap m_stream;
		public int m_bmpSize;

		/// <summary>
		/// Unmanaged-callable copy routine from the stream constructor, which SetPhoto calls once
		/// per frame.
		/// </summary>
		private CopyBitmapDelegate m_CBD;

		[DllImport("kernel32.dll", EntryPoint = "CopyMemory")]
		public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);
		#endregion

		/// <summary>
		/// Turns the rectified bitmap into a GDI bitmap handle and passes m_bmpSize, the handle and
		/// m_streamPointer to the copy delegate; a failed conversion passes a zero handle instead.
		/// The managed bitmap is then disposed and cleared, so the next PreformShapeDetection
		/// creates a new one.
		/// </summary>
		public void SetPhoto()
		{
			IntPtr streamBitmapPtr;
			try
			{
				streamBitmapPtr = m_bmpAreaImage.GetHbitmap();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				streamBitmapPtr = IntPtr.Zero;
			}

			m_CBD(m_bmpSize, streamBitmapPtr, m_streamPointer);
			m_bmpAreaImage.Dispose();
			m_bmpAreaImage = null;
		}

		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public delegate Int32 CopyBitmapDelegate(Int32 length, IntPtr pSrcBitmap, IntPtr pDestBitmap);

		/// <summary>
		/// The flag is set before the lock is taken, so ProcessFrame stops at its next check and
		/// Close waits for any frame query in progress.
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
		/// Runs until the stream is aborted; while it runs, StopThread ends this stream and releases
		/// its camera.
		/// </summary>
		public void StreamThread()
		{
			// StopThread acts on the instance stored here; the empty loop keeps the calling thread
			// busy until Abort sets m_bAbort.
			mainForm = this;
			threadRunning = true;
			do
			{
			} while (!m_bAbort);
		}

		#endregion
		/// <summary>
		/// Entry point taking every argument in one ';'-separated string, in the order of the index
		/// constants. Interactive runs without a fix file first show CameraSelect with the camera
		/// settings. An ADD reply replaces focus and autofocus in the arguments, a CANCELED reply
		/// ends the run with CANCELED, and any other reply keeps them. The form is shown modally
		/// unless streaming or aborted during Initialize; its return value is taken, then the
		/// timer, capture and form are cleaned up.
		/// </summary>
		public static string Run(string sArguments)
		{
			string[] tokens = sArguments.Split(';');

			int nFixFile = int.Parse(tokens[_FILECLEANUP]);

			if (tokens[_TYPE] != sSilent && tokens[_TYPE] != sQuick && nFixFile != 1)
			{
				string strReturn = CameraSelect.Run(
					String.Format("{0};{1};{2};{3};{4};{5};{6};{7};true;{8};{9}",
					tokens[_DEVICE_PATH],
					tokens[_NAME],
					tokens[_BRIGHTNESS],
					tokens[_CONTRAST],
					tokens[_SATURATION],
					tokens[_SHARPNESS],
					tokens[_FOCUS],
					tokens[_AUTO_FOCUS],
					tokens[_CAMERA_WIDTH],
					tokens[_CAMERA_HEIGHT]));

				if (strReturn.StartsWith("ADD"))
				{
					string[] tokenRevised = strReturn.Split(';');

					tokens[_FOCUS] = tokenRevised[7];

					tokens[_AUTO_FOCUS] = tokenRevised[8];
				}
				else if (strReturn.StartsWith("CANCELED"))
				{
					return ("CANCELED");
				}
			}

			// The form goes into the static field that StopThread also uses.
			mainForm = new AlignmentCamera(tokens);

			if (!mainForm.m_bStream && !mainForm.m_bAbort)
			{
				mainForm.ShowDialog();
			}

			string strFinalReturn = mainForm.m_sReturnValue;
			mainForm.m_timeNudgeRedraw.Stop();

			if (mainForm.m_capture != null)
			{
				mainForm.m_capture.Stop();
				mainForm.m_capture.Dispose();
				mainForm.m_capture = null;
			}

			mainForm.Dispose();

			return strFinalReturn;
		}

		/// <summary>
		/// Does nothing unless StreamThread is running. Otherwise it aborts and closes the form,
		/// which ends the loop in StreamThread, then releases its capture and disposes it.
		/// </summary>
		public static void StopThread()
		{
			if (AlignmentCamera.threadRunning == false)
			{
				return;
			}

			AlignmentCamera.threadRunning = false;

			mainForm.Abort();

			if (mainForm.m_capture != null)
			{
				mainForm.m_capture.Stop();
				mainForm.m_capture.Dispose();
				mainForm.m_capture = null;
			}

			mainForm.Dispose();

		}

		/// <summary>
		/// One shared instance, set by Run and by StreamThread and read by StopThread.
		/// </summary>
		private static AlignmentCamera mainForm;

		/// <summary>
		/// m_bAbort marks a failed start or an ended stream: Run skips the dialog when it is set,
		/// and ProcessFrame and StreamThread stop on it.
		/// </summary>
		public bool m_bAbort = false, m_bPrint = false;

		/// <summary>
		/// GLOBALS
		/// </summary>

		#region CLASSVARIABLES

		/// <summary>   Padding offset for image area from the sides. </summary>
		private int m_nXPadding = 10;

		/// <summary>   Full save destination for image to check accuracy. </summary>
		private string m_strSaveLoc = "";

		// Camera
		private VideoCapture m_capture = null;
		private DsDevice[] m_capDevices;

		/// <summary>   Device Path for device pairing. </summary>
		private string m_sDevicePath = "";

		/// <summary>   Brightness setting for camera. </summary>
		private double m_dBrightness;

		/// <summary>   Contrast setting for camera. </summary>
		private double m_dContrast;

		/// <summary>   Saturation setting for camera. </summary>
		private double m_dSaturation;

		/// <summary>   Sharpness setting for camera. </summary>
		private double m_dSharpness;

		/// <summary>   Focus setting for camera. </summary>
		private double m_dFocus;

		/// <summary> Autofocus setting for camera. </summary>
		private bool m_bAutoFocus;

		/// <summary>   Camera name for selection UI. </summary>
		private string m_sName = "";

		/// <summary>   The m camera image taken from the camera. </summary>
		private Mat m_image = null;

		/// <summary>   The m camera image taken from the camera. </summary>
		private Image<Bgr, Byte> m_bgrImg = null;

		/// <summary>   The m camera image converted to HSV for detection. </summary>
		private Image<Hsv, Byte> m_img = null;

		/// <summary>   The camera bitmap. </summary>
		private Bitmap m_bmpImage = null, m_bmpAreaImage = null;

		/// <summary>   The m overlay image. </summary>
		private System.Drawing.Image m_imgOverlay = null, m_fullImgOverlay = null;

		/// <summary>   Graphics buffer. </summary>
		private BufferedGraphicsContext myContext;
		/// <summary>   Graphic buffer for final image. </summary>
		private BufferedGraphicsContext myContext2;
		/// <summary>   Graphics buffer. </summary>
		private BufferedGraphics g, g2;
		/// <summary>   The background redraw rectange. </summary>
		private Rectangle m_rcRedraw = new Rectangle(0, 0, 16, 16),
			m_rcImage, m_rcAreaImage, m_rcOriginalRect, m_rcOverlayImage;

		/// <summary>   The m destination points. </summary>
		private PointF[] m_ptDst;

		/// <summary>   The film scale image attributes. </summary>
		private System.Drawing.Imaging.ImageAttributes m_ImageAttributes;

		#endregion

		#region DISPLAY

		/// <summary>   The current zoom factor. </summary>
		private int m_nCurrentZoom = 1, m_nCurrentAreaZoom = 1;

		/// <summary>   The zoom button and point support rectangles. </summary>
		private Rectangle m_rcZoomIn = new Rectangle(Point.Empty, new Size(25, 25)), m_rcZoomOut = new Rectangle(Point.Empty, new Size(25, 25)), m_rcAreaZoomIn = new Rectangle(Point.Empty, new Size(25, 25)), m_rcAreaZoomOut = new Rectangle(Point.Empty, new Size(25, 25)), m_rcPointSupport = new Rectangle(Point.Empty, new Size(25, 25));

		/// <summary>
		/// Zoom-icon line width, icon inset and button size, set in ResizeControls from the camera
		/// pane width.
		/// </summary>
		private int m_nZoomIconWidth = 1, m_nZoomIconPadding = 1, m_nZoomBtnSize;

		/// <summary>   The print graphics points. </summary>
		private double m_dOverlayWidthScale, m_dOverlayHeightScale, m_dOverlayXPosition, m_dOverlayYPosition;

		#endregion

		#region CALIBRATION

		/// <summary>
		/// One-shot delay timer for arrow-key nudges.
		/// </summary>
		private System.Windows.Forms.Timer m_timeNudgeRedraw;
		/// <summary> Error messages sent to failstate dialogs</summary>
		public string m_sError = "";

		/// <summary> Current calibration setting</summary>
		private int 
			m_nAccuracyLevel;

		private string 
			m_sPlacePoints = "";


		/// <summary> Dimensions of given print media</summary>
		private SizeF m_szMedia = new SizeF(14, 16);

		/// <summary> Extended anchor points up to max accuracy level that follow the distortion points, for standard points just use the first 4 respectively</summary>
		private PointF[] m_ptCalibrationOffsets = new PointF[13];

		/// <summary> Rectangle definitions for controls</summary>
		private Rectangle[] m_rcCornerPoints, m_rcText;

		/// <summary> Half-widths for the displayed anchor point sizes and placement</summary>
		private float 
			m_fHalfLineWidth, m_fHalfLineHeight;

		/// <summary> font for point numbers</summary>
		private System.Drawing.Font m_ftPointNumbers, m_ftPointSupportNumbers;

		/// <summary> text formatting for point numbers and area instructions</summary>
		private StringFormat m_sfText;

		// for DSHOW Windows7 in visual studio
		private int DSHOW = 700;

		/// <summary> Fixed file flag</summary>
		private int m_nFixFile = 0;

		/// <summary>
		/// Result handed back by Run. It stays CANCELED unless Initialize stores an ERROR, silent
		/// mode sets APPLY, or Apply writes the full record.
		/// </summary>
		public string m_sReturnValue = "CANCELED";

		private string m_FixFileName;
		#endregion

		#region StaticConstants
		/// <summary>
		/// m_nNumberOfPoints is the target count for the current level (5, 9 or 13);
		/// m_nMaxAccuracyLevel sets how many combo entries exist.
		/// </summary>
		private int 
			m_nMaxAccuracyLevel = 3, m_nNumberOfPoints = 5;

		/// <summary>
		/// m_nMaxNumberOfPoints sizes the marker arrays; m_nSelectedPoint is the index of the
		/// marker being moved, or -1 for none.
		/// </summary>
		private int 
			m_nMaxNumberOfPoints = 13, 
			m_nSelectedPoint = -1;

		/// <summary>
		/// Offset from a 25x25 marker's top-left to its crosshair center, used in every position
		/// conversion.
		/// </summary>
		private int 
			m_nCornerHalfWidth = 13, 
			m_nCornerHalfHeight = 13;
		#endregion

		/// <summary> Scale to match correct corner placement for all ui elements</summary>
		private double 
			m_dScaleWidth = 1.0, 
			m_dScaleHeight = 1.0;

		/// <summary> Tracking mouse movement during dragging actions</summary>
		private Point m_ptMouseLocation;

		/// <summary> Temp flag to only recreate drawing of n console output when the points are moved, instead of redrawn from scratch</summary>
		private bool 
			m_bCalibrate, m_bPointMoveRedraw, m_bAlignmentChange = false;

		/// <summary> Sync window redraw</summary>
		private bool
			m_bSuppressResize = false, bSuppressRedraw = false;

		/// <summary> Redraw flag</summary>
		private bool
			m_bEraseBackground;

		/// <summary> Current anchor draggable point for creation</summary>
		private int 
			m_nCurrentPlacementPoint;

		/// <summary> Current zoom pan offsets</summary>
		private double 
			m_dCurrentXOff, m_dCurrentYOff, m_dCurrentAreaXOff, m_dCurrentAreaYOff;



		/// <summary> Camera dimensions</summary>
		private int m_nCameraWidth = 1280, m_nCameraHeight = 720;

		/// <summary>
		/// Starts true, so ProcessFrame ignores frames until SetupCamera has run once.
		/// </summary>
		private volatile bool
			m_bStreamCameraSetup = true;

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button photoBtn;
		private System.Windows.Forms.Label guideLabel;
		private System.Windows.Forms.Button cancelBtn;
		private System.Windows.Forms.GroupBox uiGroup;
		private System.Windows.Forms.Button applyBtn;
		private System.Windows.Forms.ComboBox accuracyCombo;
		private System.Windows.Forms.Button resetBtn;
		private System.Windows.Forms.Button videoBtn;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the button bar inside uiGroup; its height is subtracted throughout the pane
		/// layout and point conversions, so resizing it moves both panes.
		/// </summary>
		private void InitializeComponent()
		{
			this.photoBtn = new System.Windows.Forms.Button();
			this.guideLabel = new System.Windows.Forms.Label();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.uiGroup = new System.Windows.Forms.GroupBox();
			this.videoBtn = new System.Windows.Forms.Button();
			this.resetBtn = new System.Windows.Forms.Button();
			this.accuracyCombo = new System.Windows.Forms.ComboBox();
			this.applyBtn = new System.Windows.Forms.Button();
			this.uiGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// photoBtn
			// 
			this.photoBtn.Location = new System.Drawing.Point(10, 26);
			this.photoBtn.Name = "photoBtn";
			this.photoBtn.Size = new System.Drawing.Size(190, 35);
			this.photoBtn.TabIndex = 16;
			this.photoBtn.Text = "Photo";
			this.photoBtn.UseVisualStyleBackColor = true;
			this.photoBtn.Click += new System.EventHandler(this.photoBtn_Click);
			// 
			// guideLabel
			// 
			this.guideLabel.Location = new System.Drawing.Point(402, 26);
			this.guideLabel.Name = "guideLabel";
			this.guideLabel.Size = new System.Drawing.Size(763, 76);
			this.guideLabel.TabIndex = 17;
			this.guideLabel.Text = "Put the anchor marks on the corners of the platten";
			// 
			// cancelBtn
			// 
			this.cancelBtn.Location = new System.Drawing.Point(1171, 67);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.Size = new System.Drawing.Size(186, 35);
			this.cancelBtn.TabIndex = 18;
			this.cancelBtn.Text = "Cancel";
			this.cancelBtn.UseVisualStyleBackColor = true;
			this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
			// 
			// uiGroup
			// 
			this.uiGroup.Controls.Add(this.videoBtn);
			this.uiGroup.Controls.Add(this.resetBtn);
			this.uiGroup.Controls.Add(this.accuracyCombo);
			this.uiGroup.Controls.Add(this.applyBtn);
			this.uiGroup.Controls.Add(this.guideLabel);
			this.uiGroup.Controls.Add(this.cancelBtn);
			this.uiGroup.Controls.Add(this.photoBtn);
			this.uiGroup.Location = new System.Drawing.Point(12, 12);
			this.uiGroup.Name = "uiGroup";
			this.uiGroup.Padding = new System.Windows.Forms.Padding(10, 9, 10, 9);
			this.uiGroup.Size = new System.Drawing.Size(1370, 115);
			this.uiGroup.TabIndex = 19;
			this.uiGroup.TabStop = false;
			// 
			// videoBtn
			// 
			this.videoBtn.Location = new System.Drawing.Point(206, 26);
			this.videoBtn.Name = "videoBtn";
			this.videoBtn.Size = new System.Drawing.Size(190, 35);
			this.videoBtn.TabIndex = 20;
			this.videoBtn.Text = "Camera Position";
			this.videoBtn.UseVisualStyleBackColor = true;
			this.videoBtn.Click += new System.EventHandler(this.videoBtn_Click);
			// 
			// resetBtn
			// 
			this.resetBtn.Location = new System.Drawing.Point(206, 67);
			this.resetBtn.Name = "resetBtn";
			this.resetBtn.Size = new System.Drawing.Size(190, 35);
			this.resetBtn.TabIndex = 23;
			this.resetBtn.Text = "Reset";
			this.resetBtn.UseVisualStyleBackColor = true;
			this.resetBtn.Click += new System.EventHandler(this.resetButton_Click);
			// 
			// accuracyCombo
			// 
			this.accuracyCombo.FormattingEnabled = true;
			this.accuracyCombo.Location = new System.Drawing.Point(10, 71);
			this.accuracyCombo.Name = "accuracyCombo";
			this.accuracyCombo.Size = new System.Drawing.Size(190, 28);
			this.accuracyCombo.TabIndex = 22;
			this.accuracyCombo.SelectedIndexChanged += new System.EventHandler(this.accuracyCombo_SelectedIndexChanged);
			// 
			// applyBtn
			// 
			this.applyBtn.Location = new System.Drawing.Point(1171, 26);
			this.applyBtn.Name = "applyBtn";
			this.applyBtn.Size = new System.Drawing.Size(186, 35);
			this.applyBtn.TabIndex = 19;
			this.applyBtn.Text = "Apply";
			this.applyBtn.UseVisualStyleBackColor = true;
			this.applyBtn.Click += new System.EventHandler(this.applyBtn_Click);
			// 
			// AlignmentCamera
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1394, 768);
			this.Controls.Add(this.uiGroup);
			this.Name = "AlignmentCamera";
			this.Text = " ";
			this.uiGroup.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
