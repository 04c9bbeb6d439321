/*
 * Exposes the ISelreDor service operations on SelreDorClient as one-line forwarders: each public
 * method passes its arguments, in the same order, to the same-named method of base.Channel and
 * returns that call's result unchanged, or returns nothing when the operation is void. No state is
 * kept and no call order is enforced here; the methods share only the channel reached through the
 * base class. ref and out parameters are passed straight through, so whatever the channel call
 * leaves in them is what the caller's variables hold afterwards. The cash-up partial's
 * MayExecuteApp(Enums.ShAppTypes) casts its enum to int and arrives at MayExecuteApp(int) in this
 * part of the class.
 */
namespace JalvaVel.LordaliaWCF {
    using System;
    using System.Collections.Generic;
    using System.Data;
    
    // Forwarding of the ISelreDor operations that SelreDorClient.cs does not hold.
    public partial class SelreDorClient {
        
        /// <summary>
        /// First of three query variants that differ only by suffix and arguments: this one sends
        /// the SQL text alone, GetDataSet2 adds a parameter list, and GetDataSet3 adds a shared
        /// database name. The DataSet returned is whatever the channel returns, with no copy, check
        /// or null handling in between, and any exception from the channel call reaches the caller
        /// unchanged.
        /// </summary>
        public System.Data.DataSet GetDataSet1(string pSQLstr) {
            return base.Channel.GetDataSet1(pSQLstr);
        }
        
        /// <summary>
        /// Passes the list of Structs.DBParam values through as given; the wrapper neither inspects
        /// it nor matches it against the SQL text, so an empty or null list reaches the channel
        /// exactly as the caller supplied it.
        /// </summary>
        public System.Data.DataSet GetDataSet2(string pSQLstr, System.Collections.Generic.List<Structs.DBParam> pParameters) {
            return base.Channel.GetDataSet2(pSQLstr, pParameters);
        }
        
        /// <summary>
        /// The extra string names a shared database; the wrapper forwards it untouched, so choosing
        /// between GetDataSet1 and GetDataSet3 is entirely the caller's decision.
        /// </summary>
        public System.Data.DataSet GetDataSet3(string pSQLstr, string pSharedDBName) {
            return base.Channel.GetDataSet3(pSQLstr, pSharedDBName);
        }
        
        /// <summary>
        /// Stored-procedure counterpart of GetDataSet1: only the procedure name is sent.
        /// GetDataSetStoredProcedure2 is the same call with a Structs.DBParam list added.
        /// </summary>
        public System.Data.DataSet GetDataSetStoredProcedure1(string pName) {
            return base.Channel.GetDataSetStoredProcedure1(pName);
        }
        
        /// <summary>
        /// Same shape as GetDataSet2 but the string is a procedure name rather than SQL text; the
        /// parameter list is forwarded without any change.
        /// </summary>
        public System.Data.DataSet GetDataSetStoredProcedure2(string pName, System.Collections.Generic.List<Structs.DBParam> pParameters) {
            return base.Channel.GetDataSetStoredProcedure2(pName, pParameters);
        }
        
        /// <summary>
        /// The Set family mirrors the Get family one for one (1: text only, 2: with parameters, 3:
        /// with a shared database name, StoredProcedure1 and StoredProcedure2 by procedure name)
        /// but returns the channel's int result instead of a DataSet; the wrapper adds no meaning
        /// to that number.
        /// </summary>
        public int SetDataSet1(string pSQLstr) {
            return base.Channel.SetDataSet1(pSQLstr);
        }
        
        /// <summary>
        /// Parameterised form of SetDataSet1; the list is forwarded as is, in the order the caller
        /// built it.
        /// </summary>
        public int SetDataSet2(string pSQLstr, System.Collections.Generic.List<Structs.DBParam> pParameters) {
            return base.Channel.SetDataSet2(pSQLstr, pParameters);
        }
        
        /// <summary>
        /// Targets the named shared database, like GetDataSet3 does for reads; the int result comes
        /// straight from the channel.
        /// </summary>
        public int SetDataSet3(string pSQLstr, string pSharedDBName) {
            return base.Channel.SetDataSet3(pSQLstr, pSharedDBName);
        }
        
        /// <summary>
        /// Runs a stored procedure by name with no parameters and hands back the channel's int
        /// result unchanged.
        /// </summary>
        public int SetDataSetStoredProcedure1(string pName) {
            return base.Channel.SetDataSetStoredProcedure1(pName);
        }
        
        /// <summary>
        /// Stored-procedure write with parameters, the write-side twin of
        /// GetDataSetStoredProcedure2.
        /// </summary>
        public int SetDataSetStoredProcedure2(string pName, System.Collections.Generic.List<Structs.DBParam> pParameters) {
            return base.Channel.SetDataSetStoredProcedure2(pName, pParameters);
        }
        
        public string GetSupportEmail() {
            return base.Channel.GetSupportEmail();
        }
        
        /// <summary>
        /// Takes a DevicesDeviceInfo and returns a DevicesDeviceExecuteInfo from the channel; any
        /// status or identifier the caller needs must be read from that returned object, because
        /// the wrapper reports nothing else.
        /// </summary>
        public DevicesDeviceExecuteInfo InsertNewDevice(DevicesDeviceInfo pDeviceInfo) {
            return base.Channel.InsertNewDevice(pDeviceInfo);
        }
        
