/*
 * Builds the SQL text for debtor and ageing reports over SdTransactions, SxInvoiceTransaction and
 * SdInvoices, and totals allocated payments for an account or reservation. Each private builder
 * returns a grouped SELECT with the same fourteen-column layout: AccountID, ReservationID,
 * ContactID (or NULL), account name, contact name, group name, arrival date, account comment,
 * reservation remarks, Balance, AccountTypeID, InvoiceIDs, ReservationIDs and ContactInfo. The
 * builders differ only in which transactions they pick and how Balance is summed. Two helper
 * fragments supply the comma-joined InvoiceIDs and ReservationIDs columns. Date limits come in as
 * @Date1 and, for ageing bands other than balance and days120, @Date2, so the command that runs
 * the text must bind whichever of these the text contains.
 */
namespace BelraBex
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using SBase;

    public partial class SdhDebtor
    {
        /// <summary>
        /// Builds one row per account and reservation pair whose transactions are linked to a
        /// non-cancelled, allocated invoice entry. The third column is a literal NULL, because the
        /// grouping has no contact. The contact name is looked up through the reservation's own
        /// ContactID.
        /// </summary>
        private static string guestDebtorsAllocationsSQL(Enums.totAgeing pAgeing, int pAccountID)
        {
            var strQuery = "";
            var strAccountExt = "";

            // This first version of the filter is unqualified, so inside the Balance subquery it
            // resolves to the inner SdTransactions row.
            if (pAccountID > 0)
                strAccountExt = " AND AccountID = " + pAccountID + " ";

            // Correlated subquery: sums every matching transaction for the outer row's AccountID
            // and ReservationID. Its upper date bound is inclusive (<=), while the other builders
            // here use a strict <.
            strQuery = "SELECT SUM(Amount)" +
                " AS Expr1 FROM SdTransactions" +
                " WHERE Cancel_TransactionID IS NULL" +
                " AND AccountID IS NOT NULL" + strAccountExt +
                " AND ReservationID IS NOT NULL" +
                " AND AccountID=SdTransactions_1.AccountID" +
                " AND ReservationID=SdTransactions_1.ReservationID" +
                " AND TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction" +
                                    " WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) +
                                    " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ")" +
                " AND BankDate<=@Date1";

            // For balance and days120 the range has only the upper limit (everything up to
            // @Date1). Any other band adds the exclusive lower limit @Date2, which the caller must
            // then bind.
            if (pAgeing != Enums.totAgeing.balance && pAgeing != Enums.totAgeing.days120)
                strQuery += " AND BankDate>@Date2";

            // Reassigned to the alias-qualified form for the outer WHERE clause; the unqualified
            // text has already been copied into strQuery above.
            if (pAccountID > 0)
                strAccountExt = " AND SdTransactions_1.AccountID = " + pAccountID + " ";

            // The outer query has no date filter; only Balance does. A pair whose transactions all
            // fall outside the window is still returned, with a NULL Balance. Each helper fragment
            // starts with its own comma, so no comma is written before InvoiceIDs or
            // ReservationIDs.
            return "SELECT SdTransactions_1.AccountID,SdTransactions_1.ReservationID,NULL," +
                 "(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions_1.AccountID)," +
                 "(SELECT Firstname + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = " +
                 "(SELECT ContactID FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID))," +
                 "(SELECT GroupName FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)," +
                 "(SELECT DateArrival FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)," +
                 "(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions_1.AccountID)," +
                 "(SELECT Remarks FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)," +
                 "(" + strQuery + ") AS Balance," +
                 "(SELECT AccountTypeID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions_1.AccountID)" +
                 getDebtorInvoicesSQLString("SdTransactions_1.AccountID", "NULL", "SdTransactions_1.ReservationID") + " AS InvoiceIDs" +
                 getDebtorReservationSQLString("SdTransactions_1.AccountID", "SdTransactions_1.ReservationID") + " AS ReservationIDs," +
                 "(CASE WHEN SdTransactions_1.AccountID IS NOT NULL THEN " +
                 "(SELECT TOP 1 (Firstname + ' ' + Lastname + ' - ' + TelNumberWork + ' / ' + TelNumberCell) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE AccountID = SdTransactions_1.AccountID) END) AS ContactInfo " +
                "FROM SdTransactions AS SdTransactions_1" +
                " WHERE (SdTransactions_1.Cancel_TransactionID IS NULL) AND (SdTransactions_1.AccountID IS NOT NULL)" + strAccountExt +
                " AND (SdTransactions_1.ReservationID IS NOT NULL)" +
                " AND SdTransactions_1.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction" +
                                                    " WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) +
                                                    " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ")" +
                " GROUP BY SdTransactions_1.AccountID, SdTransactions_1.ReservationID" +
                " ORDER BY SdTransactions_1.AccountID, SdTransactions_1.ReservationID";
        }

        /// <summary>
        /// Sums product and levy charges that are posted to an account and not tied to a
        /// reservation, grouped by account, reservation and contact. The date test uses
        /// DateEffective rather than BankDate.
        /// </summary>
        private static string chargesSQL(Enums.totAgeing pAgeing, int pAccountID)
        {
            var strQuery = "";
            var strAccountExt = "";

            // pAccountID is an int, so only digits are concatenated. Zero or a negative value
            // means every account.
            if (pAccountID > 0)
                strAccountExt = " AND SdTransactions.AccountID = " + pAccountID + " ";

            strQuery = "SELECT SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID," +
                "(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)," +
                "(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID)," +
                "(SELECT GroupName FROM SdReservations WHERE ReservationID = SdTransactions.ReservationID)," +
                "(SELECT DateArrival FROM SdReservations WHERE ReservationID = SdTransactions.ReservationID)," +
                "(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)," +
                "(SELECT Remarks FROM SdReservations WHERE ReservationID = SdTransactions.ReservationID)," +
                "(SUM(Amount)) AS Balance," +
                "(SELECT AccountTypeID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)" +
                getDebtorInvoicesSQLString("SdTransactions.AccountID", "SdTransactions.ContactID", "SdTransactions.ReservationID") + " AS InvoiceIDs" +
                getDebtorReservationSQLString("SdTransactions.AccountID", "SdTransactions.ReservationID") + " AS ReservationIDs," +
                "(CASE WHEN SdTransactions.AccountID IS NOT NULL THEN " +
                "(SELECT TOP 1 (Firstname + ' ' + Lastname + ' - ' + TelNumberWork + ' / ' + TelNumberCell) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE AccountID = SdTransactions.AccountID) END) AS ContactInfo " +
                "FROM SdTransactions AS SdTransactions" +
                " WHERE (SdTransactions.Cancel_TransactionID IS NULL) AND SdTransactions.AccountID IS NOT NULL" + strAccountExt +
                " AND SdTransactions.ReservationID IS NULL" +
                " AND DateEffective<@Date1";

            // Same band rule as the other builders: balance and days120 leave the range open
            // below, any other band needs @Date2 bound.
            if (pAgeing != Enums.totAgeing.balance && pAgeing != Enums.totAgeing.days120)
                strQuery += " AND DateEffective>@Date2";

            // Leaves out any transaction that has a non-cancelled invoice link, whatever its
            // IsAllocated flag. A charge already on an invoice is therefore never counted here.
            strQuery += " AND (SdTransactions.ProductID IS NOT NULL OR SdTransactions.LevyID IS NOT NULL)" +
                        " AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction" +
                                                                    " WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ")" +
                        " GROUP BY SdTransactions.AccountID, SdTransactions.ReservationID, SdTransactions.ContactID" +
                        " ORDER BY SdTransactions.AccountID, SdTransactions.ReservationID, SdTransactions.ContactID";

            return strQuery;
        }

        /// <summary>
        /// Sums account payments (PaymentTypeID set) with no reservation, filtered and banded by
        /// BankDate, grouped by account, reservation and contact.
        /// </summary>
        private static string paymentsSQL(Enums.totAgeing pAgeing, int pAccountID)
        {
            var strQuery = "";
            var strAccountExt = "";

            if (pAccountID > 0)
                strAccountExt = " AND SdTransactions.AccountID = " + pAccountID + " ";

            strQuery = "SELECT SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID," +
                "(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)," +
                "(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID)," +
                "(SELECT GroupName FROM SdReservations WHERE ReservationID = SdTransactions.ReservationID)," +
                "(SELECT DateArrival FROM SdReservations WHERE ReservationID = SdTransactions.ReservationID)," +
                "(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)," +
                "(SELECT Remarks FROM SdReservations WHERE ReservationID = SdTransactions.ReservationID)," +
                "(SUM(Amount)) AS Balance," +
                "(SELECT AccountTypeID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)" +
                getDebtorInvoicesSQLString("SdTransactions.AccountID", "SdTransactions.ContactID", "SdTransactions.ReservationID") + " AS InvoiceIDs" +
                getDebtorReservationSQLString("SdTransactions.AccountID", "SdTransactions.ReservationID") + " AS ReservationIDs," +
                "(CASE WHEN SdTransactions.AccountID IS NOT NULL THEN " +
                "(SELECT TOP 1 (Firstname + ' ' + Lastname + ' - ' + TelNumberWork + ' / ' + TelNumberCell) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE AccountID = SdTransactions.AccountID) END) AS ContactInfo" +
                " FROM SdTransactions AS SdTransactions" +
                " WHERE (SdTransactions.Cancel_TransactionID IS NULL) AND SdTransactions.AccountID IS NOT NULL" + strAccountExt +
                " AND SdTransactions.ReservationID IS NULL" +
                " AND BankDate<@Date1";

            if (pAgeing != Enums.totAgeing.balance && pAgeing != Enums.totAgeing.days120)
                strQuery += " AND BankDate>@Date2";

            // Only links that are both non-cancelled and not allocated exclude a payment. A
            // payment whose only links are allocated or cancelled is still summed here.
            strQuery += " AND SdTransactions.PaymentTypeID IS NOT NULL" +
                        " AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction" +
                                                                    " WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) +
                                                                    " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ")" +
                        " GROUP BY SdTransactions.AccountID, SdTransactions.ReservationID, SdTransactions.ContactID" +
                        " ORDER BY SdTransactions.AccountID, SdTransactions.ReservationID, SdTransactions.ContactID";

            return strQuery;
        }

        /// <summary>
        /// Same shape as paymentsSQL, but it picks expense transactions (ExpenseTypeID set) and
        /// filters by DateEffective instead of BankDate.
        /// </summary>
        private static string expensesSQL(Enums.totAgeing pAgeing, int pAccountID)
        {
            var strQuery = "";
            var strAccountExt = "";

            if (pAccountID > 0)
                strAccountExt = " AND SdTransactions.AccountID = " + pAccountID + " ";

            strQuery = "SELECT SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.ContactID," +
                "(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)," +
                "(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions.ContactID)," +
                "(SELECT GroupName FROM SdReservations WHERE ReservationID = SdTransactions.ReservationID)," +
                "(SELECT DateArrival FROM SdReservations WHERE ReservationID = SdTransactions.ReservationID)," +
                "(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)," +
                "(SELECT Remarks FROM SdReservations WHERE ReservationID = SdTransactions.ReservationID),(SUM(Amount)) AS Balance," +
                "(SELECT AccountTypeID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID)" +
                getDebtorInvoicesSQLString("SdTransactions.AccountID", "SdTransactions.ContactID", "SdTransactions.ReservationID") + " AS InvoiceIDs" +
                getDebtorReservationSQLString("SdTransactions.AccountID", "SdTransactions.ReservationID") + " AS ReservationIDs," +
                "(CASE WHEN SdTransactions.AccountID IS NOT NULL THEN " +
                "(SELECT TOP 1 (Firstname + ' ' + Lastname + ' - ' + TelNumberWork + ' / ' + TelNumberCell) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE AccountID = SdTransactions.AccountID) END) AS ContactInfo" +
                " FROM SdTransactions AS SdTransactions" +
                " WHERE (SdTransactions.Cancel_TransactionID IS NULL) AND SdTransactions.AccountID IS NOT NULL" + strAccountExt +
                " AND SdTransactions.ReservationID IS NULL" +
                " AND DateEffective<@Date1";

            if (pAgeing != Enums.totAgeing.balance && pAgeing != Enums.totAgeing.days120)
                strQuery += " AND DateEffective>@Date2";

            // As with payments, only a live, unallocated invoice link removes an expense from the
            // sum.
            strQuery += " AND SdTransactions.ExpenseTypeID IS NOT NULL" +
                        " AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction" +
                                                                    " WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) +
                                                                    " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ")" +
                        " GROUP BY SdTransactions.AccountID, SdTransactions.ReservationID, SdTransactions.ContactID" +
                        " ORDER BY SdTransactions.AccountID, SdTransactions.ReservationID, SdTransactions.ContactID";

            return strQuery;
        }

        /// <summary>
        /// Sums the SxInvoiceTransaction amounts of allocated payment or expense links. Each link
        /// joins its invoice and its source transaction. Rows are grouped by the invoice's account,
        /// reservation and contact rather than the transaction's.
        /// </summary>
        private static string allocationsSQL(Enums.totAgeing pAgeing, int pAccountID, int pResID)
        {
            var strQuery = "";
            var strAccountExt = "";

            // Example: pAccountID 0 and pResID 55 give "AND SdInvoices.AccountID IS NOT NULL" plus
            // a test that the paying account is the reservation's other, agent or agent2 account,
            // or is listed in SxReservationBillAccounts for reservation 55. pAccountID 7 gives
            // both invoice and transaction AccountID = 7.
            if (pAccountID <= 0)
            {
                strAccountExt = " AND SdInvoices.AccountID IS NOT NULL";
                if (pResID > 0)
                    strAccountExt += " AND (SdTransactions.AccountID = (SELECT other_accountid FROM sdreservations where reservationid = " + pResID + ") OR" +
                                          " SdTransactions.AccountID = (SELECT agent_accountid FROM sdreservations where reservationid = " + pResID + ") OR" +
                                          " SdTransactions.AccountID = (SELECT agent2_accountid FROM sdreservations where reservationid = " + pResID + ") OR" +
                                          " SdTransactions.AccountID in (select X.AccountID from SxReservationBillAccounts X where X.ReservationID = " + pResID + "))";
            }
            else
                strAccountExt = " AND SdInvoices.AccountID = " + pAccountID + " AND SdTransactions.AccountID = " + pAccountID;

            // Applies in both branches. It restricts invoices to the reservation, while the
            // transactions themselves must carry no ReservationID.
            if (pResID > 0)
                strAccountExt += " AND SdInvoices.ReservationID = " + pResID + " ";

            // Balance sums the link amounts, not SdTransactions.Amount, so only the portion
            // allocated to each invoice is counted.
            strQuery = "SELECT SdInvoices.AccountID,SdInvoices.ReservationID,SdInvoices.ContactID," +
                "(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdInvoices.AccountID)," +
                "(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdInvoices.ContactID)," +
                "(SELECT GroupName FROM SdReservations WHERE ReservationID = SdInvoices.ReservationID)," +
                "(SELECT DateArrival FROM SdReservations WHERE ReservationID = SdInvoices.ReservationID)," +
                "(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdInvoices.AccountID)," +
                "(SELECT Remarks FROM SdReservations WHERE ReservationID = SdInvoices.ReservationID),(SUM(SxInvoiceTransaction.Amount)) AS Balance," +
                "(SELECT AccountTypeID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdInvoices.AccountID)" +
                getDebtorInvoicesSQLString("SdInvoices.AccountID", "SdInvoices.ContactID", "SdInvoices.ReservationID") + " AS InvoiceIDs" +
                getDebtorReservationSQLString("SdInvoices.AccountID", "SdInvoices.ReservationID") + " AS ReservationIDs," +
                "(CASE WHEN SdInvoices.AccountID IS NOT NULL THEN " +
                "(SELECT TOP 1 (Firstname + ' ' + Lastname + ' - ' + TelNumberWork + ' / ' + TelNumberCell) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE AccountID = SdInvoices.AccountID) END) AS ContactInfo " +
                "FROM SxInvoiceTransaction INNER JOIN SdInvoices ON SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID" +
                " INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID" +
                " WHERE SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + strAccountExt +
                " AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) +
                " AND SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) +
                " AND SdTransactions.Cancel_TransactionID IS NULL" +
                " AND SdTransactions.ReservationID IS NULL" +
                " AND BankDate<@Date1";

            // GetDebtorAlloctions passes balance, so it needs only @Date1.
            if (pAgeing != Enums.totAgeing.balance && pAgeing != Enums.totAgeing.days120)
                strQuery += " AND BankDate>@Date2";

            // IsAllocated is unqualified here and resolves to whichever joined table has that
            // column.
            strQuery += " AND (SdTransactions.PaymentTypeID IS NOT NULL OR SdTransactions.ExpenseTypeID IS NOT NULL)" +
                        " AND IsAllocated=" + Utils.SQLBoolean(true) +
                        " GROUP BY SdInvoices.AccountID, SdInvoices.ReservationID, SdInvoices.ContactID" +
                        " ORDER BY SdInvoices.AccountID, SdInvoices.ReservationID, SdInvoices.ContactID";

            return strQuery;
        }

        /// <summary>
        /// Builds one row per reservation and contact for guest transactions (no account),
        /// excluding those linked to a live, unallocated invoice entry. pAgeAnalasys chooses
        /// between a pure departure-date window and a wider set of reservations to include.
        /// </summary>
        private static string guestDebtorsGuestsSQL(Enums.totAgeing pAgeing, bool pAgeAnalasys)
        {
            var strQuery = "";
            var strSubQuery = "";

            // Balance subquery matched on reservation and contact. It has no date filter, so it
            // totals all such guest transactions, while the dates below only decide which
            // reservations appear.
            strSubQuery = "SELECT SUM(Amount)" +
                " AS Expr1 FROM SdTransactions" +
                " WHERE Cancel_TransactionID IS NULL" +
                " AND AccountID IS NULL" +
                " AND ReservationID IS NOT NULL" +
                " AND ReservationID=SdTransactions_1.ReservationID" +
                " AND ContactID=SdTransactions_1.ContactID" +
                " AND TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction" +
                                        " WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) +
                                        " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ")";

            // The ContactInfo CASE is kept for the common layout. With AccountID always NULL here,
            // it yields NULL.
            strQuery = "SELECT SdTransactions_1.AccountID,SdTransactions_1.ReservationID,SdTransactions_1.ContactID," +
                "(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions_1.AccountID)," +
                "(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdTransactions_1.ContactID)," +
                "(SELECT GroupName FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)," +
                "(SELECT DateArrival FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)," +
                "(SELECT Comment FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions_1.AccountID)," +
                "(SELECT Remarks FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)," +
                "(" + strSubQuery + ") AS Balance," +
                "(SELECT AccountTypeID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions_1.AccountID)" +
                getDebtorInvoicesSQLString("SdTransactions_1.AccountID", "SdTransactions_1.ContactID", "SdTransactions_1.ReservationID") + " AS InvoiceIDs" +
                getDebtorReservationSQLString("SdTransactions_1.AccountID", "SdTransactions_1.ReservationID") + " AS ReservationIDs," +
                "(CASE WHEN SdTransactions_1.AccountID IS NOT NULL THEN " +
                "(SELECT TOP 1 (Firstname + ' ' + Lastname + ' - ' + TelNumberWork + ' / ' + TelNumberCell) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE AccountID = SdTransactions_1.AccountID) END) AS ContactInfo" +
                " FROM SdTransactions AS SdTransactions_1" +
                " WHERE (SdTransactions_1.Cancel_TransactionID IS NULL) AND (SdTransactions_1.AccountID IS NULL) AND (SdTransactions_1.ReservationID IS NOT NULL)" +
                " AND SdTransactions_1.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction" +
                                        " WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) +
                                        " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + ")";

            // Age analysis: the reservation's DateDepart must be before @Date1 and, for the
            // narrower bands, on or after @Date2 (inclusive, unlike the exclusive lower limits
            // elsewhere).
            if (pAgeAnalasys)
            {
                strQuery += " AND ((SELECT DateDepart FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)<@Date1";

                if (pAgeing != Enums.totAgeing.balance && pAgeing != Enums.totAgeing.days120)
                    strQuery += " AND (SELECT DateDepart FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)>=@Date2";

                strQuery += ")";
            }
            else
            {
                // Otherwise a row qualifies if any of three things holds: the reservation has a
                // non-cancelled guest invoice for the same contact, the reservation departed
                // within the date window, or its status is InHouse or CheckedOut.
                strQuery += " AND ((SdTransactions_1.ReservationID IN" +
                                 " (SELECT SdInvoices.ReservationID" +
                                 " FROM SdInvoices" +
                                 " WHERE SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) +
                                 " AND SdInvoices.ContactID = SdTransactions_1.ContactID" +
                                 " AND SdInvoices.AccountID IS NULL" +
                                 " AND SdInvoices.ReservationID IS NOT NULL";

                // Closes the invoice test and opens the departure-date alternative. The
                // parenthesis counts across these concatenations must stay matched for the OR
                // groups to nest correctly.
                strQuery += ")) OR (((SELECT DateDepart FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)<@Date1";

                if (pAgeing != Enums.totAgeing.balance && pAgeing != Enums.totAgeing.days120)
                    strQuery += " AND (SELECT DateDepart FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)>=@Date2";

                // Status codes are written in as their integer enum values, and the final
                // parentheses close the whole OR group opened above.
                strQuery += ") OR (((SELECT ReservationStatusID FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)=" + (int)Enums.ReservationStatus.InHouse + ") OR ((SELECT ReservationStatusID FROM SdReservations WHERE ReservationID = SdTransactions_1.ReservationID)=" + (int)Enums.ReservationStatus.CheckedOut + "))))";
            }

            strQuery += " GROUP BY SdTransactions_1.AccountID, SdTransactions_1.ReservationID, SdTransactions_1.ContactID" +
                        " ORDER BY SdTransactions_1.AccountID, SdTransactions_1.ReservationID, SdTransactions_1.ContactID";

            return strQuery;
        }

        /// <summary>
        /// Returns a scalar subquery text for embedding in a larger query. It sums allocated
        /// payment or expense links on non-cancelled account invoices whose ReservationID equals
        /// pReservationIDField, an SQL expression such as a column of the outer query.
        /// </summary>
        public static string GetDebtorAlloctionSQL(bool pDoDates, string pParam1, string pParam2, string pReservationIDField)
        {
            var strQuery = "";

            // ISNULL turns an empty match into 0 instead of NULL, so the embedded value can be
            // added to other amounts directly.
            strQuery = "SELECT isnull(SUM(SxInvoiceTransaction.Amount), 0) FROM SxInvoiceTransaction" +
                        " INNER JOIN SdInvoices ON SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID" +
                        " INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID" +
                        " WHERE SdInvoices.AccountID IS NOT NULL" +
                        " AND SdInvoices.AccountID IS NOT NULL" +
                        " AND SdInvoices.ReservationID IS NOT NULL" +
                        " AND SdInvoices.ReservationID=" + pReservationIDField +
                        " AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) +
                        " AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) +
                        " AND SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) +
                        " AND SdTransactions.Cancel_TransactionID IS NULL";

            // pParam1 and pParam2 are inserted verbatim as SQL expressions, for example parameter
            // names. Both bounds are inclusive.
            if (pDoDates)
                strQuery += " AND BankDate >= " + pParam1 + " AND BankDate <= " + pParam2;

            // Apart from conditions already set above, this block adds the payment or expense type
            // test, the allocated flag, and a requirement that the source transaction has no
            // ReservationID.
            strQuery += " AND (SdTransactions.PaymentTypeID IS NOT NULL OR SdTransactions.ExpenseTypeID IS NOT NULL)" +
                        " AND IsAllocated=" + Utils.SQLBoolean(true) +
                        " AND SdInvoices.AccountID IS NOT NULL" +
                        " AND SdInvoices.AccountID IS NOT NULL" +
                        " AND SdInvoices.ReservationID IS NOT NULL" +
                        " AND SdInvoices.ReservationID=" + pReservationIDField +
                        " AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) +
                        " AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) +
                        " AND SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) +
                        " AND SdTransactions.ReservationID IS NULL";

            return strQuery;
        }

        /// <summary>
        /// Returns a fragment that starts with a comma and builds one text column of invoice IDs
        /// joined by FOR XML PATH(''). Invoices 12 and 15 give "12,15,", with a trailing comma, and
        /// no invoices give NULL. The three arguments are SQL expressions, not values.
        /// </summary>
        private static string getDebtorInvoicesSQLString(string pAccountIDStr, string pContactIDStr, string pReservationIDStr)
        {
            var strQuery = "";

            // When there is an account, every non-cancelled invoice of that account is listed. For
            // guests, the nested CASEs pick between reservation and contact, reservation only,
            // contact only (invoices with no reservation), or, when both are NULL, every
            // non-cancelled guest invoice with no reservation.
            strQuery = ",(CASE WHEN " + pAccountIDStr + " IS NULL THEN (CASE WHEN " + pReservationIDStr + " IS NOT NULL AND " + pContactIDStr + " IS NOT NULL THEN (SELECT CAST(Inv.InvoiceID AS NVARCHAR) + ',' as [text()] " +
                                                            " FROM SdInvoices Inv WHERE Inv.IsCancelled = " + Utils.SQLBoolean(false) +
                                                            " AND Inv.AccountID IS NULL AND Inv.ReservationID = " + pReservationIDStr +
                                                            " AND Inv.ContactID = " + pContactIDStr + " FOR XML PATH('')) " +
                                                            "ELSE (CASE WHEN " + pReservationIDStr + " IS NOT NULL AND " + pContactIDStr + " IS NULL THEN (SELECT CAST(Inv.InvoiceID AS NVARCHAR) + ',' as [text()] " +
                                                            " FROM SdInvoices Inv WHERE  Inv.IsCancelled = " + Utils.SQLBoolean(false) +
                                                            " AND Inv.AccountID IS NULL AND Inv.ReservationID = " + pReservationIDStr +
                                                            " FOR XML PATH('')) " +
                                                            "ELSE (CASE WHEN " + pReservationIDStr + " IS NULL AND " + pContactIDStr + " IS NOT NULL THEN (SELECT CAST(Inv.InvoiceID AS NVARCHAR) + ',' as [text()] " +
                                                            " FROM SdInvoices Inv WHERE Inv.IsCancelled = " + Utils.SQLBoolean(false) +
                                                            " AND Inv.AccountID IS NULL AND Inv.ReservationID IS NULL " +
                                                            " AND Inv.ContactID = " + pContactIDStr + " FOR XML PATH('')) " +
                                                            "ELSE (SELECT CAST(Inv.InvoiceID AS NVARCHAR) + ',' as [text()] " +
                                                            " FROM SdInvoices Inv WHERE Inv.IsCancelled = " + Utils.SQLBoolean(false) +
                                                            " AND Inv.AccountID IS NULL AND Inv.ReservationID IS NULL FOR XML PATH('')) " +
                                                            "END) END) END) " +
                                                            "ELSE (SELECT CAST(Inv.InvoiceID AS NVARCHAR) + ',' as [text()] " +
                                                            " FROM SdInvoices Inv WHERE Inv.IsCancelled = " + Utils.SQLBoolean(false) +
                                                            " AND Inv.AccountID = " + pAccountIDStr + " FOR XML PATH('')) END)";

            return strQuery;
        }

        /// <summary>
        /// Returns a comma-led fragment listing reservation IDs with a trailing comma. A guest row
        /// gets just its own reservation, such as "55,". An account row gets every reservation
        /// whose agent or other account is that account.
        /// </summary>
        private static string getDebtorReservationSQLString(string pAccountIDStr, string pReservationIDStr)
        {
            var strQuery = "";

            // For a guest row with a NULL reservation, CAST(NULL) + ',' yields NULL under default
            // SQL Server concatenation.
            strQuery = ",(CASE WHEN " + pAccountIDStr + " IS NULL THEN (SELECT CAST(" + pReservationIDStr + " AS NVARCHAR) + ',' as [text()])" +
                                                            " ELSE (SELECT CAST(Res.ReservationID AS NVARCHAR) + ',' as [text()] " +
                                                            " FROM SdReservations Res WHERE ((Res.Agent_AccountID = " + pAccountIDStr +
                                                            ") OR (Res.Other_AccountID = " + pAccountIDStr + "))" +
                                                            "   FOR XML PATH('')) END)";

            return strQuery;
        }

        /// <summary>
        /// Passes -1 so allocationsSQL takes its no-account branch and selects through the
        /// reservation's linked accounts.
        /// </summary>
        public static decimal GetDebtorAlloctions(int pResID)
        {
            return GetDebtorAlloctions(-1, pResID);
        }
        /// <summary>
        /// Returns the total allocated to invoices for the given account and/or reservation up to
        /// the current time. With no matching rows the list stays empty and 0 is returned.
        /// </summary>
        public static decimal GetDebtorAlloctions(int pAccountID, int pResID)
        {
            SqlCommand SQLCommand;
            decimal d;
            List<Structs.DebtorAgeing> DebtorAgeing;
            d = 0;

            DebtorAgeing = new List<Structs.DebtorAgeing>();
            // The balance band leaves @Date2 out of the text, so binding only @Date1 is enough.
            SQLCommand = new SqlCommand(allocationsSQL(Enums.totAgeing.balance, pAccountID, pResID));
            SQLCommand.Parameters.Add("@Date1", SqlDbType.DateTime).Value = DateTime.Now;

            getdebtors(ref DebtorAgeing, SQLCommand, Enums.totAgeing.balance);

            // Adds up the balance of each entry in the list after getdebtors has been given it by
            // reference. Example: rows of 100.00 and 250.50 return 350.50.
            foreach (Structs.DebtorAgeing DA in DebtorAgeing)
                d += DA.balance;

            return d;
        }
    }
}
