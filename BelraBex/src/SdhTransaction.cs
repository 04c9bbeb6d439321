/*
 * Holds one financial transaction as a mutable record of identifiers, amounts, dates, flags and
 * free text, exposed through get/set properties over private fields. Both constructors assign
 * defaults: -1 for identifiers, empty strings, quantity 1, the current time for most dates, and
 * the SQL datetime minimum for the export and refund dates. They then call Initialise, which
 * resets most of that state again, records the income or expense type, and reads the venue and
 * meal category. Several flags (Invoiced, IsCancelled, IsDeposit, IsIncome, IsExpense) are worked
 * out from other fields and ignore assignments. UnitPrice and Tax1Perc fill themselves in from the
 * amount on first read while they are still zero.
 */
using System;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Data.Sql;
using System.Data.SqlClient;
using BelraBex;

namespace BelraBex 
{
    public partial class SdhTransaction
    {      

        /// <summary>
        /// Identifier fields use -1 when no record is linked; the constructors and Initialise
        /// assign that value, and derived flags such as Invoiced and IsCancelled test for a value
        /// above zero, so both -1 and 0 read as no link.
        /// </summary>
        private int mTransactionID;
        private BelraBex.Enums.TransactionTypes mTransactionType;
        private bool mIsCashSale;
        private int mReservationID;
        private int mPosTabID;
        private int mVenueID;
        private int mProductID;
        private int mLevyRateType;
        private int mPackageID;
        private int mRateNameID;
        private int mPaymentTypeID;
        private int mOriginalReservationID;
        private int mOriginalAccountID;
        private int mUserID;
        private int mAccountID;
        private int mContactID;
        private int mTomsaTransID;
        private int mCommTransID;
        private DateTime mBankDate;
        private DateTime mDateCreated;
        private DateTime mDateEffective;
        private DateTime mDateChanged;
        private DateTime mExportDate;
        private string mCashUpDate;
        private string mChangeReason;
        private int mChangeByUserID;
        private string mComments;
        /// <summary>
        /// Quantity is a short, so it cannot hold values beyond 32767 either way; it defaults to 1
        /// and is the divisor when UnitPrice is derived.
        /// </summary>
        private short mQuantity;
        private int mConfResID;
        private bool mValueChanged;
        private bool mFromSplit;
        private decimal mCashChangeAmount;
        /// <summary>
        /// mAmount is the base for the derived UnitPrice and Tax1Perc values; once either of those
        /// has been cached, a later change to mAmount does not refresh it.
        /// </summary>
        private decimal mAmount;
        private decimal mUnitPrice;
        private int mTax1ID;
        private decimal mTax1;
        private decimal mAmountInclLevies;
        private bool mIsTransferred;
        private bool mIsPOSPrinted;
        private string mPOSComment;
        private string mInvRecp;
        private string mBarcode;
        private string mCreditCardReference;
        private int mOriginator_UserID;
        /// <summary>
        /// Held as a double while the amounts are decimals; a zero here makes the Tax1Perc getter
        /// recompute it from mTax1 and mAmount on that read.
        /// </summary>
        private double mTax1Perc;
        private string mTerminalID;
        private bool mIsLongStay;
        private int mPackageGroupID;
        private int mCreditNoteID;    
        private int mRefundID;
        private int mLevyID;
        private int mExpenseTypeID;
        private bool mCommissionPaid;
        private bool mIsOpenBalance;
        private decimal mRefundAmount;
        private DateTime mRefundDate;
        private string mRefundComments;
        private int mRefundUserID;
        private int mReceiptID;
        private int mInvoiceID;
        private int mCancelTransactionID;
        private int mCRSPaymentNo;
        private int mCRSChargeNo;
        private int mPOSRevenueID;
        private bool mTipPaid;
        private int mTipPaid_TransactionID;
        private string mPOSReceipt;
        private int mTip_UserID;
        private int mTip_TransactionID;
        private short mAdults;
        private short mChild1;
        private short mChild2;
        private short mChild3;
        private int mForexCurrencyID;
        private decimal mForexAmount;
        private decimal mForexExchangeRate;
        private string mForexSymbol;
        private int mChangeTransactionID;
        private int mLevySource_TransactionID;
        /// <summary>
        /// Null until assigned: neither constructor nor Initialise creates this list, unlike
        /// mRecipeExclusions, so code reading LevyTrans has to allow for null before iterating.
        /// </summary>
        private List<SdhTransaction> mLevyTrans;
        private int mCRS_TransactionID;
        private DateTime mCRS_DateCreated;
        private string mPOSTerminalID;
        private int mSalesDepartmentID;
        private int mStorageAreaID;
        private bool mStockUpdated;
        private bool mStockExcluded;
        private int mRoom_ProductID;
        private decimal mCostPrice;
        private bool mIsPrePaid;
        private int mPastel_ExportID;
        private int mCreditNote_InvoiceID;
        private int mWriteOff_InvoiceID;
        private int mModifier_TransactionID;
        private int mCategoryID;
        private int mMonthEndID;
        private int mSalesReconID;
        private int mCashUpNumber;
        private int mReversed_MonthEndID;
        private int mReversed_SalesReconID;
        private int mReversed_CashUpNumber;
        private bool mConsumedIndicator;
        private string mPayoutReason;
        private int mChargedByUserID;
        private bool mHasBeenPlated;
        private int mPaymentDeviceID;
        private int mDebtors_DayEnd;
        private int mInHouse_DayEnd;
        private int mPOSRateRuleID;
        private int mPOSRateRuleLinkID;
        private int mModifierRuleID;
        private int mModifierExpenseTranID;
        private int mPosRuleCategoryID;
        private string mProcessMessage;
        private bool mIsQoute;
        private bool mIsStockProcessed;
        private bool mIsPOSDouble;
        private decimal mPromotionalValue;
        private int mMealCategoryTimeID;
        private int mRecipeCredit_TransactionID;
        private List<int> mRecipeExclusions;