        /// <summary>
        /// Void operation: the caller learns of failure only through an exception thrown by the
        /// channel call, because no result value comes back.
        /// </summary>
        public void DownloadBackupFile(string pBackupName) {
            base.Channel.DownloadBackupFile(pBackupName);
        }
        
        /// <summary>
        /// Returns the channel's string for the given venue ID unparsed; any splitting or
        /// interpretation of the text is left to the caller.
        /// </summary>
        public string GetWebBackups(int pVenueID) {
            return base.Channel.GetWebBackups(pVenueID);
        }
        
        public bool ActivateUser(int uID) {
            return base.Channel.ActivateUser(uID);
        }
        
        /// <summary>
        /// Fire-and-forget style logging call: the description, Enums.ActivityCategory value, tag
        /// and user ID are forwarded in that order and nothing is returned.
        /// </summary>
        public void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID) {
            base.Channel.AddActivity(pDescription, pCategory, pTag, pUserID);
        }
        
        /// <summary>
        /// Returns a list of ints for the date range; the times travel as strings alongside the
        /// DateTime values, and ignoreResID is passed through so the service can leave that
        /// reservation out of the count.
        /// </summary>
        public System.Collections.Generic.List<int> CountReservationsOnAllProducts(System.DateTime arrive, System.DateTime depart, string startTime, string endTime, int ignoreResID) {
            return base.Channel.CountReservationsOnAllProducts(arrive, depart, startTime, endTime, ignoreResID);
        }
        
        /// <summary>
        /// The table name and where string are sent as raw text and joined to nothing here, so
        /// whatever the caller builds is exactly what the channel receives.
        /// </summary>
        public int CountRows(string pTableName, string pWhereStr) {
            return base.Channel.CountRows(pTableName, pWhereStr);
        }
        
        public string GetAccountName(int pAccountID) {
            return base.Channel.GetAccountName(pAccountID);
        }
        
        public string GetAccountTableName() {
            return base.Channel.GetAccountTableName();
        }
        
        public string GetContactTableName() {
            return base.Channel.GetContactTableName();
        }
        
        public string GetContactNameSurname(int pContactID) {
            return base.Channel.GetContactNameSurname(pContactID);
        }
        
        public SdlVenueInfo GetActiveVenue() {
            return base.Channel.GetActiveVenue();
        }
        
        public Structs.ArrivalDepartureDateStruct GetArrivalDepartureDate(int pProductID, System.DateTime pDate) {
            return base.Channel.GetArrivalDepartureDate(pProductID, pDate);
        }
        
        /// <summary>
        /// One of three stock-balance readers returning decimal: by storage area for the smaller
        /// unit, across all storage areas, and for one storage area in
        /// GetProductBalanceInStorageArea; GetGRVProductBalanceInAllStorageAreas adds an order
        /// number.
        /// </summary>
        public decimal GetCurrentBalanceInStorageAreaForSmaillerUnit(int pProductID, int pStorageAreaID) {
            return base.Channel.GetCurrentBalanceInStorageAreaForSmaillerUnit(pProductID, pStorageAreaID);
        }
        
        public decimal GetProductBalanceInAllStorageAreas(int pProductID) {
            return base.Channel.GetProductBalanceInAllStorageAreas(pProductID);
        }
        
        public decimal GetProductBalanceInStorageArea(int pProductID, int pStorageAreaID) {
            return base.Channel.GetProductBalanceInStorageArea(pProductID, pStorageAreaID);
        }
        
        /// <summary>
        /// Start of the lookup readers; each returns an SdlLookupList from the channel with no
        /// arguments, and GetLookupTitlesActive differs from GetLookupTitles only by calling the
        /// separate active-only operation.
        /// </summary>
        public SdlLookupList GetLookupTitles() {
            return base.Channel.GetLookupTitles();
        }
        
        public SdlLookupList GetLookupTitlesActive() {
            return base.Channel.GetLookupTitlesActive();
        }
        
        public SdlLookupList GetLookupPOSRevenueIDs() {
            return base.Channel.GetLookupPOSRevenueIDs();
        }
        
        public SdlLookupList GetLookupCCardTypes() {
            return base.Channel.GetLookupCCardTypes();
        }
        
        public SdlLookupList GetLookupRelationshipTypes() {
            return base.Channel.GetLookupRelationshipTypes();
        }
        
        public SdlLookupList GetLookupLanguages() {
            return base.Channel.GetLookupLanguages();
        }
        
        public SdlLookupList GetLookupBankAccountTypes() {
            return base.Channel.GetLookupBankAccountTypes();
        }
        
        public SdlLookupList GetLookupEthnicities() {
            return base.Channel.GetLookupEthnicities();
        }
        
        public SdlLookupList GetLookupReligions() {
            return base.Channel.GetLookupReligions();
        }
        
        public SdlLookupList GetLookupStatuses() {
            return base.Channel.GetLookupStatuses();
        }
        
