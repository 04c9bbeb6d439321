/*
 * Reads debtor figures from SQL Server for a deposits list, an ageing report and the per-account
 * transaction collections of an SdhDebtor. GetDepositsPaid returns one row per reservation whose
 * payments take effect later than they were banked and still lie in the future. The ageing entry
 * points send a batch of SQL fragments as one command, read every result set through getdebtors
 * and getDebtors, and merge the rows into one line per account or per guest reservation and
 * contact. The instance loaders each run one query and pass every row to an add*ToArray helper,
 * either for a whole account or for the mAccID and mResID pair. Each method opens and closes its
 * own connection, and the instance loaders wrap any failure in an exception with a short message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SBase;
using static BelraBex.Structs;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace BelraBex
{
    public partial class SdhDebtor
    {
        /// <summary>
        /// Returns one DepositsPaid entry per reservation with future-dated payments; the SQL does
        /// the summing and the loop only copies columns into the list.
        /// </summary>
        public static List<DepositsPaid> GetDepositsPaid()
        {
            SqlDataReader SQLdta;
            SqlConnection db = Utils.newConnection();
            List<DepositsPaid> dl = new List<DepositsPaid>();
            // A single DepositsPaid value is filled and added for each new reservation; the list
            // holds separate entries only because each Add stores the value as it is at that
            // moment.
            DepositsPaid dr = new DepositsPaid();
            // previousResid starts at -1 so the first row always counts as a new reservation,
            // because the WHERE clause keeps only rows with a ReservationID.
            int resid = -1, previousResid = -1;

            // Each group is one reservation, contact and account. Sales is every uncancelled
            // product or levy charge on the reservation, and DepositsPaid sums the group's
            // uncancelled payments whose BankDate is before DateEffective and whose DateEffective
            // is after the server's current time. GuestName joins first and last name and turns a
            // missing part into an empty string, so a contact with no names gives a single space.
            string SQL = "SELECT Trans.ReservationID," +
                "(SELECT (ISNULL(" + SdlCache.GetSharedTableName("SdContacts") + ".FirstName,'') + ' ' + ISNULL(" + SdlCache.GetSharedTableName("SdContacts") + ".LastName,'')) " +
                "FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = Trans.ContactID) AS GuestName," +
                "(SELECT SdReservations.DateArrival FROM SdReservations WHERE SdReservations.ReservationID = Trans.ReservationID) AS DateArrival," +
                "(SELECT SdReservations.DateDepart FROM SdReservations WHERE SdReservations.ReservationID = Trans.ReservationID) as DateDepart," +
                "(SELECT SUM(SdTransactions.Amount) FROM SdTransactions WHERE SdTransactions.ReservationID = Trans.ReservationID AND (SdTransactions.ProductID IS NOT NULL OR SdTransactions.LevyID IS NOT NULL) AND SdTransactions.Cancel_TransactionID IS NULL) AS Sales," +
                "SUM(Trans.Amount) AS DepositsPaid," +
                "(SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = Trans.AccountID) as AccountName " +
                "FROM SdTransactions Trans " +
                "WHERE Trans.ReservationID IS NOT NULL " +
                "AND Trans.Cancel_TransactionID IS NULL " +
                "AND Trans.PaymentTypeID IS NOT NULL " +
                "AND Trans.BankDate < Trans.DateEffective " +
                "AND Trans.DateEffective > GETDATE() " +
                "GROUP BY Trans.ReservationID, Trans.ContactID, Trans.AccountID";

            db.Open();
            SqlCommand cmd = new SqlCommand(SQL, db);

            SQLdta = cmd.ExecuteReader();
            while (SQLdta.Read())
            {
                // The reservation ID is compared only with the row just before it, so a
                // reservation returned in several groups is collapsed only when those rows come
                // back next to each other.
                resid = Utils.SQLGetId(SQLdta, 0);
                // For a repeated reservation the later group is skipped, so its DepositsPaid and
                // AccountName are not added to the first one's figures.
                if (previousResid != resid)
                {
                    dr.Folio = resid;
                    dr.GuestName = Utils.SQLGetString(SQLdta, 1);
                    dr.ArrivalDate = Utils.SQLGetDateTime(SQLdta, 2);
                    dr.DepartureDate = Utils.SQLGetDateTime(SQLdta, 3);
                    dr.Sales = Utils.SQLGetDecimal(SQLdta, 4);
                    dr.DespositPaid = Utils.SQLGetDecimal(SQLdta, 5);
                    dr.CompanyName = Utils.SQLGetString(SQLdta, 6);
                    previousResid = resid;
                    dl.Add(dr);
                }
            }
            SQLdta.Close();
            db.Close();

            return dl;
        }

        /// <summary>
        /// Ageing for all debtors: -1 means no single account, so uninvoiced items and guest debtor
        /// rows are both included.
        /// </summary>
        public static List<DebtorAgeing> GetDebtorAgeingDebtors()
        {
            return getDebtorAgeing(-1, true, true);
        }

        /// <summary>
        /// Ageing for one account: uninvoiced items are included, guest rows are not.
        /// </summary>
        public static List<DebtorAgeing> GetDebtorAgeingDebtor(int pAccID)
        {
            return getDebtorAgeing(pAccID, true, false);
        }

        private static List<DebtorAgeing> getDebtorAgeing(int pAccountID, bool pIncludeUninvoiced, bool pIncludeGuests)
        {
            // The ageing date defaults to the current local time and reaches the SQL as @Date1.
            return getDebtorAgeing(pAccountID, pIncludeUninvoiced, pIncludeGuests, DateTime.Now);
        }

        private static List<DebtorAgeing> getDebtorAgeing(int pAccountID, bool pIncludeUninvoiced, bool pIncludeGuests, DateTime pDate)
        {
            List<DebtorAgeing> debtors = new List<DebtorAgeing>();
            SqlCommand SQLcmd;
            string SQL = "";

            // getDebtors reads every result set by the same column positions, so each fragment has
            // to return that layout. All fragments are asked for the balance total, which is the
            // only bucket filled here.
            SQL += " " + invoicesSQL(Enums.totAgeing.balance, pAccountID);
            SQL += " " + guestDebtorsAllocationsSQL(Enums.totAgeing.balance, pAccountID);
            // Reservations and charges not yet invoiced are added only when pIncludeUninvoiced is
            // true.
            if (pIncludeUninvoiced)
            {
                SQL += " " + reservationsSQL(Enums.totAgeing.balance, pAccountID);
                SQL += " " + chargesSQL(Enums.totAgeing.balance, pAccountID);
            }
            SQL += " " + paymentsSQL(Enums.totAgeing.balance, pAccountID);
            SQL += " " + expensesSQL(Enums.totAgeing.balance, pAccountID);
            // Guest debtors are added only for the all-debtors case; a positive pAccountID leaves
            // them out even when pIncludeGuests is true.
            if (pIncludeGuests && pAccountID <= 0)
            {
                SQL += " " + guestDebtorsGuestsSQL(Enums.totAgeing.balance, false);
            }

            SQLcmd = new SqlCommand(SQL);
            // @Date1 is the only parameter on the command, so the fragments can refer to it and to
            // no other parameter.
            SQLcmd.Parameters.Add("@Date1", SqlDbType.DateTime).Value = pDate;
            getdebtors(ref debtors, SQLcmd, Enums.totAgeing.balance);
            return debtors;
        }

        /// <summary>
        /// Shortcut that runs the command without forcing rows to guest debtors.
        /// </summary>
        private static void getdebtors(ref List<DebtorAgeing> debtors, SqlCommand SQLcmd, Enums.totAgeing pAgeing)
        {
            getdebtors(ref debtors, SQLcmd, pAgeing, false);
        }

        /// <summary>
        /// Runs a batch command whose result sets all feed one shared debtor list. The command
        /// arrives without a connection, so one is attached here.
        /// </summary>
        private static void getdebtors(ref List<DebtorAgeing> debtors, SqlCommand SQLcmd, Enums.totAgeing pAgeing, bool pForceGuest)
        {
            SqlDataReader SQLdta;
            SqlConnection db = Utils.newConnection();
            try
            {
                db.Open();

                SQLcmd.Connection = db;
                // A CommandTimeout of 0 lets the batch run with no time limit.
                SQLcmd.CommandTimeout = 0;
                SQLdta = SQLcmd.ExecuteReader();

                // The first result set is read before NextResult is called; each later set is
                // merged into the same list, so a payment row can offset an invoice row for the
                // same account.
                getDebtors(ref debtors, SQLdta, pAgeing, pForceGuest);
                while (SQLdta.NextResult())
                {
                    getDebtors(ref debtors, SQLdta, pAgeing, pForceGuest);
                }
                SQLdta.Close();
                db.Close();
            }
            catch
            {
                // The connection is closed before rethrowing, and the bare throw keeps the
                // original exception and its stack trace.
                db.Close();
                throw;
            }
        }

        /// <summary>
        /// Reads one result set and merges its rows into pDebtors. Columns: 0 account, 1
        /// reservation, 2 contact, 3 and 4 name, 5 group, 6 arrival, 7 and 8 comments, 9 amount, 10
        /// account type, 11 invoice IDs, 12 reservation IDs, 13 contact text.
        /// </summary>
        private static void getDebtors(ref List<DebtorAgeing> pDebtors, SqlDataReader pSQLdta, Enums.totAgeing pAgeing, bool pForceGuest)
        {
            int id = -1, resid = -1, contid = -1;
            bool isFind = false;

            while (pSQLdta.Read())
            {
                DebtorAgeing debtor = new DebtorAgeing();
                id = Utils.SQLGetId(pSQLdta, 0);
                resid = Utils.SQLGetId(pSQLdta, 1);
                contid = Utils.SQLGetId(pSQLdta, 2);
                // With pForceGuest the account ID is replaced by -1, so the row merges by
                // reservation and contact. The raw id still decides which contact text is used
                // below.
                if (pForceGuest)
                    debtor.accountID = -1;
                else
                    debtor.accountID = id;
                debtor.reservationID = resid;
                debtor.contactID = contid;
                // Column 3 is used first, then column 4, then the literal "Unspecified" when both
                // are null.
                debtor.debtorName = pSQLdta.IsDBNull(3) ? (pSQLdta.IsDBNull(4) ? "Unspecified" : pSQLdta.GetString(4)) : pSQLdta.GetString(3);
                debtor.groupName = pSQLdta.IsDBNull(5) ? "" : pSQLdta.GetString(5);
                // A null arrival becomes SqlDateTime.MinValue rather than DateTime.MinValue.
                debtor.arrival = !pSQLdta.IsDBNull(6) ? pSQLdta.GetDateTime(6) : System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                debtor.comments = pSQLdta.IsDBNull(7) ? (pSQLdta.IsDBNull(8) ? "" : pSQLdta.GetString(8)) : pSQLdta.GetString(7);
                // Column 9 goes only into the bucket named by pAgeing; the other buckets keep the
                // values a new DebtorAgeing starts with, which the merge below adds in as they
                // are.
                switch (pAgeing)
                {
                    case Enums.totAgeing.balance:
                        debtor.balance = pSQLdta.IsDBNull(9) ? Decimal.Zero : pSQLdta.GetDecimal(9);
                        break;

                    case Enums.totAgeing.current:
                        debtor.current = pSQLdta.IsDBNull(9) ? Decimal.Zero : pSQLdta.GetDecimal(9);
                        break;

                    case Enums.totAgeing.days7:
                        debtor.days7 = pSQLdta.IsDBNull(9) ? Decimal.Zero : pSQLdta.GetDecimal(9);
                        break;

                    case Enums.totAgeing.days30:
                        debtor.days30 = pSQLdta.IsDBNull(9) ? Decimal.Zero : pSQLdta.GetDecimal(9);
                        break;

                    case Enums.totAgeing.days60:
                        debtor.days60 = pSQLdta.IsDBNull(9) ? Decimal.Zero : pSQLdta.GetDecimal(9);
                        break;

                    case Enums.totAgeing.days90:
                        debtor.days90 = pSQLdta.IsDBNull(9) ? Decimal.Zero : pSQLdta.GetDecimal(9);
                        break;

                    case Enums.totAgeing.days120:
                        debtor.days120 = pSQLdta.IsDBNull(9) ? Decimal.Zero : pSQLdta.GetDecimal(9);
                        break;
                }
                debtor.accountTypeID = Utils.SQLGetId(pSQLdta, 10);

                // The lists arrive with a trailing separator, and the last character is dropped
                // before splitting. For example "12,15," becomes "12,15" and then {"12","15"}.
                string InvoiceIDs = Utils.SQLGetString(pSQLdta, 11).Trim();
                if (!string.IsNullOrEmpty(InvoiceIDs))
                    debtor.InvoiceIDs = InvoiceIDs.Substring(0, InvoiceIDs.Length - 1).Split(new char[] { ',' });

                string ReservationIDs = Utils.SQLGetString(pSQLdta, 12).Trim();
                if (!string.IsNullOrEmpty(ReservationIDs))
                    debtor.ReservationIDs = ReservationIDs.Substring(0, ReservationIDs.Length - 1).Split(new char[] { ',' });

                // Rows with an account use the formatted contact text from column 13; other rows
                // fall back to the contact name in column 4.
                if (id > 0)
                {
                    // For example "-  / 555 1234" becomes "555 1234" after the trim and the
                    // replace.
                    string ContactText = Utils.SQLGetString(pSQLdta, 13).Trim().Replace("-  / ", "");
                    if (!string.IsNullOrEmpty(ContactText))
                    {
                        // The exact text "-  /" means nothing was filled in, so it becomes empty.
                        // Otherwise one trailing "/" or "-" is cut, so "Jane -" becomes "Jane "
                        // with its space kept.
                        if (ContactText == "-  /")
                            ContactText = "";
                        else if (ContactText.EndsWith("/") || ContactText.EndsWith("-"))
                            ContactText = ContactText.Substring(0, ContactText.Length - 1);
                    }
                    debtor.ContactDisplayText = ContactText;
                }
                else
                    debtor.ContactDisplayText = Utils.SQLGetString(pSQLdta, 4).Trim(); // Contact Name

                // A row whose chosen bucket is zero by SdlCache.IsZero is dropped before merging.
                // The test applies to single rows, so an invoice of 100 and a payment of -100 for
                // one account still produce a line with a balance of 0.
                switch (pAgeing)
                {
                    case Enums.totAgeing.balance:
                        if (SdlCache.IsZero(debtor.balance))
                            continue;
                        break;

                    case Enums.totAgeing.current:
                        if (SdlCache.IsZero(debtor.current))
                            continue;
                        break;

                    case Enums.totAgeing.days7:
                        if (SdlCache.IsZero(debtor.days7))
                            continue;
                        break;

                    case Enums.totAgeing.days30:
                        if (SdlCache.IsZero(debtor.days30))
                            continue;
                        break;

                    case Enums.totAgeing.days60:
                        if (SdlCache.IsZero(debtor.days60))
                            continue;
                        break;

                    case Enums.totAgeing.days90:
                        if (SdlCache.IsZero(debtor.days90))
                            continue;
                        break;

                    case Enums.totAgeing.days120:
                        if (SdlCache.IsZero(debtor.days120))
                            continue;
                        break;
                }

                // Merge step: at most one line is kept per account, or per reservation and contact
                // for rows without an account.
                isFind = false;
                //this is for combining guests into 1 debtor line, to ensure we dont have more than 1 line for the same guest/debtor
                for (int i = 0; i < pDebtors.Count; i++)
                {
                    DebtorAgeing tDebtor = pDebtors[i];
                    // Account rows match on a positive account ID. Rows without an account match
                    // only another account-less line with the same positive reservation ID and
                    // contact ID. An account-less row with no reservation never matches, so it
                    // always adds a new line.
                    if ((debtor.accountID > 0 && tDebtor.accountID == debtor.accountID) || (debtor.accountID <= 0 && tDebtor.accountID <= 0 && debtor.reservationID > 0 && tDebtor.reservationID == debtor.reservationID && tDebtor.contactID == debtor.contactID))
                    {
                        isFind = true;
                        // All seven buckets are added because the incoming row has only its one
                        // chosen bucket set. For example, balances of 100 and -30 for account 42
                        // give one line with a balance of 70.
                        tDebtor.current += debtor.current;
                        tDebtor.days7 += debtor.days7;
                        tDebtor.days30 += debtor.days30;
                        tDebtor.days60 += debtor.days60;
                        tDebtor.days90 += debtor.days90;
                        tDebtor.days120 += debtor.days120;
                        tDebtor.balance += debtor.balance;
                        // tDebtor is written back so the sums are kept when DebtorAgeing is a
                        // value type, since tDebtor is then a copy.
                        pDebtors[i] = tDebtor;
                        break;
                    }
                }
                // The first row for a key decides the line's name, group, arrival, comments, ID
                // lists and contact text; rows merged in later add only their amounts.
                if (!isFind)
                    pDebtors.Add(debtor);
            }
        }

        /// <summary>
        /// Adds this account's uncancelled payments that are not on a reservation to the payment
        /// collection, dated by BankDate and in BankDate order.
        /// </summary>
        private void GetUnprocessedReservations(int accountID)
        {
            SqlConnection db = Utils.newConnection();

            try
            {
                // The NOT IN leaves out transactions that have an invoice link which is neither
                // cancelled nor allocated. A transaction whose links are all cancelled or
                // allocated is still listed.
                SqlCommand SQLcmd = new SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.BankDate,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.ReservationID "
                    + "FROM SdTransactions "
                    + "WHERE SdTransactions.AccountID=" + accountID.ToString() + " "
                    + "AND SdTransactions.ReservationID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.TransactionID "
                    + "NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") "
                    + "ORDER BY BankDate", db);
                db.Open();

                SqlDataReader SQLdta = SQLcmd.ExecuteReader();
                while (SQLdta.Read())
                {
                    DebtorTrans t = initDebtorTrans();
                    t.mTransactionID = Utils.SQLGetId(SQLdta, 0);
                    // GetDateTime throws on a null BankDate, and that error is raised as the
                    // wrapped exception below.
                    t.mDate = SQLdta.GetDateTime(1);
                    t.mDescription = Utils.SQLGetString(SQLdta, 2);
                    t.mAmount = Utils.SQLGetDecimal(SQLdta, 3);
                    t.mReservationID = Utils.SQLGetId(SQLdta, 4);
                    t.mType = Enums.TransType.Pay;
                    addPaymentToArray(t);
                }
                SQLdta.Close();
                db.Close();
            }
            catch (Exception ex)
            {
                db.Close();
                // The original error is kept as the inner exception under the message.
                throw new Exception("Could not load payments", ex);
            }
        }

        /// <summary>
        /// Runs the same query as GetUnprocessedReservations but also reads PaymentTypeID into each
        /// payment.
        /// </summary>
        private void loadPayments(int accountID)
        {
            SqlConnection db = Utils.newConnection();

            try
            {
                SqlCommand SQLcmd = new SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.BankDate,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.ReservationID,SdTransactions.PaymentTypeID "
                    + "FROM SdTransactions "
                    + "WHERE SdTransactions.AccountID=" + accountID.ToString() + " "
                    + "AND SdTransactions.ReservationID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.TransactionID "
                    + "NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") "
                    + "ORDER BY BankDate", db);
                db.Open();

                SqlDataReader SQLdta = SQLcmd.ExecuteReader();
                while (SQLdta.Read())
                {
                    DebtorTrans t = initDebtorTrans();
                    t.mTransactionID = Utils.SQLGetId(SQLdta, 0);
                    t.mDate = SQLdta.GetDateTime(1);
                    t.mDescription = Utils.SQLGetString(SQLdta, 2);
                    t.mAmount = Utils.SQLGetDecimal(SQLdta, 3);
                    t.mReservationID = Utils.SQLGetId(SQLdta, 4);
                    t.mPaymentTypeID = Utils.SQLGetId(SQLdta, 5);
                    t.mType = Enums.TransType.Pay;
                    addPaymentToArray(t);
                }
                SQLdta.Close();
                db.Close();
            }
            catch (Exception ex)
            {
                db.Close();
                throw new Exception("Could not load payments", ex);
            }
        }

        /// <summary>
        /// Loads the account's payments on one reservation, so mAccID and mResID must be set before
        /// the call. The other filters and the row mapping match loadPayments, except that
        /// PaymentTypeID is not read.
        /// </summary>
        private void loadPaymentsAccOnRes()
        {
            SqlConnection db = Utils.newConnection();

            try
            {
                SqlCommand SQLcmd = new SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.BankDate,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.ReservationID "
                    + "FROM SdTransactions "
                    + "WHERE SdTransactions.AccountID=" + mAccID.ToString() + " "
                    + "AND SdTransactions.ReservationID=" + mResID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.TransactionID "
                    + "NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") "
                    + "ORDER BY BankDate", db);
                db.Open();

                SqlDataReader SQLdta = SQLcmd.ExecuteReader();
                while (SQLdta.Read())
                {
                    DebtorTrans t = initDebtorTrans();
                    t.mTransactionID = Utils.SQLGetId(SQLdta, 0);
                    t.mDate = SQLdta.GetDateTime(1);
                    t.mDescription = Utils.SQLGetString(SQLdta, 2);
                    t.mAmount = Utils.SQLGetDecimal(SQLdta, 3);
                    t.mReservationID = Utils.SQLGetId(SQLdta, 4);
                    t.mType = Enums.TransType.Pay;
                    addPaymentToArray(t);
                }
                SQLdta.Close();
                db.Close();
            }
            catch (Exception ex)
            {
                db.Close();
                throw new Exception("Could not load account payments", ex);
            }
        }

        /// <summary>
        /// Loads allocated payment links against this account's uncancelled invoices through
        /// addPaymentAllocationToArray.
        /// </summary>
        private void loadPaymentAllocations(int accountID)
        {
            SqlConnection db = Utils.newConnection();

            try
            {
                // Each row is a link, not a transaction. Amount is the part given to that invoice
                // and the date is when the link was created, so one transaction can give several
                // rows. The transaction may be a payment or an expense. The query has no ORDER BY,
                // so rows come in the server's order.
                SqlCommand SQLcmd = new SqlCommand("SELECT SxInvoiceTransaction.TransactionID,SxInvoiceTransaction.InvoiceID,SxInvoiceTransaction.Amount,SdTransactions.Comments,SxInvoiceTransaction.DateCreated "
                    + "FROM SxInvoiceTransaction "
                    + "INNER JOIN SdInvoices ON SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID "
                    + "INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID "
                    + "WHERE SdInvoices.AccountID=" + accountID.ToString() + " "
                    + "AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " "
                    + "AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " "
                    + "AND SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + " "
                    + "AND SdTransactions.Cancel_TransactionID IS NULL "
                    + "AND (SdTransactions.PaymentTypeID IS NOT NULL OR  (SdTransactions.ExpenseTypeID IS NOT NULL)) "
                    + "AND IsAllocated=" + Utils.SQLBoolean(true) + " "
                    + "AND SdInvoices.AccountID=" + accountID.ToString() + " "
                    + "AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " "
                    + "AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " "
                    + "AND SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true), db);
                db.Open();

                SqlDataReader SQLdta = SQLcmd.ExecuteReader();
                while (SQLdta.Read())
                {
                    DebtorTrans t = initDebtorTrans();
                    t.mTransactionID = Utils.SQLGetId(SQLdta, 0);
                    t.mInvoiceID = Utils.SQLGetId(SQLdta, 1);
                    t.mAmount = Utils.SQLGetDecimal(SQLdta, 2);
                    t.mDescription = Utils.SQLGetString(SQLdta, 3);
                    // This date comes through Utils.SQLGetDateTime, unlike the direct GetDateTime
                    // calls in the payment loaders.
                    t.mDate = Utils.SQLGetDateTime(SQLdta, 4);
                    // Links backed by expense transactions are also tagged as Pay.
                    t.mType = Enums.TransType.Pay;
                    addPaymentAllocationToArray(t);
                }
                SQLdta.Close();
                db.Close();
            }
            catch (Exception ex)
            {
                db.Close();
                throw new Exception("Could not load payments", ex);
            }
        }

        /// <summary>
        /// Same link query as loadPaymentAllocations, narrowed to transactions on reservation
        /// mResID for account mAccID.
        /// </summary>
        private void loadPaymentAllocationsAccOnRes()
        {
            SqlConnection db = Utils.newConnection();

            try
            {
                SqlCommand SQLcmd = new SqlCommand("SELECT SxInvoiceTransaction.TransactionID,SxInvoiceTransaction.InvoiceID,SxInvoiceTransaction.Amount,SdTransactions.Comments,SxInvoiceTransaction.DateCreated "
                    + "FROM SxInvoiceTransaction "
                    + "INNER JOIN SdInvoices ON SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID "
                    + "INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID "
                    + "WHERE SdInvoices.AccountID=" + mAccID.ToString() + " "
                    + "AND SdTransactions.ReservationID=" + mResID.ToString() + " "
                    + "AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " "
                    + "AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " "
                    + "AND SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + " "
                    + "AND SdTransactions.Cancel_TransactionID IS NULL "
                    + "AND (SdTransactions.PaymentTypeID IS NOT NULL OR  (SdTransactions.ExpenseTypeID IS NOT NULL)) "
                    + "AND IsAllocated=" + Utils.SQLBoolean(true) + " "
                    + "AND SdInvoices.AccountID=" + mAccID.ToString() + " "
                    + "AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " "
                    + "AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " "
                    + "AND SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true), db);
                db.Open();

                SqlDataReader SQLdta = SQLcmd.ExecuteReader();
                while (SQLdta.Read())
                {
                    DebtorTrans t = initDebtorTrans();
                    t.mTransactionID = Utils.SQLGetId(SQLdta, 0);
                    t.mInvoiceID = Utils.SQLGetId(SQLdta, 1);
                    t.mAmount = Utils.SQLGetDecimal(SQLdta, 2);
                    t.mDescription = Utils.SQLGetString(SQLdta, 3);
                    t.mDate = Utils.SQLGetDateTime(SQLdta, 4);
                    t.mType = Enums.TransType.Pay;
                    addPaymentAllocationToArray(t);
                }
                SQLdta.Close();
                db.Close();
            }
            catch (Exception ex)
            {
                db.Close();
                throw new Exception("Could not load account payments", ex);
            }
        }

        /// <summary>
        /// Adds the account's uncancelled expense transactions that are not on a reservation to the
        /// expense collection, in DateEffective order, with the same invoice-link exclusion as the
        /// payment loaders.
        /// </summary>
        private void loadExpenses(int accountID)
        {
            SqlConnection db = Utils.newConnection();

            try
            {
                SqlCommand SQLcmd = new SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.DateEffective,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.ReservationID,SdTransactions.CreditNotePaid,SdTransactions.ExpenseTypeID "
                    + "FROM SdTransactions "
                    + "WHERE SdTransactions.AccountID=" + accountID.ToString() + " "
                    + "AND SdTransactions.ReservationID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.TransactionID "
                    + "NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") "
                    + "ORDER BY DateEffective", db);
                db.Open();

                SqlDataReader SQLdta = SQLcmd.ExecuteReader();
                while (SQLdta.Read())
                {
                    DebtorTrans t = initDebtorTrans();
                    t.mTransactionID = Utils.SQLGetId(SQLdta, 0);
                    // Expenses are dated by DateEffective, while payments use BankDate.
                    t.mDate = SQLdta.GetDateTime(1);
                    t.mDescription = Utils.SQLGetString(SQLdta, 2);
                    t.mAmount = Utils.SQLGetDecimal(SQLdta, 3);
                    t.mReservationID = Utils.SQLGetId(SQLdta, 4);
                    // GetBoolean throws on a null CreditNotePaid, which ends the load with the
                    // wrapped exception.
                    t.mCreditNotePaid = SQLdta.GetBoolean(5);
                    t.mExpenseTypeID = Utils.SQLGetId(SQLdta, 6);
                    t.mType = Enums.TransType.Expense;
                    addExpenseToArray(t);
                }
                SQLdta.Close();
                db.Close();
            }
            catch (Exception ex)
            {
                db.Close();
                throw new Exception("Could not load expenses", ex);
            }
        }

        /// <summary>
        /// Loads expenses on reservation mResID for account mAccID. ExpenseTypeID is not read, so
        /// mExpenseTypeID keeps whatever initDebtorTrans gave it.
        /// </summary>
        private void loadExpensesAccOnRes()
        {
            SqlConnection db = Utils.newConnection();

            try
            {
                SqlCommand SQLcmd = new SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.DateEffective,SdTransactions.Comments,SdTransactions.Amount,SdTransactions.ReservationID,SdTransactions.CreditNotePaid "
                    + "FROM SdTransactions "
                    + "WHERE SdTransactions.AccountID=" + mAccID.ToString() + " "
                    + "AND SdTransactions.ReservationID=" + mResID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.TransactionID "
                    + "NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") "
                    + "ORDER BY DateEffective", db);
                db.Open();

                SqlDataReader SQLdta = SQLcmd.ExecuteReader();
                while (SQLdta.Read())
                {
                    DebtorTrans t = initDebtorTrans();
                    t.mTransactionID = Utils.SQLGetId(SQLdta, 0);
                    t.mDate = SQLdta.GetDateTime(1);
                    t.mDescription = Utils.SQLGetString(SQLdta, 2);
                    t.mAmount = Utils.SQLGetDecimal(SQLdta, 3);
                    t.mReservationID = Utils.SQLGetId(SQLdta, 4);
                    t.mCreditNotePaid = SQLdta.GetBoolean(5);
                    t.mType = Enums.TransType.Expense;
                    addExpenseToArray(t);
                }
                SQLdta.Close();
                db.Close();
            }
            catch (Exception ex)
            {
                db.Close();
                throw new Exception("Could not load account expenses", ex);
            }
        }

        /// <summary>
        /// Adds the account's commission-type expenses on reservations to the commissions
        /// collection, with the date each was paid where a paying transaction exists.
        /// </summary>
        private void loadCommsPaid(int accountID)
        {
            SqlConnection db = Utils.newConnection();

            try
            {
                // Commission and Staff expenses are always taken, Travel only when CommissionPaid
                // is set. The second column is the creation date of the transaction whose
                // Comm_TransactionID points at this one; a scalar subquery that finds more than
                // one such row makes SQL Server raise an error. Rows are ordered by TransactionID.
                SqlCommand SQLcmd = new SqlCommand("SELECT SdTransactions.DateEffective,(SELECT PaidTrans.DateCreated FROM SdTransactions PaidTrans WHERE PaidTrans.Comm_TransactionID=SdTransactions.TransactionID),SdTransactions.Comments,SdTransactions.Amount,SdTransactions.CommissionPaid "
                    + "FROM SdTransactions "
                    + "WHERE SdTransactions.AccountID=" + accountID.ToString() + " "
                    + "AND SdTransactions.ReservationID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND (SdTransactions.ExpenseTypeID = " + ((int)Enums.ExpenseTypes.Commission).ToString() + " OR SdTransactions.ExpenseTypeID = " + ((int)Enums.ExpenseTypes.Staff).ToString() + " OR (SdTransactions.ExpenseTypeID = " + ((int)Enums.ExpenseTypes.Travel).ToString() + " AND CommissionPaid=" + Utils.SQLBoolean(true) + ")) AND SdTransactions.TransactionID "
                    + "NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") "
                    + "ORDER BY SdTransactions.TransactionID", db);
                db.Open();

                SqlDataReader SQLdta = SQLcmd.ExecuteReader();
                while (SQLdta.Read())
                {
                    // t is declared without initialisation, which the compiler allows only because
                    // every field of the struct is assigned before the call, so a new field in
                    // DebtorCommTrans must be assigned here too.
                    DebtorCommTrans t;
                    t.mDate = SQLdta.GetDateTime(0);
                    // When no paying transaction points at this one, the paid date falls back to
                    // today's date.
                    t.mDatePaid = (SQLdta.IsDBNull(1) ? DateTime.Today : SQLdta.GetDateTime(1));
                    t.mDescription = Utils.SQLGetString(SQLdta, 2);
                    t.mAmount = Utils.SQLGetDecimal(SQLdta, 3);
                    // mIsPaid copies CommissionPaid, and GetBoolean throws if that column is null.
                    t.mIsPaid = SQLdta.GetBoolean(4);
                    addCommsPaidToArray(t);
                }
                SQLdta.Close();
                db.Close();
            }
            catch (Exception ex)
            {
                db.Close();
                throw new Exception("Could not load expenses", ex);
            }
        }

        /// <summary>
        /// Same commission query as loadCommsPaid, narrowed to reservation mResID for account
        /// mAccID; both fields must be set before the call.
        /// </summary>
        private void loadCommsPaidAccOnRes()
        {
            SqlConnection db = Utils.newConnection();

            try
            {
                SqlCommand SQLcmd = new SqlCommand("SELECT SdTransactions.DateEffective,(SELECT PaidTrans.DateCreated FROM SdTransactions PaidTrans WHERE PaidTrans.Comm_TransactionID=SdTransactions.TransactionID),SdTransactions.Comments,SdTransactions.Amount,SdTransactions.CommissionPaid "
                    + "FROM SdTransactions "
                    + "WHERE SdTransactions.AccountID=" + mAccID.ToString() + " "
                    + "AND SdTransactions.ReservationID=" + mResID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND (SdTransactions.ExpenseTypeID = " + ((int)Enums.ExpenseTypes.Commission).ToString() + " OR SdTransactions.ExpenseTypeID = " + ((int)Enums.ExpenseTypes.Staff).ToString() + " OR (SdTransactions.ExpenseTypeID = " + ((int)Enums.ExpenseTypes.Travel).ToString() + " AND CommissionPaid=" + Utils.SQLBoolean(true) + ")) AND SdTransactions.TransactionID "
                    + "NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ") "
                    + "ORDER BY SdTransactions.TransactionID", db);
                db.Open();

                SqlDataReader SQLdta = SQLcmd.ExecuteReader();
                while (SQLdta.Read())
                {
                    DebtorCommTrans t;
                    t.mDate = SQLdta.GetDateTime(0);
                    t.mDatePaid = (SQLdta.IsDBNull(1) ? DateTime.Today : SQLdta.GetDateTime(1));
                    t.mDescription = Utils.SQLGetString(SQLdta, 2);
                    t.mAmount = Utils.SQLGetDecimal(SQLdta, 3);
                    t.mIsPaid = SQLdta.GetBoolean(4);
                    addCommsPaidToArray(t);
                }
                SQLdta.Close();
                db.Close();
            }
            catch (Exception ex)
            {
                db.Close();
                throw new Exception("Could not load account commissions paid", ex);
            }
        }

    }
}
