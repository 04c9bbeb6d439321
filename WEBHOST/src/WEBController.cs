/*
 * Exposes POST web API actions for a property-management back end: users, contacts, reservations,
 * quotes, transactions, cash-ups, channel uploads, check-in and check-out. Each action takes the
 * posted body or parameters, hands them to a static or instance method in the BelraBex library and
 * returns that method's result. Every action wraps its work in the same try/catch shape, and the
 * exception types it catches vary. A few actions also hold logic of their own: reading the date
 * window for a channel report upload, logging contact and quote changes, decoding a check-in
 * photo, and recording a deposit payment with a follow-up note and a status change. State shared
 * across requests lives in SdlCache, whose user list and active venue are read or replaced here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using WEBHOST.Attributes;
using BelraBex;
using static BelraBex.Structs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static LANREVO.ChannelContracts;
using System.Drawing;
using System.IO;

namespace WEBHOST
{
    [ReloadCacheActionFilter]
    public partial class WEBController : ApiController
    {
        /// <summary>
        /// Forwards the posted Email to SdlMapiEmail.SendServer and returns its success flag
        /// unchanged.
        /// </summary>
        [HttpPost]
        public bool SendEmail(Email pEmail)
        {
            // This try/catch shape recurs in every action. A caught exception is replaced by a new
            // plain Exception that carries its Message and its InnerException, not the caught
            // exception itself, so the new exception's inner chain starts one level further down.
            // Exception types not named in the catch pass through the action unchanged.
            try
            {
                return BelraBex.SdlMapiEmail.SendServer(pEmail);
               
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Saves the posted user through its own Save method and reports that method's result.
        /// </summary>
        [HttpPost]
        public bool SaveUser(SdlUser pUser)
        {
            try
            {
                return pUser.Save();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        [HttpPost]
        public bool SaveHTMLDoc(BelraBex.SdhHTMLDoc pHTMLDoc)
        {
            try
            {
                // Every HTML document saved through this endpoint is flagged WebOnly just before
                // Save, whatever value the client sent.
                pHTMLDoc.WebOnly = true;
                return pHTMLDoc.Save();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public SdlReservationReason SaveReservationReason(SdlReservationReason pReservationReason)
        {
            try
            {
                // The Save result is not checked. The same instance is returned to the caller
                // after Save has run on it.
                pReservationReason.Save();
                return pReservationReason;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public bool CompleteEmployeeTaskNotes(object[] pObject)
        {
            try
            {
                // The array must hold two elements. Element 0 is the JSON text of an integer list
                // and element 1 is the acting user's ID. For example, ["[4,7]", 12] completes task
                // notes 4 and 7 for user 12. A missing element or a non-numeric ID throws a
                // non-ApplicationException, which reaches the caller as it is.
                List<int> EmployeeTaskNoteIDs = (List<int>)this.getClassFromJSon<List<int>>(pObject[0].ToString());
                int ActiveUserID = Convert.ToInt32(pObject[1]);
                return BelraBex.Dashboard.CompleteEmployeeTaskNotes(EmployeeTaskNoteIDs, ActiveUserID);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        [HttpPost]
        public int UserExist(object[] pObject)
        {
            try
            {
                // Element 0 is the user name and element 1 the password. A null element makes
                // ToString throw, and that exception passes through the catch below unconverted.
                string userName = pObject[0].ToString();
                string password = pObject[1].ToString();
                // Replaces the shared SdlCache.Users list with a fresh LoadAll result on every
                // call, before the existence check runs.
                BelraBex.SdlCache.Users = SdlUsers.LoadAll("");
                return SdlUsers.Exist(userName, password);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        [HttpPost]
        public bool SetIsActive(ActivateDataTableItem pObject)
        {
            try
            {
                // The request's Type is cast to its integer value, so the numbering of that enum
                // is what SdlCache.SetIsActive receives along with the ID list and the new active
                // flag.
                return SdlCache.SetIsActive(((int)pObject.Type), pObject.IDs, pObject.IsActive);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        [HttpPost]
        public bool UpdateRoomStatus(int pProductID, int pProductStatusID)
        {
            try
            {
                // The room is addressed as a product. pProductID names it, and pProductStatusID is
                // the status handed to SdhProduct.UpdateProductStatus.
                return SdhProduct.UpdateProductStatus(pProductID, pProductStatusID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        [HttpPost]
        public string CheckEnforcedFieldsText (SdlContact pContact)
        {
            try
            {
                // Runs the enforced-field check on the contact exactly as posted. No stored copy
                // is loaded first, and the resulting text goes back to the client.
                return pContact.CheckEnforcedFieldsText();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public List<BelraBex.ReservationSearchFilter.SearchResultsModel> SearchFilter(
            BelraBex.ReservationSearchFilter.SearchFields pSearchFields)
        {
            try
            {
                // Hands the posted search fields straight to ReservationSearchFilter.Search and
                // returns its result list.
                return ReservationSearchFilter.Search(pSearchFields);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public CashUpResponseStruct CashupButtonMessage(List<BelraBex.Cashup.UsersModel> pUsersSelected, bool pSingleUser, int pActiveUserID, int pUserID)
        {
            try
            {
                // This action, like several below, catches Exception rather than only
                // ApplicationException. Any failure from Cashup therefore reaches the client as a
                // new Exception with the same message.
                return BelraBex.Cashup.CashupButtonMessage(pUsersSelected, pSingleUser, pActiveUserID, pUserID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct CashupButton(List<int> pUserIDs,  int pActiveUserID, int pUserID, decimal ptotalCashOnHand)
        {
            try
            {
                // Passes the selected user IDs, both user IDs and the counted cash total, as a
                // decimal, to Cashup.CashupButton.
                return BelraBex.Cashup.CashupButton(pUserIDs,pActiveUserID, pUserID, ptotalCashOnHand);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        
        [HttpPost]
        public List<BelraBex.CashupManagement.CashupManagementUsers> loadCashUpManagement(BelraBex.CashupManagement.CashUpManagementData pData)
        {
            try
            {
                // Loads the cash-up management rows for the posted filter data.
                return BelraBex.CashupManagement.loadCashUpManagement(pData);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public List<AllocInvoiceTransDetail> LoadTransInvoicesView(BelraBex.SdhInvoice pInvoice, bool pCheckShowAllocations)
        {
            try
            {
                // pCheckShowAllocations is forwarded as it stands and shapes the transaction view
                // returned for the invoice.
                return BelraBex.SdhInvoice.LoadTransInvoicesView(pInvoice, pCheckShowAllocations);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct InvoiceTransViewDateChange(UpdateInvoiceTransactionDate pData, int pActiveUserID)
        {
            try
            {
                // Only pData is handed to SdhInvoice.InvoiceTransViewDateChange, and its
                // ResponseStruct is returned.
                return BelraBex.SdhInvoice.InvoiceTransViewDateChange(pData);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        [HttpPost]
        public ResponseStruct RemoveAllocationViewInvoiceTrans(BelraBex.SdhInvoice pInvoice)
        {
            try
            {
                // Passes the posted invoice to the static removal method and returns its
                // ResponseStruct.
                return BelraBex.SdhInvoice.RemoveAllocationViewInvoiceTrans(pInvoice);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        [HttpPost]
        public List<ContactSearch.SearchContactResultModel> SearchContact(ContactSearch.ContactSearchFields pContactSearchFields, bool pMatchExact)
        {
            try
            {
                // pMatchExact is forwarded so the search method can choose between exact and
                // looser matching of the posted fields.
                return ContactSearch.SearchContact(pContactSearchFields, pMatchExact);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public int SaveContact(BelraBex.SdlContact pContact, int pResID, int pActiveUserID)
        {
            try
            {
                // The old copy is built from ContactID before Save runs, so it reflects the record
                // as it stood before this request. DoContactActivityLogs later receives both
                // copies.
                BelraBex.SdlContact oldSdlContact = new BelraBex.SdlContact(pContact.ContactID);

                if (pContact.Save(pActiveUserID))
                {
                    // Activity logs are written only when pResID is zero or more. A negative
                    // value, such as -1, saves the contact without any log.
                    if (pResID >= 0)
                    {
                        ContactSearch.DoContactActivityLogs(pContact, oldSdlContact, pResID, pActiveUserID);
                    }
                    // On a successful save the action returns the ContactID as it stands after
                    // Save.
                    return pContact.ContactID;
                }
                else
                {
                    // -1 is the failure value the client receives when Save returns false.
                    return -1;
                }

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public int ContactSearchSave(ContactSearch.ContactSearchFields pContactSearchFields)
        {
            try
            {
                // Returns the integer produced by ContactSearch.SaveContactInfo for the posted
                // search fields.
                return ContactSearch.SaveContactInfo(pContactSearchFields);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public bool CancelTransaction(SdhTransaction pTran, string pReason, int pActiveUserID)
        {
            try
            {
                // Cancellation runs on the posted transaction instance, with the reason and the
                // acting user.
                return pTran.CancelTransaction(pReason, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        
        [HttpPost]
        public ReservationTransCanceledStruct CancelReservationTransactions(List<int> pTranIDs, string pReason, int pReservationID, int pActiveUserID)
        {
            try
            {
                // Cancels the listed transactions for one reservation and returns the struct
                // describing the outcome.
                return BelraBex.SdhTransaction.CancelReservationTransactions(pTranIDs, pReason, pReservationID, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct NoShowRemoveFromGroup(SdhReservation pReservation,  int pActiveUserID)
        {
            try
            {
                // Group handling for a no-show reservation is delegated to SdhGroupReservation,
                // with any exception wrapped.
                return BelraBex.SdhGroupReservation.NoShowRemoveFromGroup(pReservation, pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        
        [HttpPost]
        public ResponseStruct NoShowGroupResult(SdhReservation pReservation, int pActiveUserID)
        {
            try
            {
                // Returns SdhGroupReservation's no-show result for the posted reservation.
                return BelraBex.SdhGroupReservation.NoShowGroupResult(pReservation, pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public bool NoShowUploadBookingComReports(SdhReservation pReservation, int pActiveUserID)
        {
            try
            {
                // An upload happens only for a reservation on the BookingDotComBasicExtranet
                // channel whose arrival is strictly before today and whose arrival plus three days
                // is strictly after today. With today as day 10, arrivals on day 9 or 8 qualify.
                // Day 7 fails because day 10 is not after day 10.
                if (pReservation.ChannelID == (int)BelraBex.Enums.ChannelID.BookingDotComBasicExtranet
                        && pReservation.DateArrival.AddDays(3).Date > DateTime.Today.Date
                        && pReservation.DateArrival.Date < DateTime.Today.Date)
                {
                    // Departure date, accommodation total, web reservation number, reservation ID
                    // and venue go through the shared SdlCache.PMS2WEB instance, and the final 3
                    // is passed as given.
                    return SdlCache.PMS2WEB.UploadBookingComReports(
                        pReservation.DateDeparture,
                        pReservation.AccommodationTotal,
                        pReservation.WebResNumber,
                        pReservation.ReservationID,
                        pReservation.VenueID,
                        3);
                }
                else
                {
                    // Any other channel or arrival date returns false without contacting the
                    // channel.
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        
        [HttpPost]
        public List<ReservationMoveDetail> ReservationMoveContactDetails(SdhReservation pRes, int pActiveUserID)
        {
            try
            {
                // Returns the move details SdhGroupReservation builds for the reservation and
                // user.
                return BelraBex.SdhGroupReservation.ReservationMoveContactDetails(pRes, pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public bool RemoveContactFromReservation(SdhReservation pReservation, int pContactID, int pActiveUserID)
        {
            try
            {
                // pReservation is passed by ref, so the removal edits this same object, which is
                // then saved. When removal reports false, nothing is logged or saved.
                if (SdlCache.RemoveContactFromReservation(ref pReservation, pContactID))
                {
                    // The log entry is written before Save, so it exists even if the following
                    // Save returns false.
                    SdlActivityLog.AddActivity("User deleted guest " + SdlContact.GetNameSurname(pContactID) + " from reservation",
                        BelraBex.Enums.ActivityCategory.ChangeReservation, pReservation.ReservationID, pActiveUserID);
                    // The action's result is the reservation's Save result, not the removal
                    // result.
                    return pReservation.Save(pActiveUserID);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public List<LoadRoomsDataTable> ReservationCopyLoadRooms(ReservationCopyloadParams pDate)
        {
            try
            {
                // Forwards the posted parameters to SdhGroupReservation.ReservationCopyLoadRooms
                // and returns the room rows it loads.
                return BelraBex.SdhGroupReservation.ReservationCopyLoadRooms(pDate);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct CopyReservation(SdhReservation pRes, string pArrivalDate, string pDepartureDate, int pProdID, bool pAddResToGroup, int pActiveUserID)
        {
            try
            {
                // Arrival and departure dates arrive as strings and are handed on unparsed,
                // together with the target product and the add-to-group flag.
                return BelraBex.SdhGroupReservation.CopyReservation(pRes, pArrivalDate, pDepartureDate, pProdID, pAddResToGroup, pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public List<SdlActivityLog.ActivityDatatableView> ActivitiesLoadWeb(List<ActivityDetails> pActivities, int pCategoryID, int pUserID)
        {
            try
            {
                // Filters or shapes the posted activities by category and user through
                // SdlActivityLog.ActivitiesLoadWeb.
                return SdlActivityLog.ActivitiesLoadWeb(pActivities, pCategoryID, pUserID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        
        [HttpPost]
        public bool SaveCalendarDisplayRates(List<int> pRateNameIDs, int pActiveUserID)
        {
            try
            {
                // Replaces the calendar display rates with the given rate-name IDs through
                // ChannelManagement.
                return BelraBex.ChannelManagement.UpdateCalendarDisplayRates(pRateNameIDs, pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public bool DeActivateRateRules(List<int> pRateRuleIDs, int pPublicRateID, int pCompanyRateID, int pVenueID, int pChannelID, int pActiveUserID)
        {
            try
            {
                // Deactivation is scoped by venue and channel, with public and company rate IDs
                // passed alongside the rule IDs.
                return ChannelManagement.ChannelManagementRates.DeActivateRateRules(pRateRuleIDs, pPublicRateID, pCompanyRateID, pVenueID, pChannelID, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public bool UploadRateRules(ChannelManagement.ChannelManagementRates.RateRules pData, int pVenueID, int pChannelID, int pActiveUserID)
        {
            try
            {
                // Uploads the posted rate rules for one venue and channel.
                return ChannelManagement.ChannelManagementRates.UploadRateRules(pData, pVenueID, pChannelID, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct UploadLordaliaChannelSpecials(List<ChannelManagement.ChannelManagementLordalia.LordaliaActiveSpecial> pSpecials, int pVenueID, int pChannelID, int pActiveUserID)
        {
            try
            {
                // Uploads the active specials list for the given venue and channel and returns the
                // channel manager's response.
                return ChannelManagement.ChannelManagementLordalia.UploadSpecials(pSpecials, pVenueID, pChannelID, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct UploadLordaliaChannelExtraProducts(List<ChannelManagement.ChannelManagementLordalia.ExtraProductDetails> pExtraProducts, int pVenueID, int pActiveUserID)
        {
            try
            {
                // Uploads extra product details for the venue through the
                // ChannelManagementLordalia helper.
                return ChannelManagement.ChannelManagementLordalia.UploadExtraProducts(pExtraProducts, pVenueID, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct UploadVenueChannelRates(List<RatesSetup> pData, int pVenueID, int pChannelID, int pActiveUserID)
        {
            try
            {
                // Passes -1 as the fifth argument to ChannelManagement.UploadVenueChannelRates.
                return ChannelManagement.UploadVenueChannelRates(pData, pVenueID, pChannelID, pActiveUserID, -1);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct UploadLordaliaChannelRoomTypes(List<ChannelManagement.ChannelManagementLordalia.RoomTypeDetails> pData, int pVenueID, int pActiveUserID)
        {
            try
            {
                // Only the room-type list and venue ID reach UploadRoomTypes.
                return ChannelManagement.ChannelManagementLordalia.UploadRoomTypes(pData, pVenueID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct UploadLordaliaChannelImages(ChannelManagement.ChannelManagementLordalia.LordaliaChannelImages pData, int pVenueID, int pActiveUserID)
        {
            try
            {
                // Only the image data and venue ID reach UploadImages.
                return ChannelManagement.ChannelManagementLordalia.UploadImages(pData, pVenueID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct UploadLordaliaChannelEnforcedFieldSettings(ChannelManagement.ChannelManagementLordalia.LordaliaGuestFieldSettings pData, int pVenueID, int pActiveUserID)
        {
            try
            {
                // Only the guest field settings and venue ID reach UploadEnforcedFieldSettings.
                return ChannelManagement.ChannelManagementLordalia.UploadEnforcedFieldSettings(pData, pVenueID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct SaveContractAgreement(ContractDetailsStruct pContractDetails, int pActiveUserID)
        {
            try
            {
                // Saves the contract agreement details for the acting user and returns the
                // response struct.
                return ChannelManagement.SaveContractAgreement(pContractDetails, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct UploadRoomsToChannel(List<ChannelManagement.RoomsSetup> pData, int pVenueID, int pChannelID, int pActiveUserID)
        {
            try
            {
                // Sends the posted room setups to one channel for the venue.
                return ChannelManagement.UploadRoomsToChannel(pData, pVenueID, pChannelID, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct UploadVenueChannels(List<UploadVenueChannelModel> pData, int pVenueID, int pActiveUserID)
        {
            try
            {
                // Uploads the venue's channel list through ChannelManagement.
                return ChannelManagement.UploadVenueChannels(pData, pVenueID, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct UploadVenueDetails(BelraBex.SdlVenueInfo pVenue, int pActiveUserID)
        {
            try
            {
                // Uploads the posted venue information through ChannelManagement.
                return ChannelManagement.UploadVenueDetails(pVenue, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public bool ChangeGroupAllocation(int pGroupResID, bool pChargeMaster, int pActiveUserID)
        {
            try
            {
                SdhTransaction.ChangeGroupAllocation(pGroupResID, pChargeMaster, pActiveUserID);
                // True is returned whenever ChangeGroupAllocation finishes without throwing. Its
                // own outcome is not inspected, so a failure shows only as an exception.
                return true;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
            
        }
        [HttpPost]
        public bool SplitBillingAccountTransactions(SplitTransData pData, int pActiveUserID)
        {
                
                
            try
            {
                // Splits billing account transactions as described by pData and returns the static
                // method's flag.
                return SdhTransaction.SplitBillingAccountTransactions(pData, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }
        [HttpPost]
        public bool ReAllocateTransToBillingAccount(ReAllocateTransData pData, int pOrigionalReservationID, int pActiveUserID)
        {
            try
            {
                // Moves transactions to a billing account, passing the reservation ID they came
                // from.
                return SdhTransaction.ReAllocateTransactionsToBillingAccount(pData, pOrigionalReservationID, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        [HttpPost]
        public bool SaveReservationDepositValues(ReservationDepositValues pResDepositVals)
        {
            try
            {
                // Saves deposit values through the static SdhReservation.SaveDepositValues.
                return SdhReservation.SaveDepositValues(pResDepositVals);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        [HttpPost]
        public List<CalendarClass.CalendarReservation> LoadAllCalendarReservations(int pResStatusID, DateTime pStartDate, DateTime pEndDate, bool pInternetOnly, List<int> pProductIDs)
        {
            try
            {
                // Loads calendar reservations filtered by status, date range, internet-only flag
                // and product list.
                return BelraBex.CalendarClass.LoadAllReservations(pResStatusID, pStartDate, pEndDate, pInternetOnly, pProductIDs);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public int ConvertQuoteToReservation(SdhQuote pQuote, int pActiveUserID, string pActiveTerminalID)
        {
            try
            {
                // The integer returned is whatever ConvertToReservation produces for the quote,
                // user and terminal.
                return SdhQuote.ConvertToReservation(pQuote, pActiveUserID, pActiveTerminalID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public bool ChangeQuoteTransactionID(int pQuoteID, int pOldProductID, int pNewProductID)
        {
            try
            {
                // Swaps a product on a quote through SdhQuote.ChangeQuoteTransID using old and new
                // product IDs.
                return SdhQuote.ChangeQuoteTransID(pQuoteID, pOldProductID, pNewProductID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public List<SdhTransaction> ChargeQuote(SdhQuote pQuote, int pActiveUserID, string pActiveTerminalID)
        {
            try
            {
                // A new SdhTransactionGenerate is built per request from the terminal ID, so no
                // generator instance is shared between calls.
                return new SdhTransactionGenerate(pActiveTerminalID).ChargeQuote(pQuote, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public int SaveCustomRates (SdhCustomRate pCustomRate)
        {
            try
            {
                // Returns the custom rate's ID after a successful Save, or -1 when Save returns
                // false.
                if (pCustomRate.Save())
                {
                    return pCustomRate.CustomRateID;
                }
                else
                {
                    return -1;
                }
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public SdhTransaction SaveNewTransaction(SdhTransaction pTran, int pAccountID, int pResID, int pProductID,
            int pPaymentID, bool pIsCashSale, int pActiveUserID)
        {
            try
            {
                // Saves a new transaction against the given account, reservation, product and
                // payment, with the cash-sale flag.
                return SdhTransaction.SaveNewTransaction(pTran, pAccountID, pResID, pProductID, pPaymentID, pIsCashSale,
                    pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public bool SaveBPayTransaction(BidvestTransaction pBTran)
        {
            try
            {
                // res starts as a default instance so later reads never see null. When
                // ReservationID is zero or less it stays that default, and its DateArrival becomes
                // the transaction's DateEffective.
                SdhReservation res = new SdhReservation();
                SdhTransaction tran = new SdhTransaction();

                if (pBTran.ReservationID > 0)
                {
                    res = new SdhReservation(pBTran.ReservationID);
                }

                       // Copies the posted payment fields onto a new transaction.
                       tran.AccountID = pBTran.AccountID;
                        tran.ReservationID = pBTran.ReservationID;
                        tran.ContactID = pBTran.ContactID;
                        tran.VenueID = pBTran.VenueID;
                        tran.Amount = pBTran.Amount;
                        tran.CreditCardReference = pBTran.CreditCardReference;
                        tran.DateCreated = pBTran.DateCreated;
                        // The effective date is the reservation's arrival, not the payment date.
                        tran.DateEffective = res.DateArrival;
                        tran.Comments = "Deposit " + pBTran.Comments;
                        // The payment type constant set here is the same one passed to SaveNew
                        // below.
                        tran.PaymentTypeID = (int)BelraBex.Enums.PaymentTypeConsts.Bidvest;
                        // Saves as the active venue's interface user rather than a user from the
                        // request. -1 and false are passed as given.
                        if (tran.SaveNew(tran.AccountID, tran.ReservationID, -1, (int)BelraBex.Enums.PaymentTypeConsts.Bidvest, false, BelraBex.SdlCache.ActiveVenue.InterfaceUserID))
                        {
                            SBase.Utils.WriteLog("BPay Payment Saved", SBase.Utils.LogType.Status);
                            // Note and status failures are caught, logged and swallowed here, so
                            // once the payment is saved the action still returns true.
                            try
                            {
                                SdlNote nt = new SdlNote();
                                nt.ReservationID = tran.ReservationID;
                                nt.UserID = BelraBex.SdlCache.ActiveVenue.EmployeeNotifyID;
                                // The amount is formatted with two decimals, so 150.5 becomes
                                // "Deposit of 150.50 paid for".
                                nt.Description = "Deposit of " + tran.Amount.ToString("0.00") + " paid for";
                                if (tran.ReservationID > 0)
                                {
                                    nt.Description += " Reservation for ";
                                    // Appends the main contact's first and last names to the note
                                    // text.
                                    SdlContact con = res.GetMainContact();
                                    nt.Description = nt.Description + con.Firstname + " " + con.Lastname;
                                    if (tran.AccountID > 0)
                                    {
                                        nt.Description = nt.Description + ", " + SdlAccount.GetName(tran.AccountID);
                                    }
                                    // A group name is added only when the reservation belongs to a
                                    // group, shown by a folio greater than zero.
                                    if (res.GroupReservationFolio > 0)
                                    {
                                        nt.Description = nt.Description + ", " + res.GroupName;
                                    }
                                    // Dates use the fixed dd/MM/yyyy pattern, so an arrival on the
                                    // fifth of March reads 05/03 plus the year.
                                    nt.Description = nt.Description + ", Folio: " + res.ReservationID.ToString() + ", Arrive: " + res.DateArrival.ToString("dd/MM/yyyy") + ", Depart: " + res.DateDeparture.ToString("dd/MM/yyyy");
                                    string msg = "";
                                    // A reservation is the group master when its own ID equals the
                                    // group folio. The same flag fills two of
                                    // ChangeReservationStatus's arguments.
                                    bool isMasterReservation = (res.ReservationID == res.GroupReservationFolio);
                                    // Because of &&, the status change is attempted only for
                                    // provisional reservations. res is passed by ref, so the
                                    // document step below sees the updated reservation. msg is not
                                    // read afterwards.
                                    if (res.ReservationStatusID == (int)BelraBex.Enums.ReservationStatusConsts.Provisional && BelraBex.SdhReservation.ChangeReservationStatus(ref res, (int)BelraBex.Enums.ReservationStatusConsts.Confirmed, isMasterReservation, true, out msg, isMasterReservation, Enums.StatusChangeAllowed.Yes, BelraBex.SdlCache.ActiveVenue.InterfaceUserID))
                                    {
                                        SBase.Utils.WriteLog("Status changed to confirmed", SBase.Utils.LogType.Status);
                                        if (BelraBex.SdlCache.ActiveVenue.DoAutoSendDocs)
                                        {
                                            // Documents are sent only when DoAutoSendDocs is on
                                            // and at least one of the two auto-send flags is set.
                                            // Accommodation on and conference off still sends.
                                            bool bDoSend = true;
                                            if (!BelraBex.SdlCache.ActiveVenue.AutoSendAccomConfirmation
                                                && !BelraBex.SdlCache.ActiveVenue.AutoSendConfConfirmation)
                                            {
                                                bDoSend = false;
                                            }
                                            if (bDoSend)
                                            {
                                                // The saved transaction's ID goes to the document
                                                // step with the reservation and interface user.
                                                BelraBex.SdhReservation.doAutoConfirmDocuments(res, BelraBex.SdlCache.ActiveVenue.InterfaceUserID, tran.TransactionID);
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // Without a reservation, the note is attached to the account
                                    // and the account name ends the text.
                                    nt.AccountID = tran.AccountID;
                                    nt.Description += BelraBex.SdlAccount.GetName(tran.AccountID);
                                }
                                // The note is saved as the interface user in both branches.
                                nt.Save(BelraBex.SdlCache.ActiveVenue.InterfaceUserID);
                            }
                            catch (Exception ex)
                            {
                                SBase.Utils.WriteLog("Could not change status and create note " + ex, SBase.Utils.LogType.Status);
                            }


                            return true;

                        }
                        else
                        {
                            // When SaveNew fails, no note is written and the client gets false.
                            return false;
                        }



                

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public bool SaveAttachmentWeb(SdlAttachment pAttachment)
        {
            try
            {
                // Saves the posted attachment through the static SdlAttachment.Save.
                return SdlAttachment.Save(pAttachment);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public bool AttachCheckInDocument(int pReservationID, List<int> pContactIDS)
        {
            try
            {
                // Generates the guest details document for the listed contacts on the reservation.
                return BelraBex.SdhReservationCheckIn.GenerateGuestDetailsDocument(pReservationID, pContactIDS);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public int ReservationCheckIn(SdhReservationCheckIn pResCheckIn)
        {
            try
            {
                // Photo defaults to -1, so the check-in is saved with that value when no photo is
                // sent or decoding fails.
                pResCheckIn.Photo = -1;

                if (!String.IsNullOrEmpty(pResCheckIn.PhotoString))
                {
                    try
                    {
                        SBase.Utils.WriteLog("Camera Photo: " + pResCheckIn.PhotoString, SBase.Utils.LogType.Debug);
                        // PhotoString must be base64 image bytes. Invalid base64 or non-image data
                        // throws here and is caught below.
                        Bitmap camPhoto = new Bitmap(new MemoryStream(Convert.FromBase64String(pResCheckIn.PhotoString)));

                        if (camPhoto != null)
                        {
                            SdlImage img = new SdlImage();
                            // The image object is loaded with -1, given the decoded bitmap and
                            // saved, and its ImageID after Save becomes the check-in's Photo.
                            img.Load(-1);
                            img.Image = camPhoto;
                            img.Save();

                            pResCheckIn.Photo = img.ImageID;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A photo failure is logged at Debug level and the check-in continues
                        // without the image.
                        SBase.Utils.WriteLog("Error saving photo for Reservation, Check In App! " + ex, SBase.Utils.LogType.Debug);
                    }
                }

                // The check-in's Save result is what the client receives.
                return pResCheckIn.Save();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        
        public bool ReservationCheckOut(SdhReservationCheckOut pCheckOutDetails)
        {
            try
            {
                // Saves the posted check-out details and returns Save's result.
                return pCheckOutDetails.Save();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public Devices.DeviceExecuteInfo SaveDeviceInfo(Devices.DeviceInfo pDeviceInfo)
        {
            try
            {
                // Saves the device info and returns the execute info that Devices.Save produces.
                return Devices.Save(pDeviceInfo);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        
        [HttpPost]
        public int SaveQuote(SdhQuote pQuote, int pActiveUserID)
        {
            try
            {
                // isNew is taken before Save, from the QuoteID as received, so a zero or negative
                // ID marks a quote being created.
                bool isNew = pQuote.QuoteID <= 0;
                if (pQuote.Save())
                {
                    if (isNew)
                    {
                        // Only new quotes are logged, for example "User created waitlist # 42",
                        // with -1 as the reservation ID.
                        SdlActivityLog.AddActivity("User created " + (pQuote.IsWaitlist ? "waitlist" : "quote") + " # " + pQuote.QuoteID.ToString(),
                            BelraBex.Enums.ActivityCategory.ChangeReservation, -1, pActiveUserID);
                    }
                    return pQuote.QuoteID;
                }
                else
                {
                    // -1 tells the client the quote's Save returned false.
                    return -1;
                }
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public Dictionary<int, int> CountReservationsOnProduct(List<int> pProductIDs, DateTime pDateArrival,
            DateTime pDateDeparture)
        {
            try
            {
                // Counting runs on the shared active venue over the arrival-to-departure range for
                // the listed products.
                return SdlCache.ActiveVenue.CountReservationsOnProduct(pProductIDs, pDateArrival, pDateDeparture);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpPost]
        public List<SdhTransaction> ChargeReservationForInvoice(string pActiveTerminalID, SdhReservation pRes, int pBillingAccountID, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            try
            {
                // The billing account is wrapped in a new BillAccount with only AccountID set
                // before charging the reservation.
                return new SdhTransactionGenerate(pActiveTerminalID).ChargeReservationForInvoice(pRes, new BillAccount() { AccountID = pBillingAccountID }, pActiveUserID, pOriginalDateArrival);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
    }
}
