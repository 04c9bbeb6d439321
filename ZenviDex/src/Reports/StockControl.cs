namespace ZenviDex
{
    /// <summary>
    /// The stock control reports for the chosen range, read from the stock tables: goods on hand,
    /// goods received and returned, issued stock, stock loss and transfers, and stock sales.
    /// </summary>
    public partial class StockControl : ReportGridForm
    {
        /// <summary>
        /// A member with no case of its own in GetSql falls to the default sales query.
        /// </summary>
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

        /// <summary>
        /// This expects the queried table to be aliased X with a StorageAreaID column, so every
        /// query that embeds it must use that alias.
        /// </summary>
        private const string StorageArea = "(SELECT S.Name FROM SdlStorageAreas S (NOLOCK) WHERE S.AreaID=X.StorageAreaID) AS StorageArea";

        protected override string GetSql()
        {
            // When @Product is empty, the first test lets every row through. Otherwise the product
            // name must contain the filter anywhere.
            string product = " AND (@Product = '' OR " + ProductName("X.ProductID") + " LIKE '%' + @Product + '%')";
            // A null filter becomes an empty string, so the empty test above still matches every
            // row rather than comparing with NULL.
            AddParam("@Product", System.Data.SqlDbType.NVarChar, mProductFilter == null ? "" : mProductFilter);
            // This is added for every report type, but only PromotionalLoss reads it.
            AddParam("@Promotions", System.Data.SqlDbType.Int, (int)JalvaVel.LordaliaWCF.Enums.ExpenseTypeConsts.Promotions);

            switch (mReportType)
            {
                case reportType.GoodsReceived:
                case reportType.GoodReceivedPerSup:
                case reportType.GoodsReceivedPerCat:
                case reportType.GoodReturned:
                    // Rows sort per supplier, or per category, or else by receiving date and order
                    // number.
                    string order = mReportType == reportType.GoodReceivedPerSup ? "Supplier,H.DateTimeReceived" :
                        mReportType == reportType.GoodsReceivedPerCat ? "Category,Product,H.DateTimeReceived" : "H.DateTimeReceived,H.OrderNumber";
                    // There is one row per received detail line. GoodReturned keeps only the lines
                    // with units returned.
                    return "SELECT H.OrderNumber,H.DateTimeReceived," + AccountName("H.SupplierID") + " AS Supplier," + ProductTypeName("X.ProductID") + " AS Category," +
                        ProductName("X.ProductID") + " AS Product,X.NumUnitsReceived,X.NumUnitsReturned,X.UnitPrice,X.Discount,X.TaxPerc FROM SdlGoodsReceivedDetail X (NOLOCK) " +
                        "INNER JOIN SdlGoodsReceivedHeader H (NOLOCK) ON H.OrderNumber=X.OrderNumber WHERE H.DateTimeReceived >= @StartDate AND H.DateTimeReceived <= @EndDate" +
                        (mReportType == reportType.GoodReturned ? " AND X.NumUnitsReturned > 0" : "") + product + " ORDER BY " + order;
                case reportType.IssuedStockProducts:
                    // There is one row per product, with quantity and cost summed over the range.
                    return "SELECT " + ProductName("X.ProductID") + " AS Product,SUM(X.Quantity) AS Quantity,SUM(X.CostPrice) AS CostPrice FROM SdlIssuedStock X (NOLOCK) " +
                        "WHERE X.DateIssued >= @StartDate AND X.DateIssued <= @EndDate" + product + " GROUP BY X.ProductID ORDER BY Product";
                case reportType.IssuedStockPerUser:
                case reportType.IssuedStockByReason:
                case reportType.IssuedStockByStorageArea:
                    // The three per-line issue reports share this query and differ only in the
                    // first sort key, each followed by the issue date.
                    return "SELECT X.DateIssued," + StorageArea + "," + ProductName("X.ProductID") + " AS Product,X.Quantity,X.CostPrice,X.Reason," +
                        UserName("X.UserIDIssued") + " AS IssuedBy," + UserName("X.ReceivingUserID") + " AS ReceivedBy FROM SdlIssuedStock X (NOLOCK) " +
                        "WHERE X.DateIssued >= @StartDate AND X.DateIssued <= @EndDate" + product + " ORDER BY " +
                        (mReportType == reportType.IssuedStockPerUser ? "ReceivedBy" : mReportType == reportType.IssuedStockByReason ? "X.Reason" : "StorageArea") + ",X.DateIssued";
                case reportType.StockLoss:
                case reportType.PromotionalLoss:
                    // PromotionalLoss keeps only losses whose transaction has the Promotions
                    // expense type. A loss with a null TransactionID never matches the IN test and
                    // is left out.
                    return "SELECT X.DateCreated," + StorageArea + "," + ProductName("X.ProductID") + " AS Product,X.Quantity,X.Reason,X.TransactionID FROM SdlStockLoss X (NOLOCK) " +
                        "WHERE X.DateCreated >= @StartDate AND X.DateCreated <= @EndDate" + (mReportType == reportType.PromotionalLoss ? " AND X.TransactionID IN (SELECT T.TransactionID FROM SdTransactions T (NOLOCK) WHERE T.ExpenseTypeID=@Promotions)" : "") +
                        product + " ORDER BY X.DateCreated";
                case reportType.StockTransfer:
                    return "SELECT X.TransferDate,(SELECT S.Name FROM SdlStorageAreas S (NOLOCK) WHERE S.AreaID=X.FromStorageAreaID) AS FromArea," +
                        "(SELECT S.Name FROM SdlStorageAreas S (NOLOCK) WHERE S.AreaID=X.ToStorageAreaID) AS ToArea," + ProductName("X.ProductID") + " AS Product,X.Units," +
                        UserName("X.UserID") + " AS UserName FROM SdlStockTransfer X (NOLOCK) WHERE X.TransferDate >= @StartDate AND X.TransferDate <= @EndDate" + product + " ORDER BY X.TransferDate";
                case reportType.StockVariance:
                    // Only rows whose count differs from the balance are listed. Variance is
                    // recorded minus balance, e.g. 12 counted against 10 gives 2.
                    return "SELECT X.StockTakeDateTime," + StorageArea + "," + ProductName("X.ProductID") + " AS Product,X.BalanceAvailable,X.UnitsRecorded," +
                        "X.UnitsRecorded - X.BalanceAvailable AS Variance FROM SdlStockTake X (NOLOCK) WHERE X.StockTakeDateTime >= @StartDate AND X.StockTakeDateTime <= @EndDate " +
                        "AND X.BalanceAvailable <> X.UnitsRecorded" + product + " ORDER BY StorageArea,Product";
                case reportType.StockAvailable:
                    // Stock on hand per product, over all storage areas.
                    return "SELECT " + ProductTypeName("X.ProductID") + " AS Category," + ProductName("X.ProductID") + " AS Product,SUM(X.BalanceAvail) AS BalanceAvail,SUM(X.BalanceAvail * X.UnitPrice) AS Value " +
                        "FROM SdlGoodsOnHand X (NOLOCK) WHERE X.BalanceAvail > 0" + product + " GROUP BY X.ProductID ORDER BY Category,Product";
                case reportType.StockOnHand:
                case reportType.StockListPerStorageArea:
                case reportType.KeyTermsAvailable:
                    // "1=1" lets each optional clause start with AND. StockOnHand drops only zero
                    // balances, keeping negatives, and with mIncludeEmpty drops none. The other
                    // two list positive balances only.
                    return "SELECT " + StorageArea + "," + ProductName("X.ProductID") + " AS Product,X.BalanceAvail,X.UnitPrice,X.BalanceAvail * X.UnitPrice AS Value FROM SdlGoodsOnHand X (NOLOCK) WHERE 1=1" +
                        (mReportType == reportType.StockOnHand ? (mIncludeEmpty ? "" : " AND X.BalanceAvail <> 0") : " AND X.BalanceAvail > 0") + product +
                        (mReportType == reportType.StockListPerStorageArea ? " ORDER BY StorageArea,Product" : " ORDER BY Product,StorageArea");
                case reportType.PrepSheet:
                    // Per storage area and product: the balance on hand now (SdlGoodsOnHand), the range's sales from the area, the opening
                    // balance before them, and whether the balance is at the product's re-order level.
                    return "SELECT " + StorageArea + ",P.Description AS Product,X.Remaining + ISNULL(S.Sold,0) AS Opening,ISNULL(S.Sold,0) AS Sold,X.Remaining,P.ReOrderLevel," +
                        "CASE WHEN X.Remaining <= P.ReOrderLevel THEN @Yes ELSE @No END AS ReOrder FROM (SELECT G.StorageAreaID,G.ProductID,SUM(G.BalanceAvail) AS Remaining " +
                        "FROM SdlGoodsOnHand G (NOLOCK) GROUP BY G.StorageAreaID,G.ProductID) X INNER JOIN SdlProducts P (NOLOCK) ON P.ProductID=X.ProductID LEFT OUTER JOIN " +
                        "(SELECT T.StorageAreaID,T.ProductID,SUM(T.Quantity) AS Sold FROM SdTransactions T (NOLOCK) WHERE T.VenueID=@VenueID AND T.Cancel_TransactionID IS NULL " +
                        "AND T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate GROUP BY T.StorageAreaID,T.ProductID) S ON S.StorageAreaID=X.StorageAreaID AND S.ProductID=X.ProductID " +
                        "WHERE P.VenueID=@VenueID AND P.IsActive=@Yes" + product + " ORDER BY StorageArea,Product";
                case reportType.PriceListReport:
                case reportType.StockMargins:
                case reportType.recipeProducts:
                    // The price list takes all active products, recipe products only those marked
                    // as recipes, and margins only stock items. Margins sort by ProfitMargin
                    // ascending, lowest first.
                    return "SELECT " + ProductTypeName("X.ProductID") + " AS Category,X.Description AS Product,X.Price,X.ProfitMargin FROM SdlProducts X (NOLOCK) " +
                        "WHERE X.VenueID=@VenueID AND X.IsActive=@Yes" + (mReportType == reportType.recipeProducts ? " AND X.IsRecipe=@Yes" : "") +
                        (mReportType == reportType.StockMargins ? " AND X.StockItem=@Yes" : "") + product + " ORDER BY " + (mReportType == reportType.StockMargins ? "X.ProfitMargin" : "Category,Product");
                case reportType.VoidTransactions:
                    // Voids are transactions on a POS tab that carry a Cancel_TransactionID, the
                    // rows every other sales query here excludes.
                    return "SELECT X.DateEffective,X.PosTabID," + ProductName("X.ProductID") + " AS Product,X.Quantity,X.Amount," + UserName("X.UserID") + " AS UserName " +
                        "FROM SdTransactions X (NOLOCK) WHERE X.VenueID=@VenueID AND X.PosTabID IS NOT NULL AND X.Cancel_TransactionID IS NOT NULL AND X.DateEffective >= @StartDate AND X.DateEffective <= @EndDate" +
                        product + " ORDER BY X.DateEffective";
                case reportType.IncomeByType:
                    // Sales, expenses and payments of the tables that are not deleted, per table type (SdPosTabs.TableTypeID), by creation date.
                    return "SELECT P.TableTypeID,COUNT(DISTINCT P.PosTabID) AS Tables,SUM(CASE WHEN X.PaymentTypeID IS NULL AND X.ExpenseTypeID IS NULL THEN X.Amount ELSE 0 END) AS Sales," +
                        "SUM(CASE WHEN X.ExpenseTypeID IS NOT NULL THEN X.Amount ELSE 0 END) AS Expenses,SUM(CASE WHEN X.PaymentTypeID IS NOT NULL THEN X.Amount ELSE 0 END) AS Payments " +
                        "FROM SdTransactions X (NOLOCK) INNER JOIN SdPosTabs P (NOLOCK) ON P.PosTabID=X.PosTabID WHERE X.VenueID=@VenueID AND P.IsDeleted=@No AND X.Cancel_TransactionID IS NULL " +
                        "AND X.DateCreated >= @StartDate AND X.DateCreated <= @EndDate GROUP BY P.TableTypeID ORDER BY P.TableTypeID";
                case reportType.IncomeAnalysis:
                case reportType.IncomeAnalysisByCat:
                    // Sales per product (income analysis) or per product type (category).
                    string key = mReportType == reportType.IncomeAnalysis ? "Product" : "Category";
                    // Rows without a storage area or product are left out. GrossProfit is income
                    // less cost, e.g. 120 less 45 gives 75.
                    return GroupBy("SELECT " + (mReportType == reportType.IncomeAnalysis ? ProductName("X.ProductID") : ProductTypeName("X.ProductID")) + " AS " + key + ",X.Quantity,X.Amount,X.CostPrice FROM SdTransactions X (NOLOCK) WHERE X.VenueID=@VenueID " +
                        "AND X.StorageAreaID IS NOT NULL AND X.ProductID IS NOT NULL AND X.Cancel_TransactionID IS NULL AND X.DateEffective >= @StartDate AND X.DateEffective <= @EndDate" + product,
                        key, "SUM(Quantity) AS Quantity,SUM(Amount) AS Income,SUM(CostPrice) AS Cost,SUM(Amount) - SUM(CostPrice) AS GrossProfit", "Income DESC");
                default:
                    // Sales of stock controlled products: quantity, income, cost and gross profit.
                    string top = mReportType == reportType.Top20SellingProds ? "TOP 20 " : "";
                    string sort = mReportType == reportType.BottomMovers ? "Quantity" : mReportType == reportType.Top20SellingProds ? "Quantity DESC" :
                        mReportType == reportType.HighestProfitItems ? "GrossProfit DESC" : mReportType == reportType.GrossProfit ? "StorageArea,Product" : "Income DESC";
                    return "SELECT " + top + StorageArea + "," + ProductName("X.ProductID") + " AS Product,SUM(X.Quantity) AS Quantity,SUM(X.Amount) AS Income," +
                        "SUM(X.CostPrice) AS Cost,SUM(X.Amount) - SUM(X.CostPrice) AS GrossProfit FROM SdTransactions X (NOLOCK) " +
                        "WHERE X.VenueID=@VenueID AND X.StorageAreaID IS NOT NULL AND X.ProductID IS NOT NULL AND X.Cancel_TransactionID IS NULL AND X.DateEffective >= @StartDate AND X.DateEffective <= @EndDate" +
                        product + " GROUP BY X.StorageAreaID,X.ProductID ORDER BY " + sort;
            }
        }
    }
}
