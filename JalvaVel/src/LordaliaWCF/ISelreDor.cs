// Client contract of the SelreDor WCF data service.
// The server contract (SelreDor, ISelreDor) must carry the same name and namespace so that
// client and server meet on the wire:
//     [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
// Actions are the defaults, "http://tempuri.org/ISelreDor/<Operation>"; an overload on the server
// is named with [OperationContract(Name = "<Operation>1")] as the client methods below show.
// The App.config endpoint names contract="LordaliaWCF.ISelreDor".
namespace JalvaVel.LordaliaWCF {
    using System;
    using System.Collections.Generic;
    using System.Data;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Name="ISelreDor", Namespace="http://tempuri.org/", ConfigurationName="LordaliaWCF.ISelreDor")]
    public partial interface ISelreDor {
        
        [System.ServiceModel.OperationContractAttribute()]
        Structs.AccountingReconStruct GetDebtorLedgerReportData(int pReconID);
        
        [System.ServiceModel.OperationContractAttribute()]
        Structs.AccountingReconStruct GetDepositLedgerReportData(int pReconID);
        
        [System.ServiceModel.OperationContractAttribute()]
        Structs.AccountingReconStruct GetGuestLedgerReportData(int pReconID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UpdateTBBalances(int pReconID, bool pIsMonthEnd, decimal pGL_Opening, decimal pTB_Opening, decimal pHotel_Opening);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UpdateReconBalances(int pReconID, decimal pOpeningBalance, decimal pDebtorLedgerOpening);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool GetAccountingReconBalances(ref Structs.AccountingReconStruct pAccountingLedger);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool IsValidInvoiceDate(System.DateTime pDateTime);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool DeleteReservationDayRates(int pReservationID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool MustPerformDayEnd();
        
        [System.ServiceModel.OperationContractAttribute()]
        JalvaVel.LordaliaWCF.Structs.AccountingExportStruct GetAcountingSummaryData(Enums.ReportAccountingType pType, int pReconID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool AccountingSummarySuppliersExport(System.Collections.Generic.List<Structs.AccountingGRVInvoices> pGRVInvoices, System.Collections.Generic.List<SdhInvoice> pInvoices, System.DateTime pDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool AccountingSummarySalesExport(Enums.ReportAccountingType pAccountingType, int pReconID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool AccountingSummarySalesExport1(Structs.AccountingExportStruct pData, int pReconID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CancelDayRateTransactionsForDate(int pReservationID, System.DateTime pForDate, string pReason, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool ConvertToWaitlist(int pReservationID, bool pEntireGroup, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable GetVerificationTransactionsDataTable(Structs.TransactionsVerifyStruct pTransVerify);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable GetAllReservationsTransactionsDataTable();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable GetReservationDebtorsByResStatusDataTable(bool pVerifyZeroValueAccom, int pReservationStatusID, int pAccountID, System.DateTime pStartDate, System.DateTime pEndDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable GetStockTakesDataTable(bool pActive);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool TransferTransactionToPOS(System.Collections.Generic.List<int> pTransactionIDs, int pPosTabID, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.DashboardItem> LoadAllDashboardItems();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<DashboardAllReservationsStruct> GetAllReservationsDashboardSummary(System.DateTime pStartDate, System.DateTime pEndDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<DashboardArrivalsDeparturesStruct> GetArrivalDeparturesDashboardSummary(System.DateTime pStartDate, System.DateTime pEndDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<DashboardReservationsBreakdownModel> GetReservationsBreakdownDashboardData(Enums.ReservationBreakdownType pResType, System.DateTime pStartDate, System.DateTime pEndDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        DashboardIncomeAnalysisModel GetIncomeAnalysisDashboardData(int pDayEndID, System.DateTime pStartDate, System.DateTime pEndDate, bool pIncludeCompTypes);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<DashboardOccupancyAnalysisModel> GetOccupancyAnalysisDashboardData(System.DateTime pStartDate, System.DateTime pEndDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        DashboardRevenueReportModel GetRevenueReportDashboardData(int pProductType, bool pIncludeCommission, System.DateTime pStartDate, System.DateTime pEndDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.DashboardItem> GetUserDashboardItemsSetup(int pUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        DashboardManagementAlerts GetDashboardManagementAlerts(System.DateTime pStartDate, System.DateTime pEndDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.UnInvoicedCheckedOutReservations> GetUnInvoicedCheckedOutResers(System.DateTime pStartDate, bool pInclActiveOut, bool pInclInHouse);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable GetActiveOutReservationsDataTable(System.DateTime pStartDate, System.DateTime pEndDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlNote> GetOutOfDateNotes(System.DateTime pDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlUser> GetSuperUsers();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhRateName> GetExpiryRates(System.DateTime pDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable GetIncompleteStockTakesDataTable(System.DateTime pDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<DashboardProductNoCostPriceModel> GetProductsNoCostPrice(System.DateTime pDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.POSRemoteResInHouseGuests> GetPosRemoteInHouseReservations();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.ReservationProductDetails> GetReservationsUnProcessedProducts(int pResID, int pAccID, int pContactID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.POSRemoteResAccount> GetPosRemoteAccounts();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool PostPosTabToRemoteServer(SdhPosTab pPosTab, int pResID, string pAccNumber, ref string pErrMessage, System.Collections.Generic.Dictionary<int, int> pSwappedTransactions);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool PosRemoteServerCanBeUsed();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlCashDenominations> LoadAllCashDemoninations(bool pIncludeInActive);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlCashDenominations LoadCashDemonination(int pCashDenominationID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveCashDemonination(ref SdlCashDenominations pCashDemonination, int pActiveUser);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlModifierRules LoadModifierRule(int pActiveRuleID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlModifierRules> LoadModifierRules();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlModifierRules> LoadAllModifierRules(bool pInclInActive);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlModifierRules> LoadAllModifierRulesWeb(bool pInclInActive);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlModifierRules> LoadProductModifierRules(int pProductID, bool pInclInActive);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveModifierRule(ref SdlModifierRules pModifierRule, int pActiveUser);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlPOSRateRules LoadPOSRateRule(int pActiveRuleID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlPOSRateRules> LoadPOSRateRules();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlPOSRateRules> LoadPOSRateRules1(int pProductID, bool pIsCatogary, bool pInclInActive, string pTerminalNo);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlPOSRateRules> LoadAllPOSRateRules(bool pInclInActive, string pTerminalNo);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlPOSRateRules> LoadAllPOSRateRulesWeb(bool pInclInActive, string pTerminalNo);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SavePOSRateRule(ref SdlPOSRateRules pPOSRateRule, int pActiveUser);
        
        [System.ServiceModel.OperationContractAttribute()]
        AutoCancelReservations LoadAutoCancelReservationsData();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveAutoCancelReservationsData(AutoCancelReservations pAutoCancelReservationData);
        
        [System.ServiceModel.OperationContractAttribute()]
        void AutoCancelReservations();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhHTMLDoc LoadHTMLDocWithVariables(int pHTMLDocID, int pReservationID, int pContactID, int pAccountID, int pInvoiceID, int pActiveUserID, Enums.HTMLDocType pHTMLDocType, Enums.InvoiceType pInvoiceType, bool pUseGroupPax, bool pEmail, Enums.Environment pEnvironment);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SendEmail(Structs.Email pEmail);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.DeliveryContact> PosDeliveryPersonSearch(Structs.ContactSearchCriteria pCriteria);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<PosDelivery> LoadPosDeliveries(int pContactID, int pCount);
        
        [System.ServiceModel.OperationContractAttribute()]
        PosDelivery LoadPosDelivery(int pPosTabID);
        
        [System.ServiceModel.OperationContractAttribute()]
        PosDelivery LoadPosDelivery1(int pDeliveryID);
        
        [System.ServiceModel.OperationContractAttribute()]
        int SavePosDelivery(PosDelivery pPosDelivery, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetCurrencySymbol();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveRecipeSalesData(int pTransactionID, int pRecipeID, int pStorageAreaID, decimal pQuantity);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CanExport(out string pMessage, Enums.ReportAccountingType pReportAccountingType, int pExportID);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GenerateNewInternalOrderNumber();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.RoomRateInfo> GetRoomRateInfo(System.Collections.Generic.List<int> pRateNameIDs);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlGLCode> LoadGLCodes();
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetPayGateURL(Structs.PayGateStruct pPayGateStruct);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.ComboStruct> GetZapperCurrencies();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhTransaction GetZapperPayments(long pSiteIDint, int pPosTabID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlImage GetZapperQRCode(System.Collections.Generic.List<SdhTransaction> pTrans, decimal pBalDue, long pSiteID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void DoAutoMoveTempBookings(int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.OutstandingBalanceReportData> GetOutstandingBalanceReportData(System.DateTime pStartDate, System.DateTime pEndDate, int pReservationStatusID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool RetrieveBDCGuestReviews(out string pMessage);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool RetrieveBDCGRPropertyScores(out string pMessage);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool ReplyToBDCReview(out string pMessage, Structs.Survey pSurvey, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CloseStock(int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<StockCloseStockCloseListItem> GetClosingStockList();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<StockCloseDetailsStockCloseByStorageAreaStruct> GetStockCloseReportData(int pClosingStockListID, int pStorageAreaID, int pProductID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CreditLimitExceeded(int pAccID, decimal pTotal);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool PosPrintCreditLimit(int pAccID, int pPOSTerminalID, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CheckCCReported(string pWebresNumber);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CanReportToBookingCom(SdhReservation pRes, Enums.BookingComReportType pReportType, System.DateTime pOriginalDateDepart);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool ReportToBookingCom(SdhReservation pRes, Enums.BookingComReportType pReportType, bool pWaiveNoShowFees);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool ReportToBookingCom1(int pResID, Enums.BookingComReportType pReportType, bool pWaiveNoShowFees);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhPosTab> LoadPosTabs(bool pShowDeletedTables, bool pCreatedOn, System.DateTime pStartDate, System.DateTime pEndDate, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        Structs.MessagesResponseStruct RefundBPayPayment(int pTranID, decimal pAmount);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.StockPlannerProduct> LoadStockPlannerProducts(string pTerminalNo);
        
        [System.ServiceModel.OperationContractAttribute()]
        Structs.ChannelsStruct PullBookingComHotel(out string pMessage, int pVenueID, int ChannelPropertyID, string pHotelCode);
        
        [System.ServiceModel.OperationContractAttribute()]
        Structs.VenueChannelInfos GetVenueChannelInfos(int pVenueID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<WebProduct> GetWebProducts(int pVenueID, int pChannelID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.LordaliaSpecial> GetAllSpecials(int pVenueID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlChannelVenueSpecial> GetWebSpecials(int pVenueID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<WebRoomType.RoomTypeFacility> GetAllRoomTypeFacilities();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<WebRoomType.PolicySetup> GetPolicySetups(int pVenueID, int pChannelPropertyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<BDCPromotion> GetBDCPromotions(int pVenueID, int pChannelPropertyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UploadBDCPromotions(out string pMessage, System.Collections.Generic.List<BDCPromotion> pBDCPromotions);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<BDCOpportunity> GetBDCOpportunities(int pVenueID, int pChannelPropertyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UploadOpportunity(out string pMessage, BDCOpportunity pBDCOpportunity);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool GetBookingComCAPIAuthorised(int pVenueID, int pChannelPropertyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetHotelCode(int pChannelPropertyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UploadBookingComRoomTypeInfo(out string pMessage, ChannelProperty pChannelProperty, int pInterfaceUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UploadBookingComRateInfo(out string pMessage, int pChannelPropertyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CheckBookingComVenueStatus(out string pMessage, int pChannelPropertyID, string pCheckType);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<WebRoomType> GetWebRoomTypes(int pVenueID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UploadPolicySetups(out string pMessage, System.Collections.Generic.List<WebRoomType.PolicySetup> pPolicies, bool pToBookingCom, int pVenueID, int pChannelPropertyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UploadBookingComVenueInfo(ref ChannelProperty pChannelProperty, out string pMessage, string pGeneralFirstname, string pGeneralLastname, System.Collections.Generic.List<string> pPaymentTypes, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UploadGalleryImages(System.Collections.Generic.List<SdlImage> pImages, int pVenueID, int pChannelPropertyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UploadGalleryImage(SdlImage pImage, int pVenueID, int pChannelPropertyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool DeleteGalleryImages1(int pVenueID, int pChannelPropertyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UploadRoomTypeInfo(out string pMessage, WebRoomType pWebRoomType, Structs.RoomTypeImageStruct pImages);
        
        [System.ServiceModel.OperationContractAttribute()]
        Structs.ResponseStruct UploadVenueChannelRates(System.Collections.Generic.List<Structs.RatesSetup> pRatesSetup, ChannelProperty pChannelProperty, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool RemoveRoomTypeFromProperty(out string pMessage, int pChannelPropertyID, int pProductTypeID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool RemoveChannelProperty(int pChannelPropertyID, int pVenueID, string pPropertyName, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UpdatePropertyHotelcode(int pChannelPropertyID, int pVenueID, string pPropertyName, string pOldHotelCode, string pHotelCode, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveChannelPropertyInfo(out string pMessage, out int pChannelPropertyID, ChannelProperty pChannelProperty);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UploadVenueChannels(out string pMessage, System.Collections.Generic.List<Structs.VenueChannelInfo> pVenueChannels);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool StorageAreaHasStock(int pStorageAreaID);
        
        [System.ServiceModel.OperationContractAttribute()]
        Structs.GOSWebLinkData GetGOSWebLinkData(int pResID, int pContactID, bool pIsRegForm);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveStockLoss(int pOriginalTransactionID, int pProductID, int pStorageAreaID, int pSalesDepartmentID, int pPosTabID, decimal pQuantity, string pReason);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveStockLossWeb(int originalTransactionId, int productId, int storageAreaId, int salesDepartmentId, int posTabId, decimal quantity, string reason);
        
        [System.ServiceModel.OperationContractAttribute()]
        void ResetProductCache();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Version GetServerVersion();
        
        [System.ServiceModel.OperationContractAttribute()]
        void GetOptions();
        
        [System.ServiceModel.OperationContractAttribute()]
        void GetOptions1(string id);
        
        [System.ServiceModel.OperationContractAttribute()]
        void GetUpgradeInfo(ref string pFileName, out byte[] pFileData);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool RemoveMonthRate(int pProductID, int pProductTypeID, int pRateNameID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void UpdateProductMonthRate(int pProductID, int pProductTypeID, int pRateNameID, int pMonths, decimal pPrice);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool AddProductToStockList(int pScheduleID, int pActiveUserID, int pProductID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool RemoveProductFromStockList(int pScheduleID, int pProductID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void UpdateRecipeCost(int pRecipeID, decimal pCost);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<int> GetStockTakeScheduleIDs(System.DateTime pStartDate, System.DateTime pEndDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.DateTime GetLastClosedAccountingDate();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.DateTime GetClosedAccountingDate(int pExportID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveStockTransferInfo(Structs.StockTransferInfo pStockTranferInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool InvoiceAllHistoryTransactions(System.DateTime pInvDate, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool InvoiceAllHistoryCancellationFees(System.DateTime pInvDate, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void ClearMBO();
        
        [System.ServiceModel.OperationContractAttribute()]
        void ClearLastAccountingExport();
        
        [System.ServiceModel.OperationContractAttribute()]
        void LoadInvoiceDetailsForGuestOrAcc(int pResID, int pID, bool pIsAccount, ref System.Collections.Generic.List<Structs.InvoiceDetailsStruct> pInvDetailsList, bool pOnlyAllocated, bool pGroup);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool IsAccommodationChargeInvoiced(int pResID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveRecipe(Structs.RecipeStruct pRecipe);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhHTMLDoc> LoadHTMLDocs(bool pIsActive);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhHTMLDoc LoadHTMLDoc(int pHTMLDocID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveHTMLDoc(ref SdhHTMLDoc pHTMLDoc);
        
        [System.ServiceModel.OperationContractAttribute()]
        decimal GetProductCurrentCostPrice(SdhProduct pProduct, decimal pQty, int pStorageArea);
        
        [System.ServiceModel.OperationContractAttribute()]
        void UpdateGoodsOnHandForPosOrders();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool PosPrintOrders(out bool printError, out bool combinedPrinterNotFound, Structs.POSPrintDetails printDetails);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<object> PosPrintOrdersWeb(string printDetails);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool PosPrintPayOut(SdhTransaction pTran, SdhTerminal pPosTerminal, string pUserName);
        
        // Operations the client files call that SelreDorClient.cs does not forward (SelreDorClient.JalvaVel.cs)
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetDataSet1(string pSQLstr);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetDataSet2(string pSQLstr, System.Collections.Generic.List<Structs.DBParam> pParameters);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetDataSet3(string pSQLstr, string pSharedDBName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetDataSetStoredProcedure1(string pName);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetDataSetStoredProcedure2(string pName, System.Collections.Generic.List<Structs.DBParam> pParameters);
        
        [System.ServiceModel.OperationContractAttribute()]
        int SetDataSet1(string pSQLstr);
        
        [System.ServiceModel.OperationContractAttribute()]
        int SetDataSet2(string pSQLstr, System.Collections.Generic.List<Structs.DBParam> pParameters);
        
        [System.ServiceModel.OperationContractAttribute()]
        int SetDataSet3(string pSQLstr, string pSharedDBName);
        
        [System.ServiceModel.OperationContractAttribute()]
        int SetDataSetStoredProcedure1(string pName);
        
        [System.ServiceModel.OperationContractAttribute()]
        int SetDataSetStoredProcedure2(string pName, System.Collections.Generic.List<Structs.DBParam> pParameters);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetSupportEmail();
        
        [System.ServiceModel.OperationContractAttribute()]
        DevicesDeviceExecuteInfo InsertNewDevice(DevicesDeviceInfo pDeviceInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        void DownloadBackupFile(string pBackupName);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetWebBackups(int pVenueID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool ActivateUser(int uID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<int> CountReservationsOnAllProducts(System.DateTime arrive, System.DateTime depart, string startTime, string endTime, int ignoreResID);
        
        [System.ServiceModel.OperationContractAttribute()]
        int CountRows(string pTableName, string pWhereStr);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetAccountName(int pAccountID);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetAccountTableName();
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetContactTableName();
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetContactNameSurname(int pContactID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlVenueInfo GetActiveVenue();
        
        [System.ServiceModel.OperationContractAttribute()]
        Structs.ArrivalDepartureDateStruct GetArrivalDepartureDate(int pProductID, System.DateTime pDate);
        
        [System.ServiceModel.OperationContractAttribute()]
        decimal GetCurrentBalanceInStorageAreaForSmaillerUnit(int pProductID, int pStorageAreaID);
        
        [System.ServiceModel.OperationContractAttribute()]
        decimal GetProductBalanceInAllStorageAreas(int pProductID);
        
        [System.ServiceModel.OperationContractAttribute()]
        decimal GetProductBalanceInStorageArea(int pProductID, int pStorageAreaID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlLookupList GetLookupTitles();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlLookupList GetLookupTitlesActive();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlLookupList GetLookupPOSRevenueIDs();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlLookupList GetLookupCCardTypes();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlLookupList GetLookupRelationshipTypes();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlLookupList GetLookupLanguages();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlLookupList GetLookupBankAccountTypes();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlLookupList GetLookupEthnicities();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlLookupList GetLookupReligions();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlLookupList GetLookupStatuses();
        
        [System.ServiceModel.OperationContractAttribute()]
        int GetReservationStatus(int pResID);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetServerComputerName();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlAccountType> LoadAllAccountTypes();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.AccountsStruct> LoadAllAccounts();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.AppSecurityInfo> LoadAllAppSecurities();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhBudget> LoadAllBudgets();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlContactText1> LoadAllContactText1s();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlContactText2> LoadAllContactText2s();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlContactType> LoadAllContactTypes();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlCountry> LoadAllCountries();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhCurrency> LoadAllCurrencies();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Table> LoadAllDatabaseTables();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlExpenseType> LoadAllExpenseTypes();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<string> LoadAllIssueReasons();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.LevyInfo> LoadAllLevies();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlMarketCategory> LoadAllMarketCategories();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlMealCategory> LoadAllMealCategory();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlPaymentDevices> LoadAllPaymentDevices();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlPaymentType> LoadAllPaymentTypes();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<PredefinedTable> LoadAllPredefinedTables();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhProductStatus> LoadAllProductStatuses();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhProductType> LoadAllProductTypes1();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<ProductVolume> LoadAllProductVolumes();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<ProductWeight> LoadAllProductWeights();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhProduct> LoadAllProducts();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhRateName> LoadAllRateNames();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlReferal> LoadAllReferals1();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlReservationType> LoadAllResTypes();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlReservationReason> LoadAllReservationReasons();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlReservationStatus> LoadAllReservationStatuses();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlReservationTextThree> LoadAllReservationText3s();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SellingOptions> LoadAllSellingOptions();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<StorageArea> LoadAllStorageAreas();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SubCategory> LoadAllSubCategories();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.TaxInfo> LoadAllTaxes();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdhTerminal> LoadAllTerminals();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlUser> LoadAllUsers();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<SdlVenueInfo> LoadAllVenues();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.AutomateEntry> LoadAutomateEntries();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlContact LoadContact(int pContactID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlExpenseType LoadExpenseType();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhInvoiceLayout LoadInvoiceLayout();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhProduct LoadProduct2();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhProductStatus LoadProductStatus();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhProductType LoadProductType();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.RoomStatusStruct> LoadRoomStatuses();
        
        [System.ServiceModel.OperationContractAttribute()]
        SMSMessage LoadSMSMessage();
        
        [System.ServiceModel.OperationContractAttribute()]
        SMSRecipient LoadSMSRecipient();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool MayExecuteApp(int pAppEnumID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool PutTaxes(int pProductTypeID, System.Collections.Generic.List<int> pTaxIDs);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveExpenseType(ref SdlExpenseType pExpenseType);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveProduct(ref SdhProduct pProduct);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveProductType(ref SdhProductType pProductType);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveUser(ref SdlUser pUser);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SendSMS(SMSMessage pMessage, int pActiveUserID, string pName, string pNumber);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool ShareContactDataBase();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Column> TableColumns(string pTableName);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool AddContact(ref SdhReservation pRes, int pContactID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void AddSRSAvailability(int pResID);
        
        [System.ServiceModel.OperationContractAttribute()]
        Enums.AutomateTransConsts AutomateVenueTransactions(SdhReservation pRes);
        
        [System.ServiceModel.OperationContractAttribute()]
        int CRSUserExist(string pUserName, string pLastname);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CancelAllTransactions1(int pResID, bool pIncludeDeposits, string pReason, bool pCancelReservation, int pActiveUserID, bool pUpdateBalances);
        
        [System.ServiceModel.OperationContractAttribute()]
        void ChangeGroupFolio(int pResID, int pGroupFolioID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool ChangeTransactionResposible(int pOldAccountID, int pNewAccountID, SdhReservation pRes, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CheckSQLConnection(string pSharedDBName);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CompleteStockTakeSchedule(int pScheduleID, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        int CountReservationsOnProduct1(System.DateTime arrive, System.DateTime depart, string startTime, string endTime, int pProductID, int ignoreResID);
        
        [System.ServiceModel.OperationContractAttribute()]
        int CountRows1(string pTableName, System.DateTime pDate, string pWhereStr, string pDateParameter);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool DataBaseBackup(out string pBackupFilename, out string pDestDir, int pVenueID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool DeleteCRSTransactions(int pResID, int pUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool DeleteImage(SdlImage pImage);
        
        [System.ServiceModel.OperationContractAttribute()]
        void FixAgentRates();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlContact GetAccountContact(int pAccountID, string pContactName);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool GetCommissionDeducted(int pAccountID, int pRateNameID);
        
        [System.ServiceModel.OperationContractAttribute()]
        double GetCommissionPercentage(int pAccountID, int pRateNameID);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetContactEmail(int pContactID);
        
        [System.ServiceModel.OperationContractAttribute()]
        int GetContactID(int pResID);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetContactTitleNameSurname(int pContactID);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetContactTitleSurname(int pContactID);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetDataSource();
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetDatabaseName();
        
        [System.ServiceModel.OperationContractAttribute()]
        decimal GetGRVProductBalanceInAllStorageAreas(int pProductID, string pOrderNumber);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Structs.TaxInfo> GetLevyTaxInfos(int pLevyID);
        
        [System.ServiceModel.OperationContractAttribute()]
        decimal GetProductLastPrice(int pProductID);
        
        [System.ServiceModel.OperationContractAttribute()]
        int GetProductTaxID(int pProductID);
        
        [System.ServiceModel.OperationContractAttribute()]
        int GetProductTypeTaxIDNumber(int pProductTypeID);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetResReasonDescription(int pReasonID);
        
        [System.ServiceModel.OperationContractAttribute()]
        int GetResReasonID(string pDescription);
        
        [System.ServiceModel.OperationContractAttribute()]
        decimal GetReservationRateAmount(ref SdhTransactionGenerate pTransactionGenerate, SdhReservation pRes);
        
        [System.ServiceModel.OperationContractAttribute()]
        int GetSQLVersion();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<int> GetSRSReservations();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<int> GetTaxIDs(int productTypeID);
        
        [System.ServiceModel.OperationContractAttribute()]
        int GetnextValueSequence(string pSequenceName);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlContact GuestExists(int pContactID, string pFirstname, string pLastname, string pEmail);
        
        [System.ServiceModel.OperationContractAttribute()]
        void InitialiseTransaction(ref SdhTransaction pTran, Enums.TransactionTypes pTransactionType);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool InsertAccountRates(ref SdhAccountRates pAccount, Structs.AccountRatesInfo pRateInfo);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool IsConferenceReservation(int pResID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool IsPackage1(int pRateNameID, int pCustomRateID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool IsReservationTransactionInvoiced(SdhReservation pRes);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlAccount LoadAccount(int pAccountID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhAccountRates LoadAllAccountRates(int pAccountID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void LoadCache();
        
        [System.ServiceModel.OperationContractAttribute()]
        ConfTransactionLayout LoadConfTransactionLayout(Enums.TransactionViewConsts pView, SdhReservation pRes, System.Collections.Generic.List<SdhTransaction> pTrans, Enums.HTMLDocType pHTMLDocType, bool pDoSort);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlConferenceTypes LoadConferenceTypes();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlContactText1 LoadContactText1();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlContactText2 LoadContactText2();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhCustomRate LoadCustomRates(int pCustomRateID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlGLCode LoadGLCode1();
        
        [System.ServiceModel.OperationContractAttribute()]
        GoodsReceivedHeader LoadGoodsReceivedHeader();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlImage LoadImage(int pImageID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhInvoice LoadInvoice();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool LoadInvoice1(ref SdhInvoice pInvoice, int pInvID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlMarketCategory LoadMarketCategory();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool LoadMonthRates(ref SdhMonthRates pMonthRates, int pRateNameID, int pMonth, int pYear);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlNote LoadNote(int pNoteID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlReferal LoadReferal();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhReservation LoadReservation();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhReservation LoadReservation1(int pResID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlReservationTextThree LoadReservationText3();
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhTransaction LoadTransaction(Enums.TransactionTypes pTransactionType);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool LoadTransaction1(ref SdhTransaction pTran, int pTransactionID);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhTransactionGenerate LoadTransactionGenerate(string pTerminalNo);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdhTransactionLayout LoadTransactionLayout(Enums.TransactionViewConsts pView, SdhReservation pRes, System.Collections.Generic.List<SdhTransaction> pTrans, Enums.HTMLDocType pHTMLDocType, bool pDoSort);
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlUser LoadUser(int pUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool LogOut(int pCurrentUserID, Enums.ShAppTypes pAppType);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool PrintPosCashUp(SdhTerminal pPosTerminal, System.Collections.Generic.List<string> pPosCashupItem);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool ReloadProducts();
        
        [System.ServiceModel.OperationContractAttribute()]
        void RemoveAllReservations();
        
        [System.ServiceModel.OperationContractAttribute()]
        void RemoveReservation(int pResID, int pUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void RemoveSRSAvailability(int pResID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool ReservationExist(SdhReservation pRes, int pUserID, bool pResetToActive, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void ResetCache();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveAccount(ref SdlAccount pAccount, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveAccountRates(ref SdhAccountRates pAccountRates);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveAllGLCodes(ref System.Collections.Generic.List<SdlGLCode> pGLCodes);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveCRSInterface(ref SdhTransaction pTran, int pOriginalReserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveContact(ref SdlContact pContact, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveContactText1(ref SdlContactText1 pContactText1);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveContactText2(ref SdlContactText2 pContactText2);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveCustomRates(ref SdhCustomRate pCustomRate);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveGoodsReceivedDetails(System.Collections.Generic.List<Structs.DetailsStruct> pDetails);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveGoodsReceivedHeader(ref GoodsReceivedHeader pHeader, string pOrderNumber);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveGoodsReturnedDetails(System.Collections.Generic.List<Structs.GoodsReturnDetailsStruct> pDetails, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveImage(ref SdlImage pImage);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveMarketCategory(ref SdlMarketCategory pMarketCategory);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveNewTransaction(ref SdhTransaction pTran, int pAccountID, int pResID, int pProductID, int pPaymentID, bool pIsCashSale, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveReferal(ref SdlReferal pReferal);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveReservation(ref SdhReservation pRes, int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveReservationText3(ref SdlReservationTextThree pReservationText3);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<RateInfo> SetCRSRateDetails(ref SdhReservation pRes);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SetSRSID(int pResID, int pSRSResID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void StartPayBayListeners();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SyncDatabaseInfo();
        
        [System.ServiceModel.OperationContractAttribute()]
        void UpdateBalances(int pReservationID);
        
        [System.ServiceModel.OperationContractAttribute()]
        void UpdateCRSAddress(ref SdlVenueInfo pVenue, string pUrl);
        
        [System.ServiceModel.OperationContractAttribute()]
        void UpdateCRSTimer(ref SdlVenueInfo pVenue, int pTimerSpeed);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UpdateGLMapping(int pActiveUserID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UpdateOrderTotals(string pOrderNumber, double pOrderTotal, double pOrderTaxTotal);
        
        [System.ServiceModel.OperationContractAttribute()]
        decimal UpdateStockOnHand(int pProductID, int pStorageAreaID, decimal pQuantity, bool pCreateVenueTrans, int pActiveUserID, decimal pCostPrice, string pOrderNumber);
        
        [System.ServiceModel.OperationContractAttribute()]
        void UpdateVenueInfoPMS(bool pSurveyInterfaceActive, bool pMajesticActive);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UpdateDBScripts(int pVenueID, string pSharedDBName, ref bool pDoRestart);
    }
}
