/*
 * Holds one venue's settings as a flat set of get/set properties: document layout and invoice
 * grouping choices, key-card and CRS connection details, web listing text, mandatory-field flags,
 * Pastel accounting codes and item IDs, tax codes and image IDs. Most properties pass their
 * private field straight through, so a new instance reports the C# defaults (false, 0, null,
 * DateTime.MinValue) until a caller assigns a value. A few getters derive their result instead:
 * CRSAddress and the two default rate-name IDs fall back to another value, AutomateTrans folds two
 * private flags into one enum, and CurrencySymbol rewrites a lone E. Many string accessors call
 * Trim on the stored field or on the incoming value, so those strings must hold a non-null value
 * before they are read or written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;

namespace BelraBex
{
    public partial class SdlVenueInfo
    {
        /// <summary>
        /// Starts false for a new instance, like every bool field in this class, so a caller that
        /// never assigns GenerateAllDays reads it as off.
        /// </summary>
        private bool mGenerateAllDays;

        public bool GenerateAllDays
        {
            get { return mGenerateAllDays; }
            set { mGenerateAllDays = value; }
        }

        //CMS
        private bool mCMSAutomateAccomChg;

        /// <summary>
        /// The accommodation and conference automation flags are stored separately; setting one
        /// leaves the other unchanged, and both start false.
        /// </summary>
        public bool CMSAutomateAccomChg
        {
            get { return mCMSAutomateAccomChg; }
            set { mCMSAutomateAccomChg = value; }
        }

        //Conf
        private bool mCMSAutomateConfChg;

        public bool CMSAutomateConfChg
        {
            get { return mCMSAutomateConfChg; }
            set { mCMSAutomateConfChg = value; }
        }

        //hostname
        private string mKeyCardHostName;

        /// <summary>
        /// The host name is returned exactly as stored, with no trimming, so null or surrounding
        /// spaces come back unchanged.
        /// </summary>
        public string KeyCardHostName
        {
            get { return mKeyCardHostName; }
            set { mKeyCardHostName = value; }
        }

        //portnumber
        private int mKeyCardPortNumber;

        /// <summary>
        /// The port is stored as given with no range check, so 0 (its starting value), a negative
        /// number or anything above 65535 is accepted and returned.
        /// </summary>
        public int KeyCardPortNumber
        {
            get { return mKeyCardPortNumber; }
            set { mKeyCardPortNumber = value; }
        }

        //key card group
        private string mKeyCardUserGroup;

        /// <summary>
        /// The key-card group, user type, license code and application name are raw strings; unlike
        /// the message and header properties further down, these getters do not Trim, so they
        /// return null until assigned.
        /// </summary>
        public string KeyCardUserGroup
        {
            get { return mKeyCardUserGroup; }
            set { mKeyCardUserGroup = value; }
        }

        //key card user type
        private string mKeyCardUserType;

        public string KeyCardUserType
        {
            get { return mKeyCardUserType; }
            set { mKeyCardUserType = value; }
        }

        //key card license
        private string mKeyCardLicenseCode;

        public string KeyCardLicenseCode
        {
            get { return mKeyCardLicenseCode; }
            set { mKeyCardLicenseCode = value; }
        }

        //key card application name
        private string mKeyCardApplicationName;

        public string KeyCardApplicationName
        {
            get { return mKeyCardApplicationName; }
            set { mKeyCardApplicationName = value; }
        }

        //Include custom Documents
        private bool mShowCustomHeader;

        /// <summary>
        /// ShowCustomHeader, ShowSummary, ConvertCustomDocsPDF and ShowSubTotals are independent
        /// booleans; these accessors enforce no combination between them, so any mix of true and
        /// false can be stored.
        /// </summary>
        public bool ShowCustomHeader
        {
            get { return mShowCustomHeader; }
            set { mShowCustomHeader = value; }
        }

        //Summarize invoice
        private bool mShowSummary;

        public bool ShowSummary
        {
            get { return mShowSummary; }
            set { mShowSummary = value; }
        }

        //Convert Custom Docs to PDF
        private bool mConvertCustomDocsPDF;

        public bool ConvertCustomDocsPDF
        {
            get { return mConvertCustomDocsPDF; }
            set { mConvertCustomDocsPDF = value; }
        }

        //Summarise to only cats
        private bool mShowSubTotals;

        public bool ShowSubTotals
        {
            get { return mShowSubTotals; }
            set { mShowSubTotals = value; }
        }

        //Force tax selection
        private bool mForceTaxSelection;

        public bool ForceTaxSelection
        {
            get { return mForceTaxSelection; }
            set { mForceTaxSelection = value; }
        }

        //Invoice Format
        private int mInvoiceFormat;

        /// <summary>
        /// The five *Format integers hold one layout number per document kind (invoice, pro forma,
        /// quotation, deposit, waitlist); each is stored as given with no bounds and reads 0 until
        /// assigned.
        /// </summary>
        public int InvoiceFormat
        {
            get { return mInvoiceFormat; }
            set { mInvoiceFormat = value; }
        }

        //ProFormaFormat
        private int mProformaFormat;

        public int ProformaFormat
        {
            get { return mProformaFormat; }
            set { mProformaFormat = value; }
        }

        //QuotationFormat
        private int mQuotationFormat;

        public int QuotationFormat
        {
            get { return mQuotationFormat; }
            set { mQuotationFormat = value; }
        }

        //DepositFormat
        private int mDepositFormat;

        public int DepositFormat
        {
            get { return mDepositFormat; }
            set { mDepositFormat = value; }
        }

        //WaitlistFormat
        private int mWaitlistFormat;

        public int WaitlistFormat
        {
            get { return mWaitlistFormat; }
            set { mWaitlistFormat = value; }
        }

        //Pro forma Invoice Mail Merge Template doc
        private int mWordProformaTemplate;

        /// <summary>
        /// The Word*Template integers give one template number per document kind, matching the five
        /// *Format values above; like them, they start at 0 and pass through unchanged.
        /// </summary>
        public int WordProformaTemplate
        {
            get { return mWordProformaTemplate; }
            set { mWordProformaTemplate = value; }
        }

        //Deposit Mail Merge Template doc
        private int mWordDepositTemplate;

        public int WordDepositTemplate
        {
            get { return mWordDepositTemplate; }
            set { mWordDepositTemplate = value; }
        }

        //Quotation Mail Merge Template doc
        private int mWordQuotationTemplate;

        public int WordQuotationTemplate
        {
            get { return mWordQuotationTemplate; }
            set { mWordQuotationTemplate = value; }
        }

        //Waitlist Mail Merge Template doc
        private int mWordWaitlistTemplate;

        public int WordWaitlistTemplate
        {
            get { return mWordWaitlistTemplate; }
            set { mWordWaitlistTemplate = value; }
        }

        //Invoice Mail Merge Template doc
        private int mWordInvoiceTemplate;

        public int WordInvoiceTemplate
        {
            get { return mWordInvoiceTemplate; }
            set { mWordInvoiceTemplate = value; }
        }

        //CMS Weeks starts on Monday
        private bool mCMSStartMonday;

        public bool CMSStartMonday
        {
            get { return mCMSStartMonday; }
            set { mCMSStartMonday = value; }
        }

        //Allow bookings to checkout with a balance > 0
        private bool mAllowCheckOutWithBalance;

        /// <summary>
        /// AllowCheckOutWithBalance and AllowCheckOutWithoutInvoice further down are two separate
        /// flags; setting one does not change or imply the other.
        /// </summary>
        public bool AllowCheckOutWithBalance
        {
            get { return mAllowCheckOutWithBalance; }
            set { mAllowCheckOutWithBalance = value; }
        }

        //Prevent confirmation unless an invoice has been generated
        private bool mManageByInvoiceControl;

        public bool ManageByInvoiceControl
        {
            get { return mManageByInvoiceControl; }
            set { mManageByInvoiceControl = value; }
        }

        //Add Detailed Accommodation Confirmation Line Description on Invoice
        private bool mInvoiceDetailedAccConfDesc;

        public bool InvoiceDetailedAccConfDesc
        {
            get { return mInvoiceDetailedAccConfDesc; }
            set { mInvoiceDetailedAccConfDesc = value; }
        }

        //Invoice Display Payment Extras
        private int mInvoiceDisplayPayExp;

        /// <summary>
        /// InvoiceDisplayPayExp and InvoiceSummarisePayExp are ints rather than bools, so more than
        /// two states can be stored; these accessors apply no range to the number.
        /// </summary>
        public int InvoiceDisplayPayExp
        {
            get { return mInvoiceDisplayPayExp; }
            set { mInvoiceDisplayPayExp = value; }
        }

        //Invoice Summarise Payment Extras
        private int mInvoiceSummarisePayExp;

        public int InvoiceSummarisePayExp
        {
            get { return mInvoiceSummarisePayExp; }
            set { mInvoiceSummarisePayExp = value; }
        }

        //Invoice Group Acc by description
        private string mInvoiceDescAcc;

        /// <summary>
        /// InvoiceDescAcc and InvoiceDescNonAcc are returned untrimmed and are null until assigned,
        /// unlike the message and header strings later in the class whose accessors trim.
        /// </summary>
        public string InvoiceDescAcc
        {
            get { return mInvoiceDescAcc; }
            set { mInvoiceDescAcc = value; }
        }

        //Invoice Group NonAcc by description
        private string mInvoiceDescNonAcc;

        public string InvoiceDescNonAcc
        {
            get { return mInvoiceDescNonAcc; }
            set { mInvoiceDescNonAcc = value; }
        }

        //Invoice to Display packages by group
        private bool mInvoiceSummarisePackages;

        /// <summary>
        /// The four InvoiceSummarisePackages* flags are stored independently; these accessors do
        /// not make them exclusive, so more than one grouping mode can be true at the same time.
        /// </summary>
        public bool InvoiceSummarisePackages
        {
            get { return mInvoiceSummarisePackages; }
            set { mInvoiceSummarisePackages = value; }
        }

        //Invoice not to Include Levy on packages
        private bool mInvoiceExclLevyFromPackage;

        public bool InvoiceExclLevyFromPackage
        {
            get { return mInvoiceExclLevyFromPackage; }
            set { mInvoiceExclLevyFromPackage = value; }
        }

        //Invoice to Display packages by group and day
        private bool mInvoiceSummarisePackagesByDay;

        public bool InvoiceSummarisePackagesByDay
        {
            get { return mInvoiceSummarisePackagesByDay; }
            set { mInvoiceSummarisePackagesByDay = value; }
        }

        //Invoice to Group and Summarise Packages to one Package ParentLine by Reservation if Details
        private bool mInvoiceSummarisePackagesByReservation;

        public bool InvoiceSummarisePackagesByReservation
        {
            get { return mInvoiceSummarisePackagesByReservation; }
            set { mInvoiceSummarisePackagesByReservation = value; }
        }

        //Invoice to Group and Summarise Packages to one Package ParentLine by Reservation/PAX if Details
        private bool mInvoiceSummarisePackagesByPax;

        public bool InvoiceSummarisePackagesByPax
        {
            get { return mInvoiceSummarisePackagesByPax; }
            set { mInvoiceSummarisePackagesByPax = value; }
        }

        //Invoice Show RateNames
        private bool mInvoiceShowRateNameAcc;

        /// <summary>
        /// The rate-name display setting is split into an accommodation flag and a
        /// non-accommodation flag, each read and written on its own.
        /// </summary>
        public bool InvoiceShowRateNameAcc
        {
            get { return mInvoiceShowRateNameAcc; }
            set { mInvoiceShowRateNameAcc = value; }
        }

        //Invoice Show RateNames
        private bool mInvoiceShowRateNameNonAcc;

        public bool InvoiceShowRateNameNonAcc
        {
            get { return mInvoiceShowRateNameNonAcc; }
            set { mInvoiceShowRateNameNonAcc = value; }
        }

        //Invoice Summarise Acc
        private int mInvoiceSummariseAcc;

        /// <summary>
        /// InvoiceSummariseAcc/NonAcc and InvoiceDisplayAcc/NonAcc split the same kind of setting
        /// between accommodation and non-accommodation lines, each as an int with no bounds check
        /// and a starting value of 0.
        /// </summary>
        public int InvoiceSummariseAcc
        {
            get { return mInvoiceSummariseAcc; }
            set { mInvoiceSummariseAcc = value; }
        }

        //Invoice Summarise NonAcc
        private int mInvoiceSummariseNonAcc;

        public int InvoiceSummariseNonAcc
        {
            get { return mInvoiceSummariseNonAcc; }
            set { mInvoiceSummariseNonAcc = value; }
        }

        //Invoice Display Acc
        private int mInvoiceDisplayAcc;

        public int InvoiceDisplayAcc
        {
            get { return mInvoiceDisplayAcc; }
            set { mInvoiceDisplayAcc = value; }
        }

        //Invoice Display NonAcc
        private int mInvoiceDisplayNonAcc;

        public int InvoiceDisplayNonAcc
        {
            get { return mInvoiceDisplayNonAcc; }
            set { mInvoiceDisplayNonAcc = value; }
        }

        //Maxguests
        private int mMaxGuests;

        /// <summary>
        /// Stored as given; zero, which is also the starting value, and negative numbers are not
        /// rejected here.
        /// </summary>
        public int MaxGuests
        {
            get { return mMaxGuests; }
            set { mMaxGuests = value; }
        }

        //Location
        private List<string> mLocation;

        /// <summary>
        /// Location, FacilitiesProvided and ExtWebsites hand out the stored List reference itself,
        /// so a caller that adds to or clears the returned list changes this object's state; each
        /// is null until a list is assigned.
        /// </summary>
        public List<string> Location
        {
            get { return mLocation; }
            set { mLocation = value; }
        }

        //Venue Types
        private string mVenueType;

        public string VenueType
        {
            get { return mVenueType; }
            set { mVenueType = value; }
        }

        //Singles From
        private decimal mSinglesFrom;

        /// <summary>
        /// SinglesFrom, DormsFrom and SharingFrom are decimals, so starting prices keep exact cents
        /// (0.10 stays 0.10); each reads 0 until a price is set.
        /// </summary>
        public decimal SinglesFrom
        {
            get { return mSinglesFrom; }
            set { mSinglesFrom = value; }
        }

        //Dorms From
        private decimal mDormsFrom;

        public decimal DormsFrom
        {
            get { return mDormsFrom; }
            set { mDormsFrom = value; }
        }

        //Sharing From
        private decimal mSharingFrom;

        public decimal SharingFrom
        {
            get { return mSharingFrom; }
            set { mSharingFrom = value; }
        }

        //Child Policy
        private string mChildPolicy;

        /// <summary>
        /// ChildPolicy and ChildPolicy2 are separate fields with no link between them; writing one
        /// leaves the other as it was.
        /// </summary>
        public string ChildPolicy
        {
            get { return mChildPolicy; }
            set { mChildPolicy = value; }
        }

        //Star Grading
        private int mStarGrading;

        /// <summary>
        /// Stored with no range check, so any int, including 0 and negatives, is accepted.
        /// </summary>
        public int StarGrading
        {
            get { return mStarGrading; }
            set { mStarGrading = value; }
        }

        //Desc Short
        private string mWebDescriptionShort;

        /// <summary>
        /// The web listing texts in this block (short description, attractions, events, languages,
        /// directions) are plain strings returned untrimmed and null until set.
        /// </summary>
        public string WebDescriptionShort
        {
            get { return mWebDescriptionShort; }
            set { mWebDescriptionShort = value; }
        }

        //Attractions
        private string mAttractions;

        public string Attractions
        {
            get { return mAttractions; }
            set { mAttractions = value; }
        }

        //Events and Activities
        private string mEventsActivities;

        public string EventsActivities
        {
            get { return mEventsActivities; }
            set { mEventsActivities = value; }
        }

        //Facilities Provided
        private List<string> mFacilitiesProvided;

        public List<string> FacilitiesProvided
        {
            get { return mFacilitiesProvided; }
            set { mFacilitiesProvided = value; }
        }

        //Language spoken
        private string mLanguagesSpoken;

        public string LanguagesSpoken
        {
            get { return mLanguagesSpoken; }
            set { mLanguagesSpoken = value; }
        }

        //Directions
        private string mDirections;

        public string Directions
        {
            get { return mDirections; }
            set { mDirections = value; }
        }

        //Cancellation Policy
        private string mWebCancellationPolicy;

        /// <summary>
        /// WebCancellationPolicy and WebCancellationPolicy2 are untrimmed and held apart from
        /// CancellationPolicy further down, whose accessors trim on both read and write.
        /// </summary>
        public string WebCancellationPolicy
        {
            get { return mWebCancellationPolicy; }
            set { mWebCancellationPolicy = value; }
        }

        //Cancellation Policy2
        private string mWebCancellationPolicy2;

        public string WebCancellationPolicy2
        {
            get { return mWebCancellationPolicy2; }
            set { mWebCancellationPolicy2 = value; }
        }

        //Pets policy
        private string mPetsPolicy;

        public string PetsPolicy
        {
            get { return mPetsPolicy; }
            set { mPetsPolicy = value; }
        }

        //Child Policy
        private string mChildPolicy2;

        public string ChildPolicy2
        {
            get { return mChildPolicy2; }
            set { mChildPolicy2 = value; }
        }

        //Security Deposit amount
        private decimal mSecurityDepositAmount;

        /// <summary>
        /// The SecurityDeposit* detail values are kept apart from the SecurityDeposit flag further
        /// down; the amount, methods and timing are stored and returned even while that flag is
        /// false.
        /// </summary>
        public decimal SecurityDepositAmount
        {
            get { return mSecurityDepositAmount; }
            set { mSecurityDepositAmount = value; }
        }

        //Security Deposit collect method
        private string mSecurityDepositCollectMethod;

        public string SecurityDepositCollectMethod
        {
            get { return mSecurityDepositCollectMethod; }
            set { mSecurityDepositCollectMethod = value; }
        }

        //Security Deposit collect when
        private string mSecurityDepositCollectWhen;

        public string SecurityDepositCollectWhen
        {
            get { return mSecurityDepositCollectWhen; }
            set { mSecurityDepositCollectWhen = value; }
        }

        //Security Deposit No of days prior to arrival
        private int mSecurityDepositCollectNumDays;

        /// <summary>
        /// The day count is stored as given; with the starting value 0 it reads as zero days, and
        /// negative numbers are not rejected.
        /// </summary>
        public int SecurityDepositCollectNumDays
        {
            get { return mSecurityDepositCollectNumDays; }
            set { mSecurityDepositCollectNumDays = value; }
        }

        //Security Deposit return method
        private string mSecurityDepositReturnMethod;

        public string SecurityDepositReturnMethod
        {
            get { return mSecurityDepositReturnMethod; }
            set { mSecurityDepositReturnMethod = value; }
        }

        //Security Deposit return when
        private string mSecurityDepositReturnWhen;

        public string SecurityDepositReturnWhen
        {
            get { return mSecurityDepositReturnWhen; }
            set { mSecurityDepositReturnWhen = value; }
        }

        //Restaurant on site
        private bool mHasRestaurant;

        public bool HasRestaurant
        {
            get { return mHasRestaurant; }
            set { mHasRestaurant = value; }
        }

        //Tattoo restriction
        private bool mTattooRestriction;

        public bool TattooRestriction
        {
            get { return mTattooRestriction; }
            set { mTattooRestriction = value; }
        }

        //Guest Identification required
        private bool mGuestIdentification;

        public bool GuestIdentification
        {
            get { return mGuestIdentification; }
            set { mGuestIdentification = value; }
        }

        //Renovation until date
        private DateTime mRenovationTo;

        /// <summary>
        /// No check keeps RenovationFrom earlier than RenovationTo, and both read DateTime.MinValue
        /// until assigned; the Renovation flag further down is stored apart from these dates.
        /// </summary>
        public DateTime RenovationTo
        {
            get { return mRenovationTo; }
            set { mRenovationTo = value; }
        }

        //Renovation from date
        private DateTime mRenovationFrom;

        public DateTime RenovationFrom
        {
            get { return mRenovationFrom; }
            set { mRenovationFrom = value; }
        }

        //Inform us of your arrival time required setting
        private bool mInformArrivalTime;

        public bool InformArrivalTime
        {
            get { return mInformArrivalTime; }
            set { mInformArrivalTime = value; }
        }

        //Renovation Active Setting
        private bool mRenovation;

        public bool Renovation
        {
            get { return mRenovation; }
            set { mRenovation = value; }
        }

        //Full Prepayment
        private bool mPayBeforeStay;

        /// <summary>
        /// PayBeforeStay and the security deposit flag below are independent of each other and of
        /// the deposit amount fields above.
        /// </summary>
        public bool PayBeforeStay
        {
            get { return mPayBeforeStay; }
            set { mPayBeforeStay = value; }
        }

        //Security deposit
        private bool mSecurityDeposit;

        public bool SecurityDeposit
        {
            get { return mSecurityDeposit; }
            set { mSecurityDeposit = value; }
        }

        //Airport Code
        private string mAirportCode;

        /// <summary>
        /// The airport name, code, distance and journey time are untrimmed strings, so values such
        /// as distance are not parsed or checked as numbers here.
        /// </summary>
        public string AirportCode
        {
            get { return mAirportCode; }
            set { mAirportCode = value; }
        }

        //Transport Price
        private decimal mTransportPrice;

        /// <summary>
        /// TransportPrice and BreakfastPrice are decimals that start at 0; TransportArranged below
        /// is a separate flag, so a price can be stored while that flag is false.
        /// </summary>
        public decimal TransportPrice
        {
            get { return mTransportPrice; }
            set { mTransportPrice = value; }
        }

        //Breakfast Price
        private decimal mBreakfastPrice;

        public decimal BreakfastPrice
        {
            get { return mBreakfastPrice; }
            set { mBreakfastPrice = value; }
        }

        //Journey Time
        private string mJourneyTime;

        public string JourneyTime
        {
            get { return mJourneyTime; }
            set { mJourneyTime = value; }
        }

        //Transport
        private bool mTransportArranged;

        public bool TransportArranged
        {
            get { return mTransportArranged; }
            set { mTransportArranged = value; }
        }

        //Transport Type
        private string mTransportType;

        public string TransportType
        {
            get { return mTransportType; }
            set { mTransportType = value; }
        }

        //Distance
        private string mDistFromAirport;

        public string DistFromAirport
        {
            get { return mDistFromAirport; }
            set { mDistFromAirport = value; }
        }

        //Airport Name
        private string mAirportName;

        public string AirportName
        {
            get { return mAirportName; }
            set { mAirportName = value; }
        }

        //External Websites
        private List<string> mExtWebsites;

        public List<string> ExtWebsites
        {
            get { return mExtWebsites; }
            set { mExtWebsites = value; }
        }

        //Allows Chains to communicate with there own CRS
        private string mCRSAddress;

        /// <summary>
        /// The getter substitutes a fixed default service address whenever the stored value is
        /// blank, so callers get a usable endpoint even for a venue that never set one.
        /// </summary>
        public string CRSAddress
        {
            get
            {
                // Null, empty and whitespace-only values all count as unset; for example a stored
                // "   " trims to "" and the default address is returned.
                if (mCRSAddress == null || mCRSAddress.Trim() == "")
                {
                    return "https://services.crsvendor.example/crs/pms2web.asmx";
                }
                // A non-blank value is returned as stored, without trimming, so spaces around a
                // real address are kept.
                return mCRSAddress;
            }
            // The setter stores anything, including null, so assigning null or a blank string
            // later brings back the default on the next read.
            set { mCRSAddress = value; }
        }

        //Is Lite flag
        private bool mIsLite;

        /// <summary>
        /// IsLite is a plain flag with no effect on any other accessor in this class.
        /// </summary>
        public bool IsLite
        {
            get { return mIsLite; }
            set { mIsLite = value; }
        }

        //Enforce Contact Text1
        private bool mEnforceContactText1;

        /// <summary>
        /// The Enforce* flags, one per guest or reservation field, are stored independently and all
        /// start false; these accessors only hold the flags and do not test the fields they name.
        /// </summary>
        public bool EnforceContactText1
        {
            get { return mEnforceContactText1; }
            set { mEnforceContactText1 = value; }
        }

        //Enforce Contact Text2
        private bool mEnforceContactText2;

        public bool EnforceContactText2
        {
            get { return mEnforceContactText2; }
            set { mEnforceContactText2 = value; }
        }

        //Enforce Bussiness Source
        private bool mEnforceBussinessSource;

        public bool EnforceBussinessSource
        {
            get { return mEnforceBussinessSource; }
            set { mEnforceBussinessSource = value; }
        }

        //Enforce Car Reg 1
        private bool mEnforceCarReg1;

        public bool EnforceCarReg1
        {
            get { return mEnforceCarReg1; }
            set { mEnforceCarReg1 = value; }
        }

        //Enforce Email
        private bool mEnforceEmail;

        public bool EnforceEmail
        {
            get { return mEnforceEmail; }
            set { mEnforceEmail = value; }
        }

        //Enforce Fax
        private bool mEnforceFax;

        public bool EnforceFax
        {
            get { return mEnforceFax; }
            set { mEnforceFax = value; }
        }

        //Enforce Front Name
        private bool mEnforceFname;

        public bool EnforceFname
        {
            get { return mEnforceFname; }
            set { mEnforceFname = value; }
        }

        //Enforce Surname
        private bool mEnforceLname;

        public bool EnforceLname
        {
            get { return mEnforceLname; }
            set { mEnforceLname = value; }
        }

        //Enforce Mobile
        private bool mEnforceMobile;

        public bool EnforceMobile
        {
            get { return mEnforceMobile; }
            set { mEnforceMobile = value; }
        }

        //Enforce Nationality
        private bool mEnforceNationality;

        public bool EnforceNationality
        {
            get { return mEnforceNationality; }
            set { mEnforceNationality = value; }
        }

        //Enforce Reason
        private bool mEnforceReason;

        public bool EnforceReason
        {
            get { return mEnforceReason; }
            set { mEnforceReason = value; }
        }

        //Enforce Reservation Text 1
        private bool mEnforceReservationText1;

        public bool EnforceReservationText1
        {
            get { return mEnforceReservationText1; }
            set { mEnforceReservationText1 = value; }
        }

        //Enforce Reservation Text 2
        private bool mEnforceReservationText2;

        public bool EnforceReservationText2
        {
            get { return mEnforceReservationText2; }
            set { mEnforceReservationText2 = value; }
        }

        //Enforce Reservation Text 3
        private bool mEnforceReservationText3;

        public bool EnforceReservationText3
        {
            get { return mEnforceReservationText3; }
            set { mEnforceReservationText3 = value; }
        }

        //Enforce Reservation Text 4
        private bool mEnforceReservationText4;

        public bool EnforceReservationText4
        {
            get { return mEnforceReservationText4; }
            set { mEnforceReservationText4 = value; }
        }

        //Enforce Voucher Number
        private bool mEnforceVoucherNumber;

        public bool EnforceVoucherNumber
        {
            get { return mEnforceVoucherNumber; }
            set { mEnforceVoucherNumber = value; }
        }

        //Enforce Tel No
        private bool mEnforceTelNo;

        public bool EnforceTelNo
        {
            get { return mEnforceTelNo; }
            set { mEnforceTelNo = value; }
        }

        //Are the room names and display order different to venue to venue
        private bool mRoomDispChanged;

        /// <summary>
        /// RoomDispChanged and BookDispChanged are separate flags; setting one leaves the other
        /// unchanged.
        /// </summary>
        public bool RoomDispChanged
        {
            get { return mRoomDispChanged; }
            set { mRoomDispChanged = value; }
        }

        //Are the booking colours different to venue to venue
        private bool mBookDispChanged;

        public bool BookDispChanged
        {
            get { return mBookDispChanged; }
            set { mBookDispChanged = value; }
        }

        //Interface User ID
        private int mInterfaceUserID;

        /// <summary>
        /// Stored as given; it reads 0 until assigned and is not checked against any list of users
        /// here.
        /// </summary>
        public int InterfaceUserID
        {
            get { return mInterfaceUserID; }
            set { mInterfaceUserID = value; }
        }

        //Geographic Coordinates Lat
        private double mLatitude;

        /// <summary>
        /// Latitude and Longitude are doubles with no range check, so values outside -90 to 90 and
        /// -180 to 180 are accepted; both read 0 until set, which places the point at 0,0.
        /// </summary>
        public double Latitude
        {
            get { return mLatitude; }
            set { mLatitude = value; }
        }

        //Geographic Coordinates Long
        private double mLongitude;

        public double Longitude
        {
            get { return mLongitude; }
            set { mLongitude = value; }
        }

        //Show RES BOs in POS
        private bool mBOSinRES;

        /// <summary>
        /// BOSinRES, BOSinCMS and ActiveOutsInPOS are independent flags; any combination can be
        /// stored.
        /// </summary>
        public bool BOSinRES
        {
            get { return mBOSinRES; }
            set { mBOSinRES = value; }
        }

        //Show CMS BOs in POS
        private bool mBOSinCMS;

        public bool BOSinCMS
        {
            get { return mBOSinCMS; }
            set { mBOSinCMS = value; }
        }

        //Show Non Allocated Outs In POS Setup
        private bool mActiveOutsInPOS;

        public bool ActiveOutsInPOS
        {
            get { return mActiveOutsInPOS; }
            set { mActiveOutsInPOS = value; }
        }

        //Single Group Contacts
        private bool mSingleGroupContact;

        public bool SingleGroupContact
        {
            get { return mSingleGroupContact; }
            set { mSingleGroupContact = value; }
        }

        //Print Note Pad
        private bool mPrintNotePad;

        public bool PrintNotePad
        {
            get { return mPrintNotePad; }
            set { mPrintNotePad = value; }
        }

        //Is setup from a trail
        private bool mIsTrail;

        public bool IsTrail
        {
            get { return mIsTrail; }
            set { mIsTrail = value; }
        }

        //Venue ID
        private int mVenueID;

        /// <summary>
        /// Reads 0 until assigned; no check that the value is positive or unique.
        /// </summary>
        public int VenueID
        {
            get { return mVenueID; }
            set { mVenueID = value; }
        }

        //Venue Default RateName
        private int mDefaultRateNameID;

        /// <summary>
        /// Acts as the fallback for DefaultReservationRateNameID and DefaultConferenceRateNameID
        /// whenever those hold zero or less, so changing it also changes what those two report
        /// while they are unset.
        /// </summary>
        public int DefaultRateNameID
        {
            get { return mDefaultRateNameID; }
            set { mDefaultRateNameID = value; }
        }

        //Venue Default Reservation RateName
        private int mDefaultReservationRateNameID;

        public int DefaultReservationRateNameID
        {
            get
            {
                // Zero and negative numbers count as unset: with mDefaultReservationRateNameID = 0
                // and mDefaultRateNameID = 12 the getter returns 12; once it is set to 5 it
                // returns 5, whatever the venue default is.
                if (mDefaultReservationRateNameID <= 0)
                {
                    return mDefaultRateNameID;
                }
                return mDefaultReservationRateNameID;
            }
            // The setter stores the raw value, so assigning 0 or a negative number turns the
            // fallback back on.
            set { mDefaultReservationRateNameID = value; }
        }

        //Venue Default Conference RateName
        private int mDefaultConferenceRateNameID;

        public int DefaultConferenceRateNameID
        {
            get
            {
                // Same rule as the reservation default: a stored -1 with a venue default of 7
                // reads as 7, while a stored 3 reads as 3.
                if (mDefaultConferenceRateNameID <= 0)
                {
                    return mDefaultRateNameID;
                }
                return mDefaultConferenceRateNameID;
            }
            // Assigning 0 or less stores that value but makes the getter report DefaultRateNameID
            // again.
            set { mDefaultConferenceRateNameID = value; }
        }

        //Venue Debtor Control Account
        private string mPastelDebtorControlAccount;

        /// <summary>
        /// Each Pastel code and description getter trims on read but the setter stores the raw
        /// value, so a stored " 8400 " reads as "8400"; the field must hold a non-null string
        /// before the first read, because Trim is called on it and a null field throws
        /// NullReferenceException.
        /// </summary>
        public string PastelDebtorControlAccount
        {
            get { return mPastelDebtorControlAccount.Trim(); }
            set { mPastelDebtorControlAccount = value; }
        }

        //Venue Guest Control Account
        private string mPastelGuestControlAccount;

        public string PastelGuestControlAccount
        {
            get { return mPastelGuestControlAccount.Trim(); }
            set { mPastelGuestControlAccount = value; }
        }

        //Venue GL Supplier Code
        private string mPastelGLSupplierCode;

        /// <summary>
        /// The public name drops the GL part of its backing field mPastelGLSupplierCode; reads trim
        /// and writes do not.
        /// </summary>
        public string PastelSupplierCode
        {
            get { return mPastelGLSupplierCode.Trim(); }
            set { mPastelGLSupplierCode = value; }
        }

        /// <summary>
        /// Backs PastelExpensesCode; trimmed on read only, so it must be assigned before that
        /// property is read.
        /// </summary>
        private string mPastelExpensesCode;

        public string PastelExpensesCode
        {
            get { return mPastelExpensesCode.Trim(); }
            set { mPastelExpensesCode = value; }
        }

        /// <summary>
        /// Backs PastelExpensesDescription, with the same trim-on-read, non-null rule as the other
        /// Pastel strings.
        /// </summary>
        private string mPastelExpensesDescription;

        public string PastelExpensesDescription
        {
            get { return mPastelExpensesDescription.Trim(); }
            set { mPastelExpensesDescription = value; }
        }

        /// <summary>
        /// Backs PastelCOSCode; like the other Pastel strings it is trimmed when read, not when
        /// written.
        /// </summary>
        private string mPastelCOSCode;

        public string PastelCOSCode
        {
            get { return mPastelCOSCode.Trim(); }
            set { mPastelCOSCode = value; }
        }

        //Venue COS Description
        private string mPastelCOSDescription;

        public string PastelCOSDescription
        {
            get { return mPastelCOSDescription.Trim(); }
            set { mPastelCOSDescription = value; }
        }

        //Venue GL Supplier Description
        private string mPastelGLSupplierDescription;

        /// <summary>
        /// Backs onto mPastelGLSupplierDescription under a name without GL, as PastelSupplierCode
        /// does for its code.
        /// </summary>
        public string PastelSupplierDescription
        {
            get { return mPastelGLSupplierDescription.Trim(); }
            set { mPastelGLSupplierDescription = value; }
        }

        //Venue GL Deposit Code
        private string mPastelGLDepositCode;

        /// <summary>
        /// PastelDepositCode and PastelDepositDescription read from the mPastelGLDeposit* fields;
        /// both trim on read and need a non-null value first.
        /// </summary>
        public string PastelDepositCode
        {
            get { return mPastelGLDepositCode.Trim(); }
            set { mPastelGLDepositCode = value; }
        }

        //Venue GL Deposit Description
        private string mPastelGLDepositDescription;

        public string PastelDepositDescription
        {
            get { return mPastelGLDepositDescription.Trim(); }
            set { mPastelGLDepositDescription = value; }
        }

        //Venue Pastel Item ID
        private int mPastelSupplierItemID;

        /// <summary>
        /// The Pastel item, tax, cash-sale and category IDs are passed through unchanged and start
        /// at 0; unlike the rate-name getters, these accessors give 0 no special meaning.
        /// </summary>
        public int PastelSupplierItemID
        {
            get { return mPastelSupplierItemID; }
            set { mPastelSupplierItemID = value; }
        }

        //Venue Pastel Zero Tax Item ID
        private int mPastelZeroTaxItemID;

        public int PastelZeroTaxItemID
        {
            get { return mPastelZeroTaxItemID; }
            set { mPastelZeroTaxItemID = value; }
        }

        //Venue Pastel AccommodationTax Item ID
        private int mPastelAccommodationTaxItemID;

        public int PastelAccommodationTaxItemID
        {
            get { return mPastelAccommodationTaxItemID; }
            set { mPastelAccommodationTaxItemID = value; }
        }

        //Venue Pastel Supplier Tax ID
        private int mPastelSupplierTaxID;

        public int PastelSupplierTaxID
        {
            get { return mPastelSupplierTaxID; }
            set { mPastelSupplierTaxID = value; }
        }

        //Venue Pastel Cash Sale ID
        private int mPastelCashSaleID;

        public int PastelCashSaleID
        {
            get { return mPastelCashSaleID; }
            set { mPastelCashSaleID = value; }
        }

        //Venue Pastel Category ID
        private int mPastelCustomerCatCash;

        public int PastelCustomerCatCash
        {
            get { return mPastelCustomerCatCash; }
            set { mPastelCustomerCatCash = value; }
        }

        //Venue Exclude Payments 
        private bool mPastelExcludePayments;

        /// <summary>
        /// A plain flag, separate from every Pastel code and ID in this block.
        /// </summary>
        public bool PastelExcludePayments
        {
            get { return mPastelExcludePayments; }
            set { mPastelExcludePayments = value; }
        }

        //Venue Pastel Category Guest ID
        private int mPastelCustomerCatGuest;

        public int PastelCustomerCatGuest
        {
            get { return mPastelCustomerCatGuest; }
            set { mPastelCustomerCatGuest = value; }
        }

        //Venue Pastel Category Company ID
        private int mPastelCustomerCatCompany;

        public int PastelCustomerCatCompany
        {
            get { return mPastelCustomerCatCompany; }
            set { mPastelCustomerCatCompany = value; }
        }

        //Venue Pastel Guest Control ID
        private int mPastelGuestControlID;

        public int PastelGuestControlID
        {
            get { return mPastelGuestControlID; }
            set { mPastelGuestControlID = value; }
        }

        //Venue Pastel creates Item ID on the fly
        private int mPastelCreateItemID;

        /// <summary>
        /// Held as an int rather than a bool, so more than two values can be stored; it starts at
        /// 0.
        /// </summary>
        public int PastelCreateItemID
        {
            get { return mPastelCreateItemID; }
            set { mPastelCreateItemID = value; }
        }

        /// <summary>
        /// Backs PastelCompanyID, a pass-through int that starts at 0.
        /// </summary>
        private int mPastelCompanyID;

        public int PastelCompanyID
        {
            get { return mPastelCompanyID; }
            set { mPastelCompanyID = value; }
        }

        //Venue Logo Image ID
        private int mLogoImageID;

        /// <summary>
        /// Each image slot holds one int ID that reads 0 until assigned; the slots are independent,
        /// so the same ID may be stored in more than one of them.
        /// </summary>
        public int LogoImageID
        {
            get { return mLogoImageID; }
            set { mLogoImageID = value; }
        }

        //Venue Brotchure Image ID
        private int mBrochureImageID;

        public int BrochureImageID
        {
            get { return mBrochureImageID; }
            set { mBrochureImageID = value; }
        }

        //Venue Watermark Image ID
        private int mWatermarkImageID;

        public int WatermarkImageID
        {
            get { return mWatermarkImageID; }
            set { mWatermarkImageID = value; }
        }

        //Venue Map Image ID
        private int mMapImageID;

        public int MapImageID
        {
            get { return mMapImageID; }
            set { mMapImageID = value; }
        }

        //Venue Main Image ID
        private int mMainImageID;

        public int MainImageID
        {
            get { return mMainImageID; }
            set { mMainImageID = value; }
        }

        //Venue Small Iamge ID
        private int mSmallImageID;

        public int SmallImageID
        {
            get { return mSmallImageID; }
            set { mSmallImageID = value; }
        }

        //Venue Rooms Image ID
        private int mRoomsImageID;

        public int RoomsImageID
        {
            get { return mRoomsImageID; }
            set { mRoomsImageID = value; }
        }

        //Venue Facilities Image ID
        private int mFacilitiesImageID;

        public int FacilitiesImageID
        {
            get { return mFacilitiesImageID; }
            set { mFacilitiesImageID = value; }
        }

        //Visual Sevrer Number
        private int mServerNo;

        /// <summary>
        /// Stored as given with no range check; it reads 0 until assigned.
        /// </summary>
        public int ServerNo
        {
            get { return mServerNo; }
            set { mServerNo = value; }
        }

        //Expire Value
        private string mExpiryValue;

        /// <summary>
        /// The public name ExpireValue reads the field mExpiryValue; the getter trims and the
        /// setter does not, so the field must be assigned a non-null string before the first read.
        /// </summary>
        public string ExpireValue
        {
            get { return mExpiryValue.Trim(); }
            set { mExpiryValue = value; }
        }

        //Venue Name
        private string mName;

        /// <summary>
        /// The venue name is returned untrimmed and is null until set.
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        //Venue Comm On Accom Only
        private bool mCommOnAccomOnly;

        /// <summary>
        /// CommOnAccomOnly and CommAutomate are independent; either can be true while the other is
        /// false.
        /// </summary>
        public bool CommOnAccomOnly
        {
            get { return mCommOnAccomOnly; }
            set { mCommOnAccomOnly = value; }
        }

        //Venue Invoice Commission
        private bool mCommAutomate;

        public bool CommAutomate
        {
            get { return mCommAutomate; }
            set { mCommAutomate = value; }
        }

        //Venue Year End
        private int mYearEnd;

        /// <summary>
        /// Stored as a bare int with no bounds check.
        /// </summary>
        public int YearEnd
        {
            get { return mYearEnd; }
            set { mYearEnd = value; }
        }

        //Pastel Category
        private int mPastelCategory;

        /// <summary>
        /// PastelCategory and AccountingSystem are pass-through ints that start at 0; these
        /// accessors attach no meaning to particular numbers.
        /// </summary>
        public int PastelCategory
        {
            get { return mPastelCategory; }
            set { mPastelCategory = value; }
        }

        //Accounting System
        private int mAccountingSystem;

        public int AccountingSystem
        {
            get { return mAccountingSystem; }
            set { mAccountingSystem = value; }
        }

        //Tax Code 
        private int mPrimaryTaxCode;

        /// <summary>
        /// PrimaryTaxCode, ZeroRatedTaxCode, StandardAccommodationTaxCode, BadDebtTaxCode and
        /// LongStayTaxCode are independent ints; two of them may hold the same code, and none is
        /// checked here.
        /// </summary>
        public int PrimaryTaxCode
        {
            get { return mPrimaryTaxCode; }
            set { mPrimaryTaxCode = value; }
        }

        //Tax Code 
        private int mZeroRatedTaxCode;

        public int ZeroRatedTaxCode
        {
            get { return mZeroRatedTaxCode; }
            set { mZeroRatedTaxCode = value; }
        }

        /// <summary>
        /// Backs StandardAccommodationTaxCode, a pass-through int that starts at 0.
        /// </summary>
        private int mStandardAccommodationTaxCode;

        public int StandardAccommodationTaxCode
        {
            get { return mStandardAccommodationTaxCode; }
            set { mStandardAccommodationTaxCode = value; }
        }

        //Tax Code
        private int mBadDebtTaxCode;

        public int BadDebtTaxCode
        {
            get { return mBadDebtTaxCode; }
            set { mBadDebtTaxCode = value; }
        }

        //Tax Code
        private int mLongStayTaxCode;

        public int LongStayTaxCode
        {
            get { return mLongStayTaxCode; }
            set { mLongStayTaxCode = value; }
        }

        //GDC character
        private string mGDCCharacter;

        /// <summary>
        /// Held as a string rather than a char, so the stored value is not limited to one character
        /// and may be null.
        /// </summary>
        public string GDCCharacter
        {
            get { return mGDCCharacter; }
            set { mGDCCharacter = value; }
        }

        //CRS Timer Speed
        private int mCRSTimerSpeed;

        /// <summary>
        /// Stored as given with no lower bound, so 0 (the starting value) and negative numbers are
        /// accepted.
        /// </summary>
        public int CRSTimerSpeed
        {
            get { return mCRSTimerSpeed; }
            set { mCRSTimerSpeed = value; }
        }

        //Is system active
        private bool mCRSActive;

        /// <summary>
        /// Stored apart from CRSAddress: that getter still returns an address, stored or default,
        /// while this flag is false.
        /// </summary>
        public bool CRSActive
        {
            get { return mCRSActive; }
            set { mCRSActive = value; }
        }

        //Venue Skin Type
        private Enums.SkinTypes mSkinType;

        /// <summary>
        /// Reads as the enum's zero value until a skin type is assigned.
        /// </summary>
        public Enums.SkinTypes SkinType
        {
            get { return mSkinType; }
            set { mSkinType = value; }
        }

        //Venue Lines To Skip
        private int mLinesToSkip;

        /// <summary>
        /// Stored as given; 0 and negative numbers are not rejected.
        /// </summary>
        public int LinesToSkip
        {
            get { return mLinesToSkip; }
            set { mLinesToSkip = value; }
        }

        //Venue Alloc Days
        private int mAllocDays;

        /// <summary>
        /// The public name AllocationDays reads and writes mAllocDays, with no bounds check.
        /// </summary>
        public int AllocationDays
        {
            get { return mAllocDays; }
            set { mAllocDays = value; }
        }

        //Venue Force Deposit
        private bool mForceDeposit;

        /// <summary>
        /// ForceDeposit and ForceDepositPayment are separate flags; setting one leaves the other
        /// unchanged.
        /// </summary>
        public bool ForceDeposit
        {
            get { return mForceDeposit; }
            set { mForceDeposit = value; }
        }

        //Venue Force Depo Payment
        private bool mForceDepositPayment;

        public bool ForceDepositPayment
        {
            get { return mForceDepositPayment; }
            set { mForceDepositPayment = value; }
        }

        //Venue Automate Transaction
        private bool mAutomateTransactions;

        /// <summary>
        /// Together with mAutomateTransactions this is the private state behind AutomateTrans;
        /// neither flag has its own property, so callers read and write both only through that
        /// enum.
        /// </summary>
        private bool mAutomateTransactionsAtDayEnd;

        /// <summary>
        /// Maps the two private flags to one enum value: Always, DayEnd or None.
        /// </summary>
        public Enums.AutomateTransConsts AutomateTrans
        {
            get
            {
                // Always is tested first, so if both fields were true the result is Always; in
                // order, (true, true) reads Always, (true, false) reads Always, (false, true)
                // reads DayEnd and (false, false) reads None.
                if (mAutomateTransactions)
                {
                    return Enums.AutomateTransConsts.Always;
                }
                else if (mAutomateTransactionsAtDayEnd)
                {
                    return Enums.AutomateTransConsts.DayEnd;
                }
                return Enums.AutomateTransConsts.None;
            }
            set
            {
                // Both flags are cleared first so at most one is true afterwards; without this,
                // switching from Always to DayEnd would leave mAutomateTransactions set and the
                // getter would go on returning Always.
                mAutomateTransactions = mAutomateTransactionsAtDayEnd = false;
                // None, or any value not matched by a case, leaves both flags false, which the
                // getter then reports as None.
                switch (value)
                {
                    case Enums.AutomateTransConsts.Always:
                        mAutomateTransactions = true;
                        break;
                    case Enums.AutomateTransConsts.DayEnd:
                        mAutomateTransactionsAtDayEnd = true;
                        break;
                }
            }
        }


        //Venue Currency Symbol
        private string mCurrencySymbol;

        /// <summary>
        /// Returns the trimmed symbol, upper-casing a lone e or E; reading has a side effect, since
        /// the field itself is rewritten in that case.
        /// </summary>
        public string CurrencySymbol
        {
            get
            {
                // The test upper-cases and trims, so a stored "e" matches; the field becomes "E "
                // and the final Trim returns "E", while any other symbol such as "R" comes back as
                // stored. The field must be non-null here, since ToUpper is called on it.
                if (mCurrencySymbol.ToUpper().Trim() == "E")
                {
                    mCurrencySymbol = "E ";
                }
                return mCurrencySymbol.Trim();
            }
            // Trim is called on the incoming value, so assigning null throws
            // NullReferenceException instead of storing null.
            set { mCurrencySymbol = value.Trim(); }
        }

        //Venue does SMS Webservice exist
        private bool mAllowSMSWebservice;

        /// <summary>
        /// A plain flag, not linked to any other setting in this class.
        /// </summary>
        public bool AllowSMSWebservice
        {
            get { return mAllowSMSWebservice; }
            set { mAllowSMSWebservice = value; }
        }

        //Venue Child 1 Text
        private string mChild1Text;

        /// <summary>
        /// The child, reservation, contact, policy, message, header and calendar texts from here on
        /// trim on write and again on read; a value set through the property is already trimmed,
        /// and assigning null or reading before any assignment throws because Trim is called on
        /// null.
        /// </summary>
        public string Child1Text
        {
            get { return mChild1Text.Trim(); }
            set { mChild1Text = value.Trim(); }
        }

        //Venue Child 2 Text
        private string mChild2Text;

        public string Child2Text
        {
            get { return mChild2Text.Trim(); }
            set { mChild2Text = value.Trim(); }
        }

        //Venue Child 3 Text
        private string mChild3Text;

        public string Child3Text
        {
            get { return mChild3Text.Trim(); }
            set { mChild3Text = value.Trim(); }
        }

        //Venue ReseText1
        private string mReservationText1;

        /// <summary>
        /// ReservationText1 to 4 follow the same trim-on-write and trim-on-read rule, so " Ref " is
        /// stored and returned as "Ref".
        /// </summary>
        public string ReservationText1
        {
            get { return mReservationText1.Trim(); }
            set { mReservationText1 = value.Trim(); }
        }

        //Venue Reserve Text2
        private string mReservationText2;

        public string ReservationText2
        {
            get { return mReservationText2.Trim(); }
            set { mReservationText2 = value.Trim(); }
        }

        //Venue Reserve Text3
        private string mReservationText3;

        public string ReservationText3
        {
            get { return mReservationText3.Trim(); }
            set { mReservationText3 = value.Trim(); }
        }

        //Venue Reserve Text 4
        private string mReservationText4;

        public string ReservationText4
        {
            get { return mReservationText4.Trim(); }
            set { mReservationText4 = value.Trim(); }
        }

        //Venue Contact Text 1
        private string mContactText1;

        /// <summary>
        /// ContactText1 and ContactText2 are trimmed both ways; an all-space value is stored as an
        /// empty string.
        /// </summary>
        public string ContactText1
        {
            get { return mContactText1.Trim(); }
            set { mContactText1 = value.Trim(); }
        }

        //Venue Contact Text 2
        private string mContactText2;

        public string ContactText2
        {
            get { return mContactText2.Trim(); }
            set { mContactText2 = value.Trim(); }
        }

        //Venue Cancellation Policy
        private string mCancellationPolicy;

        /// <summary>
        /// The accommodation and conference cancellation policies are stored apart; writing one
        /// leaves the other as it was.
        /// </summary>
        public string CancellationPolicy
        {
            get { return mCancellationPolicy.Trim(); }
            set { mCancellationPolicy = value.Trim(); }
        }

        //Venue Cancellation Policy Conference
        private string mCancellationPolicyConference;

        public string CancellationPolicyConference
        {
            get { return mCancellationPolicyConference.Trim(); }
            set { mCancellationPolicyConference = value.Trim(); }
        }

        //Venue Invoice Message
        private string mInvoiceMessage;

        /// <summary>
        /// There is one message string per document kind (invoice, pro forma, deposit, waitlist,
        /// quotation), each trimmed both ways and needing a non-null value.
        /// </summary>
        public string InvoiceMessage
        {
            get { return mInvoiceMessage.Trim(); }
            set { mInvoiceMessage = value.Trim(); }
        }

        //Venue Pro Foma Message
        private string mProFormaMessage;

        public string ProFormaMessage
        {
            get { return mProFormaMessage.Trim(); }
            set { mProFormaMessage = value.Trim(); }
        }

        //Venue Deposit Message
        private string mDepositMessage;

        public string DepositMessage
        {
            get { return mDepositMessage.Trim(); }
            set { mDepositMessage = value.Trim(); }
        }

        //Venue Waitlist Message
        private string mWaitlistMessage;

        public string WaitlistMessage
        {
            get { return mWaitlistMessage.Trim(); }
            set { mWaitlistMessage = value.Trim(); }
        }

        //Venue Quotation Message
        private string mQuotationMessage;

        public string QuotationMessage
        {
            get { return mQuotationMessage.Trim(); }
            set { mQuotationMessage = value.Trim(); }
        }

        //Venue Invoice Header
        private string mInvoiceHeader;

        /// <summary>
        /// The header strings follow the same five document kinds as the messages above, with the
        /// same trimming rule.
        /// </summary>
        public string InvoiceHeader
        {
            get { return mInvoiceHeader.Trim(); }
            set { mInvoiceHeader = value.Trim(); }
        }

        //Venue Pro Foma Header
        private string mProFormaHeader;

        public string ProFormaHeader
        {
            get { return mProFormaHeader.Trim(); }
            set { mProFormaHeader = value.Trim(); }
        }

        //Venue Deposit Header
        private string mDepositHeader;

        public string DepositHeader
        {
            get { return mDepositHeader.Trim(); }
            set { mDepositHeader = value.Trim(); }
        }

        //Venue Waitlist Header
        private string mWaitlistHeader;

        public string WaitlistHeader
        {
            get { return mWaitlistHeader.Trim(); }
            set { mWaitlistHeader = value.Trim(); }
        }

        //Venue Quotation Header
        private string mQuotationHeader;

        public string QuotationHeader
        {
            get { return mQuotationHeader.Trim(); }
            set { mQuotationHeader = value.Trim(); }
        }

        //Venue Calendar Display
        private string mCalendarDisplay;

        /// <summary>
        /// Trimmed both ways like the texts above; nothing here checks its content against a fixed
        /// set of values.
        /// </summary>
        public string CalendarDisplay
        {
            get { return mCalendarDisplay.Trim(); }
            set { mCalendarDisplay = value.Trim(); }
        }

        //Venue Invoice Banking
        private bool mInvoiceBanking;

        /// <summary>
        /// There is one banking flag per document kind, each independent and starting false.
        /// </summary>
        public bool InvoiceBanking
        {
            get { return mInvoiceBanking; }
            set { mInvoiceBanking = value; }
        }

        //Venue Pro Foma Banking
        private bool mProFormaBanking;

        public bool ProFormaBanking
        {
            get { return mProFormaBanking; }
            set { mProFormaBanking = value; }
        }

        //Venue Deposit Banking
        private bool mDepositBanking;

        public bool DepositBanking
        {
            get { return mDepositBanking; }
            set { mDepositBanking = value; }
        }

        //Venue Waitlist Banking
        private bool mWaitlistBanking;

        public bool WaitlistBanking
        {
            get { return mWaitlistBanking; }
            set { mWaitlistBanking = value; }
        }

        //Venue Quotation Banking
        private bool mQuotationBanking;

        public bool QuotationBanking
        {
            get { return mQuotationBanking; }
            set { mQuotationBanking = value; }
        }

        //Venue Invoice Cel Ref
        private bool mInvoiceCancel;

        /// <summary>
        /// There is one flag per document kind for the same cancellation setting, each stored on
        /// its own.
        /// </summary>
        public bool InvoiceCancel
        {
            get { return mInvoiceCancel; }
            set { mInvoiceCancel = value; }
        }

        //Venue Pro Forma Cel Ref
        private bool mProFormaCancel;

        public bool ProFormaCancel
        {
            get { return mProFormaCancel; }
            set { mProFormaCancel = value; }
        }

        //Venue Deposit Cel Ref
        private bool mDepositCancel;

        public bool DepositCancel
        {
            get { return mDepositCancel; }
            set { mDepositCancel = value; }
        }

        //Venue Waitlist Cel Ref
        private bool mWaitlistCancel;

        public bool WaitlistCancel
        {
            get { return mWaitlistCancel; }
            set { mWaitlistCancel = value; }
        }

        //Venue Quotation Cel Ref
        private bool mQuotationCancel;

        public bool QuotationCancel
        {
            get { return mQuotationCancel; }
            set { mQuotationCancel = value; }
        }

        //Venue Invoice Check Out
        private bool mAllowCheckOutWithoutInvoice;

        /// <summary>
        /// Stored apart from AllowCheckOutWithBalance; either can be true without the other.
        /// </summary>
        public bool AllowCheckOutWithoutInvoice
        {
            get { return mAllowCheckOutWithoutInvoice; }
            set { mAllowCheckOutWithoutInvoice = value; }
        }

        //Venue Invoice Package
        private bool mInvoicePackage;

        /// <summary>
        /// There is one package flag per document kind, independent of the invoice package-grouping
        /// flags near the top.
        /// </summary>
        public bool InvoicePackage
        {
            get { return mInvoicePackage; }
            set { mInvoicePackage = value; }
        }

        //Venue Pro Forma Package
        private bool mProFormaPackage;

        public bool ProFormaPackage
        {
            get { return mProFormaPackage; }
            set { mProFormaPackage = value; }
        }

        //Venue Deposit Package
        private bool mDepositPackage;

        public bool DepositPackage
        {
            get { return mDepositPackage; }
            set { mDepositPackage = value; }
        }

        //Venue Waitlist Package
        private bool mWaitlistPackage;

        public bool WaitlistPackage
        {
            get { return mWaitlistPackage; }
            set { mWaitlistPackage = value; }
        }

        //Venue Quotation Package
        private bool mQuotationPackage;

        public bool QuotationPackage
        {
            get { return mQuotationPackage; }
            set { mQuotationPackage = value; }
        }

        //SA Total Accommodation Percentage
        private float mTomsaPercentage;

        /// <summary>
        /// Held as a float rather than a decimal, so it keeps about seven significant digits and a
        /// value such as 0.1 is stored as a binary approximation; no range check is applied.
        /// </summary>
        public float TomsaPercentage
        {
            get { return mTomsaPercentage; }
            set { mTomsaPercentage = value; }
        }
        
        //SA Total Accommodation Active
        private bool mTomsaDisplay;

        /// <summary>
        /// A display flag kept apart from the percentage, so the percentage is still stored and
        /// returned while this is false.
        /// </summary>
        public bool TomsaDisplay
        {
            get { return mTomsaDisplay; }
            set { mTomsaDisplay = value; }
        }

        //Does the rate include tomsa
        private bool mRateIncludeTomsa;

        /// <summary>
        /// Independent of TomsaDisplay and TomsaPercentage; any combination of the three can be
        /// stored.
        /// </summary>
        public bool RateIncludeTomsa
        {
            get { return mRateIncludeTomsa; }
            set { mRateIncludeTomsa = value; }
        }


    }


}
