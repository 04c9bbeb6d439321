/*
 * Holds per-venue settings as read/write properties: contact details, deposit rules, arrival,
 * departure and meal times, licence and support data, permission flags, service ports, and
 * identifiers and credentials for outside links. Most properties wrap a protected m-prefixed field
 * whose initialiser supplies the default, while a group near the end are auto-properties that
 * start at their type defaults (0, false, null or Guid.Empty). No setter validates its input, and
 * only EmailManager, AdminFirstName and AdminLastName change a value, by trimming it. Because the
 * fields are protected, code elsewhere in the class and in subclasses can write them directly and
 * skip any setter logic. On construction, C# runs the field initialisers first and then the
 * constructor calls InitAll, so anything InitAll assigns replaces these defaults.
 */
using System;
using System.Linq;
using LanteLio;
using Newtonsoft.Json;
using System.Linq.Expressions;

namespace BelraBex
{
    public partial class SdlVenueInfo
    {
        #region Variables

        /// <summary>
        /// Starts as an empty string rather than null, so readers can call string methods on it
        /// right away. The setter passes a null straight through, though, so that guarantee lasts
        /// only until someone assigns null.
        /// </summary>
        protected string mExportPath = ""; // to specify path on Export screen (for external stats)
        public string ExportPath { get { return mExportPath; } set { mExportPath = value; } }

        // accom round
        protected bool mRoundAccAmnts;
        /// <summary>
        /// Defaults to false. The property only carries the choice and performs no rounding itself.
        /// </summary>
        public bool RoundAccommAmounts { get { return mRoundAccAmnts; } set { mRoundAccAmnts = value; } }

        /// <summary>
        /// Unlike most flags here, this one defaults to true, so the standard header is on until it
        /// is switched off.
        /// </summary>
        protected bool mPrintStdHeader = true;
        public bool PrintStdHeader { get { return mPrintStdHeader; } set { mPrintStdHeader = value; } }

        protected string mCompanyRegNo = "";
        public string CompanyRegNumber { get { return mCompanyRegNo; } set { mCompanyRegNo = value; } }  // This should come from Pastel Company Name

        protected string mVATRegNo = "";
        public string VATRegNo { get { return mVATRegNo; } set { mVATRegNo = value; } } // This should come from Pastel Company name

        protected string mTelBusiness = "";
        public string TelBusiness { get { return mTelBusiness; } set { mTelBusiness = value; } } // Pastel Compnay

        protected string mTelAfterHours = "";
        public string TelAfterHours { get { return mTelAfterHours; } set { mTelAfterHours = value; } } // Pastel Compnay

        protected string mTelFax = "";
        public string TelFax { get { return mTelFax; } set { mTelFax = value; } } // Pastel Compnay

        protected string mEmailManager = "";
        /// <summary>
        /// Trims on both set and get. Setting "  x@y  " stores "x@y", and the getter trim still
        /// covers a value written straight into the protected field. Assigning null throws a
        /// NullReferenceException from value.Trim() instead of storing null.
        /// </summary>
        public string EmailManager { get { return mEmailManager.Trim(); } set { mEmailManager = value.Trim(); } }    // Pastel Manager Name

        protected string mAdminFirstName = "";
        /// <summary>
        /// Same trim-on-get-and-set pattern as EmailManager, with the same exception when null is
        /// assigned.
        /// </summary>
        public string AdminFirstName { get { return mAdminFirstName.Trim(); } set { mAdminFirstName = value.Trim(); } }  // Pastel Key Contact

        protected string mAdminLastName = "";
        /// <summary>
        /// Trimmed like AdminFirstName. Each name part is trimmed separately, so joining them needs
        /// its own separator.
        /// </summary>
        public string AdminLastName { get { return mAdminLastName.Trim(); } set { mAdminLastName = value.Trim(); } }  // Pastel Key Contact

        protected string mWebSite = "";
        public string WebSite { get { return mWebSite; } set { mWebSite = value; } }   // Pastel URL

        // from top 2 of sdl form
        protected float mDepositPercentage;
        /// <summary>
        /// A float defaulting to 0, so fractional percentages such as 12.5 are kept. Nothing clamps
        /// the value to 0–100, and a negative or oversized value is stored as given.
        /// </summary>
        public float DepositPercentage { get { return mDepositPercentage; } set { mDepositPercentage = value; } }

