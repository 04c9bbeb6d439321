/*
 * Holds one venue's settings as private fields exposed through get/set properties, as one part of
 * a partial class. Most properties store and return their field unchanged, with no checks. Three
 * members do more: IDPrefix reads Lordalia.config from the application base directory the first
 * time it is read and caches the result in mIDPrefix; IsSymDSActive, IsSymDSMaster and
 * IsSymDSSlave are computed from that cached value; and VenueBackupSetting converts between an int
 * code and an enum. Reading any of the three IsSymDS flags triggers the config read if it has not
 * happened yet.
 */
using System;

namespace BelraBex
{
    public partial class SdlVenueInfo
    {
        #region Fields

        /// <summary>
        /// Public field read and written directly rather than through a property, so any caller can
        /// change it without going through an accessor.
        /// </summary>
        public Enums.ShAppTypes mVenueApps;
        /// <summary>
        /// Backing value for IDPrefix. A negative value means "not read from Lordalia.config yet";
        /// once read, it is zero or more.
        /// </summary>
        private int mIDPrefix;
        /// <summary>
        /// These three replication option values are plain ints stored and returned unchanged by
        /// their properties; nothing here links them to the role derived from IDPrefix, so the
        /// caller chooses the one that matches.
        /// </summary>
        private int mReplicateOptionsMaster;
        private int mReplicateOptionsSlave1;
        private int mReplicateOptionsSlave2;
        private bool mESDActive;
        private bool mHasSupport1;
        private string mTimeDayEnd;
        private int mDepositAccType;
        private float mConfPaymentPercentage;
        private int mConfPaymentDue;
        private bool mPermitInHouseCheckedOutOnly;
        private bool mPermitActiveOutDayEnd;
        private int mKeyCardProviderID;
        private int mForceDayEndDays;
        private int mWordTemplate;
        private bool mEnforceType;
        private bool mUseOLDDocs;
        private bool mUseHTMLInvoices;
        private int mNumberOfRooms;
        private bool mCommOnInvoice;
        private bool mWlistAsQuotes;
        private bool mUseDebtors;

        String tmpStr;
        private bool mRecordInternetPayments;
        private bool mDepositAccomOnly;
        private bool mConfDepositAccomConfOnly;
        private bool mGenAccommFromRates;
        private string mContactDatabaseServer;
        private string mContactDatabaseName;
        private string mAddressWorkAddress;
        private string mAddressWorkCity;
        private string mAddressWorkProv;
        private string mAddressWorkCode;
        private int mAddressWorkCntryID;
        private string mAddressPostalAddress;
        private string mAddressPostalCity;
        private string mAddressPostalProv;
        private string mAddressPostalCode;
        private int mAddressPostalCntryID;
        private int mAccountID;
        private int mCCardTypeID;
        private string mCCardNumber;
        private string mCCardHolderName;
        private string mCCardCVVCode;
        private int mCCardExpMonth;
        private int mCCardExpYear;
        private int mBankAccountTypeID;
        private string mBankName;
        private string mBankBranchName;
        private string mBankBranchCode;
        private string mBankAccountHolder;
        private string mBankAccountNumber;
        private string mBankSwiftCode;
        private bool mBlockPos;
        private string mAccountNumber;
        private string mCompanyName;
        private string mMerchantNumber;
        private bool mEnforceOnlineModeOfTravel;
        private bool mEnforceOnlineBusinessSource;
        private bool mEnforceOnlineMobileNo;
        private bool mEnforceOnlineTelNo;
        private bool mEnforceOnlineAddress;
        private bool mEnforceOnlineNationality;
        private bool mEnforceOnlineIDPassport;
        private bool mShowOnlineModeOfTravel;
        private bool mShowOnlineBusinessSource;
        private bool mShowOnlineMobileNo;
        private bool mShowOnlineTelNo;
        private bool mShowOnlineAddress;
        private bool mShowOnlineNationality;
        private bool mShowOnlineIDPassport;
        private int mScaleEANCode;
        private int mDefaultCountryID;
        private int mDefaultTitleID;
        private bool mProtectInvoices;
        private bool mForceCashupsBeforeDayEnd;
        private bool mDayEndPaymentsByCaptureDate;
        private string mLevyHeading;
        private bool mSurveyActive;
        private bool mActivateSurveyInterface;
        private bool mActivateMajesticInterface;
        private bool mSurveyManualControl;
        private bool mEnforceOnCheckIn;
        private bool mDrawStockFromMainStorage;
        /// <summary>
        /// Int code behind VenueBackupSetting: 1, 2 and 3 map to SevenDays, FourteenDays and
        /// ThirtyDays. The setter writes -1 for None, and the getter reads 0, -1 or any other code
        /// as None.
        /// </summary>
        private int mVenueBackupSetting;
        /// <summary>
        /// Holds default(DateTime) until it is assigned. VenueBackupSetting does not update it.
        /// </summary>
        private DateTime mLastBackupDate;
        private bool mEnforceProvinceState;
        private bool mInvoiceSummarisePOSTrans;
        private string mBirthdayMessage;
        private string mBirthdayEmailSubject;
        private string mAnniversaryMessage;
        private string mAnniversaryEmailSubject;
        private bool mUsePastelLiveSystem;
        private bool mPastelExludeSuppliersGRVs;
        private bool mRequestBackup;
        private string mReportServers;
        private int mDefaultCMSCalenderView;
        private ConfInvoiceSetupClass mConfInvoiceSetup;
        private Structs.POSRemoteRes mPOSRemoteRes;
        private string mPersonalInfoAuthText;
        private string mMarketingAuthText;
        private bool mAutoCancelReservations;
        private bool mEmployeeDoNotify;
        private int mEmployeeNotifyID;
        private bool mAutoSendAccomConfirmation;
        private bool mAutoSendConfConfirmation;
        private bool mAutoInvoiceBanking;
        private bool mAutoInvoicePackage;
        private bool mAutoInvoiceCancel;
        private string mBookingcomMessage;
        private int mConfirmGuestDocumentID;
        private int mConfirmCompanyDocumentID;
        private int mConfirmGroupGuestDocumentID;
        private int mConfirmGroupCompanyDocumentID;
        private bool mDoAutoSendDocs;
        private string mOnlineReservationText;
        private string mManualReservationText;
        #endregion

