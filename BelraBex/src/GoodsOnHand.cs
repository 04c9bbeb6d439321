/*
 * Records and values stock per product and storage area, with one SdlGoodsOnHand row per receipt
 * whose BalanceAvail is lowered as stock is transferred out. An instance carries one receipt: Save
 * scales its units to small units, inserts the row and then runs the RecalcStockOnHand procedure.
 * SaveStockTransferInfo writes a SdlStockTransfer row and then calls TransferProduct, which drains
 * source rows with a positive balance, lowest GoodsID first, and copies each drained part to a new
 * row in the target area. GetStockOnHandForProductForDate starts from the stock take nearest a
 * date and adjusts it by the net movement that getStockMovementForPeriod totals from sales,
 * losses, issues, transfers and receipts. GetCostPricesForProductInStorageArea turns row balances
 * into a total and average cost. The static methods share no state and each opens its own
 * connections.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// An instance only carries the values that Save writes; the static members read and write the
    /// database directly and need no instance.
    /// </summary>
    public class GoodsOnHand
    {
        #region Properties
        private string mOrderNumber;
        public string OrderNumber
        {
            get { return mOrderNumber; }
            set { mOrderNumber = value; }
        }

        private int mProductID;
        public int ProductID
        {
            get { return mProductID; }
            set { mProductID = value; }
        }

        private int mStorageAreaID;
        public int StorageAreaID
        {
            get { return mStorageAreaID; }
            set { mStorageAreaID = value; }
        }

        /// <summary>
        /// Set in the product's sale units; Save multiplies the field in place to small units, so
        /// after Save it no longer holds the value that was assigned.
        /// </summary>
        private decimal mUnitsReceived;
        public decimal UnitsReceived
        {
            get { return mUnitsReceived; }
            set { mUnitsReceived = value; }
        }

        /// <summary>
        /// Written unchanged into the UnitPrice column; GetUnitPrice later averages that column
        /// across every row of the product.
        /// </summary>
        private double mUnitPrice;
        public double UnitPrice
        {
            get { return mUnitPrice; }
            set { mUnitPrice = value; }
        }

        /// <summary>
        /// Written unchanged into the TaxPerc column, which GetTaxPerc averages per product.
        /// </summary>
        private double mTaxPercentage;
        public double TaxPercentage
        {
            get { return mTaxPercentage; }
            set { mTaxPercentage = value; }
        }

        private int mReceivingUserID;
        public int ReceivingUserID
        {
            get { return mReceivingUserID; }
            set { mReceivingUserID = value; }
        }

        private int mMeasurementID;
        public int MeasurementID
        {
            get { return mMeasurementID; }
            set { mMeasurementID = value; }
        }
        #endregion

        #region Goods On Hand Set/Get Methods
        /// <summary>
        /// Inserts one receipt row and then recalculates stock for its product and area. The method
        /// either returns true or throws: any failure inside the database block is rethrown
        /// wrapped, so a false result never reaches the caller.
        /// </summary>
        public bool Save(int pOldNumUnits)
        {
            bool lRetVal = false;
            decimal lConvertedUnits = 0.00M;

            lConvertedUnits = 0.00M;

            // First Get Raw Product Info to get conversion criteria
            SdhProduct lProduct = SdhProducts.GetProduct(mProductID);
            // The new GoodsID comes from SdlSequence before any database write in this method and
            // before the unit conversion below.
            int lGoodsOnHandID = SdlSequence.GetNextValue("SdlGoodsOnHand");

            // Bulk products are stored in their smallest measure: type 1 multiplies by 1000 and
            // type 2 by 1000000, so 2.5 received of a type 1 bulk product is stored as 2500. A
            // bulk product of any other type is left unscaled and never reaches the SalesQuantity
            // branch.
            if (SdhProducts.GetProduct(mProductID).IsBulkProduct)
            {
                if (lProduct.MeasurementTypeID == 1)
                {
                    mUnitsReceived *= 1000;
                }
                else if (lProduct.MeasurementTypeID == 2)
                {
                    mUnitsReceived *= 1000000;
                }
            }
            else if (lProduct.SalesQuantity > 0)
            {
                // A non-bulk product with a positive SalesQuantity is scaled only for measurement
                // types 1 and 2; with SalesQuantity 6, 3 received becomes 18. Any other type keeps
                // the entered count.
                if (lProduct.MeasurementTypeID == 1 || lProduct.MeasurementTypeID == 2)
                {
                    mUnitsReceived *= lProduct.SalesQuantity;
                }
            }

            // Received units keep their sign in NumUnitsReceived, but BalanceAvail gets the
            // absolute value, so a received count of -5 stores NumUnitsReceived -5 and
            // BalanceAvail 5.
            lConvertedUnits = mUnitsReceived;

            if(lConvertedUnits < 0)
            {
                lConvertedUnits*=-1;
            }
            try
            {
                // The insert and the stored procedure share one open connection, and the procedure
                // starts only after the insert has completed.
                using (var lCon = SBase.Utils.newConnection())
                {
                    lCon.Open();
                    // The number columns are written into the SQL text with the invariant culture's
                    // ToString. Only the receive time is passed as a parameter.
                    using (var lCom = new System.Data.SqlClient.SqlCommand("INSERT INTO SdlGoodsOnHand (GoodsID,OrderNumber,ProductID,StorageAreaID,NumUnitsReceived,UnitPrice,TaxPerc,DateTimeReceived,ReceivingUserID,BalanceAvail) VALUES (" + SBase.Utils.SQLSetIdStr(lGoodsOnHandID) + "," + SBase.Utils.SQLString(mOrderNumber, false) + "," + SBase.Utils.SQLSetIdStr(mProductID) + "," + SBase.Utils.SQLSetIdStr(mStorageAreaID) + "," + mUnitsReceived.ToString("g", CultureInfo.InvariantCulture) + "," + mUnitPrice.ToString(CultureInfo.InvariantCulture) + "," + mTaxPercentage.ToString(CultureInfo.InvariantCulture) + ",@Date," + mReceivingUserID.ToString() + "," + lConvertedUnits.ToString("g", CultureInfo.InvariantCulture) + ")", lCon))
                    {
                        // The receive time is the local clock at the moment of saving, not a value
                        // carried by the instance.
                        lCom.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                        lCom.ExecuteNonQuery();
                    }

                    // RecalcStockOnHand receives the product and storage area just written; it
                    // runs after the insert so the new row already exists when it starts.
                    using (var lCom = new System.Data.SqlClient.SqlCommand("RecalcStockOnHand", lCon))
                    {
                        // A CommandTimeout of 0 lets the procedure run with no client-side time
                        // limit.
                        lCom.CommandTimeout = 0;
                        lCom.CommandType = System.Data.CommandType.StoredProcedure;
                        System.Data.SqlClient.SqlParameter lParam = new System.Data.SqlClient.SqlParameter("@ProductID", System.Data.SqlDbType.Int);
                        lParam.Value = mProductID;
                        lParam.Direction = System.Data.ParameterDirection.Input;
                        lCom.Parameters.Add(lParam);

                        lParam = new System.Data.SqlClient.SqlParameter("@StorageAreaID", System.Data.SqlDbType.Int);
                        lParam.Value = mStorageAreaID;
                        lParam.Direction = System.Data.ParameterDirection.Input;
                        lCom.Parameters.Add(lParam);

                        lCom.ExecuteNonQuery();
                    }
                }
                lRetVal = true;
            }
            catch (Exception ex)
            {
                // The caught exception is kept as the inner exception beneath the generic message.
                throw new Exception("Could not save Goods on Hand", ex);
            }
            return lRetVal;
        }

        /// <summary>
        /// Moves pQuantity of a product, given in sale units, from pOldStorageAreaID to
        /// pStorageAreaID in first-in first-out order. It returns false when the source area has no
        /// goods rows, when none of them has a positive balance, or when the quantity is not
        /// positive, and true once at least one part has been moved.
        /// </summary>
        public static bool TransferProduct(int pProductID, int pStorageAreaID, decimal pQuantity, int pUserID, int pOldStorageAreaID, int pStockTransferID)
        {
            bool lRetVal = false;
            int lNumRows = -1;
            string lSQLCommand = "";
            // One connection object is reused for every statement in the loop, opened just before
            // each command and closed right after it.
            System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection();

            // A count below one returns false before any product lookup. Rows with a zero or
            // negative balance still count here, so the loop below can also end without moving
            // anything.
            lNumRows = SBase.Utils.CountRows("SdlGoodsOnHand", "WHERE ProductID=" + SBase.Utils.SQLSetIdStr(pProductID) + " AND StorageAreaID=" + SBase.Utils.SQLSetIdStr(pOldStorageAreaID));
            if (lNumRows == 0)
            {
                return false;
            }
            else if (lNumRows >= 1)
            {
                SdhProduct lProduct = SdhProducts.GetProduct(pProductID);
                // As in Save, a bulk product takes only the bulk multiply. For a bulk type 1
                // product with SalesQuantity 2, a quantity of 3 becomes 3 × 1000 = 3000.
                if (!lProduct.IsBulkProduct && lProduct.SalesQuantity > 0)
                {
                    pQuantity *= lProduct.SalesQuantity;
                }

                //calculate Small Unit conversion before transfer
                if (lProduct.IsBulkProduct)
                {
                    if (lProduct.MeasurementTypeID == 1)
                    {
                        pQuantity *= 1000;
                    }
                    else if (lProduct.MeasurementTypeID == 2)
                    {
                        pQuantity *= 1000000;
                    }
                }

                // Each pass drains at most one source row. Example with 6 to move in small units
                // and source balances 4 then 10: the first pass moves 4 and leaves that row at 0,
                // the second moves 2 and leaves the other row at 8.
                while (pQuantity > 0)
                {
                    // GetFirstInGoodsID returns the lowest GoodsID with a positive balance, which
                    // gives the first-in first-out order; it returns -1 when none is left, which
                    // ends the loop at the break below.
                    int lGoodsID = GetFirstInGoodsID(pProductID, pOldStorageAreaID);
                    if (lGoodsID > 0)
                    {
                        // The balance is read fresh each pass, so a row drained to 0 earlier in
                        // the loop is no longer chosen.
                        decimal lBalanceAvail = GetStockOnHandForGoodsID(lGoodsID);

                        decimal lTransferUnits = 0.00M;
                        // The moved part is the smaller of the row balance and the quantity still
                        // owed; an exact match takes the else branch and leaves the row at 0.
                        if (lBalanceAvail < pQuantity)
                        {
                            pQuantity -= lBalanceAvail;
                            lTransferUnits = lBalanceAvail;
                            lBalanceAvail = 0.00M;
                        }
                        else
                        {
                            lBalanceAvail -= pQuantity;
                            lTransferUnits = pQuantity;
                            pQuantity = 0.00M;
                        }
                        
                        // The source row gets its new balance and its NumUnitsTransferred grows by
                        // the moved part, with ISNULL letting a row that never transferred start
                        // from 0. TransferUserID and StockTransferID are overwritten by the latest
                        // transfer.
                        lSQLCommand = "UPDATE SdlGoodsOnHand SET BalanceAvail=" 
                                    + lBalanceAvail.ToString("g", CultureInfo.InvariantCulture)
                                    + ",TransferDateTime=@Date,TransferUserID=" 
                                    + SBase.Utils.SQLSetIdStr(pUserID) 
                                    + ",NumUnitsTransferred=(ISNULL(NumUnitsTransferred, 0) + " 
                                    + lTransferUnits.ToString("g", CultureInfo.InvariantCulture) 
                                    + "),StockTransferID=" 
                                    + SBase.Utils.SQLSetIdStr(pStockTransferID)
                                    + " WHERE GoodsID=" + SBase.Utils.SQLSetIdStr(lGoodsID);
                        try
                        {
                            lConn.Open();
                            System.Data.SqlClient.SqlCommand cmdSel = new System.Data.SqlClient.SqlCommand(lSQLCommand, lConn);
                            cmdSel.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                            cmdSel.ExecuteNonQuery();
                            lConn.Close();
                            lRetVal = true;
                        }
                        catch (Exception ex)
                        {
                            lConn.Close();
                            throw new Exception("Could not update Goods on Hand", ex);
                        }

                        // Every moved part gets its own new goods row in the target area, so one
                        // transfer can create several rows there.
                        int lNewGoodsID = SdlSequence.GetNextValue("SdlGoodsOnHand");
                        // The new row copies UnitPrice and OrderNumber from the source row through
                        // subselects, so the cost follows the stock, while TaxPerc comes from the
                        // default tax instead of the source row. NumUnitsReceived and BalanceAvail
                        // both start at the moved part.
                        lSQLCommand = "INSERT INTO SdlGoodsOnHand (GoodsID,ProductID,StorageAreaID,NumUnitsReceived,UnitPrice,TaxPerc,DateTimeReceived,ReceivingUserID,BalanceAvail,StockTransferID,OrderNumber) SELECT "
                            + SBase.Utils.SQLSetIdStr(lNewGoodsID)
                            + "," + SBase.Utils.SQLSetIdStr(pProductID)
                            + "," + SBase.Utils.SQLSetIdStr(pStorageAreaID)
                            + "," + lTransferUnits.ToString("g", CultureInfo.InvariantCulture) + ",(SELECT UnitPrice FROM SdlGoodsOnHand WHERE GoodsID=" + SBase.Utils.SQLSetIdStr(lGoodsID) + "),"
                            + SdhTaxes.GetTaxInfo(SdhTaxes.GetDefaultTaxID()).mPercentage.ToString(CultureInfo.InvariantCulture) + ",@Date,"
                            + SBase.Utils.SQLSetIdStr(pUserID)
                            + "," + lTransferUnits.ToString("g", CultureInfo.InvariantCulture) 
                            + "," + SBase.Utils.SQLSetIdStr(pStockTransferID)
                            +",(SELECT OrderNumber FROM SdlGoodsOnHand WHERE GoodsID=" + SBase.Utils.SQLSetIdStr(lGoodsID) + ")";
                        try
                        {
                            lConn.Open();
                            System.Data.SqlClient.SqlCommand cmdSel = new System.Data.SqlClient.SqlCommand(lSQLCommand, lConn);
                            cmdSel.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                            cmdSel.ExecuteNonQuery();
                            lConn.Close();

                            // SdhProduct.ZeroGoodsOnHand is called for the target product and area
                            // after each inserted row, not once per transfer.
                            SdhProduct.ZeroGoodsOnHand(pProductID,pStorageAreaID);

                            lRetVal = true;
                        }
                        catch (Exception ex)
                        {
                            lConn.Close();
                            throw new Exception("Could not update Goods on Hand", ex);
                        }
                    }
                    else
                    {
                        // Reached when no source row has a positive balance; lRetVal keeps what
                        // earlier passes set, so a partial move still returns true and the rest of
                        // the quantity stays where it was.
                        break;
                    }
                }
            }

            return lRetVal;
        }

        /// <summary>
        /// Records a stock transfer and then carries it out. The result is true only when the
        /// SdlStockTransfer insert affected exactly one row and no exception escaped either step;
        /// the value TransferProduct returns is not used, so a transfer that moved nothing still
        /// reports true.
        /// </summary>
        public static bool SaveStockTransferInfo(Structs.StockTransferInfo pStockTransferInfo)
        {
            bool lRetVal;
            // This ID is both the key of the transfer row and the StockTransferID stamped on every
            // goods row TransferProduct touches, which is how getStockMovementForPeriod later
            // finds the cost of a transfer.
            int lNextTransferID = SdlSequence.GetNextValue("SdlStockTransfer");
            // Units are stored exactly as given, in sale units; only TransferProduct converts them
            // to small units.
            string lSqlCommand = "INSERT INTO SdlStockTransfer(StockTransferID,TransferDate,FromStorageAreaID,ToStorageAreaID,ProductID,Units,UserID) VALUES(" 
                                + lNextTransferID.ToString() + ",@Date,"
                                + pStockTransferInfo.FromStorageAreaID.ToString() + ","
                                + pStockTransferInfo.ToStorageAreaID.ToString() + ","
                                + pStockTransferInfo.ProductID.ToString() + ","
                                + pStockTransferInfo.Units.ToString(CultureInfo.InvariantCulture) + ","
                                + pStockTransferInfo.UserID.ToString()  + ")";
            try
            {
                using(System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection())
                using(System.Data.SqlClient.SqlCommand lCmd = new System.Data.SqlClient.SqlCommand(lSqlCommand,lConn))
                {
                    lConn.Open();
                    // The transfer row takes its date from the struct, while the goods rows that
                    // TransferProduct writes are stamped with the current local time.
                    lCmd.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = pStockTransferInfo.TransferDate;
                    lRetVal = lCmd.ExecuteNonQuery() == 1 ? true : false;
                }

                if (lRetVal)
                {
                    // Runs only after the transfer row exists and on its own connections; if it
                    // throws, the catch below turns that into false while the SdlStockTransfer row
                    // already written remains.
                    GoodsOnHand.TransferProduct(pStockTransferInfo.ProductID, pStockTransferInfo.ToStorageAreaID, pStockTransferInfo.Units, pStockTransferInfo.UserID, pStockTransferInfo.FromStorageAreaID, lNextTransferID);
                }
            }
            catch(Exception)
            {
                // An exception from either step ends in false; the exception itself is not passed
                // on.
                lRetVal = false;
            }

            return lRetVal;
        }

        /// <summary>
        /// Returns the plain mean of UnitPrice over every goods row of the product in any storage
        /// area, not weighted by units: rows priced 10, 12 and 14 give 12. A negative ID or a
        /// product with no rows gives 0.
        /// </summary>
        public static double GetUnitPrice(int pProductID)
        {
            if(pProductID < 0)
            {
                return 0.00;
            }

            double lReturn = 0.00;
            string lSQLString = "";
            System.Data.SqlClient.SqlDataReader lReader;
            System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection();

            // No storage area or balance filter is applied, so drained and transferred rows take
            // part in the mean as well.
            lSQLString = "SELECT UnitPrice FROM SdlGoodsOnHand WHERE ProductID=" + pProductID.ToString();

            try
            {
                System.Data.SqlClient.SqlCommand lSQLCommand = new System.Data.SqlClient.SqlCommand(lSQLString, lConn);
                lConn.Open();
                lReader = lSQLCommand.ExecuteReader();
                int iCounter = 0;
                while(lReader.Read())
                {
                    lReturn += SBase.Utils.SQLGetDouble(lReader[0]);
                    ++iCounter;
                }
                // The guard keeps an empty result at 0 instead of dividing by zero.
                if(iCounter > 0)
                {
                    lReturn = lReturn / iCounter;
                }
                lConn.Close();
            }
            catch(Exception ex)
            {
                lConn.Close();
                throw new Exception("Could not get product unit price", ex);
            }
            return lReturn;
        }

        /// <summary>
        /// Returns the unweighted mean TaxPerc over all goods rows of the product, with 0 for a
        /// negative ID or no rows, as in GetUnitPrice: rows at 15 and 5 give 10.
        /// </summary>
        public static double GetTaxPerc(int pProductID)
        {
            if(pProductID < 0)
            {
                return 0.00;
            }

            double lReturn = 0.00;
            string lSQLString = "";
            System.Data.SqlClient.SqlDataReader lReader;
            System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection();

            lSQLString = "SELECT TaxPerc FROM SdlGoodsOnHand WHERE ProductID=" + pProductID.ToString();

            try
            {
                System.Data.SqlClient.SqlCommand lSQLCommand = new System.Data.SqlClient.SqlCommand(lSQLString, lConn);
                lConn.Open();
                lReader = lSQLCommand.ExecuteReader();
                int iCounter = 0;
                while(lReader.Read())
                {
                    lReturn += SBase.Utils.SQLGetDouble(lReader[0]);
                    ++iCounter;
                }
                if(iCounter > 0)
                {
                    lReturn = lReturn / iCounter;
                }
                lConn.Close();
            }
            catch(Exception ex)
            {
                lConn.Close();
                throw new Exception("Could not get product tax", ex);
            }
            return lReturn;
        }

        /// <summary>
        /// Returns two values: index 0 is the estimated units on hand at pForDate in the area,
        /// index 1 the average cost per unit. The estimate starts from the stock take nearest
        /// pForDate and adjusts it by the movement in between; with no stock take it works from
        /// receipts or from the live balance. A positive pIgnoreScheduleID leaves out stock takes
        /// with that schedule.
        /// </summary>
        public static decimal[] GetStockOnHandForProductForDate(int pProductID, int pStorageAreaID, DateTime pForDate, int pIgnoreScheduleID = -1)
        {
            // new decimal[2] holds two zeros, so invalid input reads as no stock at no cost.
            if (pProductID <= 0)
            {
                return new decimal[2];
            }

            if (pStorageAreaID <= 0)
            {
                return new decimal[2];
            }

            if (pForDate == DateTime.MinValue)
            {
                return new decimal[2];
            }

            System.Data.SqlClient.SqlDataReader lReader;
            System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection();

            decimal lReturn = 0.00M;
            decimal lAvgCostPrice = 0.00M;
            decimal lStockTakeTotalCostPrice = 0.00M;

            Decimal lBeforeUnits = 0.00M;
            DateTime lBeforeStockTakeDate = DateTime.MinValue;

            Decimal lAfterUnits = 0.00M;
            DateTime lAfterStockTakeDate = DateTime.MinValue;

            Decimal lMovementForPeriod = 0.00M;
            bool lIsCloserToBeforeDate = true;

            // The product is fetched up front for the cost-price fallback near the end.
            SdhProduct lProduct = SdhProducts.GetProduct(pProductID);

            try
            {
                //FIRST FIND Qty BEFORE
                string lSQLString = "SELECT TOP 1 UnitsRecorded,StockTakeDateTime "
                                    + "FROM SdlStockTake WHERE StockTakeDateTime<=@DayEndDate AND StorageAreaID=" + pStorageAreaID.ToString() + " AND ProductID=" + pProductID.ToString()
                                    + (pIgnoreScheduleID > 0 ? " AND ScheduleID<>" + pIgnoreScheduleID.ToString() : "")
                                    +" ORDER BY StockTakeDateTime DESC";

                // The before query takes the latest stock take at or before pForDate; @DayEndDate
                // carries the time of pForDate, so a stock take later that same day does not match
                // it.
                lConn.Open();
                System.Data.SqlClient.SqlCommand cmdSel = new System.Data.SqlClient.SqlCommand(lSQLString, lConn);
                cmdSel.Parameters.Add("@DayEndDate", System.Data.SqlDbType.DateTime).Value = pForDate;
                lReader = cmdSel.ExecuteReader();
                // With no row, lBeforeStockTakeDate stays at DateTime.MinValue, which the code
                // below treats as the marker for no stock take found.
                if (lReader.Read())
                {
                    lBeforeUnits = SBase.Utils.SQLGetDecimal(lReader, 0);
                    lBeforeStockTakeDate = SBase.Utils.SQLGetDateTime(lReader, 1);
                }
                lReader.Close();
                //END Qty BEFORE

                //SECOND FIND Qty AFTER
                if (lBeforeStockTakeDate.Date != pForDate.Date)
                {
                    // Matches stock takes at or after pForDate and keeps the descending sort of
                    // the before query, so of all those rows the latest one is read.
                    lSQLString = "SELECT TOP 1 UnitsRecorded,StockTakeDateTime "
                                + "FROM SdlStockTake WHERE StockTakeDateTime>=@DayEndDate AND StorageAreaID=" + pStorageAreaID.ToString() + " AND ProductID=" + pProductID.ToString()
                                + (pIgnoreScheduleID > 0 ? " AND ScheduleID<>" + pIgnoreScheduleID.ToString() : "")
                                    + " ORDER BY StockTakeDateTime DESC";

                    // The first reader is closed but the connection is left open, so this check
                    // normally finds it already open.
                    if (lConn.State == System.Data.ConnectionState.Closed)
                    {
                        lConn.Open();
                    }

                    cmdSel = new System.Data.SqlClient.SqlCommand(lSQLString, lConn);
                    cmdSel.Parameters.Add("@DayEndDate", System.Data.SqlDbType.DateTime).Value = pForDate;
                    lReader = cmdSel.ExecuteReader();
                    if (lReader.Read())
                    {
                        lAfterUnits = SBase.Utils.SQLGetDecimal(lReader, 0);
                        lAfterStockTakeDate = SBase.Utils.SQLGetDateTime(lReader, 1);
                    }
                    lReader.Close();
                }
                //END Qty AFTER

                lConn.Close();

                //CALC STOCK ON HAND FOR DATE - when no stock takes where found before or after specified date
                if (lBeforeStockTakeDate == DateTime.MinValue && lAfterStockTakeDate == DateTime.MinValue)
                {
                    // Reached only when neither query returned a row.
                    decimal lGRVTotal = 0.00M;

                    // With a schedule to ignore, stock is rebuilt from history: net receipts up to
                    // pForDate plus the movement from the beginning to one second before pForDate.
                    // The movement call passes true to leave receipts out, since
                    // getSumGRVforProduct has already counted them.
                    if (pIgnoreScheduleID > 0)
                    {
                        // MANAGE STOCK ON HAND 
                        // Live stock on hand = (sum of GRVs) - (sum of sales)

                        //Sum GRVs for product

                        lGRVTotal = getSumGRVforProduct(pProductID, pStorageAreaID, pForDate);
                        // End sum GRVs for product

                        /* Now get sum of sales and adjust stock on hand */
                        lMovementForPeriod = GetStockMovementForPeriod(pProductID, pStorageAreaID, DateTime.MinValue, pForDate.AddSeconds(-1), true);
                        // End sum of sales

                        if (lGRVTotal == 0.00M)
                        {
                            // With no receipts the movement is used as is, so 12 units sold and
                            // nothing received gives -12.
                            lReturn = lGRVTotal + lMovementForPeriod;
                        }
                        else
                        {
                            // With receipts, the movement is subtracted as a magnitude whatever
                            // its sign: 100 received with a movement of -30 gives 70, and so does
                            // a movement of +30.
                            lReturn = lGRVTotal - Math.Abs(lMovementForPeriod);
                        }
                        // END MANAGE STOCK ON HAND
                    }
                    else
                    {
                        // Without a schedule to ignore, the live balance is the starting point and
                        // the movement from pForDate up to now is backed out.
                        lGRVTotal = getGoodsOnHandForProduct(pProductID, pStorageAreaID);
                        lMovementForPeriod = GetStockMovementForPeriod(pProductID, pStorageAreaID, pForDate, DateTime.Now, false);
                        
                        if (pForDate <= DateTime.Now)
                        {
                            // For a past date the magnitude of the movement is added back: a
                            // current balance of 40 with a movement of -15 since pForDate gives 55
                            // at that date.
                            lReturn = lGRVTotal + Math.Abs(lMovementForPeriod);
                        }
                        else
                        {
                            // For a future date the signed movement over the pForDate-to-now range
                            // is added as is.
                            lReturn = lGRVTotal + lMovementForPeriod;
                        }
                    }
                }
                else
                {
                    // An exact match, time included, between pForDate and either stock take
                    // returns that count unchanged; the before stock take wins when both match.
                    if (lBeforeStockTakeDate == pForDate || lAfterStockTakeDate == pForDate)
                    {
                        lReturn = (lBeforeStockTakeDate == pForDate)
                            ? lBeforeUnits : lAfterUnits;
                    }
                    else
                    {
                        if (lBeforeStockTakeDate != DateTime.MinValue && lAfterStockTakeDate != DateTime.MinValue)
                        {
                            // Ties go to the after stock take. Example: pForDate on day 10, before
                            // on day 7 and after on day 12 gives 3 days against 2, so the after
                            // stock take is used.
                            if ((pForDate - lBeforeStockTakeDate).TotalDays < (lAfterStockTakeDate - pForDate).TotalDays)
                            {
                                lIsCloserToBeforeDate = true;
                            }
                            else
                            {
                                lIsCloserToBeforeDate = false;
                            }
                        }
                        else
                        {
                            // With only one stock take found, that one becomes the anchor.
                            if (lBeforeStockTakeDate != DateTime.MinValue)
                            {
                                lIsCloserToBeforeDate = true;
                            }
                            else if (lAfterStockTakeDate != DateTime.MinValue)
                            {
                                lIsCloserToBeforeDate = false;
                            }
                        }

                        if (lIsCloserToBeforeDate)
                        {
                            // From the before stock take the movement up to pForDate is added: 50
                            // counted with a movement of -8 gives 42.
                            lMovementForPeriod = GetStockMovementForPeriod(pProductID, pStorageAreaID, lBeforeStockTakeDate, pForDate, false);
                            lReturn = lBeforeUnits + lMovementForPeriod;
                        }
                        else
                        {
                            // From the after stock take the count is walked back by the movement
                            // between pForDate and that stock take.
                            lMovementForPeriod = GetStockMovementForPeriod(pProductID, pStorageAreaID, pForDate, lAfterStockTakeDate, false);

                            // A zero or negative movement after pForDate is not walked back; the
                            // before stock take is used instead, and without one the result is 0.
                            if (lMovementForPeriod <= 0.00M)
                            {
                                if (lBeforeStockTakeDate != DateTime.MinValue)
                                {
                                    lMovementForPeriod = GetStockMovementForPeriod(pProductID, pStorageAreaID, lBeforeStockTakeDate, pForDate, false);
                                    lReturn = lBeforeUnits + lMovementForPeriod;
                                }
                                else
                                {
                                    lReturn = 0;
                                }
                            }
                            else
                            {
                                // A positive movement was added before the after count, so it is
                                // removed: 60 counted after a net +10 gives 50 at pForDate.
                                lReturn = lAfterUnits - lMovementForPeriod;
                            }
                        }
                    }
                }

                // Cost is worked out only for a positive count that SdlCache.IsZero does not treat
                // as zero; otherwise index 1 stays 0.
                if (lReturn > 0 && !SdlCache.IsZero(lReturn))
                {
                    if (lAfterStockTakeDate != DateTime.MinValue)
                    {
                        // The average prefers the net cost of movement between pForDate and the
                        // after stock take, then between the before stock take and pForDate; each
                        // is tried only when the one before gave nothing positive.
                        lStockTakeTotalCostPrice = GetStockMovementTotalCostForPeriod(pProductID, pStorageAreaID, pForDate, lAfterStockTakeDate, false);
                    }
                    if (lStockTakeTotalCostPrice <= 0.00M && lBeforeStockTakeDate != DateTime.MinValue)
                    {
                        lStockTakeTotalCostPrice = GetStockMovementTotalCostForPeriod(pProductID, pStorageAreaID, lBeforeStockTakeDate, pForDate, false);
                    }
                    if (lStockTakeTotalCostPrice <= 0.00M)
                    {

                        decimal lCostPrice = 0.00M;
                        decimal lSellPrice = 0.00M;

                        // When neither period yields a positive cost, the current goods rows of
                        // the area supply it; lSellPrice receives that method's second out value,
                        // the average cost per unit.
                        GetCostPricesForProductInStorageArea(lProduct, pStorageAreaID, out lCostPrice, out lSellPrice);
                        lAvgCostPrice = lSellPrice;
                    }
                    else
                    {
                        // Period cost divided by units: a cost of 300 over 60 units gives an
                        // average of 5.
                        lAvgCostPrice = lStockTakeTotalCostPrice / lReturn;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and then rethrown wrapped.
                lConn.Close();
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Could not calculate stock on hand for date", ex);
            }

            return new decimal[] { lReturn, lAvgCostPrice };
        }

        /// <summary>
        /// The result is the net units (received - returned) of all receipts at or before
        /// pForDate, or 0 when there are none.
        /// </summary>
        private static decimal getSumGRVforProduct(int pProductID, int pStorageAreaID, DateTime pForDate)
        {
            decimal lSumGRV = 0.00M;

            // Each detail line contributes its received less returned units, rounded to two
            // decimals by the CONVERT; the date column is returned, but only column 0 is summed.
            string lSql = @"SELECT CONVERT(DECIMAL(18, 2), (D.TotUnitsReceived - D.NumUnitsReturned)), H.DateTimeReceived "
                    + "FROM SdlGoodsReceivedDetail D "
                    + "INNER JOIN SdlGoodsReceivedHeader H ON "
                        + "H.DateTimeReceived >= @FromDate AND H.DateTimeReceived <= @ToDate "
                        + "AND H.OrderNumber = D.OrderNumber "
                        + "AND D.ProductID = @ProductID"
                        + (pStorageAreaID > 0 ? " AND H.StorageAreaID = @StorageAreaID" : "") + " "
                    + "ORDER BY H.DateTimeReceived DESC";


            // Create connection predefined so we can close it after all cursors are closed
            using (System.Data.SqlClient.SqlConnection lConnection = SBase.Utils.newConnection())
            {
                lConnection.Open();

                using (System.Data.SqlClient.SqlCommand lCommand = new System.Data.SqlClient.SqlCommand(lSql, lConnection))
                {
                    // SqlDateTime.MinValue as the lower bound leaves the range open at the start,
                    // so every receipt up to pForDate counts.
                    lCommand.Parameters.Add("@FromDate", System.Data.SqlDbType.DateTime).Value = System.Data.SqlTypes.SqlDateTime.MinValue;
                    lCommand.Parameters.Add("@ToDate", System.Data.SqlDbType.DateTime).Value = pForDate;
                    lCommand.Parameters.Add("@ProductID", System.Data.SqlDbType.Int).Value = pProductID;

                    // @StorageAreaID is added only when the SQL above contains its filter; a
                    // non-positive area sums receipts across all areas.
                    if (pStorageAreaID > 0)
                    {
                        lCommand.Parameters.Add("@StorageAreaID", System.Data.SqlDbType.Int).Value = pStorageAreaID;
                    }

                    using (System.Data.SqlClient.SqlDataReader lReader = lCommand.ExecuteReader())
                    {
                        if (lReader.HasRows)
                        {
                            while (lReader.Read())
                            {
                                lSumGRV += SBase.Utils.SQLGetDecimal(lReader, 0);
                            }
                        }
                    }
                }
            }

            return lSumGRV;
        }

        /// <summary>
        /// Passing -1 for product and area drops both filters, so this reports whether the unit
        /// movement of all products in all areas nets to non-zero in the period. Movements that
        /// cancel out, such as 10 received and 10 sold, give false.
        /// </summary>
        public static bool IsStockMovementForPeriod(DateTime pFromDate, DateTime pToDate, bool pExcludeGRVs = false)
        {
            return getStockMovementForPeriod(-1, -1, pFromDate, pToDate, pExcludeGRVs)[0] != 0;
        }

        /// <summary>
        /// Returns index 0, the net units, of getStockMovementForPeriod.
        /// </summary>
        public static decimal GetStockMovementForPeriod(int pProductID, int pStorageAreaID, DateTime pFromDate, DateTime pToDate, bool pExcludeGRVs = false)
        {
            return getStockMovementForPeriod(pProductID, pStorageAreaID, pFromDate, pToDate, pExcludeGRVs)[0];
        }

        /// <summary>
        /// Returns index 1, the net cost, of the same calculation, so each call runs the full query
        /// batch again.
        /// </summary>
        public static decimal GetStockMovementTotalCostForPeriod(int pProductID, int pStorageAreaID, DateTime pFromDate, DateTime pToDate, bool pExcludeGRVs = false)
        {
            return getStockMovementForPeriod(pProductID, pStorageAreaID, pFromDate, pToDate, pExcludeGRVs)[1];
        }

        /// <summary>
        /// Builds one batch of ten SELECT statements, reads the result sets in order, optionally
        /// adds receipts from a second query, and returns net units moved in index 0 and net cost
        /// in index 1. Most sets use an exclusive start date and an inclusive end date.
        /// Non-positive product or area IDs drop the matching filters.
        /// </summary>
        private static decimal[] getStockMovementForPeriod(int pProductID, int pStorageAreaID, DateTime pFromDate, DateTime pToDate, bool pExcludeGRVs)
        {
            decimal lReturnUnits = 0.00M;
            decimal lReturnCost = 0.00M;

            try
            {
                string lSql;
                //Sold
                decimal lTotalSold = 0.00M;
                decimal lTotalUnitsSold = 0.00M;

                decimal lTotalSoldRecipe = 0.00M;

                decimal lTotalSoldCancel = 0.00M;
                decimal lTotalUnitsSoldCancel = 0.00M;

                //Stock Loss
                decimal lStockLoss = 0.00M;

                //Issued Stock
                decimal lIssuedStock = 0.00M;
                decimal lIssuedStockUnits = 0.00M;

                //Stock Transfer
                decimal lStockTransferFrom = 0.00M;
                decimal lStockTransferTo = 0.00M;

                decimal lStockTransferFromUnits = 0.00M;
                decimal lStockTransferToUnits = 0.00M;

                //GRVs
                decimal lSumGRV = 0.00M;
                decimal lSumGRVUnits = 0.00M;

                SdhProduct lSelectedProduct = null;

                // Converts sale units to stored small units: 1000 or 1000000 for bulk types 1 and
                // 2, SalesQuantity for non-bulk products, and 0 when no product is given or a bulk
                // product has another type.
                decimal lMeasureConversionUnits = 0.00M;

                if (pProductID > 0)
                {
                    lSelectedProduct = SdhProducts.GetProduct(pProductID);

                    if (lSelectedProduct != null && lSelectedProduct.ProductID > 0)
                    {
                        lMeasureConversionUnits = 0.00M;

                        if (lSelectedProduct.IsBulkProduct)
                        {
                            if (lSelectedProduct.MeasurementTypeID == 1)
                            {
                                lMeasureConversionUnits = 1000.0M;
                            }
                            else if (lSelectedProduct.MeasurementTypeID == 2)
                            {
                                lMeasureConversionUnits = 1000000.0M;
                            }
                        }
                        else
                        {
                            lMeasureConversionUnits = lSelectedProduct.SalesQuantity;
                        }
                    }
                }

                // SALES CALCLULATIONS - START

                lSql = @" SELECT SdTransactions.ProductID,SdTransactions.DateCreated,ISNULL(CONVERT(DECIMAL(18, 2), SUM(SdTransactions.Quantity)), 0) AS SoldUnits,SUM(ISNULL(SdTransactions.CostPrice, 0)) AS CostPrice "
                    + "FROM SdTransactions "
                    + "WHERE SdTransactions.TransactionID IN ( "
                    + "(SELECT TransactionID FROM SdTransactions WHERE "
                    + "SdTransactions.StockUpdated = " + SBase.Utils.SQLBoolean(true) + " AND SdTransactions.PosTabID IS NOT NULL AND "
                    + "SdTransactions.DateCreated > @FromDate AND SdTransactions.DateCreated <= @ToDate AND SdTransactions.Cancel_TransactionID IS NULL "
                    + "AND SdTransactions.ProductID IN (SELECT RP.ProductID FROM SdlProducts RP WHERE RP.IsRecipe="+ SBase.Utils.SQLBoolean(true)
                    + (pProductID > 0 ? " AND RP.ProductID IN (SELECT RPQ.RecipeID FROM SdlRecipeProductsQty RPQ WHERE RPQ.ProductID=@ProductID)" : "") + ")"
                    + (pStorageAreaID > 0 ? " AND SdTransactions.StorageAreaID = @StorageAreaID" : "") + ")) "
                    + "GROUP BY SdTransactions.ProductID,SdTransactions.DateCreated ";

                // The first two sets count sales of recipe products that use the product, grouped
                // by recipe and sale time; this second one looks for recipes that use the
                // product's small-units product instead. Without a product both sets cover all
                // recipe sales, and the reader skips the second.
                lSql += "SELECT SdTransactions.ProductID,SdTransactions.DateCreated,ISNULL(CONVERT(DECIMAL(18, 2), SUM(SdTransactions.Quantity)), 0) AS SoldUnits,SUM(ISNULL(SdTransactions.CostPrice, 0)) AS CostPrice "
                        + "FROM SdTransactions "
                        + "WHERE SdTransactions.TransactionID IN ( "
                        + "(SELECT TransactionID FROM SdTransactions WHERE "
                        + "SdTransactions.StockUpdated = " + SBase.Utils.SQLBoolean(true) + " AND SdTransactions.PosTabID IS NOT NULL AND "
                        + "SdTransactions.DateCreated > @FromDate AND SdTransactions.DateCreated <= @ToDate AND SdTransactions.Cancel_TransactionID IS NULL "
                        + "AND SdTransactions.ProductID IN (SELECT RP.ProductID FROM SdlProducts RP WHERE RP.IsRecipe=" + SBase.Utils.SQLBoolean(true)
                        + (pProductID > 0 ? " AND RP.ProductID IN (SELECT RPQ.RecipeID FROM SdlRecipeProductsQty RPQ WHERE RPQ.ProductID=@SmallerUnitProductID)" : "") + ")"
                        + (pStorageAreaID > 0 ? " AND SdTransactions.StorageAreaID = @StorageAreaID" : "") + ")) "
                        + "GROUP BY SdTransactions.ProductID,SdTransactions.DateCreated ";

                // Sets three and four repeat the recipe lookup for cancelled sales that have a
                // stock-loss row for the same product and area within the period.
                lSql += "SELECT SdTransactions.ProductID,SdTransactions.DateCreated,ISNULL(CONVERT(DECIMAL(18, 2), SUM(SdTransactions.Quantity)), 0) AS SoldUnits,SUM(ISNULL(SdTransactions.CostPrice, 0)) AS CostPrice "
                    + "FROM SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NOT NULL AND "
                    + "SdTransactions.DateCreated > @FromDate AND SdTransactions.DateCreated <= @ToDate AND "
                    + "SdTransactions.TransactionID IN (SELECT SL.TransactionID FROM SdlStockLoss SL WHERE SL.StorageAreaID = SdTransactions.StorageAreaID "
                    + "AND SL.ProductID = SdTransactions.ProductID AND SL.DateCreated >= @FromDate AND SL.DateCreated <= @ToDate) "
                    + "AND SdTransactions.ProductID IN (SELECT RP.ProductID FROM SdlProducts RP WHERE RP.IsRecipe=" + SBase.Utils.SQLBoolean(true)
                    + (pProductID > 0 ? " AND RP.ProductID IN (SELECT RPQ.RecipeID FROM SdlRecipeProductsQty RPQ WHERE RPQ.ProductID=@ProductID)" : "") + ")"
                    + (pStorageAreaID > 0 ? " AND SdTransactions.StorageAreaID = @StorageAreaID" : "")
                    + " AND SdTransactions.PosTabID IS NOT NULL "
                    + "GROUP BY SdTransactions.ProductID,SdTransactions.DateCreated ";

                lSql += "SELECT SdTransactions.ProductID,SdTransactions.DateCreated,ISNULL(CONVERT(DECIMAL(18, 2), SUM(SdTransactions.Quantity)), 0) AS SoldUnits,SUM(ISNULL(SdTransactions.CostPrice, 0)) AS CostPrice "
                    + "FROM SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NOT NULL AND "
                    + "SdTransactions.DateCreated > @FromDate AND SdTransactions.DateCreated <= @ToDate AND "
                    + "SdTransactions.TransactionID IN (SELECT SL.TransactionID FROM SdlStockLoss SL WHERE SL.StorageAreaID = SdTransactions.StorageAreaID AND "
                    + "SL.ProductID = SdTransactions.ProductID AND SL.DateCreated >= @FromDate AND SL.DateCreated <= @ToDate) "
                    + "AND SdTransactions.ProductID IN (SELECT RP.ProductID FROM SdlProducts RP WHERE RP.IsRecipe=" + SBase.Utils.SQLBoolean(true) 
                    + (pProductID > 0 ? " AND RP.ProductID IN (SELECT RPQ.RecipeID FROM SdlRecipeProductsQty RPQ WHERE RPQ.ProductID=@SmallerUnitProductID)" : "") + ")"
                    + (pStorageAreaID > 0 ? " AND SdTransactions.StorageAreaID = @StorageAreaID" : "")
                    + " AND SdTransactions.PosTabID IS NOT NULL "
                    + "GROUP BY SdTransactions.ProductID,SdTransactions.DateCreated ";

                // Set five sums direct sales of the product that are stock-updated, attached to a
                // POS tab and not cancelled; set six does the same for the small-units product.
                // Set seven then sums stock loss per transaction and set eight issued stock.
                lSql += "SELECT ISNULL(CONVERT(DECIMAL(18, 2), SUM(SdTransactions.Quantity)), 0) AS SoldUnits,SUM(ISNULL(SdTransactions.CostPrice, 0)) AS CostPrice "
                    + "FROM SdTransactions WHERE SdTransactions.StockUpdated = " + SBase.Utils.SQLBoolean(true) + " AND SdTransactions.PosTabID IS NOT NULL AND "
                    + "SdTransactions.DateCreated > @FromDate AND SdTransactions.DateCreated <= @ToDate AND SdTransactions.Cancel_TransactionID IS NULL "
                    + (pProductID > 0 ? " AND SdTransactions.ProductID = @ProductID" : "")
                    + (pStorageAreaID > 0 ? " AND SdTransactions.StorageAreaID = @StorageAreaID" : "") + " ";

                lSql += "SELECT ISNULL(CONVERT(DECIMAL(18, 2), SUM(SdTransactions.Quantity)), 0) AS SoldUnits,SUM(ISNULL(SdTransactions.CostPrice, 0)) AS CostPrice "
                    + "FROM SdTransactions WHERE SdTransactions.StockUpdated = " + SBase.Utils.SQLBoolean(true) + " AND SdTransactions.PosTabID IS NOT NULL AND "
                    + "SdTransactions.DateCreated > @FromDate AND SdTransactions.DateCreated <= @ToDate AND SdTransactions.Cancel_TransactionID IS NULL "
                    + (pProductID > 0 ? " AND SdTransactions.ProductID = @SmallerUnitProductID" : "")
                    + (pStorageAreaID > 0 ? " AND SdTransactions.StorageAreaID = @StorageAreaID" : "") + " ";

                //StockLoss

                lSql += "SELECT ISNULL(SUM(SdlStockLoss.Quantity), 0) AS StockLossUnits,(SELECT SUM(ISNULL(SdTransactions.CostPrice, 0)) FROM SdTransactions WHERE SdTransactions.TransactionID=SdlStockLoss.TransactionID) AS CostPrice "
                    + "FROM SdlStockLoss WHERE SdlStockLoss.DateCreated > @FromDate AND SdlStockLoss.DateCreated <= @ToDate "
                    + (pProductID > 0 ? " AND SdlStockLoss.ProductID = @ProductID" : "")
                    + (pStorageAreaID > 0 ? " AND SdlStockLoss.StorageAreaID = @StorageAreaID" : "") + " "
                    + "GROUP BY SdlStockLoss.TransactionID ";

                //IssuedStock
                lSql += "SELECT ISNULL(CONVERT(DECIMAL(18, 2), SUM(SdlIssuedStock.Quantity)), 0) AS IssuedStockUnits, SUM(ISNULL(SdlIssuedStock.CostPrice, 0)) AS CostPrice "
                    + "FROM SdlIssuedStock WHERE SdlIssuedStock.DateIssued > @FromDate AND SdlIssuedStock.DateIssued <= @ToDate"
                    + (pProductID > 0 ? " AND SdlIssuedStock.ProductID = @ProductID" : "")
                    + (pStorageAreaID > 0 ? " AND SdlIssuedStock.StorageAreaID = @StorageAreaID" : "") + " ";

                //StockTransfer
                lSql += "SELECT ISNULL(SUM(STFrom.Units), 0) AS StockTransferFromUnits,(SELECT SUM(SdlGoodsOnHand.UnitPrice * SdlGoodsOnHand.BalanceAvail) FROM SdlGoodsOnHand WHERE SdlGoodsOnHand.StockTransferID=STFrom.StockTransferID) AS CostPrice "
                    + "FROM SdlStockTransfer STFrom WHERE STFrom.TransferDate > @FromDate AND STFrom.TransferDate <= @ToDate"
                    + (pProductID > 0 ? " AND STFrom.ProductID = @ProductID" : "")
                    + (pStorageAreaID > 0 ? " AND STFrom.FromStorageAreaID = @StorageAreaID" : "")
                    + " GROUP BY STFrom.StockTransferID ";

                // The last two sets sum transfers out of and into the area, one row per transfer.
                // Both take their cost from the goods rows stamped with that StockTransferID, as
                // UnitPrice times BalanceAvail at the time of the query.
                lSql += "SELECT ISNULL(SUM(STTo.Units), 0) AS StockTransferToUnits,(SELECT SUM(SdlGoodsOnHand.UnitPrice * SdlGoodsOnHand.BalanceAvail) FROM SdlGoodsOnHand WHERE SdlGoodsOnHand.StockTransferID=STTo.StockTransferID) AS CostPrice "
                    + "FROM SdlStockTransfer STTo WHERE STTo.TransferDate > @FromDate AND STTo.TransferDate <= @ToDate"
                    + (pProductID > 0 ? " AND STTo.ProductID = @ProductID" : "")
                    + (pStorageAreaID > 0 ? " AND STTo.ToStorageAreaID = @StorageAreaID" : "")
                    + " GROUP BY STTo.StockTransferID ";

                // Create connection predefined so we can close it after all cursors are closed
                using (System.Data.SqlClient.SqlConnection lConnection = SBase.Utils.newConnection())
                {
                    lConnection.Open();

                    using (System.Data.SqlClient.SqlCommand lCommand = new System.Data.SqlClient.SqlCommand(lSql, lConnection))
                    {
                        lCommand.CommandTimeout = 0;
                        lCommand.Parameters.Add("@FromDate", System.Data.SqlDbType.DateTime).Value = (pFromDate == DateTime.MinValue ? System.Data.SqlTypes.SqlDateTime.MinValue : (System.Data.SqlTypes.SqlDateTime)pFromDate);
                        lCommand.Parameters.Add("@ToDate", System.Data.SqlDbType.DateTime).Value = pToDate;

                        if (pProductID > 0)
                        {
                            lCommand.Parameters.Add("@ProductID", System.Data.SqlDbType.Int).Value = pProductID;
                            // @SmallerUnitProductID is bound only when the product lookup above
                            // returned a product with a positive ID.
                            if (lSelectedProduct != null && lSelectedProduct.ProductID > 0)
                            {
                                lCommand.Parameters.Add("@SmallerUnitProductID", System.Data.SqlDbType.Int).Value = lSelectedProduct.SmallUnitsProductID;
                            }
                        }

                        if (pStorageAreaID > 0)
                        {
                            lCommand.Parameters.Add("@StorageAreaID", System.Data.SqlDbType.Int).Value = pStorageAreaID;
                        }

                        // The batch is read strictly in statement order: the first result set is
                        // current as soon as ExecuteReader returns, and each NextResult advances
                        // by one statement.
                        using (System.Data.SqlClient.SqlDataReader lReader = lCommand.ExecuteReader())
                        {
                            if (lReader.HasRows)
                            {
                                while (lReader.Read())
                                {
                                    int lProdID_Sum = SBase.Utils.SQLGetId(lReader, 0);
                                    DateTime lDate = SBase.Utils.SQLGetDateTime(lReader, 1);
                                    decimal lSold_Sum = SBase.Utils.SQLGetDecimal(lReader, 2);
                                    decimal lSoldCost_Sum = SBase.Utils.SQLGetDecimal(lReader, 3);

                                    // Each recipe sale becomes product units through the quantity
                                    // Recipes.GetRecipeProductQty returns for that recipe, product
                                    // and sale date: 4 sold of a recipe holding 0.5 adds 2. With
                                    // no product filter and no quantity, the raw sold count is
                                    // used.
                                    decimal lRecipeProductQty_Sum = Recipes.GetRecipeProductQty(lProdID_Sum, pProductID, lDate);

                                    if (lRecipeProductQty_Sum <= 0.00M && pProductID <= 0)
                                    {
                                        lTotalSoldRecipe += lSold_Sum;
                                    }
                                    else
                                    {
                                        lTotalSoldRecipe += (lRecipeProductQty_Sum * lSold_Sum);
                                    }

                                    // lTotalUnitsSold gathers the cost column of the sales sets,
                                    // not a unit count.
                                    lTotalUnitsSold += lSoldCost_Sum;
                                }
                            }

                            if (lReader.NextResult())
                            {
                                // Rows of the small-units recipe set count only when the product
                                // has a small-units product; otherwise the set is passed over
                                // unread.
                                if (lSelectedProduct != null && lSelectedProduct.ProductID > 0 && lSelectedProduct.SmallUnitsProductID > 0)
                                {
                                    if (lReader.HasRows)
                                    {
                                        while (lReader.Read())
                                        {
                                            int lProdID_SumRecipe = SBase.Utils.SQLGetId(lReader, 0);
                                            DateTime lDate = SBase.Utils.SQLGetDateTime(lReader, 1);
                                            decimal lSold_SumRecipe = SBase.Utils.SQLGetDecimal(lReader, 2);
                                            decimal lSoldCost_SumRecipe = SBase.Utils.SQLGetDecimal(lReader, 3);

                                            decimal lRecipeProductQty_SumRecipe = Recipes.GetRecipeProductQty(lProdID_SumRecipe, lSelectedProduct.SmallUnitsProductID, lDate);

                                            lTotalSoldRecipe += (lRecipeProductQty_SumRecipe * lSold_SumRecipe);
                                            lTotalUnitsSold += lSoldCost_SumRecipe;
                                        }
                                    }
                                }
                            }

                            if (lReader.NextResult())
                            {
                                if (lReader.HasRows)
                                {
                                    while (lReader.Read())
                                    {
                                        int lProdID_SumCancel = SBase.Utils.SQLGetId(lReader, 0);
                                        DateTime lDate = SBase.Utils.SQLGetDateTime(lReader, 1);
                                        decimal lCancelSold_SumCancel = SBase.Utils.SQLGetDecimal(lReader, 2);
                                        decimal lCancelSoldCost_SumCancel = SBase.Utils.SQLGetDecimal(lReader, 3);

                                        decimal lRecipeProductQty_SumCancel = Recipes.GetRecipeProductQty(lProdID_SumCancel, pProductID, lDate);

                                        // Cancelled recipe sales follow the same quantity rule as
                                        // set one and add to the cancel totals that later join
                                        // stock loss.
                                        if (lRecipeProductQty_SumCancel <= 0.00M && pProductID <= 0)
                                        {
                                            lTotalSoldCancel += lCancelSold_SumCancel;
                                        }
                                        else
                                        {
                                            lTotalSoldCancel += (lRecipeProductQty_SumCancel * lCancelSold_SumCancel);
                                        }
                                        lTotalUnitsSoldCancel += lCancelSoldCost_SumCancel;
                                    }
                                }
                            }
                            if (lReader.NextResult())
                            {
                                if (lSelectedProduct != null && lSelectedProduct.ProductID > 0 && lSelectedProduct.SmallUnitsProductID > 0)
                                {
                                    if (lReader.HasRows)
                                    {
                                        while (lReader.Read())
                                        {
                                            int lProdID_SumCancelRecipe = SBase.Utils.SQLGetId(lReader, 0);
                                            DateTime lDate = SBase.Utils.SQLGetDateTime(lReader, 1);
                                            decimal lCancelSold_SumCancelRecipe = SBase.Utils.SQLGetDecimal(lReader, 2);
                                            decimal lCancelSoldCost_SumCancelRecipe = SBase.Utils.SQLGetDecimal(lReader, 3);

                                            decimal lRecipeProductQty_SumCancelRecipe = Recipes.GetRecipeProductQty(lProdID_SumCancelRecipe, lSelectedProduct.SmallUnitsProductID, lDate);

                                            lTotalSoldCancel += (lRecipeProductQty_SumCancelRecipe * lCancelSold_SumCancelRecipe);
                                            lTotalUnitsSoldCancel += lCancelSoldCost_SumCancelRecipe;
                                        }
                                    }
                                }
                            }
                            // lUnitsCount grows after each remaining result set, even an empty
                            // one, so the case number matches the statement position: 0 direct
                            // sales, 1 small-units sales, 2 stock loss, 3 issued stock, 4
                            // transfers out, 5 transfers in. Adding, removing or reordering a
                            // statement above shifts every mapping.
                            int lUnitsCount = 0;
                            while (lReader.NextResult())
                            {
                                if (lReader.HasRows)
                                {
                                    while (lReader.Read())
                                    {
                                        decimal lUnits = SBase.Utils.SQLGetDecimal(lReader, 0);
                                        decimal lCostPrice = SBase.Utils.SQLGetDecimal(lReader, 1);
                                        switch (lUnitsCount)
                                        {
                                            case 0:
                                                lTotalSold += lUnits;
                                                lTotalUnitsSold += lCostPrice;
                                                break;
                                            case 1:
                                                // Small-units sales count only when the product has
                                                // a small-units product.
                                                if (lSelectedProduct != null && lSelectedProduct.SmallUnitsProductID > 0)
                                                {
                                                    decimal lUnitsRecipe = lUnits;

                                                    SdhProduct lProductRecipe = SdhProducts.GetProduct(lSelectedProduct.SmallUnitsProductID);
                                                    if (lProductRecipe != null && lProductRecipe.ProductID > 0 && lMeasureConversionUnits > 0)
                                                    {
                                                        // Small-unit sales are scaled into the product's
                                                        // sale units by the small product's SalesQuantity
                                                        // over the conversion factor: 250 over 1000 with 8
                                                        // sold adds 2.
                                                        lUnitsRecipe = ((lProductRecipe.SalesQuantity / lMeasureConversionUnits) * lUnitsRecipe);
                                                    }
                                                    lTotalSold += lUnitsRecipe;
                                                    lTotalUnitsSold += lCostPrice;
                                                }
                                                break;
                                            // Stock-loss cost joins the cancel cost total, so
                                            // lTotalUnitsSoldCancel holds both.
                                            case 2:
                                                lStockLoss += lUnits;
                                                lTotalUnitsSoldCancel += lCostPrice;
                                                break;
                                            case 3:
                                                lIssuedStock += lUnits;
                                                lIssuedStockUnits += lCostPrice;
                                                break;
                                            case 4:
                                                lStockTransferFrom += lUnits;
                                                lStockTransferFromUnits += lCostPrice;
                                                break;
                                            case 5:
                                                lStockTransferTo += lUnits;
                                                lStockTransferToUnits += lCostPrice;
                                                break;
                                        }
                                    }
                                }
                                lUnitsCount++;
                            }

                        }
                    }
                }

                // If this is partof stock on hand function, exclude GRVs because they are dealt with else where
                if (!pExcludeGRVs)
                {
                    //Sum GRVs for product
                    lSql = @"SELECT CONVERT(DECIMAL(18, 2), (D.TotUnitsReceived - D.NumUnitsReturned)),CONVERT(DECIMAL(18, 2), SUM((D.TotUnitsReceived - D.NumUnitsReturned) * D.UnitPrice)) AS CostPrice "
                    + "FROM SdlGoodsReceivedDetail D "
                    + "INNER JOIN SdlGoodsReceivedHeader H ON "
                        + "H.DateTimeReceived >= @FromDate AND H.DateTimeReceived <= @ToDate "
                        + "AND H.OrderNumber = D.OrderNumber"
                        + (pProductID > 0 ? " AND D.ProductID = @ProductID" : "")
                        + (pStorageAreaID > 0 ? " AND H.StorageAreaID = @StorageAreaID" : "")
                        + " AND H.OrderNumber NOT LIKE 'LORDALIA VARIANCE%' "
                        + "GROUP BY D.TotUnitsReceived,D.NumUnitsReturned,H.DateTimeReceived "
                    + "ORDER BY H.DateTimeReceived DESC";

                    // Unless excluded, receipts are summed in a separate query; orders whose
                    // number matches the LIKE pattern above are left out, and each detail line
                    // adds its received less returned units and their value at its UnitPrice.
                    using (System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection())
                    {
                        lConn.Open();

                        using (System.Data.SqlClient.SqlCommand lCom = new System.Data.SqlClient.SqlCommand(lSql, lConn))
                        {
                            lCom.CommandTimeout = 0;
                            // Here pFromDate is bound as given and the lower bound is inclusive,
                            // unlike the batch above.
                            lCom.Parameters.Add("@FromDate", System.Data.SqlDbType.DateTime).Value = pFromDate;
                            lCom.Parameters.Add("@ToDate", System.Data.SqlDbType.DateTime).Value = pToDate;

                            if (pProductID > 0)
                            {
                                lCom.Parameters.Add("@ProductID", System.Data.SqlDbType.Int).Value = pProductID;
                            }

                            if (pStorageAreaID > 0)
                            {
                                lCom.Parameters.Add("@StorageAreaID", System.Data.SqlDbType.Int).Value = pStorageAreaID;
                            }

                            using (System.Data.SqlClient.SqlDataReader lReader = lCom.ExecuteReader())
                            {
                                if (lReader.HasRows)
                                {
                                    while (lReader.Read())
                                    {
                                        lSumGRV += SBase.Utils.SQLGetDecimal(lReader, 0);
                                        lSumGRVUnits += SBase.Utils.SQLGetDecimal(lReader, 1);
                                    }
                                }
                            }
                        }
                    }

                    //End sum GRVs for product
                }

                if (pProductID > 0)
                {
                    SdhProduct lTempProduct = SdhProducts.GetProduct(pProductID);

                    // A small product is measured through its master product for the issued-stock
                    // conversion; one without a master raises an exception that the catch below
                    // logs and wraps.
                    if (lTempProduct.IsSmallProduct)
                    {
                        if (lTempProduct.MasterProductID > 0)
                        {
                            lTempProduct = SdhProducts.GetProduct(lTempProduct.MasterProductID);
                        }
                        else
                        {
                            throw new Exception("Master product not linked for product - " + lTempProduct.Name + " - " + lTempProduct.Description);
                        }
                    }

                    // Direct sales and their cost are scaled to small units together, with a
                    // factor of 0 counting as 1: 4 sold of a product with SalesQuantity 6 becomes
                    // 24. Recipe quantities are added after this step and are not scaled.
                    if (lTotalSold > 0)
                    {
                        lTotalSold *= ((lMeasureConversionUnits > 0) ? lMeasureConversionUnits : 1);
                        lTotalUnitsSold *= ((lMeasureConversionUnits > 0) ? lMeasureConversionUnits : 1);
                    }

                    lTotalSold += lTotalSoldRecipe;

                    // Stock loss is scaled the same way before cancelled recipe sales are added to
                    // it.
                    if (lStockLoss > 0)
                    {
                        lStockLoss *= ((lMeasureConversionUnits > 0) ? lMeasureConversionUnits : 1);
                    }

                    lStockLoss += lTotalSoldCancel;

                    // Issued stock is multiplied by the AmountInML or AmountInMG of the cached
                    // volume or weight whose ID matches the product's MeasurementID; with no match
                    // it stays unscaled.
                    if (lIssuedStock > 0)
                    {
                        if (lTempProduct.MeasurementTypeID == 1)
                        {
                            //VOLUMES  
                            foreach (ProductVolume lProductVolume in SdlCache.ProductVolumes)
                            {
                                if (lProductVolume.VolumeID == lTempProduct.MeasurementID)
                                {
                                    lIssuedStock *= Convert.ToDecimal(lProductVolume.AmountInML);
                                    break;
                                }
                            }
                        }
                        else if (lTempProduct.MeasurementTypeID == 2)
                        {
                            //WEIGHTS
                            foreach (ProductWeight lProductWeight in SdlCache.ProductWeights)
                            {
                                if (lProductWeight.WeightID == lTempProduct.MeasurementID)
                                {
                                    lIssuedStock *= Convert.ToDecimal(lProductWeight.AmountInMG);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Net units are inflows less the magnitude of all outflows: 10 transferred in and
                // 100 received, against 30 sold, 5 lost and 15 transferred out, gives 110 - 50 =
                // 60.
                lReturnUnits = lStockTransferTo + lSumGRV - Math.Abs(lTotalSold + lStockLoss + lIssuedStock + lStockTransferFrom);
                // Net cost is built the same way from the cost totals, with lSumGRVUnits holding
                // the value of the receipts.
                lReturnCost = lStockTransferToUnits + lSumGRVUnits - Math.Abs(lTotalUnitsSold + lTotalUnitsSoldCancel + lIssuedStockUnits + lStockTransferFromUnits);
            }
            catch(Exception ex)
            {
                // Errors are logged and rethrown wrapped, so callers never get a partial result.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Could not calculate stock movement", ex);
            }

            return new decimal[] { lReturnUnits, lReturnCost };
        }

        /// <summary>
        /// Delegates to SdhProducts: a positive area asks for that area's current balance, anything
        /// else for the balance across all areas.
        /// </summary>
        public static decimal getGoodsOnHandForProduct(int pProductID, int pStorageAreaID)
        {
            decimal lReturn = 0.00M;
            
            if (pStorageAreaID > 0)
            {
                lReturn = SdhProducts.GetCurrentBalanceInStorageArea(pProductID, pStorageAreaID);
            }
            else
            {
                lReturn = SdhProducts.GetCurrentBalanceInAllStorageAreas(pProductID);
            }
            
            return lReturn;
        }

        /// <summary>
        /// Returns the lowest GoodsID of the product in the area that still has a positive balance,
        /// or -1 when there is none. A non-empty pOrderNumber narrows the search to that order and
        /// is passed as a parameter.
        /// </summary>
        public static int GetFirstInGoodsID(int pProductID, int pOldStorageAreaID, string pOrderNumber = "")
        {
            int lReturn = -1;

            string lSQLString = string.Empty;

            try
            {
                lSQLString = "SELECT TOP 1 GoodsID FROM SdlGoodsOnHand WHERE ProductID=" 
                                    + pProductID.ToString() 
                                    + " AND StorageAreaID=" + pOldStorageAreaID.ToString()
                                    + (!string.IsNullOrEmpty(pOrderNumber) ? " AND OrderNumber=@OrderNumber" : "")
                                    + " AND BalanceAvail > 0 ORDER BY GoodsID ASC";

                using (System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection())
                {
                    lConn.Open();
                    using (System.Data.SqlClient.SqlCommand lCom = new System.Data.SqlClient.SqlCommand(lSQLString, lConn))
                    {
                        if (!string.IsNullOrEmpty(pOrderNumber))
                        {
                            lCom.Parameters.AddWithValue("@OrderNumber", pOrderNumber);
                        }

                        using (System.Data.SqlClient.SqlDataReader lReader = lCom.ExecuteReader())
                        {
                            if (lReader.HasRows && lReader.Read())
                            {
                                lReturn = SBase.Utils.SQLGetId(lReader, 0);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Error getting First In GoodsID", ex);
            }

            return lReturn;
        }

        /// <summary>
        /// Returns BalanceAvail of one goods row, or 0 when the ID matches no row.
        /// </summary>
        public static decimal GetStockOnHandForGoodsID(int pGoodsID)
        {
            decimal lReturn = 0.00M;

            string lSQLString = string.Empty;

            try
            {
                lSQLString = "SELECT BalanceAvail FROM SdlGoodsOnHand WHERE GoodsID=" + pGoodsID.ToString();

                using (System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection())
                {
                    lConn.Open();
                    using (System.Data.SqlClient.SqlCommand lCom = new System.Data.SqlClient.SqlCommand(lSQLString, lConn))
                    {
                        using (System.Data.SqlClient.SqlDataReader lReader = lCom.ExecuteReader())
                        {
                            if (lReader.HasRows && lReader.Read())
                            {
                                lReturn = SBase.Utils.SQLGetDecimal(lReader, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Error getting Stock On Hand For GoodsID", ex);
            }

            return lReturn;
        }

        /// <summary>
        /// Maps each requested product ID to its total and average cost in the area. Products
        /// missing from SdlCache.Products get zero entries, and an ID listed twice makes
        /// Dictionary.Add throw ArgumentException. The default area of -1 goes unchanged into the
        /// area filter.
        /// </summary>
        public static Dictionary<int, Structs.ProductCostPrices> GetCostPricesForProducts(List<int> pProductIDs, int pStorageAreaID = -1)
        {
            Dictionary<int, Structs.ProductCostPrices> lReturn = new Dictionary<int, Structs.ProductCostPrices>();
            decimal lTotalCostPrice = 0.00M;
            decimal lAverageCostPrice = 0.00M;

            foreach (int productID in pProductIDs)
            {
                lTotalCostPrice = 0.00M;
                lAverageCostPrice = 0.00M;
                // The lookup uses the cached product list only, so a product that is not cached is
                // reported with zero costs.
                SdhProduct lProduct = SdlCache.Products.FirstOrDefault(P => P.ProductID == productID);
                if (lProduct != null)
                {
                    // The out values come back as total first, then average.
                    GetCostPricesForProductInStorageArea(lProduct, pStorageAreaID, out lTotalCostPrice, out lAverageCostPrice);
                    lReturn.Add(productID, new Structs.ProductCostPrices 
                    { 
                        ProductID = productID,
                        TotalCostPrice = lTotalCostPrice,
                        AverageCostPrice = lAverageCostPrice
                    });
                }
                else
                {
                    lReturn.Add(productID, new Structs.ProductCostPrices
                    {
                        ProductID = productID,
                        TotalCostPrice = 0.00M,
                        AverageCostPrice = 0.00M
                    });
                }
            }
            return lReturn;
        }

        /// <summary>
        /// Values a product's stock in one area from its non-zero goods rows, lowest GoodsID first.
        /// Balances become sale units, negative rows are carried forward and netted against later
        /// positive rows, and each remaining positive balance is priced at its own UnitPrice.
        /// Example: balances -2, then 5 at 10, then 3 at 12 give 3 at 10 and 3 at 12, a total of 66
        /// and an average of 11.
        /// </summary>
        private static void GetCostPricesForProductInStorageArea(SdhProduct pProduct, int pStorageAreaID, out decimal outTotalCostPrice, out decimal outAverageCostPrice)
        {
            outTotalCostPrice = 0.00M;
            outAverageCostPrice = 0.00M;
            string lSQLString = string.Empty;
            DataSet lDataSet = new DataSet();

            decimal lUnitPrice = 0.00M;
            decimal lDbBalanceAsUnits = 0.00M;
            decimal lTotalUnits = 0.00M;
            decimal lNegativeBalance = 0.00M;
            try
            {
                // WITH (NOLOCK) reads without waiting for other transactions' locks, so balances
                // that are not yet committed can be read.
                lSQLString = "SELECT UnitPrice, BalanceAvail FROM SdlGoodsOnHand WITH (NOLOCK) WHERE ProductID=" + pProduct.ProductID.ToString() + " AND StorageAreaID=" + pStorageAreaID.ToString() + " AND BalanceAvail <> 0 ORDER BY GoodsID ASC";
                using (System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection())
                {
                    lConn.Open();
                    using (System.Data.SqlClient.SqlCommand lCom = new System.Data.SqlClient.SqlCommand(lSQLString, lConn))
                    {
                        using (System.Data.SqlClient.SqlDataAdapter lAdapter = new System.Data.SqlClient.SqlDataAdapter(lCom))
                        {
                            lAdapter.Fill(lDataSet);
                        }
                    }
                }
                if (lDataSet == null && lDataSet.Tables.Count <= 0)
                {
                    return;
                }

                DataTable dt = lDataSet.Tables[0];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // ItemArray[1] is BalanceAvail and ItemArray[0] UnitPrice, following the
                    // column order of the SELECT.
                    lDbBalanceAsUnits = GetDbBalanceAsUnits(pProduct, Convert.ToDecimal(dt.Rows[i].ItemArray[1]));

                    if (lDbBalanceAsUnits < 0.00M)  //negative GOH
                    {
                        lNegativeBalance += lDbBalanceAsUnits;
                    }
                    else
                    {
                        // A positive row first pays off the negative balance carried so far; if it
                        // stays negative, the remainder is carried on and the row adds no cost.
                        lDbBalanceAsUnits -= Math.Abs(lNegativeBalance);
                        lNegativeBalance = 0.00M;

                        if (lDbBalanceAsUnits < 0.00M)
                        {
                            lNegativeBalance = lDbBalanceAsUnits;
                        }
                        else
                        {
                            lTotalUnits += lDbBalanceAsUnits;

                            lUnitPrice = Convert.ToDecimal(dt.Rows[i].ItemArray[0]);

                            outTotalCostPrice += (lUnitPrice * lDbBalanceAsUnits);
                        }
                    }
                }
                // When a negative balance is still carried after the last row, the first-pass
                // totals are kept, every row is added again at one fallback price, and the average
                // is taken as a magnitude.
                if(lNegativeBalance != 0.00M)
                {
                    // The fallback price is the first non-zero UnitPrice among the negative rows,
                    // or the product's CostPrice.
                    lUnitPrice = getLastGoodsOnHandUnitPrice(pProduct, pStorageAreaID);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        lDbBalanceAsUnits = GetDbBalanceAsUnits(pProduct, Convert.ToDecimal(dt.Rows[i].ItemArray[1]));
                        lTotalUnits += lDbBalanceAsUnits;
                        outTotalCostPrice += (lUnitPrice * lDbBalanceAsUnits);
                    }
                    // Absolute values keep the average positive even when negative rows outweigh
                    // the positive ones.
                    lTotalUnits = Math.Abs(lTotalUnits);
                    if (lTotalUnits > 0)
                    {
                        outAverageCostPrice = Math.Abs(outTotalCostPrice / lTotalUnits);
                    }
                    return;
                }
                // With no carried negative, an average is given only when both units and total are
                // positive; otherwise it stays 0.
                if (lTotalUnits > 0 && outTotalCostPrice > 0)
                {
                    outAverageCostPrice = outTotalCostPrice / lTotalUnits;
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Error getting Cost Prices For Product(" + pProduct.ProductID.ToString() + ") In Storage Area(" + pStorageAreaID.ToString() + ")", ex);
            }
        }

        /// <summary>
        /// Returns the UnitPrice of the lowest GoodsID row in the area that has a negative balance
        /// and a non-zero price, falling back to the product's CostPrice when there is no such row.
        /// </summary>
        private static decimal getLastGoodsOnHandUnitPrice(SdhProduct pProduct, int pStorageAreaID)
        {
            string lSQLString = string.Empty;
            try
            {
                lSQLString = "SELECT TOP 1 UnitPrice FROM SdlGoodsOnHand WITH (NOLOCK) WHERE ProductID=" + pProduct.ProductID.ToString() + " AND StorageAreaID=" + pStorageAreaID.ToString() + " AND BalanceAvail < 0 AND UnitPrice != 0 ORDER BY GoodsID ASC";
                using (System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection())
                {
                    using (System.Data.SqlClient.SqlCommand lCom = new System.Data.SqlClient.SqlCommand(lSQLString, lConn))
                    {
                        lConn.Open();
                        using (System.Data.SqlClient.SqlDataReader lReader = lCom.ExecuteReader())
                        {
                            if(lReader != null && lReader.HasRows)
                            {
                                while(lReader.Read())
                                {
                                    // The first row read ends the method, so only one row is ever
                                    // used.
                                    return SBase.Utils.SQLGetDecimal(lReader, 0);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Error getting Last GoodsOnHand UnitPrice For Product(" + pProduct.ProductID.ToString() + ") In Storage Area(" + pStorageAreaID.ToString() + ")", ex);
            }
            return pProduct.CostPrice;
        }

        /// <summary>
        /// Turns a stored small-unit balance back into sale units, the reverse of the scaling in
        /// Save: a type 1 bulk balance of 2500 gives 2.5, type 2 divides by 1000000, and a
        /// non-bulk, non-small product with SalesQuantity 6 turns 18 into 3. Other products keep
        /// the balance unchanged.
        /// </summary>
        public static decimal GetDbBalanceAsUnits(SdhProduct pProduct, decimal pDbBalance)
        {
            if (pProduct.IsBulkProduct)
            {
                if (pProduct.MeasurementTypeID == 1)
                {
                    pDbBalance = pDbBalance / 1000;
                }
                else if (pProduct.MeasurementTypeID == 2)
                {
                    pDbBalance = pDbBalance / 1000000;
                }
            }
            else if (pProduct.SalesQuantity > 0 && !(pProduct.IsSmallProduct))
            {
                pDbBalance = pDbBalance / pProduct.SalesQuantity;
            }
            return pDbBalance;
        }

        /// <summary>
        /// Returns the UnitPrice of a goods row only when it also matches the given product and
        /// area, otherwise 0.
        /// </summary>
        public static decimal GetCostPriceForGoodID(int pGoodsID, int pProductID, int pStorageAreaID)
        {
            decimal lReturn = 0.00M;
            try
            {
                string lSQLString = "SELECT UnitPrice FROM SdlGoodsOnHand WITH (NOLOCK) WHERE GoodsID=" + pGoodsID.ToString() + " AND ProductID=" + pProductID.ToString() + " AND StorageAreaID=" + pStorageAreaID.ToString();
                using (System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection())
                {
                    using (System.Data.SqlClient.SqlCommand lCom = new System.Data.SqlClient.SqlCommand(lSQLString, lConn))
                    {
                        lConn.Open();
                        using (System.Data.SqlClient.SqlDataReader lReader = lCom.ExecuteReader())
                        {
                            if (lReader != null && lReader.HasRows && lReader.Read())
                            {
                                lReturn = SBase.Utils.SQLGetDecimal(lReader,0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Error getting GoodsOnHand UnitPrice For GoodsID(" + pGoodsID.ToString() + ") for Product(" + pProductID.ToString() + ") In Storage Area(" + pStorageAreaID.ToString() + ")", ex);
            }
            return lReturn;
        }

        /// <summary>
        /// True when the area has at least one goods row with a non-zero balance; negative balances
        /// count as stock here.
        /// </summary>
        public static bool StorageAreaHasStock(int pStorageAreaID)
        {
            bool lReturn = false;

            string lSQLString = string.Empty;

            try
            {
                lSQLString = "SELECT COUNT(GoodsID) FROM SdlGoodsOnHand WITH (NOLOCK) WHERE StorageAreaID=" + pStorageAreaID.ToString() + " AND BalanceAvail <> 0";

                using (System.Data.SqlClient.SqlConnection lConn = SBase.Utils.newConnection())
                {
                    lConn.Open();
                    using (System.Data.SqlClient.SqlCommand lCom = new System.Data.SqlClient.SqlCommand(lSQLString, lConn))
                    {
                        using (System.Data.SqlClient.SqlDataReader lReader = lCom.ExecuteReader())
                        {
                            if (lReader.HasRows && lReader.Read())
                            {
                                lReturn = SBase.Utils.SQLGetId(lReader, 0) > 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Error checking if sotrage area has a balance", ex);
            }

            return lReturn;
        }
        #endregion
    }
}
