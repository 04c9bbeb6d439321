/*
 * Drives the client's main window from login, through the conference calendar, to the ribbon's
 * new-conference window and the log-out on close. It does this against a local service under the
 * client contract's name that answers every query with one booking. The constructor seeds the
 * static cache with one user and with a conference product type and a product that share the
 * booking's product ID 1001, so the booking maps to a calendar row. Dispose closes both hosts and
 * clears static hooks that the main window leaves behind, so that later tests do not reach a
 * closed window.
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
using ShUISkins;
using WelroVex;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The SelreDor operations the client's main window calls once the start's SQL and licence
    /// checks are behind it, answered on this machine under the client contract's name.
    /// </summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface IShCMSServer
    {
        /// <summary>
        /// The contract name and namespace must match the client's so that its SOAP actions reach
        /// these methods.
        /// </summary>
        [OperationContract]
        DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters);

        [OperationContract]
        bool ActivateUser(int uID);

        [OperationContract]
        SdlConferenceTypes LoadConferenceTypes();

        [OperationContract]
        bool LogOut(int pCurrentUserID, Enums.ShAppTypes pAppType);

        [OperationContract]
        SdhReservation LoadReservation();

        [OperationContract]
        List<Structs.AccountsStruct> LoadAllAccounts();
    }

    /// <summary>
    /// Single instance mode lets the host serve the test's own object. With calls kept off the UI
    /// thread, they do not wait on the thread blocked in the login click.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class ShCMSServer : IShCMSServer
    {
        public readonly List<string> Queries = new List<string>();
        /// <summary>
        /// -1 stands for not called yet; the test expects user 3 in both fields.
        /// </summary>
        public int ActivatedUser = -1;
        public int LoggedOutUser = -1;

        /// <summary>One conference booking, today, in venue 1001.</summary>
        public DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters)
        {
            // Every query is recorded and answered with the same table, whatever its SQL.
            Queries.Add(pSQLstr);
            DataTable table = new DataTable("Bookings");
            table.Columns.Add("ReservationID", typeof(int));
            table.Columns.Add("ProductID", typeof(int));
            table.Columns.Add("DateArrival", typeof(DateTime));
            table.Columns.Add("DateDepart", typeof(DateTime));
            table.Columns.Add("GroupName", typeof(string));
            // Booking 42 for product 1001, arriving and departing today, so it fills only the
            // calendar's first day column.
            table.Rows.Add(42, 1001, DateTime.Today, DateTime.Today, "Smith Wedding");
            DataSet set = new DataSet();
            set.Tables.Add(table);
            return set;
        }

        public bool ActivateUser(int uID)
        {
            ActivatedUser = uID;
            return true;
        }

        public SdlConferenceTypes LoadConferenceTypes()
        {
            return new SdlConferenceTypes { ConferenceTypes = new List<SdlConferenceType> { new SdlConferenceType { IsActive = true } } };
        }

        public bool LogOut(int pCurrentUserID, Enums.ShAppTypes pAppType)
        {
            LoggedOutUser = pCurrentUserID;
            return true;
        }

        public SdhReservation LoadReservation()
        {
            // A reservation with ID -1, for windows that ask for one.
            return new SdhReservation { ReservationID = -1 };
        }

        public List<Structs.AccountsStruct> LoadAllAccounts()
        {
            return new List<Structs.AccountsStruct>();
        }
    }

    public class ShCMSTests : IDisposable
    {
        private readonly ShCMSServer mServer = new ShCMSServer();
        private readonly ConnectionServiceHost mConnection = new ConnectionServiceHost();
        private readonly ServiceHost mHost;

        public ShCMSTests()
        {
            // Binding port 0 lets the system choose a free port, which is read and released for
            // the host.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/SelreDor";
            probe.Stop();
            mHost = new ServiceHost(mServer, new Uri(address));
            mHost.AddServiceEndpoint(typeof(IShCMSServer), new BasicHttpBinding(), "");
            mHost.Open();

            // A fresh connection for each call: Mono's listener can leave a kept-alive one hanging.
            SdlDB.DBServer = new SelreDorClient(new System.ServiceModel.Channels.CustomBinding(
                new System.ServiceModel.Channels.TextMessageEncodingBindingElement(System.ServiceModel.Channels.MessageVersion.Soap11, System.Text.Encoding.UTF8),
                new System.ServiceModel.Channels.HttpTransportBindingElement { KeepAliveEnabled = false }), new EndpointAddress(address));
            SdlDB.Active = true;
            SdlDB.CurrentApp = Enums.ShAppTypes.CorporateSkin;
            // The password the login test types in must match this cached one.
            SdlCache.Users = new List<SdlUser> { new SdlUser { UserID = 3, LoginName = "ann", Firstname = "Ann", Lastname = "Smith", LoginPassword = "pw1", IsActive = true } };
            // The product type is marked as a conference type, and both it and the product use
            // 1001, the ProductID of the booking.
            SdlCache.ProductTypes = new List<SdhProductType>
            {
                new SdhProductType { ProductTypeID = 1001, IsActive = true, IsConference = true, ProductTypeType = Enums.ProductTypeTypes.IsConference }
            };
            SdlCache.Products = new List<SdhProduct> { new SdhProduct { ProductID = 1001, ProductTypeID = 1001, IsActive = true, Description = "Boardroom" } };
        }

        public void Dispose()
        {
            mHost.Close();
            mConnection.Dispose();
            // The main window hooks the activity log's static events and never lets go of them;
            // other tests open that window without it.
            foreach (string name in new[] { "openResFunc", "openTransFunc", "openConfFunc" })
                typeof(ZenviDex.FennolioActivityLog).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            WorkstationTests.unhookClosedWindows();
        }

        private static T find<T>(Control pParent, string pName) where T : Control
        {
            return (T)pParent.Controls.Find(pName, true).Single();
        }

        /// <summary>Runs pAction; the first modal window of type T it opens is handed to pSeen and closed.</summary>
        private static void whileModal<T>(Action pAction, Action<T> pSeen) where T : Form
        {
            // Polls every 50 ms for a modal form of type T; modal forms of other types are left
            // open.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal);
                if (form == null)
                    return;
                // Stopping first means pSeen runs for only one form; closing that form ends the
                // modal loop that pAction is waiting in.
                timer.Stop();
                pSeen(form);
                form.Close();
            };
            timer.Start();
            try
            {
                pAction();
            }
            finally
            {
                // Stopped and disposed even if pAction throws or no form of type T ever appeared.
                timer.Stop();
                timer.Dispose();
            }
        }

        [Fact]
        public void MainWindow_LogsInShowsTheCalendarAndOpensTheConferenceWindowFromTheRibbon()
        {
            // Main shows the splash before the window; the window closes it when it is built.
            typeof(SuhMainForm).GetField("mSplash", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new FennolioWaitDiag("Loading", ""));
            SuhMainForm form = new SuhMainForm("", "");
            form.Show();
            Application.DoEvents();

            CustomRibbonControl ribbon = form.Controls.OfType<CustomRibbonControl>().Single();
            SuhConferences calendar = form.Controls.OfType<SuhConferences>().Single();
            SuhStatusBar statusBar = form.Controls.OfType<SuhStatusBar>().Single();
            SuhUserLogin login = form.Controls.OfType<SuhUserLogin>().Single();
            // The ribbon stays disabled until a user has logged in.
            Assert.False(ribbon.Enabled);

            find<TextBox>(login, "UserNameTextBox").Text = "ann";
            find<TextBox>(login, "PasswordTextBox").Text = "pw1";
            find<Button>(login, "LoginButton").PerformClick();

            Assert.True(ribbon.Enabled);
            Assert.Empty(form.Controls.OfType<SuhUserLogin>());
            Assert.Equal(3, mServer.ActivatedUser);
            Assert.Equal("Ann Smith", statusBar.UserName);
            DataGridView days = find<DataGridView>(calendar, "CalendarGrid");
            Assert.Equal("Boardroom", days.Rows[0].HeaderCell.Value);
            // The cell shows the group name with the reservation ID in brackets; the next day has
            // no booking.
            Assert.Equal("Smith Wedding (42)", days.Rows[0].Cells[0].Value);
            Assert.Null(days.Rows[0].Cells[1].Value);

            int shownRows = -1;
            // The query count before the ribbon click is the baseline for the calendar's new read.
            int queries = mServer.Queries.Count;
            whileModal<SuhConferenceForm>(() => find<Button>(ribbon, "NewConferenceButton").PerformClick(),
                f => shownRows = find<DataGridView>(f, "RecordsGrid").Rows.Count);
            // The conference window's grid shows the one booking that the service returns.
            Assert.Equal(1, shownRows);
            // After the booking window the calendar is read again.
            Assert.Equal(queries + 2, mServer.Queries.Count);

            form.Close();
            // Closing the main window logs out the user who logged in.
            Assert.Equal(3, mServer.LoggedOutUser);
        }
    }
}
