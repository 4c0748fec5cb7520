// Stand-in for the imager SDK's imaging control: the window onto what the imager engine sees.
// The scene is the picture named by IMAGER_INPUT. While AutoCapture runs (set by the program, or
// the trigger, F12, held down) the control takes a frame of it as the imager would, 8-bit
// grayscale with the exposure and mode of the current profile, shows it and raises PreviewEvent;
// the last frame stays as the captured image. It zooms (fit or 1:1), scrolls, clears, saves and
// loads that image. The profiles (name, aimer, illumination, exposure, mode) come from the file
// at ConfigFilePath, seeded from ImagingProfiles.exm.default beside this assembly when missing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using MiveRix.Embedded.Hardware;
using MiveRix.Embedded.Imaging.ImageAssembly;

namespace MiveRix.Embedded.Imaging
{
    public class ImagingUserControl : Control
    {
        public enum TriggerKeys { TRIGGER_KEY_ALT }
        public enum Magnification { FILL, ACTUAL }
        public enum ScrollDirection { LEFT, UP, RIGHT, DOWN }
        public enum ScrollChange { SMALL, LARGE }

        public delegate void PreviewEventHandler(object sender, ImageEventArgs e);
        public event PreviewEventHandler PreviewEvent;

        private const int SmallStep = 16;

        private class ImagingProfile
        {
            internal bool Aimer;
            internal bool Illumination;
            internal float Exposure = 1f;
            internal bool BlackAndWhite;
        }

        private readonly Timer m_FrameTimer = new Timer();
        private readonly HScrollBar m_HScroll = new HScrollBar();
        private readonly VScrollBar m_VScroll = new VScrollBar();
        private readonly Dictionary<string, ImagingProfile> m_Profiles = new Dictionary<string, ImagingProfile>();
        private readonly List<string> m_ProfileNames = new List<string>();

        private Bitmap m_Image;
        private Bitmap m_Scene;
        private string m_ScenePath;
        private DateTime m_SceneTime;
        private Bitmap m_Frame;
        private string m_Status;

        private string m_ConfigFilePath;
        private string m_Profile;
        private ImagingProfile m_Settings = new ImagingProfile();
        private bool m_Aimer;
        private bool m_Illumination;
        private bool m_AspectRatio;
        private bool m_Enable752x480;
        private bool m_EnableScrollbars;
        private bool m_EnableZoom;
        private Magnification m_Magnification = Magnification.FILL;
        private Point m_Offset;
        private TriggerKeys m_TriggerKey;
        private bool m_TriggerHooked;
        private bool m_TriggerCapture;

        public ImagingUserControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Black;
            m_FrameTimer.Interval = 100;
            m_FrameTimer.Tick += delegate { TakeFrame(); };
            m_HScroll.Dock = DockStyle.Bottom;
            m_VScroll.Dock = DockStyle.Right;
            m_HScroll.Visible = m_VScroll.Visible = false;
            m_HScroll.Scroll += delegate { m_Offset.X = m_HScroll.Value; Invalidate(); };
            m_VScroll.Scroll += delegate { m_Offset.Y = m_VScroll.Value; Invalidate(); };
            Controls.Add(m_HScroll);
            Controls.Add(m_VScroll);
        }

        #region Settings
        public bool Aimer
        {
            get { return m_Aimer; }
            set { m_Aimer = value; }
        }

        public bool Illumination
        {
            get { return m_Illumination; }
            set { m_Illumination = value; }
        }

        /// <summary>Kept as set: the stand-in always fits the picture with its proportions.</summary>
        public bool AspectRatio
        {
            get { return m_AspectRatio; }
            set { m_AspectRatio = value; }
        }

        public bool Enable752x480
        {
            get { return m_Enable752x480; }
            set { m_Enable752x480 = value; }
        }

        public bool EnableScrollbars
        {
            get { return m_EnableScrollbars; }
            set { m_EnableScrollbars = value; UpdateView(); }
        }