        #region Public Properties


        /// <summary>
        /// Auto-implemented properties with no named backing field. Until assigned they hold the
        /// type defaults: 0, 0f or false.
        /// </summary>
        public int BDCReviewUserID { get; set; }
        public float ReviewTotalScore { get; set; }
        public float ReviewCleanScore { get; set; }
        public float ReviewLocationScore { get; set; }
        public float ReviewComfortScore { get; set; }
        public float ReviewValueScore { get; set; }
        public bool AllowDuplicateKeyCards { get; set; }
        public bool ShowRatePDF { get; set; }

        public bool PreventNonZeroCutCard { get; set; }

        /// <summary>
        /// Reservation text is stored as given. Null and empty strings are accepted and returned
        /// unchanged.
        /// </summary>
        public string OnlineReservationText
        {
            get { return mOnlineReservationText; }
            set { mOnlineReservationText = value; }
        }

        public string ManualReservationText
        {
            get { return mManualReservationText; }
            set { mManualReservationText = value; }
        }
        /// <summary>
        /// Independent of AutoSendAccomConfirmation and AutoSendConfConfirmation below. Each flag
        /// is set on its own, and nothing here keeps them consistent with each other.
        /// </summary>
        public bool DoAutoSendDocs
        {
            get { return mDoAutoSendDocs; }
            set { mDoAutoSendDocs = value; }
        }

        /// <summary>
        /// The four confirmation document IDs split guest from company and single from group. Each
        /// is an independent int, zero is stored like any other value, and no lookup confirms that
        /// the document exists.
        /// </summary>
        public int ConfirmGuestDocumentID
        {
            get { return mConfirmGuestDocumentID; }
            set { mConfirmGuestDocumentID = value; }
        }

        public int ConfirmCompanyDocumentID
        {
            get { return mConfirmCompanyDocumentID; }
            set { mConfirmCompanyDocumentID = value; }
        }

        public int ConfirmGroupGuestDocumentID
        {
            get { return mConfirmGroupGuestDocumentID; }
            set { mConfirmGroupGuestDocumentID = value; }
        }

