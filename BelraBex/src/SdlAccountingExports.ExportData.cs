/*
 * Gathers the accounting data for one export ID in two forms: a JSON object with one array per
 * report section, and a struct holding balances, flattened transactions and supplier (GRV)
 * invoices. The export's balances and close date are read from the SdlAccountingExports table. The
 * section report methods (tax invoices, payments, payment allocations, expense allocations, credit
 * notes, supplier invoices, suppliers, taxes and debtors) are then called in turn. Their rows are
 * copied into the JSON object, and most sections are also mapped field by field into
 * AccountingTransStruct entries. Exceptions are logged to file and not rethrown, so callers
 * receive whatever was built before a failure.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using SBase;
using static SBase.Utils;

namespace BelraBex {
    public partial class SdlAccountingExports {
        /// <summary>
        /// Returns the transaction, balance and GRV view of the export and fills pAccountingData
        /// with the raw section arrays plus export metadata. Transactions are appended section by
        /// section, in the order the sections are processed below.
        /// </summary>
        private static Structs.AccountingExportStruct getAccountingExportData(int pExportID, out JObject pAccountingData) {
            Structs.AccountingExportStruct accountingExportData = new Structs.AccountingExportStruct();
            // The out parameter is assigned before the try block. The caller therefore always gets
            // a JObject, even if the first report call throws.
            pAccountingData = new JObject();
            try {
                string lvMessage;

                #region Tax Invoices
                List<JObject> taxInvoices = new List<JObject>();
                // Transactions and Balances are created up front so every later section can append
                // or assign without null checks. They stay present even if the balance query
                // fails.
                accountingExportData.Transactions = new List<Structs.AccountingTransStruct>();
                accountingExportData.Balances = new Structs.AccountingExportBalances();
                // This inner try isolates the balance query. A database error is logged, the
                // balances keep their constructed values, and the section processing below still
                // runs.
                try {
                    using (SqlConnection conn = newConnection())
                    using (SqlCommand cmd = new SqlCommand("SELECT OpenBalance, CloseBalance, DateClosed FROM SdlAccountingExports WHERE AccountingExportID=@ExportID", conn)) {
                        cmd.Parameters.AddWithValue("@ExportID", pExportID);
                        conn.Open();
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                            if (rdr.Read()) {
                                accountingExportData.Balances.OpeningBalance = SQLGetDecimal(rdr, 0);
                                accountingExportData.Balances.ClosingBalance = SQLGetDecimal(rdr, 1);
                                accountingExportData.Balances.CloseDate = SQLGetDateTime(rdr, 2);
                            }
                    }
                } catch (Exception excep) { WriteLog(excep, LogType.FILE); }
                // The debtor control account comes from the cached active venue, not from the
                // export row.
                accountingExportData.Balances.Debtor = SdlCache.ActiveVenue.PastelDebtorControlAccount;
                // The export ID is passed in both ID argument positions. The returned message in
                // lvMessage is not inspected here or in any later section.
                TaxInvoices(false, ref taxInvoices, true, pExportID, pExportID, out lvMessage);
                JArray jsonList = new JArray();
                foreach (JObject taxInvoice in taxInvoices)
                    jsonList.Add(taxInvoice);
                pAccountingData["TaxInvoices"] = jsonList;
                // Each line of each tax invoice becomes its own transaction. InvoiceID, DueDate
                // and Debtor are copied from the invoice header onto every line, and the rest
                // comes from the line.
                foreach (JObject taxInvoice in taxInvoices)
                    foreach (JObject taxInvoiceLine in taxInvoice["Lines"]) {
                        Structs.AccountingTransStruct transStruct = new Structs.AccountingTransStruct();
                        transStruct.InvoiceID = (taxInvoice["InvoiceID"] != null ? Convert.ToInt32((taxInvoice["InvoiceID"])) : -1);
                        // The invoice date of a tax invoice transaction is the header's DueDate.
                        // Missing keys fall back to DateTime.MinValue, -1 or 0 throughout these
                        // mappings.
                        transStruct.InvoiceDate = (taxInvoice["DueDate"] != null ? Convert.ToDateTime(taxInvoice["DueDate"]) : DateTime.MinValue);
                        transStruct.CreatedDate = (taxInvoiceLine["Created"] != null ? Convert.ToDateTime(taxInvoiceLine["Created"]) : DateTime.MinValue);
                        transStruct.BankDate = (taxInvoiceLine["BankDate"] != null ? Convert.ToDateTime(taxInvoiceLine["BankDate"]) : DateTime.MinValue);
                        transStruct.EffectiveDate = (taxInvoiceLine["Effective"] != null ? Convert.ToDateTime(taxInvoiceLine["Effective"]) : DateTime.MinValue);
                        transStruct.Description = (taxInvoice["Debtor"] != null ? taxInvoice["Debtor"].ToString() : String.Empty);
                        transStruct.GLCode = (taxInvoiceLine["Code"] != null ? taxInvoiceLine["Code"].ToString() : string.Empty);
                        transStruct.GLDescription = (taxInvoiceLine["Description"] != null ? taxInvoiceLine["Description"].ToString() : String.Empty);
                        transStruct.TaxAmount = (taxInvoiceLine["Tax"] != null ? Convert.ToDecimal(taxInvoiceLine["Tax"]) : 0);
                        // TaxPercentage is taken from TaxPercentageNonDivided. The same key is
                        // used for expense allocations and credit note lines.
                        transStruct.TaxPercentage = (taxInvoiceLine["TaxPercentageNonDivided"] != null ? Convert.ToDouble(taxInvoiceLine["TaxPercentageNonDivided"]) : 0);
                        transStruct.Amount = (taxInvoiceLine["Total"] != null ? Convert.ToDecimal(taxInvoiceLine["Total"]) : 0);
                        transStruct.ExpenseTypeID = (taxInvoiceLine["ExpenseTypeID"] != null ? Convert.ToInt32(taxInvoiceLine["ExpenseTypeID"]) : -1);
                        transStruct.PaymentTypeID = (taxInvoiceLine["PaymentTypeID"] != null ? Convert.ToInt32(taxInvoiceLine["PaymentTypeID"]) : -1);
                        transStruct.TransactionID = (taxInvoiceLine["TransactionID"] != null ? Convert.ToInt32((taxInvoiceLine["TransactionID"])) : -1);
                        transStruct.LevyID = (taxInvoiceLine["LevyID"] != null ? Convert.ToInt32((taxInvoiceLine["LevyID"])) : -1);
                        // Tax invoice lines are the only transactions here with ExcludeFromOthers
                        // set to true. Every other section leaves it false, either explicitly or
                        // by default.
                        transStruct.AdjustNegativeAmount = false;
                        transStruct.ExcludeFromOthers = true;
                        accountingExportData.Transactions.Add(transStruct);
                    }
                #endregion

                // The list is reset before each section. When the venue's PastelExcludePayments
                // setting is on, Payments is skipped and "Payments" is stored as an empty array
                // with no transactions added.
                taxInvoices = new List<JObject>();
                if (!SdlCache.ActiveVenue.PastelExcludePayments)
                    Payments(false, ref taxInvoices, pExportID, pExportID, out lvMessage);
                jsonList = new JArray();
                foreach (JObject taxInvoice in taxInvoices)
                    jsonList.Add(taxInvoice);
                pAccountingData["Payments"] = jsonList;
                // Records are routed by type. A positive PaymentTypeID produces a payment
                // transaction; otherwise a positive ExpenseTypeID produces an expense transaction.
                // A record with neither stays in the JSON but produces no transaction. A missing
                // key converts to 0 through Convert.ToInt32(null).
                foreach (JObject taxInvoice in taxInvoices)

                    if (Convert.ToInt32((taxInvoice["PaymentTypeID"])) > 0) {
                        Structs.AccountingTransStruct transStruct = new Structs.AccountingTransStruct();
                        transStruct.InvoiceID = (taxInvoice["InvoiceID"] != null ? Convert.ToInt32(taxInvoice["InvoiceID"]) : -1);
                        try {
                            // IssueDateString is read as day/month/year split on '/'. For example,
                            // "15/03/2024" gives day 15, month 3, year 2024. Parts beyond the
                            // third are ignored. An empty or zero part yields MinValue. A
                            // non-numeric part or an impossible date such as 31/02/2024 throws,
                            // and the catch below sets MinValue and logs.
                            if (taxInvoice["IssueDateString"] != null) {
                                string[] dateArray = taxInvoice["IssueDateString"].ToString().Split('/');
                                if (dateArray != null && dateArray.Length > 2) {
                                    int year = (dateArray[2] != null && dateArray[2] != string.Empty ? Convert.ToInt32(dateArray[2]) : 0);
                                    int month = (dateArray[1] != null && dateArray[1] != string.Empty ? Convert.ToInt32(dateArray[1]) : 0);
                                    int day = (dateArray[0] != null && dateArray[0] != string.Empty ? Convert.ToInt32(dateArray[0]) : 0);
                                    if (year > 0 && month > 0 && day > 0)
                                        transStruct.InvoiceDate = new DateTime(year, month, day);
                                    else
                                        transStruct.InvoiceDate = DateTime.MinValue;
                                } else
                                    transStruct.InvoiceDate = DateTime.MinValue;
                            } else
                                transStruct.InvoiceDate = DateTime.MinValue;
                        } catch (Exception excep) {
                            transStruct.InvoiceDate = DateTime.MinValue;
                            WriteLog(excep, LogType.FILE);
                        }
                        // Payment dates map as follows: DateEffective becomes the effective date,
                        // Date becomes the bank date, and DateCreated becomes the created date.
                        transStruct.EffectiveDate = (taxInvoice["DateEffective"] != null ? Convert.ToDateTime((taxInvoice["DateEffective"])) : DateTime.MinValue);
                        transStruct.BankDate = (taxInvoice["Date"] != null ? Convert.ToDateTime((taxInvoice["Date"])) : DateTime.MinValue);
                        transStruct.CreatedDate = (taxInvoice["DateCreated"] != null ? Convert.ToDateTime((taxInvoice["DateCreated"])) : DateTime.MinValue);
                        // Payments keep the debtor in CompanyName and the payment Reference in
                        // Description. The expense branch below puts the debtor in Description
                        // instead.
                        transStruct.CompanyName = (taxInvoice["Debtor"] != null ? taxInvoice["Debtor"].ToString() : string.Empty);
                        transStruct.Description = (taxInvoice["Reference"] != null ? taxInvoice["Reference"].ToString() : string.Empty);
                        transStruct.GLCode = (taxInvoice["GLCode"] != null ? taxInvoice["GLCode"].ToString() : string.Empty);
                        transStruct.GLDescription = (taxInvoice["GLDesc"] != null ? taxInvoice["GLDesc"].ToString() : string.Empty);
                        transStruct.TaxAmount = (taxInvoice["Tax"] != null ? Convert.ToDecimal(taxInvoice["Tax"]) : 0);
                        transStruct.Amount = (taxInvoice["Total"] != null ? Convert.ToDecimal(taxInvoice["Total"]) : 0);
                        transStruct.PaymentTypeID = (taxInvoice["PaymentTypeID"] != null ? Convert.ToInt32((taxInvoice["PaymentTypeID"])) : -1);
                        transStruct.ReservationID = (taxInvoice["ResID"] != null ? Convert.ToInt32((taxInvoice["ResID"])) : -1);
                        transStruct.TransactionID = (taxInvoice["TransactionID"] != null ? Convert.ToInt32((taxInvoice["TransactionID"])) : -1);
                        // Both payment and expense records from this section are marked
                        // AdjustNegativeAmount, unlike tax invoice lines and expense allocations.
                        transStruct.AdjustNegativeAmount = true;
                        accountingExportData.Transactions.Add(transStruct);
                    } else if (Convert.ToInt32(taxInvoice["ExpenseTypeID"]) > 0) {
                        Structs.AccountingTransStruct transStruct = new Structs.AccountingTransStruct();
                        transStruct.InvoiceID = (taxInvoice["InvoiceID"] != null ? Convert.ToInt32((taxInvoice["InvoiceID"])) : -1);
                        try {
                            if (taxInvoice["IssueDateString"] != null) {
                                string[] dateArray = taxInvoice["IssueDateString"].ToString().Split('/');
                                if (dateArray != null && dateArray.Length > 2) {
                                    int year = (dateArray[2] != null && dateArray[2] != string.Empty ? Convert.ToInt32(dateArray[2]) : 0);
                                    int month = (dateArray[1] != null && dateArray[1] != string.Empty ? Convert.ToInt32(dateArray[1]) : 0);
                                    int day = (dateArray[0] != null && dateArray[0] != string.Empty ? Convert.ToInt32(dateArray[0]) : 0);
                                    if (year > 0 && month > 0 && day > 0)
                                        transStruct.InvoiceDate = new DateTime(year, month, day);
                                    else
                                        transStruct.InvoiceDate = DateTime.MinValue;
                                } else
                                    transStruct.InvoiceDate = DateTime.MinValue;
                            } else
                                transStruct.InvoiceDate = DateTime.MinValue;
                        } catch (Exception excep) {
                            transStruct.InvoiceDate = DateTime.MinValue;
                            WriteLog(excep, LogType.FILE);
                        }
                        transStruct.EffectiveDate = (taxInvoice["DateEffective"] != null ? Convert.ToDateTime((taxInvoice["DateEffective"])) : DateTime.MinValue);
                        transStruct.CreatedDate = (taxInvoice["DateCreated"] != null ? Convert.ToDateTime((taxInvoice["DateCreated"])) : DateTime.MinValue);
                        transStruct.Description = (taxInvoice["Debtor"] != null ? taxInvoice["Debtor"].ToString() : string.Empty);
                        transStruct.GLCode = (taxInvoice["GLCode"] != null ? taxInvoice["GLCode"].ToString() : string.Empty);
                        transStruct.GLDescription = (taxInvoice["GLDesc"] != null ? taxInvoice["GLDesc"].ToString() : string.Empty);
                        transStruct.TaxAmount = (taxInvoice["Tax"] != null ? Convert.ToDecimal(taxInvoice["Tax"]) : 0);
                        transStruct.Amount = (taxInvoice["Total"] != null ? Convert.ToDecimal(taxInvoice["Total"]) : 0);
                        transStruct.ExpenseTypeID = (taxInvoice["ExpenseTypeID"] != null ? Convert.ToInt32((taxInvoice["ExpenseTypeID"])) : -1);
                        // IsRefund is consulted only for a positive expense type. For -1 or 0 the
                        // short-circuit leaves IsReFund false without a cache lookup.
                        transStruct.IsReFund = transStruct.ExpenseTypeID > 0 && SdlCache.IsRefund(transStruct.ExpenseTypeID);
                        transStruct.TransactionID = (taxInvoice["TransactionID"] != null ? Convert.ToInt32((taxInvoice["TransactionID"])) : -1);
                        transStruct.AdjustNegativeAmount = true;
                        transStruct.ExcludeFromOthers = false;
                        accountingExportData.Transactions.Add(transStruct);
                    }

                // Payment allocations are also skipped when PastelExcludePayments is on. This is
                // the only section call whose first argument is true.
                taxInvoices = new List<JObject>();
                if (!SdlCache.ActiveVenue.PastelExcludePayments)
                    PaymentAllocations(true, ref taxInvoices, pExportID, pExportID, out lvMessage);
                jsonList = new JArray();
                foreach (JObject taxInvoice in taxInvoices)
                    jsonList.Add(taxInvoice);
                pAccountingData["PaymentAllocations"] = jsonList;
                // Only allocations with a positive PaymentTypeID become transactions. No invoice
                // date is parsed here, so InvoiceDate keeps its default, and Description comes
                // from Comments.
                foreach (JObject taxInvoice in taxInvoices)
                    if (Convert.ToInt32((taxInvoice["PaymentTypeID"])) > 0) {
                        Structs.AccountingTransStruct transStruct = new Structs.AccountingTransStruct();
                        transStruct.InvoiceID = (taxInvoice["InvoiceID"] != null ? Convert.ToInt32((taxInvoice["InvoiceID"])) : -1);
                        transStruct.EffectiveDate = (taxInvoice["DateEffective"] != null ? Convert.ToDateTime((taxInvoice["DateEffective"])) : DateTime.MinValue);
                        transStruct.BankDate = (taxInvoice["Date"] != null ? Convert.ToDateTime((taxInvoice["Date"])) : DateTime.MinValue);
                        transStruct.CreatedDate = (taxInvoice["DateCreated"] != null ? Convert.ToDateTime((taxInvoice["DateCreated"])) : DateTime.MinValue);
                        transStruct.CompanyName = (taxInvoice["Debtor"] != null ? taxInvoice["Debtor"].ToString() : string.Empty);
                        transStruct.Description = (taxInvoice["Comments"] != null ? taxInvoice["Comments"].ToString() : string.Empty);
                        transStruct.GLCode = (taxInvoice["GLCode"] != null ? taxInvoice["GLCode"].ToString() : string.Empty);
                        transStruct.GLDescription = (taxInvoice["GLDesc"] != null ? taxInvoice["GLDesc"].ToString() : string.Empty);
                        transStruct.TaxAmount = (taxInvoice["Tax"] != null ? Convert.ToDecimal(taxInvoice["Tax"]) : 0);
                        transStruct.Amount = (taxInvoice["Total"] != null ? Convert.ToDecimal(taxInvoice["Total"]) : 0);
                        transStruct.PaymentTypeID = (taxInvoice["PaymentTypeID"] != null ? Convert.ToInt32((taxInvoice["PaymentTypeID"])) : -1);
                        transStruct.ReservationID = (taxInvoice["ResID"] != null ? Convert.ToInt32((taxInvoice["ResID"])) : -1);
                        transStruct.TransactionID = (taxInvoice["TransactionID"] != null ? Convert.ToInt32((taxInvoice["TransactionID"])) : -1);
                        transStruct.AdjustNegativeAmount = true;
                        accountingExportData.Transactions.Add(transStruct);
                    }

                // Expense allocations are collected regardless of the PastelExcludePayments
                // setting, and every returned record becomes a transaction with no type filter.
                taxInvoices = new List<JObject>();
                ExpenseAllocations(false, ref taxInvoices, pExportID, pExportID, out lvMessage);
                jsonList = new JArray();
                foreach (JObject taxInvoice in taxInvoices)
                    jsonList.Add(taxInvoice);
                pAccountingData["ExpenseAllocations"] = jsonList;
                foreach (JObject taxInvoice in taxInvoices) {
                    Structs.AccountingTransStruct transStruct = new Structs.AccountingTransStruct();
                    transStruct.EffectiveDate = (taxInvoice["DateEffective"] != null ? Convert.ToDateTime((taxInvoice["DateEffective"])) : DateTime.MinValue);
                    transStruct.InvoiceID = (taxInvoice["InvoiceID"] != null ? Convert.ToInt32((taxInvoice["InvoiceID"])) : -1);
                    // The allocation's Date supplies both InvoiceDate and CreatedDate (see the
                    // CreatedDate line below), and no bank date is set.
                    transStruct.InvoiceDate = (taxInvoice["Date"] != null ? Convert.ToDateTime((taxInvoice["Date"])) : DateTime.MinValue);
                    transStruct.Description = (taxInvoice["Debtor"] != null ? taxInvoice["Debtor"].ToString() : string.Empty);
                    transStruct.GLCode = (taxInvoice["GLCode"] != null ? taxInvoice["GLCode"].ToString() : string.Empty);
                    transStruct.GLDescription = (taxInvoice["GLDesc"] != null ? taxInvoice["GLDesc"].ToString() : string.Empty);
                    transStruct.TaxAmount = (taxInvoice["Tax"] != null ? Convert.ToDecimal(taxInvoice["Tax"]) : 0);
                    transStruct.TaxPercentage = (taxInvoice["TaxPercentageNonDivided"] != null ? Convert.ToDouble((taxInvoice["TaxPercentageNonDivided"])) : 0);
                    transStruct.Amount = (taxInvoice["Total"] != null ? Convert.ToDecimal(taxInvoice["Total"]) : 0);
                    transStruct.CreatedDate = (taxInvoice["Date"] != null ? Convert.ToDateTime((taxInvoice["Date"])) : DateTime.MinValue);
                    transStruct.ExpenseTypeID = (taxInvoice["ExpenseTypeID"] != null ? Convert.ToInt32((taxInvoice["ExpenseTypeID"])) : -1);
                    transStruct.IsReFund = transStruct.ExpenseTypeID > 0 && SdlCache.IsRefund(transStruct.ExpenseTypeID);
                    transStruct.TransactionID = (taxInvoice["TransactionID"] != null ? Convert.ToInt32((taxInvoice["TransactionID"])) : -1);
                    transStruct.AdjustNegativeAmount = false;
                    transStruct.ExcludeFromOthers = false;
                    accountingExportData.Transactions.Add(transStruct);
                }

                // CreditNotes fills two lists. Only the first is stored and mapped; creditNotes is
                // not used after the call.
                taxInvoices = new List<JObject>();
                List<JObject> creditNotes = new List<JObject>();
                CreditNotes(false, ref taxInvoices, ref creditNotes, true, pExportID, pExportID, out lvMessage);
                jsonList = new JArray();
                foreach (JObject taxInvoice in taxInvoices)
                    jsonList.Add(taxInvoice);
                pAccountingData["CreditNotes"] = jsonList;
                foreach (JObject taxInvoice in taxInvoices)
                    foreach (JObject taxInvoiceLine in taxInvoice["Lines"]) {
                        Structs.AccountingTransStruct transStruct = new Structs.AccountingTransStruct();
                        transStruct.InvoiceID = (taxInvoice["InvoiceID"] != null ? Convert.ToInt32((taxInvoice["InvoiceID"])) : -1);
                        transStruct.InvoiceDate = (taxInvoice["DueDate"] != null ? Convert.ToDateTime(taxInvoice["DueDate"]) : DateTime.MinValue);
                        transStruct.EffectiveDate = (taxInvoiceLine["Effective"] != null ? Convert.ToDateTime((taxInvoiceLine["Effective"])) : DateTime.MinValue);
                        transStruct.Description = (taxInvoice["Debtor"] != null ? taxInvoice["Debtor"].ToString() : string.Empty);
                        // " (Credit Note)" is appended to non-missing codes and descriptions, so
                        // code "4000" becomes "4000 (Credit Note)". A missing key still yields an
                        // empty string without the suffix.
                        transStruct.GLCode = (taxInvoiceLine["Code"] != null ? taxInvoiceLine["Code"].ToString() + " (Credit Note)" : string.Empty);
                        transStruct.GLDescription = (taxInvoiceLine["Description"] != null ? taxInvoiceLine["Description"].ToString() + " (Credit Note)" : string.Empty);
                        transStruct.TaxAmount = (taxInvoiceLine["Tax"] != null ? Convert.ToDecimal(taxInvoiceLine["Tax"]) : 0);
                        transStruct.TaxPercentage = (taxInvoiceLine["TaxPercentageNonDivided"] != null ? Convert.ToDouble((taxInvoiceLine["TaxPercentageNonDivided"])) : 0);
                        transStruct.Amount = (taxInvoiceLine["Total"] != null ? Convert.ToDecimal(taxInvoiceLine["Total"]) : 0);
                        transStruct.CreatedDate = (taxInvoiceLine["Created"] != null ? Convert.ToDateTime((taxInvoiceLine["Created"])) : DateTime.MinValue);
                        // A missing or non-positive line expense type is replaced with 24. For
                        // example, -1 or 0 becomes 24 and 7 stays 7, so the refund lookup on the
                        // next line always receives a positive type.
                        transStruct.ExpenseTypeID = (taxInvoiceLine["ExpenseTypeID"] != null && Convert.ToInt32((taxInvoiceLine["ExpenseTypeID"])) > 0 ? Convert.ToInt32((taxInvoiceLine["ExpenseTypeID"])) : 24);
                        transStruct.IsReFund = transStruct.ExpenseTypeID > 0 && SdlCache.IsRefund(transStruct.ExpenseTypeID);
                        // Unlike tax invoice lines, the credit note TransactionID is read from the
                        // header rather than from the line. Every line of one credit note
                        // therefore shares it.
                        transStruct.TransactionID = (taxInvoice["TransactionID"] != null ? Convert.ToInt32((taxInvoice["TransactionID"])) : -1);
                        transStruct.LevyID = (taxInvoiceLine["LevyID"] != null ? Convert.ToInt32((taxInvoiceLine["LevyID"])) : -1);
                        transStruct.AdjustNegativeAmount = true;
                        transStruct.ExcludeFromOthers = false;
                        accountingExportData.Transactions.Add(transStruct);
                    }

                taxInvoices = new List<JObject>();
                SupplierInvoices(false, ref taxInvoices, pExportID, pExportID, out lvMessage);
                jsonList = new JArray();
                foreach (JObject taxInvoice in taxInvoices)
                    jsonList.Add(taxInvoice);
                pAccountingData["SupplierInvoices"] = jsonList;
                List<Structs.AccountingGRVInvoices> grvInvoices = new List<Structs.AccountingGRVInvoices>();
                List<string> orderNumbers = new List<string>();
                // Supplier invoices do not become transactions. Each one becomes a GRV invoice
                // whose Amount and TaxAmount are the sums of its lines' Total and Tax.
                foreach (JObject taxInvoice in taxInvoices) {
                    decimal amount = 0;
                    decimal amountExclusive = 0;
                    decimal taxAmount = 0;
                    foreach (JObject taxInvoiceLine in taxInvoice["Lines"]) {
                        // A line missing Total, Exclusive or Tax contributes 0, because
                        // Convert.ToDecimal(null) returns 0. amountExclusive is accumulated but
                        // not assigned to the GRV record.
                        amount += Convert.ToDecimal(taxInvoiceLine["Total"]);
                        amountExclusive += Convert.ToDecimal(taxInvoiceLine["Exclusive"]);
                        taxAmount += Convert.ToDecimal(taxInvoiceLine["Tax"]);
                    }
                    Structs.AccountingGRVInvoices accountingGrvInvoices = new Structs.AccountingGRVInvoices();
                    accountingGrvInvoices.Discount = (taxInvoice["Discount"] != null ? Convert.ToDecimal((taxInvoice["Discount"])) : 0);
                    accountingGrvInvoices.DeliveryFee = (taxInvoice["DeliveryFee"] != null ? Convert.ToDecimal((taxInvoice["DeliveryFee"])) : 0);
                    accountingGrvInvoices.Amount = amount;
                    accountingGrvInvoices.TaxAmount = taxAmount;
                    // TaxPerc is recovered from the inclusive amount and the tax. For example,
                    // amount 115 and tax 15 give 115/15 − 1 = 6.6667, and 100/6.6667 = 15. Zero
                    // tax gives a TaxPerc of 0.
                    accountingGrvInvoices.TaxPerc = taxAmount != 0 ? 100 / ((amount / taxAmount) - 1) : 0;
                    // Reference holds the JSON OrderNumber and is the value used to match
                    // goods-received details below. The OrderNumber field holds the JSON
                    // InvoiceNumber.
                    accountingGrvInvoices.Reference = (taxInvoice["OrderNumber"] != null ? taxInvoice["OrderNumber"].ToString() : String.Empty);
                    accountingGrvInvoices.SupplierName = (taxInvoice["SupplierName"] != null ? taxInvoice["SupplierName"].ToString() : String.Empty);
                    accountingGrvInvoices.InvoiceDate = (taxInvoice["Date"] != null ? Convert.ToDateTime((taxInvoice["Date"])) : DateTime.MinValue);
                    accountingGrvInvoices.OrderNumber = (taxInvoice["InvoiceNumber"] != null ? taxInvoice["InvoiceNumber"].ToString() : String.Empty);
                    // Every Reference is collected, duplicates and empty strings included, so the
                    // details for all invoices can be loaded in a single call.
                    orderNumbers.Add(accountingGrvInvoices.Reference);
                    grvInvoices.Add(accountingGrvInvoices);
                }
                accountingExportData.GRVInvoices = new List<Structs.AccountingGRVInvoices>();
                // grvInvoices is never null at this point. With no supplier invoices, the details
                // load is skipped and GRVInvoices stays an empty list.
                if (grvInvoices != null && grvInvoices.Count > 0) {
                    List<Structs.DetailsStruct> allDetailsStruct = GoodsReceivedDetails.LoadGoodsReceivedDetails(orderNumbers);
                    // Each invoice receives every loaded detail whose OrderNumber equals its
                    // Reference. Two invoices with the same Reference therefore both receive the
                    // same details, and an invoice with no match gets an empty Details list.
                    for (int i = 0; i < grvInvoices.Count; i++) {
                        // tempInvoice, with Details assigned, is what is added to GRVInvoices.
                        // grvInvoices itself is not read after this loop.
                        Structs.AccountingGRVInvoices tempInvoice = grvInvoices[i];
                        tempInvoice.Details = new List<Structs.DetailsStruct>();
                        if (allDetailsStruct != null && allDetailsStruct.Count > 0)
                            for (int j = 0; j < allDetailsStruct.Count; j++)
                                if (allDetailsStruct[j].OrderNumber == grvInvoices[i].Reference)
                                    tempInvoice.Details.Add(allDetailsStruct[j]);
                        accountingExportData.GRVInvoices.Add(tempInvoice);
                    }
                }

                taxInvoices = new List<JObject>();
                // Suppliers are requested with the CloseAndPost accounting type and are stored in
                // the JSON only, producing no transactions.
                Suppliers(false, ref taxInvoices, pExportID, pExportID, out lvMessage, Enums.ReportAccountingType.CloseAndPost);
                jsonList = new JArray();
                foreach (JObject taxInvoice in taxInvoices)
                    jsonList.Add(taxInvoice);
                pAccountingData["Suppliers"] = jsonList;

                jsonList = new JArray();
                // Taxes fills the JArray directly and takes no export ID.
                Taxes(ref jsonList);
                pAccountingData["Taxes"] = jsonList;

                taxInvoices = new List<JObject>();
                jsonList = new JArray();
                // Debtors are stored in the JSON only.
                Debtors(false, ref taxInvoices, pExportID, pExportID, out lvMessage);
                foreach (JObject taxInvoice in taxInvoices)
                    jsonList.Add(taxInvoice);
                pAccountingData["Debtors"] = jsonList;

                // These metadata keys are written last. If an earlier exception occurs, they are
                // absent from pAccountingData.
                pAccountingData["SetExportDate"] = false;
                pAccountingData["ExportID"] = pExportID;
                pAccountingData["AccountingType"] = (int)Enums.ReportAccountingType.CloseAndPost;
            } catch (Exception excep) { WriteLog(excep, LogType.FILE); }
            return accountingExportData;
        }
    }
}
