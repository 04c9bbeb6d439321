/*
 * Posts one accounting record to the web service of the active venue's accounting system and
 * reports whether the post succeeded. For Sage One Accounting the caller's JSON object is trimmed,
 * given an ID from getSageID and sent as a single object. For Evolution the record is reshaped
 * into one or more staging rows, chosen by the request URL, and sent as a JSON array with a
 * hand-built Basic authorization header. Records whose ID is already positive are handed back
 * without any request. A successful Evolution document header triggers a second, recursive post of
 * its lines, and that second result decides the return value. All branches read venue settings
 * from GarletorCache.ActiveVenue and base URLs and the API key from class fields.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Data;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Returns true when a post got a non-empty reply that passed the system's checks, or when
        /// a rule decides no post is needed. pResponse then holds the server reply, the record
        /// itself, or the error text from a failed request. pExportID only tags log entries, and
        /// pCheckDuplicate is passed on to getSageID and to the recursive line posts.
        /// </summary>
        private static Boolean getWebResponse(string pRequestUrl, JObject pOriginalData, ref String pResponse, int pExportID = 0, Boolean pCheckDuplicate = false)
        {
            // Inside the try this flag first means "response was empty" and is inverted after the
            // try. An exception that skips the reset therefore ends as false, as does an empty
            // reply.
            Boolean lResult = true;
            // For Sage this is the single object that is posted. For Evolution it ends up as the
            // last staging row built and is only written to the log when a post fails.
            JObject lRequestData = null;
            // Evolution staging rows are collected here. The array is created at declaration, so
            // it is never null when the body is built.
            JArray lRequestDataArray = new JArray();
            // The URL stays empty when the venue uses neither of the two systems handled below,
            // and then no body is prepared either.
            String lUrl = "";
            try
            {
                // Cleared first so that, if the request throws before any reply is read, the error
                // handler sees an empty string rather than the caller's old value.
                pResponse = "";
                string lUsername = "";
                string lPassword = "";
                if (GarletorCache.ActiveVenue.AccountingSystem == (int)Enums.AccountingSystem.SageOneAccounting)
                {
                    // This is the caller's own JObject, not a copy, so the trimming and the ID
                    // assignment below also change pOriginalData for the caller.
                    lRequestData = pOriginalData;
                    if (lRequestData["Name"] != null) lRequestData["Name"] = lRequestData["Name"].ToString().Trim();
                    if (lRequestData["Description"] != null) lRequestData["Description"] = lRequestData["Description"].ToString().Trim();
                    // The endpoint path from pRequestUrl is appended to mBaseUrl, and the API key
                    // and company ID travel in the query string.
                    lUrl = mBaseUrl + pRequestUrl + "?apikey=" + mApikey + "&companyid=" + GarletorCache.ActiveVenue.PastelCompanyID;
                    // Whatever getSageID returns for this record, endpoint and duplicate flag
                    // overwrites ID before the object is posted.
                    lRequestData["ID"] = getSageID(lRequestData, pRequestUrl, pCheckDuplicate);
                    // Only for tax type endpoints does a nonzero ID stop the post: the record with
                    // its ID is returned as the response with true. Other endpoints post even when
                    // an ID was found.
                    if ((Convert.ToInt32(lRequestData["ID"]) != 0) && (pRequestUrl.StartsWith("TaxType/")))
                    {
                        pResponse = lRequestData.ToString();
                        return true;
                    }
                }
                else if (GarletorCache.ActiveVenue.AccountingSystem == (int)Enums.AccountingSystem.Evolution)
                {
                    // Starts as an empty object so that lData is never null after the switch, even
                    // when a lines case adds no rows.
                    JObject lData = new JObject();
                    // Every listed case first returns true, with the unchanged record serialized
                    // into pResponse, when the record's ID is positive. Such a record is not sent
                    // again, and no request is made.
                    switch (pRequestUrl)
                    {
                        case "Customer/Save":
                            if ((int)pOriginalData["ID"] > 0)
                            {
                                pResponse = JsonConvert.SerializeObject(pOriginalData);
                                return true;
                            }
                            // Customers and suppliers both go to the client staging endpoint; only
                            // the way Account is filled differs.
                            lUrl = mBaseEvolutionUrl + "RaldeTixStagingClient";
                            lData = new JObject();
                            // AccountNumber is kept only when AccountID is positive. Otherwise
                            // ReservationID and ContactID are joined with a slash, so 1523 and 77
                            // give "1523/77"; with no reservation the Name is used. Each choice
                            // goes through GetStringMax with 21.
                            lData["Account"] = GetStringMax((pOriginalData["AccountNumber"]), 21);
                            if ((int)pOriginalData["AccountID"] <= 0)
                            {
                                if ((int)pOriginalData["ReservationID"] > 0)
                                    lData["Account"] = GetStringMax((pOriginalData["ReservationID"]) + "/" + (pOriginalData["ContactID"]), 21);
                                else
                                    lData["Account"] = GetStringMax(pOriginalData["Name"], 21);
                            }
                            lData["ClientID"] = 0; //we can ignore
                            lData["Name"] = GetStringMax(pOriginalData["Name"], 150);
                            lData["LodgeID"] = GarletorCache.ActiveVenue.VenueID;
                            // Physical address fields and ContactPerson are always sent empty.
                            // Only the postal fields are mapped, and PostalAddress03 goes into the
                            // postal code field.
                            lData["PhysAddress1"] = "";
                            lData["PhysAddress2"] = "";
                            lData["PhysAddress3"] = "";
                            lData["PhysPCode"] = "";
                            lData["PostAddress1"] = GetStringMax(pOriginalData["PostalAddress01"], 40);
                            lData["PostAddress2"] = GetStringMax(pOriginalData["PostalAddress02"], 40);
                            lData["PostPCode"] = GetStringMax(pOriginalData["PostalAddress03"], 15);
                            // The telephone field is filled from Mobile, not from another phone
                            // field.
                            lData["Telephone"] = GetStringMax(pOriginalData["Mobile"], 25);
                            lData["Fax"] = ""; //not available
                            lData["TaxNumber"] = GetStringMax(pOriginalData["TaxReference"], 40);
                            lData["Email"] = GetStringMax(pOriginalData["Email"], 200);
                            lData["ContactPerson"] = "";
                            // Every staging row built in this switch starts with BL_Status 0 and
                            // empty BL_StatusDescription and BL_Reason.
                            lData["BL_Status"] = 0;
                            lData["BL_StatusDescription"] = "";
                            lData["BL_Reason"] = "";
                            // A customer produces exactly one staging row.
                            lRequestDataArray.Add(lData);
                            break;
                        case "TaxInvoice/Save":
                            if ((int)pOriginalData["ID"] > 0)
                            {
                                pResponse = JsonConvert.SerializeObject(pOriginalData);
                                return true;
                            }
                            // The invoice header goes to the document header endpoint, and its
                            // lines follow later in a separate post to the document lines
                            // endpoint.
                            lUrl = mBaseEvolutionUrl + "RaldeTixStagingDocHeader";
                            lData = new JObject();
                            // Invoice records use the keys AccID and ResID, not the AccountID and
                            // ReservationID used for customers. Without an account or a
                            // reservation, the fixed account "Cash Sales" is used.
                            lData["CustomerAcc"] = GetStringMax(pOriginalData["AccountNumber"], 20);
                            if ((int)pOriginalData["AccID"] <= 0) {
                                if ((int)pOriginalData["ResID"] > 0)
                                    lData["CustomerAcc"] = GetStringMax((pOriginalData["ResID"]) + "/" + (pOriginalData["ContactID"]), 20);
                                else
                                    lData["CustomerAcc"] = "Cash Sales";                                
                            }                            
                            lData["DocType"] = 4; // 4 = Invo
                            // The header number comes from InvoiceID, and the matching lines case
                            // uses the same InvoiceID and LodgeID for each line row.
                            lData["Docnumber"] = GetStringMax(pOriginalData["InvoiceID"], 50);
                            lData["LodgeID"] = GarletorCache.ActiveVenue.VenueID;
                            // DocState 4 and TaxInclusive 1 are fixed on the invoice, customer
                            // return and supplier invoice headers alike.
                            lData["DocState"] = 4;
                            lData["DocDescription"] = GetStringMax(pOriginalData["Reference"], 50);
                            lData["DocDate"] = pOriginalData["Date"];
                            lData["DocOrderNum"] = GetStringMax(pOriginalData["ResID"], 50);
                            lData["TaxInclusive"] = 1;
                            // Header totals are summed from the lines, not read from the record.
                            // Lines with Exclusive 100 and 50, Tax 15 and 7.5 and Total 115 and
                            // 57.5 give 150, 22.5 and 172.5. An empty Lines array gives three
                            // zeros.
                            JArray lLines = (JArray)pOriginalData["Lines"];
                            decimal lTotalAmount = lLines.Sum(T => (decimal)T["Exclusive"]);
                            decimal lTotalTaxAmount = lLines.Sum(T => (decimal)T["Tax"]);
                            decimal lTotalIncAmount = lLines.Sum(T => (decimal)T["Total"]);
                            lData["OrderExclTotal"] = lTotalAmount;
                            lData["OrderTaxTotal"] = lTotalTaxAmount;
                            lData["OrderInclTotal"] = lTotalIncAmount;
                            lData["CustomerName"] = "";
                            lData["Address1"] = "";
                            lData["Address2"] = "";
                            lData["Postal1"] = "";
                            lData["Postal2"] = "";
                            lData["Postal3"] = "";
                            lData["TaxNumber"] = "";
                            lData["PaymentCode"] = "";
                            lData["BL_Status"] = 0;
                            lData["BL_StatusDescription"] = "";
                            lData["BL_Reason"] = "";
                            lRequestDataArray.Add(lData);
                            break;
                        case "TaxInvoiceLines/Save":
                            if ((int)pOriginalData["ID"] > 0)
                            {
                                pResponse = JsonConvert.SerializeObject(pOriginalData);
                                return true;
                            }
                            lUrl = mBaseEvolutionUrl + "RaldeTixStagingDocLines";
                            // When Lines is empty no row is added, but the empty array is still
                            // serialized to "[]" and posted.
                            if (((JArray)pOriginalData["Lines"]).Count > 0)
                            {
                                // Line numbers restart at 1 on each call and follow array order,
                                // so the third line gets LineID 3.
                                int lLineID = 1;
                                foreach (JObject lLineData in pOriginalData["Lines"])
                                {
                                    lData = new JObject();
                                    // InvIDLine 0, ModuelID 1 and LineTaxTypeID 1 are the same on
                                    // every line, whatever the line data holds.
                                    lData["InvIDLine"] = 0;
                                    lData["DocNumber"] = GetStringMax(pOriginalData["InvoiceID"], 50);
                                    lData["LodgeID"] = GarletorCache.ActiveVenue.VenueID;
                                    lData["ModuelID"] = 1;
                                    lData["LineID"] = lLineID++;
                                    lData["LineDescription"] = GetStringMax(lLineData["Description"], 100);
                                    lData["LineQuantity"] = lLineData["Quantity"];
                                    lData["LineNote"] = "";
                                    lData["LinePriceExcl"] = lLineData["UnitPriceExclusive"];
                                    lData["LinePriceIncl"] = lLineData["UnitPriceInclusive"];
                                    // The unit cost is filled with the same exclusive unit price
                                    // as LinePriceExcl.
                                    lData["LineUnitCost"] = lLineData["UnitPriceExclusive"];
                                    lData["LineGLAccount"] = GetStringMax(lLineData["Code"], 50);
                                    lData["LineTaxTypeID"] = 1;
                                    // The tax rate is copied as given in TaxPercentageNonDivided,
                                    // without any conversion here.
                                    lData["LineTaxRate"] = lLineData["TaxPercentageNonDivided"];
                                    lData["LineQtyTotalInc"] = lLineData["Total"];
                                    lData["LineQtyTotalExc"] = lLineData["Exclusive"];
                                    lData["LineQtyTaxAmount"] = lLineData["Tax"];
                                    lData["BL_Status"] = 0;
                                    lData["BL_StatusDescription"] = "";
                                    lData["BL_Reason"] = "";
                                    lRequestDataArray.Add(lData);
                                }
                            }
                            break;
                        case "CustomerReturn/Save":
                            if ((int)pOriginalData["ID"] > 0)
                            {
                                pResponse = JsonConvert.SerializeObject(pOriginalData);
                                return true;
                            }
                            // A customer return builds the same header as a tax invoice, with the
                            // same account fallback and line totals; only DocType differs.
                            lUrl = mBaseEvolutionUrl + "RaldeTixStagingDocHeader";
                            lData = new JObject();
                            lData["CustomerAcc"] = GetStringMax(pOriginalData["AccountNumber"], 20);
                            if ((int)pOriginalData["AccID"] <= 0)
                            {
                                if ((int)pOriginalData["ResID"] > 0)
                                    lData["CustomerAcc"] = GetStringMax((pOriginalData["ResID"]) + "/" + (pOriginalData["ContactID"]), 20);
                                else
                                    lData["CustomerAcc"] = "Cash Sales";
                            }
                            lData["DocType"] = 1; // 1 = Credit
                            lData["Docnumber"] = GetStringMax(pOriginalData["InvoiceID"], 50);
                            lData["LodgeID"] = GarletorCache.ActiveVenue.VenueID;
                            lData["DocState"] = 4;
                            lData["DocDescription"] = GetStringMax(pOriginalData["Reference"], 50);
                            lData["DocDate"] = pOriginalData["Date"];
                            lData["DocOrderNum"] = GetStringMax(pOriginalData["ResID"], 50);
                            lData["TaxInclusive"] = 1;
                            JArray lLinesCred = (JArray)pOriginalData["Lines"];
                            // Same summing as for invoices: each total is the sum over all lines,
                            // and zero when there are none.
                            decimal lTotalAmountCred = lLinesCred.Sum(T => (decimal)T["Exclusive"]);
                            decimal lTotalTaxAmountCred = lLinesCred.Sum(T => (decimal)T["Tax"]);
                            decimal lTotalIncAmountCred = lLinesCred.Sum(T => (decimal)T["Total"]);
                            lData["OrderExclTotal"] = lTotalAmountCred;
                            lData["OrderTaxTotal"] = lTotalTaxAmountCred;
                            lData["OrderInclTotal"] = lTotalIncAmountCred;
                            lData["CustomerName"] = "";
                            lData["Address1"] = "";
                            lData["Address2"] = "";
                            lData["Postal1"] = "";
                            lData["Postal2"] = "";
                            lData["Postal3"] = "";
                            lData["TaxNumber"] = "";
                            lData["PaymentCode"] = "";
                            lData["BL_Status"] = 0;
                            lData["BL_StatusDescription"] = "";
                            lData["BL_Reason"] = "";
                            lRequestDataArray.Add(lData);
                            break;
                        case "CustomerReturnLines/Save":
                            if ((int)pOriginalData["ID"] > 0)
                            {
                                pResponse = JsonConvert.SerializeObject(pOriginalData);
                                return true;
                            }
                            // Return lines are mapped exactly like invoice lines and are numbered
                            // from 1 in the same way.
                            lUrl = mBaseEvolutionUrl + "RaldeTixStagingDocLines";
                            if (((JArray)pOriginalData["Lines"]).Count > 0)
                            {
                                int lLineID = 1;
                                foreach (JObject lLineData in pOriginalData["Lines"])
                                {
                                    lData = new JObject();
                                    lData["InvIDLine"] = 0;
                                    lData["DocNumber"] = GetStringMax(pOriginalData["InvoiceID"], 50);
                                    lData["LodgeID"] = GarletorCache.ActiveVenue.VenueID;
                                    lData["ModuelID"] = 1;
                                    lData["LineID"] = lLineID++;
                                    lData["LineDescription"] = GetStringMax(lLineData["Description"], 100);
                                    lData["LineQuantity"] = lLineData["Quantity"];
                                    lData["LineNote"] = "";
                                    lData["LinePriceExcl"] = lLineData["UnitPriceExclusive"];
                                    lData["LinePriceIncl"] = lLineData["UnitPriceInclusive"];
                                    lData["LineUnitCost"] = lLineData["UnitPriceExclusive"];
                                    lData["LineGLAccount"] = GetStringMax(lLineData["Code"], 50);
                                    lData["LineTaxTypeID"] = 1;
                                    lData["LineTaxRate"] = lLineData["TaxPercentageNonDivided"];
                                    lData["LineQtyTotalInc"] = lLineData["Total"];
                                    lData["LineQtyTotalExc"] = lLineData["Exclusive"];
                                    lData["LineQtyTaxAmount"] = lLineData["Tax"];
                                    lData["BL_Status"] = 0;
                                    lData["BL_StatusDescription"] = "";
                                    lData["BL_Reason"] = "";
                                    lRequestDataArray.Add(lData);
                                }
                            }
                            break;
                        case "CustomerReceipt/Save":
                            if ((int)pOriginalData["ID"] > 0)
                            {
                                pResponse = JsonConvert.SerializeObject(pOriginalData);
                                return true;
                            }
                            // Receipts go to the receipts staging endpoint as one row, with the
                            // amount taken from the record's Total rather than from lines.
                            lUrl = mBaseEvolutionUrl + "RaldeTixStagingReceipts";
                            lData = new JObject();
                            lData["CustomerAcc"] = GetStringMax(pOriginalData["AccountNumber"], 20);
                            if ((int)pOriginalData["AccID"] <= 0)
                            {
                                if ((int)pOriginalData["ResID"] > 0)
                                    lData["CustomerAcc"] = GetStringMax((pOriginalData["ResID"]) + "/" + (pOriginalData["ContactID"]), 20);
                                else
                                    lData["CustomerAcc"] = "Cash Sales";
                            }
                            lData["DocNumber"] = GetStringMax(pOriginalData["InvoiceID"], 50);
                            // Receipts use DocType 0, and their DocNumber comes from InvoiceID
                            // like the document headers.
                            lData["DocType"] = 0;
                            lData["DocDescription"] = GetStringMax(pOriginalData["Reference"], 50);
                            lData["PaymentDate"] = pOriginalData["Date"];
                            lData["PaymentAmount"] = pOriginalData["Total"];
                            // TransactionTypeID carries PaymentMethod as given, while PaymentCode
                            // is the name that GarletorPaymentTypes returns for PaymentTypeID.
                            lData["TransactionTypeID"] = pOriginalData["PaymentMethod"];
                            lData["PaymentCode"] = GetStringMax(GarletorPaymentTypes.GetPaymentTypeName((int)pOriginalData["PaymentTypeID"]), 50);
                            lData["LodgeID"] = GarletorCache.ActiveVenue.VenueID;
                            lData["BL_Status"] = 0;
                            lData["BL_StatusDescription"] = "";
                            lData["BL_Reason"] = "";
                            lRequestDataArray.Add(lData);
                            break;
                        case "CustomerAdjustment/Save":
                            if ((int)pOriginalData["ID"] > 0)
                            {
                                pResponse = JsonConvert.SerializeObject(pOriginalData);
                                return true;
                            }
                            // Adjustments share the receipts endpoint, but they take their date
                            // and description from DateEffective and Description.
                            lUrl = mBaseEvolutionUrl + "RaldeTixStagingReceipts";
                            lData = new JObject();
                            lData["CustomerAcc"] = GetStringMax(pOriginalData["AccountNumber"], 20);
                            if ((int)pOriginalData["AccID"] <= 0)
                            {
                                if ((int)pOriginalData["ResID"] > 0)
                                    lData["CustomerAcc"] = GetStringMax((pOriginalData["ResID"]) + "/" + (pOriginalData["ContactID"]), 20);
                                else
                                    lData["CustomerAcc"] = "Cash Sales";
                            }
                            lData["DocNumber"] = ""; //set by Evolution
                            // The sign of Total picks the type: 25.00 gives 7, -25.00 gives 8, and
                            // exactly 0 gives 7.
                            lData["DocType"] = ((decimal)pOriginalData["Total"] >= 0 ? 7 : 8); // 7 = Debit Invo,  8 = Credit Invo
                            lData["DocDescription"] = GetStringMax(pOriginalData["Description"], 50);
                            lData["PaymentDate"] = pOriginalData["DateEffective"];
                            lData["PaymentAmount"] = pOriginalData["Total"];
                            // PaymentCode here is the expense type name for ExpenseTypeID, not a
                            // payment type name.
                            lData["PaymentCode"] = GetStringMax(GarletorExpenseTypes.GetExpenseTypeName((int)pOriginalData["ExpenseTypeID"]), 50);
                            lData["LodgeID"] = GarletorCache.ActiveVenue.VenueID;
                            lData["BL_Status"] = 0;
                            lData["BL_StatusDescription"] = "";
                            lData["BL_Reason"] = "";
                            lRequestDataArray.Add(lData);
                            break;
                        case "Supplier/Save":
                            if ((int)pOriginalData["ID"] > 0)
                            {
                                pResponse = JsonConvert.SerializeObject(pOriginalData);
                                return true;
                            }
                            lUrl = mBaseEvolutionUrl + "RaldeTixStagingClient";
                            lData = new JObject();
                            // For suppliers the account is always the Name, with no AccountNumber
                            // or reservation fallback.
                            lData["Account"] = GetStringMax(pOriginalData["Name"], 21);
                            lData["ClientID"] = 0; //we can ignore
                            lData["Name"] = GetStringMax(pOriginalData["Name"], 150);
                            lData["LodgeID"] = GarletorCache.ActiveVenue.VenueID;
                            lData["PhysAddress1"] = "";
                            lData["PhysAddress2"] = "";
                            lData["PhysAddress3"] = "";
                            lData["PhysPCode"] = "";
                            lData["PostAddress1"] = GetStringMax(pOriginalData["PostalAddress01"], 40);
                            lData["PostAddress2"] = GetStringMax(pOriginalData["PostalAddress02"], 40);
                            lData["PostPCode"] = GetStringMax(pOriginalData["PostalAddress03"], 15);
                            lData["Telephone"] = GetStringMax(pOriginalData["Mobile"], 25);
                            lData["Fax"] = ""; //not available
                            lData["TaxNumber"] = GetStringMax(pOriginalData["TaxReference"], 40);
                            lData["Email"] = GetStringMax(pOriginalData["Email"], 200);
                            lData["ContactPerson"] = "";
                            lData["BL_Status"] = 0;
                            lData["BL_StatusDescription"] = "";
                            lData["BL_Reason"] = "";
                            lRequestDataArray.Add(lData);
                            break;
                        case "SupplierInvoice/Save":
                            if ((int)pOriginalData["ID"] > 0)
                            {
                                pResponse = JsonConvert.SerializeObject(pOriginalData);
                                return true;
                            }
                            lUrl = mBaseEvolutionUrl + "RaldeTixStagingDocHeader";
                            lData = new JObject();
                            // The supplier's name fills the account field. The number fields are
                            // swapped compared with customer documents: Docnumber comes from
                            // OrderNumber and DocOrderNum from InvoiceNumber.
                            lData["CustomerAcc"] = GetStringMax(pOriginalData["SupplierName"], 20);
                            // Supplier invoices use DocType 2 on the shared document header
                            // endpoint.
                            lData["DocType"] = 2;
                            lData["Docnumber"] = GetStringMax(pOriginalData["OrderNumber"], 50);
                            lData["LodgeID"] = GarletorCache.ActiveVenue.VenueID;
                            lData["DocState"] = 4;
                            lData["DocDescription"] = GetStringMax(pOriginalData["Reference"], 50);
                            lData["DocDate"] = pOriginalData["Date"];
                            lData["DocOrderNum"] = GetStringMax(pOriginalData["InvoiceNumber"], 50);
                            lData["TaxInclusive"] = 1;
                            JArray lLines2 = (JArray)pOriginalData["Lines"];
                            decimal lTotalAmount2 = lLines2.Sum(T => (decimal)T["Exclusive"]);
                            decimal lTotalTaxAmount2 = lLines2.Sum(T => (decimal)T["Tax"]);
                            decimal lTotalIncAmount2 = lLines2.Sum(T => (decimal)T["Total"]);
                            lData["OrderExclTotal"] = lTotalAmount2;
                            lData["OrderTaxTotal"] = lTotalTaxAmount2;
                            lData["OrderInclTotal"] = lTotalIncAmount2;
                            lData["CustomerName"] = "";
                            lData["Address1"] = "";
                            lData["Address2"] = "";
                            lData["Postal1"] = "";
                            lData["Postal2"] = "";
                            lData["Postal3"] = "";
                            lData["TaxNumber"] = "";
                            lData["PaymentCode"] = "";
                            lData["BL_Status"] = 0;
                            lData["BL_StatusDescription"] = "";
                            lData["BL_Reason"] = "";
                            lRequestDataArray.Add(lData);
                            break;
                        case "SupplierInvoiceLines/Save":
                            if ((int)pOriginalData["ID"] > 0)
                            {
                                pResponse = JsonConvert.SerializeObject(pOriginalData);
                                return true;
                            }
                            lUrl = mBaseEvolutionUrl + "RaldeTixStagingDocLines";
                            if (((JArray)pOriginalData["Lines"]).Count > 0)
                            {
                                int lLineID = 1;
                                foreach (JObject lLineData in pOriginalData["Lines"])
                                {
                                    lData = new JObject();
                                    lData["InvIDLine"] = 0;
                                    // Supplier invoice lines take OrderNumber as DocNumber,
                                    // matching the Docnumber of the supplier invoice header.
                                    lData["DocNumber"] = GetStringMax(pOriginalData["OrderNumber"], 50);
                                    lData["LodgeID"] = GarletorCache.ActiveVenue.VenueID;
                                    lData["ModuelID"] = 1;
                                    lData["LineID"] = lLineID++;
                                    lData["LineDescription"] = GetStringMax(lLineData["Description"], 100);
                                    lData["LineQuantity"] = lLineData["Quantity"];
                                    lData["LineNote"] = "";
                                    lData["LinePriceExcl"] = lLineData["UnitPriceExclusive"];
                                    lData["LinePriceIncl"] = lLineData["UnitPriceInclusive"];
                                    lData["LineUnitCost"] = lLineData["UnitPriceExclusive"];
                                    lData["LineGLAccount"] = GetStringMax(lLineData["Code"], 50);
                                    lData["LineTaxTypeID"] = 1;
                                    lData["LineTaxRate"] = lLineData["TaxPercentageNonDivided"];
                                    lData["LineQtyTotalInc"] = lLineData["Total"];
                                    lData["LineQtyTotalExc"] = lLineData["Exclusive"];
                                    lData["LineQtyTaxAmount"] = lLineData["Tax"];
                                    lData["BL_Status"] = 0;
                                    lData["BL_StatusDescription"] = "";
                                    lData["BL_Reason"] = "";
                                    lRequestDataArray.Add(lData);
                                }
                            }
                            break;
                        default:
                            // Under Evolution, any endpoint not listed above returns true without
                            // a request and leaves pResponse empty.
                            return true;
                    }
                    // Only used by the error log below; the Evolution body is the array, so this
                    // is just the last row built or the empty starting object.
                    lRequestData = lData;
                }

                // For a venue with neither system, lUrl is still empty at this point.
                HttpWebRequest lRequest = (HttpWebRequest)WebRequest.Create(lUrl);
                // One username and password pair serves both systems: Evolution gets a Basic
                // header, and Sage gets a NetworkCredential.
                getCredentials(out lUsername, out lPassword);
                // The connection is not kept open between posts. The timeout is 100000
                // milliseconds, that is 100 seconds, for getting the request stream and the
                // response.
                lRequest.KeepAlive = false;
                lRequest.Timeout = 100000;
                lRequest.Method = "POST";
                string lDataToSend = "";
                if (GarletorCache.ActiveVenue.AccountingSystem == (int)Enums.AccountingSystem.Evolution)
                {
                    // Always true, since the array is created at declaration and only replaced
                    // after the request.
                    if (lRequestDataArray != null)
                    {
                        // Logging is wrapped in an empty catch so a logging failure never stops
                        // the post. Entries are tagged with the export ID, so 42 gives
                        // "ACCTGEXPORT-42".
                        try { SBase.Utils.WriteLog("RequestUrl: " + pRequestUrl, null, "ACCTGEXPORT-" + pExportID); } catch { }
                        try { SBase.Utils.WriteLog("RequestData: " + lRequestDataArray, null, "ACCTGEXPORT-" + pExportID); } catch { }
                        lDataToSend = JsonConvert.SerializeObject(lRequestDataArray);
                        // The Basic header is built by hand from the UTF-8 bytes of
                        // "username:password" in Base64, so it goes out with the first request.
                        lRequest.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(lUsername + ":" + lPassword)));
                        // The body is a JSON array even though it is labeled as plain text.
                        lRequest.ContentType = "text/plain";
                    }
                }
                else if (lRequestData != null)
                {
                    // Sage posts are logged the same way, but the body is the single record
                    // object.
                    try { SBase.Utils.WriteLog("RequestUrl: " + pRequestUrl, null, "ACCTGEXPORT-" + pExportID); } catch { }
                    try { SBase.Utils.WriteLog("RequestData: " + lRequestData, null, "ACCTGEXPORT-" + pExportID); } catch { }
                    lDataToSend = JsonConvert.SerializeObject(lRequestData);
                    // Sage authenticates through NetworkCredential instead of a header built by
                    // hand.
                    lRequest.Credentials = new NetworkCredential(lUsername, lPassword);
                    lRequest.ContentType = "application/json";
                }

                // A body is written only if one was serialized. A venue with neither system
                // reaches this point with nothing to send.
                if (!string.IsNullOrEmpty(lDataToSend))
                {
                   // remove double spaces - Pastel does validation of data
                    lDataToSend = lDataToSend.Replace("  ", " ");
                    // The space replacement above is one pass over the whole JSON text, values
                    // included: three spaces become two and four become two. ContentLength uses
                    // the UTF-8 byte count, which differs from the character count for non-ASCII
                    // text.
                    byte[] post_data = new UTF8Encoding().GetBytes(lDataToSend);
                    lRequest.ContentLength = post_data.Length;
                    using (Stream stream = lRequest.GetRequestStream())
                    {
                        stream.Write(post_data, 0, post_data.Length);
                    }
                }

                // For an HTTP error status, HttpWebRequest throws a WebException, which goes to
                // the handler below instead of returning a response.
                using (WebResponse lResponse = lRequest.GetResponse())
                {
                    if (lResponse != null)
                    {
                        using (Stream lResponseStream = lResponse.GetResponseStream())
                        {
                            if (lResponseStream != null)
                            {
                                using (StreamReader lResponseReader = new StreamReader(lResponseStream))
                                {
                                    // The whole reply body is read; for Evolution it is parsed
                                    // after the try.
                                    pResponse = lResponseReader.ReadToEnd();
                                }
                            }
                        }
                    }
                }

                // Only a non-empty reply is logged, and a failed log write is ignored.
                try { if (!String.IsNullOrEmpty(pResponse)) SBase.Utils.WriteLog("ResponseData: " + pResponse, null, "ACCTGEXPORT-" + pExportID); } catch { }
                // True here means the reply was empty. The inversion after the try turns a
                // non-empty reply into success.
                lResult = String.IsNullOrEmpty(pResponse);
            }
            catch (WebException lException)
            {
                // Only WebException is caught. Other exceptions, such as failed JSON casts on
                // missing fields, propagate to the caller.
                string lExceptionString = "";
                // These log calls use the one-argument WriteLog form, without the export tag used
                // above.
                SBase.Utils.WriteLog("RequestUrl: " + pRequestUrl);
                if (lException.Response != null)
                {
                    HttpWebResponse lResponse = (HttpWebResponse)lException.Response;
                    if (lResponse != null)
                    {
                        // A non-empty status description is preferred; otherwise the status code's
                        // enum name, such as "InternalServerError", is used.
                        if (String.IsNullOrEmpty(lResponse.StatusDescription))
                        {
                            lExceptionString = lResponse.StatusCode.ToString();
                            SBase.Utils.WriteLog("StatusCode: " + lResponse.StatusCode.ToString());
                        }
                        else
                        {
                            lExceptionString = lResponse.StatusDescription;
                            SBase.Utils.WriteLog("StatusDescription: " + lResponse.StatusDescription);
                        }
                    }
                    else if (!String.IsNullOrEmpty(lException.Message))
                    {
                        lExceptionString = lException.Message;
                        SBase.Utils.WriteLog("ExceptionMessage: " + lException.Message);
                    }
                }
                else if (!String.IsNullOrEmpty(lException.Message))
                {
                    // With no response at all, for example a timeout or a connection failure, the
                    // exception message becomes the reason.
                    lExceptionString = lException.Message;
                    SBase.Utils.WriteLog("ExceptionMessage: " + lException.Message);
                }
                // For Evolution this logs only the last staging row, not the whole array that was
                // sent.
                if (lRequestData != null) SBase.Utils.WriteLog("Data:\n" + lRequestData);
                if (!String.IsNullOrEmpty(pResponse)) SBase.Utils.WriteLog("Response:\n" + pResponse);
                // The error text replaces pResponse so the caller gets the reason. lResult is left
                // at its starting true, which becomes false below.
                pResponse = lExceptionString;
            }
            // Turns "response empty or request failed" into "succeeded".
            lResult = !lResult;
            if (GarletorCache.ActiveVenue.AccountingSystem == (int)Enums.AccountingSystem.Evolution)
            {
                // Failure is detected only by this exact substring, with one space after the
                // colon. A reply that passes must be a JSON array with at least one object, or the
                // parse or the index below throws outside the try.
                if ((lResult) && (!pResponse.Contains("\"success\": false")))
                {
                    lRequestDataArray = JArray.Parse(pResponse);
                    // Each returned row gets an ID copied from IDENTITY, so callers read the same
                    // ID property as for Sage. JObject.Add does not replace an existing property,
                    // so replies are expected not to carry ID already.
                    for (int lIndex = 0; lIndex < lRequestDataArray.Count; lIndex++)
                    {
                        ((JObject)lRequestDataArray[lIndex]).Add("ID", ((JObject)lRequestDataArray[lIndex])["IDENTITY"]);
                    }

                    // Only the first returned row is passed back, which for header posts is the
                    // header itself.
                    pResponse = JsonConvert.SerializeObject((JObject)lRequestDataArray[0]);

                    //if invoice or customer return then do lines as well
                    string lDummy = "";
                    // Lines are posted only after the header is accepted. They reuse
                    // pOriginalData, whose ID is still not positive, so the line case does not
                    // skip them. The line outcome becomes the return value, so a failed line post
                    // fails the whole record.
                    if (pRequestUrl == "TaxInvoice/Save")
                    {
                        // The line post's reply goes into lDummy and is dropped, so pResponse
                        // keeps the header row while the line result decides the return value.
                        lResult = getWebResponse("TaxInvoiceLines/Save", pOriginalData, ref lDummy, pExportID, pCheckDuplicate);
                    }
                    else if (pRequestUrl == "CustomerReturn/Save")
                    {
                        lResult = getWebResponse("CustomerReturnLines/Save", pOriginalData, ref lDummy, pExportID, pCheckDuplicate);
                    }
                    else if (pRequestUrl == "SupplierInvoice/Save")
                    {
                        lResult = getWebResponse("SupplierInvoiceLines/Save", pOriginalData, ref lDummy, pExportID, pCheckDuplicate);
                    }
                    
                }
                else
                {
                    // Reached on a request error (pResponse then holds the error text), an empty
                    // reply, or a reply that reports "success": false.
                    lResult = false;
                }
            }

            // For Sage the reply content is never inspected: any non-empty reply counts as
            // success.
            return lResult;           
        }
    }
}
