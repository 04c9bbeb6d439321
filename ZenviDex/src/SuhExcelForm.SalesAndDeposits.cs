/*
 * Builds spreadsheet reports on the form's Excel view from transaction queries: casual cash sales,
 * reversed transactions, monthly deposit movement and outstanding deposits. Each report writes
 * heading text, then hands SQL fragments to a detail method. The fragments are extra select
 * columns, extra AND filters and an optional ORDER BY. The detail method appends them to a fixed
 * query, binds @StartDate and @EndDate, and writes one row per result. All methods share the
 * cursor fields mRow and mCol, so each writer starts where the previous one stopped and leaves the
 * cursor below what it wrote. Running totals also live in fields that later steps read, so the
 * monthly summary can only be written after every section has stored its total.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShMSOffice;

namespace ZenviDex
{
    public partial class SuhExcelForm : JalvaVel.FormTemplate
    {
        /// <summary>
        /// Writes the casual sales report in three groups. All product sales come from one query
        /// with one total. Then there is one query per cached payment type and one per cached
        /// expense type, each followed by its own total when it returns rows. A null cache skips
        /// its whole group.
        /// </summary>
        private void CasualSales()
        {
            string mWhereStr = "";
            string mSelectStr = "";

            printEstHeaderInfo();

            printReportName("Casual Sales Report for " + this.mStartDate.ToString("dd/MM/yyyy") + " to " + this.mEndDate.ToString("dd/MM/yyyy"));

            this.mExcelView.setCellValue(this.mRow, this.mCol, "This report generates a list of all recorded Casual Sales (Cash Sales), that do not appear on a reservation or on any accounts.");
            this.mRow++;
            this.mExcelView.setCellValue(this.mRow, this.mCol, "The effective date of the Casual Sale must fall between the user specified time period.");
            this.mRow++;
            // The postfix increment here and the increment on the next line together leave one
            // empty row between the description and the column header.
            this.mExcelView.setCellValue(this.mRow++, this.mCol, "Included are the dates of the sales, the product sold, the transaction description, amounts and the user.");
            this.mRow++;

            printCasualSalesHeader();
            if (SdlCache.Products != null)
            {
                mSelectStr = " T.ProductID, ";
                // Product rows are cash sales with no reservation, no account and a product. The
                // ORDER BY must come last because this text is appended at the very end of the
                // query.
                mWhereStr = " AND T.IsCashSale = " + SdlDB.SQLBoolean(true) + " AND T.ReservationID IS NULL "
                            + " AND T.AccountID IS NULL "
                            + " AND T.ProductID IS NOT NULL "
                            + " ORDER BY T.ProductID";
                getEffCasualSalesDetails(mStartDate, mEndDate, mSelectStr, mWhereStr, JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Products);
            }

            if (SdlCache.Payments != null)
            {
                // The select fragment ends in a comma because getEffCasualSalesDetails follows it
                // directly with T.Comments.
                mSelectStr = " T.PaymentTypeID, ";
                foreach (var payment in SdlCache.Payments)
                {
                    // There is one query per payment type, so each type gets its own total.
                    // ProductID IS NULL keeps product sales, already listed in the first group,
                    // out of these rows.
                    mWhereStr = " AND T.PaymentTypeID = " + payment.PaymentTypeID + " AND T.IsCashSale = " + SdlDB.SQLBoolean(true)
                                + " AND T.ReservationID IS NULL "
                                + " AND T.AccountID IS NULL "
                                + " AND T.ProductID IS NULL ";
                    getEffCasualSalesDetails(mStartDate, mEndDate, mSelectStr, mWhereStr, JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Payments);
                }
            }
            if (SdlCache.ExpenseTypes != null)
            {
                mSelectStr = " T.ExpenseTypeID, ";
                foreach (var expense in SdlCache.ExpenseTypes)
                {
                    // The three employee commission expense types are left out, so no query runs
                    // for them.
                    if (expense.ExpenseTypeID != (int)JalvaVel.LordaliaWCF.Enums.ExpenseTypeConsts.EmployeeCommissionPos && expense.ExpenseTypeID != (int)JalvaVel.LordaliaWCF.Enums.ExpenseTypeConsts.EmployeeCommissionRes && expense.ExpenseTypeID != (int)JalvaVel.LordaliaWCF.Enums.ExpenseTypeConsts.EmployeeCommissionConf)
                    {
                        mWhereStr = " AND T.ExpenseTypeID = " + expense.ExpenseTypeID + " AND T.IsCashSale = " + SdlDB.SQLBoolean(true)
                                    + " AND T.ReservationID IS NULL "
                                    + " AND T.AccountID IS NULL "
                                    + " AND T.ProductID IS NULL ";
                        getEffCasualSalesDetails(mStartDate, mEndDate, mSelectStr, mWhereStr, JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Expenses);
                    }
                }
            }
        }
        /// <summary>
        /// Runs one casual sales query and writes its rows from column 1. The columns are effective
        /// date, created date, then the product, payment type or expense type name chosen by
        /// pTypeSelection, then comments, amount, user display name and invoice ID. mTotalAmount is
        /// reset on every call, so each call prints only its own total, and a call that returns no
        /// rows writes nothing.
        /// </summary>
        private void getEffCasualSalesDetails(DateTime pStartDate, DateTime pEndDate, string pSelectStr, string pWhereStr, JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts pTypeSelection)
        {
            string mStrSQL;
            int mRecCount = 0;
            // Widens the end date to the last second of that day, so a range ending on the 15th at
            // 10:00 includes transactions up to 23:59:59 on the 15th.
            pEndDate = pEndDate.Date.AddDays(1).AddSeconds(-1);
            try
            {
                // The correlated subquery returns, as column 6, the invoice ID of a non-cancelled
                // invoice link for the transaction. Cancel_TransactionID IS NULL keeps reversed
                // transactions out. pSelectStr supplies column 2, and pWhereStr must start with
                // AND because it follows the fixed conditions.
                mStrSQL = "SELECT  T.DateEffective, T.DateCreated," + pSelectStr
                + " T.Comments, T.Amount, T.UserID, (SELECT I.InvoiceID "
                + "FROM SxInvoiceTransaction I WITH (NOLOCK) WHERE I.TransactionID = T.TransactionID AND I.IsCancelled = "
                + SdlDB.SQLBoolean(false) + ") FROM SdTransactions T WHERE     T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate AND T.Cancel_TransactionID IS NULL AND T.VenueID=" + SdlCache.ActiveVenueID + " " + pWhereStr;



                // Only the two dates are bound as DateTime parameters; the venue ID and the passed
                // fragments are joined straight into the query text.
                var parameters = new List<Structs.DBParam>();
                Structs.DBParam param;
                param = new Structs.DBParam();
                param.Name = "@StartDate";
                param.DBType = System.Data.SqlDbType.DateTime;
                param.Value = pStartDate;
                parameters.Add(param);

                param = new Structs.DBParam();
                param.Name = "@EndDate";
                param.DBType = System.Data.SqlDbType.DateTime;
                param.Value = pEndDate;
                parameters.Add(param);


                // Columns are read by position below, so the order in the SELECT above decides
                // every mDr index.
                DataTable mDt = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(mStrSQL, parameters));
                mTotalAmount = 0;
                mRecCount = 0;
                mCol = 1;

                foreach (DataRow mDr in mDt.Rows)
                {
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.SQLGetDateTime(mDr[0]).ToString());
                    this.mCol++;
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.SQLGetDateTime(mDr[1]).ToString());
                    this.mCol++;
                    if (pTypeSelection == JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Products)
                    {
                        this.mExcelView.setCellValue(this.mRow, this.mCol, SdlCache.GetProductName(SdlDB.SQLGetId(mDr[2])));
                        this.mCol++;
                    }
                    else if (pTypeSelection == JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Payments)
                    {
                        this.mExcelView.setCellValue(this.mRow, this.mCol, SdlCache.GetPaymentTypeDescription(SdlDB.SQLGetId(mDr[2])));
                        this.mCol++;
                    }
                    else if (pTypeSelection == JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Expenses)
                    {
                        this.mExcelView.setCellValue(this.mRow, this.mCol, SdlCache.GetExpenseTypeDescription(SdlDB.SQLGetId(mDr[2])));
                        this.mCol++;
                    }
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.SQLGetString(mDr[3]).Trim());
                    this.mCol++;
                    // Each amount is added to the running total as it is written, so the total row
                    // equals the sum of the amount cells in this call.
                    mTotalAmount += SdlDB.SQLGetDecimal(mDr[4]);
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.SQLGetDecimal(mDr[4]));
                    this.mCol++;
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlCache.DisplayName(SdlDB.SQLGetId(mDr[5])));
                    this.mCol++;
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.SQLGetString(mDr[6]).Trim());
                    mRow++;
                    mCol = 1;
                    mRecCount++;

                }

                // The total lines up under the amount column. With a type column each row is date,
                // date, name, comments, amount, so the label lands in column 4 and the sum in
                // column 5. The two row steps leave a blank line before the next group.
                if (mRecCount > 0)
                {
                    this.mCol = 4;
                    this.mExcelView.setCellAlignment(this.mRow, this.mCol, System.Windows.Forms.HorizontalAlignment.Right);
                    this.mExcelView.setCellValue(this.mRow, this.mCol, "Total");
                    this.mCol++;
                    this.mExcelView.setCellValue(this.mRow, this.mCol, mTotalAmount);
                    this.mCol++;
                    this.mExcelView.setRowFontBold(this.mRow);
                    this.mRow++;
                    this.mRow++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }


        /// <summary>
        /// Writes the reversed transaction report as four sections: products, levies, payments and
        /// expenses. Each has a bold label, a column header and the rows written by
        /// getDateChangedReversedTransDetails.
        /// </summary>
        private void ReversedTransDetailed()
        {
            string mWhereStr = "";
            string mSelectStr;

            printEstHeaderInfo();

            printReportName("Reversed Transactions for " + this.mStartDate.ToString("dd/MM/yyyy") + " to " + this.mEndDate.ToString("dd/MM/yyyy"));

            this.mExcelView.setCellValue(this.mRow, this.mCol, "This report generates a list of all reversed transactions, displayed with the user who was responsible for reversing the transaction, "
                + "as well as the amount that was reversed and the reasons for reversing the transaction.");
            this.mRow++;
            this.mExcelView.setCellValue(this.mRow++, this.mCol, "Transactions are divided into the different categories: Products, Levies, Payments and Expenses for easier navigation.");

            this.mRow++;
            // Here the select fragment starts with a comma because the detail query places it
            // directly after SdTransactions.DateChanged.
            mSelectStr = ",SdTransactions.ProductID";
            mWhereStr = " AND SdTransactions.ProductID IS NOT NULL"
                        + " ORDER BY ProductID ";
            this.mExcelView.setRowFontBold(this.mRow);
            this.mExcelView.setCellValue(this.mRow++, 1, "Products :");
            printReversedTransactionsHeader();
            // Saving the row before the query shows whether any rows were written. If mRow has not
            // moved, a placeholder line is printed instead.
            int mStartingRow = mRow;
            getDateChangedReversedTransDetails(mStartDate, mEndDate, mSelectStr, mWhereStr, JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Products);
            if (mStartingRow == mRow)
            {
                this.mExcelView.setCellValue(this.mRow++, 1, "No reversed transactions found.");
            }
            this.mRow++;
            mSelectStr = ",SdTransactions.LevyID";
            mWhereStr = " AND SdTransactions.LevyID IS NOT NULL"
                        + " ORDER BY LevyID ";
            this.mExcelView.setRowFontBold(this.mRow);
            this.mExcelView.setCellValue(this.mRow++, 1, "Levies :");
            printReversedTransactionsHeader();
            mStartingRow = mRow;
            getDateChangedReversedTransDetails(mStartDate, mEndDate, mSelectStr, mWhereStr, JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Levies);
            if (mStartingRow == mRow)
            {
                this.mExcelView.setCellValue(this.mRow++, 1, "No reversed transactions found.");
            }
            this.mRow++;
            mSelectStr = ",SdTransactions.PaymentTypeID";
            mWhereStr = " AND SdTransactions.PaymentTypeID IS NOT NULL"
                        + " ORDER BY PaymentTypeID ";
            this.mExcelView.setRowFontBold(this.mRow);
            this.mExcelView.setCellValue(this.mRow++, 1, "Payments :");
            printReversedTransactionsHeader();
            mStartingRow = mRow;
            getDateChangedReversedTransDetails(mStartDate, mEndDate, mSelectStr, mWhereStr, JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Payments);
            if (mStartingRow == mRow)
            {
                this.mExcelView.setCellValue(this.mRow++, 1, "No reversed transactions found.");
            }
            this.mRow++;
            mSelectStr = ",SdTransactions.ExpenseTypeID";
            mWhereStr = " AND SdTransactions.ExpenseTypeID IS NOT NULL"
                        + " ORDER BY ExpenseTypeID ";
            this.mExcelView.setRowFontBold(this.mRow);
            this.mExcelView.setCellValue(this.mRow++, 1, "Expenses :");
            printReversedTransactionsHeader();
            mStartingRow = mRow;
            getDateChangedReversedTransDetails(mStartDate, mEndDate, mSelectStr, mWhereStr, JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Expenses);
            if (mStartingRow == mRow)
            {
                this.mExcelView.setCellValue(this.mRow++, 1, "No reversed transactions found.");
            }
        }

        /// <summary>
        /// Lists reversed transactions for the active venue whose change date falls in the range.
        /// The columns are reservation ID, account name, effective, created and changed dates, the
        /// type name, comments, amount, changing user and change reason.
        /// </summary>
        private void getDateChangedReversedTransDetails(DateTime pStartDate, DateTime pEndDate, string pSelectStr, string pWhereStr, JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts pTypeSelection)
        {
            string mStrSQL;
            int mRecCount = 0;
            // Same end-of-day widening as in getEffCasualSalesDetails, applied here to
            // DateChanged.
            pEndDate = pEndDate.Date.AddDays(1).AddSeconds(-1);
            try
            {
                // Cancel_TransactionID IS NOT NULL selects the opposite set from the casual sales
                // query, and the range tests DateChanged rather than DateEffective. pWhereStr may
                // end with ORDER BY because it is appended last.
                mStrSQL = "SELECT  SdTransactions.ReservationID,SdTransactions.AccountID,SdTransactions.DateEffective,SdTransactions.DateCreated,SdTransactions.DateChanged"
                                + pSelectStr
                                + ",SdTransactions.Comments,SdTransactions.Amount,SdTransactions.Change_UserID,SdTransactions.ChangeReason "
                                + "FROM SdTransactions WITH (NOLOCK) WHERE     SdTransactions.DateChanged >= @StartDate AND SdTransactions.DateChanged <= @EndDate AND SdTransactions.Cancel_TransactionID IS NOT NULL AND SdTransactions.VenueID=" + SdlCache.ActiveVenueID + " " + pWhereStr;

                var parameters = new List<Structs.DBParam>();
                Structs.DBParam param;
                param = new Structs.DBParam();
                param.Name = "@StartDate";
                param.DBType = System.Data.SqlDbType.DateTime;
                param.Value = pStartDate;
                parameters.Add(param);

                param = new Structs.DBParam();
                param.Name = "@EndDate";
                param.DBType = System.Data.SqlDbType.DateTime;
                param.Value = pEndDate;
                parameters.Add(param);



                DataTable mDt = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(mStrSQL, parameters));
                mTotalAmount = 0;
                mRecCount = 0;
                mCol = 1;
                decimal mAmount = 0;
                foreach (DataRow mDr in mDt.Rows)
                {
                    // A reservation ID that is not above zero leaves its cell blank but still
                    // advances mCol, so every later value stays under its header.
                    if (SdlDB.SQLGetId(mDr[0]) > 0)
                    {
                        this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.SQLGetId(mDr[0]));
                        this.mCol++;
                    }
                    else
                    {
                        this.mCol++;
                    }
                    if (SdlDB.SQLGetId(mDr[1]) > 0)
                    {

                        // The account name comes from a separate server call for each row that has
                        // an account.
                        this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.DBServer.GetAccountName(SdlDB.SQLGetId(mDr[1])));
                        this.mCol++;
                    }
                    else
                    {
                        this.mCol++;
                    }
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.SQLGetDateTime(mDr[2]).ToString());
                    this.mCol++;
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.SQLGetDateTime(mDr[3]).ToString());
                    this.mCol++;
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.SQLGetDateTime(mDr[4]).ToString());
                    this.mCol++;

                    // Exactly one of the following branches writes a name for each of the four
                    // section types, filling column 6.
                    if (pTypeSelection == JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Products)
                    {
                        this.mExcelView.setCellValue(this.mRow, this.mCol, SdlCache.GetProductName(SdlDB.SQLGetId(mDr[5])));
                        this.mCol++;
                    }
                    if (pTypeSelection == JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Levies)
                    {
                        this.mExcelView.setCellValue(this.mRow, this.mCol, SdlCache.GetLevyName(SdlDB.SQLGetId(mDr[5])));
                        this.mCol++;
                    }
                    else if (pTypeSelection == JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Payments)
                    {
                        this.mExcelView.setCellValue(this.mRow, this.mCol, SdlCache.GetPaymentTypeDescription(SdlDB.SQLGetId(mDr[5])));
                        this.mCol++;
                    }
                    else if (pTypeSelection == JalvaVel.LordaliaWCF.Enums.TypeSelectionConsts.Expenses)
                    {
                        this.mExcelView.setCellValue(this.mRow, this.mCol, SdlCache.GetExpenseTypeDescription(SdlDB.SQLGetId(mDr[5])));
                        this.mCol++;
                    }
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.SQLGetString(mDr[6]).Trim());
                    this.mCol++;
                    mAmount = SdlDB.SQLGetDecimal(mDr[7]);
                    this.mExcelView.setCellValue(this.mRow, this.mCol, mAmount);
                    this.mCol++;
                    // The total is kept in the shared mTotalAmount field, which is reset at the
                    // start of each call.
                    mTotalAmount = mTotalAmount + mAmount;
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlCache.DisplayName(SdlDB.SQLGetId(mDr[8])));
                    this.mCol++;
                    this.mExcelView.setCellValue(this.mRow, this.mCol, SdlDB.SQLGetString(mDr[9]).Trim());
                    this.mCol++;
                    mRow++;
                    mCol = 1;
                    mRecCount++;

                }

                // The label in column 7 and the sum in column 8 line up with the comments and
                // amount columns. Only one row step follows, and the caller adds the gap before
                // the next section.
                if (mRecCount > 0)
                {
                    this.mCol = 7;
                    this.mExcelView.setCellValue(this.mRow, this.mCol, "Total");
                    this.mCol++;
                    this.mExcelView.setCellValue(this.mRow, this.mCol, mTotalAmount);
                    this.mCol++;
                    this.mExcelView.setRowFontBold(this.mRow);
                    this.mRow++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Builds one sheet per deposit movement, each filled by a method that also stores its
        /// section total in a field. It then switches back to sheet 1 and writes a summary that
        /// reads those totals, so the section methods must run first. When includeRefunds is true,
        /// the sections use getDepositDetails instead of getNoRefundsDetails, and no refunded sheet
        /// or line is written.
        /// </summary>
        private void MonthlyDepositDetails(bool includeRefunds)
        {
            // Each new sheet restarts at row 1. mCol is set once here, and the section methods
            // reset it to 1 when they finish.
            mRow = mCol = 1;
            this.mExcelView.addSheet("Deposits BF");
            this.mRow = 1;
            getDepositsBF(includeRefunds);

            this.mExcelView.addSheet("Deposits Received");
            this.mRow = 1;
            getAllDepositsReceived(includeRefunds);

            this.mExcelView.addSheet("Deposits Received (Applied before " + mStartDate.ToString("dd/MM/yyyy") + ")");
            this.mRow = 1;
            getAllDepositsReceivedStartDate(includeRefunds);

            this.mExcelView.addSheet("Deposits Applied (Received after " + mEndDate.ToString("dd/MM/yyyy") + ")");
            this.mRow = 1;
            getAllDepositsAppliedEndDate(includeRefunds);

            this.mExcelView.addSheet("Deposits Applied");
            this.mRow = 1;
            getAllDepositsApplied(includeRefunds);

            if (includeRefunds == false)
            {
                this.mExcelView.addSheet("Deposits Refunded");
                this.mRow = 1;
                getDepositsRefunded();
            }

            this.mExcelView.addSheet("Deposits CF");
            this.mRow = 1;
            getDepositsCF(includeRefunds);

            // Both cursors are reset because the summary is written from the top of this sheet.
            this.mExcelView.setActiveSheet(1);
            mRow = mCol = 1;

            printEstHeaderInfo();

            printReportName("Deposits on hand at month end for " + mStartDate.ToString("dd/MM/yyyy") + " to " + mEndDate.ToString("dd/MM/yyyy"));

            mCol = 1;
            // Column 1 holds labels, column 2 the Plus, Minus or Equals word, and column 3 the
            // amounts in currency format.
            this.mExcelView.setColWidth(1, 40);
            this.mExcelView.setColWidth(2, 8);
            this.mExcelView.setColWidth(3, 20);
            this.mExcelView.setColFormat(3, mExcelView.getCurrencyFormat());

            mCol = 1;
            this.mExcelView.setCellValue(this.mRow, mCol++, "Deposits Brought Forward");
            mCol++;
            // Brought forward has no sign word, so column 2 is skipped and the amount goes to
            // column 3. The decrement has no effect because mCol is reset next.
            this.mExcelView.setCellValue(this.mRow++, mCol--, mTotalBF);

            mCol = 1;
            this.mExcelView.setCellValue(this.mRow, mCol++, "Deposits Received");
            this.mExcelView.setCellValue(this.mRow, mCol++, "Plus");
            this.mExcelView.setCellValue(this.mRow++, mCol, mTotalReceived);

            mCol = 1;
            this.mExcelView.setCellValue(this.mRow, mCol++, "Deposits Received (Applied before " + mStartDate.ToString("dd/MM/yyyy") + ")");
            this.mExcelView.setCellValue(this.mRow, mCol++, "Minus");
            this.mExcelView.setCellValue(this.mRow++, mCol, mTotalReceivedStartDate);

            mCol = 1;
            this.mExcelView.setCellValue(this.mRow, mCol++, "Deposits Applied (Received after " + mEndDate.ToString("dd/MM/yyyy") + ")");
            this.mExcelView.setCellValue(this.mRow, mCol++, "Plus");
            this.mExcelView.setCellValue(this.mRow++, mCol, mTotalAppliedEndDate);

            mCol = 1;
            this.mExcelView.setCellValue(this.mRow, mCol++, "Deposits Applied");
            this.mExcelView.setCellValue(this.mRow, mCol++, "Minus");
            this.mExcelView.setCellValue(this.mRow++, mCol, mTotalApplied);

            if (includeRefunds == false)
            {
                mCol = 1;
                this.mExcelView.setCellValue(this.mRow, mCol++, "Deposits Refunded");
                this.mExcelView.setCellValue(this.mRow, mCol++, "Minus");
                this.mExcelView.setCellValue(this.mRow++, mCol, mTotalRefunded);
            }

            mCol = 1;
            this.mExcelView.setCellValue(this.mRow, mCol++, "Deposits Carried Forward");
            this.mExcelView.setCellValue(this.mRow, mCol++, "Equals");
            // Carried forward is brought forward plus received, minus received but applied before
            // the start, plus applied but received after the end, minus applied, minus refunded.
            // For example, 1000 + 500 - 100 + 200 - 300 - 50 = 1250.
            this.mExcelView.setCellValue(this.mRow++, mCol, mTotalBF + mTotalReceived - mTotalReceivedStartDate + mTotalAppliedEndDate - mTotalApplied - mTotalRefunded);
        }

        /// <summary>
        /// Writes the establishment header, then the outstanding deposit listing.
        /// </summary>
        private void OutstandingDeposits()
        {
            printEstHeaderInfo();

            getAllDepositsOutstanding();

        }

        /// <summary>
        /// Writes a bold Total row with the running mTotalDepAmount in the column held by
        /// mTotalDepAmountCol. It then clears the running total for the next section and returns
        /// the printed value so the caller can store it.
        /// </summary>
        private decimal printDepositTotals()
        {
            // The value is copied before the field is cleared, because the method must return the
            // total it just printed.
            decimal mOutCount = mTotalDepAmount;
            this.mExcelView.setRowFontBold(this.mRow);
            this.mExcelView.setCellValue(this.mRow, 1, "Total");
            this.mExcelView.setCellValue(this.mRow++, mTotalDepAmountCol, mTotalDepAmount);
            this.mTotalDepAmount = 0;
            return mOutCount;
        }
        /// <summary>
        /// Chooses the date range for the outstanding deposit query, prints the title and header,
        /// and passes the range to getOutstandingDepositDetails.
        /// </summary>
        private void getAllDepositsOutstanding()
        {
            DateTime mStartDateOutstanding = this.mStartDate;
            DateTime mEndDateOutstanding = this.mEndDate;


            // For the outstanding deposits report the radio buttons decide the range. Current runs
            // from the earliest SQL datetime to today, All from that minimum to DateTime.MaxValue,
            // and Monthly covers the calendar month of fromDatePicker. If none is checked, the
            // form's start and end dates stay.
            if (this.mReportName == SuhExcelForm.ReportName.DepositsOutstanding)
            {
                if (CurrentRadioButton.Checked == true)
                {
                    // SqlDateTime.MinValue is used rather than DateTime.MinValue because the
                    // earlier .NET value lies outside the SQL datetime range.
                    mStartDateOutstanding = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                    mEndDateOutstanding = DateTime.Today;
                }
                else if (AllRadioButton.Checked == true)
                {
                    mStartDateOutstanding = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                    mEndDateOutstanding = DateTime.MaxValue;
                }
                else if (MonthlyRadioButton.Checked == true)
                {
                    mStartDateOutstanding = new DateTime(this.fromDatePicker.Value.Year, this.fromDatePicker.Value.Month, 1);
                    // The first day plus one month minus one day is the last day of that month,
                    // whatever its length; a 30-day month gives the 1st to the 30th.
                    mEndDateOutstanding = mStartDateOutstanding.AddMonths(1).AddDays(-1);
                }
                // DateTime.MaxValue is skipped because adding a day to it would throw
                // ArgumentOutOfRangeException. Every other end moves to 23:59:59 of its day.
                if (mEndDateOutstanding != DateTime.MaxValue)
                {
                    mEndDateOutstanding = mEndDateOutstanding.Date.AddDays(1).AddSeconds(-1);
                }
            }
            else
            {
                // Any other report widens the range by twenty years on each side of the form's
                // dates.
                mStartDateOutstanding = this.mStartDate.AddYears(-20);
                mEndDateOutstanding = this.mEndDate.AddYears(20);
            }
            // The title uses the month and year of fromDatePicker, whichever range was chosen
            // above.
            printReportName("Outstanding Deposit Details form " + this.fromDatePicker.Value.Date.ToString("MMMM  yyyy"));
            printDepositOutstandingDetailsHeader();
            mCol = 1;
            getOutstandingDepositDetails(mStartDateOutstanding, mEndDateOutstanding);
        }

        /// <summary>
        /// Lists deposits created within the period whose effective date is on or after the start,
        /// and stores the section total in mTotalReceived.
        /// </summary>
        private void getAllDepositsReceived(bool includeRefunds)
        {
            string mWhereStr = "";

            this.mExcelView.setRowFontBold(this.mRow);
            this.mExcelView.setCellValue(this.mRow++, this.mCol, "Deposits Received");
            this.mRow++;
            printDepositDetailsHeader();

            // The fragment uses the names @StartDate and @EndDate, so the detail method called
            // below must bind them from the dates it is given.
            mWhereStr = " AND SdTransactions.DateCreated >= @StartDate AND SdTransactions.DateCreated <= @EndDate AND SdTransactions.DateEffective >= @StartDate";

            // With includeRefunds the general deposit query runs with no extra select text;
            // otherwise getNoRefundsDetails runs with the same filter.
            if (includeRefunds == true)
            {
                getDepositDetails(mStartDate, mEndDate, "", mWhereStr);
            }
            else
            {
                getNoRefundsDetails(mStartDate, mEndDate, mWhereStr);
            }
            // The stored total feeds the Deposits Received Plus line of the monthly summary.
            mTotalReceived = printDepositTotals();
            this.mRow++;
            mCol = 1;

        }

        /// <summary>
        /// Lists deposits created in the period but effective before its start. Their total goes to
        /// mTotalReceivedStartDate, which the monthly summary subtracts.
        /// </summary>
        private void getAllDepositsReceivedStartDate(bool includeRefunds)
        {
            string mWhereStr = "";

            this.mExcelView.setRowFontBold(this.mRow);
            this.mExcelView.setCellValue(this.mRow++, this.mCol, "Deposits Received (Applied before " + this.mStartDate.ToString("dd/MM/yyyy") + ")");
            this.mRow++;
            printDepositDetailsHeader();

            // This filter differs from the received filter only in DateEffective < @StartDate, so
            // the two sections split deposits created in the period by effective date.
            mWhereStr = " AND SdTransactions.DateCreated >= @StartDate AND SdTransactions.DateCreated <= @EndDate AND SdTransactions.DateEffective < @StartDate";

            if (includeRefunds == true)
            {
                getDepositDetails(mStartDate, mEndDate, "", mWhereStr);
            }
            else
            {
                getNoRefundsDetails(mStartDate, mEndDate, mWhereStr);
            }
            mTotalReceivedStartDate = printDepositTotals();
            this.mRow++;
            mCol = 1;

        }

        /// <summary>
        /// Lists deposits created after the period end but effective within it. Their total goes to
        /// mTotalAppliedEndDate, which the monthly summary adds.
        /// </summary>
        private void getAllDepositsAppliedEndDate(bool includeRefunds)
        {
            string mWhereStr = "";

            this.mExcelView.setRowFontBold(this.mRow);
            this.mExcelView.setCellValue(this.mRow++, this.mCol, "Deposits Applied (Received after " + this.mEndDate.ToString("dd/MM/yyyy") + ")");
            this.mRow++;
            printDepositDetailsHeader();

            mWhereStr = " AND SdTransactions.DateCreated > @EndDate AND SdTransactions.DateEffective >= @StartDate AND SdTransactions.DateEffective <= @EndDate";

            if (includeRefunds == true)
            {
                getDepositDetails(mStartDate, mEndDate, "", mWhereStr);
            }
            else
            {
                getNoRefundsDetails(mStartDate, mEndDate, mWhereStr);
            }
            mTotalAppliedEndDate = printDepositTotals();
            this.mRow++;
            mCol = 1;

        }


        /// <summary>
        /// Lists deposits posted to accounts whose type ID is 2 or 7 and created within the period.
        /// The total goes to mTotalReceived, the same field that getAllDepositsReceived sets.
        /// </summary>
        private void getAccDepositsReceived()
        {
            string mWhereStr = "";
            string mSelectStr = "";

            this.mExcelView.setRowFontBold(this.mRow);
            this.mExcelView.setCellValue(this.mRow++, this.mCol, "Account Deposits Received");
            this.mRow++;
            printDepositDetailsHeader();
            // The join text is passed through the select-string argument of getDepositDetails, and
            // the accounts table name comes from SdlCache.GetSharedTableName.
            mSelectStr = " LEFT OUTER JOIN " + SdlCache.GetSharedTableName("SdAccounts") + " ON " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID  = SdTransactions.AccountID "
                   + " LEFT OUTER JOIN SdlAccountTypes ON " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountTypeID = SdlAccountTypes.AccountTypeID ";
            mWhereStr = " AND SdTransactions.AccountID IS NOT NULL "
                        + " AND ( " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountTypeID = " + 2 + " OR " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountTypeID    = " + 7 + " ) ";
            // The ORDER BY ends the fragment, so it has to be appended after every filter.
            mWhereStr = mWhereStr + " AND SdTransactions.DateCreated >= @StartDate AND SdTransactions.DateCreated <= @EndDate ORDER BY SdlPaymentTypes.Name, SdTransactions.DateCreated";

            getDepositDetails(mStartDate, mEndDate, mSelectStr, mWhereStr);

            mTotalReceived = printDepositTotals();
            this.mRow++;
            mCol = 1;

        }



    }
}
