/*
 * Reads and writes recipes, which are cached products flagged IsRecipe whose ingredient lines are
 * dated rows in SdlRecipeProductsQty. The date queries keep only the rows in force at a given date
 * through getAppliedDateString, which picks the newest AppliedDate not after the @Date parameter
 * that each query binds. A DateTime.MinValue date is replaced with the current time first.
 * SaveRecipe marks a recipe's existing rows inactive and inserts a new dated set inside one
 * transaction, multiplying type-2 quantities by 1000, which getRecipeProducts divides back. The
 * sales methods split a sold recipe into per-ingredient rows in SxTransactionRecipeProducts,
 * pricing each through rate lookups on the transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// All members are static and work on SdlCache.Products and the database, so the public
    /// constructor holds no state.
    /// </summary>
    public class Recipes
    {
        /// <summary>
        /// Returns whether a product is a recipe
        /// </summary>
        /// <param name="pProductID"></param>
        /// <returns></returns>
        public static bool IsProductRecipe(int pProductID)
        {
            // Scans the whole cache and returns true only for a product with this id that is also
            // flagged IsRecipe, so an id missing from the cache gives false.
            foreach (var P in SdlCache.Products)
            {
                if (P.ProductID == pProductID && P.IsRecipe)
                {
                    return true;
                }
            }
            return false;
        }
        public Recipes()
        {
        }

        /// <summary>
        /// Load all the recipes
        /// </summary>
        /// <param name="pOnlyActive"></param>
        /// <param name="pForDate"></param>
        /// <returns></returns>
        public static List<Structs.RecipeStruct> LoadAll(bool pOnlyActive, DateTime pForDate)
        {
            List<Structs.RecipeStruct> pResult = new List<Structs.RecipeStruct>();

            // When pOnlyActive is false the first filter keeps everything, so inactive recipes are
            // included. The list is sorted by Name before each entry is expanded with its
            // ingredient rows, which costs one database query per recipe.
            var Recipes = SdlCache.Products.Where(a => pOnlyActive ? a.IsActive : true).
                Where(a => a.IsRecipe).OrderBy(a => a.Name).ToList();
            foreach (var R in Recipes)
            {
                Structs.RecipeStruct tR = getRecipeStruct(R, pForDate);
                pResult.Add(tR);
            }
            return pResult;
        }

        /// <summary>
        /// Load recipe with products at given date
        /// </summary>
        /// <param name="pRecipeID"></param>
        /// <param name="pForDate"></param>
        /// <returns></returns>
        public static Structs.RecipeStruct Load(int pRecipeID, DateTime pForDate)
        {
            Structs.RecipeStruct pResult = new Structs.RecipeStruct();
            // Only an active recipe matches. An unknown, inactive or non-recipe id leaves the
            // freshly constructed struct with no fields set, and no ingredient query runs.
            var R = SdlCache.Products.
                FirstOrDefault(a => a.IsActive & a.IsRecipe && a.ProductID == pRecipeID);
            if (R != null)
            {
                pResult = getRecipeStruct(R, pForDate);
            }
            return pResult;
        }

        /// <summary>
        /// Get a Recipe product stuct
        /// </summary>
        /// <param name="pRecipe"></param>
        /// <param name="pForDate"></param>
        /// <returns></returns>
        private static Structs.RecipeStruct getRecipeStruct(SdhProduct pRecipe, DateTime pForDate)
        {
            Structs.RecipeStruct pResult = new Structs.RecipeStruct();
            pResult.RecipeID = pRecipe.ProductID;
            pResult.Name = pRecipe.Name;
            pResult.ProductTypeID = pRecipe.ProductTypeID;
            // The ingredient lines come from the database for pForDate, while every other field is
            // copied from the cached product.
            pResult.Products = getRecipeProducts(pRecipe.ProductID, pForDate);
            pResult.CostPrice = pRecipe.CostPrice;
            // A cost price date earlier than SqlDateTime.MinValue, such as DateTime.MinValue, is
            // raised to SqlDateTime.MinValue so it stays within the range of a SQL datetime
            // column.
            pResult.CostPriceDate = (pRecipe.CostPriceDate < System.Data.SqlTypes.SqlDateTime.MinValue.Value) ?
                System.Data.SqlTypes.SqlDateTime.MinValue.Value : pRecipe.CostPriceDate;
            pResult.NeverIssued = pRecipe.NeverIssued;
            pResult.NeverSold = pRecipe.NeverSold;
            pResult.CanBeSoldAsDouble = pRecipe.CanBeSoldAsDouble;
            return pResult;
        }

        /// <summary>
        /// Load a recipe's product details
        /// </summary>
        /// <param name="pRecipeID"></param>
        /// <param name="pForDate"></param>
        /// <returns></returns>
        private static List<Structs.RecipeProductDetails> getRecipeProducts(int pRecipeID, DateTime pForDate)
        {
            // An unset date means the current time, so the query returns the ingredient set in
            // force now.
            if (pForDate == DateTime.MinValue)
            {
                pForDate = DateTime.Now;
            }
            List<Structs.RecipeProductDetails> pResult = new List<Structs.RecipeProductDetails>();
            string vSQL = "";
            // Keeps rows whose AppliedDate equals the latest AppliedDate on or before @Date for
            // this recipe. The CASE decides which IsActive value counts. If the recipe has no row
            // dated on or after @Date, only active rows are kept. Otherwise the Replace turns the
            // date subquery into one that returns the IsActive of that latest row, and rows must
            // match it. The last column reads the ingredient's own IsRecipe flag, which marks
            // ingredients that are recipes themselves.
            vSQL = "SELECT R.ProductID,R.Quantity,R.CostPrice,P.CostPriceDate,P.MeasurementTypeId,P.IsBulkProduct,P.SalesQuantity,P.ProductTypeID,(SELECT PP.IsRecipe FROM SdlProducts PP WHERE PP.ProductID=P.ProductID) " +
                " FROM SdlRecipeProductsQty R " +
                " INNER JOIN SdlProducts P ON R.ProductId=P.ProductID " +
                " WHERE R.RecipeID=" + pRecipeID.ToString() + " AND R.AppliedDate=" + getAppliedDateString("R") + " AND R.IsActive=(CASE WHEN (SELECT COUNT(*) FROM SdlRecipeProductsQty RD WHERE RD.RecipeID=R.RecipeID AND RD.AppliedDate>=@Date) <= 0 THEN " + Utils.SQLBoolean(true) + " ELSE " + getAppliedDateString("R").Replace("AppliedDate FROM", "IsActive FROM") + " END)";
            System.Data.SqlClient.SqlConnection connection = Utils.newConnection();

            try
            {
                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(vSQL, connection);
                // @Date feeds both the getAppliedDateString subquery and the CASE count, so the
                // query cannot run without it.
                command.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = pForDate;
                connection.Open();
                System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    decimal vSellingQuantityInLtrOrKg;
                    // vQty starts as the stored Quantity, and Units starts as the same value.
                    // Units keeps that value for measurement types other than 1 and 2.
                    decimal vQty = vSellingQuantityInLtrOrKg = Utils.SQLGetDecimal(reader, 1);
                    int vStockMeasurementTypeId = Utils.SQLGetId(reader, 4);
                    bool vIsBulk = reader.GetBoolean(5);
                    decimal vSalesQuanitty = Utils.SQLGetDecimal(reader, 6);
                    // For types 1 and 2, Qty is rescaled and Units is worked out. Type 2 divides
                    // the stored value by 1000, undoing the multiply in SaveRecipe, so a stored
                    // 500 gives Qty 0.5. A bulk product then gets Units = Qty / 1000, here 0.0005.
                    // A non-bulk product divides by its SalesQuantity, which is itself divided by
                    // 1000 for type 2. SalesQuantity 250 therefore gives 0.5 / 0.25 = 2. For type
                    // 1, Quantity 330 with SalesQuantity 330 gives 1.
                    if (vStockMeasurementTypeId == 1 || vStockMeasurementTypeId == 2)
                    {
                        if (vStockMeasurementTypeId == 2)
                        {
                            //stock meas is kg
                            vQty = vQty / 1000;
                        }
                        if (vIsBulk)
                        {
                            vSellingQuantityInLtrOrKg = (vQty / 1000);
                        }
                        else
                        {
                            // A non-bulk product with SalesQuantity 0 raises DivideByZeroException
                            // here, which reaches the caller wrapped as a recipe-products error.
                            vSellingQuantityInLtrOrKg = (vQty / ((vStockMeasurementTypeId == 2) ? ((vSalesQuanitty / 1000)) : vSalesQuanitty));
                        }
                        // A negative result is made positive, so Units is never below zero for
                        // these two types, while Qty keeps its sign.
                        if (vSellingQuantityInLtrOrKg < 0)
                        {
                            vSellingQuantityInLtrOrKg = (vSellingQuantityInLtrOrKg * -1);
                        }
                    }
                    Structs.RecipeProductDetails pR = new Structs.RecipeProductDetails
                    {
                        ProductId = Utils.SQLGetId(reader, 0),
                        Qty = vQty,
                        CostPrice = Utils.SQLGetDecimal(reader, 2),
                        CostPriceDate = Utils.SQLGetDateTime(reader, 3),
                        Units = vSellingQuantityInLtrOrKg,
                        MeasurementTypeId = vStockMeasurementTypeId,
                        ProductTypeId = Utils.SQLGetId(reader, 7),
                        IsRecipe = Utils.SQLGetBoolean(reader, 8)
                    };
                    pResult.Add(pR);
                }
                connection.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed before rethrowing. Every failure, including a
                // conversion error inside the loop, reaches the caller wrapped, with the original
                // exception kept as the inner one.
                connection.Close();
                throw new Exception("Could not get recipe products", ex);
            }
            return pResult;
        }

        /// <summary>
        /// Delete the recipe (set IsActive false)
        /// </summary>
        /// <param name="pRecipeID"></param>
        /// <returns></returns>
        public static bool DeactivateRecipe(int pRecipeID)
        {
            bool pResult = false;
            // A non-positive id is rejected with false before the cache is touched.
            if (pRecipeID <= 0)
            {
                return false;
            }
            try
            {
                foreach (var P in SdlCache.Products)
                {
                    // The id is matched against any cached product, not only recipes. The flag
                    // changes on the cached object itself before its Save is called.
                    if (P.ProductID == pRecipeID)
                    {
                        P.IsActive = false;
                        P.Save();
                        break;
                    }
                }
                // True is returned once the scan ends, whether or not a product with this id was
                // found. Only an exception from Save changes the outcome, and it is rethrown
                // wrapped.
                pResult = true;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not delete the recipe", ex);
            }
            return pResult;
        }

        /// <summary>
        ///  Get recipe product quantity
        /// </summary>
        /// <param name="pRecipeID"></param>
        /// <param name="pProductID"></param>
        /// <param name="pForDate"></param>
        /// <returns></returns>
        public static decimal GetRecipeProductQty(int pRecipeID, int pProductID, DateTime pForDate)
        {
            if (pForDate == DateTime.MinValue)
            {
                pForDate = DateTime.Now;
            }
            // -1 is returned when no row exists for this recipe and product at the resolved date.
            decimal pResult = -1;
            string vSQL = "";
            // Unlike GetRecipeProductIDs, this query has no IsActive filter, so a row at the
            // resolved date is read whether it is active or not.
            vSQL = "SELECT Quantity FROM SdlRecipeProductsQty WHERE RecipeID=" + Utils.SQLSetIdStr(pRecipeID) + " AND ProductID=" + Utils.SQLSetIdStr(pProductID) +
                " AND AppliedDate=" + getAppliedDateString("SdlRecipeProductsQty");
            System.Data.SqlClient.SqlConnection connection = Utils.newConnection();

            try
            {
                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(vSQL, connection);
                command.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = pForDate;
                connection.Open();
                System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader();
                if (reader.HasRows)
                {
                    // Only the first matching row is read. Quantity is returned as stored, without
                    // the type-2 scaling that getRecipeProducts applies.
                    reader.Read();
                    pResult = Convert.ToDecimal(reader[0]);
                }
                reader.Close();
                connection.Close();
            }
            catch (Exception ex)
            {
                connection.Close();
                throw new Exception("Could not get Recipes Product Quantities", ex);
            }
            return pResult;
        }

        /// <summary>
        /// Get recipe products details subset
        /// </summary>
        /// <param name="pRecipeID"></param>
        /// <param name="pForDate"></param>
        /// <returns></returns>
        public static List<Structs.RecipeProductDetails> GetRecipeProductsDetails(int pRecipeID, DateTime pForDate)
        {
            if (pForDate == DateTime.MinValue)
            {
                pForDate = DateTime.Now;
            }
            List<Structs.RecipeProductDetails> pResult = new List<Structs.RecipeProductDetails>();
            Structs.RecipeProductDetails pRecipeProduct = new Structs.RecipeProductDetails();
            string vSQL = "";
            // Returns the raw stored rows for the date, with no IsActive filter and no unit
            // conversion, so type-2 quantities stay in the scaled form SaveRecipe writes.
            // CostPrice comes before Quantity here, the reverse of getRecipeProducts.
            vSQL = "SELECT ProductId,CostPrice,Quantity,(SELECT MeasurementTypeId FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductId=SdlRecipeProductsQty.ProductId) FROM SdlRecipeProductsQty WITH (NOLOCK) WHERE RecipeID=" + Utils.SQLSetIdStr(pRecipeID) +
                 " AND AppliedDate=" + getAppliedDateString("SdlRecipeProductsQty");
            System.Data.SqlClient.SqlConnection connection = Utils.newConnection();

            try
            {
                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(vSQL, connection);
                command.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = pForDate;
                connection.Open();
                System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    pRecipeProduct = new Structs.RecipeProductDetails
                    {
                        ProductId = Utils.SQLGetId(reader, 0),
                        CostPrice = Utils.SQLGetDecimal(reader, 1),
                        Qty = Utils.SQLGetDecimal(reader, 2),
                        MeasurementTypeId = Utils.SQLGetId(reader, 3)
                    };
                    pResult.Add(pRecipeProduct);
                }
                reader.Close();
                connection.Close();
            }
            catch (Exception ex)
            {
                connection.Close();
                throw new Exception("Could not get Recipes Products", ex);
            }
            return pResult;
        }


        /// <summary>
        /// Get recipe product ids
        /// </summary>
        /// <param name="pRecipeID"></param>
        /// <param name="pForDate"></param>
        /// <returns></returns>
        public static List<int> GetRecipeProductIDs(int pRecipeID, DateTime pForDate)
        {
            if (pForDate == DateTime.MinValue)
            {
                pForDate = DateTime.Now;
            }

            string vSQL = "";
            // Only rows flagged active at the recipe's resolved AppliedDate are returned, and an
            // id appears once for each matching row.
            vSQL = "SELECT ProductID FROM SdlRecipeProductsQty WHERE RecipeID=" + Utils.SQLSetIdStr(pRecipeID) +
                " AND IsActive=" + Utils.SQLBoolean(true) + " AND AppliedDate=" + getAppliedDateString("SdlRecipeProductsQty");
            System.Data.SqlClient.SqlConnection connection = Utils.newConnection();
            List<int> pResult = new List<int>();
            try
            {
                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(vSQL, connection);
                command.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = pForDate;
                connection.Open();
                System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    pResult.Add(Utils.SQLGetId(reader, 0));
                }
                reader.Close();
                connection.Close();
            }
            catch (Exception ex)
            {
                connection.Close();
                throw new Exception("Could not get Recipes Products", ex);
            }
            return pResult;
        }

        /// <summary>
        /// Update Recipe's cost price
        /// </summary>
        /// <param name="pRecipeID"></param>
        /// <param name="pCost"></param>
        public static void UpdateRecipeCost(int pRecipeID, decimal pCost)
        {
            try
            {
                // Matches any cached product with this id. No match does nothing and raises no
                // error. CostPriceDate is left unchanged, unlike the per-ingredient update in
                // SaveRecipe.
                foreach (var P in SdlCache.Products)
                {
                    if (P.ProductID == pRecipeID)
                    {
                        P.CostPrice = pCost;
                        P.Save();
                        break;
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Error updating price for recipe #" + pRecipeID.ToString(), Ex);
            }
        }

        /// <summary>
        /// Save the recipe
        /// </summary>
        /// <param name="pRecipe"></param>
        /// <returns></returns>
        public static bool SaveRecipe(Structs.RecipeStruct pRecipe)
        {
            bool pResult = false;
            // One timestamp is shared by every inserted row, so the new set has a single
            // AppliedDate that getAppliedDateString selects as a unit.
            DateTime pForDate = DateTime.Now;
            System.Data.SqlClient.SqlConnection connection = Utils.newConnection();
            System.Data.SqlClient.SqlTransaction transaction = null;
            try
            {
                connection.Open();
                transaction = connection.BeginTransaction();

                string vSQL = "";
                // Every existing row of the recipe, of any date, is flagged inactive before the
                // new set is written. Both steps share one transaction, so a failure rolls the
                // flags back too.
                vSQL = "UPDATE SdlRecipeProductsQty SET IsActive=" + Utils.SQLBoolean(false) + " WHERE RecipeID=" + Utils.SQLSetIdStr(pRecipe.RecipeID);
                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(vSQL, connection, transaction);
                command.ExecuteNonQuery();

                // An empty Products list leaves the recipe with no active rows after the commit. A
                // null list throws inside the try, and the transaction is rolled back.
                foreach (Structs.RecipeProductDetails R in pRecipe.Products)
                {

                    decimal vQuantity = R.Qty;
                    // Type-2 quantities are stored multiplied by 1000, so Qty 0.5 is written as
                    // 500, which getRecipeProducts divides back to 0.5.
                    if (R.MeasurementTypeId == 2)
                    {
                        vQuantity = (vQuantity * 1000);
                    }
                    // Each row takes the next number from the SdlRecipeProductsQty sequence as its
                    // LinkID.
                    int vLinkId = SdlSequence.GetNextValue("SdlRecipeProductsQty");
                    vSQL = "INSERT INTO SdlRecipeProductsQty ( LinkID,RecipeID,ProductID,Quantity,CostPrice,AppliedDate)" +
                        " VALUES (" + Utils.SQLSetIdParm(vLinkId) + "," + Utils.SQLSetIdParm(pRecipe.RecipeID) + "," +
                        Utils.SQLSetIdParm(R.ProductId) + ",@Quantity,@CostPrice,@AppliedDate)";
                    command = new System.Data.SqlClient.SqlCommand(vSQL, connection, transaction);
                    command.Parameters.Add("@Quantity", System.Data.SqlDbType.Decimal).Value = vQuantity;
                    command.Parameters.Add("@CostPrice", System.Data.SqlDbType.Decimal).Value = R.CostPrice;
                    command.Parameters.Add("@AppliedDate", System.Data.SqlDbType.DateTime).Value = pForDate;
                    command.ExecuteNonQuery();

                    SdhProduct vProducts = SdhProducts.GetProduct(R.ProductId);
                    // The ingredient's own cost is overwritten with the recipe line's cost. Its
                    // CostPriceDate moves to now only when the value actually changed.
                    if (vProducts.CostPrice != R.CostPrice)
                    {
                        vProducts.CostPriceDate = System.DateTime.Now;
                    }
                    vProducts.CostPrice = R.CostPrice;
                    vProducts.Save();
                }
                // The commit happens only after every row insert and product save has succeeded.
                transaction.Commit();
                connection.Close();
                pResult = true;
            }
            catch (Exception ex)
            {
                // transaction is still null if Open or BeginTransaction failed, and then there is
                // nothing to roll back.
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                connection.Close();
                throw new Exception("Error saving recipe " + pRecipe.Name, ex);
            }
            return pResult;
        }

        /// <summary>
        /// Load recipes containing a product
        /// </summary>
        /// <param name="pProductID"></param>
        /// <param name="pForDate"></param>
        /// <returns></returns>
        public static List<SdhProduct> LoadRecipeProductsContainingProduct(int pProductID, DateTime pForDate)
        {
            if (pForDate == DateTime.MinValue)
            {
                pForDate = DateTime.Now;
            }

            string vSQL = "";
            // DISTINCT collapses several rows of one recipe into a single id. Only active rows at
            // each recipe's own latest AppliedDate on or before @Date count.
            vSQL = "SELECT DISTINCT RecipeID FROM SdlRecipeProductsQty WHERE ProductID=" + Utils.SQLSetIdStr(pProductID) +
                " AND IsActive=" + Utils.SQLBoolean(true) + " AND AppliedDate=" + getAppliedDateString("SdlRecipeProductsQty");
            System.Data.SqlClient.SqlConnection connection = Utils.newConnection();
            List<SdhProduct> pResult = null;
            List<int> vRecipeIds = new List<int>();
            try
            {
                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(vSQL, connection);
                command.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = pForDate;
                connection.Open();
                System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    vRecipeIds.Add(Utils.SQLGetId(reader, 0));
                }
                reader.Close();
                connection.Close();
                // The list is created only after the query succeeds. Each id is matched against
                // cached recipe products, so ids missing from the cache, or belonging to products
                // not flagged IsRecipe, are dropped. The result keeps the order in which the ids
                // came back.
                pResult = new List<SdhProduct>();
                foreach (int r in vRecipeIds)
                {
                    foreach (var P in from a in SdlCache.Products
                                      where a.IsRecipe select a)
                    {
                        if (r == P.ProductID)
                        {
                            pResult.Add(P);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                connection.Close();
                throw new Exception("Could not get Recipe", ex);
            }
            return pResult;
        }

        /// <summary>
        /// Get recipe product qty SQL string for pTableName()
        /// </summary>
        /// <param name="pTableName"></param>
        /// <returns></returns>
        private static string getAppliedDateString(string pTableName)
        {
            // Returns a correlated subquery, not a value. pTableName must be the table or alias
            // visible in the outer query, and the caller must bind @Date. The subquery gives the
            // newest AppliedDate not after @Date for the same RecipeID, or NULL when every row is
            // later, in which case the equality test matches nothing. For example, sets applied at
            // times T1 < T2 with @Date between them select the T1 set. getRecipeProducts rewrites
            // the text "AppliedDate FROM", so that wording must stay.
            return "(SELECT TOP 1 RD.AppliedDate FROM SdlRecipeProductsQty RD WHERE RD.RecipeID=" + pTableName + ".RecipeID AND RD.AppliedDate<=@Date ORDER BY RD.AppliedDate DESC)";
        }


        /// <summary>
        /// Save Recipe sales data
        /// </summary>
        /// <param name="pTransactionID"></param>
        /// <param name="pRecipeID"></param>
        /// <param name="pStorageAreaID"></param>
        /// <param name="pQuantity"></param>
        public static bool SaveRecipeSalesData(int pTransactionID, int pRecipeID, int pStorageAreaID, decimal pQuantity)
        {
            // The early exit needs all four arguments to be zero or negative. Any single positive
            // value lets the method continue.
            if (pTransactionID <= 0 && pRecipeID <= 0 && pStorageAreaID <= 0 && pQuantity <= 0)
            {
                return true;
            }
            // A product that is not a cached recipe, or a recipe with no active lines now, has
            // nothing to split, and the method still reports true.
            if (!IsProductRecipe(pRecipeID))
            {
                return true;
            }
            List<int> vProductIds = GetRecipeProductIDs(pRecipeID, DateTime.Now);
            if (vProductIds.Count <= 0)
            {
                return true;
            }
            foreach (int id in vProductIds)
            {
                // Ingredients missing from the cache are skipped without error.
                var vProduct = SdlCache.Products.Find(a => a.ProductID == id);
                if (vProduct != null)
                {
                    decimal vQty = Recipes.GetRecipeProductQty(pRecipeID, id, DateTime.Now);
                    // Both calls return the same stored quantity for the current time. vSalesQty
                    // keeps that raw value unless a branch below converts it.
                    decimal vSalesQty = Recipes.GetRecipeProductQty(pRecipeID, id, DateTime.Now);
                    // Converts to sales units. A positive SalesQuantity divides the quantity, so
                    // 330 / 330 = 1. Otherwise a bulk type-1 product divides by 1000 and a bulk
                    // type-2 product by 1000000, the extra 1000 covering the scaling SaveRecipe
                    // applies to type 2. Anything else keeps the raw quantity.
                    if (vProduct.SalesQuantity > 0)
                    {
                        vSalesQty = (vQty / vProduct.SalesQuantity);
                    }
                    else if (vProduct.IsBulkProduct)
                    {
                        if (vProduct.MeasurementTypeID == 1)
                        {
                            vSalesQty = (vQty / 1000);
                        }
                        else if (vProduct.MeasurementTypeID == 2)
                        {
                            vSalesQty = (vQty / 1000000);
                        }
                    }
                    // The cost is looked up for the total drawn from pStorageAreaID, which is the
                    // recipe count times the units per recipe (2 sold × 0.5 = 1). The stored
                    // quantity, however, is the amount per recipe. The method returns true
                    // whatever each insert reports.
                    SaveRecipeProductSalesData(pTransactionID, pRecipeID, vProduct.ProductID, SdhProduct.GetProductCurrentCostPrice(vProduct, pQuantity * vSalesQty, pStorageAreaID), vSalesQty);
                }
            }
            return true;
        }


        /// <summary>
        /// Save Recipe products sales data
        /// </summary>
        /// <param name="pTransactionID"></param>
        /// <param name="pRecipeID"></param>
        /// <param name="pProductID"></param>
        /// <param name="pCostPrice"></param>
        /// <param name="pQuantity"></param>
        /// <returns></returns>
        public static bool SaveRecipeProductSalesData(int pTransactionID, int pRecipeID, int pProductID, decimal pCostPrice, decimal pQuantity)
        {
            // Exits early only when the transaction id, recipe id and quantity are all zero or
            // negative. The product id and cost are not checked.
            if (pTransactionID <= 0 && pRecipeID <= 0 && pQuantity <= 0)
            {
                return true;
            }
            bool pResult = false;
            try
            {
                SdhTransactionGenerate vCreateCharges = new SdhTransactionGenerate();
                // perUnit stays the rate type when the transaction row is missing or has no
                // positive RateNameID.
                Enums.RateTypeConsts vRateType = Enums.RateTypeConsts.perUnit;
                // Reads the rate name, effective date, the Adults and Child1 to Child3 counts, and
                // the reservation, plus the reservation's CustomRateID through a subquery. The
                // counts are read with GetInt16, so those columns must be smallint and not null.
                string vSQL1 = "SELECT RateNameID,DateEffective,Adults,Child1,Child2,Child3,ReservationID,(SELECT R.CustomRateID FROM SdReservations R WHERE R.ReservationID=SdTransactions.ReservationID) FROM SdTransactions (NOLOCK) WHERE TransactionID=" + pTransactionID.ToString();
                using (System.Data.SqlClient.SqlConnection connection = Utils.newConnection())
                {
                    connection.Open();
                    using (var command = new System.Data.SqlClient.SqlCommand(vSQL1, connection))
                    {
                        using (var read = command.ExecuteReader())
                        {
                            if (read.Read())
                            {
                                // A rate type is looked up only when RateNameID is positive.
                                // Otherwise the perUnit default stays in place.
                                if (Utils.SQLGetId(read, 0) > 0)
                                {
                                    vRateType = SdhMonthRates.GetRateType(pProductID, Utils.SQLGetId(read, 0), Utils.SQLGetDateTime(read, 1));
                                }
                                short vAdults = read.GetInt16(2);
                                short vChild1s = read.GetInt16(3);
                                short vChild2s = read.GetInt16(4);
                                short vChild3s = read.GetInt16(5);
                                // The price is read afterwards from
                                // vCreateCharges.mChargeTransactions. A rate type outside these
                                // three cases calls no pricing method.
                                switch (vRateType)
                                {
                                    case Enums.RateTypeConsts.perUnit:
                                        vCreateCharges.GetPerUnitPrice(Utils.SQLGetId(read, 0), pProductID, Utils.SQLGetDateTime(read, 1),
                                            Utils.SQLGetId(read, 6), Utils.SQLGetId(read, 7));
                                        break;
                                    case Enums.RateTypeConsts.perPerson:
                                        vCreateCharges.GetPerPersonPrice(Utils.SQLGetId(read, 0), pProductID, Utils.SQLGetDateTime(read, 1), vAdults,
                                            vChild1s, vChild2s, vChild3s, false, Utils.SQLGetId(read, 6), Utils.SQLGetId(read, 7));
                                        break;
                                    case Enums.RateTypeConsts.Sliding:
                                        vCreateCharges.GetSlidingPrice(Utils.SQLGetId(read, 0), pProductID, Utils.SQLGetDateTime(read, 1), vAdults,
                                            vChild1s, vChild2s, vChild3s, 0, Utils.SQLGetId(read, 6), Utils.SQLGetId(read, 7));
                                        break;
                                }
                            }
                        }
                    }
                }


                // The selling price is the Amount of the first charge for this product. With no
                // charges, or none for this product, 0 is stored.
                var vChargeT = (vCreateCharges.mChargeTransactions == null) ? null : vCreateCharges.mChargeTransactions.FirstOrDefault(a => a.ProductID == pProductID);
                int vNewID = SdlSequence.GetNextValue("SxTransactionRecipeProducts");
                // The INSERT lists no columns, so its values must follow the table's column order:
                // id, transaction, recipe, product, cost, selling price, quantity.
                vSQL1 = "INSERT INTO SxTransactionRecipeProducts VALUES(" + Utils.SQLSetIdParm(vNewID) + "," +
                    Utils.SQLSetIdParm(pTransactionID) + "," + Utils.SQLSetIdParm(pRecipeID) + "," + Utils.SQLSetIdParm(pProductID) +
                    ",@CostPrice,@SellingPrice,@Quantity)";
                using (System.Data.SqlClient.SqlConnection connection = Utils.newConnection())
                {
                    connection.Open();
                    using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(vSQL1, connection))
                    {
                        command.Parameters.Add("@CostPrice", System.Data.SqlDbType.Decimal).Value = pCostPrice;
                        command.Parameters.Add("@SellingPrice", System.Data.SqlDbType.Decimal).Value = (vChargeT == null) ? 0 : vChargeT.Amount;
                        command.Parameters.Add("@Quantity", System.Data.SqlDbType.Decimal).Value = pQuantity;
                        // The result is true when the insert reports an affected row. The insert
                        // runs on a second connection, opened after the read connection has been
                        // disposed.
                        pResult = command.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Error saving recipe breakdown RecipeID -" + pRecipeID.ToString(), Ex);
            }
            return pResult;
        }

        /// <summary>
        /// Save Recipe products sales data
        /// </summary>
        /// <param name="pNewTransactionID"></param>
        /// <param name="pOldTransactionID"></param>
        /// <returns></returns>
        public static bool SaveRecipeProductSalesData(int pNewTransactionID, int pOldTransactionID)
        {
            bool pResult = false;
            try
            {
                // Copies every breakdown row of the old transaction under the new transaction id,
                // each with a fresh LinkID from the sequence. Cost, selling price and quantity are
                // carried over unchanged.
                string vSQL1 = " SELECT RecipeID, ProductID, CostPrice, SellingPrice, QuantitySold FROM SxTransactionRecipeProducts WHERE TransactionID=" + pOldTransactionID.ToString();
                using (System.Data.SqlClient.SqlConnection connection = Utils.newConnection())
                {
                    using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(vSQL1, connection))
                    {
                        connection.Open();
                        using (System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                int vNewID = SdlSequence.GetNextValue("SxTransactionRecipeProducts");
                                vSQL1 = "INSERT INTO SxTransactionRecipeProducts (LinkID,TransactionID,RecipeID,ProductID,CostPrice,SellingPrice,QuantitySold) VALUES (" +
                                    vNewID.ToString() + "," + pNewTransactionID.ToString() + "," + Utils.SQLGetId(reader, 0).ToString() + "," + Utils.SQLGetId(reader, 1).ToString() +
                                    ",@CostPrice,@SellingPrice,@Quantity)";
                                using (System.Data.SqlClient.SqlCommand com = new System.Data.SqlClient.SqlCommand(vSQL1, connection))
                                {
                                    com.Parameters.Add("@CostPrice", System.Data.SqlDbType.Decimal).Value = Utils.SQLGetDecimal(reader, 2);
                                    com.Parameters.Add("@SellingPrice", System.Data.SqlDbType.Decimal).Value = Utils.SQLGetDecimal(reader, 3);
                                    com.Parameters.Add("@Quantity", System.Data.SqlDbType.Decimal).Value = Utils.SQLGetDecimal(reader, 4);
                                    // pResult holds only the last insert's outcome, so it stays
                                    // false when the old transaction had no rows.
                                    pResult = com.ExecuteNonQuery() > 0;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Error saving recipe breakdown from transaction edit OldTransactionID=" + pOldTransactionID.ToString() + ", NewTransactionID=" + pNewTransactionID.ToString(), Ex);
            }
            return pResult;
        }
    }
}