        public int ConfirmGroupCompanyDocumentID
        {
            get { return mConfirmGroupCompanyDocumentID; }
            set { mConfirmGroupCompanyDocumentID = value; }
        }

        public string BookingcomMessage
        {
            get { return mBookingcomMessage; }
            set { mBookingcomMessage = value; }
        }

        /// <summary>
        /// The three auto-invoice flags are independent booleans with no mutual exclusion, so any
        /// combination can be set.
        /// </summary>
        public bool AutoInvoiceBanking
        {
            get { return mAutoInvoiceBanking; }
            set { mAutoInvoiceBanking = value; }
        }

        public bool AutoInvoicePackage
        {
            get { return mAutoInvoicePackage; }
            set { mAutoInvoicePackage = value; }
        }

        public bool AutoInvoiceCancel
        {
            get { return mAutoInvoiceCancel; }
            set { mAutoInvoiceCancel = value; }
        }

        public bool AutoSendAccomConfirmation
        {
            get { return mAutoSendAccomConfirmation; }
            set { mAutoSendAccomConfirmation = value; }
        }

        public bool AutoSendConfConfirmation
        {
            get { return mAutoSendConfConfirmation; }
            set { mAutoSendConfConfirmation = value; }
        }

        public bool EmployeeDoNotify
        {
            get { return mEmployeeDoNotify; }
            set { mEmployeeDoNotify = value; }
        }

        /// <summary>
        /// The ID is stored whether or not EmployeeDoNotify is true; nothing here clears it when
        /// notification is switched off.
        /// </summary>
        public int EmployeeNotifyID
        {
            get { return mEmployeeNotifyID; }
            set { mEmployeeNotifyID = value; }
        }

        public bool AutoCancelReservations
        {
            get { return mAutoCancelReservations; }
            set { mAutoCancelReservations = value; }
        }
        public string PersonalInfoAuthText
        {
            get { return mPersonalInfoAuthText; }
            set { mPersonalInfoAuthText = value; }
        }
        public string MarketingAuthText
        {
            get { return mMarketingAuthText; }
            set { mMarketingAuthText = value; }
        }
        /// <summary>
        /// Stored and returned as given, with no loading or defaulting in the accessor.
        /// </summary>
        public Structs.POSRemoteRes POSRemoteRes
        {
            get { return mPOSRemoteRes; }
            set { mPOSRemoteRes = value; }
        }
        /// <summary>
        /// Stored and returned as given. The getter creates nothing, so the value is whatever was
        /// last assigned.
        /// </summary>
        public ConfInvoiceSetupClass ConfInvoiceSetup
        {
            get { return mConfInvoiceSetup; }
            set { mConfInvoiceSetup = value; }
        }

        /// <summary>
        /// Kept as a raw int. Unlike VenueBackupSetting, no enum conversion is applied here.
        /// </summary>
        public int DefaultCMSCalenderView
        {
            get { return mDefaultCMSCalenderView; }
            set { mDefaultCMSCalenderView = value; }
        }

        /// <summary>
        /// True whenever IDPrefix is above zero. The first read goes through IDPrefix and so loads
        /// the config file. The setter ignores its value, so only the config file decides the
        /// result.
        /// </summary>
        public bool IsSymDSActive
        {
            get { return IDPrefix > 0; }
            set { }
        }

        /// <summary>
        /// True only when IDPrefix is exactly 1. For example, prefix 1 gives Active true, Master
        /// true and Slave false.
        /// </summary>
        public bool IsSymDSMaster
        {
            get { return IDPrefix == 1; }
            set { }
        }

        /// <summary>
        /// True for prefix 2 and above. For example, prefix 3 gives Active true, Master false and
        /// Slave true. Because IDPrefix is an int, at most one of Master and Slave is true, and
        /// both are false exactly when Active is false.
        /// </summary>
        public bool IsSymDSSlave
        {
            get { return IDPrefix > 1; }
            set { }
        }

        /// <summary>
        /// Separate stored flag, unrelated to the replication role computed from IDPrefix.
        /// </summary>
        public bool ESDActive
        {
            get { return mESDActive; }
            set { mESDActive = value; }
        }

