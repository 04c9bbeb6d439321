/*
 * Edits one quote header over a grid of its product lines, ordered by arrival date. LoadRecords
 * refreshes the grid, then loads the quote and fills the boxes. Save writes the boxes back and
 * treats a negative result from SaveQuote as failure. Booking looks up the folio of a converted
 * quote. If one is found, it raises evShowConfScreen with that folio; if not, it shows a message.
 */
using System;
using System.Data;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShCMS;

namespace ShSkins
{
    /// <summary>
    /// A quote: its group name, dates and remarks, saved through SaveQuote, over its rooms and
    /// venues; a quote made a booking shows that booking's conference screen.
    /// </summary>
    public partial class SuhQuote : RecordsForm
    {
        public delegate void ShowConfScreen(int pConfID);
        public static event ShowConfScreen evShowConfScreen;

        private readonly int mQuoteID;
        /// <summary>
        /// Set only by LoadRecords, so SaveButton_Click needs a load to have run first.
        /// </summary>
        private SdhQuote mQuote;

        public SuhQuote(int pQuoteID) : base("Quote " + pQuoteID, "QuoteProductID", false)
        {
            mQuoteID = pQuoteID;
            InitializeComponent();
        }

        protected override DataTable GetRecords()
        {
            // Children adds the three child columns: Child1=1, Child2=0 and Child3=2 give 3. Under
            // SQL rules, one NULL among them makes the sum NULL.
            return Query("SELECT QP.QuoteProductID," + ProductName("QP.ProductID") + " AS Product,QP.ArrivalDate AS Arrival,QP.DepartureDate AS Departure,QP.Adults," +
                "(QP.Child1+QP.Child2+QP.Child3) AS Children FROM SdQuoteProducts QP (NOLOCK) WHERE QP.QuoteID=@ID ORDER BY QP.ArrivalDate", "@ID", mQuoteID);
        }

        protected override void LoadRecords()
        {
            base.LoadRecords();
            // The quote is loaded after the grid, so each call replaces unsaved edits in the boxes
            // with the stored values.
            mQuote = SdlDB.DBServer.LoadQuote(mQuoteID, SdlDB.CurrentApp);
            GroupNameTextBox.Text = mQuote.GroupName;
            ArrivalDateTimePicker.Value = mQuote.DateArrival;
            DepartureDateTimePicker.Value = mQuote.DateDeparture;
            RemarksTextBox.Text = mQuote.Remarks;
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            mQuote.GroupName = GroupNameTextBox.Text;
            // .Date drops the time of day, so 5 March 14:30 is saved as 5 March 00:00.
            mQuote.DateArrival = ArrivalDateTimePicker.Value.Date;
            mQuote.DateDeparture = DepartureDateTimePicker.Value.Date;
            mQuote.Remarks = RemarksTextBox.Text;
            RunAndReload(delegate
            {
                // Only a negative return counts as failure; zero and positive results pass.
                if (SdlDB.DBServer.SaveQuote(mQuote, SdlCache.ActiveUserID) < 0)
                    throw new Exception("Could not save the quote !");
            });
        }

        private void BookingButton_Click(object sender, EventArgs e)
        {
            // The IsConverted filter means an unconverted quote returns no row.
            DataTable lTable = Query("SELECT Q.FolioNumber FROM SdQuotes Q (NOLOCK) WHERE Q.QuoteID=@ID AND Q.IsConverted=@Yes", "@ID", mQuoteID, "@Yes", true);
            // A null table or an empty result gives -1. The check below then treats any folio
            // under 1, including 0, as no booking yet.
            int lFolio = lTable == null || lTable.Rows.Count == 0 ? -1 : SdlDB.SQLGetId(lTable.Rows[0][0]);
            if (lFolio < 1)
                MessageBox.Show(this, "This quote has not been made a booking yet.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else if (evShowConfScreen != null)
                evShowConfScreen(lFolio);
        }
    }
}
