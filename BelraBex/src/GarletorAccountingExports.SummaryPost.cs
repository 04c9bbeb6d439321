/*
 * Builds the accounting post payload for one export period and saves the period's tax invoice
 * through the accounting web API. getMapping loads the GL-account mappings that TaxInvoicesNew
 * uses to pick an item for each line. PostToSummary fills a JObject section by section: Taxes,
 * Debtors and TaxInvoices first, then, when the period has not been exported before, Payments,
 * Suppliers, SupplierInvoices, CreditNotes and ExpenseAllocations. It stops with false at the
 * first step that fails. The static fields mIsPost and mRePost are shared across calls, and only
 * the catch blocks reset them to false.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using Utils = SBase.Utils;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Returns one mapping per joined database row, followed by a fallback entry built from the
        /// active venue. On an exception pMessage holds the error and the list keeps only the rows
        /// read so far, possibly without the fallback, so callers treat a non-empty pMessage as
        /// failure.
        /// </summary>
        public static List<PastelMapping> getMapping(out string pMessage)
        {
            List<PastelMapping> result = new List<PastelMapping>();
            pMessage = string.Empty;

            try
            {
                string str =
                    "SELECT GarletorPastelMappings.Pastel_InternalID, GarletorPastelMappings.GLAccount, PaymentTypeID, ExpenseTypeID, ProductID, LevyID, InternalGuid, GarletorPastelMappings.Purchase_ProductID FROM GarletorPastelMappings INNER JOIN GarletorGLCodes ON GarletorGLCodes.GLAccount=GarletorPastelMappings.GLAccount";
                // The inner join drops mappings whose GL account has no row in GarletorGLCodes.
                PastelMapping m = new PastelMapping();
                using (SqlConnection c = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(str, c))
                    {
                        // A timeout of 0 lets the query run without a time limit.
                        cmd.CommandTimeout = 0;
                        c.Open();
                        SqlDataReader r = cmd.ExecuteReader();
                        while (r.Read())
                        {
                            // A new instance is created for each row; reusing one object would
                            // fill the list with references to a single, last-read mapping.
                            m = new PastelMapping();
                            m.Pastel_InternalID = Utils.SQLGetId(r, 0);
                            m.GLAccount = Utils.SQLGetString(r, 1);
                            m.PaymentTypeID = Utils.SQLGetId(r, 2);
                            m.ExpenseTypeID = Utils.SQLGetId(r, 3);
                            m.ProductID = Utils.SQLGetId(r, 4);
                            m.LevyID = Utils.SQLGetId(r, 5);
                            m.InternalGuid = Utils.SQLGetGuid(r,6);
                            m.Purchase_ProductID = Utils.SQLGetId(r, 7);
                            result.Add(m);
                        }
                    }
                }

                // The fallback has GLAccount "Undefined", so line items whose code is "Undefined"
                // still find a mapping. Because it is added last, a database row with the same
                // account wins wherever the first match is taken.
                m = new PastelMapping();
                m.Pastel_InternalID = GarletorCache.ActiveVenue.PastelCreateItemID;
                m.GLAccount = "Undefined";
                m.InternalGuid = GarletorCache.ActiveVenue.PastelCreateItemGuid;
                result.Add(m);
            }
            catch (Exception ex)
            {
                pMessage = ex.Message;
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            return result;
        }
        
        #region WEB API EXPORTS

        /// <summary>
        /// Wraps the JObject overload and serializes the result with ConvertJsonToString only on
        /// success; on failure pAccData keeps the caller's value. For ExportID &lt;= 0 the inner
        /// call succeeds without building anything, so the empty object created here is what gets
        /// serialized.
        /// </summary>
        public static bool PostToSummary(Structs.AccountingPostData pData, ref string pAccData, out string pMessage)
        {
            JObject pAccObj = new JObject();

            if (PostToSummary(pData, ref pAccObj, out pMessage))
            {
                pAccData = ConvertJsonToString(pAccObj);
                return true;
            }

            return false;
        }

        /// <summary>
        /// An ExportID of zero or less counts as success with nothing posted, and pAccData is
        /// returned untouched.
        /// </summary>
        public static bool PostToSummary(Structs.AccountingPostData pData, 
            ref JObject pAccData, out string pMessage)
        {
            pMessage = string.Empty;
            if (pData.ExportID <= 0){
                return true;
            }
            JArray jsonArray = new JArray();
            JObject jsonClass = new JObject();
            bool result = true;

            try
            {
                // Taxes are prepared before anything else; a failure is thrown into the catch so
                // the post flags are cleared and the log records it.
                if (!setTaxTypeID(ref pData, true, ref jsonArray))
                {
                    throw new Exception("Could not save taxes");
                }

                jsonClass["Taxes"] = jsonArray;
            }
            catch (Exception ex)
            {
                pMessage = ex.Message;
                mIsPost = mRePost = false;
                Utils.WriteLog(ex, Utils.LogType.Error);
                return false;
            }

            try
            {
                pMessage = "";
                mIsPost = true;

                List<JObject> linkData;
                // A period counts as a repost when its row in the matching table already has
                // DateExported set. Report types not listed leave mRePost holding the value from
                // an earlier call.
                switch (pData.ReportAccountingType)
                {
                    case Enums.ReportAccountingType.CloseAndPost:
                        mRePost = Utils.CountRows("GarletorAccountingExports", "WHERE DateExported IS NOT NULL AND AccountingExportID=" + pData.ExportID) > 0;
                        break;
                    case Enums.ReportAccountingType.MonthEnd:
                        mRePost = Utils.CountRows("GarletorMonthEnds", "WHERE DateExported IS NOT NULL AND MonthEndID=" + pData.ExportID) > 0;
                        break;
                    case Enums.ReportAccountingType.DayEnd:
                        mRePost = Utils.CountRows("SdSalesRecon", "WHERE DateExported IS NOT NULL AND SalesReconID=" + pData.ExportID) > 0;
                        break;
                }

                linkData = new List<JObject>();
                // Debtors writes its own message into pMessage, and that message is returned to
                // the caller on failure.
                if (!Debtors(pData.ExportID, ref linkData, out pMessage))
                {
                    return false;
                }

                jsonArray = new JArray();
                foreach (JObject jo in linkData)
                {
                    jsonArray.Add(jo);
                }

                jsonClass["Debtors"] = jsonArray;

                // pMessage is overwritten here. Because getMapping always appends the fallback
                // entry when it succeeds, an empty list only occurs together with an error.
                List<PastelMapping> pastelMapping = getMapping(out pMessage);
                if ((pastelMapping == null) || pastelMapping.Count <= 0 || !string.IsNullOrEmpty(pMessage))
                {
                    if (string.IsNullOrEmpty(pMessage))
                        pMessage = "Error loading mapping codes";
                    return false;
                }

                JObject jsonObject = new JObject();
                // If no line item matches a mapping, TaxInvoicesNew still succeeds and returns a
                // header without ID or Lines, and that header is added to TaxInvoices.
                if (!TaxInvoicesNew(pData, pastelMapping, ref jsonObject, out pMessage))
                {
                    return false;
                }
                jsonArray = new JArray();
                jsonArray.Add(jsonObject);
                jsonClass["TaxInvoices"] = jsonArray;
                // This sends mRePost, so the field is true only when the period was already
                // exported.
                jsonClass["IsRepost"] = mRePost;

                // A repost sends only Taxes, Debtors and TaxInvoices. Payments, the supplier
                // sections and the posting-date save run only on the first export of a period.
                if (!mRePost)
                {
                    if (!GarletorCache.ActiveVenue.PastelExcludePayments)
                    {
                        linkData = new List<JObject>();
                        if (!PaymentsNew(pData, pastelMapping, ref linkData, out pMessage))
                        {
                            return false;
                        }

                        jsonArray = new JArray();
                        foreach (JObject jo in linkData)
                        {
                            jsonArray.Add(jo);
                        }

                        jsonClass["Payments"] = jsonArray;
                    }

                    // Supplier data is included for every type except CloseAndPost, and for
                    // CloseAndPost only when ExportID is above 1. For example, CloseAndPost with
                    // ExportID 1 skips it, while ExportID 2 includes it.
                    if (pData.ExportID > 1 || (pData.ReportAccountingType !=
                            Enums.ReportAccountingType.CloseAndPost))
                    {
                        linkData = new List<JObject>();
                        // The same ExportID is passed as both range bounds, so only this one
                        // export is covered.
                        if (!Suppliers(true, ref linkData, pData.ExportID, pData.ExportID, out pMessage, pData.ReportAccountingType))
                        {
                            return false;
                        }

                        jsonArray = new JArray();
                        foreach (JObject jo in linkData)
                        {
                            jsonArray.Add(jo);
                        }

                        jsonClass["Suppliers"] = jsonArray;

                        linkData = new List<JObject>();
                        if (!SupplierInvoicesNew(pData, ref linkData, out pMessage))
                        {
                            return false;
                        }

                        jsonArray = new JArray();
                        foreach (JObject jo in linkData)
                        {
                            jsonArray.Add(jo);
                        }

                        jsonClass["SupplierInvoices"] = jsonArray;

                        linkData = new List<JObject>();
                        if (!CreditNotesNew(pData, pastelMapping, ref linkData, out pMessage))
                        {
                            return false;
                        }

                        jsonArray = new JArray();
                        foreach (JObject jo in linkData)
                        {
                            jsonArray.Add(jo);
                        }

                        jsonClass["CreditNotes"] = jsonArray;

                        // Expense allocations are sent only to Xero, matching TaxInvoicesNew,
                        // which leaves allocation lines out of the invoice for Xero.
                        if (GarletorCache.ActiveVenue.AccountingSystem == (int)Enums.AccountingSystem.Xero)
                        {
                            if (!ExpenseAllocations(true, ref linkData, pData.ExportID, pData.ExportID, out pMessage, -1))
                            {
                                return false;
                            }

                            jsonArray = new JArray();
                            foreach (JObject jo in linkData)
                            {
                                jsonArray.Add(jo);
                            }

                            jsonClass["ExpenseAllocations"] = jsonArray;
                        }
                    }

                    // For systems other than Xero the posting date is stored here. For Xero the
                    // Taxes section is rebuilt with Taxes(), replacing the array set at the start.
                    if (GarletorCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Xero)
                    {
                        SavePostingDate(pData.ExportID, pData.ReportAccountingType);
                    }
                    else
                    {
                        jsonArray = new JArray();
                        Taxes(ref jsonArray);
                        jsonClass["Taxes"] = jsonArray;
                    }
                }
            }
            catch (Exception ex)
            {
                pMessage = ex.Message;
                mIsPost = mRePost = false;
                Utils.WriteLog(ex, Utils.LogType.Error);
                return false;
            }

            // The payload is handed back only after every step has succeeded, together with its
            // export id and accounting type as an integer. SetExportDate is sent as false.
            pAccData = jsonClass;
            pAccData["SetExportDate"] = false;
            pAccData["ExportID"] = pData.ExportID;
            pAccData["AccountingType"] = (int)pData.ReportAccountingType;
            return result;
        }

        /// <summary>
        /// Runs the same DateExported checks as PostToSummary and returns the answer without
        /// touching mRePost. Any other report type returns false.
        /// </summary>
        public static bool CheckIsRepost(Enums.ReportAccountingType pReportAccountingType, int pExportID)
        {
            switch (pReportAccountingType)
            {
                case Enums.ReportAccountingType.CloseAndPost:
                    return Utils.CountRows("GarletorAccountingExports", "WHERE DateExported IS NOT NULL AND AccountingExportID=" + pExportID) > 0;
                case Enums.ReportAccountingType.MonthEnd:
                    return Utils.CountRows("GarletorMonthEnds", "WHERE DateExported IS NOT NULL AND MonthEndID=" + pExportID) > 0;
                case Enums.ReportAccountingType.DayEnd:
                    return Utils.CountRows("SdSalesRecon", "WHERE DateExported IS NOT NULL AND SalesReconID=" + pExportID) > 0;
                default:
                    return false;
            }
        }


        /// <summary>
        /// Builds one tax invoice from the period's chargeable line items. For systems other than
        /// Xero it saves the invoice through the web API, replaces pObjClass with the saved result
        /// and records a link to the export. For Xero it returns the built object unsaved, for the
        /// payload.
        /// </summary>
        static bool TaxInvoicesNew(Structs.AccountingPostData pData, List<PastelMapping> pMappings,  ref JObject pObjClass, out string pMessage)
        {
            pMessage = string.Empty;
            try
            {
                // The value is looked up before the header is built but is written as ID only when
                // the invoice has at least one line.
                int sageID = getSageID(pData.ExportID, "Post_InvoiceID");
                pObjClass = new JObject();
                pObjClass["InvoiceID"] = pData.ExportID;
                pObjClass["InternalGuid"] = getInternalGuid(pData.ExportID, "Post_InvoiceID");
                pObjClass["DueDate"] = pData.ExportDate;
                // Date copies DueDate, so both carry the export date.
                pObjClass["Date"] = pObjClass["DueDate"];
                pObjClass["Reference"] = "Post " + pData.ExportID.ToString();
                pObjClass["CustomerId"] = GarletorCache.ActiveVenue.PastelGuestControlID;
                pObjClass["CustomerGuid"] = GarletorCache.ActiveVenue.PastelDebtorControlGuid;
                pObjClass["Debtor"] = GarletorCache.ActiveVenue.PastelDebtorControlAccount;

                // A line is kept only if some mapping for its GL code has no payment type and
                // either no expense type or one that is not opening balance, cash mismatch, change
                // issued, cash back, cash pickup or a refund.
                List<Structs.AccountingLineItem> garletorInvLines = pData.LineItems.Where(L => pMappings.Any(M => M.GLAccount == L.GLCode && M.PaymentTypeID <= 0 && (M.ExpenseTypeID <= 0 || (M.ExpenseTypeID != (int)Enums.PastelExpenseMapping.OpeningBalance && M.ExpenseTypeID != (int)Enums.PastelExpenseMapping.CashMismatch  && M.ExpenseTypeID != (int)Enums.PastelExpenseMapping.ChangeIssued && M.ExpenseTypeID != (int)Enums.PastelExpenseMapping.CashBack && M.ExpenseTypeID != (int)Enums.PastelExpenseMapping.CashPickup && !GarletorCache.IsRefund(M.ExpenseTypeID))))).ToList();

                JArray jsonArray = new JArray();
            
                for (int i = 0; i < garletorInvLines.Count; ++i)
                {
                    // Allocation lines are left out of the invoice for Xero.
                    if (GarletorCache.ActiveVenue.AccountingSystem == (int)Enums.AccountingSystem.Xero && garletorInvLines[i].IsAllocation)
                        continue;
                    //Find the mapping for this item
                    List<PastelMapping> subset = pMappings.Where(M=> M.GLAccount == garletorInvLines[i].GLCode.ToString()).ToList();
                    if (subset == null || subset.Count <= 0)
                    {
                        continue;
                    }
                    JObject jsonClass = new JObject();

                    jsonClass["LineType"] = (int)Enums.PastelAccountingLineType.Item;
                    jsonClass["Description"] = garletorInvLines[i].GLDescription;
                    if (string.IsNullOrEmpty(jsonClass["Description"].ToString()))
                    {
                        jsonClass["Description"] = "Undefined";
                    }
                    jsonClass["Quantity"] = 1;
                    // When several mappings share a GL account, the first in list order supplies
                    // the item id and guid.
                    jsonClass["SelectionId"] = subset[0].Pastel_InternalID;
                    jsonClass["SelectionGuid"] = subset[0].InternalGuid;
                    // Amounts are rounded to cents with midpoints away from zero, so 12.345
                    // becomes 12.35 and -12.345 becomes -12.35.
                    jsonClass["UnitPriceInclusive"] = Math.Round(garletorInvLines[i].Amount, 2, MidpointRounding.AwayFromZero);
                    jsonClass["Total"] = jsonClass["UnitPriceInclusive"];
                    jsonClass["UnitPriceExclusive"] = Math.Round(garletorInvLines[i].AmountExl, 2, MidpointRounding.AwayFromZero);
                    jsonClass["Exclusive"] = jsonClass["UnitPriceExclusive"];
                    jsonClass["Tax"] = Math.Round(garletorInvLines[i].TaxAmount, 2, MidpointRounding.AwayFromZero);
                    jsonClass["TaxPercentageNonDivided"] = garletorInvLines[i].TaxPerc;
                    // The percentage is stored both as given and as a fraction; a TaxPerc of 15
                    // gives 0.15.
                    jsonClass["TaxPercentage"] = garletorInvLines[i].TaxPerc / 100d;
                    jsonClass["TaxTypeId"] = getTaxTypeID(garletorInvLines[i].TaxTypeID, Convert.ToDouble(jsonClass["TaxPercentageNonDivided"]));
                    bool isZeroTax = false;
                    // Xero marks zero tax by the code "NONE"; other systems mark it by comparing
                    // the resolved tax type id with the venue's zero-tax item id.
                    if (GarletorCache.ActiveVenue.AccountingSystem == (int)Enums.AccountingSystem.Xero)
                    {
                        isZeroTax = garletorInvLines[i].TaxTypeCode == "NONE";
                    }
                    else
                    {
                        isZeroTax = (int) jsonClass["TaxTypeId"] == GarletorCache.ActiveVenue.PastelZeroTaxItemID;
                    }
                    if (isZeroTax)
                    {
                        // For zero-tax lines the exclusive amount is set to the inclusive one and
                        // the tax to zero, so the line carries no tax amount.
                        jsonClass["UnitPriceExclusive"] = jsonClass["UnitPriceInclusive"];
                        jsonClass["Exclusive"] = jsonClass["UnitPriceExclusive"];
                        jsonClass["Tax"] = decimal.Zero;
                        jsonClass["TaxPercentageNonDivided"] = 0.0;
                        jsonClass["TaxPercentage"] =0.0;
                        jsonClass["TaxTypeCode"] = "NONE";
                    }
                    // This runs after the zero-tax branch, so the line's own tax type code is what
                    // is sent in every case.
                    jsonClass["TaxTypeCode"] = garletorInvLines[i].TaxTypeCode;
                    jsonClass["ExpenseTypeID"] = subset[0].ExpenseTypeID;
                    jsonClass["PaymentTypeID"] = subset[0].PaymentTypeID;
                    jsonClass["Code"] = garletorInvLines[i].GLCode;
                    jsonClass["IsCharge"] = true;
                    jsonClass["TaxID"] = garletorInvLines[i].TaxTypeID;
                    if (string.IsNullOrEmpty(jsonClass["Code"].ToString()))
                    {
                        jsonClass["Code"] = "Undefined";
                    }

                    // A line described as "Opening Balance" that has no code is sent under "Open
                    // Bal" and flagged as an opening balance item.
                    if (garletorInvLines[i].GLDescription == "Opening Balance" && jsonClass["Code"].ToString() == "Undefined")
                    {
                        jsonClass["Code"] = "Open Bal";
                        jsonClass["OpeningBalanceItem"] = true;
                    }
                    
                    jsonArray.Add(jsonClass);
                }

                // With no lines nothing is saved, and success is returned with only the header
                // fields.
                if (jsonArray.Count <= 0)
                {
                    return true;
                }

                pObjClass["ID"] = sageID;
                pObjClass["Lines"] = jsonArray;
                string outStr = "";
                if (GarletorCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Xero)
                {
                    // The invoice is passed through fixSageQTYBug before sending. On failure the
                    // response text in outStr becomes the error message.
                    if (!getWebResponse("TaxInvoice/Save", fixSageQTYBug(pObjClass), ref outStr, Convert.ToInt32(pObjClass["InvoiceID"]), false))
                    {
                        
                        pMessage = outStr;
                        return false;
                    }
                    // The parsed response replaces the built object, so the ID used for the link
                    // and returned to PostToSummary is the one the API gave back.
                    pObjClass = JObject.Parse(outStr);

                    if (!addLink((int)pObjClass["ID"], -1, -1, -1, -1, -1, -1, "", "", -1, Guid.Empty , pData.ExportID, ""))
                    {
                        pMessage = "Could not map object";
                        return false;
                    }
                }
            }
            catch(Exception ex)
            {
                pMessage = ex.Message;
                Utils.WriteLog(ex, Utils.LogType.Error);
                return false;
            }

            return true;
        }

        #endregion
    }
}