        /// <summary>
        /// Replication prefix for this installation. It is read from Lordalia.config beside the
        /// executable rather than from the venue record, so each installation can have its own role
        /// while sharing the same venue settings.
        /// </summary>
        public int IDPrefix
        {
            // Loads the value lazily. The file is read only while the cached value is negative;
            // after that, the cached value is returned.
            get
            {
                if (mIDPrefix < 0)
                {
                    // Zero is stored before the file is read. If the setting is null, the result
                    // stays 0, meaning no replication role, and the file is not read again. If
                    // ReadXml throws, the exception leaves this getter but the 0 remains cached,
                    // so later reads return 0 without retrying.
                    mIDPrefix = 0;
                    // A fresh SBase.Config is loaded on each uncached read and is not kept once
                    // the getter returns.
                    var xConfigSet = new SBase.Config();
                    // The path is built from the AppDomain base directory rather than the current
                    // working directory, so the same file is found however the process was
                    // started.
                    xConfigSet.ReadXml(AppDomain.CurrentDomain.BaseDirectory + "\\Lordalia.config");
                    // Only the first AppSettings row is read, and the code expects that row to
                    // exist. A null IDPrefix column is skipped, which leaves the 0 set above.
                    if (!xConfigSet.AppSettings[0].IsIDPrefixNull())
                    {
                        // The stored setting is converted to int. For example, a value of 2 caches
                        // 2, which makes IsSymDSActive and IsSymDSSlave true.
                        mIDPrefix = Convert.ToInt32(xConfigSet.AppSettings[0].IDPrefix);
                    }
                }
                // Once a value of zero or more is cached, later changes to Lordalia.config are not
                // seen by this instance.
                return mIDPrefix;
            }
            // Assignments have no effect. The role can be changed only through the config file,
            // before the first read.
            set { }
        }

        /// <summary>
        /// The master and slave option values are raw ints with no range checks in these accessors.
        /// </summary>
        public int ReplicateOptionsMaster
        {
            get { return mReplicateOptionsMaster; }
            set { mReplicateOptionsMaster = value; }
        }

        public int ReplicateOptionsSlave1
        {
            get { return mReplicateOptionsSlave1; }
            set { mReplicateOptionsSlave1 = value; }
        }

        public int ReplicateOptionsSlave2
        {
            get { return mReplicateOptionsSlave2; }
            set { mReplicateOptionsSlave2 = value; }
        }

        public string ReportServers
        {
            get { return mReportServers; }
            set { mReportServers = value; }
        }

        /// <summary>
        /// Plain flag, stored and returned without any processing here.
        /// </summary>
        public bool InvoiceSummarisePOSTrans
        {
            get { return mInvoiceSummarisePOSTrans; }
            set { mInvoiceSummarisePOSTrans = value; }
        }

        /// <summary>
        /// The birthday and anniversary messages each pair with their own email subject. All four
        /// are independent strings, and any of them may be null or empty.
        /// </summary>
        public string BirthdayMessage
        {
            get { return mBirthdayMessage; }
            set { mBirthdayMessage = value; }
        }

        public string BirthdayEmailSubject
        {
            get { return mBirthdayEmailSubject; }
            set { mBirthdayEmailSubject = value; }
        }

        public string AnniversaryMessage
        {
            get { return mAnniversaryMessage; }
            set { mAnniversaryMessage = value; }
        }

        public string AnniversaryEmailSubject
        {
            get { return mAnniversaryEmailSubject; }
            set { mAnniversaryEmailSubject = value; }
        }

        /// <summary>
        /// Plain flag, stored and returned without any processing here.
        /// </summary>
        public bool EnforceProvinceState
        {
            get { return mEnforceProvinceState; }
            set { mEnforceProvinceState = value; }
        }

        /// <summary>
        /// Independent of VenueBackupSetting. Setting a backup period does not change this date,
        /// and this date does not change the period.
        /// </summary>
        public DateTime LastBackupDate
        {
            get { return mLastBackupDate; }
            set { mLastBackupDate = value; }
        }

        /// <summary>
        /// Backed by mUsePastelLiveSystem; the property name differs from the field name.
        /// </summary>
        public bool Pastel_UseLiveSystem
        {
            get { return mUsePastelLiveSystem; }
            set { mUsePastelLiveSystem = value; }
        }

