using JalvaVel.LordaliaWCF;

namespace ZenviDex
{
    /// <summary>
    /// Transaction reports for the chosen range: by reservation, by product type, occupancy by
    /// rate, POS income by product, cash flow forecast of coming arrivals, or per sales department.
    /// </summary>
    public class FennolioTransaction : ReportGridForm
    {
        private Enums.FennolioTransactionReportName mReportName;

        public FennolioTransaction(Enums.FennolioTransactionReportName pReportName) : base("Transactions")
        {
            mReportName = pReportName;
        }

        protected override string GetSql()
        {
            string range = " T.VenueID=@VenueID AND T.Cancel_TransactionID IS NULL AND T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate";

            switch (mReportName)
            {
                case Enums.FennolioTransactionReportName.TransactionsByNode:
                    return "SELECT P.ProductTypeID,(SELECT PT.Name FROM SdlProductTypes PT (NOLOCK) WHERE PT.ProductTypeID=P.ProductTypeID) AS ProductType," +
                        "SUM(T.Quantity) AS Quantity,SUM(T.Amount) AS Amount FROM SdTransactions T (NOLOCK) INNER JOIN SdlProducts P (NOLOCK) ON P.ProductID=T.ProductID WHERE" +
                        range + " GROUP BY P.ProductTypeID ORDER BY ProductType";
                case Enums.FennolioTransactionReportName.OccupancyByRate:
                    return "SELECT R.RateNameID,(SELECT N.Name FROM SdlRateNames N (NOLOCK) WHERE N.RateNameID=R.RateNameID) AS Rate,COUNT(*) AS Reservations," +
                        "SUM(DATEDIFF(day,R.DateArrival,R.DateDepart)) AS RoomNights FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.DateArrival <= @EndDate AND R.DateDepart > @StartDate " +
                        "GROUP BY R.RateNameID ORDER BY Rate";
                case Enums.FennolioTransactionReportName.POSIncomeBySales:
                    return "SELECT " + ProductName("T.ProductID") + " AS Product,SUM(T.Quantity) AS Quantity,SUM(T.Amount) AS Amount FROM SdTransactions T (NOLOCK) " +
                        "WHERE T.PosTabID IS NOT NULL AND T.ProductID IS NOT NULL AND" + range + " GROUP BY T.ProductID ORDER BY Amount DESC";
                case Enums.FennolioTransactionReportName.CashflowForecast:
                    return "SELECT " + ReservationColumns + "," + ReservationTotal + " AS Balance FROM SdReservations R (NOLOCK) " +
                        "WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.DateArrival >= @StartDate AND R.DateArrival <= @EndDate ORDER BY R.DateArrival";
                case Enums.FennolioTransactionReportName.ManageByDept:
                    return "SELECT T.SalesDepartmentID,(SELECT D.Name FROM SdlSalesDepartments D (NOLOCK) WHERE D.DepartmentID=T.SalesDepartmentID) AS Department," +
                        "SUM(T.Amount) AS Amount FROM SdTransactions T (NOLOCK) WHERE" + range + " GROUP BY T.SalesDepartmentID ORDER BY Department";
                default:
                    return "SELECT T.ReservationID AS Folio,T.TransactionID,T.DateEffective," + ProductName("T.ProductID") + " AS Product,T.Comments,T.Quantity,T.Amount," +
                        UserName("T.UserID") + " AS UserName FROM SdTransactions T (NOLOCK) WHERE" + range + " ORDER BY T.ReservationID,T.DateEffective";
            }
        }
    }
}
