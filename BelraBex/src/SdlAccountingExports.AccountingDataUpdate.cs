/*
 * Unwraps a JSON payload of accounting records, then links each record that carries an internal
 * identifier, or stores it as a venue-level setting. Debtors, invoices, payments, suppliers,
 * credit notes, taxes, products and other record types each get their own section. Most items go
 * to addLink, with the item's key values placed in fixed argument slots. Items marked with a
 * special flag go instead to saveVenueDetail, along with the active venue's cached values, one of
 * which the item replaces. Sections run in a fixed order, the first failure stops processing with
 * a message, and only a fully processed payload can save the export date. A separate helper reads
 * the highest exported ID for an accounting type from the database.
 */
using System;
using System.Windows.Forms;

namespace BelraBex
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using SBase;
    using LANREVO;
    using System.Data.SqlClient;

    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Returns true only if nothing throws and every attempted link succeeds. On false,
        /// pMessage names the failing section or carries the exception text. Missing sections are
        /// skipped, and so are items lacking the identifier each section tests, without any error.
        /// </summary>
        public static Boolean UpdateAccountingData(JObject pAccountingData, out string pMessage)
        {
            // The object is turned back into text so that a wrapping property can be cut away by
            // string search before parsing again.
            string json = JsonConvert.SerializeObject(pAccountingData);
            // IndexOf gives -1 when the name is absent. Serialized object text starts with a
            // brace, so position 0 cannot match, and only a wrapped payload enters the block.
            int i = json.IndexOf("pAccountingData");
            if (i > 0)
            {
                // Example: {"pAccountingData":{"Debtors":[]}} becomes
                // pAccountingData":{"Debtors":[]}} here.
                json = json.Substring(i);
                // Continuing the example, this gives {"Debtors":[]}}. A string-encoded wrapper
                // such as {"pAccountingData":"{\"Debtors\":[]}"} gives {\"Debtors\":[]}"} instead.
                json = json.Substring(json.IndexOf("{"));
                // Drops the wrapper's own closing brace: {"Debtors":[]}} becomes {"Debtors":[]},
                // and {\"Debtors\":[]}"} becomes {\"Debtors\":[]}".
                json = json.Substring(0, json.LastIndexOf("}"));
                // Cuts anything after the last remaining brace. Plain object text is left
                // unchanged, but the string-encoded case loses its closing quote, becoming
                // {\"Debtors\":[]}, which the unescape step below needs.
                json = json.Substring(0, json.LastIndexOf("}") + 1);
                // A string-encoded payload is unescaped one level as a JSON string. This turns
                // escaped quotes into real quotes and keeps backslashes that belong inside a data
                // value.
                if (json.StartsWith("{\\\""))
                    json = JsonConvert.DeserializeObject<string>("\"" + json + "\"");
            }

            // Logs the text exactly as it will be parsed, after any unwrapping, so a bad payload
            // can be compared with what was received.
            Utils.WriteLog(json, Utils.LogType.Debug);

            // Parsing happens before the try block, so text that is not a JSON object throws out
            // of this method instead of returning false with a message.
            pAccountingData = JsonConvert.DeserializeObject<JObject>(json);
            // Stays empty on success. Every failure path below overwrites it before returning
            // false.
            pMessage = string.Empty;
            try
            {
                // The JObject indexer yields null for a missing property, which is how each
                // section below is skipped when absent.
                if (pAccountingData["Debtors"] != null)
                {
                    // Items are cast to JObject here, while other sections use JToken. An element
                    // that is not an object throws the cast, and the catch reports it.
                    foreach (JObject _debtor in pAccountingData["Debtors"])
                    {
                        if (_debtor["InternalGuid"] != null)
                        {
                            // Three mutually exclusive cases are checked in priority order: guest
                            // control, then cash sale, then an ordinary debtor. The two flagged
                            // cases create no link. They resave the venue details with this GUID
                            // in the debtor-control slot or the cash-sale slot respectively, and
                            // pass the other four cached values as they are. A missing flag makes
                            // the Boolean cast throw into the catch.
                            if ((Boolean)_debtor["GuestControl"])
                                saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleGuid
                                                            , SdlCache.ActiveVenue.PastelCreateItemGuid
                                                            , SdlCache.ActiveVenue.PastelSupplierItemGuid
                                                            , (Guid)_debtor["InternalGuid"]
                                                            , SdlCache.ActiveVenue.PastelAccommodationTaxItemCode);
                            else if ((Boolean)_debtor["CashSale"])
                                saveVenueDetail((Guid)_debtor["InternalGuid"]
                                                            , SdlCache.ActiveVenue.PastelCreateItemGuid
                                                            , SdlCache.ActiveVenue.PastelSupplierItemGuid
                                                            , SdlCache.ActiveVenue.PastelDebtorControlGuid
                                                            , SdlCache.ActiveVenue.PastelAccommodationTaxItemCode);
                            else
                            {
                                // Account ID wins over reservation. For example, AccountID 12 with
                                // ReservationID 40 links by account only. When both are 0 or
                                // negative the debtor is skipped without error. AccountID must be
                                // present, even for reservation debtors, because its cast runs
                                // first.
                                if ((Int32)_debtor["AccountID"] > 0)
                                {
                                    // Unused integer slots get -1 and unused string slots get
                                    // String.Empty. The account ID goes in the fourth integer
                                    // slot, which Suppliers also use, but under a different column
                                    // name.
                                    if (!addLink(false, "InternalGuid"
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , (Int32)_debtor["AccountID"]
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , String.Empty
                                                            , String.Empty
                                                            , -1
                                                            , (Guid)_debtor["InternalGuid"]
                                                            , -1
                                                            , String.Empty))
                                    {
                                        // The offending item is written to the debug log before
                                        // failing, so the exact input can be traced.
                                        Utils.WriteLog("obj - " + ConvertJsonToString(_debtor), Utils.LogType.Debug);
                                        // Returning here stops at the first failing item: later
                                        // items and sections are not processed, and
                                        // SavePostingDate is never reached.
                                        pMessage = "Could not map Debtors object";
                                        return false;
                                    }
                                }
                                else if ((Int32)_debtor["ReservationID"] > 0)
                                {
                                    // Reservation debtors fill the fifth and sixth integer slots
                                    // with ContactID and ReservationID. ContactID is cast without
                                    // a presence check, so it must exist alongside ReservationID.
                                    if (!addLink(false, "InternalGuid"
                                                                , -1
                                                                , -1
                                                                , -1
                                                                , -1
                                                                , (Int32)_debtor["ContactID"]
                                                                , (Int32)_debtor["ReservationID"]
                                                                , -1
                                                                , String.Empty
                                                                , String.Empty
                                                                , -1
                                                                , (Guid)_debtor["InternalGuid"]
                                                                , -1
                                                                , String.Empty))
                                    {
                                        Utils.WriteLog("obj - " + ConvertJsonToString(_debtor), Utils.LogType.Debug);
                                        pMessage = "Could not map Debtors object";
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                // Tax invoices are always linked; no flag diverts them to the venue details.
                if (pAccountingData["TaxInvoices"] != null)
                {
                    foreach (JToken _taxInvoice in pAccountingData["TaxInvoices"])
                    {
                        if (_taxInvoice["InternalGuid"] != null)
                        {
                            // InvoiceID travels in the last integer slot, after the GUID, which no
                            // other section here fills.
                            if (!addLink(false, "InternalGuid"
                                                        , -1
                                                        , -1
                                                        , -1
                                                        , -1
                                                        , -1
                                                        , -1
                                                        , -1
                                                        , String.Empty
                                                        , String.Empty
                                                        , -1
                                                        , (Guid)_taxInvoice["InternalGuid"]
                                                        , (Int32)_taxInvoice["InvoiceID"]
                                                        , String.Empty))
                            {
                                Utils.WriteLog("obj - " + ConvertJsonToString(_taxInvoice), Utils.LogType.Debug);
                                pMessage = "Could not map TaxInvoices object";
                                return false;
                            }
                        }
                    }
                }

                // Payments link by transaction ID. Unlike credit notes, an item with a GUID but no
                // TransactionID fails the cast instead of being skipped.
                if (pAccountingData["Payments"] != null)
                {
                    foreach (JToken _payment in pAccountingData["Payments"])
                    {
                        if (_payment["InternalGuid"] != null)
                        {
                            // The transaction ID sits in the seventh integer slot, the same
                            // position the credit note call below uses.
                            if (!addLink(false, "InternalGuid"
                                                        , -1
                                                        , -1
                                                        , -1
                                                        , -1
                                                        , -1
                                                        , -1
                                                        , (Int32)_payment["TransactionID"]
                                                        , String.Empty
                                                        , String.Empty
                                                        , -1
                                                        , (Guid)_payment["InternalGuid"]
                                                        , -1
                                                        , string.Empty))
                            {
                                Utils.WriteLog("obj - " + ConvertJsonToString(_payment), Utils.LogType.Debug);
                                pMessage = "Could not map Payments object";
                                return false;
                            }
                        }
                    }
                }

                // Suppliers share the debtors' account-ID slot, so they are told apart by the
                // column name passed to addLink.
                if (pAccountingData["Suppliers"] != null)
                {
                    foreach (JToken _supplier in pAccountingData["Suppliers"])
                    {
                        if (_supplier["InternalGuid"] != null)
                        {
                            // This is the only section whose link names a supplier-specific column
                            // instead of "InternalGuid".
                            if (!addLink(false, "Pastel_Supplier_InternalGuid"
                                                        , -1
                                                        , -1
                                                        , -1
                                                        , (Int32)_supplier["AccountID"]
                                                        , -1
                                                        , -1
                                                        , -1
                                                        , String.Empty
                                                        , String.Empty
                                                        , -1
                                                        , (Guid)_supplier["InternalGuid"]
                                                        , -1
                                                        , String.Empty))
                            {
                                Utils.WriteLog("obj - " + ConvertJsonToString(_supplier), Utils.LogType.Debug);
                                pMessage = "Could not map Suppliers object";
                                return false;
                            }
                        }
                    }
                }

                // Supplier invoices are linked by order number instead of a numeric ID.
                if (pAccountingData["SupplierInvoices"] != null)
                {
                    foreach (JToken _supplierInvoice in pAccountingData["SupplierInvoices"])
                    {
                        if (_supplierInvoice["InternalGuid"] != null)
                        {
                            // OrderNumber goes in the second string slot. If the property is
                            // missing, ToString is called on null and the catch reports it.
                            if (!addLink(false, "InternalGuid"
                                            , -1
                                            , -1
                                            , -1
                                            , -1
                                            , -1
                                            , -1
                                            , -1
                                            , String.Empty
                                            , _supplierInvoice["OrderNumber"].ToString()
                                            , -1
                                            , (Guid)_supplierInvoice["InternalGuid"]
                                            , -1
                                            , String.Empty))
                            {
                                Utils.WriteLog("obj - " + ConvertJsonToString(_supplierInvoice), Utils.LogType.Debug);
                                pMessage = "Could not map SupplierInvoices object";
                                return false;
                            }
                        }
                    }
                }

                // Both properties are tested here, so a credit note without a transaction ID is
                // skipped quietly instead of failing.
                if (pAccountingData["CreditNotes"] != null)
                {
                    foreach (JToken _creditNote in pAccountingData["CreditNotes"])
                    {
                        if (_creditNote["InternalGuid"] != null && _creditNote["TransactionID"] != null)
                        {
                            // Uses the shorter addLink overload without the flag and column-name
                            // arguments. Its remaining arguments line up with the Payments call,
                            // with the transaction ID in the same slot.
                            if (!addLink(-1
                                            , -1
                                            , -1
                                            , -1
                                            , -1
                                            , -1
                                            , (Int32)_creditNote["TransactionID"]
                                            , String.Empty
                                            , String.Empty
                                            , -1
                                            , (Guid)_creditNote["InternalGuid"]
                                            , -1
                                            , string.Empty))
                            {
                                Utils.WriteLog("obj - " + ConvertJsonToString(_creditNote), Utils.LogType.Debug);
                                pMessage = "Could not map CreditNotes object";
                                return false;
                            }
                        }
                    }
                }

                // Taxes are keyed by a string code, not a GUID. Items without InternalCode are
                // skipped.
                if (pAccountingData["Taxes"] != null)
                {
                    foreach (JToken _tax in pAccountingData["Taxes"])
                    {
                        if (_tax["InternalCode"] != null)
                        {
                            // An accommodation tax item is not linked; its code replaces the
                            // accommodation-tax slot of the venue details. Other taxes are linked
                            // only when TaxID is present and the name is not exactly "Zero Tax"
                            // (the comparison is case-sensitive). A zero tax item is skipped
                            // without error, and a missing Name throws into the catch.
                            if ((Boolean)_tax["AccommodationTaxItem"])
                                saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleGuid
                                                            , SdlCache.ActiveVenue.PastelCreateItemGuid
                                                            , SdlCache.ActiveVenue.PastelSupplierItemGuid
                                                            , SdlCache.ActiveVenue.PastelDebtorControlGuid
                                                            , _tax["InternalCode"].ToString());
                            else if (_tax["TaxID"] != null && _tax["Name"].ToString() != "Zero Tax")
                            {
                                // Unlike the other sections, this call passes true with the column
                                // "InternalCode". TaxID goes in the second integer slot,
                                // Guid.Empty fills the GUID slot, and the code travels in the
                                // final string.
                                if (!addLink(true
                                    , "InternalCode"
                                    , -1
                                    , (Int32)_tax["TaxID"]
                                    , -1
                                    , -1
                                    , -1
                                    , -1
                                    , -1
                                    , string.Empty
                                    , String.Empty
                                    , -1
                                    , Guid.Empty
                                    , -1
                                    , _tax["InternalCode"].ToString()))
                                {
                                    Utils.WriteLog("obj - " + ConvertJsonToString(_tax), Utils.LogType.Debug);
                                    pMessage = "Could not map Taxes object";
                                    return false;
                                }
                            }
                        }
                    }
                }

                // Products flagged as supplier items become the venue's supplier-item GUID. Every
                // other product is linked by name.
                if (pAccountingData["Products"] != null)
                {
                    foreach (JToken _product in pAccountingData["Products"])
                    {
                        if (_product["InternalGuid"] != null)
                        {
                            // The flagged GUID goes in the third argument, the supplier-item slot;
                            // the other four venue values are passed from the cache unchanged.
                            if ((Boolean)_product["SupplierItem"])
                                saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleGuid
                                                           , SdlCache.ActiveVenue.PastelCreateItemGuid
                                                           , (Guid)_product["InternalGuid"]
                                                           , SdlCache.ActiveVenue.PastelDebtorControlGuid
                                                           , SdlCache.ActiveVenue.PastelAccommodationTaxItemCode);
                            else if (!addLink(false, "InternalGuid"
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , _product["Name"].ToString()
                                                            , String.Empty
                                                            , -1
                                                            , (Guid)_product["InternalGuid"]
                                                            , -1
                                                            , String.Empty))
                            {
                                Utils.WriteLog("obj - " + ConvertJsonToString(_product), Utils.LogType.Debug);
                                pMessage = "Could not map Products object";
                                return false;
                            }
                        }
                    }
                }

                // Expense types flagged as opening-balance items become the venue's create-item
                // GUID. The rest are linked by name.
                if (pAccountingData["ExpenseTypes"] != null)
                {
                    foreach (JToken _expType in pAccountingData["ExpenseTypes"])
                    {
                        if (_expType["InternalGuid"] != null)
                        {
                            // The flagged GUID takes the second argument, the create-item slot, of
                            // saveVenueDetail.
                            if ((Boolean)_expType["OpeningBalanceItem"])
                                saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleGuid
                                                          , (Guid)_expType["InternalGuid"]
                                                          , SdlCache.ActiveVenue.PastelSupplierItemGuid
                                                          , SdlCache.ActiveVenue.PastelDebtorControlGuid
                                                          , SdlCache.ActiveVenue.PastelAccommodationTaxItemCode);
                            else if (!addLink(false, "InternalGuid"
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , -1
                                                            , _expType["Name"].ToString()
                                                            , string.Empty
                                                            , -1
                                                            , (Guid)_expType["InternalGuid"]
                                                            , -1
                                                            , string.Empty))
                            {
                                Utils.WriteLog("obj - " + ConvertJsonToString(_expType), Utils.LogType.Debug);
                                pMessage = "Could not map ExpenseTypes object";
                                return false;
                            }
                        }
                    }
                }

                // Payment types have no special flag, so every item with a GUID is linked by name.
                if (pAccountingData["PaymentTypes"] != null)
                {
                    foreach (JToken _payType in pAccountingData["PaymentTypes"])
                    {
                        if (_payType["InternalGuid"] != null)
                        {
                            // Name must be present, because ToString on a missing property throws
                            // into the catch.
                            if (!addLink(false, "InternalGuid"
                                                , -1
                                                , -1
                                                , -1
                                                , -1
                                                , -1
                                                , -1
                                                , -1
                                                , _payType["Name"].ToString()
                                                , string.Empty
                                                , -1
                                                , (Guid)_payType["InternalGuid"]
                                                , -1
                                                , string.Empty))
                            {
                                Utils.WriteLog("obj - " + ConvertJsonToString(_payType), Utils.LogType.Debug);
                                pMessage = "Could not map PaymentTypes object";
                                return false;
                            }
                        }
                    }
                }

                // Purchases follow the same rule as Products and use the same supplier-item slot.
                // This section runs after Products.
                if (pAccountingData["Purchases"] != null)
                {
                    foreach (JToken _purchase in pAccountingData["Purchases"])
                    {
                        if (_purchase["InternalGuid"] != null)
                        {
                            // The flagged GUID is passed in the third, supplier-item, argument, as
                            // in the Products section.
                            if ((Boolean)_purchase["SupplierItem"])
                                saveVenueDetail(SdlCache.ActiveVenue.PastelCashSaleGuid
                                                       , SdlCache.ActiveVenue.PastelCreateItemGuid
                                                       , (Guid)_purchase["InternalGuid"]
                                                       , SdlCache.ActiveVenue.PastelDebtorControlGuid
                                                       , SdlCache.ActiveVenue.PastelAccommodationTaxItemCode);
                            else if (!addLink(false, "InternalGuid"
                                                                , -1
                                                                , -1
                                                                , -1
                                                                , -1
                                                                , -1
                                                                , -1
                                                                , -1
                                                                , _purchase["Name"].ToString()
                                                                , String.Empty
                                                                , -1
                                                                , (Guid)_purchase["InternalGuid"]
                                                                , -1
                                                                , String.Empty))
                            {
                                Utils.WriteLog("obj - " + ConvertJsonToString(_purchase), Utils.LogType.Debug);
                                pMessage = "Could not map Purchases object";
                                return false;
                            }
                        }
                    }
                }


                // Convert.ToBoolean turns a missing SetExportDate into false. When the flag is
                // true, ExportID and AccountingType must both be present for their casts. The
                // integer is cast to the enum without a range check.
                if (Convert.ToBoolean(pAccountingData["SetExportDate"]))
                    SavePostingDate((Int32)pAccountingData["ExportID"], (Enums.ReportAccountingType)(Int32)pAccountingData["AccountingType"]);
            }
            catch (Exception ex)
            {
                // Any exception from the sections ends here, including failed casts of missing or
                // wrongly typed fields. The message is the exception text rather than a section
                // name.
                pMessage = ex.Message;
                Utils.WriteLog(ex, Utils.LogType.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the highest ID among rows with DateExported set, from the table chosen by
        /// pAccountingType. Returns -1 when no row matches, the type is not one of the three cases,
        /// or any error occurs. NOLOCK reads can include uncommitted rows.
        /// </summary>
        private static int getLastReconID(int pAccountingType)
        {
            // -1 is the sentinel that survives every path where no row is read.
            int _reconID = -1;
            try
            {
                // The using block disposes the connection on every exit, including exceptions
                // caught below.
                using (SqlConnection _reconConn = Utils.newConnection())
                {
                    string _SQL = string.Empty;

                    // Each accounting type queries its own table and ID column. ORDER BY DESC with
                    // TOP 1 returns the highest exported ID.
                    switch (pAccountingType)
                    {
                        // MonthEnd reads SdlAccountingExports by AccountingExportID.
                        case (int)Enums.ReportAccountingType.MonthEnd:
                            _SQL += @"SELECT TOP 1 AccountingExportID FROM SdlAccountingExports (NOLOCK) WHERE DateExported IS NOT NULL ORDER BY AccountingExportID DESC";
                            break;
                        // DayEnd reads SdlMonthEnds by MonthEndID.
                        case (int)Enums.ReportAccountingType.DayEnd:
                            _SQL += @"SELECT TOP 1 MonthEndID FROM SdlMonthEnds (NOLOCK) WHERE DateExported IS NOT NULL ORDER BY MonthEndID DESC";
                            break;
                        // CloseAndPost reads SdSalesRecon by SalesReconID.
                        case (int)Enums.ReportAccountingType.CloseAndPost:
                            _SQL += @"SELECT TOP 1 SalesReconID FROM SdSalesRecon (NOLOCK) WHERE DateExported IS NOT NULL ORDER BY SalesReconID DESC";
                            break;
                        // An unmatched type leaves _SQL empty. ExecuteReader then throws for the
                        // empty command text, the catch logs it, and the method returns -1.
                        default:
                            break;
                    }

                    // The connection is opened only after the query text is chosen, right before
                    // the command executes.
                    using (SqlCommand _cmd = new SqlCommand(_SQL, _reconConn))
                    {
                        //Open the connection to the database
                        _reconConn.Open();
                        // The reader is disposed before the command and connection, in reverse
                        // order of the using blocks.
                        using (SqlDataReader reader = _cmd.ExecuteReader())
                        {
                            // TOP 1 yields at most one row. With none, Read returns false and the
                            // -1 stays.
                            if (reader.Read())
                                _reconID = Utils.SQLGetId(reader, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a caller cannot tell a database failure from having
                // no exported rows; both return -1.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            // Any non-negative result is the latest exported ID; -1 means none was found or the
            // query failed.
            return _reconID;
        }
    }
}
