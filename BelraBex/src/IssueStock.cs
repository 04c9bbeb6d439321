/*
 * Records stock issued to a receiving user, one SdlIssuedStock row per item in the list. For each
 * item, it resolves the product, converts the entered quantity into the quantity used for costing,
 * and asks SdhProduct for the current cost price of that quantity in the item's storage area. It
 * then inserts the row. All rows share one timestamp taken at the start. Each insert opens and
 * closes the connection on its own, so a failure part-way leaves the earlier rows written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace BelraBex
{
    public class IssueStock
    {
        public static bool StockIssue(int pUserID, List<Structs.IssueStockStruct> pIssueStockDetails, int pActiveUserID, string pReason)
        {
            bool OK = false;
            string sql = "";
            SqlConnection myConn = SBase.Utils.newConnection();
            DateTime now = DateTime.Now;
            decimal CostPrice, Quantity;

            foreach (Structs.IssueStockStruct Is in pIssueStockDetails)
            {
                Quantity = Is.Quantity;
                SdhProduct Prod = SdhProducts.GetProduct(Is.ProductID);
                // An item whose product cannot be found is skipped silently, with no row and no
                // error.
                if (Prod != null)
                {
                    if (!Prod.IsBulkProduct)
                    {
                        // Non-bulk products with measurement type 1 or 2, or flagged as small, are
                        // multiplied by SalesQuantity, which is taken as 1 when it is zero or
                        // less. For example, 3 entered with SalesQuantity 6 gives 18.
                        if (Prod.MeasurementTypeID == 1 || Prod.MeasurementTypeID == 2 || Prod.IsSmallProduct)
                        {
                            Quantity = Quantity * (Prod.SalesQuantity > 0 ? Prod.SalesQuantity : 1);
                        }
                    }
                    // This division also applies to bulk products. For example, 3 entered with
                    // SalesQuantity 500 becomes 1500 and then 1.5.
                    if (Prod.MeasurementTypeID == 2)
                    {
                        Quantity = Quantity / 1000;
                    }
                    CostPrice = SdhProduct.GetProductCurrentCostPrice(Prod, Quantity, Is.StorageAreaID);
                    int IssueID = SdlSequence.GetNextValue("SdlIssuedStock");

                    // The Quantity column stores the item's quantity as entered. The converted
                    // Quantity only feeds the cost price lookup above.
                    sql = "INSERT INTO SdlIssuedStock (IssueID,ReceivingUserID,ProductID,Quantity,DateIssued,StorageAreaID,UserIDIssued,CostPrice,ProductName,Measurement,Reason,RecipeID) VALUES ("
                        + SBase.Utils.SQLSetIdStr(IssueID) + "," + SBase.Utils.SQLSetIdStr(pUserID) + "," + SBase.Utils.SQLSetIdStr(Is.ProductID) + "," + Is.Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture)
                        + ",@IssueDate," + SBase.Utils.SQLSetIdStr(Is.StorageAreaID) + "," + SBase.Utils.SQLSetIdStr(pActiveUserID) + ",@CostPrice," + SBase.Utils.SQLString(Prod.Name, false)
                        + "," + SBase.Utils.SQLString(Is.Measurement, false) + "," + SBase.Utils.SQLString(pReason, false) + "," + SBase.Utils.SQLSetIdStr(Is.RecipeID) + ")";
                    try
                    {
                        myConn.Open();
                        SqlCommand cmd = new SqlCommand(sql, myConn);
                        cmd.Parameters.Add("@IssueDate", SqlDbType.DateTime).Value = now;
                        cmd.Parameters.Add("@CostPrice", SqlDbType.Decimal).Value = CostPrice;
                        cmd.ExecuteNonQuery();
                        myConn.Close();
                        OK = true;
                    }
                    catch (Exception ex)
                    {
                        myConn.Close();
                        throw new Exception("Could not issue stock", ex);
                    }

                }



            }

            // True when at least one row was inserted. False when the list is empty or no product
            // in it could be found.
            return OK;

        }
    }
}