        public int RecipeCredit_TransactionID
        {
            get { return mRecipeCredit_TransactionID; }
            set { mRecipeCredit_TransactionID = value; }
        }

        /// <summary>
        /// Never returns null: if the field was cleared by assigning null, the getter creates and
        /// keeps a new empty list, so callers can add exclusions straight away. The field's own
        /// list is returned, so items added through it are kept on this transaction.
        /// </summary>
        public List<int> RecipeExclusions
        {
            get
            {
                if (mRecipeExclusions == null)
                {
                    mRecipeExclusions = new List<int>();
                }
                return mRecipeExclusions;
            }
            set { mRecipeExclusions = value; }
        }

        public decimal PromotionalValue
        {
            get { return mPromotionalValue; }
            set { mPromotionalValue = value; }
        }

        /// <summary>
        /// True only when InvoiceID is above zero; the default -1 and a 0 both read as not
        /// invoiced. The setter discards any value, so the flag changes only through InvoiceID.
        /// </summary>
        public bool Invoiced
        {
            get { return mInvoiceID > 0; }
            set { }
        }

        public int MealCategoryTimeID
        {
            get { return mMealCategoryTimeID; }
            set
            {
                mMealCategoryTimeID = value;
            }
        }


        public int PosRuleCategoryID
        {
            get { return mPosRuleCategoryID; }
            set { mPosRuleCategoryID = value; }
        }
        
        public int ModifierExpenseTranID { 
          get { return mModifierExpenseTranID; }
          set { mModifierExpenseTranID = value; }
        }

        public int ModifierRuleID { 
            get { return mModifierRuleID; }
            set { mModifierRuleID = value; }
        }
        
        public int POSRateRuleID {
              get { return mPOSRateRuleID; }
              set { mPOSRateRuleID = value; }
        }

        public int POSRateRuleLinkID {
              get { return mPOSRateRuleLinkID; }
              set { mPOSRateRuleLinkID = value; }
        }

        public bool IsPOSDouble
        {
            get { return mIsPOSDouble; }
            set { mIsPOSDouble = value; }
        }
        public bool HasBeenPlated
        {
            get { return mHasBeenPlated; }
            set { mHasBeenPlated = value; }
         }

        public int ChargedByUserID
        {
            get { return mChargedByUserID; }
            set { mChargedByUserID = value; }
        }

        public string PayoutReason
        {
            get { return mPayoutReason; }
            set { mPayoutReason = value; }
        }

        public bool ConsumedIndicator
        {
            get { return mConsumedIndicator; }
            set { mConsumedIndicator = value; }
        }

        public int MonthEndID
        {
            get { return mMonthEndID; }
            set { mMonthEndID = value; }
        }

        public int SalesReconID
        {
            get { return mSalesReconID; }
            set { mSalesReconID = value; }
        }

        public int CashUpNumber
        {
            get { return mCashUpNumber; }
            set { mCashUpNumber = value; }
        }

        public int Reversed_MonthEndID
        {
            get { return mReversed_MonthEndID; }
            set { mReversed_MonthEndID = value; }
        }

