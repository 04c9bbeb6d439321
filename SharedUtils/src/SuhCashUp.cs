/*
 * Runs employee cash-ups over the SdTransactions table. It lists users with outstanding
 * transactions, shows a per-user breakdown, closes those rows under a new cash-up number, browses
 * past cash-ups and writes reports. Almost every query appends the fragment from
 * getNewCashupString, which separates outstanding rows from closed ones; a positive cash-up number
 * switches the same queries to the rows stamped with that number instead. The fields mUserID and
 * mCashUpID decide what loadTransactions shows and what the checkbox and radio handlers reload.
 * Reports go to a spreadsheet through mExcel or, at a POS terminal, to 40-column text lines from
 * SummaryReportForPOS.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Resources;
using JalvaVel;
using static JalvaVel.LordaliaWCF.Enums;
using ShMSOffice;
using LordaliaWCF = JalvaVel.LordaliaWCF;

namespace SharedUtils
{
    public partial class SuhCashUp : FormTemplate
    {
        /// <summary>
        /// Chooses the extra WHERE fragment that getTransactionFilter adds to summary-report
        /// queries. It splits rows by whether they came through a POS tab and whether they landed
        /// on an account, a reservation or a conference reservation. All adds no condition.
        /// </summary>
        private enum transFilter
        {
            All = 0,
            PostedToAccount = 1,
            PostedToReservation = 2,
            ChargesNotPosted = 3,
            POS = 4,
            Reservations = 5,
            Conference = 6,
            Accounts = 7
        }

        /// <summary>
        /// Selects which part of the outstanding set getNewCashupString matches. Active is the
        /// user's own rows not yet in any cash-up. Reversals is rows the user changed after they
        /// were cashed up that no later cash-up has taken. All joins both with OR.
        /// </summary>
        private enum TranType
        {
            All,
            Active,
            Reversals
        }

        /// <summary>
        /// Spreadsheet for the current report. runReport creates a new one each time, and the
        /// report writers fill it before showExcel is called.
        /// </summary>
        private ShMSOffice.ClosedXML mExcel;
        /// <summary>
        /// User whose transactions are on screen or being cashed up, or -1 for none. The
        /// constructor and a click in either list set it, and the CashUpButton_Click loop
        /// overwrites it with each user in turn, so afterwards it holds the last user processed.
        /// </summary>
        private int mUserID = -1;
        /// <summary>
        /// Cash-up number of the history item being viewed, or -1 while outstanding rows are shown.
        /// The exclude and display handlers use it to reload the same view.
        /// </summary>
        private int mCashUpID = -1;
        /// <summary>
        /// True when the form was opened for one user. CashUpButton_Click then ignores the user
        /// list and cashes up mUserID only.
        /// </summary>
        private bool mSingleUser;
        /// <summary>
        /// Next spreadsheet row for the detailed and consolidated writers. setHeader returns the
        /// first row below the title, and each print helper moves it on. SummaryReport keeps its
        /// own local row instead.
        /// </summary>
        private int mRow = 1;
        /// <summary>
        /// Column cursor that is reset to 1 at the start of each detail row and header, then
        /// post-incremented per cell. The cell order in printCashupDetails therefore has to match
        /// printCashupHeader.
        /// </summary>
        private int mCol = 1;
        /// <summary>
        /// History filter by the cash-up number typed in CashUpNoTextBox; -1 means no filter.
        /// </summary>
        private int mCashUpSearchID = -1;
        /// <summary>
        /// History filter by the user chosen in UserComboBox; -1, the &lt; ALL &gt; entry, means no
        /// filter.
        /// </summary>
        private int mUserIDSearch = -1;
        /// <summary>
        /// Set while code fills or resets the search controls, so their change handlers return at
        /// once instead of reloading the history for every intermediate value.
        /// </summary>
        private bool mIgnore;
        /// <summary>
        /// Set once runReport has asked whether to summarise. Until a button handler clears it,
        /// later calls skip the question and bSumRep stays false.
        /// </summary>
        private bool mSummarisedAsked;
        /// <summary>
        /// SQL fragment, starting with a space and AND, that drops the three employee commission
        /// expense types. Expense queries append it, so the commission rows that saveEmpCommTrans
        /// writes do not appear as ordinary expenses and do not feed back into the commission
        /// calculation.
        /// </summary>
        private string mExcludeEmployeeCommissionStr = " AND SdTransactions.ExpenseTypeID NOT IN (" + ((int)ExpenseTypeConsts.EmployeeCommissionPos).ToString() + "," + ((int)ExpenseTypeConsts.EmployeeCommissionRes).ToString() + "," + ((int)ExpenseTypeConsts.EmployeeCommissionConf).ToString() + ")";

        private CheckBox HistoryCheckBox;
        private ListView UsersListView;
        private Button CashUpButton;
        private Label UserLabel;
        private ColumnHeader UserNameHeader;
        private ColumnHeader ProductHeader;
        private ColumnHeader DescriptionHeader;
        private ColumnHeader AmountHeader;
        private Button ReportButton;
        private Button CloseButton;
        private ListView TransactionListView;
        private Button BackButton;
        private ListView CashupListView;
        private ColumnHeader CashUpHeader;
        private ColumnHeader NameHeader;
        private GroupBox RepTypeGroupBox;
        private RadioButton BrowserRadioButton;
        private RadioButton ExcelRadioButton;
        private Button ConsolidatedButton;
        private RadioButton CSVRadioButton;
        private Label PrinterLabel;
        private ComboBox PrinterComboBox;
        private CheckBox ExcludeCheckBox;
        private GroupBox DisplayGroupBox;
        private RadioButton SummaryRadioButton;
        private RadioButton DetailRadioButton;
        private GroupBox SearchGroupBox;
        private Label label1;
        private TextBox CashUpNoTextBox;
        private Label label2;
        private ComboBox UserComboBox;
        private Button ClearButton;
        private ColumnHeader hdrQty;

        /// <summary>
        /// Designer container that Dispose releases. InitializeComponent never assigns it, so it
        /// stays null here.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private Button CashUpManagementButton;
        /// <summary>
        /// POS terminal handed in by the caller. When it is set and the running app is MSPOS,
        /// reports can go to the terminal printer and SummaryReportForPOS produces output.
        /// </summary>
        private LordaliaWCF.SdhTerminal mPosTerm = null;

        /// <summary>
        /// Builds the form in one of two modes. A positive pUserID opens that user's outstanding
        /// breakdown directly; otherwise the form lists every user with outstanding rows.
        /// fixCashupNumbers runs first, so rows that carry only a date get numbers before any list
        /// reads them. When the database is inactive the constructor returns right after
        /// InitializeComponent and leaves the designer layout as it is.
        /// </summary>
        public SuhCashUp(int pUserID, LordaliaWCF.SdhTerminal pPosTerm = null)
        {
            InitializeComponent();

            if (!SdlDB.Active)
            {
                return;
            }
            fixCashupNumbers();

            mPosTerm = pPosTerm;
            // All three lists are moved to the same spot and only one is visible at a time, so
            // switching views only toggles Visible.
            UsersListView.Location = new Point(10, 35);
            TransactionListView.Location = new Point(10, 35);
            CashupListView.Location = new Point(10, 35);
            Size = new Size(673, 350);
            BackButton.Visible = false;
            ReportButton.Enabled = false;
            CashUpButton.Enabled = false;
            ConsolidatedButton.Enabled = false;
            UserLabel.Text = "Cash up Employees";
            mUserID = pUserID;
            if (mUserID > 0)
            {
                mSingleUser = true;
                // loadTransactions returns without changing anything when the user has no active
                // rows, so the list is then left empty.
                loadTransactions(mUserID, -1);
                // The user list, history checkbox and Back button stay hidden, so in this mode the
                // form shows only this user's breakdown.
                CashupListView.Visible = UsersListView.Visible = HistoryCheckBox.Visible = false;
                TransactionListView.Visible = ExcludeCheckBox.Visible = true;
                BackButton.Visible = false;
                // Only active rows enable the button, as doCashUp needs them. Pending reversals
                // are taken into the user's next cash-up that has active rows.
                CashUpButton.Enabled = SdlDB.DBServer.CountRows("SdTransactions", getNewCashupString("WHERE", "", mUserID, TranType.Active)) > 0;
            }
            else
            {
                UsersListView.Visible = true;
                TransactionListView.Visible = CashupListView.Visible = false;
                loadUsers();
            }

            // The search box is given the UI length set for SdTransactions.CashUpNumber and the
            // character range 0-9, so CashUpNoTextBox_TextChanged normally receives digits.
            FennolioValidateText.initialise(CashUpNoTextBox, SdlCache.UIColumnLength("SdTransactions", "CashUpNumber"), "0-9", true);
        }

        /// <summary>
        /// True when any of the MSTR, MSHS or MSPOS apps may be executed. The detailed and summary
        /// reports print their posted-to-account and posted-to-reservation sections only when it is
        /// true.
        /// </summary>
        private bool mShowPostings
        {
            get
            {
                return SdlDB.DBServer.MayExecuteApp(LordaliaWCF.Enums.AppTypes.MSTR) || SdlDB.DBServer.MayExecuteApp(LordaliaWCF.Enums.AppTypes.MSHS) || SdlDB.DBServer.MayExecuteApp(LordaliaWCF.Enums.AppTypes.MSPOS);
            }
        }

        /// <summary>
        /// True for MSTR or MSHS. Otherwise it is true only when the active venue has a POS
        /// remote-reservation IP address whose text is not empty. A null address gives false
        /// without calling ToString.
        /// </summary>
        private bool mShowPostingsToReservations
        {
            get
            {
                if (SdlDB.DBServer.MayExecuteApp(LordaliaWCF.Enums.AppTypes.MSTR) || SdlDB.DBServer.MayExecuteApp(LordaliaWCF.Enums.AppTypes.MSHS))
                {
                    return true;
                }
                else
                {
                    if (SdlCache.ActiveVenuePOSRemoteRes.IPAddress != null)
                    {
                        return !string.IsNullOrEmpty(SdlCache.ActiveVenuePOSRemoteRes.IPAddress.ToString());
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// When called from Dispose(), it releases the designer container; the base class disposes
        /// the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It creates the controls, applies localised resources for position, size
        /// and text, and wires every event handler used below. Both display radio buttons share
        /// SummaryRadioButton_CheckedChanged, and ExcelRadioButton and SummaryRadioButton start
        /// checked. Layout stays suspended until all controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SuhCashUp));
            UsersListView = new ListView();
            UserNameHeader = new ColumnHeader();
            HistoryCheckBox = new CheckBox();
            CashUpButton = new Button();
            CloseButton = new Button();
            UserLabel = new Label();
            TransactionListView = new ListView();
            ProductHeader = new ColumnHeader();
            DescriptionHeader = new ColumnHeader();
            hdrQty = new ColumnHeader();
            AmountHeader = new ColumnHeader();
            ReportButton = new Button();
            BackButton = new Button();
            CashupListView = new ListView();
            CashUpHeader = new ColumnHeader();
            NameHeader = new ColumnHeader();
            RepTypeGroupBox = new GroupBox();
            CSVRadioButton = new RadioButton();
            BrowserRadioButton = new RadioButton();
            ExcelRadioButton = new RadioButton();
            ConsolidatedButton = new Button();
            PrinterLabel = new Label();
            PrinterComboBox = new ComboBox();
            ExcludeCheckBox = new CheckBox();
            DisplayGroupBox = new GroupBox();
            SummaryRadioButton = new RadioButton();
            DetailRadioButton = new RadioButton();
            SearchGroupBox = new GroupBox();
            UserComboBox = new ComboBox();
            ClearButton = new Button();
            label2 = new Label();
            CashUpNoTextBox = new TextBox();
            label1 = new Label();
            CashUpManagementButton = new Button();
            RepTypeGroupBox.SuspendLayout();
            DisplayGroupBox.SuspendLayout();
            SearchGroupBox.SuspendLayout();
            SuspendLayout();
            // 
            // UsersListView
            // 
            UsersListView.CheckBoxes = true;
            UsersListView.Columns.AddRange(new ColumnHeader[] { UserNameHeader });
            UsersListView.FullRowSelect = true;
            UsersListView.GridLines = true;
            UsersListView.HideSelection = false;
            resources.ApplyResources(UsersListView, "UsersListView");
            UsersListView.Name = "UsersListView";
            UsersListView.UseCompatibleStateImageBehavior = false;
            UsersListView.View = System.Windows.Forms.View.Details;
            UsersListView.ItemChecked += new ItemCheckedEventHandler(this.UsersListView_ItemChecked);
            UsersListView.Click += new EventHandler(this.UsersListView_Click);
            // 
            // UserNameHeader
            // 
            resources.ApplyResources(UserNameHeader, "UserNameHeader");
            // 
            // HistoryCheckBox
            // 
            resources.ApplyResources(HistoryCheckBox, "HistoryCheckBox");
            HistoryCheckBox.Name = "HistoryCheckBox";
            HistoryCheckBox.CheckedChanged += new EventHandler(this.HistoryCheckBox_CheckedChanged);
            // 
            // CashUpButton
            // 
            resources.ApplyResources(CashUpButton, "CashUpButton");
            CashUpButton.Name = "CashUpButton";
            CashUpButton.Click += new EventHandler(this.CashUpButton_Click);
            // 
            // CloseButton
            // 
            resources.ApplyResources(CloseButton, "CloseButton");
            CloseButton.Name = "CloseButton";
            CloseButton.Click += new EventHandler(this.CloseButton_Click);
            // 
            // UserLabel
            // 
            resources.ApplyResources(UserLabel, "UserLabel");
            UserLabel.Name = "UserLabel";
            // 
            // TransactionListView
            // 
            TransactionListView.Columns.AddRange(new ColumnHeader[] { ProductHeader, DescriptionHeader, hdrQty, AmountHeader });
            TransactionListView.FullRowSelect = true;
            TransactionListView.GridLines = true;
            TransactionListView.HideSelection = false;
            resources.ApplyResources(TransactionListView, "TransactionListView");
            TransactionListView.MultiSelect = false;
            TransactionListView.Name = "TransactionListView";
            TransactionListView.UseCompatibleStateImageBehavior = false;
            TransactionListView.View = System.Windows.Forms.View.Details;
            // 
            // ProductHeader
            // 
            resources.ApplyResources(ProductHeader, "ProductHeader");
            // 
            // DescriptionHeader
            // 
            resources.ApplyResources(DescriptionHeader, "DescriptionHeader");
            // 
            // hdrQty
            // 
            resources.ApplyResources(hdrQty, "hdrQty");
            // 
            // AmountHeader
            // 
            resources.ApplyResources(AmountHeader, "AmountHeader");
            // 
            // ReportButton
            // 
            resources.ApplyResources(ReportButton, "ReportButton");
            ReportButton.Name = "ReportButton";
            ReportButton.Click += new EventHandler(this.ReportButton_Click);
            // 
            // BackButton
            // 
            resources.ApplyResources(BackButton, "BackButton");
            BackButton.Name = "BackButton";
            BackButton.Click += new EventHandler(this.BackButton_Click);
            // 
            // CashupListView
            // 
            CashupListView.Columns.AddRange(new ColumnHeader[] { CashUpHeader, NameHeader });
            CashupListView.FullRowSelect = true;
            CashupListView.GridLines = true;
            CashupListView.HideSelection = false;
            resources.ApplyResources(CashupListView, "CashupListView");
            CashupListView.MultiSelect = false;
            CashupListView.Name = "CashupListView";
            CashupListView.UseCompatibleStateImageBehavior = false;
            CashupListView.View = System.Windows.Forms.View.Details;
            CashupListView.Click += new EventHandler(this.CashupListView_Click);
            // 
            // CashUpHeader
            // 
            resources.ApplyResources(CashUpHeader, "CashUpHeader");
            // 
            // NameHeader
            // 
            resources.ApplyResources(NameHeader, "NameHeader");
            // 
            // RepTypeGroupBox
            // 
            resources.ApplyResources(RepTypeGroupBox, "RepTypeGroupBox");
            RepTypeGroupBox.Controls.Add(CSVRadioButton);
            RepTypeGroupBox.Controls.Add(BrowserRadioButton);
            RepTypeGroupBox.Controls.Add(ExcelRadioButton);
            RepTypeGroupBox.Name = "RepTypeGroupBox";
            RepTypeGroupBox.TabStop = false;
            // 
            // CSVRadioButton
            // 
            resources.ApplyResources(CSVRadioButton, "CSVRadioButton");
            CSVRadioButton.Name = "CSVRadioButton";
            // 
            // BrowserRadioButton
            // 
            resources.ApplyResources(BrowserRadioButton, "BrowserRadioButton");
            BrowserRadioButton.Name = "BrowserRadioButton";
            // 
            // ExcelRadioButton
            // 
            resources.ApplyResources(ExcelRadioButton, "ExcelRadioButton");
            ExcelRadioButton.Checked = true;
            ExcelRadioButton.Name = "ExcelRadioButton";
            ExcelRadioButton.TabStop = true;
            // 
            // ConsolidatedButton
            // 
            resources.ApplyResources(ConsolidatedButton, "ConsolidatedButton");
            ConsolidatedButton.Name = "ConsolidatedButton";
            ConsolidatedButton.Click += new EventHandler(this.ConsolidatedButton_Click);
            // 
            // PrinterLabel
            // 
            resources.ApplyResources(PrinterLabel, "PrinterLabel");
            PrinterLabel.Name = "PrinterLabel";
            // 
            // PrinterComboBox
            // 
            PrinterComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(PrinterComboBox, "PrinterComboBox");
            PrinterComboBox.Name = "PrinterComboBox";
            // 
            // ExcludeCheckBox
            // 
            resources.ApplyResources(ExcludeCheckBox, "ExcludeCheckBox");
            ExcludeCheckBox.Name = "ExcludeCheckBox";
            ExcludeCheckBox.UseVisualStyleBackColor = true;
            ExcludeCheckBox.CheckedChanged += new EventHandler(this.ExcludeCheckBox_CheckedChanged);
            // 
            // DisplayGroupBox
            // 
            resources.ApplyResources(DisplayGroupBox, "DisplayGroupBox");
            DisplayGroupBox.Controls.Add(SummaryRadioButton);
            DisplayGroupBox.Controls.Add(DetailRadioButton);
            DisplayGroupBox.Name = "DisplayGroupBox";
            DisplayGroupBox.TabStop = false;
            // 
            // SummaryRadioButton
            // 
            resources.ApplyResources(SummaryRadioButton, "SummaryRadioButton");
            SummaryRadioButton.Checked = true;
            SummaryRadioButton.Name = "SummaryRadioButton";
            SummaryRadioButton.TabStop = true;
            SummaryRadioButton.CheckedChanged += new EventHandler(this.SummaryRadioButton_CheckedChanged);
            // 
            // DetailRadioButton
            // 
            resources.ApplyResources(DetailRadioButton, "DetailRadioButton");
            DetailRadioButton.Name = "DetailRadioButton";
            DetailRadioButton.CheckedChanged += new EventHandler(this.SummaryRadioButton_CheckedChanged);
            // 
            // SearchGroupBox
            // 
            resources.ApplyResources(SearchGroupBox, "SearchGroupBox");
            SearchGroupBox.Controls.Add(UserComboBox);
            SearchGroupBox.Controls.Add(ClearButton);
            SearchGroupBox.Controls.Add(label2);
            SearchGroupBox.Controls.Add(CashUpNoTextBox);
            SearchGroupBox.Controls.Add(label1);
            SearchGroupBox.Name = "SearchGroupBox";
            SearchGroupBox.TabStop = false;
            // 
            // UserComboBox
            // 
            UserComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            UserComboBox.FormattingEnabled = true;
            resources.ApplyResources(UserComboBox, "UserComboBox");
            UserComboBox.Name = "UserComboBox";
            UserComboBox.Sorted = true;
            UserComboBox.SelectedIndexChanged += new EventHandler(this.UserComboBox_SelectedIndexChanged);
            // 
            // ClearButton
            // 
            resources.ApplyResources(ClearButton, "ClearButton");
            ClearButton.Name = "ClearButton";
            ClearButton.Click += new EventHandler(this.ClearButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // CashUpNoTextBox
            // 
            resources.ApplyResources(CashUpNoTextBox, "CashUpNoTextBox");
            CashUpNoTextBox.Name = "CashUpNoTextBox";
            CashUpNoTextBox.TextChanged += new EventHandler(this.CashUpNoTextBox_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // CashUpManagementButton
            // 
            resources.ApplyResources(CashUpManagementButton, "CashUpManagementButton");
            CashUpManagementButton.Name = "CashUpManagementButton";
            CashUpManagementButton.UseVisualStyleBackColor = true;
            CashUpManagementButton.Click += new EventHandler(this.CashUpManagementButton_Click);
            // 
            // SuhCashUp
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(CashUpManagementButton);
            Controls.Add(SearchGroupBox);
            Controls.Add(DisplayGroupBox);
            Controls.Add(ExcludeCheckBox);
            Controls.Add(PrinterLabel);
            Controls.Add(PrinterComboBox);
            Controls.Add(CashupListView);
            Controls.Add(BackButton);
            Controls.Add(HistoryCheckBox);
            Controls.Add(TransactionListView);
            Controls.Add(CloseButton);
            Controls.Add(UsersListView);
            Controls.Add(ConsolidatedButton);
            Controls.Add(CashUpButton);
            Controls.Add(UserLabel);
            Controls.Add(ReportButton);
            Controls.Add(RepTypeGroupBox);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SuhCashUp";
            this.Load += new EventHandler(this.SuhCashUp_Load);
            RepTypeGroupBox.ResumeLayout(false);
            DisplayGroupBox.ResumeLayout(false);
            SearchGroupBox.ResumeLayout(false);
            SearchGroupBox.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Recomputes both buttons from the checked users each time a box changes. Consolidating
        /// needs at least two checked users. Cashing up needs at least one checked user with rows
        /// matched by TranType.All, so a user with only pending reversals also enables it. The loop
        /// stops at the first such user. Example: with three users checked and only the second
        /// having rows, Consolidated is enabled and CashUp is enabled after two CountRows calls.
        /// </summary>
        private void UsersListView_ItemChecked(object sender, EventArgs e)
        {
            // Both buttons start disabled, so an empty selection leaves them off.
            CashUpButton.Enabled = ConsolidatedButton.Enabled = false;
            if (UsersListView.CheckedItems != null && UsersListView.CheckedItems.Count > 0)
            {
                ConsolidatedButton.Enabled = UsersListView.CheckedItems.Count > 1;
                for (int i = 0; i < UsersListView.CheckedItems.Count; i++)
                {
                    if (SdlDB.DBServer.CountRows("SdTransactions", getNewCashupString("WHERE", "", (int)UsersListView.CheckedItems[i].Tag, TranType.All)) > 0)
                    {
                        CashUpButton.Enabled = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills PrinterComboBox with a leading &lt;None&gt; entry and then each installed printer
        /// name from PrinterSettings. The first entry is selected when nothing is. EndUpdate is
        /// also called on the error path, so a failure while listing printers does not leave the
        /// combo box with painting suspended.
        /// </summary>
        private void loadPrinters()
        {
            try
            {
                PrinterComboBox.BeginUpdate();
                PrinterComboBox.Items.Clear();
                PrinterComboBox.Items.Add("<None>");

                for (int i = 0; i < System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count; ++i)
                {
                    PrinterComboBox.Items.Add(System.Drawing.Printing.PrinterSettings.InstalledPrinters[i]);
                }

                if (PrinterComboBox.SelectedItem == null)
                {
                    PrinterComboBox.SelectedIndex = 0;
                }
                PrinterComboBox.EndUpdate();
            }
            catch
            {
                PrinterComboBox.EndUpdate();
            }
        }

        /// <summary>
        /// Returns from a transaction view to whichever list HistoryCheckBox selects.
        /// </summary>
        private void BackButton_Click(object sender, EventArgs e)
        {
            doMainScreen();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Backfills cash-up numbers for rows that have DateCashedUp but no CashUpNumber. Any
        /// failure is rethrown wrapped and propagates out of the constructor that calls this
        /// method.
        /// </summary>
        private void fixCashupNumbers()
        {
            int pCashUpNumber = 1;
            DateTime pDateCashedUp = DateTime.Now;
            string lastDate = "";
            string updateStr = "";

            if (!SdlDB.Active)
            {
                return;
            }

            try
            {
                // Older cash-ups stored only a date. Each distinct date gets the next number after
                // the highest existing one, in date order. The update matches on the exact
                // DateCashedUp, so rows sharing a timestamp share a number.
                lastDate = "SELECT DISTINCT(DateCashedUp) FROM SdTransactions WHERE DateCashedUp IS NOT NULL AND CashUpNumber IS NULL ORDER BY DateCashedUp";
                // Numbering starts above the current highest number. Example: with a highest
                // number of 10 and two unnumbered dates, the earlier date's rows get 11 and the
                // later date's rows get 12.
                pCashUpNumber = getNewID();
                foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate)).Rows)
                {
                    pDateCashedUp = SdlDB.SQLGetDateTime(row[0]);
                    // Only the number is concatenated into the SQL text. The date goes in as a
                    // typed DateTime parameter, so the match does not depend on how a date would
                    // format as text.
                    updateStr = "UPDATE SdTransactions SET CashUpNumber=" + pCashUpNumber.ToString() + " WHERE DateCashedUp=@DateCashedUp";
                    List<LordaliaWCF.Structs.DBParam> parms = new List<LordaliaWCF.Structs.DBParam>
                    {
                        new LordaliaWCF.Structs.DBParam { Name = "@DateCashedUp", DBType = SqlDbType.DateTime, Value = pDateCashedUp },
                    };
                    SdlDB.DBServer.SetDataSet2(updateStr, parms);
                    pCashUpNumber++;
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Could not set cashup numbers", e);
            }
        }

        /// <summary>
        /// Reports the history cash-up last selected in CashupListView. At a POS terminal running
        /// MSPOS the user may print to the terminal instead. A Yes answer skips the spreadsheet
        /// report whether or not printing worked, since only a No answer reaches runReport. In
        /// every other case result stays No and the spreadsheet report always runs.
        /// </summary>
        private void ReportButton_Click(object sender, EventArgs e)
        {
            int pCashUpID = -1;
            if (CashupListView.SelectedItems.Count > 0)
            {
                // The item Tag holds the cash-up number stored by loadHistory.
                pCashUpID = (int)CashupListView.FocusedItem.Tag;
                DialogResult result = DialogResult.No;

                if (SdlDB.CurrentApp == LordaliaWCF.Enums.AppTypes.MSPOS && mPosTerm != null)
                {
                    result = MessageBox.Show("Would you like to print the report at the terminal printer?", "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        try
                        {
                            Totals tTot = new Totals();
                            // SummaryReportForPOS uses mUserID, which CashupListView_Click set to
                            // the first user found on this cash-up. An empty line list sends
                            // nothing and logs no activity.
                            List<string> tStrings = SummaryReportForPOS(mUserID, pCashUpID, false, out tTot, true);
                            if (tStrings.Count > 0
                              && SdlDB.DBServer.PrintPosCashUp(mPosTerm, tStrings))
                            {
                                SdlDB.DBServer.AddActivity("User Printed POS Cash Up " + pCashUpID.ToString(), LordaliaWCF.Enums.ActivityCategory.CASHUP_POSTINGS, -1, SdlCache.ActiveUserID);
                            }
                        }
                        catch (Exception ex1)
                        {
                            // Print errors are only written to the POS log; the user sees no
                            // message.
                            SdlDB.WriteLog(ex1, SdlDB.LogType.Pos);
                        }
                    }
                }
                if (result == DialogResult.No)
                {
                    // The user is read again from the cash-up rows. askReport true lets runReport
                    // offer the consolidated report when the number belongs to one.
                    runReport(getUserID(pCashUpID, false), pCashUpID, true);
                }
            }
            // Clearing the flag makes the next report ask about summarising again.
            mSummarisedAsked = false;
        }

        /// <summary>
        /// Opens the management dialog modally and passes on the POS terminal.
        /// </summary>
        private void CashUpManagementButton_Click(object sender, EventArgs e)
        {
            SuhCashUpManagement f = new SuhCashUpManagement(mPosTerm);
            f.ShowDialog(this);
        }

        /// <summary>
        /// Cashes up the checked users, or the form's single user, one at a time. The entry
        /// permission depends on whether this runs at a POS terminal. Cashing up more than one
        /// user, or anyone other than the active user, also needs CashupFull. After one
        /// confirmation, each user is checked for open POS tabs, stamped by doCashUp, logged and
        /// reported. An open tab stops the loop at that user; users already processed stay cashed
        /// up.
        /// </summary>
        private void CashUpButton_Click(object sender, EventArgs e)
        {
            if (SdlDB.CurrentApp == LordaliaWCF.Enums.AppTypes.MSPOS && mPosTerm != null)
            {
                if (!SdlCache.ActiveUserMayExecute(LordaliaWCF.Enums.UserAccess.SuhCashUp_POS, this))
                {
                    return;
                }
            }
            else if (!SdlCache.ActiveUserMayExecute(LordaliaWCF.Enums.UserAccess.SuhCashUp, this))
            {
                return;
            }

            int pCashUpID = -1;
            // Both buttons are disabled for the whole run. doCashUp turns CashUpButton back on
            // only when the cash-on-hand dialog is cancelled.
            CashUpButton.Enabled = false;
            ReportButton.Enabled = false;

            List<int> cashUpUserIDList = new List<int>();
            //Find out which users to include in the cashup if it's not a set user
            if (!mSingleUser && UsersListView.CheckedItems.Count > 0)
            {
                for (int i = 0; i < UsersListView.CheckedItems.Count; i++)
                {
                    // Checked users with nothing matched by TranType.All are left out without
                    // notice. They appear neither in the confirmation nor in the loop.
                    if (SdlDB.DBServer.CountRows("SdTransactions", getNewCashupString("WHERE", "", (int)UsersListView.CheckedItems[i].Tag, TranType.All)) > 0)
                    {
                        cashUpUserIDList.Add((int)UsersListView.CheckedItems[i].Tag);
                    }
                }
            }

            //Fall back to the set user when no users were checked
            if (mUserID > 0 && SdlCache.ListIsNullOrEmpty(cashUpUserIDList))
            {
                // In single-user mode the list is empty at this point, so mUserID is used. In list
                // mode mUserID is used only when no checked user qualified and an earlier click
                // had set it.
                cashUpUserIDList.Add(mUserID);
            }

            if (cashUpUserIDList.Count > 0)
            {
                List<string> fullNamesList = new List<string>();
                bool bHasValuedPermission = false;

                // With several users, one CashupFull check covers them all, and
                // bHasValuedPermission then skips the per-user check below.
                if (cashUpUserIDList.Count > 1)
                {
                    if (!SdlCache.ActiveUserMayExecute(LordaliaWCF.Enums.UserAccess.CashupFull, this))
                    {
                        return;
                    }
                    bHasValuedPermission = true;
                }
                for (int i = 0; i < cashUpUserIDList.Count; i++)
                {
                    // For a single user the check is made only when that user is not the active
                    // one, and at most once.
                    if (!bHasValuedPermission && cashUpUserIDList[i] != SdlCache.ActiveUserID)
                    {
                        if (!SdlCache.ActiveUserMayExecute(LordaliaWCF.Enums.UserAccess.CashupFull, this))
                        {
                            return;
                        }
                        bHasValuedPermission = true;
                    }
                    fullNamesList.Add(SdlCache.GetUserFirstLastName(cashUpUserIDList[i]));
                }
                string tFullNames = string.Empty;
                if (fullNamesList.Count == 1)
                {
                    tFullNames = "The following user will now be cashed-up:" + "\r\n" + fullNamesList[0];
                }
                else if (fullNamesList.Count > 1)
                {
                    tFullNames = "The following users will now be cashed-up:";
                    for (int i = 0; i < fullNamesList.Count; i++)
                    {
                        tFullNames = tFullNames + "\r\n" + fullNamesList[i];
                    }
                }
                else
                {
                    // An empty name list ends the handler without a prompt.
                    return;
                }

                // Cancel returns before any row is changed.
                if (MessageBox.Show(tFullNames + "\r\n\r\nNOTE: Once action is performed it cannot be reversed.", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK)
                {
                    return;
                }
            }

            int cashupCount = 0;
            for (int i = 0; i < cashUpUserIDList.Count; i++)
            {
                mUserID = cashUpUserIDList[i];
                // The CashupFull check is repeated for each user other than the active one. A
                // refusal ends the loop, and earlier users keep their cash-ups.
                if (mUserID != SdlCache.ActiveUserID)
                {
                    if (!SdlCache.ActiveUserMayExecute(LordaliaWCF.Enums.UserAccess.CashupFull, this))
                    {
                        return;
                    }
                }
                // Any SdPOSTabs row of this user with Closed false stops the loop here with a
                // message naming the user.
                if (SdlDB.DBServer.CountRows("SdPOSTabs", "WHERE UserID=" + SdlDB.SQLSetIdParm(mUserID) + " AND Closed=" + SdlDB.SQLBoolean(false)) > 0)
                {
                    MessageBox.Show(this, SdlCache.GetUserFirstLastName(mUserID) + " has open tables in POS." + "\nPlease close the tables before continuing.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // doCashUp returns the number it actually used through pCashUpID, read back from
                // the stamped rows.
                bool tResult = doCashUp(mUserID, out pCashUpID);

                if (tResult)
                {
                    SdlDB.DBServer.AddActivity("User cashed up: " + SdlCache.GetUserFirstLastName(mUserID), LordaliaWCF.Enums.ActivityCategory.CASHUP, -1, SdlCache.ActiveUserID);

                    DialogResult result = DialogResult.No;
                    // The same terminal-print choice as in ReportButton_Click. A No answer, or any
                    // case outside a POS terminal, opens the spreadsheet report for this user.
                    if (SdlDB.CurrentApp == LordaliaWCF.Enums.AppTypes.MSPOS && mPosTerm != null)
                    {
                        result = MessageBox.Show("Would you like to print the report at the terminal printer?", "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result == DialogResult.Yes)
                        {
                            try
                            {
                                Totals tTot = new Totals();
                                List<string> tStrings = SummaryReportForPOS(mUserID, pCashUpID, false, out tTot, true);
                                if (tStrings.Count > 0
                                  && SdlDB.DBServer.PrintPosCashUp(mPosTerm, tStrings))
                                {
                                    SdlDB.DBServer.AddActivity("User Printed POS Cash Up " + pCashUpID.ToString(), LordaliaWCF.Enums.ActivityCategory.CASHUP_POSTINGS, -1, SdlCache.ActiveUserID);
                                }
                            }
                            catch (Exception ex1)
                            {
                                SdlDB.WriteLog(ex1, SdlDB.LogType.Pos);
                            }
                        }
                    }
                    if (result == DialogResult.No)
                    {
                        runReport(mUserID, pCashUpID, true);
                    }
                    cashupCount++;
                }
            }

            // Setting HistoryCheckBox raises its CheckedChanged, which calls doMainScreen and
            // shows the history list with the new cash-ups at the top. If the box was already
            // ticked, WinForms raises no event and the view is not refreshed.
            if (cashupCount > 0) HistoryCheckBox.Checked = true;

            mSummarisedAsked = false;
        }

        /// <summary>
        /// Opens the outstanding breakdown for the clicked user when the active user holds
        /// CashupFull or clicked their own entry. Otherwise it shows the strErrCashup message and
        /// stays on the list. Setting mCashUpID to -1 marks the view as outstanding rows, so the
        /// display handlers reload the same thing.
        /// </summary>
        private void UsersListView_Click(object sender, EventArgs e)
        {
            if (UsersListView.SelectedItems.Count > 0)
            {
                //User ID
                mUserID = (int)UsersListView.FocusedItem.Tag;
                mCashUpID = -1;

                if (SdlCache.ActiveUserMayExecute(LordaliaWCF.Enums.UserAccess.CashupFull) || mUserID == SdlCache.ActiveUser.UserID)
                {
                    loadTransactions(mUserID, -1);
                    // Views switch by visibility only, so the hidden lists keep their items.
                    UsersListView.Visible = CashupListView.Visible = SearchGroupBox.Visible = ConsolidatedButton.Enabled = false;
                    DisplayGroupBox.Visible = ExcludeCheckBox.Visible = TransactionListView.Visible = CashUpButton.Enabled = true;
                    BackButton.Visible = true;
                }
                else
                {
                    MessageBox.Show(this, SdlResources.getValue("strErrCashup"), "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Opens a past cash-up for viewing. The number comes from the item Tag and the user from
        /// getUserID. ReportButton becomes available, while CashUpButton stays as doMainScreen left
        /// it.
        /// </summary>
        private void CashupListView_Click(object sender, EventArgs e)
        {
            int pCashUpID = -1;
            if (CashupListView.SelectedItems.Count > 0)
            {
                //Cash Up Record Number
                pCashUpID = mCashUpID = (int)CashupListView.FocusedItem.Tag;
                mUserID = getUserID(pCashUpID, false);
                loadTransactions(mUserID, pCashUpID);
                UsersListView.Visible = CashupListView.Visible = SearchGroupBox.Visible = ConsolidatedButton.Enabled = false;
                TransactionListView.Visible = DisplayGroupBox.Visible = ExcludeCheckBox.Visible = ReportButton.Enabled = true;
                BackButton.Visible = true;
            }
        }

        /// <summary>
        /// Returns the user tied to a cash-up number, or -1 when none is found or the database is
        /// inactive. For a consolidated number it reads CashUp_UserID from SxConsCashup, which
        /// addConsolidatedID fills with the user who ran the consolidation. Otherwise it takes the
        /// first distinct UserID on the stamped rows, so with rows of several users the result
        /// depends on the order the database returns.
        /// </summary>
        private int getUserID(int pCashUpID, bool consolidated)
        {
            int pUserID = -1;
            string lastDate = "";

            if (!SdlDB.Active)
            {
                return pUserID;
            }

            try
            {
                if (consolidated)
                {
                    lastDate = "SELECT CashUp_UserID FROM SxConsCashup WHERE ConsCashUpNumber=" + pCashUpID.ToString();
                }
                else
                {
                    lastDate = "SELECT DISTINCT(UserID) FROM SdTransactions WHERE CashUpNumber=" + pCashUpID.ToString();
                }
                DataTable dataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate));
                if (dataTable.Rows.Count > 0)
                {
                    // Convert.ToInt32 expects the first column to hold a non-NULL user id.
                    pUserID = Convert.ToInt32(dataTable.Rows[0].ItemArray[0]);
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Could not get user", e);
            }
            return pUserID;
        }

        /// <summary>
        /// Entry point for other screens to offer one user a cash-up. It does nothing for a
        /// non-positive id, when the active venue has PromptCashup off, or when the user has no
        /// active outstanding rows. Otherwise it asks, and on Yes opens this form in single-user
        /// mode as a modal dialog.
        /// </summary>
        public static void doCashUp(int pUserID)
        {
            if (pUserID <= 0)
            {
                return;
            }

            if (!SdlDB.DBServer.GetActiveVenue().PromptCashup)
            {
                return;
            }

            //Check that transactions exist in SdTransactions table
            if (SdlDB.DBServer.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID, TranType.Active)) > 0 && MessageBox.Show(null, SdlResources.getValue("strOutsCashup") + "\n\n" + SdlResources.getValue("strCashupNow"), "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                SuhCashUp cashup = new SuhCashUp(pUserID);
                cashup.ShowDialog();
            }
        }

        /// <summary>
        /// Counts active outstanding rows. With the default -1 it covers every user in SdUsers, so
        /// the result says whether anyone still needs a cash-up.
        /// </summary>
        public static bool AnyOutstandingCashups(int pUserID = -1)
        {
            return SdlDB.DBServer.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID, TranType.Active)) > 0;
        }

        /// <summary>
        /// Refills UsersListView with one checkable item per user who owns active outstanding rows.
        /// Tag holds the UserID, which the click and check handlers cast back to int. The items are
        /// recreated, so earlier checks are lost on each refill.
        /// </summary>
        private void loadUsers()
        {
            if (!SdlDB.Active)
            {
                return;
            }

            Cursor oldcursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            UsersListView.BeginUpdate();
            UsersListView.Items.Clear();

            //Load users that transactions exist for 
            string lastDate = "SELECT  SdTransactions.UserID,(SELECT ISNULL(U.Firstname,'') + ' ' + ISNULL(U.Lastname,'') FROM SdUsers U WITH (NOLOCK) WHERE U.UserID = SdTransactions.UserID) FROM SdTransactions WITH (NOLOCK) " + getNewCashupString("WHERE", "SdTransactions", -1, TranType.Active) + " GROUP BY SdTransactions.UserID";
            DataSet resultSet = SdlDB.DBServer.GetDataSet1(lastDate);
            if (resultSet == null || resultSet.Tables == null || resultSet.Tables.Count <= 0) return;
            foreach (DataRow row in resultSet.Tables[0].Rows)
            {
                int id = SdlDB.SQLGetId(row[0]);

                // Rows whose UserID reads as non-positive are skipped, so every Tag is a positive
                // id.
                if (id > 0)
                {
                    ListViewItem newItem = new ListViewItem(SdlDB.SQLGetString(row[1]).Trim());
                    newItem.Tag = id;
                    UsersListView.Items.Add(newItem);
                }
            }

            UsersListView.EndUpdate();
            Cursor.Current = oldcursor;
        }

        /// <summary>
        /// Refills CashupListView with past cash-ups, highest number first, applying the number and
        /// user filters when they are set. Each item shows the number, the cash-up time and any
        /// consolidated number, with the user's display name in the second column and the number in
        /// Tag. It returns at once while mIgnore is set, so the search controls can be reset
        /// without a reload per change.
        /// </summary>
        private void loadHistory()
        {
            if (mIgnore)
            {
                return;
            }

            int pID = -1;
            int pUserID = -1;
            int pConsID = -1;
            string tData = "";
            string lastDate = "";
            string tUser = "";

            if (!SdlDB.Active)
            {
                return;
            }

            Cursor oldcursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                // DISTINCT covers the whole select list, so a number appears once for each
                // distinct date, user and consolidated link. The consolidated number comes from a
                // scalar subquery on SxConsCashup and is NULL when the cash-up was not
                // consolidated.
                lastDate = "SELECT DISTINCT(CashUpNumber),DateCashedUp,UserID,(SELECT SxConsCashup.ConsCashUpNumber FROM SxConsCashup (NOLOCK) WHERE SxConsCashup.CashUpNumber=SdTransactions.CashUpNumber) FROM SdTransactions (NOLOCK) WHERE CashUpNumber IS NOT NULL" + (mCashUpSearchID > 0 ? " AND CashUpNumber LIKE '" + SdlDB.SQLSetIdParm(mCashUpSearchID) + "'" : "") + (mUserIDSearch > 0 ? " AND UserID=" + SdlDB.SQLSetIdStr(mUserIDSearch) : "") + " ORDER BY CashUpNumber DESC";
                DataTable dataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate));

                CashupListView.BeginUpdate();
                CashupListView.Items.Clear();
                foreach (DataRow row in dataTable.Rows)
                {
                    pID = SdlDB.SQLGetId(row[0]);
                    // Example: cash-up 57 gives '57 - ' followed by its time in the current
                    // culture's format. A link to consolidated number 4 appends ' (Consolidated -
                    // 4)'.
                    tData = pID.ToString() + " - " + SdlDB.SQLGetDateTime(row[1]).ToString().Trim();
                    // Convert.ToInt32 requires every stamped row to carry a UserID.
                    pUserID = Convert.ToInt32(row[2]);
                    pConsID = SdlDB.SQLGetId(row[3]);
                    if (pConsID > 0)
                    {
                        tData = tData + " (Consolidated - " + pConsID.ToString() + ")";
                    }
                    tUser = "";
                    // The name comes from the cached user list; a user missing from the cache
                    // shows a blank name.
                    foreach (LordaliaWCF.SdlUser user in SdlCache.Users)
                    {
                        if (user.UserID == pUserID)
                        {
                            tUser = SdlCache.DisplayName(user);
                            break;
                        }
                    }

                    ListViewItem newItem = new ListViewItem(tData);
                    newItem.SubItems.Add(tUser.Trim());
                    newItem.Tag = pID;
                    CashupListView.Items.Add(newItem);
                }
                CashupListView.EndUpdate();
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load history", ex);
            }

            Cursor.Current = oldcursor;
        }

        /// <summary>
        /// Sums Amount over the user's active outstanding rows of one kind. Charges carry a
        /// ProductID and levies a LevyID. Payments carry a PaymentTypeID or an expense type listed
        /// by GetExpensePayments. Expenses are any other expense type except the commission types.
        /// Returns 0 for a non-positive user, an inactive database or an empty result.
        /// </summary>
        private decimal getTotalUserAmount(int pUserID, tranType pType)
        {
            decimal totalAmount = 0;
            string lastDate = "";

            if (!SdlDB.Active)
            {
                return totalAmount;
            }

            if (pUserID <= 0)
            {
                return totalAmount;
            }

            try
            {
                switch (pType)
                {
                    //Get the charges
                    case tranType.charges:
                        // getNewCashupString starts with a space, so it can follow the table name
                        // directly. The kind filter is then added with AND after its closing
                        // bracket.
                        lastDate = "SELECT SUM(Amount) FROM SdTransactions" + getNewCashupString("WHERE", "", pUserID) + " AND ProductID IS NOT NULL";
                        break;
                    case tranType.levies:
                        lastDate = "SELECT SUM(Amount) FROM SdTransactions" + getNewCashupString("WHERE", "", pUserID) + " AND LevyID IS NOT NULL";
                        break;
                    //Get the payments
                    case tranType.payments:
                        lastDate = "SELECT SUM(Amount) FROM SdTransactions" + getNewCashupString("WHERE", "", pUserID) + " AND (PaymentTypeID IS NOT NULL OR (ExpenseTypeID IS NOT NULL AND ExpenseTypeID IN " + SdlCache.GetExpensePayments() + "))";
                        break;
                    case tranType.expenses:
                        lastDate = "SELECT SUM(Amount) FROM SdTransactions" + getNewCashupString("WHERE", "", pUserID) + " AND ExpenseTypeID IS NOT NULL AND ExpenseTypeID NOT IN " + SdlCache.GetExpensePayments() + mExcludeEmployeeCommissionStr;
                        break;
                    default:
                        break;
                }

                DataTable dataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate));
                if (dataTable.Rows.Count > 0)
                {
                    totalAmount = SdlDB.SQLGetDecimal(dataTable.Rows[0].ItemArray[0]);
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Could not load amount from transaction table", e);
            }

            return totalAmount;
        }

        /// <summary>
        /// Fills TransactionListView for one user. With a positive pCashUpID it shows the rows
        /// stamped with that number; otherwise it shows the user's outstanding rows. Normal mode
        /// lists charges and levies under Total Sales, then expenses, payments and altered
        /// transactions. With ExcludeCheckBox ticked, gratuity debits replace the sales and expense
        /// sections, and altered transactions are limited to payments. Rows are built into a list
        /// first and swapped in at the end, so a failed query leaves the previous contents on
        /// screen.
        /// </summary>
        private void loadTransactions(int pUserID, int pCashUpID)
        {
            int counter = 0;
            decimal tempAmount = 0;
            decimal productAmount = 0;
            decimal paymentAmount = 0;
            decimal expenseAmount = 0;
            decimal adjustment = 0;
            ListViewItem newItem;
            string lastDate = "";

            if (!SdlDB.Active)
            {
                return;
            }

            if (pUserID <= 0)
            {
                return;
            }

            // For outstanding views, a user with no active rows returns before the label or list
            // changes, even if the user has pending reversals.
            if (pCashUpID <= 0 && SdlDB.DBServer.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID, TranType.Active)) <= 0)
            {
                return;
            }
            Cursor oldcursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            // For a past cash-up the label shows number, date and user; for outstanding rows it
            // shows only the user.
            if (pCashUpID > 0)
            {
                UserLabel.Text = "Cash Up " + pCashUpID.ToString() + " - " + getCashUpDate(pCashUpID, false).ToShortDateString() + " - " + SdlCache.DisplayName(pUserID);
            }
            else
            {
                UserLabel.Text = "Cash Up " + SdlCache.DisplayName(pUserID);
            }

            // The Qty column is used only in detail mode, and width 0 hides it. The description
            // widens by the same 45 pixels, so the two columns together stay 275 wide.
            TransactionListView.Columns[hdrQty.Index].Width = DetailRadioButton.Checked ? 45 : 0;
            TransactionListView.Columns[DescriptionHeader.Index].Width = DetailRadioButton.Checked ? 230 : 275;

            List<ListViewItem> tItems = new List<ListViewItem>();
            try
            {
                if (ExcludeCheckBox.Checked)
                {
                    // Detail mode adds SdTransactions.Amount as a fourth column and skips the
                    // GROUP BY below, giving one list row per transaction. Summary mode groups per
                    // expense type and takes each total from getTransactionTotal.
                    lastDate = "SELECT SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description" + (DetailRadioButton.Checked ? ",SdTransactions.Amount" : "") + " FROM SdTransactions INNER JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID WHERE SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID IN (" + ((int)ExpenseTypeConsts.GratuityDebit).ToString() + ")";
                    if (pCashUpID > 0)
                    {
                        lastDate = lastDate + " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString();
                    }
                    else
                    {
                        lastDate = lastDate + getNewCashupString("AND", "SdTransactions", pUserID);
                    }

                    if (SummaryRadioButton.Checked)
                    {
                        lastDate = lastDate + " GROUP BY SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description";
                    }
                    foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate)).Rows)
                    {
                        // row[0] is the type id handed to getTransactionTotal, which sums again
                        // over the same cash-up scope.
                        tempAmount = (DetailRadioButton.Checked ? SdlDB.SQLGetDecimal(row[3]) : getTransactionTotal(tranType.expenses, pCashUpID, SdlDB.SQLGetId(row[0]), pUserID));
                        // counter goes in as the ListViewItem image index and rises by one for
                        // every row, totals included.
                        newItem = new ListViewItem(SdlDB.SQLGetString(row[1]).Trim(), counter);
                        newItem.SubItems.Add(SdlDB.SQLGetString(row[2]).Trim());
                        newItem.SubItems.Add("");
                        newItem.SubItems.Add(tempAmount.ToString("0.00").Trim());
                        newItem.Tag = pUserID;
                        newItem.ForeColor = Color.Orange;
                        tItems.Add(newItem);
                        expenseAmount = expenseAmount + tempAmount;
                        counter++;
                    }
                    // The gratuity total row is added even when no gratuity rows exist, and then
                    // shows 0.00.
                    newItem = new ListViewItem("Expenses", counter);
                    newItem.SubItems.Add("Total Gratuities");
                    newItem.SubItems.Add("");
                    newItem.SubItems.Add(expenseAmount.ToString("0.00").Trim());
                    newItem.ForeColor = Color.White;
                    newItem.BackColor = Color.Orange;
                    tItems.Add(newItem);
                    counter++;
                }
                else
                {
                    // Charges use an inner join to SdlProducts, so a transaction whose product is
                    // missing from that table is left out.
                    lastDate = "SELECT SdlProducts.ProductID, SdlProducts.Name, SdlProducts.Description" + (DetailRadioButton.Checked ? ",SdTransactions.Amount,SdTransactions.Quantity" : "") + " FROM SdTransactions INNER JOIN SdlProducts ON SdlProducts.ProductID=SdTransactions.ProductID WHERE SdTransactions.ProductID IS NOT NULL";
                    if (pCashUpID > 0)
                    {
                        lastDate = lastDate + " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString();
                    }
                    else
                    {
                        lastDate = lastDate + getNewCashupString("AND", "SdTransactions", pUserID);
                    }

                    if (SummaryRadioButton.Checked)
                    {
                        lastDate = lastDate + " GROUP BY SdlProducts.ProductID, SdlProducts.Name, SdlProducts.Description";
                    }
                    //Get the charges
                    foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate)).Rows)
                    {
                        tempAmount = (DetailRadioButton.Checked ? SdlDB.SQLGetDecimal(row[3]) : getTransactionTotal(tranType.charges, pCashUpID, SdlDB.SQLGetId(row[0]), pUserID));
                        newItem = new ListViewItem(SdlDB.SQLGetString(row[1]).Trim(), counter);
                        newItem.SubItems.Add(SdlDB.SQLGetString(row[2]).Trim());
                        // Quantity is read from row[4] only in detail mode, where the select
                        // includes it; summary rows leave the cell blank.
                        newItem.SubItems.Add(DetailRadioButton.Checked ? SdlDB.SQLGetId(row[4]).ToString() : "");
                        newItem.SubItems.Add(tempAmount.ToString("0.00").Trim());
                        newItem.Tag = pUserID;
                        newItem.ForeColor = Color.Green;
                        tItems.Add(newItem);
                        productAmount = productAmount + tempAmount;
                        counter++;
                    }

                    // Levies follow the same pattern as charges and add into productAmount, so
                    // Total Sales covers both.
                    lastDate = "SELECT SdlLevies.LevyID, SdlLevies.Name, SdlLevies.Description" + (DetailRadioButton.Checked ? ",SdTransactions.Amount,SdTransactions.Quantity" : "") + " FROM SdTransactions INNER JOIN SdlLevies ON SdlLevies.LevyID=SdTransactions.LevyID WHERE SdTransactions.LevyID IS NOT NULL";
                    if (pCashUpID > 0)
                    {
                        lastDate = lastDate + " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString();
                    }
                    else
                    {
                        lastDate = lastDate + getNewCashupString("AND", "SdTransactions", pUserID);
                    }

                    if (SummaryRadioButton.Checked)
                    {
                        lastDate = lastDate + " GROUP BY SdlLevies.LevyID, SdlLevies.Name, SdlLevies.Description";
                    }
                    foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate)).Rows)
                    {
                        tempAmount = (DetailRadioButton.Checked ? SdlDB.SQLGetDecimal(row[3]) : getTransactionTotal(tranType.levies, pCashUpID, SdlDB.SQLGetId(row[0]), pUserID));
                        newItem = new ListViewItem(SdlDB.SQLGetString(row[1]).Trim(), counter);
                        newItem.SubItems.Add(SdlDB.SQLGetString(row[2]).Trim());
                        newItem.SubItems.Add(DetailRadioButton.Checked ? SdlDB.SQLGetId(row[4]).ToString() : "");
                        newItem.SubItems.Add(tempAmount.ToString("0.00").Trim());
                        newItem.Tag = pUserID;
                        newItem.ForeColor = Color.Green;
                        tItems.Add(newItem);
                        productAmount = productAmount + tempAmount;
                        counter++;
                    }

                    // Section total rows are added even when the section has no lines.
                    newItem = new ListViewItem("Sales", counter);
                    newItem.SubItems.Add("Total Sales");
                    newItem.SubItems.Add("");
                    newItem.SubItems.Add(productAmount.ToString("0.00").Trim());
                    newItem.ForeColor = Color.White;
                    newItem.BackColor = Color.Green;
                    tItems.Add(newItem);
                    counter++;

                    // Expenses leave out the types that count as payments (GetExpensePayments) and
                    // the commission types. The payment-like expense types appear with payments
                    // instead.
                    lastDate = "SELECT SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description" + (DetailRadioButton.Checked ? ",SdTransactions.Amount" : "") + " FROM SdTransactions INNER JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID WHERE SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID NOT IN " + SdlCache.GetExpensePayments() + mExcludeEmployeeCommissionStr;
                    if (pCashUpID > 0)
                    {
                        lastDate = lastDate + " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString();
                    }
                    else
                    {
                        lastDate = lastDate + getNewCashupString("AND", "SdTransactions", pUserID);
                    }

                    if (SummaryRadioButton.Checked)
                    {
                        lastDate = lastDate + " GROUP BY SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description";
                    }
                    //Get the expenses
                    foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate)).Rows)
                    {
                        tempAmount = (DetailRadioButton.Checked ? SdlDB.SQLGetDecimal(row[3]) : getTransactionTotal(tranType.expenses, pCashUpID, SdlDB.SQLGetId(row[0]), pUserID));
                        newItem = new ListViewItem(SdlDB.SQLGetString(row[1]).Trim(), counter);
                        newItem.SubItems.Add(SdlDB.SQLGetString(row[2]).Trim());
                        newItem.SubItems.Add("");
                        newItem.SubItems.Add(tempAmount.ToString("0.00").Trim());
                        newItem.Tag = pUserID;
                        newItem.ForeColor = Color.Orange;
                        tItems.Add(newItem);
                        expenseAmount = expenseAmount + tempAmount;
                        counter++;
                    }
                    newItem = new ListViewItem("Expenses", counter);
                    newItem.SubItems.Add("Total Expenses");
                    newItem.SubItems.Add("");
                    newItem.SubItems.Add(expenseAmount.ToString("0.00").Trim());
                    newItem.ForeColor = Color.White;
                    newItem.BackColor = Color.Orange;
                    tItems.Add(newItem);
                    counter++;
                }
                // Payments are always grouped, even in detail mode, because the select has no
                // amount column. The LEFT JOINs with isnull take the name from the payment type
                // when there is one and from the expense type otherwise.
                lastDate = "SELECT SdTransactions.PaymentTypeID,SdTransactions.ExpenseTypeID, isnull(SdlPaymentTypes.Name,SdlExpenseTypes.Name), isnull(SdlPaymentTypes.Description,SdlExpenseTypes.Description) FROM SdTransactions LEFT JOIN SdlPaymentTypes ON SdlPaymentTypes.PaymentTypeID=SdTransactions.PaymentTypeID LEFT JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID WHERE (SdTransactions.PaymentTypeID IS NOT NULL OR (SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID IN " + SdlCache.GetExpensePayments() + "))";
                if (pCashUpID > 0)
                {
                    lastDate = lastDate + " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString();
                }
                else
                {
                    lastDate = lastDate + getNewCashupString("AND", "SdTransactions", pUserID);
                }

                lastDate = lastDate + " GROUP BY SdTransactions.PaymentTypeID, SdlPaymentTypes.Name, SdlPaymentTypes.Description, SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description";
                //Get the payments
                foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate)).Rows)
                {
                    int tPaymentTypeID = SdlDB.SQLGetId(row[0]);
                    int tExpenseTypeID = SdlDB.SQLGetId(row[1]);
                    // A row with a payment type is summed by that type. A payment-like expense row
                    // has no payment type and is summed by its expense type.
                    if (tPaymentTypeID > 0)
                    {
                        tempAmount = getTransactionTotal(tranType.payments, pCashUpID, tPaymentTypeID, pUserID);
                    }
                    else
                    {
                        tempAmount = getTransactionTotal(tranType.expenses, pCashUpID, tExpenseTypeID, pUserID);
                    }
                    newItem = new ListViewItem(SdlDB.SQLGetString(row[2]).Trim(), counter);
                    newItem.SubItems.Add(SdlDB.SQLGetString(row[3]).Trim());
                    newItem.SubItems.Add("");
                    newItem.SubItems.Add(tempAmount.ToString("0.00").Trim());
                    newItem.Tag = pUserID;
                    newItem.ForeColor = Color.Blue;
                    tItems.Add(newItem);
                    paymentAmount = paymentAmount + tempAmount;
                    counter++;
                }

                newItem = new ListViewItem("Payments", counter);
                newItem.SubItems.Add("Total Payments Received");
                newItem.SubItems.Add("");
                newItem.SubItems.Add(paymentAmount.ToString("0.00").Trim());
                newItem.ForeColor = Color.White;
                newItem.BackColor = Color.Blue;
                tItems.Add(newItem);
                counter++;

                // For a past cash-up, altered transactions are the rows whose reversal was taken
                // into it. For outstanding views they are the user's pending reversals. The SUM
                // returns a single row.
                lastDate = "SELECT SUM(SdTransactions.Amount) FROM SdTransactions";
                if (pCashUpID > 0)
                {
                    lastDate = lastDate + " WHERE SdTransactions.Reversed_CashUpNumber = " + pCashUpID.ToString();
                }
                else
                {
                    // The fragment begins with WHERE, so the optional payment filter below can
                    // join it with AND.
                    lastDate = lastDate + getNewCashupString("WHERE", "SdTransactions", pUserID, TranType.Reversals);
                }

                if (ExcludeCheckBox.Checked)
                {
                    lastDate = lastDate + " AND SdTransactions.PaymentTypeID IS NOT NULL";
                }

                // Get the Adjustments this includes payments
                foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate)).Rows)
                {
                    tempAmount = SdlDB.SQLGetDecimal(row[0]);
                    // A zero or NULL sum adds no detail line, but the red total line is always
                    // added and then shows 0.00.
                    if (tempAmount != 0)
                    {
                        newItem = new ListViewItem("Altered Transactions", counter);
                        newItem.SubItems.Add("");
                        newItem.SubItems.Add("");
                        newItem.SubItems.Add(tempAmount.ToString("0.00").Trim());
                        newItem.Tag = pUserID;
                        newItem.ForeColor = Color.Red;
                        tItems.Add(newItem);
                        adjustment = adjustment + tempAmount;
                        counter++;
                    }
                }
                newItem = new ListViewItem("Altered Transactions", counter);
                newItem.SubItems.Add("Total Altered Transactions");
                newItem.SubItems.Add("");
                newItem.SubItems.Add(adjustment.ToString("0.00").Trim());
                newItem.ForeColor = Color.White;
                newItem.BackColor = Color.Red;
                tItems.Add(newItem);
                counter++;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load transactions", ex);
            }

            // The list is cleared and refilled in one update, and only after every query has
            // succeeded.
            TransactionListView.BeginUpdate();
            TransactionListView.Items.Clear();
            TransactionListView.Items.AddRange(tItems.ToArray());
            TransactionListView.EndUpdate();

            Cursor.Current = oldcursor;
        }

        /// <summary>
        /// Sums Amount, or ForexAmount for forex, over rows of one product, levy, payment type,
        /// currency or expense type. The scope is cash-up pCashUpID when it is positive, and the
        /// user's active outstanding rows otherwise. Returns 0 when nothing matches or the database
        /// is inactive. Query failures are rethrown wrapped.
        /// </summary>
        private decimal getTransactionTotal(tranType pType, int pCashUpID, int pTypeID, int pUserID)
        {
            string lastDate = "";
            decimal tTotal = 0;

            if (!SdlDB.Active)
            {
                return 0;
            }
            switch (pType)
            {
                //Get the charge
                case tranType.charges:
                    lastDate = "SELECT sum(SdTransactions.Amount) FROM SdTransactions WHERE SdTransactions.ProductID=" + pTypeID.ToString();
                    break;
                case tranType.levies:
                    lastDate = "SELECT sum(SdTransactions.Amount) FROM SdTransactions WHERE SdTransactions.LevyID=" + pTypeID.ToString();
                    break;
                //Get the payments
                case tranType.payments:
                    lastDate = "SELECT sum(SdTransactions.Amount) FROM SdTransactions WHERE SdTransactions.PaymentTypeID=" + pTypeID.ToString();
                    break;
                case tranType.forex:
                    // The forex case sums foreign amounts by currency id instead of local amounts.
                    lastDate = "SELECT sum(SdTransactions.ForexAmount) FROM SdTransactions WHERE SdTransactions.ForexCurrencyID=" + pTypeID.ToString();
                    break;
                case tranType.expenses:
                    lastDate = "SELECT sum(SdTransactions.Amount) FROM SdTransactions WHERE SdTransactions.ExpenseTypeID=" + pTypeID.ToString();
                    break;
                default:
                    break;
            }
            if (pCashUpID > 0)
            {
                lastDate = lastDate + " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString();
            }
            else
            {
                lastDate = lastDate + getNewCashupString("AND", "SdTransactions", pUserID);
            }

            try
            {
                DataTable dataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate));
                if (dataTable.Rows.Count > 0)
                {
                    tTotal = SdlDB.SQLGetDecimal(dataTable.Rows[0].ItemArray[0]);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get cash up transactions", ex);
            }
            return tTotal;
        }

        /// <summary>
        /// Builds the bracketed clause that marks rows as outstanding, prefixed by pWhere (WHERE or
        /// AND) so it can join other conditions. A positive user limits it to that user; otherwise
        /// it matches any user present in SdUsers. A non-empty pTableName prefixes the UserID,
        /// Change_UserID, CashUpNumber and Cancel_TransactionID columns. Example: ("AND",
        /// "SdTransactions", 5) gives ' AND ((SdTransactions.UserID = 5 AND
        /// SdTransactions.CashUpNumber IS NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND
        /// SdTransactions.Cancel_TransactionID IS NULL))'.
        /// </summary>
        private static string getNewCashupString(string pWhere, string pTableName, int pUserID, TranType pTranType = TranType.Active)
        {
            string tCashupStr = " " + pWhere + " (";

            if (pUserID > 0)
            {
                // Active rows are owned by the user, have no cash-up number, have never been taken
                // as a reversal and have no Cancel_TransactionID.
                if (pTranType == TranType.All || pTranType == TranType.Active) tCashupStr += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "UserID = " + pUserID.ToString() + " AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NULL)";
                if (pTranType == TranType.All) tCashupStr += " OR ";
                // Reversal rows were changed by the user, already belong to an earlier cash-up,
                // carry a Cancel_TransactionID, and have no Reversed_CashUpNumber from a later
                // cash-up.
                if (pTranType == TranType.All || pTranType == TranType.Reversals) tCashupStr += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Change_UserID = " + pUserID.ToString() + " AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NOT NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NOT NULL)";
            }
            else
            {
                // Without a user, every user found in SdUsers matches, so rows whose UserID has no
                // SdUsers entry are excluded.
                if (pTranType == TranType.All || pTranType == TranType.Active) tCashupStr += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "UserID IN (SELECT U2.UserID FROM SdUsers U2 WITH (NOLOCK)) AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NULL)";
                if (pTranType == TranType.All) tCashupStr += " OR ";
                if (pTranType == TranType.All || pTranType == TranType.Reversals) tCashupStr += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Change_UserID IN (SELECT U2.UserID FROM SdUsers U2 WITH (NOLOCK)) AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NOT NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NOT NULL)";
            }
            tCashupStr += ")";

            return tCashupStr;
        }

        /// <summary>
        /// Closes one user's outstanding rows under a new cash-up number and returns whether the
        /// update reported affected rows. A user with float control first enters cash on hand;
        /// cancelling turns CashUpButton back on and returns false. After the stamping batch, the
        /// user's float is reset to -1 and saveEmpCommTrans adds commission expenses under the same
        /// number. Errors are logged and shown, and the method then returns false.
        /// </summary>
        private bool doCashUp(int pUserID, out int pCashUpID)
        {
            bool result = false;
            pCashUpID = -1;

            if (!SdlDB.Active)
            {
                return result;
            }

            if (pUserID <= 0)
            {
                return result;
            }

            // Returns false without touching anything when the user has no active rows.
            if (pCashUpID <= 0 && SdlDB.DBServer.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID, TranType.Active)) <= 0)
            {
                return result;
            }

            try
            {
                string lastDate;
                LordaliaWCF.SdlUser user = SdlCache.GetUserFromUserID(pUserID);

                bool tCont = true;
                decimal tCashOnHand = 0;
                // The dialog is TopMost so it shows above this modal form. Its TotalCashOnHand is
                // later written to SXCashUps.Total.
                if (user.FloatControl)
                {
                    tCont = false;
                    FennolioCashOnHand tCoh = new FennolioCashOnHand(SdlCache.DisplayName(user)) { TopMost = true };
                    tCoh.ShowDialog();
                    tCont = (DialogResult.OK == tCoh.Result);
                    tCashOnHand = tCoh.TotalCashOnHand;
                }

                if (!tCont)
                {
                    CashUpButton.Enabled = true;
                    return result;
                }

                CashUpButton.Enabled = false;
                // The number is MAX+1 of existing cash-up numbers, read again under an update lock
                // inside the batch below, so a cash-up started at once waits until this one commits.
                pCashUpID = getNewID();
                // @CashUpNumber starts as the provisional number and is overwritten inside the
                // batch. @DateCashedUp is one timestamp shared by every row stamped, and the
                // read-back below uses it to find them.
                List<LordaliaWCF.Structs.DBParam> parms = new List<LordaliaWCF.Structs.DBParam>
                {
                    new LordaliaWCF.Structs.DBParam { Name = "@CashUpNumber", DBType = SqlDbType.Int, Value = pCashUpID },
                    new LordaliaWCF.Structs.DBParam { Name = "@DateCashedUp", DBType = SqlDbType.DateTime, Value = System.DateTime.Now },
                };
                // XACT_ABORT rolls the whole batch back on any runtime error, so rows are never
                // left half stamped. The IF covers a max that reads as zero or lower.
                lastDate = "SET XACT_ABORT ON; BEGIN TRAN; SELECT @CashUpNumber = ISNULL(MAX(CashUpNumber), 0) + 1 FROM SdTransactions WITH (UPDLOCK, HOLDLOCK); IF @CashUpNumber <= 0 SET @CashUpNumber = 1;";
                // Active rows get the number and the timestamp.
                lastDate += " UPDATE SdTransactions SET CashUpNumber=@CashUpNumber,DateCashedUp=@DateCashedUp" + getNewCashupString("WHERE", "", user.UserID, TranType.Active) + ";";
                // Pending reversals get only Reversed_CashUpNumber; their CashUpNumber stays the
                // number they were first cashed up in.
                lastDate += " UPDATE SdTransactions SET Reversed_CashUpNumber=@CashUpNumber" + getNewCashupString("WHERE", "", user.UserID, TranType.Reversals) + ";";
                if (user.FloatControl)
                {
                    // The float row takes the next SXCashUps sequence value as LinkID. A negative
                    // FloatAmount is written as 0, and both amounts use invariant culture so the
                    // SQL text always has a dot as decimal separator. Example: a float of -1 and
                    // cash on hand of 1250.5 give FloatReceived 0 and Total 1250.5.
                    lastDate += " INSERT INTO SXCashUps ( " +
                                "LinkID, CashUpNumber, FloatReceived, Total ) VALUES ( " +
                                SdlDB.DBServer.GetnextValueSequence("SXCashUps").ToString() + ", " +
                                "@CashUpNumber, " +
                                (user.FloatAmount < 0 ? 0m : user.FloatAmount).ToString(CultureInfo.InvariantCulture) + ", " +
                                tCashOnHand.ToString(CultureInfo.InvariantCulture) +
                                ");";
                }
                lastDate += " COMMIT TRAN;";
                int tRtnVal = SdlDB.DBServer.SetDataSet2(lastDate, parms);
                // The number taken in the batch is read back from the rows it stamped.
                if (tRtnVal > 0) pCashUpID = SdlDB.SQLGetId(SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2("SELECT ISNULL(MAX(CashUpNumber), @CashUpNumber) FROM SdTransactions WHERE DateCashedUp=@DateCashedUp AND UserID=" + user.UserID.ToString(), parms)).Rows[0].ItemArray[0]);

                // FloatAmount is set to -1 and saved, so a later cash-up made before a new float
                // is set records FloatReceived 0.
                if (user.FloatControl) { user.FloatAmount = -1; SdlDB.DBServer.SaveUser(ref user); }

                result = tRtnVal > 0;
                // pCashUpID is positive here, so commission is computed from the rows just
                // stamped. saveEmpCommTrans then stamps the new commission rows itself.
                if (result) saveEmpCommTrans(pCashUpID, user);
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, SdlDB.LogType.Debug);
                MessageBox.Show(this, "Could not complete the cash-up.\n" + ex.Message, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return result;
        }

        /// <summary>
        /// Reads the float and cash-on-hand totals that doCashUp stored in SXCashUps for a cash-up.
        /// When no row exists, as for users without float control, it returns false with both
        /// outputs at 0.
        /// </summary>
        private bool getCashupFloatAmounts(int pCashUpNumber, out decimal pFloatAmount, out decimal pCashOnHandTotal)
        {
            bool tResult = false;
            string lastDate = "";

            pFloatAmount = pCashOnHandTotal = 0;

            if (!SdlDB.Active)
            {
                return tResult;
            }

            try
            {
                lastDate = "SELECT FloatReceived, Total FROM SXCashUps (NOLOCK) WHERE CashUpNumber=" + pCashUpNumber.ToString();
                DataTable dataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastDate));

                if (dataTable.Rows.Count > 0)
                {
                    pFloatAmount = SdlDB.SQLGetDecimal(dataTable.Rows[0].ItemArray[0]);
                    pCashOnHandTotal = SdlDB.SQLGetDecimal(dataTable.Rows[0].ItemArray[1]);

                    tResult = true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not set cashup numbers", ex);
            }

            return tResult;
        }

        /// <summary>
        /// Returns one more than the highest CashUpNumber in SdTransactions, never less than 1.
        /// Example: a highest number of 41 gives 42. doCashUp uses it as the provisional number and
        /// fixCashupNumbers as its starting number.
        /// </summary>
        private int getNewID()
        {
            int pCashUpNumber = 1;
            string lastCashUpNumber = "";

            if (!SdlDB.Active)
            {
                return pCashUpNumber;
            }

            try
            {
                lastCashUpNumber = "SELECT MAX(CashUpNumber) FROM SdTransactions";
                DataTable dataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastCashUpNumber));
                if (dataTable.Rows.Count > 0)
                {
                    pCashUpNumber = SdlDB.SQLGetId(dataTable.Rows[0].ItemArray[0]);
                    pCashUpNumber++;
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Could not set cashup numbers", e);
            }
            // Any result that is not positive is raised to 1.
            if (pCashUpNumber <= 0)
            {
                pCashUpNumber = 1;
            }
            return pCashUpNumber;
        }

        /// <summary>
        /// Same rule as getNewID, for consolidated numbers in SxConsCashup. It reads the max before
        /// any new link row is inserted, and ConsolidatedButton_Click calls it once and reuses the
        /// value for every user.
        /// </summary>
        private int getNewConsID()
        {
            int pCashUpNumber = 1;
            string lastCashUpNumber = "";

            if (!SdlDB.Active)
            {
                return pCashUpNumber;
            }

            try
            {
                lastCashUpNumber = "SELECT MAX(ConsCashUpNumber) FROM SxConsCashup";
                DataTable dataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastCashUpNumber));
                if (dataTable.Rows.Count > 0)
                {
                    pCashUpNumber = SdlDB.SQLGetId(dataTable.Rows[0].ItemArray[0]);
                    pCashUpNumber++;
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Could not get cashup numbers", e);
            }
            if (pCashUpNumber <= 0)
            {
                pCashUpNumber = 1;
            }
            return pCashUpNumber;
        }

        /// <summary>
        /// Returns the time a cash-up was made, from SxConsCashup for a consolidated number and
        /// from the stamped rows otherwise. When no row matches or the database is inactive it
        /// returns the current time, so the title of an outstanding or unknown number shows today's
        /// date.
        /// </summary>
        private DateTime getCashUpDate(int pCashUpID, bool consolidated)
        {
            DateTime pDateCashedUp = System.DateTime.Now;
            string lastCashUpDate = "";

            if (!SdlDB.Active)
            {
                return pDateCashedUp;
            }

            try
            {
                if (consolidated)
                {
                    lastCashUpDate = "SELECT DateCashedUp FROM SxConsCashup WHERE ConsCashUpNumber=" + pCashUpID.ToString();
                }
                else
                {
                    lastCashUpDate = "SELECT DISTINCT(DateCashedUp) FROM SdTransactions WHERE CashUpNumber=" + pCashUpID.ToString();
                }
                DataTable dataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastCashUpDate));
                if (dataTable.Rows.Count > 0)
                {
                    pDateCashedUp = SdlDB.SQLGetDateTime(dataTable.Rows[0].ItemArray[0]);
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Could not get date", e);
            }
            return pDateCashedUp;
        }

        /// <summary>
        /// Toggling the checkbox swaps between the user list and the history list.
        /// </summary>
        private void HistoryCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            doMainScreen();
        }

        /// <summary>
        /// Shows either the history list with its search box, or the outstanding user list reloaded
        /// by loadUsers, and resets the shared controls. The display options, exclude checkbox and
        /// Back button are hidden, and Cash Up and Report are disabled, in both cases.
        /// </summary>
        private void doMainScreen()
        {
            if (HistoryCheckBox.Checked)
            {
                // The user combo is filled before loadHistory runs, and mIgnore keeps the fill
                // from triggering its own reload.
                loadSearchUserComboBox();
                loadHistory();
                TransactionListView.Visible = UsersListView.Visible = ConsolidatedButton.Enabled = false;
                UserLabel.Text = "History Cash Ups";
                CashupListView.Visible = SearchGroupBox.Visible = true;
            }
            else
            {
                loadUsers();
                UsersListView.Visible = true;
                TransactionListView.Visible = CashupListView.Visible = false;
                if (UsersListView.CheckedItems != null && UsersListView.CheckedItems.Count > 0)
                {
                    ConsolidatedButton.Enabled = true;
                }
                UserLabel.Text = "Cash up Employees";
                SearchGroupBox.Visible = false;
            }
            DisplayGroupBox.Visible = ExcludeCheckBox.Visible = CashUpButton.Enabled = false;
            BackButton.Visible = false;
            ReportButton.Enabled = false;
        }

        /// <summary>
        /// Refills UserComboBox with a &lt; ALL &gt; entry carrying -1 and then one entry per
        /// cached user carrying the UserID. mIgnore stays set throughout, so SelectedIndexChanged
        /// does not reload the history while items are added.
        /// </summary>
        private void loadSearchUserComboBox()
        {
            mIgnore = true;
            UserComboBox.BeginUpdate();
            UserComboBox.Items.Clear();

            SdlCache.ComboStruct tStruct = new SdlCache.ComboStruct { mID = -1, mDesc = " < ALL > " };
            UserComboBox.Items.Add(tStruct);

            foreach (LordaliaWCF.SdlUser user in SdlCache.Users)
            {
                tStruct = new SdlCache.ComboStruct { mID = user.UserID, mDesc = user.Firstname + " " + user.Lastname };
                UserComboBox.Items.Add(tStruct);
            }

            UserComboBox.EndUpdate();
            UserComboBox.Text = " < ALL > ";
            mIgnore = false;
        }

        /// <summary>
        /// Builds and opens the spreadsheet report for one cash-up. A consolidated number gets the
        /// consolidated report when askReport is false or the user agrees; otherwise the user is
        /// asked once whether to summarise. The three radio buttons set the output format in the
        /// static FennolioExcelApplication1.mReportFormatType, which DetailedReport reads back.
        /// Nothing happens for a non-positive user or an inactive database.
        /// </summary>
        private void runReport(int pUserID, int pCashUpID, bool askReport)
        {
            bool bSumRep = false;
            bool bConsRep = false;

            if (!SdlDB.Active) return;
            if (pUserID <= 0) return;

            //check if cash up is a consolidated one
            if (isConsolidatedCashup(pCashUpID))
            {
                if (askReport)
                {
                    if (MessageBox.Show(null, SdlResources.getValue("strConsolidateRep"), "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        bConsRep = true;
                    }
                }
                else
                {
                    bConsRep = true;
                }
            }

            // The summarise question is asked only while mSummarisedAsked is false. Later calls
            // skip it and leave bSumRep false, which gives the detailed report. Example: cashing
            // up three users asks once, before the first report.
            if (!bConsRep && !mSummarisedAsked)
            {
                mSummarisedAsked = true;
                if (MessageBox.Show(null, SdlResources.getValue("strSummariseRep"), "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    bSumRep = true;
                }
            }
            Cursor oldcursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            if (BrowserRadioButton.Checked)
            {
                FennolioExcelApplication1.mReportFormatType = ReportFormatTypes.CSVHTML;
            }
            else if (CSVRadioButton.Checked)
            {
                FennolioExcelApplication1.mReportFormatType = ReportFormatTypes.CSVA;
            }
            else
            {
                FennolioExcelApplication1.mReportFormatType = ReportFormatTypes.Cell;
            }

            if (bConsRep)
            {
                // The per-user number is replaced by its consolidated number, and the user by the
                // one stored on the link rows, before the title and queries use them.
                pCashUpID = getConsCashUpID(pCashUpID);
                pUserID = getUserID(pCashUpID, true);
                mExcel = new ClosedXML("Consolidated Cash Up " + pCashUpID.ToString() + " - " + getCashUpDate(pCashUpID, true).ToShortDateString() + " - " + SdlCache.DisplayName(pUserID));
            }
            else
            {
                mExcel = new ClosedXML("Cash Up " + pCashUpID.ToString() + " - " + getCashUpDate(pCashUpID, false).ToShortDateString() + " - " + SdlCache.DisplayName(pUserID));
            }

            if (bSumRep == true)
            {
                SummaryReport(pUserID, pCashUpID);
            }
            else
            {
                if (bConsRep == true)
                {
                    ConsolidatedReport(pCashUpID, pUserID);
                }
                else
                {
                    DetailedReport(pUserID, pCashUpID);
                    // Only the detailed report sets the page orientation, with the argument true.
                    mExcel.setPageOrientation(true);
                }
            }
            mExcel.showExcel();
            Cursor.Current = oldcursor;
        }

        /// <summary>
        /// Writes the product charge rows that match pCashupWhereStr and returns their total.
        /// TransactionID is in the GROUP BY, so each group is one transaction and SUM(Amount) is
        /// that row's amount. The product name and description, joined by a dash, fill the Name
        /// column.
        /// </summary>
        private decimal printCashupCharges(string pCashupWhereStr)
        {
            string tSelectStr = "";
            string tWhereStr = "";
            tSelectStr = "" +
            " (SELECT (SdlProducts.Name + ' - ' + SdlProducts.Description) FROM SdlProducts WHERE SdlProducts.ProductID = SdTransactions.ProductID) AS AccProduct , ";
            tWhereStr = " SdTransactions.ProductID IS NOT NULL " + pCashupWhereStr;
            tWhereStr = tWhereStr + " GROUP BY SdTransactions.DateCreated, SdTransactions.ReservationID, SdTransactions.DateEffective, SdTransactions.AccountID, SdTransactions.Comments, SdTransactions.UserID, SdTransactions.ProductID, SdTransactions.Cancel_TransactionID, SdTransactions.ForexCurrencyID,SdTransactions.PosTabID,SdTransactions.TransactionID,SdTransactions.ChargedByUserID";
            tWhereStr = tWhereStr + " ORDER BY SdTransactions.UserID,SdTransactions.ProductID";
            return printCashupDetails(tSelectStr, tWhereStr, "");
        }

        /// <summary>
        /// Same as printCashupCharges for levy rows, with the levy name in the Name column and rows
        /// ordered by user and then levy.
        /// </summary>
        private decimal printCashupLevies(string pCashupWhereStr)
        {
            string tSelectStr = "";
            string tWhereStr = "";
            tSelectStr = "" +
            " (SELECT SdlLevies.Name FROM SdlLevies WHERE SdlLevies.LevyID = SdTransactions.LevyID AND SdTransactions.LevyID IS NOT NULL ) AS Levy, ";
            tWhereStr = " SdTransactions.LevyID IS NOT NULL " + pCashupWhereStr;
            tWhereStr = tWhereStr + " GROUP BY SdTransactions.DateCreated, SdTransactions.ReservationID, SdTransactions.DateEffective, SdTransactions.AccountID, SdTransactions.Comments, SdTransactions.UserID, SdTransactions.LevyID, SdTransactions.Cancel_TransactionID, SdTransactions.ForexCurrencyID,SdTransactions.PosTabID,SdTransactions.TransactionID,SdTransactions.ChargedByUserID";
            tWhereStr = tWhereStr + " ORDER BY SdTransactions.UserID,SdTransactions.LevyID";
            return printCashupDetails(tSelectStr, tWhereStr, "");
        }

        /// <summary>
        /// Writes payment rows and payment-like expense rows, labelled with the payment type name
        /// or else the expense type name. It is the only caller that passes pIsPayment true and a
        /// bank-date column, so payments get per-label subtotals and a Bank Date cell. Ordering by
        /// user and type keeps rows with the same label together for those subtotals.
        /// </summary>
        private decimal printCashupPayments(string pCashupWhereStr)
        {
            string tSelectStr = "";
            string tWhereStr = "";
            string tBankDateStr;
            tSelectStr = "isnull((SELECT SdlPaymentTypes.Name FROM SdlPaymentTypes WHERE SdlPaymentTypes.PaymentTypeID = SdTransactions.PaymentTypeID), (SELECT SdlExpenseTypes.Name FROM SdlExpenseTypes WHERE SdlExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID)) AS Payment, ";
            tBankDateStr = ",SdTransactions.BankDate";
            tWhereStr = " (SdTransactions.PaymentTypeID IS NOT NULL OR (SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID IN " + SdlCache.GetExpensePayments() + "))" + pCashupWhereStr;
            tWhereStr = tWhereStr + " GROUP BY SdTransactions.DateCreated, SdTransactions.ReservationID, SdTransactions.DateEffective, SdTransactions.AccountID, SdTransactions.Comments, SdTransactions.UserID, SdTransactions.PaymentTypeID, SdTransactions.ExpenseTypeID, SdTransactions.Cancel_TransactionID, SdTransactions.ForexCurrencyID,SdTransactions.PosTabID,SdTransactions.TransactionID,SdTransactions.BankDate,SdTransactions.ChargedByUserID";
            tWhereStr = tWhereStr + " ORDER BY SdTransactions.UserID,SdTransactions.PaymentTypeID,SdTransactions.ExpenseTypeID";
            return printCashupDetails(tSelectStr, tWhereStr, true, tBankDateStr);
        }

        /// <summary>
        /// Writes ordinary expense rows, leaving out payment-like expense types and the commission
        /// types, with the expense type name in the Name column.
        /// </summary>
        private decimal printCashupExpenses(string pCashupWhereStr)
        {
            string tSelectStr = "";
            string tWhereStr = "";
            tSelectStr = "(SELECT SdlExpenseTypes.Name FROM SdlExpenseTypes WHERE SdlExpenseTypes.ExpenseTypeID = SdTransactions.ExpenseTypeID) As Expense, ";
            tWhereStr = " SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID NOT IN " + SdlCache.GetExpensePayments() + mExcludeEmployeeCommissionStr + pCashupWhereStr;
            tWhereStr = tWhereStr + " GROUP BY SdTransactions.DateCreated, SdTransactions.ReservationID, SdTransactions.DateEffective, SdTransactions.AccountID, SdTransactions.Comments, SdTransactions.UserID, SdTransactions.ExpenseTypeID, SdTransactions.Cancel_TransactionID, SdTransactions.ForexCurrencyID,SdTransactions.PosTabID,SdTransactions.TransactionID,SdTransactions.ChargedByUserID";
            tWhereStr = tWhereStr + " ORDER BY SdTransactions.UserID,SdTransactions.ExpenseTypeID";
            return printCashupDetails(tSelectStr, tWhereStr, "");
        }

        /// <summary>
        /// Writes the rows this user reversed that were taken into the given cash-up. pReversals
        /// true makes printCashupDetails flip each amount's sign, so a stored -50.00 is written and
        /// totalled as 50.00.
        /// </summary>
        private decimal printCashupAltered(int pUserID, int pCashUpID)
        {
            string tSelectStr = "";
            string tWhereStr = "";
            tSelectStr = "SdTransactions.ChangeReason,";
            tWhereStr = " SdTransactions.Cancel_TransactionID IS NOT NULL AND SdTransactions.Reversed_CashUpNumber = " + pCashUpID.ToString() + " AND SdTransactions.Change_UserID = " + pUserID.ToString() + " GROUP BY SdTransactions.DateCreated,SdTransactions.ReservationID,SdTransactions.AccountID,SdTransactions.Comments,SdTransactions.UserID,SdTransactions.Cancel_TransactionID,SdTransactions.DateEffective,SdTransactions.ForexCurrencyID,SdTransactions.PosTabID,SdTransactions.TransactionID,SdTransactions.ChargedByUserID,SdTransactions.ChangeReason";
            return printCashupDetails(tSelectStr, tWhereStr, false, "", true);
        }

        /// <summary>
        /// Writes a bold total line with the label in column 8 and the amount in column 9, both
        /// filled with pColor and written in white. It then moves mRow down two rows, leaving a
        /// blank row before the next section.
        /// </summary>
        private void printCashupTotals(string pHeader, decimal pAmount, Color pColor)
        {
            mExcel.setCellValue(mRow, 8, pHeader);
            mExcel.setCellValue(mRow, 9, pAmount);
            mExcel.setRowFontBold(mRow);
            mExcel.setCellColor(mRow, 8, pColor);
            mExcel.setCellColor(mRow, 9, pColor);
            mExcel.setCellFontColor(mRow, 8, Color.White);
            mExcel.setCellFontColor(mRow, 9, Color.White);

            mRow++;
            mRow++;
        }

        /// <summary>
        /// Overload for sections without per-label subtotals; pIsPayment is false.
        /// </summary>
        private decimal printCashupDetails(string pSelectStr, string pWhereStr, string pBankDateStr = "")
        {
            return printCashupDetails(pSelectStr, pWhereStr, false, pBankDateStr);
        }

        /// <summary>
        /// Shared writer for the detailed and consolidated reports. It puts fixed columns around
        /// pSelectStr, runs the query, writes one spreadsheet row per result starting at mRow and
        /// returns the sum of the amounts written. Results are read by position, so pSelectStr must
        /// supply exactly one column ending in a comma: row[4] is that label, and row[15] is the
        /// bank date when pBankDateStr adds it. Query or write failures are rethrown wrapped.
        /// </summary>
        private decimal printCashupDetails(string pSelectStr, string pWhereStr, bool pIsPayment, string pBankDateStr, bool pReversals = false)
        {
            string pOriginalUser;
            int pReservationID = -1;
            int tExtResID = -1;
            int pAccountID = -1;
            string pComments = "";
            DateTime pDateCreated = DateTime.Now;
            DateTime pDateEffective = DateTime.Now;
            string pBankDate = "";
            decimal tAmount = 0;
            decimal categoryTotal = 0;
            string tPaymentTotal = "";
            string tPaymentTotalTemp = "";
            int tStartPageRow = 0;
            string tSelectStr = "";
            string tFullName = string.Empty;
            string tPosTab = string.Empty;
            int tInvoiceID = -1;
            string tChargedByName;
            int tChargedByUserID = -1;

            try
            {
                tSelectStr = "SELECT " +
                             "SdTransactions.DateCreated," +
                             "SdTransactions.DateEffective," +
                             "SdTransactions.ReservationID," +
                             "SdTransactions.AccountID," +
                              pSelectStr +
                             "SdTransactions.Comments," +
                             "SUM(SdTransactions.Amount)," +
                             "SdTransactions.UserID," +
                             "SdTransactions.Cancel_TransactionID," +
                             "SdTransactions.ForexCurrencyID," +
                             "SUM(SdTransactions.ForexAmount)," +
                             "(SELECT Name FROM SdPosTabs WHERE SdPosTabs.PosTabID=SdTransactions.PosTabID)," +
                             "(SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled=" + SdlDB.SQLBoolean(false) + ")," +
                             " SdTransactions.ChargedByUserID," +
                             "(SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID)" +
                             pBankDateStr +
                             " FROM SdTransactions WHERE " + pWhereStr;
                foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(tSelectStr)).Rows)
                {
                    // Each row restarts at column 1, and the cells below follow the header order
                    // set by printCashupHeader.
                    mCol = 1;
                    tChargedByName = string.Empty;
                    pDateCreated = SdlDB.SQLGetDateTime(row[0]);
                    pDateEffective = SdlDB.SQLGetDateTime(row[1]);
                    pReservationID = SdlDB.SQLGetId(row[2]);
                    pAccountID = SdlDB.SQLGetId(row[3]);
                    tPaymentTotalTemp = SdlDB.SQLGetString(row[4]);
                    pComments = SdlDB.SQLGetString(row[5]);
                    // For reversal sections the amount is negated before it is written and added
                    // to the total.
                    tAmount = (pReversals ? (SdlDB.SQLGetDecimal(row[6]) * -1) : SdlDB.SQLGetDecimal(row[6]));
                    pOriginalUser = SdlCache.DisplayName(SdlDB.SQLGetId(row[7]));
                    tPosTab = SdlDB.SQLGetString(row[11]);
                    tInvoiceID = SdlDB.SQLGetId(row[12]);
                    tChargedByUserID = SdlDB.SQLGetId(row[13]);
                    tExtResID = SdlDB.SQLGetId(row[14]);

                    // Only the payments call passes a bank-date column; otherwise pBankDate stays
                    // empty.
                    if (!string.IsNullOrEmpty(pBankDateStr))
                    {
                        pBankDate = SdlDB.SQLGetDateTime(row[15]).ToString("yyyy/MM/dd");
                    }

                    if (tChargedByUserID > 0)
                    {
                        tChargedByName = SdlCache.DisplayName(tChargedByUserID);
                    }

                    // In payment mode a change of label closes the previous group with a 'Total
                    // <label>' line. Its amount is a SUM formula over column 9 from the group's
                    // first row to the row above. Example: Cash rows at 10 to 12 followed by a
                    // Card row give 'Total Cash' at row 13, summing rows 10 to 12, and the Card
                    // group starts at row 15 after the two-row step.
                    if (pIsPayment && tPaymentTotalTemp != tPaymentTotal)
                    {
                        if (tPaymentTotal != "")
                        {
                            mExcel.setRowFontBold(mRow);
                            mExcel.setCellValue(mRow, 8, "Total " + tPaymentTotal);
                            mExcel.setCellFormula1(mRow, 9, "=Sum(" + mExcel.getCellName(tStartPageRow, 9) + ":" + mExcel.getCellName(mRow - 1, 9) + ")");
                            mRow++;
                            mRow++;
                            tStartPageRow = mRow;
                        }
                        else
                        {
                            tStartPageRow = mRow;
                        }
                        tPaymentTotal = tPaymentTotalTemp;
                    }
                    mExcel.setCellValue(mRow, mCol++, pDateCreated.ToString());
                    mExcel.setCellValue(mRow, mCol++, pDateEffective.Date.ToLongDateString());
                    mExcel.setCellValue(mRow, mCol++, pBankDate);
                    if (pReservationID <= 0)
                    {
                        mExcel.setCellValue(mRow, mCol++, "");
                    }
                    else
                    {
                        mExcel.setCellValue(mRow, mCol++, pReservationID.ToString());
                    }
                    mExcel.setCellValue(mRow, mCol++, tPosTab.Trim());
                    mExcel.setCellValue(mRow, mCol++, (tInvoiceID > 0 ? tInvoiceID.ToString() : ""));
                    mExcel.setCellValue(mRow, mCol++, tPaymentTotalTemp.Trim());
                    mExcel.setCellValue(mRow, mCol++, pComments);
                    mExcel.setCellValue(mRow, mCol++, tAmount);
                    // A non-zero forex sum is shown in the currency format of row[9]'s currency.
                    // Otherwise the cell is set empty and the column still advances, so the cells
                    // after it stay aligned.
                    if (SdlDB.SQLGetDecimal(row[10]) != 0)
                    {
                        mExcel.setCellFormat(mRow, mCol, mExcel.getCurrencyFormat(SdlCache.GetCurrencySymbol(SdlDB.SQLGetId(row[9]))));
                        mExcel.setCellValue(mRow, mCol++, SdlDB.SQLGetDecimal(row[10]));
                    }
                    else
                    {
                        mExcel.setCellValue(mRow, mCol++, string.Empty);
                    }
                    tFullName = string.Empty;
                    // The Guest column is chosen in this order. No reservation, account or
                    // external reservation gives Casual Sale. A reservation without an external
                    // one gives the contact's title and surname. An external reservation gives the
                    // POS tab name. Otherwise the account name is used. A row with both kinds of
                    // reservation therefore shows the tab name.
                    if (pReservationID <= 0 && pAccountID <= 0 && tExtResID <= 0)
                    {
                        tFullName = "Casual Sale";
                    }
                    else if (pReservationID > 0 && tExtResID <= 0)
                    {
                        tFullName = SdlDB.DBServer.GetContactTitleSurname(SdlDB.DBServer.GetContactID(pReservationID));
                    }
                    else if (tExtResID > 0)
                    {
                        tFullName = tPosTab.Trim();
                    }
                    else if (pAccountID > 0)
                    {
                        tFullName = SdlDB.DBServer.GetAccountName(pAccountID);
                    }

                    mExcel.setCellValue(mRow, mCol++, tFullName);
                    mExcel.setCellValue(mRow, mCol++, pOriginalUser);
                    mExcel.setCellValue(mRow, mCol++, tChargedByName);
                    // Rows with a Cancel_TransactionID are written in red.
                    if (SdlDB.SQLGetId(row[8]) > 0) { mExcel.setRowFontColor(mRow, Color.Red); }

                    categoryTotal += tAmount;
                    mRow++;
                }
                // The last payment group is followed by no label change, so its subtotal is
                // written after the loop.
                if (pIsPayment && tPaymentTotal != "")
                {
                    mExcel.setRowFontBold(mRow);
                    mExcel.setCellValue(mRow, 8, "Total " + tPaymentTotal);
                    mExcel.setCellFormula1(mRow, 9, "=Sum(" + mExcel.getCellName(tStartPageRow, 9) + ":" + mExcel.getCellName(mRow - 1, 9) + ")");
                    mRow++;
                    mRow++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load cashup transactions", ex);
            }

            return categoryTotal;
        }

        /// <summary>
        /// Writes the bold header row at mRow, sets the alignment and width of the 13 detail
        /// columns, and moves mRow to the next row. The currency format goes on column 9 before
        /// mCol moves past it, so the whole Amount column is formatted.
        /// </summary>
        private void printCashupHeader()
        {
            mCol = 1;
            mExcel.setCellValue(mRow, mCol++, "Capt Date");
            mExcel.setCellValue(mRow, mCol++, "Eff Date");
            mExcel.setCellValue(mRow, mCol++, "Bank Date");
            mExcel.setCellValue(mRow, mCol++, "Folio");
            mExcel.setCellValue(mRow, mCol++, "Table");
            mExcel.setCellValue(mRow, mCol++, "Invoice");
            mExcel.setCellValue(mRow, mCol++, "Name");
            mExcel.setCellValue(mRow, mCol++, "Description");
            mExcel.setColFormat(mCol, mExcel.getCurrencyFormat());
            mExcel.setCellValue(mRow, mCol++, "Amount");
            mExcel.setCellValue(mRow, mCol++, "Forex Amount");
            mExcel.setCellValue(mRow, mCol++, "Guest");
            mExcel.setCellValue(mRow, mCol++, "User Name");
            mExcel.setCellValue(mRow, mCol++, "Original User");
            mExcel.setRowFontBold(mRow);

            mCol = 1;
            mExcel.setColAlignment(mCol++, HorizontalAlignment.Left);
            mExcel.setColAlignment(mCol++, HorizontalAlignment.Left);
            mExcel.setColAlignment(mCol++, HorizontalAlignment.Left);
            mExcel.setColAlignment(mCol++, HorizontalAlignment.Left);
            mExcel.setColAlignment(mCol++, HorizontalAlignment.Left);
            mExcel.setColAlignment(mCol++, HorizontalAlignment.Left);

            mExcel.setColAlignment(mCol++, HorizontalAlignment.Left);
            mExcel.setColAlignment(mCol++, HorizontalAlignment.Left);
            mExcel.setColAlignment(mCol++, HorizontalAlignment.Right);
            mExcel.setColAlignment(mCol++, HorizontalAlignment.Right);
            mExcel.setColAlignment(mCol++, HorizontalAlignment.Left);

            mExcel.setColAlignment(mCol++, HorizontalAlignment.Left);
            mExcel.setColAlignment(mCol++, HorizontalAlignment.Left);

            mCol = 1;
            mExcel.setColWidth(mCol++, 12.25);
            mExcel.setColWidth(mCol++, 8.25);
            mExcel.setColWidth(mCol++, 8.25);
            mExcel.setColWidth(mCol++, 5);
            mExcel.setColWidth(mCol++, 8);
            mExcel.setColWidth(mCol++, 6);
            mExcel.setColWidth(mCol++, 12);
            mExcel.setColWidth(mCol++, 12);
            mExcel.setColWidth(mCol++, 10.25);
            mExcel.setColWidth(mCol++, 10);

            mExcel.setColWidth(mCol++, 10);
            mExcel.setColWidth(mCol++, 10);
            mExcel.setColWidth(mCol++, 10);

            mRow++;
        }

        /// <summary>
        /// Writes the consolidated spreadsheet from the rows of every linked cash-up. Unless
        /// ExcludeCheckBox is ticked, it writes sales, postings, levies and expenses, and it always
        /// writes payments. Sales here are charges with no reservation or no POS tab, and postings
        /// are charges with both. The two conditions are complements, so every charge falls in
        /// exactly one of them.
        /// </summary>
        private void ConsolidatedReport(int pCashUpID, int pUserID)
        {
            string tWhereStr = "";
            string pCashUpIDs = "";

            List<int> pCashUpIDList = getConsCashUpIDs(pCashUpID);

            if (pCashUpIDList.Count > 0)
            {
                for (int i = 0; i < pCashUpIDList.Count; ++i)
                {
                    pCashUpIDs = pCashUpIDs + pCashUpIDList[i].ToString() + " ,";
                }
                // The list is built as '11 ,12 ,' and the trailing comma is cut, giving ' AND
                // SdTransactions.CashUpNumber IN ( 11 ,12  ) '.
                pCashUpIDs = pCashUpIDs.Remove(pCashUpIDs.Length - 1, 1);
                tWhereStr = " AND SdTransactions.CashUpNumber IN ( " + pCashUpIDs + " ) ";
            }
            else
            {
                // With no linked numbers it falls back to every user's active outstanding rows.
                tWhereStr = getNewCashupString("AND", "SdTransactions", -1, TranType.Active);
            }

            mRow = mExcel.setHeader("Consolidated Cash Up " + pCashUpID.ToString() + " - " + getCashUpDate(pCashUpID, true).ToShortDateString() + " - " + SdlCache.DisplayName(pUserID));
            printCashupHeader();

            if (ExcludeCheckBox.Checked == false)
            {
                decimal tTotalSales = printCashupCharges(tWhereStr + " AND (SdTransactions.ReservationID IS NULL OR SdTransactions.PosTabID IS NULL)");
                printCashupTotals("Total Sales", tTotalSales, Color.Green);

                decimal tTotalSalesPost = printCashupCharges(tWhereStr + " AND SdTransactions.ReservationID IS NOT NULL AND SdTransactions.PosTabID IS NOT NULL");
                printCashupTotals("Total Postings", tTotalSalesPost, Color.Green);

                decimal tTotalLevy = printCashupLevies(tWhereStr);
                printCashupTotals("Total Levies", tTotalLevy, Color.Green);

                printCashupTotals("Sales + Postings + Levies", tTotalSales + tTotalSalesPost + tTotalLevy, Color.Green);

                printCashupTotals("Total Expenses", printCashupExpenses(tWhereStr), Color.Orange);
            }

            printCashupTotals("Total Payments", printCashupPayments(tWhereStr), Color.Blue);
        }

        /// <summary>
        /// Writes the single-user spreadsheet with one row per transaction, section by section.
        /// Unless ExcludeCheckBox is ticked, it writes sales, then account and reservation postings
        /// when mShowPostings is true, then levies, the combined sales total and expenses. Payments
        /// and altered transactions always follow. Each section total is the value returned by its
        /// print helper.
        /// </summary>
        private void DetailedReport(int pUserID, int pCashUpID)
        {
            string tWhereStr = "";

            if (pCashUpID > 0)
            {
                tWhereStr = tWhereStr + " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString();
            }
            else
            {
                tWhereStr = tWhereStr + getNewCashupString("AND", "SdTransactions", pUserID);
            }

            mRow = mExcel.setHeader("Cash Up " + pCashUpID.ToString() + " - " + getCashUpDate(pCashUpID, false).ToShortDateString() + " - " + SdlCache.DisplayName(pUserID));

            // In the CSVHTML format the user's name is added as an extra line under the title.
            if (FennolioExcelApplication1.mReportFormatType == ReportFormatTypes.CSVHTML)
            {
                mExcel.setCellValue(mRow, 1, "User: " + SdlCache.GetUserFirstLastName(pUserID));
                mRow++;
            }

            printCashupHeader();

            if (ExcludeCheckBox.Checked == false)
            {
                mExcel.setCellValue(mRow, 1, "Sales");
                mExcel.setRowFontBold(mRow);
                mRow++;
                // Sales not posted are charges with no POS tab, or with a tab where the row has no
                // reservation, the tab has no external reservation or account, and the row has no
                // account. This is the same rule as transFilter.ChargesNotPosted.
                decimal tTotalSales = printCashupCharges(tWhereStr + " AND (SdTransactions.PosTabID IS NULL OR (SdTransactions.PosTabID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND ((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL) AND (((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL) AND SdTransactions.AccountID IS NULL)))");
                printCashupTotals("Total Sales", tTotalSales, Color.Green);
                decimal tTotalSalesPost = 0;
                if (mShowPostings)
                {
                    // Posted to accounts: the tab has an external account, or the row has a tab
                    // and an account but no reservation.
                    decimal tTotalPostToInvoice = printCashupCharges(tWhereStr + " AND (((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR (SdTransactions.PosTabID IS NOT NULL AND SdTransactions.AccountID IS NOT NULL AND SdTransactions.ReservationID IS NULL))");
                    bool bPostLine = false;
                    // Each posting total line appears only when it is non-zero. tTotalSalesPost
                    // adds both amounts in either branch, so the combined line below includes them
                    // even when a subtotal line is skipped.
                    if (tTotalPostToInvoice != 0)
                    {
                        printCashupTotals("Total Posted to Accounts", tTotalPostToInvoice, Color.Green);
                        bPostLine = true;
                    }
                    decimal tTotalPostRes = 0;
                    tTotalPostRes = printCashupCharges(tWhereStr + " AND (((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR (SdTransactions.PosTabID IS NOT NULL AND SdTransactions.ReservationID IS NOT NULL))");
                    if (tTotalPostRes != 0)
                    {
                        printCashupTotals("Total Posted to Reservations", tTotalPostRes, Color.Green);
                        bPostLine = true;
                    }
                    if (bPostLine && mShowPostings)
                    {
                        tTotalSalesPost = tTotalPostToInvoice + tTotalPostRes;
                        printCashupTotals("Total Postings", tTotalSalesPost, Color.Green);
                    }
                    else
                    {
                        tTotalSalesPost = tTotalPostToInvoice + tTotalPostRes;
                    }
                }

                mExcel.setCellValue(mRow, 1, "Levies");
                mExcel.setRowFontBold(mRow);
                mRow++;
                decimal tTotalLevy = printCashupLevies(tWhereStr);
                printCashupTotals("Total Levies", tTotalLevy, Color.Green);

                printCashupTotals("Sales + Postings + Levies", tTotalSales + tTotalSalesPost + tTotalLevy, Color.Green);

                mExcel.setCellValue(mRow, 1, "Expenses");
                mExcel.setRowFontBold(mRow);
                mRow++;
                printCashupTotals("Total Expenses", printCashupExpenses(tWhereStr), Color.Orange);
            }
            mExcel.setCellValue(mRow, 1, "Payments");
            mExcel.setRowFontBold(mRow);
            mRow++;
            printCashupTotals("Total Payments", printCashupPayments(tWhereStr), Color.Blue);

            mExcel.setCellValue(mRow, 1, "Altered Transactions by User");
            mExcel.setRowFontBold(mRow);
            mRow++;
            // Altered rows are matched on Reversed_CashUpNumber equal to pCashUpID and on
            // Change_UserID.
            printCashupTotals("Total Altered Transactions by User", printCashupAltered(pUserID, pCashUpID), Color.Red);
        }

        /// <summary>
        /// Cashes up every checked user and links their new numbers under one consolidated number.
        /// It needs CashupFull and refuses while any POS tab is open. Users whose doCashUp fails or
        /// is cancelled are left out of the link. The consolidated number is taken after the first
        /// success and shared by every later one. The report then runs on the last linked cash-up,
        /// which runReport turns into the consolidated report without asking.
        /// </summary>
        private void ConsolidatedButton_Click(object sender, EventArgs e)
        {
            if (!SdlCache.ActiveUserMayExecute(LordaliaWCF.Enums.UserAccess.CashupFull, this))
            {
                return;
            }

            // This open-tab check counts tabs of every user, not only the checked ones.
            if (SdlDB.DBServer.CountRows("SdPOSTabs", "WHERE Closed=" + SdlDB.SQLBoolean(false)) > 0)
            {
                MessageBox.Show(this, "There are open tables in POS." + "\nPlease close the tables before continuing.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            int pUserID;
            int pCashUpID;
            int pConsCashUpID;
            DateTime pDateCashedUp;
            if (UsersListView.CheckedItems.Count > 0)
            {
                string tStr = string.Empty;
                // When every listed user is checked the prompt names no one; otherwise it lists
                // the checked names.
                if (UsersListView.CheckedItems.Count == UsersListView.Items.Count)
                {
                    tStr = "This will consolidate all outstanding users in one cash-up:";
                }
                else
                {
                    tStr = "This will consolidate the following selected users in one cash-up:";
                    for (int i = 0; i < UsersListView.CheckedItems.Count; i++)
                    {
                        tStr = tStr + "\r\n" + SdlCache.GetUserFirstLastName((int)UsersListView.CheckedItems[i].Tag);
                    }
                }

                if (MessageBox.Show(tStr + "\r\n\r\nNOTE: Once action is performed it cannot be reversed.", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK)
                {
                    return;
                }
            }

            pUserID = -1;
            pCashUpID = -1;
            pConsCashUpID = -1;
            // One timestamp is taken up front and written to every link row, so getCashUpDate
            // returns the same time for the whole consolidation.
            pDateCashedUp = DateTime.Now;

            ConsolidatedButton.Enabled = false;

            for (int i = 0; i < UsersListView.CheckedItems.Count; i++)
            {
                int tNewCashUpID = -1;
                pUserID = (int)UsersListView.CheckedItems[i].Tag;
                // tNewCashUpID is the number doCashUp read back, so the link points at the rows
                // actually stamped.
                if (doCashUp(pUserID, out tNewCashUpID))
                {
                    pCashUpID = tNewCashUpID;
                    if (pConsCashUpID <= 0)
                    {
                        // The consolidated number is taken only after the first successful
                        // cash-up. A run where every doCashUp fails creates no link and no report.
                        pConsCashUpID = getNewConsID();
                    }

                    addConsolidatedID(pConsCashUpID, pCashUpID, pDateCashedUp);
                }
            }

            if (pConsCashUpID > 0)
            {
                // runReport finds that this number is consolidated and, with askReport false,
                // switches to the consolidated number and the user stored on its link rows.
                runReport(SdlCache.ActiveUser.UserID, pCashUpID, false);
            }

            // doMainScreen reloads the lists, which drops the users just cashed up from the
            // outstanding list.
            doMainScreen();
            mSummarisedAsked = false;
        }

        /// <summary>
        /// Inserts one SxConsCashup row linking a cash-up number to a consolidated number. LinkID
        /// is the next sequence value, CashUp_UserID is the active user, and the date is the one
        /// given. Non-positive numbers or an inactive database skip the insert. Any error during
        /// the insert is swallowed without logging.
        /// </summary>
        private void addConsolidatedID(int pConsCashUpID, int pCashUpID, System.DateTime pDate)
        {
            int pLinkID = -1;

            if (!SdlDB.Active) return;

            if (pConsCashUpID <= 0) return;

            if (pCashUpID <= 0) return;

            try
            {
                pLinkID = SdlDB.DBServer.GetnextValueSequence("SxConsCashup");
                string lastDate = "INSERT INTO SxConsCashup (LinkID,ConsCashUpNumber,CashUpNumber,CashUp_UserID,DateCashedUp) VALUES (" + SdlDB.SQLSetIdStr(pLinkID) + "," + SdlDB.SQLSetIdStr(pConsCashUpID) + "," + SdlDB.SQLSetIdStr(pCashUpID) + "," + SdlDB.SQLSetIdStr(SdlCache.ActiveUser.UserID) + ",@DateCashedUp)";
                List<LordaliaWCF.Structs.DBParam> parms = new List<LordaliaWCF.Structs.DBParam>
                {
                    new LordaliaWCF.Structs.DBParam { Name = "@DateCashedUp", DBType = SqlDbType.DateTime, Value = pDate },
                };
                SdlDB.DBServer.SetDataSet2(lastDate, parms);
            }
            catch
            {
            }

        }

        /// <summary>
        /// True when the cash-up number appears in any SxConsCashup link row; false for
        /// non-positive numbers or an inactive database.
        /// </summary>
        private bool isConsolidatedCashup(int pCashUpID)
        {
            if (!SdlDB.Active)
            {
                return false;
            }

            if (pCashUpID <= 0)
            {
                return false;
            }

            return (SdlDB.DBServer.CountRows("SxConsCashup", "WHERE CashUpNumber=" + pCashUpID.ToString()) > 0);
        }

        /// <summary>
        /// Returns every per-user cash-up number linked to a consolidated number, in the order the
        /// query returns them, or an empty list when there are none.
        /// </summary>
        private List<int> getConsCashUpIDs(int pCashUpID)
        {
            List<int> pCashUpIDs = new List<int>();

            string lastCashUpDate = "";

            if (!SdlDB.Active)
            {
                return pCashUpIDs;
            }

            try
            {
                lastCashUpDate = "SELECT CashUpNumber FROM SxConsCashup WHERE ConsCashUpNumber=" + pCashUpID.ToString();
                foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastCashUpDate)).Rows)
                {
                    pCashUpIDs.Add(Convert.ToInt32(row[0]));
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Could not get IDs", e);
            }

            return pCashUpIDs;
        }

        /// <summary>
        /// Maps a per-user cash-up number to its consolidated number, or returns -1 when it has no
        /// link. With several link rows, the first row returned is used.
        /// </summary>
        private int getConsCashUpID(int pCashUpID)
        {
            int tReturnID = -1;
            string lastCashUpDate = "";

            if (!SdlDB.Active)
            {
                return tReturnID;
            }

            try
            {
                lastCashUpDate = "SELECT ConsCashUpNumber FROM SxConsCashup WHERE CashUpNumber=" + pCashUpID.ToString();
                DataTable dataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lastCashUpDate));
                if (dataTable.Rows.Count > 0)
                {
                    tReturnID = Convert.ToInt32(dataTable.Rows[0].ItemArray[0]);
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Could not get IDs", e);
            }

            return tReturnID;
        }

        /// <summary>
        /// The management button is shown to super users and to anyone with CashupManagement
        /// access.
        /// </summary>
        private void SuhCashUp_Load(object sender, EventArgs e)
        {
            CashUpManagementButton.Visible = SdlCache.ActiveUser.IsSuperUser || SdlCache.ActiveUserMayExecute(LordaliaWCF.Enums.UserAccess.CashupManagement);
        }

        /// <summary>
        /// Reloads the current transaction view in or out of gratuity mode, and hides the
        /// summary/detail choice while the box is ticked. mCashUpID decides between outstanding
        /// rows (-1) and a past cash-up. Without a selected user nothing reloads.
        /// </summary>
        private void ExcludeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            DisplayGroupBox.Visible = !ExcludeCheckBox.Checked;
            if (mUserID > 0 && mCashUpID < 0)
            {
                loadTransactions(mUserID, -1);
            }
            else if (mUserID > 0 && mCashUpID > 0)
            {
                loadTransactions(mUserID, mCashUpID);
            }
        }

        /// <summary>
        /// Both radio buttons share this handler, so one switch raises it for the button losing its
        /// check and again for the one gaining it. Each call reloads the current view the same way
        /// as the exclude handler.
        /// </summary>
        private void SummaryRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (mUserID > 0 && mCashUpID < 0)
            {
                loadTransactions(mUserID, -1);
            }
            else if (mUserID > 0 && mCashUpID > 0)
            {
                loadTransactions(mUserID, mCashUpID);
            }
        }

        /// <summary>
        /// Turns the typed text into the number filter and reloads the history. Empty text clears
        /// the filter. Text that fails to convert, such as a value beyond the int range, sets -1
        /// and returns without reloading, so the list keeps its previous results.
        /// </summary>
        private void CashUpNoTextBox_TextChanged(object sender, EventArgs e)
        {
            if (mIgnore) return;

            try
            {
                mCashUpSearchID = string.IsNullOrEmpty(CashUpNoTextBox.Text) ? -1 : Convert.ToInt32(CashUpNoTextBox.Text);
            }
            catch
            {
                mCashUpSearchID = -1;
                return;
            }
            loadHistory();
        }

        private void UserComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mIgnore || UserComboBox.SelectedItem == null) return;

            // The history shows the chosen user's cash-ups; < ALL > (-1) shows every user's.
            mUserIDSearch = ((SdlCache.ComboStruct)UserComboBox.SelectedItem).mID;
            loadHistory();
        }

        /// <summary>
        /// Resets both search filters under mIgnore so the text and combo handlers do not reload on
        /// their own, then reloads the history once with no filter.
        /// </summary>
        private void ClearButton_Click(object sender, EventArgs e)
        {
            mIgnore = true;
            mCashUpSearchID = -1;
            CashUpNoTextBox.Text = "";
            UserComboBox.Text = "< ALL >";
            mUserIDSearch = -1;
            mIgnore = false;
            loadHistory();
        }

        /// <summary>
        /// Results of one commission calculation from getEmployeeCommissions.
        /// printEmployeeCommissions prints them line by line, and saveEmpCommTrans posts
        /// CommissionDue.
        /// </summary>
        private struct EmployeeCommStruct
        {
            public decimal Sales, Expenses, Commissionable, Commission, CCFees, CommissionDue;
        }

        /// <summary>
        /// Writes the summarised spreadsheet for one cash-up, one line per product, levy, expense
        /// or payment type with its sum, each section ending in a coloured total. Unless
        /// ExcludeCheckBox is ticked it starts with sales, postings and expenses. Then come
        /// payments split into POS, reservations, accounts and conferences as the licensed apps and
        /// access allow, gratuities split the same way, employee commission and altered
        /// transactions. Its row cursor is the local pRow, not mRow.
        /// </summary>
        private void SummaryReport(int pUserID, int pCashUpID)
        {
            int pRow = 1;
            decimal tPOSPayments = 0, tTotalPaymentTotal = 0, tAccountsTotal = 0, tResTotal = 0, tConfTotal = 0, tTotalGrat = 0, tTotalGratAndResTotal = 0, tPostedToAccTotal = 0, tChargedTotal = 0, tLevyTotal = 0;
            decimal tPaymentAmount = 0, tPostInvTotal = 0, tExpenseTotal = 0, tExpenseInvTotal = 0;

            pRow = mExcel.setHeader("Cash Up " + pCashUpID.ToString() + " - " + getCashUpDate(pCashUpID, false).ToShortDateString() + " - " + SdlCache.DisplayName(pUserID));
            mExcel.setCellValue(pRow, 1, "Product");
            mExcel.setCellValue(pRow, 2, "Description");
            mExcel.setCellValue(pRow, 3, "Amount");
            mExcel.setCellValue(pRow, 4, "Forex Amount");
            mExcel.setRowFontBold(pRow);
            pRow++;

            mExcel.setColAlignment(1, HorizontalAlignment.Left);
            mExcel.setColAlignment(2, HorizontalAlignment.Left);
            mExcel.setColWidth(1, 20);
            mExcel.setColWidth(2, 25);
            mExcel.setColWidth(3, 12);
            mExcel.setColWidth(4, 12);

            mExcel.setColFormat(3, mExcel.getCurrencyFormat());

            try
            {
                System.Data.DataTable tDataTable;
                if (!ExcludeCheckBox.Checked)
                {
                    tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Charges, pUserID, pCashUpID, transFilter.ChargesNotPosted);
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                        mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                        mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                        tChargedTotal += SdlDB.SQLGetDecimal(row[3]);
                        pRow++;
                    }

                    tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Levies, pUserID, pCashUpID, transFilter.ChargesNotPosted);
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                        mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                        mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                        tChargedTotal += SdlDB.SQLGetDecimal(row[3]);
                        pRow++;
                    }

                    mExcel.setCellValue(pRow, 2, "Total Sales");
                    mExcel.setCellValue(pRow, 3, tChargedTotal);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Green);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Green);
                    pRow++;

                    // Each posting section is first summed to see whether it is non-zero. Only
                    // then are a heading and lines written by walking the same tables again, and
                    // the running total is reset before that second pass so nothing is counted
                    // twice.
                    if (mShowPostings)
                    {
                        tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Charges, pUserID, pCashUpID, transFilter.PostedToAccount);
                        foreach (DataRow row in tDataTable.Rows)
                        {
                            tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                        }
                        System.Data.DataTable tDataTablePostToAcc;
                        tDataTablePostToAcc = getSummaryReportNewDataTable(summaryReportTransType.Levies, pUserID, pCashUpID, transFilter.PostedToAccount);
                        foreach (DataRow row in tDataTablePostToAcc.Rows)
                        {
                            tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                        }

                        if (tPostedToAccTotal != 0)
                        {
                            tPostedToAccTotal = 0;
                            mExcel.setCellValue(pRow, 1, "Posted to Account");
                            mExcel.setRowFontBold(pRow);
                            pRow++;

                            foreach (DataRow row in tDataTable.Rows)
                            {
                                mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                                mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                                mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                                tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                                pRow++;
                            }
                            foreach (DataRow row in tDataTablePostToAcc.Rows)
                            {
                                mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                                mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                                mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                                tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                                pRow++;
                            }

                            // tPostInvTotal collects the posted charges and levies of both posting
                            // sections.
                            tPostInvTotal += tPostedToAccTotal;

                            mExcel.setCellValue(pRow, 2, "Total Posted to Accounts");
                            mExcel.setCellValue(pRow, 3, tPostedToAccTotal);
                            mExcel.setCellFontColor(pRow, 2, Color.White);
                            mExcel.setCellColor(pRow, 2, Color.Green);
                            mExcel.setCellFontColor(pRow, 3, Color.White);
                            mExcel.setCellColor(pRow, 3, Color.Green);
                            pRow++;
                        }

                        if (mShowPostingsToReservations)
                        {
                            tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Charges, pUserID, pCashUpID, transFilter.PostedToReservation);
                            foreach (DataRow row in tDataTable.Rows)
                            {
                                tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                            }
                            tDataTablePostToAcc = getSummaryReportNewDataTable(summaryReportTransType.Levies, pUserID, pCashUpID, transFilter.PostedToReservation);
                            foreach (DataRow row in tDataTablePostToAcc.Rows)
                            {
                                tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                            }

                            if (tPostedToAccTotal != 0)
                            {
                                tPostedToAccTotal = 0;
                                mExcel.setCellValue(pRow, 1, "Posted to Reservations");
                                mExcel.setRowFontBold(pRow);
                                pRow++;

                                foreach (DataRow row in tDataTable.Rows)
                                {
                                    mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                                    mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                                    mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                                    tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                                    pRow++;
                                }
                                tDataTable = tDataTablePostToAcc;
                                foreach (DataRow row in tDataTable.Rows)
                                {
                                    mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                                    mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                                    mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                                    tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                                    pRow++;
                                }

                                tPostInvTotal += tPostedToAccTotal;

                                mExcel.setCellValue(pRow, 2, "Total Posted To Reservations");
                                mExcel.setCellValue(pRow, 3, tPostedToAccTotal);
                                mExcel.setCellFontColor(pRow, 2, Color.White);
                                mExcel.setCellColor(pRow, 2, Color.Green);
                                mExcel.setCellFontColor(pRow, 3, Color.White);
                                mExcel.setCellColor(pRow, 3, Color.Green);
                                pRow++;
                            }
                        }
                    }

                    //Expenses
                    if (mShowPostings)
                    {
                        // Posted expenses follow the same two-pass pattern and add into
                        // tExpenseTotal.
                        tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Expenses, pUserID, pCashUpID, transFilter.PostedToAccount);
                        foreach (DataRow row in tDataTable.Rows)
                        {
                            tExpenseInvTotal += SdlDB.SQLGetDecimal(row[3]);
                        }
                        if (tExpenseInvTotal != 0)
                        {
                            tExpenseInvTotal = 0;
                            mExcel.setCellValue(pRow, 1, "Expenses Posted to Accounts");
                            mExcel.setRowFontBold(pRow);
                            pRow++;

                            foreach (DataRow row in tDataTable.Rows)
                            {
                                mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                                mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                                mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                                tExpenseInvTotal += SdlDB.SQLGetDecimal(row[3]);
                                pRow++;
                            }

                            tExpenseTotal += tExpenseInvTotal;

                            mExcel.setCellValue(pRow, 2, "Total Expenses Posted to Accounts");
                            mExcel.setCellValue(pRow, 3, tExpenseInvTotal);
                            mExcel.setCellFontColor(pRow, 2, Color.White);
                            mExcel.setCellColor(pRow, 2, Color.Orange);
                            mExcel.setCellFontColor(pRow, 3, Color.White);
                            mExcel.setCellColor(pRow, 3, Color.Orange);
                            pRow++;
                        }

                        if (mShowPostingsToReservations)
                        {
                            tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Expenses, pUserID, pCashUpID, transFilter.PostedToReservation);
                            foreach (DataRow row in tDataTable.Rows)
                            {
                                tExpenseInvTotal += SdlDB.SQLGetDecimal(row[3]);
                            }
                            if (tExpenseInvTotal != 0)
                            {
                                tExpenseInvTotal = 0;
                                tPostedToAccTotal = 0;
                                mExcel.setCellValue(pRow, 1, "Expenses Posted to Reservations");
                                mExcel.setRowFontBold(pRow);
                                pRow++;

                                foreach (DataRow row in tDataTable.Rows)
                                {
                                    mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                                    mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                                    mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                                    tExpenseInvTotal += SdlDB.SQLGetDecimal(row[3]);
                                    pRow++;
                                }

                                tExpenseTotal += tExpenseInvTotal;

                                mExcel.setCellValue(pRow, 2, "Total Expenses Posted to Reservations");
                                mExcel.setCellValue(pRow, 3, tExpenseInvTotal);
                                mExcel.setCellFontColor(pRow, 2, Color.White);
                                mExcel.setCellColor(pRow, 2, Color.Orange);
                                mExcel.setCellFontColor(pRow, 3, Color.White);
                                mExcel.setCellColor(pRow, 3, Color.Orange);
                            }
                        }
                    }

                    pRow++;
                    // Total Postings adds posted expenses to posted charges and is printed only
                    // when posted charges are non-zero. Example: posted charges of 30 and posted
                    // expenses of 5 print 35, and sales of 100 then give Sales + Postings + Levies
                    // of 135.
                    if (tPostInvTotal != 0)
                    {
                        tPostInvTotal = tPostInvTotal + tExpenseTotal;
                        mExcel.setCellValue(pRow, 2, "Total Postings");
                        mExcel.setCellValue(pRow, 3, tPostInvTotal);
                        mExcel.setCellFontColor(pRow, 2, Color.White);
                        mExcel.setCellColor(pRow, 2, Color.Green);
                        mExcel.setCellFontColor(pRow, 3, Color.White);
                        mExcel.setCellColor(pRow, 3, Color.Green);
                        pRow++;
                    }
                    pRow++;
                    mExcel.setCellValue(pRow, 2, "Sales + Postings + Levies");
                    mExcel.setCellValue(pRow, 3, tChargedTotal + tPostInvTotal);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Green);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Green);
                    pRow++;

                    pRow++;
                    // tChargedTotal now holds sales plus postings, and tLevyTotal is reused to sum
                    // the expenses that were not posted.
                    tChargedTotal = tChargedTotal + tPostInvTotal;
                    tLevyTotal = 0;

                    mExcel.setCellValue(pRow, 1, "Other Expenses");
                    mExcel.setRowFontBold(pRow);
                    pRow++;

                    tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Expenses, pUserID, pCashUpID, transFilter.ChargesNotPosted);
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                        mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                        mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                        tLevyTotal += SdlDB.SQLGetDecimal(row[3]);
                        pRow++;
                    }

                    tExpenseTotal += tLevyTotal;
                    mExcel.setCellValue(pRow, 2, "Total Other Expenses");
                    mExcel.setCellValue(pRow, 3, tLevyTotal);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Orange);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Orange);
                    pRow++;

                    pRow++;
                    mExcel.setCellValue(pRow, 2, "Total Expenses");
                    mExcel.setCellValue(pRow, 3, tExpenseTotal);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Orange);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Orange);
                    pRow++;

                    // Net income adds sales plus postings to all expenses. Continuing the example
                    // with other expenses of 10: Total Expenses is 15 and Total Net Income is 150.
                    mExcel.setCellValue(pRow, 2, "Total Net Income");
                    mExcel.setCellValue(pRow, 3, tChargedTotal + tExpenseTotal);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Green);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Green);
                    pRow++;
                }

                pRow++;
                mExcel.setCellValue(pRow, 1, "Payments Received");
                mExcel.setRowFontBold(pRow);
                pRow++;

                decimal tPOSCashBal = 0, tPOSChangeGiven = 0;
                // The POS block lists payments made on POS tabs. Rows with PaymentTypeID 1 are
                // also summed into tPOSChangeGiven. Pay-outs, which the payments query leaves out,
                // are then listed from getSummaryReportPayOuts and added to the POS total.
                if (SdlDB.DBServer.MayExecuteApp(LordaliaWCF.Enums.AppTypes.MSPOS))
                {
                    mExcel.setCellValue(pRow, 1, "POS");
                    mExcel.setRowFontBold(pRow);
                    pRow++;

                    tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Payments, pUserID, pCashUpID, transFilter.POS);
                    tPOSPayments = 0; tPOSChangeGiven = 0;
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        tPaymentAmount = SdlDB.SQLGetDecimal(row[3]);
                        if (SdlDB.SQLGetId(row[0]) == 1)
                        {
                            tPOSChangeGiven += tPaymentAmount;
                        }
                        mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                        mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                        mExcel.setCellValue(pRow, 3, tPaymentAmount);
                        if (SdlDB.SQLGetDecimal(row[4]) != 0)
                        {
                            mExcel.setCellValue(pRow, 4, SdlDB.SQLGetDecimal(row[4]));
                            mExcel.setCellFormat(pRow, 4, mExcel.getCurrencyFormat(SdlCache.GetCurrencySymbol(SdlDB.SQLGetId(row[5]))));
                        }
                        tPOSPayments += tPaymentAmount;
                        pRow++;
                    }

                    tDataTable = getSummaryReportPayOuts(pUserID, pCashUpID);
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        tPaymentAmount = SdlDB.SQLGetDecimal(row[3]);
                        tPOSCashBal += tPaymentAmount;
                        mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                        mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                        mExcel.setCellValue(pRow, 3, tPaymentAmount);
                        tPOSPayments += tPaymentAmount;
                        pRow++;
                    }

                    // A Cash Balance line, equal to pay-outs plus the type-1 payments, appears
                    // only when the pay-out sum is positive.
                    if (tPOSCashBal > 0)
                    {
                        mExcel.setCellValue(pRow, 2, "Cash Balance");
                        mExcel.setCellValue(pRow, 3, tPOSCashBal + tPOSChangeGiven);
                        mExcel.setCellFontColor(pRow, 2, Color.White);
                        mExcel.setCellColor(pRow, 2, Color.Blue);
                        mExcel.setCellFontColor(pRow, 3, Color.White);
                        mExcel.setCellColor(pRow, 3, Color.Blue);
                        pRow++;
                    }

                    tTotalPaymentTotal = tTotalPaymentTotal + tPOSPayments;
                    mExcel.setCellValue(pRow, 2, "POS Total");
                    mExcel.setCellValue(pRow, 3, tPOSPayments);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Blue);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Blue);
                    pRow++;
                }

                if (SdlDB.DBServer.MayExecuteApp(LordaliaWCF.Enums.AppTypes.MSTR) || SdlDB.DBServer.MayExecuteApp(LordaliaWCF.Enums.AppTypes.MSHS))
                {
                    // Reservation payments are fetched once to test for a non-zero sum and again
                    // to print them, so a section with a zero sum adds no heading.
                    tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Payments, pUserID, pCashUpID, transFilter.Reservations);
                    tPOSPayments = 0; tPOSChangeGiven = 0;
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        tPaymentAmount = SdlDB.SQLGetDecimal(row[3]);
                        tPOSPayments += tPaymentAmount;
                    }

                    if (tPOSPayments != 0)
                    {
                        pRow++;
                        mExcel.setCellValue(pRow, 1, "Reservations");
                        mExcel.setRowFontBold(pRow);
                        pRow++;

                        tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Payments, pUserID, pCashUpID, transFilter.Reservations);
                        tPOSPayments = 0; tPOSChangeGiven = 0;
                        foreach (DataRow row in tDataTable.Rows)
                        {
                            tPaymentAmount = SdlDB.SQLGetDecimal(row[3]);
                            if (SdlDB.SQLGetId(row[0]) == 1)
                            {
                                tPOSChangeGiven += tPaymentAmount;
                            }
                            mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                            mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                            mExcel.setCellValue(pRow, 3, tPaymentAmount);
                            if (SdlDB.SQLGetDecimal(row[4]) != 0)
                            {
                                mExcel.setCellValue(pRow, 4, SdlDB.SQLGetDecimal(row[4]));
                                mExcel.setCellFormat(pRow, 4, mExcel.getCurrencyFormat(SdlCache.GetCurrencySymbol(SdlDB.SQLGetId(row[5]))));
                            }
                            tPOSPayments += tPaymentAmount;
                            pRow++;
                        }

                        tTotalPaymentTotal = tTotalPaymentTotal + tPOSPayments;
                        mExcel.setCellValue(pRow, 2, "Reservations Total");
                        mExcel.setCellValue(pRow, 3, tPOSPayments);
                        mExcel.setCellFontColor(pRow, 2, Color.White);
                        mExcel.setCellColor(pRow, 2, Color.Blue);
                        mExcel.setCellFontColor(pRow, 3, Color.White);
                        mExcel.setCellColor(pRow, 3, Color.Blue);
                        pRow++;
                    }
                }

                tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Payments, pUserID, pCashUpID, transFilter.Accounts);
                decimal tAllAccPayments = 0;
                foreach (DataRow row in tDataTable.Rows)
                {
                    tAllAccPayments += SdlDB.SQLGetDecimal(row[3]);
                }
                // The accounts payment block needs CashupManagement access as well as a non-zero
                // sum. Without it, those payments are left out of Total Receipts.
                if (SdlCache.ActiveUserMayExecute(LordaliaWCF.Enums.UserAccess.CashupManagement) && tAllAccPayments != 0)
                {
                    mExcel.setCellValue(pRow, 1, "Accounts");
                    mExcel.setRowFontBold(pRow);
                    pRow++;

                    tPOSPayments = 0; tPOSChangeGiven = 0;
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        tPaymentAmount = SdlDB.SQLGetDecimal(row[3]);
                        if (SdlDB.SQLGetId(row[0]) == 1)
                        {
                            tPOSChangeGiven += tPaymentAmount;
                        }
                        mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                        mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                        mExcel.setCellValue(pRow, 3, tPaymentAmount);
                        if (SdlDB.SQLGetDecimal(row[4]) != 0)
                        {
                            mExcel.setCellValue(pRow, 4, SdlDB.SQLGetDecimal(row[4]));
                            mExcel.setCellFormat(pRow, 4, mExcel.getCurrencyFormat(SdlCache.GetCurrencySymbol(SdlDB.SQLGetId(row[5]))));
                        }
                        tPOSPayments += tPaymentAmount;
                        pRow++;
                    }

                    tTotalPaymentTotal = tTotalPaymentTotal + tPOSPayments;
                    mExcel.setCellValue(pRow, 2, "Accounts Total");
                    mExcel.setCellValue(pRow, 3, tPOSPayments);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Blue);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Blue);
                    pRow++;
                }

                if (SdlDB.DBServer.MayExecuteApp(LordaliaWCF.Enums.AppTypes.MSHS))
                {
                    // With MSHS the conference heading and total are written even when there are
                    // no conference payments.
                    tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Payments, pUserID, pCashUpID, transFilter.Conference);
                    mExcel.setCellValue(pRow, 1, "Conferences");
                    mExcel.setRowFontBold(pRow);
                    pRow++;

                    tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Payments, pUserID, pCashUpID, transFilter.Conference);
                    tPOSPayments = 0; tPOSChangeGiven = 0;
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        tPaymentAmount = SdlDB.SQLGetDecimal(row[3]);
                        if (SdlDB.SQLGetId(row[0]) == 1)
                        {
                            tPOSChangeGiven += tPaymentAmount;
                        }
                        mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                        mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                        mExcel.setCellValue(pRow, 3, tPaymentAmount);
                        if (SdlDB.SQLGetDecimal(row[4]) != 0)
                        {
                            mExcel.setCellValue(pRow, 4, SdlDB.SQLGetDecimal(row[4]));
                            mExcel.setCellFormat(pRow, 4, mExcel.getCurrencyFormat(SdlCache.GetCurrencySymbol(SdlDB.SQLGetId(row[5]))));
                        }
                        tPOSPayments += tPaymentAmount;
                        pRow++;
                    }

                    tTotalPaymentTotal = tTotalPaymentTotal + tPOSPayments;
                    mExcel.setCellValue(pRow, 2, "Conferences Total");
                    mExcel.setCellValue(pRow, 3, tPOSPayments);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Blue);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Blue);
                    pRow++;
                    pRow++;
                }
                // Total Receipts is the sum of the payment block totals that were printed.
                mExcel.setCellValue(pRow, 2, "Total Receipts");
                mExcel.setCellValue(pRow, 3, tTotalPaymentTotal);
                mExcel.setCellFontColor(pRow, 2, Color.White);
                mExcel.setCellColor(pRow, 2, Color.Blue);
                mExcel.setCellFontColor(pRow, 3, Color.White);
                mExcel.setCellColor(pRow, 3, Color.Blue);
                pRow++;

                pRow++;
                mExcel.setCellValue(pRow, 1, "Gratuities");
                mExcel.setRowFontBold(pRow);
                pRow++;

                if (SdlDB.DBServer.MayExecuteApp(LordaliaWCF.Enums.AppTypes.MSPOS))
                {
                    mExcel.setCellValue(pRow, 1, "POS");
                    mExcel.setRowFontBold(pRow);
                    pRow++;

                    tTotalGratAndResTotal = 0; tTotalGrat = 0;
                    tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Gratuities, pUserID, pCashUpID, transFilter.POS);
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                        mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                        mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                        tTotalGrat += SdlDB.SQLGetDecimal(row[3]);
                        pRow++;
                    }

                    tTotalGratAndResTotal += tTotalGrat;
                    mExcel.setCellValue(pRow, 2, "POS Total");
                    mExcel.setCellValue(pRow, 3, tTotalGrat);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Orange);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Orange);
                    pRow++;
                }

                pRow++;
                // Reservation gratuities need MSTR only, while reservation payments above also
                // accept MSHS.
                if (SdlDB.DBServer.MayExecuteApp(LordaliaWCF.Enums.AppTypes.MSTR))
                {
                    mExcel.setCellValue(pRow, 1, "Reservations");
                    mExcel.setRowFontBold(pRow);
                    pRow++;

                    tResTotal = 0;
                    tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Gratuities, pUserID, pCashUpID, transFilter.Reservations);
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                        mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                        mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                        tResTotal += SdlDB.SQLGetDecimal(row[3]);
                        pRow++;
                    }

                    tTotalGratAndResTotal += tResTotal;
                    mExcel.setCellValue(pRow, 2, "Reservations Total");
                    mExcel.setCellValue(pRow, 3, tResTotal);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Orange);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Orange);
                    pRow++;
                }

                tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Gratuities, pUserID, pCashUpID, transFilter.Accounts);
                tAccountsTotal = 0;
                foreach (DataRow row in tDataTable.Rows)
                {
                    tAccountsTotal += SdlDB.SQLGetDecimal(row[3]);
                }
                // The accounts gratuity block appears when the app is neither MSWEB nor MSPOS and
                // the user has CashupManagement, or whenever the accounts sum is non-zero.
                if (((SdlDB.CurrentApp != LordaliaWCF.Enums.AppTypes.MSWEB) && (SdlDB.CurrentApp != LordaliaWCF.Enums.AppTypes.MSPOS) && SdlCache.ActiveUserMayExecute(LordaliaWCF.Enums.UserAccess.CashupManagement)) || tAccountsTotal != 0)
                {
                    mExcel.setCellValue(pRow, 1, "Accounts");
                    mExcel.setRowFontBold(pRow);
                    pRow++;

                    tAccountsTotal = 0;
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                        mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                        mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                        tAccountsTotal += SdlDB.SQLGetDecimal(row[3]);
                        pRow++;
                    }
                    tTotalGratAndResTotal += tAccountsTotal;
                    mExcel.setCellValue(pRow, 2, "Accounts Total");
                    mExcel.setCellValue(pRow, 3, tAccountsTotal);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Orange);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Orange);
                    pRow++;
                }

                if (SdlDB.CurrentApp != LordaliaWCF.Enums.AppTypes.MSWEB && SdlDB.CurrentApp != LordaliaWCF.Enums.AppTypes.MSPOS)
                {
                    mExcel.setCellValue(pRow, 1, "Conferences");
                    mExcel.setRowFontBold(pRow);
                    pRow++;

                    tConfTotal = 0;
                    tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Gratuities, pUserID, pCashUpID, transFilter.Conference);
                    foreach (DataRow row in tDataTable.Rows)
                    {
                        mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                        mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                        mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                        tConfTotal += SdlDB.SQLGetDecimal(row[3]);
                        pRow++;
                    }

                    tTotalGratAndResTotal += tConfTotal;
                    mExcel.setCellValue(pRow, 2, "Conferences Total");
                    mExcel.setCellValue(pRow, 3, tConfTotal);
                    mExcel.setCellFontColor(pRow, 2, Color.White);
                    mExcel.setCellColor(pRow, 2, Color.Orange);
                    mExcel.setCellFontColor(pRow, 3, Color.White);
                    mExcel.setCellColor(pRow, 3, Color.Orange);
                    pRow++;
                }

                pRow++;
                mExcel.setCellValue(pRow, 2, "Total Gratuities");
                mExcel.setCellValue(pRow, 3, tTotalGratAndResTotal);
                mExcel.setCellFontColor(pRow, 2, Color.White);
                mExcel.setCellColor(pRow, 2, Color.Orange);
                mExcel.setCellFontColor(pRow, 3, Color.White);
                mExcel.setCellColor(pRow, 3, Color.Orange);
                pRow++;

                pRow++;
                mExcel.setCellValue(pRow, 2, "Total Receipts less Gratuities");
                // Adds the gratuity total to the receipts total with both values as stored.
                mExcel.setCellValue(pRow, 3, tTotalPaymentTotal + tTotalGratAndResTotal);
                mExcel.setCellFontColor(pRow, 2, Color.White);
                mExcel.setCellColor(pRow, 2, Color.Blue);
                mExcel.setCellFontColor(pRow, 3, Color.White);
                mExcel.setCellColor(pRow, 3, Color.Blue);
                pRow++;

                // printEmployeeCommissions writes its blocks from pRow and returns the row after
                // them.
                pRow = printEmployeeCommissions(pRow, pUserID, pCashUpID);

                pRow++;
                mExcel.setCellValue(pRow, 1, "Altered Transactions by User");
                mExcel.setRowFontBold(pRow);
                pRow++;

                tExpenseTotal = 0;
                // Reversed rows come back with their sum already negated in SQL and are written in
                // red.
                tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Reversed, pUserID, pCashUpID, transFilter.All);
                foreach (DataRow row in tDataTable.Rows)
                {
                    mExcel.setRowFontColor(pRow, Color.Red);
                    mExcel.setCellValue(pRow, 1, SdlDB.SQLGetString(row[1]).Trim());
                    mExcel.setCellValue(pRow, 2, SdlDB.SQLGetString(row[2]).Trim());
                    mExcel.setCellValue(pRow, 3, SdlDB.SQLGetDecimal(row[3]));
                    tExpenseTotal += SdlDB.SQLGetDecimal(row[3]);
                    pRow++;
                }

                mExcel.setCellValue(pRow, 2, "Total Altered Transactions by User");
                mExcel.setCellValue(pRow, 3, tExpenseTotal);
                mExcel.setCellFontColor(pRow, 2, Color.White);
                mExcel.setCellColor(pRow, 2, Color.Red);
                mExcel.setCellFontColor(pRow, 3, Color.White);
                mExcel.setCellColor(pRow, 3, Color.Red);
            }
            catch (System.Exception e)
            {
                throw new Exception("Could not load transactions", e);
            }
        }

        /// <summary>
        /// Totals returned by SummaryReportForPOS next to its print lines. TotalRevenue is sales
        /// plus expenses. Total adds sales, postings, expenses, every payment bucket and
        /// gratuities, and GrandTotal is TotalRevenue plus Total. The payment bucket fields are
        /// filled by type id in SummaryReportForPOS.
        /// </summary>
        public struct Totals
        {
            public decimal TotalSales;
            public decimal TotalExpenses;
            public decimal TotalCash;
            public decimal TotalCreditCard;
            public decimal TotalBankTransfer;
            public decimal TotalCommissionDue;
            public decimal TotalPayOuts;
            public decimal TotalGratuities;
            public decimal Total;
            public decimal TotalOtherPayments;
            public decimal GrandTotal;
            public decimal TotalRevenue;
        }

        /// <summary>
        /// Builds the terminal print-out as a list of text lines at most 40 characters wide, and
        /// fills pTotals. It returns an empty list unless the app is MSPOS with a terminal.
        /// Non-consolidated mode prints each product category, levy, posting, expense, payment and
        /// gratuity line with section totals. Consolidated mode prints a short header and one line
        /// per group: Sales, Posting, Expenses, non-zero payments, Gratuity and Balance.
        /// </summary>
        public List<string> SummaryReportForPOS(int pUserID, int pCashUpID, bool pConsolidated, out Totals pTotals, bool pDoHeader = true)
        {
            pTotals = new Totals();
            List<string> tResultList = new List<string>();

            if (SdlDB.CurrentApp != LordaliaWCF.Enums.AppTypes.MSPOS || mPosTerm == null)
            {
                return tResultList;
            }

            System.Data.DataTable tDataTable;
            decimal tTicketPayments = 0, tNonPOSPayments = 0, tMiscPayments = 0, tPOSPayments = 0, tTotalGrat = 0, tPostedToAccTotal = 0, tPostedToResTotal = 0, tChargedTotal = 0, tTotalPayOuts = 0;
            decimal tOtherPayments = 0;
            bool tPrintedCashBalance = false;
            decimal tPaymentAmount = 0, tExpenseTotal = 0;
            decimal tStaffTotal = 0;
            decimal tSales = 0;
            string tSpace = "";
            int tStaffTotalLine = 0;
            // getCashUpDate returns the current time when the number is not found.
            DateTime pCashUpDate = getCashUpDate(pCashUpID, false);
            if (pConsolidated)
            {
                if (pDoHeader)
                {
                    tSpace = SdlCache.ActiveVenueName + " " + SdlCache.ActiveVenueVATRegNo;
                    // Each header line is wrapped to 40 characters by WrapText.
                    tResultList.Add(SdlCache.WrapText(tSpace, 40));
                    tResultList.Add(SdlCache.WrapText("Cash-Ups Report", 40));
                    tResultList.Add(SdlCache.WrapText("Date:" + pCashUpDate.Date.ToString("dd MMM yyyy"), 40));
                    tResultList.Add("\n");
                    tResultList.Add(SdlCache.WrapText("ID:" + SdlCache.DisplayName(pUserID), 40));
                    tResultList.Add(SdlCache.WrapText("Nr:" + pCashUpID.ToString(), 40));
                    tResultList.Add(SdlCache.WrapText("Time:" + pCashUpDate.ToString("HH:mm:ss"), 40));
                }
                else
                {
                    tResultList.Add(SdlCache.WrapText("ID:" + SdlCache.DisplayName(pUserID), 40));
                    tResultList.Add(SdlCache.WrapText("Nr:" + pCashUpID.ToString(), 40));
                    tResultList.Add(SdlCache.WrapText("Time:" + pCashUpDate.ToString("HH:mm:ss"), 40));
                }
            }
            else
            {
                tSpace = "Cash Up " + pCashUpID.ToString() + ":" + SdlCache.DisplayName(pUserID);
                tResultList.Add(SdlCache.WrapText(tSpace, 40));
                tResultList.Add(SdlCache.WrapText(pCashUpDate.Date.ToString("dd MMM yyyy") + " " + pCashUpDate.ToString("HH:mm:ss"), 40));
                tResultList.Add("\n\n");
            }
            if (ExcludeCheckBox.Checked == false)
            {
                // Charges are grouped by product category here, because the last argument is true.
                // Products without a category are grouped by product type under CategoryID -1.
                tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Charges, pUserID, pCashUpID, transFilter.ChargesNotPosted, true);
                foreach (DataRow row in tDataTable.Rows)
                {
                    tPaymentAmount = SdlDB.SQLGetDecimal(row[3]);
                    tChargedTotal += tPaymentAmount;
                    if (!pConsolidated)
                    {
                        tResultList.Add(GetPosCashupLine(SdlDB.SQLGetString(row[1]), tPaymentAmount, false));
                    }
                }
                tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Levies, pUserID, pCashUpID, transFilter.ChargesNotPosted, false);
                foreach (DataRow row in tDataTable.Rows)
                {
                    tPaymentAmount = SdlDB.SQLGetDecimal(row[3]);
                    tChargedTotal += tPaymentAmount;
                    if (!pConsolidated)
                    {
                        tResultList.Add(GetPosCashupLine(SdlDB.SQLGetString(row[1]), tPaymentAmount, false));
                    }
                }

                // In consolidated mode the Sales line comes from a direct sum over the cash-up's
                // products and levies that were not posted, instead of the per-row lines above.
                if (pConsolidated)
                {
                    string tSqlCmd1;
                    System.Data.DataTable tDataTable1;
                    tSqlCmd1 = "SELECT SUM(Amount) FROM SdTransactions TT WHERE CashUpNumber=" + pCashUpID.ToString() + " AND (TT.ProductID IS NOT NULL OR TT.LevyID IS NOT NULL) AND  (TT.PosTabID IS NULL OR TT.ReservationID IS NULL) AND (TT.PosTabID IS NULL OR TT.AccountID IS NULL) AND ((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = TT.PosTabID) IS NULL) AND ((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = TT.PosTabID) IS NULL)";
                    tDataTable1 = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(tSqlCmd1));
                    if (tDataTable1.Rows != null)
                    {
                        foreach (DataRow tDataRow in tDataTable1.Rows)
                        {
                            tSales += SdlDB.SQLGetDecimal(tDataRow.ItemArray[0]);
                            // The SUM returns one row, so one Sales line is written and added to
                            // pTotals.TotalSales.
                            tResultList.Add(GetPosCashupLine("Sales", tSales, false));
                            pTotals.TotalSales += tSales;
                        }
                    }
                }
                else
                {
                    tResultList.Add(GetPosCashupLine("Total Sales", tChargedTotal, true));
                }

                tPostedToAccTotal = 0;
                tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Charges, pUserID, pCashUpID, transFilter.PostedToAccount, true);
                foreach (DataRow row in tDataTable.Rows)
                {
                    tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                    if (!pConsolidated)
                    {
                        tResultList.Add(GetPosCashupLine(SdlDB.SQLGetString(row[1]), SdlDB.SQLGetDecimal(row[3]), false));
                    }
                }

                tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Levies, pUserID, pCashUpID, transFilter.PostedToAccount, false);
                foreach (DataRow row in tDataTable.Rows)
                {
                    tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                    if (!pConsolidated)
                    {
                        tResultList.Add(GetPosCashupLine(SdlDB.SQLGetString(row[1]), SdlDB.SQLGetDecimal(row[3]), false));
                    }
                }

                // Consolidated mode leaves out the per-line postings and their subtotal; only the
                // combined Posting line below appears.
                if (tPostedToAccTotal != 0 && !pConsolidated)
                {
                    tResultList.Add(GetPosCashupLine("Total Posted to Accounts", tPostedToAccTotal, true));
                }

                // tPostedToResTotal starts as the account postings and, when
                // mShowPostingsToReservations is true, gets the reservation postings added, so it
                // then holds all postings.
                tPostedToResTotal = tPostedToAccTotal;

                tPostedToAccTotal = 0;
                tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Charges, pUserID, pCashUpID, transFilter.PostedToReservation, true);
                foreach (DataRow row in tDataTable.Rows)
                {
                    tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                    if (!pConsolidated)
                    {
                        tResultList.Add(GetPosCashupLine(SdlDB.SQLGetString(row[1]), SdlDB.SQLGetDecimal(row[3]), false));
                    }
                }

                tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Levies, pUserID, pCashUpID, transFilter.PostedToReservation, false);
                foreach (DataRow row in tDataTable.Rows)
                {
                    tPostedToAccTotal += SdlDB.SQLGetDecimal(row[3]);
                    if (!pConsolidated)
                    {
                        tResultList.Add(GetPosCashupLine(SdlDB.SQLGetString(row[1]), SdlDB.SQLGetDecimal(row[3]), false));
                    }
                }
                if (mShowPostingsToReservations)
                {
                    tPostedToResTotal += tPostedToAccTotal;

                    if (!pConsolidated && tPostedToAccTotal != 0)
                    {
                        tResultList.Add(GetPosCashupLine("Total Posted to Reservations", tPostedToAccTotal, true));
                    }

                    if (!pConsolidated && tPostedToResTotal != 0)
                    {
                        tResultList.Add(GetPosCashupLine("Total Postings", tPostedToResTotal, true));
                    }
                }
                if (pConsolidated && tPostedToResTotal != 0)
                {
                    tResultList.Add(GetPosCashupLine("Posting", tPostedToResTotal, false));
                }

                pTotals.TotalSales = tSales + tPostedToResTotal;

                if (!pConsolidated)
                {
                    tResultList.Add(GetPosCashupLine("Sales + Postings + Levies", tChargedTotal + tPostedToResTotal, true));
                }
                // Expenses use transFilter.All, so posted and non-posted expenses are listed
                // together. The Expenses query leaves out gratuity debits and the commission
                // types.
                tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Expenses, pUserID, pCashUpID, transFilter.All, false);
                foreach (DataRow row in tDataTable.Rows)
                {
                    tPaymentAmount = SdlDB.SQLGetDecimal(row[3]);
                    tExpenseTotal += tPaymentAmount;
                    if (!pConsolidated)
                    {
                        tResultList.Add(GetPosCashupLine(SdlDB.SQLGetString(row[1]), tPaymentAmount, false));
                    }
                }

                if (pConsolidated)
                {
                    tResultList.Add(GetPosCashupLine("Expenses", tExpenseTotal, false));
                }
                if (!pConsolidated && tExpenseTotal != 0)
                {
                    tResultList.Add(GetPosCashupLine("Total Expenses", tExpenseTotal, true));
                }

                pTotals.TotalExpenses = tExpenseTotal;
            }

            // TotalRevenue is set even when ExcludeCheckBox skips the block above; sales and
            // expenses are then 0.
            pTotals.TotalRevenue = pTotals.TotalSales + pTotals.TotalExpenses;

            // Payments use transFilter.All, so POS, reservation, account and conference payments
            // are bucketed together.
            tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Payments, pUserID, pCashUpID, transFilter.All, false);
            decimal tFloat = 0, tCOH = 0;
            bool tPrintedSOHLines = false;
            // The float lines depend on the active user's float setting, not on pUserID. For a
            // float-controlled active user, Float Received is written when SXCashUps has a row.
            // tPrintedSOHLines is set even when it has none, and tFloat and tCOH then stay 0.
            foreach (LordaliaWCF.SdlUser user in SdlCache.Users)
            {
                if (user.UserID == SdlCache.ActiveUserID)
                {
                    if (!user.FloatControl)
                    {
                        break;
                    }

                    tPrintedSOHLines = true;

                    if (!getCashupFloatAmounts(pCashUpID, out tFloat, out tCOH))
                    {
                        break;
                    }

                    tResultList.Add(GetPosCashupLine("Float Received", tFloat, false));
                    // tStaffTotalLine records where Cash On Hand and Short / Over will be inserted
                    // after the payment loop.
                    tStaffTotalLine = tResultList.Count;
                    break;
                }
            }

            int tPOSType = 0;
            // Each payment row goes into one bucket. An ExpenseTypeID (row[6]) of 6 goes to
            // tNonPOSPayments. Otherwise the PaymentTypeID (row[0]) picks the bucket, and ids not
            // listed go to tMiscPayments. Every row also adds to tPOSPayments.
            foreach (DataRow row in tDataTable.Rows)
            {
                tPaymentAmount = SdlDB.SQLGetDecimal(row[3]);
                if (SdlDB.SQLGetId(row[6]) == 6)
                {
                    tNonPOSPayments += tPaymentAmount;
                }
                else
                {
                    tPOSType = SdlDB.SQLGetId(row[0]);
                    switch (tPOSType)
                    {
                        case 20:
                            {
                                tTotalPayOuts += tPaymentAmount;
                                break;
                            }
                        case 1:
                            {
                                tTicketPayments += tPaymentAmount;
                                break;
                            }
                        case 2:
                            {
                                tOtherPayments += tPaymentAmount;
                                break;
                            }
                        case 4:
                        case 8:
                        case 9:
                            {
                                tNonPOSPayments += tPaymentAmount;
                                break;
                            }
                        case 3:
                        case 5:
                        case 7:
                        case 11:
                        case 14:
                        case 15:
                        case 16:
                            {
                                tMiscPayments += tPaymentAmount;
                                break;
                            }
                        default:
                            {
                                tMiscPayments += tPaymentAmount;
                                break;
                            }
                    }
                }

                // Cash Balance is written once, the first time the pay-out bucket turns positive,
                // as pay-outs plus the type-1 bucket so far.
                if (!tPrintedCashBalance && tTotalPayOuts > 0)
                {
                    tPrintedCashBalance = true;
                    if (!pConsolidated)
                    {
                        tResultList.Add(GetPosCashupLine("Cash Balance", tTotalPayOuts + tTicketPayments, true));
                    }
                }
                tPOSPayments += tPaymentAmount;

                // Consolidated mode leaves out payment lines whose amount is zero.
                if (!pConsolidated || tPaymentAmount != 0)
                {
                    tResultList.Add(GetPosCashupLine(SdlDB.SQLGetString(row[1]), tPaymentAmount, false));
                    tPOSType = SdlDB.SQLGetId(row[0]);
                    if (tPOSType == 1 || tPOSType == 20) //  Cash
                    {
                        // After a type-1 or type-20 line, the pay-out rows are listed below it and
                        // added to tTotalPayOuts. Reassigning tDataTable does not disturb the
                        // outer foreach, which already holds the original row collection.
                        tDataTable = getSummaryReportPayOuts(pUserID, pCashUpID);
                        foreach (DataRow row2 in tDataTable.Rows)
                        {
                            tPaymentAmount = SdlDB.SQLGetDecimal(row2[3]);
                            tTotalPayOuts += tPaymentAmount;
                            tResultList.Add(GetPosCashupLine(SdlDB.SQLGetString(row2[1]), tPaymentAmount, false));
                        }
                        // Moving tStaffTotalLine here places the cash-on-hand lines right after
                        // the pay-out lines.
                        tStaffTotalLine = tResultList.Count;
                    }
                }
            }
            // Both lines are inserted at the recorded index, the second right after the first.
            // Example: a float of 500 and cash on hand of 450 insert Cash On Hand 450.00 and Short
            // / Over 50.00.
            if (tStaffTotalLine > 0 & tPrintedSOHLines)
            {
                tResultList.Insert(tStaffTotalLine, GetPosCashupLine("Cash On Hand", tCOH, false));
                tResultList.Insert(tStaffTotalLine + 1, GetPosCashupLine("Short / Over ", (tFloat - tCOH), false));
            }

            // Pay-outs are added to the receipts on top of tPOSPayments.
            decimal tTotalReceipts = tPOSPayments + tTotalPayOuts;
            if (!pConsolidated)
            {
                tResultList.Add(GetPosCashupLine("Total Receipts", tTotalReceipts, true));
            }

            pTotals.TotalCash = tTicketPayments;
            pTotals.TotalCreditCard = tOtherPayments;
            pTotals.TotalBankTransfer = tNonPOSPayments;
            pTotals.TotalPayOuts = tTotalPayOuts;
            pTotals.TotalOtherPayments = tMiscPayments;

            tTotalGrat = 0;
            tDataTable = getSummaryReportNewDataTable(summaryReportTransType.Gratuities, pUserID, pCashUpID, transFilter.All, false);
            foreach (DataRow row in tDataTable.Rows)
            {
                tPaymentAmount = SdlDB.SQLGetDecimal(row[3]);
                tTotalGrat += tPaymentAmount;
                if (!pConsolidated)
                {
                    tResultList.Add(GetPosCashupLine(SdlDB.SQLGetString(row[1]), tPaymentAmount, false));
                }
            }

            if (!pConsolidated)
            {
                tResultList.Add(GetPosCashupLine("Total Receipts - Gratuities", tTotalReceipts + tTotalGrat, true));
            }

            if (pConsolidated && tTotalGrat != 0)
            {
                tResultList.Add(GetPosCashupLine("Gratuity", tTotalGrat, false));
            }

            if (pConsolidated)
            {
                tResultList.Add(GetPosCashupLine("Balance", tSales + tPostedToResTotal + tExpenseTotal + (tTicketPayments + tOtherPayments + tNonPOSPayments + tMiscPayments + tTotalPayOuts + tTotalGrat), false));
            }

            // Commission Due lines appear when pUserID earns POS commission. They sum the
            // commission expense rows that saveEmpCommTrans stamped into this cash-up. The SUM
            // returns one row, so one line is added.
            if (SdlDB.DBServer.LoadUser(pUserID).CommPercOnPosSales > 0.0d)
            {
                tDataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1("SELECT SUM(Amount) FROM SdTransactions WHERE CashUpNumber=" + pCashUpID.ToString() + " AND ExpenseTypeID  IN (" + ((int)ExpenseTypeConsts.EmployeeCommissionPos).ToString() + "," + ((int)ExpenseTypeConsts.EmployeeCommissionConf).ToString() + "," + ((int)ExpenseTypeConsts.EmployeeCommissionRes).ToString() + ")"));
                if (tDataTable.Rows != null)
                {
                    foreach (DataRow tDataRow in tDataTable.Rows)
                    {
                        tStaffTotal += SdlDB.SQLGetDecimal(tDataRow.ItemArray[0]);
                        tResultList.Add(GetPosCashupLine("Commission Due", tStaffTotal, false));
                        pTotals.TotalCommissionDue += tStaffTotal;
                    }
                }
            }
            // The closing marker is indented by ten spaces after a blank gap.
            tResultList.Add("\n\n");
            tResultList.Add("".PadRight(10) + "-- End of Report --");

            pTotals.TotalGratuities = tTotalGrat;
            pTotals.Total = tSales + tPostedToResTotal + tExpenseTotal + (tTicketPayments + tOtherPayments + tNonPOSPayments + tMiscPayments + tTotalPayOuts + tTotalGrat);
            pTotals.GrandTotal = pTotals.TotalRevenue + pTotals.Total;

            return tResultList;
        }

        /// <summary>
        /// Formats one print line with the venue currency symbol. A total line is 'text : amount',
        /// right-aligned in 40 columns and followed by two newlines. Other lines cut the text to 20
        /// characters, pad it to 20 and right-align the amount in the other 20. Example with symbol
        /// $: ('Coffee', 12.5, false) gives 'Coffee', 14 spaces, 14 spaces and '$12.50'. Empty or
        /// null text returns an empty string.
        /// </summary>
        public static string GetPosCashupLine(string pText, decimal pAmount, bool pIsTotal)
        {
            if (string.IsNullOrEmpty(pText)) return string.Empty;

            if (pIsTotal)
            {
                pText = pText + " : " + SdlCache.ActiveVenueCurrencySymbol + pAmount.ToString("0.00");
                pText = pText.PadLeft(40) + "\n\n";
            }
            else
            {
                if (pText.Length > 20)
                {
                    pText = pText.Substring(0, 20);
                }
                pText = pText.PadRight(20) + (SdlCache.ActiveVenueCurrencySymbol + pAmount.ToString("0.00")).PadLeft(20);
            }

            return pText;
        }

        /// <summary>
        /// Runs one grouped query for the summary reports and returns its table, whose columns 1, 2
        /// and 3 are always name, description and summed amount. The scope is cash-up pCashUpID
        /// when it is positive and the user's active outstanding rows otherwise, narrowed further
        /// by getTransactionFilter. Payments also return the forex sum, currency and expense type
        /// in columns 4 to 6. Reversed ignores pTransFilter and matches by Reversed_CashUpNumber
        /// and Change_UserID.
        /// </summary>
        private System.Data.DataTable getSummaryReportNewDataTable(summaryReportTransType pSelection, int pUserID, int pCashUpID, transFilter pTransFilter = transFilter.All, bool pSummariseChargesByCat = false)
        {
            string tSelectStr = string.Empty;
            System.Data.DataTable tResultTable = new System.Data.DataTable();

            switch (pSelection)
            {
                case summaryReportTransType.Charges:
                    // Category grouping is used only at a POS terminal and when asked for. It
                    // scopes by UserID and CashUpNumber directly instead of through
                    // getNewCashupString.
                    if (((SdlDB.CurrentApp == LordaliaWCF.Enums.AppTypes.MSPOS) && (mPosTerm != null)) && pSummariseChargesByCat)
                    {
                        tSelectStr = "SELECT CategoryID, SdlProductTypes.Name, SdlProductTypes.Description, SUM(Amount) FROM SdTransactions LEFT JOIN SdlProductTypes ON SdlProductTypes.ProductTypeID=CategoryID WHERE SdTransactions.ProductID IS NOT NULL AND SdTransactions.UserID=" + pUserID.ToString() + " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString() + " AND CategoryID IS NOT NULL" + getTransactionFilter(pTransFilter) + " GROUP BY CategoryID, SdlProductTypes.Name, SdlProductTypes.Description";
                        tResultTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(tSelectStr));

                        // Rows without a CategoryID are grouped by their product's type, labelled
                        // CategoryID -1 and merged into the first table. Merge with
                        // MissingSchemaAction.Ignore keeps the first table's schema and drops any
                        // extra columns.
                        tSelectStr = "SELECT -1 AS 'CategoryID', SdlProductTypes.Name, SdlProductTypes.Description, SUM(Amount) FROM SdTransactions LEFT JOIN SdlProducts ON SdlProducts.ProductID=SdTransactions.ProductID LEFT JOIN SdlProductTypes ON SdlProductTypes.ProductTypeID=SdlProducts.ProductTypeID WHERE SdTransactions.ProductID IS NOT NULL AND SdTransactions.UserID=" + pUserID.ToString() + " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString() + " AND CategoryID IS NULL" + getTransactionFilter(pTransFilter) + " GROUP BY SdlProductTypes.Name, SdlProductTypes.Description";
                        System.Data.DataTable tDataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(tSelectStr));
                        if (tDataTable.Rows.Count > 0)
                        {
                            if (tResultTable.Rows.Count > 0)
                            {
                                tResultTable.Merge(tDataTable, true, MissingSchemaAction.Ignore);
                            }
                            else
                            {
                                tResultTable = tDataTable;
                            }
                        }
                        return tResultTable;
                    }

                    tSelectStr = "SELECT SdTransactions.ProductID, SdlProducts.Name, SdlProducts.Description, SUM(SdTransactions.Amount) FROM SdTransactions INNER JOIN SdlProducts ON SdlProducts.ProductID=SdTransactions.ProductID WHERE SdTransactions.ProductID IS NOT NULL" + (pCashUpID > 0 ? " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString() : getNewCashupString("AND", "SdTransactions", pUserID));
                    tSelectStr = tSelectStr + getTransactionFilter(pTransFilter) + " GROUP BY SdTransactions.ProductID, SdlProducts.Name,SdlProducts.Description";
                    break;

                case summaryReportTransType.Levies:
                    tSelectStr = "SELECT SdlLevies.LevyID, SdlLevies.Name, SdlLevies.Description, SUM(SdTransactions.Amount) FROM SdTransactions INNER JOIN SdlLevies ON SdlLevies.LevyID=SdTransactions.LevyID WHERE SdTransactions.LevyID IS NOT NULL" + (pCashUpID > 0 ? " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString() : getNewCashupString("AND", "SdTransactions", pUserID));
                    tSelectStr = tSelectStr + getTransactionFilter(pTransFilter) + " GROUP BY SdlLevies.LevyID, SdlLevies.Name, SdlLevies.Description";
                    break;

                case summaryReportTransType.Expenses:
                    // Expenses leave out payment-like types, gratuity debits and the commission
                    // types, which have their own sections.
                    tSelectStr = "SELECT SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description, SUM(SdTransactions.Amount) FROM SdTransactions INNER JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID WHERE SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID NOT IN " + SdlCache.GetExpensePayments() + " AND SdTransactions.ExpenseTypeID <> " + (int)ExpenseTypeConsts.GratuityDebit + mExcludeEmployeeCommissionStr + (pCashUpID > 0 ? " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString() : getNewCashupString("AND", "SdTransactions", pUserID)) + getTransactionFilter(pTransFilter) + " GROUP BY SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description";
                    break;

                case summaryReportTransType.Gratuities:
                    tSelectStr = "SELECT SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description, SUM(SdTransactions.Amount) FROM SdTransactions INNER JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID WHERE SdTransactions.ExpenseTypeID=" + (int)ExpenseTypeConsts.GratuityDebit + (pCashUpID > 0 ? " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString() : getNewCashupString("AND", "SdTransactions", pUserID)) + getTransactionFilter(pTransFilter) + " GROUP BY SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description";
                    break;

                case summaryReportTransType.Payments:
                    // Returns one row per payment type and currency, plus one per payment-like
                    // expense type. The amount is a correlated subquery, aliased T, over rows with
                    // the same payment type and the same currency (both NULL or equal), or the
                    // same expense type, within the same scope and filter. Pay-outs are excluded
                    // here and fetched by getSummaryReportPayOuts.
                    tSelectStr = "SELECT SdTransactions.PaymentTypeID ,ISNULL(SdlPaymentTypes.Name,SdlExpenseTypes.Name) ,ISNULL(SdlPaymentTypes.Description,SdlExpenseTypes.Description) ,(SELECT SUM(T.Amount) FROM SdTransactions T  WHERE ((T.PaymentTypeID IS NOT NULL AND T.PaymentTypeID=SdTransactions.PaymentTypeID AND ((T.ForexCurrencyID IS NULL AND SdTransactions.ForexCurrencyID IS NULL) OR (SdTransactions.ForexCurrencyID IS NOT NULL AND T.ForexCurrencyID=SdTransactions.ForexCurrencyID)))  OR (T.ExpenseTypeID IS NOT NULL AND T.ExpenseTypeID=SdTransactions.ExpenseTypeID)) " + (pCashUpID > 0 ? " AND T.CashUpNumber=" + pCashUpID.ToString() : getNewCashupString("AND", "T", pUserID)) + getTransactionFilter(pTransFilter, "T") + " ) ,(SELECT SUM(T.ForexAmount) FROM SdTransactions T WHERE T.ForexCurrencyID IS NOT NULL AND T.ForexCurrencyID=SdTransactions.ForexCurrencyID " + (pCashUpID > 0 ? " AND T.CashUpNumber=" + pCashUpID.ToString() : getNewCashupString("AND", "T", pUserID)) + getTransactionFilter(pTransFilter, "T") + ") ,ForexCurrencyID ,SdTransactions.ExpenseTypeID FROM SdTransactions LEFT JOIN SdlPaymentTypes ON SdlPaymentTypes.PaymentTypeID=SdTransactions.PaymentTypeID LEFT JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID WHERE ((SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.PaymentTypeID<>" + (int)PaymentTypeConsts.PayOut + ") OR (SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID IN " + SdlCache.GetExpensePayments() + "))" + (pCashUpID > 0 ? " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString() : getNewCashupString("AND", "SdTransactions", pUserID)) + getTransactionFilter(pTransFilter) + " GROUP BY SdTransactions.PaymentTypeID, SdlPaymentTypes.Name, SdlPaymentTypes.Description, SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name,SdlExpenseTypes.Description, SdTransactions.ForexCurrencyID";
                    // Cash and pay-out rows sort before all other types.
                    tSelectStr = tSelectStr + " ORDER BY  CASE WHEN (SdTransactions.PaymentTypeID=" + (int)PaymentTypeConsts.Cash + " OR SdTransactions.PaymentTypeID=" + (int)PaymentTypeConsts.PayOut + ") THEN 0 ELSE 1 END";
                    break;

                case summaryReportTransType.Reversed:
                    // The name and description come from the product, else the levy, else the
                    // expense type, else the payment type, and the query negates the sum. A
                    // constant 1 fills column 0, keeping name, description and amount at columns 1
                    // to 3.
                    tSelectStr = "SELECT 1,case when SdTransactions.ProductID > 0 then P.Name else (case when SdTransactions.LevyID > 0 then L.Name else (case when SdTransactions.ExpenseTypeID > 0 then E.Name else Pay.Name end) end) end,case when SdTransactions.ProductID > 0 then P.Description else (case when SdTransactions.LevyID > 0 then L.Description else (case when SdTransactions.ExpenseTypeID > 0 then E.Description else Pay.Description end) end) end,(SUM(SdTransactions.Amount) * -1) FROM SdTransactions LEFT JOIN SdlProducts P ON P.ProductID = SdTransactions.ProductID LEFT JOIN SdlLevies L ON L.LevyID = SdTransactions.LevyID LEFT JOIN SdlExpenseTypes E ON E.ExpenseTypeID = SdTransactions.ExpenseTypeID LEFT JOIN SdlPaymentTypes Pay ON Pay.PaymentTypeID = SdTransactions.PaymentTypeID WHERE SdTransactions.Cancel_TransactionID IS NOT NULL AND SdTransactions.Reversed_CashUpNumber = " + pCashUpID.ToString() + " AND SdTransactions.Change_UserID = " + pUserID.ToString() + " GROUP BY SdTransactions.ProductID,SdTransactions.LevyID,SdTransactions.ExpenseTypeID,SdTransactions.PaymentTypeID,P.Name,L.Name,E.Name,Pay.Name,P.Description,L.Description,E.Description,Pay.Description ORDER BY SdTransactions.ProductID,SdTransactions.LevyID,SdTransactions.ExpenseTypeID,SdTransactions.PaymentTypeID";
                    break;
            }

            tResultTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(tSelectStr));

            return tResultTable;
        }
        /// <summary>
        /// Kind of sum that getTransactionTotal and getTotalUserAmount compute; forex sums
        /// ForexAmount by currency.
        /// </summary>
        private enum tranType
        {
            charges,
            levies,
            payments,
            expenses,
            forex
        }
        /// <summary>
        /// Query shape chosen in getSummaryReportNewDataTable.
        /// </summary>
        private enum summaryReportTransType
        {
            Charges,
            Levies,
            Expenses,
            Gratuities,
            Payments,
            Reversed
        }

        /// <summary>
        /// Sums the pay-out rows for the cash-up, or for the user's active outstanding rows when
        /// the number is not positive. Columns 0 to 3 hold the pay-out type id, name, description
        /// and amount.
        /// </summary>
        private System.Data.DataTable getSummaryReportPayOuts(int pUserID, int pCashUpID)
        {
            string tSelectStr = string.Empty;
            System.Data.DataTable tResultTable = new System.Data.DataTable();

            tSelectStr = "SELECT SdTransactions.PaymentTypeID, SdlPaymentTypes.Name, SdlPaymentTypes.Description, SUM(SdTransactions.Amount) FROM SdTransactions INNER JOIN SdlPaymentTypes ON SdlPaymentTypes.PaymentTypeID=SdTransactions.PaymentTypeID WHERE SdTransactions.PaymentTypeID = " + (int)PaymentTypeConsts.PayOut + (pCashUpID > 0 ? " AND SdTransactions.CashUpNumber=" + pCashUpID.ToString() : getNewCashupString("AND", "SdTransactions", pUserID)) + " GROUP BY SdTransactions.PaymentTypeID, SdlPaymentTypes.Name, SdlPaymentTypes.Description";

            tResultTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(tSelectStr));

            return tResultTable;
        }

        /// <summary>
        /// Returns the AND fragment for a transFilter, with pAsTableName as the column prefix, or
        /// an empty string for All. Postings are told apart by the POS tab and the external
        /// reservation or account on that tab. Payment groups are told apart by the reservation,
        /// conference reservation and account columns.
        /// </summary>
        private string getTransactionFilter(transFilter pFilter, string pAsTableName = "SdTransactions")
        {
            switch (pFilter)
            {
                // Not posted: no tab, or a tab where the row has no reservation, the tab has no
                // external reservation or account, and the row has no account.
                case transFilter.ChargesNotPosted:
                    return " AND (" + pAsTableName + ".PosTabID IS NULL OR (" + pAsTableName + ".PosTabID IS NOT NULL AND " + pAsTableName + ".ReservationID IS NULL AND ((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL) AND (((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NULL) AND " + pAsTableName + ".AccountID IS NULL)))";
                // Posted to account: a tab, and either an external account on the tab or an
                // account with no reservation on the row.
                case transFilter.PostedToAccount:
                    return " AND (" + pAsTableName + ".PosTabID IS NOT NULL AND (((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR (SdTransactions.AccountID IS NOT NULL AND " + pAsTableName + ".ReservationID IS NULL)))";
                // Posted to reservation: a tab, and either an external reservation on the tab or a
                // reservation on the row.
                case transFilter.PostedToReservation:
                    return " AND (" + pAsTableName + ".PosTabID IS NOT NULL AND (((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = SdTransactions.PosTabID) IS NOT NULL) OR (SdTransactions.PosTabID IS NOT NULL AND " + pAsTableName + ".ReservationID IS NOT NULL)))";
                // POS: a tab, with no reservation, conference reservation or account.
                case transFilter.POS:
                    return " AND " + pAsTableName + ".PosTabID IS NOT NULL AND (" + pAsTableName + ".ReservationID IS NULL AND " + pAsTableName + ".Conf_ReservationID IS NULL AND " + pAsTableName + ".AccountID IS NULL)";
                // Reservations: no conference reservation, and either a reservation with or
                // without a tab, or no reservation, tab or account at all.
                case transFilter.Reservations:
                    return " AND " + pAsTableName + ".Conf_ReservationID IS NULL AND ((" + pAsTableName + ".PosTabID IS NULL AND " + pAsTableName + ".ReservationID IS NOT NULL) OR (" + pAsTableName + ".PosTabID IS NOT NULL AND " + pAsTableName + ".ReservationID IS NOT NULL) OR (" + pAsTableName + ".ReservationID IS NULL AND " + pAsTableName + ".PosTabID IS NULL AND " + pAsTableName + ".AccountID IS NULL))";
                // Conference: any row with a conference reservation.
                case transFilter.Conference:
                    return " AND " + pAsTableName + ".Conf_ReservationID IS NOT NULL AND ((" + pAsTableName + ".PosTabID IS NULL AND " + pAsTableName + ".Conf_ReservationID IS NOT NULL) OR (" + pAsTableName + ".PosTabID IS NOT NULL AND " + pAsTableName + ".Conf_ReservationID IS NOT NULL))";
                // Accounts: an account with no reservation of either kind.
                case transFilter.Accounts:
                    return " AND " + pAsTableName + ".AccountID IS NOT NULL AND (" + pAsTableName + ".Conf_ReservationID IS NULL AND  " + pAsTableName + ".ReservationID IS NULL)";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Writes a six-line block, from Total Sales to Total Commission Due, for each commission
        /// kind where the user has a positive rate and getEmployeeCommissions returns true, with a
        /// blank row before each block. Returns the row after the last line written, or pRow
        /// unchanged for an unknown user.
        /// </summary>
        private int printEmployeeCommissions(int pRow, int pUserID, int pCashUpID)
        {
            LordaliaWCF.SdlUser user = SdlDB.DBServer.LoadUser(pUserID);

            if (user == null || user.UserID <= 0) { return pRow; }

            if (user.CommPercOnPosSales > 0.0d)
            {
                EmployeeCommStruct tEmpStruct = new EmployeeCommStruct();
                if (getEmployeeCommissions(pCashUpID, user, ExpenseTypeConsts.EmployeeCommissionPos, out tEmpStruct))
                {
                    pRow++;
                    mExcel.setCellValue(pRow, 1, "Employee Commission - POS");
                    mExcel.setRowFontBold(pRow);
                    pRow++;

                    // The sales label shows whether taxes were taken out, matching the Tax1
                    // subtraction in getEmployeeCommissions.
                    mExcel.setCellValue(pRow, 1, "Total Sales " + (user.CommCalculateExclTaxes ? "(excl.)" : "(incl.)"));
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Sales.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Less Expenses");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Expenses.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Total Commissionable Amount");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Commissionable.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Commission at " + (user.CommPercOnPosSales.ToString() + "%"));
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Commission.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Less Credit Card fees");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.CCFees.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Total Commission Due");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.CommissionDue.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;
                }
            }

            if (user.CommPercOnAccomSales > 0.0d)
            {
                EmployeeCommStruct tEmpStruct = new EmployeeCommStruct();
                if (getEmployeeCommissions(pCashUpID, user, ExpenseTypeConsts.EmployeeCommissionRes, out tEmpStruct))
                {
                    pRow++;
                    mExcel.setCellValue(pRow, 1, "Employee Commission - Reservations");
                    mExcel.setRowFontBold(pRow);
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Total Sales " + (user.CommCalculateExclTaxes ? "(excl.)" : "(incl.)"));
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Sales.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Less Expenses");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Expenses.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Total Commissionable Amount");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Commissionable.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Commission at " + (user.CommPercOnAccomSales.ToString() + "%"));
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Commission.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Less Credit Card fees");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.CCFees.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Total Commission Due");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.CommissionDue.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;
                }
            }

            if (user.CommPercOnConfSales > 0.0d)
            {
                EmployeeCommStruct tEmpStruct = new EmployeeCommStruct();
                if (getEmployeeCommissions(pCashUpID, user, ExpenseTypeConsts.EmployeeCommissionConf, out tEmpStruct))
                {
                    pRow++;
                    mExcel.setCellValue(pRow, 1, "Employee Commission - Conference");
                    mExcel.setRowFontBold(pRow);
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Total Sales " + (user.CommCalculateExclTaxes ? "(excl.)" : "(incl.)"));
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Sales.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Less Expenses");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Expenses);
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Total Commissionable Amount");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Commissionable.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Commission at " + (user.CommPercOnConfSales.ToString() + "%"));
                    mExcel.setCellValue(pRow, 2, tEmpStruct.Commission.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Less Credit Card fees");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.CCFees.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;

                    mExcel.setCellValue(pRow, 1, "Total Commission Due");
                    mExcel.setCellValue(pRow, 2, tEmpStruct.CommissionDue.ToString("0.00"));
                    mExcel.setCellFormat(pRow, 2, mExcel.getCurrencyFormat());
                    pRow++;
                }
            }

            return pRow;
        }

        /// <summary>
        /// Computes POS commission for a user over a cash-up, or over the outstanding rows when the
        /// number is not positive. Only the POS kind is computed; the reservation and conference
        /// kinds return false at once with a zeroed struct. Sales are product and levy amounts,
        /// less Tax1 when CommCalculateExclTaxes is set. Credit-card payments feed the fee
        /// deduction.
        /// </summary>
        private bool getEmployeeCommissions(int pCashUpID, LordaliaWCF.SdlUser pUser, ExpenseTypeConsts pExpenseType, out EmployeeCommStruct outEmpStruct)
        {
            outEmpStruct = new EmployeeCommStruct();
            if (pExpenseType == ExpenseTypeConsts.EmployeeCommissionRes || pExpenseType == ExpenseTypeConsts.EmployeeCommissionConf) { return false; }
            if (pUser == null) { return false; }
            if (pUser.UserID <= 0) { return false; }

            // mExcludeEmployeeCommissionStr sits inside the CASE conditions, so commission expense
            // rows count toward neither Discount nor Expenses.
            string strSql =
            "SELECT SUM(CASE WHEN(ProductID IS NOT NULL OR LevyID IS NOT NULL) THEN Amount" + (pUser.CommCalculateExclTaxes ? " - Tax1" : "") + " ELSE 0 END) as Sales " +
            ",SUM(CASE WHEN(ExpenseTypeID IS NOT NULL AND ExpenseTypeID=" + (int)ExpenseTypeConsts.Discount + mExcludeEmployeeCommissionStr + ") THEN Amount ELSE 0 END) as Discount " +
            ",SUM(CASE WHEN(ExpenseTypeID IS NOT NULL AND ExpenseTypeID<>" + (int)ExpenseTypeConsts.Discount + mExcludeEmployeeCommissionStr + ") THEN Amount ELSE 0 END) as Expenses " +
            ",SUM(CASE WHEN(PaymentTypeID IS NOT NULL AND PaymentTypeID=" + (int)PaymentTypeConsts.CreditCard + ") THEN Amount ELSE 0 END) as CCPayments " +
            "FROM SdTransactions" + (pCashUpID > 0 ? " WHERE SdTransactions.CashUpNumber=" + pCashUpID.ToString() : getNewCashupString("WHERE", "SdTransactions", pUser.UserID));
            // Narrows the rows by kind; the POS kind keeps only rows with a POS tab.
            switch (pExpenseType)
            {
                case ExpenseTypeConsts.EmployeeCommissionPos:
                    strSql = strSql + " AND PosTabID IS NOT NULL";
                    break;
                case ExpenseTypeConsts.EmployeeCommissionRes:
                    strSql = strSql + " AND PosTabID IS NULL AND ReservationID IS NOT NULL AND Conf_ReservationID IS NULL";
                    if (!pUser.CommInclResExtras)
                    {
                        strSql = strSql + " AND SdTransactions.ProductID IN (SELECT ProductID FROM SdlProducts WHERE ProductTypeID IN (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + ((int)ProductTypeTypes.IsAccommodation).ToString() + "))";
                    }
                    break;
                case ExpenseTypeConsts.EmployeeCommissionConf:
                    strSql = strSql + " AND PosTabID IS NULL AND Conf_ReservationID IS NOT NULL";
                    if (!pUser.CommInclConfExtras)
                    {
                        strSql = strSql + " AND SdTransactions.ProductID IN (SELECT ProductID FROM SdlProducts WHERE ProductTypeID IN (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + ((int)ProductTypeTypes.IsConference).ToString() + "))";
                    }
                    break;
            }

            DataTable tDataTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(strSql));
            if (tDataTable.Rows.Count > 0)
            {
                decimal tSales = SdlDB.SQLGetDecimal(tDataTable.Rows[0].ItemArray[0]);
                decimal tDiscount = SdlDB.SQLGetDecimal(tDataTable.Rows[0].ItemArray[1]);
                decimal tExpenses = SdlDB.SQLGetDecimal(tDataTable.Rows[0].ItemArray[2]);
                decimal tCCPayments = SdlDB.SQLGetDecimal(tDataTable.Rows[0].ItemArray[3]);

                // Example: sales 1000, expenses plus discount -100, card payments -400, a 10
                // percent rate and a 2 percent card deduction give commissionable 900, commission
                // 90, fees -8 and commission due 82. Because absolute values are used, the result
                // is the same whatever sign the expenses and fees carry.
                decimal tTotalExpenses = (tExpenses + tDiscount);
                decimal tCommissionable = (tSales - Math.Abs(tTotalExpenses));
                decimal tCommissionTotal = (tCommissionable * Convert.ToDecimal(pUser.CommPercOnPosSales) / 100);
                decimal tCCFees = 0;
                // The card fee applies only when the card payments sum is negative and a deduction
                // rate is set; otherwise it stays 0.
                if (tCCPayments < 0 && pUser.CommDeductCCPerc > 0.0d)
                {
                    tCCFees = (tCCPayments * Convert.ToDecimal(pUser.CommDeductCCPerc) / 100);
                }
                decimal tTotalCommissionDue = (tCommissionTotal - Math.Abs(tCCFees));
                outEmpStruct = new EmployeeCommStruct { Sales = tSales, Expenses = tTotalExpenses, Commissionable = tCommissionable, Commission = tCommissionTotal, CCFees = tCCFees, CommissionDue = tTotalCommissionDue };

                return true;
            }

            return false;
        }

        /// <summary>
        /// Posts each positive commission due as a new expense transaction for the user. It then
        /// stamps everything still outstanding for that user, the new rows included, into the given
        /// cash-up. Errors while posting are logged and return false, but the finally block still
        /// runs the stamping.
        /// </summary>
        private bool saveEmpCommTrans(int pCashUpID, LordaliaWCF.SdlUser pUser)
        {
            try
            {
                if (pUser == null || pUser.UserID <= 0) { return false; }

                EmployeeCommStruct tEmpStruct = new EmployeeCommStruct();
                LordaliaWCF.SdhTransaction tTransaction;
                string tUserName = SdlCache.DisplayName(pUser);
                if (pUser.CommPercOnPosSales > 0.0d && getEmployeeCommissions(pCashUpID, pUser, ExpenseTypeConsts.EmployeeCommissionPos, out tEmpStruct) && tEmpStruct.CommissionDue > 0)
                {
                    tTransaction = SdlDB.DBServer.LoadTransaction(LordaliaWCF.Enums.TransactionTypes.Expense);
                    tTransaction.Amount = tEmpStruct.CommissionDue;
                    tTransaction.ExpenseTypeID = (int)ExpenseTypeConsts.EmployeeCommissionPos;
                    tTransaction.Comments = "Employee Commission - POS - " + tUserName;
                    tTransaction.UserID = pUser.UserID;

                    SdlDB.DBServer.SaveNewTransaction(ref tTransaction, -1, -1, -1, -1, true, pUser.UserID);
                }

                if (pUser.CommPercOnAccomSales > 0.0d && getEmployeeCommissions(pCashUpID, pUser, ExpenseTypeConsts.EmployeeCommissionRes, out tEmpStruct) && tEmpStruct.CommissionDue > 0)
                {
                    tTransaction = SdlDB.DBServer.LoadTransaction(LordaliaWCF.Enums.TransactionTypes.Expense);
                    tTransaction.Amount = tEmpStruct.CommissionDue;
                    tTransaction.ExpenseTypeID = (int)ExpenseTypeConsts.EmployeeCommissionRes;
                    tTransaction.Comments = "Employee Commission - Reservations - " + tUserName;
                    tTransaction.UserID = pUser.UserID;

                    SdlDB.DBServer.SaveNewTransaction(ref tTransaction, -1, -1, -1, -1, true, pUser.UserID);
                }

                if (pUser.CommPercOnConfSales > 0.0d && getEmployeeCommissions(pCashUpID, pUser, ExpenseTypeConsts.EmployeeCommissionConf, out tEmpStruct) && tEmpStruct.CommissionDue > 0)
                {
                    tTransaction = SdlDB.DBServer.LoadTransaction(LordaliaWCF.Enums.TransactionTypes.Expense);
                    tTransaction.Amount = tEmpStruct.CommissionDue;
                    tTransaction.ExpenseTypeID = (int)ExpenseTypeConsts.EmployeeCommissionConf;
                    tTransaction.Comments = "Employee Commission - Conference - " + tUserName;
                    tTransaction.UserID = pUser.UserID;

                    SdlDB.DBServer.SaveNewTransaction(ref tTransaction, -1, -1, -1, -1, true, pUser.UserID);
                }
            }
            catch (Exception ex1)
            {
                SdlDB.WriteLog(ex1, SdlDB.LogType.Debug);
                return false;
            }
            finally
            {
                List<LordaliaWCF.Structs.DBParam> parms = new List<LordaliaWCF.Structs.DBParam>
                {
                    new LordaliaWCF.Structs.DBParam { Name = "@CashUpNumber", DBType = SqlDbType.Int, Value = pCashUpID },
                };
                // The date is copied from a row already in the cash-up, so the new rows share the
                // time doCashUp stamped. Pending reversals are taken into the same number as well.
                string strSql = "UPDATE SdTransactions SET CashUpNumber=@CashUpNumber,DateCashedUp=(SELECT TOP 1 DateCashedUp FROM SdTransactions WHERE CashUpNumber=@CashUpNumber)" + getNewCashupString("WHERE", "", pUser.UserID, TranType.Active);
                SdlDB.DBServer.SetDataSet2(strSql, parms);
                strSql = "UPDATE SdTransactions SET Reversed_CashUpNumber=@CashUpNumber" + getNewCashupString("WHERE", "", pUser.UserID, TranType.Reversals);
                SdlDB.DBServer.SetDataSet2(strSql, parms);
            }
            return true;
        }
    }
}
