// Stand-in for the sharpPDF plug-in's pdfPage: its size in points and the JPEG images put on it.
using System.Collections.Generic;

namespace sharpPDF
{
    public class pdfPage
    {
        internal class Image
        {
            public byte[] bytes;
            public int width, height, x, y;
        }

        internal int height;
        internal int width;
        internal List<Image> images = new List<Image>();

        internal pdfPage(int height, int width)
        {
            this.height = height;
            this.width = width;
        }

        public void newAddImage(byte[] jpegBytes, int width, int height, int x, int y)
        {
            images.Add(new Image { bytes = jpegBytes, width = width, height = height, x = x, y = y });
        }
    }
}
