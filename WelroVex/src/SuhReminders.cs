/*
 * A dialog that lists contacts whose birthday or wedding anniversary falls between two chosen days
 * of the current year, and lets the user open, email or text the selected contact. Both lists are
 * filled by near-identical parameterised queries, which run from the constructor and again
 * whenever either date picker changes. Each list row keeps the contact id in its Tag, and every
 * action handler reads that id from the focused item. Email and SMS text comes from the active
 * venue's stored messages, with a greeting built from the contact's name when the venue message is
 * empty.
 */
using System;
using System.ComponentModel;
using System.Data;
using WelroVex;

namespace WelroVex
{
    /// <summary>
    /// CRM
    /// </summary>
    public class SuhReminders : JalvaVel.FormTemplate
    {
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Button BirthdayOpenButton;
        private System.Windows.Forms.Button BirthdayEmailButton;
        /// <summary>
        /// Rows are filled by loadAnniversaries with the same seven-column layout as
        /// BirthdayListView; Tag holds the contact id.
        /// </summary>
        private System.Windows.Forms.ListView AnniversaryListView;
        private System.Windows.Forms.Button AnniversaryOpenButton;
        private System.Windows.Forms.Button AnniversaryEmailButton;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private System.Windows.Forms.ColumnHeader columnHeader12;
        private System.Windows.Forms.DateTimePicker DateTimePickerStartDate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button BirthdaySMSButton;
        private System.Windows.Forms.Button AnniversarySMSButton;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.DateTimePicker DateTimePickerEndDate;
        private System.Windows.Forms.Button buttonReport;
        private System.Windows.Forms.ColumnHeader columnHeader14;
        /// <summary>
        /// Columns by index: 0 name, 1 date, 2 years, 3 email, 4 red flag, 5 latest arrival, 6
        /// active reservation count.
        /// </summary>
        private System.Windows.Forms.ListView BirthdayListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader13;
        /// <summary>
        /// The venue is fetched once, when this field initializer runs before the constructor body
        /// and therefore before the SdlDB.Active check; later venue changes are not seen by an open
        /// dialog.
        /// </summary>
        JalvaVel.LordaliaWCF.SdlVenueInfo mActiveVenue = JalvaVel.SdlDB.DBServer.GetActiveVenue();

