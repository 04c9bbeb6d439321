/*
 * Holds the header fields of one purchase order and writes them to SdlPurchaseOrderHeader. Save
 * either updates an existing header or inserts a new one. UpdateSupplierRef changes an order
 * number in both the header and the detail table on one connection. Dates and money amounts are
 * sent as typed parameters, while the other values are formatted into the SQL text by SBase.Utils
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;

namespace BelraBex{
  public class SdlPurchaseOrderHeader{
		private string mOrderNumber;
		private string mInternalOrderNumber;
		private DateTime mCaptureDateTime;
		private DateTime mDeliveryDateTime;
		private double mTaxPercentage;
		private decimal mDiscountAmount;
		private bool mDiscountInclTax;
		private decimal mDeliveryCost;
		private bool mDeliveryCostInclTax;
		private int mSupplierID;
		private String mVenueAccountName;
		private int mUserID;
		private int mCompletedIndicator;
		private decimal mTotalAmount;
		private decimal mTotalTax;

        private int mSupplierContactID;
        private String mSupplierContacTelNo;
        private String mSupplierContacCellNo;

        private int mStorageAreaID;

		#region Accessors
		public string OrderNumber { get { return this.mOrderNumber; } set { mOrderNumber = value; } }
		public string InternalOrderNumber { get { return this.mInternalOrderNumber; } set { mInternalOrderNumber = value; } }
		public DateTime CaptureDateTime { get { return this.mCaptureDateTime; } set { mCaptureDateTime = value; } }
        public DateTime DeliveryDateTime { get { return this.mDeliveryDateTime; } set { mDeliveryDateTime = value; } }
		public double TaxPercentage { get { return this.mTaxPercentage; } set { mTaxPercentage = value; } }
		public decimal DiscountAmount { get { return this.mDiscountAmount; } set { mDiscountAmount = value; } }
		public bool DiscountInclTax { get { return this.mDiscountInclTax; } set { mDiscountInclTax = value; } }
		public decimal DeliveryCost { get { return this.mDeliveryCost; } set { mDeliveryCost = value; } }
		public bool DeliveryCostInclTax { get { return this.mDeliveryCostInclTax; } set { mDeliveryCostInclTax = value; } }
		public int SupplierID { get { return this.mSupplierID; }set { mSupplierID = value; } }
		public String VenueAccountName { get { return this.mVenueAccountName; } set { mVenueAccountName = value; } }
		public int UserID { get { return this.mUserID; } set { mUserID = value; } }
		public int CompletedIndicator { get { return this.mCompletedIndicator; } set { mCompletedIndicator = value; } }
		public decimal TotalAmount { get { return this.mTotalAmount; } set { mTotalAmount = value; } }
		public decimal TotalTax { get { return this.mTotalTax; } set { mTotalTax = value; } }

        public String SupplierContacTelNo { get { return this.mSupplierContacTelNo; } set { mSupplierContacTelNo = value; } }
        public String SupplierContacCellNo { get { return this.mSupplierContacCellNo; } set { mSupplierContacCellNo = value; } }
        public int SupplierContactID { get { return this.mSupplierContactID; } set { mSupplierContactID = value; } }
	
        public int StorageAreaID { get { return mStorageAreaID; } set { mStorageAreaID = value; } }



		#endregion Accessors
		/// <summary>
		/// The UPDATE branch runs only when a row with pOldOrderNumber exists and pOldOrderNumber
		/// equals mOrderNumber; in every other case a new row is inserted. For example, Save("A")
		/// with OrderNumber "B" inserts a second header even if "A" exists. Returns true when at
		/// least one row is affected.
		/// </summary>
		public bool Save(string pOldOrderNumber){
			string sql;
			SqlConnection cn = SBase.Utils.newConnection();
			if(SBase.Utils.CountRows("SdlPurchaseOrderHeader","WHERE OrderNumber=" + SBase.Utils.SQLString(pOldOrderNumber,false)) > 0 && pOldOrderNumber == mOrderNumber){
				// The row to update is found by InternalOrderNumber, while the existence check
				// above uses OrderNumber. TaxPercent is formatted with the invariant culture so
				// the decimal separator is always a period, whatever the thread culture.
				sql =   "UPDATE SdlPurchaseOrderHeader SET " +
						"OrderNumber=" + SBase.Utils.SQLString(mOrderNumber,false) + " " +
						",InternalOrderNumber=" + SBase.Utils.SQLString(mInternalOrderNumber,false) + " " +
						",CaptureDateTime=@CaptureDateTime " +
						",DeliveryDateTime=@DeliveryDateTime " +
						",TaxPercent=" + mTaxPercentage.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
                        ",DiscountAmount=@DiscountAmount " +
						",DiscountInclTax=" + SBase.Utils.SQLBoolean(mDiscountInclTax) + " " +
						",DeliveryCost=@DeliveryCost " +
						",DeliveryCostInclTax=" + SBase.Utils.SQLBoolean(mDeliveryCostInclTax) + " " +
						",VenueAccountName=" + SBase.Utils.SQLString(mVenueAccountName,true) + " " +
						",SupplierID=" + mSupplierID.ToString() + " " +
						",SupplierContactID=" + mSupplierContactID.ToString() + " " +
						",SupplierContacTelNo=" + SBase.Utils.SQLString(mSupplierContacTelNo, true) + " " +
						",SupplierContacCellNo=" + SBase.Utils.SQLString(mSupplierContacCellNo, true) + " " +
						",UserID=" + mUserID.ToString() + " " +
						",CompletedIndicator=" + mCompletedIndicator.ToString() + " " +
						",TotalAmount=@TotalAmount " +
						",TotalTax=@TotalTax " +
                        ",StorageAreaID=" + mStorageAreaID.ToString() + " " +
						"WHERE InternalOrderNumber=" + SBase.Utils.SQLString(mInternalOrderNumber,false);
			}else{
				// The INSERT has no column list, so the values must follow the table's column
				// order, ending with the id from SdlSequence. That id is fetched while the text is
				// built, before the connection opens, so it is used up even if the insert fails.
				sql =   "INSERT INTO SdlPurchaseOrderHeader VALUES (" +
						SBase.Utils.SQLString(mOrderNumber,false) + "," +
						SBase.Utils.SQLString(mInternalOrderNumber,false) + "," +
						"@CaptureDateTime," +
						"@DeliveryDateTime," +
						mTaxPercentage.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
						"@DiscountAmount," +
                        SBase.Utils.SQLBoolean(mDiscountInclTax) + "," +
						"@DeliveryCost," +
						SBase.Utils.SQLBoolean(mDeliveryCostInclTax) + "," +
						SBase.Utils.SQLString(mVenueAccountName,true) + "," +
						mSupplierID.ToString() + "," +
						mSupplierContactID.ToString() + "," +
						SBase.Utils.SQLString(mSupplierContacTelNo, true) + "," +
						SBase.Utils.SQLString(mSupplierContacCellNo, true) + "," +
						mUserID.ToString() + "," +
						mCompletedIndicator.ToString() + "," +
						"@TotalAmount," +
						"@TotalTax," +
                        "@StorageAreaID," +
						SdlSequence.GetNextValue("SdlPurchaseOrderHeader").ToString() + ")";
			}
			try{
				cn.Open();
				SqlCommand cmd = new SqlCommand(sql,cn);
				// All seven parameters are added for both branches; the UPDATE text writes
				// StorageAreaID as a literal and does not reference @StorageAreaID.
				cmd.Parameters.Add("@CaptureDateTime",System.Data.SqlDbType.DateTime).Value = mCaptureDateTime;
				cmd.Parameters.Add("@DeliveryDateTime",System.Data.SqlDbType.DateTime).Value = mDeliveryDateTime;
				cmd.Parameters.Add("@DiscountAmount",System.Data.SqlDbType.Money).Value = mDiscountAmount;
				cmd.Parameters.Add("@DeliveryCost",System.Data.SqlDbType.Money).Value = mDeliveryCost;
				cmd.Parameters.Add("@TotalAmount",System.Data.SqlDbType.Money).Value = mTotalAmount;
				cmd.Parameters.Add("@TotalTax",System.Data.SqlDbType.Money).Value = mTotalTax;
                cmd.Parameters.Add("@StorageAreaID", System.Data.SqlDbType.Int).Value = mStorageAreaID;
				bool ok = cmd.ExecuteNonQuery() > 0;
				cn.Close();
				return ok;
			}catch(Exception lException){
				cn.Close();
                SBase.Utils.WriteLog(lException, SBase.Utils.LogType.Error);
				throw new Exception("Could not save Header", lException);
			}
		}

        /// <summary>
        /// Changes the order number in the header table first and then in the detail table, both on
        /// one connection and without a transaction, so a failure on the detail table leaves the
        /// header already changed. Row counts are ignored: the method returns true even when
        /// nothing matched, and on failure it logs and throws.
        /// </summary>
        public static bool UpdateSupplierRef(String pOrderNumber, String pNewOrderNumber)
        {
            // The {0} placeholder is filled with each table name in turn, so both statements use
            // the same SET and WHERE values.
            string formatCmd = "UPDATE {0} SET OrderNumber=" + SBase.Utils.SQLString(pNewOrderNumber, false) + " WHERE OrderNumber=" + SBase.Utils.SQLString(pOrderNumber, false);
            List<string> lSQL = new List<string>();
            lSQL.Add(String.Format(formatCmd, "SdlPurchaseOrderHeader"));
            lSQL.Add(String.Format(formatCmd, "SdlPurchaseOrderDetail"));

            try
            {
                using (SqlConnection lConnection = SBase.Utils.newConnection())
                {
                    lConnection.Open();

                    foreach (String lCommand in lSQL)
                    {
                        using (SqlCommand cmd = new SqlCommand(lCommand, lConnection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception lException)
            {
                SBase.Utils.WriteLog(lException, SBase.Utils.LogType.Error);
                throw new Exception("Could not Update PurchaseOrder OrderNumber", lException);
            }
            return true;
        }
	}
}