        protected int mDepositDateType;
        /// <summary>
        /// Plain int with no range check. A value outside the codes in the trailing comment is
        /// stored unchanged, so any switch on it needs a default branch.
        /// </summary>
        public int DepositDateType { get { return mDepositDateType; } set { mDepositDateType = value; } }  // dept_date 0-allow, 1-disallow, 2-alert
        
        // Commission less deposit
        protected bool mDepositLessComm;
        public bool DepositLessComm { get { return mDepositLessComm; } set { mDepositLessComm = value; } }  // depo_minus_comm
        
        /// <summary>
        /// Signed int whose default is negative (-30). Negative values are therefore normal here
        /// and must not be treated as invalid. ConfDepositDue has the same default but is a
        /// separate field.
        /// </summary>
        protected int mDepositDue = -30;                                    // nothing on tabs
        public int DepositDue { get { return mDepositDue; } set { mDepositDue = value; } }                  // dept_dueby

        // conferences
        protected float mConfDepositPercentage = 15f;
        /// <summary>
        /// Defaults to 15 while DepositPercentage defaults to 0, so conference and ordinary
        /// deposits differ until configured.
        /// </summary>
        public float ConfDepositPercentage { get { return mConfDepositPercentage; } set { mConfDepositPercentage = value; } }
        protected int mConfDepositDue = -30;
        /// <summary>
        /// Independent of DepositDue. Changing one never updates the other, even though both start
        /// at -30.
        /// </summary>
        public int ConfDepositDue { get { return mConfDepositDue; } set { mConfDepositDue = value; } }   // cdept_dueby
        
        // cms times
        protected string mCMSTimeArrive = "07:00";
        /// <summary>
        /// Held as an "HH:mm" string without seconds, whereas the meal times below use "HH:mm:ss".
        /// Anything parsing these settings meets both shapes.
        /// </summary>
        public string CMSTimeArrive { get { return mCMSTimeArrive; } set { mCMSTimeArrive = value; } }

        protected string mCMSTimeDepart = "20:00";
        public string CMSTimeDepart { get { return mCMSTimeDepart; } set { mCMSTimeDepart = value; } }

        // from CRS banner default arr and dept
        protected string mTimeArrive = "12:00";		// Settings on tabs Reservations 
        /// <summary>
        /// Pairs with TimeDepart further down, which defaults to "10:30". The two are stored and
        /// set separately, and nothing checks that they are consistent.
        /// </summary>
        public string TimeArrive { get { return mTimeArrive; } set { mTimeArrive = value; } }

        // Fixed booking meal end/start times
        protected string mBreakfastEndTime = "10:00:00";
        /// <summary>
        /// The property name BreakFastEnd differs in casing and suffix from its field
        /// mBreakfastEndTime. Searching by one will not find the other.
        /// </summary>
        public string BreakFastEnd { get { return mBreakfastEndTime; } set { mBreakfastEndTime = value; } }

        protected string mLunchEndTime = "17:59:59";
        /// <summary>
        /// Ends at 17:59:59, one second before DinnerStart at 18:00:00, so the two windows meet
        /// without overlapping. Editing only one of them can open a gap or create an overlap.
        /// </summary>
        public string LunchEnd { get { return mLunchEndTime; } set { mLunchEndTime = value; } }

        protected string mDinnerStartTime = "18:00:00";
        public string DinnerStart { get { return mDinnerStartTime; } set { mDinnerStartTime = value; } }

        protected string mDinnerEndTime = "23:59:59";
        /// <summary>
        /// Set to 23:59:59, the last whole second of the day, so a time-of-day comparison that
        /// includes the end covers everything up to midnight.
        /// </summary>
        public string DinnerEnd { get { return mDinnerEndTime; } set { mDinnerEndTime = value; } }


        protected string mVenueSupport = "00,";
        /// <summary>
        /// Stored and returned as a raw string with no parsing or splitting in this class.
        /// </summary>
        public string VenueSupport { get { return mVenueSupport; } set { mVenueSupport = value; } } // exsup

