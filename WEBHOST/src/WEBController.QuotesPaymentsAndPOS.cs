/*
 * Exposes quote, transaction, invoice, payment, accounting and point-of-sale operations as HTTP
 * GET actions on the partial WEBController. Almost every action is a thin wrapper. It forwards its
 * query parameters to a static method or constructor on a BelraBex type, or reads an SdlCache
 * property, and returns the result for serialization. Each action catches only
 * ApplicationException, and most rethrow it as a plain Exception carrying the same message and
 * that exception's inner exception. Other exception types pass through unchanged. A few actions
 * add logic of their own: null-to-empty-list handling, choosing a group or single reservation as
 * the transaction source, a row-count query, and a two-step cancellation check.
 */
using System.Net.Http;
using System.Web.Http;
using System.Collections.Generic;
using BelraBex;
using static BelraBex.Structs;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;
using System;
using System.Web;
using SBase;

using WEBHOST.Attributes;
namespace WEBHOST
{
    public partial class WEBController : ApiController
    {
        /// <summary>
        /// Returns the levies for a rate name. A null result from SdhLevies.GetLevies is replaced
        /// with an empty list, so the client receives an empty JSON array instead of null.
        /// </summary>
        [HttpGet]
        public List<RateLevyInfo> GetLevies(int pRateNameID)
        {
            try
            {
                List<RateLevyInfo> lRes = SdhLevies.GetLevies(pRateNameID);

                if (lRes == null)
                {
                    return new List<RateLevyInfo>();
                }
                return lRes;
            }

            catch (ApplicationException ex)
            {
                // The new Exception does not wrap ex itself. Only ex.Message and ex.InnerException
                // carry over, so the ApplicationException's own type and stack trace are not in
                // what propagates. Every rethrowing catch below follows this same pattern.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The answer comes straight from SdhQuote.checkIsConverted for the given quote ID.
        /// </summary>
        [HttpGet]
        public bool CheckIsConvertedQuote(int pQuoteID)
        {
            try
            {
                return SdhQuote.checkIsConverted(pQuoteID);
            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Loads the transactions attached to a quote.
        /// </summary>
        [HttpGet]
        public List<SdhTransaction> GetQuoteTransactions(int pQuoteID)
        {
            try
            {
                List<SdhTransaction> lTrans = SdhTransaction.GetQuoteTransactions(pQuoteID);
                // As in GetLevies, a null from the domain call becomes an empty list.
                return lTrans != null ? lTrans : new List<SdhTransaction>();

            }

            catch(ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        
        /// <summary>
        /// The five filter flags pass to SdhQuote.LoadQuotesList in the same order they are
        /// declared. These parameters have no p prefix, so the query-string keys are IsActive,
        /// ConfOnly, AccomOnly, IsWaitlist and IsConverted.
        /// </summary>
        [HttpGet]
        public List<SdhQuote.SdhQuotesList> LoadQuotesList(bool IsActive, bool ConfOnly, bool AccomOnly, bool IsWaitlist, bool IsConverted)
        {
            try
            {
                return SdhQuote.LoadQuotesList(IsActive, ConfOnly, AccomOnly, IsWaitlist, IsConverted);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        


        /// <summary>
        /// Builds a full SdhQuote through its constructor, which takes the quote ID and the calling
        /// application type.
        /// </summary>
        [HttpGet]
        public SdhQuote LoadQuote(int pQuoteID, BelraBex.Enums.ShAppTypes pCurrentApp)
        {
            try
            {
                return new SdhQuote(pQuoteID, pCurrentApp);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Deletion happens inside SdhQuote.Deleted, and its boolean is returned unchanged. Because
        /// the action is marked HttpGet, a plain GET request triggers the delete.
        /// </summary>
        [HttpGet]
        public bool DeleteQuote(int pQuoteID)
        {
            try
            {
                return SdhQuote.Deleted(pQuoteID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Passes the quote ID, the reservation ID and the user ID unchanged to
        /// SdhQuote.UpdateConvertedQuoteToReservation and returns its result.
        /// </summary>
        [HttpGet]
        public bool UpdateConvertedQuoteToReservation(int pQuoteID, int pResID, int pUserID)
        {
            try
            {
                return SdhQuote.UpdateConvertedQuoteToReservation(pQuoteID, pResID, pUserID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// Both flags are forwarded unchanged with the quote and user IDs. What they select is
        /// decided inside SdhQuote.DeRegisterQuote.
        /// </summary>
        [HttpGet]
        public bool DeRegisterQuote(int pQuoteID, int pActiveUserID, bool pIsWaitlist, bool pRegister)
        {
            try
            {
                return SdhQuote.DeRegisterQuote(pQuoteID, pActiveUserID, pIsWaitlist, pRegister);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The list comes from SdhRateNames.LoadAllActive.
        /// </summary>
        [HttpGet]
        public List<SdhRateName> LoadAllRateNames()
        {
            try
            {
                return SdhRateNames.LoadAllActive();

            }

            catch(ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the per-product-type maximum pax list from SdhProductTypes.
        /// </summary>
        [HttpGet]
        public List<RoomTypeMaxPax> GetMaxPaxPerProductType()
        {
            try
            {
                return SdhProductTypes.GetMaxPaxPerProductType();
            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// Wizard availability is read from the venue in SdlCache.ActiveVenueFromDB. The date range
        /// is passed through without validation, so handling a start after the end is left to
        /// GetAvailWizardProductTypes.
        /// </summary>
        [HttpGet]
        public List<AvailableProductType> GetAvailableProductTypes(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return SdlCache.ActiveVenueFromDB.GetAvailWizardProductTypes(pStartDate, pEndDate);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Uses the same cached venue and the same pass-through range as GetAvailableProductTypes,
        /// but returns rooms instead of product types.
        /// </summary>
        [HttpGet]
        public List<AllAvailableWizardRooms> GetAvailableRooms(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return SdlCache.ActiveVenueFromDB.GetAvailableWizardRooms(pStartDate, pEndDate);
            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }
        /// <summary>
        /// Totals payments on a reservation. Which payments count is narrowed by pAll and
        /// pInternetCCOnly inside SdhTransaction.CalcPaymentsOnReservation. CanCancelBooking below
        /// calls the same method with true and false.
        /// </summary>
        [HttpGet]
        public decimal CalculatePaymentsOnReservation(int pResID, bool pAll, bool pInternetCCOnly)
        {
            try
            {
                return SdhTransaction.CalcPaymentsOnReservation(pResID, pAll, pInternetCCOnly);
            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the array produced by SdlBankTerminals.readConfiguration.
        /// </summary>
        [HttpGet]
        public BankTerminalInfo[] getBankTerminals()
        {
            try
            {
                return SdlBankTerminals.readConfiguration();
            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        

        /// <summary>
        /// Looks up the value for a venue through BelraBex.SHD.PMS2SHD.GetePayID.
        /// </summary>
        [HttpGet]
        public string GetePayID(int pVenueID)
        {
            try
            {
                return BelraBex.SHD.PMS2SHD.GetePayID(pVenueID);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Returns an SdhBankPayments created with its parameterless constructor; no ID or filter
        /// is supplied.
        /// </summary>
        [HttpGet]
        public SdhBankPayments LoadBankPayments()
        {
            try
            {
                return new SdhBankPayments();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }


        /// <summary>
        /// The reference format depends on the BankswitchType passed to
        /// SdhBankPayments.RandomRefNumber.
        /// </summary>
        [HttpGet]
        public string GetRandomReferenceNumber(BelraBex.Enums.BankswitchType pType)
        {
            try
            {
                return SdhBankPayments.RandomRefNumber(pType);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Starts a transaction on the given payment device through
        /// PayBayInterface.StartTransaction and returns the string it produces. The amount binds
        /// from the query string as a decimal.
        /// </summary>
        [HttpGet]
        public string getCreditCardReference(int pPaymentDeviceID, BelraBex.Enums.PayBayTransactionType pTransactionType, decimal pAmount, int pActiveUserID)
        {
            try
            {
                return PayBayInterface.StartTransaction(pPaymentDeviceID, pTransactionType, pAmount, pActiveUserID);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Returns the commission percentage as a double for the account and rate-name pair.
        /// </summary>
        [HttpGet]
        public double GetCommissionPercentage(int pAccountID, int pRateNameID)
        {
            try
            {
                return SdhAccountRates.GetCommPercentage(pAccountID, pRateNameID);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Passes the bank payment ID and transaction ID to SdhBankPayments.UpdatePaymentVCS and
        /// returns its boolean.
        /// </summary>
        [HttpGet]
        public bool UpdatePaymentVCS(int pBankPaymentID, int pTranID)
        {
            try
            {
                return SdhBankPayments.UpdatePaymentVCS(pBankPaymentID, pTranID);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }


        /// <summary>
        /// Answers with a direct row count on SdTransactions instead of delegating to a domain
        /// class.
        /// </summary>
        [HttpGet]
        public bool GetExpenseCommissions(int pResID, int pActiveUserID)
        {
            try
            {
                // The clause is built by concatenating the commissions expense-type enum value and
                // pResID. For pResID 42, it ends with "Cancel_TransactionID IS NULL AND
                // TransferedFrom_ReservationID=42". The action returns true when at least one row
                // matches.
                string lWhere = " WHERE ExpenseTypeID=" + ((int)BelraBex.Enums.ExpenseTypeConsts.Commissions).ToString() + " AND Cancel_TransactionID IS NULL AND TransferedFrom_ReservationID=" + pResID.ToString();
                return Utils.CountRows("SdTransactions", lWhere) > 0;

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }


        /// <summary>
        /// The flag is forwarded to AutomateCorrespondence.AutomateCorrespondenceActive, which
        /// produces the answer.
        /// </summary>
        [HttpGet]
        public bool AutomateCorrespondenceActive(bool pCheckStatus)
        {
            try
            {
                return BelraBex.AutomateCorrespondence.AutomateCorrespondenceActive(pCheckStatus);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Runs AutomateCorrespondences and returns its boolean.
        /// </summary>
        [HttpGet]
        public bool AutomateCorrespondence()
        {
            try
            {
                return BelraBex.AutomateCorrespondence.AutomateCorrespondences();

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Unlike most actions here, an ApplicationException in this action is swallowed and
        /// reported as false. True means CancelContactTransactions returned without throwing. Other
        /// exception types still propagate to the caller.
        /// </summary>
        [HttpGet]
        public bool CancelContactTransactions(int pResID, int pContactID, int pActiveUserID)
        {
            try
            {
                SdhTransaction.CancelContactTransactions(pResID, pContactID, pActiveUserID);
                return true;

            }
            catch (ApplicationException ex)
            {
                return false;
            }

        }


        /// <summary>
        /// Loads the reservations belonging to a group folio.
        /// </summary>
        [HttpGet]
        public List<SdhReservation> GetGroupReservations(int pGroupReservationFolio)
        {
            try
            {
                return SdhGroupReservation.GetGroupResers(pGroupReservationFolio);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Deposit total for the reservation, narrowed by contact and account inside
        /// SdhTransaction.CalcDepositsOnReservation.
        /// </summary>
        [HttpGet]
        public decimal CalculateDepositOnReservation(int pResID, int pContactID, int pAccountID)
        {
            try
            {
                return SdhTransaction.CalcDepositsOnReservation(pResID, pContactID, pAccountID);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Reads the forex date from the cached venue in SdlCache.ActiveVenueFromDB.
        /// </summary>
        [HttpGet]
        public DateTime GetForexDate()
        {
            try
            {
                return SdlCache.ActiveVenueFromDB.GetForexDate();

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }


        }

        /// <summary>
        /// All six parameters, including the field name string, pass unchanged to
        /// SdhGroupReservation.ChangeGroupVals.
        /// </summary>
        [HttpGet]
        public bool ChangeGroupVals(int pResID, int pGroupResID, string pField, int pVal, bool pChange, int pActiveUserID)
        {
            try
            {
                return SdhGroupReservation.ChangeGroupVals(pResID, pGroupResID, pField, pVal, pChange, pActiveUserID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// The second argument to SdhReservation.GetConfResers is fixed at true, so callers cannot
        /// request the other setting.
        /// </summary>
        [HttpGet]
        public List<SdhReservation> GetConferenceReservations(int pConfID)
        {
            try
            {
                return SdhReservation.GetConfResers(pConfID, true);


            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }




        /// <summary>
        /// Returns the account's default rate name ID from SdlAccount.
        /// </summary>
        [HttpGet]
        public int GetDefaultReservationRateNameID(int pAccountID)
        {
            try
            {
                return SdlAccount.GetDefaultReservationRateNameID(pAccountID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the conference ID to SdhReservation.IsDisableCancelRooms.
        /// </summary>
        [HttpGet]
        public bool IsDisableCancelRooms(int pConfID)
        {
            try
            {
                return SdhReservation.IsDisableCancelRooms(pConfID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns discount reasons as loaded by SdlExpenseTypes.loadDiscountReasons.
        /// </summary>
        [HttpGet]
        public List<DiscountReasons> LoadDiscountReason()
        {
            try
            {
                return SdlExpenseTypes.loadDiscountReasons();
            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Returns the tax entries that apply to one expense type.
        /// </summary>
        [HttpGet]
        public List<TaxInfo> GetExpenseTaxInfos(int pExpenseTypeID)
        {
            try
            {
                return SdhTaxes.GetExpenseTaxInfos(pExpenseTypeID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }


        

        /// <summary>
        /// Returns the integer SdhInvoice.CommissionInvoiced gives for this account, rate name and
        /// reservation.
        /// </summary>
        [HttpGet]
        public int CommissionInvoiced(int pOtherAccID, int pRateNameID, int pReservationID)
        {
            try
            {
                return SdhInvoice.CommissionInvoiced(pOtherAccID, pRateNameID, pReservationID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }




        /// <summary>
        /// Passes the invoice ID and the acting user to SdhInvoice.MoveInvoice and returns its
        /// result.
        /// </summary>
        [HttpGet]
        public bool MoveInvoice(int pInvID, int pActiveUserID)
        {
            try
            {
                return SdhInvoice.MoveInvoice(pInvID, pActiveUserID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// pOnAccount is forwarded with the reservation ID to SdhInvoice.GetInvoiceIDOnReservation,
        /// which picks which invoice ID comes back.
        /// </summary>
        [HttpGet]
        public int GetInvoiceIDOnReservation(int pResID, bool pOnAccount)
        {
            try
            {
                return SdhInvoice.GetInvoiceIDOnReservation(pResID, pOnAccount);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }



        /// <summary>
        /// Same check CanCancelBooking runs first; the folio and conference IDs widen the lookup
        /// beyond the single reservation.
        /// </summary>
        [HttpGet]
        public bool IsReservationTransactionInvoiced(int pReservationID, int pGroupReservationFolio, int pConfResID)
        {
            try
            {
                return SdhInvoice.IsResTransInvoiced(pReservationID, pGroupReservationFolio, pConfResID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Returns whether commission is deducted for the account and rate-name pair.
        /// </summary>
        [HttpGet]
        public bool GetCommissionDeducted(int pAccountID, int pRateNameID)
        {
            try
            {
                return SdhAccountRates.GetCommDeducted(pAccountID, pRateNameID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// All five parameters, including the reason text and pNotPayments, are forwarded to
        /// SdhTransaction.CancelAllTransactions.
        /// </summary>
        [HttpGet]
        public bool CancelAllTransactions(int pResID, bool pIsGroup, string pReason, int pActiveUserID, bool pNotPayments)
        {
            try
            {
                return SdhTransaction.CancelAllTransactions(pResID, pIsGroup, pReason, pActiveUserID, pNotPayments);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }


        }


        /// <summary>
        /// Returns an SdhInvoice created with its parameterless constructor.
        /// </summary>
        [HttpGet]
        public SdhInvoice LoadInvoice()
        {
            try
            {
                return new SdhInvoice();

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }


        /// <summary>
        /// pForAccount is forwarded to SdhTransaction.MustRefundReservation along with the
        /// reservation ID.
        /// </summary>
        [HttpGet]
        public bool MustRefundReservation(int pResID, bool pForAccount)
        {
            try
            {
                return SdhTransaction.MustRefundReservation(pResID, pForAccount);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Makes the same call as GetDefaultReservationRateNameID, so both actions return the same
        /// value for a given account.
        /// </summary>
        [HttpGet]
        public int GetDefaultReservationAccountRateNameID(int pAccountID)
        {
            try
            {
                return SdlAccount.GetDefaultReservationRateNameID(pAccountID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the title-and-surname string for a contact from SdlContact.GetTitleSurname.
        /// </summary>
        [HttpGet]
        public string GetContactTitleSurname(int pContactID)
        {
            try
            {
                return SdlContact.GetTitleSurname(pContactID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }



        /// <summary>
        /// Returns only the expense types that SdlExpenseTypes.getActiveExpenseTypes treats as
        /// active.
        /// </summary>
        [HttpGet]
        public List<BelraBex.SdlExpenseType> LoadAllExpenseTypes()
        {
            try
            {
                return SdlExpenseTypes.getActiveExpenseTypes();

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// Balance for one reservation, from SdhTransaction.CalcReservationBalance.
        /// </summary>
        [HttpGet]
        public decimal CalculateReservationBalance(int pResID)
        {
            try
            {
                return SdhTransaction.CalcReservationBalance(pResID);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Group-level balance, keyed by a reservation ID.
        /// </summary>
        [HttpGet]
        public decimal CalculateBalanceOnGroup(int pResID)
        {
            try
            {
                return SdhTransaction.CalcBalanceOnGroup(pResID);

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }


        /// <summary>
        /// Served from the SdlCache.PaymentTypes property instead of a fresh load, so results
        /// reflect that cache until it is refreshed.
        /// </summary>
        [HttpGet]
        public List<BelraBex.SdlPaymentType> LoadAllPaymentTypes()
        {



            try
            {
                return SdlCache.PaymentTypes;

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }
        /// <summary>
        /// Loaded through SdlPaymentDevices.LoadAll, unlike payment types and currencies, which
        /// come from the cache.
        /// </summary>
        [HttpGet]
        public List<BelraBex.SdlPaymentDevices> LoadAllPaymentDevices()
        {
            try
            {
                return SdlPaymentDevices.LoadAll();

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// Returned from SdlCache.Currencies, so this follows the same cache behaviour as
        /// LoadAllPaymentTypes.
        /// </summary>
        [HttpGet]
        public List<SdhCurrency> LoadAllCurrencies()
        {
            try
            {
                return SdlCache.Currencies;

            }

            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }



        /// <summary>
        /// pReturnContactBalance is forwarded with the three IDs, and SdhTransaction decides which
        /// balance comes back.
        /// </summary>
        [HttpGet]
        public decimal CalculateReservationContactAccountBalance(int pResID, int pContactID, int pAccountID, bool pReturnContactBalance)
        {
            try
            {
                return SdhTransaction.CalcReservationContactAccountBalance(pResID, pContactID, pAccountID, pReturnContactBalance);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }


        /// <summary>
        /// Returns an SdhTransaction built from its constructor for the given transaction type.
        /// </summary>
        [HttpGet]
        public SdhTransaction LoadTransaction(BelraBex.Enums.TransactionTypes pTranType)
        {
            try
            {
                return new SdhTransaction(pTranType);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }





        /// <summary>
        /// Returns transactions filtered for a reservation, guest flag, contact and account.
        /// </summary>
        [HttpGet]
        public List<SdhTransaction> GetFilterTransactionArray(int pReservationID, int pGroupReservationFolio, bool pIsGuest, int pContactID, int pAccountID)
        {
            try
            {
                List<SdhTransaction> lTransList = new List<SdhTransaction>();
                // Picks the source. A positive group folio loads by folio with true. Otherwise the
                // reservation ID is used with false. For example, folio 0 and reservation 15 call
                // GetReservationGroupTransactions(15, false).
                if (pGroupReservationFolio > 0)
                {
                    lTransList = GetReservationGroupTransactions(pGroupReservationFolio, true);
                }
                else
                {
                    lTransList = GetReservationGroupTransactions(pReservationID, false);
                }
                // Whichever list was loaded, pReservationID is still passed to the filter.
                return SdhTransactionLayout.FilterTransArray(lTransList, pReservationID, pIsGuest, pContactID, pAccountID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }




        /// <summary>
        /// Same source selection as GetFilterTransactionArray. The difference is that it calls the
        /// FilterTransArray overload that takes an InvoiceType instead of a guest flag.
        /// </summary>
        [HttpGet]
        public List<SdhTransaction> GetFilterTransactionArray1(int pReservationID, int pGroupReservationFolio, BelraBex.Enums.InvoiceType pInvoiceType, int pContactID, int pAccountID)
        {
            try
            {
                List<SdhTransaction> lTransList = new List<SdhTransaction>();
                if (pGroupReservationFolio > 0)
                {
                    lTransList = GetReservationGroupTransactions(pGroupReservationFolio, true);
                }
                else
                {
                    lTransList = GetReservationGroupTransactions(pReservationID, false);
                }
                return SdhTransactionLayout.FilterTransArray(lTransList, pReservationID, pInvoiceType, pContactID, pAccountID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }




        /// <summary>
        /// Returns the GL mapping for a user as a JObject.
        /// </summary>
        [HttpGet]
        public JObject GetGLMapping(int pUserID)
        {
            try
            {
                JObject lData = new JObject();
                // The empty JObject is passed by ref. SdlAccountingExports.UpdateMapping can fill
                // it or replace it, and whatever lData holds afterwards is returned.
                SdlAccountingExports.UpdateMapping(pUserID, ref lData);

                return lData;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the JObject built by SdlAccountingExports.GetAccountingData for the export type
        /// and export ID.
        /// </summary>
        [HttpGet]
        public JObject GetAccountingData(int pAccountingType, int pExportID)
        {
            try
            {
                return SdlAccountingExports.GetAccountingData(pAccountingType, pExportID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// A booking can be cancelled only when none of its transactions are invoiced and its
        /// payments total exactly zero.
        /// </summary>
        [HttpGet]
        public bool CanCancelBooking(int pReservationID, int pGroupFolio, int pConfResID)
        {
            try
            {
                // The invoiced check runs first and returns immediately, so payments are only
                // summed for uninvoiced bookings.
                if(SdhInvoice.IsResTransInvoiced(pReservationID, pGroupFolio, pConfResID))
                {
                    return false;
                }


                // The sum uses pAll true and pInternetCCOnly false. A total of 0 allows
                // cancellation, and any other value, positive or negative, blocks it.
                if (SdhTransaction.CalcPaymentsOnReservation(pReservationID, true, false) != 0)
                {
                    return false;
                }

                return true;


                
            }

            catch (ApplicationException ex)
            {
                // This action and GetNote log the exception before rethrowing; the other
                // rethrowing actions do not.
                Utils.WriteLog(ex, Utils.LogType.ConsoleLog);
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Returns an SdlNote built by its constructor from the note ID.
        /// </summary>
        [HttpGet]
        public SdlNote GetNote(int pNoteID)
        {
            try
            {
                return new SdlNote(pNoteID);

            }
            catch (ApplicationException ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ConsoleLog);
                throw new Exception(ex.Message, ex.InnerException);
            }

        }


        /// <summary>
        /// Reads from SdlCache.ActiveVenue, while the availability and forex actions use
        /// SdlCache.ActiveVenueFromDB.
        /// </summary>
        [HttpGet]
        public int GetInterfaceUserID()
        {
            try
            {
                return SdlCache.ActiveVenue.InterfaceUserID;

            }
            catch (ApplicationException ex)
            {
                
                throw new Exception(ex.Message, ex.InnerException);
            }

        }


        /// <summary>
        /// Returns the POS terminals from StandalonePOS.
        /// </summary>
        [HttpGet]
        public List<POSTerminal> GetPOSTerminals()
        {
            try
            {
                return StandalonePOS.GetPOSTerminals();

            }
            catch (ApplicationException ex)
            {

                throw new Exception(ex.Message, ex.InnerException);
            }

        }
        /// <summary>
        /// Returns the POS rates from StandalonePOS.
        /// </summary>
        [HttpGet]
        public List<POSRate> GetPOSRates()
        {
            try
            {
                return StandalonePOS.GetPOSRates();

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Only this POS lookup is scoped by a terminal ID; the others take no parameters.
        /// </summary>
        [HttpGet]
        public List<POSCategory> GetPOSCategories(int pPOSTerminalID)
        {
            try
            {
                return StandalonePOS.GetPOSCategories(pPOSTerminalID);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Returns all POS subcategories without filtering.
        /// </summary>
        [HttpGet]
        public List<POSSubCategory> GetPOSSubCategories()
        {
            try
            {
                return StandalonePOS.GetPOSSubCategories();

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }



        /// <summary>
        /// Returns all POS products without filtering.
        /// </summary>
        [HttpGet]
        public List<POSProduct> GetPOSProducts()
        {
            try
            {
                return StandalonePOS.GetPOSProducts();

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }
        /// <summary>
        /// Returns all POS modifiers without filtering.
        /// </summary>
        [HttpGet]
        public List<POSModifier> GetPOSModifiers()
        {
            try
            {
                return StandalonePOS.GetPOSModifiers();

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Returns all POS users without filtering.
        /// </summary>
        [HttpGet]
        public List<POSUser> GetPOSUsers()
        {
            try
            {
                return StandalonePOS.GetPOSUsers();

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Deserializes JSON into T with JavaScriptSerializer and returns it boxed as object, so
        /// callers must cast the result.
        /// </summary>
        private object getClassFromJSon<T>(string JSon)
        {
            // Replaces a one-element array holding null with an empty array, so {"Items":[null]}
            // becomes {"Items":[]}. The replacement is plain text, so it also applies inside
            // string values.
            JSon = JSon.Replace("[null]", "[]");
            // Raises MaxJsonLength to 50,000,000 characters, above the serializer's smaller
            // default, so large payloads deserialize.
            var serializer = new JavaScriptSerializer() { MaxJsonLength = 50000000 };

            return serializer.Deserialize<T>(JSon);

        }
    }



}