        /// <summary>
        /// Returns the channel's int for the reservation; the wrapper does not map it to any enum,
        /// so callers compare against whatever values the service uses.
        /// </summary>
        public int GetReservationStatus(int pResID) {
            return base.Channel.GetReservationStatus(pResID);
        }
        
        public string GetServerComputerName() {
            return base.Channel.GetServerComputerName();
        }
        
        /// <summary>
        /// Start of the LoadAll readers: each takes no arguments and returns the channel's list as
        /// is, so every call is a fresh round trip with no client-side caching.
        /// </summary>
        public System.Collections.Generic.List<SdlAccountType> LoadAllAccountTypes() {
            return base.Channel.LoadAllAccountTypes();
        }
        
        public System.Collections.Generic.List<Structs.AccountsStruct> LoadAllAccounts() {
            return base.Channel.LoadAllAccounts();
        }
        
        public System.Collections.Generic.List<Structs.AppSecurityInfo> LoadAllAppSecurities() {
            return base.Channel.LoadAllAppSecurities();
        }
        
        public System.Collections.Generic.List<SdhBudget> LoadAllBudgets() {
            return base.Channel.LoadAllBudgets();
        }
        
        public System.Collections.Generic.List<SdlContactText1> LoadAllContactText1s() {
            return base.Channel.LoadAllContactText1s();
        }
        
        public System.Collections.Generic.List<SdlContactText2> LoadAllContactText2s() {
            return base.Channel.LoadAllContactText2s();
        }
        
        public System.Collections.Generic.List<SdlContactType> LoadAllContactTypes() {
            return base.Channel.LoadAllContactTypes();
        }
        
        public System.Collections.Generic.List<SdlCountry> LoadAllCountries() {
            return base.Channel.LoadAllCountries();
        }
        
        public System.Collections.Generic.List<SdhCurrency> LoadAllCurrencies() {
            return base.Channel.LoadAllCurrencies();
        }
        
        public System.Collections.Generic.List<Table> LoadAllDatabaseTables() {
            return base.Channel.LoadAllDatabaseTables();
        }
        
        public System.Collections.Generic.List<SdlExpenseType> LoadAllExpenseTypes() {
            return base.Channel.LoadAllExpenseTypes();
        }
        
        public System.Collections.Generic.List<string> LoadAllIssueReasons() {
            return base.Channel.LoadAllIssueReasons();
        }
        
        public System.Collections.Generic.List<Structs.LevyInfo> LoadAllLevies() {
            return base.Channel.LoadAllLevies();
        }
        
        public System.Collections.Generic.List<SdlMarketCategory> LoadAllMarketCategories() {
            return base.Channel.LoadAllMarketCategories();
        }
        
        public System.Collections.Generic.List<SdlMealCategory> LoadAllMealCategory() {
            return base.Channel.LoadAllMealCategory();
        }
        
        public System.Collections.Generic.List<SdlPaymentDevices> LoadAllPaymentDevices() {
            return base.Channel.LoadAllPaymentDevices();
        }
        
        public System.Collections.Generic.List<SdlPaymentType> LoadAllPaymentTypes() {
            return base.Channel.LoadAllPaymentTypes();
        }
        
        public System.Collections.Generic.List<PredefinedTable> LoadAllPredefinedTables() {
            return base.Channel.LoadAllPredefinedTables();
        }
        
        public System.Collections.Generic.List<SdhProductStatus> LoadAllProductStatuses() {
            return base.Channel.LoadAllProductStatuses();
        }
        
        /// <summary>
        /// The trailing 1 is part of the operation name; the call forwards to LoadAllProductTypes1
        /// on the channel, not to any other overload.
        /// </summary>
        public System.Collections.Generic.List<SdhProductType> LoadAllProductTypes1() {
            return base.Channel.LoadAllProductTypes1();
        }
        
        public System.Collections.Generic.List<ProductVolume> LoadAllProductVolumes() {
            return base.Channel.LoadAllProductVolumes();
        }
        
        public System.Collections.Generic.List<ProductWeight> LoadAllProductWeights() {
            return base.Channel.LoadAllProductWeights();
        }
        
        public System.Collections.Generic.List<SdhProduct> LoadAllProducts() {
            return base.Channel.LoadAllProducts();
        }
        
        public System.Collections.Generic.List<SdhRateName> LoadAllRateNames() {
            return base.Channel.LoadAllRateNames();
        }
        
        /// <summary>
        /// As with LoadAllProductTypes1, the numbered name is forwarded exactly; there is no
        /// unnumbered LoadAllReferals in this part of the class.
        /// </summary>
        public System.Collections.Generic.List<SdlReferal> LoadAllReferals1() {
            return base.Channel.LoadAllReferals1();
        }
        
        public System.Collections.Generic.List<SdlReservationType> LoadAllResTypes() {
            return base.Channel.LoadAllResTypes();
        }
        
        public System.Collections.Generic.List<SdlReservationReason> LoadAllReservationReasons() {
            return base.Channel.LoadAllReservationReasons();
        }
        
        public System.Collections.Generic.List<SdlReservationStatus> LoadAllReservationStatuses() {
            return base.Channel.LoadAllReservationStatuses();
        }
        
