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
            string budget = "(SELECT SUM(B.Amount) FROM SdlBudgets B (NOLOCK) WHERE B.YearVal=YEAR(T.DateEffective) AND B.MonthVal=MONTH(T.DateEffective) AND (@TypeID <= 0 OR B.TypeID=@TypeID))";
            string from = " FROM SdTransactions T (NOLOCK) WHERE T.VenueID=@VenueID AND T.Cancel_TransactionID IS NULL AND T.PaymentTypeID IS NULL AND T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate";

            if (mReportName == ReportName.DailyRevenueVSBudget)
                return "SELECT CAST(T.DateEffective AS DATE) AS Day,SUM(T.Amount) AS Revenue,MAX(" + budget + ") / DAY(EOMONTH(MAX(T.DateEffective))) AS Budget" +
                    from + " GROUP BY CAST(T.DateEffective AS DATE) ORDER BY Day";

            return "SELECT YEAR(T.DateEffective) AS Year,MONTH(T.DateEffective) AS Month,SUM(T.Amount) AS Revenue,MAX(" + budget + ") AS Budget" +
                from + " GROUP BY YEAR(T.DateEffective),MONTH(T.DateEffective) ORDER BY Year,Month";
        }
    }
}
