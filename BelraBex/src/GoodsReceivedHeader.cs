/*
 * Holds the header of one goods-received order and writes it to SdlGoodsReceivedHeader. The header
 * covers order and invoice numbers, supplier, storage area, receiving user, tax, discount and
 * delivery settings. Callers set the properties and then call Save with the number the row was
 * stored under; Save updates or inserts, and if the number changed, changeOrderNumber moves the
 * matching SdlGoodsOnHand and SdlGoodsReceivedDetail rows to the new number. UpdateOrderTotals
 * writes invoice totals separately, and GenerateNewInternalOrderNumber asks a stored procedure for
 * the next internal order number. Every database call opens its own connection and none uses a
 * transaction.
 */
using System;
using System.Globalization;
using SBase;
using System.Data.SqlClient;

namespace BelraBex
{
    public class GoodsReceivedHeader
    {
        private string mOrderNumber = null;
        private string mInvoiceNumber = null;
        /// <summary>
        /// Written to InvoiceTaxPerc.
        /// </summary>
        private double mTaxPercentage = 0.0;
        /// <summary>
        /// Written to DiscountAmount. Whether this amount includes tax is set separately by
        /// mDiscountInclTax.
        /// </summary>
        private double mSupplierDiscount = 0.0;
        private string mVenueAccountNumber = null;
        /// <summary>
        /// Must be set before Save, which reads accountID from it in both branches and
        /// defaultContactID when inserting.
        /// </summary>
        private SdlAccount mSupplier = null;
        private int mStorageAreaID = 0;
        private int mUserID = 0;
        private bool mDiscountInclTax = false;
        private decimal mDeliveryCost = 0.0M;
        /// <summary>
        /// Invoice and delivery amounts default to including tax, while the discount defaults to
        /// excluding it.
        /// </summary>
        private bool mInvoiceInclTax = true;
        private bool mDeliveryInclTax = true;
        private decimal mDeliveryTaxAmount = 0.0M;

        /// <summary>
        /// Stored as DateTimeReceived only when a new header row is inserted. An update leaves the
        /// stored receive date unchanged.
        /// </summary>
        private DateTime mDeliveryDate;

        public bool DeliveryIncludeTax
        {
            set { this.mDeliveryInclTax = value; }
            get { return this.mDeliveryInclTax; }
        }

        public decimal DeliveryTaxAmount
        {
            set { this.mDeliveryTaxAmount = value; }
            get { return this.mDeliveryTaxAmount; }
        }

        public string OrderNumber
        {
            set { this.mOrderNumber = value; }
            get { return this.mOrderNumber; }
        }

        public string InvoiceNumber
        {
            set { this.mInvoiceNumber = value; }
            get { return this.mInvoiceNumber; }
        }

        public double TaxPercentage
        {
            set { this.mTaxPercentage = value; }
            get { return this.mTaxPercentage; }
        }

        public double SupplierDiscount
        {
            set { this.mSupplierDiscount = value; }
            get { return this.mSupplierDiscount; }
        }

        public string VenueAccountNumber
        {
            set { this.mVenueAccountNumber = value; }
            get { return this.mVenueAccountNumber; }
        }

        public SdlAccount Supplier
        {
            set { this.mSupplier = value; }
            get { return this.mSupplier; }
        }

        public int StorageAreaID
        {
            set { this.mStorageAreaID = value; }
            get { return this.mStorageAreaID; }
        }

        public int UserID
        {
            set { this.mUserID = value; }
            get { return this.mUserID; }
        }

        /// <summary>
        /// Determines whether the discount amount includes tax.
        /// </summary>
        public bool DiscountInclTax
        {
            set { this.mDiscountInclTax = value; }
            get { return this.mDiscountInclTax; }
        }

        /// <summary>
        /// Delivery cost
        /// </summary>
        public decimal DeliveryCost
        {
            set { this.mDeliveryCost = value; }
            get { return this.mDeliveryCost; }
        }

        /// <summary>
        /// Determines whether the entire invoice is including tax.
        /// </summary>
        public bool InvoiceInclTax
        {
            get { return this.mInvoiceInclTax; }
            set { this.mInvoiceInclTax = value; }
        }

        public DateTime DeliveryDate
        {
            get { return this.mDeliveryDate; }
            set { this.mDeliveryDate = value; }
        }

