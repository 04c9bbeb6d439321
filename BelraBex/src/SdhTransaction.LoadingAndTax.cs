/*
 * Loads transaction rows from SdTransactions into SdhTransaction objects, and works out tax
 * amounts and percentages, the current meal period and several row counts used as checks.
 * LoadTransactions builds one wide SELECT, copies each row into this instance's fields by column
 * position, fills in derived values, then clones the instance into the result list. Load,
 * LoadExistingTransactions and AllocateAccommodation all go through LoadTransactions. The CalcTax
 * overloads narrow down to one formula that takes the tax portion out of a tax-inclusive amount,
 * switching to a long-stay rate when the tax's rule applies. Changing the account or folio and
 * allocating accommodation set fields and then hand off to EditTransaction.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections.Generic;
using SBase;

namespace BelraBex
{
    public partial class SdhTransaction
    {
        /// <summary>
        /// Returns the current meal period as an int value of Enums.MealCategoryTimes, or -1 when
        /// the time falls in none. ParseExact with a time-only format gives today's date at that
        /// time, so every comparison is against today. Example with breakfast end 10:00, dinner
        /// start 17:00 and dinner end 22:00: 08:00 gives Breakfast, 12:00 gives Lunch, 18:00 gives
        /// Dinner and 23:00 gives -1. Each upper bound is inclusive, so exactly 10:00 is still
        /// Breakfast.
        /// </summary>
        public static int GetMealCategoryEnum()
        {
            
            DateTime dtNow = DateTime.Now;
            // Each venue time is parsed as "HH:mm" when its trimmed length is 5 or less, and as
            // "HH:mm:ss" otherwise. Any other shape throws a FormatException.
            DateTime breakFastEnd = SdlCache.ActiveVenue.BreakFastEnd.Trim().Length <= 5 ? DateTime.ParseExact(SdlCache.ActiveVenue.BreakFastEnd.Trim(), "HH:mm", System.Globalization.CultureInfo.InvariantCulture) : DateTime.ParseExact(SdlCache.ActiveVenue.BreakFastEnd.Trim(), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            DateTime lunchEnd = SdlCache.ActiveVenue.LunchEnd.Trim().Length <= 5 ? DateTime.ParseExact(SdlCache.ActiveVenue.LunchEnd.Trim(), "HH:mm", System.Globalization.CultureInfo.InvariantCulture) : DateTime.ParseExact(SdlCache.ActiveVenue.LunchEnd.Trim(), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            DateTime dinnerStart = SdlCache.ActiveVenue.DinnerStart.Trim().Length <= 5 ? DateTime.ParseExact(SdlCache.ActiveVenue.DinnerStart.Trim(), "HH:mm", System.Globalization.CultureInfo.InvariantCulture) : DateTime.ParseExact(SdlCache.ActiveVenue.DinnerStart.Trim(), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            DateTime dinnerEnd = SdlCache.ActiveVenue.DinnerEnd.Trim().Length <= 5 ? DateTime.ParseExact(SdlCache.ActiveVenue.DinnerEnd.Trim(), "HH:mm", System.Globalization.CultureInfo.InvariantCulture) : DateTime.ParseExact(SdlCache.ActiveVenue.DinnerEnd.Trim(), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // Shifting dinner end back one day makes the breakfast window run from yesterday's
            // dinner end up to today's breakfast end, so hours after midnight count as breakfast.
            if (dtNow > dinnerEnd.AddDays(-1) && dtNow <= breakFastEnd)
                return (int)Enums.MealCategoryTimes.Breakfast;

            else if (dtNow > breakFastEnd && dtNow  <= dinnerStart)
                return (int)Enums.MealCategoryTimes.Lunch;

            else if (dtNow > dinnerStart && dtNow <= dinnerEnd)
                return (int)Enums.MealCategoryTimes.Dinner;

            return -1;
        }

        /// <summary>
        /// Same query with no ORDER BY. The empty orderBy only leaves a trailing space in the SQL.
        /// </summary>
        public List<SdhTransaction> LoadTransactions(string whereClause, int pTop = 0)
        {
            return LoadTransactions(whereClause, "", pTop);
        }
        /// <summary>
        /// whereClause is appended right after the table name, so it must carry its own WHERE
        /// keyword, and orderBy must carry its own ORDER BY. This instance serves as a scratch
        /// record. Each row overwrites its fields and is then cloned, so afterwards the object
        /// holds the last row's values, or is left unchanged when no row matched. pTop above 0 adds
        /// TOP n.
        /// </summary>
        public List<SdhTransaction> LoadTransactions(string whereClause, string orderBy, int pTop = 0)
        {
            List<SdhTransaction> result = new List<SdhTransaction>(); SdhTransaction transaction = null; SqlDataReader rs; SqlConnection conn = Utils.newConnection();
            // An empty clause returns null without querying, so this method cannot load an
            // unfiltered table.
            if (whereClause.Length <= 0) return null;
            try
            {
                #region BONE command
                // The reads below use column ordinals, so a new column must be added at the end of
                // this list and read at the next index. Index 15 is a literal 0 that keeps later
                // ordinals in place and is never read. Index 93 is the transaction amount plus its
                // active levies, and when no levy rows match, the SUM counts as zero.
                // WITH (NOLOCK) is added only when the caller's clause does not
                // already contain a NOLOCK hint.
                string cmd = "SELECT " +
                    (pTop > 0 ? "TOP " + pTop.ToString() + " " : "") + 
                    "SdTransactions.TransactionID,SdTransactions.ReservationID,SdTransactions.IsIncome,SdTransactions.VenueID,SdTransactions.ProductID,SdTransactions.UserID,SdTransactions.AccountID,SdTransactions.DateCreated,SdTransactions.DateEffective,SdTransactions.DateChanged,SdTransactions.DateCashedUp,SdTransactions.ChangeReason,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.InvRecp,0,SdTransactions.IsCashSale,SdTransactions.PaymentTypeID,SdTransactions.Tax1_TaxID,SdTransactions.Tax1,SdTransactions.IsTransferred,SdTransactions.Tomsa_TransactionID,SdTransactions.Comm_TransactionID,SdTransactions.Package_RateNameID,SdTransactions.CreditNoteID,SdTransactions.Refund_TransactionID,SdTransactions.LevyID,SdTransactions.ExpenseTypeID,SdTransactions.CommissionPaid,SdTransactions.ExportDate,SdTransactions.IsOpenBalance,SdTransactions.Change_UserID,SdTransactions.Quantity,SdTransactions.TransferedFrom_ReservationID,SdTransactions.PosTabID,SdTransactions.Conf_ReservationID,SdTransactions.Refund_Amount,SdTransactions.Refund_Date,SdTransactions.Refund_Comment,SdTransactions.Refund_UserID,SdTransactions.IsPOSPrinted,SdTransactions.POSComment,SdTransactions.Cancel_TransactionID," +
                     "(SELECT TOP 1 SdReceipts.ReceiptID FROM SdReceipts WITH (NOLOCK) WHERE SdReceipts.TransactionID=SdTransactions.TransactionID) AS ReceiptID," +
                     "(SELECT TOP 1 SdInvoices.InvoiceID FROM SdInvoices WITH (NOLOCK) INNER JOIN SxInvoiceTransaction WITH (NOLOCK) ON SdInvoices.InvoiceID=SxInvoiceTransaction.InvoiceID WHERE SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AS InvoiceID," +
                     "SdTransactions.Original_AccountID,SdTransactions.UnitPrice,SdTransactions.Tax1Perc,SdTransactions.BankDate,SdTransactions.ContactID,SdTransactions.CRSPaymentNo,SdTransactions.CRSChargeNo,SdTransactions.POSRevenueID,SdTransactions.TipPaid,SdTransactions.TipPaid_TransactionID,SdTransactions.PackageGroupID,SdTransactions.POSReceipt,SdTransactions.Tip_UserID,SdTransactions.Tip_TransactionID,SdTransactions.Adults,SdTransactions.Child1,SdTransactions.Child2,SdTransactions.Child3,SdTransactions.ForexCurrencyID,SdTransactions.ForexAmount,SdTransactions.ForexExchangeRate,SdTransactions.ForexSymbol,SdTransactions.Change_TransactionID,SdTransactions.LevySource_TransactionID,SdTransactions.RateNameID,SdTransactions.CRS_TransactionID,SdTransactions.CRS_DateCreated,SdTransactions.POSTerminalIDs,SdTransactions.SalesDepartmentID,SdTransactions.StorageAreaID,SdTransactions.StockUpdated,SdTransactions.StockExcluded,SdTransactions.Room_ProductID,SdTransactions.CostPrice,SdTransactions.IsPrePaid,SdTransactions.Pastel_ExportID,SdTransactions.CreditNote_InvoiceID,SdTransactions.WriteOff_InvoiceID,SdTransactions.IsLongStay,SdTransactions.CashChangeAmount,SdTransactions.Modifier_TransactionID,SdTransactions.CategoryID,SdTransactions.MonthEndID,SdTransactions.SalesReconID,SdTransactions.CashUpNumber,SdTransactions.Reversed_MonthEndID,SdTransactions.Reversed_SalesReconID,SdTransactions.Reversed_CashUpNumber," +
                     "ISNULL((SELECT SUM(T.Amount) FROM SdTransactions T WITH (NOLOCK)  WHERE T.Cancel_TransactionID IS NULL AND T.LevyID in (SELECT X.LevyID FROM SxRateNameLevy X WHERE X.LevyRateType <> " + (int)Enums.LevyRateTypes.NotActive + " AND X.RateNameID = SdTransactions.RateNameID) AND T.LevySource_TransactionID = SdTransactions.TransactionID), 0) + SdTransactions.Amount," +
                     "SdTransactions.ConsumedIndicator,SdTransactions.PayoutReason,SdTransactions.ChargedByUserID,SdTransactions.HasBeenPlated,SdTransactions.Barcode,SdTransactions.CreditCardReference,SdTransactions.Originator_UserID," +
                     "SdTransactions.Debtors_DayEnd,SdTransactions.InHouse_DayEnd,SdTransactions.IsPOSDouble,SdTransactions.POSRateRuleID,SdTransactions.TerminalID,SdTransactions.ModifierRuleID,SdTransactions.ModifierExpenseTranID,SdTransactions.PosRuleCategoryID,SdTransactions.ProcessMessage,SdTransactions.PromotionalValue,"
                     + "SdTransactions.MealCategoryTimeID,SdTransactions.POSRateRuleLinkID,SdTransactions.RecipeCredit_TransactionID,SdTransactions.RecipeExclusions,SdTransactions.IsStockProcessed,SdTransactions.ZapperID "
                       + "FROM SdTransactions " + (whereClause.ToUpper().Contains("(NOLOCK)") ? "" : "WITH (NOLOCK) ") + whereClause + " " + orderBy;
                conn.Open();
                System.Data.SqlClient.SqlCommand cmdSql = new System.Data.SqlClient.SqlCommand(cmd, conn);
                #endregion
                // The reader is read in column order. Every ordinal below must match the position
                // in the SELECT list above.
                rs = cmdSql.ExecuteReader();
                string tmpRecipeExclusions = "";
                while (rs.Read())
                {                                      
                    mTransactionID = rs.GetInt32(0);
                    mReservationID = Utils.SQLGetId(rs, 1);
                    // A true IsIncome gives Income. A false value gives Expense.
                    if (rs.GetBoolean(2)) mTransactionType = Enums.TransactionTypes.Income;
                    else mTransactionType = Enums.TransactionTypes.Expense;
                    mVenueID = Utils.SQLGetId(rs, 3);
                    mProductID = Utils.SQLGetId(rs, 4);
                    mUserID = Utils.SQLGetId(rs, 5);
                    mAccountID = Utils.SQLGetId(rs, 6);

                    mDateCreated = rs.GetDateTime(7);
                    mDateEffective = rs.GetDateTime(8);
                    mDateChanged = rs.GetDateTime(9);
                    // The cash-up date is kept as a string in the current culture's format, or as
                    // an empty string when the row was never cashed up.
                    mCashUpDate = rs.IsDBNull(10) ? "" : rs.GetDateTime(10).ToString();
                    mChangeReason = rs.IsDBNull(11) ? "" : rs.GetString(11).Trim();
                    mComments = rs.IsDBNull(12) ? "" : rs.GetString(12).Trim();
                    mAmount = rs.GetDecimal(13);
                    mInvRecp = rs.IsDBNull(14) ? "" : rs.GetString(14).Trim();
                    mIsCashSale = rs.GetBoolean(16);
                    mPaymentTypeID = Utils.SQLGetId(rs, 17);
                    mTax1ID = Utils.SQLGetId(rs, 18);
                    mTax1 = rs.IsDBNull(19) ? 0 : rs.GetDecimal(19);
                    mIsTransferred = rs.GetBoolean(20);
                    mTomsaTransID = Utils.SQLGetId(rs, 21);
                    mCommTransID = Utils.SQLGetId(rs, 22);
                    mPackageID = Utils.SQLGetId(rs, 23);
                    mCreditNoteID = Utils.SQLGetId(rs, 24);
                    mRefundID = Utils.SQLGetId(rs, 25);
                    mLevyID = Utils.SQLGetId(rs, 26);
                    mExpenseTypeID = Utils.SQLGetId(rs, 27);
                    mCommissionPaid = rs.IsDBNull(28) ? false : rs.GetBoolean(28);
                    // A linked credit note replaces whatever comment was read. Because the comment
                    // is then non-empty, the product-description fallback further down does not
                    // apply to it.
                    if (mCreditNoteID > 0) mComments = "Credit Note : " + mCreditNoteID;
                    // NULL dates here and below become SqlDateTime.MinValue, 1753-01-01.
                    mExportDate = rs.IsDBNull(29) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : rs.GetDateTime(29);
                    mIsOpenBalance = rs.GetBoolean(30);
                    mChangeByUserID = Utils.SQLGetId(rs, 31);
                    // Quantity is read as a non-null smallint. The unit-price steps below divide
                    // by it.
                    mQuantity = rs.GetInt16(32);
                    mOriginalReservationID = Utils.SQLGetId(rs, 33);
                    mPosTabID = Utils.SQLGetId(rs, 34);
                    mConfResID = Utils.SQLGetId(rs, 35);
                    mRefundAmount = Utils.SQLGetDecimal(rs, 36);
                    mRefundDate = rs.IsDBNull(37) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : rs.GetDateTime(37);
                    mRefundComments = Utils.SQLGetString(rs, 38);
                    mRefundUserID = Utils.SQLGetId(rs, 39);
                    mIsPOSPrinted = rs.GetBoolean(40);
                    mPOSComment = Utils.SQLGetString(rs, 41);
                    mCancelTransactionID = Utils.SQLGetId(rs, 42);
                    mReceiptID = Utils.SQLGetId(rs, 43);
                    mInvoiceID = Utils.SQLGetId(rs, 44);
                    mOriginalAccountID = Utils.SQLGetId(rs, 45);
                    mUnitPrice = Utils.SQLGetDecimal(rs, 46);
                    // The stored tax percentage is a float column. NULL becomes 0, which triggers
                    // the derivation further down.
                    mTax1Perc = Convert.ToDouble(rs.IsDBNull(47) ? 0 : rs.GetDouble(47));
                    mBankDate = rs.GetDateTime(48);
                    mContactID = Utils.SQLGetId(rs, 49);
                    mCRSPaymentNo = Utils.SQLGetId(rs, 50);
                    mCRSChargeNo = Utils.SQLGetId(rs, 51);
                    mPOSRevenueID = Utils.SQLGetId(rs, 52);
                    mTipPaid = rs.GetBoolean(53);
                    mTipPaid_TransactionID = Utils.SQLGetId(rs, 54);
                    mPackageGroupID = Utils.SQLGetId(rs, 55);
                    mPOSReceipt = rs.IsDBNull(56) ? "" : rs.GetString(56).Trim();
                    mTip_UserID = Utils.SQLGetId(rs, 57);
                    mTip_TransactionID = Utils.SQLGetId(rs, 58);
                    // NULL guest counts become 0.
                    mAdults = Convert.ToInt16(!rs.IsDBNull(59) ? rs.GetInt16(59) : 0);
                    mChild1 = Convert.ToInt16(!rs.IsDBNull(60) ? rs.GetInt16(60) : 0);
                    mChild2 = Convert.ToInt16(!rs.IsDBNull(61) ? rs.GetInt16(61) : 0);
                    mChild3 = Convert.ToInt16(!rs.IsDBNull(62) ? rs.GetInt16(62) : 0);
                    mForexCurrencyID = Utils.SQLGetId(rs, 63);
                    mForexAmount = Utils.SQLGetDecimal(rs, 64);
                    mForexExchangeRate = Utils.SQLGetDecimal(rs, 65);
                    mForexSymbol = rs.IsDBNull(66) ? "" : rs.GetString(66).Trim();
                    mChangeTransactionID = Utils.SQLGetId(rs, 67);
                    mLevySource_TransactionID = Utils.SQLGetId(rs, 68);
                    mRateNameID = Utils.SQLGetId(rs, 69);
                    mCRS_TransactionID = Utils.SQLGetId(rs, 70);
                    mCRS_DateCreated = rs.IsDBNull(71) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : rs.GetDateTime(71);
                    mPOSTerminalID = Utils.SQLGetString(rs, 72);
                    mSalesDepartmentID = Utils.SQLGetId(rs, 73);
                    mStorageAreaID = Utils.SQLGetId(rs, 74);
                    mStockUpdated = rs.GetBoolean(75);
                    mStockExcluded = rs.GetBoolean(76);
                    mRoom_ProductID = Utils.SQLGetId(rs, 77);
                    mCostPrice = Utils.SQLGetDecimal(rs, 78);
                    mIsPrePaid = rs.GetBoolean(79);
                    mPastel_ExportID = Utils.SQLGetId(rs, 80);
                    mCreditNote_InvoiceID = Utils.SQLGetId(rs, 81);
                    mWriteOff_InvoiceID = Utils.SQLGetId(rs, 82);
                    mIsLongStay = rs.GetBoolean(83);
                    mCashChangeAmount = rs.IsDBNull(84) ? 0 : rs.GetDecimal(84);
                    mModifier_TransactionID = Utils.SQLGetId(rs, 85);
                    mCategoryID = Utils.SQLGetId(rs, 86);
                    mMonthEndID = Utils.SQLGetId(rs, 87);
                    mSalesReconID = Utils.SQLGetId(rs, 88);
                    mCashUpNumber = Utils.SQLGetId(rs, 89);
                    mReversed_MonthEndID = Utils.SQLGetId(rs, 90);
                    mReversed_SalesReconID = Utils.SQLGetId(rs, 91);
                    mReversed_CashUpNumber = Utils.SQLGetId(rs, 92);
                    // Column 93 is the row's own amount plus the amounts of its uncancelled levy
                    // transactions whose levy is active on the row's rate name.
                    mAmountInclLevies = Utils.SQLGetDecimal(rs, 93);
                    mConsumedIndicator = (rs.IsDBNull(94) ? false : rs.GetBoolean(94));
                    mPayoutReason = Utils.SQLGetString(rs, 95);
                    mChargedByUserID = Utils.SQLGetId(rs, 96);
                    mHasBeenPlated = rs.IsDBNull(97) ? false : rs.GetBoolean(97);
                    // Ensure That All Transactions Possess This Info
                    if (mUnitPrice == decimal.Zero) mUnitPrice = mAmount / mQuantity;
                    // When no percentage is stored, it is derived from the tax and the
                    // tax-inclusive amount. For example, tax 15 on 115 gives 15.0.
                    if (mTax1Perc == 0) mTax1Perc = calcTaxPercentage(mTax1, mAmount);
                    // An empty comment falls back to the description of the first cached product
                    // with the same ProductID. It stays empty when no product matches.
                    if (mComments == null || mComments.Trim().Length == 0)
                    {
                        foreach (SdhProduct pr in SdlCache.Products)
                        {
                            if (pr.ProductID == mProductID)
                            {
                                mComments = pr.Description;
                                break;
                            }
                        }
                    }
                    // Barcode, CCRef
                    mBarcode = Utils.SQLGetString(rs, 98);
                    mCreditCardReference = Utils.SQLGetString(rs, 99);
                    mOriginator_UserID = Utils.SQLGetId(rs, 100);
                    mDebtors_DayEnd = Utils.SQLGetId(rs, 101);
                    mInHouse_DayEnd = Utils.SQLGetId(rs, 102);
                    mIsPOSDouble = rs.IsDBNull(103) ? false : rs.GetBoolean(103);
                    mPOSRateRuleID = Utils.SQLGetId(rs, 104);
                    mTerminalID = Utils.SQLGetString(rs, 105);
                    mModifierRuleID = Utils.SQLGetId(rs, 106);
                    mModifierExpenseTranID = Utils.SQLGetId(rs, 107);
                    mPosRuleCategoryID = Utils.SQLGetId(rs, 108);

                    // Correct unit price...                    
                    decimal newUnitPrice = Math.Round(mAmount / mQuantity, 2, MidpointRounding.AwayFromZero);
                    // The unit price always ends up as amount divided by quantity, rounded to 2
                    // places away from zero. This replaces both the stored value and the fill
                    // above. For example, 100 over 3 gives 33.33, and 20.01 over 2 (10.005) gives
                    // 10.01.
                    if (mUnitPrice != newUnitPrice)
                    {
                        mUnitPrice = newUnitPrice;
                    }
                    mProcessMessage = Utils.SQLGetString(rs, 109); 
                    mPromotionalValue = Utils.SQLGetDecimal(rs, 110);
                    mMealCategoryTimeID = Utils.SQLGetId(rs, 111);
                    mPOSRateRuleLinkID = Utils.SQLGetId(rs, 112);
                    mRecipeCredit_TransactionID = Utils.SQLGetId(rs, 113);
                    tmpRecipeExclusions = Utils.SQLGetString(rs, 114);
                    // These two values are set through properties rather than backing fields.
                    this.IsStockProcessed = Utils.SQLGetBoolean(rs, 115);
                    this.ZapperID = Utils.SQLGetString(rs, 116);

                    // Recipe exclusions are stored as comma-separated integers, so "4,7" becomes
                    // [4, 7]. An empty value or the literal text "NULL" gives an empty list. A
                    // non-integer entry makes int.Parse throw, and the catch below wraps that
                    // exception. A new list is made for each row, so clones never share one.
                    if (!string.IsNullOrEmpty(tmpRecipeExclusions) && tmpRecipeExclusions != "NULL")
                        RecipeExclusions = tmpRecipeExclusions.Split(',').Select(x => int.Parse(x)).ToList();
                    else
                        RecipeExclusions = new List<int>();

                    transaction = new SdhTransaction(Enums.TransactionTypes.Income);
                    // MemberwiseClone takes a shallow copy of this instance as it stands for the
                    // current row. It has to come after every field is set, because the next row
                    // overwrites the same fields.
                    transaction = (SdhTransaction)this.MemberwiseClone();
                    result.Add(transaction);
                }
                rs.Close();
                conn.Close();
            }
            catch (Exception e) { conn.Close(); Utils.WriteLog(e, Utils.LogType.DataBase); throw (new Exception("Could not load the transactions", e)); }
            // No rows gives null rather than an empty list. Load relies on this to report "not
            // found".
            return (result.Count <= 0 ? null : result);
        }

        /// <summary>
        /// Reverses CalcTax(amount, percentage). pAmount is treated as tax-inclusive, so the
        /// percentage is 100 × tax / (amount − tax), rounded to one decimal away from zero. For
        /// example, tax 15 on 115 gives 100 × 15 / 100 = 15.0, and tax 13.04 on 100 gives 100 ×
        /// 13.04 / 86.96 ≈ 14.995, which rounds to 15.0. The three guards return 0 for no amount,
        /// no tax, or a divisor of zero.
        /// </summary>
        public static double calcTaxPercentage(decimal pTax, decimal pAmount)
        {
            if (pAmount == 0) { return 0; }
            if (pTax == 0)    { return 0; }
            if((pAmount - pTax) == 0)   { return 0; }
            return (double)(Math.Round((100 * (pTax/(pAmount-pTax))), 1, MidpointRounding.AwayFromZero));
        }

        #region "Load / Save / Edit / Delete / Post"
        /// <summary>
        /// Fills this instance from the matching row. It returns false and leaves the fields
        /// untouched when no row matches.
        /// </summary>
        public bool Load(int pTranID)
        {
            return LoadTransactions("WHERE SdTransactions.TransactionID=" + pTranID) != null;
        }
        /// <summary>
        /// Returns the loaded copies, or null when the ID matches nothing.
        /// </summary>
        public List<SdhTransaction> LoadExistingTransactions(int pTranID)
        {
            return LoadTransactions("WHERE SdTransactions.TransactionID=" + pTranID);
        }
        #endregion

        #region "Methods"
        public static int GetExportedTransactionCount(int pTranID)
        {
            // A non-zero count means the transaction already has an export ID recorded.
            return Utils.CountRows("SdTransactions", "WHERE Pastel_ExportID IS NOT NULL AND TransactionID = " + pTranID);
        }
        public static int CountTransOnMonthEnd(int pTranID)
        {
            // A non-zero count means the transaction is already tied to a month end.
            return Utils.CountRows("SdTransactions", " WHERE MonthEndID IS NOT NULL AND TransactionID=" + pTranID);
        }
        public static int InvoiceTransactionCount(int pTranID)
        {
            // Counts the uncancelled invoice links for the transaction.
            return Utils.CountRows("SxInvoiceTransaction", "WHERE IsCancelled=" + SBase.Utils.SQLBoolean(false) + " AND TransactionID=" + pTranID);
        }
        public static int TransactionCreditNoteCount(int pInvID)
        {
            // Counts the uncancelled transactions that name this invoice as their credit-note
            // invoice.
            return Utils.CountRows("SdTransactions", "WHERE Cancel_TransactionID IS NULL AND CreditNote_InvoiceID = " + pInvID);
        }
        public static int PaymentTransCount(int pReservationID)
        {
            // Counts the uncancelled payment rows on the folio. A row is a payment when its
            // PaymentTypeID is set.
            return Utils.CountRows("SdTransactions", " WHERE PaymentTypeID IS NOT NULL AND ReservationID=" + pReservationID + " AND Cancel_TransactionID IS NULL");
        }
        public static int GroupBookingWithPayment(int pGroupReservationFolio)
        {
            // Counts the same kind of payment rows across every folio whose Group_ReservationID is
            // the given group folio.
            return Utils.CountRows("SdTransactions", " WHERE PaymentTypeID IS NOT NULL AND ReservationID IN (SELECT ReservationID FROM SdReservations WHERE Group_ReservationID=" + pGroupReservationFolio + ") AND Cancel_TransactionID IS NULL");
        }
        public static decimal CalcTax(decimal pAmount, int pTaxID, int pRateNameID, out bool pIsLongStay) { 
            // With product -1 and arrival equal to departure, the long-stay rule can never apply.
            // The result is the plain tax portion at the tax's normal rate, and pIsLongStay comes
            // back false.
            return CalcTax(pAmount, pTaxID, -1, pRateNameID, DateTime.Now, DateTime.Now, out pIsLongStay, false,false); 
        }
        /*External call to set update refund id to BPay transaction */
        public static void SetBPayRefundIDOnTrans(int pBPayTranID, int pTranID)
        {            
            // Links a refund by writing pTranID into the original transaction's
            // Refund_TransactionID. The method uses its own connection.
            SqlConnection conn = Utils.newConnection();
            string cmd = "UPDATE SdTransactions SET  Refund_TransactionID=" + pTranID + " WHERE TransactionID=" + pBPayTranID;
            conn.Open();
            SqlCommand cmdSql = new SqlCommand(cmd, conn);
            cmdSql.ExecuteNonQuery();
            conn.Close();  
        }                
        /* External RefundBPay Call only */
        public static Structs.MessagesResponseStruct RefundBPayPayment(int pTranID, decimal pAmount)
        {
            Structs.MessagesResponseStruct result = new Structs.MessagesResponseStruct();       
            result.Messages = new List<string>();                        
            // The order reference sent to the refund endpoint is the transaction's stored credit
            // card reference. When it is missing, the method returns a failure message and sends
            // no request.
            string mOrderID = GetCreditCardReference(pTranID);            
            if (string.IsNullOrEmpty(mOrderID))
            {
                result.Messages.Add("Could not retrieve order ID !");
                result.Result = false;
                return result;
            }
            string URL = "https://services.payhost.example/PayGateway/BPayRefund.aspx";
            // A venue CRS address that contains "crsdebug" or "crsdev", in any case, sends the
            // refund to the debug endpoint instead of the live one.
            if (SdlCache.ActiveVenue.CRSAddress.ToLower().Contains("crsdebug"))
            {
                URL = "https://internal.payhost.example/PayGatewayDebug/BPayRefund.aspx";
            }
            else if (SdlCache.ActiveVenue.CRSAddress.ToLower().Contains("crsdev"))
            {
                URL = "https://internal.payhost.example/PayGatewayDebug/BPayRefund.aspx";
            }

            #region compile the string
            System.Text.StringBuilder SB = new System.Text.StringBuilder();
            SB.Append("venueid=" + SdlCache.ActiveVenue.VenueID + "&");
            // The invariant culture keeps the decimal separator as a dot, whatever the machine's
            // locale.
            SB.Append("chargetotal=" + pAmount.ToString(System.Globalization.CultureInfo.InvariantCulture) + "&");
            SB.Append("oid=" + mOrderID);
            #endregion
            string reply = WebRequests.DoWebRequest(new WebRequests.RequestStruct { Data = SB.ToString(), URL = URL, Method = "POST", ContentType = "application/x-www-form-urlencoded", LogType = Utils.LogType.PayRemotely });
            // The reply is expected as "true,text" or "false,text". Result is true only when the
            // reply starts with "true" in any case, and the prefix is then stripped from the
            // message. For example, "true,Refunded" gives Result true and the message "Refunded".
            result.Result = reply.ToLower().StartsWith("true");
            reply = reply.Replace("true,", "");
            reply = reply.Replace("false,", "");
            result.Messages.Add(reply.Trim());
            return result;
        }
        public static decimal CalcTax(decimal pAmount, int pTaxID, int pProductID, int pRateNameID, DateTime pDateEffective, out bool pIsLongStay) {
            // Without an accommodation product both dates stay at now, so the stay length is 0
            // days and only a forced rule could apply.
            DateTime dtArrival = DateTime.Now;
            DateTime dtDeparture = DateTime.Now;
            bool ForceLongStayRule = false;
            // For an accommodation product, the stay's arrival and departure around pDateEffective
            // and the force-long-stay flag are looked up first.
            if (pProductID > 0 && SdhProducts.IsAccommodation(pProductID)) { SdhReservation.GetArrivalDepartureDate(pProductID, pDateEffective, out dtArrival, out dtDeparture); ForceLongStayRule=SdhReservation.getForceLongStayRule(pProductID,pDateEffective); }
            return CalcTax(pAmount, pTaxID, pProductID, pRateNameID, dtArrival, dtDeparture, out pIsLongStay, ForceLongStayRule,false);
        }
        /// <summary>
        /// Returns the tax portion of a tax-inclusive pAmount. A zero amount gives 0, and
        /// pIsLongStay is false unless the long-stay rate was chosen. The long-stay percentage
        /// replaces the normal one only when the tax rule is active, a product is given,
        /// pNoLongStay is false, and the stay is either forced long or spans more than mRuleDays
        /// days. Accommodation always qualifies under those conditions. Other products qualify only
        /// when the rule includes packages and the rate name is a package.
        /// </summary>
        public static decimal CalcTax(decimal pAmount, int pTaxID, int pProductID, int pRateNameID, DateTime pDateArrival, DateTime pDateDeparture, out bool pIsLongStay, bool pForceLongStayRule, bool pNoLongStay=false)
        {
            pIsLongStay = false;
            decimal result = 0;
            Structs.TaxInfo tax = SdhTaxes.GetTaxInfo(pTaxID);
            decimal taxPerc = (decimal)(tax.mPercentage);
            if (pAmount != 0)
            {
                if (tax.mRuleActive && pProductID > 0 && !pNoLongStay)
                {
                    // TimeSpan.Days counts whole days, and the test is strictly greater. With
                    // mRuleDays 28, a 28-day stay keeps the normal rate and a 29-day stay gets the
                    // long-stay rate.
                    if (pForceLongStayRule || (pDateDeparture - pDateArrival).Days > tax.mRuleDays)
                    {
                        if (SdhProducts.IsAccommodation(pProductID)) { pIsLongStay = true; taxPerc = (decimal)(tax.mRulePercentage); }
                        else if (tax.mRuleInclPackages && SdhProducts.IsNonAccommodation(pProductID) && SdhRateNames.IsPackage(pRateNameID)) { pIsLongStay = true; taxPerc = (decimal)(tax.mRulePercentage); }
                    }
                }
                result = CalcTax(pAmount, taxPerc);
            }
            return result;
        }
        /// <summary>
        /// Extracts the tax from an amount that already includes it: amount × p / (100 + p). For
        /// example, 115 at 15% gives 1725 / 115 = 15, leaving 100 net.
        /// </summary>
        public static decimal CalcTax(decimal pAmount, decimal pPercentage) { return (pAmount * pPercentage) / (100 + pPercentage); }
        public void UpdateAccountID(int pAccountID, int pActiveUserID)
        {
            // The default updates stock and keeps levies.
            UpdateAccountID(pAccountID, pActiveUserID, true, false);
        }
        public void UpdateAccountID(int pAccountID, int pActiveUserID, bool pUpdateStock, bool pExcludeLevies, int pOriginator_UserID = -1)
        {
            // Assigning an account ends cash-sale status. The originator is always overwritten,
            // with -1 when the caller gives none. The edit reason includes the account's name.
            this.mIsCashSale = false;
            this.mAccountID = pAccountID;
            mOriginator_UserID = pOriginator_UserID;
            EditTransaction("Account changed to " + SdlAccount.GetName(pAccountID), pActiveUserID, pUpdateStock, pExcludeLevies);
        }
        public void UpdateReservationID(int pResID, int pContactID, int pActiveUserID)
        {
            // Moving to a folio ends cash-sale status and sets the new contact before the edit is
            // saved with the reason "Folio changed to" and the folio number.
            this.IsCashSale = false;
            this.mReservationID = pResID;
            this.mContactID = pContactID;
            EditTransaction("Folio changed to " + pResID, pActiveUserID);
        }
        /// <summary>
        /// Moves the folio's uncancelled transactions on the Unallocated product onto pProductID.
        /// It takes rows booked directly to the folio that were not transferred in, plus rows
        /// transferred from it. Each moved row takes the new product's description as its comment.
        /// The method returns false only for a folio ID of 0 or less, returns true even when
        /// nothing matched, and wraps any failure in a new exception.
        /// </summary>
        public static bool AllocateAccommodation(int pReservationID, int pProductID, int pActiveUserID)
        {
            if (pReservationID <= 0) return false;
            SdhTransaction transaction = new SdhTransaction(Enums.TransactionTypes.Income); SqlDataReader rs; SqlConnection conn = Utils.newConnection();
            try
            {
                conn.Open();
                // The second column is the new product's description from a subquery. It is the
                // same on every row.
                SqlCommand cmd = new SqlCommand("SELECT TransactionID,(SELECT SdlProducts.Description FROM SdlProducts (NOLOCK) WHERE SdlProducts.ProductID=" + pProductID + ") FROM SdTransactions (NOLOCK) WHERE Cancel_TransactionID IS NULL AND ((ReservationID=" + pReservationID +
                                                    " AND TransferedFrom_ReservationID IS NULL) OR TransferedFrom_ReservationID=" + pReservationID + ") AND ProductID=" + (int)Enums.ProductConsts.Unallocated, conn);

                rs = cmd.ExecuteReader();
                while (rs.Read())
                {
                    // One instance is reused for every row. Load overwrites its fields on its own
                    // connection while this reader stays open, and a failed load skips that row.
                    if (transaction.Load(Utils.SQLGetId(rs, 0)))
                    {
                        transaction.Comments = Utils.SQLGetString(rs, 1);
                        transaction.ProductID = pProductID;
                        // The edit updates stock and does not exclude levies.
                        transaction.EditTransaction("Added to calendar", pActiveUserID, true, false);
                    }
                }
                rs.Close(); conn.Close();
            }
            catch (Exception e)
            {
                conn.Close();
                throw (new Exception("Could not allocate transactions", e));
            }
            return true;
        }
    #endregion
    }
}
