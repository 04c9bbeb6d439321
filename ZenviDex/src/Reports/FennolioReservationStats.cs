using JalvaVel.LordaliaWCF;

namespace ZenviDex
{
    /// <summary>
    /// Reservation statistics for the chosen range: by company booked by, by nationality, income
    /// projected from provisional and confirmed bookings, or income per nationality.
    /// </summary>
    public class FennolioReservationStats : ReportGridForm
    {
        private Enums.ReservationStatsReportType mReportType;

        public FennolioReservationStats(Enums.ReservationStatsReportType pReportType) : base("Reservation Statistics")
        {
            mReportType = pReportType;
        }

        protected override string GetSql()
        {
            string nationality = "(SELECT C.CountryID FROM " + Contacts + " C (NOLOCK) WHERE C.ContactID=R.ContactID)";
            string from = " FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.DateArrival >= @StartDate AND R.DateArrival <= @EndDate";

            switch (mReportType)
            {
                case Enums.ReservationStatsReportType.ReservationsPerNationality:
                    return "SELECT N.CountryID,COUNT(*) AS Reservations,SUM(N.Pax) AS Pax FROM (SELECT " + nationality + " AS CountryID,(R.Adults+R.Child1+R.Child2+R.Child3) AS Pax" +
                        from + ") N GROUP BY N.CountryID ORDER BY Reservations DESC";
                case Enums.ReservationStatsReportType.IncomeNationalityYearly:
                    return "SELECT N.CountryID,YEAR(N.DateArrival) AS Year,SUM(N.Total) AS Income FROM (SELECT " + nationality + " AS CountryID,R.DateArrival," + ReservationTotal + " AS Total" +
                        from + ") N GROUP BY N.CountryID,YEAR(N.DateArrival) ORDER BY Year,Income DESC";
                case Enums.ReservationStatsReportType.IncomeProjectionsForProvisionalAndConfirmedBookings:
                    return GroupBy("SELECT R.ReservationStatusID,(SELECT S.Description FROM SdlReservationStatuses S (NOLOCK) WHERE S.ReservationStatusID=R.ReservationStatusID) AS Status," +
                        ReservationTotal + " AS Income" + from, "ReservationStatusID,Status", "COUNT(*) AS Reservations,SUM(Income) AS Income", "ReservationStatusID");
                default:
                    return GroupBy("SELECT " + AccountName("R.Other_AccountID") + " AS Company," + GuestName("R.Account_ContactID") + " AS BookedBy," + ReservationTotal + " AS Income" + from,
                        "Company,BookedBy", "COUNT(*) AS Reservations,SUM(Income) AS Income", "Reservations DESC");
            }
        }
    }
}
