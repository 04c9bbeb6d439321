namespace ZenviDex
{
    /// <summary>
    /// Guests in house during the chosen range per reservation text (the user-defined third text
    /// of a reservation).
    /// </summary>
    public class SuhReservationTextPax : ReportGridForm
    {
        public SuhReservationTextPax() : base("Reservation Text Pax")
        {
        }

        protected override string GetSql()
        {
            return "SELECT (SELECT X.Name FROM SdlReservationText3s X (NOLOCK) WHERE X.ReservationText3ID=R.ReservationText3ID) AS ReservationText,COUNT(*) AS Reservations," +
                "SUM(R.Adults) AS Adults,SUM(R.Child1+R.Child2+R.Child3) AS Children FROM SdReservations R (NOLOCK) " +
                "WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.DateArrival <= @EndDate AND R.DateDepart > @StartDate GROUP BY R.ReservationText3ID ORDER BY ReservationText";
        }
    }
}
