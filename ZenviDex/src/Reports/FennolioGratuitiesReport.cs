namespace ZenviDex
{
    /// <summary>
    /// Gratuities (tips) posted in the chosen range, per staff member.
    /// </summary>
    public class FennolioGratuitiesReport : ReportGridForm
    {
        public FennolioGratuitiesReport() : base("Gratuities")
        {
        }

        protected override string GetSql()
        {
            return "SELECT " + UserName("T.Tip_UserID") + " AS Staff,T.DateEffective,T.PosTabID,T.ReservationID AS Folio,T.Amount,T.TipPaid " +
                "FROM SdTransactions T (NOLOCK) WHERE T.VenueID=@VenueID AND T.Tip_UserID IS NOT NULL AND T.Cancel_TransactionID IS NULL " +
                "AND T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate ORDER BY Staff,T.DateEffective";
        }
    }
}
