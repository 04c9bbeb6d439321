/*
 * Writes a purchase order's detail lines to the database and cancels or deletes whole orders
 * together with their header row. Save checks whether any detail rows already exist for the first
 * line's order number. On a first save it builds one INSERT fed by SELECTs joined with UNION ALL.
 * On a later save it sends an IF EXISTS update-or-insert for each line, then deletes that order's
 * rows whose GoodsID is not in the list. Save rethrows database errors, while Cancel and
 * RemovePurchaseOrder log them and return false.
 */
namespace BelraBex
{
    using System;
    using System.Data.SqlClient;
    using System.Collections.Generic;
    using System.Globalization;
    using SBase;
    using System.Windows.Forms;
    using System.Data;
    using LanteLio;

    /// <summary>
    /// Static helpers that write supplier purchase-order lines to GarletorPurchaseOrderDetail. Each
    /// call opens its own connection and closes it on success and on failure.
    /// </summary>
    public class PurchaseOrderDetails
    {
        public static bool Save( List<Structs.PurchaseOrderDetailsStruct> pDetails)
        {
            bool ret = false;
            string _sql = string.Empty;
            SqlConnection sqlCon = Utils.newConnection();

            // The order number and, further down, the received time are read from pDetails[0] for
            // the whole batch, so an empty list throws here and every line is stored with the
            // first line's received time.
            if (Utils.CountRows("GarletorPurchaseOrderDetail", "WHERE OrderNumber=" + Utils.SQLString(pDetails[0].OrderNumber, false)) <= 0)
            {
                _sql = "INSERT INTO GarletorPurchaseOrderDetail ( GoodsID ,OrderNumber ,ProductID ,MeasurementID ,UnitsOrdered ,UnitsReceived ,PriceIncl ,DateTimeRecieved ,EmployeeID ,IsCancelled ,DateTimeCancelled ,CancelledEmployeeID  ,Remarks ,ExcludeVat) ";

                foreach (var detail in pDetails)
                {
                    // Every line gets a fresh sequence value on this path; any GoodsID already set
                    // on the struct is not used.
                    int GoodsID = GarletorSequence.GetNextValue("GarletorPurchaseOrderDetail");

                    // Each line becomes a SELECT of literal values. The cancellation time and
                    // cancelling employee start as NULL, and the SELECTs are chained with UNION
                    // ALL so a single INSERT adds all rows.
                    _sql += " SELECT " + Utils.SQLSetIdStr(GoodsID)
                            + "," + Utils.SQLString(detail.OrderNumber, true) 
                            + "," + Utils.SQLSetIdStr(detail.ProductID)
                            + "," + Utils.SQLSetIdStr(detail.MeasurementID)
                            + "," + detail.UnitsOrdered.ToString(CultureInfo.InvariantCulture)
                            + "," + detail.UnitsReceived.ToString(CultureInfo.InvariantCulture)
                            + "," + detail.PriceIncl.ToString(CultureInfo.InvariantCulture)
                            + ",@DateTimeRecieved,"
                            + Utils.SQLSetIdStr(detail.EmployeeID)
                            + "," + Utils.SQLBoolean(detail.IsCancelled)
                            + "," + Utils.SQLNull()
                            + "," + Utils.SQLNull()
                            + "," + Utils.SQLString(detail.Remarks, true)
                            + "," + Utils.SQLBoolean(detail.ExcludeTax)
                            + " UNION ALL ";
                }
                // Drops the last 10 characters, "UNION ALL ", leaving the space before them, so
                // the text ends after the final SELECT.
                _sql = _sql.Substring(0, _sql.Length - 10);

                try
                {
                    sqlCon.Open();

                    SqlCommand Comm = new SqlCommand(_sql, sqlCon);
                    // A single parameter serves every SELECT in the batch, which is why all lines
                    // share one received time.
                    Comm.Parameters.Add("@DateTimeRecieved", SqlDbType.DateTime).Value = pDetails[0].DateTimeRecieved;

                    ret = (Comm.ExecuteNonQuery() > 0);

                    sqlCon.Close();
                }
                catch (Exception exp)
                {
                    sqlCon.Close();
                    ret = false;
                    Utils.WriteLog(exp, Utils.LogType.Exception);
                    throw new Exception("Could not save Purchase Order Details", exp);
                }
            }
            else
            {
                int _goodID;
                
                List<int> _UsedIDs = new List<int>();

                foreach (var detail in pDetails)
                {
                    // Lines with GoodsID 0 or below are new and take a sequence value. The rest
                    // keep their ID so the IF EXISTS below finds their stored row.
                    _goodID = (detail.GoodsID <= 0?GarletorSequence.GetNextValue("GarletorPurchaseOrderDetail"):detail.GoodsID);

                    // The update changes only quantities, price, received time, employee, remarks
                    // and the tax flag. ProductID, MeasurementID and IsCancelled are set only when
                    // a line is inserted.
                    _sql +=   "IF EXISTS (SELECT GoodsID FROM GarletorPurchaseOrderDetail WHERE GoodsID=" + Utils.SQLSetIdStr(_goodID) + ")"
                            + " BEGIN UPDATE GarletorPurchaseOrderDetail SET UnitsOrdered=" + detail.UnitsOrdered.ToString(CultureInfo.InvariantCulture)
                            + " ,UnitsReceived=" + detail.UnitsReceived.ToString(CultureInfo.InvariantCulture)
                            + " ,PriceIncl=" + detail.PriceIncl.ToString(CultureInfo.InvariantCulture)
                            + " ,DateTimeRecieved=@DateTimeRecieved"
                            + " ,EmployeeID=" + Utils.SQLSetIdStr(detail.EmployeeID)
                            + " ,Remarks=" + Utils.SQLString(detail.Remarks, true)
                            + " ,ExcludeVat=" + Utils.SQLBoolean(detail.ExcludeTax)
                            + " WHERE GoodsID=" + _goodID.ToString() + " AND OrderNumber=" + Utils.SQLString(detail.OrderNumber, false)
                            + " END"
                            + " ELSE BEGIN INSERT INTO GarletorPurchaseOrderDetail ( GoodsID ,OrderNumber ,ProductID ,MeasurementID ,UnitsOrdered ,UnitsReceived ,PriceIncl ,DateTimeRecieved ,EmployeeID ,IsCancelled ,DateTimeCancelled ,CancelledEmployeeID  ,Remarks ,ExcludeVat) VALUES ("
                            + Utils.SQLSetIdStr(_goodID) + "," + Utils.SQLString(detail.OrderNumber, true) + "," + Utils.SQLSetIdStr(detail.ProductID) + "," + Utils.SQLSetIdStr(detail.MeasurementID)
                            + "," + detail.UnitsOrdered.ToString(CultureInfo.InvariantCulture)
                            + "," + detail.UnitsReceived.ToString(CultureInfo.InvariantCulture)
                            + "," + detail.PriceIncl.ToString(CultureInfo.InvariantCulture)
                            + ",@DateTimeRecieved," + Utils.SQLSetIdStr(detail.EmployeeID) + "," + Utils.SQLBoolean(detail.IsCancelled)
                            + "," + Utils.SQLNull()
                            + "," + Utils.SQLNull()
                            + "," + Utils.SQLString(detail.Remarks, true)
                            + "," + Utils.SQLBoolean(detail.ExcludeTax)
                            + ") END ";

                    // Collects every ID that should remain on the order; the cleanup delete below
                    // keeps only these.
                    _UsedIDs.Add(_goodID);
                }

                try
                {
                    sqlCon.Open();

                    SqlCommand Comm = new SqlCommand(_sql, sqlCon);
                    Comm.Parameters.Add("@DateTimeRecieved", SqlDbType.DateTime).Value = pDetails[0].DateTimeRecieved;

                    // For a batch, ExecuteNonQuery reports rows affected across its statements, so
                    // ret is true when any line was updated or inserted. The cleanup runs only in
                    // that case.
                    ret = (Comm.ExecuteNonQuery() > 0);

                    sqlCon.Close();
                }
                catch (Exception exp)
                {
                    sqlCon.Close();
                    throw new Exception("Could not Update Purchase Order Details", exp);
                }

                // remove products no longer on order
                if (ret)
                {
                    // Example: stored IDs 5, 6, 7 and a list holding 5 plus a new line given 9
                    // produce "NOT IN (5,9)", which removes 6 and 7.
                    _sql = "DELETE FROM GarletorPurchaseOrderDetail WHERE OrderNumber=" + Utils.SQLString(pDetails[0].OrderNumber, true) + " AND GoodsID NOT IN (";
      
              foreach (int item in _UsedIDs)
                    {
                        _sql += item.ToString() + ",";
                    }

                    // Removes the trailing comma before closing the list. Since pDetails is
                    // non-empty, the list holds at least one ID.
                    _sql = _sql.TrimEnd(',') + ")";

                    try
                    {
                        sqlCon.Open();

                        SqlCommand Comm = new SqlCommand(_sql, sqlCon);

                        // The number of deleted rows is ignored; the result still comes from the
                        // update-or-insert batch.
                        Comm.ExecuteNonQuery();

                        sqlCon.Close();
                    }
                    catch (Exception exp)
                    {
                        sqlCon.Close();
                        throw new Exception("Could not Remove Purchase Order Details Products", exp);
                    }
                }
            }

                return ret;
            }

