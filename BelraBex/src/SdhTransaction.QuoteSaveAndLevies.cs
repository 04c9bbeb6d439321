/*
 * Saves one transaction, as either a quote row or a real transaction row, and then does the
 * follow-up work. saveTranQuote validates the arguments and copies them into instance fields. It
 * may build levy transactions through GenerateLevyTrans, which can adjust mAmount and mTax1 by
 * reference, and it resolves TerminalID through getRevenueAllocationID, which may call
 * GetPosRevenueID. It then inserts the row inside a SQL transaction. After the commit it can
 * create a receipt, updates balances, saves the levies through saveLevyTransactions and, for
 * currency write-offs, posts an offsetting expense. mLevyTrans is shared between levy generation
 * and levy saving, so levies are generated before the insert and saved only after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using SBase;
namespace BelraBex
{
	public partial class SdhTransaction
	{
		
		/// <summary>
		/// Returns false without touching the database when the owner or income details are
		/// missing, otherwise returns Saved. Any failure is logged and rethrown wrapped in a new
		/// Exception. pIsQuote picks the target table and sequence, and pExcludeLevies turns off
		/// both generating and saving levies. pCheckNegative lets callers keep a positive payment
		/// amount.
		/// </summary>
		bool saveTranQuote(bool pIsQuote, DateTime pDateCreated, int pAccntID, int pReserID, int pOriginalReserID, int pProductID, int pPaymentID, bool isaCashSale, bool isaReversal, bool isaTransfer, bool isRefund, int pUserID, Boolean pExcludeLevies,bool pCheckNegative = true)

		{
            // Reset first so that a rejected or failed call never reports the result of an earlier
            // successful save on the same object.
            Saved = false;
            string str;
			SqlCommand sqlComm;
			SqlConnection conn;
			SqlTransaction tran;
			
			
			try
			{
				// The connection is created here but only opened after all validation and terminal
				// resolution, just before the transaction begins.
				conn = SBase.Utils.newConnection();
                // Opening balances skip all of the normalisation below. They only need an account
                // already set on the object (mAccountID, not pAccntID), otherwise the method
                // returns false.
                if (TransactionType != Enums.TransactionTypes.OpenBalance)
                {
                    // Cash sales are detached from any account, reservation or contact, whatever
                    // IDs the caller passed.
                    if (isaCashSale)
                    {
                        pAccntID = -1;
                        pReserID = -1;
                        mContactID = -1;
                    }
                    else if(pReserID <= 0 && mContactID <= 0 && pAccntID <= 0)
                    {
                        // At least one of reservation, contact or account must identify who the
                        // transaction belongs to.
                        return false;
                    }
                    else
                    {
                        // Quotes never carry a contact. For real transactions the contact is
                        // looked up from the reservation only when neither a contact nor an
                        // account was supplied.
                        if (pIsQuote)
                            mContactID = -1;
                        else if (pReserID > 0 && mContactID <=0 && pAccntID<=0) mContactID = SdhReservation.GetContactID(pReserID);
                    }

                    // An income line needs something to charge or receive: a payment type, a
                    // product or a levy.
                    if (mTransactionType == Enums.TransactionTypes.Income && pPaymentID <= 0 && pProductID <= 0 && mLevyID <= 0)
                        return false;

                    // The venue always comes from the cached active venue, never from the caller.
                    mVenueID = SdlCache.ActiveVenue.VenueID;

                    mAccountID = pAccntID;
                    mReservationID = pReserID;

                    mProductID = pProductID;
                    mPaymentTypeID = pPaymentID;

                    mIsCashSale = isaCashSale;
                    mIsTransferred = isaTransfer;

                    if (mInHouse_DayEnd == -1) mInHouse_DayEnd = 0; // 3-8-2016 added, so as to default -1's to 0's
                    if (mDebtors_DayEnd == -1) mDebtors_DayEnd = 0; // 3-8-2016 added, so as to default -1's to 0's

                    // An existing user is kept unless the transaction belongs to a cash-up. For
                    // example, with mUserID 5 and pUserID 9, the user stays 5 when mCashUpNumber
                    // is 0 and becomes 9 when it is 3. With no user yet, pUserID is always used.
                    if (mUserID > 0)
                    {
                        mUserID = (mCashUpNumber > 0 ? pUserID : mUserID);
                    }
                    else
                    {
                        mUserID = pUserID;
                    }

                    // Blank income comments are defaulted from the cached product, using its
                    // description or its name when the description is blank. Non-refund payments
                    // fall back to the payment type instead. Each scan stops at the first ID
                    // match, and no match leaves the comment blank.
                    if ((mTransactionType == Enums.TransactionTypes.Income)
                    && (mComments == null || mComments.Trim().Length == 0))
                    {
                        if (mProductID > 0)
                        {
                            foreach (SdhProduct tProd in SdlCache.Products)
                            {
                                if (tProd.ProductID == mProductID)
                                {
                                    if ((tProd.Description == null || tProd.Description.Trim().Equals("")))
                                    {
                                        mComments = tProd.Name;
                                    }
                                    else
                                    {
                                        mComments = tProd.Description;
                                    }
                                    break;
                                }
                            }
                        }
                        else if (!isRefund)
                        {
                            foreach (SdlPaymentType tPaymentType in SdlCache.PaymentTypes)
                            {
                                if (tPaymentType.PaymentTypeID == mPaymentTypeID)
                                {
                                    if ((tPaymentType.Description == null || tPaymentType.Description.Trim().Equals("")))
                                    {
                                        mComments = tPaymentType.Name;
                                    }
                                    else
                                    {
                                        mComments = tPaymentType.Description;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else if (mComments == null || mComments.Trim().Length == 0)
                    {
                        // For non-income lines, commission payments are the only expense type that
                        // gets a default comment, and it names the reservation ID.
                        switch (mExpenseTypeID)
                        {
                            case (int)Enums.ExpenseTypes.CommissionPayments:
                                mComments = "Commission on Folio " + mReservationID.ToString();
                                break;
                        }
                    }

                    // The marker is appended through the Comments property after any defaulting,
                    // so it also lands on a comment supplied by the caller.
                    if (mProductID > 0 && mIsPOSDouble)
                    {
                        Comments += " (Dbl)";
                    }

                    // Without an explicit original reservation, the current reservation is
                    // recorded as the original.
                    if (pOriginalReserID > 0)
                        mOriginalReservationID = pOriginalReserID;
                    else
                        mOriginalReservationID = mReservationID;

                    // Cleared so that levies generated by an earlier call are not saved again by
                    // saveLevyTransactions.
                    mLevyTrans = null;

                    if ((mTransactionType == Enums.TransactionTypes.Income)
                    && (!isRefund))
                    {
                        // Levies are only generated for product sales that are not cancellations.
                        // GenerateLevyTrans can change mAmount and mTax1 by reference, and those
                        // adjusted values are the ones inserted below.
                        if ((!pExcludeLevies) && (mProductID > 0 && CancelTransactionID <= 0))
                        {
                            mLevyTrans = GenerateLevyTrans(this, ref mAmount, ref mTax1);
                        }

                        // Payment lines are stored as negative amounts. For example, Amount 250
                        // and Tax1 0 become -250 and 0. Room payments, cancelled or transferred
                        // lines, already negative amounts and calls with pCheckNegative false keep
                        // their sign.
                        if (pCheckNegative && mPaymentTypeID > 0 && mAmount > 0 && !IsCancelled && !mIsTransferred && PaymentTypeID != (int)Enums.PaymentTypes.Room)
                        {
                            mAmount *= -1;
                            mTax1 *= -1;
                        }
                    }
                }
                else if (mAccountID > 0)
                {
                    mIsOpenBalance = true;
                }
                else return false;
					

				// Stays null until BeginTransaction succeeds, so the catch below only rolls back a
				// transaction that really exists.
				tran = null;


						// Resolved before the insert because the TerminalID column is written from
						// it. This runs outside the inner try, so its errors reach only the outer
						// catch.
						TerminalID = getRevenueAllocationID();
					try
					{
					    // Holds -1 until a sequence value is drawn, so a failure before that point
					    // never leaves an earlier ID on the object.
					    mTransactionID = -1;
					    mDateCreated = pDateCreated;

                        // Only product lines whose product is not a non-accommodation type have
                        // their effective date cut to midnight.
                        bool tIsNonAccommType = SdhProducts.IsNonAccommodation(mProductID);
                        if (mProductID > 0 && !tIsNonAccommType)
                        {
                            // Because of bookings that are minute before or few hours before the day start, this would look like it should be the day before, need to strip time part
                            mDateEffective = new DateTime(mDateEffective.Year, mDateEffective.Month, mDateEffective.Day);
                        }

					    // Opened here, so nothing above holds a connection open while lookups and
					    // cache scans run.
					    conn.Open();
					    tran = conn.BeginTransaction();
					    // Quotes and real transactions draw IDs from different sequences and go to
					    // different tables. The second column is QuoteID or ReservationID, but
					    // both get mReservationID, and every other column name is shared.
					    if (pIsQuote)
					    {
					        mTransactionID = SdlSequence.GetNextValue("SdQuoteTransactions");
					        str = "INSERT INTO SdQuoteTransactions (QuoteTransactionID,QuoteID,";
					    }
					    else
					    {
					        mTransactionID = SdlSequence.GetNextValue("SdTransactions");
					        str = "INSERT INTO SdTransactions (TransactionID,ReservationID,";
					    }

					    // Quantity is raised to at least 1 so the unit price division cannot
					    // divide by zero. For example, Amount 300 with Quantity 0 gives a
					    // UnitPrice of 300, and with Quantity 3 it gives 100.
					    if (mQuantity <= 0)
					        mQuantity = 1;

					    mUnitPrice = mAmount/mQuantity;
					    // Derived from the final, possibly negated and levy-adjusted, amount and
					    // tax.
					    mTax1Perc = calcTaxPercentage(mTax1, mAmount);

					    // The column list and the values list below must keep the same order and
					    // count. Adding a column means adding its value at the matching position.
					    str = str + "PosTabID,VenueID,ProductID,UserID,AccountID,ContactID,TransferedFrom_ReservationID,Original_AccountID,BankDate";
					    str = str + ",DateCreated,DateEffective,DateChanged,ExportDate,ChangeReason,Comments,Quantity,Amount,InvRecp,IsCashSale";
					    str = str + ",IsTransferred,IsIncome,PaymentTypeID,Tax1_TaxID,Tax1,Tomsa_TransactionID,Comm_TransactionID,Package_RateNameID";
					    str = str + ",CreditNoteID,Refund_TransactionID,LevyID,ExpenseTypeID,CommissionPaid,IsOpenBalance,Change_UserID";
					    str = str + ",Conf_ReservationID,IsPOSPrinted,POSComment,Cancel_TransactionID,UnitPrice,Tax1Perc,CRSPaymentNo";
					    str = str + ",CRSChargeNo,POSRevenueID,TipPaid,TipPaid_TransactionID,PackageGroupID,POSReceipt,Tip_UserID";
					    str = str + ",Tip_TransactionID,Adults,Child1,Child2,Child3,ForexCurrencyID,ForexAmount,ForexExchangeRate,ForexSymbol";
					    str = str + ",Change_TransactionID,LevySource_TransactionID,RateNameID,CRS_TransactionID,CRS_DateCreated,POSTerminalIDs";
					    str = str + ",SalesDepartmentID,StorageAreaID,StockUpdated,StockExcluded,Room_ProductID,CostPrice,IsPrePaid,CreditNote_InvoiceID";
					    str = str + ",WriteOff_InvoiceID,IsLongStay,CashChangeAmount,Modifier_TransactionID,CategoryID,AmountInclLevies,ConsumedIndicator";
					    str = str + ",PayoutReason,ChargedByUserID,HasBeenPlated,Barcode,CreditCardReference,Originator_UserID,Debtors_DayEnd,InHouse_DayEnd";
					    str = str + ",IsPOSDouble,POSRateRuleID,TerminalID,ModifierRuleID,ModifierExpenseTranID,PosRuleCategoryID,ProcessMessage,PromotionalValue";
					    str = str + ",MealCategoryTimeID,POSRateRuleLinkID,RecipeCredit_TransactionID,RecipeExclusions,IsStockProcessed,ZapperID) VALUES (";

					    // IDs are formatted by SQLSetIdStr and text by the string helpers. Money
					    // and date values go through the parameters added inside the lock.
					    str = str + SBase.Utils.SQLSetIdStr(mTransactionID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mReservationID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mPosTabID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mVenueID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mProductID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mUserID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mAccountID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mContactID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mOriginalReservationID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mOriginalAccountID) + ",@BankDate,";
					    str = str + "@DateCreated,@DateEffective,@DateChanged,@ExportDate,";
					    str = str + Tables.SQLString("SdTransactions", "ChangeReason", mChangeReason, true) + ",";
					    str = str + Tables.SQLString("SdTransactions", "Comments", mComments, true) + ",";
					    str = str + mQuantity.ToString() + ",@Amount,";
					    str = str + Tables.SQLString("SdTransactions", "InvRecp", mInvRecp, true) + ",";
					    str = str + SBase.Utils.SQLBoolean(mIsCashSale) + ",";
					    str = str + SBase.Utils.SQLBoolean(mIsTransferred) + ",";
					    str = str + SBase.Utils.SQLBoolean(mTransactionType == Enums.TransactionTypes.Income) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mPaymentTypeID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mTax1ID) + ",";
					    str = str + "@Tax1,";
					    str = str + SBase.Utils.SQLSetIdStr(mTomsaTransID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mCommTransID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mPackageID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mCreditNoteID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mRefundID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mLevyID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mExpenseTypeID) + ",";
					    str = str + SBase.Utils.SQLBoolean(mCommissionPaid) + ",";
					    str = str + SBase.Utils.SQLBoolean(mIsOpenBalance) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mChangeByUserID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mConfResID) + ",";
					    str = str + SBase.Utils.SQLBoolean(mIsPOSPrinted) + ",";
					    str = str + Tables.SQLString("SdTransactions", "POSComment", mPOSComment, true) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mCancelTransactionID) + ",";
					    str = str + "@UnitPrice,";
					    // Invariant culture keeps a dot as the decimal separator, so 15.5 is
					    // written as 15.5 and never as 15,5, which would split the value across
					    // two columns.
					    str = str + mTax1Perc.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mCRSPaymentNo) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mCRSChargeNo) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mPOSRevenueID) + ",";
					    str = str + SBase.Utils.SQLBoolean(mTipPaid) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mTipPaid_TransactionID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mPackageGroupID) + ",";
					    str = str + Tables.SQLString("SdTransactions", "POSReceipt", mPOSReceipt, true) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mTip_UserID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mTip_TransactionID) + ",";
					    // Negative head counts are written as 0, except that an adult count of -2
					    // is kept as it is.
					    str = str + (mAdults < 0 && mAdults != -2 ? 0 : mAdults).ToString() + ",";
					    str = str + (mChild1 < 0 ? 0 : mChild1).ToString() + ",";
					    str = str + (mChild2 < 0 ? 0 : mChild2).ToString() + ",";
					    str = str + (mChild3 < 0 ? 0 : mChild3).ToString() + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mForexCurrencyID) + ",";
					    str = str + "@ForexAmount,@ForexExchangeRate,";
					    str = str + Tables.SQLString("SdTransactions", "ForexSymbol", mForexSymbol, true) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mChangeTransactionID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mLevySource_TransactionID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mRateNameID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mCRS_TransactionID) + ",";
					    str = str + "@CRS_DateCreated,";
					    str = str + SBase.Utils.SQLString(mPOSTerminalID, true) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mSalesDepartmentID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mStorageAreaID) + ",";
					    str = str + SBase.Utils.SQLBoolean(mStockUpdated) + ",";
					    str = str + SBase.Utils.SQLBoolean(mStockExcluded) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mRoom_ProductID) + ",";
					    str = str + "@CostPrice,";
					    str = str + SBase.Utils.SQLBoolean(mIsPrePaid) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mCreditNote_InvoiceID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mWriteOff_InvoiceID) + ",";
					    str = str + SBase.Utils.SQLBoolean(mIsLongStay) + ",";
					    str = str + "@CashChangeAmount,";
					    str = str + SBase.Utils.SQLSetIdStr(mModifier_TransactionID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mCategoryID) + ",";
					    str = str + "@AmountInclLevies,";
					    str = str + SBase.Utils.SQLBoolean(mConsumedIndicator) + ",";
					    str = str + SBase.Utils.SQLString(mPayoutReason, true) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mChargedByUserID) + ",";
					    str = str + SBase.Utils.SQLBoolean(mHasBeenPlated) + ",";
					    str = str + SBase.Utils.SQLString(mBarcode, true) + ",";
					    str = str + SBase.Utils.SQLString(mCreditCardReference, true) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mOriginator_UserID) + ",";
					    // Written as raw numbers after the earlier step that turned -1 into 0.
					    str = str + mDebtors_DayEnd.ToString() + "," + mInHouse_DayEnd.ToString() + ",";
					    str = str + SBase.Utils.SQLBoolean(mIsPOSDouble) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mPOSRateRuleID) + ",";
					    str = str + SBase.Utils.SQLString(mTerminalID, true) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mModifierRuleID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mModifierExpenseTranID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mPosRuleCategoryID) + ",";
					    str = str + SBase.Utils.SQLString(mProcessMessage, true) + ",";
					    str = str + "@PromotionalValue,";
					    str = str + SBase.Utils.SQLSetIdStr(mMealCategoryTimeID) + ",";
					    str = str + SBase.Utils.SQLSetIdStr(mPOSRateRuleLinkID) + ",";
                        str = str + SBase.Utils.SQLSetIdStr(this.RecipeCredit_TransactionID) + ",";
                        str = str + "@RecipeExclusions," + "@IsStockProcessed,";
					    str = str + SBase.Utils.SQLString(ZapperID, true) + ")";

					    // Command execution, commit and close all happen inside this block on the
					    // connection.
					    lock (conn)
					    {
					        sqlComm = new SqlCommand(str, conn, tran);

					        // Lines without a payment ID are banked at the current time. Payment
					        // lines use the bank date already set on the object.
					        if (pPaymentID <= 0)
					            sqlComm.Parameters.Add("@BankDate", SqlDbType.DateTime).Value = DateTime.Now;
					        else
					            sqlComm.Parameters.Add("@BankDate", SqlDbType.DateTime).Value = mBankDate;

					        sqlComm.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = mDateCreated;
					        sqlComm.Parameters.Add("@DateEffective", SqlDbType.DateTime).Value = mDateEffective;
					        sqlComm.Parameters.Add("@DateChanged", SqlDbType.DateTime).Value = mDateChanged;
					        // A newly inserted row is never marked as exported.
					        sqlComm.Parameters.Add("@ExportDate", SqlDbType.DateTime).Value = DBNull.Value;
					        sqlComm.Parameters.Add("@Amount", SqlDbType.Money).Value = mAmount;
					        sqlComm.Parameters.Add("@Tax1", SqlDbType.Money).Value = mTax1;
					        sqlComm.Parameters.Add("@AmountInclLevies", SqlDbType.Money).Value = mAmountInclLevies;
					        sqlComm.Parameters.Add("@UnitPrice", SqlDbType.Money).Value = mUnitPrice;
					        sqlComm.Parameters.Add("@ForexAmount", SqlDbType.Money).Value = mForexAmount;
					        sqlComm.Parameters.Add("@ForexExchangeRate", SqlDbType.Money).Value = mForexExchangeRate;
					        sqlComm.Parameters.Add("@CRS_DateCreated", SqlDbType.DateTime).Value = mCRS_DateCreated;
					        sqlComm.Parameters.Add("@CostPrice", SqlDbType.Money).Value = mCostPrice;
					        sqlComm.Parameters.Add("@CashChangeAmount", SqlDbType.Money).Value = mCashChangeAmount;
					        sqlComm.Parameters.Add("@PromotionalValue", SqlDbType.Money).Value = this.PromotionalValue;
					        sqlComm.Parameters.Add("@IsStockProcessed", SqlDbType.Bit).Value = this.IsStockProcessed;

					        // The exclusions are stored as one comma-separated string. An empty
					        // list becomes an empty string before SQLStringPar is applied.
					        var exclusions = string.Empty;
					        if (this.RecipeExclusions.Count > 0) exclusions = string.Join(",", this.RecipeExclusions.Select(x => x.ToString()).ToArray());

					        sqlComm.Parameters.Add("@RecipeExclusions", SqlDbType.VarChar).Value = SBase.Utils.SQLStringPar(exclusions, true);

					        // Saved becomes true only when the insert reports at least one
					        // affected row.
					        Saved = sqlComm.ExecuteNonQuery() > 0;

					        tran.Commit();
					        conn.Close();
					    }
					}
					catch (Exception ex )
					{
						// Any failure from opening the connection onwards rolls back the insert,
						// if the transaction had begun, and closes the connection. The error then
						// passes through the outer catch, which logs it and wraps it again.
						if (tran != null)
						{
							tran.Rollback();
						}
						conn.Close();
						
						throw new Exception("Error saving transactions",ex);
					}
                    // After the commit, real, non-cancelled, non-refund payment lines get a
                    // receipt. When the object had no receipt yet, the new receipt ID is kept and
                    // written back to the saved row.
                    if (!pIsQuote && !IsCancelled && !isRefund && (mPaymentTypeID > 0))
                    {  // New receipt
						var comment = "Payment Receipt on Folio " + mReservationID.ToString();
                        var aReceipts = new SdhReceipts();
                        aReceipts.Comments = comment;
						aReceipts.ReceiptID = mReceiptID;
                        aReceipts.TransactionID = mTransactionID;
                        aReceipts.Save(pUserID);
                        if (mReceiptID <= 0) {
							mReceiptID = aReceipts.ReceiptID;
							updateReceiptID(aReceipts.ReceiptID);
						}
                    }								
					
					// Runs for quotes as well, and for cash sales it receives the -1 reservation
					// ID set above.
					UpdateBalances(mReservationID);

                    // Levies are saved only after the source row exists, because each levy row is
                    // linked to mTransactionID.
                    if (!pExcludeLevies && Saved)
                    {
						saveLevyTransactions(mTransactionID, isaCashSale, pIsQuote, pUserID, mTerminalID);
					}

                    // Cleared after a successful save so the object no longer reads as changed or
                    // split.
                    ValueChanged = false;
					FromSplit = false;

                    // A positive currency write-off on a reservation is mirrored by an expense
                    // with the negated amount on the transaction's account, or on the active
                    // venue's account when there is none. For example, a write-off of 40 on folio
                    // 1234 posts -40 with no reservation and a comment naming folio 1234 and its
                    // guest.
                    if (mAmount > 0M && mReservationID > 0 && mExpenseTypeID == (int)Enums.ExpenseTypes.CurrencyWriteOff)
                    {
						
                        var aCashVenueAccFolioNo = mAccountID;
                        if (aCashVenueAccFolioNo <= 0) aCashVenueAccFolioNo = SdlCache.ActiveVenue.AccountID;
                        SdhTransaction aCashTran;
                        aCashTran = new SdhTransaction(Enums.TransactionTypes.Expense);
                        aCashTran.Initialise(Enums.TransactionTypes.Expense);
                        aCashTran.Amount = mAmount * -1;
                        aCashTran.AccountID = aCashVenueAccFolioNo;
                        aCashTran.OriginalAccountID = aCashVenueAccFolioNo;
                        aCashTran.ReservationID = -1;
                        aCashTran.ExpenseTypeID = mExpenseTypeID;
                        aCashTran.TerminalID = mTerminalID;
                        aCashTran.DateEffective = DateTime.Now;
                        aCashTran.Comments = SdlExpenseTypes.GetExpenseTypeDescription(mExpenseTypeID) + " - " + "(" + mReservationID.ToString() + " - " + SdhReservation.GetGuestName(mReservationID) + ")";
                        aCashTran.ConfResID = -1;
                        aCashTran.SaveResTran(pUserID, true);

                    }

				} catch (Exception ex) {
					// Errors from the inner block arrive here already wrapped once, so a caller
					// sees two nested wrappers around the real cause.
					SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
					throw new Exception("Error saving transactions", ex);
				}


				// Can be false without an exception when the insert affected no rows.
				return Saved;

			
		}


		
		/// <summary>
		/// Finds the revenue group of the POS terminal recorded on the row already stored under the
		/// current TransactionID. It returns 0 when there is no such row or terminal. If several
		/// rows come back, the last one read wins.
		/// </summary>
		private int GetPosRevenueID()
		 {
			int posRevenueId = 0;
            DataSet ds = new DataSet();
            using (SqlConnection conn = SBase.Utils.newConnection())
            {
                var strSQlCmd = "SELECT RevGroup FROM SdPosTerminals WHERE TerminalNo = (SELECT POSTerminalIDs FROM SdTransactions WHERE TransactionID = "
                    + TransactionID + ")";
                conn.Open();
                using (SqlCommand sqlComm = new SqlCommand(strSQlCmd.ToString(), conn))
                {

                    using (SqlDataAdapter dataAdapter = new SqlDataAdapter(sqlComm))
                    {
                        dataAdapter.Fill(ds);
                    }
                }
            }
            DataTable dt = new DataTable();
            if (ds != null && ds.Tables != null)
            {
                // After Fill the DataSet holds the single result table, possibly with no rows.
                dt = ds.Tables[0];
            }
            if (dt.Rows != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    posRevenueId = Convert.ToInt32(dr[0]);
                }
            }
			 return posRevenueId;
		 }

		/// <summary>
		/// Loads the active revenue centres, then picks a default terminal from the POS tab, the
		/// current TerminalID, the conference reservation and the product type. It both assigns and
		/// returns TerminalID. With no active centres, or when no branch below matches, TerminalID
		/// is left unchanged.
		/// </summary>
		private string getRevenueAllocationID()
		{
			List<PosRevenueStruct> listINfo = new  List<PosRevenueStruct>();
			DataSet ds = new DataSet();
			 using (SqlConnection conn = SBase.Utils.newConnection())
			{
				var strSQlCmd = "SELECT POSRevenueID,Name,IsActive,Accomodation,Conference,POS FROM SdlPOSRevenueCentres WHERE IsActive=1";
				conn.Open();
				using (SqlCommand sqlComm = new SqlCommand(strSQlCmd.ToString(), conn))
				{

					using (SqlDataAdapter dataAdapter = new SqlDataAdapter(sqlComm))
					{
						dataAdapter.Fill(ds);
					}
				}
			 }
			DataTable dt = new DataTable();
			if (ds != null && ds.Tables != null)
			{
				dt = ds.Tables[0];
			}
			if (dt.Rows != null)
			{
				foreach (DataRow dr in dt.Rows)
				{
					PosRevenueStruct ps = new PosRevenueStruct();
					ps.PosRevenueID = Convert.ToInt32(dr[0]);
					ps.Name = Convert.ToString(dr[1]);
					ps.IsActive = Convert.ToBoolean(dr[2]);
					ps.Accomodation = Convert.ToBoolean(dr[3]);
					ps.Conference = Convert.ToBoolean(dr[4]);
					ps.POS = Convert.ToBoolean(dr[5]);
				    listINfo.Add(ps);
				}
			}
			if (listINfo.Count > 0)
			{
				// For a POS tab that already has a terminal, the terminal's revenue centre
				// decides. A centre that serves both accommodation and conferences maps to Conf or
				// Acc depending on whether there is a conference reservation. Any other matched
				// centre maps to POSAdmin.
				if (PosTabID > 0 && !string.IsNullOrEmpty(TerminalID))
				{
					var revID = GetPosRevenueID();

					var result = listINfo.FirstOrDefault(C => C.PosRevenueID == revID);

					// Only a matched centre with a positive ID changes the terminal.
					if (result.PosRevenueID > 0)
					{
						if (result.Accomodation && result.Conference)
						{
							if (ConfResID > 0)
							{
								TerminalID = Enums.DefaultTerminalNo.Conf.ToString();
							}
							else
							{
								TerminalID = Enums.DefaultTerminalNo.Acc.ToString();
							}
						}
						else
						{
							TerminalID = Enums.DefaultTerminalNo.POSAdmin.ToString();
						}
					}

				}
				// Mic Folio doing a split; split transaction created as ADMIN but must be charged as ACC
				else if (TerminalID == Enums.DefaultTerminalNo.Acc.ToString())
				{
					// An Acc terminal is checked against the centre with ID 1. Accommodation keeps
					// Acc. Conference-only gives Conf when there is a conference reservation and
					// Acc otherwise. Neither leaves Acc in place.
					var result = listINfo.FirstOrDefault(C => C.PosRevenueID == 1);

					if (result.Accomodation)
					{
						TerminalID = Enums.DefaultTerminalNo.Acc.ToString();
					}
					else if (result.Conference)
					{
						if (ConfResID > 0)
						{
							TerminalID = Enums.DefaultTerminalNo.Conf.ToString();
						}
						else
						{
							TerminalID = Enums.DefaultTerminalNo.Acc.ToString();
						}
					}
				}
				else if (TerminalID == Enums.DefaultTerminalNo.Conf.ToString())
				{
					// A Conf terminal stays Conf unless centre 1 handles accommodation. In that
					// case only conference-type products stay on Conf, and everything else moves
					// to Acc.
					var result = listINfo.FirstOrDefault(C => C.PosRevenueID == 1);

					if (result.Accomodation)
					{
						if (getProductTypeTypeID() == (int)Enums.ProductTypeTypes.IsConference)
						{
							TerminalID = Enums.DefaultTerminalNo.Conf.ToString();
						}
						else
						{
							TerminalID = Enums.DefaultTerminalNo.Acc.ToString();
						}
					}
					else
					{
						TerminalID = Enums.DefaultTerminalNo.Conf.ToString();
					}
				}
				else if (PosTabID > 0)
				{
					// A POS tab without a terminal defaults to POSAdmin.
					TerminalID = Enums.DefaultTerminalNo.POSAdmin.ToString();
				}
				else if (string.IsNullOrEmpty(TerminalID) && ReservationID > 0 && AccountID <= 0)// Only interested in resevations transactions
				{
					// Reached only when no earlier branch applied, so this covers a blank terminal
					// on a reservation line with no account.
					TerminalID = Enums.DefaultTerminalNo.Acc.ToString();
				}
			}

			return TerminalID;
		}

		/// <summary>
		/// Saves the levies generated during saveTranQuote, linking each one to the saved source
		/// row and giving it the source's terminal. Along the way it rebuilds mAmountInclLevies. It
		/// does nothing when there are no levies or the source has no valid ID.
		/// </summary>
		private void saveLevyTransactions (int pSourceTransactionID, bool pIsCashSale, bool pIsQuote, int pActiveUserID, string pTerminalID)
		
		{
			if (mLevyTrans == null)
				return;
			
			
			if (mLevyTrans.Count <= 0)
				return;
			
			if (pSourceTransactionID <= 0)
				return;
			
			// The running total starts from the source amount. For example, an amount of 100 with
			// non-rebate levies of 5 and 2 plus one rebate levy gives 107.
			mAmountInclLevies = mAmount;
			
			for (var i = 0; i <= mLevyTrans.Count - 1; i ++) {
				mLevyTrans[i].LevySource_TransactionID = pSourceTransactionID;
				mLevyTrans[i].TerminalID  = pTerminalID;

				// Levy rows follow the source: quotes go to the quote table through InsertQuote,
				// and real transactions are saved through doSave with the current time as their
				// creation date.
				if (pIsQuote) {
					mLevyTrans[i].InsertQuote(DateTime.Now, mLevyTrans[i].AccountID, mLevyTrans[i].ReservationID, pActiveUserID);
				} else {
                    mLevyTrans[i].doSave(DateTime.Now, mLevyTrans[i].AccountID, mLevyTrans[i].ReservationID, mLevyTrans[i].OriginalReservationID, -1, -1, pIsCashSale, false, false, false, pActiveUserID, true, false);
                }
                
                // Rebate levies are saved but are left out of the amount-including-levies total.
                if (mLevyTrans[i].LevyRateType != (int)Enums.LevyRateTypes.Rebate)
                {
                    mAmountInclLevies += mLevyTrans[i].Amount;
                }
			}
		}
		
		/// <summary>
		/// Convenience overload for callers that only need the levy list. The amount and tax that
		/// the three-argument overload adjusts by reference are local variables starting at zero
		/// and are then discarded, so pTran's own amount and tax are not passed through those
		/// parameters.
		/// </summary>
		public static List<SdhTransaction> GenerateLevyTrans(SdhTransaction pTran)
		{
			decimal aAmount = 0;
			decimal aTax = 0;
			return GenerateLevyTrans(pTran, ref aAmount, ref aTax);
		}



    }
}
