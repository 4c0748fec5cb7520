// Stand-in for the imager SDK's event and error types: the frame handed to preview listeners,
// the imager's own exception and the picture formats that files are saved and loaded in.
using System;
using System.Drawing;

namespace MiveRix.Embedded.Imaging
{
    public class ImageEventArgs : EventArgs
    {
        private readonly Image m_Image;

        public ImageEventArgs(Image image)
        {
            m_Image = image;
        }

        /// <summary>The frame the imager has just taken.</summary>
        public Image Image
        {
            get { return m_Image; }
        }
    }

    public class ImageException : Exception
    {
        public ImageException(string message)
            : base(message)
        {
        }
    }
}

namespace MiveRix.Embedded.Imaging.ImageAssembly
{
    public enum ImageFormats { Bmp, Jpeg, Png }
}