        /// <summary>Zoom(...) changes the magnification only while this is true.</summary>
        public bool EnableZoom
        {
            get { return m_EnableZoom; }
            set { m_EnableZoom = value; }
        }

        public TriggerKeys TriggerKey
        {
            get { return m_TriggerKey; }
            set
            {
                m_TriggerKey = value;
                if (!m_TriggerHooked)
                {
                    MiveRix.Embedded.Hardware.TriggerKey.Install();
                    MiveRix.Embedded.Hardware.TriggerKey.Pressed += OnTriggerPressed;
                    MiveRix.Embedded.Hardware.TriggerKey.Released += OnTriggerReleased;
                    m_TriggerHooked = true;
                }
            }
        }
        #endregion

        #region Profiles
        /// <summary>The file of imaging profiles; reading it fills ProfileList.</summary>
        public string ConfigFilePath
        {
            get { return m_ConfigFilePath; }
            set
            {
                m_ConfigFilePath = value;
                LoadProfiles();
            }
        }

        public string[] ProfileList
        {
            get { return m_ProfileNames.ToArray(); }
        }

        /// <summary>Applies the named profile: its aimer, illumination, exposure and mode.</summary>
        public string Profile
        {
            get { return m_Profile; }
            set
            {
                ImagingProfile profile;
                if (value == null || !m_Profiles.TryGetValue(value, out profile))
                    throw new ImageException("Unknown imaging profile: " + value);
                m_Profile = value;
                m_Settings = profile;
                m_Aimer = profile.Aimer;
                m_Illumination = profile.Illumination;
                DropFrame();
            }
        }

        private void LoadProfiles()
        {
            m_Profiles.Clear();
            m_ProfileNames.Clear();
            if (String.IsNullOrEmpty(m_ConfigFilePath))
                return;
            try
            {
                if (!File.Exists(m_ConfigFilePath))
                {
                    string seed = Path.Combine(Path.GetDirectoryName(typeof(ImagingUserControl).Assembly.Location), "ImagingProfiles.exm.default");
                    File.Copy(seed, m_ConfigFilePath);
                }
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(m_ConfigFilePath);
                foreach (XmlElement section in doc.SelectNodes("ConfigDoc/Section[@name]"))
                {
                    ImagingProfile profile = new ImagingProfile();
                    profile.Aimer = Key(section, "Aimer") == "true";
                    profile.Illumination = Key(section, "Illumination") == "true";
                    float exposure;
                    if (Single.TryParse(Key(section, "Exposure"), NumberStyles.Float, CultureInfo.InvariantCulture, out exposure) && exposure > 0)
                        profile.Exposure = exposure;
                    profile.BlackAndWhite = Key(section, "Mode") == "BW";
                    string name = section.GetAttribute("name");
                    m_Profiles[name] = profile;
                    m_ProfileNames.Add(name);
                }
            }
            catch (Exception exc)
            {
                throw new ImageException("Cannot read the imaging profiles " + m_ConfigFilePath + ": " + exc.Message);
            }
        }

        private static string Key(XmlElement section, string id)
        {
            XmlNode node = section.SelectSingleNode("Key[@id='" + id + "']");
            return node == null ? null : node.InnerText.Trim();
        }
        #endregion

        #region Capture
        /// <summary>True while the imager takes frames; setting false keeps the last frame.</summary>
        public bool AutoCapture
        {
            get { return m_FrameTimer.Enabled; }
            set
            {
                if (value == m_FrameTimer.Enabled)
                    return;
                if (value)
                {
                    TakeFrame();
                    if (m_Status != null)
                        throw new ImageException(m_Status);
                }
                else
                {
                    m_TriggerCapture = false;
                }
                m_FrameTimer.Enabled = value;
            }
        }

