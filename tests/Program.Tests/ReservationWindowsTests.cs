/*
 * Drives the client's conference, reservation, quick check-out, copy-conference and main windows
 * against an in-process WCF service that answers the SelreDor contract with canned data and
 * records what each window sends. xUnit builds a new ReservationWindowsTests for each test, so
 * each test gets its own ReservationServer on a free loopback port. The constructor points the
 * static SdlDB.DBServer at that server and seeds the static SdlCache with one user, one status and
 * two products. Each test shows a form, pumps messages, sets controls found by name, clicks a
 * button and then checks the server's recorded fields. Modal message boxes and dialogs are
 * answered by WinForms timers that tick inside the modal loop the click starts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShCMS;
using ShSkins;
using Xunit;

namespace Program.Tests
{
    /// <summary>The SelreDor operations the client's reservation and conference windows call, answered on this machine.</summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface IReservationServer
    {
        [OperationContract]
        DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters);

        [OperationContract]
        SdhReservation LoadReservation();

        [OperationContract]
        SdhReservation LoadReservation1(int pResID);

        [OperationContract]
        List<Structs.AccountsStruct> LoadAllAccounts();

        /// <summary>
        /// With ref, the reservation comes back in the reply, so an ID the server assigns reaches
        /// the caller's object.
        /// </summary>
        [OperationContract]
        bool SaveReservation(ref SdhReservation pRes, int pActiveUserID);

        [OperationContract]
        SdlContact LoadContact(int pContactID);

        [OperationContract]
        bool SaveContact(ref SdlContact pContact, int pActiveUserID);

        [OperationContract]
        bool AddContact(ref SdhReservation pRes, int pContactID);

        [OperationContract]
        List<SdhReservation> GetGroupReservations(int pGroupReservationFolio);

        [OperationContract]
        List<SdhTransaction> GetReservationGroupTransactions(int pReservationID, bool pIsGroup);

        [OperationContract]
        SdlVenueInfo GetActiveVenue();

        [OperationContract]
        string GetContactNameSurname(int pContactID);

        [OperationContract]
        int GetReservationStatus(int pResID);

        [OperationContract]
        void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID);

        /// <summary>
        /// pMessage is an out part of the reply, sent back alongside the bool result.
        /// </summary>
        [OperationContract]
        bool ChangeReservationStatus(ref SdhReservation pRes, int pChangeToStatus, bool pCheckGroup, bool pActiveUserMayCheckout, out string pMessage, bool pEntireGroup, Enums.StatusChangeAllowed pAllowedStatus, int pActiveUserID);

        /// <summary>
        /// Arrival and departure travel as strings; the copy test checks their exact "yyyy-MM-dd
        /// HH:mm:ss" text.
        /// </summary>
        [OperationContract]
        Structs.ResponseStruct CopyReservation(SdhReservation pRes, string pArrivalDate, string pDepartureDate, int pProdID, bool pAddResToGroup, int pActiveUserID);

        [OperationContract]
        SdlConferenceTypes LoadConferenceTypes();

        [OperationContract]
        bool ActivateUser(int uID);

        [OperationContract]
        bool LogOut(int pCurrentUserID, Enums.ShAppTypes pAppType);
    }

    /// <summary>
    /// ServiceHost is given one object, which needs the Single instance mode, so the fields below
    /// persist across calls for the tests to read. Without UseSynchronizationContext = false, a
    /// host opened on the UI thread would post each call to that thread, which is blocked waiting
    /// in the client's synchronous call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class ReservationServer : IReservationServer
    {
        /// <summary>Folio 55, in group 50, on room or venue pProductID, 09:00 on the 20th to 17:00 on the 22nd.</summary>
        public SdhReservation Stored = new SdhReservation
        {
            ReservationID = 55, GroupReservationFolio = 50, ProductID = 2001, OtherAccID = 9, GroupName = "Smith Wedding", Adults = 2,
            DateArrival = new DateTime(2026, 12, 20, 9, 0, 0), DateDeparture = new DateTime(2026, 12, 22, 17, 0, 0)
        };
        /// <summary>
        /// The reservation as last received by SaveReservation, after deserialisation on the server
        /// side.
        /// </summary>
        public SdhReservation Saved;
        /// <summary>
        /// The -1 values mean the matching operation was never called. CopyID is the ID
        /// CopyReservation reports: 78 matches the copy LoadReservation1 returns, and 55 makes the
        /// copy look failed.
        /// </summary>
        public int SavedBy = -1, GroupAsked = -1, StatusAsked = -1, CopyID = 78;
        public Enums.StatusChangeAllowed StatusAllowed;
        public SdlContact SavedGuest;
        public SdhReservation Copied;
        /// <summary>
        /// Arrival, departure, product ID and the add-to-group flag, all as the strings
        /// CopyReservation received.
        /// </summary>
        public string[] CopyDates;

        /// <summary>SdlCache.AllowCheckOut's columns: guest 12 of folio 55 owes 100, all invoiced. The main window's calendar: none.</summary>
        public DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters)
        {
            DataTable table = new DataTable("Reservations");
            // Queries containing "BookedByAmount" get 13 columns: C4 to C7 are decimal and the
            // rest are int.
            if (pSQLstr.Contains("BookedByAmount"))
            {
                for (int i = 0; i < 13; i++)
                    table.Columns.Add("C" + i, i >= 4 && i <= 7 ? typeof(decimal) : typeof(int));
                // The guest is in C0, 100 owed is in C4, zeros fill C5 to C11, and folio 55 is in
                // C12.
                table.Rows.Add(12, DBNull.Value, DBNull.Value, DBNull.Value, 100m, 0m, 0m, 0m, 0, 0, 0, 0, 55);
            }
            else if (!pSQLstr.Contains("R.ProductID,R.DateArrival"))
            {
                // Queries without "R.ProductID,R.DateArrival" get one Folio/Group row (55, "Smith
                // Wedding"). The calendar query gets the empty table.
                table.Columns.Add("Folio", typeof(int));
                table.Columns.Add("Group", typeof(string));
                table.Rows.Add(55, "Smith Wedding");
            }
            DataSet set = new DataSet();
            set.Tables.Add(table);
            return set;
        }

        /// <summary>
        /// A blank reservation where -1 means nothing chosen. VenueID 1 is overwritten by the
        /// conference window, which saves 1001 from SdlCache's active venue.
        /// </summary>
        public SdhReservation LoadReservation()
        {
            return new SdhReservation { ReservationID = -1, ProductID = -1, OtherAccID = -1, GroupName = "", VenueID = 1, ConferenceTypeID = -1, DateArrival = DateTime.Today, DateDeparture = DateTime.Today };
        }

        /// <summary>Folio 55, or the copy (78) as CopyReservation leaves it: no conference, no group name, the server's venue.</summary>
        public SdhReservation LoadReservation1(int pResID)
        {
            // 55 gives the shared Stored object, 78 gives the bare copy, and any other ID gives
            // null.
            return pResID == Stored.ReservationID ? Stored : pResID == 78 ? new SdhReservation { ReservationID = 78, GroupName = "", VenueID = 1 } : null;
        }

        /// <summary>
        /// Account 11 is inactive, so the conference window's account list leaves it out.
        /// </summary>
        public List<Structs.AccountsStruct> LoadAllAccounts()
        {
            return new List<Structs.AccountsStruct>
            {
                new Structs.AccountsStruct { mAccountID = 9, mName = "Acme", mIsActive = true },
                new Structs.AccountsStruct { mAccountID = 11, mName = "Closed Ltd", mIsActive = false }
            };
        }

        public bool SaveReservation(ref SdhReservation pRes, int pActiveUserID)
        {
            Saved = pRes;
            SavedBy = pActiveUserID;
            // Only new reservations get an ID. The -1 from LoadReservation becomes 77 and returns
            // through ref, while 55 keeps its ID.
            if (pRes.ReservationID < 1)
                pRes.ReservationID = 77;
            return true;
        }

        public SdlContact LoadContact(int pContactID)
        {
            return new SdlContact { ContactID = pContactID };
        }

        public bool SaveContact(ref SdlContact pContact, int pActiveUserID)
        {
            SavedGuest = pContact;
            // ID 12 is the one GetContactNameSurname answers with "Tom Jones".
            pContact.ContactID = 12;
            return true;
        }

        /// <summary>As the server does for a reservation's first contact, it becomes the guest.</summary>
        public bool AddContact(ref SdhReservation pRes, int pContactID)
        {
            pRes.Contacts = new List<SdlContact> { new SdlContact { ContactID = pContactID } };
            pRes.ContactID = pContactID;
            return true;
        }

        public List<SdhReservation> GetGroupReservations(int pGroupReservationFolio)
        {
            // Records the folio asked for, so the conference test can check that the group of the
            // new reservation 77 was requested.
            GroupAsked = pGroupReservationFolio;
            return new List<SdhReservation> { new SdhReservation { ReservationID = 80, ProductID = 2001, GroupReservationFolio = pGroupReservationFolio } };
        }

        public List<SdhTransaction> GetReservationGroupTransactions(int pReservationID, bool pIsGroup)
        {
            // A single 450 line on product 2001, which the reservation window shows as "Room 1"
            // through SdlCache.Products.
            return new List<SdhTransaction> { new SdhTransaction { TransactionID = 7, ReservationID = pReservationID, ProductID = 2001, Amount = 450m } };
        }

        public SdlVenueInfo GetActiveVenue()
        {
            return new SdlVenueInfo { SkinType = Enums.SkinTypes.Skin1 };
        }

        public string GetContactNameSurname(int pContactID)
        {
            return pContactID == 12 ? "Tom Jones" : "";
        }

        public int GetReservationStatus(int pResID)
        {
            // Every reservation reports InHouse, the one status placed in
            // SdlCache.ReservationStatuses.
            return (int)Enums.ReservationStatusConsts.InHouse;
        }

        public void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID)
        {
        }

        public bool ChangeReservationStatus(ref SdhReservation pRes, int pChangeToStatus, bool pCheckGroup, bool pActiveUserMayCheckout, out string pMessage, bool pEntireGroup, Enums.StatusChangeAllowed pAllowedStatus, int pActiveUserID)
        {
            // Records the requested status and allowance. Each test has a new server, so -1 still
            // means no change was asked.
            StatusAsked = pChangeToStatus;
            StatusAllowed = pAllowedStatus;
            pMessage = "";
            return true;
        }

        public Structs.ResponseStruct CopyReservation(SdhReservation pRes, string pArrivalDate, string pDepartureDate, int pProdID, bool pAddResToGroup, int pActiveUserID)
        {
            // Records the source and arguments and reports CopyID as the new reservation's ID.
            Copied = pRes;
            CopyDates = new[] { pArrivalDate, pDepartureDate, pProdID.ToString(), pAddResToGroup.ToString() };
            return new Structs.ResponseStruct { ID = CopyID, Result = true };
        }

        /// <summary>Wedding is active, Old is not.</summary>
        public SdlConferenceTypes LoadConferenceTypes()
        {
            // Type 6 leaves IsActive at its default false, so only type 5 is listed.
            return new SdlConferenceTypes { ConferenceTypes = new List<SdlConferenceType> { new SdlConferenceType { ConferenceTypeID = 5, Name = "Wedding", IsActive = true }, new SdlConferenceType { ConferenceTypeID = 6, Name = "Old" } } };
        }

        public bool ActivateUser(int uID)
        {
            return true;
        }

        public bool LogOut(int pCurrentUserID, Enums.ShAppTypes pAppType)
        {
            return true;
        }
    }

    /// <summary>
    /// xUnit calls Dispose after each test, which closes that test's host.
    /// </summary>
    public class ReservationWindowsTests : IDisposable
    {
        private readonly ReservationServer mServer = new ReservationServer();
        private readonly ServiceHost mHost;

        public ReservationWindowsTests()
        {
            // Listening on port 0 makes the OS pick a free port. The listener is stopped again so
            // ServiceHost can bind the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/SelreDor";
            probe.Stop();
            mHost = new ServiceHost(mServer, new Uri(address));
            // The empty relative address puts the endpoint at the base address itself, ending in
            // /SelreDor.
            mHost.AddServiceEndpoint(typeof(IReservationServer), new BasicHttpBinding(), "");
            mHost.Open();

            // A fresh connection for each call: Mono's listener can leave a kept-alive one hanging.
            SdlDB.DBServer = new SelreDorClient(new System.ServiceModel.Channels.CustomBinding(
                new System.ServiceModel.Channels.TextMessageEncodingBindingElement(System.ServiceModel.Channels.MessageVersion.Soap11, System.Text.Encoding.UTF8),
                new System.ServiceModel.Channels.HttpTransportBindingElement { KeepAliveEnabled = false }), new EndpointAddress(address));
            // Row 0 of this list becomes the active user through mActiveUserRow below, so saves
            // report user ID 3.
            SdlCache.Users = new List<SdlUser> { new SdlUser { UserID = 3, LoginName = "ann", LoginPassword = "pw1", Firstname = "Ann", IsActive = true, IsSuperUser = true } };
            // These private statics are set by reflection: row 0 is the active user, and 1001 is
            // the client's active venue that new conferences take as their VenueID.
            typeof(SdlCache).GetField("mActiveUserRow", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            typeof(SdlCache).GetField("mActiveVenueID", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1001);
            SdlCache.ReservationStatuses = new List<SdlReservationStatus> { new SdlReservationStatus { ReservationStatusID = (int)Enums.ReservationStatusConsts.InHouse, Description = "In House" } };
            // Type 1001 is a conference type and 2001 an accommodation type, so only product 1001
            // counts as a venue.
            SdlCache.ProductTypes = new List<SdhProductType>
            {
                new SdhProductType { ProductTypeID = 1001, IsActive = true, IsConference = true, ProductTypeType = Enums.ProductTypeTypes.IsConference },
                new SdhProductType { ProductTypeID = 2001, IsActive = true, ProductTypeType = Enums.ProductTypeTypes.IsAccommodation }
            };
            SdlCache.Products = new List<SdhProduct>
            {
                new SdhProduct { ProductID = 1001, ProductTypeID = 1001, IsActive = true, Description = "Boardroom" },
                new SdhProduct { ProductID = 2001, ProductTypeID = 2001, IsActive = true, Description = "Room 1" }
            };
        }

        public void Dispose()
        {
            mHost.Close();
            // Puts the active venue back to -1 so a later test that does not set it does not
            // inherit 1001.
            typeof(SdlCache).GetField("mActiveVenueID", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
        }

        private static T find<T>(Control pParent, string pName) where T : Control
        {
            // Controls.Find with true searches all descendants. Single throws when no control or
            // more than one has the name, which fails the test.
            return (T)pParent.Controls.Find(pName, true).Single();
        }

        /// <summary>Runs pAction, answering each message box it opens with pAnswer; returns their texts.</summary>
        private static List<string> answerMessageBoxes(Action pAction, DialogResult pAnswer = DialogResult.OK)
        {
            // PerformClick blocks in the message box's own modal loop, and this WinForms timer
            // ticks inside that loop, so it can answer the box.
            List<string> texts = new List<string>();
            List<Form> seen = new List<Form>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Boxes are recognised by the runtime's MessageBoxForm type name. The seen list
                // keeps a box that is still closing from being read again on the next tick.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.GetType().Name == "MessageBoxForm" && !seen.Contains(f)).ToList())
                {
                    seen.Add(box);
                    // The message text is read from the box's private msgbox_text field.
                    texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    // Setting DialogResult on a modal form closes it and becomes the result its
                    // ShowDialog returns.
                    box.DialogResult = pAnswer;
                }
            };
            timer.Start();
            try
            {
                pAction();
            }
            finally
            {
                // Runs even when pAction throws, so the timer cannot go on ticking into later
                // tests.
                timer.Stop();
                timer.Dispose();
            }
            return texts;
        }

        [Fact]
        public void NewConference_IsMadeOnTheDateGivenInTheClientsVenueSavedWithItsAccountGuestVenueAndTypeAndThenListsItsGroup()
        {
            // -1 opens a new conference on 24 Dec at 15:30.
            using (SuhConferenceForm form = new SuhConferenceForm(-1, new DateTime(2026, 12, 24, 15, 30, 0)))
            {
                form.Show();
                Application.DoEvents();
                // The day's conference bookings show, and only venues and active accounts may be chosen.
                Assert.Equal(1, find<DataGridView>(form, "RecordsGrid").Rows.Count);
                // Only product 1001 is listed, because 2001's type is accommodation.
                ComboBox venues = find<ComboBox>(form, "ProductComboBox");
                Assert.Equal(new[] { 1001 }, venues.Items.Cast<SdhProduct>().Select(p => p.ProductID));
                ComboBox accounts = find<ComboBox>(form, "AccountComboBox");
                // Inactive account 11 is left out. Index 1 is account 9, as the saved OtherAccID
                // shows.
                Assert.Equal(2, accounts.Items.Count);
                ComboBox types = find<ComboBox>(form, "ConferenceTypeComboBox");
                // OfType skips any entry that is not a conference type. Selecting index 1 picks
                // type 5 because one such entry comes before it.
                Assert.Equal(new[] { 5 }, types.Items.OfType<SdlConferenceType>().Select(t => t.ConferenceTypeID));
                types.SelectedIndex = 1;

                find<TextBox>(form, "GroupNameTextBox").Text = "Jones Launch";
                accounts.SelectedIndex = 1;
                find<TextBox>(form, "GuestFirstNameTextBox").Text = "Tom";
                find<TextBox>(form, "GuestLastNameTextBox").Text = "Jones";
                venues.SelectedIndex = 0;
                find<NumericUpDown>(form, "AdultsNumericUpDown").Value = 30;
                // Saving goes through SaveContact, which gives the guest ID 12, and
                // SaveReservation, which gives the reservation ID 77.
                find<Button>(form, "SaveButton").PerformClick();

                SdhReservation saved = mServer.Saved;
                Assert.True(saved.IsConference);
                // The 15:30 time is dropped: arrival and departure are both midnight on the 24th.
                Assert.Equal(new DateTime(2026, 12, 24), saved.DateArrival);
                Assert.Equal(new DateTime(2026, 12, 24), saved.DateDeparture);
                Assert.Equal("Jones Launch", saved.GroupName);
                Assert.Equal(9, saved.OtherAccID);
                Assert.Equal(new[] { "Tom", "Jones" }, new[] { mServer.SavedGuest.Firstname, mServer.SavedGuest.Lastname });
                Assert.Equal(12, saved.ContactID);
                Assert.Equal(1001, saved.ProductID);
                Assert.Equal(30, saved.Adults);
                Assert.Equal(5, saved.ConferenceTypeID);
                // The client's active venue, 1001, replaces the VenueID 1 that LoadReservation
                // returned.
                Assert.Equal(1001, saved.VenueID);
                Assert.Equal(3, mServer.SavedBy);
                // Saved, it is folio 77 and lists its group's reservations.
                Assert.Equal("Conference 77", form.Text);
                // GetGroupReservations is asked for folio 77, the ID SaveReservation gave.
                Assert.Equal(77, mServer.GroupAsked);
                // The grid now holds the group list's reservation 80 in place of the earlier row
                // for folio 55.
                Assert.Equal(80, find<DataGridView>(form, "RecordsGrid").Rows[0].Cells["Folio"].Value);
            }
        }

        [Fact]
        public void Reservation_ShowsItsTransactionsAndSavesWhatIsChanged()
        {
            // 55 loads Stored, and "Search" appears in the window's title.
            using (SuhReserSkin1 form = new SuhReserSkin1(55, "Search"))
            {
                form.Show();
                Application.DoEvents();
                Assert.Equal("Reservation 55 - Search", form.Text);
                DataGridView grid = find<DataGridView>(form, "RecordsGrid");
                Assert.Equal(1, grid.Rows.Count);
                // The product name comes from SdlCache.Products, and the amount from the server's
                // transaction.
                Assert.Equal("Room 1", grid.Rows[0].Cells["Product"].Value);
                Assert.Equal(450m, grid.Rows[0].Cells["Amount"].Value);

                find<DateTimePicker>(form, "DepartureDateTimePicker").Value = new DateTime(2026, 12, 23, 10, 0, 0);
                find<NumericUpDown>(form, "AdultsNumericUpDown").Value = 3;
                find<Button>(form, "SaveButton").PerformClick();

                SdhReservation saved = mServer.Saved;
                Assert.Equal(55, saved.ReservationID);
                Assert.Equal(new DateTime(2026, 12, 23, 10, 0, 0), saved.DateDeparture);
                // Only the departure and adult count were edited. The arrival, product, account
                // and group name come back exactly as Stored held them.
                Assert.Equal(new DateTime(2026, 12, 20, 9, 0, 0), saved.DateArrival);
                Assert.Equal(3, saved.Adults);
                Assert.Equal(2001, saved.ProductID);
                Assert.Equal(9, saved.OtherAccID);
                Assert.Equal("Smith Wedding", saved.GroupName);
            }
        }

        [Fact]
        public void QuickCheckOut_AsksToGoActiveOutForABalanceAndSendsTheAnswerOrStops()
        {
            // The outstanding-balance query returns guest 12 of folio 55 owing 100, and the name
            // comes from GetContactNameSurname.
            using (SuhQuickCheckOut form = new SuhQuickCheckOut())
            {
                form.Show();
                Application.DoEvents();
                // Answering No stops the check-out, so ChangeReservationStatus is never called.
                Assert.Equal(new[] { "The following accounts have an amount outstanding for:\nTom Jones\n\nChange Status to Active Out ?" },
                    answerMessageBoxes(find<Button>(form, "CheckOutButton").PerformClick, DialogResult.No));
                Assert.Equal(-1, mServer.StatusAsked);

                // Answering Yes asks for CheckedOut with ActiveOut allowed.
                answerMessageBoxes(find<Button>(form, "CheckOutButton").PerformClick, DialogResult.Yes);
                Assert.Equal((int)Enums.ReservationStatusConsts.CheckedOut, mServer.StatusAsked);
                Assert.Equal(Enums.StatusChangeAllowed.ActiveOut, mServer.StatusAllowed);
            }
        }

        [Fact]
        public void CopyConference_CopiesTheChosenConferenceToTheChosenDatesAsAConferenceOfItsGroupAndOpensTheCopy()
        {
            // Only this test's handler: a main window opened by another test stays hooked.
            typeof(FennolioCopyConf).GetField("callOpenResFunc", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Set by the open-conference callback, and left at -1 if the callback never runs.
            int opened = -1;
            FennolioCopyConf.openConfFunc open = id => opened = id;
            FennolioCopyConf.callOpenResFunc += open;
            try
            {
                using (FennolioCopyConf form = new FennolioCopyConf())
                {
                    form.Show();
                    Application.DoEvents();
                    // Only the dates are chosen. The times of day come from the source booking.
                    find<DateTimePicker>(form, "ArrivalDateTimePicker").Value = new DateTime(2027, 1, 10);
                    find<DateTimePicker>(form, "DepartureDateTimePicker").Value = new DateTime(2027, 1, 12);
                    find<Button>(form, "CopyButton").PerformClick();
                    // The source is folio 55, the row the window lists from GetDataSet2.
                    Assert.Equal(55, mServer.Copied.ReservationID);
                    // The copy keeps the booking's times of day, on its own product, outside the group.
                    Assert.Equal(new[] { "2027-01-10 09:00:00", "2027-01-12 17:00:00", "2001", "False" }, mServer.CopyDates);
                    // It is saved as a conference of the group's name in the client's venue.
                    Assert.Equal(new object[] { 78, true, "Smith Wedding", 1001 }, new object[] { mServer.Saved.ReservationID, mServer.Saved.IsConference, mServer.Saved.GroupName, mServer.Saved.VenueID });
                    // The callback receives the copy's ID, 78, taken from CopyReservation's
                    // response.
                    Assert.Equal(78, opened);

                    // A copy answered with the source's own ID failed.
                    mServer.CopyID = 55;
                    opened = -1;
                    // With CopyID 55 equal to the source's ID, the window shows one error box and
                    // does not call the open callback.
                    Assert.Equal(new[] { "Reservation could not be saved !" }, answerMessageBoxes(find<Button>(form, "CopyButton").PerformClick));
                    Assert.Equal(-1, opened);
                }
            }
            finally
            {
                // Removes the handler even when an assertion fails, so the static event does not
                // keep this test's delegate.
                FennolioCopyConf.callOpenResFunc -= open;
            }
        }

        [Fact]
        public void MainWindow_TellsTheServerTheBookingsChangedAfterANewConference()
        {
            using (ConnectionServiceHost connection = new ConnectionServiceHost())
            {
                SdlDB.Active = true;
                // The main window's private static mSplash is given a wait dialog before the
                // window is built.
                typeof(SuhMainForm).GetField("mSplash", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new FennolioWaitDiag("Loading", ""));
                using (SuhMainForm main = new SuhMainForm("", ""))
                {
                    main.Show();
                    Application.DoEvents();
                    // The login control is a direct child of the main window, so it is searched
                    // with OfType rather than find.
                    SuhUserLogin login = main.Controls.OfType<SuhUserLogin>().Single();
                    find<TextBox>(login, "UserNameTextBox").Text = "ann";
                    find<TextBox>(login, "PasswordTextBox").Text = "pw1";
                    find<Button>(login, "LoginButton").PerformClick();

                    // The New Conference click blocks in a modal dialog's loop. This timer waits
                    // for that dialog, saves it and closes it.
                    Timer timer = new Timer { Interval = 50 };
                    timer.Tick += (s, e) =>
                    {
                        SuhConferenceForm conf = Application.OpenForms.OfType<SuhConferenceForm>().FirstOrDefault(f => f.Modal);
                        if (conf == null)
                            return;
                        // The timer stops first, so a tick that comes before the dialog closes
                        // cannot save twice.
                        timer.Stop();
                        find<Button>(conf, "SaveButton").PerformClick();
                        conf.Close();
                    };
                    timer.Start();
                    find<Button>(main, "NewConferenceButton").PerformClick();
                    timer.Dispose();
                    Assert.Equal(77, mServer.Saved.ReservationID);
                    // The connection host records each notification as text. A new conference must
                    // report bookings changed but not products.
                    Assert.Contains("redraw products False bookings True", connection.Calls);
                    main.Close();
                }
            }
            WorkstationTests.unhookClosedWindows();
        }
    }
}
