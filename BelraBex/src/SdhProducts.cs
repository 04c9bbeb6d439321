/*
 * Keeps the product list in memory and answers product questions from it. LoadAll reads every
 * SdlProducts row into an SdhProduct, Reload stores that list in SdlCache.Products, and most other
 * methods walk that list, often together with SdlCache.ProductTypes, by linear search. A few
 * methods query the stock tables directly, for balances or for products with no cost price.
 * GetCRSProductID, GetCRSProductTypeID and GetPOSProductID save a new product or product type when
 * no name matches, then append it to the cache. Load the cache before running lookups, because
 * many of them iterate the shared lists without a null test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// Every member is static and works on the lists held in SdlCache, so an instance made with the
    /// empty constructor carries no state of its own.
    /// </summary>
    public class SdhProducts
    {
        public SdhProducts()
        {
        }

        // Reload all products to memory
        public static bool Reload()
        {
            // The whole list reference is swapped at once. If LoadAll throws, the assignment never
            // runs, the previous cached list stays in place and the exception reaches the caller.
            // So this method either returns true or throws.
            SdlCache.Products = LoadAll();
            return true;
        }

        // Get active products sold in the categories linked to a terminal
        public static List<SdhProduct> LoadPosProducts(int ternimalId)
        {
            // Works in two steps. It first reads the category IDs linked to the terminal from
            // SxCategoryStorageArea. It then filters the cached products in memory, so
            // SdlCache.Products must already be loaded. If it is null, the LINQ Where throws
            // ArgumentNullException, which the catch below wraps.
            List<SdhProduct> list = new List<SdhProduct>();
            List<int> categoryIDs = new List<int>();
            SqlConnection cn = SBase.Utils.newConnection();
            // The terminal ID is passed through SBase.Utils.SQLSetIdStr before being concatenated
            // into the query text.
            string sql = "SELECT CategoryID FROM SxCategoryStorageArea WHERE TerminalID=" + SBase.Utils.SQLSetIdStr(ternimalId);

            try
            {
                cn.Open();
                SqlCommand command = new SqlCommand(sql, cn);
                SqlDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    int categoryID = SBase.Utils.SQLGetId(dr, 0);
                    categoryIDs.Add(categoryID);
                }
                // The reader is drained and the connection closed before the in-memory filtering
                // starts, so no connection stays open while products are matched.
                dr.Close();
                cn.Close();

                // A terminal with no linked categories gets an empty list, never null.
                if (categoryIDs.Count <= 0) { return list; }

                foreach (int id in categoryIDs)
                {
                    // A product matches a category when its ProductTypeID or any of CategoryID2 to
                    // CategoryID5 equals the category ID, and it must also be active and not
                    // flagged NeverSold. For example, with category 12, a product whose
                    // ProductTypeID is 5 and CategoryID3 is 12 matches.
                    IEnumerable<SdhProduct> products = SdlCache.Products.Where(prod =>
                        ((prod.ProductTypeID == id) || (prod.CategoryID2 == id) || (prod.CategoryID3 == id) || (prod.CategoryID4 == id) || (prod.CategoryID5 == id))
                        && (prod.IsActive) && (!prod.NeverSold));

                    foreach (SdhProduct product in products)
                    {
                        // A product reachable through two of the terminal's categories would
                        // otherwise be added once per category. The result is ordered first by the
                        // category order the query returned, then by cache order.
                        if (!list.Contains(product))
                        {
                            list.Add(product);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Closing here also releases a reader that was still open when the failure
                // happened. The original exception is kept as the inner exception.
                cn.Close();
                throw new Exception("Could not load terminal products", exc);
            }

            return list;
        }

        // Get all products to memory
        public static List<SdhProduct> LoadAll()
        {
            // Builds one wide SELECT and maps each row to an SdhProduct by column position. The
            // index used for each field must match the order of the select list, so adding,
            // removing or moving a column shifts every later index.
            DataTable dt = new DataTable();
            List<SdhProduct> list = new List<SdhProduct>();
            string sql;
            SqlCommand command;
            SqlConnection cn;
            SqlDataReader dr;
            int ID;

            cn = SBase.Utils.newConnection();

            try
            {
                // I cannot find any other way to find if a product is used on transactions (via a join)
                // It is probably because SdlProducts is linked to different tables. Anyway!
                sql = "SELECT SdlProducts.ProductID,SdlProducts.ProductTypeID,SdlProducts.VenueID,SdlProducts.IsActive,SdlProducts.IsTaxable," +
                    "SdlProducts.IntBlocked,SdlProducts.IsHidden,SdlProducts.IsDummy,SdlProducts.Name,SdlProducts.Description,SdlProducts.DateCreated," +
                    "SdlProducts.DispSequence,SdlProducts.ColForeR,SdlProducts.ColForeG,SdlProducts.ColForeB,SdlProducts.ColBackR,SdlProducts.ColBackG," +
                    "SdlProducts.ColBackB,SdlProducts.ImageIndex,SdlProducts.Postings,SdlProducts.ProductStatusID,SdlProducts.CostPerc,SdlProducts.IsCustomRatePackage," +
                    "SdlProducts.Image1ID,SdlProducts.Image2ID,SdlProducts.Image3ID,SdlProducts.Image4ID,SdlProducts.ExcludeFromSurveys,SdlProducts.SubCategoryID,SdlProducts.StockItem," +
                    "SdlProducts.PackageName,SdlProducts.NumUnitsInPackage,SdlProducts.TransferPackageOnly,SdlProducts.ProfitMargin,SdlProducts.ReOrderLevel,SdlProducts.PackagesOnHand,SdlProducts.NeverSold," +
                    "SdlProducts.ReOrderResponsible_UserID1,SdlProducts.ReOrderResponsible_UserID2,SdlProducts.StorageAreas,SdlProducts.SellingOptions,SdlProducts.IsRecipe,SdlProducts.CanBeSoldSmallerUnits,SdlProducts.NeverSoldSmallerUnits,SdlProducts.OnlySoldSmallerUnits,SdlProducts.SmallUnitProductID," +
                    "SdlProducts.MasterProductID,SdlProducts.Responsible_UserID,SdlProducts.MeasurementTypeID,SdlProducts.SalesQuantity,SdlProducts.IsSmallProduct,SdlProducts.NeverIssued,SdlProducts.OwnWebsiteProduct," +
                    "SdlProducts.SubCategoryID2,SdlProducts.SubCategoryID3,SdlProducts.SubCategoryID4,SdlProducts.SubCategoryID5," +
                    "SdlProducts.CategoryID2,SdlProducts.CategoryID3,SdlProducts.CategoryID4,SdlProducts.CategoryID5,"  +
                    "SdlProducts.MiniBarCategoryID,SdlProducts.MiniBarStorageAreaID," +
                    "SdlProducts.Price," +
                    "SdlProducts.CanBePurchased,SdlProducts.IsBulkProduct,SdlProducts.MeasurementID,SdlProducts.MealCategoryID,SdlProducts.BarCode,SdlProducts.CostPrice,SdlProducts.CostPriceDate,SdlProducts.MaySwopInPos,SdlProducts.StartTime,SdlProducts.EndTime,SdlProducts.BookingIntervalID,SdlProducts.Scale_ProductID,SdlProducts.Scale_Price,SdlProducts.ScaleFont1,SdlProducts.ScaleFont2," +
                    "(SELECT COUNT(SdTransactions.TransactionID) FROM SdTransactions WITH (NOLOCK) WHERE SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID=SdlProducts.ProductID) AS TransExist," +
                    "SdlProducts.CanBeSoldAsDouble" +
                    (!SdlCache.ActiveVenue.PastelExludeSuppliersGRVs ? ",(SELECT COUNT(SdlGoodsReceivedDetail.ProductID) FROM SdlGoodsReceivedDetail WITH (NOLOCK) WHERE SdlGoodsReceivedDetail.ProductID=SdlProducts.ProductID) AS Purchased" : ",0") +
                    ",SdlProducts.IsPortioned,SdlProducts.Portions,SdlProducts.CanBeSoldAsPortion,SdlProducts.NeverSoldAsPortion,SdlProducts.OnlySoldAsPortion,SdlProducts.PortionedProductID,SdlProducts.PermitWithinRecipe" +
                    ",SdlProducts.SoldViaScale" +
                " FROM SdlProducts ORDER BY SdlProducts.VenueID, SdlProducts.DispSequence, SdlProducts.ProductTypeID ,SdlProducts.Name";

                // TransExist counts the product's transactions whose Cancel_TransactionID is null.
                // Purchased counts its goods-received detail rows, unless
                // ActiveVenue.PastelExludeSuppliersGRVs is set; in that case a literal 0 is
                // selected, which keeps index 81 and everything after it in place. The ORDER BY on
                // venue, display sequence, type and name sets the order of the cached list.
                command = new SqlCommand(sql, cn);
                cn.Open();
                dr = command.ExecuteReader();
                // DataTable.Load reads the reader to the end, so the connection can be closed
                // before any row is mapped.
                dt.Load(dr);
                cn.Close();
                dr.Close();

                // An empty result gives an empty list, which Reload then stores as the cache.
                if (dt.Rows != null)
                {
                    SdhProduct p;
                    foreach (DataRow res in dt.Rows)
                    {
                        // The ID is given both to the constructor and to ProductID.
                        ID = Convert.ToInt32(res[0]);
                        p = new SdhProduct(ID);

                        p.ProductID = ID;
                        p.ProductTypeID = Convert.ToInt32(res[1]);
                        p.VenueID = Convert.ToInt32(res[2]);
                        // Boolean and numeric columns read here without a DBNull test are assumed
                        // to be non-null. A null in one of them makes Convert throw, and the whole
                        // load then fails through the catch.
                        p.IsActive = Convert.ToBoolean(res[3]);
                        p.IsTaxable = Convert.ToBoolean(res[4]);
                        p.IsHidden = Convert.ToBoolean(res[6]);
                        p.Name = Convert.ToString(res[8]);
                        // The nullable columns follow one pattern: null text becomes an empty
                        // string, null IDs become -1 and null amounts become 0.
                        p.Description = (res[9] == DBNull.Value) ? "" : Convert.ToString(res[9]);
                        p.DateCreated = Convert.ToDateTime(res[10]);
                        p.DisplaySequence = Convert.ToInt32(res[11]);
                        // Convert.ToByte throws OverflowException for a stored colour component
                        // outside 0 to 255, which aborts the whole load.
                        p.ForeColorR = Convert.ToByte(res[12]);
                        p.ForeColorG = Convert.ToByte(res[13]);
                        p.ForeColorB = Convert.ToByte(res[14]);
                        p.BackColorR = Convert.ToByte(res[15]);
                        p.BackColorG = Convert.ToByte(res[16]);
                        p.BackColorB = Convert.ToByte(res[17]);
                        p.ImageIndex = Convert.ToInt32(res[18]);
                        p.Postings = (res[19] == DBNull.Value) ? "" : Convert.ToString(res[19]);
                        // A missing status is stored as -1, so it can be told apart from any real
                        // status ID.
                        p.ProductStatusID = (res[20] == DBNull.Value) ? -1 : Convert.ToInt32(res[20]);
                        p.CostPerc = (res[21] == DBNull.Value) ? 0.0M : Convert.ToDecimal(res[21]);
                        p.IsCustomRatePackage = Convert.ToBoolean(res[22]);
                        p.Image1ID = (res[23] == DBNull.Value) ? -1 : Convert.ToInt32(res[23]);
                        p.Image2ID = (res[24] == DBNull.Value) ? -1 : Convert.ToInt32(res[24]);
                        p.Image3ID = (res[25] == DBNull.Value) ? -1 : Convert.ToInt32(res[25]);
                        p.Image4ID = (res[26] == DBNull.Value) ? -1 : Convert.ToInt32(res[26]);
                        p.ExcludeFromSurveys = Convert.ToBoolean(res[27]);
                        p.SubCategoryID = (res[28] == DBNull.Value) ? -1 : Convert.ToInt32(res[28]);
                        p.IsStockItem = Convert.ToBoolean(res[29]);
                        p.PackageName = Convert.ToString(res[30]);
                        p.NumUnitsInPackage = (res[31] == DBNull.Value) ? 0 : Convert.ToInt32(res[31]);
                        p.TransferPackageOnly = Convert.ToBoolean(res[32]);
                        p.ProfitMargin = (res[33] == DBNull.Value) ? 0D : Convert.ToDouble(res[33]);
                        p.ReOrderLevel = (res[34] == DBNull.Value) ? 0 : Convert.ToInt32(res[34]);
                        p.PackagesOnHand = Convert.ToInt32(res[35]);
                        p.NeverSold = Convert.ToBoolean(res[36]);
                        p.ResponsibleEmployee1ID = res[37] == DBNull.Value ? -1 : Convert.ToInt32(res[37]);
                        p.ResponsibleEmployee2ID = res[38] == DBNull.Value ? -1 : Convert.ToInt32(res[38]);

                        // StorageAreas is stored as comma-separated text. Empty pieces are
                        // skipped, so "3,7," gives [3, 7]. A piece that is not an integer makes
                        // Convert.ToInt32 throw and aborts the load.
                        string[] strStorageAreas = Convert.ToString(res[39]).Split(new char[] { ',' });
                        List<int> list2 = new List<int>();
                        if (strStorageAreas != null)
                        {
                            foreach (string res2 in strStorageAreas)
                            {
                                if (!string.IsNullOrEmpty(res2))
                                {
                                    list2.Add(Convert.ToInt32(res2));
                                }
                            }
                        }
                        p.StorageAreas = list2;

                        // SellingOptions uses the same comma-separated format and parsing as
                        // StorageAreas, reusing the array variable.
                        strStorageAreas = Convert.ToString(res[40]).Split(new char[] { ',' });
                        List<int> list3 = new List<int>();
                        if (strStorageAreas != null)
                        {
                            foreach (string res3 in strStorageAreas)
                            {
                                if (!string.IsNullOrEmpty(res3))
                                {
                                    list3.Add(Convert.ToInt32(res3));
                                }
                            }
                        }
                        p.SellingOptions = list3;
                        
                        p.IsRecipe = Convert.ToBoolean(res[41]);
                        p.CanBeSoldSmallerUnits = Convert.ToBoolean(res[42]);
                        p.NeverSoldSmallerUnits = Convert.ToBoolean(res[43]);
                        p.OnlySoldSmallerUnits = Convert.ToBoolean(res[44]);
                        // A null SmallUnitProductID or MasterProductID becomes -1.
                        // GetCurrentBalanceInStorageAreaForSmaillerUnit treats only values above
                        // zero as a real master product.
                        p.SmallUnitsProductID = (res[45] == DBNull.Value) ? -1 : Convert.ToInt32(res[45]);
                        p.MasterProductID = (res[46] == DBNull.Value) ? -1 : Convert.ToInt32(res[46]);
                        p.Responsible_UserID = (res[47] == DBNull.Value) ? -1 : Convert.ToInt32(res[47]);
                        p.MeasurementTypeID = (res[48] == DBNull.Value) ? 0 : Convert.ToInt32(res[48]);
                        // SalesQuantity is 0 when null. The smaller-unit balance calculation then
                        // skips its division.
                        p.SalesQuantity = (res[49] == DBNull.Value) ? 0 : Convert.ToDecimal(res[49]);
                        p.IsSmallProduct = Convert.ToBoolean(res[50]);
                        p.NeverIssued = Convert.ToBoolean(res[51]);
                        p.OwnWebsiteProduct = Convert.ToBoolean(res[52]);
                        p.SubCategoryID2 = (res[53] == DBNull.Value) ? -1 : Convert.ToInt32(res[53]);
                        p.SubCategoryID3 = (res[54] == DBNull.Value) ? -1 : Convert.ToInt32(res[54]);
                        p.SubCategoryID4 = (res[55] == DBNull.Value) ? -1 : Convert.ToInt32(res[55]);
                        p.SubCategoryID5 = (res[56] == DBNull.Value) ? -1 : Convert.ToInt32(res[56]);
                        p.CategoryID2 = (res[57] == DBNull.Value) ? -1 : Convert.ToInt32(res[57]);
                        p.CategoryID3 = (res[58] == DBNull.Value) ? -1 : Convert.ToInt32(res[58]);
                        p.CategoryID4 = (res[59] == DBNull.Value) ? -1 : Convert.ToInt32(res[59]);
                        p.CategoryID5 = (res[60] == DBNull.Value) ? -1 : Convert.ToInt32(res[60]);
                        p.MiniBarCategoryID = (res[61] == DBNull.Value) ? -1 : Convert.ToInt32(res[61]);
                        p.MiniBarStorageAreaID = (res[62] == DBNull.Value) ? -1 : Convert.ToInt32(res[62]);
                        // A null price becomes -1 rather than 0, so a product with no price can be
                        // told apart from one priced at zero.
                        p.Price = (res[63] == DBNull.Value) ? -1M : Convert.ToDecimal(res[63]);
                        p.CanBePurchased = Convert.ToBoolean(res[64]);
                        p.IsBulkProduct = Convert.ToBoolean(res[65]);
                        p.MeasurementID = (res[66] == DBNull.Value) ? -1 : Convert.ToInt32(res[66]);
                        p.MealCategoryID = (res[67] == DBNull.Value) ? -1 : Convert.ToInt32(res[67]);
                        p.BarCode = (res[68] == DBNull.Value) ? "" : Convert.ToString(res[68]);
                        p.CostPrice = (res[69] == DBNull.Value) ? 0 : Convert.ToDecimal(res[69]);
                        // A null cost price date becomes SqlDateTime.MinValue, the smallest SQL
                        // Server datetime, not DateTime.MinValue.
                        p.CostPriceDate = (res[70] == DBNull.Value) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : Convert.ToDateTime(res[70]);
                        p.MaySwopInPos = Convert.ToBoolean(res[71]);
                        p.StartTime = (res[72] == DBNull.Value) ? "" : Convert.ToString(res[72]);
                        p.EndTime = (res[73] == DBNull.Value) ? "" : Convert.ToString(res[73]);
                        p.BookingIntervalID = (res[74] == DBNull.Value) ? -1 : Convert.ToInt32(res[74]);
                        p.ScaleProductID = (res[75] == DBNull.Value) ? -1 : Convert.ToInt32(res[75]);
                        p.ScaleProductPrice = (res[76] == DBNull.Value) ? 0 : Convert.ToDecimal(res[76]);
                        // When the scale font columns are null, the fixed defaults 7 and 3 are
                        // used.
                        p.ScaleFont1 = (res[77] == DBNull.Value) ? 7 : Convert.ToInt32(res[77]);
                        p.ScaleFont2 = (res[78] == DBNull.Value) ? 3 : Convert.ToInt32(res[78]);
                        // These columns are turned into flags: a count of 3 gives true, while a
                        // count of 0 or a null gives false.
                        p.TransExist = (res[79] != DBNull.Value) && (Convert.ToInt32(res[79]) > 0);
                        p.CanBeSoldAsDouble = (res[80] != DBNull.Value) && (Convert.ToBoolean(res[80]));
                        // When the venue excludes supplier GRVs, the selected literal 0 makes
                        // Purchased false for every product.
                        p.Purchased = (res[81] != DBNull.Value) && (Convert.ToInt32(res[81]) > 0);
                        p.IsPortioned = (res[82] != DBNull.Value) && (Convert.ToBoolean(res[82]));
                        p.Portions = (res[83] == DBNull.Value) ? 0 : Convert.ToInt32(res[83]);
                        // The portion flags are read without a DBNull test, so they must be
                        // non-null in the table.
                        p.CanBeSoldAsPortions = Convert.ToBoolean(res[84]);
                        p.NeverSoldAsPortions = Convert.ToBoolean(res[85]);
                        p.OnlySoldAsPortions = Convert.ToBoolean(res[86]);
                        p.PortionedProductID = (res[87] == DBNull.Value) ? -1 : Convert.ToInt32(res[87]);
                        p.PermitWithinRecipe = Convert.ToBoolean(res[88]);
                        p.SoldViaScale = Convert.ToBoolean(res[89]);

                        list.Add(p);
                    }
                }

                return list;
            }
            catch (Exception exc)
            {
                // The rethrown exception keeps the original message and has the original as its
                // inner exception.
                cn.Close();
                throw new Exception(exc.Message, exc);
            }
        }

        /// <summary>
        /// Answers whether a non-accommodation product is charged on arrival. IDs of zero or below
        /// return true straight away. A positive ID whose product is not non-accommodation,
        /// according to SdlCache.IsNonAccommodation, throws. Otherwise the product's meal category
        /// is looked up. Only an active meal category with that ID decides the answer; a missing,
        /// inactive or non-positive meal category falls through to true. For example, meal category
        /// 4 that is active and has ChargeOnArrival false returns false.
        /// </summary>
        internal static bool IsChargedOnArrival(int pProductID)
        {
            if (pProductID <= 0) { return true; }
            if(!SdlCache.IsNonAccommodation(pProductID)) { throw new Exception("Product MUST be Non-Accommodation"); }
            int mealCatID = SdlMealCategories.GetMealCategoryID(pProductID);
            if (mealCatID > 0)
            {
                foreach (SdlMealCategory mc in SdlCache.MealCategories)
                {
                    if ((mc.IsActive) && (mc.MealCategoryID == mealCatID))
                    {
                        return mc.ChargeOnArrival;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Lists active stock items with a product type ID above 1000, whose type is a
        /// non-accommodation type, whose own cost price is null or not positive, and that never
        /// appear in a goods-received detail row with a null or positive unit price. A product
        /// whose only GRV rows have a zero or negative unit price therefore still counts as having
        /// no cost price. Errors are rethrown with the original exception's text appended to the
        /// message, not kept as the inner exception.
        /// </summary>
        public static List<int> GetProductsNoCostPrice(bool pDoCount = false)
        {
            List<int> productIDs = new List<int>();
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            try
            {
                using (SqlConnection connection = SBase.Utils.newConnection())
                {
                    sql.Append(" SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK)");
                    sql.Append(" WHERE P.ProductTypeID > 1000");
                    sql.Append(" AND P.StockItem=" + SBase.Utils.SQLBoolean(true));
                    sql.Append(" AND P.IsActive=" + SBase.Utils.SQLBoolean(true));
                    sql.Append(" AND P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WITH (NOLOCK) WHERE PT.ProductTypeType = " + ((int)Enums.ProductTypeTypes.NonAccommodation).ToString() + ")");  //only non-accommodation products
                    sql.Append(" AND (");
                    sql.Append(" (P.CostPrice IS NULL OR P.CostPrice <= 0)");
                    sql.Append(" AND P.ProductID NOT IN (SELECT DISTINCT(detail.ProductID) FROM SdlGoodsReceivedDetail AS detail WITH (NOLOCK) WHERE detail.UnitPrice IS NULL OR detail.UnitPrice > 0)"); //check GRVs for cost price
                    sql.Append(" )");
                    // The using blocks close the reader, command and connection in reverse order,
                    // even when reading fails.
                    connection.Open();
                    using (SqlCommand command = new SqlCommand(sql.ToString(), connection))
                    {
                        using (SqlDataReader sdr = command.ExecuteReader())
                        {
                            while (sdr.Read())
                            {
                                // GetInt32 requires ProductID to come back as a non-null int
                                // column.
                                productIDs.Add(sdr.GetInt32(0));
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw new Exception("Could not get product with no cost price! " + exc);
            }
            return productIDs;
        }

        /// <summary>
        /// Filters the cached products for a product picker. When Devices.MayExecuteApp(2048)
        /// returns false, the mode filters are skipped entirely; only the active, exclusion,
        /// category, subcategory and product-type checks apply.
        /// </summary>
        public static List<Structs.ProductInfo> GetProductsForProductSelect(Structs.ProductSelectParamStruct pData)
        {
            List<Structs.ProductInfo> result = new List<Structs.ProductInfo>();
            if (pData.StockTake || pData.GoodsReceived) { result.Clear(); }
            SdhProductType type;

            bool posApp = Devices.MayExecuteApp(2048);
            foreach (SdhProduct product in SdlCache.Products)
            {
                if (product.IsActive)
                {
                    if (posApp)
                    {
                        // The modes are tested in a fixed order: GoodsReceived wins over
                        // StockControl, which wins over StockTake. With none of them set, the
                        // selling rules apply.
                        if (pData.GoodsReceived)
                        {
                            // For goods received, the product must be purchasable and must not be
                            // a smaller-unit product or a recipe.
                            if ((!product.CanBePurchased) || (product.IsSmallProduct)) { continue; }
                            if (product.IsRecipe) { continue; }
                        }
                        else if (pData.StockControl)
                        {
                            if (!product.IsStockItem) { continue; }
                        }
                        else if (pData.StockTake)
                        {
                            if (product.IsRecipe) { continue; }
                            if (product.IsSmallProduct) { continue; }
                            if (!product.IsStockItem) { continue; }
                        }
                        else
                        {
                            // In the selling case, products never sold, or sold only in smaller
                            // units, are left out.
                            if ((product.NeverSold) || (product.OnlySoldSmallerUnits))
                            {
                                continue;
                            }
                        }
                    }
                    // ExcludeIDs must be non-null, because it is searched for every active product
                    // that reaches this point.
                    if (!pData.ExcludeIDs.Contains(product.ProductID))
                    {
                        // A category of -1 means any category. Otherwise the product's
                        // ProductTypeID or any of CategoryID2 to CategoryID5 must equal it. For
                        // example, category 30 matches a product whose CategoryID4 is 30.
                        if ((pData.CategoryID == -1) || (product.ProductTypeID == pData.CategoryID) || (product.CategoryID2 == pData.CategoryID) || (product.CategoryID3 == pData.CategoryID) || (product.CategoryID4 == pData.CategoryID) || (product.CategoryID5 == pData.CategoryID))
                        {
                            // The subcategory works the same way: -1 accepts all, otherwise
                            // SubCategoryID or SubCategoryID2 to SubCategoryID5 must match.
                            if ((pData.SubCategoryID == -1) || (product.SubCategoryID == pData.SubCategoryID) || (product.SubCategoryID2 == pData.SubCategoryID) || (product.SubCategoryID3 == pData.SubCategoryID) || (product.SubCategoryID4 == pData.SubCategoryID) || (product.SubCategoryID5 == pData.SubCategoryID))
                            {
                                // Products whose type ID is below 1000 are never returned.
                                if (product.ProductTypeID >= 1000)
                                {
                                    type = SdhProductTypes.getProductType(product.ProductTypeID);
                                    // Accommodation and conference types are dropped. Every other
                                    // type is returned with only its ID, name and description.
                                    if ((type.ProductTypeType != Enums.ProductTypeTypes.IsAccommodation) && (type.ProductTypeType != Enums.ProductTypeTypes.IsConference))
                                    {
                                        Structs.ProductInfo info = new Structs.ProductInfo()
                                        {
                                            ProductID = product.ProductID,
                                            Name = product.Name,
                                            Description = product.Description
                                        };
                                        result.Add(info);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        // Get product balance on hand regardless of detail
        public static decimal GetCurrentBalance(int pProductID)
        {
            // Delegates to the all-storage-areas total.
            return GetCurrentBalanceInAllStorageAreas(pProductID);
        }

        /// <summary>
        /// Sums BalanceAvail over every SdlGoodsOnHand row for the product, so the result totals
        /// all storage areas and all rows within them. No rows gives 0. GetDecimal throws on a NULL
        /// or a non-decimal column, and that failure is rethrown with the product ID in the
        /// message.
        /// </summary>
        public static decimal GetCurrentBalanceInAllStorageAreas(int pProductID)
        {
            decimal balance = 0;
            string sql;
            SqlCommand command;
            SqlConnection cn;
            SqlDataReader dr;

            cn = SBase.Utils.newConnection();

            sql = "SELECT BalanceAvail FROM SdlGoodsOnHand WHERE ProductID=" + SBase.Utils.SQLSetIdStr(pProductID);

            try
            {
                command = new SqlCommand(sql, cn);
                cn.Open();
                dr = command.ExecuteReader();
                while (dr.Read())
                {
                    balance += dr.GetDecimal(0);
                }
                dr.Close();
                cn.Close();

                // real balance availalbe
                return balance;
            }
            catch (Exception exc)
            {
                cn.Close();
                throw new Exception("Could not get balance for productID " + pProductID.ToString(), exc);
            }
        }



        /// <summary>
        /// Same as the all-areas total but limited to one storage area. Every matching row for that
        /// area is still summed, and no rows gives 0.
        /// </summary>
        public static decimal GetCurrentBalanceInStorageArea(int pProductID, int pStorageAreaID)
        {
            decimal balance = 0;
            string sql;
            SqlCommand command;
            SqlConnection cn;
            SqlDataReader dr;

            cn = SBase.Utils.newConnection();

            sql = "SELECT BalanceAvail  FROM SdlGoodsOnHand  WHERE ProductID=" + SBase.Utils.SQLSetIdStr(pProductID) + " AND StorageAreaID=" + SBase.Utils.SQLSetIdStr(pStorageAreaID);

            try
            {
                command = new SqlCommand(sql, cn);
                cn.Open();
                dr = command.ExecuteReader();
                while (dr.Read())
                {
                    balance += dr.GetDecimal(0);
                }
                dr.Close();
                cn.Close();

                // real balance availalbe
                return balance;
            }
            catch (Exception exc)
            {
                cn.Close();
                throw new Exception("Could not get balance for productID " + pProductID.ToString(), exc);
            }
        }
        /// <summary>
        /// A smaller-unit product has no stock of its own. Its balance is the master product's
        /// balance in the storage area, divided by SalesQuantity and rounded down to whole units.
        /// For example, a master balance of 10 with SalesQuantity 3 gives 3.33, floored to 3.
        /// Unknown products, or those that are not small products with a positive master ID, return
        /// 0. With SalesQuantity 0, the master balance is only floored.
        /// </summary>
        public static decimal GetCurrentBalanceInStorageAreaForSmaillerUnit(int pProductID, int pStorageAreaID)
        {
            decimal balance = 0;
            SdhProduct prod = GetProduct(pProductID);
            if ((prod != null) && (prod.IsSmallProduct) && (prod.MasterProductID > 0))
            {
                if ((prod.IsSmallProduct) && (prod.MasterProductID > 0))
                {
                    balance = GetCurrentBalanceInStorageArea(prod.MasterProductID, pStorageAreaID);
                }
                if (prod.SalesQuantity > 0) { balance /= prod.SalesQuantity; }
                balance = Math.Floor(balance);
            }
            return balance;
        }
        /// <summary>
        /// Sums BalanceAvail for one product on one order number across all storage areas. The
        /// order number goes through SBase.Utils.SQLString and each value through
        /// SBase.Utils.SQLGetDecimal. Failures are written to the log before being rethrown with
        /// the original as inner exception.
        /// </summary>
        public static decimal GetGRVProductBalanceInAllStorageAreas(int pProductID, string pOrderNumber)
        {
            decimal balance = 0;
            try
            {
                string sql = "SELECT BalanceAvail FROM SdlGoodsOnHand WHERE ProductID=" + SBase.Utils.SQLSetIdStr(pProductID) + " AND OrderNumber=" + SBase.Utils.SQLString(pOrderNumber);
                using (SqlConnection cn = SBase.Utils.newConnection())
                {
                    using (SqlCommand command = new SqlCommand(sql, cn))
                    {
                        cn.Open();
                        using (SqlDataReader dr = command.ExecuteReader())
                        {
                            GetProduct(pProductID);
                            while (dr.Read())
                            {
                                balance += SBase.Utils.SQLGetDecimal(dr, 0);
                            }
                        }
                    }
                }
                return balance;
            }
            catch (Exception exc)
            {
                SBase.Utils.WriteLog(exc, SBase.Utils.LogType.All);
                throw new Exception("Could Get GRV Product Balance In All Storag eAreas", exc);
            }
        }

        /// <summary>
        /// Returns one entry per matching SdlGoodsOnHand row for the product and order number. A
        /// storage area with several rows therefore appears several times.
        /// </summary>
        public static List<Structs.UnitsInStorageAreaStruct> GetGRVProductUnitsInAllStorageAreas(int pProductID, string pOrderNumber, decimal? pMatchUnitPrice = null)
        {
            List<Structs.UnitsInStorageAreaStruct> result = new List<Structs.UnitsInStorageAreaStruct>();
            try
            {
                string sql = "SELECT StorageAreaID, BalanceAvail " +
                " FROM SdlGoodsOnHand WHERE ProductID=" + SBase.Utils.SQLSetIdStr(pProductID) + " AND OrderNumber=" + SBase.Utils.SQLString(pOrderNumber);
                // The optional unit price is formatted with the invariant culture, so the SQL text
                // always uses a dot. For example, 12.5 becomes "12.5" whatever the machine's
                // locale.
                if (pMatchUnitPrice.HasValue) { sql += " AND UnitPrice=" + Convert.ToDecimal(pMatchUnitPrice).ToString(System.Globalization.CultureInfo.InvariantCulture); }
                using (SqlConnection cn = SBase.Utils.newConnection())
                {
                    using (SqlCommand command = new SqlCommand(sql, cn))
                    {
                        cn.Open();
                        using (SqlDataReader dr = command.ExecuteReader())
                        {
                            SdhProduct product = GetProduct(pProductID);
                            while (dr.Read())
                            {
                                Structs.UnitsInStorageAreaStruct rec = new Structs.UnitsInStorageAreaStruct();
                                rec.StorageAreaID = SBase.Utils.SQLGetId(dr, 0);
                                decimal balAvail = SBase.Utils.SQLGetDecimal(dr, 1);
                                // The raw database balance is converted to units by
                                // GoodsOnHand.GetDbBalanceAsUnits, using the cached product that
                                // was looked up once before the rows are read.
                                decimal balAvailUnits = GoodsOnHand.GetDbBalanceAsUnits(product, balAvail);
                                rec.UnitsOnHand = balAvailUnits;
                                result.Add(rec);
                            }
                        }
                    }
                }
                return result;
            }
            catch (Exception exc)
            {
                // Failures are logged, then rethrown with the original as inner exception.
                SBase.Utils.WriteLog(exc, SBase.Utils.LogType.All);
                throw new Exception("Could Load GRV Product Units In All Storag eAreas", exc);
            }
        }


        // Reload product in memory
        public static bool ResetProduct(SdhProduct pProduct)
        {
            // Replaces the first cached entry whose ProductID matches with the object passed in.
            // It never adds: it returns false when the cache is null, the ID is not positive, or
            // no entry matches.
            if (SdlCache.Products != null)
            {
                if (pProduct.ProductID > 0)
                {
                    for (int p = 0; p < SdlCache.Products.Count; p++)
                    {
                        if (SdlCache.Products[p].ProductID == pProduct.ProductID)
                        {
                            SdlCache.Products[p] = pProduct;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        //Is there any bedroom products
        public static bool AccommodationExists()
        {
            // Returns true as soon as a product is found that is not hidden and whose type
            // resolves to accommodation. GetProductTypesType also answers IsAccommodation for a
            // type it cannot find, so a visible product with an unknown type counts as well.
            if (SdlCache.Products == null) { return false; }

            foreach (SdhProduct res1 in SdlCache.Products)
            {
                if ((GetProductTypesType(res1.ProductTypeID) == (int)Enums.ProductTypeTypes.IsAccommodation) && (!res1.IsHidden))
                {
                    return true;
                }
            }

            return false;
        }

        // Get product ID from product name - it might do nothing in CRSSBooking
        public static int GetCRSProductID(string pName, string pDesc, int pTypeID)
        {
            // Returns -1 when either cache list is null.
            int p;

            p = -1;

            if (SdlCache.ProductTypes == null) { return p; }
            if (SdlCache.Products == null) { return p; }

            // Matches on the exact, case-sensitive name only, taking the first product in cache
            // order whatever its type.
            foreach (SdhProduct res2 in SdlCache.Products)
            {
                if (res2.Name == pName)
                {
                    return res2.ProductID;
                }
            }

            // With no name match and a positive type ID, a new product is saved under that type
            // and the active venue; a missing description is stored as "Unknown". With a type ID
            // of zero or below, or when Save fails, the result is -1.
            if (pTypeID > 0)
            {
                SdhProduct prod = new SdhProduct();
                prod.Name = pName;
                prod.Description = String.IsNullOrEmpty(pDesc) ? "Unknown" : pDesc;
                prod.ProductTypeID = pTypeID;
                prod.VenueID = SdlCache.ActiveVenue.VenueID;

                if (prod.Save())
                {
                    // The cache is rebuilt as a new list with the product appended, so code still
                    // holding the old list reference does not see the addition.
                    SdhProduct[] array = new SdhProduct[SdlCache.Products.Count + 1];
                    Array.Copy(SdlCache.Products.ToArray(), array, SdlCache.Products.Count);
                    array[SdlCache.Products.Count] = prod;
                    SdlCache.Products = array.ToList();
                    p = prod.ProductID;
                }
            }

            return p;
        }

        // Get product type from product name - it might do nothing in CRSSBooking
        public static int GetCRSProductTypeID(string pName)
        {
            // Returns the first product type with the exact name. If none is found, it creates one
            // using the name as both name and description.
            int p;

            p = -1;

            if (SdlCache.ProductTypes != null)
            {
                foreach (SdhProductType res2 in SdlCache.ProductTypes)
                {
                    if (res2.Name == pName)
                    {
                        p = res2.ProductTypeID;

                        break;
                    }
                }
            }
            
            if (p <= 0)
            {
                SdhProductType ptype = new SdhProductType();
                ptype.Name = pName;
                ptype.Description = pName;
                ptype.VenueID = SdlCache.ActiveVenue.VenueID;

                // After a successful save, the new type is given the default tax through
                // SdhTaxes.PutTaxes before it is appended to a newly built SdlCache.ProductTypes
                // list. If Save fails, the result stays -1.
                if (ptype.Save())
                {
                    List<int> listNJ = new List<int>();
                    listNJ.Add(SdhTaxes.GetDefaultTaxID());
                    SdhTaxes.PutTaxes(ptype.ProductTypeID, listNJ);

                    SdhProductType[] array = new SdhProductType[SdlCache.ProductTypes.Count + 1];
                    Array.Copy(SdlCache.ProductTypes.ToArray(), array, SdlCache.ProductTypes.Count);
                    array[SdlCache.ProductTypes.Count] = ptype;
                    SdlCache.ProductTypes = array.ToList();
                    p = ptype.ProductTypeID;
                }
            }

            return p;
        }

        // Get first available room with pProductTypeID in time interval defined
        public static int GetFirstAvailRoom(int pProductTypeID, DateTime pArrival, DateTime pDeparture)
        {
            // Pairs each reservation count list[i] with SdlCache.Products[i] by position, so the
            // counts must come back in cache order. The answer is the first product in that order
            // with the requested type, zero reservations in the period, an accommodation type and
            // an active flag. The result is -1 when none qualifies.
            int res = -1;

            //check date conflict using the methof where we are sure of the correct indexing
            List<int> nums = SdlCache.ActiveVenue.CountReservationsOnAllProducts(pArrival, pDeparture, "", "", -1);
            List<int> list = nums;

            if ((nums != null) && (list != null))
            {
                for(int i = 0; i < list.Count; i++)
                { 
                    if ((SdlCache.Products[i].ProductTypeID == pProductTypeID) && (list[i] == 0) && (IsAccommodation(SdlCache.Products[i].ProductID)) && (SdlCache.Products[i].IsActive))
                    {
                        res = SdlCache.Products[i].ProductID;
                        break;
                    }
                }                
            }
            return res;
        }



        // Check if prodID is formally an accommodation (bedroom)
        public static bool IsAccommodation(int prodID)
        {
            // Throws NullReferenceException when the product cache is not loaded. An ID that is
            // not cached returns false.
            foreach (SdhProduct res1 in SdlCache.Products)
            {
                if (res1.ProductID == prodID)
                {
                    return IsTypeAccommodation(res1.ProductTypeID);
                }
            }

            return false;
        }

        // Check if pProductTypeID is formally an accommodation (bedroom)
        public static bool IsTypeAccommodation(int pProductTypeID)
        {
            // Only a type whose ProductTypeType is IsAccommodation counts. An unknown type ID
            // returns false.
            foreach (SdhProductType res1 in SdlCache.ProductTypes)
            {
                if (res1.ProductTypeID == pProductTypeID)
                {
                    return (res1.ProductTypeType == Enums.ProductTypeTypes.IsAccommodation);
                }
            }

            return false;
        }


        // Get product ID from product name - it might do nothing in CRSSBooking
        public static int GetPOSProductID(string pName)
        {
            // Returns -1 when either cache list is null.
            int p;
            int p2;

            p = -1;

            if (SdlCache.ProductTypes == null) { return p; }
            if (SdlCache.Products == null) { return p; }

            foreach (SdhProduct res2 in SdlCache.Products)
            {
                // An existing product only matches when both its Name and its Description equal
                // pName. Products created below are saved that way, so a later call with the same
                // name finds them.
                if ((res2.Name == pName) && (res2.Description == pName))
                {
                    return res2.ProductID;
                }
            }

            p2 = -1;

            // New products are filed under the first product type named exactly "Point of Sale".
            // If no such type exists, nothing is created and -1 is returned.
            foreach (SdhProductType res3 in SdlCache.ProductTypes)
            {
                if (res3.Name == "Point of Sale")
                {
                    p2 = res3.ProductTypeID;

                    break;
                }
            }

            if (p2 > 0)
            {
                SdhProduct prod = new SdhProduct();
                prod.Name = pName;
                prod.Description = pName;
                prod.ProductTypeID = p2;
                prod.VenueID = SdlCache.ActiveVenue.VenueID;

                // If Save fails, the result stays -1 and the cache is unchanged. On success, the
                // cache is rebuilt as a new list with the product appended.
                if (prod.Save())
                {
                    SdhProduct[] array = new SdhProduct[SdlCache.Products.Count + 1];
                    Array.Copy(SdlCache.Products.ToArray(), array, SdlCache.Products.Count);
                    array[SdlCache.Products.Count] = prod;
                    SdlCache.Products = array.ToList();
                    p = prod.ProductID;
                }
            }

            return p;
        }


        // Get product object from productID
        public static SdhProduct GetProduct(int prodID)
        {
            // A linear search over the cache. It returns null when the cache is missing, the ID is
            // not positive, or no product matches.
            if (SdlCache.Products != null)
            {
                if (prodID > 0)
                {
                    foreach (SdhProduct res1 in SdlCache.Products)
                    {
                        if (prodID == res1.ProductID)
                        {
                            return res1;
                        }
                    }
                }
            }

            return null;
        }


        // Get product oritem description from productID
        public static string GetProductDescription(int prodID)
        {
            // Returns an empty string rather than null when the product cannot be found.
            if (SdlCache.Products != null)
            {
                if (prodID > 0)
                {
                    foreach (SdhProduct res1 in SdlCache.Products)
                    {
                        if (prodID == res1.ProductID)
                        {
                            return res1.Description;
                        }
                    }
                }
            }

            return "";
        }

        // Get product display sequence from productID
        public static int GetProductDisplaySequence(int prodID)
        {
            // An unknown product yields display sequence 0.
            if (SdlCache.Products != null)
            {
                if (prodID > 0)
                {
                    foreach (SdhProduct res1 in SdlCache.Products)
                    {
                        if (prodID == res1.ProductID)
                        {
                            return res1.DisplaySequence;
                        }
                    }
                }
            }

            return 0;
        }


        // Get product ID from product name
        public static int GetProductID(string pName)
        {
            // A null or empty name returns -1 before the cache is read.
            if (string.IsNullOrEmpty(pName))
            {
                return -1;
            }

            if (SdlCache.Products != null)
            {
                foreach (SdhProduct res1 in SdlCache.Products)
                {
                    // Both names are trimmed before comparing, so " Room 5 " matches "Room 5".
                    // Only accommodation products can match, so a non-accommodation product with
                    // the same name is skipped.
                    if ((pName.Trim() == res1.Name.Trim()) && (IsAccommodation(res1.ProductID)))
                    {
                        return res1.ProductID;
                    }
                }
            }

            return -1;
        }

        // Get product name from productID
        public static string GetProductName(int prodID)
        {
            // An unknown product yields an empty string.
            if (SdlCache.Products != null)
            {
                if (prodID > 0)
                {
                    foreach (SdhProduct res1 in SdlCache.Products)
                    {
                        if (prodID == res1.ProductID)
                        {
                            return res1.Name;
                        }
                    }
                }
            }

            return "";
        }

        // Get product type type from productID
        public static Enums.ProductTypeTypes GetProductsProductTypeType(int prodID)
        {
            // Finds the product, then its type. The break stops the search after the first product
            // with that ID even when its type is missing.
            if (SdlCache.Products != null)
            {
                if (prodID > 0)
                {
                    foreach (SdhProduct res1 in SdlCache.Products)
                    {
                        if (res1.ProductID == prodID)
                        {
                            foreach (SdhProductType res2 in SdlCache.ProductTypes)
                            {
                                if (res2.ProductTypeID == res1.ProductTypeID)
                                {
                                    return res2.ProductTypeType;
                                }
                            }

                            break;
                        }
                    }
                }
            }

            // When the product or its type is not found, the fallback is IsAccommodation, so
            // callers cannot tell a missing product from an accommodation one.
            return Enums.ProductTypeTypes.IsAccommodation;
        }

        // Get product tell extention from productID
        public static string GetProductTellExt(int prodID)
        {
            // Returns the product's Postings value, or an empty string when the product is
            // unknown.
            if (SdlCache.Products != null)
            {
                if (prodID > 0)
                {
                    foreach (SdhProduct res1 in SdlCache.Products)
                    {
                        if (prodID == res1.ProductID)
                        {
                            return res1.Postings;
                        }
                    }
                }
            }

            return "";
        }


        // Get product type id from Product id
        public static int GetProductTypeID(int prodID)
        {
            // An unknown product or a non-positive ID returns -1.
            if (SdlCache.Products != null)
            {
                if (prodID > 0)
                {
                    foreach (SdhProduct res11 in SdlCache.Products)
                    {
                        if (prodID == res11.ProductID)
                        {
                            return res11.ProductTypeID;
                        }
                    }
                }
            }

            return -1;
        }


        // Get product type name from product id
        public static string GetProductTypeName(int prodID)
        {
            // Returns the type's name, or an empty string when the product or its type cannot be
            // found.
            if (SdlCache.Products != null)
            {
                if (prodID > 0)
                {
                    foreach (SdhProduct res1 in SdlCache.Products)
                    {
                        if (res1.ProductID == prodID)
                        {
                            foreach (SdhProductType res2 in SdlCache.ProductTypes)
                            {
                                if (res2.ProductTypeID == res1.ProductTypeID)
                                {
                                    return res2.Name;
                                }
                            }

                            break;
                        }
                    }
                }
            }

            return "";
        }

        // Get product type description from product id
        public static string GetProductTypeDescription(int prodID)
        {
            // Returns the type's description, or an empty string when the product or its type
            // cannot be found.
            if (SdlCache.Products != null)
            {
                if (prodID > 0)
                {
                    foreach (SdhProduct res1 in SdlCache.Products)
                    {
                        if (res1.ProductID == prodID)
                        {
                            foreach (SdhProductType res2 in SdlCache.ProductTypes)
                            {
                                if (res2.ProductTypeID == res1.ProductTypeID)
                                {
                                    return res2.Description;
                                }
                            }

                            break;
                        }
                    }
                }
            }

            return "";
        }


        // Get product type type from product type
        public static Enums.ProductTypeTypes GetProductTypesType(int prodTypeID)
        {
            // Only type IDs above zero are searched.
            if (SdlCache.Products != null)
            {
                if (prodTypeID > 0)
                {
                    foreach (SdhProductType res1 in SdlCache.ProductTypes)
                    {
                        if (res1.ProductTypeID == prodTypeID)
                        {
                            return res1.ProductTypeType;
                        }
                    }
                }
            }

            // When the type is not found, the fallback is IsAccommodation, as in
            // GetProductsProductTypeType.
            return Enums.ProductTypeTypes.IsAccommodation;
        }

        // Check if prodID is 24 hours (TV satiation, accommodation,
        // Is formally a 24 hour product (tv, accommodation, )
        public static bool Is24Hours(int prodID)
        {
            // An unknown product ID returns false. Otherwise the answer comes from its type's
            // Is24Hours flag.
            foreach (SdhProduct res1 in SdlCache.Products)
            {
                if (res1.ProductID == prodID)
                {
                    return IsType24Hours(res1.ProductTypeID);
                }
            }

            return false;
        }

        // Check if pProductTypeID is 24 hours (TV satiation, accommodation,
        // Is of type formally a 24 hour product type (tv, accommodation, )
        public static bool IsType24Hours(int pProductTypeID)
        {
            // An unknown type ID returns false.
            foreach (SdhProductType res1 in SdlCache.ProductTypes)
            {
                if (res1.ProductTypeID == pProductTypeID)
                {
                    return res1.Is24Hours;
                }
            }

            return false;
        }


        // Check if prodID is a conference facility
        public static bool IsConference(int prodID)
        {
            // An unknown product ID returns false.
            foreach (SdhProduct res1 in SdlCache.Products)
            {
                if (res1.ProductID == prodID)
                {
                    return IsTypeConference(res1.ProductTypeID);
                }
            }

            return false;
        }

        // Check if pProductTypeID is a conference facility
        public static bool IsTypeConference(int pProductTypeID)
        {
            // Only a ProductTypeType of IsConference counts, and an unknown type returns false.
            foreach (SdhProductType res1 in SdlCache.ProductTypes)
            {
                if (res1.ProductTypeID == pProductTypeID)
                {
                    return (res1.ProductTypeType == Enums.ProductTypeTypes.IsConference);
                }
            }

            return false;
        }


        // Check if INTERNET is access is blocked for prodID
        public static bool IsInternetBlocked(int prodID)
        {
            // An unknown product ID returns true here, so a product that is not found is treated
            // as blocked.
            foreach (SdhProduct res1 in SdlCache.Products)
            {
                if (res1.ProductID == prodID)
                {
                    return IsTypeInternetBlocked(res1.ProductTypeID);
                }
            }

            return true;
        }

        // Check if INTERNET is access is blocked for pProductTypeID
        public static bool IsTypeInternetBlocked(int pProductTypeID)
        {
            // An unknown type ID also returns true, treating it as blocked.
            foreach (SdhProductType res1 in SdlCache.ProductTypes)
            {
                if (res1.ProductTypeID == pProductTypeID)
                {
                    return res1.IsInternetBlocked;
                }
            }

            return true;
        }


        // Check if item oritem prodID is an non-accommodation item of any kind formally NonAccommodation
        public static bool IsNonAccommodation(int prodID)
        {
            // IDs of zero or below count as non-accommodation without touching the cache. An
            // unknown positive ID returns false.
            if (prodID <= 0)
            {
                return true;
            }

            foreach (SdhProduct res1 in SdlCache.Products)
            {
                if (res1.ProductID == prodID)
                {
                    return IsTypeNonAccommodation(res1.ProductTypeID);
                }
            }

            return false;
        }

        // Check if item oritem pProductTypeID is an non-accommodation item of any kind formally NonAccommodation
        public static bool IsTypeNonAccommodation(int pProductTypeID)
        {
            // Only a ProductTypeType of NonAccommodation counts, and an unknown type returns
            // false.
            foreach (SdhProductType res1 in SdlCache.ProductTypes)
            {
                if (res1.ProductTypeID == pProductTypeID)
                {
                    return (res1.ProductTypeType == Enums.ProductTypeTypes.NonAccommodation);
                }
            }

            return false;
        }

        // Add product to memory
        public static bool AddProduct(SdhProduct pProduct)
        {
            // Returns false only when the cache is not loaded. There is no duplicate check, so
            // adding a product whose ID is already cached leaves two entries, and lookups then
            // find the earlier one.
            if (SdlCache.Products == null) { return false; }

            // The appended product ends up in a newly built list that replaces SdlCache.Products.
            // Code still holding the previous list does not see it.
            SdhProduct[] array = new SdhProduct[SdlCache.Products.Count + 1];
            Array.Copy(SdlCache.Products.ToArray(), array, SdlCache.Products.Count);
            array[SdlCache.Products.Count] = pProduct;
            SdlCache.Products = array.ToList();

            return true;
        }
    }
}
