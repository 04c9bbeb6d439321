/*
 * Builds the front desk and housekeeping queries over the venue's active, non-conference
 * reservations. Most reports share inHouse, which keeps stays present on some night of the range.
 * Arrivals and departures use their own filter, which takes a reservation when either date falls
 * inside the range. The report name picks the columns, the grouping and the order.
 */
namespace ZenviDex
{
    /// <summary>
    /// Front desk lists for the chosen range: the house list (guests in house), arrivals and
    /// departures (also per group), and the housekeeping lists of rooms to be serviced.
    /// </summary>
    public class SuhHouseList : ReportGridForm
    {
        public enum ReportName
        {
            HouseList, HouseListCustomOne, HouseListCustomTwo, ArrivalsDepartures, GroupArrivalsDepartures, HousekeepingDetailed,
            HousekeepingDetailedRemarks, HousekeepingSummarised, HousekeepingCustom, HouseListSummarised, ArrivalsDeparturesCustom
        }

        private ReportName mReportName;

        public SuhHouseList(ReportName pReportName) : base("House List")
        {
            mReportName = pReportName;
        }

        protected override string GetSql()
        {
            // Departure must fall after the range start, so a guest leaving on the start date is
            // not in house: arriving on the 10th and leaving on the 12th shows for a range
            // starting on the 11th but not on the 12th.
            string inHouse = " FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.IsConference=@No AND R.DateArrival <= @EndDate AND R.DateDepart > @StartDate";

            switch (mReportName)
            {
                case ReportName.ArrivalsDepartures:
                case ReportName.ArrivalsDeparturesCustom:
                    // A stay that both arrives and departs within the range is labelled Arrival,
                    // since the arrival test comes first, and it appears only once.
                    return "SELECT CASE WHEN R.DateArrival >= @StartDate THEN 'Arrival' ELSE 'Departure' END AS Movement," + ReservationColumns +
                        " FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.IsConference=@No AND ((R.DateArrival >= @StartDate AND R.DateArrival <= @EndDate) " +
                        "OR (R.DateDepart >= @StartDate AND R.DateDepart <= @EndDate)) ORDER BY Movement,Room";
                case ReportName.GroupArrivalsDepartures:
                    // Null and empty group names are both left out; each group spans from its
                    // earliest arrival to its latest departure.
                    return "SELECT R.GroupName,MIN(R.DateArrival) AS Arrival,MAX(R.DateDepart) AS Departure,COUNT(*) AS Rooms,SUM(R.Adults+R.Child1+R.Child2+R.Child3) AS Pax" +
                        inHouse + " AND ISNULL(R.GroupName,'') <> '' GROUP BY R.GroupName ORDER BY Arrival";
                case ReportName.HousekeepingSummarised:
                    return "SELECT " + ProductName("R.ProductID") + " AS Room,COUNT(*) AS Reservations,SUM(R.Adults+R.Child1+R.Child2+R.Child3) AS Pax" + inHouse +
                        " GROUP BY R.ProductID ORDER BY Room";
                case ReportName.HouseListSummarised:
                    return GroupBy("SELECT " + ProductTypeName("R.ProductID") + " AS RoomType,R.Adults,(R.Child1+R.Child2+R.Child3) AS Children" + inHouse,
                        "RoomType", "COUNT(*) AS Rooms,SUM(Adults) AS Adults,SUM(Children) AS Children", "RoomType");
                case ReportName.HousekeepingDetailed:
                case ReportName.HousekeepingCustom:
                // The CASE checks arrival first: for a range of the 10th to the 12th, a guest
                // arriving on the 8th and leaving on the 11th is a Departure, and one leaving on
                // the 15th is a Stay Over. Only the remarks variant adds the contact comment.
                case ReportName.HousekeepingDetailedRemarks:
                    // Each room to service, and whether its guest arrives, departs or stays over in the range.
                    return "SELECT " + ReservationColumns + ",CASE WHEN R.DateArrival >= @StartDate THEN 'Arrival' WHEN R.DateDepart <= @EndDate THEN 'Departure' ELSE 'Stay Over' END AS Movement" +
                        (mReportName == ReportName.HousekeepingDetailedRemarks ? ",(SELECT C.Comment FROM " + Contacts + " C (NOLOCK) WHERE C.ContactID=R.ContactID) AS Remarks" : "") + inHouse + " ORDER BY Room";
                default:
                    return "SELECT " + ReservationColumns + inHouse + " ORDER BY Room";
            }
        }
    }
}