        public System.Collections.Generic.List<SdlReservationTextThree> LoadAllReservationText3s() {
            return base.Channel.LoadAllReservationText3s();
        }
        
        public System.Collections.Generic.List<SellingOptions> LoadAllSellingOptions() {
            return base.Channel.LoadAllSellingOptions();
        }
        
        public System.Collections.Generic.List<StorageArea> LoadAllStorageAreas() {
            return base.Channel.LoadAllStorageAreas();
        }
        
        public System.Collections.Generic.List<SubCategory> LoadAllSubCategories() {
            return base.Channel.LoadAllSubCategories();
        }
        
        public System.Collections.Generic.List<Structs.TaxInfo> LoadAllTaxes() {
            return base.Channel.LoadAllTaxes();
        }
        
        public System.Collections.Generic.List<SdhTerminal> LoadAllTerminals() {
            return base.Channel.LoadAllTerminals();
        }
        
        public System.Collections.Generic.List<SdlUser> LoadAllUsers() {
            return base.Channel.LoadAllUsers();
        }
        
        public System.Collections.Generic.List<SdlVenueInfo> LoadAllVenues() {
            return base.Channel.LoadAllVenues();
        }
        
        public System.Collections.Generic.List<Structs.AutomateEntry> LoadAutomateEntries() {
            return base.Channel.LoadAutomateEntries();
        }
        
        /// <summary>
        /// Single-record loader by ID; if the ID matches nothing, the caller receives whatever
        /// object or null the channel returns, because the wrapper does no check.
        /// </summary>
        public SdlContact LoadContact(int pContactID) {
            return base.Channel.LoadContact(pContactID);
        }
        
        /// <summary>
        /// Parameterless Load methods such as this one return a single object from the channel
        /// rather than looking anything up by ID.
        /// </summary>
        public SdlExpenseType LoadExpenseType() {
            return base.Channel.LoadExpenseType();
        }
        
        public SdhInvoiceLayout LoadInvoiceLayout() {
            return base.Channel.LoadInvoiceLayout();
        }
        
        public SdhProduct LoadProduct2() {
            return base.Channel.LoadProduct2();
        }
        
        public SdhProductStatus LoadProductStatus() {
            return base.Channel.LoadProductStatus();
        }
        
        public SdhProductType LoadProductType() {
            return base.Channel.LoadProductType();
        }
        
        public System.Collections.Generic.List<Structs.RoomStatusStruct> LoadRoomStatuses() {
            return base.Channel.LoadRoomStatuses();
        }
        
        public SMSMessage LoadSMSMessage() {
            return base.Channel.LoadSMSMessage();
        }
        
        public SMSRecipient LoadSMSRecipient() {
            return base.Channel.LoadSMSRecipient();
        }
        
        /// <summary>
        /// Receives calls both directly and from the cash-up partial's enum overload, which passes
        /// (int)pApp; for example an Enums.ShAppTypes member whose underlying value is 3 arrives
        /// here as 3 and is forwarded as that int.
        /// </summary>
        public bool MayExecuteApp(int pAppEnumID) {
            return base.Channel.MayExecuteApp(pAppEnumID);
        }
        
        /// <summary>
        /// Sends a product type ID with a list of tax IDs and returns the channel's bool; the list
        /// is forwarded unchanged, duplicates and all.
        /// </summary>
        public bool PutTaxes(int pProductTypeID, System.Collections.Generic.List<int> pTaxIDs) {
            return base.Channel.PutTaxes(pProductTypeID, pTaxIDs);
        }
        
        /// <summary>
        /// Save methods of this shape take the entity by ref: the caller must pass an assigned
        /// variable, and after the call that variable holds whatever the channel call left in the
        /// parameter, so read IDs or updated fields from it rather than from an earlier copy.
        /// </summary>
        public bool SaveExpenseType(ref SdlExpenseType pExpenseType) {
            return base.Channel.SaveExpenseType(ref pExpenseType);
        }
        
        public bool SaveProduct(ref SdhProduct pProduct) {
            return base.Channel.SaveProduct(ref pProduct);
        }
        
        public bool SaveProductType(ref SdhProductType pProductType) {
            return base.Channel.SaveProductType(ref pProductType);
        }
        
        public bool SaveUser(ref SdlUser pUser) {
            return base.Channel.SaveUser(ref pUser);
        }
        
        public bool SendSMS(SMSMessage pMessage, int pActiveUserID, string pName, string pNumber) {
            return base.Channel.SendSMS(pMessage, pActiveUserID, pName, pNumber);
        }
        
        public bool ShareContactDataBase() {
            return base.Channel.ShareContactDataBase();
        }
        
        public System.Collections.Generic.List<Column> TableColumns(string pTableName) {
            return base.Channel.TableColumns(pTableName);
        }
        
        /// <summary>
        /// pRes is by ref, so the reservation the caller holds after this call is the one left by
        /// the channel call, which may differ from the one passed in.
        /// </summary>
        public bool AddContact(ref SdhReservation pRes, int pContactID) {
            return base.Channel.AddContact(ref pRes, pContactID);
        }
        