        /// <summary>
        /// pOldOrderNumber is the number the header was stored under, so an unchanged header passes
        /// its current number. Returns true when the UPDATE or INSERT affected at least one row.
        /// </summary>
        public bool Save(string pOldOrderNumber)
        {
            bool bRet = false;
            string sSQL;
            SqlConnection c = Utils.newConnection();
            SdlContact _supplier;
            
            // Updates when a row with the old number exists. It also takes the update path when
            // the old and new numbers are equal but no such row exists; then nothing is written
            // and the method returns false. Otherwise a new row is inserted.
            if (Utils.CountRows("SdlGoodsReceivedHeader", "WHERE OrderNumber=" + Utils.SQLString(pOldOrderNumber, false)) > 0 ||
                pOldOrderNumber == this.mOrderNumber)
            {
                // The WHERE clause matches on the old number while SET writes the new one, so a
                // renamed order keeps its row.
                sSQL = "UPDATE SdlGoodsReceivedHeader SET " +
                    "OrderNumber=" + Utils.SQLString(this.mOrderNumber, false) +
                    ",InvoiceNumber=" + Utils.SQLString(this.mInvoiceNumber, true) +
                    ",SupplierID=" + Utils.SQLSetIdStr(this.mSupplier.accountID) +
                    ",VenueAccountNumber=" + Utils.SQLString(this.mVenueAccountNumber, false) +
                    ",ReceivingUserID=" + Utils.SQLSetIdStr(this.mUserID) +
                    ",StorageAreaID=" + Utils.SQLSetIdStr(this.mStorageAreaID) +
                    ",InvoiceTaxPerc=" + this.mTaxPercentage.ToString(CultureInfo.InvariantCulture) +
                    ",DiscountAmount=" + this.mSupplierDiscount.ToString(CultureInfo.InvariantCulture) +
                    ",DiscountIncTax=" + Utils.SQLBoolean(this.mDiscountInclTax) +
                    ",DeliveryCost=" + this.mDeliveryCost.ToString(CultureInfo.InvariantCulture) +
                    ",InvoiceInclTax=" + Utils.SQLBoolean(this.mInvoiceInclTax) +
                    ",DeliveryCostInclTax=" + Utils.SQLBoolean(this.mDeliveryInclTax) +
                    ",DeliveryCostTaxAmount=" + this.mDeliveryTaxAmount.ToString(CultureInfo.InvariantCulture) +
                " WHERE OrderNumber=" + Utils.SQLString(pOldOrderNumber, false);
            }
            else
            {
                _supplier = new SdlContact(this.mSupplier.defaultContactID);
                // GoodsReceivedHeaderID comes from SdlSequence. The receive date goes in through
                // the @Date parameter rather than as text, so it keeps its DateTime type.
                sSQL = "INSERT INTO SdlGoodsReceivedHeader " +
                    "(GoodsReceivedHeaderID,OrderNumber,InvoiceNumber,SupplierID,VenueAccountNumber,DateTimeReceived,ReceivingUserID,StorageAreaID,InvoiceTaxPerc,DiscountAmount" +
                    ",DiscountIncTax,DeliveryCost,InvoiceInclTax,DeliveryCostInclTax,DeliveryCostTaxAmount) VALUES (" + 
                    SdlSequence.GetNextValue("SdlGoodsReceivedHeader").ToString() + 
                    "," + Utils.SQLString(this.mOrderNumber, false) +
                    "," + Utils.SQLString(this.mInvoiceNumber, true) +
                    "," + Utils.SQLSetIdStr(this.mSupplier.accountID) +
                    "," + Utils.SQLString(this.mVenueAccountNumber, false) +
                    ",@Date" +
                    "," + Utils.SQLSetIdStr(this.mUserID) +
                    "," + Utils.SQLSetIdStr(this.mStorageAreaID) +
                    "," + this.mTaxPercentage.ToString(CultureInfo.InvariantCulture) +
                    "," + this.mSupplierDiscount.ToString(CultureInfo.InvariantCulture) +
                    "," + Utils.SQLBoolean(this.mDiscountInclTax) +
                    "," + this.mDeliveryCost.ToString(CultureInfo.InvariantCulture) +
                    "," + Utils.SQLBoolean(this.mInvoiceInclTax) +
                    "," + Utils.SQLBoolean(this.mDeliveryInclTax) +
                    "," + this.mDeliveryTaxAmount.ToString(CultureInfo.InvariantCulture) +
                    ")";
                    
            }
            try
            {
                c.Open();
                SqlCommand cmd = new SqlCommand(sSQL, c);
                // Binds the delivery date to the INSERT's @Date placeholder.
                cmd.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = this.mDeliveryDate;
                bRet = cmd.ExecuteNonQuery() > 0;
                c.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed and the error is wrapped. Because of the throw, the
                // order-number cascade below does not run.
                c.Close();
                throw new Exception("Could not save Header", ex);
            }
            // The rename cascade runs only after the header command has finished, and it runs
            // whenever the two strings differ, including after an insert.
            if (pOldOrderNumber != this.mOrderNumber) changeOrderNumber(pOldOrderNumber, this.mOrderNumber);
            return bRet;
        }
        /// <summary>
        /// Moves stock-on-hand rows and detail lines from the old order number to the new one. It
        /// runs two separate UPDATE statements, reopening and closing one connection object for
        /// each.
        /// </summary>
        private void changeOrderNumber(string pOldOrderNumber, string pNewOrderNumber)
        {
            string sSQL = "";
            SqlConnection c = Utils.newConnection();
            
            // Modify SdlGoodsOnHand
            sSQL = "UPDATE SdlGoodsOnHand SET " +
                "OrderNumber=" + Utils.SQLString(pNewOrderNumber, false) +
                " WHERE OrderNumber=" + Utils.SQLString(pOldOrderNumber, false);
            try
            {
                c.Open();
                SqlCommand cmd = new SqlCommand(sSQL, c);
                cmd.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                cmd.ExecuteNonQuery();
                c.Close();
            }
            catch (Exception ex)
            {
                c.Close();
                // If this first update fails, the detail lines keep the old number. If the second
                // update fails instead, the SdlGoodsOnHand rows have already moved.
                throw new Exception("Could not update OrderNumber", ex);
            }
            // Modify SdlGoodsReceivedDetail
            sSQL = "UPDATE SdlGoodsReceivedDetail SET " +
                "OrderNumber=" + Utils.SQLString(pNewOrderNumber, false) +
                " WHERE OrderNumber=" + Utils.SQLString(pOldOrderNumber, false);
            try
            {
                c.Open();
                SqlCommand cmd = new SqlCommand(sSQL, c);
                cmd.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                cmd.ExecuteNonQuery();
                c.Close();
            }
            catch (Exception ex)
            {
                c.Close();
                throw new Exception("Could not update OrderNumber", ex);
            }
        }
        /// <summary>
        /// Writes InvoiceAmount and InvTaxTotal for one order. It returns true whenever the
        /// statement runs without error, even if no row matches the number, and failures are
        /// wrapped and rethrown.
        /// </summary>
        public static bool UpdateOrderTotals(string pOrderNumber, double pOrderTotal, double pOrderTaxTotal)
        {
            bool bRet = false;
            string sSQL = "";
            SqlConnection c = Utils.newConnection();

            sSQL = "UPDATE SdlGoodsReceivedHeader SET " +
                "InvoiceAmount=" + pOrderTotal.ToString(CultureInfo.InvariantCulture) +
                ",InvTaxTotal=" + pOrderTaxTotal.ToString(CultureInfo.InvariantCulture) +
                " WHERE OrderNumber=" + Utils.SQLString(pOrderNumber, false);
            try
            {
                c.Open();
                SqlCommand cmd = new SqlCommand(sSQL, c);
                cmd.ExecuteNonQuery();
                c.Close();
                bRet = true;
            }
            catch (Exception ex)
            {
                c.Close();
                throw new Exception("Could not update Header", ex);
            }
            return bRet;
        }
        public static string GenerateNewInternalOrderNumber()
        {
            // This fallback is returned when the procedure yields no row or the call fails.
            string sNewOrderNo = "PO1";
            try
            {
                using (SqlConnection conn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand("GenerateNewInternalOrderNumber", conn))
                    {
                        conn.Open();
                        // The command type only has to be set before ExecuteReader, so setting it
                        // after Open works.
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // Only the first column of the first row is used.
                                sNewOrderNo = Utils.SQLGetString(reader, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods here, this one logs errors and swallows them, so
                // callers always receive a string.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
            return sNewOrderNo;
        }
    }
}
