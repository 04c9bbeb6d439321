/*
 * Records goods returned to a supplier. For each returned line, Save inserts an
 * SdlGoodsReturnedDetail row, adds the units to NumUnitsReturned on the matching
 * SdlGoodsReceivedDetail row, and takes the units off stock on hand. After the loop, one
 * activity-log entry lists every product returned. Each line uses its own connection, and no
 * transaction spans the lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SBase;using System.Data.SqlClient;

namespace BelraBex
{
    public class GoodsReturnedDetails
    {
        /// <summary>
        /// Returns true if at least one return row was inserted. An empty list returns false
        /// without writing anything.
        /// </summary>
        public static bool Save(List<Structs.GoodsReturnDetailsStruct> pDetails, int pActiveUserID)
        {
            if (pDetails.Count <= 0) return false;
            bool bRet = false;
            string sSQL = "";
            List<string> productsReturning = new List<string>();
            for (int i = 0; i < pDetails.Count; i++)
            {
                // UnitsReturned fills both NumUnitsReturned and TotUnitsReturned. ReturnID comes
                // from SdlSequence, with one call per line.
                sSQL = "INSERT INTO SdlGoodsReturnedDetail (ReturnID,GoodsID,OrderNumber,ProductID,NumUnitsReturned,UnitPrice,TaxPerc" +
                    ",TotUnitsReturned,MeasurementID,GoodsOnHand,DateReturned,StorageAreaID) VALUES(" +
                    Utils.SQLSetIdStr(SdlSequence.GetNextValue("SdlGoodsReturnedDetail")) +
                    "," + pDetails[i].GoodsID.ToString() +
                    ",@OrderNumber" +
                    "," + pDetails[i].ProductID.ToString() +
                    "," + pDetails[i].UnitsReturned.ToString() +
                    "," + pDetails[i].UnitPrice.ToString() +
                    "," + pDetails[i].TaxPercentage.ToString() +
                    "," + pDetails[i].UnitsReturned.ToString() +
                    "," + pDetails[i].MeasurementID.ToString() +
                    "," + pDetails[i].TotalGoodsOnHand.ToString() +
                    ",@Date," + 
                    Utils.SQLSetIdStr(pDetails[i].StorageAreaID) + ")";
                try
                {
                    using (SqlConnection _conn = Utils.newConnection())
                    {                             
                        using(SqlCommand cmd = new SqlCommand(sSQL, _conn))
                        {
                            // DateReturned is the current local time, not a value taken from the
                            // detail.
                            cmd.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = DateTime.Now; 
                            // A null OrderNumber is stored as an empty string, because a null
                            // parameter value counts as not supplied.
                            cmd.Parameters.AddWithValue("@OrderNumber", (object)pDetails[i].OrderNumber ?? string.Empty);
                            _conn.Open();
                            if (cmd.ExecuteNonQuery() > 0)
                            {
                                // The still-open command is reused for the follow-up update.
                                // ISNULL treats a NULL count as 0, so returning 3 units stores 3
                                // against a NULL column and 8 against a column holding 5.
                                cmd.CommandText = "UPDATE SdlGoodsReceivedDetail SET NumUnitsReturned = (ISNULL(NumUnitsReturned,0) + " + pDetails[i].UnitsReturned.ToString() + ") WHERE GoodsID = " + pDetails[i].GoodsID.ToString();
                                cmd.ExecuteNonQuery();

                                // Builds one log entry in the form ProductName (3 units -
                                // AreaName).
                                productsReturning.Add(SdhProducts.GetProductName(pDetails[i].ProductID) + " (" + pDetails[i].UnitsReturned.ToString() + " units - " + SdlCache.GetStorageAreaName(pDetails[i].StorageAreaID) + ")");
                                  // Stock is adjusted only after the return row has been inserted.
                                  updateStockOnHand(pDetails[i].OrderNumber, pDetails[i].ProductID, pDetails[i].StorageAreaID, pDetails[i].UnitsReturned, pDetails[i].UnitPrice, pActiveUserID);
                                bRet = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex, Utils.LogType.Error);
                    // The error is logged and then rethrown wrapped. Lines handled before the
                    // failure stay written, and no activity entry is made.
                    throw new Exception("Could Insert Goods Returned", ex);
                }
            }

            if (bRet)
            {
                // The single log entry uses the first line's order number for all lines.
                writeLog(pDetails[0].OrderNumber, productsReturning, pActiveUserID);
            }

            return bRet;
        }

        private static void writeLog(string pOrderNumber, List<string> pProductsReturning, int pActiveUserID)
        {
            string prodsReturning = string.Empty;

            foreach (string item in pProductsReturning)
            {
                // Entries are joined with newlines that are later replaced by commas. Two entries
                // A and B therefore end up as A,B, with a trailing comma.
                prodsReturning += item.ToString() + "\n";
            }

            SdlActivityLog.AddActivity("Goods Returned for Supplier Ref Number : " + pOrderNumber.Trim().ToUpper() + ", Products : " + prodsReturning.Replace('\n', ','), Enums.ActivityCategory.Stock, -1, pActiveUserID);
        }

        /// <summary>
        /// Skips non-positive IDs, unknown products and products that are not stock items.
        /// Otherwise it passes the returned quantity negated, so 3 units returned becomes -3.
        /// </summary>
        private static void updateStockOnHand(string pOrderNumber, int pProductID, int pStorageAreaID, decimal pUnitsReturned, decimal pUnitPrice, int pActiveUserID)
        {
            if (pProductID <= 0) return;
            SdhProduct _dbProduct = SdhProducts.GetProduct(pProductID);
            if (_dbProduct == null || _dbProduct.ProductID <= 0) return;
            if (!_dbProduct.IsStockItem) return;
            SdhProduct.UpdateStockOnHand(pProductID, pStorageAreaID, pUnitsReturned * -1, false, pActiveUserID, pUnitPrice, pOrderNumber, "", -1);
        }
    }
}
