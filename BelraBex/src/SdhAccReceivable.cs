/*
 * Computes accounts-receivable figures from the invoice, transaction and reservation tables:
 * debtor ageing buckets, guest and reservation balances, per-invoice amounts, commission and
 * payments, and payments not yet allocated to invoices. Each query method opens its own connection
 * from SBase.Utils.newConnection, reads, and closes it. On any exception it closes the connection
 * and rethrows, wrapped in a new Exception. Some results are returned directly, and others land in
 * instance fields that the properties expose. debtorAgeing fills DebtorAgeing by calling getAgeing
 * five times per account, GetDebtors fills DebtorIDs, GetGuestAgeing fills ReservationAgeing and
 * GetGuestBalance fills GuestAmount. The static members need no instance, and
 * SavePaymentAllocation writes the invoice links that the payment queries later subtract.
 */
namespace BelraBex
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;

    /// <summary>
    /// The instance holds two kinds of state: record fields that initialise resets, and result
    /// holders that the query methods replace. A result is visible through its property only after
    /// the matching method has run on this instance.
    /// </summary>
    public class SdhAccReceivable
    {
        /// <summary>
        /// Holds one entry per active account and is sized and filled by debtorAgeing. It stays
        /// null until that method runs, unless a caller assigns it through DebtorAgeing.
        /// </summary>
        private Structs.mAgeing[] mDebtorAgeing;
        /// <summary>
        /// GetDebtors replaces this with a fresh list on every call, so earlier entries are dropped
        /// rather than appended to.
        /// </summary>
        private List<Structs.Debtors> mDebtors;
        /// <summary>
        /// GetGuestAgeing replaces this with a fresh list on every call.
        /// </summary>
        private List<Structs.GuestAgeing> mGuestAgeing;
        private int mARTranID;
        private int mAccID;
        private int mInvID;
        private int mVenueID;
        private int mPayTypeID;
        private DateTime mDateCreated;
        private string mComments;
        private decimal mAmount;
        /// <summary>
        /// initialise does not reset this, so it keeps whatever value a caller last set, or 0 by
        /// default.
        /// </summary>
        private decimal mResTotal;
        /// <summary>
        /// initialise does not reset this either; only the property writes it.
        /// </summary>
        private decimal mDebtorTotal;
        private int mTranID;
        /// <summary>
        /// GetGuestBalance sets this only when its sum is not NULL, so a venue with no matching
        /// transactions leaves the previous value in place.
        /// </summary>
        private decimal mGuestAmounts;

        /// <summary>
        /// Returns the list reference that GetGuestAgeing built, so the caller and this instance
        /// share one list object.
        /// </summary>
        public List<Structs.GuestAgeing> ReservationAgeing
        {
            get
            {
                return this.mGuestAgeing;
            }

            set
            {
                this.mGuestAgeing = value;
            }
        }

        /// <summary>
        /// Returns the array reference itself, so changes a caller makes to its elements are seen
        /// by this instance too.
        /// </summary>
        public Structs.mAgeing[] DebtorAgeing
        {
            get
            {
                return this.mDebtorAgeing;
            }

            set
            {
                this.mDebtorAgeing = value;
            }
        }

        /// <summary>
        /// Holds the account ID and name pairs read by GetDebtors, not bare IDs.
        /// </summary>
        public List<Structs.Debtors> DebtorIDs
        {
            get
            {
                return this.mDebtors;
            }

            set
            {
                this.mDebtors = value;
            }
        }

        public int ARTranID
        {
            get
            {
                return this.mARTranID;
            }

            set
            {
                this.mARTranID = value;
            }
        }

        public int AccID
        {
            get
            {
                return this.mAccID;
            }

            set
            {
                this.mAccID = value;
            }
        }

        public int InvID
        {
            get
            {
                return this.mInvID;
            }

            set
            {
                this.mInvID = value;
            }
        }

        public int VenueID
        {
            get
            {
                return this.mVenueID;
            }

            set
            {
                this.mVenueID = value;
            }
        }

        public int PayTypeID
        {
            get
            {
                return this.mPayTypeID;
            }

            set
            {
                this.mPayTypeID = value;
            }
        }

        public decimal Amount
        {
            get
            {
                return this.mAmount;
            }

            set
            {
                this.mAmount = value;
            }
        }

        public decimal ResTotal
        {
            get
            {
                return this.mResTotal;
            }

            set
            {
                this.mResTotal = value;
            }
        }

        public decimal DebtorTotal
        {
            get
            {
                return this.mDebtorTotal;
            }

            set
            {
                this.mDebtorTotal = value;
            }
        }

        public string Comments
        {
            get
            {
                return this.mComments;
            }

            set
            {
                this.mComments = value;
            }
        }

        public int TranID
        {
            get
            {
                return this.mTranID;
            }

            set
            {
                this.mTranID = value;
            }
        }

        /// <summary>
        /// Reflects the last non-NULL sum read by GetGuestBalance, or 0 after initialise.
        /// </summary>
        public decimal GuestAmount
        {
            get
            {
                return this.mGuestAmounts;
            }

            set
            {
                this.mGuestAmounts = value;
            }
        }

        /// <summary>
        /// Runs initialise so the ID fields hold their sentinel values before any other call.
        /// </summary>
        public SdhAccReceivable()
        {
            this.initialise();
        }

        /// <summary>
        /// IDs that mean "none yet" get -1 (ARTranID, PayTypeID, TranID), while the account,
        /// invoice and venue IDs get 0. ResTotal, DebtorTotal and the three result collections are
        /// left alone, so calling this again does not clear earlier query results.
        /// </summary>
        public void initialise()
        {
            this.mARTranID = -1;
            this.mAccID = 0;
            this.mInvID = 0;
            this.mVenueID = 0;
            this.mPayTypeID = -1;
            this.mAmount = 0;
            this.mDateCreated = DateTime.Now;
            this.mComments = string.Empty;
            this.mTranID = -1;
            this.mGuestAmounts = 0;
        }

        /// <summary>
        /// Sums SxInvoiceTransaction.Amount over links whose invoice is not cancelled and whose
        /// transaction has no Cancel_TransactionID, for invoices issued inside the bucket that age
        /// selects. An accountID of 0 or less drops the account filter, so the sum then covers
        /// every account. When includeRes is set, the totalDue and current buckets also add the
        /// account's reservation transactions from getResOnAccountAmount.
        /// </summary>
        public void getAgeing(bool includeRes, int accountID, Enums.AgeingDays age, out decimal total)
        {
            DateTime Date;
            DateTime Date30;
            string SQL;
            SqlCommand Command = null;

            total = 0;
            SqlDataReader Reader;
            SqlConnection Connection = SBase.Utils.newConnection();
            try
            {
                switch (age)
                {
                    // Current means issued after now - 30 days. There is no upper bound, so an
                    // invoice dated in the future also falls into this bucket.
                    case Enums.AgeingDays.current:
                        {
                            Date = DateTime.Now;
                            // Date is only the reference point here; Date30 is the single bound
                            // the query uses.
                            Date30 = Date.AddDays(-30);
                            SQL = "SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction INNER JOIN SdInvoices ON SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID";
                            SQL = SQL + " WHERE SdInvoices.IssueDate>@IssueDate AND SdInvoices.IsCancelled=" + SBase.Utils.SQLBoolean(false) + " AND SdTransactions.Cancel_TransactionID IS NULL";
                            if (accountID > 0)
                            {
                                SQL = SQL + " AND SdInvoices.AccountID=" + accountID;
                            }
                            Command = new SqlCommand(SQL, Connection);
                            Command.Parameters.Add("@IssueDate", SqlDbType.DateTime).Value = Date30;
                        }

                        break;
                    // This bucket takes IssueDate in (now - 60, now - 30]. For example, if now is
                    // day 100, it takes invoices issued after day 40 up to and including day 70.
                    // The bound is inclusive here and exclusive in current, so an invoice exactly
                    // 30 days old lands in this bucket, not in current.
                    case Enums.AgeingDays.days30:
                        {
                            Date = DateTime.Now.AddDays(-30);
                            Date30 = Date.AddDays(-30);
                            SQL = "SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction INNER JOIN SdInvoices ON SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID";
                            SQL = SQL + " WHERE SdInvoices.IssueDate<=@StartDate AND SdInvoices.IssueDate>@EndDate AND SdInvoices.IsCancelled=" + SBase.Utils.SQLBoolean(false) + " AND SdTransactions.Cancel_TransactionID IS NULL";
                            if (accountID > 0)
                            {
                                SQL = SQL + " AND SdInvoices.AccountID=" + accountID;
                            }
                            Command = new SqlCommand(SQL, Connection);
                            Command.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = Date;
                            Command.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = Date30;
                        }

                        break;
                    // This bucket takes IssueDate in (now - 90, now - 60], continuing the same
                    // pattern one step further back.
                    case Enums.AgeingDays.days60:
                        {
                            Date = DateTime.Now.AddDays(-60);
                            Date30 = Date.AddDays(-30);
                            SQL = "SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction INNER JOIN SdInvoices ON SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID";
                            SQL = SQL + " WHERE SdInvoices.IssueDate<=@StartDate AND SdInvoices.IssueDate>@EndDate AND SdInvoices.IsCancelled=" + SBase.Utils.SQLBoolean(false) + " AND SdTransactions.Cancel_TransactionID IS NULL";
                            if (accountID > 0)
                            {
                                SQL = SQL + " AND SdInvoices.AccountID=" + accountID;
                            }
                            Command = new SqlCommand(SQL, Connection);
                            Command.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = Date;
                            Command.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = Date30;
                        }

                        break;
                    // Covers issue dates on or before now - 90, with no lower bound.
                    case Enums.AgeingDays.days90plus:
                        {
                            Date = DateTime.Now.AddDays(-90);
                            Date30 = Date.AddDays(-30);
                            SQL = "SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction INNER JOIN SdInvoices ON SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID";
                            SQL = SQL + " WHERE SdInvoices.IssueDate<=@StartDate AND SdInvoices.IsCancelled=" + SBase.Utils.SQLBoolean(false) + " AND SdTransactions.Cancel_TransactionID IS NULL";
                            if (accountID > 0)
                            {
                                SQL = SQL + " AND SdInvoices.AccountID=" + accountID;
                            }
                            Command = new SqlCommand(SQL, Connection);
                            Command.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = Date;
                            Command.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = Date30;
                        }

                        break;
                    case Enums.AgeingDays.unallocPayments:
                        {
                            Date = DateTime.Now;
                        }

                        break;
                    // totalDue has no date bound, so it covers every issue date that the four
                    // dated buckets split at 30, 60 and 90 days.
                    case Enums.AgeingDays.totalDue:
                        {
                            Date = DateTime.Now;
                            // For an inner join, conditions in ON filter rows exactly as they
                            // would in WHERE. The cancellation tests can therefore sit in the join
                            // clause, and the account filter becomes the only WHERE clause,
                            // appended with WHERE rather than AND.
                            SQL = "SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction INNER JOIN SdInvoices ON SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID AND SdInvoices.IsCancelled=" + SBase.Utils.SQLBoolean(false) + " AND SdTransactions.Cancel_TransactionID IS NULL";
                            if (accountID > 0)
                            {
                                SQL = SQL + " WHERE SdInvoices.AccountID=" + accountID;
                            }
                            Command = new SqlCommand(SQL, Connection);
                        }

                        break;
                }

                // The connection opens only after the switch has built Command for the chosen
                // bucket.
                Connection.Open();
                Reader = Command.ExecuteReader();
                // SUM without GROUP BY returns exactly one row, which is NULL when nothing
                // matches. The loop therefore runs once, and a NULL result adds 0.
                while (Reader.Read())
                {
                    total = total + (Reader.IsDBNull(0) ? 0 : Reader.GetDecimal(0));
                }

                // Reservation amounts are added only to totalDue and current, so they never appear
                // in the 30, 60 or 90 day buckets. getResOnAccountAmount opens its own connection
                // while this reader is still open.
                if ((age == Enums.AgeingDays.totalDue || age == Enums.AgeingDays.current) & includeRes)
                {
                    total = total + this.getResOnAccountAmount(accountID);
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not load AR Transactions", ex);
            }
        }

        /// <summary>
        /// Sums an account's transactions that are tied to a reservation that is not cancelled.
        /// Cancelled transactions and any transaction with a PaymentTypeID are left out, and there
        /// is no invoice join, so invoiced and uninvoiced rows both count. Unlike getAgeing,
        /// accountID is used as given: 0 filters on AccountID=0 rather than on all accounts.
        /// </summary>
        private decimal getResOnAccountAmount(int accountID)
        {
            decimal a;
            a = 0;
            SqlDataReader Reader;
            SqlConnection Connection = SBase.Utils.newConnection();
            try
            {
                SqlCommand Command = new SqlCommand("SELECT SUM(SdTransactions.Amount) FROM SdTransactions INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID WHERE SdTransactions.AccountID=" + accountID + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdReservations.ReservationStatusID<>" + (int)Enums.ReservationStatus.cancelled + " AND PaymentTypeID IS NULL", Connection);
                Connection.Open();
                Reader = Command.ExecuteReader();
                // As in getAgeing, the single SUM row is NULL when nothing matches and is counted
                // as 0.
                while (Reader.Read())
                {
                    a = a + (Reader.IsDBNull(0) ? 0 : Reader.GetDecimal(0));
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not load AR Transactions", ex);
            }

            return a;
        }

        /// <summary>
        /// Reads every invoice ID for the account, cancelled ones included, and loads an SdhInvoice
        /// for each through Load while this reader is still open. When the account has no invoices,
        /// the result is an empty list, not null.
        /// </summary>
        public static List<SdhInvoice> GetDebtorInvoices(int accountID)
        {
            List<SdhInvoice> invoices = new List<SdhInvoice>();
            SqlDataReader Reader;
            SqlConnection Connection = SBase.Utils.newConnection();
            try
            {
                SqlCommand Command = new SqlCommand("SELECT InvoiceID FROM SdInvoices WHERE AccountID=" + accountID, Connection);
                Connection.Open();
                Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    SdhInvoice a = new SdhInvoice();
                    a.Load(SBase.Utils.SQLGetId(Reader, 0));
                    invoices.Add(a);
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not load AR Transactions", ex);
            }

            return invoices;
        }

        /// <summary>
        /// Appends invoice through the caller's variable. A null list is replaced by a new one-item
        /// list. Otherwise a copy with the item appended replaces the caller's reference, and the
        /// original list object is left as it was. Each append copies every earlier item, so
        /// building n items costs on the order of n squared copies.
        /// </summary>
        private void addInvoice(SdhInvoice invoice, ref List<SdhInvoice> invoiceArray)
        {
            List<SdhInvoice> Temp = null;
            if (invoiceArray == null)
            {
                invoiceArray = new List<SdhInvoice>();
                invoiceArray.Add(invoice);
            }
            else
            {
                Temp = new List<SdhInvoice>();
                for (int i = 0; i < invoiceArray.Count; i++)
                {
                    Temp.Add(invoiceArray[i]);
                }

                Temp.Add(invoice);
            }

            if (Temp != null)
            {
                invoiceArray = Temp;
            }
        }

        /// <summary>
        /// Returns true when the account has at least one transaction that is not cancelled, not
        /// tied to a reservation and not present in any uncancelled invoice link. A transaction
        /// whose only links are cancelled therefore counts as uninvoiced.
        /// </summary>
        public static bool HasUnInvoicedTrans(int pAccountID)
        {
            bool Result = false;

            if (SBase.Utils.CountRows("SdTransactions", " WHERE AccountID=" + pAccountID + " AND Cancel_TransactionID IS NULL AND TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + SBase.Utils.SQLBoolean(false) + ") AND ReservationID IS NULL") > 0)
            {
                Result = true;
            }

            return Result;
        }

        /// <summary>
        /// Builds one ageing row for each active account other than account 0 and the active
        /// venue's own account. The array is sized by a CountRows call with the same WHERE clause
        /// before the select runs, and i moves through it once per row read. Each row triggers five
        /// getAgeing calls, each on its own connection while this reader stays open. That is five
        /// queries per account, plus two more when pAddRes is set, for totalDue and current.
        /// </summary>
        public void debtorAgeing(bool pAddRes)
        {
            int Count = 0;
            int i = 0;
            string Where;
            SqlDataReader Reader;
            SqlConnection Connection = SBase.Utils.newConnection();
            // Both the count and the select resolve SdAccounts through GetSharedTableName, so they
            // read the same table with the same filter.
            Where = " WHERE AccountID<>0 AND AccountID<>" + SdlCache.ActiveVenue.AccountID + " AND IsActive=" + SBase.Utils.SQLBoolean(true);
            Count = SBase.Utils.CountRows(SdlCache.GetSharedTableName("SdAccounts"), Where);
            this.mDebtorAgeing = new Structs.mAgeing[Count];
            try
            {
                string sSQL = "SELECT AccountID,Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " " + Where;
                Connection.Open();
                SqlCommand Command = new SqlCommand(sSQL, Connection);
                Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    this.mDebtorAgeing[i].AccID = SBase.Utils.SQLGetId(Reader, 0);
                    this.mDebtorAgeing[i].AccName = SBase.Utils.SQLGetString(Reader, 1);
                    // The results are written straight into the element's fields through out, so
                    // nothing has to be copied back afterwards. Total covers every issue date,
                    // while the next four calls split those dates into buckets.
                    this.getAgeing(pAddRes, SBase.Utils.SQLGetId(Reader, 0), Enums.AgeingDays.totalDue, out this.mDebtorAgeing[i].Total);
                    this.getAgeing(pAddRes, SBase.Utils.SQLGetId(Reader, 0), Enums.AgeingDays.current, out this.mDebtorAgeing[i].Current);
                    this.getAgeing(pAddRes, SBase.Utils.SQLGetId(Reader, 0), Enums.AgeingDays.days30, out this.mDebtorAgeing[i].Days30);
                    this.getAgeing(pAddRes, SBase.Utils.SQLGetId(Reader, 0), Enums.AgeingDays.days60, out this.mDebtorAgeing[i].Days60);
                    this.getAgeing(pAddRes, SBase.Utils.SQLGetId(Reader, 0), Enums.AgeingDays.days90plus, out this.mDebtorAgeing[i].Days90);

                    // i counts rows actually read, so it tracks the array slot that belongs to the
                    // current account.
                    i = i + 1;
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not load Outstanding Amounts", ex);
            }
        }

        /// <summary>
        /// Lists accounts flagged IsDebtor whose AccountTypeID is at or above the numeric value of
        /// CorporateCompany, which relies on the enum's numeric order. Unlike debtorAgeing,
        /// IsActive is not checked. Failures are rethrown, so a caller only ever sees true or an
        /// exception.
        /// </summary>
        public bool GetDebtors()
        {
            bool Result = false;
            SqlDataReader Reader;
            SqlConnection Connection = SBase.Utils.newConnection();
            this.mDebtors = new List<Structs.Debtors>();

            try
            {
                string SQLString = "SELECT AccountID,Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountTypeID>=" + (int)Enums.AccountType.CorporateCompany + " AND IsDebtor=" + SBase.Utils.SQLBoolean(true);
                Connection.Open();
                SqlCommand Command = new SqlCommand(SQLString, Connection);
                Reader = Command.ExecuteReader();
                Structs.Debtors Temp;
                while (Reader.Read())
                {
                    Temp = new Structs.Debtors();
                    Temp.mAccountID = SBase.Utils.SQLGetId(Reader, 0);
                    // A NULL name becomes an empty string.
                    Temp.mName = Reader.IsDBNull(1) ? "" : Reader.GetString(1);
                    this.mDebtors.Add(Temp);
                }

                Reader.Close();
                Connection.Close();

                Result = true;
            }
            catch (Exception ex)
            {
                Result = false;
                Connection.Close();
                throw new Exception(ex.Message, ex);
            }

            return Result;
        }

        /// <summary>
        /// Sums the uncancelled transactions at the active venue that have no account.
        /// ExecuteScalar gives DBNull when no row matches, and in that case mGuestAmounts keeps its
        /// old value instead of becoming 0. The return value is true on success; failures throw.
        /// </summary>
        public bool GetGuestBalance()
        {
            object Result;
            bool XResult = false;
            string Where;
            SqlConnection Connection = SBase.Utils.newConnection();
            Where = " WHERE AccountID IS NULL AND Cancel_TransactionID IS NULL AND VenueID = " + SdlCache.ActiveVenue.VenueID;

            try
            {
                string SQLString = "SELECT SUM(Amount) FROM SdTransactions" + Where;
                Connection.Open();
                SqlCommand Command = new SqlCommand(SQLString, Connection);
                Result = Command.ExecuteScalar();
                // The connection is closed before the result is inspected, because the scalar is
                // already fully read at this point.
                Connection.Close();

                if (Result != DBNull.Value)
                {
                    this.mGuestAmounts = (decimal)Result;
                }

                XResult = true;
            }
            catch (Exception ex)
            {
                XResult = false;
                Connection.Close();
                throw new Exception(ex.Message, ex);
            }

            return XResult;
        }

        /// <summary>
        /// Applies the same filter as GetGuestBalance, narrowed to one reservation, with the result
        /// returned through total. total is set to 0 first, so a reservation with no matching rows
        /// yields 0.
        /// </summary>
        public void getReservationTransactions(int pResID, out decimal total)
        {
            total = 0;
            object Result;
            string Where;
            SqlConnection Connection = SBase.Utils.newConnection();
            Where = " WHERE AccountID IS NULL AND ReservationID=" + pResID + " AND Cancel_TransactionID IS NULL AND VenueID = " + SdlCache.ActiveVenue.VenueID;
            try
            {
                string SQLString = "SELECT SUM(Amount) FROM SdTransactions" + Where;
                Connection.Open();
                SqlCommand Command = new SqlCommand(SQLString, Connection);
                Result = Command.ExecuteScalar();
                if (Result != DBNull.Value)
                {
                    total = (decimal)Result;
                }

                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Builds one GuestAgeing entry for each reservation at the active venue that is not
        /// cancelled, summing that reservation's uncancelled income transactions. An accountID
        /// above 0 limits the sum to that account's transactions. An accountID of 0 or less takes
        /// only transactions with no account, not all transactions, which differs from how
        /// getAgeing treats the same value.
        /// </summary>
        public bool GetGuestAgeing(int accountID)
        {
            string Where;
            SqlDataReader Reader;
            SqlConnection Connection = SBase.Utils.newConnection();
            // Where carries the joins as well as the filters and later gains a GROUP BY, so it
            // only works when appended directly after FROM SdReservations.
            Where = " INNER JOIN SdTransactions ON SdReservations.ReservationID=SdTransactions.ReservationID INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " ON SdReservations.ContactID=" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID WHERE SdReservations.ReservationStatusID<>" + (int)Enums.ReservationStatus.cancelled + " AND SdTransactions.Cancel_TransactionID IS NULL AND IsIncome=" + SBase.Utils.SQLBoolean(true) + " AND SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID;
            if (accountID > 0)
            {
                Where = Where + " AND SdTransactions.AccountID=" + accountID;
            }
            else
            {
                Where = Where + " AND SdTransactions.AccountID IS NULL";
            }

            // The name and status columns are grouped along with ReservationID so that they can
            // appear in the select list beside SUM, which SQL requires for non-aggregated columns.
            Where = Where + " GROUP BY SdReservations.ReservationID," + SdlCache.GetSharedTableName("SdContacts") + ".LastName," + SdlCache.GetSharedTableName("SdContacts") + ".FirstName,SdReservations.ReservationStatusID";

            this.mGuestAgeing = new List<Structs.GuestAgeing>();
            try
            {
                string sSQL = "SELECT SdReservations.ReservationID," + SdlCache.GetSharedTableName("SdContacts") + ".LastName," + SdlCache.GetSharedTableName("SdContacts") + ".FirstName,SUM(SdTransactions.Amount),SdReservations.ReservationStatusID FROM SdReservations" + Where;
                Connection.Open();
                SqlCommand Command = new SqlCommand(sSQL, Connection);
                Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    Structs.GuestAgeing Temp;
                    Temp = new Structs.GuestAgeing();
                    Temp.mResID = SBase.Utils.SQLGetId(Reader, 0);
                    Temp.mResName = SBase.Utils.SQLGetString(Reader, 1);
                    // The display name is built as "LastName, FirstName"; for example, Lee and Sam
                    // give "Lee, Sam".
                    Temp.mResName = Temp.mResName + ", " + SBase.Utils.SQLGetString(Reader, 2);
                    Temp.mTotal = Reader.IsDBNull(3) ? 0 : Reader.GetDecimal(3);
                    Temp.mResStatus = SBase.Utils.SQLGetId(Reader, 4);

                    this.mGuestAgeing.Add(Temp);
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception(ex.Message, ex);
            }

            // Always returns true; any failure surfaces as an exception instead.
            return true;
        }

        /// <summary>
        /// Returns a value with -1 IDs, the current time and zero amounts, which GetInvoices then
        /// overwrites field by field.
        /// </summary>
        public Structs.DebtorInvoices initDebtorInvoice()
        {
            Structs.DebtorInvoices Temp = new Structs.DebtorInvoices
            {
                mAccountID = -1,
                mInvoiceID = -1,
                mDate = DateTime.Now,
                mDescription = string.Empty,
                mAmount = 0,
                mCommission = 0,
                mPayments = 0
            };

            return Temp;
        }

        /// <summary>
        /// Returns one entry for each uncancelled invoice of the account. Amount is the sum of the
        /// invoice's non-payment links to uncancelled transactions. Commission and Payments come
        /// from two further queries per invoice. The list starts null and addDebtorInvoice creates
        /// it on the first row, so an account with no qualifying invoices yields null, not an empty
        /// list.
        /// </summary>
        public List<Structs.DebtorInvoices> GetInvoices(int accountID)
        {
            List<Structs.DebtorInvoices> InvoicesDto = null;
            SqlConnection Connection = SBase.Utils.newConnection();
            try
            {
                // Payment links are filtered out here and counted separately by
                // getInvoicePayments, so Amount and Payments never include the same link twice.
                SqlCommand Command = new SqlCommand("SELECT SdInvoices.InvoiceID,SdInvoices.IssueDate,SdInvoices.Comments,SUM(SxInvoiceTransaction.Amount) FROM SdInvoices INNER JOIN SxInvoiceTransaction ON SdInvoices.InvoiceID=SxInvoiceTransaction.InvoiceID INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID WHERE SxInvoiceTransaction.IsPayment=" + SBase.Utils.SQLBoolean(false) + " AND SdInvoices.AccountID=" + accountID + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdInvoices.IsCancelled=" + SBase.Utils.SQLBoolean(false) + " GROUP BY SdInvoices.InvoiceID,SdInvoices.IssueDate,SdInvoices.Comments", Connection);
                Connection.Open();
                SqlDataReader Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    Structs.DebtorInvoices Invoice = this.initDebtorInvoice();
                    Invoice.mAccountID = accountID;
                    Invoice.mInvoiceID = SBase.Utils.SQLGetId(Reader, 0);
                    // GetDateTime does no NULL check, so every invoice row read here must have an
                    // IssueDate.
                    Invoice.mDate = Reader.GetDateTime(1);
                    Invoice.mDescription = SBase.Utils.SQLGetString(Reader, 2);
                    Invoice.mAmount = Reader.IsDBNull(3) ? 0 : Reader.GetDecimal(3);
                    // Both helper calls open their own connections while this reader is still open
                    // on Connection.
                    Invoice.mCommission = this.getInvoiceCommission(SBase.Utils.SQLGetId(Reader, 0));
                    Invoice.mPayments = this.getInvoicePayments(SBase.Utils.SQLGetId(Reader, 0));
                    this.addDebtorInvoice(Invoice, ref InvoicesDto);
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not get Debtors Invoices", ex);
            }

            return InvoicesDto;
        }

        /// <summary>
        /// Appends by the same copy-and-replace scheme as addInvoice. Null becomes a one-item list;
        /// otherwise the caller's reference is swapped for a copy that has the item at the end.
        /// </summary>
        private void addDebtorInvoice(Structs.DebtorInvoices invoice, ref List<Structs.DebtorInvoices> invoiceArray)
        {
            List<Structs.DebtorInvoices> Temp = null;
            if (invoiceArray == null)
            {
                invoiceArray = new List<Structs.DebtorInvoices>();
                invoiceArray.Add(invoice);
            }
            else
            {
                Temp = new List<Structs.DebtorInvoices>();
                for (int i = 0; i < invoiceArray.Count; i++)
                {
                    Temp.Add(invoiceArray[i]);
                }

                Temp.Add(invoice);
            }

            if (Temp != null)
            {
                invoiceArray = Temp;
            }
        }

        /// <summary>
        /// Sums non-income transactions that are not cancelled and whose Comm_TransactionID points
        /// at a transaction linked to this invoice. The LEFT OUTER JOIN behaves as an inner join
        /// here, because the WHERE test on SxInvoiceTransaction.InvoiceID rejects rows where the
        /// join found no link. The result is 0 when nothing matches.
        /// </summary>
        private decimal getInvoiceCommission(int invoiceID)
        {
            SqlConnection Connection;
            SqlDataReader Reader;
            decimal Result = 0;
            Connection = SBase.Utils.newConnection();
            try
            {
                SqlCommand Command = new SqlCommand("SELECT SUM(SdTransactions.Amount) FROM SdTransactions LEFT OUTER JOIN SxInvoiceTransaction ON SdTransactions.Comm_TransactionID=SxInvoiceTransaction.TransactionID WHERE SdTransactions.IsIncome=" + SBase.Utils.SQLBoolean(false) + " AND SdTransactions.Cancel_TransactionID IS NULL AND SxInvoiceTransaction.InvoiceID=" + invoiceID, Connection);
                Connection.Open();
                Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    Result = Result + (Reader.IsDBNull(0) ? 0 : Reader.GetDecimal(0));
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not get Debtors Invoices", ex);
            }

            return Result;
        }

        /// <summary>
        /// Sums the amounts on the invoice's payment links, not the transactions' own amounts. A
        /// payment that is only partly allocated to this invoice therefore counts only its
        /// allocated part. The result is 0 when nothing matches.
        /// </summary>
        private decimal getInvoicePayments(int invoiceID)
        {
            SqlConnection Connection;
            SqlDataReader Reader;
            decimal Result = 0;
            Connection = SBase.Utils.newConnection();
            try
            {
                // AND binds tighter than OR, so a link counts when its transaction has a payment
                // type, or has an expense type that is not commission. Cancelled transactions are
                // left out.
                SqlCommand Command = new SqlCommand("SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID WHERE SxInvoiceTransaction.IsPayment=" + SBase.Utils.SQLBoolean(true) + " AND (SdTransactions.PaymentTypeID IS NOT NULL OR SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID<>" + (int)Enums.ExpenseTypes.Commission + ") AND SdTransactions.Cancel_TransactionID IS NULL AND SxInvoiceTransaction.InvoiceID=" + invoiceID, Connection);
                Connection.Open();
                Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    Result = Result + (Reader.IsDBNull(0) ? 0 : Reader.GetDecimal(0));
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not get Debtors Payments", ex);
            }

            return Result;
        }

        /// <summary>
        /// The defaults mark the entry as a payment with no transaction (-1). Both callers set each
        /// field again before adding the entry.
        /// </summary>
        public Structs.UnallocatedPayments initUnallocPaym()
        {
            Structs.UnallocatedPayments Temp = new Structs.UnallocatedPayments
            {
                mTransactionID = -1,
                mIsPayment = true,
                mDateCreated = DateTime.Now,
                mComments = string.Empty,
                mAmount = 0
            };

            return Temp;
        }

        /// <summary>
        /// Looks at the account's uncancelled transactions that are not tied to a reservation and
        /// have a payment type, plus non-commission expense types when pIncludeExpenses is set. For
        /// each, it returns the part of the amount not yet linked to invoices, as an Income
        /// transaction. Fully allocated rows, where the difference is 0, are skipped, and the list
        /// stays null when none remain.
        /// </summary>
        public static List<SdhTransaction> GetUnallocatedPaymentsArray(int pAccountID, bool pIncludeExpenses)
        {
            string sSQL;
            decimal TransactionAmount = 0;
            decimal AllocatedAmount = 0;
            decimal paymentAmount;

            List<SdhTransaction> TranArray = null;
            SqlDataReader Reader;
            SqlConnection Connection = SBase.Utils.newConnection();
            try
            {
                // The LEFT JOIN repeats a transaction's row once per link. SUM(DISTINCT Amount)
                // recovers the single transaction amount, while SUM of link amounts totals its
                // allocations. For example, 100 linked twice as 30 and 50 gives 100 and 80, which
                // leaves 20.
                sSQL = "SELECT SdTransactions.TransactionID,SdTransactions.DateCreated,SdTransactions.Comments,SUM(DISTINCT SdTransactions.Amount),SUM(SxInvoiceTransaction.Amount) FROM SdTransactions LEFT OUTER JOIN SxInvoiceTransaction ON SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID WHERE SdTransactions.AccountID=" + pAccountID + " AND (SdTransactions.PaymentTypeID IS NOT NULL";
                if (pIncludeExpenses)
                {
                    // This closes the parenthesis opened in the base string, so the OR stays
                    // inside the type test and cannot bypass the account, reservation or
                    // cancellation filters.
                    sSQL = sSQL + " OR SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID<>" + (int)Enums.ExpenseTypes.Commission + ")";
                }
                else
                {
                    sSQL = sSQL + ")";
                }

                sSQL = sSQL + " AND SdTransactions.ReservationID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL GROUP BY SdTransactions.TransactionID,SdTransactions.DateCreated,SdTransactions.Comments";
                SqlCommand Command = new SqlCommand(sSQL, Connection);
                Connection.Open();
                Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    TransactionAmount = SBase.Utils.SQLGetDecimal(Reader, 3);
                    AllocatedAmount = SBase.Utils.SQLGetDecimal(Reader, 4);
                    // No absolute values are taken here, unlike in GetUnallocatedPayments, so the
                    // remainder keeps the sign of the stored amounts.
                    paymentAmount = TransactionAmount - AllocatedAmount;
                    if (paymentAmount != 0)
                    {
                        // TranArray starts null and is passed by ref, so whatever list
                        // AddTranToTranArray builds is the list this method returns. DateEffective
                        // is filled from the DateCreated column.
                        SdhTransaction.AddTranToTranArray(new SdhTransaction(Enums.TransactionTypes.Income)
                        {
                            TransactionID = SBase.Utils.SQLGetId(Reader, 0),
                            DateEffective = Reader.GetDateTime(1),
                            Comments = SBase.Utils.SQLGetString(Reader, 2),
                            Amount = paymentAmount
                        }, ref TranArray);
                    }
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not get Debtors Invoices", ex);
            }

            return TranArray;
        }

        /// <summary>
        /// Collects two kinds of entries for the account. First come payment-type transactions with
        /// an unallocated remainder, stored as negative amounts with mIsPayment true. Then
        /// getExpenseTypes adds non-commission expense transactions with mIsPayment false. Both
        /// passes skip cancelled and reservation-linked transactions, and the list is null when
        /// neither pass adds anything.
        /// </summary>
        public List<Structs.UnallocatedPayments> GetUnallocatedPayments(int accountID)
        {
            Structs.UnallocatedPayments UnallocPayment = this.initUnallocPaym();
            List<Structs.UnallocatedPayments> UnallocPaymentArray = null;
            SqlConnection Connection;
            SqlDataReader Reader;
            decimal Amount = 0;
            decimal TransactionAmount = 0;
            decimal AllocatedAmount = 0;
            Connection = SBase.Utils.newConnection();
            try
            {
                SqlCommand Command = new SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.DateCreated,SdTransactions.Comments,SUM(DISTINCT SdTransactions.Amount),SUM(SxInvoiceTransaction.Amount) FROM SdTransactions LEFT OUTER JOIN SxInvoiceTransaction ON SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID WHERE SdTransactions.AccountID=" + accountID + " AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL GROUP BY SdTransactions.TransactionID,SdTransactions.DateCreated,SdTransactions.Comments", Connection);
                Connection.Open();
                Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    AllocatedAmount = 0;
                    Amount = TransactionAmount = AllocatedAmount;
                    TransactionAmount = Reader.IsDBNull(3) ? 0 : Reader.GetDecimal(3);
                    AllocatedAmount = Reader.IsDBNull(4) ? 0 : Reader.GetDecimal(4);
                    // Magnitudes are compared regardless of sign, and the result is negated when
                    // stored. A payment of -100 with links totalling -30 gives 100 - 30 = 70 and
                    // is stored as -70. A positive 100 with 30 allocated is stored as -70 as well.
                    Amount = (TransactionAmount < 0 ? TransactionAmount * -1 : TransactionAmount) - (AllocatedAmount < 0 ? AllocatedAmount * -1 : AllocatedAmount);
                    if (Amount != 0)
                    {
                        UnallocPayment.mTransactionID = SBase.Utils.SQLGetId(Reader, 0);
                        UnallocPayment.mIsPayment = true;
                        UnallocPayment.mDateCreated = Reader.GetDateTime(1);
                        UnallocPayment.mComments = SBase.Utils.SQLGetString(Reader, 2);
                        UnallocPayment.mAmount = -Amount;
                        this.addUnallocPaym(UnallocPayment, ref UnallocPaymentArray);
                    }
                }

                Reader.Close();
                Connection.Close();
                // The expense pass runs after this connection has closed and appends to the same
                // list through ref.
                this.getExpenseTypes(accountID, ref UnallocPaymentArray);
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not get Debtors Invoices", ex);
            }

            return UnallocPaymentArray;
        }

        /// <summary>
        /// Adds the account's non-commission expense transactions that still have an unallocated
        /// remainder. It keeps each transaction's own sign by moving the amount toward zero by the
        /// allocated magnitude.
        /// </summary>
        private void getExpenseTypes(int accountID, ref List<Structs.UnallocatedPayments> unallocArray)
        {
            Structs.UnallocatedPayments UnallocPayment = this.initUnallocPaym();
            SqlConnection Connection;
            SqlDataReader Reader;
            decimal Amount = 0;
            decimal TransactionAmount = 0;
            decimal AllocatedAmount = 0;
            Connection = SBase.Utils.newConnection();
            try
            {
                SqlCommand Command = new SqlCommand("SELECT SdTransactions.TransactionID,SdTransactions.DateCreated,SdTransactions.Comments,SUM(DISTINCT SdTransactions.Amount),SUM(SxInvoiceTransaction.Amount) FROM SdTransactions LEFT OUTER JOIN SxInvoiceTransaction ON SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID WHERE SdTransactions.AccountID=" + accountID + " AND (SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID<>" + (int)Enums.ExpenseTypes.Commission + ") AND SdTransactions.ReservationID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL GROUP BY SdTransactions.TransactionID,SdTransactions.DateCreated,SdTransactions.Comments", Connection);
                Connection.Open();
                Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    AllocatedAmount = 0;
                    Amount = TransactionAmount = AllocatedAmount;
                    TransactionAmount = Reader.IsDBNull(3) ? 0 : Reader.GetDecimal(3);
                    AllocatedAmount = Reader.IsDBNull(4) ? 0 : Reader.GetDecimal(4);
                    // For example, -50 with 20 allocated gives -50 + 20 = -30, and 50 with 20
                    // allocated gives 30. A fully allocated amount gives 0 and is skipped.
                    if (TransactionAmount < 0)
                    {
                        Amount = TransactionAmount + (AllocatedAmount < 0 ? AllocatedAmount * -1 : AllocatedAmount);
                    }
                    else
                    {
                        Amount = TransactionAmount - (AllocatedAmount < 0 ? AllocatedAmount * -1 : AllocatedAmount);
                    }

                    if (Amount != 0)
                    {
                        UnallocPayment.mTransactionID = SBase.Utils.SQLGetId(Reader, 0);
                        UnallocPayment.mIsPayment = false;
                        UnallocPayment.mDateCreated = Reader.GetDateTime(1);
                        UnallocPayment.mComments = SBase.Utils.SQLGetString(Reader, 2);
                        UnallocPayment.mAmount = Amount;
                        this.addUnallocPaym(UnallocPayment, ref unallocArray);
                    }
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not get Debtors Invoices", ex);
            }
        }

        /// <summary>
        /// Appends by the same copy-and-replace scheme as addInvoice, replacing the caller's
        /// reference with a longer copy, or with a new list when it was null.
        /// </summary>
        private void addUnallocPaym(Structs.UnallocatedPayments unallocPayment, ref List<Structs.UnallocatedPayments> unallocPaymentArray)
        {
            List<Structs.UnallocatedPayments> Temp = null;
            if (unallocPaymentArray == null)
            {
                unallocPaymentArray = new List<Structs.UnallocatedPayments>();
                unallocPaymentArray.Add(unallocPayment);
            }
            else
            {
                Temp = new List<Structs.UnallocatedPayments>();
                for (int i = 0; i < unallocPaymentArray.Count; i++)
                {
                    Temp.Add(unallocPaymentArray[i]);
                }

                Temp.Add(unallocPayment);
            }

            if (Temp != null)
            {
                unallocPaymentArray = Temp;
            }
        }

        /// <summary>
        /// Returns true only when the transaction exists and its stored amount is below 0. A
        /// missing row, a NULL amount or zero all give false.
        /// </summary>
        public static bool IsNegativeAmount(int pTranID)
        {
            SqlConnection Connection;
            SqlDataReader Reader;
            bool Result = false;
            Connection = SBase.Utils.newConnection();
            try
            {
                SqlCommand Command = new SqlCommand("SELECT Amount FROM SdTransactions WHERE TransactionID=" + pTranID, Connection);
                Connection.Open();
                Reader = Command.ExecuteReader();
                if (Reader.Read())
                {
                    if ((Reader.IsDBNull(0) ? 0 : Reader.GetDecimal(0)) < 0)
                    {
                        Result = true;
                    }
                    else
                    {
                        Result = false;
                    }
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not get Debtors Payments", ex);
            }

            return Result;
        }

        /// <summary>
        /// Writes one SxInvoiceTransaction link that allocates pAmount of a transaction to an
        /// invoice, flagged as an allocated, uncancelled payment link. These are the links that
        /// getInvoicePayments sums and that the unallocated queries subtract. Returns true when the
        /// insert affected a row.
        /// </summary>
        public static bool SavePaymentAllocation(int pTransactionID, int pInvoiceID, decimal pAmount, DateTime pDateCreated)
        {
            bool Result = false;
            SqlConnection Connection;
            int TransLinkID = -1;
            Connection = SBase.Utils.newConnection();
            try
            {
                // The LinkID comes from SdlSequence before the connection opens, rather than from
                // the insert itself.
                TransLinkID = SdlSequence.GetNextValue("SxInvoiceTransaction");
                string SQLLine = "INSERT INTO SxInvoiceTransaction (LinkID,InvoiceID,TransactionID,Amount,IsPayment,IsAllocated,IsCancelled,DateCreated) VALUES (@LinkID,@InvoiceID,@TransactionID,@Amount,@IsPayment,@IsAllocated,@IsCancelled,@DateCreated)";
                Connection.Open();
                SqlCommand Command = new SqlCommand(SQLLine, Connection);
                Command.Parameters.Add("@LinkID", SqlDbType.Int).Value = TransLinkID;
                Command.Parameters.Add("@InvoiceID", SqlDbType.Int).Value = pInvoiceID;
                Command.Parameters.Add("@TransactionID", SqlDbType.Int).Value = pTransactionID;
                Command.Parameters.Add("@Amount", SqlDbType.Decimal).Value = pAmount;
                Command.Parameters.Add("@IsPayment", SqlDbType.Bit).Value = true;
                Command.Parameters.Add("@IsAllocated", SqlDbType.Bit).Value = true;
                Command.Parameters.Add("@IsCancelled", SqlDbType.Bit).Value = false;
                Command.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = pDateCreated;
                Result = Command.ExecuteNonQuery() > 0;
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not allocate payment", ex);
            }

            return Result;
        }

        /// <summary>
        /// Returns the account's total payment-type amounts less what has been allocated to them,
        /// in a single query. Allocations are summed per transaction in the alloc subquery, so each
        /// transaction joins to at most one row, and SUM(SdTransactions.Amount) does not count a
        /// transaction once per link. Unlike GetUnallocatedPaymentsArray, reservation-linked
        /// payments are included here.
        /// </summary>
        public static decimal GetUnallocatedPaymentsTotal(int pAccountID)
        {
            SqlConnection Connection;
            SqlDataReader Reader;
            decimal Result = 0;
            Connection = SBase.Utils.newConnection();
            try
            {
                // ISNULL turns a missing allocation total into 0. For example, payments of 100 and
                // 50 with 30 allocated give 150 - 30 = 120.
                string sSQL = "SELECT (SUM(SdTransactions.Amount) - ISNULL(SUM(alloc.Allocated), 0)) as paym ";
                sSQL += "FROM SdTransactions ";
                sSQL += "LEFT OUTER JOIN (SELECT SxInvoiceTransaction.TransactionID, SUM(SxInvoiceTransaction.Amount) as Allocated FROM SxInvoiceTransaction ";
                sSQL += "LEFT OUTER JOIN SdInvoices as inv ON SxInvoiceTransaction.InvoiceID=inv.InvoiceID GROUP BY SxInvoiceTransaction.TransactionID) as alloc ON SdTransactions.TransactionID=alloc.TransactionID ";
                sSQL += "WHERE SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.AccountID=" + pAccountID + " ";
                sSQL += "AND SdTransactions.Cancel_TransactionID IS NULL";
                SqlCommand Command = new SqlCommand(sSQL, Connection);
                Connection.Open();
                Reader = Command.ExecuteReader();
                if (Reader.Read())
                {
                    // With no payment rows the whole SUM is NULL, and it is returned as 0.
                    Result = Reader.IsDBNull(0) ? 0 : Reader.GetDecimal(0);
                }

                Reader.Close();
                Connection.Close();
            }
            catch (Exception ex)
            {
                Connection.Close();
                throw new Exception("Could not get Debtors Payments", ex);
            }

            return Result;
        }
    }
}
