using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ZenviDex.Classes;
using static JalvaVel.LordaliaWCF.Structs;

namespace ZenviDex
{
    /// <summary>
    /// The Excel report window: the period and the options of the report it is opened for, and Run,
    /// which writes the report into a sheet (mExcelView) and shows it in the format chosen in the
    /// report centre. Reports without a builder in this form do nothing when run.
    /// </summary>
    public partial class SuhExcelForm : FormTemplate
    {
        public enum ReportName
        {
            AccomIncomePerProduct, AccomIncomePerProductSum, AccountDepositApplied, AccountDepositReceived, AccountsPaymentsReceived, ActiveOutUninvoicedTransactions, CasualSales, CompaniesPaymentsReceived, CompanyDepositApplied, CompanyDepositReceived, Covers, DepartmentalPerDayByProduct, DepartmentalPerDayByProductType, DepartmentalSumByProd, DepartmentalSumByProdType, DepositsAppliedReceived, DepositsHeld, DepositsOutstanding, IncomeComparisonByProd, IncomeComparisonByProdMonthly, IncomeComparisonByProdType, IncomeComparisonByProdTypeMonthly, IncomeComparisonByProdTypeYearly, InhouseDebDetailed, KeyStatisticsCheckBox, KeyStatisticsOption, KeyStatisticsYearly, KeyStatisticsYearlyPerMonth, ManagementStatistics, MonthlyDeposits, MonthlyDepositsNoRefunds, PostedToAccounts, PostedToReservations, ResersTrailDept, ResersTrial, RevenueByProd, RevenueByProdType, ReversedTransactions, TransByGLCode, Transactions, TurnOver, UninvoicedTransAccount, UninvoicedTransAll, UninvoicedTransCompany, UninvoicedTransGuest
        }

        private ReportName mReportName;
        private SdlVenueInfo mActiveVenue;
        private bool mIncludeConf = false;

        private ShMSOffice.ClosedXML mExcelView;
        private int mRow = 1;
        private int mCol = 1;
        private DateTime mStartDate;
        private DateTime mEndDate;
        private DateTime[] mDateArray = new DateTime[0];
        private string mDateArrayString = "";
        private int mPeriod;

        // Running totals of the key statistics sections.
        private int mTotalRoomNights;
        private int mTotalBedNights;
        private int mTotalAdults;
        private int mTotalChild1;
        private int mTotalChild2;
        private int mTotalChild3;
        private int mTotalReturnBN;
        private decimal mTotalStatsAmount;

        // Running totals of the transaction and deposit sections.
        private decimal mTotalAmount;
        private decimal mTotalDepAmount;
        private int mTotalDepAmountCol = 7;
        private decimal mTotalBF;
        private decimal mTotalReceived;
        private decimal mTotalReceivedStartDate;
        private decimal mTotalAppliedEndDate;
        private decimal mTotalApplied;
        private decimal mTotalRefunded;

