/*
 * Shows a dialog that lists the reports in a tree of header nodes and opens the matching report
 * form when a report leaf is double-clicked. The report catalogue is one static list of ReportInfo
 * entries. createReports fills it once, and loadReports copies the entries that pass the edition
 * and filter checks into a tree. With ReportFilter.None the form also edits per-user favourite
 * groups: a report chosen in the catalogue tree is added to a group header in the custom tree, the
 * change is sent to the server and loadFavorites rebuilds the custom tree. runReport sets the
 * output format from the radio buttons, then maps the report ID to a report form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;
using static JalvaVel.LordaliaWCF.Structs;

using SharedUtils;
using ShMSOffice;

namespace ZenviDex
{
    /// <summary>
    /// Node Tag values carry the data both trees need. Catalogue leaves and favourite leaves hold a
    /// ReportInfo. Favourite group headers hold the group ID. Catalogue header nodes hold null. The
    /// handlers below tell the kinds apart by Parent and by a null Tag, and they test Parent before
    /// casting, because a favourite header's Tag is an int, not a ReportInfo.
    /// </summary>
    public class SuhReportForm : FormTemplate
    {
        /// <summary>
        /// Catalogue of every report this form knows, shared by all instances because the field is
        /// static. It is filled only while empty (through loadReports, getReportName or
        /// getReportStruct calling createReports), so it is built once per process. Entries whose
        /// presence or text depends on the active venue or today's date keep the values that held
        /// at that first build. Entry order matters: loadReports opens a new header node whenever
        /// the header changes from the previous accepted entry.
        /// </summary>
        private static List<ReportInfo> mReportsArray = new List<ReportInfo>();

        /// <summary>
        /// Set in initialize and read by loadReports. It chooses the target tree and which headers
        /// pass. None means the full editor layout; Favourite means the custom tree shows the
        /// active user's favourites.
        /// </summary>
        private ReportFilter mFilter;
        /// <summary>
        /// Venue fetched from the server in initialize. createReports reads its VenueID to decide
        /// whether to add the Trial Balance entry, and its ReservationText1 to build two report
        /// names, so it must be set before the catalogue is first built.
        /// </summary>
        private SdlVenueInfo mActiveVenue;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.Button RemoveHeaderButton;
        private System.Windows.Forms.Button AddHeaderButton;
        private System.Windows.Forms.Button RemoveButton;
        private System.Windows.Forms.Button AddButton;
        private System.Windows.Forms.GroupBox DescriptionGroupBox;
        /// <summary>
        /// Output format choice read by runReport: browser or CSV when one of these is checked,
        /// otherwise rfmtExcel, which matches ExcelRadioButton being checked by default in
        /// InitializeComponent.
        /// </summary>
        private System.Windows.Forms.RadioButton BrowserRadioButton;
        private System.Windows.Forms.RadioButton ExcelRadioButton;
        /// <summary>
        /// Full catalogue tree, filled only when mFilter is None. Its selected leaf is the report
        /// that AddButton puts into a favourite group.
        /// </summary>
        private System.Windows.Forms.TreeView ReportTreeView;
        /// <summary>
        /// In the editor layout this holds the favourite groups of the user in UsersComboBox. Under
        /// any filter it is the only visible tree and holds either the filtered catalogue or, for
        /// ReportFilter.Favourite, the active user's favourites.
        /// </summary>
        private System.Windows.Forms.TreeView CustomTreeView;
        /// <summary>
        /// Holds one ComboStruct per active user. The selected item decides whose favourites are
        /// loaded, and under whose ID every add, remove or rename of favourites is saved.
        /// </summary>
        private System.Windows.Forms.ComboBox UsersComboBox;
        private System.Windows.Forms.Label UserLabel;
        /// <summary>
        /// Read-only box showing the selected report's description, or the general notice from
        /// showDescription when nothing with a description is selected.
        /// </summary>
        private System.Windows.Forms.RichTextBox DescriptionRichTextBox;
        private System.Windows.Forms.Button RenameHeaderButton;
        private System.Windows.Forms.RadioButton CSVRadioButton;
        /// <summary>
        /// Disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Favourite groups of the user whose favourites are shown. Loading from the server
        /// replaces it. The header add, remove and rename calls receive it by ref, so whatever the
        /// server call leaves in the variable is what loadFavorites then draws.
        /// </summary>
        private SdlReportFavorites mReportFavorites = new SdlReportFavorites();
        /// <summary>
        /// Text of the favourite header that was selected when AddButton was last clicked. After
        /// each rebuild, loadFavorites reselects the first root node whose text equals it, so the
        /// edited group stays selected. An empty value means nothing is reselected.
        /// </summary>
        private string mLastSelected = string.Empty;

        /// <summary>
        /// Builds the controls before anything else, so the form can be shown even when the
        /// database is not active. In that case both trees stay empty and no server or cache call
        /// from initialize is made.
        /// </summary>
        public SuhReportForm(ReportFilter filter)
        {
            InitializeComponent();

            if (!SdlDB.Active)
			    return;

            // All data loading runs only with an active database, because initialize calls the
            // server and reads the user and venue cache.
            initialize(filter);
        }

        /// <summary>
        /// Sets the form up for the given filter. The order is needed: the venue is read before
        /// loadReports, which may build the catalogue from it. In the editor layout the users list
        /// is filled before the active user is selected, because selecting that user raises
        /// SelectedIndexChanged, which loads the favourites into CustomTreeView.
        /// </summary>
        private void initialize(ReportFilter filter)
        {
            mActiveVenue = SdlDB.DBServer.GetActiveVenue();

		    // Puts the default notice into the description box before any report is selected.
		    removeObjects();

            mFilter = filter;
            // None is the editor layout. It shows the catalogue tree, the custom tree for
            // favourites, the user box and all favourite buttons.
            if (mFilter == ReportFilter.None)
            {
                // With no filter, loadReports draws into ReportTreeView; the custom tree is filled
                // later from the user selection.
                loadReports();
                loadUsers();

                // Builds a value equal to the active user's combo item. ComboStruct is a struct,
                // so the combo box finds the existing item by field-wise equality on mID and
                // mDesc. If the active user is not in the list, for example because loadUsers
                // skipped an inactive user, nothing is selected and no favourites are loaded.
                ComboStruct mCombo = new ComboStruct();
                mCombo.mID = SdlCache.ActiveUser.UserID;
                mCombo.mDesc = SdlCache.DisplayName(SdlCache.ActiveUser.UserID);

                // Selecting an item changes SelectedIndex, which raises
                // UsersComboBox_SelectedIndexChanged, and that handler fills CustomTreeView with
                // this user's favourite groups.
                UsersComboBox.SelectedItem = mCombo;
            }
            else
            {
                // Under a filter the form only lists and runs reports. The favourite editing
                // controls and the catalogue tree are hidden, and only CustomTreeView is used.
                AddButton.Visible = false;
                RemoveButton.Visible = false;
                ReportTreeView.Visible = false;
                AddHeaderButton.Visible = false;
                RemoveHeaderButton.Visible = false;
                RenameHeaderButton.Visible = false;

                UsersComboBox.Visible = false;
                UserLabel.Visible = false;

                // The custom tree is lengthened to 360 pixels and the form narrowed to 375 pixels
                // to fill the space left by the hidden controls.
                CustomTreeView.Height = 360;

			    Width = 375;
                
                // Here mFilter is not None, so loadReports draws into CustomTreeView: either the
                // catalogue entries whose header passes the filter, or the active user's
                // favourites when the filter is Favourite.
                loadReports();
            }
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose call, not when disposing is
            // false, as the standard Dispose(bool) pattern requires.
            if (disposing)
            {
                if (components != null) 
                    components.Dispose();
            }

            // The Form base class releases the window handle and the child controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup. It creates each control, applies layout and text from the form's
        /// resource file, wires the event handlers and adds the controls to the form. Layout is
        /// suspended during the build and resumed once at the end. Both trees have HideSelection
        /// false, so a selected node stays highlighted while the other tree has focus; AddButton
        /// relies on the selections of both trees at once. ExcelRadioButton starts checked, the
        /// description box is read-only, and the user box is a sorted drop-down list.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(SuhReportForm));
            CloseButton = new System.Windows.Forms.Button();
            RemoveHeaderButton = new System.Windows.Forms.Button();
            AddHeaderButton = new System.Windows.Forms.Button();
            RemoveButton = new System.Windows.Forms.Button();
            AddButton = new System.Windows.Forms.Button();
            DescriptionGroupBox = new System.Windows.Forms.GroupBox();
            CSVRadioButton = new System.Windows.Forms.RadioButton();
            DescriptionRichTextBox = new System.Windows.Forms.RichTextBox();
            BrowserRadioButton = new System.Windows.Forms.RadioButton();
            ExcelRadioButton = new System.Windows.Forms.RadioButton();
            ReportTreeView = new System.Windows.Forms.TreeView();
            CustomTreeView = new System.Windows.Forms.TreeView();
            UsersComboBox = new System.Windows.Forms.ComboBox();
            UserLabel = new System.Windows.Forms.Label();
            RenameHeaderButton = new System.Windows.Forms.Button();
            DescriptionGroupBox.SuspendLayout();
            SuspendLayout();
            resources.ApplyResources(CloseButton, "CloseButton");
            CloseButton.Name = "CloseButton";
            CloseButton.Click += new System.EventHandler(CloseButton_Click);
            resources.ApplyResources(RemoveHeaderButton, "RemoveHeaderButton");
            RemoveHeaderButton.Name = "RemoveHeaderButton";
            RemoveHeaderButton.Click += new System.EventHandler(RemoveHeaderButton_Click);
            resources.ApplyResources(AddHeaderButton, "AddHeaderButton");
            AddHeaderButton.Name = "AddHeaderButton";
            AddHeaderButton.Click += new System.EventHandler(AddHeaderButton_Click);
            resources.ApplyResources(RemoveButton, "RemoveButton");
            RemoveButton.Name = "RemoveButton";
            RemoveButton.Click += new System.EventHandler(RemoveButton_Click);
            resources.ApplyResources(AddButton, "AddButton");
            AddButton.Name = "AddButton";
            AddButton.Click += new System.EventHandler(AddButton_Click);
            resources.ApplyResources(DescriptionGroupBox, "DescriptionGroupBox");
            DescriptionGroupBox.Controls.Add(CSVRadioButton);
            DescriptionGroupBox.Controls.Add(DescriptionRichTextBox);
            DescriptionGroupBox.Controls.Add(BrowserRadioButton);
            DescriptionGroupBox.Controls.Add(ExcelRadioButton);
            DescriptionGroupBox.Name = "DescriptionGroupBox";
            DescriptionGroupBox.TabStop = false;
            resources.ApplyResources(CSVRadioButton, "CSVRadioButton");
            CSVRadioButton.Name = "CSVRadioButton";
            resources.ApplyResources(DescriptionRichTextBox, "DescriptionRichTextBox");
            DescriptionRichTextBox.BackColor = Color.White;
            DescriptionRichTextBox.Name = "DescriptionRichTextBox";
            DescriptionRichTextBox.ReadOnly = true;
            resources.ApplyResources(BrowserRadioButton, "BrowserRadioButton");
            BrowserRadioButton.Name = "BrowserRadioButton";
            ExcelRadioButton.Checked = true;
            resources.ApplyResources(ExcelRadioButton, "ExcelRadioButton");
            ExcelRadioButton.Name = "ExcelRadioButton";
            ExcelRadioButton.TabStop = true;
            ReportTreeView.HideSelection = false;
            resources.ApplyResources(ReportTreeView, "ReportTreeView");
            ReportTreeView.ItemHeight = 16;
            ReportTreeView.Name = "ReportTreeView";
            ReportTreeView.AfterSelect += new TreeViewEventHandler(ReportTreeView_AfterSelect);
            ReportTreeView.DoubleClick += new System.EventHandler(ReportTreeView_DoubleClick);
            CustomTreeView.HideSelection = false;
            resources.ApplyResources(CustomTreeView, "CustomTreeView");
            CustomTreeView.ItemHeight = 16;
            CustomTreeView.Name = "CustomTreeView";
            CustomTreeView.AfterSelect += new TreeViewEventHandler(CustomTreeView_AfterSelect);
            CustomTreeView.DoubleClick += new System.EventHandler(CustomTreeView_DoubleClick);
            UsersComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(UsersComboBox, "UsersComboBox");
            UsersComboBox.Name = "UsersComboBox";
            UsersComboBox.Sorted = true;
            UsersComboBox.SelectedIndexChanged += new System.EventHandler(UsersComboBox_SelectedIndexChanged);
            resources.ApplyResources(UserLabel, "UserLabel");
            UserLabel.Name = "UserLabel";
            resources.ApplyResources(RenameHeaderButton, "RenameHeaderButton");
            RenameHeaderButton.Name = "RenameHeaderButton";
            RenameHeaderButton.Click += new System.EventHandler(RenameHeaderButton_Click);
            resources.ApplyResources(this, "$this");
            Controls.Add(RenameHeaderButton);
            Controls.Add(UsersComboBox);
            Controls.Add(UserLabel);
            Controls.Add(RemoveHeaderButton);
            Controls.Add(AddHeaderButton);
            Controls.Add(RemoveButton);
            Controls.Add(AddButton);
            Controls.Add(CustomTreeView);
            Controls.Add(DescriptionGroupBox);
            Controls.Add(ReportTreeView);
            Controls.Add(CloseButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SuhReportForm";
            DescriptionGroupBox.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Adds one ComboStruct per active user in the cache and skips inactive users, so they
        /// cannot be picked or have favourites edited here. Because the combo box is Sorted, the
        /// items appear ordered by display name, whatever the order in the cache.
        /// </summary>
        private void loadUsers()
        {
            ComboStruct cs;
            SdlUsers users = new SdlUsers();

            for (int i = 0; i < SdlCache.Users.Count; i++)
            {
                if (!SdlCache.Users[i].IsActive)
                    continue;

                // A fresh item is built per user, so each entry carries its own ID and display
                // name; ToString returns mDesc, which is the text the combo box shows and sorts
                // by.
                cs = new ComboStruct();
                cs.mID = SdlCache.Users[i].UserID;
                cs.mDesc = SdlCache.DisplayName(SdlCache.Users[i].UserID);

                UsersComboBox.Items.Add(cs);
            }
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows a report's description, trimmed. An empty or whitespace-only description shows the
        /// general customisation notice instead. This happens for reports 229 and 248, whose
        /// descriptions are empty, and when removeObjects passes an empty string to reset the box.
        /// </summary>
        private void showDescription(string pDescription)
        {
            if (pDescription.Trim() == "")
                DescriptionRichTextBox.Text = "Reports can be customised. If you need help with this, " +
                                              "\nplease contact your Lordalia support person or the Lordalia support office for more information.";
            else
                DescriptionRichTextBox.Text = pDescription.Trim();
        }


        #region Reports->Procedural
        /// <summary>
        /// Appends the whole catalogue to mReportsArray, one block per header. It reuses one
        /// ReportInfo variable, and all four fields are reassigned before each Add. Callers run it
        /// only while the list is empty; a second run would append every entry again. Each header's
        /// entries must stay in one unbroken run, because loadReports opens a new tree node
        /// whenever the header differs from the previous accepted entry, and a header seen in two
        /// runs would get two nodes.
        /// </summary>
        private void createReports()
        {
            ReportInfo tmpReportInfo = new ReportInfo();

            #region Root
                // The root entry with ID 124 and header "Reports" is stored but skipped by
                // loadReports, so it never becomes a tree node. It is still found by
                // getReportStruct.
                tmpReportInfo.mReportID = 124;
                tmpReportInfo.mName = "Reports";
                tmpReportInfo.mDescription = "Reports";
                tmpReportInfo.mHeader = "Reports";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Month End (Debtors)
                // ID 1 is registered twice: here under Month End as "Debtors Aged Analysis" and
                // again under Debtors as "Aged Analysis". loadReports filters by header, not by
                // ID, so both leaves can appear, and both run case 1 in runReport. getReportStruct
                // stops at the first match, so it resolves ID 1 to this Month End entry.
                tmpReportInfo.mReportID = 1;
                tmpReportInfo.mName = "Debtors Aged Analysis";
                tmpReportInfo.mDescription = "The age analysis report consists of all invoices where an outstanding balance exists " +
                                             "after allocation of any payment and/or expense has been processed." +
                                             "It also reports on any payments and expenses that have been recorded and not allocated." +
                                             "The ageing is done using the invoice creation date as a measure of how old the debt is";
                // Month End entries pass the MonthEnd and CMS filters. That edition does not
                // accept this header, so none of them appear there.
                tmpReportInfo.mHeader = "Month End";
                mReportsArray.Add(tmpReportInfo);

                // Opens SuhMonthEnds with ReportName.MonthEndBalance in runReport; 134, 135, 136,
                // 137, 145 and 146 open the same form type with other ReportName values.
                tmpReportInfo.mReportID = 166;
                tmpReportInfo.mName = "Month End Balance";
                tmpReportInfo.mDescription = "This report produces an outstanding balance per company account between the “from” and “to” " +
                                             "months selected (both months inclusive).This is done by adding all transactions (i.e. sales, expenses, " +
                                             "levies and payments) for all reservations and any other transactions for each company together.For " +
                                             "guest accounts each one is displayed separately.Only transactions that have accrued on a month-end " +
                                             "will be taken into account.The opening balance displayed in this report is the “From” month opening " +
                                             "balance as displayed on your month-end screen.The Closing Balance is the Opening balance less that total " +
                                             "of all transactions for the period selected.The debtors position is the difference between your opening " +
                                             "and closing balance for the period selected.";
                tmpReportInfo.mHeader = "Month End";
                mReportsArray.Add(tmpReportInfo);



                tmpReportInfo.mReportID = 134;
                tmpReportInfo.mName = "Debtors Monthly Movement";
                tmpReportInfo.mDescription = "This report will generate a list of all the debtor accounts after completing a month end. " +
                                             "User is given the option of which month end to use to generate the report. The report shows any payments, " +
                                             "expenses or reversals that were made by a debtor account in the chosen month end." +
                                             "An opening balance is given for the chosen month as well as the total debtors amount that will be carried forward " +
                                             "to the next month and a total movement amount of debtors within the selected month. ";
                tmpReportInfo.mHeader = "Month End";
                mReportsArray.Add(tmpReportInfo);

                // The name "Income Analysis" is also used by ID 187 under POS & Stock Control. The
                // two are different IDs and open different forms: SuhMonthEnds here, StockControl
                // there.
                tmpReportInfo.mReportID = 135;
                tmpReportInfo.mName = "Income Analysis";
                tmpReportInfo.mDescription = "This report performs an analysis on all the income received from a user specific month end according to each " +
                                             "folio number. Cancelled reservations are included in the report as well as adjustments of transactions that " +
                                             "were recorded on the previous month end as well as a total Gross Profit income calculation for the month. ";
                tmpReportInfo.mHeader = "Month End";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 136;
                tmpReportInfo.mName = "Cashflow Detailed Analysis";
                tmpReportInfo.mDescription = "This report allows the user to select a month end completed from a list of all recorded month ends. It generates " +
                                             "a list of all payments received including those recorded in debtors. Payment where the guest name and company name appear are recorded on the company account. " +
                                             "Payments where only the guest name appears is recorded on the guest account. Payments where a folio number appears indicates the payment was recorded on the reservation. " +
                                             "Payments where only the company name appears indicates the payment was recorded on the debtor account. Deposit received and allocated to suspense are payments that apply to future reservations (i.e. the effective date of the payment is greater than the month selected). " +
                                             "Other payments received include all other payments recorded on the month selected that are NOT allocated to future reservations. " +
                                             "Commissions Paid indicate if the commission has been paid. The refund paid columns indicate if the refund has been processed.  Future dated payment displays a list of all payments received in months older than the month selected that apply to future dated reservations and held in suspense. " +
                                             "Payment to be applied this month displays all payments received in months older than the month selected that must be applied to the month selected. ";
                tmpReportInfo.mHeader = "Month End";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 137;
                tmpReportInfo.mName = "Cashflow Summary";
                tmpReportInfo.mDescription = "This report generates a summary of the cash flow for the user selected month end. Total payments received, future dated deposits received, refunds paid and the total as reflected in the bank can be viewed on the report. ";
                tmpReportInfo.mHeader = "Month End";
                mReportsArray.Add(tmpReportInfo);

                // 145 and 146 differ only in grouping, and in runReport only in the ReportName
                // given to SuhMonthEnds: FullSummary and AccountSummary.
                tmpReportInfo.mReportID = 145;
                tmpReportInfo.mName = "Posting Report - Summarised by GL Code – Full Summary";
                tmpReportInfo.mDescription = "This report displays all transactions (Sales, Expenses, Payments, Corrections) on the selected Month End grouped by GL Code.";
                tmpReportInfo.mHeader = "Month End";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 146;
                tmpReportInfo.mName = "Posting Report - Summarised by GL Code – Account Summary";
                tmpReportInfo.mDescription = "This report displays all transactions (Sales, Expenses, Payments, Corrections) on the selected Month End grouped by Account and then GL Code.";
                tmpReportInfo.mHeader = "Month End";
                mReportsArray.Add(tmpReportInfo);

                // Listed under Month End, but runReport opens SuhInvoices with
                // ReportName.TaxReturn for it, not a month-end form.
                tmpReportInfo.mReportID = 147;
                tmpReportInfo.mName = "Invoices for Tax Return";
                tmpReportInfo.mDescription = "This report generates a list of all the invoices created, where either the effective or the created date of the invoices falls between the user specified time period. Items are sorted according to invoice number. The report displays invoice details such as the dates, the guest, all the amounts present on the invoices and the total.";
                tmpReportInfo.mHeader = "Month End";
                mReportsArray.Add(tmpReportInfo);

                // One of the few entries run without a dialog: runReport creates
                // FennolioAllUnallocatedDebtors and calls RunReport directly.
                tmpReportInfo.mReportID = 190;
                tmpReportInfo.mName = "All Outstanding Debtor Allocations Report";
                tmpReportInfo.mDescription = "This report will display all payments and expenses that have been recorded on a debtor account and not allocated to invoices.";
                tmpReportInfo.mHeader = "Month End";
                mReportsArray.Add(tmpReportInfo);

                // Trial Balance is added only when the active venue's ID is one of the two listed.
                // Because the catalogue is static, the venue active at the first build decides
                // this for the whole process.
                if (mActiveVenue.VenueID == 17076 || mActiveVenue.VenueID == 6798)
                {
                    tmpReportInfo.mReportID = 244;
                    tmpReportInfo.mName = "Trial Balance Report";
                    tmpReportInfo.mDescription = "This report will display trial balance based on Month End.";
                    tmpReportInfo.mHeader = "Month End";
                    mReportsArray.Add(tmpReportInfo);
                }
                #endregion
            #region Conference
                // None of the header checks in loadReports accept "Conference", so these entries
                // show only when mFilter has no header check (such as None). That edition drops
                // them as well.
                tmpReportInfo.mReportID = 120;
                tmpReportInfo.mName = "Sales Revenue by Invoices - CMS";
                tmpReportInfo.mDescription = "This report generates a list of all active conference sales revenues between a user specified time period.";
                tmpReportInfo.mHeader = "Conference";
                mReportsArray.Add(tmpReportInfo);
            
                // Function reports 71 to 76 all open SuhCMS in runReport; only the ReportName
                // value changes: Daily, Status, FuncSheet, Forecast, CoOrdinator and Cancelled.
                tmpReportInfo.mReportID = 71;
                tmpReportInfo.mName = "Functions by Day";
                tmpReportInfo.mDescription = "A list of functions generated for a user defined date.";
                tmpReportInfo.mHeader = "Conference";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 72;
                tmpReportInfo.mName = "Functions by Status";
                tmpReportInfo.mDescription = "A list of functions generated for a user defined period by Status.";
                tmpReportInfo.mHeader = "Conference";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 76;
                tmpReportInfo.mName = "Weekly Function Summary";
                tmpReportInfo.mDescription = "This report gives an overview of all conference reservations in the user specified week (7 days)." +
                                             "It shows the conference venues, on which days there is an existing reservation as well as the name of the bookings and the pax.";
                tmpReportInfo.mHeader = "Conference";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 73;
                tmpReportInfo.mName = "Function Forecast";
                tmpReportInfo.mDescription = "A Forecast of Provisional and Confirmed Functions generated for a user defined period.";
                tmpReportInfo.mHeader = "Conference";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 74;
                tmpReportInfo.mName = "Functions by Co-Ordinator";
                tmpReportInfo.mDescription = "A list of functions generated for a user defined period by Co-Ordinator.";
                tmpReportInfo.mHeader = "Conference";
                mReportsArray.Add(tmpReportInfo);


                // 116 and 45 share one description. 116 opens SuhInvoices with
                // ReservationInvoices, while 45 opens SuhCastleReports with SalesRevenue24H.
                tmpReportInfo.mReportID = 116;
                tmpReportInfo.mName = "Sales Revenue by Invoices - RES";
                tmpReportInfo.mDescription = "A list of sales revenue generated for a user defined period.";
                tmpReportInfo.mHeader = "Conference";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 45;
                tmpReportInfo.mName = "Sales Revenue - RES";
                tmpReportInfo.mDescription = "A list of sales revenue generated for a user defined period.";
                tmpReportInfo.mHeader = "Conference";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 75;
                tmpReportInfo.mName = "Cancelled Functions";
                tmpReportInfo.mDescription = "A list of cancelled functions generated for a user defined period.";
                tmpReportInfo.mHeader = "Conference";
                mReportsArray.Add(tmpReportInfo);
            
                // 138 and 139 open SuhCompanies with RevenueListCMS and RevenueListCMSCustom
                // respectively. Their descriptions differ only in spacing, so the description box
                // does not tell them apart.
                tmpReportInfo.mReportID = 138;
                tmpReportInfo.mName = "Total Revenue for a selected period - CMS";
                tmpReportInfo.mDescription = "This report selects all transactions where the effective date of the transaction falls within the period selected. " +
                                             "For payments bank date is used in the selection. Both dates are inclusive. Transactions include reservations related, " +
                                             "POS, Casual sales, company sales, as well as other transactions such as cancellation fees, refunds etc.";
                tmpReportInfo.mHeader = "Conference";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 139;
                tmpReportInfo.mName = "Total Revenue for a selected period - CMS - Alternate Display";
                tmpReportInfo.mDescription = "This report selects all transactions where the effective date of the transaction falls within the period selected. For payments bank date is used in the selection. " +
                                             "Both dates are inclusive.Transactions include reservations related, POS, Casual sales, company sales, as well as other transactions such as cancellation fees, refunds etc.";
                tmpReportInfo.mHeader = "Conference";
            
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Contacts and Accounts
                // ID 154 opens FennolioRemindersForm rather than a report form. Its case sits in
                // runReport's Reservations region, but the catalogue places it here, and placement
                // only affects the tree.
                tmpReportInfo.mReportID = 154;
                tmpReportInfo.mName = "Birthdays & Anniversaries";
                tmpReportInfo.mDescription = "This report generates a list of guests Birthdays & Anniversaries that fall between a user specified time period. " +
                                             "Only those Birthdays & Anniversaries that have been entered into the system will appear on the list. " +
                                             "The option is given for the report to only show Birthdays, only show Anniversaries or to show both.";
                tmpReportInfo.mHeader = "Contacts and Accounts";
                mReportsArray.Add(tmpReportInfo);

                // 77 and 102 both open SuhContacts, with ReportName.Contacts and
                // ReportName.Accounts.
                tmpReportInfo.mReportID = 77;
                tmpReportInfo.mName = "Contacts";
                tmpReportInfo.mDescription = "This report generates a list of contacts and gives the user the option of specifying which contact type the report should display (e.g. companies/agents/employees), if not all. To only show contacts from a specific country, user is given the option of specifying which countries contacts to display. The option is given for users to only display contacts where the arrival or departure dates fall between the user specified time period. The contacts are listed in numerical order according to the contact IDs.";
                tmpReportInfo.mHeader = "Contacts and Accounts";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 102;
                tmpReportInfo.mName = "Accounts";
                tmpReportInfo.mDescription = "This report generates a list of all accounts, with the option of specifying which account type (e.g. staff, patrons, agents, company) the report should display, if not all. As well as this, the user has the option of specifying which country the accounts displayed should originate from. Accounts are listed in ascending numerical order according to the account ID's, unless the reservation dates option is chosen. If the user chooses arrival date, all accounts where the arrival date falls between the user specified time period will be displayed, else if departure date is chosen, all accounts where the departure date falls between the user specified time period will be displayed.";
                tmpReportInfo.mHeader = "Contacts and Accounts";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Debtors
                // The Debtors header passes the Debtors and SuguA filters through Contains, the
                // CMS filter by exact text, and that edition's header check. That edition then
                // hides 83, 115, 78 and 81 from this block through its exclusion list, leaving 82,
                // 1, 47, 23, 2, 79 and 80.
                tmpReportInfo.mReportID = 82;
                tmpReportInfo.mName = "All Uninvoiced Transactions";
                tmpReportInfo.mDescription = "This report generates a list of all uninvoiced transactions or any transactions that haven't been allocated to a company yet, where the effective date of the transaction falls between a user specified time period. User is given the option to display charges, expenses or payments, if not all. Transactions recorded on a debtor account as well as reservation transactions are listed. All transactions are sorted in order of the transactions effective date.";
                tmpReportInfo.mHeader = "Debtors";
                mReportsArray.Add(tmpReportInfo);
            
                // 82 to 85 open SuhExcelForm with the uninvoiced-transaction types for all, guest,
                // account and company. Only 82 and 83 are filed under Debtors; 84 and 85 sit under
                // the patron and company headers.
                tmpReportInfo.mReportID = 83;
                tmpReportInfo.mName = "Uninvoiced Transactions for Guests";
                tmpReportInfo.mDescription = "This report lists all transactions that have not been invoiced and allocated to any guests within a selected date range. The effective date must fall within the selected period. Transactions recorded on a debtor account as well as reservation transactions are listed. All transactions are ordered by the effective date. User is given the option to display only charges, only payments or only expenses if not all.";
                tmpReportInfo.mHeader = "Debtors";
                mReportsArray.Add(tmpReportInfo);
            
                // Same ID as the Month End entry above, with a different name and text. The tree
                // shows both as separate leaves, while the description box shows whichever leaf is
                // selected.
                tmpReportInfo.mReportID = 1;
                tmpReportInfo.mName = "Aged Analysis";
                tmpReportInfo.mDescription = "The age analysis report consists of all invoices where an outstanding balance exists after allocation of any payment and/or expense has been processed between the user specified time period. It also reports on any payments and expenses that have been recorded and not allocated. The ageing is done using the invoice creation date as the measure of how old the debt is, and includes ageing debt for current, 30 days, 60 days, 90 days and 120 days. User is given the option of displaying all account types, only guest accounts or only company accounts. ";
                tmpReportInfo.mHeader = "Debtors";
                mReportsArray.Add(tmpReportInfo);
            
                // 47 opens SuhInvoices with AgedAnalInvoices, not the SuhAgeAnalysis form used by
                // the other aged reports in this block.
                tmpReportInfo.mReportID = 47;
                tmpReportInfo.mName = "Aged Analysis with Invoices";
                tmpReportInfo.mDescription = "The age analysis report consists of all invoices where an outstanding balance exist after allocation of any payment and/or expense has been processed. It also reports on any payments and expenses that have been recorded and not allocated. The ageing is done using the invoice creation date as the measure of how old the debt is and includes ageing for current, 30 Days, 60 Days, 90 Days and 120+ Days. Items are sorted in alphabetical order of the entity name. User is given the option to display all entities, guests only or a specific company's outstanding balances on the report.";
                tmpReportInfo.mHeader = "Debtors";
                mReportsArray.Add(tmpReportInfo);
            
                // The custom variants 23, 80 and 81 open the same SuhAgeAnalysis types as 1, 2 and
                // 78 (Aged, Staff and Patron) and add true as a second constructor argument in
                // runReport.
                tmpReportInfo.mReportID = 23;
                tmpReportInfo.mName = "Aged Analysis (Custom)";
                tmpReportInfo.mDescription = "The age analysis (custom) report consists of all invoices where an outstanding balance exists after allocation of any payment and/or expense has been processed, between the user specified time period. It also reports on any payments and expenses that have been recorded and not allocated. The ageing is done using the invoice creation date as the measure of how old the debt is, and includes ageing debt for current, 7 days, 30 days, 60 days, 90 days and 120 days. User is given the option of displaying all account types, only guest accounts or only company accounts.";
                tmpReportInfo.mHeader = "Debtors";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 115;
                tmpReportInfo.mName = "Active-Out Uninvoiced Transactions";
                // The date is built into the text when the catalogue is built. Formatting
                // DateTime.Today with a time pattern always prints 00:00:00 for the time, and the
                // day shown stays the day of the first build while the process runs.
                tmpReportInfo.mDescription = "This report generates a list of all uninvoiced transactions on reservations that are Active-Out, starting and including on the " + DateTime.Today.ToString("dd/MM/yyyy HH:mm:ss") + ". The transactions are listed in ascending numerical order according to their folio number. All active-out uninvoiced charges, expenses and payments transactions are displayed on the report.";
                tmpReportInfo.mHeader = "Debtors";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 2;
                tmpReportInfo.mName = "Staff Accounts";
                tmpReportInfo.mDescription = "Analysis of staff accounts. Includes ageing for current, 30 Days, 60 Days, 90 Days, 120 Days. ";
                tmpReportInfo.mHeader = "Debtors";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 78;
                tmpReportInfo.mName = "Patron Accounts";
                tmpReportInfo.mDescription = "Analysis of patron accounts. Includes ageing for current, 30 Days, 60 Days, 90 Days, 120 Days. ";
                tmpReportInfo.mHeader = "Debtors";
                mReportsArray.Add(tmpReportInfo);
            
                // Opens SuhAgeAnalysis with ReportName.Refunds. The date appended to the text is
                // fixed at the first build, like every date in this catalogue.
                tmpReportInfo.mReportID = 79;
                tmpReportInfo.mName = "Credit Balances";
                tmpReportInfo.mDescription = "This report generates a list of all debtors accounts that are currently in credit and where refunds are due to those debtors between the user specified date & " + DateTime.Today.Date.ToString("dd/MM/yyyy");
                tmpReportInfo.mHeader = "Debtors";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 80;
                tmpReportInfo.mName = "Staff Accounts (Custom)";
                tmpReportInfo.mDescription = "Analysis of staff accounts. Includes ageing for current, 7 Days, 30 Days, 60 Days, 90 Days, 120 Days. ";
                tmpReportInfo.mHeader = "Debtors";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 81;
                tmpReportInfo.mName = "Patron Accounts (Custom)";
                tmpReportInfo.mDescription = "Analysis of patron accounts. Includes ageing for current, 7 Days, 30 Days, 60 Days, 90 Days, 120 Days. ";
                tmpReportInfo.mHeader = "Debtors";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Patron and Employee Account Reports
                // Patron and Employee Account Reports pass only the CMS filter among the header
                // checks. That edition does not accept the header, so this block shows there for
                // no ID.
                tmpReportInfo.mReportID = 63;
                tmpReportInfo.mName = "Detailed Active Invoices";
                tmpReportInfo.mDescription = "This report generates a detailed list of all invoices created where either the effective date or the created date falls in between the user specified time period, for all patron and employee accounts only. ";
                tmpReportInfo.mHeader = "Patron and Employee Account Reports";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 64;
                tmpReportInfo.mName = "Detailed Cancelled Invoices";
                tmpReportInfo.mDescription = "This report generates a detailed list of all cancelled invoices created where either the effective date, the cancelled date or the created date falls in between the user specified time period, for all patron and employee accounts only. ";
                tmpReportInfo.mHeader = "Patron and Employee Account Reports";
                mReportsArray.Add(tmpReportInfo);
            
                // 69 and 67 open SuhExcelForm with AccountDepositApplied and
                // AccountDepositReceived. The company versions 70 and 68 use CompanyDepositApplied
                // and CompanyDepositReceived.
                tmpReportInfo.mReportID = 69;
                tmpReportInfo.mName = "Deposit Applied";
                tmpReportInfo.mDescription = "This report generates a list of all deposits that were applied during the user specified time period that only apply to patron or employee accounts.";
                tmpReportInfo.mHeader = "Patron and Employee Account Reports";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 67;
                tmpReportInfo.mName = "Deposit Received";
                tmpReportInfo.mDescription = "This report generates a list of all deposits that were received during the user specified time period that only apply to patron or employee accounts. ";
                tmpReportInfo.mHeader = "Patron and Employee Account Reports";
                mReportsArray.Add(tmpReportInfo);
            
                // Payments on accounts (57) and on companies (58) are separate SuhExcelForm types:
                // AccountsPaymentsReceived and CompaniesPaymentsReceived.
                tmpReportInfo.mReportID = 57;
                tmpReportInfo.mName = "Payments Received";
                tmpReportInfo.mDescription = "This report generates a list of all payments received on either patron or employee accounts during the user specified time period. ";
                tmpReportInfo.mHeader = "Patron and Employee Account Reports";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 84;
                tmpReportInfo.mName = "Uninvoiced Transactions";
                tmpReportInfo.mDescription = "This report generates a list of all uninvoiced Transactions that are linked to either patron or employee accounts ";
                tmpReportInfo.mHeader = "Patron and Employee Account Reports";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Company Reports (Travel Agents, Tour Operators and Corporate)
                // The long header text is matched by Contains("Company Reports") in the Company
                // and SuguA filters and by exact text in the CMS filter. Changing the prefix would
                // drop it from the first two, and changing any character would drop it from CMS.
                tmpReportInfo.mReportID = 87;
                tmpReportInfo.mName = "Commission Transactions";
                tmpReportInfo.mDescription = "This report displays all commission transactions that fall between a user specified date range." +
                                             "The user is given the option of specifying effective date or capture date. This means:If the effective date is selected all " +
                                             "commission transactions will be displayed where the effective date (The effective date is normally the departure date of a reservation " +
                                             "unless manually entered or changed) falls within the date range selected.Otherwise, if the capture date is selected all commission transactions " +
                                             "ENTERED into the system between the date range specified will be displayed.The company that makes the booking is the entity displayed on the report.";
                tmpReportInfo.mHeader = "Company Reports (Travel Agents, Tour Operators and Corporate)";
                mReportsArray.Add(tmpReportInfo);

                // Commission reports 87, 86 and 91 open SuhCommissions with Commission,
                // CommissionsOutstanding and CommissionsPaid. The dates in the descriptions of 86
                // and 91 are fixed at the first build.
                tmpReportInfo.mReportID = 86;
                tmpReportInfo.mName = "Commissions Outstanding";
                tmpReportInfo.mDescription = "This report displays a list of all the outstanding commission amounts that are payable to the companies who made bookings on the current date, the " + DateTime.Today.Date.ToString("dd/MM/yyyy") +
                                             " and have/will invoice you for their commissions. This occurs when a company makes a booking (and is entitled to a commission)" +
                                             " and the guest pays the account. Else, when one company makes the booking (and is entitled to the commission) and another company pays the account, this will also show on the report.";
                tmpReportInfo.mHeader = "Company Reports (Travel Agents, Tour Operators and Corporate)";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 91;
                tmpReportInfo.mName = "Commissions Paid or Written Off";
                tmpReportInfo.mDescription = "This report displays all paid or written off commission transactions up until the " + DateTime.Today.Date.ToString("dd/MM/yyyy") +
                                             ". The company that was owed the commission and invoiced you for the amount has been paid by you using the commission management system in Lordalia. " +
                                             "Total Commission paid off can be viewed on the report, as well as the amounts paid to each company and the guest details.";
                tmpReportInfo.mHeader = "Company Reports (Travel Agents, Tour Operators and Corporate)";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 65;
                tmpReportInfo.mName = "Active Company Invoices";
                tmpReportInfo.mDescription = "This report lists all details contained on all invoices issued to all companies between a user defined time period. Invoices are listed in ascending order of Invoice number. The report may be produced by Effective or Creation date. Effective date is the date the invoice becomes effective and is normally the same as the capture date (i.e. the date the invoice was created), but may be changed to reflect a more accurate date. The capture date may not be changed and is the date the invoice was created. The report indicates each item that was on each of these invoices as well as their amounts and the total for each individual invoice.";
                tmpReportInfo.mHeader = "Company Reports (Travel Agents, Tour Operators and Corporate)";
                mReportsArray.Add(tmpReportInfo);

                // ID 66 reuses the name "Detailed Cancelled Invoices" from ID 64 under the patron
                // header. In the tree they are told apart only by their header node.
                tmpReportInfo.mReportID = 66;
                tmpReportInfo.mName = "Detailed Cancelled Invoices";
                tmpReportInfo.mDescription = "This report list all details contained on all cancelled invoices issued to all companies between a selected date range. Invoices are listed in order of invoice number. The report may be produced by effective, cancelled or creation date. Effective date is the date the invoice becomes effective and is normally the same as the capture date (i.e. the date the invoice was created), but may be changed to reflect a more accurate date. Cancelled date is the date the invoice was cancelled on. The creation date may not be changed and is the date the invoice was created (captured). The report lists the items that were on each cancelled invoice as well as the amounts of each cancelled invoice.";
                tmpReportInfo.mHeader = "Company Reports (Travel Agents, Tour Operators and Corporate)";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 70;
                tmpReportInfo.mName = "Company Deposits Applied";
                tmpReportInfo.mDescription = "This reports lists all deposits that must be applied during a selected period. The effective date of each deposit must fall within the date range selected. The company that pays the account is the entity displayed on the report.";
                tmpReportInfo.mHeader = "Company Reports (Travel Agents, Tour Operators and Corporate)";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 68;
                tmpReportInfo.mName = "Company Deposits Received";
                tmpReportInfo.mDescription = "This report lists all deposit received within a selected date range. The Bank date is used to determine if a transaction falls within the date range. The company that pays the account is the entity displayed on the report.";
                tmpReportInfo.mHeader = "Company Reports (Travel Agents, Tour Operators and Corporate)";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 58;
                tmpReportInfo.mName = "Payments Received for Companies";
                tmpReportInfo.mDescription = "This reports lists all payments received (including deposits) within a selected date range. The bank date is used to determine if the payment falls within the period selecte all reservations with outstanding balances. The report lists all transactions per payment type for companies only.";
                tmpReportInfo.mHeader = "Company Reports (Travel Agents, Tour Operators and Corporate)";
                mReportsArray.Add(tmpReportInfo);

                // Add sits after a blank line here; the entry is stored as usual when Add runs
                // with all four fields set.
                tmpReportInfo.mReportID = 85;
                tmpReportInfo.mName = "Uninvoiced Transactions for Companies";
                tmpReportInfo.mDescription = "This report lists all transactions that have not yet been invoiced and allocated to any company within a user specified time period. The effective date of the transaction must fall within the user specified period. Transactions recorded on a debtor account as well as reservation transactions are listed on this report. User has the option of displaying only charges, expenses, or payments.";
                tmpReportInfo.mHeader = "Company Reports (Travel Agents, Tour Operators and Corporate)";
            
                mReportsArray.Add(tmpReportInfo);

                // DateTime.Now is formatted without a time part, so the text reads the same as
                // with DateTime.Today. It opens SuhRates with repType.agentRates.
                tmpReportInfo.mReportID = 14;
                tmpReportInfo.mName = "Agent Rates";
                tmpReportInfo.mDescription = "This report generates a list of all rates linked to the existing company/travel agent/tour operator accounts as well as the commission basis associated with each rate per account that was set up until: " + DateTime.Now.ToString("dd/MM/yyyy") + ".";
                tmpReportInfo.mHeader = "Company Reports (Travel Agents, Tour Operators and Corporate)";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Deposits
                // Deposits entries pass the Deposits filter through Contains and the CMS filter by
                // exact text. That edition does not accept the header, so none show there.
                tmpReportInfo.mReportID = 7;
                tmpReportInfo.mName = "Deposits Applied And Received";
                tmpReportInfo.mDescription = "This report generates a list of all applied and received deposits between a user specified time period. Deposits are divided into applied and received sections and are listed in order of the deposits capture date. The report includes a description of each deposit as well as its amount and the entity who paid the deposit.";
                tmpReportInfo.mHeader = "Deposits";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 105;
                tmpReportInfo.mName = "Deposits Held";
                tmpReportInfo.mDescription = "This report generates a list of all deposits held. This is where the deposits have already been received for current or future bookings/reservations, from and including the user specified starting date. The report includes who paid the deposit, the amount of the deposit as well as the payment type. Deposits are arranged in order of payment types & the effective dates.";
                tmpReportInfo.mHeader = "Deposits";
                mReportsArray.Add(tmpReportInfo);
            
                // Deposit reports 7, 105, 8, 46 and 149 all open SuhExcelForm, each with its own
                // ReportName value.
                tmpReportInfo.mReportID = 8;
                tmpReportInfo.mName = "Deposits Outstanding";
                tmpReportInfo.mDescription = "Outstanding deposits for a user defined period.";
                tmpReportInfo.mHeader = "Deposits";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 46;
                tmpReportInfo.mName = "Deposits on Hand at Month End";
                tmpReportInfo.mDescription = "This report generates a breakdown of all the deposits on hand at the end of a user specified month end." +
                                             "The report gives the totals of the deposits brought forward, deposits received, deposits applied and deposits carried forward and give an indication of where money is still owed.";
                tmpReportInfo.mHeader = "Deposits";
                mReportsArray.Add(tmpReportInfo);

                // 149 differs from 46 only in its ReportName in runReport:
                // MonthlyDepositsNoRefunds instead of MonthlyDeposits.
                tmpReportInfo.mReportID = 149;
                tmpReportInfo.mName = "Deposits on Hand at Month End (Excluding Refunds)";
                tmpReportInfo.mDescription = "This report generates a breakdown of all the deposits on hand at the end of a user specified month end." +
                                             "The report gives the totals of the deposits brought forward, deposits received, deposits applied and deposits carried forward and give an indication of where money is still owed. It excludes refunds.";
                tmpReportInfo.mHeader = "Deposits";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Front Desk
                // Front Desk passes only the Housekeeping filter among the header checks, and that
                // edition drops it.
                tmpReportInfo.mReportID = 26;
                tmpReportInfo.mName = "Arrivals and Departures";
                tmpReportInfo.mDescription = "This report generates a list of all reservations where the arrival or departure date falls on or between the user specified time period.\nIf the 'Check Reservation Statuses' check box is ticked, the report will only display arrivals where the status is not in-house and departures were the status is not active out or checked out.\nUser is given the option of displaying further additional columns.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                // 251 has the same text as 26 but opens SuhHouseList with ArrivalsDeparturesCustom
                // rather than ArrivalsDepartures.
                tmpReportInfo.mReportID = 251;
                tmpReportInfo.mName = "Arrivals and Departures (Custom)";
                tmpReportInfo.mDescription = "This report generates a list of all reservations where the arrival or departure date falls on or between the user specified time period.\nIf the 'Check Reservation Statuses' check box is ticked, the report will only display arrivals where the status is not in-house and departures were the status is not active out or checked out.\nUser is given the option of displaying further additional columns.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                // Opens SuhHouseList with GroupArrivalsDepartures.
                tmpReportInfo.mReportID = 27;
                tmpReportInfo.mName = "Group Arrivals and Departures";
                tmpReportInfo.mDescription = "This report generates a list of all group reservations and their respective arrival/departure dates. It includes all arrivals and departures where the arrival/departure date falls on or between the user specified datesAs well as this, the report gives an indication as to how many adults & children arrived and departed between the user specified dates that were in a group booking/reservation";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                // Opens SuhReservations with repType.BookingsAndCancellations.
                tmpReportInfo.mReportID = 254;
                tmpReportInfo.mName = "Bookings And Cancellations";
                tmpReportInfo.mDescription = "This report generates a list of all newly created and cancelled reservations where the reservation created or cancelled date falls between the user specified time period. Start & End dates are inclusive.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                // Rooming list variants 9, 208 and 212 open SuhHouseList with HouseList,
                // HouseListCustomOne and HouseListCustomTwo.
                tmpReportInfo.mReportID = 9;
                tmpReportInfo.mName = "Rooming List";
                tmpReportInfo.mDescription = "This report generates a list of all Stay Overs, Arrivals, Departures and available products from the user specified starting date.\nIf the 'Check Reservation Statuses check box is selected, the reservations status is set to In-House & the reservation is arriving on the selected start date, those reservations will show under the Stay Over section on the report.If the setting is not selected, those reservations will show under Arrivals. \nIf the 'Check In House Status' check box is selected and the reservation is departing on the selected start date & the reservations status is set to either Active or Checked Out, those reservations will not be displayed on the report.\nUser is given the option of what extra columns to include on the report. ";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 208;
                tmpReportInfo.mName = "Rooming List (Custom Layout 1)";
                tmpReportInfo.mDescription = "This report generates a list of all Stay Overs, Arrivals, Departures and available products from the user specified starting date. \nIf the 'Check Reservation Statuses check box is selected, the reservations status is set to In-House & the reservation is arriving on the selected start date, those reservations will show under the Stay Over section on the report.If the setting is not selected, those reservations will show under Arrivals. \nIf the 'Check In House Status' check box is selected and the reservation is departing on the selected start date & the reservations status is set to either Active or Checked Out, those reservations will not be displayed on the report.\nUser is given the option of what extra columns to include on the report. ";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 212;
                tmpReportInfo.mName = "Rooming List (Custom Layout 2)";
                tmpReportInfo.mDescription = "This report generates a list of all Stay Overs, Arrivals, Departures and available products from the user specified starting date.User is given the option of what extra columns to include on the report. ";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                // Housekeeping variants 29, 132, 30 and 209 all open SuhHouseList, differing only
                // in ReportName.
                tmpReportInfo.mReportID = 29;
                tmpReportInfo.mName = "Housekeeping Detailed";
                tmpReportInfo.mDescription = "This is a combined list of the arrivals, departures, stay overs and available products where the arrival date falls on or after the user specified starting date. The Report is based on reservation statuses.\nIf the 'Check Reservation Statuses check box is selected, the reservations status is set to In-House & the reservation is arriving on the selected start date, those reservations will show under the Stay Over section on the report.If the setting is not selected, those reservations will show under Arrivals. \nIf the 'Check In House Status' check box is selected and the reservation is departing on the selected start date & the reservations status is set to either Active or Checked Out, those reservations will not be displayed on the report.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 132;
                tmpReportInfo.mName = "Housekeeping Detailed (incl. Remarks)";
                tmpReportInfo.mDescription = "This is a combined list of the arrivals, departures, stayovers and available products where the arrival date falls on or after the user specified starting date. The Report is based on reservation statuses.\nIf the 'Check Reservation Statuses check box is selected, the reservations status is set to In-House & the reservation is arriving on the selected start date, those reservations will show under the Stay Over section on the report.If the setting is not selected, those reservations will show under Arrivals. \nIf the 'Check In House Status' check box is selected and the reservation is departing on the selected start date & the reservations status is set to either Active or Checked Out, those reservations will not be displayed on the report.\nRemarks on the reservations are included on this report. ";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 30;
                tmpReportInfo.mName = "Housekeeping Summarised";
                tmpReportInfo.mDescription = "This is a combined list of the arrivals, departures, stayovers and available products based on a user name. Report is based on reservation statuses.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                // Opens SuhUserTracking with ReportName.UserTracking.
                tmpReportInfo.mReportID = 28;
                tmpReportInfo.mName = "User Tracking";
                tmpReportInfo.mDescription = "This report generates a list of new reservations, new transactions, cancelled transactions and reversed transactions that were made between the user specified time period and by which user/employee it was created. The report is inclusive of the starting & ending date.User has the option to specify which lists the report should include, and these will each fall into their own excel sheet tab. The aim of this report is to keep track of which user performed specific tasks.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                // 44, 213 and 169 open SuhReservations with PaxList, QuoteEmail and
                // PaxListGroupStayovers.
                tmpReportInfo.mReportID = 44;
                tmpReportInfo.mName = "Pax List";
                tmpReportInfo.mDescription = "This report generates a list of the number of adults and children by Arrival, Stay Over and Departure Dates between a user specified time period. List is split into accommodation and conference bookings.Items are sorted according to the dates of the reservations.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 213;
                tmpReportInfo.mName = "Quote Emails";
                tmpReportInfo.mDescription = "This report shows a list of all contacts that have email addresses and are linked to quotes where the quote's created date falls in between the user selected period.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 169;
                tmpReportInfo.mName = "Pax List Group (StayOvers)";
                tmpReportInfo.mDescription = "This report generates a list of all group pax numbers associated with Stay Over Reservations, that fall within the user specified time period.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                // 121, 122 and 200 are the product availability and reservation summaries; they
                // open SuhReservations with AvailbyProdType, ReservByProdType and ResPerProd.
                tmpReportInfo.mReportID = 121;
                tmpReportInfo.mName = "Availability by Product Type";
                tmpReportInfo.mDescription = "Summary of available products/rooms grouped together by product type, between and on the user specified dates. By selecting the 'Highlight Differences' Checkbox, report will highlight all those dates where all the rooms were fully booked in red and where changes have been made since the user specified date in green.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 122;
                tmpReportInfo.mName = "Reservations by Product Type";
                tmpReportInfo.mDescription = "Summary of reservations made in rooms grouped by product type between selected dates.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 200;
                tmpReportInfo.mName = "Availability by Product";
                tmpReportInfo.mDescription = "Summary of available products/rooms by product, between and on the user specified dates. By selecting the 'Highlight Differences' Checkbox, report will highlight all those dates where all the rooms were fully booked in red and where changes have been made since the user specified date in green.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                // 207 and 210 share a description stem and both open SuhReservations, with
                // repType.MealPlan and repType.CateringForecast.
                tmpReportInfo.mReportID = 207;
                tmpReportInfo.mName = "Meal Plan";
                tmpReportInfo.mDescription = "This report generates a list of the product according to selected Meal Category.Items are sorted according to the effective date of the transaction.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 209;
                tmpReportInfo.mName = "Housekeeping Detailed (Custom Layout)";
                tmpReportInfo.mDescription = "This is a combined list of the arrivals, departures, stayovers and available products where the arrival date falls on or after the user specified starting date. The Report is based on reservation statuses.If the 'Check Reservation Statuses' check box is ticked, the report will only display in house arrivals and departures. Remarks on the reservations are included on this report. ";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 210;
                tmpReportInfo.mName = "Catering Forecast";
                tmpReportInfo.mDescription = "This report generates a list of the product according to selected Meal Category.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 223;
                tmpReportInfo.mName = "Quotes";
                tmpReportInfo.mDescription = "This report lists all quotations added to the system for the dates specified by the user.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                // 227 opens SuhReservations with GuestComments; 230 opens SuhSMSs, which takes no
                // report type.
                tmpReportInfo.mReportID = 227;
                tmpReportInfo.mName = "Guest Online Comments";
                tmpReportInfo.mDescription = "This report lists all Comments made by Guests from the 'Guest Online' Website.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 230;
                tmpReportInfo.mName = "SMSs";
                tmpReportInfo.mDescription = "This report lists all SMSs sent.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);

                // Opens SuhHouseList with HouseListSummarised.
                tmpReportInfo.mReportID = 247;
                tmpReportInfo.mName = "Rooming List Summarised";
                tmpReportInfo.mDescription = "This report lists all the arrivals, departures, stay overs where the bookings date falls on the specified starting date. Meal Plans per reservation are displayed on this report.";
                tmpReportInfo.mHeader = "Front Desk";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Invoices
                // Invoices pass the CMS filter and that edition, where 118, 119, 52 and 202 are
                // excluded, leaving 11, 10, 38, 39, 48 and 104. Every report in this block opens
                // SuhInvoices.
                tmpReportInfo.mReportID = 11;
                tmpReportInfo.mName = "Audit Trail for Invoices";
                tmpReportInfo.mDescription = "This report lists all invoices for the period selected.\nThe effective date or creation date can be used as the selection criteria.\nThe effective date is the date that appears on the invoice. It is set as the creation date unless altered.\nThe report displays the detail of all transactions that appear on the invoice.";
                tmpReportInfo.mHeader = "Invoices";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 10;
                tmpReportInfo.mName = "Audit Trail for Cancelled Invoices";
                tmpReportInfo.mDescription = "This report lists all the cancelled invoices for the period selected.\nThe effective date, cancellation or created date can be used as the selection criteria.\nThe effective date is the date that appears on the invoice. It is set as the creation date unless altered.\nThe report displays the detail of all transactions that appear on the invoice.";
                tmpReportInfo.mHeader = "Invoices";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 38;
                tmpReportInfo.mName = "Daily Invoices (by Product)";
                tmpReportInfo.mDescription = "This report lists all invoiced transactions for the period selected.\nThe effective date or capture  date can be used as the selection criteria.\nThe effective date is the date that appears on the invoice. It is set as the creation date unless altered.\nThe report displays all days within the period and all product transactions that appear on the invoice.\nA total for all Sales (charges) Expenses and Payments for each day is produced.";
                tmpReportInfo.mHeader = "Invoices";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 39;
                tmpReportInfo.mName = "Daily Invoices (by Product Type)";
                tmpReportInfo.mDescription = "This report lists all invoiced transactions for the period selected.\nThe effective or creation date can be used as the selection criteria.\nThe effective date is the date that appears on the invoice. It is set as the creation date unless altered.\nThe report displays all days within the period and a total per product type of all product types that appear on each invoice.\nA total for all Sales (charges) Expenses and Payments for each day is produced.";
                tmpReportInfo.mHeader = "Invoices";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 118;
                tmpReportInfo.mName = "Invoice Details";
                tmpReportInfo.mDescription = "This report lists all invoices per reservation within a selected period.\nThe effective or creation date can be used as the selection criteria.\nThe effective date is the date that appears on the invoice. It is set as the creation date unless altered.\nThe report displays the invoice number, effective and creation dates, user who created the invoice, folio number, arrival and departure dates, nights, guest name, account, charges, expenses, payments and the total.";
                tmpReportInfo.mHeader = "Invoices";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 119;
                tmpReportInfo.mName = "Cancelled Invoice Details";
                tmpReportInfo.mDescription = "This report lists all the cancelled invoices for the period selected.\nThe effective date, cancellation or created date can be used as the selection criteria.\nThe effective date is the date that appears on the invoice. It is set as the creation date unless altered.\nThe report displays all detail contained on an invoice including the user that cancelled the invoice and cancellation reason.";
                tmpReportInfo.mHeader = "Invoices";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 48;
                tmpReportInfo.mName = "All Invoices";
                tmpReportInfo.mDescription = "This report lists all invoices with an effective or creation date that falls within the period selected.\nThe effective date is the date that appears on the invoice. It is set as the creation date unless altered.\nThe report can be filtered by guest, account, company or all invoices.\nThe report can be summarized by product or product type.\nAll sales(charges), expenses and payments are detailed for each invoice.";
                tmpReportInfo.mHeader = "Invoices";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 52;
                tmpReportInfo.mName = "Departmental Income for All";
                tmpReportInfo.mDescription = "This report summarises all invoiced transactions by product type for the selected period.\nThe effective or capture date can be used as the selection criteria.\nThe effective date is the date that appears on the invoice. It is set as the creation date unless altered.\nThe report is produced by product type with totals for charges (sales) expenses (cos) and payments.\nA quantity is displayed which is the total quantity per product type  for the period (qty is the number of units sold or recorded for each transaction).";
                tmpReportInfo.mHeader = "Invoices";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 104;
                tmpReportInfo.mName = "Invoiced Transactions by GL Codes";
                tmpReportInfo.mDescription = "This report lists all invoiced transactions for the period selected.\nThe effective or creation date can be used as the selection criteria.\nThe effective date is the date that appears on the invoice. It is set as the creation date unless altered.\nTransactions are summarised as specified in the table “Map GL codes” table with totals for Sales (Charges), Expenses (COS) and Receipts (payments) at the end of each section.";
                tmpReportInfo.mHeader = "Invoices";
                mReportsArray.Add(tmpReportInfo);

                // Opens SuhInvoices with ReportName.CreditNotes.
                tmpReportInfo.mReportID = 202;
                tmpReportInfo.mName = "Credit Notes";
                tmpReportInfo.mDescription = "This report lists all credit notes for the selected period.";
                tmpReportInfo.mHeader = "Invoices";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Key Statistics
                // None of the header checks accept Key Statistics, and that edition drops it.
                // These reports open SuhExcelForm variants, SuhOccupancy, SuhOccupancyGraph or
                // SuReservationsAnalysis.
                tmpReportInfo.mReportID = 242;
                tmpReportInfo.mName = "Management Statistics";
                tmpReportInfo.mDescription = "This report displays all invoiced reservations, as well as any payments where the arrival or departure of the reservation date falls on or between the user specified time period.";
                tmpReportInfo.mHeader = "Key Statistics";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 12;
                tmpReportInfo.mName = "Key Statistics";
                tmpReportInfo.mDescription = "This reports selects all reservations where any part of the reservation falls within the start and end date to determine if it is included in the statistics. The bed nights is calculated by the number of adults + number of children * the number of nights of the reservation. Only those days that fall within the period selected will be calculated. The Return Guests column gets calculated by adding the bed nights for all reservations where the main guest has visited the venue on at least one previous occasion. The amount displayed is the accommodation total of all reservations and excludes taxes.";
                tmpReportInfo.mHeader = "Key Statistics";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 114;
                tmpReportInfo.mName = "Key Statistics - With Graphs";
                tmpReportInfo.mDescription = "This report generates graphs that show the statistics of room occupancy as well as accommodation value grouped by Nationality, between the user specified time period. Statistics on the report includes pax information, bed nights, room nights and accommodation values per nationality. The bed nights is calculated by the number of adults + number of children * the number of nights of the reservation. Only those days that fall within the period selected will be calculated. The Return Guests column gets calculated by adding the bed nights for all reservations where the main guest has visited the venue on at least one previous occasion. The amount displayed is the accommodation total of all reservations and excludes taxes.";
                tmpReportInfo.mHeader = "Key Statistics";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 13;
                tmpReportInfo.mName = "Key Statistics (Yearly)";
                tmpReportInfo.mDescription = "Statistics that includes pax information, bed nights, room nights and accommodation values for the user selection.";
                tmpReportInfo.mHeader = "Key Statistics";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 176;
                tmpReportInfo.mName = "Key Statistics (Yearly by month)";
                tmpReportInfo.mDescription = "This report displays a total of all accommodation income per month for selected criteria (such as Nationality, Business Source, Booked By) and works out the contribution of each value to the total. As an example, you can now measure the effect a certain nationality has on your overall income per month over a year. The report can also determine future business recorded.";
                tmpReportInfo.mHeader = "Key Statistics";
                mReportsArray.Add(tmpReportInfo);
                                
                // Opens SuhOccupancy, which takes no report type; the graph version, 100, opens
                // SuhOccupancyGraph.
                tmpReportInfo.mReportID = 22;
                tmpReportInfo.mName = "Occupancy (Yearly)";
                tmpReportInfo.mDescription = "This report shows the total occupancy (bed nights and room nights) per day, starting from the user specified month for the next 12 months. User is given the option to specify whether or not the report should include 'Complimentary Types' and 'Provisional Bookings'. Totals include total Bed/Room nights per month, used Bed/Room nights per month and the Occupancy % per month. ";
                tmpReportInfo.mHeader = "Key Statistics";
                mReportsArray.Add(tmpReportInfo);
            
                tmpReportInfo.mReportID = 100;
                tmpReportInfo.mName = "Occupancy Graph";
                tmpReportInfo.mDescription = "Occupancy Graph for user specified criteria.";
                tmpReportInfo.mHeader = "Key Statistics";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 162;
                tmpReportInfo.mName = "Reservations Analysis";
                tmpReportInfo.mDescription = "This report produces a summary of reservation statistics for a user specified time period and compares the statistics to 2 previous years.Analysis is grouped by Booked By and shows number of bed nights, bed nights %, nett amount and fluctuation per booked by. ";
                tmpReportInfo.mHeader = "Key Statistics";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Marketing
                // 101 and 167 open SuhMarketing with BookedBy and IntTourOperator. 174 opens
                // FennolioTransaction with OccupancyByRate.
                tmpReportInfo.mReportID = 101;
                tmpReportInfo.mName = "Booked By";
                tmpReportInfo.mDescription = "Booked by Statistics. This report selects all sales (charges) transactions where the effective date falls within the period selected (both dates inclusive). No show transactions are included. Conference accommodation charges are included, but all other conference transactions are excluded including conference venue charges.";
                tmpReportInfo.mHeader = "Marketing";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 174;
                tmpReportInfo.mName = "Occupancy by Rate";
                tmpReportInfo.mDescription = "This report displays all rate tables that have been used on reservations and then calculates the percentage each contributed to the total income generated for a month. Accommodation income was used as the only criteria when doing the calculation. The report produces a 12 month running figure starting from the month selected. Past and future performance can thus be measured.";
                tmpReportInfo.mHeader = "Marketing";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 167;
                tmpReportInfo.mName = "Int. Tour Operator";
                tmpReportInfo.mDescription = "International Tour Operator Statistics. This report selects all sales (charges) transactions where the effective date falls within the user specified period (both dates inclusive).No show transactions are included. Conference accommodation charges are included, but all other conference transactions are excluded including conference venue charges.";
                tmpReportInfo.mHeader = "Marketing";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Reservations
                // The name is built from the venue's ReservationText1 as stored, while entry 106
                // trims it. Both texts are fixed when the catalogue is first built.
                tmpReportInfo.mReportID = 173;
                tmpReportInfo.mName = mActiveVenue.ReservationText1 + " Pax List";
                tmpReportInfo.mDescription = "Generates a day by day overview of reservations between the user specified dates. Included are the reserved rooms, the names of the guests as well as the pax.";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 153;
                tmpReportInfo.mName = "Reservations Report - Weekly";
                tmpReportInfo.mDescription = "This report shows all reservations that fall in the user specified week in a calendar like fashion. A list of all rooms is shown as well as the reservations created in each one room. The Reservation status for each reservation is marked by using a colour key. ";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 165;
                tmpReportInfo.mName = "Reservations Report - Monthly";
                tmpReportInfo.mDescription = "This report shows all reservations that fall in the user specified month in a calendar like fashion. A list of all rooms is shown as well as the reservations created in each one. The Reservation status for each reservation is marked by using a colour key. ";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 152;
                tmpReportInfo.mName = "Group Forecasting Report";
                tmpReportInfo.mDescription = "This report displays all group reservations where the arrival and departure date of the reservation fall on or within the dates selected and is grouped per group reservation.";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);

                // 16, 15, 142, 42, 17 and 150 open SuhReservations with Active, CancelledTrans,
                // CancelledReport, CancTransDet, Newly and Noshow.
                tmpReportInfo.mReportID = 16;
                tmpReportInfo.mName = "Active";
                tmpReportInfo.mDescription = "All active reservations between selected dates (not cancelled reservations).";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);
                
                // 152, 151 and 157 all open FennolioOutStandingBalancesForm, told apart by
                // ReportType.
                tmpReportInfo.mReportID = 151;
                tmpReportInfo.mName = "Outstanding Balances for a specified period";
                tmpReportInfo.mDescription = "This report creates a list of all reservations that fall between a user specified time period that have outstanding balances due. The report shows a list of all the reservations details as well as the total amount outstanding.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 157;
                tmpReportInfo.mName = "All Outstanding Balances";
                tmpReportInfo.mDescription = "Display all reservations where a balance exists (including future reservations).";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 15;
                tmpReportInfo.mName = "Cancelled";
                tmpReportInfo.mDescription = "This report generates a list of all cancelled reservations where the reservation cancelation date falls between the user specified time period. Start & End dates are inclusive.All the reservations details are included in the report, such as guests name, pax, guest balance, reason for cancellation, arrival/departure dates and date reservation was cancelled on.";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 142;
                tmpReportInfo.mName = "Cancelled Percentage";
                tmpReportInfo.mDescription = "This report shows the amount of cancelled reservations expressed as a percentage. Percentage is worked out by dividing the amount ofcancelled reservations by the amount of active reservation where the arrival date falls within the user specified time period.";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 42;
                tmpReportInfo.mName = "Cancelled with Transaction Details";
                tmpReportInfo.mDescription = "All reservations cancelled between the user specified dates including the transactions of those cancelled reservations. User has the option to select whether cancelled reservations must be displayed on the report where the arrival date of the reservation falls within the specified user period or where the cancellation date falls within the user specified period.";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 17;
                tmpReportInfo.mName = "Newly Created";
                tmpReportInfo.mDescription = "This report generates a list of reservations where the date the reservation was created on falls between the user specified time period. All details of the listed reservation are displayed on the report. ";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 150;
                tmpReportInfo.mName = "No Shows";
                tmpReportInfo.mDescription = "A list of no show reservations arriving between the user specified dates, along with the reservation details. Items are arranged in ascending numerical order according to the folio number of each no show.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                // The "Reservations by" groupings (107, 108, 109, 43, 106, 123, 159, 214, 110,
                // 111, 113, 155, 156, 193, 194, 243) open SuhCompanies with a ReportName per
                // grouping. 240 is the exception and opens SuhReservations.
                tmpReportInfo.mReportID = 107;
                tmpReportInfo.mName = "Reservations by Nationality";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by nationality that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 108;
                tmpReportInfo.mName = "Reservations by Business Source";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by business source that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 109;
                tmpReportInfo.mName = "Reservations by Booked By";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by booked by that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 43;
                tmpReportInfo.mName = "Reservations by Payment Responsibility";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by payment responsibililty that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 240;
                tmpReportInfo.mName = "Reservations by Payment Percentage";
                tmpReportInfo.mDescription = "This report selects all reservations with a total room charge and what is paid to show percentage of what is paid.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                // The venue-defined label is trimmed in both name and description. runReport opens
                // SuhCompanies with ReportName.UserDefined for it.
                tmpReportInfo.mReportID = 106;
                tmpReportInfo.mName = "Reservations by " + mActiveVenue.ReservationText1.Trim();
                tmpReportInfo.mDescription = "This report selects all reservations grouped by " + mActiveVenue.ReservationText1.Trim() + " that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 123;
                tmpReportInfo.mName = "Reservations by Rate";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by rate that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 159;
                tmpReportInfo.mName = "Reservations by Employee";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by employee that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 214;
                tmpReportInfo.mName = "Reservations by Voucher";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by voucher that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";            
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 110;
                tmpReportInfo.mName = "Reservations by Type";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by type that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 111;
                tmpReportInfo.mName = "Reservations by Status";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by status that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 113;
                tmpReportInfo.mName = "Reservation List";
                tmpReportInfo.mDescription = "This report selects all reservations that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 155;
                tmpReportInfo.mName = "Reservations by Room";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by room that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 156;
                tmpReportInfo.mName = "Reservations by Room Type";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by room type that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 193;
                tmpReportInfo.mName = "Reservations by Province / State";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by province or state that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 194;
                tmpReportInfo.mName = "Reservations by Reservation Reason";
                tmpReportInfo.mDescription = "This report selects all reservations grouped by reservation reason that fall within the period selected and are related to reservations only.\nBoth dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.\nThe figures displayed reflect the totals of ALL transactions recorded on reservations selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                // 197 opens SuhHospitality and 198 opens SuhCRSTransactions; neither takes a
                // report type.
                tmpReportInfo.mReportID = 197;
                tmpReportInfo.mName = "Hospitality Report";
                tmpReportInfo.mDescription = "This report selects all conference venue and room reservations where the arrival or departure date falls between the user selected period.\nBoth dates are inclusive. This report gives you an overview of all your incoming guests as well as the details of the bookings.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 198;
                tmpReportInfo.mName = "CRS Transactions";
                tmpReportInfo.mDescription = "This report generates a list of all accommodation transactions for reservations created by external channels, where the effective date falls between the user specified period. The option is given to include payments and extras created by these channels.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                // The two trial reports are added only for one venue ID. runReport checks the same
                // ID again before opening them, so a catalogue built for that venue does nothing
                // for these IDs if another venue is active later.
                if (SdlCache.ActiveVenueID == 9098)
                {
                    tmpReportInfo.mReportID = 127;
                    tmpReportInfo.mName = "Reservations Trial";
                    tmpReportInfo.mDescription = "Reservations Trial.";
                    tmpReportInfo.mHeader = "Reservations";
                    mReportsArray.Add(tmpReportInfo);

                    tmpReportInfo.mReportID = 128;
                    tmpReportInfo.mName = "Reservations Trial Departmental";
                    tmpReportInfo.mDescription = "Reservations Trial Departmental.";
                    tmpReportInfo.mHeader = "Reservations";
                    mReportsArray.Add(tmpReportInfo);
                }

                // 224 opens SuhReservations with repType.QuotersContact; 225 and 226 use
                // RoomTypesHistory and ThreeMthForecast.
                tmpReportInfo.mReportID = 224;
                tmpReportInfo.mName = "Reservation Contact";
                tmpReportInfo.mDescription = "This report lists all reservations with the main contact details for the dates specified by the user.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 225;
                tmpReportInfo.mName = "Room Types History and Forecast";
                tmpReportInfo.mDescription = "This report selects all reservations that fall within the period selected and are related to reservations only. Both dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 226;
                tmpReportInfo.mName = "Three month Forecast";
                tmpReportInfo.mDescription = "This report selects all reservations that fall within the period selected and are related to reservations only.Both dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected. Includes Net Room Rate.";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 243;
                tmpReportInfo.mName = "Reservations by Own Website";
                tmpReportInfo.mDescription = "This report selects all reservations made on own website";
                tmpReportInfo.mHeader = "Reservations";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Revenue
                // Revenue passes the CMS filter and that edition, which excludes 141, 148, 144,
                // 40, 41 and 164 from it.
                tmpReportInfo.mReportID = 141;
                tmpReportInfo.mName = "Income Analysis by Room";
                tmpReportInfo.mDescription = "This report produces an analysis per room for a user specified month. Occupancy statistics such as number of beds available per room, number of beds booked per room and occupancy percentage per room is analysed. Income and expenses occurred for each room is shown in detail for selected month. Items in the report are order by the room (product) ID number and then by the contact ID number.";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 148;
                tmpReportInfo.mName = "Income Comparison by Product Types";
                tmpReportInfo.mDescription = "This report generates a list of all the charges, levies, expenses and payments connected to the products and are grouped together by product type. Statistics such as number of room reservations, number of available beds and room occupancy % are generated for now, last month and last year so that figures can be compared. ";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 144;
                tmpReportInfo.mName = "Income Comparison by Products";
                tmpReportInfo.mDescription = "This report generates a list of all the charges, levies, expenses and payments connected to the products and are grouped together by products. Statistics such as number of room reservations, number of available beds and room occupancy % are generated for now, last month and last year so that figures can be compared. ";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);

                // The monthly comparisons 252 and 253 open SuhExcelForm with
                // IncomeComparisonByProdMonthly and IncomeComparisonByProdTypeMonthly.
                tmpReportInfo.mReportID = 252;
                tmpReportInfo.mName = "Income Comparison by Products Monthly";
                tmpReportInfo.mDescription = "This report generates a list of all the charges, levies, expenses and payments connected to the products and are grouped together by products. Statistics such as number of room reservations, number of available beds and room occupancy % are generated for each month selected. ";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 253;
                tmpReportInfo.mName = "Income Comparison by Products Types Monthly";
                tmpReportInfo.mDescription = "This report generates a list of all the charges, levies, expenses and payments connected to the products and are grouped together by product type. Statistics such as number of room reservations, number of available beds and room occupancy % are generated for each month selected. ";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);

                // 158 and 161 share their text and open SuhCompanies with RevenueList and
                // RevenueListCustom.
                tmpReportInfo.mReportID = 158;
                tmpReportInfo.mName = "Total Revenue for a selected period";
                tmpReportInfo.mDescription = "This report selects all transactions where the effective date of the transaction falls within the period selected.\nFor payments bank date is used in the selection.\nBoth dates are inclusive.\nTransactions include reservations related, POS, Casual sales, company sales, as well as other transactions such as cancellation fees, refunds etc.";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);

                // 245 and 250 both open SuhRevenueVSBudget with -1 as the second argument, and
                // RevenueCompareBudget or DailyRevenueVSBudget as the report name.
                tmpReportInfo.mReportID = 245;
                tmpReportInfo.mName = "Revenue Centre Income vs Budget";
                tmpReportInfo.mDescription = "This report produces an income analysis by revenue centre for a specific day as well as month-to date and year-to-date and compares it to the budgeted income for the month and year. The budget figures are taken from the budget data captured.";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 161;
                tmpReportInfo.mName = "Total Revenue for a selected period - Alternate Display";
                tmpReportInfo.mDescription = "This report selects all transactions where the effective date of the transaction falls within the period selected.\nFor payments bank date is used in the selection.\nBoth dates are inclusive.\nTransactions include reservations related, POS, Casual sales, company sales, as well as other transactions such as cancellation fees, refunds etc.";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 125;
                tmpReportInfo.mName = "Revenue by Products";
                tmpReportInfo.mDescription = "This report generates a list of all revenue received from products, levies, payments and expenses and gives a comparison of today's date, last month today and last year today. Items are grouped by products.";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 126;
                tmpReportInfo.mName = "Revenue by Product Types";
                tmpReportInfo.mDescription = "This report generates a list of all revenue received from products, levies, payments and expenses and gives a comparison of today's date, last month today and last year today. Items are grouped by product types. ";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 40;
                tmpReportInfo.mName = "Room Income - Including Reservations";
                tmpReportInfo.mDescription = "This report generates a list of all accommodation income only, grouped together per rooms between and inclusive of the user specified time period. The report gives an indication of arrival & departure dates of each reservation as well as the pax and income for each one. Totals per room are included. Items are ordered according to the reservations arrival dates. User is given the option of only displaying the needed product types. ";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 41;
                tmpReportInfo.mName = "Room Income - Summarised per Room";
                tmpReportInfo.mDescription = "This report generates a summary of all accommodation income only, grouped together per room  between and inclusive of the user specified time period.  User is given the option of only displaying the needed product types. The report shows the total reservations in each room between the user specified dates as well as the total pax per room and income per room. ";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 164;
                tmpReportInfo.mName = "Revenue Forecast";
                tmpReportInfo.mDescription = "This report is a forecast of accommodation and conference revenue for the period selected. It calculates the forecast based on the rate table (or custom rate) associated with each reservation. The full value of the reservation is included in the forecast if the arrival date of the reservations falls within the period selected (both dates inclusive). The forecast is based on the rate table and a separate column is included which displays any accommodation transactions that may have been generated. Separate columns display totals for extras, expenses, levies and payments if they were recorded as transactions.";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);
                
                // ID 160 is added again under POS & Stock Control with the same name and text.
                // Both leaves run case 160, which opens FennolioTransaction with
                // TransactionsByNode, and getReportStruct resolves the ID to this Revenue entry.
                tmpReportInfo.mReportID = 160;
                tmpReportInfo.mName = "Income by Revenue Centre";
                tmpReportInfo.mDescription = "This report displays a list of all sale transactions (excluding Accommodation and Conference charges) which are effective between the user specified dates per revenue centre (as set up per Terminal). Use this report to measure your revenue for revenue groups. Included in the report are the product names, quantity sold, sales price, cost price and gross profit %.";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);

                // Empty description, so selecting this leaf shows the general notice from
                // showDescription. It opens FennolioTransaction with CashflowForecast.
                tmpReportInfo.mReportID = 229;
                tmpReportInfo.mName = "Cash flow forecast";
                tmpReportInfo.mDescription = "";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 241;
                tmpReportInfo.mName = "Manage by Department";
                tmpReportInfo.mDescription = "This report displays all income where the effective date of the transaction falls between the user specified period, and is summarised per category and split into Accommodation, Conference and POS sections. Expenses are grouped by expense types. For payments, the option is given to generate according to Effective or Bank Dates of payments and these are grouped by payment types.";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 250;
                tmpReportInfo.mName = "Daily Revenue vs Budget by Revenue Centre";
                tmpReportInfo.mDescription = "This report produces daily revenue, month to date and year to date with comparison to budget (if specified).";
                tmpReportInfo.mHeader = "Revenue";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Revenue Projections
                // A header with one entry. It passes only the CMS filter, and that edition drops
                // it. runReport opens FennolioReservationStats for it.
                tmpReportInfo.mReportID = 172;
                tmpReportInfo.mName = "Income projections for provisional and confirmed bookings";
                tmpReportInfo.mDescription = "This report displays revenue and occupancy details for provisional and confirmed bookings from the selected date, for the next 12 months and compares them against actuals for the previous year on a month by month basis.The report also compares the provisional and confirmed accommodation charges against budget (if captured) for the next 12 months. Rooms nights, Beds Nights and number of guests (Pax) are also displayed on the report.";
                tmpReportInfo.mHeader = "Revenue Projections";
                mReportsArray.Add(tmpReportInfo);
            #endregion
            #region Transactions
                // Transactions pass the CMS filter and that edition, where 18, 19, 21, 129 and 131
                // are excluded.
                tmpReportInfo.mReportID = 18;
                tmpReportInfo.mName = "Casual Sales";
                tmpReportInfo.mDescription = "This report generates a list of all recorded Casual Sales (Cash Sales), that do not appear on a reservation or on any accounts. The effective date of the Casual Sale must fall between the user specified time period. Included are the dates of the sales, the product sold, the transaction description, amounts and the user.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 19;
                tmpReportInfo.mName = "Reversed Transactions";
                tmpReportInfo.mDescription = "This report generates a list of all reversed transactions, displayed with the user who was responsible for reversing the transaction, as well as the amount that was reversed and the reasons for reversing the transaction.Transactions are divided into the different categories: Products, Levies, Payments and Expenses for easier navigation.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 3;
                tmpReportInfo.mName = "Per Day By Product";
                tmpReportInfo.mDescription = "Departmental values for Products (summarised daily by product), Payments, Expenses and Deposits Applied and Received.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 4;
                tmpReportInfo.mName = "Per Day By Product Type";
                tmpReportInfo.mDescription = "Departmental values for Products (summarised daily by product type), Payments, Expenses and Deposits Applied and Received.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);
                
                // Filed under Transactions, but runReport opens SuhExcelForm with
                // ReportName.TurnOver for it.
                tmpReportInfo.mReportID = 21;
                tmpReportInfo.mName = "Summarised by Reservation Date";
                tmpReportInfo.mDescription = "This enables the establishment to view the turnover for all guests within the user defined period, either where the Arrival date or the departure date falls in between the user specified period. All other reservations and transactions will be ignored. ";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 5;
                tmpReportInfo.mName = "Summarised by Product";
                tmpReportInfo.mDescription = "This report generates a list of all departmental income values for products between and including the user specified time period.The report is summarised by products and includes Levies, Payments, Expenses and Deposits Applied and Received.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 6;
                tmpReportInfo.mName = "Summarised by Product Type";
                tmpReportInfo.mDescription = "This report generates a list of all departmental income values  for products between and including the user specified time period.The report is summarised by product types and includes Levies, Payments, Expenses and Deposits Applied and Received.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 129;
                tmpReportInfo.mName = "Inhouse Reservations";
                tmpReportInfo.mDescription = "This report generates a list of all transactions recorded starting from the user specified date of all current inhouse reservations. It includes products, levies, payments and expenses and divides these into separate sections in the report. ";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 20;
                tmpReportInfo.mName = "User selected";
                tmpReportInfo.mDescription = "Enables the user to define what transaction information he or she would like to view. Use the option buttons and dropdown box to make a selection.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 103;
                tmpReportInfo.mName = "Transactions by GL Codes";
                tmpReportInfo.mDescription = "This report generates a list of all transactions grouped by their GL Code, where the effective date of the transaction falls on or between the user specified period.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);

                // 130 opens FennolioTransaction with TransactionsByReservation; 131 opens
                // SuhMonthEndReport, and 168 opens FennolioGratuitiesReport.
                tmpReportInfo.mReportID = 130;
                tmpReportInfo.mName = "Transaction Log";
                tmpReportInfo.mDescription = "This report generates a list of all the transactions that were created in the user specified time period. Each transaction is linked to which user/employee created the transaction.Cancelled or reversed transaction items are displayed in red on the report, all active transactions are displayed in black.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 131;
                tmpReportInfo.mName = "Monthly Analysis";
                tmpReportInfo.mDescription = "This report gives an overview of total income & total sales for the month specified by the user and includes deposits applied, deposits received and deposits held c/f or b/f. Totals of all payment types, charges types and expenses types that were applied during that month reflect on this report.All charges reflect at the transactions effective date and all receipts reflect the transactions capture date. Total amounts received from just accommodation or just conferences can also be viewed on the report. User is given the option of which transactions to display on the report.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 168;
                tmpReportInfo.mName = "Gratuities";
                tmpReportInfo.mDescription = "This report generates either a list of all outstanding gratuities to be paid, or a list of gratuities that were paid between a user specified date, depending on the user's choice. The report lists the names of the staff members the gratuity is assigned to, the amounts, and a total amount for all gratuities between that period or outstanding. ";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);

                // 211 and 228 open SuhExcelForm with PostedToReservations and PostedToAccounts.
                tmpReportInfo.mReportID = 211;
                tmpReportInfo.mName = "Posted to Reservations";
                tmpReportInfo.mDescription = "This report shows all the transactions that were posted to reservations from POS.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 228;
                tmpReportInfo.mName = "Posted to Accounts";
                tmpReportInfo.mDescription = "This report shows all the transactions that were posted to Accounts from POS.";
                tmpReportInfo.mHeader = "Transactions";
                mReportsArray.Add(tmpReportInfo);
            #endregion

            // Booking Status is added only for the listed venue IDs. Unlike the Trial Balance
            // check, this one reads the ID from the cache rather than from mActiveVenue. It has
            // its own header, so it forms a separate node when present, and it passes none of the
            // header checks.
            if (SdlCache.ActiveVenueID == 6825 || SdlCache.ActiveVenueID == 9045 || SdlCache.ActiveVenueID == 7045 || SdlCache.ActiveVenueID == 15547 || SdlCache.ActiveVenueID == 15731 || SdlCache.ActiveVenueID == 16072 || SdlCache.ActiveVenueID == 16633)
            {
                tmpReportInfo.mReportID = 117;
                tmpReportInfo.mName = "Booking Status";
                tmpReportInfo.mDescription = "This report will display reservation details by departure date.";
                tmpReportInfo.mHeader = "Booking Status";
                mReportsArray.Add(tmpReportInfo);

            }
            #region System
                // Single entry under System, one of the six headers that edition accepts. It opens
                // FennolioActivityLog with true.
                tmpReportInfo.mReportID = 163;
                tmpReportInfo.mName = "Employee Activity Log";
                tmpReportInfo.mDescription = "Generates a log of all active employee(s) activities for user specified dates. Log is divided into the categories: Reservation, System, Transaction, Conference & Stock. ";
                tmpReportInfo.mHeader = "System";
                mReportsArray.Add(tmpReportInfo);
            #endregion

            #region POS & Stock Control
                // POS & Stock Control passes the POS filter through Contains("Stock Control") and
                // is kept whole in that edition, because no ID in this block is on its exclusion
                // list. Most entries open StockControl with a reportType, an empty string and
                // false.
                tmpReportInfo.mReportID = 179;
                tmpReportInfo.mName = "Storage Area Variance";
                tmpReportInfo.mDescription = "The objective of this report is to establish if stock is available in each storage area to enable sales to take place. E.g. if a terminal is enabled to sell products from a specific storage area then the system will check if stock has been transferred to that storage area. The stock levels in each area is reported on as well as, the price set, the latest cost price recorded, the profit margin, the reorder level and a flag if additional products need to be transferred to the storage area.";
                tmpReportInfo.mHeader = "POS & Stock Control";            
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 180;
                tmpReportInfo.mName = "Gross Profit";
                tmpReportInfo.mDescription = "This report calculates the gross profit of all stock items sold on and between the user specified time period. The gross profit amount is calculated as follows: (Total Selling Amount) - (Average Cost price per unit x Quantity sold).  Included in the report are the products sold, quantity of each product sold, average cost price per unit & the total selling amount. Please Note : This report is date and time dependent.";
                tmpReportInfo.mHeader = "POS & Stock Control";            
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 181;
                tmpReportInfo.mName = "Top 20 Selling Products";
                tmpReportInfo.mDescription = "This report generates a list containing the top 20 most sold products within the user specified time period; ordered by the most sold product first.Products are displayed on the report either by effective or created date.";
                tmpReportInfo.mHeader = "POS & Stock Control";            
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 182;
                tmpReportInfo.mName = "Bottom Movers";
                tmpReportInfo.mDescription = "This report displays a list of the least sold products within a specific period, ordered by the least sold products first. Products are displayed based on either created date or effective date of the charge. The number of products to show on the report can be chosen (e.g. bottom 3 products only). Included in the report are the product names, quantity sold as well as the total amount received for the products sold. Products where the quantity sold is 0 in the selected time period, will not be included in this report.";
                tmpReportInfo.mHeader = "POS & Stock Control";            
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 183;
                tmpReportInfo.mName = "Highest Profit Items";
                tmpReportInfo.mDescription = "This report displays a list of the highest profit generating products within a user specified period; ordered by the products with the highest profit first.Included in the report are the product names, the quantity of each product sold and the gross profit per product sold. The gross profit is calculated as follows : (Total Selling Amount) - (Average Cost price per unit x Quantity sold).  User can specify the number of products to show on the report (e.g. top 3 products only).";
                tmpReportInfo.mHeader = "POS & Stock Control";            
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 185;
                tmpReportInfo.mName = "Issued Stock";
                tmpReportInfo.mDescription = "This report displays a list of all stock issued within the user specified time period. Included in the report are the products issued, the quantity of each issued, from what storage it was issued as well as the reasons for issuing out the stock. Option exists to display stock issued only by a certain employee or all employees.";
                tmpReportInfo.mHeader = "POS & Stock Control";           
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 220;
                tmpReportInfo.mName = "Issued Stock Per User";
                tmpReportInfo.mDescription = "This report displays a list of all stock issued per user within the user specified time period. Included in the report are the products issued, the quantity of each issued, from what storage it was issued as well as the reasons for issuing out the stock.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 186;
                tmpReportInfo.mName = "Goods Received";
                tmpReportInfo.mDescription = "This report displays a list of all stock received within the user specified time period. Included in the report are the details of every goods received entry recorded on the system. The report can be sorted according to names of suppliers or receival dates. The option is given to show only goods received entries logged for a certain user or for all users. ";
                tmpReportInfo.mHeader = "POS & Stock Control";            
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 221;
                tmpReportInfo.mName = "Goods Received Per Category";
                tmpReportInfo.mDescription = "This report displays a list of all stock received per category within the user specified time period. Included in the report are the details of every goods received entry recorded on the system.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 217;
                tmpReportInfo.mName = "Goods Received Per Supplier";
                tmpReportInfo.mDescription = "This report displays a list of all stock received per supplier within the user specified time period. Included in the report are the details of every goods received entry recorded on the system.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 215;
                tmpReportInfo.mName = "Goods Returned";
                tmpReportInfo.mDescription = "This report displays a list of all stock returned within the user specified time period. Included in the report are the details of every goods returned entry recorded on the system. The report can be sorted according to names of suppliers or receival dates. The option is given to show only goods returned entries logged for a certain user or for all users. ";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 187;
                tmpReportInfo.mName = "Income Analysis";
                tmpReportInfo.mDescription = "This report produces an analysis by product for a selected period. Income and expenses occurred for each product is analysed and displayed. The total Gross and Net profit for that period is calculated for the sake of analysis. Please Note : This report is date and time dependent. ";
                tmpReportInfo.mHeader = "POS & Stock Control";            
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 219;
                tmpReportInfo.mName = "Income Analysis By Category";
                tmpReportInfo.mDescription = "This report produces an analysis by product, grouped by category for a selected period. Income and expenses occurred for each product is analysed and displayed. The total Gross and Net profit for that period is calculated for the sake of analysis. Please Note : This report is date and time dependent. ";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 188;
                tmpReportInfo.mName = "Stock Loss";
                tmpReportInfo.mDescription = "This report displays a list of all stock loss entries that were recorded in the user selected time period. Stock losses occur where negative variances exist when stock takes are completed or when charges are reversed in your POS and not returned into stock. Included in the report are the products, the quantity that was lost, the value of the loss as well as the reason given.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 189;
                tmpReportInfo.mName = "Daily Prep Sheet";
                tmpReportInfo.mDescription = "This report displays a list of all products in each storage area to determine which products need to be replaced and where. Included in the report are quantities sold, opening balances and the remaining balance in the specific storage area. Products that have reached their re-order levels will be indicated on the report.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 191;
                tmpReportInfo.mName = "Voided / Changed POS Transactions";
                tmpReportInfo.mDescription = "This report generates a list of stock transactions that were voided from the POS. Included in the report are the products, the dates the transactions were voided on, the amount, the users who voided the transactions & the reasons for voiding them.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 203;
                tmpReportInfo.mName = "Stock Transfer";
                tmpReportInfo.mDescription = "This report generates a list of all stock that was transferred from one storage area to another, using the Transfer Stock function in RES. Products included in this report are those, where the transfer date of the product falls between the user specified period.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 204;
                tmpReportInfo.mName = "Stock Variances";
                tmpReportInfo.mDescription = "This report lists all stock variances from the selected stock take date for each product. Included in the report are the balances before the stock take, the units recorded, the variances for each product included in the stock take as well as the variance reasons.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);
                
                // Stock On Hand is the only StockControl report opened with true as its last
                // argument.
                tmpReportInfo.mReportID = 205;
                tmpReportInfo.mName = "Stock On Hand";
                tmpReportInfo.mDescription = "This report lists all products where there is stock on hand available for the product. Included in the report are the products ordered by category, the storage areas, units available, portions available (smaller unit products),  measurements, total cost value of the available stock, average cost price of the available stock, lastest cost price (taken from the latest goods received entry), total selling value and the selling price ( from the default rate).";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 218;
                tmpReportInfo.mName = "Stock On Hand Per Product";
                tmpReportInfo.mDescription = "This report lists all products where there is stock on hand available in any storage area for the product. Included in the report are the products ordered by category, units available, portions available (smaller unit products),  measurements, total cost value of the available stock, average cost price of the available stock, lastest cost price (taken from the latest goods received entry), total selling value and the selling price ( from the default rate).";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 206;
                tmpReportInfo.mName = "Stock Margins";
                tmpReportInfo.mDescription = "This report displays a list of all the stock products. Included in the report are the product names, product descriptions, categories, sub-categories, stock on hand, storage areas, cost prices (last purchase price), selling prices (default rate), profit margin % and profit amounts.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                // Second entry for ID 160; see the Revenue block. Both leaves run the same case.
                tmpReportInfo.mReportID = 160;
                tmpReportInfo.mName = "Income by Revenue Centre";
                tmpReportInfo.mDescription = "This report displays a list of all sale transactions (excluding Accommodation and Conference charges) which are effective between the user specified dates per revenue centre (as set up per Terminal). Use this report to measure your revenue for revenue groups. Included in the report are the product names, quantity sold, sales price, cost price and gross profit %.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 222;
                tmpReportInfo.mName = "Income by Sales Type";
                tmpReportInfo.mDescription = "This report displays a list of your POS income by Sales Type (Sit Downs, Take Outs or Cash Sales) which were created in between the user selected period. The report is ordered by date and then by table ID.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);
                
                tmpReportInfo.mReportID = 216;
                tmpReportInfo.mName = "Covers";
                tmpReportInfo.mDescription = "This report generates a list of all recorded covers of POS tables. The effective date of the sale must fall between the user specified time period. Included are the dates of the sales, the product sold, the transaction description, amounts and the user.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 231;
                tmpReportInfo.mName = "Recipe Products";
                tmpReportInfo.mDescription = "This report displays a list of each recipe with the Cost Price, Selling Price and GP%. \nAlong with any products linked to that recipe.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                // 232 and 236 run only after the server reports at least one processed stock
                // close. Otherwise runReport shows an error and opens nothing.
                tmpReportInfo.mReportID = 232;
                tmpReportInfo.mName = "Sales & Stock Analysis - By Storage area";
                tmpReportInfo.mDescription = "This report produces an analysis of your stock position at a selected day - end by storage area and product\nOnly active transactions for the day-end selected that are stock controlled are used in the calculation.\nOpening stock is the closing stock of the previous day - end.If this is the first time, then this value will be calculated by using the stock on hand figures\nThe report is sorted by storage area / main category / product sequence \nVariance cost is the cost price entered when variances are captured\nAverage cost is the cost of ALL product movement(purchased, sold, issued etc) added together and divided by the qty to determine the average cost price\nAverage selling price consists of a total of sales items divided by the qty sold to determine the average selling price.\nAverage GP % (Gross Profit) is calculated by using sales items only and the cost price recorded on such sales items to calculate the GP % \nStock control products not accounted for are sold via the reservation system or conference management system and not via the POS system.This resulted in those sales NOT deducted from stock";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 236;
                tmpReportInfo.mName = "Sales & Stock Analysis - Unprocessed Sales";
                tmpReportInfo.mDescription = "This report produces a breakdown of all product sales that were not stock controlled.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 237;
                tmpReportInfo.mName = "Pricelist Report";
                tmpReportInfo.mDescription = "This report produces a breakdown of the product's on the selected or all rates, cost price and selling price included.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 238;
                tmpReportInfo.mName = "Issued Stock by Reasons";
                tmpReportInfo.mDescription = "This report displays a list of all stock issued within the user specified time period. Included in the report are the products issued, the quantity of each issued, from what storage it was issued as well as the reasons for issuing out the stock. Option exists to select one or all reasons, grouped accordingly.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 239;
                tmpReportInfo.mName = "Issued Stock by Storage Area";
                tmpReportInfo.mDescription = "This report displays a list of all stock issued within the user specified time period. Included in the report are the products issued, the quantity of each issued, from what storage it was issued as well as the reasons for issuing out the stock. Option exists to select one or all storage areas, grouped accordingly.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                tmpReportInfo.mReportID = 246;
                tmpReportInfo.mName = "Income by Type";
                tmpReportInfo.mDescription = "This report displays all tables by table type e.g Sit Down / Sale / Take Out / Delivery. It also displays the sales, expenses and payments on the tables by creation date of the " +
                                                "transactions which should fall within the user selected period. This report excludes deleted tables.";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);

                // Empty description, so the general notice is shown for this report.
                tmpReportInfo.mReportID = 248;
                tmpReportInfo.mName = "Promotional Loss";
                tmpReportInfo.mDescription = "";
                tmpReportInfo.mHeader = "POS & Stock Control";
                mReportsArray.Add(tmpReportInfo);
            #endregion
        }

        /// <summary>
        /// Fills one tree according to mFilter. For ReportFilter.Favourite it loads the active
        /// user's favourites and hands over to loadFavorites. Otherwise it needs a report path from
        /// the cache, builds the catalogue if it is empty and creates the report folder. It then
        /// walks the catalogue in order, adding a header node each time an accepted entry's header
        /// differs from the last accepted one, plus a leaf tagged with the entry. The tree is
        /// sorted at the end.
        /// </summary>
        private void loadReports()
        {
            TreeView activeTreeView;
            // Number of header nodes added so far. The current header is at index currentCount -
            // 1, which holds only because nodes are appended in order and the tree is not sorted
            // until the loop ends.
            int currentCount = 0;
            // Header of the last accepted entry. It starts empty, and no catalogue header is
            // empty, so the first accepted entry always opens a node.
            string currentHeader = "";
            string nextHeader = "";

            // IDs hidden in that edition even when their header is accepted.
            List<int> tmpHKEReport = new List<int>();

            if (mFilter == ReportFilter.Favourite)
            {
                // Favourites are read for the logged-in user, because under a filter the user box
                // is hidden and cannot choose anyone else.
                mReportFavorites = SdlDB.DBServer.LoadReportFavourites(SdlCache.ActiveUser.UserID);
                loadFavorites();
                return;
            }
            else
            {
                // With no report path configured, the method stops before building the catalogue
                // or creating a folder, and the tree keeps whatever it held.
                if (SdlCache.GetReportPath() == "")
                    return;

                // Builds the shared catalogue on first use; later forms in the same process reuse
                // it.
                if (mReportsArray.Count == 0)
                {
                    createReports();
                }

                // The report output folder is created on demand. Directory.CreateDirectory also
                // creates any missing parent folders.
                if (!Directory.Exists(SdlCache.GetReportPath()))
                    Directory.CreateDirectory(SdlCache.GetReportPath());
            }

            // ReportTreeView is used only in the editor layout; every filtered view draws into
            // CustomTreeView.
            if (mFilter == ReportFilter.None)
                activeTreeView = ReportTreeView;
            else
                activeTreeView = CustomTreeView;

            // BeginUpdate stops repainting while many nodes are added. EndUpdate after Sort
            // repaints once.
            activeTreeView.BeginUpdate();
            // Clearing first means a repeated call does not duplicate nodes.
            activeTreeView.Nodes.Clear();



            foreach (ReportInfo ri in mReportsArray)
            {
                // The root entry is never shown.
                if (ri.mReportID == 124)
                    continue;
                

                // An entry without a header has no node to go under, and the Contains checks below
                // need a non-null header.
                if (ri.mHeader == null)
                    continue;

                // In this edition the edition check replaces the filter entirely: only six headers
                // pass, whatever mFilter is, and the listed IDs are then removed.
                if (SdlDB.CurrentApp == FennolioGeneric.apps.App_SuH_Lordalia_Haven_Edition)
                {
                    if (ri.mHeader != "Debtors" && ri.mHeader != "Invoices" && ri.mHeader != "Revenue" && ri.mHeader != "POS & Stock Control" && ri.mHeader != "System" && ri.mHeader != "Transactions")
                        continue;

                    tmpHKEReport.Add(14);
                    tmpHKEReport.Add(57);
                    tmpHKEReport.Add(67);
                    tmpHKEReport.Add(68);
                    tmpHKEReport.Add(69);
                    tmpHKEReport.Add(70);
                    tmpHKEReport.Add(78);
                    tmpHKEReport.Add(81);
                    tmpHKEReport.Add(118);
                    tmpHKEReport.Add(119);
                    tmpHKEReport.Add(52);
                    tmpHKEReport.Add(202);

                    //Revernue
                    tmpHKEReport.Add(141);
                    tmpHKEReport.Add(40);
                    tmpHKEReport.Add(41);
                    tmpHKEReport.Add(164);

                    //Transactions
                    tmpHKEReport.Add(18);
                    tmpHKEReport.Add(19);
                    tmpHKEReport.Add(21);
                    tmpHKEReport.Add(129);
                    tmpHKEReport.Add(131);

                    tmpHKEReport.Add(115);
                    tmpHKEReport.Add(83);
                    tmpHKEReport.Add(144);
                    tmpHKEReport.Add(148);

                    // For example, ID 83 passes the Debtors header check but is found in this list
                    // and skipped, while ID 82 under the same header is kept.
                    if (tmpHKEReport.Contains(ri.mReportID))
                        continue;
                }
                else 
                {
                    // With mFilter None, or any filter value that has no branch here, every entry
                    // with a header passes.
                    if (mFilter == ReportFilter.Reservations)
                    {
                        // Exact match, so only the "Reservations" header passes.
                        if (ri.mHeader != "Reservations")
                            continue;
                    }
                    else if (mFilter == ReportFilter.Housekeeping)
                    {
                        // The housekeeping view shows only Front Desk entries.
                        if (ri.mHeader != "Front Desk")
                            continue;
                    }
                    else if (mFilter == ReportFilter.Debtors)
                    {
                        // Contains tests the header, not the name, so Month End's "Debtors Aged
                        // Analysis" does not pass; in this catalogue only the header "Debtors"
                        // contains the word.
                        if (!ri.mHeader.Contains("Debtors"))
                            continue;
                    }
                    else if (mFilter == ReportFilter.Deposits)
                    {
                        // Only the "Deposits" header contains this word in the catalogue.
                        if (!ri.mHeader.Contains("Deposits"))
                            continue;
                    }
                    else if (mFilter == ReportFilter.Company)
                    {
                        // Matches the long company header by its prefix.
                        if (!ri.mHeader.Contains("Company Reports"))
                            continue;
                    }
                    else if (mFilter == ReportFilter.MonthEnd)
                    {
                        // Exact match on the Month End header.
                        if (ri.mHeader != "Month End")
                            continue;
                    }
                    else if (mFilter == ReportFilter.CMS)
                    {
                        // Accepts nine named headers. Conference, Contacts and Accounts, Front
                        // Desk, Key Statistics, Marketing, Reservations, Booking Status, System
                        // and POS & Stock Control are left out.
                        if (ri.mHeader != "Debtors" && ri.mHeader != "Patron and Employee Account Reports" && ri.mHeader != "Company Reports (Travel Agents, Tour Operators and Corporate)" &&
                            ri.mHeader != "Deposits" && ri.mHeader != "Invoices" && ri.mHeader != "Revenue" && ri.mHeader != "Month End" &&
                            ri.mHeader != "Transactions" && ri.mHeader != "Revenue Projections")
                            continue;
                    }
                    else if (mFilter == ReportFilter.SuguA)
                    {
                        // Union of the Company and Debtors checks: an entry passes if its header
                        // contains either text.
                        if (!ri.mHeader.Contains("Company Reports")
                                && !ri.mHeader.Contains("Debtors"))
                            continue;
                    }
                    else if (mFilter == ReportFilter.POS)
                    {
                        // Matches "POS & Stock Control" by its last two words.
                        if (!ri.mHeader.Contains("Stock Control"))
                            continue;
                    }

                }

                // Each header's entries must be consecutive in mReportsArray to share one node.
                // For example, Debtors entries 82 to 81 all land under the single node opened by
                // 82.
                nextHeader = ri.mHeader;
                if (nextHeader != currentHeader)
                {
                    currentHeader = nextHeader;
                    activeTreeView.Nodes.Add(nextHeader);
                    // Catalogue header nodes get a null Tag, which is how the double-click, Add
                    // and selection handlers tell them apart from report leaves.
                    activeTreeView.Nodes[currentCount].Tag = null;
                    currentCount++;
                }

                // Adds the leaf under the newest header node and tags it with the entry, so
                // double-click, Add and the description box can read the ReportInfo back from Tag.
                activeTreeView.Nodes[currentCount - 1].Nodes.Add(ri.mName);
                activeTreeView.Nodes[currentCount - 1].Nodes[activeTreeView.Nodes[currentCount - 1].Nodes.Count - 1].Tag = ri;
            }

            // Sort orders header nodes and their leaves alphabetically by text at every level. It
            // runs after the loop because the index arithmetic above assumes insertion order.
            activeTreeView.Sort();
            activeTreeView.EndUpdate();

            // When only one header passed, as with the Reservations or Month End filters, it is
            // expanded so its reports show at once.
            if (activeTreeView.Nodes.Count == 1)
            {
                activeTreeView.ExpandAll();
            }

            // An empty tree, for example when every entry was filtered out, skips the scroll.
            if (activeTreeView.Nodes.Count > 0)
            {
                activeTreeView.Nodes[0].EnsureVisible();
            } 

            // Refreshes button states, since the selection may have been cleared with the nodes.
            doEnables();
        }
        #endregion

        /// <summary>
        /// Resets the description box to the general notice. It is called during setup and at the
        /// start of every selection change in either tree.
        /// </summary>
        private void removeObjects()
        {
            showDescription("");
        }

        #region Reports->RunReport
        /// <summary>
        /// Opens the dialog or runs the report for the given ID. The output format is written to
        /// the shared FennolioExcelApplication1 setting before the dialog opens, so the chosen radio
        /// button applies to that run. IDs with no case fall through and nothing happens.
        /// </summary>
        private void runReport(ReportInfo reportInfo)
        {
            // The cursor in effect is saved here and restored after the switch, so the wait cursor
            // stays up while the report form is created and shown.
            Cursor c = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            // Browser and CSV take priority in that order; if neither is checked, the Excel format
            // is used.
            if (BrowserRadioButton.Checked)
                FennolioExcelApplication1.mReportFormatType = ReportFormatTypes.rfmtBrowser;
            else if (CSVRadioButton.Checked)
                FennolioExcelApplication1.mReportFormatType = ReportFormatTypes.rfmtCSV;
            else
                FennolioExcelApplication1.mReportFormatType = ReportFormatTypes.rfmtExcel;

            // Each ID maps to one report form and a report-type value. Most forms are shown modal
            // with this form as owner, so the picker waits until they close. The IDs are the ones
            // set in createReports, not tree positions, so renaming or moving an entry needs no
            // change here, but changing its ID does.
            switch (reportInfo.mReportID)
            {
                #region Reservations
                    // 154 is catalogued under Contacts and Accounts as "Birthdays & Anniversaries"
                    // and opens the reminders form.
                    case 154:
                        FennolioRemindersForm reminders = new FennolioRemindersForm();
                        reminders.ShowDialog(this);
                        break;
                    // 153 and 165 share FennolioBookingsForm; true gives the weekly view and false
                    // the monthly one.
                    case 153:
                        FennolioBookingsForm weeklyBookings = new FennolioBookingsForm(true);
                        weeklyBookings.ShowDialog(this);
                        break;
                    case 165:
                        FennolioBookingsForm monthlyBookings = new FennolioBookingsForm(false);
                        monthlyBookings.ShowDialog(this);
                        break;
                    // Three reports share FennolioOutStandingBalancesForm, told apart by
                    // ReportType: GroupForecast, PeriodOutstandingBalances and
                    // AllOutstandingBalances.
                    case 152:
                        FennolioOutStandingBalancesForm groupForecast = new FennolioOutStandingBalancesForm(ReportType.GroupForecast);
                        groupForecast.ShowDialog(this);
                        break;
                    case 151:
                        FennolioOutStandingBalancesForm periodBalances = new FennolioOutStandingBalancesForm(ReportType.PeriodOutstandingBalances);
                        periodBalances.ShowDialog(this);
                        break;
                    case 157:
                        FennolioOutStandingBalancesForm allBalances = new FennolioOutStandingBalancesForm(ReportType.AllOutstandingBalances);
                        allBalances.ShowDialog(this);
                        break;
                #endregion
                #region Month End
                    // The month-end reports use SuhMonthEnds with a ReportName. The catalogue
                    // lists them under Month End.
                    case 166:
                        SuhMonthEnds monthEndBalances = new SuhMonthEnds(ReportName.MonthEndBalance);
                        monthEndBalances.ShowDialog(this);
                        break;
                    case 134:
                        SuhMonthEnds monthEndMovement = new SuhMonthEnds(ReportName.DebtorsMonthlyMovement);
                        monthEndMovement.ShowDialog(this);
                        break;
                    case 135:
                        SuhMonthEnds incomeReport = new SuhMonthEnds(ReportName.IncomeReport);
                        incomeReport.ShowDialog(this);
                        break;
                    case 136:
                        SuhMonthEnds cashflowDetail = new SuhMonthEnds(ReportName.CashFlowDetail);
                        cashflowDetail.ShowDialog(this);
                        break;
                    case 137:
                        SuhMonthEnds cashflowSummary = new SuhMonthEnds(ReportName.CashFlowSummary);
                        cashflowSummary.ShowDialog(this);
                        break;
                    case 145:
                        SuhMonthEnds fullSummary = new SuhMonthEnds(ReportName.FullSummary);
                        fullSummary.ShowDialog(this);
                        break;
                    case 146:
                        SuhMonthEnds accountSummary = new SuhMonthEnds(ReportName.AccountSummary);
                        accountSummary.ShowDialog(this);
                        break;
                    case 177:
                        SuhMonthEnds groupSummary = new SuhMonthEnds(ReportName.GroupSummary);
                        groupSummary.ShowDialog(this);
                        break;
                    case 178:
                        SuhMonthEnds groupAccountSummary = new SuhMonthEnds(ReportName.GroupAccountSummary);
                        groupAccountSummary.ShowDialog(this);
                        break;

                    // 244 is reachable only where createReports listed it, that is, for the two
                    // venue IDs checked there.
                    case 244:
                        SuhMonthEnds trialBalance = new SuhMonthEnds(ReportName.TrialBalance);
                        trialBalance.ShowDialog(this);
                        break;
                    // No dialog is shown here: RunReport is called directly on the new object,
                    // with no owner window.
                    case 190:
                        FennolioAllUnallocatedDebtors allOutstanding = new FennolioAllUnallocatedDebtors();
                        allOutstanding.RunReport();
                        break;
                    // Tax return invoices are a Month End entry served by SuhInvoices.
                    case 147:
                        SuhInvoices taxReturn = new SuhInvoices(SuhInvoices.ReportName.TaxReturn);
                        taxReturn.ShowDialog(this);
                        break;
                #endregion
                #region KeyStatistics
                    // 21 is listed under Transactions as "Summarised by Reservation Date" and uses
                    // the TurnOver report type.
                    case 21:
                        SuhExcelForm turnOver = new SuhExcelForm(SuhExcelForm.ReportName.TurnOver);
                        turnOver.ShowDialog(this);
                        break;
                    // 12 and 13 open SuhExcelForm with the key statistics types; 114 and 176
                    // further down use KeyStatisticsOption and KeyStatisticsYearlyPerMonth.
                    case 12:
                        SuhExcelForm keyStatistics = new SuhExcelForm(SuhExcelForm.ReportName.KeyStatisticsCheckBox);
                        keyStatistics.ShowDialog(this);
                        break;
                    case 13:
                        SuhExcelForm keyStatisticsYearly = new SuhExcelForm(SuhExcelForm.ReportName.KeyStatisticsYearly);
                        keyStatisticsYearly.ShowDialog(this);
                        break;
                #endregion
                #region Housekeeping

                    // Rooming list variants share SuhHouseList, differing only in ReportName.
                    case 9:
                        SuhHouseList rooming = new SuhHouseList(SuhHouseList.ReportName.HouseList);
                        rooming.ShowDialog(this);
                        break;
                    case 208:
                        SuhHouseList roomingOne = new SuhHouseList(SuhHouseList.ReportName.HouseListCustomOne);
                        roomingOne.ShowDialog(this);
                        break;
                    case 212:
                        SuhHouseList roomingTwo = new SuhHouseList(SuhHouseList.ReportName.HouseListCustomTwo);
                        roomingTwo.ShowDialog(this);
                        break;
                    // 173 is the pax list whose name comes from the venue's ReservationText1; its
                    // form takes no report type.
                    case 173:
                        SuhReservationTextPax reservationTextPax = new SuhReservationTextPax();
                        reservationTextPax.ShowDialog(this);
                        break;
                    // 5 and 6, further down, are the departmental summaries by product and by
                    // product type.
                    case 5:
                        SuhExcelForm summarisedByProduct = new SuhExcelForm(SuhExcelForm.ReportName.DepartmentalSumByProd);
                        summarisedByProduct.ShowDialog(this);
                        break;
                    // 11 and 10 are the invoice audit trails; both open SuhInvoices.
                    case 11:
                        SuhInvoices activeDetailed = new SuhInvoices(SuhInvoices.ReportName.ActiveInvoicesDetailed);
                        activeDetailed.ShowDialog(this);
                        break;
                    case 10:
                        SuhInvoices cancDetailed = new SuhInvoices(SuhInvoices.ReportName.CancelledInvoicesDetailed);
                        cancDetailed.ShowDialog(this);
                        break;
                    // SuhAgeAnalysis serves 1, 2, 78 and 79. The custom cases 23, 80 and 81 pass
                    // true as a second argument.
                    case 1:
                        SuhAgeAnalysis agedAnalysis = new SuhAgeAnalysis(SuhAgeAnalysis.ReportName.Aged);
                        agedAnalysis.ShowDialog(this);
                        break;
                    case 2:
                        SuhAgeAnalysis staffAnalysis = new SuhAgeAnalysis(SuhAgeAnalysis.ReportName.Staff);
                        staffAnalysis.ShowDialog(this);
                        break;
                    case 7:
                        SuhExcelForm deprecAppRec = new SuhExcelForm(SuhExcelForm.ReportName.DepositsAppliedReceived);
                        deprecAppRec.ShowDialog(this);
                        break;
                    case 8:
                        SuhExcelForm depOutstanding = new SuhExcelForm(SuhExcelForm.ReportName.DepositsOutstanding);
                        depOutstanding.ShowDialog(this);
                        break;
                    case 20:
                        SuhExcelForm userSelectedReport = new SuhExcelForm(SuhExcelForm.ReportName.Transactions);
                        userSelectedReport.ShowDialog(this);
                        break;
                    case 18:
                        SuhExcelForm casualSales = new SuhExcelForm(SuhExcelForm.ReportName.CasualSales);
                        casualSales.ShowDialog(this);
                        break;
                    // 130 and 160 both use FennolioTransaction: 130 by reservation and 160 by
                    // node. 160 is reached from either of its two catalogue leaves.
                    case 130:
                        FennolioTransaction transactionLog = new FennolioTransaction(FennolioTransactionReportName.TransactionsByReservation);
                        transactionLog.ShowDialog(this);
                        break;
                    case 160:
                        FennolioTransaction transactionNodes = new FennolioTransaction(FennolioTransactionReportName.TransactionsByNode);
                        transactionNodes.ShowDialog(this);
                        break;
                    case 131:
                        SuhMonthEndReport monthEndSummary = new SuhMonthEndReport();
                        monthEndSummary.ShowDialog(this);
                        break;
                    case 168:
                        FennolioGratuitiesReport gratuitiesReport = new FennolioGratuitiesReport();
                        gratuitiesReport.ShowDialog(this);
                        break;
                    case 19:
                        SuhExcelForm reversedTransaction = new SuhExcelForm(SuhExcelForm.ReportName.ReversedTransactions);
                        reversedTransaction.ShowDialog(this);
                        break;
                    case 6:
                        SuhExcelForm summarisedByProdType = new SuhExcelForm(SuhExcelForm.ReportName.DepartmentalSumByProdType);
                        summarisedByProdType.ShowDialog(this);
                        break;
                    // SuhReservations serves many reports; repType picks which one, here for newly
                    // created reservations.
                    case 17:
                        SuhReservations newlyCreated = new SuhReservations(repType.Newly);
                        newlyCreated.ShowDialog(this);
                        break;
                    case 150:
                        SuhReservations noShows = new SuhReservations(repType.Noshow);
                        noShows.ShowDialog(this);
                        break;
                    case 15:
                        SuhReservations cancelled = new SuhReservations(repType.CancelledTrans);
                        cancelled.ShowDialog(this);
                        break;
                    case 16:
                        SuhReservations active = new SuhReservations(repType.Active);
                        active.ShowDialog(this);
                        break;
                    // Agent rates use SuhRates with its own repType enum.
                    case 14:
                        SuhRates agentRates = new SuhRates(SuhRates.repType.agentRates);
                        agentRates.ShowDialog(this);
                        break;
                    case 3:
                        SuhExcelForm dailyByProduct = new SuhExcelForm(SuhExcelForm.ReportName.DepartmentalPerDayByProduct);
                        dailyByProduct.ShowDialog(this);
                        break;
                    case 4:
                        SuhExcelForm dailyByProdType = new SuhExcelForm(SuhExcelForm.ReportName.DepartmentalPerDayByProductType);
                        dailyByProdType.ShowDialog(this);
                        break;
                    // Yearly occupancy opens SuhOccupancy without a report type.
                    case 22:
                        SuhOccupancy occupancy = new SuhOccupancy();
                        occupancy.ShowDialog(this);
                        break;
                    // The custom aged analysis: the same Aged type as case 1, plus the extra flag.
                    case 23:
                        SuhAgeAnalysis agedAnalysisCustom = new SuhAgeAnalysis(SuhAgeAnalysis.ReportName.Aged, true);
                        agedAnalysisCustom.ShowDialog(this);
                        break;
                    case 26:
                        SuhHouseList arrivalsDepartures = new SuhHouseList(SuhHouseList.ReportName.ArrivalsDepartures);
                        arrivalsDepartures.ShowDialog(this);
                        break;
                    case 27:
                        SuhHouseList groupArrDept = new SuhHouseList(SuhHouseList.ReportName.GroupArrivalsDepartures);
                        groupArrDept.ShowDialog(this);
                        break;
                    // User tracking has its own form, SuhUserTracking.
                    case 28:
                        SuhUserTracking userTracking = new SuhUserTracking(SuhUserTracking.ReportName.UserTracking);
                        userTracking.ShowDialog(this);
                        break;
                    case 29:
                        SuhHouseList housekeepingDetailed = new SuhHouseList(SuhHouseList.ReportName.HousekeepingDetailed);
                        housekeepingDetailed.ShowDialog(this);
                        break;
                    case 132:
                        SuhHouseList housekeepingDetailedRemarks = new SuhHouseList(SuhHouseList.ReportName.HousekeepingDetailedRemarks);
                        housekeepingDetailedRemarks.ShowDialog(this);
                        break;
                    case 30:
                        SuhHouseList housekeepingSummarised = new SuhHouseList(SuhHouseList.ReportName.HousekeepingSummarised);
                        housekeepingSummarised.ShowDialog(this);
                        break;
                    case 31:
                        SuhCRM tasksAll = new SuhCRM(SuhCRM.ReportName.TasksAll);
                        tasksAll.ShowDialog(this);
                        break;
                    case 32:
                        SuhCRM tasksPending = new SuhCRM(SuhCRM.ReportName.TasksPending);
                        tasksPending.ShowDialog(this);
                        break;
                    case 33:
                        SuhCRM tasksCompleted = new SuhCRM(SuhCRM.ReportName.TasksCompleted);
                        tasksCompleted.ShowDialog(this);
                        break;
                    case 34:
                        SuhCRM tasksCancelled = new SuhCRM(SuhCRM.ReportName.TasksCancelled);
                        tasksCancelled.ShowDialog(this);
                        break;
                    case 35:
                        SuhCRM tasksOutstanding = new SuhCRM(SuhCRM.ReportName.TasksOutstanding);
                        tasksOutstanding.ShowDialog(this);
                        break;
                    case 36:
                        SuhCRM campaignList = new SuhCRM(SuhCRM.ReportName.CampaignList);
                        campaignList.ShowDialog(this);
                        break;
                    case 37:
                        SuhCRM campaignDetList = new SuhCRM(SuhCRM.ReportName.CampaignDetailedList);
                        campaignDetList.ShowDialog(this);
                        break;
                    // Daily invoice reports by product and product type, 38 and 39.
                    case 38:
                        SuhInvoices dailyActiveInvProd = new SuhInvoices(SuhInvoices.ReportName.DailyActiveInvoicesProd);
                        dailyActiveInvProd.ShowDialog(this);
                        break;
                    case 39:
                        SuhInvoices dailyActiveInvProdType = new SuhInvoices(SuhInvoices.ReportName.DailyActiveInvoicesProdType);
                        dailyActiveInvProdType.ShowDialog(this);
                        break;
                    // 144 is by product and 148 by product type; both open SuhExcelForm.
                    case 144:
                        SuhExcelForm incomeComparisonProdTypes = new SuhExcelForm(SuhExcelForm.ReportName.IncomeComparisonByProd);
                        incomeComparisonProdTypes.ShowDialog(this);
                        break;
                    case 148:
                        SuhExcelForm incomeComparisonProdType = new SuhExcelForm(SuhExcelForm.ReportName.IncomeComparisonByProdType);
                        incomeComparisonProdType.ShowDialog(this);
                        break;
                    // 141, filed under Revenue as "Income Analysis by Room", opens SuhReservations
                    // with IncomeAnalysis.
                    case 141:
                        SuhReservations incomeAnalysis = new SuhReservations(repType.IncomeAnalysis);
                        incomeAnalysis.ShowDialog(this);
                        break;
                    case 142:
                        SuhReservations cancelledReport = new SuhReservations(repType.CancelledReport);
                        cancelledReport.ShowDialog(this);
                        break;
                    case 175:
                        SuhExcelForm incomeComparisonProdTypeYearly = new SuhExcelForm(SuhExcelForm.ReportName.IncomeComparisonByProdTypeYearly);
                        incomeComparisonProdTypeYearly.ShowDialog(this);
                        break;
                    case 40:
                        SuhExcelForm roomIncomeRoomReservations = new SuhExcelForm(SuhExcelForm.ReportName.AccomIncomePerProduct);
                        roomIncomeRoomReservations.ShowDialog(this);
                        break;
                    case 41:
                        SuhExcelForm roomIncomeRoomRooms = new SuhExcelForm(SuhExcelForm.ReportName.AccomIncomePerProductSum);
                        roomIncomeRoomRooms.ShowDialog(this);
                        break;
                    // Revenue forecast opens SuhRevenueForecast without a report type.
                    case 164:
                        SuhRevenueForecast revenueForecast = new SuhRevenueForecast();
                        revenueForecast.ShowDialog(this);
                        break;
                    case 170:
                        FennolioReservationStats reservationStatistics = new FennolioReservationStats(ReservationStatsReportType.ReservationsByCompanyBookedBy);
                        reservationStatistics.ShowDialog(this);
                        break;
                    case 171:
                        FennolioReservationStats reservationStatisticsNationatilty = new FennolioReservationStats(ReservationStatsReportType.ReservationsPerNationality);
                        reservationStatisticsNationatilty.ShowDialog(this);
                        break;
                    // 172 is the only Revenue Projections entry and opens
                    // FennolioReservationStats.
                    case 172:
                        FennolioReservationStats reservationIncomeProjection = new FennolioReservationStats(ReservationStatsReportType.IncomeProjectionsForProvisionalAndConfirmedBookings);
                        reservationIncomeProjection.ShowDialog(this);
                        break;
                    case 42:
                        SuhReservations cancTrans = new SuhReservations(repType.CancTransDet);
                        cancTrans.ShowDialog(this);
                        break;
                    // 43, "Reservations by Payment Responsibility", uses SuhCompanies like the
                    // other "Reservations by" groupings.
                    case 43:
                        SuhCompanies payResponsibility = new SuhCompanies(SuhCompanies.ReportName.PayResponsibility);
                        payResponsibility.ShowDialog(this);
                        break;
                    // 240 is the one "Reservations by" entry served by SuhReservations instead of
                    // SuhCompanies.
                    case 240:
                        SuhReservations payPercentage = new SuhReservations(repType.PaymentPerBookings);
                        payPercentage.ShowDialog(this);
                        break;
                    case 44:
                        SuhReservations paxList = new SuhReservations(repType.PaxList);
                        paxList.ShowDialog(this);
                        break;
                    case 213:
                        SuhReservations quoteEmail = new SuhReservations(repType.QuoteEmail);
                        quoteEmail.ShowDialog(this);
                        break;
                    case 169:
                        SuhReservations paxListGroupStayovers = new SuhReservations(repType.PaxListGroupStayovers);
                        paxListGroupStayovers.ShowDialog(this);
                        break;
                    // 45 is listed as "Sales Revenue - RES" under Conference and uses
                    // SuhCastleReports.
                    case 45:
                        SuhCastleReports salesRev24 = new SuhCastleReports(SuhCastleReports.ReportName.SalesRevenue24H);
                        salesRev24.ShowDialog(this);
                        break;
                    // 46 and 149 are the month-end deposit reports, with and without refunds.
                    case 46:
                        SuhExcelForm monthDeposits = new SuhExcelForm(SuhExcelForm.ReportName.MonthlyDeposits);
                        monthDeposits.ShowDialog(this);
                        break;
                    case 149:
                        SuhExcelForm monthDepositsNoRefunds = new SuhExcelForm(SuhExcelForm.ReportName.MonthlyDepositsNoRefunds);
                        monthDepositsNoRefunds.ShowDialog(this);
                        break;
                    case 47:
                        SuhInvoices detAgedAnal = new SuhInvoices(SuhInvoices.ReportName.AgedAnalInvoices);
                        detAgedAnal.ShowDialog(this);
                        break;
                    case 48:
                        SuhInvoices invoices = new SuhInvoices(SuhInvoices.ReportName.Invoices);
                        invoices.ShowDialog(this);
                        break;
                    case 52:
                        SuhInvoices invDepartmental = new SuhInvoices(SuhInvoices.ReportName.InvDepartmental);
                        invDepartmental.ShowDialog(this);
                        break;
                    case 57:
                        SuhExcelForm accPaymentReceived = new SuhExcelForm(SuhExcelForm.ReportName.AccountsPaymentsReceived);
                        accPaymentReceived.ShowDialog(this);
                        break;
                    case 58:
                        SuhExcelForm compPaymentReceived = new SuhExcelForm(SuhExcelForm.ReportName.CompaniesPaymentsReceived);
                        compPaymentReceived.ShowDialog(this);
                        break;
                    // Invoice reports for accounts (63, 64) and for companies (65, 66) use
                    // separate SuhInvoices types.
                    case 63:
                        SuhInvoices detailedAcc = new SuhInvoices(SuhInvoices.ReportName.DetailedActiveAccountInvoices);
                        detailedAcc.ShowDialog(this);
                        break;
                    case 64:
                        SuhInvoices detCanAcc = new SuhInvoices(SuhInvoices.ReportName.DetailedCancelledAccountInvoices);
                        detCanAcc.ShowDialog(this);
                        break;
                    case 65:
                        SuhInvoices detailedComp = new SuhInvoices(SuhInvoices.ReportName.DetailedActiveCompanyInvoices);
                        detailedComp.ShowDialog(this);
                        break;
                    case 66:
                        SuhInvoices detCanComp = new SuhInvoices(SuhInvoices.ReportName.DetailedCancelledCompanyInvoices);
                        detCanComp.ShowDialog(this);
                        break;
                    // Deposit received and applied, split between accounts (67, 69) and companies
                    // (68, 70).
                    case 67:
                        SuhExcelForm depRecAcc = new SuhExcelForm(SuhExcelForm.ReportName.AccountDepositReceived);
                        depRecAcc.ShowDialog(this);
                        break;
                    case 68:
                        SuhExcelForm depRecComp = new SuhExcelForm(SuhExcelForm.ReportName.CompanyDepositReceived);
                        depRecComp.ShowDialog(this);
                        break;
                    case 69:
                        SuhExcelForm depAppAccounts = new SuhExcelForm(SuhExcelForm.ReportName.AccountDepositApplied);
                        depAppAccounts.ShowDialog(this);
                        break;
                    case 70:
                        SuhExcelForm depAppComp = new SuhExcelForm(SuhExcelForm.ReportName.CompanyDepositApplied);
                        depAppComp.ShowDialog(this);
                        break;
                    // Conference function reports 71 to 76 share SuhCMS.
                    case 71:
                        SuhCMS cmsDaily = new SuhCMS(SuhCMS.ReportName.Daily);
                        cmsDaily.ShowDialog(this);
                        break;
                    case 72:
                        SuhCMS cmsStatus = new SuhCMS(SuhCMS.ReportName.Status);
                        cmsStatus.ShowDialog(this);
                        break;
                    case 73:
                        SuhCMS cmsForecast = new SuhCMS(SuhCMS.ReportName.Forecast);
                        cmsForecast.ShowDialog(this);
                        break;
                    case 74:
                        SuhCMS cmsCoord = new SuhCMS(SuhCMS.ReportName.CoOrdinator);
                        cmsCoord.ShowDialog(this);
                        break;
                    case 75:
                        SuhCMS cmsCancelled = new SuhCMS(SuhCMS.ReportName.Cancelled);
                        cmsCancelled.ShowDialog(this);
                        break;
                    case 76:
                        SuhCMS cmsFuncSheet = new SuhCMS(SuhCMS.ReportName.FuncSheet);
                        cmsFuncSheet.ShowDialog(this);
                        break;
                    // 77 and 102 share SuhContacts.
                    case 77:
                        SuhContacts contactList = new SuhContacts(SuhContacts.ReportName.Contacts);
                        contactList.ShowDialog(this);
                        break;
                    case 78:
                        SuhAgeAnalysis agedAnalysisPat = new SuhAgeAnalysis(SuhAgeAnalysis.ReportName.Patron);
                        agedAnalysisPat.ShowDialog(this);
                        break;
                    case 79:
                        SuhAgeAnalysis refundsDue = new SuhAgeAnalysis(SuhAgeAnalysis.ReportName.Refunds);
                        refundsDue.ShowDialog(this);
                        break;
                    case 80:
                        SuhAgeAnalysis staffAnalysisCustom = new SuhAgeAnalysis(SuhAgeAnalysis.ReportName.Staff, true);
                        staffAnalysisCustom.ShowDialog(this);
                        break;
                    case 81:
                        SuhAgeAnalysis agedAnalysisPatCustom = new SuhAgeAnalysis(SuhAgeAnalysis.ReportName.Patron, true);
                        agedAnalysisPatCustom.ShowDialog(this);
                        break;
                    // Uninvoiced transaction reports 82 to 85 differ only in the SuhExcelForm
                    // ReportName.
                    case 82:
                        SuhExcelForm uninvTransAll = new SuhExcelForm(SuhExcelForm.ReportName.UninvoicedTransAll);
                        uninvTransAll.ShowDialog(this);
                        break;
                    case 83:
                        SuhExcelForm uninvTransGuest = new SuhExcelForm(SuhExcelForm.ReportName.UninvoicedTransGuest);
                        uninvTransGuest.ShowDialog(this);
                        break;
                    case 84:
                        SuhExcelForm uninvTransAccount = new SuhExcelForm(SuhExcelForm.ReportName.UninvoicedTransAccount);
                        uninvTransAccount.ShowDialog(this);
                        break;
                    case 85:
                        SuhExcelForm uninvTransComp = new SuhExcelForm(SuhExcelForm.ReportName.UninvoicedTransCompany);
                        uninvTransComp.ShowDialog(this);
                        break;
                    // Commission reports 86, 87 and 91 share SuhCommissions.
                    case 86:
                        SuhCommissions commissionDue = new SuhCommissions(SuhCommissions.ReportName.CommissionsOutstanding);
                        commissionDue.ShowDialog(this);
                        break;
                    case 87:
                        SuhCommissions commission = new SuhCommissions(SuhCommissions.ReportName.Commission);
                        commission.ShowDialog(this);
                        break;
                    case 91:
                        SuhCommissions commissionPaid = new SuhCommissions(SuhCommissions.ReportName.CommissionsPaid);
                        commissionPaid.ShowDialog(this);
                        break;
                    // The occupancy graph has its own form, SuhOccupancyGraph.
                    case 100:
                        SuhOccupancyGraph occGraph = new SuhOccupancyGraph(SuhOccupancyGraph.ReportName.OccupancyGraph);
                        occGraph.ShowDialog(this);
                        break;
                    // Marketing reports 101 and 167 share SuhMarketing; 174, between them, goes to
                    // FennolioTransaction.
                    case 101:
                        SuhMarketing bookedBy = new SuhMarketing(SuhMarketing.ReportName.BookedBy);
                        bookedBy.ShowDialog(this);
                        break;
                    case 174:
                        FennolioTransaction occupancyByRate = new FennolioTransaction(FennolioTransactionReportName.OccupancyByRate);
                        occupancyByRate.ShowDialog(this);
                        break;
                    case 167:
                        SuhMarketing internationalTourOp = new SuhMarketing(SuhMarketing.ReportName.IntTourOperator);
                        internationalTourOp.ShowDialog(this);
                        break;
                    case 102:
                        SuhContacts accountsList = new SuhContacts(SuhContacts.ReportName.Accounts);
                        accountsList.ShowDialog(this);
                        break;
                    // 103 lists transactions by GL code through SuhExcelForm, while 104 lists
                    // invoiced ones through SuhInvoices.
                    case 103:
                        SuhExcelForm transByGLCode = new SuhExcelForm(SuhExcelForm.ReportName.TransByGLCode);
                        transByGLCode.ShowDialog(this);
                        break;
                    case 104:
                        SuhInvoices invoiceByGLCode = new SuhInvoices(SuhInvoices.ReportName.InvoiceByGLCode);
                        invoiceByGLCode.ShowDialog(this);
                        break;
                    case 105:
                        SuhExcelForm depositsHeld = new SuhExcelForm(SuhExcelForm.ReportName.DepositsHeld);
                        depositsHeld.ShowDialog(this);
                        break;
                    // 106 is the "Reservations by" entry named from ReservationText1; its report
                    // type is UserDefined.
                    case 106:
                        SuhCompanies userDefined = new SuhCompanies(SuhCompanies.ReportName.UserDefined);
                        userDefined.ShowDialog(this);
                        break;
                    case 107:
                        SuhCompanies nationality = new SuhCompanies(SuhCompanies.ReportName.Nationality);
                        nationality.ShowDialog(this);
                        break;
                    case 108:
                        SuhCompanies busSource = new SuhCompanies(SuhCompanies.ReportName.BusinessSource);
                        busSource.ShowDialog(this);
                        break;
                    case 109:
                        SuhCompanies bookingBy = new SuhCompanies(SuhCompanies.ReportName.BookedBy);
                        bookingBy.ShowDialog(this);
                        break;
                    case 110:
                        SuhCompanies resType = new SuhCompanies(SuhCompanies.ReportName.ReservationType);
                        resType.ShowDialog(this);
                        break;
                    // 243, reservations made on the venue's own website, uses SuhCompanies with
                    // OwnWebsite.
                    case 243:
                        SuhCompanies ownWebsite = new SuhCompanies(SuhCompanies.ReportName.OwnWebsite);
                        ownWebsite.ShowDialog(this);
                        break;
                    case 111:
                        SuhCompanies resStatus = new SuhCompanies(SuhCompanies.ReportName.ReservationStatuses);
                        resStatus.ShowDialog(this);
                        break;
                    // 158 and 161 are the two total revenue displays; 138 and 139 below are their
                    // CMS counterparts.
                    case 158:
                        SuhCompanies revenueList = new SuhCompanies(SuhCompanies.ReportName.RevenueList);
                        revenueList.ShowDialog(this);
                        break;
                    // SuhRevenueVSBudget receives -1 as its second argument, here and for 250.
                    case 245:
                        SuhRevenueVSBudget revenueVsBudget = new SuhRevenueVSBudget(SuhRevenueVSBudget.ReportName.RevenueCompareBudget, -1);
                        revenueVsBudget.ShowDialog(this);
                        break;
                    case 161:
                        SuhCompanies revenueListCustom = new SuhCompanies(SuhCompanies.ReportName.RevenueListCustom);
                        revenueListCustom.ShowDialog(this);
                        break;
                    case 138:
                        SuhCompanies revenueCms = new SuhCompanies(SuhCompanies.ReportName.RevenueListCMS);
                        revenueCms.ShowDialog(this);
                        break;
                    case 139:
                        SuhCompanies revenueCMSCustom = new SuhCompanies(SuhCompanies.ReportName.RevenueListCMSCustom);
                        revenueCMSCustom.ShowDialog(this);
                        break;
                    case 113:
                        SuhCompanies resList = new SuhCompanies(SuhCompanies.ReportName.ReservationList);
                        resList.ShowDialog(this);
                        break;
                    case 155:
                        SuhCompanies roomList = new SuhCompanies(SuhCompanies.ReportName.Room);
                        roomList.ShowDialog(this);
                        break;
                    case 156:
                        SuhCompanies roomTypeList = new SuhCompanies(SuhCompanies.ReportName.RoomType);
                        roomTypeList.ShowDialog(this);
                        break;
                    // 242 is the management statistics report, opened through SuhExcelForm.
                    case 242:
                        SuhExcelForm mgSummary = new SuhExcelForm(SuhExcelForm.ReportName.ManagementStatistics);
                        mgSummary.ShowDialog(this);
                        break;
                    case 114:
                        SuhExcelForm keyStatOption = new SuhExcelForm(SuhExcelForm.ReportName.KeyStatisticsOption);
                        keyStatOption.ShowDialog(this);
                        break;
                    case 176:
                        SuhExcelForm keyStatYearlyMonth = new SuhExcelForm(SuhExcelForm.ReportName.KeyStatisticsYearlyPerMonth);
                        keyStatYearlyMonth.ShowDialog(this);
                        break;
                    // Active-out uninvoiced transactions open SuhExcelForm.
                    case 115:
                        SuhExcelForm activeOutReport = new SuhExcelForm(SuhExcelForm.ReportName.ActiveOutUninvoicedTransactions);
                        activeOutReport.ShowDialog(this);
                        break;
                    // 117 appears only for the venue IDs listed in the Booking Status block of
                    // createReports.
                    case 117:
                        SuhCastleReports bookingStatusReport = new SuhCastleReports(SuhCastleReports.ReportName.BrareZa_Reservations);
                        bookingStatusReport.ShowDialog(this);
                        break;
                    // 118 and 119 are the invoice detail reports, active and cancelled.
                    case 118:
                        SuhInvoices detailedInvoicesActive = new SuhInvoices(SuhInvoices.ReportName.DetailedSumInvoicesActive);
                        detailedInvoicesActive.ShowDialog(this);
                        break;
                    case 119:
                        SuhInvoices detailedInvoicesCanc = new SuhInvoices(SuhInvoices.ReportName.DetailedSumInvoicesCanc);
                        detailedInvoicesCanc.ShowDialog(this);
                        break;
                    // 120 and 116 are sales revenue by invoices, for conferences and for
                    // reservations.
                    case 120:
                        SuhInvoices cmsInvoices = new SuhInvoices(SuhInvoices.ReportName.ConferenceInvoices);
                        cmsInvoices.ShowDialog(this);
                        break;
                    
                    case 116:
                        SuhInvoices rmsInvoices = new SuhInvoices(SuhInvoices.ReportName.ReservationInvoices);
                        rmsInvoices.ShowDialog(this);
                        break;
                    // 121 and 122 summarise availability and reservations by product type.
                    case 121:
                        SuhReservations availProdType = new SuhReservations(repType.AvailbyProdType);
                        availProdType.ShowDialog(this);
                        break;
                    case 122:
                        SuhReservations resProdType = new SuhReservations(repType.ReservByProdType);
                        resProdType.ShowDialog(this);
                        break;
                    // Rate, employee and voucher groupings (123, 159, 214) use SuhCompanies.
                    case 123:
                        SuhCompanies rateList = new SuhCompanies(SuhCompanies.ReportName.Rate);
                        rateList.ShowDialog(this);
                        break;
                    case 159:
                        SuhCompanies empList = new SuhCompanies(SuhCompanies.ReportName.Employee);
                        empList.ShowDialog(this);
                        break;
                    case 214:
                        SuhCompanies voucherList = new SuhCompanies(SuhCompanies.ReportName.Voucher);
                        voucherList.ShowDialog(this);
                        break;
                    // Revenue by product and by product type, 125 and 126.
                    case 125:
                        SuhExcelForm revenueByProd = new SuhExcelForm(SuhExcelForm.ReportName.RevenueByProd);
                        revenueByProd.ShowDialog(this);
                        break;
                    case 126:
                        SuhExcelForm revenueByProdType = new SuhExcelForm(SuhExcelForm.ReportName.RevenueByProdType);
                        revenueByProdType.ShowDialog(this);
                        break;
                    // The venue check repeats the one in createReports. A catalogue built for this
                    // venue still lists these IDs after a venue change, and then the case does
                    // nothing.
                    case 127:
                        if (SdlCache.ActiveVenueID == 9098)
                        {
                            SuhExcelForm resersTrial = new SuhExcelForm(SuhExcelForm.ReportName.ResersTrial);
                            resersTrial.ShowDialog(this);
                        }
                        break;
                    case 128:
                        if (SdlCache.ActiveVenueID == 9098)
                        {
                            SuhExcelForm resersTrialDept = new SuhExcelForm(SuhExcelForm.ReportName.ResersTrailDept);
                            resersTrialDept.ShowDialog(this);
                        }
                        break;
                    // 129, the in-house reservations report, opens SuhExcelForm with
                    // InhouseDebDetailed.
                    case 129:
                        SuhExcelForm inhouseReport = new SuhExcelForm(SuhExcelForm.ReportName.InhouseDebDetailed);
                        inhouseReport.ShowDialog(this);
                        break;
                    case 162:
                        SuReservationsAnalysis reservationsAnalysis = new SuReservationsAnalysis();
                        reservationsAnalysis.ShowDialog(this);
                        break;
                    // The activity log form gets true as its only argument.
                    case 163:
                        FennolioActivityLog activityLog = new FennolioActivityLog(true);
                        activityLog.ShowDialog(this);
                        break;
                    // Storage area variance has its own form, StorageAreaVariance.
                    case 179:
                        StorageAreaVariance storageVariance = new StorageAreaVariance();
                        storageVariance.ShowDialog(this);
                        break;
                    // StockControl reports take a report type, an empty string and a flag; only
                    // Stock On Hand (205) passes true.
                    case 180:
                        StockControl gp = new StockControl(StockControl.reportType.GrossProfit, "", false);
                        gp.ShowDialog(this);
                        break;
                    case 181:
                        StockControl tpProds = new StockControl(StockControl.reportType.Top20SellingProds, "", false);
                        tpProds.ShowDialog(this);
                        break;
                    case 182:
                        StockControl bottomMovers = new StockControl(StockControl.reportType.BottomMovers, "", false);
                        bottomMovers.ShowDialog(this);
                        break;
                    case 183:
                        StockControl highProfitItems = new StockControl(StockControl.reportType.HighestProfitItems, "", false);
                        highProfitItems.ShowDialog(this);
                        break;
                    case 184:
                        StockControl incomeVal = new StockControl(StockControl.reportType.IncomeValue, "", false);
                        incomeVal.ShowDialog(this);
                        break;
                    case 185:
                        StockControl issuedStock = new StockControl(StockControl.reportType.IssuedStockProducts, "", false);
                        issuedStock.ShowDialog(this);
                        break;
                    case 186:
                        StockControl goodsRec = new StockControl(StockControl.reportType.GoodsReceived, "", false);
                        goodsRec.ShowDialog(this);
                        break;
                    case 187:
                        StockControl stockIncomeAnalysis = new StockControl(StockControl.reportType.IncomeAnalysis, "", false);
                        stockIncomeAnalysis.ShowDialog(this);
                        break;
                    case 188:
                        StockControl stockLoss = new StockControl(StockControl.reportType.StockLoss, "", false);
                        stockLoss.ShowDialog(this);
                        break;
                    case 189:
                        StockControl prepSheet = new StockControl(StockControl.reportType.PrepSheet, "", false);
                        prepSheet.ShowDialog(this);
                        break;
                    case 191:
                        StockControl voidTrans = new StockControl(StockControl.reportType.VoidTransactions, "", false);
                        voidTrans.ShowDialog(this);
                        break;
                    case 192:
                        A_GLReport.RunGLCodeReport();
                        break;
                    // Province/state and reservation-reason groupings use SuhCompanies.
                    case 193:
                        SuhCompanies provinceState = new SuhCompanies(SuhCompanies.ReportName.ProvinceState);
                        provinceState.ShowDialog(this);
                        break;
                    case 194:
                        SuhCompanies resReason = new SuhCompanies(SuhCompanies.ReportName.ReservationReason);
                        resReason.ShowDialog(this);
                        break;
                    case 195:
                        StockControl stockListPerStArea = new StockControl(StockControl.reportType.StockListPerStorageArea, "", false);
                        stockListPerStArea.ShowDialog(this);
                        break;
                    case 196:
                        StockControl keyTermsPerStockCat = new StockControl(StockControl.reportType.KeyTermsAvailable, "", false);
                        keyTermsPerStockCat.ShowDialog(this);
                        break;
                    // 197 and 198 open forms without report types: SuhHospitality and
                    // SuhCRSTransactions.
                    case 197:
                        SuhHospitality hospitality = new SuhHospitality();
                        hospitality.ShowDialog(this);
                        break;
                    case 198:
                        SuhCRSTransactions crsTransactions = new SuhCRSTransactions();
                        crsTransactions.ShowDialog(this);
                        break;
                    // 200, availability by product, opens SuhReservations with ResPerProd.
                    case 200:
                        SuhReservations resProdIndiv = new SuhReservations(repType.ResPerProd);
                        resProdIndiv.ShowDialog(this);
                        break;
                    case 201:
                        FennolioReservationStats incomeNationality = new FennolioReservationStats(ReservationStatsReportType.IncomeNationalityYearly);
                        incomeNationality.ShowDialog(this);
                        break;
                    // 202, credit notes, opens SuhInvoices.
                    case 202:
                        SuhInvoices creditNotes = new SuhInvoices(SuhInvoices.ReportName.CreditNotes);
                        creditNotes.ShowDialog(this);
                        break;
                    case 203:
                        StockControl stockTransfer = new StockControl(StockControl.reportType.StockTransfer, "", false);
                        stockTransfer.ShowDialog(this);
                        break;
                    case 204:
                        StockControl varianceReport = new StockControl(StockControl.reportType.StockVariance, "", false);
                        varianceReport.ShowDialog(this);
                        break;
                    // The only StockControl call that passes true.
                    case 205:
                        StockControl stockOnHand = new StockControl(StockControl.reportType.StockOnHand, "", true);
                        stockOnHand.ShowDialog(this);
                        break;
                    case 206:
                        StockControl stockMargins = new StockControl(StockControl.reportType.StockMargins, "", false);
                        stockMargins.ShowDialog(this);
                        break;
                    // Meal plan (207) and catering forecast (210) are both SuhReservations types.
                    case 207:
                        SuhReservations mealPlan = new SuhReservations(repType.MealPlan);
                        mealPlan.ShowDialog(this);
                        break;
                    case 209:
                        SuhHouseList housekeepingDetailedCustom = new SuhHouseList(SuhHouseList.ReportName.HousekeepingCustom);
                        housekeepingDetailedCustom.ShowDialog(this);
                        break;
                    case 210:
                        SuhReservations catering = new SuhReservations(repType.CateringForecast);
                        catering.ShowDialog(this);
                        break;
                    // 211 and 228 list transactions posted from the point of sale to reservations
                    // and to accounts.
                    case 211:
                        SuhExcelForm postedToReservations = new SuhExcelForm(SuhExcelForm.ReportName.PostedToReservations);
                        postedToReservations.ShowDialog(this);
                        break;
                    case 215:
                        StockControl goodyReturned = new StockControl(StockControl.reportType.GoodReturned, "", false);
                        goodyReturned.ShowDialog(this);
                        break;
                    case 216:
                        SuhExcelForm covers = new SuhExcelForm(SuhExcelForm.ReportName.Covers);
                        covers.ShowDialog(this);
                        break;
                    // Goods received per supplier (217) and per category (221) are separate
                    // StockControl types.
                    case 217:
                        StockControl goodReceivedPerSup = new StockControl(StockControl.reportType.GoodReceivedPerSup, "", false);
                        goodReceivedPerSup.ShowDialog(this);
                        break;
                    case 218:
                        StockControl stockAvailable = new StockControl(StockControl.reportType.StockAvailable, "", false);
                        stockAvailable.ShowDialog(this);
                        break;
                    case 219:
                        StockControl incomeAnalysisByCat = new StockControl(StockControl.reportType.IncomeAnalysisByCat, "", false);
                        incomeAnalysisByCat.ShowDialog(this);
                        break;
                    case 220:
                        StockControl issuedStockPerUser = new StockControl(StockControl.reportType.IssuedStockPerUser, "", false);
                        issuedStockPerUser.ShowDialog(this);
                        break;
                    case 221:
                        StockControl goodsRecCat = new StockControl(StockControl.reportType.GoodsReceivedPerCat, "", false);
                        goodsRecCat.ShowDialog(this);
                        break;
                    // 222, income by sales type, opens FennolioTransaction with POSIncomeBySales.
                    case 222:
                        FennolioTransaction posIncomeBySales = new FennolioTransaction(FennolioTransactionReportName.POSIncomeBySales);
                        posIncomeBySales.ShowDialog(this);
                        break;
                    // Quotes and the reservation-contact report (223, 224) use SuhReservations.
                    case 223:
                        SuhReservations quotes = new SuhReservations(repType.Quotes);
                        quotes.ShowDialog(this);
                        break;
                    case 224:
                        SuhReservations quoteContacts = new SuhReservations(repType.QuotersContact);
                        quoteContacts.ShowDialog(this);
                        break;
                    case 225:
                        SuhReservations roomTypesHistory = new SuhReservations(repType.RoomTypesHistory);
                        roomTypesHistory.ShowDialog(this);
                        break;
                    case 226:
                        SuhReservations threeMthForecast = new SuhReservations(repType.ThreeMthForecast);
                        threeMthForecast.ShowDialog(this);
                        break;
                    case 227:
                        SuhReservations guestComments = new SuhReservations(repType.GuestComments);
                        guestComments.ShowDialog(this);
                        break;
                    case 228:
                        SuhExcelForm postedToAccounts = new SuhExcelForm(SuhExcelForm.ReportName.PostedToAccounts);
                        postedToAccounts.ShowDialog(this);
                        break;
                    // 229, the cash flow forecast, opens FennolioTransaction.
                    case 229:
                        FennolioTransaction cashflowForecast = new FennolioTransaction(FennolioTransactionReportName.CashflowForecast);
                        cashflowForecast.ShowDialog(this);
                        break;
                    // SMS report with no report type.
                    case 230:
                        SuhSMSs smsReport = new SuhSMSs();
                        smsReport.ShowDialog(this);
                        break;
                    case 231:
                        StockControl recipeProducts = new StockControl(StockControl.reportType.recipeProducts, "", false);
                        recipeProducts.ShowDialog(this);
                        break;
                    case 232:
                        // The Sales & Stock Analysis reports need at least one processed stock
                        // close. With a null or empty list, an error is shown and the method
                        // returns before any dialog opens.
                        List<StockCloseStockCloseListItem> tmp = SdlDB.DBServer.GetClosingStockList();
                        if (tmp == null || tmp.Count <= 0)
                        {

                            MessageBox.Show(this, "No Stock Closes have been processed before. \nFirst process a stock close and try again.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        // -1 is passed as the second argument for both analysis types.
                        SalesStockAnalysis salesStockByArea = new SalesStockAnalysis(SalesStockAnalysis.reportType.StorageArea, -1);
                        salesStockByArea.ShowDialog(this);
                        break;
                    case 236:
                         // tmp is the variable declared in the case 232 section. All sections of
                         // one switch share a scope, so this line assigns that variable instead of
                         // declaring a new one.
                         tmp = SdlDB.DBServer.GetClosingStockList();
                        if(tmp == null || tmp.Count <= 0)
                        {

                            MessageBox.Show(this, "No Stock Closes have been processed before. \nFirst process a stock close and try again.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        SalesStockAnalysis salesStockByAreaUP = new SalesStockAnalysis(SalesStockAnalysis.reportType.UnProcessedSales, -1);
                        salesStockByAreaUP.ShowDialog(this);
                        break;
                    case 237:
                        StockControl pricelistReport = new StockControl(StockControl.reportType.PriceListReport, "", false);
                        pricelistReport.ShowDialog(this);
                        break;
                    case 238:
                        StockControl isssuedbyReason = new StockControl(StockControl.reportType.IssuedStockByReason, "", false);
                        isssuedbyReason.ShowDialog(this);
                        break;
                    case 239:
                        StockControl issuedbyStArea = new StockControl(StockControl.reportType.IssuedStockByStorageArea, "", false);
                        issuedbyStArea.ShowDialog(this);
                        break;
                    // 241, manage by department, opens FennolioTransaction with ManageByDept.
                    case 241:
                        FennolioTransaction deptManage = new FennolioTransaction(FennolioTransactionReportName.ManageByDept);
                        deptManage.ShowDialog(this);
                        break;
                    case 246:
                        StockControl incomeByType = new StockControl(StockControl.reportType.IncomeByType, "", false);
                        incomeByType.ShowDialog(this);
                        break;
                    // 247, the summarised rooming list, opens SuhHouseList.
                    case 247:
                        SuhHouseList resListSummarised = new SuhHouseList(SuhHouseList.ReportName.HouseListSummarised);
                        resListSummarised.ShowDialog(this);
                        break;
                    case 248:
                        StockControl promoLoss = new StockControl(StockControl.reportType.PromotionalLoss, "", false);
                        promoLoss.ShowDialog(this);
                        break;
                    case 250:
                        SuhRevenueVSBudget dailyRevenueVsBudget = new SuhRevenueVSBudget(SuhRevenueVSBudget.ReportName.DailyRevenueVSBudget, -1);
                        dailyRevenueVsBudget.ShowDialog(this);
                        break;
                    case 251:
                        SuhHouseList arrivalsDeparturesCustom = new SuhHouseList(SuhHouseList.ReportName.ArrivalsDeparturesCustom);
                        arrivalsDeparturesCustom.ShowDialog(this);
                        break;
                    case 252:
                        SuhExcelForm incomeComparisonProdMonthly = new SuhExcelForm(SuhExcelForm.ReportName.IncomeComparisonByProdMonthly);
                        incomeComparisonProdMonthly.ShowDialog(this);
                        break;
                    case 253:
                        SuhExcelForm incomeComparisonProdTypeMonthly = new SuhExcelForm(SuhExcelForm.ReportName.IncomeComparisonByProdTypeMonthly);
                        incomeComparisonProdTypeMonthly.ShowDialog(this);
                        break;
                    // 254 is the last catalogued ID; an ID with no case leaves the switch without
                    // doing anything.
                    case 254:
                        SuhReservations bookingsandCancellations = new SuhReservations(repType.BookingsAndCancellations);
                        bookingsandCancellations.ShowDialog(this);
                        break;
            #endregion
            }

            // Restores the cursor saved at the start, after any report form has closed.
            Cursor.Current = c;
        }
        #endregion

        #region Reports->TreeView
        /// <summary>
        /// Shared AfterSelect handling for both trees. It resets the description and button states
        /// and, for a leaf carrying a ReportInfo, shows that report's description. Header nodes
        /// leave the general notice. The parent test must come before the cast, because favourite
        /// header nodes carry an int Tag.
        /// </summary>
        private void updateReportInfo(TreeView currentTreeView)
        {
            removeObjects();
            // Runs on every selection change in either tree, because AddButton depends on the
            // selections of both.
            doEnables();

            // Selection can be null after a rebuild clears the nodes.
            if (currentTreeView.SelectedNode == null)
                return;

            if (currentTreeView.SelectedNode.Parent != null)
            {
                // Leaves from the catalogue and from favourites always carry a ReportInfo; this
                // guard covers a leaf without one.
                if (currentTreeView.SelectedNode.Tag == null)
                    return;

                ReportInfo rp = (ReportInfo)currentTreeView.SelectedNode.Tag;

                showDescription(rp.mDescription);
            }
        }

        /// <summary>
        /// Derives button states from the two tree selections. Add needs a root node (a favourite
        /// group) in CustomTreeView and a leaf in ReportTreeView. Remove needs a leaf in
        /// CustomTreeView. Remove Header and Rename need a root node there. For example, with a
        /// group selected in CustomTreeView and "Cashflow Summary" selected in ReportTreeView, Add,
        /// Remove Header and Rename are enabled and Remove is disabled.
        /// </summary>
        private void doEnables()
        {

            if (CustomTreeView.SelectedNode != null && ReportTreeView.SelectedNode != null)
            {
                if (CustomTreeView.SelectedNode.Parent == null && ReportTreeView.SelectedNode.Parent != null)
                    AddButton.Enabled = true;
                else
                    AddButton.Enabled = false;
            }
            else
                AddButton.Enabled = false;


            if (CustomTreeView.SelectedNode != null)
            {
                RemoveButton.Enabled = CustomTreeView.SelectedNode.Parent != null;
                // The chained assignment gives both header buttons the same value.
                RemoveHeaderButton.Enabled = RenameHeaderButton.Enabled = CustomTreeView.SelectedNode.Parent == null;
            }
            else
            {
                RemoveButton.Enabled = false;
                RemoveHeaderButton.Enabled = RenameHeaderButton.Enabled = false;
            }
        }

        /// <summary>
        /// Runs the selected catalogue report. Header nodes have no parent and are ignored here, so
        /// double-clicking one only does the tree's own expand or collapse.
        /// </summary>
        private void ReportTreeView_DoubleClick(object sender, System.EventArgs e)
        {
            if (ReportTreeView.SelectedNode == null)
                return;

            if (ReportTreeView.SelectedNode.Parent == null)
                return;

            // Leaves added by loadReports always have a Tag; this skips any that do not.
            if (ReportTreeView.SelectedNode.Tag == null)
                return;


            ReportInfo ri = (ReportInfo)ReportTreeView.SelectedNode.Tag;

            runReport(ri);
        }

        /// <summary>
        /// Same as the catalogue handler, for the custom tree. Its leaves carry a ReportInfo
        /// whether they came from the filtered catalogue or from getReportStruct for a favourite.
        /// </summary>
        private void CustomTreeView_DoubleClick(object sender, System.EventArgs e)
        {
            if (CustomTreeView.SelectedNode == null)
                return;

            if (CustomTreeView.SelectedNode.Parent == null)
                return;

            if (CustomTreeView.SelectedNode.Tag == null)
                return;

            ReportInfo ri = (ReportInfo)CustomTreeView.SelectedNode.Tag;

            runReport(ri);
        }

        /// <summary>
        /// AfterSelect is raised after the selection has changed, so SelectedNode already refers to
        /// the newly selected node.
        /// </summary>
        private void ReportTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            updateReportInfo(ReportTreeView);
        }

        private void CustomTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            updateReportInfo(CustomTreeView);
        }
        #endregion

        /// <summary>
        /// Looks up a report's display name by ID, building the catalogue first if it is empty. It
        /// returns the first match, so ID 1 gives "Debtors Aged Analysis", and an empty string when
        /// no entry has the ID.
        /// </summary>
        private string getReportName(int reportID)
        {
            if (mReportsArray.Count == 0)
            {
                createReports();
            }

            foreach (ReportInfo ri in mReportsArray)
            {
                if (ri.mReportID == reportID)
                {
                    return ri.mName;
                }
            }

            return "";
        }

        /// <summary>
        /// Looks up a catalogue entry by ID for the favourites tree, building the catalogue if
        /// needed. The loop stops at the first match, so ID 160 resolves to the Revenue entry and
        /// ID 1 to the Month End entry, and a favourite holding one of these shows that entry's
        /// name and description.
        /// </summary>
        private ReportInfo getReportStruct(int reportID)
        {
            ReportInfo retReportInfo = new ReportInfo();

            retReportInfo.mName = "";
            retReportInfo.mDescription = "";
            retReportInfo.mHeader = "";
            // -1 marks "not found". Every catalogued ID is positive, and loadFavorites keeps only
            // results whose ID is above zero.
            retReportInfo.mReportID = -1;

            if (mReportsArray.Count == 0)
                createReports();

            foreach (ReportInfo ri in mReportsArray)
            {
                if (ri.mReportID == reportID)
                {
                    retReportInfo = ri;
                    break;
                }
            }

            return retReportInfo;
        }

        #region Reports->Favorites
        /// <summary>
        /// Rebuilds CustomTreeView from mReportFavorites. Each group becomes a root node tagged
        /// with its group ID, and each report ID in the group becomes a child tagged with the
        /// matching catalogue entry. IDs not in the catalogue are left out of the view but stay in
        /// the stored group. After sorting, it reselects the group named by mLastSelected,
        /// refreshes the buttons, and expands and shows the selected group, or else the first one.
        /// </summary>
        private void loadFavorites()
        {
            // Cleared before the null checks, so a user with no favourites gets an empty tree
            // rather than the previous user's groups.
            CustomTreeView.Nodes.Clear();

            if (mReportFavorites == null || mReportFavorites.ReportFavorites == null)
                return;

            // Repainting is suspended only once there is data to add.
            CustomTreeView.BeginUpdate();

            foreach (ReportStruct rs in mReportFavorites.ReportFavorites)
            {
                TreeNode tmpNode = new TreeNode(rs.mName);
                // The group ID is stored boxed in Tag; the handlers read it back with
                // Convert.ToInt32.
                tmpNode.Tag = rs.mReportFavoriteID;

                if (rs.mReports != null && rs.mReports.Count > 0)
                {
                    foreach (int ri in rs.mReports)
                    {
                        // Favourites store only report IDs; names and descriptions come from the
                        // catalogue entry found here.
                        ReportInfo tmpRepInfo = getReportStruct(ri);

                        // Drops IDs the catalogue does not hold, such as the venue-only reports
                        // when the catalogue was built for another venue.
                        if (tmpRepInfo.mReportID > 0)
                        {
                            tmpNode.Nodes.Add(tmpRepInfo.mName);
                            tmpNode.Nodes[tmpNode.Nodes.Count - 1].Tag = tmpRepInfo;
                        }
                    }

                }
                CustomTreeView.Nodes.Add(tmpNode);
            }

            // Sorting happens before reselection, so the search below finds the group by text
            // rather than by its former position.
            CustomTreeView.Sort();
            CustomTreeView.EndUpdate();

            // Only root nodes are compared, and if two groups share a name the first one in sorted
            // order is chosen. Setting SelectedNode raises AfterSelect, which also updates the
            // description.
            if(mLastSelected != string.Empty)
            {
                for(int i = 0; i < CustomTreeView.Nodes.Count; i++)
                {
                    if(CustomTreeView.Nodes[i].Text == mLastSelected)
                    {
                        CustomTreeView.SelectedNode = CustomTreeView.Nodes[i];
                        break;
                    }
                }
            }

            // Runs even when nothing was reselected, so the buttons reflect a cleared selection
            // after a rebuild.
            doEnables();

            // Expands the reselected group, or the first group when none matched, so its reports
            // stay visible after every change.
            if (CustomTreeView.SelectedNode != null)
            {
                CustomTreeView.SelectedNode.ExpandAll();
                CustomTreeView.SelectedNode.EnsureVisible();
            }
            else 
            {
                if (CustomTreeView.Nodes.Count > 0)
                {
                    CustomTreeView.Nodes[0].ExpandAll();
                    CustomTreeView.Nodes[0].EnsureVisible();
                }
            }
        }

        /// <summary>
        /// Adds the report selected in the catalogue tree to the favourite group selected in the
        /// custom tree, stores all groups on the server and rebuilds the custom tree. The group's
        /// text is saved in mLastSelected before the remaining checks, so loadFavorites reselects
        /// that group after the rebuild.
        /// </summary>
        private void AddButton_Click(object sender, EventArgs e)
        {
            // Cleared first, so a click with nothing selected in the custom tree also turns off
            // reselection.
            mLastSelected = string.Empty;

            if (CustomTreeView.SelectedNode == null)
                return;

            mLastSelected = CustomTreeView.SelectedNode.Text;

            // A group header always carries its group ID, so a null Tag means the node is not a
            // group.
            if (CustomTreeView.SelectedNode.Tag == null)
                return;

            // A report can only be added to a group header, not beside another report.
            if (CustomTreeView.SelectedNode.Parent != null)
                return;

            if (ReportTreeView.SelectedNode == null)
                return;

            // Catalogue header nodes have a null Tag, so only a report leaf gets past here.
            if (ReportTreeView.SelectedNode.Tag == null)
                return;

            int favouriteID = Convert.ToInt32(CustomTreeView.SelectedNode.Tag);
            ReportInfo repInfo = (ReportInfo)ReportTreeView.SelectedNode.Tag;

            // The group is found by ID in mReportFavorites rather than through the tree node,
            // because the server call works on the stored ReportStruct.
            if (mReportFavorites.ReportFavorites != null && mReportFavorites.ReportFavorites.Count > 0)
            {
                for (int i = 0; i < mReportFavorites.ReportFavorites.Count; i++)
                {
                    if (mReportFavorites.ReportFavorites[i].mReportFavoriteID == favouriteID)
                    {
                        // The group is read into a local, passed by ref to AddReport and stored
                        // back into its slot, so whatever AddReport leaves in the local replaces
                        // the list entry.
                        ReportStruct tmpRS = mReportFavorites.ReportFavorites[i];

                        SdlDB.DBServer.AddReport(ref tmpRS, repInfo.mReportID);

                        mReportFavorites.ReportFavorites[i] = tmpRS;

                        // All groups are saved under the ID of the user selected in the combo box,
                        // which need not be the logged-in user.
                        SdlDB.DBServer.SaveAllReportFavorites(ref mReportFavorites, ((ComboStruct)UsersComboBox.SelectedItem).mID);
                        SdlDB.DBServer.LoadReportFavourites(SdlCache.ActiveUser.UserID);                            
                            
                        // Rebuilds from the in-memory groups just saved; mLastSelected reselects
                        // the group that was edited.
                        loadFavorites();
                        // Group IDs are matched one at a time, and the loop stops at the first
                        // group with this ID.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected report from the group shown as its parent. Then it saves and
        /// rebuilds.
        /// </summary>
        private void RemoveButton_Click(object sender, EventArgs e)
        {
            if (CustomTreeView.SelectedNode == null)
                return;

            if (CustomTreeView.SelectedNode.Tag == null)
                return;

            // Only a report leaf can be removed. Its parent is the group header, whose Tag holds
            // the group ID used below.
            if (CustomTreeView.SelectedNode.Parent == null)
                return;

            // Favourite leaves are tagged by loadFavorites with the catalogue entry, so mReportID
            // is the ID stored in the group.
            ReportInfo repInfo = (ReportInfo)CustomTreeView.SelectedNode.Tag;

            if (mReportFavorites.ReportFavorites != null && mReportFavorites.ReportFavorites.Count > 0)
            {
                for (int i = 0; i < mReportFavorites.ReportFavorites.Count; i++)
                {
                    // The group is matched by the parent node's ID and must have a report list to
                    // search.
                    if (mReportFavorites.ReportFavorites[i].mReports != null && mReportFavorites.ReportFavorites[i].mReportFavoriteID == Convert.ToInt32(CustomTreeView.SelectedNode.Parent.Tag))
                    {

                        if (mReportFavorites.ReportFavorites[i].mReports.Count > 0)
                        {
                            foreach (int reportFavoritesID in mReportFavorites.ReportFavorites[i].mReports)
                            {
                                // RemoveReport is called once per click, for the first matching ID
                                // in the group.
                                if (reportFavoritesID == repInfo.mReportID)
                                {
                                    // Read into a local, passed by ref and stored back, the same
                                    // way AddButton_Click updates its group.
                                    ReportStruct tmpRS = mReportFavorites.ReportFavorites[i];

                                    SdlDB.DBServer.RemoveReport(ref tmpRS, repInfo.mReportID);

                                    mReportFavorites.ReportFavorites[i] = tmpRS;

                                    // Saved under the combo box user, as in AddButton_Click.
                                    // mLastSelected is not changed here, so loadFavorites
                                    // reselects the group last used for adding, if any.
                                    SdlDB.DBServer.SaveAllReportFavorites(ref mReportFavorites, ((ComboStruct)UsersComboBox.SelectedItem).mID);
                                    loadFavorites();
                                    // Returning here ends both loops at once, so the group list is
                                    // not searched again after the change.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new favourite group for the user selected in the combo box. The server call
        /// receives mReportFavorites by ref, and the tree is rebuilt from it afterwards. With no
        /// user selected it only shows a message.
        /// </summary>
        private void AddHeaderButton_Click(object sender, EventArgs e)
        {
            if (UsersComboBox.SelectedIndex != -1)
            {
                // The new group's name is left to the server call; it can be changed afterwards
                // with the rename button.
                SdlDB.DBServer.AddReportHeader(ref mReportFavorites, ((ComboStruct)UsersComboBox.SelectedItem).mID);

                loadFavorites();
            }
            else
                MessageBox.Show("Please select a user first !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);

        }

        /// <summary>
        /// Deletes the selected favourite group for the user in the combo box, then rebuilds the
        /// tree from mReportFavorites as the server call left it.
        /// </summary>
        private void RemoveHeaderButton_Click(object sender, EventArgs e)
        {
			if (CustomTreeView.SelectedNode == null)
				return;

			if (CustomTreeView.SelectedNode.Tag == null)
				return;

			// Only a root node (a group header with its ID in Tag) can be removed this way; report
			// leaves are removed with RemoveButton.
			if (CustomTreeView.SelectedNode.Parent != null)
				return;

			// Group headers store their ID boxed in Tag, set by loadFavorites.
			int favouriteID = Convert.ToInt32(CustomTreeView.SelectedNode.Tag);

            SdlDB.DBServer.RemoveReportHeader(ref mReportFavorites, favouriteID, ((ComboStruct)UsersComboBox.SelectedItem).mID);

			loadFavorites();

        }

        /// <summary>
        /// Renames the selected favourite group to the text entered in FennolioRenameReportHeader,
        /// for the user in the combo box. An empty HeaderName, however the dialog was closed,
        /// leaves the group unchanged.
        /// </summary>
        private void RenameHeaderButton_Click(object sender, EventArgs e)
        {
            if (CustomTreeView.SelectedNode == null)
                return;

            if (CustomTreeView.SelectedNode.Tag == null)
                return;

            if (CustomTreeView.SelectedNode.Parent != null)
                return;

            FennolioRenameReportHeader rrh = new FennolioRenameReportHeader();
            // The dialog is modal, so the selection in CustomTreeView cannot change before the
            // group ID is read below.
            rrh.ShowDialog(this);
            if (rrh.HeaderName == "")
                return;

			// The group ID is taken from the header node that was selected before the dialog
			// opened.
			int favouriteID = Convert.ToInt32(CustomTreeView.SelectedNode.Tag);
            SdlDB.DBServer.RenameReportHeader(ref mReportFavorites, favouriteID, rrh.HeaderName, ((ComboStruct)UsersComboBox.SelectedItem).mID);

			loadFavorites();
        }

        /// <summary>
        /// Switches the favourites shown to the newly selected user. It also runs when initialize
        /// selects the active user. The loaded groups replace mReportFavorites, and loadFavorites
        /// leaves the tree empty when the result or its group list is null.
        /// </summary>
        private void UsersComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboStruct csItem = (ComboStruct)UsersComboBox.SelectedItem;

            // All later adds, removes and renames work on these groups and save them under this
            // user's ID.
            mReportFavorites = SdlDB.DBServer.LoadReportFavourites(csItem.mID);
            loadFavorites();
        }
        #endregion

        /// <summary>
        /// Combo box item pairing a user ID with display text. As a struct it gets field-wise
        /// Equals, which initialize relies on to select an existing item with a freshly built
        /// value.
        /// </summary>
        private struct ComboStruct
        {
            public int mID;
            public string mDesc;

            /// <summary>
            /// The combo box shows this text and, being Sorted, orders the users by it.
            /// </summary>
            public override string ToString()
            {
                return mDesc;
            }
        };
    }
}
