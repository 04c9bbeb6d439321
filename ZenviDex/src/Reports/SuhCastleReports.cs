/*
 * Returns one of two queries, chosen by the report name, which the constructor also uses to set
 * the window title.
 */
namespace ZenviDex
{
    /// <summary>
    /// Venue-specific reports: sales revenue per hour of the day, and reservations with their
    /// booking status.
    /// </summary>
    public class SuhCastleReports : ReportGridForm
    {
        public enum ReportName { SalesRevenue24H, BrareZa_Reservations }

        private ReportName mReportName;

        public SuhCastleReports(ReportName pReportName) : base(pReportName == ReportName.SalesRevenue24H ? "Sales Revenue 24H" : "Reservations")
        {
            mReportName = pReportName;
        }

        protected override string GetSql()
        {
            // Sums uncancelled non-payment transactions by the hour they were created, so a sale
            // at 14:35 counts in hour 14; hours with no sales give no row.
            if (mReportName == ReportName.SalesRevenue24H)
                return "SELECT DATEPART(hour,T.DateCreated) AS Hour,SUM(T.Quantity) AS Quantity,SUM(T.Amount) AS Revenue FROM SdTransactions T (NOLOCK) " +
                    "WHERE T.VenueID=@VenueID AND T.PaymentTypeID IS NULL AND T.Cancel_TransactionID IS NULL AND T.DateCreated >= @StartDate AND T.DateCreated <= @EndDate " +
                    "GROUP BY DATEPART(hour,T.DateCreated) ORDER BY Hour";

            // Reservations overlapping the range: those arriving on or before its end and
            // departing on or after its start.
            return "SELECT " + ReservationColumns + ",(SELECT S.Description FROM SdlReservationStatuses S (NOLOCK) WHERE S.ReservationStatusID=R.ReservationStatusID) AS Status," +
                ReservationTotal + " AS Total FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.DateArrival <= @EndDate AND R.DateDepart >= @StartDate ORDER BY R.DateArrival";
        }
    }
}