        public bool PastelExludeSuppliersGRVs
        {
            get { return mPastelExludeSuppliersGRVs; }
            set { mPastelExludeSuppliersGRVs = value; }
        }

        /// <summary>
        /// Two independent permission flags; setting one does not affect the other.
        /// </summary>
        public bool PermitInHouseCheckedOutOnly
        {
            get { return mPermitInHouseCheckedOutOnly; }
            set { mPermitInHouseCheckedOutOnly = value; }
        }

        public bool PermitActiveOutDayEnd
        {
            get { return mPermitActiveOutDayEnd; }
            set { mPermitActiveOutDayEnd = value; }
        }

        /// <summary>
        /// Any int is accepted, including zero and negative values; no range is enforced in this
        /// accessor.
        /// </summary>
        public int ForceDayEndDays
        {
            get { return mForceDayEndDays; }
            set { mForceDayEndDays = value; }
        }

        /// <summary>
        /// Exposes mKeyCardProviderID. The value is an identifier int, not a provider object, even
        /// though the name drops the ID suffix.
        /// </summary>
        public int KeyCardProvider
        {
            get { return mKeyCardProviderID; }
            set { mKeyCardProviderID = value; }
        }

        /// <summary>
        /// Converts between the stored int code and the enum. A round trip keeps SevenDays,
        /// FourteenDays and ThirtyDays. None and any unknown code both come back as None.
        /// </summary>
        public Enums.BackupSetting VenueBackupSetting
        {
            get
            {
                // Example: a stored 2 returns FourteenDays. A stored 0, -1 or 7 falls to the
                // default branch and returns None.
                switch (mVenueBackupSetting)
                {
                    case 1:
                        return Enums.BackupSetting.SevenDays;
                    case 2:
                        return Enums.BackupSetting.FourteenDays;
                    case 3:
                        return Enums.BackupSetting.ThirtyDays;
                    default:
                        return Enums.BackupSetting.None;
                }
            }
            set
            {
                // Example: assigning ThirtyDays stores 3, and a later get maps 3 back to
                // ThirtyDays.
                switch (value)
                {
                    case Enums.BackupSetting.SevenDays:
                        mVenueBackupSetting = 1;
                        break;
                    case Enums.BackupSetting.FourteenDays:
                        mVenueBackupSetting = 2;
                        break;
                    case Enums.BackupSetting.ThirtyDays:
                        mVenueBackupSetting = 3;
                        break;
                    // Catches None and any other enum value, storing -1 so that the getter's
                    // default branch returns None.
                    default:
                        mVenueBackupSetting = -1;
                        break;
                }
            }
        }

        public bool EnforceOnCheckIn
        {
            get { return mEnforceOnCheckIn; }
            set { mEnforceOnCheckIn = value; }
        }

        /// <summary>
        /// The survey flags are separate booleans. SurveyActive does not force or clear
        /// ActivateSurveyInterface or SurveyManualControl.
        /// </summary>
        public bool SurveyActive
        {
            get { return mSurveyActive; }
            set { mSurveyActive = value; }
        }

        public bool ActivateSurveyInterface
        {
            get { return mActivateSurveyInterface; }
            set { mActivateSurveyInterface = value; }
        }

        public bool ActivateMajesticInterface
        {
            get { return mActivateMajesticInterface; }
            set { mActivateMajesticInterface = value; }
        }

        public bool SurveyManualControl
        {
            get { return mSurveyManualControl; }
            set { mSurveyManualControl = value; }
        }

        /// <summary>
        /// Stored as given, with no default text supplied when it is null.
        /// </summary>
        public string LevyHeading
        {
            get { return mLevyHeading; }
            set { mLevyHeading = value; }
        }

        /// <summary>
        /// Two independent day-end flags; neither is checked against the other here.
        /// </summary>
        public bool ForceCashupsBeforeDayEnd
        {
            get { return mForceCashupsBeforeDayEnd; }
            set { mForceCashupsBeforeDayEnd = value; }
        }

        public bool DayEndPaymentsByCaptureDate
        {
            get { return mDayEndPaymentsByCaptureDate; }
            set { mDayEndPaymentsByCaptureDate = value; }
        }

        public bool ProtectInvoices
        {
            get { return mProtectInvoices; }
            set { mProtectInvoices = value; }
        }