        private void OnTriggerPressed(object sender, EventArgs e)
        {
            // Only the trigger pressed on this control's own form starts it.
            if (IsDisposed || sender == null || sender != FindForm() || AutoCapture)
                return;
            try
            {
                AutoCapture = true;
                m_TriggerCapture = true;
            }
            catch (ImageException)
            {
                // The message is drawn over the picture; the trigger has nothing else to show it on.
            }
        }

        private void OnTriggerReleased(object sender, EventArgs e)
        {
            if (m_TriggerCapture && !IsDisposed)
                AutoCapture = false;
        }

        /// <summary>One frame of the scene, processed by the profile, shown and raised to listeners.</summary>
        private void TakeFrame()
        {
            try
            {
                if (m_Frame == null || SceneChanged())
                {
                    DropFrame();
                    if (m_Scene == null)
                        LoadScene();
                    m_Frame = Expose(m_Scene, m_Settings);
                }
                m_Status = null;
                SetImage(new Bitmap(m_Frame));
                PreviewEventHandler handler = PreviewEvent;
                if (handler != null)
                    handler(this, new ImageEventArgs(m_Image));
            }
            catch (ImageException exc)
            {
                m_Status = exc.Message;
                Invalidate();
            }
        }

        private bool SceneChanged()
        {
            string path = Environment.GetEnvironmentVariable("IMAGER_INPUT");
            if (path != m_ScenePath || (path != null && File.Exists(path) && File.GetLastWriteTimeUtc(path) != m_SceneTime))
            {
                if (m_Scene != null)
                    m_Scene.Dispose();
                m_Scene = null;
                return true;
            }
            return false;
        }

        private void LoadScene()
        {
            m_ScenePath = Environment.GetEnvironmentVariable("IMAGER_INPUT");
            if (String.IsNullOrEmpty(m_ScenePath) || !File.Exists(m_ScenePath))
                throw new ImageException("The imager sees nothing: IMAGER_INPUT names no picture (" + m_ScenePath + ")");
            m_SceneTime = File.GetLastWriteTimeUtc(m_ScenePath);
            m_Scene = ReadPicture(m_ScenePath, null);
        }

        private void DropFrame()
        {
            if (m_Frame != null)
                m_Frame.Dispose();
            m_Frame = null;
        }

