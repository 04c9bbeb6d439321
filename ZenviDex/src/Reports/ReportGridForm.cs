using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShMSOffice;

namespace ZenviDex
{
    /// <summary>
    /// The plain window that the report windows of the report centre share: a date range, a Show
    /// button and a grid holding the records of the report, read through SdlDB.DBServer. Each
    /// report gives its query in GetSql; @StartDate and @EndDate hold the chosen range (the end day
    /// included), @Yes/@No the two bit values and @VenueID the active venue, which the reports filter on
    /// (RangeParams gives them and the account and product type codes). Export writes the records to a sheet in the
    /// format chosen in the report centre (FennolioExcelApplication1.mReportFormatType).
    /// </summary>
    public class ReportGridForm : FormTemplate
    {
        protected DateTimePicker StartDateTimePicker;
        protected DateTimePicker EndDateTimePicker;
        protected Button ShowButton;
        protected Button ExportButton;
        protected Button CloseButton;
        protected DataGridView ReportDataGridView;
        private List<Structs.DBParam> mParams = new List<Structs.DBParam>();

        public ReportGridForm()
        {
            InitializeComponent();
        }

        protected ReportGridForm(string pTitle) : this()
        {
            Text = pTitle;
        }

        private void InitializeComponent()
        {
            StartDateTimePicker = new DateTimePicker();
            EndDateTimePicker = new DateTimePicker();
            ShowButton = new Button();
            ExportButton = new Button();
            CloseButton = new Button();
            ReportDataGridView = new DataGridView();
            SuspendLayout();
            StartDateTimePicker.Format = DateTimePickerFormat.Short;
            StartDateTimePicker.Location = new Point(12, 12);
            StartDateTimePicker.Width = 110;
            StartDateTimePicker.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            EndDateTimePicker.Format = DateTimePickerFormat.Short;
            EndDateTimePicker.Location = new Point(130, 12);
            EndDateTimePicker.Width = 110;
            EndDateTimePicker.Value = DateTime.Today;
            ShowButton.Text = "Show";
            ShowButton.Location = new Point(250, 11);
            ShowButton.Click += new EventHandler(ShowButton_Click);
            ExportButton.Text = "Export";
            ExportButton.Location = new Point(335, 11);
            ExportButton.Click += new EventHandler(ExportButton_Click);
            CloseButton.Text = "Close";
            CloseButton.Location = new Point(420, 11);
            CloseButton.Click += new EventHandler(CloseButton_Click);
            ReportDataGridView.Location = new Point(12, 44);
            ReportDataGridView.Size = new Size(760, 400);
            ReportDataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ReportDataGridView.ReadOnly = true;
            ReportDataGridView.AllowUserToAddRows = false;
            ReportDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            ClientSize = new Size(784, 456);
            Controls.Add(StartDateTimePicker);
            Controls.Add(EndDateTimePicker);
            Controls.Add(ShowButton);
            Controls.Add(ExportButton);
            Controls.Add(CloseButton);
            Controls.Add(ReportDataGridView);
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }

        /// <summary>
        /// The report's query. It may add its own parameters through AddParam.
        /// </summary>
        protected virtual string GetSql()
        {
            return "";
        }

        protected void AddParam(string pName, SqlDbType pType, object pValue)
        {
            mParams.Add(new Structs.DBParam { Name = pName, DBType = pType, Value = pValue });
        }

        protected internal static string Contacts
        {
            get { return SdlCache.GetSharedTableName("SdContacts"); }
        }

        protected internal static string Accounts
        {
            get { return SdlCache.GetSharedTableName("SdAccounts"); }
        }

        /// <summary>Guest name of the contact in column pContactID.</summary>
        protected internal static string GuestName(string pContactID)
        {
            return "(SELECT ISNULL(C.FirstName,'') + ' ' + ISNULL(C.LastName,'') FROM " + Contacts + " C (NOLOCK) WHERE C.ContactID=" + pContactID + ")";
        }

