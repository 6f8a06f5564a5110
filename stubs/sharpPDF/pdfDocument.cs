// Stand-in for the sharpPDF plug-in's pdfDocument: pages of images, written as a real PDF by PDFsharp.
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace sharpPDF
{
    public class pdfDocument
    {
        string title;
        string author;
        List<pdfPage> pages = new List<pdfPage>();

        /// <summary>
        /// The createOutlines argument is ignored here, so the PDF gets no outline (bookmarks),
        /// unlike sharpPDF, which builds one when it is true.
        /// </summary>
        public pdfDocument(string title, string author, bool createOutlines)
        {
            this.title = title;
            this.author = author;
        }

        public pdfPage addPage(int height, int width)
        {
            pdfPage page = new pdfPage(height, width);
            pages.Add(page);
            return page;
        }

        public void createPDF(string outputFile)
        {
            using (PdfDocument document = new PdfDocument())
            {
                document.Info.Title = title;
                document.Info.Author = author;
                foreach (pdfPage page in pages)
                {
                    PdfPage target = document.AddPage();
                    target.Width = XUnit.FromPoint(page.width);
                    target.Height = XUnit.FromPoint(page.height);
                    using (XGraphics graphics = XGraphics.FromPdfPage(target))
                    {
                        foreach (pdfPage.Image image in page.images)
                        {
                            using (MemoryStream stream = new MemoryStream(image.bytes))
                            using (XImage xImage = XImage.FromStream(stream))
                            {
                                // sharpPDF places images from the bottom left corner, PDFsharp from the top left.
                                graphics.DrawImage(xImage, image.x, page.height - image.y - image.height, image.width, image.height);
                            }
                        }
                    }
                }
                document.Save(outputFile);
            }
        }
    }
}