        public int Reversed_SalesReconID
        {
            get { return mReversed_SalesReconID; }
            set { mReversed_SalesReconID = value; }
        }

        public int Reversed_CashUpNumber
        {
            get { return mReversed_CashUpNumber; }
            set { mReversed_CashUpNumber = value; }
        }

        public string TerminalID
        {
            get { return mTerminalID; }
            set { mTerminalID = value; }
        }

        public int CategoryID
        {
            get { return mCategoryID; }
            set { mCategoryID = value;
                   // Any value of zero or below is normalised to -1: setting 0 stores -1 and
                   // setting 5 stores 5, so readers see -1 as the single no-category value.
                   if (mCategoryID <= 0) mCategoryID = -1; 
            }
        }

        public int Modifier_TransactionID
        {
            get { return mModifier_TransactionID; }
            set { mModifier_TransactionID = value; }
        }

        public int StorageAreaID
        {
            get { return mStorageAreaID; }
            set { mStorageAreaID = value; }
        }

        public int SalesDepartmentID
        {
            get { return mSalesDepartmentID; }
            set { mSalesDepartmentID = value; }
        }

        public string POSTerminalID
        {
            get { return mPOSTerminalID; }
            set { mPOSTerminalID = value; }
        }

        public int CRS_TransactionID
        {
            get { return mCRS_TransactionID; }
            set { mCRS_TransactionID = value; }
        }

        public DateTime CRS_DateCreated
        {
            get { return mCRS_DateCreated; }
            set { mCRS_DateCreated = value; }
        }

        public List<SdhTransaction> LevyTrans
        {
            get { return mLevyTrans; }
            set { mLevyTrans = value; }
        }



        public int RateNameID {
            get { return mRateNameID; }
            set { mRateNameID = value; }
        }

        public int LevySource_TransactionID
        {
            get { return mLevySource_TransactionID; }
            set { mLevySource_TransactionID = value; }
        }

        public int ForexCurrencyID {
            get { return mForexCurrencyID; }
            set { mForexCurrencyID = value; }
        }

        public decimal ForexAmount {
            get { return mForexAmount; }
            set { mForexAmount = value; }
        }

        public decimal ForexExchangeRate {
            get { return mForexExchangeRate; }
            set { mForexExchangeRate = value; }
        }

        public string ForexSymbol {
            get { return mForexSymbol; }
            set { mForexSymbol = value; }
        }

        public int ChangeTransactionID {
            get { return mChangeTransactionID; }
            set { mChangeTransactionID = value; }
        }

        public short Adults{
            get { return mAdults; }
            set { mAdults = value; }
        }

        public short Child1{
            get { return mChild1; }
            set { mChild1 = value; }
        }

        public short Child2{
            get { return mChild2; }
            set { mChild2 = value; }
        }

        public short Child3{
            get { return mChild3; }
            set { mChild3 = value; }
        }

        public string POSReceipt{
            get { return mPOSReceipt; }
            set { mPOSReceipt = value; }
        }

        public int Tip_UserID {
            get { return mTip_UserID; }
            set { mTip_UserID = value; }
        }
        
        public bool TipPaid {
            get { return mTipPaid; }
            set { mTipPaid = value; }
        }

        public int TipPaid_TransactionID {
            get { return mTipPaid_TransactionID; }
            set { mTipPaid_TransactionID = value; }
        }

        public int POSRevenueID {
            get { return mPOSRevenueID; }
            set { mPOSRevenueID = value; }
        }

        public int CRSPaymentNo {
            get { return mCRSPaymentNo; }
            set { mCRSPaymentNo = value; }
        }

        public int CRSChargeNo {
            get { return mCRSChargeNo; }
            set { mCRSChargeNo = value; }
        }

        public int TransactionID {
            get { return mTransactionID; }
            set { mTransactionID = value; }
        }

        public int ReceiptID {
            get { return mReceiptID; }
            set { mReceiptID = value; }
        }

        public int InvoiceID {
            get { return mInvoiceID; }
            set { mInvoiceID = value; }
        }

        public string InvRecp {
            get { return mInvRecp; }
            set { mInvRecp = value; }
        }
        
        public int ChangeByUserID {
            get { return mChangeByUserID; }
            set { mChangeByUserID = value; }
        }

        public bool IsDeposit {
            get {
                // Only transactions with a payment type above zero can count. Dates are compared
                // by calendar day: an effective date of the 10th against a bank date of the 5th
                // gives true, while the same day at different times gives false, as does an
                // effective day before the bank day.
                if (this.mPaymentTypeID > 0) return this.DateEffective.Date > this.BankDate.Date; 
                return false;
            }
            // Assignments are ignored; the value is always derived from PaymentTypeID,
            // DateEffective and BankDate.
            set { }
        }