        /// <summary>The imager's 8-bit grayscale view of the scene, with the profile's exposure gain and,
        /// for a black-and-white profile, a threshold at mid gray.</summary>
        private static Bitmap Expose(Bitmap scene, ImagingProfile profile)
        {
            Bitmap frame = new Bitmap(scene.Width, scene.Height, PixelFormat.Format24bppRgb);
            Rectangle all = new Rectangle(0, 0, scene.Width, scene.Height);
            BitmapData src = scene.LockBits(all, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            BitmapData dst = frame.LockBits(all, ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            try
            {
                byte[] line = new byte[Math.Abs(src.Stride)];
                for (int y = 0; y < scene.Height; y++)
                {
                    Marshal.Copy(new IntPtr(src.Scan0.ToInt64() + (long)y * src.Stride), line, 0, line.Length);
                    for (int x = 0; x < scene.Width; x++)
                    {
                        int i = x * 3;
                        float gray = (0.114f * line[i] + 0.587f * line[i + 1] + 0.299f * line[i + 2]) * profile.Exposure;
                        byte v = profile.BlackAndWhite ? (gray >= 128f ? (byte)255 : (byte)0) : (byte)Math.Min(255f, gray);
                        line[i] = line[i + 1] = line[i + 2] = v;
                    }
                    Marshal.Copy(line, 0, new IntPtr(dst.Scan0.ToInt64() + (long)y * dst.Stride), line.Length);
                }
            }
            finally
            {
                scene.UnlockBits(src);
                frame.UnlockBits(dst);
            }
            return frame;
        }
        #endregion

        #region Image
        public void ClearImage(Color color)
        {
            Imager imager = new Imager();
            Bitmap blank = new Bitmap(imager.Columns, imager.Rows, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(blank))
                g.Clear(color);
            SetImage(blank);
        }

        /// <summary>A copy of the image shown: the last frame, or the file last loaded.</summary>
        public Image GetImage()
        {
            return new Bitmap(CurrentImage());
        }

        public void SaveFile(string path, ImageFormats format, int quality)
        {
            Bitmap image = CurrentImage();
            using (MemoryStream stream = new MemoryStream())
            {
                if (format == ImageFormats.Jpeg)
                {
                    ImageCodecInfo jpeg = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
                    EncoderParameters parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                    image.Save(stream, jpeg, parameters);
                }
                else
                {
                    image.Save(stream, format == ImageFormats.Png ? ImageFormat.Png : ImageFormat.Bmp);
                }
                try
                {
                    File.WriteAllBytes(path, stream.ToArray());
                }
                catch (Exception exc)
                {
                    throw new ImageException("Cannot save " + path + ": " + exc.Message);
                }
            }
        }

        public void LoadFile(string path, ImageFormats format)
        {
            SetImage(ReadPicture(path, format));
        }

        /// <summary>Reads a picture through the file system (so Windows CE paths map as the program's
        /// own files do) into a 24-bit bitmap; with a format given, the file must be in it.</summary>
        private static Bitmap ReadPicture(string path, ImageFormats? format)
        {
            byte[] bytes;
            try
            {
                bytes = File.ReadAllBytes(DevicePath(path));
            }
            catch (Exception exc)
            {
                throw new ImageException("Cannot read " + path + ": " + exc.Message);
            }
            try
            {
                using (MemoryStream stream = new MemoryStream(bytes))
                using (Image picture = Image.FromStream(stream))
                {
                    if (format != null && picture.RawFormat.Guid != FormatOf(format.Value).Guid)
                        throw new ImageException(path + " is not a " + format.Value + " file");
                    Bitmap copy = new Bitmap(picture.Width, picture.Height, PixelFormat.Format24bppRgb);
                    using (Graphics g = Graphics.FromImage(copy))
                        g.DrawImage(picture, 0, 0, picture.Width, picture.Height);
                    return copy;
                }
            }
            catch (ArgumentException)
            {
                throw new ImageException(path + " is not a picture");
            }
        }

        /// <summary>The device's file system ignores case in every part of a path (the program
        /// upper-cases the names it opens); the host's only finds the file name itself so.</summary>
        private static string DevicePath(string path)
        {
            if (File.Exists(path))
                return path;
            string found = path.StartsWith("/") || path.StartsWith("\\") ? "/" : ".";
            foreach (string part in path.Split('/', '\\'))
            {
                if (part.Length == 0)
                    continue;
                string match = null;
                if (Directory.Exists(found))
                    foreach (string entry in Directory.GetFileSystemEntries(found))
                        if (String.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase))
                            match = entry;
                if (match == null)
                    return path;
                found = match;
            }
            return found;
        }

        private static ImageFormat FormatOf(ImageFormats format)
        {
            return format == ImageFormats.Jpeg ? ImageFormat.Jpeg : format == ImageFormats.Png ? ImageFormat.Png : ImageFormat.Bmp;
        }

        private Bitmap CurrentImage()
        {
            if (m_Image == null)
                throw new ImageException("There is no image");
            return m_Image;
        }

        private void SetImage(Bitmap image)
        {
            Bitmap old = m_Image;
            m_Image = image;
            if (old != null)
                old.Dispose();
            UpdateView();
        }
        #endregion

        #region Zoom and scroll
        public void Zoom(Magnification magnification)
        {
            if (!m_EnableZoom)
                return;
            m_Magnification = magnification;
            UpdateView();
        }

        public void ZoomReset()
        {
            m_Magnification = Magnification.FILL;
            m_Offset = Point.Empty;
            UpdateView();
        }

        public void Scroll(ScrollDirection direction, ScrollChange change)
        {
            Size view = ViewSize();
            int dx = change == ScrollChange.LARGE ? view.Width : SmallStep;
            int dy = change == ScrollChange.LARGE ? view.Height : SmallStep;
            switch (direction)
            {
                case ScrollDirection.LEFT: m_Offset.X -= dx; break;
                case ScrollDirection.RIGHT: m_Offset.X += dx; break;
                case ScrollDirection.UP: m_Offset.Y -= dy; break;
                case ScrollDirection.DOWN: m_Offset.Y += dy; break;
            }
            UpdateView();
        }

        /// <summary>The part of the control the picture is drawn in (without the scroll bars).</summary>
        private Size ViewSize()
        {
            return new Size(ClientSize.Width - (m_VScroll.Visible ? m_VScroll.Width : 0),
                            ClientSize.Height - (m_HScroll.Visible ? m_HScroll.Height : 0));
        }

        /// <summary>Keeps the scroll position inside the picture and shows the bars where it is larger
        /// than the view at 1:1.</summary>
        private void UpdateView()
        {
            bool actual = m_Image != null && m_Magnification == Magnification.ACTUAL;
            m_HScroll.Visible = m_EnableScrollbars && actual && m_Image.Width > ClientSize.Width;
            m_VScroll.Visible = m_EnableScrollbars && actual && m_Image.Height > ClientSize.Height;
            Size view = ViewSize();
            int maxX = actual ? Math.Max(0, m_Image.Width - view.Width) : 0;
            int maxY = actual ? Math.Max(0, m_Image.Height - view.Height) : 0;
            m_Offset = new Point(Math.Max(0, Math.Min(maxX, m_Offset.X)), Math.Max(0, Math.Min(maxY, m_Offset.Y)));
            SetBar(m_HScroll, maxX, view.Width, m_Offset.X);
            SetBar(m_VScroll, maxY, view.Height, m_Offset.Y);
            Invalidate();
        }

        private static void SetBar(ScrollBar bar, int max, int page, int value)
        {
            bar.Minimum = 0;
            bar.LargeChange = Math.Max(1, page);
            bar.SmallChange = SmallStep;
            bar.Maximum = max + bar.LargeChange - 1;
            bar.Value = value;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateView();
        }

        /// <summary>The arrows (with or without Shift) are the scroll keys, not focus moves.</summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & ~Keys.Shift)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            Size view = ViewSize();
            if (m_Image != null && view.Width > 0 && view.Height > 0)
            {
                Rectangle target;
                if (m_Magnification == Magnification.ACTUAL)
                {
                    // A picture smaller than the view is centred in it.
                    target = new Rectangle(Math.Max(0, (view.Width - m_Image.Width) / 2) - m_Offset.X,
                                           Math.Max(0, (view.Height - m_Image.Height) / 2) - m_Offset.Y, m_Image.Width, m_Image.Height);
                }
                else
                {
                    float scale = Math.Min((float)view.Width / m_Image.Width, (float)view.Height / m_Image.Height);
                    Size size = new Size((int)(m_Image.Width * scale), (int)(m_Image.Height * scale));
                    target = new Rectangle((view.Width - size.Width) / 2, (view.Height - size.Height) / 2, size.Width, size.Height);
                }
                e.Graphics.DrawImage(m_Image, target);
            }
            if (m_Status != null)
                TextRenderer.DrawText(e.Graphics, m_Status, Font, new Rectangle(Point.Empty, view), Color.White, TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_FrameTimer.Dispose();
                if (m_TriggerHooked)
                {
                    MiveRix.Embedded.Hardware.TriggerKey.Pressed -= OnTriggerPressed;
                    MiveRix.Embedded.Hardware.TriggerKey.Released -= OnTriggerReleased;
                }
                DropFrame();
                if (m_Scene != null)
                    m_Scene.Dispose();
                if (m_Image != null)
                    m_Image.Dispose();
                m_Scene = m_Image = null;
            }
            base.Dispose(disposing);
        }
    }
}
