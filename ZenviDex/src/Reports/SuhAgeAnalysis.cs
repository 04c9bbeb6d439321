namespace ZenviDex
{
    /// <summary>
    /// Age analysis of account balances at the chosen end date: current, 30, 60, 90 and over 120
    /// days by effective date. Staff and patron reports take the accounts of those account types;
    /// refunds lists the accounts in credit. The custom form shows each account's transactions.
    /// </summary>
    public class SuhAgeAnalysis : ReportGridForm
    {
        public enum ReportName { Aged, Staff, Patron, Refunds }

        private ReportName mReportName;
        private bool mCustom;

        public SuhAgeAnalysis(ReportName pReportName) : this(pReportName, false)
        {
        }

        public SuhAgeAnalysis(ReportName pReportName, bool pCustom) : base("Age Analysis")
        {
            mReportName = pReportName;
            mCustom = pCustom;
        }

        protected override string GetSql()
        {
            string accounts = "T.AccountID IS NOT NULL";
            if (mReportName == ReportName.Staff || mReportName == ReportName.Patron)
            {
                // @Staff or @Patron (RangeParams): the account type's code.
                accounts += " AND (SELECT A.AccountTypeID FROM " + Accounts + " A (NOLOCK) WHERE A.AccountID=T.AccountID)=@" + mReportName;
            }
            string where = " FROM SdTransactions T (NOLOCK) WHERE T.VenueID=@VenueID AND " + accounts + " AND T.Cancel_TransactionID IS NULL AND T.DateEffective <= @EndDate";

            if (mCustom)
                return "SELECT " + AccountName("T.AccountID") + " AS Account,T.ReservationID AS Folio,T.DateEffective,T.Comments,T.Amount" + where + " ORDER BY Account,T.DateEffective";

            string age = "DATEDIFF(day,T.DateEffective,@EndDate)";
            return "SELECT T.AccountID," + AccountName("T.AccountID") + " AS Account," +
                "SUM(CASE WHEN " + age + " < 30 THEN T.Amount ELSE 0 END) AS [Current]," +
                "SUM(CASE WHEN " + age + " >= 30 AND " + age + " < 60 THEN T.Amount ELSE 0 END) AS [30 Days]," +
                "SUM(CASE WHEN " + age + " >= 60 AND " + age + " < 90 THEN T.Amount ELSE 0 END) AS [60 Days]," +
                "SUM(CASE WHEN " + age + " >= 90 AND " + age + " < 120 THEN T.Amount ELSE 0 END) AS [90 Days]," +
                "SUM(CASE WHEN " + age + " >= 120 THEN T.Amount ELSE 0 END) AS [120 Days]," +
                "SUM(T.Amount) AS Balance" + where + " GROUP BY T.AccountID HAVING SUM(T.Amount) " + (mReportName == ReportName.Refunds ? "< 0" : "<> 0") + " ORDER BY Account";
        }
    }
}
