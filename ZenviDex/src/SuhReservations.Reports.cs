using System;
using System.Windows.Forms;
using JalvaVel.LordaliaWCF;

namespace ZenviDex
{
    /// <summary>
    /// The reservation report window: the period and Run, which writes the report into a sheet
    /// and shows it: bookings and cancellations in two blocks, the other reports as one table
    /// (reportSql).
    /// </summary>
    public partial class SuhReservations
    {
        public SuhReservations(Enums.repType pRepType)
        {
            InitializeComponent();
            mRepType = pRepType;
            Text = pRepType.ToString();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void RunButton_Click(object sender, EventArgs e)
        {
            try
            {
                RunReport();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes the report and shows the sheet (for bookings and cancellations: the title and the
        /// bookings header, then the report). False when this form has no builder for the report.
        /// </summary>
        public bool RunReport()
        {
            if (mRepType != Enums.repType.BookingsAndCancellations)
            {
                string sql = reportSql();
                if (sql == null)
                    return false;
                DateTime start = StartDateTimePicker.Value, end = EndDateTimePicker.Value;
                ReportGridForm.ToSheet(Text + " " + start.ToString("dd/MM/yyyy") + " - " + end.ToString("dd/MM/yyyy"), ReportGridForm.Read(sql, ReportGridForm.RangeParams(start, end))).showExcel();
                return true;
            }

            mExcelView = new ShMSOffice.ClosedXML("Bookings and Cancellations");
            mRow = mCol = 1;
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, 1, "Bookings and Cancellations from " + StartDateTimePicker.Value.ToString("dd/MM/yyyy") + " to " + EndDateTimePicker.Value.ToString("dd/MM/yyyy"));
            // The bookings title on row 3 and their headers on row 4; the report writes from the
            // next row on.
            mRow = 4;
            printColumnHeaders(mRow, "Bookings", BookingColumns);
            BookingsAndCancellations();
            return true;
        }

        private void printColumnHeaders(int pRow, string pTitle, string[] pColumns)
        {
            mExcelView.setRowFontBold(pRow - 1);
            mExcelView.setCellValue(pRow - 1, 1, pTitle);
            mExcelView.setRowFontBold(pRow);
            for (int i = 0; i < pColumns.Length; i++)
                mExcelView.setCellValue(pRow, i + 1, pColumns[i]);
        }

        /// <summary>
        /// The cancellations title and column headers, one row after the bookings; the report
        /// writes the cancellations from the row after mCancelledRow.
        /// </summary>
        private void printCancelledBookingsHeaderInfo()
        {
            mCancelledRow += 2;
            printColumnHeaders(mCancelledRow, "Cancellations", CancelledColumns);
        }

        /// <summary>
        /// The query of the reservation reports that are one table, over the chosen range (the
        /// values of ReportGridForm.RangeParams); null for a report this form does not build.
        /// </summary>
        private string reportSql()
        {
            string columns = ReportGridForm.ReservationColumns;
            string total = ReportGridForm.ReservationTotal;
            string from = " FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID";
            string arriving = " AND R.DateArrival >= @StartDate AND R.DateArrival <= @EndDate";
            string staying = " AND R.DateArrival <= @EndDate AND R.DateDepart >= @StartDate";
            string cancelled = from + " AND R.IsActive=@No AND R.CancelDate >= @StartDate AND R.CancelDate <= @EndDate";
            string cancelColumns = ",R.CancelDate," + ReportGridForm.UserName("R.Cancel_UserID") + " AS CancelledBy,R.CancelReason";
            string charges = "SUM(CASE WHEN T.PaymentTypeID IS NULL AND T.ExpenseTypeID IS NULL THEN T.Amount ELSE 0 END)";
            string withTransactions = " FROM SdReservations R (NOLOCK) INNER JOIN SdTransactions T (NOLOCK) ON T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL WHERE R.VenueID=@VenueID";
            string pax = "(R.Adults+R.Child1+R.Child2+R.Child3)";
            string nights = "DATEDIFF(day,R.DateArrival,R.DateDepart) AS RoomNights,";
            string totals = "COUNT(*) AS Reservations,SUM(RoomNights) AS RoomNights,SUM(Pax) AS Pax,SUM(Revenue) AS Revenue";
            string children = "(R.Child1+R.Child2+R.Child3)";
            string inHouse = "R.DateArrival <= N.Night AND R.DateDepart > N.Night";
            string accommodation = "(SELECT P.ProductID FROM SdlProducts P (NOLOCK) WHERE P.VenueID=@VenueID AND P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT (NOLOCK) " +
                "WHERE PT.ProductTypeType=@Accommodation))";
            string quote = "SELECT Q.QuoteID,Q.DateCreated,Q.GroupName," + ReportGridForm.GuestName("Q.ContactID") + " AS Guest," + ReportGridForm.AccountName("Q.OtherAccID") + " AS Account,";

            switch (mRepType)
            {
                case Enums.repType.Newly:
                    return "SELECT " + columns + ",(SELECT F.Name FROM SdlReferals F (NOLOCK) WHERE F.ReferalID=R.ReferalID) AS Source,R.DateCreated," + ReportGridForm.UserName("R.UserID") +
                        " AS CreatedBy," + total + " AS Total" + from + " AND R.DateCreated >= @StartDate AND R.DateCreated <= @EndDate ORDER BY R.DateCreated";
                case Enums.repType.Noshow:
                    return "SELECT " + columns + "," + total + " AS Total" + from + " AND R.NoShow=@Yes" + arriving + " ORDER BY R.ReservationID";
                case Enums.repType.CancelledTrans:
                    return "SELECT " + columns + "," + total + " AS Balance" + cancelColumns + cancelled + " ORDER BY R.CancelDate";
                case Enums.repType.CancTransDet:
                    return "SELECT R.ReservationID AS Folio," + ReportGridForm.GuestName("R.ContactID") + " AS Guest,R.DateArrival AS Arrival" + cancelColumns + ",T.DateEffective," +
                        ReportGridForm.TransactionItem(false) + " AS Item,T.Comments,T.Amount" + withTransactions + " AND R.IsActive=@No AND R.CancelDate >= @StartDate AND R.CancelDate <= @EndDate" +
                        " ORDER BY R.CancelDate,R.ReservationID,T.DateEffective";
                case Enums.repType.Active:
                    return "SELECT " + columns + "," + total + " AS Total" + from + " AND R.IsActive=@Yes" + staying + " ORDER BY R.DateArrival";
                case Enums.repType.CancelledReport:
                    return "SELECT SUM(CASE WHEN R.IsActive=@No THEN 1 ELSE 0 END) AS Cancelled,SUM(CASE WHEN R.IsActive=@Yes THEN 1 ELSE 0 END) AS Active," +
                        "100.0 * SUM(CASE WHEN R.IsActive=@No THEN 1 ELSE 0 END) / NULLIF(SUM(CASE WHEN R.IsActive=@Yes THEN 1 ELSE 0 END),0) AS CancelledPercentage" + from + arriving;
                case Enums.repType.IncomeAnalysis:
                    return "SELECT " + ReportGridForm.ProductName("R.ProductID") + " AS Room,COUNT(DISTINCT R.ReservationID) AS Reservations," + charges + " AS Income," +
                        "SUM(CASE WHEN T.ExpenseTypeID IS NOT NULL THEN T.Amount ELSE 0 END) AS Expenses" + withTransactions +
                        " AND R.IsActive=@Yes AND T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate GROUP BY R.ProductID ORDER BY R.ProductID";
                case Enums.repType.PaymentPerBookings:
                    return "SELECT R.ReservationID AS Folio," + ReportGridForm.GuestName("R.ContactID") + " AS Guest,R.DateArrival AS Arrival,R.DateDepart AS Departure," + charges + " AS Charges," +
                        "-SUM(CASE WHEN T.PaymentTypeID IS NOT NULL THEN T.Amount ELSE 0 END) AS Paid,-100.0 * SUM(CASE WHEN T.PaymentTypeID IS NOT NULL THEN T.Amount ELSE 0 END) / NULLIF(" + charges + ",0) AS PaidPercentage" +
                        withTransactions + " AND R.IsActive=@Yes" + arriving + " GROUP BY R.ReservationID,R.ContactID,R.DateArrival,R.DateDepart ORDER BY R.DateArrival";
                case Enums.repType.PaxList:
                    return SuhOccupancy.Nights + "SELECT N.Night,R.IsConference,SUM(CASE WHEN CAST(R.DateArrival AS DATE)=N.Night THEN R.Adults ELSE 0 END) AS ArrivalAdults," +
                        "SUM(CASE WHEN CAST(R.DateArrival AS DATE)=N.Night THEN " + children + " ELSE 0 END) AS ArrivalChildren," +
                        "SUM(CASE WHEN CAST(R.DateArrival AS DATE)<N.Night AND CAST(R.DateDepart AS DATE)>N.Night THEN R.Adults ELSE 0 END) AS StayOverAdults," +
                        "SUM(CASE WHEN CAST(R.DateArrival AS DATE)<N.Night AND CAST(R.DateDepart AS DATE)>N.Night THEN " + children + " ELSE 0 END) AS StayOverChildren," +
                        "SUM(CASE WHEN CAST(R.DateDepart AS DATE)=N.Night THEN R.Adults ELSE 0 END) AS DepartureAdults,SUM(CASE WHEN CAST(R.DateDepart AS DATE)=N.Night THEN " + children + " ELSE 0 END) AS DepartureChildren " +
                        "FROM Nights N INNER JOIN SdReservations R (NOLOCK) ON CAST(R.DateArrival AS DATE) <= N.Night AND CAST(R.DateDepart AS DATE) >= N.Night WHERE R.VenueID=@VenueID AND R.IsActive=@Yes " +
                        "GROUP BY N.Night,R.IsConference ORDER BY N.Night,R.IsConference OPTION (MAXRECURSION 0)";
                case Enums.repType.PaxListGroupStayovers:
                    return SuhOccupancy.Nights + "SELECT N.Night,R.GroupName,COUNT(*) AS Rooms,SUM(R.Adults) AS Adults,SUM(" + children + ") AS Children FROM Nights N INNER JOIN SdReservations R (NOLOCK) " +
                        "ON CAST(R.DateArrival AS DATE) < N.Night AND CAST(R.DateDepart AS DATE) > N.Night WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND ISNULL(R.GroupName,'') <> '' " +
                        "GROUP BY N.Night,R.GroupName ORDER BY N.Night,R.GroupName OPTION (MAXRECURSION 0)";
                case Enums.repType.AvailbyProdType:
                    return SuhOccupancy.Nights + "SELECT N.Night,PT.Name AS ProductType,(SELECT COUNT(*) FROM SdlProducts P (NOLOCK) WHERE P.ProductTypeID=PT.ProductTypeID AND P.VenueID=@VenueID " +
                        "AND P.IsActive=@Yes) AS Rooms,(SELECT COUNT(*) FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND " + inHouse + " AND R.ProductID IN " +
                        "(SELECT P.ProductID FROM SdlProducts P (NOLOCK) WHERE P.ProductTypeID=PT.ProductTypeID)) AS Booked FROM Nights N CROSS JOIN SdlProductTypes PT (NOLOCK) " +
                        "WHERE PT.ProductTypeID IN (SELECT P.ProductTypeID FROM SdlProducts P (NOLOCK) WHERE P.ProductID IN " + accommodation + ") ORDER BY N.Night,ProductType OPTION (MAXRECURSION 0)";
                case Enums.repType.ResPerProd:
                    return SuhOccupancy.Nights + "SELECT N.Night,P.Description AS Room,(SELECT COUNT(*) FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND " + inHouse +
                        " AND R.ProductID=P.ProductID) AS Booked FROM Nights N CROSS JOIN SdlProducts P (NOLOCK) WHERE P.IsActive=@Yes AND P.ProductID IN " + accommodation +
                        " ORDER BY N.Night,Room OPTION (MAXRECURSION 0)";
                case Enums.repType.ReservByProdType:
                    return ReportGridForm.GroupBy("SELECT " + ReportGridForm.ProductTypeName("R.ProductID") + " AS ProductType," + nights + pax + " AS Pax," + total + " AS Revenue" + from +
                        " AND R.IsActive=@Yes" + staying, "ProductType", totals, "ProductType");
                case Enums.repType.MealPlan:
                case Enums.repType.CateringForecast:
                    // The meal products booked: each one (meal plan) or their quantities per day (catering forecast).
                    string meals = " FROM SdTransactions T (NOLOCK) INNER JOIN SdlProducts P (NOLOCK) ON P.ProductID=T.ProductID WHERE T.VenueID=@VenueID AND T.Cancel_TransactionID IS NULL " +
                        "AND P.MealCategoryID IS NOT NULL AND T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate";
                    if (mRepType == Enums.repType.CateringForecast)
                        return "SELECT CAST(T.DateEffective AS DATE) AS Day,P.MealCategoryID,P.Description AS Product,SUM(T.Quantity) AS Quantity" + meals +
                            " GROUP BY CAST(T.DateEffective AS DATE),P.MealCategoryID,P.Description ORDER BY Day,P.MealCategoryID,Product";
                    return "SELECT T.DateEffective,T.ReservationID AS Folio," + ReportGridForm.GuestName("T.ContactID") + " AS Guest,P.MealCategoryID,P.Description AS Product,T.Quantity" + meals +
                        " ORDER BY T.DateEffective,T.ReservationID";
                case Enums.repType.Quotes:
                    return quote + "Q.DateArrival AS Arrival,Q.DateDeparture AS Departure,Q.IsConverted AS Converted,Q.FolioNumber FROM SdQuotes Q (NOLOCK) " +
                        "WHERE Q.DateCreated >= @StartDate AND Q.DateCreated <= @EndDate ORDER BY Q.DateCreated";
                case Enums.repType.QuoteEmail:
                    return quote + "C.EmailAddress FROM SdQuotes Q (NOLOCK) INNER JOIN " + ReportGridForm.Contacts + " C (NOLOCK) ON C.ContactID=Q.ContactID " +
                        "WHERE Q.DateCreated >= @StartDate AND Q.DateCreated <= @EndDate AND ISNULL(C.EmailAddress,'') <> '' ORDER BY Q.DateCreated";
                case Enums.repType.QuotersContact:
                    return "SELECT R.ReservationID AS Folio,R.DateArrival AS Arrival,R.DateDepart AS Departure,C.FirstName,C.LastName,C.EmailAddress,C.TelNumberCell,C.TelNumberHome,C.TelNumberWork " +
                        "FROM SdReservations R (NOLOCK) INNER JOIN " + ReportGridForm.Contacts + " C (NOLOCK) ON C.ContactID=R.ContactID WHERE R.VenueID=@VenueID AND R.IsActive=@Yes" + staying +
                        " ORDER BY R.DateArrival";
                case Enums.repType.RoomTypesHistory:
                    return ReportGridForm.GroupBy("SELECT YEAR(R.DateArrival) AS Year,MONTH(R.DateArrival) AS Month," + ReportGridForm.ProductTypeName("R.ProductID") + " AS RoomType," + nights +
                        pax + " AS Pax," + total + " AS Revenue" + from + " AND R.IsActive=@Yes AND R.IsConference=@No AND R.ProductID IN " + accommodation + arriving,
                        "Year,Month,RoomType", totals, "Year,Month,RoomType");
                case Enums.repType.ThreeMthForecast:
                    return "SELECT " + columns + ",R.RateTotal AS NetRoomRate," + total + " AS Total" + from + " AND R.IsActive=@Yes AND R.IsConference=@No AND R.DateArrival >= @StartDate " +
                        "AND R.DateArrival < DATEADD(month,3,@StartDate) ORDER BY R.DateArrival";
                case Enums.repType.GuestComments:
                    return "SELECT S.CompletedDate," + ReportGridForm.GuestName("S.ContactID") + " AS Guest,S.Source,S.ReviewHeader,S.Positive,S.Negative,S.Reply FROM SdSurveys S (NOLOCK) " +
                        "WHERE S.VenueID=@VenueID AND S.CompletedDate >= @StartDate AND S.CompletedDate <= @EndDate ORDER BY S.CompletedDate";
                default:
                    return null;
            }
        }
    }
}
