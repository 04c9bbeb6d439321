/*
 * Shows one row of figures for the single day chosen in the start date box. GetRecords passes that
 * day and the next to Analysis, which builds the row from four subqueries in one query.
 * SuhMonthEndAnalysis also calls the static Analysis, for a whole month. Run Day End draws the
 * next number from a sequence, closes the day under it, and reloads the figures.
 */
using System;
using System.Data;
using JalvaVel;
using ShCMS;
using static JalvaVel.LordaliaWCF.Enums;

namespace SuAccounting
{
    /// <summary>
    /// The arrivals, departures, guests in house and revenue of the chosen day; Run Day End closes
    /// the day end up to the end of that day under the next day-end number.
    /// </summary>
    public partial class SuhDayEndAnalysis : RecordsForm
    {
        public delegate void OpenSuhAllResersFunc();
        public static event OpenSuhAllResersFunc callerOpenSuhAllResersFunc;

        public SuhDayEndAnalysis() : base("Day End Analysis", "", true)
        {
            // Only StartDate is read, so the end picker is hidden and the period is always one
            // day.
            EndDateTimePicker.Visible = false;
            InitializeComponent();
        }

        protected override DataTable GetRecords()
        {
            // The range is half-open: a StartDate of 5 March 00:00 covers 5 March 00:00 up to, but
            // not including, 6 March 00:00.
            return Analysis(StartDate, StartDate.AddDays(1));
        }

        /// <summary>The figures of the period from pStart up to (not including) pEnd.</summary>
        public static DataTable Analysis(DateTime pStart, DateTime pEnd)
        {
            // Arrivals and departures count active reservations by date. InHouse ignores the dates
            // and counts the current in-house status. Revenue sums uncancelled transactions that
            // are neither payments nor expenses, and it is NULL, not 0, when no rows match.
            return Query("SELECT (SELECT COUNT(*) FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.DateArrival>=@StartDate AND R.DateArrival<@EndDate) AS Arrivals," +
                "(SELECT COUNT(*) FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.DateDepart>=@StartDate AND R.DateDepart<@EndDate) AS Departures," +
                "(SELECT COUNT(*) FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.ReservationStatusID=@InHouse) AS InHouse," +
                "(SELECT SUM(T.Amount) FROM SdTransactions T (NOLOCK) WHERE T.VenueID=@VenueID AND T.Cancel_TransactionID IS NULL AND T.PaymentTypeID IS NULL AND T.ExpenseTypeID IS NULL" +
                " AND T.DateEffective>=@StartDate AND T.DateEffective<@EndDate) AS Revenue",
                "@Yes", true, "@InHouse", (int)ReservationStatusConsts.InHouse, "@StartDate", pStart, "@EndDate", pEnd);
        }

        private void AllReservationsButton_Click(object sender, EventArgs e)
        {
            if (callerOpenSuhAllResersFunc != null)
                callerOpenSuhAllResersFunc();
        }

        private void RunDayEndButton_Click(object sender, EventArgs e)
        {
            RunAndReload(delegate
            {
                int lReconID = SdlDB.DBServer.GetnextValueSequence("SdSalesRecon");
                // The cut-off is the last whole second of the day: a StartDate of 5 March 00:00
                // gives 5 March 23:59:59.
                SdlDB.DBServer.UpdateDayEndID(lReconID, IncludeAccommCheckBox.Checked, StartDate.AddDays(1).AddSeconds(-1), SdlCache.ActiveUserID, ClosingStockCheckBox.Checked);
            });
        }
    }
}
