/*
 * Records stock-close snapshots in SQL Server and reads them back. CloseStock first refreshes
 * goods on hand. Inside one transaction it takes a new list ID from SdlSequence, inserts a header
 * row into SdClosingStockList and inserts one SdClosingStock row per product and storage area
 * pair. After the commit it logs an activity and passes the list ID and date to
 * StockCloseDetails.SaveStockCloseReportData. GetClosingStockList and GetLastStockCloseDate read
 * the header rows, highest ID first, and GetStockCloseReportData reads the saved report rows of
 * one list. Each method opens and disposes its own connection.
 */
using SBase;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;

namespace BelraBex
{
    public class StockClose
    {
        /// <summary>
        /// One SdClosingStockList header row, plus the creating user's name, which comes from a
        /// separate lookup rather than from the query.
        /// </summary>
        public struct StockCloseListItem
        {
            public int ClosingStockListID;
            public DateTime CloseDate;
            public int CreatedUserID;
            public string CreatedUser;
        }

        /// <summary>
        /// Returns every close header, highest ID first, or an empty list when no close has been
        /// made.
        /// </summary>
        public static List<StockCloseListItem> GetClosingStockList()
        {
            List<StockCloseListItem> retValue = new List<StockCloseListItem>();
            string sql = " SELECT ClosingStockListID,CloseDate,CreatedUserID FROM SdClosingStockList ORDER BY ClosingStockListID DESC";
            using( SqlConnection cnn = Utils.newConnection() )
            {
                cnn.Open();
                using (SqlCommand cmd = new SqlCommand(sql,cnn))
                {
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // The user name is looked up through SdlUsers for each row while the
                            // reader is still open, so there is one lookup per close record.
                            StockCloseListItem stockCloseListItem = new StockCloseListItem
                            {
                                ClosingStockListID = Utils.SQLGetId(dr, 0),
                                CloseDate = Utils.SQLGetDateTime(dr, 1),
                                CreatedUserID = Utils.SQLGetId(dr, 2),
                                CreatedUser = SdlUsers.getUserFirstLastName(Utils.SQLGetId(dr, 2))
                            };

                            retValue.Add(stockCloseListItem);
                        }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Returns true on success. Any exception is logged and rethrown wrapped, so this method
        /// never returns false.
        /// </summary>
        public static bool CloseStock(int pActiveUserID)
        {
            try
            {
                //Get Goods on hand again, to counter invalid other updates
                SdhPosTab.UpdateGoodsOnHandForPosOrders(false);

                //Get Closing Stock List ID
                int nClosingStockListID = -1;
                // One timestamp is shared by the header row, every detail row, the activity text
                // and the report data, so all of them carry the same close time.
                DateTime dtDateClosed = DateTime.Now;
                // Collects the batch of detail INSERT statements. It stays empty when
                // SdlGoodsOnHand has no rows.
                String sSql = String.Empty;
                using ( SqlConnection cnn = Utils.newConnection() )
                {
                    cnn.Open();
                    using (SqlTransaction tn = cnn.BeginTransaction())
                    {
                        nClosingStockListID = SdlSequence.GetNextValue("SdClosingStockList");

                        using (SqlCommand cmd = new SqlCommand("INSERT INTO SdClosingStockList ( ClosingStockListID,CloseDate,CreatedUserID) VALUES ( @ClosingStockListID,@CloseDate,@CreatedUserID)", cnn, tn))
                        {
                            cmd.Parameters.Add("@ClosingStockListID", System.Data.SqlDbType.Int).Value = nClosingStockListID;
                            cmd.Parameters.Add("@CloseDate", System.Data.SqlDbType.DateTime).Value = dtDateClosed;
                            cmd.Parameters.Add("@CreatedUserID", System.Data.SqlDbType.Int).Value = pActiveUserID;
                            cmd.ExecuteNonQuery();
                        }

                        // For each ProductID and StorageAreaID group, column 2 is the summed
                        // BalanceAvail and column 3 is the product's MeasurementTypeID. Column 4
                        // is the cost price, averaged by balance, for example 10 units at 2.00 and
                        // 30 at 3.00 give (20+90)/40 = 2.75. When the balances sum to zero or
                        // null, for example 5 and -5, the product's own CostPrice is used instead.
                        using (SqlCommand cmd = new SqlCommand(" SELECT StorageAreaID,ProductID,(SELECT SUM(GOH.BalanceAvail) FROM SdlGoodsOnHand GOH WHERE GOH.ProductID = SdlGoodsOnHand.ProductID AND GOH.StorageAreaID = SdlGoodsOnHand.StorageAreaID)," + //UnitsAvailable
                                      "(SELECT SdlProducts.MeasurementTypeID FROM SdlProducts WHERE SdlProducts.ProductID = SdlGoodsOnHand.ProductID)," +  //MeasurementTypeID
                                      "(SELECT (CASE WHEN ISNULL(SUM(GOH.BalanceAvail),0)<>0 THEN (SUM(GOH.BalanceAvail * GOH.UnitPrice)/SUM(GOH.BalanceAvail)) ELSE (SELECT P.CostPrice FROM SdlProducts P WHERE P.ProductID=GOH.ProductID) END) FROM SdlGoodsOnHand GOH WHERE GOH.ProductID = SdlGoodsOnHand.ProductID AND GOH.StorageAreaID = SdlGoodsOnHand.StorageAreaID GROUP BY GOH.ProductID) " + //CostPrice
                                      "FROM SdlGoodsOnHand GROUP BY SdlGoodsOnHand.ProductID,SdlGoodsOnHand.StorageAreaID;", cnn, tn))
                        {
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    // Each row becomes one literal INSERT and takes its own
                                    // SdClosingStock sequence value. Decimals are formatted with
                                    // the invariant culture, so 2.75 is written with a point under
                                    // any locale. Values shared by all rows stay as parameters and
                                    // are bound once on the batch command.
                                    sSql = sSql + " INSERT INTO SdClosingStock (ClosingStockID,ClosingStockListID,DayEndID,DateClosed,StorageAreaID,ProductID,UnitsAvailable,MeasurementTypeID,CostPrice) "
                                                + "VALUES (" + Utils.SQLSetIdStr(SdlSequence.GetNextValue("SdClosingStock")) + ",@ClosingStockListID,@DayEndID,@DateClosed,"
                                                + Utils.SQLGetId(dr, 0).ToString() + "," + Utils.SQLGetId(dr, 1).ToString() + "," + Convert.ToString(Utils.SQLGetDecimal(dr, 2), CultureInfo.InvariantCulture) + "," + Utils.SQLGetId(dr, 3).ToString() + "," + Convert.ToString(Utils.SQLGetDecimal(dr, 4), CultureInfo.InvariantCulture) + ");";
                                }
                            }
                        }

                        // The whole batch runs as one command, and every statement in it reuses
                        // the same three parameters.
                        using (SqlCommand cmd = new SqlCommand(sSql, cnn, tn))
                        {
                            cmd.Parameters.Add("@ClosingStockListID", System.Data.SqlDbType.Int).Value = nClosingStockListID;
                            // Closes made here carry a DayEndID of -1.
                            cmd.Parameters.Add("@DayEndID", System.Data.SqlDbType.Int).Value = -1;
                            cmd.Parameters.Add("@DateClosed", System.Data.SqlDbType.DateTime).Value = dtDateClosed;
                            // The execute step is skipped when there are no rows, because
                            // ExecuteNonQuery throws on empty command text.
                            if (!String.IsNullOrEmpty(sSql))
                                cmd.ExecuteNonQuery();
                        }

                        // The header and detail rows are committed together. If anything throws
                        // before this line, disposing the uncommitted transaction rolls both back.
                        tn.Commit();
                    }
                }
                // The activity log and the report save run after the commit, outside the
                // transaction. If either fails, the exception still surfaces even though the close
                // rows are already stored.
                SdlActivityLog.AddActivity("User performed stock close for " + dtDateClosed.ToString("dd MMMM") , Enums.ActivityCategory.System, -1, pActiveUserID);

                // Report rows are built from the list ID and close time just committed and are
                // later read back by GetStockCloseReportData.
                StockCloseDetails.SaveStockCloseReportData(nClosingStockListID, dtDateClosed);

                return true;

            }
            catch (System.Exception errMsg)
            {
                Utils.WriteLog(errMsg, Utils.LogType.EXCEPTION);
                // The original exception is kept as the inner exception after being written to the
                // log.
                throw new System.Exception("Could not perform Stock Close - ", errMsg);
            }
        }

