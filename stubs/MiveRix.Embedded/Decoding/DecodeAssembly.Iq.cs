// Stand-in for the image capture (IQ image) of the handheld's scanner SDK. A capture reads the next
// symbol (the next SCANNER_INPUT line, see ScannerInput) and answers with its data and an image cut
// from its picture, the third field of the line. The descriptor places the region in pixels of the
// picture: its centre is the picture's centre (where the symbol is) moved by OffsetX/OffsetY, its
// size is Width x Height; Resolution is the number of image pixels per picture pixel (at least 1);
// Format makes the image binary (black or white) or grayscale. Outside the picture the image is
// white. An SRAM capture cuts the picture of the symbol decoded last instead of reading another.
// A disabled symbology, no line left or a line without a picture gives s_NO_DECODE.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace MiveRix.Embedded.Decoding
{
    public partial class DecodeAssembly
    {
        public enum IqImageTypes { IQ565, SRAM }

        public enum IqImageFormats { Binary, Grayscale }

        public class IqImageDescriptors
        {
            public IqImageDescriptors()
            {
            }

            public IqImageDescriptors(int aspectRatio, int offsetX, int offsetY, int width, int height, int resolution, IqImageFormats format)
            {
                AspectRatio = aspectRatio;
                OffsetX = offsetX;
                OffsetY = offsetY;
                Width = width;
                Height = height;
                Resolution = resolution;
                Format = format;
            }

            public int AspectRatio { get; set; }
            public int OffsetX { get; set; }
            public int OffsetY { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public int Resolution { get; set; }
            public IqImageFormats Format { get; set; }
        }

        public delegate void IqImageEventHandler(object sender, IqImageEventArgs e);

        public event IqImageEventHandler IqImageEvent;

        public class IqImageEventArgs : EventArgs
        {
            internal IqImageEventArgs(ResultCodes resultCode, string message, Image iqImage)
            {
                ResultCode = resultCode;
                Message = message;
                IqImage = iqImage;
            }

            public ResultCodes ResultCode { get; private set; }
            public string Message { get; private set; }
            public Image IqImage { get; private set; }
        }

        private int m_IqCapture;                // number of the last capture; a cancel makes it stale

        /// <summary>Captures the IQ image of the next symbol (IQ565) or of the symbol read last (SRAM).</summary>
        public void CaptureIqImage(IqImageTypes type, IqImageDescriptors descriptor)
        {
            if (descriptor == null || descriptor.Width == 0 || descriptor.Height == 0)
                throw new DecodeException(ResultCodes.s_NO_DECODE, "The IQ image region is empty.");
            IqImageDescriptors region = new IqImageDescriptors(descriptor.AspectRatio, descriptor.OffsetX, descriptor.OffsetY,
                descriptor.Width, descriptor.Height, descriptor.Resolution, descriptor.Format);
            int capture = ++m_IqCapture;
            if (type == IqImageTypes.SRAM)
            {
                ScannerLine line = m_LastLine;
                SynchronizationContext context = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
                context.Post(delegate
                {
                    if (capture == m_IqCapture)
                        OnIqImage(line, region);
                }, null);
                return;
            }
            StartRead(delegate (ScannerLine line)
            {
                if (capture == m_IqCapture)
                    OnIqImage(line, region);
            });
        }

        public void CancelCaptureIqImage()
        {
            m_IqCapture++;
            CancelRead();
        }

        private void OnIqImage(ScannerLine line, IqImageDescriptors region)
        {
            Image iqImage = line != null ? CutIqImage(line, region) : null;
            IqImageEventArgs e = iqImage != null
                ? new IqImageEventArgs(ResultCodes.s_Success, line.Data, iqImage)
                : new IqImageEventArgs(ResultCodes.s_NO_DECODE, null, null);
            if (IqImageEvent != null)
                IqImageEvent(this, e);
        }

        /// <summary>The descriptor's region of the line's picture, or null when the line has no readable picture.</summary>
        internal static Bitmap CutIqImage(ScannerLine line, IqImageDescriptors region)
        {
            string path = line.PicturePath;
            if (path == null)
                return null;
            if (!File.Exists(path))
                return null;
            using (Bitmap scene = new Bitmap(path))
            {
                int scale = Math.Max(region.Resolution, 1);
                int width = Math.Abs(region.Width);
                int height = Math.Abs(region.Height);
                int left = scene.Width / 2 + region.OffsetX - width / 2;
                int top = scene.Height / 2 + region.OffsetY - height / 2;
                Bitmap iqImage = new Bitmap(width * scale, height * scale, PixelFormat.Format24bppRgb);
                for (int y = 0; y < iqImage.Height; y++)
                {
                    int sy = top + y / scale;
                    for (int x = 0; x < iqImage.Width; x++)
                    {
                        int sx = left + x / scale;
                        Color c = sx >= 0 && sy >= 0 && sx < scene.Width && sy < scene.Height ? scene.GetPixel(sx, sy) : Color.White;
                        int gray = (c.R * 299 + c.G * 587 + c.B * 114) / 1000;
                        if (region.Format == IqImageFormats.Binary)
                            gray = gray < 128 ? 0 : 255;
                        iqImage.SetPixel(x, y, Color.FromArgb(gray, gray, gray));
                    }
                }
                return iqImage;
            }
        }
    }
}