        /// <summary>Name of the account in column pAccountID.</summary>
        protected internal static string AccountName(string pAccountID)
        {
            return "(SELECT A.Name FROM " + Accounts + " A (NOLOCK) WHERE A.AccountID=" + pAccountID + ")";
        }

        /// <summary>Description of the product in column pProductID.</summary>
        protected internal static string ProductName(string pProductID)
        {
            return "(SELECT P.Description FROM SdlProducts P (NOLOCK) WHERE P.ProductID=" + pProductID + ")";
        }

        /// <summary>Name of the user in column pUserID.</summary>
        protected internal static string UserName(string pUserID)
        {
            return "(SELECT ISNULL(U.Firstname,'') + ' ' + ISNULL(U.Lastname,'') FROM SdUsers U (NOLOCK) WHERE U.UserID=" + pUserID + ")";
        }

        /// <summary>Folio, room, dates, guest, pax and account of reservation alias R.</summary>
        protected internal static string ReservationColumns
        {
            get
            {
                return "R.ReservationID AS Folio," + ProductName("R.ProductID") + " AS Room,R.DateArrival AS Arrival,R.DateDepart AS Departure," +
                    GuestName("R.ContactID") + " AS Guest,R.Adults,(R.Child1+R.Child2+R.Child3) AS Children," + AccountName("R.Other_AccountID") + " AS Account";
            }
        }

        /// <summary>Sum of the active transactions of reservation alias R.</summary>
        protected internal static string ReservationTotal
        {
            get { return "(SELECT SUM(T.Amount) FROM SdTransactions T (NOLOCK) WHERE T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL)"; }
        }

        /// <summary>Type of the product in column pProductID.</summary>
        protected internal static string ProductTypeName(string pProductID)
        {
            return "(SELECT PT.Name FROM SdlProductTypes PT (NOLOCK) WHERE PT.ProductTypeID=(SELECT P.ProductTypeID FROM SdlProducts P (NOLOCK) WHERE P.ProductID=" + pProductID + "))";
        }

        /// <summary>Which part of the accounts transaction alias T is: sales, levies, expenses or payments.</summary>
        protected internal const string TransactionGroup = "CASE WHEN T.PaymentTypeID IS NOT NULL THEN 'Payments' WHEN T.ExpenseTypeID IS NOT NULL THEN 'Expenses' " +
            "WHEN T.LevyID IS NOT NULL THEN 'Levies' ELSE 'Sales' END";

        /// <summary>
        /// What transaction alias T is for: its payment type, expense type, levy, or its product
        /// (pByType: the product's type).
        /// </summary>
        protected internal static string TransactionItem(bool pByType)
        {
            return "CASE WHEN T.PaymentTypeID IS NOT NULL THEN (SELECT PY.Description FROM SdlPaymentTypes PY (NOLOCK) WHERE PY.PaymentTypeID=T.PaymentTypeID) " +
                "WHEN T.ExpenseTypeID IS NOT NULL THEN (SELECT E.Description FROM SdlExpenseTypes E (NOLOCK) WHERE E.ExpenseTypeID=T.ExpenseTypeID) " +
                "WHEN T.LevyID IS NOT NULL THEN (SELECT L.Name FROM SdlLevies L (NOLOCK) WHERE L.LevyID=T.LevyID) ELSE " +
                (pByType ? ProductTypeName("T.ProductID") : ProductName("T.ProductID")) + " END";
        }

        /// <summary>
        /// Whether account pAccountID is of the patron and staff types, or (pCompanies) of the
        /// company and travel agent types (the @Patron, @Staff, @Company and @TravelAgent of RangeParams).
        /// </summary>
        protected internal static string AccountTypeIn(string pAccountID, bool pCompanies)
        {
            return "(SELECT A.AccountTypeID FROM " + Accounts + " A (NOLOCK) WHERE A.AccountID=" + pAccountID + ") IN " + (pCompanies ? "(@Company,@TravelAgent)" : "(@Patron,@Staff)");
        }