        public bool IsIncome {
            get {

                  // Compares against the stored type only; a transaction whose type is neither
                  // Income nor Expense reads false from both IsIncome and IsExpense. Writes to
                  // this property are discarded, so the type changes only through TransactionType
                  // or Initialise.
                  if (mTransactionType == Enums.TransactionTypes.Income) {
                      return true;
                  } else {
                      return false;
                }
            }
            set { }
        }

        public bool IsExpense {
            get {

                if (mTransactionType == Enums.TransactionTypes.Expense)
                {
                    return true;
                }
                else{
                    
                    return false;
                }
            }
            // As with IsIncome, writes are discarded; change TransactionType instead.
            set { }
        }

        /// <summary>
        /// Set by Initialise from its argument; the parameterless constructor makes every new
        /// instance Income unless this is changed afterwards.
        /// </summary>
        public Enums.TransactionTypes TransactionType
        {
            get { return mTransactionType; }
            set { mTransactionType = value; }
        }

        public bool IsCashSale {
            get { return mIsCashSale; }
            set { mIsCashSale = value; }
        }

        public int ReservationID {
            get { return mReservationID; }
            set { mReservationID = value; }
        }

        public int PosTabID {
            get { return mPosTabID; }
            set { mPosTabID = value; }
        }


        public int OriginalReservationID {
            get { return mOriginalReservationID; }
            set { mOriginalReservationID = value; }
        }

        public int OriginalAccountID {
            get { return mOriginalAccountID; }
            set { mOriginalAccountID = value; }
        }

        public int VenueID {
            get { return mVenueID; }
            set { mVenueID = value; }
        }

        public int TomsaTransID {
            get { return mTomsaTransID; }
            set { mTomsaTransID = value; }
        }

        public int CommTransID {
            get { return mCommTransID; }
            set { mCommTransID = value; }
        }

        public int ProductID {
            get { return mProductID; }
            set { mProductID = value; }
        }

        public int LevyRateType {
            get { return mLevyRateType; }
            set { mLevyRateType = value; }
        }

        public int PackageID {
            get { return mPackageID; }
            set { mPackageID = value; }
        }

        public int PaymentTypeID {
            get { return mPaymentTypeID; }
            set { mPaymentTypeID = value; }
        }

        public int UserID {
            get { return mUserID; }
            set { mUserID = value; }
        }

        public int AccountID {
            get { return mAccountID; }
            set { mAccountID = value; }
        }

        public int ContactID {
            get { return mContactID; }
            set { mContactID = value; }
        }

        public int ConfResID {
            get { return mConfResID; }
            set { mConfResID = value; }
        }

        public short Quantity {
            get { return mQuantity; }
            set { mQuantity = value; }
        }
       
        /// <summary>
        /// Defaults to the moment of construction; IsDeposit compares only its Date part with
        /// DateEffective.
        /// </summary>
        public DateTime BankDate {
            get { return mBankDate; }
            set { mBankDate = value;}
        }

        public DateTime DateCreated {
            get { return mDateCreated; }
            set { mDateCreated = value;}
        }

        public DateTime DateEffective {
            get { return mDateEffective; }
            set { mDateEffective = value;}
        }

        public DateTime DateChanged {
            get { return mDateChanged; }
            set { mDateChanged = value; }
        }

        public DateTime ExportDate
        {
            get { return mExportDate; }
            set { mExportDate = value; }
        }

        public string ChangeReason {
            get { return mChangeReason; }
            set { mChangeReason = value;}
        }

        public string Comments {
            get { return mComments; }
            set { mComments = value; }
        }

        public bool ValueChanged {
            get { return mValueChanged; }
            set { mValueChanged = value; }
        }

        public bool FromSplit {
            get { return mFromSplit; }
            set { mFromSplit = value; }
        }

        public decimal Amount{
            get { return mAmount; }
            set { mAmount = value; }
        }

        public decimal CashChangeAmount{
            get { return mCashChangeAmount; }
            set { mCashChangeAmount = value; }
        }

