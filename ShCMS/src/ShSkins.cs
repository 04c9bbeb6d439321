/*
 * Three grid windows built on RecordsForm: the live transactions of one reservation, a reservation
 * search and a quote list. Each overrides GetRecords with one parameterized Query. The search and
 * quote windows override OpenRecord to either close with the chosen ID as an OK dialog result or
 * open the record in a new window.
 */
using System;
using System.Data;
using System.Windows.Forms;
using JalvaVel;
using ShCMS;
using static JalvaVel.LordaliaWCF.Enums;

namespace ShSkins
{
    /// <summary>The uncancelled transactions of a reservation.</summary>
    public class SuhTransSkin1 : RecordsForm
    {
        private readonly int mReservationID;

        public SuhTransSkin1(int pReservationID) : base("Transactions of reservation " + pReservationID, "TransactionID", false)
        {
            mReservationID = pReservationID;
        }

        protected override DataTable GetRecords()
        {
            // Rows with a Cancel_TransactionID are left out, and the rest come in order of
            // effective date.
            return Query("SELECT T.TransactionID,T.DateEffective," + ProductName("T.ProductID") + " AS Product,T.Comments,T.Amount FROM SdTransactions T (NOLOCK)" +
                " WHERE T.ReservationID=@ID AND T.Cancel_TransactionID IS NULL ORDER BY T.DateEffective", "@ID", mReservationID);
        }
    }

    /// <summary>
    /// Finds reservations by folio number, guest or group name. When it is opened to choose one
    /// (pSelect), a double-click hands back ReservationID; else it opens the reservation.
    /// </summary>
    public class SuhSearchForm : RecordsForm
    {
        private readonly bool mSelect;
        private readonly TextBox mSearchTextBox = new TextBox();

        public int ReservationID { get; private set; }

        public SuhSearchForm(bool pSelect) : base("Search Reservations", "Folio", false)
        {
            mSelect = pSelect;
            // -1 means nothing has been chosen; a double-click sets the real ID.
            ReservationID = -1;
            mSearchTextBox.Name = "SearchTextBox";
            mSearchTextBox.Width = 200;
            ButtonPanel.Controls.Add(mSearchTextBox);
            // As AcceptButton, Search also runs when Enter is pressed in the form.
            AcceptButton = AddButton("Search", delegate { LoadRecords(); });
        }

        protected override DataTable GetRecords()
        {
            string lText = mSearchTextBox.Text.Trim();
            // An empty box returns null without querying.
            if (lText.Length == 0)
                return null;
            int lFolio;
            // For "1234", @ID is 1234 and the same text is also sought inside group and guest
            // names. For "Smith", TryParse fails and @ID is -1, so only the names are matched.
            // Newest arrivals come first.
            return Query("SELECT " + ReservationColumns + " FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND (R.ReservationID=@ID OR R.GroupName LIKE @Text OR " +
                GuestName("R.ContactID") + " LIKE @Text) ORDER BY R.DateArrival DESC", "@ID", int.TryParse(lText, out lFolio) ? lFolio : -1, "@Text", "%" + lText + "%");
        }

        protected override void OpenRecord(int pID)
        {
            // Set in both modes; in select mode the OK result tells the caller the value is valid.
            ReservationID = pID;
            if (mSelect)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
                SdlDB.OpenResForm(new SuhReserSkin1(pID, Text), pID);
        }
    }

    /// <summary>
    /// The quotes (pShowConverted: also those already made bookings). Chosen to add a note to
    /// (pAddNote), a double-click hands back QuoteID; else it opens the quote.
    /// </summary>
    public class SuhQuotes : RecordsForm
    {
        private readonly bool mShowConverted;
        private readonly bool mAddNote;

        public int QuoteID { get; private set; }

        public SuhQuotes(bool pShowConverted, bool pAddNote) : base("Quotes", "QuoteID", false)
        {
            mShowConverted = pShowConverted;
            mAddNote = pAddNote;
            QuoteID = -1;
        }

        protected override DataTable GetRecords()
        {
            // Only active quotes show; @No is always passed but is used only when converted quotes
            // are hidden.
            return Query("SELECT Q.QuoteID,Q.GroupName AS [Group]," + GuestName("Q.ContactID") + " AS Guest," + AccountName("Q.OtherAccID") +
                " AS Account,Q.DateArrival AS Arrival,Q.DateDeparture AS Departure,Q.DateCreated AS Created,Q.IsConverted AS Converted FROM SdQuotes Q (NOLOCK)" +
                " WHERE Q.IsActive=@Yes" + (mShowConverted ? "" : " AND Q.IsConverted=@No") + " ORDER BY Q.DateArrival", "@Yes", true, "@No", false);
        }

        protected override void OpenRecord(int pID)
        {
            QuoteID = pID;
            // In note mode the window closes with OK so its opener can read QuoteID; otherwise the
            // quote opens in a window owned by this one.
            if (mAddNote)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
                new SuhQuote(pID).Show(this);
        }
    }
}
