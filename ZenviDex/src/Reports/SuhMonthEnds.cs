using JalvaVel.LordaliaWCF;

namespace ZenviDex
{
    /// <summary>
    /// Month end reports over the transactions of the month ends in the chosen range: balances and
    /// movement per debtor account, income per product type, cash flow per payment type, and the
    /// summaries per GL code (in all, or per account then GL code), group and trial balance line.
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
            // These are the transactions of month ends dated within the range. Each case appends
            // its own filters to this WHERE with AND.
            string from = " FROM SdTransactions T (NOLOCK) INNER JOIN SdlMonthEnds M (NOLOCK) ON M.MonthEndID=T.MonthEndID " +
                "WHERE T.VenueID=@VenueID AND M.MonthEndDate >= @StartDate AND M.MonthEndDate <= @EndDate";

            // The GL accounts that the transactions' products, levies, expenses and payments are mapped to.
            string glCodes = from.Replace(" WHERE ", " INNER JOIN SdlGLCodes G (NOLOCK) ON G.ProductID=T.ProductID OR G.LevyID=T.LevyID OR G.ExpenseTypeID=T.ExpenseTypeID " +
                "OR G.PaymentTypeID=T.PaymentTypeID WHERE ");
            // This is the name of the account type of the transaction's account, looked up through
            // the account.
            string accountType = "(SELECT AT.Name FROM SdlAccountTypes AT (NOLOCK) WHERE AT.AccountTypeID=(SELECT A.AccountTypeID FROM " + Accounts + " A (NOLOCK) WHERE A.AccountID=T.AccountID))";

            switch (mReportName)
            {
                // There is no start date here, so every month end up to the end date counts and
                // the sum is a running balance. Accounts that net to zero are dropped.
                case Enums.ReportName.MonthEndBalance:
                    // The balance of each debtor account at the last month end of the range.
                    return "SELECT " + AccountName("T.AccountID") + " AS Account,SUM(T.Amount) AS Balance FROM SdTransactions T (NOLOCK) INNER JOIN SdlMonthEnds M (NOLOCK) ON M.MonthEndID=T.MonthEndID " +
                        "WHERE T.VenueID=@VenueID AND T.AccountID IS NOT NULL AND M.MonthEndDate <= @EndDate GROUP BY T.AccountID HAVING SUM(T.Amount) <> 0 ORDER BY Account";
                case Enums.ReportName.DebtorsMonthlyMovement:
                    // Only transactions carrying an account are included, giving one row per month
                    // end and account.
                    return "SELECT M.MonthEndDate," + AccountName("T.AccountID") + " AS Account,SUM(T.Amount) AS Movement" + from +
                        " AND T.AccountID IS NOT NULL GROUP BY M.MonthEndDate,T.AccountID ORDER BY M.MonthEndDate,Account";
                case Enums.ReportName.AccountSummary:
                    return "SELECT " + AccountName("T.AccountID") + " AS Account,G.GLAccount,G.GLAccountDescription,SUM(T.Amount) AS Amount,SUM(T.Tax1) AS Tax" + glCodes +
                        " AND T.AccountID IS NOT NULL GROUP BY T.AccountID,G.GLAccount,G.GLAccountDescription ORDER BY Account,G.GLAccount";
                case Enums.ReportName.GroupAccountSummary:
                    // A transaction with a payment type counts as a payment and any other as a
                    // charge. Movement therefore always equals Charges plus Payments.
                    return GroupBy("SELECT " + accountType + " AS AccountType,CASE WHEN T.PaymentTypeID IS NULL THEN T.Amount ELSE 0 END AS Charges," +
                        "CASE WHEN T.PaymentTypeID IS NOT NULL THEN T.Amount ELSE 0 END AS Payments,T.Amount" + from + " AND T.AccountID IS NOT NULL",
                        "AccountType", "SUM(Charges) AS Charges,SUM(Payments) AS Payments,SUM(Amount) AS Movement", "AccountType");
                case Enums.ReportName.CashFlowDetail:
                    // Only payments are listed, one row per transaction, with its reservation
                    // shown as the folio.
                    return "SELECT M.MonthEndDate,T.DateEffective,T.ReservationID AS Folio,(SELECT P.Description FROM SdlPaymentTypes P (NOLOCK) WHERE P.PaymentTypeID=T.PaymentTypeID) AS PaymentType," +
                        "T.Comments,T.Amount" + from + " AND T.PaymentTypeID IS NOT NULL ORDER BY M.MonthEndDate,T.DateEffective";
                case Enums.ReportName.CashFlowSummary:
                    return "SELECT M.MonthEndDate,(SELECT P.Description FROM SdlPaymentTypes P (NOLOCK) WHERE P.PaymentTypeID=T.PaymentTypeID) AS PaymentType,SUM(T.Amount) AS Amount" +
                        from + " AND T.PaymentTypeID IS NOT NULL GROUP BY M.MonthEndDate,T.PaymentTypeID ORDER BY M.MonthEndDate";
                case Enums.ReportName.IncomeReport:
                    // Income covers product sales only. Payments and expenses are excluded, and a
                    // row must have a product.
                    return GroupBy("SELECT M.MonthEndDate," + ProductTypeName("T.ProductID") + " AS ProductType,T.Amount,T.Tax1" + from +
                        " AND T.PaymentTypeID IS NULL AND T.ExpenseTypeID IS NULL AND T.ProductID IS NOT NULL", "MonthEndDate,ProductType", "SUM(Amount) AS Amount,SUM(Tax1) AS Tax", "MonthEndDate,ProductType");
                case Enums.ReportName.GroupSummary:
                    // TransactionGroup is repeated in GROUP BY because SQL Server cannot group by
                    // the alias Line.
                    return "SELECT M.MonthEndDate," + TransactionGroup + " AS Line,SUM(T.Amount) AS Amount,SUM(T.Tax1) AS Tax" + from + " GROUP BY M.MonthEndDate," + TransactionGroup + " ORDER BY M.MonthEndDate,Line";
                // This is not split by month end, so all month ends in the range are summed
                // together.
                case Enums.ReportName.TrialBalance:
                    // Totals per GL account.
                    return "SELECT G.GLAccount,G.GLAccountDescription,SUM(T.Amount) AS Amount" + glCodes + " GROUP BY G.GLAccount,G.GLAccountDescription ORDER BY G.GLAccount";
                default:
                    // The full summary: totals per month end and GL account.
                    return "SELECT M.MonthEndDate,G.GLAccount,G.GLAccountDescription,SUM(T.Amount) AS Amount,SUM(T.Tax1) AS Tax" + glCodes +
                        " GROUP BY M.MonthEndDate,G.GLAccount,G.GLAccountDescription ORDER BY M.MonthEndDate,G.GLAccount";
            }
        }
    }
}