        public decimal UnitPrice{
            get {
                // Derives the price from the total when none was stored. For example, Amount 150
                // with Quantity 3 yields 50, which is then cached in the field, so a later change
                // to Amount or Quantity leaves the cached price as it was until UnitPrice is set
                // back to zero. The quantity check keeps the division from throwing
                // DivideByZeroException. A zero amount gives zero, so the division runs again on
                // the next read. An uneven total such as 100 over 3 keeps full decimal precision,
                // since nothing here rounds.
                if ((mUnitPrice == decimal.Zero) && mQuantity != 0) mUnitPrice = mAmount / mQuantity;
  
                return mUnitPrice;
            }
            // Storing a non-zero value overrides the derivation; storing zero turns it back on for
            // the next read.
            set { mUnitPrice = value; }
        }

        public double Tax1Perc{
            get {
                // When the stored percentage is zero, it is computed from Tax1 and Amount by
                // calcTaxPercentage and cached. A computed result of zero cannot be told apart
                // from an uncomputed one, so in that case the calculation repeats on every read.
                // As with UnitPrice, later changes to Tax1 or Amount do not update a cached
                // non-zero value.
                if(mTax1Perc == 0)
                mTax1Perc = calcTaxPercentage(mTax1, mAmount);
                return mTax1Perc; 
            }
            set { mTax1Perc = value; }
        }

        public bool IsLongStay{
            get { return mIsLongStay; }
            set { mIsLongStay = value; }
        }

        /// <summary>
        /// Auto-property with no m-prefixed field; neither constructor nor Initialise assigns it,
        /// so it starts false and Initialise keeps whatever it held.
        /// </summary>
        public bool Saved { get; set; }

        public decimal AmountInclLevies {
            get { return mAmountInclLevies; }
            set { mAmountInclLevies = value; }
        }

        public string Barcode {
            get { return mBarcode; }
            set { mBarcode = value; }
        }

        public string CreditCardReference 
        {
              get { return mCreditCardReference; }
              set { mCreditCardReference = value; }
        }

        public int Originator_UserID {
            get { return mOriginator_UserID; }
            set { mOriginator_UserID = value; }
        }

        public decimal Tax1{
            get { return mTax1; }
            set { mTax1 = value; }
        }

         public int Tax1ID{
            get { return mTax1ID; }
            set { mTax1ID = value; }
        }

        public bool IsTransferred {
            get { return mIsTransferred; }
            set { mIsTransferred = value; }
        }

        public bool IsPOSPrinted {
            get { return mIsPOSPrinted; }
            set { mIsPOSPrinted = value; }
        }

        public string POSComment {
            get { return mPOSComment; }
            set { mPOSComment = value; }
        }

        public int CreditNoteID {
            get { return mCreditNoteID; }
            set { mCreditNoteID = value; }
        }

        public int RefundID {
            get { return mRefundID; }
            set { mRefundID = value; }
        }

        public int LevyID {
            get { return mLevyID; }
            set { mLevyID = value; }
        }

        public int ExpenseTypeID {
            get { return mExpenseTypeID; }
            set { mExpenseTypeID = value; }
        }

        public bool CommissionPaid {
            get { return mCommissionPaid; }
            set { mCommissionPaid = value; }
        }

        public bool IsOpenBalance {
            get { return mIsOpenBalance; }
            set { mIsOpenBalance = value; }
        }

        public decimal RefundAmount {
            get { return mRefundAmount; }
            set { mRefundAmount = value; }
        }

        public DateTime RefundDate {
            get { return mRefundDate; }
            set { mRefundDate = value; }
        }

        public string RefundComments {
            get { return mRefundComments; }
            set { mRefundComments = value; }
        }

        public int RefundUserID
        {
            get { return mRefundUserID; }
            set { mRefundUserID = value; }
        }

        public int CancelTransactionID
        {
            get { return mCancelTransactionID; }
            set { mCancelTransactionID = value; }
        }

        public bool IsCancelled
        {
            // Derived from CancelTransactionID being above zero; assignments are ignored, so a
            // transaction is marked cancelled by setting CancelTransactionID.
            get { return mCancelTransactionID > 0; }
            set { }
        }

        public bool StockUpdated
        {
            get { return mStockUpdated; }
            set { mStockUpdated = value; }
        }

        public bool StockExcluded
        {
            get { return mStockExcluded; }
            set { mStockExcluded = value; }
        }

        public int Room_ProductID
        {
            get { return mRoom_ProductID; }
            set { mRoom_ProductID = value; }
        }


        public decimal CostPrice
        {
            get { return mCostPrice; }
            set { mCostPrice = value; }
        }

        public bool IsPrePaid
        {
            get { return mIsPrePaid; }
            set { mIsPrePaid = value; }
        }

        public int Pastel_ExportID
        {
            get { return mPastel_ExportID; }
            set { mPastel_ExportID = value; }
        }


