namespace ZenviDex
{
    /// <summary>
    /// Rooms occupied, guests and room revenue for each night of the chosen range.
    /// </summary>
    public class SuhOccupancy : ReportGridForm
    {
        public SuhOccupancy() : base("Occupancy")
        {
        }

        /// <summary>The nights of the range, as the table Nights (column Night); the query ends with OPTION (MAXRECURSION 0).</summary>
        internal const string Nights = "WITH Nights AS (SELECT CAST(@StartDate AS DATE) AS Night UNION ALL SELECT DATEADD(day,1,Night) FROM Nights WHERE DATEADD(day,1,Night) <= CAST(@EndDate AS DATE)) ";

        /// <summary>One row per night of the range, counting the rooms in house that night.</summary>
        internal static string NightsSql()
        {
            return Nights +
                "SELECT N.Night,(SELECT COUNT(*) FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.IsConference=@No AND R.DateArrival <= N.Night AND R.DateDepart > N.Night) AS Rooms," +
                "(SELECT SUM(R.Adults+R.Child1+R.Child2+R.Child3) FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.IsConference=@No AND R.DateArrival <= N.Night AND R.DateDepart > N.Night) AS Guests," +
                "(SELECT COUNT(*) FROM SdRooms (NOLOCK) WHERE SdRooms.VenueID=@VenueID) AS RoomsAvailable FROM Nights N OPTION (MAXRECURSION 0)";
        }

        protected override string GetSql()
        {
            return NightsSql();
        }
    }
}
