/*
 * Reads invoices from the database and turns each one into a JSON tax-invoice object with a list
 * of lines, then can post each one to the accounting service. Work runs in two passes over one
 * connection. When the start export ID is 1, a first query adds a one-line opening-balance invoice
 * for each invoice with export ID 1. A second query then builds invoices with export ID above 1,
 * with one line per transaction row (or per grouped row), read row by row and split into invoices
 * by a break on invoice ID. Posting sends each invoice through fixSageQTYBug, which rewrites it in
 * place, and records the returned ID with addLink.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using SBase;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Fills pObjList and returns true, or returns false after a posting or mapping failure
        /// (with pMessage set) or after any exception (with pMessage left empty). A positive
        /// pAccountID limits both queries to that account. pIsDetailedReport gives one line per
        /// transaction row with extra audit fields. Otherwise rows are grouped.
        /// </summary>
        public static Boolean TaxInvoices(Boolean pDoPost, ref List<JObject> pObjList, Boolean pIsDetailedReport, int pStartExportID, int pExportID, out String pMessage, int pAccountID = -1)
        {
            // Stores the post flag in shared static state, which other members of this partial
            // class can read during this call.
            mIsPost = pDoPost;
            pMessage = "";
            JObject o = new JObject();
            JObject oAdd = new JObject();
            // The caller's list is replaced, not appended to, so anything it held before is
            // dropped.
            pObjList = new List<JObject>();
            JArray oLines = new JArray();
            String lSqlCmd = "";
            SqlConnection lConn;
            SqlDataReader reader;
            List<InvDetail> lList = new List<InvDetail>();
            // Shared table names are resolved through the cache and concatenated into the SQL text
            // below.
            String lAccTable = SdlCache.GetSharedTableName("SdAccounts");
            String lConTable = SdlCache.GetSharedTableName("SdContacts");
            lConn = Utils.newConnection();
            try
            {
                lConn.Open();
                // The opening-balance pass runs only when the export range starts at 1.
                if (pStartExportID == 1)
                {
                    // Columns: 0 invoice ID, 2 issue date, 3 comments, 4 customer ID mapped by
                    // account (falling back to reservation plus contact), 5 mapped invoice ID, 6
                    // reservation, 7 debtor (account name, else contact first and last name), 8
                    // contact, 9 account, 10 export ID, 11 account number. Column 12 sums
                    // uncancelled invoice transactions that are either unallocated, or allocated
                    // on or before @Date with an effective or bank date on or before @Date.
                    // Columns 13 and 14 are the customer and invoice GUIDs.
                    lSqlCmd = "SELECT I.InvoiceID,I.DateCreated,I.IssueDate,I.Comments,isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID = I.AccountID), (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID = I.ReservationID and SdlPastelMappings.contactid = I.contactid)),(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID = I.InvoiceID),I.ReservationID,ISNULL((SELECT Name FROM " + lAccTable + " WHERE " + lAccTable + ".AccountID = I.AccountID),(SELECT(ISNULL(FirstName, '') + ' ' + ISNULL(LastName, '')) FROM " + lConTable + " WHERE " + lConTable + ".ContactID = I.ContactID)),I.ContactID,I.AccountID,I.Pastel_ExportID,(SELECT AccountNumber FROM " + lAccTable + " WHERE " + lAccTable + ".AccountID=I.AccountID),(SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + " AND SxInvoiceTransaction.InvoiceID=I.InvoiceID AND (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false) + " OR (SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date AND SxInvoiceTransaction.TransactionID in (select TransactionID from SdTransactions where ((ExpenseTypeID is not null and DateEffective<=@Date) or (PaymentTypeID is not null and BankDate<=@Date)))))),isnull((SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID = I.AccountID), (SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID = I.ReservationID and SdlPastelMappings.contactid = I.contactid)),(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID = I.InvoiceID) FROM SdInvoices I WHERE " + getIDString("I", pStartExportID, pExportID) + exludeUploaded("InvoiceID", "I.InvoiceID") + (pAccountID > 0 ? " AND I.AccountID=" + pAccountID.ToString() : "") + " AND I.Pastel_ExportID = 1";
                    SqlCommand lCmd = new SqlCommand(lSqlCmd, lConn) { CommandTimeout = 0 };
                    // @Date is the closed accounting date, so allocations after that date are left
                    // out of the opening balance.
                    lCmd.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = GetClosedAccountingDate(1);
                    reader = lCmd.ExecuteReader();
                    while (reader.Read())
                    {
                        int lInvID = Utils.SQLGetId(reader, 0);
                        o = new JObject();
                        o["InvoiceID"] = lInvID.ToString();
                        // Both the due date and the invoice date come from the issue date (column
                        // 2), not from the creation date.
                        o["DueDate"] = Utils.SQLGetDateTime(reader, 2);
                        o["Date"] = o["DueDate"];
                        // Builds the reference as "invoiceID / comments" and passes it through
                        // trimName.
                        o["Reference"] = trimName(o["InvoiceID"]?.ToString() + " / " + Utils.SQLGetString(reader, 3));
                        int lCustID = Utils.SQLGetId(reader, 4);
                        Guid lCustGuid = Utils.SQLGetGuid(reader, 13);
                        String lDebtor = Utils.SQLGetString(reader, 7);
                        // The customer is resolved in this order. With summary posting on and a
                        // contact present, the venue's control debtor is used. Then an ID of zero
                        // or less falls back to the cash-sale ID, and an empty GUID falls back to
                        // the cash-sale GUID. The two fallbacks are independent, so a mapped ID
                        // can be paired with the cash-sale GUID.
                        if (SdlCache.ActiveVenue.PostSummary && Utils.SQLGetId(reader, 8) > 0)
                        {
                            lCustID = SdlCache.ActiveVenue.PastelGuestControlID;
                            lCustGuid = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                        }
                        if (lCustID <= 0)
                        {
                            lCustID = SdlCache.ActiveVenue.PastelCashSaleID;
                        }
                        if (SdlCache.GuidIsNullOrEmpty(lCustGuid))
                        {
                            lCustGuid = SdlCache.ActiveVenue.PastelCashSaleGuid;
                        }
                        if (String.IsNullOrEmpty(lDebtor))
                        {
                            lDebtor = "Cash Sales";
                        }
                        o["CustomerId"] = lCustID;
                        o["CustomerGuid"] = lCustGuid;
                        int i = Utils.SQLGetId(reader, 5);
                        // An ID of 0 marks an invoice with no mapped ID yet.
                        o["ID"] = i > 0 ? i : 0;
                        o["InternalGuid"] = Utils.SQLGetGuid(reader, 14);
                        o["ResID"] = Utils.SQLGetId(reader, 6).ToString();
                        o["Debtor"] = lDebtor;
                        o["AccID"] = Utils.SQLGetId(reader, 9).ToString();
                        o["Pastel_ExportID"] = Utils.SQLGetId(reader, 10).ToString();
                        o["AccountNumber"] = Utils.SQLGetString(reader, 11);
                        o["Inclusive"] = true;
                        InvDetail lDet = default(InvDetail);
                        // The string token "123" converts to the int 123 through the explicit
                        // JToken conversion.
                        lDet.InvoiceID = (int)o["InvoiceID"];
                        lDet.Pastel_ExportID = (int)o["Pastel_ExportID"];
                        lList.Add(lDet);
                        o["Lines"] = new JArray();
                        oLines = new JArray();
                        oAdd = new JObject();
                        // Each opening-balance invoice gets one untaxed line on the venue's create
                        // item. Tax is zero, so the inclusive, exclusive and total amounts are all
                        // equal to the column 12 sum.
                        oAdd["LineType"] = 1;
                        oAdd["Description"] = "Opening Balance";
                        oAdd["Quantity"] = 1;
                        oAdd["TaxTypeId"] = 0;
                        oAdd["TaxTypeCode"] = "NONE";
                        oAdd["SelectionId"] = SdlCache.ActiveVenue.PastelCreateItemID;
                        oAdd["SelectionGuid"] = SdlCache.ActiveVenue.PastelCreateItemGuid;
                        oAdd["Total"] = Utils.SQLGetDecimal(reader, 12);
                        oAdd["UnitPriceInclusive"] = oAdd["Total"];
                        oAdd["UnitPriceExclusive"] = oAdd["Total"];
                        oAdd["Exclusive"] = oAdd["UnitPriceExclusive"];
                        oAdd["Tax"] = 0;
                        oAdd["TaxPercentageNonDivided"] = 0;
                        oAdd["TaxPercentage"] = 0;
                        oAdd["IsCharge"] = true;
                        oAdd["Code"] = "Undefined";
                        oAdd["pIsAccom"] = false;
                        oAdd["TaxID"] = -1;
                        oLines.Add(oAdd);
                        o["Lines"] = oLines;
                        pObjList.Add(o);
                    }
                    reader.Close();
                }
                // Columns 0 to 11 match the first query. Column 12 is the GL description, 13 the
                // quantity (summed unless detailed), 14 the tax type, and 15 the internal ID
                // mapped to the GL account.
                lSqlCmd = "SELECT I.InvoiceID,I.DateCreated,I.IssueDate,I.Comments,isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID = I.AccountID), (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID = I.ReservationID and SdlPastelMappings.contactid = I.contactid)),(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID = I.InvoiceID),I.ReservationID,ISNULL((SELECT Name FROM " + lAccTable + " WHERE " + lAccTable + ".AccountID = I.AccountID),(SELECT(ISNULL(FirstName, '') + ' ' + ISNULL(LastName, '')) FROM " + lConTable + " WHERE " + lConTable + ".ContactID = I.ContactID)),I.ContactID,I.AccountID,I.Pastel_ExportID,(SELECT AccountNumber FROM " + lAccTable + " WHERE " + lAccTable + ".AccountID=I.AccountID),G.GLAccountDescription," + (pIsDetailedReport ? "T.Quantity" : "SUM(T.Quantity)") + ",T.TaxTypeID,(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=G.GLAccount)";
                // Columns 16 to 20 are unit inclusive, total, unit exclusive, exclusive total and
                // tax. In summary mode the unit price is an average. For example, amounts 100 and
                // 50 with quantities 1 and 2 give 150/3 = 50 per unit.
                if (!pIsDetailedReport && SdlCache.ActiveVenue.PostSummary)
                {
                    lSqlCmd += ",(sum(T.Amount)/sum(T.Quantity)),sum(T.Amount),((sum(T.Amount)-sum(Tax1))/sum(T.Quantity)),(sum(T.Amount)-sum(T.Tax1)),sum(T.Tax1)";
                }
                else
                {
                    // Outside summary mode the per-row unit price is used. For grouped reports,
                    // UnitPrice and Tax1 are added to GROUP BY so these columns stay valid.
                    lSqlCmd += ",T.UnitPrice," + (pIsDetailedReport ? "(T.UnitPrice*T.Quantity)" : "sum(T.UnitPrice*T.Quantity)") + ",(T.UnitPrice-T.Tax1)," + (pIsDetailedReport ? "((T.UnitPrice*T.Quantity)-T.Tax1),T.Tax1" : "(sum(T.UnitPrice*T.Quantity)-sum(T.Tax1)),sum(T.Tax1)");
                }
                // Columns 21 to 23 split the invoice-transaction amount using rate r: tax =
                // amount*r/(100+r). For example, 115 at r=15 gives tax 15 and exclusive 100.
                if (!pIsDetailedReport)
                {
                    lSqlCmd += ",sum(X.Amount),(sum(X.Amount)-(sum(X.Amount)*(cast(T.Tax1Perc as decimal(12,2))/(100+cast(T.Tax1Perc as decimal(12,2)))))),(sum(X.Amount)*(cast(T.Tax1Perc as decimal(12,2))/(100+cast(T.Tax1Perc as decimal(12,2)))))";
                }
                else
                {
                    lSqlCmd += ",X.Amount,(X.Amount-(X.Amount*(cast(T.Tax1Perc as decimal(12,2))/(100+cast(T.Tax1Perc as decimal(12,2)))))),(X.Amount*(cast(T.Tax1Perc as decimal(12,2))/(100+cast(T.Tax1Perc as decimal(12,2)))))";
                }
                // Column 24 is the tax percent and 25 the GL account. Column 26 is true only when
                // the GL code's product exists and its type is not an accommodation type. Columns
                // 27 and 28 are the tax ID and the allocated flag.
                lSqlCmd += ",T.Tax1Perc,G.GLAccount,ISNULL(CASE WHEN ISNULL((SELECT TOP 1 SdlGLCodes.ProductID FROM SdlGLCodes WHERE SdlGLCodes.GLAccount = G.GLAccount), -1) IN (SELECT SdlProducts.ProductID FROM SdlProducts WHERE SdlProducts.ProductTypeID NOT IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() + ")) THEN " + Utils.SQLBoolean(true) + " ELSE " + Utils.SQLBoolean(false) + " END, " + Utils.SQLBoolean(false) + "),T.Tax1_TaxID,X.IsAllocated";
                // Detailed mode adds columns 29 to 39, which shifts the final three columns to 40
                // to 42. Grouped mode keeps them at 29 to 31, so later reads switch their index on
                // pIsDetailedReport.
                if (pIsDetailedReport)
                {
                    lSqlCmd += ",X.DateCreated,T.DateCreated,T.DateEffective,T.Comments,T.ProductID,ISNULL((SELECT " + lAccTable + ".Name FROM " + lAccTable + " WHERE " + lAccTable + ".AccountID = T.AccountID), (SELECT ISNULL(FirstName, '') + ' ' + ISNULL(LastName, '') FROM " + lConTable + " WHERE " + lConTable + ".ContactID = T.ContactID)),T.ExpenseTypeID,T.PaymentTypeID,T.TransactionID,T.BankDate,T.LevyID";
                }
                // Adds the GL account GUID, the tax code mapped by tax ID, and the customer GUID.
                lSqlCmd += ",(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=G.GLAccount),(SELECT TOP 1 SdlPastelMappings.InternalCode FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=T.Tax1_TaxID),isnull((SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID = I.AccountID), (SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID = I.ReservationID and SdlPastelMappings.contactid = I.contactid))";
                // The GL join matches on product, levy or expense type, so a transaction matching
                // several GL rows yields several lines. Kept rows are product or levy
                // transactions, plus expense types outside the refund list and the predefined
                // exclusions. Those expense rows count if they are unallocated. Allocated ones
                // count only if they are uncancelled, not themselves cancelled, and carry the
                // invoice's export ID.
                lSqlCmd += " FROM SdInvoices I INNER JOIN SxInvoiceTransaction X ON X.InvoiceID=I.InvoiceID INNER JOIN SdTransactions T ON T.TransactionID=X.TransactionID LEFT OUTER JOIN SdlGLCodes G ON T.ProductID=G.ProductID OR T.LevyID=G.LevyID OR T.ExpenseTypeID=G.ExpenseTypeID WHERE " + getIDString("I", pStartExportID, pExportID) + exludeUploaded("InvoiceID", "I.InvoiceID") + (pAccountID > 0 ? " AND I.AccountID=" + pAccountID.ToString() : "") + " AND I.Pastel_ExportID>1 AND ((T.ProductID IS NOT NULL OR T.LevyID IS NOT NULL) OR ((T.ExpenseTypeID IS NOT NULL) AND T.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(false) + ") AND T.ExpenseTypeID<>" + ((long)SdlExpenseTypes.PreDefined.Auto19).ToString() + " AND T.ExpenseTypeID<>" + ((long)SdlExpenseTypes.PreDefined.Refund).ToString() + " AND T.ExpenseTypeID<>" + ((long)SdlExpenseTypes.PreDefined.Rebate).ToString() + " AND T.ExpenseTypeID<>" + ((long)SdlExpenseTypes.PreDefined.RebatePerc).ToString() + " AND T.ExpenseTypeID<>" + ((long)SdlExpenseTypes.PreDefined.Voucher).ToString() + " AND X.IsAllocated = " + Utils.SQLBoolean(false) + ") OR ((T.ExpenseTypeID IS NOT NULL) AND T.Cancel_TransactionID IS NULL AND T.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(false) + ") AND T.ExpenseTypeID<>" + ((long)SdlExpenseTypes.PreDefined.Auto19).ToString() + " AND T.ExpenseTypeID<>" + ((long)SdlExpenseTypes.PreDefined.Refund).ToString() + " AND T.ExpenseTypeID<>" + ((long)SdlExpenseTypes.PreDefined.Rebate).ToString() + " AND T.ExpenseTypeID<>" + ((long)SdlExpenseTypes.PreDefined.RebatePerc).ToString() + " AND T.ExpenseTypeID<>" + ((long)SdlExpenseTypes.PreDefined.Voucher).ToString() + " AND X.IsAllocated = " + Utils.SQLBoolean(true) + " AND X.IsCancelled = " + Utils.SQLBoolean(false) + " AND X.Pastel_ExportID = I.Pastel_ExportID))";
                if (!pIsDetailedReport)
                {
                    // Grouping includes X.Amount and X.IsAllocated, so rows whose allocated
                    // amounts differ stay as separate lines.
                    lSqlCmd += " GROUP BY I.InvoiceID,I.DateCreated,I.IssueDate,I.Comments,I.AccountID,I.ReservationID,I.ContactID,I.Pastel_ExportID,G.GLAccount,G.GLAccountDescription,T.Tax1_TaxID";
                    if (!SdlCache.ActiveVenue.PostSummary)
                    {
                        lSqlCmd += ",T.UnitPrice,T.Tax1";
                    }
                    lSqlCmd += ",T.Tax1Perc,T.TaxTypeID,X.Amount,X.IsAllocated";
                }
                // The ordering is required. The loop below starts a new invoice whenever the ID
                // changes, so unordered rows would split one invoice into several objects.
                lSqlCmd += " ORDER BY I.InvoiceID";
                // -1 acts as "no invoice yet". The flush checks below treat only positive IDs as
                // real.
                int lInvNo = -1;
                // This query uses no @Date parameter, so none is added.
                reader = new SqlCommand(lSqlCmd, lConn) { CommandTimeout = 0 }.ExecuteReader();
                while (reader.Read())
                {
                    int lID = Utils.SQLGetId(reader, 0);
                    // When the invoice ID changes, the previous invoice is finished and a new
                    // header is built from the current row.
                    if (lInvNo != lID)
                    {
                        if (lInvNo > 0)
                        {
                            o["Lines"] = oLines;
                            pObjList.Add(o);
                        }
                        lInvNo = lID;
                        oLines = new JArray();
                        o = new JObject();
                        o["InvoiceID"] = lID.ToString();
                        o["DueDate"] = Utils.SQLGetDateTime(reader, 2);
                        o["Date"] = o["DueDate"];
                        o["Reference"] = trimName(o["InvoiceID"]?.ToString() + " / " + Utils.SQLGetString(reader, 3));
                        int lCustID = Utils.SQLGetId(reader, 4);
                        // The customer GUID sits at column 42 in detailed mode and 31 otherwise,
                        // because of the shifted trailing columns.
                        Guid lCustGuid = Utils.SQLGetGuid(reader, pIsDetailedReport ? 42 : 31);
                        String lDebtor = Utils.SQLGetString(reader, 7);
                        if (SdlCache.ActiveVenue.PostSummary && Utils.SQLGetId(reader, 8) > 0)
                        {
                            lCustID = SdlCache.ActiveVenue.PastelGuestControlID;
                            lCustGuid = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                        }
                        if (lCustID <= 0)
                        {
                            lCustID = SdlCache.ActiveVenue.PastelCashSaleID;
                        }
                        if (SdlCache.GuidIsNullOrEmpty(lCustGuid))
                        {
                            lCustGuid = SdlCache.ActiveVenue.PastelCashSaleGuid;
                        }
                        if (String.IsNullOrEmpty(lDebtor))
                        {
                            lDebtor = "Cash Sales";
                        }
                        o["CustomerId"] = lCustID;
                        o["CustomerGuid"] = lCustGuid;
                        int i = Utils.SQLGetId(reader, 5);
                        o["ID"] = i > 0 ? i : 0;
                        o["ResID"] = Utils.SQLGetId(reader, 6).ToString();
                        o["Debtor"] = lDebtor;
                        // Only this pass records ContactID on the invoice.
                        o["ContactID"] = Utils.SQLGetId(reader, 8).ToString();
                        o["AccID"] = Utils.SQLGetId(reader, 9).ToString();
                        o["Pastel_ExportID"] = Utils.SQLGetId(reader, 10).ToString();
                        o["AccountNumber"] = Utils.SQLGetString(reader, 11);
                        o["Inclusive"] = true;
                        InvDetail lDet = default(InvDetail);
                        lDet.InvoiceID = (int)o["InvoiceID"];
                        lDet.Pastel_ExportID = (int)o["Pastel_ExportID"];
                        lList.Add(lDet);
                        o["Lines"] = new JArray();
                    }
                    // Column 28 is the allocated flag. Allocated rows get quantity 1 and take
                    // their amounts from the invoice-transaction columns 21 to 23, not from the
                    // transaction's own prices.
                    Boolean lShowQty = reader.GetBoolean(28);
                    oAdd = new JObject();
                    oAdd["LineType"] = 1;
                    oAdd["Description"] = Utils.SQLGetString(reader, 12);
                    if (String.IsNullOrEmpty(oAdd["Description"].ToString()))
                    {
                        oAdd["Description"] = "Undefined";
                    }
                    if (lShowQty)
                    {
                        oAdd["Quantity"] = 1;
                    }
                    else if (pIsDetailedReport)
                    {
                        // Detailed quantity is read with GetInt16, so the column must come back as
                        // a smallint. A NULL becomes 0.
                        oAdd["Quantity"] = reader.IsDBNull(13) ? 0 : reader.GetInt16(13);
                    }
                    else
                    {
                        oAdd["Quantity"] = Utils.SQLGetId(reader, 13);
                    }
                    // The tax type is kept aside and combined with the tax percentage in
                    // getTaxTypeID.
                    int lTaxType = Utils.SQLGetId(reader, 14);
                    oAdd["SelectionId"] = Utils.SQLGetId(reader, 15);
                    oAdd["SelectionGuid"] = Utils.SQLGetGuid(reader, pIsDetailedReport ? 40 : 29);
                    if (lShowQty)
                    {
                        oAdd["UnitPriceInclusive"] = Utils.SQLGetDecimal(reader, 21);
                        oAdd["Total"] = oAdd["UnitPriceInclusive"];
                        oAdd["UnitPriceExclusive"] = Utils.SQLGetDecimal(reader, 22);
                        oAdd["Exclusive"] = oAdd["UnitPriceExclusive"];
                        oAdd["Tax"] = Utils.SQLGetDecimal(reader, 23);
                    }
                    else
                    {
                        oAdd["UnitPriceInclusive"] = Utils.SQLGetDecimal(reader, 16);
                        oAdd["Total"] = Utils.SQLGetDecimal(reader, 17);
                        oAdd["UnitPriceExclusive"] = Utils.SQLGetDecimal(reader, 18);
                        oAdd["Exclusive"] = Utils.SQLGetDecimal(reader, 19);
                        oAdd["Tax"] = Utils.SQLGetDecimal(reader, 20);
                    }
                    // A NULL percentage becomes 0. The divided form turns 15 into 0.15.
                    oAdd["TaxPercentageNonDivided"] = Convert.ToDouble(reader.IsDBNull(24) ? 0 : reader.GetDouble(24));
                    oAdd["TaxPercentage"] = Convert.ToDouble(oAdd["TaxPercentageNonDivided"]) / 100;
                    oAdd["TaxTypeId"] = getTaxTypeID(lTaxType, Convert.ToDouble(oAdd["TaxPercentageNonDivided"]));
                    oAdd["TaxTypeCode"] = Utils.SQLGetString(reader, pIsDetailedReport ? 41 : 30);
                    oAdd["Code"] = Utils.SQLGetString(reader, 25);
                    oAdd["IsCharge"] = true;
                    // The flag comes from column 26, so it is true for non-accommodation product
                    // types.
                    oAdd["pIsAccom"] = Convert.ToBoolean(Utils.SQLGetId(reader, 26));
                    oAdd["TaxID"] = Utils.SQLGetId(reader, 27);
                    // An empty GL account code is replaced with "Undefined".
                    if (String.IsNullOrEmpty(oAdd["Code"].ToString()))
                    {
                        oAdd["Code"] = "Undefined";
                    }
                    if (pIsDetailedReport)
                    {
                        // Allocated lines are stamped with the invoice-transaction creation date,
                        // and other lines with the transaction's creation date.
                        if (lShowQty)
                        {
                            oAdd["Created"] = Utils.SQLGetDateTime(reader, 29);
                        }
                        else
                        {
                            oAdd["Created"] = Utils.SQLGetDateTime(reader, 30);
                        }
                        oAdd["Effective"] = Utils.SQLGetDateTime(reader, 31);
                        oAdd["Comments"] = Utils.SQLGetString(reader, 32);
                        oAdd["ProductID"] = Utils.SQLGetId(reader, 33);
                        oAdd["AllocatedTo"] = Utils.SQLGetString(reader, 34);
                        oAdd["ExpenseTypeID"] = Utils.SQLGetId(reader, 35).ToString();
                        oAdd["PaymentTypeID"] = Utils.SQLGetId(reader, 36).ToString();
                        oAdd["TransactionID"] = Utils.SQLGetId(reader, 37).ToString();
                        oAdd["BankDate"] = Utils.SQLGetDateTime(reader, 38);
                        oAdd["LevyID"] = Utils.SQLGetId(reader, 39).ToString();
                    }
                    oLines.Add(oAdd);
                }
                // The last invoice has no following ID change to flush it, so it is added here.
                if (lInvNo > 0)
                {
                    o["Lines"] = oLines;
                    pObjList.Add(o);
                }
                reader.Close();
                // The connection is closed before the web calls.
                lConn.Close();
                // Posting happens only when requested, and never for the one accounting-system
                // enum value excluded here. Invoices with no lines are skipped. Opening-balance
                // invoices always have one line.
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Xero)
                {
                    foreach (JObject tax in pObjList)
                    {
                        if (((JArray)tax["Lines"]).Count > 0)
                        {
                            string url = "";
                            // fixSageQTYBug rewrites this same object, so pObjList also ends up
                            // holding the collapsed lines. On failure, url carries the error text
                            // back as pMessage.
                            if (!getWebResponse("TaxInvoice/Save", fixSageQTYBug(tax), ref url, pExportID, false))
                            {
                                pMessage = url;
                                return false;
                            }
                            else
                            {
                                // On success, url holds the response JSON. Its ID is linked to the
                                // invoice. The first failure stops the loop, and invoices already
                                // posted stay posted.
                                o = JObject.Parse(url);
                                if (!addLink((int)o["ID"], -1, (int)tax["InvoiceID"], -1, -1, -1, -1, "", "", -1, Guid.Empty, -1, ""))
                                {
                                    pMessage = "Could not map object";
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception E)
            {
                // Any exception is logged and returns false with pMessage still empty. pObjList
                // may be partly filled.
                Utils.WriteLog(E, Utils.LogType.Error);
                lConn.Close();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Rewrites every line to quantity 1, with the unit prices set to the line totals, so unit
        /// price times quantity still equals the total. For example, quantity 3 at 50 with total
        /// 150 becomes quantity 1 at 150. The lines are cloned, but the passed object's Lines array
        /// is replaced and that same object is returned.
        /// </summary>
        private static JObject fixSageQTYBug(JObject pObject)
        {
            JObject tObj;
            JArray lArr = new JArray();
            foreach (JObject lRow in pObject["Lines"])
            {
                // The JObject copy constructor clones the line, so the original line tokens are
                // not changed.
                tObj = new JObject(lRow);
                tObj["UnitPriceInclusive"] = tObj["Total"];
                // The unit exclusive price takes the exclusive line total, matching the inclusive
                // change above.
                tObj["UnitPriceExclusive"] = tObj["Exclusive"];
                tObj["Quantity"] = 1;
                lArr.Add(tObj);
            }
            pObject["Lines"] = lArr;
            return pObject;
        }
    }
}
