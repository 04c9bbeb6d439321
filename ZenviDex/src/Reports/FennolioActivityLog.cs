/*
 * Builds the grid's query, limited to the chosen dates when asked, and turns a double-click on a
 * row into one of three static events. The event is chosen by the row's Category and receives its
 * Tag. Because the events are static, a handler attached once serves every open log.
 */
using System;
using System.Windows.Forms;

namespace ZenviDex
{
    /// <summary>
    /// The activity log (SdActivities): who did what and when. Double-clicking an entry hands its
    /// reservation, transaction or conference on to the main window through the static events.
    /// </summary>
    public class FennolioActivityLog : ReportGridForm
    {
        public delegate void openRes(int pReservationID);
        /// <summary>
        /// Each event fires only when something has subscribed, and each receives the row's Tag as
        /// its one int.
        /// </summary>
        public static event openRes openResFunc;
        public delegate void openTrans(int pReservationID);
        public static event openTrans openTransFunc;
        public delegate void openConf(int pReservationID);
        public static event openConf openConfFunc;

        // Category numbers of SdActivities (Enums.ActivityCategory).
        private const int CategoryReservation = 1;
        private const int CategoryTransaction = 3;
        private const int CategoryConference = 7;

        private bool mSearchDates;

        public FennolioActivityLog(bool pSearchDates) : base("Activity Log")
        {
            mSearchDates = pSearchDates;
            ReportDataGridView.CellDoubleClick += new DataGridViewCellEventHandler(ReportDataGridView_CellDoubleClick);
        }

        protected override string GetSql()
        {
            // The date filter with @StartDate and @EndDate is added only when mSearchDates was
            // true at construction. The newest entries come first.
            return "SELECT A.ActionDate," + UserName("A.UserID") + " AS UserName,A.Category,A.Tag,A.Description FROM SdActivities A (NOLOCK)" +
                (mSearchDates ? " WHERE A.ActionDate >= @StartDate AND A.ActionDate <= @EndDate" : "") + " ORDER BY A.ActionDate DESC";
        }

        private void ReportDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click on the header row gives RowIndex -1.
            if (e.RowIndex < 0)
                return;

            DataGridViewRow row = ReportDataGridView.Rows[e.RowIndex];
            // The cells are found by the column names Tag and Category, so the query must keep
            // those names. Null values are skipped because Convert.ToInt32 throws on DBNull.
            if (row.Cells["Tag"].Value == DBNull.Value || row.Cells["Category"].Value == DBNull.Value)
                return;

            int tag = Convert.ToInt32(row.Cells["Tag"].Value);
            // For example, Category 3 with Tag 1502 calls openTransFunc(1502). Any other category,
            // such as 2, does nothing.
            switch (Convert.ToInt32(row.Cells["Category"].Value))
            {
                case CategoryReservation:
                    if (openResFunc != null) openResFunc(tag);
                    break;
                case CategoryTransaction:
                    if (openTransFunc != null) openTransFunc(tag);
                    break;
                case CategoryConference:
                    if (openConfFunc != null) openConfFunc(tag);
                    break;
            }
        }
    }
}
