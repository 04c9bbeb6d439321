/*
 * Reads debtor balances from SQL Server and turns them into per-debtor reports.
 * GetDebtorAgeingAnalysis sends one batch of up to six SELECT statements that share an @Date
 * cutoff. It walks every result set, puts each row's amount into a current, 30, 60, 90 or 120 day
 * bucket by the row's date, and folds rows for the same account, or for the same guest reservation
 * and contact, into one entry. LoadDebtorUnInvoiced runs two queries for one account in turn and
 * appends both results to a single list. Each method opens its own connection from
 * Utils.newConnection and closes it after reading.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SBase;
using System.Linq;
using System.Collections.Generic;
using static BelraBex.Structs;

namespace BelraBex
{
    public partial class SdhDebtor
    {
        /// <summary>
        /// Builds the ageing list as at pDate. pIncludeGuests also admits rows that have a
        /// reservation but no account. pIncludeUnallocatedExpenses adds the two expense result
        /// sets. pExcludeDeposits adds effective-date limits on payments. pIncludeRetainCredit adds
        /// the retained-credit set. Every result set must return the same nine columns in the same
        /// order, because one reader body handles them all. Any failure is rethrown as an Exception
        /// with the message "Could not load ageing" and the original error inside.
        /// </summary>
        public static List<Structs.DebtorAgeing> GetDebtorAgeingAnalysis(bool pIncludeGuests, DateTime pDate, bool pIncludeUnallocatedExpenses, bool pExcludeDeposits, bool pIncludeRetainCredit)
        {
            bool found = false;
            string sql = "";
            SqlDataReader reader;
            SqlConnection con = Utils.newConnection();
            // Holds one entry per debtor key. It is built up row by row across all result sets.
            List<DebtorAgeing> debtors = new List<DebtorAgeing>();
            DebtorAgeing debtor = new DebtorAgeing();
            // Scratch copy of an existing list entry while it is being updated.
            DebtorAgeing newDebtor = new DebtorAgeing();

            try
            {
                // Moves the cutoff to the last second of the given day, so any time on that day
                // becomes 23:59:59. This lets every "<=@Date" test include records from the whole
                // report day.
                pDate = pDate.Date.AddDays(1).AddSeconds(-1);
                // First statement: invoice-linked transaction lines, summed per account,
                // reservation, contact and invoice issue date, so each invoice date ages on its
                // own. Unallocated lines count when the invoice was issued by the cutoff.
                // Allocated lines count only if the payment's bank date or the expense's effective
                // date, and the link's creation date, are all by the cutoff. Column positions 0 to
                // 8 are read by index below.
                sql = "select i.AccountID,i.ReservationID,i.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = i.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = i.ContactID),SUM(x.Amount),i.IssueDate,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = i.AccountID) AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=i.ReservationID) FROM SxInvoiceTransaction AS x INNER JOIN SdTransactions AS t ON x.TransactionID=t.TransactionID INNER JOIN SdInvoices AS i ON x.TransactionID=t.TransactionID  WHERE x.IsCancelled=" + Utils.SQLBoolean(false) + " AND t.Cancel_TransactionID IS NULL  AND (x.IsAllocated=" + Utils.SQLBoolean(false) + " or (x.IsAllocated=" + Utils.SQLBoolean(true) + " AND ((t.PaymentTypeID IS NOT NULL AND t.BankDate<=@Date) OR (t.ExpenseTypeID IS NOT NULL AND t.DateEffective<=@Date)) and x.DateCreated<=@Date)) AND x.InvoiceID=i.InvoiceID AND i.IsCancelled=" + Utils.SQLBoolean(false) + " AND i.IssueDate<=@Date";
                // When deposits are excluded, a payment line counts only if both its effective
                // date and its bank date are on or before the cutoff. Lines without a payment type
                // pass unchanged.
                if (pExcludeDeposits) { sql += " AND (t.PaymentTypeID IS NULL OR (t.PaymentTypeID IS NOT NULL AND t.DateEffective<=@Date AND t.BankDate<=@Date))"; }
                // Without guests, only account debtors remain. With guests, reservation-only rows
                // join them.
                if (pIncludeGuests) { sql += " AND ((i.AccountID IS NOT NULL) OR (i.ReservationID IS NOT NULL))"; }
                else { sql += " AND i.AccountID IS NOT NULL"; }
                // HAVING drops groups that net to zero. For example, an invoice of 100 and a
                // credit of -100 with the same issue date produce no row.
                sql += " GROUP BY i.AccountID,i.ReservationID, i.ContactID, i.IssueDate HAVING SUM(x.Amount) <> 0 ORDER BY i.AccountID,i.ReservationID,i.ContactID";
                // Second statement: payments with no invoice link that the first statement already
                // counts. They are summed per debtor and bank date, and aged by BankDate.
                sql += " select SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID),sum(SdTransactions.Amount),BankDate,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)  AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=SdTransactions.ReservationID) FROM SdTransactions AS SdTransactions  WHERE SdTransactions.Cancel_TransactionID IS NULL";
                // Limits payments to those effective by the cutoff when deposits are excluded.
                if (pExcludeDeposits) { sql += " AND SdTransactions.DateEffective<=@Date"; }
                if (pIncludeGuests) { sql += " AND ((SdTransactions.AccountID IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL))"; }
                else { sql += " AND SdTransactions.AccountID IS NOT NULL"; }
                // The NOT IN removes payments that have an unallocated link to an invoice issued
                // by the cutoff, or an allocated link created by the cutoff. Those amounts are
                // already in the first result set, so keeping them here would count them twice.
                sql += " AND SdTransactions.DateCreated<=@Date AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND ((SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.InvoiceID in (select sdinvoices.invoiceid from sdinvoices where sdinvoices.iscancelled=" + Utils.SQLBoolean(false) + " and sdinvoices.issuedate<=@Date)) OR (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date)))";
                sql += " GROUP BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,SdTransactions.BankDate  HAVING SUM(SdTransactions.Amount) <> 0 ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID";
                // Third, optional statement: expense transactions with no counted invoice link,
                // aged by DateEffective instead of BankDate.
                if (pIncludeUnallocatedExpenses)
                {
                    sql += " select SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID),sum(SdTransactions.Amount),DateEffective,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)  AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=SdTransactions.ReservationID) FROM SdTransactions AS SdTransactions  WHERE SdTransactions.Cancel_TransactionID IS NULL";
                    if (pIncludeGuests) { sql += " AND ((SdTransactions.AccountID IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL))"; }
                    else { sql += " AND SdTransactions.AccountID IS NOT NULL"; }
                    sql += " AND DateEffective<=@Date AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND ((SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.InvoiceID in (select sdinvoices.invoiceid from sdinvoices where sdinvoices.iscancelled=" + Utils.SQLBoolean(false) + " and sdinvoices.issuedate<=@Date)) OR (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date)))";
                    sql += " GROUP BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,SdTransactions.DateEffective  HAVING SUM(SdTransactions.Amount) <> 0 ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID";
                }
                // Fourth statement: payments that carry allocated links. The amount is the
                // transaction total minus the allocated amounts created by the cutoff. Because
                // TransactionID is in the GROUP BY, each payment gives its own row. For example, a
                // payment of 500 with 300 allocated yields 200.
                sql += " select SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM  " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID),sum(SdTransactions.Amount) - (select SUM(SxInvoiceTransaction.amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date),SdTransactions.BankDate,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)  AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=SdTransactions.ReservationID) FROM SdTransactions AS SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID is not null and SdTransactions.DateCreated<=@Date";
                // Same deposit rule as in the second statement.
                if (pExcludeDeposits) { sql += " AND SdTransactions.DateEffective<=@Date"; }
                if (pIncludeGuests) { sql += " AND ((SdTransactions.AccountID IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL))"; }
                else { sql += " AND SdTransactions.AccountID IS NOT NULL"; }
                // Restricts this set to transactions that have at least one non-cancelled
                // allocated link. Unlinked payments are handled by the second statement.
                sql += " AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ")";
                sql += " GROUP BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,SdTransactions.BankDate,SdTransactions.TransactionID HAVING (sum(SdTransactions.Amount) - (select SUM(amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date)) <> 0 ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID";
                // Fifth, optional statement: the same remaining-after-allocation calculation for
                // expense transactions, aged by DateEffective.
                if (pIncludeUnallocatedExpenses)
                {
                    sql += " select SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID),sum(SdTransactions.Amount) - (select SUM(SxInvoiceTransaction.amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date),SdTransactions.DateEffective,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)  AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=SdTransactions.ReservationID) FROM SdTransactions AS SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID is not null and SdTransactions.DateEffective<=@Date";
                    if (pIncludeGuests) { sql += " AND ((SdTransactions.AccountID IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL))"; }
                    else { sql += " AND SdTransactions.AccountID IS NOT NULL"; }
                    sql += " AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ")";
                    sql += " GROUP BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,SdTransactions.DateEffective,SdTransactions.TransactionID HAVING (sum(SdTransactions.Amount) - (select SUM(amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date)) <> 0 ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID";
                }
                // Sixth, optional statement: retained-credit expense transactions with no counted
                // invoice link, summed per debtor and effective date.
                if (pIncludeRetainCredit)
                {
                    sql += " select SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID),(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID),sum(SdTransactions.Amount),DateEffective,(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)  AS Comments,(SELECT SdReservations.IsActive FROM SdReservations WHERE SdReservations.ReservationID=SdTransactions.ReservationID) FROM SdTransactions AS SdTransactions  WHERE SdTransactions.Cancel_TransactionID IS NULL";
                    if (pIncludeGuests) { sql += " AND ((SdTransactions.AccountID IS NOT NULL) OR (SdTransactions.ReservationID IS NOT NULL))"; }
                    else { sql += " AND SdTransactions.AccountID IS NOT NULL"; }
                    // The expense type ID of the retained-credit enum value is written into the
                    // SQL as an integer literal.
                    sql += " AND DateEffective<=@Date AND SdTransactions.ExpenseTypeID=" + (int)Enums.ExpenseTypeConsts.RetainedCredit + " AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND ((SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.InvoiceID in (select sdinvoices.invoiceid from sdinvoices where sdinvoices.iscancelled=" + Utils.SQLBoolean(false) + " and sdinvoices.issuedate<=@Date)) OR (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date)))";
                    sql += " GROUP BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,SdTransactions.DateEffective  HAVING SUM(SdTransactions.Amount) <> 0 ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID";
                }

                // One command carries the whole batch. The single @Date parameter serves every
                // statement, and CommandTimeout 0 removes the client-side time limit.
                con.Open();
                SqlCommand cmd = new SqlCommand(sql, con) { CommandTimeout = 0 };
                cmd.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDate;
                reader = cmd.ExecuteReader();

                // Reads the first result set. Later sets are read by the NextResult loop below
                // with an identical body.
                while (reader.Read())
                {
                    // The name is the account name when present, else the contact's full name,
                    // else "Unspecified".
                    debtor = new DebtorAgeing
                    {
                        accountID = Utils.SQLGetId(reader, 0),
                        reservationID = Utils.SQLGetId(reader, 1),
                        contactID = Utils.SQLGetId(reader, 2),
                        debtorName = reader.IsDBNull(3) ? reader.IsDBNull(4) ? "Unspecified" : reader.GetString(4) : reader.GetString(3)
                    };
                    // A null amount counts as 0. A null date becomes DateTime.MinValue, which is
                    // earlier than any cutoff minus four months, so its amount lands in days120.
                    decimal amount = reader.IsDBNull(5) ? 0 : reader.GetDecimal(5);
                    DateTime date = reader.IsDBNull(6) ? DateTime.MinValue : reader.GetDateTime(6);
                    debtor.comments = Utils.SQLGetString(reader, 7);

		    // A reservation whose IsActive is false gets " (Cancelled)" added to the name. A null
		    // flag counts as active, and a name that already contains the marker is not marked
		    // again.
		    if(!debtor.debtorName.Contains("(Cancelled)"))
                    {
                        if (!(reader.IsDBNull(8) ? true : reader.GetBoolean(8))) { debtor.debtorName += " (Cancelled)"; }
                    }

                    // The full amount goes to the balance and to exactly one bucket, tested from
                    // oldest to newest. For example, a row dated 100 days before the cutoff is
                    // later than four months back but not later than three months back, so it goes
                    // to days90. A row dated 45 days back goes to days30.
                    debtor.balance += amount;
                    if (date <= pDate.AddMonths(-4)) { debtor.days120 += amount; }
                    else if (date <= pDate.AddMonths(-3)) { debtor.days90 += amount; }
                    else if (date <= pDate.AddMonths(-2)) { debtor.days60 += amount; }
                    else if (date <= pDate.AddMonths(-1)) { debtor.days30 += amount; }
                    else { debtor.current += amount; }

                    // Linear search for an existing entry with the same debtor key. Each row scans
                    // the whole list, so the cost grows with rows times debtors.
                    found = false;
                    for (int x = 0; x < debtors.Count; x++)
                    {
                        newDebtor = debtors[x];
                        // A row with an account ID above zero matches any entry with the same
                        // account, whatever its reservation or contact. A row without one matches
                        // only another account-less entry with the same reservation above zero and
                        // the same contact. A row with neither ID above zero never merges and is
                        // always added as a new entry.
                        if ((debtor.accountID > 0 && newDebtor.accountID == debtor.accountID) || (debtor.accountID <= 0 && newDebtor.accountID <= 0 && debtor.reservationID > 0 && newDebtor.reservationID == debtor.reservationID && newDebtor.contactID == debtor.contactID))
                        {
                            found = true;
                            // Only the amounts are added. The existing entry keeps its own name,
                            // comments and cancelled marker, and the current row's values are
                            // discarded.
                            newDebtor.balance += debtor.balance;
                            newDebtor.days120 += debtor.days120;
                            newDebtor.days90 += debtor.days90;
                            newDebtor.days60 += debtor.days60;
                            newDebtor.days30 += debtor.days30;
                            newDebtor.current += debtor.current;
                            // Stores the updated totals back in the list at the same index.
                            debtors[x] = newDebtor;
                            break;
                        }
                    }
                    // The first row seen for a key creates its entry. The order of the result sets
                    // therefore decides whose name and comments are kept.
                    if (!found) { debtors.Add(debtor); }
                }
                // Each further statement in the batch produces its own result set. NextResult
                // moves to it, and the body below repeats the handling of the first set.
                while (reader.NextResult())
                {
                    while (reader.Read())
                    {
                        debtor = new DebtorAgeing
                        {
                            accountID = Utils.SQLGetId(reader, 0),
                            reservationID = Utils.SQLGetId(reader, 1),
                            contactID = Utils.SQLGetId(reader, 2),
                            debtorName = reader.IsDBNull(3) ? reader.IsDBNull(4) ? "Unspecified" : reader.GetString(4) : reader.GetString(3)
                        };
                        decimal amount = reader.IsDBNull(5) ? 0 : reader.GetDecimal(5);
                        DateTime date = reader.IsDBNull(6) ? DateTime.MinValue : reader.GetDateTime(6);
                        debtor.comments = Utils.SQLGetString(reader, 7);

                        if(!debtor.debtorName.Contains("(Cancelled)"))
                        {
                            if (!(reader.IsDBNull(8) ? true : reader.GetBoolean(8))) { debtor.debtorName += " (Cancelled)"; }
                        }

                        debtor.balance += amount;
                        if (date <= pDate.AddMonths(-4)) { debtor.days120 += amount; }
                        else if (date <= pDate.AddMonths(-3)) { debtor.days90 += amount; }
                        else if (date <= pDate.AddMonths(-2)) { debtor.days60 += amount; }
                        else if (date <= pDate.AddMonths(-1)) { debtor.days30 += amount; }
                        else { debtor.current += amount; }

                        found = false;
                        for (int x = 0; x < debtors.Count; x++)
                        {
                            newDebtor = debtors[x];
                            if ((debtor.accountID > 0 && newDebtor.accountID == debtor.accountID) || (debtor.accountID <= 0 && newDebtor.accountID <= 0 && debtor.reservationID > 0 && newDebtor.reservationID == debtor.reservationID && newDebtor.contactID == debtor.contactID))
                            {
                                found = true;
                                newDebtor.balance += debtor.balance;
                                newDebtor.days120 += debtor.days120;
                                newDebtor.days90 += debtor.days90;
                                newDebtor.days60 += debtor.days60;
                                newDebtor.days30 += debtor.days30;
                                newDebtor.current += debtor.current;
                                debtors[x] = newDebtor;
                                break;
                            }
                        }
                        if (!found) { debtors.Add(debtor); }
                    }
                }
                // Reached only after every result set is consumed.
                reader.Close();
                con.Close();

            }
            catch (Exception err)
            {
                // Closes the connection before wrapping the error, so a failed load does not leave
                // it open.
                con.Close();
                throw new Exception("Could not load ageing", err);
            }

            // Drops debtors whose amounts across all sets net to zero, even if their individual
            // buckets do not. For example, 50 in days120 and -50 in current give a balance of 0,
            // so the entry is dropped.
            return debtors.Where(D => D.balance != 0).ToList();
        }

        /// <summary>
        /// Lists reservation balances for one account. The first query gives per-reservation totals
        /// of transactions with no invoice link. The second gives the amounts left over on partly
        /// allocated transactions. pCustomChecked switches from "up to now" to the window from
        /// pStartDate to pEndDate. pStartDate is ignored when pCustomChecked is false.
        /// </summary>
        public static List<DebtorUninvoicedReservations> LoadDebtorUnInvoiced(int pAccountID, DateTime pStartDate, DateTime pEndDate, bool pCustomChecked)
        {
            string sql;
            string Amount = "";
            SqlCommand cmd;
            SqlDataReader reader;
            SqlConnection con = Utils.newConnection();
            List<DebtorUninvoicedReservations> LOReservations = new List<DebtorUninvoicedReservations>();
            DebtorUninvoicedReservations Resv = new DebtorUninvoicedReservations();
            //Build Sql

            Amount = "SELECT SUM(Amount) AS Expr1 FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND AccountID IS NOT NULL AND AccountID=" + pAccountID.ToString() + " AND ReservationID IS NOT NULL AND AccountID=SdTransactions_1.AccountID AND ReservationID=SdTransactions_1.ReservationID AND TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (ExpenseTypeID IS NULL OR (ExpenseTypeID IS NOT NULL AND ExpenseTypeID<>" + 2.ToString() + " AND ExpenseTypeID<>" + 6.ToString() + "))";
            // One row per reservation that has an active reservation record, at least one
            // uninvoiced transaction of the allowed types, a nonzero total across all its
            // transactions, and a departure on or before @EndDate. The contact name comes from the
            // reservation's contact, not from the transaction's. Null name parts become empty
            // text.
            sql = "SELECT SdTransactions_1.ReservationID,(SELECT isnull(Firstname,'') + ' ' + isnull(Lastname,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = (SELECT ContactID FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)),(" + Amount + ") AS Balance FROM SdTransactions AS SdTransactions_1 WHERE (SdTransactions_1.Cancel_TransactionID IS NULL) AND ((SELECT IsActive FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID) = " + Utils.SQLBoolean(true) + ") AND (SdTransactions_1.AccountID IS NOT NULL) AND SdTransactions_1.AccountID=" + pAccountID.ToString() + " AND (SdTransactions_1.ReservationID IS NOT NULL) AND (SdTransactions_1.ExpenseTypeID IS NULL OR (SdTransactions_1.ExpenseTypeID IS NOT NULL AND SdTransactions_1.ExpenseTypeID<>" + 2.ToString() + " AND SdTransactions_1.ExpenseTypeID<>" + 6.ToString() + ")) AND SdTransactions_1.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND ((SELECT SUM(Amount) AS Expr1 FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND AccountID IS NOT NULL AND SdTransactions_1.AccountID=" + pAccountID.ToString() + " AND ReservationID IS NOT NULL AND AccountID=SdTransactions_1.AccountID AND ReservationID=SdTransactions_1.ReservationID) <> 0) AND ((SELECT DateDepart FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID) <= @EndDate)";
            // With a custom range, departures must also fall after @StartDate. Both bounds are
            // truncated to midnight, so the window is after start midnight and up to end midnight.
            if (pCustomChecked) { sql += " AND ((SELECT DateDepart FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID) > @StartDate)"; }
            // Grouping by account and reservation collapses the many qualifying transactions of a
            // reservation into a single row.
            sql += " GROUP BY SdTransactions_1.AccountID, SdTransactions_1.ReservationID ORDER BY SdTransactions_1.AccountID, SdTransactions_1.ReservationID";

            //Query
            con.Open();
            cmd = new SqlCommand(sql, con);
            // The parameters must match the SQL built above. @StartDate is added only in the
            // custom case, because it is referenced only then.
            if (pCustomChecked)
            {
                cmd.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pStartDate.Date;
                cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pEndDate.Date;
            }
            else
            { cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = DateTime.Now; }

            reader = cmd.ExecuteReader();
            // Fills the result from the first query, in account and reservation order.
            while (reader.Read())
            {
                Resv.ResID = Utils.SQLGetId(reader, 0);
                Resv.DebtorName = Utils.SQLGetString(reader, 1);
                Resv.Balance = Utils.SQLGetDecimal(reader, 2);
                LOReservations.Add(Resv);
            }
            // The connection is closed here and reopened for the second query.
            reader.Close();
            con.Close();

            // Second query: reservation transactions on this account with allocated invoice links.
            // Each row gives the transaction total minus its allocated amounts, so a payment of
            // 500 with 300 allocated yields 200. The name comes from the transaction's contact.
            sql = " select SdTransactions.ReservationID,(SELECT isnull(Firstname,'') + ' ' + isnull(Lastname,'') FROM  " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID),sum(SdTransactions.Amount) - (select SUM(SxInvoiceTransaction.amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ") FROM SdTransactions AS SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NULL";
            // With a custom range, transactions must be effective after the start bound.
            if (pCustomChecked) { sql += " AND DateEffective>@StartDate"; }
            // Admits payments and expenses other than types 2 and 6 that are effective by
            // @EndDate, on an account whose IsActive flag is true. Grouping by TransactionID gives
            // one row per transaction, and rows with nothing left unallocated are dropped.
            sql += " AND DateEffective<=@EndDate AND (PaymentTypeID IS NOT NULL OR (ExpenseTypeID IS NOT NULL AND ExpenseTypeID<>" + 2.ToString() + " AND ExpenseTypeID<>" + 6.ToString() + ")) AND SdTransactions.ReservationID IS NOT NULL AND SdTransactions.AccountID=" + pAccountID.ToString() + " AND ((SELECT IsActive FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdTransactions.AccountID) = " + Utils.SQLBoolean(true) + ") AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ") GROUP BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID,SdTransactions.DateEffective,SdTransactions.TransactionID HAVING (sum(SdTransactions.Amount) - (select SUM(amount) from SxInvoiceTransaction where SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID and SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " and SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ")) <> 0 ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID";

            con.Open();
            cmd = new SqlCommand(sql, con);
            // Same parameter rules as the first query: @StartDate only for a custom range, and the
            // current time otherwise.
            if (pCustomChecked)
            {
                cmd.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pStartDate.Date;
                cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pEndDate.Date;
            }
            else
            { cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = DateTime.Now; }

            reader = cmd.ExecuteReader();
            // These rows are appended after those of the first query, so the list holds the
            // uninvoiced reservation totals first and then the per-transaction remainders.
            while (reader.Read())
            {
                Resv.ResID = Utils.SQLGetId(reader, 0);
                Resv.DebtorName = Utils.SQLGetString(reader, 1);
                Resv.Balance = Utils.SQLGetDecimal(reader, 2);
                LOReservations.Add(Resv);
            }
            reader.Close();
            con.Close();

            // The list is returned without merging, so one reservation can appear in both parts.
            return LOReservations;
        }
    }
}
