/*
 * Loads a debtor's deposit transactions and a reservation's invoice, payment, expense and
 * allocation details from SQL Server through ADO.NET data readers, and supplies the append helpers
 * that grow the class's transaction lists. The two deposit loaders run nearly the same query and
 * push each row through initResTrans and addResDepositToArray into mDepositTrans, which they first
 * reset to null. The static LoadGuestDebtorDetailsWebForReservation opens one connection and runs
 * its queries one after another, closing each reader before the next command, and fills a fresh
 * ReservationAllocateDetails. Each append helper copies the old items into a new list, adds the
 * new item and reassigns the field, creating the list on first use. On failure the connection is
 * closed and the error is rethrown wrapped in a new Exception.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using SBase;

namespace BelraBex
{
    public partial class SdhDebtor
    {
        /// <summary>
        /// Replaces mDepositTrans with deposit payments on accountID that are tied to a
        /// reservation, are not cancelled, are dated today or later, and are not on any uncancelled
        /// invoice link. Each row is joined to its reservation and its contact to get the status
        /// and guest name. If no rows match, mDepositTrans stays null rather than becoming an empty
        /// list, so callers must handle null.
        /// </summary>
        public void LoadDepositTransactions(int accountID)
        {
            var conn = Utils.newConnection();
            // Cleared before the query so an empty or failed load never leaves earlier results
            // behind; the first row read then makes addResDepositToArray create the list.
            mDepositTrans = null;

            try
            {
                // The contacts table name comes from SdlCache.GetSharedTableName and the deposit
                // condition from SdlCache.GetIsDepositString, both spliced into the text, while
                // accountID is an int, so its text is only digits. GROUP BY names every selected
                // column, so rows equal on all of them come back as one. The SELECT order fixes
                // the ordinals read below: 0 id, 1 date, 2 comments, 3 amount, 5 reservation, 6
                // status, 7 and 8 first and last name.
                var comm = new System.Data.SqlClient.SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.DateEffective,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.PaymentTypeID,SdReservations.ReservationID,SdReservations.ReservationStatusID," + SdlCache.GetSharedTableName("SdContacts") + ".Firstname," + SdlCache.GetSharedTableName("SdContacts") + ".Lastname FROM SdTransactions INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " ON SdReservations.ContactID=" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID WHERE SdTransactions.AccountID=" + accountID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ReservationID IS NOT NULL AND " + SdlCache.GetIsDepositString("SdTransactions") + " AND SdTransactions.DateEffective>=@DateEffective AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") GROUP BY SdReservations.ReservationID,SdTransactions.DateEffective,SdTransactions.TransactionID,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.PaymentTypeID,SdReservations.ReservationStatusID," + SdlCache.GetSharedTableName("SdContacts") + ".Firstname," + SdlCache.GetSharedTableName("SdContacts") + ".Lastname", conn);
                // DateTime.Now.Date is local midnight of the current day, so with >= any deposit
                // effective at any time today qualifies: at 15:00, a row dated 09:00 today is
                // included and one from yesterday is not.
                comm.Parameters.Add("@DateEffective", System.Data.SqlDbType.DateTime).Value = DateTime.Now.Date;

                conn.Open();
                var reader = comm.ExecuteReader();

                while (reader.Read())
                {
                    // Starts from the value initResTrans returns, then overwrites the fields that
                    // come from the row.
                    var oTrans = initResTrans();
                    oTrans.mTransactionID = Utils.SQLGetId(reader, 0);
                    // GetDateTime throws on NULL, but a NULL DateEffective cannot pass the >=
                    // filter, so every returned row has a date here.
                    oTrans.mDate = reader.GetDateTime(1);
                    oTrans.mDescription = Utils.SQLGetString(reader, 2);
                    oTrans.mAmount = Utils.SQLGetDecimal(reader, 3);
                    // Every deposit row is typed Pay; the payment type column plays no part in
                    // choosing it.
                    oTrans.mType = Enums.TransType.Pay;
                    oTrans.mReservationID = Utils.SQLGetId(reader, 5);

                    oTrans.mResStatusID = Utils.SQLGetId(reader, 6);
                    // First and last names are joined with one space between them to form the
                    // display text.
                    oTrans.mResDetails = Utils.SQLGetString(reader, 7) + " " + Utils.SQLGetString(reader, 8);
                    addResDepositToArray(oTrans);
                }

                // The reader is closed before the connection, and only after the loop has read
                // every row.
                reader.Close();
                conn.Close();
            }
            catch (Exception e)
            {
                // The connection is closed before rethrowing; the original error is kept as the
                // InnerException of the new one.
                conn.Close();
                throw new Exception("Could not load transactions", e);
            }
        }

        /// <summary>
        /// Same load as LoadDepositTransactions, but the account comes from mAccID and the
        /// reservation must equal mResID instead of merely being present, so both fields must be
        /// set before calling. Results replace mDepositTrans, which stays null when nothing
        /// matches.
        /// </summary>
        public void loadDepositTransactionsAccOnRes()
        {
            var conn = Utils.newConnection();
            mDepositTrans = null;

            try
            {
                // Identical to the query above except for the two instance fields spliced in; the
                // reader ordinals below depend on this column order.
                var comm = new System.Data.SqlClient.SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.DateEffective,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.PaymentTypeID,SdReservations.ReservationID,SdReservations.ReservationStatusID," + SdlCache.GetSharedTableName("SdContacts") + ".Firstname," + SdlCache.GetSharedTableName("SdContacts") + ".Lastname FROM SdTransactions INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " ON SdReservations.ContactID=" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID WHERE SdTransactions.AccountID=" + mAccID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ReservationID=" + mResID.ToString() + " AND " + SdlCache.GetIsDepositString("SdTransactions") + " AND SdTransactions.DateEffective>=@DateEffective AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") GROUP BY SdReservations.ReservationID,SdTransactions.DateEffective,SdTransactions.TransactionID,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.PaymentTypeID,SdReservations.ReservationStatusID," + SdlCache.GetSharedTableName("SdContacts") + ".Firstname," + SdlCache.GetSharedTableName("SdContacts") + ".Lastname", conn);
                comm.Parameters.Add("@DateEffective", System.Data.SqlDbType.DateTime).Value = DateTime.Now.Date;

                conn.Open();
                var reader = comm.ExecuteReader();

                while (reader.Read())
                {
                    var oTrans = initResTrans();
                    oTrans.mTransactionID = Utils.SQLGetId(reader, 0);
                    oTrans.mDate = reader.GetDateTime(1);
                    oTrans.mDescription = Utils.SQLGetString(reader, 2);
                    oTrans.mAmount = Utils.SQLGetDecimal(reader, 3);
                    oTrans.mType = Enums.TransType.Pay;
                    oTrans.mReservationID = Utils.SQLGetId(reader, 5);

                    oTrans.mResStatusID = Utils.SQLGetId(reader, 6);
                    oTrans.mResDetails = Utils.SQLGetString(reader, 7) + " " + Utils.SQLGetString(reader, 8);
                    addResDepositToArray(oTrans);
                }

                reader.Close();
                conn.Close();
            }
            catch (Exception e)
            {
                conn.Close();
                // The message differs from the other loader so a caller can tell which load
                // failed.
                throw new Exception("Could not load account deposit transactions", e);
            }
        }

        /// <summary>
        /// Takes the list by ref so the caller's variable is repointed to the result. A null list
        /// becomes a new one-item list. Otherwise a new list is built from the old items plus
        /// invoice, so a list of 3 yields a new list of 4, and any other reference to the old list
        /// still sees its 3 items. Each append copies every existing item, so building n items this
        /// way costs on the order of n squared copies.
        /// </summary>
        private static void addInvoiceToArray(ref List<Structs.DebtorInvoice> invoiceArray, Structs.DebtorInvoice invoice)
        {
            if (invoiceArray == null)
            {
                invoiceArray = new List<Structs.DebtorInvoice>();
                invoiceArray.Add(invoice);
            }
            else
            {
                var arr = new List<Structs.DebtorInvoice>();
                for (var i = 0; i < invoiceArray.Count; i++)
                    arr.Add(invoiceArray[i]);

                arr.Add(invoice);
                invoiceArray = arr;
            }
        }

        /// <summary>
        /// Appends to mDebtorTrans by copy and reassign, creating the list when the field is null;
        /// code holding the previous list keeps its old contents.
        /// </summary>
        private void addTransToArray(Structs.DebtorTrans trans)
        {
            if (mDebtorTrans == null)
            {
                mDebtorTrans = new List<Structs.DebtorTrans>();
                mDebtorTrans.Add(trans);
            }
            else
            {
                var arr = new List<Structs.DebtorTrans>();
                for (int i = 0; i < mDebtorTrans.Count; i++)
                    arr.Add(mDebtorTrans[i]);

                arr.Add(trans);
                mDebtorTrans = arr;
            }
        }

        /// <summary>
        /// Same copy-then-reassign append for mInvoiceRefunds, with null treated as empty.
        /// </summary>
        private void addInvRefundToArray(Structs.DebtorTrans trans)
        {
            if (mInvoiceRefunds == null)
            {
                mInvoiceRefunds = new List<Structs.DebtorTrans>();
                mInvoiceRefunds.Add(trans);
            }
            else
            {
                var arr = new List<Structs.DebtorTrans>();
                for (int i = 0; i < mInvoiceRefunds.Count; i++)
                    arr.Add(mInvoiceRefunds[i]);

                arr.Add(trans);
                mInvoiceRefunds = arr;
            }
        }

        /// <summary>
        /// Same copy-then-reassign append for mDebtorPayments, with null treated as empty.
        /// </summary>
        private void addPaymentToArray(Structs.DebtorTrans trans)
        {
            if (mDebtorPayments == null)
            {
                mDebtorPayments = new List<Structs.DebtorTrans>();
                mDebtorPayments.Add(trans);
            }
            else
            {
                var arr = new List<Structs.DebtorTrans>();
                for (int i = 0; i < mDebtorPayments.Count; i++)
                    arr.Add(mDebtorPayments[i]);

                arr.Add(trans);
                mDebtorPayments = arr;
            }
        }

        /// <summary>
        /// Same copy-then-reassign append for mPaymentAllocations, with null treated as empty.
        /// </summary>
        private void addPaymentAllocationToArray(Structs.DebtorTrans trans)
        {
            if (mPaymentAllocations == null)
            {
                mPaymentAllocations = new List<Structs.DebtorTrans>();
                mPaymentAllocations.Add(trans);
            }
            else
            {
                var arr = new List<Structs.DebtorTrans>();
                for (int i = 0; i < mPaymentAllocations.Count; i++)
                    arr.Add(mPaymentAllocations[i]);

                arr.Add(trans);
                mPaymentAllocations = arr;
            }
        }

        /// <summary>
        /// Same copy-then-reassign append for mPaymentRefunds, with null treated as empty.
        /// </summary>
        private void addPaymentRefundsToArray(Structs.DebtorTrans trans)
        {
            if (mPaymentRefunds == null)
            {
                mPaymentRefunds = new List<Structs.DebtorTrans>();
                mPaymentRefunds.Add(trans);
            }
            else
            {
                var arr = new List<Structs.DebtorTrans>();
                for (int i = 0; i < mPaymentRefunds.Count; i++)
                    arr.Add(mPaymentRefunds[i]);

                arr.Add(trans);
                mPaymentRefunds = arr;
            }
        }

        /// <summary>
        /// Same copy-then-reassign append for mDebtorExpenses, with null treated as empty.
        /// </summary>
        private void addExpenseToArray(Structs.DebtorTrans trans)
        {
            if (mDebtorExpenses == null)
            {
                mDebtorExpenses = new List<Structs.DebtorTrans>();
                mDebtorExpenses.Add(trans);
            }
            else
            {
                var arr = new List<Structs.DebtorTrans>();
                for (int i = 0; i < mDebtorExpenses.Count; i++)
                    arr.Add(mDebtorExpenses[i]);

                arr.Add(trans);
                mDebtorExpenses = arr;
            }
        }

        /// <summary>
        /// Same copy-then-reassign append for mDebtorCommisionsPaid, which holds DebtorCommTrans
        /// rather than DebtorTrans.
        /// </summary>
        private void addCommsPaidToArray(Structs.DebtorCommTrans trans)
        {
            if (mDebtorCommisionsPaid == null)
            {
                mDebtorCommisionsPaid = new List<Structs.DebtorCommTrans>();
                mDebtorCommisionsPaid.Add(trans);
            }
            else
            {
                var arr = new List<Structs.DebtorCommTrans>();
                for (int i = 0; i < mDebtorCommisionsPaid.Count; i++)
                    arr.Add(mDebtorCommisionsPaid[i]);

                arr.Add(trans);
                mDebtorCommisionsPaid = arr;
            }
        }

        /// <summary>
        /// Called for each row by both deposit loaders; because they null mDepositTrans first, the
        /// first row creates a one-item list and later rows extend copies of it.
        /// </summary>
        private void addResDepositToArray(Structs.ResTrans trans)
        {
            if (mDepositTrans == null)
            {
                mDepositTrans = new List<Structs.ResTrans>();
                mDepositTrans.Add(trans);
            }
            else
            {
                var arr = new List<Structs.ResTrans>();
                for (int i = 0; i < mDepositTrans.Count; i++)
                    arr.Add(mDepositTrans[i]);

                arr.Add(trans);
                mDepositTrans = arr;
            }
        }

        /// <summary>
        /// Builds a ReservationAllocateDetails for one reservation from scratch. When pAccountID is
        /// above zero, rows are matched on the account; otherwise they are matched on pContactID,
        /// and the transaction queries also require AccountID IS NULL, so a contact's account-owned
        /// transactions are left out. A SqlConnection allows only one open data reader unless
        /// multiple active result sets are enabled, which is why every reader is closed before the
        /// next ExecuteReader on the shared connection.
        /// </summary>
        public static Structs.ReservationAllocateDetails LoadGuestDebtorDetailsWebForReservation(int pResID, int pContactID, int pAccountID)
        {
            var Details = new Structs.ReservationAllocateDetails();
            var conn = Utils.newConnection();
            try
            {
                Structs.DebtorInvoice oInvoice;
                Structs.DebtorTrans oTrans;

                conn.Open();


                // Each list is created before its query, so a list whose query returns no rows
                // comes back empty rather than null.
                Details.DebtorInvoices = new List<Structs.DebtorInvoice>();

                // get invoices
                var comm = new System.Data.SqlClient.SqlCommand("SELECT SdInvoices.InvoiceID,SdInvoices.IssueDate,SdInvoices.Comments,(SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled="
                    + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.PaymentTypeID IS NULL AND t.ExpenseTypeID IS NULL) AS Charges,IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled="
                    + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.PaymentTypeID IS NOT NULL), 0) AS Payments,IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled="
                    + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.ExpenseTypeID IS NOT NULL), 0) AS Expenses,IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled="
                    + Utils.SQLBoolean(false) + " AND i.IsAllocated=" + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID), 0) AS Total,SdReservations.DateArrival,SdReservations.DateDepart,(SELECT ISNULL(C.FirstName,'') + ' ' + C.LastName FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE ContactID=SdReservations.ContactID),SdInvoices.ReservationID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=SdReservations.Agent_AccountID),(SELECT Voucher FROM SdReservations WHERE SdReservations.ReservationID = SdInvoices.ReservationID) FROM SdInvoices "
                    +" FULL OUTER JOIN SdReservations ON SdInvoices.ReservationID=SdReservations.ReservationID WHERE SdInvoices.ReservationID = " + pResID.ToString() + " AND " + (pAccountID > 0 ? "SdInvoices.AccountID = " + pAccountID.ToString() : "SdInvoices.ContactID = " + pContactID.ToString())
                    + " AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " ORDER BY SdInvoices.IssueDate", conn);

                // Charges sums uncancelled links to uncancelled transactions with neither a
                // payment nor an expense type and has no IsNULL, so it is NULL when no such link
                // exists. Payments and Expenses sum by payment or expense type, defaulting to 0.
                // Total sums every uncancelled, unallocated link of any type as stored: links
                // stored as 100 and -40 give 60. The WHERE tests on SdInvoices columns drop
                // reservation rows with no matching invoice.
                var reader = comm.ExecuteReader();
                while (reader.Read())
                {
                    Structs.DebtorInvoice invEl = new Structs.DebtorInvoice();
                    invEl.mInvoiceID = Utils.SQLGetId(reader, 0);
                    // IssueDate is read with GetDateTime, which throws if the invoice has no issue
                    // date.
                    invEl.mDate = reader.GetDateTime(1);
                    invEl.mDescription = Utils.SQLGetString(reader, 2);
                    invEl.mCharges = Utils.SQLGetDecimal(reader, 3);
                    invEl.mPayments = Utils.SQLGetDecimal(reader, 4);
                    invEl.mExpenses = Utils.SQLGetDecimal(reader, 5);
                    invEl.mTotal = Utils.SQLGetDecimal(reader, 6);
                    // A missing arrival or departure date is stored as the smallest SQL Server
                    // datetime value instead of failing the read.
                    invEl.mArrivalDate = reader.IsDBNull(7) ? SqlDateTime.MinValue.Value : reader.GetDateTime(7);
                    invEl.mDateDeparture = reader.IsDBNull(8) ? SqlDateTime.MinValue.Value : reader.GetDateTime(8);
                    // The name subquery wraps only FirstName in ISNULL, so a missing first name
                    // gives a leading space before the last name, and a NULL LastName makes the
                    // whole value NULL.
                    invEl.mGuestName = Utils.SQLGetString(reader, 9);
                    invEl.mReservationID = Utils.SQLGetId(reader, 10);
                    // Column 11 is the name of the reservation's agent account, stored as the
                    // payer responsible.
                    invEl.mPayResp = Utils.SQLGetString(reader, 11);
                    invEl.mVoucher = Utils.SQLGetString(reader, 12);
                    
                    oInvoice = invEl;
                    Details.DebtorInvoices.Add(oInvoice);
                }

                reader.Close();



                // Payments for this reservation that are not on any uncancelled, unallocated
                // invoice link, in bank date order. Links marked allocated do not exclude a
                // payment here, so such a payment can appear both in this list and in
                // PaymentAllocations.
                Details.DebtorPayments = new List<Structs.DebtorTrans>();

                // get non invoice transactions
                var comm2 = new System.Data.SqlClient.SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.BankDate,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.ReservationID FROM SdTransactions WHERE SdTransactions.ReservationID = " + pResID.ToString() + " AND " 
                    + (pAccountID > 0 ? "SdTransactions.AccountID = " + pAccountID.ToString() : "SdTransactions.ContactID = " + pContactID.ToString() + " AND SdTransactions.AccountID IS NULL")
                    + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" 
                    + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") ORDER BY BankDate", conn);

                reader = comm2.ExecuteReader();

                while (reader.Read())
                {
                    oTrans = new Structs.DebtorTrans();
                    oTrans.mTransactionID = Utils.SQLGetId(reader, 0);
                    // Column 1 is BankDate, not DateEffective, so mDate holds the bank date, and a
                    // NULL bank date makes GetDateTime throw.
                    oTrans.mDate = reader.GetDateTime(1);
                    oTrans.mDescription = Utils.SQLGetString(reader, 2);
                    oTrans.mAmount = Utils.SQLGetDecimal(reader, 3);
                    oTrans.mReservationID = Utils.SQLGetId(reader, 4);
                    oTrans.mType = Enums.TransType.Pay;
                    Details.DebtorPayments.Add(oTrans);
                }
                reader.Close();


                // get non invoice transactions
                Details.DebtorExpenses = new List<Structs.DebtorTrans>();

                // Expense transactions for this reservation that are not on an uncancelled,
                // unallocated invoice link, in effective date order; unlike payments, these also
                // carry CreditNotePaid and the expense type id.
                var comm3 = new System.Data.SqlClient.SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.DateEffective,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.ReservationID,SdTransactions.CreditNotePaid,SdTransactions.ExpenseTypeID FROM SdTransactions WHERE SdTransactions.ReservationID = " + pResID.ToString() + " AND "
                    + (pAccountID > 0 ? "SdTransactions.AccountID = " + pAccountID.ToString() : "SdTransactions.ContactID = " + pContactID.ToString() + " AND SdTransactions.AccountID IS NULL")
                    + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") ORDER BY DateEffective", conn);

                reader = comm3.ExecuteReader();

                while (reader.Read())
                {
                    oTrans = new Structs.DebtorTrans();
                    oTrans.mTransactionID = Utils.SQLGetId(reader, 0);
                    oTrans.mDate = reader.GetDateTime(1);
                    oTrans.mDescription = Utils.SQLGetString(reader, 2);
                    oTrans.mAmount = Utils.SQLGetDecimal(reader, 3);
                    oTrans.mReservationID = Utils.SQLGetId(reader, 4);
                    // GetBoolean throws on NULL, so every matching expense must have
                    // CreditNotePaid set.
                    oTrans.mCreditNotePaid = reader.GetBoolean(5);
                    oTrans.mExpenseTypeID = Utils.SQLGetId(reader, 6);
                    oTrans.mType = Enums.TransType.Expense;
                    Details.DebtorExpenses.Add(oTrans);
                }
                reader.Close();



                // get invoice allocations
                Details.PaymentAllocations = new List<Structs.DebtorTrans>();
                // Allocated payment links on this reservation's uncancelled invoices, limited to
                // uncancelled transactions that have a payment type or an expense type. Amount is
                // the link's amount, not the transaction's, and no ORDER BY is given, so row order
                // is whatever the server returns.
                var comm4 = new System.Data.SqlClient.SqlCommand("SELECT SxInvoiceTransaction.TransactionID,SxInvoiceTransaction.InvoiceID,SxInvoiceTransaction.Amount,SdTransactions.Comments,SdTransactions.ExpenseTypeID "
                    + "FROM SxInvoiceTransaction INNER JOIN SdInvoices ON SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID "
                    + "INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID WHERE SdInvoices.ReservationID=" + pResID.ToString() + " AND "
                    + (pAccountID > 0 ? "SdInvoices.AccountID=" + pAccountID.ToString() : "SdInvoices.ContactID=" + pContactID.ToString())
                    + " AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false)
                    + " AND SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + " AND SdTransactions.Cancel_TransactionID IS NULL AND (SdTransactions.PaymentTypeID IS NOT NULL OR "
                    + " (SdTransactions.ExpenseTypeID IS NOT NULL)) AND IsAllocated=" + Utils.SQLBoolean(true) + " AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true), conn);
                reader = comm4.ExecuteReader();

                while (reader.Read())
                {
                    // No date is selected for allocations, so mDate is set to the smallest SQL
                    // Server datetime. The type comes from column 4: an expense type id that reads
                    // as 5 gives Expense, while one that reads as 0 or less gives Pay.
                    var trans = 
                    new Structs.DebtorTrans
                    {
                        mTransactionID = Utils.SQLGetId(reader, 0),
                        mDate = SqlDateTime.MinValue.Value,
                        mDescription = Utils.SQLGetString(reader, 3),
                        mAmount = Utils.SQLGetDecimal(reader, 2),
                        mInvoiceID = Utils.SQLGetId(reader, 1),
                        mType = Utils.SQLGetId(reader, 4) > 0 ? Enums.TransType.Expense : Enums.TransType.Pay
                    };

                    oTrans = trans;
                    Details.PaymentAllocations.Add(oTrans);
                }
                reader.Close();



                // Statement info only
                if (Details.IsStatement)
                {
                    // Expenses
                    Details.DebtorExpenses = new List<Structs.DebtorTrans>();
                    // In statement mode DebtorExpenses is replaced by a list rebuilt from a query
                    // like the earlier expense query but without the expense type column, so
                    // mExpenseTypeID keeps its default on these rows.
                    var comm5 = new System.Data.SqlClient.SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.DateEffective,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.ReservationID,SdTransactions.CreditNotePaid FROM SdTransactions WHERE SdTransactions.ReservationID=" + pResID.ToString() + " AND "
                    + (pAccountID > 0 ? "SdTransactions.AccountID = " + pAccountID.ToString() : "SdTransactions.ContactID = " + pContactID.ToString() + " AND SdTransactions.AccountID IS NULL")
                    + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") ORDER BY DateEffective", conn);
                    reader = comm5.ExecuteReader();

                    while (reader.Read())
                    {
                        oTrans = new Structs.DebtorTrans();
                        oTrans.mTransactionID = Utils.SQLGetId(reader, 0);
                        oTrans.mDate = reader.GetDateTime(1);
                        oTrans.mDescription = Utils.SQLGetString(reader, 2);
                        oTrans.mAmount = Utils.SQLGetDecimal(reader, 3);
                        oTrans.mReservationID = Utils.SQLGetId(reader, 4);
                        oTrans.mCreditNotePaid = reader.GetBoolean(5);
                        oTrans.mType = Enums.TransType.Expense;
                        Details.DebtorExpenses.Add(oTrans);
                    }
                    reader.Close();

                    // Commissions
                    Details.DebtorCommisionsPaid = new List<Structs.DebtorCommTrans>();
                    // Commission rows are expense transactions of type Agent or Commission, or
                    // Sundry with CommissionPaid set, ordered by TransactionID. The paid date is
                    // the DateCreated of the transaction whose Comm_TransactionID points at this
                    // one, and SQL Server raises an error if that scalar subquery finds more than
                    // one such row.
                    var comm6 = new System.Data.SqlClient.SqlCommand("SELECT SdTransactions.DateEffective,(SELECT c.DateCreated FROM SdTransactions AS c WHERE c.Comm_TransactionID=SdTransactions.TransactionID),SdTransactions.Comments,SdTransactions.Amount,SdTransactions.CommissionPaid FROM SdTransactions WHERE SdTransactions.ReservationID = " + pResID.ToString() + " AND "
                    + (pAccountID > 0 ? "SdTransactions.AccountID = " + pAccountID.ToString() : "SdTransactions.ContactID = " + pContactID.ToString() + " AND SdTransactions.AccountID IS NULL")
                    + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND (SdTransactions.ExpenseTypeID = " + (int)Enums.ExpenseType.Agent
                    + " OR SdTransactions.ExpenseTypeID = " + (int)Enums.ExpenseType.Commission
                    + " OR (SdTransactions.ExpenseTypeID = " + (int)Enums.ExpenseType.Sundry
                    + " AND CommissionPaid=" + Utils.SQLBoolean(true)
                    + ")) AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") ORDER BY SdTransactions.TransactionID", conn);
                    reader = comm6.ExecuteReader();

                    while (reader.Read())
                    {
                        var transComm =
                        new Structs.DebtorCommTrans
                        {
                            mDate = reader.GetDateTime(0),
                            mDatePaid = reader.IsDBNull(1) ? DateTime.Today : reader.GetDateTime(1),
                            mDescription = Utils.SQLGetString(reader, 2),
                            mAmount = Utils.SQLGetDecimal(reader, 3),
                            mIsPaid = reader.GetBoolean(4)
                        };
                        Details.DebtorCommisionsPaid.Add(transComm);
                    }

                    reader.Close();
                }

                // Reached only after every query has finished and its reader has been closed.
                conn.Close();
            }
            catch (Exception e)
            {
                // Any failure in any query closes the shared connection and rethrows wrapped, so
                // the caller never gets a partly filled result.
                conn.Close();
                throw new Exception("Could not load details", e);
            }

            // Only returned on success, holding lists that are empty rather than null for every
            // query that ran with no rows.
            return Details;
        }
    }
}