        public void AddSRSAvailability(int pResID) {
            base.Channel.AddSRSAvailability(pResID);
        }
        
        /// <summary>
        /// Returns an Enums.AutomateTransConsts value chosen by the service; pRes is passed by
        /// value here, so the caller's variable keeps referring to the same object after the call.
        /// </summary>
        public Enums.AutomateTransConsts AutomateVenueTransactions(SdhReservation pRes) {
            return base.Channel.AutomateVenueTransactions(pRes);
        }
        
        public int CRSUserExist(string pUserName, string pLastname) {
            return base.Channel.CRSUserExist(pUserName, pLastname);
        }
        
        /// <summary>
        /// Six arguments forwarded in a fixed order; two adjacent bool flags, pIncludeDeposits and
        /// pCancelReservation, are easy to swap at a call site, and the wrapper cannot catch that
        /// because both are bool.
        /// </summary>
        public bool CancelAllTransactions1(int pResID, bool pIncludeDeposits, string pReason, bool pCancelReservation, int pActiveUserID, bool pUpdateBalances) {
            return base.Channel.CancelAllTransactions1(pResID, pIncludeDeposits, pReason, pCancelReservation, pActiveUserID, pUpdateBalances);
        }
        
        public void ChangeGroupFolio(int pResID, int pGroupFolioID) {
            base.Channel.ChangeGroupFolio(pResID, pGroupFolioID);
        }
        
        public bool ChangeTransactionResposible(int pOldAccountID, int pNewAccountID, SdhReservation pRes, int pActiveUserID) {
            return base.Channel.ChangeTransactionResposible(pOldAccountID, pNewAccountID, pRes, pActiveUserID);
        }
        
        public bool CheckSQLConnection(string pSharedDBName) {
            return base.Channel.CheckSQLConnection(pSharedDBName);
        }
        
        public bool CompleteStockTakeSchedule(int pScheduleID, int pActiveUserID) {
            return base.Channel.CompleteStockTakeSchedule(pScheduleID, pActiveUserID);
        }
        
        public int CountReservationsOnProduct1(System.DateTime arrive, System.DateTime depart, string startTime, string endTime, int pProductID, int ignoreResID) {
            return base.Channel.CountReservationsOnProduct1(arrive, depart, startTime, endTime, pProductID, ignoreResID);
        }
        
        public int CountRows1(string pTableName, System.DateTime pDate, string pWhereStr, string pDateParameter) {
            return base.Channel.CountRows1(pTableName, pDate, pWhereStr, pDateParameter);
        }
        
        /// <summary>
        /// Both out parameters are passed straight through; C# requires the channel method to
        /// assign them, so after a normal return the caller always has values for pBackupFilename
        /// and pDestDir, whatever the bool result says.
        /// </summary>
        public bool DataBaseBackup(out string pBackupFilename, out string pDestDir, int pVenueID) {
            return base.Channel.DataBaseBackup(out pBackupFilename, out pDestDir, pVenueID);
        }
        
        public bool DeleteCRSTransactions(int pResID, int pUserID) {
            return base.Channel.DeleteCRSTransactions(pResID, pUserID);
        }
        
        public bool DeleteImage(SdlImage pImage) {
            return base.Channel.DeleteImage(pImage);
        }
        
        public void FixAgentRates() {
            base.Channel.FixAgentRates();
        }
        
        public SdlContact GetAccountContact(int pAccountID, string pContactName) {
            return base.Channel.GetAccountContact(pAccountID, pContactName);
        }
        
        public bool GetCommissionDeducted(int pAccountID, int pRateNameID) {
            return base.Channel.GetCommissionDeducted(pAccountID, pRateNameID);
        }
        
        public double GetCommissionPercentage(int pAccountID, int pRateNameID) {
            return base.Channel.GetCommissionPercentage(pAccountID, pRateNameID);
        }
        
        public string GetContactEmail(int pContactID) {
            return base.Channel.GetContactEmail(pContactID);
        }
        
        public int GetContactID(int pResID) {
            return base.Channel.GetContactID(pResID);
        }
        
        public string GetContactTitleNameSurname(int pContactID) {
            return base.Channel.GetContactTitleNameSurname(pContactID);
        }
        
        public string GetContactTitleSurname(int pContactID) {
            return base.Channel.GetContactTitleSurname(pContactID);
        }
        
        public string GetDataSource() {
            return base.Channel.GetDataSource();
        }
        
        public string GetDatabaseName() {
            return base.Channel.GetDatabaseName();
        }
        
        public decimal GetGRVProductBalanceInAllStorageAreas(int pProductID, string pOrderNumber) {
            return base.Channel.GetGRVProductBalanceInAllStorageAreas(pProductID, pOrderNumber);
        }
        
        public System.Collections.Generic.List<Structs.TaxInfo> GetLevyTaxInfos(int pLevyID) {
            return base.Channel.GetLevyTaxInfos(pLevyID);
        }
        
        public decimal GetProductLastPrice(int pProductID) {
            return base.Channel.GetProductLastPrice(pProductID);
        }
        
        public int GetProductTaxID(int pProductID) {
            return base.Channel.GetProductTaxID(pProductID);
        }
        
