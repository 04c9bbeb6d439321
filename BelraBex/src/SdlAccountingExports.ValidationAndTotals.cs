/*
 * Checks that account and GL mapping data are ready for an accounting export, then totals and
 * posts the data of one export. ValidateAccountData and ValidateGLCodes each open their own
 * connection and run a series of queries in a fixed order. They report problems through an out
 * string and a false result, and they log database errors and rethrow them wrapped. GetCharges,
 * GetPayments and GetOthers rebuild one export's invoices, payments, allocations and credit notes
 * as JSON through TaxInvoices, Payments, ExpenseAllocations and CreditNotes, then add up their
 * Total values, partly through getTotal. GetAccountingData gathers export totals and, when the
 * venue posts summary totals, turns them into line items and posts them, marking the returned JSON
 * with SetExportDate.
 */
namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Runs its checks in order and returns false at the first check that finds rows, with a
        /// message listing the offending names; later checks then do not run. Before any check, it
        /// rewrites doubled spaces in account and contact names in the database, so a call changes
        /// data even when it returns false. AccountingSystem 3 checks accounts used by invoices and
        /// transactions, and any other value checks suppliers on goods received. When nothing is
        /// found it returns true with an empty pResponse.
        /// </summary>
        public static bool ValidateAccountData(out string pResponse)
        {
            // intLast is read before the connection opens and bounds the period filters below. It
            // is passed to getIDString, and it also serves as the ID of the current sales recon or
            // month end in the date windows.
            int intLast = GetLastAccountingID();

            pResponse = "";
            string status;
            System.Data.SqlClient.SqlDataReader sqldata;
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
            // The connection is closed by hand on each return path and in the catch block, not by
            // a using block, so any new early return must close it as well.
            System.Data.SqlClient.SqlConnection con = SBase.Utils.newConnection();

            try
            {

                con.Open();

                // This must run before the duplicate-name query below, so that names
                // differing only by doubled spaces are counted as duplicates. One pass does not
                // fully collapse longer runs: three spaces become two, which a later run reduces
                // to one.
                System.Data.SqlClient.SqlCommand commandX = new System.Data.SqlClient.SqlCommand("update " + SdlCache.GetSharedTableName("SdAccounts") + " set Name = Replace(Name, '  ', ' ') where Name like '%  %'", con);
                // A timeout of 0 gives the update no time limit, so it cannot time out however
                // many rows it touches.
                commandX.CommandTimeout = 0;
                commandX.Parameters.Add("@DatePosted", System.Data.SqlDbType.DateTime).Value = System.DateTime.Now;
                commandX.ExecuteNonQuery();

                // Applies the same single-pass collapse to contact first and last names. A row is
                // updated when either name holds a double space, and Replace leaves the other name
                // unchanged if it has none.
                System.Data.SqlClient.SqlCommand commandY = new System.Data.SqlClient.SqlCommand("update " + SdlCache.GetSharedTableName("SdContacts") + " set FirstName = Replace(FirstName, '  ', ' '),LastName = Replace(LastName, '  ', ' ') where FirstName like '%  %' or LastName like '%  %'", con);
                commandY.CommandTimeout = 0;
                commandY.Parameters.Add("@DatePosted", System.Data.SqlDbType.DateTime).Value = System.DateTime.Now;
                commandY.ExecuteNonQuery();

                lines = new System.Collections.Generic.List<string>();
                // Groups every account row with no filter on ID or type, so any two accounts
                // sharing a name after the space cleanup fail the check. The names come back in no
                // set order.
                status = "SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " group by Name having (COUNT(*) > 1)";
                sqldata = new System.Data.SqlClient.SqlCommand(status, con) { CommandTimeout = 0 }.ExecuteReader();
                while (sqldata.Read())
                {
                    lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                }
                sqldata.Close();
                if (lines.Count > 0)
                {
                    // The header ends in a newline and each name adds another, so duplicated names
                    // A and B give the header, a blank line, then A and B on separate lines.
                    pResponse = "The following account names are duplicated.\nMerge the accounts before continuing.\n";
                    foreach (string strLine in lines)
                    {
                        pResponse += "\n" + strLine;
                    }
                    con.Close();
                    return false;
                }

                // System 3 scopes both number checks to non-patron accounts with a positive ID
                // that appear on invoices or transactions passing getIDString(1, intLast). The
                // venue's own account is also in scope whether or not it has activity.
                if (SdlCache.ActiveVenue.AccountingSystem == 3)
                {
                    lines = new System.Collections.Generic.List<string>();
                    status = "SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountNumber IS NULL AND AccountID > 0 AND AccountTypeID<>" + ((int)Enums.AccountTypeConsts.Patron).ToString() + " AND "
                        + "((AccountID IN (SELECT AccountID FROM SdInvoices WHERE AccountID IS NOT NULL AND " + getIDString(1, intLast) + ")) OR (AccountID IN (SELECT AccountID FROM SdTransactions WHERE AccountID IS NOT NULL AND " + getIDString(1, intLast) + ")) OR (AccountID=" + SdlCache.ActiveVenue.AccountID.ToString() + ")) ORDER BY Name";

                    sqldata = new System.Data.SqlClient.SqlCommand(status, con) { CommandTimeout = 0 }.ExecuteReader();
                    while (sqldata.Read())
                    {
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                    }
                    sqldata.Close();
                    if (lines.Count > 0)
                    {
                        pResponse = "The account numbers for the following accounts are empty.\nEnter account numbers before continuing.\n";
                        foreach (string strLine in lines)
                        {
                            pResponse += "\n" + strLine;
                        }
                        con.Close();
                        return false;
                    }

                    // The inner query finds account numbers held by more than one in-scope
                    // account, and the outer query then lists every account carrying such a
                    // number, in scope or not. A number held once in scope and once by an
                    // out-of-scope account is not reported.
                    lines = new System.Collections.Generic.List<string>();
                    status = "SELECT Name "
                        + "FROM " + SdlCache.GetSharedTableName("SdAccounts") + " "
                        + "WHERE AccountNumber IN "
                        + "(SELECT AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountNumber IS NOT NULL AND AccountID > 0 AND AccountTypeID<>" + ((int)Enums.AccountTypeConsts.Patron).ToString() + " AND "
                        + "((AccountID IN (SELECT AccountID FROM SdInvoices WHERE AccountID IS NOT NULL AND " + getIDString(1, intLast) + ")) OR (AccountID IN (SELECT AccountID FROM SdTransactions WHERE AccountID IS NOT NULL AND " + getIDString(1, intLast) + ")) OR (AccountID=" + SdlCache.ActiveVenue.AccountID.ToString() + ")) "
                        + " GROUP BY AccountNumber HAVING COUNT(*) > 1) ORDER BY Name";
                    sqldata = new System.Data.SqlClient.SqlCommand(status, con) { CommandTimeout = 0 }.ExecuteReader();
                    while (sqldata.Read())
                    {
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                    }
                    sqldata.Close();
                    if (lines.Count > 0)
                    {
                        pResponse = "The account numbers for the following accounts are duplicated.\nMerge the accounts before continuing.\n";
                        foreach (string strLine in lines)
                        {
                            pResponse += "\n" + strLine;
                        }
                        con.Close();
                        return false;
                    }
                }

                // Any other system checks suppliers instead: accounts with a positive ID named as
                // SupplierID on goods-received headers, excluding the venue's own account. The
                // patron type filter used for system 3 does not apply here.
                if (SdlCache.ActiveVenue.AccountingSystem != 3)
                {
                    lines = new System.Collections.Generic.List<string>();
                    // This opens an IN subquery that is left unclosed. The switch appends the date
                    // filter, and the line after the switch adds the closing parenthesis.
                    status = "SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " "
                    + "WHERE AccountID > 0 AND AccountNumber IS NULL AND AccountID IN "
                    + "(SELECT SupplierID FROM SdlGoodsReceivedHeader "
                    + "WHERE SupplierID IS NOT NULL AND SupplierID <> " + SdlCache.ActiveVenue.AccountID.ToString();
                    // For system 2, keeps goods received after the latest sales recon whose ID is
                    // below intLast and on or before the recon whose ID is intLast. With intLast
                    // 12 and earlier recons 10 and 11, the window runs from after recon 11's date
                    // up to recon 12's date. With no earlier recon the start is open, and with no
                    // recon numbered intLast the upper bound is NULL, so no goods qualify. System
                    // 1 does the same with month ends. Any other value adds no date filter, so
                    // goods received at any time count.
                    switch (SdlCache.ActiveVenue.AccountingSystem)
                    {
                        case 3:
                            status += " AND " + getIDString(1, intLast);
                            break;
                        case 2:
                            status += " AND (((SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + intLast.ToString() + " ORDER BY SalesReconID DESC) IS NULL) OR (SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + intLast.ToString() + " ORDER BY SalesReconID DESC)))";
                            status += " AND (SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT SalesReconDate FROM SdSalesRecon WHERE SalesReconID = " + intLast.ToString() + "))";
                            break;
                        case 1:
                            status += " AND (((SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + intLast.ToString() + " ORDER BY MonthEndID DESC) IS NULL) OR (SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + intLast.ToString() + " ORDER BY MonthEndID DESC)))";
                            status += " AND (SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT MonthEndDate FROM SdlMonthEnds WHERE MonthEndID = " + intLast.ToString() + "))";
                            break;
                    }
                    // This closes the subquery opened above. The ordering applies to the
                    // outer account list.
                    status += ") ORDER BY Name";

                    sqldata = new System.Data.SqlClient.SqlCommand(status, con) { CommandTimeout = 0 }.ExecuteReader();
                    while (sqldata.Read())
                    {
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                    }
                    sqldata.Close();
                    if (lines.Count > 0)
                    {
                        pResponse = "The account numbers for the following accounts are empty.\nEnter account numbers before continuing.\n";
                        foreach (string strLine in lines)
                        {
                            pResponse += "\n" + strLine;
                        }
                        con.Close();
                        return false;
                    }

                    // Uses the same duplicate-number logic as system 3, but the in-scope set is
                    // the suppliers chosen by the period filter below. The outer query again lists
                    // all accounts holding a flagged number.
                    lines = new System.Collections.Generic.List<string>();
                    status = "SELECT Name "
                        + "FROM " + SdlCache.GetSharedTableName("SdAccounts") + " "
                        + "WHERE AccountNumber IN "
                        + "(SELECT AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts") + " "
                        + "WHERE AccountID > 0 AND AccountNumber IS NOT NULL AND AccountID IN "
                        + "(SELECT SupplierID FROM SdlGoodsReceivedHeader "
                        + "WHERE SupplierID IS NOT NULL AND SupplierID <> " + SdlCache.ActiveVenue.AccountID.ToString();
                    // This filter mirrors the one in the empty-number check, so both supplier
                    // checks look at the same goods-received period.
                    switch (SdlCache.ActiveVenue.AccountingSystem)
                    {
                        case 3:
                            status += " AND " + getIDString(1, intLast);
                            break;
                        case 2:
                            status += " AND (((SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + intLast.ToString() + " ORDER BY SalesReconID DESC) IS NULL) OR (SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + intLast.ToString() + " ORDER BY SalesReconID DESC)))";
                            status += " AND (SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT SalesReconDate FROM SdSalesRecon WHERE SalesReconID = " + intLast.ToString() + "))";
                            break;
                        case 1:
                            status += " AND (((SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + intLast.ToString() + " ORDER BY MonthEndID DESC) IS NULL) OR (SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + intLast.ToString() + " ORDER BY MonthEndID DESC)))";
                            status += " AND (SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT MonthEndDate FROM SdlMonthEnds WHERE MonthEndID = " + intLast.ToString() + "))";
                            break;
                    }
                    // This closes both the supplier subquery and the grouping subquery opened above.
                    status += ") GROUP BY AccountNumber HAVING COUNT(*) > 1) ORDER BY Name";
                    sqldata = new System.Data.SqlClient.SqlCommand(status, con) { CommandTimeout = 0 }.ExecuteReader();
                    while (sqldata.Read())
                    {
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                    }
                    sqldata.Close();
                    if (lines.Count > 0)
                    {
                        pResponse = "The account numbers for the following accounts are duplicated.\nMerge the accounts before continuing.\n";
                        foreach (string strLine in lines)
                        {
                            pResponse += "\n" + strLine;
                        }
                        con.Close();
                        return false;
                    }
                }

                con.Close();
            }
            catch (System.Exception e)
            {
                // Any database error is logged as serious and rethrown wrapped, so callers see an
                // exception, not a false result. The name cleanup already executed stays in the
                // database.
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.Serious);
                con.Close();
                throw new System.Exception("Could not update export info", e);
            }

            return true;
        }

        /// <summary>
        /// Collects the labels of every product, levy, expense type and payment type used by export
        /// pExportID that has no GL account mapping. It returns false listing all of them, running
        /// every query before deciding. Items are drawn twice: first from non-cancelled invoice
        /// transactions of invoices tagged with the export ID, then from transactions tagged with
        /// it directly.
        /// </summary>
        public static bool ValidateGLCodes(out string pResponse, int pExportID)
        {
            pResponse = "";
            System.Data.SqlClient.SqlDataReader sqldata;
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
            System.Data.SqlClient.SqlConnection con = SBase.Utils.newConnection();

            try
            {
                con.Open();

                //products
                sqldata = new System.Data.SqlClient.SqlCommand("select "
                    + "(select name from SdlProducts where ProductID=SdTransactions.ProductID) + ' / '"
                    + "+(select name from SdlProductTypes where ProductTypeID=(select ProductTypeID from SdlProducts where ProductID=SdTransactions.ProductID)) "
                    + "from SdTransactions "
                    + "where TransactionID in ("
                    + "select SxInvoiceTransaction.TransactionID "
                    + "from SxInvoiceTransaction "
                    + "where SxInvoiceTransaction.InvoiceID in (select InvoiceID from SdInvoices where Pastel_ExportID=" + pExportID.ToString() + ") "
                    + "and SxInvoiceTransaction.IsCancelled=0) "
                    + "and ProductID is not null "
                    + "group by productid "
                    + "having (((select GLAccount from SdlGLCodes where ProductID=SdTransactions.ProductID) is null) AND ((select GLAccount from SdlGLCodes where Purchase_ProductID=SdTransactions.ProductID) is null))"
                    + "order by ProductID", con) { CommandTimeout = 0 }.ExecuteReader();
                while (sqldata.Read())
                {
                    // The Contains check keeps each label once across all eight queries, so an
                    // item reached both through invoices and directly is listed once. Two
                    // different items with the same label also collapse into one line.
                    if (!lines.Contains(SBase.Utils.SQLGetString(sqldata, 0)))
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                }
                sqldata.Close();

                //levies
                sqldata = new System.Data.SqlClient.SqlCommand("select "
                    + "(select name from SdlLevies where LevyID=SdTransactions.LevyID) "
                    + "from SdTransactions "
                    + "where TransactionID in ("
                    + "select SxInvoiceTransaction.TransactionID "
                    + "from SxInvoiceTransaction "
                    + "where SxInvoiceTransaction.InvoiceID in (select InvoiceID from SdInvoices where Pastel_ExportID=" + pExportID.ToString() + ") "
                    + "and SxInvoiceTransaction.IsCancelled=0) "
                    + "and LevyID is not null "
                    + "group by LevyID "
                    + "having (select GLAccount from SdlGLCodes where LevyID=SdTransactions.LevyID) is null "
                    + "order by LevyID", con) { CommandTimeout = 0 }.ExecuteReader();
                while (sqldata.Read())
                {
                    if (!lines.Contains(SBase.Utils.SQLGetString(sqldata, 0)))
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                }
                sqldata.Close();

                //expense types
                sqldata = new System.Data.SqlClient.SqlCommand("select "
                    + "(select name from SdlExpenseTypes where ExpenseTypeID=SdTransactions.ExpenseTypeID) "
                    + "from SdTransactions "
                    + "where TransactionID in ("
                    + "select SxInvoiceTransaction.TransactionID "
                    + "from SxInvoiceTransaction "
                    + "where SxInvoiceTransaction.InvoiceID in (select InvoiceID from SdInvoices where Pastel_ExportID=" + pExportID.ToString() + ") "
                    + "and SxInvoiceTransaction.IsCancelled=0) "
                    + "and ExpenseTypeID is not null "
                    + "group by ExpenseTypeID "
                    + "having (select GLAccount from SdlGLCodes where ExpenseTypeID=SdTransactions.ExpenseTypeID) is null "
                    + "order by ExpenseTypeID", con) { CommandTimeout = 0 }.ExecuteReader();
                while (sqldata.Read())
                {
                    if (!lines.Contains(SBase.Utils.SQLGetString(sqldata, 0)))
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                }
                sqldata.Close();

                //payment types
                sqldata = new System.Data.SqlClient.SqlCommand("select "
                    + "(select name from SdlPaymentTypes where PaymentTypeID=SdTransactions.PaymentTypeID) "
                    + "from SdTransactions "
                    + "where TransactionID in ("
                    + "select SxInvoiceTransaction.TransactionID "
                    + "from SxInvoiceTransaction "
                    + "where SxInvoiceTransaction.InvoiceID in (select InvoiceID from SdInvoices where Pastel_ExportID=" + pExportID.ToString() + ") "
                    + "and SxInvoiceTransaction.IsCancelled=0) "
                    + "and PaymentTypeID is not null "
                    + "group by PaymentTypeID "
                    + "having (select GLAccount from SdlGLCodes where PaymentTypeID=SdTransactions.PaymentTypeID) is null "
                    + "order by PaymentTypeID", con) { CommandTimeout = 0 }.ExecuteReader();
                while (sqldata.Read())
                {
                    if (!lines.Contains(SBase.Utils.SQLGetString(sqldata, 0)))
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                }
                sqldata.Close();


                //products
                sqldata = new System.Data.SqlClient.SqlCommand("select "
                    + "(select name from SdlProducts where ProductID=SdTransactions.ProductID) + ' / '"
                    + "+(select name from SdlProductTypes where ProductTypeID=(select ProductTypeID from SdlProducts where ProductID=SdTransactions.ProductID)) "
                    + "from SdTransactions "
                    + "where Pastel_ExportID=" + pExportID.ToString() + " "
                    + "and ProductID is not null "
                    + "group by productid "
                    + "having (((select GLAccount from SdlGLCodes where ProductID=SdTransactions.ProductID) is null) AND ((select GLAccount from SdlGLCodes where Purchase_ProductID=SdTransactions.ProductID) is null))"
                    + "order by ProductID", con) { CommandTimeout = 0 }.ExecuteReader();
                while (sqldata.Read())
                {
                    if (!lines.Contains(SBase.Utils.SQLGetString(sqldata, 0)))
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                }
                sqldata.Close();

                //levies
                sqldata = new System.Data.SqlClient.SqlCommand("select "
                    + "(select name from SdlLevies where LevyID=SdTransactions.LevyID) "
                    + "from SdTransactions "
                    + "where Pastel_ExportID=" + pExportID.ToString() + " "
                    + "and LevyID is not null "
                    + "group by LevyID "
                    + "having (select GLAccount from SdlGLCodes where LevyID=SdTransactions.LevyID) is null "
                    + "order by LevyID", con) { CommandTimeout = 0 }.ExecuteReader();
                while (sqldata.Read())
                {
                    if (!lines.Contains(SBase.Utils.SQLGetString(sqldata, 0)))
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                }
                sqldata.Close();

                //expense types
                sqldata = new System.Data.SqlClient.SqlCommand("select "
                    + "(select name from SdlExpenseTypes where ExpenseTypeID=SdTransactions.ExpenseTypeID) "
                    + "from SdTransactions "
                    + "where Pastel_ExportID=" + pExportID.ToString() + " "
                    + "and ExpenseTypeID is not null "
                    + "group by ExpenseTypeID "
                    + "having (select GLAccount from SdlGLCodes where ExpenseTypeID=SdTransactions.ExpenseTypeID) is null "
                    + "order by ExpenseTypeID", con) { CommandTimeout = 0 }.ExecuteReader();
                while (sqldata.Read())
                {
                    if (!lines.Contains(SBase.Utils.SQLGetString(sqldata, 0)))
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                }
                sqldata.Close();

                //payment types
                sqldata = new System.Data.SqlClient.SqlCommand("select "
                    + "(select name from SdlPaymentTypes where PaymentTypeID=SdTransactions.PaymentTypeID) "
                    + "from SdTransactions "
                    + "where Pastel_ExportID=" + pExportID.ToString() + " "
                    + "and PaymentTypeID is not null "
                    + "group by PaymentTypeID "
                    + "having (select GLAccount from SdlGLCodes where PaymentTypeID=SdTransactions.PaymentTypeID) is null "
                    + "order by PaymentTypeID", con) { CommandTimeout = 0 }.ExecuteReader();
                while (sqldata.Read())
                {
                    if (!lines.Contains(SBase.Utils.SQLGetString(sqldata, 0)))
                        lines.Add(SBase.Utils.SQLGetString(sqldata, 0));
                }
                sqldata.Close();

                // The connection closes before the message is built, so the false return below
                // needs no close of its own.
                con.Close();

                if (lines.Count > 0)
                {
                    pResponse = "The following items are either Inactive or are not items which are marked as Can be Sold and therefore do not exist in the GL Mappings.\n\nPlease rectify these items accordingly and update their GL Codes before continuing.\n";
                    foreach (string strLine in lines)
                    {
                        pResponse += "\n" + strLine;
                    }
                    return false;
                }
            }
            catch (System.Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.Serious);
                con.Close();
                throw new System.Exception("Could not check export info", e);
            }

            return true;
        }

        /// <summary>
        /// Adds the Total of each element in pLines, and an empty array gives 0. Lines with totals
        /// 10.50 and 4.50 give 15.00, and an element with no Total key adds nothing, since
        /// Convert.ToDecimal turns null into 0.
        /// </summary>
        private static decimal getTotal(Newtonsoft.Json.Linq.JToken pLines)
        {
            decimal dcmTotal = 0;
            foreach (Newtonsoft.Json.Linq.JToken value in pLines)
            {
                dcmTotal += System.Convert.ToDecimal(value["Total"]);
            }
            return dcmTotal;
        }
        /// <summary>
        /// Rebuilds the invoices of one export as JSON, passing the export ID as both bounds, and
        /// sums all their line totals. The report text from TaxInvoices is discarded. Any failure
        /// surfaces as a "Could not generate totals" exception that wraps the cause.
        /// </summary>
        private static decimal GetCharges(int pExportID)
        {
            decimal dcmTotal = 0;
            try
            {
                string strReport;
                System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject> jInvoices = new System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject>();
                TaxInvoices(false, ref jInvoices, false, pExportID, pExportID, out strReport, -1);
                foreach (Newtonsoft.Json.Linq.JObject invoice in jInvoices)
                {
                    dcmTotal += getTotal(invoice["Lines"]);
                }
                return dcmTotal;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Could not generate totals", ex);
            }
        }
        /// <summary>
        /// Sums payments that have a positive PaymentTypeID and are not flagged
        /// PostSupplierPayment, flipping the sign, so a payment with Total -200 adds 200. A missing
        /// PostSupplierPayment key counts as not flagged.
        /// </summary>
        private static decimal GetPayments(int pExportID)
        {
            decimal dcmTotal = 0;
            try
            {
                string strReport;
                System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject> jPayments = new System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject>();
                Payments(false, ref jPayments, pExportID, pExportID, out strReport, -1);
                foreach (Newtonsoft.Json.Linq.JObject payment in jPayments)
                {
                    // Rows without a positive PaymentTypeID are skipped here. GetOthers counts the
                    // rows that have a positive ExpenseTypeID.
                    if (((int)payment["PaymentTypeID"]) > 0)
                    {
                        if (payment["PostSupplierPayment"] == null || !System.Convert.ToBoolean(payment["PostSupplierPayment"]))
                        {
                            dcmTotal += System.Convert.ToDecimal(payment["Total"]) * -1;
                        }
                    }
                }
                return dcmTotal;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Could not generate totals", ex);
            }
        }
        /// <summary>
        /// Combines four sources for one export: expense-type payments and credit notes are
        /// negated, while expense allocations are added as they are. An expense payment of -50, an
        /// allocation of 30, credit note lines totalling 20 and a charge of 5 give 50 + 30 - 20 - 5
        /// = 55.
        /// </summary>
        private static decimal GetOthers(int pExportID)
        {
            decimal dcmTotal = 0;
            try
            {
                string strReport;
                System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject> jPayments = new System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject>();
                // Payments is called here independently of GetPayments, with the same export ID as
                // both bounds.
                Payments(false, ref jPayments, pExportID, pExportID, out strReport, -1);
                foreach (Newtonsoft.Json.Linq.JObject payment in jPayments)
                {
                    if (((int)payment["ExpenseTypeID"]) > 0)
                    {
                        dcmTotal += System.Convert.ToDecimal(payment["Total"]) * -1;
                    }
                }

                System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject> jExpenseAllocations = new System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject>();
                ExpenseAllocations(false, ref jExpenseAllocations, pExportID, pExportID, out strReport, -1);
                foreach (Newtonsoft.Json.Linq.JObject assessmentPayment in jExpenseAllocations)
                {
                    dcmTotal += System.Convert.ToDecimal(assessmentPayment["Total"]);
                }

                System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject> jCreditNotes = new System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject>();
                System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject> jCreditNoteCharges = new System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject>();
                // CreditNotes fills two lists. Credit note amounts come from the Total of their
                // Lines, and credit note charges from each object's own Total.
                CreditNotes(false, ref jCreditNotes, ref jCreditNoteCharges, false, pExportID, pExportID, out strReport, -1);
                foreach (Newtonsoft.Json.Linq.JObject creditNote in jCreditNotes)
                {
                    dcmTotal += getTotal(creditNote["Lines"]) * -1;
                }

                foreach (Newtonsoft.Json.Linq.JObject creditNote in jCreditNoteCharges)
                {
                    dcmTotal += System.Convert.ToDecimal(creditNote["Total"]) * -1;
                }


                return dcmTotal;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Could not generate totals", ex);
            }
        }

        /// <summary>
        /// Returns an empty object for a non-positive export ID and null when posting summary
        /// totals fails. Otherwise it returns the export JSON with SetExportDate set to true.
        /// </summary>
        public static Newtonsoft.Json.Linq.JObject GetAccountingData(int pAccountingType, int pExportID)
        {
            int intExportID = pExportID;

            if (intExportID <= 0)
            {
                return new Newtonsoft.Json.Linq.JObject();
            }

            Structs.AccountingExportStruct scTotals = new Structs.AccountingExportStruct();
            Newtonsoft.Json.Linq.JObject jExport = new Newtonsoft.Json.Linq.JObject();

            // Only close-and-post loads totals and jExport from stored export data. For other
            // types, jExport stays the empty object created above.
            if (pAccountingType == (int)Enums.ReportAccountingType.CloseAndPost)
            {
                scTotals = getAccountingExportData(intExportID, out jExport);
            }

            // When the venue posts summary totals, month-end and day-end replace the totals with
            // summary data, while close-and-post keeps the totals just loaded. Any other type
            // leaves the default struct.
            if (SdlCache.ActiveVenue.PostSummaryTotals)
            {
                switch (pAccountingType)
                {
                    case (int)Enums.ReportAccountingType.MonthEnd:
                        scTotals = SdlMonthEnds.GetAcountingSummaryData(Enums.ReportAccountingType.MonthEnd, intExportID);
                        break;
                    case (int)Enums.ReportAccountingType.DayEnd:
                        scTotals = SdlMonthEnds.GetAcountingSummaryData(Enums.ReportAccountingType.DayEnd, intExportID);
                        break;
                }



                // The posting date is the close date from the totals' balances, so it follows
                // whichever totals source was chosen above.
                Structs.AccountingPostData scData = new Structs.AccountingPostData()
                {
                    ExportID = intExportID,
                    ExportDate = scTotals.Balances.CloseDate,
                    ReportAccountingType = (Enums.ReportAccountingType)pAccountingType
                };

                // DoSummaryTotals turns the chosen totals into the line items that PostToSummary
                // sends.
                scData.LineItems = DoSummaryTotals(scTotals, (Enums.ReportAccountingType)pAccountingType, intExportID);
                string error;
                // PostToSummary receives jExport by reference and can change or replace it. On
                // failure the error text is not passed on, and the caller gets null in place of
                // the export.
                if (!PostToSummary(scData, ref jExport, out error))
                {
                    return null;
                }
            }

            // The flag is set on every successful path, including non-summary venues, where
            // jExport is either the loaded close-and-post data or an empty object.
            jExport["SetExportDate"] = true;

            return jExport;
        }
    }
}
