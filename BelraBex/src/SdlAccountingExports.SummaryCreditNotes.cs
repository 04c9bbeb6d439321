/*
 * Looks up accounting-system identifiers for invoices in SdlPastelMappings and builds a summary
 * credit-note document for an export. CreditNotesNew starts from the export's non-batch line
 * items. For each line it loads the live transactions on the invoices that its credit-note
 * transactions reference, leaving out the credited transactions themselves. It then groups those
 * transactions by tax rate and GL mapping, totals each group into one line, and wraps all lines in
 * a single JSON invoice. Unless the active venue uses Sage, it posts that invoice to
 * CustomerReturn/Save. SdlCache.ActiveVenue supplies the zero-tax item, control accounts and
 * accounting system used throughout.
 */
using SBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Web;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {

        /// <summary>
        /// Returns the mapped identifier of an invoice as text: Pastel reads the integer
        /// Pastel_InternalID matched on InvoiceID, while Sage reads InternalGuid matched on
        /// Post_InvoiceID. Any other accounting system, a missing row, a non-positive id, an empty
        /// guid or an exception all give an empty string.
        /// </summary>
        public static string TaxInvoiceNumber(int pInvoiceID, int pAccountingSystem)
        {
            string str = string.Empty;
            try
            {
                string sQL = @"";
                // Any accounting system other than Pastel or Sage returns empty here, before a
                // connection is opened.
                switch (pAccountingSystem)
                {
                    case (int)AccountingSystems.Pastel:
                        sQL = "SELECT TOP 1 SdlPastelMappings.Pastel_InternalID " +
                              "FROM SdlPastelMappings WITH (NOLOCK) " +
                              "WHERE SdlPastelMappings.InvoiceID = " + pInvoiceID.ToString();
                        break;
                    case (int)AccountingSystems.Sage:
                        sQL = "SELECT TOP 1 SdlPastelMappings.InternalGuid " +
                                   "FROM SdlPastelMappings WITH (NOLOCK) " +
                                   "WHERE SdlPastelMappings.Post_InvoiceID = " + pInvoiceID.ToString();
                        break;
                    default:
                        return string.Empty;
                }

                using (SqlConnection connection = Utils.newConnection())
                {
                    using (SqlCommand command = new SqlCommand(sQL, connection))
                    {
                        connection.Open();
                        using (SqlDataReader dataReader = command.ExecuteReader())
                        {
                            // Only the first row is read, matching TOP 1; with no row str stays
                            // empty.
                            if (dataReader.Read())
                            {
                                switch (pAccountingSystem)
                                {
                                    case (int)AccountingSystems.Pastel:
                                        // A zero or negative id counts as no mapping, so an id of
                                        // 0 yields "" rather than "0".
                                        int tempPastelInternalId = Utils.SQLGetId(dataReader, 0);

                                        str = tempPastelInternalId > 0 ? tempPastelInternalId.ToString() : string.Empty;
                                        break;
                                    case (int)AccountingSystems.Sage:
                                        Guid tempSageInternalGuid = Utils.SQLGetGuid(dataReader, 0);

                                        // An empty guid is treated like a missing one and yields
                                        // an empty string instead of a string of zeros.
                                        str = !SdlCache.GuidIsNullOrEmpty(tempSageInternalGuid) ? tempSageInternalGuid.ToString() : string.Empty;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and str is still empty because it is only
                // set after a successful read.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
            return str;
        }


        /// <summary>
        /// pObjList is always replaced with a new list and pMessage is reset to empty. The method
        /// returns true when there is nothing to post (no non-batch lines or no related
        /// transactions) or when every post succeeds. It returns false, with pMessage set, when a
        /// post fails or an exception is thrown.
        /// </summary>
        public static bool CreditNotesNew(Structs.AccountingPostData pData, List<PastelMapping> pMappings, ref List<JObject> pObjList, out string pMessage)
        {

            pMessage = "";
            JObject tempObj = new JObject();
            JObject invoice = new JObject();
            pObjList = new List<JObject>();
            List<JObject> objLinesTot = new List<JObject>();
            try
            {
                // Batch lines are excluded. If no lines remain, everything is skipped and true is
                // returned with an empty pObjList.
                List<Structs.AccountingLineItem> lines = pData.LineItems.Where(line => !line.IsBatchLine).ToList();
                List<Structs.AccountingLineItem> linesTax = new List<Structs.AccountingLineItem>();
                if (!SdlCache.ListIsNullOrEmpty<Structs.AccountingLineItem>(lines))
                {
                    List<SdhTransaction> allTrans = new List<SdhTransaction>();
                    List<SdhTransaction> tempTrans;
                    for (int i = 0; i < lines.Count; i++)
                    {
                        if (!SdlCache.ListIsNullOrEmpty<int>(lines[i].CredNoteTransIds))
                        {
                            string WSQL = string.Empty;
                            string transIds = string.Empty;

                            // Builds the IN list from the line's credit-note transaction ids, so
                            // [12, 15] becomes "12 , 15".
                            for (int j = 0; j < lines[i].CredNoteTransIds.Count; j++)
                            {
                                if (!string.IsNullOrEmpty(transIds))
                                {
                                    transIds += " , ";
                                }
                                transIds += lines[i].CredNoteTransIds[j];
                            }

                            // The filter takes the invoices named by CreditNote_InvoiceID on the
                            // listed, non-cancelled transactions. It reaches their transactions
                            // through non-cancelled SxInvoiceTransaction links and excludes the
                            // listed transactions and cancelled rows. It keeps only product or
                            // levy rows, plus expense rows whose type has ShowRefund false and is
                            // none of the five excluded fee or discount types.
                            WSQL = " (NOLOCK) WHERE TransactionID IN " +
                                                                                                                  "(" +
                                                                                                                  "SELECT TransactionID FROM SxInvoiceTransaction (NOLOCK) WHERE InvoiceID IN " +
                                                                                                                  "(" +
                                                                                                                  "SELECT CreditNote_InvoiceID FROM SdTransactions (NOLOCK) " +
                                                                                                                  "WHERE TransactionID IN ( " + transIds + " ) AND Cancel_TransactionID IS NULL" +
                                                                                                                  ") AND IsCancelled = " + Utils.SQLBoolean(false) +
                                                                                                                  ")" +
                                                                                                                  " AND TransactionID NOT IN ( " + transIds + " ) AND Cancel_TransactionID IS NULL" +
                                                                                                                  " AND" +
                                                                                                                  " ((ProductID IS NOT NULL)" +
                                                                                                                  " OR (LevyID IS NOT NULL)" +
                                                                                                                  " OR ((ExpenseTypeID IS NOT NULL) AND SdTransactions.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + Utils.SQLBoolean(false) + ") AND SdTransactions.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.TaxRefundFee) + " AND SdTransactions.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.ServiceFee) + " AND SdTransactions.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.TaxFee) + " AND SdTransactions.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.DiscountFee) + " AND SdTransactions.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.OtherDiscount) + "" +
                                                                                                                  ")" +
                                                                                                                  ")";

                            SdhTransaction trans = new SdhTransaction(Enums.TransactionTypes.Income);
                            tempTrans = trans.LoadTransactions(WSQL);

                            if (!SdlCache.ListIsNullOrEmpty<SdhTransaction>(tempTrans))
                            {
                                for (int t = 0; t < tempTrans.Count; t++)
                                {
                                    // Several lines can reach the same invoices, so a transaction
                                    // is added only if its TransactionID is not already present;
                                    // this keeps each amount counted once in the totals.
                                    if (!allTrans.Any(x => x.TransactionID == tempTrans[t].TransactionID))
                                    {
                                        allTrans.Add(tempTrans[t]);
                                    }
                                }
                            }
                        }
                    }
                    if (!SdlCache.ListIsNullOrEmpty<SdhTransaction>(allTrans))
                    {
                        // Guarantees a zero-rate bucket for zero-tax transactions. The added line
                        // has TaxPerc 0, the venue's zero-tax item as TaxTypeID, and TaxID -1.
                        if (!lines.Any(y => y.TaxTypeID == SdlCache.ActiveVenue.PastelZeroTaxItemID))
                        {
                            lines.Add(new Structs.AccountingLineItem { TaxPerc = 0, TaxTypeID = SdlCache.ActiveVenue.PastelZeroTaxItemID, TaxID = -1 });
                        }
                        // Each distinct TaxPerc is processed once, and the first line with that
                        // rate supplies TaxID and TaxTypeID for every group at the rate. For
                        // example, lines at 0.15, 0.15 and 0 give two passes.
                        List<double> taxUsed = new List<double>();
                        for (int j = 0; j < lines.Count; j++)
                        {
                            if (!taxUsed.Contains(lines[j].TaxPerc))
                            {
                                taxUsed.Add(lines[j].TaxPerc);
                                // usedGLs is reset per rate. Once a GL account has a line at this
                                // rate, any later transaction whose first mapping has that account
                                // is skipped. That also stops one product, levy or expense type
                                // from producing a second line.
                                List<string> usedGLs = new List<string>();
                                for (int i = 0; i < allTrans.Count; i++)
                                {
                                    List<PastelMapping> tmp = null;
                                    // Transactions join a rate only on exact equality of the
                                    // double values Tax1Perc and TaxPerc.
                                    if (allTrans[i].Tax1Perc == lines[j].TaxPerc)
                                    {
                                        // Product takes priority over levy, and levy over expense
                                        // type. Only the first matching mapping, tmp[0], is used,
                                        // and transactions with no mapping or no id of any kind
                                        // are skipped.
                                        if (allTrans[i].ProductID > 0)
                                        {
                                            tmp = pMappings.Where(x => x.ProductID == allTrans[i].ProductID).ToList();
                                            if (SdlCache.ListIsNullOrEmpty<PastelMapping>(tmp))
                                            {
                                                continue;
                                            }
                                            if (usedGLs.Contains(tmp[0].GLAccount))
                                            {
                                                continue;
                                            }
                                        }
                                        else if (allTrans[i].LevyID > 0)
                                        {
                                            tmp = pMappings.Where(x => x.LevyID == allTrans[i].LevyID).ToList();
                                            if (SdlCache.ListIsNullOrEmpty<PastelMapping>(tmp))
                                            {
                                                continue;
                                            }
                                            if (usedGLs.Contains(tmp[0].GLAccount))
                                            {
                                                continue;
                                            }
                                        }
                                        else if (allTrans[i].ExpenseTypeID > 0)
                                        {
                                            tmp = pMappings.Where(x => x.ExpenseTypeID == allTrans[i].ExpenseTypeID).ToList();
                                            if (SdlCache.ListIsNullOrEmpty<PastelMapping>(tmp))
                                            {
                                                continue;
                                            }
                                            if (usedGLs.Contains(tmp[0].GLAccount))
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }


                                        usedGLs.Add(tmp[0].GLAccount);
                                        List<SdhTransaction> tempAllTrans = null;
                                        if (allTrans[i].ProductID > 0)
                                        {
                                            // The totals cover every transaction with the same
                                            // product, levy or expense type at this tax
                                            // rate. Only the first match fixes the line's GL code
                                            // and rate.
                                            tempAllTrans = allTrans.Where(x => x.ProductID == allTrans[i].ProductID && x.Tax1Perc == lines[j].TaxPerc).ToList();
                                        }
                                        else if (allTrans[i].LevyID > 0)
                                        {
                                            tempAllTrans = allTrans.Where(x => x.LevyID == allTrans[i].LevyID && x.Tax1Perc == lines[j].TaxPerc).ToList();
                                        }
                                        else if (allTrans[i].ExpenseTypeID > 0)
                                        {
                                            tempAllTrans = allTrans.Where(x => x.ExpenseTypeID == allTrans[i].ExpenseTypeID && x.Tax1Perc == lines[j].TaxPerc).ToList();
                                        }

                                        if (!SdlCache.ListIsNullOrEmpty<SdhTransaction>(tempAllTrans))
                                        {
                                            // For example, two product-7 transactions at 0.15 with
                                            // Amount 115 and 230 and Tax1 15 and 30 give Amount
                                            // 345, TaxAmount 45 and AmountExl 300. Amount is
                                            // therefore treated as tax-inclusive.
                                            Structs.AccountingLineItem lineTemp = new Structs.AccountingLineItem();
                                            lineTemp.Amount = 0;
                                            lineTemp.TaxAmount = 0;
                                            lineTemp.TaxID = lines[j].TaxID;
                                            lineTemp.TaxTypeID = lines[j].TaxTypeID;
                                            lineTemp.GLCode = tmp[0].GLAccount;
                                            lineTemp.Pastel_InternalID = tmp[0].Pastel_InternalID;
                                            lineTemp.InternalGuid = tmp[0].InternalGuid;
                                            // This equals lines[j].TaxPerc because only
                                            // transactions matching that rate reach here.
                                            lineTemp.TaxPerc = allTrans[i].Tax1Perc;
                                            lineTemp.ExpenseTypeID = tmp[0].ExpenseTypeID;
                                            for (int t = 0; t < tempAllTrans.Count; t++)
                                            {
                                                lineTemp.TaxAmount += tempAllTrans[t].Tax1;
                                                lineTemp.Amount += tempAllTrans[t].Amount;
                                            }
                                            lineTemp.AmountExl = lineTemp.Amount - lineTemp.TaxAmount;

                                            linesTax.Add(lineTemp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // No related transactions means nothing to export, so true is returned
                        // with an empty pObjList.
                        return true;
                    }

                    JArray item = new JArray();

                    // A single invoice object carries every line. Date and DueDate are both the
                    // export date, Reference is the trimmed ExportID, and the customer and debtor
                    // fields come from the active venue.
                    invoice = new JObject();
                    invoice["Date"] = pData.ExportDate;
                    invoice["DueDate"] = invoice["Date"];
                    invoice["Reference"] = trimName(pData.ExportID.ToString());
                    invoice["CustomerId"] = SdlCache.ActiveVenue.PastelGuestControlID;
                    invoice["Debtor"] = SdlCache.ActiveVenue.PastelDebtorControlAccount;
                    invoice["CustomerGuid"] = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                    invoice["ID"] = 0;
                    invoice["Inclusive"] = true;
                    invoice["Lines"] = new JArray();

                    for (int i = 0; i < linesTax.Count; i++)
                    {
                        tempObj = new JObject();
                        // Quantity is fixed at 1, so each unit price equals the line total.
                        tempObj["LineType"] = 1;
                        tempObj["Description"] = linesTax[i].GLCode;
                        // An empty GL code is replaced by "Undefined" so the description is never
                        // blank.
                        if (String.IsNullOrEmpty(tempObj["Description"].ToString()))
                            tempObj["Description"] = "Undefined";
                        tempObj["Quantity"] = 1;
                        int taxID = linesTax[i].TaxTypeID;

                        tempObj["SelectionId"] = linesTax[i].Pastel_InternalID;
                        tempObj["SelectionGuid"] = linesTax[i].InternalGuid;

                        tempObj["UnitPriceInclusive"] = linesTax[i].Amount;
                        tempObj["Total"] = tempObj["UnitPriceInclusive"];
                        tempObj["UnitPriceExclusive"] = linesTax[i].AmountExl;
                        tempObj["Exclusive"] = tempObj["UnitPriceExclusive"];
                        tempObj["Tax"] = linesTax[i].TaxAmount;
                        // TaxPerc is a fraction. For example, 0.15 becomes 15 here, 0.15 again in
                        // TaxPercentage, and getTaxTypeID receives the line's TaxTypeID together
                        // with 15.
                        tempObj["TaxPercentageNonDivided"] = linesTax[i].TaxPerc * 100;
                        tempObj["TaxPercentage"] = Convert.ToDouble(tempObj["TaxPercentageNonDivided"]) / 100;
                        tempObj["TaxTypeId"] = getTaxTypeID(taxID, Convert.ToDouble(tempObj["TaxPercentageNonDivided"]));
                        tempObj["TaxTypeCode"] = linesTax[i].TaxTypeCode;
                        tempObj["Code"] = linesTax[i].GLCode;
                        tempObj["ExpenseTypeID"] = linesTax[i].ExpenseTypeID;
                        tempObj["IsCharge"] = true;
                        tempObj["TaxID"] = taxID;
                        // When the resolved tax type is the venue's zero-tax item, the line is
                        // forced to zero tax: the exclusive amount equals the inclusive amount,
                        // the tax and percentages are 0, and the code becomes "NONE".
                        if ((int)tempObj["TaxTypeId"] == SdlCache.ActiveVenue.PastelZeroTaxItemID)
                        {
                            tempObj["UnitPriceExclusive"] = tempObj["UnitPriceInclusive"];
                            tempObj["Exclusive"] = tempObj["UnitPriceExclusive"];
                            tempObj["Tax"] = 0M;
                            tempObj["TaxPercentageNonDivided"] = 0d;
                            tempObj["TaxPercentage"] = 0d;
                            tempObj["TaxTypeCode"] = "NONE";
                        }

                        if (String.IsNullOrEmpty(tempObj["Code"].ToString()))
                            tempObj["Code"] = "Undefined";
                        item.Add(tempObj);
                    }

                    invoice["Lines"] = item;
                    pObjList.Add(invoice);

                    // Sage venues only receive the object back through pObjList. For other venues,
                    // each invoice with at least one line is passed through fixSageQTYBug and
                    // posted, and an invoice with no lines is not sent yet still yields true.
                    if (SdlCache.ActiveVenue.AccountingSystem != (int)AccountingSystems.Sage)
                    {
                        foreach (JObject tempJObj in pObjList)
                        {
                            if (((JArray)tempJObj["Lines"]).Count > 0)
                            {
                                string result = "";
                                if (!getWebResponse("CustomerReturn/Save", fixSageQTYBug(tempJObj), ref result, pData.ExportID))
                                {
                                    // The first failed post stops the loop and returns the
                                    // response text as the message.
                                    pMessage = result;
                                    return false;
                                }


                            }
                        }
                    }
                }
            }
            catch (Exception er)
            {
                // The exception text goes to the caller as well as the log. pObjList keeps
                // whatever was added before the failure.
                pMessage = er.Message;
                Utils.WriteLog(er, Utils.LogType.Error);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Reads Pastel_InternalID from the first mapping row whose column named by pFieldName
        /// equals pExportID. pFieldName is placed into the SQL as a column name, so it must be a
        /// column of SdlPastelMappings.
        /// </summary>
        private static int getSageID(int pExportID, string pFieldName)
        {
            int result = -1;
            string WSQL = "SELECT TOP 1 SdlPastelMappings.Pastel_InternalID " +
                          "FROM SdlPastelMappings WHERE SdlPastelMappings." + pFieldName + " = " + pExportID.ToString();
            try
            {
                using (SqlConnection connection = Utils.newConnection())
                {
                    using (SqlCommand command = new SqlCommand(WSQL, connection))
                    {
                        connection.Open();
                        using (SqlDataReader dataReader = command.ExecuteReader())
                        {
                            if (dataReader.Read())
                            {
                                result = Utils.SQLGetId(dataReader, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
            // A missing row or an exception leaves -1, and any negative value collapses to 0, so
            // callers see 0 for every not-found or failed case.
            if (result >= 0)
            {
                return result;
            }
            return 0;
        }
    }
}
