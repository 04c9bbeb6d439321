using System;
using System.Data;
using JalvaVel;
using ShCMS;

namespace SuAccounting
{
    /// <summary>
    /// The arrivals, departures and revenue of the month of the chosen day; Run Month End closes
    /// that month, up to the end of its last day, under the next month-end number.
    /// </summary>
    public partial class SuhMonthEndAnalysis : RecordsForm
    {
        public delegate void OpenSuhAllReservationsFunc();
        public static event OpenSuhAllReservationsFunc callerOpenSuhAllReservationsFunc;

        public SuhMonthEndAnalysis() : base("Month End Analysis", "", true)
        {
            EndDateTimePicker.Visible = false;
            InitializeComponent();
        }

        private DateTime Month
        {
            get { return new DateTime(StartDate.Year, StartDate.Month, 1); }
        }

        protected override DataTable GetRecords()
        {
            return SuhDayEndAnalysis.Analysis(Month, Month.AddMonths(1));
        }

        private void AllReservationsButton_Click(object sender, EventArgs e)
        {
            if (callerOpenSuhAllReservationsFunc != null)
                callerOpenSuhAllReservationsFunc();
        }

        private void RunMonthEndButton_Click(object sender, EventArgs e)
        {
            RunAndReload(delegate
            {
                int lMonthEndID = SdlDB.DBServer.GetnextValueSequence("SdlMonthEnds");
                SdlDB.DBServer.UpdateMonthEndID(lMonthEndID, Month.AddMonths(1).AddSeconds(-1), SdlCache.ActiveUser);
            });
        }
    }
}
