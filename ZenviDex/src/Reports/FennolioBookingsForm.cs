namespace ZenviDex
{
    /// <summary>
    /// Active bookings arriving in the week (or the month) that starts on the chosen date.
    /// </summary>
    public class FennolioBookingsForm : ReportGridForm
    {
        private bool mWeekly;

        public FennolioBookingsForm(bool pWeekly) : base(pWeekly ? "Weekly Bookings" : "Monthly Bookings")
        {
            mWeekly = pWeekly;
            EndDateTimePicker.Value = mWeekly ? StartDateTimePicker.Value.AddDays(6) : StartDateTimePicker.Value.AddMonths(1).AddDays(-1);
        }

        protected override string GetSql()
        {
            return "SELECT " + ReservationColumns + "," + ReservationTotal + " AS Total FROM SdReservations R (NOLOCK) " +
                "WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.DateArrival >= @StartDate AND R.DateArrival <= @EndDate ORDER BY R.DateArrival";
        }
    }
}
