// Stand-in for the sharpPDF library (sharpPDF.Tables): only the members that ShMSOffice calls. A
// table holds column definitions and rows; pdfPage.addTable draws it.
using System.Collections.Generic;
using sharpPDF.Enumerators;
using sharpPDF.Fonts;

namespace sharpPDF.Tables
{
    public class pdfTableStyle
    {
        public pdfTableStyle(pdfAbstractFont font, int fontSize, pdfColor fontColor, pdfColor bgColor)
        {
            this.font = font;
            this.fontSize = fontSize;
            this.fontColor = fontColor;
            this.bgColor = bgColor;
        }

        public pdfAbstractFont font { get; }
        public int fontSize { get; }
        public pdfColor fontColor { get; }
        public pdfColor bgColor { get; }
    }

    /// <summary>
    /// A column of the table header, or one cell of a row.
    /// </summary>
    public class pdfTableColumn
    {
        internal class TextElement
        {
            internal string Text;
            internal pdfAbstractFont Font;
            internal int FontSize;
            internal pdfColor Color;
        }

        internal readonly List<TextElement> Texts = new List<TextElement>();

        internal pdfTableColumn(int width, predefinedAlignment align, predefinedVerticalAlignment vAlign)
        {
            columnWidth = width;
            columnAlign = align;
            columnVerticalAlign = vAlign;
        }

        public int columnWidth { get; }
        public predefinedAlignment columnAlign { get; set; }
        public predefinedVerticalAlignment columnVerticalAlign { get; }

        public void addText(string text, pdfAbstractFont font, int fontSize)
        {
            addText(text, font, fontSize, null);
        }

        public void addText(string text, pdfAbstractFont font, int fontSize, pdfColor color)
        {
            Texts.Add(new TextElement { Text = text, Font = font, FontSize = fontSize, Color = color });
        }
    }

    public class pdfTableHeader
    {
        private readonly List<pdfTableColumn> mColumns = new List<pdfTableColumn>();

        internal pdfTableHeader(pdfTableStyle style)
        {
            rowStyle = style;
        }

        public pdfTableStyle rowStyle { get; }
        public int columnsCount { get { return mColumns.Count; } }
        public pdfTableColumn this[int index] { get { return mColumns[index]; } }

        public void addColumn(int width, predefinedAlignment align, predefinedVerticalAlignment vAlign)
        {
            mColumns.Add(new pdfTableColumn(width, align, vAlign));
        }
    }

    public class pdfTableRow
    {
        private readonly pdfTableColumn[] mCells;

        internal pdfTableRow(pdfTableHeader header)
        {
            mCells = new pdfTableColumn[header.columnsCount];

            for (int i = 0; i < mCells.Length; i++)
            {
                mCells[i] = new pdfTableColumn(header[i].columnWidth, header[i].columnAlign, header[i].columnVerticalAlign);
            }
        }

        public int rowHeight { get; set; }
        public pdfTableColumn this[int index] { get { return mCells[index]; } }
    }

    public class pdfTable
    {
        private readonly List<pdfTableRow> mRows = new List<pdfTableRow>();

        public pdfTable(pdfDocument document, int borderSize, pdfColor borderColor, int cellpadding, pdfTableStyle headerStyle, pdfTableStyle rowStyle)
        {
            this.borderSize = borderSize;
            this.borderColor = borderColor;
            this.cellpadding = cellpadding;
            this.rowStyle = rowStyle;
            tableHeader = new pdfTableHeader(headerStyle);
        }

        public int borderSize { get; }
        public pdfColor borderColor { get; }
        public int cellpadding { get; }
        public pdfTableStyle rowStyle { get; }
        public pdfTableHeader tableHeader { get; }
        public int coordX { get; set; }
        public int coordY { get; set; }
        public int rowsCount { get { return mRows.Count; } }
        public pdfTableRow this[int index] { get { return mRows[index]; } }

        public pdfTableRow createRow()
        {
            return new pdfTableRow(tableHeader);
        }

        public void addRow(pdfTableRow row)
        {
            mRows.Add(row);
        }
    }
}
