/*
 * Builds the main window's ribbon: a flowing panel of buttons filled in order by the constructor,
 * and a right-docked label that setUserView fills with the logged-in user's name. The new
 * conference, search, refresh, change view and log off buttons raise static events, so whatever
 * the main window subscribed runs, and nothing happens when nobody has. The other buttons build a
 * window and pass it to SdlDB.OpenForm. Resizing the control reports its new height through
 * callerResize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShCMS;
using SuAccounting;

namespace ShUISkins
{
    /// <summary>
    /// The ribbon along the top of the main window. Its buttons that act on the calendar or the
    /// session raise the static events the main window hooks; the others open their windows.
    /// </summary>
    public class CustomRibbonControl : UserControl
    {
        /// <summary>
        /// The events are static, so their subscribers are shared by every ribbon instance and stay
        /// attached until removed.
        /// </summary>
        public delegate void SuhResize(int height);
        public static event SuhResize callerResize;
        public delegate void CMSChangeVeiw();
        public static event CMSChangeVeiw callerCMSChangeView;
        public delegate void SuhLogOffFunc();
        public static event SuhLogOffFunc callerLogOffFunc;
        public delegate void SuhSearchForm();
        public static event SuhSearchForm SearchDiag;
        public delegate void SuhConferenceForm();
        public static event SuhConferenceForm ConferenceForm;
        public delegate void SuhCalndrRefreshFunc();
        public static event SuhCalndrRefreshFunc callerRefreshFunc;

        private readonly FlowLayoutPanel mButtonPanel = new FlowLayoutPanel();
        private readonly Label mUserLabel = new Label();

        public CustomRibbonControl()
        {
            mButtonPanel.Dock = DockStyle.Fill;
            mButtonPanel.Name = "RibbonButtons";
            mUserLabel.Dock = DockStyle.Right;
            mUserLabel.AutoSize = true;
            mUserLabel.ForeColor = Color.White;
            mUserLabel.TextAlign = ContentAlignment.MiddleRight;
            Controls.Add(mButtonPanel);
            // The label is added after the fill panel, so it sits lower in the z-order and is
            // docked first; the panel then fills only the space left beside it.
            Controls.Add(mUserLabel);

            // Each raise is guarded, because invoking an event that has no subscriber throws
            // NullReferenceException; the event is read at click time, not when the button is
            // made.
            addButton("New Conference", delegate { if (ConferenceForm != null) ConferenceForm(); });
            addButton("Search", delegate { if (SearchDiag != null) SearchDiag(); });
            addButton("Refresh", delegate { if (callerRefreshFunc != null) callerRefreshFunc(); });
            addButton("Change View", delegate { if (callerCMSChangeView != null) callerCMSChangeView(); });
            // These build a new window on every click and pass it to SdlDB.OpenForm.
            addButton("Quotes", delegate { SdlDB.OpenForm(new ShSkins.SuhQuotes(false, false), false); });
            addButton("Notes", delegate { SdlDB.OpenForm(new FennolioNoteForm(), false); });
            addButton("Online", delegate { SdlDB.OpenForm(new SuhOnlineReservations(), false); });
            addButton("Check Out", delegate { SdlDB.OpenForm(new SuhQuickCheckOut(), false); });
            addButton("History", delegate { SdlDB.OpenForm(new FennolioReservationHistory(), false); });
            addButton("Copy Conference", delegate { SdlDB.OpenForm(new FennolioCopyConf(), false); });
            addButton("Activity Log", delegate { SdlDB.OpenForm(new ZenviDex.FennolioActivityLog(true), false); });
            addButton("Debtors", delegate { SdlDB.OpenForm(new SuhDebtorsLite(), false); });
            addButton("Reservation Debtors", delegate { SdlDB.OpenForm(new SuhReservationDebtors(), false); });
            addButton("Uninvoiced", delegate { SdlDB.OpenForm(new SuhUninvoiced(), false); });
            addButton("Account Track", delegate { SdlDB.OpenForm(new SuhAccountTrack(), false); });
            addButton("Day End", delegate { SdlDB.OpenForm(new SuhDayEndAnalysis(), false); });
            addButton("Month End", delegate { SdlDB.OpenForm(new SuhMonthEndAnalysis(), false); });
            addButton("Tables Setup", delegate { SdlDB.OpenForm(new FennolioTablesSetup(), false); });
            addButton("Reports", delegate { SdlDB.OpenForm(new ZenviDex.SuhReportForm(Enums.ReportFilter.None), false); });
            addButton("Venue Setup", delegate { SdlDB.OpenForm(new WelroVex.SuhVenueForm(), false); });
            addButton("Check In App", delegate { SdlDB.OpenForm(new WelroVex.CheckInAppSetup(), false); });
            addButton("Goods Receive", delegate { SdlDB.OpenForm(new WelroVex.GoodsReceive(), false); });
            addButton("Reminders", delegate { SdlDB.OpenForm(new WelroVex.SuhReminders(), false); });
            addButton("Foreign Exchange", delegate { SdlDB.OpenForm(new WelroVex.SuhForeignExchange(), false); });
            addButton("Update VAT", delegate { SdlDB.OpenForm(new WelroVex.SuhUpdateVat(), false); });
            addButton("Cash Up", delegate { SdlDB.OpenForm(new SharedUtils.SuhCashUp(-1), false); });
            addButton("GL Codes", delegate { SdlDB.OpenForm(new WelroVex.SuhGLCodes(), false); });
            addButton("Internet", delegate { SdlDB.OpenForm(new WelroVex.SuhInternetForm(), false); });
            // The guest surveys of all contacts; a double-click on a Booking.com review opens DorveDex for a reply.
            addButton("Surveys", delegate
            {
                // The form's client size is taken from the survey control's starting size before
                // the control is added, so the window opens at that size; refreshList(-1) fills
                // the list before OpenForm is called.
                WelroVex.FennolioSurveys lSurveys = new WelroVex.FennolioSurveys { Dock = DockStyle.Fill };
                FormTemplate lForm = new FormTemplate { Text = "Surveys", ClientSize = lSurveys.Size };
                lForm.Controls.Add(lSurveys);
                lSurveys.refreshList(-1);
                SdlDB.OpenForm(lForm, false);
            });
            // The variances of each counted stock take whose variances are not yet processed.
            addButton("Stock Take Variance", delegate
            {
                // One variance window opens per row of the table for the current time; with no
                // rows the button does nothing. Columns 6 and 9 of each row become the window's
                // IDs through SdlDB.SQLGetId.
                foreach (System.Data.DataRow row in SdlDB.DBServer.GetIncompleteStockTakesDataTable(DateTime.Now).Rows)
                    SdlDB.OpenForm(new SharedUtils.StockTakeVariance(SdlDB.SQLGetId(row[6]), SdlDB.SQLGetId(row[9])), false);
            });
            addButton("Log Off", delegate { if (callerLogOffFunc != null) callerLogOffFunc(); });
        }

        private void addButton(string pText, EventHandler pClick)
        {
            Button lButton = new Button();
            lButton.Text = pText;
            // The name is the text without spaces, so "Stock Take Variance" gives
            // "StockTakeVarianceButton".
            lButton.Name = pText.Replace(" ", "") + "Button";
            lButton.AutoSize = true;
            lButton.BackColor = SystemColors.Control;
            lButton.Click += pClick;
            // Buttons flow in the order they are added, so the order of the addButton calls is the
            // order on screen.
            mButtonPanel.Controls.Add(lButton);
        }

        /// <summary>Shows the ribbon for the user who has logged in.</summary>
        public void setUserView()
        {
            SdlUser lUser = SdlCache.ActiveUser;
            // With no active user, the label is cleared.
            mUserLabel.Text = lUser == null ? "" : lUser.Firstname + " " + lUser.Lastname;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Raised after the base handling, so subscribers read the new height.
            if (callerResize != null)
                callerResize(Height);
        }
    }
}
