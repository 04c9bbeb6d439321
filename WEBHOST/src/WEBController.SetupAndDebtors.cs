/*
 * Exposes setup lookups (terminals, storage areas, products, meal categories, payment devices,
 * taxes), reservation and channel operations, and debtor, invoice and transaction accounting as
 * Web API actions, most marked [HttpGet], so every input arrives as a simple query-bound
 * parameter. Each action forwards its parameters to a static method, constructor, instance call or
 * SdlCache property in the BelraBex layer and returns the result for the framework to serialize.
 * The controller keeps no state of its own; anything shared between calls lives in SdlCache or
 * behind the called classes. Most actions turn an ApplicationException into a plain Exception with
 * the same message and inner exception. SetBPayRefundIDOnTrans and ReverseCommission report such
 * failures as false instead, GetVenueChannels and UploadBookingComReports rewrap every exception
 * type, and CheckSQLConnection has no handler at all.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using System.Web;
using BelraBex;
using System.Net.Http.Headers;
using System.Web.Http.Filters;
using static BelraBex.Enums;
using static BelraBex.Structs;



namespace WEBHOST
{
    public partial class WEBController : ApiController
    {
        /// <summary>
        /// Returns the count SdhTerminals reports for one terminal ID; the controller adds no
        /// logic, so what a given count means is defined entirely by
        /// SdhTerminals.CountTerminalsInDB.
        /// </summary>
        [HttpGet]
        public int CountTerminalsInDB(int pTerminalID)
        {
            try
            {
                return SdhTerminals.CountTerminalsInDB(pTerminalID);
            }
            catch (ApplicationException ex)
            {
                // Rethrows as a plain Exception carrying the same message and the caught
                // exception's InnerException, so the ApplicationException object and its own stack
                // trace do not travel onward; exception types other than ApplicationException skip
                // this catch and propagate unchanged. Most actions below repeat this pattern.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Unlike CountTerminalsInDB, this action checks an ID together with a name and number and
        /// answers with a ResponseStruct rather than a bare count.
        /// </summary>
        [HttpGet]
        public ResponseStruct CountTerminalsInfoInDB(int pPosTerminalID, string pTerminalName, string pTerminalNo)
        {
            try
            {
                return SdhTerminals.CountTerminalsInfoInDB(pPosTerminalID, pTerminalName, pTerminalNo);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The only call here is the SdlCache.StorageAreas getter, so the list is whatever the
        /// cache holds at the moment of the request; the catch matters only if that getter throws
        /// an ApplicationException.
        /// </summary>
        [HttpGet]
        public List<StorageArea> LoadAllStorageAreas()
        {
            try
            {
                return SdlCache.StorageAreas;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The full list comes from SdhProductTypes.GetProductTypes, whereas GetProductType below
        /// looks up a single type through SdlCache.
        /// </summary>
        [HttpGet]
        public List<SdhProductType> GetProductTypes()
        {
            try
            {
                return SdhProductTypes.GetProductTypes();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// All loading happens inside the two-argument SdhProduct constructor, which receives the
        /// type ID and product ID in that order; a failure there is rewrapped like the others.
        /// </summary>
        [HttpGet]
        public SdhProduct LoadProduct1(int pProductTypeID, int pProductID)
        {
            try
            {
                return new SdhProduct(pProductTypeID, pProductID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// No key is passed, so nothing here selects an existing record; the client receives
        /// whatever state the parameterless SdhProductType constructor gives the new object.
        /// </summary>
        [HttpGet]
        public SdhProductType LoadProductType()
        {
            try
            {
                return new SdhProductType();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Resolved through SdlCache rather than SdhProductTypes, so the answer reflects what the
        /// cache holds when the call is made.
        /// </summary>
        [HttpGet]
        public SdhProductType GetProductType(int pTypeID)
        {
            try
            {
                return SdlCache.GetProductType(pTypeID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The bool from SdhProductTypes.Reload is passed straight back to the client without being
        /// inspected.
        /// </summary>
        [HttpGet]
        public bool ReloadProductTypes()
        {
            try
            {
                return SdhProductTypes.Reload();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Both this action and LoadAllSubCategories delegate to a static LoadAll with no
        /// arguments, and the controller does no filtering or paging of the result.
        /// </summary>
        [HttpGet]
        public List<SdhProduct> LoadAllProducts()
        {
            try
            {
                return SdhProducts.LoadAll();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public List<SubCategory> LoadAllSubCategories()
        {
            try
            {
                return SubCategories.LoadAll();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The revenue record is keyed only by pRevenueID and resolved by
        /// SdhTransaction.GetRevenueDetails.
        /// </summary>
        [HttpGet]
        public RevenueDetails GetRevenueDetails(int pRevenueID)
        {
            try
            {
                return SdhTransaction.GetRevenueDetails(pRevenueID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Returns the tax IDs that SdhTaxes associates with the given levy ID, as a plain list of
        /// ints.
        /// </summary>
        [HttpGet]
        public List<int> GetLevyTaxIDs(int pLevyID)
        {
            try
            {
                return SdhTaxes.GetLevyTaxIDs(pLevyID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// This action and SetProductSequence form a read/write pair: this one lists the ordering
        /// entries, the other assigns one product's position.
        /// </summary>
        [HttpGet]
        public List<ProductDisplaySequence> GetProductDisplaySequences()
        {
            try
            {
                return SdhProduct.GetProductDisplaySequences();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pIndex is assigned to the product identified by pProductID, and
        /// SdhProduct.SetProductSequence decides the bool that comes back.
        /// </summary>
        [HttpGet]
        public bool SetProductSequence(int pProductID, int pIndex)
        {
            try
            {
                return SdhProduct.SetProductSequence(pProductID, pIndex);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Like LoadProductType, this returns a default-constructed object; the caller passes no
        /// key.
        /// </summary>
        [HttpGet]
        public SdlPaymentType LoadPaymentType()
        {
            try
            {
                return new SdlPaymentType();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Builds a single new SdlMealCategory, while LoadAllMealCategory below serves the cached
        /// list.
        /// </summary>
        [HttpGet]
        public SdlMealCategory LoadMealCategory()
        {
            try
            {
                return new SdlMealCategory();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Serves the meal categories from SdlCache without a database call made by this method
        /// itself.
        /// </summary>
        [HttpGet]
        public List<SdlMealCategory> LoadAllMealCategory()
        {
            try
            {
                return SdlCache.MealCategories;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Creates an empty SdlPaymentDevices and returns the value of its Load call, so the client
        /// gets whatever Load yields for the ID rather than the bare instance.
        /// </summary>
        [HttpGet]
        public SdlPaymentDevices LoadPaymentDevice(int pPaymentDeviceID)
        {
            try
            {
                return new SdlPaymentDevices().Load(pPaymentDeviceID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// The port number and payment device ID are forwarded as a pair, and
        /// SdlPaymentDevices.CountDevicePort decides how the two combine in the count.
        /// </summary>
        [HttpGet]
        public int CountDevicePort(int pPortNumber, int pPaymentDeviceID)
        {
            try
            {
                return SdlPaymentDevices.CountDevicePort(pPortNumber, pPaymentDeviceID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Another default-constructed object with no key.
        /// </summary>
        [HttpGet]
        public SdhProductStatus LoadProductStatus()
        {
            try
            {
                return new SdhProductStatus();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The class is written as BelraBex.TableSetup because the using static import of
        /// BelraBex.Structs also brings in a nested TableSetup type, and the bare name would be
        /// ambiguous; pTableType picks the target table and the other three arguments are forwarded
        /// untouched.
        /// </summary>
        [HttpGet]
        public ResponseStruct SaveDataTableEntry(TableType pTableType, int pSelectedOptionID, int pItemID, string pValueStr)
        {
            try
            {
                return BelraBex.TableSetup.SaveDataTableEntry(pTableType, pSelectedOptionID, pItemID, pValueStr);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// pIsActive travels with the row ID, and whether the row is removed or only flagged is
        /// decided inside TableSetup.DoDataTablesDelete.
        /// </summary>
        [HttpGet]
        public ResponseStruct DoDataTablesDelete(TableType pTableType, int pSelectedOptionID, int pRowItemID, bool pIsActive)
        {
            try
            {
                return BelraBex.TableSetup.DoDataTablesDelete(pTableType, pSelectedOptionID, pRowItemID, pIsActive);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The rows come back as the Structs.TableSetup type, not as the BelraBex.TableSetup class
        /// that builds them; all seven filters, including the name texts and room type ID, are
        /// passed on in the order received.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.TableSetup> DoDataTablesSetup(TableType pTableType, int pSelectedOptionID,
         bool pIsActive, int pColumns, string pFirstNameText, string pLastNameText, int pRoomTypeID)
        {
            try
            {
                return BelraBex.TableSetup.DoDataTablesSetup(pTableType, pSelectedOptionID, pIsActive,
        pColumns, pFirstNameText, pLastNameText, pRoomTypeID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// pType, of the enum typeType, selects which list of TypeStruct entries
        /// TableSetup.LoadDataTableRoomTypes returns.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.TypeStruct> LoadDataTableRoomTypes(typeType pType)
        {
            try
            {
                return BelraBex.TableSetup.LoadDataTableRoomTypes(pType);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Takes no parameters and returns the automate entries exactly as AutomateCorrespondence
        /// lists them.
        /// </summary>
        [HttpGet]
        public List<AutomateEntry> LoadAutomateEntries()
        {
            try
            {
                return BelraBex.AutomateCorrespondence.LoadAutomateEntries();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public List<AllResersTransactionsStruct> GetAllWebReservationTransactions()
        {
            try
            {
                return SdhDebtor.GetAllWebReservationTransactions();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The first argument of SdhDebtor.GetWebResDebtorsByResStatus is fixed to false here, so
        /// callers cannot set it. For example, a request with pVerifyZeroValueAccom=true and
        /// pReservationStatusID=3 becomes the call (false, true, 3, pAccountID, pStartDate,
        /// pEndDate).
        /// </summary>
        [HttpGet]
        public List<DebtorReservationsByStatus> GetWebResDebtorsByResStatus(bool pVerifyZeroValueAccom, int pReservationStatusID, int pAccountID, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return SdhDebtor.GetWebResDebtorsByResStatus(false, pVerifyZeroValueAccom, pReservationStatusID, pAccountID, pStartDate, pEndDate);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns true only when SetBPayRefundIDOnTrans completes; an ApplicationException becomes
        /// false, and exceptions of any other type still propagate.
        /// </summary>
        [HttpGet]
        public bool SetBPayRefundIDOnTrans(int pBPayTranID, int pTranID)
        {
            try
            {
                SdhTransaction.SetBPayRefundIDOnTrans(pBPayTranID, pTranID);
                return true;
            }
            catch (ApplicationException)
            {
                // The exception is not bound to a variable, so its message never reaches the
                // client; the client sees only false.
                return false;
            }
        }

        /// <summary>
        /// Runs the whole auto-cancel pass and reports true on completion. It never returns false,
        /// because any failure surfaces as an exception instead.
        /// </summary>
        [HttpGet]
        public bool AutoCancelReservation()
        {
            try
            {
                BelraBex.AutoCancelReservations.DoAutoCancelReservations();
                return true;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Catches every Exception rather than only ApplicationException, so any failure in
        /// ChannelManagement.GetVenueChannels reaches the client as a plain Exception with the
        /// original message and inner exception.
        /// </summary>
        [HttpGet]
        public List<LANREVO.VenueChannelInfo> GetVenueChannels(int pVenueID)
        {
            try
            {
                return ChannelManagement.GetVenueChannels(pVenueID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pIsAutoCancel accompanies the reservation ID, and SdhReservation.CancelAutoCancelDate
        /// decides how the flag is applied.
        /// </summary>
        [HttpGet]
        public bool CancelAutoCancelDate(int pResID, bool pIsAutoCancel)
        {
            try
            {
                return SdhReservation.CancelAutoCancelDate(pResID, pIsAutoCancel);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pAppEnumID arrives as a plain int and is interpreted only by Devices.MayExecuteApp.
        /// </summary>
        [HttpGet]
        public bool MayExecuteApp(int pAppEnumID)
        {
            try
            {
                return Devices.MayExecuteApp(pAppEnumID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public SdhCurrency LoadCurrency()
        {
            try
            {
                return new SdhCurrency();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// This is the only action with no try/catch, so every exception from
        /// SBase.Utils.CheckSQLConnection, ApplicationException included, propagates unwrapped.
        /// </summary>
        [HttpGet]
        public bool CheckSQLConnection(string pSharedDBName)
        {
            return SBase.Utils.CheckSQLConnection(pSharedDBName);
        }

        /// <summary>
        /// The question goes to SdlCache.ActiveVenue, so the answer concerns whichever venue the
        /// cache currently holds as active.
        /// </summary>
        [HttpGet]
        public bool ShareContactDataBase()
        {
            try
            {
                return SdlCache.ActiveVenue.ShareContactDatabase();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the string from SBase.Utils.GetLordaliaPassword unchanged; the local variable
        /// adds no processing.
        /// </summary>
        [HttpGet]
        public string GetLordaliaPassword()
        {
            try
            {
                string lLordaliaPassword = SBase.Utils.GetLordaliaPassword();
                return lLordaliaPassword;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Built by the static AutoCancelReservations.StaticLoad, the same class whose
        /// DoAutoCancelReservations runs the pass behind AutoCancelReservation.
        /// </summary>
        [HttpGet]
        public BelraBex.AutoCancelReservations LoadAutoCancelReservationsData()
        {
            try
            {
                return BelraBex.AutoCancelReservations.StaticLoad();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Reads SdlCache.ActiveVenueFromDB, which is a different property from the ActiveVenue
        /// used by ShareContactDataBase.
        /// </summary>
        [HttpGet]
        public SdlVenueInfo GetVenue()
        {
            try
            {
                return SdlCache.ActiveVenueFromDB;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pAmount is a decimal, so the refund amount reaches SdhTransaction.RefundBPayPayment
        /// without binary floating-point rounding; the outcome comes back in a
        /// MessagesResponseStruct.
        /// </summary>
        [HttpGet]
        public MessagesResponseStruct RefundBPayPayment(int pTranID, decimal pAmount)
        {
            try
            {
                return SdhTransaction.RefundBPayPayment(pTranID, pAmount);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// This count is scoped to one reservation, while GroupBookingWithPayment below is keyed by
        /// a group folio.
        /// </summary>
        [HttpGet]
        public int PaymentTransCount(int pReservationID)
        {
            try
            {
                return SdhTransaction.PaymentTransCount(pReservationID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public int GroupBookingWithPayment(int pGroupReservationFolio)
        {
            try
            {
                return SdhTransaction.GroupBookingWithPayment(pGroupReservationFolio);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the int SdhInvoice.GetResOnInvoice gives for the reservation ID, unchanged.
        /// </summary>
        [HttpGet]
        public int GetResOnInvoice(int pReservationID)
        {
            try
            {
                return SdhInvoice.GetResOnInvoice(pReservationID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public int GetGroupResPax(int pGroupReservationFolio)
        {
            try
            {
                return SdhReservation.GetGroupResPax(pGroupReservationFolio);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pEntireGroup and pActiveUserID are forwarded with the reservation ID, and
        /// SdhReservation.ConvertToWaitlist returns the bool.
        /// </summary>
        [HttpGet]
        public bool ConvertToWaitlist(int pReservationID, bool pEntireGroup, int pActiveUserID)
        {
            try
            {
                return SdhReservation.ConvertToWaitlist(pReservationID, pEntireGroup, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// All six filters, including the pDatesChanged flag and the free-text pSearchVal, go to
        /// SdhReservation.LoadOnlineReservations in the order received.
        /// </summary>
        [HttpGet]
        public List<OnlineReservationsStruct> LoadOnlineReservations(DateTime pArriveDate, DateTime pDepartDate, bool pDatesChanged, int pChannelID, string pSearchVal, int pStatusID)
        {
            try
            {
                return SdhReservation.LoadOnlineReservations(pArriveDate, pDepartDate, pDatesChanged, pChannelID, pSearchVal, pStatusID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// This goes through SdlCache.PMS2WEB, an object held in the cache rather than a static
        /// class, and like GetVenueChannels it rewraps exceptions of every type.
        /// </summary>
        [HttpGet]
        public bool UploadBookingComReports(DateTime pNewDateDepart, decimal pNewTotal, string pWebResNum, int pResID, int pVenueID, int pReportType)
        {
            try
            {
                return SdlCache.PMS2WEB.UploadBookingComReports(pNewDateDepart, pNewTotal, pWebResNum, pResID, pVenueID, pReportType);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// SetCCReported takes a venue ID along with the web reservation number, while its read
        /// counterpart CheckCCReported takes only the number.
        /// </summary>
        [HttpGet]
        public bool SetCCReported(string pWebresNumber, int pVenueID)
        {
            try
            {
                return SdhReservation.SetCCReported(pWebresNumber, pVenueID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        [HttpGet]
        public bool CheckCCReported(string pWebresNumber)
        {
            try
            {
                return SdhReservation.CheckCCReported(pWebresNumber);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The reservation, contact and account IDs are forwarded together, and SdhDebtor builds
        /// the ReservationAllocateDetails from them.
        /// </summary>
        [HttpGet]
        public ReservationAllocateDetails LoadGuestDebtorDetailsWebForReservation(int pResID, int pContactID, int pAccountID)
        {
            try
            {
                return SdhDebtor.LoadGuestDebtorDetailsWebForReservation(pResID, pContactID, pAccountID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pIsCreditNote is forwarded so SdhInvoice.GetInvoiceAmountStruct can read the ID as a
        /// credit note rather than an invoice.
        /// </summary>
        [HttpGet]
        public InvoiceAmount GetInvoiceAmountStruct(int pInvID, bool pIsCreditNote)
        {
            try
            {
                return SdhInvoice.GetInvoiceAmountStruct(pInvID, pIsCreditNote);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The lower-case action name matches the SdhInvoice.getAllocations method it forwards to.
        /// </summary>
        [HttpGet]
        public List<AllocDetail> getAllocations(int pinvoiceID)
        {
            try
            {
                return SdhInvoice.getAllocations(pinvoiceID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public bool GetTransAllocatedToInvoice(int pTransactionID)
        {
            try
            {
                return SdhTransaction.GetTransAllocatedToInvoice(pTransactionID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the transaction with TransactionTypes.Unknown and then calls Load, so the
        /// returned content comes from Load. If Load throws an ApplicationException, the partly
        /// built object is dropped and the wrapped exception goes out instead.
        /// </summary>
        [HttpGet]
        public SdhTransaction LoadTransaction1(int pTransactionID)
        {
            try
            {
                SdhTransaction lTransaction = new SdhTransaction(TransactionTypes.Unknown);
                lTransaction.Load(pTransactionID);
                return lTransaction;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        [HttpGet]
        public List<CreditNoteReservations> GetCreditNoteReservations()
        {
            try
            {
                return SdhReservation.GetCreditNoteReservations();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Resolves a credit note against a reservation through SdhTransaction, passing the acting
        /// user and terminal along; it pairs with GetCreditNoteReservations, which lists the
        /// candidates.
        /// </summary>
        [HttpGet]
        public bool AllocateCreditNoteToReservation(int pResID, int pTranID, int pActiveUserID, string pTerminalID)
        {
            try
            {
                return SdhTransaction.AllocateCreditNoteToReservation(pResID, pTranID, pActiveUserID, pTerminalID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// The action name differs from the SdhPosTab.LoadPosTables method it calls;
        /// pShowClosedTables is passed through unchanged.
        /// </summary>
        [HttpGet]
        public List<SdhPosTab> GetPosTablesWeb(bool pShowClosedTables)
        {
            try
            {
                return SdhPosTab.LoadPosTables(pShowClosedTables);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Has the same true/false shape as SetBPayRefundIDOnTrans: SdhTransaction.ReverseComm
        /// returns nothing, so true means only that it finished without an ApplicationException.
        /// </summary>
        [HttpGet]
        public bool ReverseCommission(int pTranID, int pActiveUserID)
        {
            try
            {
                SdhTransaction.ReverseComm(pTranID, pActiveUserID);
                return true;
            }
            catch (ApplicationException)
            {
                return false;
            }
        }

        [HttpGet]
        public int CheckCommission(int pResID)
        {
            try
            {
                return SdhTransaction.CheckCommission(pResID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public int GetInvoiceExportedCount(int pInvID)
        {
            try
            {
                return SdhInvoice.GetInvoiceExportedCount(pInvID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Taxes are served from SdlCache.Taxes.
        /// </summary>
        [HttpGet]
        public List<TaxInfo> LoadAllTaxes()
        {
            try
            {
                return SdlCache.Taxes;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The itemised write-offs come from this action and their total from
        /// GetPrevWriteOffAmount, which are two separate SdhInvoice calls, so a client needing both
        /// makes two requests.
        /// </summary>
        [HttpGet]
        public List<WriteOff> GetPrevWriteOffAmountStruct(int pInvID)
        {
            try
            {
                return SdhInvoice.GetPrevWriteOffAmountStruct(pInvID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the total as a double, unlike the decimal amounts used by the payment actions.
        /// </summary>
        [HttpGet]
        public double GetPrevWriteOffAmount(int pInvID)
        {
            try
            {
                return SdhInvoice.GetPrevWriteOffAmount(pInvID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public int GetPaymentAllocatedCount(int pTransactionID, int pInvID)
        {
            try
            {
                return SdhInvoice.GetPaymentAllocatedCount(pTransactionID, pInvID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the transaction, invoice and new date, and SdhInvoice.UpdateInvoicePayment
        /// decides the bool returned.
        /// </summary>
        public bool UpdateInvoicePayment(int pTransactionID, int pInvID, DateTime pNewInvDate)
        {
            try
            {
                return SdhInvoice.UpdateInvoicePayment(pTransactionID, pInvID, pNewInvDate);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public List<DebtorUninvoicedTransactions> GetDebtorUninvoicedTransactions(int pAccountID, bool pShowComm)
        {
            try
            {
                return SdhTransaction.GetDebtorUninvoicedTransactions(pAccountID, pShowComm);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// SavePaymentAllocation and ReversePaymentAllocation below form a pair over the same
        /// transaction and invoice IDs; this one also takes the amount and the creation date.
        /// </summary>
        [HttpGet]
        public bool SavePaymentAllocation(int pTranID, int pInvoiceID, decimal pAmount, DateTime pDateCreated)
        {
            try
            {
                return SdhAccReceivable.SavePaymentAllocation(pTranID, pInvoiceID, pAmount, pDateCreated);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// A single call invoices every debtor under the acting user's ID; the controller adds
        /// nothing to SdhInvoice.InvoiceAllDebtors.
        /// </summary>
        [HttpGet]
        public bool InvoiceAllDebtors(int pActiveUserID)
        {
            try
            {
                return SdhInvoice.InvoiceAllDebtors(pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The one-argument UpdateBalances returns nothing, so this action returns true whenever it
        /// completes.
        /// </summary>
        [HttpGet]
        public bool UpdateBalances(int pResID)
        {
            try
            {
                SdhTransaction.UpdateBalances(pResID);
                return true;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public bool ReversePaymentAllocation(int pTranID, int pInvID)
        {
            try
            {
                return SdhInvoice.ReversePaymentAllocation(pTranID, pInvID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The action name differs from SdhTransaction.GetProductID, the method it calls.
        /// </summary>
        [HttpGet]
        public int GetProductIDFromTransaction(int pTranID)
        {
            try
            {
                return SdhTransaction.GetProductID(pTranID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public int GetExpenseTypeID(int pTranID)
        {
            try
            {
                return SdhTransaction.GetExpenseTypeID(pTranID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// pCustomChecked defaults to false when the request omits it.
        /// </summary>
        [HttpGet]
        public List<DebtorUninvoicedReservations> LoadDebtorUnInvoiced(int pAccountID, DateTime pStartDate, DateTime pEndDate, bool pCustomChecked = false)
        {
            try
            {
                return SdhDebtor.LoadDebtorUnInvoiced(pAccountID, pStartDate, pEndDate, pCustomChecked);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns one SdhDebtor built by its (account ID, date) constructor; all loading happens
        /// inside that constructor.
        /// </summary>
        [HttpGet]
        public SdhDebtor LoadAllDebtors(int pAccountID, DateTime pDate)
        {
            try
            {
                return new SdhDebtor(pAccountID, pDate);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the SdhDebtors object constructed from the account ID, not a bare number.
        /// </summary>
        [HttpGet]
        public SdhDebtors LoadDebtorsCount(int pAccountID)
        {
            try
            {
                return new SdhDebtors(pAccountID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pResID and pContactID default to -1 when the request omits them, and -1 is exactly what
        /// SdhTransaction.DoDebtorAllocations then receives.
        /// </summary>
        [HttpGet]
        public List<Invoice> DoDebtorAllocations(int pTransactionID, decimal pTranAmount, int pAccID, int pResID = -1, int pContactID = -1)
        {
            try
            {
                return SdhTransaction.DoDebtorAllocations(pTransactionID, pTranAmount, pAccID, pResID, pContactID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The two balances go by ref to the three-argument UpdateBalances, but they are parameter
        /// copies and the action returns only true. For example, if a guest balance of 100 comes in
        /// and the call sets it to 80, the client still receives just true.
        /// </summary>
        [HttpGet]
        public bool UpdateBalances1(int pResID, decimal pGuestBalance, decimal pAccountBalance)
        {
            try
            {
                SdhTransaction.UpdateBalances(pResID, ref pGuestBalance, ref pAccountBalance);
                return true;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Takes no parameters and returns the ageing rows exactly as
        /// SdhDebtor.GetDebtorAgeingDebtors builds them.
        /// </summary>
        [HttpGet]
        public List<DebtorAgeing> GetDebtorAgeingDebtors()
        {
            try
            {
                return SdhDebtor.GetDebtorAgeingDebtors();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        [HttpGet]
        public List<DepositsPaid> GetDepositsPaid()
        {
            try
            {
                return SdhDebtor.GetDepositsPaid();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }
                        
        /// <summary>
        /// Unlike most actions, this one adds logic of its own: it loads the transaction, cancels
        /// it, and logs the reversal against a debtor account when one is given.
        /// </summary>
        [HttpGet]
        public bool CancelTransaction1(int pTranID, int pAccountID, string pReason, int pActiveUserID)
        {
            try
            {
                // Non-positive IDs are rejected up front, so a pTranID of 0 or -1 returns false
                // without loading anything.
                if (pTranID > 0)
                {
                    SdhTransaction TransactionObj = new SdhTransaction();
                    TransactionObj.Load(pTranID);
                    // Cancellation runs on the loaded instance, so Load must come first; the
                    // reason text and user ID are handed to CancelTransaction.
                    bool lResult = TransactionObj.CancelTransaction(pReason, pActiveUserID);
                    // A log entry is written only when an account was given and the cancellation
                    // succeeded. The & operator evaluates both bool operands, which here are a
                    // comparison and a local, so it acts like &&. For example, pAccountID=12 with
                    // a true result logs, while pAccountID=0 skips the log but still returns true.
                    if ((pAccountID > 0) & (lResult == true))
                    {
                        // The log text embeds the name SdlAccount.GetName returns for the account,
                        // and the entry is tied to pTranID and the acting user under the
                        // ReverseTransaction category.
                        SdlActivityLog.AddActivity("User reversed transaction for debtor: " + SdlAccount.GetName(pAccountID), ActivityCategory.ReverseTransaction, pTranID, pActiveUserID);
                    }
                    return lResult;
                }
                else
                {
                    return false;
                }
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// The fresh SdhTransaction exists only so the instance method LoadExistingTransactions can
        /// be called; the client gets the list, not the object.
        /// </summary>
        [HttpGet]
        public List<SdhTransaction> LoadExistingTransactions(int pTranID)
        {
            try
            {
                return new SdhTransaction().LoadExistingTransactions(pTranID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Three counts keyed by a transaction ID follow, each a direct forward to SdhTransaction.
        /// </summary>
        [HttpGet]
        public int GetExportedTransactionCount(int pTranID)
        {
            try
            {
                return SdhTransaction.GetExportedTransactionCount(pTranID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        [HttpGet]
        public int CountTransOnMonthEnd(int pTranID)
        {
            try
            {
                return SdhTransaction.CountTransOnMonthEnd(pTranID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        [HttpGet]
        public int InvoiceTransactionCount(int pTranID)
        {
            try
            {
                return SdhTransaction.InvoiceTransactionCount(pTranID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The parameter is an invoice ID even though the method sits on SdhTransaction.
        /// </summary>
        [HttpGet]
        public int TransactionCreditNoteCount(int pInvID)
        {
            try
            {
                return SdhTransaction.TransactionCreditNoteCount(pInvID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// This calls SdhInvoice.GetInvoiceExported, which is a different method from the
        /// GetInvoiceExportedCount used by GetInvoiceExportedCount above.
        /// </summary>
        [HttpGet]
        public int GetInvoiceExported(int pInvID)
        {
            try
            {
                return SdhInvoice.GetInvoiceExported(pInvID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Assembles a quote document: it loads the quote and the HTML document, merges the quote
        /// variables into the document, and returns the document object.
        /// </summary>
        [HttpGet]
        public SdhHTMLDoc AddQuoteVariables(int pHTMLDocID, int pQuoteID, int pContactID, int pAccountID, int pInvoiceID, int pActiveUserID,
            HTMLDocType pHTMLDocType, BelraBex.Enums.InvoiceType pInvoiceType, bool pUseGroupPax, bool pEmail, BelraBex.Enums.Environment pEnvironment)
        {
            try
            {                
                // The viewer URL stays empty unless pEmail is set, and only then is it fetched for
                // pEnvironment.
                String lDocumentViewerURL = "";
                if (pEmail)
                {
                    lDocumentViewerURL = SdhHTMLDoc.GetDocumentViewerURL(pEnvironment);
                }
                // The quote is loaded with ShAppTypes.WEB as its application type, and the same
                // quote object is passed into the document merge below.
                SdhQuote lQuote = new SdhQuote(pQuoteID, ShAppTypes.WEB);
                SdhHTMLDoc lHTMLDoc = new SdhHTMLDoc(pHTMLDocID);
                // pHTMLDocID is given both to the SdhHTMLDoc constructor and to AddQuoteVariables.
                // The instance is returned after the call, so the client receives the document in
                // the state AddQuoteVariables leaves it.
                lHTMLDoc.AddQuoteVariables(pHTMLDocID, pContactID, pAccountID, pInvoiceID, pActiveUserID, pHTMLDocType,
                    pInvoiceType, pUseGroupPax, pEmail, lQuote, lDocumentViewerURL);
                return lHTMLDoc;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The venue ID goes to JalvaVel.FTPClient.UploadBackup, whose bool is returned unchanged.
        /// </summary>
        [HttpGet]
        public bool UploadBackup(int pVenueID)
        {
            try
            {
                return JalvaVel.FTPClient.UploadBackup(pVenueID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the bool from SdhTransaction.IsInvoiced for a single transaction, as a yes/no
        /// companion to the invoice counts above.
        /// </summary>
        [HttpGet]
        public bool IsInvoiced(int pTranID)
        {
            try
            {
                return SdhTransaction.IsInvoiced(pTranID);
            }
            catch (ApplicationException Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }
        }

        /// <summary>
        /// The expense type comes from the static SdlExpenseTypes.GetExpenseType, qualified with
        /// BelraBex as written.
        /// </summary>
        [HttpGet]
        public BelraBex.SdlExpenseType GetExpenseType(int pExpenseTypeID)
        {
            try
            {
                return BelraBex.SdlExpenseTypes.GetExpenseType(pExpenseTypeID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

    }
}