        public int CreditNote_InvoiceID
        {
            get { return mCreditNote_InvoiceID; }
            set { mCreditNote_InvoiceID = value; }
        }


        public int WriteOff_InvoiceID
        {
            get { return mWriteOff_InvoiceID; }
            set { mWriteOff_InvoiceID = value; }
        }


        public int PaymentDeviceID
        {
            get { return mPaymentDeviceID; }
            set { mPaymentDeviceID = value; }
        }

        //ProcessMessage
        public string ProcessMessage
        {
            get { return mProcessMessage; }
            set { mProcessMessage = value; }
        }

        //IsQoute
        public bool IsQoute
        {
            get { return mIsQoute; }
            set { mIsQoute = value; }
        }

        /// <summary>
        /// Auto-property with no m-prefixed field; Initialise sets it to an empty string, so it
        /// stays non-null after construction unless a caller assigns null.
        /// </summary>
        public string ZapperID { get; set; }

        public bool IsStockProcessed
        {
            get { return mIsStockProcessed; }
            set { mIsStockProcessed = value; }
        }
        #region Constructors

         /// <summary>
         /// Assigns defaults straight to the fields, then calls Initialise with the given type,
         /// which overwrites most of them again. Only fields that Initialise does not reset keep
         /// what is assigned here, such as mTerminalID, mBarcode, mChangeReason,
         /// mOriginator_UserID, mLevyRateType and mInvoiceID.
         /// </summary>
         public SdhTransaction(Enums.TransactionTypes isIncomeExpense)
        {
            mTransactionID = -1;
            mReservationID = -1;
            mPosTabID = -1;
            mPOSComment = "";
            mInvRecp = "";
            mVenueID = -1;
            mProductID = -1;
            // LevyRateType starts at 1 rather than -1, and Initialise does not change it, so the
            // constructors are where its default is set.
            mLevyRateType = 1;
            mPackageID = -1;
            mRateNameID = -1;
            mPaymentTypeID = -1;
            mOriginalReservationID = -1;
            mOriginalAccountID = -1;
            mUserID = -1;
            mAccountID = -1;
            mContactID = -1;
            mTomsaTransID = -1;
            mCommTransID = -1;
            // Each DateTime.Now call reads the clock separately, so the bank, created, effective
            // and changed dates can differ slightly; Initialise then replaces them with fresh
            // readings.
            mBankDate = DateTime.Now;
            mDateCreated = DateTime.Now;
            mDateEffective = DateTime.Now;
            mDateChanged = DateTime.Now;
            // SqlDateTime.MinValue is used rather than DateTime.MinValue because a SQL Server
            // datetime column cannot hold DateTime.MinValue, so this default stays within the
            // range that column type accepts.
            mExportDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            mCashUpDate = "";
            mChangeReason = "";
            mChangeByUserID = -1;
            mComments = "";
            // Starting at 1 also means UnitPrice can be derived from Amount without a quantity
            // being set first.
            mQuantity = 1; 
            mConfResID = -1;
            mTax1ID = -1;
            mBarcode = "";
            mCreditCardReference = "";
            mOriginator_UserID = -1;
            mTerminalID = "";
            mPackageGroupID = -1;
            mCreditNoteID = -1;
            mRefundID = -1;
            mLevyID = -1;
            mExpenseTypeID = -1;
            mRefundDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            mRefundComments = String.Empty ;
            mRefundUserID = -1;
            mReceiptID = -1;
            mInvoiceID = -1;
            mCancelTransactionID = -1;
            mCRSPaymentNo = -1;
            mCRSChargeNo = -1;
            mPOSRevenueID = -1;
            mTipPaid_TransactionID = -1;
            mPOSReceipt = "";
            mTip_UserID = -1;
            mTip_TransactionID = -1;
            mForexCurrencyID = -1;
            mForexSymbol = "";
            mChangeTransactionID = -1;
            mLevySource_TransactionID = -1;
            mCRS_TransactionID = -1;
            mCRS_DateCreated = DateTime.Now;
            mPOSTerminalID = "";
            mSalesDepartmentID = -1;
            mStorageAreaID = -1;
            mRoom_ProductID = -1;
            mPastel_ExportID = -1;
            mCreditNote_InvoiceID = -1;
            mWriteOff_InvoiceID = -1;
            mModifier_TransactionID = -1;
            mCategoryID = -1;
            mMonthEndID = -1;
            mSalesReconID = -1;
            mCashUpNumber = -1;
            mReversed_MonthEndID = -1;
            mReversed_SalesReconID = -1;
            mReversed_CashUpNumber = -1;
            mPayoutReason = String.Empty;
            mChargedByUserID = -1;
            mPaymentDeviceID = -1;
            mPOSRateRuleID = -1;
            mPOSRateRuleLinkID = -1;
            mModifierRuleID = -1;
            mModifierExpenseTranID = -1;
            mPosRuleCategoryID = -1;
            mProcessMessage = String.Empty;
            mMealCategoryTimeID = -1;
            mRecipeCredit_TransactionID = -1;
            // Created here and again in Initialise, so every constructed instance starts with its
            // own empty exclusion list.
            mRecipeExclusions = new List<int>();

            // Runs last, so its values win over the assignments above for every field it touches.
            // It also reads the venue ID from SdlCache.ActiveVenue and the meal category from
            // GetMealCategoryEnum, so both must be usable whenever a transaction is constructed.
            Initialise(isIncomeExpense);

        }

