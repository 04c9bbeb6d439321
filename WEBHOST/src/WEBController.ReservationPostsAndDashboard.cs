/*
 * Exposes reservation, invoice, account and note changes as POST actions, and calendar, dashboard,
 * day-end and cash-up reads mostly as GET actions, on the shared Web API controller. Each action
 * hands its arguments to a BelraBex or SBase helper and returns that helper's result. Most actions
 * share one error shape: an ApplicationException from the helper is caught and rethrown as a plain
 * Exception with the same message and inner exception, and other exception types pass through
 * untouched. A few cash-up actions catch every Exception instead. Some actions do more than
 * forward: they rebuild invoice transactions from IDs, pick a transaction generator by terminal,
 * translate resource keys in status and move results, or route a search by numeric type.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using SBase;
using BelraBex;
using static BelraBex.CalendarClass;
using static BelraBex.Cashup;
using static BelraBex.CashupManagement;
using static BelraBex.DayEndAnalysisClass;
using static BelraBex.Dashboard;
using static BelraBex.Dashboard.DayEndPicker;
using static BelraBex.Dashboard.CashFlow;
using static BelraBex.Structs;
using static BelraBex.Enums;
using WEBHOST.Attributes;
using static BelraBex.Dashboard.BookingAnalysis;

namespace WEBHOST
{
    public partial class WEBController: ApiController
    {
        #region "Post"

        /// <summary>
        /// Loads the invoice by pData.InvoiceID, overwrites only its IssueDate and saves it. True
        /// means UpdateInvoice succeeded and an activity entry was written; false means the save
        /// returned false and nothing was logged.
        /// </summary>
        [HttpPost]
        public bool UpdateInvoiceDate(UpdateInvoiceDateStruct pData, int pActiveUserID)
        {
            SdhInvoice _invoice;
            try
            {
                _invoice = new SdhInvoice(pData.InvoiceID);
                _invoice.IssueDate = pData.NewIssueDate;

                // The activity entry is written only after a successful update, so a failed save
                // leaves no log record of the attempted change.
                if (_invoice.UpdateInvoice())
                {
                    SdlActivityLog.AddActivity("User updated invoice date", ActivityCategory.Invoice, _invoice.InvoiceID, pActiveUserID);
                    return true;
                }
            }
            catch (ApplicationException _ex)
            {
                // Converts the ApplicationException into a plain Exception with the same message
                // and the original's inner exception, so the ApplicationException object itself is
                // not passed on. Exceptions of other types are not caught here and propagate as
                // thrown. Most actions below repeat this conversion.
                throw new Exception(_ex.Message, _ex.InnerException);
            }
            // Reached only when UpdateInvoice returns false.
            return false;
        }

        /// <summary>
        /// Saves a posted invoice and returns it together with the text SaveInvoice wrote to its
        /// out parameter.
        /// </summary>
        [HttpPost]
        public InvoiceSaveResponseStruct SaveInvoice(SdhInvoice pInvoice, int pActiveUserID)
        {
            InvoiceSaveResponseStruct _retval = new InvoiceSaveResponseStruct();
            string _result = string.Empty;

            try
            {
                // When the client sends TransIDs, Transactions is replaced by the transactions
                // looked up for those IDs, so any Transactions posted with the invoice are
                // discarded. With null TransIDs the posted Transactions are saved as received.
                if (pInvoice.TransIDs != null)
                {
                    pInvoice.Transactions = SdhInvoice.GetTransactionList(pInvoice.TransIDs);
                }

                // The invoice goes into the response before saving, so it is returned whether or
                // not SaveInvoice succeeds. The assignment on success sets the same reference
                // again, and ErrorMessage is the only field this method sets from the outcome.
                _retval.Invoice = pInvoice;                
                if (pInvoice.SaveInvoice(pActiveUserID, out _result))
                {
                    _retval.Invoice = pInvoice;
                }

                _retval.ErrorMessage = _result;
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
            return _retval;
        }

        /// <summary>
        /// Forwards the posted per-day rates for one reservation, with terminal number and user, to
        /// SdhReservation.DoResDayRates and returns its ResponseStruct unchanged.
        /// </summary>
        [HttpPost]
        public ResponseStruct DoResDayRates(int pReservationID, List<ReservationRates> pDayRates, string pActiveTerminalNo, int pActiveUserID)
        {
            try
            {
                return SdhReservation.DoResDayRates(pReservationID, pDayRates, pActiveTerminalNo, pActiveUserID);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Hands the whole posted rooming list to SdhGroupReservation and returns its result flag
        /// with messages.
        /// </summary>
        [HttpPost]
        public MessagesResponseStruct SaveRoomingListData(RoomingListSaveData pRoomingListData)
        {
            try
            {
                return SdhGroupReservation.SaveRoomingListData(pRoomingListData);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Moves the posted reservation to product pProductID through SdhReservation, passing
        /// pDoRate and pApplyTargetRate through, and returns a ResponseStruct holding translated
        /// caption and message text.
        /// </summary>
        [HttpPost]
        public ResponseStruct MoveReservationTo(SdhReservation pMoveRes, int pProductID, bool pDoRate, bool pApplyTargetRate, int pActiveUserID)
        {
            string _caption = string.Empty;
            string _result = string.Empty;
            // ID is taken from the reservation before the move and is not updated afterwards.
            // Result, CaptionText and MessageText are always overwritten before the response is
            // returned, because any exception leaves the method instead.
            ResponseStruct _retval = new ResponseStruct { ID = pMoveRes.ReservationID, Result = false, MessageText = _result, CaptionText = _caption };

            try
            {
                // pMoveRes is passed by ref, so the helper may replace the reservation object, but
                // only this local parameter sees the replacement; the response carries no
                // reservation.
                _retval.Result = SdhReservation.MoveReservationTo(ref pMoveRes, pProductID, pDoRate, out _result, out _caption, pApplyTargetRate, pActiveUserID);
                // The caption and message produced by the helper are passed through
                // SdlResources.GetStringValue, so the client receives the looked-up text rather
                // than the raw values.
                _retval.CaptionText = SdlResources.GetStringValue(_caption);
                _retval.MessageText = SdlResources.GetStringValue(_result);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
            return _retval;
        }

        /// <summary>
        /// Forwards the group reservation ID, user and posted details to
        /// SdhGroupReservation.SaveGroupDetailsToMembers and returns its flag.
        /// </summary>
        [HttpPost]
        public bool SaveGroupDetailsToMembers(int pGroupResID, int pActiveUserID, GroupDetailsSaveData pGroupDetails)
        {
            try
            {
                return SdhGroupReservation.SaveGroupDetailsToMembers(pGroupResID, pActiveUserID, pGroupDetails);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Only answers a question through SdhTransaction.GroupAccomChargeExist; the reservation
        /// travels in the request body, and this method itself saves nothing.
        /// </summary>
        [HttpPost]
        public bool GroupAccommodationChargesExist(SdhReservation pRes)
        {
            try
            {
                return SdhTransaction.GroupAccomChargeExist(pRes);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Saves the posted referral and returns the same instance, so whatever Save changed on it
        /// reaches the client.
        /// </summary>
        [HttpPost]
        public SdlReferal SaveReferal(SdlReferal pReferal)
        {
            try
            {
                pReferal.Save();
                return pReferal;
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Same pattern as SaveReferal: save the posted reservation type, then return the instance
        /// Save worked on.
        /// </summary>
        [HttpPost]
        public SdlReservationType SaveReservationType(SdlReservationType pResType)
        {
            try
            {
                pResType.Save();
                return pResType;
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Runs transaction automation for the reservation against the active venue obtained
        /// through SdlCache.ActiveVenueFromDB, and returns the AutomateTransConsts value that venue
        /// produces.
        /// </summary>
        [HttpPost]
		public BelraBex.Enums.AutomateTransConsts AutomateVenueTransactions(SdhReservation pRes)
        {
            try
            {
                return SdlCache.ActiveVenueFromDB.AutomateTransactions(pRes);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Generates the charge transactions for a reservation and returns them as a list.
        /// </summary>
        [HttpPost]
        public List<SdhTransaction> ChargeReservation2(SdhReservation pRes, bool pDoSave, int pActiveUserID, string pActiveTerminalID, bool pNoLongStay)
        {
            try
            {
                SdhTransactionGenerate stg;
                // A null or empty terminal ID selects the parameterless generator; otherwise the
                // generator is built for that terminal, e.g. "T1" gives new
                // SdhTransactionGenerate("T1").
                if (string.IsNullOrEmpty(pActiveTerminalID))
                {
                    stg = new SdhTransactionGenerate();
                }
                else
                {
                    stg = new SdhTransactionGenerate(pActiveTerminalID);
                }
				// The rate name comes from the reservation's own RateNameID, the fifth argument is
				// fixed at true, and pDoSave and pNoLongStay are passed through unchanged.
				return stg.ChargeReservation(pRes, pDoSave, pRes.RateNameID, pActiveUserID, true, pNoLongStay);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the pass/fail flag from SdhTransaction.CheckTransactionDates together with the
        /// messages it produced, given the reservation and its arrival date before the change.
        /// </summary>
        [HttpPost]
		public MessagesResponseStruct CheckTransactionDates(SdhReservation pReservation, int pActiveUserID, DateTime pOriginalArrivalDate)
        {
            // This initial list is never returned: the out argument overwrites it before the
            // response is built.
            List<string> _messages = new List<string>();
            try
            {
                bool _result = SdhTransaction.CheckTransactionDates(pReservation, out _messages, pActiveUserID, pOriginalArrivalDate);
                return new MessagesResponseStruct { Result = _result, Messages = _messages};
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the reservation, reason text and user to SdhTransaction.ReverseAccom and
        /// returns its flag.
        /// </summary>
        [HttpPost]
        public bool ReverseAccommodation(SdhReservation pReservation, string pReason, int pActiveUserID)
        {
            try
            {
                return SdhTransaction.ReverseAccom(pReservation, pReason, pActiveUserID);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Changes the reservation status through SdhReservation. Returns the reservation, the
        /// success flag and, on failure, the translated message text.
        /// </summary>
        [HttpPost]
        public ChangeResStatusResponse ChangeReservationStatus(SdhReservation pReservation, int pChangeToStatus, bool pCheckGroup, bool pActiveUserMayCheckout, bool pEntireGroup, StatusChangeAllowed pAllowedStatus, int pActiveUserID)
        {
            string _result = string.Empty;
            bool _succeed = false;
    
            try
            {
                // pReservation is passed by ref, and this same variable goes into the response, so
                // any reservation the helper substitutes is what the client gets back.
                _succeed = SdhReservation.ChangeReservationStatus(ref pReservation, pChangeToStatus, pCheckGroup, pActiveUserMayCheckout, out _result, pEntireGroup, pAllowedStatus, pActiveUserID);
                // On failure, _result is split on commas and each piece is looked up through
                // SdlResources.getValue. The texts are joined with no separator. Successes, and
                // failures with an empty result, return _result as the helper left it.
                if (!_succeed && _result != "")
                {
                    string[] _temparr = _result.Split(',');
                    _result = "";
                    foreach (string _data in _temparr)
                    {
                        // ". " is inserted only before strReqCorrectAuthority, and only when the
                        // list starts with strErrNoCheckOutBalOuts followed by
                        // strReqCorrectAuthority. For example,
                        // "strErrNoCheckOutBalOuts,strReqCorrectAuthority" yields the first text,
                        // then ". ", then the second. With a one-key list the _temparr[0] test
                        // fails first, so _temparr[1] is never read.
                        if (_data == "strReqCorrectAuthority" && _temparr[0] == "strErrNoCheckOutBalOuts" && _temparr[1] == "strReqCorrectAuthority")
                        {
                            _result += ". ";
                        }
                        _result += SdlResources.getValue(_data);
                    }
                }
                return new ChangeResStatusResponse{ Reservation = pReservation, Result = _succeed, ErrMessage = _result };
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }

        }

        /// <summary>
        /// Returns SdhReservation's answer for the posted reservation unchanged.
        /// </summary>
        [HttpPost]
        public bool ReservationHasInHouseTables(SdhReservation pReservation)
        {
            try
            {
                return SdhReservation.ReservationHasInHouseTables(pReservation);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns an anonymous object rather than a typed struct. AccountID is the saved account's
        /// accountID when Save succeeds and -1 when it returns false; Error is whatever Save put in
        /// its out parameter, in both cases.
        /// </summary>
        [HttpPost]
        public object SaveAccount(SdlAccount pAccount, int pActiveUserID)
        {
            object _error;
            try
            {
                if (pAccount.Save(pActiveUserID, out _error))
                {
                    return new {AccountID = pAccount.accountID, Error = _error};
                }
                return new {AccountID = -1, Error = _error};
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// The helper gives back no result, so this returns true whenever the call completes;
        /// failures reach the client only as exceptions.
        /// </summary>
        [HttpPost]
        public bool TransferAccountTransactions(TransferAccTransStruct pTransferData)
        {
            try
            {
                SdhTransaction.TransferAccountTransactions(pTransferData.ResID, pTransferData.OldAccountID, pTransferData.NewAccountID, pTransferData.ActiveUserID);
                return true;
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Has no HTTP verb attribute. Under Web API's conventions, a public action whose name
        /// starts with no verb prefix answers POST. The helper takes the two account IDs before the
        /// reservation, the reverse of this signature's order.
        /// </summary>
        public bool ChangeTransactionResposible(SdhReservation pRes, int pOldAccountID, int pNewAccountID, int pActiveUserID)
        {
            try
            {
                return SdhTransaction.ChangeTransResponsable(pOldAccountID, pNewAccountID, pRes, pActiveUserID);
            }
            catch (ApplicationException _excep)
            {
                throw new Exception(_excep.Message, _excep.InnerException);
            }
        }

        [HttpPost]
        public bool SaveNote(SdlNote pNote, int pActiveUserID)
        {
            try
            {
                return pNote.Save(pActiveUserID);
            }
            catch (ApplicationException _ex)
            {
                // This is the only action here that writes the ApplicationException to
                // Utils.WriteLog before converting it.
                Utils.WriteLog(_ex);
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        #endregion

        #region "Get"

        /// <summary>
        /// Runs one of four searches selected by pType and returns its result typed as object.
        /// </summary>
        [HttpGet]
        public object GeneralSearch(int pType, string pKey, int pContactID, int pAccountID)
        {
            try
            {
                // Returns null without searching when the key is empty and neither ID is positive.
                // For example, pKey "" with pContactID 0 and pAccountID 0 returns null, while
                // pContactID 5 alone is enough to search.
                if (string.IsNullOrEmpty(pKey) && pContactID <= 0 && pAccountID <= 0) return null;
                // This placeholder is always replaced by the switch, so the method returns either
                // a search result or null.
                object _retval = new object();

                GeneralSearch _generalSearch = new GeneralSearch(pKey, pContactID, pAccountID);
                // pType 1 searches invoices, 2 people, 3 companies and 4 reservations; any other
                // value, such as 0 or 5, returns null rather than failing.
                switch (pType)
                {
                    case 1:
                        _retval = _generalSearch.Invoice();
                        break;
                    case 2:
                        _retval = _generalSearch.Person();
                        break;
                    case 3:
                        _retval = _generalSearch.Company();
                        break;
                    case 4:
                        _retval = _generalSearch.Reservation();
                        break;
                    default:
                        _retval = null;
                        break;
                }
                return _retval;
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// An empty filter asks SdlUsers.LoadAll for every user, active or not.
        /// </summary>
        [HttpGet]
        public List<SdlUser> LoadAllUsers()
        {
            try
            {
                return SdlUsers.LoadAll("");
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Web API chooses between this overload and the parameterless one by whether the request
        /// supplies a pIsActive value.
        /// </summary>
        [HttpGet]
        public List<SdlUser> LoadAllUsers(bool pIsActive)
        {
            try
            {
                // pIsActive is a bool, so the filter text can take only the two forms
                // Utils.SQLBoolean returns for true and false.
                return SdlUsers.LoadAll("WHERE IsActive=" + Utils.SQLBoolean(pIsActive));
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SdlAccount's account list unchanged.
        /// </summary>
        [HttpGet]
        public List<AccountsStruct> LoadAllAccounts()
        {
            try
            {
                return SdlAccount.GetAccountsStruct();
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the user directly from pUserID; what happens for an ID that matches no user is up
        /// to the SdlUser constructor.
        /// </summary>
        [HttpGet]
        public SdlUser LoadUser(int pUserID)
        {
            try
            {
                return new SdlUser(pUserID);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the room list the calendar draws its rows from, straight from CalendarClass.
        /// </summary>
        [HttpGet]
        public List<CalendarRoom> LoadAllCalendarRooms()
        {
            try
            {
                return CalendarClass.LoadAllRooms();
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Reads the extra products for one custom rate through SdlCache rather than a calendar or
        /// dashboard helper.
        /// </summary>
        [HttpGet]
        public List<CustomRateExtraProductDisplay> GetExtraCustomRateProducts(int pCustomRateID)
        {
            try
            {
                return SdlCache.GetExtraCustomRateProducts(pCustomRateID);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Both dates go to CalendarClass unchanged; nothing here checks their order, so an end
        /// date before the start is passed on as is.
        /// </summary>
        [HttpGet]
        public List<CalendarAllocation> LoadAllCalendarAllocations(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return CalendarClass.LoadAllAllocations(pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }

        }

        /// <summary>
        /// Same date-window pattern as the allocations call, returning waitlist entries instead.
        /// </summary>
        [HttpGet]
        public List<CalendarWaitlist> LoadAllCalendarWaitlists(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return CalendarClass.LoadAllWaitlists(pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Takes no arguments and returns CalendarClass's room status list.
        /// </summary>
        [HttpGet]
        public List<CalendarRoomStatus> GetCalendarRoomStatuses()
        {
            try
            {
                return CalendarClass.GetRoomStatuses();
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Passes the date window to Dashboard and returns its arrivals and departures summary.
        /// </summary>
        [HttpGet]
        public List<ArrivalsDeparturesStruct> GetArrivalDeparturesDashboardSummary(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return Dashboard.GetArrivalDeparturesSummary(pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Calls the helper with false and casts the result to the list type. If the helper returns
        /// anything else, the cast throws InvalidCastException, which the ApplicationException
        /// handler does not catch.
        /// </summary>
        [HttpGet]
        public List<ProductNoCostPriceModel> GetProductsNoCostPrice(DateTime pStartDate)
        {
            try
            {
                return (List<ProductNoCostPriceModel>)Dashboard.GetProductsNoCostPrice(false, pStartDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Another false-flag call whose result is cast to a list, with the same cast behaviour.
        /// </summary>
        [HttpGet]
        public List<SdlNote> GetOutOfDateNotes(DateTime pStartDate)
        {
            try
            {
                return (List<SdlNote>)Dashboard.GetOutOfDateNotes(false, pStartDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Filters task notes by user, note status type and date entirely inside
        /// Dashboard.EmployeeTaskNotes.
        /// </summary>
        [HttpGet]
        public List<EmployeeTaskNotesModel> GetAllEmployeeTaskNotes(int pUserID, NoteEntityStatusTypes pTypeID, DateTime pDate)
        {
            try
            {
                return Dashboard.EmployeeTaskNotes(pUserID, pTypeID, pDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the per-employee task summary for a single date.
        /// </summary>
        [HttpGet]
        public List<EmployeeTasksStruct> GetEmployeeTaskNotesDashboardSummary(DateTime pDate)
        {
            try
            {
                return Dashboard.GetEmployeeTaskNotesSummary(pDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }

        }

        /// <summary>
        /// Passes fixed flags false, true and false around the start date; only the date comes from
        /// the request.
        /// </summary>
        [HttpGet]
        public List<UnInvoicedCheckedOutReservations> GetUnInvoicedCheckedOutResersDataTable(DateTime pStartDate)
        {
            try
            {
                return (List<UnInvoicedCheckedOutReservations>)SdhReservation.GetUnInvoicedCheckedOutResers(false, pStartDate, true, false);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// The status arrives as the enum and is sent to the dashboard helper as its integer value.
        /// </summary>
        [HttpGet]
        public List<UnprocessedConfirmedProvisional> GetUnprocessedProvisionalConfirmedDataTable(ReservationStatusConsts pReservationStatus, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return (List<UnprocessedConfirmedProvisional>)Dashboard.GetUnprocessedProvisionalConfirmed(false, pStartDate, pEndDate, (int)pReservationStatus);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the reservations summary for the date window from Dashboard.
        /// </summary>
        [HttpGet]
        public List<AllReservationsStruct> GetAllReservationsDashboardSummary(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return Dashboard.GetAllReservationsSummary(pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// pResType is cast to ReservationBreakdownType without a check. A C# enum cast accepts any
        /// int, so an undefined value such as 99 reaches the helper rather than failing here.
        /// </summary>
        [HttpGet]
        public List<ReservationsBreakdownModel> GetReservationsBreakdownDashboardData(int pResType, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return Dashboard.GetReservationsBreakdownData((ReservationBreakdownType)pResType, pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the day-end ID, dates and pIncludeCompTypes to Dashboard.GetIncomeAnalysisData.
        /// </summary>
        [HttpGet]
        public IncomeAnalysisModel GetIncomeAnalysisDashboardData(int pDayEndID, DateTime pStartDate, DateTime pEndDate, bool pIncludeCompTypes)
        {
            try
            {
                return Dashboard.GetIncomeAnalysisData(pDayEndID, pStartDate, pEndDate, pIncludeCompTypes);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the product type, commission flag and dates to Dashboard.GetRevenueReportData.
        /// </summary>
        [HttpGet]
        public RevenueReportModel GetRevenueReportDashboardData(int pProductType, bool pIncludeCommission, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return Dashboard.GetRevenueReportData(pProductType, pIncludeCommission, pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns room types as combo entries, restricted by pOnlyActive inside the helper.
        /// </summary>
        [HttpGet]
        public List<ComboStruct> GetRoomTypesSelection(bool pOnlyActive)
        {
            try
            {
                return Dashboard.GetRoomTypesSelection(pOnlyActive);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Same day-end plus date-window arguments as the income analysis, here for deposits.
        /// </summary>
        [HttpGet]
        public List<DepositAnalysisStruct> GetDepositAnalysisDashboardSummary(int pDayEndID, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return Dashboard.GetDepositAnalysisSummary(pDayEndID, pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Reads the currency symbol from the active venue obtained through
        /// SdlCache.ActiveVenueFromDB.
        /// </summary>
        [HttpGet]
        public string GetCurrencySymbol()
        {
            try
            {
                return SdlCache.ActiveVenueFromDB.CurrencySymbol;
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns CashFlow's summary rows for the day-end and date window.
        /// </summary>
        [HttpGet]
        public List<SummaryData> GetCashFlowSummary(int pDayEndID, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return CashFlow.GetCashFlowSummary(pDayEndID, pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Takes the summary's arguments plus pPaymentTypeID and returns the individual Payment
        /// rows from CashFlow.GetCashFlowDetails.
        /// </summary>
        [HttpGet]
        public List<Payment> GetCashFlowDetails(int pDayEndID, int pPaymentTypeID, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return CashFlow.GetCashFlowDetails(pDayEndID, pPaymentTypeID, pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Has no filter argument; calls the helper with false and casts the result to a user list.
        /// </summary>
        [HttpGet]
        public List<SdlUser> GetSuperUsers()
        {
            try
            {
                return (List<SdlUser>)Dashboard.GetSuperUsers(false);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Calls the helper with false and the single date, then casts the result to a rate name
        /// list.
        /// </summary>
        [HttpGet]
        public List<SdhRateName> GetExpiryRates(DateTime pDate)
        {
            try
            {
                return (List<SdhRateName>)Dashboard.GetExpiryRates(false, pDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Calls the helper with false and a date window, then casts the result to a list.
        /// </summary>
        [HttpGet]
        public List<ActiveOutReservations> GetActiveOutReservations(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return (List<ActiveOutReservations>)Dashboard.GetActiveOutReservations(false, pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the ManagementAlerts object Dashboard builds for the date window.
        /// </summary>
        [HttpGet]
        public ManagementAlerts GetDashboardManagementAlerts(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return Dashboard.GetManagementAlerts(pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns occupancy rows for the date window directly from Dashboard.
        /// </summary>
        [HttpGet]
        public List<OccupancyAnalysisModel> GetOccupancyAnalysisDashboardData(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return Dashboard.GetOccupancyAnalysisData(pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Calls the helper with false and one date, then casts the result to the stock-take list.
        /// </summary>
        [HttpGet]
        public List<IncompleteStockTakes> GetIncompleteStockTakes(DateTime pDate)
        {
            try
            {
                return (List<IncompleteStockTakes>)Dashboard.GetIncompleteStockTakes(false, pDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns every dashboard item Dashboard.LoadAllDashboardItems provides, with no filtering
        /// here.
        /// </summary>
        [HttpGet]
        public List<DashboardItem> LoadAllDashboardItems()
        {
            try
            {
                return Dashboard.LoadAllDashboardItems();
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Calls the helper with false and the start date, then casts the result to a list.
        /// </summary>
        [HttpGet]
        public List<UnAllocatedPayExp> GetUnAllocatedPaymentsExpenses(DateTime pStartDate)
        {
            try
            {
                return (List<UnAllocatedPayExp>)Dashboard.GetUnAllocatedPaymentsExpenses(false, pStartDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception (_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Calls the helper with false and a date window, then casts the result to a list.
        /// </summary>
        [HttpGet]
        public List<zeroAccomReservations> GetZeroAccomBalanceReservations(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return (List<zeroAccomReservations>)Dashboard.GetZeroAccomBalanceReservations(false, pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }
        /// <summary>
        /// pTypeID is passed to BookingAnalysis as a plain int, with no mapping or check here.
        /// </summary>
        [HttpGet]
        public List<BookingAnalysisModel> GetBookingAnalysis(int pTypeID, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return BookingAnalysis.GetBookingAnalysis(pTypeID, pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// The parameter order differs from the helper's: dates come first here, and the type and
        /// ID follow in the same order the helper receives them.
        /// </summary>
        [HttpGet]
        public List<BookingAnalysis.ReservationDetails> GetReservationDetails(DateTime  pStartDate, DateTime pEndDate, int pTypeID, int pID)
        {
            try
            {
                return BookingAnalysis.GetReservationDetails(pStartDate, pEndDate, pTypeID, pID);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns booking counts for the date window from BookingAnalysis.
        /// </summary>
        [HttpGet]
        public List<BookingAnalysisCount> GetBookingAnalysisCount(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return BookingAnalysis.GetBookingAnalysisCount(pStartDate, pEndDate);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Supplies the day-end list that the other dashboard actions' pDayEndID values can be
        /// chosen from.
        /// </summary>
        [HttpGet]
        public List<DayEndInfo> GetDashboardDayEnds()
        {
            try
            {
                return DayEndPicker.GetDashboardDayEnds();
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// DashStats does its work in its constructor; the action builds one from the day-end, date
        /// range and pIsGeneral and returns it.
        /// </summary>
        [HttpGet]
        public DashStats GetDashboardStats(int pDayEndID, DateTime pStartDate, DateTime pEndDate, bool pIsGeneral)
        {
            try
            {
                return new DashStats(pDayEndID, pStartDate, pEndDate, pIsGeneral);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards type, date window and period type to Dashboard.GetProjectedTypes.
        /// </summary>
        [HttpGet]
        public List<ProjectedTypesModel> GetProjectedTypes(int pTypeID, DateTime pStartDate, DateTime pEndDate, int pPeriodTypeID)
        {
            try
            {
                return Dashboard.GetProjectedTypes(pTypeID, pStartDate, pEndDate, pPeriodTypeID);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Reached by GET, yet forwards the reservation, group and two flags to
        /// SdhGroupReservation.ChangeGroupTentative and returns its result.
        /// </summary>
        [HttpGet]
        public bool ChangeGroupTentative(int pResID, int pGroupResID, bool pIsTentative, bool pStatusChanged)
        {
            try
            {
                return SdhGroupReservation.ChangeGroupTentative(pResID, pGroupResID, pIsTentative, pStatusChanged);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }

        }

        /// <summary>
        /// Passes pFrom and pSpecialText unchanged to DayEndAnalysisClass.loadDayEnds.
        /// </summary>
        [HttpGet]
        public List<DayEndDataTableModel> loadDayEnds(int pFrom, string pSpecialText)
        {
            try
            {
                return DayEndAnalysisClass.loadDayEnds(pFrom, pSpecialText);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Runs the cash-up for pUserID through Cashup.doCashUp and returns its ResponseStruct;
        /// this action is reached by GET.
        /// </summary>
        [HttpGet]
        public ResponseStruct doCashUp(int pUserID)
        {
            try
            {
                return Cashup.doCashUp(pUserID);
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Marked POST although it sits among the reads. pUsers is a list, which Web API binds from
        /// the request body by default, while the simple arguments come from the URI.
        /// </summary>
        [HttpPost]
        public List<ManagementUsersData> loadPerUserCashUp(int pUserID, string pUserDesc, DateTime pDate, List<int> pUsers)
        {
            try
            {
                return CashupManagement.loadPerUserCashUp(pUserID, pUserDesc, pDate, pUsers);
            }
            catch (Exception _ex)
            {
                // Unlike most actions, this catches every Exception, so any failure, not only an
                // ApplicationException, is rethrown as a plain Exception with the original message
                // and inner exception.
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the detailed rows for one cash-up ID and, like the per-user cash-up, converts
        /// every exception type.
        /// </summary>
        [HttpGet]
        public List<CashUpManagementDetailedModel> loadDetailedCashUpManagement(int pcashUpID)
        {
            try
            {
                return CashupManagement.loadDetailedCashUpManagement(pcashUpID);
            }
            catch (Exception _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }
        /// <summary>
        /// Returns the user combo entries defined by CashupManagement; only ApplicationException is
        /// converted here.
        /// </summary>
        [HttpGet]
        public List<CashupManagement.SearchUserComboModel> loadCashupManagementUsers()
        {
            try
            {
                return CashupManagement.loadCashupUsers();
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns Cashup's cash-on-hand rows, taking no arguments.
        /// </summary>
        [HttpGet]
        public List<CashOnHandModel> PopulateCashOnHand()
        {
            try
            {
                return Cashup.PopulateCashOnHand();
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns Cashup's flag for pUserID as-is.
        /// </summary>
        [HttpGet]
        public bool CashupButtonEnabled(int pUserID)
        {
            try
            {
                return Cashup.CashupButtonEnabled(pUserID);
            }
            catch (Exception _ex)
            {
                // Catches every Exception, as the cash-up management reads do, rather than only
                // ApplicationException.
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the user list from Cashup.LoadCashUpUsers, a separate call from the management
        /// user combo above.
        /// </summary>
        [HttpGet]
        public List<UsersModel> LoadCashUpUsers()
        {
            try
            {
                return Cashup.LoadCashUpUsers();
            }
            catch (ApplicationException _ex)
            {
                throw new Exception(_ex.Message, _ex.InnerException);
            }
        }

        #endregion

    }
}
