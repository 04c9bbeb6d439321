/*
 * Writes one venue's settings to the SdVenues table, either inserting a new row or updating the
 * existing one, by building a single SQL statement from the object's fields. Most values are
 * spliced into the statement text through helper formatters. Four values, a backup date, two
 * renovation dates and a remote IP address, are bound as command parameters that both statement
 * forms share. After the main statement runs, a successful write also saves the conference invoice
 * setup, and then the shared contact labels and the linked account's name and number are updated
 * in shared tables, with any failure there swallowed. Finally the cached active venue is replaced
 * by this object if one is set, and other failures are logged and rethrown wrapped with the venue
 * ID.
 */
using System;
using System.Globalization;
using SBase;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Zapper;

namespace BelraBex {

    public partial class SdlVenueInfo {

        /// <summary>
        /// Saves every venue setting held by this object and returns true only when the main
        /// statement reports exactly one affected row. isNew selects an INSERT keyed by the venueID
        /// argument, or an UPDATE keyed by the ID already held in mVenueID. In the update case the
        /// venueID argument is never read, so callers updating a venue must have loaded or set
        /// mVenueID first. A false result can mean a new ID that was refused, or a statement that
        /// matched no row. Database errors raised inside the try block come back as a wrapped
        /// exception rather than as false.
        /// </summary>
        private bool doSave(int venueID, bool isNew)
        {
            // Stays false unless the main command reports exactly one row. It is also the value
            // returned when a new venue is refused for a non-positive ID, before any database work
            // is done.
            bool xReturn = false;
            // Holds the main INSERT or UPDATE text first, and is later reassigned to the
            // shared-table statement for the contact labels. After that point it no longer
            // reflects the main statement, so any later logging of the main text would have to
            // happen before the reassignment.
            string sSql;
            // Scratch buffer reused by all three comma-joined lists: locations, facilities and
            // external websites. Each list resets it to the empty string before joining, so no
            // text carries over from one list into the next.
            string tmpStr;
            // One connection serves the main statement, the shared contact-label update and the
            // account update, which all run in sequence while it is open.
            SqlConnection cnn;

            // The connection object is only created here. It is opened later, inside the try
            // block, so the early return for a refused new ID leaves it unopened.
            cnn = Utils.newConnection();

            // Chooses between inserting a fresh row and updating an existing one. The two branches
            // write largely the same columns but not an identical set. A new column therefore has
            // to be added to both branches, or it will be missing either from newly created venues
            // or from later saves of existing ones.
            if (isNew)
            {
                // A new venue needs a positive ID supplied by the caller, because VenueID is
                // written explicitly as the first inserted value and is not generated by this
                // statement. Zero or any negative number is refused at this point.
                if (venueID <= 0)
                {
                    // Returns before mVenueID is touched and before any SQL is built, so the
                    // object keeps whatever ID it held before the call.
                    return false;
                }
                // The caller's ID is adopted before the statement text is built. The inserted
                // VenueID, the venue ID in the catch block's error message, and every later save
                // through the update branch all use this value from now on.
                mVenueID = venueID;
                // The column list and the VALUES list are matched by position only. Every name
                // here needs a value at the same place further down. Dropping or reordering one
                // shifts every later value into the wrong column, or makes the two counts differ
                // so that the server rejects the statement. Several columns take fields with
                // different names: UserLabel and UserField1Label to UserField3Label take
                // mReservationText1 to mReservationText4, WebDescription takes
                // mTermsAndConditions, SuppOpt1 takes mHasSupport1, MayRun takes the venue apps
                // value cast to int, and AllowCheckOutWithoutPayments takes
                // mAllowCheckOutWithBalance.
                sSql = "INSERT INTO SdVenues"
                + " (VenueID,AccountID,TimeArrive,TimeDepart,DepositPercentage,DepositDays,RoundAccAmnts,ExpiryValue,MayRun,CurrencySymbol"
                + ",NumberOfRooms,NumberOfSites,NumberOfWorkstations,SupportType,Version,IsRental,AmountAcquired,SupportRemarks,AllocationDays"
                + ",ForceDeposit,ForceDepositPayment,CommAutomate,CommOnInvoice,CommOnAccomOnly,TomsaPercentage,TomsaDisplay,YearEnd,PastelCatagory"
                + ",ReserSkin,ExportPath,Child1Text,Child2Text,Child3Text,UserLabel,UserField1Label,UserField2Label,UserField3Label"
                + ",ContactText1,ContactText2,LinesToSkip,PrintStdHeader,AutomateTransactions,RateIncludeTomsa,Logo_ImageID,Brochure_ImageID,Map_ImageID,Watermark_ImageID"
                + ",PromptReason,CancelResWithPayments,AllowTransEditAny,AllowTransReverseAny,AllowInvoiceCancel,UseProductTypeRate,PromptCashup,ProtectReports"
                + ",InvoiceExclLevyFromPackage,InvoiceSummariseAcc,InvoiceShowRateNameAcc,RateNameID,Reservation_RateNameID,PastelDebtorControlAccount,PastelGuestControlAccount,WebService,WebPortNo,WebCheckIPDelay,WebPingHostDelay"
                + ",WebCGUIDno,WebVGUIDno,WebDescription,TimeDayEnd,ShowUserTasks,IsLite,BOSinRES,ResetReserColor"
                + ",ConfDepositPercentage,ConfDepositDays,ConfPaymentPercentage,ConfPaymentDays,SrvPortNo,Latitude,Longitude"
                + ",InvoiceShowRateNameNonAcc,IsTrail,BOSinCMS,SuppOpt1,Int_UserID"
                + ",TentativeText,ResResponsibleText"
                + ",ForceRateAsk,ActiveOutsInPOS,PrintNotePad,UseDebtors,WlistAsQuotes"
                + ",DepositDateType,DepositAccType,DepositLessComm,VenueSupport,UseOLDDocs"

                + ",UseHTMLInvoices"
                + ",CancellationPolicy,InvoiceMessage,ProFormaMessage,DepositMessage,WaitlistMessage,QuotationMessage"
                + ",InvoiceHeader,ProFormaHeader,DepositHeader,WaitlistHeader,QuotationHeader"
                + ",InvoiceBanking,ProFormaBanking,DepositBanking,WaitlistBanking,QuotationBanking"

                + ",InvoiceCancel,ProFormaCancel,DepositCancel,WaitlistCancel,QuotationCancel"
                + ",CheckOutWithoutInvoice,AllowSMSWebservice,InvoiceSummariseNonAcc,InvoiceDisplayAcc,WordTemplate"

                + ",CRSTimerSpeed,CRSActive"

                + ",EnforceContactText1,EnforceContactText2,EnforceBussinessSource,EnforceCarReg1,EnforceEmail"
                + ",EnforceFax,EnforceFname,EnforceLname,EnforceMobile,EnforceNationality"
                + ",EnforceReason,EnforceReservationText1,EnforceReservationText2"
                + ",EnforceReservationText3,EnforceReservationText4,EnforceType,EnforceVoucherNumber,EnforceTelNo"

                + ",InvoiceDisplayNonAcc,InvoiceDescAcc,InvoiceDescNonAcc,CRSAddress"
                + ",MaxGuests,Location,VenueType,SinglesFrom,DormsFrom,SharingFrom"
                + ",ChildPolicy,StarGrading,WebDescriptionShort,Attractions,EventsActivities,FacilitiesProvided"
                + ",LanguagesSpoken,Directions,WebCancellationPolicy,DistFromAirport,AirportName,ExtWebsites"

                + ",Main_ImageID,Small_ImageID,Rooms_ImageID,Facilities_ImageID,PrimaryTaxCode"

                + ",LongStayTaxCode,GDCCharacter,InvoiceSummarisePackages"
                + ",InvoiceDisplayPayExp,InvoiceSummarisePayExp,RecordInternetPayments,AllowCheckOutWithoutPayments"
                + ",CMSTimeArrive,CMSTimeDepart,InvoiceDetailedConfAccDesc,CMSStartMonday"
                + ",InvoiceFormat,ForceTaxSelection,ShowSubTotals,ShowCustomHeader"

                + ",KeyCardHostName,KeyCardPortNumber,KeyCardUserGroup,KeyCardUserType,KeyCardLicenseCode,KeyCardApplicationName"

                + ",AutomateTransactionsAtDayEnd,GenerateAllDays,DepositAccomOnly,ConfDepositAccomConfOnly,InvoiceSummarisePackagesByDay"

                + ",GenAccommFromRates"

                + ",ContactDatabaseServer,ContactDatabaseName"
                + ",AddressWorkAddress,AddressWorkCity,AddressWorkProv,AddressWorkCode,AddressWorkCntryID"
                + ",AddressPostalAddress,AddressPostalCity,AddressPostalProv,AddressPostalCode,AddressPostalCntryID"
                + ",CompanyRegNo,VATRegNo,TelBusiness,TelAfterHours,TelFax,EmailManager,WebSite"
                + ",CCardTypeID,CCardNumber,CCardHolderName,CCardCVVCode,CCardExpMonth,CCardExpYear"

                + ",BankAccountTypeID,BankName,BankBranchName,BankBranchCode,BankAccountHolder,BankAccountNumber,BankSwiftCode"
                + ",AccountNumber,CompanyName"

                + ",MerchantNumber,EnforceOnlineModeOfTravel,EnforceOnlineBusinessSource"

                + ",DefaultCountryID,DefaultTitleID,ProtectInvoices,ForceCashupsBeforeDayEnd,DayEndPaymentsByCaptureDate"
                + ",ShowSummary,LevyHeading,SurveyEmailAddress,SurveyActive,SurveyManualControl,EnforceOnCheckIn,DrawStockFromMainStorage"
                + ",BackupSetting,LastBackupDate,EnforceProvinceState"

                + ",InvSummarisePackagesByReservation,InvoiceSummarisePOSTrans,BirthdayMessage,BirthdayEmailSubject,AnniversaryMessage"
                + ",AnniversaryEmailSubject,SmallRemarks,ConvertCustomDocsPDF,EstID,eGuestSurvUID,eGuestSurvPDW"
                + ",Name,ManageByInvoiceControl,ZeroRatedTaxCode"
                + ",StandardAccommodationTaxCode,BadDebtTaxCode,AccountingSystemType,Pastel_Live"
                + ",PastelGLSupplierCode,PastelGLSupplierDescription,PastelGLDepositCode"
                + ",PastelGLDepositDescription,PastelSupplierTaxID,PastelCompanyID,AutomatedEmailMessage"
                + ",PastelExludeSuppliersGRVs,RevinateUsername,RevinatePassword,EverlyticAPIKey,EverlyticUserName"
                + ",PostSummary,PayNowID,DisallowUpgrade,SageUserName,SagePassword"
                + ",PastelExcludePayments,PermitInHouseCheckedOutOnly,KeyCardProvider"

                + ",IndemnityText"
                + ",CMSAutomateAccomChg,CMSAutomateConfChg,RequestBackup,ActivateForeignCurrency,AlternativeCurrencyName,FixCommission"
                + ",InvoicePackage,ProFormaPackage,DepositPackage,WaitlistPackage,QuotationPackage"

                + ",ReplicateOptionsMaster,ReplicateOptionsSlave1,ReplicateOptionsSlave2"
                + ",CancellationPolicyConference,AdminFirstName,AdminLastName,WebCancellationPolicy2,PetsPolicy"
                + ",ChildPolicy2,GuestIdentification,InformArrivalTime"
                + ",Renovation,PayBeforeStay,SecurityDeposit,SecurityDepositAmount,AirportCode,TransportPrice"
                + ",JourneyTime,TransportArranged,TransportType,TattooRestriction,RenovationFrom,RenovationTo"
                + ",HasRestaurant,BreakfastPrice,ReportServers,Conference_RateNameID,DefaultCMSCalenderView,EnforceOnlineMobileNo"
                + ",EnforceOnlineTelNo " 
                + ",EnforceOnlineAddress "
                + ",EnforceOnlineNationality "
                + ",ShowOnlineModeOfTravel"
                + ",ShowOnlineBusinessSource"
                + ",ShowOnlineMobileNo"
                + ",ShowOnlineTelNo " 
                + ",ShowOnlineAddress "
                + ",ShowOnlineNationality "
                + ",Scale_EAN_Code"

                + ",ESDActive"
                + ",ProformaFormat,QuotationFormat,WaitlistFormat,DepositFormat"
                + ",WordInvoiceTemplate,WordProformaTemplate,WordDepositTemplate,WordQuotationTemplate,WordWaitlistTemplate"
                + ",CalendarDisplay,ServerNo,SingleGroupContact,PastelExpensesCode,PermitActiveOutDayEnd,ForceDayEndDays"
                + ",PastelExpensesDescription,PastelCOSCode,PastelCOSDescription,POSRemoteResIP,POSRemoteResPostCasualSales"
                + ",PersonalInfoAuthText,MarketingAuthText,InvoiceSummarisePackagesByPax,AutoCancelReservations"
                + ",BreakfastEndTime,LunchEndTime,DinnerStartTime,DinnerEndTime " 

                + ",PostSummaryTotals,PastelDebtorControlGuid,PastelCashSaleGuid,PastelAccommodationTaxItemCode"
                + ",PastelSupplierItemGuid,PastelCreateItemGuid,BookingComVenueName,SecurityDepositCollectMethod,SecurityDepositCollectWhen"
                + ",SecurityDepositCollectNumDays,SecurityDepositReturnMethod,SecurityDepositReturnWhen,EnforceOnlineIDPassport,ShowOnlineIDPassport"
                + ",PastelPayoutSuppAccountID"

                + ",AllowDuplicateKeyCards,ShowRatePDF,PayGateCompanyID,PayGatePassword"

                + ",ZapperMerchantID,ZapperIP,ZapperPort,ZapperToken,ZapperKey,ZapperCurrencyID,ZapperSiteID"

                + ",AutoMoveTempBookings,AllocateSupervisorPaymentsToWaiter,BDCReviewUserID,ReviewTotalScore,ReviewCleanScore,ReviewLocationScore"
                + ",ReviewComfortScore,ReviewValueScore,PreventNonZeroCutCard,EmployeeDoNotify,EmployeeNotifyID,AutoSendAccomConfirmation"
                + ",AutoSendConfConfirmation,AutoInvoiceBanking,AutoInvoicePackage,AutoInvoiceCancel,BookingcomMessage"
                + ",ConfirmGuestDocumentID,ConfirmCompanyDocumentID,ConfirmGroupGuestDocumentID,ConfirmGroupCompanyDocumentID"
                + ",DoAutoSendDocs,OnlineReservationText,ManualReservationText,SaveCancelAsNoShow)"
                + " VALUES (" + Utils.SQLSetIdStr(mVenueID)
                + "," + Utils.SQLSetIdStr(mAccountID)
                + ",'" + mTimeArrive.Trim() + "'"
                + ",'" + mTimeDepart.Trim() + "'"
                + "," + mDepositPercentage.ToString(CultureInfo.InvariantCulture)
                + "," + mDepositDue
                + "," + Utils.SQLBoolean(mRoundAccAmnts)
                + ",'" + mExpiryValue.Trim() + "'"
                + "," + (int)mVenueApps
                + ",'" + mCurrencySymbol.Trim() + "'"

                + "," + mNumberOfRooms
                + "," + mNumberOfSites
                + "," + mNumberOfWorkstations
                + ",'" + mSupportType.Trim() + "'"
                + ",'" + mVersion.Trim() + "'"
                + "," + Utils.SQLBoolean(IsRental)
                + "," + mAmountAcquired.ToString(CultureInfo.InvariantCulture)
                + ",'" + mSupportRemarks.Trim().Replace("'", "''") + "'"
                + "," + mAllocDays
                + "," + Utils.SQLBoolean(mForceDeposit)
                + "," + Utils.SQLBoolean(mForceDepositPayment)
                + "," + Utils.SQLBoolean(mCommAutomate)
                + "," + Utils.SQLBoolean(mCommOnInvoice)
                + "," + Utils.SQLBoolean(mCommOnAccomOnly)
                + "," + mTomsaPercentage.ToString(CultureInfo.InvariantCulture)
                + "," + Utils.SQLBoolean(mTomsaDisplay)
                + "," + mYearEnd
                + "," + mPastelCategory;

                // On insert, ReserSkin is written as the literal 1 for the first skin type and as
                // 0 for any other skin. The column therefore always receives an explicit value
                // when a venue is created.
                if (mSkinType == Enums.SkinTypes.Skin1)
                {
                    // Appended as its own fragment because the value comes from an enum comparison
                    // rather than a formatter call; the leading comma keeps it in step with
                    // ReserSkin in the column list.
                    sSql += ",1";
                }
                else
                {
                    // Any skin other than Skin1, including the enum's default value, lands here
                    // and stores 0.
                    sSql += ",0";
                }

                // Free-text paths and the three child-age labels are trimmed and have each single
                // quote doubled, which is how SQL keeps a quote inside a string literal. A label
                // typed as it's appears as 'it''s' in the statement and reads back from the column
                // as it's.
                sSql += ",'" + mExportPath.Trim().Replace("'", "''") + "'"
                + ",'" + mChild1Text.Trim().Replace("'", "''") + "'"
                + ",'" + mChild2Text.Trim().Replace("'", "''") + "'"
                + ",'" + mChild3Text.Trim().Replace("'", "''") + "'"

                + "," + Utils.SQLString(mReservationText1, false)
                + "," + Utils.SQLString(mReservationText2, false)
                + "," + Utils.SQLString(mReservationText3, false)
                + "," + Utils.SQLString(mReservationText4, false)
                + "," + Utils.SQLString(mContactText1, false)
                + "," + Utils.SQLString(mContactText2, false)
                + "," + mLinesToSkip
                + "," + Utils.SQLBoolean(mPrintStdHeader)
                + "," + Utils.SQLBoolean(mAutomateTransactions)
                + "," + Utils.SQLBoolean(mRateIncludeTomsa)
                + "," + Utils.SQLSetIdStr(mLogoImageID)
                + "," + Utils.SQLSetIdStr(mBrochureImageID)
                + "," + Utils.SQLSetIdStr(mMapImageID)
                + "," + Utils.SQLSetIdStr(mWatermarkImageID)

                + "," + Utils.SQLBoolean(mPromptReason)
                + "," + Utils.SQLBoolean(mCancelReservationWithPayments)
                + "," + Utils.SQLBoolean(mAllowTransEditAny)
                + "," + Utils.SQLBoolean(mAllowTransReverseAny)
                + "," + Utils.SQLBoolean(mAllowInvoiceCancel)
                + "," + Utils.SQLBoolean(mUseProductTypeRate)
                + "," + Utils.SQLBoolean(mPromptCashup)
                + "," + Utils.SQLBoolean(mProtectReports)

                + "," + Utils.SQLBoolean(mInvoiceExclLevyFromPackage)
                + "," + mInvoiceSummariseAcc
                + "," + Utils.SQLBoolean(mInvoiceShowRateNameAcc)
                + "," + Utils.SQLSetIdStr(mDefaultRateNameID)
                + "," + Utils.SQLSetIdStr(mDefaultReservationRateNameID)
                + "," + Utils.SQLString(mPastelDebtorControlAccount, true)
                + "," + Utils.SQLString(mPastelGuestControlAccount, true)
                + "," + Utils.SQLString(mWebService, true)
                + "," + Utils.SQLSetIdStr(mWebPortNo)
                + "," + Utils.SQLSetIdStr(mWebCheckIPDelay)
                + "," + Utils.SQLSetIdStr(mWebPingHostDelay)
                + ",'" + mWebHolderGUID + "'"
                + ",'" + mWebVenueGUID + "'"
                + "," + Utils.SQLString(mTermsAndConditions, true)
                + "," + Utils.SQLString(mTimeDayEnd, true)
                + "," + Utils.SQLBoolean(mShowUserTasks)
                + "," + Utils.SQLBoolean(mIsLite)
                + "," + Utils.SQLBoolean(mBOSinRES)
                + "," + Utils.SQLBoolean(mResetReserColor)

                + "," + mConfDepositPercentage.ToString(CultureInfo.InvariantCulture)
                + "," + mConfDepositDue
                + "," + mConfPaymentPercentage.ToString(CultureInfo.InvariantCulture)
                + "," + mConfPaymentDue
                + "," + mSrvPortNo
                + "," + mLatitude.ToString(CultureInfo.InvariantCulture)
                + "," + mLongitude.ToString(CultureInfo.InvariantCulture)

                + "," + Utils.SQLBoolean(mInvoiceShowRateNameNonAcc)
                + "," + Utils.SQLBoolean(mIsTrail)
                + "," + Utils.SQLBoolean(mBOSinCMS)
                + "," + Utils.SQLBoolean(mHasSupport1)
                + "," + Utils.SQLSetIdStr(mInterfaceUserID)

                + "," + Utils.SQLString(mTentativeText, true)
                + "," + Utils.SQLString(mResResponsibleText, true)

                + "," + Utils.SQLBoolean(mForceRateAsk)
                + "," + Utils.SQLBoolean(mActiveOutsInPOS)
                + "," + Utils.SQLBoolean(mPrintNotePad)
                + "," + Utils.SQLBoolean(mUseDebtors)
                + "," + Utils.SQLBoolean(mWlistAsQuotes)

                + "," + mDepositDateType
                + "," + mDepositAccType
                + "," + Utils.SQLBoolean(mDepositLessComm)
                + "," + Utils.SQLString(mVenueSupport, true)
                + "," + Utils.SQLBoolean(mUseOLDDocs)

                + "," + Utils.SQLBoolean(mUseHTMLInvoices)
                + "," + Tables.SQLString("SdVenues", "CancellationPolicy", mCancellationPolicy, true)
                + "," + Tables.SQLString("SdVenues", "InvoiceMessage", mInvoiceMessage, true)
                + "," + Tables.SQLString("SdVenues", "ProFormaMessage", mProFormaMessage, true)
                + "," + Tables.SQLString("SdVenues", "DepositMessage", mDepositMessage, true)
                + "," + Tables.SQLString("SdVenues", "WaitlistMessage", mWaitlistMessage, true)
                + "," + Tables.SQLString("SdVenues", "QuotationMessage", mQuotationMessage, true)

                + "," + Tables.SQLString("SdVenues", "InvoiceHeader", mInvoiceHeader, true)
                + "," + Tables.SQLString("SdVenues", "ProFormaHeader", mProFormaHeader, true)
                + "," + Tables.SQLString("SdVenues", "DepositHeader", mDepositHeader, true)
                + "," + Tables.SQLString("SdVenues", "WaitlistHeader", mWaitlistHeader, true)
                + "," + Tables.SQLString("SdVenues", "QuotationHeader", mQuotationHeader, true)

                + "," + Utils.SQLBoolean(mInvoiceBanking)
                + "," + Utils.SQLBoolean(mProFormaBanking)
                + "," + Utils.SQLBoolean(mDepositBanking)
                + "," + Utils.SQLBoolean(mWaitlistBanking)
                + "," + Utils.SQLBoolean(mQuotationBanking)

                + "," + Utils.SQLBoolean(mInvoiceCancel)
                + "," + Utils.SQLBoolean(mProFormaCancel)
                + "," + Utils.SQLBoolean(mDepositCancel)
                + "," + Utils.SQLBoolean(mWaitlistCancel)
                + "," + Utils.SQLBoolean(mQuotationCancel)
                + "," + Utils.SQLBoolean(mAllowCheckOutWithoutInvoice)
                + "," + Utils.SQLBoolean(mAllowSMSWebservice)
                + "," + mInvoiceSummariseNonAcc
                + "," + mInvoiceDisplayAcc
                + "," + Utils.SQLSetIdStr(mWordTemplate)

                + "," + Utils.SQLSetIdStr(mCRSTimerSpeed)
                + "," + Utils.SQLBoolean(mCRSActive)

                + "," + Utils.SQLBoolean(mEnforceContactText1)
                + "," + Utils.SQLBoolean(mEnforceContactText2)
                + "," + Utils.SQLBoolean(mEnforceBussinessSource)
                + "," + Utils.SQLBoolean(mEnforceCarReg1)
                + "," + Utils.SQLBoolean(mEnforceEmail)
                + "," + Utils.SQLBoolean(mEnforceFax)
                + "," + Utils.SQLBoolean(mEnforceFname)
                + "," + Utils.SQLBoolean(mEnforceLname)
                + "," + Utils.SQLBoolean(mEnforceMobile)
                + "," + Utils.SQLBoolean(mEnforceNationality)
                + "," + Utils.SQLBoolean(mEnforceReason)
                + "," + Utils.SQLBoolean(mEnforceReservationText1)
                + "," + Utils.SQLBoolean(mEnforceReservationText2)
                + "," + Utils.SQLBoolean(mEnforceReservationText3)
                + "," + Utils.SQLBoolean(mEnforceReservationText4)
                + "," + Utils.SQLBoolean(mEnforceType)
                + "," + Utils.SQLBoolean(mEnforceVoucherNumber)
                + "," + Utils.SQLBoolean(mEnforceTelNo)

                + "," + mInvoiceDisplayNonAcc
                + "," + Utils.SQLString(mInvoiceDescAcc, true)
                + "," + Utils.SQLString(mInvoiceDescNonAcc, true)
                + "," + Tables.SQLString("SdVenues", "CRSAddress", mCRSAddress, true)
                + "," + Utils.SQLSetIdStr(mMaxGuests);

                // The location list is stored in a single column as one comma-separated string. It
                // is built by appending each entry followed by a comma, and the trailing comma is
                // removed afterwards.
                tmpStr = "";
                // A null mLocation makes this foreach throw before the try block is entered. That
                // exception therefore reaches the caller directly, without the log entry and the
                // wrapping that the catch block adds to database errors.
                foreach (string s in mLocation)
                {
                    // Entries are appended exactly as they are, with no trimming. An entry that
                    // itself contains a comma cannot be told apart from two separate entries once
                    // the joined text is stored.
                    tmpStr += s + ",";
                }
                // Only a non-empty buffer has a trailing comma to remove. For an empty list the
                // buffer has length zero, and Substring with a length of -1 would throw, so this
                // guard keeps the empty case as an empty string.
                if (tmpStr.Length >= 1)
                {
                    // Drops the final separator. Entries Beach and Bush build the text Beach,Bush
                    // with a trailing comma, which is cut here to Beach,Bush. An empty list stores
                    // the empty string '' rather than NULL.
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
                }

                // The joined list is wrapped in quotes by hand rather than passed to a formatter,
                // so the Location column receives exactly the joined text. The three price values
                // use the invariant culture, so a rate of 450.5 is written as 450.5 on every
                // machine. Under a culture with a comma decimal separator it would otherwise
                // become 450,5, which the server reads as two values, so the value count no longer
                // matches the column list.
                sSql += ",'" + tmpStr + "'"
                + "," + Tables.SQLString("SdVenues", "VenueType", mVenueType, true)
                + "," + mSinglesFrom.ToString(CultureInfo.InvariantCulture)
                + "," + mDormsFrom.ToString(CultureInfo.InvariantCulture)
                + "," + mSharingFrom.ToString(CultureInfo.InvariantCulture)
                + "," + Tables.SQLString("SdVenues", "ChildPolicy", mChildPolicy, true)
                + "," + Utils.SQLSetIdStr(mStarGrading)
                + "," + Tables.SQLString("SdVenues", "WebDescriptionShort", WebDescriptionShort, true)
                + "," + Tables.SQLString("SdVenues", "Attractions", mAttractions, true)
                + "," + Tables.SQLString("SdVenues", "EventsActivities", mEventsActivities, true);

                // Facilities are joined the same way as locations, into one comma-separated value
                // for the FacilitiesProvided column.
                tmpStr = "";
                // As with the location list, a null collection throws here, before any connection
                // is opened and outside the catch block.
                foreach (string s in mFacilitiesProvided)
                {
                    // Each facility is followed by a comma, so three facilities give three names
                    // and three commas before trimming.
                    tmpStr += s + ",";
                }
                // With no facilities the buffer stays empty, the trim is skipped, and
                // FacilitiesProvided receives ''.
                if (tmpStr.Length >= 1)
                {
                    // Removing one character leaves three facilities as three names separated by
                    // two commas.
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
                }
                // This value has to stay between EventsActivities and LanguagesSpoken to line up
                // with the column list. That is why the facilities join sits in the middle of the
                // value chain instead of being built before the statement.
                sSql += ",'" + tmpStr + "'"
                + "," + Tables.SQLString("SdVenues", "LanguagesSpoken", mLanguagesSpoken, true)
                + "," + Tables.SQLString("SdVenues", "Directions", mDirections, true)
                + "," + Tables.SQLString("SdVenues", "WebCancellationPolicy", mWebCancellationPolicy, true)
                + "," + Tables.SQLString("SdVenues", "DistFromAirport", mDistFromAirport, true)
                + "," + Tables.SQLString("SdVenues", "AirportName", mAirportName, true);

                // External websites form the third joined list. Their value is appended on its
                // own, just before the image IDs.
                tmpStr = "";
                // A null website collection throws here in the same way as the other two lists.
                foreach (string s in mExtWebsites)
                {
                    // Each address is followed by a separator comma, so two sites produce both
                    // addresses and two commas at this stage.
                    tmpStr += s + ",";
                }
                // For an empty collection the buffer stays empty and ExtWebsites receives ''.
                if (tmpStr.Length >= 1)
                {
                    // Cuts only the final comma, leaving exactly one comma between neighbouring
                    // addresses.
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
                }
                // Addresses are stored as typed, apart from the joining comma. A comma inside one
                // address is indistinguishable from a separator once stored.
                sSql += ",'" + tmpStr + "'";

                // The values continue in column-list order from Main_ImageID through
                // SaveCancelAsNoShow. Tax codes are appended as raw numbers, IDs pass through the
                // ID formatters, and two values use the long-ID variant. The @ placeholders in
                // this run (@LastBackupDate, @RenovationFrom, @RenovationTo and @POSRemoteResIP)
                // are bound later as command parameters, so they are written as names rather than
                // values. The company ID ternary near the end writes NULL for zero or less, so 0
                // becomes NULL while 17 is written as 17.
                sSql += "," + Utils.SQLSetIdStr(mMainImageID)
                + "," + Utils.SQLSetIdStr(mSmallImageID)
                + "," + Utils.SQLSetIdStr(mRoomsImageID)
                + "," + Utils.SQLSetIdStr(mFacilitiesImageID)
                + "," + mPrimaryTaxCode

                + "," + mLongStayTaxCode
                + "," + Tables.SQLString("SdVenues", "GDCCharacter", GDCCharacter, false)
                + "," + Utils.SQLBoolean(mInvoiceSummarisePackages)
                + "," + mInvoiceDisplayPayExp
                + "," + mInvoiceSummarisePayExp
                + "," + Utils.SQLBoolean(mRecordInternetPayments)
                + "," + Utils.SQLBoolean(mAllowCheckOutWithBalance)
                + ",'" + mCMSTimeArrive.Trim() + "'"
                + ",'" + mCMSTimeDepart.Trim() + "'"
                + "," + Utils.SQLBoolean(mInvoiceDetailedAccConfDesc)
                + "," + Utils.SQLBoolean(mCMSStartMonday)
                + "," + Utils.SQLSetIdStr(mInvoiceFormat)
                + "," + Utils.SQLBoolean(mForceTaxSelection)
                + "," + Utils.SQLBoolean(mShowSubTotals)
                + "," + Utils.SQLBoolean(mShowCustomHeader)

                + "," + Tables.SQLString("SdVenues", "KeyCardHostName", mKeyCardHostName, true)
                + "," + Utils.SQLSetIdStr(mKeyCardPortNumber)
                + "," + Tables.SQLString("SdVenues", "KeyCardUserGroup", mKeyCardUserGroup, true)
                + "," + Tables.SQLString("SdVenues", "KeyCardUserType", mKeyCardUserType, true)
                + "," + Tables.SQLString("SdVenues", "KeyCardLicenseCode", mKeyCardLicenseCode, true)
                + "," + Tables.SQLString("SdVenues", "KeyCardApplicationName", mKeyCardApplicationName, true)

                + "," + Utils.SQLBoolean(mAutomateTransactionsAtDayEnd)
                + "," + Utils.SQLBoolean(mGenerateAllDays)
                + "," + Utils.SQLBoolean(mDepositAccomOnly)
                + "," + Utils.SQLBoolean(mConfDepositAccomConfOnly)
                + "," + Utils.SQLBoolean(mInvoiceSummarisePackagesByDay)
                + "," + Utils.SQLBoolean(mGenAccommFromRates)
                + "," + Tables.SQLString("SdVenues", "ContactDatabaseServer", mContactDatabaseServer, true)
                + "," + Tables.SQLString("SdVenues", "ContactDatabaseName", mContactDatabaseName, true)
                + "," + Tables.SQLString("SdVenues", "AddressWorkAddress", mAddressWorkAddress, true)
                + "," + Tables.SQLString("SdVenues", "AddressWorkCity", mAddressWorkCity, true)
                + "," + Tables.SQLString("SdVenues", "AddressWorkProv", mAddressWorkProv, true)
                + "," + Tables.SQLString("SdVenues", "AddressWorkCode", mAddressWorkCode, true)
                + "," + Utils.SQLSetIdStr(mAddressWorkCntryID)
                + "," + Tables.SQLString("SdVenues", "AddressPostalAddress", mAddressPostalAddress, true)
                + "," + Tables.SQLString("SdVenues", "AddressPostalCity", mAddressPostalCity, true)
                + "," + Tables.SQLString("SdVenues", "AddressPostalProv", mAddressPostalProv, true)
                + "," + Tables.SQLString("SdVenues", "AddressPostalCode", mAddressPostalCode, true)
                + "," + Utils.SQLSetIdStr(mAddressPostalCntryID)
                + "," + Tables.SQLString("SdVenues", "CompanyRegNo", mCompanyRegNo, true)
                + "," + Tables.SQLString("SdVenues", "VATRegNo", mVATRegNo, true)
                + "," + Tables.SQLString("SdVenues", "TelBusiness", mTelBusiness, true)
                + "," + Tables.SQLString("SdVenues", "TelAfterHours", mTelAfterHours, true)
                + "," + Tables.SQLString("SdVenues", "TelFax", mTelFax, true)
                + "," + Tables.SQLString("SdVenues", "EmailManager", mEmailManager, true)
                + "," + Tables.SQLString("SdVenues", "WebSite", mWebSite, true)
                + "," + Utils.SQLSetIdStr(mCCardTypeID)
                + "," + Tables.SQLString("SdVenues", "CCardNumber", mCCardNumber, true)
                + "," + Tables.SQLString("SdVenues", "CCardHolderName", mCCardHolderName, true)
                // The card's security code is never stored: the column is written NULL.
                + "," + Tables.SQLString("SdVenues", "CCardCVVCode", string.Empty, true)
                + "," + Utils.SQLSetIdStr(mCCardExpMonth)
                + "," + Utils.SQLSetIdStr(mCCardExpYear)

                + "," + Utils.SQLSetIdStr(mBankAccountTypeID)
                + "," + Tables.SQLString("SdVenues", "BankName", mBankName, true)
                + "," + Tables.SQLString("SdVenues", "BankBranchName", mBankBranchName, true)
                + "," + Tables.SQLString("SdVenues", "BankBranchCode", mBankBranchCode, true)
                + "," + Tables.SQLString("SdVenues", "BankAccountHolder", mBankAccountHolder, true)
                + "," + Tables.SQLString("SdVenues", "BankAccountNumber", mBankAccountNumber, true)
                + "," + Tables.SQLString("SdVenues", "BankSwiftCode", mBankSwiftCode, true)
                + "," + Tables.SQLString("SdVenues", "AccountNumber", mAccountNumber, true)
                + "," + Tables.SQLString("SdVenues", "CompanyName", mCompanyName, true)

                + "," + Tables.SQLString("SdVenues", "MerchantNumber", mMerchantNumber, true)
                + "," + Utils.SQLBoolean(mEnforceOnlineModeOfTravel)
                + "," + Utils.SQLBoolean(mEnforceOnlineBusinessSource)

                + "," + Utils.SQLSetIdStr(mDefaultCountryID)
                + "," + Utils.SQLSetIdStr(mDefaultTitleID)
                + "," + Utils.SQLBoolean(mProtectInvoices)
                + "," + Utils.SQLBoolean(mForceCashupsBeforeDayEnd)
                + "," + Utils.SQLBoolean(mDayEndPaymentsByCaptureDate)

                + "," + Utils.SQLBoolean(mShowSummary)
                + "," + Tables.SQLString("SdVenues", "LevyHeading", mLevyHeading, false)

                + "," + Tables.SQLString("SdVenues", "SurveyEmailAddress", mSurveyEmailAddress, true)
                + "," + Utils.SQLBoolean(mSurveyActive)
                + "," + Utils.SQLBoolean(mSurveyManualControl)
                + "," + Utils.SQLBoolean(mEnforceOnCheckIn)
                + "," + Utils.SQLBoolean(mDrawStockFromMainStorage)

                + "," + Utils.SQLSetIdStr(mVenueBackupSetting)
                + ",@LastBackupDate"
                + "," + Utils.SQLBoolean(mEnforceProvinceState)

                + "," + Utils.SQLBoolean(mInvoiceSummarisePackagesByReservation)
                + "," + Utils.SQLBoolean(mInvoiceSummarisePOSTrans)
                + "," + Tables.SQLString("SdVenues", "BirthdayMessage", mBirthdayMessage, true)
                + "," + Tables.SQLString("SdVenues", "BirthdayEmailSubject", mBirthdayEmailSubject, true)
                + "," + Tables.SQLString("SdVenues", "AnniversaryMessage", mAnniversaryMessage, true)
                + "," + Tables.SQLString("SdVenues", "AnniversaryEmailSubject", mAnniversaryEmailSubject, true)
                + "," + Utils.SQLBoolean(mSmallRemarksBox)
                + "," + Utils.SQLBoolean(mConvertCustomDocsPDF)
                + "," + Utils.SQLSetIdStr(mEstID)
                + "," + Utils.SQLSetIdStr(meGuestSurvUID)
                + "," + Tables.SQLString("SdVenues", "eGuestSurvPDW", meGuestSurvPDW, true)

                + "," + Tables.SQLString("SdVenues", "Name", mName, true)
                + "," + Utils.SQLBoolean(mManageByInvoiceControl)
                + "," + mZeroRatedTaxCode

                + "," + mStandardAccommodationTaxCode
                + "," + mBadDebtTaxCode
                + "," + Utils.SQLSetIdStr(mAccountingSystem)
                + "," + Utils.SQLBoolean(mUsePastelLiveSystem)
                + "," + Utils.SQLString(mPastelGLSupplierCode, true)
                + "," + Utils.SQLString(mPastelGLSupplierDescription, true)
                + "," + Utils.SQLString(mPastelGLDepositCode, true)
                + "," + Utils.SQLString(mPastelGLDepositDescription, true)
                + "," + Utils.SQLSetIdStr(mPastelSupplierTaxID)
                + "," + Utils.SQLSetIdStr(mPastelCompanyID)
                + "," + Tables.SQLString("SdVenues", "AutomatedEmailMessage", mAutomatedEmailMessage, true)
                + "," + Utils.SQLBoolean(mPastelExludeSuppliersGRVs)
                + "," + Utils.SQLString(mRevinateUsername, true)
                + "," + Utils.SQLString(mRevinatePassword, true)
                + "," + Tables.SQLString("SdVenues", "EverlyticAPIKey", mEverlyticAPIKey, true)
                + "," + Tables.SQLString("SdVenues", "EverlyticUserName", mEverlyticUserName, true)
                + "," + Utils.SQLBoolean(mPostSummary)
                + "," + Utils.SQLSetIdStr(mPayNowID)
                + "," + Utils.SQLBoolean(mDisallowUpgrade)
                + "," + Tables.SQLString("SdVenues", "SageUserName", mSageUserName, true)
                + "," + Tables.SQLString("SdVenues", "SagePassword", mSagePassword, true)

                + "," + Utils.SQLBoolean(mPastelExcludePayments)
                + "," + Utils.SQLBoolean(mPermitInHouseCheckedOutOnly)
                + "," + Utils.SQLSetIdStr(mKeyCardProviderID)

                + "," + Utils.SQLString(mIndemnityText, true)
                + "," + Utils.SQLBoolean(mCMSAutomateAccomChg)
                + "," + Utils.SQLBoolean(mCMSAutomateConfChg)
                + "," + Utils.SQLBoolean(mRequestBackup)
                + "," + Utils.SQLBoolean(mActivateForeignCurrency)
                + "," + Utils.SQLString(mAlternativeCurrencyName, true)
                + "," + Utils.SQLBoolean(mFixCommission)

                + "," + Utils.SQLBoolean(mInvoicePackage)
                + "," + Utils.SQLBoolean(mProFormaPackage)
                + "," + Utils.SQLBoolean(mDepositPackage)
                + "," + Utils.SQLBoolean(mWaitlistPackage)
                + "," + Utils.SQLBoolean(mQuotationPackage)

                + "," + mReplicateOptionsMaster
                + "," + mReplicateOptionsSlave1
                + "," + mReplicateOptionsSlave2
                + "," + Tables.SQLString("SdVenues", "CancellationPolicyConference", mCancellationPolicyConference, true)
                + "," + Tables.SQLString("SdVenues", "AdminFirstName", mAdminFirstName, true)
                + "," + Tables.SQLString("SdVenues", "AdminLastName", mAdminLastName, true)
                + "," + Tables.SQLString("SdVenues", "WebCancellationPolicy2", mWebCancellationPolicy2, true)
                + "," + Tables.SQLString("SdVenues", "PetsPolicy", mPetsPolicy, true)
                + "," + Tables.SQLString("SdVenues", "ChildPolicy2", mChildPolicy2, true)
                + "," + Utils.SQLBoolean(mGuestIdentification)
                + "," + Utils.SQLBoolean(mInformArrivalTime)
                + "," + Utils.SQLBoolean(mRenovation)
                + "," + Utils.SQLBoolean(mPayBeforeStay)
                + "," + Utils.SQLBoolean(mSecurityDeposit)
                + "," + mSecurityDepositAmount.ToString(CultureInfo.InvariantCulture)
                + "," + Tables.SQLString("SdVenues", "AirportCode", mAirportCode, true)
                + "," + mTransportPrice.ToString(CultureInfo.InvariantCulture)
                + "," + Tables.SQLString("SdVenues", "JourneyTime", mJourneyTime, true)
                + "," + Utils.SQLBoolean(mTransportArranged)
                + "," + Tables.SQLString("SdVenues", "TransportType", mTransportType, true)
                + "," + Utils.SQLBoolean(mTattooRestriction)
                + ",@RenovationFrom"
                + ",@RenovationTo"
                + "," + Utils.SQLBoolean(mHasRestaurant)
                + "," + mBreakfastPrice.ToString(CultureInfo.InvariantCulture)
                + "," + Tables.SQLString("SdVenues", "ReportServers", mReportServers, true)
                + "," + Utils.SQLSetIdStr(mDefaultConferenceRateNameID)
                + "," + Utils.SQLSetIdStr(mDefaultCMSCalenderView)
                + "," + Utils.SQLBoolean(mEnforceOnlineMobileNo)
                + "," + Utils.SQLBoolean(mEnforceOnlineTelNo)
                + "," + Utils.SQLBoolean(mEnforceOnlineAddress)
                + "," + Utils.SQLBoolean(mEnforceOnlineNationality)
                + "," + Utils.SQLBoolean(mShowOnlineModeOfTravel)
                + "," + Utils.SQLBoolean(mShowOnlineBusinessSource)
                + "," + Utils.SQLBoolean(mShowOnlineMobileNo)
                + "," + Utils.SQLBoolean(mShowOnlineTelNo)
                + "," + Utils.SQLBoolean(mShowOnlineAddress)
                + "," + Utils.SQLBoolean(mShowOnlineNationality)
                + "," + Utils.SQLSetIdStr(mScaleEANCode)
                + "," + Utils.SQLBoolean(mESDActive)
                + "," + Utils.SQLSetIdStr(mProformaFormat)
                + "," + Utils.SQLSetIdStr(mQuotationFormat)
                + "," + Utils.SQLSetIdStr(mWaitlistFormat)
                + "," + Utils.SQLSetIdStr(mDepositFormat)
                + "," + Utils.SQLSetIdStr(mWordInvoiceTemplate)
                + "," + Utils.SQLSetIdStr(mWordProformaTemplate)
                + "," + Utils.SQLSetIdStr(mWordDepositTemplate)
                + "," + Utils.SQLSetIdStr(mWordQuotationTemplate)
                + "," + Utils.SQLSetIdStr(mWordWaitlistTemplate)
                + "," + Utils.SQLString(mCalendarDisplay, true)
                + "," + Utils.SQLSetIdStr(mServerNo)
                + "," + Utils.SQLBoolean(mSingleGroupContact)
                + "," + Utils.SQLString(mPastelExpensesCode, true)
                + "," + Utils.SQLBoolean(mPermitActiveOutDayEnd)
                + "," + Utils.SQLSetIdStr(mForceDayEndDays)
                + "," + Utils.SQLString(mPastelExpensesDescription, true)
                + "," + Utils.SQLString(mPastelCOSCode, true)
                + "," + Utils.SQLString(mPastelCOSDescription, true)
                + ",@POSRemoteResIP"
                + "," + Utils.SQLBoolean(mPOSRemoteRes.PostCasualSales)
                + "," + Utils.SQLString(mPersonalInfoAuthText, true)
                + "," + Utils.SQLString(mMarketingAuthText, true)
                + "," + Utils.SQLBoolean(mInvoiceSummarisePackagesByPax)
                + "," + Utils.SQLBoolean(mAutoCancelReservations)
                + "," + Utils.SQLString(mBreakfastEndTime, false)
                + "," + Utils.SQLString(mLunchEndTime, false)
                + "," + Utils.SQLString(mDinnerStartTime, false)
                + "," + Utils.SQLString(mDinnerEndTime, false)
                + "," + Utils.SQLBoolean(mPostSummaryTotals)
                + ",'" + mPastelDebtorControlGuid + "'"
                + ",'" + mPastelCashSaleGuid + "'"
                + "," + Utils.SQLString(mPastelAccommodationTaxItemCode, true)
                + ",'" + mPastelSupplierItemGuid + "'"
                + ",'" + mPastelCreateItemGuid + "'"
                + "," + Utils.SQLString(mBookingComVenueName, true)
                + "," + Utils.SQLString(mSecurityDepositCollectMethod, true)
                + "," + Utils.SQLString(mSecurityDepositCollectWhen, true)
                + "," + Utils.SQLSetIdStr(mSecurityDepositCollectNumDays)
                + "," + Utils.SQLString(mSecurityDepositReturnMethod, true)
                + "," + Utils.SQLString(mSecurityDepositReturnWhen, true)
                + "," + Utils.SQLBoolean(mEnforceOnlineIDPassport)
                + "," + Utils.SQLBoolean(mShowOnlineIDPassport)
                + "," + Utils.SQLSetIdStr(mPastelPayoutSuppAccountID)
                + "," + Utils.SQLBoolean(AllowDuplicateKeyCards)
                + "," + Utils.SQLBoolean(ShowRatePDF)
                + "," + ((PayGateCompanyID <= 0) ? "NULL" : PayGateCompanyID.ToString())
                + "," + Utils.SQLString(PayGatePassword, true)
                + "," + Utils.SQLSetIDLongStr(ZapperMerchantID)
                + "," + Utils.SQLString(ZapperIP, true)
                + "," + Utils.SQLSetIdStr(ZapperPort)
                + ",'" + ZapperToken + "'"
                + ",'" + ZapperKey + "'"
                + "," + Utils.SQLSetIdStr(ZapperCurrencyID)
                + "," + Utils.SQLSetIDLongStr(ZapperSiteID)
                + "," + Utils.SQLBoolean(AutoMoveTempBookings)
                + "," + Utils.SQLBoolean(mAllocateSupervisorPaymentsToWaiter)
                + "," + Utils.SQLSetIdStr(BDCReviewUserID)
                + "," + ReviewTotalScore.ToString(CultureInfo.InvariantCulture)
                + "," + ReviewCleanScore.ToString(CultureInfo.InvariantCulture)
                + "," + ReviewLocationScore.ToString(CultureInfo.InvariantCulture)
                + "," + ReviewComfortScore.ToString(CultureInfo.InvariantCulture)
                + "," + ReviewValueScore.ToString(CultureInfo.InvariantCulture)
                + "," + Utils.SQLBoolean(PreventNonZeroCutCard)
                + "," + Utils.SQLBoolean(mEmployeeDoNotify)
                + "," + Utils.SQLSetIdStr(mEmployeeNotifyID)
                + "," + Utils.SQLBoolean(mAutoSendAccomConfirmation)
                + "," + Utils.SQLBoolean(mAutoSendConfConfirmation)
                + "," + Utils.SQLBoolean(mAutoInvoiceBanking)
                + "," + Utils.SQLBoolean(mAutoInvoicePackage)
                + "," + Utils.SQLBoolean(mAutoInvoiceCancel)
                + "," + Utils.SQLString(mBookingcomMessage, true)
                + "," + Utils.SQLSetIdStr(mConfirmGuestDocumentID)
                + "," + Utils.SQLSetIdStr(mConfirmCompanyDocumentID)
                + "," + Utils.SQLSetIdStr(mConfirmGroupGuestDocumentID)
                + "," + Utils.SQLSetIdStr(mConfirmGroupCompanyDocumentID)
                + "," + Utils.SQLBoolean(mDoAutoSendDocs)
                + "," + Utils.SQLString(mOnlineReservationText, true)
                + "," + Utils.SQLString(mManualReservationText, true)
                + "," + Utils.SQLBoolean(SaveCancelAsNoShow)

                + ")";

            }
            else
            {
                // The update sets columns by name, so unlike the insert the order of its pairs
                // does not matter, but every pair except the first needs a leading comma. Its
                // column set differs from the insert: it also writes GOAText, GOSMsgCellNo,
                // eGuestText and IgnoreDatesOnCheckInAppSearch, it never writes VenueID or
                // ExpiryValue, and it writes ReserSkin only for the first skin type. The row is
                // found by mVenueID in the final WHERE clause. A venue ID that matches no row
                // makes the command affect zero rows, and the method then returns false.
                sSql = "" +
                "UPDATE SdVenues SET AccountID=" + Utils.SQLSetIdStr(mAccountID) +
                ",TimeArrive='" + mTimeArrive.Trim() + "'" +
                ",TimeDepart='" + mTimeDepart.Trim() + "'" +
                ",DepositPercentage=" + mDepositPercentage.ToString(CultureInfo.InvariantCulture) +
                ",DepositDays=" + mDepositDue +
                ",RoundAccAmnts=" + Utils.SQLBoolean(mRoundAccAmnts) +
                ",MayRun=" + (int)mVenueApps +
                ",CurrencySymbol='" + mCurrencySymbol.Trim() + "'" +
                ",NumberOfRooms = " + mNumberOfRooms +
                ",NumberOfSites = " + mNumberOfSites +
                ",NumberOfWorkstations=" + mNumberOfWorkstations +
                ",SupportType = '" + mSupportType.Trim() + "'" +
                ",Version = '" + mVersion.Trim() + "'" +
                ",IsRental = " + Utils.SQLBoolean(mIsRental) +
                ",AmountAcquired = " + mAmountAcquired.ToString(CultureInfo.InvariantCulture) +
                ",SupportRemarks = '" + mSupportRemarks.Trim().Replace("'", "''") + "'" +
                ",AllocationDays = " + mAllocDays +
                ",ForceDeposit = " + Utils.SQLBoolean(mForceDeposit) +
                ",ForceDepositPayment=" + Utils.SQLBoolean(mForceDepositPayment) +
                ",CommAutomate=" + Utils.SQLBoolean(mCommAutomate) +
                ",CommOnInvoice=" + Utils.SQLBoolean(mCommOnInvoice) +
                ",CommOnAccomOnly=" + Utils.SQLBoolean(mCommOnAccomOnly) +
                ",TomsaPercentage = " + mTomsaPercentage.ToString(CultureInfo.InvariantCulture) +
                ",TomsaDisplay = " + Utils.SQLBoolean(mTomsaDisplay) +
                ",YearEnd = " + mYearEnd +
                ",PastelCatagory = " + mPastelCategory;
                // Only the first skin type adds a ReserSkin assignment here. For any other skin no
                // assignment is added, so the stored ReserSkin keeps its previous value rather
                // than being set to 0 as the insert would.
                if (mSkinType == Enums.SkinTypes.Skin1)
                {
                    // The int 1 is concatenated into the text, giving ReserSkin = 1 in the
                    // statement.
                    sSql += ",ReserSkin = " + 1;
                }

                // Each following pair begins with its own comma, so a single pair can be moved or
                // removed without editing its neighbours. The quote-doubled path and child labels
                // use the same escaping as the insert, so a value saved through either branch
                // reads back the same.
                sSql += ",ExportPath = '" + mExportPath.Trim().Replace("'", "''") + "'" +
                ",Child1Text = '" + mChild1Text.Trim().Replace("'", "''") + "'" +
                ",Child2Text = '" + mChild2Text.Trim().Replace("'", "''") + "'" +
                ",Child3Text = '" + mChild3Text.Trim().Replace("'", "''") + "'" +
                ",UserLabel = " + Utils.SQLString(mReservationText1, false) +
                ",UserField1Label = " + Utils.SQLString(mReservationText2, false) +
                ",UserField2Label = " + Utils.SQLString(mReservationText3, false) +
                ",UserField3Label = " + Utils.SQLString(mReservationText4, false) +
                ",ContactText1 = " + Utils.SQLString(mContactText1, false) +
                ",ContactText2 = " + Utils.SQLString(mContactText2, false) +
                ",LinesToSkip = " + mLinesToSkip +
                ",PrintStdHeader = " + Utils.SQLBoolean(mPrintStdHeader) +
                ",AutomateTransactions=" + Utils.SQLBoolean(mAutomateTransactions) +
                ",RateIncludeTomsa=" + Utils.SQLBoolean(mRateIncludeTomsa) +
                ",Logo_ImageID=" + Utils.SQLSetIdStr(mLogoImageID) +
                ",Brochure_ImageID=" + Utils.SQLSetIdStr(mBrochureImageID) +
                ",Map_ImageID=" + Utils.SQLSetIdStr(mMapImageID) +
                ",Watermark_ImageID=" + Utils.SQLSetIdStr(mWatermarkImageID) +
                ",PromptReason=" + Utils.SQLBoolean(mPromptReason) +
                ",CancelResWithPayments=" + Utils.SQLBoolean(mCancelReservationWithPayments) +
                ",AllowTransEditAny=" + Utils.SQLBoolean(mAllowTransEditAny) +
                ",AllowTransReverseAny=" + Utils.SQLBoolean(mAllowTransReverseAny) +
                ",AllowInvoiceCancel=" + Utils.SQLBoolean(mAllowInvoiceCancel) +
                ",UseProductTypeRate=" + Utils.SQLBoolean(mUseProductTypeRate) +
                ",PromptCashup=" + Utils.SQLBoolean(mPromptCashup) +
                ",ProtectReports=" + Utils.SQLBoolean(mProtectReports) +
                ",InvoiceExclLevyFromPackage=" + Utils.SQLBoolean(mInvoiceExclLevyFromPackage) +
                ",InvoiceSummariseAcc=" + mInvoiceSummariseAcc +
                ",InvoiceShowRateNameAcc=" + Utils.SQLBoolean(mInvoiceShowRateNameAcc) +
                ",RateNameID=" + Utils.SQLSetIdStr(mDefaultRateNameID) +
                ",Reservation_RateNameID=" + Utils.SQLSetIdStr(mDefaultReservationRateNameID) +
                ",PastelDebtorControlAccount=" + Utils.SQLString(mPastelDebtorControlAccount, true) +
                ",PastelGuestControlAccount=" + Utils.SQLString(mPastelGuestControlAccount, true) +
                ",WebService=" + Utils.SQLString(mWebService, true) +
                ",WebPortNo=" + Utils.SQLSetIdStr(mWebPortNo) +
                ",WebCheckIPDelay=" + Utils.SQLSetIdStr(mWebCheckIPDelay) +
                ",WebPingHostDelay=" + Utils.SQLSetIdStr(mWebPingHostDelay) +
                ",WebCGUIDno='" + mWebHolderGUID + "'" +
                ",WebVGUIDno='" + mWebVenueGUID + "'" +
                ",WebDescription=" + Utils.SQLString(mTermsAndConditions, true) +
                ",TimeDayEnd=" + Utils.SQLString(mTimeDayEnd, true) +
                ",ShowUserTasks=" + Utils.SQLBoolean(mShowUserTasks) +
                ",IsLite=" + Utils.SQLBoolean(mIsLite) +
                ",BOSinRES=" + Utils.SQLBoolean(mBOSinRES) +
                ",ResetReserColor=" + Utils.SQLBoolean(mResetReserColor) +
                ",ConfDepositPercentage=" + mConfDepositPercentage.ToString(CultureInfo.InvariantCulture) +
                ",ConfDepositDays=" + mConfDepositDue +
                ",ConfPaymentPercentage=" + mConfPaymentPercentage.ToString(CultureInfo.InvariantCulture) +
                ",ConfPaymentDays=" + mConfPaymentDue +
                ",SrvPortNo=" + mSrvPortNo +
                ",Latitude=" + mLatitude.ToString(CultureInfo.InvariantCulture) +
                ",Longitude=" + mLongitude.ToString(CultureInfo.InvariantCulture) +
                ",InvoiceShowRateNameNonAcc=" + Utils.SQLBoolean(mInvoiceShowRateNameNonAcc) +
                ",IsTrail=" + Utils.SQLBoolean(mIsTrail) +
                ",BOSinCMS=" + Utils.SQLBoolean(mBOSinCMS) +
                ",SuppOpt1=" + Utils.SQLBoolean(mHasSupport1) +
                ",Int_UserID=" + Utils.SQLSetIdStr(mInterfaceUserID) +
                ",TentativeText=" + Utils.SQLString(mTentativeText, true) +
                ",ResResponsibleText=" + Utils.SQLString(mResResponsibleText, true) +
                ",ForceRateAsk=" + Utils.SQLBoolean(mForceRateAsk) +
                ",ActiveOutsInPOS=" + Utils.SQLBoolean(mActiveOutsInPOS) +
                ",PrintNotePad=" + Utils.SQLBoolean(mPrintNotePad) +
                ",UseDebtors=" + Utils.SQLBoolean(mUseDebtors) +
                ",WlistAsQuotes=" + Utils.SQLBoolean(mWlistAsQuotes) +
                ",DepositDateType=" + mDepositDateType +
                ",DepositAccType=" + mDepositAccType +
                ",DepositLessComm=" + Utils.SQLBoolean(mDepositLessComm) +
                ",VenueSupport=" + Utils.SQLString(mVenueSupport, true) +
                ",UseOLDDocs=" + Utils.SQLBoolean(mUseOLDDocs) +

                ",UseHTMLInvoices=" + Utils.SQLBoolean(mUseHTMLInvoices) +
                ",CancellationPolicy=" + Tables.SQLString("SdVenues", "CancellationPolicy", mCancellationPolicy, true) +
                ",InvoiceMessage=" + Tables.SQLString("SdVenues", "InvoiceMessage", mInvoiceMessage, true) +
                ",ProFormaMessage=" + Tables.SQLString("SdVenues", "ProFormaMessage", mProFormaMessage, true) +
                ",DepositMessage=" + Tables.SQLString("SdVenues", "DepositMessage", mDepositMessage, true) +
                ",WaitlistMessage=" + Tables.SQLString("SdVenues", "WaitlistMessage", mWaitlistMessage, true) +
                ",QuotationMessage=" + Tables.SQLString("SdVenues", "QuotationMessage", mQuotationMessage, true) +
                ",InvoiceHeader=" + Tables.SQLString("SdVenues", "InvoiceHeader", mInvoiceHeader, true) +
                ",ProFormaHeader=" + Tables.SQLString("SdVenues", "ProFormaHeader", mProFormaHeader, true) +
                ",DepositHeader=" + Tables.SQLString("SdVenues", "DepositHeader", mDepositHeader, true) +
                ",WaitlistHeader=" + Tables.SQLString("SdVenues", "WaitlistHeader", mWaitlistHeader, true) +
                ",QuotationHeader=" + Tables.SQLString("SdVenues", "QuotationHeader", mQuotationHeader, true) +
                ",InvoiceBanking=" + Utils.SQLBoolean(mInvoiceBanking) +
                ",ProFormaBanking=" + Utils.SQLBoolean(mProFormaBanking) +
                ",DepositBanking=" + Utils.SQLBoolean(mDepositBanking) +
                ",WaitlistBanking=" + Utils.SQLBoolean(mWaitlistBanking) +
                ",QuotationBanking=" + Utils.SQLBoolean(mQuotationBanking) +
                ",InvoiceCancel=" + Utils.SQLBoolean(mInvoiceCancel) +
                ",ProFormaCancel=" + Utils.SQLBoolean(mProFormaCancel) +
                ",DepositCancel=" + Utils.SQLBoolean(mDepositCancel) +
                ",WaitlistCancel=" + Utils.SQLBoolean(mWaitlistCancel) +
                ",QuotationCancel=" + Utils.SQLBoolean(mQuotationCancel) +
                ",CheckOutWithoutInvoice=" + Utils.SQLBoolean(mAllowCheckOutWithoutInvoice) +
                ",AllowSMSWebservice=" + Utils.SQLBoolean(mAllowSMSWebservice) +
                ",InvoiceSummariseNonAcc=" + mInvoiceSummariseNonAcc +
                ",InvoiceDisplayAcc=" + mInvoiceDisplayAcc +
                ",WordTemplate=" + Utils.SQLSetIdStr(mWordTemplate) +
                ",CRSTimerSpeed=" + Utils.SQLSetIdStr(mCRSTimerSpeed) +
                ",CRSActive=" + Utils.SQLBoolean(mCRSActive) +

                ",EnforceContactText1=" + Utils.SQLBoolean(mEnforceContactText1) +
                ",EnforceContactText2=" + Utils.SQLBoolean(mEnforceContactText2) +
                ",EnforceBussinessSource=" + Utils.SQLBoolean(mEnforceBussinessSource) +
                ",EnforceCarReg1=" + Utils.SQLBoolean(mEnforceCarReg1) +
                ",EnforceEmail=" + Utils.SQLBoolean(mEnforceEmail) +
                ",EnforceFax=" + Utils.SQLBoolean(mEnforceFax) +
                ",EnforceFname=" + Utils.SQLBoolean(mEnforceFname) +
                ",EnforceLname=" + Utils.SQLBoolean(mEnforceLname) +
                ",EnforceMobile=" + Utils.SQLBoolean(mEnforceMobile) +
                ",EnforceNationality=" + Utils.SQLBoolean(mEnforceNationality) +
                ",EnforceReason=" + Utils.SQLBoolean(mEnforceReason) +
                ",EnforceReservationText1=" + Utils.SQLBoolean(mEnforceReservationText1) +
                ",EnforceReservationText2=" + Utils.SQLBoolean(mEnforceReservationText2) +
                ",EnforceReservationText3=" + Utils.SQLBoolean(mEnforceReservationText3) +
                ",EnforceReservationText4=" + Utils.SQLBoolean(mEnforceReservationText4) +
                ",EnforceType=" + Utils.SQLBoolean(mEnforceType) +
                ",EnforceVoucherNumber=" + Utils.SQLBoolean(mEnforceVoucherNumber) +
                ",EnforceTelNo=" + Utils.SQLBoolean(mEnforceTelNo) +

                ",InvoiceDisplayNonAcc=" + mInvoiceDisplayNonAcc +
                ",InvoiceDescAcc=" + Utils.SQLString(mInvoiceDescAcc, true) +
                ",InvoiceDescNonAcc=" + Utils.SQLString(mInvoiceDescNonAcc, true) +
                ",CRSAddress=" + Tables.SQLString("SdVenues", "CRSAddress", mCRSAddress, true) +
                ",MaxGuests=" + Utils.SQLSetIdStr(mMaxGuests) +


                ",InvoicePackage=" + Utils.SQLBoolean(mInvoicePackage) +
                ",ProFormaPackage=" + Utils.SQLBoolean(mProFormaPackage) +
                ",DepositPackage=" + Utils.SQLBoolean(mDepositPackage) +
                ",WaitlistPackage=" + Utils.SQLBoolean(mWaitlistPackage) +
                ",QuotationPackage=" + Utils.SQLBoolean(mQuotationPackage) +

                "";

                // The three list columns are rebuilt from the in-memory collections on every
                // update. The stored lists therefore always match the current collections, and an
                // empty collection clears its column to ''.
                tmpStr = "";
                // A null location collection throws here, before the connection is opened, exactly
                // as in the insert branch.
                foreach (string s in mLocation)
                {
                    // Entries are joined as they are, with a comma after each one.
                    tmpStr += s + ",";
                }
                // Without this guard an empty buffer would reach Substring with a length of -1 and
                // throw.
                if (tmpStr.Length >= 1)
                {
                    // Two locations leave one separating comma once the final comma is cut.
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
                }
                // Location is set from the joined text, and the assignments continue into the
                // web-listing columns. WebDescriptionShort here reads the field
                // mWebDescriptionShort, while the insert branch reads the WebDescriptionShort
                // property. Prices again use the invariant culture so that the decimal point stays
                // a point.
                sSql += ",Location='" + tmpStr + "'" +
                ",VenueType=" + Tables.SQLString("SdVenues", "VenueType", mVenueType, true) +
                ",SinglesFrom=" + mSinglesFrom.ToString(CultureInfo.InvariantCulture) +
                ",DormsFrom=" + mDormsFrom.ToString(CultureInfo.InvariantCulture) +
                ",SharingFrom=" + mSharingFrom.ToString(CultureInfo.InvariantCulture) +
                ",ChildPolicy=" + Tables.SQLString("SdVenues", "ChildPolicy", mChildPolicy, true) +
                ",StarGrading=" + Utils.SQLSetIdStr(mStarGrading) +
                ",WebDescriptionShort=" + Tables.SQLString("SdVenues", "WebDescriptionShort", mWebDescriptionShort, true) +
                ",Attractions=" + Tables.SQLString("SdVenues", "Attractions", mAttractions, true) +
                ",EventsActivities=" + Tables.SQLString("SdVenues", "EventsActivities", mEventsActivities, true);

                // Facilities are rejoined from scratch. Because the buffer is reset here, no
                // location text carries over into FacilitiesProvided.
                tmpStr = "";
                // A null facility collection throws at this point.
                foreach (string s in mFacilitiesProvided)
                {
                    // Each facility name is followed by a separator comma.
                    tmpStr += s + ",";
                }
                // An empty facility collection skips the trim and sets FacilitiesProvided to ''.
                if (tmpStr.Length >= 1)
                {
                    // One character is removed, which is always the comma added after the last
                    // facility.
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
                }
                // FacilitiesProvided is assigned directly from the joined text, with quotes added
                // by hand.
                sSql += ",FacilitiesProvided='" + tmpStr + "'" +
                ",LanguagesSpoken=" + Tables.SQLString("SdVenues", "LanguagesSpoken", mLanguagesSpoken, true) +
                ",Directions=" + Tables.SQLString("SdVenues", "Directions", mDirections, true) +
                ",WebCancellationPolicy=" + Tables.SQLString("SdVenues", "WebCancellationPolicy", mWebCancellationPolicy, true) +
                ",DistFromAirport=" + Tables.SQLString("SdVenues", "DistFromAirport", mDistFromAirport, true) +
                ",AirportName=" + Tables.SQLString("SdVenues", "AirportName", mAirportName, true);

                // The website buffer is reset before joining, for the same reason as the
                // facilities list.
                tmpStr = "";
                // A null website collection throws here.
                foreach (string s in mExtWebsites)
                {
                    // Each address gets a trailing comma at this stage.
                    tmpStr += s + ",";
                }
                // No websites leaves the buffer empty, so ExtWebsites becomes ''.
                if (tmpStr.Length >= 1)
                {
                    // Cuts the comma after the last address.
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
                }

                // ExtWebsites closes the list assignments. The remaining pairs mirror the insert
                // values: decimals are formatted in the invariant culture, and LastBackupDate,
                // RenovationFrom, RenovationTo and POSRemoteResIP take @ placeholders that are
                // bound after the statement is built. SaveCancelAsNoShow sits among the payment
                // settings here rather than at the end as in the insert, which is harmless because
                // the update matches columns by name.
                sSql += ",ExtWebsites='" + tmpStr + "'" +
                ",Main_ImageID=" + Utils.SQLSetIdStr(mMainImageID) +
                ",Small_ImageID=" + Utils.SQLSetIdStr(mSmallImageID) +
                ",Rooms_ImageID=" + Utils.SQLSetIdStr(mRoomsImageID) +
                ",Facilities_ImageID=" + Utils.SQLSetIdStr(mFacilitiesImageID) +
                ",PrimaryTaxCode=" + mPrimaryTaxCode +
                ",LongStayTaxCode=" + mLongStayTaxCode +
                ",GDCCharacter=" + Tables.SQLString("SdVenues", "GDCCharacter", GDCCharacter, false) +
                ",InvoiceSummarisePackages=" + Utils.SQLBoolean(mInvoiceSummarisePackages) +
                ",InvoiceDisplayPayExp=" + mInvoiceDisplayPayExp +
                ",InvoiceSummarisePayExp=" + mInvoiceSummarisePayExp +
                ",RecordInternetPayments=" + Utils.SQLBoolean(mRecordInternetPayments) +
                ",AllowCheckOutWithoutPayments=" + Utils.SQLBoolean(mAllowCheckOutWithBalance) +
                ",CMSTimeArrive='" + mCMSTimeArrive.Trim() + "'" +
                ",CMSTimeDepart='" + mCMSTimeDepart.Trim() + "'" +
                ",InvoiceDetailedConfAccDesc=" + Utils.SQLBoolean(mInvoiceDetailedAccConfDesc) +
                ",CMSStartMonday=" + Utils.SQLBoolean(mCMSStartMonday) +
                ",InvoiceFormat=" + Utils.SQLSetIdStr(mInvoiceFormat) +
                ",ForceTaxSelection=" + Utils.SQLBoolean(mForceTaxSelection) +
                ",ShowSubTotals=" + Utils.SQLBoolean(mShowSubTotals) +
                ",ShowCustomHeader=" + Utils.SQLBoolean(mShowCustomHeader) +

                ",KeyCardHostName=" + Tables.SQLString("SdVenues", "KeyCardHostName", mKeyCardHostName, true) +
                ",KeyCardPortNumber=" + Utils.SQLSetIdStr(mKeyCardPortNumber) +
                ",KeyCardUserGroup=" + Tables.SQLString("SdVenues", "KeyCardUserGroup", mKeyCardUserGroup, true) +
                ",KeyCardUserType=" + Tables.SQLString("SdVenues", "KeyCardUserType", mKeyCardUserType, true) +
                ",KeyCardLicenseCode=" + Tables.SQLString("SdVenues", "KeyCardLicenseCode", mKeyCardLicenseCode, true) +
                ",KeyCardApplicationName=" + Tables.SQLString("SdVenues", "KeyCardApplicationName", mKeyCardApplicationName, true) +

                ",AutomateTransactionsAtDayEnd=" + Utils.SQLBoolean(mAutomateTransactionsAtDayEnd) +
                ",GenerateAllDays=" + Utils.SQLBoolean(mGenerateAllDays) +
                ",DepositAccomOnly=" + Utils.SQLBoolean(mDepositAccomOnly) +
                ",ConfDepositAccomConfOnly=" + Utils.SQLBoolean(mConfDepositAccomConfOnly) +
                ",InvoiceSummarisePackagesByDay=" + Utils.SQLBoolean(mInvoiceSummarisePackagesByDay) +
                ",GenAccommFromRates=" + Utils.SQLBoolean(mGenAccommFromRates) +
                ",ContactDatabaseServer=" + Tables.SQLString("SdVenues", "ContactDatabaseServer", mContactDatabaseServer, true) +
                ",ContactDatabaseName=" + Tables.SQLString("SdVenues", "ContactDatabaseName", mContactDatabaseName, true) +
                ",AddressWorkAddress=" + Tables.SQLString("SdVenues", "AddressWorkAddress", mAddressWorkAddress, true) +
                ",AddressWorkCity=" + Tables.SQLString("SdVenues", "AddressWorkCity", mAddressWorkCity, true) +
                ",AddressWorkProv=" + Tables.SQLString("SdVenues", "AddressWorkProv", mAddressWorkProv, true) +
                ",AddressWorkCode=" + Tables.SQLString("SdVenues", "AddressWorkCode", mAddressWorkCode, true) +
                ",AddressWorkCntryID=" + Utils.SQLSetIdStr(mAddressWorkCntryID) +
                ",AddressPostalAddress=" + Tables.SQLString("SdVenues", "AddressPostalAddress", mAddressPostalAddress, true) +
                ",AddressPostalCity=" + Tables.SQLString("SdVenues", "AddressPostalCity", mAddressPostalCity, true) +
                ",AddressPostalProv=" + Tables.SQLString("SdVenues", "AddressPostalProv", mAddressPostalProv, true) +
                ",AddressPostalCode=" + Tables.SQLString("SdVenues", "AddressPostalCode", mAddressPostalCode, true) +
                ",AddressPostalCntryID=" + Utils.SQLSetIdStr(mAddressPostalCntryID) +
                ",CompanyRegNo=" + Tables.SQLString("SdVenues", "CompanyRegNo", mCompanyRegNo, true) +
                ",VATRegNo=" + Tables.SQLString("SdVenues", "VATRegNo", mVATRegNo, true) +
                ",TelBusiness=" + Tables.SQLString("SdVenues", "TelBusiness", mTelBusiness, true) +
                ",TelAfterHours=" + Tables.SQLString("SdVenues", "TelAfterHours", mTelAfterHours, true) +
                ",TelFax=" + Tables.SQLString("SdVenues", "TelFax", mTelFax, true) +
                ",EmailManager=" + Tables.SQLString("SdVenues", "EmailManager", mEmailManager, true) +
                ",WebSite=" + Tables.SQLString("SdVenues", "WebSite", mWebSite, true) +
                ",CCardTypeID=" + Utils.SQLSetIdStr(mCCardTypeID) +
                ",CCardNumber=" + Tables.SQLString("SdVenues", "CCardNumber", mCCardNumber, true) +
                ",CCardHolderName=" + Tables.SQLString("SdVenues", "CCardHolderName", mCCardHolderName, true) +
                ",CCardCVVCode=" + Tables.SQLString("SdVenues", "CCardCVVCode", string.Empty, true) +
                ",CCardExpMonth=" + Utils.SQLSetIdStr(mCCardExpMonth) +
                ",CCardExpYear=" + Utils.SQLSetIdStr(mCCardExpYear) +
                ",BankAccountTypeID=" + Utils.SQLSetIdStr(mBankAccountTypeID) +
                ",BankName=" + Tables.SQLString("SdVenues", "BankName", mBankName, true) +
                ",BankBranchName=" + Tables.SQLString("SdVenues", "BankBranchName", mBankBranchName, true) +
                ",BankBranchCode=" + Tables.SQLString("SdVenues", "BankBranchCode", mBankBranchCode, true) +
                ",BankAccountHolder=" + Tables.SQLString("SdVenues", "BankAccountHolder", mBankAccountHolder, true) +
                ",BankAccountNumber=" + Tables.SQLString("SdVenues", "BankAccountNumber", mBankAccountNumber, true) +
                ",BankSwiftCode=" + Tables.SQLString("SdVenues", "BankSwiftCode", mBankSwiftCode, true) +
                ",AccountNumber=" + Tables.SQLString("SdVenues", "AccountNumber", mAccountNumber, true) +
                ",CompanyName=" + Tables.SQLString("SdVenues", "CompanyName", mCompanyName, true) +
                ",MerchantNumber=" + Tables.SQLString("SdVenues", "MerchantNumber", mMerchantNumber, true) +
                ",EnforceOnlineModeOfTravel=" + Utils.SQLBoolean(mEnforceOnlineModeOfTravel) +
                ",EnforceOnlineBusinessSource=" + Utils.SQLBoolean(mEnforceOnlineBusinessSource) +
                ",DefaultCountryID=" + Utils.SQLSetIdStr(mDefaultCountryID) +
                ",DefaultTitleID=" + Utils.SQLSetIdStr(mDefaultTitleID) +
                ",ProtectInvoices=" + Utils.SQLBoolean(mProtectInvoices) +
                ",ForceCashupsBeforeDayEnd=" + Utils.SQLBoolean(mForceCashupsBeforeDayEnd) +
                ",DayEndPaymentsByCaptureDate=" + Utils.SQLBoolean(mDayEndPaymentsByCaptureDate) +
                ",ShowSummary=" + Utils.SQLBoolean(mShowSummary) +
                ",LevyHeading=" + Tables.SQLString("SdVenues", "LevyHeading", mLevyHeading, false) +
                ",SurveyEmailAddress=" + Tables.SQLString("SdVenues", "SurveyEmailAddress", mSurveyEmailAddress, true) +
                ",SurveyActive=" + Utils.SQLBoolean(mSurveyActive) +
                ",SurveyManualControl=" + Utils.SQLBoolean(mSurveyManualControl) +
                ",EnforceOnCheckIn=" + Utils.SQLBoolean(mEnforceOnCheckIn) +
                ",DrawStockFromMainStorage=" + Utils.SQLBoolean(mDrawStockFromMainStorage) +
                ",BackupSetting=" + Utils.SQLSetIdStr(mVenueBackupSetting) +
                ",LastBackupDate=@LastBackupDate" +
                ",EnforceProvinceState=" + Utils.SQLBoolean(mEnforceProvinceState) +
                ",InvSummarisePackagesByReservation=" + Utils.SQLBoolean(mInvoiceSummarisePackagesByReservation) +
                ",InvoiceSummarisePOSTrans=" + Utils.SQLBoolean(mInvoiceSummarisePOSTrans) +
                ",BirthdayMessage=" + Tables.SQLString("SdVenues", "BirthdayMessage", mBirthdayMessage, true) +
                ",BirthdayEmailSubject=" + Tables.SQLString("SdVenues", "BirthdayEmailSubject", mBirthdayEmailSubject, true) +
                ",AnniversaryMessage=" + Tables.SQLString("SdVenues", "AnniversaryMessage", mAnniversaryMessage, true) +
                ",AnniversaryEmailSubject=" + Tables.SQLString("SdVenues", "AnniversaryEmailSubject", mAnniversaryEmailSubject, true) +
                ",SmallRemarks=" + Utils.SQLBoolean(mSmallRemarksBox) +
                ",ConvertCustomDocsPDF=" + Utils.SQLBoolean(mConvertCustomDocsPDF) +
                ",EstID=" + Utils.SQLSetIdStr(mEstID) +
                ",eGuestSurvUID=" + Utils.SQLSetIdStr(meGuestSurvUID) +
                ",eGuestSurvPDW=" + Tables.SQLString("SdVenues", "eGuestSurvPDW", meGuestSurvPDW, true) +
                ",Name=" + Tables.SQLString("SdVenues", "Name", mName, true) +
                ",ManageByInvoiceControl=" + Utils.SQLBoolean(mManageByInvoiceControl) +
                ",ZeroRatedTaxCode=" + mZeroRatedTaxCode +
                ",StandardAccommodationTaxCode=" + mStandardAccommodationTaxCode +
                ",BadDebtTaxCode=" + mBadDebtTaxCode +
                ",AccountingSystemType=" + Utils.SQLSetIdStr(mAccountingSystem) +
                ",Pastel_Live=" + Utils.SQLBoolean(mUsePastelLiveSystem) +
                ",PastelGLSupplierCode=" + Utils.SQLString(mPastelGLSupplierCode, true) +
                ",PastelGLSupplierDescription=" + Utils.SQLString(mPastelGLSupplierDescription, true) +
                ",PastelGLDepositCode=" + Utils.SQLString(mPastelGLDepositCode, true) +
                ",PastelGLDepositDescription=" + Utils.SQLString(mPastelGLDepositDescription, true) +
                ",PastelSupplierTaxID=" + Utils.SQLSetIdStr(mPastelSupplierTaxID) +
                ",PastelCompanyID=" + Utils.SQLSetIdStr(mPastelCompanyID) +
                ",AutomatedEmailMessage=" + Tables.SQLString("SdVenues", "AutomatedEmailMessage", mAutomatedEmailMessage, true) +
                ",PastelExludeSuppliersGRVs=" + Utils.SQLBoolean(mPastelExludeSuppliersGRVs) +
                ",RevinateUsername=" + Utils.SQLString(mRevinateUsername, true) +
                ",RevinatePassword=" + Utils.SQLString(mRevinatePassword, true) +
                ",EverlyticAPIKey=" + Tables.SQLString("SdVenues", "EverlyticAPIKey", mEverlyticAPIKey, true) +
                ",EverlyticUserName=" + Tables.SQLString("SdVenues", "EverlyticUserName", mEverlyticUserName, true) +
                ",PostSummary=" + Utils.SQLBoolean(mPostSummary) +
                ",PayNowID=" + Utils.SQLSetIdStr(mPayNowID) +
                ",DisallowUpgrade=" + Utils.SQLBoolean(mDisallowUpgrade) +
                ",SageUserName=" + Tables.SQLString("SdVenues", "SageUserName", mSageUserName, true) +
                ",SagePassword=" + Tables.SQLString("SdVenues", "SagePassword", mSagePassword, true) +
                ",PastelExcludePayments=" + Utils.SQLBoolean(mPastelExcludePayments) +
                ",PermitInHouseCheckedOutOnly=" + Utils.SQLBoolean(mPermitInHouseCheckedOutOnly) +
                ",KeyCardProvider=" + Utils.SQLSetIdStr(mKeyCardProviderID) +
                ",IndemnityText=" + Utils.SQLString(mIndemnityText, true) +
                ",CMSAutomateAccomChg=" + Utils.SQLBoolean(mCMSAutomateAccomChg) +
                ",CMSAutomateConfChg=" + Utils.SQLBoolean(mCMSAutomateConfChg) +
                ",RequestBackup=" + Utils.SQLBoolean(mRequestBackup) +
                ",ActivateForeignCurrency=" + Utils.SQLBoolean(mActivateForeignCurrency) +
                ",AlternativeCurrencyName=" + Utils.SQLString(mAlternativeCurrencyName, true) +
                ",FixCommission=" + Utils.SQLBoolean(mFixCommission) +
                ",GOAText=" + Utils.SQLString(mGOAText, true) +
                ",GOSMsgCellNo=" + Utils.SQLString(mGOSMsgCellNo, true) +
                ",eGuestText=" + Utils.SQLString(mLordalia_eGuestText, true) +
                ",IgnoreDatesOnCheckInAppSearch=" + Utils.SQLBoolean(mIgnoreDatesOnCheckInAppSearch) +
                ",ReplicateOptionsMaster=" + mReplicateOptionsMaster +
                ",ReplicateOptionsSlave1=" + mReplicateOptionsSlave1 +
                ",ReplicateOptionsSlave2=" + mReplicateOptionsSlave2 +
                ",CancellationPolicyConference=" + Tables.SQLString("SdVenues", "CancellationPolicyConference", mCancellationPolicyConference, true) +
                ",AdminFirstName=" + Tables.SQLString("SdVenues", "AdminFirstName", mAdminFirstName, true) +
                ",AdminLastName=" + Tables.SQLString("SdVenues", "AdminLastName", mAdminLastName, true) +
                ",WebCancellationPolicy2=" + Tables.SQLString("SdVenues", "WebCancellationPolicy2", mWebCancellationPolicy2, true) +
                ",PetsPolicy=" + Tables.SQLString("SdVenues", "PetsPolicy", mPetsPolicy, true) +
                ",ChildPolicy2=" + Tables.SQLString("SdVenues", "ChildPolicy2", mChildPolicy2, true) +
                ",GuestIdentification=" + Utils.SQLBoolean(mGuestIdentification) +
                ",InformArrivalTime=" + Utils.SQLBoolean(mInformArrivalTime) +
                ",Renovation=" + Utils.SQLBoolean(mRenovation) +
                ",PayBeforeStay=" + Utils.SQLBoolean(mPayBeforeStay) +
                ",SecurityDeposit=" + Utils.SQLBoolean(mSecurityDeposit) +
                ",SecurityDepositAmount=" + mSecurityDepositAmount.ToString(CultureInfo.InvariantCulture) +
                ",AirportCode=" + Tables.SQLString("SdVenues", "AirportCode", mAirportCode, true) +
                ",TransportPrice=" + mTransportPrice.ToString(CultureInfo.InvariantCulture) +
                ",JourneyTime=" + Tables.SQLString("SdVenues", "JourneyTime", mJourneyTime, true) +
                ",TransportArranged=" + Utils.SQLBoolean(mTransportArranged) +
                ",TransportType=" + Tables.SQLString("SdVenues", "TransportType", mTransportType, true) +
                ",TattooRestriction=" + Utils.SQLBoolean(mTattooRestriction) +
                ",RenovationFrom=@RenovationFrom,RenovationTo=@RenovationTo" +
                ",HasRestaurant=" + Utils.SQLBoolean(mHasRestaurant) +
                ",BreakfastPrice=" + mBreakfastPrice.ToString(CultureInfo.InvariantCulture) +
                ",ReportServers=" + Utils.SQLString(mReportServers, true) +
                ",Conference_RateNameID=" + Utils.SQLSetIdStr(mDefaultConferenceRateNameID) +
                ",DefaultCMSCalenderView=" + Utils.SQLSetIdStr(mDefaultCMSCalenderView) +
                ",EnforceOnlineMobileNo=" + Utils.SQLBoolean(mEnforceOnlineMobileNo) +
                ",EnforceOnlineTelNo=" + Utils.SQLBoolean(mEnforceOnlineTelNo) +
                ",EnforceOnlineAddress=" + Utils.SQLBoolean(mEnforceOnlineAddress) +
                ",EnforceOnlineNationality=" + Utils.SQLBoolean(mEnforceOnlineNationality) +
                ",ShowOnlineMobileNo=" + Utils.SQLBoolean(mShowOnlineMobileNo) +
                ",ShowOnlineTelNo=" + Utils.SQLBoolean(mShowOnlineTelNo) +
                ",ShowOnlineAddress=" + Utils.SQLBoolean(mShowOnlineAddress) +
                ",ShowOnlineNationality=" + Utils.SQLBoolean(mShowOnlineNationality) +
                ",Scale_EAN_Code=" + Utils.SQLSetIdStr(mScaleEANCode) +
                ",ESDActive=" + Utils.SQLBoolean(mESDActive) +
                ",ProformaFormat=" + Utils.SQLSetIdStr(mProformaFormat) +
                ",QuotationFormat=" + Utils.SQLSetIdStr(mQuotationFormat) +
                ",WaitlistFormat=" + Utils.SQLSetIdStr(mWaitlistFormat) +
                ",DepositFormat=" + Utils.SQLSetIdStr(mDepositFormat) +
                ",WordInvoiceTemplate=" + Utils.SQLSetIdStr(mWordInvoiceTemplate) +
                ",WordProformaTemplate=" + Utils.SQLSetIdStr(mWordProformaTemplate) +
                ",WordDepositTemplate=" + Utils.SQLSetIdStr(mWordDepositTemplate) +
                ",WordQuotationTemplate=" + Utils.SQLSetIdStr(mWordQuotationTemplate) +
                ",WordWaitlistTemplate=" + Utils.SQLSetIdStr(mWordWaitlistTemplate) +
                ",CalendarDisplay=" + Utils.SQLString(mCalendarDisplay, true) +
                ",ServerNo=" + Utils.SQLSetIdStr(mServerNo) +
                ",SingleGroupContact=" + Utils.SQLBoolean(mSingleGroupContact) +
                ",PastelExpensesCode=" + Utils.SQLString(mPastelExpensesCode, true) +
                ",PermitActiveOutDayEnd=" + Utils.SQLBoolean(mPermitActiveOutDayEnd) +
                ",ForceDayEndDays=" + Utils.SQLSetIdStr(mForceDayEndDays) +
                ",PastelExpensesDescription=" + Utils.SQLString(mPastelExpensesDescription, true) +
                ",PastelCOSCode=" + Utils.SQLString(mPastelCOSCode, true) +
                ",PastelCOSDescription=" + Utils.SQLString(mPastelCOSDescription, true) +
                ",POSRemoteResIP=@POSRemoteResIP,POSRemoteResPostCasualSales=" + Utils.SQLBoolean(mPOSRemoteRes.PostCasualSales) +
                ",PersonalInfoAuthText=" + Utils.SQLString(mPersonalInfoAuthText, true) +
                ",MarketingAuthText=" + Utils.SQLString(mMarketingAuthText, true) +
                ",InvoiceSummarisePackagesByPax=" + Utils.SQLBoolean(mInvoiceSummarisePackagesByPax) +
                ",AutoCancelReservations=" + Utils.SQLBoolean(mAutoCancelReservations) +
                ",BreakfastEndTime=" + Utils.SQLString(mBreakfastEndTime, false) +
                ",LunchEndTime=" + Utils.SQLString(mLunchEndTime, false) +
                ",DinnerStartTime=" + Utils.SQLString(mDinnerStartTime, false) +
                ",DinnerEndTime=" + Utils.SQLString(mDinnerEndTime, false) +
                ",PostSummaryTotals=" + Utils.SQLBoolean(mPostSummaryTotals) +
                ",PastelDebtorControlGuid='" + mPastelDebtorControlGuid + "'" +
                ",PastelCashSaleGuid='" + mPastelCashSaleGuid + "'" +
                ",PastelAccommodationTaxItemCode=" + Utils.SQLString(mPastelAccommodationTaxItemCode, true) +
                ",PastelSupplierItemGuid='" + mPastelSupplierItemGuid + "'" +
                ",PastelCreateItemGuid='" + mPastelCreateItemGuid + "'" +
                ",BookingComVenueName=" + Utils.SQLString(mBookingComVenueName, true) +
                ",SecurityDepositCollectMethod=" + Utils.SQLString(mSecurityDepositCollectMethod, true) +
                ",SecurityDepositCollectWhen=" + Utils.SQLString(mSecurityDepositCollectWhen, true) +
                ",SecurityDepositCollectNumDays=" + Utils.SQLSetIdStr(mSecurityDepositCollectNumDays) +
                ",SecurityDepositReturnMethod=" + Utils.SQLString(mSecurityDepositReturnMethod, true) +
                ",SecurityDepositReturnWhen=" + Utils.SQLString(mSecurityDepositReturnWhen, true) +
                ",EnforceOnlineIDPassport=" + Utils.SQLBoolean(mEnforceOnlineIDPassport) +
                ",ShowOnlineIDPassport=" + Utils.SQLBoolean(mShowOnlineIDPassport) +
                ",PastelPayoutSuppAccountID=" + Utils.SQLSetIdStr(mPastelPayoutSuppAccountID) +
                ",AllowDuplicateKeyCards=" + Utils.SQLBoolean(AllowDuplicateKeyCards) +
                ",ShowRatePDF=" + Utils.SQLBoolean(ShowRatePDF) +
                ",PayGateCompanyID=" + ((PayGateCompanyID <= 0) ? "NULL" : PayGateCompanyID.ToString()) +
                ",PayGatePassword=" + Utils.SQLString(PayGatePassword, true) +
                ",SaveCancelAsNoShow=" + Utils.SQLBoolean(SaveCancelAsNoShow) +
                ",ZapperMerchantID=" + Utils.SQLSetIDLongStr(ZapperMerchantID) +
                ",ZapperIP=" + Utils.SQLString(ZapperIP, true) +
                ",ZapperPort=" + Utils.SQLSetIdStr(ZapperPort) +
                ",ZapperToken='" + ZapperToken + "'" +
                ",ZapperKey='" + ZapperKey + "'" +
                ",ZapperCurrencyID=" + Utils.SQLSetIdStr(ZapperCurrencyID) +
                ",ZapperSiteID=" + Utils.SQLSetIDLongStr(ZapperSiteID) +
                ",AutoMoveTempBookings=" + Utils.SQLBoolean(AutoMoveTempBookings) +
                ",AllocateSupervisorPaymentsToWaiter=" + Utils.SQLBoolean(mAllocateSupervisorPaymentsToWaiter) +

                ",BDCReviewUserID=" + Utils.SQLSetIdStr(BDCReviewUserID) +
                ",ReviewTotalScore=" + ReviewTotalScore.ToString(CultureInfo.InvariantCulture) +
                ",ReviewCleanScore=" + ReviewCleanScore.ToString(CultureInfo.InvariantCulture) +
                ",ReviewLocationScore=" + ReviewLocationScore.ToString(CultureInfo.InvariantCulture) +
                ",ReviewComfortScore=" + ReviewComfortScore.ToString(CultureInfo.InvariantCulture) +
                ",ReviewValueScore=" + ReviewValueScore.ToString(CultureInfo.InvariantCulture) +
                ",PreventNonZeroCutCard=" + Utils.SQLBoolean(PreventNonZeroCutCard) +

                ",EmployeeDoNotify=" + Utils.SQLBoolean(mEmployeeDoNotify) +
                ",EmployeeNotifyID=" + Utils.SQLSetIdStr(mEmployeeNotifyID) +
                ",AutoSendAccomConfirmation=" + Utils.SQLBoolean(mAutoSendAccomConfirmation) +
                ",AutoSendConfConfirmation=" + Utils.SQLBoolean(mAutoSendConfConfirmation) +
                ",AutoInvoiceBanking=" + Utils.SQLBoolean(mAutoInvoiceBanking) +
                ",AutoInvoicePackage=" + Utils.SQLBoolean(mAutoInvoicePackage) +
                ",AutoInvoiceCancel=" + Utils.SQLBoolean(mAutoInvoiceCancel) +
                ",BookingcomMessage=" + Utils.SQLString(mBookingcomMessage, true) +
                ",ConfirmGuestDocumentID =" + Utils.SQLSetIdStr(mConfirmGuestDocumentID) +
                ",ConfirmCompanyDocumentID =" + Utils.SQLSetIdStr(mConfirmCompanyDocumentID) +
                ",ConfirmGroupGuestDocumentID =" + Utils.SQLSetIdStr(mConfirmGroupGuestDocumentID) +
                ",ConfirmGroupCompanyDocumentID =" + Utils.SQLSetIdStr(mConfirmGroupCompanyDocumentID) +
                ",DoAutoSendDocs =" + Utils.SQLBoolean(mDoAutoSendDocs) +
                ",OnlineReservationText =" + Utils.SQLString(mOnlineReservationText, true) +
                ",ManualReservationText =" + Utils.SQLString(mManualReservationText, true) +
                ",ShowOnlineModeOfTravel=" + Utils.SQLBoolean(mShowOnlineModeOfTravel) +
                ",ShowOnlineBusinessSource=" + Utils.SQLBoolean(mShowOnlineBusinessSource) +
                " WHERE VenueID=" + mVenueID;
            }
            // Everything that talks to the server happens inside this block. Any failure from
            // opening the connection, running the main statement or saving the invoice setup is
            // handled by the catch below. The two secondary updates have their own inner catches,
            // so a failure in them cannot end the save.
            try
            {
                // Opened only now, after the statement text is complete, so the connection is held
                // just for the statements that follow.
                cnn.Open();

                // One command object carries either statement. Both forms reference the same four
                // placeholders, so the parameter setup below serves both branches unchanged, and
                // adding a placeholder to only one branch would leave it unbound in the other.
                SqlCommand cmd = new SqlCommand(sSql, cnn);
                // Only the calendar date of the last backup is kept. .Date drops the time of day,
                // so a value of 14:35 on some day is stored as midnight of that day.
                cmd.Parameters.Add("@LastBackupDate", SqlDbType.DateTime).Value = mLastBackupDate.Date;

                // The renovation start is truncated to its date in the same way, so a renovation
                // window is stored in whole days whatever times the fields held.
                cmd.Parameters.Add("@RenovationFrom", SqlDbType.DateTime).Value = mRenovationFrom.Date;
                // The renovation end is truncated as well. An end set to 23:59 on a day is stored
                // as midnight at the start of that day.
                cmd.Parameters.Add("@RenovationTo", SqlDbType.DateTime).Value = mRenovationTo.Date;

                // The remote address is bound as text of up to 45 characters, the length of the
                // longest textual IPv6 form. When no address is set, the null-conditional call
                // yields null, and that null is handed to the string helper instead of throwing.
                cmd.Parameters.Add("@POSRemoteResIP", SqlDbType.NVarChar, 45)
                    .Value = Utils.SQLStringPar(mPOSRemoteRes.IPAddress?.ToString(), true);

                // ExecuteNonQuery returns the number of affected rows. Only a count of exactly one
                // counts as success, so an update whose WHERE clause matches no row returns false
                // here without throwing.
                xReturn = cmd.ExecuteNonQuery() == 1;

                // The invoice setup is saved only after the venue row itself was written, so a
                // failed venue write never saves a setup on its own.
                if (xReturn)
                {
                    // Receives the same isNew flag as the venue save. If it throws, the outer
                    // catch closes the connection and wraps the error even though the venue row
                    // has already been written.
                    mConfInvoiceSetup.Save(isNew);
                }

                // Runs whether or not the main write succeeded, because the condition depends only
                // on ShareContactDatabase and not on xReturn.
                if (ShareContactDatabase())
                {
                    // The inner catch discards any error from this update, so a failure to copy
                    // the labels never changes the return value and never reaches the caller.
                    try
                    {
                        // Copies the two contact-field labels into the table that
                        // GetSharedTableName returns for SdVenues. The VenueID > 0 condition
                        // applies them to every row with a positive ID, not only to this venue, so
                        // all venues in that table end up with the same two labels.
                        sSql = "UPDATE " + GarletorCache.GetSharedTableName("SdVenues") + " SET ContactText1 = " +
                            Utils.SQLString(mContactText1, false) +
                            ",ContactText2 = " + Utils.SQLString(mContactText2, false) +
                            " WHERE VenueID > 0";
                        // Reuses the open connection. sSql was reassigned just above, so it no
                        // longer holds the main statement.
                        SqlCommand mySqlCommand = new SqlCommand(sSql, cnn);
                        // The row count is ignored, so zero matching rows is treated the same as
                        // success.
                        mySqlCommand.ExecuteNonQuery();
                    }
                    catch { }
                }

                // A second independent update, with its own empty catch, copies the account name
                // and number into the account table. Like the label update, it runs even when
                // xReturn is false.
                try
                {
                    // Targets the single account row whose AccountID equals mAccountID. If no such
                    // row exists, nothing changes and no error is raised.
                    sSql = "UPDATE " + GarletorCache.GetSharedTableName("SdAccounts") + " SET Name = @Name,AccountNumber = @AccountNumber WHERE AccountID = " + mAccountID.ToString();
                    // The account statement takes named parameters, so its two values are bound
                    // rather than written into the text the way the venue values are.
                    SqlCommand myCommand = new SqlCommand(sSql, cnn);
                    // Name is bound as a parameter whose value comes from the table-aware helper,
                    // given the SdAccounts table and the Name column.
                    myCommand.Parameters.Add("@Name", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "Name", mName, false);
                    // The account number is bound the same way, through the general string helper.
                    myCommand.Parameters.Add("@AccountNumber", SqlDbType.VarChar).Value = Utils.SQLStringPar(mAccountNumber, true);
                    // Errors here, including a missing shared table, are absorbed by the empty
                    // catch below.
                    myCommand.ExecuteNonQuery();
                }
                catch { }

                // Closes the connection before the cache update, so it is released whether or not
                // any statement changed a row.
                if (cnn.State == ConnectionState.Open)
                {
                    // The connection is not reopened after this. Anything later in the try block
                    // must not need the database.
                    cnn.Close();
                }

                // The cache is touched only when an active venue is already set, so with none set
                // this save leaves it null. When one is set, it is replaced by this object
                // whatever venue it held before, and even when xReturn is false.
                if (GarletorCache.ActiveVenue != null)
                {
                    // Assigns this instance itself, so later changes to this object are also seen
                    // through the cache.
                    GarletorCache.ActiveVenue = this;
                }
            }
            catch (Exception ex)
            {
                // The connection may already be closed if the failure came after the close in the
                // try block, for example from the cache assignment, so its state is checked first.
                if (cnn.State == ConnectionState.Open)
                {
                    // Closing here releases the connection before the exception leaves the method.
                    // The catch always rethrows, so nothing after it runs on this path.
                    cnn.Close();
                }
                // The original exception is logged as an error before it is wrapped, so its full
                // details are recorded even if the caller shows only the outer message.
                Utils.WriteLog(ex, Utils.LogType.Error);
                // Rethrows with a message that names the venue ID and keeps the original exception
                // as InnerException. For a new venue the ID is the one adopted from the caller,
                // since mVenueID was set before the statement was built.
                throw (new Exception("Could not save Venue information for VenueID=" + mVenueID.ToString(), ex));
            }

            // Reached only when no exception escaped. The result is true when exactly one row was
            // written, and false when the main statement affected any other number of rows.
            return xReturn;
        }

    }
}
