/*
 * Builds the allocation records for an accounting export run: payments allocated to invoices, and
 * expense transactions allocated to invoices, which are sent as customer adjustments. Each method
 * runs one query over SxInvoiceTransaction rows in the export ID range and turns each row into a
 * JObject in a new list. It then closes the connection and, only when posting is requested and the
 * venue's system is not PastelXML, sends each object to the web service. After each accepted post
 * it calls addLink with the returned ID and the row's TransactionID. Both methods set the shared
 * static mIsPost flag, and both log any exception and return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LANREVO;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Returns true when the venue is PastelPartner or every accepted post was linked. Returns
        /// false on an exception or a failed link. pMessage is set only for the failed-link case,
        /// and pAccountID plays no part in the result.
        /// </summary>
        public static bool PaymentAllocations(bool pDoPost, ref List<JObject> pObjList, int pStartExportID, int pExportID, out string pMessage, int pAccountID = -1)
        {
            // An out parameter must be assigned before any return, including the PastelPartner
            // early exit just below.
            pMessage = "";

            // This exit happens before pObjList is replaced, so the caller keeps whatever list it
            // passed in, even null.
            if (SdlCache.ActiveVenue.AccountingSystem == ((int)AccountingSystems.PastelPartner))
            {
                return true; //J Pastel partner doesn't have allocations
            }

            // mIsPost is static, so every caller of the class shares it and the most recent call
            // decides its value.
            mIsPost = pDoPost;
            JObject jAllocation = new JObject();
            // The caller's list is replaced, not appended to. If an exception occurs, the caller
            // sees only the rows read before it.
            pObjList = new List<JObject>();

            SqlConnection lDBConnection = SBase.Utils.newConnection();
            try
            {
                lDBConnection.Open();
                // Column map: 0 TransactionID, 1 InvoiceID, 2 Amount, 3/4/5 mapping IDs by
                // transaction, invoice and link, 6-10 transaction date created, date effective,
                // comments, reservation and quantity. 11 is the account name, or the contact's
                // full name when no account name exists. 12 is the GUID mapped to the payment
                // type's GL account, 13/14/15 are GUIDs by invoice, link and transaction. Rows
                // must be payments with a payment type whose transaction and invoice both carry a
                // positive Pastel_ExportID and whose invoice already has a mapping.
                SqlCommand cmdDBReader =
                new SqlCommand(
                    "SELECT TransactionID,InvoiceID,Amount,(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SxInvoiceTransaction.TransactionID),(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID=SxInvoiceTransaction.invoiceid),(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Link_TransactionID=SxInvoiceTransaction.TransactionID),(SELECT DateCreated FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID),(SELECT DateEffective FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID),(SELECT Comments FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID),(SELECT ReservationID FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID),(SELECT Quantity FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID),ISNULL((SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=(SELECT AccountID FROM SdTransactions WHERE SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID)),(SELECT (ISNULL(FirstName,'') + ' ' + ISNULL(LastName, '')) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=(SELECT ContactID FROM SdTransactions WHERE SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID))),(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=(SELECT GLAccount FROM SdlGLCodes (NOLOCK) WHERE PaymentTypeID=(SELECT PaymentTypeID FROM SdTransactions (NOLOCK) WHERE SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID))),(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID=SxInvoiceTransaction.invoiceid),(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.Link_TransactionID=SxInvoiceTransaction.TransactionID),(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SxInvoiceTransaction.TransactionID) FROM SxInvoiceTransaction WHERE " + SdlAccountingExports.getIDString(pStartExportID, pExportID) + " AND IsPayment=" + SBase.Utils.SQLBoolean(true) + " AND SxInvoiceTransaction.TransactionID IN (SELECT SdTransactions.TransactionID FROM SdTransactions WHERE SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.Pastel_ExportID>0) AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID>0) AND SxInvoiceTransaction.InvoiceID IN (SELECT SdlPastelMappings.InvoiceID FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID=SxInvoiceTransaction.InvoiceID)" + exludeUploaded("Link_TransactionID", "SxInvoiceTransaction.TransactionID"), lDBConnection);
                // A CommandTimeout of 0 lets the query run without a time limit.
                cmdDBReader.CommandTimeout = 0;
                SqlDataReader daDBReader = cmdDBReader.ExecuteReader();
                while (daDBReader.Read())
                {
                    jAllocation = new JObject();
                    jAllocation["TransactionID"] = SBase.Utils.SQLGetId(daDBReader, 0); //SourceDocument
                    jAllocation["InvoiceID"] = SBase.Utils.SQLGetId(daDBReader, 1); //AllocatedToDocument ? Payment to link with Invoice

                    // The stored amount is sign-flipped, so a row holding -150.00 is sent as a
                    // Total of 150.00.
                    jAllocation["Total"] = SBase.Utils.SQLGetDecimal(daDBReader, 2) * -1;
                    // The mapped IDs of the payment document and the invoice it settles.
                    jAllocation["SourceDocumentId"] = SBase.Utils.SQLGetId(daDBReader, 3);
                    jAllocation["AllocatedToDocumentId"] = SBase.Utils.SQLGetId(daDBReader, 4);

                    // Discount is always zero for payment allocations.
                    jAllocation["Discount"] = 0;
                    jAllocation["DateCreated"] = SBase.Utils.SQLGetDateTime(daDBReader, 6);
                    jAllocation["DateEffective"] = SBase.Utils.SQLGetDateTime(daDBReader, 7);
                    jAllocation["Comments"] = SBase.Utils.SQLGetString(daDBReader, 8);
                    jAllocation["ResID"] = SBase.Utils.SQLGetId(daDBReader, 9).ToString();
                    // GetInt16 reads the raw column. A NULL or non-smallint quantity throws, which
                    // sends the whole run to the catch and returns false.
                    jAllocation["Quantity"] = daDBReader.GetInt16(10);
                    // Column 11 has already fallen back from account name to contact name in SQL,
                    // so Debtor is empty only when both are missing.
                    jAllocation["Debtor"] = SBase.Utils.SQLGetString(daDBReader, 11);
                    // The bank account is found through the payment type's GL account, not through
                    // the transaction itself.
                    jAllocation["BankAccountGuid"] = SBase.Utils.SQLGetGuid(daDBReader, 12);
                    jAllocation["InvoiceGuid"] = SBase.Utils.SQLGetGuid(daDBReader, 13);
                    jAllocation["InternalGuid"] = SBase.Utils.SQLGetGuid(daDBReader, 14);
                    jAllocation["SourceDocumentGuid"] = SBase.Utils.SQLGetGuid(daDBReader, 15);
                    // Column 5 is the mapping already linked to this transaction. A positive value
                    // is kept as the ID, anything else becomes 0.
                    int lID = SBase.Utils.SQLGetId(daDBReader, 5);
                    jAllocation["ID"] = (lID > 0 ? lID : 0);
                    pObjList.Add(jAllocation);
                }
                // Reader and connection are closed before any web calls, so the connection is not
                // held open while posting.
                daDBReader.Close();
                lDBConnection.Close();

                // For PastelXML the list is only built and handed back through pObjList, with
                // nothing posted or linked.
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != ((int)AccountingSystems.PastelXML))
                {
                    string lResponse;
                    foreach (var lObj in pObjList)
                    {
                        lResponse = "";
                        // A post that getWebResponse rejects is skipped and the loop moves on to
                        // the next object, with pMessage left empty.
                        if (SdlAccountingExports.getWebResponse("Allocation/Save", lObj, ref lResponse, pExportID))
                        {
                            // The response must be JSON with an integer ID. A parse or cast
                            // failure falls into the catch below.
                            jAllocation = JObject.Parse(lResponse);
                            // Records the returned ID against the payment's TransactionID as a
                            // link. The -1, empty-string and Guid.Empty arguments leave the other
                            // keys unset.
                            if (!addLink((int)jAllocation["ID"], -1, -1, -1, -1, -1, -1, "", "", (int)lObj["TransactionID"], Guid.Empty, -1))
                            {
                                pMessage = "Could not map object";
                                // Objects before this one are already posted and linked, and
                                // objects after it are not posted.
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.Exception);
                // Close is also reached when the failure happened before or after the earlier
                // Close. A second Close on a SqlConnection does not throw.
                lDBConnection.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike PaymentAllocations, this has no PastelPartner exit, stops at the first rejected
        /// post with the response as pMessage, and uses pAccountID to limit rows to one account's
        /// invoices.
        /// </summary>
        public static bool ExpenseAllocations(bool pDoPost, ref List<JObject> pObjList, int pStartExportID, int pExportID, out string pMessage, int pAccountID = -1)
        {
            mIsPost = pDoPost;
            pMessage = "";
            JObject jObj = new JObject();
            pObjList = new List<JObject>();
            SqlConnection lDBConnection = SBase.Utils.newConnection();
            try
            {
                // Column map: 0-3 transaction, invoice, date, amount, 4 customer mapping by
                // account or else by reservation plus contact, 5 ContactID, 6 TaxTypeID, 7 expense
                // GL mapping, 8 reservation, 9 name. Columns 10-14 are account, GL code, GL
                // description, link mapping and account number, and 15-19 are tax ID, prorated
                // tax, tax percentage, expense type and date effective. Columns 20-24 are GL,
                // invoice and link GUIDs, the tax code and the contact. The invoice must have been
                // exported in an earlier run than the allocation row, so its Pastel_ExportID is
                // lower. Column 16 prorates tax, so allocating 50 of a 200 transaction carrying 30
                // tax gives 50/200*30 = 7.5. A zero transaction amount makes SQL divide by zero.
                string lSql = "SELECT TransactionID,InvoiceID,DateCreated,Amount," + //SourceDocument & AllocatedToDocument
                "isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=(SELECT SdInvoices.AccountID FROM SdInvoices WHERE SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID))" +
                ", (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=(SELECT SdInvoices.ReservationID FROM SdInvoices WHERE SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID) and SdlPastelMappings.ContactID=(SELECT SdInvoices.ContactID FROM SdInvoices WHERE SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID)))," +
                "(SELECT SdInvoices.ContactID FROM SdInvoices WHERE SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID)," +
                "(SELECT TaxTypeID FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID)," +
                "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=(SELECT SdlGLCodes.GLAccount FROM SdlGLCodes WHERE SdlGLCodes.ExpenseTypeID=(SELECT SdTransactions.ExpenseTypeID FROM SdTransactions WHERE SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID)))," +
                 "(SELECT SdInvoices.ReservationID FROM SdInvoices WHERE SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID)," +
                "ISNULL((SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=(SELECT SdInvoices.AccountID FROM SdInvoices WHERE SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID))," +
                "(SELECT (ISNULL(FirstName,'') + ' ' + ISNULL(LastName, '')) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=(SELECT SdInvoices.ContactID FROM SdInvoices WHERE SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID))),"
                + "(SELECT SdInvoices.AccountID FROM SdInvoices WHERE SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID)," + //AccountID to send to PYCUST.CODE
                 "(SELECT SdlGLCodes.GLAccount FROM SdlGLCodes WHERE SdlGLCodes.ExpenseTypeID=(SELECT SdTransactions.ExpenseTypeID FROM SdTransactions WHERE SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID))," +
                 "(SELECT SdlGLCodes.GLAccountDescription FROM SdlGLCodes WHERE SdlGLCodes.ExpenseTypeID=(SELECT SdTransactions.ExpenseTypeID FROM SdTransactions WHERE SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID))," +
                 "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Link_TransactionID=SxInvoiceTransaction.TransactionID)," +
                     "(SELECT AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=(SELECT SdInvoices.AccountID FROM SdInvoices WHERE SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID))," +
                         "(SELECT Tax1_TaxID FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID)," +
                         "(CAST(Amount AS DECIMAL(18,4))/"+
                         "(SELECT (CAST(Amount AS DECIMAL(18,4))) FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID)" +
                         "*(SELECT (CAST(Tax1 AS DECIMAL(18,4))) FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID))," +
                         "(SELECT Tax1Perc FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID)," +
                         "(SELECT ExpenseTypeID FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID)," +
                         "(SELECT DateEffective FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID)," +
                         "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount = (SELECT GLAccount FROM SdlGLCodes (NOLOCK) WHERE ExpenseTypeID=(SELECT ExpenseTypeID FROM SdTransactions (NOLOCK) WHERE SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID)))," +
                         "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.Post_InvoiceID=(SELECT Pastel_ExportID FROM SdInvoices where SdInvoices.InvoiceID=SxInvoiceTransaction.InvoiceID))," +
                         "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.Link_TransactionID=SxInvoiceTransaction.TransactionID)," +
                         "(SELECT TOP 1 SdlPastelMappings.InternalCode FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=(SELECT TaxID FROM SdTransactions WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID))," +
                         "(SELECT SdInvoices.ContactID FROM SdInvoices WHERE SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID) "

                + "FROM SxInvoiceTransaction WHERE " + SdlAccountingExports.getIDString(pStartExportID, pExportID) +
                    (pAccountID > 0 ? " AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.AccountID=" + pAccountID.ToString() +  ")" : "") +

                " AND IsCancelled=" + SBase.Utils.SQLBoolean(false) + " AND DateCreated<=@Date" +
                " AND IsAllocated=" + SBase.Utils.SQLBoolean(true) +
                " AND SxInvoiceTransaction.TransactionID IN (SELECT SdTransactions.TransactionID FROM SdTransactions WHERE (SdTransactions.Pastel_ExportID > 0) AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.Cancel_transactionID IS NULL AND SdTransactions.ExpenseTypeID IN " +
                "(SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + SBase.Utils.SQLBoolean(false) + ") AND " +
                "SdTransactions.ExpenseTypeID<>" + ((int)Structs.ExpenseTypes.Bad_debts).ToString() + " AND SdTransactions.ExpenseTypeID<>" + ((int)Structs.ExpenseTypes.KLAIM_FEE).ToString() + " AND SdTransactions.ExpenseTypeID<>" + ((int)Structs.ExpenseTypes.ADMIN_FEE).ToString() + " AND SdTransactions.ExpenseTypeID<>" + ((int)Structs.ExpenseTypes.CHANGE_FEE).ToString() + " AND SdTransactions.ExpenseTypeID<>" + ((int)Structs.ExpenseTypes.RESERVATION_FEE).ToString() + ") AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID > 0 AND SdInvoices.Pastel_ExportID < SxInvoiceTransaction.Pastel_ExportID)" + exludeUploaded("Link_TransactionID", "SxInvoiceTransaction.TransactionID");

                // Fetched before the connection opens, so an error here reaches the catch with
                // nothing open.
                DateTime lClosedDate = GetClosedAccountingDate(pExportID);
                lDBConnection.Open();
                SqlCommand cmdDBReader = new SqlCommand(lSql, lDBConnection);
                cmdDBReader.CommandTimeout = 0;
                // Rows created after the closed accounting date are excluded through this
                // parameter. The same date is stamped on every object as CloseDate.
                cmdDBReader.Parameters.Add("@Date", SqlDbType.DateTime).Value = lClosedDate;
                SqlDataReader daDBReader = cmdDBReader.ExecuteReader();
                while (daDBReader.Read())
                {
                    jObj = new JObject();
                    jObj["TransactionID"] = SBase.Utils.SQLGetId(daDBReader, 0); //SourceDocument
                    jObj["InvoiceID"] = SBase.Utils.SQLGetId(daDBReader, 1); //AllocatedToDocument
                    jObj["Date"] = SBase.Utils.SQLGetDateTime(daDBReader, 2);
                    // Unlike payments, the amount is sent with its stored sign.
                    jObj["Total"] = SBase.Utils.SQLGetDecimal(daDBReader, 3);
                    int lCustomerID = SBase.Utils.SQLGetId(daDBReader, 4);
                    // With summary posting on, any invoice that has a contact (column 5 > 0) is
                    // charged to the guest control customer. This replaces both the account
                    // mapping and the reservation/contact mapping.
                    if (SdlCache.ActiveVenue.PostSummary && SBase.Utils.SQLGetId(daDBReader, 5) > 0)
                    {
                        lCustomerID = SdlCache.ActiveVenue.PastelGuestControlID; //J Never to manager's cash sales, it will unbalance
                    }
                    // When neither mapping nor the summary rule supplies a positive customer, the
                    // venue's cash sale customer is used. For example, a mapping of 0 and no
                    // contact give PastelCashSaleID.
                    if (lCustomerID <= 0) lCustomerID = SdlCache.ActiveVenue.PastelCashSaleID;
                    jObj["CustomerId"] = lCustomerID;
                    // Column 6 is the transaction's TaxTypeID. It is passed to getTaxTypeID
                    // together with the percentage below.
                    int lTaxID = SBase.Utils.SQLGetId(daDBReader, 6);
                    // The mapped ID of the GL account for this expense type.
                    jObj["ContraAccountId"] = SBase.Utils.SQLGetId(daDBReader, 7);
                    jObj["ResID"] = (SBase.Utils.SQLGetId(daDBReader, 8)).ToString();
                    // Reference repeats ResID, and Debtor repeats the account or contact name held
                    // in Description.
                    jObj["Reference"] = jObj["ResID"];
                    jObj["Description"] = SBase.Utils.SQLGetString(daDBReader, 9);
                    jObj["Debtor"] = jObj["Description"];
                    jObj["AccID"] = (SBase.Utils.SQLGetId(daDBReader, 10)).ToString();

                    jObj["GLCode"] = SBase.Utils.SQLGetString(daDBReader, 11);
                    jObj["GLDesc"] = SBase.Utils.SQLGetString(daDBReader, 12);
                    // An empty or missing GL code or description is sent as "Undefined" instead of
                    // blank.
                    if (String.IsNullOrEmpty(jObj["GLCode"].ToString()))
                    {
                        jObj["GLCode"] = "Undefined";
                    }
                    if (String.IsNullOrEmpty(jObj["GLDesc"].ToString()))
                    {
                        jObj["GLDesc"] = "Undefined";
                    }

                    // A positive existing link mapping is kept as the ID, otherwise 0.
                    int lID = SBase.Utils.SQLGetId(daDBReader, 13);
                    jObj["ID"] = (lID > 0 ? lID : 0);

                    jObj["AccountNumber"] = SBase.Utils.SQLGetString(daDBReader, 14);

                    jObj["TaxID"] = SBase.Utils.SQLGetId(daDBReader, 15);
                    jObj["Tax"] = SBase.Utils.SQLGetDecimal(daDBReader, 16);
                    // GetDouble needs a float column. NULL becomes 0, so the percentages below are
                    // 0 as well.
                    jObj["TaxPercentageNonDivided"] = Convert.ToDouble(daDBReader.IsDBNull(17) ? 0 : daDBReader.GetDouble(17));
                    // A stored 15 becomes 0.15 here, while TaxPercentageNonDivided stays 15.
                    jObj["TaxPercentage"] = (Convert.ToDouble(jObj["TaxPercentageNonDivided"]) / 100.0); //It is already multiplied by 100. We don't want that here
                    jObj["TaxTypeId"] = getTaxTypeID(lTaxID, Convert.ToDouble((jObj["TaxPercentageNonDivided"]))); //Getting this from another method since MySql may not have the GST value changed
                    jObj["ExpenseTypeID"] = SBase.Utils.SQLGetId(daDBReader, 18).ToString();
                    jObj["DateEffective"] = SBase.Utils.SQLGetDateTime(daDBReader, 19);
                    // Invoice GUID is matched on the mapping's Post_InvoiceID equal to the
                    // invoice's export ID, not on the invoice ID.
                    jObj["AccountGuid"] = SBase.Utils.SQLGetGuid(daDBReader, 20);
                    jObj["InvoiceGuid"] = SBase.Utils.SQLGetGuid(daDBReader, 21);
                    jObj["InternalGuid"] = SBase.Utils.SQLGetGuid(daDBReader, 22);
                    jObj["TaxTypeCode"] = SBase.Utils.SQLGetString(daDBReader, 23);
                    jObj["ContactID"] = SBase.Utils.SQLGetId(daDBReader, 24).ToString();

                    jObj["CloseDate"] = lClosedDate;
                    pObjList.Add(jObj);
                }
                daDBReader.Close();
                lDBConnection.Close();

                // For PastelXML the objects are only built and returned through pObjList.
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != ((int)AccountingSystems.PastelXML)) //J We don't need a link here
                {
                    string lResponse;
                    foreach (var lObj in pObjList)
                    {
                        lResponse = "";

                        // The first rejected post ends the run. Its response text becomes
                        // pMessage, and objects already posted stay linked.
                        if (!SdlAccountingExports.getWebResponse("CustomerAdjustment/Save", lObj, ref lResponse, pExportID))
                        {
                            pMessage = lResponse;
                            return false;
                        }

                        jObj = JObject.Parse(lResponse);
                        // Links the returned adjustment ID to this expense's TransactionID, with
                        // the other keys left unset.
                        if (!addLink((int)jObj["ID"], -1, -1, -1, -1, -1, -1, "", "", (int)lObj["TransactionID"], Guid.Empty, -1))
                        {
                            pMessage = "Could not map object";
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.Exception);
                // Any exception, including a bad response or a SQL divide-by-zero, is logged and
                // ends the run with pMessage empty.
                lDBConnection.Close();
                return false;
            }
            return true;
        }
    }
}
