// Stand-in for the signature pad control of the handheld's SDK. A real pad drawn with the mouse:
// strokes in PenColor/PenWidth, a border, a horizontal signature line, a sign prompt above it
// and the overlay text below it. It saves what it shows as JPG, PNG or BMP, and its strokes as
// a plain text vector file (one stroke a line, "x,y" points separated by blanks).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace MiveRix.Embedded.SignatureUserControl
{
    public class SignatureControl : Control
    {
        // The values follow the form's own ImageTypes { jpg, png, bmp }, which it casts to this.
        public enum ImgFormat { Jpg = 0, Png = 1, Bmp = 2 }

        private const string m_Prompt = "X";
        private const int m_Margin = 8;

        private readonly List<List<Point>> m_Strokes = new List<List<Point>>();
        private List<Point> m_Stroke;

        private bool m_HorizLineVisible = true;
        private bool m_ShowOverlayText = true;
        private bool m_PromptShowAlways;
        private int m_PenWidth = 2;
        private string m_OverlayText = string.Empty;
        private Color m_PenColor = Color.Black;
        private Color m_BorderColor = Color.Black;
        private int m_BorderWidth = 1;
        private Point m_HorizLineLocation = new Point(-1, -1);
        private Size m_HorizLineSize = new Size(-1, 2);
        private Font m_PromptFont;
        private Point m_PromptLocation = new Point(-1, -1);

        public SignatureControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        #region Properties
        public bool HorizLineVisible
        {
            get { return m_HorizLineVisible; }
            set { m_HorizLineVisible = value; Invalidate(); }
        }

        public bool ShowOverlayText
        {
            get { return m_ShowOverlayText; }
            set { m_ShowOverlayText = value; Invalidate(); }
        }

        /// <summary>When false the prompt shows only while nothing is signed.</summary>
        public bool PromptShowAlways
        {
            get { return m_PromptShowAlways; }
            set { m_PromptShowAlways = value; Invalidate(); }
        }

        public int PenWidth
        {
            get { return m_PenWidth; }
            set { m_PenWidth = value; Invalidate(); }
        }

        public string OverlayText
        {
            get { return m_OverlayText; }
            set { m_OverlayText = value; Invalidate(); }
        }

        public Color PenColor
        {
            get { return m_PenColor; }
            set { m_PenColor = value; Invalidate(); }
        }

        public Color BorderColor
        {
            get { return m_BorderColor; }
            set { m_BorderColor = value; Invalidate(); }
        }

        public int BorderWidth
        {
            get { return m_BorderWidth; }
            set { m_BorderWidth = value; Invalidate(); }
        }

        /// <summary>Left end of the line; -1 in a coordinate places it automatically.</summary>
        public Point HorizLineLocation
        {
            get { return m_HorizLineLocation; }
            set { m_HorizLineLocation = value; Invalidate(); }
        }

        /// <summary>A width of -1 runs the line to the right margin.</summary>
        public Size HorizLineSize
        {
            get { return m_HorizLineSize; }
            set { m_HorizLineSize = value; Invalidate(); }
        }

        public Font PromptFont
        {
            get { return m_PromptFont ?? Font; }
            set { m_PromptFont = value; Invalidate(); }
        }

        /// <summary>-1 in a coordinate places the prompt just above the left end of the line.</summary>
        public Point PromptLocation
        {
            get { return m_PromptLocation; }
            set { m_PromptLocation = value; Invalidate(); }
        }

        public bool IsValid
        {
            get { return m_Strokes.Count > 0; }
        }
        #endregion

        #region Methods
        public void Clear()
        {
            m_Strokes.Clear();
            m_Stroke = null;
            Invalidate();
        }

        /// <returns>0 when the file was written, 1 when it could not be.</returns>
        public int SaveImage(string file, ImgFormat fmt, int quality)
        {
            try
            {
                using (Bitmap bmp = new Bitmap(Width, Height))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                        Draw(g);
                    // A FileStream, so the device paths map as the program's other files do.
                    using (FileStream fs = new FileStream(file, FileMode.Create))
                    {
                        if (fmt == ImgFormat.Jpg)
                        {
                            EncoderParameters ep = new EncoderParameters(1);
                            ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                            bmp.Save(fs, Codec(ImageFormat.Jpeg), ep);
                        }
                        else
                            bmp.Save(fs, fmt == ImgFormat.Png ? ImageFormat.Png : ImageFormat.Bmp);
                    }
                }
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        public void SaveVector(string file)
        {
            using (StreamWriter sw = new StreamWriter(file))
            {
                foreach (List<Point> stroke in m_Strokes)
                {
                    List<string> pts = new List<string>();
                    foreach (Point p in stroke)
                        pts.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1}", p.X, p.Y));
                    sw.WriteLine(string.Join(" ", pts.ToArray()));
                }
            }
        }

        public void LoadVector(string file)
        {
            List<List<Point>> strokes = new List<List<Point>>();
            foreach (string line in File.ReadAllLines(file))
            {
                List<Point> stroke = new List<Point>();
                foreach (string pt in line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] xy = pt.Split(',');
                    if (xy.Length != 2)
                        throw new FormatException("Invalid vector point: " + pt);
                    stroke.Add(new Point(int.Parse(xy[0], CultureInfo.InvariantCulture), int.Parse(xy[1], CultureInfo.InvariantCulture)));
                }
                if (stroke.Count > 0)
                    strokes.Add(stroke);
            }
            m_Strokes.Clear();
            m_Strokes.AddRange(strokes);
            Invalidate();
        }
        #endregion

        #region Drawing
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (e.Button != MouseButtons.Left)
                return;
            m_Stroke = new List<Point>();
            m_Stroke.Add(e.Location);
            m_Strokes.Add(m_Stroke);
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_Stroke == null || m_Stroke[m_Stroke.Count - 1] == e.Location)
                return;
            m_Stroke.Add(e.Location);
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            m_Stroke = null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Draw(e.Graphics);
            base.OnPaint(e);
        }

        private void Draw(Graphics g)
        {
            g.Clear(BackColor);

            Rectangle line = new Rectangle(
                m_HorizLineLocation.X < 0 ? m_Margin : m_HorizLineLocation.X,
                m_HorizLineLocation.Y < 0 ? Height * 3 / 4 : m_HorizLineLocation.Y, 0,
                m_HorizLineSize.Height < 0 ? 1 : m_HorizLineSize.Height);
            line.Width = m_HorizLineSize.Width < 0 ? Width - m_Margin - line.X : m_HorizLineSize.Width;

            if (m_HorizLineVisible)
                using (SolidBrush b = new SolidBrush(ForeColor))
                    g.FillRectangle(b, line);

            using (SolidBrush b = new SolidBrush(ForeColor))
            {
                if (m_PromptShowAlways || !IsValid)
                {
                    SizeF sz = g.MeasureString(m_Prompt, PromptFont);
                    g.DrawString(m_Prompt, PromptFont, b,
                        m_PromptLocation.X < 0 ? line.X : m_PromptLocation.X,
                        m_PromptLocation.Y < 0 ? line.Y - sz.Height - 1 : m_PromptLocation.Y);
                }
                if (m_ShowOverlayText && !string.IsNullOrEmpty(m_OverlayText))
                    g.DrawString(m_OverlayText, Font, b, line.X, line.Bottom + 2);
            }

            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen pen = new Pen(m_PenColor, m_PenWidth))
            {
                pen.StartCap = pen.EndCap = LineCap.Round;
                pen.LineJoin = LineJoin.Round;
                foreach (List<Point> stroke in m_Strokes)
                {
                    if (stroke.Count > 1)
                        g.DrawLines(pen, stroke.ToArray());
                    else
                        using (SolidBrush b = new SolidBrush(m_PenColor))
                            g.FillEllipse(b, stroke[0].X - m_PenWidth / 2f, stroke[0].Y - m_PenWidth / 2f, m_PenWidth, m_PenWidth);
                }
            }
            g.SmoothingMode = SmoothingMode.None;

            if (m_BorderWidth > 0)
                using (Pen pen = new Pen(m_BorderColor, m_BorderWidth))
                {
                    pen.Alignment = PenAlignment.Inset;
                    g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                }
        }

        private static ImageCodecInfo Codec(ImageFormat format)
        {
            foreach (ImageCodecInfo c in ImageCodecInfo.GetImageEncoders())
                if (c.FormatID == format.Guid)
                    return c;
            return null;
        }
        #endregion
    }
}
