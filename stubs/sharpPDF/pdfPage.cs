// Stand-in for the sharpPDF library (pdfPage): only the members that ShMSOffice calls. Coordinates
// are sharpPDF's: points, with y running up from the bottom of the page; drawing goes to PDFsharp.
using sharpPDF.Enumerators;
using sharpPDF.Fonts;
using sharpPDF.Tables;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace sharpPDF
{
    public class pdfPage
    {
        private readonly XGraphics mGfx;
        private readonly double mHeight;

        internal pdfPage(PdfPage page)
        {
            mGfx = XGraphics.FromPdfPage(page);
            mHeight = page.Height.Point;
            width = (int)page.Width.Point;
        }

        public int width { get; }

        public void addText(string text, int x, int y, pdfAbstractFont font, int fontSize, pdfColor color)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            mGfx.DrawString(text, font.getFont(fontSize), new XSolidBrush(color.Color), x, mHeight - y, XStringFormats.BaseLineLeft);
        }

        public void drawLine(int x1, int y1, int x2, int y2)
        {
            mGfx.DrawLine(XPens.Black, x1, mHeight - y1, x2, mHeight - y2);
        }

        /// <summary>
        /// (x, y) is the lower left corner of the image.
        /// </summary>
        public void addImage(pdfImageReference image, int x, int y, int height, int width)
        {
            mGfx.DrawImage(image.Image, x, mHeight - y - height, width, height);
        }

        /// <summary>
        /// The table's top left corner is (coordX, coordY); rows run down the page, each cell's
        /// texts stacked from the top, aligned as its column says.
        /// </summary>
        public void addTable(pdfTable table)
        {
            double top = mHeight - table.coordY;

            for (int r = 0; r < table.rowsCount; r++)
            {
                pdfTableRow row = table[r];
                double left = table.coordX;

                for (int c = 0; c < table.tableHeader.columnsCount; c++)
                {
                    int colWidth = table.tableHeader[c].columnWidth;
                    pdfTableColumn cell = row[c];

                    if (table.borderSize > 0)
                    {
                        mGfx.DrawRectangle(new XPen(table.borderColor.Color, table.borderSize), left, top, colWidth, row.rowHeight);
                    }

                    double baseLine = top + table.cellpadding;

                    foreach (pdfTableColumn.TextElement element in cell.Texts)
                    {
                        XFont font = element.Font.getFont(element.FontSize);
                        baseLine += element.FontSize;

                        if (string.IsNullOrEmpty(element.Text))
                        {
                            continue;
                        }

                        double textX = left + table.cellpadding;
                        double textWidth = mGfx.MeasureString(element.Text, font).Width;

                        if (cell.columnAlign == predefinedAlignment.ALIGN_CENTER)
                        {
                            textX = left + (colWidth - textWidth) / 2;
                        }
                        else if (cell.columnAlign == predefinedAlignment.ALIGN_RIGHT)
                        {
                            textX = left + colWidth - table.cellpadding - textWidth;
                        }

                        pdfColor color = element.Color ?? (table.rowStyle ?? table.tableHeader.rowStyle)?.fontColor;
                        XBrush brush = color == null ? XBrushes.Black : new XSolidBrush(color.Color);

                        mGfx.DrawString(element.Text, font, brush, textX, baseLine, XStringFormats.BaseLineLeft);
                    }

                    left += colWidth;
                }

                top += row.rowHeight;
            }
        }

        internal void close()
        {
            mGfx.Dispose();
        }
    }
}