        public SuhExcelForm(ReportName pReportName)
        {
            InitializeComponent();
            mReportName = pReportName;
            Text = pReportName.ToString();

            if (!SdlDB.Active)
                return;

            mActiveVenue = SdlDB.DBServer.GetActiveVenue();
            AccProductTypes.LoadProductTypes(mIncludeConf);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void RunButton_Click(object sender, EventArgs e)
        {
            Cursor c = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (RunReport())
                    mExcelView.showExcel();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor.Current = c;
        }

        /// <summary>
        /// Writes the report for the chosen period into a new sheet. False when this form has no
        /// builder for the report.
        /// </summary>
        public bool RunReport()
        {
            mStartDate = fromDatePicker.Value.Date;
            mEndDate = toDatePicker.Value.Date;
            mExcelView = new ShMSOffice.ClosedXML(Text);
            mRow = mCol = 1;
            mTotalRoomNights = mTotalBedNights = mTotalAdults = mTotalChild1 = mTotalChild2 = mTotalChild3 = mTotalReturnBN = 0;
            mTotalStatsAmount = mTotalAmount = mTotalDepAmount = 0;
            mTotalBF = mTotalReceived = mTotalReceivedStartDate = mTotalAppliedEndDate = mTotalApplied = mTotalRefunded = 0;

            switch (mReportName)
            {
                case ReportName.KeyStatisticsYearly:
                    KeyStatsYearly();
                    break;
                case ReportName.KeyStatisticsYearlyPerMonth:
                    KeyStatsYearlyPerMonth();
                    break;
                case ReportName.KeyStatisticsCheckBox:
                case ReportName.KeyStatisticsOption:
                    KeyStatsCheckBoxes();
                    break;
                case ReportName.CasualSales:
                    CasualSales();
                    break;
                case ReportName.ReversedTransactions:
                    ReversedTransDetailed();
                    break;
                case ReportName.MonthlyDeposits:
                    MonthlyDepositDetails(true);
                    break;
                case ReportName.MonthlyDepositsNoRefunds:
                    MonthlyDepositDetails(false);
                    break;
                case ReportName.DepositsOutstanding:
                case ReportName.DepositsHeld:
                    OutstandingDeposits();
                    break;
                case ReportName.AccountDepositReceived:
                    getAccDepositsReceived();
                    break;
                default:
                    return false;
            }
            return true;
        }

        #region Sheet headers
        /// <summary>The venue's name and the date printed, in the first rows of the sheet.</summary>
        private void printEstHeaderInfo()
        {
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow++, 1, mActiveVenue != null ? mActiveVenue.Name : "");
            mExcelView.setCellValue(mRow++, 1, "Printed on " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
            mRow++;
            mCol = 1;
        }

        private void printReportName(string pName)
        {
            mExcelView.setRowFontBold(mRow);
            mExcelView.setRowFontSize(mRow, 12);
            mExcelView.setCellValue(mRow++, 1, pName);
            mRow++;
            mCol = 1;
        }

        /// <summary>One month caption spanning the month's three cells.</summary>
        private void printMonthHeader(string pMonth)
        {
            mExcelView.setCellValue(mRow, mCol, pMonth);
            mExcelView.mergeAndCenter(mRow, mCol, mRow, mCol + 2);
            mExcelView.setRowFontBold(mRow);
            mCol += 3;
        }

        /// <summary>Room nights, bed nights and amount under each of the twelve months.</summary>
        private void printYearlyStatsHeader()
        {
            mExcelView.setRowFontBold(mRow);
            for (int i = 0; i < 12; i++)
            {
                mExcelView.setCellValue(mRow, mCol++, "Room Nights");
                mExcelView.setCellValue(mRow, mCol++, "Bed Nights");
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mExcelView.setCellValue(mRow, mCol++, "Amount");
            }
        }

        /// <summary>The columns printSource writes for each row of a key statistics section.</summary>
        private void printStatsDetailedHeader(string pSource)
        {
            mCol = 1;
            mExcelView.setRowFontBold(mRow);
            mExcelView.setColWidth(1, 30);
            foreach (string title in new string[] { pSource, "Account No.", "Room Nights", "Bed Nights", "Adults", "Child 1", "Child 2", "Child 3", "Return Guests", "Amount" })
                mExcelView.setCellValue(mRow, mCol++, title);
            mExcelView.setColFormat(10, mExcelView.getCurrencyFormat());
            mRow++;
            mCol = 1;
        }

        private void printColumnHeaders(params string[] pTitles)
        {
            mCol = 1;
            mExcelView.setRowFontBold(mRow);
            foreach (string title in pTitles)
                mExcelView.setCellValue(mRow, mCol++, title);
            mRow++;
            mCol = 1;
        }

        private void printCasualSalesHeader()
        {
            printColumnHeaders("Effective Date", "Date Created", "Item", "Description", "Amount", "User", "Invoice");
        }

        private void printReversedTransactionsHeader()
        {
            printColumnHeaders("Folio", "Account", "Effective Date", "Date Created", "Date Changed", "Item", "Description", "Amount", "Reversed By", "Reason");
        }

        private void printDepositDetailsHeader()
        {
            printColumnHeaders("Folio", "Date Created", "Effective Date", "Guest / Account", "Payment Type", "Description", "Amount");
        }

        private void printDepositOutstandingDetailsHeader()
        {
            printColumnHeaders("Folio", "Guest", "Arrival", "Deposit Date", "Deposit Required", "Deposit Paid", "Outstanding");
        }
        #endregion

        #region Reservation figures
        private static List<DBParam> periodParams(DateTime pArrival, DateTime pDepart)
        {
            List<DBParam> pParams = new List<DBParam>();
            pParams.Add(new DBParam() { Name = "@DateArrival", DBType = SqlDbType.DateTime, Value = pArrival.Date });
            pParams.Add(new DBParam() { Name = "@DateDepart", DBType = SqlDbType.DateTime, Value = pDepart.Date });
            return pParams;
        }

        /// <summary>
        /// The sum of pFields over the reservations of pWhere (a whole WHERE clause using
        /// @DateArrival and @DateDepart), joined to their main guest.
        /// </summary>
        private int getPax(string pFields, DateTime pArrival, DateTime pDepart, string pWhere)
        {
            string sql = "SELECT SUM(" + pFields + ") FROM SdReservations WITH (NOLOCK) LEFT OUTER JOIN " + SdlCache.GetSharedTableName("SdContacts") +
                " WITH (NOLOCK) ON " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SdReservations.ContactID " + pWhere;
            DataTable table = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sql, periodParams(pArrival, pDepart)));
            return table.Rows.Count > 0 ? SdlDB.SQLGetId(table.Rows[0][0]) : 0;
        }

