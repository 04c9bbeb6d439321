/*
 * Declares the request-reply operations that the client calls on the server, one method per
 * operation, as a partial interface whose other parts add further operations to the same contract,
 * so operation names must differ across all of it. Every member here carries OperationContract
 * with default settings, so each call is two-way: the caller waits for the reply even on void
 * operations, and a failure on the service comes back as a fault. Parameters marked ref are
 * serialized into both the request and the reply, so the caller's variable is replaced by the
 * service's copy. Out parameters travel only in the reply. Several names end in a digit to stand
 * apart from a same-named operation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using BelraBex;
using SBase;

namespace SelreDor {

    // Operations of the client contract (JalvaVel.LordaliaWCF.ISelreDor), each with the client's
    // name and message shape, served over the BelraBex method that does its work.
    public partial interface ISelreDor {

        /// <summary>
        /// pMonthRates is serialized into both the request and the reply, so after the call the
        /// caller's variable holds a new object built from the service's copy. References kept to
        /// the old object do not see what the service changed.
        /// </summary>
        [OperationContract]
        bool SaveMonthRates(ref SdhMonthRates pMonthRates, bool pIsAccom, int pProductID, bool pIsLinkedRateExtras, bool pDeleteAll);

        /// <summary>
        /// pGoodsOnHand is not ref, so whatever the service changes in it stays on the server and
        /// the caller learns only the bool. pOldNumUnits is sent next to the new object in the same
        /// call.
        /// </summary>
        [OperationContract]
        bool SaveGoodsOnHand(GoodsOnHand pGoodsOnHand, int pOldNumUnits);

        /// <summary>
        /// As with the other ref saves, the venue info the caller holds afterwards is the object
        /// returned by the service.
        /// </summary>
        [OperationContract]
        bool SaveVenueInfo(ref SdlVenueInfo pVenueInfo);

        /// <summary>
        /// Returns the whole list in one reply; SaveCheckInAppFieldsData below takes a list of the
        /// same type back.
        /// </summary>
        [OperationContract]
        List<SdlVenueInfo.CheckInAppFieldsData> GetCheckInAppFieldsData();

        /// <summary>
        /// Although it is void, this is still a two-way call: the caller waits until the service
        /// has finished with the whole list, and a failure on the service comes back as a fault.
        /// </summary>
        [OperationContract]
        void SaveCheckInAppFieldsData(List<SdlVenueInfo.CheckInAppFieldsData> pFieldsData);

        [OperationContract]
        Structs.Survey GetSurvey(string pBDCReviewID);

        /// <summary>
        /// Takes a numeric survey ID where GetSurvey takes a text review ID; operation names must
        /// be unique within a contract, so the two cannot share a name.
        /// </summary>
        [OperationContract]
        Structs.Survey GetSurvey1(int pSurveyID);

        [OperationContract]
        bool SaveNote(SdlNote pNote, int pActiveUserID);

        [OperationContract]
        SdhBankPayments LoadBankPayments();

        [OperationContract]
        string GetRandomReferenceNumber(Enums.BankswitchType pType);

        [OperationContract]
        string GetePayID(int pVenueID);

        /// <summary>
        /// The bank payment is sent by value, so the service's changes to it are not returned;
        /// LoadBankPayments above takes no parameters at all.
        /// </summary>
        [OperationContract]
        bool SaveBankPayment(SdhBankPayments pBankPayment);

        /// <summary>
        /// The DateTime reply keeps its Kind when serialized, so a local time arrives with the
        /// server's offset and may be shifted into the caller's time zone.
        /// </summary>
        [OperationContract]
        DateTime GetForexDate();

        [OperationContract]
        SdhCurrency LoadCurrency();

        [OperationContract]
        bool SaveCurrency(ref SdhCurrency pCurrency);

        /// <summary>
        /// The venue info comes back through ref, while pDate is sent only one way.
        /// </summary>
        [OperationContract]
        bool SetVenueForexRate(ref SdlVenueInfo pVenueInfo, DateTime pDate);

        /// <summary>
        /// DeleteCurrency takes the currency by value, unlike SaveCurrency, so the caller's object
        /// is left as it was sent.
        /// </summary>
        [OperationContract]
        bool DeleteCurrency(SdhCurrency pCurrency);

        [OperationContract]
        SdlReportFavorites LoadReportFavourites(int pUserID);

        /// <summary>
        /// The favourites travel by ref and pUserID by value, so the caller's set is replaced with
        /// the service's copy whether the result is true or false.
        /// </summary>
        [OperationContract]
        bool SaveAllReportFavorites(ref SdlReportFavorites pReportFavorites, int pUserID);

        /// <summary>
        /// AddReport and RemoveReport send the report struct by ref, so the caller's copy is
        /// replaced in the reply, and each also takes the report ID separately.
        /// </summary>
        [OperationContract]
        bool AddReport(ref Structs.ReportStruct pReportStruct, int pReportID);

        [OperationContract]
        bool RemoveReport(ref Structs.ReportStruct pReportStruct, int pReportID);

        [OperationContract]
        bool AddReportHeader(ref SdlReportFavorites pReportFavorites, int pUserID);

        [OperationContract]
        bool RemoveReportHeader(ref SdlReportFavorites pReportFavorites, int pReportFavoriteID, int pUserID);

        /// <summary>
        /// RenameReportHeader returns nothing, so the ref favourites that come back in the reply
        /// are the caller's only view of the rename.
        /// </summary>
        [OperationContract]
        void RenameReportHeader(ref SdlReportFavorites pReportFavorites, int pReportFavoriteID, string pName, int pUserID);

        [OperationContract]
        Structs.AccountingReconStruct GetDebtorLedgerReportData(int pReconID);

        [OperationContract]
        Structs.AccountingReconStruct GetDepositLedgerReportData(int pReconID);

        /// <summary>
        /// The three ledger reads share one parameter and one reply type and differ only in the
        /// operation called.
        /// </summary>
        [OperationContract]
        Structs.AccountingReconStruct GetGuestLedgerReportData(int pReconID);

        /// <summary>
        /// Decimal arguments are serialized exactly, so the opening balances reach the service
        /// without rounding.
        /// </summary>
        [OperationContract]
        bool UpdateTBBalances(int pReconID, bool pIsMonthEnd, decimal pGL_Opening, decimal pTB_Opening, decimal pHotel_Opening);

        [OperationContract]
        bool UpdateReconBalances(int pReconID, decimal pOpeningBalance, decimal pDebtorLedgerOpening);

        /// <summary>
        /// The bool reports the outcome, while any values the service fills in reach the caller
        /// only through the ref parameter in the reply.
        /// </summary>
        [OperationContract]
        bool GetAccountingReconBalances(ref Structs.AccountingReconStruct pAccountingLedger);

        [OperationContract]
        bool IsValidInvoiceDate(DateTime pDateTime);

        [OperationContract]
        bool DeleteReservationDayRates(int pReservationID);

        [OperationContract]
        bool MustPerformDayEnd();

        /// <summary>
        /// The operation name is spelled as it is here, and the client must call it by this exact
        /// name.
        /// </summary>
        [OperationContract]
        Structs.AccountingExportStruct GetAcountingSummaryData(Enums.ReportAccountingType pType, int pReconID);

        /// <summary>
        /// Both lists go one way, and an empty list is still a valid argument.
        /// </summary>
        [OperationContract]
        bool AccountingSummarySuppliersExport(List<Structs.AccountingGRVInvoices> pGRVInvoices, List<SdhInvoice> pInvoices, DateTime pDate);

        [OperationContract]
        bool AccountingSummarySalesExport(Enums.ReportAccountingType pAccountingType, int pReconID);

        /// <summary>
        /// Takes the export data itself, where AccountingSummarySalesExport takes only its type;
        /// both carry the recon ID.
        /// </summary>
        [OperationContract]
        bool AccountingSummarySalesExport1(Structs.AccountingExportStruct pData, int pReconID);

        [OperationContract]
        bool CancelDayRateTransactionsForDate(int pReservationID, DateTime pForDate, string pReason, int pActiveUserID);

        [OperationContract]
        bool ConvertToWaitlist(int pReservationID, bool pEntireGroup, int pActiveUserID);

        /// <summary>
        /// DataTable replies are written as XML with their schema, so the caller receives column
        /// names and types along with the rows.
        /// </summary>
        [OperationContract]
        DataTable GetVerificationTransactionsDataTable(Structs.TransactionsVerifyStruct pTransVerify);

        [OperationContract]
        DataTable GetAllReservationsTransactionsDataTable();

        /// <summary>
        /// Five by-value arguments narrow the query, and the table comes back with its schema, as
        /// with the other DataTable replies.
        /// </summary>
        [OperationContract]
        DataTable GetReservationDebtorsByResStatusDataTable(bool pVerifyZeroValueAccom, int pReservationStatusID, int pAccountID, DateTime pStartDate, DateTime pEndDate);

        [OperationContract]
        DataTable GetStockTakesDataTable(bool pActive);

        /// <summary>
        /// A list of transaction IDs moves in one call; an empty list is still a valid message.
        /// </summary>
        [OperationContract]
        bool TransferTransactionToPOS(List<int> pTransactionIDs, int pPosTabID, int pActiveUserID);

        [OperationContract]
        List<Structs.DashboardItem> LoadAllDashboardItems();

        /// <summary>
        /// This summary and the ones that follow, up to the revenue report, are each bounded by the
        /// pStartDate and pEndDate pair they take.
        /// </summary>
        [OperationContract]
        List<Dashboard.AllReservationsStruct> GetAllReservationsDashboardSummary(DateTime pStartDate, DateTime pEndDate);

        [OperationContract]
        List<Dashboard.ArrivalsDeparturesStruct> GetArrivalDeparturesDashboardSummary(DateTime pStartDate, DateTime pEndDate);

        [OperationContract]
        List<Dashboard.ReservationsBreakdownModel> GetReservationsBreakdownDashboardData(Enums.ReservationBreakdownType pResType, DateTime pStartDate, DateTime pEndDate);

        [OperationContract]
        Dashboard.IncomeAnalysisModel GetIncomeAnalysisDashboardData(int pDayEndID, DateTime pStartDate, DateTime pEndDate, bool pIncludeCompTypes);

        [OperationContract]
        List<Dashboard.OccupancyAnalysisModel> GetOccupancyAnalysisDashboardData(DateTime pStartDate, DateTime pEndDate);

        [OperationContract]
        Dashboard.RevenueReportModel GetRevenueReportDashboardData(int pProductType, bool pIncludeCommission, DateTime pStartDate, DateTime pEndDate);

        /// <summary>
        /// Takes a user ID where LoadAllDashboardItems above takes none; both reply with the same
        /// item type.
        /// </summary>
        [OperationContract]
        List<Structs.DashboardItem> GetUserDashboardItemsSetup(int pUserID);

        [OperationContract]
        Dashboard.ManagementAlerts GetDashboardManagementAlerts(DateTime pStartDate, DateTime pEndDate);

        [OperationContract]
        List<Structs.UnInvoicedCheckedOutReservations> GetUnInvoicedCheckedOutResers(DateTime pStartDate, bool pInclActiveOut, bool pInclInHouse);

        /// <summary>
        /// Another DataTable reply, bounded by the date pair.
        /// </summary>
        [OperationContract]
        DataTable GetActiveOutReservationsDataTable(DateTime pStartDate, DateTime pEndDate);

        [OperationContract]
        List<SdlNote> GetOutOfDateNotes(DateTime pDate);

        [OperationContract]
        List<SdlUser> GetSuperUsers();

        [OperationContract]
        List<SdhRateName> GetExpiryRates(DateTime pDate);

        [OperationContract]
        DataTable GetIncompleteStockTakesDataTable(DateTime pDate);

        [OperationContract]
        List<Dashboard.ProductNoCostPriceModel> GetProductsNoCostPrice(DateTime pDate);

        [OperationContract]
        List<Structs.POSRemoteResInHouseGuests> GetPosRemoteInHouseReservations();

        [OperationContract]
        List<Structs.ReservationProductDetails> GetReservationsUnProcessedProducts(int pResID, int pAccID, int pContactID);

        [OperationContract]
        List<Structs.POSRemoteResAccount> GetPosRemoteAccounts();

        /// <summary>
        /// pPosTab and pSwappedTransactions go only one way. pErrMessage is ref, so its text is
        /// sent and the service's text replaces it in the reply. The dictionary is serialized as a
        /// list of key and value pairs, so each key appears once.
        /// </summary>
        [OperationContract]
        bool PostPosTabToRemoteServer(SdhPosTab pPosTab, int pResID, string pAccNumber, ref string pErrMessage, Dictionary<int, int> pSwappedTransactions);

        [OperationContract]
        bool PosRemoteServerCanBeUsed();

        [OperationContract]
        List<SdlCashDenominations> LoadAllCashDemoninations(bool pIncludeInActive);

        /// <summary>
        /// Spelled Demonination, as the client must call it; LoadAllCashDemoninations and
        /// SaveCashDemonination share that spelling.
        /// </summary>
        [OperationContract]
        SdlCashDenominations LoadCashDemonination(int pCashDenominationID);

        [OperationContract]
        bool SaveCashDemonination(ref SdlCashDenominations pCashDemonination, int pActiveUser);

        /// <summary>
        /// Loads one rule by ID; the list loads below differ in the filters they take.
        /// </summary>
        [OperationContract]
        SdlModifierRules LoadModifierRule(int pActiveRuleID);

        [OperationContract]
        List<SdlModifierRules> LoadModifierRules();

        [OperationContract]
        List<SdlModifierRules> LoadAllModifierRules(bool pInclInActive);

        /// <summary>
        /// Has the same parameters and reply as LoadAllModifierRules; giving it a separate name is
        /// the only way the contract can offer a second operation of that shape.
        /// </summary>
        [OperationContract]
        List<SdlModifierRules> LoadAllModifierRulesWeb(bool pInclInActive);

        [OperationContract]
        List<SdlModifierRules> LoadProductModifierRules(int pProductID, bool pInclInActive);

        /// <summary>
        /// The rule returns by ref next to the int user ID, as with SavePOSRateRule and
        /// SaveCashDemonination.
        /// </summary>
        [OperationContract]
        bool SaveModifierRule(ref SdlModifierRules pModifierRule, int pActiveUser);

        [OperationContract]
        SdlPOSRateRules LoadPOSRateRule(int pActiveRuleID);

        [OperationContract]
        List<SdlPOSRateRules> LoadPOSRateRules();

        /// <summary>
        /// The suffix keeps this apart from LoadPOSRateRules, which takes no parameters.
        /// </summary>
        [OperationContract]
        List<SdlPOSRateRules> LoadPOSRateRules1(int pProductID, bool pIsCatogary, bool pInclInActive, string pTerminalNo);

        /// <summary>
        /// pTerminalNo travels as text, as it does in LoadStockPlannerProducts and
        /// LoadTransactionGenerate.
        /// </summary>
        [OperationContract]
        List<SdlPOSRateRules> LoadAllPOSRateRules(bool pInclInActive, string pTerminalNo);

        /// <summary>
        /// Same parameter list as LoadAllPOSRateRules, offered under its own name.
        /// </summary>
        [OperationContract]
        List<SdlPOSRateRules> LoadAllPOSRateRulesWeb(bool pInclInActive, string pTerminalNo);

        [OperationContract]
        bool SavePOSRateRule(ref SdlPOSRateRules pPOSRateRule, int pActiveUser);

        /// <summary>
        /// AutoCancelReservations in this and the next signature still names the type rather than
        /// the void operation of that name below, since only types are looked up where a type is
        /// expected.
        /// </summary>
        [OperationContract]
        AutoCancelReservations LoadAutoCancelReservationsData();

        /// <summary>
        /// Sent by value; only the bool returns.
        /// </summary>
        [OperationContract]
        bool SaveAutoCancelReservationsData(AutoCancelReservations pAutoCancelReservationData);

        /// <summary>
        /// Void and two-way: the caller is blocked until the service returns.
        /// </summary>
        [OperationContract]
        void AutoCancelReservations();

        /// <summary>
        /// All eleven arguments travel by value and none comes back, so the document is available
        /// only as the return value.
        /// </summary>
        [OperationContract]
        SdhHTMLDoc LoadHTMLDocWithVariables(int pHTMLDocID, int pReservationID, int pContactID, int pAccountID, int pInvoiceID, int pActiveUserID, Enums.HTMLDocType pHTMLDocType, Enums.InvoiceType pInvoiceType, bool pUseGroupPax, bool pEmail, Enums.Environment pEnvironment);

        /// <summary>
        /// The email goes one way and only a bool comes back.
        /// </summary>
        [OperationContract]
        bool SendEmail(Structs.Email pEmail);

        [OperationContract]
        List<Structs.DeliveryContact> PosDeliveryPersonSearch(Structs.ContactSearchCriteria pCriteria);

        [OperationContract]
        List<PosDelivery> LoadPosDeliveries(int pContactID, int pCount);

        [OperationContract]
        PosDelivery LoadPosDelivery(int pPosTabID);

        /// <summary>
        /// Loads by delivery ID where LoadPosDelivery takes a tab ID; the suffix keeps the two
        /// names apart.
        /// </summary>
        [OperationContract]
        PosDelivery LoadPosDelivery1(int pDeliveryID);

        /// <summary>
        /// Returns an int, unlike most saves here, which return bool. The delivery object is not
        /// ref, so the int is the only thing the caller gets back.
        /// </summary>
        [OperationContract]
        int SavePosDelivery(PosDelivery pPosDelivery, int pActiveUserID);

        [OperationContract]
        string GetCurrencySymbol();

        [OperationContract]
        bool SaveRecipeSalesData(int pTransactionID, int pRecipeID, int pStorageAreaID, decimal pQuantity);

        /// <summary>
        /// pMessage is out, so nothing is sent for it and its text arrives in the reply; the bool
        /// is the answer.
        /// </summary>
        [OperationContract]
        bool CanExport(out string pMessage, Enums.ReportAccountingType pReportAccountingType, int pExportID);

        [OperationContract]
        string GenerateNewInternalOrderNumber();

        [OperationContract]
        List<Structs.RoomRateInfo> GetRoomRateInfo(List<int> pRateNameIDs);

        [OperationContract]
        List<SdlGLCode> LoadGLCodes();

        [OperationContract]
        string GetPayGateURL(Structs.PayGateStruct pPayGateStruct);

        [OperationContract]
        List<Structs.ComboStruct> GetZapperCurrencies();

        /// <summary>
        /// pSiteIDint is declared long, as pSiteID is in GetZapperQRCode.
        /// </summary>
        [OperationContract]
        SdhTransaction GetZapperPayments(long pSiteIDint, int pPosTabID);

        /// <summary>
        /// Sends the transactions and the balance due one way and returns an image object.
        /// </summary>
        [OperationContract]
        SdlImage GetZapperQRCode(List<SdhTransaction> pTrans, decimal pBalDue, long pSiteID);

        [OperationContract]
        void DoAutoMoveTempBookings(int pActiveUserID);

        [OperationContract]
        List<Structs.OutstandingBalanceReportData> GetOutstandingBalanceReportData(DateTime pStartDate, DateTime pEndDate, int pReservationStatusID);

        /// <summary>
        /// These BDC operations report through an out message next to the bool, so the caller reads
        /// pMessage after the call whatever the result.
        /// </summary>
        [OperationContract]
        bool RetrieveBDCGuestReviews(out string pMessage);

        [OperationContract]
        bool RetrieveBDCGRPropertyScores(out string pMessage);

        [OperationContract]
        bool ReplyToBDCReview(out string pMessage, Structs.Survey pSurvey, int pActiveUserID);

        [OperationContract]
        bool CloseStock(int pActiveUserID);

        [OperationContract]
        List<StockClose.StockCloseListItem> GetClosingStockList();

        [OperationContract]
        List<StockCloseDetails.StockCloseByStorageAreaStruct> GetStockCloseReportData(int pClosingStockListID, int pStorageAreaID, int pProductID);

        [OperationContract]
        bool CreditLimitExceeded(int pAccID, decimal pTotal);

        [OperationContract]
        bool PosPrintCreditLimit(int pAccID, int pPOSTerminalID, int pActiveUserID);

        [OperationContract]
        bool CheckCCReported(string pWebresNumber);

        /// <summary>
        /// CanReportToBookingCom takes the reservation by value, with the report type and a date.
        /// The ReportToBookingCom pair then differs only in taking either the reservation itself or
        /// its ID.
        /// </summary>
        [OperationContract]
        bool CanReportToBookingCom(SdhReservation pRes, Enums.BookingComReportType pReportType, DateTime pOriginalDateDepart);

        [OperationContract]
        bool ReportToBookingCom(SdhReservation pRes, Enums.BookingComReportType pReportType, bool pWaiveNoShowFees);

        [OperationContract]
        bool ReportToBookingCom1(int pResID, Enums.BookingComReportType pReportType, bool pWaiveNoShowFees);

        [OperationContract]
        List<SdhPosTab> LoadPosTabs(bool pShowDeletedTables, bool pCreatedOn, DateTime pStartDate, DateTime pEndDate, int pActiveUserID);

        [OperationContract]
        Structs.MessagesResponseStruct RefundBPayPayment(int pTranID, decimal pAmount);

        [OperationContract]
        List<Structs.StockPlannerProduct> LoadStockPlannerProducts(string pTerminalNo);

        /// <summary>
        /// Returns a struct and an out message together; ChannelPropertyID lacks the p prefix of
        /// its neighbours but is an ordinary by-value int.
        /// </summary>
        [OperationContract]
        Structs.ChannelsStruct PullBookingComHotel(out string pMessage, int pVenueID, int ChannelPropertyID, string pHotelCode);

        [OperationContract]
        Structs.VenueChannelInfos GetVenueChannelInfos(int pVenueID);

        [OperationContract]
        List<WebProduct> GetWebProducts(int pVenueID, int pChannelID);

        [OperationContract]
        List<Structs.LordaliaSpecial> GetAllSpecials(int pVenueID);

        [OperationContract]
        List<SdlChannelVenueSpecial> GetWebSpecials(int pVenueID);

        [OperationContract]
        List<WebRoomType.RoomTypeFacility> GetAllRoomTypeFacilities();

        [OperationContract]
        List<WebRoomType.PolicySetup> GetPolicySetups(int pVenueID, int pChannelPropertyID);

        [OperationContract]
        List<BDCPromotion> GetBDCPromotions(int pVenueID, int pChannelPropertyID);

        /// <summary>
        /// The promotions go one way, and results come back only as the bool and pMessage.
        /// </summary>
        [OperationContract]
        bool UploadBDCPromotions(out string pMessage, List<BDCPromotion> pBDCPromotions);

        [OperationContract]
        List<BDCOpportunity> GetBDCOpportunities(int pVenueID, int pChannelPropertyID);

        [OperationContract]
        bool UploadOpportunity(out string pMessage, BDCOpportunity pBDCOpportunity);

        [OperationContract]
        bool GetBookingComCAPIAuthorised(int pVenueID, int pChannelPropertyID);

        [OperationContract]
        string GetHotelCode(int pChannelPropertyID);

        [OperationContract]
        bool UploadBookingComRoomTypeInfo(out string pMessage, ChannelProperty pChannelProperty, int pInterfaceUserID);

        [OperationContract]
        bool UploadBookingComRateInfo(out string pMessage, int pChannelPropertyID);

        [OperationContract]
        bool CheckBookingComVenueStatus(out string pMessage, int pChannelPropertyID, string pCheckType);

        [OperationContract]
        List<WebRoomType> GetWebRoomTypes(int pVenueID);

        [OperationContract]
        bool UploadRateInfo(int pRateNameID, int pChannelID, bool pOwnWebsiteChannel, int pActiveUserID);

        [OperationContract]
        bool UploadPolicySetups(out string pMessage, List<WebRoomType.PolicySetup> pPolicies, bool pToBookingCom, int pVenueID, int pChannelPropertyID);

        /// <summary>
        /// Mixes both directions: pChannelProperty goes out and comes back by ref, pMessage only
        /// comes back, and the remaining arguments only go out.
        /// </summary>
        [OperationContract]
        bool UploadBookingComVenueInfo(ref ChannelProperty pChannelProperty, out string pMessage, string pGeneralFirstname, string pGeneralLastname, List<string> pPaymentTypes, int pActiveUserID);

        /// <summary>
        /// UploadGalleryImages sends the whole list in one message and UploadGalleryImage sends a
        /// single image, so image sizes count against the binding's message size limit.
        /// </summary>
        [OperationContract]
        bool UploadGalleryImages(List<SdlImage> pImages, int pVenueID, int pChannelPropertyID);

        [OperationContract]
        bool UploadGalleryImage(SdlImage pImage, int pVenueID, int pChannelPropertyID);

        [OperationContract]
        bool DeleteGalleryImages1(int pVenueID, int pChannelPropertyID);

        [OperationContract]
        bool UploadRoomTypeInfo(out string pMessage, WebRoomType pWebRoomType, Structs.RoomTypeImageStruct pImages);

        /// <summary>
        /// Returns a response struct rather than a bool and an out message.
        /// </summary>
        [OperationContract]
        Structs.ResponseStruct UploadVenueChannelRates(List<Structs.RatesSetup> pRatesSetup, ChannelProperty pChannelProperty, int pActiveUserID);

        [OperationContract]
        bool RemoveRoomTypeFromProperty(out string pMessage, int pChannelPropertyID, int pProductTypeID);

        [OperationContract]
        bool RemoveChannelProperty(int pChannelPropertyID, int pVenueID, string pPropertyName, int pActiveUserID);

        [OperationContract]
        bool UpdatePropertyHotelcode(int pChannelPropertyID, int pVenueID, string pPropertyName, string pOldHotelCode, string pHotelCode, int pActiveUserID);

        /// <summary>
        /// Two out parameters: the message and the channel property ID both arrive only in the
        /// reply.
        /// </summary>
        [OperationContract]
        bool SaveChannelPropertyInfo(out string pMessage, out int pChannelPropertyID, ChannelProperty pChannelProperty);

        [OperationContract]
        bool UploadVenueChannels(out string pMessage, List<Structs.VenueChannelInfo> pVenueChannels);

        [OperationContract]
        bool StorageAreaHasStock(int pStorageAreaID);

        [OperationContract]
        Structs.GOSWebLinkData GetGOSWebLinkData(int pResID, int pContactID, bool pIsRegForm);

        /// <summary>
        /// SaveStockLossWeb below has the same parameter types under camel-case names. Parameter
        /// names are part of the message, so each operation keeps its own.
        /// </summary>
        [OperationContract]
        bool SaveStockLoss(int pOriginalTransactionID, int pProductID, int pStorageAreaID, int pSalesDepartmentID, int pPosTabID, decimal pQuantity, string pReason);

        [OperationContract]
        bool SaveStockLossWeb(int originalTransactionId, int productId, int storageAreaId, int salesDepartmentId, int posTabId, decimal quantity, string reason);

        [OperationContract]
        void ResetProductCache();

        /// <summary>
        /// System.Version is serializable, so the server's version arrives as a Version that the
        /// caller can compare directly.
        /// </summary>
        [OperationContract]
        Version GetServerVersion();

        /// <summary>
        /// pFileName is sent and may come back changed, while pFileData exists only in the reply.
        /// The whole file travels in that one message, so the binding's message size limit must
        /// allow it.
        /// </summary>
        [OperationContract]
        void GetUpgradeInfo(ref string pFileName, out byte[] pFileData);

        [OperationContract]
        bool RemoveMonthRate(int pProductID, int pProductTypeID, int pRateNameID);

        /// <summary>
        /// Void: the caller gets no sign that the month rate was updated, apart from the absence of
        /// a fault.
        /// </summary>
        [OperationContract]
        void UpdateProductMonthRate(int pProductID, int pProductTypeID, int pRateNameID, int pMonths, decimal pPrice);

        [OperationContract]
        bool AddProductToStockList(int pScheduleID, int pActiveUserID, int pProductID);

        [OperationContract]
        bool RemoveProductFromStockList(int pScheduleID, int pProductID);

        [OperationContract]
        void UpdateRecipeCost(int pRecipeID, decimal pCost);

        [OperationContract]
        List<int> GetStockTakeScheduleIDs(DateTime pStartDate, DateTime pEndDate);

        [OperationContract]
        DateTime GetLastClosedAccountingDate();

        [OperationContract]
        DateTime GetClosedAccountingDate(int pExportID);

        [OperationContract]
        bool SaveStockTransferInfo(Structs.StockTransferInfo pStockTranferInfo);

        [OperationContract]
        bool InvoiceAllHistoryTransactions(DateTime pInvDate, int pActiveUserID);

        [OperationContract]
        bool InvoiceAllHistoryCancellationFees(DateTime pInvDate, int pActiveUserID);

        [OperationContract]
        void ClearMBO();

        [OperationContract]
        void ClearLastAccountingExport();

        /// <summary>
        /// Void with a ref list: the filled details reach the caller only through pInvDetailsList,
        /// which is replaced by the service's copy.
        /// </summary>
        [OperationContract]
        void LoadInvoiceDetailsForGuestOrAcc(int pResID, int pID, bool pIsAccount, ref List<Structs.InvoiceDetailsStruct> pInvDetailsList, bool pOnlyAllocated, bool pGroup);

        [OperationContract]
        bool IsAccommodationChargeInvoiced(int pResID);

        [OperationContract]
        bool SaveRecipe(Structs.RecipeStruct pRecipe);

        [OperationContract]
        List<SdhHTMLDoc> LoadHTMLDocs(bool pIsActive);

        [OperationContract]
        SdhHTMLDoc LoadHTMLDoc(int pHTMLDocID);

        [OperationContract]
        bool SaveHTMLDoc(ref SdhHTMLDoc pHTMLDoc);

        [OperationContract]
        decimal GetProductCurrentCostPrice(SdhProduct pProduct, decimal pQty, int pStorageArea);

        [OperationContract]
        void UpdateGoodsOnHandForPosOrders();

        /// <summary>
        /// Two out flags come back besides the bool, so a print error and a missing combined
        /// printer are reported separately from the main result.
        /// </summary>
        [OperationContract]
        bool PosPrintOrders(out bool printError, out bool combinedPrinterNotFound, Structs.POSPrintDetails printDetails);

        /// <summary>
        /// Takes its print details as one string and returns untyped objects. Each object's
        /// concrete type must be known to the serializer on both sides, or the reply cannot be
        /// read.
        /// </summary>
        [OperationContract]
        List<object> PosPrintOrdersWeb(string printDetails);

        [OperationContract]
        bool PosPrintPayOut(SdhTransaction pTran, SdhTerminal pPosTerminal, string pUserName);

        [OperationContract]
        Devices.DeviceExecuteInfo InsertNewDevice(Devices.DeviceInfo pDeviceInfo);

        /// <summary>
        /// Void: the caller gets nothing back from the download call but waits for it to end.
        /// </summary>
        [OperationContract]
        void DownloadBackupFile(string pBackupName);

        [OperationContract]
        string GetWebBackups(int pVenueID);

        [OperationContract]
        bool ActivateUser(int uID);

        /// <summary>
        /// Void and two-way even for an activity entry, so each call costs a round trip.
        /// </summary>
        [OperationContract]
        void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID);

        /// <summary>
        /// The start and end times travel as strings, not as DateTime values, beside the two dates.
        /// </summary>
        [OperationContract]
        List<int> CountReservationsOnAllProducts(DateTime arrive, DateTime depart, string startTime, string endTime, int ignoreResID);

        /// <summary>
        /// CountRows1 below takes the same table name and where text, plus a date and its parameter
        /// name, under a name of its own.
        /// </summary>
        [OperationContract]
        int CountRows(string pTableName, string pWhereStr);

        [OperationContract]
        string GetAccountName(int pAccountID);

        [OperationContract]
        string GetAccountTableName();

        [OperationContract]
        string GetContactTableName();

        [OperationContract]
        string GetContactNameSurname(int pContactID);

        [OperationContract]
        SdlVenueInfo GetActiveVenue();

        [OperationContract]
        Structs.ArrivalDepartureDateStruct GetArrivalDepartureDate(int pProductID, DateTime pDate);

        [OperationContract]
        decimal GetCurrentBalanceInStorageAreaForSmaillerUnit(int pProductID, int pStorageAreaID);

        [OperationContract]
        decimal GetProductBalanceInAllStorageAreas(int pProductID);

        [OperationContract]
        decimal GetProductBalanceInStorageArea(int pProductID, int pStorageAreaID);

        /// <summary>
        /// Each GetLookup operation here takes no argument and replies with an SdlLookupList.
        /// </summary>
        [OperationContract]
        SdlLookupList GetLookupTitles();

        [OperationContract]
        SdlLookupList GetLookupTitlesActive();

        [OperationContract]
        SdlLookupList GetLookupPOSRevenueIDs();

        [OperationContract]
        SdlLookupList GetLookupCCardTypes();

        [OperationContract]
        SdlLookupList GetLookupRelationshipTypes();

        [OperationContract]
        SdlLookupList GetLookupLanguages();

        [OperationContract]
        SdlLookupList GetLookupBankAccountTypes();

        [OperationContract]
        SdlLookupList GetLookupEthnicities();

        [OperationContract]
        SdlLookupList GetLookupReligions();

        [OperationContract]
        SdlLookupList GetLookupStatuses();

        [OperationContract]
        int GetReservationStatus(int pResID);

        [OperationContract]
        string GetServerComputerName();

        /// <summary>
        /// The LoadAll operations here take no arguments and reply with lists, so each reply
        /// carries its whole list in one message.
        /// </summary>
        [OperationContract]
        List<SdlAccountType> LoadAllAccountTypes();

        [OperationContract]
        List<Structs.AccountsStruct> LoadAllAccounts();

        [OperationContract]
        List<Structs.AppSecurityInfo> LoadAllAppSecurities();

        [OperationContract]
        List<SdhBudget> LoadAllBudgets();

        [OperationContract]
        List<SdlContactText1> LoadAllContactText1s();

        [OperationContract]
        List<SdlContactText2> LoadAllContactText2s();

        [OperationContract]
        List<SdlContactType> LoadAllContactTypes();

        [OperationContract]
        List<SdlCountry> LoadAllCountries();

        [OperationContract]
        List<SdhCurrency> LoadAllCurrencies();

        [OperationContract]
        List<Table> LoadAllDatabaseTables();

        [OperationContract]
        List<SdlExpenseType> LoadAllExpenseTypes();

        [OperationContract]
        List<string> LoadAllIssueReasons();

        [OperationContract]
        List<Structs.LevyInfo> LoadAllLevies();

        [OperationContract]
        List<SdlMarketCategory> LoadAllMarketCategories();

        [OperationContract]
        List<SdlMealCategory> LoadAllMealCategory();

        [OperationContract]
        List<SdlPaymentDevices> LoadAllPaymentDevices();

        [OperationContract]
        List<SdlPaymentType> LoadAllPaymentTypes();

        [OperationContract]
        List<PredefinedTable> LoadAllPredefinedTables();

        [OperationContract]
        List<SdhProductStatus> LoadAllProductStatuses();

        [OperationContract]
        List<SdhProductType> LoadAllProductTypes1();

        [OperationContract]
        List<ProductVolume> LoadAllProductVolumes();

        [OperationContract]
        List<ProductWeight> LoadAllProductWeights();

        [OperationContract]
        List<SdhProduct> LoadAllProducts();

        [OperationContract]
        List<SdhRateName> LoadAllRateNames();

        [OperationContract]
        List<SdlReferal> LoadAllReferals1();

        [OperationContract]
        List<SdlReservationType> LoadAllResTypes();

        [OperationContract]
        List<SdlReservationReason> LoadAllReservationReasons();

        [OperationContract]
        List<SdlReservationStatus> LoadAllReservationStatuses();

        [OperationContract]
        List<SdlReservationTextThree> LoadAllReservationText3s();

        [OperationContract]
        List<SellingOptions> LoadAllSellingOptions();

        [OperationContract]
        List<StorageArea> LoadAllStorageAreas();

        [OperationContract]
        List<SubCategory> LoadAllSubCategories();

        [OperationContract]
        List<Structs.TaxInfo> LoadAllTaxes();

        [OperationContract]
        List<SdhTerminal> LoadAllTerminals();

        [OperationContract]
        List<SdlUser> LoadAllUsers();

        [OperationContract]
        List<SdlVenueInfo> LoadAllVenues();

        [OperationContract]
        List<Structs.AutomateEntry> LoadAutomateEntries();

        [OperationContract]
        SdlContact LoadContact(int pContactID);

        [OperationContract]
        SdlExpenseType LoadExpenseType();

        [OperationContract]
        SdhInvoiceLayout LoadInvoiceLayout();

        [OperationContract]
        SdhProduct LoadProduct2();

        [OperationContract]
        SdhProductStatus LoadProductStatus();

        [OperationContract]
        SdhProductType LoadProductType();

        [OperationContract]
        List<Structs.RoomStatusStruct> LoadRoomStatuses();

        [OperationContract]
        LANREVO.SMSService.SMSMessage LoadSMSMessage();

        [OperationContract]
        LANREVO.SMSService.SMSRecipient LoadSMSRecipient();

        [OperationContract]
        bool MayExecuteApp(int pAppEnumID);

        [OperationContract]
        bool PutTaxes(int pProductTypeID, List<int> pTaxIDs);

        [OperationContract]
        bool SaveExpenseType(ref SdlExpenseType pExpenseType);

        /// <summary>
        /// SaveProduct, SaveProductType and SaveUser follow the ref pattern: the caller's object is
        /// replaced by the service's copy.
        /// </summary>
        [OperationContract]
        bool SaveProduct(ref SdhProduct pProduct);

        [OperationContract]
        bool SaveProductType(ref SdhProductType pProductType);

        [OperationContract]
        bool SaveUser(ref SdlUser pUser);

        [OperationContract]
        bool SendSMS(LANREVO.SMSService.SMSMessage pMessage, int pActiveUserID, string pName, string pNumber);

        [OperationContract]
        bool ShareContactDataBase();

        [OperationContract]
        List<Column> TableColumns(string pTableName);

        /// <summary>
        /// Returns a bool and also sends the reservation back by ref, so the caller's reservation
        /// is replaced by the service's copy in the reply.
        /// </summary>
        [OperationContract]
        bool AddContact(ref SdhReservation pRes, int pContactID);

        [OperationContract]
        void AddSRSAvailability(int pResID);

        [OperationContract]
        Enums.AutomateTransConsts AutomateVenueTransactions(SdhReservation pRes);

        [OperationContract]
        int CRSUserExist(string pUserName, string pLastname);

        [OperationContract]
        bool CancelAllTransactions1(int pResID, bool pIncludeDeposits, string pReason, bool pCancelReservation, int pActiveUserID, bool pUpdateBalances);

        [OperationContract]
        void ChangeGroupFolio(int pResID, int pGroupFolioID);

        [OperationContract]
        bool ChangeTransactionResposible(int pOldAccountID, int pNewAccountID, SdhReservation pRes, int pActiveUserID);

        [OperationContract]
        bool CheckSQLConnection(string pSharedDBName);

        [OperationContract]
        bool CompleteStockTakeSchedule(int pScheduleID, int pActiveUserID);

        [OperationContract]
        int CountReservationsOnProduct1(DateTime arrive, DateTime depart, string startTime, string endTime, int pProductID, int ignoreResID);

        [OperationContract]
        int CountRows1(string pTableName, DateTime pDate, string pWhereStr, string pDateParameter);

        /// <summary>
        /// Both the backup file name and its directory come back as out values, while pVenueID goes
        /// one way.
        /// </summary>
        [OperationContract]
        bool DataBaseBackup(out string pBackupFilename, out string pDestDir, int pVenueID);

        [OperationContract]
        bool DeleteCRSTransactions(int pResID, int pUserID);

        [OperationContract]
        bool DeleteImage(SdlImage pImage);

        [OperationContract]
        SdlContact GetAccountContact(int pAccountID, string pContactName);

        [OperationContract]
        bool GetCommissionDeducted(int pAccountID, int pRateNameID);

        [OperationContract]
        double GetCommissionPercentage(int pAccountID, int pRateNameID);

        [OperationContract]
        string GetContactEmail(int pContactID);

        [OperationContract]
        int GetContactID(int pResID);

        [OperationContract]
        string GetContactTitleNameSurname(int pContactID);

        [OperationContract]
        string GetContactTitleSurname(int pContactID);

        [OperationContract]
        string GetDataSource();

        [OperationContract]
        string GetDatabaseName();

        [OperationContract]
        decimal GetGRVProductBalanceInAllStorageAreas(int pProductID, string pOrderNumber);

        [OperationContract]
        List<Structs.TaxInfo> GetLevyTaxInfos(int pLevyID);

        [OperationContract]
        decimal GetProductLastPrice(int pProductID);

        [OperationContract]
        int GetProductTaxID(int pProductID);

        [OperationContract]
        int GetProductTypeTaxIDNumber(int pProductTypeID);

        [OperationContract]
        string GetResReasonDescription(int pReasonID);

        [OperationContract]
        int GetResReasonID(string pDescription);

        /// <summary>
        /// Returns the amount and also sends pTransactionGenerate back by ref. pRes goes only one
        /// way, so any changes the service makes to the reservation are not returned.
        /// </summary>
        [OperationContract]
        decimal GetReservationRateAmount(ref SdhTransactionGenerate pTransactionGenerate, SdhReservation pRes);

        [OperationContract]
        int GetSQLVersion();

        [OperationContract]
        List<int> GetSRSReservations();

        [OperationContract]
        List<int> GetTaxIDs(int productTypeID);

        [OperationContract]
        int GetnextValueSequence(string pSequenceName);

        [OperationContract]
        SdlContact GuestExists(int pContactID, string pFirstname, string pLastname, string pEmail);

        /// <summary>
        /// Void: the initialised transaction reaches the caller only through the ref parameter.
        /// </summary>
        [OperationContract]
        void InitialiseTransaction(ref SdhTransaction pTran, Enums.TransactionTypes pTransactionType);

        [OperationContract]
        bool IsConferenceReservation(int pResID);

        [OperationContract]
        bool IsPackage1(int pRateNameID, int pCustomRateID);

        [OperationContract]
        bool IsReservationTransactionInvoiced(SdhReservation pRes);

        [OperationContract]
        SdlAccount LoadAccount(int pAccountID);

        [OperationContract]
        SdhAccountRates LoadAllAccountRates(int pAccountID);

        /// <summary>
        /// LoadCache and ResetCache below are void two-way calls, so the caller waits until the
        /// service is done.
        /// </summary>
        [OperationContract]
        void LoadCache();

        /// <summary>
        /// LoadConfTransactionLayout and LoadTransactionLayout take the same five arguments and
        /// differ only in their reply type.
        /// </summary>
        [OperationContract]
        ConfTransactionLayout LoadConfTransactionLayout(Enums.TransactionViewConsts pView, SdhReservation pRes, List<SdhTransaction> pTrans, Enums.HTMLDocType pHTMLDocType, bool pDoSort);

        [OperationContract]
        SdlConferenceTypes LoadConferenceTypes();

        [OperationContract]
        SdlContactText1 LoadContactText1();

        [OperationContract]
        SdlContactText2 LoadContactText2();

        [OperationContract]
        SdhCustomRate LoadCustomRates(int pCustomRateID);

        [OperationContract]
        SdlGLCode LoadGLCode1();

        [OperationContract]
        GoodsReceivedHeader LoadGoodsReceivedHeader();

        [OperationContract]
        SdlImage LoadImage(int pImageID);

        /// <summary>
        /// Parameterless loads such as this one return a new object from the service; nothing the
        /// caller holds is passed in.
        /// </summary>
        [OperationContract]
        SdhInvoice LoadInvoice();

        /// <summary>
        /// LoadInvoice1, LoadMonthRates and LoadTransaction1 fill a ref argument and return a bool:
        /// the loaded data arrives in the ref argument, and the bool only reports the outcome.
        /// </summary>
        [OperationContract]
        bool LoadInvoice1(ref SdhInvoice pInvoice, int pInvID);

        [OperationContract]
        SdlMarketCategory LoadMarketCategory();

        [OperationContract]
        bool LoadMonthRates(ref SdhMonthRates pMonthRates, int pRateNameID, int pMonth, int pYear);

        [OperationContract]
        SdlNote LoadNote(int pNoteID);

        [OperationContract]
        SdlReferal LoadReferal();

        [OperationContract]
        SdhReservation LoadReservation();

        /// <summary>
        /// The suffix keeps this apart from the parameterless LoadReservation above.
        /// </summary>
        [OperationContract]
        SdhReservation LoadReservation1(int pResID);

        [OperationContract]
        SdlReservationTextThree LoadReservationText3();

        [OperationContract]
        SdhTransaction LoadTransaction(Enums.TransactionTypes pTransactionType);

        [OperationContract]
        bool LoadTransaction1(ref SdhTransaction pTran, int pTransactionID);

        [OperationContract]
        SdhTransactionGenerate LoadTransactionGenerate(string pTerminalNo);

        [OperationContract]
        SdhTransactionLayout LoadTransactionLayout(Enums.TransactionViewConsts pView, SdhReservation pRes, List<SdhTransaction> pTrans, Enums.HTMLDocType pHTMLDocType, bool pDoSort);

        [OperationContract]
        SdlUser LoadUser(int pUserID);

        [OperationContract]
        bool LogOut(int pCurrentUserID, Enums.ShAppTypes pAppType);

        [OperationContract]
        bool PrintPosCashUp(SdhTerminal pPosTerminal, List<string> pPosCashupItem);

        [OperationContract]
        bool ReloadProducts();

        [OperationContract]
        void RemoveAllReservations();

        [OperationContract]
        void RemoveReservation(int pResID, int pUserID);

        [OperationContract]
        void RemoveSRSAvailability(int pResID);

        [OperationContract]
        bool ReservationExist(SdhReservation pRes, int pUserID, bool pResetToActive, int pActiveUserID);

        [OperationContract]
        void ResetCache();

        /// <summary>
        /// SaveAccount and SaveContact take the object by ref and the user ID by value.
        /// </summary>
        [OperationContract]
        bool SaveAccount(ref SdlAccount pAccount, int pActiveUserID);

        /// <summary>
        /// The whole GL code list goes by ref, so the list the caller holds after the call is the
        /// service's copy.
        /// </summary>
        [OperationContract]
        bool SaveAllGLCodes(ref List<SdlGLCode> pGLCodes);

        [OperationContract]
        bool SaveCRSInterface(ref SdhTransaction pTran, int pOriginalReserID);

        [OperationContract]
        bool SaveContact(ref SdlContact pContact, int pActiveUserID);

        [OperationContract]
        bool SaveContactText1(ref SdlContactText1 pContactText1);

        [OperationContract]
        bool SaveContactText2(ref SdlContactText2 pContactText2);

        [OperationContract]
        bool SaveCustomRates(ref SdhCustomRate pCustomRate);

        [OperationContract]
        bool SaveGoodsReceivedDetails(List<Structs.DetailsStruct> pDetails);

        /// <summary>
        /// The header comes back by ref, while the order number goes one way.
        /// </summary>
        [OperationContract]
        bool SaveGoodsReceivedHeader(ref GoodsReceivedHeader pHeader, string pOrderNumber);

        [OperationContract]
        bool SaveGoodsReturnedDetails(List<Structs.GoodsReturnDetailsStruct> pDetails, int pActiveUserID);

        [OperationContract]
        bool SaveImage(ref SdlImage pImage);

        [OperationContract]
        bool SaveMarketCategory(ref SdlMarketCategory pMarketCategory);

        /// <summary>
        /// Only pTran comes back; the IDs and flags beside it go one way.
        /// </summary>
        [OperationContract]
        bool SaveNewTransaction(ref SdhTransaction pTran, int pAccountID, int pResID, int pProductID, int pPaymentID, bool pIsCashSale, int pActiveUserID);

        [OperationContract]
        bool SaveReferal(ref SdlReferal pReferal);

        [OperationContract]
        bool SaveReservation(ref SdhReservation pRes, int pActiveUserID);

        [OperationContract]
        bool SaveReservationText3(ref SdlReservationTextThree pReservationText3);

        /// <summary>
        /// Sends the reservation back by ref and returns a list as well, so one call yields both.
        /// </summary>
        [OperationContract]
        List<RateInfo> SetCRSRateDetails(ref SdhReservation pRes);

        [OperationContract]
        void SetSRSID(int pResID, int pSRSResID);

        [OperationContract]
        void StartPayBayListeners();

        [OperationContract]
        bool SyncDatabaseInfo();

        [OperationContract]
        void UpdateBalances(int pReservationID);

        /// <summary>
        /// Void with a ref venue: the venue info comes back even though there is no return value,
        /// as it also does in UpdateCRSTimer.
        /// </summary>
        [OperationContract]
        void UpdateCRSAddress(ref SdlVenueInfo pVenue, string pUrl);

        [OperationContract]
        void UpdateCRSTimer(ref SdlVenueInfo pVenue, int pTimerSpeed);

        [OperationContract]
        bool UpdateGLMapping(int pActiveUserID);

        [OperationContract]
        bool UpdateOrderTotals(string pOrderNumber, double pOrderTotal, double pOrderTaxTotal);

        /// <summary>
        /// Returns a decimal, so the caller gets a value rather than a success flag.
        /// </summary>
        [OperationContract]
        decimal UpdateStockOnHand(int pProductID, int pStorageAreaID, decimal pQuantity, bool pCreateVenueTrans, int pActiveUserID, decimal pCostPrice, string pOrderNumber);

        [OperationContract]
        void UpdateVenueInfoPMS(bool pSurveyInterfaceActive, bool pMajesticActive);

        /// <summary>
        /// pDoRestart is ref: its value is sent, and the service's value replaces it in the reply
        /// next to the bool.
        /// </summary>
        [OperationContract]
        bool UpdateDBScripts(int pVenueID, string pSharedDBName, ref bool pDoRestart);
    }
}