        public int GetProductTypeTaxIDNumber(int pProductTypeID) {
            return base.Channel.GetProductTypeTaxIDNumber(pProductTypeID);
        }
        
        public string GetResReasonDescription(int pReasonID) {
            return base.Channel.GetResReasonDescription(pReasonID);
        }
        
        public int GetResReasonID(string pDescription) {
            return base.Channel.GetResReasonID(pDescription);
        }
        
        /// <summary>
        /// pTransactionGenerate is by ref while pRes is by value, so only the transaction-generate
        /// variable can come back holding a different object; the decimal amount is the channel's
        /// result.
        /// </summary>
        public decimal GetReservationRateAmount(ref SdhTransactionGenerate pTransactionGenerate, SdhReservation pRes) {
            return base.Channel.GetReservationRateAmount(ref pTransactionGenerate, pRes);
        }
        
        public int GetSQLVersion() {
            return base.Channel.GetSQLVersion();
        }
        
        public System.Collections.Generic.List<int> GetSRSReservations() {
            return base.Channel.GetSRSReservations();
        }
        
        public System.Collections.Generic.List<int> GetTaxIDs(int productTypeID) {
            return base.Channel.GetTaxIDs(productTypeID);
        }
        
        public int GetnextValueSequence(string pSequenceName) {
            return base.Channel.GetnextValueSequence(pSequenceName);
        }
        
        public SdlContact GuestExists(int pContactID, string pFirstname, string pLastname, string pEmail) {
            return base.Channel.GuestExists(pContactID, pFirstname, pLastname, pEmail);
        }
        
        /// <summary>
        /// Void method whose only output is through the ref parameter: the caller passes a
        /// transaction variable and reads the initialised transaction from that same variable
        /// afterwards.
        /// </summary>
        public void InitialiseTransaction(ref SdhTransaction pTran, Enums.TransactionTypes pTransactionType) {
            base.Channel.InitialiseTransaction(ref pTran, pTransactionType);
        }
        
        /// <summary>
        /// pAccount is by ref and updated through it, while pRateInfo is a struct passed by value,
        /// so any change the channel makes to pRateInfo does not reach the caller.
        /// </summary>
        public bool InsertAccountRates(ref SdhAccountRates pAccount, Structs.AccountRatesInfo pRateInfo) {
            return base.Channel.InsertAccountRates(ref pAccount, pRateInfo);
        }
        
        public bool IsConferenceReservation(int pResID) {
            return base.Channel.IsConferenceReservation(pResID);
        }
        
        public bool IsPackage1(int pRateNameID, int pCustomRateID) {
            return base.Channel.IsPackage1(pRateNameID, pCustomRateID);
        }
        
        public bool IsReservationTransactionInvoiced(SdhReservation pRes) {
            return base.Channel.IsReservationTransactionInvoiced(pRes);
        }
        
        public SdlAccount LoadAccount(int pAccountID) {
            return base.Channel.LoadAccount(pAccountID);
        }
        
        public SdhAccountRates LoadAllAccountRates(int pAccountID) {
            return base.Channel.LoadAllAccountRates(pAccountID);
        }
        
        public void LoadCache() {
            base.Channel.LoadCache();
        }
        
        public ConfTransactionLayout LoadConfTransactionLayout(Enums.TransactionViewConsts pView, SdhReservation pRes, System.Collections.Generic.List<SdhTransaction> pTrans, Enums.HTMLDocType pHTMLDocType, bool pDoSort) {
            return base.Channel.LoadConfTransactionLayout(pView, pRes, pTrans, pHTMLDocType, pDoSort);
        }
        
        public SdlConferenceTypes LoadConferenceTypes() {
            return base.Channel.LoadConferenceTypes();
        }
        
        public SdlContactText1 LoadContactText1() {
            return base.Channel.LoadContactText1();
        }
        
        public SdlContactText2 LoadContactText2() {
            return base.Channel.LoadContactText2();
        }
        
        public SdhCustomRate LoadCustomRates(int pCustomRateID) {
            return base.Channel.LoadCustomRates(pCustomRateID);
        }
        
        public SdlGLCode LoadGLCode1() {
            return base.Channel.LoadGLCode1();
        }
        
        public GoodsReceivedHeader LoadGoodsReceivedHeader() {
            return base.Channel.LoadGoodsReceivedHeader();
        }
        
        public SdlImage LoadImage(int pImageID) {
            return base.Channel.LoadImage(pImageID);
        }
        
        public SdhInvoice LoadInvoice() {
            return base.Channel.LoadInvoice();
        }
        
        /// <summary>
        /// Two loaders exist for invoices: LoadInvoice returns a new object, while LoadInvoice1
        /// fills a caller-held variable by ref for the given ID and reports success as a bool.
        /// </summary>
        public bool LoadInvoice1(ref SdhInvoice pInvoice, int pInvID) {
            return base.Channel.LoadInvoice1(ref pInvoice, pInvID);
        }
        
        public SdlMarketCategory LoadMarketCategory() {
            return base.Channel.LoadMarketCategory();
        }
        