        /// <summary>
        /// The default country and title are stored as int IDs only; nothing here confirms that a
        /// matching record exists.
        /// </summary>
        public int DefaultCountryID
        {
            get { return mDefaultCountryID; }
            set { mDefaultCountryID = value; }
        }

        public int DefaultTitleID
        {
            get { return mDefaultTitleID; }
            set { mDefaultTitleID = value; }
        }

        /// <summary>
        /// Each Enforce flag has a matching Show flag below. All fourteen are independent, and
        /// nothing here requires an enforced field to also be shown.
        /// </summary>
        public bool EnforceOnlineModeOfTravel
        {
            get { return mEnforceOnlineModeOfTravel; }
            set { mEnforceOnlineModeOfTravel = value; }
        }

        public bool EnforceOnlineBusinessSource
        {
            get { return mEnforceOnlineBusinessSource; }
            set { mEnforceOnlineBusinessSource = value; }
        }

        public bool EnforceOnlineMobileNo
        {
            get { return mEnforceOnlineMobileNo; }
            set { mEnforceOnlineMobileNo = value; }
        }

        public bool EnforceOnlineTelNo
        {
            get { return mEnforceOnlineTelNo; }
            set { mEnforceOnlineTelNo = value; }
        }

        public bool EnforceOnlineAddress
        {
            get { return mEnforceOnlineAddress; }
            set { mEnforceOnlineAddress = value; }
        }

        public bool EnforceOnlineNationality
        {
            get { return mEnforceOnlineNationality; }
            set { mEnforceOnlineNationality = value; }
        }

        public bool EnforceOnlineIDPassport
        {
            get { return mEnforceOnlineIDPassport; }
            set { mEnforceOnlineIDPassport = value; }
        }

        /// <summary>
        /// The Show flags are set on their own and do not change the matching Enforce flags.
        /// </summary>
        public bool ShowOnlineModeOfTravel
        {
            get { return mShowOnlineModeOfTravel; }
            set { mShowOnlineModeOfTravel = value; }
        }

        public bool ShowOnlineBusinessSource
        {
            get { return mShowOnlineBusinessSource; }
            set { mShowOnlineBusinessSource = value; }
        }

        public bool ShowOnlineMobileNo
        {
            get { return mShowOnlineMobileNo; }
            set { mShowOnlineMobileNo = value; }
        }

        public bool ShowOnlineTelNo
        {
            get { return mShowOnlineTelNo; }
            set { mShowOnlineTelNo = value; }
        }

        public bool ShowOnlineAddress
        {
            get { return mShowOnlineAddress; }
            set { mShowOnlineAddress = value; }
        }

        public bool ShowOnlineNationality
        {
            get { return mShowOnlineNationality; }
            set { mShowOnlineNationality = value; }
        }

        public bool ShowOnlineIDPassport
        {
            get { return mShowOnlineIDPassport; }
            set { mShowOnlineIDPassport = value; }
        }

        /// <summary>
        /// Kept as a raw int with no conversion or range check here.
        /// </summary>
        public int ScaleEANCode
        {
            get { return mScaleEANCode; }
            set { mScaleEANCode = value; }
        }

        /// <summary>
        /// Company name and merchant number are free strings stored as given.
        /// </summary>
        public string CompanyName
        {
            get { return mCompanyName; }
            set { mCompanyName = value; }
        }

        public string MerchantNumber
        {
            get { return mMerchantNumber; }
            set { mMerchantNumber = value; }
        }

        /// <summary>
        /// Plain flag with no side effects in the accessor.
        /// </summary>
        public bool BlockPos
        {
            get { return mBlockPos; }
            set { mBlockPos = value; }
        }
        /// <summary>
        /// The account is held in two forms: AccountNumber as a string and AccountID as an int. The
        /// two are not kept in step here.
        /// </summary>
        public string AccountNumber
        {
            get { return mAccountNumber; }
            set { mAccountNumber = value; }
        }

        public int AccountID
        {
            get { return mAccountID; }
            set { mAccountID = value; }
        }

        /// <summary>
        /// Card details are kept as separate values. Expiry month and year are plain ints, and any
        /// value is accepted without checking the 1 to 12 month range or the year.
        /// </summary>
        public int CCardTypeID
        {
            get { return mCCardTypeID; }
            set { mCCardTypeID = value; }
        }

