/*
 * Edits the active venue's mapping of products, purchase products, levies, payment types and
 * expense types to general-ledger account codes and descriptions, all in one grid. The constructor
 * loads the venue and the saved codes, and Xero accounts when an organisation is cached. It then
 * fills the two combo lists, and loadCodes builds the rows and snapshots them into mRows. The
 * group check boxes hide or restore rows by moving them between the grid and mRows. Saving ticks
 * every box so all rows are present, validates them, and writes one SdlGLCode per row plus the
 * venue's control and deposit accounts. It then restores the user's filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Structs;
using SharedUtils;
using static SharedUtils.FennolioXeroInterface;

namespace WelroVex
{
    /// <summary>
    /// Columns 7 to 9 of each row hold the group type, the entity ID and the filter tag. The filter
    /// and validation code reads them with (int) unboxing casts, so they must stay boxed int
    /// values.
    /// </summary>
    public class SuhGLCodes : JalvaVel.FormTemplate
    {
        /// <summary>
        /// Numbers shared by the type column and the filter tag column. Filter tag 2 covers both
        /// non-accommodation products (type 1) and levies (type 2), and doSort tells them apart by
        /// the type column.
        /// </summary>
        private enum RowFilter
        {
            Accom = 1, Other, Payment, Expense, Purchases
        }

        private DataGridView CodesDataGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn LordaliaProductCode;
        private System.Windows.Forms.DataGridViewComboBoxColumn GLAccountCode;
        private System.Windows.Forms.DataGridViewComboBoxColumn GLAccountDescription;
        private System.Windows.Forms.DataGridViewTextBoxColumn AccountingSystem;
        private Button CopyButton;
        /// <summary>
        /// Group filters. Each box hides or restores its group's rows through its CheckedChanged
        /// handler, and all five start ticked.
        /// </summary>
        private CheckBox AccCheckBox;
        private CheckBox OtherCheckBox;
        private CheckBox ExpCheckBox;
        private CheckBox PayCheckBox;
        private Label label1;
        private TextBox GuestAccountTextBox;
        private Label label2;
        private TextBox DebtorAccountTextBox;
        /// <summary>
        /// Editable text column whose value is saved as the code's DefaultAccount.
        /// </summary>
        private DataGridViewTextBoxColumn EnforcedAccount;
        /// <summary>
        /// Read-only in the designer. CodesDataGrid_CurrentCellChanged toggles its value from code
        /// instead.
        /// </summary>
        private DataGridViewCheckBoxColumn GenerateReversal;
        private DataGridViewTextBoxColumn ReverseAccount;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Saved GL codes of the venue, loaded before the combo lists and rows are built. getGLCode
        /// searches it and populateCodesComboBox merges it into mAccounts.
        /// </summary>
        private List<JalvaVel.LordaliaWCF.SdlGLCode> mGLCodes;

        /// <summary>
        /// Master copy of every row loadCodes produced, holding references to the same row objects.
        /// Hidden groups live only here until their box is ticked again, and updateRowsList and
        /// addToArray keep it current.
        /// </summary>
        private DataGridViewRow[] mRows = null;
        private Button UpdateAccountingButton;
        private Button InsertCategoriesButton;
        private Button ClearsAllButton;
        private Button buttonSaveClose;
        private Button buttonClose;
        private TextBox textBoxDepositDesc;
        private Label labelDepositCode;
        private TextBox textBoxDepositCode;
        private Label labelDepositDesc;
        private Button CopyDownButton;
        private CheckBox checkBoxPurchases;
        /// <summary>
        /// Venue read once in the constructor. Its control and deposit account properties are bound
        /// to the text boxes, and its accounting system selects the Xero or Pastel behaviour
        /// throughout the form.
        /// </summary>
        private JalvaVel.LordaliaWCF.SdlVenueInfo mActiveVenue;
        /// <summary>
        /// Data columns 7, 8 and 9 of the grid: group type, entity ID and filter tag, in that
        /// order.
        /// </summary>
        private DataGridViewTextBoxColumn JalvaVelLordaliaWCFGLType;
        private DataGridViewTextBoxColumn Tag;
        private DataGridViewTextBoxColumn FilterTag;

        /// <summary>
        /// Row index of the current cell, recorded by CodesDataGrid_CurrentCellChanged for
        /// CopyDownButton_Click; it stays -1 until a cell becomes current.
        /// </summary>
        private int mCurrentRowNumber = -1;
        private Label labelSuppPrefix;
        private TextBox textBoxSuppPrefix;
        private Button buttonConnectXero;
        /// <summary>
        /// Fallback code returned by getGLCode when no saved code matches. As a field initializer
        /// it is loaded before the constructor body runs, even when the database is not active.
        /// </summary>
        private SdlGLCode mNewGLCode = SdlDB.DBServer.LoadGLCode1();
        /// <summary>
        /// Accounts offered in the combo columns: the Xero accounts passed to
        /// populateCodesComboBox, extended with saved codes. CodesDataGrid_CellValidating looks
        /// codes and names up here.
        /// </summary>
        private List<FennolioXeroInterface.Account> mAccounts = new List<FennolioXeroInterface.Account>();

        /// <summary>
        /// Builds the form, binds the venue fields, fills the combo lists and rows, then sets
        /// visibility from the venue's accounting system and posting options.
        /// </summary>
        public SuhGLCodes()
        {
            this.InitializeComponent();

            // Hidden by default and shown below only for Xero venues.
            buttonConnectXero.Visible = false;

            // Without an active database the form stays empty: no venue, no bindings, no lists and
            // no rows.
            if (!(SdlDB.Active)) { return; }

            mActiveVenue = JalvaVel.SdlDB.DBServer.GetActiveVenue();
            buttonConnectXero.Visible = mActiveVenue.AccountingSystem == (int)FennolioBase.AccountingSystemTypes.Xero;
            // Two-way bindings let the text boxes show and edit these venue properties directly.
            // okClicked later copies the visible box values onto a freshly fetched venue.
            DebtorAccountTextBox.DataBindings.Add("Text", mActiveVenue, "PastelDebtorControlAccount");
            GuestAccountTextBox.DataBindings.Add("Text", mActiveVenue, "PastelGuestControlAccount");

            textBoxDepositCode.DataBindings.Add("Text", mActiveVenue, "PastelDepositCode");
            textBoxDepositDesc.DataBindings.Add("Text", mActiveVenue, "PastelDepositDescription");

            List<Account> accounts = new List<Account>();
            // Xero accounts are fetched only when an organisation is cached; otherwise the combo
            // lists come from saved codes alone.
            if(!string.IsNullOrEmpty(SdlCache.XeroOrganisation))
            {
                FennolioXeroInterface lXero = new FennolioXeroInterface(Name, false, true);
                accounts = lXero.Accounts;
            }

            // Must run before populateCodesComboBox, which merges these codes into the lists, and
            // before loadCodes, which reads them through getGLCode.
            mGLCodes = SdlDB.DBServer.LoadGLCodes();
            populateCodesComboBox(accounts);

            // These two handlers work together so users can type codes that are not yet in the
            // combo lists: EditingControlShowing makes the combo editable and CellValidating adds
            // the typed value.
            this.CodesDataGrid.EditingControlShowing += CodesDataGrid_EditingControlShowing;
            this.CodesDataGrid.CurrentCellChanged += CodesDataGrid_CurrentCellChanged;
            this.CodesDataGrid.CellValidating += CodesDataGrid_CellValidating;
            this.loadCodes();

            UpdateAccountingButton.Visible = true;
            // In the Purchasing application the accommodation filter stays ticked and cannot be
            // changed.
            if (SdlDB.CurrentApp == JalvaVel.SdlDB.AppValue.Purchasing)
            {
                AccCheckBox.Enabled = false;
            }

            // The guest and debtor fields appear only for venues that post summaries or summary
            // totals. okClicked writes them back only while they are visible.
            label2.Visible = GuestAccountTextBox.Visible = mActiveVenue.PostSummary;
            label1.Visible = DebtorAccountTextBox.Visible = mActiveVenue.PostSummaryTotals;

            // Despite its name, this flag is true for both Pastel and Xero venues. Both get the
            // deposit fields and the update button.
            bool lIsPastel = mActiveVenue.AccountingSystem == (int)FennolioBase.AccountingSystemTypes.Pastel || mActiveVenue.AccountingSystem == (int)FennolioBase.AccountingSystemTypes.Xero;
            if (lIsPastel)
            {
                labelDepositCode.Visible = labelDepositDesc.Visible = textBoxDepositCode.Visible = textBoxDepositDesc.Visible = UpdateAccountingButton.Visible = true;
            }
            else
            {
                UpdateAccountingButton.Visible = false;
            }

        }

        /// <summary>
        /// Runs when a cell is about to lose focus. A typed code or description not yet in its
        /// column's list is added so the combo cell accepts it. A known code fills the description
        /// cell from mAccounts; for example, choosing code 4000 shows that account's name.
        /// </summary>
        private void CodesDataGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if(e.ColumnIndex == GLAccountCode.DisplayIndex)
            {
                if (!GLAccountCode.Items.Contains(e.FormattedValue))
                {
                    GLAccountCode.Items.Add(e.FormattedValue);
                }
                else
                {
                    Account lAccount = mAccounts.Find(A => A.Code == e.FormattedValue.ToString());
                    // The description is only overwritten when the matching account has a
                    // non-empty name.
                    if (!string.IsNullOrEmpty(lAccount.Name))
                    {
                        CodesDataGrid.Rows[e.RowIndex].Cells[GLAccountDescription.DisplayIndex].Value = lAccount.Name;
                    }
                }
                // Writes the formatted text into the current cell so the typed value becomes the
                // cell's value.
                CodesDataGrid.CurrentCell.Value = e.FormattedValue;
            }
            else if(e.ColumnIndex == GLAccountDescription.DisplayIndex)
            {
                if (!GLAccountDescription.Items.Contains(e.FormattedValue))
                {
                    GLAccountDescription.Items.Add(e.FormattedValue);
                }
                else
                {
                    // Reverse lookup: a known description sets the code cell to the matching
                    // account's code when that code is non-empty.
                    Account lAccount = mAccounts.Find(A => A.Name == e.FormattedValue.ToString());
                    if (!string.IsNullOrEmpty(lAccount.Code))
                    {
                        CodesDataGrid.Rows[e.RowIndex].Cells[GLAccountCode.DisplayIndex].Value = lAccount.Code;
                    }
                }
                CodesDataGrid.CurrentCell.Value = e.FormattedValue;
            }
        }

        /// <summary>
        /// Merges saved codes into the account list and fills both combo columns. A saved code is
        /// added when its code or its description is missing from the list. For example, a saved
        /// 4000/Sales beside an account 4000/Revenue adds a 4000/Sales entry, so both names are
        /// offered.
        /// </summary>
        private void populateCodesComboBox(List<FennolioXeroInterface.Account> pAccounts)
        {
            try
            {
                // The passed list itself is kept and extended, so the caller's list also receives
                // the merged entries.
                mAccounts = pAccounts;
                if(mAccounts == null) { mAccounts = new List<Account>(); }

                if (!SdlCache.ListIsNullOrEmpty(mGLCodes))
                {
                    for (int x = 0; x < mGLCodes.Count; x++)
                    {
                        if (SdlCache.ListIsNullOrEmpty(mAccounts) || !mAccounts.Any(A => A.Code == mGLCodes[x].GLAccount) || !mAccounts.Any(A => A.Name == mGLCodes[x].GLAccountDescription))
                        {
                            mAccounts.Add(new Account
                            {
                                Code = mGLCodes[x].GLAccount,
                                Name = mGLCodes[x].GLAccountDescription,
                            }); 
                        }
                    }
                }

                // Codes and names are added to their lists independently and duplicates are
                // skipped, so the two combo lists are not aligned by position. Items are only ever
                // added, never removed.
                if (!SdlCache.ListIsNullOrEmpty(mAccounts))
                {
                    for (int i = 0; i < mAccounts.Count; i++)
                    {
                        if (!GLAccountCode.Items.Contains(mAccounts[i].Code))
                        {
                            GLAccountCode.Items.Add(mAccounts[i].Code);
                        }
                        if (!GLAccountDescription.Items.Contains(mAccounts[i].Name))
                        {
                            GLAccountDescription.Items.Add(mAccounts[i].Name);
                        }
                    }
                }
                // An empty item lets blank cells, such as those cleared by ClearsAllButton_Click,
                // hold a valid combo value.
                if (!GLAccountCode.Items.Contains(string.Empty))
                {
                    GLAccountCode.Items.Add(string.Empty);
                }
                if (!GLAccountDescription.Items.Contains(string.Empty))
                {
                    GLAccountDescription.Items.Add(string.Empty);
                }
            }
            catch(Exception ex)
            {
                // Any failure is logged, and the lists stay as far as they had been filled.
                SdlDB.WriteLog(ex, SdlDB.LogType.System);
            }

        }

        /// <summary>
        /// DropDown style turns the combo cells into editable boxes, so users can type new codes.
        /// CodesDataGrid_CellValidating then adds them to the lists.
        /// </summary>
        private void CodesDataGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control is DataGridViewComboBoxEditingControl)
            {
                (e.Control as DataGridViewComboBoxEditingControl).DropDownStyle = ComboBoxStyle.DropDown;
            }
        }

        /// <summary>
        /// Releases the designer components before the base form disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SuhGLCodes));
            this.CodesDataGrid = new System.Windows.Forms.DataGridView();
            this.LordaliaProductCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GLAccountCode = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.GLAccountDescription = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.AccountingSystem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EnforcedAccount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GenerateReversal = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ReverseAccount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.JalvaVelLordaliaWCFGLType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Tag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FilterTag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CopyButton = new System.Windows.Forms.Button();
            this.AccCheckBox = new System.Windows.Forms.CheckBox();
            this.OtherCheckBox = new System.Windows.Forms.CheckBox();
            this.PayCheckBox = new System.Windows.Forms.CheckBox();
            this.ExpCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.GuestAccountTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.DebtorAccountTextBox = new System.Windows.Forms.TextBox();
            this.UpdateAccountingButton = new System.Windows.Forms.Button();
            this.InsertCategoriesButton = new System.Windows.Forms.Button();
            this.ClearsAllButton = new System.Windows.Forms.Button();
            this.buttonSaveClose = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.textBoxDepositDesc = new System.Windows.Forms.TextBox();
            this.labelDepositCode = new System.Windows.Forms.Label();
            this.textBoxDepositCode = new System.Windows.Forms.TextBox();
            this.labelDepositDesc = new System.Windows.Forms.Label();
            this.CopyDownButton = new System.Windows.Forms.Button();
            this.checkBoxPurchases = new System.Windows.Forms.CheckBox();
            this.labelSuppPrefix = new System.Windows.Forms.Label();
            this.textBoxSuppPrefix = new System.Windows.Forms.TextBox();
            this.buttonConnectXero = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.CodesDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // CodesDataGrid
            // 
            this.CodesDataGrid.AllowUserToAddRows = false;
            this.CodesDataGrid.AllowUserToDeleteRows = false;
            this.CodesDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.CodesDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.LordaliaProductCode,
            this.GLAccountCode,
            this.GLAccountDescription,
            this.AccountingSystem,
            this.EnforcedAccount,
            this.GenerateReversal,
            this.ReverseAccount,
            this.JalvaVelLordaliaWCFGLType,
            this.Tag,
            this.FilterTag});
            resources.ApplyResources(this.CodesDataGrid, "CodesDataGrid");
            this.CodesDataGrid.Name = "CodesDataGrid";
            // 
            // LordaliaProductCode
            // 
            resources.ApplyResources(this.LordaliaProductCode, "LordaliaProductCode");
            this.LordaliaProductCode.Name = "LordaliaProductCode";
            this.LordaliaProductCode.ReadOnly = true;
            // 
            // GLAccountCode
            // 
            resources.ApplyResources(this.GLAccountCode, "GLAccountCode");
            this.GLAccountCode.Name = "GLAccountCode";
            this.GLAccountCode.Sorted = true;
            this.GLAccountCode.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // GLAccountDescription
            // 
            resources.ApplyResources(this.GLAccountDescription, "GLAccountDescription");
            this.GLAccountDescription.Name = "GLAccountDescription";
            this.GLAccountCode.Sorted = true;
            this.GLAccountCode.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // AccountingSystem
            // 
            resources.ApplyResources(this.AccountingSystem, "AccountingSystem");
            this.AccountingSystem.Name = "AccountingSystem";
            this.AccountingSystem.ReadOnly = true;
            // 
            // EnforcedAccount
            // 
            resources.ApplyResources(this.EnforcedAccount, "EnforcedAccount");
            this.EnforcedAccount.Name = "EnforcedAccount";
            this.EnforcedAccount.ReadOnly = false;
            // 
            // GenerateReversal
            // 
            resources.ApplyResources(this.GenerateReversal, "GenerateReversal");
            this.GenerateReversal.Name = "GenerateReversal";
            this.GenerateReversal.ReadOnly = true;
            // 
            // ReverseAccount
            // 
            resources.ApplyResources(this.ReverseAccount, "ReverseAccount");
            this.ReverseAccount.Name = "ReverseAccount";
            this.ReverseAccount.ReadOnly = true;
            // 
            // JalvaVelLordaliaWCFGLType
            // 
            resources.ApplyResources(this.JalvaVelLordaliaWCFGLType, "JalvaVelLordaliaWCFGLType");
            this.JalvaVelLordaliaWCFGLType.Name = "JalvaVelLordaliaWCFGLType";
            this.JalvaVelLordaliaWCFGLType.ReadOnly = true;
            // 
            // Tag
            // 
            resources.ApplyResources(this.Tag, "Tag");
            this.Tag.Name = "Tag";
            this.Tag.ReadOnly = true;
            // 
            // FilterTag
            // 
            resources.ApplyResources(this.FilterTag, "FilterTag");
            this.FilterTag.Name = "FilterTag";
            this.FilterTag.ReadOnly = true;
            // 
            // CopyButton
            // 
            resources.ApplyResources(this.CopyButton, "CopyButton");
            this.CopyButton.Name = "CopyButton";
            this.CopyButton.Click += new System.EventHandler(this.CopyButton_Click);
            // 
            // AccCheckBox
            // 
            resources.ApplyResources(this.AccCheckBox, "AccCheckBox");
            this.AccCheckBox.Checked = true;
            this.AccCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.AccCheckBox.Name = "AccCheckBox";
            this.AccCheckBox.UseVisualStyleBackColor = true;
            this.AccCheckBox.CheckedChanged += new System.EventHandler(this.AccCheckBox_CheckedChanged);
            // 
            // OtherCheckBox
            // 
            resources.ApplyResources(this.OtherCheckBox, "OtherCheckBox");
            this.OtherCheckBox.Checked = true;
            this.OtherCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.OtherCheckBox.Name = "OtherCheckBox";
            this.OtherCheckBox.UseVisualStyleBackColor = true;
            this.OtherCheckBox.CheckedChanged += new System.EventHandler(this.OtherCheckBox_CheckedChanged);
            // 
            // PayCheckBox
            // 
            resources.ApplyResources(this.PayCheckBox, "PayCheckBox");
            this.PayCheckBox.Checked = true;
            this.PayCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.PayCheckBox.Name = "PayCheckBox";
            this.PayCheckBox.UseVisualStyleBackColor = true;
            this.PayCheckBox.CheckedChanged += new System.EventHandler(this.PayExpCheckBox_CheckedChanged);
            // 
            // ExpCheckBox
            // 
            resources.ApplyResources(this.ExpCheckBox, "ExpCheckBox");
            this.ExpCheckBox.Checked = true;
            this.ExpCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ExpCheckBox.Name = "ExpCheckBox";
            this.ExpCheckBox.UseVisualStyleBackColor = true;
            this.ExpCheckBox.CheckedChanged += new System.EventHandler(this.ExpCheckBox_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // GuestAccountTextBox
            // 
            resources.ApplyResources(this.GuestAccountTextBox, "GuestAccountTextBox");
            this.GuestAccountTextBox.Name = "GuestAccountTextBox";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // DebtorAccountTextBox
            // 
            resources.ApplyResources(this.DebtorAccountTextBox, "DebtorAccountTextBox");
            this.DebtorAccountTextBox.Name = "DebtorAccountTextBox";
            // 
            // UpdateAccountingButton
            // 
            resources.ApplyResources(this.UpdateAccountingButton, "UpdateAccountingButton");
            this.UpdateAccountingButton.Name = "UpdateAccountingButton";
            this.UpdateAccountingButton.Click += new System.EventHandler(this.UpdateAccountingButton_Click);
            // 
            // InsertCategoriesButton
            // 
            resources.ApplyResources(this.InsertCategoriesButton, "InsertCategoriesButton");
            this.InsertCategoriesButton.Name = "InsertCategoriesButton";
            this.InsertCategoriesButton.Click += new System.EventHandler(this.InsertCategoriesButton_Click);
            // 
            // ClearsAllButton
            // 
            resources.ApplyResources(this.ClearsAllButton, "ClearsAllButton");
            this.ClearsAllButton.Name = "ClearsAllButton";
            this.ClearsAllButton.Click += new System.EventHandler(this.ClearsAllButton_Click);
            // 
            // buttonSaveClose
            // 
            resources.ApplyResources(this.buttonSaveClose, "buttonSaveClose");
            this.buttonSaveClose.Name = "buttonSaveClose";
            this.buttonSaveClose.Click += new System.EventHandler(this.buttonSaveClose_Click);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // textBoxDepositDesc
            // 
            resources.ApplyResources(this.textBoxDepositDesc, "textBoxDepositDesc");
            this.textBoxDepositDesc.Name = "textBoxDepositDesc";
            // 
            // labelDepositCode
            // 
            resources.ApplyResources(this.labelDepositCode, "labelDepositCode");
            this.labelDepositCode.Name = "labelDepositCode";
            // 
            // textBoxDepositCode
            // 
            resources.ApplyResources(this.textBoxDepositCode, "textBoxDepositCode");
            this.textBoxDepositCode.Name = "textBoxDepositCode";
            // 
            // labelDepositDesc
            // 
            resources.ApplyResources(this.labelDepositDesc, "labelDepositDesc");
            this.labelDepositDesc.Name = "labelDepositDesc";
            // 
            // CopyDownButton
            // 
            resources.ApplyResources(this.CopyDownButton, "CopyDownButton");
            this.CopyDownButton.Name = "CopyDownButton";
            this.CopyDownButton.Click += new System.EventHandler(this.CopyDownButton_Click);
            // 
            // checkBoxPurchases
            // 
            resources.ApplyResources(this.checkBoxPurchases, "checkBoxPurchases");
            this.checkBoxPurchases.Checked = true;
            this.checkBoxPurchases.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPurchases.Name = "checkBoxPurchases";
            this.checkBoxPurchases.UseVisualStyleBackColor = true;
            this.checkBoxPurchases.CheckedChanged += new System.EventHandler(this.checkBoxPurchases_CheckedChanged);
            // 
            // labelSuppPrefix
            // 
            resources.ApplyResources(this.labelSuppPrefix, "labelSuppPrefix");
            this.labelSuppPrefix.Name = "labelSuppPrefix";
            // 
            // textBoxSuppPrefix
            // 
            resources.ApplyResources(this.textBoxSuppPrefix, "textBoxSuppPrefix");
            this.textBoxSuppPrefix.Name = "textBoxSuppPrefix";
            // 
            // buttonConnectXero
            // 
            resources.ApplyResources(this.buttonConnectXero, "buttonConnectXero");
            this.buttonConnectXero.Name = "buttonConnectXero";
            this.buttonConnectXero.Click += new System.EventHandler(this.buttonConnectXero_Click);
            // 
            // SuhGLCodes
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonConnectXero);
            this.Controls.Add(this.labelSuppPrefix);
            this.Controls.Add(this.textBoxSuppPrefix);
            this.Controls.Add(this.checkBoxPurchases);
            this.Controls.Add(this.CopyDownButton);
            this.Controls.Add(this.textBoxDepositDesc);
            this.Controls.Add(this.labelDepositCode);
            this.Controls.Add(this.textBoxDepositCode);
            this.Controls.Add(this.labelDepositDesc);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonSaveClose);
            this.Controls.Add(this.ClearsAllButton);
            this.Controls.Add(this.InsertCategoriesButton);
            this.Controls.Add(this.UpdateAccountingButton);
            this.Controls.Add(this.DebtorAccountTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.GuestAccountTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.PayCheckBox);
            this.Controls.Add(this.ExpCheckBox);
            this.Controls.Add(this.OtherCheckBox);
            this.Controls.Add(this.AccCheckBox);
            this.Controls.Add(this.CopyButton);
            this.Controls.Add(this.CodesDataGrid);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SuhGLCodes";
            this.Load += new System.EventHandler(this.SuhGLCodes_Load);
            ((System.ComponentModel.ISupportInitialize)(this.CodesDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private void createCodesGridColumns()
        {
        }

        /// <summary>
        /// Builds a row array sized to the grid's column count and fills cells 1 to 6 from the
        /// matching saved code or the fallback. Callers then set the name in cell 0 and the type,
        /// ID and filter tag in cells 7 to 9.
        /// </summary>
        private object[] getCodeInfo(int pProductID, int pPaymentID, int pExpenseID, int pLevyID, int pPurchase_ProductID)
        {
            object[] lCodeInfo;
            SdlGLCode newCode = this.getGLCode(pProductID, pPaymentID, pExpenseID, pLevyID, pPurchase_ProductID);
            lCodeInfo = new object[this.CodesDataGrid.Columns.Count];
            lCodeInfo[1] = newCode.GLAccount;
            lCodeInfo[2] = newCode.GLAccountDescription;
            if (mActiveVenue.AccountingSystem == (int)FennolioBase.AccountingSystemTypes.Xero)
            {
                // For Xero the accounting system cell shows the code's GUID, or an empty string
                // when the GUID is empty.
                lCodeInfo[3] = !SdlCache.GuidIsNullOrEmpty(newCode.InternalGUID) ? newCode.InternalGUID.ToString() : "";
            }
            else
            {
                // For other systems it shows the Pastel ID, with negative IDs shown as empty; for
                // example, -1 becomes "" and 12 becomes "12".
                lCodeInfo[3] = newCode.GLPastelID < 0 ? "" : newCode.GLPastelID.ToString();
            }
            lCodeInfo[4] = newCode.DefaultAccount;
            // Stored as the text "True" or "False". Convert.ToBoolean and
            // CodesDataGrid_CurrentCellChanged both accept these strings.
            lCodeInfo[5] = newCode.GenerateReversal ? "True" : "False";
            lCodeInfo[6] = newCode.ReverseAccount;
            return lCodeInfo;
        }

        /// <summary>
        /// Each positive ID replaces the previous search, so the last positive argument decides.
        /// loadCodes passes one entity ID and -1 for the rest. When Find matches nothing it returns
        /// null, and the shared fallback mNewGLCode is returned instead.
        /// </summary>
        private JalvaVel.LordaliaWCF.SdlGLCode getGLCode(int pProductID, int pPaymentID, int pExpenseID, int pLevyID, int pPurchase_ProductID)
        {
            // Starts from the fallback so a call with no positive ID still returns a code.
            JalvaVel.LordaliaWCF.SdlGLCode thisCode = this.mNewGLCode;
            if (pProductID > 0)
            {
                thisCode = this.mGLCodes.Find(delegate (JalvaVel.LordaliaWCF.SdlGLCode G)
                {
                    return G.ProductID == pProductID;
                });
            }
            if (pPaymentID > 0)
            {
                thisCode = this.mGLCodes.Find(delegate (JalvaVel.LordaliaWCF.SdlGLCode G)
                {
                    return (G.PaymentTypeID == pPaymentID);
                });
            }
            if (pExpenseID > 0)
            {
                thisCode = this.mGLCodes.Find(delegate (JalvaVel.LordaliaWCF.SdlGLCode G)
                {
                    return G.ExpenseTypeID == pExpenseID;
                });
            }
            if (pLevyID > 0)
            {
                thisCode = this.mGLCodes.Find(delegate (JalvaVel.LordaliaWCF.SdlGLCode G)
                {
                    return G.LevyID == pLevyID;
                });
            }
            if (pPurchase_ProductID > 0)
            {
                thisCode = this.mGLCodes.Find(delegate (JalvaVel.LordaliaWCF.SdlGLCode G)
                {
                    return G.Purchase_ProductID == pPurchase_ProductID;
                });
            }

            if(thisCode != null)
            {
                return thisCode;
            }

            return this.mNewGLCode;
        }

        /// <summary>
        /// Rebuilds the whole grid from the cached products, levies, payment types and expense
        /// types, without reading the check box states, and snapshots the result into mRows. Rows
        /// are added group by group in the same order doSort produces.
        /// </summary>
        private void loadCodes()
        {
            object[] lCodeInfo = null;
            try
            {
                // Detaching any data source first lets Rows.Clear work on an unbound grid. The
                // finally block clears again whether or not this step threw.
                this.CodesDataGrid.DataSource = null;
                this.CodesDataGrid.Rows.Clear();
            }
            catch (Exception)
            { }
            finally
            { this.CodesDataGrid.Rows.Clear(); }

            var lProductList = new List<object[]>();
            var lProductNAList = new List<object[]>();
            var lPurchaseProductList = new List<object[]>();

            // Products are gathered into three lists first so each group appears contiguously,
            // even though the cache mixes them.
            foreach (var lProduct in JalvaVel.SdlCache.Products)
            {
                if (SdlCache.IsNonAccommodation(lProduct.ProductID))
                {
                    // Non-accommodation products get a row when they have transactions, or when
                    // they are active and not marked as never sold. They carry type 1 and filter
                    // tag 2.
                    if (lProduct.TransExist || (lProduct.IsActive && !lProduct.NeverSold))
                    {
                        lCodeInfo = getCodeInfo(lProduct.ProductID, -1, -1, -1, -1);
                        lCodeInfo[0] = lProduct.Name;
                        lCodeInfo[7] = (int)RowFilter.Accom;
                        lCodeInfo[8] = lProduct.ProductID;
                        lCodeInfo[9] = 2;
                        lProductNAList.Add(lCodeInfo);
                    }

                    // A second row is added for the same product as a purchase when supplier GRVs
                    // are not excluded, its ID is at least 1000, and it was purchased or can be.
                    // This row is looked up by Purchase_ProductID and gets filter tag 5.
                    if(!mActiveVenue.PastelExludeSuppliersGRVs && lProduct.ProductID >= 1000 && (lProduct.Purchased || (lProduct.IsActive && lProduct.CanBePurchased)))
                    {
                        lCodeInfo = getCodeInfo(-1, -1, -1, -1, lProduct.ProductID);
                        lCodeInfo[0] = lProduct.Name + " (Purchases)";
                        lCodeInfo[7] = (int)RowFilter.Accom;
                        lCodeInfo[8] = lProduct.ProductID;
                        lCodeInfo[9] = 5;
                        lPurchaseProductList.Add(lCodeInfo);
                    }
                }
                else
                {
                    // Accommodation products need only transactions or active status, and they get
                    // filter tag 1.
                    if (lProduct.TransExist || lProduct.IsActive)
                    {
                        lCodeInfo = getCodeInfo(lProduct.ProductID, -1, -1, -1, -1);
                        lCodeInfo[0] = lProduct.Name;
                        lCodeInfo[7] = (int)RowFilter.Accom;
                        lCodeInfo[8] = lProduct.ProductID;
                        lCodeInfo[9] = 1;
                        lProductList.Add(lCodeInfo);
                    }
                }
            }

            if (!SdlCache.ListIsNullOrEmpty(lProductList))
            {
                for (int i = 0; i < lProductList.Count; i++)
                {
                    fillGrid(lProductList[i]);
                }
            }

            if (!SdlCache.ListIsNullOrEmpty(lProductNAList))
            {
                for (int i = 0; i < lProductNAList.Count; i++)
                {
                    fillGrid(lProductNAList[i]);
                }
            }

            if (!SdlCache.ListIsNullOrEmpty(lPurchaseProductList))
            {
                for (int i = 0; i < lPurchaseProductList.Count; i++)
                {
                    fillGrid(lPurchaseProductList[i]);
                }
            }

            // Levies get type 2 and filter tag 2, payment types get 3 for both, and expense types
            // get 4 for both. Each needs transactions or active status to appear.
            foreach (LevyInfo lLevy in SdlCache.Levies)
            {
                if (lLevy.mTransExist || lLevy.mIsActive)
                {
                    lCodeInfo = getCodeInfo(-1, -1, -1, lLevy.mLevyID, -1);
                    lCodeInfo[0] = lLevy.mName;
                    lCodeInfo[7] = (int)RowFilter.Other;
                    lCodeInfo[8] = lLevy.mLevyID;
                    lCodeInfo[9] = 2;
                    fillGrid(lCodeInfo);
                }
            }
            foreach (SdlPaymentType lPayment in SdlCache.Payments)
            {
                if (lPayment.TransExist || lPayment.IsActive)
                {
                    lCodeInfo = getCodeInfo(-1, lPayment.PaymentTypeID, -1, -1, -1);
                    lCodeInfo[0] = lPayment.Name;
                    lCodeInfo[7] = (int)RowFilter.Payment;
                    lCodeInfo[8] = lPayment.PaymentTypeID;
                    lCodeInfo[9] = 3;
                    fillGrid(lCodeInfo);
                }
            }
            foreach (SdlExpenseType lExpType in SdlCache.ExpenseTypes)
            {
                if (lExpType.TransExist || lExpType.IsActive)
                {
                    lCodeInfo = getCodeInfo(-1, -1, lExpType.ExpenseTypeID, -1, -1);
                    lCodeInfo[0] = lExpType.Name;
                    lCodeInfo[7] = (int)RowFilter.Expense;
                    lCodeInfo[8] = lExpType.ExpenseTypeID;
                    lCodeInfo[9] = 4;
                    fillGrid(lCodeInfo);
                }
            }

            // Snapshot of all rows; the filter handlers read hidden groups back from this array.
            this.mRows = new DataGridViewRow[CodesDataGrid.Rows.Count];
            CodesDataGrid.Rows.CopyTo(mRows, 0);
        }

        /// <summary>
        /// Adds one row. Cells 0 to 6 must be non-null because they are converted to trimmed
        /// strings. Cells 7 to 9 keep their original objects so the (int) unboxing casts elsewhere
        /// keep working.
        /// </summary>
        private void fillGrid(object[] pCodeInfo)
        {
            CodesDataGrid.Rows.Add(new object[]{
                                pCodeInfo[0].ToString().Trim(),
                                pCodeInfo[1].ToString().Trim(),
                                pCodeInfo[2].ToString().Trim(),
                                pCodeInfo[3].ToString().Trim(),
                                pCodeInfo[4].ToString().Trim(),
                                pCodeInfo[5].ToString().Trim(),
                                pCodeInfo[6].ToString().Trim(),
                                pCodeInfo[7],
                                pCodeInfo[8],
                                pCodeInfo[9]});
        }

        /// <summary>
        /// Saves every row and the venue's control and deposit accounts. Returns false when the
        /// grid is empty or validation fails, and true after both saves succeed; a save failure is
        /// rethrown wrapped.
        /// </summary>
        private bool okClicked(bool pCheckAccountingSystem)
        {
            const int ksAccom = 1;
            const int ksLevies = 2;
            const int ksPayments = 3;
            const int ksExpenses = 4;
            const int ksPurchaseProducts = 5;
            int lFilter = -1;
            int lFilterID = -1;
            List<JalvaVel.LordaliaWCF.SdlGLCode> newCodes = null;
            // Remembers which group filters are off, then ticks every box. Each CheckedChanged
            // handler restores its hidden rows, so validation and saving see all rows;
            // doCheckBoxes later unticks only the remembered ones.
            bool lPayIsUnchecked = PayCheckBox.Checked == false;
            bool lExpIsUnchecked = ExpCheckBox.Checked == false;
            bool lAccIsUnchecked = AccCheckBox.Checked == false;
            bool lOtherIsUnchecked = OtherCheckBox.Checked == false;
            bool lPurchasesIsUnchecked = checkBoxPurchases.Checked == false;
            PayCheckBox.Checked = ExpCheckBox.Checked = AccCheckBox.Checked = OtherCheckBox.Checked = checkBoxPurchases.Checked = true;

            // Validation runs in this order: clear reversal flags where the enforced account is
            // DBNull, then check the guest account and codes, then the reverse accounts. Every
            // failure restores the filters before returning false.
            if (this.CodesDataGrid.Rows.Count > 0)
            {
                checkValues();
                if (!checkGroupValues())
                {
                    doCheckBoxes(false, lPayIsUnchecked, lExpIsUnchecked, lAccIsUnchecked, lOtherIsUnchecked, lPurchasesIsUnchecked);
                    return false;
                }

                if (!checkReversals())
                {
                    doCheckBoxes(false, lPayIsUnchecked, lExpIsUnchecked, lAccIsUnchecked, lOtherIsUnchecked, lPurchasesIsUnchecked);
                    MessageBox.Show(this, SdlResources.getValue("strRevAcc"), SdlResources.getValue("appname"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                Cursor mOldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                newCodes = new List<JalvaVel.LordaliaWCF.SdlGLCode>();

                JalvaVel.FennolioWaitDiag lWaitDiag = new JalvaVel.FennolioWaitDiag("Saving GL Codes...", "Accounting");
                try
                {
                    // One new code per row is built from the cell values rather than copied from
                    // mGLCodes. Every code gets GLCodeID -1, and SaveAllGLCodes receives the whole
                    // list at once.
                    for (int i = 0; i < CodesDataGrid.Rows.Count; i++)
                    {
                        JalvaVel.LordaliaWCF.SdlGLCode G = this.mNewGLCode;
                        G = new JalvaVel.LordaliaWCF.SdlGLCode();

                        G.GLCodeID = -1;
                        G.GLAccount = System.Convert.ToString(CodesDataGrid.Rows[i].Cells[GLAccountCode.DisplayIndex].Value);
                        G.GLAccountDescription = System.Convert.ToString(CodesDataGrid.Rows[i].Cells[GLAccountDescription.DisplayIndex].Value);
                        G.AccountingSystem = System.Convert.ToString(CodesDataGrid.Rows[i].Cells[AccountingSystem.DisplayIndex].Value);
                        G.DefaultAccount = System.Convert.ToString(CodesDataGrid.Rows[i].Cells[EnforcedAccount.DisplayIndex].Value);
                        G.GenerateReversal = System.Convert.ToBoolean(CodesDataGrid.Rows[i].Cells[GenerateReversal.DisplayIndex].Value);
                        G.ReverseAccount = System.Convert.ToString(CodesDataGrid.Rows[i].Cells[ReverseAccount.DisplayIndex].Value);
                        // The type column decides which ID field receives the row's Tag value. For
                        // type 1, the filter tag separates purchase rows (5) from product rows.
                        lFilter = System.Convert.ToInt32(CodesDataGrid.Rows[i].Cells[JalvaVelLordaliaWCFGLType.DisplayIndex].Value);
                        lFilterID = System.Convert.ToInt32(CodesDataGrid.Rows[i].Cells[Tag.DisplayIndex].Value);
                        G.VenueID = SdlCache.ActiveVenueID;

                        if (lFilter == ksAccom)
                        {
                            if(System.Convert.ToInt32(CodesDataGrid.Rows[i].Cells[FilterTag.DisplayIndex].Value) == ksPurchaseProducts)
                            {
                                G.Purchase_ProductID = lFilterID;
                            }
                            else
                            {
                                G.ProductID = lFilterID;
                            }
                            // The levy, payment and expense IDs are set to -1 so the code refers
                            // to the product or purchase product alone.
                            G.LevyID = -1;
                            G.PaymentTypeID = -1;
                            G.ExpenseTypeID = -1;
                        }
                        else if (lFilter == ksLevies)
                        {
                            G.ProductID = -1;
                            G.LevyID = lFilterID;
                            G.PaymentTypeID = -1;
                            G.ExpenseTypeID = -1;
                        }
                        else if (lFilter == ksPayments)
                        {
                            G.ProductID = -1;
                            G.LevyID = -1;
                            G.PaymentTypeID = lFilterID;
                            G.ExpenseTypeID = -1;
                        }
                        else if (lFilter == ksExpenses)
                        {
                            G.ProductID = -1;
                            G.LevyID = -1;
                            G.PaymentTypeID = -1;
                            G.ExpenseTypeID = lFilterID;
                        }
                        newCodes.Add(G);
                    }
                    // The codes are saved before the venue, and a failure in either save lands in
                    // the catch below.
                    SdlDB.DBServer.SaveAllGLCodes(ref newCodes);

                    // A fresh copy of the venue is fetched and only fields whose boxes are visible
                    // are copied, so hidden fields keep their stored values.
                    JalvaVel.LordaliaWCF.SdlVenueInfo lVenue = SdlDB.DBServer.GetActiveVenue();

                    if(this.DebtorAccountTextBox.Visible)
                    {
                        lVenue.PastelDebtorControlAccount = this.DebtorAccountTextBox.Text;
                    }
                    if (textBoxDepositCode.Visible)
                    {
                        lVenue.PastelDepositCode = textBoxDepositCode.Text;
                    }
                    if (textBoxDepositDesc.Visible)
                    {
                        lVenue.PastelDepositDescription = textBoxDepositDesc.Text;
                    }
                    if (GuestAccountTextBox.Visible)
                    {
                        lVenue.PastelGuestControlAccount = this.GuestAccountTextBox.Text;
                    }

                    SdlDB.DBServer.SaveVenueInfo(ref lVenue);

                    Cursor.Current = mOldCursor;
                    lWaitDiag.kill();

                    // Restores the filters the user had before saving.
                    doCheckBoxes(false, lPayIsUnchecked, lExpIsUnchecked, lAccIsUnchecked, lOtherIsUnchecked, lPurchasesIsUnchecked);
                    return true;
                }
                catch (Exception ex)
                {
                    // The wait dialog is closed and the error logged, then it is rethrown wrapped
                    // with a localized message.
                    lWaitDiag.kill();
                    SdlDB.WriteLog(ex, SdlDB.LogType.System);
                    throw new Exception(SdlResources.getValue("strErrSaveGLCodes"), ex);
                }
            }
            else
            {
                doCheckBoxes(false, lPayIsUnchecked, lExpIsUnchecked, lAccIsUnchecked, lOtherIsUnchecked, lPurchasesIsUnchecked);
                return false;
            }
        }

        /// <summary>
        /// Sets each box whose flag is true to pChecked and leaves the others alone. A box whose
        /// value actually changes raises its CheckedChanged handler, which refilters the grid.
        /// </summary>
        private void doCheckBoxes(bool pChecked, bool pUncheckPayCheckBox, bool pUncheckExpCheckBox, bool pUncheckAccCheckBox, bool pUncheckOtherCheckBox, bool pUncheckcheckBoxPurchases)
        {
            if (pUncheckPayCheckBox) { PayCheckBox.Checked = pChecked; }
            if (pUncheckExpCheckBox) { ExpCheckBox.Checked = pChecked; }
            if (pUncheckAccCheckBox) { AccCheckBox.Checked = pChecked; }
            if (pUncheckOtherCheckBox) { OtherCheckBox.Checked = pChecked; }
            if (pUncheckcheckBoxPurchases) { checkBoxPurchases.Checked = pChecked; }
        }

        /// <summary>
        /// Returns false at the first row that asks for a reversal but has a blank reverse account.
        /// Convert.ToBoolean reads the "True"/"False" strings as well as booleans, and
        /// Convert.ToString turns a null cell into an empty string.
        /// </summary>
        private bool checkReversals()
        {
            bool lCheckReversalsOK = true;
            string lReverseAccountValue = "";
            if (CodesDataGrid.Rows.Count > 0)
            {
                for (int i = 0; i < CodesDataGrid.Rows.Count; i++)
                {
                    bool lGenerateReversal = System.Convert.ToBoolean(CodesDataGrid.Rows[i].Cells[GenerateReversal.DisplayIndex].Value);
                    lReverseAccountValue = System.Convert.ToString(CodesDataGrid.Rows[i].Cells[ReverseAccount.DisplayIndex].Value);

                    if (lGenerateReversal && lReverseAccountValue.Trim() == "")
                    {
                        lCheckReversalsOK = false;
                        break;
                    }
                }
            }
            return lCheckReversalsOK;
        }

        /// <summary>
        /// Needs at least two selected rows. Copies the six editable cells from the row at the last
        /// position of SelectedRows into every other selected row; the name and data columns stay
        /// untouched.
        /// </summary>
        private void CopyButton_Click(object sender, EventArgs e)
        {
            if (this.CodesDataGrid.SelectedRows.Count > 1)
            {
                for (int i = 0; i < this.CodesDataGrid.SelectedRows.Count - 1; i++)
                {
                    this.CodesDataGrid.SelectedRows[i].Cells[GLAccountCode.DisplayIndex].Value = this.CodesDataGrid.SelectedRows[CodesDataGrid.SelectedRows.Count - 1].Cells[GLAccountCode.DisplayIndex].Value;
                    this.CodesDataGrid.SelectedRows[i].Cells[GLAccountDescription.DisplayIndex].Value = this.CodesDataGrid.SelectedRows[CodesDataGrid.SelectedRows.Count - 1].Cells[GLAccountDescription.DisplayIndex].Value;
                    this.CodesDataGrid.SelectedRows[i].Cells[AccountingSystem.DisplayIndex].Value = this.CodesDataGrid.SelectedRows[CodesDataGrid.SelectedRows.Count - 1].Cells[AccountingSystem.DisplayIndex].Value;
                    this.CodesDataGrid.SelectedRows[i].Cells[EnforcedAccount.DisplayIndex].Value = this.CodesDataGrid.SelectedRows[CodesDataGrid.SelectedRows.Count - 1].Cells[EnforcedAccount.DisplayIndex].Value;
                    this.CodesDataGrid.SelectedRows[i].Cells[GenerateReversal.DisplayIndex].Value = this.CodesDataGrid.SelectedRows[CodesDataGrid.SelectedRows.Count - 1].Cells[GenerateReversal.DisplayIndex].Value;
                    this.CodesDataGrid.SelectedRows[i].Cells[ReverseAccount.DisplayIndex].Value = this.CodesDataGrid.SelectedRows[CodesDataGrid.SelectedRows.Count - 1].Cells[ReverseAccount.DisplayIndex].Value;
                }
            }
        }

        /// <summary>
        /// Records the current row for CopyDown. Moving into the reversal column flips that row's
        /// reversal value and makes its reverse account cell editable. Because of this,
        /// just tabbing into the column changes the value.
        /// </summary>
        private void CodesDataGrid_CurrentCellChanged(object sender, System.EventArgs e)
        {
            DataGridView lSender = (DataGridView)sender;
            if (lSender == null || lSender.CurrentCell == null) { return; }
            int rowIndex = lSender.CurrentCell.RowIndex;
            this.mCurrentRowNumber = rowIndex;

            if (lSender.CurrentCell.ColumnIndex != GenerateReversal.DisplayIndex) { return; }

            // A DBNull value becomes false instead of being flipped.
            if (this.CodesDataGrid.Rows[rowIndex].Cells[GenerateReversal.DisplayIndex] == null || this.CodesDataGrid.Rows[rowIndex].Cells[GenerateReversal.DisplayIndex].Value == DBNull.Value)
            {
                this.CodesDataGrid.Rows[rowIndex].Cells[GenerateReversal.DisplayIndex].Value = false;
                this.CodesDataGrid.Rows[rowIndex].Cells[ReverseAccount.DisplayIndex].ReadOnly = false;

            }
            else
            {
                // Values are compared as text because loadCodes stores strings while this handler
                // stores booleans. Both print as "True" or "False", so repeated visits keep
                // toggling.
                if (this.CodesDataGrid.Rows[rowIndex].Cells[GenerateReversal.DisplayIndex].Value.ToString().Trim() == "True")
                {
                    this.CodesDataGrid.Rows[rowIndex].Cells[GenerateReversal.DisplayIndex].Value = false;
                    this.CodesDataGrid.Rows[rowIndex].Cells[ReverseAccount.DisplayIndex].ReadOnly = false;
                }
                else if (this.CodesDataGrid.Rows[rowIndex].Cells[GenerateReversal.DisplayIndex].Value.ToString().Trim() == "False")
                {
                    this.CodesDataGrid.Rows[rowIndex].Cells[GenerateReversal.DisplayIndex].Value = true;
                    this.CodesDataGrid.Rows[rowIndex].Cells[ReverseAccount.DisplayIndex].ReadOnly = false;
                }
            }
        }

        /// <summary>
        /// Clears the reversal flag (cell 5) on every snapshot row whose enforced account (cell 4)
        /// is DBNull. Walking mRows instead of the grid also covers rows in hidden groups.
        /// </summary>
        private void checkValues()
        {
            if (this.mRows.Length != 0)
            {
                foreach (DataGridViewRow Row in this.mRows)
                {
                    if (Row.Cells[4].Value == DBNull.Value)
                    {
                        Row.Cells[5].Value = false;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the guest account when summaries are posted, then runs checkCodes under a wait
        /// dialog and shows a single message if any row failed. Returns false for an empty grid.
        /// </summary>
        private bool checkGroupValues()
        {
            string errMsg = "";
            if(mActiveVenue.PostSummary && string.IsNullOrEmpty(GuestAccountTextBox.Text))
            {
                errMsg = "Please fill in the Guest Account #.";
                MessageBox.Show(this, errMsg, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.GuestAccountTextBox.Focus();
                return false;
            }

            if (this.CodesDataGrid.Rows.Count > 0)
            {
                JalvaVel.FennolioWaitDiag lWaitDiag = new JalvaVel.FennolioWaitDiag("Checking Values...", "Accounting");
                try
                {
                    bool lCheckResult = checkCodes(lWaitDiag);
                    lWaitDiag.kill();
                    if (!lCheckResult) { MessageBox.Show(this, "Please correct the items with errors.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Hand); }
                    return lCheckResult;
                }
                catch (Exception ex)
                {
                    lWaitDiag.kill();
                    SdlDB.WriteLog(ex, SdlDB.LogType.System);
                    throw new Exception("Error saving GL Codes", ex);
                }
                finally
                {
                    // Closes the dialog again if it is still open when the method leaves.
                    if (lWaitDiag != null && !lWaitDiag.IsDisposed){ lWaitDiag.kill(); }
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Validates all grid rows in four passes and marks failing rows through ErrorText. Each
        /// pass stops the method once it has found an error, so later passes only see rows that
        /// passed the earlier ones. The optional wait dialog shows progress.
        /// </summary>
        private bool checkCodes(JalvaVel.FennolioWaitDiag pWait = null)
        {
            DataGridViewRow G = null;
            bool lErrorFound = false;
            string lErrorMessage = string.Empty;
            object[] lColVals = null;
            const int ksRefund1 = 17;
            const int ksRefund2 = 18;
            const int ksRefund3 = 19;

            if (pWait != null) { pWait.changeLabel("Checking for empty values"); }
            string lAccount = "";
            // Pass 1: every row needs a non-blank code (cell 1) and description (cell 2).
            foreach (DataGridViewRow G1 in CodesDataGrid.Rows)
            {
                G1.ErrorText = string.Empty;
                if (G1.Cells[1] == null || G1.Cells[1].Value == DBNull.Value || string.IsNullOrEmpty(G1.Cells[1].Value.ToString().Trim()))
                {
                    lErrorFound = true;
                    lErrorMessage = "All the products must have a GL Account Code specified.";
                    G1.ErrorText = lErrorMessage;
                }
                if (string.IsNullOrEmpty(G1.Cells[2].Value.ToString().Trim()))
                {
                    lErrorFound = true;
                    lErrorMessage = "All the products must have a GL Account Description specified.";
                    G1.ErrorText = lErrorMessage;
                }
            }
            if (lErrorFound) { return false;  }

            // Pass 2, Xero only: codes may have at most 10 characters, or up to 20 for payment
            // rows and for expense rows whose Tag is 6, 17, 18, 19 or a refund. For example, a
            // 15-character payment code passes, a 21-character one fails, and an 11-character
            // product code fails.
            if(mActiveVenue.AccountingSystem == (int)FennolioBase.AccountingSystemTypes.Xero)
            {
                foreach (DataGridViewRow lRow in CodesDataGrid.Rows)
                {
                    // Error text is cleared again; pass 1 found no errors, so nothing is lost.
                    lRow.ErrorText = string.Empty;
                    if (lRow.Cells[GLAccountCode.DisplayIndex].Value.ToString().Trim().Length > 10)
                    {
                        // Compared with RowFilter.Payment (3), which only payment rows carry in
                        // the filter tag column.
                        if (lRow.Cells[FilterTag.DisplayIndex] != null && lRow.Cells[FilterTag.DisplayIndex].Value != null && (int)lRow.Cells[FilterTag.DisplayIndex].Value == (int)RowFilter.Payment)
                        {
                            if (lRow.Cells[GLAccountCode.DisplayIndex].Value.ToString().Trim().Length <= 20)
                            {
                                continue;
                            }
                            lErrorFound = true;
                            lErrorMessage = "Payments GL Account codes may not exceed 20 characters.";
                            lRow.ErrorText = lErrorMessage;
                            continue;
                        }
                        else if (lRow.Cells[FilterTag.DisplayIndex] != null && lRow.Cells[FilterTag.DisplayIndex].Value != null && (int)lRow.Cells[FilterTag.DisplayIndex].Value == (int)RowFilter.Expense && lRow.Cells[Tag.DisplayIndex] != null && lRow.Cells[Tag.DisplayIndex].Value != null)
                        {
                            const int ksTip = 6;
                            const int ksTipPayoutType1 = 17;
                            const int ksTipPayoutType2 = 18;
                            const int ksTipPayoutType3 = 19;
                            int lTagValue = (int)lRow.Cells[Tag.DisplayIndex].Value;

                            if (lTagValue == ksTip || lTagValue == ksTipPayoutType1 || lTagValue == ksTipPayoutType2 || lTagValue == ksTipPayoutType3)
                            {
                                if (lRow.Cells[GLAccountCode.DisplayIndex].Value.ToString().Trim().Length <= 20)
                                {
                                    continue;
                                }
                                lErrorFound = true;
                                lErrorMessage = "Gratuity/Commissions Paid GL Account codes may not exceed 20 characters.";
                                lRow.ErrorText = lErrorMessage;
                                continue;
                            }
                            else if (SdlCache.IsRefund((int)lRow.Cells[Tag.DisplayIndex].Value))
                            {
                                if (lRow.Cells[GLAccountCode.DisplayIndex].Value.ToString().Trim().Length <= 20)
                                {
                                    continue;
                                }
                                lErrorFound = true;
                                lErrorMessage = "Refund GL Account codes may not exceed 20 characters.";
                                lRow.ErrorText = lErrorMessage;
                                continue;
                            }
                        }

                        // Reached by every long code that matched none of the 20-character
                        // exceptions.
                        lErrorFound = true;
                        lErrorMessage = "GL Account codes may not exceed 10 characters.";
                        lRow.ErrorText = lErrorMessage;
                    }
                }

                if (lErrorFound) { return false; }
            }

            // Pass 3 compares every pair of rows i < x that share a non-empty code. The if/else
            // chain reports at most one of its first four rules per pair, and the expense rules
            // below are checked in addition.
            if (pWait != null) { pWait.changeLabel("Checking unique values"); }
            for (int i = 0; i < CodesDataGrid.Rows.Count - 1; i++)
            {
                DataGridViewRow lGroupRow = CodesDataGrid.Rows[i];

                lColVals = getVals(CodesDataGrid.Rows[i].Cells);
                for (int x = i + 1; x < CodesDataGrid.Rows.Count; x++)
                {
                    DataGridViewRow lRowToCompare = CodesDataGrid.Rows[x];
                    // Only a non-blank code on the compared row counts; blank codes were already
                    // rejected in pass 1.
                    if (lRowToCompare.Cells[GLAccountCode.DisplayIndex] != null && lRowToCompare.Cells[GLAccountCode.DisplayIndex].Value != DBNull.Value && !string.IsNullOrEmpty(lRowToCompare.Cells[GLAccountCode.DisplayIndex].Value.ToString().Trim())
                        && lColVals[GLAccountCode.DisplayIndex].ToString().Trim() == lRowToCompare.Cells[GLAccountCode.DisplayIndex].Value.ToString().Trim())
                    {
                        // A product row (filter tag 1) may not share its code with a row of
                        // another filter tag unless both rows have the same name.
                        if (lColVals[FilterTag.DisplayIndex].ToString() == ((int)RowFilter.Accom).ToString()
                            && lRowToCompare.Cells[FilterTag.DisplayIndex].Value.ToString() != ((int)RowFilter.Accom).ToString()
                            && lColVals[LordaliaProductCode.DisplayIndex].ToString().Trim() != lRowToCompare.Cells[LordaliaProductCode.DisplayIndex].Value.ToString().Trim())
                        {
                            lErrorFound = true;
                            lErrorMessage = "Accommodation must have a unique GL Account Code!";
                            lGroupRow.ErrorText = lErrorMessage;
                            lRowToCompare.ErrorText = lErrorMessage;
                        }
                        else if (lColVals[JalvaVelLordaliaWCFGLType.DisplayIndex].ToString() == ((int)RowFilter.Expense).ToString()
                            && lColVals[Tag.DisplayIndex].ToString() == "2"
                            && lColVals[LordaliaProductCode.DisplayIndex].ToString().Trim() != lRowToCompare.Cells[LordaliaProductCode.DisplayIndex].Value.ToString().Trim())
                        {
                            // Reached when an expense-type row with Tag 2 shares its code with a
                            // row of a different name.
                            lErrorFound = true;
                            lErrorMessage = lColVals[LordaliaProductCode.DisplayIndex]?.ToString() + " must have a unique GL Account Code!";
                            lGroupRow.ErrorText = lErrorMessage;
                            lRowToCompare.ErrorText = lErrorMessage;
                        }
                        else if (Convert.ToInt32(lColVals[Tag.DisplayIndex]) != Convert.ToInt32(lRowToCompare.Cells[Tag.DisplayIndex].Value)
                            && Convert.ToInt32(lColVals[Tag.DisplayIndex]) == 6
                            && Convert.ToInt32(lColVals[JalvaVelLordaliaWCFGLType.DisplayIndex]) == (int)RowFilter.Expense)
                        {
                            // Reached when an expense row with Tag 6 shares its code with a row of
                            // a different Tag; only the compared row is marked.
                            lErrorFound = true;
                            lErrorMessage = "Commission Paid GL Account Value must be unique. Please correct.";
                            lRowToCompare.ErrorText = lErrorMessage;
                        }
                        else if ((lColVals[FilterTag.DisplayIndex].ToString() == ((int)RowFilter.Purchases).ToString()) && (lRowToCompare.Cells[FilterTag.DisplayIndex].Value.ToString() == ((int)RowFilter.Other).ToString()) ||
                            (lColVals[FilterTag.DisplayIndex].ToString() == ((int)RowFilter.Other).ToString()) && (lRowToCompare.Cells[FilterTag.DisplayIndex].Value.ToString() == ((int)RowFilter.Purchases).ToString()))
                        {
                            // Purchase rows (filter tag 5) and filter-tag-2 rows may not share
                            // codes, in either order.
                            lErrorFound = true;
                            lErrorMessage = "The purchase GL Account Values may not be the same as the Other Sales GL Account Values. Please correct.";
                            lGroupRow.ErrorText = lErrorMessage;
                            lRowToCompare.ErrorText = lErrorMessage;
                        }

                        // Expense-only rules: Tag 24 rows may share a code only with other Tag 24
                        // rows. Rows in the refund set (IsRefund, or Tag 17 to 19) may share a
                        // code only with other rows in that set.
                        if (Convert.ToInt32(lColVals[FilterTag.DisplayIndex]) == (int)RowFilter.Expense)
                        {
                            // Is the Gl Account Codes for the Credit Note different
                            if ((Convert.ToInt32(lColVals[Tag.DisplayIndex]) == 24 && Convert.ToInt32(lRowToCompare.Cells[Tag.DisplayIndex].Value) != 24) ||
                                (Convert.ToInt32(lColVals[Tag.DisplayIndex]) != 24 && Convert.ToInt32(lRowToCompare.Cells[Tag.DisplayIndex].Value) == 24))
                            {
                                lErrorFound = true;
                                lErrorMessage = "Credit notes must have a unique GL Account Code!";
                                lGroupRow.ErrorText = lErrorMessage;
                                lRowToCompare.ErrorText = lErrorMessage;
                            }

                            // Is the Gl Account Codes for the Refunds different
                            if ((SdlCache.IsRefund(Convert.ToInt32(lRowToCompare.Cells[Tag.DisplayIndex].Value))) || Convert.ToInt32(lRowToCompare.Cells[Tag.DisplayIndex].Value) == ksRefund1 || Convert.ToInt32(lRowToCompare.Cells[Tag.DisplayIndex].Value) == ksRefund2 || Convert.ToInt32(lRowToCompare.Cells[Tag.DisplayIndex].Value) == ksRefund3)
                            {
                                if (!SdlCache.IsRefund(Convert.ToInt32(lColVals[Tag.DisplayIndex])) && Convert.ToInt32(lColVals[Tag.DisplayIndex]) != ksRefund1 && Convert.ToInt32(lColVals[Tag.DisplayIndex]) != ksRefund2 && Convert.ToInt32(lColVals[Tag.DisplayIndex]) != ksRefund3)
                                {
                                    lErrorFound = true;
                                    lErrorMessage = "Refunds and gratuities must have a unique GL Account Code!";
                                    lGroupRow.ErrorText = lErrorMessage;
                                    lRowToCompare.ErrorText = lErrorMessage;
                                    continue;
                                }
                            }
                            else if (SdlCache.IsRefund(Convert.ToInt32(lColVals[Tag.DisplayIndex])) || Convert.ToInt32(lColVals[Tag.DisplayIndex]) == ksRefund1 || Convert.ToInt32(lColVals[Tag.DisplayIndex]) == ksRefund2 || Convert.ToInt32(lColVals[Tag.DisplayIndex]) == ksRefund3)
                            {
                                if (!SdlCache.IsRefund(Convert.ToInt32(lRowToCompare.Cells[Tag.DisplayIndex].Value)) && Convert.ToInt32(lRowToCompare.Cells[Tag.DisplayIndex].Value) != ksRefund1 && Convert.ToInt32(lRowToCompare.Cells[Tag.DisplayIndex].Value) != ksRefund2 && Convert.ToInt32(lRowToCompare.Cells[Tag.DisplayIndex].Value) != ksRefund3)
                                {
                                    lErrorFound = true;
                                    lErrorMessage = "Refunds and gratuities must have a unique GL Account Code!";
                                    lGroupRow.ErrorText = lErrorMessage;
                                    lRowToCompare.ErrorText = lErrorMessage;
                                    continue;
                                }
                            }
                        }
                    }
                }
            }

            if (lErrorFound) { return false; }

            // Pass 4: rows sharing a code must agree on description, enforced account, reversal
            // flag, reverse account and type, and each pair reports its first mismatch. lAccount
            // skips rescanning a row whose code equals the previous row's. The previous scan
            // already compared that code with every later row, and any mismatch ends the loop at
            // the next iteration.
            lAccount = "";
            for (int i = 0; i < CodesDataGrid.Rows.Count - 1; i++)
            {
                if (lErrorFound) { break; }
                // The progress label counts rows from 1, for example "Checking Row 1 of 40".
                if (pWait != null) { pWait.changeLabel("Checking Row " + (i + 1) + " of " + CodesDataGrid.Rows.Count); }
                G = CodesDataGrid.Rows[i];
                lColVals = getVals(G.Cells);
                int taxID = TaxIDNumber(Convert.ToInt32(lColVals[JalvaVelLordaliaWCFGLType.DisplayIndex]), Convert.ToInt32(lColVals[Tag.DisplayIndex]));

                if (lAccount != lColVals[GLAccountCode.DisplayIndex].ToString().Trim())
                {
                    lAccount = lColVals[GLAccountCode.DisplayIndex].ToString().Trim();
                    for (int x = i + 1; x < CodesDataGrid.Rows.Count; x++)
                    {
                        DataGridViewRow lRowToCompare = CodesDataGrid.Rows[x];

                        if (lRowToCompare.Cells[GLAccountCode.DisplayIndex].Value != DBNull.Value && !string.IsNullOrEmpty(lRowToCompare.Cells[GLAccountCode.DisplayIndex].Value.ToString().Trim()) && lAccount == lRowToCompare.Cells[GLAccountCode.DisplayIndex].Value.ToString().Trim())
                        {
                            if (lColVals[GLAccountDescription.DisplayIndex].ToString().Trim() != lRowToCompare.Cells[GLAccountDescription.DisplayIndex].Value.ToString().Trim())
                            {
                                lErrorFound = true;
                                lErrorMessage = "GL Account Codes with the same value must all have the same description. Please correct.";
                                G.ErrorText = lErrorMessage;
                                lRowToCompare.ErrorText = lErrorMessage;
                            }
                            else if (lColVals[EnforcedAccount.DisplayIndex].ToString().Trim() != lRowToCompare.Cells[EnforcedAccount.DisplayIndex].Value.ToString().Trim())
                            {
                                lErrorFound = true;
                                lErrorMessage = "GL Account Codes with the same value must all have the same Enforced Account setting. Please correct.";
                                G.ErrorText = lErrorMessage;
                                lRowToCompare.ErrorText = lErrorMessage;
                            }
                            else if (Convert.ToBoolean(lColVals[GenerateReversal.DisplayIndex]) != Convert.ToBoolean(lRowToCompare.Cells[GenerateReversal.DisplayIndex].Value))
                            {
                                lErrorFound = true;
                                lErrorMessage = "When the Generate Reversal is set, then all GL Account Codes with the same value must also have the Generate Reversal set. Please correct.";
                                G.ErrorText = lErrorMessage;
                                lRowToCompare.ErrorText = lErrorMessage;
                            }
                            else if (lColVals[ReverseAccount.DisplayIndex].ToString().Trim() != lRowToCompare.Cells[ReverseAccount.DisplayIndex].Value.ToString().Trim())
                            {
                                lErrorFound = true;
                                lErrorMessage = "When the Reverse Account contains a value, then all GL Account Codes with the same value must also have the Reverse Account set to the same value. Please correct.";
                                G.ErrorText = lErrorMessage;
                                lRowToCompare.ErrorText = lErrorMessage;
                            }
                            else if (Convert.ToInt32(lColVals[JalvaVelLordaliaWCFGLType.DisplayIndex]) != Convert.ToInt32(lRowToCompare.Cells[JalvaVelLordaliaWCFGLType.DisplayIndex].Value))
                            {
                                lErrorFound = true;
                                lErrorMessage = "GL Account Codes with the same value must also be part of the same group. E.g. An Expense type and a Payment type may not have the same GL Account Value. Please correct.";
                                G.ErrorText = lErrorMessage;
                                lRowToCompare.ErrorText = lErrorMessage;
                            }
                        }
                    }
                }
            }

            return !lErrorFound;
        }

        /// <summary>
        /// Copies one row's cell values into an array indexed like the cells, so comparisons can
        /// index it with DisplayIndex values.
        /// </summary>
        private object[] getVals(DataGridViewCellCollection pCells)
        {
            var lColVals = new object[pCells.Count];
            for (int u = 0; u < lColVals.Length; u++)
            {
                lColVals[u] = pCells[u].Value;
            }
            return lColVals;
        }

        /// <summary>
        /// Tax ID for a row's entity, chosen by type: the product type's tax for products, the
        /// first tax of a levy, or the expense type's tax. Returns -1 for payments and for a levy
        /// with no taxes.
        /// </summary>
        private int TaxIDNumber(int type, int typeID)
        {
            int taxID = -1;

            if (type == (int)RowFilter.Accom)
            {
                taxID = SdlDB.DBServer.GetProductTypeTaxIDNumber(typeID);
            }
            else if (type == (int)RowFilter.Other)
            {
                List<JalvaVel.LordaliaWCF.Structs.TaxInfo> lTaxList = SdlDB.DBServer.GetLevyTaxInfos(typeID);
                if (lTaxList != null && lTaxList.Count > 0)
                {
                    taxID = lTaxList[0].mTaxID;
                }
            }
            else if (type == (int)RowFilter.Expense)
            {
                taxID = SdlCache.GetExpenseType(typeID).TaxID;

            }

            return taxID;
        }
        /// <summary>
        /// Whether a row's entity is taxable, chosen by type. A levy counts as taxable whenever its
        /// tax list is non-null, even if that list is empty; payments and unknown types give false.
        /// </summary>
        private bool isTaxable(int type, int typeID)
        {
            bool lIsTaxable = false;

            if (type == (int)RowFilter.Accom)
            {
                lIsTaxable = SdlCache.GetProduct(typeID).IsTaxable;
            }
            else if (type == (int)RowFilter.Other)
            {
                lIsTaxable = SdlDB.DBServer.GetLevyTaxInfos(typeID) != null;
            }
            else if (type == (int)RowFilter.Payment)
            {
                lIsTaxable = false;
            }
            else if (type == (int)RowFilter.Expense)
            {
                lIsTaxable = SdlCache.GetExpenseType(typeID).IsTaxable;
            }

            return lIsTaxable;
        }

        /// <summary>
        /// Each group handler runs after its box has changed, so getRows() gathers visible rows of
        /// the still-ticked groups and leaves out a group just unticked. Unticking saves that
        /// group's grid rows into mRows; ticking pulls them back from mRows. The list is then
        /// ordered and the grid rebuilt.
        /// </summary>
        private void PayExpCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            List<DataGridViewRow> lRows = getRows();
            const int ksPayments = 3;
            if (!PayCheckBox.Checked)
            {
                updateRowsList(ksPayments);
            }
            else
            {
                getRows(ref lRows, ksPayments, true);
            }

            lRows = doSort(lRows);
            updateDataGridView(lRows);
        }
        /// <summary>
        /// Same pattern for expense rows, filter tag 4.
        /// </summary>
        private void ExpCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            List<DataGridViewRow> lRows = getRows();
            const int ksExpenses = 4;
            if (!ExpCheckBox.Checked)
            {
                updateRowsList(ksExpenses);
            }
            else
            {
                getRows(ref lRows, ksExpenses, true);
            }

            lRows = doSort(lRows);
            updateDataGridView(lRows);
        }

        /// <summary>
        /// Same pattern for filter tag 2, which covers levies and non-accommodation products
        /// together.
        /// </summary>
        private void OtherCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            List<DataGridViewRow> lRows = getRows();
            const int ksLevies = 2;
            if (!OtherCheckBox.Checked)
            {
                updateRowsList(ksLevies);
            }
            else
            {
                getRows(ref lRows, ksLevies, true);
            }

            lRows = doSort(lRows);
            updateDataGridView(lRows);
        }

        /// <summary>
        /// Same pattern for accommodation product rows, filter tag 1.
        /// </summary>
        private void AccCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            List<DataGridViewRow> lRows = getRows();
            const int ksAccom = 1;
            if (!AccCheckBox.Checked)
            {
                updateRowsList(ksAccom);
            }
            else
            {
                getRows(ref lRows, ksAccom, true);
            }

            lRows = doSort(lRows);
            updateDataGridView(lRows);
        } 
        
        /// <summary>
        /// Same pattern for purchase rows; the local constant holds 5, the purchases filter tag.
        /// </summary>
        private void checkBoxPurchases_CheckedChanged(object sender, EventArgs e)
        {
            List<DataGridViewRow> lRows = getRows();
            const int ksAccom = 5;
            if (!checkBoxPurchases.Checked)
            {
                updateRowsList(ksAccom);
            }
            else
            {
                getRows(ref lRows, ksAccom, true);
            }

            lRows = doSort(lRows);
            updateDataGridView(lRows);
        }

        /// <summary>
        /// Orders rows as loadCodes does: products, non-accommodation products (filter tag 2, type
        /// 1), purchases, levies (filter tag 2, type 2), payments, then expenses. A row matching
        /// none of these is dropped.
        /// </summary>
        private List<DataGridViewRow> doSort(List<DataGridViewRow> pRows)
        {
            List<DataGridViewRow> lTempCol = new List<DataGridViewRow>();
            lTempCol.AddRange(pRows.Where(R => (int)R.Cells[FilterTag.DisplayIndex].Value == (int)RowFilter.Accom).ToList());
            lTempCol.AddRange(pRows.Where(R => (int)R.Cells[FilterTag.DisplayIndex].Value == (int)RowFilter.Other && (int)R.Cells[JalvaVelLordaliaWCFGLType.DisplayIndex].Value == (int)RowFilter.Accom).ToList());
            lTempCol.AddRange(pRows.Where(R => (int)R.Cells[FilterTag.DisplayIndex].Value == (int)RowFilter.Purchases).ToList());
            lTempCol.AddRange(pRows.Where(R => (int)R.Cells[FilterTag.DisplayIndex].Value == (int)RowFilter.Other && (int)R.Cells[JalvaVelLordaliaWCFGLType.DisplayIndex].Value == (int)RowFilter.Other).ToList());
            lTempCol.AddRange(pRows.Where(R => (int)R.Cells[FilterTag.DisplayIndex].Value == (int)RowFilter.Payment).ToList());
            lTempCol.AddRange(pRows.Where(R => (int)R.Cells[FilterTag.DisplayIndex].Value == (int)RowFilter.Expense).ToList());

            return lTempCol;
        }

        /// <summary>
        /// Clears the grid and adds a new row for each entry, copying its values through fillGrid.
        /// Error text is carried over so validation marks survive refiltering.
        /// </summary>
        private void updateDataGridView(List<DataGridViewRow> pRows)
        {
            CodesDataGrid.Rows.Clear();
            for (int i = 0; i < pRows.Count; i++)
            {
                try
                {
                    object[] lGridRow = new object[pRows[i].Cells.Count];
                    for (int x = 0; x < pRows[i].Cells.Count; x++)
                    {
                        lGridRow[x] = pRows[i].Cells[x].Value;
                    }
                    fillGrid(lGridRow);
                    if(!string.IsNullOrEmpty(pRows[i].ErrorText))
                    {
                        CodesDataGrid.Rows[CodesDataGrid.Rows.Count - 1].ErrorText = pRows[i].ErrorText;
                    }
                }
                catch(Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Stores the grid's current rows of one filter tag into mRows so edits survive hiding. A
        /// grid row replaces an mRows entry that has the same filter tag and whose Tag cell
        /// compares equal with ==; otherwise addToArray appends it. An exception while comparing an
        /// entry is ignored, and that entry is skipped.
        /// </summary>
        private void updateRowsList(int pFilterTag)
        {
            for (int i = 0; i < CodesDataGrid.Rows.Count; i++)
            {
                int lGridIndex = CodesDataGrid.Rows[i].Index;
                if (lGridIndex >= 0 && (int)CodesDataGrid.Rows[lGridIndex].Cells[FilterTag.DisplayIndex].Value == pFilterTag)
                {
                    bool lRowFound = false;
                    for (int x = 0; x < mRows.Length; x++)
                    {
                        try
                        {
                            if ((int)mRows[x].Cells[FilterTag.DisplayIndex].Value == pFilterTag && mRows[x].Cells[Tag.DisplayIndex].Value == CodesDataGrid.Rows[lGridIndex].Cells[Tag.DisplayIndex].Value)
                            {
                                mRows[x] = CodesDataGrid.Rows[lGridIndex];
                                lRowFound = true;
                                break;
                            }
                        }
                        catch (Exception)
                        { }
                    }
                    if (!lRowFound) { addToArray(CodesDataGrid.Rows[lGridIndex]); }
                }
            }
        }

        /// <summary>
        /// Collects the grid rows of every ticked group, one call per filter tag. The order here
        /// does not matter because doSort reorders the result.
        /// </summary>
        private List<DataGridViewRow> getRows()
        {
            const int ksAccom = 1;
            const int ksLevies = 2;
            const int ksPayments = 3;
            const int ksExpenses = 4;
            const int ksPurchaseProducts = 5;

            List<DataGridViewRow> lRows = new List<DataGridViewRow>();

            if (AccCheckBox.Checked)
            {
                var lRowGroup = new List<DataGridViewRow>();
                getRows(ref lRowGroup, ksAccom, false);
                lRows.AddRange(lRowGroup);
            }

            if (OtherCheckBox.Checked)
            {
                var lRowGroup = new List<DataGridViewRow>();
                getRows(ref lRowGroup, ksLevies, false);
                lRows.AddRange(lRowGroup);
            }
            if (checkBoxPurchases.Checked)
            {
                var lRowGroup = new List<DataGridViewRow>();
                getRows(ref lRowGroup, ksPurchaseProducts, false);
                lRows.AddRange(lRowGroup);
            }

            if (ExpCheckBox.Checked)
            {
                var lRowGroup = new List<DataGridViewRow>();
                getRows(ref lRowGroup, ksExpenses, false);
                lRows.AddRange(lRowGroup);
            }
            if (PayCheckBox.Checked)
            {
                var lRowGroup = new List<DataGridViewRow>();
                getRows(ref lRowGroup, ksPayments, false);
                lRows.AddRange(lRowGroup);
            }

            return lRows;
        }

        /// <summary>
        /// With pFromRowsList, adds each mRows row of the filter tag, replacing any list entry
        /// whose Tag cell compares equal with == instead of adding a second one. From the grid, it
        /// adds rows whose Tag cell matches no listed row. A null list is replaced with a new one.
        /// </summary>
        private void getRows(ref List<DataGridViewRow> pRows, int pFilterTag, bool pFromRowsList)
        {
            if (pRows == null) { pRows = new List<DataGridViewRow>(); }

            if (pFromRowsList)
            {
                for (int i = 0; i < mRows.Length; i++)
                {
                    if ((int)mRows[i].Cells[FilterTag.DisplayIndex].Value == pFilterTag)
                    {
                        bool lAdded = false;
                        if (!SdlCache.ListIsNullOrEmpty(pRows))
                        {
                            for (int x = 0; x < pRows.Count; x++)
                            {
                                if (pRows[x].Cells[Tag.DisplayIndex].Value == mRows[i].Cells[Tag.DisplayIndex].Value)
                                {
                                    pRows[x] = mRows[i];
                                    lAdded = true;
                                    break;
                                }
                            }
                        }
                        if (!lAdded)
                        {
                            pRows.Add(mRows[i]);
                        }
                    }
                }
                return;
            }

            for (int i = 0; i < CodesDataGrid.Rows.Count; i++)
            {
                if ((int)CodesDataGrid.Rows[i].Cells[FilterTag.DisplayIndex].Value == pFilterTag)
                {
                    if (SdlCache.ListIsNullOrEmpty(pRows) || !pRows.Any(R => R.Cells[Tag.DisplayIndex].Value == CodesDataGrid.Rows[i].Cells[Tag.DisplayIndex].Value))
                    {
                        pRows.Add(CodesDataGrid.Rows[i]);
                    }
                }
            }
        }

        /// <summary>
        /// With pAdd, appends every mRows row of the filter tag to the grid. Otherwise moves the
        /// grid's rows of that tag into mRows, matched by the name in cell 0, and removes them from
        /// the grid.
        /// </summary>
        private void filter(int pFilterTag, bool pAdd)
        {
            if (pAdd)
            {
                for (int i = 0; i < mRows.Length; i++)
                {
                    try
                    {
                        if ((int)mRows[i].Cells[FilterTag.DisplayIndex].Value == pFilterTag)
                        {
                            object[] lGridRow = new object[mRows[i].Cells.Count];
                            for (int x = 0; x < mRows[i].Cells.Count; x++)
                            {
                                lGridRow[x] = mRows[i].Cells[x].Value;
                            }
                            fillGrid(lGridRow);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            else
            {
                for (int i = 0; i < CodesDataGrid.Rows.Count; i++)
                {
                    int lGridIndex = CodesDataGrid.Rows[i].Index;
                    if (lGridIndex < 0)
                    {
                        CodesDataGrid.Rows.Remove(CodesDataGrid.Rows[i]);
                        // Steps back so the row that moved into index i after the removal is not
                        // skipped.
                        i--;
                        continue;
                    }

                    if (CodesDataGrid.Rows[lGridIndex].Cells[FilterTag.DisplayIndex].Value != null && (int)CodesDataGrid.Rows[lGridIndex].Cells[FilterTag.DisplayIndex].Value == pFilterTag)
                    {
                        bool lRowFound = false;
                        for (int x = 0; x < mRows.Length; x++)
                        {
                            try
                            {
                                if (mRows[x].Cells[LordaliaProductCode.DisplayIndex].Value.ToString() == CodesDataGrid.Rows[lGridIndex].Cells[LordaliaProductCode.DisplayIndex].Value.ToString())
                                {
                                    mRows[x] = CodesDataGrid.Rows[lGridIndex];
                                    lRowFound = true;
                                    break;
                                }
                            }
                            catch (Exception)
                            { }
                        }
                        if (!lRowFound) { addToArray(CodesDataGrid.Rows[lGridIndex]); }
                        CodesDataGrid.Rows.Remove(CodesDataGrid.Rows[lGridIndex]);
                        // Same step back after removing a moved row.
                        i--;
                    }
                }
                CodesDataGrid.Update();
            }
        }

        /// <summary>
        /// Grows mRows by one slot and puts the row at the end; existing entries keep their order.
        /// </summary>
        private void addToArray(DataGridViewRow pDataGridViewRow)
        {
            DataGridViewRow[] lTempRows = new DataGridViewRow[mRows.Length];
            mRows.CopyTo(lTempRows, 0);

            mRows = new DataGridViewRow[lTempRows.Length + 1];
            lTempRows.CopyTo(mRows, 0);
            mRows[mRows.Length - 1] = pDataGridViewRow;
        }

        /// <summary>
        /// Closes the form when the user lacks the GL codes permission. Pastel venues with an empty
        /// guest account get a default text.
        /// </summary>
        private void SuhGLCodes_Load(object sender, EventArgs e)
        {
            if (!SdlCache.ActiveUserMayExecute((int)JalvaVel.SdlCache.ActionIDCodes.GLCodes, this))
            {
                this.Close();
            }

            if(mActiveVenue.AccountingSystem == (int)FennolioBase.AccountingSystemTypes.Pastel && string.IsNullOrEmpty(GuestAccountTextBox.Text))
            {
                GuestAccountTextBox.Text = "Guest Control";
            }
        }

        /// <summary>
        /// Saves first and stops if that fails. Xero venues then open the interface dialog, and
        /// other venues run the server-side mapping update and report the result. Both paths then
        /// reload the saved codes and rebuild all rows, replacing mRows with a fresh snapshot.
        /// </summary>
        private void UpdateAccountingButton_Click(object sender, EventArgs e)
        {
            if (!okClicked(false)) { return; }
            string msg;
            bool lSucsess = false;
            JalvaVel.FennolioWaitDiag lWaitDiag = null;
            try
            {
                if (mActiveVenue.AccountingSystem == (int)FennolioBase.AccountingSystemTypes.Xero)
                {
                    FennolioXeroInterface lXeroInterface = new FennolioXeroInterface(Name, false, false);
                    lXeroInterface.ShowDialog();
                }
                else
                {
                    lWaitDiag = new JalvaVel.FennolioWaitDiag("Updating Accounting Tables...", "Accounting");
                    if (!JalvaVel.SdlDB.DBServer.UpdateGLMapping(JalvaVel.SdlCache.ActiveUserID))
                    {
                        msg = "An error occured while trying to update the Accounting Tables !";
                    }
                    else
                    {
                        msg = "The Accounting Tables were successfully updated !";
                        lSucsess = true;
                    }
                    lWaitDiag.kill();
                    MessageBox.Show(this, msg, "Lordalia", MessageBoxButtons.OK, (lSucsess ? MessageBoxIcon.Information : MessageBoxIcon.Hand));
                }


                lWaitDiag = new JalvaVel.FennolioWaitDiag("Loading GL Codes...", "Accounting");
                this.mGLCodes = JalvaVel.SdlDB.DBServer.LoadGLCodes();

                this.mRows = null;
                this.loadCodes();
                lWaitDiag.kill();
            }
            catch (Exception ex)
            {
                lWaitDiag.kill();
                SdlDB.WriteLog(ex, SdlDB.LogType.Database);
                throw new Exception("An error occured while trying to update the Accounting Tables", ex);
            }
        }

        /// <summary>
        /// Fills the code and description of rows missing either one, putting the same text in
        /// both. Product rows use their product type name, payment rows the row name plus "
        /// control" (for example, "Cash" gives "Cash control"), and other rows their own name. New
        /// values are added to the combo lists so the cells accept them.
        /// </summary>
        private void InsertCategoriesButton_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow lDGVRow in CodesDataGrid.Rows)
            {
                if ((lDGVRow.Cells[GLAccountCode.DisplayIndex].Value == null || string.IsNullOrEmpty(lDGVRow.Cells[GLAccountCode.DisplayIndex].Value.ToString())
                    || lDGVRow.Cells[GLAccountDescription.DisplayIndex].Value == null || string.IsNullOrEmpty(lDGVRow.Cells[GLAccountDescription.DisplayIndex].Value.ToString())))
                {
                    if ((int)lDGVRow.Cells[JalvaVelLordaliaWCFGLType.DisplayIndex].Value == (int)RowFilter.Accom)
                    {
                        string lName = SdlCache.GetProductTypeNameFromProductID((int)lDGVRow.Cells[Tag.DisplayIndex].Value);
                        lDGVRow.Cells[GLAccountCode.DisplayIndex].Value = lDGVRow.Cells[GLAccountDescription.DisplayIndex].Value = lName;
                        // Purchase rows that qualify as in loadCodes get the supplier prefix in
                        // front of both values; for example, prefix "P-" and type "Drinks" give
                        // "P-Drinks".
                        if((int)lDGVRow.Cells[FilterTag.DisplayIndex].Value == (int)RowFilter.Purchases)
                        {
                            SdhProduct lProduct = SdlCache.GetProduct((int)lDGVRow.Cells[Tag.DisplayIndex].Value);
                            if (!mActiveVenue.PastelExludeSuppliersGRVs && lProduct.ProductID >= 1000 && (lProduct.Purchased || (lProduct.IsActive && lProduct.CanBePurchased)))
                            {
                                lDGVRow.Cells[GLAccountCode.DisplayIndex].Value = textBoxSuppPrefix.Text + lDGVRow.Cells[GLAccountCode.DisplayIndex].Value;
                                lDGVRow.Cells[GLAccountDescription.DisplayIndex].Value = textBoxSuppPrefix.Text + lDGVRow.Cells[GLAccountDescription.DisplayIndex].Value;
                            }
                        }
                    }
                    else if ((int)lDGVRow.Cells[JalvaVelLordaliaWCFGLType.DisplayIndex].Value == (int)RowFilter.Payment)
                    {
                        string lName = lDGVRow.Cells[0].Value?.ToString() + " control";
                        lDGVRow.Cells[GLAccountCode.DisplayIndex].Value = lDGVRow.Cells[GLAccountDescription.DisplayIndex].Value = lName;
                    }
                    else
                    {
                        lDGVRow.Cells[GLAccountCode.DisplayIndex].Value = lDGVRow.Cells[GLAccountDescription.DisplayIndex].Value = lDGVRow.Cells[0].Value;
                    }

                    if (lDGVRow.Cells[GLAccountCode.DisplayIndex].Value != null && !GLAccountCode.Items.Contains(lDGVRow.Cells[GLAccountCode.DisplayIndex].Value.ToString()))
                    { GLAccountCode.Items.Add(lDGVRow.Cells[GLAccountCode.DisplayIndex].Value.ToString()); }
                    if (lDGVRow.Cells[GLAccountDescription.DisplayIndex].Value != null && !GLAccountDescription.Items.Contains(lDGVRow.Cells[GLAccountDescription.DisplayIndex].Value.ToString()))
                    { GLAccountDescription.Items.Add(lDGVRow.Cells[GLAccountDescription.DisplayIndex].Value.ToString()); }

                }
            }
        }

        /// <summary>
        /// Blanks the code, description and reverse account (cells 1, 2 and 6) on every row now in
        /// the grid. The empty combo item added by populateCodesComboBox keeps these values valid.
        /// </summary>
        private void ClearsAllButton_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow lDGVRow in CodesDataGrid.Rows)
            {
                lDGVRow.Cells[1].Value = "";
                lDGVRow.Cells[2].Value = "";
                lDGVRow.Cells[6].Value = "";
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Saves without closing and ignores the result.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            okClicked(true);
        }

        /// <summary>
        /// Closes only when the save succeeded.
        /// </summary>
        private void buttonSaveClose_Click(object sender, EventArgs e)
        {
            if (okClicked(true))
            {
                Close();
            }
        }

        /// <summary>
        /// Copies the current row's values down to every later row with the same filter tag and
        /// type. Expense rows with a different Tag get all six editable cells when either Tag is 6
        /// or 2; every other match gets only the code and description. Errors are logged, not
        /// shown.
        /// </summary>
        private void CopyDownButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Does nothing until a cell has been current, or when that row index is no longer
                // within the grid.
                if (mCurrentRowNumber >= 0 && mCurrentRowNumber < CodesDataGrid.Rows.Count)
                {
                    DataGridViewRow lClickedRow = CodesDataGrid.Rows[mCurrentRowNumber];
                    for (int i = 0; i < CodesDataGrid.Rows.Count; i++)
                    {
                        if (i > mCurrentRowNumber && (int)CodesDataGrid.Rows[i].Cells[FilterTag.DisplayIndex].Value == (int)lClickedRow.Cells[FilterTag.DisplayIndex].Value && (int)CodesDataGrid.Rows[i].Cells[JalvaVelLordaliaWCFGLType.DisplayIndex].Value == (int)lClickedRow.Cells[JalvaVelLordaliaWCFGLType.DisplayIndex].Value)
                        {
                            if (Convert.ToInt32(CodesDataGrid.Rows[i].Cells[FilterTag.DisplayIndex].Value) == (int)RowFilter.Expense && (int)CodesDataGrid.Rows[i].Cells[Tag.DisplayIndex].Value != (int)lClickedRow.Cells[Tag.DisplayIndex].Value)
                            {
                                if (Convert.ToInt32(CodesDataGrid.Rows[i].Cells[Tag.DisplayIndex].Value) == 6 || Convert.ToInt32(lClickedRow.Cells[Tag.DisplayIndex].Value) == 6 || Convert.ToInt32(CodesDataGrid.Rows[i].Cells[Tag.DisplayIndex].Value) == 2 || Convert.ToInt32(lClickedRow.Cells[Tag.DisplayIndex].Value) == 2)
                                {
                                    CodesDataGrid.Rows[i].Cells[GLAccountCode.DisplayIndex].Value = lClickedRow.Cells[GLAccountCode.DisplayIndex].Value;
                                    CodesDataGrid.Rows[i].Cells[GLAccountDescription.DisplayIndex].Value = lClickedRow.Cells[GLAccountDescription.DisplayIndex].Value;
                                    CodesDataGrid.Rows[i].Cells[AccountingSystem.DisplayIndex].Value = lClickedRow.Cells[AccountingSystem.DisplayIndex].Value;
                                    CodesDataGrid.Rows[i].Cells[EnforcedAccount.DisplayIndex].Value = lClickedRow.Cells[EnforcedAccount.DisplayIndex].Value;
                                    CodesDataGrid.Rows[i].Cells[GenerateReversal.DisplayIndex].Value = lClickedRow.Cells[GenerateReversal.DisplayIndex].Value;
                                    CodesDataGrid.Rows[i].Cells[ReverseAccount.DisplayIndex].Value = lClickedRow.Cells[ReverseAccount.DisplayIndex].Value;
                                    continue;
                                }
                            }
                            CodesDataGrid.Rows[i].Cells[1].Value = lClickedRow.Cells[1].Value.ToString();
                            CodesDataGrid.Rows[i].Cells[2].Value = lClickedRow.Cells[2].Value.ToString();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, SdlDB.LogType.System);
            }
        }

        /// <summary>
        /// Opens the dialog in disconnect mode when the button currently reads "Disconnect from
        /// Xero". With no accounts returned, another interface is constructed without being shown
        /// and the lists stay as they are. Otherwise the title, the button and the combo lists are
        /// refreshed.
        /// </summary>
        private void buttonConnectXero_Click(object sender, EventArgs e)
        {
            FennolioXeroInterface lXero = new FennolioXeroInterface(Name, buttonConnectXero.Text == "Disconnect from Xero", false);
            lXero.ShowDialog();
            List<Account> lAccounts = lXero.Accounts;

            if(SdlCache.ListIsNullOrEmpty(lAccounts))
            {
                new FennolioXeroInterface(Name, false, false);
                return;
            }

            UpdateGLMapping(lAccounts);
        }

        /// <summary>
        /// Refreshes the button text and the title, then merges the accounts into the combo lists;
        /// items already there stay.
        /// </summary>
        public void UpdateGLMapping(List<FennolioXeroInterface.Account> pAccounts)
        {
            doButtonConnectXeroText();
            populateCodesComboBox(pAccounts);
        }

        /// <summary>
        /// Both texts follow whether an organisation is cached, and when one is, the title shows
        /// the organisation's name.
        /// </summary>
        private void doButtonConnectXeroText()
        {
            buttonConnectXero.Text = !string.IsNullOrEmpty(SdlCache.XeroOrganisation) ? "Disconnect from Xero" : "Connect to Xero";
            Text = !string.IsNullOrEmpty(SdlCache.XeroOrganisation) ? "GL Account Codes - Connected to Organtisation : " + SdlCache.XeroOrganisation : "GL Account Codes";
        }
    }
}
