/*
 * Runs the server window. The constructor checks the SQL Server version, runs the database
 * scripts, loads the caches and shows a summary, then starts a one-second timer. That timer
 * finishes start-up once mTimerActive allows it: it checks that every user table has a primary
 * key, starts background SQL repairs on a non-slave database, wires the upgrade and FTP events,
 * loads registry, backup and interface settings and starts the CRS, interface, stock, backup and
 * GOA timers. startListen publishes the shared cSrvEvents instance through .NET Remoting, and
 * workstations then connect, poll and disconnect through this form's handlers, which touch the
 * shared workstation list only while holding mConnectMutex. Until mMayClose is set, closing the
 * window only minimizes it behind the notify icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Data;
using System.Data.SqlTypes;
using System.Net.NetworkInformation;
using System.IO;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;
using static JalvaVel.LordaliaWCF.Structs;
using static JalvaVel.LordaliaWCF.Constants;
using ShInterface;
using ShCRSInterface;
using SlRemoting;
using LANREVO;
using ShSrv2Web;
using System.ServiceModel;
using ShMSOffice;
using Timer = System.Windows.Forms.Timer;
using SdlDB = JalvaVel.SdlDB;
using Environment = System.Environment;
using Config = SBase.Config;

namespace ShSERVER
{
	public partial class cShServer : FormTemplate
	{
		/// <summary>
		/// Venue record loaded in the constructor unless a restart is pending. Start-up reads its
		/// CRSActive flag and CRS timer speed, and the first message shows its CRS address.
		/// </summary>
		private SdlVenueInfo mActiveVenue;
		/// <summary>
		/// Set when the SQL Server major version is below 9, after the download offer; the
		/// constructor then returns before scripts, caches and the start-up timer.
		/// </summary>
		private Boolean mCloseApplication;
		private Boolean mIsBusy;

		/// <summary>
		/// The active flags and error texts of the telephone, POS and web interfaces are copied
		/// into each matching workstation's polling state in onWsPolled.
		/// </summary>
		private Boolean mTelActive;
		private String mTelPath ;
		public ShInterface.TelInfo mTelInfo ;
		public String mTelError ;

		private String mPosPath ;
		private Boolean mPosActive ;
		public ShInterface.PosInfo mPosInfo ;
		public String mPosError ;

		private Boolean mAPIActive ;
		public String mAPIError ;
		private String mTempFile;
		private Random mRandomName;
		private String mProductname;
		/// <summary>
		/// Both are loaded once in Timer_Tick, after the interface settings.
		/// </summary>
		private SdhTransaction mTran;
		private SdhReservation mRes;
		// Telephone
		private String mComment;
		private DateTime mCalldate;
		private String mCallcost;
		private String mCallext;
		private String mCalltype;
		private String[] mUnUsedExts;       

		// BACKUPS
		const Int32 BACKUPINTERVAL = 1000*60*60*24;

		// CRS
		private ShCRSInterface.ShCRSInterface mShCRS;

		private ToolTip mToolTip;

		private DateTime mLastChecked;

		/// <summary>
		/// Starts at -1. It appears in the first message after the letters LO and is passed to
		/// UpdateDBScripts.
		/// </summary>
		private Int32 mVenueID;
		private cSrvEvents mSrvEvents;
		private cWebVersion mWebVersion;
		private cVersioning mWsVersion;
		/// <summary>
		/// Filled in the constructor with the machine name, start time, a poll interval of 1500 and
		/// the executable's version. onWsConnect hands it to each connecting workstation.
		/// </summary>
		private kServerInfo mServerInfo;
		/// <summary>
		/// Reset to 0 whenever showFirstMessage rebuilds the summary.
		/// </summary>
		private int mMsgCount;
		private Boolean mRichTextBoxBusy;

		/// <summary>
		/// Static service hosts. When mDBHost is null, the first message shows Unavailable for the
		/// ports and Remote Host for the database server.
		/// </summary>
		private static ServiceHost mDBHost = null;
		private static ServiceHost mAPIHost = null;

		/// <summary>
		/// Dispose only really disposes while this is true; Timer_Tick sets it before closing on a
		/// failed primary key check.
		/// </summary>
		private Boolean mMayClose;
		private Boolean mIgnoreEvents;
		/// <summary>
		/// One-shot start-up timer; Timer_Tick stops it and drops the reference on its first tick
		/// that gets past the mTimerActive check.
		/// </summary>
		private Timer mTimer;
		/// <summary>
		/// Gate for Timer_Tick, whose ticks do nothing while this is false. doScripts holds it
		/// false while scripts run and sets it true afterwards, or at once on a replication slave.
		/// </summary>
		private Boolean mTimerActive;

		/// <summary>
		/// onWsDisconnect empties and nulls this list when at most one workstation is registered.
		/// </summary>
		private List<kReservationOpenInfo> mOpenResers;

		private bool mBackupSettingLoaded;
		/// <summary>
		/// Remoting reference returned by Marshal in startListen, kept so stopListen can release
		/// it; null while not listening.
		/// </summary>
		private System.Runtime.Remoting.ObjRef mService;

		private Boolean mWebActive;
		private String mWebError;

		private Boolean mAllowSurveyChange;

		private ShCRSInterface.GuestOnlineAccount mGOA;

		private System.Windows.Forms.RichTextBox richTextBox;
		private System.Windows.Forms.Label VersionLabel;
		private System.Windows.Forms.Button buttonUpgrade;
		private System.Windows.Forms.CheckBox checkBoxPrompt;
		private System.Windows.Forms.GroupBox UpgradeGroupBox;
		private System.Windows.Forms.ComboBox UpgradeComboBox;
		private System.Windows.Forms.Label labelCheck;
        private System.Windows.Forms.ContextMenu CustomContextMenu;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.NotifyIcon CustomNotifyIcon;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Button BackupButton;
        private System.Windows.Forms.Button RestoreButton;
        private System.Windows.Forms.GroupBox BackUpGroupBox;
        private System.Windows.Forms.Button SendFileButton;
        private System.Windows.Forms.TextBox textBoxPath;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Label labelPath;
        private System.Windows.Forms.FolderBrowserDialog BackupFolderBrowserDialog;
        private System.Windows.Forms.GroupBox InterfaceGroupBox;
        private System.Windows.Forms.GroupBox POSGroupBox;
        private System.Windows.Forms.CheckBox POSActiveCheckBox;
        private System.Windows.Forms.GroupBox TELGroupBox;
        private System.Windows.Forms.CheckBox TELActiveCheckBox;
        private System.Windows.Forms.Timer InterfaceTimer;
        private System.Windows.Forms.Button POSSetupButton;
        private System.Windows.Forms.Button TELSetupButton;
        private System.Windows.Forms.GroupBox IntSettingGroupBox;
        private System.Windows.Forms.ComboBox IntTimerSpeedComboBox;
        private System.Windows.Forms.Label TimerSpeedLabel;
        private System.Windows.Forms.Label WebVersionLabel;
        private System.Windows.Forms.CheckBox StartupCheckBox;
        private System.Windows.Forms.Timer CRSTimer;
        private System.Windows.Forms.CheckBox CRSCheckBox;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.Timer BackUpTimer;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox APIActiveCheckBox;
        private System.Windows.Forms.TextBox APIPortTextBox;
        private System.Windows.Forms.Label PortLabel;
        private CheckBox checkBoxMajesticActive;
        private CheckBox checkBoxSurveyInterfaceActive;
        private CheckBox checkBoxManualControl;
        /// <summary>
        /// Starts at SqlDateTime.MinValue and is set to the current time after the start-up backup
        /// in Timer_Tick.
        /// </summary>
        private DateTime mBackupTime;
        private Label label1;
        private ComboBox comboBoxVenueBackupSetting;
        private CheckBox BackupCheckBox;
        private CheckBox checkBoxeGuestSurvActive;
        private CheckBox checkBoxRevinateActive;
        private CheckBox checkBoxEverlyticActive;
        private Timer FiveMinuteTimer;

        private Timer GOATimer;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Label FiscalLabel;
        private ComboBox FiscalComboBox;
        private GroupBox groupBoxReplication;
        private Label labelReplicationType;
        private Button buttonOpenConfigDS;
        private Button buttonStartDS;
        private Button buttonReloadDS;
        private Button buttonConfigureDS;
        private Button buttonOpenLogDS;
        private Button buttonStopDS;
        private Button buttonDeleteDS;
        private Button buttonCreateDS;
        private TextBox textBoxTimerDS;
        private Label label3;
        private Button buttonSupport;
        private Timer timerDS;
        private Button RemoteSupButton;
        private CheckBox checkBoxTorqueActive;
        private Timer StockTimer;
        
		public cShServer()
        {
			// Error texts start empty so the polling state carries an empty string, not null,
			// until something sets an error.
			mTelError = "";
			mPosError = "";
            mAPIError = "";
			mLastChecked = DateTime.Now;
			mVenueID = -1;
			mWebError = "";
            mBackupTime = SqlDateTime.MinValue.Value;

			// This call is required by the Windows Form Designer.
			InitializeComponent();

			getVenueDetails();

            AssemblyName tempFile = System.Reflection.AssemblyName.GetAssemblyName(Application.ExecutablePath);
			VersionLabel.Text = "Installed Version " + tempFile.Version.Major.ToString() + "."	+ tempFile.Version.Minor.ToString() + "." + tempFile.Version.Build.ToString() + "." + tempFile.Version.Revision.ToString();

            // Fill mServerInfo
            mServerInfo.mComputerName = Environment.MachineName;
            mServerInfo.mStartedDate = DateTime.Now;
            mServerInfo.mPollInterval = 1500;
            mServerInfo.mVersion = tempFile.Version;

            // Without a database (getVenueDetails has said so in the window) start-up ends here:
            // the window stays up hosting the data service.
            if (!SdlDB.Active) return;

            String sql="";
            // A major version below 9 is older than SQL Server 2005, as the prompt says. The user
            // may fetch an installer package, and either way construction stops.
            if (SdlDB.DBServer.GetSQLVersion()<9)
            {
                if(MessageBox.Show(this,"You must first upgrade to SQL Server 2005 or higher\n\n Would you like to download it now ?","Lordalia",MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
                {
                    // The 32-bit package is the default and the 64-bit one is used on a 64-bit OS.
                    // It is downloaded only if the zip is not already in the start-up folder, so a
                    // later run reuses it.
                    sql = "SQL2005_32.zip";

                    if (SdlDB.Is64bitOS())
                        sql = "SQL2005_64.zip";

                    if(!File.Exists(Application.StartupPath + "\\" + sql))
                    {
                        mSplash.changeLabel("Downloading SQL update.\n\nPlease wait...");
                        FTPClient.DownloadFile(sql, Application.StartupPath + "\\" + sql, FTPFileType.NONE);
                    }

                    MessageBox.Show(this, "Download Complete\n\nPlease contact Lordalia support for installation instructions", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);

                }

                mCloseApplication = true;
                return;
            }

            // UpdateDBScripts inside doScripts may set doRestart. That flag decides whether the
            // caches load below and whether Timer_Tick hands over to menuItem4 instead of
            // finishing start-up.
            doScripts();

            // With a restart pending, the caches, mActiveVenue, the first message and the event
            // hooks are all skipped. Timer_Tick then returns before using any of them.
            if (!doRestart)
            {
                // Load caches
                mSplash.changeLabel("Loading caches.\n\nPlease wait...");

                SdlCache tempSqlCache = new SdlCache(true);
                mActiveVenue = SdlDB.DBServer.GetActiveVenue();

                this.showFirstMessage();

                CustomNotifyIcon.Text = SdlCache.ActiveVenueName;

                // Init references
                ShCRSInterface.ShCRSInterface.evShowTextMessage += new ShCRSInterface.ShCRSInterface.delShowTextMessage(this.showTextMessage);
                ShCRSInterface.GuestOnlineAccount.evShowTextMessage += new ShCRSInterface.GuestOnlineAccount.delShowTextMessage(this.showBaseTextMessage);  
            }
            // The Torque checkbox is enabled only for the venue IDs listed here; for every other
            // venue it keeps its designer state.
            if (SdlCache.ActiveVenueID == 9464 || SdlCache.ActiveVenueID == 15837 || SdlCache.ActiveVenueID == 15904 || SdlCache.ActiveVenueID == 16904 ||
                SdlCache.ActiveVenueID == 16228 || SdlCache.ActiveVenueID == 16897 || SdlCache.ActiveVenueID == 16898 || SdlCache.ActiveVenueID == 17251 ||
                SdlCache.ActiveVenueID == 17257 || SdlCache.ActiveVenueID == 18025 || SdlCache.ActiveVenueID == 18232 || SdlCache.ActiveVenueID == 18702 ||
                SdlCache.ActiveVenueID == 19653 || SdlCache.ActiveVenueID == 9684 || SdlCache.ActiveVenueID == 2225)
            {
                this.checkBoxTorqueActive.Enabled = true;
            }
            // Tooltips appear at once and stay for 5000 ms.
            this.mToolTip = new ToolTip();
            this.mToolTip.AutoPopDelay = 5000;
            this.mToolTip.InitialDelay = 0;
            this.mToolTip.ReshowDelay = 0;
            this.mToolTip.ShowAlways = true;

            // Use timer to load account stuff
            this.mTimer = new Timer();
            this.mTimer.Interval = 1000;
            this.mTimer.Tick += new EventHandler(Timer_Tick);
            // The first tick comes about a second after construction, once the window's message
            // loop is running. Ticks are ignored until mTimerActive is true.
            this.mTimer.Enabled = true;
            this.mTimer.Start();
        }

        /// <summary>
        /// A database counts as a replication slave when the IDPrefix in Lordalia.config is above 1.
        /// A missing or null IDPrefix gives 0, which is treated as not a slave.
        /// </summary>
        private Boolean IsSymDSSlave()
        {
            Int32 intIDPrefix = 0;
            Config config = new Config();
            config.ReadXml(AppDomain.CurrentDomain.BaseDirectory + "\\Lordalia.config");
            // Only the first AppSettings row is read, and the file is read again on every call. An
            // IDPrefix of "2" makes a slave; "1" or a missing value does not. Convert.ToInt32
            // throws on a non-numeric value.
            if (!config.AppSettings[0].IsIDPrefixNull()) { intIDPrefix = Convert.ToInt32(config.AppSettings[0].IDPrefix); }
                    
            return (intIDPrefix > 1);
        }
        /// <summary>
        /// Runs the database update scripts and then opens the mTimerActive gate. A replication
        /// slave skips the scripts and opens the gate at once, since its schema comes from the
        /// primary server.
        /// </summary>
        private void doScripts()
        {
            //if our database is a slave to a prime server dont bother doing any of this.
            if (IsSymDSSlave())
            {
                mTimerActive = true;
                return;
            }
            
            
            mSplash.changeLabel("Checking DB scripts.\n\nPLEASE DO NOT CLOSE THIS APPLICATION");
            this.Cursor = Cursors.WaitCursor;
            mTimerActive = false;
            // The update runs synchronously on the UI thread under a wait cursor, and it may set
            // doRestart by reference.
            SdlDB.UpdateDBScripts(mVenueID, "",ref doRestart);
            mTimerActive = true;
            this.Cursor = Cursors.Default;
        }


		/// <summary>
		/// Hooked to FTPClient in Timer_Tick: shows the upload result and re-enables the backup
		/// buttons that the upload had disabled.
		/// </summary>
		private void FTPClient_evUploadResult(String pMessage)
		{
			this.showTextMessage(pMessage);
			this.doBackupButtonEnabled(true);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Until mMayClose is set, disposing only minimizes the window and hides it from the
			// taskbar. The early return skips base.Dispose, so the server keeps running behind the
			// notify icon.
			if (!mMayClose)
			{
				base.WindowState = FormWindowState.Minimized;
				if(this.ShowInTaskbar) this.ShowInTaskbar = false;
				return;
			}

			// The text box is marked busy and the tray icon hidden before the components are
			// disposed, so no stale icon stays in the notification area.
			mRichTextBoxBusy = true;
            CustomNotifyIcon.Visible = false;

			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        // segments
        private void showFirstMessage()
        {
            try
            {
                mMsgCount = 0;

                string sTitle = "";
                string sMsg = "";

                this.richTextBox.Clear();
                if (SdlDB.Active)
                {                    
                    sMsg = "Venue : " + SdlCache.ActiveVenueName + " (LO" + mVenueID.ToString() + ")\nPC Name : " + Environment.MachineName + "\nIP Address : " + SdlDB.GetCurrentIP() ;
                    // The cloud port takes the four characters after the last colon in endpoint
                    // 2's address and adds 200; an address ending ":8000/" gives 8200. Endpoints 1
                    // and 2 are read by position, so the host's endpoint order matters. sTitle is
                    // empty, so PadRight gives a separator of 100 dashes.
                    sMsg+= "\nDirectory : " + Application.StartupPath + "\nCloud Server Port : " + (ShSERVER.cShServer.mDBHost == null ? "Unavailable" : (Convert.ToInt32(ShSERVER.cShServer.mDBHost.Description.Endpoints[2].Address.ToString().Substring(ShSERVER.cShServer.mDBHost.Description.Endpoints[2].Address.ToString().LastIndexOf(":") + 1, 4)) + 200).ToString()) + "\nDatabase Server : " + (ShSERVER.cShServer.mDBHost == null ? "Remote Host" : ShSERVER.cShServer.mDBHost.Description.Endpoints[2].Address.ToString()) + "\nDevice Server : " + (ShSERVER.cShServer.mDBHost == null ? "Unavailable" : ShSERVER.cShServer.mDBHost.Description.Endpoints[1].Address.ToString()) + "\nSRS Server : " + mActiveVenue.CRSAddress + "\nSQL Server : " + SdlDB.DBServer.GetDataSource() + "   -   Database Name : " + SdlDB.DBServer.GetDatabaseName() + "\n" + sTitle.PadRight(100, '-') + "\n\n";
                    this.richTextBox.Text = sMsg;
                }
                else
                {
                    SdlDB.WriteLog("Base not set ShServer in showFirstMessage()", SdlDB.LogType.ERROR);
                }
            }
            catch (Exception e)
            {
                // Any error while building the summary is only logged. The text box may then stay
                // cleared.
                SdlDB.WriteLog(e, SdlDB.LogType.ERROR);
            }
        }

        #region Initialisation events

        // Occurs by default when the form is loaded/displayed.
        private void Timer_Tick(object sender, EventArgs e)
        {
            // The first tick that gets past this check stops the timer and drops it, so the rest
            // of start-up runs exactly once.
            if (!mTimerActive) return;

            mTimer.Stop();
            mTimer = null;

            // With a restart pending, start-up is handed to menuItem4's click handler, and nothing
            // else below runs.
            if (doRestart)
            {
                this.menuItem4.PerformClick();
                return;
            }
            mSplash.changeLabel("Verifying Database...");
            //check for primary keys
            try
            {
                //check for no primary keys
                if (SdlDB.DBServer.CountRows("sysobjects so", "where so.type = 'u' and so.name not like 'sym_%' and so.name not like 'dba_%' and so.name <> 'dtproperties' and so.name not in (SELECT TABLE_NAME FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE WHERE TABLE_NAME not like 'sym_%' AND TABLE_NAME <> 'dtproperties' AND OBJECTPROPERTY(OBJECT_ID(CONSTRAINT_SCHEMA + '.' + QUOTENAME(CONSTRAINT_NAME)), 'IsPrimaryKey') = 1)") > 0)
                {
                    SdlDB.WriteLog("Could not verify primary IDs, please contact Lordalia Support to verify.", SdlDB.LogType.ERROR);
                    MessageBox.Show("Could not verify primary IDs, please contact Lordalia Support to verify.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Opens support through the support button, then sets mMayClose so that Close
                    // really disposes the form instead of minimizing it.
                    buttonSupport.PerformClick();
                    mMayClose = true;
                    this.Close();
                    return;
                }

            }
            catch (Exception ex)
            {
                // If the check itself throws, the error is logged and shown and the application
                // closes the same way, but without opening support.
                SdlDB.WriteLog(ex, SdlDB.LogType.ERROR);
                SdlDB.WriteLog("Could not verify primary IDs, please contact Lordalia Support to verify.", SdlDB.LogType.ERROR);
                MessageBox.Show("Could not verify primary IDs, please contact Lordalia Support to verify.\n\n" + ex.Message, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                mMayClose = true;
                this.Close();
                return;
            }
            //if we are a slave to a prime server dont run the background scripts.
            if (!IsSymDSSlave())
            {
                Thread t = new Thread(new ThreadStart(runBackgroundScripts));
                t.Priority = ThreadPriority.Normal;
                t.IsBackground = true;
                t.Start();
            }

            // LinkContacts runs first, then MetaUpdateSequences with @SeqID set to the venue's ID
            // prefix.
            SdlDB.DBServer.SetDataSetStoredProcedure1("LinkContacts");

            List<DBParam> pParam = new List<DBParam>();
            DBParam LookupParam;

            LookupParam = new DBParam();
            LookupParam.Name = "@SeqID";
            LookupParam.DBType = SqlDbType.Int;
            LookupParam.Value = SdlCache.ActiveVenueIDPrefix;
            pParam.Add(LookupParam);

            SdlDB.DBServer.SetDataSetStoredProcedure2("MetaUpdateSequences", pParam);

            mSplash.changeLabel("Loading caches.\n\nPlease wait...");

            FTPClient.evUploadResult += new FTPClient.delUploadResult(FTPClient_evUploadResult);

            this.Text = "SRV-" + SdlCache.ActiveVenueName;

            // CRS processing can only be switched on for a venue whose record has CRSActive set.
            this.CRSCheckBox.Enabled = mActiveVenue.CRSActive;

            this.mWebVersion = new ShSrv2Web.cWebVersion();
            this.mWebVersion.activate(mServerInfo.mVersion, ShSrv2Web.cWebVersion.eWebCheckUpgrades.mCheckUpgrades);
            this.mWebVersion.evTextMessages += new ShSrv2Web.cWebVersion.delTextMessages(showTextMessage);
            this.mWebVersion.evCheckMayDoUpgrade += new ShSrv2Web.cWebVersion.delCheckMayDoUpgrade(checkMayDoUpgrade);
            // The download prompt handler is attached only if checkBoxPrompt is checked at this
            // point, which comes before loadRegistryValues runs.
            if (this.checkBoxPrompt.Checked) this.mWebVersion.evCheckMayDownload += new ShSrv2Web.cWebVersion.delCheckMayDownload(checkMayDownload);

            this.mWsVersion = new cVersioning();       

            mSplash.changeLabel("Reading registry.\n\nPlease wait...");
            // Registry values load before BackupCheckBox is read below, so the start-up backup
            // follows the stored setting.
            this.loadRegistryValues();

            this.loadReplicationInfo();

            // Clean up
			SdlDB.DBServer.RemoveAllReservations();

            if(BackupCheckBox.Checked)
            {
                // When backups are enabled, a backup runs at start-up and mBackupTime records
                // when.
                this.onBackupNow(false);
				mBackupTime = DateTime.Now;
            }

            try
            {
                // Any error from FixAgentRates is ignored, and start-up continues.
                SdlDB.DBServer.FixAgentRates();
            }
            catch { }

            this.mTelInfo = new ShInterface.TelInfo();
            this.mTelInfo.LoadAll();

            this.mPosInfo = new ShInterface.PosInfo();
            this.mPosInfo.LoadAll();

            // Miscellaneous
            this.mRandomName = new Random(DateTime.Now.Millisecond);
            this.mIsBusy = false;
            this.mTran = SdlDB.DBServer.LoadTransaction(TransactionTypes.NONE);
            this.mRes = SdlDB.DBServer.LoadReservation();

            // Load our dependancies
            TabletPOS tabletpoints = new TabletPOS();

            this.loadTimerInfo();

            this.CustomNotifyIcon.Visible = true;

            // The splash closes only after the caches, registry, backups and interfaces are
            // loaded, just before listening starts.
            this.mSplash.kill();

            this.doBackupButtonEnabled(true);

            // If listening fails, startListen has already shown the error and stopped. The timers
            // and surveys below still start.
            this.startListen();

            this.doSurveys();

            this.CRSTimer.Enabled = true;
            // CRSTimerSpeed is in minutes; a speed of 5 gives 300000 ms. A speed of 0 would give
            // an interval the timer rejects.
            this.CRSTimer.Interval = mActiveVenue.CRSTimerSpeed * 60000;
            this.CRSTimer.Start();

            this.InterfaceTimer.Start();

            this.StockTimer.Enabled = true;
            this.StockTimer.Interval = 30000; //30 seconds
            this.StockTimer.Start();

            SdlDB.DBServer.StartPayBayListeners();

            BackUpTimer.Start();


            // The GOA timer fires every 3 seconds.
            GOATimer.Interval = 3000;
            GOATimer.Start();
            mWebVersion.updateVenueSupport();

            // Sends the current survey and Majestic checkbox states to the venue record.
            SdlDB.DBServer.UpdateVenueInfoPMS(this.checkBoxSurveyInterfaceActive.Checked, this.checkBoxMajesticActive.Checked);
            
            // Caches whether this venue may use the web service, GOA online accounts and eGuest,
            // so other code can read the flags without a database call.
            SdlCache.ActiveVenueAllowSMSWebservice = SdlDB.DBServer.MayExecuteApp(WTGAPP.WEBSERVICEACCESS);
            SdlCache.ActiveVenueAllowGOA = SdlDB.DBServer.MayExecuteApp(WTGAPP.GOAONLINEACCOUNT);
            SdlCache.ActiveVenueAllowEGuest = SdlDB.DBServer.MayExecuteApp(WTGAPP.EGUEST);

            Application.DoEvents();
        }
        private void runBackgroundScripts()
        {
            try
            {
                // Start and finish are both written with LogType.ERROR.
                SdlDB.WriteLog("Starting background scripts", SdlDB.LogType.ERROR);
                string sqlcheck = "";

                // Reversed_SalesReconID is cleared on every row of both tables first, so the
                // daily-end step below fills it again from scratch on each run.
                sqlcheck = "UPDATE SdTransactions SET Reversed_SalesReconID = NULL WHERE Reversed_SalesReconID IS NOT NULL;";
                SdlDB.DBServer.SetDataSet1(sqlcheck);
                sqlcheck = "UPDATE SdQuoteTransactions SET Reversed_SalesReconID = NULL WHERE Reversed_SalesReconID IS NOT NULL;";
                SdlDB.DBServer.SetDataSet1(sqlcheck);

                //DB Optimization - Updating Cancelled Transactions
                //Set Monthend
                sqlcheck = "UPDATE SdTransactions SET Reversed_MonthEndID = (select min(M.MonthEndID) from SdlMonthEnds M (nolock) where M.MonthEndID >= SdTransactions.MonthEndID AND M.MonthEndDate > SdTransactions.DateChanged) WHERE SdTransactions.Reversed_MonthEndID IS NULL AND SdTransactions.Cancel_TransactionID IS NOT NULL AND SdTransactions.MonthEndID IS NOT NULL;";
                SdlDB.DBServer.SetDataSet1(sqlcheck);

                //Set Daily End
                sqlcheck = "UPDATE SdTransactions SET Reversed_SalesReconID = (select min(D.SalesReconID) from SdSalesRecon D (nolock) where D.SalesReconID >= SdTransactions.SalesReconID AND D.SalesReconDate > SdTransactions.DateChanged) WHERE SdTransactions.Reversed_SalesReconID IS NULL AND SdTransactions.Cancel_TransactionID IS NOT NULL AND SdTransactions.SalesReconID IS NOT NULL;";
                SdlDB.DBServer.SetDataSet1(sqlcheck);

                //Update Cash Up
                sqlcheck = "SELECT CashUpNumber, DateCashedUp, UserID into #TmpCashups FROM SdTransactions T (NOLOCK) where CashUpNumber IS NOT NULL group by CashUpNumber,DateCashedUp,UserID order by CashUpNumber; UPDATE SdTransactions SET Reversed_CashUpNumber = (select min(T.CashUpNumber) from #TmpCashups T (nolock) where T.CashUpNumber >= SdTransactions.CashUpNumber AND T.DateCashedUp > SdTransactions.DateChanged and T.UserID = SdTransactions.Change_UserID) WHERE SdTransactions.Reversed_CashUpNumber IS NULL AND SdTransactions.Cancel_TransactionID IS NOT NULL AND SdTransactions.CashUpNumber IS NOT NULL; DROP TABLE #TmpCashups;";
                SdlDB.DBServer.SetDataSet1(sqlcheck);
                
                SdlDB.WriteLog("Background scripts executed successfully !", SdlDB.LogType.ERROR);
            }
            catch (Exception e)
            {
                SdlDB.WriteLog(e, SdlDB.LogType.ERROR);
            }
        }
        #endregion

		// Misc - Loaders
		#region Misc - Loaders

        // Occurs after Timer_Tick event for connecting to the remote service
		public Boolean startListen()
		{
			// Releasing any earlier publication first means a second call does not publish the
			// service twice.
			this.stopListen();
            bool startedSucdessfully = false;
            try
            {
                this.displayVersionInfo(false);

                // cSrvEvents.mInstance is a single shared object, so the remote calls from all
                // workstations arrive at the handlers attached below.
                this.mSrvEvents = cSrvEvents.mInstance;
                this.mSrvEvents.evConnectionStart += new cSrvEvents.delConnectionStart(onWsConnect);
                this.mSrvEvents.evConnectionStop += new cSrvEvents.delConnectionStop(onWsDisconnect);
                this.mSrvEvents.evConnectionPoll += new cSrvEvents.delConnectionPoll(onWsPolled);

                // The CRS and GOA redraw events are static, so these handlers are attached at type
                // level, not to one instance.
                ShCRSInterface.ShCRSInterface.evReservationsCalendarRedraw += new ShCRSInterface.ShCRSInterface.delReservationsCalendarRedraw(onRedrawCalendars);
                ShCRSInterface.GuestOnlineAccount.evReservationsCalendarRedraw += new ShCRSInterface.GuestOnlineAccount.delReservationsCalendarRedraw(onRedrawCalendars);
                //Event for POS calendar
                this.mSrvEvents.evReservationsCalendarRedraw += new cSrvEvents.delReservationsCalendarRedraw(onRedrawCalendars);
                this.mSrvEvents.evReservationsCheckBusyResers += new cSrvEvents.delReservationsCheckBusyResers(onReservationsAddBusyResers);
                this.mSrvEvents.evReservationsDropBusyResers += new cSrvEvents.delReservationsDropBusyResers(onReservationsDropBusyResers);
                this.mSrvEvents.evBlockRoomTell += new cSrvEvents.delBlockRoomTell(mSrvEvents_evBlockRoomTell);
                this.mSrvEvents.evDatabaseBackup += new cSrvEvents.delDatabaseBackup(onDatabaseBackup);
                
                this.mSrvEvents.evInternetGetRegions += new cSrvEvents.delInternetGetRegions(onInternetGetRegions);
                this.mSrvEvents.evInternetSaveRegion += new cSrvEvents.delInternetSaveRegion(onInternetSaveRegion);
                this.mSrvEvents.evInternetGetGradings += new cSrvEvents.delInternetGetGradings(onInternetGetGradings);
                this.mSrvEvents.evInternetSaveGrading += new cSrvEvents.delInternetSaveGrading(onInternetSaveGrading);
                this.mSrvEvents.evInternetGetSalesChannels += new cSrvEvents.delInternetGetSalesChannels(onInternetGetSalesChannels);
                this.mSrvEvents.evInternetUpdateSalesChannels += new cSrvEvents.delInternetUpdateSalesChannels(onInternetUpdateSalesChannels);
                this.mSrvEvents.evInternetGetFacilities += new cSrvEvents.delInternetGetFacilities(onInternetGetFacilities);
                this.mSrvEvents.evInternetUpdateFacilities += new cSrvEvents.delInternetUpdateFacilities(onInternetUpdateFacilities);

                // Publishes the shared instance under the URI "ConnectionService"; stopListen
                // releases it through the ObjRef kept here.
                this.mService = RemotingServices.Marshal(this.mSrvEvents, "ConnectionService");

                // Write to the logfile and show "Ready" message
                importActivityLogs();
                this.showTextMessage("Ready, listening for workstations ...");
                
                startedSucdessfully = true;
            }
            catch (Exception e)
            {                
                // The error is shown with the form's Name as its caption, then stopListen undoes
                // any partial start and the method returns false.
                MessageBox.Show(this, "Error starting listening:\n" + e.Message, this.Name);

                this.stopListen();
            }
            return startedSucdessfully;
        }
        public void stopListen()
        {
			Boolean lEvents = false;

            // The stored ObjRef is passed to Unmarshal and the instance is disconnected from
            // remoting. "Stopped listening..." appears only if either one existed.
            if (this.mService != null)
			{
				RemotingServices.Unmarshal(this.mService);
				lEvents = true;
			}

            if (this.mSrvEvents != null)
			{
                RemotingServices.Disconnect(this.mSrvEvents);
				lEvents = true;
			}

            this.mService = null;
            this.mSrvEvents = null;

			if (lEvents) this.showTextMessage("Stopped listening...");
        }

        private Boolean onWsConnect(kWorkstationInfo wsInfo, out kServerInfo srvInfo)
        {
            Boolean wsNew = true;

            // mConnectMutex serialises the remote connect, disconnect and poll calls, which all
            // read or change mWorkstations.
            mConnectMutex.WaitOne();
            // Every entry is compared by mID. On a repeat connect, the existing entry is kept
            // unchanged and nothing is added.
            foreach (kWorkstationInfo slWSInfo in mWorkstations)
            {
                if (object.Equals(slWSInfo.mID, wsInfo.mID))
                {
                    wsNew = false;
                }
            }

            if (wsNew)
            {
                mWorkstations.Add(wsInfo);
            }
            // Always answers true and passes back the server information filled in the
            // constructor.
            srvInfo = this.mServerInfo;
            mConnectMutex.ReleaseMutex();

            return true;
        }
        private Boolean onWsDisconnect(Guid wsID)
        {
			Boolean lRemoved = false;

            mConnectMutex.WaitOne();

            // With zero or one workstations registered, the open reservations list is emptied and
            // set to null before the removal below.
            if (mWorkstations.Count <= 1)
            {
                if (mOpenResers != null)
                {
                    this.mOpenResers.RemoveRange(0, mOpenResers.Count);
                    mOpenResers = null;
                }
            }

			for (int lCount = 0; lCount < mWorkstations.Count; lCount++ )
			{
                kWorkstationInfo slWSInfo = mWorkstations[lCount];

                // The first entry whose ID equals wsID or is Guid.Empty is removed, at most one
                // per call, and lRemoved reports whether any was.
                if (object.Equals(slWSInfo.mID, wsID) | object.Equals(slWSInfo.mID, Guid.Empty))
				{
                    mWorkstations.RemoveAt(lCount);
					lRemoved = true;
					break;
				}
			}
            mConnectMutex.ReleaseMutex();

            return lRemoved;
        }
        private kPollingInfo onWsPolled(Guid wsID)
        {
            mConnectMutex.WaitOne();
            // The default reply tells a workstation that is not in the list to stop polling, with
            // the reason "Workstation ID not found!"; these values are set after initialise().
            kPollingInfo pollInfo = new kPollingInfo();
            pollInfo.mPollCount = 0;
			pollInfo.mProductsChanged = false;
			pollInfo.mBookingsChanged = false;
			pollInfo.mStopExecuting = false;
			pollInfo.mStopPolling = false;
			pollInfo.mStopReason = "";
			pollInfo.mSrvMessage = "";
			pollInfo.mRunApplication = "";
            pollInfo.mLastPolled = DateTime.Now;
			pollInfo.mInterfacePOSactive = false;
			pollInfo.mInterfacePOSerror = "";
			pollInfo.mInterfaceTELactive = false;
			pollInfo.mInterfaceTELerror = "";
			pollInfo.mInterfaceWEBactive = false;
			pollInfo.mInterfaceWEBerror = "";
			pollInfo.initialise();
			pollInfo.mStopPolling = true;
			pollInfo.mStopReason = "Workstation ID not found!";

			for (int loopCount = 0; loopCount < mWorkstations.Count; loopCount++)
			{				
				kWorkstationInfo slWorkstationinfo;
				slWorkstationinfo = mWorkstations[loopCount];

                if (object.Equals(slWorkstationinfo.mID, wsID))
				{
                    // For the matching ID, the last poll time is stamped and the workstation's
                    // poll info becomes the reply. Its stored poll info is then re-initialised and
                    // loaded with the server's current interface flags.
                    slWorkstationinfo.mPollInfo.mLastPolled = DateTime.Now;

                    pollInfo = slWorkstationinfo.mPollInfo;
                    string appName = SdlCache.GetAppName(slWorkstationinfo.mAppType, true);
                    
					// Set our interface variables
					slWorkstationinfo.mPollInfo.initialise();
					slWorkstationinfo.mPollInfo.mInterfacePOSactive = this.mPosActive;
					slWorkstationinfo.mPollInfo.mInterfacePOSerror = this.mPosError;
					slWorkstationinfo.mPollInfo.mInterfaceTELactive = this.mTelActive;
					slWorkstationinfo.mPollInfo.mInterfaceTELerror = this.mTelError;
					slWorkstationinfo.mPollInfo.mInterfaceWEBactive = this.mWebActive;
					slWorkstationinfo.mPollInfo.mInterfaceWEBerror = this.mWebError;

					// Write back to our list
					mWorkstations[loopCount] = slWorkstationinfo;
                    break;
				}
			}

            mConnectMutex.ReleaseMutex();
            // The reply is returned after the mutex is released.
            return pollInfo;
		}
        #endregion

        #region Remote request events
        private kRegionsInfo[] onInternetGetRegions(Guid parentRegionGuid, out String errorMessage)
        {
            errorMessage = "";
            return null;
        }
        private Boolean onInternetSaveRegion(Guid regionGuid, out String errorMessage)
        {
            errorMessage = "";
            return false;
        }
        private kGradingInfo[] onInternetGetGradings()
        {
            return null;
        }
        private Boolean onInternetSaveGrading(Guid gradingGuid, out String errorMessage)
        {
            errorMessage = "";
            return false;
        }
        private kSalesChannelInfo[] onInternetGetSalesChannels(out ArrayList holdSalesChannelsInfo, out String errorMessage)
        {
            holdSalesChannelsInfo = null;
            errorMessage = "";
            return null;
        }
        private Boolean onInternetUpdateSalesChannels(ArrayList holdSalesChannelsInfo, kSalesChannelInfo[] selectedChannels, out String errorMessage)
        {
            errorMessage = "";
            return false;
        }
        private kFacilityInfo[] onInternetGetFacilities(out ArrayList holdFacilities, out String errorMessage)
        {
            holdFacilities = null;
            errorMessage = "";
            return null;
        }
        private Boolean onInternetUpdateFacilities(ArrayList holdFacilities, kFacilityInfo[] selectedFacilities, out String errorMessage)
        {
            errorMessage = "";
            return false;
        }
        #endregion
	}
}