         /// <summary>
         /// Applies the same field defaults as the typed constructor, but fixes the transaction
         /// type to Income.
         /// </summary>
         public SdhTransaction()
         {
             mTransactionID = -1;
             mReservationID = -1;
             mPosTabID = -1;
             mPOSComment = "";
             mInvRecp = "";
             mVenueID = -1;
             mProductID = -1;
             mLevyRateType = 1;
             mPackageID = -1;
             mRateNameID = -1;
             mPaymentTypeID = -1;
             mOriginalReservationID = -1;
             mOriginalAccountID = -1;
             mUserID = -1;
             mAccountID = -1;
             mContactID = -1;
             mTomsaTransID = -1;
             mCommTransID = -1;
             mBankDate = DateTime.Now;
             mDateCreated = DateTime.Now;
             mDateEffective = DateTime.Now;
             mDateChanged = DateTime.Now;
             mExportDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
             mCashUpDate = "";
             mChangeReason = "";
             mChangeByUserID = -1;
             mComments = "";
             mQuantity = 1; 
             mConfResID = -1;
             mTax1ID = -1;
             mBarcode = "";
             mCreditCardReference = "";
             mOriginator_UserID = -1;
             mTerminalID = "";
             mPackageGroupID = -1;
             mCreditNoteID = -1;
             mRefundID = -1;
             mLevyID = -1;
             mExpenseTypeID = -1;
             mRefundDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
             mRefundComments = String.Empty;
             mRefundUserID = -1;
             mReceiptID = -1;
             mInvoiceID = -1;
             mCancelTransactionID = -1;
             mCRSPaymentNo = -1;
             mCRSChargeNo = -1;
             mPOSRevenueID = -1;
             mTipPaid_TransactionID = -1;
             mPOSReceipt = "";
             mTip_UserID = -1;
             mTip_TransactionID = -1;
             mForexCurrencyID = -1;
             mForexSymbol = "";
             mChangeTransactionID = -1;
             mLevySource_TransactionID = -1;
             mCRS_TransactionID = -1;
             mCRS_DateCreated = DateTime.Now;
             mPOSTerminalID = "";
             mSalesDepartmentID = -1;
             mStorageAreaID = -1;
             mRoom_ProductID = -1;
             mPastel_ExportID = -1;
             mCreditNote_InvoiceID = -1;
             mWriteOff_InvoiceID = -1;
             mModifier_TransactionID = -1;
             mCategoryID = -1;
             mMonthEndID = -1;
             mSalesReconID = -1;
             mCashUpNumber = -1;
             mReversed_MonthEndID = -1;
             mReversed_SalesReconID = -1;
             mReversed_CashUpNumber = -1;
             mPayoutReason = String.Empty;
             mChargedByUserID = -1;
             mPaymentDeviceID = -1;
             mPOSRateRuleID = -1;
             mPOSRateRuleLinkID = -1;
             mModifierRuleID = -1;
             mModifierExpenseTranID = -1;
             mPosRuleCategoryID = -1;
             mProcessMessage = String.Empty;
             mMealCategoryTimeID = -1;
             mRecipeCredit_TransactionID = -1;
             mRecipeExclusions = new List<int>();

             Initialise(BelraBex.Enums.TransactionTypes.Income);
        }

