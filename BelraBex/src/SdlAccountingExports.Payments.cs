/*
 * Gathers one export batch of payment, cash-out, expense and voucher transactions as JSON objects
 * and, when posting is requested, saves each object to the accounting service and links the
 * returned ID back to its transaction. Payments runs five queries in a fixed order on one
 * connection, and each query has its own column layout. All five share the same export-range,
 * optional account and already-uploaded filters. Each row takes its bank account, customer and
 * guid fields from the mappings table, falling back to values on SdlCache.ActiveVenue. The list is
 * returned through a ref parameter, and posting starts only after every query has finished.
 */
using System;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using SBase;
using System.Windows.Forms;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Data;
using System.Web.Services;
using LanteLio;
using Zapper;
namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Returns true when all five queries ran and, if posting applied, every object was saved
        /// and linked. It returns false, with pMessage set, at the first failed save or link, and
        /// it also returns false after logging any exception. A pAccountID of zero or less adds no
        /// account filter, so the default of -1 covers every account. pDoPost also feeds the
        /// condition passed to miscSupplier for cash-outs.
        /// </summary>
        public static bool Payments(bool pDoPost, ref List<JObject> pObjList, int pStartExportID, int pExportID, out string pMessage, int pAccountID = -1)
        {
            // mIsPost is static, because this static method assigns it without qualification.
            // Setting it before any query means it already holds this run's flag when the helpers
            // below are called, and every caller of the class shares the one value.
            mIsPost = pDoPost;
            // pMessage starts empty. Only miscSupplier's out value or a failed save or link
            // replaces it, so a run that returns true can still carry a message set by
            // miscSupplier.
            pMessage = "";
            JObject objJ = new JObject();
            // The caller's list is replaced, not appended to, so anything it held before is
            // dropped. After an exception the caller still gets the rows added up to the point of
            // failure.
            pObjList = new List<JObject>();
            SqlConnection conn = Utils.newConnection();
            try
            {
                conn.Open();
                // The first query takes every transaction with a payment type that passes the
                // shared filters, except unlinked cash-outs. A CashOut row is kept only when it
                // has a reservation, account, contact or POS tab. The SdlGLCodes subqueries have
                // no TOP and the LEFT JOIN is on PaymentTypeID, so each payment type needs at most
                // one GL code row. SQL Server raises an error when such a subquery returns several
                // values, and the join would repeat the transaction. A CommandTimeout of 0 removes
                // the time limit.
                SqlDataReader reader = new SqlCommand("SELECT TransactionID," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=" +
                    "(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID=SdTransactions.PaymentTypeID))," +
                    "Comments,Amount,BankDate,SdTransactions.PaymentTypeID," +
                    "isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=SdTransactions.AccountID), (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SdTransactions.ReservationID and SdlPastelMappings.contactid=SdTransactions.contactid))," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID)," +
                    "DateCreated,DateEffective,ReservationID,Quantity," +
                    "ISNULL((SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdTransactions.AccountID)," +
                    "(SELECT (ISNULL(FirstName,'') + ' ' + ISNULL(LastName, '')) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SdTransactions.ContactID))," +
                    "(SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled = " + Utils.SQLBoolean(false) + ")," +
                    "SdTransactions.contactid,SdTransactions.AccountID," +
                    "(SELECT AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdTransactions.AccountID)," +
                    "GLAccount,GLAccountDescription," +
                    "(SELECT IssueDate FROM SdInvoices WHERE InvoiceID = (SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled = " + Utils.SQLBoolean(false) + "))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID=SdTransactions.PaymentTypeID))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID = (SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled = " + Utils.SQLBoolean(false) + "))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID),(SELECT DateClosed FROM SdlAccountingExports (NOLOCK) WHERE AccountingExportID = " + pExportID + ")," +
                    "isnull((SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID=SdTransactions.AccountID), (SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SdTransactions.ReservationID and SdlPastelMappings.contactid=SdTransactions.contactid))" +
                    " FROM SdTransactions LEFT OUTER JOIN SdlGLCodes ON SdTransactions.PaymentTypeID=SdlGLCodes.PaymentTypeID WHERE SdTransactions.PaymentTypeID IS NOT NULL AND " + getIDString(pStartExportID, pExportID) +
                    (pAccountID > 0 ? " AND SdTransactions.AccountID=" + pAccountID.ToString() : "") +
                    " AND ((SdTransactions.PaymentTypeID<>" + (int)Enums.PaymentType.CashOut + ") OR SdTransactions.ReservationID IS NOT NULL OR SdTransactions.AccountID IS NOT NULL OR SdTransactions.ContactID IS NOT NULL OR SdTransactions.PosTabID IS NOT NULL)" + exludeUploaded("TransactionID", "SdTransactions.TransactionID"), conn) { CommandTimeout = 0 }.ExecuteReader();
                // Columns of the first query, by index: 0 TransactionID; 1 bank account ID mapped
                // from the payment type's GL account; 2 Comments; 3 Amount; 4 BankDate; 5
                // PaymentTypeID; 6 customer ID; 7 the transaction's own mapping ID; 8 DateCreated;
                // 9 DateEffective; 10 ReservationID; 11 Quantity; 12 debtor name; 13 first
                // non-cancelled invoice; 14 contact; 15 account; 16 account number; 17 and 18 GL
                // code and description; 19 invoice issue date; 20 to 22 bank, invoice and
                // transaction guids; 23 the export's DateClosed; 24 customer guid.
                while (reader.Read())
                {
                    objJ = new JObject();
                    // False sends this object to CustomerReceipt/Save in the posting loop at the
                    // end of the method.
                    objJ["PostSupplierPayment"] = false;
                    objJ["TransactionID"] = Utils.SQLGetId(reader, 0);
                    // This is the internal ID of the bank account mapped to the GL account of this
                    // payment type. It is null-derived when the type has no GL code or the GL code
                    // has no mapping.
                    objJ["BankAccountId"] = Utils.SQLGetId(reader, 1);
                    objJ["Reference"] = Utils.SQLGetString(reader, 2);
                    // Amount is negated for the export, so a stored -250.00 becomes a Total of
                    // 250.00 and a stored 80.00 becomes -80.00. The other four loops apply the
                    // same sign flip.
                    objJ["Total"] = Utils.SQLGetDecimal(reader, 3) * -1;
                    // Payment rows are dated by BankDate. The three expense loops use
                    // DateEffective instead, because their queries select no BankDate.
                    objJ["Date"] = Utils.SQLGetDateTime(reader, 4);
                    int payID = Utils.SQLGetId(reader, 5);
                    objJ["PaymentTypeID"] = payID;
                    // Payment rows have no expense type, so -1 is written here. The expense loops
                    // do the reverse and write -1 as PaymentTypeID.
                    objJ["ExpenseTypeID"] = -1;
                    objJ["Discount"] = 0;
                    objJ["Reconciled"] = false;
                    objJ["DateCreated"] = Utils.SQLGetDateTime(reader, 8);
                    objJ["DateEffective"] = Utils.SQLGetDateTime(reader, 9);
                    // The reservation ID is stored as a string. Description and Comments below
                    // parse it back to an int, and any value at or below zero counts as no
                    // reservation.
                    objJ["ResID"] = Utils.SQLGetId(reader, 10).ToString();
                    // Quantity is read with GetInt16 rather than a Utils helper, so the column
                    // must hold a non-null smallint for this read to succeed. All five loops read
                    // it this way.
                    objJ["Qty"] = reader.GetInt16(11);
                    // Debtor is the account's Name when the transaction has an account, otherwise
                    // the contact's first and last name joined by a space. Each name part goes
                    // through ISNULL, so a contact with only a first name gives a trailing space.
                    objJ["Debtor"] = Utils.SQLGetString(reader, 12);
                    objJ["InvoiceID"] = Utils.SQLGetId(reader, 13);
                    objJ["ContactID"] = Utils.SQLGetId(reader, 14).ToString();
                    objJ["AccID"] = Utils.SQLGetId(reader, 15).ToString();
                    objJ["AccountNumber"] = Utils.SQLGetString(reader, 16);
                    objJ["GLCode"] = Utils.SQLGetString(reader, 17);
                    // An empty or missing GL code or description becomes the literal text
                    // Undefined, so neither field is ever sent empty. Every loop repeats this
                    // step.
                    if (string.IsNullOrEmpty(objJ["GLCode"].ToString()))
                        objJ["GLCode"] = "Undefined";
                    objJ["GLDesc"] = Utils.SQLGetString(reader, 18);
                    if (string.IsNullOrEmpty(objJ["GLDesc"].ToString()))
                        objJ["GLDesc"] = "Undefined";
                    // For ResID 1234 and debtor Main Account, Description becomes 1234 and
                    // Comments becomes 1234 - Main Account. With no reservation, Description is
                    // empty and Comments is just the debtor name. The stored Comments column went
                    // to Reference above, so this key carries derived text, not the stored
                    // comment.
                    objJ["Description"] = (int)objJ["ResID"] > 0 ? objJ["ResID"] : "";
                    objJ["Comments"] = ((int)objJ["ResID"] > 0 ? objJ["ResID"] + " - " : "") + objJ["Debtor"];
                    // This is the linked invoice's issue date as day/month/year text, or an empty
                    // string when no non-cancelled invoice is linked.
                    objJ["IssueDateString"] = reader.IsDBNull(19) ? "" : Utils.SQLGetDateTime(reader, 19).ToString("dd/MM/yyyy");
                    // Each listed payment type is mapped onto one of four PaymentMethods values,
                    // and a type not listed keeps the Cash default. Several card and wallet types
                    // fold into CreditCard or EFT, ThirdPartyVouchers and Sephamobile stay Cash,
                    // and EScan and RainCard are sent as Cheque.
                    PaymentMethods meth = PaymentMethods.Cash;
                    if (payID == (int)Zapper.PaymentTypes.EFT)
                        meth = PaymentMethods.EFT;
                    else if (payID == (int)Zapper.PaymentTypes.Cash)
                        meth = PaymentMethods.Cash;
                    else if (payID == (int)Zapper.PaymentTypes.Cheque)
                        meth = PaymentMethods.Cheque;
                    else if (payID == (int)Zapper.PaymentTypes.CreditCard)
                        meth = PaymentMethods.CreditCard;
                    else if (payID == (int)Zapper.PaymentTypes.ZapperAmEx)
                        meth = PaymentMethods.CreditCard;
                    else if (payID == (int)Zapper.PaymentTypes.PartnerCashIn)
                        meth = PaymentMethods.CreditCard;
                    else if (payID == (int)Zapper.PaymentTypes.ThirdPartyVouchers)
                        meth = PaymentMethods.Cash;
                    else if (payID == (int)Zapper.PaymentTypes.EScan)
                        meth = PaymentMethods.Cheque;
                    else if (payID == (int)Zapper.PaymentTypes.FirstData)
                        meth = PaymentMethods.CreditCard;
                    else if (payID == (int)Zapper.PaymentTypes.Ikhokha)
                        meth = PaymentMethods.EFT;
                    else if (payID == (int)Zapper.PaymentTypes.Peach)
                        meth = PaymentMethods.CreditCard;
                    else if (payID == (int)Zapper.PaymentTypes.Snapscan)
                        meth = PaymentMethods.EFT;
                    else if (payID == (int)Zapper.PaymentTypes.RainCard)
                        meth = PaymentMethods.Cheque;
                    else if (payID == (int)Zapper.PaymentTypes.InstantEft)
                        meth = PaymentMethods.EFT;
                    else if (payID == (int)Zapper.PaymentTypes.Mobicred)
                        meth = PaymentMethods.CreditCard;
                    else if (payID == (int)Zapper.PaymentTypes.Sephamobile)
                        meth = PaymentMethods.Cash;
                    // The method is stored as its integer value, not its name.
                    objJ["PaymentMethod"] = (int)meth;
                    // Column 6 is the customer mapped to the transaction's account. When that
                    // account has no mapping, it is the customer mapped to the same reservation
                    // and contact pair. Column 24 resolves the guid the same way.
                    int custID = Utils.SQLGetId(reader, 6);
                    Guid customerGuid = Utils.SQLGetGuid(reader, 24);
                    // When the venue posts summaries, any row with a contact is moved to the
                    // venue's guest control ID and debtor control guid, whatever mapping was
                    // found.
                    if (SdlCache.ActiveVenue.PostSummary && Utils.SQLGetId(reader, 14) > 0)
                    {
                        custID = SdlCache.ActiveVenue.PastelGuestControlID;
                        customerGuid = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                    }
                    // The ID and the guid fall back on their own. A row with a mapped ID but no
                    // guid keeps its ID and gets the cash-sale guid, and the reverse also happens.
                    if (custID <= 0)
                    {
                        custID = SdlCache.ActiveVenue.PastelCashSaleID;
                    }
                    if (SdlCache.GuidIsNullOrEmpty(customerGuid))
                    {
                        customerGuid = SdlCache.ActiveVenue.PastelCashSaleGuid;
                    }
                    objJ["CustomerId"] = custID;
                    objJ["CustomerGuid"] = customerGuid;
                    // Column 7 is a mapping already recorded for this transaction. A positive
                    // value is sent as ID, and anything else is sent as 0.
                    int strInvoiceTransactionID = Utils.SQLGetId(reader, 7);
                    objJ["ID"] = strInvoiceTransactionID > 0 ? strInvoiceTransactionID : 0;
                    // Columns 20 to 22 are the guids matching the bank account mapping, the linked
                    // invoice's mapping and this transaction's own mapping.
                    objJ["BankAccountGuid"] = Utils.SQLGetGuid(reader, 20);
                    objJ["InvoiceGuid"] = Utils.SQLGetGuid(reader, 21);
                    objJ["InternalGuid"] = Utils.SQLGetGuid(reader, 22);
                    // IsDeposit is true when the effective date is later than the DateClosed of
                    // the export named by pExportID. For example, a transaction effective on the
                    // 5th in an export closed on the 3rd is marked as a deposit.
                    objJ["IsDeposit"] = Utils.SQLGetDateTime(reader, 9) > Utils.SQLGetDateTime(reader, 23);
                    pObjList.Add(objJ);
                }
                // Each reader is closed before conn runs the next command. Without
                // MultipleActiveResultSets in the connection string, a SQL Server connection
                // accepts only one open reader at a time.
                reader.Close();

                // The second query takes unlinked cash-outs only. Its cash-out clause is the exact
                // negation of the first query's, so every payment row passing the shared filters
                // is picked up by exactly one of the two queries. Its select list matches the
                // first query, so the loop below reads the same column indexes.
                reader = new SqlCommand("SELECT TransactionID," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=" +
                    "(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID=SdTransactions.PaymentTypeID))," +
                    "Comments,Amount,BankDate,SdTransactions.PaymentTypeID," +
                    "isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=SdTransactions.AccountID), (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SdTransactions.ReservationID and SdlPastelMappings.contactid=SdTransactions.contactid))," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID)," +
                    "DateCreated,DateEffective,ReservationID,Quantity," +
                    "ISNULL((SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdTransactions.AccountID)," +
                    "(SELECT (ISNULL(FirstName,'') + ' ' + ISNULL(LastName, '')) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SdTransactions.ContactID))," +
                    "(SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled = " + Utils.SQLBoolean(false) + ")," +
                    "SdTransactions.contactid,SdTransactions.AccountID," +
                    "(SELECT AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdTransactions.AccountID)," +
                    "GLAccount,GLAccountDescription," +
                    "(SELECT IssueDate FROM SdInvoices WHERE InvoiceID = (SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled = " + Utils.SQLBoolean(false) + "))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID=SdTransactions.PaymentTypeID))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID = (SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled = " + Utils.SQLBoolean(false) + "))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID),(SELECT DateClosed FROM SdlAccountingExports (NOLOCK) WHERE AccountingExportID = " + pExportID + ")," +
                    "isnull((SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID=SdTransactions.AccountID), (SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SdTransactions.ReservationID and SdlPastelMappings.contactid=SdTransactions.contactid))" +
                    " FROM SdTransactions LEFT OUTER JOIN SdlGLCodes ON SdTransactions.PaymentTypeID=SdlGLCodes.PaymentTypeID WHERE SdTransactions.PaymentTypeID IS NOT NULL AND " + getIDString(pStartExportID, pExportID) +
                    (pAccountID > 0 ? " AND SdTransactions.AccountID=" + pAccountID.ToString() : "") +
                    " AND ((SdTransactions.PaymentTypeID=" + (int)Enums.PaymentType.CashOut + ") AND SdTransactions.ReservationID IS NULL AND SdTransactions.AccountID IS NULL AND SdTransactions.ContactID IS NULL AND SdTransactions.PosTabID IS NULL)" + exludeUploaded("TransactionID", "SdTransactions.TransactionID"), conn) { CommandTimeout = 0 }.ExecuteReader();
                // This starts as an empty object and is filled only if miscSupplier runs. It is
                // then attached as Supplier to each cash-out row.
                JObject bankAccountObj = new JObject();
                // miscSupplier is called only when at least one cash-out row exists, and before
                // any row is read. Its first argument is true only when posting is requested and
                // the venue's payout supplier account ID is zero or less. Its out message replaces
                // pMessage.
                if (reader.HasRows)
                    miscSupplier(pDoPost && SdlCache.ActiveVenue.PastelPayoutSuppAccountID <= 0, pExportID, out pMessage, out bankAccountObj);

                while (reader.Read())
                {
                    objJ = new JObject();
                    // True sends this object to SupplierPayment/Save in the posting loop. Only
                    // this loop sets it.
                    objJ["PostSupplierPayment"] = true;
                    objJ["TransactionID"] = Utils.SQLGetId(reader, 0);
                    objJ["BankAccountId"] = Utils.SQLGetId(reader, 1);
                    // Every cash-out names the venue's payout supplier account, even when that ID
                    // is zero or less.
                    objJ["SupplierId"] = SdlCache.ActiveVenue.PastelPayoutSuppAccountID;
                    objJ["Reference"] = Utils.SQLGetString(reader, 2);
                    // The sign flip is the same as in the first loop, so a stored cash-out of
                    // -100.00 is sent as 100.00.
                    objJ["Total"] = Utils.SQLGetDecimal(reader, 3) * -1;
                    objJ["Date"] = Utils.SQLGetDateTime(reader, 4);
                    int payID = Utils.SQLGetId(reader, 5);
                    objJ["PaymentTypeID"] = payID;
                    objJ["ExpenseTypeID"] = -1;
                    objJ["Discount"] = 0;
                    objJ["Reconciled"] = false;
                    objJ["DateCreated"] = Utils.SQLGetDateTime(reader, 8);
                    objJ["DateEffective"] = Utils.SQLGetDateTime(reader, 9);
                    objJ["ResID"] = Utils.SQLGetId(reader, 10).ToString();
                    objJ["Qty"] = reader.GetInt16(11);
                    objJ["Debtor"] = Utils.SQLGetString(reader, 12);
                    objJ["InvoiceID"] = Utils.SQLGetId(reader, 13);
                    objJ["ContactID"] = Utils.SQLGetId(reader, 14).ToString();
                    objJ["AccID"] = Utils.SQLGetId(reader, 15).ToString();
                    objJ["AccountNumber"] = Utils.SQLGetString(reader, 16);
                    objJ["GLCode"] = Utils.SQLGetString(reader, 17);
                    if (string.IsNullOrEmpty(objJ["GLCode"].ToString()))
                        objJ["GLCode"] = "Undefined";
                    objJ["GLDesc"] = Utils.SQLGetString(reader, 18);
                    if (string.IsNullOrEmpty(objJ["GLDesc"].ToString()))
                        objJ["GLDesc"] = "Undefined";
                    objJ["Description"] = (int)objJ["ResID"] > 0 ? objJ["ResID"] : "";
                    objJ["Comments"] = ((int)objJ["ResID"] > 0 ? objJ["ResID"] + " - " : "") + objJ["Debtor"];
                    objJ["IssueDateString"] = reader.IsDBNull(19) ? "" : Utils.SQLGetDateTime(reader, 19).ToString("dd/MM/yyyy");
                    // Cash-outs are always sent with the Cash method, and the payment type mapping
                    // from the first loop is not applied.
                    PaymentMethods meth = PaymentMethods.Cash;
                    objJ["PaymentMethod"] = (int)meth;
                    int custID = Utils.SQLGetId(reader, 6);
                    Guid customerGuid = Utils.SQLGetGuid(reader, 24);
                    // Customer fields resolve exactly as in the first loop: the summary override
                    // on the contact in column 14, then separate cash-sale fallbacks for the ID
                    // and the guid.
                    if (SdlCache.ActiveVenue.PostSummary && Utils.SQLGetId(reader, 14) > 0)
                    {
                        custID = SdlCache.ActiveVenue.PastelGuestControlID;
                        customerGuid = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                    }
                    if (custID <= 0)
                    {
                        custID = SdlCache.ActiveVenue.PastelCashSaleID;
                    }
                    if (SdlCache.GuidIsNullOrEmpty(customerGuid))
                    {
                        customerGuid = SdlCache.ActiveVenue.PastelCashSaleGuid;
                    }
                    objJ["CustomerId"] = custID;
                    objJ["CustomerGuid"] = customerGuid;
                    int strInvoiceTransactionID = Utils.SQLGetId(reader, 7);
                    objJ["ID"] = strInvoiceTransactionID > 0 ? strInvoiceTransactionID : 0;
                    objJ["BankAccountGuid"] = Utils.SQLGetGuid(reader, 20);
                    objJ["InvoiceGuid"] = Utils.SQLGetGuid(reader, 21);
                    objJ["InternalGuid"] = Utils.SQLGetGuid(reader, 22);
                    objJ["IsDeposit"] = Utils.SQLGetDateTime(reader, 9) > Utils.SQLGetDateTime(reader, 23);
                    // A bank account object is built from the row's GL fields. Name, BankName and
                    // the code key all take the GL code, which is Undefined when missing.
                    // Description takes the GL description.
                    JObject bankAccJ = new JObject();
                    bankAccJ["Name"] = objJ["GLCode"];
                    bankAccJ["XeroCode"] = bankAccJ["Name"];
                    bankAccJ["Description"] = objJ["GLDesc"];
                    bankAccJ["BankName"] = bankAccJ["Name"];
                    bankAccJ["Active"] = true;
                    bankAccJ["Default"] = false;
                    // The ID comes from column 1, the same mapped bank account ID already stored
                    // as BankAccountId.
                    bankAccJ["ID"] = Utils.SQLGetId(reader, 1);
                    objJ["BankAccount"] = bankAccJ;

                    // Each cash-out row carries the supplier object returned by miscSupplier. When
                    // miscSupplier did not run, this loop does not run either.
                    objJ["Supplier"] = bankAccountObj;

                    pObjList.Add(objJ);
                }
                reader.Close();
                // Normal Expenses
                reader = new SqlCommand("SELECT TransactionID,Comments,Amount,DateEffective," +
                    "SdTransactions.ExpenseTypeID," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=" +
                    "(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.Cash+"))," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=" +
                    "(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.CreditCard+"))," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=" +
                    "(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.EFT+"))," +
                    "isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=SdTransactions.AccountID), (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SdTransactions.ReservationID and SdlPastelMappings.contactid=SdTransactions.contactid))," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID)," +
                    "DateCreated,DateEffective,ReservationID,Quantity," +
                    "ISNULL((SELECT Name FROM "+SdlCache.GetSharedTableName("SdAccounts")+" WHERE "+SdlCache.GetSharedTableName("SdAccounts")+".AccountID=SdTransactions.AccountID)," +
                    "(SELECT (ISNULL(FirstName,'') + ' ' + ISNULL(LastName, '')) FROM "+SdlCache.GetSharedTableName("SdContacts")+" WHERE "+SdlCache.GetSharedTableName("SdContacts")+".ContactID=SdTransactions.ContactID))," +
                    "SdTransactions.contactid,SdTransactions.AccountID," +
                    "(SELECT AccountNumber FROM "+SdlCache.GetSharedTableName("SdAccounts")+" WHERE "+SdlCache.GetSharedTableName("SdAccounts")+".AccountID=SdTransactions.AccountID)," +
                    "GLAccount,GLAccountDescription," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.Cash+"))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.CreditCard+"))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.EFT+"))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID = (SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled = " + Utils.SQLBoolean(false) + "))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID)," +
                    "isnull((SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID=SdTransactions.AccountID), (SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SdTransactions.ReservationID and SdlPastelMappings.contactid=SdTransactions.contactid))" +
                    " FROM SdTransactions LEFT OUTER JOIN SdlGLCodes ON SdTransactions.ExpenseTypeID=SdlGLCodes.ExpenseTypeID WHERE " +
                    "SdTransactions.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(true) + ") AND " + getIDString(pStartExportID, pExportID) +
                    (pAccountID > 0 ? " AND SdTransactions.AccountID=" + pAccountID.ToString() : "") +
                    " AND SdTransactions.ExpenseTypeID<>" + (int)Structs.ExpenseTypes.Float +
                    " AND SdTransactions.ExpenseTypeID<>" + (int)Structs.ExpenseTypes.Petty +
                    " AND SdTransactions.ExpenseTypeID<>" + (int)Structs.ExpenseTypes.EscanExpense +
                    " AND SdTransactions.ExpenseTypeID<>" + (int)Structs.ExpenseTypes.InternalCreditCardPayment +
                    " AND SdTransactions.ExpenseTypeID<>" + (int)Structs.ExpenseTypes.InternalEftPayment +
                    " AND SdTransactions.ExpenseTypeID<>" + (int)Structs.ExpenseTypes.Voucher+exludeUploaded("TransactionID", "SdTransactions.TransactionID"), conn) { CommandTimeout=0}.ExecuteReader();
                // The normal-expense query takes expense types flagged ShowRefund, excluding
                // Float, Petty, Voucher and the three types read by the wages query. The three
                // expense queries therefore select disjoint expense types, and Float and Petty
                // appear in none of them. Columns: 0 TransactionID, 1 Comments, 2 Amount, 3
                // DateEffective, 4 ExpenseTypeID, 5 to 7 bank IDs mapped from the Cash, CreditCard
                // and EFT payment types, 8 customer, 9 transaction mapping, 10 to 13 dates,
                // reservation and quantity, 14 debtor, 15 contact, 16 account, 17 account number,
                // 18 and 19 GL fields, 20 to 22 bank guids, 23 invoice guid, 24 transaction guid,
                // 25 customer guid.
                while (reader.Read())
                {
                    objJ = new JObject();
                    objJ["PostSupplierPayment"] = false;
                    objJ["TransactionID"] = Utils.SQLGetId(reader, 0);
                    // Reference takes the stored Comments, and Date takes DateEffective.
                    objJ["Reference"] = Utils.SQLGetString(reader, 1);
                    objJ["Total"] = Utils.SQLGetDecimal(reader, 2) * -1;
                    objJ["Date"] = Utils.SQLGetDateTime(reader, 3);
                    int expId = Utils.SQLGetId(reader, 4);
                    // -1 marks an expense row, because this loop reads no payment type.
                    objJ["PaymentTypeID"] = -1;
                    objJ["ExpenseTypeID"] = expId;
                    objJ["Discount"] = 0;
                    objJ["Reconciled"] = false;
                    // The bank account starts as the Cash payment type's mapping, with its guid
                    // from column 20. It is replaced below only for card and EFT expense types.
                    objJ["BankAccountId"] = Utils.SQLGetId(reader, 5);
                    objJ["BankAccountGuid"] = Utils.SQLGetGuid(reader, 20);
                    objJ["DateCreated"] = Utils.SQLGetDateTime(reader, 10);
                    objJ["DateEffective"] = Utils.SQLGetDateTime(reader, 11);
                    objJ["ResID"] = Utils.SQLGetId(reader, 12).ToString();
                    objJ["Qty"] = reader.GetInt16(13);
                    objJ["Debtor"] = Utils.SQLGetString(reader, 14);
                    objJ["ContactID"] = Utils.SQLGetId(reader, 15).ToString();
                    objJ["AccID"] = Utils.SQLGetId(reader, 16).ToString();
                    objJ["AccountNumber"] = Utils.SQLGetString(reader, 17);
                    objJ["GLCode"] = Utils.SQLGetString(reader, 18);
                    if (string.IsNullOrEmpty(objJ["GLCode"].ToString()))
                        objJ["GLCode"] = "Undefined";
                    objJ["GLDesc"] = Utils.SQLGetString(reader, 19);
                    if (string.IsNullOrEmpty(objJ["GLDesc"].ToString()))
                        objJ["GLDesc"] = "Undefined";
                    objJ["Description"] = (int)objJ["ResID"] > 0 ? objJ["ResID"] : "";
                    objJ["Comments"] = ((int)objJ["ResID"] > 0 ? objJ["ResID"] + " - " : "") + objJ["Debtor"];
                    PaymentMethods meth = PaymentMethods.Cash;
                    // CreditCardPayment switches to the credit-card mapping in columns 6 and 21,
                    // and EftPayment to the EFT mapping in columns 7 and 22. Every other expense
                    // type keeps the cash mapping and the Cash method.
                    if (expId == (int)Structs.ExpenseTypes.CreditCardPayment)
                    {
                        objJ["BankAccountId"] = Utils.SQLGetId(reader, 6);
                        objJ["BankAccountGuid"] = Utils.SQLGetGuid(reader, 21);
                        meth = PaymentMethods.CreditCard;
                    }
                    else if (expId == (int)Structs.ExpenseTypes.EftPayment)
                    {
                        objJ["BankAccountId"] = Utils.SQLGetId(reader, 7);
                        objJ["BankAccountGuid"] = Utils.SQLGetGuid(reader, 22);
                        meth = PaymentMethods.EFT;
                    }
                    objJ["PaymentMethod"] = (int)meth;
                    int custID = Utils.SQLGetId(reader, 8);
                    Guid customerGuid = Utils.SQLGetGuid(reader, 25);
                    // The summary override checks column 15, which is where contactid sits in this
                    // layout.
                    if (SdlCache.ActiveVenue.PostSummary && Utils.SQLGetId(reader, 15) > 0)
                    {
                        custID = SdlCache.ActiveVenue.PastelGuestControlID;
                        customerGuid = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                    }
                    if (custID <= 0)
                    {
                        custID = SdlCache.ActiveVenue.PastelCashSaleID;
                    }
                    if (SdlCache.GuidIsNullOrEmpty(customerGuid))
                    {
                        customerGuid = SdlCache.ActiveVenue.PastelCashSaleGuid;
                    }
                    objJ["CustomerId"] = custID;
                    objJ["CustomerGuid"] = customerGuid;
                    // Column 9 is this transaction's own mapping ID, and 0 is sent when it has
                    // none. Expense objects carry no InvoiceID, IssueDateString or IsDeposit keys.
                    int strInvoiceTransactionID = Utils.SQLGetId(reader, 9);
                    objJ["ID"] = strInvoiceTransactionID > 0 ? strInvoiceTransactionID : 0;
                    objJ["InvoiceGuid"] = Utils.SQLGetGuid(reader, 23);
                    objJ["InternalGuid"] = Utils.SQLGetGuid(reader, 24);

                    pObjList.Add(objJ);
                }
                reader.Close();
                // Wages
                reader = new SqlCommand("SELECT TransactionID,Comments,Amount,DateEffective," +
                    "SdTransactions.ExpenseTypeID," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=" +
                    "(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.Cash+"))," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=" +
                    "(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.CreditCard+"))," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=" +
                    "(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.EFT+"))," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=" + SdlCache.ActiveVenue.AccountID + ")," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID)," +
                    "DateCreated,DateEffective,ReservationID,Quantity," +
                    "ISNULL((SELECT Name FROM "+SdlCache.GetSharedTableName("SdAccounts")+" WHERE "+SdlCache.GetSharedTableName("SdAccounts")+".AccountID=SdTransactions.AccountID)," +
                    "(SELECT (ISNULL(FirstName,'') + ' ' + ISNULL(LastName, '')) FROM "+SdlCache.GetSharedTableName("SdContacts")+" WHERE "+SdlCache.GetSharedTableName("SdContacts")+".ContactID=SdTransactions.ContactID))," +
                    "SdTransactions.contactid,SdTransactions.AccountID," +
                    "(SELECT AccountNumber FROM "+SdlCache.GetSharedTableName("SdAccounts")+" WHERE "+SdlCache.GetSharedTableName("SdAccounts")+".AccountID=SdTransactions.AccountID)," +
                    "GLAccount,GLAccountDescription," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.Cash+"))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.CreditCard+"))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.PaymentTypeID="+(int)Zapper.PaymentTypes.EFT+"))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID = (SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled = " + Utils.SQLBoolean(false) + "))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID)," +
                    "isnull((SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID=SdTransactions.AccountID), (SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SdTransactions.ReservationID and SdlPastelMappings.contactid=SdTransactions.contactid))" +
                    " FROM SdTransactions LEFT OUTER JOIN SdlGLCodes ON SdTransactions.ExpenseTypeID=SdlGLCodes.ExpenseTypeID WHERE " +
                    "(SdTransactions.ExpenseTypeID =" + (int)Structs.ExpenseTypes.EscanExpense +
                    " OR SdTransactions.ExpenseTypeID =" + (int)Structs.ExpenseTypes.InternalCreditCardPayment +
                    " OR SdTransactions.ExpenseTypeID = " + (int)Structs.ExpenseTypes.InternalEftPayment + ") AND " + getIDString(pStartExportID, pExportID) +
                    (pAccountID > 0 ? " AND SdTransactions.AccountID=" + pAccountID.ToString() : "") + exludeUploaded("TransactionID", "SdTransactions.TransactionID"), conn) { CommandTimeout=0}.ExecuteReader();
                // The wages query covers EscanExpense, InternalCreditCardPayment and
                // InternalEftPayment, without the ShowRefund filter. It keeps the normal-expense
                // column layout with one change: column 8 is the mapping for the venue's own
                // AccountID, not the transaction's account.
                while (reader.Read())
                {
                    objJ = new JObject();
                    objJ["PostSupplierPayment"] = false;
                    objJ["TransactionID"] = Utils.SQLGetId(reader, 0);
                    objJ["Reference"] = Utils.SQLGetString(reader, 1);
                    objJ["Total"] = Utils.SQLGetDecimal(reader, 2) * -1;
                    objJ["Date"] = Utils.SQLGetDateTime(reader, 3);
                    int expId = Utils.SQLGetId(reader, 4);
                    objJ["PaymentTypeID"] = -1;
                    objJ["ExpenseTypeID"] = expId;
                    objJ["Discount"] = 0;
                    objJ["Reconciled"] = false;
                    objJ["BankAccountId"] = Utils.SQLGetId(reader, 5);
                    objJ["BankAccountGuid"] = Utils.SQLGetGuid(reader, 20);
                    objJ["DateCreated"] = Utils.SQLGetDateTime(reader, 10);
                    objJ["DateEffective"] = Utils.SQLGetDateTime(reader, 11);
                    objJ["ResID"] = Utils.SQLGetId(reader, 12).ToString();
                    objJ["Qty"] = reader.GetInt16(13);
                    objJ["Debtor"] = Utils.SQLGetString(reader, 14);
                    objJ["ContactID"] = Utils.SQLGetId(reader, 15).ToString();
                    objJ["AccID"] = Utils.SQLGetId(reader, 16).ToString();
                    objJ["AccountNumber"] = Utils.SQLGetString(reader, 17);
                    objJ["GLCode"] = Utils.SQLGetString(reader, 18);
                    if (string.IsNullOrEmpty(objJ["GLCode"].ToString()))
                        objJ["GLCode"] = "Undefined";
                    objJ["GLDesc"] = Utils.SQLGetString(reader, 19);
                    if (string.IsNullOrEmpty(objJ["GLDesc"].ToString()))
                        objJ["GLDesc"] = "Undefined";
                    objJ["Description"] = (int)objJ["ResID"] > 0 ? objJ["ResID"] : "";
                    objJ["Comments"] = ((int)objJ["ResID"] > 0 ? objJ["ResID"] + " - " : "") + objJ["Debtor"];
                    PaymentMethods meth = PaymentMethods.Cash;
                    // InternalCreditCardPayment and InternalEftPayment pick the card and EFT
                    // mappings. EscanExpense keeps the Cash mapping and method.
                    if (expId == (int)Structs.ExpenseTypes.InternalCreditCardPayment)
                    {
                        objJ["BankAccountId"] = Utils.SQLGetId(reader, 6);
                        objJ["BankAccountGuid"] = Utils.SQLGetGuid(reader, 21);
                        meth = PaymentMethods.CreditCard;
                    }
                    else if (expId == (int)Structs.ExpenseTypes.InternalEftPayment)
                    {
                        objJ["BankAccountId"] = Utils.SQLGetId(reader, 7);
                        objJ["BankAccountGuid"] = Utils.SQLGetGuid(reader, 22);
                        meth = PaymentMethods.EFT;
                    }
                    objJ["PaymentMethod"] = (int)meth;
                    // No summary override is applied here. A venue with no account mapping falls
                    // back to the cash-sale customer for the ID and the guid.
                    int custID = Utils.SQLGetId(reader, 8);
                    // Column 25 still resolves from the transaction's account, or its reservation
                    // and contact, so the ID and the guid can come from different mapping rows.
                    Guid customerGuid = Utils.SQLGetGuid(reader, 25);
                    if (custID <= 0)
                    {
                        custID = SdlCache.ActiveVenue.PastelCashSaleID;
                    }
                    if (SdlCache.GuidIsNullOrEmpty(customerGuid))
                    {
                        customerGuid = SdlCache.ActiveVenue.PastelCashSaleGuid;
                    }
                    objJ["CustomerId"] = custID;
                    objJ["CustomerGuid"] = customerGuid;
                    int strInvoiceTransactionID = Utils.SQLGetId(reader, 9);
                    // The transaction mapping ID is sent when positive, otherwise 0, as in the
                    // other loops.
                    objJ["ID"] = strInvoiceTransactionID > 0 ? strInvoiceTransactionID : 0;
                    objJ["InvoiceGuid"] = Utils.SQLGetGuid(reader, 23);
                    objJ["InternalGuid"] = Utils.SQLGetGuid(reader, 24);

                    pObjList.Add(objJ);
                }

                reader.Close();

                // Other Expenses Vouchers and refunds
                reader = new SqlCommand("SELECT TransactionID,Comments,Amount,DateEffective,SdTransactions.ExpenseTypeID," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=" +
                    "(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.ExpenseTypeID=" + (int)Structs.ExpenseTypes.Voucher + "))," +
                    "isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=SdTransactions.AccountID), (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SdTransactions.ReservationID and SdlPastelMappings.contactid=SdTransactions.contactid))," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID)," +
                    "DateCreated,DateEffective,ReservationID,Quantity," +
                    "ISNULL((SELECT Name FROM "+SdlCache.GetSharedTableName("SdAccounts")+" WHERE "+SdlCache.GetSharedTableName("SdAccounts")+".AccountID=SdTransactions.AccountID)," +
                    "(SELECT (ISNULL(FirstName,'') + ' ' + ISNULL(LastName, '')) FROM "+SdlCache.GetSharedTableName("SdContacts")+" WHERE "+SdlCache.GetSharedTableName("SdContacts")+".ContactID=SdTransactions.ContactID))," +
                    "SdTransactions.contactid,SdTransactions.AccountID," +
                    "(SELECT AccountNumber FROM "+SdlCache.GetSharedTableName("SdAccounts")+" WHERE "+SdlCache.GetSharedTableName("SdAccounts")+".AccountID=SdTransactions.AccountID)," +
                    "GLAccount,GLAccountDescription," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=(select SdlGLCodes.GLAccount from SdlGLCodes where SdlGLCodes.ExpenseTypeID=" + (int)Structs.ExpenseTypes.Voucher + "))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID = (SELECT TOP 1 InvoiceID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID AND SxInvoiceTransaction.IsCancelled = " + Utils.SQLBoolean(false) + "))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID)," +
                    "isnull((SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID=SdTransactions.AccountID), (SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SdTransactions.ReservationID and SdlPastelMappings.contactid=SdTransactions.contactid))" +
                    " FROM SdTransactions LEFT OUTER JOIN SdlGLCodes ON SdTransactions.ExpenseTypeID=SdlGLCodes.ExpenseTypeID WHERE SdTransactions.ExpenseTypeID =" + (int)Structs.ExpenseTypes.Voucher +
                    (pAccountID > 0 ? " AND SdTransactions.AccountID=" + pAccountID.ToString() : "") +
                    " AND " + getIDString(pStartExportID, pExportID) + exludeUploaded("TransactionID", "SdTransactions.TransactionID"), conn) { CommandTimeout = 0 }.ExecuteReader();
                // The voucher query takes only the Voucher expense type. Columns: 5 bank ID mapped
                // from the Voucher type's GL account, 6 customer, 7 transaction mapping, 8 to 11
                // dates, reservation and quantity, 12 debtor, 13 contact, 14 account, 15 account
                // number, 16 and 17 GL fields, 18 bank guid, 19 invoice guid, 20 transaction guid,
                // 21 customer guid.
                while (reader.Read())
                {
                    objJ = new JObject();
                    objJ["PostSupplierPayment"] = false;
                    objJ["TransactionID"] = Utils.SQLGetId(reader, 0);
                    objJ["Reference"] = Utils.SQLGetString(reader, 1);
                    objJ["Total"] = Utils.SQLGetDecimal(reader, 2) * -1;
                    objJ["Date"] = Utils.SQLGetDateTime(reader, 3);
                    int expId = Utils.SQLGetId(reader, 4);
                    objJ["PaymentTypeID"] = -1;
                    objJ["ExpenseTypeID"] = expId;
                    objJ["Discount"] = 0;
                    objJ["Reconciled"] = false;
                    // A voucher's bank account comes from the Voucher expense type's GL mapping,
                    // not from any payment type.
                    objJ["BankAccountId"] = Utils.SQLGetId(reader, 5);
                    objJ["DateCreated"] = Utils.SQLGetDateTime(reader, 8);
                    objJ["DateEffective"] = Utils.SQLGetDateTime(reader, 9);
                    objJ["ResID"] = Utils.SQLGetId(reader, 10).ToString();
                    objJ["Qty"] = reader.GetInt16(11);
                    objJ["Debtor"] = Utils.SQLGetString(reader, 12);
                    objJ["ContactID"] = Utils.SQLGetId(reader, 13).ToString();
                    objJ["AccID"] = Utils.SQLGetId(reader, 14).ToString();
                    objJ["AccountNumber"] = Utils.SQLGetString(reader, 15);
                    objJ["GLCode"] = Utils.SQLGetString(reader, 16);
                    if (string.IsNullOrEmpty(objJ["GLCode"].ToString()))
                        objJ["GLCode"] = "Undefined";
                    objJ["GLDesc"] = Utils.SQLGetString(reader, 17);
                    if (string.IsNullOrEmpty(objJ["GLDesc"].ToString()))
                        objJ["GLDesc"] = "Undefined";
                    objJ["Description"] = (int)objJ["ResID"] > 0 ? objJ["ResID"] : "";
                    objJ["Comments"] = ((int)objJ["ResID"] > 0 ? objJ["ResID"] + " - " : "") + objJ["Debtor"];
                    // Vouchers are always sent with the EFT method.
                    objJ["PaymentMethod"] = (int)PaymentMethods.EFT;
                    int custID = Utils.SQLGetId(reader, 6);
                    Guid customerGuid = Utils.SQLGetGuid(reader, 21);
                    // The summary override checks column 13, which is where contactid sits in the
                    // voucher layout.
                    if (SdlCache.ActiveVenue.PostSummary && Utils.SQLGetId(reader, 13) > 0)
                    {
                        custID = SdlCache.ActiveVenue.PastelGuestControlID;
                        customerGuid = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                    }
                    if (custID <= 0)
                    {
                        custID = SdlCache.ActiveVenue.PastelCashSaleID;
                    }
                    if (SdlCache.GuidIsNullOrEmpty(customerGuid))
                    {
                        customerGuid = SdlCache.ActiveVenue.PastelCashSaleGuid;
                    }
                    objJ["CustomerId"] = custID;
                    objJ["CustomerGuid"] = customerGuid;
                    int strInvoiceTransactionID = Utils.SQLGetId(reader, 7);
                    objJ["ID"] = strInvoiceTransactionID > 0 ? strInvoiceTransactionID : 0;
                    objJ["BankAccountGuid"] = Utils.SQLGetGuid(reader, 18);
                    objJ["InvoiceGuid"] = Utils.SQLGetGuid(reader, 19);
                    objJ["InternalGuid"] = Utils.SQLGetGuid(reader, 20);

                    pObjList.Add(objJ);
                }
                reader.Close();
                // The connection is closed before posting, because the loop below works only from
                // the built objects.
                conn.Close();
                // Posting happens here only when pDoPost is set and the venue's AccountingSystem
                // differs from the enum value tested. Otherwise the method returns the filled list
                // without sending anything.
                if(pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Xero)
                {
                    // Objects are posted in list order: payments, cash-outs, normal expenses,
                    // wages, vouchers. The first failure ends the method, so objects before it
                    // stay saved and linked and the rest are not sent.
                    foreach (JObject objP in pObjList)
                    {
                        string message = "";
                        // getWebResponse writes the response text back into message, and on
                        // failure that text becomes pMessage. Each object sets
                        // PostSupplierPayment, so only the cash-outs from the second query go to
                        // SupplierPayment/Save.
                        if (!getWebResponse(objP["PostSupplierPayment"] != null && Convert.ToBoolean(objP["PostSupplierPayment"]) ? "SupplierPayment/Save" : "CustomerReceipt/Save", objP, ref message, pExportID, false))
                        {
                            pMessage = message;
                            return false;
                        }

                        // The response is parsed as JSON and its ID cast to int. Text that is not
                        // JSON, or an ID that is missing or not numeric, makes this throw, and the
                        // catch below turns that into a logged false return.
                        objJ = JObject.Parse(message);
                        // addLink records the ID returned by the service against this object's
                        // TransactionID. The remaining arguments are passed as -1, empty strings
                        // or Guid.Empty.
                        if (!addLink((int)objJ["ID"], -1, -1, -1, -1, -1, (int)objP["TransactionID"], "", "", -1, Guid.Empty, -1, ""))
                        {
                            pMessage = "Could not map object";
                            return false;
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any exception from the queries, row reads, JSON handling or posting ends up
                // here. It is logged, the connection is closed and false is returned, with
                // pMessage left as it was.
                Utils.WriteLog(ex, Utils.LogType.Accounting);
                conn.Close();
                return false;
            }
            // The method reaches here only when all five queries completed and, if posting
            // applied, every object was saved and linked.
            return true;
        }
    }
}
