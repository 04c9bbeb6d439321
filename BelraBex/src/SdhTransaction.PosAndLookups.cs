/*
 * Finds, moves and summarises transactions by building SQL WHERE fragments from ids, then either
 * passing them to LoadTransactions or running its own readers. Most transaction queries here
 * filter out rows whose Cancel_TransactionID is set, so cancelled rows are left out of account
 * changes, POS moves, group lookups, tip reports and tax lists. The POS helpers rewrite PosTabID
 * on matching rows and save each one through EditTransaction with an audit reason. Quote loading
 * fills this instance's fields row by row and stores a memberwise copy of each row. Pro forma
 * generation either returns the supplied transactions or swaps their accommodation lines for
 * charges generated from rates.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft;
using Newtonsoft.Json;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using System.Data.Sql;
using System.Management;
using Newtonsoft.Json.Converters;
using SBase;

namespace BelraBex
{
    public partial class SdhTransaction
    {
        /// <summary>
        /// Moves every uncancelled commission transaction of a reservation onto another account. A
        /// reservation or account id of zero or below returns at once and changes nothing. Rows are
        /// updated one at a time through UpdateAccountID. Any failure is rethrown wrapped, and rows
        /// updated before the failure are not reverted by this method.
        /// </summary>
        public static void ChangeCommTransResponsibility(int pResID, int pAccountID, int pActiveUserID)
        {
            if (pResID <= 0)
                return;

            if (pAccountID <= 0)
                return;

            string vWhere;
            // This instance only serves as the caller of LoadTransactions; the rows it works on
            // come back in the returned list.
            SdhTransaction dbSdTransaction = new SdhTransaction(Enums.TransactionTypes.Income);
            List<SdhTransaction> vTrans = new List<SdhTransaction>();


            try
            {
                vWhere = "WHERE ReservationID=" + pResID.ToString() + " AND ExpenseTypeID=" + Enums.ExpenseTypes.Commission.ToString() +
                         " AND Cancel_TransactionID IS NULL";
                vTrans = dbSdTransaction.LoadTransactions(vWhere);
                for (int i = 0; i < vTrans.Count; i++)
                {
                    vTrans[i].UpdateAccountID(pAccountID, pActiveUserID);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Could not change transactions", ex);
            }
        }

        /// <summary>
        /// Moves the listed transactions onto another POS tab. It returns false only for an empty
        /// id list and true otherwise, whatever the individual EditTransaction calls return.
        /// </summary>
        public static bool TransferPOSTrans(List<int> pTranIDs, int pNewTabID, int pActiveUserID, int pSuperVisorUserID)
        {
            if (pTranIDs.Count <= 0)
                return false;
            // The IN list is built by appending each id followed by a comma, then cutting the last
            // comma. For ids 7 and 12 this gives "IN (7,12," and then "IN (7,12)". The empty-list
            // check above is what keeps this from producing "IN )".
            string vWhere = "WHERE SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.TransactionID IN (";
            foreach (int vID in pTranIDs)
            {
                vWhere += vID.ToString() + ",";

            }
            vWhere = vWhere.Substring(0, vWhere.Length - 1);
            vWhere += ")";
            SdhTransaction dbTrans = new SdhTransaction(Enums.TransactionTypes.Income);
            List<SdhTransaction> vTrans;
            vTrans = dbTrans.LoadTransactions(vWhere);
            if (vTrans != null)
            {
                for (int i = 0; i < vTrans.Count; i++)
                {
                    // Each moved row gets its room product link set to -1 before it is saved, as
                    // CombinePOSTables also does.
                    vTrans[i].Room_ProductID = -1;
                    vTrans[i].PosTabID = pNewTabID;
                    // The audit reason names the owner of the new tab. The supervisor's name is
                    // added only when a supervisor id above zero is passed, so a value of 0 or -1
                    // leaves it out.
                    vTrans[i].EditTransaction("POS transferred to " + SdhPosTab.GetTableOwnerName(pNewTabID) +
                        (pSuperVisorUserID > 0 ? ", Supervisor - " + SdlUsers.getUserFirstLastName(pSuperVisorUserID) : ""), pActiveUserID);

                }
            }
            return true;
        }


        /// <summary>
        /// Combines the POS Table from one POS Tab to the New POS Tab
        /// </summary>
        /// <param name="pOldTabID"></param>
        /// <param name="pNewTabID"></param>
        ///  <param name="pActiveUserID"></param>
        public static bool CombinePOSTables(int pOldTabID, int pNewTabID, int pActiveUserID)
        {
            // Starting as true means a tab with no uncancelled transactions is still closed and
            // reported as a success.
            bool vSuccess = true;
            SdhTransaction dbTrans = new SdhTransaction(Enums.TransactionTypes.Income);
            List<SdhTransaction> vTrans;
            vTrans =
                dbTrans.LoadTransactions("WHERE SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PosTabID=" + pOldTabID.ToString());
            if (vTrans != null)
            {
                for (int i = 0; i < vTrans.Count; i++)
                {
                    vTrans[i].Room_ProductID = -1;
                    vTrans[i].PosTabID = pNewTabID;
                    // The first edit that fails stops the loop and false is returned. Rows already
                    // edited stay on the new tab, and the old tab is left open.
                    if (!vTrans[i].EditTransaction("POS table combined", pActiveUserID))
                    {
                        vSuccess = false;
                        break;
                    }
                }
            }
            if (vSuccess == true)
            {
                // The old tab is loaded, marked closed and saved only after every row has moved.
                SdhPosTab vTab = new SdhPosTab();
                vTab.Load(pOldTabID);
                vTab.Closed = true;
                vTab.Save();
            }
            return vSuccess;
        }

        /// <summary>
        /// Get all the transactionID's for a group reservation
        /// </summary>
        /// <param name="pGroupResID"></param>
        /// <returns></returns>
        public static List<int> GetGroupTransIDs(int pGroupResID)
        {
            // The list is created before the query but turned into null at the end when empty, so
            // callers must test for null rather than for an empty list.
            List<int> vTranIDs = null;
            SqlDataReader rdrTrans;
            SqlConnection cntTrans = Utils.newConnection();
            string vJoin = "";
            vTranIDs = new List<int>();
            try
            {
                // The join selects transactions of every reservation whose Group_ReservationID
                // equals the given id. The group folio's own transactions appear only if that
                // reservation also carries this Group_ReservationID.
                vJoin = " INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID" +
                             " WHERE SdReservations.Group_ReservationID=" + pGroupResID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL";
                string vSQL = "SELECT TransactionID FROM SdTransactions" + vJoin;
                cntTrans.Open();
                SqlCommand cmdTrans = new SqlCommand(vSQL, cntTrans);
                rdrTrans = cmdTrans.ExecuteReader();
                while (rdrTrans.Read())
                {
                    vTranIDs.Add(Utils.SQLGetId(rdrTrans, 0));
                }
                rdrTrans.Close();
                cntTrans.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed before the wrapped exception is thrown, so a failed
                // read does not leave it open.
                cntTrans.Close();
                throw new Exception("Could not load transactions", ex);
            }
            if (vTranIDs.Count > 0)
                return vTranIDs;
            return null;
        }

        /// <summary>
        /// Loads the reservation's transactions and runs them through SdhTransactionLayout for the
        /// requested view, as a tax invoice. The display rows it produces are copied into a fresh
        /// list. When GroupReservationFolio is positive, the reservation's own id is used as the
        /// group id for the lookup. The result is an empty list, never null, when there are no
        /// transactions or the layout yields none.
        /// </summary>
        public static List<SdhTransaction.sTransDispInfo> GetPackedTransactions(SdhReservation pRes, Enums.TransactionViewConsts pViewType = Enums.TransactionViewConsts.Invoice)
        {
            List<SdhTransaction> vTransList = GetResGroupTrans(pRes.ReservationID, (pRes.GroupReservationFolio > 0));
            List<SdhTransaction.sTransDispInfo> vList = new List<sTransDispInfo>();
            if (vTransList != null)
            {
                SdhTransactionLayout vLayout = new SdhTransactionLayout(pViewType, pRes, vTransList, Enums.HTMLDocType.TaxInvoice, true);
                if (vLayout != null && vLayout.Transactions != null && vLayout.Transactions.Count > 0)
                {
                    foreach (SdhTransaction.sTransDispInfo vTrans in vLayout.Transactions)
                    {
                        vList.Add(vTrans);
                    }
                }
            }
            return vList;
        }

        /// <summary>
        /// Gets a list of tip transactions based on the parameters supplied
        /// </summary>
        /// <param name="pTipPaid"></param>
        /// <param name="pAddDates"></param>
        /// <param name="pStartDate"></param>
        /// <param name="pEndDate"></param>
        /// <returns></returns>
        public static List<Structs.TipInfo> GetTipTransactions(bool pTipPaid, bool pAddDates, DateTime pStartDate, DateTime pEndDate)
        {
            // Lists tip rows, meaning those with the gratuity product or the tips expense type,
            // filtered by their paid flag. A date window on DateCreated is applied only when
            // pAddDates is true; otherwise both dates are ignored.
            List<Structs.TipInfo> vList = new List<Structs.TipInfo>();
            Structs.TipInfo vTip;
            string vSql;
            SqlCommand vCommand;
            SqlDataReader vReader;
            SqlConnection vConnection = Utils.newConnection();
            try
            {
                // The terminal name comes from a correlated subquery matching TerminalNo to
                // POSTerminalIDs. SQL Server fails the whole query if that subquery returns more
                // than one row for a transaction.
                vSql = @"SELECT SdTransactions.DateEffective,SdTransactions.Tip_UserID,SdTransactions.POSTerminalIDs,
                (SELECT SdPosTerminals.TerminalName FROM SdPosTerminals WHERE SdPosTerminals.TerminalNo = SdTransactions.POSTerminalIDs),
                SdTransactions.Amount,SdTransactions.TransactionID,SdTransactions.TipPaid,SdTransactions.TipPaid_TransactionID,
                SdTransactions.ReservationID
                FROM SdTransactions
                WHERE (SdTransactions.ProductID=" + ((int)Enums.ProductConsts.GratuityDebit).ToString() + " OR SdTransactions.ExpenseTypeID=" +
                  Enums.ExpenseTypes.Tips.ToString() + ") AND SdTransactions.Cancel_TransactionID IS NULL";
                // The paid filter is always applied, so one call returns either paid or unpaid
                // tips, never both.
                vSql += " AND SdTransactions.TipPaid=" + Utils.SQLBoolean(pTipPaid);
                if (pAddDates)
                {
                    vSql += " AND SdTransactions.DateCreated >= @StartDate AND SdTransactions.DateCreated <= @EndDate";
                }
                // The ordering groups the results by staff member and then by creation date within
                // each person.
                vSql += " ORDER BY SdTransactions.Tip_UserID, SdTransactions.DateCreated, SdTransactions.TipPaid";
                vConnection.Open();
                vCommand = new SqlCommand(vSql, vConnection);
                if (pAddDates)
                {
                    // The start bound is cut to midnight so the whole first day is included.
                    vCommand.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pStartDate.Date;
                    // The end bound becomes the last second of the end day. An end value of 15:30
                    // on some day becomes 00:00 of the next day minus one second, which is
                    // 23:59:59 of that same day.
                    vCommand.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pEndDate.Date.AddDays(1).AddSeconds(-1);
                }
                vReader = vCommand.ExecuteReader();
                while (vReader.Read())
                {
                    vTip = new Structs.TipInfo();

                    // A null effective date becomes the SQL minimum datetime instead of throwing.
                    vTip.DateEffective = !vReader.IsDBNull(0) ? vReader.GetDateTime(0) : SqlDateTime.MinValue.Value;
                    vTip.StaffMember = SdlUsers.getUserFirstLastName(Utils.SQLGetId(vReader, 1));
                    // The terminal label joins the stored terminal ids and the looked-up name with
                    // " - ". Ids "3" and name "Bar" give "3 - Bar". The separator and name are
                    // left off when no terminal matched.
                    vTip.POSTerminal = vReader.IsDBNull(2) ? "" : vReader.GetString(2);
                    vTip.POSTerminal += vReader.IsDBNull(3) ? "" : " - " + vReader.GetString(3);
                    vTip.Amount = vReader.IsDBNull(4) ? decimal.Zero : vReader.GetDecimal(4);
                    vTip.TransactionID = Utils.SQLGetId(vReader, 5);
                    // A null TipPaid column reads as false.
                    vTip.TipPaid = !vReader.IsDBNull(6) && vReader.GetBoolean(6);
                    vTip.TipPaidTransactionID = Utils.SQLGetId(vReader, 7);
                    vTip.ReservationID = Utils.SQLGetId(vReader, 8);

                    vList.Add(vTip);
                }
                vReader.Close();
                vConnection.Close();
            }
            catch (Exception ex)
            {
                vList = null;
                vConnection.Close();
                throw new Exception("Could not load tip transactions", ex);
            }
            return vList;
        }

        /// <summary>
        /// Returns whatever LoadTransactions yields for uncancelled rows linked through
        /// Conf_ReservationID. No null or empty handling is added here.
        /// </summary>
        public static List<SdhTransaction> GetConfTrans(int pConfID)
        {
            return new SdhTransaction(Enums.TransactionTypes.Income).LoadTransactions(" WHERE SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.Conf_ReservationID=" + pConfID);
        }

        /// <summary>
        /// Reads IsAllocated from the first uncancelled invoice link row for the transaction and
        /// returns false when there is none. The query has no ORDER BY, so when several link rows
        /// exist, the one whose flag counts is not fixed.
        /// </summary>
        public static bool GetTransAllocatedToInvoice(int pTransactionID)
        {
            bool vRet = false;
            SqlDataReader rdrItem;
            SqlConnection cntItem = Utils.newConnection();
            // The link table name is resolved through SdlCache.GetSharedTableName rather than
            // written literally into the SQL.
            string vSQL = "SELECT IsAllocated FROM " + SdlCache.GetSharedTableName("SxInvoiceTransaction") +
                          " WHERE TransactionID=" + pTransactionID.ToString() +
                          " AND IsCancelled=" + Utils.SQLBoolean(false);
            cntItem.Open();
            SqlCommand cmdItem = new SqlCommand(vSQL, cntItem);
            rdrItem = cmdItem.ExecuteReader();
            if (rdrItem.Read())
            {
                vRet = rdrItem.GetBoolean(0);
            }
            rdrItem.Close();
            cntItem.Close();
            return vRet;
        }

        /// <summary>
        /// Looks up the ProductTypeType of this transaction's product by going through the
        /// product's ProductTypeID. It returns -1 when ProductID is not positive or no row matches.
        /// The value is read with GetByte, so the column must be a tinyint or the read throws.
        /// </summary>
        private int getProductTypeTypeID()
        {
            int vRet = -1;
            if (ProductID > 0)
            {
                using (SqlConnection vSqlConnection = Utils.newConnection())
                {
                    string SQLString = @"SELECT PT.ProductTypeType FROM SdlProductTypes PT WHERE PT.ProductTypeID = (SELECT P.ProductTypeID FROM SdlProducts P WHERE P.ProductID=";
                    SQLString = SQLString + ProductID.ToString() + ")";

                    using (SqlCommand vSqlCommand = new SqlCommand(SQLString, vSqlConnection))
                    {
                        vSqlConnection.Open();
                        using (SqlDataReader vSqlDataReader = vSqlCommand.ExecuteReader())
                        {

                            if (vSqlDataReader.Read())
                            {
                                vRet = vSqlDataReader.GetByte(0);
                            }

                        }
                    }
                }
            };

            return vRet;
        }

        /// <summary>
        /// Selects rows by quote id. The -1 tells getQuoteTransactions to skip the single-row
        /// branch.
        /// </summary>
        public static List<SdhTransaction> GetQuoteTransactions(int pQuoteID)
        {
            return new SdhTransaction(Enums.TransactionTypes.Income).getQuoteTransactions(pQuoteID, -1);
        }

        /// <summary>
        /// Selects one quote row by its QuoteTransactionID. The result is still a list, or null
        /// when nothing matches.
        /// </summary>
        private static List<SdhTransaction> GetQuoteTransaction(int pTransID)
        {
            return new SdhTransaction(Enums.TransactionTypes.Income).getQuoteTransactions(-1,pTransID);
        }

        /// <summary>
        /// Loads rows from SdQuoteTransactions into ordinary transaction objects.
        /// QuoteTransactionID is placed in the transaction id and QuoteID in the reservation id. A
        /// positive quote id takes priority over the transaction id. When neither id is positive,
        /// or no row matches, the method returns null.
        /// </summary>
        private List<SdhTransaction> getQuoteTransactions(int pQuoteID, int pTransID)
        {
            SdhTransaction vTran;
            List<SdhTransaction> vList = new List<SdhTransaction>();
            SqlDataReader rdrTrans;
            SqlConnection cntTrans = Utils.newConnection();
            string sql = "",vWhere = "";
            if (pQuoteID > 0)
            {
                vWhere = "WHERE QuoteID=" + pQuoteID;
            }
            else if (pTransID > 0)
            {
                vWhere = "WHERE QuoteTransactionID=" + pTransID;
            }
            else
            {
                return null;
            }
            try
            {
                // A literal 0 fills ordinal 15, which the loop never reads, so the later ordinals
                // keep their positions. Column 62 is the row's amount plus the levy rows whose
                // LevySource_TransactionID points back to it, counting only levies set on the
                // row's rate name with a rate type other than SingleRateNoCount. Amount 100 with
                // counted levies of 5 and 3 gives 108, and with no levies ISNULL leaves 100.
                sql = @"SELECT QuoteTransactionID,QuoteID,IsIncome,VenueID,ProductID,UserID,AccountID,DateCreated,DateEffective,
                        DateChanged,DateCashedUp,ChangeReason,Comments,Amount,InvRecp,0 ,IsCashSale,
                        PaymentTypeID,Tax1_TaxID,Tax1,IsTransferred,Tomsa_TransactionID,Comm_TransactionID,Package_RateNameID,
                        CreditNoteID,Refund_TransactionID,LevyID,ExpenseTypeID,CommissionPaid,ExportDate, 
                        IsOpenBalance,Change_UserID,Quantity,TransferedFrom_ReservationID,PosTabID,Conf_ReservationID,Refund_Amount,
                        Refund_Date,Refund_Comment,Refund_UserID,IsPOSPrinted, POSComment,Cancel_TransactionID,Original_AccountID,BankDate,POSRevenueID,
                        PackageGroupID,Adults,Child1,Child2,Child3,LevySource_TransactionID,RateNameID,
                                StockUpdated,StockExcluded,Room_ProductID,CostPrice,IsPrePaid,Pastel_ExportID,CreditNote_InvoiceID,WriteOff_InvoiceID,IsLongStay,
                                ISNULL((
                                SELECT SUM(T.Amount) FROM SdQuoteTransactions T WHERE T.LevyID in 
                                (SELECT X.LevyID FROM SxRateNameLevy X WHERE X.LevyRateType <> " +
                        ((int)Enums.LevyRateTypes.SingleRateNoCount).ToString() + @" AND X.RateNameID = SdQuoteTransactions.RateNameID)
                                AND T.LevySource_TransactionID = SdQuoteTransactions.QuoteTransactionID), 0) + SdQuoteTransactions.Amount,CategoryID,Tip_UserID
                                FROM SdQuoteTransactions " + vWhere +
                                    @" ORDER BY ProductID DESC,LevyID DESC,PaymentTypeID DESC,ExpenseTypeID DESC,DateEffective,LevySource_TransactionID,RateNameID";
                cntTrans.Open();
                SqlCommand cmdTrans = new SqlCommand(sql, cntTrans);
                rdrTrans = cmdTrans.ExecuteReader();
                while (rdrTrans.Read())
                {
                    // This instance's own fields are overwritten for each row, so after the call
                    // it holds the values of the last row read.
                    mTransactionID = rdrTrans.GetInt32(0);
                    mReservationID = Utils.SQLGetId(rdrTrans, 1);
                    if (rdrTrans.GetBoolean(2))
                    {
                        mTransactionType = Enums.TransactionTypes.Income;
                    }
                    else
                    {
                        mTransactionType = Enums.TransactionTypes.Expense;
                    }
                    mVenueID = Utils.SQLGetId(rdrTrans, 3);
                    mProductID = Utils.SQLGetId(rdrTrans, 4);
                    mUserID = Utils.SQLGetId(rdrTrans, 5);
                    mAccountID = Utils.SQLGetId(rdrTrans, 6);
                    mDateCreated = rdrTrans.GetDateTime(7);
                    mDateEffective = rdrTrans.GetDateTime(8);
                    mDateChanged = rdrTrans.GetDateTime(9);
                    mCashUpDate = rdrTrans.IsDBNull(10) ? "" : rdrTrans.GetDateTime(10).ToString();
                    mChangeReason = rdrTrans.IsDBNull(11) ? "" : rdrTrans.GetString(11).Trim();
                    mComments = rdrTrans.IsDBNull(12) ? "" : rdrTrans.GetString(12).Trim();
                    mAmount = rdrTrans.GetDecimal(13);
                    mInvRecp = rdrTrans.IsDBNull(14) ? "" : rdrTrans.GetString(14).Trim();
                    mIsCashSale = rdrTrans.GetBoolean(16);
                    mPaymentTypeID = Utils.SQLGetId(rdrTrans, 17);
                    mTax1ID = Utils.SQLGetId(rdrTrans, 18);
                    mTax1 = rdrTrans.IsDBNull(19) ? decimal.Zero : rdrTrans.GetDecimal(19);
                    mIsTransferred = rdrTrans.GetBoolean(20);
                    mTomsaTransID = Utils.SQLGetId(rdrTrans, 21);
                    mCommTransID = Utils.SQLGetId(rdrTrans, 22);
                    mPackageID = Utils.SQLGetId(rdrTrans, 23);
                    mCreditNoteID = Utils.SQLGetId(rdrTrans, 24);
                    mRefundID = Utils.SQLGetId(rdrTrans, 25);
                    mLevyID = Utils.SQLGetId(rdrTrans, 26);
                    mExpenseTypeID = Utils.SQLGetId(rdrTrans, 27);
                    mCommissionPaid = !rdrTrans.IsDBNull(28) && rdrTrans.GetBoolean(28);
                    // A credit note id replaces any stored comment with "Credit Note : " and the
                    // id. That non-empty text also stops the product-description fallback below.
                    if (mCreditNoteID > 0)
                    {
                        mComments = "Credit Note : " + mCreditNoteID.ToString();
                    }
                    mExportDate = !rdrTrans.IsDBNull(29) ? rdrTrans.GetDateTime(29) : SqlDateTime.MinValue.Value;
                    mIsOpenBalance = rdrTrans.GetBoolean(30);
                    mChangeByUserID = Utils.SQLGetId(rdrTrans, 31);
                    mQuantity = rdrTrans.GetInt16(32);
                    mOriginalReservationID = Utils.SQLGetId(rdrTrans, 33);
                    mPosTabID = Utils.SQLGetId(rdrTrans, 34);
                    mConfResID = Utils.SQLGetId(rdrTrans, 35);
                    mRefundAmount = Utils.SQLGetDecimal(rdrTrans, 36);
                    mRefundDate = !rdrTrans.IsDBNull(37) ? rdrTrans.GetDateTime(37) : SqlDateTime.MinValue.Value;
                    mRefundComments = Utils.SQLGetString(rdrTrans, 38);
                    mRefundUserID = Utils.SQLGetId(rdrTrans, 39);
                    mIsPOSPrinted = rdrTrans.GetBoolean(40);
                    mPOSComment = Utils.SQLGetString(rdrTrans, 41);
                    mCancelTransactionID = Utils.SQLGetId(rdrTrans, 42);
                    mOriginalAccountID = Utils.SQLGetId(rdrTrans, 43);
                    mBankDate = rdrTrans.GetDateTime(44);
                    mPOSRevenueID = Utils.SQLGetId(rdrTrans, 45);
                    mPackageGroupID = Utils.SQLGetId(rdrTrans, 46);
                    // A blank comment falls back to the description of the cached product with the
                    // same ProductID. The scan is linear and stops at the first match, and the
                    // comment stays blank if no product matches.
                    if (mComments == null || mComments.Trim().Length == 0)
                    {
                        foreach (SdhProduct vProduct in SdlCache.Products)
                        {
                            if (vProduct.ProductID == mProductID)
                            {
                                mComments = vProduct.Description;
                                break;
                            }
                        }
                    }
                    // Null guest counts read as zero.
                    mAdults = rdrTrans.IsDBNull(47) ? Convert.ToInt16(0) : rdrTrans.GetInt16(47);
                    mChild1 = rdrTrans.IsDBNull(48) ? Convert.ToInt16(0) : rdrTrans.GetInt16(48);
                    mChild2 = rdrTrans.IsDBNull(49) ? Convert.ToInt16(0) : rdrTrans.GetInt16(49);
                    mChild3 = rdrTrans.IsDBNull(50) ? Convert.ToInt16(0) : rdrTrans.GetInt16(50);
                    mLevySource_TransactionID = Utils.SQLGetId(rdrTrans, 51);
                    mRateNameID = Utils.SQLGetId(rdrTrans, 52);
                    // These flags are false when the column is null, like the other boolean
                    // columns.
                    mStockUpdated = !rdrTrans.IsDBNull(53) && rdrTrans.GetBoolean(53);
                    mStockExcluded = !rdrTrans.IsDBNull(54) && rdrTrans.GetBoolean(54);
                    mRoom_ProductID = Utils.SQLGetId(rdrTrans, 55);
                    mCostPrice = Utils.SQLGetDecimal(rdrTrans, 56);
                    mIsPrePaid = rdrTrans.GetBoolean(57);
                    mPastel_ExportID = Utils.SQLGetId(rdrTrans, 58);
                    mCreditNote_InvoiceID = Utils.SQLGetId(rdrTrans, 59);
                    mWriteOff_InvoiceID = Utils.SQLGetId(rdrTrans, 60);
                    mIsLongStay = rdrTrans.GetBoolean(61);
                    mAmountInclLevies = Utils.SQLGetDecimal(rdrTrans, 62);
                    mCategoryID = Utils.SQLGetId(rdrTrans, 63);
                    mTip_UserID = Utils.SQLGetId(rdrTrans, 64);
                    // Every row loaded here is flagged as coming from the quote table.
                    mIsQoute = true;
                    vTran = new SdhTransaction(Enums.TransactionTypes.Income);
                    // MemberwiseClone snapshots the fields just read into a separate object, so
                    // each list entry keeps its own row while this instance is reused for the next
                    // one. The copy is shallow, so any reference-type fields are shared with this
                    // instance.
                    vTran = (SdhTransaction)MemberwiseClone();
                    vList.Add(vTran);
                }
                rdrTrans.Close();
                cntTrans.Close();
            }
            catch (Exception ex)
            {
                cntTrans.Close();
                throw new Exception("Could not load the transactions", ex);
            }
            if (vList.Count > 0)
                return vList;
            return null;
        }

        /// <summary>
        /// Same as the overload below, but it drops the flag that says whether rates were used.
        /// </summary>
        public static List<SdhTransaction> GetProFormaTransactions(int pInvoiceID, SdhReservation pRes, List<SdhTransaction> pTrans,
                                                                   Structs.BillAccount pSelectedBillAccount, int pActiveUserID,
                                                                   DateTime pOriginalDateArrival)
        {
            bool vIsNotNeeded;
            return GetProFormaTransactions(pInvoiceID, pRes, pTrans, out vIsNotNeeded, pSelectedBillAccount, pActiveUserID,
                                            pOriginalDateArrival);
        }

        /// <summary>
        /// This function calculates the charges that would have been made for this reservation up to checkout date if its an "In House" reservation. 
        /// This is done to give the guest an idea on what they would be charged if they check out today. 
        /// It does not apply to reservations where the charge for the full reservation was already made such
        /// as for undefined or departure today, or Long Stay Accommodation where the reservation has been charged for all nights. 
        /// </summary>
        /// <param name="pInvoiceID"></param>
        /// <param name="pRes"></param>
        /// <param name="pTrans"></param>
        /// <param name="pFromRates"></param>
        /// <param name="pSelectedBillAccount"></param>
        /// <param name="pActiveUserID"></param>
        /// <param name="pOriginalDateArrival"></param>
        /// <returns></returns>
        public static List<SdhTransaction> GetProFormaTransactions(int pInvoiceID, SdhReservation pRes, List<SdhTransaction> pTrans,
                                                                   out bool pFromRates,
                                                                   Structs.BillAccount pSelectedBillAccount, int pActiveUserID,
                                                                   DateTime pOriginalDateArrival)
        {
            // The flag stays false on every early return and turns true only when charges are
            // generated from rates.
            pFromRates = false;

            // Once an invoice exists, the supplied transactions are returned unchanged.
            if (pInvoiceID > 0)
                return pTrans;

            // Generation goes ahead only when the selected bill account is the reservation's
            // payer. That is the agent's account when the agent id is positive, and otherwise the
            // contact.
            if (pRes.AgentID > 0)
            {
                if (pRes.AgentID != pSelectedBillAccount.AccountID)
                    return pTrans;
            }
            else
            {
                if (pRes.ContactID != pSelectedBillAccount.ContactID)
                    return pTrans;
            }

            // The venue setting must allow accommodation charges generated from rates.
            if (!SdlCache.ActiveVenue.GenAccommFromRates)
                return pTrans;


            int vResID = pRes.ReservationID;

            // If an accommodation charge already exists, the charges are taken as already made and
            // the supplied list is returned.
            if (AccomChargeExist(vResID, SqlDateTime.MinValue.Value, !pRes.IsConference))
            {
                return pTrans;
            }

            List<SdhTransaction> vTranList = null;

            // Only non-accommodation transactions are carried over. The accommodation lines are
            // dropped because the generated charges replace them. vTranList starts as null and is
            // built up through the ref helpers.
            if (pTrans != null && pTrans.Count > 0)
            {
                foreach (SdhTransaction vTran in pTrans)
                {
                    if (SdhProducts.IsNonAccommodation(vTran.ProductID))
                    {
                        AddTranToTranArray(vTran, ref vTranList);
                    }
                }
            }

            pFromRates = true;

            SdhTransactionGenerate dbTransGen = new SdhTransactionGenerate();

            // The generated invoice charges for this reservation and bill account are added after
            // the kept non-accommodation rows.
            AddTransToTranArray(
                dbTransGen.ChargeReservationForInvoice(pRes, pSelectedBillAccount,
                                                          pActiveUserID, pOriginalDateArrival), ref vTranList);
            return vTranList;
        }


        /// <summary>
        /// With pIsGroup true, pResID is treated as a group id. Otherwise it loads rows whose
        /// ReservationID currently equals it.
        /// </summary>
        public static List<SdhTransaction> GetResGroupTrans(int pResID, bool pIsGroup = false)
        {            
            return getResGroupTrans(pResID, pIsGroup,false);
        }

        /// <summary>
        /// Loads the transactions that belong to this reservation by origin, and ignores where they
        /// were later transferred.
        /// </summary>
        public static List<SdhTransaction> GetSingleResTrans(int pResID)
        {
            return getResGroupTrans(pResID, false, true);
        }

        private static List<SdhTransaction> getResGroupTrans(int pResID, bool pIsGroup, bool pForceSingleRes)
        {
            string vJoin = "";
            SqlConnection cntTrans = Utils.newConnection();
            if (pIsGroup)
            {
                vJoin = " INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID" +
                             " WHERE SdTransactions.Cancel_TransactionID IS NULL AND SdReservations.Group_ReservationID=" + pResID.ToString();
            }
            else
            {
                vJoin = " WHERE SdTransactions.Cancel_TransactionID IS NULL";
                if (pForceSingleRes)
                {
                    // A row never transferred matches by ReservationID, and a transferred row
                    // matches by TransferedFrom_ReservationID. Take a row with ReservationID 20
                    // and TransferedFrom_ReservationID 10: it is returned for reservation 10 but
                    // not for 20. A row with ReservationID 10 and TransferedFrom_ReservationID 5
                    // is not returned for 10.
                    vJoin += " AND ((SdTransactions.TransferedFrom_ReservationID IS NULL AND SdTransactions.ReservationID=" + pResID.ToString() +
                    ") OR (SdTransactions.TransferedFrom_ReservationID IS NOT NULL AND SdTransactions.TransferedFrom_ReservationID=" + pResID.ToString() + "))";
                }
                else
                {
                    vJoin += " AND SdTransactions.ReservationID=" + pResID.ToString();
                }
            }
            // The ordering groups rows by reservation and account. Within those, product rows come
            // first, then levy, payment and expense rows, each sorted by effective date.
            string vOrderBy = "ORDER BY SdTransactions.ReservationID,SdTransactions.AccountID,SdTransactions.ProductID DESC," +
                          "SdTransactions.LevyID DESC,SdTransactions.PaymentTypeID DESC,SdTransactions.ExpenseTypeID DESC,SdTransactions.DateEffective";
            SdhTransaction vTran = new SdhTransaction(Enums.TransactionTypes.Income);
            return vTran.LoadTransactions(vJoin, vOrderBy);
        }


        /// <summary>
        /// Collects uncancelled commission transactions with a non-zero amount and no Tax1_TaxID.
        /// Each id found is loaded in full through Load while the id reader is still open. The
        /// result is null when nothing matches.
        /// </summary>
        public static List<SdhTransaction> GetTransTax()
        {
            List<SdhTransaction> vTranList = null;
            SqlDataReader rdrTran;
            SqlConnection cntTran = Utils.newConnection();
            try
            {
                string vSQL = "SELECT SdTransactions.TransactionID FROM SdTransactions WHERE ExpenseTypeID=" + Enums.ExpenseTypes.Commission.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND Tax1_TaxID IS NULL AND SdTransactions.Amount<>0";
                cntTran.Open();
                SqlCommand cmdTran = new SqlCommand(vSQL, cntTran);
                rdrTran = cmdTran.ExecuteReader();
                while (rdrTran.Read())
                {
                    SdhTransaction vTran = new SdhTransaction(Enums.TransactionTypes.Income);
                    vTran.Load(Utils.SQLGetId(rdrTran, 0));
                    AddTranToTranArray(vTran, ref vTranList);
                }
                rdrTran.Close();
                cntTran.Close();
            }
            catch (Exception ex)
            {
                cntTran.Close();
                throw new Exception("Could not get commission transactions", ex);
            }
            return vTranList;
        }

        /// <summary>
        /// Lists the invoices with a positive outstanding total for an account or for a reservation
        /// and contact pair, oldest issue date first. It does not allocate anything itself.
        /// pTranAmount only gates the query, and a zero amount or a transaction id of zero or below
        /// returns an empty list.
        /// </summary>
        public static List<Structs.Invoice> DoDebtorAllocations(int pTransactionID, decimal pTranAmount, int pAccID, int pResID = -1, int pContactID = -1)
        {
            string mSQLString = String.Empty;
            SqlConnection vSqlConnection;
            SqlCommand vSqlCommand;
            SqlDataAdapter vSqlDataAdapter;
            DataSet dSet = new DataSet();
            DataTable dTable;

            var collInvoices = new List<Structs.Invoice>();

            if (pTransactionID <= 0)
            {
                return collInvoices;
            }

            if (pTranAmount == 0)
            {
                return collInvoices;
            }

            using (vSqlConnection = Utils.newConnection())
            {
                // An invoice's balance is the sum of its uncancelled link amounts. Links of 500
                // and -200 give 300, and an invoice with no matching links is dropped by the inner
                // join.
                mSQLString = @"SELECT I.InvoiceID, ISNULL(SUM(X.Amount), 0) FROM SxInvoiceTransaction" +
                             " X INNER JOIN SdInvoices I ON X.InvoiceID = I.InvoiceID" +
                             " Where X.IsCancelled=" + Utils.SQLBoolean(false) + " AND I.IsCancelled=" + Utils.SQLBoolean(false);
                if (pAccID > 0)
                {
                    mSQLString += " AND I.AccountID = " + pAccID.ToString();
                }
                else
                {
                    // When no account is given, both reservation and contact must match. With
                    // their defaults of -1, no invoice is expected to match.
                    mSQLString += " AND I.ReservationID = " + pResID.ToString() + " AND I.ContactID = " + pContactID.ToString();
                }
                // HAVING keeps only invoices whose linked total is above zero, so settled or
                // overpaid invoices are excluded.
                mSQLString += " GROUP BY I.InvoiceID HAVING (ISNULL(SUM(X.Amount), 0) > 0)";
                // IssueDate is not grouped, so MAX is needed to order by it. Each invoice has a
                // single date, so MAX returns that date.
                mSQLString += " ORDER BY MAX(I.IssueDate)";
                vSqlConnection.Open();
                using (vSqlCommand = new SqlCommand(mSQLString.ToString(), vSqlConnection))
                {
                    using (vSqlDataAdapter = new SqlDataAdapter(vSqlCommand))
                    {
                        vSqlDataAdapter.Fill(dSet);
                    }
                }

            }

            dTable = new DataTable();
            if (dSet != null && dSet.Tables != null)
            {
                // Fill puts the query result in the first table, which the rows below are read
                // from.
                dTable = dSet.Tables[0];
            }
            if (dTable.Rows != null)
            {
                foreach (DataRow dataRow in dTable.Rows)
                {
                    Structs.Invoice objInvoice = new Structs.Invoice();
                    objInvoice.ID = Convert.ToInt32(dataRow[0]);
                    objInvoice.Balance = Convert.ToDecimal(dataRow[1]);
                    collInvoices.Add(objInvoice);
                }
            }
            return collInvoices;
        }

        /// <summary>
        /// Used in Group Activation, whereby one or more reservations may be either added or removed from a Group Allocation. 
        /// NB:- Does not included reservations which were checked-out or cancelled. These may not be moved.
        /// </summary>
        /// <param name="pRes"></param>
        /// <param name="pActiveUserID"></param>
        public static void TransferAccommTransToGroup(SdhReservation pRes, int pActiveUserID)
        {
            // Moves the group-relevant transactions of one reservation onto its group folio:
            // levies, packages, commissions and accommodation or conference products. Rows already
            // invoiced are skipped, as are rows already on the folio. Commission rows are
            // cancelled rather than moved, and all other qualifying rows are transferred with
            // TransferTrans.
            List<SdhTransaction> vTransList = null;
            SdhTransaction dbTrans = new SdhTransaction(Enums.TransactionTypes.Income);
            // The non-group lookup returns only rows currently on this reservation, so rows
            // already moved elsewhere are not touched again.
            vTransList = GetResGroupTrans(pRes.ReservationID, false);
            if (vTransList != null)
            {
                foreach (SdhTransaction vTran in vTransList)
                {
                    if (vTran.LevyID > 0 || vTran.PackageID > 0 || (vTran.ExpenseTypeID > 0 && Enums.ExpenseTypes.Commission == vTran.ExpenseTypeID) || (SdlCache.IsAccommodation(vTran.ProductID) || SdlCache.IsConference(vTran.ProductID)))
                    {
                        if (!IsInvoiced(vTran.TransactionID))
                        {
                            if (vTran.ReservationID != pRes.GroupReservationFolio)
                            {
                                if (vTran.ExpenseTypeID > 0 && vTran.ExpenseTypeID == Enums.ExpenseTypes.Commission)
                                {
                                    // The cancellation reason recorded is "Group allocation
                                    // changed".
                                    vTran.CancelTransaction("Group allocation changed", pActiveUserID);                                    
                                }
                                else
                                {
                                    TransferTrans(vTran.TransactionID, pRes.GroupReservationFolio, pActiveUserID);            
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the name, active state and accommodation, conference and POS flags of a revenue
        /// centre. When no row matches, a default struct with unset fields is returned instead of
        /// null.
        /// </summary>
        public static Structs.RevenueDetails GetRevenueDetails(int pRevenueID)
        {
            SqlDataReader rdrSearch;
            SqlConnection cntSearch = Utils.newConnection();
            Structs.RevenueDetails vRevenueDetails;

            vRevenueDetails = new Structs.RevenueDetails();

            try
            {
                string vSQL = @"SELECT PosRevenueID,Name,IsActive,Accomodation,Conference,POS FROM SdlPOSRevenueCentres WHERE POSRevenueID = " + pRevenueID.ToString();
                cntSearch.Open();
                SqlCommand vSqlCommand = new SqlCommand(vSQL, cntSearch);
                rdrSearch = vSqlCommand.ExecuteReader();
                if (rdrSearch.Read())
                {
                    vRevenueDetails.PosRevenueID = Utils.SQLGetId(rdrSearch, 0);
                    vRevenueDetails.Name = Utils.SQLGetString(rdrSearch, 1);
                    vRevenueDetails.IsActive = Utils.SQLGetBoolean(rdrSearch, 2);
                    vRevenueDetails.IsAccom = Utils.SQLGetBoolean(rdrSearch, 3);
                    vRevenueDetails.IsConf = Utils.SQLGetBoolean(rdrSearch, 4);
                    vRevenueDetails.IsPos = Utils.SQLGetBoolean(rdrSearch, 5);
                }
                rdrSearch.Close();
                cntSearch.Close();
            }
            catch (Exception ex)
            {
                cntSearch.Close();
                throw new Exception("Could not check if charge exists", ex);
            }

            return vRevenueDetails;
        }
    }
}
