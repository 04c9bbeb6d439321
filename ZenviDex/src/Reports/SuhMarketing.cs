/*
 * Totals reservations, guests, nights and revenue per booking agent for the venue's active
 * arrivals in the chosen range that have an agent, highest revenue first.
 */
namespace ZenviDex
{
    /// <summary>
    /// Marketing reports for arrivals in the chosen range: reservations per booking agent, or per
    /// international tour operator (agents of a country other than the venue's).
    /// </summary>
    public class SuhMarketing : ReportGridForm
    {
        public enum ReportName { BookedBy, IntTourOperator }

        private ReportName mReportName;

        public SuhMarketing(ReportName pReportName) : base("Marketing")
        {
            mReportName = pReportName;
        }

        protected override string GetSql()
        {
            string where = " FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.Agent_AccountID IS NOT NULL AND R.DateArrival >= @StartDate AND R.DateArrival <= @EndDate";
            if (mReportName == ReportName.IntTourOperator)
            {
                // The tour operator report adds the active venue's default country as a parameter
                // and keeps agents whose account country differs from it; an agent account with no
                // country fails the <> test and is left out.
                AddParam("@VenueCountryID", System.Data.SqlDbType.Int, JalvaVel.SdlDB.DBServer.GetActiveVenue().DefaultCountryID);
                where += " AND (SELECT A.CountryID FROM " + Accounts + " A (NOLOCK) WHERE A.AccountID=R.Agent_AccountID) <> @VenueCountryID";
            }

            return GroupBy("SELECT " + AccountName("R.Agent_AccountID") + " AS Agent,(R.Adults+R.Child1+R.Child2+R.Child3) AS Pax,DATEDIFF(day,R.DateArrival,R.DateDepart) AS RoomNights," +
                ReservationTotal + " AS Revenue" + where, "Agent", "COUNT(*) AS Reservations,SUM(Pax) AS Pax,SUM(RoomNights) AS RoomNights,SUM(Revenue) AS Revenue", "Revenue DESC");
        }
    }
}
