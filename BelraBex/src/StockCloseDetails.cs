/*
 * Builds and stores a report of each product's stock figures per storage area for one stock close.
 * SaveStockCloseReportData finds the previous close and keeps both closes' ids and dates in the
 * static mStockCloseParams. It then inserts the rows from getStockCloseReportData into
 * SdClosingStockData in one transaction. getStockCloseReportData runs four queries (product sales
 * and recipe sales, each split by whether stock was updated), spreads recipe sales onto
 * ingredients, converts smaller-unit costs, merges the halves and puts each smaller unit after its
 * master. Rows move between DataRow arrays and StockCloseByStorageAreaStruct by column index, so
 * the SQL column order, the struct and both mappers must stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using static SBase.Utils;

namespace BelraBex
{
    /// <summary>
    /// All members are static and share mStockCloseParams, so the private helpers only give
    /// meaningful results after SaveStockCloseReportData has stored the period in it.
    /// </summary>
    public class StockCloseDetails
    {
        /// <summary>
        /// Period bounds for the close being saved. The query helpers read them from here instead
        /// of taking parameters. It is a single static field, so each helper sees whatever the most
        /// recent SaveStockCloseReportData call stored.
        /// </summary>
        private static StockCloseParams mStockCloseParams;

        #region Save StockClose Report Data
        /// <summary>
        /// Returns true once every row has been inserted and committed. Any failure is logged and
        /// rethrown wrapped, so the method never returns false. pStockCloseID becomes
        /// ClosingStockListID on every inserted row and the upper close of the report period;
        /// pCloseDate is the period's end date.
        /// </summary>
        public static bool SaveStockCloseReportData(int pStockCloseID, DateTime pCloseDate)
        {
            int lCount = 0;
            try
            {
                // -1 means no earlier closing list exists. The report SQL maps -1 to closing list
                // 0 when it reads opening stock and cost price.
                int LastStockCloseID = -1;
                // SqlDateTime.MinValue marks a period start that has not been found yet; the
                // checks below compare against this exact value.
                DateTime lastCloseTime = SqlDateTime.MinValue.Value;
                // One batch with two result sets: the newest closing list whose id is lower than
                // the current one, then, as a fallback for the date, the newest closing-stock
                // record tied to a day end.
                var lTempSql = "SELECT TOP 1 ClosingStockListID,CloseDate FROM SdClosingStockList WHERE ClosingStockListID < @StockCloseID ORDER BY ClosingStockListID DESC;";
                lTempSql += " SELECT TOP 1 DateClosed FROM SdClosingStock WHERE DayEndID > 0 ORDER BY ClosingStockID DESC;";
                using (var oConn = newConnection())
                {
                    oConn.Open();
                    using (var lTempCommand = new SqlCommand(lTempSql, oConn))
                    {
                        lTempCommand.Parameters.Add("@StockCloseID", SqlDbType.Int).Value = pStockCloseID;
                        using (var lTempDataReader = lTempCommand.ExecuteReader())
                        {
                            // With no earlier closing list, LastStockCloseID stays -1 and the date
                            // keeps the marker value.
                            if (lTempDataReader.Read())
                            {
                                LastStockCloseID = SQLGetId(lTempDataReader, 0);
                                lastCloseTime = SQLGetDateTime(lTempDataReader, 1);
                            }
                            // The fallback runs only while the period start still equals the
                            // marker after the first result set has been read.
                            if (lastCloseTime == SqlDateTime.MinValue.Value)
                            {
                                if (lTempDataReader.NextResult())
                                {
                                    if (lTempDataReader.HasRows)
                                    {
                                        if (lTempDataReader.Read())
                                        {
                                            lastCloseTime = SQLGetDateTime(lTempDataReader, 0);
                                        }
                                    }
                                    else
                                    {
                                        // With no day-end closing stock at all, the period becomes
                                        // the day before pCloseDate: the queries then take
                                        // movements strictly after pCloseDate minus 24 hours, up
                                        // to and including pCloseDate.
                                        lastCloseTime = pCloseDate.AddDays(-1);
                                    }
                                }
                            }
                        }
                    }
                }
                // This must be set before getStockCloseReportData runs, because every query helper
                // reads the period from this field.
                mStockCloseParams = new StockCloseParams { CurrentStockCloseID = pStockCloseID, CurrentCloseDate = pCloseDate, PreviousStockCloseID = LastStockCloseID, PreviousCloseDate = lastCloseTime };
                // The whole report is built before the insert transaction opens. The many read
                // queries inside it run on connections of their own and never share the
                // transaction.
                var stockCloseByStorageAreaStructs = getStockCloseReportData();
                using (var oConn = newConnection())
                {
                    oConn.Open();
                    // One transaction covers the whole report. If any insert throws, Commit is
                    // never reached, and disposing the transaction rolls back the rows inserted so
                    // far.
                    using (var trans = oConn.BeginTransaction())
                    {
                        foreach (var stockCloseByStorageAreaStruct in stockCloseByStorageAreaStructs)
                        {
                            lCount++;
                            lTempSql = "INSERT INTO SdClosingStockData " +
                                   " ( " +
                                   " ClosingStockDataID,ClosingStockListID,ProductID,OpeningStock,ClosingStock,PurchasedUnits,Sales,IssuedStock,UnitsTransferedToStorageArea,TransferedToStorageAreaIDs,UnitsRecievedFromStorageArea,RecievedFromStorageAreaIDs,Variance,VarianceReason,VarianceCostPerUnitAvg,CostPrice,AverageSellingPrice,StorageAreaID,StockUpdated,IsSmallerUnit,MaterProductID,SmallUnitProductID,IsRecipe,CountTrans,ProductName,StockLoss,CostPriceCounter" +
                                   " ) " +
                                   "VALUES " +
                                   " ( " +
                                   " @ClosingStockDataID,@ClosingStockListID,@ProductID,@OpeningStock,@ClosingStock,@PurchasedUnits,@Sales,@IssuedStock,@UnitsTransferedToStorageArea,@TransferedToStorageAreaIDs,@UnitsRecievedFromStorageArea,@RecievedFromStorageAreaIDs,@Variance,@VarianceReason,@VarianceCostPerUnitAvg,@CostPrice,@AverageSellingPrice,@StorageAreaID,@StockUpdated,@IsSmallerUnit,@MaterProductID,@SmallUnitProductID,@IsRecipe,@CountTrans,@ProductName,@StockLoss,@CostPriceCounter" +
                                   " ) ";

                            using (var lTempCommand = new SqlCommand(lTempSql, oConn, trans))
                            {
                                // Each row takes the next id from SdlSequence, keyed by the target
                                // table name.
                                lTempCommand.Parameters.Add("@ClosingStockDataID", SqlDbType.Int).Value = SdlSequence.GetNextValue("SdClosingStockData");
                                lTempCommand.Parameters.Add("@ClosingStockListID", SqlDbType.Int).Value = pStockCloseID;
                                lTempCommand.Parameters.Add("@ProductID", SqlDbType.Int).Value = stockCloseByStorageAreaStruct.ProductID;
                                lTempCommand.Parameters.Add("@OpeningStock", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.OpeningStock;
                                lTempCommand.Parameters.Add("@ClosingStock", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.ClosingStock;
                                lTempCommand.Parameters.Add("@PurchasedUnits", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.PurchasedUnits;
                                lTempCommand.Parameters.Add("@Sales", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.Sales;
                                lTempCommand.Parameters.Add("@IssuedStock", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.IssuedStock;
                                lTempCommand.Parameters.Add("@UnitsTransferedToStorageArea", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.UnitsTransferedToStorageArea;
                                // The storage-area id lists are the comma-joined strings built
                                // with FOR XML PATH in the report SQL, or an empty string when
                                // there were no transfers.
                                lTempCommand.Parameters.Add("@TransferedToStorageAreaIDs", SqlDbType.NVarChar).Value = stockCloseByStorageAreaStruct.TransferedToStorageAreaIDs;
                                lTempCommand.Parameters.Add("@UnitsRecievedFromStorageArea", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.UnitsRecievedFromStorageArea;
                                lTempCommand.Parameters.Add("@RecievedFromStorageAreaIDs", SqlDbType.NVarChar).Value = stockCloseByStorageAreaStruct.RecievedFromStorageAreaIDs;
                                lTempCommand.Parameters.Add("@Variance", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.Variance;
                                lTempCommand.Parameters.Add("@VarianceReason", SqlDbType.NVarChar).Value = stockCloseByStorageAreaStruct.VarianceReason;
                                lTempCommand.Parameters.Add("@VarianceCostPerUnitAvg", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.VarianceCostPerUnitAvg;
                                lTempCommand.Parameters.Add("@CostPrice", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.CostPrice;
                                lTempCommand.Parameters.Add("@AverageSellingPrice", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.AverageSellingPrice;
                                lTempCommand.Parameters.Add("@StorageAreaID", SqlDbType.Int).Value = stockCloseByStorageAreaStruct.StorageAreaID;
                                lTempCommand.Parameters.Add("@StockUpdated", SqlDbType.Bit).Value = stockCloseByStorageAreaStruct.StockUpdated;
                                lTempCommand.Parameters.Add("@IsSmallerUnit", SqlDbType.Bit).Value = stockCloseByStorageAreaStruct.IsSmallerUnit;
                                lTempCommand.Parameters.Add("@MaterProductID", SqlDbType.Int).Value = stockCloseByStorageAreaStruct.MaterProductID;
                                lTempCommand.Parameters.Add("@SmallUnitProductID", SqlDbType.Int).Value = stockCloseByStorageAreaStruct.SmallUnitProductID;
                                lTempCommand.Parameters.Add("@IsRecipe", SqlDbType.Bit).Value = stockCloseByStorageAreaStruct.IsRecipe;
                                lTempCommand.Parameters.Add("@CountTrans", SqlDbType.Int).Value = stockCloseByStorageAreaStruct.CountTrans;
                                lTempCommand.Parameters.Add("@ProductName", SqlDbType.NVarChar).Value = stockCloseByStorageAreaStruct.ProductName;
                                lTempCommand.Parameters.Add("@StockLoss", SqlDbType.Decimal).Value = stockCloseByStorageAreaStruct.StockLoss;
                                // CostPriceCounter is written as 1 for every row, whatever the
                                // struct holds.
                                lTempCommand.Parameters.Add("@CostPriceCounter", SqlDbType.Decimal).Value = 1;
                                lTempCommand.ExecuteNonQuery();
                            }
                        }
                        // Commit runs after the loop. An empty report therefore commits an empty
                        // transaction, and the method still returns true.
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is logged here and is also kept as the InnerException of
                // the exception thrown next.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Could not Save Stock Close Report Data - ", ex);
            }
            return true;
        }

        #region Getting Stock Close Report Data
        /// <summary>
        /// Returns one struct per product and storage area for the period in mStockCloseParams, in
        /// this order: stock-updated sellers, then non-updated sellers, then rows without positive
        /// sales, with each smaller unit directly after its master. dataTable holds the working
        /// rows throughout. dataRowCollection is that same Rows collection, so clearing it or
        /// adding through it changes dataTable.
        /// </summary>
        private static List<StockCloseByStorageAreaStruct> getStockCloseReportData()
        {
            var dsProducts = new DataSet();
            var dataTable = new DataTable();
            // Four statements in one batch give four result tables, in this order: products with
            // stock-updated sales, products without, recipe sales that updated stock, recipe sales
            // that did not. The merge below depends on this order.
            var pSql = getStorageAreaSQL(true) + " " + getStorageAreaSQL(false) + " " + getStorageAreaRecipesSQL(true) + " " + getStorageAreaRecipesSQL(false);
            using (var oConn = newConnection())
            {
                oConn.Open();
                using (var lTempCommand = new SqlCommand(pSql, oConn))
                {
                    // 0 removes the command timeout; the batch cross-joins every storage area with
                    // every stock product.
                    lTempCommand.CommandTimeout = 0;
                    // Every dated filter in the SQL uses > @StartDate and <= @EndDate, so a
                    // movement stamped exactly at the previous close belongs to the earlier
                    // report.
                    lTempCommand.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = mStockCloseParams.PreviousCloseDate;
                    lTempCommand.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = mStockCloseParams.CurrentCloseDate;
                    lTempCommand.Parameters.Add("@PreviousStockCloseID", SqlDbType.Int).Value = mStockCloseParams.PreviousStockCloseID;
                    lTempCommand.Parameters.Add("@CurrentStockCloseID", SqlDbType.Int).Value = mStockCloseParams.CurrentStockCloseID;
                    using (var lTempAdapter = new SqlDataAdapter(lTempCommand))
                    {
                        // Fill names the result tables Table, Table1, Table2 and Table3; they are
                        // read by index below.
                        lTempAdapter.Fill(dsProducts);
                    }
                }
            }
            if (dsProducts != null && dsProducts.Tables.Count >= 0)
            {
                // Smaller-unit cost prices are converted before the recipe merge. Rows the merge
                // updates or adds keep the cost prices the merge gave them.
                dataTable = mergeByStorageAreaRecipesToProducts(setSmallerUnitCostPrices(dsProducts.Tables[0]), dsProducts.Tables[2]);
                var dataTableNotStockUpdate = mergeByStorageAreaRecipesToProducts(setSmallerUnitCostPrices(dsProducts.Tables[1]), dsProducts.Tables[3]);
                // Folds the non-updated half into the updated half, keyed on ProductID plus
                // StorageAreaID. A pair found in both keeps the updated row's figures and gains
                // the other row's StockLoss. A pair found only in the non-updated half is appended
                // whole. Example: an updated StockLoss of 2 and a non-updated StockLoss of 1.5
                // give 3.5.
                for (var i = 0; i < dataTableNotStockUpdate.Rows.Count; i++)
                {
                    var lStructNotStockUpdate = mapToStorageAreaStruct(dataTableNotStockUpdate.Rows[i]);
                    var lIsFound = false;
                    // The inner scan stops at the first matching pair, so each non-updated row
                    // adds its StockLoss to one updated row only.
                    for (var j = 0; j < dataTable.Rows.Count; j++)
                    {
                        var lStructUpdate = mapToStorageAreaStruct(dataTable.Rows[j]);
                        if (lStructUpdate.ProductID == lStructNotStockUpdate.ProductID && lStructUpdate.StorageAreaID == lStructNotStockUpdate.StorageAreaID)
                        {
                            lStructUpdate.StockLoss = lStructUpdate.StockLoss + lStructNotStockUpdate.StockLoss;
                            // Column 23 is StockLoss in the index layout shared with
                            // mapToStorageAreaStruct. Only that cell changes; the rest of the row
                            // stays as queried.
                            dataTable.Rows[j][23] = lStructUpdate.StockLoss;
                            lIsFound = true;
                            break;
                        }
                    }
                    if (!lIsFound)
                    {
                        // Appended rows carry StockUpdated false, so they sort into the
                        // non-updated groups below.
                        dataTable.Rows.Add(dataTableNotStockUpdate.Rows[i].ItemArray);
                    }
                }



            }
            var dataRowCollection = dataTable.Rows;
            if (dataTable.Rows != null)
            {
                // First pass. When a master had no sales in the period but its smaller unit did,
                // the master gets a tiny Sales amount and the smaller unit's StockUpdated flag.
                // The DataView filters below then place the master in the same group as its
                // smaller unit.
                foreach (DataRow dataRow in dataRowCollection)
                {

                    var productRow = mapToStorageAreaStruct(dataRow);
                    // A master is a row that is not itself a smaller unit but names a
                    // SmallUnitProductID.
                    if (!productRow.IsSmallerUnit && productRow.SmallUnitProductID > 0)
                    {
                        foreach (var productRowDataRow in dataRowCollection)
                        {
                            var loopSmaller = mapToStorageAreaStruct((DataRow)productRowDataRow);
                            // Only the first smaller unit matching this master and storage area is
                            // examined; the break runs whether or not anything changed.
                            if (loopSmaller.IsSmallerUnit && loopSmaller.MaterProductID == productRow.ProductID && loopSmaller.StorageAreaID == productRow.StorageAreaID)
                            {
                                // Nothing changes when the master already has sales or the smaller
                                // unit has none.
                                if (loopSmaller.Sales > 0 && productRow.Sales <= 0)
                                {

                                    // Worked case: master Sales 0 and smaller-unit Sales 3 leave
                                    // 0.0000001 in column 4. The DataView filter reads that raw
                                    // cell and sees Sales > 0. mapToStorageAreaStruct later rounds
                                    // to four places, so the struct that is saved shows Sales 0.
                                    productRow.Sales += 0.0000001M;
                                    productRow.StockUpdated = loopSmaller.StockUpdated;
                                    var saleQty = dataRow[4] == DBNull.Value || dataRow[4] == null ? 0 : Convert.ToDecimal(dataRow[4]);
                                    saleQty += productRow.Sales;
                                    dataRow[4] = saleQty;
                                    // Column 16 is StockUpdated. The DataRow cells must be written
                                    // because productRow is a struct copy, and changes to it never
                                    // reach the table.
                                    dataRow[16] = productRow.StockUpdated;
                                }
                                break;
                            }
                        }
                    }
                }
                // The count is captured first, so master copies appended by this pass are not
                // examined again.
                var count = Convert.ToInt32(dataRowCollection.Count);
                for (var i = 0; i < count; i++)
                {
                    var productRow = mapToStorageAreaStruct(dataRowCollection[i]);
                    var lIsFoundDataRowCollection = false;
                    // Second pass. Each smaller unit needs a master row with the same StockUpdated
                    // flag. When its master exists only under the other flag, a copy of that
                    // master is appended with the smaller unit's flag and Sales 0.0001. That value
                    // survives four-place rounding and passes the Sales > 0 filter.
                    if (productRow.IsSmallerUnit)
                    {
                        var newItemStruct = new StockCloseByStorageAreaStruct();
                        var materProductRow = new StockCloseByStorageAreaStruct();
                        // The scan keeps the last matching master in newItemStruct. It stops early
                        // only when a master already has the same flag, and in that case nothing
                        // is added.
                        for (int j = 0; j < dataRowCollection.Count; j++)
                        {
                            materProductRow = mapToStorageAreaStruct(dataRowCollection[j]);
                            if (!materProductRow.IsSmallerUnit && materProductRow.SmallUnitProductID > 0 && productRow.MaterProductID == materProductRow.ProductID && productRow.StorageAreaID == materProductRow.StorageAreaID)
                            {
                                newItemStruct = materProductRow;
                                // A master with the same flag means the smaller unit already has a
                                // partner in its group.
                                if (productRow.StockUpdated == materProductRow.StockUpdated)
                                {
                                    lIsFoundDataRowCollection = true;
                                    break;
                                }
                            }
                        }

                        if (lIsFoundDataRowCollection == false && newItemStruct.ProductID > 0)
                        {
                            // newItemStruct is only set from a matching master, so this condition
                            // holds whenever a master with the other flag was found, wherever it
                            // was in the scan.
                            if (newItemStruct.ProductID == productRow.MaterProductID)
                            {
                                newItemStruct.Sales = 0.0001M;
                                newItemStruct.StockUpdated = productRow.StockUpdated;
                                // The appended copy repeats the master's opening, closing,
                                // purchase and other figures unchanged; only Sales and
                                // StockUpdated differ from the master row.
                                dataRowCollection.Add(mapToStorageAreaDataRow(newItemStruct));
                                newItemStruct = new StockCloseByStorageAreaStruct();
                            }
                        }
                    }


                }

                // cloneDataTable collects the reordered rows. It has dataTable's columns, so the
                // ItemArray copies fit it.
                var cloneDataTable = dataTable.Clone();
                cloneDataTable.Rows.Clear();
                var dt1 = dataTable.Clone();
                var dt3 = dataTable.Clone();
                var dt2 = dataTable.Clone();
                dt1.Rows.Clear();
                dt3.Rows.Clear();
                dt2.Rows.Clear();
                // dt1, dt3 and dt2 each receive every working row.
                foreach (DataRow row in dataRowCollection)
                {
                    dt1.Rows.Add(row.ItemArray);
                    dt3.Rows.Add(row.ItemArray);
                    dt2.Rows.Add(row.ItemArray);
                }
                // One view over dt1 serves all three filters. dataView stays bound to the original
                // dt1 even after the variable dt1 is reassigned, so each ToTable call draws from
                // the full row set.
                DataView dataView = dt1.DefaultView;
                // Group one: rows with positive sales that updated stock, sorted by storage area,
                // product name and then sales, largest first.
                dataView.RowFilter = "Sales > 0 AND StockUpdated=1";
                dataView.Sort = "StockUpdated DESC, StorageAreaID, ProductName, Sales DESC";
                dt1 = dataView.ToTable();
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    cloneDataTable.Rows.Add(dt1.Rows[i].ItemArray);
                }

                // Group two: rows with positive sales that did not update stock, sorted the same
                // way.
                dataView.RowFilter = "Sales > 0 AND StockUpdated=0";
                dataView.Sort = "StockUpdated DESC, StorageAreaID, ProductName,  Sales DESC";
                dt3 = dataView.ToTable();
                for (int i = 0; i < dt3.Rows.Count; i++)
                {
                    cloneDataTable.Rows.Add(dt3.Rows[i].ItemArray);
                }

                // Group three: rows with zero, negative or NULL sales, stock-updated rows first.
                dataView.RowFilter = "Sales <= 0 OR Sales IS NULL";
                dataView.Sort = "StockUpdated DESC, StorageAreaID, ProductName, Sales DESC";
                dt2 = dataView.ToTable();
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    cloneDataTable.Rows.Add(dt2.Rows[i].ItemArray);
                }
                dt2 = null;
                dt3 = null;
                dt1 = null;
                // Empties dataTable itself; the rebuild below reads only from cloneDataTable.
                dataRowCollection.Clear();
                // Rebuilds in group order, taking masters and plain products as they come and
                // pulling each master's smaller unit in directly behind it. A smaller unit can
                // enter only this way, so one with no master row in the table is left out. When a
                // master appears twice, each copy takes the first matching smaller-unit row, so
                // that smaller unit follows both.
                foreach (DataRow dataRow in cloneDataTable.Rows)
                {
                    var lStructSalesMaterSmall = mapToStorageAreaStruct(dataRow);
                    if (!lStructSalesMaterSmall.IsSmallerUnit)
                    {
                        // Passing through the struct rounds every decimal to four places; this is
                        // where the 0.0000001 marker becomes 0.
                        dataRowCollection.Add(mapToStorageAreaDataRow(lStructSalesMaterSmall));
                        if (lStructSalesMaterSmall.SmallUnitProductID > 0)
                        {
                            foreach (DataRow smallDataRow in cloneDataTable.Rows)
                            {
                                var lStructSalesSmall = mapToStorageAreaStruct(smallDataRow);
                                // A match needs the same storage area as well as the master's id.
                                if (lStructSalesSmall.IsSmallerUnit && lStructSalesSmall.MaterProductID == lStructSalesMaterSmall.ProductID && lStructSalesSmall.StorageAreaID == lStructSalesMaterSmall.StorageAreaID)
                                {
                                    // The smaller unit takes the master's flag, so the pair is
                                    // saved with one StockUpdated value.
                                    lStructSalesSmall.StockUpdated = lStructSalesMaterSmall.StockUpdated;
                                    dataRowCollection.Add(mapToStorageAreaDataRow(lStructSalesSmall));
                                    break;
                                }
                            }
                        }
                    }
                }
            }


            // Each remaining row becomes a struct through the same index mapping;
            // SaveStockCloseReportData inserts this list.
            var listStockProductStorageArea = new List<StockCloseByStorageAreaStruct>();
            foreach (var dataRow in dataRowCollection)
            {
                var loopStruct = mapToStorageAreaStruct((DataRow)dataRow);
                listStockProductStorageArea.Add(loopStruct);
            }
            return listStockProductStorageArea;
        }

        /// <summary>
        /// Rewrites the CostPrice cell of every smaller-unit row in place and returns the same
        /// table. The product query gives such rows the master product's average closing cost, and
        /// getSmallerUnitCostPrice scales that down using both products loaded from SdhProducts.
        /// </summary>
        private static DataTable setSmallerUnitCostPrices(DataTable pDataTable)
        {
            var lStruct = new StockCloseByStorageAreaStruct();
            decimal lCostPrice = 0;
            SdhProduct lProductSmallerUnit = null;
            for (var i = 0; i < pDataTable.Rows.Count; i++)
            {
                lStruct = mapToStorageAreaStruct(pDataTable.Rows[i]);
                if (lStruct.IsSmallerUnit)
                {
                    lCostPrice = lStruct.CostPrice;
                    lProductSmallerUnit = SdhProducts.GetProduct(lStruct.ProductID);
                    lCostPrice = getSmallerUnitCostPrice(SdhProducts.GetProduct(lStruct.MaterProductID), lProductSmallerUnit, lCostPrice);
                    // Column 13 is CostPrice in the shared layout.
                    pDataTable.Rows[i][13] = lCostPrice;
                }
            }
            return pDataTable;
        }

        /// <summary>
        /// Builds one SELECT with a row for each storage area and each stock product (ProductID
        /// above 1000, either a stock item or a smaller unit). pUpdatedStock chooses which sales
        /// count: transactions in an IsMiniBar category or flagged StockUpdated go to the true
        /// query, the rest to the false query. The flag is also written into the StockUpdated
        /// column. The 24 output columns are in the exact order mapToStorageAreaStruct reads.
        /// </summary>
        private static string getStorageAreaSQL(bool pUpdatedStock)
        {
            // A product with no transaction in an area has a NULL joined transaction, ISNULL turns
            // its flag into false, and so it appears only in the false query. Opening and closing
            // stock read the previous and current lists, using the master product for smaller
            // units. Transfer ids joined with FOR XML PATH read like "3, 7, " with a trailing
            // separator. NULLIF turns a zero total quantity into a NULL selling price. CostPrice
            // averages every list from the previous one to the current one, both included.
            return " SELECT " +
                   " P.ProductID," +
                   " ISNULL((SELECT SUM(SdClosingStock.UnitsAvailable) FROM SdClosingStock WHERE SdClosingStock.ClosingStockListID = (CASE WHEN @PreviousStockCloseID = -1 THEN 0 ELSE @PreviousStockCloseID END) AND SdClosingStock.ProductID = (CAST(CASE WHEN P.IsSmallProduct = " + SQLBoolean(true) + " THEN P.MasterProductID ELSE P.ProductID END AS INT)) AND SdClosingStock.StorageAreaID = SA.AreaID),0) AS OpeningStock,"+
                   " ISNULL((SELECT SUM(SdClosingStock.UnitsAvailable) FROM SdClosingStock WHERE SdClosingStock.ClosingStockListID = @CurrentStockCloseID AND SdClosingStock.ProductID = (CAST(CASE WHEN P.IsSmallProduct = " + SQLBoolean(true) + " THEN P.MasterProductID ELSE P.ProductID END AS INT)) AND SdClosingStock.StorageAreaID = SA.AreaID),0) AS ClosingStock," +
                   " (SELECT SUM(SdlGoodsReceivedDetail.NumUnitsReceived - SdlGoodsReceivedDetail.NumUnitsReturned) FROM SdlGoodsReceivedDetail WHERE SdlGoodsReceivedDetail.ProductID = P.ProductID AND SdlGoodsReceivedDetail.OrderNumber IN(SELECT SdlGoodsReceivedHeader.OrderNumber FROM SdlGoodsReceivedHeader WHERE SdlGoodsReceivedHeader.StorageAreaID = SA.AreaID AND SdlGoodsReceivedHeader.DateTimeReceived > @StartDate AND SdlGoodsReceivedHeader.DateTimeReceived <= @EndDate AND SdlGoodsReceivedHeader.OrderNumber NOT LIKE 'LORDALIA VARIANCE%')) AS PurchasedUnits," +
                   " CAST(SUM(T.Quantity) AS DECIMAL) AS Sales," +
                   " (SELECT SUM(SdlIssuedStock.Quantity) FROM SdlIssuedStock WHERE SdlIssuedStock.ProductID = P.ProductID AND SdlIssuedStock.StorageAreaID = SA.AreaID AND SdlIssuedStock.DateIssued > @StartDate AND SdlIssuedStock.DateIssued <= @EndDate) AS IssuedStock," +
                   " (SELECT SUM(STransfOut.Units) FROM SdlStockTransfer STransfOut WHERE STransfOut.ProductID = P.ProductID AND STransfOut.FromStorageAreaID = SA.AreaID AND STransfOut.TransferDate > @StartDate AND STransfOut.TransferDate <= @EndDate) AS UnitsTransferedTo," +
                   " (SELECT CAST(STransfOut.ToStorageAreaID AS NVARCHAR) + ', ' as [text()] FROM SdlStockTransfer STransfOut WHERE STransfOut.ProductID = P.ProductID AND STransfOut.FromStorageAreaID = SA.AreaID AND STransfOut.TransferDate > @StartDate AND STransfOut.TransferDate <= @EndDate FOR XML PATH('')) AS TransferedToStorageArea," +
                   " (SELECT SUM(STransfIn.Units)  FROM SdlStockTransfer STransfIn WHERE STransfIn.ProductID = P.ProductID AND STransfIn.ToStorageAreaID = SA.AreaID AND STransfIn.TransferDate > @StartDate AND STransfIn.TransferDate <= @EndDate) AS UnitsTransferedFrom," +
                   " (SELECT CAST(STransfIn.FromStorageAreaID AS NVARCHAR) + ', ' as [text()] FROM SdlStockTransfer STransfIn WHERE STransfIn.ProductID = P.ProductID AND STransfIn.ToStorageAreaID = SA.AreaID AND STransfIn.TransferDate > @StartDate AND STransfIn.TransferDate <= @EndDate FOR XML PATH('')) AS RecievedFromStorageArea," +
                   " (CASE WHEN P.MasterProductID IS NOT NULL THEN (SELECT SUM(STV.UnitsRecorded - STV.BalanceAvailable) FROM SdlStockTake STV WHERE STV.StockTakeDateTime > @StartDate AND STV.StockTakeDateTime <= @EndDate AND STV.ProductID = P.MasterProductID AND STV.StorageAreaID = SA.AreaID) ELSE (SELECT SUM(STV.UnitsRecorded - STV.BalanceAvailable) FROM SdlStockTake STV WHERE STV.StockTakeDateTime > @StartDate AND STV.StockTakeDateTime <= @EndDate AND STV.ProductID = P.ProductID AND STV.StorageAreaID = SA.AreaID) END) AS Variance," +
                   " (SELECT ST.Reason + ', ' as [text()] FROM SdlStockTake ST WHERE ST.StockTakeDateTime > @StartDate AND ST.StockTakeDateTime <= @EndDate AND ST.ProductID = P.ProductID AND ST.StorageAreaID = SA.AreaID FOR XML PATH('')) AS VarianceReason," +
                   " (SELECT AVG(STC.CostPrice) FROM SdlStockTake STC WHERE STC.StockTakeDateTime > @StartDate AND STC.StockTakeDateTime <= @EndDate AND STC.ProductID = P.ProductID AND STC.StorageAreaID = SA.AreaID) AS VarianceCostUnit," +
                   " (SELECT AVG(CS.CostPrice) " +
                   " FROM SdClosingStock CS" +
                   " WHERE CS.ProductID = (CAST(CASE WHEN P.IsSmallProduct = " + SQLBoolean(true) + " THEN P.MasterProductID ELSE P.ProductID END AS INT)) AND CS.StorageAreaID = SA.AreaID AND (CS.ClosingStockListID >= (CASE WHEN @PreviousStockCloseID = -1 THEN 0 ELSE @PreviousStockCloseID END)) AND (CS.ClosingStockListID <= @CurrentStockCloseID)) AS CostPrice," +
                   " (SUM(T.Amount) / NULLIF(SUM(T.Quantity), 0)) AS AverageSellingPrice, " +
                   " SA.AreaID AS StorageAreaID" + (pUpdatedStock ? "," + SQLBoolean(true) : "," + SQLBoolean(false)) + " AS StockUpdated," +
                   " P.IsSmallProduct AS SmallerUnit,P.MasterProductID AS MaterProductID,P.SmallUnitProductID AS SmallUnitProductID,P.IsRecipe,COUNT(T.CostPrice) AS CountTrans,P.Name AS ProductName," +
                   " (SELECT CAST(SUM(SLT.Quantity) AS DECIMAL) FROM SdTransactions SLT WHERE SLT.DateEffective > @StartDate AND SLT.DateEffective <= @EndDate AND SLT.PosTabID IS NOT NULL AND SLT.Cancel_TransactionID IS NOT NULL AND SLT.ProductID = P.ProductID AND SLT.StorageAreaID = SA.AreaID AND SLT.TransactionID IN(SELECT SL.TransactionID FROM SdlStockLoss SL WHERE SLT.ProductID= SL.ProductID AND SLT.StorageAreaID= SL.StorageAreaID AND SLT.PosTabID= SL.PosTabID))  AS StockLoss " +
                   " FROM SdlStorageAreas SA" +
                   " INNER JOIN SdlProducts P ON P.ProductID > 1000 LEFT JOIN SdTransactions T ON ((T.DateEffective > @StartDate AND T.DateEffective <= @EndDate)) AND T.ProductID = P.ProductID AND T.ProductID IS NOT NULL AND T.StorageAreaID IS NOT NULL AND T.StorageAreaID = SA.AreaID WHERE (CASE WHEN(SELECT PT.IsMiniBar FROM SdlProductTypes PT WHERE PT.ProductTypeID = T.CategoryID) = " + SQLBoolean(true) + " THEN " + SQLBoolean(true) + " ELSE ISNULL(T.StockUpdated, " + SQLBoolean(false) + ") END) =" + (pUpdatedStock ? SQLBoolean(true) : SQLBoolean(false)) +
                   " AND CAST((CASE WHEN P.IsSmallProduct =  " + SQLBoolean(true) + " THEN  " + SQLBoolean(true) + " ELSE P.StockItem END) AS INT)=  " + SQLBoolean(true) +
                   " GROUP BY P.Name,P.ProductID,SA.AreaID,P.IsSmallProduct,P.MasterProductID,P.SmallUnitProductID,P.IsRecipe " +
                   " ORDER BY P.IsRecipe DESC, " +
                   " SA.AreaID,Sales DESC,P.Name,PurchasedUnits,IssuedStock,TransferedToStorageArea, RecievedFromStorageArea,Variance";
        }

        private static string getStorageAreaRecipesSQL(bool pUpdatedStock)
        {
            // Cancelled transactions report Sales, CostPrice and SellingPrice as 0. Their
            // StockLoss is the average quantity of the product's cancelled stock-loss transactions
            // in the period. The WHERE clause forces their flag to false, so they arrive only
            // through the false query.
            return " SELECT " +
                   " P.ProductID, " +
                   " (CASE WHEN T.Cancel_TransactionID IS NULL THEN CAST(T.Quantity AS DECIMAL) ELSE 0 END) AS Sales,(CASE WHEN T.Cancel_TransactionID IS NULL THEN T.CostPrice ELSE 0 END) AS CostPrice, " +
                   " (CASE WHEN T.Cancel_TransactionID IS NULL THEN (SUM(T.Amount) / SUM(T.Quantity)) ELSE 0 END) AS SellingPrice," +
                   " SA.AreaID AS StorageAreaID" + (pUpdatedStock ? "," + SQLBoolean(true) : "," + SQLBoolean(false)) + " AS StockUpdated, P.Name AS ProductName," +
                   " (CASE WHEN T.Cancel_TransactionID IS NULL THEN 0 ELSE (SELECT CAST(SUM(SLT.Quantity)/COUNT(SLT.Quantity) AS DECIMAL) FROM SdTransactions SLT WHERE SLT.DateEffective > @StartDate AND SLT.DateEffective <= @EndDate AND SLT.PosTabID IS NOT NULL AND SLT.Cancel_TransactionID IS NOT NULL AND SLT.ProductID=P.ProductID AND SLT.TransactionID IN (SELECT SL.TransactionID FROM SdlStockLoss SL WHERE SLT.ProductID= SL.ProductID AND SLT.StorageAreaID= SL.StorageAreaID AND SLT.PosTabID= SL.PosTabID)) END) AS StockLoss," +
                   " T.DateCreated AS DateCreated," +
                   " T.TransactionID AS TransactionID" +
                   " FROM SdlStorageAreas SA" +
                   " INNER JOIN SdlProducts P ON P.IsRecipe = " + SQLBoolean(true) +
                   " INNER JOIN SdTransactions T ON ( (T.DateEffective > @StartDate AND T.DateEffective <= @EndDate) OR (T.TransactionID IN (SELECT SL.TransactionID FROM SdlStockLoss SL WHERE SL.StorageAreaID = T.StorageAreaID AND SL.ProductID = T.ProductID AND SL.DateCreated >= @StartDate AND SL.DateCreated <= @EndDate)) ) AND T.ProductID = P.ProductID AND T.ProductID IS NOT NULL AND T.StorageAreaID IS NOT NULL AND T.StorageAreaID = SA.AreaID" +
                   " WHERE (CASE WHEN T.Cancel_TransactionID IS NULL THEN (CASE WHEN (SELECT PT.IsMiniBar FROM SdlProductTypes PT WHERE PT.ProductTypeID = T.CategoryID) = " + SQLBoolean(true) + " THEN " + SQLBoolean(true) + " ELSE ISNULL(T.StockUpdated, " + SQLBoolean(false) + ") END) ELSE " + SQLBoolean(false) + " END)=" + (pUpdatedStock ? SQLBoolean(true) : SQLBoolean(false)) +
                   " AND CAST((CASE WHEN P.IsSmallProduct = " + SQLBoolean(true) + " THEN " + SQLBoolean(true) + " ELSE (CASE WHEN P.IsRecipe = " + SQLBoolean(true) + " THEN " + SQLBoolean(true) + " ELSE P.StockItem END) END) AS INT)= " + SQLBoolean(true) +
                   " AND P.IsRecipe=" + SQLBoolean(true) +
                   " GROUP BY P.Name,P.ProductID,SA.AreaID,P.IsSmallProduct,P.MasterProductID,P.SmallUnitProductID,P.IsRecipe,T.Amount,T.Quantity,T.DateCreated,T.CostPrice,T.TransactionID,T.Cancel_TransactionID " +
                   " ORDER BY P.IsRecipe DESC, SA.AreaID,Sales DESC, P.Name";
        }
        #endregion

        /// <summary>
        /// Spreads each recipe sale onto its ingredients in pDataTableProducts, then changes and
        /// returns that table. Ingredients come from the recipe as it stood at the transaction's
        /// creation time. Each ingredient either updates the product row for the same storage area
        /// or, when there is none, becomes a new row built by createByStorageAreaProduct. Later
        /// ingredients can match rows added here, because the search covers the table's current
        /// rows.
        /// </summary>
        private static DataTable mergeByStorageAreaRecipesToProducts(DataTable pDataTableProducts, DataTable pDataTableRecipes)
        {
            for (var i = 0; i < pDataTableRecipes.Rows.Count; i++)
            {
                var temp = pDataTableRecipes.Rows[i];
                // temp[0] is the recipe's product id and temp[8] the transaction's DateCreated.
                var lRecipe = Recipes.Load(toInt32(temp[0]), Convert.ToDateTime(temp[8]));
                // A recipe that loads with no ingredients adds nothing to the table.
                if (lRecipe.Products != null && lRecipe.Products.Count > 0)
                {
                    var productDetails = new List<Structs.RecipeProductDetails>();
                    foreach (var product in lRecipe.Products)
                    {
                        // Only one level is flattened: an ingredient of the nested recipe that is
                        // itself a recipe is added as it stands.
                        if (product.IsRecipe)
                        {
                            var nestedRecipe = Recipes.Load((product.ProductId), Convert.ToDateTime(temp[8]));
                            for (var j = 0; nestedRecipe.Products != null && j < nestedRecipe.Products.Count; j++)
                            {
                                var nestedProduct = nestedRecipe.Products[j]; 
                                // Example: a recipe using 2 of a sub-recipe whose ingredient needs
                                // 0.25 units gives 0.5 units of that ingredient per recipe sold.
                                nestedProduct.Units = nestedProduct.Units * product.Units;
                                productDetails.Add(nestedProduct);
                            }
                        }
                        else
                        {
                            productDetails.Add(product);
                        }
                    }
                    foreach (var productDetailse in productDetails)
                    {
                        var lIsFound = false;
                        for (var j = 0; j < pDataTableProducts.Rows.Count; j++)
                        {
                            var lStructUpdate = mapToStorageAreaStruct(pDataTableProducts.Rows[j]);
                            // A row matches on the ingredient's product id and on the storage area
                            // of the recipe transaction, temp[4].
                            if (lStructUpdate.ProductID == productDetailse.ProductId && toInt32(temp[4]) == lStructUpdate.StorageAreaID)
                            {
                                // Sales grows by ingredient units times recipe quantity: 0.5 units
                                // in a recipe sold 3 times adds 1.5.
                                lStructUpdate.Sales = lStructUpdate.Sales + (productDetailse.Units * toDecimal(temp[1]));
                                // The cost lookup receives the running Sales total. A zero result
                                // keeps the row's existing cost price.
                                var lCostPrice = toDecimal(getRecipeProductCostSellingPrice(toInt32(temp[9]), productDetailse.ProductId, lStructUpdate.Sales, toInt32(temp[4]))[0]);
                                if (lCostPrice > 0)
                                {
                                    lStructUpdate.CostPrice = lCostPrice;
                                }
                                lStructUpdate.AverageSellingPrice = 0;//all recipes has same selling price;
                                // temp[7] is the recipe's stock-loss quantity, spread by the same
                                // units factor.
                                lStructUpdate.StockLoss = lStructUpdate.StockLoss + (productDetailse.Units * toDecimal(temp[7]));
                                var lRowData = mapToStorageAreaDataRow(lStructUpdate);
                                // Replacing the whole ItemArray writes every field back, so the
                                // row's values pass through four-place rounding here.
                                pDataTableProducts.Rows[j].ItemArray = lRowData;
                                lIsFound = true;
                                break;
                            }
                        }
                        if (!lIsFound)
                        {
                            // The transaction id lets createByStorageAreaProduct look up this
                            // ingredient's selling price in that transaction.
                            var product = new ProductDetails
                            {
                                ProductID = productDetailse.ProductId,
                                StorageAreaID = toInt32(temp[4]),
                                TransactionID = toInt32(temp[9]),

                            };
                            var lStructForNotFound = createByStorageAreaProduct(product);
                            // temp[5] is the recipe query's StockUpdated flag, so the new
                            // ingredient row joins the same half of the report.
                            lStructForNotFound.StockUpdated = toBoolean(temp[5]);
                            // The name comes from SdhProducts because the lookup query does not
                            // return it.
                            lStructForNotFound.ProductName = SdhProducts.GetProductName(productDetailse.ProductId);
                            lStructForNotFound.Sales = productDetailse.Units * toDecimal(temp[1]);
                            // createByStorageAreaProduct sets CostPrice to 0, so this branch runs
                            // for every new row and prices the ingredient at its current
                            // goods-on-hand cost in the area.
                            if (lStructForNotFound.CostPrice <= 0)
                            {
                                // A smaller unit is priced from its master's stock, then scaled
                                // down to the smaller unit.
                                var productCostPrice = getCurrentCostPriceInStorageArea(lStructForNotFound.IsSmallerUnit ? lStructForNotFound.MaterProductID : lStructForNotFound.ProductID, toInt32(temp[4]));
                                if (lStructForNotFound.IsSmallerUnit)
                                {
                                    var lMaterProduct = SdhProducts.GetProduct(lStructForNotFound.MaterProductID);
                                    var lProductSmallerUnit = SdhProducts.GetProduct(lStructForNotFound.ProductID);
                                    lStructForNotFound.CostPrice = getSmallerUnitCostPrice(lMaterProduct, lProductSmallerUnit, productCostPrice);
                                }
                                else
                                {
                                    lStructForNotFound.CostPrice = productCostPrice;
                                }
                            }
                            lStructForNotFound.AverageSellingPrice = 0; //all recipes sold in the day particular have same selling price!;
                            lStructForNotFound.StockLoss = lStructForNotFound.StockLoss + (productDetailse.Units * toDecimal(temp[7]));
                            var lRowDataForNotFound = mapToStorageAreaDataRow(lStructForNotFound);
                            pDataTableProducts.Rows.Add(lRowDataForNotFound);
                        }
                    }
                    // AcceptChanges marks the edited and added rows as unchanged; it does not
                    // alter their values.
                    pDataTableProducts.AcceptChanges();
                }
            }
            return pDataTableProducts;
        }

        /// <summary>
        /// Reads a report row into a struct by position, 0 to 23. NULL cells become 0, an empty
        /// string or false, and every decimal is rounded to four places, so 1.23456 becomes 1.2346.
        /// The product query tables and the arrays from mapToStorageAreaDataRow share this layout;
        /// the recipe query table does not, and it is read by index directly.
        /// </summary>
        private static StockCloseByStorageAreaStruct mapToStorageAreaStruct(DataRow pDataRow)
        {
            return new StockCloseByStorageAreaStruct
            {
                ProductID = toInt32(pDataRow[0]),
                OpeningStock = toDecimal(pDataRow[1]),
                ClosingStock = toDecimal(pDataRow[2]),
                PurchasedUnits = toDecimal(pDataRow[3]),
                Sales = toDecimal(pDataRow[4]),
                IssuedStock = toDecimal(pDataRow[5]),
                UnitsTransferedToStorageArea = toDecimal(pDataRow[6]),
                TransferedToStorageAreaIDs = toString(pDataRow[7]),
                UnitsRecievedFromStorageArea = toDecimal(pDataRow[8]),
                RecievedFromStorageAreaIDs = toString(pDataRow[9]),
                Variance = toDecimal(pDataRow[10]),
                VarianceReason = toString(pDataRow[11]),
                VarianceCostPerUnitAvg = toDecimal(pDataRow[12]),
                CostPrice = toDecimal(pDataRow[13]),
                AverageSellingPrice = toDecimal(pDataRow[14]),
                StorageAreaID = toInt32(pDataRow[15]),
                StockUpdated = toBoolean(pDataRow[16]),
                IsSmallerUnit = toBoolean(pDataRow[17]),
                MaterProductID = toInt32(pDataRow[18]),
                SmallUnitProductID = toInt32(pDataRow[19]),
                IsRecipe = toBoolean(pDataRow[20]),
                CountTrans = toInt32(pDataRow[21]),
                ProductName = toString(pDataRow[22]),
                StockLoss = toDecimal(pDataRow[23])
            };
        }
        /// <summary>
        /// decimal.Round uses banker's rounding at the midpoint, so 0.00005 becomes 0.0000 and
        /// 0.00015 becomes 0.0002.
        /// </summary>
        private static decimal toDecimal(object pDBField)
        {
            return pDBField != DBNull.Value && pDBField != null ? decimal.Round(Convert.ToDecimal(pDBField), 4) : 0;
        }

        /// <summary>
        /// A NULL cell becomes an empty string.
        /// </summary>
        private static string toString(object pDBField)
        {
            return pDBField != DBNull.Value && pDBField != null ? Convert.ToString(pDBField) : "";
        }

        /// <summary>
        /// A NULL cell gives 0, which checks such as SmallUnitProductID &gt; 0 and ProductID &gt; 0
        /// treat as no id.
        /// </summary>
        private static int toInt32(object pDBField)
        {
            return pDBField != DBNull.Value && pDBField != null ? Convert.ToInt32(pDBField) : 0;
        }

        /// <summary>
        /// A NULL cell gives false, so a missing StockUpdated or IsSmallerUnit counts as not set.
        /// </summary>
        private static bool toBoolean(object pDBField)
        {
            return pDBField != DBNull.Value && pDBField != null ? Convert.ToBoolean(pDBField) : false;
        }

        /// <summary>
        /// Turns a struct back into a row array that matches mapToStorageAreaStruct. The array
        /// length comes from the struct's public fields found by reflection, leaving out names
        /// starting with Unknown. Each slot is then set explicitly, so the result does not depend
        /// on the order GetFields returns. Adding a field makes the array longer than the table's
        /// columns, and Rows.Add and ItemArray reject such an array.
        /// </summary>
        private static object[] mapToStorageAreaDataRow(StockCloseByStorageAreaStruct pProdStruct)
        {
            var values = pProdStruct.GetType().GetFields().Where(f => !f.Name.StartsWith("Unknown")).Select(f => f.GetValue(pProdStruct)).ToArray();
            values[0] = pProdStruct.ProductID;
            values[1] = pProdStruct.OpeningStock;
            values[2] = pProdStruct.ClosingStock;
            values[3] = pProdStruct.PurchasedUnits;
            values[4] = pProdStruct.Sales;
            values[5] = pProdStruct.IssuedStock;
            values[6] = pProdStruct.UnitsTransferedToStorageArea;
            values[7] = pProdStruct.TransferedToStorageAreaIDs;
            values[8] = pProdStruct.UnitsRecievedFromStorageArea;
            values[9] = pProdStruct.RecievedFromStorageAreaIDs;
            values[10] = pProdStruct.Variance;
            values[11] = pProdStruct.VarianceReason;
            values[12] = pProdStruct.VarianceCostPerUnitAvg;
            values[13] = pProdStruct.CostPrice;
            values[14] = pProdStruct.AverageSellingPrice;
            values[15] = pProdStruct.StorageAreaID;
            values[16] = pProdStruct.StockUpdated;
            values[17] = pProdStruct.IsSmallerUnit;
            values[18] = pProdStruct.MaterProductID;
            values[19] = pProdStruct.SmallUnitProductID;
            values[20] = pProdStruct.IsRecipe;
            values[21] = pProdStruct.CountTrans;
            values[22] = pProdStruct.ProductName;
            values[23] = pProdStruct.StockLoss;
            return values;
        }

        /// <summary>
        /// Lookup key for createByStorageAreaProduct: product, storage area, and the recipe
        /// transaction whose selling price is read.
        /// </summary>
        private struct ProductDetails
        {
            public int ProductID;
            public int StorageAreaID;
            public int CategoryID;
            public int TransactionID;
        }

        /// <summary>
        /// The field order mirrors report columns 0 to 23, as used by both mappers and the product
        /// SQL. Keep all of them aligned when editing.
        /// </summary>
        public struct StockCloseByStorageAreaStruct
        {
            public int ProductID;
            public decimal OpeningStock;
            public decimal ClosingStock;
            public decimal PurchasedUnits;
            public decimal Sales;
            public decimal IssuedStock;
            public decimal UnitsTransferedToStorageArea;
            /// <summary>
            /// Comma-joined target storage-area ids, including the trailing separator.
            /// </summary>
            public string TransferedToStorageAreaIDs;
            public decimal UnitsRecievedFromStorageArea;
            public string RecievedFromStorageAreaIDs;
            /// <summary>
            /// Recorded units minus available units from stock takes in the period. For products
            /// that have a master, the product query reads the master's stock takes.
            /// </summary>
            public decimal Variance;
            public string VarianceReason;
            public decimal VarianceCostPerUnitAvg;
            /// <summary>
            /// Average closing-stock cost. setSmallerUnitCostPrices converts it to the smaller unit
            /// for smaller-unit rows.
            /// </summary>
            public decimal CostPrice;
            public decimal AverageSellingPrice;
            public int StorageAreaID;
            /// <summary>
            /// Sorting, the DataView filters and master pairing all depend on this flag, and the
            /// merge keys split the report by it.
            /// </summary>
            public bool StockUpdated;
            public bool IsSmallerUnit;
            /// <summary>
            /// Holds SdlProducts.MasterProductID for the row's product.
            /// </summary>
            public int MaterProductID;
            public int SmallUnitProductID;
            public bool IsRecipe;
            /// <summary>
            /// COUNT of transaction cost prices in the product query; rows created for recipe
            /// ingredients set it to 1.
            /// </summary>
            public int CountTrans;
            public string ProductName;
            public decimal StockLoss;
        }

        /// <summary>
        /// The period handed from SaveStockCloseReportData to the query helpers.
        /// PreviousStockCloseID is -1 when there is no earlier close. PreviousCloseDate is the
        /// excluded start of the period and CurrentCloseDate its included end.
        /// </summary>
        public struct StockCloseParams
        {
            public int CurrentStockCloseID;
            public DateTime CurrentCloseDate;
            public int PreviousStockCloseID;
            public DateTime PreviousCloseDate;
        }

        /// <summary>
        /// Builds a struct for one product in one storage area when a recipe ingredient has no row
        /// from the product query. It runs period subqueries for that single product and reads
        /// columns 0 to 15 by position. Sales and CostPrice are left at 0, IsRecipe is false and
        /// CountTrans is 1. AverageSellingPrice is the ingredient's selling price in the given
        /// transaction. With no matching product row, it returns a default struct.
        /// </summary>
        private static StockCloseByStorageAreaStruct createByStorageAreaProduct(ProductDetails productDetails)
        {
            var pStockCloseByStorageAreaStruct = new StockCloseByStorageAreaStruct();
            // Unlike the product query, purchased units here use the master product for smaller
            // units, and ClosingStock has no ISNULL; toDecimal turns a NULL into 0 anyway.
            var lTempSql = " SELECT " +
                           " ISNULL((SELECT SUM(SdClosingStock.UnitsAvailable) FROM SdClosingStock WHERE SdClosingStock.ClosingStockListID=(CASE WHEN @PreviousStockCloseID = -1 THEN 0 ELSE @PreviousStockCloseID END) AND SdClosingStock.ProductID=(CAST(CASE WHEN P.IsSmallProduct=" + SQLBoolean(true) + " THEN P.MasterProductID ELSE P.ProductID END AS INT)) AND SdClosingStock.StorageAreaID=@StorageAreaID),0) AS OpeningStock," +
                           " (SELECT SUM(SdClosingStock.UnitsAvailable) FROM SdClosingStock WHERE SdClosingStock.ClosingStockListID = @CurrentStockCloseID AND SdClosingStock.ProductID = (CAST(CASE WHEN P.IsSmallProduct=" + SQLBoolean(true) + " THEN P.MasterProductID ELSE P.ProductID END AS INT))	AND SdClosingStock.StorageAreaID = @StorageAreaID) AS ClosingStock," +
                           " (SELECT SUM(SdlGoodsReceivedDetail.NumUnitsReceived - SdlGoodsReceivedDetail.NumUnitsReturned) FROM SdlGoodsReceivedDetail WHERE SdlGoodsReceivedDetail.ProductID = (CAST(CASE WHEN P.IsSmallProduct=" + SQLBoolean(true) + " THEN P.MasterProductID ELSE P.ProductID END AS INT)) AND SdlGoodsReceivedDetail.OrderNumber IN (SELECT SdlGoodsReceivedHeader.OrderNumber FROM SdlGoodsReceivedHeader WHERE SdlGoodsReceivedHeader.StorageAreaID = @StorageAreaID AND SdlGoodsReceivedHeader.DateTimeReceived > @StartDate AND SdlGoodsReceivedHeader.DateTimeReceived <= @EndDate AND SdlGoodsReceivedHeader.OrderNumber NOT LIKE 'LORDALIA VARIANCE%')) AS PurchasedUnits," +
                           " (SELECT SUM(SdlIssuedStock.Quantity) FROM SdlIssuedStock WHERE SdlIssuedStock.ProductID = P.ProductID AND SdlIssuedStock.StorageAreaID = @StorageAreaID AND SdlIssuedStock.DateIssued > @StartDate AND SdlIssuedStock.DateIssued <= @EndDate) AS IssuedStock," +
                           " (SELECT SUM(STransfOut.Units) FROM SdlStockTransfer STransfOut WHERE STransfOut.ProductID = P.ProductID AND STransfOut.FromStorageAreaID = @StorageAreaID AND STransfOut.TransferDate > @StartDate AND STransfOut.TransferDate <= @EndDate) AS UnitsTransferedTo," +
                           " (SELECT CAST(STransfOut.ToStorageAreaID AS NVARCHAR) + ', ' as [text()] FROM SdlStockTransfer STransfOut WHERE STransfOut.ProductID = P.ProductID AND STransfOut.FromStorageAreaID = @StorageAreaID AND STransfOut.TransferDate > @StartDate AND STransfOut.TransferDate <= @EndDate FOR XML PATH('')) AS TransferedToStorageArea," +
                           " (SELECT SUM(STransfIn.Units) FROM SdlStockTransfer STransfIn WHERE STransfIn.ProductID = P.ProductID AND STransfIn.ToStorageAreaID = @StorageAreaID AND STransfIn.TransferDate > @StartDate AND STransfIn.TransferDate <= @EndDate) AS UnitsTransferedFrom," +
                           " (SELECT CAST(STransfIn.FromStorageAreaID AS NVARCHAR) + ', ' as [text()] FROM SdlStockTransfer STransfIn WHERE STransfIn.ProductID = P.ProductID AND STransfIn.ToStorageAreaID = @StorageAreaID AND STransfIn.TransferDate > @StartDate AND STransfIn.TransferDate <= @EndDate FOR XML PATH('')) AS RecievedFromStorageArea," +
                           " (SELECT SUM(STV.UnitsRecorded - STV.BalanceAvailable) FROM SdlStockTake STV WHERE STV.StockTakeDateTime > @StartDate AND STV.StockTakeDateTime <= @EndDate AND STV.ProductID = P.ProductID AND STV.StorageAreaID = @StorageAreaID ) AS Variance," +
                           " (SELECT ST.Reason + ', ' as [text()] FROM SdlStockTake ST WHERE ST.StockTakeDateTime > @StartDate AND ST.StockTakeDateTime <= @EndDate AND ST.ProductID = P.ProductID AND ST.StorageAreaID = @StorageAreaID FOR XML PATH('')) AS VarianceReason," +
                           " (SELECT AVG(STC.CostPrice) FROM SdlStockTake STC WHERE STC.StockTakeDateTime > @StartDate AND STC.StockTakeDateTime <= @EndDate AND STC.ProductID = P.ProductID AND STC.StorageAreaID = @StorageAreaID) AS VarianceCostUnit," +
                           " P.IsSmallProduct AS SmallerUnit,P.MasterProductID AS MaterProductID,P.SmallUnitProductID AS SmallUnitProductID," +
                           " (SELECT AVG(CS.CostPrice) FROM SdClosingStock CS WHERE CS.ProductID = (CAST(CASE WHEN P.IsSmallProduct=" + SQLBoolean(true) + " THEN P.MasterProductID ELSE P.ProductID END AS INT)) AND CS.StorageAreaID = @StorageAreaID AND (CS.ClosingStockListID >= (CASE WHEN @PreviousStockCloseID = -1 THEN 0 ELSE @PreviousStockCloseID END)) AND (CS.ClosingStockListID <= @CurrentStockCloseID)) AS CostPrice,(SELECT AVG(SxTransactionRecipeProducts.SellingPrice) FROM SxTransactionRecipeProducts WHERE SxTransactionRecipeProducts.TransactionID=@TransactionID AND SxTransactionRecipeProducts.ProductID=P.ProductID) AS SellingPrice" +
                           " FROM SdlProducts P WHERE P.ProductID=@ProductID";

            var lTempTable = new DataTable();
            var dsProducts = new DataSet();
            using (var oConn = newConnection())
            {
                oConn.Open();
                using (var lTempCommand = new SqlCommand(lTempSql, oConn))
                {
                    lTempCommand.Parameters.Add("@ProductID", SqlDbType.Int).Value = productDetails.ProductID;
                    lTempCommand.Parameters.Add("@TransactionID", SqlDbType.Int).Value = productDetails.TransactionID;
                    lTempCommand.Parameters.Add("@StorageAreaID", SqlDbType.Int).Value = productDetails.StorageAreaID;
                    lTempCommand.Parameters.Add("@PreviousStockCloseID", SqlDbType.Int).Value = mStockCloseParams.PreviousStockCloseID;
                    lTempCommand.Parameters.Add("@CurrentStockCloseID", SqlDbType.Int).Value = mStockCloseParams.CurrentStockCloseID;
                    lTempCommand.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = mStockCloseParams.PreviousCloseDate;
                    lTempCommand.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = mStockCloseParams.CurrentCloseDate;

                    using (var lTempAdapter = new SqlDataAdapter(lTempCommand))
                    {
                        lTempAdapter.Fill(dsProducts);
                    }
                }
            }
            if (dsProducts != null && dsProducts.Tables.Count > 0)
            {
                lTempTable = dsProducts.Tables[0];
            }
            // Column 14, the closing-stock cost average, is not read; the caller prices the row
            // itself.
            if (lTempTable.Rows.Count > 0)
            {
                pStockCloseByStorageAreaStruct = new StockCloseByStorageAreaStruct
                {
                    ProductID = productDetails.ProductID,
                    StorageAreaID = productDetails.StorageAreaID,
                    OpeningStock = toDecimal(lTempTable.Rows[0][0]),
                    ClosingStock = toDecimal(lTempTable.Rows[0][1]),
                    PurchasedUnits = toDecimal(lTempTable.Rows[0][2]),
                    IssuedStock = toDecimal(lTempTable.Rows[0][3]),
                    UnitsTransferedToStorageArea = toDecimal(lTempTable.Rows[0][4]),
                    TransferedToStorageAreaIDs = toString(lTempTable.Rows[0][5]),
                    UnitsRecievedFromStorageArea = toDecimal(lTempTable.Rows[0][6]),
                    RecievedFromStorageAreaIDs = toString(lTempTable.Rows[0][7]),
                    Variance = toDecimal(lTempTable.Rows[0][8]),
                    VarianceReason = toString(lTempTable.Rows[0][9]),
                    VarianceCostPerUnitAvg = toDecimal(lTempTable.Rows[0][10]),
                    IsSmallerUnit = toBoolean(lTempTable.Rows[0][11]),
                    MaterProductID = toInt32(lTempTable.Rows[0][12]),
                    SmallUnitProductID = toInt32(lTempTable.Rows[0][13]),
                    CostPrice = 0,
                    AverageSellingPrice = toDecimal(lTempTable.Rows[0][15]),
                    IsRecipe = false,
                    CountTrans = 1
                };
            }
            return pStockCloseByStorageAreaStruct;
        }
        /// <summary>
        /// Returns the average closing-stock cost and the average selling price of one ingredient
        /// in one recipe transaction, as boxed values that start as int 0. The cost averages
        /// SdClosingStock rows in the area whose list id is above the previous close and no higher
        /// than the current one. The previous list is left out here, unlike the product query's
        /// CostPrice.
        /// </summary>
        private static object[] getRecipeProductCostSellingPrice(int pTransactionID, int pProductID, decimal pQty, int pStorageAreaID)
        {
            var lRetValues = new object[2];
            lRetValues[0] = 0;
            lRetValues[1] = 0;
            var lTempSql = " SELECT " +
            " AVG(CS.CostPrice),(SELECT AVG(SX.SellingPrice) FROM SxTransactionRecipeProducts SX WHERE SX.TransactionID = @TransactionID AND SX.ProductID = @ProductID) " +
                   " FROM SdClosingStock CS" +
                   " INNER JOIN SdlProducts ON SdlProducts.ProductID = CS.ProductID" +
                   " WHERE CS.ProductID =  (CAST(CASE WHEN SdlProducts.IsSmallProduct = " + SQLBoolean(true) + " THEN SdlProducts.MasterProductID ELSE SdlProducts.ProductID END AS INT)) AND (CS.ClosingStockListID > @PreviousStockCloseID) AND (CS.ClosingStockListID <= @CurrentStockCloseID) AND CS.StorageAreaID = @StorageAreaID AND CS.ProductID = @ProductID";

            var lTempTable = new DataTable();
            var dsSales = new DataSet();
            using (var oConn = newConnection())
            {
                oConn.Open();
                using (var lTempCommand = new SqlCommand(lTempSql, oConn))
                {
                    lTempCommand.Parameters.Add("@TransactionID", SqlDbType.Int).Value = pTransactionID;
                    lTempCommand.Parameters.Add("@ProductID", SqlDbType.Int).Value = pProductID;
                    lTempCommand.Parameters.Add("@PreviousStockCloseID", SqlDbType.Int).Value = mStockCloseParams.PreviousStockCloseID;
                    lTempCommand.Parameters.Add("@CurrentStockCloseID", SqlDbType.Int).Value = mStockCloseParams.CurrentStockCloseID;
                    lTempCommand.Parameters.Add("@StorageAreaID", SqlDbType.Int).Value = pStorageAreaID;
                    using (var lTempAdapter = new SqlDataAdapter(lTempCommand))
                    {
                        lTempAdapter.Fill(dsSales);
                    }
                }
                lTempTable = new DataTable();
                if (dsSales != null && dsSales.Tables.Count > 0)
                {
                    lTempTable = dsSales.Tables[0];
                }
                // A query that only aggregates, with no grouping, returns one row even when
                // nothing matches, holding NULLs that toDecimal makes 0. The caller keeps its
                // existing cost in that case.
                if (lTempTable.Rows.Count > 0)
                {
                    lRetValues[0] = toDecimal(lTempTable.Rows[0][0]);
                    lRetValues[1] = toDecimal(lTempTable.Rows[0][1]);
                }
                else
                {
                    // This fallback prices by current cost for pQty in the area, and by the
                    // product's average price read on the still open connection.
                    lRetValues[0] = SdhProduct.GetProductCurrentCostPrice(SdhProducts.GetProduct(pProductID), pQty, pStorageAreaID);
                    lRetValues[1] = SdhProduct.GetProductAveragePrice(pProductID, oConn, null);
                }
            }
            return lRetValues;
        }

        /// <summary>
        /// Converts a cost per master unit into a cost per smaller unit. Only a product flagged
        /// IsSmallProduct with a positive MasterProductID is converted; any other product gets the
        /// input back unchanged.
        /// </summary>
        private static decimal getSmallerUnitCostPrice(SdhProduct pMasterProduct, SdhProduct pProduct, decimal pMasterUnitCostPrice)
        {
            var lCostPrice = pMasterUnitCostPrice;
            if (pProduct.MasterProductID > 0 && pProduct.IsSmallProduct)
            {
                // For a bulk master, the smaller unit's SalesQuantity divided by 1000 (volume) or
                // by 1000000 (weight) is the fraction of the master cost it carries. Other
                // measurement types leave the cost unchanged.
                if (pMasterProduct.IsBulkProduct)
                {
                    switch ((Enums.MeasurementTypes)pMasterProduct.MeasurementTypeID)
                    {
                        case Enums.MeasurementTypes.Volume:
                            lCostPrice = pProduct.SalesQuantity / 1000 * lCostPrice;
                            break;
                        case Enums.MeasurementTypes.Weight:
                            lCostPrice = pProduct.SalesQuantity / 1000000 * lCostPrice;
                            break;
                    }
                }
                else if (pMasterProduct.SalesQuantity > 0)
                {
                    // Otherwise the cost scales by the smaller unit's SalesQuantity over the
                    // master's. When the master's SalesQuantity is 0, this step is skipped and the
                    // master cost is returned.
                    lCostPrice = (pProduct.SalesQuantity / pMasterProduct.SalesQuantity) * lCostPrice;
                }
            }
            return lCostPrice;
        }
        /// <summary>
        /// Returns a product's goods-on-hand cost in one storage area: the average unit price
        /// weighted by balance. For example, 10 units at 2.00 and 30 at 3.00 give (20 + 90) / 40 =
        /// 2.75. When the balances sum to 0, it uses the product's list CostPrice. With no
        /// goods-on-hand rows at all, the grouped query returns no row and the result is 0.
        /// </summary>
        private static decimal getCurrentCostPriceInStorageArea(int pProductID, int pStorageAreaID)
        {
            var lProductCostPrice = (decimal)0;
            var lTempSql = " SELECT CASE WHEN ISNULL(SUM(GOH.BalanceAvail), 0) <> 0" +
            " THEN(SUM(GOH.BalanceAvail * GOH.UnitPrice) / SUM(GOH.BalanceAvail))" +
                           " ELSE (SELECT P.CostPrice FROM SdlProducts P WHERE P.ProductID = GOH.ProductID)" +
                           " END FROM SdlGoodsOnHand GOH" +
            " WHERE GOH.ProductID = @ProductID AND GOH.StorageAreaID = @StorageAreaID GROUP BY GOH.ProductID";

            var lTempTable = new DataTable();
            var dsProducts = new DataSet();
            using (var oConn = newConnection())
            {
                oConn.Open();
                using (var lTempCommand = new SqlCommand(lTempSql, oConn))
                {
                    lTempCommand.Parameters.Add("@ProductID", SqlDbType.Int).Value = pProductID;
                    lTempCommand.Parameters.Add("@StorageAreaID", SqlDbType.Int).Value = pStorageAreaID;
                    using (var lTempAdapter = new SqlDataAdapter(lTempCommand))
                    {
                        lTempAdapter.Fill(dsProducts);
                    }
                }
            }
            lTempTable = new DataTable();
            if (dsProducts != null && dsProducts.Tables.Count > 0)
            {
                lTempTable = dsProducts.Tables[0];
            }
            if (lTempTable.Rows.Count > 0)
            {
                lProductCostPrice = toDecimal(lTempTable.Rows[0][0]);
            }
            return lProductCostPrice;
        }
        #endregion
    }
}
