/*
 * Closes accounting periods by stamping invoices, transactions, invoice-transaction links and
 * goods-received rows with the ID of the period they are exported in. It then records a summary
 * row in SdlAccountingExports and fills in that row's balances. Create builds the first period, ID
 * 1, and Close adds each later one at the next ID. Both run their UPDATEs inside one transaction,
 * and most of those UPDATEs only touch rows whose Pastel_ExportID is still NULL, so statement
 * order decides which stamp a row gets; a stamp of 0 sets a row aside from every period.
 * UpdateBalances chains each period's opening balance to the previous period's close, and
 * RecalcBalances replays that chain from period 1.
 */
using SBase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// These properties are static, so one value is shared by every caller in the process.
        /// </summary>
        private static bool mIsPost { get; set; }
        private static bool mRePost { get; set; }
        private static int mOldAccTaxTypeID { get; set; }
        private static int mOldTaxTypeID { get; set; }
        private static int mOldLongTaxTypeID { get; set; }

        /// <summary>
        /// The venue's AccountingSystem values as the export code names them: Pastel Partner (and
        /// its plain Pastel mapping) is 0, Sage One 1, Xero 2 and Pastel's XML (Evolution) link 3,
        /// the same numbers as Enums.AccountingSystem.
        /// </summary>
        private enum AccountingSystems
        {
            /// <summary>
            /// Pastel and PastelPartner share one underlying value, so they are two names for the
            /// same number and no comparison or switch can tell them apart.
            /// </summary>
            Pastel = (int)Enums.AccountingSystem.Other,
            PastelPartner = (int)Enums.AccountingSystem.Other,
            Sage = (int)Enums.AccountingSystem.SageOneAccounting,
            Xero = (int)Enums.AccountingSystem.Xero,
            PastelXML = (int)Enums.AccountingSystem.Evolution
        }
        private static string trimName(string pName)
        {
            // Names over 100 characters are cut to their first 100, e.g. a 130-character name
            // comes back as characters 0 to 99, and shorter names return unchanged. A null pName
            // throws here because Length is read first.
            if (pName.Length > 100)
            {
                pName = pName.Substring(0, 100);
            }
            return pName;
        }
        #region Public Static Methods

        /// <summary>
        /// Builds period 1 from all history up to pDateCreated. Rows still carrying a balance at
        /// that date are stamped 1, and everything else settled by then is stamped 0. The period
        /// row is then inserted and its balances filled.
        /// </summary>
        public static bool Create(DateTime pDateCreated, int pUserID)
        {
            // The count uses an empty filter, so any existing export row means the first period
            // already exists; the call then changes nothing and still reports success.
            if (Utils.CountRows("SdlAccountingExports", "") > 0)
            {
                return true;
            }
            bool result = false;
            SqlTransaction transaction = null;
            SqlConnection connection = SBase.Utils.newConnection();
            try
            {
                // Create only ever builds the first period, so the ID is fixed at 1 instead of
                // being read from the table as Close does.
                int accountingID = 1;
                connection.Open();
                transaction = connection.BeginTransaction();
                // Invoices up to the date that belong to neither a reservation nor an account are
                // set aside first, so the balance test in the next statement never sees them.
                SqlCommand command = new SqlCommand("UPDATE SdInvoices SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND IssueDate<= @Date AND ReservationID IS NULL AND AccountID IS NULL AND IsCancelled=" + Utils.SQLBoolean(false), connection, transaction) { CommandTimeout = 0 };
                command.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                command.ExecuteNonQuery();
                // Stamps 1 only on invoices whose counted links still sum to non-zero and whose
                // owner's balance at the date is non-zero. The owner is the invoice's account or,
                // without one, the same reservation and contact, with NULLs matched as -1. SUM
                // over no rows is NULL and NULL <> 0 is not true, so an invoice with no counted
                // links stays NULL here and is set aside later. Links summing to 250.00 with owner
                // balance 250.00 give 1; links summing to 0.00 do not.
                SqlCommand tempCmd1 = new SqlCommand("UPDATE SdInvoices SET SdInvoices.Pastel_ExportID=" + accountingID.ToString() + " WHERE SdInvoices.Pastel_ExportID IS NULL AND SdInvoices.IssueDate<=@Date AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " AND ((SELECT CAST(SUM(SxInvoiceTransaction.Amount) as decimal(12,2)) FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID AND (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + " OR (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date AND SxInvoiceTransaction.TransactionID in (select TransactionID from SdTransactions where ((ExpenseTypeID is not null and DateEffective<=@Date) or (PaymentTypeID is not null and BankDate<=@Date)))))) <> 0) AND ((SELECT CAST(SUM(SdTransactions.Amount) as decimal(12,2)) FROM SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NULL AND ((SdTransactions.PaymentTypeID is null and SdTransactions.DateEffective<=@Date) or (SdTransactions.PaymentTypeID is not null and SdTransactions.BankDate<=@Date)) AND ((SdInvoices.AccountID is not null and SdTransactions.AccountID = SdInvoices.AccountID) or (SdTransactions.AccountID is null and ISNULL(SdTransactions.ReservationID, -1) = ISNULL(SdInvoices.ReservationID, -1) AND ISNULL(SdTransactions.ContactID, -1) = ISNULL(SdInvoices.ContactID, -1)))) <> 0)", connection, transaction) { CommandTimeout = 0 };
                tempCmd1.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                tempCmd1.ExecuteNonQuery();
                // Transactions behind the invoices just put in period 1 get 0 rather than 1, so
                // only the invoice carries the open amount into the period.
                SqlCommand tempCmd2 = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID=" + accountingID.ToString() + ") AND (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + " OR (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date)))", connection, transaction) { CommandTimeout = 0 };
                tempCmd2.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                tempCmd2.ExecuteNonQuery();
                // Every non-cancelled invoice up to the date that did not qualify for period 1 is
                // set aside.
                SqlCommand tempCmd3 = new SqlCommand("UPDATE SdInvoices SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND IssueDate<=@Date AND IsCancelled=" + Utils.SQLBoolean(false), connection, transaction) { CommandTimeout = 0 };
                tempCmd3.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                tempCmd3.ExecuteNonQuery();
                // Cancelled invoices are set aside whatever their issue date.
                SqlCommand tempCmd4 = new SqlCommand("UPDATE SdInvoices SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND IsCancelled=" + Utils.SQLBoolean(true), connection, transaction) { CommandTimeout = 0 };
                tempCmd4.ExecuteNonQuery();
                // This and the next two statements cascade the 0 stamp: first the links of
                // set-aside invoices, then the transactions behind those links, then the remaining
                // links of those transactions. Each step reads the stamps the previous one wrote,
                // so the order matters.
                new SqlCommand("UPDATE SxInvoiceTransaction SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID=0)", connection, transaction) { CommandTimeout = 0 }.ExecuteNonQuery();
                new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID=0))", connection, transaction) { CommandTimeout = 0 }.ExecuteNonQuery();
                new SqlCommand("UPDATE SxInvoiceTransaction SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.TransactionID IN (SELECT SdTransactions.TransactionID FROM SdTransactions WHERE SdTransactions.Pastel_ExportID=0)", connection, transaction) { CommandTimeout = 0 }.ExecuteNonQuery();

                // anything paid but not invoice and less than close date goes in this one
                SqlCommand tempCmd5 = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND PaymentTypeID IS NOT NULL AND DateEffective>@Date AND BankDate<=@Date", connection, transaction) { CommandTimeout = 0 };
                // The bank date, not the effective date, is the payment cut-off here, e.g. a
                // payment banked on the close date but effective a day later is stamped 1.
                tempCmd5.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                tempCmd5.ExecuteNonQuery();

                // update voucher pays that have an invoice after close date, these are overpayments
                SqlCommand tempCmd6 = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND PaymentTypeID IS NOT NULL AND BankDate<=@Date AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + " AND (SdInvoices.IssueDate > @Date OR SdInvoices.Pastel_ExportID = 1)))", connection, transaction) { CommandTimeout = 0 };
                // The IS NULL filter means only payments not already reset to 0 by the cascade
                // above are caught.
                tempCmd6.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                tempCmd6.ExecuteNonQuery();

                // payments that do not have an invoice but needs to be accounted for and also payments that are overpayments before the close date and have NOT got invoices at all
                SqlCommand tempCmd7 = new SqlCommand("UPDATE SdTransactions SET SdTransactions.Pastel_ExportID=" + accountingID.ToString() + " WHERE SdTransactions.Pastel_ExportID IS NULL AND SdTransactions.Cancel_transactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.BankDate<=@Date and (SdTransactions.AccountID IS NOT NULL OR SdTransactions.ReservationID IS NOT NULL) and SdTransactions.Transactionid not in (select sxinvoicetransaction.transactionid from sxinvoicetransaction where sxinvoicetransaction.iscancelled=" + Utils.SQLBoolean(false) + ") AND ((SdTransactions.ReservationID IS NULL) OR (SdTransactions.ReservationID NOT IN (SELECT ReservationID FROM SdReservations WHERE IsActive = " + Utils.SQLBoolean(false) + "))) AND ((SELECT CAST(SUM(T.Amount) as decimal(12,2)) FROM SdTransactions T WHERE T.Cancel_TransactionID IS NULL AND ((T.PaymentTypeID is null and DateEffective<=@Date) or (T.PaymentTypeID is not null and T.BankDate<=@Date)) AND ((SdTransactions.AccountID is not null and T.AccountID = SdTransactions.AccountID) or (T.AccountID is null and ISNULL(T.ReservationID, -1) = ISNULL(SdTransactions.ReservationID, -1) AND ISNULL(T.ContactID, -1) = ISNULL(SdTransactions.ContactID, -1)))) <> 0)", connection, transaction) { CommandTimeout = 0 };
                // The owner-balance test is the same one used for invoices, matched from the
                // payment's own account, or from its reservation and contact. Payments on inactive
                // reservations are excluded.
                tempCmd7.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                tempCmd7.ExecuteNonQuery();

                // Goods received by the date are set aside, so Close only picks up goods-received
                // rows that are still NULL.
                SqlCommand tempCmd8 = new SqlCommand("UPDATE SdlGoodsReceivedHeader SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND DateTimeReceived<=@Date", connection, transaction) { CommandTimeout = 0 };
                tempCmd8.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                tempCmd8.ExecuteNonQuery();

                // Remaining unlinked transactions up to the date are set aside: expenses by
                // effective date, and payments only when they are also banked by the date.
                SqlCommand tempCmd9 = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND DateEffective<=@Date AND TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND ((PaymentTypeID IS NULL) OR (PaymentTypeID IS NOT NULL AND BankDate<=@Date))", connection, transaction) { CommandTimeout = 0 };
                tempCmd9.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                tempCmd9.ExecuteNonQuery();

                // Tax and VAT payments and refunds effective by the date are set aside, with no
                // test on whether they are linked to an invoice.
                SqlCommand tempCmd10 = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND DateEffective<=@Date AND (SdTransactions.ExpenseTypeID=" + (Int32)Structs.ExpenseTypes.taxpayment + " OR SdTransactions.ExpenseTypeID=" + (Int32)Structs.ExpenseTypes.taxrefund + " OR SdTransactions.ExpenseTypeID=" + (Int32)Structs.ExpenseTypes.vatpayment + " OR SdTransactions.ExpenseTypeID=" + (Int32)Structs.ExpenseTypes.vatrefund + ")", connection, transaction) { CommandTimeout = 0 };
                tempCmd10.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                tempCmd10.ExecuteNonQuery();

                // Credit note claims are set aside only when the invoice they credit is in period
                // 1. The bounds > 0 and <= the ID keep out set-aside invoices.
                SqlCommand tempCmd11 = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND DateEffective<=@Date AND SdTransactions.ExpenseTypeID=" + (Int32)Structs.ExpenseTypes.creditnoteclaims + " AND SdTransactions.CreditNote_InvoiceID IN (SELECT I.InvoiceID FROM SdInvoices I WHERE I.Pastel_ExportID > 0 AND I.Pastel_ExportID <= " + accountingID.ToString() + ")", connection, transaction) { CommandTimeout = 0 };
                tempCmd11.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                tempCmd11.ExecuteNonQuery();

                // Payment links on invoices that have exactly one non-cancelled link are stamped
                // 0. This statement has no IS NULL test, so it also overwrites links that are
                // already stamped.
                new SqlCommand("update X set Pastel_ExportID=0 from SxInvoiceTransaction X inner join SdTransactions T on X.TransactionID=T.TransactionID where X.IsCancelled=" + Utils.SQLBoolean(false) + " and T.PaymentTypeID is not null and T.Cancel_TransactionID is null and X.InvoiceID in (select SxInvoiceTransaction.InvoiceID from SxInvoiceTransaction where SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " group by SxInvoiceTransaction.InvoiceID having COUNT(*) = 1)", connection, transaction) { CommandTimeout = 0 }.ExecuteNonQuery();

                // The totals start at zero and are filled by UpdateBalances once the stamps are
                // committed.
                SqlCommand tempCmd12 = new SqlCommand("INSERT INTO SdlAccountingExports (AccountingExportID,DateClosed,UserID,OpenBalance,Sales,Payments,Expenses,CloseBalance) SELECT " + accountingID.ToString() + ",@Date," + pUserID.ToString() + ",0,0,0,0,0", connection, transaction) { CommandTimeout = 0 };
                tempCmd12.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                // Exactly one inserted row counts as success; any other count rolls back every
                // stamp above.
                result = tempCmd12.ExecuteNonQuery() == 1;
                if (transaction != null)
                {
                    if (result)
                    {
                        transaction.Commit();
                        // UpdateBalances opens its own connection after the commit. If it returns
                        // false, the stamps and the period row stay saved and only the return
                        // value reports the failure.
                        result = UpdateBalances(accountingID);
                    }
                    else
                    {
                        transaction.Rollback();
                    }
                }
                connection.Close();
            }
            catch (Exception ex)
            {
                // Any failing statement lands here, and the rollback undoes every stamp this call
                // has written so far.
                Utils.WriteLog(ex, Utils.LogType.Error);
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                result = false;
                connection.Close();
                return false;
            }
            return result;
        }

        /// <summary>
        /// Closes the next period at pDateCreated. It runs the POS-history and cancellation-fee
        /// calls, stamps every row that became due since the last close with the new period ID, and
        /// inserts the period row carrying the previous close forward. It then fills the balances,
        /// and returns false on any failure.
        /// </summary>
        public static bool Close(DateTime pDateCreated, int pUserID)
        {
            bool result = false;
            SqlTransaction transaction = null;
            SqlDataReader dataReader = null;
            SqlConnection connection = SBase.Utils.newConnection();
            try
            {
                // SdhReservation.InvoiceAllPOSHistory runs first, for the span from the last
                // closed date to pDateCreated, so any invoices it produces can be stamped by the
                // statements below. No connection is open yet.
                if(!SdhReservation.InvoiceAllPOSHistory(GetLastClosedAccountingDate(), pDateCreated, pUserID))
                {
                    Utils.WriteLog("Could not invoice POS history", Utils.LogType.Error);
                    return false;
                }
                Newtonsoft.Json.Linq.JArray taxList = new Newtonsoft.Json.Linq.JArray();
                // Taxes must succeed before any database work starts; on failure the method
                // returns before a connection or transaction exists.
                if (!Taxes(ref taxList))
                {
                    return false;
                }
                connection.Open();
                transaction = connection.BeginTransaction();
                int accountingID = 0;
                dataReader = new SqlCommand("SELECT MAX(AccountingExportID) FROM SdlAccountingExports", connection, transaction) { CommandTimeout = 0 }.ExecuteReader();
                if (dataReader.Read())
                {
                    accountingID = Utils.SQLGetId(dataReader, 0);
                }
                dataReader.Close();
                // The new ID is one past the highest existing one, e.g. with periods 1 to 4
                // present this close stamps rows with 5.
                accountingID++;
                
                {
                    // This call receives neither the connection nor the transaction, so its work
                    // is not part of the transaction below.
                    if (!invoiceAllCancellationFees(pUserID))
                    {
                        return false;
                    }
                    // Cancelled invoices and their links are set aside before the date-based
                    // stamps, so they never enter a period.
                    SqlCommand tempCmd13 = new SqlCommand("UPDATE SdInvoices SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND IsCancelled=" + Utils.SQLBoolean(true), connection, transaction) { CommandTimeout = 0 };
                    tempCmd13.ExecuteNonQuery();

                    new SqlCommand("UPDATE SxInvoiceTransaction SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID=0)", connection, transaction) { CommandTimeout = 0 }.ExecuteNonQuery();

                    // Every non-cancelled invoice issued by the date and not yet stamped joins
                    // this period.
                    SqlCommand tempCmd1 = new SqlCommand("UPDATE SdInvoices SET SdInvoices.Pastel_ExportID=" + accountingID.ToString() + " WHERE SdInvoices.Pastel_ExportID IS NULL AND SdInvoices.IssueDate<=@Date AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false), connection, transaction) { CommandTimeout = 0 };
                    tempCmd1.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                    tempCmd1.ExecuteNonQuery();
                                        
                    // Transactions behind unallocated links of this period's invoices follow their
                    // invoice into the period, with no date test of their own.
                    new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID=" + accountingID.ToString() + "))", connection, transaction) { CommandTimeout = 0 }.ExecuteNonQuery();

                    // Allocated links created by the date pull in expense transactions effective
                    // by the date, provided their invoice is in any exported period, including
                    // this one.
                    SqlCommand tempCmd3 = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.DateCreated<=@Date AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " AND ExpenseTypeID IS NOT NULL AND DateEffective<=@Date AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID > 0))", connection, transaction) { CommandTimeout = 0 };
                    tempCmd3.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                    tempCmd3.ExecuteNonQuery();

                    // Payments are cut off by creation date here, whereas Create used the bank
                    // date.
                    SqlCommand tempCmd2 = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND PaymentTypeID IS NOT NULL AND DateCreated<=@Date", connection, transaction) { CommandTimeout = 0 };
                    tempCmd2.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                    tempCmd2.ExecuteNonQuery();
                    
                    // Payment links created by the date are stamped once both their transaction
                    // and their invoice have been exported in some period.
                    SqlCommand tempCmd4 = new SqlCommand("UPDATE SxInvoiceTransaction SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND IsCancelled=" + Utils.SQLBoolean(false) + " AND DateCreated<=@Date AND IsPayment=" + Utils.SQLBoolean(true) + " AND SxInvoiceTransaction.TransactionID IN (SELECT SdTransactions.TransactionID FROM SdTransactions WHERE (SdTransactions.Pastel_ExportID > 0) AND SdTransactions.Cancel_transactionID IS NULL AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID > 0))", connection, transaction) { CommandTimeout = 0 };
                    tempCmd4.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                    tempCmd4.ExecuteNonQuery();

                    // Unlinked expenses created by the date are stamped only for expense types
                    // with ShowRefund set. Credit note claims, shrinkage and the tax and VAT types
                    // are excluded here; tax, VAT and credit note claims are handled by the next
                    // two statements.
                    SqlCommand tempCmd5 = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND ExpenseTypeID IS NOT NULL AND DateCreated<=@Date AND SdTransactions.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(true) + ") AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND SdTransactions.ExpenseTypeID<>" + (Int32)Structs.ExpenseTypes.creditnoteclaims + " AND SdTransactions.ExpenseTypeID<>" + (Int32)Structs.ExpenseTypes.shrinkage + " AND SdTransactions.ExpenseTypeID<>" + (Int32)Structs.ExpenseTypes.taxpayment + " AND SdTransactions.ExpenseTypeID<>" + (Int32)Structs.ExpenseTypes.taxrefund + " AND SdTransactions.ExpenseTypeID<>" + (Int32)Structs.ExpenseTypes.vatpayment + " AND SdTransactions.ExpenseTypeID<>" + (Int32)Structs.ExpenseTypes.vatrefund, connection, transaction) { CommandTimeout = 0 };
                    tempCmd5.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                    tempCmd5.ExecuteNonQuery();

                    // Tax and VAT payments and refunds created by the date join the period whether
                    // or not they are linked to an invoice.
                    SqlCommand tempCmd6 = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND DateCreated<=@Date AND (SdTransactions.ExpenseTypeID=" + (Int32)Structs.ExpenseTypes.taxpayment + " OR SdTransactions.ExpenseTypeID=" + (Int32)Structs.ExpenseTypes.taxrefund + " OR SdTransactions.ExpenseTypeID=" + (Int32)Structs.ExpenseTypes.vatpayment + " OR SdTransactions.ExpenseTypeID=" + (Int32)Structs.ExpenseTypes.vatrefund + ")", connection, transaction) { CommandTimeout = 0 };
                    tempCmd6.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                    tempCmd6.ExecuteNonQuery();

                    // Credit note claims wait until the invoice they credit has been exported. The
                    // bound <= ID also counts an invoice stamped earlier in this same close.
                    SqlCommand tempCmd7 = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND DateCreated<=@Date AND SdTransactions.ExpenseTypeID=" + (Int32)Structs.ExpenseTypes.creditnoteclaims + " AND SdTransactions.CreditNote_InvoiceID IN (SELECT I.InvoiceID FROM SdInvoices I WHERE I.Pastel_ExportID > 0 AND I.Pastel_ExportID <= " + accountingID.ToString() + ")", connection, transaction) { CommandTimeout = 0 };
                    tempCmd7.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                    tempCmd7.ExecuteNonQuery();

                    // This must run before the next statement, because it only matches links still
                    // NULL and the next statement stamps those same links. It catches expenses
                    // allocated to invoices from earlier periods only (< ID).
                    SqlCommand tempCmdEffective = new SqlCommand("UPDATE SdTransactions SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND ExpenseTypeID IS NOT NULL AND DateEffective<=@Date AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.Pastel_ExportID IS NULL AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.DateCreated<=@Date AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID > 0 AND SdInvoices.Pastel_ExportID < " + accountingID.ToString() + "))", connection, transaction) { CommandTimeout = 0 };
                    tempCmdEffective.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                    tempCmdEffective.ExecuteNonQuery();

                    // Stamps the allocated links whose expense transaction is now exported and
                    // whose invoice belongs to an earlier period.
                    SqlCommand tempCmdPaid = new SqlCommand("UPDATE SxInvoiceTransaction SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND IsCancelled=" + Utils.SQLBoolean(false) + " AND DateCreated<=@Date AND IsAllocated=" + Utils.SQLBoolean(true) + " AND SxInvoiceTransaction.TransactionID IN (SELECT SdTransactions.TransactionID FROM SdTransactions WHERE (SdTransactions.Pastel_ExportID > 0) AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.Cancel_transactionID IS NULL) AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID > 0 AND SdInvoices.Pastel_ExportID < " + accountingID.ToString() + ")", connection, transaction) { CommandTimeout = 0 };
                    tempCmdPaid.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                    tempCmdPaid.ExecuteNonQuery();

                    // Goods received with no supplier, or from the active venue's own AccountID,
                    // stay unstamped.
                    SqlCommand tempCmdGR = new SqlCommand("UPDATE SdlGoodsReceivedHeader SET Pastel_ExportID=" + accountingID.ToString() + " WHERE Pastel_ExportID IS NULL AND DateTimeReceived<=@Date AND SupplierID IS NOT NULL AND SupplierID <> " + SdlCache.ActiveVenue.AccountID.ToString(), connection, transaction) { CommandTimeout = 0 };
                    tempCmdGR.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                    tempCmdGR.ExecuteNonQuery();

                    // A tax failure throws, so the catch rolls back every stamp written in this
                    // close.
                    if (!setTaxTypeID(accountingID, connection, transaction, false))
                    {
                        throw new Exception("Could not save taxes");
                    }

                    // This applies the same one-link rule as Create, again without an IS NULL
                    // test, so links stamped with this ID above can be reset to 0.
                    new SqlCommand("update X set Pastel_ExportID=0 from SxInvoiceTransaction X inner join SdTransactions T on X.TransactionID=T.TransactionID where X.IsCancelled=" + Utils.SQLBoolean(false) + " and T.PaymentTypeID is not null and T.Cancel_TransactionID is null and X.InvoiceID in (select SxInvoiceTransaction.InvoiceID from SxInvoiceTransaction where SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " group by SxInvoiceTransaction.InvoiceID having COUNT(*) = 1)", connection, transaction) { CommandTimeout = 0 }.ExecuteNonQuery();

                    // The opening balance is copied from the previous period's close, with ISNULL
                    // turning a NULL close into 0. If no previous row exists, the subquery yields
                    // NULL. Totals stay zero until UpdateBalances runs.
                    SqlCommand tempCmd9 = new SqlCommand("INSERT INTO SdlAccountingExports (AccountingExportID,DateClosed,UserID,OpenBalance,Sales,Payments,Expenses,CloseBalance) SELECT " + accountingID.ToString() + ",@Date," + pUserID.ToString() + ",(SELECT ISNULL(CloseBalance,0) FROM SdlAccountingExports WHERE AccountingExportID=" + (accountingID - 1).ToString() + "),0,0,0,0", connection, transaction) { CommandTimeout = 0 };
                    tempCmd9.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDateCreated;
                    result = tempCmd9.ExecuteNonQuery() == 1;
                    if (transaction != null)
                    {
                        if (result)
                        {
                            transaction.Commit();
                            // As in Create, balances are written after the commit on a separate
                            // connection, so a false result here still leaves the closed period in
                            // place.
                            result = UpdateBalances(accountingID);
                        }
                        else
                        {
                            transaction.Rollback();
                        }
                    }
                }
                
                connection.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
                // A failure while the MAX query is being read leaves the reader open, so it is
                // closed before the transaction is rolled back.
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                connection.Close();
                return false;
            }
            return result;
        }
        #endregion Invoice / Credit note Feeds

        /// <summary>
        /// Recomputes every period from 1 up to the last ID in ascending order, because each
        /// period's opening balance reads the previous period's close. It stops at the first
        /// failure and leaves later periods as they were. With no periods the loop never runs and
        /// true is returned.
        /// </summary>
        public static bool RecalcBalances()
        {
            int accountingID = GetLastAccountingID();
            for (int i = 1; i <= accountingID; i++)
            {
                if (!UpdateBalances(i))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Totals come from GetCharges, GetPayments and GetOthers and are added as given. Period 1
        /// only gets CloseBalance set to their sum. Later periods also store the three totals and
        /// take OpenBalance from the previous row's CloseBalance, e.g. previous close 1000, charges
        /// 500, payments -300 and others -50 give OpenBalance 1000 and CloseBalance 1150.
        /// </summary>
        public static bool UpdateBalances(int pExportID)
        {
            bool result = false;
            SqlConnection connection = SBase.Utils.newConnection();
            try
            {
                decimal charges = GetCharges(pExportID);
                decimal payments = GetPayments(pExportID);
                decimal others = GetOthers(pExportID);
                string cmd = "DECLARE @Open AS MONEY;";
                // IDs below 2 have no previous row, so @Open is NULL. For later IDs, a missing
                // previous row or a NULL close also yields NULL, and since NULL plus a total is
                // NULL, CloseBalance becomes NULL.
                if (pExportID > 1)
                {
                    cmd += " SET @Open = (SELECT A.CloseBalance FROM SdlAccountingExports A (nolock) WHERE A.AccountingExportID = " + (pExportID - 1).ToString() + ");";
                }
                else
                {
                    cmd += " SET @Open = NULL;";
                }
                cmd += " UPDATE SdlAccountingExports SET";

                // Sales, Payments and Expenses for period 1 are left as inserted.
                if (pExportID == 1)
                {
                    // The invariant culture keeps the decimal point as '.', so the number is valid
                    // SQL in any locale, e.g. 1234.5 rather than 1234,5.
                    cmd += " CloseBalance=(" + (charges + payments + others).ToString(CultureInfo.InvariantCulture) + ")";
                }
                else
                {
                    cmd += " Sales=" + charges.ToString(CultureInfo.InvariantCulture) + ",Payments=" + payments.ToString(CultureInfo.InvariantCulture) + ",Expenses=" + others.ToString(CultureInfo.InvariantCulture) + ",OpenBalance=@Open,CloseBalance=(@Open+" + (charges + payments + others).ToString(CultureInfo.InvariantCulture) + ")";
                }

                cmd += " WHERE AccountingExportID=" + pExportID.ToString();
                connection.Open();
                // Returns true only when exactly one row was updated, so a missing period row
                // reports failure.
                result = new SqlCommand(cmd, connection) { CommandTimeout = 0 }.ExecuteNonQuery() == 1;
                connection.Close();
            }
            catch (Exception ex)
            {
                result = false;
                connection.Close();
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
            return result;
        }

        /// <summary>
        /// Fills the tax type ID, code and tax ID on each line item of pData from pObjList. When
        /// pUpdateTaxes is true, the list is first refilled through Taxes, and a failure there
        /// returns false before any item changes.
        /// </summary>
        private static bool setTaxTypeID(ref Structs.AccountingPostData pData, bool pUpdateTaxes, ref Newtonsoft.Json.Linq.JArray pObjList)
        {
            if (pUpdateTaxes && !Taxes(ref pObjList))
            {
                return false;
            }
            List<Structs.AccountingLineItem> newLineItems = new List<Structs.AccountingLineItem>();
            foreach (Structs.AccountingLineItem item in pData.LineItems)
            {
                Structs.AccountingLineItem newItem = item;
                bool taxExists = false;
                foreach (Newtonsoft.Json.Linq.JToken obj in pObjList)
                {
                    // An entry matches when its Percentage times 100 equals the item's TaxPerc
                    // exactly, e.g. 0.25 matches 25; the first match in list order wins.
                    if ((Convert.ToDouble(obj["Percentage"]) * 100) == item.TaxPerc)
                    {
                        newItem.TaxTypeID = Convert.ToInt32(obj["ID"]);
                        newItem.TaxTypeCode = obj["InternalCode"].ToString();
                        newItem.TaxID = Convert.ToInt32(obj["TaxID"]);
                        taxExists = true;
                        break;
                    }
                }
                if (!taxExists)
                {
                    // Without a match, the type and code are looked up from the item's own TaxID
                    // instead.
                    newItem.TaxTypeID = getSageTaxID(item.TaxID);
                    newItem.TaxTypeCode = getInternalCode(item.TaxID, "TaxID");
                    // A zero-rate item for which no code was found is given the code NONE.
                    if (String.IsNullOrEmpty(newItem.TaxTypeCode) && item.TaxPerc == 0)
                    {
                        newItem.TaxTypeCode = "NONE";
                    }
                }
                newLineItems.Add(newItem);
            }
            int oldCount = pData.LineItems.Count;
            pData.LineItems = newLineItems;
            // Each item adds exactly one entry, so the counts agree whenever the loop completes.
            return oldCount == pData.LineItems.Count;
        }
    }
}
