/*
 * Drives the client's setup and accounting windows against a local service that implements their
 * operations under the client contract's name and namespace, so the real generated client talks to
 * it unchanged. xUnit builds a new test class instance for each test, so each test gets a fresh
 * SetupWindowsServer hosted on a newly probed port. The service keeps what it is sent in public
 * lists and fields, and each test clicks buttons on a window and then asserts on those records.
 * The helpers find controls by name, show a form and pump its messages, and type into grid cells.
 * They also let a timer answer or close modal windows, collecting their texts, so a click that
 * shows a message does not block the test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShCMS;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The SelreDor operations the client's tables setup, online reservations, day end, month end
    /// and editor windows call, answered on this machine under the client contract's name.
    /// </summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface ISetupWindowsServer
    {
        /// <summary>
        /// The SOAP actions that SelreDorClient sends are built from the contract name, the
        /// namespace and the operation names, so every operation here must keep the client's method
        /// name and parameter names to be dispatched.
        /// </summary>
        [OperationContract]
        DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters);

        [OperationContract]
        List<SdlReservationType> LoadAllResTypes();

        [OperationContract]
        List<SdlReservationStatus> LoadAllReservationStatuses();

        /// <summary>
        /// With a ref parameter the service's value of pResStatus is sent back in the reply and
        /// replaces the caller's copy.
        /// </summary>
        [OperationContract]
        bool SaveReservationStatus(ref SdlReservationStatus pResStatus);

        [OperationContract]
        bool SetWebChecked2(int pActiveUserID, List<int> pResIDs);

        [OperationContract]
        int GetnextValueSequence(string pSequenceName);

        [OperationContract]
        void UpdateDayEndID(int pReconID, bool pIncludeAccomm, DateTime pReconDate, int pCreatedUserID, bool pDoClosingStock);

        [OperationContract]
        void UpdateMonthEndID(int pMonthEndID, DateTime pMonthEndDate, SdlUser pActiveUser);

        [OperationContract]
        SdhQuote LoadQuote(int pQuoteID, Enums.ShAppTypes pCurrentApp);

        [OperationContract]
        int SaveQuote(SdhQuote pQuote, int pActiveUserID);

        [OperationContract]
        SdlAccount LoadAccount(int pAccountID);

        [OperationContract]
        bool SaveAccount(ref SdlAccount pAccount, int pActiveUserID);

        [OperationContract]
        SdlNote LoadNote(int pNoteID);

        [OperationContract]
        bool SaveNote(SdlNote pNote, int pActiveUserID);

        [OperationContract]
        DateTime GetForexDate();

        [OperationContract]
        List<SdhCurrency> LoadAllCurrencies();
    }

    /// <summary>
    /// A ServiceHost built around an existing instance needs Single instance mode, which also lets
    /// the test read the same lists. With UseSynchronizationContext false, calls are served off the
    /// UI thread, which sits blocked inside the button click while the client waits for the reply.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class SetupWindowsServer : ISetupWindowsServer
    {
        /// <summary>
        /// The table returned for any SQL; the constructor fills it, and a test may replace it
        /// before it opens its window.
        /// </summary>
        public DataTable Records;
        public readonly List<SdlReservationStatus> SavedStatuses = new List<SdlReservationStatus>();
        /// <summary>
        /// Each operation that matters to an assertion appends one line here, in the order of the
        /// calls.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters)
        {
            DataSet set = new DataSet();
            // A copy is added because a DataTable can belong to only one DataSet, and Records is
            // handed out again on every call.
            set.Tables.Add(Records.Copy());
            return set;
        }

        public List<SdlReservationType> LoadAllResTypes()
        {
            return new List<SdlReservationType>();
        }

        public List<SdlReservationStatus> LoadAllReservationStatuses()
        {
            // The tables setup test counts these lines to see the list read again after its save.
            Calls.Add("LoadAllReservationStatuses");
            return new List<SdlReservationStatus> { new SdlReservationStatus { ReservationStatusID = 7, Code = "PR", Description = "Provisional", IsActive = true } };
        }

        public bool SaveReservationStatus(ref SdlReservationStatus pResStatus)
        {
            SavedStatuses.Add(pResStatus);
            return true;
        }

        public bool SetWebChecked2(int pActiveUserID, List<int> pResIDs)
        {
            // With user 3 and reservation 12 this gives "SetWebChecked2 3: 12".
            Calls.Add("SetWebChecked2 " + pActiveUserID + ": " + string.Join(",", pResIDs));
            return true;
        }

        /// <summary>Each sequence's next number is 8.</summary>
        public int GetnextValueSequence(string pSequenceName)
        {
            Calls.Add("GetnextValueSequence " + pSequenceName);
            // The day end and month end tests therefore expect 8 as the ID passed to their
            // updates.
            return 8;
        }

        public void UpdateDayEndID(int pReconID, bool pIncludeAccomm, DateTime pReconDate, int pCreatedUserID, bool pDoClosingStock)
        {
            // The full time is written so a test can check which moment of the day was sent, such
            // as 23:59:59 for a day end.
            Calls.Add("UpdateDayEndID " + pReconID + " " + pIncludeAccomm + " " + pReconDate.ToString("yyyy-MM-dd HH:mm:ss") + " " + pCreatedUserID + " " + pDoClosingStock);
        }

        public void UpdateMonthEndID(int pMonthEndID, DateTime pMonthEndDate, SdlUser pActiveUser)
        {
            Calls.Add("UpdateMonthEndID " + pMonthEndID + " " + pMonthEndDate.ToString("yyyy-MM-dd HH:mm:ss") + " " + pActiveUser.UserID);
        }

        public SdhQuote SavedQuote;
        public SdlAccount SavedAccount;
        public SdlNote SavedNote;
        /// <summary>
        /// Shared by the quote, account and note saves, so it holds the user of the last save made.
        /// </summary>
        public int SavedBy;

        public SdhQuote LoadQuote(int pQuoteID, Enums.ShAppTypes pCurrentApp)
        {
            // The ID asked for is echoed back, so a test can check that the saved quote keeps it.
            return new SdhQuote { QuoteID = pQuoteID, GroupName = "Smith Wedding", Remarks = "", DateArrival = new DateTime(2026, 3, 1), DateDeparture = new DateTime(2026, 3, 3) };
        }

        public int SaveQuote(SdhQuote pQuote, int pActiveUserID)
        {
            SavedQuote = pQuote;
            SavedBy = pActiveUserID;
            // The quote's own ID is returned as the result of the save.
            return pQuote.QuoteID;
        }

        public SdlAccount LoadAccount(int pAccountID)
        {
            // The name and phone number given here must come back unchanged in SaveAccount, which
            // shows that the window keeps fields it does not edit.
            return new SdlAccount { accountID = pAccountID, name = "Acme", telNo = "021 555 0100" };
        }

        public bool SaveAccount(ref SdlAccount pAccount, int pActiveUserID)
        {
            SavedAccount = pAccount;
            SavedBy = pActiveUserID;
            return true;
        }

        public SdlNote LoadNote(int pNoteID)
        {
            // The due date and reservation given here should survive the save of an edited note.
            return new SdlNote { NoteID = pNoteID, Description = "Call the guest", DueDate = new DateTime(2026, 3, 1), ReservationID = 11 };
        }

        public bool SaveNote(SdlNote pNote, int pActiveUserID)
        {
            SavedNote = pNote;
            SavedBy = pActiveUserID;
            return true;
        }

        public DateTime GetForexDate()
        {
            // The foreign exchange test expects its reminder note to fall due on this date.
            return new DateTime(2026, 3, 31);
        }

        public List<SdhCurrency> LoadAllCurrencies()
        {
            return new List<SdhCurrency>();
        }
    }

    public class SetupWindowsTests : IDisposable
    {
        /// <summary>
        /// Created anew for each test together with the test class instance.
        /// </summary>
        private readonly SetupWindowsServer mServer = new SetupWindowsServer();
        private readonly ServiceHost mHost;

        public SetupWindowsTests()
        {
            // Binding port 0 makes the system pick a free port; the listener is stopped again so
            // the host can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/SelreDor";
            probe.Stop();
            mHost = new ServiceHost(mServer, new Uri(address));
            // Basic HTTP without keep-alive: under Mono a request on a kept connection after an
            // operation that returns nothing can wait for its reply until the time-out.
            CustomBinding binding = new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8),
                new HttpTransportBindingElement { KeepAliveEnabled = false });
            // An empty address places the endpoint at the host's base address.
            mHost.AddServiceEndpoint(typeof(ISetupWindowsServer), binding, "");
            mHost.Open();

            // The client uses the same binding as the host, so both sides agree on encoding and
            // keep-alive.
            SdlDB.DBServer = new SelreDorClient(binding, new EndpointAddress(address));
            SdlDB.Active = true;
            SdlDB.CurrentApp = Enums.ShAppTypes.CorporateSkin;
            // The only cached user; ID 3 is what the tests expect as the acting user in calls and
            // saves. The list is replaced for every test, so a change to this user does not carry
            // over.
            SdlCache.Users = new List<SdlUser> { new SdlUser { UserID = 3, LoginName = "ann", Firstname = "Ann", Lastname = "Smith", IsActive = true } };
            // By default the grids show one Folio column with rows 11 and 12, so grid row index 1
            // is folio 12.
            mServer.Records = new DataTable("Records");
            mServer.Records.Columns.Add("Folio", typeof(int));
            mServer.Records.Rows.Add(11);
            mServer.Records.Rows.Add(12);
        }

        public void Dispose()
        {
            // Only the host is closed; the static SdlDB and SdlCache values stay as they are until
            // the next test's constructor sets them again.
            mHost.Close();
        }

        private static T find<T>(Control pParent, string pName) where T : Control
        {
            // Searches all nested controls; Single throws when the name matches no control or more
            // than one.
            return (T)pParent.Controls.Find(pName, true).Single();
        }

        private static T show<T>(T pForm) where T : Form
        {
            // DoEvents handles the queued messages, so the form's load work and its service calls
            // are done before the test touches its controls.
            pForm.Show();
            Application.DoEvents();
            return pForm;
        }

        /// <summary>
        /// Runs pAction; the first modal window it shows is handed to pDialog where one is given,
        /// any other is closed and its texts come back.
        /// </summary>
        private static List<string> messagesOf(Action pAction, Action<Form> pDialog = null)
        {
            List<string> messages = new List<string>();
            // A Windows Forms timer ticks on the UI thread, so it only runs while pAction is
            // inside a modal loop or one that pumps messages.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot, because closing forms changes OpenForms while the loop
                // runs.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    Action<Form> dialog = pDialog;
                    // pDialog is cleared before it is used, so only the first modal window found
                    // goes to it, and every later one is closed and recorded.
                    pDialog = null;
                    if (dialog != null)
                    {
                        dialog(form);
                        continue;
                    }
                    // The texts of the window's top-level controls, joined by spaces, stand for
                    // the message it showed.
                    messages.Add(string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                pAction();
            }
            finally
            {
                // The timer is disposed in finally, so a throwing action leaves no timer behind to
                // close later windows.
                timer.Dispose();
            }
            return messages;
        }

        /// <summary>Types pText into the cell, as a user does.</summary>
        private static void edit(DataGridViewCell pCell, string pText)
        {
            pCell.DataGridView.CurrentCell = pCell;
            // BeginEdit(true) selects the cell's whole text, so the text set next replaces it;
            // EditingControl is null if editing could not start.
            pCell.DataGridView.BeginEdit(true);
            pCell.DataGridView.EditingControl.Text = pText;
            // EndEdit commits the typed text to the cell's value and to the source bound to the
            // grid.
            pCell.DataGridView.EndEdit();
        }

        [Fact]
        public void TablesSetup_SavesTheChangedRowAndTheAddedRowOfTheTableShown()
        {
            FennolioTablesSetup form = show(new FennolioTablesSetup());
            // Index 1 in the table list picks the table loaded through LoadAllReservationStatuses.
            find<ComboBox>(form, "TableComboBox").SelectedIndex = 1;
            DataGridView grid = find<DataGridView>(form, "RecordsGrid");
            edit(grid.Rows[0].Cells["Description"], "Provisional hold");
            find<Button>(form, "AddButton").PerformClick();
            // The row added by AddButton sits at index 1, after the one loaded status.
            edit(grid.Rows[1].Cells["Code"], "WL");
            Assert.Empty(messagesOf(() => find<Button>(form, "SaveButton").PerformClick()));
            form.Close();

            Assert.Equal(2, mServer.SavedStatuses.Count);
            Assert.Equal(7, mServer.SavedStatuses[0].ReservationStatusID);
            Assert.Equal("Provisional hold", mServer.SavedStatuses[0].Description);
            Assert.Equal("PR", mServer.SavedStatuses[0].Code);
            // A new row is expected to be saved with ID -1, while the edited row keeps 7 and its
            // unchanged code.
            Assert.Equal(-1, mServer.SavedStatuses[1].ReservationStatusID);
            Assert.Equal("WL", mServer.SavedStatuses[1].Code);
            // The table is read again after the save.
            Assert.Equal(2, mServer.Calls.Count(c => c == "LoadAllReservationStatuses"));
        }

        [Fact]
        public void OnlineReservations_MarksTheChosenBookingChecked()
        {
            SuhOnlineReservations form = show(new SuhOnlineReservations());
            DataGridView grid = find<DataGridView>(form, "RecordsGrid");
            grid.ClearSelection();
            // The second row holds folio 12, which is the only ID expected in the call.
            grid.Rows[1].Selected = true;
            Assert.Empty(messagesOf(() => find<Button>(form, "CheckedButton").PerformClick()));
            form.Close();

            Assert.Equal(new[] { "SetWebChecked2 3: 12" }, mServer.Calls);
        }

        [Fact]
        public void DayEndAnalysis_RunsTheDayEndOfTheChosenDayUnderTheNextNumber()
        {
            SuAccounting.SuhDayEndAnalysis form = show(new SuAccounting.SuhDayEndAnalysis());
            // The picker is set to 10:00, but the expected call carries 23:59:59 of the same day,
            // so the time of day is not sent as chosen.
            form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<DateTimePicker>().First().Value = new DateTime(2026, 3, 4, 10, 0, 0);
            find<CheckBox>(form, "IncludeAccommCheckBox").Checked = true;
            Assert.Empty(messagesOf(() => find<Button>(form, "RunDayEndButton").PerformClick()));
            form.Close();

            // The next number comes first and is then passed as the day end ID 8, with the
            // accommodation flag, user 3 and no closing stock.
            Assert.Equal(new[] { "GetnextValueSequence SdSalesRecon", "UpdateDayEndID 8 True 2026-03-04 23:59:59 3 False" }, mServer.Calls);
        }

        [Fact]
        public void MonthEndAnalysis_RunsTheMonthEndOfTheChosenMonthUnderTheNextNumber()
        {
            SuAccounting.SuhMonthEndAnalysis form = show(new SuAccounting.SuhMonthEndAnalysis());
            // A day in a 28-day month; the expected call carries that month's 28th at 23:59:59,
            // the end of the chosen month.
            form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<DateTimePicker>().First().Value = new DateTime(2026, 2, 10);
            Assert.Empty(messagesOf(() => find<Button>(form, "RunMonthEndButton").PerformClick()));
            form.Close();

            Assert.Equal(new[] { "GetnextValueSequence SdlMonthEnds", "UpdateMonthEndID 8 2026-02-28 23:59:59 3" }, mServer.Calls);
        }

        [Fact]
        public void Quote_SavesTheChangedGroupDatesAndRemarks()
        {
            // Opens quote 21, which LoadQuote returns with the group name checked next.
            ShSkins.SuhQuote form = show(new ShSkins.SuhQuote(21));
            Assert.Equal("Smith Wedding", find<TextBox>(form, "GroupNameTextBox").Text);
            find<TextBox>(form, "GroupNameTextBox").Text = "Smith-Jones Wedding";
            find<DateTimePicker>(form, "DepartureDateTimePicker").Value = new DateTime(2026, 3, 4);
            find<TextBox>(form, "RemarksTextBox").Text = "Late arrival";
            Assert.Empty(messagesOf(() => find<Button>(form, "SaveButton").PerformClick()));
            form.Close();

            Assert.Equal(21, mServer.SavedQuote.QuoteID);
            Assert.Equal("Smith-Jones Wedding", mServer.SavedQuote.GroupName);
            // The arrival was not touched, so it must keep the loaded value.
            Assert.Equal(new DateTime(2026, 3, 1), mServer.SavedQuote.DateArrival);
            Assert.Equal(new DateTime(2026, 3, 4), mServer.SavedQuote.DateDeparture);
            Assert.Equal("Late arrival", mServer.SavedQuote.Remarks);
            Assert.Equal(3, mServer.SavedBy);
        }

        [Fact]
        public void DebtorDetails_SavesTheChangedAccount()
        {
            SuAccounting.SuhDebtorDetails form = show(new SuAccounting.SuhDebtorDetails(5));
            Assert.Equal("Acme", find<TextBox>(form, "NameTextBox").Text);
            find<TextBox>(form, "EmailTextBox").Text = "accounts@acme.example";
            Assert.Empty(messagesOf(() => find<Button>(form, "SaveButton").PerformClick()));
            form.Close();

            Assert.Equal(5, mServer.SavedAccount.accountID);
            Assert.Equal("Acme", mServer.SavedAccount.name);
            Assert.Equal("021 555 0100", mServer.SavedAccount.telNo);
            // Only the email was typed in; the name and phone number come from LoadAccount.
            Assert.Equal("accounts@acme.example", mServer.SavedAccount.emailAddress);
            Assert.Equal(3, mServer.SavedBy);
        }

        [Fact]
        public void NoteForm_SavesTheChosenNoteAsChanged()
        {
            // This test replaces the default table with the columns the note window shows; the
            // second row is note 6, whose account columns are empty.
            mServer.Records = new DataTable("Notes");
            mServer.Records.Columns.Add("NoteID", typeof(int));
            mServer.Records.Columns.Add("DueDate", typeof(DateTime));
            mServer.Records.Columns.Add("Description", typeof(string));
            mServer.Records.Columns.Add("Reminded", typeof(bool));
            mServer.Records.Columns.Add("ReservationID", typeof(int));
            mServer.Records.Columns.Add("QuoteID", typeof(int));
            mServer.Records.Columns.Add("AccountID", typeof(int));
            mServer.Records.Columns.Add("Account", typeof(string));
            mServer.Records.Rows.Add(4, new DateTime(2026, 2, 1), "Send the invoice", false, DBNull.Value, DBNull.Value, 5, "Acme");
            mServer.Records.Rows.Add(6, new DateTime(2026, 3, 1), "Call the guest", false, 11, DBNull.Value, DBNull.Value, null);
            FennolioNoteForm form = show(new FennolioNoteForm());
            DataGridView grid = find<DataGridView>(form, "RecordsGrid");
            // Moving the current cell to row 1 moves the window's binding, so the text boxes show
            // note 6.
            grid.CurrentCell = grid.Rows[1].Cells["Description"];
            Assert.Equal("Call the guest", find<TextBox>(form, "DescriptionTextBox").Text);
            find<TextBox>(form, "DescriptionTextBox").Text = "Call the guest about the flight";
            find<CheckBox>(form, "RemindedCheckBox").Checked = true;
            Assert.Empty(messagesOf(() => find<Button>(form, "SaveButton").PerformClick()));
            form.Close();

            Assert.Equal(6, mServer.SavedNote.NoteID);
            Assert.Equal("Call the guest about the flight", mServer.SavedNote.Description);
            Assert.True(mServer.SavedNote.IsReminded);
            Assert.Equal(new DateTime(2026, 3, 1), mServer.SavedNote.DueDate);
            Assert.Equal(11, mServer.SavedNote.ReservationID);
            Assert.Equal(3, mServer.SavedBy);
        }

        [Fact]
        public void ForeignExchange_SetsTheReminderOnTheRatesDate()
        {
            // Set on the cached user before the window opens.
            SdlCache.Users[0].IsSuperUser = true;
            WelroVex.SuhForeignExchange form = show(new WelroVex.SuhForeignExchange());
            Assert.Empty(messagesOf(() => find<Button>(form, "setReminderBtn").PerformClick(),
                d => d.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick()));
            form.Close();
            // The currencies the window read stay out of the shared cache.
            SdlCache.Currencies = null;

            // The reminder is expected as a new note with ID -1, due on the date GetForexDate
            // returns, for user 3 and saved by user 3.
            Assert.Equal(new object[] { -1, "Update the foreign exchange rates", new DateTime(2026, 3, 31), 3, 3 },
                new object[] { mServer.SavedNote.NoteID, mServer.SavedNote.Description, mServer.SavedNote.DueDate, mServer.SavedNote.UserID, mServer.SavedBy });
        }
    }
}
