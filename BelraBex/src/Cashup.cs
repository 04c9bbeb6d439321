/*
 * Runs the cash-up workflow over the SdTransactions table. It lists users who have transactions
 * not yet cashed up, reports an open or closed cash-up split into sales, expenses, payments and
 * altered transactions, and stamps a user's open rows with a new cash-up number.
 * getNewCashupString builds the shared filter: active rows (not cashed up, not cancelled) and
 * reversals (cashed-up rows cancelled since). Most counts and queries here append that filter. A
 * cash-up runs in order: CashupButtonMessage builds the confirmation text, CashupButton checks
 * permission and open POS tabs, and the private doCashUp writes one transactional batch and then
 * posts commission expenses through saveEmpCommTrans.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// Has only static methods and no fields. Each query opens and disposes its own SqlConnection,
    /// so results always come fresh from the database. User names, user records and permission
    /// checks come from SdlCache.
    /// </summary>
    public class Cashup
    {
        /// <summary>
        /// Returns one entry per distinct UserID among all users' active transactions. Passing -1
        /// as the user makes getNewCashupString match any UserID present in SdUsers instead of a
        /// single user. The display name comes from a correlated subquery, so each group needs no
        /// join.
        /// </summary>
        public static List<UsersModel> LoadCashUpUsers()
        {
            List<UsersModel> models = new List<UsersModel>();

            try
            {
                // The name subquery joins first and last name with one space and turns NULL parts
                // into empty strings. For example, Firstname "Ann" with a NULL Lastname gives "Ann
                // ", which the Trim below turns into "Ann".
                string SQL = "SELECT  SdTransactions.UserID,(SELECT ISNULL(U.Firstname,'') + ' ' + ISNULL(U.Lastname,'') FROM SdUsers U WITH (NOLOCK) WHERE U.UserID = SdTransactions.UserID) FROM SdTransactions WITH (NOLOCK) " + getNewCashupString("WHERE", "SdTransactions", -1, TranType.Active) + " GROUP BY SdTransactions.UserID";

                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(SQL, conn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                UsersModel model = new UsersModel();

                                model.UserID = SBase.Utils.SQLGetId(rdr, 0);
                                // Only IDs above zero become entries, so a group whose UserID
                                // reads as zero or below is skipped.
                                if (model.UserID > 0)
                                {
                                    model.Username = SBase.Utils.SQLGetString(rdr, 1).Trim();
                                    models.Add(model);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, from opening the connection to reading rows, comes back as this
                // one exception type, with the original kept as InnerException.
                throw new Exception("Could not load Users", e);
            }

            return models;
        }

        /// <summary>
        /// Uses TranType.All, so the result is true when the user has either active rows or
        /// reversals still to carry forward. A user whose only pending rows are reversals still
        /// gets true. A pUserID of zero or below widens the filter to every user in SdUsers.
        /// </summary>
        public static bool CashupButtonEnabled(int pUserID)
        {
            try
            {
                // The empty table name leaves the filter's column names unqualified.
                return (SBase.Utils.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID, TranType.All)) > 0);
            }
            catch (Exception e)
            {
                throw new Exception("cashupbutton", e);
            }
        }

        /// <summary>
        /// Returns a fragment that starts with a space, so callers can append it straight onto SQL
        /// text. The whole condition sits inside one pair of parentheses, so a later " AND ..."
        /// applies to the OR as a whole. Example: ("AND", "SdTransactions", 7, Active) gives " AND
        /// ((SdTransactions.UserID = 7 AND SdTransactions.CashUpNumber IS NULL AND
        /// SdTransactions.Reversed_CashUpNumber IS NULL AND SdTransactions.Cancel_TransactionID IS
        /// NULL))".
        /// </summary>
        private static string getNewCashupString(string pWhere, string pTableName, int pUserID, TranType pTranType = TranType.Active)
        {
            // The outer parenthesis opened here is closed just before the return. The groups added
            // between them stay together as one condition.
            string where = " " + pWhere + " (";

            // A positive ID matches rows for that one user. Any other value matches rows for any
            // user listed in SdUsers.
            if (pUserID > 0)
            {
                // Active group: rows owned by the user that have no cash-up number, no reversal
                // cash-up number and no cancelling transaction.
                if (pTranType == TranType.All || pTranType == TranType.Active)
                {
                    where += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "UserID = " + pUserID + " AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NULL)";
                }
                // The OR goes in only when both groups are emitted. Active or Reversals alone
                // therefore gives a single group, with no dangling operator.
                if (pTranType == TranType.All)
                {
                    where += " OR ";
                }
                // Reversals group: rows whose Change_UserID is the user, that are already in a
                // cash-up, that have a cancelling transaction, and that have not yet been carried
                // into a later cash-up through Reversed_CashUpNumber.
                if (pTranType == TranType.All || pTranType == TranType.Reversals)
                {
                    where += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Change_UserID = " + pUserID + " AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NOT NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NOT NULL)";
                }
            }
            else
            {
                // Same active conditions, but the owner only has to be any user in SdUsers rather
                // than one ID.
                if (pTranType == TranType.All || pTranType == TranType.Active)
                {
                    where += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "UserID IN (SELECT U2.UserID FROM SdUsers U2 WITH (NOLOCK)) AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NULL)";
                }
                if (pTranType == TranType.All)
                {
                    where += " OR ";
                }
                // Same reversal conditions, with Change_UserID matched against any user in
                // SdUsers.
                if (pTranType == TranType.All || pTranType == TranType.Reversals)
                {
                    where += "(" + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Change_UserID IN (SELECT U2.UserID FROM SdUsers U2 WITH (NOLOCK)) AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "CashUpNumber IS NOT NULL AND SdTransactions.Reversed_CashUpNumber IS NULL AND " + (string.IsNullOrEmpty(pTableName) ? "" : pTableName + ".") + "Cancel_TransactionID IS NOT NULL)";
                }
            }
            where += ")";

            return where;
        }

        /// <summary>
        /// Finds the user behind a cash-up number, either from the consolidated table or from the
        /// transactions stamped with that number. The loop keeps the last row read. It returns -1
        /// when no row exists.
        /// </summary>
        private static int getUserID(int pCashUpID, Boolean consolidated)
        {
            int value = -1;
            string SQL = "";

            try
            {
                // The consolidated table and SdTransactions have different columns, so the flag
                // picks both the table and the column to read.
                if (consolidated)
                {
                    SQL = "SELECT CashUp_UserID FROM SxConsCashup WHERE ConsCashUpNumber=" + pCashUpID;
                }
                else
                {
                    SQL = "SELECT DISTINCT(UserID) FROM SdTransactions WHERE CashUpNumber=" + pCashUpID;
                }

                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(SQL, conn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                value = SBase.Utils.SQLGetId(rdr, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not get user", e);
            }

            return value;
        }

        /// <summary>
        /// Builds a flat display list. It starts with a header row that carries only UserLabel,
        /// followed by sections of detail rows, and each section ends with a total row marked by a
        /// total* tranType. A positive pCashUpID reports a closed cash-up by its number. Otherwise
        /// the user's open active rows are reported. Detail mode reads each transaction's Amount.
        /// Summary mode groups by type and asks getTransactionTotal for each type's sum.
        /// </summary>
        public static List<TransactionModel> LoadCashupTransactions(int pUserID, int pCashUpID, bool pExcludeCheckBox, bool pDetailRadioButton, bool pSummaryRadioButton)
        {
            decimal cashUpValue = 0;
            decimal totalPaymentsReceived = 0;
            decimal totalGratuities = 0;
            decimal totalSales = 0;
            decimal totalExpenses = 0;
            decimal totalAlteredTransactions = 0;

            // Fragment that keeps the three employee-commission expense types out of the general
            // expenses section. It is appended after the NOT IN list of payment-like expense
            // types.
            string excludeGratuities = " AND SdTransactions.ExpenseTypeID NOT IN (" + ((int)(Enums.ExpenseTypeConsts.EmployeeCommissionPos)).ToString() + "," + ((int)(Enums.ExpenseTypeConsts.EmployeeCommissionRes)).ToString() + "," + ((int)(Enums.ExpenseTypeConsts.EmployeeCommissionConf)).ToString() + ")";
            string user = "";
            string SQL = "";

            List<TransactionModel> modelList = new List<TransactionModel>();

            // Without a positive user there is nothing to filter on. The list comes back empty,
            // without even a header row.
            if (pUserID <= 0)
            {
                return modelList;
            }
            // For an open cash-up, only active rows are counted. A user who has nothing active
            // gets an empty list, not a header followed by zero totals.
            if (pCashUpID <= 0)
            {
                if (SBase.Utils.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID, TranType.Active)) <= 0)
                {
                    return modelList;
                }
            }

            if (pCashUpID > 0)
            {
                // Closed cash-ups get a label such as "Cash Up 12 - <short date> - <display
                // name>", with the date read from the rows stamped with that number. Open ones
                // show only the display name.
                user = "Cash Up " + pCashUpID.ToString() + " - " + getCashUpDate(pCashUpID, false).ToShortDateString() + " - " + SdlCache.UserDisplayName(pUserID);
            }
            else
            {
                user = "Cash Up " + SdlCache.UserDisplayName(pUserID);
            }

            // TransactionModel is a struct, so every field of the header row other than UserLabel
            // keeps its default value: Amount 0, Tag 0, and TransTypeID charges, the enum's zero
            // member. Consumers can tell the header apart from other rows by its non-null
            // UserLabel.
            TransactionModel userModel = new TransactionModel();

            userModel.UserLabel = user;
            modelList.Add(userModel);

            try
            {
                // With the checkbox set, the report shows only the single expense type fixed in
                // the query below, under "Total Gratuities". The sales and expense sections are
                // skipped, but the payments and altered sections still run.
                if (pExcludeCheckBox)
                {
                    // In detail mode, Amount is added as column 3. Columns 0 to 2 are the same in
                    // both modes, so the reading code indexes them identically.
                    SQL = "SELECT SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description" + (pDetailRadioButton ? ",SdTransactions.Amount" : "") + " FROM SdTransactions INNER JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID WHERE SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID IN (" + 26.ToString() + ")";
                    if (pCashUpID > 0)
                    {
                        SQL += " AND SdTransactions.CashUpNumber=" + pCashUpID;
                    }
                    else
                    {
                        SQL += getNewCashupString("AND", "SdTransactions", pUserID, TranType.Active);
                    }
                    // GROUP BY is added only in summary mode. It collapses the rows to one per
                    // expense type, and getTransactionTotal then supplies that type's sum.
                    if (pSummaryRadioButton)
                    {
                        SQL += " GROUP BY SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description";
                    }

                    using (SqlConnection conn = SBase.Utils.newConnection())
                    {
                        conn.Open();
                        using (SqlCommand cmd = new SqlCommand(SQL, conn))
                        {
                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                while (rdr.Read())
                                {
                                    TransactionModel model = new TransactionModel();

                                    // Example of summary mode: an expense type with three rows of
                                    // 10, 20 and 5 arrives as one grouped row, and
                                    // getTransactionTotal returns 35 for it. In detail mode, each
                                    // of the three rows is listed with its own Amount.
                                    cashUpValue = pDetailRadioButton ? SBase.Utils.SQLGetDecimal(rdr, 3) : getTransactionTotal(tranType.expenses, pCashUpID, SBase.Utils.SQLGetId(rdr, 0), pUserID);

                                    model.Product = SBase.Utils.SQLGetString(rdr, 1).Trim();
                                    model.Description = SBase.Utils.SQLGetString(rdr, 2).Trim();
                                    model.Amount = cashUpValue;
                                    model.Tag = pUserID;
                                    model.TransTypeID = tranType.expenses;
                                    modelList.Add(model);

                                    totalGratuities += cashUpValue;
                                }
                                // ADD TOTALS //
                                TransactionModel model2 = new TransactionModel();
                                // Total rows do not set Tag, so they keep Tag 0, while detail rows
                                // carry the user ID.
                                model2.Product = "Expenses";
                                model2.Description = "Total Gratuities";
                                model2.Amount = totalGratuities;
                                model2.TransTypeID = tranType.totalgratuities;
                                modelList.Add(model2);
                            }
                        }
                    }
                }
                else
                {
                    // Products and levies are separate foreign keys on SdTransactions, so they
                    // need separate joins. The two queries fill one "Sales" section between them.
                    SQL = "SELECT SdlProducts.ProductID, SdlProducts.Name, SdlProducts.Description" + (pDetailRadioButton ? ",SdTransactions.Amount,SdTransactions.Quantity" : "") + " FROM SdTransactions INNER JOIN SdlProducts ON SdlProducts.ProductID=SdTransactions.ProductID WHERE SdTransactions.ProductID IS NOT NULL";
                    if (pCashUpID > 0)
                    {
                        SQL += " AND SdTransactions.CashUpNumber=" + pCashUpID;
                    }
                    else
                    {
                        SQL += getNewCashupString("AND", "SdTransactions", pUserID, TranType.Active);
                    }
                    if (pSummaryRadioButton)
                    {
                        SQL += " GROUP BY SdlProducts.ProductID, SdlProducts.Name, SdlProducts.Description";
                    }

                    using (SqlConnection conn = SBase.Utils.newConnection())
                    {
                        conn.Open();
                        using (SqlCommand cmd = new SqlCommand(SQL, conn))
                        {
                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                while (rdr.Read())
                                {
                                    TransactionModel model = new TransactionModel();

                                    cashUpValue = pDetailRadioButton ? SBase.Utils.SQLGetDecimal(rdr, 3) : getTransactionTotal(tranType.charges, pCashUpID, SBase.Utils.SQLGetId(rdr, 0), pUserID);

                                    model.Product = SBase.Utils.SQLGetString(rdr, 1).Trim();
                                    model.Description = SBase.Utils.SQLGetString(rdr, 2).Trim();
                                    if (pDetailRadioButton)
                                    {
                                        // GetInt16 requires Quantity to be a non-null smallint
                                        // column. It is read only in detail mode, the only mode
                                        // that selects it as column 4.
                                        model.Qty = rdr.GetInt16(4).ToString();
                                    }
                                    model.Amount = cashUpValue;
                                    model.Tag = pUserID;
                                    model.TransTypeID = tranType.charges;
                                    modelList.Add(model);

                                    totalSales += cashUpValue;
                                }

                                // The levy query runs while the product reader is still open on
                                // conn. It uses its own connection, conn2, because one
                                // SqlConnection cannot keep two open readers without MARS.
                                SQL = "SELECT SdlLevies.LevyID, SdlLevies.Name, SdlLevies.Description" + (pDetailRadioButton ? ",SdTransactions.Amount,SdTransactions.Quantity" : "") + " FROM SdTransactions INNER JOIN SdlLevies ON SdlLevies.LevyID=SdTransactions.LevyID WHERE SdTransactions.LevyID IS NOT NULL";
                                if (pCashUpID > 0)
                                {
                                    SQL += " AND SdTransactions.CashUpNumber=" + pCashUpID;
                                }
                                else
                                {
                                    SQL += getNewCashupString("AND", "SdTransactions", pUserID, TranType.Active);
                                }
                                if (pSummaryRadioButton)
                                {
                                    SQL += " GROUP BY SdlLevies.LevyID, SdlLevies.Name, SdlLevies.Description";
                                }
                                using (SqlConnection conn2 = SBase.Utils.newConnection())
                                {
                                    conn2.Open();
                                    using (SqlCommand cmd2 = new SqlCommand(SQL, conn2))
                                    {
                                        using (SqlDataReader rdr2 = cmd2.ExecuteReader())
                                        {
                                            while (rdr2.Read())
                                            {
                                                TransactionModel model = new TransactionModel();

                                                // Levies use the same choice as products. Detail
                                                // mode takes the row's Amount, and summary mode sums
                                                // all rows with this LevyID.
                                                cashUpValue = pDetailRadioButton ? SBase.Utils.SQLGetDecimal(rdr2, 3) : getTransactionTotal(tranType.levies, pCashUpID, SBase.Utils.SQLGetId(rdr2, 0), pUserID);

                                                model.Product = SBase.Utils.SQLGetString(rdr2, 1).Trim();
                                                model.Description = SBase.Utils.SQLGetString(rdr2, 2).Trim();
                                                if (pDetailRadioButton)
                                                {
                                                    model.Qty = rdr2.GetInt16(4).ToString();
                                                }
                                                model.Amount = cashUpValue;
                                                model.Tag = pUserID;
                                                // Levy rows are tagged as charges, so they show as
                                                // sales lines next to products.
                                                model.TransTypeID = tranType.charges;
                                                modelList.Add(model);

                                                // totalSales keeps adding to the product sum. The
                                                // single Sales total row therefore covers products
                                                // and levies together. For example, 300 in products
                                                // plus 45 in levies gives a Sales total of 345.
                                                totalSales += cashUpValue;

                                            }
                                            // ADD TOTALS //
                                            TransactionModel model2 = new TransactionModel();
                                            model2.Product = "Sales";
                                            model2.Description = "Total Sales ";
                                            model2.Amount = totalSales;
                                            model2.TransTypeID = tranType.totalsales;
                                            modelList.Add(model2);
                                        }
                                    }
                                }
                            }
                        }

                        // SdlCache.GetExpensePayments() is placed straight after NOT IN, so it
                        // must return a parenthesised ID list. The expense types it lists appear
                        // in the payments section instead, and the commission types are removed by
                        // excludeGratuities.
                        SQL = "SELECT SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description" + (pDetailRadioButton ? ",SdTransactions.Amount" : "") + " FROM SdTransactions INNER JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID WHERE SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID NOT IN " + SdlCache.GetExpensePayments() + excludeGratuities;
                        if (pCashUpID > 0)
                        {
                            SQL += " AND SdTransactions.CashUpNumber=" + pCashUpID;
                        }
                        else
                        {
                            SQL += getNewCashupString("AND", "SdTransactions", pUserID, TranType.Active);
                        }
                        if (pSummaryRadioButton)
                        {
                            SQL += " GROUP BY SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description";
                        }

                        // Uses a fresh connection after the product and levy connections have been
                        // disposed.
                        using (SqlConnection expConn = SBase.Utils.newConnection())
                        {
                            expConn.Open();
                            using (SqlCommand cmd = new SqlCommand(SQL, expConn))
                            {
                                using (SqlDataReader rdr = cmd.ExecuteReader())
                                {
                                    while (rdr.Read())
                                    {
                                        TransactionModel model = new TransactionModel();

                                        cashUpValue = pDetailRadioButton ? SBase.Utils.SQLGetDecimal(rdr, 3) : getTransactionTotal(tranType.expenses, pCashUpID, SBase.Utils.SQLGetId(rdr, 0), pUserID);

                                        model.Product = SBase.Utils.SQLGetString(rdr, 1).Trim();
                                        model.Description = SBase.Utils.SQLGetString(rdr, 2).Trim();
                                        model.Amount = cashUpValue;
                                        model.Tag = pUserID;
                                        model.TransTypeID = tranType.expenses;
                                        modelList.Add(model);

                                        totalExpenses += cashUpValue;
                                    }
                                    // ADD TOTALS //
                                    TransactionModel model2 = new TransactionModel();
                                    model2.Product = "Expenses";
                                    model2.Description = "Total Expenses ";
                                    model2.Amount = totalExpenses;
                                    model2.TransTypeID = tranType.totalexpenses;
                                    modelList.Add(model2);
                                }
                            }
                        }
                    }
                }

                int Payment_TypeID;
                int expenseTypeID;

                // The LEFT JOINs keep each row whichever of the two type columns it has. ISNULL
                // takes the payment type's name and description first and falls back to the
                // expense type's. Grouping by both IDs gives one row per payment type and one per
                // payment-like expense type.
                SQL = "SELECT SdTransactions.PaymentTypeID,SdTransactions.ExpenseTypeID, isnull(SdlPaymentTypes.Name,SdlExpenseTypes.Name), isnull(SdlPaymentTypes.Description,SdlExpenseTypes.Description) "
                      + "FROM SdTransactions "
                      + "LEFT JOIN SdlPaymentTypes ON SdlPaymentTypes.PaymentTypeID=SdTransactions.PaymentTypeID "
                      + "LEFT JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID "
                      + "WHERE (SdTransactions.PaymentTypeID IS NOT NULL OR (SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID IN " + SdlCache.GetExpensePayments() + "))";
                // Unlike the earlier sections, this query is grouped in every mode, so payments
                // are always summarised per type.
                if (pCashUpID > 0)
                {
                    SQL += " AND SdTransactions.CashUpNumber=" + pCashUpID;
                }
                else
                {
                    SQL += getNewCashupString("AND", "SdTransactions", pUserID, TranType.Active);
                }
                SQL += " GROUP BY SdTransactions.PaymentTypeID, SdlPaymentTypes.Name, SdlPaymentTypes.Description, SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description";
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(SQL, conn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                TransactionModel model = new TransactionModel();

                                // Rows with a positive payment type ID are summed by
                                // PaymentTypeID. All others came in through the payment-like
                                // expense types and are summed by ExpenseTypeID.
                                Payment_TypeID = SBase.Utils.SQLGetId(rdr, 0);
                                expenseTypeID = SBase.Utils.SQLGetId(rdr, 1);
                                if (Payment_TypeID > 0)
                                {
                                    cashUpValue = getTransactionTotal(tranType.payments, pCashUpID, Payment_TypeID, pUserID);
                                }
                                else
                                {
                                    cashUpValue = getTransactionTotal(tranType.expenses, pCashUpID, expenseTypeID, pUserID);
                                }

                                model.Product = SBase.Utils.SQLGetString(rdr, 2).Trim();
                                model.Description = SBase.Utils.SQLGetString(rdr, 3).Trim();
                                model.Amount = cashUpValue;
                                model.Tag = pUserID;
                                // Every row in this section is tagged payments, including those
                                // summed as expenses, so they all count toward Total Payments
                                // Received.
                                model.TransTypeID = tranType.payments;
                                modelList.Add(model);

                                totalPaymentsReceived += cashUpValue;
                            }
                            // ADD TOTALS //
                            TransactionModel model2 = new TransactionModel();
                            model2.Product = "Payments";
                            model2.Description = "Total Payments Received";
                            model2.Amount = totalPaymentsReceived;
                            model2.TransTypeID = tranType.totalpayments;
                            modelList.Add(model2);
                        }
                    }

                    // ALTERED TRANSACTIONS //
                    SQL = "SELECT SUM(SdTransactions.Amount) FROM SdTransactions";
                    // For a closed cash-up, altered rows are the reversals later carried into it
                    // through Reversed_CashUpNumber. For an open one, they are the reversals still
                    // waiting for the user.
                    if (pCashUpID > 0)
                    {
                        SQL += " WHERE SdTransactions.Reversed_CashUpNumber = " + pCashUpID;
                    }
                    else
                    {
                        SQL += getNewCashupString("WHERE", "SdTransactions", pUserID, TranType.Reversals);
                    }
                    // The outer parentheses from getNewCashupString make this AND apply to the
                    // whole reversal condition. With the checkbox set, only payment rows are
                    // summed.
                    if (pExcludeCheckBox)
                    {
                        SQL += " AND SdTransactions.PaymentTypeID IS NOT NULL";
                    }


                    using (SqlConnection conn3 = SBase.Utils.newConnection())
                    {
                        conn3.Open();
                        using (SqlCommand cmd3 = new SqlCommand(SQL, conn3))
                        {
                            using (SqlDataReader rdr3 = cmd3.ExecuteReader())
                            {
                                // SUM without GROUP BY returns exactly one row. A detail row is
                                // added only when that sum is nonzero, but the total row below is
                                // added every time, showing 0 when there is nothing.
                                TransactionModel model = new TransactionModel();

                                while (rdr3.Read())
                                {
                                    model = new TransactionModel();

                                    cashUpValue = SBase.Utils.SQLGetDecimal(rdr3, 0);
                                    if (cashUpValue != decimal.Zero)
                                    {
                                        model.Product = "Altered Transactions";
                                        model.Description = "";
                                        model.Amount = cashUpValue;
                                        model.Tag = pUserID;
                                        model.TransTypeID = tranType.alteredtransactions;
                                        modelList.Add(model);

                                        totalAlteredTransactions += cashUpValue;
                                    }
                                }

                                // ADD TOTALS //
                                model.Product = "Altered Transactions";
                                model.Description = "Total Altered Transactions";
                                model.Amount = totalAlteredTransactions;
                                model.TransTypeID = tranType.totalalteredtransactions;
                                modelList.Add(model);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the sections wraps into this one exception. The rows already
                // built are lost with it.
                throw new Exception("Could not load transactions", e);
            }

            return modelList;
        }

        /// <summary>
        /// Sums one amount column for a single product, levy, payment type, expense type or forex
        /// currency. It is restricted to a closed cash-up number or to the user's open active rows.
        /// The report sections call it in summary mode, and the payments section calls it for every
        /// row.
        /// </summary>
        private static decimal getTransactionTotal(tranType pType, int pCashUpID, int pTypeID, int pUserID)
        {
            string SQL = "";
            decimal value = 0;

            switch (pType)
            {
                case tranType.charges:
                    SQL = "SELECT sum(SdTransactions.Amount) FROM SdTransactions WHERE SdTransactions.ProductID=" + pTypeID;
                    break;

                case tranType.levies:
                    SQL = "SELECT sum(SdTransactions.Amount) FROM SdTransactions WHERE SdTransactions.LevyID=" + pTypeID;
                    break;

                case tranType.payments:
                    SQL = "SELECT sum(SdTransactions.Amount) FROM SdTransactions WHERE SdTransactions.PaymentTypeID=" + pTypeID;
                    break;

                // Forex totals sum ForexAmount instead of Amount and are keyed by ForexCurrencyID.
                case tranType.forex:
                    SQL = "SELECT sum(SdTransactions.ForexAmount) FROM SdTransactions WHERE SdTransactions.ForexCurrencyID=" + pTypeID;
                    break;

                case tranType.expenses:
                    SQL = "SELECT sum(SdTransactions.Amount) FROM SdTransactions WHERE SdTransactions.ExpenseTypeID=" + pTypeID;
                    break;

                default:
                    break;
            }

            // A closed cash-up is selected by number alone, so pUserID plays no part in that case.
            if (pCashUpID > 0)
            {
                SQL += " AND SdTransactions.CashUpNumber=" + pCashUpID;
            }
            else
            {
                SQL += getNewCashupString("AND", "SdTransactions", pUserID, TranType.Active);
            }

            try
            {
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(SQL, conn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            // The aggregate gives a single row, so the loop runs once and value
                            // takes that sum.
                            while (rdr.Read())
                            {
                                value = SBase.Utils.SQLGetDecimal(rdr, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not get cash up transactions", e);
            }

            return value;
        }

        private static DateTime getCashUpDate(int pCashUpID, Boolean consolidated)
        {
            DateTime date = DateTime.Now;
            string SQL = "";

            try
            {
                if (consolidated)
                {
                    SQL = "SELECT DateCashedUp FROM SxConsCashup WHERE ConsCashUpNumber=" + pCashUpID;
                }
                else
                {
                    SQL = "SELECT DISTINCT(DateCashedUp) FROM SdTransactions WHERE CashUpNumber=" + pCashUpID;
                }

                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(SQL, conn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                date = SBase.Utils.SQLGetDateTime(rdr, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not get date", e);
            }

            return date;
        }

        /// <summary>
        /// The first five members name the kinds of detail rows and the queries behind them. The
        /// total* members mark the closing row of each report section, and alteredtransactions
        /// marks the altered sum. It is stored in TransactionModel.TransTypeID.
        /// </summary>
        public enum tranType
        {
            charges,
            levies,
            payments,
            expenses,
            forex,
            alteredtransactions,
            totalgratuities,
            totalpayments,
            totalalteredtransactions,
            totalsales,
            totalexpenses
        }
        /// <summary>
        /// Chooses which groups getNewCashupString emits: Active for open rows, Reversals for
        /// cancelled rows to carry forward, and All for both joined by OR.
        /// </summary>
        private enum TranType
        {
            All,
            Active,
            Reversals
        }


        /// <summary>
        /// Lists past cash-ups with the newest number first. pIgnore returns an empty list without
        /// querying. A search ID or user ID of zero or below adds no condition, which matches the
        /// "&lt; ALL &gt;" entry with ID -1 built by loadCashupSearchUserComboBox.
        /// </summary>
        public static List<HistoryCashupModel> LoadHistoryCashups(bool pIgnore, int pCashUpSearchID, int pUserIDSearch)
        {
            List<HistoryCashupModel> models = new List<HistoryCashupModel>();
            if (pIgnore)
            {
                return models;
            }

            int cashupID = -1;
            int uID = -1;
            int consCashUpID = -1;
            string SQL = "";
            string cashup = "";
            string username = "";

            try
            {
                // DISTINCT over number, date, user and consolidated number gives one line per
                // cash-up. That holds because doCashUp stamps only one user's rows, all with one
                // timestamp. The correlated subquery picks the consolidated cash-up number, if the
                // cash-up belongs to one.
                SQL = "SELECT DISTINCT(CashUpNumber),DateCashedUp,UserID,(SELECT DISTINCT(SxConsCashup.ConsCashUpNumber) FROM SxConsCashup (NOLOCK) WHERE SxConsCashup.CashUpNumber=SdTransactions.CashUpNumber) FROM SdTransactions (NOLOCK) WHERE CashUpNumber IS NOT NULL" + (pCashUpSearchID > 0 ? " AND CashUpNumber LIKE '" + SBase.Utils.SQLSetIdParm(pCashUpSearchID) + "'" : "") + (pUserIDSearch > 0 ? " AND UserID=" + SBase.Utils.SQLSetIdStr(pUserIDSearch) : "") + " ORDER BY CashUpNumber DESC";
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(SQL, conn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                HistoryCashupModel model = new HistoryCashupModel();
                                cashupID = SBase.Utils.SQLGetId(rdr, 0);
                                // Example text: cash-up 12 becomes "12 - <date and time>", and if
                                // it belongs to consolidated cash-up 3, " (Consolidated - 3)" is
                                // added.
                                cashup = cashupID + " - " + SBase.Utils.SQLGetDateTime(rdr, 1).ToString().Trim();
                                uID = SBase.Utils.SQLGetId(rdr, 2);
                                consCashUpID = SBase.Utils.SQLGetId(rdr, 3);
                                if (consCashUpID > 0)
                                {
                                    cashup += " (Consolidated - " + consCashUpID + ")";
                                }
                                username = "";

                                // Linear search of the cached users. If the user is not found,
                                // UserID stays 0 and the name stays empty.
                                foreach (SdlUser usr in SdlCache.Users)
                                {
                                    if (usr.UserID == uID)
                                    {
                                        model.UserID = usr.UserID;
                                        username = SdlCache.UserDisplayName(usr);
                                        break;
                                    }
                                }

                                model.CashupText = cashup;
                                model.UserName = username.Trim();
                                // Tag holds the cash-up number itself, ready to use as a
                                // pCashUpID.
                                model.Tag = cashupID;
                                models.Add(model);
                            }
                        }
                    }
                }

                return models;
            }
            catch (Exception e)
            {
                throw new Exception("Could not load history", e);
            }
        }

        /// <summary>
        /// One row of the user list from LoadCashUpUsers. CashupButtonMessage reads UserID from the
        /// selected entries.
        /// </summary>
        public struct UsersModel
        {
            public int UserID { get; set; }
            public string Username { get; set; }
            public bool UserSelected { get; set; }
        }

        /// <summary>
        /// One display row of the cash-up report. Header rows set only UserLabel, and total rows
        /// leave Tag at 0. It is a value type, so every list entry is an independent copy.
        /// </summary>
        public struct TransactionModel
        {
            public int Tag { get; set; }
            public string Product { get; set; }
            public string Description { get; set; }
            public string Qty { get; set; }
            public decimal Amount { get; set; }
            public bool CodeReturned { get; set; }
            public string UserLabel { get; set; }
            public tranType TransTypeID { get; set; }
        }

        /// <summary>
        /// One line of the history list. Tag is the cash-up number, and UserID stays 0 when the
        /// user is not in the cache.
        /// </summary>
        public struct HistoryCashupModel
        {
            public int Tag { get; set; }
            public int UserID { get; set; }
            public string CashupText { get; set; }
            public string UserName { get; set; }
        }

        /// <summary>
        /// Puts "&lt; ALL &gt;" with ID -1 first, then one entry per cached user. The names are
        /// built from first and last name directly, not through UserDisplayName.
        /// </summary>
        public static List<SearchUserComboModel> loadCashupSearchUserComboBox()
        {
            List<SearchUserComboModel> users = new List<SearchUserComboModel>();
            SearchUserComboModel model = new SearchUserComboModel();

            model.ID = -1;
            model.Description = "< ALL >";
            users.Add(model);

            foreach (SdlUser u in SdlCache.Users)
            {
                model = new SearchUserComboModel();

                model.ID = u.UserID;
                model.Description = u.Firstname + " " + u.Lastname;
                users.Add(model);
            }

            return users;
        }

        public struct SearchUserComboModel
        {
            public int ID { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// Decides which users a cash-up will cover and builds the confirmation text. Result starts
        /// true and is never changed. When a permission check fails, the struct comes back with an
        /// empty MessageText, so callers must treat an empty message as "do not proceed".
        /// </summary>
        public static Structs.CashUpResponseStruct CashupButtonMessage(List<UsersModel> pUsersSelected, bool pSingleUser, int pActiveUserID, int pUserID)
        {
            try
            {
                List<int> userIDs = new List<int>();

                Structs.CashUpResponseStruct shortStruct = new Structs.CashUpResponseStruct
                {
                    ID = pUserID,
                    UserIDs = userIDs,
                    Result = true,
                    MessageText = string.Empty,
                    CaptionText = string.Empty
                };

                // In multi-user mode, only selected users who have active rows or pending
                // reversals are kept. Selected users with nothing to cash up drop out quietly.
                if (!pSingleUser && pUsersSelected.Count > 0)
                {
                    for (int i = 0; i < pUsersSelected.Count; i++)
                    {
                        if (SBase.Utils.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUsersSelected[i].UserID, Cashup.TranType.All)) > 0)
                        {
                            userIDs.Add(pUsersSelected[i].UserID);
                            shortStruct.UserIDs = userIDs;
                        }
                    }
                }

                // Falls back to pUserID alone when single-user mode is on or when none of the
                // selected users qualified.
                if (pUserID > 0 && SdlCache.ListIsNullOrEmpty(userIDs))
                {
                    userIDs.Add(pUserID);
                    shortStruct.UserIDs = userIDs;
                }

                if (userIDs.Count > 0)
                {
                    List<string> username = new List<string>();
                    bool cashupAll = false;
                    // Cashing up more than one user requires pUserID to pass permission 301. Once
                    // it passes, cashupAll skips the check for each user in the loop.
                    if (userIDs.Count > 1)
                    {
                        if (!SdlCache.UserMayExecute(pUserID, 301))
                        {
                            return shortStruct;
                        }
                        cashupAll = true;
                    }
                    for (int i = 0; i < userIDs.Count; i++)
                    {
                        // Example: userIDs [5] with active user 5 needs no permission. userIDs [5]
                        // with active user 9 needs permission 301 for pUserID before the name is
                        // added.
                        if (!cashupAll && userIDs[i] != pActiveUserID)
                        {
                            if (!SdlCache.UserMayExecute(pUserID, 301))
                            {
                                return shortStruct;
                            }
                            cashupAll = true;
                        }
                        username.Add(SdlCache.UserDisplayName(userIDs[i]));
                    }

                    string textMessage = string.Empty;

                    // One name gives the singular wording and several give a list, one name per
                    // line. The final branch returns the struct without a message.
                    if (username.Count == 1)
                    {
                        textMessage = "The following user will now be cashed-up:" + "\r\n" + username[0];
                    }
                    else if (username.Count > 1)
                    {
                        textMessage = "The following users will now be cashed-up:";
                        for (int i = 0; i < username.Count; i++)
                        {
                            textMessage += "\r\n" + username[i];
                        }
                    }
                    else
                    {
                        return shortStruct;
                    }

                    shortStruct.MessageText = textMessage + "\r\n\r\nNOTE: Once action is performed it cannot be reversed.";
                }
                return shortStruct;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Performs the cash-up for pUserID on behalf of pActiveUserID. Result stays false unless
        /// doCashUp reports success, and the message is written to the log either way, empty when
        /// doCashUp fails.
        /// </summary>
        public static Structs.ResponseStruct CashupButton(List<int> pUserIDs, int pActiveUserID,int pUserID,decimal ptotalCashOnHand)
        {
            try
            {
                Structs.ResponseStruct shortStruct = new Structs.ResponseStruct
                {
                    ID = pUserID,
                    Result = false,
                    MessageText = string.Empty,
                    CaptionText = string.Empty
                };

                
                int pCashUpID = -1;

                // Cashing up someone else requires permission 301 for the acting user. Cashing up
                // oneself needs no check.
                if (pUserID != pActiveUserID && !SdlCache.UserMayExecute(pActiveUserID, 301))
                {
                    shortStruct.Result = false;
                    shortStruct.MessageText = "User May not Procceed Cashups";
                    shortStruct.CaptionText = "User May not Procceed Cashups";
                    return shortStruct;
                }

                // Any POS tab of this user that is not closed blocks the cash-up before anything
                // is written.
                if (SBase.Utils.CountRows("SdPOSTabs", "WHERE UserID=" + SBase.Utils.SQLSetIdParm(pUserID) + " AND Closed=" + SBase.Utils.SQLBoolean(false)) > 0)
                {
                    shortStruct.MessageText = SdlCache.UserDisplayName(pUserID) + "has open tables in POS." + "\nPlease close the tables before continuing.";
                    shortStruct.CaptionText = "Please Close Open tables in pos";
                    shortStruct.MessageText = "Please Close Open tables in pos";
                    shortStruct.Result = false;
                    return shortStruct;
                }

                // doCashUp logs its own failures and returns false, so a failed cash-up reaches
                // this point with Result false and an empty message.
                if (doCashUp(pUserID, ptotalCashOnHand, out pCashUpID))
                {
                    SdlActivityLog.AddActivity("User cashed up: " + SdlCache.UserDisplayName(pUserID), Enums.ActivityCategory.System, -1, pActiveUserID);
                    shortStruct.Result = true;
                    shortStruct.MessageText = "User Successfully Cashed Up";
                }
                SBase.Utils.WriteLog(shortStruct.MessageText); 
                return shortStruct;
            }
            catch (Exception ex)
            {
                // Errors are logged here before being rethrown, so they also reach the log when
                // the caller handles them.
                SBase.Utils.WriteLog(ex); 
                throw ex;
            }
        }

        /// <summary>
        /// Stamps every active row of the user with a new cash-up number, carries the user's
        /// pending reversals into it and, under float control, records the float and the counted
        /// cash. It returns true when the batch changed any row. The chosen number comes back
        /// through pCashUpID, or -1 when nothing ran.
        /// </summary>
        private static bool doCashUp(int pUserID, decimal ptotalCashOnHand, out int pCashUpID)
        {
            bool good = false;

            pCashUpID = -1;

            if (pUserID <= 0)
            {
                return good;
            }

            // pCashUpID was just set to -1, so this count always runs. When the user has no active
            // rows, nothing is written and the method returns false.
            if (pCashUpID <= 0)
            {
                if (SBase.Utils.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID, TranType.Active)) <= 0)
                {
                    return good;
                }
            }

            try
            {
                string SQL;
                SdlUser u = SdlCache.GetUserFromUserID(pUserID);
                decimal total = decimal.Zero;
                // Under float control, the counted cash passed in becomes the stored total.
                // Otherwise total stays zero and is not used.
                if (u.FloatControl)
                {
                    total = ptotalCashOnHand;
                    SBase.Utils.WriteLog(total.ToString()); 
                }

                // The number is MAX+1, read again under an update lock inside the batch below, so
                // a concurrent cash-up waits until this batch commits.
                pCashUpID = getNewID();

                // XACT_ABORT makes any runtime error roll back the whole transaction, so the rows
                // are never left half stamped. The active rows are stamped first. They all have no
                // Cancel_TransactionID, so the first update cannot create rows for the reversal
                // update that follows.
                SQL = "SET XACT_ABORT ON; BEGIN TRAN; SELECT @CashUpNumber = ISNULL(MAX(CashUpNumber), 0) + 1 FROM SdTransactions WITH (UPDLOCK, HOLDLOCK); IF @CashUpNumber <= 0 SET @CashUpNumber = 1;";
                SQL += " UPDATE SdTransactions SET CashUpNumber=@CashUpNumber,DateCashedUp=@DateCashedUp" + getNewCashupString("WHERE", "", u.UserID, TranType.Active) + ";";
                // The same number goes into Reversed_CashUpNumber. LoadCashupTransactions uses
                // this to list the reversals as altered transactions of this cash-up.
                SQL += " UPDATE SdTransactions SET Reversed_CashUpNumber=@CashUpNumber" + getNewCashupString("WHERE", "", u.UserID, TranType.Reversals) + ";";
                if (u.FloatControl)
                {
                    // The sequence value is fetched when the text is built, before the batch is
                    // sent, and is embedded as a literal. Only the cash-up number, float and total
                    // go in as parameters.
                    SQL += " INSERT INTO SXCashUps ( LinkID, CashUpNumber, FloatReceived, Total ) VALUES ( " + SdlSequence.GetNextValue("SXCashUps") + ", @CashUpNumber, @FloatReceived, @Total);";
                }
                SQL += " COMMIT TRAN;";
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();

                    SqlCommand cmd = new SqlCommand(SQL, conn);
                    // InputOutput sends the getNewID value in as the starting value. The batch
                    // overwrites it with the number it computes under lock, and reading Value
                    // after execution returns the number actually used.
                    SqlParameter cashUpParam = cmd.Parameters.Add("@CashUpNumber", System.Data.SqlDbType.Int);
                    cashUpParam.Value = pCashUpID;
                    cashUpParam.Direction = System.Data.ParameterDirection.InputOutput;
                    // One timestamp for every stamped row. That is why getCashUpDate's DISTINCT
                    // returns a single date.
                    cmd.Parameters.Add("@DateCashedUp", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                    if (u.FloatControl)
                    {
                        // A negative float amount is stored as zero. For example, the -1 written
                        // back below after each float cash-up is recorded as a float of 0 next
                        // time if nothing replaced it.
                        cmd.Parameters.AddWithValue("@FloatReceived", (u.FloatAmount < decimal.Zero ? decimal.Zero : u.FloatAmount));
                        cmd.Parameters.AddWithValue("@Total", total);
                    }

                    // ExecuteNonQuery adds up the rows changed by the UPDATE and INSERT
                    // statements. The variable assignment is a SELECT and does not count.
                    good = cmd.ExecuteNonQuery() > 0;
                    pCashUpID = Convert.ToInt32(cashUpParam.Value);

                    conn.Close();
                    // Resets the cached user's float to -1 and saves it, so the float just
                    // recorded is not carried into the next cash-up.
                    if (u.FloatControl)
                    {
                        u.FloatAmount = -1;
                        u.Save();
                    }
                    // Commission expenses are posted only after the batch succeeds, and they use
                    // the number the batch returned.
                    if (good)
                    {
                        saveEmpCommTrans(pCashUpID, u);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged, not thrown. The method returns whatever good held when the
                // failure happened.
                SBase.Utils.WriteLog(e); 
            }

            return good;
        }
        /// <summary>
        /// For each commission kind, when the user has a positive percentage and
        /// getEmployeeCommissions gives a positive CommissionDue, saves an Expense transaction for
        /// that amount, tagged with the user. It returns false on a missing user or a caught error,
        /// and true otherwise.
        /// </summary>
        private static bool saveEmpCommTrans(int pCashUpID, SdlUser pUser)
        {
            try
            {
                if (pUser == null)
                {
                    return false;
                }
                if (pUser.UserID <= 0)
                {
                    return false;
                }

                Structs.EmployeeCommStruct sttruct;
                string userName = SdlCache.UserDisplayName(pUser);

                // The && chain stops early. The commission query runs only when the percentage is
                // positive, and a transaction is saved only when the query succeeded and the
                // amount due is above zero.
                if (pUser.CommPercOnPosSales > 0 && getEmployeeCommissions(pCashUpID, pUser, Enums.ExpenseTypeConsts.EmployeeCommissionPos, out sttruct) && sttruct.CommissionDue > decimal.Zero)
                {
                    SdhTransaction.SaveNewTransaction(new SdhTransaction(Enums.TransactionTypes.Expense)
                    {
                        Amount = sttruct.CommissionDue,
                        ExpenseTypeID = (int)Enums.ExpenseTypeConsts.EmployeeCommissionPos,
                        Comments = "Employee Commission - POS - " + userName,
                        UserID = pUser.UserID
                    }, -1, -1, -1, -1, true, pUser.UserID);
                }
                if (pUser.CommPercOnAccomSales > 0 && getEmployeeCommissions(pCashUpID, pUser, Enums.ExpenseTypeConsts.EmployeeCommissionRes, out sttruct) && sttruct.CommissionDue > decimal.Zero)
                {
                    SdhTransaction.SaveNewTransaction(new SdhTransaction(Enums.TransactionTypes.Expense)
                    {
                        Amount = sttruct.CommissionDue,
                        ExpenseTypeID = (int)Enums.ExpenseTypeConsts.EmployeeCommissionRes,
                        Comments = "Employee Commission - Reservations - " + userName,
                        UserID = pUser.UserID
                    }, -1, -1, -1, -1, true, pUser.UserID);
                }
                if (pUser.CommPercOnConfSales > 0 && getEmployeeCommissions(pCashUpID, pUser, Enums.ExpenseTypeConsts.EmployeeCommissionConf, out sttruct) && sttruct.CommissionDue > decimal.Zero)
                {
                    SdhTransaction.SaveNewTransaction(new SdhTransaction(Enums.TransactionTypes.Expense)
                    {
                        Amount = sttruct.CommissionDue,
                        ExpenseTypeID = (int)Enums.ExpenseTypeConsts.EmployeeCommissionConf,
                        Comments = "Employee Commission - Conference - " + userName,
                        UserID = pUser.UserID
                    }, -1, -1, -1, -1, true, pUser.UserID);
                }
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e); 
                return false;
            }
            finally
            {
                // Runs in finally, so it runs after a normal finish, after the early returns and
                // after a caught exception. It repeats the reversal stamping with this cash-up
                // number for any reversals pending for the user.
                string SQL = "UPDATE SdTransactions SET Reversed_CashUpNumber=@CashUpNumber" + getNewCashupString("WHERE", "", pUser.UserID, TranType.Reversals);

                SqlConnection conn = SBase.Utils.newConnection();
                conn.Open();
                SqlCommand cmd = new SqlCommand(SQL, conn);
                cmd.Parameters.Add("@CashUpNumber", System.Data.SqlDbType.Int).Value = pCashUpID;
                cmd.Parameters.Add("@DateCashedUp", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                cmd.ExecuteNonQuery();
                conn.Close();
            }

            return true;
        }
        /// <summary>
        /// Returns MAX(CashUpNumber) + 1, with a floor of 1. For example, a maximum of 41 gives 42,
        /// and a result of zero or below becomes 1. doCashUp uses it only as the initial parameter
        /// value, because its batch recomputes the number under lock.
        /// </summary>
        private static int getNewID()
        {
            int newID = 1;
            string SQL = "";

            try
            {
                SQL = "SELECT MAX(CashUpNumber) FROM SdTransactions";
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(SQL, conn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                newID = SBase.Utils.SQLGetId(rdr, 0);
                                newID++;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not set cashup numbers", e);
            }

            if (newID <= 0)
            {
                newID = 1;
            }

            return newID;
        }
                                                                          
        /// <summary>
        /// Computes one commission breakdown from a single aggregate query. It returns true and
        /// fills outEmpStruct when a row is read. Errors are logged and rethrown, and
        /// saveEmpCommTrans then catches them.
        /// </summary>
        private static bool getEmployeeCommissions(int pCashUpID, SdlUser pUser, Enums.ExpenseTypeConsts pExpenseType, out Structs.EmployeeCommStruct outEmpStruct)
        {
            try
            {
                string excludeCommissions = " AND SdTransactions.ExpenseTypeID NOT IN (" + ((int)(Enums.ExpenseTypeConsts.EmployeeCommissionPos)).ToString() + "," + ((int)(Enums.ExpenseTypeConsts.EmployeeCommissionRes)).ToString() + "," + ((int)(Enums.ExpenseTypeConsts.EmployeeCommissionConf)).ToString() + ")";
                string SQL;

                outEmpStruct = new Structs.EmployeeCommStruct();

                if (pExpenseType == Enums.ExpenseTypeConsts.EmployeeCommissionRes || pExpenseType == Enums.ExpenseTypeConsts.EmployeeCommissionConf)
                {
                    return false;
                }
                if (pUser == null)
                {
                    return false;
                }
                if (pUser.UserID <= 0)
                {
                    return false;
                }

                // One pass yields four sums. Sales covers product and levy amounts, less Tax1 when
                // the user's commission excludes taxes. Discount covers the expense type fixed in
                // the query. Expenses covers the other expense types. CCPayments covers
                // credit-card payments. excludeCommissions sits inside both expense CASE
                // conditions, so commission expenses count in neither.
                SQL = "SELECT SUM(CASE WHEN(ProductID IS NOT NULL OR LevyID IS NOT NULL) THEN Amount" + (pUser.CommCalculateExclTaxes ? " - Tax1" : "") + " ELSE 0 END) as Sales " +
                        ",SUM(CASE WHEN(ExpenseTypeID IS NOT NULL AND ExpenseTypeID=" + 5 + excludeCommissions + ") THEN Amount ELSE 0 END) as Discount " +
                        ",SUM(CASE WHEN(ExpenseTypeID IS NOT NULL AND ExpenseTypeID<>" + 5 + excludeCommissions + ") THEN Amount ELSE 0 END) as Expenses " +
                        ",SUM(CASE WHEN(PaymentTypeID IS NOT NULL AND PaymentTypeID=" + (int)(Enums.PaymentTypeConsts.CreditCard) + ") THEN Amount ELSE 0 END) as CCPayments FROM SdTransactions" +
                        (pCashUpID > 0 ? " WHERE SdTransactions.CashUpNumber=" + pCashUpID : getNewCashupString("WHERE", "SdTransactions", pUser.UserID, TranType.Active));

                // POS commission covers only rows linked to a POS tab.
                switch (pExpenseType)
                {
                    case Enums.ExpenseTypeConsts.EmployeeCommissionPos:
                        SQL += " AND PosTabID IS NOT NULL";
                        break;
                    case Enums.ExpenseTypeConsts.EmployeeCommissionRes:
                        SQL += " AND PosTabID IS NULL AND ReservationID IS NOT NULL AND Conf_ReservationID IS NULL";
                        if (!pUser.CommInclResExtras)
                        {
                            SQL += " AND SdTransactions.ProductID IN (SELECT ProductID FROM SdlProducts WHERE ProductTypeID IN (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + ((int)(Enums.ProductTypeTypes.IsAccommodation)) + "))";
                        }
                        break;
                    case Enums.ExpenseTypeConsts.EmployeeCommissionConf:
                        SQL += " AND PosTabID IS NULL AND Conf_ReservationID IS NOT NULL";
                        if (!pUser.CommInclConfExtras)
                        {
                            SQL += " AND SdTransactions.ProductID IN (SELECT ProductID FROM SdlProducts WHERE ProductTypeID IN (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + ((int)(Enums.ProductTypeTypes.IsConference)) + "))";
                        }
                        break;
                }

                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(SQL, conn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                decimal sales = SBase.Utils.SQLGetDecimal(rdr, 0);
                                decimal discount = SBase.Utils.SQLGetDecimal(rdr, 1);
                                decimal expenses = SBase.Utils.SQLGetDecimal(rdr, 2);
                                decimal ccPayments = SBase.Utils.SQLGetDecimal(rdr, 3);
                                decimal totalExpenses = discount + expenses;
                                // Math.Abs makes the sign of the stored expenses irrelevant.
                                // Example: sales 1000, discount -50 and expenses -30 give
                                // totalExpenses -80 and commissionable 920. At CommPercOnPosSales
                                // 5, the commission is 46.
                                decimal commissionable = sales - Math.Abs(totalExpenses);
                                decimal commission = (commissionable * Convert.ToDecimal(pUser.CommPercOnPosSales)) / 100;
                                decimal ccFees = 0;
                                // Card fees apply only when the card payment sum is negative and a
                                // deduction percentage is set. Example: ccPayments -200 at 2
                                // percent gives ccFees -4, and the due amount is 46 - 4 = 42.
                                if (ccPayments < decimal.Zero && pUser.CommDeductCCPerc > 0)
                                {
                                    ccFees = (ccPayments * Convert.ToDecimal(pUser.CommDeductCCPerc)) / 100;
                                }
                                decimal commissionDue = commission - Math.Abs(ccFees);

                                outEmpStruct = new Structs.EmployeeCommStruct
                                {
                                    Sales = sales,
                                    Expenses = totalExpenses,
                                    Commissionable = commissionable,
                                    Commission = commission,
                                    CCFees = ccFees,
                                    CommissionDue = commissionDue
                                };

                                return true;

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e); 
                throw e;
            }

            return false;
        }

        /// <summary>
        /// Lays active note and coin denominations side by side in ascending value, one pair per
        /// row. The row count is the longer list's count, and the shorter side is padded with empty
        /// strings. Example: 3 notes and 5 coins give 5 rows, and rows 4 and 5 have an empty
        /// NotesValue.
        /// </summary>
        public static List<CashOnHandModel> PopulateCashOnHand()
        {
            try
            {
                List<CashOnHandModel> Values = new List<CashOnHandModel>();
                CashOnHandModel ValueModels;
                List<SdlCashDenominations> models = LoadAllCashDemoninations(false);
                List<SdlCashDenominations> CoinsModel = new List<SdlCashDenominations>();
                List<SdlCashDenominations> NotesModel = new List<SdlCashDenominations>();
                // When the load returns null, both lists stay empty and the method returns no
                // rows.
                if (models != null)
                {
                    CoinsModel = models.Where(D => D.CashDenominationType == (int)Enums.CashDenominationType.Coin).OrderBy(D => D.Value).ToList();
                    NotesModel = models.Where(D => D.CashDenominationType == (int)Enums.CashDenominationType.Note).OrderBy(D => D.Value).ToList();
                }
                int max = NotesModel != null ? NotesModel.Count : 0;
                if (CoinsModel != null && CoinsModel.Count > max)
                {
                    max = CoinsModel.Count;
                }

                for (int i = 0; i < max; i++)
                {
                    ValueModels = new CashOnHandModel();
                    ValueModels.NotesValue = NotesModel.Count > i ? NotesModel[i].Value.ToString() : string.Empty;
                    ValueModels.CoinsValue = CoinsModel.Count > i ? CoinsModel[i].Value.ToString() : string.Empty;
                    Values.Add(ValueModels);
                }
                return Values;
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// One row of the cash-on-hand grid. Each side holds a denomination value as text, or an
        /// empty string where that side has run out.
        /// </summary>
        public struct CashOnHandModel
        {
            public string NotesValue { get; set; }
            public string CoinsValue { get; set; }
        }

        /// <summary>
        /// Delegates to LoadAll on a fresh SdlCashDenominations instance. The flag decides whether
        /// inactive denominations are included.
        /// </summary>
        private static List<SdlCashDenominations> LoadAllCashDemoninations(Boolean pIncludeInActive)
        {
            try
            {
                SdlCashDenominations model = new SdlCashDenominations();
                return model.LoadAll(pIncludeInActive);
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex);
                throw ex;
            }

        }

        /// <summary>
        /// Does not cash up. It only reports whether the user has active rows still open, returning
        /// Result true with a prompt when there are some. Unlike CashupButtonEnabled, it ignores
        /// pending reversals. It overloads the private doCashUp by parameter list only.
        /// </summary>
        public static Structs.ResponseStruct doCashUp(int pUserID)
        {
            try
            {
                Structs.ResponseStruct shortStruct = new Structs.ResponseStruct
                {
                    ID = pUserID,
                    Result = false,
                    MessageText = string.Empty,
                    CaptionText = string.Empty
                };

                if (pUserID <= 0)
                {
                    return shortStruct;
                }

                // A count above zero means at least one open, uncancelled transaction. A pUserID
                // of zero or below never reaches this point, because the earlier check returns
                // first.
                if (SBase.Utils.CountRows("SdTransactions", getNewCashupString("WHERE", "", pUserID, Cashup.TranType.Active)) > 0)
                {
                    shortStruct.MessageText = "You have an outstanding cashup" + "\n Do you want to cashup now ?";
                    shortStruct.CaptionText = "Outstanding cashup";
                    shortStruct.Result = true;

                }
                else
                {
                    shortStruct.Result = false;
                }
                return shortStruct;
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex);
                throw ex;
            }
        }

    }
}
