namespace ZenviDex
{
    /// <summary>
    /// The month ends run in the chosen range, with their opening and closing balances.
    /// </summary>
    public class SuhMonthEndReport : ReportGridForm
    {
        public SuhMonthEndReport() : base("Month End Summary")
        {
        }

        protected override string GetSql()
        {
            return "SELECT M.MonthEndID,M.MonthEndDate,M.DateCreated," + UserName("M.UserID") + " AS UserName,M.OpenBalance,M.CloseBalance," +
                "(SELECT SUM(T.Amount) FROM SdTransactions T (NOLOCK) WHERE T.VenueID=@VenueID AND T.MonthEndID=M.MonthEndID) AS Movement " +
                "FROM SdlMonthEnds M (NOLOCK) WHERE M.MonthEndDate >= @StartDate AND M.MonthEndDate <= @EndDate ORDER BY M.MonthEndDate";
        }
    }
}
