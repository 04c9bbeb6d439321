namespace ZenviDex
{
    /// <summary>
    /// Revenue against the budget (SdlBudgets) per month of the chosen range, or per day against
    /// the month's budget spread over its days. A budget type above zero limits the budget lines.
    /// </summary>
    public class SuhRevenueVSBudget : ReportGridForm
    {
        public enum ReportName { RevenueCompareBudget, DailyRevenueVSBudget }

        private ReportName mReportName;
        private int mBudgetTypeID;

        public SuhRevenueVSBudget(ReportName pReportName, int pBudgetTypeID) : base("Revenue vs Budget")
        {
            mReportName = pReportName;
            mBudgetTypeID = pBudgetTypeID;
        }

        protected override string GetSql()
        {
            AddParam("@TypeID", System.Data.SqlDbType.Int, mBudgetTypeID);
            string budget = "(SELECT SUM(B.Amount) FROM SdlBudgets B (NOLOCK) WHERE B.YearVal=X.Year AND B.MonthVal=X.Month AND (@TypeID <= 0 OR B.TypeID=@TypeID))";
            string records = "SELECT CAST(T.DateEffective AS DATE) AS Day,YEAR(T.DateEffective) AS Year,MONTH(T.DateEffective) AS Month,T.Amount FROM SdTransactions T (NOLOCK) " +
                "WHERE T.VenueID=@VenueID AND T.Cancel_TransactionID IS NULL AND T.PaymentTypeID IS NULL AND T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate";

            // The month's budget, spread evenly over its days for the daily report.
            if (mReportName == ReportName.DailyRevenueVSBudget)
                return GroupBy(records, "Day,Year,Month", "SUM(Amount) AS Revenue," + budget + " / DAY(EOMONTH(X.Day)) AS Budget", "Day");

            return GroupBy(records, "Year,Month", "SUM(Amount) AS Revenue," + budget + " AS Budget", "Year,Month");
        }
    }
}
