/*
 * Exposes reservation, group, invoice, rate, account, product and terminal operations as Web API
 * GET actions on the partial WEBController. Each action is a thin wrapper that forwards its
 * query-string parameters to static helpers, constructs a new object, or reads a cached venue
 * object, then returns the result for serialization. Every action except IsRoomOnline catches
 * ApplicationException and throws a new Exception; other exception types pass through. A few
 * actions add logic of their own: early returns for non-positive IDs, loops that apply one helper
 * to every reservation in a group, and packing of out-parameter messages into a ResponseStruct.
 * The actions hold no state of their own, and every one is marked HttpGet, including those that
 * change or delete data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using SBase;
using System.Drawing;
using Newtonsoft.Json;
using BelraBex;
using WEBHOST.Attributes;
using static BelraBex.Structs;

namespace WEBHOST
{
    public partial class WEBController : ApiController
    {

        /// <summary>
        /// Returns category combo items for pCheckStorageAreaID exactly as
        /// SdhProductTypes.GetCategories builds them; this wrapper adds only the exception
        /// rewrapping.
        /// </summary>
        [HttpGet]
        public List<ComboStruct> GetCategories(int pCheckStorageAreaID)
        {
            try
            {
                return SdhProductTypes.GetCategories(pCheckStorageAreaID);
            }
            catch (System.ApplicationException ae)
            {
                // The new Exception takes ae.Message and ae.InnerException, but not ae itself.
                // Callers therefore never see the ApplicationException type or its stack trace.
                // Every action below repeats this pattern.
                throw new System.Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Builds the rate set for one rate name, month and year, then lets CheckForEmptyRates
        /// inspect it before it is returned.
        /// </summary>
        [HttpGet]
        public SdhMonthRates LoadMonthRates(int pRateNameID, int pMonth, int pYear)
        {
            try
            {
                SdhMonthRates lTmpRate = new SdhMonthRates(pMonth, pYear, pRateNameID);
                // lTmpRate is passed by ref, so CheckForEmptyRates may replace the instance. The
                // caller receives whatever lTmpRate refers to after this call, not necessarily the
                // object built on the line above.
                SdhMonthRates.CheckForEmptyRates(ref lTmpRate, pRateNameID, pMonth, pYear);
                return lTmpRate;
            }
            catch (System.ApplicationException ae)
            {
                throw new System.Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Changes the active flag of a rate name through a GET request and returns the helper's
        /// ResponseStruct unchanged.
        /// </summary>
        [HttpGet]
        public ResponseStruct ChangeRateIsActive(int pRateNameID, bool pIsActive)
        {
            try
            {
                return SdhRateNames.SetIsActive(pRateNameID, pIsActive);
            }
            catch (System.ApplicationException ae)
            {
                throw new System.Exception(ae.Message, ae.InnerException);
            }
        }
        /// <summary>
        /// Unlike the other venue calls in this class, this one goes through
        /// SdlCache.ActiveVenueFromDB rather than SdlCache.ActiveVenue. Both pRateNameID and
        /// pIsConference are forwarded as given.
        /// </summary>
        [HttpGet]
        public ResponseStruct SetVenueDefaultReservationRate(int pRateNameID, bool pIsConference)
        {
            try
            {
                return SdlCache.ActiveVenueFromDB.SetDefaultReservationRate(pRateNameID, pIsConference);
            }
            catch (System.ApplicationException ae)
            {
                throw new System.Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// pViewDeleted is forwarded unchanged, so whether deleted rate names appear is decided
        /// entirely by SdhRateNames.LoadRoomRatesList.
        /// </summary>
        [HttpGet]
        public List<RoomRatesListItemStruct> LoadRoomRatesList(bool pViewDeleted)
        {
            try
            {
                return SdhRateNames.LoadRoomRatesList(pViewDeleted);
            }
            catch (System.ApplicationException ae)
            {
                throw new System.Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Returns whatever state SdhRateName's parameterless constructor sets up. No ID is read,
        /// so every call yields a fresh instance.
        /// </summary>
        [HttpGet]
        public SdhRateName LoadNewRateName()
        {
            try
            {
                return new SdhRateName();
            }
            catch (System.ApplicationException ae)
            {
                throw new System.Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// pAccomOnly is passed straight through to SdhProductTypes.GetProductTypesInfo, which does
        /// the filtering.
        /// </summary>
        [HttpGet]
        public List<ProductTypeInfo> GetProductTypesInfo(bool pAccomOnly)
        {
            try
            {
                return SdhProductTypes.GetProductTypesInfo(pAccomOnly);
            }
            catch (System.ApplicationException ae)
            {
                throw new System.Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// The validity rule for pDateTime lives entirely in SdhInvoice.IsValidInvoiceDate; this
        /// action only relays its bool.
        /// </summary>
        [HttpGet]
        public bool IsValidInvoiceDate(DateTime pDateTime)
        {
            try
            {
                return SdhInvoice.IsValidInvoiceDate(pDateTime);
            }
            catch (System.ApplicationException ae)
            {
                throw new System.Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Returns the date reported by SdlAccountingExports with no adjustment.
        /// </summary>
        [HttpGet]
        public DateTime GetLastClosedAccountingDate()
        {
            try
            {
                return SdlAccountingExports.GetLastClosedAccountingDate();
            }
            catch (System.ApplicationException ae)
            {
                throw new System.Exception(ae.Message, ae.InnerException);
            }
        }

        /// <summary>
        /// Answers whether any transaction that has not been cancelled points at this invoice as a
        /// credit note.
        /// </summary>
        [HttpGet]
        public bool CreditNoteExistsOnInvoice(int pInvoiceID)
        {
            try
            {
                // A zero or negative ID returns false without running a query, so an unsaved
                // invoice (for example ID 0) is treated as having no credit note.
                if (pInvoiceID <= 0)
                    return false;
                // Counts SdTransactions rows with no Cancel_TransactionID and a matching
                // CreditNote_InvoiceID. For pInvoiceID 42 the clause reads "WHERE
                // Cancel_TransactionID IS NULL AND CreditNote_InvoiceID = 42". Any count above
                // zero gives true.
                return SBase.Utils.CountRows("SdTransactions", "WHERE Cancel_TransactionID IS NULL AND CreditNote_InvoiceID = " + pInvoiceID.ToString()) > 0;
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); }
        }

        /// <summary>
        /// The permission decision for pActiveUserID on pInvoiceID is made by
        /// SdhInvoice.MayCreditNoteInvoice; no ID guard is applied here.
        /// </summary>
        [HttpGet]
        public bool MayCreditNoteInvoice(int pInvoiceID, int pActiveUserID)
        {
            try
            {
                return SdhInvoice.MayCreditNoteInvoice(pInvoiceID, pActiveUserID);
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); }
        }

        /// <summary>
        /// All four arguments are forwarded unchanged; how pID is read together with pIsAccount and
        /// pIsGroup is up to SdhInvoice.LoadInvoicesView.
        /// </summary>
        [HttpGet]
        public List<InvoiceViewStruct> LoadInvoicesView(int pID, bool pIsAccount, bool pIsGroup, bool pShowCancel) { try { return SdhInvoice.LoadInvoicesView(pID, pIsAccount, pIsGroup, pShowCancel); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Returns the helper's count as is, with no guard on pResID.
        /// </summary>
        [HttpGet]
        public int CountAccountInvoicesOnReservation(int pResID) { try { return SdhInvoice.CountAccountInvoicesOnReservation(pResID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Same shape as the account count above, but for guest invoices on the reservation.
        /// </summary>
        [HttpGet]
        public int CountGuestInvoicesOnReservation(int pResID) { try { return SdhInvoice.CountGuestInvoicesOnReservation(pResID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// For pInvID of zero or less, returns the freshly constructed empty SdhInvoice. Otherwise
        /// it returns the result of LoadInvoice1 called on that new instance.
        /// </summary>
        [HttpGet]
        public SdhInvoice LoadInvoice1(int pInvID) { try { SdhInvoice lTmpInvoice = new SdhInvoice(); if (pInvID > 0) return lTmpInvoice.LoadInvoice1(pInvID); else return lTmpInvoice; } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Reads the guest name for a reservation through SdhReservation.GetGuestName.
        /// </summary>
        [HttpGet]
        public string GetGuestName(int pResID) { try { return SdhReservation.GetGuestName(pResID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Links a group reservation to a conference reservation on behalf of pActiveUserID and
        /// returns the helper's success flag.
        /// </summary>
        [HttpGet]
        public bool AddGroupToConference(int pConfResID, int pGroupResID, int pActiveUserID) { try { return SdhGroupReservation.AddGroupToConference(pConfResID, pGroupResID, pActiveUserID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Returns the active conference list exactly as SdhReservation.GetActiveConferences
        /// produces it.
        /// </summary>
        [HttpGet]
        public List<ConfListStruct> GetActiveConferences() { try { return SdhReservation.GetActiveConferences(); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// The helper is called under its own name, SdhTaxes.ReservervationTaxIDsSelected, and its
        /// bool is returned unchanged.
        /// </summary>
        [HttpGet]
        public bool ReservationTaxIDsSelected(int pResID) { try { return SdhTaxes.ReservervationTaxIDsSelected(pResID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }
        
        /// <summary>
        /// pCancelInvoices and pCancelReason are forwarded together, so the reason text reaches
        /// SdhGroupReservation.MakeMasterRoom even when no invoices are cancelled.
        /// </summary>
        [HttpGet]
        public ResponseStruct MakeMasterRoom(int pReservationID, bool pCancelInvoices, string pCancelReason, int pActiveUserID) { try { return SdhGroupReservation.MakeMasterRoom(pReservationID, pCancelInvoices, pCancelReason, pActiveUserID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Detaches one reservation from its group and returns the helper's ResponseStruct.
        /// </summary>
        [HttpGet]
        public ResponseStruct RemoveFromGroup(int pReservationID, int pActiveUserID) { try { return SdhGroupReservation.RemoveFromGroup(pReservationID, pActiveUserID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Assigns product pProductID to reservation pResID through SdhTransaction and returns its
        /// result.
        /// </summary>
        [HttpGet]
        public bool AllocateAccommodation(int pResID, int pProductID, int pActiveUserID) { try { return SdhTransaction.AllocateAccommodation(pResID, pProductID, pActiveUserID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// The start and end times travel as raw strings. pIgnoreResID is passed so the helper can
        /// leave that reservation out of the availability check.
        /// </summary>
        [HttpGet]
        public List<AvailableProductsStruct> GetAvailableProducts(DateTime pDateArrival, DateTime pDateDeparture, string pStartTime, string pEndTime, int pIgnoreResID, bool pConference) { try { return SdhReservation.GetAvailableProducts(pDateArrival, pDateDeparture, pStartTime, pEndTime, pIgnoreResID, pConference); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// The action name is singular, but it calls SdhReservation.IsRoomsLocked with the
        /// conference ID.
        /// </summary>
        [HttpGet]
        public bool IsRoomLocked(int pConfID) { try { return SdhReservation.IsRoomsLocked(pConfID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Reverses the product allocation made by AllocateAccommodation for the reservation, via
        /// SdhTransaction.
        /// </summary>
        [HttpGet]
        public bool UnAllocateAccommodation(int pResID, int pActiveUserID) { try { return SdhTransaction.UnAllocateAccommodation(pResID, pActiveUserID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Despite the "Get" name, this returns a bool computed by
        /// SdhInvoice.GetInvoiceBetweenDates from the two reservation IDs and the date range.
        /// </summary>
        [HttpGet]
        public bool GetInvoiceBetweenDates(int pConfResID, int pReservationID, DateTime pArrivalDate, DateTime pDepartDate) { try { return SdhInvoice.GetInvoiceBetweenDates(pConfResID, pReservationID, pArrivalDate, pDepartDate); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Identical old and new contact IDs return true at once, with no load or save. Otherwise
        /// the reservation is loaded, its contact changed and the record saved. An activity entry
        /// is added only when Save returns true, and Save's result is what the caller receives.
        /// </summary>
        [HttpGet]
        public bool ChangeContact(int pReservationID, int pOldContactID, int pNewContactID, int pActiveUserID) { try { if (pOldContactID == pNewContactID) return true; SdhReservation lRes = new SdhReservation(pReservationID); lRes.ChangeContact(pOldContactID, pNewContactID, pActiveUserID); bool lRes1 = lRes.Save(pActiveUserID); if(lRes1) SdlActivityLog.AddActivity("Contact changed from " + SdlContact.GetNameSurname(lRes.ContactID) + " to " + SdlContact.GetNameSurname(pNewContactID), BelraBex.Enums.ActivityCategory.Reservation, lRes.ReservationID, pActiveUserID); return lRes1; } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// pGroupReservationFolio is handed to SdhGroupReservation.GetRoomingListData, which builds
        /// the rows.
        /// </summary>
        [HttpGet]
        public List<RoomingListDataStruct> GetRoomingListData(int pGroupReservationFolio) { try { return SdhGroupReservation.GetRoomingListData(pGroupReservationFolio); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Returns the date-lock state of conference pConfID from SdhReservation.
        /// </summary>
        [HttpGet]
        public bool IsDatesLockedFromConferences(int pConfID) { try { return SdhReservation.IsDatesLockedFromConferences(pConfID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Looks up one status object by ID through SdlReservationStatuses.getStatus.
        /// </summary>
        [HttpGet]
        public SdlReservationStatus GetReservationStatus(int pReservationStatusID) { try { return SdlReservationStatuses.getStatus(pReservationStatusID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Both colours and the special-colour flag are forwarded together to
        /// SdhGroupReservation.ChangeGroupColor.
        /// </summary>
        [HttpGet]
        public bool ChangeGroupColor(int pGroupResID, bool pSpecialColor, Color pForeColor, Color pBackColor) { try { return SdhGroupReservation.ChangeGroupColor(pGroupResID, pSpecialColor, pForeColor, pBackColor); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Recomputes the rate total of every reservation in a group, using a generator bound to
        /// pActiveTerminalID.
        /// </summary>
        [HttpGet]
        public bool UpdateGroupRateAmounts(int pGroupResID, string pActiveTerminalID)
        {
            try
            {
                // The group's reservations are loaded once up front; reservations added to the
                // group later are not covered by this call.
                List<SdhReservation> lGroupReservations = SdhGroupReservation.GetGroupResers(pGroupResID);

                // One generator is created before the loop and reused for every reservation, so
                // all amounts are computed against the same terminal ID.
                SdhTransactionGenerate lTransactionGenerate = new SdhTransactionGenerate(pActiveTerminalID);
                foreach (SdhReservation lRes in lGroupReservations)
                {
                    // Each reservation's amount comes from GetReservationRateAmount and is written
                    // back by ReservationID through ChangeRateTotal. The work happens one
                    // reservation at a time, so an exception partway leaves earlier reservations
                    // already updated.
                    SdhReservation.ChangeRateTotal(lRes.ReservationID, lTransactionGenerate.GetReservationRateAmount(lRes));
                }

                // Returns true whenever the loop ends without an exception, including when the
                // group has no reservations.
                return true;
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); }
        }

        /// <summary>
        /// Deletes the stored rate rows of every reservation in the group identified by
        /// pGroupReservationFolio.
        /// </summary>
        [HttpGet]
        public bool DeleteGroupReservationsDayRates(int pGroupReservationFolio)
        {
            try
            {
                // Only the reservation IDs are needed here, so GetGroupResIDs is used instead of
                // loading full reservation objects.
                List<int> lGroupReservations = SdhGroupReservation.GetGroupResIDs(pGroupReservationFolio);

                foreach (int lResID in lGroupReservations)
                {
                    // Rates are deleted one reservation at a time. An exception stops the loop
                    // with earlier reservations' rates already gone.
                    BelraBex.ReservationRates.DeleteReservationRates(lResID);
                }
                // Returns true after the loop, or at once for an empty group.
                return true; 
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); }
        }

        /// <summary>
        /// Reverses accommodation for each reservation in the group and gathers the product texts
        /// the reversals report.
        /// </summary>
        [HttpGet]
        public List<string> ReverseGroupAccommodation(int pGroupReservationFolio, string pReason, int pActiveUserID)
        {
            try
            {
                // The accumulated result; it stays empty if no reversal reports any products.
                List<string> lPostedProducts = new List<string>();
                List<SdhReservation> lGroupReservations = SdhGroupReservation.GetGroupResers(pGroupReservationFolio);
                List<string> lPostProds = new List<string>();
                foreach (SdhReservation lRes in lGroupReservations)
                {
                    // ReverseAccom reassigns lPostProds through its out parameter on every pass,
                    // so each iteration sees only that reservation's products.
                    SdhTransaction.ReverseAccom(lRes, out lPostProds, pReason, pActiveUserID);
                    // A null or empty list from ReverseAccom is skipped. AddRange appends in
                    // reservation order without removing duplicates, so the same text can appear
                    // more than once.
                    if (lPostProds != null && lPostProds.Count > 0)
                        lPostedProducts.AddRange(lPostProds);
                }
                // The caller receives the combined list of texts from all reservations in the
                // group.
                return lPostedProducts;
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); }
        }
        
        /// <summary>
        /// Returns a new SdlReferal built by its parameterless constructor, with no ID involved.
        /// </summary>
        [HttpGet]
        public SdlReferal LoadReferal() { try { return new SdlReferal(); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Returns a newly constructed SdlReservationReason in its default state.
        /// </summary>
        [HttpGet]
        public SdlReservationReason LoadNewReservationReason() { try { return new SdlReservationReason(); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Returns a newly constructed SdlReservationType in its default state.
        /// </summary>
        [HttpGet]
        public SdlReservationType LoadReservationType() { try { return new SdlReservationType(); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Replaces the group remarks on behalf of pActiveUserID and returns the helper's flag.
        /// </summary>
        [HttpGet]
        public bool ChangeGroupRemarks(int pGroupResID, string pRemarks, int pActiveUserID) { try { return SdhGroupReservation.ChangeGroupRemarks(pGroupResID, pRemarks, pActiveUserID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Sets one country on the contacts of the group identified by pResGroupFolio, through
        /// SdlContact.UpdateGroupContactNationalities.
        /// </summary>
        [HttpGet]
        public bool UpdateGroupContactNationalities(int pResGroupFolio, int pCountryID) { try { return SdlContact.UpdateGroupContactNationalities(pResGroupFolio, pCountryID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Forwards the new voucher text and the user to SdhGroupReservation.ChangeGroupVoucher.
        /// </summary>
        [HttpGet]
        public bool ChangeGroupVoucher(int pGroupResID, string pVoucher, int pActiveUserID) { try { return SdhGroupReservation.ChangeGroupVoucher(pGroupResID, pVoucher, pActiveUserID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }
        /// <summary>
        /// Forwards the new group name and the user to SdhGroupReservation.ChangeGroupName.
        /// </summary>
        [HttpGet]
        public bool ChangeGroupName(int pGroupResID, string pGroupName, int pActiveUserID) { try { return SdhGroupReservation.ChangeGroupName(pGroupResID, pGroupName, pActiveUserID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// With pForEntireGroup set, pReservationID is passed to GetGroupResers and AddAvail runs
        /// for each returned reservation; a null list does nothing. Otherwise AddAvail runs for
        /// pReservationID alone. The return sits after the try block, so true comes back whenever
        /// no exception escapes.
        /// </summary>
        [HttpGet]
        public bool AddSRSAvailability(int pReservationID, Boolean pForEntireGroup) { try { if (pForEntireGroup) { List<SdhReservation> lGroupResers = SdhGroupReservation.GetGroupResers(pReservationID); if (lGroupResers != null) { foreach (SdhReservation lRes in lGroupResers) { SRSInterface.AddAvail(lRes.ReservationID); } } } else { SRSInterface.AddAvail(pReservationID); } } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } return true; }

        /// <summary>
        /// CheckCommissionForReservation returns nothing here, so true only means the call finished
        /// without throwing.
        /// </summary>
        [HttpGet]
        public bool CheckCommissionForReservation2(int pResID, int pActiveUserID) { try { SdhCommission.CheckCommissionForReservation(pResID, pActiveUserID); return true; } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }
        
        /// <summary>
        /// Returns the product name string from SdhProducts.
        /// </summary>
        [HttpGet]
        public string GetProductName(int pProductID) { try { return SdhProducts.GetProductName(pProductID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Returns the product description string from SdhProducts.
        /// </summary>
        [HttpGet]
        public string GetProductDescription(int pProductID) { try { return SdhProducts.GetProductDescription(pProductID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// The day count comes from SdlCache for the given tax ID.
        /// </summary>
        [HttpGet]
        public int GetRuleDays(int pTaxID) { try { return SdlCache.GetRuleDays(pTaxID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Looks up which tax a product uses through SdhTaxes.GetProductTaxID.
        /// </summary>
        [HttpGet]
        public int GetProductTaxID(int pProductID) { try { return SdhTaxes.GetProductTaxID(pProductID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// pUseOriginal is forwarded unchanged to SdhReservation.HasPackageExtras.
        /// </summary>
        [HttpGet]
        public bool HasPackageExtras(int pResID, bool pUseOriginal) { try { return SdhReservation.HasPackageExtras(pResID, pUseOriginal); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Loads an existing rate name by ID, in contrast to LoadNewRateName, which returns a blank
        /// one.
        /// </summary>
        [HttpGet]
        public SdhRateName LoadRateName(int pRateNameID) { try { return SdhRateNames.LoadRateName(pRateNameID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Both flags go to AllowCheckOut.GetAllowCheckOutMsg, whose ResponseStruct carries the
        /// result and message.
        /// </summary>
        [HttpGet]
        public ResponseStruct GetAllowCheckOutMsg(int pResID, bool pEntireGroup, bool pIsConference) { try { return AllowCheckOut.GetAllowCheckOutMsg(pResID, pEntireGroup, pIsConference); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// CancelResInvoices is called on a throwaway SdhInvoice instance; true only signals that
        /// no exception was thrown.
        /// </summary>
        [HttpGet]
        public bool CancelAllReservationInvoices(int pReservationID, int pActiveUserID) { try { new SdhInvoice().CancelResInvoices(pReservationID, pActiveUserID); return true; } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Always passes false to SdhProductStatuses.LoadAll.
        /// </summary>
        [HttpGet]
        public List<SdhProductStatus> LoadAllProductStatuses() { try { return SdhProductStatuses.LoadAll(false); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Forwards the product, the new status value and the previous status ID to
        /// SdhProduct.DoProductStatus.
        /// </summary>
        [HttpGet]
        public bool DoProductStatus(int pProductID, int pResStatus, int pPrevResStatusID) { try { return SdhProduct.DoProductStatus(pProductID, pResStatus, pPrevResStatusID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// The per-reservation check runs inside SdhReservation.GroupReservationsAllHavePax for the
        /// whole group.
        /// </summary>
        [HttpGet]
        public bool GroupReservationsAllHavePax(int pGroupReservationFolio) { try { return SdhReservation.GroupReservationsAllHavePax(pGroupReservationFolio); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Reports whether the invoice row has been stamped with a Pastel_ExportID.
        /// </summary>
        [HttpGet]
        public bool IsInvoiceExported(int pInvoiceID) 
        {
            try
            {
                // A zero or negative ID returns false without touching the database.
                if (pInvoiceID <= 0)
                    return false;
                // The result is true when the SdInvoices row for this ID has a non-null
                // Pastel_ExportID. For ID 7 the clause is "WHERE InvoiceID = 7 AND Pastel_ExportID
                // IS NOT NULL".
                return SBase.Utils.CountRows("SdInvoices", "WHERE InvoiceID = " + pInvoiceID.ToString() + " AND Pastel_ExportID IS NOT NULL") > 0;
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } 
        }

        /// <summary>
        /// All five filters are forwarded unchanged to SdlNote.LoadAll.
        /// </summary>
        [HttpGet]
        public List<SdlNote> LoadAllNotes(int pUserID, bool pReminded, bool pDailyReminder, BelraBex.Enums.NoteEntity pNoteEntityEnum, int pNoteEntityID) { try { return SdlNote.LoadAll(pUserID, pReminded, pDailyReminder, pNoteEntityEnum, pNoteEntityID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// pLoadContacts defaults to false when the query string omits it, so contacts load only
        /// when asked for.
        /// </summary>
        [HttpGet]
        public SdlAccount LoadAccount(int pAccountID, bool pLoadContacts = false) { try { return new SdlAccount(pAccountID, pLoadContacts); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Returns a new SdlAccountType from its parameterless constructor.
        /// </summary>
        [HttpGet]
        public SdlAccountType LoadAccountType() { try { return new SdlAccountType(); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Both the ID and the account number go to SdlAccount.CheckAccountExists, which decides
        /// what counts as existing.
        /// </summary>
        [HttpGet]
        public bool CheckAccountExists(int pAccountID, string pAccountNumber) { try { return SdlAccount.CheckAccountExists(pAccountID, pAccountNumber); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Reports the version of the assembly that contains this controller, read through
        /// reflection.
        /// </summary>
        [HttpGet]
        public Version GetServerVersion() { try { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }
       
        /// <summary>
        /// Unlinks a contact from an account and returns the helper's flag.
        /// </summary>
        [HttpGet]
        public bool RemoveAccountContact(int pAccountID, int pContactID) { try { return SdlAccount.RemoveContact(pAccountID, pContactID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }
        
        /// <summary>
        /// Links a contact to an account and returns the helper's flag.
        /// </summary>
        [HttpGet]
        public bool AddAccountContact(int pAccountID, int pContactID) { try { return SdlAccount.AddContact(pAccountID, pContactID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// UpdateRestoredID returns nothing, so true only means no exception escaped.
        /// </summary>
        [HttpGet]
        public bool UpdateRestoredID(int pResID, int pRestoredID) { try { SdhReservation.UpdateRestoredID(pResID, pRestoredID); return true; } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }
        
        /// <summary>
        /// Counts bookings per product for the given date and time window, leaving out
        /// pIgnoreResID, using the cached SdlCache.ActiveVenue.
        /// </summary>
        [HttpGet]
        public List<int> CountReservationsOnAllProducts(DateTime pDateArrival, DateTime pDateDeparture, string pStartTime, string pEndTime, int pIgnoreResID)
        {
            try
            {
                return SdlCache.ActiveVenue.CountReservationsOnAllProducts(pDateArrival, pDateDeparture, pStartTime, pEndTime, pIgnoreResID);
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); }
        }
        
        /// <summary>
        /// Turns the venue's support-agreement check into a ResponseStruct.
        /// </summary>
        [HttpGet]
        public ResponseStruct CheckSupportAgreement()
        {
            try
            {
                // Starts as an empty string because CheckSupportAgreement fills it through an out
                // parameter.
                string lMessage = "";
                // The response starts as a failure with empty text; both branches below overwrite
                // it.
                ResponseStruct lResponse = new ResponseStruct() { Result = false, MessageText = "" };

                // Result mirrors the bool from CheckSupportAgreement, and the message is copied
                // into MessageText either way.
                if (SdlCache.ActiveVenue.CheckSupportAgreement(out lMessage))
                {
                    lResponse.Result = true; lResponse.MessageText = lMessage;
                }
                else
                {
                    lResponse.Result = false; lResponse.MessageText = lMessage;
                }
                return lResponse;
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); }
        }
        
        /// <summary>
        /// ToList copies the helper's sequence into a concrete List for the response.
        /// </summary>
        [HttpGet]
        public List<NoShowReservations> LoadNoShowReservations(bool pByArrivalDate, bool pByBalance, DateTime pArrivalDate)
        {
            try
            {
                return SdhReservation.NoShowsReservations(pByArrivalDate, pByBalance, pArrivalDate).ToList();
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); }
        }

        /// <summary>
        /// pCheckAllGuests is forwarded unchanged, and the sequence is copied into a List with
        /// ToList.
        /// </summary>
        [HttpGet]
        public List<ReadyForCheckInReservations> loadReadyForCheckInReservations(DateTime pArrivalDate, bool pCheckAllGuests)
        {
            try
            {
                return SdhReservation.loadReadyForCheckInReservations(pArrivalDate, pCheckAllGuests).ToList();
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); }
        }

        /// <summary>
        /// Lists reservations for the departure date, copied into a List with ToList.
        /// </summary>
        [HttpGet]
        public List<ReadyForCheckOutReservations> loadReadyForCheckOutReservations(DateTime pDepartureDate)
        {
            try
            {
                return SdhReservation.loadReadyForCheckOutReservations(pDepartureDate).ToList();
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); }
        }
        /// <summary>
        /// Whether a product status may be deactivated is decided by
        /// SdhProductStatus.MayDeactivate.
        /// </summary>
        [HttpGet]
        public bool MayDeactivateProductStatus(int pProductStatusID) { try { return SdhProductStatus.MayDeactivate(pProductStatusID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Serves the contact types held in SdlCache rather than reading them fresh.
        /// </summary>
        [HttpGet]
        public List<SdlContactType> LoadAllContactTypes() { try { return SdlCache.LuContactTypes; } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Returns recipe products that include pProductID, as evaluated by Recipes for pForDate.
        /// </summary>
        [HttpGet]
        public List<SdhProduct> LoadRecipeProductsContainingProduct(int pProductID, DateTime pForDate) { try { return Recipes.LoadRecipeProductsContainingProduct(pProductID, pForDate); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Runs the guest-review retrieval and returns its outcome and message as a ResponseStruct.
        /// </summary>
        [HttpGet]
        public ResponseStruct RetrieveBDCGuestReviews()
        {
            // Created before the try block; every path that returns has set both Result and
            // MessageText.
            ResponseStruct lResponse = new ResponseStruct();

            try
            {
                string lMessage;
                // Result mirrors the bool from RetrieveBDCGuestReviews, and the out message is
                // passed on in both branches.
                if (SdlContact.RetrieveBDCGuestReviews(out lMessage))
                {
                    lResponse.Result = true;
                    lResponse.MessageText = lMessage;
                }
                else
                {
                    lResponse.Result = false;
                    lResponse.MessageText = lMessage;
                }
                return lResponse;
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); }
        }

        /// <summary>
        /// Returns the flag from SdlSharedDatabase.SyncDatabaseInfo.
        /// </summary>
        [HttpGet]
        public bool SyncDatabaseInfo() 
        {
            try
            {
                return SdlSharedDatabase.SyncDatabaseInfo();
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } 
        }
        
        /// <summary>
        /// pBackPath and pBackFile are passed by ref, but only the bool reaches the caller, so any
        /// change the helper makes to them is not returned. The active venue's IsSymDSSlave flag is
        /// supplied alongside pVenueID.
        /// </summary>
        [HttpGet]
        public bool DataBaseBackup(string pBackPath, string pBackFile, int pVenueID) { try { return SBase.Utils.DataBaseBackup(pVenueID, SdlCache.ActiveVenue.IsSymDSSlave, ref pBackPath, ref pBackFile); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Checks through SdhProduct whether any products use this product type.
        /// </summary>
        [HttpGet]
        public bool CheckProductsOnProductType(int pProductTypeID) { try { return SdhProduct.CheckProductsOnProductType(pProductTypeID); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// This action catches System.Exception instead of ApplicationException, so every failure
        /// from PMS2WEB.IsRoomOnline is rewrapped, keeping only the message and inner exception.
        /// </summary>
        [HttpGet]
        public bool IsRoomOnline(int pVenueID, int pProductID) { try { return SdlCache.PMS2WEB.IsRoomOnline(pVenueID, pProductID); } catch (System.Exception ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Relays SBase.Utils.IsConnectedToInternet as reported by the host running this
        /// controller.
        /// </summary>
        [HttpGet]
        public bool IsConnectedToInternet() { try { return SBase.Utils.IsConnectedToInternet(); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Returns the .list member of the cached bank-account-type lookup.
        /// </summary>
        [HttpGet]
        public List<SdlLookupElement> GetLookupBankAccountTypes() { try { return SdlCache.LuLookupBankAccountTypes.list; } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Returns the currency combo items built by SuhZapperInterFace.getZapperCurrencies.
        /// </summary>
        [HttpGet]
        public List<ComboStruct> GetZapperCurrencies() { try { return SuhZapperInterFace.getZapperCurrencies(); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Serves the terminals held in SdlCache.
        /// </summary>
        [HttpGet]
        public List<SdhTerminal> LoadAllTerminals() { try { return SdlCache.Terminals; } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

        /// <summary>
        /// Returns the printer names produced by SdhTerminals.loadTerminalPrinters.
        /// </summary>
        [HttpGet]
        public List<string> loadTerminalPrinters() {
            try
            {
                return SdhTerminals.loadTerminalPrinters();
            }
            catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } 
        }

        /// <summary>
        /// Returns the POS revenue items from SdhTerminals.LoadPOSRevenues, with the same exception
        /// rewrapping as the other actions.
        /// </summary>
        [HttpGet]
        public List<POSItem> LoadPOSRevenues() { try { return SdhTerminals.LoadPOSRevenues(); } catch (System.ApplicationException ae) { throw new System.Exception(ae.Message, ae.InnerException); } }

    }
}