        /// <summary>
        /// Returns the report rows of one close list. Storage area and product filters apply only
        /// when their IDs are above zero.
        /// </summary>
        public static List<StockCloseDetails.StockCloseByStorageAreaStruct> GetStockCloseReportData(int pClosingStockListID,int pStorageAreaID,int pProductID)
        {
            List<StockCloseDetails.StockCloseByStorageAreaStruct> retValue = new List<StockCloseDetails.StockCloseByStorageAreaStruct>();

            StockCloseDetails.StockCloseByStorageAreaStruct tmpStockCloseByStorageAreaStruct;

            // The struct fields below are filled by ordinal position starting at column 2, so this
            // column order must stay in step with those indexes.
            string sSql = " SELECT ClosingStockDataID,ClosingStockListID,ProductID,OpeningStock,ClosingStock,PurchasedUnits,Sales,IssuedStock,UnitsTransferedToStorageArea,TransferedToStorageAreaIDs,UnitsRecievedFromStorageArea,RecievedFromStorageAreaIDs,Variance,VarianceReason,VarianceCostPerUnitAvg,CostPrice,AverageSellingPrice,StorageAreaID,StockUpdated,IsSmallerUnit,MaterProductID,SmallUnitProductID,IsRecipe,CountTrans,ProductName,StockLoss FROM SdClosingStockData WHERE ClosingStockListID = @ClosingStockListID";

            if (pStorageAreaID > 0)
            {
                sSql += " AND StorageAreaID=@StorageAreaID";
            }
            if (pProductID > 0)
            {
                // A product filter matches rows where the ID appears as the product itself, its
                // MaterProductID or its SmallUnitProductID.
                sSql += " AND (ProductID=@ProductID OR MaterProductID=@ProductID OR SmallUnitProductID=@ProductID)";
            }

            // Ordering by ClosingStockDataID returns the rows in the order they were stored.
            sSql += " ORDER BY ClosingStockDataID";

            using( SqlConnection cnn = Utils.newConnection() )
            {
                cnn.Open();
                using( SqlCommand cmd = new SqlCommand(sSql,cnn) )
                {
                    cmd.Parameters.Add("@ClosingStockListID", System.Data.SqlDbType.Int).Value = pClosingStockListID;
                    // All three parameters are always added, even when the filter that uses them
                    // was not appended to the SQL.
                    cmd.Parameters.Add("@StorageAreaID", System.Data.SqlDbType.Int).Value = pStorageAreaID;
                    cmd.Parameters.Add("@ProductID", System.Data.SqlDbType.Int).Value = pProductID;
                    
                    using( SqlDataReader dr = cmd.ExecuteReader() )
                    {
                        while( dr.Read() )
                        {
                            tmpStockCloseByStorageAreaStruct = new StockCloseDetails.StockCloseByStorageAreaStruct();
                            tmpStockCloseByStorageAreaStruct.ProductID = Utils.SQLGetId(dr, 2);
                            tmpStockCloseByStorageAreaStruct.OpeningStock = Utils.SQLGetDecimal(dr, 3);
                            tmpStockCloseByStorageAreaStruct.ClosingStock = Utils.SQLGetDecimal(dr, 4);
                            tmpStockCloseByStorageAreaStruct.PurchasedUnits = Utils.SQLGetDecimal(dr, 5);
                            tmpStockCloseByStorageAreaStruct.Sales = Utils.SQLGetDecimal(dr, 6);
                            tmpStockCloseByStorageAreaStruct.IssuedStock = Utils.SQLGetDecimal(dr,7);
                            tmpStockCloseByStorageAreaStruct.UnitsTransferedToStorageArea = Utils.SQLGetDecimal(dr,8);
                            tmpStockCloseByStorageAreaStruct.TransferedToStorageAreaIDs = Utils.SQLGetString(dr,9);
                            tmpStockCloseByStorageAreaStruct.UnitsRecievedFromStorageArea = Utils.SQLGetDecimal(dr,10);
                            tmpStockCloseByStorageAreaStruct.RecievedFromStorageAreaIDs = Utils.SQLGetString(dr,11);
                            tmpStockCloseByStorageAreaStruct.Variance = Utils.SQLGetDecimal(dr,12);
                            tmpStockCloseByStorageAreaStruct.VarianceReason = Utils.SQLGetString(dr,13);
                            tmpStockCloseByStorageAreaStruct.VarianceCostPerUnitAvg = Utils.SQLGetDecimal(dr,14);
                            tmpStockCloseByStorageAreaStruct.CostPrice = Utils.SQLGetDecimal(dr,15);
                            tmpStockCloseByStorageAreaStruct.AverageSellingPrice = Utils.SQLGetDecimal(dr, 16);
                            tmpStockCloseByStorageAreaStruct.StorageAreaID = Utils.SQLGetId(dr,17);
                            tmpStockCloseByStorageAreaStruct.StockUpdated = Utils.SQLGetBoolean(dr,18);
                            tmpStockCloseByStorageAreaStruct.IsSmallerUnit = Utils.SQLGetBoolean(dr, 19);
                            tmpStockCloseByStorageAreaStruct.MaterProductID = Utils.SQLGetId(dr, 20);
                            tmpStockCloseByStorageAreaStruct.SmallUnitProductID = Utils.SQLGetId(dr, 21);
                            tmpStockCloseByStorageAreaStruct.IsRecipe = Utils.SQLGetBoolean(dr, 22);
                            tmpStockCloseByStorageAreaStruct.CountTrans = Utils.SQLGetId(dr, 23);
                            tmpStockCloseByStorageAreaStruct.ProductName = Utils.SQLGetString(dr,24);
                            tmpStockCloseByStorageAreaStruct.StockLoss = Utils.SQLGetDecimal(dr, 25);

                            retValue.Add(tmpStockCloseByStorageAreaStruct);
                        }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Returns the CloseDate of the header with the highest ID, or DateTime.MinValue when no
        /// close exists.
        /// </summary>
        public static DateTime GetLastStockCloseDate()
        {
            DateTime retValue = DateTime.MinValue;
            try
            {
                // "Last" here means the highest ClosingStockListID, not the latest CloseDate.
                string sSql = "SELECT TOP 1 CloseDate FROM SdClosingStockList ORDER BY ClosingStockListID DESC";
                using (SqlConnection sqlConnection1 = SBase.Utils.newConnection())
                {
                    sqlConnection1.Open();

                    using (SqlCommand cmd = new SqlCommand(sSql, sqlConnection1))
                    {
                        // A timeout of 0 makes the command wait without limit.
                        cmd.CommandTimeout = 0;
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            // Because of TOP 1, this loop runs at most once.
                            while (dr.Read())
                            {
                                retValue = Utils.SQLGetDateTime(dr, 0);
                            }
                        }
                    }
                }
            }
            catch (System.Exception errMsg)
            {
                // Any database error is rethrown with the original exception as its inner
                // exception.
                throw new System.Exception("BelraBex.StockClose : Error getting Last Stock Close Date...", errMsg);
            }
            return retValue;
        }

    }
}