        /// <summary>
        /// The month rates variable is by ref and filled through it; the rate name, month and year
        /// are forwarded as plain ints with no range check here, so a month of 13 reaches the
        /// channel unchanged.
        /// </summary>
        public bool LoadMonthRates(ref SdhMonthRates pMonthRates, int pRateNameID, int pMonth, int pYear) {
            return base.Channel.LoadMonthRates(ref pMonthRates, pRateNameID, pMonth, pYear);
        }
        
        public SdlNote LoadNote(int pNoteID) {
            return base.Channel.LoadNote(pNoteID);
        }
        
        public SdlReferal LoadReferal() {
            return base.Channel.LoadReferal();
        }
        
        public SdhReservation LoadReservation() {
            return base.Channel.LoadReservation();
        }
        
        /// <summary>
        /// The ID-taking counterpart of the parameterless LoadReservation; the suffix 1 selects a
        /// distinct channel operation.
        /// </summary>
        public SdhReservation LoadReservation1(int pResID) {
            return base.Channel.LoadReservation1(pResID);
        }
        
        public SdlReservationTextThree LoadReservationText3() {
            return base.Channel.LoadReservationText3();
        }
        
        public SdhTransaction LoadTransaction(Enums.TransactionTypes pTransactionType) {
            return base.Channel.LoadTransaction(pTransactionType);
        }
        
        /// <summary>
        /// Same pattern as LoadInvoice1: the bool reports the outcome and the loaded transaction
        /// arrives through the ref variable.
        /// </summary>
        public bool LoadTransaction1(ref SdhTransaction pTran, int pTransactionID) {
            return base.Channel.LoadTransaction1(ref pTran, pTransactionID);
        }
        
        public SdhTransactionGenerate LoadTransactionGenerate(string pTerminalNo) {
            return base.Channel.LoadTransactionGenerate(pTerminalNo);
        }
        
        public SdhTransactionLayout LoadTransactionLayout(Enums.TransactionViewConsts pView, SdhReservation pRes, System.Collections.Generic.List<SdhTransaction> pTrans, Enums.HTMLDocType pHTMLDocType, bool pDoSort) {
            return base.Channel.LoadTransactionLayout(pView, pRes, pTrans, pHTMLDocType, pDoSort);
        }
        
        public SdlUser LoadUser(int pUserID) {
            return base.Channel.LoadUser(pUserID);
        }
        
        public bool LogOut(int pCurrentUserID, Enums.ShAppTypes pAppType) {
            return base.Channel.LogOut(pCurrentUserID, pAppType);
        }
        
        public bool PrintPosCashUp(SdhTerminal pPosTerminal, System.Collections.Generic.List<string> pPosCashupItem) {
            return base.Channel.PrintPosCashUp(pPosTerminal, pPosCashupItem);
        }
        
        public bool ReloadProducts() {
            return base.Channel.ReloadProducts();
        }
        
        public void RemoveAllReservations() {
            base.Channel.RemoveAllReservations();
        }
        
        public void RemoveReservation(int pResID, int pUserID) {
            base.Channel.RemoveReservation(pResID, pUserID);
        }
        
        public void RemoveSRSAvailability(int pResID) {
            base.Channel.RemoveSRSAvailability(pResID);
        }
        
        public bool ReservationExist(SdhReservation pRes, int pUserID, bool pResetToActive, int pActiveUserID) {
            return base.Channel.ReservationExist(pRes, pUserID, pResetToActive, pActiveUserID);
        }
        
        /// <summary>
        /// Companion to LoadCache; both are void and stateless on this side, so this client records
        /// nothing about whether a cache has been loaded or reset.
        /// </summary>
        public void ResetCache() {
            base.Channel.ResetCache();
        }
        
        public bool SaveAccount(ref SdlAccount pAccount, int pActiveUserID) {
            return base.Channel.SaveAccount(ref pAccount, pActiveUserID);
        }
        
        public bool SaveAccountRates(ref SdhAccountRates pAccountRates) {
            return base.Channel.SaveAccountRates(ref pAccountRates);
        }
        
        /// <summary>
        /// The whole list is passed by ref, so after the call the caller's variable may refer to a
        /// different list object than the one supplied; keep using the variable, not an earlier
        /// reference to the list.
        /// </summary>
        public bool SaveAllGLCodes(ref System.Collections.Generic.List<SdlGLCode> pGLCodes) {
            return base.Channel.SaveAllGLCodes(ref pGLCodes);
        }
        
        public bool SaveCRSInterface(ref SdhTransaction pTran, int pOriginalReserID) {
            return base.Channel.SaveCRSInterface(ref pTran, pOriginalReserID);
        }
        
        public bool SaveContact(ref SdlContact pContact, int pActiveUserID) {
            return base.Channel.SaveContact(ref pContact, pActiveUserID);
        }
        
        public bool SaveContactText1(ref SdlContactText1 pContactText1) {
            return base.Channel.SaveContactText1(ref pContactText1);
        }
        
        public bool SaveContactText2(ref SdlContactText2 pContactText2) {
            return base.Channel.SaveContactText2(ref pContactText2);
        }
        
        public bool SaveCustomRates(ref SdhCustomRate pCustomRate) {
            return base.Channel.SaveCustomRates(ref pCustomRate);
        }
        
