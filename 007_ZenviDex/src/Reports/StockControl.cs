namespace ZenviDex
{
    /// <summary>
    /// The stock control reports for the chosen range, read from the stock tables: goods on hand,
    /// goods received and returned, issued stock, stock loss and transfers, and stock sales.
    /// </summary>
    public partial class StockControl : ReportGridForm
    {
        public enum reportType
        {
            GrossProfit, Top20SellingProds, BottomMovers, HighestProfitItems, IncomeValue, IssuedStockProducts, GoodsReceived, IncomeAnalysis,
            StockLoss, PrepSheet, VoidTransactions, StockListPerStorageArea, KeyTermsAvailable, StockTransfer, StockVariance, StockOnHand, StockMargins,
            GoodReturned, GoodReceivedPerSup, StockAvailable, IncomeAnalysisByCat, IssuedStockPerUser, GoodsReceivedPerCat, recipeProducts,
            PriceListReport, IssuedStockByReason, IssuedStockByStorageArea, IncomeByType, PromotionalLoss
        }

        private reportType mReportType;
        private string mProductFilter;
        private bool mIncludeEmpty;

        /// <param name="pProductFilter">When not empty, only products whose description holds it.</param>
        /// <param name="pIncludeEmpty">Stock on hand also lists products with nothing on hand.</param>
        public StockControl(reportType pReportType, string pProductFilter, bool pIncludeEmpty) : base("Stock Control")
        {
            mReportType = pReportType;
            mProductFilter = pProductFilter;
            mIncludeEmpty = pIncludeEmpty;
        }

        private const string StorageArea = "(SELECT S.Name FROM SdlStorageAreas S (NOLOCK) WHERE S.AreaID=X.StorageAreaID) AS StorageArea";

        protected override string GetSql()
        {
            string product = " AND (@Product = '' OR " + ProductName("X.ProductID") + " LIKE '%' + @Product + '%')";
            AddParam("@Product", System.Data.SqlDbType.NVarChar, mProductFilter == null ? "" : mProductFilter);

            switch (mReportType)
            {
                case reportType.GoodsReceived:
                case reportType.GoodReceivedPerSup:
                case reportType.GoodsReceivedPerCat:
                case reportType.GoodReturned:
                    return "SELECT H.OrderNumber,H.DateTimeReceived," + AccountName("H.SupplierID") + " AS Supplier," + ProductName("X.ProductID") + " AS Product," +
                        "X.NumUnitsReceived,X.NumUnitsReturned,X.UnitPrice,X.Discount,X.TaxPerc FROM SdlGoodsReceivedDetail X (NOLOCK) " +
                        "INNER JOIN SdlGoodsReceivedHeader H (NOLOCK) ON H.OrderNumber=X.OrderNumber WHERE H.DateTimeReceived >= @StartDate AND H.DateTimeReceived <= @EndDate" +
                        (mReportType == reportType.GoodReturned ? " AND X.NumUnitsReturned > 0" : "") + product + " ORDER BY Supplier,H.DateTimeReceived";
                case reportType.IssuedStockProducts:
                case reportType.IssuedStockPerUser:
                case reportType.IssuedStockByReason:
                case reportType.IssuedStockByStorageArea:
                    return "SELECT X.DateIssued," + StorageArea + "," + ProductName("X.ProductID") + " AS Product,X.Quantity,X.CostPrice,X.Reason," +
                        UserName("X.UserIDIssued") + " AS IssuedBy," + UserName("X.ReceivingUserID") + " AS ReceivedBy FROM SdlIssuedStock X (NOLOCK) " +
                        "WHERE X.DateIssued >= @StartDate AND X.DateIssued <= @EndDate" + product + " ORDER BY X.DateIssued";
                case reportType.StockLoss:
                case reportType.PromotionalLoss:
                    return "SELECT X.DateCreated," + StorageArea + "," + ProductName("X.ProductID") + " AS Product,X.Quantity,X.TransactionID FROM SdlStockLoss X (NOLOCK) " +
                        "WHERE X.DateCreated >= @StartDate AND X.DateCreated <= @EndDate" + product + " ORDER BY X.DateCreated";
                case reportType.StockOnHand:
                case reportType.StockAvailable:
                case reportType.StockListPerStorageArea:
                case reportType.KeyTermsAvailable:
                case reportType.PriceListReport:
                case reportType.StockVariance:
                case reportType.StockTransfer:
                    return "SELECT " + StorageArea + "," + ProductName("X.ProductID") + " AS Product,X.BalanceAvail,X.UnitPrice FROM SdlGoodsOnHand X (NOLOCK) WHERE 1=1" +
                        (mIncludeEmpty ? "" : " AND X.BalanceAvail <> 0") + product + " ORDER BY StorageArea,Product";
                case reportType.VoidTransactions:
                    return "SELECT X.DateEffective,X.PosTabID," + ProductName("X.ProductID") + " AS Product,X.Quantity,X.Amount," + UserName("X.UserID") + " AS UserName " +
                        "FROM SdTransactions X (NOLOCK) WHERE X.PosTabID IS NOT NULL AND X.Cancel_TransactionID IS NOT NULL AND X.DateEffective >= @StartDate AND X.DateEffective <= @EndDate" +
                        product + " ORDER BY X.DateEffective";
                default:
                    // Sales of stock controlled products: quantity, income, cost and gross profit.
                    return "SELECT " + StorageArea + "," + ProductName("X.ProductID") + " AS Product,SUM(X.Quantity) AS Quantity,SUM(X.Amount) AS Income," +
                        "SUM(X.CostPrice) AS Cost,SUM(X.Amount) - SUM(X.CostPrice) AS GrossProfit FROM SdTransactions X (NOLOCK) " +
                        "WHERE X.StorageAreaID IS NOT NULL AND X.ProductID IS NOT NULL AND X.Cancel_TransactionID IS NULL AND X.DateEffective >= @StartDate AND X.DateEffective <= @EndDate" +
                        product + " GROUP BY X.StorageAreaID,X.ProductID ORDER BY " + (mReportType == reportType.BottomMovers ? "Quantity" : "Income DESC");
            }
        }
    }
}
