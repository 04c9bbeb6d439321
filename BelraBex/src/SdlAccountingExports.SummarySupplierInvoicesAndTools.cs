/*
 * Builds supplier invoices from goods-received records for one export period and posts them to the
 * accounting service, and also provides tools that reset export state, save venue settings and
 * stamp posting dates. SupplierInvoicesNew first makes sure unmapped GL accounts on received lines
 * get mappings through Products. It then sums the received lines per order number, GL account and
 * tax rate, and reads the matching headers. It joins each header to its sums to build one JSON
 * invoice, with one line per group. Unless the venue's AccountingSystem is SageOneAccounting, it
 * saves each invoice through getWebResponse and links the returned ID to the order number with
 * addLink. The tools clear the Pastel_ExportID markers and SdlPastelMappings rows that the export
 * relies on, either all of them (ClearMBO) or those of the latest export (ClearLastExport). They
 * also persist the cached venue's settings and stamp DateExported on the period that was exported.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SBase;
using static BelraBex.Structs;
using static BelraBex.Enums;

namespace BelraBex {
    public partial class SdlAccountingExports {
        #region Pastel

        #region Import
        /// <summary>
        /// Fills pObjList with one JObject per goods-received header in the period and returns
        /// true, or returns false with pMessage set. The three SQL statements share the same period
        /// filter, chosen by pData.ReportAccountingType, so lines and headers come from the same
        /// set of orders. A ReportAccountingType other than CloseAndPost, DayEnd or MonthEnd adds
        /// no period condition at all. pObjList is replaced with a new list unless the method
        /// returns at the first check, in which case the caller's list is left as passed in.
        /// </summary>
        public static bool SupplierInvoicesNew(AccountingPostData pData, ref List<JObject> pObjList, out string pMessage) {
            pMessage = "";
            // Venues set to exclude supplier GRVs report success with no invoices, and neither the
            // database nor the service is touched.
            if (SdlCache.ActiveVenue.PastelExludeSuppliersGRVs) return true;
            JObject jo = new JObject();
            JObject jo2 = new JObject();
            pObjList = new List<JObject>();
            string sql = "";
            try {
                // This fragment starts at the join and is handed to Utils.CountRows with the
                // detail table name. It counts received lines whose product's GL account has no
                // row in SdlPastelMappings. Lines with no GL code match carry a NULL GLAccount,
                // which NOT IN never matches, so they are not counted.
                sql = " LEFT OUTER JOIN SdlGLCodes ON SdlGLCodes.Purchase_ProductID = SdlGoodsReceivedDetail.ProductID " +
                      "INNER JOIN SdlGoodsReceivedHeader ON SdlGoodsReceivedHeader.OrderNumber = SdlGoodsReceivedDetail.OrderNumber " +
                      "WHERE SdlGLCodes.GLAccount NOT IN " +
                      "(SELECT GLAccount FROM SdlPastelMappings) AND SdlGoodsReceivedHeader.OrderNumber IS NOT NULL";
                // For DayEnd, the window runs from the previous recon's date (the highest
                // SalesReconID below ExportID) to this recon's date, excluding the start and
                // including the end. For example, with ExportID 7, previous recon 6 dated D6 and
                // recon 7 dated D7, headers received with D6 < DateTimeReceived <= D7 qualify.
                // When no earlier recon exists, only the upper bound applies. MonthEnd works the
                // same way with SdlMonthEnds, and CloseAndPost takes only headers already tagged
                // with this export ID.
                switch (pData.ReportAccountingType) {
                    case ReportAccountingType.CloseAndPost:
                        sql += " AND SdlGoodsReceivedHeader.Pastel_ExportID = " + pData.ExportID.ToString();
                        break;
                    case ReportAccountingType.DayEnd:
                        sql += " AND (((SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + pData.ExportID.ToString() +
                               " ORDER BY SalesReconID DESC) IS NULL) OR " +
                               "(SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + pData.ExportID.ToString() +
                               " ORDER BY SalesReconID DESC)))";
                        sql += " AND SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT SalesReconDate FROM SdSalesRecon WHERE SalesReconID = " + pData.ExportID.ToString() + ")";
                        break;
                    case ReportAccountingType.MonthEnd:
                        sql += " AND (((SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + pData.ExportID.ToString() +
                               " ORDER BY MonthEndID DESC) IS NULL) OR " +
                               "(SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + pData.ExportID.ToString() +
                               " ORDER BY MonthEndID DESC)))";
                        sql += " AND SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT MonthEndDate FROM SdlMonthEnds WHERE MonthEndID = " + pData.ExportID.ToString() + ")";
                        break;
                }
                // The count serves only to decide whether products must be mapped before the line
                // query runs, so that the mapping subqueries below can find an entry for each GL
                // account.
                int iTotalRows = Utils.CountRows("SdlGoodsReceivedDetail", sql);
                if (iTotalRows > 0) {
                    JArray ja = new JArray();
                    // If mapping fails, the method stops before anything is read or posted, and
                    // pObjList stays empty.
                    if (!Products(ref ja, true)) {
                        pMessage = "Could not map GRV products";
                        return false;
                    }
                }
                // Holds one SupplierItem per group of order number, GL account, GL description and
                // tax rate. The header loop later picks items out of it by order number.
                List<SupplierItem> slSuppliers = new List<SupplierItem>();
                using (SqlConnection cn = Utils.newConnection()) {
                    cn.Open();
                    // Column 3 is the exclusive amount: unit price times (received minus
                    // returned), plus Discount, with NULLs taken as 0. For example, price 10, 5
                    // received, 1 returned and discount -2 give 10*4 + (-2) = 38. Columns 4 and 5
                    // are the mapping Guid and ID for the GL account. Columns 6 and 7 are the
                    // mapping ID and code of the venue's PastelSupplierTaxID.
                    sql = "SELECT SdlGoodsReceivedDetail.OrderNumber," +
                              "SdlGLCodes.GLAccount, " +
                          "SdlGoodsReceivedDetail.TaxPerc, " +
                          "SUM((ISNULL(SdlGoodsReceivedDetail.UnitPrice,0) * (ISNULL(SdlGoodsReceivedDetail.NumUnitsReceived,0) - ISNULL(SdlGoodsReceivedDetail.NumUnitsReturned,0))) + ISNULL(SdlGoodsReceivedDetail.Discount,0)) ,  " +
                          "(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=SdlGLCodes.GLAccount), " +
                          "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=SdlGLCodes.GLAccount), " +
                          "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=" + SdlCache.ActiveVenue.PastelSupplierTaxID.ToString() + "), " +
                          "(SELECT TOP 1 SdlPastelMappings.InternalCode FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=" + SdlCache.ActiveVenue.PastelSupplierTaxID.ToString() + "), " +
                          "SdlGLCodes.GLAccountDescription " +
                          "FROM SdlGoodsReceivedDetail LEFT OUTER JOIN SdlGLCodes ON SdlGLCodes.Purchase_ProductID = SdlGoodsReceivedDetail.ProductID " +
                          "INNER JOIN SdlGoodsReceivedHeader ON SdlGoodsReceivedHeader.OrderNumber = SdlGoodsReceivedDetail.OrderNumber WHERE SdlGoodsReceivedDetail.OrderNumber IS NOT NULL";
                    switch (pData.ReportAccountingType) {
                        case ReportAccountingType.CloseAndPost:
                            sql += " AND SdlGoodsReceivedHeader.Pastel_ExportID = " + pData.ExportID.ToString();
                            break;
                        case ReportAccountingType.DayEnd:
                            sql += " AND (((SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + pData.ExportID.ToString() +
                                   " ORDER BY SalesReconID DESC) IS NULL) OR " +
                                   "(SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + pData.ExportID.ToString() +
                                   " ORDER BY SalesReconID DESC)))";
                            sql += " AND SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT SalesReconDate FROM SdSalesRecon WHERE SalesReconID = " + pData.ExportID.ToString() + ")";
                            break;
                        case ReportAccountingType.MonthEnd:
                            sql += " AND (((SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + pData.ExportID.ToString() +
                                   " ORDER BY MonthEndID DESC) IS NULL) OR " +
                                   "(SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + pData.ExportID.ToString() +
                                   " ORDER BY MonthEndID DESC)))";
                            sql += " AND SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT MonthEndDate FROM SdlMonthEnds WHERE MonthEndID = " + pData.ExportID.ToString() + ")";
                            break;
                    }
                    // Lines with different tax percentages on the same order and GL account stay
                    // separate groups, so each becomes its own invoice line with its own tax.
                    sql += " GROUP BY SdlGoodsReceivedDetail.OrderNumber, SdlGLCodes.GLAccount, SdlGLCodes.GLAccountDescription, SdlGoodsReceivedDetail.TaxPerc";
                    // A CommandTimeout of 0 lets the query run with no time limit.
                    using (SqlCommand cm = new SqlCommand(sql, cn) { CommandTimeout = 0 }) {
                        using (SqlDataReader dr = cm.ExecuteReader()) {
                            while (dr.Read()) {
                                SupplierItem si = new SupplierItem();
                                si.OrderNumber = Utils.SQLGetString(dr, 0);
                                si.GLAccount = Utils.SQLGetString(dr, 1);
                                si.TaxPerc = Utils.SQLGetDouble(dr[2]);
                                si.AmountExcl = Convert.ToDecimal(Utils.SQLGetDouble(dr[3]));
                                // The inclusive amount adds the line's tax rate to the exclusive
                                // sum. For example, 38 at TaxPerc 15 gives 38 * 115 / 100 = 43.70.
                                // The rate is computed as a double before the cast to decimal.
                                si.Amount = si.AmountExcl * (decimal)((100d + si.TaxPerc) / 100d);
                                si.InternalGuid = Utils.SQLGetGuid(dr, 4);
                                si.Pastel_InternalID = Utils.SQLGetId(dr, 5);
                                si.TaxID = Utils.SQLGetId(dr, 6);
                                si.TaxInternalCode = Utils.SQLGetString(dr, 7);
                                si.GLDescription = Utils.SQLGetString(dr, 8);
                                slSuppliers.Add(si);
                            }
                        }
                    }
                    // The list is created above and never null. When no lines fall in the period,
                    // the method returns true with an empty pObjList and posts nothing.
                    if (slSuppliers == null || slSuppliers.Count <= 0) return true;
                    // The columns are read by position below. 0 is the order number and 1 the
                    // received date. 2 is the invoice number and 3 the supplier's mapped ID. 4 is
                    // the invoice ID already mapped to this order, and 9 the supplier's account
                    // number. 10 is the supplier ID, 11 the delivery cost and 12 the discount. 13
                    // is the order's mapping Guid, 14 the supplier's mapping Guid and 15 the
                    // supplier name. Headers whose supplier is the venue's own account are left
                    // out.
                    sql = "SELECT OrderNumber,DateTimeReceived,InvoiceNumber,(SELECT SdlPastelMappings.Pastel_Supplier_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_Supplier_InternalID IS NOT NULL AND SdlPastelMappings.AccountID=SdlGoodsReceivedHeader.supplierid)," +
                          "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.OrderNumber=SdlGoodsReceivedHeader.OrderNumber)," +
                          "InvoiceAmount, InvTaxTotal, InvoiceTaxPerc, (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=" + SdlCache.ActiveVenue.PastelSupplierTaxID.ToString() + ")," +
                          "(SELECT AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdlGoodsReceivedHeader.SupplierID),SdlGoodsReceivedHeader.SupplierID," +
                          "DeliveryCost,DiscountAmount,(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.OrderNumber=SdlGoodsReceivedHeader.OrderNumber)," +
                          "(SELECT SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID=SdlGoodsReceivedHeader.supplierid)," +
                              "(SELECT Name FROM "+ SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdlGoodsReceivedHeader.SupplierID) " +
                          "FROM SdlGoodsReceivedHeader WHERE SupplierID IS NOT NULL AND SupplierID <> " + SdlCache.ActiveVenue.AccountID.ToString();
                    switch (pData.ReportAccountingType) {
                        case ReportAccountingType.CloseAndPost:
                            sql += " AND SdlGoodsReceivedHeader.Pastel_ExportID = " + pData.ExportID.ToString();
                            break;
                        case ReportAccountingType.DayEnd:
                            sql += " AND (((SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + pData.ExportID.ToString() +
                                   " ORDER BY SalesReconID DESC) IS NULL) OR " +
                                   "(SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 SalesReconDate FROM SdSalesRecon WHERE SalesReconID < " + pData.ExportID.ToString() +
                                   " ORDER BY SalesReconID DESC)))";
                            sql += " AND SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT SalesReconDate FROM SdSalesRecon WHERE SalesReconID = " + pData.ExportID.ToString() + ")";
                            break;
                        case ReportAccountingType.MonthEnd:
                            sql += " AND (((SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + pData.ExportID.ToString() +
                                   " ORDER BY MonthEndID DESC) IS NULL) OR " +
                                   "(SdlGoodsReceivedHeader.DateTimeReceived > (SELECT TOP 1 MonthEndDate FROM SdlMonthEnds WHERE MonthEndID < " + pData.ExportID.ToString() +
                                   " ORDER BY MonthEndID DESC)))";
                            sql += " AND SdlGoodsReceivedHeader.DateTimeReceived <= (SELECT MonthEndDate FROM SdlMonthEnds WHERE MonthEndID = " + pData.ExportID.ToString() + ")";
                            break;
                    }
                    // Appends the condition built by exludeUploaded from the order-number column
                    // names, narrowing which headers are read.
                    sql += exludeUploaded("OrderNumber", "SdlGoodsReceivedHeader.OrderNumber");
                    using (SqlCommand cm = new SqlCommand(sql, cn) { CommandTimeout = 0 }) {
                        using (SqlDataReader dr = cm.ExecuteReader()) {
                            while (dr.Read()) {
                                // Rows whose supplier is the venue's own account are skipped here
                                // as well as in the SQL filter.
                                if (Utils.SQLGetId(dr, 10) != SdlCache.ActiveVenue.AccountID) {
                                    string sOrderNumber = Utils.SQLGetString(dr, 0);
                                    // Links a header to its grouped lines by order number. A
                                    // header with no matching lines produces no invoice.
                                    List<SupplierItem> slItems = slSuppliers.Where(I => I.OrderNumber == sOrderNumber).ToList();
                                    if (slItems != null && slItems.Count > 0) {
                                        jo2 = new JObject();
                                        jo2["OrderNumber"] = Utils.SQLGetString(dr, 0);
                                        jo2["Date"] = Utils.SQLGetDateTime(dr, 1);
                                        // The due date is set to the received date, and the order
                                        // number is reused as the reference.
                                        jo2["DueDate"] = jo2["Date"];
                                        jo2["Reference"] = jo2["OrderNumber"];
                                        //Invoice Number
                                        jo2["InvoiceNumber"] = Utils.SQLGetString(dr, 2);

                                        jo2["SupplierId"] = Utils.SQLGetId(dr, 3);
                                        jo2["SupplierGuid"] = Utils.SQLGetGuid(dr, 14);
                                        jo2["SupplierName"] = Utils.SQLGetString(dr, 15);
                                        jo2["AccountNumber"] = Utils.SQLGetString(dr, 9);
                                        // When the supplier has a non-empty account number, it
                                        // replaces the name sent as SupplierName.
                                        if (!string.IsNullOrEmpty(jo2["AccountNumber"].ToString()))
                                            jo2["SupplierName"] = jo2["AccountNumber"];

                                        jo2["DeliveryFee"] = Utils.SQLGetDecimal(dr, 11);
                                        // The stored discount is sent negated, so a DiscountAmount
                                        // of 5 becomes -5.
                                        jo2["Discount"] = Utils.SQLGetDecimal(dr, 12) * -1;
                                        int iInvoiceID = Utils.SQLGetId(dr, 4);
                                        // A positive mapped ID is sent as-is. Any other value
                                        // becomes 0.
                                        jo2["ID"] = iInvoiceID > 0 ? iInvoiceID : 0;
                                        jo2["InternalGuid"] = Utils.SQLGetGuid(dr, 13);
                                        // Marks line totals as tax-inclusive, matching the Total
                                        // and UnitPriceInclusive values set below.
                                        jo2["Inclusive"] = true;

                                        //Lines
                                        JArray jaLines = new JArray();
                                        // Each grouped SupplierItem becomes one non-inventory line
                                        // with quantity 1, so the unit prices equal the line
                                        // totals.
                                        for (int x = 0; x < slItems.Count; x++) {
                                            // Both amounts are rounded to two places, with
                                            // midpoint away from zero, before Tax is taken as
                                            // their difference. Total therefore always equals
                                            // Exclusive plus Tax exactly. For example, 43.70 and
                                            // 38.00 give a Tax of 5.70, and 2.345 rounds to 2.35.
                                            decimal total = Math.Round((slItems[x].Amount), 2, MidpointRounding.AwayFromZero);
                                            decimal totalEx = Math.Round((slItems[x].AmountExcl), 2, MidpointRounding.AwayFromZero);

                                            jo = new JObject();
                                            jo["LineType"] = 1;//1= non inventory
                                            jo["Description"] = slItems[x].GLDescription;
                                            jo["Quantity"] = 1;
                                            jo["SelectionId"] = slItems[x].Pastel_InternalID;
                                            jo["SelectionGuid"] = slItems[x].InternalGuid;
                                            jo["GLAccount"] = slItems[x].GLAccount;
                                            jo["Total"] = total;
                                            jo["UnitPriceInclusive"] = jo["Total"];
                                            jo["Exclusive"] = totalEx;
                                            jo["UnitPriceExclusive"] = jo["Exclusive"];
                                            jo["Tax"] = total - totalEx;
                                            // Each line starts as zero-tax, using the venue's
                                            // PastelZeroTaxItemID and code NONE. Only a positive
                                            // rounded tax switches it to the line's rate.
                                            jo["TaxPercentageNonDivided"] = 0;
                                            jo["TaxPercentage"] = 0;
                                            jo["TaxTypeId"] = SdlCache.ActiveVenue.PastelZeroTaxItemID;
                                            jo["TaxTypeCode"] = "NONE";
                                            if ((decimal)jo["Tax"] > 0) {
                                                jo["TaxPercentageNonDivided"] = slItems[x].TaxPerc;
                                                // TaxPercentage is the fraction and
                                                // TaxPercentageNonDivided the whole percentage. For
                                                // example, TaxPerc 15 gives 0.15 and 15. The tax
                                                // type comes from getTaxTypeID using the mapped tax
                                                // ID and that percentage.
                                                jo["TaxPercentage"] = slItems[x].TaxPerc / 100;
                                                jo["TaxTypeId"] = getTaxTypeID(slItems[x].TaxID, Convert.ToDouble(jo["TaxPercentageNonDivided"]));
                                                jo["TaxTypeCode"] = slItems[x].TaxInternalCode;
                                            }
                                            jaLines.Add(jo);
                                        }
                                        jo2["Lines"] = jaLines;

                                        pObjList.Add(jo2);
                                    }
                                }
                            }
                        }
                    }
                }
                // With SageOneAccounting, the invoices are only returned in pObjList. For any
                // other system, each is saved in list order and stops at the first failure.
                // Invoices saved before that failure stay saved, along with their links.
                if (SdlCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.SageOneAccounting) { //Not Sage
                    foreach (JObject jO in pObjList) {
                        string sID = "";
                        jo = fixSageQTYBug(jO);
                        // getWebResponse fills sID with the response text, which is returned as
                        // the message when the call fails.
                        if (!getWebResponse("SupplierInvoice/Save", jo, ref sID, pData.ExportID, false)) {
                            pMessage = sID;
                            return false;
                        }
                        // The response must be JSON with an ID field. A parse failure throws and
                        // is reported through the catch below.
                        jo2 = JObject.Parse(sID);
                        // Records the returned invoice ID against the order number in the mapping
                        // table. A failed link stops the loop after the invoice has already been
                        // saved.
                        if (!addLink((int)jo2["ID"], -1, -1, -1, -1, -1, -1, "", jO["OrderNumber"].ToString(), -1, Guid.Empty, -1)) {
                            pMessage = "Could not map object";
                            return false;
                        }
                    }
                }
            } catch (Exception e) {
                // Any exception is logged and reported through pMessage with a false result.
                // pObjList may then hold the invoices built so far.
                pMessage = e.Message;
                Utils.WriteLog(e, Utils.LogType.UserError);
                return false;
            }
            return true;
        }

        #endregion

        #region Import Exchange
        /// <summary>
        /// Always returns a new empty list.
        /// </summary>
        public static List<BankTransaction> GetBankTransactions() {
            //Not used any more
            return new List<BankTransaction>();
        }

        #endregion

        #region Tools
        /// <summary>
        /// Resets all stored export state. It nulls the venue's Pastel IDs, Guids and codes, and
        /// clears Pastel_ExportID on transactions, invoice transactions, GRV headers and invoices.
        /// It deletes every mapping and export row, and clears DateExported on month ends and sales
        /// recons. Each statement runs on its own, so a failure part way leaves the earlier changes
        /// in place before the wrapped exception is thrown.
        /// </summary>
        public static void ClearMBO() {
            SqlConnection cn = Utils.newConnection();
            try {
                cn.Open();
                new SqlCommand("UPDATE SdVenues SET PastelCompanyID = NULL,PastelCreateItemID = NULL,PastelCashSaleID = NULL,PastelSupplierItemID = NULL,PastelCustomerCatCash = NULL,PastelCustomerCatGuest = NULL,PastelCustomerCatCompany = NULL,PastelGuestControlID = NULL,PastelZeroTaxItemID = NULL,PastelAccommodationTaxItemID = NULL,PastelCashSaleGuid= NULL,PastelCreateItemGuid= NULL,PastelSupplierItemGuid= NULL,PastelDebtorControlGuid= NULL,PastelAccommodationTaxItemCode= NULL,PastelPayoutSuppAccountID= NULL", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                new SqlCommand("UPDATE SdTransactions SET TaxTypeID = NULL, Pastel_ExportID = NULL", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                new SqlCommand("UPDATE SxInvoiceTransaction SET Pastel_ExportID = NULL", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                new SqlCommand("UPDATE SdlGoodsReceivedHeader SET Pastel_ExportID = NULL", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                new SqlCommand("UPDATE SdInvoices SET Pastel_ExportID = NULL", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                new SqlCommand("DELETE FROM SdlPastelMappings", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                new SqlCommand("DELETE FROM SdlAccountingExports", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                new SqlCommand("UPDATE SdlMonthEnds SET DateExported = NULL", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                new SqlCommand("UPDATE SdSalesRecon SET DateExported = NULL", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                cn.Close();
                // Drops the cached venue list, which still holds the Pastel values just cleared in
                // SdVenues.
                SdlCache.Venues = null;
            } catch (Exception e) {
                Utils.WriteLog(e, Utils.LogType.UserError);
                cn.Close();
                throw new Exception("Could not update export info", e);
            }
        }
        /// <summary>
        /// Undoes the export with the highest AccountingExportID by clearing the markers it set and
        /// deleting its row. For example, with exports 1 to 5, only rows tagged with 5 are cleared.
        /// Mappings and DateExported stamps are left as they are. When the ID read is not positive,
        /// nothing is changed.
        /// </summary>
        public static void ClearLastExport() {
            int iExportID = -1;
            SqlConnection cn = Utils.newConnection();
            try {
                cn.Open();
                SqlCommand cm = new SqlCommand("SELECT MAX(AccountingExportID) FROM SdlAccountingExports", cn);
                SqlDataReader dr = cm.ExecuteReader();
                if (dr.Read()) {
                    iExportID = Utils.SQLGetId(dr, 0);
                }
                dr.Close();
                if (iExportID > 0) {
                    // When the latest export is 1, the updates and the delete run without a WHERE
                    // clause, clearing every marker and every export row, whatever its ID.
                    if (iExportID == 1) {
                        new SqlCommand("UPDATE SdTransactions SET TaxTypeID = NULL, Pastel_ExportID = NULL", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                        new SqlCommand("UPDATE SxInvoiceTransaction SET Pastel_ExportID = NULL", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                        new SqlCommand("UPDATE SdlGoodsReceivedHeader SET Pastel_ExportID = NULL", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                        new SqlCommand("UPDATE SdInvoices SET Pastel_ExportID = NULL", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                        new SqlCommand("DELETE FROM SdlAccountingExports", cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                    } else {
                        new SqlCommand("UPDATE SdTransactions SET TaxTypeID = NULL, Pastel_ExportID = NULL WHERE Pastel_ExportID=" + iExportID.ToString(), cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                        new SqlCommand("UPDATE SxInvoiceTransaction SET Pastel_ExportID = NULL WHERE Pastel_ExportID=" + iExportID.ToString(), cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                        new SqlCommand("UPDATE SdlGoodsReceivedHeader SET Pastel_ExportID = NULL WHERE Pastel_ExportID=" + iExportID.ToString(), cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                        new SqlCommand("UPDATE SdInvoices SET Pastel_ExportID = NULL WHERE Pastel_ExportID=" + iExportID.ToString(), cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                        new SqlCommand("DELETE FROM SdlAccountingExports WHERE AccountingExportID=" + iExportID.ToString(), cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                    }
                }
                cn.Close();
            } catch (Exception e) {
                Utils.WriteLog(e, Utils.LogType.UserError);
                cn.Close();
                throw new Exception("Could not remove last export", e);
            }
        }
        /// <summary>
        /// Stores the ten Pastel IDs on the cached ActiveVenue, then writes the same values to its
        /// SdVenues row, each formatted by Utils.SQLSetIdStr. It does nothing when no venue is
        /// active. The cache is updated before the write, so a database failure leaves the cache
        /// holding the new values while the row keeps the old ones.
        /// </summary>
        private static void saveVenueDetail(int pPastelCashSaleID, int pPastelCreateItemID, int pPastelSupplierItemID, int pPastelCustomerCatCash, int pPastelCustomerCatGuest, int pPastelCustomerCatCompany, int pPastelGuestControlID, int pPastelZeroTaxItemID, int pPastelAccommodationTaxItemID, int pPastelPayoutSuppAccountID) {
            if (SdlCache.ActiveVenue != null) {
                SdlCache.ActiveVenue.PastelCashSaleID = pPastelCashSaleID;
                SdlCache.ActiveVenue.PastelCreateItemID = pPastelCreateItemID;
                SdlCache.ActiveVenue.PastelSupplierItemID = pPastelSupplierItemID;
                SdlCache.ActiveVenue.PastelCustomerCatCash = pPastelCustomerCatCash;
                SdlCache.ActiveVenue.PastelCustomerCatGuest = pPastelCustomerCatGuest;
                SdlCache.ActiveVenue.PastelCustomerCatCompany = pPastelCustomerCatCompany;
                SdlCache.ActiveVenue.PastelGuestControlID = pPastelGuestControlID;
                SdlCache.ActiveVenue.PastelZeroTaxItemID = pPastelZeroTaxItemID;
                SdlCache.ActiveVenue.PastelAccommodationTaxItemID = pPastelAccommodationTaxItemID;
                SdlCache.ActiveVenue.PastelPayoutSuppAccountID = pPastelPayoutSuppAccountID;
                SqlConnection cn = Utils.newConnection();
                try {
                    string sql = @"UPDATE SdVenues SET " +
                                              "PastelCashSaleID=" + Utils.SQLSetIdStr(SdlCache.ActiveVenue.PastelCashSaleID) + "," +
                                              "PastelCreateItemID=" + Utils.SQLSetIdStr(SdlCache.ActiveVenue.PastelCreateItemID) + "," +
                                              "PastelSupplierItemID=" + Utils.SQLSetIdStr(SdlCache.ActiveVenue.PastelSupplierItemID) + "," +
                                              "PastelCustomerCatCash=" + Utils.SQLSetIdStr(SdlCache.ActiveVenue.PastelCustomerCatCash) + "," +
                                              "PastelCustomerCatGuest=" + Utils.SQLSetIdStr(SdlCache.ActiveVenue.PastelCustomerCatGuest) + "," +
                                              "PastelCustomerCatCompany=" + Utils.SQLSetIdStr(SdlCache.ActiveVenue.PastelCustomerCatCompany) + "," +
                                              "PastelGuestControlID=" + Utils.SQLSetIdStr(SdlCache.ActiveVenue.PastelGuestControlID) + "," +
                                              "PastelZeroTaxItemID=" + Utils.SQLSetIdStr(SdlCache.ActiveVenue.PastelZeroTaxItemID) + "," +
                                              "PastelAccommodationTaxItemID=" + Utils.SQLSetIdStr(SdlCache.ActiveVenue.PastelAccommodationTaxItemID) + "," +
                                              "PastelPayoutSuppAccountID=" + Utils.SQLSetIdStr(SdlCache.ActiveVenue.PastelPayoutSuppAccountID) +
                                              " WHERE VenueID=" + SdlCache.ActiveVenue.VenueID.ToString();
                    cn.Open();
                    new SqlCommand(sql, cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                    cn.Close();
                } catch (Exception e) {
                    Utils.WriteLog(e, Utils.LogType.UserError);
                    cn.Close();
                    throw new Exception("Could not update venue info", e);
                }
            }
        }
        /// <summary>
        /// Stores the four Pastel Guids and the accommodation tax code on the cached ActiveVenue,
        /// then writes them to its SdVenues row. The Guids are written as quoted strings, and the
        /// code goes through Utils.SQLString. As with the ID overload, the cache changes first, and
        /// nothing happens when no venue is active.
        /// </summary>
        private static void saveVenueDetail(Guid pPastelCashSaleGuid, Guid pPastelCreateItemGuid, Guid pPastelSupplierItemGuid, Guid pPastelDebtorControlGuid, string pPastelAccommodationTaxItemCode) {
            if (SdlCache.ActiveVenue != null) {
                SdlCache.ActiveVenue.PastelCashSaleGuid = pPastelCashSaleGuid;
                SdlCache.ActiveVenue.PastelCreateItemGuid = pPastelCreateItemGuid;
                SdlCache.ActiveVenue.PastelSupplierItemGuid = pPastelSupplierItemGuid;
                SdlCache.ActiveVenue.PastelDebtorControlGuid = pPastelDebtorControlGuid;
                SdlCache.ActiveVenue.PastelAccommodationTaxItemCode = pPastelAccommodationTaxItemCode;
                SqlConnection cn = Utils.newConnection();
                try {
                    string sql = @"UPDATE SdVenues SET " +
                                              "PastelCashSaleGuid='" + SdlCache.ActiveVenue.PastelCashSaleGuid.ToString() + "'," +
                                              "PastelCreateItemGuid='" + SdlCache.ActiveVenue.PastelCreateItemGuid.ToString() + "'," +
                                              "PastelSupplierItemGuid='" + SdlCache.ActiveVenue.PastelSupplierItemGuid.ToString() + "'," +
                                              "PastelDebtorControlGuid='" + SdlCache.ActiveVenue.PastelDebtorControlGuid.ToString() + "'," +
                                              "PastelAccommodationTaxItemCode=" + Utils.SQLString(SdlCache.ActiveVenue.PastelAccommodationTaxItemCode, true) +
                                              " WHERE VenueID=" + SdlCache.ActiveVenue.VenueID.ToString();
                    cn.Open();
                    new SqlCommand(sql, cn) { CommandTimeout = 0 }.ExecuteNonQuery();
                    cn.Close();
                } catch (Exception e) {
                    Utils.WriteLog(e, Utils.LogType.UserError);
                    cn.Close();
                    throw new Exception("Could not update venue info", e);
                }
            }
        }
        /// <summary>
        /// Stamps DateExported on the record that the export ID refers to. For CloseAndPost that is
        /// the accounting export, for DayEnd the sales recon and for MonthEnd the month end. Any
        /// other type leaves sql empty, so ExecuteNonQuery throws and the exception is rethrown
        /// wrapped as "Could not update export info".
        /// </summary>
        public static void SavePostingDate(int pExportID, ReportAccountingType pAccountingType) {
            string sql = "";
            SqlConnection cn = Utils.newConnection();
            try {
                switch (pAccountingType) {
                    case ReportAccountingType.CloseAndPost:
                        sql = "UPDATE SdlAccountingExports SET DateExported=@DatePosted WHERE AccountingExportID=" + pExportID.ToString();
                        break;
                    case ReportAccountingType.DayEnd:
                        sql = "UPDATE SdSalesRecon SET DateExported=@DatePosted WHERE SalesReconID=" + pExportID.ToString();
                        break;
                    case ReportAccountingType.MonthEnd:
                        sql = "UPDATE SdlMonthEnds SET DateExported=@DatePosted WHERE MonthEndID=" + pExportID.ToString();
                        break;
                }
                cn.Open();
                SqlCommand cm = new SqlCommand(sql, cn) { CommandTimeout = 0 };
                // The stamp is the local machine time at the moment of the call, passed as a
                // DateTime parameter.
                cm.Parameters.Add("@DatePosted", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                cm.ExecuteNonQuery();
                cn.Close();
            } catch (Exception e) {
                Utils.WriteLog(e, Utils.LogType.UserError);
                cn.Close();
                throw new Exception("Could not update export info", e);
            }
        }


        #endregion Tools
        #endregion Pastel
    }
}