        /// <summary>
        /// Constructor
        /// </summary>
        public SuhReminders()
        {
            // Controls must exist before the loaders run, because both read the date pickers and
            // fill the list views.
            InitializeComponent();
            if (JalvaVel.SdlDB.Active)
            {
                // Loading happens here, before the Load event's permission check, so the queries
                // run even for a user the form then closes on.
                loadBirthdays();
                loadAnniversaries();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components starts null, so the null-conditional call covers a form that never
                // created a container.
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.Container components = null;


        #region InitializeComponent
        /// <summary>
        /// Builds every control, applies the localized layout and text from the form's resources,
        /// and wires the handlers; both date pickers reload the lists through their ValueChanged
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SuhReminders));
            this.BirthdayOpenButton = new System.Windows.Forms.Button();
            this.BirthdayEmailButton = new System.Windows.Forms.Button();
            this.AnniversaryListView = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
            this.AnniversaryOpenButton = new System.Windows.Forms.Button();
            this.AnniversaryEmailButton = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.DateTimePickerStartDate = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.BirthdaySMSButton = new System.Windows.Forms.Button();
            this.AnniversarySMSButton = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.DateTimePickerEndDate = new System.Windows.Forms.DateTimePicker();
            this.buttonReport = new System.Windows.Forms.Button();
            this.BirthdayListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // BirthdayOpenButton
            // 
            resources.ApplyResources(this.BirthdayOpenButton, "BirthdayOpenButton");
            this.BirthdayOpenButton.Name = "BirthdayOpenButton";
            this.BirthdayOpenButton.Click += new System.EventHandler(this.BirthdayOpenButton_Click);
            // 
            // BirthdayEmailButton
            // 
            resources.ApplyResources(this.BirthdayEmailButton, "BirthdayEmailButton");
            this.BirthdayEmailButton.Name = "BirthdayEmailButton";
            this.BirthdayEmailButton.Click += new System.EventHandler(this.BirthdayEmailButton_Click);
            // 
            // AnniversaryListView
            // 
            resources.ApplyResources(this.AnniversaryListView, "AnniversaryListView");
            this.AnniversaryListView.AllowColumnReorder = true;
            this.AnniversaryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader14,
            this.columnHeader9,
            this.columnHeader4,
            this.columnHeader10,
            this.columnHeader11,
            this.columnHeader12});
            this.AnniversaryListView.FullRowSelect = true;
            this.AnniversaryListView.GridLines = true;
            this.AnniversaryListView.HideSelection = false;
            this.AnniversaryListView.MultiSelect = false;
            this.AnniversaryListView.Name = "AnniversaryListView";
            this.AnniversaryListView.UseCompatibleStateImageBehavior = false;
            this.AnniversaryListView.View = System.Windows.Forms.View.Details;
            this.AnniversaryListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.AnniversaryListView_ColumnClick);
            this.AnniversaryListView.SelectedIndexChanged += new System.EventHandler(this.AnniversaryListView_SelectedIndexChanged);
            this.AnniversaryListView.DoubleClick += new System.EventHandler(this.AnniversaryListView_DoubleClick);
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader14
            // 
            resources.ApplyResources(this.columnHeader14, "columnHeader14");
            // 
            // columnHeader9
            // 
            resources.ApplyResources(this.columnHeader9, "columnHeader9");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // columnHeader10
            // 
            resources.ApplyResources(this.columnHeader10, "columnHeader10");
            // 
            // columnHeader11
            // 
            resources.ApplyResources(this.columnHeader11, "columnHeader11");
            // 
            // columnHeader12
            // 
            resources.ApplyResources(this.columnHeader12, "columnHeader12");
            // 
            // AnniversaryOpenButton
            // 
            resources.ApplyResources(this.AnniversaryOpenButton, "AnniversaryOpenButton");
            this.AnniversaryOpenButton.Name = "AnniversaryOpenButton";
            this.AnniversaryOpenButton.Click += new System.EventHandler(this.AnniversaryOpenButton_Click);
            // 
            // AnniversaryEmailButton
            // 
            resources.ApplyResources(this.AnniversaryEmailButton, "AnniversaryEmailButton");
            this.AnniversaryEmailButton.Name = "AnniversaryEmailButton";
            this.AnniversaryEmailButton.Click += new System.EventHandler(this.AnniversaryEmailButton_Click);
            // 
            // CloseButton
            // 
            resources.ApplyResources(this.CloseButton, "CloseButton");
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // DateTimePickerStartDate
            // 
            resources.ApplyResources(this.DateTimePickerStartDate, "DateTimePickerStartDate");
            this.DateTimePickerStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.DateTimePickerStartDate.Name = "DateTimePickerStartDate";
            this.DateTimePickerStartDate.ValueChanged += new System.EventHandler(this.SelectedDateTimePicker_ValueChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // BirthdaySMSButton
            // 
            resources.ApplyResources(this.BirthdaySMSButton, "BirthdaySMSButton");
            this.BirthdaySMSButton.Name = "BirthdaySMSButton";
            this.BirthdaySMSButton.Click += new System.EventHandler(this.BirthdaySMSButton_Click);
            // 
            // AnniversarySMSButton
            // 
            resources.ApplyResources(this.AnniversarySMSButton, "AnniversarySMSButton");
            this.AnniversarySMSButton.Name = "AnniversarySMSButton";
            this.AnniversarySMSButton.Click += new System.EventHandler(this.AnniversarySMSButton_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // DateTimePickerEndDate
            // 
            resources.ApplyResources(this.DateTimePickerEndDate, "DateTimePickerEndDate");
            this.DateTimePickerEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.DateTimePickerEndDate.Name = "DateTimePickerEndDate";
            this.DateTimePickerEndDate.ValueChanged += new System.EventHandler(this.dateTimePickerEndDate_ValueChanged);
            // 
            // buttonReport
            // 
            resources.ApplyResources(this.buttonReport, "buttonReport");
            this.buttonReport.Name = "buttonReport";
            this.buttonReport.UseVisualStyleBackColor = true;
            this.buttonReport.Click += new System.EventHandler(this.buttonReport_Click);
            // 
            // BirthdayListView
            // 
            this.BirthdayListView.AllowColumnReorder = true;
            this.BirthdayListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader7,
            this.columnHeader8,
            this.columnHeader13});
            this.BirthdayListView.FullRowSelect = true;
            this.BirthdayListView.GridLines = true;
            this.BirthdayListView.HideSelection = false;
            resources.ApplyResources(this.BirthdayListView, "BirthdayListView");
            this.BirthdayListView.MultiSelect = false;
            this.BirthdayListView.Name = "BirthdayListView";
            this.BirthdayListView.UseCompatibleStateImageBehavior = false;
            this.BirthdayListView.View = System.Windows.Forms.View.Details;
            this.BirthdayListView.SelectedIndexChanged += new System.EventHandler(this.BirthdayListView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader5
            // 
            resources.ApplyResources(this.columnHeader5, "columnHeader5");
            // 
            // columnHeader6
            // 
            resources.ApplyResources(this.columnHeader6, "columnHeader6");
            // 
            // columnHeader7
            // 
            resources.ApplyResources(this.columnHeader7, "columnHeader7");
            // 
            // columnHeader8
            // 
            resources.ApplyResources(this.columnHeader8, "columnHeader8");
            // 
            // columnHeader13
            // 
            resources.ApplyResources(this.columnHeader13, "columnHeader13");
            // 
            // SuhReminders
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.BirthdayListView);
            this.Controls.Add(this.buttonReport);
            this.Controls.Add(this.DateTimePickerEndDate);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.AnniversarySMSButton);
            this.Controls.Add(this.BirthdaySMSButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.DateTimePickerStartDate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.AnniversaryEmailButton);
            this.Controls.Add(this.AnniversaryOpenButton);
            this.Controls.Add(this.AnniversaryListView);
            this.Controls.Add(this.BirthdayEmailButton);
            this.Controls.Add(this.BirthdayOpenButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SuhReminders";
            this.Load += new System.EventHandler(this.SuhReminders_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Member Functions

        /// <summary>
        /// Close on a form shown with ShowDialog ends the modal loop and returns control to the
        /// caller.
        /// </summary>
        private void CloseButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Fills BirthdayListView from the database for the range set by the two date pickers,
        /// replacing any earlier rows.
        /// </summary>
        private void loadBirthdays()
        {
            if (!JalvaVel.SdlDB.Active) return;
            // Any failure, including a database error, is rethrown with a fixed message and the
            // original as the inner exception.
            try
            {
                // DATEADD(year, DATEDIFF(year, Birthdate, @Start), Birthdate) moves the birthdate
                // into @Start's year, and the second test moves it into @End's year, so a range
                // that crosses the year end still matches. ORDER BY puts hits in the start year
                // first, then by month and day. The select order fixes the dr[0] to dr[7] indexes
                // read below.
                string sSQLString = "SELECT Firstname, Lastname, Birthdate, EmailAddress," + JalvaVel.SdlCache.GetSharedTableName("SdContacts") + ".RedFlag,(SELECT TOP 1 DateArrival FROM SdReservations WHERE SdReservations.ContactID=" +
                                    JalvaVel.SdlCache.GetSharedTableName("SdContacts") + ".ContactID ORDER BY DateArrival Desc),(SELECT COUNT(*) FROM SdReservations WHERE SdReservations.ContactID=" +
                                    JalvaVel.SdlCache.GetSharedTableName("SdContacts") + ".ContactID AND SdReservations.IsActive= " +
                                    JalvaVel.SdlDB.SQLBoolean(true) + "),ContactID FROM " + JalvaVel.SdlCache.GetSharedTableName("SdContacts") +
                                    " WHERE Birthdate IS NOT NULL AND DATEADD(year, DATEDIFF(year,  Birthdate, @Start), Birthdate) BETWEEN @Start AND @End OR DATEADD(year, DATEDIFF(year,  Birthdate, @End), Birthdate) BETWEEN @Start AND @End " +
                                    "ORDER BY CASE WHEN DATEADD(YEAR, DATEDIFF(YEAR,  Birthdate, @Start), Birthdate) BETWEEN @Start AND @End THEN 1 ELSE 2 END, DATEPART(month, Birthdate), DATEPART(day, Birthdate)";
                // Dates go in as typed parameters rather than being joined into the SQL text.
                System.Collections.Generic.List<JalvaVel.LordaliaWCF.Structs.DBParam> l = new System.Collections.Generic.List<JalvaVel.LordaliaWCF.Structs.DBParam>();
                JalvaVel.LordaliaWCF.Structs.DBParam p = new JalvaVel.LordaliaWCF.Structs.DBParam();

                p.Name = "@Start";
                p.DBType = System.Data.SqlDbType.DateTime;
                // Date drops the time of day, so the range starts at midnight of the start day.
                p.Value = DateTimePickerStartDate.Value.Date;
                l.Add(p);
                p = new JalvaVel.LordaliaWCF.Structs.DBParam();

                p.Name = "@End";
                p.DBType = System.Data.SqlDbType.DateTime;
                // Moving to midnight of the following day lets the inclusive BETWEEN take in all
                // of the end day whatever time the picker holds.
                p.Value = DateTimePickerEndDate.Value.AddDays(1).Date;
                l.Add(p);
                // The query runs through the database server object and the first table of the
                // returned data set is read.
                DataTable dtContacts = JalvaVel.SdlDB.GetDataSetTable(JalvaVel.SdlDB.DBServer.GetDataSet2(sSQLString, l));
                // BeginUpdate holds off redrawing until EndUpdate; Clear makes each reload replace
                // the old rows instead of adding to them.
                BirthdayListView.BeginUpdate();
                BirthdayListView.Items.Clear();
                foreach (DataRow dr in dtContacts.Rows)
                {

                    // The first column is first name and last name joined by one space; the email
                    // and SMS greetings reuse this text.
                    System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(JalvaVel.SdlDB.SQLGetString(dr[0]) + " " + JalvaVel.SdlDB.SQLGetString(dr[1]));
                    DateTime bd = JalvaVel.SdlDB.SQLGetDateTime(dr[2]);
                    item.SubItems.Add(bd.ToShortDateString());
                    // This is a difference of calendar years only, so someone born 30 years before
                    // the current year shows 30 even if the birthday is still ahead.
                    int age = DateTime.Now.Year - bd.Year;
                    item.SubItems.Add(age.ToString());
                    item.SubItems.Add(JalvaVel.SdlDB.SQLGetString(dr[3]));
                    // RedFlag is shown as Yes or No through Convert.ToBoolean.
                    item.SubItems.Add(Convert.ToBoolean(dr[4]) ? "Yes" : "No");
                    // The subquery returns the most recent arrival; when SQLGetDateTime gives
                    // DateTime.MinValue the cell is left blank.
                    item.SubItems.Add(JalvaVel.SdlDB.SQLGetDateTime(dr[5]) == DateTime.MinValue ? "" : JalvaVel.SdlDB.SQLGetDateTime(dr[5]).ToShortDateString());
                    item.SubItems.Add(Convert.ToInt16(dr[6]).ToString());
                    // The id stored here is what openContact, emailContact and smsContact receive
                    // through the cast to int.
                    item.Tag = JalvaVel.SdlDB.SQLGetId(dr[7]);
                    BirthdayListView.Items.Add(item);
                }
                BirthdayListView.EndUpdate();
                // After Clear no item is selected, so the open, email and SMS buttons always end
                // up disabled after a reload until the user selects a row.
                BirthdayOpenButton.Enabled = (BirthdayListView.SelectedItems.Count > 0);
                BirthdaySMSButton.Enabled = BirthdayEmailButton.Enabled = (BirthdayListView.SelectedItems.Count > 0);
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Could not load the Birthdays", ex);
            }
        }

        /// <summary>
        /// Same steps as loadBirthdays, matching AnniversaryDate instead of Birthdate over the same
        /// picker range.
        /// </summary>
        private void loadAnniversaries()
        {
            if (!JalvaVel.SdlDB.Active) return;
            try
            {
                // Same query shape as the birthday one: the date is moved into the start year and
                // the end year, and rows matching in the start year sort first.
                string sSQLString = "SELECT Firstname,Lastname,AnniversaryDate,EmailAddress," + JalvaVel.SdlCache.GetSharedTableName("SdContacts") + ".RedFlag,(SELECT TOP 1 DateArrival FROM SdReservations WHERE SdReservations.ContactID=" +
                                    JalvaVel.SdlCache.GetSharedTableName("SdContacts") + ".ContactID ORDER BY DateArrival Desc),(SELECT COUNT(*) FROM SdReservations WHERE SdReservations.ContactID=" +
                                    JalvaVel.SdlCache.GetSharedTableName("SdContacts") + ".ContactID AND SdReservations.IsActive= " +
                                    JalvaVel.SdlDB.SQLBoolean(true) + "),ContactID FROM " + JalvaVel.SdlCache.GetSharedTableName("SdContacts") +
                                    " WHERE AnniversaryDate IS NOT NULL AND DATEADD(year, DATEDIFF(year,  AnniversaryDate, @Start), AnniversaryDate) BETWEEN @Start AND @End OR DATEADD(year, DATEDIFF(year,  AnniversaryDate, @End), AnniversaryDate) BETWEEN @Start AND @End " +
                                    "ORDER BY CASE WHEN DATEADD(YEAR, DATEDIFF(YEAR,  AnniversaryDate, @Start), AnniversaryDate) BETWEEN @Start AND @End THEN 1 ELSE 2 END, DATEPART(month, AnniversaryDate), DATEPART(day, AnniversaryDate)";
                System.Collections.Generic.List<JalvaVel.LordaliaWCF.Structs.DBParam> l = new System.Collections.Generic.List<JalvaVel.LordaliaWCF.Structs.DBParam>();
                JalvaVel.LordaliaWCF.Structs.DBParam p = new JalvaVel.LordaliaWCF.Structs.DBParam();

                p.Name = "@Start";
                p.DBType = System.Data.SqlDbType.DateTime;
                p.Value = DateTimePickerStartDate.Value.Date;
                l.Add(p);
                p = new JalvaVel.LordaliaWCF.Structs.DBParam();

                p.Name = "@End";
                p.DBType = System.Data.SqlDbType.DateTime;
                // As for birthdays, the end bound is midnight of the day after the end picker's
                // day.
                p.Value = DateTimePickerEndDate.Value.AddDays(1).Date;
                l.Add(p);
                DataTable dtContacts = JalvaVel.SdlDB.GetDataSetTable(JalvaVel.SdlDB.DBServer.GetDataSet2(sSQLString, l));

                AnniversaryListView.BeginUpdate();
                AnniversaryListView.Items.Clear();
                foreach (DataRow dr in dtContacts.Rows)
                {

                    System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(JalvaVel.SdlDB.SQLGetString(dr[0]) + " " + JalvaVel.SdlDB.SQLGetString(dr[1]));
                    DateTime bd = JalvaVel.SdlDB.SQLGetDateTime(dr[2]);
                    item.SubItems.Add(bd.ToShortDateString());
                    // For anniversaries this is the number of calendar years since
                    // AnniversaryDate.
                    int age = DateTime.Now.Year - bd.Year;
                    item.SubItems.Add(age.ToString());
                    item.SubItems.Add(JalvaVel.SdlDB.SQLGetString(dr[3]));
                    item.SubItems.Add(Convert.ToBoolean(dr[4]) ? "Yes" : "No");
                    item.SubItems.Add(JalvaVel.SdlDB.SQLGetDateTime(dr[5]).ToShortDateString());
                    item.SubItems.Add((Convert.ToInt32(dr[6])).ToString());
                    item.Tag = JalvaVel.SdlDB.SQLGetId(dr[7]);
                    AnniversaryListView.Items.Add(item);
                }
                // The buttons are set from the selection count, which is zero right after Clear.
                AnniversaryListView.EndUpdate();

                AnniversaryOpenButton.Enabled = (AnniversaryListView.SelectedItems.Count > 0);
                AnniversaryEmailButton.Enabled = AnniversarySMSButton.Enabled = (AnniversaryListView.SelectedItems.Count > 0);
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Could not load the Anniversaries", ex);
            }
        }

        /// <summary>
        /// With MultiSelect off the count is 0 or 1, so the three buttons turn on exactly when one
        /// row is selected.
        /// </summary>
        private void BirthdayListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            BirthdayOpenButton.Enabled = (BirthdayListView.SelectedItems.Count > 0);
            BirthdayEmailButton.Enabled = BirthdaySMSButton.Enabled = (BirthdayListView.SelectedItems.Count > 0);
        }

        private void AnniversaryListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            AnniversaryOpenButton.Enabled = (AnniversaryListView.SelectedItems.Count > 0);
            AnniversaryEmailButton.Enabled = AnniversarySMSButton.Enabled = (AnniversaryListView.SelectedItems.Count > 0);
        }

        /// <summary>
        /// Picks the compare type by column index: 1 and 5 as dates, 4 as a number, the rest as
        /// strings; the sorter gets the clicked list through sender.
        /// </summary>
        private void BirthdayListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            SharedUtils.FennolioListViewSorterClass.dataType newType = SharedUtils.FennolioListViewSorterClass.dataType.String;
            if (e.Column == 1 || e.Column == 5) newType = SharedUtils.FennolioListViewSorterClass.dataType.Date;
            if (e.Column == 4) newType = SharedUtils.FennolioListViewSorterClass.dataType.Number;
            SharedUtils.FennolioListViewSorterClass.SortListView(sender, e.Column, newType);
        }

        /// <summary>
        /// Same index-to-type mapping as the birthday handler, passed to the shared list view
        /// sorter together with the clicked list.
        /// </summary>
        private void AnniversaryListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            SharedUtils.FennolioListViewSorterClass.dataType newType = SharedUtils.FennolioListViewSorterClass.dataType.String;
            if (e.Column == 1 || e.Column == 5) newType = SharedUtils.FennolioListViewSorterClass.dataType.Date;
            if (e.Column == 4) newType = SharedUtils.FennolioListViewSorterClass.dataType.Number;
            SharedUtils.FennolioListViewSorterClass.SortListView(sender, e.Column, newType);
        }

        private void BirthdayListView_DoubleClick(object sender, System.EventArgs e)
        {
            // Acts only when exactly one row is selected, and reads the id from FocusedItem.
            if (BirthdayListView.SelectedItems.Count == 1)
                openContact((int)BirthdayListView.FocusedItem.Tag);
        }

        /// <summary>
        /// Double-clicking an anniversary row opens the same contact screen as the Open button.
        /// </summary>
        private void AnniversaryListView_DoubleClick(object sender, System.EventArgs e)
        {
            if (AnniversaryListView.SelectedItems.Count == 1)
                openContact((int)AnniversaryListView.FocusedItem.Tag);
        }

        /// <summary>
        /// With no row selected nothing happens; the button is disabled in that state anyway.
        /// </summary>
        private void BirthdayOpenButton_Click(object sender, System.EventArgs e)
        {
            if (BirthdayListView.SelectedItems.Count == 1)
                openContact((int)BirthdayListView.FocusedItem.Tag);
        }

        private void AnniversaryOpenButton_Click(object sender, System.EventArgs e)
        {
            if (AnniversaryListView.SelectedItems.Count == 1)
                openContact((int)AnniversaryListView.FocusedItem.Tag);
        }

        /// <summary>
        /// The venue BirthdayMessage decides the text: when empty, "Happy Birthday" plus the row's
        /// name is used as both body and subject; otherwise the venue message and
        /// BirthdayEmailSubject are used.
        /// </summary>
        private void BirthdayEmailButton_Click(object sender, System.EventArgs e)
        {
            if (BirthdayListView.SelectedItems.Count == 1)
            {
                if (String.IsNullOrEmpty(mActiveVenue.BirthdayMessage))
                    emailContact((int)BirthdayListView.FocusedItem.Tag, "Happy Birthday " + BirthdayListView.FocusedItem.SubItems[0].Text, "Happy Birthday " + BirthdayListView.FocusedItem.SubItems[0].Text);
                else
                    emailContact((int)BirthdayListView.FocusedItem.Tag, mActiveVenue.BirthdayMessage, mActiveVenue.BirthdayEmailSubject);
            }
        }

        /// <summary>
        /// Mirrors the birthday email choice using the venue AnniversaryMessage and
        /// AnniversaryEmailSubject, falling back to "Happy Anniversary" plus the name.
        /// </summary>
        private void AnniversaryEmailButton_Click(object sender, System.EventArgs e)
        {
            if (AnniversaryListView.SelectedItems.Count == 1)
            {
                if (String.IsNullOrEmpty(mActiveVenue.AnniversaryMessage))
                    emailContact((int)AnniversaryListView.FocusedItem.Tag, "Happy Anniversary " + AnniversaryListView.FocusedItem.SubItems[0].Text, "Happy Anniversary " + AnniversaryListView.FocusedItem.SubItems[0].Text);
                else
                    emailContact((int)AnniversaryListView.FocusedItem.Tag, mActiveVenue.AnniversaryMessage, mActiveVenue.AnniversaryEmailSubject);
            }
        }

        /// <summary>
        /// Ids of zero or below are ignored, so a row whose Tag held no valid id opens nothing.
        /// </summary>
        private void openContact(int contactID)
        {
            if (contactID <= 0) return;
            // go ahead and open the contact screen
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // The wait cursor shows while the contact form is built; ShowDialog blocks until that
            // form closes, and only then is the default cursor set.
            SuhContact contact = new SuhContact(contactID);
            contact.ShowDialog(this);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// The address is looked up on the server by id rather than taken from the list's email
        /// column, then handed to the system mail handler as a mailto link.
        /// </summary>
        private void emailContact(int contactID, string message, string subject)
        {
            if (contactID <= 0) return;
            string email = JalvaVel.SdlDB.DBServer.GetContactEmail(contactID);
            // An empty address shows the localized no-email warning and stops before any mail
            // handler is started.
            if (email == String.Empty)
            {
                System.Windows.Forms.MessageBox.Show(this, JalvaVel.SdlResources.getValue("strNoEmail"), JalvaVel.SdlResources.getValue("strEmail"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            // An address of only spaces gets the same warning, since trimming leaves nothing to
            // send to.
            if (email.Trim().Length <= 0)
            {
                System.Windows.Forms.MessageBox.Show(this, JalvaVel.SdlResources.getValue("strNoEmail"), JalvaVel.SdlResources.getValue("strEmail"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            // store current cursor
            System.Windows.Forms.Cursor cursor = System.Windows.Forms.Cursor.Current;
            // change to the wait cursor
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // try to start the mail application
            string mailto = "mailto:" + email.Trim() + "?subject=" + Uri.EscapeDataString(subject ?? String.Empty) + "&body=" + Uri.EscapeDataString(message ?? String.Empty);
            // Uri.EscapeDataString keeps the subject and body inside their query fields: a space
            // becomes %20 and an ampersand %26, so "Happy Birthday" travels as Happy%20Birthday. A
            // null subject or message becomes an empty field.
            System.Diagnostics.Process mailProcess = new System.Diagnostics.Process();
            mailProcess.StartInfo.FileName = mailto;
            // UseShellExecute is what makes the shell open the mailto link in the user's default
            // mail program; with it off the link could not be started as a file.
            mailProcess.StartInfo.UseShellExecute = true;
            mailProcess.StartInfo.RedirectStandardOutput = false;
            try
            {
                // Only the launch is guarded; a failure shows an error box with the trimmed
                // address and the exception text, and the cursor saved earlier is still restored.
                mailProcess.Start();
            }
            catch (System.Exception email_ex)
            {
                System.Windows.Forms.MessageBox.Show(this, "Error sending email to '" + email.Trim() + "' : " + email_ex.Message, "Send email", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            // restore cursor
            System.Windows.Forms.Cursor.Current = cursor;
        }

        /// <summary>
        /// Snaps the start picker into the current year, pushes the end picker forward if it now
        /// lies before the start, then reloads both lists.
        /// </summary>
        private void SelectedDateTimePicker_ValueChanged(object sender, System.EventArgs e)
        {
            if (DateTimePickerStartDate.Value.Year != DateTime.Now.Year)
            {

                // A 29 February picked in another year becomes 28 February when the current year is
                // not a leap year.
                DateTime dt = new DateTime(DateTime.Now.Year, DateTimePickerStartDate.Value.Month, Math.Min(DateTimePickerStartDate.Value.Day, DateTime.DaysInMonth(DateTime.Now.Year, DateTimePickerStartDate.Value.Month)));
                // Assigning Value raises this handler again; the nested call finds the current
                // year, skips this block and reloads, after which this call carries on.
                DateTimePickerStartDate.Value = dt;
            }
            // Moving the end picker fires its own ValueChanged handler, which also reloads, so one
            // change can reload the lists more than once.
            if (DateTimePickerStartDate.Value > DateTimePickerEndDate.Value) DateTimePickerEndDate.Value = DateTimePickerStartDate.Value;
            loadBirthdays();
            loadAnniversaries();
        }
        #endregion

        /// <summary>
        /// When the active user may not execute the action numbered 401, the form closes as soon as
        /// it loads.
        /// </summary>
        private void SuhReminders_Load(object sender, System.EventArgs e)
        {
            if (!JalvaVel.SdlCache.ActiveUserMayExecute(401, this)) this.Close();
        }

        /// <summary>
        /// Picks the SMS text as the email button does, but passes only one text since an SMS has
        /// no subject.
        /// </summary>
        private void BirthdaySMSButton_Click(object sender, EventArgs e)
        {
            if (BirthdayListView.SelectedItems.Count == 1)
            {
                if (String.IsNullOrEmpty(mActiveVenue.BirthdayMessage))
                    smsContact((int)BirthdayListView.FocusedItem.Tag, "Happy Birthday " + BirthdayListView.FocusedItem.SubItems[0].Text);
                else
                    smsContact((int)BirthdayListView.FocusedItem.Tag, mActiveVenue.BirthdayMessage);
            }
        }

        /// <summary>
        /// Mirrors the birthday SMS choice with the venue AnniversaryMessage, falling back to
        /// "Happy Anniversary" plus the row's name.
        /// </summary>
        private void AnniversarySMSButton_Click(object sender, EventArgs e)
        {
            if (AnniversaryListView.SelectedItems.Count == 1)
            {
                if (String.IsNullOrEmpty(mActiveVenue.AnniversaryMessage))
                    smsContact((int)AnniversaryListView.FocusedItem.Tag, "Happy Anniversary " + AnniversaryListView.FocusedItem.SubItems[0].Text);
                else
                    smsContact((int)AnniversaryListView.FocusedItem.Tag, mActiveVenue.AnniversaryMessage);
            }
        }

        /// <summary>
        /// The subject argument is the message text; it goes to the SMS dialog, which is shown
        /// modally over this form.
        /// </summary>
        private void smsContact(int contactID, string subject)
        {
            if (contactID <= 0) return;

            FennolioSendSMS ss = new FennolioSendSMS(contactID, subject);
            ss.ShowDialog(this);
        }

        /// <summary>
        /// The end-picker counterpart of SelectedDateTimePicker_ValueChanged: snaps the value into
        /// the current year, moving a day past the month's end back to its last day.
        /// </summary>
        private void dateTimePickerEndDate_ValueChanged(object sender, EventArgs e)
        {
            if (DateTimePickerEndDate.Value.Year != DateTime.Now.Year)
            {

                DateTime dt = new DateTime(DateTime.Now.Year, DateTimePickerEndDate.Value.Month, Math.Min(DateTimePickerEndDate.Value.Day, DateTime.DaysInMonth(DateTime.Now.Year, DateTimePickerEndDate.Value.Month)));
                DateTimePickerEndDate.Value = dt;
            }
            // A start later than the new end is pulled back to it, so the range never runs
            // backwards; that assignment fires the start handler too.
            if (DateTimePickerEndDate.Value < DateTimePickerStartDate.Value) DateTimePickerStartDate.Value = DateTimePickerEndDate.Value;
            loadBirthdays();
            loadAnniversaries();
        }

        /// <summary>
        /// The report form receives the raw picker values, time of day included, whereas the list
        /// queries use only their dates.
        /// </summary>
        private void buttonReport_Click(object sender, EventArgs e)
        {
            ZenviDex.FennolioRemindersForm suhRemindForm = new ZenviDex.FennolioRemindersForm(DateTimePickerStartDate.Value, DateTimePickerEndDate.Value);
            suhRemindForm.ShowDialog(this);
        }

    }
}