        protected string mTimeDepart = "10:30";
        /// <summary>
        /// Defaults to "10:30", earlier than TimeArrive's "12:00". That ordering holds for times on
        /// different days, and nothing here compares the two.
        /// </summary>
        public string TimeDepart { get { return mTimeDepart; } set { mTimeDepart = value; } }

        // PST
        protected int mNumberOfSites;		// Number of Sites NOT PST
        /// <summary>
        /// An int defaulting to 0 with no lower bound. A negative count is accepted as given.
        /// </summary>
        public int NumberOfSites { get { return mNumberOfSites; } set { mNumberOfSites = value; } }      // exsitelic

        protected int mNumberOfWorkstations;		// Number of Workstations NOT PST
        /// <summary>
        /// Same unchecked int pattern as NumberOfSites, and independent of it.
        /// </summary>
        public int NumberOfWorkstations { get { return mNumberOfWorkstations; } set { mNumberOfWorkstations = value; } }      // exworklic
        
        protected string mSupportType = "";
        public string SupportType { get { return mSupportType; } set { mSupportType = value; } } // exstype
        
        protected string mVersion = "";
        public string Version { get { return mVersion; } set { mVersion = value; } } // exversion No NOT PST 
        
        protected bool mIsRental;
        public bool IsRental { get { return mIsRental; } set { mIsRental = value; } } // exsrental
        
        protected decimal mAmountAcquired;
        /// <summary>
        /// Uses decimal, so base-10 amounts keep their exact digits. It defaults to 0m.
        /// </summary>
        public decimal AmountAcquired { get { return mAmountAcquired; } set { mAmountAcquired = value; } } // exsamount
        
        protected string mSupportRemarks = "";
        public string SupportRemarks { get { return mSupportRemarks; } set { mSupportRemarks = value; } } // exremarks 
        
        protected bool mPromptReason = true;
        /// <summary>
        /// Defaults to true, as do the transaction-edit, reverse and invoice-cancel flags below. A
        /// fresh instance therefore starts permissive until InitAll or a caller turns them off.
        /// </summary>
        public bool PromptReason { get { return mPromptReason; } set { mPromptReason = value; } } // exswhencha 
        
        ///<summary>
        /// Activates reservation cancellation and makes the reservation receive a special status "Cancelled with payments" and when selected automatically 
        /// switches refund options in Refunds window to PMS if there is a credit balance.
        /// </summary>
        protected bool mCancelReservationWithPayments = true;
        public bool CancelReservationWithPayments { get { return mCancelReservationWithPayments; } set { mCancelReservationWithPayments = value; } }   // exswherecancel 
        
        protected bool mAllowTransEditAny = true;
        public bool AllowTransEditAny { get { return mAllowTransEditAny; } set { mAllowTransEditAny = value; } } // exsanychanges 
        
        protected bool mAllowTransReverseAny = true;
        public bool AllowTransReverseAny { get { return mAllowTransReverseAny; } set { mAllowTransReverseAny = value; } } // exsanyreverse 
        
        protected bool mAllowInvoiceCancel = true;
        public bool AllowInvoiceCancel { get { return mAllowInvoiceCancel; } set { mAllowInvoiceCancel = value; } } // exs_inv_cancel 

        protected bool mUseProductTypeRate = true;
        public bool UseProductTypeRate { get { return mUseProductTypeRate; } set { mUseProductTypeRate = value; } } // exprodtype_rate 
        
        protected bool mPromptCashup;
        public bool PromptCashup { get { return mPromptCashup; } set { mPromptCashup = value; } } // expromptcashup 
        
        protected bool mProtectReports;
        public bool ProtectReports { get { return mProtectReports; } set { mProtectReports = value; } } // ex_protect_reports 
        
        protected bool mForceRateAsk = true;
        /// <summary>
        /// Defaults to true. The property only stores the flag and asks nothing itself.
        /// </summary>
        public bool ForceRateAsk { get { return mForceRateAsk; } set { mForceRateAsk = value; } } // exs_rate_force 
        
        protected string mTentativeText = "Tentative";
        /// <summary>
        /// Default label text that can be replaced through the setter. An empty or null assignment
        /// is kept as is.
        /// </summary>
        public string TentativeText { get { return mTentativeText; } set { mTentativeText = value; } } // exstentive_name 
        
