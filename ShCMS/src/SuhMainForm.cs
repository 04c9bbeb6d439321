/*
 * Runs the main window of a conference-booking desktop program and holds its Main entry point.
 * Main allows one instance per executable path through a named mutex, connects to the server, may
 * download and launch an upgrade when server and program versions differ, checks the SQL
 * connection and device permission, then runs the form. The constructor subscribes handlers to
 * static events of many other forms, so requests raised there open reservation, conference, quote,
 * transaction or debtor windows owned by this form. On load a login control is shown. A successful
 * login enables the ribbon, paints the calendar, opens a polling web-service connection and starts
 * an idle timer that shows the login again after inactivity; any mouse movement seen by an
 * application-wide message filter restarts that timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using WelroVex;
using ShUISkins;
using JalvaVel;
using SharedUtils;
using ShSkins;
using System.IO;
using System.Diagnostics;
using ShWs2Srv;
using System.ServiceModel;
using System.Threading;
using ShMSOffice;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;
using SuAccounting;
using ZenviDex;
using SlRemoting;
namespace ShCMS
{
    public class SuhMainForm : FormTemplate
    {
        private FennolioValidate mFennolioValidate;
        /// <summary>
        /// Login control shown over the form; ShLoginOK removes it and sets it to null, and
        /// ShowLogin and idleTimer_Tick create it only when it is null.
        /// </summary>
        private SuhUserLogin mLogin;
        private SuhStatusBar SuhStatusBar;
        /// <summary>
        /// Static idle-lock timer, created again at each login and disposed and set to null when it
        /// fires, so mouse moves after a lock do nothing until the next login.
        /// </summary>
        static System.Windows.Forms.Timer mIdleTimer;
        /// <summary>
        /// Read once from the application settings when the type is first used; the value goes to
        /// Timer.Interval, so it is in milliseconds.
        /// </summary>
        static int mIdleInterval = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["ShCMS.IdleLockInterval"]);
        private ImageList ShImageList;
        /// <summary>
        /// Both numbers stay -1 when their argument is empty or does not parse; the venue number is
        /// passed to the login control.
        /// </summary>
        private int mVenueNum = -1;
        private int mTreeLayoutNum = -1;
        private CustomRibbonControl customRibbonControl1;
        // SHOW CALENDER START
        private SuhConferences SuhConferences;
        private IContainer components;
        // SHOW CALENDER END

        cWsConnection mWsConnection = null;
        cReservations mWs2SrvResers = null;

        public SuhMainForm(string venueStr, string treelayoutStr)
        {
            InitializeComponent();

            // Main sets SdlDB.Active to true before it builds this form; if it is false, no
            // handlers are subscribed and the splash is not closed here.
            if (!SdlDB.Active) // If cannot connect to server, quit
                return;

            mFennolioValidate = new FennolioValidate();

            // For example "12" gives 12, while "abc" makes Convert.ToInt32 throw, which is caught
            // and leaves -1.
            if (venueStr != null && venueStr.Length > 0)
            {
                try
                {
                    mVenueNum = Convert.ToInt32(venueStr);
                }
                catch
                {
                    mVenueNum = -1;
                }
            }

            if (treelayoutStr != null && treelayoutStr.Length > 0)
            {
                try
                {
                    mTreeLayoutNum = Convert.ToInt32(treelayoutStr);
                }
                catch
                {
                    mTreeLayoutNum = -1;
                }
            }

            // These are static events, so each subscription keeps this form reachable from those
            // types; Dispose removes only the two login handlers.
            FennolioReservationHistory.callerClickFunc += new FennolioReservationHistory.doubleClickFunc(putReserForm);
            SuhOnlineReservations.callerClickFunc += new SuhOnlineReservations.doubleClickFunc(putReserForm);
            SuhQuickCheckOut.callerClickFunc += new SuhQuickCheckOut.doubleClickFunc(putReserForm);
            CustomRibbonControl.callerResize += new CustomRibbonControl.SuhResize(CustomRibbonControl_callerResize);
            CustomRibbonControl.callerCMSChangeView += new CustomRibbonControl.CMSChangeVeiw(CustomRibbonControl_callerChangeView);
            CustomRibbonControl.callerLogOffFunc += new CustomRibbonControl.SuhLogOffFunc(ShowLogin);
            CustomRibbonControl.SearchDiag += new CustomRibbonControl.SuhSearchForm(CustomRibbonControl_SearchDiag);

            SuhUserLogin.callerLoginOK += new SuhUserLogin.SuhUserLoginOK(ShLoginOK);
            SuhUserLogin.callerLoginQuit += new SuhUserLogin.SuhUserLoginQuit(ShQuit);
            FennolioTablesSetup.refreshCache += new FennolioTablesSetup.refreshCacheFunc(FennolioTablesSetup_refreshCache);
            CustomRibbonControl.ConferenceForm += new CustomRibbonControl.SuhConferenceForm(CustomRibbonControl_ConferenceForm);

            //Events from debtors form
            FennolioNoteForm.getReservationIDFromSearch += new FennolioNoteForm.GetReservationIDFromSearch(FennolioReminderForm_getReservationIDFromSearch);

            //Events from SuhNoteForm
            FennolioNoteForm.openResForm += new FennolioNoteForm.OpenResForm(FennolioNoteForm_openResForm);

            FennolioNoteForm.openDebtorDetailForm += new FennolioNoteForm.OpenDebtorDetailForm(FennolioNoteForm_openDebtorDetailForm);

            FennolioActivityLog.openResFunc += new FennolioActivityLog.openRes(FennolioActivityLog_openResFunc);
            FennolioActivityLog.openTransFunc += new FennolioActivityLog.openTrans(FennolioActivityLog_openTransFunc);
            FennolioActivityLog.openConfFunc += new FennolioActivityLog.openConf(FennolioActivityLog_openConfFunc);
            FennolioNoteForm.openQuotesForm += new FennolioNoteForm.OpenQuotesForm(FennolioNoteForm_openQuotesForm);
            FennolioNoteForm.openQuoteForm += new FennolioNoteForm.OpenQuoteForm(FennolioNoteForm_openQuoteForm);

            SuhQuote.evShowConfScreen += new SuhQuote.ShowConfScreen(SuhQuote_evShowConfScreen);
            ReservationEditForm.Saved += new EventHandler(bookingSaved);

            // Debtor, reservation-skin, calendar and copy-conference requests all open the
            // conference form through the same handler.
            SuhDebtorsLite.openConfFunc += new SuhDebtorsLite.openConf(FennolioActivityLog_openConfFunc);
            SuhDebtorDetails.openConfFunc += new SuhDebtorDetails.openConf(FennolioActivityLog_openConfFunc);
            SuhReserSkin1.openConfFunc += new SuhReserSkin1.openConf(FennolioActivityLog_openConfFunc);

            SuhConferences.callOpenResFunc += new SuhConferences.openConfFunc(FennolioActivityLog_openConfFunc);
            FennolioCopyConf.callOpenResFunc += new FennolioCopyConf.openConfFunc(FennolioActivityLog_openConfFunc);

            SuhUninvoiced.callerClickFunc += new SuhUninvoiced.doubleClickFunc(FennolioActivityLog_openConfFunc);
            SuhReservationDebtors.callerClickFunc += new SuhReservationDebtors.doubleClickFunc(openConfForm);

            SuhAccountTrack.callerClickFunc += new SuhAccountTrack.doubleClickFunc(putReserForm);

            CustomRibbonControl.callerRefreshFunc += new CustomRibbonControl.SuhCalndrRefreshFunc(refreshCalendar);
            SuhDayEndAnalysis.callerOpenSuhAllResersFunc += new SuhDayEndAnalysis.OpenSuhAllResersFunc(SuhMonthEndAnalysis_callerOpenSuhAllReservationsFunc);
            SuhMonthEndAnalysis.callerOpenSuhAllReservationsFunc += new SuhMonthEndAnalysis.OpenSuhAllReservationsFunc(SuhMonthEndAnalysis_callerOpenSuhAllReservationsFunc);

            // The filter sees mouse messages for the whole application, so movement over any
            // window resets the idle countdown.
            Application.AddMessageFilter(new MouseMessageFilter());
            MouseMessageFilter.MouseMove += new MouseEventHandler(OnGlobalMouseMove);

            this.Text = "CMS-" + SdlCache.ActiveVenueName;

            // Closes the splash that Main opened before the version and connection checks.
            mSplash.kill();
        }



        /// <summary>
        /// Reloads the server-side cache and then constructs a new SdlCache, which is not kept in
        /// any variable.
        /// </summary>
        void FennolioTablesSetup_refreshCache()
        {
            SdlDB.DBServer.LoadCache();
            SdlCache sc = new SdlCache(false);
        }

        /// <summary>
        /// The dialog is modal, so the calendar is repainted only after it closes, showing any
        /// changes it made.
        /// </summary>
        void SuhQuote_evShowConfScreen(int pConfID)
        {
            SuhConferenceForm confForm = new SuhConferenceForm(pConfID, DateTime.Now);
            confForm.ShowDialog(this);

            SuhConferences.rePaint();
        }
        void FennolioNoteForm_openQuoteForm(int pQuoteID)
        {
            SuhQuote sq1 = new SuhQuote(pQuoteID);
            sq1.Show(this);
        }

        /// <summary>
        /// Returns the QuoteID the quotes dialog holds after it closes, so the note form can link
        /// the chosen quote.
        /// </summary>
        int FennolioNoteForm_openQuotesForm(bool pAddNote)
        {
            ShSkins.SuhQuotes quotes = new ShSkins.SuhQuotes(false, pAddNote);
            quotes.ShowDialog(this);
            return quotes.QuoteID;
        }

        /// <summary>
        /// Opens an existing conference through SdlDB.OpenResForm, with a wait cursor shown while
        /// the form is built.
        /// </summary>
        void FennolioActivityLog_openConfFunc(int pReservationID)
        {
            Cursor.Current = Cursors.WaitCursor;
            SuhConferenceForm resForm = new SuhConferenceForm(pReservationID, DateTime.Now);
            {
                SdlDB.OpenResForm(resForm, pReservationID);
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Opens a reservation skin form for positive IDs through SdlDB.OpenForm; an ID of zero or
        /// below is ignored.
        /// </summary>
        void openConfForm(int reservationID)
        {
            if (reservationID > 0)
            {
                ShSkins.SuhReserSkin1 resForm = new ShSkins.SuhReserSkin1(reservationID, "");
                SdlDB.OpenForm(resForm, false);
            }
        }

        void FennolioActivityLog_openTransFunc(int pReservationID)
        {
            Cursor.Current = Cursors.WaitCursor;
            ShSkins.SuhTransSkin1 transForm = new ShSkins.SuhTransSkin1(pReservationID);
            transForm.ShowDialog(this);

            Cursor.Current = Cursors.Default;
        }

        void FennolioActivityLog_openResFunc(int pReservationID)
        {
            Cursor.Current = Cursors.WaitCursor;

            ShSkins.SuhReserSkin1 resForm = new ShSkins.SuhReserSkin1(pReservationID, "");
            {
                SdlDB.OpenResForm(resForm, pReservationID);
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// An ID of -1 with today's date opens the conference form for a new booking; the calendar
        /// is repainted when it closes.
        /// </summary>
        void CustomRibbonControl_ConferenceForm()
        {
            Cursor.Current = Cursors.WaitCursor;

            SuhConferenceForm bookConfForm = new SuhConferenceForm(-1, DateTime.Now.Date);
            {
                bookConfForm.ShowDialog(this);
            }

            SuhConferences.rePaint();

            Cursor.Current = Cursors.Default;
        }

        void CustomRibbonControl_SearchDiag()
        {
            Cursor.Current = Cursors.WaitCursor;

            SuhSearchForm bookConfForm = new SuhSearchForm(false);
            {

                bookConfForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Opens the search dialog with true and returns its reservation ID, turning any value
        /// below 1 into -1, so 0 gives -1.
        /// </summary>
        int FennolioReminderForm_getReservationIDFromSearch()
        {
            ShSkins.SuhSearchForm searchForm = new ShSkins.SuhSearchForm(true);
            searchForm.ShowDialog(this);
            if (searchForm.ReservationID < 1)
                return -1;
            else
                return searchForm.ReservationID;
        }

        void FennolioNoteForm_openDebtorDetailForm(int AccountID)
        {
            SuhDebtorDetails sdd = new SuhDebtorDetails(AccountID);
            sdd.ShowDialog(this);
        }

        /// <summary>
        /// The server is asked about conference status only in the corporate skin, because of
        /// short-circuit evaluation; conferences get the conference form and everything else the
        /// reservation form, both modal.
        /// </summary>
        void FennolioNoteForm_openResForm(int pResID)
        {
            if (SdlDB.CurrentApp == ShAppTypes.CorporateSkin && SdlDB.DBServer.IsConferenceReservation(pResID))
            {
                SuhConferenceForm bookConfForm = new SuhConferenceForm(pResID, DateTime.Now);

                bookConfForm.ShowDialog(this);
            }
            else
            {
                ShSkins.SuhReserSkin1 bookResForm = new ShSkins.SuhReserSkin1(pResID, "");

                bookResForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// The designer always creates components, so the login handlers are removed on every
        /// disposing call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    SuhUserLogin.callerLoginOK -= new SuhUserLogin.SuhUserLoginOK(ShLoginOK);
                    SuhUserLogin.callerLoginQuit -= new SuhUserLogin.SuhUserLoginQuit(ShQuit);

                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positive IDs only; the second overload also passes a form name to the reservation skin.
        /// </summary>
        void putReserForm(int pRreservationID)
        {
            if (pRreservationID > 0)
            {
                ShSkins.SuhReserSkin1 bookResForm = new ShSkins.SuhReserSkin1(pRreservationID, "");

                SdlDB.OpenResForm(bookResForm, pRreservationID);
            }
        }

        void putReserForm(int reservationID, string pFormName)
        {
            if (reservationID > 0)
            {
                ShSkins.SuhReserSkin1 bookResForm = new ShSkins.SuhReserSkin1(reservationID, pFormName);

                SdlDB.OpenResForm(bookResForm, reservationID);
            }
        }

        void refreshCalendar()
        {
            SuhConferences.rePaint();
        }

        /// <summary>
        /// Designer-built layout: status bar, image list, ribbon and calendar, with the Closing and
        /// Load handlers wired at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SuhMainForm));
            this.SuhStatusBar = new WelroVex.SuhStatusBar();
            this.ShImageList = new System.Windows.Forms.ImageList(this.components);
            this.customRibbonControl1 = new ShUISkins.CustomRibbonControl();
            this.SuhConferences = new SuhConferences();
            this.SuspendLayout();
            // 
            // SuhStatusBar
            // 
            resources.ApplyResources(this.SuhStatusBar, "SuhStatusBar");
            this.SuhStatusBar.IsSuperUser = false;
            this.SuhStatusBar.Name = "SuhStatusBar";
            this.SuhStatusBar.UserName = null;
            // 
            // ShImageList
            // 
            this.ShImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ShImageList.ImageStream")));
            this.ShImageList.TransparentColor = System.Drawing.Color.Purple;
            this.ShImageList.Images.SetKeyName(0, "");
            this.ShImageList.Images.SetKeyName(1, "");
            this.ShImageList.Images.SetKeyName(2, "");
            this.ShImageList.Images.SetKeyName(3, "");
            this.ShImageList.Images.SetKeyName(4, "");
            this.ShImageList.Images.SetKeyName(5, "");
            this.ShImageList.Images.SetKeyName(6, "");
            this.ShImageList.Images.SetKeyName(7, "");
            this.ShImageList.Images.SetKeyName(8, "");
            this.ShImageList.Images.SetKeyName(9, "");
            this.ShImageList.Images.SetKeyName(10, "");
            this.ShImageList.Images.SetKeyName(11, "");
            this.ShImageList.Images.SetKeyName(12, "");
            // 
            // customRibbonControl1
            // 
            this.customRibbonControl1.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.customRibbonControl1, "customRibbonControl1");
            this.customRibbonControl1.Name = "customRibbonControl1";
            // 
            // SuhConferences
            // 
            this.SuhConferences.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.SuhConferences, "SuhConferences");
            this.SuhConferences.Name = "SuhConferences";
            // 
            // SuhMainForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.SuhConferences);
            this.Controls.Add(this.customRibbonControl1);
            this.Controls.Add(this.SuhStatusBar);
            this.Name = "SuhMainForm";
            this.ShowInTaskbar = true;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SuhMainForm_Closing);
            this.Load += new System.EventHandler(this.SuhMainForm_Load);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Windows Forms requires a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            String vStartupVenue = "";
            String vStartupTreeLayout = "";

            try
            {
                bool createdNew;
                string mutexName;


                // Mutex names may not contain backslashes, so path separators and colons become
                // underscores; for example C:\App\cms.exe becomes C__App_cms.exe. Copies installed
                // in different folders can therefore run side by side.
                mutexName = Application.ExecutablePath;
                mutexName = mutexName.Replace("\\", "_");
                mutexName = mutexName.Replace("/", "_");
                mutexName = mutexName.Replace(":", "_");

                // Create a new mutex.
                Mutex m = new Mutex(true, mutexName,out createdNew);

                // createdNew is false when another process already holds a mutex with this name.
                if (!createdNew)
                {
                    MessageBox.Show("CMS is already running at '" + Application.ExecutablePath + "'\nPlease close that instance before starting a new one",
                            "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Builds the database layer for the corporate skin; the Active flag set next is
                // what the form constructor checks.
                new SdlDB(ShAppTypes.CorporateSkin);

                SdlDB.Active = true;

                // Stays visible until the form constructor or the catch block closes it.
                mSplash = new FennolioWaitDiag(SdlCache.GetAppName(ShAppTypes.CorporateSkin, false) + "\nLoading, please wait...", "");

                Version serverVersion = SdlDB.DBServer.GetServerVersion();
                Version programVersion = System.Reflection.AssemblyName.GetAssemblyName(Application.ExecutablePath).Version;

                // Development machines skip the version comparison entirely.
                if (SdlCache.IsLordaliaDevelopmentPC() == false)
                {

                    // Any difference in either direction triggers an upgrade when the server
                    // returns both a file name and contents. The file is written to that path,
                    // other program instances are closed, and the installer is started with the
                    // startup folder before this process exits.
                    if (serverVersion != programVersion)
                    {
                        string upgradeFileName = "";
                        byte[] fileContents = null;
                        SdlDB.DBServer.GetUpgradeInfo(ref upgradeFileName, out fileContents);
                        if (fileContents != null && upgradeFileName.Length > 0)
                        {
                            FileStream fs = new FileStream(upgradeFileName, FileMode.OpenOrCreate, FileAccess.Write);
                            BinaryWriter upgradeFileWriter = new BinaryWriter(fs);
                            upgradeFileWriter.Write(fileContents);
                            upgradeFileWriter.Close();
                            fs.Close();

                            if (File.Exists(upgradeFileName))
                            {
                                MessageBox.Show(SdlResources.getValue("strSWUpgrade"), "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                SdlDB.killLordaliaApps();
                                Process.Start(upgradeFileName, "/DIR=" + Application.StartupPath);
                                Application.Exit();
                                return;
                            }
                        }
                    }
                }

                SdlCache sc = new SdlCache(ShAppTypes.CorporateSkin);

                // Checked after the cache is built, since the active venue's database name comes
                // from it; on failure the upper-cased server and database names are shown and Main
                // returns before any form exists.
                if (SdlDB.DBServer.CheckSQLConnection(SdlCache.ActiveVenueContactDatabaseName)==false)
                {
                    String tempString = "Could not connect to SQL server" + 
                        "\n\nSERVER = " + SdlDB.DBServer.GetDataSource().ToUpper().Trim()+
                        "\n\nDATABASE = " + SdlDB.DBServer.GetDatabaseName().ToUpper().Trim();
                        ;
                    MessageBox.Show(tempString,"Lordalia");
                    return;
                }

                // Registers this device with the server, which can refuse it and supply the
                // message shown.
                DevicesDeviceExecuteInfo deviceInfo = SdlDB.InsertNewDevice(SdlDB.CurrentApp);
                if (deviceInfo.MayExecute == false)
                {
                    MessageBox.Show(deviceInfo.ExecuteMessage, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Application.Exit();
                    return;
                }



                // An argument goes to the venue when String.Compare orders it after "VenueID="
                // ignoring case, otherwise to the tree layout when it orders after "TreeLayout=";
                // either way the text past the prefix length is kept, so "VenueID=5" gives "5".
                foreach (string arg in args)
                {
                    if (String.Compare(arg, "VenueID=", true) > 0)
                        vStartupVenue = arg.Substring("VenueID=".Length);
                    else if (String.Compare(arg, "TreeLayout=", true) > 0)
                        vStartupTreeLayout = arg.Substring("TreeLayout=".Length);
                }

                Application.EnableVisualStyles();
                Application.Run(new SuhMainForm(vStartupVenue, vStartupTreeLayout));

                // Keeps the mutex reachable until Run returns, so the collector cannot release the
                // single-instance guard while the form is open.
                GC.KeepAlive(m);
            }
            catch (Exception ex)
            {
                // Closes the splash first so the error dialog is not left behind it.
                if (mSplash != null)
                    mSplash.kill();
                FennolioException.showException(new Exception("Unexpected error executing Lordalia CMS", ex), null, "Error");
            }
        }

        /// <summary>
        /// Runs when the login control reports success, both at start-up and after an idle lock or
        /// log-off.
        /// </summary>
        private void ShLoginOK(int userID)
        {
            customRibbonControl1.Enabled = true;
            customRibbonControl1.setUserView();

            Controls.Remove(mLogin);
            mLogin = null;

            SuhStatusBar.UserName = SdlCache.ActiveUser.Firstname + " " + SdlCache.ActiveUser.Lastname;
            SuhStatusBar.IsSuperUser = SdlCache.ActiveUser.IsSuperUser;

            // Paints the calendar in the active venue's default view.
            SuhConferences.rePaint(SdlCache.ActiveVenueDefaultCMSCalenderView);

            SdlConferenceTypes cTypes = SdlDB.DBServer.LoadConferenceTypes();
            // Warns when the list is missing, empty, or holds only inactive types; the Count check
            // keeps All from returning true on an empty list.
            if (cTypes.ConferenceTypes == null || cTypes.ConferenceTypes.Count <= 0 || cTypes.ConferenceTypes.All(T=>!T.IsActive))
            {
                System.Windows.Forms.MessageBox.Show(this, "Please setup Conference Types before creating bookings.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // Login can happen many times, so the previous connection is closed before a new one
            // is made.
            if (mWsConnection != null)
                mWsConnection.disconnect();
            // The connection reports each poll to onPolled and connection failures to
            // closeOnConnectError.
            mWsConnection = new cWsConnection(new cWsConnection.delPolled(onPolled), new cWsConnection.delConnectError(closeOnConnectError));
            mWs2SrvResers = new cReservations(mWsConnection);

            // Disposing the old timer ensures that only one idle timer ticks.
            if (mIdleTimer != null)
                mIdleTimer.Dispose();
            mIdleTimer = new System.Windows.Forms.Timer();
            mIdleTimer.Interval = mIdleInterval;
            mIdleTimer.Tick += new EventHandler(idleTimer_Tick);
            mIdleTimer.Start();
        }

        private void OnGlobalMouseMove(object sender, MouseEventArgs e)
        {
            // Stopping and starting restarts the full interval; before the first login, or after a
            // lock, the timer is null and nothing happens.
            if (mIdleTimer != null)
            {
                mIdleTimer.Stop();
                mIdleTimer.Start();
            }
        }

        /// <summary>
        /// Locks the screen after inactivity: the timer is removed, a login control for the current
        /// user is shown, and open forms are sent behind it. An existing login control is reused.
        /// </summary>
        private void idleTimer_Tick(Object sender, EventArgs e)
        {
            mIdleTimer.Stop();
            mIdleTimer.Dispose();
            mIdleTimer = null;

            if (mLogin == null)
                mLogin = new SuhUserLogin(true, SdlCache.ActiveUser.UserID);
            Controls.Add(mLogin);
            mLogin.SuhUserLoginShow(this);
            SdlDB.SendAllFormsToBack();
        }

        /// <summary>A booking window saved its booking.</summary>
        private void bookingSaved(object sender, EventArgs e)
        {
            tellServerRedraw(true, false);
        }

        /// <summary>
        /// Polling is stopped around the redraw call and then resumed.
        /// </summary>
        private void tellServerRedraw(bool bookingsChanged, bool productsChanged)
        {
            cWsConnection.stopPoll();

            mWs2SrvResers.calendarRedraw(bookingsChanged, productsChanged);

            cWsConnection.startPoll();
        }

        /// <summary>
        /// Shows a message and exits the application when the connection cannot be made.
        /// </summary>
        private void closeOnConnectError()
        {
            MessageBox.Show(SdlResources.getValue("strSWUpgrade"), "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
            closeApplication();
        }

        private void closeApplication()
        {
            if (mWsConnection != null)
                mWsConnection.disconnect();

            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// A server message is always shown first. Either stop flag ends the connection and shows
        /// any stop reason, but only mStopExecuting also closes the application.
        /// </summary>
        private void onPolled(kPollingInfo pollInfo)
        {
            if (pollInfo.mSrvMessage != null && pollInfo.mSrvMessage.Length > 0)
                MessageBox.Show(this, pollInfo.mSrvMessage, Name);

            if (pollInfo.mStopExecuting || pollInfo.mStopPolling)
            {
                mWsConnection.disconnect();
                if (pollInfo.mStopReason != null && pollInfo.mStopReason.Length > 0)
                {
                    MessageBox.Show(this, pollInfo.mStopReason, Name);
                }
                if (pollInfo.mStopExecuting)
                {
                    closeApplication();
                }
            }
        }

        private void ShQuit()
        {
            closeApplication();
        }

        /// <summary>
        /// Runs on load and on log-off: the ribbon is disabled, open forms are closed and the
        /// connection is dropped before the venue login is shown. A login control left from an idle
        /// lock is reused instead.
        /// </summary>
        void ShowLogin()
        {
            customRibbonControl1.Enabled = false;
            SdlDB.killOpenForms(this);

            if (mWsConnection != null)
                mWsConnection.disconnect();


            if (mLogin == null)
                mLogin = new SuhUserLogin(mVenueNum);

            Controls.Add(mLogin);
            mLogin.SuhUserLoginShow(this);
        }

        /// <summary>
        /// If no usable conference product exists, the program closes after the message even though
        /// the login is already shown.
        /// </summary>
        private void SuhMainForm_Load(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Maximized;

            ShowLogin();
            
            if (!checkConfProducts())
            {
                MessageBox.Show(this, SdlResources.getValue("strNoConfProd"), "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
                closeApplication();
            }

        }

        /// <summary>
        /// Type and product IDs below 1000 are skipped. It returns true on the first active product
        /// whose type is an active conference type; for example type 1005 with product 1200 of that
        /// type gives true, while a product 999 is never checked.
        /// </summary>
        private bool checkConfProducts()
        {
            foreach (SdhProductType pT in SdlCache.ProductTypes)
            {
                if (pT.ProductTypeID < 1000)
                    continue;
                if (!pT.IsActive)
                    continue;

                if (pT.IsConference)
                {
                    foreach (SdhProduct pr in SdlCache.Products)
                    {
                        if (pr.ProductID < 1000)
                            continue;
                        if (!pr.IsActive)
                            continue;
                        if (pr.ProductTypeID == pT.ProductTypeID)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only EndpointNotFoundException is caught here; it is shown unless SdlDB.IgnoreException
        /// is set, and the connection is closed in either case.
        /// </summary>
        private void SuhMainForm_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                SdlDB.DBServer.LogOut(SdlCache.ActiveUserID, SdlDB.CurrentApp);    
            }
            catch (EndpointNotFoundException exx)
            {
                if (SdlDB.IgnoreException == false)
                    FennolioException.showException(exx, this, "Cannot Connect to Server");
            }
            
            if (mWsConnection != null)
                mWsConnection.disconnect();
        }

        /// <summary>
        /// Always switches the calendar to view 1.
        /// </summary>
        void CustomRibbonControl_callerChangeView()
        {

            Cursor.Current = Cursors.WaitCursor;
            SuhConferences.changeView(1);
            Cursor.Current = Cursors.Default;
        }

        void CustomRibbonControl_callerResize(int height)
        {
        }

        /// <summary>
        /// Opens the all-reservations dialog with the default value of its FormType enum; the
        /// day-end and month-end events both use it.
        /// </summary>
        void SuhMonthEndAnalysis_callerOpenSuhAllReservationsFunc()
        {
            SuhAllReservations frmAll = new SuhAllReservations(default(SuhAllReservations.FormType));
            frmAll.ShowDialog(this);
        }

        /// <summary>
        /// Shared by Main, which creates it, and the form constructor, which closes it.
        /// </summary>
        static FennolioWaitDiag mSplash = null;
    }
}
