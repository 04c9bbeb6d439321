using System;
using System.Data;
using System.Windows.Forms;
using JalvaVel;
using static JalvaVel.LordaliaWCF.Enums;

namespace ShCMS
{
    /// <summary>Every active reservation.</summary>
    public class SuhAllReservations : RecordsForm
    {
        public enum FormType
        {
            All
        }

        public SuhAllReservations(FormType pType) : base("All Reservations", "Folio", false)
        {
        }

        protected override DataTable GetRecords()
        {
            return Query("SELECT " + ReservationColumns + ",R.ReservationStatusID AS Status FROM SdReservations R (NOLOCK) WHERE R.IsActive=@Yes ORDER BY R.DateArrival DESC", "@Yes", true);
        }

        protected override void OpenRecord(int pID)
        {
            SdlDB.OpenResForm(new ShSkins.SuhReserSkin1(pID, Text), pID);
        }
    }

    /// <summary>Reservations of a status, latest first; a double-click hands the folio to the main window.</summary>
    public class ReservationsByStatusForm : RecordsForm
    {
        private readonly string mWhere;
        private readonly object[] mParams;

        protected ReservationsByStatusForm(string pTitle, string pWhere, params object[] pParams) : base(pTitle, "Folio", false)
        {
            mWhere = pWhere;
            mParams = pParams;
        }

        protected override DataTable GetRecords()
        {
            return Query("SELECT " + ReservationColumns + "," + ReservationTotal + " AS Total FROM SdReservations R (NOLOCK) WHERE R.IsActive=@Yes AND " + mWhere + " ORDER BY R.DateDepart DESC",
                mParams);
        }
    }

    /// <summary>The reservations that have checked out.</summary>
    public class FennolioReservationHistory : ReservationsByStatusForm
    {
        public delegate void doubleClickFunc(int pReservationID);
        public static event doubleClickFunc callerClickFunc;

        public FennolioReservationHistory()
            : base("Reservation History", "R.ReservationStatusID=@Status", "@Yes", true, "@Status", (int)ReservationStatusConsts.CheckedOut)
        {
        }

        protected override void OpenRecord(int pID)
        {
            if (callerClickFunc != null)
                callerClickFunc(pID);
        }
    }

    /// <summary>The reservations the online channels sent that have not been checked yet.</summary>
    public class SuhOnlineReservations : ReservationsByStatusForm
    {
        public delegate void doubleClickFunc(int pReservationID);
        public static event doubleClickFunc callerClickFunc;

        public SuhOnlineReservations()
            : base("Online Reservations", "R.WebResNumber IS NOT NULL AND R.IntChecked=@No", "@Yes", true, "@No", false)
        {
        }

        protected override void OpenRecord(int pID)
        {
            if (callerClickFunc != null)
                callerClickFunc(pID);
        }
    }

    /// <summary>The setup (lookup) tables; Reload has the main window read them into its cache again.</summary>
    public class FennolioTablesSetup : RecordsForm
    {
        public delegate void refreshCacheFunc();
        public static event refreshCacheFunc refreshCache;

        private static readonly string[] mTables = { "SdlReservationTypes", "SdlReservationStatuses", "SdlReferals", "SdlTitles", "SdlMarketCategories", "SdlPaymentTypes", "SdlExpenseTypes" };
        private readonly ComboBox mTableComboBox = new ComboBox();

        public FennolioTablesSetup() : base("Tables Setup", "", false)
        {
            mTableComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            mTableComboBox.Items.AddRange(mTables);
            mTableComboBox.SelectedIndex = 0;
            mTableComboBox.SelectedIndexChanged += delegate { LoadRecords(); };
            ButtonPanel.Controls.Add(mTableComboBox);
            AddButton("Reload", delegate { if (refreshCache != null) refreshCache(); });
        }

        protected override DataTable GetRecords()
        {
            return Query("SELECT * FROM " + mTables[mTableComboBox.SelectedIndex]);
        }
    }

    /// <summary>
    /// The notes still to be reminded of, by due date, or those of a reservation or a quote that
    /// the main window finds; a double-click opens what the note belongs to.
    /// </summary>
    public class FennolioNoteForm : RecordsForm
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
            AddButton("All", delegate { showNotes("N.Reminded=@No", -1); });
            AddButton("Reservation...", delegate { if (getReservationIDFromSearch != null) showNotes("N.ReservationID=@ID", getReservationIDFromSearch()); });
            AddButton("Quote...", delegate { if (openQuotesForm != null) showNotes("N.QuoteID=@ID", openQuotesForm(true)); });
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
            return Query("SELECT N.NoteID,N.DueDate,N.Description,N.ReservationID,N.QuoteID,N.AccountID," + AccountName("N.AccountID") + " AS Account FROM SdNotes N (NOLOCK) WHERE " +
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
    }
}
