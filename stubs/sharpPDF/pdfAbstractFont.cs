// Stand-in for the sharpPDF library (sharpPDF.Fonts): the font references that ShMSOffice takes
// from pdfDocument.getFontReference, drawn with PDFsharp fonts.
using sharpPDF.Enumerators;
using PdfSharp.Drawing;

namespace sharpPDF.Fonts
{
    public abstract class pdfAbstractFont
    {
        internal abstract XFont getFont(int fontSize);
    }

    internal class pdfStandardFont : pdfAbstractFont
    {
        private readonly XFontStyleEx mStyle;

        internal pdfStandardFont(predefinedFont font)
        {
            mStyle = font == predefinedFont.PDF_ARIAL_BOLD ? XFontStyleEx.Bold
                : font == predefinedFont.PDF_ARIAL_ITALIC ? XFontStyleEx.Italic
                : XFontStyleEx.Regular;
        }

        internal override XFont getFont(int fontSize)
        {
            return new XFont("Arial", fontSize, mStyle);
        }
    }
}