        public bool SaveGoodsReceivedDetails(System.Collections.Generic.List<Structs.DetailsStruct> pDetails) {
            return base.Channel.SaveGoodsReceivedDetails(pDetails);
        }
        
        public bool SaveGoodsReceivedHeader(ref GoodsReceivedHeader pHeader, string pOrderNumber) {
            return base.Channel.SaveGoodsReceivedHeader(ref pHeader, pOrderNumber);
        }
        
        public bool SaveGoodsReturnedDetails(System.Collections.Generic.List<Structs.GoodsReturnDetailsStruct> pDetails, int pActiveUserID) {
            return base.Channel.SaveGoodsReturnedDetails(pDetails, pActiveUserID);
        }
        
        public bool SaveImage(ref SdlImage pImage) {
            return base.Channel.SaveImage(ref pImage);
        }
        
        public bool SaveMarketCategory(ref SdlMarketCategory pMarketCategory) {
            return base.Channel.SaveMarketCategory(ref pMarketCategory);
        }
        
        /// <summary>
        /// Seven arguments forwarded in order; pTran is by ref and carries back the saved
        /// transaction, while the IDs and pIsCashSale are plain values the channel cannot change
        /// for the caller.
        /// </summary>
        public bool SaveNewTransaction(ref SdhTransaction pTran, int pAccountID, int pResID, int pProductID, int pPaymentID, bool pIsCashSale, int pActiveUserID) {
            return base.Channel.SaveNewTransaction(ref pTran, pAccountID, pResID, pProductID, pPaymentID, pIsCashSale, pActiveUserID);
        }
        
        public bool SaveReferal(ref SdlReferal pReferal) {
            return base.Channel.SaveReferal(ref pReferal);
        }
        
        public bool SaveReservation(ref SdhReservation pRes, int pActiveUserID) {
            return base.Channel.SaveReservation(ref pRes, pActiveUserID);
        }
        
        public bool SaveReservationText3(ref SdlReservationTextThree pReservationText3) {
            return base.Channel.SaveReservationText3(ref pReservationText3);
        }
        
        /// <summary>
        /// Returns a list of RateInfo and also passes the reservation by ref, so the call yields
        /// two outputs: the returned list and any reservation left in pRes.
        /// </summary>
        public System.Collections.Generic.List<RateInfo> SetCRSRateDetails(ref SdhReservation pRes) {
            return base.Channel.SetCRSRateDetails(ref pRes);
        }
        
        public void SetSRSID(int pResID, int pSRSResID) {
            base.Channel.SetSRSID(pResID, pSRSResID);
        }
        
        public void StartPayBayListeners() {
            base.Channel.StartPayBayListeners();
        }
        
        public bool SyncDatabaseInfo() {
            return base.Channel.SyncDatabaseInfo();
        }
        
        public void UpdateBalances(int pReservationID) {
            base.Channel.UpdateBalances(pReservationID);
        }
        
        /// <summary>
        /// UpdateCRSAddress and UpdateCRSTimer take the venue by ref and return nothing, so the
        /// updated venue can only be seen through the caller's variable after the call.
        /// </summary>
        public void UpdateCRSAddress(ref SdlVenueInfo pVenue, string pUrl) {
            base.Channel.UpdateCRSAddress(ref pVenue, pUrl);
        }
        
        public void UpdateCRSTimer(ref SdlVenueInfo pVenue, int pTimerSpeed) {
            base.Channel.UpdateCRSTimer(ref pVenue, pTimerSpeed);
        }
        
        public bool UpdateGLMapping(int pActiveUserID) {
            return base.Channel.UpdateGLMapping(pActiveUserID);
        }
        
        public bool UpdateOrderTotals(string pOrderNumber, double pOrderTotal, double pOrderTaxTotal) {
            return base.Channel.UpdateOrderTotals(pOrderNumber, pOrderTotal, pOrderTaxTotal);
        }
        
        /// <summary>
        /// Seven arguments in a fixed order with two decimals, pQuantity and pCostPrice, that a
        /// call site can swap without a compile error; the decimal returned is the channel's
        /// result.
        /// </summary>
        public decimal UpdateStockOnHand(int pProductID, int pStorageAreaID, decimal pQuantity, bool pCreateVenueTrans, int pActiveUserID, decimal pCostPrice, string pOrderNumber) {
            return base.Channel.UpdateStockOnHand(pProductID, pStorageAreaID, pQuantity, pCreateVenueTrans, pActiveUserID, pCostPrice, pOrderNumber);
        }
        
        public void UpdateVenueInfoPMS(bool pSurveyInterfaceActive, bool pMajesticActive) {
            base.Channel.UpdateVenueInfoPMS(pSurveyInterfaceActive, pMajesticActive);
        }
        
        /// <summary>
        /// pDoRestart is by ref, so the caller must initialise it before the call and should read
        /// it afterwards to see the value the channel call left there, separately from the bool
        /// result.
        /// </summary>
        public bool UpdateDBScripts(int pVenueID, string pSharedDBName, ref bool pDoRestart) {
            return base.Channel.UpdateDBScripts(pVenueID, pSharedDBName, ref pDoRestart);
        }
    }
}
