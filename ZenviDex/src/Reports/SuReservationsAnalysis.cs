/*
 * Counts the venue's reservations created in the chosen range per business source, with their
 * guests, room nights and revenue, busiest source first.
 */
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
            // Pax adds the adults and the three child columns; room nights are whole days from
            // arrival to departure, so arriving on the 1st and leaving on the 4th gives 3.
            return GroupBy("SELECT (SELECT F.Name FROM SdlReferals F (NOLOCK) WHERE F.ReferalID=R.ReferalID) AS BusinessSource,(R.Adults+R.Child1+R.Child2+R.Child3) AS Pax," +
                "DATEDIFF(day,R.DateArrival,R.DateDepart) AS RoomNights," + ReservationTotal + " AS Revenue FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND " +
                "R.DateCreated >= @StartDate AND R.DateCreated <= @EndDate", "BusinessSource", "COUNT(*) AS Reservations,SUM(Pax) AS Pax,SUM(RoomNights) AS RoomNights,SUM(Revenue) AS Revenue",
                "Reservations DESC");
        }
    }
}
