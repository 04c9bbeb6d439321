/*
 * Turns the summarised line items of one accounting export into JSON payment records and, unless
 * the active venue uses Xero, posts each one to the accounting web service. Line items are sorted
 * into five groups by their GL mapping: customer payments, supplier payments, refunds, gratuities
 * and commissions. Each group has its own loop that fills a JObject with the same core keys and
 * adds it to the caller's list. Bank account, payment method and expense type are chosen per
 * group. Posting happens only after all groups are built, in list order, and stops at the first
 * failed call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using static BelraBex.Structs;
using SBase;

using Microsoft.Win32;
using System.Diagnostics.Contracts;
using System.Web.Services;
using Path = System.IO.Path;
using System.Web.Services.Description;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Compression;
using System.IO;
using System.Net.Mime;
using System.Web.UI.HtmlControls;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Returns true when every record was built and, for non-Xero venues, saved. Returns false
        /// with pMessage set on the first failed save or on any exception. pObjList is always
        /// replaced, so on failure the caller still gets the records built up to that point.
        /// </summary>
        public static bool PaymentsNew(AccountingPostData pData, List<PastelMapping> pMappings, ref List<JObject> pObjList, out string pMessage)
        {
            // Starts at -1 and is overwritten for each customer and supplier payment, so its value
            // always comes from the record being built.
            int paymentType = -1;
            pMessage = "";
            JObject oPayment = new JObject();
            // A fresh list is made here, so anything the caller passed in is dropped, not appended
            // to.
            pObjList = new List<JObject>();
            try
            {
                // Customer payments are items whose GL code has a mapping with a positive
                // PaymentTypeID and that are not flagged as supplier payments.
                List<AccountingLineItem> payments = pData.LineItems.Where(L => pMappings.Any(M => M.GLAccount == L.GLCode && M.PaymentTypeID > 0) && L.IsSupplierPayment == false).ToList();
                // Same test as the customer payments, but for items flagged as supplier payments,
                // so an item lands in at most one of these two groups.
                List<AccountingLineItem> supplierPayments = pData.LineItems.Where(L => pMappings.Any(M => M.GLAccount == L.GLCode && M.PaymentTypeID > 0) && L.IsSupplierPayment == true).ToList();
                // Refunds need a mapping with a positive ExpenseTypeID that SdlCache.IsRefund
                // accepts, with credit note sales, the three gratuity types, write-offs and
                // commissions excluded. This keeps refunds apart from the gratuity and commission
                // groups below. IsSupplierPayment is not checked here.
                List<AccountingLineItem> refunds = pData.LineItems.Where(L => pMappings.Any(M => (M.GLAccount == L.GLCode && M.ExpenseTypeID > 0) && (M.ExpenseTypeID != (int)Enums.ExpenseTypeConsts.CreditNoteSales && M.ExpenseTypeID != (int)Enums.ExpenseTypeConsts.GratuityPaidCash && M.ExpenseTypeID != (int)Enums.ExpenseTypeConsts.GratuityPaidBankTransfer && M.ExpenseTypeID != (int)Enums.ExpenseTypeConsts.GratuityPaidCreditCard && M.ExpenseTypeID != (int)Enums.ExpenseTypeConsts.WriteOff && M.ExpenseTypeID != (int)Enums.ExpenseTypeConsts.CommissionsPaid) && (SdlCache.IsRefund(M.ExpenseTypeID)))).ToList();
                // Gratuities are items mapped to any of the three gratuity-paid expense types
                // (cash, bank transfer or credit card).
                List<AccountingLineItem> gratuities = pData.LineItems.Where(L => pMappings.Any(M => (M.GLAccount == L.GLCode && M.ExpenseTypeID > 0) && (M.ExpenseTypeID == (int)Enums.ExpenseTypeConsts.GratuityPaidCash || M.ExpenseTypeID == (int)Enums.ExpenseTypeConsts.GratuityPaidBankTransfer || M.ExpenseTypeID == (int)Enums.ExpenseTypeConsts.GratuityPaidCreditCard))).ToList();
                List<AccountingLineItem> commissions = pData.LineItems.Where(L => pMappings.Any(M => (M.GLAccount == L.GLCode && M.ExpenseTypeID > 0) && M.ExpenseTypeID == (int)Enums.ExpenseTypeConsts.CommissionsPaid)).ToList();
                // These four lists are built once and give default bank accounts. Each use takes
                // only the first element, so the order of pMappings decides which account wins
                // when several share a type.
                List<PastelMapping> CashMappings = pMappings.Where(M => M.PaymentTypeID == (int)Enums.PaymentTypeConsts.Cash).ToList(); 
                List<PastelMapping> CardMappings = pMappings.Where(M => M.PaymentTypeID == (int)Enums.PaymentTypeConsts.CreditCard).ToList(); 
                List<PastelMapping> EFTMappings = pMappings.Where(M => M.PaymentTypeID == (int)Enums.PaymentTypeConsts.BankTransfer).ToList(); 
                // Commission records later take their bank account from this list, meaning the
                // first CommissionsPaid mapping itself rather than a payment-type mapping.
                List<PastelMapping> CommissionMappings = pMappings.Where(M => M.ExpenseTypeID == (int)Enums.ExpenseTypeConsts.CommissionsPaid).ToList(); 

                

                for (int i = 0; i < payments.Count; i++)
                {
                    // Only the first mapping found for the GL code is used. Its PaymentTypeID and
                    // bank account IDs drive the whole record.
                    var pasGLMapping = pMappings.Where(M => M.GLAccount == payments[i].GLCode.ToString()).ToList();
                    if (pasGLMapping != null && pasGLMapping.Count > 0)
                    {
                        paymentType = pasGLMapping[0].PaymentTypeID;

                        oPayment = new JObject();
                        // The false flag sends this record to CustomerReceipt/Save in the posting
                        // loop at the end.
                        oPayment["PostSupplierPayment"] = false;
                        oPayment["BankAccountId"] = pasGLMapping[0].Pastel_InternalID;
                        oPayment["BankAccountGuid"] = pasGLMapping[0].InternalGuid;
                        oPayment["Reference"] = payments[i].GLDescription;
                        oPayment["Total"] = payments[i].Amount;
                        oPayment["Date"] = pData.ExportDate;
                        oPayment["PaymentTypeID"] = paymentType;
                        oPayment["ExpenseTypeID"] = -1;
                        oPayment["Discount"] = 0;
                        oPayment["Reconciled"] = false;
                        oPayment["InvoiceID"] = pData.ExportID;
                        // The invoice GUID comes from the export ID, so all customer and supplier
                        // payments in one export share the same invoice ID and GUID.
                        oPayment["InvoiceGuid"] = getInternalGuid(pData.ExportID, "InvoiceID");
                        oPayment["GLCode"] = payments[i].GLCode;
                        // An empty GL code or description is replaced with "Undefined".
                        // Description, XeroReference and, for supplier payments, the bank object
                        // are built from these substituted values.
                        if (string.IsNullOrEmpty(oPayment["GLCode"].ToString()))
                            oPayment["GLCode"] = "Undefined";
                        oPayment["GLDesc"] = payments[i].GLDescription;
                        if (string.IsNullOrEmpty(oPayment["GLDesc"].ToString()))
                            oPayment["GLDesc"] = "Undefined";
                        oPayment["Description"] = oPayment["GLDesc"];
                        oPayment["Comments"] = payments[i].Debtor;
                        
                        // The reference adds a suffix only once. A deposit takes priority over a
                        // payout, because of the else-if. For example, GLDesc "Cash Sales" on a
                        // deposit in export 1234 gives "Cash Sales (Deposit) - 1234".
                        string sXeroRef = oPayment["GLDesc"].ToString();
                        if (payments[i].IsDepositPayment)
                            sXeroRef += " (Deposit)";
                        else if (payments[i].IsPaymentMade)
                            sXeroRef += " (PayOut)";
                        oPayment["XeroReference"] = sXeroRef + " - " + pData.ExportID.ToString();

                        // Folds the many payment types into four methods. For example, DebitCard,
                        // ePay, mPay, InternetCC and VCSPayment all become CreditCard, while
                        // Transfer, InternetTransfer and Payment become EFT. Any type not listed
                        // keeps the Cash default.
                        var PaymentMethod = PaymentMethods.Cash;
                        if (paymentType == (int)Enums.PaymentTypeConsts.BankTransfer)
                            PaymentMethod = PaymentMethods.EFT;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.Cash)
                            PaymentMethod = PaymentMethods.Cash;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.Cheque)
                            PaymentMethod = PaymentMethods.Cheque;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.CreditCard)
                            PaymentMethod = PaymentMethods.CreditCard;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.DebitCard)
                            PaymentMethod = PaymentMethods.CreditCard;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.ePay)
                            PaymentMethod = PaymentMethods.CreditCard;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.ForexCash)
                            PaymentMethod = PaymentMethods.Cash;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.ForexTravellersCheques)
                            PaymentMethod = PaymentMethods.Cheque;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.InternetCC)
                            PaymentMethod = PaymentMethods.CreditCard;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.InternetTransfer)
                            PaymentMethod = PaymentMethods.EFT;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.mPay)
                            PaymentMethod = PaymentMethods.CreditCard;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.Payment)
                            PaymentMethod = PaymentMethods.EFT;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.PostalOrder)
                            PaymentMethod = PaymentMethods.Cheque;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.Transfer)
                            PaymentMethod = PaymentMethods.EFT;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.VCSPayment)
                            PaymentMethod = PaymentMethods.CreditCard;
                        else if (paymentType == (int)Enums.PaymentTypeConsts.PayOut)
                            PaymentMethod = PaymentMethods.Cash;

                        // Stored as the enum's integer value, not its name.
                        oPayment["PaymentMethod"] = (int)PaymentMethod;
                       
                        // Every record, including supplier payments, carries the active venue's
                        // guest control customer and debtor control account.
                        oPayment["CustomerId"] = SdlCache.ActiveVenue.PastelGuestControlID;
                        oPayment["Debtor"] = SdlCache.ActiveVenue.PastelDebtorControlAccount;
                        oPayment["CustomerGuid"] = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                        // ID 0 marks each record as new for the save call.
                        oPayment["ID"] = 0;
                        pObjList.Add(oPayment);
                    }
                }

                // Stays an empty object unless miscSupplier is called and returns one. The same
                // object is attached to every supplier payment below.
                JObject oSupplier = new JObject();
                if (!SdlCache.ListIsNullOrEmpty(supplierPayments))
                {
                    // Called once, and only when there is at least one supplier payment. Its out
                    // message overwrites pMessage and is not checked before the loop continues.
                    SdlAccountingExports.miscSupplier(SdlCache.ActiveVenue.PastelPayoutSuppAccountID <= 0, pData.ExportID, out pMessage, out oSupplier);
                }
                

                // Supplier payments follow the customer payment layout, but add the venue's payout
                // supplier account, a nested bank account object and the supplier object.
                for (int i = 0; i < supplierPayments.Count; i++)
                {
                    var pasGLMapping = pMappings.Where(M => M.GLAccount == supplierPayments[i].GLCode.ToString()).ToList();
                    if (pasGLMapping != null && pasGLMapping.Count > 0)
                    {
                        paymentType = pasGLMapping[0].PaymentTypeID;

                        oPayment = new JObject();
                        // True sends this record to SupplierPayment/Save when posting.
                        oPayment["PostSupplierPayment"] = true;
                        oPayment["SupplierId"] = SdlCache.ActiveVenue.PastelPayoutSuppAccountID;
                        oPayment["BankAccountId"] = pasGLMapping[0].Pastel_InternalID;
                        oPayment["BankAccountGuid"] = pasGLMapping[0].InternalGuid;
                        oPayment["Reference"] = supplierPayments[i].GLDescription;
                        oPayment["Total"] = supplierPayments[i].Amount;
                        oPayment["Date"] = pData.ExportDate;
                        oPayment["PaymentTypeID"] = paymentType;
                        oPayment["ExpenseTypeID"] = -1;
                        oPayment["Discount"] = 0;
                        oPayment["Reconciled"] = false;
                        oPayment["InvoiceID"] = pData.ExportID;
                        oPayment["InvoiceGuid"] = getInternalGuid(pData.ExportID, "InvoiceID");
                        oPayment["GLCode"] = supplierPayments[i].GLCode;
                        if (string.IsNullOrEmpty(oPayment["GLCode"].ToString()))
                            oPayment["GLCode"] = "Undefined";
                        oPayment["GLDesc"] = supplierPayments[i].GLDescription;
                        if (string.IsNullOrEmpty(oPayment["GLDesc"].ToString()))
                            oPayment["GLDesc"] = "Undefined";
                        oPayment["Description"] = oPayment["GLDesc"];
                        oPayment["Comments"] = supplierPayments[i].Debtor;

                        string sXeroRef = oPayment["GLDesc"].ToString();
                        if (supplierPayments[i].IsDepositPayment)
                            sXeroRef += " (Deposit)";
                        else if (supplierPayments[i].IsPaymentMade)
                            sXeroRef += " (PayOut)";
                        oPayment["XeroReference"] = sXeroRef + " - " + pData.ExportID.ToString();

                        // Supplier payments are always marked Cash, whatever PaymentTypeID the
                        // mapping holds.
                        var PaymentMethod = PaymentMethods.Cash;
                        oPayment["PaymentMethod"] = (int)PaymentMethod;

                      
                        oPayment["CustomerId"] = SdlCache.ActiveVenue.PastelGuestControlID;
                        oPayment["Debtor"] = SdlCache.ActiveVenue.PastelDebtorControlAccount;
                        oPayment["CustomerGuid"] = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                        oPayment["ID"] = 0;

                        // The bank object reuses the GL code, after any "Undefined" substitution,
                        // as its Name, XeroCode and BankName, and takes its ID from the mapping's
                        // internal ID.
                        JObject oBank = new JObject();
                        oBank["Name"] = oPayment["GLCode"];
                        oBank["XeroCode"] = oBank["Name"];
                        oBank["Description"] = oPayment["GLDesc"];
                        oBank["BankName"] = oBank["Name"];
                        oBank["Active"] = true;
                        oBank["Default"] = false;
                        oBank["ID"] = pasGLMapping[0].Pastel_InternalID;
                        oPayment["BankAccount"] = oBank;
                        oPayment["Supplier"] = oSupplier;

                        pObjList.Add(oPayment);
                    }
                }

                // Refund records set InvoiceID but no InvoiceGuid, and use PaymentTypeID -1 with
                // the mapping's expense type instead.
                for (int i = 0; i < refunds.Count; i++)
                {
                    var pasGLMapping = pMappings.Where(M => M.GLAccount == refunds[i].GLCode.ToString()).ToList();
                    if (pasGLMapping != null && pasGLMapping.Count > 0)
                    {
                        // Taken from the first mapping for the GL code. It picks the bank account
                        // and method further down.
                        var ExpenseType = pasGLMapping[0].ExpenseTypeID;

                        oPayment = new JObject();
                        oPayment["PostSupplierPayment"] = false;
                        //No paymenttype to set. It's an expense - but we can define the bank account
                        oPayment["BankAccountId"] = (CashMappings != null && CashMappings.Count > 0) ? CashMappings[0].Pastel_InternalID : -1;
                        oPayment["BankAccountGuid"] = (CashMappings != null && CashMappings.Count > 0) ? CashMappings[0].InternalGuid : Guid.Empty;
                        oPayment["Reference"] = refunds[i].GLDescription;
                        oPayment["Total"] = refunds[i].Amount;
                        oPayment["Date"] = pData.ExportDate;
                        oPayment["PaymentTypeID"] = -1;
                        oPayment["ExpenseTypeID"] = ExpenseType;
                        oPayment["Discount"] = 0;
                        oPayment["Reconciled"] = false;
                        oPayment["InvoiceID"] = pData.ExportID;
                        oPayment["GLCode"] = refunds[i].GLCode;
                        if (string.IsNullOrEmpty(oPayment["GLCode"].ToString()))
                            oPayment["GLCode"] = "Undefined";
                        oPayment["GLDesc"] = refunds[i].GLDescription;
                        if (string.IsNullOrEmpty(oPayment["GLDesc"].ToString()))
                            oPayment["GLDesc"] = "Undefined";
                        oPayment["Description"] = oPayment["GLDesc"];
                        oPayment["Comments"] = refunds[i].Debtor;

                        string sXeroRef = oPayment["GLDesc"].ToString();
                        if (refunds[i].IsDepositPayment)
                            sXeroRef += " (Deposit)";
                        else if (refunds[i].IsPaymentMade)
                            sXeroRef += " (PayOut)";
                        oPayment["XeroReference"] = sXeroRef + " - " + pData.ExportID.ToString();

                        var PaymentMethod = PaymentMethods.Cash;
                        
                        // A RefundCreditCard expense moves to the first card mapping with method
                        // CreditCard, and a RefundBankTransfer moves to the first EFT mapping with
                        // method EFT. Any other refund type keeps the cash account and the Cash
                        // method.
                        if (ExpenseType == (int)Enums.ExpenseTypeConsts.RefundCreditCard)
                        {
                            oPayment["BankAccountId"] = (CardMappings != null && CardMappings.Count > 0) ? CardMappings[0].Pastel_InternalID : -1;
                            oPayment["BankAccountGuid"] = (CardMappings != null && CardMappings.Count > 0) ? CardMappings[0].InternalGuid : Guid.Empty;
                            PaymentMethod = PaymentMethods.CreditCard;
                        }
                        else if (ExpenseType == (int)Enums.ExpenseTypeConsts.RefundBankTransfer)
                        {
                            oPayment["BankAccountId"] = (EFTMappings != null && EFTMappings.Count > 0) ? EFTMappings[0].Pastel_InternalID : -1;
                            oPayment["BankAccountGuid"] = (EFTMappings != null && EFTMappings.Count > 0) ? EFTMappings[0].InternalGuid : Guid.Empty;
                            PaymentMethod = PaymentMethods.EFT;
                        }

                        oPayment["PaymentMethod"] = (int)PaymentMethod;
                        
                        oPayment["CustomerId"] = SdlCache.ActiveVenue.PastelGuestControlID;
                        oPayment["Debtor"] = SdlCache.ActiveVenue.PastelDebtorControlAccount;
                        oPayment["CustomerGuid"] = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                        oPayment["ID"] = 0;
                        pObjList.Add(oPayment);
                    }
                }

                // Gratuity records set neither InvoiceID nor InvoiceGuid.
                for (int i = 0; i < gratuities.Count; i++)
                {
                    var pasGLMapping = pMappings.Where(M => M.GLAccount == gratuities[i].GLCode).ToList();
                    if (pasGLMapping != null && pasGLMapping.Count > 0)
                    {
                        oPayment = new JObject();
                        oPayment["PostSupplierPayment"] = false;
                        oPayment["Reference"] = gratuities[i].GLDescription;
                        oPayment["Total"] = gratuities[i].Amount;
                        oPayment["Date"] = pData.ExportDate;

                        var ExpenseType = pasGLMapping[0].ExpenseTypeID;

                        oPayment["PaymentTypeID"] = -1;
                        oPayment["ExpenseTypeID"] = ExpenseType;
                        oPayment["Discount"] = 0;
                        oPayment["Reconciled"] = false;
                        // Starts on the cash account, which a GratuityPaidCash expense keeps. The
                        // branches below switch card and bank transfer gratuities in the same way
                        // as refunds.
                        oPayment["BankAccountId"] = (CashMappings != null && CashMappings.Count > 0) ? CashMappings[0].Pastel_InternalID : -1;
                        oPayment["BankAccountGuid"] = (CashMappings != null && CashMappings.Count > 0) ? CashMappings[0].InternalGuid : Guid.Empty;
                        oPayment["GLCode"] = gratuities[i].GLCode;
                        if (string.IsNullOrEmpty(oPayment["GLCode"].ToString()))
                            oPayment["GLCode"] = "Undefined";
                        oPayment["GLDesc"] = gratuities[i].GLDescription;
                        if (string.IsNullOrEmpty(oPayment["GLDesc"].ToString()))
                            oPayment["GLDesc"] = "Undefined";
                        oPayment["Description"] = oPayment["GLDesc"];
                        oPayment["Comments"] = gratuities[i].Debtor;

                        string sXeroRef = oPayment["GLDesc"].ToString();
                        if (gratuities[i].IsDepositPayment)
                            sXeroRef += " (Deposit)";
                        else if (gratuities[i].IsPaymentMade)
                            sXeroRef += " (PayOut)";
                        oPayment["XeroReference"] = sXeroRef + " - " + pData.ExportID.ToString();

                        var PaymentMethod = PaymentMethods.Cash;
                        if (ExpenseType == (int)Enums.ExpenseTypeConsts.GratuityPaidCreditCard)
                        {
                            oPayment["BankAccountId"] = (CardMappings != null && CardMappings.Count > 0) ? CardMappings[0].Pastel_InternalID : -1;
                            oPayment["BankAccountGuid"] = (CardMappings != null && CardMappings.Count > 0) ? CardMappings[0].InternalGuid : Guid.Empty;
                            PaymentMethod = PaymentMethods.CreditCard;
                        }
                        else if (ExpenseType == (int)Enums.ExpenseTypeConsts.GratuityPaidBankTransfer)
                        {
                            oPayment["BankAccountId"] = (EFTMappings != null && EFTMappings.Count > 0) ? EFTMappings[0].Pastel_InternalID : -1;
                            oPayment["BankAccountGuid"] = (EFTMappings != null && EFTMappings.Count > 0) ? EFTMappings[0].InternalGuid : Guid.Empty;
                            PaymentMethod = PaymentMethods.EFT;
                        }

                        oPayment["PaymentMethod"] = (int)PaymentMethod;
                        
                        oPayment["CustomerId"] = SdlCache.ActiveVenue.PastelGuestControlID;
                        oPayment["Debtor"] = SdlCache.ActiveVenue.PastelDebtorControlAccount;
                        oPayment["CustomerGuid"] = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                        oPayment["ID"] = 0;
                        pObjList.Add(oPayment);
                    }
                }

                // Commission records also leave out InvoiceID and InvoiceGuid, and use the expense
                // type of the first mapping for the GL code.
                for (int i = 0; i < commissions.Count; i++)
                {
                    var pasGLMapping = pMappings.Where(M => M.GLAccount == commissions[i].GLCode).ToList();
                    if (pasGLMapping != null && pasGLMapping.Count > 0)
                    {
                        oPayment = new JObject();
                        oPayment["PostSupplierPayment"] = false;
                        oPayment["Reference"] = commissions[i].GLDescription;
                        oPayment["Total"] = commissions[i].Amount;
                        oPayment["Date"] = pData.ExportDate;
                        var ExpenseType = pasGLMapping[0].ExpenseTypeID;

                        oPayment["PaymentTypeID"] = -1;
                        oPayment["ExpenseTypeID"] = ExpenseType;
                        oPayment["Discount"] = 0;
                        oPayment["Reconciled"] = false;
                        // If there is no CommissionsPaid mapping, the account falls back to -1 and
                        // Guid.Empty.
                        oPayment["BankAccountId"] = (CommissionMappings != null && CommissionMappings.Count > 0) ? CommissionMappings[0].Pastel_InternalID : -1;
                        oPayment["BankAccountGuid"] = (CommissionMappings != null && CommissionMappings.Count > 0) ? CommissionMappings[0].InternalGuid : Guid.Empty;
                        oPayment["GLCode"] = commissions[i].GLCode;
                        if (string.IsNullOrEmpty(oPayment["GLCode"].ToString()))
                            oPayment["GLCode"] = "Undefined";
                        oPayment["GLDesc"] = commissions[i].GLDescription;
                        if (string.IsNullOrEmpty(oPayment["GLDesc"].ToString()))
                            oPayment["GLDesc"] = "Undefined";
                        oPayment["Description"] = oPayment["GLDesc"];
                        oPayment["Comments"] = commissions[i].Debtor;

                        string sXeroRef = oPayment["GLDesc"].ToString();
                        if (commissions[i].IsDepositPayment)
                            sXeroRef += " (Deposit)";
                        else if (commissions[i].IsPaymentMade)
                            sXeroRef += " (PayOut)";
                        oPayment["XeroReference"] = sXeroRef + " - " + pData.ExportID.ToString();

                        // Commissions are always marked EFT.
                        oPayment["PaymentMethod"] = (int)PaymentMethods.EFT;
                       
                        oPayment["CustomerId"] = SdlCache.ActiveVenue.PastelGuestControlID;
                        oPayment["Debtor"] = SdlCache.ActiveVenue.PastelDebtorControlAccount;
                        oPayment["CustomerGuid"] = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                        oPayment["ID"] = 0;
                        pObjList.Add(oPayment);
                    }
                }

                // For Xero venues nothing is posted here, and the caller only receives the built
                // list. For every other system each record is saved in list order: customer
                // payments, then supplier payments, refunds, gratuities and commissions.
                if (SdlCache.ActiveVenue.AccountingSystem != (int)Enums.AccountingSystem.Xero)
                {
                    foreach (JObject oPay in pObjList)
                    {
                        string sError = "";
                        // Each record built above sets this key. Only supplier payments set it to
                        // true, so they go to the supplier endpoint and everything else goes to
                        // the customer receipt endpoint.
                        if (oPay["PostSupplierPayment"] != null && System.Convert.ToBoolean(oPay["PostSupplierPayment"]) == true)
                        {
                            // The first failed save stops the loop and returns its error. Records
                            // saved before it are not undone, and later records are not attempted.
                            if (!getWebResponse("SupplierPayment/Save", oPay, ref sError, pData.ExportID, false))
                            {
                                pMessage = sError;
                                return false;
                            }
                        }
                        else
                        {
                            // Refunds, gratuities and commissions are all saved as customer
                            // receipts, just like customer payments.
                            if (!getWebResponse("CustomerReceipt/Save", oPay, ref sError, pData.ExportID, false))
                            {
                                pMessage = sError;
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while building records, ends the export with
                // its message, after it is written to the log.
                pMessage = ex.Message;
                Utils.WriteLog(ex, Utils.LogType.Exception);
                return false;
            }
            // On success pMessage still holds whatever miscSupplier returned, or the empty string
            // when it was not called.
            return true;
        }
    }
}