        protected string mResResponsibleText = "Responsible Employee";
        public string ResResponsibleText { get { return mResResponsibleText; } set { mResResponsibleText = value; } } // exresp_name 
        
        protected bool mShowUserTasks;
        public bool ShowUserTasks { get { return mShowUserTasks; } set { mShowUserTasks = value; } } // exshowtasks 
        
        protected bool mResetReserColor = true;
        public bool ResetReserColor { get { return mResetReserColor; } set { mResetReserColor = value; } } // exresetcolor 
        
        // service 
        protected int mSrvPortNo = 1500;
        /// <summary>
        /// Stored as an int, so values outside the 0–65535 TCP port range are accepted here and
        /// only fail when a socket tries to use them.
        /// </summary>
        public int SrvPortNo { get { return mSrvPortNo; } set { mSrvPortNo = value; } } // exsrvport 
        
        // web service
        protected string mWebService = "";
        public string WebService { get { return mWebService; } set { mWebService = value; } } // exwebservice 
        
        protected string mTermsAndConditions = "";
        public string TermsAndConditions { get { return mTermsAndConditions; } set { mTermsAndConditions = value; } } // exterms 
        
        protected int mWebPortNo = 8000;
        /// <summary>
        /// Same unchecked int port pattern as SrvPortNo, with a different default (8000), so the
        /// two ports do not collide out of the box.
        /// </summary>
        public int WebPortNo { get { return mWebPortNo; } set { mWebPortNo = value; } } // exwebport 
        
        protected int mWebCheckIPDelay = 5;
        /// <summary>
        /// Defaults to 5. There is no lower bound, so 0 or a negative delay is stored unchanged.
        /// </summary>
        public int WebCheckIPDelay { get { return mWebCheckIPDelay; } set { mWebCheckIPDelay = value; } } // exipdelay 
        
        protected int mWebPingHostDelay = 1;
        /// <summary>
        /// Defaults to 1 with the same lack of bounds as WebCheckIPDelay.
        /// </summary>
        public int WebPingHostDelay { get { return mWebPingHostDelay; } set { mWebPingHostDelay = value; } } // expingdelay 
        
        protected Guid mWebVenueGUID = Guid.Empty;
        /// <summary>
        /// Guid is a value type, so this property can never be null. It defaults to Guid.Empty, as
        /// does WebHolderGUID below.
        /// </summary>
        public Guid WebVenueGUID { get { return mWebVenueGUID; } set { mWebVenueGUID = value; } } // exvenueid 
        
        protected Guid mWebHolderGUID = Guid.Empty;
        public Guid WebHolderGUID { get { return mWebHolderGUID; } set { mWebHolderGUID = value; } } // exholderid 
        
        // guest survey
        protected int mEstID = -1;
        /// <summary>
        /// Defaults to -1 rather than the int default 0, so code that tests for 0 will not treat an
        /// unset value as unset. eGuestSurvUID and PayNowID share this default.
        /// </summary>
        public int EstID { get { return mEstID; } set { mEstID = value; } } // exsestid 
        
        protected int meGuestSurvUID = -1;
        public int eGuestSurvUID { get { return meGuestSurvUID; } set { meGuestSurvUID = value; } } // exgsuid 
        
        protected string meGuestSurvPDW = "";
        public string eGuestSurvPDW { get { return meGuestSurvPDW; } set { meGuestSurvPDW = value; } } // exgspwd 
        
        protected string mSurveyEmailAddress = "";
        public string SurveyEmailAddress { get { return mSurveyEmailAddress; } set { mSurveyEmailAddress = value; } } // sdextr 

        // Revinate 
        protected string mRevinateUsername = "";
        /// <summary>
        /// Held as a plain string, as are the other user-name and password pairs in this class.
        /// Nothing here transforms the value.
        /// </summary>
        public string RevinateUsername { get { return mRevinateUsername; } set { mRevinateUsername = value; } } // sdextr 
        protected string mRevinatePassword = "";
        public string RevinatePassword { get { return mRevinatePassword; } set { mRevinatePassword = value; } } // sdextr 

