using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using JalvaVel;
using SlRemoting;
using static JalvaVel.LordaliaWCF.Enums;
using SdlDB = JalvaVel.SdlDB;
using Environment = System.Environment;

namespace ShSERVER
{
    /// <summary>
    /// The server window's own half: its start, the data service it hosts, the log box, the
    /// settings kept in the registry and the handlers of its buttons, menu and timers.
    /// </summary>
    public partial class cShServer
    {
        private const string REGISTRYKEY = @"Software\Lordalia\ShServer";
        private const int MAXMESSAGES = 500;

        private FennolioWaitDiag mSplash;
        private Boolean doRestart;
        private readonly List<kWorkstationInfo> mWorkstations = new List<kWorkstationInfo>();
        private readonly Mutex mConnectMutex = new Mutex();

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            cShServer lServer = new cShServer();
            if (!lServer.mCloseApplication) Application.Run(lServer);
        }

        /// <summary>
        /// Opens the data service this server hosts (mDBHost, endpoints from App.config) and the
        /// remoting channel of the "ConnectionService" (App.config's system.runtime.remoting), once
        /// per process.
        /// </summary>
        private static void openHosts()
        {
            if (mDBHost != null) return;
            RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
            mDBHost = new ServiceHost(typeof(SelreDor.SelreDor));
            mDBHost.Open();
        }

        /// <summary>The API host takes only the endpoint it is given, not the data service's endpoints of App.config.</summary>
        private class APIServiceHost : ServiceHost
        {
            public APIServiceHost(Uri pAddress) : base(typeof(SelreDor.SelreDor), pAddress) { }

            protected override void ApplyConfiguration() { }
        }

        /// <summary>
        /// Opens or closes the API host (mAPIHost): the data service once more, on 127.0.0.1 at the
        /// port of APIPortTextBox.
        /// </summary>
        private void setAPIHost(bool pActive)
        {
            mAPIActive = false;
            mAPIError = "";
            if (mAPIHost != null)
            {
                mAPIHost.Abort();
                mAPIHost = null;
            }
            if (!pActive) return;
            try
            {
                mAPIHost = new APIServiceHost(new Uri("http://127.0.0.1:" + Convert.ToInt32(APIPortTextBox.Text) + "/SelreDor"));
                mAPIHost.AddServiceEndpoint(typeof(SelreDor.ISelreDor), new BasicHttpBinding() { MaxReceivedMessageSize = Int32.MaxValue }, "");
                mAPIHost.Open();
                mAPIActive = true;
                showTextMessage("API listening on " + mAPIHost.BaseAddresses[0]);
            }
            catch (Exception e)
            {
                mAPIHost = null;
                mAPIError = e.Message;
                showTextMessage("API could not start: " + e.Message);
            }
        }

        /// <summary>
        /// Starts the hosted data service and the server's own client of it, reads the venue this
        /// server runs and shows the splash for the rest of start-up. When the database cannot be
        /// reached, SdlDB.Active stays false, the window says so and no splash is shown.
        /// </summary>
        private void getVenueDetails()
        {
            openHosts();
            new SdlDB(ShAppTypes.ShServer);
            try
            {
                SdlDB.Active = SdlDB.DBServer.CheckSQLConnection("");
                if (SdlDB.Active)
                    mVenueID = SdlDB.DBServer.GetActiveVenue().VenueID;
            }
            catch (Exception e)
            {
                SdlDB.Active = false;
                SdlDB.WriteLog(e, SdlDB.LogType.ERROR);
            }
            if (!SdlDB.Active)
            {
                String lMessage = "Could not connect to SQL server";
                try
                {
                    lMessage += "\n\nSERVER = " + SdlDB.DBServer.GetDataSource().ToUpper().Trim() + "\n\nDATABASE = " + SdlDB.DBServer.GetDatabaseName().ToUpper().Trim();
                }
                catch (Exception e)
                {
                    SdlDB.WriteLog(e, SdlDB.LogType.ERROR);
                }
                SdlDB.WriteLog(lMessage, SdlDB.LogType.ERROR);
                showTextMessage(lMessage);
                return;
            }
            mSplash = new FennolioWaitDiag("Lordalia Server\nLoading, please wait...", "");
        }

        #region Messages

