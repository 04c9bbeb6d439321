using JalvaVel.LordaliaWCF;

namespace ZenviDex
{
    /// <summary>
    /// Reservations whose active transactions do not balance: all of them, those arriving in the
    /// chosen period, or, as group forecast, the groups arriving in the period.
    /// </summary>
    public class FennolioOutStandingBalancesForm : ReportGridForm
    {
        private Enums.ReportType mReportType;

        public FennolioOutStandingBalancesForm(Enums.ReportType pReportType) : base("Outstanding Balances")
        {
            mReportType = pReportType;
            if (mReportType == Enums.ReportType.GroupForecast)
                Text = "Group Forecast";
        }

        protected override string GetSql()
        {
            string where = "R.IsActive=@Yes";
            if (mReportType != Enums.ReportType.AllOutstandingBalances)
                where += " AND R.DateArrival >= @StartDate AND R.DateArrival <= @EndDate";

            if (mReportType == Enums.ReportType.GroupForecast)
                return GroupBy("SELECT R.GroupName,R.DateArrival,R.DateDepart,(R.Adults+R.Child1+R.Child2+R.Child3) AS Pax," + ReservationTotal + " AS Balance FROM SdReservations R (NOLOCK) " +
                    "WHERE R.VenueID=@VenueID AND " + where + " AND ISNULL(R.GroupName,'') <> ''", "GroupName",
                    "MIN(DateArrival) AS Arrival,MAX(DateDepart) AS Departure,COUNT(*) AS Rooms,SUM(Pax) AS Pax,SUM(Balance) AS Balance", "Arrival");

            return "SELECT " + ReservationColumns + "," + ReservationTotal + " AS Balance FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND " + where +
                " AND " + ReservationTotal + " <> 0 ORDER BY R.DateArrival";
        }
    }
}
