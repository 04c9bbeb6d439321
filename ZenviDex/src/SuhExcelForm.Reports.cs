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
    /// report centre. Each report name has its builder.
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
        /// <summary>
        /// Column 7 is the Amount column of both deposit layouts.
        /// </summary>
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

            // Without a database the venue stays null and the header prints an empty name.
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
                // The sheet is shown only when a builder ran. A report without one shows nothing
                // and no message.
                if (RunReport())
                    mExcelView.showExcel();
            }
            catch (Exception ex)
            {
                // Any error of a run is shown here and the run ends. The cursor below is reset in
                // either case.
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
            // Totals are reset on every run, so running again does not add onto the previous
            // sheet's figures.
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
                // Both names share one builder.
                case ReportName.DepositsHeld:
                    OutstandingDeposits();
                    break;
                case ReportName.AccountDepositReceived:
                    getAccDepositsReceived();
                    break;
                case ReportName.AccountDepositApplied:
                case ReportName.CompanyDepositApplied:
                case ReportName.CompanyDepositReceived:
                    getAccountTypeDeposits();
                    break;
                case ReportName.DepositsAppliedReceived:
                    // The venue header is printed once, before both sections.
                    printEstHeaderInfo();
                    getAllDepositsReceived(true);
                    getAllDepositsApplied(true);
                    break;
                default:
                    string sql = reportSql();
                    if (sql == null)
                        return false;
                    // The title carries the range, as the deposit reports print it.
                    mExcelView = ReportGridForm.ToSheet(Text + " " + mStartDate.ToString("dd/MM/yyyy") + " - " + mEndDate.ToString("dd/MM/yyyy"), ReportGridForm.Read(sql, reportParams()));
                    break;
            }
            return true;
        }

        #region Reports of one table
        /// <summary>
        /// The range's values (ReportGridForm.RangeParams), the periods the comparisons set beside
        /// it, and the codes the queries filter on.
        /// </summary>
        private List<DBParam> reportParams()
        {
            List<DBParam> pParams = ReportGridForm.RangeParams(mStartDate, mEndDate);
            int days = (mEndDate - mStartDate).Days;
            // The comparison periods keep the range's length in days rather than following
            // calendar months. Example: 11/03 to 20/03 gives days 9, so last month runs from 11/02
            // 00:00:00 to 20/02 23:59:59 and last year from 11/03 to 20/03 of the year before.
            ReportGridForm.AddParams(pParams,
                "@LastMonthStart", mStartDate.AddMonths(-1), "@LastMonthEnd", mStartDate.AddMonths(-1).AddDays(days + 1).AddSeconds(-1),
                "@LastYearStart", mStartDate.AddYears(-1), "@LastYearEnd", mStartDate.AddYears(-1).AddDays(days + 1).AddSeconds(-1),
                "@Day", mEndDate, "@LastMonthDay", mEndDate.AddMonths(-1), "@LastYearDay", mEndDate.AddYears(-1),
                "@InHouse", (int)Enums.ReservationStatusConsts.InHouse, "@ActiveOut", (int)Enums.ReservationStatusConsts.ActiveOut);
            return pParams;
        }

        /// <summary>
        /// Deposits of the period on patron and staff accounts (Account...) or on company and
        /// travel agent accounts (Company...): received (bank date) or applied (effective) in it.
        /// </summary>
        private void getAccountTypeDeposits()
        {
            // Only the three deposit names of this case reach here. AccountDepositApplied gives
            // patron accounts by effective date. CompanyDepositApplied gives companies by
            // effective date. CompanyDepositReceived gives companies by bank date.
            bool companies = mReportName != ReportName.AccountDepositApplied;
            bool applied = mReportName != ReportName.CompanyDepositReceived;
            printEstHeaderInfo();
            printReportName(Text + " " + mStartDate.ToString("dd/MM/yyyy") + " - " + mEndDate.ToString("dd/MM/yyyy"));
            printDepositDetailsHeader();
            string date = applied ? "SdTransactions.DateEffective" : "SdTransactions.BankDate";
            string sql = "SELECT SdTransactions.ReservationID,SdTransactions.DateCreated,SdTransactions.DateEffective," + ReportGridForm.AccountName("SdTransactions.AccountID") +
                ",SdlPaymentTypes.Description,SdTransactions.Comments,SdTransactions.Amount FROM SdTransactions WITH (NOLOCK) INNER JOIN SdlPaymentTypes WITH (NOLOCK) ON " +
                "SdlPaymentTypes.PaymentTypeID=SdTransactions.PaymentTypeID" + DepositWhere + " AND SdTransactions.AccountID IS NOT NULL AND " + ReportGridForm.AccountTypeIn("SdTransactions.AccountID", companies) +
                " AND " + date + " >= @StartDate AND " + date + " <= @EndDate ORDER BY SdlPaymentTypes.Description," + date;
            printDepositRows(ReportGridForm.Read(sql, reportParams()));
            printDepositTotals();
        }

        /// <summary>The query of the reports that are one table, or null for a report this form does not build.</summary>
        private string reportSql()
        {
            // ISNULL makes a missing tax subtract nothing, so a transaction with no Tax1 keeps its
            // whole amount.
            string amount = checkBoxIncludeVAT.Checked ? "T.Amount" : "(T.Amount-ISNULL(T.Tax1,0))";
            string from = " FROM SdTransactions T (NOLOCK) WHERE T.VenueID=@VenueID AND T.Cancel_TransactionID IS NULL";
            string period = " AND T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate";
            string group = ReportGridForm.TransactionGroup;
            // Product type or product grouping is decided by the enum name alone. Renaming a
            // member so that it loses or gains "ProdType" or "ProductType" switches its grouping.
            // DepartmentalPerDayByProduct has neither, so it groups by product.
            bool byType = mReportName.ToString().Contains("ProdType") || mReportName.ToString().Contains("ProductType");
            string item = ReportGridForm.TransactionItem(byType);
            string itemName = byType ? "ProductType" : "Product";
            string keys = "Department," + itemName;
            // The income records, by what they are for, to be totalled (ReportGridForm.GroupBy).
            string records = "SELECT " + group + " AS Department," + item + " AS " + itemName + ",T.DateEffective,CAST(T.DateEffective AS DATE) AS Day,YEAR(T.DateEffective) AS Year," +
                "MONTH(T.DateEffective) AS Month,T.Quantity," + amount + " AS Amount,T.Tax1 AS Tax" + from;
            // Only a link to an invoice that is not cancelled counts. A transaction whose only
            // invoice was cancelled is reported as uninvoiced.
            string uninvoiced = " AND NOT EXISTS (SELECT X.TransactionID FROM SxInvoiceTransaction X (NOLOCK) WHERE X.TransactionID=T.TransactionID AND X.IsCancelled=@No)";
            string detail = "SELECT T.DateEffective,T.ReservationID AS Folio," + ReportGridForm.GuestName("T.ContactID") + " AS Guest," + ReportGridForm.AccountName("T.AccountID") + " AS Account," +
                group + " AS Department," + item + " AS Item,T.Comments,T.Quantity," + amount + " AS Amount," + ReportGridForm.UserName("T.UserID") + " AS UserName";
            string accommodation = " AND (SELECT PT.ProductTypeType FROM SdlProductTypes PT (NOLOCK) WHERE PT.ProductTypeID=(SELECT P.ProductTypeID FROM SdlProducts P (NOLOCK) WHERE P.ProductID=T.ProductID))=@Accommodation";
            // Charges are the rows that are neither payments nor expenses, so levies count as
            // charges.
            string charges = "SUM(CASE WHEN T.PaymentTypeID IS NULL AND T.ExpenseTypeID IS NULL THEN T.Amount ELSE 0 END)";
            string payments = "SUM(CASE WHEN T.PaymentTypeID IS NOT NULL THEN T.Amount ELSE 0 END)";

            switch (mReportName)
            {
                case ReportName.DepartmentalSumByProd:
                case ReportName.DepartmentalSumByProdType:
                    return ReportGridForm.GroupBy(records + period, keys, "SUM(Quantity) AS Quantity,SUM(Amount) AS Amount,SUM(Tax) AS Tax", keys);
                case ReportName.DepartmentalPerDayByProduct:
                case ReportName.DepartmentalPerDayByProductType:
                    return ReportGridForm.GroupBy(records + period, "Day," + keys, "SUM(Quantity) AS Quantity,SUM(Amount) AS Amount", "Day," + keys);
                case ReportName.RevenueByProd:
                case ReportName.RevenueByProdType:
                    // The last day of the range beside the same day last month and last year.
                    return ReportGridForm.GroupBy(records + " AND CAST(T.DateEffective AS DATE) IN (@Day,@LastMonthDay,@LastYearDay)", keys,
                        "SUM(CASE WHEN Day=@Day THEN Amount ELSE 0 END) AS Today,SUM(CASE WHEN Day=@LastMonthDay THEN Amount ELSE 0 END) AS LastMonth," +
                        "SUM(CASE WHEN Day=@LastYearDay THEN Amount ELSE 0 END) AS LastYear", keys);
                case ReportName.IncomeComparisonByProd:
                case ReportName.IncomeComparisonByProdType:
                    // The range beside the same days a month and a year earlier.
                    string periods = "(DateEffective >= @StartDate AND DateEffective <= @EndDate)|(DateEffective >= @LastMonthStart AND DateEffective <= @LastMonthEnd)|" +
                        "(DateEffective >= @LastYearStart AND DateEffective <= @LastYearEnd)";
                    // each[0..2] are the three ranges in the order ThisPeriod, LastMonth,
                    // LastYear. The WHERE joins them with OR on T.DateEffective. The CASE tests
                    // use DateEffective as the records query names it. No condition may contain
                    // '|'.
                    string[] each = periods.Split('|');
                    return ReportGridForm.GroupBy(records + " AND (" + periods.Replace("DateEffective", "T.DateEffective").Replace("|", " OR ") + ")", keys,
                        "SUM(CASE WHEN " + each[0] + " THEN Amount ELSE 0 END) AS ThisPeriod,SUM(CASE WHEN " + each[1] + " THEN Amount ELSE 0 END) AS LastMonth," +
                        "SUM(CASE WHEN " + each[2] + " THEN Amount ELSE 0 END) AS LastYear", keys);
                case ReportName.IncomeComparisonByProdMonthly:
                case ReportName.IncomeComparisonByProdTypeMonthly:
                    return ReportGridForm.GroupBy(records + period, "Year,Month," + keys, "SUM(Amount) AS Amount", "Year,Month," + keys);
                case ReportName.IncomeComparisonByProdTypeYearly:
                    // The range and the year before it, per year.
                    return ReportGridForm.GroupBy(records + " AND T.DateEffective >= @LastYearStart AND T.DateEffective <= @EndDate", keys + ",Year", "SUM(Amount) AS Amount", keys + ",Year");
                case ReportName.AccomIncomePerProduct:
                    // Of the rooms of the product types ticked (and complimentary types only when included).
                    return "SELECT " + ReportGridForm.ProductName("T.ProductID") + " AS Room,R.ReservationID AS Folio,R.DateArrival AS Arrival,R.DateDepart AS Departure," +
                        ReportGridForm.GuestName("R.ContactID") + " AS Guest,(R.Adults+R.Child1+R.Child2+R.Child3) AS Pax,SUM(" + amount + ") AS Income FROM SdTransactions T (NOLOCK) " +
                        "INNER JOIN SdReservations R (NOLOCK) ON R.ReservationID=T.ReservationID WHERE T.VenueID=@VenueID AND T.Cancel_TransactionID IS NULL" + period + accommodation + getSelectedParametersString("R") +
                        " GROUP BY T.ProductID,R.ReservationID,R.DateArrival,R.DateDepart,R.ContactID,R.Adults,R.Child1,R.Child2,R.Child3 ORDER BY Room,Arrival";
                case ReportName.AccomIncomePerProductSum:
                    // The inner query makes one row per room and reservation. MAX keeps a
                    // reservation's pax counted once however many transactions it has. COUNT(*)
                    // then counts reservations per room.
                    return "SELECT " + ReportGridForm.ProductName("X.ProductID") + " AS Room,COUNT(*) AS Reservations,SUM(X.Pax) AS Pax,SUM(X.Income) AS Income FROM (SELECT T.ProductID," +
                        "T.ReservationID,MAX(R.Adults+R.Child1+R.Child2+R.Child3) AS Pax,SUM(" + amount + ") AS Income FROM SdTransactions T (NOLOCK) INNER JOIN SdReservations R (NOLOCK) " +
                        "ON R.ReservationID=T.ReservationID WHERE T.VenueID=@VenueID AND T.Cancel_TransactionID IS NULL" + period + accommodation + getSelectedParametersString("R") + " GROUP BY T.ProductID,T.ReservationID) X " +
                        "GROUP BY X.ProductID ORDER BY Room";
                case ReportName.AccountsPaymentsReceived:
                case ReportName.CompaniesPaymentsReceived:
                    // Companies' payments go by the bank date.
                    bool companies = mReportName == ReportName.CompaniesPaymentsReceived;
                    string date = companies ? "T.BankDate" : "T.DateEffective";
                    return "SELECT " + ReportGridForm.AccountName("T.AccountID") + " AS Account," + item + " AS PaymentType,T.ReservationID AS Folio,T.DateEffective,T.BankDate,T.Comments,T.Amount" +
                        from + " AND T.PaymentTypeID IS NOT NULL AND T.AccountID IS NOT NULL AND " + ReportGridForm.AccountTypeIn("T.AccountID", companies) + " AND " + date + " >= @StartDate AND " + date +
                        " <= @EndDate ORDER BY PaymentType,Account," + date;
                case ReportName.UninvoicedTransAll:
                    return detail + from + period + uninvoiced + " ORDER BY T.DateEffective";
                case ReportName.UninvoicedTransGuest:
                    return detail + from + period + uninvoiced + " AND T.AccountID IS NULL ORDER BY T.DateEffective";
                case ReportName.UninvoicedTransAccount:
                case ReportName.UninvoicedTransCompany:
                    return detail + from + period + uninvoiced + " AND T.AccountID IS NOT NULL AND " + ReportGridForm.AccountTypeIn("T.AccountID", mReportName == ReportName.UninvoicedTransCompany) +
                        " ORDER BY Account,T.DateEffective";
                case ReportName.ActiveOutUninvoicedTransactions:
                    // No period applies; every uninvoiced transaction of a reservation that is
                    // active out now is listed.
                    return detail + from + uninvoiced + " AND T.ReservationID IN (SELECT R.ReservationID FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.ReservationStatusID=@ActiveOut)" +
                        " ORDER BY T.ReservationID,T.DateEffective";
                case ReportName.InhouseDebDetailed:
                    // Only a start bound: everything from the start onwards on reservations that
                    // are in house now.
                    return detail + from + " AND T.DateEffective >= @StartDate AND T.ReservationID IN (SELECT R.ReservationID FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID " +
                        "AND R.ReservationStatusID=@InHouse) ORDER BY Department,T.ReservationID,T.DateEffective";
                case ReportName.PostedToAccounts:
                    return detail + ",T.PosTabID" + from + period + " AND T.PosTabID IS NOT NULL AND T.AccountID IS NOT NULL ORDER BY Account,T.DateEffective";
                case ReportName.PostedToReservations:
                    return detail + ",T.PosTabID" + from + period + " AND T.PosTabID IS NOT NULL AND T.ReservationID IS NOT NULL ORDER BY T.ReservationID,T.DateEffective";
                case ReportName.Transactions:
                    return detail + from + period + " ORDER BY T.DateEffective";
                case ReportName.Covers:
                    return "SELECT T.DateEffective,P.PosTabID,P.Name AS TableName,P.Covers," + ReportGridForm.ProductName("T.ProductID") + " AS Product,T.Comments,T.Quantity,T.Amount," +
                        ReportGridForm.UserName("T.UserID") + " AS UserName FROM SdTransactions T (NOLOCK) INNER JOIN SdPosTabs P (NOLOCK) ON P.PosTabID=T.PosTabID " +
                        "WHERE T.VenueID=@VenueID AND T.Cancel_TransactionID IS NULL AND T.ProductID IS NOT NULL" + period + " ORDER BY T.DateEffective,P.PosTabID";
                case ReportName.TransByGLCode:
                    return "SELECT G.GLAccount,G.GLAccountDescription,T.DateEffective,T.ReservationID AS Folio," + item + " AS Item,T.Comments," + amount + " AS Amount FROM SdTransactions T (NOLOCK) " +
                        "INNER JOIN SdlGLCodes G (NOLOCK) ON G.ProductID=T.ProductID OR G.LevyID=T.LevyID OR G.ExpenseTypeID=T.ExpenseTypeID OR G.PaymentTypeID=T.PaymentTypeID " +
                        from.Substring(from.IndexOf("WHERE ")) + period + " ORDER BY G.GLAccount,T.DateEffective";
                case ReportName.TurnOver:
                case ReportName.ManagementStatistics:
                    // Reservations arriving or departing in the range: their charges and payments
                    // (management statistics: what of it is invoiced).
                    string invoiced = mReportName == ReportName.ManagementStatistics ? ",SUM(CASE WHEN X.TransactionID IS NULL THEN 0 ELSE T.Amount END) AS Invoiced" : "";
                    return "SELECT R.ReservationID AS Folio," + ReportGridForm.GuestName("R.ContactID") + " AS Guest," + ReportGridForm.AccountName("R.Other_AccountID") + " AS Account," +
                        "R.DateArrival AS Arrival,R.DateDepart AS Departure," + charges + " AS Charges," + payments + " AS Payments,SUM(T.Amount) AS Balance" + invoiced +
                        " FROM SdReservations R (NOLOCK) INNER JOIN SdTransactions T (NOLOCK) ON T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL " +
                        "LEFT OUTER JOIN SxInvoiceTransaction X (NOLOCK) ON X.TransactionID=T.TransactionID AND X.IsCancelled=@No " +
                        "WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND ((R.DateArrival >= @StartDate AND R.DateArrival <= @EndDate) OR (R.DateDepart >= @StartDate AND R.DateDepart <= @EndDate)) " +
                        "GROUP BY R.ReservationID,R.ContactID,R.Other_AccountID,R.DateArrival,R.DateDepart ORDER BY R.DateArrival";
                case ReportName.ResersTrial:
                case ReportName.ResersTrailDept:
                    // What each reservation owes at the end of the range (by department: its sales,
                    // levies, expenses and payments).
                    string parts = mReportName == ReportName.ResersTrailDept ? ",SUM(CASE WHEN " + group + "='Sales' THEN T.Amount ELSE 0 END) AS Sales," +
                        "SUM(CASE WHEN T.LevyID IS NOT NULL THEN T.Amount ELSE 0 END) AS Levies,SUM(CASE WHEN T.ExpenseTypeID IS NOT NULL THEN T.Amount ELSE 0 END) AS Expenses," +
                        payments + " AS Payments" : "";
                    // There is no start bound, so the balance is everything posted up to the end.
                    // Reservations whose transactions net to zero are left out.
                    return "SELECT T.ReservationID AS Folio," + ReportGridForm.GuestName("(SELECT R.ContactID FROM SdReservations R (NOLOCK) WHERE R.ReservationID=T.ReservationID)") + " AS Guest" +
                        parts + ",SUM(T.Amount) AS Balance" + from + " AND T.ReservationID IS NOT NULL AND T.DateEffective <= @EndDate GROUP BY T.ReservationID HAVING SUM(T.Amount) <> 0 ORDER BY T.ReservationID";
                default:
                    return null;
            }
        }
        #endregion

        #region Sheet headers
        /// <summary>The venue's name and the date printed, in the first rows of the sheet.</summary>
        private void printEstHeaderInfo()
        {
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow++, 1, mActiveVenue != null ? mActiveVenue.Name : "");
            mExcelView.setCellValue(mRow++, 1, "Printed on " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
            // A blank row before what follows.
            mRow++;
            mCol = 1;
        }

        private void printReportName(string pName)
        {
            mExcelView.setRowFontBold(mRow);
            mExcelView.setRowFontSize(mRow, 12);
            mExcelView.setCellValue(mRow++, 1, pName);
            // A blank row under the report name.
            mRow++;
            mCol = 1;
        }

        /// <summary>One month caption spanning the month's three cells.</summary>
        private void printMonthHeader(string pMonth)
        {
            mExcelView.setCellValue(mRow, mCol, pMonth);
            // A month spans the three columns printYearlyStatsHeader writes under it, hence mCol
            // moves by 3.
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
                // mCol is still the Amount column here, before the increment.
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
            // Column 10 is Amount, the tenth title.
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
            // Times are dropped, so the period is compared by whole days.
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
            // pWhere is a whole WHERE clause. The join to the contacts lets it filter on the main
            // guest.
            string sql = "SELECT SUM(" + pFields + ") FROM SdReservations WITH (NOLOCK) LEFT OUTER JOIN " + SdlCache.GetSharedTableName("SdContacts") +
                " WITH (NOLOCK) ON " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SdReservations.ContactID " + pWhere;
            DataTable table = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sql, periodParams(pArrival, pDepart)));
            // An aggregate with no GROUP BY returns one row even when nothing matches, with a NULL
            // sum.
            return table.Rows.Count > 0 ? SdlDB.SQLGetId(table.Rows[0][0]) : 0;
        }

        /// <summary>Adults and the three child ages over the reservations of pWhere.</summary>
        private void getPaxAll(DateTime pArrival, DateTime pDepart, string pWhere, out int pAdults, out int pChild1, out int pChild2, out int pChild3)
        {
            string sql = "SELECT SUM(Adults),SUM(Child1),SUM(Child2),SUM(Child3) FROM SdReservations WITH (NOLOCK) LEFT OUTER JOIN " + SdlCache.GetSharedTableName("SdContacts") +
                " WITH (NOLOCK) ON " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SdReservations.ContactID " + pWhere;
            DataTable table = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sql, periodParams(pArrival, pDepart)));
            // Zero when no row comes back.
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
            // pWhere is appended after the period test, so it must begin with " AND" or be empty.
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
            // The end is moved to the last second of its day so that "<= @EndDate" takes in
            // transactions timed during the last day. Example: an end of 31/03 is sent as 31/03
            // 23:59:59.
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
            // The name is the account's when the deposit is on an account, else the guest's first
            // and last name. A missing part is blank.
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
                // Each row starts at column 1, and mCol is left at 1 for the next section.
                mCol = 1;
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetId(row[0]));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(row[1]).ToString("dd/MM/yyyy"));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(row[2]).ToString("dd/MM/yyyy"));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(row[3]));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(row[4]));
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(row[5]));
                // The column of Amount is kept for the totals row. Deposit rows and outstanding
                // rows both put it in column 7, the default.
                mTotalDepAmountCol = mCol;
                mExcelView.setCellValue(mRow++, mCol, SdlDB.SQLGetDecimal(row[6]));
                mTotalDepAmount += SdlDB.SQLGetDecimal(row[6]);
            }
            mCol = 1;
        }

        /// <summary>The deposits of pWhereStr that were not refunded.</summary>
        private void getNoRefundsDetails(DateTime pStartDate, DateTime pEndDate, string pWhereStr)
        {
            // The refund filter goes before pWhereStr, so pWhereStr must begin with " AND" and may
            // end in its ORDER BY.
            getDepositDetails(pStartDate, pEndDate, "", " AND SdTransactions.Refund_TransactionID IS NULL" + pWhereStr);
        }

        private void printDepositSection(string pTitle, bool pIncludeRefunds, string pWhereStr)
        {
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow++, mCol, pTitle);
            // A blank row between the section title and its column headers.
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
            // Held at the start: received before the first day and applied on it or later.
            printDepositSection("Deposits Brought Forward", pIncludeRefunds, " AND SdTransactions.DateCreated < @StartDate AND SdTransactions.DateEffective >= @StartDate");
            mTotalBF = printDepositTotals();
        }

        /// <summary>Deposits held at the end: received by then and applied after it.</summary>
        private void getDepositsCF(bool pIncludeRefunds)
        {
            // Held at the end: received by the last day and applied after it.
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

            // Refunds reuse the deposit columns, with the refund's date, comment and amount in the
            // places of the effective date, description and amount. This keeps the totals in the
            // same column.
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
            // DateTime.MaxValue lies beyond what a SQL datetime holds, so an open end is sent as
            // the largest SqlDateTime instead. Unlike depositParams, the dates are sent as given,
            // with their times.
            pParams.Add(new DBParam() { Name = "@EndDate", DBType = SqlDbType.DateTime, Value = pEndDate == DateTime.MaxValue ? System.Data.SqlTypes.SqlDateTime.MaxValue.Value : pEndDate });
            pParams.Add(new DBParam() { Name = "@Yes", DBType = SqlDbType.Bit, Value = true });
            pParams.Add(new DBParam() { Name = "@VenueID", DBType = SqlDbType.Int, Value = SdlCache.ActiveVenueID });

            foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sql, pParams)).Rows)
            {
                decimal required = SdlDB.SQLGetDecimal(row[4]);
                // Abs matches the ABS of the query, so Outstanding = required - paid. Example: 500
                // required and payments of -200 give 200 paid and 300 outstanding.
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
