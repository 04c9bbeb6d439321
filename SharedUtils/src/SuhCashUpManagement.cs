/*
 * Drives a cash-up browser with three views on one form: a home view lists the days that have
 * cash-ups for a date range, user and source filters; opening a day lists its cash-ups per user;
 * opening one of those lists its transactions with section totals. One panel shows at a time, and
 * each switch pins the form size by setting MinimumSize and MaximumSize to the same value. Row
 * Tags carry the keys between views: a day's DateTime on the home list, and a cash-up number and
 * user ID pair on the per-user list. From the per-user view, rows can be exported or summarised to
 * a spreadsheet, or printed at a POS terminal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ShMSOffice;

using JalvaVel;
using JalvaVel.SdlEnums;
using JalvaVel.LordaliaWCF;

namespace SharedUtils {
	public partial class SuhCashUpManagement : JalvaVel.FormTemplate {

		#region Fields

		/// <summary>
		/// Set while the constructor fills the controls, so the change events raised by setting the
		/// date pickers and the user list reach loadCashUps and return at once instead of querying
		/// once per change.
		/// </summary>
		private bool mIgnore;
		/// <summary>
		/// Employee IDs from the day list, sent to the server when a day's cash-ups are loaded.
		/// After loadCashUps it holds the Employees list of the last day returned, or an empty list
		/// when no day came back.
		/// </summary>
		private List<int> mShowUserIDs = new List<int>();
		/// <summary>
		/// Terminal given by the caller. It may be null, and then the summary report never offers
		/// terminal printing.
		/// </summary>
		private SdhTerminal mPosTerm;

		#endregion Fields

		#region Constructors (1)

		/// <summary>
		/// pPosTerm may be omitted. The form starts on the home view with both dates set to today
		/// and the &lt; ALL &gt; user selected.
		/// </summary>
		public SuhCashUpManagement(SdhTerminal pPosTerm = null) {
			InitializeComponent();

			// Equal minimum and maximum sizes lock the form to the narrow home view. Each of the
			// other views sets its own pair when it is shown.
			this.MaximumSize = new Size(246, 385 + 55);
			this.MinimumSize = new Size(246, 385 + 55);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

			mPosTerm = pPosTerm;

			// Must be true before the pickers and combo box are set, because each of those
			// assignments raises a handler that calls loadCashUps.
			mIgnore = true;

			FromDateTimePicker.Value = ToDateTimePicker.Value = DateTime.Now.Date;
			loadUsers();
			// From here on, any filter change reloads the day list.
			mIgnore = false;

			// In HK and REST the source and Show All check boxes are hidden, and the day list
			// moves up and grows into their space. loadCashUps still sends their checked and
			// enabled states to the server.
			if (SdlDB.CurrentApp == enumApplicationType.HK || SdlDB.CurrentApp == enumApplicationType.REST) {
				this.AccomCheckBox.Visible = false;
				this.POSCheckBox.Visible = false;
				this.ConfCheckBox.Visible = false;
				this.ShowAllCheckBox.Visible = false;
				CashUpListView.Top = 89;
				CashUpListView.Height = 270;
			}

			if (SdlDB.CurrentApp == enumApplicationType.REST) generateReport.Visible = true;

			this.Size = new Size(255, 385 + 55);

			// This is the first real load, since mIgnore is now false.
			loadCashUps();
		}

		#endregion Constructors

		#region Methodss (21)

		#region Public Methodss (0)
		#endregion

		#region Private Methodss (21)

        /// <summary>
        /// Fills the user combo box with an &lt; ALL &gt; entry (ID -1), followed by every active
        /// cached user. loadCashUps and loadPerUserCashUp read the ID back from the selected
        /// ComboStruct, and the name from the combo's Text.
        /// </summary>
        private void loadUsers() {
			this.UsersComboBox.BeginUpdate();

			SdlCache.ComboStruct lStruct = new SdlCache.ComboStruct() { mID = -1, mDesc = "< ALL >" };
			UsersComboBox.Items.Add(lStruct);

			foreach (SdlUser lUser in SdlCache.Users.Where(U => U.IsActive)) {
				lStruct = new SdlCache.ComboStruct() { mID = lUser.UserID, mDesc = SdlCache.GetUserFirstLastName(lUser.UserID) };
				UsersComboBox.Items.Add(lStruct);
			}

			this.UsersComboBox.EndUpdate();

			// Setting Sorted after the items are added reorders the existing entries. In a
			// DropDownList combo, assigning Text selects the matching item. That raises
			// SelectedIndexChanged, which sets the filter check boxes' enabled states.
			UsersComboBox.Sorted = true;
			UsersComboBox.Text = "< ALL >";
		}

		/// <summary>
		/// Lists the days with cash-ups in the chosen range (date and number of cash-ups), for the
		/// chosen user and sources. Each row's Tag is its day; the employees go to mShowUserIDs.
		/// </summary>
		private void loadCashUps() {
			// Returns at once while the constructor is still filling the controls.
			if (mIgnore) return;

			// Each filter sends both its checked and its enabled state, so the server can tell a
			// filter switched off from one disabled by a chosen user or by Show All. UserID falls
			// back to -1, the same value as < ALL >, when nothing is selected.
			CashupManagementCashUpManagementData lData = new CashupManagementCashUpManagementData {
				UserDesc = UsersComboBox.Text,
				UserID = UsersComboBox.SelectedItem is SdlCache.ComboStruct lUser ? lUser.mID : -1,
				FromDate = FromDateTimePicker.Value,
				ToDate = ToDateTimePicker.Value,
				ShowAllChecked = ShowAllCheckBox.Checked, ShowAllEnabled = ShowAllCheckBox.Enabled,
				AccomChecked = AccomCheckBox.Checked, AccomEnabled = AccomCheckBox.Enabled,
				ConfChecked = ConfCheckBox.Checked, ConfEnabled = ConfCheckBox.Enabled,
				POSChecked = POSCheckBox.Checked, POSEnabled = POSCheckBox.Enabled
			};

			CashUpListView.BeginUpdate();
			CashUpListView.Items.Clear();
			// The list is replaced on each load, not added to.
			mShowUserIDs = new List<int>();
			foreach (CashupManagementCashupManagementUsers lDay in SdlDB.DBServer.loadCashUpManagement(lData)) {
				ListViewItem LI = new ListViewItem(lDay.Date);
				LI.SubItems.Add(lDay.EmployeeCount);
				// The server's date text is parsed with the fixed yyyy/MM/dd pattern and the
				// invariant culture. Text in any other shape throws FormatException here.
				LI.Tag = DateTime.ParseExact(lDay.Date, "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
				CashUpListView.Items.Add(LI);
				// Each day overwrites the list, so after the loop it holds the employees of the
				// last day returned.
				mShowUserIDs = lDay.Employees;
			}
			CashUpListView.EndUpdate();
			// The list was rebuilt with no selection. Open stays disabled until
			// CashUpListView_SelectedIndexChanged sees exactly one row selected.
			GenerateButton.Enabled = false;
		}

		/// <summary>
		/// Lists the cash-ups of the chosen day, one row per cash-up in the UsersListView column
		/// order. Each row's Tag holds the cash-up number and the user who cashed up.
		/// </summary>
		private void loadPerUserCashUp() {
			// Reads the same user filter as loadCashUps, with -1 when nothing is selected.
			int lUserID = UsersComboBox.SelectedItem is SdlCache.ComboStruct lUser ? lUser.mID : -1;

			UsersListView.BeginUpdate();
			UsersListView.Items.Clear();
			// Needs a selected day row. Both callers check SelectedItems before calling, and the
			// day itself comes from the Tag set in loadCashUps.
			foreach (CashupManagementManagementUsersData lRow in SdlDB.DBServer.loadPerUserCashUp(lUserID, UsersComboBox.Text, (DateTime)CashUpListView.SelectedItems[0].Tag, mShowUserIDs)) {
				ListViewItem LI = new ListViewItem(lRow.User);
				// Adds 17 sub-items after the user, three more than UsersListView has columns.
				// Float received, cash-up total and over stay on the item, unseen in the list, for
				// the two spreadsheet exports.
				LI.SubItems.AddRange(new string[] { lRow.CashupNumberID.ToString(), lRow.CashupDate, lRow.Sales, lRow.Posting, lRow.Expenses, lRow.Revenue,
					lRow.Cash, lRow.CreditCard, lRow.Transfer, lRow.OtherTotalPayment, lRow.Payout, lRow.Grautities, lRow.Balance, lRow.EmployeeComissions,
					lRow.floatReceived, lRow.cashupTotal, lRow.Over });
				// Matches the row's user text against the cached users' display names. The first
				// match wins, and with no match the Tag's Value is -1.
				SdlUser lCashUpUser = SdlCache.Users.FirstOrDefault(U => SdlCache.DisplayName(U) == lRow.User);
				// The Key is the cash-up number, read by loadDetailedCashUp and both reports. The
				// Value is the matched user ID.
				LI.Tag = new KeyValuePair<int, int>(lRow.CashupNumberID, lCashUpUser == null ? -1 : lCashUpUser.UserID);
				UsersListView.Items.Add(LI);
			}
			UsersListView.EndUpdate();
			// As with the day list, Open waits for a single selection.
			UsersOpenButton.Enabled = false;
		}

		/// <summary>
		/// Shared by the Accommodation, POS and Conference check boxes. Any change reloads the day
		/// list.
		/// </summary>
		private void AccomCheckBox_CheckedChanged(object sender, EventArgs e) {
			loadCashUps();
		}

		private void UsersComboBox_SelectedIndexChanged(object sender, EventArgs e) {

			// Source and Show All filters only apply to < ALL >. Choosing a single user disables
			// them, and loadCashUps then sends them flagged as disabled.
			POSCheckBox.Enabled = ConfCheckBox.Enabled = AccomCheckBox.Enabled = (UsersComboBox.Text == "< ALL >");
			ShowAllCheckBox.Enabled = (UsersComboBox.Text == "< ALL >");
			loadCashUps();

		}

		private void CloseButton_Click(object sender, EventArgs e) {
			Close();
		}

		/// <summary>
		/// Opens the selected day: loads its per-user cash-ups, titles the form with the day, swaps
		/// the home panel for the users panel at the same left edge, and pins the form to the users
		/// size. A double-click on a day also runs this.
		/// </summary>
		private void GenerateButton_Click(object sender, EventArgs e) {

			if (CashUpListView.SelectedItems.Count <= 0) {
				GenerateButton.Enabled = false;
				return;
			}

			loadPerUserCashUp();
			
			// The title uses dd/MM/yyyy from the day in the row's Tag. DetailedBackButton_Click
			// rebuilds the same title when returning.
			this.Text = "Cash-Ups" + (CashUpListView.SelectedItems.Count > 0 && CashUpListView.SelectedItems[0].Tag != null ? " For " + ((DateTime)CashUpListView.SelectedItems[0].Tag).ToString("dd/MM/yyyy") : "");

			UsersPanel.Left = HomePanel.Left;
			HomePanel.Visible = false;
			UsersPanel.Visible = true;

			this.MaximumSize = new Size(880, 280);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

			this.MinimumSize = new Size(880, 280);
			this.CenterToParent();
		}

		/// <summary>
		/// Handles both date pickers and keeps From no later than To. Setting the other picker
		/// raises this handler again; that call finds the range in order and reloads.
		/// </summary>
		private void FromDateTimePicker_ValueChanged(object sender, EventArgs e) {

			// With To on the 10th, moving From to the 12th drags To to the 12th. With From on the
			// 10th, moving To to the 8th drags From back to the 8th.
			if (FromDateTimePicker.Value.Date > ToDateTimePicker.Value.Date && sender == FromDateTimePicker) ToDateTimePicker.Value = FromDateTimePicker.Value.Date;
			else if (ToDateTimePicker.Value.Date < FromDateTimePicker.Value.Date) FromDateTimePicker.Value = ToDateTimePicker.Value.Date;

			loadCashUps();
		}

		/// <summary>
		/// Open needs exactly one day, and the list allows only one selection anyway.
		/// </summary>
		private void CashUpListView_SelectedIndexChanged(object sender, EventArgs e) {
			GenerateButton.Enabled = (CashUpListView.SelectedItems.Count == 1);
		}

		/// <summary>
		/// Returns from the users view to the home view and restores the home title and size. The
		/// day list and its selection are kept, so Open can be pressed again.
		/// </summary>
		private void UsersBackButton_Click(object sender, EventArgs e) {

			this.Text = "Cash-Up Management";

			this.CenterToParent();

			HomePanel.Visible = true;
			UsersPanel.Visible = false;

            this.MaximumSize = new Size(246, 385 + 55);
            this.MinimumSize = new Size(246, 385 + 55);

			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

		}

		/// <summary>
		/// A double-click reuses the Open button's click, so both share its checks and its switch
		/// of views.
		/// </summary>
		private void CashUpListView_DoubleClick(object sender, EventArgs e) {
			if (CashUpListView.SelectedItems.Count <= 0) return;
			GenerateButton.PerformClick();
		}

		/// <summary>
		/// Fills the detail list for the cash-up selected in UsersListView in three sections, each
		/// closed by a total row in that section's colour: products plus levies, then expenses,
		/// then payments. Expense types listed by SdlCache.GetExpensePayments are moved out of
		/// expenses into payments, so each such transaction appears in one section only.
		/// </summary>
		private void loadDetailedCashUp() {

			int lCurrIndex = 0;
			decimal lAmount = 0;

			decimal lExpenses = 0;
			decimal lPayments = 0;
			decimal lSales = 0;

			string lSQlString = "";

			// Needs a selected row whose Tag was set by loadPerUserCashUp. UsersOpenButton_Click
			// checks the selection first.
			KeyValuePair<int, int> lTags = (KeyValuePair<int, int>)UsersListView.SelectedItems[0].Tag;

			int lCashUpNumber = lTags.Key;
			// Without a positive cash-up number nothing is queried, and the detail list keeps what
			// it showed before.
			if (lCashUpNumber <= 0) return;

			Cursor lCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			DetailedListView.BeginUpdate();
			DetailedListView.Items.Clear();

			try {

				// First Products
				lSQlString = "SELECT SdlProducts.ProductID, SdlProducts.Name, SdlProducts.Description,SdTransactions.Amount "
							+ "FROM SdTransactions "
							+ "INNER JOIN SdlProducts ON SdlProducts.ProductID=SdTransactions.ProductID "
							+ "WHERE SdTransactions.ProductID IS NOT NULL "
							+ " AND SdTransactions.CashUpNumber=" + lCashUpNumber.ToString() + " "
							+ "ORDER BY SdlProducts.Name";

				// Product lines are green and add to lSales, which the levy lines below also add
				// to. Products of 40.00 and 25.00 plus a 5.00 levy give a Sales total of 70.00.
				foreach (DataRow lR in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lSQlString)).Rows) {

					lAmount = SdlDB.SQLGetDecimal(lR[3]);

					// The second argument is the item's image index. lCurrIndex counts every row
					// added, total rows included.
					ListViewItem LI = new ListViewItem(SdlDB.SQLGetString(lR[1]).Trim(), lCurrIndex);
					LI.SubItems.Add(SdlDB.SQLGetString(lR[2]).Trim());
					LI.SubItems.Add(lAmount.ToString("0.00").Trim());

					LI.ForeColor = Color.Green;
					DetailedListView.Items.Add(LI);

					lSales += lAmount;
					lCurrIndex++;
				}


				// Then Levies
				lSQlString = "SELECT SdlLevies.LevyID, SdlLevies.Name, SdlLevies.Description,SdTransactions.Amount "
							+ "FROM SdTransactions "
							+ "INNER JOIN SdlLevies ON SdlLevies.LevyID=SdTransactions.LevyID "
							+ "WHERE SdTransactions.LevyID IS NOT NULL "
							+ " AND SdTransactions.CashUpNumber=" + lCashUpNumber.ToString() + " "
							+ "ORDER BY SdlLevies.Name";

				// Levies continue the same running sales total and the same colour as products.
				foreach (DataRow lR in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lSQlString)).Rows) {

					lAmount = SdlDB.SQLGetDecimal(lR[3]);

					ListViewItem LI = new ListViewItem(SdlDB.SQLGetString(lR[1]).Trim(), lCurrIndex);
					LI.SubItems.Add(SdlDB.SQLGetString(lR[2]).Trim());
					LI.SubItems.Add(lAmount.ToString("0.00").Trim());

					LI.ForeColor = Color.Green;
					DetailedListView.Items.Add(LI);

					lSales += lAmount;
					lCurrIndex++;
				}

				// A white-on-green Sales row closes the products and levies.
				ListViewItem LIA = new ListViewItem("Sales", lCurrIndex);
				LIA.SubItems.Add("Total Sales Made");
				LIA.SubItems.Add(lSales.ToString("0.00").Trim());

				LIA.ForeColor = Color.White;
				LIA.BackColor = Color.Green;
				DetailedListView.Items.Add(LIA);
				lCurrIndex++;

				// Expenses
				lSQlString = "SELECT SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description,SdTransactions.Amount "
							+ "FROM SdTransactions "
							+ "INNER JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID "
							+ "WHERE SdTransactions.ExpenseTypeID IS NOT NULL "
							+ " AND SdTransactions.ExpenseTypeID NOT IN " + SdlCache.GetExpensePayments() + " "
							+ " AND SdTransactions.CashUpNumber=" + lCashUpNumber.ToString() + " "
							+ "ORDER BY SdlExpenseTypes.Name";

				// Expense lines leave out the expense-payment types, which the payments query
				// picks up instead.
				foreach (DataRow lR in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lSQlString)).Rows) {

					lAmount = SdlDB.SQLGetDecimal(lR[3]);

					ListViewItem LI = new ListViewItem(SdlDB.SQLGetString(lR[1]).Trim(), lCurrIndex);
					LI.SubItems.Add(SdlDB.SQLGetString(lR[2]).Trim());
					LI.SubItems.Add(lAmount.ToString("0.00").Trim());

					LI.ForeColor = Color.Orange;
					DetailedListView.Items.Add(LI);

					lExpenses += lAmount;
					lCurrIndex++;
				}

				LIA = new ListViewItem("Expenses", lCurrIndex);
				LIA.SubItems.Add("Total Expenses Made");
				LIA.SubItems.Add(lExpenses.ToString("0.00").Trim());

				LIA.ForeColor = Color.White;
				LIA.BackColor = Color.Orange;
				DetailedListView.Items.Add(LIA);
				lCurrIndex++;

				// Payments
				lSQlString = "SELECT SdTransactions.PaymentTypeID, isnull(SdlPaymentTypes.Name,SdlExpenseTypes.Name), isnull(SdlPaymentTypes.Description,SdlExpenseTypes.Description),SdTransactions.Amount "
							+ "FROM SdTransactions "
							+ "LEFT JOIN SdlPaymentTypes ON SdlPaymentTypes.PaymentTypeID=SdTransactions.PaymentTypeID "
							+ "LEFT JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID "
							+ "WHERE (SdTransactions.PaymentTypeID IS NOT NULL "
							+ " OR (SdTransactions.ExpenseTypeID IS NOT NULL "
							+ " AND SdTransactions.ExpenseTypeID IN " + SdlCache.GetExpensePayments() + ")) "
							+ " AND SdTransactions.CashUpNumber=" + lCashUpNumber.ToString() + " "
							+ "ORDER BY SdlPaymentTypes.Name,SdlExpenseTypes.Name";

				// Payments come from payment types or from the expense-payment types. The LEFT
				// JOINs leave one side empty, and isnull takes the payment type's name and
				// description, falling back to the expense type's.
				foreach (DataRow lR in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lSQlString)).Rows) {

					lAmount = SdlDB.SQLGetDecimal(lR[3]);

					ListViewItem LI = new ListViewItem(SdlDB.SQLGetString(lR[1]).Trim(), lCurrIndex);
					LI.SubItems.Add(SdlDB.SQLGetString(lR[2]).Trim());
					LI.SubItems.Add(lAmount.ToString("0.00").Trim());

					LI.ForeColor = Color.Blue;
					DetailedListView.Items.Add(LI);

					lPayments += lAmount;
					lCurrIndex++;
				}

				LIA = new ListViewItem("Payments", lCurrIndex);
				LIA.SubItems.Add("Total Payments Received");
				LIA.SubItems.Add(lPayments.ToString("0.00").Trim());

				LIA.ForeColor = Color.White;
				LIA.BackColor = Color.Blue;
				DetailedListView.Items.Add(LIA);
				lCurrIndex++;


			} catch (Exception ex) {
				// Wraps any query or conversion failure, keeping the original as the inner
				// exception.
				throw new Exception("Could not load transactions", ex);
			}

			DetailedListView.EndUpdate();

			Cursor.Current = lCursor;
		}

        /// <summary>
        /// Opens the detail view for the selected cash-up; a double-click on a row also runs this.
        /// The title gets the row's user text, and the form is pinned to the detail size.
        /// </summary>
        private void UsersOpenButton_Click(object sender, EventArgs e) {

			if (UsersListView.SelectedItems.Count <= 0) {
				UsersOpenButton.Enabled = false;
				return;
			}

			this.loadDetailedCashUp();

			UsersPanel.Visible = false;

			// FromDateLabel's position is relative to HomePanel, so the detail panel lands near
			// the form's top-left corner, where the now hidden panels sat.
			DetailedPanel.Left = FromDateLabel.Left;
			DetailedPanel.Top = FromDateLabel.Top;
			DetailedPanel.Visible = true;

            this.Text = "Cash-Up User";
            if (UsersListView.SelectedItems != null && UsersListView.SelectedItems.Count > 0)
            {
                this.Text += " : " + UsersListView.SelectedItems[0].Text;
            }
            
			this.CenterToParent();

			this.MaximumSize = new Size(680, 290);
			this.MinimumSize = new Size(680, 290);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		}

		/// <summary>
		/// Open needs exactly one selected cash-up.
		/// </summary>
		private void UsersListView_SelectedIndexChanged(object sender, EventArgs e) {
			UsersOpenButton.Enabled = (UsersListView.SelectedItems.Count == 1);
		}

		/// <summary>
		/// Goes back from the detail view to the users view. The title is rebuilt from the day row
		/// still selected on the hidden home list.
		/// </summary>
		private void DetailedBackButton_Click(object sender, EventArgs e) {

			this.Text = "Cash-Ups" + (CashUpListView.SelectedItems.Count > 0 && CashUpListView.SelectedItems[0].Tag != null ? " For " + ((DateTime)CashUpListView.SelectedItems[0].Tag).ToString("dd/MM/yyyy") : "");

			DetailedPanel.Visible = false;
			UsersPanel.Visible = true;

			this.MaximumSize = new Size(880, 280);
			this.MinimumSize = new Size(880, 280);

			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.CenterToParent();
		}

		/// <summary>
		/// While Show All is checked, the three source filters are disabled. The list reloads and
		/// sends those disabled states to the server.
		/// </summary>
		private void ShowAllCheckBox_CheckedChanged(object sender, EventArgs e) {
			AccomCheckBox.Enabled = POSCheckBox.Enabled = ConfCheckBox.Enabled = !ShowAllCheckBox.Checked;
			loadCashUps();
		}

		/// <summary>
		/// Exports the rows of UsersListView to a spreadsheet: a header row, one row per cash-up
		/// with each sub-item in its own column, and a bold totals row of SUM formulas under the
		/// value columns. Errors are logged, not shown, and the wait dialog and cursor are restored
		/// in every case.
		/// </summary>
		private void generateReport_Click(object sender, EventArgs e) {

			FennolioWaitDiag lWD = new FennolioWaitDiag("Generating report...", this.Text.Trim());
			System.Windows.Forms.Cursor lCursor = this.Cursor;
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			try {

				ClosedXML lClosedXML = new ClosedXML(this.Text.Trim());

				int lRow = 1;
				int lCol = 1;

				int lValuesCol = 1;

				lRow = lClosedXML.setHeader(this.Text.Trim());
				// Columns 16 and 17 hold float received and cash-up total, two of the sub-items
				// the list view has no column for.
				lClosedXML.setColHidden(16);
				lClosedXML.setColHidden(17);

				// header
				lClosedXML.setCellValue(lRow, lCol++, "User");

				lClosedXML.setCellValue(lRow, lCol++, "Nr:");
				// Column 3 holds the cash-up time and gets a time format. lCol is still 3 here,
				// before the Time header moves it on.
				lClosedXML.setColFormat(lCol, "HH:mm:ss");
				lClosedXML.setCellValue(lRow, lCol++, "Time:");
				// lValuesCol is 4 here. From Sales onward, every column gets currency format,
				// right alignment and a sum.
				lValuesCol = lCol;

				lClosedXML.setCellValue(lRow, lCol++, "Sales");
				lClosedXML.setCellValue(lRow, lCol++, "Posting");
				lClosedXML.setCellValue(lRow, lCol++, "Expenses");
				lClosedXML.setCellValue(lRow, lCol++, "Revenue");
				lClosedXML.setCellValue(lRow, lCol++, "Cash");
				lClosedXML.setCellValue(lRow, lCol++, "Credit Card");
				lClosedXML.setCellValue(lRow, lCol++, "Transfer");
				lClosedXML.setCellValue(lRow, lCol++, "Other Total Payments");
				lClosedXML.setCellValue(lRow, lCol++, "Payout");
				lClosedXML.setCellValue(lRow, lCol++, "Gratuities");
				lClosedXML.setCellValue(lRow, lCol++, "Balance");
				lClosedXML.setCellValue(lRow, lCol++, "Employee Comissions");

				lClosedXML.setRowFontBold(lRow);

				for (int i = 1; i <= lClosedXML.LastCol; i++) {
					lClosedXML.setColWidth(i, 15);
					lClosedXML.setColAlignment(i, HorizontalAlignment.Left);

					// Columns before lValuesCol (user, number and time) stay left-aligned.
					if (i >= lValuesCol) {
						lClosedXML.setColFormat(i, lClosedXML.getCurrencyFormat());
						lClosedXML.setColAlignment(i, HorizontalAlignment.Right);
					}

				}

				int lStartRow;
				// lStartRow is the first data row, just below the header, and each SUM range
				// starts here.
				lStartRow = ++lRow;

				// Writes each sub-item's trimmed text, one column per sub-item, starting at column
				// 1.
				foreach (ListViewItem lVI in UsersListView.Items) {
					lCol = 1;
					foreach (ListViewItem.ListViewSubItem lLVSI in lVI.SubItems) {
						lClosedXML.setCellValue(lRow, lCol, lLVSI.Text.Trim());
						lCol++;
					}
					lRow++;

				}

				// lRow is now the row after the last data row. With data in rows 5 to 7, row 8
				// gets the sum of rows 5 to 7 for each value column.
				for (int i = lValuesCol; i <= lClosedXML.LastCol; i++) {

					lClosedXML.setCellFormula1(lRow, i, "=Sum(" + lClosedXML.getCellName(lStartRow, i) + ":" + lClosedXML.getCellName(lRow - 1, i) + ")");

				}
				// Without right 1000, columns 5, 13 and 15 are hidden. Those are Posting,
				// Gratuities and Commissions in the header order above.
				if (SdlCache.ActiveUserMayExecute(1000)) {
					lClosedXML.setColWidth(5, 15);
					lClosedXML.setColWidth(13, 15);
					lClosedXML.setColWidth(15, 15);
				}else{
					lClosedXML.setColHidden(5);
					lClosedXML.setColHidden(13);
					lClosedXML.setColHidden(15);
				}

				// Bolds the totals row.
				lClosedXML.setRowFontBold(lRow);

				lClosedXML.showExcel();

			} catch (Exception ex) {

				SdlDB.WriteLog(ex, SdlDB.LogType.Exception);
			} finally {
				lWD.kill();
                this.Cursor = lCursor;
			}
		}

		/// <summary>
		/// Returns the date a cash-up was cashed up. When consolidated it reads SxConsCashup;
		/// otherwise it reads the first distinct DateCashedUp of the cash-up's transactions. Falls
		/// back to the current time when the database is inactive or no row is found, and rethrows
		/// query errors with the cause inside.
		/// </summary>
		private DateTime getCashUpDate(int pCashUpID, bool consolidated) {
			DateTime lDt = DateTime.Now;

			if (!SdlDB.Active) {
				return lDt;
			}

			try {
				string lSQl = "";
				if (consolidated) {
					lSQl = "SELECT DateCashedUp FROM SxConsCashup WHERE ConsCashUpNumber=" + pCashUpID.ToString();
				} else {
					lSQl = "SELECT DISTINCT(DateCashedUp) FROM SdTransactions WHERE CashUpNumber=" + pCashUpID.ToString();
				}
				DataTable lDT = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(lSQl));

				if (lDT.Rows.Count > 0) {
					lDt = SdlDB.SQLGetDateTime(lDT.Rows[0].ItemArray[0]);
				}

			} catch (Exception ex) {
				throw new Exception("Could not get date", ex);
			}

			return lDt;
		}

		/// <summary>
		/// True only for a positive cash-up number that has at least one SxConsCashup row. Returns
		/// false when the database is inactive.
		/// </summary>
		private bool isConsolidatedCashup(int pCashUpID) {

			if (!SdlDB.Active) {
				return false;
			}

			if (pCashUpID <= 0) {
				return false;
			}

			return SdlDB.DBServer.CountRows("SxConsCashup", "WHERE CashUpNumber=" + pCashUpID.ToString()) > 0;
		}

		/// <summary>
		/// Summarises every row in UsersListView, not only the selected one, and needs the
		/// RevenueReceive right. In REST with a terminal the user may print the summary at the
		/// terminal; otherwise it goes to a spreadsheet.
		/// </summary>
		private void Consolidated_Click(object sender, EventArgs e) {
			if (!SdlCache.ActiveUserMayExecute(enumSecurityCode.RevenueReceive, this)) {
				return;
			}

			DialogResult lResult = DialogResult.None;
			lResult = DialogResult.No;
			// lResult stays No unless the prompt is shown and answered Yes. Other apps, and a form
			// without a terminal, go straight to the spreadsheet.
			if (SdlDB.CurrentApp == enumApplicationType.REST && mPosTerm != null) {
				lResult = MessageBox.Show("Would you like to print the report at the terminal printer?", "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			}

			if (lResult == DialogResult.Yes) {
				List<string> lRowList = new List<string>();
				int lCashUpNumber;
				int lConsCashUpNumber;
				SuhCashUp.Totals lTotals = new SuhCashUp.Totals();
				SuhCashUp.Totals lGrandTotals = new SuhCashUp.Totals();

				SuhCashUp lSuhCashUp = new SuhCashUp(SdlCache.ActiveUser.UserID, mPosTerm);
				bool lIsFirst = true;

				// Each row adds its POS lines and adds its Totals into the grand totals. lIsFirst
				// is true only for the first row.
				foreach (ListViewItem lVI in UsersListView.Items) {
					KeyValuePair<int, int> lTags = (KeyValuePair<int, int>)lVI.Tag;
					lCashUpNumber = lTags.Key;
					lConsCashUpNumber = lTags.Value;
					lTotals = new SuhCashUp.Totals();
					lRowList.AddRange(lSuhCashUp.SummaryReportForPOS(lConsCashUpNumber, lCashUpNumber, true, out lTotals, lIsFirst));
					lIsFirst = false;

					lGrandTotals.GrandTotal += lTotals.GrandTotal;
					lGrandTotals.Total += lTotals.Total;
					lGrandTotals.TotalBankTransfer += lTotals.TotalBankTransfer;
					lGrandTotals.TotalCash += lTotals.TotalCash;
					lGrandTotals.TotalCreditCard += lTotals.TotalCreditCard;
					lGrandTotals.TotalExpenses += lTotals.TotalExpenses;
					lGrandTotals.TotalGratuities += lTotals.TotalGratuities;
					lGrandTotals.TotalPayOuts += lTotals.TotalPayOuts;
					lGrandTotals.TotalRevenue += lTotals.TotalRevenue;
					lGrandTotals.TotalSales += lTotals.TotalSales;
					lGrandTotals.TotalCommissionDue += lTotals.TotalCommissionDue;
					lGrandTotals.TotalOtherPayments += lTotals.TotalOtherPayments;
				}

				// Each grand-total line is printed only when its amount is not zero.
				if (lGrandTotals.TotalSales != 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Total Sales", lGrandTotals.TotalSales, false));
				}
				if (lGrandTotals.TotalExpenses != 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Total Expenses", lGrandTotals.TotalExpenses, false));
				}
				if (lGrandTotals.TotalRevenue != 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Total Revenue", lGrandTotals.TotalRevenue, false));
				}


				if (lGrandTotals.TotalCash != 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Total Cash", lGrandTotals.TotalCash, false));
				}

				if (lGrandTotals.TotalCreditCard != 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Total Credit Card", lGrandTotals.TotalCreditCard, false));
				}
				if (lGrandTotals.TotalOtherPayments != 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Other Total Payments", lGrandTotals.TotalOtherPayments, false));
				}

				if (lGrandTotals.TotalBankTransfer != 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Total Bank Transfer", lGrandTotals.TotalBankTransfer, false));
				}
				if (lGrandTotals.TotalPayOuts != 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Total Payouts", lGrandTotals.TotalPayOuts, false));
				}
				if (lGrandTotals.TotalGratuities != 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Total Gratuities", lGrandTotals.TotalGratuities, false));
				}
				//total Payments
				decimal lTotalPayments = lGrandTotals.TotalCash + lGrandTotals.TotalCreditCard + lGrandTotals.TotalBankTransfer + lGrandTotals.TotalOtherPayments + lGrandTotals.TotalPayOuts;

				// The Total Payments line is gated on the summed Total. The amount it prints is
				// lTotalPayments: cash, card, transfer, other payments and payouts.
				if (lGrandTotals.Total != 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Total Payments", lTotalPayments, false));
				}
				if (lGrandTotals.TotalCommissionDue != 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Total Commission Due", lGrandTotals.TotalCommissionDue, false));
				}

				// The condition holds for any value, so Grand Total is always printed as revenue
				// plus payments plus commission due. Revenue 100, cash 60, card 40 and commission
				// 5 give 205.
				if (lGrandTotals.GrandTotal != 0 || lGrandTotals.GrandTotal == 0) {
					lRowList.Add(SuhCashUp.GetPosCashupLine("Grand Total", lGrandTotals.TotalRevenue + lTotalPayments + lGrandTotals.TotalCommissionDue, false));
				}

				// Sends the lines to the terminal's printer and returns, skipping the spreadsheet
				// branch below.
				if (lRowList.Count > 0) {
					SdlDB.DBServer.PrintPosCashUp(mPosTerm, lRowList);
				}
				return;
			}

			// Spreadsheet summary: a title block, then a vertical block per cash-up, with 18
			// labels in column 1 and the row's values beside them in column 2. Bold totals, built
			// from the parsed values, follow the blocks.
			FennolioWaitDiag lWD = new FennolioWaitDiag("Generating Summary Report...", this.Text.Trim());
			System.Windows.Forms.Cursor lCursor = this.Cursor;
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;


			try {

				ClosedXML lClosedXML = new ClosedXML(this.Text.Trim());

				int lRow = 1;
				int lCol = 1;

				int lCol2 = 2;
				// lValuesCol holds a row number here: the first row of the block being written.
				int lValuesCol = 0;
				bool lFirstTime = true;

				lRow = lClosedXML.setHeader(this.Text.Trim());

				lClosedXML.setColWidth(lCol, 15);
				lClosedXML.setColAlignment(lCol, HorizontalAlignment.Left);
				lClosedXML.setColAlignment(lCol2, HorizontalAlignment.Right);
				lClosedXML.setColWidth(lCol2, 20);

				lValuesCol = lRow;

				int mTSales = -1;
				decimal lTotalCash = 0;
				decimal lTotalOtherPmt = 0;
				decimal lTotalGratuities = 0;
				decimal lTotalPayOut = 0;
				decimal lTotalBalance = 0;

				decimal lTotalCreditCard = 0;
				decimal lTotalBankTransfer = 0;
				decimal lTotalExpenses = 0;
				decimal lTotalRevenue = 0;
				DateTime lDate;
				decimal lTotalSales = 0;
				decimal lTotalPosting = 0;
				decimal lTotalCommissions = 0;
				decimal lTotalPayments;


				foreach (ListViewItem lVI in UsersListView.Items) {
					lDate = getCashUpDate(mTSales, false);

					// Only the first row writes the report title and the date of its cash-up,
					// followed by two blank rows before the first block.
					if (lFirstTime) {
						lFirstTime = false;
						KeyValuePair<int, int> lTags = (KeyValuePair<int, int>)lVI.Tag;
						mTSales = lTags.Key;
						lDate = getCashUpDate(mTSales, false);

						lClosedXML.setRowFontBold(lRow);
						lClosedXML.setCellValue(lRow++, lCol, "Cash-Ups Report");

						lClosedXML.setRowFontBold(lRow);
						lClosedXML.setCellValue(lRow++, lCol, "Date: " + lDate.Date.ToString("dd MMM yyyy"));
						lRow++;
						lRow++;
						lValuesCol = lRow;
					}

					// Labels go downward from the block's first row in sub-item order: ID for the
					// user text, through Short / Over for the last sub-item.
					lClosedXML.setRowFontBold(lRow);
					lClosedXML.setCellValue(lRow++, lCol, "ID:");

					lClosedXML.setCellValue(lRow++, lCol, "Nr:");
					lClosedXML.setRowFormat(lRow, "HH:mm:ss");
					lClosedXML.setCellValue(lRow++, lCol, "Time:");

					lClosedXML.setCellValue(lRow++, lCol, "Sales");
					lClosedXML.setCellValue(lRow++, lCol, "Posting");
					lClosedXML.setCellValue(lRow++, lCol, "Expenses");
					lClosedXML.setCellValue(lRow++, lCol, "Revenue");

					lClosedXML.setCellValue(lRow++, lCol, "Cash");
					lClosedXML.setCellValue(lRow++, lCol, "Credit Card");
					lClosedXML.setCellValue(lRow++, lCol, "Transfer");
					lClosedXML.setCellValue(lRow++, lCol, "Other Total Payments");
					lClosedXML.setCellValue(lRow++, lCol, "Payout");
					lClosedXML.setCellValue(lRow++, lCol, "Gratuities");
					lClosedXML.setCellValue(lRow++, lCol, "Balance");

					lClosedXML.setCellValue(lRow++, lCol, "Employee Comissions");

					lClosedXML.setCellValue(lRow++, lCol, "Float Received");
					lClosedXML.setCellValue(lRow++, lCol, "Cash On Hand");
					lClosedXML.setCellValue(lRow++, lCol, "Short / Over:");

					// Returns to the block's first row, so each sub-item lands beside its label in
					// column 2.
					lRow = lValuesCol;
					int lSubIndex = 0;
					foreach (ListViewItem.ListViewSubItem lSI in lVI.SubItems) {

						// Indexes 0 to 2 are user, number and time. From index 3 on, values get
						// currency format.
						if (lSubIndex > 2) {
							lClosedXML.setCellFormat(lRow, lCol2, lClosedXML.getCurrencyFormat());
						}

						// Sub-items 3 to 14 are parsed with the current culture and summed. Text
						// that is not a number throws; the error is logged below and no
						// spreadsheet is shown. Float, cash on hand and over (15 to 17) are listed
						// but not totalled.
						switch (lSubIndex) {
							case 3:
								lTotalSales += Convert.ToDecimal(lSI.Text.Trim());
								break;
							case 4:
								lTotalPosting += Convert.ToDecimal(lSI.Text.Trim());
								break;
							case 5:
								lTotalExpenses += Convert.ToDecimal(lSI.Text.Trim());
								break;
							case 6:
								lTotalRevenue += Convert.ToDecimal(lSI.Text.Trim());
								break;
							case 7:
								lTotalCash += Convert.ToDecimal(lSI.Text.Trim());
								break;
							case 8:
								lTotalCreditCard += Convert.ToDecimal(lSI.Text.Trim());
								break;
							case 9:
								lTotalBankTransfer += Convert.ToDecimal(lSI.Text.Trim());
								break;
							case 10:
								lTotalOtherPmt += Convert.ToDecimal(lSI.Text.Trim());
								break;
							case 11:
								lTotalPayOut += Convert.ToDecimal(lSI.Text.Trim());
								break;
							case 12:
								lTotalGratuities += Convert.ToDecimal(lSI.Text.Trim());
								break;
							case 13:
								lTotalBalance += Convert.ToDecimal(lSI.Text.Trim());
								break;
							case 14:
								lTotalCommissions += Convert.ToDecimal(lSI.Text.Trim());
								break;
						}

						lClosedXML.setCellValue(lRow++, lCol + 1, lSI.Text.Trim());
						lSubIndex++;
					}
					// Leaves one blank row between blocks; the next block starts after it.
					lRow++;
					lValuesCol = lRow;
				}

				new SuhCashUp(SdlCache.ActiveUser.UserID, mPosTerm);

				// Totals
				lClosedXML.setCellValue(lRow, lCol++, "Total Sales");
				// Total Sales adds posting to sales, so 300 sales and 50 posting give 350.
				lClosedXML.setCellValue(lRow, lCol, lTotalSales + lTotalPosting);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lCol = 1;
				lRow++;

				lClosedXML.setCellValue(lRow, lCol++, "Total Expenses");
				lClosedXML.setCellValue(lRow, lCol, lTotalExpenses);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lCol = 1;
				lRow++;

				lClosedXML.setCellValue(lRow, lCol++, "Total Revenue");
				lClosedXML.setCellValue(lRow, lCol, lTotalRevenue);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lCol = 1;
				lRow++;

				lClosedXML.setCellValue(lRow, lCol++, "Total Cash");
				lClosedXML.setCellValue(lRow, lCol, lTotalCash);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lCol = 1;
				lRow++;

				lClosedXML.setCellValue(lRow, lCol++, "Total Credit Card");
				lClosedXML.setCellValue(lRow, lCol, lTotalCreditCard);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lCol = 1;
				lRow++;

				lClosedXML.setCellValue(lRow, lCol++, "Other Total Payments");
				lClosedXML.setCellValue(lRow, lCol, lTotalOtherPmt);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lCol = 1;
				lRow++;

				lClosedXML.setCellValue(lRow, lCol++, "Total Bank Transfer");
				lClosedXML.setCellValue(lRow, lCol, lTotalBankTransfer);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lCol = 1;
				lRow++;

				lClosedXML.setCellValue(lRow, lCol++, "Total Payouts");
				lClosedXML.setCellValue(lRow, lCol, lTotalPayOut);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lCol = 1;
				lRow++;

				lClosedXML.setCellValue(lRow, lCol++, "Total Gratuities");
				lClosedXML.setCellValue(lRow, lCol, lTotalGratuities);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lCol = 1;
				lRow++;
				// Payments are cash, card, transfer, other payments and payouts. Gratuities and
				// balance are left out.
				lTotalPayments = lTotalCash + lTotalCreditCard + lTotalBankTransfer + lTotalOtherPmt + lTotalPayOut;

				lClosedXML.setCellValue(lRow, lCol++, "Total Payments");
				lClosedXML.setCellValue(lRow, lCol, lTotalPayments);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lCol = 1;
				lRow++;

				lClosedXML.setCellValue(lRow, lCol++, "Total Commission Due");
				lClosedXML.setCellValue(lRow, lCol, lTotalCommissions);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lCol = 1;
				lRow++;

				lClosedXML.setCellValue(lRow, lCol++, "Grand Total");
				// Grand total is revenue plus payments plus commissions, the same sum the terminal
				// print uses.
				lClosedXML.setCellValue(lRow, lCol, lTotalRevenue + lTotalPayments + lTotalCommissions);
				lClosedXML.setCellFormat(lRow, lCol, lClosedXML.getCurrencyFormat());
				lClosedXML.setRowFontBold(lRow);

				lClosedXML.showExcel();

			} catch (Exception ex) {

				// Failures are only logged. The wait dialog closes and no spreadsheet appears.
				SdlDB.WriteLog(ex, SdlDB.LogType.Exception);
			} finally {
				lWD.kill();
				this.Cursor = lCursor;
			}
		}

		/// <summary>
		/// Cancels any column resize in the per-user list and keeps the column's current width.
		/// </summary>
		private void UsersListView_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e) {
			e.Cancel = true;
			e.NewWidth = UsersListView.Columns[e.ColumnIndex].Width;
		}


		#endregion Private Methodss

		#endregion Methodss

	}

}
