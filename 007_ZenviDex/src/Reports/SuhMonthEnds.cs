using JalvaVel.LordaliaWCF;

namespace ZenviDex
{
    /// <summary>
    /// Month end reports over the transactions of the month ends in the chosen range: balances and
    /// movement per debtor account, income per product type, cash flow per payment type, and the
    /// summaries per account, group and trial balance line.
    /// </summary>
    public class SuhMonthEnds : ReportGridForm
    {
        private Enums.ReportName mReportName;

        public SuhMonthEnds(Enums.ReportName pReportName) : base("Month End")
        {
            mReportName = pReportName;
        }

        protected override string GetSql()
        {
            string from = " FROM SdTransactions T (NOLOCK) INNER JOIN SdlMonthEnds M (NOLOCK) ON M.MonthEndID=T.MonthEndID " +
                "WHERE T.VenueID=@VenueID AND M.MonthEndDate >= @StartDate AND M.MonthEndDate <= @EndDate";

            switch (mReportName)
            {
                case Enums.ReportName.MonthEndBalance:
                case Enums.ReportName.DebtorsMonthlyMovement:
                case Enums.ReportName.AccountSummary:
                case Enums.ReportName.GroupAccountSummary:
                    return "SELECT M.MonthEndDate," + AccountName("T.AccountID") + " AS Account,SUM(T.Amount) AS Movement" + from +
                        " AND T.AccountID IS NOT NULL GROUP BY M.MonthEndDate,T.AccountID ORDER BY M.MonthEndDate,Account";
                case Enums.ReportName.CashFlowDetail:
                    return "SELECT M.MonthEndDate,T.DateEffective,T.ReservationID AS Folio,(SELECT P.Description FROM SdlPaymentTypes P (NOLOCK) WHERE P.PaymentTypeID=T.PaymentTypeID) AS PaymentType," +
                        "T.Comments,T.Amount" + from + " AND T.PaymentTypeID IS NOT NULL ORDER BY M.MonthEndDate,T.DateEffective";
                case Enums.ReportName.CashFlowSummary:
                    return "SELECT M.MonthEndDate,(SELECT P.Description FROM SdlPaymentTypes P (NOLOCK) WHERE P.PaymentTypeID=T.PaymentTypeID) AS PaymentType,SUM(T.Amount) AS Amount" +
                        from + " AND T.PaymentTypeID IS NOT NULL GROUP BY M.MonthEndDate,T.PaymentTypeID ORDER BY M.MonthEndDate";
                default:
                    // Income, full and group summaries and the trial balance: totals per product
                    // type, levy, expense type and payment type.
                    return "SELECT M.MonthEndDate,CASE WHEN T.PaymentTypeID IS NOT NULL THEN 'Payments' WHEN T.ExpenseTypeID IS NOT NULL THEN 'Expenses' " +
                        "WHEN T.LevyID IS NOT NULL THEN 'Levies' ELSE (SELECT PT.Name FROM SdlProductTypes PT (NOLOCK) WHERE PT.ProductTypeID=" +
                        "(SELECT P.ProductTypeID FROM SdlProducts P (NOLOCK) WHERE P.ProductID=T.ProductID)) END AS Line,SUM(T.Amount) AS Amount,SUM(T.Tax1) AS Tax" +
                        from + " GROUP BY M.MonthEndDate,CASE WHEN T.PaymentTypeID IS NOT NULL THEN 'Payments' WHEN T.ExpenseTypeID IS NOT NULL THEN 'Expenses' " +
                        "WHEN T.LevyID IS NOT NULL THEN 'Levies' ELSE (SELECT PT.Name FROM SdlProductTypes PT (NOLOCK) WHERE PT.ProductTypeID=" +
                        "(SELECT P.ProductTypeID FROM SdlProducts P (NOLOCK) WHERE P.ProductID=T.ProductID)) END ORDER BY M.MonthEndDate,Line";
            }
        }
    }
}
