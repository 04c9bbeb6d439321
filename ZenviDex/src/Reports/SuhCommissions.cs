/*
 * Lists the venue's commission transactions, meaning those another transaction refers to through
 * Comm_TransactionID, that are uncancelled and effective in the chosen range; the report name adds
 * a paid filter.
 */
namespace ZenviDex
{
    /// <summary>
    /// Agent commission on transactions in the chosen range: all of it, the part still
    /// outstanding, or the part paid.
    /// </summary>
    public class SuhCommissions : ReportGridForm
    {
        public enum ReportName { CommissionsOutstanding, Commission, CommissionsPaid }

        private ReportName mReportName;

        public SuhCommissions(ReportName pReportName) : base("Commissions")
        {
            mReportName = pReportName;
        }

        protected override string GetSql()
        {
            string paid = "";
            // Outstanding treats a null paid flag as unpaid, while the paid list needs the flag
            // set to @Yes; the Commission report adds no filter and shows both.
            if (mReportName == ReportName.CommissionsOutstanding)
                paid = " AND ISNULL(T.CommissionPaid,@No)=@No";
            else if (mReportName == ReportName.CommissionsPaid)
                paid = " AND T.CommissionPaid=@Yes";

            return "SELECT " + AccountName("T.AccountID") + " AS Agent,T.ReservationID AS Folio,T.DateEffective,T.Comments,T.Amount,T.CommissionPaid " +
                "FROM SdTransactions T (NOLOCK) WHERE T.VenueID=@VenueID AND T.TransactionID IN (SELECT C.Comm_TransactionID FROM SdTransactions C (NOLOCK) WHERE C.Comm_TransactionID IS NOT NULL) " +
                "AND T.Cancel_TransactionID IS NULL AND T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate" + paid + " ORDER BY Agent,T.DateEffective";
        }
    }
}
