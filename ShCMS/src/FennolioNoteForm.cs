using System;
using System.Data;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace ShCMS
{
    /// <summary>
    /// The notes still to be reminded of, by due date, or those of a reservation or a quote that
    /// the main window finds; the chosen note's due date, text and reminded mark are saved through
    /// SaveNote, and a double-click opens what the note belongs to.
    /// </summary>
    public partial class FennolioNoteForm : RecordsForm
    {
        public delegate int GetReservationIDFromSearch();
        public static event GetReservationIDFromSearch getReservationIDFromSearch;
        public delegate void OpenResForm(int pResID);
        public static event OpenResForm openResForm;
        public delegate void OpenDebtorDetailForm(int pAccountID);
        public static event OpenDebtorDetailForm openDebtorDetailForm;
        public delegate int OpenQuotesForm(bool pAddNote);
        public static event OpenQuotesForm openQuotesForm;
        public delegate void OpenQuoteForm(int pQuoteID);
        public static event OpenQuoteForm openQuoteForm;

        private string mFilter = "N.Reminded=@No";
        private int mFilterID = -1;

        public FennolioNoteForm() : base("Notes", "NoteID", false)
        {
            InitializeComponent();
        }

        private void showNotes(string pFilter, int pID)
        {
            if (pFilter.Contains("@ID") && pID < 1)
                return;
            mFilter = pFilter;
            mFilterID = pID;
            LoadRecords();
        }

        protected override DataTable GetRecords()
        {
            return Query("SELECT N.NoteID,N.DueDate,N.Description,N.Reminded,N.ReservationID,N.QuoteID,N.AccountID," + AccountName("N.AccountID") + " AS Account FROM SdNotes N (NOLOCK) WHERE " +
                mFilter + " ORDER BY N.DueDate", "@No", false, "@ID", mFilterID);
        }

        protected override void OpenRecord(int pID)
        {
            DataRowView lRow = (DataRowView)RecordsGrid.CurrentRow.DataBoundItem;
            int lResID = SdlDB.SQLGetId(lRow["ReservationID"]);
            int lQuoteID = SdlDB.SQLGetId(lRow["QuoteID"]);
            int lAccountID = SdlDB.SQLGetId(lRow["AccountID"]);
            if (lResID > 0 && openResForm != null)
                openResForm(lResID);
            else if (lQuoteID > 0 && openQuoteForm != null)
                openQuoteForm(lQuoteID);
            else if (lAccountID > 0 && openDebtorDetailForm != null)
                openDebtorDetailForm(lAccountID);
        }

        private void AllButton_Click(object sender, EventArgs e)
        {
            showNotes("N.Reminded=@No", -1);
        }

        private void ReservationButton_Click(object sender, EventArgs e)
        {
            if (getReservationIDFromSearch != null)
                showNotes("N.ReservationID=@ID", getReservationIDFromSearch());
        }

        private void QuoteButton_Click(object sender, EventArgs e)
        {
            if (openQuotesForm != null)
                showNotes("N.QuoteID=@ID", openQuotesForm(true));
        }

        private void RecordsGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (RecordsGrid.CurrentRow == null)
                return;
            DataRowView lRow = (DataRowView)RecordsGrid.CurrentRow.DataBoundItem;
            DueDateTimePicker.Value = SdlDB.SQLGetDateTime(lRow["DueDate"]);
            DescriptionTextBox.Text = lRow["Description"].ToString();
            RemindedCheckBox.Checked = SdlDB.SQLGetBoolean(lRow["Reminded"]);
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (RecordsGrid.CurrentRow == null)
                return;
            RunAndReload(delegate
            {
                SdlNote lNote = SdlDB.DBServer.LoadNote(SdlDB.SQLGetId(RecordsGrid.CurrentRow.Cells["NoteID"].Value));
                lNote.DueDate = DueDateTimePicker.Value.Date;
                lNote.Description = DescriptionTextBox.Text;
                lNote.IsReminded = RemindedCheckBox.Checked;
                if (!SdlDB.DBServer.SaveNote(lNote, SdlCache.ActiveUserID))
                    throw new Exception("Could not save the note !");
            });
        }
    }
}
