using System.Drawing;
using System.Windows.Forms;

namespace ShSERVER
{
    public partial class cShServer
    {
        /// <summary>Sets a control's text and bounds and puts it on its parent.</summary>
        private static T place<T>(T pControl, Control pParent, string pText, int pX, int pY, int pWidth, int pHeight) where T : Control
        {
            pControl.Text = pText;
            pControl.SetBounds(pX, pY, pWidth, pHeight);
            pParent.Controls.Add(pControl);
            return pControl;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.richTextBox = new RichTextBox();
            this.VersionLabel = new Label();
            this.WebVersionLabel = new Label();
            this.UpgradeGroupBox = new GroupBox();
            this.buttonUpgrade = new Button();
            this.checkBoxPrompt = new CheckBox();
            this.UpgradeComboBox = new ComboBox();
            this.labelCheck = new Label();
            this.BackUpGroupBox = new GroupBox();
            this.BackupButton = new Button();
            this.RestoreButton = new Button();
            this.SendFileButton = new Button();
            this.labelPath = new Label();
            this.textBoxPath = new TextBox();
            this.buttonBrowse = new Button();
            this.BackupCheckBox = new CheckBox();
            this.label1 = new Label();
            this.comboBoxVenueBackupSetting = new ComboBox();
            this.BackupFolderBrowserDialog = new FolderBrowserDialog();
            this.InterfaceGroupBox = new GroupBox();
            this.POSGroupBox = new GroupBox();
            this.POSActiveCheckBox = new CheckBox();
            this.POSSetupButton = new Button();
            this.TELGroupBox = new GroupBox();
            this.TELActiveCheckBox = new CheckBox();
            this.TELSetupButton = new Button();
            this.IntSettingGroupBox = new GroupBox();
            this.TimerSpeedLabel = new Label();
            this.IntTimerSpeedComboBox = new ComboBox();
            this.groupBox1 = new GroupBox();
            this.CRSCheckBox = new CheckBox();
            this.StartupCheckBox = new CheckBox();
            this.APIActiveCheckBox = new CheckBox();
            this.PortLabel = new Label();
            this.APIPortTextBox = new TextBox();
            this.checkBoxMajesticActive = new CheckBox();
            this.checkBoxSurveyInterfaceActive = new CheckBox();
            this.checkBoxManualControl = new CheckBox();
            this.checkBoxeGuestSurvActive = new CheckBox();
            this.checkBoxRevinateActive = new CheckBox();
            this.checkBoxEverlyticActive = new CheckBox();
            this.checkBoxTorqueActive = new CheckBox();
            this.groupBox2 = new GroupBox();
            this.FiscalLabel = new Label();
            this.FiscalComboBox = new ComboBox();
            this.groupBoxReplication = new GroupBox();
            this.labelReplicationType = new Label();
            this.buttonCreateDS = new Button();
            this.buttonDeleteDS = new Button();
            this.buttonConfigureDS = new Button();
            this.buttonOpenConfigDS = new Button();
            this.buttonStartDS = new Button();
            this.buttonStopDS = new Button();
            this.buttonReloadDS = new Button();
            this.buttonOpenLogDS = new Button();
            this.label3 = new Label();
            this.textBoxTimerDS = new TextBox();
            this.buttonSupport = new Button();
            this.RemoteSupButton = new Button();
            this.CustomContextMenu = new ContextMenu();
            this.menuItem1 = new MenuItem();
            this.menuItem3 = new MenuItem();
            this.menuItem4 = new MenuItem();
            this.menuItem6 = new MenuItem();
            this.menuItem2 = new MenuItem();
            this.CustomNotifyIcon = new NotifyIcon(this.components);
            this.InterfaceTimer = new Timer(this.components);
            this.CRSTimer = new Timer(this.components);
            this.BackUpTimer = new Timer(this.components);
            this.FiveMinuteTimer = new Timer(this.components);
            this.GOATimer = new Timer(this.components);
            this.timerDS = new Timer(this.components);
            this.StockTimer = new Timer(this.components);
            this.SuspendLayout();
            // 
            // log box and versions
            // 
            place(this.richTextBox, this, "", 8, 8, 520, 520).ReadOnly = true;
            place(this.VersionLabel, this, "", 8, 536, 330, 18);
            place(this.WebVersionLabel, this, "", 8, 556, 330, 18);
            place(this.buttonSupport, this, "Support", 350, 540, 85, 26).Click += new System.EventHandler(this.buttonSupport_Click);
            place(this.RemoteSupButton, this, "Remote Support", 443, 540, 85, 26);
            // 
            // UpgradeGroupBox
            // 
            place(this.UpgradeGroupBox, this, "Upgrades", 540, 8, 350, 76);
            place(this.buttonUpgrade, this.UpgradeGroupBox, "Check Now", 8, 18, 90, 24).Click += new System.EventHandler(this.buttonUpgrade_Click);
            place(this.checkBoxPrompt, this.UpgradeGroupBox, "Prompt before download", 106, 20, 170, 20).Tag = "Prompt";
            this.checkBoxPrompt.Checked = true;
            place(this.UpgradeComboBox, this.UpgradeGroupBox, "", 8, 46, 90, 21);
            place(this.labelCheck, this.UpgradeGroupBox, "", 106, 48, 236, 18);
            // 
            // BackUpGroupBox
            // 
            place(this.BackUpGroupBox, this, "Backups", 540, 88, 350, 104);
            place(this.BackupButton, this.BackUpGroupBox, "Backup Now", 8, 18, 90, 24).Click += new System.EventHandler(this.BackupButton_Click);
            place(this.RestoreButton, this.BackUpGroupBox, "Restore", 104, 18, 80, 24);
            place(this.SendFileButton, this.BackUpGroupBox, "Send to Support", 190, 18, 110, 24).Click += new System.EventHandler(this.SendFileButton_Click);
            place(this.labelPath, this.BackUpGroupBox, "Path", 8, 50, 34, 18);
            place(this.textBoxPath, this.BackUpGroupBox, "", 44, 48, 256, 20);
            place(this.buttonBrowse, this.BackUpGroupBox, "...", 306, 47, 36, 22).Click += new System.EventHandler(this.buttonBrowse_Click);
            place(this.BackupCheckBox, this.BackUpGroupBox, "Daily backup", 8, 76, 100, 20).Tag = "Backup";
            place(this.label1, this.BackUpGroupBox, "Venue", 114, 78, 44, 18);
            place(this.comboBoxVenueBackupSetting, this.BackUpGroupBox, "", 160, 75, 140, 21);
            // 
            // InterfaceGroupBox
            // 
            place(this.InterfaceGroupBox, this, "Interfaces", 540, 196, 350, 100);
            place(this.POSGroupBox, this.InterfaceGroupBox, "POS", 8, 16, 110, 76);
            place(this.POSActiveCheckBox, this.POSGroupBox, "Active", 8, 18, 90, 20).Tag = "POSActive";
            place(this.POSSetupButton, this.POSGroupBox, "Setup", 8, 44, 90, 24);
            place(this.TELGroupBox, this.InterfaceGroupBox, "Telephone", 122, 16, 110, 76);
            place(this.TELActiveCheckBox, this.TELGroupBox, "Active", 8, 18, 90, 20).Tag = "TELActive";
            place(this.TELSetupButton, this.TELGroupBox, "Setup", 8, 44, 90, 24);
            place(this.IntSettingGroupBox, this.InterfaceGroupBox, "Settings", 236, 16, 106, 76);
            place(this.TimerSpeedLabel, this.IntSettingGroupBox, "Timer (sec)", 8, 18, 90, 18);
            place(this.IntTimerSpeedComboBox, this.IntSettingGroupBox, "", 8, 40, 90, 21).DropDownStyle = ComboBoxStyle.DropDownList;
            this.IntTimerSpeedComboBox.SelectedIndexChanged += new System.EventHandler(this.IntTimerSpeedComboBox_SelectedIndexChanged);
            // 
            // groupBox1 (services)
            // 
            place(this.groupBox1, this, "Services", 540, 300, 350, 134);
            place(this.CRSCheckBox, this.groupBox1, "CRS", 8, 18, 110, 20).Tag = "CRSActive";
            place(this.StartupCheckBox, this.groupBox1, "Run at startup", 122, 18, 110, 20).Tag = "Startup";
            place(this.APIActiveCheckBox, this.groupBox1, "API", 8, 40, 110, 20).Tag = "APIActive";
            place(this.PortLabel, this.groupBox1, "Port", 122, 42, 34, 18);
            place(this.APIPortTextBox, this.groupBox1, "", 158, 40, 60, 20).Leave += new System.EventHandler(this.APIPortTextBox_Leave);
            place(this.checkBoxSurveyInterfaceActive, this.groupBox1, "Survey", 8, 62, 110, 20);
            place(this.checkBoxManualControl, this.groupBox1, "Manual control", 122, 62, 110, 20);
            place(this.checkBoxMajesticActive, this.groupBox1, "Majestic", 236, 62, 106, 20);
            place(this.checkBoxeGuestSurvActive, this.groupBox1, "eGuest survey", 8, 84, 110, 20);
            place(this.checkBoxRevinateActive, this.groupBox1, "Revinate", 122, 84, 110, 20);
            place(this.checkBoxEverlyticActive, this.groupBox1, "Everlytic", 236, 84, 106, 20);
            place(this.checkBoxTorqueActive, this.groupBox1, "Torque", 8, 106, 110, 20).Enabled = false;
            foreach (CheckBox lBox in new CheckBox[] { this.checkBoxPrompt, this.BackupCheckBox, this.POSActiveCheckBox, this.TELActiveCheckBox, this.CRSCheckBox, this.StartupCheckBox, this.APIActiveCheckBox })
                lBox.CheckedChanged += new System.EventHandler(this.SettingCheckBox_CheckedChanged);
            this.checkBoxSurveyInterfaceActive.CheckedChanged += new System.EventHandler(this.SurveyCheckBox_CheckedChanged);
            this.checkBoxMajesticActive.CheckedChanged += new System.EventHandler(this.SurveyCheckBox_CheckedChanged);
            // 
            // groupBox2 (fiscal)
            // 
            place(this.groupBox2, this, "Fiscal", 540, 438, 350, 44);
            place(this.FiscalLabel, this.groupBox2, "Printer", 8, 18, 60, 18);
            place(this.FiscalComboBox, this.groupBox2, "", 70, 15, 150, 21);
            // 
            // groupBoxReplication
            // 
            place(this.groupBoxReplication, this, "Replication", 540, 486, 350, 106);
            place(this.labelReplicationType, this.groupBoxReplication, "", 8, 18, 160, 18);
            place(this.label3, this.groupBoxReplication, "Timer", 176, 18, 40, 18);
            place(this.textBoxTimerDS, this.groupBoxReplication, "", 218, 16, 60, 20);
            place(this.buttonCreateDS, this.groupBoxReplication, "Create", 8, 42, 80, 24);
            place(this.buttonDeleteDS, this.groupBoxReplication, "Delete", 92, 42, 80, 24);
            place(this.buttonConfigureDS, this.groupBoxReplication, "Configure", 176, 42, 80, 24);
            place(this.buttonOpenConfigDS, this.groupBoxReplication, "Open Config", 260, 42, 82, 24);
            place(this.buttonStartDS, this.groupBoxReplication, "Start", 8, 72, 80, 24);
            place(this.buttonStopDS, this.groupBoxReplication, "Stop", 92, 72, 80, 24);
            place(this.buttonReloadDS, this.groupBoxReplication, "Reload", 176, 72, 80, 24);
            place(this.buttonOpenLogDS, this.groupBoxReplication, "Open Log", 260, 72, 82, 24);
            // 
            // tray menu and icon
            // 
            this.menuItem1.Text = "&Open";
            this.menuItem1.Click += new System.EventHandler(this.showWindow);
            this.menuItem3.Text = "-";
            this.menuItem4.Text = "&Restart";
            this.menuItem4.Click += new System.EventHandler(this.menuItemRestart_Click);
            this.menuItem6.Text = "-";
            this.menuItem2.Text = "&Close Server";
            this.menuItem2.Click += new System.EventHandler(this.menuItemClose_Click);
            this.CustomContextMenu.MenuItems.AddRange(new MenuItem[] { this.menuItem1, this.menuItem3, this.menuItem4, this.menuItem6, this.menuItem2 });
            this.CustomNotifyIcon.ContextMenu = this.CustomContextMenu;
            this.CustomNotifyIcon.Icon = SystemIcons.Application;
            this.CustomNotifyIcon.DoubleClick += new System.EventHandler(this.showWindow);
            // 
            // timers
            // 
            this.CRSTimer.Tick += new System.EventHandler(this.CRSTimer_Tick);
            this.StockTimer.Tick += new System.EventHandler(this.StockTimer_Tick);
            this.BackUpTimer.Interval = 60000;
            this.BackUpTimer.Tick += new System.EventHandler(this.BackUpTimer_Tick);
            // 
            // cShServer
            // 
            this.ClientSize = new Size(900, 600);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "cShServer";
            this.Text = "Lordalia Server";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
