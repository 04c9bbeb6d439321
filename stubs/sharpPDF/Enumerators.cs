// Stand-in for the sharpPDF library (sharpPDF.Enumerators): only the values that ShMSOffice uses.
namespace sharpPDF.Enumerators
{
    public enum predefinedPageSize
    {
        PDF_A4
    }

    public enum predefinedFont
    {
        PDF_ARIAL,
        PDF_ARIAL_BOLD,
        PDF_ARIAL_ITALIC
    }

    public enum predefinedAlignment
    {
        ALIGN_LEFT,
        ALIGN_CENTER,
        ALIGN_RIGHT
    }

    public enum predefinedVerticalAlignment
    {
        VALIGN_TOP
    }
}
