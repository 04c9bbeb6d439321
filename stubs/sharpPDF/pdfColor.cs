// Stand-in for the sharpPDF library (pdfColor): only the members that ShMSOffice calls.
using PdfSharp.Drawing;

namespace sharpPDF
{
    public class pdfColor
    {
        internal readonly XColor Color;

        public pdfColor(int red, int green, int blue)
        {
            Color = XColor.FromArgb(red, green, blue);
        }
    }
}
