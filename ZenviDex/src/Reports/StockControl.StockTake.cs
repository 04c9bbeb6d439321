using System.Data;

namespace ZenviDex
{
    public partial class StockControl
    {
        /// <summary>
        /// Shows the variance report of one stock take (ZenviDex StockTakeVariance): each product
        /// of its list with the balance on hand, the units recorded, the variance, the costs and the
        /// reason, as the stock-take list (SdlStockTake) holds them.
        /// </summary>
        public static void RunStockTakeVarianceReport(int pScheduleID)
        {
            StockTakeVarianceReport report = new StockTakeVarianceReport(pScheduleID);
            report.LoadReport();
            report.ShowDialog();
        }

        private class StockTakeVarianceReport : StockControl
        {
            private readonly int mScheduleID;

            public StockTakeVarianceReport(int pScheduleID) : base(reportType.StockVariance, "", false)
            {
                mScheduleID = pScheduleID;
            }

            protected override string GetSql()
            {
                AddParam("@ScheduleID", SqlDbType.Int, mScheduleID);
                return "SELECT " + ProductName("X.ProductID") + " AS Product,X.StockTakeDateTime,X.BalanceAvailable,X.UnitsRecorded,X.UnitsRecorded-X.BalanceAvailable AS Variance," +
                    "X.CostPrice,X.VarianceCost,X.Reason FROM SdlStockTake X (NOLOCK) WHERE X.ScheduleID=@ScheduleID ORDER BY Product";
            }
        }
    }
}