        protected bool mSmallRemarksBox;
        public bool SmallRemarksBox { get { return mSmallRemarksBox; } set { mSmallRemarksBox = value; } } // exremarkssmall 

        // Lordalia Automated emails
        protected string mAutomatedEmailMessage = "";
        public string AutomatedEmailMessage { get { return mAutomatedEmailMessage; } set { mAutomatedEmailMessage = value; } } // ExAutomatedEmailSignature 

        protected string mEverlyticAPIKey = "";
        public string EverlyticAPIKey { get { return mEverlyticAPIKey; } set { mEverlyticAPIKey = value; } } // ExSet

        protected string mEverlyticUserName = "";
        public string EverlyticUserName { get { return mEverlyticUserName; } set { mEverlyticUserName = value; } } // ExSet

        protected bool mPostSummary = true;
        /// <summary>
        /// Defaults to true, as does PostSummaryTotals below. The two flags are separate, so
        /// turning one off leaves the other on.
        /// </summary>
        public bool PostSummary { get { return mPostSummary; } set { mPostSummary = value; } } //Assignment, PostSummary - Lordalia Batch processing Post Summary 

        protected bool mPostSummaryTotals = true;
        public bool PostSummaryTotals { get { return mPostSummaryTotals; } set { mPostSummaryTotals = value; } } //Assignment, PostSummaryTotals - Lordalia Batch processing Post Summary no totals

        // Disallow upgrade - protect the purchase of module unless certificated specialist
        protected bool mDisallowUpgrade;
        /// <summary>
        /// Defaults to false. The property only stores the flag.
        /// </summary>
        public bool DisallowUpgrade { get { return mDisallowUpgrade; } set { mDisallowUpgrade = value; } } // exdisupg 

        // PayNow
        protected int mPayNowID = -1;
        public int PayNowID { get { return mPayNowID; } set { mPayNowID = value; } } // expnowid 
        
        // Sage
        protected string mSageUserName = "";
        public string SageUserName { get { return mSageUserName; } set { mSageUserName = value; } } // exsageusrname
        protected string mSagePassword = "";
        public string SagePassword { get { return mSagePassword; } set { mSagePassword = value; } } // exsagepasswrd
        
        // email text from debtors email address in osm section
        protected string mIndemnityText = "";
        public string IndemnityText { get { return mIndemnityText; } set { mIndemnityText = value; } } // excompanyemail
        
        protected bool mActivateForeignCurrency;
        public bool ActivateForeignCurrency { get { return mActivateForeignCurrency; } set { mActivateForeignCurrency = value; } } // exfforcurr 

        // Commission can never be negative, so a separate flag records whether the Fix Commission option is switched on or off.
        protected bool mFixCommission = true;
        /// <summary>
        /// Defaults to true, so the option starts switched on.
        /// </summary>
        public bool FixCommission { get { return mFixCommission; } set { mFixCommission = value; } } // exsfixced
        
        protected string mAlternativeCurrencyName = string.Empty;
        /// <summary>
        /// string.Empty is the same value as "", so this field starts like the ones initialised
        /// with "".
        /// </summary>
        public string AlternativeCurrencyName { get { return mAlternativeCurrencyName; } set { mAlternativeCurrencyName = value; } }

        // sms messages
        protected string mGOAText = string.Empty;
        public string GOAText { get { return mGOAText; } set { mGOAText = value; } }

        protected string mGOSMsgCellNo = string.Empty;
        public string GOSMsgCellNo { get { return mGOSMsgCellNo; } set { mGOSMsgCellNo = value; } }
        
        ///<summary>
        /// eGuest Text used for survey and check-in-app(QRCode)
        /// </summary>
        protected string mLordalia_eGuestText = string.Empty; // Used as prefix
        /// <summary>
        /// The property name puts its parts in a different order from its field
        /// mLordalia_eGuestText. Searching for one name will not find the other.
        /// </summary>
        public string eGuestTextLordalia { get { return mLordalia_eGuestText; } set { mLordalia_eGuestText = value; } }
         
