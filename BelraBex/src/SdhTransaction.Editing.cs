/*
 * Edits and cancels rows of the SdTransactions table for SdhTransaction. EditTransaction loads the
 * stored copy of the row and picks one of two paths. If the row is a payment whose key figures are
 * unchanged, updatePayment rewrites it in place. Otherwise the stored row is cancelled and a
 * replacement is created with CreateFromEdit, after which POS stock flags, modifier links and
 * recipe sales data are brought in line. Static helpers bulk-cancel reservation rows tied to CRS,
 * packages or accommodation, and check whether accommodation or entrance charges are invoiced.
 * Others load a POS tab's rows together with negated allocation summary rows, and cancel a
 * transaction's modifier rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Enums=BelraBex.Enums;



namespace BelraBex
{
	/// <summary>
	/// Additional methods to give us business connectivity and also caters for naming convention
	/// </summary>
	public partial class SdhTransaction
	{
		/// <summary>
		/// Shortcut that updates stock and includes levies; it forwards to the three-argument
		/// overload with pUpdateStock set to true.
		/// </summary>
		public bool EditTransaction(string pReason, int pActiveUserID)
		{
			return EditTransaction(pReason, pActiveUserID, true);
		}

		/// <summary>
		/// Forwards with pExcludeLevies set to false, so levies are included unless a caller asks
		/// otherwise.
		/// </summary>
		public bool EditTransaction(string pReason, int pActiveUserID, bool pUpdateStock)
		{
			return EditTransaction(pReason, pActiveUserID, pUpdateStock, false);
		}

		/// <summary>
		/// Applies the in-memory edits in this object to the stored row. It returns false when the
		/// stored row cannot be loaded, when it is invoiced, or when cancelling it fails. Otherwise
		/// it returns the result of updatePayment on the payment path, or of CreateFromEdit on the
		/// cancel-and-recreate path.
		/// </summary>
		public bool EditTransaction(string pReason, int pActiveUserID, bool pUpdateStock, bool pExcludeLevies)
		{
			SdhTransaction lOtran;

			
				// **** Create a Copy of the transaction as it currently stands
			lOtran = new SdhTransaction(Enums.TransactionTypes.Income);
				// lOtran holds the row as it is in the database, while this object holds the
				// edited values; every comparison below is between the two.
				if (lOtran.Load(this.TransactionID))
				{
					// Amounts are compared as two-decimal strings, so differences below a cent do
					// not count. For example, 10.004 and 10.001 both format as "10.00" and give no
					// change. Quantity is compared exactly. ValueChanged is set before either path
					// is taken.
					this.ValueChanged = ((this.Quantity != lOtran.Quantity) || 
						                (this.Amount.ToString("0.00") != lOtran.Amount.ToString("0.00")) ||
										(this.AmountInclLevies.ToString("0.00") != lOtran.AmountInclLevies.ToString("0.00")));
					
					// The payment path leaves the row and its id in place and skips cancellation,
					// invoicing checks and the follow-up steps below.
					if (this.mustEditPayment())
					{
						return this.updatePayment();
					}
					else
					{
						// An invoiced row is left alone: the method returns false before anything
						// is cancelled.
						if (lOtran.IsInvoiced())
						{
							return false;
						}

						// The stored copy must be cancelled before a replacement is created. If
						// cancellation fails, control falls through to the final return false and
						// nothing new is written.
						if (lOtran.cancelTransaction(pReason, true, pActiveUserID, pUpdateStock))
						{
							#region Assign cancelled transaction fields to new
							
							// The terminal ids of the cancelled row carry over to the new one, but
							// only when they are non-empty, so an empty value never blanks out the
							// edited object's own value.
							if (!string.IsNullOrEmpty(lOtran.POSTerminalID))
								this.POSTerminalID = lOtran.POSTerminalID;

							if (!string.IsNullOrEmpty(lOtran.TerminalID))
								this.TerminalID = lOtran.TerminalID;
							
							// **** SAVE Transaction & Log
							if (this.ExpenseTypeID == (int)Enums.ExpenseType.Commission)
								this.CommissionPaid = false;
		        
								// Just above, a commission expense is reset to unpaid before the
								// new row is saved. When mOriginalReservationID is 0 or less, the
								// current reservation is passed as the original too. For example,
								// original 0 and reservation 42 pass 42 for both.
								bool lIsCreated = this.CreateFromEdit(this.mAccountID, this.mReservationID, this.mOriginalReservationID <= 0 ? this.mReservationID : this.mOriginalReservationID, this.mProductID, this.mPaymentTypeID, this.IsCashSale, false, this.IsTransferred, false, pActiveUserID, pExcludeLevies);
								// The follow-up work below runs only when the replacement row was
								// created; its own results do not change the value returned.
								if (lIsCreated)
								{
									//Step 1 - Update IsStockProcessed for both .
									if (PosTabID > 0)
									{
										// Step 1 applies to rows on a POS tab. When this row has
										// not been stock-processed, the cancellation row produced
										// by cancelTransaction (lOtran.CancelTransactionID) is
										// flagged as processed. Step 2 then moves modifier rows
										// from the cancelled id to this transaction's id, and its
										// return value is ignored.
										if (!IsStockProcessed)
										{
											// The using block closes the connection once the
											// single UPDATE has run.
											using (SqlConnection lOConn = SBase.Utils.newConnection())
											{
												SqlCommand lOCmd = new SqlCommand("UPDATE SdTransactions SET IsStockProcessed =" + SBase.Utils.SQLBoolean(true) + " WHERE TransactionID=" + lOtran.CancelTransactionID.ToString(), lOConn);

												lOConn.Open();

												lOCmd.ExecuteNonQuery();
											}
										}

										//Step 2 - Reallocate any modifier transactions
										this.ReAllocateModifierTransactions(this.PosTabID, this.TransactionID, lOtran.CancelTransactionID);
									}

									// Recipe sales data is saved against this.TransactionID and
									// the stored copy's TransactionID, and only for products that
									// Recipes reports as recipes.
									if (lOtran.ProductID > 0)
									{
										if (Recipes.IsProductRecipe(lOtran.ProductID))
											Recipes.SaveRecipeProductSalesData(this.TransactionID, lOtran.TransactionID);
									}
								}

							// The caller sees only whether the replacement was created; failures
							// of the stock flag or modifier steps are not reflected here.
							return lIsCreated;
							#endregion
							
						}
					}
				}

			// Reached when the stored row cannot be loaded or cancellation fails.
			return false;
		}

		/// <summary>
		/// Re-points modifier rows on a POS tab from a cancelled parent to its replacement. For
		/// example, rows on tab 7 with Modifier_TransactionID 100 are set to 205. It returns false
		/// for any id of 0 or less, when no such rows exist, or on a database error. Errors are
		/// logged rather than thrown.
		/// </summary>
		private bool ReAllocateModifierTransactions(int pPosTabID, int pTransactionID, int pCancelledTransactionID)
		{
			if (pPosTabID <= 0 || pTransactionID <= 0 || pCancelledTransactionID <= 0)
			    return false;

			string tableName = "SdTransactions";
			int qty = 0;

			// The count is a pre-check, so when there is nothing to move no connection is opened
			// for the update.
			qty = SBase.Utils.CountRows(tableName, " WHERE Modifier_TransactionID=" + pCancelledTransactionID.ToString() + " AND PosTabID=" + pPosTabID.ToString());
			if (qty <= 0)
				return false;

			string updateSql = "UPDATE SdTransactions SET Modifier_TransactionID=" + pTransactionID.ToString() + " WHERE Modifier_TransactionID=" + pCancelledTransactionID.ToString() + " AND PosTabID=" + pPosTabID.ToString();
			bool lIsUpdated = false;

			try
			{
				using (SqlConnection lOConn = SBase.Utils.newConnection())
				{
					using (SqlCommand lOCmd = new SqlCommand(updateSql, lOConn))
					{
						lOConn.Open();

						// True when at least one row was changed.
						lIsUpdated = (lOCmd.ExecuteNonQuery() > 0);
					}
				}
			}
			catch (Exception ex)
			{
				// The exception is swallowed after logging, so a failed reallocation never undoes
				// or interrupts an edit that has already been saved.
				SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
				return false;
			}

			return lIsUpdated;
		}

		/// <summary>
		/// We do not want to re-create the transaction if the event is a payment,
		/// we only want to update a few fields
		/// </summary>
		/// <returns></returns>
		private bool updatePayment ()
		{
			// Only a saved row that carries a payment type is updated in place; anything else
			// returns false without touching the database.
			if (this.mTransactionID <= 0)
				return false;

			if (this.mPaymentTypeID <= 0)
				return false;

			bool lIsUpdated = false;
				
			string sql;
			SqlConnection lOConn = SBase.Utils.newConnection();
			SqlTransaction lOTran = null;

			try
			{
				// Every column is rewritten from the in-memory fields, keyed by TransactionID.
				// Money and date values go in as typed parameters, ids through SQLSetIdStr, and
				// text through the SQLString helpers. Tax1Perc uses the invariant culture, so 15.5
				// is written as "15.5" whatever the locale. Adults is kept when it is 0 or more or
				// exactly -2, and becomes 0 otherwise. Each Child count below 0 becomes 0.
				sql = "UPDATE SdTransactions SET " +
					"TransactionID=" + SBase.Utils.SQLSetIdStr(this.mTransactionID) + ", " +
					"ReservationID=" + SBase.Utils.SQLSetIdStr(this.mReservationID) + ", " +
					"PosTabID=" + SBase.Utils.SQLSetIdStr(this.mPosTabID) + ", " +
					"VenueID=" + SBase.Utils.SQLSetIdStr(this.mVenueID) + ", " +
					"ProductID=" + SBase.Utils.SQLSetIdStr(this.mProductID) + ", " +
					"UserID=" + SBase.Utils.SQLSetIdStr(this.mUserID) + ", " +
					"AccountID=" + SBase.Utils.SQLSetIdStr(this.mAccountID) + ", " +
					"ContactID=" + SBase.Utils.SQLSetIdStr(this.mContactID) + ", " +
					"TransferedFrom_ReservationID=" + SBase.Utils.SQLSetIdStr(this.mOriginalReservationID) + ", " +
					"Original_AccountID=" + SBase.Utils.SQLSetIdStr(this.mOriginalAccountID) + ", " +
					"BankDate=@BankDate, " +
					"DateCreated=@DateCreated, " +
					"DateEffective=@DateEffective, " +
					"DateChanged=@DateChanged, " +
					"ExportDate=@ExportDate, " + //- Leave as DBNULL
					"ChangeReason=" + Tables.SQLString("SdTransactions", "ChangeReason", this.mChangeReason, true) + ", " +
					"Comments=" + Tables.SQLString("SdTransactions", "Comments", this.mComments, true) + ", " +
					"Quantity=" + this.mQuantity.ToString() + ", " +
					"Amount=@Amount, " +
					"InvRecp=" + Tables.SQLString("SdTransactions", "InvRecp", this.mInvRecp, true) + ", " +
					"IsCashSale=" + SBase.Utils.SQLBoolean(this.mIsCashSale) + ", " +
					"IsTransferred=" + SBase.Utils.SQLBoolean(this.mIsTransferred) + ", " +
					"IsIncome=" + SBase.Utils.SQLBoolean(this.mTransactionType == Enums.TransactionTypes.Income) + ", " +
					"PaymentTypeID=" + SBase.Utils.SQLSetIdStr(this.mPaymentTypeID) + ", " +
					"Tax1_TaxID=" + SBase.Utils.SQLSetIdStr(this.mTax1ID) + ", " +
					"Tax1=@Tax1, " +
					"AmountInclLevies=@AmountInclLevies, " +
					"Tomsa_TransactionID=" + SBase.Utils.SQLSetIdStr(this.mTomsaTransID) + ", " +
					"Comm_TransactionID=" + SBase.Utils.SQLSetIdStr(this.mCommTransID) + ", " +
					"Package_RateNameID=" + SBase.Utils.SQLSetIdStr(this.mPackageID) + ", " +
					"CreditNoteID=" + SBase.Utils.SQLSetIdStr(this.mCreditNoteID) + ", " +
					"Refund_TransactionID=" + SBase.Utils.SQLSetIdStr(this.mRefundID) + ", " +
					"LevyID=" + SBase.Utils.SQLSetIdStr(this.mLevyID) + ", " +
					"ExpenseTypeID=" + SBase.Utils.SQLSetIdStr(this.mExpenseTypeID) + ", " +
					"CommissionPaid=" + SBase.Utils.SQLBoolean(this.mCommissionPaid) + ", " +
					"IsOpenBalance=" + SBase.Utils.SQLBoolean(this.mIsOpenBalance) + ", " +
					"Change_UserID=" + SBase.Utils.SQLSetIdStr(this.mChangeByUserID) + ", " +
					"Conf_ReservationID=" + SBase.Utils.SQLSetIdStr(this.mConfResID) + ", " +
					"IsPOSPrinted=" + SBase.Utils.SQLBoolean(this.mIsPOSPrinted) + ", " +
					"POSComment=" + Tables.SQLString("SdTransactions", "POSComment", this.mPOSComment, true) + ", " +
					"Cancel_TransactionID=" + SBase.Utils.SQLSetIdStr(this.mCancelTransactionID) + ", " +
					"UnitPrice=@UnitPrice, " +
					"Tax1Perc=" + this.mTax1Perc.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " +
					"CRSPaymentNo=" + SBase.Utils.SQLSetIdStr(this.mCRSPaymentNo) + ", " +
					"CRSChargeNo=" + SBase.Utils.SQLSetIdStr(this.mCRSChargeNo) + ", " +
					"POSRevenueID=" + SBase.Utils.SQLSetIdStr(this.mPOSRevenueID) + ", " +
					"TipPaid=" + SBase.Utils.SQLBoolean(this.mTipPaid) + ", " + // POSbit
					"TipPaid_TransactionID=" + SBase.Utils.SQLSetIdStr(this.mTipPaid_TransactionID) + ", " + // POSbit
					"PackageGroupID=" + SBase.Utils.SQLSetIdStr(this.mPackageGroupID) + ", " + // Used in package for group packages to know which master transaction this is for.
					"POSReceipt=" + Tables.SQLString("SdTransactions", "POSReceipt", this.mPOSReceipt, true) + ", " + // POSbit
					"Tip_UserID=" + SBase.Utils.SQLSetIdStr(this.mTip_UserID) + ", " + // POSbit
					"Tip_TransactionID=" + SBase.Utils.SQLSetIdStr(this.mTip_TransactionID) + ", " + // POSbit
					"Adults=" + (((this.mAdults >= 0) || (this.mAdults == -2)) ? this.mAdults : 0).ToString() + ", " + // POSbit
					"Child1=" + ((this.mChild1 >= 0) ? this.mChild1 : 0).ToString() + ", " + // POSbit
					"Child2=" + ((this.mChild2 >= 0) ? this.mChild2 : 0).ToString() + ", " + // POSbit
					"Child3=" + ((this.mChild3 >= 0) ? this.mChild3 : 0).ToString() + ", " + // POSbit
					"ForexCurrencyID=" + SBase.Utils.SQLSetIdStr(this.mForexCurrencyID) + ", " + // POSbit
					"ForexAmount=@ForexAmount, " + // POSbit
					"ForexExchangeRate=@ForexExchangeRate, " + // POSbit
					"ForexSymbol=" + Tables.SQLString("SdTransactions", "ForexSymbol", this.mForexSymbol, true) + ", " + // POSbit
					"Change_TransactionID=" + SBase.Utils.SQLSetIdStr(this.mChangeTransactionID) + ", " + // POSbit
					"LevySource_TransactionID=" + SBase.Utils.SQLSetIdStr(this.mLevySource_TransactionID) + ", " + // POSbit
					"RateNameID=" + SBase.Utils.SQLSetIdStr(this.mRateNameID) + ", " +
					"CRS_TransactionID=" + SBase.Utils.SQLSetIdStr(this.mCRS_TransactionID) + ", " +
					"CRS_DateCreated=@CRS_DateCreated, " +
					"POSTerminalIDs=" + SBase.Utils.SQLString(this.mPOSTerminalID, true) + ", " +
					"SalesDepartmentID=" + SBase.Utils.SQLSetIdStr(this.mSalesDepartmentID) + ", " +
					"StorageAreaID=" + SBase.Utils.SQLSetIdStr(this.mStorageAreaID) + ", " +
					"StockUpdated=" + SBase.Utils.SQLBoolean(this.mStockUpdated) + ", " +
					"StockExcluded=" + SBase.Utils.SQLBoolean(this.mStockExcluded) + ", " +
					"Room_ProductID=" + SBase.Utils.SQLSetIdStr(this.mRoom_ProductID) + ", " +
					"CostPrice=@CostPrice, " +
					"IsPrePaid=" + SBase.Utils.SQLBoolean(this.mIsPrePaid) + ", " +
					"CreditNote_InvoiceID=" + SBase.Utils.SQLSetIdStr(this.mCreditNote_InvoiceID) + ", " +
					"WriteOff_InvoiceID=" + SBase.Utils.SQLSetIdStr(this.mWriteOff_InvoiceID) + ", " +
					"IsLongStay=" + SBase.Utils.SQLBoolean(this.mIsLongStay) + ", " +
					"CashChangeAmount=@CashChangeAmount, " +
					"Modifier_TransactionID=" + SBase.Utils.SQLSetIdStr(this.mModifier_TransactionID) + ", " +
					"CategoryID=" + SBase.Utils.SQLSetIdStr(this.mCategoryID) + ", " +
					"ConsumedIndicator="+ SBase.Utils.SQLBoolean(this.mConsumedIndicator) + ", " +
					"PayoutReason=" + SBase.Utils.SQLString(this.mPayoutReason , true) + ", " + 
					"ChargedByUserID=" + SBase.Utils.SQLSetIdStr(this.mChargedByUserID) + ", " +
					"HasBeenPlated=" + SBase.Utils.SQLBoolean(this.mHasBeenPlated) + ", " +
					"Barcode=" + SBase.Utils.SQLString(this.mBarcode,true);
					
				// The WHERE clause limits the update to this row's id.
				sql = sql + " WHERE TransactionID=" + SBase.Utils.SQLSetIdStr(this.mTransactionID);
				
				lOConn.Open();
				// The update runs inside its own SQL transaction, which is committed only after
				// the command succeeds.
				lOTran = lOConn.BeginTransaction();

				lock (lOConn)
				{
					SqlCommand lOCmd = new SqlCommand(sql,lOConn, lOTran);
					// .Date keeps the day and drops the time, so a bank date of 14:35 is stored at
					// 00:00.
					lOCmd.Parameters.Add("@BankDate", System.Data.SqlDbType.DateTime).Value = this.mBankDate.Date; // Forcing time to be midnight
					lOCmd.Parameters.Add("@DateCreated", System.Data.SqlDbType.DateTime).Value = this.mDateCreated;
					lOCmd.Parameters.Add("@DateEffective", System.Data.SqlDbType.DateTime).Value = this.mDateEffective;
					lOCmd.Parameters.Add("@DateChanged", System.Data.SqlDbType.DateTime).Value = this.mDateChanged;
					// ExportDate is always written as DBNull, so an in-place payment update clears
					// any export date the row had.
					lOCmd.Parameters.Add("@ExportDate", System.Data.SqlDbType.DateTime).Value = System.DBNull.Value;
					lOCmd.Parameters.Add("@Amount", System.Data.SqlDbType.Money).Value = this.mAmount;
					lOCmd.Parameters.Add("@Tax1", System.Data.SqlDbType.Money).Value = this.mTax1;
					lOCmd.Parameters.Add("@AmountInclLevies", System.Data.SqlDbType.Money).Value = this.mAmountInclLevies;
					lOCmd.Parameters.Add("@UnitPrice", System.Data.SqlDbType.Money).Value = this.mUnitPrice;
					lOCmd.Parameters.Add("@ForexAmount", System.Data.SqlDbType.Money).Value = this.mForexAmount;
					lOCmd.Parameters.Add("@ForexExchangeRate", System.Data.SqlDbType.Money).Value = this.mForexExchangeRate;
					lOCmd.Parameters.Add("@CRS_DateCreated", System.Data.SqlDbType.DateTime).Value = this.mCRS_DateCreated;
					lOCmd.Parameters.Add("@CostPrice", System.Data.SqlDbType.Money).Value = this.mCostPrice;
					lOCmd.Parameters.Add("@CashChangeAmount", System.Data.SqlDbType.Money).Value = this.mCashChangeAmount;

					// True when the WHERE clause matched a row; zero rows gives false, and the
					// transaction is still committed.
					lIsUpdated = lOCmd.ExecuteNonQuery() > 0;

					lOTran.Commit();
					lOConn.Close();
				}
			}
			catch (Exception ex)
			{
				// On any error the SQL transaction is rolled back if it was started, the
				// connection is closed, and the exception is rethrown wrapped with the original as
				// the inner exception. Unlike ReAllocateModifierTransactions, the error reaches
				// EditTransaction's caller.
				if (lOTran != null)
					lOTran.Rollback();

				lOConn.Close();
				
				throw new Exception("Error saving transactions", ex);
			}

			return lIsUpdated;
		}

		/// <summary>
		/// Checks if payment transaction has changed to know if you can perform a simple
		/// update or not. When you are on the POS and you change payment amounts, you can
		/// afford to update simple fields, but once you leave and user force completes 
		/// reservation and the accounts create invoices, you want to do a complete edit and
		/// its log
		/// </summary>
		/// <returns></returns>
		private bool mustEditPayment()
		{
			// Returns false for an unsaved row or one without a payment type.
			if (this.TransactionID <= 0)
				return false;

			if (this.PaymentTypeID <= 0)
				return false;

			//Check if anything inside transaction is different ... we want to catch changes on open balance analysis
			SdhTransaction lTempTran;
			// Compares five fields against the stored row: DateCreated, BankDate, Quantity, Amount
			// and UnitPrice. Any difference returns false and forces a full cancel-and-recreate.
			// If Load fails, the method still returns true. Amount is compared exactly here,
			// unlike the two-decimal comparison in EditTransaction.
			lTempTran = new SdhTransaction(Enums.TransactionTypes.Income);
			if (lTempTran.Load(this.TransactionID))
			{
				if ((DateCreated != lTempTran.DateCreated) || (BankDate != lTempTran.BankDate) || 
					(Quantity != lTempTran.Quantity) || (Amount != lTempTran.Amount) || (UnitPrice != lTempTran.UnitPrice))
					return false;
			}
						
			return true;
		}

		/// <summary>
		/// Checks if this transaction is the same as passed, returns false when they are not the same
		/// </summary>
		/// <param name="pTran"></param>
		/// <returns></returns>
		public bool Compare (SdhTransaction pTran)
		{
			// Returns false on the first property that differs and true only when every listed
			// property matches. pTran is dereferenced straight away, so a null argument throws
			// NullReferenceException. The list includes properties that updatePayment does not
			// write, such as ReceiptID, the refund details and InvoiceID.
			if ((this.TransactionID != pTran.TransactionID) ||
				(this.ReservationID != pTran.ReservationID) ||
				(this.VenueID != pTran.VenueID) ||
				(this.ProductID != pTran.ProductID) ||
				(this.UserID != pTran.UserID) ||
				(this.AccountID != pTran.AccountID) ||
				(this.ContactID != pTran.ContactID) ||
				(this.OriginalReservationID != pTran.OriginalReservationID) ||
				(this.OriginalAccountID != pTran.OriginalAccountID) ||
				(this.BankDate != pTran.BankDate) ||
				(this.DateCreated != pTran.DateCreated) ||
				(this.DateEffective != pTran.DateEffective) ||
				(this.DateChanged != pTran.DateChanged) ||
				(this.ExportDate != pTran.ExportDate) ||
				(this.ChangeReason != pTran.ChangeReason) ||
				(this.Comments != pTran.Comments) ||
				(this.Quantity != pTran.Quantity) ||
				(this.Amount != pTran.Amount) ||
				(this.InvRecp != pTran.InvRecp) ||
				(this.IsCashSale != pTran.IsCashSale) ||
				(this.IsTransferred != pTran.IsTransferred) ||
				(this.PaymentTypeID != pTran.PaymentTypeID) ||
				(this.Tax1ID != pTran.Tax1ID) ||
				(this.Tax1 != pTran.Tax1) ||
				(this.TomsaTransID != pTran.TomsaTransID) ||
				(this.CommTransID != pTran.CommTransID) ||
				(this.PackageID != pTran.PackageID) ||
				(this.CreditNoteID != pTran.CreditNoteID) ||
				(this.RefundID != pTran.RefundID) ||
				(this.LevyID != pTran.LevyID) ||
				(this.ExpenseTypeID != pTran.ExpenseTypeID) ||
				(this.CommissionPaid != pTran.CommissionPaid) ||
				(this.IsOpenBalance != pTran.IsOpenBalance) ||
				(this.ChangeByUserID != pTran.ChangeByUserID) ||
				(this.ConfResID != pTran.ConfResID) ||
				(this.IsPOSPrinted != pTran.IsPOSPrinted) ||
				(this.POSComment != pTran.POSComment) ||
				(this.CancelTransactionID != pTran.CancelTransactionID) ||
				(this.UnitPrice != pTran.UnitPrice) ||
				(this.Tax1Perc != pTran.Tax1Perc) ||
				(this.CRSPaymentNo != pTran.CRSPaymentNo) ||
				(this.CRSChargeNo != pTran.CRSChargeNo) ||
				(this.POSRevenueID != pTran.POSRevenueID) ||
				(this.TipPaid != pTran.TipPaid) ||
				(this.TipPaid_TransactionID != pTran.TipPaid_TransactionID) ||
				(this.POSReceipt != pTran.POSReceipt) ||
				(this.Tip_UserID != pTran.Tip_UserID) ||
				(this.Adults != pTran.Adults) ||
				(this.Child1 != pTran.Child1) ||
				(this.Child2 != pTran.Child2) ||
				(this.Child3 != pTran.Child3) ||
				(this.ForexCurrencyID != pTran.ForexCurrencyID) ||
				(this.ForexAmount != pTran.ForexAmount) ||
				(this.ForexExchangeRate != pTran.ForexExchangeRate) ||
				(this.ForexSymbol != pTran.ForexSymbol) ||
				(this.ChangeTransactionID != pTran.ChangeTransactionID) ||
				(this.LevySource_TransactionID != pTran.LevySource_TransactionID) ||
				(this.CRS_TransactionID != pTran.CRS_TransactionID) ||
				(this.CRS_DateCreated != pTran.CRS_DateCreated) ||
				(this.POSTerminalID != pTran.POSTerminalID) ||
				(this.SalesDepartmentID != pTran.SalesDepartmentID) ||
				(this.StorageAreaID != pTran.StorageAreaID) ||
				(this.StockUpdated != pTran.StockUpdated) ||
				(this.StockExcluded != pTran.StockExcluded) ||
				(this.Room_ProductID != pTran.Room_ProductID) ||
				(this.CostPrice != pTran.CostPrice) ||
				(this.IsPrePaid != pTran.IsPrePaid) ||
				(this.TransactionType != pTran.TransactionType) ||
				(this.ReceiptID != pTran.ReceiptID) ||
				(this.RefundAmount != pTran.RefundAmount) ||
				(this.RefundComments != pTran.RefundComments) ||
				(this.RefundDate != pTran.RefundDate) ||
				(this.RefundID != pTran.RefundID) ||
				(this.RefundUserID != pTran.RefundUserID) ||
				(this.ReservationID != pTran.ReservationID) ||
				(this.PosTabID != pTran.PosTabID) ||
				(this.InvoiceID != pTran.InvoiceID) ||
				(this.Barcode != pTran.Barcode))
				return false;

			return true;
		}

		/// <summary>
		/// This method will delete all transactions, that do not have an invoice on them, and is from CRS
		/// </summary>
		/// <param name="pResID"></param>
		/// <returns></returns>
		public static bool DeleteCRSTransactions(int pResID, int pUserID)
		{
			// Cancels rows through CancelTransaction rather than removing them, in two passes over
			// rows that are not yet cancelled. The first pass takes rows with a CRS_TransactionID
			// whose TransferedFrom_ReservationID is pResID. The second takes that reservation's
			// package rows (Package_RateNameID > 0) or rows whose product type is accommodation.
			// Invoiced rows are skipped in both passes. It returns false only for pResID of 0 or
			// less; errors are rethrown wrapped.
			if (pResID <= 0)
				return false;

			SqlDataReader lODr;
			SdhTransaction lOTran;
			SqlConnection lOConn;
			// A single SdhTransaction instance is reloaded for each id read, so no state is kept
			// between rows.
			lOTran = new SdhTransaction(Enums.TransactionTypes.Income);
			lOConn = SBase.Utils.newConnection();

			try
			{
				//Turn all transactions that are not invoiced and has been processed by CRS to cancelled
				string sql = "SELECT TransactionID FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND CRS_TransactionID IS NOT NULL AND SdTransactions.TransferedFrom_ReservationID=" + pResID.ToString();

				lOConn.Open();
				SqlCommand lOCmd = new SqlCommand(sql, lOConn);

				lODr = lOCmd.ExecuteReader();
				while (lODr.Read())
				{
					//Load the transaction
					if (lOTran.Load(SBase.Utils.SQLGetId(lODr, 0)))
					{
						if (!lOTran.IsInvoiced())
						{
							//Cancel it if it is not invoiced
							lOTran.CancelTransaction("reservation updated by SRS ", pUserID);
						}
					}
				}

				// The first reader must be closed before the second command runs on the same
				// connection, since SqlConnection allows one open reader at a time unless MARS is
				// enabled.
				lODr.Close();

				//Cancel all transactions that is an accommodation charge or package charge
				sql = "SELECT TransactionID FROM SdTransactions INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE Cancel_TransactionID IS NULL AND SdTransactions.TransferedFrom_ReservationID=" + pResID.ToString() + " AND ((SdTransactions.Package_RateNameID > 0) OR (SdlProductTypes.ProductTypeType=" + ((int)Enums.ProdTypeTypes.Accommodation).ToString() + "))";

				// The second query matches through TransferedFrom_ReservationID and joins products
				// and product types, so a row whose product has no SdlProducts or SdlProductTypes
				// match is not picked up.
				lOCmd = new SqlCommand(sql, lOConn);

				lODr = lOCmd.ExecuteReader();
				while (lODr.Read())
				{
					//Load the transaction
					if (lOTran.Load(SBase.Utils.SQLGetId(lODr, 0)))
					{
						if (!lOTran.IsInvoiced())
						{
							//Cancel it if it is not invoiced
							lOTran.CancelTransaction("reservation updated by SRS ", pUserID);
						}
					}
				}

				lODr.Close();
				lOConn.Close();
			}
			catch (Exception ex)
			{
                    lOConn.Close();
                    throw new Exception("Could not cancel transactions", ex);
			}

			// True means both passes finished, not that any row was cancelled.
			return true;
		}

		/// <summary>
		/// This method will check if the reservation has invoices containing accommodation transactions
		/// or park entrance transactions
		/// </summary>
		/// <param name="pResID"></param>
		/// <returns></returns>
		public static bool IsAccommodationChargeInvoiced(int pResID)
		{
			// Counts links in SxInvoiceTransaction that are not cancelled and point to uncancelled
			// accommodation or entrance rows of the reservation. The match is on ReservationID,
			// not TransferedFrom_ReservationID. It returns true when the count is above 0. Errors
			// are rethrown wrapped.
			string sql;
			bool lIsInvoiced = false;

			sql = "SELECT COUNT(*) FROM SxInvoiceTransaction WHERE IsCancelled=" + SBase.Utils.SQLBoolean(false) + " AND TransactionID IN (SELECT TransactionID FROM SdTransactions INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.Cancel_TransactionID IS NULL AND (SdlProductTypes.ProductTypeType=" + ((int)Enums.ProdTypeTypes.Accommodation).ToString() + " OR SdlProductTypes.ProductTypeType=" + ((int)Enums.ProdTypeTypes.Entrances).ToString() + ") AND SdTransactions.ReservationID=" + SBase.Utils.SQLSetIdStr(pResID) + ")";

			SqlConnection lOConn = SBase.Utils.newConnection();
			try
			{
				lOConn.Open();
				SqlCommand lOCmd = new SqlCommand(sql, lOConn);

				SqlDataReader lODr = lOCmd.ExecuteReader();
				if (lODr.Read())
				{
					// A NULL or zero count leaves the result false.
					lIsInvoiced = ((!lODr.IsDBNull(0)) && (lODr.GetInt32(0) > 0));
				}

				lODr.Close();
				lOConn.Close();
			}
			catch (Exception ex)
			{
				lOConn.Close();
				throw new Exception("Could not cancel transactions", ex);
			}

			return lIsInvoiced;
		}

		
		

		/// <summary>
		/// Loads the transactions for a POS table and any transactions that has been transferred/allocated 
		/// to the account/reservation the table has been allocated to
		/// </summary>
		/// <param name="pPosTabId"></param>
		/// <returns></returns>
		public static List<SdhTransaction> LoadPosTableTransactions(int pPosTabId)
		{
			// Returns the uncancelled rows stored against the tab, followed by summary rows from
			// getAllocatedTransOnAccOrRes. Any error is rethrown wrapped.
			List<SdhTransaction> transList = new List<SdhTransaction>();

			try
			{
				SdhTransaction lOTran = new SdhTransaction();
				transList = lOTran.LoadTransactions("WHERE PosTabID=" + SBase.Utils.SQLSetIdStr(pPosTabId) + " AND Cancel_TransactionID IS NULL", 0);

				// A null result from LoadTransactions is replaced by an empty list so that
				// AddRange below has a target.
				if (transList == null)
					transList = new List<SdhTransaction>();

				transList.AddRange(getAllocatedTransOnAccOrRes(pPosTabId));
			}
			catch (Exception ex)
			{
				throw new Exception("Could not get transactions", ex);
			}

			return transList;
		}

		/// <summary>
		/// Builds summary rows in memory rather than loading them. It returns an empty list unless
		/// the tab is closed.
		/// </summary>
		private static List<SdhTransaction> getAllocatedTransOnAccOrRes(int pPosTabId)
		{
			List<SdhTransaction> transList = new List<SdhTransaction>();

			if (!SdhPosTab.IsClosed(pPosTabId))
				return transList;

			string lsSql = string.Empty;
			try
			{
				SqlDataReader lODr;
				using (SqlConnection lOConn = SBase.Utils.newConnection())
				{
					// Account and contact table names come from SdlCache rather than being fixed
					// in the query.
					string accountTableName = SdlCache.GetSharedTableName("SdAccounts");
					string contactTableName = SdlCache.GetSharedTableName("SdContacts");

					// The first query groups uncancelled, untransferred tab rows that have a
					// reservation by reservation, account and contact. The name column is the
					// account name when AccountID is above 0, and the contact's first and last
					// name otherwise. Because ContactID is a grouping key but is not read, two
					// contacts on one reservation produce two summary rows.
					lsSql = "SELECT AccountID,ReservationID,SUM(UnitPrice),SUM(Amount),(CASE WHEN (AccountID IS NOT NULL AND AccountID > 0) " +
							"THEN (SELECT " + accountTableName+ ".Name FROM " + accountTableName + " WHERE " + accountTableName + ".AccountID = SdTransactions.AccountID) " +
							"ELSE (SELECT " + contactTableName + ".Firstname + ' ' + " + contactTableName + ".Lastname FROM " + contactTableName + " WHERE " + contactTableName + ".ContactID = SdTransactions.ContactID) END) " +
							"FROM SdTransactions " +
							" WHERE ReservationID IS NOT NULL AND PosTabID=" + SBase.Utils.SQLSetIdStr(pPosTabId) + " AND IsTransferred=" + 
							SBase.Utils.SQLBoolean(false) + " AND Cancel_TransactionID IS NULL" + 
							" GROUP BY ReservationID,AccountID,ContactID";

					lOConn.Open();
					SqlCommand lOCmd = new SqlCommand(lsSql, lOConn);
					lODr = lOCmd.ExecuteReader();

					SdhTransaction lOTran;

					while (lODr.Read())
					{
						lOTran = new SdhTransaction(Enums.TransactionTypes.Income);

						// Each summary row gets TransactionID -2, is marked POS-printed, and has
						// quantity 1.
						lOTran.TransactionID = -2;
						lOTran.PosTabID = pPosTabId;
						lOTran.IsPOSPrinted = true;
						lOTran.AccountID = SBase.Utils.SQLGetId(lODr, 0);

						lOTran.ReservationID = SBase.Utils.SQLGetId(lODr, 1);

						// Sums are negated, so tab rows totalling 250.00 produce a row of -250.00.
						// Added to the tab's own rows, allocated amounts then net to zero. The
						// comment text shows the name, the active venue's currency symbol and the
						// negated amount.
						lOTran.UnitPrice = SBase.Utils.SQLGetDecimal(lODr, 2) * -1;
						lOTran.Amount = SBase.Utils.SQLGetDecimal(lODr, 3) * -1;
						lOTran.Quantity = 1;
						lOTran.Comments = " Allocated To : " + SBase.Utils.SQLGetString(lODr, 4) + " @ " + SdlCache.ActiveVenue.CurrencySymbol + " " + lOTran.Amount.ToString("0.00");

						transList.Add(lOTran);
					}

					// The second query covers account-only rows, those with an account but no
					// reservation, grouped by account, so these are not counted again by the first
					// query.
					lsSql = "SELECT AccountID, SUM(UnitPrice), SUM(Amount)," +
							"(SELECT " + accountTableName + ".Name FROM " + accountTableName + " WHERE " + accountTableName + ".AccountID=SdTransactions.AccountID) " +
							"FROM SdTransactions WHERE ReservationID IS NULL AND AccountID IS NOT NULL AND PosTabID=" + SBase.Utils.SQLSetIdStr(pPosTabId) + " AND IsTransferred=" + SBase.Utils.SQLBoolean(false) + " AND Cancel_TransactionID IS NULL GROUP BY AccountID";


					// The first reader is closed before the second command runs on the same
					// connection.
					lODr.Close();

					lOCmd = new SqlCommand(lsSql, lOConn);
					lODr = lOCmd.ExecuteReader();

					while (lODr.Read())
					{
						lOTran = new SdhTransaction(Enums.TransactionTypes.Income);

						lOTran.TransactionID = -2;
						lOTran.PosTabID = pPosTabId;
						lOTran.IsPOSPrinted = true;
						lOTran.AccountID = SBase.Utils.SQLGetId(lODr, 0);
						
						lOTran.UnitPrice = SBase.Utils.SQLGetDecimal(lODr, 1) * -1;
						lOTran.Amount = SBase.Utils.SQLGetDecimal(lODr, 2) * -1;
						lOTran.Quantity = 1;
						lOTran.Comments = " Allocated To : " + SBase.Utils.SQLGetString(lODr, 3) + " @ " + SdlCache.ActiveVenue.CurrencySymbol + " " + lOTran.Amount.ToString("0.00");

						transList.Add(lOTran);
                    }
				}
			}
			catch (Exception e){
				// Errors are logged, not thrown. Rows added before the failure stay in the
				// returned list, so callers may receive a partial set.
				SBase.Utils.WriteLog("Could not get transactions on account/reservation" + ((e == null) ? null : e.ToString()), SBase.Utils.LogType.Error);
			}

			return transList;
		}

		/// <summary>
		/// Used to cancel all modifier transactions for a transaction
		/// </summary>
		/// <param name="pTranID">The id of the transaction that you to cancel the modifier transactions for</param>
		public static List<SdhTransaction> CancelModifierTransactions(int pTranID, string pReason, int pActiveUserId)
		{
			// Cancels every uncancelled row whose Modifier_TransactionID or ModifierExpenseTranID
			// equals pTranID, and returns a copy of each row after its cancellation. The loop runs
			// without an enclosing SQL transaction, so rows cancelled before an exception remain
			// cancelled. The exception is then rethrown wrapped.
			List<SdhTransaction> lOTranList = new List<SdhTransaction>();

			// One instance is reused for every row read, which is why each entry added to the list
			// is a copy.
			SdhTransaction lOTran = new SdhTransaction();

			SqlConnection lOConn = SBase.Utils.newConnection();
			SqlDataReader lODr;
			string lOSql = "SELECT TransactionID FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND (Modifier_TransactionID=" + SBase.Utils.SQLSetIdStr(pTranID) + " OR ModifierExpenseTranID=" + SBase.Utils.SQLSetIdStr(pTranID) + ")";

			try
			{
				lOConn.Open();
				SqlCommand lOCmd = new SqlCommand(lOSql, lOConn);
				lODr = lOCmd.ExecuteReader();
				while (lODr.Read())
				{
					int lTranId = SBase.Utils.SQLGetId(lODr, 0);
					lOTran.Load(lTranId);
					lOTran.CancelTransaction(pReason, pActiveUserId);
					// MemberwiseClone makes a shallow copy, so each list entry keeps the values of
					// its own row. Fields of reference type are still shared with the reused
					// instance.
					lOTranList.Add((SdhTransaction)lOTran.MemberwiseClone());
				}

				lODr.Close();
				lOConn.Close();
			}
			catch (Exception ex)
			{
				lOConn.Close();
				throw new Exception("Could not cancel modifier transactions", ex);
			}

			return lOTranList;
		}
	}
}
