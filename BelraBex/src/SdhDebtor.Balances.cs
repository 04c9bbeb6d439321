/*
 * Builds a debtor ageing list for a cut-off date by sending one SQL batch and merging every row it
 * returns into one entry per debtor. The batch has five SELECTs, plus a sixth when
 * pLastCloseToInclude is above zero. Every SELECT returns the same nine columns in the same order:
 * account id, reservation id, contact id, account name, contact name, amount, age date, account
 * comment and reservation active flag. The reader walks each result set in turn and ages each
 * row's amount by its date into 120, 90, 60, 30 day or current buckets. It then adds the row to an
 * existing entry for the same account, or for the same reservation and contact, or appends it as a
 * new entry.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;

namespace BelraBex {

    // read only
    public partial class SdhDebtor {

        // pLastCloseToInclude is used for debtor statements to only include up till last pastel import
        public static List<Structs.DebtorAgeing> GetDebtorBalances (bool pIncludeGuests, DateTime pDate, int pLastCloseToInclude) {
            // The connection is only opened just before the command runs, and is closed after
            // reading or in the catch block.
            SqlConnection cn = Utils.newConnection();
            bool found = false;
            string sql = "";
            // c is rebuilt for every row read, and c2 holds the list entry being compared during
            // the merge, so neither initial value is used.
            Structs.DebtorAgeing c = new Structs.DebtorAgeing();
            Structs.DebtorAgeing c2 = new Structs.DebtorAgeing();
            List<Structs.DebtorAgeing> list = new List<Structs.DebtorAgeing>();
            SqlDataReader r = null;
            try {
                // Moves the cut-off to the last second of the given day, so a date at midnight
                // becomes 23:59:59 that day and records from anywhere in that day pass the <=@Date
                // tests.
                pDate = pDate.Date.AddDays(1).AddSeconds(-1);
                // First result set: invoice-linked amounts, summed per invoice grouping and aged
                // by the invoice IssueDate in column 6.
                sql = "select i.AccountID,i.ReservationID,i.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = i.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = i.ContactID),SUM(x.Amount),i.IssueDate,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = i.AccountID) AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=i.ReservationID) ";
                // Links count only when neither the link nor its transaction is cancelled and the
                // invoice is uncancelled and issued by @Date. Allocated links also need the
                // payment's BankDate, or the expense's DateEffective, and the link's own
                // DateCreated to fall by @Date.
                sql += "FROM SxInvoiceTransaction AS x INNER JOIN SdTransactions AS t ON x.TransactionID=t.TransactionID INNER JOIN SdInvoices AS i ON x.TransactionID=t.TransactionID " +
                        " WHERE x.IsCancelled=" + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL " +

                    // if allocated, must be less than date
                    " AND (x.IsAllocated=" + Utils.SQLBoolean(false) + 
                    " or (x.IsAllocated=" + Utils.SQLBoolean(true) + " AND ((t.PaymentTypeID IS NOT NULL AND t.BankDate<=@Date) OR (t.ExpenseTypeID IS NOT NULL AND t.DateEffective<=@Date)) and x.DateCreated<=@Date))" +

                    " AND x.InvoiceID=i.InvoiceID AND i.IsCancelled=" + Utils.SQLBoolean(false) + " AND i.IssueDate<=@Date";
                // With guests included, rows tied only to a reservation and no account are kept as
                // well.
                if (pIncludeGuests) { sql += " AND ((i.AccountID IS NOT NULL) OR (i.ReservationID IS NOT NULL))"; }
                else { sql += " AND i.AccountID IS NOT NULL"; }
                // For statements, only invoices already in an export with id from 1 up to
                // pLastCloseToInclude are counted; otherwise no export filter applies.
                sql += pLastCloseToInclude > 0 ? " AND i.Pastel_ExportID > 0 AND i.Pastel_ExportID <= " + pLastCloseToInclude : "";
                // Groups with a net sum of zero are dropped, so settled invoices produce no row.
                sql += " GROUP BY i.AccountID,i.ReservationID, i.ContactID, i.IssueDate HAVING SUM(x.Amount) <> 0 ORDER BY i.AccountID,i.ReservationID,i.ContactID";
                // special quick hack
                sql += " select SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID),sum(SdTransactions.Amount),BankDate,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)  AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=SdTransactions.ReservationID) ";
                // Second result set: payments with no qualifying invoice link, summed and aged by
                // BankDate.
                sql += "FROM SdTransactions AS SdTransactions  WHERE SdTransactions.Cancel_TransactionID IS NULL";
                if (pIncludeGuests) { sql += " AND ((SdTransactions.AccountID IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL))"; }
                else { sql += " AND SdTransactions.AccountID IS NOT NULL"; }
                // A payment is left out when it has an uncancelled link that is unallocated to an
                // uncancelled invoice issued by @Date, or allocated and created by @Date. Those
                // amounts are covered by the first or fourth set instead.
                sql += " AND SdTransactions.DateCreated<=@Date AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.TransactionID NOT IN " +
                    "(SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) +
                    " AND ((SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.InvoiceID in (select sdinvoices.invoiceid from sdinvoices where sdinvoices.iscancelled=" + Utils.SQLBoolean(false) + " and sdinvoices.issuedate<=@Date)) OR (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date)))";
                // The same export range filter is applied to the transaction's own export id.
                sql += pLastCloseToInclude > 0 ? " AND SdTransactions.Pastel_ExportID > 0 AND SdTransactions.Pastel_ExportID <= " + pLastCloseToInclude : "";
                // Grouping on BankDate gives each bank date its own row, which then ages
                // separately before the merge.
                sql += " GROUP BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,SdTransactions.BankDate  HAVING SUM(SdTransactions.Amount) <> 0 ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID";
                // special quick hack
                sql += " select SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID),sum(SdTransactions.Amount),DateCreated,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID) AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=SdTransactions.ReservationID) ";
                // Third result set: transactions whose expense type is flagged ShowRefund in
                // SdlExpenseTypes, aged by DateCreated.
                sql += "FROM SdTransactions AS SdTransactions  WHERE SdTransactions.Cancel_TransactionID IS NULL";
                if (pIncludeGuests) { sql += " AND ((SdTransactions.AccountID IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL))"; }
                else { sql += " AND SdTransactions.AccountID IS NOT NULL"; }
                // Only refund-type transactions that appear in no uncancelled link of any date are
                // taken here; linked ones fall to the fifth set.
                sql += " AND DateCreated<=@Date AND SdTransactions.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(true) + ") AND SdTransactions.TransactionID NOT IN " +
                    "(SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ")";
                sql += pLastCloseToInclude > 0 ? " AND SdTransactions.Pastel_ExportID > 0 AND SdTransactions.Pastel_ExportID <= " + pLastCloseToInclude : "";
                // Grouped by DateCreated so each creation date ages on its own, with zero sums
                // dropped.
                sql += " GROUP BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,SdTransactions.DateCreated  HAVING SUM(SdTransactions.Amount) <> 0 ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID";

                // special quick hack
                sql += " select SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM  " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID),sum(SdTransactions.Amount) - ISNULL((select SUM(SxInvoiceTransaction.amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID " + (pLastCloseToInclude > 0 ? " AND SxInvoiceTransaction.Pastel_ExportID > 0 AND SxInvoiceTransaction.Pastel_ExportID <= " + pLastCloseToInclude : "")
                    + " and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date),0),SdTransactions.BankDate,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)  AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=SdTransactions.ReservationID) ";
                // Fourth result set: payments that do have allocated links created by @Date.
                // Column 6 subtracts the allocated link total from the payment amount, so only the
                // unallocated remainder is reported and aged by BankDate.
                sql += "FROM SdTransactions AS SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID is not null and SdTransactions.DateCreated<=@Date";
                if (pIncludeGuests) { sql += " AND ((SdTransactions.AccountID IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL))"; }
                else { sql += " AND SdTransactions.AccountID IS NOT NULL"; }
                // The same export range is applied inside the link subquery, so with a cut-off
                // only exported links qualify a payment for this set.
                sql += " AND SdTransactions.TransactionID IN " +
                    "(SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " " + (pLastCloseToInclude > 0 ? " AND SxInvoiceTransaction.Pastel_ExportID > 0 AND SxInvoiceTransaction.Pastel_ExportID <= " + pLastCloseToInclude : "") +
                    " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date)";
                sql += pLastCloseToInclude > 0 ? " AND SdTransactions.Pastel_ExportID > 0 AND SdTransactions.Pastel_ExportID <= " + pLastCloseToInclude : "";
                // Grouping also by TransactionID nets each payment against its own links. The
                // HAVING clause repeats the column 6 expression in full, so any change to that
                // subtraction must be copied here, or zero remainders will leak through or real
                // ones vanish.
                sql += " GROUP BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,SdTransactions.BankDate,SdTransactions.TransactionID HAVING (sum(SdTransactions.Amount) - ISNULL((select SUM(SxInvoiceTransaction.amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID "+(pLastCloseToInclude > 0 ? " AND SxInvoiceTransaction.Pastel_ExportID > 0 AND SxInvoiceTransaction.Pastel_ExportID <= " + pLastCloseToInclude : "")+" and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date),0)) <> 0 ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID";

                 // special quick hack
                sql += " select SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID),sum(SdTransactions.Amount) - ISNULL((select SUM(SxInvoiceTransaction.amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID " + (pLastCloseToInclude > 0 ? " AND SxInvoiceTransaction.Pastel_ExportID > 0 AND SxInvoiceTransaction.Pastel_ExportID <= " + pLastCloseToInclude : "")
                    + " and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date),0),SdTransactions.DateEffective,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)  AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=SdTransactions.ReservationID) ";
                // Fifth result set: refund-flagged expense transactions effective by @Date,
                // reported as amount less allocated links and aged by DateEffective.
                sql += "FROM SdTransactions AS SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(true) + ") and SdTransactions.DateEffective<=@Date";
                if (pIncludeGuests) { sql += " AND ((SdTransactions.AccountID IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL))"; }
                else { sql += " AND SdTransactions.AccountID IS NOT NULL"; }
                // Membership here needs an allocated uncancelled link of any date. The subtraction
                // in the column and in HAVING still counts only links created by @Date.
                sql += " AND SdTransactions.TransactionID IN " +
                    "(SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " " + (pLastCloseToInclude > 0 ? " AND SxInvoiceTransaction.Pastel_ExportID > 0 AND SxInvoiceTransaction.Pastel_ExportID <= " + pLastCloseToInclude : "") +
                    " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ")";
                // Same export range on the transaction itself when a cut-off is given.
                sql += pLastCloseToInclude > 0 ? " AND SdTransactions.Pastel_ExportID > 0 AND SdTransactions.Pastel_ExportID <= " + pLastCloseToInclude : "";
                // As in the fourth set, the HAVING expression mirrors column 6 and must be kept
                // identical to it.
                sql += " GROUP BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,SdTransactions.DateEffective,SdTransactions.TransactionID HAVING (sum(SdTransactions.Amount) - ISNULL((select SUM(SxInvoiceTransaction.amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID " + (pLastCloseToInclude > 0 ? " AND SxInvoiceTransaction.Pastel_ExportID > 0 AND SxInvoiceTransaction.Pastel_ExportID <= " + pLastCloseToInclude : "") + " and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date),0)) <> 0 ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID";
                // Sixth result set, for statements only: exported payments whose allocated links
                // point at invoices not yet exported or exported after the cut-off. The existing
                // note explains why these still reduce the balance.
                if (pLastCloseToInclude > 0) {
                    sql += " select SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM  " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID),sum(SdTransactions.Amount) - isnull((select SUM(SxInvoiceTransaction.amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID AND SxInvoiceTransaction.Pastel_ExportID > 0 AND SxInvoiceTransaction.Pastel_ExportID <= " + pLastCloseToInclude
                    + " and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date),0),SdTransactions.BankDate,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)  AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=SdTransactions.ReservationID) ";
                    // Besides payments created by @Date, transactions with the single expense type
                    // id given here are taken without a date test.
                    sql += "FROM SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NULL AND ((SdTransactions.PaymentTypeID is not null and SdTransactions.DateCreated<=@Date) OR (SdTransactions.ExpenseTypeID=" + 24 + "))";
                    if (pIncludeGuests) { sql += " AND ((SdTransactions.AccountID IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL))"; }
                    else { sql += " AND SdTransactions.AccountID IS NOT NULL"; }
                    // invoices before are used like credits payment and refunds so they do reduce balance like they should in the previous query
                    sql += " AND SdTransactions.TransactionID IN " +
                        "(SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true)
                        + " and SxInvoiceTransaction.DateCreated<=@Date and SxInvoiceTransaction.InvoiceID in (select sdinvoices.invoiceid from sdinvoices where sdinvoices.iscancelled=" + Utils.SQLBoolean(false) + " and (sdinvoices.Pastel_ExportID IS NULL OR sdinvoices.Pastel_ExportID > " + pLastCloseToInclude + ")))";
                    // The transaction itself must be within the exported range, even though the
                    // invoices it is linked to are outside it.
                    sql += " AND SdTransactions.Pastel_ExportID > 0 AND SdTransactions.Pastel_ExportID <= " + pLastCloseToInclude;
                    // Column 6 and HAVING subtract only links inside the export range, so links to
                    // later invoices leave the payment's amount in place.
                    sql += " GROUP BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,SdTransactions.BankDate,SdTransactions.TransactionID HAVING (sum(SdTransactions.Amount) - isnull((select SUM(SxInvoiceTransaction.amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID AND SxInvoiceTransaction.Pastel_ExportID > 0 AND SxInvoiceTransaction.Pastel_ExportID <= " + pLastCloseToInclude + " and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date),0)) <> 0 ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID";
                }
                // Opening is deferred until the whole batch text is built; a failure in the string
                // building therefore never leaves a connection open.
                cn.Open();
                SqlCommand cmd = new SqlCommand(sql, cn);
                // A timeout of zero lets the batch run with no time limit, since it can scan every
                // transaction several times.
                cmd.CommandTimeout = 0;
                // This one parameter serves every @Date reference across all result sets in the
                // batch.
                cmd.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = pDate;
                r = cmd.ExecuteReader();
                // The do/while with NextResult reads every result set in order. Because all sets
                // share the same column layout, one row-mapping block serves them all.
                do {
                    while (r.Read()) {
                        c = new Structs.DebtorAgeing();
                        c.accountID = Utils.SQLGetId(r, 0);
                        c.reservationID = Utils.SQLGetId(r, 1);
                        c.contactID = Utils.SQLGetId(r, 2);
                        // Uses the account name when present, otherwise the contact's name,
                        // otherwise "Unspecified".
                        c.debtorName = r.IsDBNull(3) ? r.IsDBNull(4) ? "Unspecified" : r.GetString(4) : r.GetString(3);
                        decimal balance = r.IsDBNull(5) ? 0 : r.GetDecimal(5);
                        // A null date becomes DateTime.MinValue, which is earlier than any
                        // cut-off, so such an amount always lands in days120.
                        DateTime issueDate = r.IsDBNull(6) ? DateTime.MinValue : r.GetDateTime(6);
                        // The account comment is taken from this row; when rows merge, the entry
                        // already in the list keeps its own comment and name.
                        c.comments = Utils.SQLGetString(r, 7);
                        // we use Cancelled because its easier to see in the statement than in the GUI
                        if (c.debtorName.Contains("(Cancelled)") == false) {
                            // A null active flag, as for rows with no reservation, is treated as
                            // active. Only an explicit false appends the marker, and the Contains
                            // check stops it being added twice.
                            if ((r.IsDBNull(8) ? true : r.GetBoolean(8)) == false) c.debtorName += " (Cancelled)";
                        }
                        // c is new for every row, so this sets the balance to the row amount
                        // before that amount is bucketed.
                        c.balance += balance;
                        // Buckets are tested oldest first, so each amount goes to exactly one of
                        // them. For example, a date 45 days before pDate is later than
                        // pDate.AddMonths(-2) but no later than pDate.AddMonths(-1), so it goes to
                        // days30. A date after pDate.AddMonths(-1) counts as current.
                        if (issueDate <= pDate.AddMonths(-4))
                            c.days120 += balance;
                        else if (issueDate <= pDate.AddMonths(-3))
                            c.days90 += balance;
                        else if (issueDate <= pDate.AddMonths(-2))
                            c.days60 += balance;
                        else if (issueDate <= pDate.AddMonths(-1))
                            c.days30 += balance;
                        else
                            c.current += balance;
                        // found is reset for every row before the list is searched.
                        found = false;
                        for (int n = 0; n < list.Count; n++) {
                            c2 = list[n];
                            // Rows with an account merge on account id alone, whatever their
                            // reservation. Rows without an account merge only with other
                            // account-less entries having the same reservation and contact. A row
                            // with neither an account nor a reservation never matches and is
                            // always appended as its own entry.
                            if ((c.accountID > 0 && c2.accountID == c.accountID) || (c.accountID <= 0 && c2.accountID <= 0 && c.reservationID > 0 && c2.reservationID == c.reservationID && c2.contactID == c.contactID)) {
                                found = true;
                                // total multiple account balances into 1 (which totals reservations with the same reservationid)
                                c2.balance += c.balance;
                                c2.days120 += c.days120;
                                c2.days90 += c.days90;
                                c2.days60 += c.days60;
                                c2.days30 += c.days30;
                                c2.current += c.current;
                                // The updated c2 is stored back at index n, so the totals are kept
                                // in the list entry itself.
                                list[n] = c2;
                                // Only the first matching entry receives the row, so the list
                                // holds at most one entry per merge key.
                                break;
                            }
                        }
                        if (found == false) {
                            // New debtors are appended in the order first seen, which follows each
                            // result set's ORDER BY but not one overall order.
                            list.Add(c);
                        }
                    }
                } while (r.NextResult());
                // The reader is closed before the connection it uses.
                r.Close();
                cn.Close();
            } catch (Exception ex) {
                if (cn != null) cn.Close();
                // Any failure in building, running or reading the batch is rethrown with the
                // original as inner exception, so callers get either a full list or an exception.
                throw new Exception("Could not load ageing", ex);
            }
            // An empty list means no group in any result set had a non-zero amount for the chosen
            // filters.
            return list;
        }
    } // class
} // namespace
