using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace ZenviDex
{
    /// <summary>An item of an invoice report's columns: its ID and the name it is shown under.</summary>
    public struct myNameIDItem
    {
        public int mID;
        public string mName;
    }

    /// <summary>System codes of the lookup tables the invoice reports filter on.</summary>
    public static class SdiDicEnum
    {
        /// <summary>SdlAccountTypes.AccountTypeID of companies and trade agents.</summary>
        public enum SysAccountType
        {
            Company = Enums.AccountTypeConsts.Company,
            TradeAgent = Enums.AccountTypeConsts.TravelAgent
        }
    }

    /// <summary>
    /// The invoice report window: the period, which invoice date it goes by, the columns (products
    /// or product types) and, for the departmental report and All Invoices, whose invoices; Run
    /// writes the report into a sheet and shows it. Each report name has its builder.
    /// </summary>
    public partial class SuhInvoices : FormTemplate
    {
        public enum ReportName
        {
            ActiveInvoicesDetailed, AgedAnalInvoices, CancelledInvoicesDetailed, ConferenceInvoices, CreditNotes, DailyActiveInvoicesProd, DailyActiveInvoicesProdType, DetailedActiveAccountInvoices, DetailedActiveCompanyInvoices, DetailedCancelledAccountInvoices, DetailedCancelledCompanyInvoices, DetailedSumInvoicesActive, DetailedSumInvoicesCanc, InvDepartmental, InvoiceByGLCode, Invoices, ReservationInvoices, TaxReturn
        }

        private ReportName mReportName;
        private ShMSOffice.ClosedXML mExcelView;
        private int mRow = 1;
        private int mCol = 1;
        private DateTime mStartDate;
        private DateTime mEndDate;

        public SuhInvoices(ReportName pReportName)
        {
            InitializeComponent();
            mReportName = pReportName;
            Text = pReportName.ToString();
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
            mStartDate = StartDateTimePicker.Value.Date;
            mEndDate = EndDateTimePicker.Value.Date;
            mExcelView = new ShMSOffice.ClosedXML(Text);
            mRow = mCol = 1;
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow++, 1, Text + " from " + mStartDate.ToString("dd/MM/yyyy") + " to " + mEndDate.ToString("dd/MM/yyyy"));
            mRow++;

            switch (mReportName)
            {
                case ReportName.Invoices:
                case ReportName.InvDepartmental:
                    if (GuestsRadioButton.Checked)
                        getInvDepartmentalGuests();
                    else if (AccountsRadioButton.Checked)
                        getInvDepartmentalAccounts();
                    else if (CompaniesRadioButton.Checked)
                        getInvDepartmentalCompanies();
                    else
                        getInvDepartmentalAll();
                    break;
                default:
                    string sql = reportSql();
                    if (sql == null)
                        return false;
                    List<Structs.DBParam> parameters = ReportGridForm.RangeParams(mStartDate, mEndDate);
                    ReportGridForm.AddParams(parameters, "@IsCancelled", mReportName.ToString().Contains("Canc"));
                    mExcelView = ReportGridForm.ToSheet(Text + " " + mStartDate.ToString("dd/MM/yyyy") + " - " + mEndDate.ToString("dd/MM/yyyy"), ReportGridForm.Read(sql, parameters));
                    break;
            }
            return true;
        }

        /// <summary>
        /// The query of the invoice reports that are one table, over the invoices of the period
        /// (by the date chosen), active or (@IsCancelled) cancelled; null for a report this form
        /// does not build.
        /// </summary>
        private string reportSql()
        {
            bool byType = mReportName == ReportName.DailyActiveInvoicesProdType || ProdTypesRadioButton.Checked;
            string item = ReportGridForm.TransactionItem(byType);
            string group = ReportGridForm.TransactionGroup;
            string name = "ISNULL(" + ReportGridForm.AccountName("SdInvoices.AccountID") + "," + ReportGridForm.GuestName("SdInvoices.ContactID") + ")";
            string from = " FROM SdInvoices (NOLOCK) INNER JOIN SxInvoiceTransaction X (NOLOCK) ON X.InvoiceID=SdInvoices.InvoiceID AND X.IsCancelled=@IsCancelled " +
                "INNER JOIN SdTransactions T (NOLOCK) ON T.TransactionID=X.TransactionID WHERE T.VenueID=@VenueID AND SdInvoices.IsCancelled=@IsCancelled" + invoiceDateCondition();
            string cancelled = mReportName.ToString().Contains("Canc") ? ",SdInvoices.CancelDate," + ReportGridForm.UserName("SdInvoices.Cancel_UserID") + " AS CancelledBy,SdInvoices.CancelReason" : "";
            string detail = "SELECT SdInvoices.InvoiceID,SdInvoices.DateCreated,SdInvoices.IssueDate,SdInvoices.ReservationID AS Folio," + name + " AS Name" + cancelled + "," +
                group + " AS Department," + item + " AS Item,T.Comments,T.Quantity,X.Amount,T.Tax1 AS Tax";
            string sum = "SUM(CASE WHEN T.PaymentTypeID IS NULL AND T.ExpenseTypeID IS NULL THEN X.Amount ELSE 0 END) AS Charges,SUM(CASE WHEN T.PaymentTypeID IS NULL AND T.ExpenseTypeID IS NULL " +
                "THEN T.Tax1 ELSE 0 END) AS Tax,SUM(CASE WHEN T.ExpenseTypeID IS NOT NULL THEN X.Amount ELSE 0 END) AS Expenses,SUM(CASE WHEN T.PaymentTypeID IS NOT NULL THEN X.Amount ELSE 0 END) AS Payments," +
                "SUM(X.Amount) AS Total";
            string perInvoice = " GROUP BY SdInvoices.InvoiceID,SdInvoices.DateCreated,SdInvoices.IssueDate,SdInvoices.ReservationID,SdInvoices.AccountID,SdInvoices.ContactID,SdInvoices.UserID";

            switch (mReportName)
            {
                case ReportName.ActiveInvoicesDetailed:
                case ReportName.CancelledInvoicesDetailed:
                    return detail + from + " ORDER BY SdInvoices.InvoiceID";
                case ReportName.DetailedActiveAccountInvoices:
                case ReportName.DetailedCancelledAccountInvoices:
                case ReportName.DetailedActiveCompanyInvoices:
                case ReportName.DetailedCancelledCompanyInvoices:
                    return detail + from + " AND SdInvoices.AccountID IS NOT NULL AND " + ReportGridForm.AccountTypeIn("SdInvoices.AccountID", mReportName.ToString().Contains("Company")) +
                        " ORDER BY SdInvoices.InvoiceID";
                case ReportName.DetailedSumInvoicesActive:
                case ReportName.DetailedSumInvoicesCanc:
                    return "SELECT SdInvoices.InvoiceID,SdInvoices.IssueDate,SdInvoices.DateCreated," + ReportGridForm.UserName("SdInvoices.UserID") + " AS UserName,SdInvoices.ReservationID AS Folio," +
                        "R.DateArrival AS Arrival,R.DateDepart AS Departure,DATEDIFF(day,R.DateArrival,R.DateDepart) AS Nights," + ReportGridForm.GuestName("R.ContactID") + " AS Guest," +
                        ReportGridForm.AccountName("SdInvoices.AccountID") + " AS Account" + (cancelled.Length > 0 ? ",MAX(SdInvoices.CancelDate) AS CancelDate,MAX(SdInvoices.CancelReason) AS CancelReason" : "") +
                        "," + sum + from.Replace(" WHERE T.", " LEFT OUTER JOIN SdReservations R (NOLOCK) ON R.ReservationID=SdInvoices.ReservationID WHERE T.") + perInvoice +
                        ",R.DateArrival,R.DateDepart,R.ContactID ORDER BY SdInvoices.InvoiceID";
                case ReportName.TaxReturn:
                case ReportName.ConferenceInvoices:
                case ReportName.ReservationInvoices:
                    // Conference invoices are those of a conference booking; reservation invoices the others of a reservation.
                    string which = mReportName == ReportName.ConferenceInvoices ? " AND SdInvoices.Conf_ReservationID IS NOT NULL" :
                        mReportName == ReportName.ReservationInvoices ? " AND SdInvoices.ReservationID IS NOT NULL AND SdInvoices.Conf_ReservationID IS NULL" : "";
                    return "SELECT SdInvoices.InvoiceID,SdInvoices.IssueDate,SdInvoices.DateCreated,SdInvoices.ReservationID AS Folio," + name + " AS Name," + sum + from + which +
                        perInvoice + " ORDER BY SdInvoices.InvoiceID";
                case ReportName.DailyActiveInvoicesProd:
                case ReportName.DailyActiveInvoicesProdType:
                    string day = rdoEffectiveDate.Checked ? "CAST(SdInvoices.IssueDate AS DATE)" : "CAST(SdInvoices.DateCreated AS DATE)";
                    return ReportGridForm.GroupBy("SELECT " + day + " AS Day," + group + " AS Department," + item + " AS Item,T.Quantity,X.Amount" + from, "Day,Department,Item",
                        "SUM(Quantity) AS Quantity,SUM(Amount) AS Amount", "Day,Department,Item");
                case ReportName.InvoiceByGLCode:
                    return "SELECT " + group + " AS Department,G.GLAccount,G.GLAccountDescription,SUM(T.Quantity) AS Quantity,SUM(X.Amount) AS Amount" +
                        from.Replace(" WHERE T.", " INNER JOIN SdlGLCodes G (NOLOCK) ON G.ProductID=T.ProductID OR G.LevyID=T.LevyID OR G.ExpenseTypeID=T.ExpenseTypeID OR G.PaymentTypeID=T.PaymentTypeID WHERE T.") +
                        " GROUP BY " + group + ",G.GLAccount,G.GLAccountDescription ORDER BY Department,G.GLAccount";
                case ReportName.AgedAnalInvoices:
                    // What each invoice still owes, aged from the day it was created to the end of the range.
                    string age = "DATEDIFF(day,SdInvoices.DateCreated,@EndDate)";
                    return "SELECT " + name + " AS Name,SdInvoices.InvoiceID,SdInvoices.DateCreated," +
                        "CASE WHEN " + age + " < 30 THEN SUM(X.Amount) ELSE 0 END AS [Current],CASE WHEN " + age + " >= 30 AND " + age + " < 60 THEN SUM(X.Amount) ELSE 0 END AS [30 Days]," +
                        "CASE WHEN " + age + " >= 60 AND " + age + " < 90 THEN SUM(X.Amount) ELSE 0 END AS [60 Days],CASE WHEN " + age + " >= 90 AND " + age + " < 120 THEN SUM(X.Amount) ELSE 0 END AS [90 Days]," +
                        "CASE WHEN " + age + " >= 120 THEN SUM(X.Amount) ELSE 0 END AS [120 Days],SUM(X.Amount) AS Balance FROM SdInvoices (NOLOCK) INNER JOIN SxInvoiceTransaction X (NOLOCK) " +
                        "ON X.InvoiceID=SdInvoices.InvoiceID AND X.IsCancelled=@No INNER JOIN SdTransactions T (NOLOCK) ON T.TransactionID=X.TransactionID WHERE T.VenueID=@VenueID " +
                        "AND T.Cancel_TransactionID IS NULL AND SdInvoices.IsCancelled=@No AND SdInvoices.DateCreated <= @EndDate" + (GuestsRadioButton.Checked ? " AND SdInvoices.AccountID IS NULL" : "") +
                        " GROUP BY SdInvoices.InvoiceID,SdInvoices.DateCreated,SdInvoices.AccountID,SdInvoices.ContactID HAVING SUM(X.Amount) <> 0 ORDER BY Name,SdInvoices.InvoiceID";
                case ReportName.CreditNotes:
                    return "SELECT C.CreditNoteID,C.DateCreated,C.InvoiceID," + ReportGridForm.UserName("C.UserID") + " AS UserName,C.Comments,(SELECT SUM(T.Amount) FROM SdTransactions T (NOLOCK) " +
                        "WHERE T.CreditNoteID=C.CreditNoteID AND T.Cancel_TransactionID IS NULL) AS Amount FROM SdCreditNotes C (NOLOCK) WHERE C.VenueID=@VenueID AND C.DateCreated >= @StartDate " +
                        "AND C.DateCreated <= @EndDate ORDER BY C.CreditNoteID";
                default:
                    return null;
            }
        }

        /// <summary>The invoices of the period, by the date chosen (as printInvoices selects them).</summary>
        private string invoiceDateCondition()
        {
            if (rdoEffectiveDate.Checked)
                return " AND SdInvoices.IssueDate >= @StartDate AND SdInvoices.IssueDate <= @EndDate ";
            if (rdoCancelled.Checked)
                return " AND ((SdInvoices.ReservationID IS NULL AND SdInvoices.DateCreated >= @StartDate AND SdInvoices.DateCreated <= @EndDate) " +
                    "OR SdInvoices.ReservationID IN (SELECT ReservationID FROM SdReservations (NOLOCK) WHERE SdReservations.DateArrival >= @StartDate AND SdReservations.DateArrival <= @EndDate)) ";
            return " AND SdInvoices.DateCreated >= @StartDate AND SdInvoices.DateCreated <= @EndDate ";
        }

        private List<Structs.DBParam> periodParams(DateTime pStartDate, DateTime pEndDate, bool pIsCancelled)
        {
            List<Structs.DBParam> parameters = new List<Structs.DBParam>();
            parameters.Add(new Structs.DBParam { Name = "@StartDate", DBType = SqlDbType.DateTime, Value = pStartDate.Date });
            parameters.Add(new Structs.DBParam { Name = "@EndDate", DBType = SqlDbType.DateTime, Value = pEndDate.Date.AddDays(1).AddSeconds(-1) });
            parameters.Add(new Structs.DBParam { Name = "@IsCancelled", DBType = SqlDbType.Bit, Value = pIsCancelled });
            parameters.Add(new Structs.DBParam { Name = "@VenueID", DBType = SqlDbType.Int, Value = SdlCache.ActiveVenueID });
            return parameters;
        }

        private const string InvoiceTransactions = " FROM SxInvoiceTransaction (NOLOCK) INNER JOIN SdTransactions (NOLOCK) ON SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID " +
            "INNER JOIN SdInvoices (NOLOCK) ON SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID ";

        /// <summary>
        /// The products, levies, expense types and payment types on the invoices of the period,
        /// each array null when there are none.
        /// </summary>
        private void getAllDistinctArrays(DateTime pStartDate, DateTime pEndDate, string pWhereStr, string pJoinStr, bool pIsCancelled,
            out myNameIDItem[] pProducts, out myNameIDItem[] pLevies, out myNameIDItem[] pExpenseTypes, out myNameIDItem[] pPayments)
        {
            pProducts = distinctItems("ProductID", SdlCache.GetProductName, pStartDate, pEndDate, pWhereStr, pJoinStr, pIsCancelled);
            pLevies = distinctItems("LevyID", SdlCache.GetLevyName, pStartDate, pEndDate, pWhereStr, pJoinStr, pIsCancelled);
            pExpenseTypes = distinctItems("ExpenseTypeID", SdlCache.GetExpenseTypeDescription, pStartDate, pEndDate, pWhereStr, pJoinStr, pIsCancelled);
            pPayments = distinctItems("PaymentTypeID", SdlCache.GetPaymentTypeDescription, pStartDate, pEndDate, pWhereStr, pJoinStr, pIsCancelled);
        }

        private myNameIDItem[] distinctItems(string pField, Func<int, string> pName, DateTime pStartDate, DateTime pEndDate, string pWhereStr, string pJoinStr, bool pIsCancelled)
        {
            string sql = "SELECT DISTINCT SdTransactions." + pField + InvoiceTransactions + pJoinStr +
                " WHERE SxInvoiceTransaction.IsCancelled = @IsCancelled AND SdInvoices.IsCancelled = @IsCancelled AND SdTransactions.VenueID=@VenueID AND SdTransactions." + pField + " IS NOT NULL" +
                invoiceDateCondition() + pWhereStr + " ORDER BY SdTransactions." + pField;

            List<myNameIDItem> items = new List<myNameIDItem>();
            foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sql, periodParams(pStartDate, pEndDate, pIsCancelled))).Rows)
            {
                int id = SdlDB.SQLGetId(row[0]);
                items.Add(new myNameIDItem { mID = id, mName = pName(id) });
            }
            return items.Count > 0 ? items.ToArray() : null;
        }

        /// <summary>The product types of the given products, each once, in the order first met.</summary>
        private myNameIDItem[] getDistinctProdTypesArray(myNameIDItem[] pProducts)
        {
            List<myNameIDItem> types = new List<myNameIDItem>();
            foreach (myNameIDItem product in pProducts)
            {
                int typeID = SdlCache.GetProductTypeID(product.mID);
                if (!types.Exists(t => t.mID == typeID))
                    types.Add(new myNameIDItem { mID = typeID, mName = SdlCache.GetProductTypeNameFromProductTypeID(typeID) });
            }
            return types.ToArray();
        }

        /// <summary>
        /// The invoiced amounts of the period per department (product type, or levies, expenses
        /// and payments), with the tax in them. For All Invoices, the invoices of the same choice
        /// (getInvoices); its invoice query has no transaction, so guests go by the invoice's account.
        /// </summary>
        private void InvoiceDepartmentalTax(DateTime pStartDate, DateTime pEndDate, string pWhereStr, string pJoinStr, bool pIsCancelled)
        {
            if (mReportName == ReportName.Invoices)
            {
                getInvoices(pWhereStr.Replace("SdTransactions.AccountID", "SdInvoices.AccountID"), pJoinStr);
                return;
            }
            string department = "CASE WHEN SdTransactions.ProductID IS NOT NULL THEN (SELECT PT.Name FROM SdlProductTypes PT (NOLOCK) WHERE PT.ProductTypeID = " +
                "(SELECT P.ProductTypeID FROM SdlProducts P (NOLOCK) WHERE P.ProductID = SdTransactions.ProductID)) WHEN SdTransactions.LevyID IS NOT NULL THEN 'Levies' " +
                "WHEN SdTransactions.ExpenseTypeID IS NOT NULL THEN 'Expenses' ELSE 'Payments' END";
            string sql = ReportGridForm.GroupBy("SELECT " + department + " AS Department,SxInvoiceTransaction.Amount,SdTransactions.Tax1" + InvoiceTransactions + pJoinStr +
                " WHERE SxInvoiceTransaction.IsCancelled = @IsCancelled AND SdInvoices.IsCancelled = @IsCancelled AND SdTransactions.VenueID=@VenueID" + invoiceDateCondition() + pWhereStr,
                "Department", "SUM(Amount),SUM(Tax1)", "Department");

            mCol = 1;
            mExcelView.setRowFontBold(mRow);
            foreach (string title in new string[] { "Department", "Amount", "Tax", "Amount excl. Tax" })
                mExcelView.setCellValue(mRow, mCol++, title);
            mRow++;

            decimal total = 0, tax = 0;
            foreach (DataRow row in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sql, periodParams(pStartDate, pEndDate, pIsCancelled))).Rows)
            {
                decimal amount = SdlDB.SQLGetDecimal(row[1]);
                decimal rowTax = SdlDB.SQLGetDecimal(row[2]);
                mCol = 1;
                mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(row[0]));
                mExcelView.setCellValue(mRow, mCol++, amount);
                mExcelView.setCellValue(mRow, mCol++, rowTax);
                mExcelView.setCellValue(mRow++, mCol++, amount - rowTax);
                total += amount;
                tax += rowTax;
            }

            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, 1, "Total");
            mExcelView.setCellValue(mRow, 2, total);
            mExcelView.setCellValue(mRow, 3, tax);
            mExcelView.setCellValue(mRow++, 4, total - tax);
            mCol = 1;
        }
    }
}
