/*
 * Builds credit-note objects for export to the accounting system and can post them. A header query
 * reads each transaction of expense type 24 whose CreditNote_InvoiceID points at an invoice, and
 * produces one header JObject per row while collecting the invoice IDs. For each invoice, three
 * line queries run in turn: product or levy lines, unallocated expense lines, and allocated
 * expense lines whose tax is split out of the amount. Their lines are attached to the matching
 * header. All queries share one connection, and each reader is closed before the next command runs
 * on it. When posting is requested, each header with lines is sent to "CustomerReturn/Save" and
 * the returned ID is linked to the transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        public static bool CreditNotes(bool pDoPost, ref List<JObject> pObjList, ref List<JObject> pPayObjList, bool pIsDetailedReport, int pStartExportID, int pExportID, out string pMessage, int pAccountID = -1)
        {
            // Stores pDoPost in the class-level mIsPost before any query runs, so it is set even
            // when the method later fails.
            mIsPost = pDoPost;
            // pMessage starts empty and is only filled on a post or mapping failure. When an
            // exception is caught it stays empty, so the caller gets false with no message.
            pMessage = "";
            var jObj = new JObject();
            var jObjG = new JObject();
            // Both ref lists are replaced with new lists, so anything the caller passed in is
            // dropped. pPayObjList is never filled here and is returned empty.
            pObjList = new List<JObject>();
            pPayObjList = new List<JObject>();

            string SQL = "";
            var conn = SBase.Utils.newConnection();
            SqlDataReader SQLR;
            // Holds invoice IDs in the same order as the headers in pObjList. Index i in the line
            // loop relies on this to find the header for invList[i].
            var invList = new List<int>();

            try
            {
                // Header columns are 0 InvoiceID, 1 TransactionID, 2 date and 3 comments. Column 4
                // is the customer mapping ID: the account's mapping with a non-null
                // Pastel_InternalID, or else the reservation plus contact mapping. Column 5 is the
                // transaction's own mapping, 6 the reservation and 7 the account name, or else the
                // contact's first and last name. Columns 8 and 9 are the contact and account, 10
                // the account number, 11 the customer GUID with the same fallback as column 4, and
                // 12 the transaction's GUID.
                SQL = "SELECT " +
                    "SdInvoices.InvoiceID," +
                    "TransactionID," +
                    "SdTransactions.DateCreated," +
                    "SdInvoices.Comments," +
                    "isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=SdInvoices.AccountID), (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SdInvoices.ReservationID and SdlPastelMappings.contactid=SdInvoices.contactid))," +
                    "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID)," +
                    "SdTransactions.ReservationID," +
                    "ISNULL((SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdInvoices.AccountID),(SELECT (ISNULL(FirstName,'') + ' ' + ISNULL(LastName, '')) FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SdInvoices.ContactID))," +
                    "SdInvoices.ContactID," +
                    "SdInvoices.AccountID," +
                    "(SELECT AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdInvoices.AccountID)," +
                    "isnull((SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=SdInvoices.AccountID), (SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID=SdInvoices.ReservationID and SdlPastelMappings.contactid=SdInvoices.contactid))," +
                    "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.TransactionID=SdTransactions.TransactionID) " +
                    "FROM SdTransactions INNER JOIN SdInvoices ON SdTransactions.CreditNote_InvoiceID=SdInvoices.InvoiceID " +
                    "WHERE SdTransactions.ExpenseTypeID=" + 24 + (pAccountID > 0 ? " AND SdInvoices.AccountID=" + pAccountID : "") +
                    " AND " + getIDString("SdTransactions", pStartExportID, pExportID);

                // Appends the extra filter built by exludeUploaded from the two transaction ID
                // column names. The header query is then complete before the connection opens.
                SQL += exludeUploaded("TransactionID", "SdTransactions.TransactionID");
                conn.Open();
                // CommandTimeout 0 lets the query run without a time limit.
                SQLR = new SqlCommand(SQL, conn) { CommandTimeout = 0 }.ExecuteReader();
                while (SQLR.Read())
                {
                    jObjG = new JObject();
                    jObjG["InvoiceID"] = SBase.Utils.SQLGetId(SQLR, 0).ToString();
                    jObjG["TransactionID"] = SBase.Utils.SQLGetId(SQLR, 1);
                    jObjG["Date"] = SBase.Utils.SQLGetDateTime(SQLR, 2);
                    // A credit note's due date is set to its creation date.
                    jObjG["DueDate"] = jObjG["Date"];
                    // Builds the reference as "invoiceID / invoice comments" and passes it through
                    // trimName. For example, invoice 512 with comment "Overcharge" gives "512 /
                    // Overcharge" before trimming.
                    jObjG["Reference"] = trimName(jObjG["InvoiceID"]?.ToString() + " / " + SBase.Utils.SQLGetString(SQLR, 3));
                    var iCustomerControlID = SBase.Utils.SQLGetId(SQLR, 4);
                    var iCustomerControlGuid = SBase.Utils.SQLGetGuid(SQLR, 11);

                    // With summary posting on and a contact present (column 8 greater than zero),
                    // the venue's guest control ID and debtor control GUID replace the mapped
                    // customer. This happens even when a mapping exists.
                    if (SdlCache.ActiveVenue.PostSummary && SBase.Utils.SQLGetId(SQLR, 8) > 0)
                    {
                        iCustomerControlID = SdlCache.ActiveVenue.PastelGuestControlID;
                        iCustomerControlGuid = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                    }

                    // If no customer ID has been found by now, the venue's cash-sale customer is
                    // used. For example, no mapping and no contact leaves 0, which becomes
                    // PastelCashSaleID.
                    if (iCustomerControlID <= 0)
                    {
                        iCustomerControlID = SdlCache.ActiveVenue.PastelCashSaleID;
                    }
                    // The GUID falls back independently of the ID. The pair can therefore mix a
                    // mapped ID with the cash-sale GUID, or the other way round.
                    if (SdlCache.GuidIsNullOrEmpty(iCustomerControlGuid))
                    {
                        iCustomerControlGuid = SdlCache.ActiveVenue.PastelCashSaleGuid;
                    }

                    jObjG["CustomerId"] = iCustomerControlID;
                    jObjG["CustomerGuid"] = iCustomerControlGuid;

                    var iResAccID = SBase.Utils.SQLGetId(SQLR, 5);
                    // A missing or non-positive transaction mapping is stored as 0 rather than a
                    // negative value.
                    jObjG["ID"] = iResAccID > 0 ? iResAccID : 0;
                    jObjG["ResID"] = SBase.Utils.SQLGetId(SQLR, 6).ToString();
                    jObjG["Debtor"] = SBase.Utils.SQLGetString(SQLR, 7);
                    jObjG["ContactID"] = SBase.Utils.SQLGetId(SQLR, 8).ToString();
                    jObjG["AccID"] = SBase.Utils.SQLGetId(SQLR, 9).ToString();
                    jObjG["AccountNumber"] = SBase.Utils.SQLGetString(SQLR, 10);

                    jObjG["InternalGuid"] = SBase.Utils.SQLGetGuid(SQLR, 12);
                    // Marks amounts as tax-inclusive. Each line carries both inclusive and
                    // exclusive values.
                    jObjG["Inclusive"] = true;
                    // InvoiceID was stored as a string token; the explicit int conversion turns it
                    // back into a number for the line queries.
                    invList.Add((int)jObjG["InvoiceID"]);

                    // Starts with an empty line array, which the per-invoice loop below replaces.
                    jObjG["Lines"] = new JArray();
                    pObjList.Add(jObjG);
                }

                // The header reader must be closed before the line queries reuse the same
                // connection.
                SQLR.Close();

                for (var i = 0; i < invList.Count; i++)
                {
                    JArray tmpLines = new JArray();

                    // First line query: product and levy transactions on invoice invList[i] that
                    // are not cancelled. Detailed reports return one row per transaction.
                    // Otherwise quantities are summed per group.
                    SQL = "SELECT GLAccountDescription," +
                        (pIsDetailedReport ? "Quantity" : "SUM(Quantity)") +
                        ",TaxTypeID,(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=SdlGLCodes.GLAccount)";
                    // In summary mode prices are derived from amounts. For example, amounts 100
                    // and 200 with quantities 1 and 2 give a unit inclusive price of 300/3 = 100
                    // and a total of 300. The unit exclusive price is (300 minus summed Tax1)
                    // divided by 3, and the exclusive total is 300 minus summed Tax1. These sums
                    // divide by sum(Quantity), so a group whose quantities total zero makes SQL
                    // Server raise a divide-by-zero error, which the catch turns into false.
                    if (!pIsDetailedReport && SdlCache.ActiveVenue.PostSummary)
                    {
                        SQL += ",(sum(Amount)" +
                               "/sum(Quantity))" +
                               ",sum(Amount)" +
                               ",((sum(Amount)" +
                               "-sum(Tax1))/sum(Quantity))" +
                               ",(sum(Amount)-sum(Tax1))" +
                               ",sum(Tax1)";
                    }
                    else
                    {
                        // Outside summary mode the stored UnitPrice is used. The total is
                        // UnitPrice times Quantity, summed when not detailed. The exclusive unit
                        // price is UnitPrice minus Tax1.
                        SQL +=
                            ",UnitPrice" +
                            "," + (pIsDetailedReport ? "(UnitPrice*Quantity)" : "sum(UnitPrice*Quantity)") +
                            ",(UnitPrice-Tax1)," +
                            (pIsDetailedReport ? "((UnitPrice*Quantity)-Tax1),Tax1" : "(sum(UnitPrice*Quantity)-sum(Tax1)),sum(Tax1)");
                    }
                    // Adds the tax percentage, GL account, an accommodation flag and the tax ID.
                    // The flag is 1 when the GL code's product has a product type whose
                    // ProductTypeType is 0, otherwise 0. Detailed reports also add dates,
                    // comments, product, the account or contact name, expense type and levy. The
                    // join matches GL codes by either product or levy.
                    SQL +=
                        ",Tax1Perc,GLAccount" +
                        ",ISNULL(CASE WHEN ISNULL((SELECT TOP 1 G.ProductID FROM SdlGLCodes G WHERE G.GLAccount=SdlGLCodes.GLAccount), -1) IN (SELECT SdlProducts.ProductID FROM SdlProducts WHERE SdlProducts.ProductTypeID IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + 0 + ")) THEN 1 ELSE 0 END, 0)" +
                        ",Tax1_TaxID" +
                        (pIsDetailedReport ? ",DateCreated,DateEffective,Comments,SdTransactions.ProductID,ISNULL((SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdTransactions.AccountID), (SELECT ISNULL(FirstName, '') + ' ' + ISNULL(LastName, '') FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdTransactions.ContactID)),SdTransactions.ExpenseTypeID,SdTransactions.LevyID" : "") +
                        " FROM SdTransactions LEFT OUTER JOIN SdlGLCodes ON SdTransactions.ProductID=SdlGLCodes.ProductID OR SdTransactions.LevyID=SdlGLCodes.LevyID " +
                        "WHERE (SdTransactions.ProductID IS NOT NULL OR SdTransactions.LevyID IS NOT NULL) " +
                        "AND SdTransactions.Cancel_TransactionID IS NULL " +
                        "AND SdTransactions.TransactionID IN " +
                        "(SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.InvoiceID=" + invList[i] +
                        " AND SxInvoiceTransaction.IsCancelled = " + SBase.Utils.SQLBoolean(false) + ")";
                    // The grouping must list every non-aggregated column in the select. Outside
                    // summary mode UnitPrice and Tax1 are grouped too, so lines with different
                    // prices stay as separate rows.
                    if (!pIsDetailedReport)
                    {
                        SQL += " GROUP BY SdlGLCodes.GLAccount,SdlGLCodes.GLAccountDescription,Tax1_TaxID";
                        if (!SdlCache.ActiveVenue.PostSummary)
                        {
                            SQL += ",SdTransactions.UnitPrice,SdTransactions.Tax1";
                        }
                        SQL += ",SdTransactions.Tax1Perc,SdTransactions.TaxTypeID";
                    }
                    SQLR = new System.Data.SqlClient.SqlCommand(SQL, conn)
                    { CommandTimeout = 0 }.ExecuteReader();

                    while (SQLR.Read())
                    {
                        jObj = new JObject();
                        jObj["LineType"] = 1;
                        jObj["Description"] = SBase.Utils.SQLGetString(SQLR, 0);
                        // An empty or null GL description becomes "Undefined", so every line has a
                        // description.
                        if (string.IsNullOrEmpty(jObj["Description"].ToString()))
                        {
                            jObj["Description"] = "Undefined";
                        }
                        if (pIsDetailedReport)
                        {
                            // Detailed quantity is read as a 16-bit value, with NULL read as 0.
                            // Summed quantities go through SQLGetId instead.
                            jObj["Quantity"] = SQLR.IsDBNull(1) ? 0 : SQLR.GetInt16(1);
                        }
                        else
                        {
                            jObj["Quantity"] = SBase.Utils.SQLGetId(SQLR, 1);
                        }


                        var iTaxType = SBase.Utils.SQLGetId(SQLR, 2);
                        jObj["SelectionId"] = SBase.Utils.SQLGetId(SQLR, 3);
                        jObj["UnitPriceInclusive"] = SBase.Utils.SQLGetDecimal(SQLR, 4);
                        jObj["Total"] = SBase.Utils.SQLGetDecimal(SQLR, 5);
                        jObj["UnitPriceExclusive"] = SBase.Utils.SQLGetDecimal(SQLR, 6);
                        jObj["Exclusive"] = SBase.Utils.SQLGetDecimal(SQLR, 7);
                        jObj["Tax"] = SBase.Utils.SQLGetDecimal(SQLR, 8);
                        // Tax1Perc is read as a double, with NULL read as 0. TaxPercentage is that
                        // value divided by 100, so 15 becomes 0.15.
                        jObj["TaxPercentageNonDivided"] = Convert.ToDouble(SQLR.IsDBNull(9) ? 0 : SQLR.GetDouble(9));
                        jObj["TaxPercentage"] = Convert.ToDouble(jObj["TaxPercentageNonDivided"]) / 100;
                        // The tax type is resolved by getTaxTypeID from the row's TaxTypeID and
                        // the undivided percentage.
                        jObj["TaxTypeId"] = getTaxTypeID(iTaxType, Convert.ToDouble(jObj["TaxPercentageNonDivided"]));
                        jObj["Code"] = SBase.Utils.SQLGetString(SQLR, 10);
                        jObj["IsCharge"] = true;
                        // The SQL flag of 1 or 0 becomes a boolean. Only product and levy lines
                        // can be true; both expense queries set false.
                        jObj["pIsAccom"] = Convert.ToBoolean(SBase.Utils.SQLGetId(SQLR, 11));
                        jObj["TaxID"] = SBase.Utils.SQLGetId(SQLR, 12);
                        if (string.IsNullOrEmpty(jObj["Code"].ToString()))
                        {
                            jObj["Code"] = "Undefined";
                        }
                        if (pIsDetailedReport)
                        {
                            // Detail columns start at index 13 here because this query has the
                            // extra accommodation column at 11.
                            jObj["Created"] = SBase.Utils.SQLGetDateTime(SQLR, 13);
                            jObj["Effective"] = SBase.Utils.SQLGetDateTime(SQLR, 14);
                            jObj["Comments"] = SBase.Utils.SQLGetString(SQLR, 15);
                            jObj["ProductID"] = SBase.Utils.SQLGetId(SQLR, 16);
                            jObj["Debtor"] = SBase.Utils.SQLGetString(SQLR, 17);
                            jObj["ExpenseTypeID"] = SBase.Utils.SQLGetId(SQLR, 18);
                            jObj["LevyID"] = SBase.Utils.SQLGetId(SQLR, 19);
                        }
                        tmpLines.Add(jObj);
                    }

                    // Closed before the expense query reuses the connection.
                    SQLR.Close();

                    // Second line query: expense-type transactions on the invoice that are neither
                    // allocated nor cancelled. It keeps types with ShowRefund false and excludes
                    // expense types 24, 17, 18, 19 and 6. GL codes are joined by expense type, and
                    // the price and grouping rules match the first query.
                    SQL = "SELECT GLAccountDescription," +
                          (pIsDetailedReport ? "Quantity" : "SUM(Quantity)") +
                          ",TaxTypeID,(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=SdlGLCodes.GLAccount)";
                    if (!pIsDetailedReport && SdlCache.ActiveVenue.PostSummary)
                    {
                        SQL +=
                            ",(sum(Amount)" +
                            "/sum(Quantity))" +
                            ",sum(Amount)" +
                            ",((sum(Amount)" +
                            "-sum(Tax1))/sum(Quantity))" +
                            ",(sum(Amount)-sum(Tax1))" +
                            ",sum(Tax1)";
                    }
                    else
                    {
                        SQL += ",UnitPrice" +
                               "," + (pIsDetailedReport ? "(UnitPrice*Quantity)" : "sum(UnitPrice*Quantity)") +
                               ",(UnitPrice-Tax1)," +
                               (pIsDetailedReport ? "((UnitPrice*Quantity)-Tax1),Tax1" : "(sum(UnitPrice*Quantity)-sum(Tax1)),sum(Tax1)");
                    }
                    // This column list has no accommodation flag, so TaxID is column 11 and the
                    // detail columns start at 12. The name column is stored as "AllocatedTo"
                    // rather than "Debtor".
                    SQL +=
                        ",Tax1Perc,GLAccount,Tax1_TaxID" +
                        (pIsDetailedReport ? ",DateCreated,DateEffective,Comments,SdTransactions.ProductID,ISNULL((SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdTransactions.AccountID), (SELECT ISNULL(FirstName, '') + ' ' + ISNULL(LastName, '') FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdTransactions.ContactID)),SdTransactions.ExpenseTypeID" : "") +
                        " FROM SdTransactions LEFT OUTER JOIN SdlGLCodes ON SdTransactions.ExpenseTypeID=SdlGLCodes.ExpenseTypeID " +
                        "WHERE (SdTransactions.ExpenseTypeID IS NOT NULL) " +
                        "AND SdTransactions.Cancel_TransactionID IS NULL " +
                        "AND SdTransactions.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + SBase.Utils.SQLBoolean(false) + ") " +
                        "AND SdTransactions.ExpenseTypeID<>" + 24 + " AND SdTransactions.ExpenseTypeID<>" + 17 + " " +
                        "AND SdTransactions.ExpenseTypeID<>" + 18 + " AND SdTransactions.ExpenseTypeID<>" + 19 + " AND SdTransactions.ExpenseTypeID<>" + 6 +
                        " AND SdTransactions.TransactionID IN " +
                        "(SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.InvoiceID=" + invList[i] +
                        " AND SxInvoiceTransaction.IsAllocated=" + SBase.Utils.SQLBoolean(false) +
                        " AND SxInvoiceTransaction.IsCancelled = " + SBase.Utils.SQLBoolean(false) + ")";
                    if (!pIsDetailedReport)
                    {
                        SQL += " GROUP BY SdlGLCodes.GLAccount,SdlGLCodes.GLAccountDescription,Tax1_TaxID";
                        if (!SdlCache.ActiveVenue.PostSummary)
                        {
                            SQL += ",SdTransactions.UnitPrice,SdTransactions.Tax1";
                        }
                        SQL += ",SdTransactions.Tax1Perc,SdTransactions.TaxTypeID";
                    }

                    SQLR = new System.Data.SqlClient.SqlCommand(SQL, conn)
                    { CommandTimeout = 0 }.ExecuteReader();

                    while (SQLR.Read())
                    {
                        jObj = new JObject();
                        jObj["LineType"] = 1;
                        jObj["Description"] = SBase.Utils.SQLGetString(SQLR, 0);
                        if (string.IsNullOrEmpty(jObj["Description"].ToString()))
                        {
                            jObj["Description"] = "Undefined";
                        }
                        if (pIsDetailedReport)
                        {
                            jObj["Quantity"] = SQLR.IsDBNull(1) ? 0 : SQLR.GetInt16(1);
                        }
                        else
                        {
                            jObj["Quantity"] = SBase.Utils.SQLGetId(SQLR, 1);
                        }
                        var iTaxType = SBase.Utils.SQLGetId(SQLR, 2);
                        jObj["SelectionId"] = SBase.Utils.SQLGetId(SQLR, 3);
                        jObj["UnitPriceInclusive"] = SBase.Utils.SQLGetDecimal(SQLR, 4);
                        jObj["Total"] = SBase.Utils.SQLGetDecimal(SQLR, 5);
                        jObj["UnitPriceExclusive"] = SBase.Utils.SQLGetDecimal(SQLR, 6);
                        jObj["Exclusive"] = SBase.Utils.SQLGetDecimal(SQLR, 7);
                        jObj["Tax"] = SBase.Utils.SQLGetDecimal(SQLR, 8);
                        jObj["TaxPercentageNonDivided"] = Convert.ToDouble(SQLR.IsDBNull(9) ? 0 : SQLR.GetDouble(9));
                        jObj["TaxPercentage"] = Convert.ToDouble(jObj["TaxPercentageNonDivided"]) / 100;
                        jObj["TaxTypeId"] = getTaxTypeID(iTaxType, Convert.ToDouble(jObj["TaxPercentageNonDivided"]));
                        jObj["Code"] = SBase.Utils.SQLGetString(SQLR, 10);
                        jObj["IsCharge"] = true;
                        // Expense lines never count as accommodation.
                        jObj["pIsAccom"] = false;
                        jObj["TaxID"] = SBase.Utils.SQLGetId(SQLR, 11);
                        if (string.IsNullOrEmpty(jObj["Code"].ToString()))
                        {
                            jObj["Code"] = "Undefined";
                        }
                        if (pIsDetailedReport)
                        {
                            jObj["Created"] = SBase.Utils.SQLGetDateTime(SQLR, 12);
                            jObj["Effective"] = SBase.Utils.SQLGetDateTime(SQLR, 13);
                            jObj["Comments"] = SBase.Utils.SQLGetString(SQLR, 14);
                            jObj["ProductID"] = SBase.Utils.SQLGetId(SQLR, 15);
                            jObj["AllocatedTo"] = SBase.Utils.SQLGetString(SQLR, 16);
                            jObj["ExpenseTypeID"] = SBase.Utils.SQLGetId(SQLR, 17);
                        }
                        tmpLines.Add(jObj);
                    }
                    // Closed before the allocated-expense query runs.
                    SQLR.Close();

                    // Third line query: allocated expense rows on the invoice, one line per
                    // SxInvoiceTransaction row using that row's Amount. The invoice, allocated and
                    // not-cancelled conditions appear both in the subquery and on the joined row,
                    // so only this invoice's allocation rows are read. Tax is taken out of the
                    // inclusive amount as Amount × p/(100+p). For example, Amount 115 at 15% gives
                    // tax 15 and exclusive 100. The detail columns are always selected but only
                    // copied when pIsDetailedReport is set.
                    SQL = "SELECT GLAccountDescription" +
                          ",TaxTypeID,(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=SdlGLCodes.GLAccount)"
                          +
                          ",SxInvoiceTransaction.Amount" +
                          ",(SxInvoiceTransaction.Amount-(SxInvoiceTransaction.Amount*(cast(Tax1Perc as decimal(12,2))/(100+cast(Tax1Perc as decimal(12,2)))))),(SxInvoiceTransaction.Amount*(cast(Tax1Perc as decimal(12,2))/(100+cast(Tax1Perc as decimal(12,2)))))" +
                           ",Tax1Perc,GLAccount" +
                           ",Tax1_TaxID" +
                           ",SxInvoiceTransaction.DateCreated,DateEffective,Comments,SdTransactions.ProductID,ISNULL((SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdTransactions.AccountID), (SELECT ISNULL(FirstName, '') + ' ' + ISNULL(LastName, '') FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdTransactions.ContactID)),SdTransactions.ExpenseTypeID" +
                           " FROM SxInvoiceTransaction INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID LEFT OUTER JOIN SdlGLCodes ON SdTransactions.ExpenseTypeID=SdlGLCodes.ExpenseTypeID " +
                           "WHERE (SdTransactions.ExpenseTypeID IS NOT NULL) " +
                           "AND SdTransactions.Cancel_TransactionID IS NULL " +
                           "AND SdTransactions.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + SBase.Utils.SQLBoolean(false) + ") " +
                           "AND SdTransactions.ExpenseTypeID<>" + 24 + " AND SdTransactions.ExpenseTypeID<>" + 17 + " " +
                           "AND SdTransactions.ExpenseTypeID<>" + 18 + " AND SdTransactions.ExpenseTypeID<>" + 19 + " AND SdTransactions.ExpenseTypeID<>" + 6 +
                           " AND SdTransactions.TransactionID IN " +
                           "(SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.InvoiceID=" + invList[i] +
                           " AND SxInvoiceTransaction.IsAllocated=" + SBase.Utils.SQLBoolean(true) + "  AND SxInvoiceTransaction.IsCancelled = " + SBase.Utils.SQLBoolean(false) + ")" +
                           " AND SxInvoiceTransaction.InvoiceID=" + invList[i] + " AND SxInvoiceTransaction.IsAllocated=" + SBase.Utils.SQLBoolean(true) + " AND SxInvoiceTransaction.IsCancelled = " + SBase.Utils.SQLBoolean(false);

                    SQLR = new System.Data.SqlClient.SqlCommand(SQL, conn)
                    { CommandTimeout = 0 }.ExecuteReader();

                    while (SQLR.Read())
                    {
                        jObj = new JObject();
                        jObj["LineType"] = 1;
                        jObj["Description"] = SBase.Utils.SQLGetString(SQLR, 0);
                        if (string.IsNullOrEmpty(jObj["Description"].ToString()))
                        {
                            jObj["Description"] = "Undefined";
                        }
                        // Each allocation is posted as a single unit. Total equals the inclusive
                        // amount and Exclusive equals the exclusive amount.
                        jObj["Quantity"] = 1;
                        var iTaxType = SBase.Utils.SQLGetId(SQLR, 1);
                        jObj["SelectionId"] = SBase.Utils.SQLGetId(SQLR, 2);
                        jObj["UnitPriceInclusive"] = SBase.Utils.SQLGetDecimal(SQLR, 3);
                        jObj["Total"] = jObj["UnitPriceInclusive"];
                        jObj["UnitPriceExclusive"] = SBase.Utils.SQLGetDecimal(SQLR, 4);
                        jObj["Exclusive"] = jObj["UnitPriceExclusive"];

                        jObj["Tax"] = SBase.Utils.SQLGetDecimal(SQLR, 5);
                        jObj["TaxPercentageNonDivided"] = Convert.ToDouble(SQLR.IsDBNull(6) ? 0 : SQLR.GetDouble(6));
                        jObj["TaxPercentage"] = Convert.ToDouble(jObj["TaxPercentageNonDivided"]) / 100;
                        jObj["TaxTypeId"] = getTaxTypeID(iTaxType, Convert.ToDouble(jObj["TaxPercentageNonDivided"]));
                        jObj["Code"] = SBase.Utils.SQLGetString(SQLR, 7);
                        jObj["IsCharge"] = true;
                        jObj["pIsAccom"] = false;
                        jObj["TaxID"] = SBase.Utils.SQLGetId(SQLR, 8);
                        if (string.IsNullOrEmpty(jObj["Code"].ToString()))
                        {
                            jObj["Code"] = "Undefined";
                        }
                        if (pIsDetailedReport)
                        {
                            jObj["Created"] = SBase.Utils.SQLGetDateTime(SQLR, 9);
                            jObj["Effective"] = SBase.Utils.SQLGetDateTime(SQLR, 10);
                            jObj["Comments"] = SBase.Utils.SQLGetString(SQLR, 11);
                            jObj["ProductID"] = SBase.Utils.SQLGetId(SQLR, 12);
                            jObj["AllocatedTo"] = SBase.Utils.SQLGetString(SQLR, 13);
                            jObj["ExpenseTypeID"] = SBase.Utils.SQLGetId(SQLR, 14);
                        }
                        tmpLines.Add(jObj);
                    }

                    SQLR.Close();
                    // Lines from all three queries, in query order, replace the header's empty
                    // array. The header is found by the shared index i.
                    pObjList[i]["Lines"] = tmpLines;
                }

                // Reached only after every reader has been closed, so the connection is no longer
                // needed before posting.
                conn.Close();

                // Posting happens only when requested and the venue's accounting system is not
                // Xero. Otherwise the objects are only returned to the caller.
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Xero)
                {
                    foreach (var obj in pObjList)
                    {
                        // Headers with no lines are skipped and neither posted nor linked.
                        if (((JArray)obj["Lines"]).Count > 0)
                        {
                            var tmpWebResponse = "";
                            // The object passes through fixSageQTYBug before it is sent. The first
                            // failed call stops the loop and returns the response text as
                            // pMessage. Notes posted earlier in the loop stay posted.
                            if (!getWebResponse("CustomerReturn/Save", fixSageQTYBug(obj), ref tmpWebResponse, pExportID, false))
                            {
                                pMessage = tmpWebResponse;
                                return false;
                            }
                            // The response is parsed and its "ID" is linked to the header's
                            // TransactionID through addLink. The other arguments are left at -1,
                            // empty string or Guid.Empty.
                            jObjG = JObject.Parse(tmpWebResponse);
                            if (!addLink((int)jObjG["ID"], -1, -1, -1, -1, -1, (int)obj["TransactionID"], "", "", -1, Guid.Empty, -1, ""))
                            {
                                // A failed link also stops the loop, even though the note itself
                                // was already saved.
                                pMessage = "Could not map object";
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception during the queries or posting is logged and the connection closed.
                // The method then returns false with whatever lists were built so far.
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.Exception);
                conn.Close();
                return false;
            }
            // True means the queries finished and, when posting, every note with lines was saved
            // and linked.
            return true;
        }
    }
}
