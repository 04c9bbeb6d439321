/*
 * Exposes web GET actions on a partial Web API controller. Each action takes its arguments from
 * the request, makes one call into a library type (a static method, a new object, or a cached
 * value on SdlCache) and returns the result for Web API to serialise. The areas covered are
 * product types, rates and month rates, reservations and check-in or check-out lists,
 * transactions, accounts, taxes, levies, notes, employee groups and user security. The controller
 * keeps no fields of its own. Shared state is read or reset through SdlCache; for example,
 * GetAllProductTypes clears the cached product types before reading them. Every action catches
 * ApplicationException and rethrows it as a plain Exception, and lets every other exception type
 * pass through unchanged.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Collections.Generic;
using System.Linq;
using BelraBex;
using Newtonsoft.Json;
using WEBHOST.Attributes;
using System.Security.Cryptography;

namespace WEBHOST
{
    public partial class WEBController : ApiController
    {
        /// <summary>
        /// Returns the name of a product type by its ID through SdhProductTypes.getName. The ID is
        /// passed as given with no range check here, so how an unknown, zero or negative ID is
        /// handled depends on that lookup.
        /// </summary>
        [HttpGet]
        public string GetProductTypeName(int pProductTypeID)
        {
            // The try block covers only the delegated call. Because the catch below is narrowed to
            // ApplicationException, other exception types leave this action untouched.
            try
            {
                return SdhProductTypes.getName(pProductTypeID);
            }
            catch (ApplicationException Ex)
            {
                // Rethrows as a plain Exception that carries the original message and the
                // original's InnerException. The ApplicationException itself is not attached, so
                // its type and stack trace are not in the new exception. Every action in this
                // controller repeats this catch.
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Counterpart of GetProductTypeName: for the same product type ID, it returns the
        /// description text from SdhProductTypes.
        /// </summary>
        [HttpGet]
        public string GetProductTypeDescription(int pProductTypeID)
        {
            try
            {
                return SdhProductTypes.getDescription(pProductTypeID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Maps a product ID to its product type ID. The result is the kind of ID that
        /// GetProductTypeName, GetTaxIDs and GetTaxInfos take as input.
        /// </summary>
        [HttpGet]
        public int GetProductTypeID(int pProductID)
        {
            try
            {
                return SdhProducts.GetProductTypeID(pProductID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Resolves a product ID straight to a type name with one library call on SdhProducts,
        /// instead of calling GetProductTypeID and then GetProductTypeName.
        /// </summary>
        [HttpGet]
        public string GetProductTypeNameFromProductID(int pProductID)
        {
            try
            {
                return SdhProducts.GetProductTypeName(pProductID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Resolves a product ID straight to its type description on SdhProducts, mirroring
        /// GetProductTypeNameFromProductID.
        /// </summary>
        [HttpGet]
        public string GetProductTypeDescriptionFromProductID(int pProductID)
        {
            try
            {
                return SdhProducts.GetProductTypeDescription(pProductID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the IsPackage flag that SdhRateNames reports for the rate name ID, unchanged.
        /// </summary>
        [HttpGet]
        public bool GetRateIsPackage(int pRateNameID)
        {
            try
            {
                return SdhRateNames.IsPackage(pRateNameID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Builds an SdhCustomRate from its ID and returns the object. The constructor does all the
        /// loading, so the response is whatever state that constructor leaves in the object.
        /// </summary>
        [HttpGet]
        public SdhCustomRate GetCustomRate(int pCustomRateID)
        {
            try
            {
                return new SdhCustomRate(pCustomRateID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the display list of packed transactions for one reservation.
        /// </summary>
        [HttpGet]
        public List<SdhTransaction.sTransDispInfo> GetPackedTransactions(int pReservationID)
        {
            try
            {
                // GetPackedTransactions takes a reservation object rather than an ID, so an empty
                // one is created here first.
                SdhReservation xRes = new SdhReservation();
                // Load fills the object from pReservationID before it is handed on. This order
                // matters because the next call reads the object, not the ID.
                xRes.Load(pReservationID);
                // The view is fixed to DISPLAY here. GetTransactionLayout, by contrast, lets the
                // caller choose the view.
                return SdhTransaction.GetPackedTransactions(xRes, Enums.TransactionViewConsts.DISPLAY);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Asks the ActiveVenue object held in SdlCache for the count. All three IDs, including
        /// pIgnoreResID, pass through unchanged, so their meaning is set by
        /// CountReservationStatusOnProduct.
        /// </summary>
        [HttpGet]
        public int CountReservationStatusOnProduct(int pProductID, int pResStatusID, int pIgnoreResID)
        {
            try
            {
                return SdlCache.ActiveVenue.CountReservationStatusOnProduct(pProductID, pResStatusID, pIgnoreResID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the check-in text block as a CheckInTextsStruct. The action takes no arguments,
        /// so which venue's texts come back is decided inside SdhReservationCheckIn.
        /// </summary>
        [HttpGet]
        public SdhReservationCheckIn.CheckInTextsStruct GetVenueCheckInTexts()
        {
            try
            {
                return SdhReservationCheckIn.GetCheckInTexts();
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the check-in app field list from SdlVenueInfo with no filtering or reordering
        /// here.
        /// </summary>
        [HttpGet]
        public List<SdlVenueInfo.CheckInAppFieldsData> GetCheckInAppFieldsData()
        {
            try
            {
                return SdlVenueInfo.GetCheckInAppFieldsData();
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Free-text check-in search. The string goes through unmodified, so trimming, case and
        /// empty or null input are handled by SdhReservationCheckIn.Search.
        /// </summary>
        [HttpGet]
        public List<SdhReservation> ReservationCheckInSearch(string pSearchString)
        {
            try
            {
                return SdhReservationCheckIn.Search(pSearchString);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Arrivals for one date. pDate keeps whatever time part the caller sent, because it is not
        /// truncated to midnight here.
        /// </summary>
        [HttpGet]
        public List<SdhReservation> ReservationCheckInArrivals(DateTime pDate)
        {
            try
            {
                return SdhReservationCheckIn.GetArrivals(pDate);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// The check-out search takes a search string plus a separate last name, unlike the
        /// check-in search, which takes one string.
        /// </summary>
        [HttpGet]
        public List<SdhReservation> ReservationCheckOutSearch(string pSearchString, string pLastName)
        {
            try
            {
                return SdhReservationCheckOut.Search(pSearchString, pLastName);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Departures for one date, mirroring ReservationCheckInArrivals on the check-out side.
        /// </summary>
        [HttpGet]
        public List<SdhReservation> ReservationCheckOutDepartures(DateTime pDate)
        {
            try
            {
                return SdhReservationCheckOut.GetDepartures(pDate);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns product IDs for a rate name over a date range. The range is not validated here,
        /// so a start after the end reaches the library as sent.
        /// </summary>
        [HttpGet]
        public List<int> GetAccommodationProducts(int pRateNameID, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return SdhRateNames.GetAccommodationProducts(pRateNameID, pStartDate, pEndDate);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns quote accommodation rooms, passing p24HourRooms as the library call's only
        /// argument.
        /// </summary>
        [HttpGet]
        public List<SdhQuote.SdhQuoteAccommRoom> GetQuoteAccommodationRooms(bool p24HourRooms)
        {
            try
            {
                return SdhQuote.GetQuoteAccommodationRooms(p24HourRooms);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Loads the recent folio list for a user ID through SdlUser.LoadRecentFolios.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.RecentFolioInfo> GetRecentFolios(int pUserID)
        {
            try
            {
                return SdlUser.LoadRecentFolios(pUserID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the rate name text for a rate name ID from SdhRateNames.
        /// </summary>
        [HttpGet]
        public string GetRateName(int pRateNameID)
        {
            try
            {
                return SdhRateNames.GetRateName(pRateNameID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Narrows the full account list to entries of one account type.
        /// </summary>
        [HttpGet]
        public List<Structs.AccountsStruct> GetAccountTypes(Enums.AccountTypeConsts pAccountType)
        {
            try
            {
                // The enum is cast to int so it can be compared with the integer mAccountTypeID.
                // For example, if pAccountType has the numeric value 3, only entries with
                // mAccountTypeID 3 are kept, and no match gives an empty list. A null list would
                // make Where throw ArgumentNullException, which the catch below does not handle.
                return SdlAccount.GetAccountsStruct().Where(A => (int)pAccountType == A.mAccountTypeID).ToList();
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns every account type exactly as SdlAccountTypes.LoadAll yields it.
        /// </summary>
        [HttpGet]
        public List<SdlAccountType> GetAllAccountTypes()
        {
            try
            {
                return SdlAccountTypes.LoadAll();
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Finds one account type by scanning the full list, so each call loads every account type.
        /// </summary>
        [HttpGet]
        public SdlAccountType GetAccountType(int pAccountTypeID)
        {
            try
            {
                List<SdlAccountType> xAccountTypes = SdlAccountTypes.LoadAll();
                // The ID test skips the scan for zero or negative IDs. For example, pAccountTypeID
                // 0 returns null even if some entry has AccountTypeID 0.
                if (xAccountTypes != null && pAccountTypeID > 0)
                {
                    // Linear search in list order. If two entries share an ID, the first one wins.
                    foreach (SdlAccountType xAT in xAccountTypes)
                    {
                        if (pAccountTypeID == xAT.AccountTypeID)
                        {
                            return xAT;
                        }
                    }
                }

                // Reached when the list is null, the ID is not positive, or nothing matches. The
                // caller gets null in all three cases and cannot tell them apart.
                return null;
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Passes the reservation and contact IDs to GuestOnlineAccount.CheckIfGuestActive and
        /// returns its flag.
        /// </summary>
        [HttpGet]
        public bool CheckIfGOAGuestActive(int pReservationID, int pContactID)
        {
            try
            {
                return GuestOnlineAccount.CheckIfGuestActive(pReservationID, pContactID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns every reservation status from SdlReservationStatuses.LoadAll.
        /// </summary>
        [HttpGet]
        public List<SdlReservationStatus> GetReservationStatuses()
        {
            try
            {
                return SdlReservationStatuses.LoadAll();
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the account structs that SdlAccount.LoadBookedByPayByAccounts provides, with no
        /// filtering here.
        /// </summary>
        [HttpGet]
        public List<Structs.AccountsStruct> GetBookedByPayByAccounts()
        {
            try
            {
                return SdlAccount.LoadBookedByPayByAccounts();
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns one account's contacts as SdlContact objects.
        /// </summary>
        [HttpGet]
        public List<SdlContact> GetAccountContacts(int pAccountID)
        {
            try
            {
                return SdlAccount.GetContacts(pAccountID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the same account's contacts as detail structs, using a separate library call
        /// from GetAccountContacts.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.AccountContactDetails> GetAccountContactsDetails(int pAccountID)
        {
            try
            {
                return SdlAccount.GetContactDetails(pAccountID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Picks one of two GetRateNames overloads depending on pAccomOnly.
        /// </summary>
        [HttpGet]
        public List<Structs.PosRateNames> GetRateNames(int pProductID, int pAccountID, Enums.RateConsts pRateType, bool pAccomOnly, bool pForConference, Enums.ShAppTypes pCurrentApp, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                // When pAccomOnly is false, the six-argument overload runs and pStartDate and
                // pEndDate are ignored, so any dates may be sent. When it is true, the dates are
                // passed too. The flag is also forwarded to both overloads.
                if (!pAccomOnly)
                    return SdhRateNames.GetRateNames(pProductID, pAccountID, pRateType, pAccomOnly, pForConference, pCurrentApp);
                else
                    return SdhRateNames.GetRateNames(pProductID, pAccountID, pRateType, pAccomOnly, pForConference, pCurrentApp, pStartDate, pEndDate);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the billing accounts for a reservation ID from SdhReservation.
        /// </summary>
        [HttpGet]
        public List<Structs.BillAccount> GetBillingAccounts(int pReservationID)
        {
            try
            {
                return SdhReservation.GetBillingAccounts(pReservationID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns transactions for a reservation, with pIsGroup forwarded as given to
        /// GetResGroupTrans.
        /// </summary>
        [HttpGet]
        public List<SdhTransaction> GetReservationGroupTransactions(int pReservationID, bool pIsGroup)
        {
            try
            {
                List<SdhTransaction> xTrans = SdhTransaction.GetResGroupTrans(pReservationID, pIsGroup);
                // A null result from the library becomes an empty list, so on success the caller
                // always receives a list and never null.
                return xTrans != null ? xTrans : new List<SdhTransaction>();
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Builds a transaction layout from the five arguments and returns its Transactions list.
        /// </summary>
        [HttpGet]
        public List<SdhTransaction.sTransDispInfo> GetTransactionLayout(Enums.TransactionViewConsts pTranView, int pReservationID, int pQuoteID, Enums.HTMLDocType pDocType, bool pDoSort)
        {
            try
            {
                // The layout object exists only to read Transactions and is then discarded. Each
                // request builds a new one.
                List<SdhTransaction.sTransDispInfo> xTransDispInfo = new SdhTransactionLayout(pTranView, pReservationID, pQuoteID, pDocType, pDoSort).Transactions;
                // Same null-to-empty rule as GetReservationGroupTransactions, so the response is
                // never null on success.
                return xTransDispInfo != null ? xTransDispInfo : new List<SdhTransaction.sTransDispInfo>();
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the balances that SdhTransaction.CalcReservationBalances computes for the
        /// reservation on each call.
        /// </summary>
        [HttpGet]
        public Structs.ReservationBalances CalculateReservationBalances(int pReservationID)
        {
            try
            {
                return SdhTransaction.CalcReservationBalances(pReservationID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns product types after clearing the copy held in SdlCache.
        /// </summary>
        [HttpGet]
        public List<SdhProductType> GetAllProductTypes()
        {
            try
            {
                // The assignment must come before the read below. Without it, the action would
                // return whatever SdlCache already held.
                SdlCache.ProductTypes = null; //Clear the cache
                // The result is whatever the ProductTypes getter yields after being set to null,
                // so any reload happens inside that getter. If it does not rebuild the list, null
                // is returned.
                return SdlCache.ProductTypes;
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Load the Charges for the treeview
        /// </summary>
        [HttpGet]
        public List<NodeClass.Node> GetChargesTreeViewData(int pRoomID, int ActiveTerminalID)
        {
            // Builds charge tree nodes for a room and a terminal through
            // NodeClass.LoadChargeNodes. The terminal parameter is named ActiveTerminalID, without
            // the p prefix used elsewhere, and Web API binds the request value by that exact name.
            try
            {
                return NodeClass.LoadChargeNodes(pRoomID, ActiveTerminalID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// The first of three product class checks. Each asks SdlCache about one product ID on its
        /// own, and nothing here assumes a product falls in exactly one class.
        /// </summary>
        [HttpGet]
        public bool IsAccommodation(int pProductID)
        {
            try
            {
                return SdlCache.IsAccommodation(pProductID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Asks SdlCache whether the product ID is non-accommodation. This is a separate cache
        /// call, not the negation of IsAccommodation.
        /// </summary>
        [HttpGet]
        public bool IsNonAccommodation(int pProductID)
        {
            try
            {
                return SdlCache.IsNonAccommodation(pProductID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Asks SdlCache whether the product ID is a conference product.
        /// </summary>
        [HttpGet]
        public bool IsConference(int pProductID)
        {
            try
            {
                return SdlCache.IsConference(pProductID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// The first of three actions that call AccomChargeExist overloads with growing argument
        /// lists. This one passes only the reservation ID.
        /// </summary>
        [HttpGet]
        public bool AccommodationChargeExist(int pReservationID)
        {
            try
            {
                return SdhTransaction.AccomChargeExist(pReservationID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Adds an effective date and the pUseOriginal flag to the reservation ID.
        /// </summary>
        [HttpGet]
        public bool AccommodationChargeExist2(int pReservationID, DateTime pEffectiveDate, bool pUseOriginal)
        {
            try
            {
                return SdhTransaction.AccomChargeExist(pReservationID, pEffectiveDate, pUseOriginal);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Adds a contact ID to the arguments of the previous variant.
        /// </summary>
        [HttpGet]
        public bool AccommodationChargeExist3(int pReservationID, DateTime pEffectiveDate, bool pUseOriginal, int pContactID)
        {
            try
            {
                return SdhTransaction.AccomChargeExist(pReservationID, pEffectiveDate, pUseOriginal, pContactID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the rate type that SdhMonthRates gives for a product, rate name and date.
        /// </summary>
        [HttpGet]
        public Enums.RateTypeConsts GetRateType(int pProductID, int pRateNameID, DateTime pDate)
        {
            try
            {
                return SdhMonthRates.GetRateType(pProductID, pRateNameID, pDate);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Reads venue info for the given venue ID through SdlVenueInfo.GetActiveVenueInfoFromDB
        /// rather than from SdlCache.
        /// </summary>
        [HttpGet]
        public SdlVenueInfo.ActiveVenueInfoStruct GetActiveVenueInfo(int pVenueID)
        {
            try
            {
                return SdlVenueInfo.GetActiveVenueInfoFromDB(pVenueID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the deposit details struct for one venue ID.
        /// </summary>
        [HttpGet]
        public Structs.VenueDepositDetails GetVenueDepositDetails(int pVenueID)
        {
            try
            {
                return SdlVenueInfo.GetVenueDepositDetails(pVenueID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns terminal info for an app type from SdlCache.
        /// </summary>
        [HttpGet]
        public Structs.ActiveTerminalInfo GetTerminalInfo(Enums.ShAppTypes pTerminal)
        {
            try
            {
                return SdlCache.GetTerminalInfo(pTerminal);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the allocated amount for an account on a reservation as a decimal, as computed
        /// by SdhDebtor.
        /// </summary>
        [HttpGet]
        public decimal GetDebtorAllocations(int pAccountID, int pResID)
        {
            try
            {
                return SdhDebtor.GetDebtorAlloctions(pAccountID, pResID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Charges the reservations of a group and returns the transactions the generator produces.
        /// </summary>
        [HttpGet]
        public List<SdhTransaction> ChargeGroupReservations(string pActiveTerminalID, int pGroupID, bool pAllocateMaster, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            try
            {
                // The terminal ID arrives as a string and goes to the SdhTransactionGenerate
                // constructor, while the other four arguments go to ChargeGroupReservations. A new
                // generator is made for each request.
                return new SdhTransactionGenerate(pActiveTerminalID).ChargeGroupReservations(pGroupID, pAllocateMaster, pActiveUserID, pOriginalDateArrival);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Checks for an existing transaction on a product for a quote or reservation ID on a given
        /// date.
        /// </summary>
        [HttpGet]
        public bool TransactionExist(int pProductID, int pQuoteResID, DateTime pEffectiveDate, bool pIsQuote)
        {
            try
            {
                // The last TranExist argument is fixed at 0, so callers cannot set it through this
                // action.
                return SdhTransaction.TranExist(pProductID, pQuoteResID, pEffectiveDate, pIsQuote, 0);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the user ID that SdlOpenReservations gives for the reservation, group
        /// reservation and active user IDs.
        /// </summary>
        [HttpGet]
        public int GetUserID(int pReservationID, int pGroupResID, int pActiveUserID)
        {
            try
            {
                return SdlOpenReservations.GetUserID(pReservationID, pGroupResID, pActiveUserID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Checks SdlOpenReservations for a reservation under a user, forwarding pResetToActive and
        /// the active user ID.
        /// </summary>
        [HttpGet]
        public bool ReservationExist(int pReservationID, int pUserID, bool pResetToActive, int pActiveUserID)
        {
            try
            {
                // The ID is wrapped in a new SdhReservation because ReservationExist takes an
                // object. Here the constructor fills it, whereas GetPackedTransactions calls Load
                // explicitly.
                return SdlOpenReservations.ReservationExist(new SdhReservation(pReservationID), pUserID, pResetToActive, pActiveUserID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the reservation and user IDs to SdlOpenReservations.RemoveReservation.
        /// </summary>
        [HttpGet]
        public bool RemoveReservation(int pReservationID, int pUserID)
        {
            try
            {
                SdlOpenReservations.RemoveReservation(pReservationID, pUserID);
                // True only signals that no exception was thrown. This method has no path that
                // returns false.
                return true;
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the flag from SdlNote.RemoveGroupNote for the group, master note and note IDs.
        /// </summary>
        [HttpGet]
        public bool RemoveGroupNote(int pEmployeeGroupID, int pMasterNoteID, int pNoteID)
        {
            try
            {
                return SdlNote.RemoveGroupNote(pEmployeeGroupID, pMasterNoteID, pNoteID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// The first of two entry points to SdlContact.GetSurvey, taking a string ID from the
        /// caller.
        /// </summary>
        [HttpGet]
        public Structs.Survey GetSurvey(string pBDCReviewID)
        {
            try
            {
                // Passes a fixed -1 as the numeric survey argument. GetSurvey1 instead fixes the
                // string argument.
                return SdlContact.GetSurvey(pBDCReviewID, -1);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// The second entry point to SdlContact.GetSurvey, taking a numeric survey ID from the
        /// caller.
        /// </summary>
        [HttpGet]
        public Structs.Survey GetSurvey1(int pSurveyID)
        {
            try
            {
                // Fixes the string argument to String.Empty and forwards the caller's survey ID.
                return SdlContact.GetSurvey(String.Empty, pSurveyID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns whether SdlNote reports active notes on the employee group.
        /// </summary>
        [HttpGet]
        public bool ActiveNotesOnGroup(int pEmployeeGroupID)
        {
            try
            {
                return SdlNote.ActiveNotesOnGroup(pEmployeeGroupID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the group ID and active user ID to SdlEmployeeGroups.Deactivate and returns its
        /// flag.
        /// </summary>
        [HttpGet]
        public bool DeactivateEmployeeGroup(int pEmployeeGroupID, int pActiveUserID)
        {
            try
            {
                return SdlEmployeeGroups.Deactivate(pEmployeeGroupID, pActiveUserID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns an employee group built by its constructor from the ID. No loaded-or-not check
        /// is made here.
        /// </summary>
        [HttpGet]
        public SdlEmployeeGroup LoadEmployeeGroup(int pEmployeeGroupID)
        {
            try
            {
                return new SdlEmployeeGroup(pEmployeeGroupID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Loads groups through SdlEmployeeGroups.LoadGroups. It is a different library method from
        /// LoadAll below, and each gives its boolean its own meaning.
        /// </summary>
        [HttpGet]
        public List<SdlEmployeeGroup> LoadEmployeeGroups(bool pIsActive)
        {
            try
            {
                return SdlEmployeeGroups.LoadGroups(pIsActive);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Loads groups through SdlEmployeeGroups.LoadAll with pOnlyActive passed as given.
        /// </summary>
        [HttpGet]
        public List<SdlEmployeeGroup> LoadAllEmployeeGroups(bool pOnlyActive)
        {
            try
            {
                return SdlEmployeeGroups.LoadAll(pOnlyActive);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Reduces a reservation's product ID list to a single ID.
        /// </summary>
        [HttpGet]
        public int GetReservationProductID(int pResID)
        {
            try
            {
                // The second argument to GetProductID is fixed to false.
                List<int> xProd = SdhReservation.GetProductID(pResID, false);
                // A null or empty list yields -1; otherwise the first element is returned. For
                // example, [12, 15] returns 12 and 15 is dropped.
                return SdlCache.ListIsNullOrEmpty(xProd) ? -1 : xProd[0];
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the contact's name and surname string from SdlContact.
        /// </summary>
        [HttpGet]
        public string GetContactNameSurname(int pContactID)
        {
            try
            {
                return SdlContact.GetNameSurname(pContactID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the guest display name for a quote ID from SdhQuote.
        /// </summary>
        [HttpGet]
        public string GetGuestDisplayName(int pQuoteID)
        {
            try
            {
                return SdhQuote.GetGuestDisplayName(pQuoteID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards to SdhUserSecurity.CopyUsers with the from-user first. Swapping the two
        /// arguments reverses the direction.
        /// </summary>
        [HttpGet]
        public bool CopyUsersSecurity(int pFromUserID, int pToUserID)
        {
            try
            {
                return SdhUserSecurity.CopyUsers(pFromUserID, pToUserID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the integer security ID values for a user from SdhUserSecurity.
        /// </summary>
        [HttpGet]
        public List<int> GetUsersSecurityIDValues(int pUserID)
        {
            try
            {
                return SdhUserSecurity.GetUsersSecurityIDValues(pUserID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns a List&lt;object&gt;, so the element types are whatever
        /// SdhMonthRates.CheckYearForMonthRates puts in. They are serialised as they are.
        /// </summary>
        [HttpGet]
        public List<object> CheckYearForMonthRates(int pRateNameID, int pYear)
        {
            try
            {
                return SdhMonthRates.CheckYearForMonthRates(pRateNameID, pYear);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the flag from SdhRateNames.UnLinkRate for the rate name ID.
        /// </summary>
        [HttpGet]
        public bool UnLinkRate(int pRateNameID)
        {
            try
            {
                return SdhRateNames.UnLinkRate(pRateNameID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// IsGroupBooking returns an int, not a bool, and the value is passed on unchanged.
        /// </summary>
        [HttpGet]
        public int IsGroupBooking(int pResID)
        {
            try
            {
                return SdhReservation.IsGroupBooking(pResID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the tax IDs SdhTaxes reports for a reservation.
        /// </summary>
        [HttpGet]
        public List<int> GetReservationTaxIDs(int pResID)
        {
            try
            {
                return SdhTaxes.GetReservationTaxIDs(pResID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the tax IDs SdhTaxes reports for a product type ID, which GetProductTypeID can
        /// supply.
        /// </summary>
        [HttpGet]
        public List<int> GetTaxIDs(int pProductTypeID)
        {
            try
            {
                return SdhTaxes.GetTaxIDs(pProductTypeID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the override rate items for a rate, arrival date, product, adult count and
        /// reservation, all forwarded in order.
        /// </summary>
        [HttpGet]
        public List<OverrideRates.Item> GetOverrideRatesList(int pRateNameID, DateTime pDateArrival, int pProductID, int pAdults, int pResID)
        {
            try
            {
                return BelraBex.OverrideRates.GetOverrideRatesList(pRateNameID, pDateArrival, pProductID, pAdults, pResID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns whether SdhTransaction reports the reservation's accommodation charge as
        /// invoiced.
        /// </summary>
        [HttpGet]
        public bool IsAccommodationChargeInvoiced(int pResID)
        {
            try
            {
                return SdhTransaction.IsAccommodationChargeInvoiced(pResID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the split-rooms flag SdhReservation gives for the reservation ID.
        /// </summary>
        [HttpGet]
        public bool IsDisableSplitRooms(int pConfResID)
        {
            try
            {
                return SdhReservation.IsDisableSplitRooms(pConfResID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns tax info structs for a product type and reservation pair.
        /// </summary>
        [HttpGet]
        public List<Structs.TaxInfo> GetTaxInfos(int pProductTypeID, int pReservationID)
        {
            try
            {
                return SdhTaxes.GetTaxInfos(pProductTypeID, pReservationID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns split room items for a product over an arrival-to-departure range. Like other
        /// date ranges here, it is not validated.
        /// </summary>
        [HttpGet]
        public List<SplitReservation.ResSplitRoomItem> GetSplitRoomsList(int pProductID, DateTime pDateArrival, DateTime pDateDeparture)
        {
            try
            {
                return BelraBex.SplitReservation.GetSplitRoomsList(pProductID, pDateArrival, pDateDeparture);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards all five arguments to SdhMonthRates.CopyFromOtherMonth in the same order and
        /// returns its ResponseStruct as the outcome.
        /// </summary>
        [HttpGet]
        public Structs.ResponseStruct CopyFromOtherMonth(DateTime pRatesDate, DateTime pFromDate, bool pRetainPattern, int pRateNameID, int pActiveUserID)
        {
            try
            {
                return SdhMonthRates.CopyFromOtherMonth(pRatesDate, pFromDate, pRetainPattern, pRateNameID, pActiveUserID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards to CopyToOtherMonths. pMonths is not checked here, so zero or negative counts
        /// reach the library as sent.
        /// </summary>
        [HttpGet]
        public Structs.ResponseStruct CopyToOtherMonths(DateTime pFromDate, DateTime pStartDate, int pMonths, bool pRetainPattern, int pRateNameID, int pActiveUserID)
        {
            try
            {
                return SdhMonthRates.CopyToOtherMonths(pFromDate, pStartDate, pMonths, pRetainPattern, pRateNameID, pActiveUserID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns levies from SdlCache, optionally filtered by their active flag.
        /// </summary>
        [HttpGet]
        public List<Structs.LevyInfo> LoadAllLevies(bool? pIsActive)
        {
            try
            {
                // A null pIsActive means no filter; a value selects one side.
                if (pIsActive.HasValue)
                {
                    // The value is copied to a local so the lambda below reads a plain bool.
                    bool xIsActive = pIsActive.Value;
                    // For example, pIsActive=false keeps only entries whose mIsActive is false,
                    // collected into a new list by ToList.
                    return SdlCache.Levies.Where(L => L.mIsActive == xIsActive).ToList();
                }

                // The unfiltered path returns SdlCache.Levies as it is, while the filtered path
                // builds a new list.
                return SdlCache.Levies;
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns a LinkedRateRule built by its constructor from the rule ID.
        /// </summary>
        [HttpGet]
        public LinkedRateRule LoadLinkedRateRule(int pRuleID)
        {
            try
            {
                return new LinkedRateRule(pRuleID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the rule again from its ID, separately from LoadLinkedRateRule, and returns only
        /// its display string.
        /// </summary>
        [HttpGet]
        public string GetRuleDisplayString(int pRuleID)
        {
            try
            {
                return new LinkedRateRule(pRuleID).GetRuleDisplayString();
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Calls the instance method RemoveMonthRates on a new SdhMonthRates, forwarding all four
        /// IDs.
        /// </summary>
        [HttpGet]
        public bool RemoveMonthRate(int pProductID, int pProductTypeID, int pRateNameID, int pActiveUserID)
        {
            try
            {
                return new SdhMonthRates().RemoveMonthRates(pProductID, pProductTypeID, pRateNameID, pActiveUserID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the account rate values linked to a rate name ID.
        /// </summary>
        [HttpGet]
        public List<SdhAccountRates.AccountRateVals> GetAccountRatesList(int pRateNameID)
        {
            try
            {
                return SdhAccountRates.GetAccountRatesList(pRateNameID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Checks whether a rate is on an account.
        /// </summary>
        [HttpGet]
        public bool RateOnAccount(int pAccID, int pRateNameID)
        {
            try
            {
                // The account ID goes to the SdhAccountRates constructor and the rate name ID to
                // RateOnAccount.
                return new SdhAccountRates(pAccID).RateOnAccount(pRateNameID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Loads the venue's default reservation rate as an SdhRateName.
        /// </summary>
        [HttpGet]
        public SdhRateName GetDefaultReservationRate()
        {
            try
            {
                // The default rate name ID is read from SdlCache.ActiveVenueFromDB, a different
                // property from the ActiveVenue used by CountReservationStatusOnProduct.
                return SdhRateNames.LoadRateName(SdlCache.ActiveVenueFromDB.DefaultReservationRateNameID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the subcategories of a category as combo structs from SdhProductTypes.
        /// </summary>
        [HttpGet]
        public List<Structs.ComboStruct> GetSubCategories(int pCategoryID)
        {
            try
            {
                return SdhProductTypes.GetSubCategories(pCategoryID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }
    }

}