        public static bool Cancel(string pOrderNo, int pActiveUserID)
        {
            bool ret = false;

            string _sql;
            SqlConnection sqlCon = Utils.newConnection();

            // One batch sets the header's CompletedIndicator to 3 and flags every detail line of
            // the order as cancelled, stamped with the current time and the given user.
            _sql = "UPDATE GarletorPurchaseOrderHeader SET CompletedIndicator=" + Utils.SQLSetIdStr(3) + " WHERE OrderNumber=" + Utils.SQLString(pOrderNo, false)
                 + " UPDATE GarletorPurchaseOrderDetail SET IsCancelled=" + Utils.SQLBoolean(true)
                 + " ,DateTimeCancelled=@DateTimeCancelled"
                 + " ,CancelledEmployeeID=" + Utils.SQLSetIdStr(pActiveUserID)
                 + " WHERE OrderNumber=" + Utils.SQLString(pOrderNo, false);

            try
            {
                sqlCon.Open();

                SqlCommand Comm = new SqlCommand(_sql, sqlCon);
                Comm.Parameters.Add("@DateTimeCancelled", SqlDbType.DateTime).Value = DateTime.Now;

                // True when either statement touched a row.
                ret = (Comm.ExecuteNonQuery() > 0);

                sqlCon.Close();
            }
            catch (Exception exp)
            {
                sqlCon.Close();
                // Errors are logged and swallowed, so a false result covers both a failure and an
                // order that matched no rows.
                Utils.WriteLog(exp, Utils.LogType.Exception);
            }

            return ret;
        }

        public static bool RemovePurchaseOrder(string pOrderNo)
        {
            bool ret = false;

            string _sql;
            SqlConnection sqlCon = Utils.newConnection();
            string OrderClause = "WHERE OrderNumber=" + Utils.SQLString(pOrderNo, false);
            // Header and detail rows for the order are deleted in one command, and the result is
            // true if either statement removed a row.
            _sql = "DELETE FROM GarletorPurchaseOrderHeader " + OrderClause
                 + " DELETE FROM GarletorPurchaseOrderDetail " + OrderClause;

            try
            {
                sqlCon.Open();
                ret = (new SqlCommand(_sql, sqlCon).ExecuteNonQuery() > 0);
                sqlCon.Close();
            }
            catch (Exception exp)
            {
                sqlCon.Close();
                Utils.WriteLog(exp, Utils.LogType.Exception);
            }

            return ret;
        }        
    }
}