         /// <summary>
         /// Resets the transaction to a fresh state of the given type and can be called on an
         /// existing instance to reuse it. It does not touch Amount, UnitPrice, Tax1Perc,
         /// AmountInclLevies, CashChangeAmount, InvoiceID, PromotionalValue, IsQoute, FromSplit,
         /// ValueChanged, LevyTrans or Saved, so those carry over from before the call; a cached
         /// UnitPrice or Tax1Perc stays in place.
         /// </summary>
         public void Initialise(BelraBex.Enums.TransactionTypes isIncomeExpense){
             mTransactionType = isIncomeExpense;
             mTransactionID = -1;
             mReservationID = -1;
             mPosTabID = -1;
             mAccountID = -1;
             mContactID = -1;
             mPackageID = -1;
             mProductID = -1;
             mLevyID = -1;
             mPaymentTypeID = -1;
             mExpenseTypeID = -1;
             mTomsaTransID = -1;
             mCommTransID = -1;
             mCreditNoteID = -1;
             mRefundID = -1;
             mChangeByUserID = -1;
             mTax1ID = -1;
             mTax1 = decimal.Zero;
             mQuantity = 1; 
             mConfResID = -1;
             // Reads the current venue from the cache, so ActiveVenue must be non-null or this
             // line throws NullReferenceException; each transaction takes whichever venue is
             // active at the moment it is initialised.
             mVenueID = SdlCache.ActiveVenue.VenueID;
             mUserID = -1;
             mOriginalReservationID = -1;
             mOriginalAccountID = -1;
             mIsCashSale = false;
             mIsTransferred = false;
             mIsPOSPrinted = false;
             mPOSComment = "";
             mBankDate = DateTime.Now;
             mDateCreated = DateTime.Now;
             mDateEffective = DateTime.Now;
             mDateChanged = DateTime.Now;
             mExportDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
             mCashUpDate = "";
             mComments = "";
             mCommissionPaid = false;
             mIsOpenBalance = false;
             mRefundAmount = decimal.Zero;
             mRefundDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
             mRefundComments = String.Empty ;
             mRefundUserID = -1;
             mCancelTransactionID = -1;
             mReceiptID = -1;
             mCRSPaymentNo = -1;
             mCRSChargeNo = -1;
             mPOSRevenueID = -1;
             mPackageGroupID = -1;
             mTipPaid = false;
             mTipPaid_TransactionID = -1;
             mTip_UserID = -1;
             mPOSReceipt = "";
             mTip_TransactionID = -1;
             mAdults = 0;
             mChild1 = 0;
             mChild2 = 0;
             mChild3 = 0;
             mForexCurrencyID = -1;
             mForexAmount = decimal.Zero;
             mForexExchangeRate = decimal.Zero;
             mForexSymbol = "";
             mChangeTransactionID = -1;
             mLevySource_TransactionID = -1;
             mRateNameID = -1;
             mCRS_TransactionID = -1;
             mCRS_DateCreated = DateTime.Now;
             mPOSTerminalID = "";
             mSalesDepartmentID = -1;
             mStorageAreaID = -1;
             mStockUpdated = false;
             mStockExcluded = false;
             mRoom_ProductID = -1;
             mCostPrice = decimal.Zero;
             mIsPrePaid = false;
             mPastel_ExportID = -1;
             mCreditNote_InvoiceID = -1;
             mWriteOff_InvoiceID = -1;
             mIsLongStay = false;
             mModifier_TransactionID = -1;
             // Assigned through the property rather than the field, so the setter's normalisation
             // applies; -1 passes through unchanged.
             CategoryID = -1;
             mMonthEndID = -1;
             mSalesReconID = -1;
             mCashUpNumber = -1;
             mReversed_MonthEndID = -1;
             mReversed_SalesReconID = -1;
             mReversed_CashUpNumber = -1;
             mConsumedIndicator = false;
             mPayoutReason = String.Empty;
             mChargedByUserID = -1;
             mHasBeenPlated = false;
             mDebtors_DayEnd = 0;
             mInHouse_DayEnd = 0;
             mPOSRateRuleID = -1;
             mPOSRateRuleLinkID = -1;
             mModifierRuleID = -1;
             mModifierExpenseTranID = -1;
             mPosRuleCategoryID = -1;
             mIsPOSDouble = false;
             mProcessMessage = String.Empty;
             // Filled from GetMealCategoryEnum here, so the value is fixed at construction or
             // reset and is not recomputed by later reads of MealCategoryTimeID.
             mMealCategoryTimeID = GetMealCategoryEnum();
             mRecipeCredit_TransactionID = -1;
             mRecipeExclusions = new List<int>();
             // IsStockProcessed, ZapperID and CreditCardReference are set through their
             // properties; ZapperID has no m-prefixed field and gets its starting value only here.
             IsStockProcessed = false;
             ZapperID = "";
             CreditCardReference = String.Empty;
         }
        #endregion

    }
}
