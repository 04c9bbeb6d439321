/*
 * Fills a venue settings object from one row of the SdVenues table. Load resets every field
 * through InitAll, rejects ids below 1, then runs a single wide SELECT and copies each column into
 * a field by its ordinal position, putting fixed defaults in place of NULL for many columns. After
 * the row it loads the conference invoice setup and, when the contact database is shared, replaces
 * the two contact labels with values read from the shared venues table over the same connection.
 * Errors in the main part are logged and rethrown with the venue id in the message, while errors
 * in the shared-contact step are only logged. The boolean result tells whether a row with that id
 * was found.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Net;
using System.Text;
using SBase;
namespace BelraBex {
	public partial class SdlVenueInfo {

		/// <summary>
		/// Returns true only when a venue row with pVenueID was read; returns false for ids below 1
		/// or when no row matches, and throws a wrapped exception if the query or any column read
		/// fails. All fields are first reset by InitAll, so a false result leaves the object in its
		/// reset state with mVenueID set to pVenueID.
		/// </summary>
		public bool Load(Int32 pVenueID) {
			// Becomes true only after the last column of a found row has been copied, so a row
			// that fails partway never reports success.
			bool iLoadSuccess = false; 
			SqlDataReader reader;
			// One connection serves the main query, the conference invoice step's surroundings and
			// the shared contact query; it is closed on each exit path below.
			SqlConnection myConnection = Utils.newConnection();

			// InitAll runs before mVenueID is assigned and before the id check, so every field
			// that a branch below leaves untouched keeps the value InitAll gave it, including the
			// fields that are only assigned when their column is not NULL.
			InitAll();
			mVenueID = pVenueID;
			// Ids of zero or below return false without opening the connection or touching the
			// database; mVenueID still holds the rejected value.
			if (mVenueID < 1) {
				return false;
			}
			try {
				// Every read below depends on the exact column order of this SELECT: columns are
				// fetched by ordinal, so inserting or removing a name here shifts every later
				// index and makes typed getters read the wrong column or throw. mVenueID is an
				// Int32, so the appended text is only digits. WITH (NOLOCK) reads without taking
				// shared locks, so the read does not wait on writers but can see uncommitted
				// changes.
				SqlCommand loadVenue = new SqlCommand("SELECT AccountID,Name,TimeArrive,TimeDepart,DepositPercentage,DepositDays,RoundAccAmnts,ExpiryValue,MayRun,CurrencySymbol,NumberOfRooms,NumberOfSites,NumberOfWorkstations,SupportType,Version,IsRental,AmountAcquired,SupportRemarks,AllocationDays,ForceDeposit,ForceDepositPayment,TomsaPercentage,TomsaDisplay,YearEnd,ExportPath,Child1Text,Child2Text,Child3Text,UserLabel,LinesToSkip,PrintStdHeader,AutomateTransactions,RateIncludeTomsa,Logo_ImageID,Brochure_ImageID,Map_ImageID,Watermark_ImageID,PromptReason,SdVenues.RateNameID,WebService,WebPortNo,WebCheckIPDelay,WebPingHostDelay,WebCGUIDno,WebVGUIDno,WebDescription,CommAutomate,CommOnInvoice,CommOnAccomOnly,PromptCashup,ProtectReports,UserField1Label,UserField2Label,UserField3Label,InvoiceSummarisePackages,InvoiceExclLevyFromPackage,InvoiceShowRateNameAcc,TimeDayEnd,ShowUserTasks,IsLite,ResetReserColor,ConfDepositPercentage,ConfPaymentPercentage,ConfPaymentDays,BOSinRES,Latitude,Longitude,InvoiceShowRateNameNonAcc,IsTrail,BOSinCMS,SuppOpt1,ReserSkin,SrvPortNo,Int_UserID,TentativeText,ResResponsibleText,ForceRateAsk,ActiveOutsInPOS,PrintNotePad,UseDebtors,WlistAsQuotes,DepositDateType,DepositAccType,DepositLessComm,CancelResWithPayments,AllowTransEditAny,AllowTransReverseAny,AllowInvoiceCancel,UseProductTypeRate,InvoiceSummariseAcc,VenueSupport,PastelCatagory,ContactText1,ContactText2,UseOLDDocs,UseHTMLInvoices,CancellationPolicy,InvoiceMessage,ProFormaMessage,DepositMessage,WaitlistMessage,QuotationMessage,InvoiceHeader,ProFormaHeader,DepositHeader,WaitlistHeader,QuotationHeader,InvoiceBanking,ProFormaBanking,DepositBanking,WaitlistBanking,QuotationBanking,InvoiceCancel,ProFormaCancel,DepositCancel,WaitlistCancel,QuotationCancel,CheckOutWithoutInvoice,AllowSMSWebservice,InvoiceSummariseNonAcc,InvoiceDisplayAcc,WordTemplate,CRSTimerSpeed,CRSActive,SdVenues.Reservation_RateNameID,PastelDebtorControlAccount,PastelGuestControlAccount,EnforceContactText1,EnforceContactText2,EnforceBussinessSource,EnforceCarReg1,EnforceEmail,EnforceFax,EnforceFname,EnforceLname,EnforceMobile,EnforceNationality,EnforceReason,EnforceReservationText1,EnforceReservationText2,EnforceReservationText3,EnforceReservationText4,EnforceType,EnforceVoucherNumber,EnforceTelNo,InvoiceDisplayNonAcc,InvoiceDescAcc,InvoiceDescNonAcc,CRSAddress,MaxGuests,Location,VenueType,SinglesFrom,DormsFrom,SharingFrom,ChildPolicy,StarGrading,WebDescriptionShort,Attractions,EventsActivities,FacilitiesProvided,LanguagesSpoken,Directions,WebCancellationPolicy,DistFromAirport,AirportName,ExtWebsites,Main_ImageID,Small_ImageID,Rooms_ImageID,Facilities_ImageID,WebsiteBackgroundColorR,WebsiteBackgroundColorG,WebsiteBackgroundColorB,WebsiteVenueNameColorR,WebsiteVenueNameColorG,WebsiteVenueNameColorB,WebsitePanelColorR,WebsitePanelColorG,WebsitePanelColorB,WebsitePanelFontColorR,WebsitePanelFontColorG,WebsitePanelFontColorB,WebsiteGridHeaderColorR,WebsiteGridHeaderColorG,WebsiteGridHeaderColorB,WebsiteGridHeaderFontColorR,WebsiteGridHeaderFontColorG,WebsiteGridHeaderFontColorB,CRSFullControl,PrimaryTaxCode,LongStayTaxCode,GDCCharacter,InvoiceDisplayPayExp,InvoiceSummarisePayExp,RecordInternetPayments,AllowCheckOutWithoutPayments,CMSTimeArrive,CMSTimeDepart,InvoiceDetailedConfAccDesc,CMSStartMonday,InvoiceFormat,ForceTaxSelection,ShowSubTotals,ShowCustomHeader,KeyCardHostName,KeyCardPortNumber,KeyCardUserGroup,KeyCardUserType,KeyCardLicenseCode,KeyCardApplicationName,AutomateTransactionsAtDayEnd,GenerateAllDays,DepositAccomOnly,ConfDepositAccomConfOnly,ActivateSurveyInterface,AllowCRSHistory,InvoiceSummarisePackagesByDay,GenAccommFromRates,ActivateMajesticInterface,ContactDatabaseServer,ContactDatabaseName,AddressWorkAddress,AddressWorkCity,AddressWorkProv,AddressWorkCode,AddressWorkCntryID,AddressPostalAddress,AddressPostalCity,AddressPostalProv,AddressPostalCode,AddressPostalCntryID,CompanyRegNo,VATRegNo,TelBusiness,TelAfterHours,TelFax,EmailManager,WebSite,CCardTypeID,CCardNumber,CCardHolderName,CCardCVVCode,CCardExpMonth,CCardExpYear,BankAccountTypeID,BankName,BankBranchName,BankBranchCode,BankAccountHolder,BankAccountNumber,BankSwiftCode,BlockPos,AccountNumber,ConfDepositDays,CompanyName,MerchantNumber,Font,EnforceOnlineModeOfTravel,EnforceOnlineBusinessSource,DefaultCountryID,DefaultTitleID,ProtectInvoices,ForceCashupsBeforeDayEnd,DayEndPaymentsByCaptureDate,ShowSummary,LevyHeading,SurveyEmailAddress,SurveyActive,SurveyManualControl,EnforceOnCheckIn,DrawStockFromMainStorage,BackupSetting,LastBackupDate,EnforceProvinceState,InvSummarisePackagesByReservation,InvoiceSummarisePOSTrans,BirthdayMessage,BirthdayEmailSubject,AnniversaryMessage,AnniversaryEmailSubject,SmallRemarks,ConvertCustomDocsPDF,EstID,eGuestSurvUID,eGuestSurvPDW,ManageByInvoiceControl,NonAccommodationTaxCode,ZeroRatedTaxCode,StandardAccommodationTaxCode,BadDebtTaxCode,AccountingSystemType,Pastel_Live,PastelGLSupplierCode,PastelGLSupplierDescription,PastelSupplierItemID,PastelSupplierTaxID,PastelCashSaleID,PastelCompanyID,PastelCreateItemID,PastelCustomerCatCash,PastelCustomerCatGuest,PastelCustomerCatCompany,AutomatedEmailMessage,PastelExludeSuppliersGRVs,RevinateUsername,RevinatePassword,EverlyticAPIKey,EverlyticUserName,PostSummary,PayNowID,PastelGuestControlID,DisallowUpgrade,SageUserName,SagePassword,PastelAccommodationTaxItemID,PastelZeroTaxItemID,PastelExcludePayments,PermitInHouseCheckedOutOnly,KeyCardProvider,IndemnityText,CMSAutomateAccomChg,RequestBackup,ActivateForeignCurrency,AlternativeCurrencyName,FixCommission,GOAText,GOSMsgCellNo,eGuestText,InvoicePackage,ProFormaPackage,DepositPackage,WaitlistPackage,QuotationPackage,IgnoreDatesOnCheckInAppSearch,PastelGLDepositCode,PastelGLDepositDescription,ReplicateOptionsMaster,ReplicateOptionsSlave1,ReplicateOptionsSlave2,CancellationPolicyConference,AdminFirstName,AdminLastName,WebCancellationPolicy2,PetsPolicy,ChildPolicy2,GuestIdentification,InformArrivalTime,Renovation,PayBeforeStay,SecurityDeposit,SecurityDepositAmount,AirportCode,TransportPrice,JourneyTime,TransportArranged,TransportType,TattooRestriction,RenovationFrom,RenovationTo,HasRestaurant,BreakfastPrice,ReportServers,SdVenues.Conference_RateNameID,DefaultCMSCalenderView,EnforceOnlineMobileNo,EnforceOnlineTelNo,EnforceOnlineAddress ,EnforceOnlineNationality,ShowOnlineModeOfTravel,ShowOnlineBusinessSource,ShowOnlineMobileNo,ShowOnlineTelNo,ShowOnlineAddress ,ShowOnlineNationality,Scale_EAN_Code,ESDActive,ProformaFormat,QuotationFormat,WaitlistFormat,DepositFormat,WordInvoiceTemplate,WordProformaTemplate,WordDepositTemplate,WordQuotationTemplate,WordWaitlistTemplate,CalendarDisplay,ServerNo,SingleGroupContact,PastelExpensesCode,PermitActiveOutDayEnd,ForceDayEndDays,PastelExpensesDescription,PastelCOSCode,PastelCOSDescription,POSRemoteResIP,POSRemoteResPostCasualSales,PersonalInfoAuthText,MarketingAuthText,InvoiceSummarisePackagesByPax,AutoCancelReservations,BreakfastEndTime,LunchEndTime,DinnerStartTime,DinnerEndTime,PostSummaryTotals,PastelDebtorControlGuid,PastelCashSaleGuid,PastelAccommodationTaxItemCode,PastelSupplierItemGuid,PastelCreateItemGuid,BookingComVenueName,SecurityDepositCollectMethod,SecurityDepositCollectWhen,SecurityDepositCollectNumDays,SecurityDepositReturnMethod,SecurityDepositReturnWhen,EnforceOnlineIDPassport,ShowOnlineIDPassport,PastelPayoutSuppAccountID,AllowDuplicateKeyCards,ShowRatePDF,PayGateCompanyID,PayGatePassword,CMSAutomateConfChg,ZapperMerchantID,ZapperIP,ZapperPort,ZapperToken,ZapperKey,ZapperCurrencyID,ZapperSiteID,AutoMoveTempBookings,AllocateSupervisorPaymentsToWaiter,BDCReviewUserID,ReviewTotalScore,ReviewCleanScore,ReviewLocationScore,ReviewComfortScore,ReviewValueScore,PreventNonZeroCutCard,EmployeeDoNotify,EmployeeNotifyID,AutoSendAccomConfirmation,AutoSendConfConfirmation,AutoInvoiceBanking,AutoInvoicePackage,AutoInvoiceCancel,BookingcomMessage,ConfirmGuestDocumentID,ConfirmCompanyDocumentID,ConfirmGroupGuestDocumentID,ConfirmGroupCompanyDocumentID,DoAutoSendDocs,OnlineReservationText,ManualReservationText,SaveCancelAsNoShow FROM SdVenues WITH (NOLOCK) WHERE SdVenues.VenueID=" + mVenueID.ToString(), myConnection);
				myConnection.Open();
				// ExecuteReader runs after Open because SqlCommand needs an open connection; the
				// reader holds that connection until it is closed.
				reader = loadVenue.ExecuteReader();
				// Read is called once: only the first matching row is used, and no row means no
				// fields beyond InitAll's are set and the result stays false.
				if (reader.Read()) {
					// Column 0 is AccountID; the ordinal comments below follow the same position
					// in the SELECT list.
					mAccountID = Utils.SQLGetId(reader, 0);
					if (!reader.IsDBNull(1)) {
						mName = reader.GetString(1);
					}
					if (!reader.IsDBNull(2)) {
						mTimeArrive = reader.GetString(2);
					}
					else {
						mTimeArrive = "";
					}
					if (!reader.IsDBNull(3)) {
						mTimeDepart = reader.GetString(3);
					}
					else {
						mTimeDepart = "";
					}
					// GetFloat needs a SQL real column; a NULL deposit percentage becomes 50 here.
					if (!reader.IsDBNull(4)) {
						mDepositPercentage = reader.GetFloat(4);
					}
					else {
						mDepositPercentage = 50;
					}
					// GetInt16 needs a smallint column. A NULL gives -30, so mDepositDue can be
					// negative; for example a NULL column leaves mDepositDue at -30 rather than 0.
					if (!reader.IsDBNull(5)) {
						mDepositDue = reader.GetInt16(5);
					}
					else {
						mDepositDue = -30;
					}
					// Calls like this one read a column with no IsDBNull check; a NULL in such a
					// column throws SqlNullValueException, which the outer catch wraps, so the
					// whole load fails rather than taking a default.
					mRoundAccAmnts = reader.GetBoolean(6);
					if (!reader.IsDBNull(7)) {
						mExpiryValue = reader.GetString(7);
					}
					// Column 9 is read next because ordinal 8 in the SELECT list is not copied
					// into any field.
					if (!reader.IsDBNull(9)) {
						mCurrencySymbol = reader.GetString(9);
					}
					else {
						mCurrencySymbol = "";
					}
					// A NULL room count becomes 1, while the site and workstation counts below
					// fall back to 0.
					if (!reader.IsDBNull(10)) {
						mNumberOfRooms = reader.GetInt32(10);
					}
					else {
						mNumberOfRooms = 1;
					}
					if (!reader.IsDBNull(11)) {
						mNumberOfSites = reader.GetInt32(11);
					}
					else {
						mNumberOfSites = 0;
					}
					if (!reader.IsDBNull(12)) {
						mNumberOfWorkstations = reader.GetInt32(12);
					}
					else {
						mNumberOfWorkstations = 0;
					}
					if (!reader.IsDBNull(13)) {
						mSupportType = reader.GetString(13);
					}
					else {
						mSupportType = "";
					}
					if (!reader.IsDBNull(14)) {
						mVersion = reader.GetString(14);
					}
					else {
						mVersion = "";
					}
					if (!reader.IsDBNull(15)) {
						mIsRental = reader.GetBoolean(15);
					}
					else {
						mIsRental = false;
					}
					if (!reader.IsDBNull(16)) {
						mAmountAcquired = reader.GetDecimal(16);
					}
					else {
						mAmountAcquired = 0;
					}
					if (!reader.IsDBNull(17)) {
						mSupportRemarks = reader.GetString(17);
					}
					else {
						mSupportRemarks = "";
					}
					// GetByte needs a tinyint column, GetFloat a real and GetBoolean a bit; a
					// different SQL type throws InvalidCastException instead of converting.
					mAllocDays = reader.GetByte(18);
					mForceDeposit = reader.GetBoolean(19);
					mForceDepositPayment = reader.GetBoolean(20);
					mTomsaPercentage = reader.GetFloat(21);
					mTomsaDisplay = reader.GetBoolean(22);
					mYearEnd = reader.GetByte(23);
					if (!reader.IsDBNull(24)) {
						mExportPath = reader.GetString(24);
					}
					else {
						mExportPath = "";
					}
					// When a child label column is NULL, the field gets a fixed text label such as
					// "Child1", so these labels are never left empty by a NULL.
					if (!reader.IsDBNull(25)) {
						mChild1Text = reader.GetString(25);
					}
					else {
						mChild1Text = "Child1";
					}
					if (!reader.IsDBNull(26)) {
						mChild2Text = reader.GetString(26);
					}
					else {
						mChild2Text = "Child2";
					}
					if (!reader.IsDBNull(27)) {
						mChild3Text = reader.GetString(27);
					}
					else {
						mChild3Text = "Child3";
					}
					// Column 28 is selected as UserLabel but is stored in mReservationText1; its
					// three companions come from columns 51 to 53.
					if (!reader.IsDBNull(28)) {
						mReservationText1 = reader.GetString(28);
					}
					else {
						mReservationText1 = "ReservationText1";
					}
					mLinesToSkip = reader.GetByte(29);
					mPrintStdHeader = reader.GetBoolean(30);
					mAutomateTransactions = reader.GetBoolean(31);
					mRateIncludeTomsa = reader.GetBoolean(32);
					// The image ids at ordinals 33 to 36 all go through Utils.SQLGetId rather than
					// a typed getter.
					mLogoImageID = Utils.SQLGetId(reader, 33);
					mBrochureImageID = Utils.SQLGetId(reader, 34);
					mMapImageID = Utils.SQLGetId(reader, 35);
					mWatermarkImageID = Utils.SQLGetId(reader, 36);
					mPromptReason = reader.GetBoolean(37);
					mDefaultRateNameID = Utils.SQLGetId(reader, 38);
					// From here on some values go to members without the m prefix, such as
					// WebService; their NULL handling is written out inline.
					if (reader.IsDBNull(39))
						WebService = "";
					else
						WebService = reader.GetString(39);
					WebPortNo = Utils.SQLGetId(reader, 40);
					WebCheckIPDelay = Utils.SQLGetId(reader, 41);
					WebPingHostDelay = Utils.SQLGetId(reader, 42);
					// A NULL GUID column becomes Guid.Empty, so callers can compare against
					// Guid.Empty instead of checking for null.
					if (reader.IsDBNull(43))
						WebHolderGUID = Guid.Empty;
					else
						WebHolderGUID = reader.GetGuid(43);
					if (reader.IsDBNull(44))
						WebVenueGUID = Guid.Empty;
					else
						WebVenueGUID = reader.GetGuid(44);
					// Column 45 is selected as WebDescription and stored in TermsAndConditions.
					if (reader.IsDBNull(45))
						TermsAndConditions = "";
					else
						TermsAndConditions = reader.GetString(45);
					mCommAutomate = reader.GetBoolean(46);
					mCommOnInvoice = reader.GetBoolean(47);
					mCommOnAccomOnly = reader.GetBoolean(48);
					mPromptCashup = reader.GetBoolean(49);
					mProtectReports = reader.GetBoolean(50);
					if (!reader.IsDBNull(51)) {
						mReservationText2 = reader.GetString(51);
					}
					else {
						mReservationText2 = "ReservationText2";
					}
					if (!reader.IsDBNull(52)) {
						mReservationText3 = reader.GetString(52);
					}
					else {
						mReservationText3 = "ReservationText3";
					}
					if (!reader.IsDBNull(53)) {
						mReservationText4 = reader.GetString(53);
					}
					else {
						mReservationText4 = "ReservationText4";
					}
					mInvoiceSummarisePackages = reader.GetBoolean(54);
					mInvoiceExclLevyFromPackage = reader.GetBoolean(55);
					mInvoiceShowRateNameAcc = reader.GetBoolean(56);
					// A NULL day-end time becomes the text "8:00"; the value stays a string and is
					// not parsed here.
					if (!reader.IsDBNull(57)) {
						mTimeDayEnd = reader.GetString(57);
					}
					else {
						mTimeDayEnd = "8:00";
					}
					mShowUserTasks = reader.GetBoolean(58);
					mIsLite = reader.GetBoolean(59);
					mResetReserColor = reader.GetBoolean(60);
					mConfDepositPercentage = reader.GetFloat(61);
					mConfPaymentPercentage = reader.GetFloat(62);
					mConfPaymentDue = reader.GetInt16(63);
					mBOSinRES = reader.GetBoolean(64);
					// NULL coordinates become 0 for both latitude and longitude.
					if (reader.IsDBNull(65))
						mLatitude = 0;
					else
						mLatitude = reader.GetDouble(65);
					if (reader.IsDBNull(66))
						mLongitude = 0;
					else
						mLongitude = reader.GetDouble(66);
					mInvoiceShowRateNameNonAcc = reader.GetBoolean(67);
					mIsTrail = reader.GetBoolean(68);
					mBOSinCMS = reader.GetBoolean(69);
					mHasSupport1 = reader.GetBoolean(70);
					// Only the byte value 1 changes mSkinType; any other value keeps the skin type
					// InitAll set. Column 71 must not be NULL because GetByte is called without a
					// check.
					if (reader.GetByte(71) == 1) {
						mSkinType = Enums.SkinTypes.Skin1;
					}
					mSrvPortNo = reader.GetInt32(72);
					// An interface user id of zero or below is replaced by 1, so for example a
					// stored 0 yields 1.
					mInterfaceUserID = Utils.SQLGetId(reader, 73);
					if (mInterfaceUserID <= 0) {
						mInterfaceUserID = 1;
					}
					if (reader.IsDBNull(74))
						mTentativeText = "";
					else
						mTentativeText = reader.GetString(74);
					// A NULL responsible-employee label falls back to "Responsible Employee",
					// unlike the tentative text above, which falls back to an empty string.
					if (reader.IsDBNull(75))
						mResResponsibleText = "Responsible Employee";
					else
						mResResponsibleText = reader.GetString(75);
					mForceRateAsk = reader.GetBoolean(76);
					mActiveOutsInPOS = reader.GetBoolean(77);
					mPrintNotePad = reader.GetBoolean(78);
					mUseDebtors = reader.GetBoolean(79);
					mWlistAsQuotes = reader.GetBoolean(80);
					mDepositDateType = reader.GetInt32(81);
					mDepositAccType = reader.GetInt32(82);
					mDepositLessComm = reader.GetBoolean(83);
					mCancelReservationWithPayments = reader.GetBoolean(84);
					mAllowTransEditAny = reader.GetBoolean(85);
					mAllowTransReverseAny = reader.GetBoolean(86);
					mAllowInvoiceCancel = reader.GetBoolean(87);
					// mUseProductTypeRate is set to true for every loaded venue, whatever the row
					// holds.
					mUseProductTypeRate = true;
					// Column 89 is read next; summary and display settings in this range are read
					// as Int32 values, not booleans.
					mInvoiceSummariseAcc = reader.GetInt32(89);
					if (reader.IsDBNull(90))
						mVenueSupport = "";
					else
						mVenueSupport = reader.GetString(90);
					mPastelCategory = reader.GetByte(91);
					// These contact labels may be replaced later in Load when the contact database
					// is shared.
					if (!reader.IsDBNull(92)) {
						mContactText1 = reader.GetString(92);
					}
					else {
						mContactText1 = "ContactText1";
					}
					if (!reader.IsDBNull(93)) {
						mContactText2 = reader.GetString(93);
					}
					else {
						mContactText2 = "ContactText2";
					}
					mUseOLDDocs = reader.GetBoolean(94);
					mUseHTMLInvoices = reader.GetBoolean(95);
					// Utils.SQLGetString handles the message and header columns; the banking and
					// cancel flags that follow are read as non-null bits.
					mCancellationPolicy = Utils.SQLGetString(reader, 96);
					mInvoiceMessage = Utils.SQLGetString(reader, 97);
					mProFormaMessage = Utils.SQLGetString(reader, 98);
					mDepositMessage = Utils.SQLGetString(reader, 99);
					mWaitlistMessage = Utils.SQLGetString(reader, 100);
					mQuotationMessage = Utils.SQLGetString(reader, 101);
					mInvoiceHeader = Utils.SQLGetString(reader, 102);
					mProFormaHeader = Utils.SQLGetString(reader, 103);
					mDepositHeader = Utils.SQLGetString(reader, 104);
					mWaitlistHeader = Utils.SQLGetString(reader, 105);
					mQuotationHeader = Utils.SQLGetString(reader, 106);
					mInvoiceBanking = reader.GetBoolean(107);
					mProFormaBanking = reader.GetBoolean(108);
					mDepositBanking = reader.GetBoolean(109);
					mWaitlistBanking = reader.GetBoolean(110);
					mQuotationBanking = reader.GetBoolean(111);
					mInvoiceCancel = reader.GetBoolean(112);
					mProFormaCancel = reader.GetBoolean(113);
					mDepositCancel = reader.GetBoolean(114);
					mWaitlistCancel = reader.GetBoolean(115);
					mQuotationCancel = reader.GetBoolean(116);
					mAllowCheckOutWithoutInvoice = reader.GetBoolean(117);
					mAllowSMSWebservice = reader.GetBoolean(118);
					// mInvoiceSummariseNonAcc and mInvoiceDisplayAcc are integer codes; GetInt32
					// throws on NULL in either column.
					mInvoiceSummariseNonAcc = reader.GetInt32(119);
					mInvoiceDisplayAcc = reader.GetInt32(120);
					// Template ids and the timer speed use Utils.SQLGetId, like the other id
					// columns.
					mWordTemplate = Utils.SQLGetId(reader, 121);
					mCRSTimerSpeed = Utils.SQLGetId(reader, 122);
					mCRSActive = reader.GetBoolean(123);
					mDefaultReservationRateNameID = Utils.SQLGetId(reader, 124);
					mPastelDebtorControlAccount = Utils.SQLGetString(reader, 125);
					mPastelGuestControlAccount = Utils.SQLGetString(reader, 126);
					// The enforce flags from ordinal 127 to 144 are read in one run and must all
					// be non-null bits.
					mEnforceContactText1 = reader.GetBoolean(127);
					mEnforceContactText2 = reader.GetBoolean(128);
					mEnforceBussinessSource = reader.GetBoolean(129);
					mEnforceCarReg1 = reader.GetBoolean(130);
					mEnforceEmail = reader.GetBoolean(131);
					mEnforceFax = reader.GetBoolean(132);
					mEnforceFname = reader.GetBoolean(133);
					mEnforceLname = reader.GetBoolean(134);
					mEnforceMobile = reader.GetBoolean(135);
					mEnforceNationality = reader.GetBoolean(136);
					mEnforceReason = reader.GetBoolean(137);
					mEnforceReservationText1 = reader.GetBoolean(138);
					mEnforceReservationText2 = reader.GetBoolean(139);
					mEnforceReservationText3 = reader.GetBoolean(140);
					mEnforceReservationText4 = reader.GetBoolean(141);
					mEnforceType = reader.GetBoolean(142);
					mEnforceVoucherNumber = reader.GetBoolean(143);
					mEnforceTelNo = reader.GetBoolean(144);
					// A negative value from Utils.SQLGetId is clamped to 0, so for example -1
					// becomes 0 while 0 and positive values pass through.
					mInvoiceDisplayNonAcc = Utils.SQLGetId(reader, 145);
					if (mInvoiceDisplayNonAcc < 0) {
						mInvoiceDisplayNonAcc = 0;
					}
					// Both description columns are read with GetString and no NULL check, so a
					// NULL in either throws and aborts the load.
					mInvoiceDescAcc = reader.GetString(146);
					mInvoiceDescNonAcc = reader.GetString(147);
					mCRSAddress = Utils.SQLGetString(reader, 148);
					mMaxGuests = Utils.SQLGetId(reader, 149);
					// tmpStr has no local declaration, so it is a member of the class and keeps
					// the last split text after Load returns.
					tmpStr = "";
					tmpStr = Utils.SQLGetString(reader, 150);
					// Split(',') turns the comma-separated text into entries, for example "a,b"
					// into two; AddRange appends them to the list as it stands after InitAll,
					// without trimming spaces.
					mLocation.AddRange(tmpStr.Split(','));
					mVenueType = Utils.SQLGetString(reader, 151);
					mSinglesFrom = Utils.SQLGetDecimal(reader, 152);
					mDormsFrom = Utils.SQLGetDecimal(reader, 153);
					mSharingFrom = Utils.SQLGetDecimal(reader, 154);
					mChildPolicy = Utils.SQLGetString(reader, 155);
					mStarGrading = Utils.SQLGetId(reader, 156);
					mWebDescriptionShort = Utils.SQLGetString(reader, 157);
					mAttractions = Utils.SQLGetString(reader, 158);
					mEventsActivities = Utils.SQLGetString(reader, 159);


					tmpStr = "";
					tmpStr = Utils.SQLGetString(reader, 160);
					// The facilities list uses the same comma split as the location list above.
					mFacilitiesProvided.AddRange(tmpStr.Split(','));

					mLanguagesSpoken = Utils.SQLGetString(reader, 161);
					mDirections = Utils.SQLGetString(reader, 162);
					mWebCancellationPolicy = Utils.SQLGetString(reader, 163);
					mDistFromAirport = Utils.SQLGetString(reader, 164);
					mAirportName = Utils.SQLGetString(reader, 165);

					tmpStr = "";
					tmpStr = Utils.SQLGetString(reader, 166);
					// External websites are split the same way, one entry per comma-separated
					// part.
					mExtWebsites.AddRange(tmpStr.Split(','));

					mMainImageID = Utils.SQLGetId(reader, 167);
					mSmallImageID = Utils.SQLGetId(reader, 168);
					mRoomsImageID = Utils.SQLGetId(reader, 169);
					mFacilitiesImageID = Utils.SQLGetId(reader, 170);

					// When NULL, the primary tax code defaults to 1 and the long-stay tax code to
					// 7; ordinals 171 to 189 sit before this point in the SELECT list and are not
					// copied here.
					mPrimaryTaxCode = reader.IsDBNull(190) ? 1 : reader.GetInt32(190);
					mLongStayTaxCode = reader.IsDBNull(191) ? 7 : reader.GetInt32(191);

					mGDCCharacter = Utils.SQLGetString(reader, 192);
					// An empty or NULL value, or the single character "?", is turned into "D", so
					// mGDCCharacter always ends up non-empty.
					if (string.IsNullOrEmpty(mGDCCharacter)) {
						mGDCCharacter = "D";
					} else if (mGDCCharacter == "?")
						mGDCCharacter = "D";
					mInvoiceDisplayPayExp = reader.GetInt32(193);
					mInvoiceSummarisePayExp = reader.GetInt32(194);


					mRecordInternetPayments = reader.GetBoolean(195);
					mAllowCheckOutWithBalance = reader.GetBoolean(196);

					if (!reader.IsDBNull(197)) {
						// The CMS arrival and departure times are trimmed, unlike TimeArrive and
						// TimeDepart above, so padding in the column is removed only here.
						mCMSTimeArrive = reader.GetString(197).Trim();
					}
					else {
						mCMSTimeArrive = "";
					}
					if (!reader.IsDBNull(198)) {
						mCMSTimeDepart = reader.GetString(198).Trim();
					}
					else {
						mCMSTimeDepart = "";
					}
					mInvoiceDetailedAccConfDesc = reader.GetBoolean(199);
					mCMSStartMonday = reader.GetBoolean(200);
					mInvoiceFormat = reader.GetInt32(201);

					mForceTaxSelection = reader.GetBoolean(202);
					mShowSubTotals = reader.GetBoolean(203);
					mShowCustomHeader = reader.GetBoolean(204);
					mKeyCardHostName = Utils.SQLGetString(reader, 205);
					// A NULL port number becomes 3015.
					mKeyCardPortNumber = reader.IsDBNull(206) ? 3015 : reader.GetInt32(206);
					// The key card reads pass a third argument to Utils.SQLGetString, unlike the
					// two-argument reads elsewhere in this method.
					mKeyCardUserGroup = Utils.SQLGetString(reader, 207, "Guest");
					mKeyCardUserType = Utils.SQLGetString(reader, 208, "Guest");
					mKeyCardLicenseCode = Utils.SQLGetString(reader, 209, "<KEYCARD_LICENSE_CODE>");
					mKeyCardApplicationName = Utils.SQLGetString(reader, 210, "Lordalia");
					mAutomateTransactionsAtDayEnd = reader.GetBoolean(211);
					mGenerateAllDays = reader.GetBoolean(212);
					mDepositAccomOnly = reader.GetBoolean(213);
					mConfDepositAccomConfOnly = reader.GetBoolean(214);
					// The pattern of IsDBNull followed by && GetBoolean turns a NULL bit into
					// false without throwing, since GetBoolean is only reached when the column
					// holds a value.
					mActivateSurveyInterface = !reader.IsDBNull(215) && reader.GetBoolean(215);
					// Column 216 is skipped.
					mInvoiceSummarisePackagesByDay = reader.GetBoolean(217);
					mGenAccommFromRates = reader.GetBoolean(218);
					mActivateMajesticInterface = !reader.IsDBNull(219) && reader.GetBoolean(219);
					mContactDatabaseServer = Utils.SQLGetString(reader, 220);
					mContactDatabaseName = Utils.SQLGetString(reader, 221);
					mAddressWorkAddress = Utils.SQLGetString(reader, 222);
					mAddressWorkCity = Utils.SQLGetString(reader, 223);
					mAddressWorkProv = Utils.SQLGetString(reader, 224);
					mAddressWorkCode = Utils.SQLGetString(reader, 225);
					mAddressWorkCntryID = Utils.SQLGetId(reader, 226);
					mAddressPostalAddress = Utils.SQLGetString(reader, 227);
					mAddressPostalCity = Utils.SQLGetString(reader, 228);
					mAddressPostalProv = Utils.SQLGetString(reader, 229);
					mAddressPostalCode = Utils.SQLGetString(reader, 230);
					mAddressPostalCntryID = Utils.SQLGetId(reader, 231);
					mCompanyRegNo = Utils.SQLGetString(reader, 232);
					mVATRegNo = Utils.SQLGetString(reader, 233);
					mTelBusiness = Utils.SQLGetString(reader, 234);
					mTelAfterHours = Utils.SQLGetString(reader, 235);
					mTelFax = Utils.SQLGetString(reader, 236);
					mEmailManager = Utils.SQLGetString(reader, 237);
					mWebSite = Utils.SQLGetString(reader, 238);
					mCCardTypeID = Utils.SQLGetId(reader, 239);
					// The card columns are only assigned when not NULL, so a NULL leaves the value
					// InitAll set.
					if (!reader.IsDBNull(240)) {
						mCCardNumber = reader.GetString(240);
					}
					if (!reader.IsDBNull(241)) {
						mCCardHolderName = reader.GetString(241);
					}
					if (!reader.IsDBNull(242)) {
						mCCardCVVCode = reader.GetString(242);
					}
					if (!reader.IsDBNull(243)) {
						// The expiry month must be a tinyint and the year a smallint to pass
						// GetByte and GetInt16.
						mCCardExpMonth = reader.GetByte(243);
					}
					if (!reader.IsDBNull(244)) {
						mCCardExpYear = reader.GetInt16(244);
					}
					mBankAccountTypeID = Utils.SQLGetId(reader, 245);
					mBankName = Utils.SQLGetString(reader, 246);
					mBankBranchName = Utils.SQLGetString(reader, 247);
					mBankBranchCode = Utils.SQLGetString(reader, 248);
					mBankAccountHolder = Utils.SQLGetString(reader, 249);
					mBankAccountNumber = Utils.SQLGetString(reader, 250);
					mBankSwiftCode = Utils.SQLGetString(reader, 251);
					// A NULL block flag reads as false, using the same guarded pattern as ordinal
					// 215.
					mBlockPos = (!reader.IsDBNull(252) && reader.GetBoolean(252));
					mAccountNumber = Utils.SQLGetString(reader, 253);
					// The conference deposit due is a smallint read with no NULL check, unlike
					// mDepositDue near the top, which defaults to -30.
					mConfDepositDue = reader.GetInt16(254);
					mCompanyName = Utils.SQLGetString(reader, 255);
					mMerchantNumber = Utils.SQLGetString(reader, 256);
					// Ordinal 258 follows 256 because ordinal 257 in the list is not copied into
					// any field.
					mEnforceOnlineModeOfTravel = reader.GetBoolean(258);
					mEnforceOnlineBusinessSource = reader.GetBoolean(259);
					mDefaultCountryID = reader.GetInt32(260);
					mDefaultTitleID = reader.GetInt32(261);
					mProtectInvoices = reader.GetBoolean(262);
					mForceCashupsBeforeDayEnd = reader.GetBoolean(263);
					mDayEndPaymentsByCaptureDate = reader.GetBoolean(264);
					mShowSummary = reader.GetBoolean(265);
					// The levy heading is read with a fallback argument of "Levy".
					mLevyHeading = Utils.SQLGetString(reader, 266, "Levy");
					mSurveyEmailAddress = Utils.SQLGetString(reader, 267);
					mSurveyActive = reader.GetBoolean(268);
					mSurveyManualControl = reader.GetBoolean(269);
					mEnforceOnCheckIn = reader.GetBoolean(270);
					mDrawStockFromMainStorage = reader.GetBoolean(271);
					mVenueBackupSetting = Utils.SQLGetId(reader, 272);
					// Dates go through Utils.SQLGetDateTime, as the renovation dates do further
					// down.
					mLastBackupDate = Utils.SQLGetDateTime(reader, 273);
					mEnforceProvinceState = reader.GetBoolean(274);
					mInvoiceSummarisePackagesByReservation = reader.GetBoolean(275);
					mInvoiceSummarisePOSTrans = reader.GetBoolean(276);
					mBirthdayMessage = Utils.SQLGetString(reader, 277);
					mBirthdayEmailSubject = Utils.SQLGetString(reader, 278);
					mAnniversaryMessage = Utils.SQLGetString(reader, 279);
					mAnniversaryEmailSubject = Utils.SQLGetString(reader, 280);
					mSmallRemarksBox = reader.GetBoolean(281);
					mConvertCustomDocsPDF = reader.GetBoolean(282);
					mEstID = Utils.SQLGetId(reader, 283);
					meGuestSurvUID = Utils.SQLGetId(reader, 284);
					meGuestSurvPDW = Utils.SQLGetString(reader, 285);

					mManageByInvoiceControl = reader.GetBoolean(286);

					// NULL tax codes default to 0 for zero rated, 8 for standard accommodation and
					// 4 for bad debt; ordinal 287 sits before these and is not copied here.
					mZeroRatedTaxCode = reader.IsDBNull(288) ? 0 : reader.GetInt32(288);
					mStandardAccommodationTaxCode = reader.IsDBNull(289) ? 8 : reader.GetInt32(289);

					mBadDebtTaxCode = reader.IsDBNull(290) ? 4 : reader.GetInt32(290);

					mAccountingSystem = Utils.SQLGetId(reader, 291);
					mUsePastelLiveSystem = reader.GetBoolean(292);

					mPastelGLSupplierCode = Utils.SQLGetString(reader, 293);
					mPastelGLSupplierDescription = Utils.SQLGetString(reader, 294);
					mPastelSupplierItemID = Utils.SQLGetId(reader, 295);
					mPastelSupplierTaxID = Utils.SQLGetId(reader, 296);
					mPastelCashSaleID = Utils.SQLGetId(reader, 297);
					mPastelCompanyID = Utils.SQLGetId(reader, 298);
					mPastelCreateItemID = Utils.SQLGetId(reader, 299);
					mPastelCustomerCatCash = Utils.SQLGetId(reader, 300);
					mPastelCustomerCatGuest = Utils.SQLGetId(reader, 301);
					mPastelCustomerCatCompany = Utils.SQLGetId(reader, 302);
					mAutomatedEmailMessage = Utils.SQLGetString(reader, 303);
					mPastelExludeSuppliersGRVs = reader.GetBoolean(304);
					mRevinateUsername = Utils.SQLGetString(reader, 305);
					mRevinatePassword = Utils.SQLGetString(reader, 306);
					mEverlyticAPIKey = Utils.SQLGetString(reader, 307);
					mEverlyticUserName = Utils.SQLGetString(reader, 308);
					mPostSummary = reader.GetBoolean(309);
					mPayNowID = Utils.SQLGetId(reader, 310);
					mPastelGuestControlID = Utils.SQLGetId(reader, 311);
					mDisallowUpgrade = reader.GetBoolean(312);
					mSageUserName = Utils.SQLGetString(reader, 313);
					mSagePassword = Utils.SQLGetString(reader, 314);
					// These two item ids default to 0 on NULL through inline checks rather than
					// Utils.SQLGetId.
					mPastelAccommodationTaxItemID = reader.IsDBNull(315) ? 0 : reader.GetInt32(315);
					mPastelZeroTaxItemID = reader.IsDBNull(316) ? 0 : reader.GetInt32(316);
					mPastelExcludePayments = reader.GetBoolean(317);

					mPermitInHouseCheckedOutOnly = reader.GetBoolean(318);

					mKeyCardProviderID = reader.GetInt32(319);
					mIndemnityText = Utils.SQLGetString(reader, 320);

					mCMSAutomateAccomChg = reader.GetBoolean(321);

					mRequestBackup = reader.GetBoolean(322);

					mActivateForeignCurrency = reader.GetBoolean(323);
					mAlternativeCurrencyName = Utils.SQLGetString(reader, 324);

					mFixCommission = reader.GetBoolean(325);
					mGOAText = Utils.SQLGetString(reader, 326);
					mGOSMsgCellNo = Utils.SQLGetString(reader, 327);
					mLordalia_eGuestText = Utils.SQLGetString(reader, 328);

					mInvoicePackage = reader.GetBoolean(329);
					mProFormaPackage = reader.GetBoolean(330);
					mDepositPackage = reader.GetBoolean(331);
					mWaitlistPackage = reader.GetBoolean(332);
					mQuotationPackage = reader.GetBoolean(333);

					mIgnoreDatesOnCheckInAppSearch = reader.GetBoolean(334);

					mPastelGLDepositCode = Utils.SQLGetString(reader, 335);
					mPastelGLDepositDescription = Utils.SQLGetString(reader, 336);

					// Each of the three replicate option values falls back to 0 when NULL.
					mReplicateOptionsMaster = reader.IsDBNull(337) ? 0 : reader.GetInt32(337);
					mReplicateOptionsSlave1 = reader.IsDBNull(338) ? 0 : reader.GetInt32(338);
					mReplicateOptionsSlave2 = reader.IsDBNull(339) ? 0 : reader.GetInt32(339);

					mCancellationPolicyConference = Utils.SQLGetString(reader, 340);
					mAdminFirstName = Utils.SQLGetString(reader, 341);
					mAdminLastName = Utils.SQLGetString(reader, 342);

					mWebCancellationPolicy2 = Utils.SQLGetString(reader, 343);
					mPetsPolicy = Utils.SQLGetString(reader, 344);
					mChildPolicy2 = Utils.SQLGetString(reader, 345);

					mGuestIdentification = reader.GetBoolean(346);
					mInformArrivalTime = reader.GetBoolean(347);
					mRenovation = reader.GetBoolean(348);
					mPayBeforeStay = reader.GetBoolean(349);
					mSecurityDeposit = reader.GetBoolean(350);
					mSecurityDepositAmount = Utils.SQLGetDecimal(reader, 351);

					mAirportCode = Utils.SQLGetString(reader, 352);
					mTransportPrice = Utils.SQLGetDecimal(reader, 353);
					mJourneyTime = Utils.SQLGetString(reader, 354);
					mTransportArranged = reader.GetBoolean(355);
					mTransportType = Utils.SQLGetString(reader, 356);

					mTattooRestriction = reader.GetBoolean(357);
					mRenovationFrom = Utils.SQLGetDateTime(reader, 358);
					mRenovationTo = Utils.SQLGetDateTime(reader, 359);
					mHasRestaurant = reader.GetBoolean(360);
					mBreakfastPrice = Utils.SQLGetDecimal(reader, 361);
					mReportServers = Utils.SQLGetString(reader, 362);

					mDefaultConferenceRateNameID = Utils.SQLGetId(reader, 363);
					// A NULL calendar view becomes 1.
					mDefaultCMSCalenderView = reader.IsDBNull(364) ? 1 : reader.GetInt32(364);
					mEnforceOnlineMobileNo = reader.GetBoolean(365);
					mEnforceOnlineTelNo = reader.GetBoolean(366);
					mEnforceOnlineAddress = reader.GetBoolean(367);
					mEnforceOnlineNationality = reader.GetBoolean(368);
					mShowOnlineModeOfTravel = reader.GetBoolean(369);
					mShowOnlineBusinessSource = reader.GetBoolean(370);
					mShowOnlineMobileNo = reader.GetBoolean(371);
					mShowOnlineTelNo = reader.GetBoolean(372);
					mShowOnlineAddress = reader.GetBoolean(373);
					mShowOnlineNationality = reader.GetBoolean(374);
					// The EAN code is read as an id, so it goes through Utils.SQLGetId like the
					// other numeric ids.
					mScaleEANCode = Utils.SQLGetId(reader, 375);

					mESDActive = reader.GetBoolean(376);

					// Document formats for pro forma, quotation, waitlist and deposit are integer
					// codes and must be non-null.
					mProformaFormat = reader.GetInt32(377);
					mQuotationFormat = reader.GetInt32(378);
					mWaitlistFormat = reader.GetInt32(379);
					mDepositFormat = reader.GetInt32(380);

					mWordInvoiceTemplate = Utils.SQLGetId(reader, 381);
					mWordProformaTemplate = Utils.SQLGetId(reader, 382);
					mWordDepositTemplate = Utils.SQLGetId(reader, 383);
					mWordQuotationTemplate = Utils.SQLGetId(reader, 384);
					mWordWaitlistTemplate = Utils.SQLGetId(reader, 385);

					mCalendarDisplay = Utils.SQLGetString(reader, 386);

					mServerNo = Utils.SQLGetId(reader, 387);

					mSingleGroupContact = (reader.GetBoolean(388));
					mPastelExpensesCode = Utils.SQLGetString(reader, 389);

					mPermitActiveOutDayEnd = ((reader.GetBoolean(390)));

					mForceDayEndDays = Utils.SQLGetId(reader, 391);

					mPastelExpensesDescription = Utils.SQLGetString(reader, 392);
					mPastelCOSCode = Utils.SQLGetString(reader, 393);
					mPastelCOSDescription = Utils.SQLGetString(reader, 394);

					// IPAddress.TryParse writes its result straight into mPOSRemoteRes.IPAddress,
					// which must therefore be a field, not a property, to be passed as out. The
					// boolean result is ignored, so text that does not parse leaves IPAddress null
					// rather than raising an error.
					IPAddress.TryParse(Utils.SQLGetString(reader, 395), out mPOSRemoteRes.IPAddress);
					mPOSRemoteRes.PostCasualSales = reader.GetBoolean(396);
					mPersonalInfoAuthText = Utils.SQLGetString(reader, 397);
					mMarketingAuthText = Utils.SQLGetString(reader, 398);

					mInvoiceSummarisePackagesByPax = reader.GetBoolean(399);

					mAutoCancelReservations = !reader.IsDBNull(400) && reader.GetBoolean(400);

					// Meal times are kept as strings; NULLs become "10:00:00" for breakfast end,
					// "17:59:59" for lunch end and "18:00:00" to "23:59:59" for dinner.
					if (!reader.IsDBNull(401)) {
						mBreakfastEndTime = reader.GetString(401);
					}
					else {
						mBreakfastEndTime = "10:00:00";
					}

					if (!reader.IsDBNull(402)) {
						mLunchEndTime = reader.GetString(402);
					}
					else {
						mLunchEndTime = "17:59:59";
					}

					if (!reader.IsDBNull(403)) {
						mDinnerStartTime = reader.GetString(403);
					}
					else {
						mDinnerStartTime = "18:00:00";
					}

					if (!reader.IsDBNull(404)) {
						mDinnerEndTime = reader.GetString(404);
					}
					else {
						mDinnerEndTime = "23:59:59";
					}

					mPostSummaryTotals = reader.GetBoolean(405);

					// Each of the four GUID columns from ordinal 406 to 410 maps NULL to
					// Guid.Empty with the conditional operator.
					mPastelDebtorControlGuid = (!reader.IsDBNull(406) ? reader.GetGuid(406) : Guid.Empty);
					mPastelCashSaleGuid = (!reader.IsDBNull(407) ? reader.GetGuid(407) : Guid.Empty);
					mPastelAccommodationTaxItemCode = Utils.SQLGetString(reader, 408);
					mPastelSupplierItemGuid = (!reader.IsDBNull(409) ? reader.GetGuid(409) : Guid.Empty);
					mPastelCreateItemGuid = (!reader.IsDBNull(410) ? reader.GetGuid(410) : Guid.Empty);

					mBookingComVenueName = Utils.SQLGetString(reader, 411);

					mSecurityDepositCollectMethod = Utils.SQLGetString(reader, 412);
					mSecurityDepositCollectWhen = Utils.SQLGetString(reader, 413);
					mSecurityDepositCollectNumDays = Utils.SQLGetId(reader, 414);
					mSecurityDepositReturnMethod = Utils.SQLGetString(reader, 415);
					mSecurityDepositReturnWhen = Utils.SQLGetString(reader, 416);

					mEnforceOnlineIDPassport = reader.GetBoolean(417);
					mShowOnlineIDPassport = reader.GetBoolean(418);

					mPastelPayoutSuppAccountID = Utils.SQLGetId(reader, 419);



					AllowDuplicateKeyCards = reader.GetBoolean(420);

					ShowRatePDF = reader.GetBoolean(421);

					// Utils.SQLGetLongId is used where the id column is wider than the ones
					// Utils.SQLGetId reads.
					PayGateCompanyID = Utils.SQLGetLongId(reader, 422);
					PayGatePassword = Utils.SQLGetString(reader, 423);

					mCMSAutomateConfChg = reader.GetBoolean(424);

					ZapperMerchantID = Utils.SQLGetLongId(reader, 425);
					ZapperIP = Utils.SQLGetString(reader, 426);
					ZapperPort = Utils.SQLGetId(reader, 427);
					// Token and key are GUIDs and fall back to Guid.Empty on NULL.
					ZapperToken = (reader.IsDBNull(428) ? Guid.Empty : reader.GetGuid(428));
					ZapperKey = (reader.IsDBNull(429) ? Guid.Empty : reader.GetGuid(429));
					ZapperCurrencyID = Utils.SQLGetId(reader, 430);
					ZapperSiteID = Utils.SQLGetLongId(reader, 431);

					AutoMoveTempBookings = reader.GetBoolean(432);

					mAllocateSupervisorPaymentsToWaiter = reader.GetBoolean(433);

					BDCReviewUserID = Utils.SQLGetId(reader, 434);

					// The cast unboxes the object from GetValue, so it succeeds only when the
					// column is a SQL real, which comes back as Single; a float column comes back
					// as Double and throws InvalidCastException. A NULL score gives 0.
					ReviewTotalScore = reader.IsDBNull(435) ? 0 : (float)reader.GetValue(435);
					ReviewCleanScore = reader.IsDBNull(436) ? 0 : (float)reader.GetValue(436);
					ReviewLocationScore = reader.IsDBNull(437) ? 0 : (float)reader.GetValue(437);
					ReviewComfortScore = reader.IsDBNull(438) ? 0 : (float)reader.GetValue(438);
					ReviewValueScore = reader.IsDBNull(439) ? 0 : (float)reader.GetValue(439);

					PreventNonZeroCutCard = reader.GetBoolean(440);

					mEmployeeDoNotify = !reader.IsDBNull(441) && reader.GetBoolean(441);
					// The explicit IsDBNull check makes a NULL notify id -1 whatever
					// Utils.SQLGetId would return for it.
					mEmployeeNotifyID = reader.IsDBNull(442) ? -1 : Utils.SQLGetId(reader, 442);

					mAutoSendAccomConfirmation = !reader.IsDBNull(443) && reader.GetBoolean(443);
					mAutoSendConfConfirmation = !reader.IsDBNull(444) && reader.GetBoolean(444);

					mAutoInvoiceBanking = !reader.IsDBNull(445) && reader.GetBoolean(445);
					mAutoInvoicePackage = !reader.IsDBNull(446) && reader.GetBoolean(446);
					mAutoInvoiceCancel = !reader.IsDBNull(447) && reader.GetBoolean(447);

					mBookingcomMessage = reader.IsDBNull(448) ? "" : Utils.SQLGetString(reader, 448);

					// The four confirmation document ids use the same rule, so -1 means the column
					// was NULL.
					mConfirmGuestDocumentID = reader.IsDBNull(449) ? -1 : Utils.SQLGetId(reader, 449);
					mConfirmCompanyDocumentID = reader.IsDBNull(450) ? -1 : Utils.SQLGetId(reader, 450);
					mConfirmGroupGuestDocumentID = reader.IsDBNull(451) ? -1 : Utils.SQLGetId(reader, 451);
					mConfirmGroupCompanyDocumentID = reader.IsDBNull(452) ? -1 : Utils.SQLGetId(reader, 452);

					mDoAutoSendDocs = !reader.IsDBNull(453) && reader.GetBoolean(453);

					// Both reservation texts become an empty string on NULL through the explicit
					// check before Utils.SQLGetString.
					mOnlineReservationText = reader.IsDBNull(454) ? "" : Utils.SQLGetString(reader, 454);
					mManualReservationText = reader.IsDBNull(455) ? "" : Utils.SQLGetString(reader, 455);

					// Ordinal 456 is the last column in the SELECT list; a new column must be
					// appended after it and read after this line.
					SaveCancelAsNoShow = !reader.IsDBNull(456) && reader.GetBoolean(456);

					// Reached only when every read above succeeded, so true means the whole row
					// was copied.
					iLoadSuccess = true;
				}
				// The reader must be closed before another command runs on the same connection,
				// since a SqlConnection without multiple active result sets allows only one open
				// reader at a time.
				reader.Close();

				// This runs whether or not a row was found; an exception from it goes to the outer
				// catch and makes Load throw.
				mConfInvoiceSetup.Load();

				///// Get Contact Details
				if (this.ShareContactDatabase()) {
					try {
						// The table name comes from GarletorCache.GetSharedTableName, and the
						// filter takes any venue with a positive id, so only the first row the
						// server returns supplies the labels.
						SqlCommand loadContactVenue = new SqlCommand("SELECT ContactText1, ContactText2 FROM " + GarletorCache.GetSharedTableName("SdVenues") + " WHERE SdVenues.VenueID>0", myConnection);
						reader = loadContactVenue.ExecuteReader();
						// If the shared table has no matching row, the labels from the main query
						// are kept unchanged.
						if (reader.Read()) {
							// A NULL label falls back to "ContactText1" or "ContactText2", the
							// same defaults used for the main row.
							if (!reader.IsDBNull(0)) {
								mContactText1 = reader.GetString(0);
							}
							else {
								mContactText1 = "ContactText1";
							}
							if (!reader.IsDBNull(1)) {
								mContactText2 = reader.GetString(1);
							}
							else {
								mContactText2 = "ContactText2";
							}
						}
						reader.Close();
					} catch (Exception ex) {
						Utils.WriteLog(ex, Utils.LogType.Error);
						myConnection.Close();
					}
				}

				// Close is also reached after the inner catch has already closed the connection;
				// SqlConnection.Close can be called more than once without raising an exception.
				myConnection.Close();
			} catch (Exception ex) {
				myConnection.Close();
				Utils.WriteLog(ex, Utils.LogType.Error);
				throw new Exception("Could not load details for VenueID=" + mVenueID.ToString(), ex);
			}
			// False here means no row existed for the id, as opposed to an error, which throws.
			return iLoadSuccess;
		}
	}
}
