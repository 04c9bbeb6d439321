/*
 * Lists the venue's uncancelled transactions that carry a CRS transaction ID and were created in
 * the chosen range, with each reservation's CRS folio looked up, ordered by folio then effective
 * date.
 */
namespace ZenviDex
{
    /// <summary>
    /// Transactions that came in from the central reservation system (CRS) in the chosen range.
    /// </summary>
    public class SuhCRSTransactions : ReportGridForm
    {
        public SuhCRSTransactions() : base("CRS Transactions")
        {
        }

        protected override string GetSql()
        {
            // The range applies to the creation date, not the effective date.
            return "SELECT T.ReservationID AS Folio,(SELECT R.CRSFolio FROM SdReservations R (NOLOCK) WHERE R.ReservationID=T.ReservationID) AS CRSFolio,T.CRS_TransactionID,T.CRS_DateCreated," +
                "T.DateEffective," + ProductName("T.ProductID") + " AS Product,T.Comments,T.Quantity,T.Amount FROM SdTransactions T (NOLOCK) " +
                "WHERE T.VenueID=@VenueID AND T.CRS_TransactionID IS NOT NULL AND T.Cancel_TransactionID IS NULL AND T.DateCreated >= @StartDate AND T.DateCreated <= @EndDate ORDER BY T.ReservationID,T.DateEffective";
        }
    }
}
