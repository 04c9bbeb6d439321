/*
 * Exposes HTTP POST actions on WEBController that each pass their arguments to a business class
 * and return that class's result, mostly unchanged. The classes cover reservations, transactions,
 * taxes, levies, users, rates and settings. Every action uses the same try/catch: an
 * ApplicationException is replaced by a plain Exception that carries its message and inner
 * exception, while any other exception propagates as thrown. A few actions add work around the
 * call, such as building a ResponseStruct, logging an activity after a successful save, refreshing
 * the cached active venue, turning a null list into an empty one, or reading values from an
 * untyped JObject. None of these actions stores anything on the controller itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Security.Authentication;
using System.Web.Http;
using Base;
using SBase;
using BelraBex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WEBHOST.Attributes;

namespace WEBHOST
{
    public partial class WEBController : ApiController
    {
        #region Fx_Settings
        /// <summary>
        /// Saves the posted calendar properties through CalendarClass and returns its success flag
        /// as the response body.
        /// </summary>
        [HttpPost]
        public bool UpdateUsersCalendarProperties(CalendarClass.CalendarProperties pCalendarSettings)
        {
            try
            {
                return CalendarClass.SaveUsersCalendarProperties(pCalendarSettings);
            }
            catch (ApplicationException ae)
            {
                // The new Exception keeps the ApplicationException's message and inner exception,
                // but not the ApplicationException itself or its stack trace. Every catch block
                // below follows this same pattern.
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        #endregion

        #region Reservation
        /// <summary>
        /// Passes the cancellation arguments straight to
        /// SdhReservation.ProcessDeductDepositCancelation in the same order. The two flags choose
        /// whether the guest payment is processed and whether everything is reversed.
        /// </summary>
        [HttpPost]
        public bool ProcessDeductDepositReservationCancelation(SdhReservation pReservation, string pReason,
                                                               bool pProcessGuestPayment, bool pReverseAll, int pActiveUserID)
        {
            try
            {
                return SdhReservation.ProcessDeductDepositCancelation(pReservation, pReason, pProcessGuestPayment,
                                                                      pReverseAll,
                                                                      pActiveUserID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Moves a reservation as described by the posted move struct. It returns the
        /// ResponseStruct from SdhReservation.MoveReservationTo, so the client reads the outcome
        /// and any message from that struct.
        /// </summary>
        [HttpPost]
        public Structs.ResponseStruct MoveReservation(Structs.MoveReservationStruct pMoveResDetails, int pActiveUserID)
        {
            try
            {
                return SdhReservation.MoveReservationTo(pMoveResDetails, pActiveUserID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Records a reservation in a user's recent folio list through SdlUser and returns the flag
        /// it gives back.
        /// </summary>
        [HttpPost]
        public bool AddRecentFolio(int pReservationID, int pUserID)
        {
            try
            {
                return SdlUser.AddRecentFolio(pReservationID, pUserID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Saves the posted reservation for the active user. The third argument is always true from
        /// this endpoint, so callers cannot choose a different value for it here.
        /// </summary>
        [HttpPost]
        public Structs.ResponseStruct SaveReservation(SdhReservation pRes, int pActiveUserID)
        {
            try
            {
                return SdhReservation.Save(pRes, pActiveUserID, true);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Runs the reservation's own DoAllChecks on the deserialised instance and returns its
        /// ResponseStruct. The action itself saves nothing.
        /// </summary>
        [HttpPost]
        public Structs.ResponseStruct ReservationDoAllChecks(SdhReservation pRes)
        {
            try
            {
                return pRes.DoAllChecks();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Returns the result of the reservation's CheckEnforcedFields, run on the posted instance,
        /// so a client can validate required fields before it saves.
        /// </summary>
        [HttpPost]
        public Structs.ResponseStruct CheckEnforcedFields(SdhReservation pRes)
        {
            try
            {
                return pRes.CheckEnforcedFields();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Hands the raw JSON to SdlAccountingExports.UpdateAccountingData and turns its bool plus
        /// out message into one string for the client.
        /// </summary>
        [HttpPost]
        public string UpdateAccountingData(JObject pAccountingData)
        {
            try
            {
                // The out message starts empty, so an update that fails without setting it returns
                // an empty string to the client.
                var message = string.Empty;
                var bankingUpdate = SdlAccountingExports.UpdateAccountingData(pAccountingData,out message);
                // The message is logged on every call, success or failure, with "message"
                // prepended and no separator; for example, "timeout" is logged as
                // "messagetimeout".
                Utils.WriteLog("message"+message,Utils.LogType.Investigate);
                // On success the client always gets the fixed text "SuccessFully Updated" and any
                // message from the update is dropped. On failure it gets that message instead.
                return bankingUpdate ? "SuccessFully Updated" : message;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        #endregion

        #region Transaction
        /// <summary>
        /// Prices a product per person. A generator bound to the caller's terminal computes the
        /// charges, and the action returns the charge list the generator builds.
        /// </summary>
        [HttpPost]
        public List<SdhTransaction> GetPerPersonPrice(Structs.PriceParamsStruct pParams)
        {
            try
            {
                // The generator is created per request from the terminal ID in the params, so no
                // pricing state carries over between calls.
                SdhTransactionGenerate generate = new SdhTransactionGenerate(pParams.ActiveTerminalID);
                // GetPerPersonPrice returns nothing that is used here; it fills the generator's
                // mChargeTransactions. This call must therefore come before that list is read
                // below.
                generate.GetPerPersonPrice(pParams.RateNameID, pParams.ProductID, pParams.EffectiveDate, pParams.Adults,
                                           pParams.Child1, pParams.Child2, pParams.Child3, pParams.ReservationID,
                                           pParams.CustomRateID, pParams.IsFromCasualSaleWizard);
                // Returns the generator's own list, filled by the call above; whatever it holds
                // after that call is what the client receives.
                return generate.mChargeTransactions;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Builds the transactions for charging a product from the posted ChargeInfo, using a
        /// generator bound to the given terminal, and returns them.
        /// </summary>
        [HttpPost]
        public List<SdhTransaction> ChargeProduct(Structs.ChargeInfo pChargeInfo, string pActiveTerminalID)
        {
            try
            {
                return new SdhTransactionGenerate(pActiveTerminalID).ChargeProduct(pChargeInfo);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Persists the posted charge items against the given account and contact. Saving is left
        /// to SdhTransaction.SaveChargeProductTransactions, including what the repeat-charges flag
        /// does.
        /// </summary>
        [HttpPost]
        public bool SaveChargeProductTransactions(List<Structs.ChargeProductTransStruct> pChargeItems,
                                                  int pAccountID, int pContactID, string pTerminalNo,
                                                  bool pRepeatCharges, int pActiveUserID)
        {
            try
            {
                return SdhTransaction.SaveChargeProductTransactions(pChargeItems, pAccountID, pContactID, pTerminalNo,
                                                                    pRepeatCharges, pActiveUserID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Generates the charge transactions for a reservation. The terminal ID decides which
        /// SdhTransactionGenerate constructor is used.
        /// </summary>
        [HttpPost]
        public List<SdhTransaction> ChargeReservation(string pActiveTerminalID, int pActiveUserID, bool pCheckTranExist,
                                                      bool pNoLongStay, Structs.ChargeInfo pChargeInfo)
        {
            try
            {
                // A null or empty terminal ID uses the parameterless generator, and any other
                // value is passed to the terminal-bound constructor. Both branches then call
                // ChargeReservation with the same arguments.
                if (String.IsNullOrEmpty(pActiveTerminalID))
                    return new SdhTransactionGenerate().ChargeReservation(pChargeInfo, pActiveUserID, pCheckTranExist, pNoLongStay);

                return new SdhTransactionGenerate(pActiveTerminalID).ChargeReservation(pChargeInfo, pActiveUserID, pCheckTranExist, pNoLongStay);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Transfers a reservation's accommodation transactions to its group.
        /// </summary>
        [HttpPost]
        public bool TransferAccommTransToGroup(SdhReservation pRes, int pActiveUserID)
        {
            try
            {
                SdhTransaction.TransferAccommTransToGroup(pRes, pActiveUserID);
                // TransferAccommTransToGroup returns no value here, so the action reports true
                // whenever the call completes. A failure reaches the client only as an exception.
                return true;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        #endregion

        #region SDLMessaging
        /// <summary>
        /// Sends an SMS through GuestOnlineAccount using the given message, name and number, and
        /// returns its success flag.
        /// </summary>
        [HttpPost]
        public bool SendSMS(Base.SdlSMSService.SMSMessage pMessage, int pActiveUserID, string pName, string pNumber)
        {
            try
            {
                return GuestOnlineAccount.SendSMS(pMessage, pActiveUserID, pName, pNumber);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Builds an SMS message for the active user from the body text and the contact ID or
        /// contact list, through SMSMessage.GetSMSMessage. The built message is returned to the
        /// client.
        /// </summary>
        [HttpPost]
        public Base.SdlSMSService.SMSMessage LoadSMSMessage(int pActiveUserID, String pBody, int pContactID,
                                                       List<SdlContact> pContacts)
        {
            try
            {
                return SMSMessage.GetSMSMessage(pActiveUserID, pBody, pContactID, pContacts);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        #endregion

        #region Settings

        /// <summary>
        /// Saves a reservation status definition with its own Save method.
        /// </summary>
        [HttpPost]
        public bool SaveReservationStatus(SdlReservationStatus pResStatus)
        {
            try
            {
                return pResStatus.Save();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Saves a terminal through SdhTerminals.Save, which takes the terminal by ref.
        /// </summary>
        [HttpPost]
        public bool SaveTerminal(SdhTerminal pTerminal)
        {
            try
            {
                // Any instance that Save writes back through the ref parameter stays local,
                // because only the bool reaches the client.
                return SdhTerminals.Save(ref pTerminal);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }


        /// <summary>
        /// Asks the posted product whether it may be deactivated and returns that answer; nothing
        /// is changed.
        /// </summary>
        [HttpPost]
        public bool MayDeactivateProduct(SdhProduct pProduct)
        {
            try
            {
                return pProduct.MayDeactivate();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }


        /// <summary>
        /// Saves a product and returns the int that SaveWebProduct gives back.
        /// </summary>
        [HttpPost]
        public int SaveProduct(SdhProduct pProduct)
        {
            try
            {
                // The product passes itself as the argument to its own SaveWebProduct method.
                return pProduct.SaveWebProduct(pProduct);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }


        /// <summary>
        /// Saves a product type and returns the int from SaveWebProductType.
        /// </summary>
        [HttpPost]
        public int SaveProductType(SdhProductType pProductType)
        {
            try
            {
                return pProductType.SaveWebProductType();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }


        /// <summary>
        /// Saves a payment type definition and returns the flag from its Save method.
        /// </summary>
        [HttpPost]
        public bool SavePaymentType(SdlPaymentType pPayType)
        {
            try
            {
                return pPayType.Save();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Saves a meal category and returns the flag from its Save method.
        /// </summary>
        [HttpPost]
        public bool SaveMealCategory(SdlMealCategory pMealCategory)
        {
            try
            {
                return pMealCategory.Save();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        /// <summary>
        /// Saves a payment device. After a successful save it may also construct a
        /// SuhPayBayInterface for the device's ID and port.
        /// </summary>
        [HttpPost]
        public bool SavePaymentDevice(SdlPaymentDevices pPaymentDevice)
        {
            try
            {
                // The interface is constructed only after Save succeeds, so a device that fails to
                // save never reaches that constructor.
                if (pPaymentDevice.Save())
                {
                    // Devices whose ModelID equals the S300 model are saved without this step. The
                    // new instance is not kept, so only what its constructor does has any effect.
                    if (pPaymentDevice.ModelID != (int)BelraBex.Enums.PaymentDeviceModel.S300)
                        new SuhPayBayInterface(pPaymentDevice.PaymentDeviceID, pPaymentDevice.PortNumber);
                    return true;
                }
                // A failed save returns false and nothing else runs.
                return false;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        /// <summary>
        /// Saves revenue centre details, with the allocate ID passed alongside, through
        /// SdhTransaction and returns the flag it gives back.
        /// </summary>
        [HttpPost]
        public bool SaveRevenueDetails(Structs.RevenueDetails pRevenueCentre, int pAllocateID)
        {
            try
            {
                return SdhTransaction.SaveRevenueDetails(pRevenueCentre, pAllocateID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        /// <summary>
        /// Saves tax information under the given tax ID through SdhTaxes.
        /// </summary>
        [HttpPost]
        public bool SaveTaxInfo(int pTaxID, Structs.TaxInfo pTaxInfo)
        {
            try
            {
                return SdhTaxes.Save(pTaxID, pTaxInfo);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        /// <summary>
        /// Saves a levy definition through SdhLevies and returns the flag it gives back.
        /// </summary>
        [HttpPost]
        public bool SaveLevies(Structs.LevyInfo pLevyInfo)
        {
            try
            {
                return SdhLevies.Save(pLevyInfo);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        /// <summary>
        /// Assigns the given list of tax IDs to a levy through SdhLevies.PutTaxes.
        /// </summary>
        [HttpPost]
        public bool PutLeviesTaxes(int pLevyID, List<int> pTaxIDs)
        {
            try
            {
                return SdhLevies.PutTaxes(pLevyID, pTaxIDs);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        /// <summary>
        /// Saves a product status definition with its own Save method.
        /// </summary>
        [HttpPost]
        public bool SaveProductStatus(SdhProductStatus pProductStatus)
        {
            try
            {
                return pProductStatus.Save();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        /// <summary>
        /// Saves an expense type with its own Save method.
        /// </summary>
        [HttpPost]
        public bool SaveExpenseType (SdlExpenseType pExpenseType)
        {
            try {
                return pExpenseType.Save ();
            } catch (ApplicationException ae) {
                throw new Exception (ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Saves the whole list of automate entries in one call to
        /// AutomateCorrespondence.SaveAutomateEntries.
        /// </summary>
        [HttpPost]
        public bool SaveAutomateEntries (List<Structs.AutomateEntry> pAutomateEntries)
        {
            try {
                return BelraBex.AutomateCorrespondence.SaveAutomateEntries (pAutomateEntries);
            } catch (ApplicationException ae) {
                throw new Exception (ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Returns the verification transactions for the posted criteria. The first argument to
        /// SdhDebtor.GetWebVerificationTransactions is always false from this endpoint.
        /// </summary>
        [HttpPost]
        public List<Structs.VerifyTransactionsStruct> GetWebVerificationTransactions(Structs.TransactionsVerifyStruct pTransVerify)
        {
            try {
                return SdhDebtor.GetWebVerificationTransactions(false,pTransVerify);
            } catch (ApplicationException ae) {
                throw new Exception (ae.Message, ae.InnerException);
            }
        }
        /// <summary>
        /// Saves a currency with its own Save method.
        /// </summary>
        [HttpPost]
        public bool SaveCurrency(SdhCurrency pCurrency)
        {
            try
            {
                return pCurrency.Save();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        /// <summary>
        /// Deletes a currency by calling Delete on the posted instance and returns the flag it
        /// gives back.
        /// </summary>
        [HttpPost]
        public bool DeleteCurrency(SdhCurrency pCurrency)
        {
            try
            {
                return pCurrency.Delete();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Saves the posted auto-cancel reservation settings with their own Save method.
        /// </summary>
        [HttpPost]
        public bool SaveAutoCancelReservationsData(AutoCancelReservations pAutoCancelReservationData)
        {
            try
            {
                return pAutoCancelReservationData.Save();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Saves venue information and keeps the cached active venue in step with it.
        /// </summary>
        [HttpPost]
        public bool SaveVenueInfo(SdlVenueInfo pVenueInfo)
        {
            try
            {
                // Saving happens first, so the cache below is only updated with data that was
                // stored successfully.
                var isSaved = pVenueInfo.Save();
                // The cache is replaced only when the save succeeded and the posted venue is the
                // active one. Saving any other venue leaves SdlCache.ActiveVenue as it was.
                if (isSaved && SdlCache.ActiveVenue.VenueID == pVenueInfo.VenueID)
                    SdlCache.ActiveVenue = pVenueInfo;

                return isSaved;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
            
        #endregion

        #region User Control

        /// <summary>
        /// Marks the given reservations through SdhReservation.SetWebChecked and, if that succeeds,
        /// logs one activity for the active user.
        /// </summary>
        [HttpPost]
        public bool SetWebChecked2(int pActiveUserID, List<int> pResIDs)
        {
            try
            {
                // The result stays false unless SetWebChecked reports success, so a failure
                // returns false and logs nothing.
                bool result = false;
                if (SdhReservation.SetWebChecked(pResIDs))
                {
                    result = true;
                    // One log entry covers all the IDs in the list, with tag -1 and the
                    // Reservations category; the reservation IDs are not recorded in it.
                    SdlActivityLog.AddActivity("User removed online reservation(s)", Enums.ActivityCategory.Reservations, -1,
                                               pActiveUserID);
                }
                return result;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Loads deposit transactions for an account onto the posted debtor and returns them.
        /// </summary>
        [HttpPost]
        public List<Structs.ResTrans> LoadDepositTransactions(SdhDebtor pDebtor, int pAccountID)
        {
            try
            {
                // LoadDepositTransactions fills the debtor's DepositTrans, which is read on the
                // next line, so the two steps must stay in this order.
                pDebtor.LoadDepositTransactions(pAccountID);
                List<Structs.ResTrans> depTrans = pDebtor.DepositTrans;
                // A null list becomes an empty list, so the client always gets an array and never
                // null.
                if (depTrans == null)
                    depTrans = new List<Structs.ResTrans>();
                return depTrans;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        #endregion

        #region Invoice

        /// <summary>
        /// Voids an invoice by calling VoidInvoice on the posted invoice object. The separate
        /// invoice ID, reason, user and cancel-POS flag are passed through unchanged.
        /// </summary>
        [HttpPost]
        public bool VoidInvoice(int pInvID, string pReason, int pActiveUserID, bool pCancelPosTrans, SdhInvoice pInvoice)
        {
            try
            {
                return pInvoice.VoidInvoice(pInvID, pReason, pActiveUserID, pCancelPosTrans);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Loads the transactions for the given IDs through SdhInvoice and returns them as a list.
        /// </summary>
        [HttpPost]
        public List<SdhTransaction> GetTransactionList(List<int> pTranIDs)
        {
            try
            {
                return SdhInvoice.GetTransactionList(pTranIDs);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Moves the given transactions to a POS tab for the active user through
        /// SdhTransaction.TransferTransToPOS.
        /// </summary>
        [HttpPost]
        public bool TransferTransactionToPOS(List<int> pTransactionIDs, int pPosTabID, int pActiveUserID)
        {
            try
            {
                return SdhTransaction.TransferTransToPOS(pTransactionIDs, pPosTabID, pActiveUserID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Updates a contact's remarks through SdhReservation, passing the old special-request text
        /// with the contact.
        /// </summary>
        [HttpPost]
        public bool UpdateContactRemarks(SdlContact pContact, string pOldSpecReq)
        {
            try
            {
                return SdhReservation.UpdateContactRemarks(pContact, pOldSpecReq);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Allocates a transaction against the listed debtor invoices. The amount is received as an
        /// int and is passed on unchanged to SdhTransaction.DoDebtorInvoiceAllocation.
        /// </summary>
        [HttpPost]
        public bool DoDebtorInvoiceAllocation(int pTransactionID, int pTranAmount, int pResID, int pActiveUserID,
                                              List<Structs.Invoice> invoices)
        {
            try
            {
                return SdhTransaction.DoDebtorInvoiceAllocation(pTransactionID, pTranAmount, pResID, pActiveUserID,
                                                                invoices);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        #endregion

        #region Transaction

        /// <summary>
        /// Saves a set of edited transactions for a reservation, together with the rate, terminal,
        /// commission-recalc flag, quote IDs and active user, in one call to
        /// SdhTransaction.SaveEditedTransactions.
        /// </summary>
        [HttpPost]
        public bool SaveEditedTransactions(List<SdhTransaction> pTrans, int pResID, int pRateNameID, string pTerminalNo,
                                           bool pCommissionRecalc, int pQuoteID, int pQuoteOtherAccID, int pActiveUserID)
        {
            try
            {
                return SdhTransaction.SaveEditedTransactions(pTrans, pResID, pRateNameID, pTerminalNo, pCommissionRecalc,
                                                             pQuoteID, pQuoteOtherAccID,pActiveUserID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }


        /// <summary>
        /// Generates levy transactions for a new accommodation amount and returns the list from
        /// SdhTransactionGenerate.GenerateLevyTran.
        /// </summary>
        [HttpPost]
        public List<SdhTransaction> GenerateLevyTransaction1(decimal pNewAccomAmount, int pQty, int pResID,
                                                             int pProductID, DateTime pEffectiveDate,
                                                             List<Structs.RateLevyInfo> pLevies, string pTerminalID)
        {
            try
            {
                // The amount is passed by ref, but any change made to it stays in this local
                // parameter and is not returned to the client. Null and -1 are the fixed final two
                // arguments from this endpoint.
                return SdhTransactionGenerate.GenerateLevyTran(ref pNewAccomAmount, pQty, pResID, pProductID,
                                                               pEffectiveDate, pLevies, pTerminalID, null, -1);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Inserts the posted transaction into a quote for the given account and reservation by
        /// calling InsertQuote on that transaction.
        /// </summary>
        [HttpPost]
        public bool InsertTransactionToQuote(SdhTransaction pTran, DateTime pDateCreated, int pAccountID, int pResID,
                                             int pActiveUserID)
        {
            try
            {
                return pTran.InsertQuote(pDateCreated, pAccountID, pResID, pActiveUserID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Deletes the quote transactions with the given IDs through SdhQuote.DeleteTransaction.
        /// </summary>
        [HttpPost]
        public bool DeleteQuoteTransaction(List<int> IDs)
        {
            try
            {
                return SdhQuote.DeleteTransaction(IDs);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Returns the decimal that SdhCommission.SetCommissionValues computes for the quote and
        /// the posted reservation.
        /// </summary>
        [HttpPost]
        public decimal SetCommissionValues(int pQuoteID, SdhReservation pRes)
        {
            try
            {
                return SdhCommission.SetCommissionValues(pQuoteID, pRes);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        #endregion

        #region ReservationWizard

        /// <summary>
        /// Saves a cancelled reservation through SdhReservation.SaveCancelledReservation and
        /// returns its ResponseStruct.
        /// </summary>
        [HttpPost]
        public Structs.ResponseStruct SaveCancelledReservation(SdhReservation pRes, int pActiveUserID)
        {
            try
            {
                return SdhReservation.SaveCancelledReservation(pRes, pActiveUserID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        #endregion

        #region Payment

        /// <summary>
        /// Saves a bank payment with its own Save method.
        /// </summary>
        [HttpPost]
        public bool SaveBankPayment(SdhBankPayments pBankPayment)
        {
            try
            {
                return pBankPayment.Save();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Invoices a reservation through SdhTransaction.InvoiceRefundedZeroBalancedBooking and
        /// returns the int it gives back. pAccID defaults to -1 when the client leaves it out.
        /// </summary>
        [HttpPost]
        public int InvoiceRefundedZeroBalancedBooking(SdhReservation pRes, int pActiveUserID, int pAccID = -1)
        {
            try
            {
                return SdhTransaction.InvoiceRefundedZeroBalancedBooking(pRes, pActiveUserID, pAccID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        #endregion
        #region ReservationWizard
        /// <summary>
        /// Creates a reservation from the wizard details, master product and terminal, and returns
        /// the int from SdhReservation.CreateNewReservation.
        /// </summary>
        [HttpPost]
        public int SaveWizardReservation(Structs.NewReservationWizardDetails pNewResDetails, int pMasterProductID, string pActiveTerminalID)
        {
            try
            {
                return SdhReservation.CreateNewReservation(pNewResDetails, pMasterProductID, pActiveTerminalID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Adds a member to a group reservation from the wizard details and terminal, through
        /// SdhGroupReservation.AddGroupMember.
        /// </summary>
        [HttpPost]
        public bool AddGroupMember(Structs.NewReservationWizardDetails pNewResDetails, string pActiveTerminalID)
        {
            try
            {
                return SdhGroupReservation.AddGroupMember(pNewResDetails, pActiveTerminalID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Saves one reservation transaction and returns its TransactionID.
        /// </summary>
        [HttpPost]
        public int SaveReservationTransaction(SdhTransaction pTran, int pActiveUserID)
        {
            try
            {
                // The transaction is passed by ref, so the TransactionID read next comes from
                // whatever instance SaveReservationTransaction leaves in pTran.
                SdhTransaction.SaveReservationTransaction(ref pTran, pActiveUserID);
                // The ID is returned even if the save did not set it; the client then gets
                // whatever the posted object already held.
                return pTran.TransactionID;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        #endregion

        #region Cancellation
        /// <summary>
        /// Runs cancellation processing for the posted data through
        /// SdhTransaction.ProcessCancellation.
        /// </summary>
        [HttpPost]
        public bool ProcessCancellation(Structs.ProcessCancellationStruct pData)
        {
            try
            {
                return SdhTransaction.ProcessCancellation(pData);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        #endregion
        #region UserRegistration
        /// <summary>
        /// Checks a username against SdlUsers.UsernameExists, using the pUserID and pUserName keys
        /// read from an untyped JObject.
        /// </summary>
        [HttpPost]
        public bool ValidUsername(JObject pData)
        {
            try
            {

                if (!(pData.HasValues) && pData.Count == 2)
                    return false;

                // This returns false only when both keys are missing. If just one is missing, the
                // conversions below receive null.
                if (pData.GetValue("pUserID") == null && pData.GetValue("pUserName") == null)
                    return false;

                // Convert.ToInt32 turns a null token into 0, so a missing pUserID is checked as
                // user 0.
                var userID = Convert.ToInt32(pData.GetValue("pUserID"));
                var user = Convert.ToString(pData.GetValue("pUserName"));
                // Convert.ToString gives an empty string for a missing pUserName, so that case and
                // a blank name both return false before SdlUsers is queried.
                if(string.IsNullOrEmpty(user))
                    return false;

                return SdlUsers.UsernameExists(userID, user);                
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Checks a password through SdlUsers.PasswordExists, reading pUserID and pPassword from an
        /// untyped JObject in the same way as ValidUsername.
        /// </summary>
        [HttpPost]
        public bool ValidPassword(JObject pData)
        {
            try
            {

                if (!(pData.HasValues) && pData.Count == 2)
                    return false;

                // As with ValidUsername, this returns false only when both keys are missing. A
                // lone missing pUserID becomes 0 on the next line.
                if (pData.GetValue("pUserID") == null && pData.GetValue("pPassword") == null)
                    return false;

                var userID = Convert.ToInt32(pData.GetValue("pUserID"));
                var password = Convert.ToString(pData.GetValue("pPassword"));
                // A missing or empty password returns false before SdlUsers.PasswordExists is
                // called.
                if (string.IsNullOrEmpty(password))
                    return false;

                return SdlUsers.PasswordExists(userID, password);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        #endregion \UserRegistration

        /// <summary>
        /// Saves a note and reports the outcome as a ResponseStruct holding the save flag and the
        /// note's ID.
        /// </summary>
        [HttpPost]
        public Structs.ResponseStruct SaveNote1(SdlNote pNote,int pActiveUserID)
        {
            try
            {
                // The response starts as a failure with ID 0 and empty texts, and only Result and
                // ID are overwritten below.
                var responseStruct = new Structs.ResponseStruct
                    {
                        ID = 0,
                        Result = false,
                        CaptionText = string.Empty,
                        MessageText = string.Empty
                    };
                responseStruct.Result = pNote.Save(pActiveUserID);
                // NoteID is read after Save whether it succeeded or not, so a failed save returns
                // whatever ID the note holds then.
                responseStruct.ID = pNote.NoteID;
                return responseStruct;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }

        }
        #region Online Help
        /// <summary>
        /// Sends a reply to a survey through SdlContact.ReplyToBDCReview and returns the flag and
        /// its out message in a ResponseStruct.
        /// </summary>
        [HttpPost]
        public Structs.ResponseStruct ReplyToBDCReview(Structs.Survey pSurvey, int pActiveUserID)
        {
            try
            {
                // ID stays 0 and CaptionText stays empty, so the client should rely only on Result
                // and MessageText.
                var responseStruct = new Structs.ResponseStruct
                {
                    ID = 0,
                    Result = false,
                    CaptionText = string.Empty,
                    MessageText = string.Empty
                };
                string pMessage;
                // The out message is copied into MessageText whether the reply succeeded or
                // failed.
                responseStruct.Result = SdlContact.ReplyToBDCReview(pSurvey, pActiveUserID, out pMessage);
                responseStruct.MessageText = pMessage;
                return responseStruct;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }


        }
        #endregion

        #region Employees

        /// <summary>
        /// Saves an employee group and returns its ID.
        /// </summary>
        [HttpPost]
        public int SaveEmployeeGroup(SdlEmployeeGroup pEmpGroup)
        {
            try
            {
                if (pEmpGroup.Save())
                    return pEmpGroup.EmployeeGroupID;
                // -1 marks a failed save, which keeps it apart from a real group ID.
                return -1;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        #endregion

        #region User

        /// <summary>
        /// Sets or clears a user's super-user flag from pUserID and pSuperUser in a JObject, acting
        /// as the active user.
        /// </summary>
        [HttpPost]
        public bool SetSuperUser(JObject pData, int pActiveUserID)
        {
            try
            {

                if (!(pData.HasValues) && pData.Count == 2)
                    return false;

                // A missing pUserID converts to 0. Convert.ToBoolean turns a missing pSuperUser
                // into false, so leaving it out clears the flag.
                var userID = Convert.ToInt32(pData.GetValue("pUserID"));
                var superUser = Convert.ToBoolean(pData.GetValue("pSuperUser"));

                return SdlUsers.SetSuperUser(userID, superUser, pActiveUserID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        /// <summary>
        /// Stores the given list of security IDs for a user through
        /// SdhUserSecurity.PutUsersSecurityIDValues.
        /// </summary>
        [HttpPost]
        public bool PutUserSecurityIDValues(int pUserID, List<int> pSecurities)
        {
            try
            {
                return SdhUserSecurity.PutUsersSecurityIDValues(pUserID, pSecurities);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Writes one activity log entry from the posted data, as a group activity or a normal one
        /// depending on pIsGroup.
        /// </summary>
        [HttpPost]
        public bool AddActivity(SdlActivityLog.AddActivityData pActivityData, bool pIsGroup)
        {
            try
            {
                // Both branches pass the same four fields and differ only in the SdlActivityLog
                // method they call.
                if (pIsGroup)
                {
                    SdlActivityLog.AddGroupActivity(pActivityData.Description, pActivityData.Category,
                                                   pActivityData.Tag, pActivityData.ActiveUserID);
                }
                else
                {
                    SdlActivityLog.AddActivity(pActivityData.Description, pActivityData.Category, pActivityData.Tag,
                                               pActivityData.ActiveUserID);
                }
                // The action returns true whenever logging completes, since neither logging call
                // returns a value here.
                return true;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        #endregion
        #region Tax
        /// <summary>
        /// Saves the set of tax IDs for a reservation, or for a group when pIsGroup is true,
        /// through SdhTaxes.SaveReservationTaxes.
        /// </summary>
        [HttpPost]
        public bool SaveReservationTaxes(int pResID, List<int> pTaxIDs, bool pIsGroup)
        {
            try
            {
                return SdhTaxes.SaveReservationTaxes(pResID, pTaxIDs, pIsGroup);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Assigns the given tax IDs to a product type through SdhTaxes.PutTaxes.
        /// </summary>
        [HttpPost]
        public bool PutTaxes(int pProductTypeID, List<int> pTaxIDs)
        {
            try
            {
                return SdhTaxes.PutTaxes(pProductTypeID, pTaxIDs);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        #endregion
        #region Rate Period

        /// <summary>
        /// Builds a BelraBex.OverrideRates from the posted generate info and returns the result of
        /// its Generate method.
        /// </summary>
        [HttpPost]
        public bool OverrideRates(OverrideRates.GenerateInfo pGenerateInfo)
        {
            try
            {
                // A new generator is built for each request, so nothing carries over between
                // calls.
                var oGenerate = new BelraBex.OverrideRates(pGenerateInfo);
                return oGenerate.Generate();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        #endregion
        #region Split Reservation
        /// <summary>
        /// Splits the selected rooms off a reservation through BelraBex.SplitReservation.Split and
        /// returns its ResponseStruct. The apply-target-rate flag, user and terminal are passed
        /// through unchanged.
        /// </summary>
        [HttpPost]
        public Structs.ResponseStruct SplitReservation(List<SplitReservation.ResSplitRoomItem> pSelectedRooms,
                                                       int pReservationID, bool pApplyTargetRate,int pActiveUserID,
                                                       string pActiveTerminalNo)
        {
            try
            {
                return BelraBex.SplitReservation.Split(pSelectedRooms, pReservationID, pApplyTargetRate,  pActiveUserID, pActiveTerminalNo);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        #endregion
        /// <summary>
        /// Saves the levies for a rate name and logs one activity when the save succeeds.
        /// </summary>
        [HttpPost]
        public bool PutLevies(List<Structs.RateLevyInfo> pLevyInfos, int pRateNameID, int pActiveUserID)
        {
            try
            {
                // SdhLevies.PutLevies takes the rate name ID first and the list second, the
                // reverse of this endpoint's parameter order.
                var isSaved = SdhLevies.PutLevies(pRateNameID, pLevyInfos);
                // The activity is logged only after a successful save, with tag -1 and the
                // Reservations category.
                if (isSaved)
                    SdlActivityLog.AddActivity("User updated levies settings", Enums.ActivityCategory.Reservations, -1,
                                               pActiveUserID);

                return isSaved;
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Prepares the posted month rates and then saves them for the given product, with a flag
        /// for accommodation.
        /// </summary>
        [HttpPost]
        public bool SaveMonthRate(SdhMonthRates pMonthRates, bool pIsAccom, int pProductID, int pActiveUserID)
        {
            try
            {
                // SetPrivateVarsForSave takes the object by ref and runs before Save, so Save acts
                // on whatever instance and values it leaves in pMonthRates.
                SdhMonthRates.SetPrivateVarsForSave(ref pMonthRates);
                return pMonthRates.Save(pIsAccom, pProductID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }



        #region RateName Settings

        /// <summary>
        /// Saves a rate name with its own Save method.
        /// </summary>
        [HttpPost]
        public bool SaveRateName(SdhRateName pRateName)
        {
            try
            {
                return pRateName.Save();
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Saves the list of account rates for a rate name. The action returns no value, so the
        /// client learns of a failure only from an exception.
        /// </summary>
        [HttpPost]
        public void SaveAccountRatesList(List<SdhAccountRates.AccountRateVals> pAccountRates, int pRateNameID,
                                         int pActiveUserID)
        {
            try
            {
                SdhAccountRates.SaveAccountRatesList(pAccountRates, pRateNameID, pActiveUserID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        #endregion
        #region ProductController
        /// <summary>
        /// Returns the product list that SdhProducts.GetProductsForProductSelect builds from the
        /// posted selection parameters.
        /// </summary>
        [HttpPost]
        public List<Structs.ProductInfo> GetProductsForProductSelect(Structs.ProductSelectParamStruct pData)
        {
            try
            {
                return SdhProducts.GetProductsForProductSelect(pData);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
        #endregion ProductController
        /// <summary>
        /// Saves the posted room-rate wizard data for the active user and returns its
        /// ResponseStruct.
        /// </summary>
        [HttpPost]
        public Structs.ResponseStruct SaveRoomRateWizardData(RoomRateWizard pRateData, int pActiveUserID)
        {
            try
            {
                return pRateData.Save(pActiveUserID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Adds a new rate period from the wizard data under the given rate name.
        /// </summary>
        [HttpPost]
        public Structs.ResponseStruct AddRoomRatePeriod(RoomRateWizard pRateData, int pRateNameID,
                                                        int pActiveUserID)
        {
            try
            {
                // The wizard object passes itself to its own AddNewPeriod, with the user ID before
                // the rate name ID.
                return pRateData.AddNewPeriod(pRateData, pActiveUserID, pRateNameID);
            }
            catch (ApplicationException ae)
            {
                throw new Exception(ae.Message, ae.InnerException);
            }
        }
    }
}
