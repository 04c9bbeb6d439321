/*
 * Tests that drive the client's main window SuhMainForm against two services hosted in the test
 * process. One is a remoting "ConnectionService" on a free loopback port that records the
 * workstation's calls. The other is a WCF data service that answers every operation of the
 * client's SdlDB. The constructor points the client's static settings (ServiceUrl, SdlDB, SdlCache
 * and private static fields reached by reflection) at these hosts before any window opens. The
 * tests then open the window, log in by filling its text boxes, and check the recorded calls.
 * Dispose closes the windows before the hosts, so the log-off's stop call still reaches the
 * connection host; it then resets the cache and strips handlers of disposed windows from static
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.ServiceModel;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShCMS;
using ShUISkins;
using ShWs2Srv;
using SlRemoting;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The server's "ConnectionService" as the server program publishes it (a cSrvEvents by
    /// remoting over tcp), on a free port of 127.0.0.1, with the client's setting pointed at it.
    /// It lists the workstations' calls; a poll answers Poll, once.
    /// </summary>
    public class ConnectionServiceHost : IDisposable
    {
        /// <summary>
        /// The handlers registered in the constructor on these events run for every remoting call a
        /// workstation makes to this object.
        /// </summary>
        public readonly cSrvEvents Events = new cSrvEvents();
        /// <summary>
        /// Entries are "start &lt;id&gt; &lt;app type&gt;", "poll &lt;id&gt;", "stop &lt;id&gt;"
        /// and "redraw products &lt;x&gt; bookings &lt;y&gt;"; a test reads the workstation id as
        /// the second word of the start entry.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Each poll hands this out and then replaces it with an empty kPollingInfo, so a server
        /// message is delivered by one poll only.
        /// </summary>
        public kPollingInfo Poll;
        private readonly TcpChannel mChannel;

        public ConnectionServiceHost()
        {
            // The port goes into both the channel name and the object URI, so each host registers
            // a channel under its own name, because remoting refuses a second channel with a name
            // already registered.
            int port = WorkstationTests.FreePort();
            mChannel = new TcpChannel(new Hashtable { { "name", "ConnectionService" + port }, { "port", port }, { "bindTo", "127.0.0.1" } }, null, null);
            ChannelServices.RegisterChannel(mChannel, false);
            RemotingServices.Marshal(Events, "ConnectionService" + port);
            // The client's settings (ShCMS App.config), which the test runner does not read.
            cWsConnection.ServiceUrl = "tcp://127.0.0.1:" + port + "/ConnectionService" + port;
            // The window's private static idle interval is set high before any window exists; the
            // idle test instead restarts the timer itself with a short interval.
            typeof(SuhMainForm).GetField("mIdleInterval", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 900000);

            Events.evConnectionStart += delegate (kWorkstationInfo wsInfo, out kServerInfo srvInfo)
            {
                Calls.Add("start " + wsInfo.mID + " " + wsInfo.mAppType);
                // A poll interval of 50 makes the client poll quickly, so the wait for three polls
                // in the first test ends well inside its 3000 ms limit.
                srvInfo = new kServerInfo { mPollInterval = 50 };
                return true;
            };
            Events.evConnectionPoll += delegate (Guid wsID)
            {
                Calls.Add("poll " + wsID);
                kPollingInfo answer = Poll;
                Poll = new kPollingInfo();
                return answer;
            };
            Events.evConnectionStop += delegate (Guid wsID) { Calls.Add("stop " + wsID); return true; };
            // The flags are recorded in the order the server event receives them, which the redraw
            // assertion depends on.
            Events.evReservationsCalendarRedraw += delegate (bool products, bool bookings) { Calls.Add("redraw products " + products + " bookings " + bookings); return true; };
        }

        public void Dispose()
        {
            // Disconnecting the object and unregistering the channel frees the port and the
            // channel name for the next test's host.
            RemotingServices.Disconnect(Events);
            ChannelServices.UnregisterChannel(mChannel);
        }
    }

    public class WorkstationTests : IDisposable
    {
        /// <summary>
        /// A field initializer, so the connection host and its ServiceUrl exist before the
        /// constructor starts the data service.
        /// </summary>
        private readonly ConnectionServiceHost mConnection = new ConnectionServiceHost();
        private readonly ServiceHost mHost;
        /// <summary>
        /// The one user: active, a super user, with the name and password that login() types; the
        /// same list serves LoadAllUsers and SdlCache.Users.
        /// </summary>
        private readonly List<SdlUser> mUsers = new List<SdlUser> { new SdlUser { UserID = 3, LoginName = "ann", Firstname = "Ann", Lastname = "Smith", LoginPassword = "pw1", IsActive = true, IsSuperUser = true } };
        private readonly List<SdhProductType> mProductTypes = new List<SdhProductType> { new SdhProductType { ProductTypeID = 1001, IsActive = true, IsConference = true, ProductTypeType = Enums.ProductTypeTypes.IsConference } };
        private readonly List<SdhProduct> mProducts = new List<SdhProduct> { new SdhProduct { ProductID = 1001, ProductTypeID = 1001, IsActive = true, Description = "Boardroom" } };
        private readonly List<Form> mOpened = new List<Form>();

        /// <summary>
        /// Listening on port 0 lets the system pick an unused port, which is read back and released
        /// for the caller to bind.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// A data service that answers every client operation: the login's and the calendar's as
        /// ShCMSTests' server does, other queries with no rows, the cache's with this venue's users
        /// and conference room, two venues, the active venue, and the rest with empty answers.
        /// </summary>
        public WorkstationTests()
        {
            // Supplies the same calendar data set and conference types that ShCMSTests' server
            // gives.
            ShCMSServer calendar = new ShCMSServer();
            string address = "http://127.0.0.1:" + FreePort() + "/SelreDor";
            mHost = new ServiceHost(new ZenviDexCrsTests.AnyOperationService((op, args) =>
            {
                switch (op)
                {
                    // Only SQL containing "R.GroupName" gets the calendar's data; any other query
                    // gets a data set with one empty table, so code reading its first table finds
                    // no rows.
                    case "GetDataSet2": return ((string)args["pSQLstr"]).Contains("R.GroupName") ? calendar.GetDataSet2(null, null) : new DataSet { Tables = { new DataTable() } };
                    case "LoadConferenceTypes": return calendar.LoadConferenceTypes();
                    case "ActivateUser": return true;
                    case "LoadAllUsers": return mUsers;
                    case "LoadAllProductTypes1": return mProductTypes;
                    case "LoadAllProducts": return mProducts;
                    case "GetForexDate": return DateTime.Today;
                    // The CRS address uses a further free port that nothing in the test listens
                    // on.
                    case "GetActiveVenue": return new SdlVenueInfo { VenueID = 1001, SkinType = Enums.SkinTypes.Skin1, ReservationText1 = "Source", CRSAddress = "http://127.0.0.1:" + FreePort() + "/PMS2WEB" };
                    case "LoadAllVenues": return new List<SdlVenueInfo> { new SdlVenueInfo { VenueID = 1001, SkinType = Enums.SkinTypes.Skin1 }, new SdlVenueInfo { VenueID = 1002, SkinType = Enums.SkinTypes.Skin1 } };
                    default: return null;
                }
            }));
            // The large message limit lets big data sets through, and the ten-second send timeout
            // bounds any stalled call.
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, SendTimeout = TimeSpan.FromSeconds(10) };
            mHost.AddServiceEndpoint(typeof(ZenviDexCrsTests.IAnyOperation), binding, address);
            // Without this, the host could post operations to the thread that opened it, which is
            // the same thread that makes the client's calls and waits for their answers.
            mHost.Description.Behaviors.Find<ServiceBehaviorAttribute>().UseSynchronizationContext = false;
            mHost.Open();

            // Under Mono, calls of the data service from the window's thread stall once WinForms has
            // installed its synchronization context there; it stays off for the tests that follow.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // Clears any context an earlier window already installed on this thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            SdlDB.DBServer = new SelreDorClient(binding, new EndpointAddress(address));
            SdlDB.Active = true;
            SdlDB.CurrentApp = Enums.ShAppTypes.CorporateSkin;
            SdlCache.Users = mUsers;
            SdlCache.ProductTypes = mProductTypes;
            SdlCache.Products = mProducts;
            // Also run at the start, so handlers left by windows of earlier tests are gone before
            // this test opens its window.
            unhookClosedWindows();
        }

        public void Dispose()
        {
            // Closing the main window logs off and ends its link to the server.
            foreach (Form form in mOpened.Where(f => !f.IsDisposed))
                form.Close();
            mHost.Close();
            mConnection.Dispose();
            // Runs after the windows close and the hosts shut, so nothing reloads the cache
            // afterwards.
            SdlCache.ResetAll();
            unhookClosedWindows();
        }

        /// <summary>
        /// The main window hooks static events of the client's windows and never lets go of them;
        /// the handlers of closed windows are taken off, so that other tests meet only their own.
        /// </summary>
        internal static void unhookClosedWindows()
        {
            // Open generic types are skipped because their static fields cannot be read.
            foreach (Type type in new[] { typeof(SuhMainForm), typeof(ZenviDex.FennolioActivityLog), typeof(MouseMessageFilter) }.SelectMany(t => t.Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters))
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                {
                    Delegate handlers = (Delegate)field.GetValue(null);
                    if (handlers != null)
                        field.SetValue(null, handlers.GetInvocationList().Where(h => !(h.Target is Control c && c.IsDisposed)).Aggregate((Delegate)null, Delegate.Combine));
                }
        }

        private static T find<T>(Control pParent, string pName) where T : Control
        {
            // Searches all nested children; Single fails the test unless exactly one control has
            // that name.
            return (T)pParent.Controls.Find(pName, true).Single();
        }

        /// <summary>Handles the window's events for pMilliseconds, or until pDone holds.</summary>
        private static void pump(int pMilliseconds, Func<bool> pDone = null)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is checked before each pass, so this returns at the first true pDone
            // or at the time limit without failing; callers assert afterwards.
            while (watch.ElapsedMilliseconds < pMilliseconds && (pDone == null || !pDone()))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>The main window as Main opens it with the venue argument pVenue.</summary>
        private SuhMainForm open(string pVenue)
        {
            // Each window gets a fresh wait dialog in the private static mSplash before its
            // constructor runs.
            typeof(SuhMainForm).GetField("mSplash", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new FennolioWaitDiag("Loading", ""));
            SuhMainForm form = new SuhMainForm(pVenue, "");
            // Recorded so Dispose closes it even when an assertion fails first.
            mOpened.Add(form);
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static void login(SuhMainForm pForm)
        {
            // The login control must be a direct child of the window.
            SuhUserLogin login = pForm.Controls.OfType<SuhUserLogin>().Single();
            find<TextBox>(login, "UserNameTextBox").Text = "ann";
            find<TextBox>(login, "PasswordTextBox").Text = "pw1";
            // PerformClick runs the handler at once, so the start call is already recorded when
            // this returns.
            find<Button>(login, "LoginButton").PerformClick();
        }

        /// <summary>Closes each message box shown by pAction; returns how many there were.</summary>
        private static int closeMessageBoxes(Action pAction)
        {
            int count = 0;
            // A Windows Forms timer ticks only while the test thread handles messages, such as
            // inside a message box's modal loop or a DoEvents in pump.
            Timer timer = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.GetType().Name == "MessageBoxForm").ToList())
                {
                    count++;
                    // Setting DialogResult on a modal form ends its modal loop, so the blocked
                    // call in pAction returns.
                    box.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            try
            {
                pAction();
            }
            finally
            {
                // Stops the timer even when pAction throws.
                timer.Dispose();
            }
            return count;
        }

        [Fact]
        public void Login_ConnectsToTheServerPollsItAndLogOffDisconnects()
        {
            SuhMainForm form = open("");
            login(form);
            // Logging in makes exactly one call to the server, its start.
            Assert.Single(mConnection.Calls);
            Assert.StartsWith("start ", mConnection.Calls[0]);
            Assert.EndsWith(" " + Enums.ShAppTypes.CorporateSkin, mConnection.Calls[0]);
            string id = mConnection.Calls[0].Split(' ')[1];

            // A poll's server message reaches the main window, which shows it.
            mConnection.Poll = new kPollingInfo { mSrvMessage = "The server restarts at 22:00" };
            // Pumps until three polls are seen; only the first carries the message, so exactly one
            // box appears.
            Assert.Equal(1, closeMessageBoxes(() => pump(3000, () => mConnection.Calls.Count(c => c.StartsWith("poll ")) >= 3)));
            Assert.Contains("poll " + id, mConnection.Calls);

            typeof(SuhMainForm).GetMethod("tellServerRedraw", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { true, false });
            // The recorded flags come in the reverse order of the arguments passed to
            // tellServerRedraw.
            Assert.Contains("redraw products False bookings True", mConnection.Calls);

            find<Button>(form, "LogOffButton").PerformClick();
            Assert.Equal("stop " + id, mConnection.Calls.Last());
            int calls = mConnection.Calls.Count;
            // After 300 ms of handled events, no new call may appear, so polling stopped with the
            // log-off.
            pump(300);
            Assert.Equal(calls, mConnection.Calls.Count);
            Assert.Single(form.Controls.OfType<SuhUserLogin>());
        }

        [Fact]
        public void Idle_LocksTheSessionForItsUserUnlessTheMouseMoves()
        {
            SuhMainForm form = open("");
            login(form);
            Timer idle = (Timer)typeof(SuhMainForm).GetField("mIdleTimer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.True(idle.Enabled);
            idle.Stop();
            // A one-second interval instead of the configured one keeps the test short.
            idle.Interval = 1000;
            idle.Start();

            pump(600);
            // 0x0200 is WM_MOUSEMOVE; the filter must let it through (return false) while it
            // counts as activity.
            Message move = Message.Create(IntPtr.Zero, 0x0200, IntPtr.Zero, IntPtr.Zero);
            Assert.False(new MouseMessageFilter().PreFilterMessage(ref move));
            pump(600);
            // At about 1200 ms a one-second timer left alone would already have locked the
            // session; the move at 600 ms restarted it, so the lock is due near 1600 ms.
            Assert.Empty(form.Controls.OfType<SuhUserLogin>());

            pump(3000, () => form.Controls.OfType<SuhUserLogin>().Any());
            SuhUserLogin locked = form.Controls.OfType<SuhUserLogin>().Single();
            Assert.Equal("ann", find<TextBox>(locked, "UserNameTextBox").Text);
            // The lock keeps the logged-in user's name and lets only the password be entered.
            Assert.True(find<TextBox>(locked, "UserNameTextBox").ReadOnly);
        }

        [Fact]
        public void VenueArgument_TheLoginOpensOnThatVenue()
        {
            open("1002");
            // The argument "1002" wins over the active venue 1001 that the data service reports.
            Assert.Equal(1002, SdlCache.ActiveVenueID);
        }

        [Fact]
        public void Ribbon_OpensTheReportCentreAndTheLibraryWindows()
        {
            SuhMainForm form = open("1001");
            login(form);
            CustomRibbonControl ribbon = form.Controls.OfType<CustomRibbonControl>().Single();
            Dictionary<string, Type> windows = new Dictionary<string, Type>
            {
                { "ReportsButton", typeof(ZenviDex.SuhReportForm) },
                { "VenueSetupButton", typeof(WelroVex.SuhVenueForm) },
                { "CheckInAppButton", typeof(WelroVex.CheckInAppSetup) },
                { "GoodsReceiveButton", typeof(WelroVex.GoodsReceive) },
                { "RemindersButton", typeof(WelroVex.SuhReminders) },
                { "ForeignExchangeButton", typeof(WelroVex.SuhForeignExchange) },
                { "UpdateVATButton", typeof(WelroVex.SuhUpdateVat) },
            };
            foreach (KeyValuePair<string, Type> window in windows)
            {
                // Each ribbon button must open its window without showing any message box.
                Assert.Equal(0, closeMessageBoxes(() => find<Button>(ribbon, window.Key).PerformClick()));
                Form opened = Application.OpenForms.Cast<Form>().Single(f => f.GetType() == window.Value);
                // Recorded before closing, so Dispose still closes the window if an assertion
                // below fails.
                mOpened.Add(opened);
                Assert.True(opened.Visible, window.Key);
                opened.Close();
            }
        }
    }
}
