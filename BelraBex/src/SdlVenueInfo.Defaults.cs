/*
 * Sets starting values for a venue's settings and answers two questions from them. The constructor
 * first gives each field it lists a default, then calls InitAll when the venue ID is 0 and Load
 * for any other ID. InitAll rewrites a large overlapping set of fields. Where the two disagree,
 * the InitAll value is the one a new blank venue ends up with; the day-end automation flag, the
 * accounting system and the cancellation policy text are examples. Fields that InitAll never
 * mentions, such as the arrival and departure times, the deposit due values and the venue name,
 * keep the constructor's values. AutomateTransactions combines a reservation's state with the
 * automation flags, and ShareContactDatabase compares the configured contact database name with
 * the current one.
 */
using System;
using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdlVenueInfo
    {
        /// <summary>
        /// Builds a venue in two stages: it fills in the defaults below, then passes pVenueID on. A
        /// value of 0 runs InitAll over the same object, and any other value runs Load. pVenueID is
        /// not written to mVenueID here; the assignment below always stores 1, and InitAll sets it
        /// to 0 when pVenueID is 0.
        /// </summary>
        public SdlVenueInfo(int pVenueID)
        {
            // The default application set comes from a shared value cast to the enum, and InitAll
            // repeats the same cast, so both paths start with identical applications.
            mVenueApps = (Enums.ShAppTypes)LanteLio.SdlSerial.defaultApps;
            mIDPrefix = -1;
            mBOSinRES = true;
            mBOSinCMS = true;
            mSingleGroupContact = true;
            mVenueSupport = "00,";
            // This 1 survives only until the branch at the end of the constructor; InitAll
            // replaces it with 0 for a blank venue.
            mVenueID = 1;
            // All eight image IDs start at -1, and InitAll assigns the same -1 values, so the
            // constructed and the reset state agree on images.
            mLogoImageID = -1;
            mBrochureImageID = -1;
            mMapImageID = -1;
            mWatermarkImageID = -1;
            mMainImageID = -1;
            mSmallImageID = -1;
            mRoomsImageID = -1;
            mFacilitiesImageID = -1;
            mServerNo = -1;
            // These four times are plain hour:minute strings without seconds, unlike the meal
            // window strings further down, which include seconds. Any code that parses them has to
            // accept both shapes. InitAll leaves all five time fields alone.
            mTimeArrive = "12:00";
            mTimeDepart = "10:30";
            mTimeDayEnd = "08:00";
            mCMSTimeArrive = "07:00";
            mCMSTimeDepart = "20:00";
            // The deposit and conference due values are set only here. InitAll resets the
            // percentages but not these due values, so they keep these numbers after a reset.
            mDepositDue = -30;
            mDepositAccType = -1;
            mConfDepositPercentage = 15;
            mConfDepositDue = -30;
            mConfPaymentPercentage = 15;
            mConfPaymentDue = -30;
            mDefaultRateNameID = -1;
            mDefaultReservationRateNameID = -1;
            mDefaultConferenceRateNameID = -1;
            // InitAll sets mTomsaDisplay again but never touches mRateIncludeTomsa, so the second
            // flag keeps this true after a reset.
            mTomsaDisplay = true;
            mRateIncludeTomsa = true;
            mCurrencySymbol = "";
            mInterfaceUserID = 1;
            // Seven allocation days is the same value InitAll assigns, so both paths agree on it.
            mAllocDays = 7;
            mExportPath = "";
            mYearEnd = 2;
            mPrimaryTaxCode = 1;
            mLongStayTaxCode = 7;
            mStandardAccommodationTaxCode = 8;
            mBadDebtTaxCode = 4;
            mGDCCharacter = "D";
            mPastelDebtorControlAccount = "";
            mPastelGuestControlAccount = "";
            mPastelGLSupplierCode = "";
            mPastelExpensesCode = "";
            mPastelExpensesDescription = "";
            mPastelCOSCode = "";
            mPastelCOSDescription = "";
            mPastelGLSupplierDescription = "";
            mPastelGLDepositCode = "";
            mPastelGLDepositDescription = "";
            // Most accounting IDs start at -1 here. InitAll then sets mAccountingSystem to 0 and
            // mPastelSupplierTaxID to 1000, so a blank venue ends up with those values rather than
            // -1. The other IDs in this group stay at -1 either way.
            mAccountingSystem = -1;
            mPastelSupplierItemID = -1;
            mPastelSupplierTaxID = -1;
            mPastelCashSaleID = -1;
            mPastelCreateItemID = -1;
            mPastelCompanyID = -1;
            mPastelCustomerCatCash = -1;
            mPastelCustomerCatGuest = -1;
            mPastelCustomerCatCompany = -1;
            mPastelGuestControlID = -1;
            mPastelExcludePayments = true;
            mPermitInHouseCheckedOutOnly = true;
            mPermitActiveOutDayEnd = true;
            mKeyCardProviderID = 2;
            mWordTemplate = 1;
            mCRSTimerSpeed = 5;
            mSkinType = Enums.SkinTypes.Skin1;
            mChild1Text = "Child1";
            mChild2Text = "Child2";
            mChild3Text = "Child3";
            mReservationText1 = "ReservationText1";
            mReservationText2 = "ReservationText2";
            mReservationText3 = "ReservationText3";
            mReservationText4 = "ReservationText4";
            mContactText1 = "ContactText1";
            mContactText2 = "ContactText2";
            // The rule switches from here down are mostly on. InitAll repeats them, except where
            // it lists its own value.
            mUseHTMLInvoices = true;
            mCancellationPolicy = "";
            mCancellationPolicyConference = "";
            mInvoiceMessage = "";
            mProFormaMessage = "";
            mDepositMessage = "";
            mWaitlistMessage = "";
            mQuotationMessage = "";
            mInvoiceHeader = "";
            mProFormaHeader = "";
            mDepositHeader = "";
            mWaitlistHeader = "";
            mQuotationHeader = "";
            mCalendarDisplay = "";
            mAllowCheckOutWithoutInvoice = true;
            mPrintStdHeader = true;
            // With both automation flags true, AutomateTransactions returns Always and never
            // reaches the day-end check. InitAll later turns the day-end flag off. That difference
            // only shows if mAutomateTransactions is switched off afterwards.
            mAutomateTransactions = true;
            mAutomateTransactionsAtDayEnd = true;
            mPromptReason = true;
            mCancelReservationWithPayments = true;
            mAllowTransEditAny = true;
            mAllowTransReverseAny = true;
            mAllowInvoiceCancel = true;
            mUseProductTypeRate = true;
            mResetReserColor = true;
            mInvoiceDescAcc = "Accommodation";
            mInvoiceDescNonAcc = "Extras";
            // mInvoiceSummarisePackagesByReservation is set only here. InitAll leaves it true and
            // instead sets a ByPax flag that this constructor never assigns.
            mInvoiceSummarisePackages = true;
            mInvoiceSummarisePackagesByDay = true;
            mInvoiceDetailedAccConfDesc = true;
            mInvoiceSummarisePackagesByReservation = true;
            // The summarise and display levels match InitAll: 2 for accommodation,
            // non-accommodation and summarised payments, and 1 for displayed payments.
            mInvoiceSummariseAcc = 2;
            mInvoiceSummariseNonAcc = 2;
            mInvoiceSummarisePayExp = 2;
            mInvoiceDisplayAcc = 2;
            mInvoiceDisplayNonAcc = 2;
            mInvoiceDisplayPayExp = 1;
            // InitAll never assigns mName, so a venue built with ID 0 keeps this demonstration
            // name.
            mName = "Demonstration Lodge";
            mExpiryValue = "";
            mNumberOfRooms = 1;
            mSupportType = "";
            mVersion = "";
            mSupportRemarks = "";
            mForceRateAsk = true;
            mTentativeText = "Tentative";
            mResResponsibleText = "Responsible Employee";
            mCommAutomate = true;
            mCommOnInvoice = true;
            mCommOnAccomOnly = true;
            // The service and web ports, the delay values and the empty GUIDs are repeated
            // verbatim in InitAll.
            mSrvPortNo = 1500;
            mWebService = "";
            mTermsAndConditions = "";
            mWebPortNo = 8000;
            mWebCheckIPDelay = 5;
            mWebPingHostDelay = 1;
            mWebHolderGUID = Guid.Empty;
            mWebVenueGUID = Guid.Empty;
            mWlistAsQuotes = true;
            mUseDebtors = true;
            mCRSAddress = "";
            // The three list fields get new empty lists here, and again in InitAll, so callers can
            // add to them without a null check.
            mLocation = new List<string>();
            mVenueType = "";
            mChildPolicy = "";
            mWebDescriptionShort = "";
            mAttractions = "";
            mEventsActivities = "";
            mFacilitiesProvided = new List<string>();
            mLanguagesSpoken = "";
            mDirections = "";
            mWebCancellationPolicy = "";
            mDistFromAirport = "";
            mAirportName = "";
            mExtWebsites = new List<string>();
            // tmpStr is cleared only here; InitAll does not touch it.
            tmpStr = "";
            mSecurityDepositCollectMethod = string.Empty;
            mSecurityDepositCollectWhen = string.Empty;
            mSecurityDepositCollectNumDays = -1;
            mSecurityDepositReturnMethod = string.Empty;
            mSecurityDepositReturnWhen = string.Empty;
            mWebCancellationPolicy2 = "";
            mPetsPolicy = "";
            mChildPolicy2 = "";
            mAirportCode = "";
            mJourneyTime = "";
            mTransportType = "";
            // The two renovation dates are read from separate DateTime.Now calls, so they can
            // differ by a few ticks. InitAll assigns them again through the RenovationTo and
            // RenovationFrom properties.
            mRenovationTo = DateTime.Now;
            mRenovationFrom = DateTime.Now;
            mRecordInternetPayments = true;
            mCMSStartMonday = true;
            mShowSummary = true;
            // Document formats are stored as ints, so the enum member is cast on the way in. The
            // same cast is used for the proforma, deposit, quotation and waitlist formats further
            // down.
            mInvoiceFormat = (int)Enums.InvoiceFormat.Version5Docs;
            mKeyCardHostName = "";
            // The key card connection defaults here are identical to the ones in InitAll.
            mKeyCardPortNumber = 3015;
            mKeyCardUserGroup = "GUEST";
            mKeyCardUserType = "GUEST";
            mKeyCardLicenseCode = "KEYCARD_LICENSE_CODE";
            mKeyCardApplicationName = "Lordalia";
            mGenerateAllDays = true;
            mCMSAutomateAccomChg = true;
            mCMSAutomateConfChg = true;
            mDepositAccomOnly = true;
            mConfDepositAccomConfOnly = true;
            mGenAccommFromRates = true;
            mContactDatabaseServer = "";
            mContactDatabaseName = "";
            mAddressWorkAddress = "";
            mAddressWorkCity = "";
            mAddressWorkProv = "";
            mAddressWorkCode = "";
            mAddressWorkCntryID = -1;
            mAddressPostalAddress = "";
            mAddressPostalCity = "";
            mAddressPostalProv = "";
            mAddressPostalCode = "";
            mAddressPostalCntryID = -1;
            mCompanyRegNo = "";
            mVATRegNo = "";
            mTelBusiness = "";
            mTelAfterHours = "";
            mTelFax = "";
            mEmailManager = "";
            mAdminFirstName = "";
            mAdminLastName = "";
            mWebSite = "";
            mAccountID = -1;
            mCCardNumber = "";
            mCCardHolderName = "";
            mCCardCVVCode = "";
            // The card expiry month starts at 1 here. InitAll assigns -1 through the CCardExpMonth
            // property instead, and it also routes the other card and bank fields through
            // properties, so any setter logic runs only on that path.
            mCCardExpMonth = 1;
            mCCardExpYear = 2004;
            mBankName = "";
            mBankBranchName = "";
            mBankBranchCode = "";
            mBankAccountHolder = "";
            mBankAccountNumber = "";
            mBankSwiftCode = "";
            mAccountNumber = "";
            mCompanyName = "";
            mMerchantNumber = "";
            // The constructor requires ID or passport online, while InitAll sets that requirement
            // to false. InitAll also sets the mode-of-travel, business-source and telephone
            // requirements to false, which this constructor never assigns.
            mEnforceOnlineMobileNo = true;
            mEnforceOnlineAddress = true;
            mEnforceOnlineNationality = true;
            mEnforceOnlineIDPassport = true;
            mShowOnlineModeOfTravel = true;
            mShowOnlineBusinessSource = true;
            mShowOnlineMobileNo = true;
            mShowOnlineTelNo = true;
            mShowOnlineAddress = true;
            mShowOnlineNationality = true;
            mShowOnlineIDPassport = true;
            mScaleEANCode = -1;
            mDefaultCountryID = 223;
            mDefaultTitleID = 1;
            mDayEndPaymentsByCaptureDate = true;
            mLevyHeading = "Levy";
            mSurveyEmailAddress = "";
            mEstID = -1;
            meGuestSurvUID = -1;
            meGuestSurvPDW = "";
            mRevinateUsername = "";
            mRevinatePassword = "";
            mEnforceOnCheckIn = true;
            mDrawStockFromMainStorage = true;
            mVenueBackupSetting = -1;
            // SqlDateTime.MinValue is the smallest value a SQL Server datetime can hold. Unlike
            // DateTime.MinValue, it can be written to such a column without a range error.
            mLastBackupDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            mInvoiceSummarisePOSTrans = true;
            mBirthdayMessage = "";
            mBirthdayEmailSubject = "";
            mAnniversaryMessage = "";
            mAnniversaryEmailSubject = "";
            mAutomatedEmailMessage = "";
            mEverlyticAPIKey = "";
            mEverlyticUserName = "";
            // Summary totals default to true here, but InitAll sets them to false, so a blank
            // venue posts summaries without totals.
            mPostSummary = true;
            mPostSummaryTotals = true;
            mPayNowID = -1;
            mSageUserName = "";
            mSagePassword = "";
            mIndemnityText = "";
            mFixCommission = true;
            mAlternativeCurrencyName = string.Empty;
            mGOAText = string.Empty;
            mGOSMsgCellNo = string.Empty;
            mLordalia_eGuestText = string.Empty;
            mReportServers = "";
            mDefaultCMSCalenderView = (int)Enums.CMSCalendarViews.Week;
            // The five per-document template numbers and the four per-document formats are
            // assigned only here. InitAll resets the shared mWordTemplate and mInvoiceFormat but
            // none of these.
            mWordProformaTemplate = 1;
            mWordInvoiceTemplate = 1;
            mWordQuotationTemplate = 1;
            mWordDepositTemplate = 1;
            mWordWaitlistTemplate = 1;
            mProformaFormat = (int)Enums.InvoiceFormat.Version5Docs;
            mDepositFormat = (int)Enums.InvoiceFormat.Version5Docs;
            mQuotationFormat = (int)Enums.InvoiceFormat.Version5Docs;
            mWaitlistFormat = (int)Enums.InvoiceFormat.Version5Docs;
            mPastelDebtorControlGuid = Guid.Empty;
            mPastelCashSaleGuid = Guid.Empty;
            mPastelAccommodationTaxItemCode = string.Empty;
            mPastelSupplierItemGuid = Guid.Empty;
            mPastelCreateItemGuid = Guid.Empty;
            mBookingComVenueName = string.Empty;
            // The lunch window ends at 17:59:59 and dinner starts at 18:00:00, so at one-second
            // resolution the two windows meet without overlapping.
            mBreakfastEndTime = "10:00:00";
            mLunchEndTime = "17:59:59";
            mDinnerStartTime = "18:00:00";
            mDinnerEndTime = "23:59:59";
            mEmployeeNotifyID = -1;
            mBookingcomMessage = "";
            // The four confirmation document IDs start at -1 on both paths.
            mConfirmGuestDocumentID = -1;
            mConfirmCompanyDocumentID = -1;
            mConfirmGroupGuestDocumentID = -1;
            mConfirmGroupCompanyDocumentID = -1;
            mOnlineReservationText = "";
            mManualReservationText = "";

            // Load Data
            if (pVenueID == 0)
                InitAll();
            else
                Load(pVenueID);
        }

        /// <summary>
        /// Decides when transactions are posted for a reservation. Checked-out and cancelled
        /// reservations get None at once. Otherwise, if an accommodation charge is reported for the
        /// relevant folio, the result is Always. When no reservation is given, or no charge is
        /// reported, the venue flags decide: mAutomateTransactions gives Always, then
        /// mAutomateTransactionsAtDayEnd gives DayEnd, and otherwise the result is None.
        /// </summary>
        public Enums.AutomateTransConsts AutomateTransactions(SdhReservation pRes)
        {
            if (pRes != null)
            {
                // These two statuses end the decision before any charge lookup or venue flag is
                // consulted. Even a venue set to automate always gets None for them.
                if (pRes.ReservationStatusID == (int)Enums.ReservationStatus.CheckedOut || pRes.ReservationStatusID == (int)Enums.ReservationStatus.Cancelled)
                    return Enums.AutomateTransConsts.None;

                // A charge-master reservation is checked against its group folio rather than its
                // own ID. If the group folio has no charge, control skips the else-if and goes
                // straight to the venue flags, so the reservation's own ID is never looked up.
                if (pRes.ChargeMaster)
                {
                    if (SdhTransaction.AccomChargeExist(pRes.GroupReservationFolio))
                        return Enums.AutomateTransConsts.Always;
                }
                // Charge has already been done
                else if (SdhTransaction.AccomChargeExist(pRes.ReservationID))
                    return Enums.AutomateTransConsts.Always;
            }

            // Worked case: a non-master reservation with no charge found, mAutomateTransactions
            // false and mAutomateTransactionsAtDayEnd true returns DayEnd. With
            // mAutomateTransactions true, the result is Always whatever the day-end flag holds.
            if (mAutomateTransactions)
                return Enums.AutomateTransConsts.Always;
            else if (mAutomateTransactionsAtDayEnd)
                return Enums.AutomateTransConsts.DayEnd;

            return Enums.AutomateTransConsts.None;
        }

        /// <summary>
        /// Returns true only when a contact database name is configured and it differs from the
        /// database this code is running against. A null or empty name returns false on either
        /// branch.
        /// </summary>
        public bool ShareContactDatabase()
        {
            // Equal names mean contacts live in the current database, so nothing is shared even
            // though the name is set.
            if (mContactDatabaseName == SBase.Utils.DatabaseName())
                return false;
            else
                return !string.IsNullOrEmpty(mContactDatabaseName);
        }

        /// <summary>
        /// Resets a large set of fields to the values used for a new venue. It is called by the
        /// constructor when the ID is 0, and is public so it can run again later. Fields it does
        /// not list keep whatever they held before the call.
        /// </summary>
        public void InitAll()
        {
            // A reset venue has ID 0, the same value the constructor tests for choosing this path.
            mVenueID = 0;
            mLogoImageID = -1;
            mBrochureImageID = -1;
            mMapImageID = -1;
            mWatermarkImageID = -1;
            mMainImageID = -1;
            mSmallImageID = -1;
            mRoomsImageID = -1;
            mFacilitiesImageID = -1;
            mServerNo = -1;
            // The deposit percentage, force flags, date type and less-commission flag are set only
            // here, not in the constructor.
            mDepositPercentage = 50;
            mForceDeposit = false;
            mForceDepositPayment = false;
            mDepositDateType = 0;
            mDepositAccType = -1;
            mDepositLessComm = false;
            mConfDepositPercentage = 15;
            mConfPaymentPercentage = 15;
            mCurrencySymbol = "";
            mAllocDays = 7;
            mTomsaPercentage = 0;
            mTomsaDisplay = true;
            mYearEnd = 2;
            mPastelCategory = 0;
            mPrimaryTaxCode = 1;
            mLongStayTaxCode = 7;
            mZeroRatedTaxCode = 0;
            mStandardAccommodationTaxCode = 8;
            mBadDebtTaxCode = 4;
            // Accounting system 0 and supplier tax ID 1000 replace the constructor's -1 values.
            mAccountingSystem = 0;
            mPastelSupplierTaxID = 1000;
            mGDCCharacter = "D";
            mWordTemplate = 1;
            mCRSTimerSpeed = 5;
            mCRSActive = false;
            mESDActive = false;
            mSkinType = Enums.SkinTypes.Skin1;
            mExportPath = "";
            mSrvPortNo = 1500;
            mWebService = "";
            mTermsAndConditions = "";
            mWebPortNo = 8000;
            mWebCheckIPDelay = 5;
            mWebPingHostDelay = 1;
            mWebHolderGUID = Guid.Empty;
            mWebVenueGUID = Guid.Empty;
            mInterfaceUserID = 1;
            // Latitude and longitude are set only here, to 0.
            mLatitude = 0;
            mLongitude = 0;

            // Document / Report Control
            mChild1Text = "Child1";
            mChild2Text = "Child2";
            mChild3Text = "Child3";
            mReservationText1 = "ReservationText1";
            mReservationText2 = "ReservationText2";
            mReservationText3 = "ReservationText3";
            mReservationText4 = "ReservationText4";
            mContactText1 = "ContactText1";
            mContactText2 = "ContactText2";
            mUseOLDDocs = false;
            mUseHTMLInvoices = true;
            // A chained assignment gives the accommodation and conference policies the same
            // multi-line text. Each rule sits on its own line, separated by the \n characters.
            mCancellationPolicy = mCancellationPolicyConference = "In the event of cancellation, the following rules shall apply:\nMore than 30 days prior to arrival : 0% cancellation fee\nMore than 7 days prior to arrival : 50% cancellation fee\nLess than 7 days prior to arrival : 100% cancellation fee";
            mInvoiceMessage = "";
            mProFormaMessage = "";
            // The deposit text holds the literal #amount# and #date# tokens; nothing in this
            // method fills them in.
            mDepositMessage = "To secure your reservation, please ensure your deposit of #amount# is paid by #date#";
            mWaitlistMessage = "Your reservation has been waitlisted. We will contact you when space becomes available";
            mQuotationMessage = "";
            // The constructor left all five document headers empty. A reset venue gets these
            // headings.
            mInvoiceHeader = "TAX INVOICE";
            mProFormaHeader = "PRO-FORMA INVOICE";
            mDepositHeader = "DEPOSIT INVOICE";
            mWaitlistHeader = "WAITLIST";
            mQuotationHeader = "QUOTATION";
            mCalendarDisplay = "";
            // Each chained line sets one option to false for all five document types at once:
            // invoice, proforma, deposit, waitlist and quotation.
            mInvoiceBanking = mProFormaBanking = mDepositBanking = mWaitlistBanking = mQuotationBanking = false;
            mInvoiceCancel = mProFormaCancel = mDepositCancel = mWaitlistCancel = mQuotationCancel = false;
            mInvoicePackage = mProFormaPackage = mDepositPackage = mWaitlistPackage = mQuotationPackage = false;
            mAllowCheckOutWithoutInvoice = true;
            mAllowSMSWebservice = false;
            mLinesToSkip = 0;
            mPrintStdHeader = true;
            mRoundAccAmnts = false;
            mAutomateTransactions = true;
            // Unlike the constructor, a reset turns day-end automation off. Because
            // mAutomateTransactions stays true, AutomateTransactions still returns Always.
            mAutomateTransactionsAtDayEnd = false;
            mNumberOfRooms = 1;
            mNumberOfSites = 0;
            mNumberOfWorkstations = 0;
            mSupportType = "";
            mVersion = "";
            mIsRental = false;
            mAmountAcquired = 0;
            mSupportRemarks = "";
            mPromptReason = true;
            mCancelReservationWithPayments = true;
            mAllowTransEditAny = true;
            mAllowTransReverseAny = true;
            mAllowInvoiceCancel = true;
            mUseProductTypeRate = true;
            mPromptCashup = false;
            mProtectReports = false;
            mInvoiceDescAcc = "Accommodation";
            mInvoiceDescNonAcc = "Extras";
            mInvoiceSummarisePackages = true;
            mInvoiceExclLevyFromPackage = false;
            mInvoiceSummarisePackagesByDay = true;
            mInvoiceSummarisePackagesByPax = false;
            mInvoiceShowRateNameAcc = false;
            mInvoiceShowRateNameNonAcc = false;
            mInvoiceSummariseAcc = 2;
            mInvoiceSummariseNonAcc = 2;
            mInvoiceSummarisePayExp = 2;
            mInvoiceDisplayAcc = 2;
            mInvoiceDisplayNonAcc = 2;
            mInvoiceDisplayPayExp = 1;
            mInvoiceDetailedAccConfDesc = true;
            mTentativeText = "Tentative";
            mResResponsibleText = "Responsible Employee";
            mForceRateAsk = true;
            mActiveOutsInPOS = false;
            mSingleGroupContact = true;
            mPrintNotePad = false;
            mCommAutomate = true;
            mCommOnInvoice = true;
            mCommOnAccomOnly = true;
            mUseDebtors = true;
            mWlistAsQuotes = true;
            mVenueApps = (Enums.ShAppTypes)LanteLio.SdlSerial.defaultApps;

            // The web listing counts and prices from here on start at 0, and the text fields start
            // empty.
            mMaxGuests = 0;
            mLocation = new List<string>();
            mVenueType = "";
            mSinglesFrom = 0;
            mDormsFrom = 0;
            mSharingFrom = 0;
            mChildPolicy = "";
            mStarGrading = 0;
            mWebDescriptionShort = "";
            mAttractions = "";
            mEventsActivities = "";
            mFacilitiesProvided = new List<string>();
            mLanguagesSpoken = "";
            mDirections = "";
            mWebCancellationPolicy = "";
            mWebCancellationPolicy2 = "";
            mPetsPolicy = "";
            mChildPolicy2 = "";

            mGuestIdentification = false;
            mHasRestaurant = false;
            mTattooRestriction = false;
            // The renovation dates are assigned through properties here, while the constructor
            // wrote the backing fields directly.
            RenovationTo = DateTime.Now;
            RenovationFrom = DateTime.Now;
            mInformArrivalTime = false;
            mRenovation = false;
            mPayBeforeStay = false;
            mSecurityDeposit = false;
            mSecurityDepositAmount = 0;
            mSecurityDepositCollectMethod = string.Empty;
            mSecurityDepositCollectWhen = string.Empty;
            // The collect-days value is -1 while the related strings are empty, matching the
            // constructor.
            mSecurityDepositCollectNumDays = -1;
            mSecurityDepositReturnMethod = string.Empty;
            mSecurityDepositReturnWhen = string.Empty;
            mAirportCode = "";
            mTransportPrice = 0;
            mBreakfastPrice = 0;
            mJourneyTime = "";
            mTransportArranged = false;
            mTransportType = "";

            mDistFromAirport = "";
            mAirportName = "";
            mExtWebsites = new List<string>();

            mRecordInternetPayments = true;
            mAllowCheckOutWithBalance = false;
            mManageByInvoiceControl = false;
            mCMSStartMonday = true;
            mInvoiceFormat = (int)Enums.InvoiceFormat.Version5Docs;
            mForceTaxSelection = false;
            mShowSubTotals = false;
            mShowCustomHeader = false;
            mShowSummary = true;
            mConvertCustomDocsPDF = false;
            mKeyCardHostName = "";
            mKeyCardPortNumber = 3015;
            mKeyCardUserGroup = "GUEST";
            mKeyCardUserType = "GUEST";
            mKeyCardLicenseCode = "KEYCARD_LICENSE_CODE";
            mKeyCardApplicationName = "Lordalia";

            mKeyCardProviderID = 2; // SS

            mGenerateAllDays = true;
            mCMSAutomateAccomChg = true;
            mCMSAutomateConfChg = true;
            mGenAccommFromRates = true;

            mContactDatabaseServer = "";
            mContactDatabaseName = "";

            mAddressWorkAddress = "";
            mAddressWorkCity = "";
            mAddressWorkProv = "";
            mAddressWorkCode = "";
            mAddressWorkCntryID = -1;

            mAddressPostalAddress = "";
            mAddressPostalCity = "";
            mAddressPostalProv = "";
            mAddressPostalCode = "";
            mAddressPostalCntryID = -1;

            mCompanyRegNo = "";
            mVATRegNo = "";
            mTelBusiness = "";
            mTelAfterHours = "";
            mTelFax = "";
            mEmailManager = "";
            mAdminFirstName = "";
            mAdminLastName = "";
            mWebSite = "";

            //Banking info
            mAccountID = -1;
            // The card and bank details are assigned through properties, so any setter logic runs.
            // The card type and bank account type start at -1.
            CCardTypeID = -1;
            CCardNumber = "";
            CCardHolderName = "";
            CCardCVVCode = "";
            CCardExpMonth = -1;
            CCardExpYear = 2004;
            BankAccountTypeID = -1;
            BankName = "";
            BankBranchName = "";
            BankBranchCode = "";
            BankAccountHolder = "";
            BankAccountNumber = "";
            BankSwiftCode = "";
            mBlockPos = false;

            mAccountNumber = "";
            mCompanyName = "";
            mMerchantNumber = "";

            mEnforceOnlineModeOfTravel = false;
            mEnforceOnlineBusinessSource = false;
            mEnforceOnlineMobileNo = true;
            mEnforceOnlineTelNo = false;
            mEnforceOnlineAddress = true;
            mEnforceOnlineNationality = true;
            // ID or passport is not required here, which reverses the constructor's true.
            mEnforceOnlineIDPassport = false;

            mShowOnlineModeOfTravel = true;
            mShowOnlineBusinessSource = true;
            mShowOnlineMobileNo = true;
            mShowOnlineTelNo = true;
            mShowOnlineAddress = true;
            mShowOnlineNationality = true;
            mShowOnlineIDPassport = true;

            mScaleEANCode = -1;

            // The duplicate key card, review score and rate PDF settings are assigned through
            // properties and appear only in this method.
            AllowDuplicateKeyCards = false;
            BDCReviewUserID = -1;
            ReviewTotalScore = 0;
            ReviewCleanScore = 0;
            ReviewLocationScore = 0;
            ReviewComfortScore = 0;
            ReviewValueScore = 0;
            ShowRatePDF = false;

            PreventNonZeroCutCard = false;

            mDefaultTitleID = 1;
            mDefaultCountryID = 223;

            mProtectInvoices = false;

            mForceCashupsBeforeDayEnd = false;

            mDayEndPaymentsByCaptureDate = true;

            mLevyHeading = "Levy";

            mSurveyEmailAddress = "";

            mEstID = -1;
            meGuestSurvUID = -1;
            meGuestSurvPDW = "";
            mRevinateUsername = "";
            mRevinatePassword = "";

            mSurveyActive = false;
            mSurveyManualControl = false;

            mEnforceOnCheckIn = true;

            mDrawStockFromMainStorage = true;
            mVenueBackupSetting = -1;
            mLastBackupDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            //Pastel
            mSmallRemarksBox = false;
            mUsePastelLiveSystem = false;
            mPastelExludeSuppliersGRVs = false;
            mPastelCompanyID = -1;
            mAutomatedEmailMessage = "";
            mEverlyticAPIKey = "";
            mEverlyticUserName = "";
            mPostSummary = true;
            // Summary totals are false after a reset, reversing the constructor.
            mPostSummaryTotals = false;

            //Zapper
            ZapperMerchantID = -1;
            // The payment terminal IDs and port start at -1, the address is empty, and the token
            // and key are Guid.Empty.
            ZapperSiteID = -1;
            ZapperIP = string.Empty;
            ZapperPort = -1;
            ZapperToken = Guid.Empty;
            ZapperKey = Guid.Empty;
            ZapperCurrencyID = -1;
            AutoMoveTempBookings = false;

            mPayNowID = -1;

            mPastelGuestControlID = -1;
            mDisallowUpgrade = false;

            mRequestBackup = false;
            mSagePassword = "";
            mSageUserName = "";

            mPastelExcludePayments = true;
            mPermitInHouseCheckedOutOnly = true;
            mPermitActiveOutDayEnd = true;
            mForceDayEndDays = 0;

            // Pastel Expenses and COS
            mPastelExpensesCode = "";
            mPastelExpensesDescription = "";
            mPastelCOSCode = "";
            mPastelCOSDescription = "";

            mIndemnityText = "";

            mActivateForeignCurrency = false;
            mFixCommission = true;
            mAlternativeCurrencyName = string.Empty;

            mGOSMsgCellNo = "";

            mDefaultCMSCalenderView = (int)Enums.CMSCalendarViews.Week;
            // Each call replaces the conference invoice setup with a new object, so a reference
            // taken before the call no longer matches the stored one.
            mConfInvoiceSetup = new ConfInvoiceSetupClass();

            // POS Remote Resouce
            Structs.POSRemoteRes newPOSRemote = new Structs.POSRemoteRes();
            // The remote POS resource starts with no address and with casual sales posting on; it
            // is built in a local and then stored.
            newPOSRemote.IPAddress = null;
            newPOSRemote.PostCasualSales = true;
            mPOSRemoteRes = newPOSRemote;

            mPersonalInfoAuthText = string.Empty;
            mMarketingAuthText = string.Empty;

            mBreakfastEndTime = "10:00:00";
            mLunchEndTime = "17:59:59";
            mDinnerStartTime = "18:00:00";
            mDinnerEndTime = "23:59:59";

            mPastelDebtorControlGuid = Guid.Empty;
            mPastelCashSaleGuid = Guid.Empty;
            mPastelAccommodationTaxItemCode = string.Empty;
            mPastelSupplierItemGuid = Guid.Empty;
            mPastelCreateItemGuid = Guid.Empty;

            mBookingComVenueName = string.Empty;
            mPastelPayoutSuppAccountID = 0;

            // The payment gateway company ID starts at -1 and the password is empty, both set
            // through properties.
            PayGateCompanyID = -1;
            PayGatePassword = string.Empty;

            SaveCancelAsNoShow = false;

            mAllocateSupervisorPaymentsToWaiter = false;
            mEmployeeDoNotify = false;
            mEmployeeNotifyID = -1;

            // The automatic sending of confirmations and the automatic invoice options all start
            // off. The confirmation document IDs below are -1, as in the constructor.
            mAutoSendAccomConfirmation = false;
            mAutoSendConfConfirmation = false;
            mAutoInvoiceBanking = false;
            mAutoInvoicePackage = false;
            mAutoInvoiceCancel = false;

            mBookingcomMessage = "";
            mConfirmGuestDocumentID = -1;
            mConfirmCompanyDocumentID = -1;
            mConfirmGroupGuestDocumentID = -1;
            mConfirmGroupCompanyDocumentID = -1;
            mDoAutoSendDocs = false;

            // The two reservation texts end the reset empty, as the constructor also leaves them.
            mOnlineReservationText = "";
            mManualReservationText = "";
        }
    }
}
