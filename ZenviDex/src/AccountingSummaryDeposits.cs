/*
 * Shows deposit transactions for an accounting close in a WinForms dialog and can export them to a
 * spreadsheet. The constructor stores the report data, report type, accounting type and recon ID,
 * then calls printReport. printReport fills the list from the passed transactions for OnHand, or
 * from a SQL query for Applied and OnHandAll, and always appends a bold total row. DoExport reads
 * the filled list back, total row included, into a ClosedXML workbook named from the close date
 * and report type. It recognises the total row by the shared bold font instance, so the list must
 * be filled before export.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using JalvaVel;
using static JalvaVel.LordaliaWCF.Enums;
using static JalvaVel.LordaliaWCF.Structs;
using ShMSOffice;

namespace ZenviDex
{
    public class AccountingSummaryDeposits : FormTemplate
    {
        /// <summary>
        /// Selects the row source: OnHand filters the in-memory transactions, while Applied and
        /// OnHandAll query SdTransactions by effective date relative to the close date.
        /// </summary>
        public enum ReportType { Applied, OnHand, OnHandAll }

        private JalvaVel.LordaliaWCF.Enums.ReportAccountingType mAccountingType;
        private JalvaVel.LordaliaWCF.Structs.AccountingExportStruct mReportData;
        /// <summary>
        /// Stays -1 unless the caller passes a value; it is concatenated as text into the ID
        /// filters and into the start-date lookup query.
        /// </summary>
        int mReconID = -1;
        private ReportType mReportType;
        /// <summary>
        /// printReport assigns this same instance to the total row, and DoExport compares fonts by
        /// reference to find that row, so the field must not be replaced between filling and
        /// exporting.
        /// </summary>
        Font mFontBold = new Font(FontFamily.GenericMonospace, 11, FontStyle.Bold);

        private IContainer components;
        private ListView DepositsListView;
        private ColumnHeader Folio;
        private ColumnHeader EffectiveDate;
        private ColumnHeader BankDate;
        private ColumnHeader CaptureDate;
        private ColumnHeader PaymentDescription;
        private ColumnHeader GuestCompanyName;
        private ColumnHeader Amount;
        private Button CloseButton;
        public Button ExportButton;

        public AccountingSummaryDeposits()
        {
            InitializeComponent();
        }

        public AccountingSummaryDeposits(JalvaVel.LordaliaWCF.Structs.AccountingExportStruct pReportData, ReportType pReportType,
            JalvaVel.LordaliaWCF.Enums.ReportAccountingType pAccountingType, int pReconID = -1)
        {
            InitializeComponent();

            mAccountingType = pAccountingType;
            mReconID = pReconID;

            mReportData = pReportData;
            mReportType = pReportType;

            // Other report types keep the designer title "Deposits On Hand".
            if (mReportType == ReportType.Applied)
            {
                Text = "Deposits Applied";
            }

            // For OnHand, with no transactions the list stays empty and no total row is built;
            // report types that read their rows from the database are always loaded.
            if (mReportType != ReportType.OnHand || (mReportData.Transactions != null && mReportData.Transactions.Count > 0))
            {
                printReport();
            }
        }

        /// <summary>
        /// Builds every row in a local list and swaps them into the ListView in one
        /// BeginUpdate/EndUpdate block; if an exception is thrown before the swap, it is logged and
        /// the list keeps its previous contents.
        /// </summary>
        private void printReport()
        {
            try
            {
                ListViewItem _Item;
                List<ListViewItem> ListItems = new List<ListViewItem>();

                Decimal NetAmount = 0;

                if (mReportType == ReportType.OnHand)
                {
                    for (int _row = 0; _row < mReportData.Transactions.Count; _row++)
                    {
                        AccountingTransStruct transaction = mReportData.Transactions[_row];

                        //Deposits on hand
                        if ((transaction.PaymentTypeID > 0) && (transaction.EffectiveDate > mReportData.Balances.CloseDate &&
                             transaction.BankDate <= mReportData.Balances.CloseDate))
                        {
                            NetAmount += transaction.Amount;

                            string resvID = "";
                            // A reservation ID of zero or less leaves the Folio column blank.
                            if (transaction.ReservationID > 0) resvID = transaction.ReservationID.ToString();
                            _Item = new ListViewItem(resvID);
                            // Data rows carry the transaction ID as an int Tag, while the total
                            // row carries a string Tag.
                            _Item.Tag = transaction.TransactionID;

                            _Item.SubItems.Add(transaction.EffectiveDate.ToShortDateString());
                            _Item.SubItems.Add(transaction.BankDate.ToShortDateString());
                            _Item.SubItems.Add(transaction.CreatedDate.ToShortDateString());
                            _Item.SubItems.Add(transaction.Description);
                            // Company name takes priority over guest name because both share the
                            // Guest/Company Name column.
                            if (!String.IsNullOrEmpty(transaction.CompanyName))
                            {
                                _Item.SubItems.Add(transaction.CompanyName);
                            }
                            else
                            {
                                _Item.SubItems.Add(transaction.GuestName);
                            }
                            // Two decimals with no grouping; the export copies this text as it is.
                            _Item.SubItems.Add(transaction.Amount.ToString("0.00"));

                            ListItems.Add(_Item);
                        }
                    }
                }
                else
                {
                    // The nine selected columns are read by position below (dr[0] to dr[8]), so
                    // reordering the SELECT changes what each column of the list shows.
                    string SQLStr = "" +
                    " SELECT T.ReservationID,T.TransactionID,T.DateEffective,T.BankDate,T.DateCreated,T.Comments," +
                    "(SELECT ISNULL(A.Name,'') FROM " + JalvaVel.SdlCache.GetSharedTableName("SdAccounts") + " A (NOLOCK) WHERE A.AccountID=T.AccountID)," +
                    "(SELECT ISNULL(FirstName,'') + ' ' + ISNULL(LastName,'') FROM " + JalvaVel.SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID=T.ContactID)," +
                    "T.Amount FROM " + JalvaVel.SdlCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE T.PaymentTypeID IS NOT NULL AND ReservationID IS NOT NULL AND ";

                    if (mReportType == ReportType.Applied)
                    {
                        // Applied takes rows with effective date after @StartDate and on or before
                        // @Date; when @StartDate is NULL the lower bound is dropped.
                        SQLStr += "((@StartDate IS NULL) OR ((@StartDate IS NOT NULL) AND (" + SdlDB.SQLSetDateNoTimeStr("T.DateEffective") + ">" + SdlDB.SQLSetDateNoTimeStr("@StartDate") + "))) AND ";
                        SQLStr += SdlDB.SQLSetDateNoTimeStr("T.DateEffective") + "<=" + SdlDB.SQLSetDateNoTimeStr("@Date");
                    }
                    else
                    {
                        // OnHandAll has no lower bound: every payment effective after the close
                        // date is listed.
                        SQLStr += SdlDB.SQLSetDateNoTimeStr("T.DateEffective") + ">" + SdlDB.SQLSetDateNoTimeStr("@Date");
                    }

                    // At most one of these three checks matches; any other accounting type adds no
                    // ID filter.
                    if (mAccountingType == ReportAccountingType.Sales)
                    {
                        SQLStr += getExportIDString("T.SalesReconID");
                    }

                    if (mAccountingType == ReportAccountingType.TimePeriod)
                    {
                        SQLStr += getExportIDString("T.MonthEndID");
                    }

                    if (mAccountingType == ReportAccountingType.Pastel)
                    {
                        SQLStr += getExportIDString("T.Pastel_ExportID");
                    }

                    List<DBParam> DBParams = new List<DBParam>();
                    if (mReportType == ReportType.Applied)
                    {
                        // @StartDate is either sent as a parameter here or declared inside the SQL
                        // in the else branch, never both, which avoids declaring the same variable
                        // twice.
                        if (mReportData.Balances.PrevCloseDate > DateTime.MinValue)
                        {
                            DBParam _dbParam = new DBParam();
                            _dbParam.Name = "@StartDate";
                            _dbParam.DBType = SqlDbType.DateTime;
                            _dbParam.Value = mReportData.Balances.PrevCloseDate.Date;
                            DBParams.Add(_dbParam);
                        }
                        else
                        {
                            string tReconDate = string.Empty;
                            string tReconID = string.Empty;
                            string TableName = string.Empty;

                            if (mAccountingType == ReportAccountingType.Sales)
                            {
                                tReconID = "SalesReconID";
                                tReconDate = "SalesReconDate";
                                TableName = "SdSalesRecon";
                            }

                            if (mAccountingType == ReportAccountingType.TimePeriod)
                            {
                                tReconID = "MonthEndID";
                                tReconDate = "MonthEndDate";
                                TableName = "SdlMonthEnds";
                            }

                            if (mAccountingType == ReportAccountingType.Pastel)
                            {
                                tReconID = "AccountingExportID";
                                tReconDate = "DateClosed";
                                TableName = "SdlAccountingExports";
                            }

                            // Sets @StartDate to the date of the latest recon row whose ID is
                            // below mReconID; if no such row exists, the variable stays NULL and
                            // the query applies no lower date bound.
                            SQLStr = "DECLARE @StartDate AS DATETIME; SET @StartDate = " +
                                "(SELECT TOP 1(" + tReconDate + ") FROM " + TableName + " (NOLOCK) WHERE " + tReconID + " < " + mReconID.ToString() +
                                    " ORDER BY " + tReconID + " DESC); " + SQLStr;
                        }
                    }
                    DBParam dbParam = new DBParam();
                    dbParam.Name = "@Date";
                    dbParam.DBType = SqlDbType.DateTime;

                    // .Date removes the time part, so @Date is midnight of the close day.
                    dbParam.Value = mReportData.Balances.CloseDate.Date;                    
                    DBParams.Add(dbParam);

                    DataTable dt = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(SQLStr, DBParams));

                    // With no rows returned, the list shows only the total row with 0.00.
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // SQLGetId turns a NULL or non-positive reservation into a blank
                            // folio, matching the OnHand branch.
                            int _resID = SdlDB.SQLGetId(dr[0]);
                            _Item = new ListViewItem(_resID > 0 ? _resID.ToString() : "");
                            _Item.Tag = SdlDB.SQLGetId(dr[1]);

                            _Item.SubItems.Add(SdlDB.SQLGetDateTime(dr[2]).ToShortDateString());
                            _Item.SubItems.Add(SdlDB.SQLGetDateTime(dr[3]).ToShortDateString());
                            _Item.SubItems.Add(SdlDB.SQLGetDateTime(dr[4]).ToShortDateString());
                            _Item.SubItems.Add(SdlDB.SQLGetString(dr[5]));

                            if (!String.IsNullOrEmpty(SdlDB.SQLGetString(dr[6])))
                                _Item.SubItems.Add(SdlDB.SQLGetString(dr[6]));
                            else
                                _Item.SubItems.Add(SdlDB.SQLGetString(dr[7]));

                            _Item.SubItems.Add(SdlDB.SQLGetDecimal(dr[8]).ToString("0.00"));

                            ListItems.Add(_Item);

                            // The total adds the same decimal that is shown in the row, so the
                            // total row equals the sum of the displayed amounts.
                            NetAmount += SdlDB.SQLGetDecimal(dr[8]);
                        }
                    }
                }

                // The first text cell plus six subitems fill the seven columns, and the sum lands
                // in the Amount column.
                _Item = new ListViewItem("Total");
                _Item.Tag = "Total Sales";
                _Item.Font = mFontBold;
                _Item.SubItems.Add(String.Empty);
                _Item.SubItems.Add(String.Empty);
                _Item.SubItems.Add(String.Empty);
                _Item.SubItems.Add(String.Empty);
                _Item.SubItems.Add(String.Empty);
                _Item.SubItems.Add(NetAmount.ToString("0.00"));

                ListItems.Add(_Item);

                DepositsListView.BeginUpdate();
                DepositsListView.Items.Clear();
                DepositsListView.Items.AddRange(ListItems.ToArray());
                DepositsListView.EndUpdate();
            }
            catch (Exception ex) { SdlDB.WriteLog(ex, SdlDB.LogType.ENTERPRISE_APP); }
        }

        /// <summary>
        /// Builds an extra WHERE fragment requiring the export field to be positive. Applied keeps
        /// rows from earlier recons (field &lt; mReconID) and OnHandAll includes the current one
        /// (&lt;=). For mReconID 12 with Applied and T.SalesReconID this yields " AND
        /// T.SalesReconID &gt; 0 AND T.SalesReconID&lt;12". Any other report type gets an empty
        /// string, so no ID filter is added.
        /// </summary>
        private string getExportIDString(string pDBField)
        {
            string SQLWhere = string.Empty;
            SQLWhere += " AND " + pDBField + " > 0";

            switch (mReportType)
            {
                case ReportType.Applied:
                    SQLWhere += " AND " + pDBField + "<" + mReconID.ToString();
                    break;

                case ReportType.OnHandAll:
                    SQLWhere += " AND " + pDBField + "<=" + mReconID.ToString();
                    break;

                default:
                    return string.Empty;
            }
            return SQLWhere;
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns true only when every step, including showExcel, completes without an exception;
        /// failures are logged and false is returned.
        /// </summary>
        public bool DoExport()
        {
            bool _return = false;
            try
            {
                ListViewItem[] items = new ListViewItem[DepositsListView.Items.Count];
                DepositsListView.Items.CopyTo(items, 0);

                // With day 5, month 3, hour 14, minute 7 and second 9, the name is "0503", the
                // year, the report title, then "140709".
                string days = alterDate(mReportData.Balances.CloseDate.Day);
                string ss = alterDate(mReportData.Balances.CloseDate.Month);
                int da = mReportData.Balances.CloseDate.Year;
                string tt = da.ToString();

                string fileName = days + ss + tt;

                string hour = alterDate(mReportData.Balances.CloseDate.Hour);
                string minutes = alterDate(mReportData.Balances.CloseDate.Minute);
                string seconds = alterDate(mReportData.Balances.CloseDate.Second);

                string systemT = hour + minutes + seconds;

                string Name2 = "";

                switch(mReportType)
                {
                    case ReportType.Applied:
                        Name2 = "Deposits Applied";
                        break;

                    case ReportType.OnHand:
                        Name2 = "Deposits On Hand (This Close)";
                        break;

                    case ReportType.OnHandAll:
                        Name2 = "Deposits On Hand (All)";
                        break;
                }
                ShMSOffice.ClosedXML closedXML = new ShMSOffice.ClosedXML(fileName.Trim() + Name2 + systemT.Trim());
                int _col = 1;
                int rowIndex = 1;

                //Add Headers
                closedXML.setRowFontBold(rowIndex);

                // Header cells follow the ListView column order, so they line up with the subitem
                // order written below.
                foreach (ColumnHeader header in DepositsListView.Columns)
                {
                    closedXML.setCellValue(rowIndex, _col, header.Text);
                    // Scales the pixel width down by integer division, so a width of 200 becomes
                    // 22.
                    closedXML.setColWidth(_col, header.Width / 9);
                    closedXML.setColAlignment(_col++, header.TextAlign);
                }

                //Do all rows
                rowIndex++;

                for (int _row = 0; _row < items.Length; _row++)
                {
                    // Reference equality with mFontBold marks only the total row built in
                    // printReport.
                    if (items[_row].Font == mFontBold)
                    {
                        closedXML.setRowFontBold(rowIndex);
                        // The cast truncates the 11-point size to 11.
                        closedXML.setRowFontSize(rowIndex, (int)mFontBold.SizeInPoints);
                    }

                    _col = 1;
                    foreach (ListViewItem.ListViewSubItem subitem in items[_row].SubItems)
                    {
                        // Every cell is written as the displayed text, amounts included.
                        closedXML.setCellValue(rowIndex, _col++, subitem.Text);
                    }

                    rowIndex++;
                }
                closedXML.showExcel();
                _return = true;
            }
            catch (Exception ex) { SdlDB.WriteLog(ex, SdlDB.LogType.ENTERPRISE_APP); }
            return _return;
        }

        /// <summary>
        /// Zero-pads values below 10 to two digits, so 7 becomes "07" and 12 stays "12", which
        /// keeps the file-name segments a fixed width.
        /// </summary>
        private string alterDate(int pDte)
        {
            string strDte;
            if (pDte < 10)
            {
                strDte = "0" + pDte.ToString();
            }
            else
            {
                strDte = pDte.ToString();
            }
            return strDte;
        }

        private void ExportButton_Click(object sender, EventArgs e)
        {
            // DoExport logs its own exceptions, so the user only sees a generic error message
            // here.
            if (DoExport())
                MessageBox.Show("Report successfully exported to : " + SdlDB.DefaultReportsPath + @"Custom\Temp\", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            else
                MessageBox.Show("Error exporting report", "Accounting Summary Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Disposes the designer container on top of the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The seven columns are added in the same order that printReport adds subitems, so
        /// changing their order shifts every value into a different column.
        /// </summary>
        private void InitializeComponent()
        {
            this.DepositsListView = new System.Windows.Forms.ListView();
            this.Folio = new System.Windows.Forms.ColumnHeader();
            this.EffectiveDate = new System.Windows.Forms.ColumnHeader();
            this.BankDate = new System.Windows.Forms.ColumnHeader();
            this.CaptureDate = new System.Windows.Forms.ColumnHeader();
            this.PaymentDescription = new System.Windows.Forms.ColumnHeader();
            this.GuestCompanyName = new System.Windows.Forms.ColumnHeader();
            this.Amount = new System.Windows.Forms.ColumnHeader();
            this.CloseButton = new System.Windows.Forms.Button();
            this.ExportButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // DepositsListView
            // 
            this.DepositsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DepositsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Folio,
            this.EffectiveDate,
            this.BankDate,
            this.CaptureDate,
            this.PaymentDescription,
            this.GuestCompanyName,
            this.Amount});
            this.DepositsListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DepositsListView.FullRowSelect = true;
            this.DepositsListView.GridLines = true;
            this.DepositsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.DepositsListView.HideSelection = false;
            this.DepositsListView.Location = new System.Drawing.Point(12, 12);
            this.DepositsListView.MultiSelect = false;
            this.DepositsListView.Name = "DepositsListView";
            this.DepositsListView.Size = new System.Drawing.Size(872, 301);
            this.DepositsListView.TabIndex = 1;
            this.DepositsListView.UseCompatibleStateImageBehavior = false;
            this.DepositsListView.View = System.Windows.Forms.View.Details;
            // 
            // Folio
            // 
            this.Folio.Text = "Folio";
            this.Folio.Width = 80;
            // 
            // EffectiveDate
            // 
            this.EffectiveDate.Text = "Effective Date";
            this.EffectiveDate.Width = 100;
            // 
            // BankDate
            // 
            this.BankDate.Text = "Bank Date";
            this.BankDate.Width = 100;
            // 
            // CaptureDate
            // 
            this.CaptureDate.Text = "Capture Date";
            this.CaptureDate.Width = 100;
            // 
            // PaymentDescription
            // 
            this.PaymentDescription.Text = "Payment Description";
            this.PaymentDescription.Width = 200;
            // 
            // GuestCompanyName
            // 
            this.GuestCompanyName.Text = "Guest/Company Name";
            this.GuestCompanyName.Width = 180;
            // 
            // Amount
            // 
            this.Amount.Text = "Amount";
            this.Amount.Width = 100;
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseButton.Location = new System.Drawing.Point(804, 319);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(80, 25);
            this.CloseButton.TabIndex = 5;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // ExportButton
            // 
            this.ExportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ExportButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExportButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ExportButton.Location = new System.Drawing.Point(12, 319);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(80, 25);
            this.ExportButton.TabIndex = 148;
            this.ExportButton.Text = "Export";
            this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
            // 
            // AccountingSummaryDeposits
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(894, 354);
            this.Controls.Add(this.ExportButton);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.DepositsListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MinimumSize = new System.Drawing.Size(900, 383);
            this.Name = "AccountingSummaryDeposits";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Deposits On Hand";
            this.ResumeLayout(false);
        }
    }
}
