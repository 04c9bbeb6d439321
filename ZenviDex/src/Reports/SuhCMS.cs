/*
 * Builds one SQL query per conference report. Every variant keeps the venue filter, takes bookings
 * that are conferences or conference rooms, and keeps those overlapping the chosen range; the
 * report name then picks the columns, whether active or cancelled bookings are shown, and the
 * ordering.
 */
namespace ZenviDex
{
    /// <summary>
    /// Conference reports for the chosen range: daily and function sheets, status, forecast and
    /// co-ordinator lists of the active conferences, or the cancelled ones.
    /// </summary>
    public class SuhCMS : ReportGridForm
    {
        public enum ReportName { Daily, Status, Forecast, CoOrdinator, Cancelled, FuncSheet }

        private ReportName mReportName;

        public SuhCMS(ReportName pReportName) : base("Conference Reports")
        {
            mReportName = pReportName;
        }

        protected override string GetSql()
        {
            string select = "SELECT R.ReservationID AS Folio,R.GroupName,R.DateArrival AS Starts,R.DateDepart AS Ends," + ProductName("R.ProductID") + " AS Venue," +
                GuestName("R.ContactID") + " AS Contact," + AccountName("R.Other_AccountID") + " AS Account,R.Adults AS Delegates," +
                "(SELECT S.Description FROM SdlReservationStatuses S (NOLOCK) WHERE S.ReservationStatusID=R.ReservationStatusID) AS Status," +
                UserName("R.UserID") + " AS CoOrdinator," + ReservationTotal + " AS Total";
            // Overlap test: a conference from the 5th to the 9th shows for a range of the 8th to
            // the 12th, because it starts on or before the end and ends on or after the start.
            string where = " FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND (R.IsConference=@Yes OR R.IsConfRoom=@Yes) AND R.DateArrival <= @EndDate AND R.DateDepart >= @StartDate";

            switch (mReportName)
            {
                case ReportName.Cancelled:
                    // Only this branch takes inactive bookings, and it adds when and why each was
                    // cancelled.
                    return select + ",R.CancelDate,R.CancelReason" + where + " AND R.IsActive=@No ORDER BY R.CancelDate";
                case ReportName.Status:
                    return select + where + " AND R.IsActive=@Yes ORDER BY Status,R.DateArrival";
                case ReportName.CoOrdinator:
                    return select + where + " AND R.IsActive=@Yes ORDER BY CoOrdinator,R.DateArrival";
                case ReportName.Daily:
                    // Casting to a date drops the time, so conferences on the same day sort by
                    // venue rather than by start time.
                    return select + where + " AND R.IsActive=@Yes ORDER BY CAST(R.DateArrival AS DATE),Venue";
                case ReportName.Forecast:
                    // Passes per-row year, month, delegates and total to GroupBy with the grouping
                    // columns, the aggregates and the sort, giving one line per arrival month.
                    return GroupBy("SELECT YEAR(R.DateArrival) AS Year,MONTH(R.DateArrival) AS Month,R.Adults," + ReservationTotal + " AS Total" + where + " AND R.IsActive=@Yes",
                        "Year,Month", "COUNT(*) AS Conferences,SUM(Adults) AS Delegates,SUM(Total) AS Total", "Year,Month");
                // Reuses the shared filters by cutting the shared text from its WHERE onward, so
                // the join's FROM clause replaces the single-table one; the reservation table must
                // keep the alias R for those filters to apply.
                case ReportName.FuncSheet:
                    // Each function with what is ordered for it.
                    return "SELECT R.ReservationID AS Folio,R.GroupName,R.DateArrival AS Starts," + ProductName("R.ProductID") + " AS Venue,R.Adults AS Delegates,T.DateEffective," +
                        ProductName("T.ProductID") + " AS Item,T.Comments,T.Quantity,T.Amount FROM SdReservations R (NOLOCK) INNER JOIN SdTransactions T (NOLOCK) ON T.ReservationID=R.ReservationID " +
                        where.Substring(where.IndexOf(" WHERE ")) + " AND R.IsActive=@Yes AND T.Cancel_TransactionID IS NULL AND T.ProductID IS NOT NULL ORDER BY R.ReservationID,T.DateEffective";
                default:
                    return select + where + " AND R.IsActive=@Yes ORDER BY R.DateArrival";
            }
        }
    }
}