        /// <summary>Adds to pParams each @name of pNamesAndValues with the value after it (an int, a date or a bit).</summary>
        internal static void AddParams(List<Structs.DBParam> pParams, params object[] pNamesAndValues)
        {
            for (int i = 0; i + 1 < pNamesAndValues.Length; i += 2)
            {
                object value = pNamesAndValues[i + 1];
                pParams.Add(new Structs.DBParam { Name = (string)pNamesAndValues[i], DBType = value is int ? SqlDbType.Int : value is bool ? SqlDbType.Bit : SqlDbType.DateTime, Value = value });
            }
        }

        /// <summary>
        /// pTotals (over columns of X) per pKeys of the records of pRecords, a SELECT whose columns
        /// may hold subqueries, which SQL Server neither groups by nor sums directly; ordered by pOrder.
        /// </summary>
        protected internal static string GroupBy(string pRecords, string pKeys, string pTotals, string pOrder)
        {
            return "SELECT " + pKeys + "," + pTotals + " FROM (" + pRecords + ") X GROUP BY " + pKeys + " ORDER BY " + pOrder;
        }

        /// <summary>The values every report query may use, for the range pStart to pEnd (both days included).</summary>
        internal static List<Structs.DBParam> RangeParams(DateTime pStart, DateTime pEnd)
        {
            List<Structs.DBParam> parameters = new List<Structs.DBParam>();
            AddParams(parameters, "@StartDate", pStart.Date, "@EndDate", pEnd.Date.AddDays(1).AddSeconds(-1), "@Yes", true, "@No", false, "@VenueID", SdlCache.ActiveVenueID, "@Company", (int)SdiDicEnum.SysAccountType.Company, "@TravelAgent", (int)SdiDicEnum.SysAccountType.TradeAgent,
                "@Patron", (int)Enums.AccountTypeConsts.Patron, "@Staff", (int)Enums.AccountTypeConsts.Staff, "@Accommodation", (int)Enums.ProductTypeTypes.IsAccommodation);
            return parameters;
        }

        /// <summary>The records of pSql, read through the data service.</summary>
        internal static DataTable Read(string pSql, List<Structs.DBParam> pParams)
        {
            return SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(pSql, pParams));
        }

        /// <summary>
        /// Reads the report's records for the chosen range and shows them in the grid.
        /// </summary>
        public DataTable LoadReport()
        {
            mParams = RangeParams(StartDateTimePicker.Value, EndDateTimePicker.Value);
            DataTable table = Read(GetSql(), mParams);
            ReportDataGridView.DataSource = table;
            return table;
        }

        /// <summary>
        /// A sheet titled pTitle holding the table: the column names in bold, then one row per
        /// record.
        /// </summary>
        public static ShMSOffice.ClosedXML ToSheet(string pTitle, DataTable pTable)
        {
            ShMSOffice.ClosedXML sheet = new ShMSOffice.ClosedXML(pTitle);
            int row = sheet.setHeader(pTitle);

            sheet.setRowFontBold(row);
            for (int col = 0; col < pTable.Columns.Count; col++)
                sheet.setCellValue(row, col + 1, pTable.Columns[col].ColumnName);

            foreach (DataRow record in pTable.Rows)
            {
                row++;
                for (int col = 0; col < pTable.Columns.Count; col++)
                    sheet.setCellValue(row, col + 1, record[col] == DBNull.Value ? null : record[col]);
            }

            return sheet;
        }

        /// <summary>
        /// Reads the report's records and shows them as a sheet, without the window.
        /// </summary>
        public void RunReport()
        {
            ToSheet(Text, LoadReport()).showExcel();
        }

        private void ExportButton_Click(object sender, EventArgs e)
        {
            DataTable table = ReportDataGridView.DataSource as DataTable;
            try
            {
                if (table == null)
                    table = LoadReport();
                ToSheet(Text, table).showExcel();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ShowButton_Click(object sender, EventArgs e)
        {
            Cursor c = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                LoadReport();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor.Current = c;
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
