namespace ZenviDex
{
    /// <summary>
    /// Payments received on debtor accounts that are not yet allocated to an invoice.
    /// </summary>
    public class FennolioAllUnallocatedDebtors : ReportGridForm
    {
        public FennolioAllUnallocatedDebtors() : base("All Unallocated Debtors")
        {
        }

        protected override string GetSql()
        {
            return "SELECT T.AccountID," + AccountName("T.AccountID") + " AS Account,T.ReservationID AS Folio,T.DateEffective,T.BankDate,T.Comments,T.Amount " +
                "FROM SdTransactions T (NOLOCK) WHERE T.VenueID=@VenueID AND T.AccountID IS NOT NULL AND T.PaymentTypeID IS NOT NULL AND T.InvoiceID IS NULL AND T.Cancel_TransactionID IS NULL " +
                "AND T.DateEffective <= @EndDate ORDER BY Account,T.DateEffective";
        }
    }
}
