/*
 * Computes money totals for a reservation from SdTransactions and moves, cancels, copies or splits
 * transaction rows between reservations, contacts, accounts and POS tabs. Most query methods open
 * their own connection from SBase.Utils.newConnection, build SQL text scoped to the active venue,
 * read one scalar or a list of IDs, close the connection, and wrap any failure in a new Exception
 * with a short message. The methods that change data load a row into an SdhTransaction instance,
 * alter its fields and pass it to EditTransaction, CancelTransaction, UpdateAccountID or SaveNew,
 * so audit text and side effects come from those members. Cancellation checks IsOnInvoice first,
 * and nearly every query filters on Cancel_TransactionID IS NULL so cancelled rows stay out of
 * sums and changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using LANREVO;

namespace BelraBex
{
    public partial class SdhTransaction
    {
        //Gets whether there is any refundable value on the reservation
        public static bool MustRefundReservation(int pReservationID, bool pForAccount)
        {
            Object valObj;
            Decimal val = 0;
            String strInfo;
            SqlConnection conn = SBase.Utils.newConnection();

            // A non-positive ID counts as no reservation, so nothing is refundable and no query
            // runs; the connection created above is never opened on this path.
            if (pReservationID <= 0)
                return false;

            try
            {
                // The sum covers live rows in the active venue that are payments other than
                // Kitchen, negative Kitchen entries, Refund, Disbursement, MaturityPayment,
                // ReservationSplit or AccountSplit expenses, or any expense type flagged
                // ShowRefund. The reservation match depends on IsConference: an ordinary
                // reservation matches on ReservationID, while a conference matches on
                // Conf_ReservationID, so a conference total gathers rows from all its linked
                // folios.
                strInfo = "SELECT SUM(Amount) FROM SdTransactions WHERE VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() +
                " AND Cancel_TransactionID IS NULL AND (((PaymentTypeID IS NOT NULL) " +
                "AND (PaymentTypeID<>" + ((int)Enums.PaymentTypes.Kitchen).ToString() + ")) " +
                "OR ((PaymentTypeID=" + ((int)Enums.PaymentTypes.Kitchen).ToString() + ") AND (Amount < 0)) " +
                "OR (ExpenseTypeID=" + ((int)Enums.ExpenseTypes.Refund).ToString() + ") " +
                "OR (ExpenseTypeID=" + ((int)Enums.ExpenseTypes.Disbursement).ToString() + ") " +
                "OR (ExpenseTypeID=" + ((int)Enums.ExpenseTypes.MaturityPayment).ToString() + ") " +
                "OR (ExpenseTypeID=" + ((int)Enums.ExpenseTypes.ReservationSplit).ToString() + ") " +
                "OR (ExpenseTypeID=" + ((int)Enums.ExpenseTypes.AccountSplit).ToString() + ") " +
                "OR (SdTransactions.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WITH (NOLOCK) WHERE ShowRefund=" + SBase.Utils.SQLBoolean(true) + "))) " +
                " AND (((ReservationID = " + pReservationID.ToString() + ") AND ((SELECT R.IsConference FROM SdReservations R where R.ReservationID = " + pReservationID.ToString() + ") = 0)) OR ((Conf_ReservationID = " + pReservationID.ToString() + ") AND ((SELECT R.IsConference FROM SdReservations R where R.ReservationID = " + pReservationID.ToString() + ") = 1)))";

                // The two modes never overlap: pForAccount true sums only rows charged to an
                // account, false sums only rows with no account.
                if (pForAccount)
                    strInfo += " AND AccountID IS NOT NULL";
                else
                    strInfo += " AND AccountID IS NULL";


                conn.Open();
                valObj = (new SqlCommand(strInfo, conn)).ExecuteScalar();
                // SUM over no matching rows yields NULL, which arrives as DBNull, so val stays 0
                // and the method returns false.
                if (valObj != null && valObj != DBNull.Value)
                    val = (Decimal)valObj;

                conn.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed before rethrowing; the original error is kept as
                // InnerException.
                conn.Close();
                throw new Exception("Could not calculate balance", ex);
            }

            // Only a strictly negative total means a refund is due: a sum of -300 returns true,
            // while 0 or any positive sum returns false.
            return val < 0;
        }

        /// <summary>
        /// Sums the amounts of live expense rows (ExpenseTypeID set) on one reservation in the
        /// active venue; pAll false keeps only rows with no account, true includes account rows as
        /// well. Returns 0 for a non-positive ID or when no rows match.
        /// </summary>
        public static Decimal CalcExpensesOnReservation(int pReservationID, bool pAll)
        {
            Object valObj;
            Decimal val = 0;
            String strInfo;
            SqlConnection conn = SBase.Utils.newConnection();

            if (pReservationID <= 0)
                return 0;

            try
            {
                // This matches on ReservationID only, so unlike MustRefundReservation a conference
                // reservation does not pick up rows stored under Conf_ReservationID.
                strInfo="SELECT SUM(Amount) FROM SdTransactions " 
                + "WHERE ReservationID=" + pReservationID.ToString() 
                + " AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString()
                + " AND Cancel_TransactionID IS NULL AND ExpenseTypeID IS NOT NULL";                

                if (!pAll) {
                    strInfo += " AND AccountID IS NULL";
                }

                conn.Open();
                valObj = (new SqlCommand(strInfo, conn)).ExecuteScalar();
                // An empty match gives DBNull and the result stays 0.
                if (valObj != null && valObj != DBNull.Value)
                    val = (Decimal)valObj;

                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not calculate balance", ex);
            }

            return val;            
        }

        /// <summary>
        /// The four public tax totals share calcTotalTax and differ only in the extra clause:
        /// charges are product or levy rows, payments and expenses are rows carrying those type
        /// IDs, and the reservation total passes an empty clause so every live row counts.
        /// </summary>
        public static Decimal CalcTotalTaxOnCharges(int pReservationID, bool pAll)
        {
            return calcTotalTax(pReservationID, pAll, "AND (ProductID IS NOT NULL OR LevyID IS NOT NULL)");
        }

        public static Decimal CalcTotalTaxOnPayments(int pReservationID, bool pAll)
        {
            return calcTotalTax(pReservationID, pAll, "AND PaymentTypeID IS NOT NULL");
        }

        public static Decimal CalcTotalTaxOnExpenses(int pReservationID, bool pAll)
        {
            return calcTotalTax(pReservationID, pAll, "AND ExpenseTypeID IS NOT NULL");
        }

        public static Decimal CalcTotalTaxOnReservation(int pReservationID, bool pAll)
        {
            return calcTotalTax(pReservationID, pAll, "");
        }

        /// <summary>
        /// Sums Tax1 over live rows of the reservation in the active venue, adding the caller's
        /// clause and, when pAll is false, the no-account filter. pStr must begin with its own AND
        /// because it is appended after the fixed conditions, and it must not be null since Trim is
        /// called on it.
        /// </summary>
        private static Decimal calcTotalTax(int pReservationID, bool pAll, string pStr)
        {
            Decimal val = 0;
            String strInfo;
            SqlDataReader reader;
            SqlConnection conn = SBase.Utils.newConnection();

            if (pReservationID <= 0)
                return 0;

            try
            {
                strInfo = "SELECT SUM(Tax1) FROM SdTransactions " +
                "WHERE ReservationID=" + pReservationID.ToString() +
                " AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() +
                " AND Cancel_TransactionID IS NULL";

                // An empty or whitespace-only clause adds nothing, which is how
                // CalcTotalTaxOnReservation gets an unfiltered total.
                if (pStr.Trim().Length > 0)
                    strInfo += " " + pStr;

                if (!pAll)
                    strInfo += " AND AccountID IS NULL";

                conn.Open();
                SqlCommand cmd = new SqlCommand(strInfo, conn);
                reader = cmd.ExecuteReader();

                // SUM always returns one row; when nothing matched its value is NULL and the total
                // stays 0.
                if (reader.Read())
                    val += reader.IsDBNull(0) ? 0 : reader.GetDecimal(0);

                // The reader is closed before the connection that carries it.
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not calculate taxes", ex);
            }

            return val;
        }

        /// <summary>
        /// Sums live payment rows on the reservation whose DateEffective, compared through
        /// SBase.Utils.SQLSetDateNoTimeStr, is greater than their BankDate. Contact and account
        /// must match exactly, and a non-positive ID means the column must be NULL: pContactID 0
        /// with pAccountID 12 yields ContactID IS NULL AND AccountID=12.
        /// </summary>
        public static decimal CalcDepositsOnReservation(int pReservationID, int pContactID, int pAccountID)
        {
            Object valObj;
            Decimal val = 0;
            String strInfo;
            SqlConnection conn = SBase.Utils.newConnection();

            if (pReservationID <= 0)
                return 0;

            try
            {
                strInfo = "SELECT SUM(Amount) FROM SdTransactions " +
                    "WHERE ReservationID=" + pReservationID.ToString() +
                    " AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() +
                    " AND Cancel_TransactionID IS NULL " +
                    " AND " + SBase.Utils.SQLSetDateNoTimeStr("DateEffective") + " > " + SBase.Utils.SQLSetDateNoTimeStr("BankDate") +
                    " AND PaymentTypeID IS NOT NULL";

                if (pContactID > 0)
                    strInfo += " AND ContactID=" + pContactID.ToString();
                else
                    strInfo += " AND ContactID IS NULL";

                if(pAccountID > 0)
                    strInfo += " AND AccountID=" + pAccountID.ToString();
                else
                    strInfo += " AND AccountID IS NULL";

                conn.Open();
                valObj = (new SqlCommand(strInfo, conn)).ExecuteScalar();
                if (valObj != null && valObj != DBNull.Value)
                    val = (Decimal)valObj;

                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not calculate balance", ex);
            }

            return val;
        }
        
        /// <summary>
        /// Passes pCancelInvoice false, so any transaction linked to a live invoice is left
        /// uncancelled.
        /// </summary>
        public static bool CancelAllTransactions(int pReservationID, bool pIsGroup, string pReason, int pActiveUserID, bool pIsCancellation)
        {
            return CancelAllTransactions(pReservationID, pIsGroup, pReason, false, pActiveUserID, pIsCancellation);            
        }

        /// <summary>
        /// Cancels every live transaction selected for a reservation or group, loading each row and
        /// calling CancelTransaction. A row on a live invoice is cancelled only when pCancelInvoice
        /// is true and voiding that invoice succeeds. Returns false only for a non-positive ID;
        /// otherwise true, even if some rows fail to load or are skipped.
        /// </summary>
        public static bool CancelAllTransactions(int pReservationID, bool pIsGroup, string pReason, bool pCancelInvoice, int pActiveUserID, bool pIsCancellation)
        {
            string strInfo = "";
            SqlDataReader reader;
            SqlConnection conn = SBase.Utils.newConnection();

            if (pReservationID <= 0)
                return false;

            // A single reservation covers its own rows plus rows transferred away from it that are
            // not on a POS tab; a group covers rows on every reservation whose Group_ReservationID
            // is the given ID.
            if (!pIsGroup)
                strInfo = " FROM SdTransactions WHERE (SdTransactions.ReservationID=" + pReservationID.ToString() + " OR (SdTransactions.TransferedFrom_ReservationID=" + pReservationID.ToString() + " AND SdTransactions.PosTabID IS NULL))";
            else
                strInfo = " FROM SdReservations JOIN SdTransactions ON SdTransactions.ReservationID=SdReservations.ReservationID WHERE SdReservations.Group_ReservationID=" + pReservationID.ToString();

            // Rows charged to the active venue's own account are never selected, whichever mode is
            // used.
            strInfo += " AND (AccountID IS NULL OR AccountID<>" + SdlCache.ActiveVenue.AccountID.ToString() + ")";
                
            // For a cancellation, payments, Refund expenses and expense types flagged ShowRefund
            // are kept so money already received or returned stays on record; only charges and
            // other expenses are cancelled.
            if(pIsCancellation)
                strInfo += " AND SdTransactions.PaymentTypeID IS NULL AND (SdTransactions.ExpenseTypeID IS NULL OR (SdTransactions.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.Refund).ToString() + " AND (SdTransactions.ExpenseTypeID NOT IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WITH (NOLOCK) WHERE ShowRefund=" + SBase.Utils.SQLBoolean(true) + "))))";
            
            SdhTransaction sdlTran;
            SdhInvoice sdlInv;
            
            try
            {
                // One instance is reused for every row; each Load replaces its fields with those
                // of the next transaction.
                sdlTran = new SdhTransaction(Enums.TransactionTypes.Income);
                sdlInv = new SdhInvoice();

                // The live-row filter is appended last so it applies in both the single and group
                // forms.
                string strQuery = "SELECT TransactionID" + strInfo + " AND Cancel_TransactionID IS NULL";
                conn.Open();
                SqlCommand cmd = new SqlCommand(strQuery, conn);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    if (sdlTran.Load(SBase.Utils.SQLGetId(reader, 0)))
                    {
                        int invoiceID =- 1;
                        // Fills invoiceID with the linked invoice when the transaction sits on one
                        // that is not cancelled.
                        if (IsOnInvoiceNumber(sdlTran.TransactionID, out invoiceID))
                        {
                            // && short-circuits, so VoidInvoice is never called when
                            // pCancelInvoice is false, and the transaction stays live if the void
                            // returns false.
                            if (pCancelInvoice && sdlInv.VoidInvoice(invoiceID, pReason, pActiveUserID, true))
                                sdlTran.CancelTransaction(pReason, pActiveUserID);
                        }
                        else
                            sdlTran.CancelTransaction(pReason, pActiveUserID);
                    }
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not cancel transactions", ex);
            }

            // Reaching here means the loop finished without an exception, not that every row was
            // cancelled.
            return true;
        }

        /// <summary>
        /// Cancels live transactions on every reservation whose Conf_ReservationID is pConfID,
        /// using the fixed reason "Conference Cancelled". Unlike CancelAllTransactions it makes no
        /// invoice check, and in cancellation mode it keeps payments and Refund expenses but not
        /// other ShowRefund expense types.
        /// </summary>
        public static void CancelConferenceTransactions(int pConfID, int pActiveUserID, bool pIsCancellation)
        {            
            SqlDataReader reader;
            SqlConnection conn = SBase.Utils.newConnection();

            if (pConfID <= 0)
                return;

            try
            {
                SdhTransaction sdlTran = new SdhTransaction(Enums.TransactionTypes.Income);

                String strInfo = " INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID " +
                "WHERE SdReservations.Conf_ReservationID=" + pConfID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL";

                // Rows on the active venue's own account are left alone, as in
                // CancelAllTransactions.
                strInfo += " AND (AccountID IS NULL OR AccountID<>" + SdlCache.ActiveVenue.AccountID.ToString() + ")";

                if (pIsCancellation)
                    strInfo += " AND SdTransactions.PaymentTypeID IS NULL AND (SdTransactions.ExpenseTypeID IS NULL OR SdTransactions.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.Refund).ToString() + ")";                

                String strQuery = "SELECT TransactionID FROM SdTransactions" + strInfo;
                conn.Open();
                SqlCommand cmd = new SqlCommand(strQuery, conn);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Rows that fail to load are skipped silently and the loop continues.
                    if (sdlTran.Load(SBase.Utils.SQLGetId(reader, 0)))
                        sdlTran.CancelTransaction("Conference Cancelled", pActiveUserID);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not cancel conference transactions", ex);
            }

            return;
        }

        /// <summary>
        /// Same answer as IsOnInvoice for the given ID; the invoice number is discarded.
        /// </summary>
        public static bool IsInvoiced(int pTranID)
        {
            return IsOnInvoice(pTranID);
        }

        /// <summary>
        /// Same as the two-argument IsOnInvoice, exposing the invoice ID through pInvoiceID.
        /// </summary>
        public static bool IsOnInvoiceNumber(int pTranID, out int pInvoiceID)
        {
            return IsOnInvoice(pTranID, out pInvoiceID);
        }

        /// <summary>
        /// Checks this instance's own TransactionID; an unsaved instance with ID 0 or below is
        /// never reported as invoiced.
        /// </summary>
        public bool IsInvoiced()
        {
            if (TransactionID <= 0)
                return false;

            int invoiceID;

            return IsOnInvoice(TransactionID, out invoiceID);
        }

        public static bool IsOnInvoice(int pTransactionID)
        {
            if (pTransactionID <= 0)
                return false;

            Int32 invoiceID;

            return IsOnInvoice(pTransactionID, out invoiceID);
        }

        /// <summary>
        /// Looks up an invoice linked to the transaction through SxInvoiceTransaction, ignoring
        /// links marked cancelled. pInvoiceID is -1 whenever no live link exists or the ID is
        /// non-positive; with several live links, ExecuteScalar returns the first row the server
        /// produces.
        /// </summary>
        public static bool IsOnInvoice(int pTranID, out int pInvoiceID)
        {
            pInvoiceID = -1;

            if (pTranID <= 0)
                return false;

            string strInfo;
            SqlConnection conn = SBase.Utils.newConnection();
            Object valObj;

            try
            {
                strInfo = "INNER JOIN SxInvoiceTransaction ON SdInvoices.InvoiceID=SxInvoiceTransaction.InvoiceID "
                    + " WHERE SxInvoiceTransaction.TransactionID=" + pTranID.ToString()
                    + " AND SxInvoiceTransaction.IsCancelled=" + SBase.Utils.SQLBoolean(false);

                String strQuery = "SELECT SdInvoices.InvoiceID FROM SdInvoices " + strInfo;
                conn.Open();
                valObj = (new SqlCommand(strQuery, conn)).ExecuteScalar();
                if (valObj != null && valObj != DBNull.Value)
                    pInvoiceID = (Int32)valObj;

                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not get details", ex);
            }
            // True only when a positive invoice ID was found.
            return pInvoiceID > 0;
        }

        /// <summary>
        /// Reports whether at least one of the IDs has a live, uncancelled invoice link. The list
        /// must hold at least one ID for the IN clause to be valid SQL; the IDs are joined as text,
        /// so [4, 7] becomes IN (4,7).
        /// </summary>
        public static bool IsAnyOnInvoice(List<int> pTranIDs)
        {
            return SBase.Utils.RowsExist("SxInvoiceTransaction", "TransactionID", " WHERE TransactionID IN (" + String.Join(",", pTranIDs.Select(x => x.ToString()).ToArray()) + ") AND IsCancelled=" + SBase.Utils.SQLBoolean(false));
        }

        /// <summary>
        /// Returns the Active filter for the active venue; the fragment starts with " AND " and is
        /// meant to follow an existing WHERE clause.
        /// </summary>
        public static string CheckTransactionQuery()
        {
            return CheckTransactionQuery(Enums.TransactionStatus.Active, SdlCache.ActiveVenue.VenueID);
        }

        /// <summary>
        /// Maps a status to a SQL fragment that always restricts by venue; the cancelled,
        /// transferred and credit-note columns are combined differently for each status.
        /// </summary>
        public static string CheckTransactionQuery(Enums.TransactionStatus pStatus, int pVenueID)
        {
            string strInfo = "";

            switch (pStatus)
            {
                // Active means not cancelled and not transferred; credit-note rows are still
                // included.
                case Enums.TransactionStatus.Active:
                    strInfo = " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.IsTransferred=" + SBase.Utils.SQLBoolean(false)
                    + " AND SdTransactions.VenueID=" + pVenueID.ToString();
                    break;
                // InActive is every cancelled row, transferred or not.
                case Enums.TransactionStatus.InActive:
                    strInfo = " AND SdTransactions.Cancel_TransactionID IS NOT NULL"
                    + " AND SdTransactions.VenueID=" + pVenueID.ToString();
                    break;
                // Reversed narrows InActive to cancelled rows that were not transferred.
                case Enums.TransactionStatus.Reversed:
                    strInfo = " AND SdTransactions.Cancel_TransactionID IS NOT NULL AND SdTransactions.IsTransferred=" + SBase.Utils.SQLBoolean(false) 
                    + " AND SdTransactions.VenueID=" + pVenueID.ToString();
                    break;
                // OnCreditNote is an active row that also carries a CreditNoteID.
                case Enums.TransactionStatus.OnCreditNote:
                    strInfo = " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.IsTransferred=" + SBase.Utils.SQLBoolean(false)
                    + " AND SdTransactions.CreditNoteID IS NOT NULL"
                    + " AND SdTransactions.VenueID=" + pVenueID.ToString();
                    break;
                // Transferred means live rows whose IsTransferred flag is set.
                case Enums.TransactionStatus.Transferred:
                    strInfo = " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.IsTransferred=" + SBase.Utils.SQLBoolean(true) 
                    + " AND SdTransactions.VenueID=" + pVenueID.ToString();
                    break;
                // Any status not listed above falls here: like Active but with credit-note rows
                // excluded.
                default:
                    strInfo = " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.IsTransferred=" + SBase.Utils.SQLBoolean(false)
                    + " AND SdTransactions.CreditNoteID IS NULL"
                    + " AND SdTransactions.VenueID=" + pVenueID.ToString();
                    break;
            }

            return strInfo;
        }

        /// <summary>
        /// Replaces a transaction with a credit-note copy: the original row is cancelled, reloaded
        /// into this instance, negated and saved as a new row tagged with the credit note. Example:
        /// a row with Amount 100 and Tax1 15 becomes a new row of -100 and -15 under pCreditNoteID.
        /// Returns false when the ID is non-positive, cancellation fails or the load fails.
        /// </summary>
        public bool SaveCreditNoteTransactions(int pCreditNoteID, int pTransactionID, int pActiveUserID)
        {
            bool isSaved = false;
            
            if (pTransactionID <= 0)
                return isSaved;

            // && short-circuits, so the load and save only happen after a successful cancel; a
            // non-positive pCreditNoteID makes the cancel return false and nothing is saved.
            if (cancelCreditNoteTransactions(pCreditNoteID, pTransactionID, pActiveUserID) && Load(pTransactionID))
            {
                mCreditNoteID = pCreditNoteID;
                mAmount = -mAmount;
                mTax1 = -mTax1;

                // The new row keeps the loaded account, reservation, product and payment type, and
                // is saved as not a cash sale.
                isSaved = SaveNewCreditNoteTransactions(mAccountID, mReservationID, mProductID, mPaymentTypeID, false, pActiveUserID);
            }

            return isSaved;
        }

        /// <summary>
        /// Cancels through a separate instance so the fields of the calling object are left
        /// untouched until it loads the row itself.
        /// </summary>
        private bool cancelCreditNoteTransactions(int pCreditNoteID, int pTransactionID, int pActiveUserID)
        {
            bool isCancelled = false;
            
            if (pCreditNoteID <= 0)
                return isCancelled;
            
            if(pTransactionID <= 0)
                return isCancelled;
            
            SdhTransaction sdlTran = new SdhTransaction(Enums.TransactionTypes.Income);

            if (sdlTran.Load(pTransactionID))
                isCancelled = sdlTran.CancelTransaction("Credit Note Updated", pActiveUserID);
            
            return isCancelled;
        }

        /// <summary>
        /// Returns the IDs of live transactions whose ReservationID matches, or null rather than an
        /// empty list when there are none, so callers must check for null. No venue filter is
        /// applied and a non-positive ID is queried as given.
        /// </summary>
        public static List<int> GetResTransIDs(int pResID)
        {
            List<int> list = null;
            string strInfo = "";
            SqlDataReader reader;
            SqlConnection conn = SBase.Utils.newConnection();

            try
            {
                list = new List<int>();

               
                    strInfo = " WHERE ReservationID=" + pResID.ToString() + " AND Cancel_TransactionID IS NULL";
                
                String strQuery = "SELECT TransactionID FROM SdTransactions" + strInfo;
                conn.Open();
                SqlCommand cmd = new SqlCommand(strQuery, conn);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {                                        
                    list.Add(SBase.Utils.SQLGetId(reader, 0));                    
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load transactions", ex);
            }

            // An empty result becomes null here.
            if (list.Count > 0)
                return list;

            return null;
        }

        /// <summary>
        /// Finds the earliest DateCreated among live rows on the reservation for the given product,
        /// with no venue filter. When no row matches, MIN yields NULL and today's date (time zero)
        /// is returned instead.
        /// </summary>
        public static DateTime GetFirstAccomTranDate(int pResID, int prodID)
        {
            DateTime tranDate = DateTime.Today;            
            SqlDataReader reader;
            SqlConnection conn = SBase.Utils.newConnection();

            try
            {                
                string strInfo = "SELECT MIN(DateCreated) FROM SdTransactions WHERE ReservationID=" + pResID.ToString()
                + " AND ProductID=" + prodID.ToString() + " AND Cancel_TransactionID IS NULL";

                conn.Open();
                SqlCommand cmd = new SqlCommand(strInfo, conn);
                reader = cmd.ExecuteReader();
                if (reader.Read())
                    tranDate = reader.IsDBNull(0) ? DateTime.Today : reader.GetDateTime(0);

                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load transactions", ex);
            }

            return tranDate;
        }

        public static void TransferTrans(int pTranID, int pResID, int pActiveUserID)
        {
            // Passes pIsConf false, so ConfResID is cleared on the moved row.
            TransferTrans(pTranID, pResID, false, pActiveUserID);
        }

        /// <summary>
        /// Moves one transaction to another reservation and rebinds it to that reservation's
        /// payment responsibility. Non-positive IDs return without change; the edit is logged as
        /// "Folio changed to" plus the new ID.
        /// </summary>
        public static void TransferTrans(int pTranID, int pResID, bool pIsConf, int pActiveUserID)
        {
            if (pResID <= 0)
                return;

            if (pTranID <= 0)
                return;

            SdhTransaction sdlTran = new SdhTransaction(Enums.TransactionTypes.Income);
            sdlTran.Load(pTranID);

            //If original res, dont use it anymore so as not to assign wrong VAT
            if (sdlTran.PaymentTypeID > 0)
                sdlTran.OriginalReservationID = -1;

            // A conference target sets ConfResID to the new reservation; otherwise any earlier
            // conference link is cleared to -1.
            if (pIsConf)
                sdlTran.ConfResID = pResID;
            else
                sdlTran.ConfResID = -1;

            // Both are reset first so that after the responsibility check exactly one of contact
            // or account comes from the target reservation.
            sdlTran.ContactID = -1;
            sdlTran.AccountID = -1;

            Structs.PaymentResponsibility payResp = SdhReservation.GetPaymentResponsibility(pResID);

            // A non-positive PaymentResponsibilityID means a person pays: with responsibility 0
            // and ContactID 42 the row gets ContactID 42 and AccountID -1; otherwise the
            // responsibility ID becomes the AccountID.
            if (payResp.PaymentResponsibilityID <= 0)
                sdlTran.ContactID = payResp.ContactID;
            else
                sdlTran.AccountID = payResp.PaymentResponsibilityID;

            // A row moved to a reservation is no longer a cash sale.
            sdlTran.IsCashSale = false;

            sdlTran.ReservationID = pResID;
                         
            sdlTran.EditTransaction("Folio changed to " + pResID.ToString(), pActiveUserID);
        }

        /// <summary>
        /// Writes each transaction's ProcessMessage back to SdTransactions, one parameterised
        /// UPDATE per item on a connection opened on first use and disposed at the end. It stops at
        /// the first update that touches no row, so the result is true only when every item was
        /// updated: with three items and the second ID missing, row ends at 1 and the result is
        /// false.
        /// </summary>
        public bool UpdateTransProcessMessage(List<SdhTransaction> pTrans)
        {
            int row = 0;
            try
            {
                // Prepare command for update processed
                string strSqlUpdateTransactions = @"UPDATE SdTransactions SET ProcessMessage=@ProcessMessage WHERE TransactionID=@TransactionID";

                using (SqlConnection sqlConnection = SBase.Utils.newConnection())
                {
                    if (pTrans != null && pTrans.Count > 0)
                    {
                        for (int i = 0; i < pTrans.Count; i++)
                        {
                            using (SqlCommand cmdProc = new SqlCommand(strSqlUpdateTransactions, sqlConnection))
                            {
                                if (sqlConnection.State != ConnectionState.Open)
                                    sqlConnection.Open();

                                // The message passes through SBase.Utils.SQLStringPar before
                                // binding.
                                cmdProc.Parameters.Add("@ProcessMessage", SqlDbType.NVarChar).Value = SBase.Utils.SQLStringPar(pTrans[i].ProcessMessage, true);                                

                                cmdProc.Parameters.Add("@TransactionID", SqlDbType.NVarChar).Value = pTrans[i].TransactionID;
                                
                                // A zero row count ends the loop early, leaving row short of the
                                // list size.
                                if (cmdProc.ExecuteNonQuery() <= 0)
                                    break;
                                row++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged before being wrapped and rethrown.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Could not update transactions' process message", ex);
            }

            return row == pTrans.Count;
        }

        /// <summary>
        /// Reassigns one transaction to the given contact and account without changing its
        /// reservation. At least one of the two must be positive; both are stored as passed, so a
        /// non-positive value is written as given.
        /// </summary>
        public static void TransferTrans(int pTranID, int pContactID, int pAccountID, int pActiveUserID)
        {
            if (pContactID <= 0 && pAccountID <= 0)
                return;

            if (pTranID <= 0)
                return;

            SdhTransaction sdlTran = new SdhTransaction(Enums.TransactionTypes.Income);
            sdlTran.Load(pTranID);

            //If original res, dont use it anymore so as not to assign wrong VAT
            if (sdlTran.PaymentTypeID > 0)
                sdlTran.OriginalReservationID = -1;

            sdlTran.ContactID = pContactID;
            sdlTran.AccountID = pAccountID;

            sdlTran.EditTransaction("Account / Contact changed", pActiveUserID);
        }

        public static void TransferTrans(int pTranID, int pContactID, int pAccountID, int pResID, int pActiveUserID)
        {
            // Resolves to the single-ID overload that takes pUpdateStock, with stock updates
            // switched on and levies included.
            TransferTrans(pTranID, pContactID, pAccountID, pResID, pActiveUserID, true);
        }

        #region POS
        /// <summary>
        /// Wraps one ID in a list and calls the list transfer with pExcludeLevies true.
        /// </summary>
        public static void TransferPOSTrans(int pTranID, int pContactID, int pAccountID, int pResID, int pActiveUserID, bool pUpdateStock, int pOriginator_UserID=-1, string pTermno = "")
        {
            List<int> tranIDs = new List<int>() { pTranID };

            TransferTrans(tranIDs, pContactID, pAccountID, pResID, pActiveUserID, pUpdateStock, pOriginator_UserID, true, pTermno);
        }
        #endregion

        #region Reservation Wizard
        /// <summary>
        /// Wraps one ID in a list and calls the list transfer with levies included.
        /// </summary>
        public static void TransferTrans(int pTranID, int pContactID, int pAccountID, int pResID, int pActiveUserID, bool pUpdateStock, int pOriginator_UserID = -1, string pTermno = "")
        {
            List<int> tranIDs = new List<int>() { pTranID };

            TransferTrans(tranIDs, pContactID, pAccountID, pResID, pActiveUserID, pUpdateStock, pOriginator_UserID, false, pTermno);
        }

        public static void TransferPOSTrans(List<int> pTranIDs, int pContactID, int pAccountID, int pResID, int pActiveUserID, bool pUpdateStock, int pOriginator_UserID = -1, string pTermno = "")
        {
            // Passes pActiveUserID as the originator and leaves levies included.
            TransferTrans(pTranIDs, pContactID, pAccountID, pResID, pActiveUserID, pUpdateStock, pActiveUserID, false, pTermno);
        }
        #endregion

        /// <summary>
        /// Moves a set of transactions onto a reservation, contact and account, writing a change
        /// comment on each through EditTransaction. Rows are processed in ascending ID order so
        /// that a levy row can be re-pointed to the nearest earlier product row in the same batch.
        /// Nothing happens for a non-positive reservation or an empty list.
        /// </summary>
        public static void TransferTrans(List<int> pTranIDs, int pContactID, int pAccountID, int pResID, int pActiveUserID, bool pUpdateStock, int pOriginator_UserID=-1, bool pExcludeLevies=false, string pTermno = "")
        {
            if (pResID <= 0 || pTranIDs.Count <= 0)
                return;

            SdhTransaction sdlTran = new SdhTransaction(Enums.TransactionTypes.Income);
            // Ascending order relies on a levy row having a higher ID than the product row it
            // belongs to, so the product is edited first.
            List<SdhTransaction> trans = sdlTran.LoadTransactions("WHERE SdTransactions.TransactionID IN (" + String.Join(", ", pTranIDs.Select(x => x.ToString()).ToArray()) + ") ORDER BY SdTransactions.TransactionID ASC");
            int lastAccomProdID = -1;

            foreach (SdhTransaction t in trans)
            {
                // A row without a valid ID ends the whole method, so later rows are not moved.
                if (t.TransactionID <= 0)
                    return;

                //If original res, dont use it anymore so as not to assign wrong VAT
                if (t.PaymentTypeID > 0)
                    t.OriginalReservationID = -1;

                if (pResID > 0)
                {
                    t.IsCashSale = false;
                    // Only a conference target sets ConfResID; otherwise the existing value is
                    // kept.
                    if(SdhReservation.IsConferenceReservation(pResID))
                        t.ConfResID = pResID;
                }

                //// Create the comment
                string strComment = "";
                // The comment collects each change joined by " / ", for example "Folio changed
                // from 5 to 9 / Contact changed from A to B"; it stays empty when nothing differs.
                if (t.ReservationID != pResID)
                    strComment += "Folio changed from " + t.ReservationID.ToString() + " to " + pResID.ToString();

                if (t.ContactID != pContactID)
                {
                    if (!String.IsNullOrEmpty(strComment))
                        strComment += " / ";

                    // A non-positive new contact is logged as removal from the old contact.
                    if (pContactID > 0)
                        strComment += "Contact changed from " + SdlContact.GetNameSurname(t.ContactID) + " to " + SdlContact.GetNameSurname(pContactID);
                    else
                        strComment += "Removed from contact " + SdlContact.GetNameSurname(t.ContactID);
                }

                if (t.AccountID != pAccountID)
                {
                    if (!String.IsNullOrEmpty(strComment))
                        strComment += " / ";

                    // A non-positive new account is logged as removal from the old account.
                    if (pAccountID > 0)
                        strComment += "Account changed to " + SdlAccount.GetName(pAccountID) + " from " + SdlAccount.GetName(t.AccountID);
                    else
                        strComment += "Removed from account " + SdlAccount.GetName(t.AccountID);
                }

                // Old values are read for the comment before these assignments overwrite them.
                t.ReservationID = pResID;
                t.ContactID = pContactID;
                t.AccountID = pAccountID;

                t.Originator_UserID = pOriginator_UserID;
                t.TerminalID = pTermno;

                // A levy row that already had a source and has no product of its own now points at
                // the last product row edited in this batch, or -1 when none came before it. With
                // IDs 10 (product) and 11 (levy), row 11 is re-linked to 10.
                if (t.LevyID > 0 && t.LevySource_TransactionID > 0 && t.ProductID <= 0)
                    t.LevySource_TransactionID = lastAccomProdID;

                // The stock and levy flags are passed to the edit for every row in the batch.
                t.EditTransaction(strComment, pActiveUserID, pUpdateStock, pExcludeLevies);

                // Any row with a product becomes the source for the levy rows that follow it.
                if (t.ProductID > 0)
                    lastAccomProdID = t.TransactionID;
            }           
        }

        /// <summary>
        /// Creates a new transaction worth pPerc percent of this one, charged to the given contact
        /// or account, and saves it as a new row; the stored original is not changed here. Returns
        /// false when both payer IDs are non-positive, the percentage is not positive, or the load
        /// fails.
        /// </summary>
        public bool Split(float pPerc, int pContactID, int pAccountID, Int16 pQty, DateTime pDateArrival, DateTime pDateDeparture, int pActiveUserID, bool pForceLongStayRule, bool pIsFirstTran)
        {
            if (pContactID <= 0 && pAccountID <= 0)
                return false;

            if (pPerc <= 0)
                return false;

            SdhTransaction sdlTransaction = new SdhTransaction(Enums.TransactionTypes.Income);
            if (sdlTransaction.Load(mTransactionID))
            {
                // The base is AmountInclLevies when non-zero, otherwise Amount: 1000 at pPerc 25
                // gives 250. The percentage is divided as a float before conversion to decimal.
                sdlTransaction.Amount = (sdlTransaction.AmountInclLevies != 0 ? sdlTransaction.AmountInclLevies : sdlTransaction.Amount) * (decimal)(pPerc / 100);

                // With pQty 2, the 250 above is stored as quantity 2 at a unit price of 125; any
                // quantity of 1 or below becomes quantity 1 at the full amount.
                if (pQty > 1)
                {
                    sdlTransaction.Quantity = pQty;
                    sdlTransaction.UnitPrice = sdlTransaction.Amount / pQty;
                }
                else
                {
                    sdlTransaction.Quantity = 1;
                    sdlTransaction.UnitPrice = sdlTransaction.Amount;
                }

                List<Structs.TaxInfo> taxInfoLst = null;
                // Tax rules are looked up by product type first, then levy, then expense type; a
                // row with none of these keeps the tax values it was loaded with.
                if (sdlTransaction.ProductID > 0)
                    taxInfoLst = SdhTaxes.GetTaxInfos(SdhProducts.GetProductTypeID(sdlTransaction.ProductID), sdlTransaction.ReservationID);
                else if (sdlTransaction.LevyID > 0)
                    taxInfoLst = SdhTaxes.GetLevyTaxInfos(sdlTransaction.LevyID);
                else if (sdlTransaction.ExpenseTypeID > 0)
                    taxInfoLst = SdhTaxes.GetExpenseTaxInfos(sdlTransaction.ExpenseTypeID);

                if (taxInfoLst != null)
                {
                    for (int taxCtr = 0; taxCtr < taxInfoLst.Count; taxCtr++)
                    {
                        //Vat
                        if (taxCtr == 0 && taxInfoLst[taxCtr].mIsActive)
                        {
                            sdlTransaction.Tax1ID = taxInfoLst[taxCtr].mTaxID;
                            bool isLongStay;
                            sdlTransaction.Tax1 = CalcTax(sdlTransaction.Amount, taxInfoLst[taxCtr].mTaxID, sdlTransaction.ProductID, sdlTransaction.RateNameID, pDateArrival, pDateDeparture, out isLongStay, pForceLongStayRule, false);
                            sdlTransaction.Tax1Perc = taxInfoLst[taxCtr].mPercentage;
                            sdlTransaction.IsLongStay = isLongStay;
                        }
                    }
                }

                // Clearing the ID makes SaveNew insert a fresh row instead of touching the
                // original.
                sdlTransaction.TransactionID = -1;
                sdlTransaction.ContactID = pContactID;
                sdlTransaction.AccountID = pAccountID;

                sdlTransaction.ValueChanged = true;
                sdlTransaction.FromSplit = true;
                
                // The new row keeps the reservation, product, payment type and cash-sale flag of
                // the original.
                return sdlTransaction.SaveNew(sdlTransaction.AccountID, sdlTransaction.ReservationID, sdlTransaction.ProductID, sdlTransaction.PaymentTypeID, sdlTransaction.IsCashSale, pActiveUserID);
            }

            return false;
        }

        /// <summary>
        /// Duplicates a transaction as a new row and returns the ID SaveNew left on the instance.
        /// Returns -1 for a non-positive ID, a failed load or a failed save.
        /// </summary>
        public static Int32 MakeCopy(int pTranID, int pActiveUserID)
        {
            Int32 newTranID = -1;

            if (pTranID <= 0)
                return newTranID;

            SdhTransaction sdlTransaction = new SdhTransaction(Enums.TransactionTypes.Income);
            if (sdlTransaction.Load(pTranID))
            {
                sdlTransaction.TransactionID = -1;
                if (sdlTransaction.SaveNew(sdlTransaction.AccountID, sdlTransaction.ReservationID, sdlTransaction.ProductID, sdlTransaction.PaymentTypeID, sdlTransaction.IsCashSale, pActiveUserID))
                {
                    newTranID = sdlTransaction.TransactionID;
                }
            }

            return newTranID;
        }

        /// <summary>
        /// Moves one transaction to another reservation, marking it not a cash sale and recording
        /// the originator. Unlike TransferTrans it leaves contact and account as they are and only
        /// sets ConfResID for a conference target, never clearing it.
        /// </summary>
        public static void TransferToReservation(int pTranID, int pResID, int pActiveUserID, int pOriginator_UserID=-1)
        {
            if (pResID <= 0)
                return;

            if (pTranID <= 0)
                return;

            SdhTransaction sdlTransaction = new SdhTransaction(Enums.TransactionTypes.Income);
            sdlTransaction.Load(pTranID);

            if (sdlTransaction != null)
            {
                if (SdhReservation.IsConferenceReservation(pResID))
                    sdlTransaction.ConfResID = pResID;

                sdlTransaction.IsCashSale = false;
                // The backing fields are written directly rather than through the properties used
                // elsewhere.
                sdlTransaction.mReservationID = pResID;
                sdlTransaction.mOriginator_UserID = pOriginator_UserID;

                sdlTransaction.EditTransaction("Folio changed to " + pResID.ToString(), pActiveUserID);
            }
        }

        #region Account
        /// <summary>
        /// Passes pUpdateStock true.
        /// </summary>
        public static void TransferToAccount(int pTranID, int pAccID, int pActiveUserID)
        {
            TransferToAccount(pTranID, pAccID, pActiveUserID, true);
        }

        #region POS
        /// <summary>
        /// Wraps one ID in a list and calls the list version with levies included.
        /// </summary>
        public static void TransferToAccount(int pTranID, int pAccID, int pActiveUserID, bool pUpdateStock, int pOriginator_UserID=-1)
        {
            List<int> tranIDs = new List<int>() { pTranID };

            TransferToAccount(tranIDs, pAccID, pActiveUserID, pUpdateStock, false, pOriginator_UserID);
        }

        /// <summary>
        /// Reassigns each loaded transaction to the account through UpdateAccountID, passing the
        /// stock, levy and originator settings through. Nothing happens for a non-positive account
        /// or an empty list; IDs that load no row are skipped. pTermno is not passed on.
        /// </summary>
        public static void TransferToAccount(List<int> pTranIDs, int pAccID, int pActiveUserID, bool pUpdateStock, bool pExcludeLevies, int pOriginator_UserID = -1, string pTermno = "")
        {
            if (pAccID <= 0)
                return;

            if (pTranIDs.Count <= 0)
                return;

            SdhTransaction sdlTran = new SdhTransaction(Enums.TransactionTypes.Income);

            List<SdhTransaction> trans = sdlTran.LoadTransactions("WHERE SdTransactions.TransactionID IN (" + String.Join(", ", pTranIDs.Select(x => x.ToString()).ToArray()) + ")");

            foreach (SdhTransaction t in trans)
            {
                if (t.TransactionID > 0)
                {
                    t.UpdateAccountID(pAccID, pActiveUserID, pUpdateStock, pExcludeLevies, pOriginator_UserID);
                }
            }

        }
        #endregion Account
        #endregion

        /// <summary>
        /// Charges every live transaction whose Conf_ReservationID is pConfID to the given account
        /// and contact, clearing the cash-sale flag. Both payer IDs are stored as passed, and the
        /// audit text names the account even when only a contact is given.
        /// </summary>
        public static void SetAllPayRespID(int pConfID, int pPayRespAccountID, int pPayRespContactID, int pActiveUserID)
        {
            SqlDataReader reader;
            SqlConnection conn = SBase.Utils.newConnection();

            if (pConfID <= 0)
                return;

            SdhTransaction sdlTran = new SdhTransaction(Enums.TransactionTypes.Income);

            try
            {
                // Rows are matched on their own Conf_ReservationID, not through a join to
                // SdReservations as in CancelConferenceTransactions.
                string strInfo = "SELECT TransactionID FROM SdTransactions WHERE Conf_ReservationID=" + pConfID.ToString() + " AND Cancel_TransactionID IS NULL";

                conn.Open();
                SqlCommand cmd = new SqlCommand(strInfo, conn);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // One instance is reused; rows that fail to load are skipped.
                    if (sdlTran.Load(SBase.Utils.SQLGetId(reader, 0)))
                    {
                        sdlTran.IsCashSale = false;
                        sdlTran.AccountID = pPayRespAccountID;
                        sdlTran.ContactID = pPayRespContactID;

                        sdlTran.EditTransaction("Account charged to " + SdlAccount.GetName(pPayRespAccountID), pActiveUserID);
                    }
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not change transactions", ex);
            }
        }
 
        /// <summary>
        /// Moves one transaction to another POS tab by writing the tab field directly and saving
        /// through EditTransaction with a fixed comment; non-positive IDs return without change.
        /// </summary>
        public static void ChangePOSID(int pTranID, int pTabID, int pActiveUserID)
        {
            if (pTabID <= 0)
                return;

            if (pTranID <= 0)
                return;

            SdhTransaction sdlTransaction = new SdhTransaction(Enums.TransactionTypes.Income);
            sdlTransaction.Load(pTranID);

            if (sdlTransaction != null)
            {
                sdlTransaction.mPosTabID = pTabID;

                sdlTransaction.EditTransaction("POS Tab changed", pActiveUserID);
            }
        }
    }
}
