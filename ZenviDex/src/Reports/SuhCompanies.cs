/*
 * Builds the company reports over the venue's active reservations arriving in the chosen range.
 * The three list reports return the reservations themselves. Every other report name wraps the
 * same rows in a derived table, labels each row with the value from groupColumn, and sums
 * reservations, guests, nights and revenue per label, highest revenue first. The conference
 * revenue lists add a conference-only filter before either path is taken.
 */
namespace ZenviDex
{
    /// <summary>
    /// Reservations arriving in the chosen range, counted and totalled per the grouping the report
    /// name calls for (pay responsibility, nationality, business source, booked by, room, rate ...).
    /// The reservation list and the custom revenue lists show the reservations themselves.
    /// </summary>
    public class SuhCompanies : ReportGridForm
    {
        public enum ReportName
        {
            PayResponsibility, UserDefined, Nationality, BusinessSource, BookedBy, ReservationType, OwnWebsite, ReservationStatuses, RevenueList,
            RevenueListCustom, RevenueListCMS, RevenueListCMSCustom, ReservationList, Room, RoomType, Rate, Employee, Voucher, ProvinceState, ReservationReason
        }

        private ReportName mReportName;

        public SuhCompanies(ReportName pReportName) : base("Company Reports")
        {
            mReportName = pReportName;
        }

        /// <summary>The column the report groups by, with its display value.</summary>
        private string groupColumn()
        {
            switch (mReportName)
            {
                case ReportName.PayResponsibility: return AccountName("R.Other_AccountID");
                case ReportName.BookedBy: return AccountName("R.Agent_AccountID");
                case ReportName.Nationality: return "(SELECT C.CountryID FROM " + Contacts + " C (NOLOCK) WHERE C.ContactID=R.ContactID)";
                case ReportName.ProvinceState: return "(SELECT C.AddressPostalProv FROM " + Contacts + " C (NOLOCK) WHERE C.ContactID=R.ContactID)";
                case ReportName.BusinessSource: return "(SELECT F.Name FROM SdlReferals F (NOLOCK) WHERE F.ReferalID=R.ReferalID)";
                case ReportName.ReservationType: return "(SELECT Y.Code FROM SdlReservationTypes Y (NOLOCK) WHERE Y.ReservationTypeID=R.ReservationTypeID)";
                case ReportName.ReservationStatuses: return "(SELECT S.Description FROM SdlReservationStatuses S (NOLOCK) WHERE S.ReservationStatusID=R.ReservationStatusID)";
                case ReportName.UserDefined: return "(SELECT X.Name FROM SdlReservationText3s X (NOLOCK) WHERE X.ReservationText3ID=R.ReservationText3ID)";
                // A null or empty web reservation number counts as Direct; any other value counts
                // as a Website booking.
                case ReportName.OwnWebsite: return "CASE WHEN ISNULL(R.WebResNumber,'') = '' THEN 'Direct' ELSE 'Website' END";
                case ReportName.Room: return ProductName("R.ProductID");
                // Room type takes two lookups: the reservation's product gives its product type,
                // whose name is shown.
                case ReportName.RoomType: return "(SELECT PT.Name FROM SdlProductTypes PT (NOLOCK) WHERE PT.ProductTypeID=(SELECT P.ProductTypeID FROM SdlProducts P (NOLOCK) WHERE P.ProductID=R.ProductID))";
                case ReportName.Rate: return "(SELECT N.Name FROM SdlRateNames N (NOLOCK) WHERE N.RateNameID=R.RateNameID)";
                case ReportName.Employee: return UserName("R.UserID");
                case ReportName.Voucher: return "R.WebResNumber";
                case ReportName.ReservationReason: return "R.ReservationReasonID";
                // Report names without a case fall back to the pay responsibility account.
                // RevenueList and RevenueListCMS are grouped this way, and the list reports never
                // call this method.
                default: return AccountName("R.Other_AccountID");
            }
        }

        protected override string GetSql()
        {
            string where = " FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.DateArrival >= @StartDate AND R.DateArrival <= @EndDate";
            // Applied before the branch below, so the custom conference list is filtered too.
            if (mReportName == ReportName.RevenueListCMS || mReportName == ReportName.RevenueListCMSCustom)
                where += " AND R.IsConference=@Yes";

            if (mReportName == ReportName.ReservationList || mReportName == ReportName.RevenueListCustom || mReportName == ReportName.RevenueListCMSCustom)
                return "SELECT " + ReservationColumns + "," + ReservationTotal + " AS Revenue" + where + " ORDER BY R.DateArrival";

            // Grouping on the derived Name keeps each label expression in one place; reservations
            // whose label is null form a single group with a null name. Example: two reservations
            // under one label, with 2 and 3 guests and 2 and 1 nights, give Reservations 2, Pax 5,
            // RoomNights 3.
            return "SELECT G.Name,COUNT(*) AS Reservations,SUM(G.Pax) AS Pax,SUM(G.Nights) AS RoomNights,SUM(G.Revenue) AS Revenue FROM (SELECT " + groupColumn() + " AS Name," +
                "(R.Adults+R.Child1+R.Child2+R.Child3) AS Pax,DATEDIFF(day,R.DateArrival,R.DateDepart) AS Nights," + ReservationTotal + " AS Revenue" + where + ") G " +
                "GROUP BY G.Name ORDER BY Revenue DESC";
        }
    }
}
