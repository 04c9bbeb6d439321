namespace JalvaVel.LordaliaWCF {
    using System;
    using System.Collections.Generic;
    using System.Data;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class SelreDorClient : System.ServiceModel.ClientBase<ISelreDor>, ISelreDor {
        
        public SelreDorClient() {
        }
        
        public SelreDorClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SelreDorClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SelreDorClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SelreDorClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Structs.AccountingReconStruct GetDebtorLedgerReportData(int pReconID) {
            return base.Channel.GetDebtorLedgerReportData(pReconID);
        }
        
        public Structs.AccountingReconStruct GetDepositLedgerReportData(int pReconID) {
            return base.Channel.GetDepositLedgerReportData(pReconID);
        }
        
        public Structs.AccountingReconStruct GetGuestLedgerReportData(int pReconID) {
            return base.Channel.GetGuestLedgerReportData(pReconID);
        }
        
        public bool UpdateTBBalances(int pReconID, bool pIsMonthEnd, decimal pGL_Opening, decimal pTB_Opening, decimal pHotel_Opening) {
            return base.Channel.UpdateTBBalances(pReconID, pIsMonthEnd, pGL_Opening, pTB_Opening, pHotel_Opening);
        }
        
        public bool UpdateReconBalances(int pReconID, decimal pOpeningBalance, decimal pDebtorLedgerOpening) {
            return base.Channel.UpdateReconBalances(pReconID, pOpeningBalance, pDebtorLedgerOpening);
        }
        
        public bool GetAccountingReconBalances(ref Structs.AccountingReconStruct pAccountingLedger) {
            return base.Channel.GetAccountingReconBalances(ref pAccountingLedger);
        }
        
        public bool IsValidInvoiceDate(System.DateTime pDateTime) {
            return base.Channel.IsValidInvoiceDate(pDateTime);
        }
        
        public bool DeleteReservationDayRates(int pReservationID) {
            return base.Channel.DeleteReservationDayRates(pReservationID);
        }
        
        public bool MustPerformDayEnd() {
            return base.Channel.MustPerformDayEnd();
        }
        
        public JalvaVel.LordaliaWCF.Structs.AccountingExportStruct GetAcountingSummaryData(Enums.ReportAccountingType pType, int pReconID) {
            return base.Channel.GetAcountingSummaryData(pType, pReconID);
        }
        
        public bool AccountingSummarySuppliersExport(System.Collections.Generic.List<Structs.AccountingGRVInvoices> pGRVInvoices, System.Collections.Generic.List<SdhInvoice> pInvoices, System.DateTime pDate) {
            return base.Channel.AccountingSummarySuppliersExport(pGRVInvoices, pInvoices, pDate);
        }
        
        public bool AccountingSummarySalesExport(Enums.ReportAccountingType pAccountingType, int pReconID) {
            return base.Channel.AccountingSummarySalesExport(pAccountingType, pReconID);
        }
        
        public bool AccountingSummarySalesExport1(Structs.AccountingExportStruct pData, int pReconID) {
            return base.Channel.AccountingSummarySalesExport1(pData, pReconID);
        }
        
        public bool CancelDayRateTransactionsForDate(int pReservationID, System.DateTime pForDate, string pReason, int pActiveUserID) {
            return base.Channel.CancelDayRateTransactionsForDate(pReservationID, pForDate, pReason, pActiveUserID);
        }
        
        public bool ConvertToWaitlist(int pReservationID, bool pEntireGroup, int pActiveUserID) {
            return base.Channel.ConvertToWaitlist(pReservationID, pEntireGroup, pActiveUserID);
        }
        
        public System.Data.DataTable GetVerificationTransactionsDataTable(Structs.TransactionsVerifyStruct pTransVerify) {
            return base.Channel.GetVerificationTransactionsDataTable(pTransVerify);
        }
        
        public System.Data.DataTable GetAllReservationsTransactionsDataTable() {
            return base.Channel.GetAllReservationsTransactionsDataTable();
        }
        
        public System.Data.DataTable GetReservationDebtorsByResStatusDataTable(bool pVerifyZeroValueAccom, int pReservationStatusID, int pAccountID, System.DateTime pStartDate, System.DateTime pEndDate) {
            return base.Channel.GetReservationDebtorsByResStatusDataTable(pVerifyZeroValueAccom, pReservationStatusID, pAccountID, pStartDate, pEndDate);
        }
        
        public System.Data.DataTable GetStockTakesDataTable(bool pActive) {
            return base.Channel.GetStockTakesDataTable(pActive);
        }
        
        public bool TransferTransactionToPOS(System.Collections.Generic.List<int> pTransactionIDs, int pPosTabID, int pActiveUserID) {
            return base.Channel.TransferTransactionToPOS(pTransactionIDs, pPosTabID, pActiveUserID);
        }
        
        public System.Collections.Generic.List<Structs.DashboardItem> LoadAllDashboardItems() {
            return base.Channel.LoadAllDashboardItems();
        }
        
        public System.Collections.Generic.List<DashboardAllReservationsStruct> GetAllReservationsDashboardSummary(System.DateTime pStartDate, System.DateTime pEndDate) {
            return base.Channel.GetAllReservationsDashboardSummary(pStartDate, pEndDate);
        }
        
        public System.Collections.Generic.List<DashboardArrivalsDeparturesStruct> GetArrivalDeparturesDashboardSummary(System.DateTime pStartDate, System.DateTime pEndDate) {
            return base.Channel.GetArrivalDeparturesDashboardSummary(pStartDate, pEndDate);
        }
        
        public System.Collections.Generic.List<DashboardReservationsBreakdownModel> GetReservationsBreakdownDashboardData(Enums.ReservationBreakdownType pResType, System.DateTime pStartDate, System.DateTime pEndDate) {
            return base.Channel.GetReservationsBreakdownDashboardData(pResType, pStartDate, pEndDate);
        }
        
        public DashboardIncomeAnalysisModel GetIncomeAnalysisDashboardData(int pDayEndID, System.DateTime pStartDate, System.DateTime pEndDate, bool pIncludeCompTypes) {
            return base.Channel.GetIncomeAnalysisDashboardData(pDayEndID, pStartDate, pEndDate, pIncludeCompTypes);
        }
        
        public System.Collections.Generic.List<DashboardOccupancyAnalysisModel> GetOccupancyAnalysisDashboardData(System.DateTime pStartDate, System.DateTime pEndDate) {
            return base.Channel.GetOccupancyAnalysisDashboardData(pStartDate, pEndDate);
        }
        
        public DashboardRevenueReportModel GetRevenueReportDashboardData(int pProductType, bool pIncludeCommission, System.DateTime pStartDate, System.DateTime pEndDate) {
            return base.Channel.GetRevenueReportDashboardData(pProductType, pIncludeCommission, pStartDate, pEndDate);
        }
        
        public System.Collections.Generic.List<Structs.DashboardItem> GetUserDashboardItemsSetup(int pUserID) {
            return base.Channel.GetUserDashboardItemsSetup(pUserID);
        }
        
        public DashboardManagementAlerts GetDashboardManagementAlerts(System.DateTime pStartDate, System.DateTime pEndDate) {
            return base.Channel.GetDashboardManagementAlerts(pStartDate, pEndDate);
        }
        
        public System.Collections.Generic.List<Structs.UnInvoicedCheckedOutReservations> GetUnInvoicedCheckedOutResers(System.DateTime pStartDate, bool pInclActiveOut, bool pInclInHouse) {
            return base.Channel.GetUnInvoicedCheckedOutResers(pStartDate, pInclActiveOut, pInclInHouse);
        }
        
        public System.Data.DataTable GetActiveOutReservationsDataTable(System.DateTime pStartDate, System.DateTime pEndDate) {
            return base.Channel.GetActiveOutReservationsDataTable(pStartDate, pEndDate);
        }
        
        public System.Collections.Generic.List<SdlNote> GetOutOfDateNotes(System.DateTime pDate) {
            return base.Channel.GetOutOfDateNotes(pDate);
        }
        
        public System.Collections.Generic.List<SdlUser> GetSuperUsers() {
            return base.Channel.GetSuperUsers();
        }
        
        public System.Collections.Generic.List<SdhRateName> GetExpiryRates(System.DateTime pDate) {
            return base.Channel.GetExpiryRates(pDate);
        }
        
        public System.Data.DataTable GetIncompleteStockTakesDataTable(System.DateTime pDate) {
            return base.Channel.GetIncompleteStockTakesDataTable(pDate);
        }
        
        public System.Collections.Generic.List<DashboardProductNoCostPriceModel> GetProductsNoCostPrice(System.DateTime pDate) {
            return base.Channel.GetProductsNoCostPrice(pDate);
        }
        
        public System.Collections.Generic.List<Structs.POSRemoteResInHouseGuests> GetPosRemoteInHouseReservations() {
            return base.Channel.GetPosRemoteInHouseReservations();
        }
        
        public System.Collections.Generic.List<Structs.ReservationProductDetails> GetReservationsUnProcessedProducts(int pResID, int pAccID, int pContactID) {
            return base.Channel.GetReservationsUnProcessedProducts(pResID, pAccID, pContactID);
        }
        
        public System.Collections.Generic.List<Structs.POSRemoteResAccount> GetPosRemoteAccounts() {
            return base.Channel.GetPosRemoteAccounts();
        }
        
        public bool PostPosTabToRemoteServer(SdhPosTab pPosTab, int pResID, string pAccNumber, ref string pErrMessage, System.Collections.Generic.Dictionary<int, int> pSwappedTransactions) {
            return base.Channel.PostPosTabToRemoteServer(pPosTab, pResID, pAccNumber, ref pErrMessage, pSwappedTransactions);
        }
        
        public bool PosRemoteServerCanBeUsed() {
            return base.Channel.PosRemoteServerCanBeUsed();
        }
        
        public System.Collections.Generic.List<SdlCashDenominations> LoadAllCashDemoninations(bool pIncludeInActive) {
            return base.Channel.LoadAllCashDemoninations(pIncludeInActive);
        }
        
        public SdlCashDenominations LoadCashDemonination(int pCashDenominationID) {
            return base.Channel.LoadCashDemonination(pCashDenominationID);
        }
        
        public bool SaveCashDemonination(ref SdlCashDenominations pCashDemonination, int pActiveUser) {
            return base.Channel.SaveCashDemonination(ref pCashDemonination, pActiveUser);
        }
        
        public SdlModifierRules LoadModifierRule(int pActiveRuleID) {
            return base.Channel.LoadModifierRule(pActiveRuleID);
        }
        
        public System.Collections.Generic.List<SdlModifierRules> LoadModifierRules() {
            return base.Channel.LoadModifierRules();
        }
        
        public System.Collections.Generic.List<SdlModifierRules> LoadAllModifierRules(bool pInclInActive) {
            return base.Channel.LoadAllModifierRules(pInclInActive);
        }
        
        public System.Collections.Generic.List<SdlModifierRules> LoadAllModifierRulesWeb(bool pInclInActive) {
            return base.Channel.LoadAllModifierRulesWeb(pInclInActive);
        }
        
        public System.Collections.Generic.List<SdlModifierRules> LoadProductModifierRules(int pProductID, bool pInclInActive) {
            return base.Channel.LoadProductModifierRules(pProductID, pInclInActive);
        }
        
        public bool SaveModifierRule(ref SdlModifierRules pModifierRule, int pActiveUser) {
            return base.Channel.SaveModifierRule(ref pModifierRule, pActiveUser);
        }
        
        public SdlPOSRateRules LoadPOSRateRule(int pActiveRuleID) {
            return base.Channel.LoadPOSRateRule(pActiveRuleID);
        }
        
        public System.Collections.Generic.List<SdlPOSRateRules> LoadPOSRateRules() {
            return base.Channel.LoadPOSRateRules();
        }
        
        public System.Collections.Generic.List<SdlPOSRateRules> LoadPOSRateRules1(int pProductID, bool pIsCatogary, bool pInclInActive, string pTerminalNo) {
            return base.Channel.LoadPOSRateRules1(pProductID, pIsCatogary, pInclInActive, pTerminalNo);
        }
        
        public System.Collections.Generic.List<SdlPOSRateRules> LoadAllPOSRateRules(bool pInclInActive, string pTerminalNo) {
            return base.Channel.LoadAllPOSRateRules(pInclInActive, pTerminalNo);
        }
        
        public System.Collections.Generic.List<SdlPOSRateRules> LoadAllPOSRateRulesWeb(bool pInclInActive, string pTerminalNo) {
            return base.Channel.LoadAllPOSRateRulesWeb(pInclInActive, pTerminalNo);
        }
        
        public bool SavePOSRateRule(ref SdlPOSRateRules pPOSRateRule, int pActiveUser) {
            return base.Channel.SavePOSRateRule(ref pPOSRateRule, pActiveUser);
        }
        
        public AutoCancelReservations LoadAutoCancelReservationsData() {
            return base.Channel.LoadAutoCancelReservationsData();
        }
        
        public bool SaveAutoCancelReservationsData(AutoCancelReservations pAutoCancelReservationData) {
            return base.Channel.SaveAutoCancelReservationsData(pAutoCancelReservationData);
        }
        
        public void AutoCancelReservations() {
            base.Channel.AutoCancelReservations();
        }
        
        public SdhHTMLDoc LoadHTMLDocWithVariables(int pHTMLDocID, int pReservationID, int pContactID, int pAccountID, int pInvoiceID, int pActiveUserID, Enums.HTMLDocType pHTMLDocType, Enums.InvoiceType pInvoiceType, bool pUseGroupPax, bool pEmail, Enums.Environment pEnvironment) {
            return base.Channel.LoadHTMLDocWithVariables(pHTMLDocID, pReservationID, pContactID, pAccountID, pInvoiceID, pActiveUserID, pHTMLDocType, pInvoiceType, pUseGroupPax, pEmail, pEnvironment);
        }
        
        public bool SendEmail(Structs.Email pEmail) {
            return base.Channel.SendEmail(pEmail);
        }
        
        public System.Collections.Generic.List<Structs.DeliveryContact> PosDeliveryPersonSearch(Structs.ContactSearchCriteria pCriteria) {
            return base.Channel.PosDeliveryPersonSearch(pCriteria);
        }
        
        public System.Collections.Generic.List<PosDelivery> LoadPosDeliveries(int pContactID, int pCount) {
            return base.Channel.LoadPosDeliveries(pContactID, pCount);
        }
        
        public PosDelivery LoadPosDelivery(int pPosTabID) {
            return base.Channel.LoadPosDelivery(pPosTabID);
        }
        
        public PosDelivery LoadPosDelivery1(int pDeliveryID) {
            return base.Channel.LoadPosDelivery1(pDeliveryID);
        }
        
        public int SavePosDelivery(PosDelivery pPosDelivery, int pActiveUserID) {
            return base.Channel.SavePosDelivery(pPosDelivery, pActiveUserID);
        }
        
        public string GetCurrencySymbol() {
            return base.Channel.GetCurrencySymbol();
        }
        
        public bool SaveRecipeSalesData(int pTransactionID, int pRecipeID, int pStorageAreaID, decimal pQuantity) {
            return base.Channel.SaveRecipeSalesData(pTransactionID, pRecipeID, pStorageAreaID, pQuantity);
        }
        
        public bool CanExport(out string pMessage, Enums.ReportAccountingType pReportAccountingType, int pExportID) {
            return base.Channel.CanExport(out pMessage, pReportAccountingType, pExportID);
        }
        
        public string GenerateNewInternalOrderNumber() {
            return base.Channel.GenerateNewInternalOrderNumber();
        }
        
        public System.Collections.Generic.List<Structs.RoomRateInfo> GetRoomRateInfo(System.Collections.Generic.List<int> pRateNameIDs) {
            return base.Channel.GetRoomRateInfo(pRateNameIDs);
        }
        
        public System.Collections.Generic.List<SdlGLCode> LoadGLCodes() {
            return base.Channel.LoadGLCodes();
        }
        
        public string GetPayGateURL(Structs.PayGateStruct pPayGateStruct) {
            return base.Channel.GetPayGateURL(pPayGateStruct);
        }
        
        public System.Collections.Generic.List<Structs.ComboStruct> GetZapperCurrencies() {
            return base.Channel.GetZapperCurrencies();
        }
        
        public SdhTransaction GetZapperPayments(long pSiteIDint, int pPosTabID) {
            return base.Channel.GetZapperPayments(pSiteIDint, pPosTabID);
        }
        
        public SdlImage GetZapperQRCode(System.Collections.Generic.List<SdhTransaction> pTrans, decimal pBalDue, long pSiteID) {
            return base.Channel.GetZapperQRCode(pTrans, pBalDue, pSiteID);
        }
        
        public void DoAutoMoveTempBookings(int pActiveUserID) {
            base.Channel.DoAutoMoveTempBookings(pActiveUserID);
        }
        
        public System.Collections.Generic.List<Structs.OutstandingBalanceReportData> GetOutstandingBalanceReportData(System.DateTime pStartDate, System.DateTime pEndDate, int pReservationStatusID) {
            return base.Channel.GetOutstandingBalanceReportData(pStartDate, pEndDate, pReservationStatusID);
        }
        
        public bool RetrieveBDCGuestReviews(out string pMessage) {
            return base.Channel.RetrieveBDCGuestReviews(out pMessage);
        }
        
        public bool RetrieveBDCGRPropertyScores(out string pMessage) {
            return base.Channel.RetrieveBDCGRPropertyScores(out pMessage);
        }
        
        public bool ReplyToBDCReview(out string pMessage, Structs.Survey pSurvey, int pActiveUserID) {
            return base.Channel.ReplyToBDCReview(out pMessage, pSurvey, pActiveUserID);
        }
        
        public bool CloseStock(int pActiveUserID) {
            return base.Channel.CloseStock(pActiveUserID);
        }
        
        public System.Collections.Generic.List<StockCloseStockCloseListItem> GetClosingStockList() {
            return base.Channel.GetClosingStockList();
        }
        
        public System.Collections.Generic.List<StockCloseDetailsStockCloseByStorageAreaStruct> GetStockCloseReportData(int pClosingStockListID, int pStorageAreaID, int pProductID) {
            return base.Channel.GetStockCloseReportData(pClosingStockListID, pStorageAreaID, pProductID);
        }
        
        public bool CreditLimitExceeded(int pAccID, decimal pTotal) {
            return base.Channel.CreditLimitExceeded(pAccID, pTotal);
        }
        
        public bool PosPrintCreditLimit(int pAccID, int pPOSTerminalID, int pActiveUserID) {
            return base.Channel.PosPrintCreditLimit(pAccID, pPOSTerminalID, pActiveUserID);
        }
        
        public bool CheckCCReported(string pWebresNumber) {
            return base.Channel.CheckCCReported(pWebresNumber);
        }
        
        public bool CanReportToBookingCom(SdhReservation pRes, Enums.BookingComReportType pReportType, System.DateTime pOriginalDateDepart) {
            return base.Channel.CanReportToBookingCom(pRes, pReportType, pOriginalDateDepart);
        }
        
        public bool ReportToBookingCom(SdhReservation pRes, Enums.BookingComReportType pReportType, bool pWaiveNoShowFees) {
            return base.Channel.ReportToBookingCom(pRes, pReportType, pWaiveNoShowFees);
        }
        
        public bool ReportToBookingCom1(int pResID, Enums.BookingComReportType pReportType, bool pWaiveNoShowFees) {
            return base.Channel.ReportToBookingCom1(pResID, pReportType, pWaiveNoShowFees);
        }
        
        public System.Collections.Generic.List<SdhPosTab> LoadPosTabs(bool pShowDeletedTables, bool pCreatedOn, System.DateTime pStartDate, System.DateTime pEndDate, int pActiveUserID) {
            return base.Channel.LoadPosTabs(pShowDeletedTables, pCreatedOn, pStartDate, pEndDate, pActiveUserID);
        }
        
        public Structs.MessagesResponseStruct RefundBPayPayment(int pTranID, decimal pAmount) {
            return base.Channel.RefundBPayPayment(pTranID, pAmount);
        }
        
        public System.Collections.Generic.List<Structs.StockPlannerProduct> LoadStockPlannerProducts(string pTerminalNo) {
            return base.Channel.LoadStockPlannerProducts(pTerminalNo);
        }
        
        public Structs.ChannelsStruct PullBookingComHotel(out string pMessage, int pVenueID, int ChannelPropertyID, string pHotelCode) {
            return base.Channel.PullBookingComHotel(out pMessage, pVenueID, ChannelPropertyID, pHotelCode);
        }
        
        public Structs.VenueChannelInfos GetVenueChannelInfos(int pVenueID) {
            return base.Channel.GetVenueChannelInfos(pVenueID);
        }
        
        public System.Collections.Generic.List<WebProduct> GetWebProducts(int pVenueID, int pChannelID) {
            return base.Channel.GetWebProducts(pVenueID, pChannelID);
        }
        
        public System.Collections.Generic.List<Structs.LordaliaSpecial> GetAllSpecials(int pVenueID) {
            return base.Channel.GetAllSpecials(pVenueID);
        }
        
        public System.Collections.Generic.List<SdlChannelVenueSpecial> GetWebSpecials(int pVenueID) {
            return base.Channel.GetWebSpecials(pVenueID);
        }
        
        public System.Collections.Generic.List<WebRoomType.RoomTypeFacility> GetAllRoomTypeFacilities() {
            return base.Channel.GetAllRoomTypeFacilities();
        }
        
        public System.Collections.Generic.List<WebRoomType.PolicySetup> GetPolicySetups(int pVenueID, int pChannelPropertyID) {
            return base.Channel.GetPolicySetups(pVenueID, pChannelPropertyID);
        }
        
        public System.Collections.Generic.List<BDCPromotion> GetBDCPromotions(int pVenueID, int pChannelPropertyID) {
            return base.Channel.GetBDCPromotions(pVenueID, pChannelPropertyID);
        }
        
        public bool UploadBDCPromotions(out string pMessage, System.Collections.Generic.List<BDCPromotion> pBDCPromotions) {
            return base.Channel.UploadBDCPromotions(out pMessage, pBDCPromotions);
        }
        
        public System.Collections.Generic.List<BDCOpportunity> GetBDCOpportunities(int pVenueID, int pChannelPropertyID) {
            return base.Channel.GetBDCOpportunities(pVenueID, pChannelPropertyID);
        }
        
        public bool UploadOpportunity(out string pMessage, BDCOpportunity pBDCOpportunity) {
            return base.Channel.UploadOpportunity(out pMessage, pBDCOpportunity);
        }
        
        public bool GetBookingComCAPIAuthorised(int pVenueID, int pChannelPropertyID) {
            return base.Channel.GetBookingComCAPIAuthorised(pVenueID, pChannelPropertyID);
        }
        
        public string GetHotelCode(int pChannelPropertyID) {
            return base.Channel.GetHotelCode(pChannelPropertyID);
        }
        
        public bool UploadBookingComRoomTypeInfo(out string pMessage, ChannelProperty pChannelProperty, int pInterfaceUserID) {
            return base.Channel.UploadBookingComRoomTypeInfo(out pMessage, pChannelProperty, pInterfaceUserID);
        }
        
        public bool UploadBookingComRateInfo(out string pMessage, int pChannelPropertyID) {
            return base.Channel.UploadBookingComRateInfo(out pMessage, pChannelPropertyID);
        }
        
        public bool CheckBookingComVenueStatus(out string pMessage, int pChannelPropertyID, string pCheckType) {
            return base.Channel.CheckBookingComVenueStatus(out pMessage, pChannelPropertyID, pCheckType);
        }
        
        public System.Collections.Generic.List<WebRoomType> GetWebRoomTypes(int pVenueID) {
            return base.Channel.GetWebRoomTypes(pVenueID);
        }
        
        public bool UploadPolicySetups(out string pMessage, System.Collections.Generic.List<WebRoomType.PolicySetup> pPolicies, bool pToBookingCom, int pVenueID, int pChannelPropertyID) {
            return base.Channel.UploadPolicySetups(out pMessage, pPolicies, pToBookingCom, pVenueID, pChannelPropertyID);
        }
        
        public bool UploadBookingComVenueInfo(ref ChannelProperty pChannelProperty, out string pMessage, string pGeneralFirstname, string pGeneralLastname, System.Collections.Generic.List<string> pPaymentTypes, int pActiveUserID) {
            return base.Channel.UploadBookingComVenueInfo(ref pChannelProperty, out pMessage, pGeneralFirstname, pGeneralLastname, pPaymentTypes, pActiveUserID);
        }
        
        public bool UploadGalleryImages(System.Collections.Generic.List<SdlImage> pImages, int pVenueID, int pChannelPropertyID) {
            return base.Channel.UploadGalleryImages(pImages, pVenueID, pChannelPropertyID);
        }
        
        public bool UploadGalleryImage(SdlImage pImage, int pVenueID, int pChannelPropertyID) {
            return base.Channel.UploadGalleryImage(pImage, pVenueID, pChannelPropertyID);
        }
        
        public bool DeleteGalleryImages1(int pVenueID, int pChannelPropertyID) {
            return base.Channel.DeleteGalleryImages1(pVenueID, pChannelPropertyID);
        }
        
        public bool UploadRoomTypeInfo(out string pMessage, WebRoomType pWebRoomType, Structs.RoomTypeImageStruct pImages) {
            return base.Channel.UploadRoomTypeInfo(out pMessage, pWebRoomType, pImages);
        }
        
        public Structs.ResponseStruct UploadVenueChannelRates(System.Collections.Generic.List<Structs.RatesSetup> pRatesSetup, ChannelProperty pChannelProperty, int pActiveUserID) {
            return base.Channel.UploadVenueChannelRates(pRatesSetup, pChannelProperty, pActiveUserID);
        }
        
        public bool RemoveRoomTypeFromProperty(out string pMessage, int pChannelPropertyID, int pProductTypeID) {
            return base.Channel.RemoveRoomTypeFromProperty(out pMessage, pChannelPropertyID, pProductTypeID);
        }
        
        public bool RemoveChannelProperty(int pChannelPropertyID, int pVenueID, string pPropertyName, int pActiveUserID) {
            return base.Channel.RemoveChannelProperty(pChannelPropertyID, pVenueID, pPropertyName, pActiveUserID);
        }
        
        public bool UpdatePropertyHotelcode(int pChannelPropertyID, int pVenueID, string pPropertyName, string pOldHotelCode, string pHotelCode, int pActiveUserID) {
            return base.Channel.UpdatePropertyHotelcode(pChannelPropertyID, pVenueID, pPropertyName, pOldHotelCode, pHotelCode, pActiveUserID);
        }
        
        public bool SaveChannelPropertyInfo(out string pMessage, out int pChannelPropertyID, ChannelProperty pChannelProperty) {
            return base.Channel.SaveChannelPropertyInfo(out pMessage, out pChannelPropertyID, pChannelProperty);
        }
        
        public bool UploadVenueChannels(out string pMessage, System.Collections.Generic.List<Structs.VenueChannelInfo> pVenueChannels) {
            return base.Channel.UploadVenueChannels(out pMessage, pVenueChannels);
        }
        
        public bool StorageAreaHasStock(int pStorageAreaID) {
            return base.Channel.StorageAreaHasStock(pStorageAreaID);
        }
        
        public Structs.GOSWebLinkData GetGOSWebLinkData(int pResID, int pContactID, bool pIsRegForm) {
            return base.Channel.GetGOSWebLinkData(pResID, pContactID, pIsRegForm);
        }
        
        public bool SaveStockLoss(int pOriginalTransactionID, int pProductID, int pStorageAreaID, int pSalesDepartmentID, int pPosTabID, decimal pQuantity, string pReason) {
            return base.Channel.SaveStockLoss(pOriginalTransactionID, pProductID, pStorageAreaID, pSalesDepartmentID, pPosTabID, pQuantity, pReason);
        }
        
        public bool SaveStockLossWeb(int originalTransactionId, int productId, int storageAreaId, int salesDepartmentId, int posTabId, decimal quantity, string reason) {
            return base.Channel.SaveStockLossWeb(originalTransactionId, productId, storageAreaId, salesDepartmentId, posTabId, quantity, reason);
        }
        
        public void ResetProductCache() {
            base.Channel.ResetProductCache();
        }
        
        public System.Version GetServerVersion() {
            return base.Channel.GetServerVersion();
        }
        
        public void GetOptions() {
            base.Channel.GetOptions();
        }
        
        public void GetOptions1(string id) {
            base.Channel.GetOptions1(id);
        }
        
        public void GetUpgradeInfo(ref string pFileName, out byte[] pFileData) {
            base.Channel.GetUpgradeInfo(ref pFileName, out pFileData);
        }
        
        public bool RemoveMonthRate(int pProductID, int pProductTypeID, int pRateNameID) {
            return base.Channel.RemoveMonthRate(pProductID, pProductTypeID, pRateNameID);
        }
        
        public void UpdateProductMonthRate(int pProductID, int pProductTypeID, int pRateNameID, int pMonths, decimal pPrice) {
            base.Channel.UpdateProductMonthRate(pProductID, pProductTypeID, pRateNameID, pMonths, pPrice);
        }
        
        public bool AddProductToStockList(int pScheduleID, int pActiveUserID, int pProductID) {
            return base.Channel.AddProductToStockList(pScheduleID, pActiveUserID, pProductID);
        }
        
        public bool RemoveProductFromStockList(int pScheduleID, int pProductID) {
            return base.Channel.RemoveProductFromStockList(pScheduleID, pProductID);
        }
        
        public void UpdateRecipeCost(int pRecipeID, decimal pCost) {
            base.Channel.UpdateRecipeCost(pRecipeID, pCost);
        }
        
        public System.Collections.Generic.List<int> GetStockTakeScheduleIDs(System.DateTime pStartDate, System.DateTime pEndDate) {
            return base.Channel.GetStockTakeScheduleIDs(pStartDate, pEndDate);
        }
        
        public System.DateTime GetLastClosedAccountingDate() {
            return base.Channel.GetLastClosedAccountingDate();
        }
        
        public System.DateTime GetClosedAccountingDate(int pExportID) {
            return base.Channel.GetClosedAccountingDate(pExportID);
        }
        
        public bool SaveStockTransferInfo(Structs.StockTransferInfo pStockTranferInfo) {
            return base.Channel.SaveStockTransferInfo(pStockTranferInfo);
        }
        
        public bool InvoiceAllHistoryTransactions(System.DateTime pInvDate, int pActiveUserID) {
            return base.Channel.InvoiceAllHistoryTransactions(pInvDate, pActiveUserID);
        }
        
        public bool InvoiceAllHistoryCancellationFees(System.DateTime pInvDate, int pActiveUserID) {
            return base.Channel.InvoiceAllHistoryCancellationFees(pInvDate, pActiveUserID);
        }
        
        public void ClearMBO() {
            base.Channel.ClearMBO();
        }
        
        public void ClearLastAccountingExport() {
            base.Channel.ClearLastAccountingExport();
        }
        
        public void LoadInvoiceDetailsForGuestOrAcc(int pResID, int pID, bool pIsAccount, ref System.Collections.Generic.List<Structs.InvoiceDetailsStruct> pInvDetailsList, bool pOnlyAllocated, bool pGroup) {
            base.Channel.LoadInvoiceDetailsForGuestOrAcc(pResID, pID, pIsAccount, ref pInvDetailsList, pOnlyAllocated, pGroup);
        }
        
        public bool IsAccommodationChargeInvoiced(int pResID) {
            return base.Channel.IsAccommodationChargeInvoiced(pResID);
        }
        
        public bool SaveRecipe(Structs.RecipeStruct pRecipe) {
            return base.Channel.SaveRecipe(pRecipe);
        }
        
        public System.Collections.Generic.List<SdhHTMLDoc> LoadHTMLDocs(bool pIsActive) {
            return base.Channel.LoadHTMLDocs(pIsActive);
        }
        
        public SdhHTMLDoc LoadHTMLDoc(int pHTMLDocID) {
            return base.Channel.LoadHTMLDoc(pHTMLDocID);
        }
        
        public bool SaveHTMLDoc(ref SdhHTMLDoc pHTMLDoc) {
            return base.Channel.SaveHTMLDoc(ref pHTMLDoc);
        }
        
        public decimal GetProductCurrentCostPrice(SdhProduct pProduct, decimal pQty, int pStorageArea) {
            return base.Channel.GetProductCurrentCostPrice(pProduct, pQty, pStorageArea);
        }
        
        public void UpdateGoodsOnHandForPosOrders() {
            base.Channel.UpdateGoodsOnHandForPosOrders();
        }
        
        public bool PosPrintOrders(out bool printError, out bool combinedPrinterNotFound, Structs.POSPrintDetails printDetails) {
            return base.Channel.PosPrintOrders(out printError, out combinedPrinterNotFound, printDetails);
        }
        
        public System.Collections.Generic.List<object> PosPrintOrdersWeb(string printDetails) {
            return base.Channel.PosPrintOrdersWeb(printDetails);
        }
        
        public bool PosPrintPayOut(SdhTransaction pTran, SdhTerminal pPosTerminal, string pUserName) {
            return base.Channel.PosPrintPayOut(pTran, pPosTerminal, pUserName);
        }
    }
}