        /// <summary>Adds a timed line to the log box (from any thread); after MAXMESSAGES lines the box starts again from its header.</summary>
        private void showTextMessage(String pMessage)
        {
            if (mRichTextBoxBusy || richTextBox.IsDisposed) return;
            if (richTextBox.InvokeRequired)
            {
                richTextBox.BeginInvoke(new Action<String>(showTextMessage), pMessage);
                return;
            }
            if (++mMsgCount > MAXMESSAGES) showFirstMessage();
            richTextBox.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + pMessage + "\n");
            richTextBox.ScrollToCaret();
        }

        /// <summary>A message of the guest online account: shown and written to the log.</summary>
        private void showBaseTextMessage(String pMessage)
        {
            SdlDB.WriteLog(pMessage, SdlDB.LogType.System);
            showTextMessage(pMessage);
        }

        private void displayVersionInfo(Boolean pShowMessage)
        {
            String lText = "Web Version " + (mWebVersion == null || mWebVersion.mWebVersion == null ? "unknown" : mWebVersion.mWebVersion.ToString());
            WebVersionLabel.Text = lText;
            if (pShowMessage) showTextMessage(lText);
        }

        /// <summary>Records the server's start in the log file and the activity log.</summary>
        private void importActivityLogs()
        {
            String lMessage = "Server started on " + Environment.MachineName + " (" + VersionLabel.Text + ")";
            SdlDB.WriteLog(lMessage, SdlDB.LogType.System);
            SdlDB.DBServer.AddActivity(lMessage, ActivityCategory.System, -1, SdlCache.ActiveVenueInterfaceUserID);
        }

        #endregion

        #region Loaders

        private static RegistryKey settingsKey()
        {
            return Registry.CurrentUser.CreateSubKey(REGISTRYKEY);
        }

        private void saveRegistryValue(String pName, Object pValue)
        {
            if (mIgnoreEvents) return;
            using (RegistryKey lKey = settingsKey())
                lKey.SetValue(pName, pValue.ToString());
        }

        /// <summary>Sets the window's settings from the registry; their change handlers stay quiet meanwhile.</summary>
        private void loadRegistryValues()
        {
            mIgnoreEvents = true;
            using (RegistryKey lKey = settingsKey())
            {
                checkBoxPrompt.Checked = Convert.ToBoolean(lKey.GetValue("Prompt", "True"));
                BackupCheckBox.Checked = Convert.ToBoolean(lKey.GetValue("Backup", "False"));
                textBoxPath.Text = Convert.ToString(lKey.GetValue("BackupPath", ""));
                CRSCheckBox.Checked = CRSCheckBox.Enabled && Convert.ToBoolean(lKey.GetValue("CRSActive", "False"));
                StartupCheckBox.Checked = Convert.ToBoolean(lKey.GetValue("Startup", "False"));
                APIPortTextBox.Text = Convert.ToString(lKey.GetValue("APIPort", "8280"));
                APIActiveCheckBox.Checked = Convert.ToBoolean(lKey.GetValue("APIActive", "False"));
                POSActiveCheckBox.Checked = Convert.ToBoolean(lKey.GetValue("POSActive", "False"));
                TELActiveCheckBox.Checked = Convert.ToBoolean(lKey.GetValue("TELActive", "False"));
            }
            mPosActive = POSActiveCheckBox.Checked;
            mTelActive = TELActiveCheckBox.Checked;
            mIgnoreEvents = false;
            setAPIHost(APIActiveCheckBox.Checked);
        }

        /// <summary>Shows whether this database is a replication slave.</summary>
        private void loadReplicationInfo()
        {
            labelReplicationType.Text = "Replication : " + (IsSymDSSlave() ? "Slave" : "Master");
        }

        /// <summary>Fills the interface timer speeds (seconds) and sets the interface timer from the registry.</summary>
        private void loadTimerInfo()
        {
            mIgnoreEvents = true;
            IntTimerSpeedComboBox.Items.Clear();
            IntTimerSpeedComboBox.Items.AddRange(new Object[] { 5, 10, 30, 60 });
            using (RegistryKey lKey = settingsKey())
                IntTimerSpeedComboBox.SelectedItem = Convert.ToInt32(lKey.GetValue("IntTimerSpeed", "30"));
            if (IntTimerSpeedComboBox.SelectedIndex < 0) IntTimerSpeedComboBox.SelectedIndex = 2;
            InterfaceTimer.Interval = (Int32)IntTimerSpeedComboBox.SelectedItem * 1000;
            mIgnoreEvents = false;
        }

        /// <summary>Shows the venue's survey settings; they may be changed from then on.</summary>
        private void doSurveys()
        {
            mAllowSurveyChange = false;
            checkBoxSurveyInterfaceActive.Checked = mActiveVenue.ActivateSurveyInterface;
            checkBoxMajesticActive.Checked = mActiveVenue.ActivateMajesticInterface;
            checkBoxManualControl.Checked = mActiveVenue.SurveyManualControl;
            checkBoxeGuestSurvActive.Checked = mActiveVenue.eGuestSurvUID > 0;
            mAllowSurveyChange = true;
        }

        #endregion

        #region Upgrades

        /// <summary>An upgrade may run only while no workstation is connected and the server is not busy.</summary>
        private Boolean checkMayDoUpgrade()
        {
            mConnectMutex.WaitOne();
            Boolean lMay = mWorkstations.Count == 0 && !mIsBusy;
            mConnectMutex.ReleaseMutex();
            return lMay;
        }

        private Boolean checkMayDownload(Version pVersion)
        {
            return (Boolean)Invoke(new Func<Boolean>(() => MessageBox.Show(this, "Version " + pVersion + " is available.\n\nWould you like to download it now ?", "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes));
        }

        private void buttonUpgrade_Click(object sender, EventArgs e)
        {
            if (mWebVersion != null) mWebVersion.checkUpgrades();
        }

        #endregion

        #region Backups

        private void doBackupButtonEnabled(Boolean pEnabled)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<Boolean>(doBackupButtonEnabled), pEnabled);
                return;
            }
            BackupButton.Enabled = pEnabled;
            RestoreButton.Enabled = pEnabled;
            SendFileButton.Enabled = pEnabled;
        }

        /// <summary>Backs the database up through the data service; pShowMessage also tells the user in a box.</summary>
        private void onBackupNow(Boolean pShowMessage)
        {
            String lFile, lDir, lMessage;
            doBackupButtonEnabled(false);
            try
            {
                lMessage = SdlDB.DBServer.DataBaseBackup(out lFile, out lDir, mVenueID) ? "Backup done: " + lDir + lFile : "Backup failed";
            }
            catch (Exception e)
            {
                SdlDB.WriteLog(e, SdlDB.LogType.ERROR);
                lMessage = "Backup failed: " + e.Message;
            }
            showTextMessage(lMessage);
            if (pShowMessage) MessageBox.Show(this, lMessage, "Lordalia");
            doBackupButtonEnabled(true);
        }

        /// <summary>A workstation asks for a backup.</summary>
        private Boolean onDatabaseBackup()
        {
            Invoke(new Action<Boolean>(onBackupNow), false);
            mBackupTime = DateTime.Now;
            return true;
        }

        private void BackupButton_Click(object sender, EventArgs e)
        {
            onBackupNow(true);
            mBackupTime = DateTime.Now;
        }

        /// <summary>Sends the newest backup to the support FTP site; FTPClient_evUploadResult reports it.</summary>
        private void SendFileButton_Click(object sender, EventArgs e)
        {
            doBackupButtonEnabled(false);
            FTPClient.SendBackup(mVenueID);
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            BackupFolderBrowserDialog.SelectedPath = textBoxPath.Text;
            if (BackupFolderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                textBoxPath.Text = BackupFolderBrowserDialog.SelectedPath;
                saveRegistryValue("BackupPath", textBoxPath.Text);
            }
        }

        /// <summary>With backups on, one runs each BACKUPINTERVAL after the last.</summary>
        private void BackUpTimer_Tick(object sender, EventArgs e)
        {
            if (BackupCheckBox.Checked && (DateTime.Now - mBackupTime).TotalMilliseconds >= BACKUPINTERVAL)
            {
                mBackupTime = DateTime.Now;
                onBackupNow(false);
            }
        }

        #endregion

        #region Workstation events

        /// <summary>Tells every workstation on its next poll that products or bookings changed.</summary>
        private Boolean onRedrawCalendars(Boolean pProducts, Boolean pBookings)
        {
            mConnectMutex.WaitOne();
            for (int i = 0; i < mWorkstations.Count; i++)
            {
                kWorkstationInfo lInfo = mWorkstations[i];
                lInfo.mPollInfo.mProductsChanged |= pProducts;
                lInfo.mPollInfo.mBookingsChanged |= pBookings;
                mWorkstations[i] = lInfo;
            }
            mConnectMutex.ReleaseMutex();
            return true;
        }

        /// <summary>
        /// A workstation opens a reservation: false, with who has it, when another workstation
        /// has it open; else it is listed as open by this one.
        /// </summary>
        private Boolean onReservationsAddBusyResers(kReservationOpenInfo pResInfo, out kReservationOpenInfo pBusyInfo)
        {
            pBusyInfo = pResInfo;
            mConnectMutex.WaitOne();
            if (mOpenResers == null) mOpenResers = new List<kReservationOpenInfo>();
            kReservationOpenInfo lOpen = mOpenResers.Find(R => R.mReservationID == pResInfo.mReservationID);
            Boolean lFree = lOpen.mWorkstationID == Guid.Empty || lOpen.mWorkstationID == pResInfo.mWorkstationID;
            if (!lFree) pBusyInfo = lOpen;
            else if (lOpen.mWorkstationID == Guid.Empty) mOpenResers.Add(pResInfo);
            mConnectMutex.ReleaseMutex();
            return lFree;
        }

        private void onReservationsDropBusyResers(kReservationOpenInfo pResInfo)
        {
            mConnectMutex.WaitOne();
            if (mOpenResers != null)
                mOpenResers.RemoveAll(R => R.mReservationID == pResInfo.mReservationID && R.mWorkstationID == pResInfo.mWorkstationID);
            mConnectMutex.ReleaseMutex();
        }

        /// <summary>A room was blocked or freed: the calendars show products again.</summary>
        private void mSrvEvents_evBlockRoomTell(int pProdID, bool pBlock)
        {
            onRedrawCalendars(true, false);
        }

        #endregion

        #region Interfaces and timers

        private void CRSTimer_Tick(object sender, EventArgs e)
        {
            if (!CRSCheckBox.Checked) return;
            if (mShCRS == null) mShCRS = new ShCRSInterface.ShCRSInterface();
            mShCRS.doInterface();
        }

        /// <summary>The stock on hand follows the POS orders.</summary>
        private void StockTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                SdlDB.DBServer.UpdateGoodsOnHandForPosOrders();
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, SdlDB.LogType.ERROR);
            }
        }

        private void IntTimerSpeedComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mIgnoreEvents || IntTimerSpeedComboBox.SelectedIndex < 0) return;
            InterfaceTimer.Interval = (Int32)IntTimerSpeedComboBox.SelectedItem * 1000;
            saveRegistryValue("IntTimerSpeed", IntTimerSpeedComboBox.SelectedItem);
        }

        private void SettingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox lBox = (CheckBox)sender;
            saveRegistryValue((String)lBox.Tag, lBox.Checked);
            mPosActive = POSActiveCheckBox.Checked;
            mTelActive = TELActiveCheckBox.Checked;
            if (mIgnoreEvents) return;
            if (lBox == APIActiveCheckBox) setAPIHost(lBox.Checked);
            if (lBox == StartupCheckBox) setRunAtStartup(lBox.Checked);
        }

        /// <summary>Starts the server with the user's session (the user's Run key) or stops doing so.</summary>
        private static void setRunAtStartup(Boolean pRun)
        {
            using (RegistryKey lKey = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                if (pRun) lKey.SetValue("ShSERVER", "\"" + Application.ExecutablePath + "\"");
                else lKey.DeleteValue("ShSERVER", false);
            }
        }

        private void APIPortTextBox_Leave(object sender, EventArgs e)
        {
            saveRegistryValue("APIPort", APIPortTextBox.Text);
        }

        /// <summary>The venue's survey and guest-interface settings go to the database.</summary>
        private void SurveyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!mAllowSurveyChange) return;
            SdlDB.DBServer.UpdateVenueInfoPMS(checkBoxSurveyInterfaceActive.Checked, checkBoxMajesticActive.Checked);
        }

        #endregion

        #region Window and menu

        private void showWindow(object sender, EventArgs e)
        {
            ShowInTaskbar = true;
            WindowState = FormWindowState.Normal;
            Activate();
        }

        private void shutDown()
        {
            stopListen();
            if (mAPIHost != null) mAPIHost.Abort();
            mMayClose = true;
        }

        private void menuItemClose_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, "Stop the Lordalia server ?", "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            shutDown();
            Close();
        }

        private void menuItemRestart_Click(object sender, EventArgs e)
        {
            shutDown();
            Application.Restart();
        }

        /// <summary>Opens a mail to support.</summary>
        private void buttonSupport_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start("mailto:" + SdlDB.DBServer.GetSupportEmail());
            }
            catch (Exception ex)
            {
                showTextMessage("Could not open support mail: " + ex.Message);
            }
        }

        #endregion
    }
}
