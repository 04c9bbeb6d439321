// Stand-in for the sharpPDF library (pdfDocument), which no registry serves: only the members that
// ShMSOffice calls. The PDF itself is written by the served PDFsharp package.
using System.Collections.Generic;
using sharpPDF.Enumerators;
using sharpPDF.Fonts;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace sharpPDF
{
    /// <summary>
    /// A document of pages. Pages draw straight into their PDFsharp page; createPDF saves the file.
    /// </summary>
    public class pdfDocument
    {
        private readonly PdfDocument mPdf = new PdfDocument();
        private readonly List<pdfPage> mPages = new List<pdfPage>();
        private readonly Dictionary<string, pdfImageReference> mImages = new Dictionary<string, pdfImageReference>();

        static pdfDocument()
        {
            SystemFontResolver.Register();
        }

        public pdfDocument(string title, string author)
        {
            mPdf.Info.Title = title;
            mPdf.Info.Author = author;
        }

        public pdfPage addPage(predefinedPageSize pageSize)
        {
            PdfPage page = mPdf.AddPage();
            page.Width = XUnit.FromPoint(595);
            page.Height = XUnit.FromPoint(842);
            pdfPage result = new pdfPage(page);
            mPages.Add(result);
            return result;
        }

        public pdfAbstractFont getFontReference(predefinedFont font)
        {
            return new pdfStandardFont(font);
        }

        public void addImageReference(string imagePath, string imageName)
        {
            mImages[imageName] = new pdfImageReference(XImage.FromFile(imagePath));
        }

        public pdfImageReference getImageReference(string imageName)
        {
            return mImages[imageName];
        }

        public void createPDF(string outputFile)
        {
            foreach (pdfPage page in mPages)
            {
                page.close();
            }

            mPdf.Save(outputFile);
        }
    }

    public class pdfImageReference
    {
        internal readonly XImage Image;

        internal pdfImageReference(XImage image)
        {
            Image = image;
        }
    }
}
