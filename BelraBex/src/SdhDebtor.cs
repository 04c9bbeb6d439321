/*
 * Loads the ledger of one debtor account from SQL Server into lists of invoice, transaction,
 * payment, expense, commission, allocation, refund and deposit records, and builds SQL used for
 * debtor ageing. One constructor fills the lists for the whole account up to a date. The other
 * limits its loads to one reservation on that account, marked by a positive mResID. Each shown
 * loader opens its own connection from Utils.newConnection and reads rows by column ordinal into
 * structs that start from the init helpers' defaults. It closes the connection and wraps any
 * failure in an Exception with its own message. The static members build or run queries without
 * needing an instance.
 */
using SBase;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdhDebtor
    {
        /// <summary>
        /// Filled by LoadInvoices or loadAccResInvoices. It stays null when no rows come back,
        /// because both methods start from null and add only when a row is read.
        /// </summary>
        private List<Structs.DebtorInvoice> mDebtorInvoices;
        private List<Structs.DebtorTrans> mDebtorTrans;
        private List<Structs.DebtorTrans> mDebtorPayments;
        private List<Structs.DebtorTrans> mPaymentAllocations;
        private List<Structs.DebtorTrans> mPaymentRefunds;
        private List<Structs.DebtorTrans> mDebtorExpenses;
        private List<Structs.DebtorCommTrans> mDebtorCommisionsPaid;
        private List<Structs.DebtorTrans> mInvoiceRefunds;
        private List<Structs.ResTrans> mDepositTrans;
        /// <summary>
        /// -1 means the object is not scoped to a reservation. Only the account-and-reservation
        /// constructor sets it positive, and loadAccResInvoices and loadTransactionsAccOnRes filter
        /// on it.
        /// </summary>
        private int mResID = -1;
        /// <summary>
        /// Stays -1 when a constructor gets a non-positive ID or the parameterless constructor is
        /// used. Otherwise it holds the account whose data the lists contain.
        /// </summary>
        private int mAccID = -1;

        #region public members

        /// <summary>
        /// The setter discards the value, so the ID can only come from a constructor.
        /// </summary>
        public int AccountID
        {
            get { return mAccID; }
            set { }
        }

        /// <summary>
        /// As with AccountID, assignment is ignored. The value is -1 unless the object was built
        /// with the reservation constructor.
        /// </summary>
        public int ReservationID
        {
            get { return mResID; }
            set { }
        }

        /// <summary>
        /// The list properties return and accept the field references themselves, so a caller
        /// changing a returned list changes this object's data.
        /// </summary>
        public List<Structs.DebtorTrans> InvoiceRefunds
        {
            get { return mInvoiceRefunds; }
            set { mInvoiceRefunds = value; }
        }

        public List<Structs.DebtorTrans> PaymentAllocations
        {
            get { return mPaymentAllocations; }
            set { mPaymentAllocations = value; }
        }

        public List<Structs.DebtorTrans> PaymentRefunds
        {
            get { return mPaymentRefunds; }
            set { mPaymentRefunds = value; }
        }

        public List<Structs.ResTrans> DepositTrans
        {
            get { return mDepositTrans; }
            set { mDepositTrans = value; }
        }

        public List<Structs.DebtorInvoice> DebtorInvoices
        {
            get { return mDebtorInvoices; }
            set { mDebtorInvoices = value; }
        }

        public List<Structs.DebtorTrans> DebtorPayments
        {
            get { return mDebtorPayments; }
            set { mDebtorPayments = value; }
        }

        public List<Structs.DebtorTrans> DebtorTransactions
        {
            get { return mDebtorTrans; }
            set { mDebtorTrans = value; }
        }

        public List<Structs.DebtorTrans> DebtorExpenses
        {
            get { return mDebtorExpenses; }
            set { mDebtorExpenses = value; }
        }

        public List<Structs.DebtorCommTrans> DebtorCommisionsPaid
        {
            get { return mDebtorCommisionsPaid; }
            set { mDebtorCommisionsPaid = value; }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Loads the whole account: invoices issued up to the end of pDate's day, then the other
        /// lists in sequence. A non-positive pAccID returns early, leaving every list null and both
        /// IDs at -1, so callers must check AccountID or the lists before use. If any loader
        /// throws, the exception leaves the constructor and no object is returned.
        /// </summary>
        public SdhDebtor(int pAccID, DateTime pDate)
        {
            if (pAccID <= 0)
            {
                return;
            }

            mResID = -1;
            mAccID = pAccID;

            // Goes through the two-argument static overload, which passes reservation -1, so
            // invoices that have only a reservation and no account are not added.
            mDebtorInvoices = LoadInvoices(mAccID, pDate);

            loadTransactions(mAccID);

            loadPayments(mAccID);

            loadExpenses(mAccID);

            loadCommsPaid(mAccID);

            loadPaymentAllocations(mAccID);

            LoadDepositTransactions(mAccID);
        }

        /// <summary>
        /// Scopes the loads to this account on reservation pResID. Both IDs must be positive, or
        /// the object stays empty with IDs at -1. The IDs are stored before the loaders run because
        /// loadAccResInvoices and loadTransactionsAccOnRes read mAccID and mResID instead of taking
        /// arguments.
        /// </summary>
        public SdhDebtor(int pAccID, int pResID)
        {
            if (pAccID <= 0 || pResID <= 0)
            {
                return;
            }

            mResID = pResID;
            mAccID = pAccID;
            mDebtorInvoices = loadAccResInvoices();

            loadTransactionsAccOnRes();

            loadPaymentsAccOnRes();

            loadExpensesAccOnRes();

            loadCommsPaidAccOnRes();

            loadPaymentAllocationsAccOnRes();

            loadDepositTransactionsAccOnRes();
        }

        /// <summary>
        /// Leaves all lists null and both IDs at -1. The lists can then be filled through their
        /// setters.
        /// </summary>
        public SdhDebtor()
        {
        }

        #region static init methods

        /// <summary>
        /// Default invoice: -1 marks no invoice or reservation, amounts are zero and strings empty.
        /// Arrival and departure use SqlDateTime.MinValue because DateTime.MinValue lies outside
        /// SQL Server's datetime range. The method is static so the static LoadInvoices can call
        /// it; mDate holds the current time until a row overwrites it.
        /// </summary>
        private static Structs.DebtorInvoice initDebtorInvoice()
        {
            Structs.DebtorInvoice lReturn = new Structs.DebtorInvoice();
            lReturn.mInvoiceID = -1;
            lReturn.mReservationID = -1;
            lReturn.mDate = DateTime.Now;
            lReturn.mArrivalDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            lReturn.mDateDeparture = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            lReturn.mDescription = string.Empty;
            lReturn.mGuestName = string.Empty;
            lReturn.mPayResp = string.Empty;
            lReturn.mVoucher = string.Empty;
            lReturn.mTotal = 0;
            lReturn.mCharges = 0;
            lReturn.mPayments = 0;
            lReturn.mExpenses = 0;
            return lReturn;
        }

        /// <summary>
        /// Default transaction used before a row is mapped. The -1 IDs and TransType.Unspecified
        /// mark fields the query did not fill, and each loader sets mType itself, such as Charge in
        /// loadTransactions.
        /// </summary>
        private Structs.DebtorTrans initDebtorTrans()
        {
            Structs.DebtorTrans lReturn = new Structs.DebtorTrans();
            lReturn.mExpenseTypeID = -1;
            lReturn.mPaymentTypeID = -1;
            lReturn.mInvoiceID = -1;
            lReturn.mTransactionID = -1;
            lReturn.mReservationID = -1;
            lReturn.mCreditNotePaid = false;
            lReturn.mType = Enums.TransType.Unspecified;
            lReturn.mDate = DateTime.Now;
            lReturn.mDescription = string.Empty;
            lReturn.mAmount = 0;
            return lReturn;
        }

        /// <summary>
        /// Default reservation transaction with -1 IDs, empty text, zero amount and Unspecified
        /// type.
        /// </summary>
        private Structs.ResTrans initResTrans()
        {
            Structs.ResTrans lReturn = new Structs.ResTrans();
            lReturn.mReservationID = -1;
            lReturn.mResDetails = string.Empty;
            lReturn.mResStatusID = -1;
            lReturn.mTransactionID = -1;
            lReturn.mType = Enums.TransType.Unspecified;
            lReturn.mDate = DateTime.Now;
            lReturn.mDescription = string.Empty;
            lReturn.mAmount = 0;
            return lReturn;
        }

        #endregion

        #region private constructor methods

        /// <summary>
        /// Reads the live invoices of mAccID on mResID, oldest issue date first, with per-invoice
        /// sums over SxInvoiceTransaction links joined to uncancelled transactions. Charges are
        /// links whose transaction has neither a payment nor an expense type. Payments and Expenses
        /// count links of that type whether or not they are allocated, while Total counts only
        /// unallocated links. Returns null when nothing matches.
        /// </summary>
        private List<Structs.DebtorInvoice> loadAccResInvoices()
        {
            SqlConnection lSQLconn = Utils.newConnection();

            SqlDataReader lReader;
            Structs.DebtorInvoice lDebtorInvoice;

            List<Structs.DebtorInvoice> lInvoices = null;

            try
            {
                // The select order is the ordinal contract for the reads below: 0 InvoiceID, 1
                // IssueDate, 2 Comments, 3 to 6 Charges, Payments, Expenses and Total, 7 and 8
                // arrival and departure, 9 guest name, 10 ReservationID, 11 agent account name, 12
                // voucher. Charges has no IsNULL, so an invoice without charge links yields a
                // database null in column 3.
                SqlCommand lSQLComm = new SqlCommand(string.Concat("SELECT SdInvoices.InvoiceID,", "SdInvoices.IssueDate,", "SdInvoices.Comments,", "(SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=", Utils.SQLBoolean(false), " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.PaymentTypeID IS NULL AND t.ExpenseTypeID IS NULL) AS Charges,", "IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=", Utils.SQLBoolean(false), " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.PaymentTypeID IS NOT NULL), 0) AS Payments,", "IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=", Utils.SQLBoolean(false), " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.ExpenseTypeID IS NOT NULL), 0) AS Expenses,", "IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=", Utils.SQLBoolean(false), " AND i.IsAllocated=", Utils.SQLBoolean(false), " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID), 0) AS Total,", "SdReservations.DateArrival,SdReservations.DateDepart,", "(SELECT ISNULL(C.FirstName,'') + ' ' + C.LastName FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE ContactID=SdReservations.ContactID),SdInvoices.ReservationID,", "(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=SdReservations.Agent_AccountID),", "(SELECT Voucher FROM SdReservations WHERE SdReservations.ReservationID = SdInvoices.ReservationID)", " FROM ", "SdInvoices ", " FULL OUTER JOIN SdReservations ON SdInvoices.ReservationID=SdReservations.ReservationID WHERE SdInvoices.AccountID=@AccountID AND SdInvoices.ReservationID=@ReservationID AND SdInvoices.IsCancelled=", Utils.SQLBoolean(false), " ORDER BY SdInvoices.IssueDate"), lSQLconn);
                lSQLComm.Parameters.Add("@AccountID", System.Data.SqlDbType.Int).Value = mAccID;
                lSQLComm.Parameters.Add("@ReservationID", System.Data.SqlDbType.Int).Value = mResID;
                lSQLconn.Open();

                lReader = lSQLComm.ExecuteReader();

                while (lReader.Read())
                {
                    lDebtorInvoice = initDebtorInvoice();
                    lDebtorInvoice.mInvoiceID = Utils.SQLGetId(lReader, 0);
                    lDebtorInvoice.mDate = lReader.GetDateTime(1);
                    lDebtorInvoice.mDescription = Utils.SQLGetString(lReader, 2);

                    lDebtorInvoice.mCharges = Utils.SQLGetDecimal(lReader, 3);
                    lDebtorInvoice.mPayments = Utils.SQLGetDecimal(lReader, 4);
                    lDebtorInvoice.mExpenses = Utils.SQLGetDecimal(lReader, 5);
                    lDebtorInvoice.mTotal = Utils.SQLGetDecimal(lReader, 6);
                    // Arrival and departure are null when the invoice has no matching reservation,
                    // and they fall back to SqlDateTime.MinValue as in initDebtorInvoice.
                    lDebtorInvoice.mArrivalDate = lReader.IsDBNull(7) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : lReader.GetDateTime(7);
                    lDebtorInvoice.mDateDeparture = lReader.IsDBNull(8) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : lReader.GetDateTime(8);
                    lDebtorInvoice.mGuestName = Utils.SQLGetString(lReader, 9);
                    lDebtorInvoice.mReservationID = Utils.SQLGetId(lReader, 10);
                    // mPayResp takes the name of the reservation's agent account.
                    lDebtorInvoice.mPayResp = Utils.SQLGetString(lReader, 11);
                    lDebtorInvoice.mVoucher = Utils.SQLGetString(lReader, 12);

                    // Passed by ref so addInvoiceToArray can assign lInvoices, which starts as
                    // null.
                    addInvoiceToArray(ref lInvoices, lDebtorInvoice);
                }
                lReader.Close();
                lSQLconn.Close();
            }
            catch (Exception lExcep)
            {
                // On failure the connection is closed and the error is rethrown with the cause as
                // its inner exception.
                lSQLconn.Close();
                throw new Exception("Could not load account invoices", lExcep);
            }
            return lInvoices;
        }

        /// <summary>
        /// Account-wide form: reservation -1 skips the clause that adds reservation-only invoices.
        /// </summary>
        public static List<Structs.DebtorInvoice> LoadInvoices(int pAccountID, DateTime pDate)
        {
            return LoadInvoices(pAccountID, -1, pDate);
        }

        public static List<Structs.DebtorInvoice> LoadInvoices(int pAccountID, int pReservationID, DateTime pDate)
        {
            SqlConnection lSQLconn = Utils.newConnection();

            SqlDataReader lReader;
            Structs.DebtorInvoice lDebtorInvoice;

            List<Structs.DebtorInvoice> lInvoices = null;

            try
            {
                // SqlDateTime.MaxValue is passed through with its time unchanged. Any other date
                // is moved to 23:59:59 on its own day so that items from the whole day qualify;
                // for example, 10:15 becomes 23:59:59 the same day.
                if (pDate != (DateTime)System.Data.SqlTypes.SqlDateTime.MaxValue)
                {
                    pDate = pDate.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                }

                // The select list matches loadAccResInvoices column for column, so the same
                // ordinals are read below; only the Payments, Expenses and Total filters differ.
                // The WHERE clause is left open after the account test so the optional reservation
                // clause can go inside the same parentheses.
                string lSQL = string.Concat("SELECT SdInvoices.InvoiceID,", "SdInvoices.IssueDate,", "SdInvoices.Comments,", "(SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=", Utils.SQLBoolean(false), " AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.PaymentTypeID IS NULL AND t.ExpenseTypeID IS NULL) AS Charges,", "IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=", Utils.SQLBoolean(false), " AND (i.IsAllocated=", Utils.SQLBoolean(false), " OR (i.IsAllocated=", Utils.SQLBoolean(true), " AND ((t.PaymentTypeID IS NOT NULL AND t.BankDate<=@Date) OR (t.ExpenseTypeID IS NOT NULL AND t.DateEffective<=@Date)) and i.DateCreated<=@Date)) AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.PaymentTypeID IS NOT NULL), 0) AS Payments,", "IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=", Utils.SQLBoolean(false), " AND (i.IsAllocated=", Utils.SQLBoolean(false), " OR (i.IsAllocated=", Utils.SQLBoolean(true), " AND ((t.PaymentTypeID IS NOT NULL AND t.BankDate<=@Date) OR (t.ExpenseTypeID IS NOT NULL AND t.DateEffective<=@Date)) and i.DateCreated<=@Date)) AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID AND t.ExpenseTypeID IS NOT NULL), 0) AS Expenses,", "IsNULL((SELECT SUM(i.Amount) FROM SxInvoiceTransaction AS i INNER JOIN SdTransactions AS t ON i.TransactionID=t.TransactionID WHERE i.IsCancelled=", Utils.SQLBoolean(false), " AND (i.IsAllocated=", Utils.SQLBoolean(false), " OR (i.IsAllocated=", Utils.SQLBoolean(true), " AND ((t.PaymentTypeID IS NOT NULL AND t.BankDate<=@Date) OR (t.ExpenseTypeID IS NOT NULL AND t.DateEffective<=@Date)) and i.DateCreated<=@Date)) AND t.Cancel_TransactionID IS NULL AND i.InvoiceID=SdInvoices.InvoiceID), 0) AS Total,", "SdReservations.DateArrival,SdReservations.DateDepart,", "(SELECT ISNULL(C.FirstName,'') + ' ' + C.LastName FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE ContactID=SdReservations.ContactID),SdInvoices.ReservationID,", "(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=SdReservations.Agent_AccountID),", "(SELECT Voucher FROM SdReservations WHERE SdReservations.ReservationID = SdInvoices.ReservationID)", " FROM ", "SdInvoices ", " FULL OUTER JOIN SdReservations ON SdInvoices.ReservationID=SdReservations.ReservationID WHERE (SdInvoices.AccountID=@AccountID");

                // Adds invoices that carry no account but belong to pReservationID. With -1 this
                // step is skipped, and @ReservationID is still sent but not referenced.
                if (pReservationID > 0)
                {
                    lSQL += " OR (SdInvoices.AccountID IS NULL AND SdInvoices.ReservationID=@ReservationID)";
                }

                // Closes the parenthesis opened after the account test, then applies the
                // issue-date cut-off and the cancelled-invoice filter.
                lSQL += ") AND (SdInvoices.ReservationID IS NULL OR (SdInvoices.ReservationID IS NOT NULL)) AND SdInvoices.IssueDate<=@Date AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " ORDER BY SdInvoices.IssueDate";

                lSQLconn.Open();

                SqlCommand lSQLComm = new SqlCommand(lSQL, lSQLconn);
                lSQLComm.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = pDate;
                lSQLComm.Parameters.Add("@AccountID", System.Data.SqlDbType.Int).Value = pAccountID;
                lSQLComm.Parameters.Add("@ReservationID", System.Data.SqlDbType.Int).Value = pReservationID;
                lReader = lSQLComm.ExecuteReader();

                while (lReader.Read())
                {
                    lDebtorInvoice = initDebtorInvoice();
                    lDebtorInvoice.mInvoiceID = Utils.SQLGetId(lReader, 0);
                    lDebtorInvoice.mDate = lReader.GetDateTime(1);
                    lDebtorInvoice.mDescription = Utils.SQLGetString(lReader, 2);

                    lDebtorInvoice.mCharges = Utils.SQLGetDecimal(lReader, 3);
                    lDebtorInvoice.mPayments = Utils.SQLGetDecimal(lReader, 4);
                    lDebtorInvoice.mExpenses = Utils.SQLGetDecimal(lReader, 5);
                    lDebtorInvoice.mTotal = Utils.SQLGetDecimal(lReader, 6);
                    lDebtorInvoice.mArrivalDate = lReader.IsDBNull(7) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : lReader.GetDateTime(7);
                    lDebtorInvoice.mDateDeparture = lReader.IsDBNull(8) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : lReader.GetDateTime(8);
                    lDebtorInvoice.mGuestName = Utils.SQLGetString(lReader, 9);
                    lDebtorInvoice.mReservationID = Utils.SQLGetId(lReader, 10);
                    lDebtorInvoice.mPayResp = Utils.SQLGetString(lReader, 11);
                    lDebtorInvoice.mVoucher = Utils.SQLGetString(lReader, 12);

                    addInvoiceToArray(ref lInvoices, lDebtorInvoice);
                }
                lReader.Close();
                lSQLconn.Close();
            }
            catch (Exception lExcep)
            {
                lSQLconn.Close();
                throw new Exception("Could not load invoices", lExcep);
            }
            return lInvoices;
        }

        /// <summary>
        /// Reads the account's transactions that have no reservation, are not cancelled, come from
        /// a product or levy, and are not on any uncancelled invoice line, that is, charges not yet
        /// invoiced. Rows come oldest DateEffective first. Each row is typed Charge and passed to
        /// addTransToArray.
        /// </summary>
        private void loadTransactions(int accountID)
        {
            SqlConnection lSQLconn = Utils.newConnection();
            try
            {
                SqlCommand lSQLComm = new SqlCommand(string.Concat("SELECT SdTransactions.TransactionID,", "SdTransactions.DateEffective,", "SdTransactions.Comments,", "SdTransactions.Amount,", "SdTransactions.ReservationID", " FROM ", "SdTransactions", " WHERE SdTransactions.AccountID=@AccountID AND SdTransactions.ReservationID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND (SdTransactions.ProductID IS NOT NULL OR SdTransactions.LevyID IS NOT NULL) AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=", Utils.SQLBoolean(false), ")", " ORDER BY DateEffective"), lSQLconn);
                lSQLComm.Parameters.Add("@AccountID", System.Data.SqlDbType.Int).Value = accountID;
                lSQLconn.Open();
                SqlDataReader lReader = lSQLComm.ExecuteReader();
                while (lReader.Read())
                {
                    Structs.DebtorTrans lTrans = initDebtorTrans();
                    lTrans.mTransactionID = Utils.SQLGetId(lReader, 0);
                    lTrans.mDate = lReader.GetDateTime(1);
                    lTrans.mDescription = Utils.SQLGetString(lReader, 2);
                    lTrans.mAmount = Utils.SQLGetDecimal(lReader, 3);
                    // Under this query's ReservationID IS NULL filter, column 4 is null for every
                    // returned row.
                    lTrans.mReservationID = Utils.SQLGetId(lReader, 4);
                    lTrans.mType = Enums.TransType.Charge;
                    addTransToArray(lTrans);
                }
                lReader.Close();
                lSQLconn.Close();
            }
            catch (Exception lExcep)
            {
                lSQLconn.Close();
                throw new Exception("Could not load transactions", lExcep);
            }
        }

        /// <summary>
        /// Same mapping as loadTransactions, but it keeps the uninvoiced charges of mAccID on
        /// mResID instead of those without a reservation. It relies on the constructor having set
        /// both fields first.
        /// </summary>
        private void loadTransactionsAccOnRes()
        {
            SqlConnection lSQLconn = Utils.newConnection();
            try
            {
                SqlCommand lSQLComm = new SqlCommand(string.Concat("SELECT SdTransactions.TransactionID,", "SdTransactions.DateEffective,", "SdTransactions.Comments,", "SdTransactions.Amount,", "SdTransactions.ReservationID", " FROM ", "SdTransactions", " WHERE SdTransactions.AccountID=@AccountID AND SdTransactions.ReservationID=@ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND (SdTransactions.ProductID IS NOT NULL OR SdTransactions.LevyID IS NOT NULL) AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=", Utils.SQLBoolean(false), ")", " ORDER BY DateEffective"), lSQLconn);
                lSQLComm.Parameters.Add("@AccountID", System.Data.SqlDbType.Int).Value = mAccID;
                lSQLComm.Parameters.Add("@ReservationID", System.Data.SqlDbType.Int).Value = mResID;
                lSQLconn.Open();
                SqlDataReader lReader = lSQLComm.ExecuteReader();
                while (lReader.Read())
                {
                    Structs.DebtorTrans lTrans = initDebtorTrans();
                    lTrans.mTransactionID = Utils.SQLGetId(lReader, 0);
                    lTrans.mDate = lReader.GetDateTime(1);
                    lTrans.mDescription = Utils.SQLGetString(lReader, 2);
                    lTrans.mAmount = Utils.SQLGetDecimal(lReader, 3);
                    lTrans.mReservationID = Utils.SQLGetId(lReader, 4);
                    lTrans.mType = Enums.TransType.Charge;
                    addTransToArray(lTrans);
                }
                lReader.Close();
                lSQLconn.Close();
            }
            catch (Exception lExcep)
            {
                lSQLconn.Close();
                throw new Exception("Could not load account transactions", lExcep);
            }
        }

        #endregion

        #region auxiliary SQL

        private static string invoicesSQL(Enums.totAgeing pAgeing, int pAccountID)
        {
            string lReturn = "";
            string lWhere = "";

            // Correlated on SdInvoices.InvoiceID. InvoiceID is in the GROUP BY, so the outer query
            // yields one row per invoice and this subquery gives that invoice's balance.
            lWhere =
                "SELECT SUM(i.Amount) " +
                "FROM SxInvoiceTransaction AS i " +
                    "INNER JOIN SdTransactions AS t " +
                    "ON i.TransactionID=t.TransactionID " +
                "WHERE i.IsCancelled=" + Utils.SQLBoolean(false) + " " +
                    "AND t.Cancel_TransactionID IS NULL " +
                    "AND i.InvoiceID=SdInvoices.InvoiceID " +
                    "AND i.IsAllocated=" + Utils.SQLBoolean(false);

            // Columns are AccountID, ReservationID, ContactID, account name, contact name, group
            // name, arrival date, account comment, reservation remarks, Balance, AccountTypeID,
            // InvoiceIDs, ReservationIDs and ContactInfo, the same layout as reservationsSQL. No
            // comma is concatenated before the getDebtorInvoicesSQLString and
            // getDebtorReservationSQLString fragments, so each must begin with one. ContactInfo
            // takes the first contact of the account and is null when the invoice has no account.
            lReturn =
                "SELECT SdInvoices.AccountID,SdInvoices.ReservationID," +
                    "SdInvoices.ContactID," +
                    "(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdInvoices.AccountID)," +
                    "(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdInvoices.ContactID)," +
                    "(SELECT GroupName FROM SdReservations WHERE ReservationID = SdInvoices.ReservationID)," +
                    "(SELECT DateArrival FROM SdReservations WHERE ReservationID = SdInvoices.ReservationID)," +
                    "(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdInvoices.AccountID)," +
                    "(SELECT Remarks FROM SdReservations WHERE ReservationID = SdInvoices.ReservationID), " +
                    "(" + lWhere + ") AS Balance," +
                    "(SELECT AccountTypeID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdInvoices.AccountID)" +
                    getDebtorInvoicesSQLString("SdInvoices.AccountID", "SdInvoices.ContactID", "SdInvoices.ReservationID") + " AS InvoiceIDs" +
                    getDebtorReservationSQLString("SdInvoices.AccountID", "SdInvoices.ReservationID") + " AS ReservationIDs" +
                    ",(CASE WHEN SdInvoices.AccountID IS NOT NULL THEN " +
                    "(SELECT TOP 1 (Firstname + ' ' + Lastname + ' - ' + TelNumberWork + ' / ' + TelNumberCell) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE AccountID = SdInvoices.AccountID) END) AS ContactInfo" +
                    " FROM SdInvoices  " +
                    "FULL OUTER JOIN SdReservations ON SdInvoices.ReservationID=SdReservations.ReservationID WHERE SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " AND SdInvoices.IssueDate<=@Date1";

            // balance and days120 are open-ended, so only the upper bound @Date1 applies. Every
            // other bucket also needs @Date2, giving the window after @Date2 up to and including
            // @Date1.
            if (pAgeing != Enums.totAgeing.balance && pAgeing != Enums.totAgeing.days120)
            {
                lReturn += " AND SdInvoices.IssueDate>@Date2";
            }

            // The account ID is embedded as a literal integer, so this query takes no @AccountID
            // parameter.
            if (pAccountID > 0)
            {
                lReturn += " AND SdInvoices.AccountID IS NOT NULL AND SdInvoices.AccountID = " + pAccountID.ToString();
            }
            else
            {
                // With no account given, a row qualifies when either its account or its
                // reservation is set, which keeps invoices that belong to a reservation but have
                // no account.
                lReturn += " AND ((SdInvoices.AccountID IS NOT NULL AND (SdInvoices.ReservationID IS NULL OR (SdInvoices.ReservationID IS NOT NULL))) OR (SdInvoices.ReservationID IS NOT NULL))";
            }

            lReturn += " GROUP BY SdInvoices.AccountID, SdInvoices.ReservationID, SdInvoices.ContactID, SdInvoices.InvoiceID";
            lReturn += " ORDER BY SdInvoices.AccountID, SdInvoices.ReservationID, SdInvoices.ContactID";
            return lReturn;
        }

        private static string reservationsSQL(Enums.totAgeing pAgeing, int pAccountID)
        {
            string lReturn = "";
            string lWhere = "";
            string lWhere2 = "";
            // lWhere2 is used twice. It is first unqualified inside the Balance subquery, then
            // reassigned with the SdTransactions_1 prefix for the outer filter and the non-zero
            // test.
            if (pAccountID > 0)
            {
                lWhere2 = " AND AccountID = " + pAccountID.ToString() + " ";
            }

            // Balance applies the same invoiced and expense-type exclusions as the outer filter,
            // correlated on the outer row's account and reservation.
            lWhere =
                "SELECT SUM(Amount) AS Expr1 " +
                "FROM SdTransactions " +
                "WHERE Cancel_TransactionID IS NULL " +
                    "AND AccountID IS NOT NULL" + lWhere2 + " " +
                    "AND ReservationID IS NOT NULL " +
                    "AND AccountID=SdTransactions_1.AccountID " +
                    "AND ReservationID=SdTransactions_1.ReservationID " +
                    "AND TransactionID NOT IN " +
                        "(SELECT SxInvoiceTransaction.TransactionID " +
                            "FROM SxInvoiceTransaction " +
                            "WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") " +
                    "AND (ExpenseTypeID IS NULL " +
                            "OR (ExpenseTypeID IS NOT NULL " +
                                "AND ExpenseTypeID<>" + (Int32)Enums.EmployeeTransType.DebtCollection + " " +
                                "AND ExpenseTypeID<>" + (int)Enums.EmployeeTransType.Reimbursement + "))";

            if (pAccountID > 0)
            {
                lWhere2 = " AND SdTransactions_1.AccountID = " + pAccountID.ToString() + " ";
            }

            // The non-zero test sums every uncancelled transaction of the pair, including invoiced
            // ones and the excluded expense types, so it can differ from Balance. For example, a
            // pair with 100 uninvoiced and -100 invoiced totals 0 and is dropped, even though its
            // Balance would be 100.
            lReturn =
            "SELECT SdTransactions_1.AccountID,SdTransactions_1.ReservationID,NULL,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions_1.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = (SELECT ContactID FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)),(SELECT GroupName FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID),(SELECT DateArrival FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID),(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions_1.AccountID),(SELECT Remarks FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID), (" + lWhere + ") AS Balance,(SELECT AccountTypeID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions_1.AccountID)" +
            getDebtorInvoicesSQLString("SdTransactions_1.AccountID", "NULL", "SdTransactions_1.ReservationID") + " AS InvoiceIDs" +
            getDebtorReservationSQLString("SdTransactions_1.AccountID", "SdTransactions_1.ReservationID") + " AS ReservationIDs" +
            ",(CASE WHEN SdTransactions_1.AccountID IS NOT NULL THEN " +
            "(SELECT TOP 1 (Firstname + ' ' + Lastname + ' - ' + TelNumberWork + ' / ' + TelNumberCell) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE AccountID = SdTransactions_1.AccountID) END) AS ContactInfo" +
            " FROM SdTransactions AS SdTransactions_1" +
            " WHERE (SdTransactions_1.Cancel_TransactionID IS NULL) AND (SdTransactions_1.AccountID IS NOT NULL)" + lWhere2 + " AND (SdTransactions_1.ReservationID IS NOT NULL) AND (SdTransactions_1.ExpenseTypeID IS NULL OR (SdTransactions_1.ExpenseTypeID IS NOT NULL AND SdTransactions_1.ExpenseTypeID<>" + (Int32)Enums.EmployeeTransType.DebtCollection + " AND SdTransactions_1.ExpenseTypeID<>" + (Int32)Enums.EmployeeTransType.Reimbursement + ")) AND SdTransactions_1.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND ((SELECT SUM(Amount) AS Expr1 FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND AccountID IS NOT NULL" + lWhere2 + " AND ReservationID IS NOT NULL AND AccountID=SdTransactions_1.AccountID AND ReservationID=SdTransactions_1.ReservationID) <> 0) AND ((SELECT DateDepart FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID) <= @Date1)";
            // As in invoicesSQL, balance and days120 skip the lower bound. Other buckets keep only
            // reservations that departed after @Date2.
            if (pAgeing != Enums.totAgeing.balance && pAgeing != Enums.totAgeing.days120)
            {
                lReturn += " AND ((SELECT DateDepart FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID) > @Date2)";
            }

            // Grouping collapses each pair's transactions into one row, ordered by account and
            // then reservation.
            lReturn += " GROUP BY SdTransactions_1.AccountID, SdTransactions_1.ReservationID ORDER BY SdTransactions_1.AccountID, SdTransactions_1.ReservationID";
            return lReturn;
        }

        #endregion

        #endregion
    }
}
