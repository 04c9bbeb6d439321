/*
 * Writes and reads goods-received detail rows in SdlGoodsReceivedDetail, one row per product line
 * of a supplier order, keyed by OrderNumber. Save either sends all lines as one INSERT ... SELECT
 * ... UNION ALL statement or, when rows for the order already exist, inserts them one at a time;
 * in both cases each new row takes its GoodsID from SdlSequence. The caller may supply the
 * connection and transaction, and Save only opens and closes a connection that it found closed.
 * GetGoodsReceivedDetails reads the lines of one order, while LoadGoodsReceivedDetails reads
 * several orders at once and also fills in OrderNumber and returned units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using SBase;using System.Data.SqlClient;
using System.Xml.Serialization;

namespace BelraBex
{
    public class GoodsReceivedDetails
    {
        /// <summary>
        /// Supplies a new connection from Utils.newConnection and no transaction. If that
        /// connection is closed, the full overload opens it and closes it again after the write.
        /// </summary>
        public static bool Save(List<Structs.DetailsStruct> pDetails)
        {
            return Save(pDetails, Utils.newConnection(), null);
        }
        /// <summary>
        /// Saves goods received details. VERY Important!! If the method connection is not null, the method calling this will have to open AND close the connections themselves
        /// as well as for the transaction
        /// </summary>
        public static bool Save(List<Structs.DetailsStruct> pDetails, SqlConnection pCon, SqlTransaction pTran)
        {
            // An empty list writes nothing and reports false.
            if (pDetails.Count <= 0) return false;
            // Holds the outcome of the last command executed. In the per-row branch, only the
            // final insert decides it.
            bool bRet = false;
            // Set only when this call opened the connection itself. This lets the method close a
            // connection it opened while leaving a caller's open connection open.
            bool bConClosed = false;
            string sSQL = "";
            SqlCommand cmd;

            // Only the first detail's OrderNumber chooses the branch, so all details are expected
            // to share one order, and a null number counts as zero rows. No rows yet leads to the
            // batch insert, and existing rows lead to per-row inserts. Both branches add new rows
            // and leave existing ones unchanged.
            if ((pDetails[0].OrderNumber != null ? Utils.CountRows("SdlGoodsReceivedDetail", "WHERE OrderNumber=" + Utils.SQLString(pDetails[0].OrderNumber, false)) : 0) == 0)
            {
                // Doesn't exist, do an Insert

                sSQL = "INSERT INTO SdlGoodsReceivedDetail (GoodsID,OrderNumber,ProductID,NumUnitsReceived,UnitPrice,TaxPerc" +
                    ",TotUnitsReceived,MeasurementID,GoodsOnHand,Discount)";
                // With three details, the loop builds INSERT ... (columns)SELECT a UNION ALL
                // SELECT b UNION ALL SELECT c UNION ALL. The trailing separator is cut off after
                // the loop ends.
                foreach(Structs.DetailsStruct detail in pDetails) 
                { 
                    // Each line draws its own GoodsID, with one sequence call per detail.
                    int nextValue = SdlSequence.GetNextValue("SdlGoodsReceivedDetail");

                        // Numbers are formatted with the invariant culture so decimals always use
                        // a dot. For example, a price of 12,5 on a comma-locale machine is written
                        // as 12.5.
                        sSQL += "SELECT " + Utils.SQLSetIdStr(nextValue) +
                        "," + Utils.SQLString(detail.OrderNumber, true) +
                        "," + Utils.SQLSetIdStr(detail.ProductID) +
                        "," + Convert.ToString(detail.UnitsReceived, CultureInfo.InvariantCulture) +
                        "," + Convert.ToString(detail.UnitPrice, CultureInfo.InvariantCulture) +
                        "," + Convert.ToString(detail.TaxPercentage, CultureInfo.InvariantCulture) +
                        "," + Convert.ToString(detail.TotalUnits, CultureInfo.InvariantCulture) +
                        "," + detail.MeasurementID.ToString() +
                        "," + Convert.ToString(detail.TotalGoodsOnHand, CultureInfo.InvariantCulture) +
                        "," + Convert.ToString(detail.Discount, CultureInfo.InvariantCulture) +
                        " UNION ALL ";
                }
                // Remove the trailing UNION ALL
                sSQL = sSQL.Substring(0, sSQL.Length - 10);
                try
                {
                    // The connection is opened only when it is closed, and the flag records that,
                    // so the closes below apply only to a connection this call opened.
                    if (pCon.State == System.Data.ConnectionState.Closed)
                    {
                        bConClosed = true;
                        pCon.Open();
                    }
                    // The transaction is attached only when one is given, and it has to belong to
                    // pCon.
                    if(pTran == null) {
                        cmd = new SqlCommand(sSQL, pCon);
                    } else {
                        cmd = new SqlCommand(sSQL, pCon, pTran);
                    }
                    // The single batch statement reports the total rows for all lines, so true
                    // means at least one line was inserted.
                    bRet = cmd.ExecuteNonQuery() > 0;
                    if(bConClosed) {
                        pCon.Close();
                    }
                }
                catch (Exception ex)
                {
                    // A connection this call opened is closed before the error is rethrown, and
                    // the original error is kept as the inner exception.
                    if(bConClosed) {
                        pCon.Close();
                    }
                    throw new Exception("Could not save Details", ex);
                }
            }
            else
            {
                // Exists, insert each detail separately
                for (int i = 0; i < pDetails.Count; i++)
                {
                    // Each line becomes its own INSERT ... VALUES statement with its own GoodsID.
                    int nextValue = SdlSequence.GetNextValue("SdlGoodsReceivedDetail");
                        sSQL = "INSERT INTO SdlGoodsReceivedDetail (GoodsID,OrderNumber,ProductID,NumUnitsReceived,UnitPrice,TaxPerc" +
                        ",TotUnitsReceived,MeasurementID,GoodsOnHand,Discount) VALUES(" +
                        Utils.SQLSetIdStr(nextValue) +
                        "," + Utils.SQLString(pDetails[i].OrderNumber, false) +
                        "," + Utils.SQLSetIdStr(pDetails[i].ProductID) +
                        "," + Convert.ToString(pDetails[i].UnitsReceived, CultureInfo.InvariantCulture) +
                        "," + Convert.ToString(pDetails[i].UnitPrice, CultureInfo.InvariantCulture) +
                        "," + Convert.ToString(pDetails[i].TaxPercentage, CultureInfo.InvariantCulture) +
                        "," + Convert.ToString(pDetails[i].TotalUnits, CultureInfo.InvariantCulture) +
                        "," + pDetails[i].MeasurementID.ToString() +
                        "," + Convert.ToString(pDetails[i].TotalGoodsOnHand, CultureInfo.InvariantCulture) +
                        "," + Convert.ToString(pDetails[i].Discount, CultureInfo.InvariantCulture) +
                        ")";
                    try
                    {
                        // Once set, bConClosed stays true. A connection this call opened and then
                        // closed is therefore reopened and closed again for every line.
                        if (pCon.State == System.Data.ConnectionState.Closed)
                        {
                            bConClosed = true;
                            pCon.Open();
                        }
                        // The three-argument constructor is also used when pTran is null, which
                        // leaves the command without a transaction.
                        cmd = new SqlCommand(sSQL, pCon, pTran);
                        // bRet is overwritten on each pass, so the method's result reflects only
                        // the last line's insert.
                        bRet = cmd.ExecuteNonQuery() > 0;
                        if (bConClosed)
                        {
                            pCon.Close();
                        }                        
                    }
                    catch (Exception ex)
                    {
                        if (bConClosed)
                        {
                            pCon.Close();
                        }
                        // A failure stops the loop. Lines inserted before it stay in the table
                        // unless the caller rolls back its transaction.
                        throw new Exception("Could not update Details", ex);
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Returns the lines of one order, or an empty list for a null or empty order number. The
        /// returned structs do not have OrderNumber or UnitsReturned filled in.
        /// </summary>
        public static List<Structs.DetailsStruct> GetGoodsReceivedDetails(string pOrderNumber)
        {
            List<Structs.DetailsStruct> mRet = new List<Structs.DetailsStruct>();
            if (String.IsNullOrEmpty(pOrderNumber)) return mRet;
            try
            {
                // The NOLOCK hint reads without taking shared locks, so rows from writes that are
                // not yet committed may be returned.
                string sSQL = "SELECT ProductID,NumUnitsReceived,UnitPrice,TaxPerc " +
                    ",TotUnitsReceived,MeasurementID ,GoodsID ,Discount " +
                    "FROM SdlGoodsReceivedDetail (NOLOCK) " +
                    "WHERE OrderNumber=" + Utils.SQLString(pOrderNumber, false);
                using (SqlConnection conn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sSQL, conn))
                    {
                        conn.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                Structs.DetailsStruct _details;
                                _details = new Structs.DetailsStruct();
                                _details.ProductID = Utils.SQLGetId(reader, 0);
                                // A NULL NumUnitsReceived becomes 0. The other columns are read
                                // through the Utils getters.
                                _details.UnitsReceived = reader.IsDBNull(1) ? 0 : Convert.ToDecimal(reader[1]);
                                _details.UnitPrice = Utils.SQLGetDecimal(reader, 2);
                                
                                // TaxPerc is read as a double from the raw column value, unlike
                                // the decimal fields around it.
                                _details.TaxPercentage = Utils.SQLGetDouble(reader[3]);
                                _details.TotalUnits = Utils.SQLGetDecimal(reader,4);
                                _details.MeasurementID = Utils.SQLGetId(reader, 5);
                                _details.GoodsID = Utils.SQLGetId(reader, 6);
                                _details.Discount = Utils.SQLGetDecimal(reader, 7);
                                mRet.Add(_details);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown wrapped, so callers still see the failure.
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Could not get details", ex);
            }
            return mRet;
        }
        /// <summary>
        /// Loads the lines of several orders in one query. Results are ordered by OrderNumber so
        /// each order's lines arrive together, and a null or empty list returns an empty list.
        /// </summary>
        public static List<Structs.DetailsStruct> LoadGoodsReceivedDetails(List<string> pOrderNumbers)
        {
            List<Structs.DetailsStruct> mRet = new List<Structs.DetailsStruct>();
            if (pOrderNumbers == null || pOrderNumbers.Count <= 0) return mRet;
            try
            {
                string sSQL = "SELECT ProductID,NumUnitsReceived,UnitPrice,TaxPerc " +
                    ",TotUnitsReceived,MeasurementID ,GoodsID ,Discount,OrderNumber,NumUnitsReturned " +
                    "FROM SdlGoodsReceivedDetail (NOLOCK) " +
                    "WHERE OrderNumber IN ( ";
                // Creates one named placeholder per order. For two orders the clause becomes IN (
                // @Order0 , @Order1 ), and the parameter loop below must use the same names and
                // indexes.
                for (int i = 0; i < pOrderNumbers.Count; i++)
                {
                    if (i > 0) sSQL += " , ";
                    sSQL += "@Order" + i.ToString();
                }
                sSQL += " ) ORDER BY OrderNumber";
                using (SqlConnection conn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sSQL, conn))
                    {
                        for (int i = 0; i < pOrderNumbers.Count; i++)
                        {
                            // A null order number is sent as an empty string, because a parameter
                            // whose value is null is treated as not supplied.
                            cmd.Parameters.AddWithValue("@Order" + i.ToString(), (object)pOrderNumbers[i] ?? string.Empty);
                        }
                        conn.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                Structs.DetailsStruct _details;
                                _details = new Structs.DetailsStruct();
                                _details.ProductID = Utils.SQLGetId(reader, 0);
                                _details.UnitsReceived = reader.IsDBNull(1) ? 0 : Convert.ToDecimal(reader[1]);
                                _details.UnitPrice = Utils.SQLGetDecimal(reader, 2);

                                _details.TaxPercentage = Utils.SQLGetDouble(reader[3]);
                                _details.TotalUnits = Utils.SQLGetDecimal(reader, 4);
                                _details.MeasurementID = Utils.SQLGetId(reader, 5);
                                _details.GoodsID = Utils.SQLGetId(reader, 6);
                                _details.Discount = Utils.SQLGetDecimal(reader, 7);
                                _details.OrderNumber = Utils.SQLGetString(reader, 8);
                                // A NULL NumUnitsReturned is read as 0, matching the ISNULL used
                                // when GoodsReturnedDetails adds returned units.
                                _details.UnitsReturned = reader.IsDBNull(9) ? 0 : Convert.ToDecimal(reader[9]);
                                mRet.Add(_details);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Could not get details", ex);
            }
            return mRet;
        }
    }
}