        /// <summary>Adults and the three child ages over the reservations of pWhere.</summary>
        private void getPaxAll(DateTime pArrival, DateTime pDepart, string pWhere, out int pAdults, out int pChild1, out int pChild2, out int pChild3)
        {
            string sql = "SELECT SUM(Adults),SUM(Child1),SUM(Child2),SUM(Child3) FROM SdReservations WITH (NOLOCK) LEFT OUTER JOIN " + SdlCache.GetSharedTableName("SdContacts") +
                " WITH (NOLOCK) ON " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SdReservations.ContactID " + pWhere;
            DataTable table = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sql, periodParams(pArrival, pDepart)));
            pAdults = pChild1 = pChild2 = pChild3 = 0;
            if (table.Rows.Count > 0)
            {
                pAdults = SdlDB.SQLGetId(table.Rows[0][0]);
                pChild1 = SdlDB.SQLGetId(table.Rows[0][1]);
                pChild2 = SdlDB.SQLGetId(table.Rows[0][2]);
                pChild3 = SdlDB.SQLGetId(table.Rows[0][3]);
            }
        }

        /// <summary>
        /// Rooms of pTable occupied in the period: reservations staying over it, or with
        /// pStayingOnly false also those arriving on its last day. pWhere goes after the period.
        /// </summary>
        private int getRoomNight(string pTable, DateTime pArrival, DateTime pDepart, bool pStayingOnly, string pWhere)
        {
            string sql = "SELECT COUNT(*) FROM " + pTable + " WITH (NOLOCK) LEFT OUTER JOIN " + SdlCache.GetSharedTableName("SdContacts") +
                " WITH (NOLOCK) ON " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=" + pTable + ".ContactID WHERE " + pTable + ".DateDepart " +
                (pStayingOnly ? ">" : ">=") + " @DateArrival AND " + pTable + ".DateArrival <= @DateDepart" + pWhere;
            DataTable table = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sql, periodParams(pArrival, pDepart)));
            return table.Rows.Count > 0 ? SdlDB.SQLGetId(table.Rows[0][0]) : 0;
        }
        #endregion

        #region Deposits
        // A deposit is a payment on a reservation; DateCreated is when it was received and
        // DateEffective when it is applied.
        private const string DepositWhere = " WHERE SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.ReservationID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.VenueID=@VenueID";

        private List<DBParam> depositParams(DateTime pStartDate, DateTime pEndDate)
        {
            List<DBParam> pParams = new List<DBParam>();
            pParams.Add(new DBParam() { Name = "@StartDate", DBType = SqlDbType.DateTime, Value = pStartDate.Date });
            pParams.Add(new DBParam() { Name = "@EndDate", DBType = SqlDbType.DateTime, Value = pEndDate.Date.AddDays(1).AddSeconds(-1) });
            pParams.Add(new DBParam() { Name = "@VenueID", DBType = SqlDbType.Int, Value = SdlCache.ActiveVenueID });
            return pParams;
        }

        /// <summary>
        /// Writes one row per deposit of pWhereStr (which may end in its ORDER BY), pSelectStr
        /// adding joins, and adds the amounts to mTotalDepAmount.
        /// </summary>
        private void getDepositDetails(DateTime pStartDate, DateTime pEndDate, string pSelectStr, string pWhereStr)
        {
            string sql = "SELECT SdTransactions.ReservationID,SdTransactions.DateCreated,SdTransactions.DateEffective," +
                "ISNULL((SELECT A.Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " A (NOLOCK) WHERE A.AccountID=SdTransactions.AccountID)," +
                "(SELECT ISNULL(C.FirstName,'') + ' ' + ISNULL(C.LastName,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID=SdTransactions.ContactID))," +
                "SdlPaymentTypes.Description,SdTransactions.Comments,SdTransactions.Amount FROM SdTransactions WITH (NOLOCK) " +
                "INNER JOIN SdlPaymentTypes WITH (NOLOCK) ON SdlPaymentTypes.PaymentTypeID=SdTransactions.PaymentTypeID " + pSelectStr + DepositWhere + pWhereStr;

            printDepositRows(SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sql, depositParams(pStartDate, pEndDate))));
        }

        private void printDepositRows(DataTable pTable)
        {
            foreach (DataRow row in pTable.Rows)
            {
                mCol = 1;
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetId(row[0]));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(row[1]).ToString("dd/MM/yyyy"));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(row[2]).ToString("dd/MM/yyyy"));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(row[3]));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(row[4]));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(row[5]));
                mTotalDepAmountCol = mCol;
                mExcelView.setCellValue(mRow++, mCol, SdlDB.SQLGetDecimal(row[6]));
                mTotalDepAmount += SdlDB.SQLGetDecimal(row[6]);
            }
            mCol = 1;
        }

        /// <summary>The deposits of pWhereStr that were not refunded.</summary>
        private void getNoRefundsDetails(DateTime pStartDate, DateTime pEndDate, string pWhereStr)
        {
            getDepositDetails(pStartDate, pEndDate, "", " AND SdTransactions.Refund_TransactionID IS NULL" + pWhereStr);
        }

        private void printDepositSection(string pTitle, bool pIncludeRefunds, string pWhereStr)
        {
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow++, mCol, pTitle);
            mRow++;
            printDepositDetailsHeader();
            if (pIncludeRefunds)
                getDepositDetails(mStartDate, mEndDate, "", pWhereStr);
            else
                getNoRefundsDetails(mStartDate, mEndDate, pWhereStr);
        }

        /// <summary>Deposits held at the start: received before it and applied on or after it.</summary>
        private void getDepositsBF(bool pIncludeRefunds)
        {
            printDepositSection("Deposits Brought Forward", pIncludeRefunds, " AND SdTransactions.DateCreated < @StartDate AND SdTransactions.DateEffective >= @StartDate");
            mTotalBF = printDepositTotals();
        }

        /// <summary>Deposits held at the end: received by then and applied after it.</summary>
        private void getDepositsCF(bool pIncludeRefunds)
        {
            printDepositSection("Deposits Carried Forward", pIncludeRefunds, " AND SdTransactions.DateCreated <= @EndDate AND SdTransactions.DateEffective > @EndDate");
            printDepositTotals();
        }

        /// <summary>Deposits applied in the period.</summary>
        private void getAllDepositsApplied(bool pIncludeRefunds)
        {
            printDepositSection("Deposits Applied", pIncludeRefunds, " AND SdTransactions.DateEffective >= @StartDate AND SdTransactions.DateEffective <= @EndDate");
            mTotalApplied = printDepositTotals();
        }

        /// <summary>Deposits refunded in the period, with the refunded amounts.</summary>
        private void getDepositsRefunded()
        {
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow++, mCol, "Deposits Refunded");
            mRow++;
            printDepositDetailsHeader();

            string sql = "SELECT SdTransactions.ReservationID,SdTransactions.DateCreated,SdTransactions.Refund_Date," +
                "(SELECT ISNULL(C.FirstName,'') + ' ' + ISNULL(C.LastName,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID=SdTransactions.ContactID)," +
                "SdlPaymentTypes.Description,SdTransactions.Refund_Comment,SdTransactions.Refund_Amount FROM SdTransactions WITH (NOLOCK) " +
                "INNER JOIN SdlPaymentTypes WITH (NOLOCK) ON SdlPaymentTypes.PaymentTypeID=SdTransactions.PaymentTypeID" + DepositWhere +
                " AND SdTransactions.Refund_TransactionID IS NOT NULL AND SdTransactions.Refund_Date >= @StartDate AND SdTransactions.Refund_Date <= @EndDate";
            printDepositRows(SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sql, depositParams(mStartDate, mEndDate))));
            mTotalRefunded = printDepositTotals();
        }

        /// <summary>
        /// Reservations whose deposit falls due in the period and is not yet paid in full: the
        /// deposit asked, the deposits paid and what is still outstanding.
        /// </summary>
        private void getOutstandingDepositDetails(DateTime pStartDate, DateTime pEndDate)
        {
            string paid = "ISNULL((SELECT SUM(T.Amount) FROM SdTransactions T (NOLOCK) WHERE T.ReservationID=R.ReservationID AND T.PaymentTypeID IS NOT NULL AND T.Cancel_TransactionID IS NULL),0)";
            string sql = "SELECT R.ReservationID,(SELECT ISNULL(C.FirstName,'') + ' ' + ISNULL(C.LastName,'') FROM " + SdlCache.GetSharedTableName("SdContacts") +
                " C (NOLOCK) WHERE C.ContactID=R.ContactID),R.DateArrival,R.DepositDate,R.DepositAmount," + paid + " FROM SdReservations R (NOLOCK) " +
                "WHERE R.IsActive=@Yes AND R.VenueID=@VenueID AND R.DepositAmount > 0 AND R.DepositDate >= @StartDate AND R.DepositDate <= @EndDate AND ABS(" + paid + ") < R.DepositAmount ORDER BY R.DepositDate";

            List<DBParam> pParams = new List<DBParam>();
            pParams.Add(new DBParam() { Name = "@StartDate", DBType = SqlDbType.DateTime, Value = pStartDate });
            pParams.Add(new DBParam() { Name = "@EndDate", DBType = SqlDbType.DateTime, Value = pEndDate == DateTime.MaxValue ? System.Data.SqlTypes.SqlDateTime.MaxValue.Value : pEndDate });
            pParams.Add(new DBParam() { Name = "@Yes", DBType = SqlDbType.Bit, Value = true });
            pParams.Add(new DBParam() { Name = "@VenueID", DBType = SqlDbType.Int, Value = SdlCache.ActiveVenueID });

            foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sql, pParams)).Rows)
            {
                decimal required = SdlDB.SQLGetDecimal(row[4]);
                decimal paidAmount = Math.Abs(SdlDB.SQLGetDecimal(row[5]));
                mCol = 1;
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetId(row[0]));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(row[1]));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(row[2]).ToString("dd/MM/yyyy"));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(row[3]).ToString("dd/MM/yyyy"));
                mExcelView.setCellValue(mRow, mCol++, required);
                mExcelView.setCellValue(mRow, mCol++, paidAmount);
                mTotalDepAmountCol = mCol;
                mExcelView.setCellValue(mRow++, mCol, required - paidAmount);
                mTotalDepAmount += required - paidAmount;
            }
            printDepositTotals();
            mCol = 1;
        }
        #endregion
    }
}
