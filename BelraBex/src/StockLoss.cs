/*
 * Writes one stock-loss row that ties a product, storage area, sales department and POS tab to the
 * transaction it came from. The row's ID comes from SdlSequence and its creation date is the
 * current time.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace BelraBex
{
    public class StockLoss
    {
        public static bool Save(int pOriginalTransactionID, int pProductID, int pStorageAreaID, int pSalesDepartmentID, int pPosTabID, decimal pQuantity, string pReason)
        {
            bool OK = false;
            SqlConnection myConn = SBase.Utils.newConnection();
            int StockLossID = SdlSequence.GetNextValue("SdlStockLoss");
            string sql = "INSERT INTO SdlStockLoss (StockLossID,TransactionID,ProductID,StorageAreaID,SalesDepartmentID,PosTabID,Quantity,Reason,DateCreated) VALUES " +
                "(" + SBase.Utils.SQLSetIdStr(StockLossID) + "," + SBase.Utils.SQLSetIdStr(pOriginalTransactionID) + "," + SBase.Utils.SQLSetIdStr(pProductID) + "," + SBase.Utils.SQLSetIdStr(pStorageAreaID) +
                "," + SBase.Utils.SQLSetIdStr(pSalesDepartmentID) + "," + SBase.Utils.SQLSetIdStr(pPosTabID) + ",@Quantity," + SBase.Utils.SQLString(pReason,false) + ",@DateCreated)";

            try
            {
                myConn.Open();
                SqlCommand cmd = new SqlCommand(sql, myConn);
                // Date and quantity go in as typed parameters, so their formatting does not depend
                // on the current culture.
                cmd.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = System.DateTime.Now;
                cmd.Parameters.Add("@Quantity", SqlDbType.Decimal).Value = pQuantity;
                // True only when the insert reports an affected row. A database error throws, with
                // the original exception kept as the inner one.
                OK = cmd.ExecuteNonQuery() > 0;

                myConn.Close();
            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not save Stock Loss Record", ex);
            }

            return OK;
        }



    }
}
