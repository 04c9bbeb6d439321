/*
 * Builds a spreadsheet report in a ClosedXML workbook and opens it. Every cell, row, column,
 * merge, sort and page call acts on the sheet mSheet points at. The constructor sets mSheet to the
 * first sheet, and addSheet or setActiveSheet move it, so later calls write there. showExcel saves
 * the whole workbook as xlsx, but saves only the current sheet's used cells when CSV or browser
 * output was chosen in FennolioExcelApplication1.mReportFormatType.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using global::ClosedXML.Excel;
using JalvaVel;

namespace ShMSOffice
{
    /// <summary>
    /// A report sheet built cell by cell (rows and columns start at 1) and shown with showExcel.
    /// </summary>
    public class ClosedXML
    {
        public enum BorderSide
        {
            xlEdgeBottom
        }

        private readonly XLWorkbook mWorkbook = new XLWorkbook();
        private readonly string mTitle;
        /// <summary>
        /// The target of every cell, row, column and page call. It only changes through addSheet
        /// and setActiveSheet.
        /// </summary>
        private IXLWorksheet mSheet;

        public ClosedXML(string pTitle)
        {
            mTitle = pTitle;
            // Only the sheet name is cleaned by getSheetName. mTitle keeps the full title for the
            // file name and the HTML title.
            mSheet = mWorkbook.Worksheets.Add(getSheetName(pTitle));
        }

        public int LastCol
        {
            // LastColumnUsed gives null on a sheet with nothing used, so the result is then 0.
            get { return mSheet.LastColumnUsed()?.ColumnNumber() ?? 0; }
        }

        /// <summary>
        /// Writes the title in bold on the first row and returns the row to go on at, leaving one
        /// row free.
        /// </summary>
        public int setHeader(string pHeader)
        {
            mSheet.Cell(1, 1).Value = pHeader;
            mSheet.Cell(1, 1).Style.Font.Bold = true;
            mSheet.Cell(1, 1).Style.Font.FontSize = 14;
            // Row 1 holds the title and row 2 stays blank, so the caller goes on at row 3.
            return 3;
        }

        public void addSheet(string pName)
        {
            mSheet = mWorkbook.Worksheets.Add(getSheetName(pName));
        }

        public void setActiveSheet(int pIndex)
        {
            // ClosedXML counts sheets by position from 1, so 1 is the first sheet.
            mSheet = mWorkbook.Worksheet(pIndex);
            mSheet.SetTabActive();
        }

        public void setActiveSheetName(string pName)
        {
            mSheet.Name = getSheetName(pName);
        }

        public void setCellValue(int pRow, int pCol, object pValue)
        {
            IXLCell cell = mSheet.Cell(pRow, pCol);

            // Cases are tried in order. Decimal is also IConvertible, so it must be caught before
            // the numeric case to keep its own type.
            switch (pValue)
            {
                case null:
                    cell.Value = Blank.Value;
                    break;
                case string s:
                    cell.Value = s;
                    break;
                case DateTime d:
                    cell.Value = d;
                    break;
                case bool b:
                    cell.Value = b;
                    break;
                case decimal m:
                    cell.Value = m;
                    break;
                // TypeCode values SByte through Double cover the integer and floating types. Char
                // and Boolean fall outside this range, as do Decimal and DateTime. An enum reports
                // its underlying type, so an Int32 enum is written as its number, while a char 'A'
                // falls to the text case.
                case IConvertible c when c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.Double:
                    cell.Value = c.ToDouble(null);
                    break;
                default:
                    // Any other object, such as a Guid, is stored as its ToString text.
                    cell.Value = pValue.ToString();
                    break;
            }
        }

        public void setCellFormula1(int pRow, int pCol, string pFormula)
        {
            mSheet.Cell(pRow, pCol).FormulaA1 = pFormula;
        }

        /// <summary>
        /// The A1 name of a cell, such as C12 for row 12, column 3.
        /// </summary>
        public string getCellName(int pRow, int pCol)
        {
            return mSheet.Cell(pRow, pCol).Address.ToString();
        }

        public string getCurrencyFormat()
        {
            return getCurrencyFormat(SdlCache.ActiveVenueCurrencySymbol);
        }

        public string getCurrencyFormat(string pSymbol)
        {
            // For symbol R the format is "R"#,##0.00, which shows 1234.5 as R1,234.50. The quotes
            // make Excel show the symbol literally.
            return "\"" + pSymbol + "\"#,##0.00";
        }

        public string getCurrencyFormatCommaNoDecimals()
        {
            // The same format without decimals, so Excel shows 1234.5 as R1,235.
            return "\"" + SdlCache.ActiveVenueCurrencySymbol + "\"#,##0";
        }

        public void setCellFormat(int pRow, int pCol, string pFormat)
        {
            mSheet.Cell(pRow, pCol).Style.NumberFormat.Format = pFormat;
        }

        public void setCellFormatText(int pRow, int pCol)
        {
            // "@" is Excel's text number format.
            setCellFormat(pRow, pCol, "@");
        }

        public void setColFormat(int pCol, string pFormat)
        {
            mSheet.Column(pCol).Style.NumberFormat.Format = pFormat;
        }

        public void setColFormatText(int pCol)
        {
            setColFormat(pCol, "@");
        }

        public void setRowFormat(int pRow, string pFormat)
        {
            mSheet.Row(pRow).Style.NumberFormat.Format = pFormat;
        }

        public void setRowFormatText(int pRow)
        {
            setRowFormat(pRow, "@");
        }

        public void setCellAlignment(int pRow, int pCol, HorizontalAlignment pAlign)
        {
            // getAlignment maps only Right and Center; any other HorizontalAlignment becomes Left.
            mSheet.Cell(pRow, pCol).Style.Alignment.Horizontal = getAlignment(pAlign);
        }

        public void setColAlignment(int pCol, HorizontalAlignment pAlign)
        {
            mSheet.Column(pCol).Style.Alignment.Horizontal = getAlignment(pAlign);
        }

        public void setCellColor(int pRow, int pCol, Color pColor)
        {
            mSheet.Cell(pRow, pCol).Style.Fill.BackgroundColor = XLColor.FromArgb(pColor.ToArgb());
        }

        public void setCellFontColor(int pRow, int pCol, Color pColor)
        {
            mSheet.Cell(pRow, pCol).Style.Font.FontColor = XLColor.FromArgb(pColor.ToArgb());
        }

        public void setRowFontColor(int pRow, Color pColor)
        {
            mSheet.Row(pRow).Style.Font.FontColor = XLColor.FromArgb(pColor.ToArgb());
        }

        public void setRowFontBold(int pRow)
        {
            mSheet.Row(pRow).Style.Font.Bold = true;
        }

        public void setRowFontSize(int pRow, int pSize)
        {
            mSheet.Row(pRow).Style.Font.FontSize = pSize;
        }

        public void setColFontBold(int pCol)
        {
            mSheet.Column(pCol).Style.Font.Bold = true;
        }

        public void setColFontSize(int pCol, int pSize)
        {
            mSheet.Column(pCol).Style.Font.FontSize = pSize;
        }

        public void setColWidth(int pCol, double pWidth)
        {
            mSheet.Column(pCol).Width = pWidth;
        }

        public void setColHidden(int pCol)
        {
            mSheet.Column(pCol).Hide();
        }

        public void mergeAndCenter(int pRow1, int pCol1, int pRow2, int pCol2)
        {
            IXLRange range = mSheet.Range(pRow1, pCol1, pRow2, pCol2);
            range.Merge();
            range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
        }

        public void group(int pStartRow, int pEndRow)
        {
            // The rows become one outline group that can be collapsed in Excel.
            mSheet.Rows(pStartRow, pEndRow).Group();
        }

        public void setBordersThin(int pRow1, int pCol1, int pRow2, int pCol2, Color pColor, BorderSide pSide)
        {
            IXLRange range = mSheet.Range(pRow1, pCol1, pRow2, pCol2);
            // Only a thin bottom border under the range's last row is drawn, across all of its
            // columns. For example, (3,1,10,5) underlines A10:E10.
            range.LastRow().Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            range.LastRow().Style.Border.BottomBorderColor = XLColor.FromArgb(pColor.ToArgb());
        }

        /// <summary>
        /// Sorts the rows of the range by the values in column pSortCol.
        /// </summary>
        public void Sort(int pRow1, int pCol1, int pRow2, int pCol2, int pSortCol, bool pAscending)
        {
            // Range.Sort counts columns from the range's own first column. With pCol1 = 2 and
            // pSortCol = 4, it sorts on the range's third column. Every row of the range moves, so
            // a header row must lie outside it.
            mSheet.Range(pRow1, pCol1, pRow2, pCol2).Sort(pSortCol - pCol1 + 1, pAscending ? XLSortOrder.Ascending : XLSortOrder.Descending);
        }

        public void setPageOrientation(bool pLandscape)
        {
            mSheet.PageSetup.PageOrientation = pLandscape ? XLPageOrientation.Landscape : XLPageOrientation.Portrait;
        }

        public void FitToPage()
        {
            // The sheet prints one page wide, with no limit on the page count downward.
            mSheet.PageSetup.FitToPages(1, 0);
        }

        /// <summary>
        /// Saves the report in the temp folder, as a workbook, or as the active sheet in CSV or as an
        /// HTML table when that report format was chosen, and opens it.
        /// </summary>
        public void showExcel()
        {
            // Characters not allowed in file names are removed from the title. A report with the
            // same title replaces the earlier file in the temp folder.
            string path = Path.Combine(Path.GetTempPath(), string.Concat(mTitle.Split(Path.GetInvalidFileNameChars())));

            switch (FennolioExcelApplication1.mReportFormatType)
            {
                case ReportFormatTypes.rfmtCSV:
                    path += ".csv";
                    // Every value is quoted with inner quotes doubled, so He said "hi" becomes "He
                    // said ""hi""". Rows are joined by CRLF. The values are the formatted strings,
                    // so currency cells keep their symbol.
                    File.WriteAllText(path, string.Join("\r\n", getRows().Select(r => string.Join(",", r.Select(v => "\"" + v.Replace("\"", "\"\"") + "\"")))));
                    break;
                case ReportFormatTypes.rfmtBrowser:
                    path += ".html";
                    // The title and each cell are HTML-encoded, so text such as < in a cell stays
                    // text.
                    StringBuilder html = new StringBuilder("<html><head><title>" + WebUtility.HtmlEncode(mTitle) + "</title></head><body><table>");
                    foreach (string[] row in getRows())
                    {
                        html.Append("<tr>" + string.Concat(row.Select(v => "<td>" + WebUtility.HtmlEncode(v) + "</td>")) + "</tr>");
                    }
                    File.WriteAllText(path, html.Append("</table></body></html>").ToString());
                    break;
                default:
                    path += ".xlsx";
                    mWorkbook.SaveAs(path);
                    break;
            }

            // Opening a file path starts the program registered for its extension.
            Process.Start(path);
        }

        private string[][] getRows()
        {
            // An empty sheet gives no rows, so CSV output is an empty file and HTML output an
            // empty table.
            IXLRange used = mSheet.RangeUsed();

            if (used == null)
            {
                return new string[0][];
            }

            // Rows start at row 1 and columns at column 1, padded out to the last used column.
            // With used cells in B2:D4, this gives 4 rows of 4 values, and row 1 is all empty
            // strings.
            int lastCol = used.LastColumn().ColumnNumber();
            return mSheet.Rows(1, used.LastRow().RowNumber())
                .Select(r => Enumerable.Range(1, lastCol).Select(c => r.Cell(c).GetFormattedString()).ToArray()).ToArray();
        }

        private static XLAlignmentHorizontalValues getAlignment(HorizontalAlignment pAlign)
        {
            return pAlign == HorizontalAlignment.Right ? XLAlignmentHorizontalValues.Right
                : pAlign == HorizontalAlignment.Center ? XLAlignmentHorizontalValues.Center
                : XLAlignmentHorizontalValues.Left;
        }

        /// <summary>
        /// Sheet names hold at most 31 characters and none of : \ / ? * [ ].
        /// </summary>
        private static string getSheetName(string pName)
        {
            // Forbidden characters are dropped and not replaced, so "Sales: Q1/Q2" becomes "Sales
            // Q1Q2". Trimming happens before the cut to 31 characters.
            string name = string.Concat(pName.Split(':', '\\', '/', '?', '*', '[', ']')).Trim();
            return name.Length > 31 ? name.Substring(0, 31) : name;
        }
    }
}
