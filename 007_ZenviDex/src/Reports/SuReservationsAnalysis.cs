namespace ZenviDex
{
    /// <summary>
    /// Reservations created in the chosen range, counted per business source (referral).
    /// </summary>
    public class SuReservationsAnalysis : ReportGridForm
    {
        public SuReservationsAnalysis() : base("Reservations Analysis")
        {
        }

        protected override string GetSql()
        {
            return "SELECT (SELECT F.Name FROM SdlReferals F (NOLOCK) WHERE F.ReferalID=R.ReferalID) AS BusinessSource,COUNT(*) AS Reservations," +
                "SUM(R.Adults+R.Child1+R.Child2+R.Child3) AS Pax,SUM(DATEDIFF(day,R.DateArrival,R.DateDepart)) AS RoomNights,SUM(" + ReservationTotal + ") AS Revenue " +
                "FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.DateCreated >= @StartDate AND R.DateCreated <= @EndDate GROUP BY R.ReferalID ORDER BY Reservations DESC";
        }
    }
}