        public string CCardNumber
        {
            get { return mCCardNumber; }
            set { mCCardNumber = value; }
        }

        public string CCardHolderName
        {
            get { return mCCardHolderName; }
            set { mCCardHolderName = value; }
        }

        public string CCardCVVCode
        {
            get { return mCCardCVVCode; }
            set { mCCardCVVCode = value; }
        }

        public int CCardExpMonth
        {
            get { return mCCardExpMonth; }
            set { mCCardExpMonth = value; }
        }

        public int CCardExpYear
        {
            get { return mCCardExpYear; }
            set { mCCardExpYear = value; }
        }

        /// <summary>
        /// The bank account type is an int ID, and the other bank details are free strings. Each is
        /// set independently.
        /// </summary>
        public int BankAccountTypeID
        {
            get { return mBankAccountTypeID; }
            set { mBankAccountTypeID = value; }
        }

        public string BankName
        {
            get { return mBankName; }
            set { mBankName = value; }
        }

        public string BankBranchName
        {
            get { return mBankBranchName; }
            set { mBankBranchName = value; }
        }

        public string BankBranchCode
        {
            get { return mBankBranchCode; }
            set { mBankBranchCode = value; }
        }

        public string BankAccountHolder
        {
            get { return mBankAccountHolder; }
            set { mBankAccountHolder = value; }
        }

        public string BankAccountNumber
        {
            get { return mBankAccountNumber; }
            set { mBankAccountNumber = value; }
        }

        public string BankSwiftCode
        {
            get { return mBankSwiftCode; }
            set { mBankSwiftCode = value; }
        }


        /// <summary>
        /// The work address has four strings plus an int country ID. Each part is set
        /// independently, so a partial address is possible.
        /// </summary>
        public string AddressWorkAddress
        {
            get { return mAddressWorkAddress; }
            set { mAddressWorkAddress = value; }
        }

        public string AddressWorkCity
        {
            get { return mAddressWorkCity; }
            set { mAddressWorkCity = value; }
        }

        public string AddressWorkProv
        {
            get { return mAddressWorkProv; }
            set { mAddressWorkProv = value; }
        }

        public string AddressWorkCode
        {
            get { return mAddressWorkCode; }
            set { mAddressWorkCode = value; }
        }

        public int AddressWorkCntryID
        {
            get { return mAddressWorkCntryID; }
            set { mAddressWorkCntryID = value; }
        }

        /// <summary>
        /// The postal address has the same shape as the work address but is stored separately, so
        /// the two can differ.
        /// </summary>
        public string AddressPostalAddress
        {
            get { return mAddressPostalAddress; }
            set { mAddressPostalAddress = value; }
        }

        public string AddressPostalCity
        {
            get { return mAddressPostalCity; }
            set { mAddressPostalCity = value; }
        }

        public string AddressPostalProv
        {
            get { return mAddressPostalProv; }
            set { mAddressPostalProv = value; }
        }

        public string AddressPostalCode
        {
            get { return mAddressPostalCode; }
            set { mAddressPostalCode = value; }
        }

        public int AddressPostalCntryID
        {
            get { return mAddressPostalCntryID; }
            set { mAddressPostalCntryID = value; }
        }

        /// <summary>
        /// Stored and returned as given, with no connection logic in the accessor.
        /// </summary>
        public string ContactDatabaseName
        {
            get { return mContactDatabaseName; }
            set { mContactDatabaseName = value; }
        }

        /// <summary>
        /// Plain flag; setting it does not change any rate or accommodation data in this class.
        /// </summary>
        public bool GenAccommFromRates
        {
            get { return mGenAccommFromRates; }
            set { mGenAccommFromRates = value; }
        }

        /// <summary>
        /// DepositAccomOnly and ConfDepositAccomConfOnly are separate flags that can be set in any
        /// combination.
        /// </summary>
        public bool DepositAccomOnly
        {
            get { return mDepositAccomOnly; }
            set { mDepositAccomOnly = value; }
        }

        public bool ConfDepositAccomConfOnly
        {
            get { return mConfDepositAccomConfOnly; }
            set { mConfDepositAccomConfOnly = value; }
        }
        #endregion
    }
}
