/*
 * Closes accounting periods over the SdTransactions table and reports on them, for two kinds of
 * period: month ends (SdlMonthEnds, keyed by MonthEndID) and day ends (SdSalesRecon, keyed by
 * SalesReconID). UpdateMonthEndID and UpdateDayEndID each run inside one SQL transaction. They
 * claim unassigned transactions for a new period and mark reversals. The report and balance
 * methods then select rows by those stamps, by the Debtors_DayEnd and InHouse_DayEnd markers, and
 * by the window between a period's date and its predecessor's date. A period's predecessor is
 * always found as the row with the largest smaller ID, so period order is ID order, and a period
 * must be stamped before it is reported on or rolled forward. Each public method opens its own
 * connection from Utils.newConnection, builds SQL text, and maps readers or DataSets into the
 * structs imported from Structs; some statements pass table names through
 * SdlCache.GetSharedTableName and others name the tables directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SBase;
using static BelraBex.Structs;
using System.Text;
using System.Web.UI.WebControls;

namespace BelraBex
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no in-memory state; everything they
    /// coordinate through lives in the database rows they read and write.
    /// </summary>
    public class SdlMonthEnds
    {
        #region Save Methods
        /// <summary>
        /// Creates the month-end header row for pMonthEndID. In one transaction it stamps that ID
        /// onto every open, uncancelled charge, levy, payment and expense falling on or before
        /// pMonthEndDate. It then records this month end as the reversal period for cancelled
        /// transactions that already belonged to an earlier one. Any failure rolls the whole set
        /// back and rethrows, so either the header and all stamps exist or none do. Each category
        /// is judged on its own date column, as the statements below show.
        /// </summary>
        public static void UpdateMonthEndID(int pMonthEndID, DateTime pMonthEndDate, SdlUser pActiveUser)
        {
            bool lIsOk = false;
            SqlCommand lCommand1;
            SqlCommand lCommand2;
            SqlCommand lCommand3;
            SqlCommand lCommand4;
            SqlCommand lCommand5;
            SqlCommand lCommand6;
            // Stays null until BeginTransaction succeeds, which lets the catch block tell a
            // failure during Open, when there is nothing to roll back, from a failure during the
            // statements.
            SqlTransaction lSQLTrans = null;
            SqlConnection lConnection = Utils.newConnection();

            // All six commands are bound to the same connection object because a SqlTransaction
            // can only be attached to commands on the connection that began it.
            lCommand1 = new SqlCommand("", lConnection);
            lCommand2 = new SqlCommand("", lConnection);
            lCommand3 = new SqlCommand("", lConnection);
            lCommand4 = new SqlCommand("", lConnection);
            lCommand5 = new SqlCommand("", lConnection);
            lCommand6 = new SqlCommand("", lConnection);

            try
            {
                // The ID and the user number are concatenated into the text, while the dates
                // travel as parameters. The same pMonthEndID is written into every statement
                // below, and that is what ties the header row to the transactions it claims.
                lCommand1.CommandText = "INSERT INTO SdlMonthEnds " +
                                        "(MonthEndID,MonthEndDate,DateCreated,UserID) " +
                                        "VALUES (" + pMonthEndID.ToString() + ",@MonthEndDate,@DateCreated," + pActiveUser.UserID.ToString() + ")";

                // Charges and levies are judged by DateEffective. If both ProductID and LevyID are
                // NULL, the OR is unknown and the row is skipped. The MonthEndID IS NULL test
                // means a row already claimed by an earlier month end is never moved.
                lCommand2.CommandText = "UPDATE SdTransactions " +
                                        "SET MonthEndID=" + pMonthEndID.ToString() +
                                        " WHERE MonthEndID IS NULL " +
                                        "AND Cancel_TransactionID IS NULL " +
                                        "AND (ProductID>0 OR LevyID> 0) " +
                                        "AND DateEffective<=@DateEffective";

                // Payments are chosen by when they were entered, not by when they take effect:
                // @BankDate receives pMonthEndDate and is compared with DateCreated. So a payment
                // captured on or before the month-end date but effective next month is claimed by
                // this month end.
                lCommand3.CommandText = "UPDATE SdTransactions " +
                                        "SET MonthEndID=" + pMonthEndID.ToString() +
                                        " WHERE MonthEndID IS NULL " +
                                        "AND Cancel_TransactionID IS NULL " +
                                        "AND PaymentTypeID>0 " +
                                        "AND DateCreated<=@BankDate";

                // Expense rows are split by their type's RepByEffDate flag. This statement claims
                // the types reported by effective date, and the next one claims the others by
                // creation date. The join to SdlExpenseTypes makes the flag available to the WHERE
                // clause.
                lCommand4.CommandText = "UPDATE SdTransactions " +
                                        "SET MonthEndID=" + pMonthEndID.ToString() +
                                        " FROM SdTransactions " +
                                        "INNER JOIN SdlExpenseTypes " +
                                        "ON SdTransactions.ExpenseTypeID=SdlExpenseTypes.ExpenseTypeID " +
                                        "WHERE MonthEndID IS NULL " +
                                        "AND Cancel_TransactionID IS NULL " +
                                        "AND SdTransactions.ExpenseTypeID> 0 " +
                                        "AND DateEffective<=@DateEffective " +
                                        "AND SdlExpenseTypes.RepByEffDate=" + Utils.SQLBoolean(true);

                // Counterpart of the previous statement for types whose flag is false, compared
                // against DateCreated. An expense type whose RepByEffDate column is NULL satisfies
                // neither equality test, so these two statements leave its rows unstamped.
                lCommand5.CommandText = "UPDATE SdTransactions " +
                                        "SET MonthEndID=" + pMonthEndID.ToString() +
                                        " FROM SdTransactions " +
                                        "INNER JOIN SdlExpenseTypes " +
                                        "ON SdTransactions.ExpenseTypeID=SdlExpenseTypes.ExpenseTypeID " +
                                        "WHERE MonthEndID IS NULL " +
                                        "AND Cancel_TransactionID IS NULL " +
                                        "AND SdTransactions.ExpenseTypeID> 0 " +
                                        "AND DateCreated<=@DateCreated " +
                                        "AND SdlExpenseTypes.RepByEffDate=" + Utils.SQLBoolean(false);                                        

                // Marks cancelled transactions that some month end has already claimed. Only rows
                // whose Reversed_MonthEndID is still NULL are touched, so each cancellation is
                // recorded against exactly one month end: the first one run after it. Rows claimed
                // by the statements above are all uncancelled, so they are not affected here.
                lCommand6.CommandText = "UPDATE SdTransactions " +
                                        "SET Reversed_MonthEndID=" + pMonthEndID.ToString() +
                                        " WHERE MonthEndID IS NOT NULL " +
                                        "AND Reversed_MonthEndID IS NULL " +
                                        "AND Cancel_TransactionID IS NOT NULL";

                lConnection.Open();

                // The transaction begins only after Open, and every command must be enlisted
                // explicitly. SqlClient refuses to execute a command on a connection with a
                // pending local transaction unless the command carries that transaction.
                lSQLTrans = lConnection.BeginTransaction();
                lCommand1.Transaction = lSQLTrans;
                lCommand2.Transaction = lSQLTrans;
                lCommand3.Transaction = lSQLTrans;
                lCommand4.Transaction = lSQLTrans;
                lCommand5.Transaction = lSQLTrans;
                lCommand6.Transaction = lSQLTrans;

                lCommand1.Parameters.Add("@MonthEndDate", SqlDbType.DateTime).Value = pMonthEndDate;
                // Only the header's DateCreated uses the current clock. Every selection date below
                // is the caller's month-end date.
                lCommand1.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = DateTime.Now;
                lCommand2.Parameters.Add("@DateEffective", SqlDbType.DateTime).Value = pMonthEndDate;
                lCommand3.Parameters.Add("@BankDate", SqlDbType.DateTime).Value = pMonthEndDate;
                lCommand4.Parameters.Add("@DateEffective", SqlDbType.DateTime).Value = pMonthEndDate;
                lCommand5.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = pMonthEndDate;
                lCommand6.Parameters.Add("@DateChanged", SqlDbType.DateTime).Value = pMonthEndDate;

                // A CommandTimeout of 0 lifts the client-side time limit, so large stamping
                // updates are not cut off after the default thirty seconds.
                lCommand1.CommandTimeout = 0;
                lCommand2.CommandTimeout = 0;
                lCommand3.CommandTimeout = 0;
                lCommand4.CommandTimeout = 0;
                lCommand5.CommandTimeout = 0;
                lCommand6.CommandTimeout = 0;

                // The header goes first, then the four stamping statements, then the reversal
                // marking. The reversal statement only looks at rows with both MonthEndID and
                // Cancel_TransactionID non-NULL. The rows just stamped all have
                // Cancel_TransactionID NULL, so running it last does not pick them up.
                lCommand1.ExecuteNonQuery();
                lCommand2.ExecuteNonQuery();
                lCommand3.ExecuteNonQuery();
                lCommand4.ExecuteNonQuery();
                lCommand5.ExecuteNonQuery();
                lCommand6.ExecuteNonQuery();

                // Commit makes the header and all stamps visible together; before this, only
                // readers using NOLOCK could see the uncommitted stamps.
                lSQLTrans.Commit();
                lIsOk = true;
            }
            catch (Exception ex)
            {
                // Rollback undoes every statement that has run so far on the transaction,
                // including the header insert.
                if (lSQLTrans != null)
                {
                    lSQLTrans.Rollback();
                }

                lIsOk = false;
                // The original exception is kept as InnerException, so the database error text
                // survives the rewrap.
                throw new Exception("Could not save Month End number", ex);
            }
            finally
            {
                // Runs on both success and failure. The connection was created outside the try, so
                // it is closed here rather than by a using block.
                if (lConnection.State == ConnectionState.Open)
                {
                    lConnection.Close();
                }
            }
        }

        /// <summary>
        /// Reports whether any account still has open payments or expenses dated on or before
        /// pMonthEndDate whose amount is not fully matched by live invoice allocations. Open here
        /// means unstamped, uncancelled and not tied to a reservation. The names of those accounts
        /// come back in pAccs, one per line. Ordinary payments are dated by BankDate, Variance and
        /// VarianceSpend payments by DateCreated, and expenses by DateEffective.
        /// </summary>
        public static bool UnallocatedPaymentsOrExpensesExist(DateTime pMonthEndDate, out string pAccs)
        {
            // The out parameter is assigned first because C# requires it on every path. The final
            // return tests this string, so an empty string means no account qualified.
            pAccs = "";
            bool lIsOk = false;
            string lSQL;
            SqlConnection lConnection = Utils.newConnection();
            DataSet lDataSet = new DataSet();
            try
            {
                // The allocation test compares each transaction's Amount with the sum of its
                // non-cancelled SxInvoiceTransaction rows, defaulting to 0. Example: a 500 payment
                // with live allocations of 300 and 200 sums to 500 and is excluded. If the 200
                // allocation is cancelled, the sum is 300 and the account is listed. With no
                // allocations at all, the sum is 0 and any non-zero amount lists it. The inner
                // GROUP BY only collapses repeated AccountIDs; the outer IN already yields each
                // account row once.
                lSQL = "SELECT A.Name " +
                       "FROM SdAccounts A " +
                       "WHERE A.AccountID in (SELECT AccountID " +
                                             "FROM SdTransactions " +
                                             "WHERE MonthEndID IS NULL " +
                                             "AND Cancel_TransactionID IS NULL " +
                                             "AND AccountID IS NOT NULL " +
                                             "AND ReservationID IS NULL " + 
                                             "AND (((PaymentTypeID IS NOT NULL AND BankDate <=@Date AND PaymentTypeID <> " + ((int)Enums.PaymentTypes.Variance).ToString() + " AND PaymentTypeID <> " + ((int)Enums.PaymentTypes.VarianceSpend).ToString() + ") " +
                                             "OR (PaymentTypeID IS NOT NULL AND DateCreated<=@Date AND (PaymentTypeID = " + ((int)Enums.PaymentTypes.Variance).ToString() + "OR PaymentTypeID = " + ((int)Enums.PaymentTypes.VarianceSpend).ToString() + ")) " +                                             
                                             "OR (ExpenseTypeID IS NOT NULL AND DateEffective<=@Date)) " +
                                             "AND Amount <> ISNULL((SELECT SUM(X.Amount) FROM SxInvoiceTransaction X WHERE X.TransactionID=SdTransactions.TransactionID AND X.IsCancelled=" + Utils.SQLBoolean(false) + "),0) " + 
                                             "GROUP BY AccountID)";

                lConnection.Open();
                SqlCommand lSQLCommand = new SqlCommand(lSQL, lConnection);
                SqlDataAdapter lAdapter = new SqlDataAdapter(lSQLCommand);
                // The parameter can be added after the adapter is built because the adapter only
                // executes the command object when Fill runs.
                lSQLCommand.Parameters.Add("@Date", SqlDbType.DateTime).Value = pMonthEndDate;
                lAdapter.Fill(lDataSet);

                // On the success path the connection is closed before the loop, since the rows are
                // already buffered in the DataSet; the catch block covers the failure path.
                lConnection.Close();

                if (lDataSet.Tables != null && lDataSet.Tables.Count > 0 && lDataSet.Tables[0].Rows != null && lDataSet.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0;i < lDataSet.Tables[0].Rows.Count;i++)
                    {
                        // Each name is followed by a newline, so two accounts give "A\nB\n". The
                        // newline is added even for a blank name, so any returned row makes pAccs
                        // non-empty and the method return true.
                        pAccs = pAccs + Utils.SQLObjectGetString(lDataSet.Tables[0].Rows[i][0]) + "\n";
                    }
                }
            }
            catch (Exception ex)
            {
                if (lConnection.State == ConnectionState.Open)
                {
                    lConnection.Close();
                }

                throw new Exception("Could not check if unallocated payments or expenses exist", ex);
            }

            return (!string.IsNullOrEmpty(pAccs));
        }

        /// <summary>
        /// Lists every open payment or expense that is on an account, has no reservation and is not
        /// yet month-ended, whose amount allocations do not fully cover, together with the
        /// uncovered remainder. Unlike UnallocatedPaymentsOrExpensesExist, there is no date limit,
        /// and the allocation rows counted are those marked IsAllocated or IsPayment. Two queries
        /// are read on one connection, and the matching is done in memory by TransactionID.
        /// </summary>
        public static List<DebtorsUnallocatedStruct>GetUnallocatedPaymentsOrExpenses()
        {
            List<DebtorsUnallocatedStruct> lOutput = new List<DebtorsUnallocatedStruct>();
            DebtorsUnallocatedStruct lDebtorsUnallocatedStruct;
            string lSQL;
            SqlConnection lConnection = Utils.newConnection();
            DataSet lDataSet1 = new DataSet();
            DataSet lDataSet2 = new DataSet();
            try
            {
                // First query: every live allocation or payment link whose transaction has no
                // MonthEndID yet, as TransactionID and amount pairs. A transaction can appear here
                // several times, once per allocation row.
                lSQL = "SELECT sx.TransactionID,sx.Amount " +
                       "FROM SxInvoiceTransaction as sx " +
                       "INNER JOIN SdTransactions as trans " +
                       "ON sx.TransactionID=trans.TransactionID " +
                       "WHERE (sx.IsAllocated=" + Utils.SQLBoolean(true) + " OR sx.IsPayment=" + Utils.SQLBoolean(true) + ") " + 
                       " AND sx.IsCancelled =" + Utils.SQLBoolean(false) + " AND trans.MonthEndID IS NULL";

                lConnection.Open();
                SqlCommand lSQLCommand = new SqlCommand(lSQL, lConnection);
                SqlDataAdapter lAdapter = new SqlDataAdapter(lSQLCommand);
                lAdapter.Fill(lDataSet1);                

                // Second query: the candidate transactions. Only the account-name lookup goes
                // through SdlCache.GetSharedTableName; the SdTransactions table in this statement
                // and the first one is named directly.
                lSQL = "SELECT TransactionID,(SELECT acc.Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " acc WHERE acc.AccountID = SdTransactions.AccountID) AS CompanyName,BankDate,DateEffective,DateCreated,Comments,Amount " + 
                        " FROM SdTransactions WHERE MonthEndID IS NULL AND Cancel_TransactionID IS NULL AND (PaymentTypeID IS NOT NULL OR ExpenseTypeID IS NOT NULL) AND AccountID IS NOT NULL AND ReservationID IS NULL";

                // The same open connection is reused; the first adapter has already filled its
                // DataSet, so no reader is still open on it.
                lSQLCommand = new SqlCommand(lSQL, lConnection);
                lAdapter = new SqlDataAdapter(lSQLCommand);

                lAdapter.Fill(lDataSet2);
                lConnection.Close();

                if (lDataSet2.Tables != null)
                {
                    foreach (DataTable lContext in lDataSet2.Tables)
                    {
                        if (lContext.Rows != null)
                        {
                            foreach (DataRow lData in lContext.Rows)
                            {
                                lDebtorsUnallocatedStruct = new DebtorsUnallocatedStruct();
                                lDebtorsUnallocatedStruct.TransactionID = Utils.SQLObjectGetId(lData[0]);
                                lDebtorsUnallocatedStruct.CompanyName = Utils.SQLObjectGetString(lData[1]);
                                lDebtorsUnallocatedStruct.BankDate = Utils.SQLObjectGetDateTime(lData[2]);
                                lDebtorsUnallocatedStruct.DateEffective = Utils.SQLObjectGetDateTime(lData[3]);
                                lDebtorsUnallocatedStruct.DateCreated = Utils.SQLObjectGetDateTime(lData[4]);
                                lDebtorsUnallocatedStruct.Comments = Utils.SQLObjectGetString(lData[5]);
                                lDebtorsUnallocatedStruct.TotalAmountReceived = Utils.SQLObjectGetDecimal(lData[6]);
                                // The unallocated amount starts as the full amount and is reduced
                                // below; TotalAmountReceived keeps the original figure.
                                lDebtorsUnallocatedStruct.UnallocatedAmount = Utils.SQLObjectGetDecimal(lData[6]);

                                if (lDataSet1.Tables != null && lDataSet1.Tables.Count > 0 && lDataSet1.Tables[0].Rows != null)
                                    {
                                    // Every allocation row is scanned for every candidate
                                    // transaction, so the cost grows with the product of the two
                                    // row counts. Example: a 1000 payment with allocations of 400
                                    // and 600 ends at 0; with only the 400 allocation it ends at
                                    // 600.
                                    foreach (DataRow lData1 in lDataSet1.Tables[0].Rows)
                                        {
                                        if (lDebtorsUnallocatedStruct.TransactionID == Utils.SQLObjectGetId(lData1[0]))
                                            {
                                            lDebtorsUnallocatedStruct.UnallocatedAmount = lDebtorsUnallocatedStruct.UnallocatedAmount - Utils.SQLObjectGetDecimal(lData1[1]);
                                            }
                                        }
                                    }

                                // The test is for non-zero rather than positive. An over-allocated
                                // transaction with a negative remainder is listed too; only a
                                // remainder of exactly 0 is dropped.
                                if (lDebtorsUnallocatedStruct.UnallocatedAmount != 0)
                                    {
                                    lOutput.Add(lDebtorsUnallocatedStruct);
                                    }
                                }
                            }
                        }
                    }
            }
            catch (Exception ex)
            {
                // The connection is closed here because the success path closes it explicitly and
                // there is no finally block.
                if (lConnection.State == ConnectionState.Open)
                {
                    lConnection.Close();
                }

                throw new Exception("Could not check if unallocated payments or expenses exist", ex);
            }

            return lOutput;
        }

        /// <summary>
        /// Collects trial-balance data for one period. With pIsMonthEnd true, pReconID is a
        /// MonthEndID against SdlMonthEnds; with false, it is a SalesReconID against SdSalesRecon.
        /// Three statements are built up front and read in order on one connection: per-transaction
        /// GL lines, ledger balance columns, and allocated versus unallocated amounts. Any failure
        /// is logged and rethrown wrapped.
        /// </summary>
        public static TrialBalanceStruct GetTrialBalanceReportData(int pReconID, bool pIsMonthEnd)
        {
            // The ledger movement totals start at zero, so they read as zero when the balance
            // query returns no row.
            TrialBalanceStruct lOutput = new TrialBalanceStruct();
            lOutput.LedgerBalances.Charges = 0;
            lOutput.LedgerBalances.ChargeReversals = 0;
            lOutput.LedgerBalances.Expenses = 0;
            lOutput.LedgerBalances.ExpenseReversals = 0;
            lOutput.LedgerBalances.Payments = 0;
            lOutput.LedgerBalances.PaymentReversals = 0;
            lOutput.LedgerBalances.Deposits = 0;
            lOutput.Transactions = new List<AccountingTransStruct>();
            // Column 0 is the period ID in the chosen mode. The amount and tax columns add the row
            // of any levy whose LevySource_TransactionID points at this transaction, so a levy is
            // folded into the line it was charged on. That scalar subquery needs at most one levy
            // per source row, or SQL Server raises an error. The GL code and description are
            // looked up by payment type, expense type or product, or by levy when there is no
            // product.
            string lGLSQL = "SELECT " + (pIsMonthEnd ? "T.MonthEndID" : "T.SalesReconID") +
                            ",T.TransactionID" +
                            ",T.AccountID" +
                            ",T.ProductID" +
                            ",T.ExpenseTypeID" +
                            ",T.PaymentTypeID" +
                            ",T.InvoiceID" +
                            ",T.DateEffective" +
                            ",ISNULL(T.Amount,0) + ISNULL((SELECT L.Amount FROM " + SdlCache.GetSharedTableName("SdTransactions") + " L (NOLOCK) WHERE L.LevySource_TransactionID = T.TransactionID),0)" +
                            ",(SELECT G.GLAccount FROM " + SdlCache.GetSharedTableName("SdlGlCodes") + " G (NOLOCK) WHERE (T.PaymentTypeID IS NOT NULL AND G.PaymentTypeID = T.PaymentTypeID) OR (T.ExpenseTypeID IS NOT NULL AND G.ExpenseTypeID = T.ExpenseTypeID) OR (T.ProductID IS NOT NULL AND G.ProductID = T.ProductID) OR (T.ProductID IS NULL AND T.LevyID IS NOT NULL AND G.LevyID = T.LevyID))" +
                            ",(SELECT G.GLAccountDescription FROM " + SdlCache.GetSharedTableName("SdlGlCodes") + " G (NOLOCK) WHERE (T.PaymentTypeID IS NOT NULL AND G.PaymentTypeID = T.PaymentTypeID) OR (T.ExpenseTypeID IS NOT NULL AND G.ExpenseTypeID = T.ExpenseTypeID) OR (T.ProductID IS NOT NULL AND G.ProductID = T.ProductID) OR (T.ProductID IS NULL AND T.LevyID IS NOT NULL AND G.LevyID = T.LevyID))" +
                            ",ISNULL(T.Tax1,0) + ISNULL((SELECT L.Tax1 FROM " + SdlCache.GetSharedTableName("SdTransactions") + " L (NOLOCK) WHERE L.LevySource_TransactionID = T.TransactionID),0)" +
                            ",T.Tax1Perc" +
                            ",T.Comments";

            if (pIsMonthEnd)
            {
                // IsReversal for month ends is 0 when the row is not cancelled, or when its own
                // MonthEndID is lower than the cancelling transaction's; otherwise it is 1.
                // Example: a row in month end 7 cancelled by a transaction in 8 reads 0; if the
                // cancelling transaction is also in 7, it reads 1. A NULL MonthEndID on the
                // cancelling row makes the comparison unknown and gives 1.
                lGLSQL += ",(SELECT CASE WHEN ((T.Cancel_TransactionID IS NULL) OR (T.MonthEndID < (SELECT MonthEndID FROM " + SdlCache.GetSharedTableName("SdTransactions") + " SDT (NOLOCK) WHERE SDT.TransactionID = T.Cancel_TransactionID))) THEN (SELECT 0) ELSE (SELECT 1) END) AS 'IsReversal'";
            }
            else
            {
                // Day-end version of the same flag. The ISNULL turns a cancelling row with no
                // SalesReconID into 0. Unless this row's SalesReconID is negative, the result is
                // then 1, the same outcome the month-end form gives for that case.
                lGLSQL += ",(SELECT CASE WHEN ((T.Cancel_TransactionID IS NULL) OR (T.SalesReconID < ISNULL((SELECT SalesReconID FROM " + SdlCache.GetSharedTableName("SdTransactions") + " SDT (NOLOCK) WHERE SDT.TransactionID = T.Cancel_TransactionID),0))) THEN (SELECT 0) ELSE (SELECT 1) END) AS 'IsReversal'";
            }

            // Column 15 flags expenses whose type has ShowRefund set; it is read into IsReFund.
            lGLSQL += ", (SELECT CASE WHEN ((T.ExpenseTypeID IS NOT NULL) AND (T.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(true) + "))) THEN (SELECT 1) ELSE (SELECT 0) END)";


            // Levy rows are excluded as lines of their own because their amounts were already
            // added to their source rows above.
            lGLSQL += " FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE T.LevyID IS NULL AND ";
            if (pIsMonthEnd)
            {
                // Month-end selection has three branches. The first takes rows stamped with this
                // month end. The second takes uncancelled payments from an earlier month end whose
                // DateEffective lies strictly between the previous month end's date and this
                // one's. The third takes rows whose cancelling transaction belongs to this month
                // end. With no earlier month end, the previous-date subquery is NULL, the > test
                // is unknown, and the middle branch selects nothing.
                lGLSQL += "((T.MonthEndID = " + pReconID.ToString() + ") OR ((T.MonthEndID < " + pReconID.ToString() + ") AND ((T.Cancel_TransactionID IS NULL) AND (T.PaymentTypeID IS NOT NULL) AND (T.DateEffective > (SELECT MonthEndDate FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = (SELECT TOP 1 (MonthEndID) FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " ME (NOLOCK) WHERE ME.MonthEndID < " + pReconID.ToString() + " ORDER BY ME.MonthEndID DESC))) AND (T.DateEffective < (SELECT MonthEndDate FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = " + pReconID.ToString() + "))) OR ((T.Cancel_TransactionID IS NOT NULL) AND (T.Cancel_TransactionID IN (SELECT S.TransactionID FROM " + SdlCache.GetSharedTableName("SdTransactions") + " S (NOLOCK) WHERE S.MonthEndID = " + pReconID.ToString() + "))))) ";
            }
            else
            {
                // Day-end selection uses the same three branches over SalesReconID and
                // SdSalesRecon. The middle branch's upper date bound is inclusive here (<=), where
                // the month-end form uses a strict <. So a payment effective exactly at the period
                // date is taken by this branch only in day-end mode.
                lGLSQL += "((T.SalesReconID = " + pReconID.ToString() + ") OR ((T.SalesReconID < " + pReconID.ToString() + ") AND ((T.Cancel_TransactionID IS NULL) AND (T.PaymentTypeID IS NOT NULL) AND (T.DateEffective > (SELECT SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " S (NOLOCK) WHERE S.SalesReconID = (SELECT TOP 1 (SR.SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " SR (NOLOCK) WHERE SR.SalesReconID < " + pReconID.ToString() + " ORDER BY SR.SalesReconID DESC))) AND (T.DateEffective <= (SELECT SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " M (NOLOCK) WHERE M.SalesReconID = " + pReconID.ToString() + "))) OR ((T.Cancel_TransactionID IS NOT NULL) AND (T.Cancel_TransactionID IN (SELECT S.TransactionID FROM " + SdlCache.GetSharedTableName("SdTransactions") + " S (NOLOCK) WHERE S.SalesReconID = " + pReconID.ToString() + "))))) ";
            }



            // @CurrentDate holds the period's own date and bounds every date window in the
            // statement that follows.
            string lMainSQL = "DECLARE @CurrentDate AS DATETIME; SET @CurrentDate = " + (pIsMonthEnd ? "(SELECT MonthEndDate FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = " + pReconID.ToString() + ");" : "(SELECT R.SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID = " + pReconID.ToString() + ");");
            // Each column is a subquery tied to one transaction by
            // S.TransactionID=T.TransactionID. The statement therefore yields one row per matching
            // transaction, with its amount in the column for its kind: charge, expense or payment,
            // each split by whether it is cancelled. Columns 7 to 9 repeat the period row's stored
            // opening balances on every row. The reader below consumes only the first row. Two
            // columns share the alias 'Payments', but the reader goes by ordinal, so the names
            // play no part.
            lMainSQL += " SELECT " +
                "(SELECT SUM(S.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " S (NOLOCK) WHERE S.TransactionID=T.TransactionID AND S.ProductID IS NOT NULL AND S.ExpenseTypeID IS NULL AND S.PaymentTypeID IS NULL AND S.Cancel_TransactionID IS NULL) AS 'Charges'," +
                "(SELECT SUM(S.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " S (NOLOCK) WHERE S.TransactionID=T.TransactionID AND S.ProductID IS NOT NULL AND S.ExpenseTypeID IS NULL AND S.PaymentTypeID IS NULL AND S.Cancel_TransactionID IS NOT NULL) AS 'Charge Reversals'," +
                "(SELECT SUM(S.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " S (NOLOCK) WHERE S.TransactionID=T.TransactionID AND S.ExpenseTypeID IS NOT NULL AND S.Cancel_TransactionID IS NULL) AS 'Expenses'," +
                "(SELECT SUM(S.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " S (NOLOCK) WHERE S.TransactionID=T.TransactionID AND S.ExpenseTypeID IS NOT NULL AND S.Cancel_TransactionID IS NOT NULL) AS 'Expense Reversals'," +
                "(SELECT SUM(S.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " S (NOLOCK) WHERE S.TransactionID=T.TransactionID AND S.PaymentTypeID IS NOT NULL AND S.Cancel_TransactionID IS NULL) AS 'Payments'," +
                "(SELECT SUM(S.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " S (NOLOCK) WHERE S.TransactionID=T.TransactionID AND S.PaymentTypeID IS NOT NULL AND S.Cancel_TransactionID IS not NULL) AS 'Payment Reversals'," +


                "(SELECT SUM(S.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " S (NOLOCK) WHERE S.TransactionID=T.TransactionID AND S.PaymentTypeID IS NOT NULL AND S.Cancel_TransactionID IS NULL AND S.BankDate < @CurrentDate) AS 'Payments'," +
                "(SELECT TB_GuestLedgerOpeningBalance FROM " + SdlCache.GetSharedTableName(pIsMonthEnd ? "SdlMonthEnds" : "SdSalesRecon") + " M (NOLOCK) WHERE M." + (pIsMonthEnd ? "MonthEndID=" : "SalesReconID=") + pReconID.ToString() + ")," +
                "(SELECT TB_Opening FROM " + SdlCache.GetSharedTableName(pIsMonthEnd ? "SdlMonthEnds" : "SdSalesRecon") + " M (NOLOCK) WHERE M." + (pIsMonthEnd ? "MonthEndID=" : "SalesReconID=") + pReconID.ToString() + ")," +
                "(SELECT TB_HotelOpeningBalance FROM " + SdlCache.GetSharedTableName(pIsMonthEnd ? "SdlMonthEnds" : "SdSalesRecon") + " M (NOLOCK) WHERE M." + (pIsMonthEnd ? "MonthEndID=" : "SalesReconID=") + pReconID.ToString() + ")";

            lMainSQL += " FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE ";
            if (pIsMonthEnd)
            {
                // Month-end rows count only when effective after the previous month end's date and
                // on or before this one's. Their invoice must also have no issue date or one later
                // than @CurrentDate; a row with no InvoiceID gets a NULL issue date and passes.
                // With no earlier month end, the lower bound is NULL and no row qualifies.
                lMainSQL += "T.MonthEndID = " + pReconID.ToString() + " AND T.DateEffective <= @CurrentDate AND T.DateEffective > (SELECT MonthEndDate FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = (SELECT TOP 1 (MonthEndID) FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " ME (NOLOCK) WHERE ME.MonthEndID < " + pReconID.ToString() + " ORDER BY ME.MonthEndID DESC)) " +
                    "AND (((SELECT IssueDate FROM " + SdlCache.GetSharedTableName("SdInvoices") + " I (NOLOCK) WHERE I.InvoiceID=T.InvoiceID) IS NULL) OR ((SELECT IssueDate FROM " + SdlCache.GetSharedTableName("SdInvoices") + " I (NOLOCK) WHERE I.InvoiceID=T.InvoiceID) > @CurrentDate))";
            }
            else
            {
                // Day-end version without the invoice test; with no earlier sales recon, the
                // lower-bound subquery is NULL and no row passes.
                lMainSQL += "T.SalesReconID = " + pReconID.ToString() + " AND T.DateEffective <= @CurrentDate AND T.DateEffective > (SELECT R.SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID = (SELECT TOP 1 (SR.SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " SR (NOLOCK) WHERE SR.SalesReconID < " + pReconID.ToString() + " ORDER BY SR.SalesReconID DESC))";
            }


            // Splits this period's uncancelled account transactions by whether they carry an
            // InvoiceID. Again the statement gives one row per transaction, with the amount in one
            // of the two columns; only the first row is read below.
            string lAllocatedSQL = "SELECT (SELECT SUM(S.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " S (NOLOCK) WHERE S.TransactionID=T.TransactionID AND InvoiceID IS NOT NULL) AS 'Allocated'," +
                                   "(SELECT SUM(S.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " S (NOLOCK) WHERE S.TransactionID=T.TransactionID AND InvoiceID IS NULL) AS 'Un-Allocated' " +
                                   "FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE " + (pIsMonthEnd ? "T.MonthEndID = " + pReconID.ToString() : "T.SalesReconID = " + pReconID.ToString()) + " AND T.AccountID IS NOT NULL AND T.Cancel_TransactionID IS NULL";
            try
            {
                // The three commands run one after another on one connection. Each reader is
                // disposed by its using block before the next command executes, which SqlClient
                // requires unless multiple active result sets are enabled.
                using (SqlConnection lConnection = Utils.newConnection())
                {
                    lConnection.Open();
                    using (SqlCommand lSQLCommand = new SqlCommand(lGLSQL, lConnection))
                    {
                        using (SqlDataReader lReader = lSQLCommand.ExecuteReader())
                        {
                            while (lReader.Read())
                            {
                                // Fields are read by position, following the SELECT list built
                                // above from column 0, the period ID, to column 15, the refund
                                // flag.
                                AccountingTransStruct lStruct = new AccountingTransStruct();
                                lStruct.ReconID = Utils.SQLGetId(lReader, 0);
                                lStruct.TransactionID = Utils.SQLGetId(lReader, 1);
                                lStruct.AccountID = Utils.SQLGetId(lReader, 2);
                                lStruct.ProductID = Utils.SQLGetId(lReader, 3);
                                lStruct.ExpenseTypeID = Utils.SQLGetId(lReader, 4);
                                lStruct.PaymentTypeID = Utils.SQLGetId(lReader, 5);
                                lStruct.InvoiceID = Utils.SQLGetId(lReader, 6);
                                lStruct.EffectiveDate = Utils.SQLGetDateTime(lReader, 7);
                                lStruct.Amount = Utils.SQLGetDecimal(lReader, 8);
                                lStruct.GLCode = Utils.SQLGetString(lReader, 9);
                                lStruct.GLDescription = Utils.SQLGetString(lReader, 10);
                                lStruct.TaxAmount = Utils.SQLGetDecimal(lReader, 11);
                                // This helper takes the column value itself rather than the reader
                                // and an index.
                                lStruct.TaxPercentage = Utils.SQLGetDouble(lReader[12]);
                                // The stored amount includes tax, so the tax, levy tax included,
                                // is taken off: an amount of 115 with tax of 15 is reported as
                                // 100.
                                lStruct.Amount -= lStruct.TaxAmount;
                                lStruct.Description = Utils.SQLGetString(lReader, 13);
                                // A NULL flag reads as false; otherwise the 0 or 1 from the CASE
                                // is converted.
                                lStruct.IsReversal = (!lReader.IsDBNull(14) && Convert.ToBoolean(lReader.GetValue(14)));

                                lStruct.IsReFund = (!lReader.IsDBNull(15) && Convert.ToBoolean(lReader.GetValue(15)));

                                lOutput.Transactions.Add(lStruct);
                            }
                        }
                    }

                    using (SqlCommand lSQLCommand = new SqlCommand(lMainSQL, lConnection))
                    {
                        using (SqlDataReader lReader = lSQLCommand.ExecuteReader())
                        {
                            // Only the first row of the balance query is used. If the query
                            // matched no transaction, the zeros set at the top remain.
                            if (lReader.Read())
                            {
                                lOutput.LedgerBalances.Charges = Utils.SQLGetDecimal(lReader, 0);
                                lOutput.LedgerBalances.ChargeReversals = Utils.SQLGetDecimal(lReader, 1);
                                lOutput.LedgerBalances.Expenses = Utils.SQLGetDecimal(lReader, 2);
                                lOutput.LedgerBalances.ExpenseReversals = Utils.SQLGetDecimal(lReader, 3);
                                lOutput.LedgerBalances.Payments = Utils.SQLGetDecimal(lReader, 4);
                                lOutput.LedgerBalances.PaymentReversals = Utils.SQLGetDecimal(lReader, 5);

                                // Column 6 is the second 'Payments' column, uncancelled payments
                                // banked before the period date, and it is stored as Deposits.
                                lOutput.LedgerBalances.Deposits = Utils.SQLGetDecimal(lReader, 6);

                                lOutput.LedgerBalances.OpeningBalance = Utils.SQLGetDecimal(lReader, 7);
                                lOutput.LedgerBalances.TBOpeningBalance = Utils.SQLGetDecimal(lReader, 8);
                                lOutput.LedgerBalances.HotelOpeningBalance = Utils.SQLGetDecimal(lReader, 9);
                            }
                        }
                    }

                    using (SqlCommand lSQLCommand = new SqlCommand(lAllocatedSQL, lConnection))
                    {
                        using (SqlDataReader lReader = lSQLCommand.ExecuteReader())
                        {
                            // As above, only the first row is read; with no rows, the allocated
                            // and unallocated totals keep whatever the struct held.
                            if (lReader.Read())
                            {
                                lOutput.LedgerBalances.ARAllocatedPayments = Utils.SQLGetDecimal(lReader, 0);
                                lOutput.LedgerBalances.ARUnAllocatedPayments = Utils.SQLGetDecimal(lReader, 1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged before the rethrow, so the cause is recorded even if the
                // caller discards the wrapped exception.
                Utils.WriteLog(ex);
                throw new Exception("Could not load Trial Balance Data", ex);
            }

            return lOutput;
        }

        /// <summary>
        /// Sets the three trial-balance opening figures of one period, month end or sales recon per
        /// pIsMonthEnd, from the caller. It recomputes that period's closing figures from its
        /// transactions, then walks forward through every later period of the same kind. At each
        /// step it copies the predecessor's closings into the next period's openings and
        /// recomputes. Each step is a separate batch on one connection, and the next-ID query that
        /// ends every batch drives the walk. Errors are logged and rethrown wrapped.
        /// </summary>
        public static bool UpdateTBBalances(int pReconID, bool pIsMonthEnd, decimal pGL_Opening, decimal pTB_Opening, decimal pHotel_Opening)
        {
            bool lIsOk = false;

            try
            {
                // First batch: writes the caller's openings into the period row through
                // parameters, then loads @CurrentDate from that row. @GLAmount sums the period's
                // transactions effective after the previous period's date and on or before
                // @CurrentDate, defaulting to 0 when nothing qualifies.
                string lSQL = "DECLARE @CurrentDate AS DATETIME; DECLARE @GLAmount AS DECIMAL(18,2); " +
                              "DECLARE @TBAmount AS DECIMAL(18,2); DECLARE @HotelAmount AS DECIMAL(18,2); " +
                              "UPDATE " + SdlCache.GetSharedTableName(pIsMonthEnd ? "SdlMonthEnds" : "SdSalesRecon") + " SET TB_GuestLedgerOpeningBalance = @GL_Opening,TB_Opening = @TB_Opening,TB_HotelOpeningBalance = @Hotel_Opening WHERE " + (pIsMonthEnd ? "MonthEndID=" : "SalesReconID=") + pReconID.ToString() + "; " +
                              "SET @CurrentDate = " + (pIsMonthEnd ? "(SELECT MonthEndDate FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = " + pReconID.ToString() : "(SELECT R.SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID = " + pReconID.ToString()) + "); " +
                              "SET @GLAmount = ISNULL((SELECT SUM(T.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE ";
                if (pIsMonthEnd)
                {
                    // The month-end form also requires each counted row's invoice to be unissued
                    // or issued after @CurrentDate; with no earlier month end, the lower bound is
                    // NULL and @GLAmount falls back to 0.
                    lSQL += "T.MonthEndID = " + pReconID.ToString() + " AND T.DateEffective <= @CurrentDate AND T.DateEffective > (SELECT MonthEndDate FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = (SELECT TOP 1 (MonthEndID) FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " ME (NOLOCK) WHERE ME.MonthEndID < " + pReconID.ToString() + " ORDER BY ME.MonthEndID DESC)) " +
                            "AND (((SELECT IssueDate FROM " + SdlCache.GetSharedTableName("SdInvoices") + " I (NOLOCK) WHERE I.InvoiceID=T.InvoiceID) IS NULL) OR ((SELECT IssueDate FROM " + SdlCache.GetSharedTableName("SdInvoices") + " I (NOLOCK) WHERE I.InvoiceID=T.InvoiceID) > @CurrentDate))),0); ";
                }
                else
                {
                    // The day-end form has no invoice test; with no earlier recon, the NULL lower
                    // bound likewise leaves @GLAmount at 0.
                    lSQL += "T.SalesReconID = " + pReconID.ToString() + " AND T.DateEffective <= @CurrentDate AND T.DateEffective > (SELECT R.SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID = (SELECT TOP 1 (SR.SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " SR (NOLOCK) WHERE SR.SalesReconID < " + pReconID.ToString() + " ORDER BY SR.SalesReconID DESC))),0); ";
                }

                lSQL += "SET @TBAmount = ";
                // @TBAmount adds three sums over transactions whose SalesReconID equals pReconID:
                // charges and levies, expenses, and payments, each defaulting to 0. Example:
                // charges of 1000, expenses of -50 and payments of -800 give 150, so TB_Closing
                // becomes TB_Opening plus 150.
                lSQL += "((ISNULL((SELECT SUM(T.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T WHERE T.SalesReconID = " + pReconID.ToString() + " AND (T.ProductID IS NOT NULL OR T.LevyID IS NOT NULL)), 0)) + " +
                          "(ISNULL((SELECT SUM(T.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T WHERE T.SalesReconID = " + pReconID.ToString() + " AND T.ExpenseTypeID IS NOT NULL), 0)) + " +
                          "(ISNULL((SELECT SUM(T.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T WHERE T.SalesReconID = " + pReconID.ToString() + " AND T.PaymentTypeID IS NOT NULL), 0))); ";

                lSQL += "SET @HotelAmount = ";
                // @HotelAmount is the sum of payments effective after the period date, defaulting
                // to 0, plus @GLAmount. It must be set after @GLAmount, which it reads.
                lSQL += "((ISNULL((SELECT SUM(T.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T WHERE T.SalesReconID = " + pReconID.ToString() + " AND T.PaymentTypeID IS NOT NULL" + (pIsMonthEnd ? " AND T.DateEffective > (SELECT MonthEndDate FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = " + pReconID.ToString() + ")" : " AND T.DateEffective > (SELECT R.SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID = " + pReconID.ToString() + ")") + "), 0)) + @GLAmount); ";
                // Each closing is opening plus movement, with a NULL opening counted as 0: a
                // guest-ledger opening of 1200 and an @GLAmount of 300 give 1500. Revenue,
                // non-revenue and deposit figures are stored net of Tax1, and deposits are
                // payments whose DateEffective is later than their BankDate.
                lSQL += "UPDATE " + SdlCache.GetSharedTableName(pIsMonthEnd ? "SdlMonthEnds" : "SdSalesRecon") + " SET " +
                        "TB_GuestLedgerClosingBalance = (ISNULL(TB_GuestLedgerOpeningBalance,0) + @GLAmount) , " +
                        "TB_Revenue = ISNULL((SELECT SUM(Amount - Tax1) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " (NOLOCK)  WHERE SalesReconID=" + pReconID.ToString() + " AND ExpenseTypeID IS NULL AND PaymentTypeID IS NULL AND ProductID IS NOT NULL), 0), " +
                        "TB_NonRevenue = ISNULL((SELECT SUM(Amount - Tax1) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " (NOLOCK)  WHERE SalesReconID=" + pReconID.ToString() + " AND ExpenseTypeID IS NOT NULL AND PaymentTypeID IS NULL AND ProductID IS NULL), 0), " +

                                 "TB_Deposit = ISNULL((SELECT SUM(Amount - Tax1) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " (NOLOCK)  WHERE SalesReconID=" + pReconID.ToString() + " AND ExpenseTypeID IS NULL AND PaymentTypeID IS NOT NULL AND ProductID IS NULL AND DateEffective > BankDate), 0)," +
                        "TB_HotelClosingBalance = (ISNULL(TB_HotelOpeningBalance,0) + @HotelAmount) , " +
                        "TB_Closing = (ISNULL(TB_Opening,0) + @TBAmount) " +
                        "WHERE " + (pIsMonthEnd ? "MonthEndID=" : "SalesReconID=") + pReconID.ToString() + "; ";

                // Ends the batch by returning the next higher period ID of the same kind. MIN over
                // no rows still returns one row holding NULL, which ISNULL turns into 0, so the
                // caller always gets a row and 0 means there is no later period.
                lSQL += "SELECT ISNULL((MIN(" + (pIsMonthEnd ? "MonthEndID" : "SalesReconID") + ")),0) FROM " + SdlCache.GetSharedTableName(pIsMonthEnd ? "SdlMonthEnds" : "SdSalesRecon") + " (NOLOCK) WHERE " + (pIsMonthEnd ? "MonthEndID" : "SalesReconID") + " > " + pReconID.ToString() + ";";

                using (SqlConnection lConnection = Utils.newConnection())
                {
                    // Starts at the edited period; the first batch replaces it with the next ID,
                    // or with 0.
                    int lCurrID = pReconID;
                    lConnection.Open();
                    using (SqlCommand lSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        lSQLCommand.Parameters.Add("@GL_Opening", SqlDbType.Decimal).Value = pGL_Opening;
                        lSQLCommand.Parameters.Add("@TB_Opening", SqlDbType.Decimal).Value = pTB_Opening;
                        lSQLCommand.Parameters.Add("@Hotel_Opening", SqlDbType.Decimal).Value = pHotel_Opening;

                        using (SqlDataReader lReader = lSQLCommand.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                lCurrID = Utils.SQLGetId(lReader, 0);
                            }
                        }
                    }

                    // Each pass recomputes one later period and fetches the one after it. Periods
                    // are therefore processed in ascending ID order, and each pass sees its
                    // predecessor's freshly written closings. The batches are not wrapped in a
                    // transaction, so each update is committed as it runs.
                    while (lCurrID > 0)
                    {
                        // The openings of lCurrID are copied from the closing columns of the
                        // period with the largest smaller ID, which is the period written on the
                        // previous pass. Revenue, non-revenue and deposit are recomputed in this
                        // same UPDATE, whereas the first batch sets them together with the
                        // closings.
                        lSQL = "DECLARE @CurrentDate AS DATETIME; DECLARE @GLAmount AS DECIMAL(18,2); " +
                              "DECLARE @TBAmount AS DECIMAL(18,2); DECLARE @HotelAmount AS DECIMAL(18,2); " +
                              "UPDATE " + SdlCache.GetSharedTableName(pIsMonthEnd ? "SdlMonthEnds" : "SdSalesRecon") + " SET TB_GuestLedgerOpeningBalance = " + (pIsMonthEnd ? "(SELECT M.TB_GuestLedgerClosingBalance FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = (SELECT TOP 1 (MonthEndID) FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " ME (NOLOCK) WHERE ME.MonthEndID < " + lCurrID.ToString() + " ORDER BY ME.MonthEndID DESC))" : "(SELECT R.TB_GuestLedgerClosingBalance FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID = (SELECT TOP 1 (SR.SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " SR (NOLOCK) WHERE SR.SalesReconID < " + lCurrID.ToString() + " ORDER BY SR.SalesReconID DESC))") + ", " +
                              "TB_Revenue = ISNULL((SELECT SUM(Amount - Tax1) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " (NOLOCK) WHERE SalesReconID=" + lCurrID.ToString() + " AND ExpenseTypeID IS NULL AND PaymentTypeID IS NULL AND ProductID IS NOT NULL), 0), " +
                              "TB_NonRevenue = ISNULL((SELECT SUM(Amount - Tax1) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " (NOLOCK) WHERE SalesReconID=" + lCurrID.ToString() + " AND ExpenseTypeID IS NOT NULL AND PaymentTypeID IS NULL AND ProductID IS NULL), 0), " +

                                 "TB_Deposit = ISNULL((SELECT SUM(Amount - Tax1) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " (NOLOCK) WHERE SalesReconID=" + lCurrID.ToString() + " AND ExpenseTypeID IS NULL AND PaymentTypeID IS NOT NULL AND ProductID IS NULL AND DateEffective > BankDate), 0)," +
                              "TB_HotelOpeningBalance = " + (pIsMonthEnd ? "(SELECT M.TB_HotelClosingBalance FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = (SELECT TOP 1 (MonthEndID) FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " ME (NOLOCK) WHERE ME.MonthEndID < " + lCurrID.ToString() + " ORDER BY ME.MonthEndID DESC))" : "(SELECT R.TB_HotelClosingBalance FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID = (SELECT TOP 1 (SR.SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " SR (NOLOCK) WHERE SR.SalesReconID < " + lCurrID.ToString() + " ORDER BY SR.SalesReconID DESC))") + "," +
                              "TB_Opening = " + (pIsMonthEnd ? "(SELECT M.TB_Closing FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = (SELECT TOP 1 (MonthEndID) FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " ME (NOLOCK) WHERE ME.MonthEndID < " + lCurrID.ToString() + " ORDER BY ME.MonthEndID DESC))" : "(SELECT R.TB_Closing FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID = (SELECT TOP 1 (SR.SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " SR (NOLOCK) WHERE SR.SalesReconID < " + lCurrID.ToString() + " ORDER BY SR.SalesReconID DESC))") + " " +
                              "WHERE " + (pIsMonthEnd ? "MonthEndID=" : "SalesReconID=") + lCurrID.ToString() + "; " +
                              "SET @CurrentDate = " + (pIsMonthEnd ? "(SELECT MonthEndDate FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = " + lCurrID.ToString() : "(SELECT R.SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID = " + lCurrID.ToString()) + "); " +
                              "SET @GLAmount = ISNULL((SELECT SUM(T.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE ";
                        if (pIsMonthEnd)
                        {
                            // The GL movement window uses lCurrID and its own predecessor, exactly
                            // as the first batch did for pReconID.
                            lSQL += "T.MonthEndID = " + lCurrID.ToString() + " AND T.DateEffective <= @CurrentDate AND T.DateEffective > (SELECT MonthEndDate FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = (SELECT TOP 1 (MonthEndID) FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " ME (NOLOCK) WHERE ME.MonthEndID < " + lCurrID.ToString() + " ORDER BY ME.MonthEndID DESC)) " +
                                         "AND (((SELECT IssueDate FROM " + SdlCache.GetSharedTableName("SdInvoices") + " I (NOLOCK) WHERE I.InvoiceID=T.InvoiceID) IS NULL) OR ((SELECT IssueDate FROM " + SdlCache.GetSharedTableName("SdInvoices") + " I (NOLOCK) WHERE I.InvoiceID=T.InvoiceID) > @CurrentDate))),0); ";
                        }
                        else
                        {
                            lSQL += "T.SalesReconID = " + lCurrID.ToString() + " AND T.DateEffective <= @CurrentDate AND T.DateEffective > (SELECT R.SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID = (SELECT TOP 1 (SR.SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " SR (NOLOCK) WHERE SR.SalesReconID < " + lCurrID.ToString() + " ORDER BY SR.SalesReconID DESC))),0); ";
                        }

                        lSQL += "SET @TBAmount = ";
                        lSQL += "((ISNULL((SELECT SUM(T.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T WHERE T.SalesReconID = " + lCurrID.ToString() + " AND (T.ProductID IS NOT NULL OR T.LevyID IS NOT NULL)), 0)) + " +
                                  "(ISNULL((SELECT SUM(T.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T WHERE T.SalesReconID = " + lCurrID.ToString() + " AND T.ExpenseTypeID IS NOT NULL), 0)) + " +
                                  "(ISNULL((SELECT SUM(T.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T WHERE T.SalesReconID = " + lCurrID.ToString() + " AND T.PaymentTypeID IS NOT NULL), 0))); ";

                        lSQL += "SET @HotelAmount = ";
                        lSQL += "((ISNULL((SELECT SUM(T.Amount) FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T WHERE T.SalesReconID = " + lCurrID.ToString() + " AND T.PaymentTypeID IS NOT NULL" + (pIsMonthEnd ? " AND T.DateEffective > (SELECT MonthEndDate FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " M (NOLOCK) WHERE M.MonthEndID = " + lCurrID.ToString() + ")" : " AND T.DateEffective > (SELECT R.SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID = " + lCurrID.ToString() + ")") + "), 0)) + @GLAmount); ";
                        // This UPDATE has to follow the opening UPDATE in the same batch because
                        // it reads the openings just written. Example: if the previous period
                        // closed at 1200 and this period's movement is 300, the opening becomes
                        // 1200 and the closing 1500, which the next pass copies forward.
                        lSQL += "UPDATE " + SdlCache.GetSharedTableName(pIsMonthEnd ? "SdlMonthEnds" : "SdSalesRecon") + " SET " +
                                "TB_GuestLedgerClosingBalance = (ISNULL(TB_GuestLedgerOpeningBalance,0) + @GLAmount) ," +
                                "TB_HotelClosingBalance = (ISNULL(TB_HotelOpeningBalance,0) + @HotelAmount) , " +
                                "TB_Closing = (ISNULL(TB_Opening,0) + @TBAmount) " +
                                "WHERE " + (pIsMonthEnd ? "MonthEndID=" : "SalesReconID=") + lCurrID.ToString() + ";";
                        // Supplies the next lCurrID; 0 when lCurrID was the last period, which
                        // stops the loop.
                        lSQL += "SELECT ISNULL((MIN(" + (pIsMonthEnd ? "MonthEndID" : "SalesReconID") + ")),0) FROM " + SdlCache.GetSharedTableName(pIsMonthEnd ? "SdlMonthEnds" : "SdSalesRecon") + " (NOLOCK) WHERE " + (pIsMonthEnd ? "MonthEndID" : "SalesReconID") + " > " + lCurrID.ToString() + ";";

                        using (SqlCommand lSQLCommand = new SqlCommand(lSQL, lConnection))
                        {
                            using (SqlDataReader lReader = lSQLCommand.ExecuteReader())
                            {
                                if (lReader.Read())
                                {
                                    lCurrID = Utils.SQLGetId(lReader, 0);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
                throw new Exception("Could not update Trial Balance balances", ex);
            }

            return lIsOk;
        }

        /// <summary>
        /// Delegates the sales-recon balance update to the stored procedure UpdateReconBalances,
        /// passing the recon ID and the two opening figures. It returns true once the procedure has
        /// run. Failures are logged and rethrown wrapped, so false never reaches a caller.
        /// </summary>
        public static bool UpdateReconBalances(int pReconID, decimal pOpeningBalance, decimal pDebtorLedgerOpening)
        {
            bool lIsOk = false;

            try
            {
                using (SqlConnection lConnection = Utils.newConnection())
                {
                    using (SqlCommand lSQLCommand = new SqlCommand("UpdateReconBalances", lConnection))
                    {
                        lSQLCommand.Parameters.Add("@SalesReconID", SqlDbType.Int).Value = pReconID;
                        lSQLCommand.Parameters.Add("@DebtorLedgerOpening", SqlDbType.Decimal).Value = pDebtorLedgerOpening;
                        lSQLCommand.Parameters.Add("@OpeningBalance", SqlDbType.Decimal).Value = pOpeningBalance;

                        // The command text is only a procedure name, so CommandType must be
                        // StoredProcedure for SqlClient to call it with the named parameters.
                        lSQLCommand.CommandType = CommandType.StoredProcedure;
                        lSQLCommand.CommandTimeout = 0;

                        lConnection.Open();
                        lSQLCommand.ExecuteNonQuery();
                    }
                }

                lIsOk = true;
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
                throw new Exception("Could not update Trial Balance balances", ex);
            }

            return lIsOk;
        }

        /// <summary>
        /// Closes one day, all inside one SQL transaction. It inserts the SdSalesRecon row for
        /// pReconID, stamps open transactions by category and marks reversals. It then assigns the
        /// debtor and in-house ledger day-end markers and computes the recon's totals and ledger
        /// closing balances. The execution order further down differs from the declaration order,
        /// and it matters, because later statements read columns that earlier ones write. After the
        /// commit, pDoClosingStock triggers StockClose.CloseStock for pCreatedUserID.
        /// </summary>
        public static void UpdateDayEndID(int pReconID, bool pIncludeAccomm, DateTime pReconDate, int pCreatedUserID, bool pDoClosingStock)
        {
            bool lIsOk = false;
            SqlCommand lCommand1;
            SqlCommand lCommand2;
            SqlCommand lCommand3;
            SqlCommand lCommand4;
            SqlCommand lCommand5;
            SqlCommand lCommand6;
            SqlCommand lCommand8;
            SqlCommand lCommand9;
            SqlCommand lCommand10;
            SqlCommand lCommand11;
            SqlCommand lCommand12;
            SqlCommand lCommand13;
            SqlCommand lCommand14;
            SqlTransaction lSQLTrans = null;
            SqlConnection lConnection = Utils.newConnection();

            lCommand1 = new SqlCommand("", lConnection);
            lCommand2 = new SqlCommand("", lConnection);
            lCommand3 = new SqlCommand("", lConnection);
            lCommand4 = new SqlCommand("", lConnection);
            lCommand5 = new SqlCommand("", lConnection);
            lCommand6 = new SqlCommand("", lConnection);
            lCommand8 = new SqlCommand("", lConnection);
            lCommand9 = new SqlCommand("", lConnection);
            lCommand10 = new SqlCommand("", lConnection);
            lCommand11 = new SqlCommand("", lConnection);
            lCommand12 = new SqlCommand("", lConnection);
            lCommand13 = new SqlCommand("", lConnection);
            lCommand14 = new SqlCommand("", lConnection);

            try
            {
                // The amount columns start at zero; the totals and ledger statements fill them
                // later in the same transaction. CreatedDate comes from the database server clock
                // through GETDATE().
                lCommand1.CommandText = "INSERT INTO SdSalesRecon " +
                                        "(SalesReconID,SalesReconDate,GuestAmount,DebtorAmount,DepositAmount,CreatedUserID,CreatedDate) " +
                                        "VALUES (" + pReconID.ToString() + ",@SalesReconDate,0.00,0.00,0.00," + pCreatedUserID.ToString() + ",GETDATE())";

                // Accommodation-type products, meaning any product whose type is not
                // NonAccommodation. Its @DateEffective depends on pIncludeAccomm, which is set
                // further down: either midnight of the recon date or midnight of the day before.
                lCommand4.CommandText = "UPDATE SdTransactions " +
                                        "SET SalesReconID=" + pReconID.ToString() +
                                        " WHERE SalesReconID IS NULL " +
                                        "AND Cancel_TransactionID IS NULL " +
                                        "AND DateEffective<=@DateEffective " + 
                                        "AND ProductID IN (SELECT SdlProducts.ProductID FROM SdlProducts WHERE SdlProducts.ProductTypeID " + 
                                        "IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType<>" + ((int)Enums.ProductTypeTypes.NonAccommodation).ToString() + "))";

                // Non-accommodation products use the full recon date and time, so a sale effective
                // earlier on the recon day is claimed even when accommodation for that day is held
                // back.
                lCommand9.CommandText = "UPDATE SdTransactions " +
                                        "SET SalesReconID=" + pReconID.ToString() +
                                        " WHERE SalesReconID IS NULL " +
                                        "AND Cancel_TransactionID IS NULL " +
                                        "AND DateEffective<=@DateEffective " +
                                        "AND ProductID IN (SELECT SdlProducts.ProductID FROM SdlProducts WHERE SdlProducts.ProductTypeID " +
                                        "IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + ((int)Enums.ProductTypeTypes.NonAccommodation).ToString() + "))";

                // Levies are claimed by effective date against the full recon date and time.
                lCommand10.CommandText = "UPDATE SdTransactions " +
                                        "SET SalesReconID=" + pReconID.ToString() +
                                        " WHERE SalesReconID IS NULL " +
                                        "AND Cancel_TransactionID IS NULL " +
                                        "AND LevyID>0 " +
                                        "AND DateEffective<=@DateEffective";

                // Payments are claimed by creation date, like the month-end payment rule.
                lCommand11.CommandText = "UPDATE SdTransactions " +
                                        "SET SalesReconID=" + pReconID.ToString() +
                                        " WHERE SalesReconID IS NULL " +
                                        "AND Cancel_TransactionID IS NULL " +
                                        "AND PaymentTypeID>0 " +
                                        "AND DateCreated<=@BankDate";

                // Expense types with ShowRefund set, and the four discount and variance types
                // listed, are claimed by DateCreated whatever their RepByEffDate flag says. This
                // runs before the two statements below, so the rows it claims no longer have a
                // NULL SalesReconID and cannot be claimed again.
                lCommand12.CommandText = "UPDATE SdTransactions " +
                                        "SET SalesReconID=" + pReconID.ToString() +
                                        " FROM SdTransactions " +
                                        "INNER JOIN SdlExpenseTypes " +
                                        "ON SdTransactions.ExpenseTypeID=SdlExpenseTypes.ExpenseTypeID " +
                                        "WHERE SalesReconID IS NULL " +
                                        "AND Cancel_TransactionID IS NULL " +
                                        "AND SdTransactions.ExpenseTypeID> 0 " +
                                        "AND DateCreated<=@DateCreated " +
                                        "AND " +
                                        "((SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(true) + ") OR " +
                                        "(SdlExpenseTypes.ExpenseTypeID=" + ((int)Enums.ExpenseTypes.Discount).ToString() + ") OR " +
                                        "(SdlExpenseTypes.ExpenseTypeID=" + ((int)Enums.ExpenseTypes.DiscountSpend).ToString() + ") OR " +
                                        "(SdlExpenseTypes.ExpenseTypeID=" + ((int)Enums.ExpenseTypes.VarianceCharge).ToString() + ") OR " +
                                        "(SdlExpenseTypes.ExpenseTypeID=" + ((int)Enums.ExpenseTypes.VarianceSpend).ToString() + "))"; 

                // The remaining types reported by effective date: RepByEffDate true, ShowRefund
                // false, and not one of the four excluded types.
                lCommand13.CommandText = "UPDATE SdTransactions " +
                                        "SET SalesReconID=" + pReconID.ToString() +
                                        " FROM SdTransactions " +
                                        "INNER JOIN SdlExpenseTypes " +
                                        "ON SdTransactions.ExpenseTypeID=SdlExpenseTypes.ExpenseTypeID " +
                                        "WHERE SalesReconID IS NULL " +
                                        "AND Cancel_TransactionID IS NULL " +
                                        "AND SdTransactions.ExpenseTypeID> 0 " +
                                        "AND DateEffective<=@DateEffective " +
                                        "AND SdlExpenseTypes.RepByEffDate=" + Utils.SQLBoolean(true) + " " +
                                        "AND ((SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(false) + ") AND " +
                                        "(SdlExpenseTypes.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.Discount).ToString() + ") AND " +
                                        "(SdlExpenseTypes.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.DiscountSpend).ToString() + ") AND " +
                                        "(SdlExpenseTypes.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.VarianceCharge).ToString() + ") AND " +
                                        "(SdlExpenseTypes.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.VarianceSpend).ToString() + "))";  

                // Types with RepByEffDate false, by DateCreated. This overlaps the ShowRefund and
                // discount rule above, but those rows were already claimed there under the same
                // date test, so the outcome is the same.
                lCommand14.CommandText = "UPDATE SdTransactions " +
                                        "SET SalesReconID=" + pReconID.ToString() +
                                        " FROM SdTransactions " +
                                        "INNER JOIN SdlExpenseTypes " +
                                        "ON SdTransactions.ExpenseTypeID=SdlExpenseTypes.ExpenseTypeID " +
                                        "WHERE SalesReconID IS NULL " +
                                        "AND Cancel_TransactionID IS NULL " +
                                        "AND SdTransactions.ExpenseTypeID> 0 " +
                                        "AND DateCreated<=@DateCreated " +
                                        "AND SdlExpenseTypes.RepByEffDate=" + Utils.SQLBoolean(false);

                // Records this recon as the reversal recon for cancelled transactions that were
                // already in an earlier recon and had no reversal recon yet, so each cancellation
                // is counted in only one recon.
                lCommand8.CommandText = "UPDATE SdTransactions " +
                                        "SET Reversed_SalesReconID=" + pReconID.ToString() +
                                        " WHERE SalesReconID IS NOT NULL " +
                                        "AND Reversed_SalesReconID IS NULL " +
                                        "AND Cancel_TransactionID IS NOT NULL";

                // In-house marking. A reservation transaction that is already in some recon up to
                // this one and not yet marked gets this recon's ID when three conditions hold. The
                // guest arrived by the recon date. The guest departs after the previous recon
                // date, or there is no previous recon. The reservation is still active or was
                // cancelled after the recon date. This statement runs after the debtor marking,
                // not before it.
                lCommand2.CommandText = "DECLARE @PrevSalesReconDate AS DATETIME; SET @PrevSalesReconDate = (SELECT TOP 1 (SalesReconDate) FROM SdSalesRecon R WHERE R.SalesReconID < @SalesReconID ORDER BY R.SalesReconID DESC); " +
                                        "UPDATE SdTransactions SET InHouse_DayEnd = @SalesReconID WHERE InHouse_DayEnd = 0 AND SalesReconID IS NOT NULL AND SalesReconID <= @SalesReconID AND SdTransactions.ReservationID IS NOT NULL AND " +
                                        "((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND ((SELECT DateDepart FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID) > @PrevSalesReconDate))) " +
                                        "AND ((SELECT DateArrival FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID) <= @SalesReconDate) " +
                                        "AND (((SELECT IsActive FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID) = " + Utils.SQLBoolean(true) + ") OR (((SELECT CancelDate FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID) > @SalesReconDate)));";

                // Debtor marking applies to rows not reversed at or before this recon, in four
                // cases. Non-reservation rows of this recon. Rows already marked in-house whose
                // guest arrives after the recon date. Unmarked rows effective in this recon's
                // window whose guest has not arrived yet or whose reservation was cancelled by the
                // recon date. Any reservation row whose guest departed by the recon date. Rows
                // that already carry a debtor marker keep it, because of the Debtors_DayEnd = 0
                // test.
                lCommand3.CommandText = "DECLARE @PrevSalesReconDate AS DATETIME; SET @PrevSalesReconDate = (SELECT TOP 1 (SalesReconDate) FROM SdSalesRecon R WHERE R.SalesReconID < @SalesReconID ORDER BY R.SalesReconID DESC); " +
                                        "UPDATE SdTransactions SET Debtors_DayEnd = @SalesReconID WHERE Debtors_DayEnd = 0 AND SalesReconID IS NOT NULL AND SalesReconID <= @SalesReconID AND ((Reversed_SalesReconID IS NULL) OR ((Reversed_SalesReconID IS NOT NULL) AND (Reversed_SalesReconID > @SalesReconID))) " +
                                        "AND ((SdTransactions.ReservationID IS NULL AND SdTransactions.SalesReconID = @SalesReconID) OR " +
                                        " ((SdTransactions.InHouse_DayEnd > 0) AND ((SELECT DateArrival FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID) > @SalesReconDate)) OR " +
                                        "((SdTransactions.InHouse_DayEnd = 0) AND ((SdTransactions.DateEffective <= @SalesReconDate) AND ((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND (SdTransactions.DateEffective > @PrevSalesReconDate)))) AND (((SELECT DateArrival FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID) > @SalesReconDate) OR (((SELECT IsActive FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID) = " + Utils.SQLBoolean(false) + ") AND (((SELECT CancelDate FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID) <= @SalesReconDate)))))" +
                                        " OR (SdTransactions.ReservationID IS NOT NULL AND ((SELECT DateDepart FROM SdReservations WHERE SdReservations.ReservationID = SdTransactions.ReservationID) <= @SalesReconDate))); UPDATE SdTransactions SET InHouse_DayEnd = Debtors_DayEnd WHERE InHouse_DayEnd > Debtors_DayEnd; " +
                                        // Clear old DayEnd
                                        " IF((@PrevSalesReconDate IS NOT NULL) AND ((ISNULL((SELECT DebtorLedger_Closing FROM SdSalesRecon WHERE SalesReconID=(SELECT TOP 1 SR.SalesReconID FROM SdSalesRecon SR WHERE SR.SalesReconID < " + pReconID.ToString() + " ORDER BY SR.SalesReconID DESC)), 0)) = 0)) UPDATE SdTransactions SET Debtors_DayEnd = 0 WHERE SalesReconID < @SalesReconID;";

                // Totals for this recon. Each sum counts rows stamped with this recon as positive
                // and rows reversed in this recon as negative: a 100 charge claimed today plus a
                // 40 charge from an earlier recon reversed today give TotalSales of 60. Refund
                // payments count only when linked to an invoice. OpeningBalance and
                // DebtorLedger_Opening are copied from the previous recon's closings, defaulting
                // to 0 for the first recon. ClosingBalance is reset to 0 for the ledger statement
                // to fill.
                lCommand5.CommandText = "UPDATE SdSalesRecon SET " +
                                        "OpeningBalance = ISNULL((SELECT ClosingBalance FROM SdSalesRecon WHERE SalesReconID=(SELECT TOP 1 SR.SalesReconID FROM SdSalesRecon SR WHERE SR.SalesReconID < " + pReconID.ToString() + " ORDER BY SR.SalesReconID DESC)), 0), " +
                                        "TotalSales = ISNULL((SELECT SUM(CASE WHEN SalesReconID = " + pReconID.ToString() + " THEN Amount ELSE (Amount * -1) END) FROM SdTransactions WHERE (SalesReconID = " + pReconID.ToString() + " OR Reversed_SalesReconID = " + pReconID.ToString() + ") AND (ProductID IS NOT NULL OR LevyID IS NOT NULL)), 0), " +
                                        "TotalExpenses = ISNULL((SELECT SUM(CASE WHEN SalesReconID = " + pReconID.ToString() + " THEN Amount ELSE (Amount * -1) END) FROM SdTransactions WHERE (SalesReconID = " + pReconID.ToString() + " OR Reversed_SalesReconID = " + pReconID.ToString() + ") AND ExpenseTypeID IS NOT NULL), 0), " +
                                        "TotalPayments = ISNULL((SELECT SUM(CASE WHEN SalesReconID = " + pReconID.ToString() + " THEN Amount ELSE (Amount * -1) END) FROM SdTransactions WHERE (SalesReconID = " + pReconID.ToString() + " OR Reversed_SalesReconID = " + pReconID.ToString() + ") AND PaymentTypeID IS NOT NULL AND ((PaymentTypeID <> " + ((int)Enums.PaymentTypes.Refund).ToString() + ") OR ((PaymentTypeID = " + ((int)Enums.PaymentTypes.Refund).ToString() + ") AND ((SELECT TOP 1 X.InvoiceID FROM SxInvoiceTransaction X WHERE X.TransactionID = SdTransactions.TransactionID) IS NOT NULL)))), 0), " +
                                        "DayEndTotal = ISNULL((SELECT SUM(CASE WHEN SalesReconID = " + pReconID.ToString() + " THEN Amount ELSE (Amount * -1) END) FROM SdTransactions WHERE (SalesReconID = " + pReconID.ToString() + " OR Reversed_SalesReconID = " + pReconID.ToString() + ") AND ((PaymentTypeID IS NULL) OR (PaymentTypeID IS NOT NULL AND ((PaymentTypeID <> " + ((int)Enums.PaymentTypes.Refund).ToString() + ") OR ((PaymentTypeID = " + ((int)Enums.PaymentTypes.Refund).ToString() + ") AND ((SELECT TOP 1 X.InvoiceID FROM SxInvoiceTransaction X WHERE X.TransactionID = SdTransactions.TransactionID) IS NOT NULL)))))), 0), " +
                                        "ClosingBalance = 0, DebtorLedger_Opening=(ISNULL((SELECT DebtorLedger_Closing FROM SdSalesRecon WHERE SalesReconID=(SELECT TOP 1 SR.SalesReconID FROM SdSalesRecon SR WHERE SR.SalesReconID < " + pReconID.ToString() + " ORDER BY SR.SalesReconID DESC)), 0))  WHERE SalesReconID = " + pReconID.ToString();
 
                // Computes the ledger closings. Debtor: DebtorLedger_Opening plus rows whose
                // Debtors_DayEnd is this recon, negated when reversed here. In-house: the previous
                // InHouseLedger_Closing plus separate sums for payments, products and expenses
                // marked in-house, negating rows that move to the debtors ledger or are reversed
                // here. Deposit: the previous DepositLedger_Closing plus payments taken in this
                // recon but effective after its date, minus earlier-recon payments that take
                // effect in this recon's window. Example: a 300 deposit taken today for next week
                // adds 300; the recon whose window covers next week subtracts it.
                lCommand6.CommandText = "DECLARE @DebtorLedger_Closing AS DECIMAL(18,2); DECLARE @InHouseLedger_Closing AS DECIMAL(18,2); DECLARE @DepositLedger_Closing AS DECIMAL(18,2); DECLARE @PrevSalesReconDate AS DATETIME; DECLARE @PrevSalesReconID AS INT; " +
                "SET @PrevSalesReconDate = (SELECT TOP 1 (SalesReconDate) FROM SdSalesRecon R WHERE R.SalesReconID < @SalesReconID ORDER BY R.SalesReconID DESC); " +
                "SET @PrevSalesReconID = ISNULL((SELECT TOP 1 (SalesReconID) FROM SdSalesRecon R WHERE R.SalesReconID < @SalesReconID ORDER BY R.SalesReconID DESC),-1);" +
                "SET @DebtorLedger_Closing = ISNULL((SELECT DebtorLedger_Opening FROM SdSalesRecon WHERE SalesReconID = @SalesReconID), 0) + " +
                "ISNULL((SELECT SUM(CASE WHEN Reversed_SalesReconID = @SalesReconID THEN (Amount * -1) ELSE Amount END) FROM SdTransactions WHERE SalesReconID IS NOT NULL AND SalesReconID <= @SalesReconID AND Debtors_DayEnd = @SalesReconID), 0); " +
                "SET @InHouseLedger_Closing = " +
                // last recons In-House ledger closing balance
                "ISNULL((SELECT InHouseLedger_Closing FROM SdSalesRecon WHERE SalesReconID=(SELECT TOP 1 SR.SalesReconID FROM SdSalesRecon SR WHERE SR.SalesReconID < " + pReconID.ToString() + " ORDER BY SR.SalesReconID DESC)), 0) + " +
                // All debtors' ledger transactions that have been reversed on this recon and have an InHouse ledger DayEnd of greater than 0 but less than the current recon ID
                "ISNULL((SELECT SUM(CASE WHEN (((Reversed_SalesReconID = @SalesReconID) AND (Debtors_DayEnd > 0) AND (Debtors_DayEnd < @SalesReconID)) OR (((Reversed_SalesReconID IS NULL) OR (Reversed_SalesReconID <> @SalesReconID)) AND (Debtors_DayEnd = @SalesReconID))) THEN (Amount * -1) ELSE Amount END) FROM SdTransactions WHERE ReservationID IS NOT NULL AND (SalesReconID IS NOT NULL) AND (((PaymentTypeID IS NOT NULL) AND (((SalesReconID < @SalesReconID) AND ((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND (DateEffective > @PrevSalesReconDate))) AND DateEffective <= @SalesReconDate AND ((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND (DateCreated <= @PrevSalesReconDate)))) OR (SalesReconID = @SalesReconID)))) AND (InHouse_DayEnd > 0) AND (InHouse_DayEnd <= @SalesReconID) AND (((Debtors_DayEnd = 0) AND ((Reversed_SalesReconID IS NULL) OR (Reversed_SalesReconID >= @SalesReconID))) OR (Debtors_DayEnd >= @SalesReconID))),0) + " +
                // All debtors' ledger transactions that have been reversed on this recon and have an InHouse ledger DayEnd of greater than 0 but less than the current recon ID
                "ISNULL((SELECT SUM(CASE WHEN (((Reversed_SalesReconID = @SalesReconID) AND (Debtors_DayEnd > 0) AND (Debtors_DayEnd < @SalesReconID)) OR (((Reversed_SalesReconID IS NULL) OR (Reversed_SalesReconID <> @SalesReconID)) AND (Debtors_DayEnd = @SalesReconID))) THEN (Amount * -1) ELSE Amount END) FROM SdTransactions WHERE ReservationID IS NOT NULL AND (SalesReconID IS NOT NULL) AND (((ProductID IS NOT NULL) AND (((Debtors_DayEnd = @SalesReconID) AND (SalesReconID <= @SalesReconID)) OR (((Debtors_DayEnd = 0) OR (Debtors_DayEnd > @SalesReconID)) AND (SalesReconID = @SalesReconID))))) AND (InHouse_DayEnd > 0) AND (InHouse_DayEnd <= @SalesReconID) AND (((Debtors_DayEnd = 0) AND ((Reversed_SalesReconID IS NULL) OR (Reversed_SalesReconID >= @SalesReconID))) OR (Debtors_DayEnd >= @SalesReconID))),0) + " +
                // All debtors' ledger transactions that have been reversed on this recon and have an InHouse ledger DayEnd of greater than 0 but less than the current recon ID
                "ISNULL((SELECT SUM(CASE WHEN (((Reversed_SalesReconID = @SalesReconID) AND (Debtors_DayEnd > 0) AND (Debtors_DayEnd < @SalesReconID)) OR (((Reversed_SalesReconID IS NULL) OR (Reversed_SalesReconID <> @SalesReconID)) AND (Debtors_DayEnd = @SalesReconID))) THEN (Amount * -1) ELSE Amount END) FROM SdTransactions WHERE ReservationID IS NOT NULL AND (SalesReconID IS NOT NULL) AND (((ExpenseTypeID IS NOT NULL) AND (((Debtors_DayEnd = @SalesReconID) AND (SalesReconID <= @SalesReconID)) OR (((Debtors_DayEnd = 0) OR (Debtors_DayEnd > @SalesReconID)) AND (SalesReconID <= @SalesReconID)))) AND ((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND ((Debtors_DayEnd = @SalesReconID) OR (DateEffective > @PrevSalesReconDate))))) AND (InHouse_DayEnd > 0) AND (InHouse_DayEnd <= @SalesReconID) AND (((Debtors_DayEnd = 0) AND ((Reversed_SalesReconID IS NULL) OR (Reversed_SalesReconID >= @SalesReconID))) OR (Debtors_DayEnd >= @SalesReconID))),0); " +
                "SET @DepositLedger_Closing = ISNULL((SELECT DepositLedger_Closing FROM SdSalesRecon WHERE SalesReconID=(SELECT TOP 1 SR.SalesReconID FROM SdSalesRecon SR WHERE SR.SalesReconID < " + pReconID.ToString() + " ORDER BY SR.SalesReconID DESC)), 0) + ISNULL((SELECT SUM(CASE WHEN SalesReconID = @SalesReconID THEN Amount ELSE " +
                "(Amount * -1) END) FROM SdTransactions T WHERE T.PaymentTypeID IS NOT NULL AND ((T.SalesReconID = @SalesReconID AND T.DateEffective > @SalesReconDate AND ((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND (T.DateCreated > @PrevSalesReconDate))) AND T.DateCreated <= @SalesReconDate) OR (T.SalesReconID < @SalesReconID AND ((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND (T.DateEffective > @PrevSalesReconDate))) AND T.DateEffective <= @SalesReconDate AND ((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND (T.DateCreated <= @PrevSalesReconDate)))))), 0);" +
                                     " UPDATE SdSalesRecon SET DebtorLedger_Closing = (ISNULL(@DebtorLedger_Closing, 0)), InHouseLedger_Closing = (ISNULL(@InHouseLedger_Closing, 0)), DepositLedger_Closing = (ISNULL(@DepositLedger_Closing, 0)), ClosingBalance = ((ISNULL(OpeningBalance, 0)) + ISNULL(DayEndTotal, 0)) WHERE SalesReconID = @SalesReconID;";

                lConnection.Open();

                lSQLTrans = lConnection.BeginTransaction();
                lCommand1.Transaction = lSQLTrans;
                lCommand2.Transaction = lSQLTrans;
                lCommand3.Transaction = lSQLTrans;
                lCommand4.Transaction = lSQLTrans;
                lCommand9.Transaction = lSQLTrans;
                lCommand8.Transaction = lSQLTrans;
                lCommand10.Transaction = lSQLTrans;
                lCommand11.Transaction = lSQLTrans;
                lCommand12.Transaction = lSQLTrans;
                lCommand13.Transaction = lSQLTrans;
                lCommand14.Transaction = lSQLTrans;
                lCommand5.Transaction = lSQLTrans;
                lCommand6.Transaction = lSQLTrans;

                // Holds accommodation back by one day. For a recon on day D with pIncludeAccomm
                // false, accommodation effective after midnight at the start of day D-1 is left
                // for a later recon. With pIncludeAccomm true, the cut-off is midnight at the
                // start of day D. The time of day in pReconDate is dropped in both cases.
                if (pIncludeAccomm)
                {
                    lCommand4.Parameters.Add("@DateEffective", SqlDbType.DateTime).Value = pReconDate.Date;
                }
                else
                {
                    lCommand4.Parameters.Add("@DateEffective", SqlDbType.DateTime).Value = pReconDate.AddDays(-1).Date;
                }

                // The remaining parameters carry pReconDate with its time of day, unlike the
                // accommodation cut-off.
                lCommand1.Parameters.Add("@SalesReconDate", SqlDbType.DateTime).Value = pReconDate;
                lCommand9.Parameters.Add("@DateEffective", SqlDbType.DateTime).Value = pReconDate;
                lCommand10.Parameters.Add("@DateEffective", SqlDbType.DateTime).Value = pReconDate;
                lCommand11.Parameters.Add("@BankDate", SqlDbType.DateTime).Value = pReconDate;
                lCommand12.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = pReconDate;
                lCommand13.Parameters.Add("@DateEffective", SqlDbType.DateTime).Value = pReconDate;
                lCommand14.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = pReconDate;
                lCommand8.Parameters.Add("@DateChanged", SqlDbType.DateTime).Value = pReconDate;
                // The ledger statements also take the recon ID as a parameter because their SQL
                // compares against @SalesReconID many times.
                lCommand2.Parameters.Add("@SalesReconID", SqlDbType.Int).Value = pReconID;
                lCommand2.Parameters.Add("@SalesReconDate", SqlDbType.DateTime).Value = pReconDate;
                lCommand3.Parameters.Add("@SalesReconID", SqlDbType.Int).Value = pReconID;
                lCommand3.Parameters.Add("@SalesReconDate", SqlDbType.DateTime).Value = pReconDate;
                lCommand6.Parameters.Add("@SalesReconID", SqlDbType.Int).Value = pReconID;
                lCommand6.Parameters.Add("@SalesReconDate", SqlDbType.DateTime).Value = pReconDate;

                lCommand1.CommandTimeout = 0;
                lCommand4.CommandTimeout = 0;
                lCommand9.CommandTimeout = 0;
                lCommand3.CommandTimeout = 0;
                lCommand2.CommandTimeout = 0;
                lCommand10.CommandTimeout = 0;
                lCommand11.CommandTimeout = 0;
                lCommand12.CommandTimeout = 0;
                lCommand13.CommandTimeout = 0;
                lCommand14.CommandTimeout = 0;
                lCommand8.CommandTimeout = 0;
                lCommand5.CommandTimeout = 0;
                lCommand6.CommandTimeout = 0;

                // Execution order: the insert, the seven stamping statements, reversal marking,
                // debtor marking, in-house marking, totals, then ledger closings. Stamping comes
                // before both markings because they require a non-NULL SalesReconID. Reversal
                // marking comes before debtor marking because debtor marking tests
                // Reversed_SalesReconID. The totals and ledger statements read the stamps and
                // markers, so they come last, and totals precede ledgers because ClosingBalance
                // adds the OpeningBalance and DayEndTotal that totals writes.
                lCommand1.ExecuteNonQuery();
                lCommand4.ExecuteNonQuery();
                lCommand9.ExecuteNonQuery();
                lCommand10.ExecuteNonQuery();
                lCommand11.ExecuteNonQuery();
                lCommand12.ExecuteNonQuery();
                lCommand13.ExecuteNonQuery();
                lCommand14.ExecuteNonQuery();
                lCommand8.ExecuteNonQuery();
                // Debtor marking runs before in-house marking, so it sees only InHouse_DayEnd
                // values from earlier day ends. Its trailing update has no recon filter and lowers
                // any InHouse_DayEnd above Debtors_DayEnd to match: 9 and 7 become 7 and 7, and 9
                // with a Debtors_DayEnd of 0 becomes 0, which leaves the row open to the in-house
                // marking that follows. When a previous recon exists and its DebtorLedger_Closing
                // is NULL or 0, every earlier row has Debtors_DayEnd reset to 0.
                lCommand3.ExecuteNonQuery();
                lCommand2.ExecuteNonQuery();
                lCommand5.ExecuteNonQuery();
                lCommand6.ExecuteNonQuery();

                // The transaction is committed before the stock close, so the stock close runs
                // outside this transaction, after the day end is stored.
                lSQLTrans.Commit();
                lConnection.Close();
                lIsOk = true;

                if (pDoClosingStock)
                {
                    StockClose.CloseStock(pCreatedUserID);
                }
            }
            catch (Exception ex)
            {
                if (lSQLTrans != null)
                {
                    lSQLTrans.Rollback();
                }

                lIsOk = false;
                // Closed here as well because this method has no finally block.
                lConnection.Close();
                Utils.WriteLog(ex);
                throw new Exception("Could not save Day End number", ex);
            }
        }

        private static string getTrialBalanceSqlWhere(string pTableAlias, int pReconID)
        {
            StringBuilder lOutput = new StringBuilder();
            // All debtors' ledger transactions from today or that have been reversed
            lOutput.Append("((Reversed_SalesReconID IS NULL) OR (Reversed_SalesReconID >= " + pReconID.ToString() + ")) AND (");
            // The first clause above names Reversed_SalesReconID without the alias, so the
            // fragment relies on the outer FROM having one table with that column.
            lOutput.Append(pTableAlias + ".SalesReconID=" + pReconID.ToString() + " OR " + pTableAlias + ".Reversed_SalesReconID=" + pReconID.ToString());

            // A NULL @PrevSalesReconDate, as for the first recon, drops both tests against the
            // previous date and leaves only the upper bound on DateEffective.
            lOutput.Append(" OR (" + pTableAlias + ".SalesReconID < " + pReconID.ToString() +
                           " AND ((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND (" + pTableAlias + ".DateEffective > @PrevSalesReconDate))) AND " + pTableAlias + ".DateEffective <= @SalesReconDate " +
                           "AND ((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND (" + pTableAlias + ".DateCreated <= @PrevSalesReconDate))))");

            // All debtors' ledger transactions from this sales recon
            lOutput.Append(" OR (" + pTableAlias + ".Debtors_DayEnd=" + pReconID.ToString() + ")");

            // Closes the parenthesis opened after "AND (" in the first Append, so all the OR
            // branches bind together.
            lOutput.Append(")");

            return lOutput.ToString();
        }

        /// <summary>
        /// Gathers the data for an accounting export of one month end or day end: transaction lines
        /// with GL codes, the period's opening and closing balances, and goods-received invoices
        /// with their detail lines. CloseAndPost returns a new struct at once, without running any
        /// query. The three statements run on one connection. The goods-received details are then
        /// loaded by reference through GoodsReceivedDetails.LoadGoodsReceivedDetails and matched in
        /// memory. Errors are logged and rethrown wrapped.
        /// </summary>
        public static AccountingExportStruct GetAcountingSummaryData(Enums.ReportAccountingType pType, int pReconID)
        {
            AccountingExportStruct lOutput = new AccountingExportStruct();

            if (pType == Enums.ReportAccountingType.CloseAndPost)
                return lOutput;

            try
            {
                string lType = "";

                if (pType == Enums.ReportAccountingType.MonthEnd)
                {
                    // For month ends the variables keep their SalesRecon names but hold month-end
                    // dates, so the same later SQL serves both types. Because of ISNULL with -1,
                    // the previous date is never NULL: -1 converts to a datetime one day before
                    // SQL Server's base date. The IS NULL branches in the filters therefore never
                    // fire, and for the first period any DateEffective later than that converted
                    // value passes the > test.
                    lType = "DECLARE @SalesReconDate AS DATETIME; SET @SalesReconDate = (SELECT R1.MonthEndDate FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " R1 (NOLOCK) WHERE R1.MonthEndID=" + pReconID.ToString() + "); " +
                              "DECLARE @PrevSalesReconDate AS DATETIME; SET @PrevSalesReconDate = ISNULL((SELECT TOP 1 (MonthEndDate) FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " R (NOLOCK) WHERE R.MonthEndID < " + pReconID.ToString() + " ORDER BY R.MonthEndID DESC),-1);";
                }
                else if (pType == Enums.ReportAccountingType.DayEnd)
                {
                    // Day-end dates come from SdSalesRecon with the same -1 default for the
                    // previous date.
                    lType = "DECLARE @SalesReconDate AS DATETIME; SET @SalesReconDate = (SELECT R1.SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R1 (NOLOCK) WHERE R1.SalesReconID=" + pReconID.ToString() + "); " +
                              "DECLARE @PrevSalesReconDate AS DATETIME; SET @PrevSalesReconDate = ISNULL((SELECT TOP 1 (SalesReconDate) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID < " + pReconID.ToString() + " ORDER BY R.SalesReconID DESC),-1);";
                }

                // Column layout, read by ordinal below: 0 debtor control account; 1-2 GL code and
                // description; 3-5 amount, tax and tax rate; 6-7 payment and expense type; 8 one
                // linked invoice; 9 product; 10 credit note; 11 comments; 12 refund flag; 13-17
                // transaction ID, the three dates and reservation; 18-19 account and account name;
                // 20 guest name. The guest name joins first and last names with a space, so a
                // contact with neither gives a single space.
                string lSQL = lType + " SELECT (SELECT PastelDebtorControlAccount FROM SdVenues (NOLOCK) WHERE VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + ")" +
                             ",(SELECT G.GLAccount FROM " + SdlCache.GetSharedTableName("SdlGlCodes") + " G (NOLOCK) WHERE (T.PaymentTypeID IS NOT NULL AND G.PaymentTypeID = T.PaymentTypeID) OR (T.ExpenseTypeID IS NOT NULL AND G.ExpenseTypeID = T.ExpenseTypeID) OR (T.ProductID IS NOT NULL AND G.ProductID = T.ProductID) OR (T.ProductID IS NULL AND T.LevyID IS NOT NULL AND G.LevyID = T.LevyID))" +
                             ",(SELECT G.GLAccountDescription FROM " + SdlCache.GetSharedTableName("SdlGlCodes") + " G (NOLOCK) WHERE (T.PaymentTypeID IS NOT NULL AND G.PaymentTypeID = T.PaymentTypeID) OR (T.ExpenseTypeID IS NOT NULL AND G.ExpenseTypeID = T.ExpenseTypeID) OR (T.ProductID IS NOT NULL AND G.ProductID = T.ProductID) OR (T.ProductID IS NULL AND T.LevyID IS NOT NULL AND G.LevyID = T.LevyID))" +
                             ",T.Amount,T.Tax1,T.Tax1Perc" +
                             ",T.PaymentTypeID" +
                             ",T.ExpenseTypeID" +
                             ",(SELECT TOP 1 X.InvoiceID FROM SxInvoiceTransaction X WHERE X.TransactionID = T.TransactionID)" +
                             ",T.ProductID" +
                             ",T.CreditNoteID" +
                             ",T.Comments" +
                             ",(SELECT CASE WHEN ((T.ExpenseTypeID IS NOT NULL) AND (T.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(true) + "))) THEN (SELECT 1) ELSE (SELECT 0) END)" +
                             ",T.TransactionID,T.DateEffective,T.BankDate,T.DateCreated,T.ReservationID,T.AccountID,(SELECT ISNULL(A.Name,'') FROM " + SdlCache.GetSharedTableName("SdAccounts") + " A (NOLOCK) WHERE A.AccountID=T.AccountID)" +
                             ",(SELECT ISNULL(FirstName,'') + ' ' + ISNULL(LastName,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID=T.ContactID)";

                if (pType == Enums.ReportAccountingType.MonthEnd)
                {
                    // Column 21 is 1 when the row was reversed in the period being exported; it is
                    // used below to flip the row's sign.
                    lSQL += ",(CASE WHEN T.Reversed_MonthEndID=" + pReconID.ToString() + " THEN (SELECT 1) ELSE (SELECT 0) END)";
                }
                else if (pType == Enums.ReportAccountingType.DayEnd)
                {
                    lSQL += ",(CASE WHEN T.Reversed_SalesReconID=" + pReconID.ToString() + " THEN (SELECT 1) ELSE (SELECT 0) END)";
                }

                // Columns 22-26: levy, the period ID in the chosen mode, the two ledger day-end
                // markers, and a description taken from the payment type, expense type, product or
                // levy in that priority. The description is used when the GL lookup finds nothing.
                lSQL += ",T.LevyID" + (pType == Enums.ReportAccountingType.DayEnd ? ",T.SalesReconID" : ",T.MonthEndID") +
                        ",T.Debtors_DayEnd" +
                        ",T.InHouse_DayEnd" +
                        ",(CASE WHEN T.PaymentTypeID IS NOT NULL THEN (SELECT SdlPaymentTypes.Description FROM SdlPaymentTypes WHERE SdlPaymentTypes.PaymentTypeID = T.PaymentTypeID) " +
                                "ELSE CASE WHEN T.ExpenseTypeID IS NOT NULL THEN (SELECT SdlExpenseTypes.Description FROM SdlExpenseTypes WHERE SdlExpenseTypes.ExpenseTypeID = T.ExpenseTypeID) ELSE " +
                                "CASE WHEN T.ProductID IS NOT NULL THEN (SELECT SdlProducts.Description FROM SdlProducts WHERE SdlProducts.ProductID = T.ProductID) " +
                                "ELSE CASE WHEN T.LevyID IS NOT NULL THEN (SELECT SdlLevies.Description FROM SdlLevies WHERE SdlLevies.LevyID = T.LevyID) END END END END) ";

                lSQL += "FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE ";

                if (pType == Enums.ReportAccountingType.MonthEnd)
                {
                    // The month-end filter has the same shape as getTrialBalanceSqlWhere, but it
                    // works on month-end columns and has no debtors-ledger branch.
                    lSQL += "((Reversed_MonthEndID IS NULL) OR (Reversed_MonthEndID >= " + pReconID.ToString() + ")) AND ( T.MonthEndID=" + pReconID.ToString() + " OR T.Reversed_MonthEndID=" + pReconID.ToString() +
                    " OR (T.MonthEndID < " + pReconID.ToString() +
                    " AND ((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND (T.DateEffective > @PrevSalesReconDate))) AND T.DateEffective <= @SalesReconDate " +
                    "AND ((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND (T.DateCreated <= @PrevSalesReconDate)))))";

                }
                else if (pType == Enums.ReportAccountingType.DayEnd)
                {
                    // The day-end filter relies on the @SalesReconDate and @PrevSalesReconDate
                    // declared by lType at the head of the batch.
                    lSQL += getTrialBalanceSqlWhere("T", pReconID);
                }

                // Balance row: the control account, the period's stored opening and closing
                // figures, its date, and its predecessor's date, which is NULL for the first
                // period.
                string lSQL1 = "SELECT (SELECT PastelDebtorControlAccount FROM SdVenues (NOLOCK) WHERE VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + ")";

                if (pType == Enums.ReportAccountingType.MonthEnd)
                {
                    lSQL1 += ",OpenBalance,CloseBalance,MonthEndDate,(SELECT TOP 1 (MonthEndDate) FROM " + SdlCache.GetSharedTableName("SdlMonthEnds") + " R (NOLOCK) WHERE R.MonthEndID < " + pReconID.ToString() + " ORDER BY R.MonthEndID DESC) FROM SdlMonthEnds (NOLOCK) WHERE MonthEndID=" + pReconID.ToString();
                }
                else if (pType == Enums.ReportAccountingType.DayEnd)
                {
                    lSQL1 += ",OpeningBalance,ClosingBalance,SalesReconDate,(SELECT TOP 1 (SalesReconDate) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID < " + pReconID.ToString() + " ORDER BY R.SalesReconID DESC) FROM SdSalesRecon (NOLOCK) WHERE SalesReconID=" + pReconID.ToString();
                }
                // Goods-received headers with supplier name, order and invoice numbers, totals,
                // the venue's supplier GL code and description, delivery cost, discount and
                // supplier account number. The description falls back to PastelExpensesCode when
                // it is NULL.
                String lSQL2 = "SELECT " +
                               " (SELECT A.Name FROM SdAccounts A (NOLOCK) WHERE A.AccountID = H.SupplierID) ," +
                               "H.OrderNumber," +
                               "H.InvoiceNumber," +
                               "H.InvoiceAmount," +
                               "H.InvTaxTotal," +
                               "H.InvoiceTaxPerc," +
                               "H.DateTimeReceived," +
                               "(SELECT PastelGLSupplierCode FROM SdVenues (NOLOCK) WHERE VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + ")," +
                               "(SELECT ISNULL(PastelGLSupplierDescription,PastelExpensesCode) FROM SdVenues (NOLOCK) WHERE VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + ")," +
                               "H.DeliveryCost," +
                               "H.DiscountAmount," +
                               "(SELECT A.AccountNumber FROM SdAccounts A (NOLOCK) WHERE A.AccountID = H.SupplierID) " +
                                "FROM " +
                                "SdlGoodsReceivedHeader H (NOLOCK) " +
                               " WHERE ";

                if (pType == Enums.ReportAccountingType.MonthEnd)
                {
                    // Receipts count when received strictly before this period's date and after
                    // the previous period's date, or, with no previous period, any receipt before
                    // this date. The same rule is repeated for sales recons below.
                    lSQL2 += " H.DateTimeReceived < (SELECT MonthEndDate FROM SdlMonthEnds (NOLOCK) WHERE MonthEndID=" + pReconID.ToString() + ") AND (((SELECT MAX(MonthEndID) FROM SdlMonthEnds M (NOLOCK) WHERE M.MonthEndID < " + pReconID.ToString() + ") IS NULL) OR (H.DateTimeReceived > (SELECT MonthEndDate FROM SdlMonthEnds (NOLOCK) WHERE MonthEndID = ( SELECT MAX(MonthEndID) FROM SdlMonthEnds M (NOLOCK) WHERE M.MonthEndID < " + pReconID.ToString() + "))))";
                }
                else if (pType == Enums.ReportAccountingType.DayEnd)
                {
                    lSQL2 += " H.DateTimeReceived < (SELECT SalesReconDate FROM SdSalesRecon (NOLOCK) WHERE SalesReconID=" + pReconID.ToString() + ") AND (((SELECT MAX(SalesReconID) FROM SdSalesRecon S (NOLOCK) WHERE S.SalesReconID < " + pReconID.ToString() + ") IS NULL) OR (H.DateTimeReceived > (SELECT SalesReconDate FROM SdSalesRecon (NOLOCK) WHERE SalesReconID= ( SELECT MAX(SalesReconID) FROM SdSalesRecon S (NOLOCK) WHERE S.SalesReconID < " + pReconID.ToString() + "))))";
                }

                lOutput.Transactions = new List<AccountingTransStruct>();

                using (SqlConnection lConnection = Utils.newConnection())
                {
                    lConnection.Open();

                    using (SqlCommand lSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        using (SqlDataReader lReader = lSQLCommand.ExecuteReader())
                        {
                            while (lReader.Read())
                            {
                                AccountingTransStruct lData = new AccountingTransStruct();
                                lData.GLCode = Utils.SQLGetString(lReader, 1);
                                lData.GLDescription = Utils.SQLGetString(lReader, 2);
                                lData.Amount = Utils.SQLGetDecimal(lReader, 3);
                                lData.TaxAmount = Utils.SQLGetDecimal(lReader, 4);
                                lData.TaxPercentage = Utils.SQLGetDouble(lReader[5]);
                                lData.PaymentTypeID = Utils.SQLGetId(lReader, 6);
                                lData.ExpenseTypeID = Utils.SQLGetId(lReader, 7);
                                lData.InvoiceID = Utils.SQLGetId(lReader, 8);
                                lData.ProductID = Utils.SQLGetId(lReader, 9);
                                lData.CreditNoteID = Utils.SQLGetId(lReader, 10);
                                lData.Description = Utils.SQLGetString(lReader, 11);
                                lData.IsReFund = (!lReader.IsDBNull(12) && Convert.ToBoolean(lReader.GetValue(12)));
                                lData.TransactionID = Utils.SQLGetId(lReader, 13);
                                lData.EffectiveDate = Utils.SQLGetDateTime(lReader, 14);
                                lData.BankDate = Utils.SQLGetDateTime(lReader, 15);
                                lData.CreatedDate = Utils.SQLGetDateTime(lReader, 16);
                                lData.ReservationID = Utils.SQLGetId(lReader, 17);
                                lData.AccountID = Utils.SQLGetId(lReader, 18);
                                lData.CompanyName = Utils.SQLGetString(lReader, 19);
                                lData.GuestName = Utils.SQLGetString(lReader, 20);
                                lData.IsReversal = (!lReader.IsDBNull(21) && Convert.ToBoolean(lReader.GetValue(21)));

                                // Rows reversed in this period are exported with negated amount
                                // and tax: 200 with 26 tax becomes -200 and -26.
                                if (lData.IsReversal)
                                {
                                    lData.Amount = lData.Amount * -1;
                                    lData.TaxAmount = lData.TaxAmount * -1;
                                }

                                lData.LevyID = Utils.SQLGetId(lReader, 22);
                                lData.ReconID = Utils.SQLGetId(lReader, 23);
                                lData.DebtorsDayEnd = Utils.SQLGetId(lReader, 24);
                                lData.InHouseDayEnd = Utils.SQLGetId(lReader, 25);

                                // When no GL mapping exists, the description of the payment type,
                                // expense type, product or levy stands in as the code. "Undefined"
                                // is used only when that description is empty too, so every
                                // exported line carries a non-empty code.
                                if (string.IsNullOrEmpty(lData.GLCode))
                                {
                                    string lDescription = Utils.SQLGetString(lReader, 26);
                                    if (string.IsNullOrEmpty(lDescription))
                                    {
                                        lData.GLCode = "Undefined";
                                    }
                                    else
                                        lData.GLCode = lDescription;
                                }
                                // The GL description has no such fallback and goes straight to
                                // "Undefined".
                                if (string.IsNullOrEmpty(lData.GLDescription))
                                {
                                    lData.GLDescription = "Undefined";
                                }
                                lOutput.Transactions.Add(lData);
                            }
                        }
                    }

                    using (SqlCommand lSQLCommand = new SqlCommand(lSQL1, lConnection))
                    {
                        using (SqlDataReader lReader = lSQLCommand.ExecuteReader())
                        {
                            // The loop replaces Balances on each row, so the last row wins; if the
                            // period row is missing, Balances is never assigned.
                            while (lReader.Read())
                            {
                                lOutput.Balances = new AccountingExportBalances();
                                lOutput.Balances.Debtor = Utils.SQLGetString(lReader, 0);
                                lOutput.Balances.OpeningBalance = Utils.SQLGetDecimal(lReader, 1);
                                lOutput.Balances.ClosingBalance = Utils.SQLGetDecimal(lReader, 2);
                                lOutput.Balances.CloseDate = Utils.SQLGetDateTime(lReader, 3);
                                lOutput.Balances.PrevCloseDate = Utils.SQLGetDateTime(lReader, 4);
                            }
                        }
                    }
                    List<AccountingGRVInvoices> lInvoices1 = new List<AccountingGRVInvoices>();
                    List<string> lRef = new List<string>();
                    using (SqlCommand lSQLCommand = new SqlCommand(lSQL2, lConnection))
                    {
                        using (SqlDataReader lReader = lSQLCommand.ExecuteReader())
                        {
                            while (lReader.Read())
                            {
                                AccountingGRVInvoices lGRVInvoice = new AccountingGRVInvoices();
                                lGRVInvoice.SupplierName = Utils.SQLGetString(lReader, 0);
                                // Note the ordinals: Reference receives H.OrderNumber, and
                                // OrderNumber receives H.InvoiceNumber. The matching below
                                // compares each detail's OrderNumber with Reference, so the
                                // header's order number is what links the two.
                                lGRVInvoice.Reference = Utils.SQLGetString(lReader, 1);
                                lGRVInvoice.OrderNumber = Utils.SQLGetString(lReader, 2);
                                lGRVInvoice.Amount = Utils.SQLGetDecimal(lReader, 3);
                                lGRVInvoice.TaxAmount = Utils.SQLGetDecimal(lReader, 4);
                                lGRVInvoice.TaxPerc = Utils.SQLGetDecimal(lReader, 5);
                                lGRVInvoice.InvoiceDate = Utils.SQLGetDateTime(lReader, 6);
                                // SupplierCode takes the venue's supplier GL code, and GLCode
                                // takes the venue's description column, which is set to
                                // "Undefined" below when empty.
                                lGRVInvoice.SupplierCode = Utils.SQLGetString(lReader, 7);
                                lGRVInvoice.GLCode = Utils.SQLGetString(lReader, 8);
                                lGRVInvoice.DeliveryFee = Utils.SQLGetDecimal(lReader, 9);
                                // A discount of 50 is exported as -50.
                                lGRVInvoice.Discount = Utils.SQLGetDecimal(lReader, 10) * -1;

                                // Column 11 is the supplier's account number; when present it
                                // replaces the supplier name read from column 0.
                                string lSupplierName = Utils.SQLGetString(lReader, 11);
                                if (!string.IsNullOrEmpty(lSupplierName))
                                {
                                    lGRVInvoice.SupplierName = lSupplierName;
                                }
                                if (string.IsNullOrEmpty(lGRVInvoice.GLCode))
                                {
                                    lGRVInvoice.GLCode = "Undefined";
                                }
                                // Every header's reference is collected so that all detail lines
                                // can be fetched in one call.
                                lRef.Add(lGRVInvoice.Reference);
                                lInvoices1.Add(lGRVInvoice);
                            }
                        }
                    }
                    lOutput.GRVInvoices = new List<AccountingGRVInvoices>();

                    // Invoices reach the output only when at least one detail line loads. If the
                    // detail call returns nothing, GRVInvoices stays an empty list even when
                    // headers were found.
                    if (lInvoices1 != null && lInvoices1.Count > 0)
                    {
                        List<DetailsStruct> lDetails = GoodsReceivedDetails.LoadGoodsReceivedDetails(lRef);
                        if (lDetails != null && lDetails.Count > 0)
                        {
                            for (int i = 0; i < lInvoices1.Count; i++)
                            {
                                AccountingGRVInvoices lInvoice = lInvoices1[i];
                                lInvoice.Details = new List<DetailsStruct>();

                                // Each detail line is compared with every invoice, so a line whose
                                // order number matches several invoices with the same reference is
                                // attached to each of them.
                                for (int j = 0; j < lDetails.Count; j++)
                                {

                                    if (lDetails[j].OrderNumber == lInvoices1[i].Reference)
                                    {
                                        lInvoice.Details.Add(lDetails[j]);
                                    }
                                }
                                lOutput.GRVInvoices.Add(lInvoice);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
                throw new Exception("Could not get acounting summary data", ex);
            }

            return lOutput;
        }

        /// <summary>
        /// Returns true when the venue requires a day end within ForceDayEndDays days and more days
        /// than that have passed since the latest sales recon date. Example: ForceDayEndDays of 3
        /// and a last recon four calendar days ago give 1. A setting of 0 or NULL, or no recon at
        /// all, leaves the CASE at 0. Errors are logged and rethrown wrapped.
        /// </summary>
        public static bool MustPerformDayEnd()
        {
            bool lIsOk = false;

            try
            {
                // DATEDIFF with DAY counts date boundaries crossed, not 24-hour spans, so a recon
                // late yesterday counts as one day ago. The venue subqueries take the row with
                // VenueID above 0 and must find exactly one, since a scalar subquery returning
                // several rows raises an error.
                string lSQL = "SELECT (CASE WHEN (((SELECT ForceDayEndDays FROM SdVenues (NOLOCK) WHERE VenueID > 0) > 0) AND " +
                              "((SELECT DATEDIFF(DAY,(SELECT TOP 1 (SalesReconDate) FROM SdSalesRecon (NOLOCK) ORDER BY SalesReconDate DESC),GETDATE()))  > " +
                              "(SELECT ForceDayEndDays FROM SdVenues (NOLOCK) WHERE VenueID > 0))) THEN (SELECT 1) ELSE (SELECT 0) END)";

                using (SqlConnection lConnection = Utils.newConnection())
                {
                    using (SqlCommand pSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        lConnection.Open();

                        using (SqlDataReader lReader = pSQLCommand.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                lIsOk = (!lReader.IsDBNull(0) && Convert.ToBoolean(lReader.GetValue(0)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
                throw new Exception("SdlUsers : Error in Users table, could not save the User's details...", ex);
            }

            return lIsOk;
        }

        /// <summary>
        /// Fills the caller's struct in place from the sales recon named by its ReconID. The
        /// deposit and in-house openings are the previous recon's closings, while the debtor
        /// opening, debtor closing and OpeningBalance come from the recon itself. Returns true only
        /// when that recon row is read. Errors are logged and not rethrown; the result is then
        /// false and the struct keeps whatever was assigned before the failure.
        /// </summary>
        public static bool GetAccountingLedgerBalances(ref AccountingReconStruct pAccountingLedger)
        {
            bool lIsOk = false;


            try
            {
                // The struct's ReconID is concatenated into the text three times: once to select
                // the row and twice to find its predecessor.
                string lSQL = "SELECT (SELECT DepositLedger_Closing FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " (NOLOCK) WHERE SalesReconID = (SELECT TOP 1 (SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R2 (NOLOCK) WHERE R2.SalesReconID < " + pAccountingLedger.ReconID.ToString() + " ORDER BY R2.SalesReconID DESC)), " +
                              "(SELECT InHouseLedger_Closing FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " (NOLOCK) WHERE SalesReconID = (SELECT TOP 1 (SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R2 (NOLOCK) WHERE R2.SalesReconID < " + pAccountingLedger.ReconID.ToString() + " ORDER BY R2.SalesReconID DESC)), " +
                              "DebtorLedger_Opening, DebtorLedger_Closing, OpeningBalance FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " (NOLOCK) WHERE SalesReconID = " + pAccountingLedger.ReconID.ToString();

                using (SqlConnection lConnection = Utils.newConnection())
                {
                    using (SqlCommand pSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        lConnection.Open();

                        using (SqlDataReader lReader = pSQLCommand.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                pAccountingLedger.DepositLedgerOpening = Utils.SQLGetDecimal(lReader, 0);
                                pAccountingLedger.InHouseLedgerOpening = Utils.SQLGetDecimal(lReader, 1);
                                pAccountingLedger.DebtorLedgerOpening = Utils.SQLGetDecimal(lReader, 2);
                                pAccountingLedger.DebtorLedgerClosing = Utils.SQLGetDecimal(lReader, 3);
                                pAccountingLedger.OpeningBalance = Utils.SQLGetDecimal(lReader, 4);
                                lIsOk = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }

            return lIsOk;
        }

        /// <summary>
        /// Builds the deposit-ledger report for one sales recon. It first finds the earliest recon
        /// with a stored DepositLedger_Closing; for an earlier pReconID it returns with only
        /// MinReconID set. Otherwise it reads the deposit transactions, then the opening balance
        /// and dates. Errors are logged and not rethrown, and MinReconID is then at least 0.
        /// </summary>
        public static AccountingReconStruct GetDepositLedgerReportData(int pReconID)
        {
            AccountingReconStruct lOutput = new AccountingReconStruct();

            try
            {
                string lSQL = "SELECT MIN (SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " WHERE DepositLedger_Closing IS NOT NULL";
                // -1 marks "not yet read"; the catch block uses it to detect a failure before the
                // first query completed.
                lOutput.MinReconID = -1;
                using (SqlConnection lConnection = Utils.newConnection())
                {
                    using (SqlCommand pSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        lConnection.Open();

                        using (SqlDataReader lReader = pSQLCommand.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                lOutput.MinReconID = Utils.SQLGetId(lReader, 0);
                            }
                        }
                    }

                    // A recon older than the first one with ledger data has nothing to report;
                    // Transactions is not assigned in that case.
                    if (lOutput.MinReconID > pReconID)
                    {
                        return lOutput;
                    }

                    // Selects payments stamped in this recon or earlier, not reversed by this
                    // recon, and effective after the previous recon date; for the first recon the
                    // date is not limited. Amounts keep their sign when stamped in this recon and
                    // are negated for earlier recons, the same sign rule the deposit-ledger
                    // closing uses in UpdateDayEndID. Example: a 300 deposit from an earlier recon
                    // that is effective after the previous recon date shows as -300.
                    lSQL = "DECLARE @PrevSalesReconDate AS DATETIME; SET @PrevSalesReconDate = (SELECT TOP 1 (SalesReconDate) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID < " + pReconID.ToString() + " ORDER BY R.SalesReconID DESC); " +
                            "SELECT TransactionID,ReservationID,PaymentTypeID,SalesReconID,Debtors_DayEnd,DateEffective," +
                            "(SELECT CASE WHEN (T.SalesReconID = " + pReconID.ToString() + ") THEN (Amount) ELSE (Amount * -1) END),Comments,DateCreated FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE " +
                            "T.PaymentTypeID IS NOT NULL AND SalesReconID IS NOT NULL AND SalesReconID <= " + pReconID.ToString() + " AND " +
                            "((Reversed_SalesReconID IS NULL) OR (Reversed_SalesReconID > " + pReconID.ToString() + ")) AND " +
                            "((@PrevSalesReconDate IS NULL) OR ((@PrevSalesReconDate IS NOT NULL) AND (T.DateEffective > @PrevSalesReconDate)))";

                    lOutput.Transactions = new List<AccountingTransStruct>();
                    using (SqlCommand pSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        using (SqlDataReader lReader = pSQLCommand.ExecuteReader())
                        {
                            while (lReader.Read())
                            {
                                AccountingTransStruct lData = new AccountingTransStruct();
                                lData.TransactionID = Utils.SQLGetId(lReader, 0);
                                lData.ReservationID = Utils.SQLGetId(lReader, 1);
                                lData.PaymentTypeID = Utils.SQLGetId(lReader, 2);
                                lData.ReconID = Utils.SQLGetId(lReader, 3);
                                lData.DebtorsDayEnd = Utils.SQLGetId(lReader, 4);
                                lData.EffectiveDate = Utils.SQLGetDateTime(lReader, 5);
                                lData.Amount = Utils.SQLGetDecimal(lReader, 6);
                                lData.Description = Utils.SQLGetString(lReader, 7);
                                lData.CreatedDate = Utils.SQLGetDateTime(lReader, 8);

                                lOutput.Transactions.Add(lData);
                            }
                        }
                    }

                    // The opening is the previous recon's DepositLedger_Closing; the statement
                    // also returns this recon's date and its predecessor's date.
                    lSQL = "SELECT (SELECT DepositLedger_Closing FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " (NOLOCK) WHERE SalesReconID = (SELECT TOP 1 (SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R2 (NOLOCK) WHERE R2.SalesReconID < " + pReconID.ToString() + " ORDER BY R2.SalesReconID DESC))," +
                            "R1.SalesReconDate,(SELECT TOP 1 (SalesReconDate) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R2 (NOLOCK) WHERE R2.SalesReconID < " + pReconID.ToString() + " ORDER BY R2.SalesReconID DESC) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R1 (NOLOCK) WHERE R1.SalesReconID=" + pReconID.ToString();

                    using (SqlCommand pSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        using (SqlDataReader lReader = pSQLCommand.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                lOutput.DepositLedgerOpening = Utils.SQLGetDecimal(lReader, 0);
                                lOutput.ReconDate = Utils.SQLGetDateTime(lReader, 1);
                                lOutput.PrevReconDate = Utils.SQLGetDateTime(lReader, 2);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure before MinReconID was read would leave -1; it is raised to 0, so
                // callers never see the negative marker.
                if (lOutput.MinReconID < 0)
                {
                    lOutput.MinReconID = 0;
                }

                Utils.WriteLog(ex);
            }

            return lOutput;
        }

        /// <summary>
        /// Builds the in-house ledger report for one sales recon, in the same three steps as
        /// GetDepositLedgerReportData: the earliest recon with InHouseLedger_Closing, the
        /// transactions, then the opening figure and dates. The transactions are reservation rows
        /// stamped up to this recon that pass getTrialBalanceSqlWhere. Errors are logged and not
        /// rethrown.
        /// </summary>
        public static AccountingReconStruct GetGuestLedgerReportData(int pReconID)
        {
            AccountingReconStruct lOutput = new AccountingReconStruct();

            try
            {
                string lSQL = "SELECT MIN (SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " WHERE InHouseLedger_Closing IS NOT NULL";
                lOutput.MinReconID = -1;
                using (SqlConnection lConnection = Utils.newConnection())
                {
                    using (SqlCommand pSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        lConnection.Open();

                        using (SqlDataReader lReader = pSQLCommand.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                lOutput.MinReconID = Utils.SQLGetId(lReader, 0);
                            }
                        }
                    }

                    if (lOutput.MinReconID > pReconID)
                    {
                        return lOutput;
                    }


                    // Declares the two date variables that the shared filter fragment refers to.
                    // For the first recon, @PrevSalesReconDate stays NULL, which the fragment
                    // treats as no lower bound.
                    lSQL = "DECLARE @SalesReconDate AS DATETIME; SET @SalesReconDate = (SELECT R1.SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R1 (NOLOCK) WHERE R1.SalesReconID=" + pReconID.ToString() + "); " +
                            "DECLARE @PrevSalesReconDate AS DATETIME; SET @PrevSalesReconDate = (SELECT TOP 1 (SalesReconDate) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R (NOLOCK) WHERE R.SalesReconID < " + pReconID.ToString() + " ORDER BY R.SalesReconID DESC); " +
                            "SELECT T.TransactionID,T.ReservationID,T.PaymentTypeID,T.ExpenseTypeID,T.SalesReconID,T.Debtors_DayEnd,T.DateEffective,T.Amount,T.Comments," +
                            "(CASE WHEN T.Reversed_SalesReconID=" + pReconID.ToString() + " THEN (SELECT 1) ELSE (SELECT 0) END)," +
                            "(SELECT CASE WHEN ((T.ExpenseTypeID IS NOT NULL) AND (T.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(true) + "))) THEN (SELECT 1) ELSE (SELECT 0) END)," +
                            "(CASE WHEN (T.PaymentTypeID IS NOT NULL) THEN (SELECT ISNULL((SELECT SdlPaymentTypes.Description FROM SdlPaymentTypes (NOLOCK) WHERE SdlPaymentTypes.PaymentTypeID = T.PaymentTypeID),'')) ELSE (SELECT '') END)," +
                            "T.InHouse_DayEnd " +
                            "FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE ReservationID IS NOT NULL AND SalesReconID IS NOT NULL AND SalesReconID <= " + pReconID.ToString() + " AND " +
                            getTrialBalanceSqlWhere("T", pReconID);

                    lOutput.Transactions = new List<AccountingTransStruct>();
                    using (SqlCommand pSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        using (SqlDataReader lReader = pSQLCommand.ExecuteReader())
                        {
                            while (lReader.Read())
                            {
                                AccountingTransStruct lData = new AccountingTransStruct();
                                lData.TransactionID = Utils.SQLGetId(lReader, 0);
                                lData.ReservationID = Utils.SQLGetId(lReader, 1);
                                lData.PaymentTypeID = Utils.SQLGetId(lReader, 2);
                                lData.ExpenseTypeID = Utils.SQLGetId(lReader, 3);
                                lData.ReconID = Utils.SQLGetId(lReader, 4);
                                lData.DebtorsDayEnd = Utils.SQLGetId(lReader, 5);
                                lData.EffectiveDate = Utils.SQLGetDateTime(lReader, 6);
                                lData.Amount = Utils.SQLGetDecimal(lReader, 7);
                                lData.Description = Utils.SQLGetString(lReader, 8);
                                lData.IsReversal = (!lReader.IsDBNull(9) && Convert.ToBoolean(lReader.GetValue(9)));


                                // Sign handling is applied twice and can cancel out. A row
                                // reversed in this recon is negated. A row moved to the debtors
                                // ledger in this recon from an earlier recon is also negated,
                                // since it leaves this ledger. Example: 100 that is only reversed
                                // gives -100; 100 that is only moved gives -100; 100 both reversed
                                // and moved gives 100.
                                if (lData.IsReversal)
                                {
                                    lData.Amount = lData.Amount * -1;
                                }

                                if (lData.DebtorsDayEnd == pReconID && lData.ReconID < pReconID)
                                {
                                    lData.Amount = lData.Amount * -1;
                                }

                                lData.IsReFund = (!lReader.IsDBNull(10) && Convert.ToBoolean(lReader.GetValue(10)));
                                lData.PaymentTypeDescription = Utils.SQLGetString(lReader, 11);
                                lData.InHouseDayEnd = Utils.SQLGetId(lReader, 12);

                                lOutput.Transactions.Add(lData);
                            }
                        }
                    }

                    // The opening is the previous recon's InHouseLedger_Closing, returned with
                    // this recon's date and its predecessor's date.
                    lSQL = "SELECT (SELECT InHouseLedger_Closing FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " (NOLOCK) WHERE SalesReconID = (SELECT TOP 1 (SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R2 (NOLOCK) WHERE R2.SalesReconID < " + pReconID.ToString() + " ORDER BY R2.SalesReconID DESC)), R1.SalesReconDate, (SELECT TOP 1 (SalesReconDate) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R2 (NOLOCK) WHERE R2.SalesReconID < " + pReconID.ToString() + " ORDER BY R2.SalesReconID DESC) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R1 (NOLOCK) WHERE R1.SalesReconID=" + pReconID.ToString();

                    using (SqlCommand pSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        using (SqlDataReader lReader = pSQLCommand.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                lOutput.InHouseLedgerOpening = Utils.SQLGetDecimal(lReader, 0);
                                lOutput.ReconDate = Utils.SQLGetDateTime(lReader, 1);
                                lOutput.PrevReconDate = Utils.SQLGetDateTime(lReader, 2);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (lOutput.MinReconID < 0)
                {
                    lOutput.MinReconID = 0;
                }

                Utils.WriteLog(ex);
            }

            return lOutput;
        }

        /// <summary>
        /// Builds a WHERE fragment for one recon's in-house ledger rows. It takes rows with no
        /// debtor marker, rows marked for a later recon but stamped in this one, and rows reversed
        /// in this recon that the debtor fragment does not claim. The NOT IN subquery reuses
        /// getSQLDebtorString with alias T2 against SdTransactions named directly.
        /// </summary>
        private static string getSQLInHouseString(string pTableAlias, int pReconID)
        {
            StringBuilder lOutput = new StringBuilder();
            lOutput.Append("(");
            // All in house ledger transactions from from today
            lOutput.Append("((" + pTableAlias + ".Debtors_DayEnd = 0) OR ((" + pTableAlias + ".Debtors_DayEnd > " + pReconID.ToString() + ") AND (" + pTableAlias + ".SalesReconID = " + pReconID.ToString() + "))) OR ");

            // All in house ledger transactions that have been reversed today, that are in the debtors ledger
            lOutput.Append("((" + pTableAlias + ".Reversed_SalesReconID = " + pReconID.ToString() + ") AND (" + pTableAlias + ".TransactionID NOT IN (SELECT TransactionID FROM SdTransactions T2 (NOLOCK) WHERE " + getSQLDebtorString("T2", pReconID) + ")))");
            lOutput.Append(")");

            return lOutput.ToString();
        }

        /// <summary>
        /// Builds the matching debtor-ledger fragment. It takes rows moved to the debtors ledger in
        /// this recon; rows reversed in this recon that moved there earlier or have no reservation;
        /// and non-reservation rows stamped in this recon that carry no debtor marker. Example:
        /// alias "T2" and pReconID 12 give a fragment starting "((T2.Debtors_DayEnd = 12) OR".
        /// </summary>
        private static string getSQLDebtorString(string pTableAlias, int pReconID)
        {
            StringBuilder lOutput = new StringBuilder();
            lOutput.Append("(");
            // All debtors' ledger transactions from this sales recon
            lOutput.Append("(" + pTableAlias + ".Debtors_DayEnd = " + pReconID.ToString() + ") OR ");

            lOutput.Append("((" + pTableAlias + ".Reversed_SalesReconID = " + pReconID.ToString() + ") AND (((" + pTableAlias + ".Debtors_DayEnd > 0) AND (" + pTableAlias + ".Debtors_DayEnd < " + pReconID.ToString() + ")) OR (" + pTableAlias + ".ReservationID IS NULL))) OR ");

            lOutput.Append("((" + pTableAlias + ".Debtors_DayEnd = 0) AND (" + pTableAlias + ".ReservationID IS NULL) AND (" + pTableAlias + ".SalesReconID = " + pReconID.ToString() + "))");
            lOutput.Append(")");

            return lOutput.ToString();
        }

        /// <summary>
        /// Builds the debtor-ledger report for one sales recon, in the same three steps as the
        /// other ledger reports, with the earliest recon taken from DebtorLedger_Opening. The
        /// transactions are rows stamped up to this recon, not reversed before it, and either moved
        /// to the debtors ledger in this recon or reversed in it, ordered by reservation and then
        /// effective date. Errors are logged and not rethrown.
        /// </summary>
        public static AccountingReconStruct GetDebtorLedgerReportData(int pReconID)
        {
            AccountingReconStruct lOutput = new AccountingReconStruct();

            try
            {
                string lSQL = "SELECT MIN (SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " WHERE DebtorLedger_Opening IS NOT NULL";
                lOutput.MinReconID = -1;
                using (SqlConnection lConnection = Utils.newConnection())
                {
                    using (SqlCommand pSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        lConnection.Open();

                        using (SqlDataReader lReader = pSQLCommand.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                lOutput.MinReconID = Utils.SQLGetId(lReader, 0);
                            }
                        }
                    }

                    if (lOutput.MinReconID > pReconID)
                    {
                        return lOutput;
                    }

                    lSQL = "SELECT T.TransactionID,T.ReservationID,T.PaymentTypeID,T.ExpenseTypeID,T.SalesReconID,T.Debtors_DayEnd,T.DateEffective,T.Amount,T.Comments," +
                            "(CASE WHEN T.Reversed_SalesReconID=" + pReconID.ToString() + " THEN (SELECT 1) ELSE (SELECT 0) END)," +
                            "(SELECT CASE WHEN ((T.ExpenseTypeID IS NOT NULL) AND (T.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(true) + "))) THEN (SELECT 1) ELSE (SELECT 0) END)," +
                            "(CASE WHEN (T.PaymentTypeID > 0) THEN (SELECT ISNULL((SELECT SdlPaymentTypes.Description FROM SdlPaymentTypes (NOLOCK) WHERE SdlPaymentTypes.PaymentTypeID = T.PaymentTypeID),'')) ELSE (SELECT '') END)," +
                            "T.InHouse_DayEnd " +
                            "FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE SalesReconID IS NOT NULL AND SalesReconID <= " + pReconID.ToString() + " AND ((Reversed_SalesReconID IS NULL) OR (Reversed_SalesReconID >= " + pReconID.ToString() +
                            ")) AND ((Debtors_DayEnd = " + pReconID.ToString() + ") OR (Reversed_SalesReconID = " + pReconID.ToString() + ")) " +
                            "ORDER BY T.ReservationID,T.DateEffective";

                    lOutput.Transactions = new List<AccountingTransStruct>();
                    using (SqlCommand pSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        using (SqlDataReader lReader = pSQLCommand.ExecuteReader())
                        {
                            while (lReader.Read())
                            {
                                AccountingTransStruct lData = new AccountingTransStruct();
                                lData.TransactionID = Utils.SQLGetId(lReader, 0);
                                lData.ReservationID = Utils.SQLGetId(lReader, 1);
                                lData.PaymentTypeID = Utils.SQLGetId(lReader, 2);
                                lData.ExpenseTypeID = Utils.SQLGetId(lReader, 3);
                                lData.ReconID = Utils.SQLGetId(lReader, 4);
                                lData.DebtorsDayEnd = Utils.SQLGetId(lReader, 5);
                                lData.EffectiveDate = Utils.SQLGetDateTime(lReader, 6);
                                lData.Amount = Utils.SQLGetDecimal(lReader, 7);
                                lData.Description = Utils.SQLGetString(lReader, 8);
                                lData.IsReversal = (!lReader.IsDBNull(9) && Convert.ToBoolean(lReader.GetValue(9)));
                                // Only the reversal flag flips the sign here; unlike the guest
                                // ledger, rows moved in from an earlier recon keep their sign in
                                // this ledger.
                                if (lData.IsReversal)
                                {
                                    lData.Amount = lData.Amount * -1;
                                }
                                lData.IsReFund = (!lReader.IsDBNull(10) && Convert.ToBoolean(lReader.GetValue(10)));
                                lData.PaymentTypeDescription = Utils.SQLGetString(lReader, 11);
                                lData.InHouseDayEnd = Utils.SQLGetId(lReader, 12);

                                lOutput.Transactions.Add(lData);
                            }
                        }
                    }

                    // The opening is the previous recon's DebtorLedger_Closing. Unlike the other
                    // ledger reports, the predecessor's date is not fetched, so PrevReconDate is
                    // not assigned here.
                    lSQL = "SELECT (SELECT DebtorLedger_Closing FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " (NOLOCK) WHERE SalesReconID = (SELECT TOP 1 (SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R2 (NOLOCK) WHERE R2.SalesReconID < " + pReconID.ToString() + " ORDER BY R2.SalesReconID DESC)),SalesReconDate FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " (NOLOCK) WHERE SalesReconID = " + pReconID.ToString();

                    using (SqlCommand pSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        using (SqlDataReader lReader = pSQLCommand.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                lOutput.DebtorLedgerOpening = Utils.SQLGetDecimal(lReader, 0);
                                lOutput.ReconDate = Utils.SQLGetDateTime(lReader, 1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Same fallback as the other ledger reports: a MinReconID still at -1 after a
                // failure becomes 0.
                if (lOutput.MinReconID < 0)
                {
                    lOutput.MinReconID = 0;
                }

                Utils.WriteLog(ex);
            }

            return lOutput;
        }

        /// <summary>
        /// Decides whether an export of one period may proceed and puts any blocking reason in
        /// pMessage. One row of three columns is computed. Column 0 is NULL when the sequence check
        /// fails. Columns 1 and 2 hold the latest period already exported through each of the other
        /// two routes. The returned value is true on every path, so the outcome is carried by
        /// pMessage alone; errors are logged and leave pMessage empty.
        /// </summary>
        public static bool CanExport(Enums.ReportAccountingType pReportAccountingType, int pExportID, out string pMessage)
        {
            bool lIsOk = true;
            pMessage = String.Empty;
            try
            {
                using (SqlConnection lConnection = Utils.newConnection())
                {
                    string lSQL = "SELECT";

                    switch (pReportAccountingType)
                    {
                        case Enums.ReportAccountingType.CloseAndPost:
                            // Close-and-post sequence column: with no earlier export row it is the
                            // current time, which passes the check.
                            lSQL += "(CASE WHEN (SELECT TOP 1 AccountingExportID FROM SdlAccountingExports WHERE AccountingExportID < " + pExportID.ToString() + " ORDER BY AccountingExportID DESC) IS NOT NULL";
                            lSQL += " THEN (SELECT TOP 1 DateExported FROM SdlAccountingExports WHERE DateExported IS NULL AND AccountingExportID < " + pExportID.ToString() + " ORDER BY AccountingExportID DESC)";
                            lSQL += " ELSE GETDATE() END)";
                            // Any exported month end or sales recon shows up in these columns as
                            // an ID above 0, which blocks a close-and-post export.
                            lSQL += ",(SELECT TOP 1 MonthEndID FROM SdlMonthEnds WHERE DateExported IS NOT NULL ORDER BY MonthEndID DESC)";
                            lSQL += ",(SELECT TOP 1 SalesReconID FROM SdSalesRecon WHERE DateExported IS NOT NULL ORDER BY SalesReconID DESC)";
                            break;
                        case Enums.ReportAccountingType.MonthEnd:
                            // Month-end sequence column, worked for exporting month end 6 when 4
                            // and 5 exist. If neither 4 nor 5 has DateExported, or there is no
                            // earlier month end, the column is the current time and passes. If any
                            // earlier one was exported, the column is the DateExported of 5, the
                            // immediate predecessor, so 4 exported and 5 not gives NULL and the
                            // sequence message.
                            lSQL += "(CASE WHEN (SELECT TOP 1 MonthEndID FROM SdlMonthEnds WHERE MonthEndID < " + pExportID.ToString() + " ORDER BY MonthEndID DESC) IS NOT NULL";
                            lSQL += " THEN (CASE WHEN (SELECT TOP 1 MonthEndID FROM SdlMonthEnds WHERE DateExported IS NOT NULL AND MonthEndID < " + pExportID.ToString() + " ORDER BY MonthEndID DESC) IS NOT NULL";
                            lSQL += " THEN (SELECT DateExported FROM SdlMonthEnds WHERE MonthEndID = (SELECT TOP 1 MonthEndID FROM SdlMonthEnds WHERE MonthEndID < " + pExportID.ToString() + " ORDER BY MonthEndID DESC))";
                            lSQL += " ELSE GETDATE() END) ELSE GETDATE() END)";
                            // For month ends, column 1 is the latest exported sales recon and
                            // column 2 the latest exported close-and-post; the messages below
                            // follow that order.
                            lSQL += ",(SELECT TOP 1 SalesReconID FROM SdSalesRecon WHERE DateExported IS NOT NULL ORDER BY SalesReconID DESC)";
                            lSQL += ",(SELECT TOP 1 AccountingExportID FROM SdlAccountingExports WHERE DateExported IS NOT NULL ORDER BY AccountingExportID DESC)";
                            break;
                        case Enums.ReportAccountingType.DayEnd:
                            // Day-end sequence column, using the same rule over SdSalesRecon: once
                            // any earlier recon has been exported, the immediate predecessor must
                            // be exported too.
                            lSQL += "(CASE WHEN (SELECT TOP 1 SalesReconID FROM SdSalesRecon WHERE SalesReconID < " + pExportID.ToString() + " ORDER BY SalesReconID DESC) IS NOT NULL";
                            lSQL += " THEN (CASE WHEN (SELECT TOP 1 SalesReconID FROM SdSalesRecon WHERE DateExported IS NOT NULL AND SalesReconID < " + pExportID.ToString() + " ORDER BY SalesReconID DESC) IS NOT NULL";
                            lSQL += " THEN (SELECT DateExported FROM SdSalesRecon WHERE SalesReconID = (SELECT TOP 1 SalesReconID FROM SdSalesRecon WHERE SalesReconID < " + pExportID.ToString() + " ORDER BY SalesReconID DESC))";
                            lSQL += " ELSE GETDATE() END) ELSE GETDATE() END)";
                            // For day ends, column 1 is the latest close-and-post export and
                            // column 2 the latest exported month end.
                            lSQL += ",(SELECT TOP 1 AccountingExportID FROM SdlAccountingExports WHERE DateExported IS NOT NULL ORDER BY AccountingExportID DESC)";
                            lSQL += ",(SELECT TOP 1 MonthEndID FROM SdlMonthEnds WHERE DateExported IS NOT NULL ORDER BY MonthEndID DESC)";
                            break;
                    }

                    using (SqlCommand lSQLCommand = new SqlCommand(lSQL, lConnection))
                    {
                        lConnection.Open();

                        using (SqlDataReader lReader = lSQLCommand.ExecuteReader())
                        {
                            // A SELECT with no FROM yields exactly one row, so this Read succeeds
                            // whenever the statement runs.
                            if (lReader.Read())
                            {
                                switch (pReportAccountingType)
                                {
                                    // The checks run in priority order, so only the first blocking
                                    // condition found is reported, and the sequence check comes
                                    // before both route checks.
                                    case Enums.ReportAccountingType.CloseAndPost:
                                        if (lReader.IsDBNull(0))
                                        {
                                            pMessage = "Accounting periods closed must be exported in sequence. Please export your previous closed periods before continuing !";
                                        }
                                        else if (Utils.SQLGetId(lReader, 1) > 0)
                                        {
                                            pMessage = "Export has already been done from Month end";
                                        }
                                        else if (Utils.SQLGetId(lReader, 2) > 0)
                                        {
                                            pMessage = "Export has already been done from Day end";
                                        }
                                        break;
                                    case Enums.ReportAccountingType.MonthEnd:
                                        if (lReader.IsDBNull(0))
                                        {
                                            pMessage = "Accounting periods closed must be exported in sequence. Please export your previous closed periods before continuing !";
                                        }
                                        else if (Utils.SQLGetId(lReader, 1) > 0)
                                        {
                                            pMessage = "Export has already been done from Day end";
                                        }
                                        else if (Utils.SQLGetId(lReader, 2) > 0)
                                        {
                                            pMessage = "Export has already been done from Close and Post";
                                        }
                                        break;
                                    case Enums.ReportAccountingType.DayEnd:
                                        if (lReader.IsDBNull(0))
                                        {
                                            pMessage = "Accounting periods closed must be exported in sequence. Please export your previous closed periods before continuing !";
                                        }
                                        else if (Utils.SQLGetId(lReader, 1) > 0)
                                        {
                                            pMessage = "Export has already been done from Close and Post";
                                        }
                                        else if (Utils.SQLGetId(lReader, 2) > 0)
                                        {
                                            pMessage = "Export has already been done from Month end";
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }

            return lIsOk;
        }
        #endregion
    }
}
