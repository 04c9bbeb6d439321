/*
 * Four accounting grid windows on RecordsForm: debtor balances per reservation and account,
 * checked-out reservations with uninvoiced transactions, account-billed reservations departing in
 * a period, and account transactions in a period. None of them opens a record itself. Each
 * OpenRecord passes the folio to its own static event, and does nothing when no handler is
 * attached.
 */
using System;
using System.Data;
using JalvaVel;
using ShCMS;
using static JalvaVel.LordaliaWCF.Enums;

namespace SuAccounting
{
    /// <summary>The balances that reservations owe on debtor accounts (of one account, when given).</summary>
    public class SuhDebtorsLite : RecordsForm
    {
        public delegate void openConf(int pReservationID);
        public static event openConf openConfFunc;

        public SuhDebtorsLite() : base("Debtors", "Folio", false)
        {
        }

        protected override DataTable GetRecords()
        {
            return DebtorBalances(-1);
        }

        protected override void OpenRecord(int pID)
        {
            if (openConfFunc != null)
                openConfFunc(pID);
        }

        /// <summary>
        /// Sums the uncancelled transactions that carry both a reservation and an account, per
        /// folio and account, and keeps only non-zero sums. For example, +500 and -200 give 300,
        /// while +500 and -500 drop out. An account ID of 0 or less lists every account, as
        /// GetRecords does with -1.
        /// </summary>
        public static DataTable DebtorBalances(int pAccountID)
        {
            return Query("SELECT X.Folio," + AccountName("X.AccountID") + " AS Account,X.Balance FROM (SELECT T.ReservationID AS Folio,T.AccountID,SUM(T.Amount) AS Balance" +
                " FROM SdTransactions T (NOLOCK) WHERE T.VenueID=@VenueID AND T.AccountID IS NOT NULL AND T.ReservationID IS NOT NULL AND T.Cancel_TransactionID IS NULL" +
                (pAccountID > 0 ? " AND T.AccountID=@AccountID" : "") + " GROUP BY T.ReservationID,T.AccountID HAVING SUM(T.Amount)<>0) X ORDER BY Account,X.Folio", "@AccountID", pAccountID);
        }
    }

    /// <summary>Checked-out reservations with transactions that are on no live invoice.</summary>
    public class SuhUninvoiced : RecordsForm
    {
        public delegate void doubleClickFunc(int pReservationID);
        public static event doubleClickFunc callerClickFunc;

        public SuhUninvoiced() : base("Uninvoiced Reservations", "Folio", false)
        {
        }

        protected override DataTable GetRecords()
        {
            // Shared WHERE text: a live transaction of the reservation counts as uninvoiced when
            // no uncancelled invoice link holds it, so a cancelled invoice frees its transactions
            // again.
            const string lUninvoiced = "FROM SdTransactions T (NOLOCK) WHERE T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL AND NOT EXISTS" +
                " (SELECT SX.TransactionID FROM SxInvoiceTransaction SX WHERE SX.IsCancelled=@No AND SX.TransactionID=T.TransactionID)";
            // The EXISTS test also needs a line with no expense or payment type, so payments alone
            // never list a reservation, yet the Uninvoiced sum includes them. Only checked-out
            // reservations of the venue are searched.
            return Query("SELECT " + ReservationColumns + ",(SELECT SUM(T.Amount) " + lUninvoiced + ") AS Uninvoiced FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.ReservationStatusID=@Status AND EXISTS (SELECT T.TransactionID " +
                lUninvoiced + " AND T.ExpenseTypeID IS NULL AND T.PaymentTypeID IS NULL) ORDER BY R.DateDepart", "@No", false, "@Status", (int)ReservationStatusConsts.CheckedOut);
        }

        protected override void OpenRecord(int pID)
        {
            if (callerClickFunc != null)
                callerClickFunc(pID);
        }
    }

    /// <summary>The reservations billed to an account that depart in the chosen period, with their totals.</summary>
    public class SuhReservationDebtors : RecordsForm
    {
        public delegate void doubleClickFunc(int pReservationID);
        public static event doubleClickFunc callerClickFunc;

        public SuhReservationDebtors() : base("Reservation Debtors", "Folio", true)
        {
            // The period starts on the first of the current month; departures are kept from
            // StartDate up to, but not including, EndDate.
            StartDateTimePicker.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        }

        protected override DataTable GetRecords()
        {
            return Query("SELECT " + ReservationColumns + "," + ReservationTotal + " AS Total FROM SdReservations R (NOLOCK) WHERE R.Other_AccountID IS NOT NULL AND R.IsActive=@Yes AND R.VenueID=@VenueID" +
                " AND R.DateDepart>=@StartDate AND R.DateDepart<@EndDate ORDER BY R.DateDepart", "@Yes", true, "@StartDate", StartDate, "@EndDate", EndDate);
        }

        protected override void OpenRecord(int pID)
        {
            if (callerClickFunc != null)
                callerClickFunc(pID);
        }
    }

    /// <summary>The transactions put on accounts in the chosen period.</summary>
    public class SuhAccountTrack : RecordsForm
    {
        public delegate void doubleClickFunc(int pReservationID);
        public static event doubleClickFunc callerClickFunc;

        public SuhAccountTrack() : base("Account Track", "Folio", true)
        {
            // Same default start; transactions count by effective date within the same half-open
            // period.
            StartDateTimePicker.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        }

        protected override DataTable GetRecords()
        {
            // Folio, the key column named to the base, is the transaction's ReservationID here, so
            // a double-click passes a reservation rather than a transaction.
            return Query("SELECT T.ReservationID AS Folio,T.DateEffective," + AccountName("T.AccountID") + " AS Account,T.Comments,T.Amount FROM SdTransactions T (NOLOCK)" +
                " WHERE T.VenueID=@VenueID AND T.AccountID IS NOT NULL AND T.Cancel_TransactionID IS NULL AND T.DateEffective>=@StartDate AND T.DateEffective<@EndDate ORDER BY T.DateEffective",
                "@StartDate", StartDate, "@EndDate", EndDate);
        }

        protected override void OpenRecord(int pID)
        {
            if (callerClickFunc != null)
                callerClickFunc(pID);
        }
    }
}
