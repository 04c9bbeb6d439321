namespace ShMSOffice
{
    /// <summary>
    /// The output a report goes to. The report forms name the same three choices in two ways:
    /// browser (CSVHTML), CSV (CSVA) and Excel (Cell).
    /// </summary>
    public enum ReportFormatTypes
    {
        rfmtExcel,
        rfmtCSV,
        rfmtBrowser,
        Cell = rfmtExcel,
        CSVA = rfmtCSV,
        CSVHTML = rfmtBrowser
    }

    /// <summary>
    /// The report format the user chose last; ClosedXML.showExcel writes its sheet in this format.
    /// </summary>
    public static class FennolioExcelApplication1
    {
        public static ReportFormatTypes mReportFormatType = ReportFormatTypes.rfmtExcel;
    }
}