        // Ignore Dates/Names on COCalendar check-in App
        protected bool mIgnoreDatesOnCheckInAppSearch;
        /// <summary>
        /// Defaults to false, which leaves both dates and names in the search until someone enables
        /// the flag.
        /// </summary>
        public bool IgnoreDatesOnCheckInAppSearch { get { return mIgnoreDatesOnCheckInAppSearch; } set { mIgnoreDatesOnCheckInAppSearch = value; } }

        // Pastel links
        protected Guid mPastelDebtorControlGuid = Guid.Empty;
        /// <summary>
        /// All the Guid link fields in this group default to Guid.Empty and accept any Guid without
        /// a lookup.
        /// </summary>
        public Guid PastelDebtorControlGuid { get { return mPastelDebtorControlGuid; } set { mPastelDebtorControlGuid = value; } }

        protected Guid mPastelCashSaleGuid = Guid.Empty;
        public Guid PastelCashSaleGuid { get { return mPastelCashSaleGuid; } set { mPastelCashSaleGuid = value; } }

        protected string mPastelAccommodationTaxItemCode = string.Empty;
        public string PastelAccommodationTaxItemCode { get { return mPastelAccommodationTaxItemCode; } set { mPastelAccommodationTaxItemCode = value; } }

        protected Guid mPastelSupplierItemGuid = Guid.Empty;
        public Guid PastelSupplierItemGuid { get { return mPastelSupplierItemGuid; } set { mPastelSupplierItemGuid = value; } }

        protected Guid mPastelCreateItemGuid = Guid.Empty;
        public Guid PastelCreateItemGuid { get { return mPastelCreateItemGuid; } set { mPastelCreateItemGuid = value; } }

        protected string mBookingComVenueName = string.Empty;
        public string BookingComVenueName { get { return mBookingComVenueName; } set { mBookingComVenueName = value; } }

        protected int mPastelPayoutSuppAccountID;
        /// <summary>
        /// Unlike EstID and PayNowID, this int ID defaults to 0, not -1.
        /// </summary>
        public int PastelPayoutSuppAccountID { get { return mPastelPayoutSuppAccountID; } set { mPastelPayoutSuppAccountID = value; } }

        // PayGateID & Password
        public long PayGateCompanyID { get; set; }
        /// <summary>
        /// An auto-property with no initialiser, so it starts as null rather than "". Callers
        /// should null-check it before using string methods. PayGateCompanyToken behaves the same
        /// way.
        /// </summary>
        public string PayGatePassword { get; set; }
        /// <summary>
        /// An auto-property defaulting to false that sits among the payment settings, though
        /// nothing ties it to them.
        /// </summary>
        public bool SaveCancelAsNoShow { get; set; }
        public string PayGateCompanyToken { get; set; }

        // Zapper columns
        public long ZapperMerchantID { get; set; }
        public long ZapperSiteID { get; set; }
        /// <summary>
        /// Starts as null and is not parsed or checked as an address. ZapperPort beside it defaults
        /// to 0 with no port-range check.
        /// </summary>
        public string ZapperIP { get; set; }
        public int ZapperPort { get; set; }
        /// <summary>
        /// Guid auto-properties start at Guid.Empty, and this one and ZapperKey accept any value.
        /// </summary>
        public Guid ZapperToken { get; set; }
        public Guid ZapperKey { get; set; }
        public int ZapperCurrencyID { get; set; }
        /// <summary>
        /// Defaults to false, like every bool auto-property here, because none of them has an
        /// initialiser.
        /// </summary>
        public bool AutoMoveTempBookings { get; set; }

        protected bool mAllocateSupervisorPaymentsToWaiter;
        /// <summary>
        /// Field-backed again, so code elsewhere in the class or in subclasses can set
        /// mAllocateSupervisorPaymentsToWaiter directly. It defaults to false.
        /// </summary>
        public bool AllocateSupervisorPaymentsToWaiter { get { return mAllocateSupervisorPaymentsToWaiter; } set { mAllocateSupervisorPaymentsToWaiter = value; } }


        #endregion Variables

        #region Init
        /// <summary>
        /// Field initialisers above have already run when this body starts, so InitAll sees the
        /// declared defaults and can overwrite any of them. Removing the call leaves an instance
        /// holding only those defaults and the auto-property type defaults.
        /// </summary>
        public SdlVenueInfo() {
            InitAll();
        }
        #endregion Init
    }
}
