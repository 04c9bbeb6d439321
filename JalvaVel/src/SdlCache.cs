/*
 * Keeps one static cache for the client: the active venue's settings, the signed-in user, the
 * current terminal, and lists of products, rates, taxes, accounts, users and lookups read through
 * DBServer. Constructing an instance only picks how the static fields fill. initAll loads almost
 * everything up front; initStartupCache loads users and the few lists one application needs and
 * leaves the rest to lazy getters. ResetVenue must run before anything reads venue settings.
 * ResetAll and ResetDataTable null out caches so their getters reload on next read, and the static
 * helpers answer lookups, permission checks, tax and price arithmetic, check-out rules and
 * terminal settings from this state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Newtonsoft.Json;
using JalvaVel.PMS2WEB;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;
using static JalvaVel.LordaliaWCF.Filters;
using static JalvaVel.LordaliaWCF.Structs;
using SdImages;
using System.Security.Principal;

namespace JalvaVel
{
    using static SdlDB;

    /// <summary>
    /// Every member is static except the three constructors. Creating an instance is how callers
    /// fill or refill the shared cache, and the object created holds no state of its own.
    /// </summary>
    public class SdlCache
    {
        #region Constants
        public const int DefaultContactID = 1;

        /// <summary>
        /// Security IDs of the setup functions. The number of the GL codes setup follows the
        /// known IDs (the highest is 1000), so it grants nothing that another ID grants.
        /// </summary>
        public enum ActionIDCodes
        {
            GLCodes = 1001
        }
        #endregion
        #region Variables
        /// <summary>
        /// Stays -1 until ResetVenue finds a venue, and ResetAll sets it back to -1. New products,
        /// product types and month-rate rows created here take it as their VenueID, and
        /// IsLockedByCRS uses it in a web reservation number prefix.
        /// </summary>
        static int mActiveVenueID = -1;
        static long mActiveVenuePayGateCompanyID;
        static string mActiveVenueCRSAddress;
        static int mActiveVenueAccountID;
        static string mActiveVenueName;
        static string mActiveVenueChild1Text;
        static string mActiveVenueChild2Text;
        static string mActiveVenueChild3Text;
        static string mActiveVenueContactText1;
        static string mActiveVenueContactText2;
        static string mActiveVenueReservationText1;
        static string mActiveVenueReservationText2;
        static string mActiveVenueReservationText3;
        static string mActiveVenueReservationText4;
        static string mActiveVenueCMSTimeArrive;
        static string mActiveVenueCMSTimeDepart;
        static string mActiveVenueTimeArrive;
        static string mActiveVenueTimeDepart;
        static string mActiveVenueCurrencySymbol;
        static string mActiveVenueAltCurrencyName;
        static string mActiveVenueTentativeText;
        /// <summary>
        /// Public as a field as well as through its read-only property, so it can be changed
        /// directly. ResetVenue overwrites it from the venue record's ActivateForeignCurrency.
        /// </summary>
        public static bool mActiveVenueAltCurrencyActivated;
        static int mActiveVenueDefaultRateNameID;
        static int mActiveVenueDefaultReservationRateNameID;
        static int mActiveVenueDefaultConferenceReservationRateNameID;
        static string mActiveVenueContactDatabaseName;
        static bool mActiveVenuePromptReason;
        static bool mActiveVenueShareContactDatabase;
        static bool mActiveVenueSurveyActive;
        static bool mActiveVenueSurveyManualControl;
        static float mActiveVenueConfDepositPercentage;
        static float mActiveVenueDepositPercentage;
        static int mActiveVenueAccountingSystem;
        static bool mActiveVenueManageByInvoiceControl;
        static bool mActiveVenueBOSinCMS;
        static bool mActiveVenueESDActive;
        static string mActiveVenueVenueType;
        static bool mActiveVenueAllowTransReverseAny;
        static bool mActiveVenueAllowTransEditAny;
        static bool mActiveVenueCommAutomate;
        static bool mActiveVenueActiveOutsInPOS;
        static bool mActiveVenueSingleGroupContact;
        static int mActiveVenuePayNowID;
        static bool mActiveVenueAllowSMSWebservice;
        static bool mActiveVenueAllowGOAWebservice;
        static bool mActiveVenueAllowEGuest;
        /// <summary>
        /// Zero means replication is off (IsSymDSActive). 1 selects the master mask and 2 and 3 the
        /// two slave masks. Any other positive value denies every option in MayExecuteOption, while
        /// IsLockedByReplication then reports nothing locked.
        /// </summary>
        static int mActiveVenueIDPrefix = 0;
        /// <summary>
        /// Bit masks of ReplicateOptions values. An option is allowed when its bit is set in the
        /// mask that mActiveVenueIDPrefix selects.
        /// </summary>
        static int mActiveVenueReplicateOptionsMaster = 0;
        static int mActiveVenueReplicateOptionsSlave1 = 0;
        static int mActiveVenueReplicateOptionsSlave2 = 0;
        static int mActiveVenueDefaultCMSCalenderView;
        static int mActiveVenueForceDayEndDays = 0;
        static int mActiveVenueServerNo;
        static string mActiveVenueCalendarDisplay;
        static string mActiveVenueVATRegNo;
        static bool mActiveVenueAutoCancelReservations;
        static bool mActiveVenueCMSAutomateConfChg;
        static bool mActiveVenueAllocateSupervisorPaymentsToWaiter;
        /// <summary>
        /// Starts at 1, and ResetAll and ResetDataTable put it back to 1. ResetVenue replaces it
        /// with the venue record's InterfaceUserID.
        /// </summary>
        static int mActiveVenueInterfaceUserID = 1;
        /// <summary>
        /// Created up front so it is not null before ResetVenue runs. GetPOSTerminalInfo reads its
        /// IPAddress when deciding ExcludeResSystem, and both resets replace it with a fresh empty
        /// instance.
        /// </summary>
        static POSRemoteRes mActiveVenuePOSRemoteRes = new POSRemoteRes();

        /// <summary>
        /// Filled from DBServer by both loaders. ResetAll sets these to null rather than back to
        /// the empty string they start as, so code running after a reset sees null.
        /// </summary>
        static string mAccountTableName = "";
        static string mContactTableName = "";
        /// <summary>
        /// Backing fields for the Lu* lookup properties. All of them except languages load
        /// themselves on first read.
        /// </summary>
        static SdlLookupList mLookupTitles;
        static SdlLookupList mLookupTitlesActive;
        static SdlLookupList mLookupPOSRevenueIDs;
        static SdlLookupList mLookupCCardTypes;
        static SdlLookupList mLookupRelationshipTypes;
        static SdlLookupList mLookupLanguages;
        static SdlLookupList mLookupBankAccountTypes;
        static SdlLookupList mLookupEthnicities;
        static SdlLookupList mLookupReligions;
        static SdlLookupList mLookupStatus;

        /// <summary>
        /// Cached lists where null means not loaded yet. Most have a property whose getter loads
        /// them on first read. The rest are filled only by initAll, initStartupCache or a setter.
        /// </summary>
        static List<SdlPaymentDevices> mPaymentDevices = null;
        static List<SdlUser> mUsers = null;
        static List<SdhRateName> mRateNames = null;
        static List<AccountsStruct> mAccounts = null;
        static List<SdlMarketCategory> mMarketCategories = null;
        static List<SdlReservationTextThree> mReservationText3s = null;
        static List<SdhProductType> mProductTypes = null;
        static List<SdlReservationType> mResTypes = null;
        static List<SdhProduct> mProducts = null;
        static List<SdlReservationStatus> mReservationStatuses = null;
        static List<SdlContactText1> mContacText1s = null;
        static List<SdlContactText2> mContacText2s = null;
        static List<SdlCountry> mCountries = null;
        static List<SdlReferal> mReferals = null;
        static List<SdlPaymentType> mPayments = null;
        static List<SdlAccountType> mAccountTypes;
        static List<SdlContactType> mContactTypes;
        static List<SdlExpenseType> mExpenseTypes = null;
        static List<LevyInfo> mLevies = null;

        /// <summary>
        /// Only stored here for callers. initAll and ResetAll set it back to false, and otherwise
        /// only the MayCalculateBalance setter changes it.
        /// </summary>
        static bool mMayCalculateBalance = false;

        static List<SdlReservationReason> mReservationReasons = null;
        static List<SdlMealCategory> mMealCategory = null;
        static List<SdhProductStatus> mProductStatuses = null;
        static List<SdhBudget> mBudgets = null;
        static List<SdhCurrency> mCurrencies = null;
        static List<TaxInfo> mTaxes = null;
        static List<AppSecurityInfo> mAppSecurities = null;
        static SdhInvoiceLayout mInvoiceLayout = null;

        /// <summary>
        /// A position in mUsers, not a user ID. ActivateUser sets it. When mUsers is replaced by a
        /// reload, the same index can point at a different user until ActivateUser runs again.
        /// </summary>
        static int mActiveUserRow = 0;
        /// <summary>
        /// Created only by initAll. After ResetAll, or when only the startup constructor ran, it is
        /// null and the ImageList property cannot be read.
        /// </summary>
        static SdlImages mImages = null;
        static List<SubCategory> mSubCategories = null;
        static List<StorageArea> mStorageAreas = null;
        static List<PredefinedTable> mPredefinedTables = null;
        static List<SellingOptions> mSellingOptions = null;
        static List<String> mIssueReasons = null;
        static List<ProductVolume> mProductVolumes = null;
        static List<ProductWeight> mProductWeights = null;
        static List<AutomateEntry> mAutomateCorrespondence = null;
        /// <summary>
        /// Table entries whose column lists TableColumns fills in on demand and then keeps on the
        /// cached entry.
        /// </summary>
        static List<Table> mDatabaseTables = null;
        /// <summary>
        /// A struct, so it always holds a value. The default value has POSTerminalID 0, and that
        /// zero is what tells ActiveTerminal to load.
        /// </summary>
        static POSTerminal mTerminal;
        static int mActiveTerminalDefaultRateID;
        static List<SdlPOSRateRules> mPosRateRules = null;
        static List<SdlModifierRules> mModifierRules = null;

        static string mActiveVenueBreakfastEndTime;
        static string mActiveVenueLunchEndTime;
        static string mActiveVenueDinnerStartTime;
        static string mActiveVenueDinnerEndTime;

        //XERO
        private static string mXeroOrganisation;
        private static DateTime mXeroExpire;
        #endregion

        #region Properties

        /// <summary>
        /// Set by ResetVenue from the venue record's CRSActive; otherwise changed only by callers.
        /// </summary>
        public static bool ActiveVenueCRSActive { get; set; }

        /// <summary>
        /// Returns a copy of the cached terminal struct. Changing a field on the value read does
        /// nothing until it is assigned back through the setter.
        /// </summary>
        public static POSTerminal ActiveTerminal
        {
            get
            {
                // The first read loads through GetPOSTerminalInfo. If that yields an ID of zero or
                // less, as it does for a POS terminal without TERM.config, every later read loads
                // again and looks for the file again.
                if (mTerminal.POSTerminalID <= 0)
                    mTerminal = GetPOSTerminalInfo();
                return mTerminal;
            }

            set { mTerminal = value; }
        }

        public static int ActiveTerminalDefaultRateID
        {
            get { return mActiveTerminalDefaultRateID; }
            set { mActiveTerminalDefaultRateID = value; }
        }

        /// <summary>
        /// The user at mActiveUserRow, or null before users are loaded. It throws if the row lies
        /// past the end of a reloaded, shorter list.
        /// </summary>
        public static SdlUser ActiveUser
        {
            get
            {
                if (mUsers != null)
                    return mUsers[mActiveUserRow];
                else
                    return null;
            }
            // Replaces the list element at the active row and throws when mUsers is null.
            // AddRecentFolio uses it to store the user returned by SaveUser.
            set { mUsers[mActiveUserRow] = value; }
        }

        /// <summary>
        /// -1 when users are not loaded; otherwise the ID of the user at the active row.
        /// </summary>
        public static Int32 ActiveUserID
        {
            get
            {
                if (mUsers != null)
                    return mUsers[mActiveUserRow].UserID;
                else
                    return -1;
            }
            // Changes the UserID of the user object at the active row. It does not switch which
            // user is active; only ActivateUser does that.
            set { mUsers[mActiveUserRow].UserID = value; }
        }

        /// <summary>
        /// The stock reports' name for the product types of sale items (non-accommodation).
        /// </summary>
        public enum ProductTypeType
        {
            eSerItem = ProductTypeTypes.NonAccommodation
        }

        /// <summary>
        /// Pairs an ID with its text. ToString returns the text, so a list control showing these
        /// items without a display member shows mDesc.
        /// </summary>
        public struct ComboStruct
        {
            public int mID;
            public string mDesc;

            public override string ToString()
            {
                return mDesc;
            }
        }

        /// <summary>
        /// True when the amount is zero to two decimal places, truncating toward zero rather than
        /// rounding. 0.009 and -0.004 both count as zero, while 0.01 and -0.01 do not.
        /// </summary>
        public static bool IsZero(decimal pAmount)
        {
            // Example: 0.009 × 100 = 0.9, truncated to 0, divided by 100 gives 0, so it is zero.
            // 0.015 gives 1.5 → 1 → 0.01, which is not zero.
            return ((Math.Truncate(pAmount * 100)) / 100) == 0;
        }

        /// <summary>
        /// This setting and the next three come from the venue record in ResetVenue. Their setters
        /// change only the in-memory value until the next ResetVenue. ResetAll and ResetDataTable
        /// also set this one back to false.
        /// </summary>
        public static bool ActiveVenueAllocateSupervisorPaymentsToWaiter
        {
            get { return mActiveVenueAllocateSupervisorPaymentsToWaiter; }
            set { mActiveVenueAllocateSupervisorPaymentsToWaiter = value; }
        }

        public static bool ActiveVenueCMSAutomateConfChg
        {
            get { return mActiveVenueCMSAutomateConfChg; }
            set { mActiveVenueCMSAutomateConfChg = value; }
        }

        public static bool ActiveVenueAutoCancelReservations
        {
            get { return mActiveVenueAutoCancelReservations; }
            set { mActiveVenueAutoCancelReservations = value; }
        }
        
        public static string ActiveVenueVATRegNo
        {
            get { return mActiveVenueVATRegNo; }
            set { mActiveVenueVATRegNo = value; }
        }

        /// <summary>
        /// Read-only views of fields that ResetVenue copies from the venue record. They keep their
        /// last values when no venue is found.
        /// </summary>
        public static POSRemoteRes ActiveVenuePOSRemoteRes { get { return mActiveVenuePOSRemoteRes; } }
        public static int ActiveVenueInterfaceUserID { get { return mActiveVenueInterfaceUserID; } }
        public static int ActiveVenueID { get { return mActiveVenueID; } }
        public static int ActiveVenueAccountID { get { return mActiveVenueAccountID; } }
        public static string ActiveVenueCRSAddress { get { return mActiveVenueCRSAddress; } }
        public static string ActiveVenueName { get { return mActiveVenueName; }}
        public static string ActiveVenueChild1Text { get { return mActiveVenueChild1Text; } }
        public static long ActiveVenuePayGateCompanyID { get { return mActiveVenuePayGateCompanyID; } }
        public static string ActiveVenueChild2Text { get { return mActiveVenueChild2Text; } }
        public static string ActiveVenueChild3Text { get { return mActiveVenueChild3Text; } }
        public static string ActiveVenueContactText1 { get { return mActiveVenueContactText1; } }
        public static string ActiveVenueContactText2 { get { return mActiveVenueContactText2; } }
        public static string ActiveVenueReservationText1 { get { return mActiveVenueReservationText1; } }
        public static string ActiveVenueReservationText2 { get { return mActiveVenueReservationText2; } }
        public static string ActiveVenueReservationText3 { get { return mActiveVenueReservationText3; } }
        public static string ActiveVenueReservationText4 { get { return mActiveVenueReservationText4; } }
        public static string ActiveVenueCMSTimeArrive { get { return mActiveVenueCMSTimeArrive; } }
        public static string ActiveVenueCMSTimeDepart { get { return mActiveVenueCMSTimeDepart; } }
        public static string ActiveVenueTimeArrive { get { return mActiveVenueTimeArrive; } }
        public static string ActiveVenueTimeDepart { get { return mActiveVenueTimeDepart; } }
        public static string ActiveVenueCurrencySymbol { get { return mActiveVenueCurrencySymbol; } }
        public static string ActiveVenueAltCurrencyName { get { return mActiveVenueAltCurrencyName; } }
        public static string ActiveVenueTentativeText { get { return mActiveVenueTentativeText; } }
        public static bool ActiveVenueAltCurrencyActivated { get { return mActiveVenueAltCurrencyActivated; } }
        public static int ActiveVenueDefaultRateNameID { get { return mActiveVenueDefaultRateNameID; } }
        public static int ActiveVenueDefaultReservationRateNameID { get { return mActiveVenueDefaultReservationRateNameID; } }
        public static int ActiveVenueDefaultConferenceReservationRateNameID { get { return mActiveVenueDefaultConferenceReservationRateNameID; } }
        /// <summary>
        /// Name of the database that GetSharedTableName puts in front of shared contact tables when
        /// ActiveVenueShareContactDatabase is true.
        /// </summary>
        public static string ActiveVenueContactDatabaseName { get { return mActiveVenueContactDatabaseName; } }
        public static bool ActiveVenuePromptReason { get { return mActiveVenuePromptReason; } }
        /// <summary>
        /// Comes from DBServer.ShareContactDataBase rather than from the venue record. It switches
        /// GetSharedTableName between plain and database-qualified names.
        /// </summary>
        public static bool ActiveVenueShareContactDatabase { get { return mActiveVenueShareContactDatabase; } }
        public static bool ActiveVenueSurveyActive { get { return mActiveVenueSurveyActive; } }
        public static bool ActiveVenueSurveyManualControl { get { return mActiveVenueSurveyManualControl; } }
        /// <summary>
        /// GetDepositPerc uses these when the reservation has no other account: the first for
        /// conferences, the second for everything else.
        /// </summary>
        public static float ActiveVenueConfDepositPercentage { get { return mActiveVenueConfDepositPercentage; } }
        public static float ActiveVenueDepositPercentage { get { return mActiveVenueDepositPercentage; } }
        public static int ActiveVenueAccountingSystem { get { return mActiveVenueAccountingSystem; } }
        public static bool ActiveVenueManageByInvoiceControl { get { return mActiveVenueManageByInvoiceControl; } }
        public static bool ActiveVenueBOSinCMS { get { return mActiveVenueBOSinCMS; } }
        public static bool ActiveVenueESDActive { get { return mActiveVenueESDActive; } }
        public static string ActiveVenueVenueType { get { return mActiveVenueVenueType; } }
        public static bool ActiveVenueAllowTransReverseAny { get { return mActiveVenueAllowTransReverseAny; } }
        public static bool ActiveVenueAllowTransEditAny { get { return mActiveVenueAllowTransEditAny; } }
        public static bool ActiveVenueCommAutomate { get { return mActiveVenueCommAutomate; } }
        public static bool ActiveVenueActiveOutsInPOS { get { return mActiveVenueActiveOutsInPOS; } }
        public static bool ActiveVenueSingleGroupContact { get { return mActiveVenueSingleGroupContact; } }
        public static int ActiveVenuePayNowID { get { return mActiveVenuePayNowID; } }
        /// <summary>
        /// From here down to ActiveVenueForceDayEndDays the setters change only the in-memory
        /// value. ResetVenue overwrites each from the venue record, except AllowGOA and
        /// AllowEGuest, which it takes from DBServer.MayExecuteApp.
        /// </summary>
        public static bool ActiveVenueAllowSMSWebservice { get { return mActiveVenueAllowSMSWebservice; } set { mActiveVenueAllowSMSWebservice = value; } }
        public static bool ActiveVenueAllowGOA { get { return mActiveVenueAllowGOAWebservice; } set { mActiveVenueAllowGOAWebservice = value; } }
        public static bool ActiveVenueAllowEGuest { get { return mActiveVenueAllowEGuest; } set { mActiveVenueAllowEGuest = value; } }
        /// <summary>
        /// Changing this at run time at once changes what MayExecuteOption, IsLockedByReplication
        /// and the IsSymDS checks report.
        /// </summary>
        public static int ActiveVenueIDPrefix { get { return mActiveVenueIDPrefix; } set { mActiveVenueIDPrefix = value; } }
        public static int ActiveVenueReplicateOptionsMaster { get { return mActiveVenueReplicateOptionsMaster; } set { mActiveVenueReplicateOptionsMaster = value; } }
        public static int ActiveVenueReplicateOptionsSlave1 { get { return mActiveVenueReplicateOptionsSlave1; } set { mActiveVenueReplicateOptionsSlave1 = value; } }
        public static int ActiveVenueReplicateOptionsSlave2 { get { return mActiveVenueReplicateOptionsSlave2; } set { mActiveVenueReplicateOptionsSlave2 = value; } }
        public static int ActiveVenueDefaultCMSCalenderView { get { return mActiveVenueDefaultCMSCalenderView; } set { mActiveVenueDefaultCMSCalenderView = value; } }
        public static string ActiveVenueCalendarDisplay { get { return mActiveVenueCalendarDisplay; } set { mActiveVenueCalendarDisplay = value; } }
        public static int ActiveVenueForceDayEndDays { get { return mActiveVenueForceDayEndDays; } set { mActiveVenueForceDayEndDays = value; } }
        // Lookup Properties
        public static SdlLookupList LuLookupTitles
        {
            get
            {
                // Loads on first read and then returns the cached list. Assigning null through the
                // setter, or calling ResetAll, makes the next read load again. The other lookup
                // properties below follow the same pattern except languages.
                if (mLookupTitles == null)
                    mLookupTitles = DBServer.GetLookupTitles();
                return mLookupTitles;
            }
            set { mLookupTitles = value; }
        }
        public static SdlLookupList LuLookupTitlesActive
        {
            get
            {
                if (mLookupTitlesActive == null)
                    mLookupTitlesActive = DBServer.GetLookupTitlesActive();
                return mLookupTitlesActive;
            }
            set { mLookupTitlesActive = value; }
        }
        public static SdlLookupList LuLookupPOSRevenueIDs
        {
            get
            {
                if (mLookupPOSRevenueIDs == null)
                    mLookupPOSRevenueIDs = DBServer.GetLookupPOSRevenueIDs();
                return mLookupPOSRevenueIDs;
            }
            set { mLookupPOSRevenueIDs = value; }
        }
        public static SdlLookupList LuLookupCCardTypes
        {
            get
            {
                if (mLookupCCardTypes == null)
                    mLookupCCardTypes = DBServer.GetLookupCCardTypes();
                return mLookupCCardTypes;
            }
            set { mLookupCCardTypes = value; }
        }
        public static SdlLookupList LuLookupRelationshipTypes
        {
            get
            {
                if (mLookupRelationshipTypes == null)
                    mLookupRelationshipTypes = DBServer.GetLookupRelationshipTypes();
                return mLookupRelationshipTypes;
            }
            set { mLookupRelationshipTypes = value; }
        }
        /// <summary>
        /// Unlike the other lookups, this getter never loads. It returns null until initAll or the
        /// setter fills it, and stays null after ResetAll.
        /// </summary>
        public static SdlLookupList LuLookupLanguages
        {
            get
            { 
                return mLookupLanguages;
            }
            set { mLookupLanguages = value; }
        }
        public static SdlLookupList LuLookupBankAccountTypes
        {
            get
            {
                if (mLookupBankAccountTypes == null)
                    mLookupBankAccountTypes = DBServer.GetLookupBankAccountTypes();
                return mLookupBankAccountTypes;
            }
            set { mLookupBankAccountTypes = value; }
        }
        public static SdlLookupList LuLookupEthnicities
        {
            get
            {
                if (mLookupEthnicities == null)
                    mLookupEthnicities = DBServer.GetLookupEthnicities();
                return mLookupEthnicities;
            }
            set { mLookupEthnicities = value; }
        }
        public static SdlLookupList LuLookupReligions
        {
            get
            {
                if (mLookupReligions == null)
                    mLookupReligions = DBServer.GetLookupReligions();
                return mLookupReligions;
            }
            set { mLookupReligions = value; }
        }
        public static SdlLookupList LuLookupStatus
        {
            get
            {
                if (mLookupStatus == null)
                    mLookupStatus = DBServer.GetLookupStatuses();
                return mLookupStatus;
            }
            set { mLookupStatus = value; }
        }
        // End Lookup Properties
        public static List<SdlAccountType> LuAccountTypes
        {
            // A reload through this getter returns every account type. The POSAdmin filter in
            // initAll applies only during that initial load. ResetAll and ResetDataTable both
            // clear it.
            get
            {
                if (mAccountTypes == null)
                    mAccountTypes = DBServer.LoadAllAccountTypes();
                return mAccountTypes;
            }
            set { mAccountTypes = value; }
        }
        public static List<SdlContactType> LuContactTypes
        {
            // ResetAll clears it but ResetDataTable does not.
            get
            {
                if (mContactTypes == null)
                    mContactTypes = DBServer.LoadAllContactTypes();
                return mContactTypes;
            }
            set { mContactTypes = value; }
        }
        public static SdhInvoiceLayout InvoiceLayout
        {
            // Filled only by initAll. ResetAll sets it to null and nothing in this class loads it
            // again.
            get { return mInvoiceLayout; }
            set { mInvoiceLayout = value; }
        }
        public static List<AppSecurityInfo> AppSecurities
        {
            // Filled only by initAll. GetAppSecurityInfo loops over it, so it must be loaded
            // before permission messages are built.
            get { return mAppSecurities; }
            set { mAppSecurities = value; }
        }

        public static ImageList ImageList
        {
            get
            {
                // Reads from mImages, which only initAll creates.
                return mImages.ImageList;
            }
        }

        public static List<TaxInfo> Taxes
        {
            get
            {
                // Lazy like the lookups. GetTaxInfo, GetDefaultTaxID and the CalculateTax
                // overloads read through this getter, so they trigger the load themselves.
                if (mTaxes == null)
                    mTaxes = DBServer.LoadAllTaxes();
                return mTaxes;
            }
            set { mTaxes = value; }
        }

        public static List<SdhCurrency> Currencies
        {
            get
            {
                // Lazy. GetCurrency, GetExchangeRate and the other currency lookups read
                // mCurrencies directly, so they return their not-found value until something reads
                // this property or initAll runs.
                if (mCurrencies == null)
                    mCurrencies = DBServer.LoadAllCurrencies();
                return mCurrencies;
            }
            set { mCurrencies = value; }
        }

        public static List<SdhBudget> Budgets
        {
            get
            {
                if (mBudgets == null)
                    mBudgets = DBServer.LoadAllBudgets();
                return mBudgets;
            }
            set { mBudgets = value; }
        }

        public static List<SdlPaymentDevices> PaymentDevices
        {
            get
            {
                if (mPaymentDevices == null)
                    mPaymentDevices = DBServer.LoadAllPaymentDevices();
                return mPaymentDevices;
            }
            set { mPaymentDevices = value; }
        }

        public static List<SdhProductStatus> ProductStatuses
        {
            get
            {
                // ResetAll clears it but ResetDataTable does not. ActivateStatusOnProduct and
                // GetProductStatus read mProductStatuses directly, so they see null until this
                // getter or initAll loads it.
                if (mProductStatuses == null)
                    mProductStatuses = DBServer.LoadAllProductStatuses();
                return mProductStatuses;
            }
            set { mProductStatuses = value; }
        }

        public static List<SdlReservationReason> ReservationReasons
        {
            get
            {
                if (mReservationReasons == null)
                    mReservationReasons = DBServer.LoadAllReservationReasons();
                return mReservationReasons;
            }
            set { mReservationReasons = value; }
        }

        public static List<SdlMealCategory> MealCategory
        {
            get
            {
                if (mMealCategory == null)
                    mMealCategory = DBServer.LoadAllMealCategory();
                return mMealCategory;
            }
            set { mMealCategory = value; }
        }

        /// <summary>
        /// Stored flag for callers. initAll and ResetAll set it back to false.
        /// </summary>
        public static bool MayCalculateBalance
        {
            get { return mMayCalculateBalance; }
            set { mMayCalculateBalance = value; }
        }

        public static string AccountTableName { get { return mAccountTableName; } set { mAccountTableName = value; } }

        public static string ContactTableName { get { return mContactTableName; } set { mContactTableName = value; } }

        /// <summary>
        /// These meal time strings are touched by neither ResetVenue nor the resets. They hold
        /// whatever callers assign.
        /// </summary>
        public static string ActiveVenueBreakfastEndTime { get { return mActiveVenueBreakfastEndTime; } set { mActiveVenueBreakfastEndTime = value; } }

        public static string ActiveVenueLunchEndTime { get { return mActiveVenueLunchEndTime; } set { mActiveVenueLunchEndTime = value; } }

        public static string ActiveVenueDinnerStartTime { get { return mActiveVenueDinnerStartTime; } set { mActiveVenueDinnerStartTime = value; } }

        public static string ActiveVenueDinnerEndTime { get { return mActiveVenueDinnerEndTime; } set { mActiveVenueDinnerEndTime = value; } }

        /// <summary>
        /// True when the name contains any of the listed table names as a substring.
        /// Schema-qualified or bracketed names therefore match, and so does any longer name that
        /// embeds one of them. A null name throws.
        /// </summary>
        public static bool IsSharedTable(string pTableName)
        {
            if (pTableName.Contains("SdContacts")
                || pTableName.Contains("SdAccounts")
                || pTableName.Contains("SdlTitles")
                || pTableName.Contains("SdlCCardTypes")
                || pTableName.Contains("SdlContactText1s")
                || pTableName.Contains("SdlContactText2s")
                || pTableName.Contains("SdlRelationshipTypes")
                || pTableName.Contains("SdlLanguages")
                || pTableName.Contains("SdlBankAccountTypes")
                || pTableName.Contains("SdlEthnicities")
                || pTableName.Contains("SdlReligions")
                || pTableName.Contains("SlStatus")
                || pTableName.Contains("SlCountries")
                || pTableName.Contains("SdlProfileClasses")
                || pTableName.Contains("SxContactProfileInstance")
                || pTableName.Contains("SdlProfileInstances"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Redirects a shared table to the contact database only when the venue shares it.
        /// Otherwise, or for any other table, the name comes back unchanged.
        /// </summary>
        public static string GetSharedTableName(string pTableName)
        {
            if (IsSharedTable(pTableName) && mActiveVenueShareContactDatabase)
            {
                // Example: with contact database name Contacts, SdContacts becomes
                // [Contacts].[dbo].[SdContacts]. The names are placed inside the brackets exactly
                // as given.
                return "[" + mActiveVenueContactDatabaseName + "]" + ".[dbo]." + "[" + pTableName + "]";
            }
            else
            {
                return pTableName;
            }
        }

        /// <summary>
        /// Returns a SQL WHERE fragment that selects deposit transactions: those that have a
        /// payment type and whose effective date falls on a later calendar day than their creation
        /// date.
        /// </summary>
        public static string GetIsDepositString(string pTablePrefix = "")
        {
            string str = "";
            if (string.IsNullOrEmpty(pTablePrefix))
            {
                // DATEADD(dd, DATEDIFF(dd, 0, x), 0) strips the time of day. A payment created and
                // effective on the same day is therefore not a deposit, even when its effective
                // time is later.
                str = "PaymentTypeID IS NOT NULL AND DATEADD(dd, DATEDIFF(dd, 0, DateEffective), 0)>DATEADD(dd, DATEDIFF(dd, 0, DateCreated), 0)";
            }
            else
            {
                // With a prefix such as T every column is qualified, for example T.PaymentTypeID.
                // This lets the fragment sit in a query where several joined tables share these
                // column names.
                str = "" + pTablePrefix + ".PaymentTypeID IS NOT NULL AND DATEADD(dd, DATEDIFF(dd, 0, "
                    + pTablePrefix + ".DateEffective), 0)>DATEADD(dd, DATEDIFF(dd, 0, " + pTablePrefix + ".DateCreated), 0)";
            }
            return str;
        }

        /// <summary>
        /// No lazy load. It is null until a constructor loads users or a caller assigns it, and
        /// ResetAll clears it.
        /// </summary>
        public static List<SdlUser> Users { get { return mUsers; } set { mUsers = value; } }

        public static List<SdhRateName> RateNames
        {
            get
            {
                // Lazy. GetRateName and the other rate helpers read mRateNames directly and return
                // empty values until this getter or initAll has loaded it.
                if (mRateNames == null)
                    mRateNames = DBServer.LoadAllRateNames();
                return mRateNames;
            }
            set { mRateNames = value; }
        }

        /// <summary>
        /// Refreshes only the status of cached products without reloading the product list. Each
        /// status row updates the first product with the same ID; rows for products that are not
        /// cached are ignored.
        /// </summary>
        public static void UpdateRoomStatuses()
        {
            var _lResult = DBServer.LoadRoomStatuses();
            foreach (var item in _lResult)
            {
                // Reading Products loads the product cache first when it is empty.
                for (int i = 0; i < Products.Count; i++)
                {
                    if (item.ProductID == Products[i].ProductID)
                    {
                        Products[i].ProductStatusID = item.ProductStatusID;
                        break;
                    }
                }
            }
        }

        public static List<AccountsStruct> Accounts
        {
            get
            {
                // Lazy; ReloadAccounts forces a fresh load. GetAccountName,
                // GetAccountDepositPercentage and IsTaxable read mAccounts directly.
                if (mAccounts == null)
                    mAccounts = DBServer.LoadAllAccounts();
                return mAccounts;
            }
            set { mAccounts = value; }
        }
        public static List<SdlMarketCategory> MarketCategories
        {
            get
            {
                if (mMarketCategories == null)
                    mMarketCategories = DBServer.LoadAllMarketCategories();
                return mMarketCategories;
            }
            set { mMarketCategories = value; }
        }
        public static List<SdlReservationTextThree> ReservationText3s
        {
            get
            {
                if (mReservationText3s == null)
                    mReservationText3s = DBServer.LoadAllReservationText3s();
                return mReservationText3s;
            }
            set { mReservationText3s = value; }
        }
        public static List<SdhProductType> ProductTypes
        {
            get
            {
                // Lazy. AddProductType, CreateProductTypeID and GetSpaProductID add to
                // mProductTypes after a new type exists.
                if (mProductTypes == null)
                    mProductTypes = DBServer.LoadAllProductTypes1();
                return mProductTypes;
            }
            set { mProductTypes = value; }
        }
        public static List<SdlReservationType> ResTypes
        {
            get
            {
                if (mResTypes == null)
                    mResTypes = DBServer.LoadAllResTypes();
                return mResTypes;
            }
            set { mResTypes = value; }
        }
        public static List<SdhProduct> Products
        {
            get
            {
                // Lazy. ActivateStatusOnProduct replaces it with a full reload after a status
                // change, and CreateProductID replaces it with a copied list that includes the new
                // product. Many helpers test this property, which fills mProducts, and then loop
                // over mProducts.
                if (mProducts == null)
                    mProducts = DBServer.LoadAllProducts();
                return mProducts;
            }
            set { mProducts = value; }
        }
        public static List<SdlReservationStatus> ReservationStatuses
        {
            get
            {
                if (mReservationStatuses == null)
                    mReservationStatuses = DBServer.LoadAllReservationStatuses();
                return mReservationStatuses;
            }
            set { mReservationStatuses = value; }
        }
        public static List<SdlContactText1> ContactText1s
        {
            get
            {
                if (mContacText1s == null)
                    mContacText1s = DBServer.LoadAllContactText1s();
                return mContacText1s;
            }
            set { mContacText1s = value; }
        }
        public static List<SdlContactText2> ContactText2s
        {
            get
            {
                if (mContacText2s == null)
                    mContacText2s = DBServer.LoadAllContactText2s();
                return mContacText2s;
            }
            set { mContacText2s = value; }
        }
        public static List<SdlCountry> Countries
        {
            // No lazy load. It is filled by the background thread of the startup constructor, or
            // by initAll when countries are requested, and neither reset clears it. CountryGet
            // indexes it, so it must be loaded first.
            get { return mCountries; }
            set { mCountries = value; }
        }
        public static List<SdlReferal> Referals
        {
            get
            {
                if (mReferals == null)
                    mReferals = DBServer.LoadAllReferals1();
                return mReferals;
            }
            set { mReferals = value; }
        }
        public static List<SdlPaymentType> Payments
        {
            get
            {
                // ResetAll clears it but ResetDataTable does not. GetPaymentType and the other
                // payment lookups read mPayments directly.
                if (mPayments == null)
                    mPayments = DBServer.LoadAllPaymentTypes();
                return mPayments;
            }
            set { mPayments = value; }
        }
        public static List<SdlExpenseType> ExpenseTypes
        {
            get
            {
                // GetPOSExpenseTypeID replaces it with a fresh load after creating a new expense
                // type.
                if (mExpenseTypes == null)
                    mExpenseTypes = DBServer.LoadAllExpenseTypes();
                return mExpenseTypes;
            }
            set { mExpenseTypes = value; }
        }
        public static List<LevyInfo> Levies
        {
            get
            {
                if (mLevies == null)
                    mLevies = DBServer.LoadAllLevies();
                return mLevies;
            }
            set { mLevies = value; }
        }
        public static List<SubCategory> SubCategories
        {
            get
            {
                // Lazy. GetSubCategoryName and related lookups loop over mSubCategories directly,
                // so they depend on this getter or initAll having run.
                if (mSubCategories == null)
                    mSubCategories = DBServer.LoadAllSubCategories();
                return mSubCategories;
            }
            set { mSubCategories = value; }
        }
        public static List<PredefinedTable> PredefinedTables
        {
            // No lazy load and cleared by neither reset; filled only by initAll or a caller.
            // StorageAreas below works the same way.
            get { return mPredefinedTables; }
            set { mPredefinedTables = value; }
        }
        public static List<StorageArea> StorageAreas
        {
            get { return mStorageAreas; }
            set { mStorageAreas = value; }
        }
        public static List<SellingOptions> SellingOptions
        {
            get
            {
                if (mSellingOptions == null)
                    mSellingOptions = DBServer.LoadAllSellingOptions();
                return mSellingOptions;
            }
            set { mSellingOptions = value; }
        }
        public static List<string> IssueReasons
        {
            get
            {
                if (mIssueReasons == null)
                    mIssueReasons = DBServer.LoadAllIssueReasons();
                return mIssueReasons;
            }
            set { mIssueReasons = value; }
        }
        public static List<ProductVolume> ProductVolumes
        {
            get
            {
                if (mProductVolumes == null)
                    mProductVolumes = DBServer.LoadAllProductVolumes();
                return mProductVolumes;
            }
            set { mProductVolumes = value; }
        }
        public static List<ProductWeight> ProductWeights
        {
            get
            {
                if (mProductWeights == null)
                    mProductWeights = DBServer.LoadAllProductWeights();
                return mProductWeights;
            }
            set { mProductWeights = value; }
        }
        public static List<AutomateEntry> AutomateCorrespondence
        {
            // Filled only by initAll. AutomateCorrespondenceActive reads entry 0 as the overall
            // switch and the later entries as individual settings.
            get { return mAutomateCorrespondence; }
            set { mAutomateCorrespondence = value; }
        }
        /// <summary>
        /// Filled only by initAll and cleared by ResetAll. IsCategoryAndStorageLinkedToTerminal
        /// returns false while it is null.
        /// </summary>
        public static List<SdhTerminal> Terminals
        {
            get;
            set;
        }

        public static List<Table> DatabaseTables
        {
            // Filled by initAll and by the startup constructor for CSS. TableColumns loops over
            // it.
            get { return mDatabaseTables; }
            set { mDatabaseTables = value; }
        }

        public static List<SdlPOSRateRules> PosRateRules
        {
            // Filled by initAll for the active terminal's number and not reloaded by either reset.
            get { return mPosRateRules; }
            set { mPosRateRules = value; }
        }

        public static List<SdlModifierRules> ModifierRules
        {
            get { return mModifierRules; }
            set { mModifierRules = value; }
        }

        //XERO
        public static string XeroOrganisation { get { return mXeroOrganisation; } set { mXeroOrganisation = value; } }
        public static DateTime XeroExpire { get { return mXeroExpire; } set { mXeroExpire = value; } }
        #endregion

        #region Methods
        /// <summary>
        /// Drops the venue ID, users, security entries, images, invoice layout and most cached
        /// lists, so a later constructor or the lazy getters load fresh data. It leaves as they
        /// were: countries, storage areas, predefined tables, database tables, POS rate and
        /// modifier rules, the terminal, and most venue settings.
        /// </summary>
        public static void ResetAll()
        {
            // Code that reads venue settings after this and before ResetVenue still sees the old
            // values for everything except the ID.
            mActiveVenueID = -1;
            mAccountTableName = null;
            mContactTableName = null;
            // With users gone, ActiveUser returns null and ActiveUserID returns -1 until users are
            // loaded again. mActiveUserRow is kept.
            mUsers = null;
            mRateNames = null;
            mAccounts = null;
            mMarketCategories = null;
            mReservationText3s = null;
            mProductTypes = null;
            mResTypes = null;
            mProducts = null;
            mReservationStatuses = null;
            mContacText1s = null;
            mContacText2s = null;
            mReferals = null;
            mPayments = null;
            mExpenseTypes = null;
            mLevies = null;
            mMayCalculateBalance = false;
            mReservationReasons = null;
            mMealCategory = null;
            mProductStatuses = null;
            mBudgets = null;
            mPaymentDevices = null;
            mCurrencies = null;
            mTaxes = null;
            mAppSecurities = null;
            mInvoiceLayout = null;
            mAccountTypes = null;
            mContactTypes = null;
            mImages = null;
            mSubCategories = null;
            mSellingOptions = null;
            mIssueReasons = null;
            mProductVolumes = null;
            mProductWeights = null;
            mAutomateCorrespondence = null;

            mLookupTitles = null;
            mLookupTitlesActive = null;
            mLookupPOSRevenueIDs = null;
            mLookupCCardTypes = null;
            mLookupRelationshipTypes = null;
            mLookupLanguages = null;
            mLookupBankAccountTypes = null;
            mLookupEthnicities = null;
            mLookupReligions = null;
            mLookupStatus = null;
            Terminals = null;
            mActiveVenueInterfaceUserID = 1;
            mActiveVenuePOSRemoteRes = new POSRemoteRes();
            mActiveVenueAllocateSupervisorPaymentsToWaiter = false;
        }

        /// <summary>
        /// A lighter reset. It clears the business data lists so their getters reload, but keeps
        /// users, payment types, product statuses, contact types, lookups, security entries, images
        /// and the other lists that only ResetAll clears.
        /// </summary>
        public static void ResetDataTable()
        {
            mRateNames = null;
            mAccounts = null;
            mMarketCategories = null;
            mReservationText3s = null;
            mProductTypes = null;
            mResTypes = null;
            mProducts = null;
            mReservationStatuses = null;
            mContacText1s = null;
            mContacText2s = null;
            mReferals = null;
            mExpenseTypes = null;
            mLevies = null;
            mReservationReasons = null;
            mMealCategory = null;
            mBudgets = null;
            mPaymentDevices = null;
            mCurrencies = null;
            mTaxes = null;
            mAccountTypes = null;
            mActiveVenueInterfaceUserID = 1;
            mActiveVenuePOSRemoteRes = new POSRemoteRes();
            mActiveVenueAllocateSupervisorPaymentsToWaiter = false;
        }

        /// <summary>
        /// Startup path: loads only what the given application needs first and leaves everything
        /// else to the lazy getters.
        /// </summary>
        public SdlCache(ShAppTypes pApp)
        {
            initStartupCache(pApp, -1);
        }
        /// <summary>
        /// Full load for the first venue found; countries load only when asked for.
        /// </summary>
        public SdlCache(bool pLoadCountries)
        {
            initAll(pLoadCountries, -1);
        }

        /// <summary>
        /// Full load for a given venue ID. A value below 1 means the first venue.
        /// </summary>
        public SdlCache(bool pLoadCountries, int pVenueID)
        {
            initAll(pLoadCountries, pVenueID);
        }

        /// <summary>
        /// Loads almost every cache eagerly, with the venue first. Each assignment replaces the
        /// field outright, so running it again refreshes every list it touches.
        /// </summary>
        private void initAll(bool pLoadCountries, int pVenueID)
        {
            // Must come first. ActiveTerminal, read at the end for the POS rate rules, builds its
            // terminal from the venue's default rate and remote-reservation settings.
            ResetVenue(pVenueID);
            // Runs the FixRates stored procedure through DBServer before any rate or product data
            // is read.
            DBServer.SetDataSetStoredProcedure1("FixRates");
            mReservationReasons = DBServer.LoadAllReservationReasons();
            mMealCategory = DBServer.LoadAllMealCategory();
            mResTypes = DBServer.LoadAllResTypes();
            mContacText1s = DBServer.LoadAllContactText1s();
            mContacText2s = DBServer.LoadAllContactText2s();
            mMarketCategories = DBServer.LoadAllMarketCategories();
            mReservationText3s = DBServer.LoadAllReservationText3s();
            mCurrencies = DBServer.LoadAllCurrencies();
            mBudgets = DBServer.LoadAllBudgets();
            mPaymentDevices = DBServer.LoadAllPaymentDevices();
            mProductTypes = DBServer.LoadAllProductTypes1();
            mProductStatuses = DBServer.LoadAllProductStatuses();
            mExpenseTypes = DBServer.LoadAllExpenseTypes();
            mReservationStatuses = DBServer.LoadAllReservationStatuses();
            mReferals = DBServer.LoadAllReferals1();
            mLevies = DBServer.LoadAllLevies();
            mTaxes = DBServer.LoadAllTaxes();
            mPayments = DBServer.LoadAllPaymentTypes();
            // Countries load only on request. Otherwise mCountries keeps whatever it held before,
            // which may be null.
            if (pLoadCountries)
            {
                mCountries = DBServer.LoadAllCountries();
            }
            mProducts = DBServer.LoadAllProducts();
            mUsers = DBServer.LoadAllUsers();
            mAccountTypes = DBServer.LoadAllAccountTypes();
            mContactTypes = DBServer.LoadAllContactTypes();
            // For POSAdmin the account types are cut down to IDs 5, 6, 2, 7 and 12, in that order,
            // and the list keeps that order. All other types are dropped from the cache.
            if (SdlDB.CurrentApp == ShAppTypes.POSAdmin)
            {
                List<SdlAccountType> _lTemp = new List<SdlAccountType>();
                // Each ID is added in turn, so a missing ID simply adds nothing and the others
                // keep their relative order.
                _lTemp.AddRange(mAccountTypes.Where(T => T.AccountTypeID == 5).ToList());
                _lTemp.AddRange(mAccountTypes.Where(T => T.AccountTypeID == 6).ToList());
                _lTemp.AddRange(mAccountTypes.Where(T => T.AccountTypeID == 2).ToList());
                _lTemp.AddRange(mAccountTypes.Where(T => T.AccountTypeID == 7).ToList());
                _lTemp.AddRange(mAccountTypes.Where(T => T.AccountTypeID == 12).ToList());
                mAccountTypes = _lTemp;
            }
            mAccountTableName = DBServer.GetAccountTableName();
            mContactTableName = DBServer.GetContactTableName();
            mRateNames = DBServer.LoadAllRateNames();
            mAccounts = DBServer.LoadAllAccounts();
            mMayCalculateBalance = false;
            // Only this path creates the image list, so ImageList works only after initAll has
            // run.
            mImages = new SdlImages();
            mAppSecurities = DBServer.LoadAllAppSecurities();
            mInvoiceLayout = DBServer.LoadInvoiceLayout();
            mSubCategories = DBServer.LoadAllSubCategories();
            mStorageAreas = DBServer.LoadAllStorageAreas();
            mPredefinedTables = DBServer.LoadAllPredefinedTables();
            mSellingOptions = DBServer.LoadAllSellingOptions();
            mIssueReasons = DBServer.LoadAllIssueReasons();
            mProductVolumes = DBServer.LoadAllProductVolumes();
            mProductWeights = DBServer.LoadAllProductWeights();
            mAutomateCorrespondence = DBServer.LoadAutomateEntries();
            mLookupTitles = DBServer.GetLookupTitles();
            mLookupTitlesActive = DBServer.GetLookupTitlesActive();
            mLookupPOSRevenueIDs = DBServer.GetLookupPOSRevenueIDs();
            mLookupCCardTypes = DBServer.GetLookupCCardTypes();
            mLookupRelationshipTypes = DBServer.GetLookupRelationshipTypes();
            mLookupLanguages = DBServer.GetLookupLanguages();
            mLookupBankAccountTypes = DBServer.GetLookupBankAccountTypes();
            mLookupEthnicities = DBServer.GetLookupEthnicities();
            mLookupReligions = DBServer.GetLookupReligions();
            mLookupStatus = DBServer.GetLookupStatuses();
            // Terminals must be loaded before IsCategoryAndStorageLinkedToTerminal can return
            // true.
            Terminals = DBServer.LoadAllTerminals();
            mDatabaseTables = DBServer.LoadAllDatabaseTables();
            // Reading ActiveTerminal here can run GetPOSTerminalInfo. For POS terminals that reads
            // TERM.config, and for every application it checks DBServer.MayExecuteApp.
            mPosRateRules = DBServer.LoadAllPOSRateRules(false, ActiveTerminal.TerminalNo);
            mModifierRules = DBServer.LoadAllModifierRules(false);
        }

        /// <summary>
        /// Quick path. Countries load in parallel while the venue, users and table names load on
        /// this thread, followed only by the lists a CMS or CSS start needs.
        /// </summary>
        private void initStartupCache(ShAppTypes pApp, int pVenueID)
        {
            // The thread is started but never joined. mCountries can therefore still be null, or
            // hold an earlier load, for a short time after the constructor returns, and CountryGet
            // must not run until the thread finishes.
            Thread _thread = new Thread(() => {
                mCountries = DBServer.LoadAllCountries();
            });
            _thread.Start();

            ResetVenue(pVenueID);
            mUsers = DBServer.LoadAllUsers();
            mAccountTableName = DBServer.GetAccountTableName();
            mContactTableName = DBServer.GetContactTableName();
            // CMS needs reservation statuses, product types and products at once. Other
            // applications leave these to the lazy getters.
            if (pApp == ShAppTypes.CMS)
            {
                mReservationStatuses = DBServer.LoadAllReservationStatuses();
                mProductTypes = DBServer.LoadAllProductTypes1();
                mProducts = DBServer.LoadAllProducts();
            }
            else if (pApp == ShAppTypes.CSS)
            {
                // CSS loads payment types and the database table list; the table list has no lazy
                // getter.
                mPayments = DBServer.LoadAllPaymentTypes();
                mDatabaseTables = DBServer.LoadAllDatabaseTables();
            }
        }

        /// <summary>
        /// Replaces the account cache with a fresh load whatever its current state.
        /// </summary>
        public static void ReloadAccounts()
        {
            mAccounts = DBServer.LoadAllAccounts();
        }
        /// <summary>
        /// Reloads the settings of the first venue.
        /// </summary>
        public static void ResetVenue()
        {
            ResetVenue(-1);
        }
        /// <summary>
        /// Copies a venue's settings into the static fields and points the web-service proxy at it.
        /// When no venues are returned, the ID becomes pVenueID and every other setting keeps its
        /// previous value.
        /// </summary>
        private static void ResetVenue(int pVenueID)
        {
            List<SdlVenueInfo> _lVenues = DBServer.LoadAllVenues();
            mActiveVenueID = pVenueID;
            if (_lVenues != null && _lVenues.Count > 0)
            {
                // A value below 1 means the first venue: its ID becomes active and the proxy URL
                // is set to its CRS address. When a real ID is passed, the URL is left as it was.
                if (pVenueID < 1)
                {
                    SdlDB.PMS2WEB.Url = _lVenues[0].CRSAddress;
                    mActiveVenueID = _lVenues[0].VenueID;
                }

                //--Venue Properties
                ActiveVenueCRSActive = _lVenues[0].CRSActive;
                // Every setting is copied from the first entry of the list, whichever ID was
                // passed in.
                mActiveVenueCRSAddress = _lVenues[0].CRSAddress;
                mActiveVenueAccountID = _lVenues[0].AccountID;
                mActiveVenueName = _lVenues[0].Name;
                mActiveVenuePayGateCompanyID = _lVenues[0].PayGateCompanyID;
                mActiveVenueChild1Text = _lVenues[0].Child1Text;
                mActiveVenueChild2Text = _lVenues[0].Child2Text;
                mActiveVenueChild3Text = _lVenues[0].Child3Text;
                mActiveVenueContactText1 = _lVenues[0].ContactText1;
                mActiveVenueContactText2 = _lVenues[0].ContactText2;
                mActiveVenueReservationText1 = _lVenues[0].ReservationText1;
                mActiveVenueReservationText2 = _lVenues[0].ReservationText2;
                mActiveVenueReservationText3 = _lVenues[0].ReservationText3;
                mActiveVenueReservationText4 = _lVenues[0].ReservationText4;
                mActiveVenueCMSTimeArrive = _lVenues[0].CMSTimeArrive;
                mActiveVenueCMSTimeDepart = _lVenues[0].CMSTimeDepart;
                mActiveVenueTimeArrive = _lVenues[0].TimeArrive;
                mActiveVenueTimeDepart = _lVenues[0].TimeDepart;
                mActiveVenueCurrencySymbol = _lVenues[0].CurrencySymbol;
                mActiveVenueAltCurrencyName = _lVenues[0].AlternativeCurrencyName;
                mActiveVenueTentativeText = _lVenues[0].TentativeText;
                mActiveVenueAltCurrencyActivated = _lVenues[0].ActivateForeignCurrency;
                mActiveVenueDefaultRateNameID = _lVenues[0].DefaultRateNameID;
                mActiveVenueDefaultReservationRateNameID = _lVenues[0].DefaultReservationRateNameID;
                mActiveVenueDefaultConferenceReservationRateNameID = _lVenues[0].DefaultConferenceRateNameID;
                mActiveVenueContactDatabaseName = _lVenues[0].ContactDatabaseName;
                mActiveVenuePromptReason = _lVenues[0].PromptReason;
                mActiveVenueSurveyActive = _lVenues[0].SurveyActive;
                mActiveVenueSurveyManualControl = _lVenues[0].SurveyManualControl;
                mActiveVenueConfDepositPercentage = _lVenues[0].ConfDepositPercentage;
                mActiveVenueDepositPercentage = _lVenues[0].DepositPercentage;
                mActiveVenueAccountingSystem = _lVenues[0].AccountingSystem;
                mActiveVenueManageByInvoiceControl = _lVenues[0].ManageByInvoiceControl;
                mActiveVenueBOSinCMS = _lVenues[0].BOSinCMS;
                mActiveVenueServerNo = _lVenues[0].ServerNo;
                mActiveVenueESDActive = _lVenues[0].ESDActive;
                mActiveVenueVenueType = _lVenues[0].VenueType;
                mActiveVenueAllowTransReverseAny = _lVenues[0].AllowTransReverseAny;
                mActiveVenueAllowTransEditAny = _lVenues[0].AllowTransEditAny;
                mActiveVenueCommAutomate = _lVenues[0].CommAutomate;
                mActiveVenueActiveOutsInPOS = _lVenues[0].ActiveOutsInPOS;
                mActiveVenueSingleGroupContact = _lVenues[0].SingleGroupContact;
                mActiveVenuePayNowID = _lVenues[0].PayNowID;
                mActiveVenueIDPrefix = _lVenues[0].IDPrefix;
                mActiveVenueReplicateOptionsMaster = _lVenues[0].ReplicateOptionsMaster;
                mActiveVenueReplicateOptionsSlave1 = _lVenues[0].ReplicateOptionsSlave1;
                mActiveVenueReplicateOptionsSlave2 = _lVenues[0].ReplicateOptionsSlave2;
                mActiveVenueDefaultCMSCalenderView = _lVenues[0].DefaultCMSCalenderView;
                mActiveVenueCalendarDisplay = _lVenues[0].CalendarDisplay;
                // Assigned through the property rather than the field, with the same effect.
                ActiveVenueForceDayEndDays = _lVenues[0].ForceDayEndDays;
                mActiveVenueAllowSMSWebservice = _lVenues[0].AllowSMSWebservice;
                // These two flags come from DBServer.MayExecuteApp rather than from the venue
                // record.
                mActiveVenueAllowGOAWebservice = DBServer.MayExecuteApp((int)ShLordaliaCRS.AllowGoogleAvailabilities);
                mActiveVenueAllowEGuest = (DBServer.MayExecuteApp((int)ShLordaliaCRS.AllowEGuest));
                mActiveVenueShareContactDatabase = DBServer.ShareContactDataBase();
                mActiveVenueInterfaceUserID = _lVenues[0].InterfaceUserID;
                mActiveVenuePOSRemoteRes = _lVenues[0].POSRemoteRes;
                mActiveVenueVATRegNo = _lVenues[0].VATRegNo;
                mActiveVenueAutoCancelReservations = _lVenues[0].AutoCancelReservations;
                mActiveVenueCMSAutomateConfChg = _lVenues[0].CMSAutomateConfChg;
                mActiveVenueAllocateSupervisorPaymentsToWaiter = _lVenues[0].AllocateSupervisorPaymentsToWaiter;
                // Attaches an authentication header built from the active venue ID to the PMS2WEB
                // proxy, so later calls carry the current venue.
                AuthenticationHeader _authenticationHeader = new AuthenticationHeader();
                _authenticationHeader.UserID = mActiveVenueID;
                _authenticationHeader.Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(mActiveVenueID.ToString()));
                SdlDB.PMS2WEB.AuthenticationHeaderValue = _authenticationHeader;
            }
        }

        /// <summary>
        /// Copies a non-generic array into a List&lt;T&gt;; a null array gives an empty list. Each
        /// element is cast to T, so an element of another type throws InvalidCastException.
        /// </summary>
        public static List<T> ToList<T>(Array vals)
        {
            List<T> _list = new List<T>();
            if (vals != null)
                foreach (T foo in vals)
                    _list.Add(foo);
            return _list;
        }

        /// <summary>
        /// Binds the list without any two-way binding.
        /// </summary>
        public static void DataBind(ComboBox cb, object pList)
        {
            DataBind(cb, pList, null, "");
        }

        /// <summary>
        /// Binds a combo box to a list whose items expose val and name properties, displaying name
        /// and using val as the value. When ob is given, SelectedValue is bound two-way to the
        /// bindProp property of ob.
        /// </summary>
        public static void DataBind(ComboBox cb, object pList, object ob, string bindProp)
        {
            cb.DataSource = pList;
            cb.ValueMember = "val";
            cb.DisplayMember = "name";
            // Clearing first allows the same combo box to be rebound. Adding a second binding for
            // SelectedValue would otherwise throw.
            cb.DataBindings.Clear();
            if (ob != null)
                cb.DataBindings.Add("SelectedValue", ob, bindProp);
        }

        /// <summary>
        /// Returns the name of the first element with the ID, or an empty string when there is no
        /// match or the list is null.
        /// </summary>
        public static string Search(int pID, List<SdlLookupElement> pList)
        {
            if (pList != null)
                foreach (SdlLookupElement l in pList)
                {
                    if (l.ID == pID)
                        return l.name;
                }
            return "";
        }

        /// <summary>
        /// Returns the first matching element or null. Unlike Search, it throws when the list is
        /// null.
        /// </summary>
        public static SdlLookupElement GetValue(int ID, List<SdlLookupElement> pList)
        {
            foreach (SdlLookupElement l in pList)
            {
                if (l.ID == ID)
                    return l;
            }
            return null;
        }
        /// <summary>
        /// Overwrites the element at a position; the position must lie inside the list.
        /// </summary>
        public static void SetValue(SdlLookupElement o, int position, List<SdlLookupElement> pList)
        {
            pList[position] = o;
        }

        /// <summary>
        /// Super users and non-positive security IDs are always allowed. Otherwise the user needs a
        /// row in SxUserAppSecurity for that ID, counted live in the database rather than taken
        /// from the cache.
        /// </summary>
        public static bool UserMayExecute(SdlUser pUser, int securityID)
        {
            if (pUser.IsSuperUser) return true;
            if (securityID <= 0) return true;
            string _sSQLQuery = string.Empty;
            _sSQLQuery = " WHERE UserID=" + pUser.UserID.ToString() + " AND AppSecuretyID=" + securityID.ToString();
            return DBServer.CountRows("SxUserAppSecurity", _sSQLQuery) > 0;
        }

        /// <summary>
        /// No parent window is passed, so a refusal shows no message.
        /// </summary>
        public static bool ActiveUserMayExecute(int securityID)
        {
            return ActiveUserMayExecute(securityID, null);
        }

        /// <summary>
        /// The same test for the active user. When a parent window is given, a refusal also shows
        /// an error naming the security function and its ID.
        /// </summary>
        public static bool ActiveUserMayExecute(int securityID, IWin32Window promptParent)
        {
            if (securityID <= 0) return true;
            if (mUsers[mActiveUserRow].IsSuperUser) return true;

            if (!UserMayExecute(mUsers[mActiveUserRow], securityID))
            {
                if (promptParent != null)
                {
                    // Falls back to an entry with ID -1 and an empty name when the ID is not in
                    // the cached security list.
                    AppSecurityInfo _info = GetAppSecurityInfo(securityID);
                    string _text = mUsers[mActiveUserRow].Firstname + ", you do not have Security settings to execute '" + _info.mName + "'. (" + _info.mAppSecuretyID.ToString() + ")";
                    MessageBox.Show(promptParent, _text, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Clears RateNotified on every cached user; throws if users are not loaded.
        /// </summary>
        public static void ResetRateNotified()
        {
            for (int i = 0; i < mUsers.Count; i++)
                mUsers[i].RateNotified = false;
        }

        /// <summary>
        /// Returns the value just stored when the user is found, and false when it is not. A false
        /// result therefore does not tell "not found" apart from "set to false".
        /// </summary>
        public static bool SetUserRateNotified(int uID, bool pRateNotified)
        {
            for (int i = 0; i < mUsers.Count; i++)
            {
                if (mUsers[i].UserID == uID)
                {
                    mUsers[i].RateNotified = pRateNotified;
                    return mUsers[i].RateNotified;
                }
            }
            return false;
        }

        /// <summary>
        /// False both for a user that is not found and for a user whose flag is false.
        /// </summary>
        public static bool GetUserRateNotified(int uID)
        {
            for (int i = 0; i < mUsers.Count; i++)
            {
                if (mUsers[i].UserID == uID)
                {
                    return mUsers[i].RateNotified;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes the cached user with this ID active by remembering its row, then tells DBServer.
        /// Returns false, with nothing changed, when the ID is not cached.
        /// </summary>
        public static bool ActivateUser(int uID)
        {
            for (int i = 0; i < mUsers.Count; i++)
            {
                if (mUsers[i].UserID == uID)
                {
                    mActiveUserRow = i;
                    DBServer.ActivateUser(uID);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Guards against an invoice whose total would be below zero, letting the user drop the
        /// payment lines. The same list instance is returned, possibly shortened in place.
        /// </summary>
        public static List<SdhTransaction> CheckInvoicePayments(List<SdhTransaction> pTrans)
        {
            // When every line has PaymentTypeID 0 or less there are no payment lines to drop.
            if (pTrans.All(T => T.PaymentTypeID <= 0))
                return pTrans;
            decimal _dInvoiceAmount = pTrans.Sum(T => T.Amount);
            if (_dInvoiceAmount >= 0)
                return pTrans;

            // Sums that truncate to zero cents, such as -0.005, count as balanced. Example that
            // reaches the question: charges of 500 and a payment of -600 sum to -100.
            if (IsZero(_dInvoiceAmount))
                return pTrans;
            
            if (MessageBox.Show("This invoice will have a negative balance.\nIt is best to create the invoice without payments and then to allocate the payments to the invoice after it has been created.\n\nWould you like to create the invoice without payments ?", "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // On Yes every payment line is removed from the caller's list. On No the list is
                // left as it was.
                pTrans.RemoveAll(T => T.PaymentTypeID > 0);
            }
            return pTrans;
        }

        /// <summary>
        /// Decides whether a reservation, or its whole group, may check out. One query returns each
        /// billing contact's and each paying account's balance and count of uninvoiced
        /// transactions. Accounts that block are listed for the user, who may choose Active Out
        /// instead if they hold the ActiveOut right. Returns CheckOut when nothing blocks,
        /// ActiveOut when that is chosen and allowed, and None otherwise.
        /// </summary>
        public static StatusChangeAllowed AllowCheckOut(int pResID, bool pEntireGroup, bool pIsConference)
        {
            // Headings for the three groups of blocking accounts: balance plus uninvoiced items,
            // balance only, and uninvoiced items only.
            const string c_sHaveBalance = "The following accounts have an amount outstanding and there are transactions that are not on an invoice for:\n";
            const string c_sHaveBalance2 = "The following accounts have an amount outstanding for:\n";
            const string c_sHaveTransOnReserve = "The following accounts have transactions that are not on an invoice for:\n";
            // The venue flags used below, such as AllowCheckOutWithBalance and
            // ManageByInvoiceControl, come from this fresh database read, not from the cached
            // venue fields.
            SdlVenueInfo _venInfo = DBServer.GetActiveVenue();
            StatusChangeAllowed _ret = StatusChangeAllowed.None;
            List<BillingAccountDetails> _lBillingAccounts = new List<BillingAccountDetails>();
            string _sMessage = "";
            string _sAccountNames = "";
            string _sAccountNames2 = "";
            string _sAccountNamesNoInvoice = "";
            // Hold the reservation of the current and the previous row, so account entries are
            // added per reservation rather than per contact row.
            int _iResID = -1;
            int _iLastResID = -1;
            try
            {
                string _sSQLQuery;
                // Columns by index: 0 contact; 1 to 3 the other, agent and second agent account
                // IDs; 4 the contact's balance; 5 to 7 the three account balances; 8 to 11 the
                // matching counts of uninvoiced transactions; 12 the reservation ID. The row
                // reader below relies on these positions, so they must stay in this order.
                _sSQLQuery = "SELECT C.ContactID,R.Other_AccountID,R.Agent_AccountID,R.Agent2_AccountID,";
                // The contact's balance sums its own non-cancelled transactions that carry no
                // account. An account's balance sums its transactions on this reservation, plus
                // allocated payments on its invoices for the reservation whose transaction has no
                // reservation of its own. ISNULL(...,-1) makes a missing account match nothing.
                _sSQLQuery += "((ISNULL((" + getStr("SUM(T.Amount)") + getTranStr(true, "") + "),0))),"
                    + "((ISNULL((" + getStr("SUM(T.Amount)") + getTranStr(false, "ISNULL(R.Other_AccountID,-1)") + "),0)) + (" + getAllocStr("ISNULL(R.Other_AccountID,-1)") + ")) AS BookedByAmount,"
                    + "((ISNULL((" + getStr("SUM(T.Amount)") + getTranStr(false, "ISNULL(R.Agent_AccountID,-1)") + "),0)) + (" + getAllocStr("ISNULL(R.Agent_AccountID,-1)") + ")) AS PayRespAmount,"
                    + "((ISNULL((" + getStr("SUM(T.Amount)") + getTranStr(false, "ISNULL(R.Agent2_AccountID,-1)") + "),0)) + (" + getAllocStr("ISNULL(R.Agent2_AccountID,-1)") + ")) AS PayResp2Amount,(";
                // Counts the contact's transactions that are not on any live invoice of this
                // reservation for that contact, skipping commission and refund expense types. With
                // ManageByInvoiceControl, only lines without a payment type are counted.
                _sSQLQuery += getStr("COUNT(*)") + getCommString() + (_venInfo.ManageByInvoiceControl ? " AND PaymentTypeID IS NULL" : "");
                _sSQLQuery += " AND T.AccountID IS NULL AND T.ContactID = C.ContactID AND T.TransactionID NOT IN"
                    + " (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled = " + SQLBoolean(false)
                    + " AND x.InvoiceID IN (SELECT I.InvoiceID from SdInvoices I where i.ReservationID=r.ReservationID and I.ContactID=c.ContactID and i.IsCancelled =" + SQLBoolean(false) + "))) AS ContactIsInvoiced,(";
                // The same uninvoiced count for the other account, followed below by the agent and
                // the second agent. Each is checked only against that account's own live invoices.
                _sSQLQuery += getStr("COUNT(*)") + getCommString() + " AND T.AccountID=ISNULL(R.Other_AccountID,-1)";
                _sSQLQuery += " AND T.TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled = " + SQLBoolean(false) 
                    + " AND x.InvoiceID IN (SELECT I.InvoiceID from SdInvoices I where i.ReservationID=r.ReservationID and I.AccountID=ISNULL(R.Other_AccountID,-1) and i.IsCancelled =" + SQLBoolean(false) + "))) AS BookedByIsInvoiced,(";
                _sSQLQuery += getStr("COUNT(*)") + getCommString() + " AND T.AccountID=ISNULL(R.Agent_AccountID,-1)";
                _sSQLQuery += " AND T.TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled = " + SQLBoolean(false) 
                    + " AND x.InvoiceID IN (SELECT I.InvoiceID from SdInvoices I where i.ReservationID=r.ReservationID and I.AccountID=ISNULL(R.Agent_AccountID,-1) and i.IsCancelled =" + SQLBoolean(false) + "))) AS PaymentRespIsInvoiced,(";
                _sSQLQuery += getStr("COUNT(*)") + getCommString() + " AND T.AccountID=ISNULL(R.Agent2_AccountID,-1)";
                _sSQLQuery += " AND T.TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled = " + SQLBoolean(false) 
                                + " AND x.InvoiceID IN (SELECT I.InvoiceID from SdInvoices I where i.ReservationID=r.ReservationID and I.AccountID=ISNULL(R.Agent2_AccountID,-1) and i.IsCancelled =" + SQLBoolean(false) + "))) AS PaymentResp2IsInvoiced,R.ReservationID";
                _sSQLQuery += " FROM SxReservationContacts C INNER JOIN SdReservations R ON R.ReservationID=C.ReservationID";
                // Conference reservations take every contact of that one reservation, whether or
                // not it has an account.
                if (pIsConference)
                {
                    _sSQLQuery += " WHERE C.ReservationID=@ResID";
                }
                else
                {
                    // Otherwise only contacts flagged HaveAccount are considered.
                    _sSQLQuery += " WHERE C.HaveAccount = " + SQLBoolean(true);
                    // SQL evaluates AND before OR here, so IsActive is tested only on the
                    // reservation whose ID matches. Group members are taken whatever their
                    // IsActive value.
                    if (pEntireGroup)
                        _sSQLQuery += " AND C.ReservationID IN " +
                                      "(SELECT ReservationID FROM SdReservations " +
                                      "WHERE (Group_ReservationID IS NOT NULL AND Group_ReservationID=@ResID) " +
                                      "OR ReservationID=@ResID AND IsActive=" + SQLBoolean(true) + ")";
                    else
                        _sSQLQuery += " AND C.ReservationID=@ResID";
                }

                // The reservation ID is passed as a typed parameter and used everywhere @ResID
                // appears.
                List<DBParam> _dbParams = new List<DBParam>();
                DBParam _param = new DBParam();
                _param.Name = "@ResID";
                _param.DBType = SqlDbType.Int;
                _param.Value = pResID;
                _dbParams.Add(_param);
                DataTable _dt1 = GetDataSetTable(DBServer.GetDataSet2(_sSQLQuery, _dbParams));
                foreach (DataRow _dr1 in _dt1.Rows)
                {
                    // Column 12 is this row's reservation; see the column list above.
                    _iResID = SQLGetId(_dr1[12]);
                    BillingAccountDetails _billAcc = new BillingAccountDetails();
                    _billAcc.ID = SQLGetId(_dr1[0]);
                    _billAcc.Balance = SQLGetDecimal(_dr1[4]);
                    // A null or zero uninvoiced count means everything is on an invoice.
                    _billAcc.IsAllInvoiced = _dr1[8] == DBNull.Value || Convert.ToInt32(_dr1[8]) == 0;
                    _billAcc.IsContact = true;
                    _lBillingAccounts.Add(_billAcc);

                    // Account entries are added when this row's reservation differs from the
                    // previous row's, so each reservation's accounts are added once per run of its
                    // rows.
                    if (_iLastResID != _iResID)
                    {
                        _iLastResID = _iResID;
                        _billAcc = new BillingAccountDetails();
                        _billAcc.ID = SQLGetId(_dr1[1]);
                        _billAcc.Balance = SQLGetDecimal(_dr1[5]);
                        _billAcc.IsAllInvoiced = _dr1[9] == DBNull.Value || Convert.ToInt32(_dr1[9]) == 0;
                        _billAcc.IsContact = false;
                        // An account ID of zero or less means the reservation has no such account,
                        // so the entry is skipped.
                        if (_billAcc.ID > 0 && !_lBillingAccounts.Contains(_billAcc))
                        {
                            _lBillingAccounts.Add(_billAcc);
                        }
                        _billAcc = new BillingAccountDetails();
                        _billAcc.ID = SQLGetId(_dr1[2]);
                        _billAcc.Balance = SQLGetDecimal(_dr1[6]);
                        _billAcc.IsAllInvoiced = _dr1[10] == DBNull.Value || Convert.ToInt32(_dr1[10]) == 0;
                        _billAcc.IsContact = false;
                        if (_billAcc.ID > 0 && !_lBillingAccounts.Contains(_billAcc))
                        {
                            _lBillingAccounts.Add(_billAcc);
                        }
                        _billAcc = new BillingAccountDetails();
                        _billAcc.ID = SQLGetId(_dr1[3]);
                        _billAcc.Balance = SQLGetDecimal(_dr1[7]);
                        _billAcc.IsAllInvoiced = _dr1[11] == DBNull.Value || Convert.ToInt32(_dr1[11]) == 0;
                        _billAcc.IsContact = false;
                        if (_billAcc.ID > 0 && !_lBillingAccounts.Contains(_billAcc))
                        {
                            _lBillingAccounts.Add(_billAcc);
                        }
                    }
                }
                // An empty list means the query found no billing contacts at all.
                if (_lBillingAccounts.Count > 0)
                {
                    foreach (BillingAccountDetails _billAcc in _lBillingAccounts)
                    {
                        // An outstanding balance with uninvoiced items always blocks. The other
                        // two cases block only when the venue forbids checking out with a balance
                        // or without an invoice.
                        if (!IsZero(_billAcc.Balance) && !_billAcc.IsAllInvoiced)
                        {
                            if (_billAcc.IsContact)
                                _sAccountNames += DBServer.GetContactNameSurname(_billAcc.ID);
                            else
                                _sAccountNames += DBServer.GetAccountName(_billAcc.ID);
                            _sAccountNames += "\n";
                        }
                        else if (!IsZero(_billAcc.Balance) && _billAcc.IsAllInvoiced && !_venInfo.AllowCheckOutWithBalance)
                        {
                            // All items are invoiced but a balance remains: this blocks only when
                            // AllowCheckOutWithBalance is off.
                            if (_billAcc.IsContact)
                                _sAccountNames2 += DBServer.GetContactNameSurname(_billAcc.ID);
                            else
                                _sAccountNames2 += DBServer.GetAccountName(_billAcc.ID);
                            _sAccountNames2 += "\n";

                        }
                        else if (IsZero(_billAcc.Balance) && !_billAcc.IsAllInvoiced && !_venInfo.AllowCheckOutWithoutInvoice)
                        {
                            // The balance is zero but items are not invoiced: this blocks only
                            // when AllowCheckOutWithoutInvoice is off.
                            if (_billAcc.IsContact)
                                _sAccountNamesNoInvoice += DBServer.GetContactNameSurname(_billAcc.ID);
                            else
                                _sAccountNamesNoInvoice += DBServer.GetAccountName(_billAcc.ID);
                            _sAccountNamesNoInvoice += "\n";
                        }
                    }

                    // Builds one message with a heading for each non-empty group, then asks
                    // whether to change the status to Active Out.
                    if (!string.IsNullOrEmpty(_sAccountNames) ||
                        !string.IsNullOrEmpty(_sAccountNames2) ||
                        !string.IsNullOrEmpty(_sAccountNamesNoInvoice))
                    {

                        if (!string.IsNullOrEmpty(_sAccountNames))
                        {
                            _sMessage += c_sHaveBalance;
                            _sMessage += _sAccountNames + "\n";
                        }
                        if (!string.IsNullOrEmpty(_sAccountNames2))
                        {
                            _sMessage += c_sHaveBalance2;
                            _sMessage += _sAccountNames2;
                        }
                        if (!string.IsNullOrEmpty(_sAccountNamesNoInvoice))
                        {
                            _sMessage += c_sHaveTransOnReserve;
                            _sMessage += _sAccountNamesNoInvoice;
                        }

                        _sMessage += "\nChange Status to Active Out ?";
                        if (MessageBox.Show(_sMessage, "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                        {
                            // Called without a parent window, so it shows nothing itself; the
                            // refusal message is built here instead.
                            if (!ActiveUserMayExecute((int)ShMaintenance.ActiveOut))
                            {
                                AppSecurityInfo _t = GetAppSecurityInfo((int)ShMaintenance.ActiveOut);
                                string _text = mUsers[mActiveUserRow].Firstname + ", you do not have Security settings to execute '" + _t.mName + "'. (" + _t.mAppSecuretyID.ToString() + ")";
                                MessageBox.Show(_text, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                _ret = StatusChangeAllowed.None;
                            }
                            else
                            {
                                // Logs the status change against the reservation and the active
                                // user before returning ActiveOut.
                                DBServer.AddActivity("User changed Reservation Status from " + GetReservationStatus(DBServer.GetReservationStatus(pResID)).Description + " to Active Out", ActivityCategory.Reservation, pResID, ActiveUserID);
                                _ret = StatusChangeAllowed.ActiveOut;
                            }
                        }
                        else
                        {
                            _ret = StatusChangeAllowed.None;
                        }
                    }
                    else
                    {
                        // No blocking accounts, so a plain check-out is allowed.
                        _ret = StatusChangeAllowed.CheckOut;
                    }
                }
                else
                {
                    MessageBox.Show("No billing accounts were found for this reservation", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    _ret = StatusChangeAllowed.None;
                }

            }
            catch
            {
            }
            // An exception during the query or the dialogs also ends here, with the result as it
            // stood: None unless it had already been set.
            return _ret;
        }

        /// <summary>
        /// A SELECT of an aggregate over this reservation's transactions, leaving out cancelled
        /// ones (Cancel_TransactionID IS NULL). The outer query supplies the aliases R and C.
        /// </summary>
        private static string getStr(string pFieldName)
        {
            string _sStr;
            _sStr = "SELECT " + pFieldName + " FROM SdTransactions T WHERE T.ReservationID = R.ReservationID AND T.Cancel_TransactionID IS NULL";
            return _sStr;
        }

        /// <summary>
        /// Guest transactions carry no account and belong to the contact. Account transactions
        /// match the given SQL expression.
        /// </summary>
        private static string getTranStr(bool pIsGuest, string accString)
        {
            if (pIsGuest)
                return " AND T.AccountID IS NULL AND T.ContactID=C.ContactID";
            else
                return " AND T.AccountID=" + accString;
        }

        /// <summary>
        /// Sum of allocated, non-cancelled payment amounts on the account's invoices for this
        /// reservation, limited to payments whose transaction has no reservation of its own. Gives
        /// 0 when there are none.
        /// </summary>
        private static string getAllocStr(string accString)
        {
            return "(ISNULL((SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.InvoiceID IN" +
                           " (SELECT I.InvoiceID FROM SdInvoices I WHERE I.ReservationID=R.ReservationID AND I.AccountID=" + accString + ")" +
                           " AND SxInvoiceTransaction.IsCancelled=" + SQLBoolean(false) + " AND SxInvoiceTransaction.IsPayment=" + SQLBoolean(true) +
                           " AND SxInvoiceTransaction.IsAllocated=" + SQLBoolean(true) +
                           " AND ((SELECT SdTransactions.ReservationID FROM SdTransactions WHERE SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID) IS NULL)), 0))";
        }

        /// <summary>
        /// Keeps transactions with no expense type, or with a type that is neither the commission
        /// nor the refund default and is not flagged ShowRefund.
        /// </summary>
        private static string getCommString()
        {
            return " AND (T.ExpenseTypeID IS NULL OR (T.ExpenseTypeID IS NOT NULL AND (T.ExpenseTypeID<>" + ((int)ShLDefaults.ExpenseGiveComm).ToString() + " AND T.ExpenseTypeID<>" + ((int)ShLDefaults.ExpenseGiveRefund).ToString() + ") AND T.ExpenseTypeID NOT IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + SQLBoolean(true) + ")))";
        }

        /// <summary>
        /// Full name of the cached user with this ID, or an empty string when no user matches.
        /// </summary>
        public static string DisplayName(int pUserID)
        {
            foreach (SdlUser _user in mUsers)
            {
                if (pUserID == _user.UserID)
                    return DisplayName(_user);
            }
            return "";
        }

        /// <summary>
        /// First and last name joined by a space; empty for null.
        /// </summary>
        public static string DisplayName(SdlUser pUser)
        {
            if (pUser == null)
                return "";
            else
                return pUser.Firstname + " " + pUser.Lastname;
        }

        /// <summary>
        /// Returns a SQL IN list holding only the refund expense type ID, padded with spaces so it
        /// can be concatenated directly.
        /// </summary>
        public static string GetExpensePayments()
        {
            string _sRet = "";
            _sRet = " (" + ((int)ShLDefaults.ExpenseGiveRefund).ToString() + ") ";
            return _sRet;
        }

        /// <summary>
        /// Sums the commission transactions that belong to the reservation and sets pTran to the
        /// last one found; pTran is untouched when none match. Example: commission lines of 50 and
        /// 30 for reservation 10 return 80, with pTran set to the 30 line.
        /// </summary>
        public static decimal CommissionTranExist(ref SdhTransaction pTran, List<SdhTransaction> pTranArray, int pReservationID)
        {
            decimal _dRet;
            _dRet = 0;
            if (pTranArray != null)
            {
                for (int i = 0; i < pTranArray.Count; i++)
                {
                    // A transaction moved from another reservation is matched by its original
                    // reservation ID; any other transaction by its current one.
                    if ((pTranArray[i].OriginalReservationID > 0 && pTranArray[i].OriginalReservationID == pReservationID) ||
                       (pTranArray[i].OriginalReservationID <= 0 && pTranArray[i].ReservationID == pReservationID))
                    {
                        if (pTranArray[i].ExpenseTypeID == (int)ShLDefaults.ExpenseGiveComm)
                        {
                            pTran = pTranArray[i];
                            _dRet = _dRet + pTranArray[i].Amount;
                        }
                    }
                }
            }
            return _dRet;
        }

        /// <summary>
        /// The same formatting for contacts.
        /// </summary>
        public static string DisplayName(SdlContact pContact)
        {
            if (pContact == null)
                return "";
            else
                return pContact.Firstname + " " + pContact.Lastname;
        }

        /// <summary>
        /// Float amount of the cached user, or 0 when users are not loaded or the ID is unknown.
        /// </summary>
        public static decimal GetFloatAmount(int pUserID)
        {
            if (mUsers != null)
                foreach (SdlUser _user in mUsers)
                {
                    if (pUserID == _user.UserID)
                        return _user.FloatAmount;
                }
            return 0;
        }

        /// <summary>
        /// Finds a POS user by password alone. Returns the ID of the first active user with POS
        /// rights whose login password matches exactly, case included, or 0 when none does. Throws
        /// if the user cache is not loaded.
        /// </summary>
        public static int POSUserExist(string pPassword)
        {
            if (mUsers == null)
                throw new Exception("User cache not loaded yet.");
            SdlUser _user;
            for (int i = 0; i < mUsers.Count; i++)
            {
                _user = mUsers[i];
                // These checks skip inactive users, users whose AuthApps flags lack POS, and the
                // reserved CRS login.
                if (!_user.IsActive) continue;
                if ((_user.AuthApps & ShAppTypes.POS) == 0) continue;
                if (_user.LoginPassword == "CRS") continue;
                if (string.Compare(_user.LoginPassword, pPassword, false) == 0)
                    return _user.UserID;
            }
            return 0;
        }

        /// <summary>
        /// Finds the user for a login. Both inputs are trimmed and names compare case-sensitively.
        /// Ordinary logins match LoginName and must be active, while CRS logins match on last name.
        /// Returns the user ID or 0, and throws if users are not loaded.
        /// </summary>
        public static int UserExist(string userName, string userPassword, bool isCRSUser)
        {

            userName = userName.Trim();
            userPassword = userPassword.Trim();
            if (mUsers == null)
                throw new Exception("User cache not loaded yet.");
            for (int i = 0; i < mUsers.Count; i++)
            {
                if (isCRSUser || mUsers[i].IsActive)
                {
                    if (isCRSUser)
                    {
                        if (string.Compare(mUsers[i].Lastname, userName, false) != 0)
                            continue;
                    }
                    else
                        if (string.Compare(mUsers[i].LoginName, userName, false) != 0)
                            continue;

                    // The user is flagged for saving as soon as the name matches, before the
                    // password is compared.
                    mUsers[i].DoSave = true;
                    if (isCRSUser)
                    {
                        if (string.Compare(mUsers[i].LoginPassword, "CRS", false) == 0)
                            return mUsers[i].UserID;
                    }
                    else
                    {
                        if (string.Compare(mUsers[i].LoginPassword, userPassword, false) == 0)
                            return mUsers[i].UserID;
                    }
                }
            }
            return 0;
        }

        public static string getSuperPassword()
        {
            int _iVal = 0;
            _iVal = DateTime.Now.Day * DateTime.Now.Month;
            return "sem" + _iVal.ToString();
        }

        /// <summary>
        /// Lists backup zip files under Database\Backup in the application folder, creating the
        /// folders when they are missing.
        /// </summary>
        public static List<FileInfo> GetBackups(int pVenueID)
        {
            string _sLordaliaPath = "";
            _sLordaliaPath = AppDomain.CurrentDomain.BaseDirectory + "\\Database";
            if (!Directory.Exists(_sLordaliaPath)) { Directory.CreateDirectory(_sLordaliaPath); }
            _sLordaliaPath = _sLordaliaPath + "\\Backup";
            if (!Directory.Exists(_sLordaliaPath)) { Directory.CreateDirectory(_sLordaliaPath); }
            _sLordaliaPath = _sLordaliaPath + "\\";
            DirectoryInfo _dFolder = new DirectoryInfo(_sLordaliaPath);
            string _sGeneralSearch;
            // Example: venue 3 gives the pattern lo3-*.zip. A venue ID of 0 or less lists every
            // zip file.
            if (pVenueID > 0)
                _sGeneralSearch = "lo" + pVenueID.ToString() + "-*.zip";
            else
                _sGeneralSearch = "*.zip";
            return _dFolder.GetFiles(_sGeneralSearch).ToList<FileInfo>();
        }

        /// <summary>
        /// Terminal settings for the current application.
        /// </summary>
        public static POSTerminal GetPOSTerminalInfo()
        {
            return GetPOSTerminalInfo(SdlDB.CurrentApp);
        }
        /// <summary>
        /// CMS, RES and POSAdmin get fixed terminal records that use the venue's default rate. Any
        /// other application reads TERM.config from the executable's folder.
        /// </summary>
        public static POSTerminal GetPOSTerminalInfo(ShAppTypes pTerminal)
        {
            POSTerminal _rec = new POSTerminal();
            if (pTerminal == ShAppTypes.CMS)
            {
                _rec.RateNameID = ActiveVenueDefaultRateNameID;
                _rec.POSTerminalID = 1100;
                _rec.TerminalNo = DefaultTerminalNo.Conf.ToString();
                _rec.ShowCategoryProductsOnly = false;
            }
            else if (pTerminal == ShAppTypes.RES)
            {
                _rec.RateNameID = ActiveVenueDefaultRateNameID;
                _rec.POSTerminalID = 1101;
                _rec.TerminalNo = DefaultTerminalNo.Acc.ToString();
                _rec.ShowCategoryProductsOnly = false;
            }
            else if (pTerminal == ShAppTypes.POSAdmin)
            {
                _rec.RateNameID = ActiveVenueDefaultRateNameID;
                _rec.POSTerminalID = 1099;
                _rec.TerminalNo = DefaultTerminalNo.POSAdmin.ToString();
                _rec.ShowCategoryProductsOnly = false;
            }
            else
            {
                // A missing file returns an empty record at once, with POSTerminalID 0, and skips
                // the ExcludeResSystem adjustment at the end.
                string _sPath = Application.StartupPath + "\\TERM.config";
                if (!File.Exists(_sPath))
                    return _rec;
                using (StreamReader _sr = new StreamReader(_sPath))
                {
                    // Defaults set before reading, so they hold for keys the file leaves out.
                    _rec.CashDrawerExist = true;
                    _rec.ShowGratuityInvoice = true;
                    _rec.ShowGratuityProForma = true;
                    _rec.ShowSignatureProForma = true;
                    _rec.ShowSignatureInvoice = true;
                    _rec.OpenCashDrawerAllPayments = false;
                    string _sCurString = _sr.ReadLine();
                    // Reading stops at the end of the file or at the first blank or
                    // whitespace-only line. Keys after a blank line are ignored.
                    while (_sCurString != null && _sCurString.Trim() != "")
                    {
                        // Keys are found case-insensitively but stripped with a case-sensitive
                        // Replace, so they must be written in the upper case tested here. A key in
                        // other case stays in the value and the conversion throws. The first
                        // matching branch wins, so a line is read by the earliest key it contains.
                        if (_sCurString.ToUpper().Contains("RATEID="))
                            _rec.RateNameID = Convert.ToInt32(_sCurString.Replace("RATEID=", ""));
                        else if (_sCurString.ToUpper().Contains("POSTERMID="))
                            _rec.POSTerminalID = Convert.ToInt32(_sCurString.Replace("POSTERMID=", ""));
                        else if (_sCurString.ToUpper().Contains("POSTERMNO="))
                            _rec.TerminalNo = _sCurString.Replace("POSTERMNO=", "");
                        else if (_sCurString.ToUpper().Contains("SHOWCATEGORYPRODUCTSONLY="))
                            _rec.ShowCategoryProductsOnly = Convert.ToBoolean(_sCurString.Replace("SHOWCATEGORYPRODUCTSONLY=", ""));
                        else if (_sCurString.ToUpper().Contains("SHOWPRODUCTSPRICE="))
                            _rec.ShowProductsPrice = Convert.ToBoolean(_sCurString.Replace("SHOWPRODUCTSPRICE=", ""));
                        else if (_sCurString.ToUpper().Contains("SHOWPRODUCTSCODE="))
                            _rec.ShowProductsCode = Convert.ToBoolean(_sCurString.Replace("SHOWPRODUCTSCODE=", ""));
                        else if (_sCurString.ToUpper().Contains("USEWORDINVOICE="))
                            _rec.UseWordInvoice = Convert.ToBoolean(_sCurString.Replace("USEWORDINVOICE=", ""));
                        else if (_sCurString.ToUpper().Contains("ADDTEXTMESSAGEONPROCESS="))
                            _rec.AddTextMessageOnProcess = Convert.ToBoolean(_sCurString.Replace("ADDTEXTMESSAGEONPROCESS=", ""));
                        else if (_sCurString.ToUpper().Contains("FORCECOVERSONNEWTABLE="))
                            _rec.ForceCoversOnNewTable = Convert.ToBoolean(_sCurString.Replace("FORCECOVERSONNEWTABLE=", ""));
                        else if (_sCurString.ToUpper().Contains("CASHDRAWEREXIST="))
                            _rec.CashDrawerExist = Convert.ToBoolean(_sCurString.Replace("CASHDRAWEREXIST=", ""));
                        else if (_sCurString.ToUpper().Contains("PERMITDUPLICATETABLES="))
                            _rec.PermitDuplicateTables = Convert.ToBoolean(_sCurString.Replace("PERMITDUPLICATETABLES=", ""));
                        else if (_sCurString.ToUpper().Contains("SHOWSEPARATOR="))
                            _rec.ShowSeparator = Convert.ToBoolean(_sCurString.Replace("SHOWSEPARATOR=", ""));
                        else if (_sCurString.ToUpper().Contains("DISABLESALES="))
                            _rec.DisableSales = Convert.ToBoolean(_sCurString.Replace("DISABLESALES=", ""));
                        else if (_sCurString.ToUpper().Contains("SHOWSTOCK="))
                            _rec.ShowStock = Convert.ToBoolean(_sCurString.Replace("SHOWSTOCK=", ""));
                        else if (_sCurString.ToUpper().Contains("COMBINEDPRINTER="))
                            _rec.CombinedPrinter = _sCurString.Replace("COMBINEDPRINTER=", "");
                        else if (_sCurString.ToUpper().Contains("LAYOUT="))
                        {
                            string _sLayoutCaption = _sCurString.Replace("LAYOUT=", "");
                            // A value that still contains the word Layout is read as 0; any other
                            // value must be a whole number.
                            _rec.Layout = _sLayoutCaption.Contains("Layout") ? 0 : Convert.ToInt32(_sLayoutCaption);

                        }
                        else if (_sCurString.ToUpper().Contains("POSTHEME="))
                        {
                            string _sPOSThemeCaption = _sCurString.Replace("POSTHEME=", "");
                            // The same rule for the theme: a value containing PosTheme gives 0.
                            _rec.PosTheme = _sPOSThemeCaption.Contains("PosTheme") ? 0 : Convert.ToInt32(_sPOSThemeCaption);

                        }
                        else if (_sCurString.ToUpper().Contains("DESCENDINGORDER="))
                            _rec.DescendingOrder = Convert.ToBoolean(_sCurString.Replace("DESCENDINGORDER=", ""));
                        else if (_sCurString.ToUpper().Contains("USEPREDEFINEDTABLES="))
                            _rec.UsePredefinedTables = Convert.ToBoolean(_sCurString.Replace("USEPREDEFINEDTABLES=", ""));
                        else if (_sCurString.ToUpper().Contains("CHEQUEREPLACEMENTID="))
                            _rec.ChequeRaplacementID = Convert.ToInt32(_sCurString.Replace("CHEQUEREPLACEMENTID=", ""));
                        else if (_sCurString.ToUpper().Contains("EXCLUDERESSYSTEM="))
                            _rec.ExcludeResSystem = Convert.ToBoolean(_sCurString.Replace("EXCLUDERESSYSTEM=", ""));
                        else if (_sCurString.ToUpper().Contains("IGNOREPRINTWARNINGS="))
                            _rec.IgnorePrintWarnings = Convert.ToBoolean(_sCurString.Replace("IGNOREPRINTWARNINGS=", ""));
                        else if (_sCurString.ToUpper().Contains("TABLEQUICKCLOSE"))
                            _rec.TableQuickClose = Convert.ToBoolean(_sCurString.Replace("TABLEQUICKCLOSE=", ""));
                        else if (_sCurString.ToUpper().Contains("SHOWGRATUITY"))
                        {
                            // Two booleans split by a pipe, invoice first and pro forma second, so
                            // SHOWGRATUITY=true|false shows it on invoices only. With any other
                            // number of parts both keep their default of true. A part that does
                            // not parse sets its flag to false.
                            string[] _gratIniVals = _sCurString.Replace("SHOWGRATUITY=", "").Split('|');
                            if (_gratIniVals != null && _gratIniVals.Length == 2)
                            {
                                bool.TryParse(_gratIniVals[0], out _rec.ShowGratuityInvoice);
                                bool.TryParse(_gratIniVals[1], out _rec.ShowGratuityProForma);
                            }
                        }
                        else if (_sCurString.ToUpper().Contains("SHOWSIGNATURE"))
                        {
                            // The same pipe format for signatures.
                            string[] _gratIniVals = _sCurString.Replace("SHOWSIGNATURE=", "").Split('|');
                            if (_gratIniVals != null && _gratIniVals.Length == 2)
                            {
                                bool.TryParse(_gratIniVals[0], out _rec.ShowSignatureInvoice);
                                bool.TryParse(_gratIniVals[1], out _rec.ShowSignatureProForma);
                            }
                        }
                        else if (_sCurString.ToUpper().Contains("FOOTERINVOICE"))
                            _rec.FooterInvoice = _sCurString.Replace("FOOTERINVOICE=", "").Trim().Replace("<br/>", "\n");
                        else if (_sCurString.ToUpper().Contains("FOOTERPROFORMA"))
                            _rec.FooterProForma = _sCurString.Replace("FOOTERPROFORMA=", "").Trim().Replace("<br/>", "\n");
                        else if (_sCurString.ToUpper().Contains("EnablePlateControl=".ToUpper()))
                            _rec.EnablePlateControl = Convert.ToBoolean(_sCurString.Replace("EnablePlateControl=".ToUpper(), "").Trim());
                        else if (_sCurString.ToUpper().Contains("OpenCashDrawerAllPayments=".ToUpper()))
                            _rec.OpenCashDrawerAllPayments = Convert.ToBoolean(_sCurString.Replace("OpenCashDrawerAllPayments=".ToUpper(), ""));
                        else if (_sCurString.ToUpper().Contains("DefaultPaymentDeviceID=".ToUpper()))
                            _rec.DefaultPaymentDeviceID = Convert.ToInt32(_sCurString.Replace("DefaultPaymentDeviceID=".ToUpper(), ""));
                        else if (_sCurString.ToUpper().Contains("PRINTLOCAL="))
                            _rec.PrintLocal = Convert.ToBoolean(_sCurString.Replace("PRINTLOCAL=", ""));
                        else if (_sCurString.ToUpper().Contains("TAKEOUTSREQUIRECONTACTDETAILS="))
                            _rec.TakeoutsRequireContactDetails = Convert.ToBoolean(_sCurString.Replace("TAKEOUTSREQUIRECONTACTDETAILS=", ""));
                        else if (_sCurString.ToUpper().Contains("ZAPPERSITEID="))
                            _rec.ZapperSiteID = Convert.ToInt64(_sCurString.Replace("ZapperSiteID=", ""));
                        else if (_sCurString.ToUpper().Contains("SCALEPORT="))
                            _rec.ScalePort = _sCurString.Replace("ScalePort=", "");
                        _sCurString = _sr.ReadLine();
                    }
                }
            }
            // When the file did not exclude the reservation system, it is excluded when
            // DBServer.MayExecuteApp is false for both 2 and 128.
            if (!_rec.ExcludeResSystem)
                _rec.ExcludeResSystem = !(DBServer.MayExecuteApp(2) || DBServer.MayExecuteApp(128));

            // An exclusion stands only if the venue has no remote reservation address. With an IP
            // address set, ExcludeResSystem ends up false.
            if (_rec.ExcludeResSystem)
                _rec.ExcludeResSystem = (ActiveVenuePOSRemoteRes.IPAddress == null || String.IsNullOrEmpty(ActiveVenuePOSRemoteRes.IPAddress.ToString()));
            return _rec;
        }

        /// <summary>
        /// Valid when the active terminal has a number and a positive rate name ID. Can also tell
        /// the user to pick a terminal.
        /// </summary>
        public static bool CheckPOSTerminalInfo(bool pShowError)
        {
            bool _bInvalid = false;
            if (String.IsNullOrEmpty(ActiveTerminal.TerminalNo)) { _bInvalid = true; }
            if (ActiveTerminal.RateNameID <= 0) { _bInvalid = true; }
            if (_bInvalid && pShowError)
                MessageBox.Show("Please select a terminal !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return !_bInvalid;
        }

        /// <summary>
        /// Entry 0 is the overall switch: with pCheckStatus its Active flag is returned. Otherwise
        /// the result is true when any later entry is active, and entry 0 is ignored.
        /// </summary>
        public static bool AutomateCorrespondenceActive(bool pCheckStatus)
        {
            if (mAutomateCorrespondence != null && mAutomateCorrespondence.Count > 0)
            {
                if (pCheckStatus)
                {
                    return mAutomateCorrespondence[0].Active;
                }
                for (int i = 1; i < mAutomateCorrespondence.Count; i++)
                {
                    if (mAutomateCorrespondence[i].Active)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Derives the tax-inclusive price and gross profit from an exclusive price. Example:
        /// exclusive 100, cost 60 and tax 15% give inclusive 115, profit 40 and margin 40%.
        /// </summary>
        public static CalculationType CalculateAmountsFromPriceExcl(decimal pPriceExcl, decimal pCostPrice, decimal pTaxPercentage, bool pIsTaxable)
        {
            CalculationType _rec = new CalculationType();
            try
            {
                _rec.mPriceExcl = pPriceExcl;
                if (pIsTaxable)
                    _rec.mPriceIncl = _rec.mPriceExcl * (1 + (pTaxPercentage / 100));
                else
                    _rec.mPriceIncl = _rec.mPriceExcl;
                _rec.mGpAmount = _rec.mPriceExcl - pCostPrice;
                // An exclusive price of 0 makes this divide by zero, and the catch then sets every
                // figure to zero.
                _rec.mGpPercentage = (_rec.mGpAmount / _rec.mPriceExcl) * 100;
            }
            catch
            {
                _rec.mGpAmount = 0;
                _rec.mGpPercentage = 0;
                _rec.mPriceExcl = 0;
                _rec.mPriceIncl = 0;
            }
            return _rec;
        }

        /// <summary>
        /// Works back from an inclusive price. Example: 115 at 15% tax gives exclusive 100, and
        /// with cost 60 a profit of 40 and a margin of 40%.
        /// </summary>
        public static CalculationType CalculateAmountsFromPriceIncl(decimal pPriceIncl, decimal pCostPrice, decimal pTaxPercentage, bool pIsTaxable)
        {
            CalculationType _rec = new CalculationType();
            try
            {
                _rec.mPriceIncl = pPriceIncl;
                // A cost of zero or less is replaced by 0.0001, so the profit comes out just below
                // the exclusive price.
                if (pCostPrice <= 0)
                    pCostPrice = (decimal)0.0001;
                if (pIsTaxable)
                    _rec.mPriceExcl = pPriceIncl / (1 + (pTaxPercentage / 100));
                else
                    _rec.mPriceExcl = _rec.mPriceIncl;
                _rec.mGpAmount = _rec.mPriceExcl - pCostPrice;
                _rec.mGpPercentage = (_rec.mGpAmount / _rec.mPriceExcl) * 100;
            }
            catch
            {
                _rec.mGpAmount = 0;
                _rec.mGpPercentage = 0;
                _rec.mPriceExcl = 0;
                _rec.mPriceIncl = 0;
            }
            return _rec;
        }

        /// <summary>
        /// Sets the price from a target margin on the exclusive price. Example: 40% on cost 60
        /// gives exclusive 100 and, at 15% tax, inclusive 115.
        /// </summary>
        public static CalculationType CalculateAmountsFromGpPercent(decimal pGpPercent, decimal pCostPrice, decimal pTaxPercentage, bool pIsTaxable)
        {
            CalculationType _rec = new CalculationType();
            // Clamping below 100 keeps the divisor 100 - pGpPercent above zero.
            if (pGpPercent >= 100)
                pGpPercent = (decimal)99.9999;
            if (pCostPrice <= 0)
                pCostPrice = (decimal)0.0001;
            try
            {
                // cost / (100 - margin) × 100, for example 60 / 60 × 100 = 100.
                _rec.mPriceExcl = pCostPrice / (100 - pGpPercent) * 100;
                if (pIsTaxable)
                    _rec.mPriceIncl = _rec.mPriceExcl * (1 + (pTaxPercentage / 100));
                else
                    _rec.mPriceIncl = _rec.mPriceExcl;
                _rec.mGpAmount = _rec.mPriceExcl - pCostPrice;
            }
            catch
            {
                _rec.mGpAmount = 0;
                _rec.mGpPercentage = 0;
                _rec.mPriceIncl = 0;
                _rec.mPriceExcl = 0;
            }
            return _rec;
        }

        /// <summary>
        /// Adds a fixed profit to the cost. Example: cost 60 plus 40 gives exclusive 100 and a
        /// margin of 40%. A cost and profit that sum to zero reach the catch, which sets the
        /// figures to zero.
        /// </summary>
        public static CalculationType CalculateAmountsFromGpAmount(decimal pGpAmount, decimal pCostPrice, decimal pTaxPercentage, bool pIsTaxable)
        {
            CalculationType _rec = new CalculationType();
            try
            {
                _rec.mPriceExcl = pCostPrice + pGpAmount;
                if (pIsTaxable)
                    _rec.mPriceIncl = _rec.mPriceExcl * (1 + (pTaxPercentage / 100));
                else
                    _rec.mPriceIncl = _rec.mPriceExcl;
                _rec.mGpPercentage = (pGpAmount / _rec.mPriceExcl) * 100;
            }
            catch
            {
                _rec.mGpAmount = 0;
                _rec.mGpPercentage = 0;
                _rec.mPriceExcl = 0;
                _rec.mPriceIncl = 0;
            }
            return _rec;
        }

        /// <summary>
        /// Result holder for the four price calculators. All values are decimals holding money
        /// amounts or percentages.
        /// </summary>
        public struct CalculationType
        {
            public decimal mPriceIncl;
            public decimal mPriceExcl;
            public decimal mGpPercentage;
            public decimal mGpAmount;
            public decimal mCostPrice;
        }

        /// <summary>
        /// True when the database server's computer name equals this machine's name, ignoring case.
        /// </summary>
        public static bool IsServerPC()
        {
            return (string.Compare(SdlDB.DBServer.GetServerComputerName(), System.Environment.MachineName, true) == 0);
        }

        /// <summary>
        /// Bit test: true when any bit of pOption is set in pOptions.
        /// </summary>
        public static bool MayExecuteOption(int pOptions, ReplicateOptions pOption)
        {
            return ((pOptions & (int)pOption) != 0);
        }

        /// <summary>
        /// Whether a feature may run on this replication node. When it is refused and pShowMessage
        /// is true, an error is shown.
        /// </summary>
        public static bool MayExecuteOption(ReplicateOptions pOption, bool pShowMessage = true)
        {
            bool _bResult = true;
            // Without replication (prefix 0 or less), every feature is allowed.
            if (!IsSymDSActive())
                return _bResult;
            switch (mActiveVenueIDPrefix)
            {
                case 1:
                    _bResult = ((mActiveVenueReplicateOptionsMaster & (int)pOption) != 0);
                    break;
                case 2:
                    _bResult = ((mActiveVenueReplicateOptionsSlave1 & (int)pOption) != 0);
                    break;
                case 3:
                    _bResult = ((mActiveVenueReplicateOptionsSlave2 & (int)pOption) != 0);
                    break;
                default:
                    _bResult = false;
                    break;
            }
            if (!_bResult)
            {
                if (pShowMessage)
                    MessageBox.Show("Feature disabled under current replication setup !\n\nPlease execute it on the Master database.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return _bResult;
        }

        /// <summary>
        /// Fills a message template from the reservation and its main contact, then sends it to the
        /// contact's mobile number through DBServer. Nothing is sent when the reservation, contact
        /// or mobile number is missing. Exceptions are written to the system log.
        /// </summary>
        public static bool SendSMS(SdhReservation pRes, string pMessage)
        {
            try
            {
                if (pRes == null)
                    return false;
                SdlContact _mainContact = GetReservationMainContact(pRes);
                if (_mainContact == null)
                    return false;
                if (string.IsNullOrEmpty(_mainContact.TelNumberCell))
                    return false;
                pMessage = pMessage.Replace("#Firstname", _mainContact.Firstname);
                pMessage = pMessage.Replace("#Lastname", _mainContact.Lastname);
                pMessage = pMessage.Replace("#RoomType", GetProductTypeNameFromProductID(pRes.ProductID));
                // #Room is replaced after #RoomType because it is a prefix of it. Swapping the two
                // lines would turn #RoomType into the room name followed by Type.
                pMessage = pMessage.Replace("#Room", GetProductName(pRes.ProductID));
                pMessage = pMessage.Replace("#Arrival", pRes.DateArrival.ToString("dd/MM/yyyy"));
                pMessage = pMessage.Replace("#Departure", pRes.DateDeparture.ToString("dd/MM/yyyy"));
                // Nights are whole days between arrival and departure; for example, the 1st to the
                // 4th gives 3.
                pMessage = pMessage.Replace("#Nights", (pRes.DateDeparture - pRes.DateArrival).Days.ToString());
                pMessage = pMessage.Replace("#ETA", pRes.ETA);
                pMessage = pMessage.Replace("#ETD", pRes.ETD);

                // The message and the recipient start from templates loaded through DBServer;
                // fixed sender settings follow.
                SMSMessage _msg = SdlDB.DBServer.LoadSMSMessage();
                _msg.customerIDField = "Lordalia CRM";
                _msg.senderNameField = DisplayName(ActiveUser.UserID);
                _msg.senderEMailField = "sms.sender@mail.example";
                _msg.senderIDField = "";
                _msg.sMSCIDField = "";
                _msg.passwordField = "<SMS_PASSWORD>";
                _msg.appNameField = "Lordalia CRM";
                _msg.appVersionField = "1.0";
                _msg.appBuildField = "199";
                _msg.typeField = 0;
                _msg.toSendDateField.Add(new TimeSpan(0));
                _msg.dataHeaderField = "";
                _msg.dataEncodingField = "A";
                _msg.dataClassField = "1";
                _msg.tTLField = 6;
                _msg.dataField = pMessage.Trim();
                _msg.recipientField = new List<SMSRecipient>();
                _msg.recipientField.Add(SdlDB.DBServer.LoadSMSRecipient());
                _msg.recipientField[0].nameField = _mainContact.Firstname + " " + _mainContact.Lastname;
                _msg.recipientField[0].mobileField = _mainContact.TelNumberCell;
                _msg.recipientField[0].seq_NoField = 1;
                // The send is logged against the active user with the recipient's name and number.
                SdlDB.DBServer.SendSMS(_msg, ActiveUserID, _msg.recipientField[0].nameField, _msg.recipientField[0].mobileField);
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, SdlDB.LogType.System);
            }
            return false;
        }

        /// <summary>
        /// Returns the contact whose ID equals the reservation's ContactID, or else the first
        /// contact. With no contacts, it returns whatever DBServer.LoadContact gives for ID -1.
        /// </summary>
        public static SdlContact GetReservationMainContact(SdhReservation pRes)
        {
            if (pRes.Contacts == null || pRes.Contacts.Count <= 0)
                return SdlDB.DBServer.LoadContact(-1);
            for (int i = 0; i < pRes.Contacts.Count; i++)
            {
                if (pRes.Contacts[i].ContactID == pRes.ContactID)
                    return pRes.Contacts[i];
            }
            return pRes.Contacts[0];
        }

        /// <summary>
        /// Measurement type of a cached product, or Unit when the product is not found.
        /// </summary>
        public static MeasurementTypes GetProductMeasurementType(int pProductID)
        {
            // Reading Products loads mProducts when it is empty, which is why the loop then walks
            // the field directly. Many helpers below use this pattern.
            if (Products != null)
                foreach (SdhProduct _m in mProducts)
                {
                    if (_m.ProductID == pProductID)
                        return (MeasurementTypes)_m.MeasurementTypeID;
                }
            return MeasurementTypes.Unit;
        }

        public static string GetProductMeasurementTypeString(int pProductID)
        {
            if (Products != null)
                foreach (SdhProduct _m in mProducts)
                {
                    if (_m.ProductID == pProductID)
                        return GetProductMeasurementTypeString(_m);
                }
            return "Units";
        }

        /// <summary>
        /// Base unit names for stored quantities: ml for volume, mg for weight, and Units for unit
        /// products, unsaved products and unknown types.
        /// </summary>
        public static string GetProductMeasurementTypeString(SdhProduct pProduct)
        {
            if (pProduct.ProductID > 0)
            {
                switch ((MeasurementTypes)pProduct.MeasurementTypeID)
                {
                    case MeasurementTypes.Unit:
                        return "Units";
                    case MeasurementTypes.Volume:
                        return "ml";
                    case MeasurementTypes.Weight:
                        return "mg";
                }
            }
            return "Units";
        }

        /// <summary>
        /// Returns -1 when the product is not cached.
        /// </summary>
        public static int GetProductSubCategory(int pProductID)
        {
            if (Products != null)
                foreach (SdhProduct _m in mProducts)
                {
                    if (_m.ProductID == pProductID)
                        return _m.SubCategoryID;
                }
            return -1;


        }
        /// <summary>
        /// True for a fixed set of channel IDs; false for every other value, including zero and
        /// negatives.
        /// </summary>
        public static bool IsOnlineChannel(int pChannelID)
        {
            if (pChannelID <= 0)
                return false;
            if (pChannelID == 11)
                return true;
            if (pChannelID == 12)
                return true;
            if (pChannelID == 42)
                return true;
            if (pChannelID == 52)
                return true;
            if (pChannelID == 84)
                return true;
            if (pChannelID == 156)
                return true;
            if (pChannelID == 157)
                return true;
            if (pChannelID == 293)
                return true;
            if (pChannelID == 494)
                return true;
            if (pChannelID == 493)
                return true;
            if (pChannelID == 492)
                return true;
            if (pChannelID == 495)
                return true;
            if (pChannelID == 512)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Looks up the product's type and asks whether that type is accommodation; unknown
        /// products are not.
        /// </summary>
        public static bool IsAccommodation(int pProdID)
        {
            if (Products != null)
                foreach (SdhProduct _m in mProducts)
                {
                    if (_m.ProductID == pProdID)
                        return IsTypeAccommodation(_m.ProductTypeID);
                }
            return false;
        }

        /// <summary>
        /// False for types that are not cached.
        /// </summary>
        public static bool IsTypeAccommodation(int pProductTypeID)
        {
            if (ProductTypes != null)
                foreach (SdhProductType _m in mProductTypes)
                {
                    if (_m.ProductTypeID == pProductTypeID)
                        return _m.ProductTypeType == ProductTypeTypes.IsAccommodation;
                }
            return false;
        }

        /// <summary>
        /// Whether an expense type is shown as a refund. It reads mExpenseTypes directly without
        /// loading it.
        /// </summary>
        public static bool IsRefund(int expID)
        {
            foreach (SdlExpenseType _m in mExpenseTypes)
            {
                if (_m.ExpenseTypeID == expID)
                    return _m.ShowAsRefund;
            }
            return false;
        }

        public static bool IsNonAccommodation(int pProdID)
        {
            if (Products != null)
            {
                foreach (SdhProduct _m in mProducts)
                {
                    if (_m.ProductID == pProdID)
                        return IsTypeNonAccommodation(_m.ProductTypeID);
                }
            }
            return false;
        }

        public static bool IsTypeNonAccommodation(int pProductTypeID)
        {
            if (ProductTypes != null)
                foreach (SdhProductType _m in mProductTypes)
                {
                    if (_m.ProductTypeID == pProductTypeID)
                        return _m.ProductTypeType == ProductTypeTypes.NonAccommodation;
                }
            return false;
        }

        /// <summary>
        /// Unknown, non-positive or uncached type IDs default to IsAccommodation.
        /// </summary>
        public static ProductTypeTypes GetProductTypesType(int prodTypeID)
        {
            if (ProductTypes != null && prodTypeID > 0)
                foreach (SdhProductType _m in mProductTypes)
                {
                    if (_m.ProductTypeID == prodTypeID)
                        return _m.ProductTypeType;
                }
            return ProductTypeTypes.IsAccommodation;
        }

        /// <summary>
        /// True when at least one visible product has an accommodation type.
        /// </summary>
        public static bool AccommodationExists()
        {
            if (Products == null)
                return false;
            foreach (SdhProduct _p in mProducts)
            {
                if (IsTypeAccommodation(_p.ProductTypeID))
                    if (!_p.IsHidden)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Reads mProducts directly, so it returns false while products are not loaded.
        /// AccommodationExists, by contrast, loads them.
        /// </summary>
        public static bool ConferenceExists()
        {
            if (mProducts == null)
                return false;
            foreach (SdhProduct _p in mProducts)
            {
                if (IsTypeConference(_p.ProductTypeID))
                    if (!_p.IsHidden)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Compares names after trimming both sides, case-sensitively. Returns -1 for empty input
        /// or no match.
        /// </summary>
        public static int GetProductID(string pName)
        {
            if (String.IsNullOrEmpty(pName)) { return -1; }
            if (Products != null)
            {
                foreach (SdhProduct _Prod in mProducts)
                {
                    if (pName.Trim() == _Prod.Name.Trim())
                        return _Prod.ProductID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first active accommodation product of the type that has no reservations in
        /// the period, or -1.
        /// </summary>
        public static int GetFirstAvailableRoom(int pProductTypeID, DateTime pArrival, DateTime pDeparture)
        {
            int iReturn = -1;
            List<int> _iResByProd = SdlDB.DBServer.CountReservationsOnAllProducts(pArrival, pDeparture, "", "", -1);
            List<int> _iFilterResByProd = _iResByProd;
            if (_iResByProd != null && _iFilterResByProd != null)
            {
                for (int i = 0; i < _iFilterResByProd.Count; i++)
                {
                    // The counts list is paired with mProducts by position.
                    // DBServer.CountReservationsOnAllProducts must therefore return one count per
                    // cached product, in the same order.
                    if (i < mProducts.Count)
                        if (mProducts[i].ProductTypeID == pProductTypeID)
                            if (_iFilterResByProd[i] == 0)
                                if (IsAccommodation(mProducts[i].ProductID) && mProducts[i].IsActive)
                                {
                                    iReturn = mProducts[i].ProductID;
                                    break;
                                }
                }
            }
            return iReturn;
        }

        public static bool IsConference(int pProdID)
        {
            if (Products != null)
                foreach (SdhProduct _m in mProducts)
                {
                    if (_m.ProductID == pProdID)
                        return IsTypeConference(_m.ProductTypeID);
                }
            return false;
        }

        public static bool IsTypeConference(int pProductTypeID)
        {
            if (ProductTypes != null)
                foreach (SdhProductType _m in mProductTypes)
                {
                    if (_m.ProductTypeID == pProductTypeID)
                        return _m.ProductTypeType == ProductTypeTypes.IsConference;
                }
            return false;
        }

        /// <summary>
        /// Whether the product's type is flagged as 24-hour; false for unknown products.
        /// </summary>
        public static bool Is24Hours(int pProdID)
        {
            if (Products != null)
                foreach (SdhProduct _m in mProducts)
                {
                    if (_m.ProductID == pProdID)
                        return IsType24Hours(_m.ProductTypeID);
                }
            return false;
        }

        public static bool IsType24Hours(int pProductTypeID)
        {
            if (ProductTypes != null)
                foreach (SdhProductType _m in mProductTypes)
                {
                    if (_m.ProductTypeID == pProductTypeID)
                        return _m.Is24Hours;
                }
            return false;
        }

        /// <summary>
        /// Unknown products, and products whose type is not cached, count as blocked.
        /// </summary>
        public static bool IsInternetBlocked(int prodID)
        {
            if (Products != null)
            {
                foreach (SdhProduct _p in mProducts)
                    if (_p.ProductID == prodID)
                    {
                        foreach (SdhProductType _pt in mProductTypes)
                        {
                            if (_pt.ProductTypeID == _p.ProductTypeID)
                                return _pt.IsInternetBlocked;
                        }
                        break;
                    }
            }
            return true;
        }

        public static string GetProductDescription(int prodID)
        {
            if (Products != null && prodID > 0)
                foreach (SdhProduct _p in mProducts)
                {
                    if (prodID == _p.ProductID)
                        return _p.Description;
                }
            return "";
        }

        public static int GetProductTypeID(int prodID)
        {
            if (Products != null && prodID > 0)
                foreach (SdhProduct _p in mProducts)
                {
                    if (prodID == _p.ProductID)
                        return _p.ProductTypeID;
                }
            return -1;
        }

        public static string GetReportPath()
        {
            return GetReportPath(-1);
        }

        /// <summary>
        /// Report folder for a product. It starts from the default path, or from the type's custom
        /// path when UseCustomReport is on and a path is set, and then appends Custom\.
        /// </summary>
        public static string GetReportPath(int prodID)
        {
            int _iProdTypeID = GetProductTypeID(prodID);
            string _sRetReportPath = SdlDB.DefaultReportsPath;
            if (ProductTypes != null && _iProdTypeID > 0)
                foreach (SdhProductType _pt in mProductTypes)
                {
                    if (_iProdTypeID == _pt.ProductTypeID)
                    {
                        if (!_pt.UseCustomReport)
                            break;
                        _sRetReportPath = String.IsNullOrEmpty(_pt.CustomReportPath) ? SdlDB.DefaultReportsPath : _pt.CustomReportPath;
                        break;
                    }
                }
            // Example: a default of D:\Reports\ becomes D:\Reports\Custom\, and in CMS
            // D:\Reports\Custom\CMS\ when that folder exists. The base path must end with a
            // backslash for the parts to join correctly.
            _sRetReportPath += "Custom\\";
            if (SdlDB.CurrentApp == ShAppTypes.CMS && Directory.Exists(_sRetReportPath + "CMS\\"))
                _sRetReportPath += "CMS\\";
            return _sRetReportPath;
        }

        public static string GetPrinter(int prodTypeID)
        {
            if (ProductTypes != null && prodTypeID > 0)
                foreach (SdhProductType _pt in mProductTypes)
                {
                    if (prodTypeID == _pt.ProductTypeID)
                        return _pt.Printer;
                }
            return "";
        }

        public static string GetProductTypeDescription(int prodTypeID)
        {
            if (ProductTypes != null && prodTypeID > 0)
                foreach (SdhProductType _pt in mProductTypes)
                {
                    if (prodTypeID == _pt.ProductTypeID)
                        return _pt.Description;
                }
            return "";
        }

        /// <summary>
        /// Adds a type to the cache only; it is not saved.
        /// </summary>
        public static bool AddProductType(SdhProductType productType)
        {
            if (ProductTypes == null)
                return false;
            // Builds a new list rather than adding in place, so a list reference taken from
            // ProductTypes earlier does not see the new type.
            SdhProductType[] _Types = new SdhProductType[mProductTypes.Count + 1];
            Array.Copy(mProductTypes.ToArray(), _Types, mProductTypes.Count);
            _Types[mProductTypes.Count] = productType;
            mProductTypes = _Types.ToList();
            return true;
        }

        public static SdhProductType GetProductType(int prodTypeID)
        {
            if (ProductTypes != null && prodTypeID > 0)
                foreach (SdhProductType _pt in mProductTypes)
                {
                    if (prodTypeID == _pt.ProductTypeID)
                        return _pt;
                }
            return null;
        }

        /// <summary>
        /// Product type of a product ID; null for unknown products or types.
        /// </summary>
        public static SdhProductType GetProductType2(int prodID)
        {
            if (Products != null && prodID > 0)
            {
                foreach (SdhProduct _p in mProducts)
                    if (prodID == _p.ProductID)
                    {
                        foreach (SdhProductType _pt in mProductTypes)
                        {
                            if (_p.ProductTypeID == _pt.ProductTypeID)
                                return _pt;
                        }
                        break;
                    }
            }
            return null;
        }

        public static string GetProductTypeNameFromProductID(int prodID)
        {
            return GetProductTypeName(prodID, -1);
        }

        public static string GetProductTypeNameFromProductTypeID(int prodTypeID)
        {
            return GetProductTypeName(-1, prodTypeID);
        }

        /// <summary>
        /// A positive product ID takes precedence; the type ID is used only when the product ID is
        /// zero or less. Returns an empty string when nothing matches.
        /// </summary>
        private static string GetProductTypeName(int prodID, int prodTypeID)
        {
            if (prodID > 0)
            {
                if (Products != null && prodID > 0)
                {
                    foreach (SdhProduct _p in mProducts)
                        if (prodID == _p.ProductID)
                        {
                            foreach (SdhProductType _pt in mProductTypes)
                            {
                                if (_p.ProductTypeID == _pt.ProductTypeID)
                                    return _pt.Name;
                            }
                            break;
                        }
                }
            }
            else if (prodTypeID > 0)
            {
                if (mProductTypes != null && prodTypeID > 0)
                    foreach (SdhProductType _pt in mProductTypes)
                    {
                        if (_pt.ProductTypeID == prodTypeID)
                            return _pt.Name;
                    }
            }
            return "";
        }

        /// <summary>
        /// Maximum occupancy of a type, defaulting to 2 when the type is unknown.
        /// </summary>
        public static int GetMaxPax(int prodTypeID)
        {
            if (ProductTypes != null && prodTypeID > 0)
                foreach (SdhProductType _pt in mProductTypes)
                {
                    if (prodTypeID == _pt.ProductTypeID)
                        return _pt.MaxPax;
                }
            return 2;
        }

        public static string GeteResRoomCode(int prodTypeID)
        {
            if (ProductTypes != null && prodTypeID > 0)
                foreach (SdhProductType _pt in mProductTypes)
                {
                    if (prodTypeID == _pt.ProductTypeID)
                        return _pt.eResRoomCode;
                }
            return "";
        }

        public static string GetIn1RoomCode(int prodTypeID)
        {
            if (ProductTypes != null && prodTypeID > 0)
                foreach (SdhProductType _pt in mProductTypes)
                {
                    if (prodTypeID == _pt.ProductTypeID)
                        return _pt.In1RoomCode;
                }
            return "";
        }

        /// <summary>
        /// First cached product with this ID, or null.
        /// </summary>
        public static SdhProduct GetProduct(int prodID)
        {
            if (Products != null && prodID > 0)
            {
                List<SdhProduct> _lProducts = mProducts.Where(P => P.ProductID == prodID).ToList();
                if (_lProducts != null && _lProducts.Count > 0)
                    return _lProducts[0];
            }
            return null;
        }

        /// <summary>
        /// True when any terminal's category/storage/printer list pairs this product type with this
        /// storage area.
        /// </summary>
        public static bool IsCategoryAndStorageLinkedToTerminal(int pProductTypeID, int pStorageAreaID)
        {
            if (Terminals == null)
                return false;

            return Terminals.Any((t1) => t1.CategoryStoragePrinterList.Any((t) => (t.CategoryID == pProductTypeID && t.StorageAreaID == pStorageAreaID)));
        }

        /// <summary>
        /// Splits a fractional stock quantity into whole units of the product plus a count of its
        /// small-unit product. Only pSmallProdUnits changes, to zero, when the quantity is whole,
        /// the product has no small-unit product, or that product has no positive sales quantity.
        /// pSmallProduct is loaded only when the caller passes null, so it can be reused across
        /// calls.
        /// </summary>
        public static void doStockProductFractionUnits(SdhProduct pProduct, ref decimal pProdUnits, ref decimal pSmallProdUnits, ref SdhProduct pSmallProduct)
        {
            pSmallProdUnits = 0;
            if ((pProdUnits % 1) != 0 && pProduct.SmallUnitsProductID > 0)
            {
                if (pSmallProduct == null)
                    pSmallProduct = SdlCache.GetProduct(pProduct.SmallUnitsProductID);
                if (pSmallProduct != null && pSmallProduct.SalesQuantity > 0)
                {
                    // The fraction is turned into base units using the product's sales quantity,
                    // or else 1000 for volume, 1 000 000 for weight and 1 otherwise, then divided
                    // by the small product's size. Example: 2.5 of a 750 ml product with a 250 ml
                    // small product gives 0.5 × 750 = 375, which is 1.5 small units, and 2 whole
                    // units.
                    pSmallProdUnits = Math.Round((pProdUnits - (int)pProdUnits) * (pProduct.SalesQuantity > 0 ? pProduct.SalesQuantity : (pProduct.MeasurementTypeID == (int)MeasurementTypes.Volume ? 1000 : (pProduct.MeasurementTypeID == (int)MeasurementTypes.Weight ? 1000000 : 1))), 15) / pSmallProduct.SalesQuantity;
                    pProdUnits = Decimal.Truncate(pProdUnits);
                }
            }
        }

        /// <summary>
        /// The barcode comparison ignores case and surrounding spaces. Returns -1 for empty input
        /// or no match.
        /// </summary>
        public static int GetProductIDFromBarCode(string pBarCode)
        {
            if (String.IsNullOrEmpty(pBarCode))
            {
                return -1;
            }
            if (Products != null)
            {
                foreach (SdhProduct _Prod in mProducts)
                {
                    if (pBarCode.ToUpper().Trim() == _Prod.BarCode.ToUpper().Trim())
                        return _Prod.ProductID;
                }
            }
            return -1; 
        }

        /// <summary>
        /// Looks for a scale barcode first, then for an ordinary barcode match. Returns null when
        /// neither finds a product.
        /// </summary>
        public static SdhProduct GetProductFromBarCode(string pBarCode, int pEANCode)
        {
            if (String.IsNullOrEmpty(pBarCode))
            {
                return null;
            }
            if (Products != null)
            {
                
                // A code longer than six characters that starts with the EAN prefix is read as a
                // scale label, and the four characters at positions 2 to 5 give the scale product
                // ID. Example: prefix 20 and code 2001234567890 give 0123, so ScaleProductID 123.
                if (pBarCode.Length > 6 && pBarCode.StartsWith(pEANCode.ToString()))
                {
                    int productID = -1;
                    if (Int32.TryParse(pBarCode.Substring(2, 4), out productID))
                    {
                        foreach (SdhProduct _p in mProducts)
                        {
                            if (productID == _p.ScaleProductID)
                                return _p;
                        }
                            
                    }

                }
                // No scale match, or not a scale code: fall back to comparing the whole barcode.
                foreach (SdhProduct _Prod in mProducts)
                {
                    if (pBarCode.ToUpper().Trim() == _Prod.BarCode.ToUpper().Trim())
                        return _Prod;
                }
            }
            return null;
        }

        public static string GetProductName(int prodID)
        {
            if (Products != null && prodID > 0)
                foreach (SdhProduct _p in mProducts)
                {
                    if (prodID == _p.ProductID)
                        return _p.Name;
                }
            return "";
        }

        /// <summary>
        /// Finds or creates a product named pName for POS sales and returns its ID. Returns -1 when
        /// the Point of Sale type is missing or the save fails.
        /// </summary>
        public static int GetPOSProductID(string pName)
        {
            int iReturn = -1;
            if (ProductTypes == null)
                return iReturn;

            if (Products == null)
                return iReturn;

            foreach (SdhProduct _prod in mProducts)
            {
                // An existing product must have both its name and its description equal to pName,
                // case-sensitively.
                if (_prod.Name == pName && _prod.Description == pName)
                    return _prod.ProductID;
            }

            int iPosTypeID = -1;
            string _sqlQuery;
            // The type is found by reading SdlProductTypes straight from the database, not from
            // the type cache, and matching the exact name Point of Sale.
            _sqlQuery = @"SELECT Name, ProductTypeID FROM SdlProductTypes";
            DataTable _dt1 = GetDataSetTable(DBServer.GetDataSet1(_sqlQuery));
            foreach (DataRow _dr1 in _dt1.Rows)
            {
                if (SQLGetString(_dr1.ItemArray[0]) == "Point of Sale")
                {
                    iPosTypeID = SQLGetId(_dr1.ItemArray[1]);
                    break;
                }
            }
            if (iPosTypeID > 0)
            {
                SdhProduct _newProd = DBServer.LoadProduct2();
                _newProd.Name = pName;
                _newProd.Description = pName;
                _newProd.ProductTypeID = iPosTypeID;
                _newProd.VenueID = ActiveVenueID;
                if (DBServer.SaveProduct(ref _newProd))
                {
                    mProducts.Add(_newProd);
                    iReturn = _newProd.ProductID;
                    Products.Add(_newProd);
                }
            }
            return iReturn;
        }

        /// <summary>
        /// Finds an expense type by name ignoring case, or creates one. Returns -1 for empty or
        /// blank names.
        /// </summary>
        public static int GetPOSExpenseTypeID(string pExpense)
        {
            if (String.IsNullOrEmpty(pExpense) || String.IsNullOrEmpty(pExpense.Trim()))
                return -1;

            SdlExpenseType _newExp;
            if (mExpenseTypes != null)
            {
                _newExp = mExpenseTypes.Find(E => E.Name.ToUpper() == pExpense.ToUpper());
                if (_newExp != null && _newExp.ExpenseTypeID > 0)
                    return _newExp.ExpenseTypeID;
            }


            // The new type is saved and the whole list reloaded. The ID returned is the one set on
            // the saved object.
            _newExp = DBServer.LoadExpenseType();
            _newExp.Name = pExpense;
            DBServer.SaveExpenseType(ref _newExp);
            mExpenseTypes = DBServer.LoadAllExpenseTypes();
            return _newExp.ExpenseTypeID;
        }

        /// <summary>
        /// Finds or creates a spa product. If no type named spa exists, in any case, a Spa product
        /// type is created as well. ProdTypeID reports the type used, or -1 when there is none.
        /// </summary>
        public static int GetSpaProductID(String pName, out Int32 ProdTypeID)
        {
            int iReturn = -1;
            ProdTypeID = -1;
            if (ProductTypes == null)
                return iReturn;

            if (Products == null)
                return iReturn;

            foreach (SdhProduct _prod in mProducts)
            {
                if (_prod.Name == pName && _prod.Description == pName)
                    return _prod.ProductID;
            }

            foreach (SdhProductType _Type in mProductTypes)
            {
                if (_Type.Name.ToUpper() == "SPA")
                {
                    ProdTypeID = _Type.ProductTypeID;
                    break;
                }
            }

            if (ProdTypeID <= 0)
            {
                SdhProductType _newProdType = DBServer.LoadProductType();
                _newProdType.Name = "Spa";
                _newProdType.Description = "Spa";
                _newProdType.VenueID = ActiveVenueID;
                if (DBServer.SaveProductType(ref _newProdType))
                {
                    mProductTypes.Add(_newProdType);
                    ProdTypeID = _newProdType.ProductTypeID;
                }
            }

            if (ProdTypeID > 0)
            {
                SdhProduct _newProd = DBServer.LoadProduct2();
                _newProd.Name = pName;
                _newProd.Description = pName;
                _newProd.ProductTypeID = ProdTypeID;
                _newProd.VenueID = ActiveVenueID;
                if (DBServer.SaveProduct(ref _newProd))
                {
                    mProducts.Add(_newProd);
                    iReturn = _newProd.ProductID;
                }
            }
            return iReturn;
        }

        /// <summary>
        /// Returns the ID of the first product with the same name, whatever its type. Otherwise
        /// saves a new product of the given type and adds it to a copied cache list. Returns -1 for
        /// a non-positive type ID or a failed save.
        /// </summary>
        public static int CreateProductID(string pName, string pDesc, int pTypeID)
        {
            int iReturn = -1;

            if (pTypeID <= 0)
                return iReturn;

            if (ProductTypes == null)
                return iReturn;

            if (Products == null)
                return iReturn;

            foreach (SdhProduct _m in mProducts)
            {
                if (_m.Name == pName)
                    return _m.ProductID;
            }

            SdhProduct _newProd = DBServer.LoadProduct2();
            _newProd.Name = pName;
            // An empty description is stored as Unknown.
            _newProd.Description = String.IsNullOrEmpty(pDesc) ? "Unknown" : pDesc;
            _newProd.ProductTypeID = pTypeID;
            _newProd.VenueID = ActiveVenueID;
            if (DBServer.SaveProduct(ref _newProd))
            {
                SdhProduct[] _Prods = new SdhProduct[mProducts.Count + 1];
                Array.Copy(mProducts.ToArray(), _Prods, mProducts.Count);
                _Prods[mProducts.Count] = _newProd;
                mProducts = _Prods.ToList();
                iReturn = _newProd.ProductID;
            }
            return iReturn;
        }

        /// <summary>
        /// Finds a type by exact name or creates it. A new type is linked to the tax from
        /// GetDefaultTaxID before it is cached.
        /// </summary>
        public static int CreateProductTypeID(string pName)
        {
            int iReturn = -1;
            if (ProductTypes == null)
                return iReturn;

            foreach (SdhProductType _m in mProductTypes)
            {
                if (_m.Name == pName)
                    return _m.ProductTypeID;
            }

            SdhProductType _newProdType = DBServer.LoadProductType();
            _newProdType.Name = pName;
            _newProdType.Description = pName;
            _newProdType.VenueID = ActiveVenueID;
            if (DBServer.SaveProductType(ref _newProdType))
            {
                List<int> _lTaxIDs = new List<int>();
                _lTaxIDs.Add(GetDefaultTaxID());
                DBServer.PutTaxes(_newProdType.ProductTypeID, _lTaxIDs);
                SdhProductType[] _Types = new SdhProductType[mProductTypes.Count + 1];
                Array.Copy(mProductTypes.ToArray(), _Types, mProductTypes.Count);
                _Types[mProductTypes.Count] = _newProdType;
                mProductTypes = _Types.ToList();
                iReturn = _newProdType.ProductTypeID;
            }
            return iReturn;
        }

        /// <summary>
        /// Returns the product's Postings value, or an empty string when the product is unknown.
        /// </summary>
        public static string GetProductTellExt(int prodID)
        {
            if (Products != null && prodID > 0)
                foreach (SdhProduct _p in mProducts)
                {
                    if (prodID == _p.ProductID)
                        return _p.Postings;
                }
            return "";
        }

        public static int GetProductDisplaySequence(int prodID)
        {
            if (Products != null && prodID > 0)
                foreach (SdhProduct _p in mProducts)
                {
                    if (prodID == _p.ProductID)
                        return _p.DisplaySequence;
                }
            return 0;
        }

        /// <summary>
        /// Same default as GetProductTypesType: unknown products report IsAccommodation.
        /// </summary>
        public static ProductTypeTypes GetProductsProductTypeType(int prodID)
        {
            if (Products != null && prodID > 0)
            {
                foreach (SdhProduct _p in mProducts)
                    if (_p.ProductID == prodID)
                    {
                        foreach (SdhProductType _pt in mProductTypes)
                        {
                            if (_p.ProductTypeID == _pt.ProductTypeID)
                                return _pt.ProductTypeType;
                        }
                        break;
                    }
            }
            return ProductTypeTypes.IsAccommodation;
        }

        public static bool ActivateCheckInStatusOnProduct(int pProductID)
        {
            return ActivateStatusOnProduct(pProductID, true);
        }

        public static bool ActivateCheckOutStatusOnProduct(int pProductID)
        {
            return ActivateStatusOnProduct(pProductID, false);
        }

        /// <summary>
        /// Sets the product's status to the first cached status flagged OnCheckIn for check-in, or
        /// OnCheckOut for check-out, saves it, and on success reloads the whole product list.
        /// Returns false when statuses or products are not loaded, the product is unknown, no
        /// status has the flag, or the save fails.
        /// </summary>
        private static bool ActivateStatusOnProduct(int pProductID, bool pCheckIn)
        {
            bool _bActivated = false;
            if (mProductStatuses == null)
                return _bActivated;

            if (Products == null)
                return _bActivated;

            foreach (SdhProduct _prod in mProducts)
            {
                if (_prod.ProductID == pProductID)
                {
                    foreach (SdhProductStatus _prodStat in mProductStatuses)
                    {
                        if (pCheckIn)
                        {
                            // With pCheckIn true, statuses whose OnCheckIn is false are skipped.
                            if (_prodStat.OnCheckIn != pCheckIn)
                                continue;
                            _prod.ProductStatusID = _prodStat.ProductStatusID;
                            SdhProduct _saveProd = _prod;
                            _bActivated = DBServer.SaveProduct(ref _saveProd);
                            break;
                        }
                        else
                        {
                            if (_prodStat.OnCheckOut == !pCheckIn)
                            {
                                _prod.ProductStatusID = _prodStat.ProductStatusID;
                                SdhProduct _saveProd = _prod;
                                _bActivated = DBServer.SaveProduct(ref _saveProd);
                                break;
                            }
                        }
                    }
                    break;
                }
            }
            // The reload replaces mProducts, so a list reference taken earlier still points at the
            // old list.
            if (_bActivated)
                mProducts = DBServer.LoadAllProducts();
            return _bActivated;
        }

        public static string GetProductTypesName(int prodTypeID)
        {
            if (ProductTypes != null && prodTypeID > 0)
                foreach (SdhProductType _p in ProductTypes)
                {
                    if (prodTypeID == _p.ProductTypeID)
                        return _p.Name;
                }
            return "";
        }

        public static bool GetProductTypePOSBlocked(int prodTypeID)
        {
            if (ProductTypes != null && prodTypeID > 0)
                foreach (SdhProductType _p in ProductTypes)
                {
                    if (prodTypeID == _p.ProductTypeID)
                        return _p.BlockPOS;
                }
            return false;
        }

        /// <summary>
        /// Counts products that are active, visible and of an accommodation type.
        /// </summary>
        public static int CountActiveRooms()
        {
            int iCount = 0;
            if (Products != null)
                foreach (SdhProduct _m in mProducts)
                {
                    if (_m.IsActive && !_m.IsHidden && IsAccommodation(_m.ProductID))
                        iCount++;
                }
            return iCount;
        }

        public static decimal GetProductProfitMargin(int pProductID)
        {
            if (Products != null)
                foreach (SdhProduct _p in mProducts)
                {
                    if (_p.ProductID == pProductID)
                        return Convert.ToDecimal(_p.ProfitMargin);
                }
            return 0;
        }


        public static Dictionary<string, List<string>> LoadConfBookingIntervals(SdhProduct pProduct)
        {
            return LoadConfBookingIntervals(pProduct, string.Empty, string.Empty);
        }

        /// <summary>
        /// Builds the start and end times offered for booking a conference product, as HH:mm
        /// strings. Slots step by the product's booking interval (15 minutes when unset) between
        /// its own start and end times or the venue's defaults. Reservation times that fall off
        /// that grid are inserted so an existing booking can still be shown.
        /// </summary>
        public static Dictionary<string, List<string>> LoadConfBookingIntervals(SdhProduct pProduct, string pResStartTime, string pResEndTime)
        {
            string _sCMSTimeArrive = string.IsNullOrEmpty(pProduct.StartTime) ? ActiveVenueCMSTimeArrive : pProduct.StartTime;
            string _sCMSTimeDepart = string.IsNullOrEmpty(pProduct.EndTime) ? ActiveVenueCMSTimeDepart : pProduct.EndTime;
            //// Extended to Midnight
            DateTime _dtArrival = DateTime.Parse(_sCMSTimeArrive);
            DateTime _dtDeparture = DateTime.Parse(_sCMSTimeDepart);
            // An end of 00:00 means midnight at the end of the day, so it moves to the next day.
            // Otherwise the span would be negative and no slots would be made.
            if (_sCMSTimeDepart == "00:00")
                _dtDeparture = _dtDeparture.Date.AddDays(1);
            int bookingInterval = pProduct.BookingIntervalID > 0 ? pProduct.BookingIntervalID : 15;
            double _iDifference = _dtDeparture.Subtract(_dtArrival).TotalMinutes;
            Dictionary<string, List<string>> _dictTimes = new Dictionary<string, List<string>>();
            _dictTimes.Add("StartTimes", new List<string>());
            _dictTimes.Add("EndTimes", new List<string>());
            DateTime _dtStart = _dtArrival;
            // The slot count is the span divided by the interval, rounded by Convert.ToInt32.
            // Example: 08:00 to 17:00 in 15-minute steps is 540 / 15 = 36 slots, with starts 08:00
            // to 16:45 and ends 08:15 to 17:00.
            for (int i = Convert.ToInt32((_iDifference / bookingInterval)); i > 0; i--)
            {
                if (_dtStart <= _dtDeparture)
                {
                    _dictTimes["StartTimes"].Add(_dtStart.ToString("HH:mm"));
                    // A reservation start strictly inside this slot, such as 09:10 in the 09:00
                    // slot, is listed right after the slot's start.
                    if (!string.IsNullOrEmpty(pResStartTime) && DateTime.Parse(pResStartTime) > _dtStart &&
                        DateTime.Parse(pResStartTime) < _dtStart.AddMinutes(bookingInterval))
                        _dictTimes["StartTimes"].Add(DateTime.Parse(pResStartTime).ToString("HH:mm"));
                }
                // An end that lands on midnight is shown as 23:59, and an end time of 00:00 is
                // never inserted off the grid.
                if (_dtStart.AddMinutes(bookingInterval) <= _dtDeparture)
                {
                    //// Extended to Midnight
                    if (_dtStart.AddMinutes(bookingInterval).ToString("HH:mm") == "00:00")
                        _dictTimes["EndTimes"].Add("23:59");
                    else
                    {
                        _dictTimes["EndTimes"].Add(_dtStart.AddMinutes(bookingInterval).ToString("HH:mm"));
                        if (!string.IsNullOrEmpty(pResEndTime) && pResEndTime != "00:00" && DateTime.Parse(pResEndTime) > _dtStart &&
                            DateTime.Parse(pResEndTime) < _dtStart.AddMinutes(bookingInterval))
                            _dictTimes["EndTimes"].Add(DateTime.Parse(pResEndTime).ToString("HH:mm"));
                    }
                }
                _dtStart = _dtStart.AddMinutes(bookingInterval);
            }
            // Reservation times still missing, for example ones outside the range, are appended at
            // the end. The test compares strings, so times must be in HH:mm form to be recognised.
            if (!string.IsNullOrEmpty(pResStartTime) && !_dictTimes["StartTimes"].ToArray().Contains(pResStartTime))
                _dictTimes["StartTimes"].Add(pResStartTime);
            if (!string.IsNullOrEmpty(pResStartTime) && !_dictTimes["EndTimes"].ToArray().Contains(pResEndTime))
                _dictTimes["EndTimes"].Add(pResEndTime);
            return _dictTimes;
        }

        /// <summary>
        /// Status of a cached product, or whatever DBServer.LoadProductStatus returns when the
        /// product or its status is not cached. It reads mProducts and mProductStatuses directly.
        /// </summary>
        public static SdhProductStatus GetProductStatus(int pProductID)
        {
            if (pProductID > 0)
            {
                SdhProduct prod = mProducts.FirstOrDefault(P => P.ProductID == pProductID);
                if (prod != null)
                {
                    SdhProductStatus _result = mProductStatuses.FirstOrDefault(P => P.ProductStatusID == prod.ProductStatusID);
                    if (_result != null)
                        return _result;
                }
            }
            return DBServer.LoadProductStatus();
        }

        /// <summary>
        /// Falls back to the first country when no ID matches, so a miss cannot be told apart from
        /// a real first entry. An empty or unloaded list throws.
        /// </summary>
        public static SdlCountry CountryGet(int cID)
        {
            SdlCountry sres = mCountries[0];
            foreach (SdlCountry s in mCountries)
            {
                if (s.ID == cID)
                {
                    sres = s;
                    break;
                }
            }
            return sres;
        }

        /// <summary>
        /// The same fallback for a case-sensitive name match.
        /// </summary>
        public static SdlCountry CountryGet(string cName)
        {
            SdlCountry sres = mCountries[0];
            foreach (SdlCountry s in mCountries)
                if (s.Name == cName)
                {
                    sres = s;
                    break;
                }
            return sres;
        }

        /// <summary>
        /// Returns the type's Code rather than its name. ID 0 is accepted.
        /// </summary>
        public static string GetReservationTypeName(int resTypeID)
        {
            if (mResTypes != null && resTypeID >= 0)
                foreach (SdlReservationType _m in mResTypes)
                {
                    if (resTypeID == _m.ReservationTypeID)
                        return _m.Code;
                }
            return "";
        }

        public static string GetContactText1Name(int pID)
        {
            if (mContacText1s != null)
                foreach (SdlContactText1 _m in mContacText1s)
                {
                    if (_m.ContactText1ID == pID)
                        return _m.Name;
                }
            return "";
        }

        public static string GetContactText2Name(int pID)
        {
            if (mContacText2s != null)
                foreach (SdlContactText2 _m in mContacText2s)
                {
                    if (_m.ContactText2ID == pID)
                        return _m.Name;
                }
            return "";
        }

        /// <summary>
        /// Summarises a group's rooms per product type, in order of first appearance. Example: two
        /// rooms of type Double and one Single give 2 x Double and 1 x Single on separate lines.
        /// </summary>
        public static string GetGroupProductTypes(List<SdhReservation> pResers)
        {
            int _iCount = 0;
            int _iTypeID = -1;
            string _sRet = "";
            List<int> _iblTypes = new List<int>();
            if (pResers != null && pResers.Count > 0)
            {
                foreach (SdhReservation _r in pResers)
                {
                    _iTypeID = GetProductTypeID(_r.ProductID);
                    if (!_iblTypes.Contains(_iTypeID))
                    {
                        _iCount = 0;
                        _iblTypes.Add(_iTypeID);
                        foreach (SdhReservation _r2 in pResers)
                        {
                            if (_iTypeID == GetProductTypeID(_r2.ProductID))
                                _iCount++;
                        }
                        _sRet = _sRet + "\n" + _iCount.ToString() + " x " + GetProductTypeNameFromProductTypeID(_iTypeID);
                    }
                }
                // Drops the newline in front of the first entry.
                _sRet = _sRet.Substring(1);
            }
            return _sRet;
        }

        /// <summary>
        /// A reservation with another account uses that account's deposit percentage, which is 0 if
        /// the account is not cached. Otherwise the venue's conference or standard percentage
        /// applies.
        /// </summary>
        public static float GetDepositPerc(SdhReservation pRes)
        {
            float _result = 0;
            if (pRes.OtherAccID > 0)
                _result = GetAccountDepositPercentage(pRes.OtherAccID);
            else if (pRes.IsConference)
                _result = SdlCache.ActiveVenueConfDepositPercentage;
            else
                _result = SdlCache.ActiveVenueDepositPercentage;
            return _result;
        }

        /// <summary>
        /// Uses the loading getter for its null test, so statuses load on demand. ID 0 is accepted.
        /// </summary>
        public static SdlReservationStatus GetReservationStatus(int resStatID)
        {
            if (ReservationStatuses != null && resStatID >= 0)
                foreach (SdlReservationStatus _m in mReservationStatuses)
                {
                    if (resStatID == _m.ReservationStatusID)
                        return _m;
                }
            return null;
        }

        /// <summary>
        /// These name lookups read their fields directly and return an empty string while their
        /// list is not loaded.
        /// </summary>
        public static string GetMarketCategoryName(int pMarketCategoryID)
        {
            if (mMarketCategories != null && pMarketCategoryID > 0)
                foreach (SdlMarketCategory _m in mMarketCategories)
                {
                    if (pMarketCategoryID == _m.MarketCategoryID)
                        return _m.Name;
                }
            return "";
        }

        public static string GetReservationText3Name(int pReservationText3ID)
        {
            if (mReservationText3s != null && pReservationText3ID > 0)
                foreach (SdlReservationTextThree _m in mReservationText3s)
                {
                    if (pReservationText3ID == _m.ReservationText3ID)
                        return _m.Name;
                }
            return "";
        }

        /// <summary>
        /// Replication is active for any positive prefix. 1 is the master and higher values are
        /// slaves.
        /// </summary>
        public static bool IsSymDSActive()
        {
            return (mActiveVenueIDPrefix > 0);
        }

        public static bool IsSymDSMaster()
        {
            return (mActiveVenueIDPrefix == 1);
        }

        public static bool IsSymDSSlave()
        {
            return (mActiveVenueIDPrefix > 1);
        }

        /// <summary>
        /// Whether replication settings forbid editing this reservation on this node. Unsaved
        /// reservations, and nodes without replication, are never locked. The feature checked
        /// depends on the reservation: Reservations for future arrivals with a status ID below 2,
        /// Accounting for checked-out or active-out stays, and FrontDesk for arrivals today or
        /// earlier or in-house stays.
        /// </summary>
        public static bool IsLockedByReplication(SdhReservation pRes)
        {
            if (pRes.ReservationID <= 0)
                return false;
            if (!IsSymDSActive())
                return false;
            if (pRes.DateArrival.Date > DateTime.Today.Date && pRes.ReservationStatusID < 2)
            {
                switch (mActiveVenueIDPrefix)
                {
                    case 1: return !MayExecuteOption(mActiveVenueReplicateOptionsMaster, ReplicateOptions.Reservations); //// Master
                    case 2: return !MayExecuteOption(mActiveVenueReplicateOptionsSlave1, ReplicateOptions.Reservations); //// Slave 1
                    case 3: return !MayExecuteOption(mActiveVenueReplicateOptionsSlave2, ReplicateOptions.Reservations); //// Slave 2
                }
            }
            else if (pRes.ReservationStatusID == (int)ReservationStatusConsts.CheckedOut || pRes.ReservationStatusID == (int)ReservationStatusConsts.ActiveOut)
            {
                // Checked-out and active-out reservations fall under Accounting.
                switch (mActiveVenueIDPrefix)
                {
                    case 1: return !MayExecuteOption(mActiveVenueReplicateOptionsMaster, ReplicateOptions.Accounting); //// Master
                    case 2: return !MayExecuteOption(mActiveVenueReplicateOptionsSlave1, ReplicateOptions.Accounting); //// Slave 1
                    case 3: return !MayExecuteOption(mActiveVenueReplicateOptionsSlave2, ReplicateOptions.Accounting); //// Slave 2
                }
            }
            else if (pRes.DateArrival.Date <= DateTime.Today.Date || pRes.ReservationStatusID == (int)ReservationStatusConsts.InHouse)
            {
                // Anything arriving today or earlier, or in-house, falls under FrontDesk.
                switch (mActiveVenueIDPrefix)
                {
                    case 1: return !MayExecuteOption(mActiveVenueReplicateOptionsMaster, ReplicateOptions.FrontDesk); //// Master
                    case 2: return !MayExecuteOption(mActiveVenueReplicateOptionsSlave1, ReplicateOptions.FrontDesk); //// Slave 1
                    case 3: return !MayExecuteOption(mActiveVenueReplicateOptionsSlave2, ReplicateOptions.FrontDesk); //// Slave 2
                }
            }
            // Prefixes other than 1 to 3, and reservations that match none of the cases, are not
            // locked.
            return false;
        }

        /// <summary>
        /// Whether a reservation from an outside channel may not be edited here. Channels 0 or
        /// less, the listed channel IDs, and web reservations whose number starts with S- plus this
        /// venue's ID are never locked. Any other channel is locked only while its arrival is still
        /// in the future.
        /// </summary>
        public static bool IsLockedByCRS(SdhReservation pRes)
        {
            const int c_iPayNow = 293;
            const int c_iEntSync = 494;
            const int c_iLuxuriOnline = 493;
            const int c_iLuxuriOnlineSA = 492;
            const int c_iLordaliaBooker = 495;

            if (pRes.ChannelID <= 0)
                return false;
            if (pRes.ChannelID == 1)
                return false;
            if (pRes.ChannelID == 11)
                return false;
            if (pRes.ChannelID == 12)
                return false;
            if (pRes.ChannelID == 42)
                return false;
            if (pRes.ChannelID == 52)
                return false;
            if (pRes.ChannelID == 73)
                return false;
            if (pRes.ChannelID == 76)
                return false;
            if (pRes.ChannelID == 84)
                return false;
            if (pRes.ChannelID == 156)
                return false;
            if (pRes.ChannelID == 157)
                return false;
            if (pRes.ChannelID == c_iPayNow)
                return false;
            if (pRes.ChannelID == c_iEntSync)
                return false;
            if (pRes.ChannelID == c_iLuxuriOnline)
                return false;
            if (pRes.ChannelID == c_iLuxuriOnlineSA)
                return false;
            if (pRes.ChannelID == c_iLordaliaBooker)
                return false;
            // Example: for venue 7, numbers starting S-7 count as local, and so do numbers
            // starting S-70.
            if (pRes.WebResNumber.StartsWith("S-" + mActiveVenueID.ToString()))
                return false;
            return (pRes.DateArrival.Date > DateTime.Today.Date);
        }

        /// <summary>
        /// True unless the reservation is a conference or a conference room. A reservation that is
        /// not found also gives true.
        /// </summary>
        public static bool IsPMSReservation(int pReservationID)
        {
            bool _bResult = true;
            string _sSQLCommand = string.Empty;
            _sSQLCommand = "SELECT IsConference,IsConfRoom FROM SdReservations WHERE ReservationID = " + pReservationID.ToString();
            DataTable _dt1 = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(_sSQLCommand));
            if (_dt1 != null && _dt1.Rows.Count > 0)
            {
                _bResult = !((SQLGetBoolean(_dt1.Rows[0].ItemArray[0]) || SQLGetBoolean(_dt1.Rows[0].ItemArray[1])));
            }
            return _bResult;
        }

        /// <summary>
        /// Removes only the first contact with this ID. Returns false when none matches or there
        /// are no contacts.
        /// </summary>
        public static bool RemoveContactFromReservation(ref SdhReservation pRes, int pContactID)
        {
            if (pRes.Contacts != null && pRes.Contacts.Count > 0)
            {
                for (int i = 0; i < pRes.Contacts.Count; i++)
                {
                    if (pRes.Contacts[i].ContactID == pContactID)
                    {
                        pRes.Contacts.RemoveAt(i);
                        return true;
                    }
                }
            }
            return false;
        }

        public static List<DateTime> GetDates(SdhReservation pRes)
        {
            return GetDates(pRes.DateArrival, pRes.DateDeparture, pRes.IsConfRoom);
        }

        /// <summary>
        /// One date per night, from arrival up to but not including departure; a conference room
        /// also includes the departure day. Example: arrival on the 1st and departure on the 4th
        /// give the 1st, 2nd and 3rd, or up to the 4th for a conference room.
        /// </summary>
        public static List<DateTime> GetDates(DateTime pArrivalDate, DateTime pDepartDate, bool pIsConfRoom)
        {
            if (pIsConfRoom)
                pDepartDate = pDepartDate.AddDays(1);
            int _iDaysToAdd = (pDepartDate.Date - pArrivalDate.Date).Days;
            List<DateTime> _lDates = null;
            if (_iDaysToAdd > 0)
            {
                _lDates = new List<DateTime>();
                // Dates are built from pArrivalDate as given, so any time of day on it carries
                // into every entry.
                for (int i = 0; i < _iDaysToAdd; i++)
                    _lDates.Add(pArrivalDate.AddDays(i));
            }
            else
            {
                // Same-day or reversed dates still give one entry, the arrival date.
                _lDates = new List<DateTime>();
                _lDates.Add(pArrivalDate);
            }
            return _lDates;
        }

        /// <summary>
        /// The currency lookups read mCurrencies directly, so they return their not-found value
        /// until the Currencies getter or initAll has loaded it.
        /// </summary>
        public static SdhCurrency GetCurrency(int currID)
        {
            if (mCurrencies != null && currID > 0)
                foreach (SdhCurrency _m in mCurrencies)
                {
                    if (currID == _m.CurrencyID)
                        return _m;
                }
            return null;
        }

        public static string GetCurrencyName(int currID)
        {
            if (mCurrencies != null && currID > 0)
                foreach (SdhCurrency _m in mCurrencies)
                {
                    if (currID == _m.CurrencyID)
                        return _m.Name;
                }
            return "";
        }

        /// <summary>
        /// Returns 0 when the currency is unknown.
        /// </summary>
        public static decimal GetExchangeRate(int currID)
        {
            if (mCurrencies != null && currID > 0)
                foreach (SdhCurrency _m in mCurrencies)
                {
                    if (currID == _m.CurrencyID)
                        return _m.ExchangeRate;
                }
            return 0;
        }

        public static string GetCurrencySymbol(int currID)
        {
            if (mCurrencies != null && currID > 0)
                foreach (SdhCurrency _m in mCurrencies)
                {
                    if (currID == _m.CurrencyID)
                        return _m.Symbol;
                }
            return "";
        }

        /// <summary>
        /// Unknown levies default to Percentage.
        /// </summary>
        public static LevyAmountTypes GetLevyAmountType(int levyID)
        {
            if (mLevies != null && levyID > 0)
                foreach (LevyInfo _m in mLevies)
                {
                    if (levyID == _m.mLevyID)
                        return _m.mAmountType;
                }
            return LevyAmountTypes.Percentage;
        }

        public static string GetLevyDescription(int levyID)
        {
            if (mLevies != null && levyID > 0)
                foreach (LevyInfo _m in mLevies)
                {
                    if (levyID == _m.mLevyID)
                        return _m.mDescription;
                }
            return "";
        }

        public static string GetLevyName(int levyID)
        {
            if (mLevies != null && levyID > 0)
                foreach (LevyInfo _m in mLevies)
                {
                    if (levyID == _m.mLevyID)
                        return _m.mName;
                }
            return "";
        }

        /// <summary>
        /// The rate helpers read mRateNames directly and return empty values until the RateNames
        /// getter or initAll has loaded it.
        /// </summary>
        public static string GetRateName(int pRateNameID)
        {
            if (mRateNames != null && mRateNames.Count > 0 && pRateNameID > 0)
                for (int i = 0; i < mRateNames.Count; i++)
                    if (mRateNames[i].RateNameID == pRateNameID)
                        return mRateNames[i].Name;
            return "";
        }
        public static string GetRateDescription(int pRateNameID)
        {
            if (mRateNames != null && mRateNames.Count > 0 && pRateNameID > 0)
                for (int i = 0; i < mRateNames.Count; i++)
                    if (mRateNames[i].RateNameID == pRateNameID)
                        return mRateNames[i].Description;
            return "";
        }

        /// <summary>
        /// False for unknown rates, so CalculateTax then never applies its package rule.
        /// </summary>
        public static bool GetRateIsPackage(int pRateNameID)
        {
            if (mRateNames != null && mRateNames.Count > 0 && pRateNameID > 0)
                for (int i = 0; i < mRateNames.Count; i++)
                    if (mRateNames[i].RateNameID == pRateNameID)
                        return mRateNames[i].IsPackage;
            return false;
        }

        public static void AddProductMonthRates(ref SdhMonthRates pMonthRate, int pProdID, int rateType)
        {
            add(pProdID, -1, rateType, ref pMonthRate);
        }

        public static void AddProductTypeMonthRates(ref SdhMonthRates pMonthRate, int pProdTypeID, int rateType)
        {
            add(-1, pProdTypeID, rateType, ref pMonthRate);
        }

        /// <summary>
        /// Adds an empty monthly rate row for a product or a product type unless one already
        /// exists. Existing product rows are compared only with pProdID and type rows only with
        /// pProdTypeID, so a product row never blocks a type row or the other way round.
        /// </summary>
        private static void add(int pProdID, int pProdTypeID, int rateType, ref SdhMonthRates pMonthRate)
        {
            if (pMonthRate.mRateVals != null)
            {
                for (int i = 0; i < pMonthRate.mRateVals.Count; i++)
                {

                    if (pMonthRate.mRateVals[i].mProductID > 0)
                    {
                        if (pMonthRate.mRateVals[i].mProductID == pProdID)
                            return;
                    }
                    else if (pMonthRate.mRateVals[i].mProductTypeID > 0)
                    {
                        if (pMonthRate.mRateVals[i].mProductTypeID == pProdTypeID)
                            return;
                    }
                }
            }
            if (pMonthRate.mRateVals == null)
                pMonthRate.mRateVals = new List<SdhMonthRates.kRateVals>();
            if (pMonthRate.mRateVals != null)
            {
                SdhMonthRates.kRateVals _kRate = new SdhMonthRates.kRateVals();
                _kRate.mMonthRateID = -1;
                _kRate.mProductID = pProdID;
                _kRate.mProductTypeID = pProdTypeID;
                _kRate.mVenueID = ActiveVenueID;
                // The row is for the current month and year and uses the venue's default rate
                // name. It is active and not a package.
                _kRate.mMonth = DateTime.Now.Month;
                _kRate.mYear = DateTime.Now.Year;
                _kRate.mRateType = rateType;
                _kRate.mRateNameID = ActiveVenueDefaultRateNameID;
                _kRate.mIsActive = true;
                _kRate.mIsPackage = false;
                // The charge-extras list starts with a single 0 entry.
                _kRate.mChargeExtrasOn = new List<int>() { 0 };
                _kRate.mQuantity = new List<int>();
                _kRate.mAdult1 = new List<decimal>();
                _kRate.mAdult2 = new List<decimal>();
                _kRate.mAdult3 = new List<decimal>();
                _kRate.mAdult4 = new List<decimal>();
                _kRate.mAdult5 = new List<decimal>();
                _kRate.mAdult6 = new List<decimal>();
                _kRate.mAdult7 = new List<decimal>();
                _kRate.mAdult8 = new List<decimal>();
                _kRate.mAdult9p = new List<decimal>();
                _kRate.mChild1 = new List<decimal>();
                _kRate.mChild2 = new List<decimal>();
                _kRate.mChild3 = new List<decimal>();
                _kRate.mUnit = new List<decimal>();
                _kRate.mAdultpp = new List<decimal>();
                _kRate.mChild1pp = new List<decimal>();
                _kRate.mChild2pp = new List<decimal>();
                _kRate.mChild3pp = new List<decimal>();
                // 31 zeros per column, one slot for each possible day of a month.
                for (int i = 0; i < 31; i++)
                {
                    _kRate.mQuantity.Add(0);
                    _kRate.mAdult1.Add(0);
                    _kRate.mAdult2.Add(0);
                    _kRate.mAdult3.Add(0);
                    _kRate.mAdult4.Add(0);
                    _kRate.mAdult5.Add(0);
                    _kRate.mAdult6.Add(0);
                    _kRate.mAdult7.Add(0);
                    _kRate.mAdult8.Add(0);
                    _kRate.mAdult9p.Add(0);
                    _kRate.mChild1.Add(0);
                    _kRate.mChild2.Add(0);
                    _kRate.mChild3.Add(0);
                    _kRate.mUnit.Add(0);
                    _kRate.mAdultpp.Add(0);
                    _kRate.mChild1pp.Add(0);
                    _kRate.mChild2pp.Add(0);
                    _kRate.mChild3pp.Add(0);
                }
                pMonthRate.mRateVals.Add(_kRate);
            }
        }

        /// <summary>
        /// Filters rate rows to the IDs given. In accommodation mode, product rows stay and type
        /// rows stay only if their type is in pIDs. Otherwise, type rows stay and product rows stay
        /// only if their product is in pIDs. Rows with neither ID set are dropped in both modes.
        /// </summary>
        public static void UpdateMonthRates(ref SdhMonthRates pMonthRates, List<int> pIDs, bool pIsAccom)
        {
            if (pMonthRates.mRateVals != null)
            {
                List<SdhMonthRates.kRateVals> _mRateVals = new List<SdhMonthRates.kRateVals>();
                for (int i = 0; i < pMonthRates.mRateVals.Count; i++)
                {
                    if (pIsAccom)
                    {
                        if (pMonthRates.mRateVals[i].mProductID > 0)
                        {
                            _mRateVals.Add(pMonthRates.mRateVals[i]);
                        }
                        else if (pMonthRates.mRateVals[i].mProductTypeID > 0)
                        {
                            foreach (int _iProdTypeID in pIDs)
                            {
                                if (pMonthRates.mRateVals[i].mProductTypeID == _iProdTypeID)
                                {
                                    _mRateVals.Add(pMonthRates.mRateVals[i]);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (pMonthRates.mRateVals[i].mProductID > 0)
                        {
                            foreach (int _iProdID in pIDs)
                            {
                                if (pMonthRates.mRateVals[i].mProductID == _iProdID)
                                {
                                    _mRateVals.Add(pMonthRates.mRateVals[i]);
                                    break;
                                }
                            }
                        }
                        else if (pMonthRates.mRateVals[i].mProductTypeID > 0)
                        {
                            _mRateVals.Add(pMonthRates.mRateVals[i]);
                        }
                    }
                }
                pMonthRates.mRateVals = _mRateVals;
            }
        }

        /// <summary>
        /// Formats with the venue symbol and two decimals, putting the minus sign first. Example:
        /// -12.5 with symbol $ gives -$ 12.50, and 12.5 gives $ 12.50.
        /// </summary>
        public static object GetCurrencyString(decimal pAmount)
        {
            if (pAmount >= 0)
                return SdlCache.ActiveVenueCurrencySymbol + " " + pAmount.ToString("0.00");
            return "-" + SdlCache.ActiveVenueCurrencySymbol + " " + (-1 * pAmount).ToString("0.00");
        }

        /// <summary>
        /// Number of days after which the tax's long-stay rule applies. Returns 0 when the tax is
        /// unknown or its rule is off.
        /// </summary>
        public static int GetRuleDays(int pTaxID)
        {
            int _iRuleDays = 0;
            if (mTaxes != null && Taxes.Count > 0)
            {
                for (int i = 0; i < mTaxes.Count; i++)
                    if (Taxes[i].mTaxID == pTaxID)
                    {
                        if (!Taxes[i].mRuleActive)
                            break;
                        _iRuleDays = Taxes[i].mRuleDays;
                        break;
                    }
            }
            return _iRuleDays;
        }

        /// <summary>
        /// The first active tax with a name is the default. When there is none, the name is Vat and
        /// GetDefaultTaxID returns -1.
        /// </summary>
        public static string GetDefaultTaxName()
        {
            string _sRetTaxName = "Vat";
            if (Taxes != null)
                foreach (TaxInfo tax in Taxes)
                {
                    if (tax.mIsActive)
                        if (tax.mName != null)
                        {
                            _sRetTaxName = tax.mName;
                            break;
                        }
                }
            return _sRetTaxName;
        }

        public static int GetDefaultTaxID()
        {
            int _iRetTaxID = -1;
            if (Taxes != null)
                foreach (TaxInfo tax in Taxes)
                {
                    if (tax.mIsActive)
                        if (tax.mName != null)
                        {
                            _iRetTaxID = tax.mTaxID;
                            break;
                        }
                }
            return _iRetTaxID;
        }

        /// <summary>
        /// Only active taxes match. An unknown or inactive ID gives a default-constructed TaxInfo.
        /// </summary>
        public static TaxInfo GetTaxInfo(int pTaxID)
        {
            TaxInfo _taxResult = new TaxInfo();
            if (Taxes != null)
                foreach (TaxInfo tax in Taxes)
                {
                    if (tax.mIsActive)
                        if (tax.mTaxID == pTaxID)
                        {
                            _taxResult = tax;
                            break;
                        }
                }
            return _taxResult;
        }

        /// <summary>
        /// Returns the tax of an expense type as a one-item list. Returns null when taxes or
        /// expense types are empty, when the expense is unknown, has no tax or is not taxable.
        /// Returns an empty list when its tax is inactive.
        /// </summary>
        public static List<TaxInfo> GetExpenseTaxInfos(int pExpenseTypeID)
        {
            if (Taxes == null || ExpenseTypes == null || Taxes.Count <= 0 || ExpenseTypes.Count <= 0)
                return null;
            List<TaxInfo> _result = new List<TaxInfo>();
            SdlExpenseType _type = null;
            foreach (SdlExpenseType t in ExpenseTypes)
            {
                if (t.ExpenseTypeID == pExpenseTypeID && t.TaxID > 0)
                {
                    if (!t.IsTaxable)
                        return null;
                    _type = t;
                    break;
                }
            }
            if (_type == null)
                return null;

            foreach (TaxInfo tax in Taxes)
            {
                if (tax.mIsActive)
                    if (_type.TaxID == tax.mTaxID)
                    {
                        _result.Add(tax);
                        break;
                    }
            }
            return _result;
        }

        /// <summary>
        /// The percentage a tax is of the tax-exclusive amount, rounded to one decimal away from
        /// zero. Example: tax 15 in 115 gives 15 / 100 = 15.0, and tax 10 in 77 gives 14.9. A zero
        /// amount, a zero tax, or a tax equal to the amount all give 0.
        /// </summary>
        public static double CalcTaxPercentage(decimal tax, decimal amount)
        {
            if (amount == (decimal)0.00)
                return 0;
            if (tax == (decimal)0.00)
                return 0;
            if ((amount - tax) == (decimal)0.00)
                return 0;
            return (double)(Math.Round(100 * (tax /
                (amount - tax)), 1, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Tax included in pAmount at the tax's plain percentage. The product ID of -1 means the
        /// long-stay rule never applies.
        /// </summary>
        public static decimal CalculateTax(decimal pAmount, int pTaxID)
        {
            bool _bLongStay;
            return CalculateTax(out _bLongStay, pAmount, pTaxID, -1, System.DateTime.Now, System.DateTime.Now, 0);
        }

        /// <summary>
        /// For accommodation products the stay dates come from DBServer for that product on the
        /// effective date. For anything else both dates are now, a stay of 0 days, so only
        /// pUseLongStayTax can trigger the rule.
        /// </summary>
        public static decimal CalculateTax(out bool pIsLongStay, decimal pAmount, int pTaxID, int pProductID, System.DateTime pDateEffective, int mRateNameID, bool pUseLongStayTax = false)
        {
            System.DateTime _dtArrivalDate = System.DateTime.Now;
            System.DateTime _dtDepartureDate = System.DateTime.Now;
            if (pProductID > 0 && IsAccommodation(pProductID))
            {
                ArrivalDepartureDateStruct _val = DBServer.GetArrivalDepartureDate(pProductID, pDateEffective);
                _dtArrivalDate = _val.ArrivalDate;
                _dtDepartureDate = _val.DepartureDate;
            }
            return CalculateTax(out pIsLongStay, pAmount, pTaxID, pProductID, _dtArrivalDate, _dtDepartureDate, mRateNameID, pUseLongStayTax);
        }

        /// <summary>
        /// Tax included in an amount. The long-stay percentage replaces the normal one when the
        /// rule is on and either the stay is longer than the rule's days or pUseLongStayTax is set.
        /// It then applies to accommodation always, and to packaged non-accommodation when the rule
        /// includes packages. pIsLongStay reports the outcome, starting from the value of
        /// pUseLongStayTax.
        /// </summary>
        public static decimal CalculateTax(out bool pIsLongStay, decimal pAmount, int pTaxID, int pProductID, System.DateTime pDateArrival, System.DateTime pDateDeparture, int mRateNameID, bool pUseLongStayTax = false)
        {
            pIsLongStay = pUseLongStayTax;
            decimal _dRet;
            _dRet = 0;
            TaxInfo _tax = GetTaxInfo(pTaxID);
            decimal _dPerc = (decimal)_tax.mPercentage;
            if (pAmount != 0)
            {
                if (_tax.mRuleActive && pProductID > 0)
                {
                    // Example: with 28 rule days, a 30-night stay uses the rule percentage and a
                    // 28-night stay does not.
                    if ((pDateDeparture - pDateArrival).Days > _tax.mRuleDays | pUseLongStayTax)
                    {
                        if (IsAccommodation(pProductID))
                        {
                            pIsLongStay = true;
                            _dPerc = (decimal)_tax.mRulePercentage;
                        }
                        else if (_tax.mRuleInclPackages && IsNonAccommodation(pProductID) && GetRateIsPackage(mRateNameID))
                        {
                            // Packaged extras qualify only when both the tax rule includes
                            // packages and the rate name is a package.
                            pIsLongStay = true;
                            _dPerc = (decimal)_tax.mRulePercentage;
                        }
                    }
                }
                // Extracts the tax from a tax-inclusive amount, for example 115 × 15 / 115 = 15 at
                // 15%.
                _dRet = ((pAmount * _dPerc) / (100 + _dPerc));
            }
            return _dRet;
        }

        /// <summary>
        /// Rebuilds the list without cancelled transactions, with each transaction's levies
        /// flattened in right after it. The result is null when the input was null or every
        /// transaction was cancelled.
        /// </summary>
        public static void RefreshTranArray(ref List<SdhTransaction> pTranArr)
        {
            List<SdhTransaction> _sqlTranArray = null;
            _sqlTranArray = pTranArr;

            pTranArr = null;
            if (_sqlTranArray != null)
            {
                for (int i = 0; i < _sqlTranArray.Count; i++)
                {
                    if (!_sqlTranArray[i].IsCancelled)
                    {
                        AddTranToTranArray(_sqlTranArray[i], ref pTranArr);
                    }
                }
            }
        }

        /// <summary>
        /// Always leaves pTranArr non-null, even when there is nothing to add.
        /// </summary>
        public static void AddTransToTranArray(List<SdhTransaction> pTrans, ref List<SdhTransaction> pTranArr)
        {
            if (pTranArr == null)
            {
                pTranArr = new List<SdhTransaction>();
            }

            if (pTrans == null)
                return;
            for (int i = 0; i < pTrans.Count; i++)
            {
                AddTranToTranArray(pTrans[i], ref pTranArr);
            }
        }

        /// <summary>
        /// Appends a transaction and, for product lines, its levies right after it, recursively. A
        /// cancelled transaction is skipped together with its levies.
        /// </summary>
        public static void AddTranToTranArray(SdhTransaction pTrans, ref List<SdhTransaction> pTranArr)
        {
            if (pTranArr == null)
            {
                pTranArr = new List<SdhTransaction>();
            }
            if (pTrans.IsCancelled)
                return;
            // The levies are detached from the transaction before it is added. The flat list
            // therefore holds no nested levies, and adding the same transaction again does not add
            // its levies twice.
            List<SdhTransaction> _levies = pTrans.LevyTrans;
            pTrans.LevyTrans = null;
            pTranArr.Add(pTrans);

            if (pTrans.ProductID > 0)
            {
                if (_levies != null)
                {
                    foreach (SdhTransaction _lev in _levies)
                    {
                        // Levies take the reservation, account, conference reservation and contact
                        // of their parent line.
                        _lev.ReservationID = pTrans.ReservationID;
                        _lev.AccountID = pTrans.AccountID;
                        _lev.ConfResID = pTrans.ConfResID;
                        _lev.ContactID = pTrans.ContactID;
                        AddTranToTranArray(_lev, ref pTranArr);
                    }
                }
            }
        }

        /// <summary>
        /// Security entry for the ID, or a blank entry with ID -1. mAppSecurities must be loaded.
        /// </summary>
        public static AppSecurityInfo GetAppSecurityInfo(int securityID)
        {
            AppSecurityInfo _retInfo = new AppSecurityInfo();
            _retInfo.mAppSecuretyID = -1;
            _retInfo.mDescription = "";
            _retInfo.mHeader = "";
            _retInfo.mName = "";
            foreach (AppSecurityInfo _item in mAppSecurities)
            {
                if (_item.mAppSecuretyID == securityID)
                {
                    _retInfo = _item;
                    break;
                }
            }
            return _retInfo;
        }

        /// <summary>
        /// Deposit percentage of a cached account; 0 when the account is unknown.
        /// </summary>
        public static float GetAccountDepositPercentage(int accountID)
        {
            float _result = 0;
            if (mAccounts != null)
                foreach (AccountsStruct _m in mAccounts)
                {
                    if (_m.mAccountID == accountID)
                    {
                        _result = _m.mDepositPerc;
                        break;
                    }
                }
            return _result;
        }

        /// <summary>
        /// Accounts count as taxed when they are unknown or not loaded.
        /// </summary>
        public static bool IsTaxable(int accountID)
        {
            bool _result = true;
            if (mAccounts != null)
                foreach (AccountsStruct _m in mAccounts)
                {
                    if (_m.mAccountID == accountID)
                    {
                        _result = _m.mTaxed;
                        break;
                    }
                }
            return _result;
        }

        /// <summary>
        /// Empty string when the account is not cached; mAccounts must be loaded.
        /// </summary>
        public static string GetAccountName(int pAccountID)
        {
            foreach (AccountsStruct _cust in mAccounts)
            {
                if (_cust.mAccountID == pAccountID)
                    return _cust.mName;
            }
            return "";
        }

        public static SdlAccountType GetAccountType(int accTypeID)
        {
            if (mAccountTypes != null && accTypeID > 0)
                foreach (SdlAccountType _m in mAccountTypes)
                {
                    if (accTypeID == _m.AccountTypeID)
                        return _m;
                }
            return null;
        }

        public static SdlContactType GetContactType(int contactTypeID)
        {
            if (mContactTypes != null && contactTypeID > 0)
                foreach (SdlContactType _m in mContactTypes)
                {
                    if (contactTypeID == _m.ContactTypeID)
                        return _m;
                }
            return null;
        }

        /// <summary>
        /// Always reads from the database, because contacts are not cached.
        /// </summary>
        public static SdlContact GetContact(int contactID)
        {
            return DBServer.LoadContact(contactID);
        }

        public static SdlUser GetUserFromUserID(int userID)
        {
            if (mUsers != null && userID > 0)
                foreach (SdlUser _u in mUsers)
                {
                    if (userID == _u.UserID)
                        return _u;
                }
            return null;
        }

        /// <summary>
        /// Unlike DisplayName, this method and the next return null rather than an empty string for
        /// an unknown user.
        /// </summary>
        public static string GetUserDisplayName(int userID)
        {
            if (mUsers != null && userID > 0)
                foreach (SdlUser _u in mUsers)
                {
                    if (userID == _u.UserID)
                        return _u.Firstname + " " + _u.Lastname;
                }
            return null;
        }

        public static string GetUserFirstLastName(int userID)
        {
            if (mUsers != null && userID > 0)
                foreach (SdlUser _u in mUsers)
                {
                    if (userID == _u.UserID)
                        return _u.Firstname + " " + _u.Lastname;
                }
            return null;
        }

        /// <summary>
        /// Appends to a copied list, so references to the old Users list do not see the new user.
        /// </summary>
        public static bool AddUser(SdlUser pUser)
        {
            if (Users == null)
                return false;
            SdlUser[] _Users = new SdlUser[mUsers.Count + 1];
            Array.Copy(mUsers.ToArray(), _Users, mUsers.Count);
            _Users[mUsers.Count] = pUser;
            mUsers = _Users.ToList();
            return true;
        }

        /// <summary>
        /// Moves a reservation to the front of the active user's recent folios, first removing any
        /// earlier copy, and saves the user. The saved user replaces the cached one only when
        /// SaveUser succeeds.
        /// </summary>
        public static void AddRecentFolio(int pResID)
        {

            if (pResID <= 0) { return; }

            // IDs are kept as strings, so the search compares their text form.
            if (ActiveUser.RecentFolios.Contains(pResID.ToString()))
            {
                ActiveUser.RecentFolios.Remove(pResID.ToString());
            }
            ActiveUser.RecentFolios.Insert(0, pResID.ToString());
            SdlUser _user = ActiveUser;
            if (DBServer.SaveUser(ref _user))
            {
                ActiveUser = _user;
            }
        }

        /// <summary>
        /// The same for the conference folio list.
        /// </summary>
        public static void AddRecentCMSFolio(int pResID)
        {
            if (pResID <= 0) { return; }

            if (ActiveUser.RecentCMSFolios.Contains(pResID.ToString()))
            {
                ActiveUser.RecentCMSFolios.Remove(pResID.ToString());
            }
            ActiveUser.RecentCMSFolios.Insert(0, pResID.ToString());
            SdlUser _user = ActiveUser;
            if (DBServer.SaveUser(ref _user))
            {
                ActiveUser = _user;
            }
        }

        /// <summary>
        /// Expense lookups return null or an empty value for unknown IDs and read mExpenseTypes
        /// directly.
        /// </summary>
        public static SdlExpenseType GetExpenseType(int expenseID)
        {
            if (mExpenseTypes != null && expenseID > 0)
                foreach (SdlExpenseType _m in mExpenseTypes)
                {
                    if (expenseID == _m.ExpenseTypeID)
                        return _m;
                }
            return null;
        }

        public static string GetExpenseTypeName(int expenseID)
        {
            if (mExpenseTypes != null && expenseID > 0)
                foreach (SdlExpenseType _m in mExpenseTypes)
                {
                    if (expenseID == _m.ExpenseTypeID)
                        return _m.Name;
                }
            return "";
        }

        public static string GetExpenseTypeDescription(int expenseID)
        {
            if (mExpenseTypes != null && expenseID > 0)
                foreach (SdlExpenseType _m in mExpenseTypes)
                {
                    if (expenseID == _m.ExpenseTypeID)
                        return _m.Description;
                }
            return "";
        }

        public static bool GetExpenseTypeIsTaxable(int expenseID)
        {
            if (mExpenseTypes != null && expenseID > 0)
                foreach (SdlExpenseType _m in mExpenseTypes)
                {
                    if (expenseID == _m.ExpenseTypeID)
                        return _m.IsTaxable;
                }
            return false;
        }

        /// <summary>
        /// Short code or long display name for an application; empty for any other value.
        /// </summary>
        public static string GetAppName(ShAppTypes prod, bool shortName)
        {
            switch (prod)
            {
                case ShAppTypes.ShBANK:
                    if (shortName)
                        return "BNK";
                    else
                        return "Bank Switch";
                case ShAppTypes.ShBOS:
                    if (shortName)
                        return "BOS";
                    else
                        return "BackOffice System";
                case ShAppTypes.CMS:
                    if (shortName)
                        return "CMS";
                    else
                        return "Conference Management System";
                case ShAppTypes.ShCSales:
                    if (shortName)
                        return "CSC";
                    else
                        return "Casual Sale Component";
                case ShAppTypes.CSS:
                    if (shortName)
                        return "CSS";
                    else
                        return "Casual Sale System";
                case ShAppTypes.DBMaint:
                    if (shortName)
                        return "DBM";
                    else
                        return "Database Maintenance";
                case ShAppTypes.ShINT:
                    if (shortName)
                        return "INT";
                    else
                        return "Interface Manager";
                case ShAppTypes.NB:
                    if (shortName)
                        return "NBInt";
                    else
                        return "Nightsbridge Interface";
                case ShAppTypes.RES:
                    if (shortName)
                        return "RES";
                    else
                        return "Reservation System";
                case ShAppTypes.ShServer:
                    if (shortName)
                        return "SRV";
                    else
                        return "Server Application";
                case ShAppTypes.ShTests:
                    if (shortName)
                        return "TST";
                    else
                        return "Test Applications";
                case ShAppTypes.POS:
                    if (shortName)
                        return "POS";
                    else
                        return "Point of Sale System";
                case ShAppTypes.POSAdmin:
                    if (shortName)
                        return "POSAdmin";
                    else
                        return "Point of Sale Administration";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Payment lookups return null or an empty value for unknown or non-positive IDs and read
        /// mPayments directly.
        /// </summary>
        public static SdlPaymentType GetPaymentType(int payID)
        {
            if (mPayments != null && payID > 0)
                foreach (SdlPaymentType _m in mPayments)
                {
                    if (payID == _m.PaymentTypeID)
                        return _m;
                }
            return null;
        }

        public static string GetPaymentTypeName(int payTypeID)
        {
            if (mPayments != null && payTypeID > 0)
                foreach (SdlPaymentType _m in mPayments)
                {
                    if (payTypeID == _m.PaymentTypeID)
                        return _m.Name;
                }
            return "";
        }

        public static string GetPaymentTypeDescription(int payTypeID)
        {
            if (mPayments != null && payTypeID > 0)
                foreach (SdlPaymentType _m in mPayments)
                {
                    if (payTypeID == _m.PaymentTypeID)
                        return _m.Description;
                }
            return "";
        }

        public static string GetReferalName(int pReferalID)
        {
            if (mReferals != null && pReferalID > 0)
                foreach (SdlReferal _m in mReferals)
                {
                    if (pReferalID == _m.ReferalID)
                        return _m.Name;
                }
            return "";
        }

        /// <summary>
        /// Returns &lt; None &gt; when the sub-category is not found; mSubCategories must be
        /// loaded.
        /// </summary>
        public static string GetSubCategoryName(int pSubCategoryID)
        {
            foreach (SubCategory _subCat in mSubCategories)
            {
                if (_subCat.SubCategoryID == pSubCategoryID)
                    return _subCat.Name;
            }
            return "< None >";
        }

        public static string GetSubCategoryDescription(int pSubCategoryID)
        {
            foreach (SubCategory _subCat in mSubCategories)
            {
                if (_subCat.SubCategoryID == pSubCategoryID)
                    return _subCat.Description;
            }
            return "";
        }

        public static SubCategory GetSubCategory(int pSubCategoryID)
        {
            foreach (SubCategory _subCat in mSubCategories)
            {
                if (_subCat.SubCategoryID == pSubCategoryID)
                    return _subCat;
            }
            return null;
        }

        /// <summary>
        /// The storage area and table lookups return their empty value when the list is null or
        /// empty.
        /// </summary>
        public static string GetStorageAreaName(int pStorageAreaID)
        {
            if (mStorageAreas != null && mStorageAreas.Count > 0)
                for (int i = 0; i < mStorageAreas.Count; i++)
                    if (mStorageAreas[i].AreaID == pStorageAreaID)
                        return mStorageAreas[i].Name;
            return "";
        }

        public static int GetStorageAreaID(string pStorageAreaName)
        {
            if (mStorageAreas != null && mStorageAreas.Count > 0)
                for (int i = 0; i < mStorageAreas.Count; i++)
                    if (mStorageAreas[i].Name == pStorageAreaName)
                        return mStorageAreas[i].AreaID;
            return -1;
        }

        public static StorageArea GetStorageArea(int pStorageAreaID)
        {
            if (mStorageAreas != null && mStorageAreas.Count > 0)
                for (int i = 0; i < mStorageAreas.Count; i++)
                    if (mStorageAreas[i].AreaID == pStorageAreaID)
                        return mStorageAreas[i];
            return null;
        }

        public static string GetTableName(int pTableID)
        {
            if (mPredefinedTables != null && mPredefinedTables.Count > 0)
                for (int i = 0; i < mPredefinedTables.Count; i++)
                    if (mPredefinedTables[i].TableID == pTableID)
                        return mPredefinedTables[i].Name;
            return "";
        }

        /// <summary>
        /// Name matches are exact and case-sensitive.
        /// </summary>
        public static int GetTableID(string pTableName)
        {
            if (mPredefinedTables != null && mPredefinedTables.Count > 0)
                for (int i = 0; i < mPredefinedTables.Count; i++)
                    if (mPredefinedTables[i].Name == pTableName)
                        return mPredefinedTables[i].TableID;
            return -1;
        }

        public static PredefinedTable GetTable(int pTableID)
        {
            if (mPredefinedTables != null && mPredefinedTables.Count > 0)
                for (int i = 0; i < mPredefinedTables.Count; i++)
                    if (mPredefinedTables[i].TableID == pTableID)
                        return mPredefinedTables[i];
            return null;
        }

        /// <summary>
        /// These loops read mProductVolumes and mProductWeights directly, so those lists must be
        /// loaded.
        /// </summary>
        public static string GetProductVolumeName(int pVolumeID)
        {
            foreach (ProductVolume _item in mProductVolumes)
                if (_item.VolumeID == pVolumeID)
                    return _item.Name;
            return "";
        }

        /// <summary>
        /// Returns 0, not -1, when the name is unknown.
        /// </summary>
        public static int GetProductVolumeID(string pVolumeName)
        {
            foreach (ProductVolume _item in mProductVolumes)
                if (_item.Name == pVolumeName)
                    return _item.VolumeID;
            return 0;
        }

        public static ProductVolume GetProductVolume(int pVolumeID)
        {
            foreach (ProductVolume _item in mProductVolumes)
                if (_item.VolumeID == pVolumeID)
                    return _item;
            return null;
        }

        public static string GetProductWeightName(int pWeightID)
        {
            foreach (ProductWeight _item in mProductWeights)
                if (_item.WeightID == pWeightID)
                    return _item.Name;
            return "";
        }

        public static int GetProductWeightID(string pWeightName)
        {
            foreach (ProductWeight _item in mProductWeights)
                if (_item.Name == pWeightName)
                    return _item.WeightID;
            return 0;
        }

        public static ProductWeight GetProductWeight(int pWeightID)
        {
            foreach (ProductWeight _item in mProductWeights)
                if (_item.WeightID == pWeightID)
                    return _item;
            return null;
        }

        /// <summary>
        /// Base amount for a weight option in mg or a volume option in ml. Weight wins when both
        /// IDs are given; 0 when neither matches.
        /// </summary>
        public static int GetProductQtyInMeasurement(int pWeightID, int pVolumeID)
        {
            if (pWeightID > 0)
            {
                foreach (ProductWeight _item in mProductWeights)
                    if (_item.WeightID == pWeightID)
                        return _item.AmountInMG;
            }
            else if (pVolumeID > 0)
            {
                foreach (ProductVolume _item in mProductVolumes)
                    if (_item.VolumeID == pVolumeID)
                        return _item.AmountInML;
            }
            return 0;
        }

        /// <summary>
        /// Display text for a product's pack size. Bulk products show kg or L, and small products
        /// convert their sales quantity from mg or ml. Other weight and volume products use the
        /// name of the option with that amount, and anything unmatched shows the raw quantity.
        /// </summary>
        public static string GetProductMeasurementString(SdhProduct pProduct)
        {
            MeasurementTypes _measure = (MeasurementTypes)pProduct.MeasurementTypeID;
            switch (_measure)
            {
                case MeasurementTypes.Weight:
                    if (pProduct.IsBulkProduct)
                    {
                        return "kg";
                    }
                    else if (pProduct.IsSmallProduct)
                    {
                        // Example for weight: 2 500 000 gives 2.5 kg, 500 gives 500 mg, and 5 000
                        // gives 5 g.
                        if (pProduct.SalesQuantity >= 1000000)
                            return ((pProduct.SalesQuantity / 1000000).ToString("0.####") + " kg");
                        else if (pProduct.SalesQuantity <= 999)
                            return (pProduct.SalesQuantity.ToString("0.####") + " mg");
                        else
                            return ((pProduct.SalesQuantity / 1000).ToString("0.####") + " g");
                    }
                    else
                    {
                        foreach (ProductWeight _item in ProductWeights.Where(a => a.AmountInMG == pProduct.SalesQuantity))
                            return _item.Name;
                    }
                    break;
                case MeasurementTypes.Volume:
                    if (pProduct.IsBulkProduct)
                    {
                        return ("L");
                    }
                    else if (pProduct.IsSmallProduct)
                    {
                        // Example for volume: 1 500 gives 1.5 L and 330 gives 330 ml.
                        if (pProduct.SalesQuantity >= 1000)
                            return ((pProduct.SalesQuantity / 1000).ToString("0.####") + " L");
                        else
                            return (pProduct.SalesQuantity.ToString("0.####") + " ml");
                    }
                    else
                    {
                        foreach (ProductVolume _item in ProductVolumes.Where(a => a.AmountInML == pProduct.SalesQuantity))
                            return _item.Name;
                    }
                    break;
                case MeasurementTypes.Unit:
                    return "Units";
            }
            // Reached when no weight or volume option has the product's amount, or for an unknown
            // measurement type.
            return pProduct.SalesQuantity.ToString("0.####");
        }

        /// <summary>
        /// Uses the loading getter, so meal categories load on demand.
        /// </summary>
        public static string GetMealDescription(int mealCategoryID)
        {
            if (MealCategory != null && mealCategoryID > 0)
                foreach (SdlMealCategory _m in MealCategory)
                {
                    if (mealCategoryID == _m.MealCategoryID)
                        return _m.Description;
                }
            return "";
        }

        /// <summary>
        /// Cuts a message before the occurrence of pWordToCount that goes past the cutoff, then
        /// adds a line holding an ellipsis. Occurrences may overlap. Example: lines a, b, c and d
        /// joined by newlines, with a cutoff of 2 newlines, keep a, b and c.
        /// </summary>
        public static string GetCutOffLongString(string pMessage, string pWordToCount, int pOccurrenceCutOff)
        {
            int _iCount = 0;
            for (int i = 0; i < pMessage.Length; i++)
            {
                string _sFound = "";
                for (int j = 0; j < pWordToCount.Length; j++)
                {
                    // Near the end of the message the candidate is shorter than the word, so it
                    // cannot match.
                    if (i + j >= pMessage.Length)
                        break;
                    _sFound += pMessage[i + j];
                }
                if (_sFound == pWordToCount)
                {
                    _iCount++;
                    if (_iCount > pOccurrenceCutOff)
                        return pMessage.Substring(0, i) + "\n...";

                }
            }
            return pMessage;
        }

        /// <summary>
        /// Reads the count before an x, so 3 x 750ml gives 3. The character just before the x is
        /// dropped, so a space must come before it. Text without an x is parsed whole, and empty
        /// text gives 0.
        /// </summary>
        public static decimal GetStockCellAmount(string pCellText)
        {
            int index = pCellText.IndexOf('x');
            if (index > 0)
            {
                return Convert.ToDecimal(pCellText.Substring(0, index - 1));
            }
            else
            {
                if (string.IsNullOrEmpty(pCellText))
                    return 0;
                return Convert.ToDecimal(pCellText);
            }
        }

        /// <summary>
        /// Splits a query string into a dictionary, so a=1&amp;b=2 gives a→1 and b→2. A pair
        /// without = throws, a repeated key throws, and anything after a second = is dropped.
        /// </summary>
        public static Dictionary<string, string> GetHTTPVariables(string pWebBrowserText)
        {
            Dictionary<string, string> _dict = new Dictionary<string, string>();
            string[] array = pWebBrowserText.Split('&');
            foreach (string row in array)
            {
                string[] keyVal = row.Split('=');
                _dict.Add(keyVal[0], keyVal[1]);
            }
            return _dict;
        }

        /// <summary>
        /// Exchange rate of the currency named as the venue's alternative currency, or 0 when no
        /// currency has that name.
        /// </summary>
        public static decimal getActiveVenueAltCurrencyRate()
        {
            if (SdlCache.ActiveVenueAltCurrencyActivated || SdlCache.Currencies.Count > 0)
                foreach (SdhCurrency _cur in SdlCache.Currencies)
                {
                    if (_cur.Name == SdlCache.ActiveVenueAltCurrencyName)
                        return _cur.ExchangeRate;
                }
            return 0;
        }

        /// <summary>
        /// The venue's forex date without its time. Gives today when the venue row is missing, and
        /// the last row's value if there are several. Database errors are rethrown, wrapped with a
        /// message.
        /// </summary>
        public static DateTime GetForexDate()
        {
            DateTime _rtnDate = DateTime.Today;
            try
            {
                string _sStr = "SELECT ForexDate FROM SdVenues WHERE VenueID=" + JalvaVel.SdlCache.ActiveVenueID.ToString();
                DataTable _dt = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(_sStr));
                // Each row overwrites the result, so the last one read wins.
                foreach (var item in _dt.Rows)
                {
                    DataRow _dr = (DataRow)item;
                    _rtnDate = SdlDB.SQLGetDateTime(_dr[0]);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the Forex Date", ex);
            }
            return _rtnDate.Date;
        }

        /// <summary>
        /// Returns the currency named as the venue's alternative currency. Otherwise returns a
        /// built-in currency with ID -1, rate 1 and the venue's own symbol, so conversions leave
        /// amounts unchanged.
        /// </summary>
        public static SdhCurrency GetAltCurrency()
        {
            if (SdlCache.ActiveVenueAltCurrencyActivated || SdlCache.Currencies.Count > 0)
                foreach (SdhCurrency _cur in SdlCache.Currencies)
                {
                    if (_cur.Name == SdlCache.ActiveVenueAltCurrencyName)
                        return _cur;
                }
            return new SdhCurrency() { CurrencyID = -1, ExchangeRate = 1, Name = ActiveVenueCurrencySymbol, Symbol = ActiveVenueCurrencySymbol };
        }

        /// <summary>
        /// A name and user ID for list controls, which show the name.
        /// </summary>
        public struct EmployeeInfo
        {
            public string mName;
            public int mUserID;
            public override string ToString()
            {
                return mName;
            }
        }

        /// <summary>
        /// Rounds to the nearest multiple of the option's numeric value; Math.Round on decimal
        /// rounds halves to even. Example with a step of 5: 123 gives 125, while 62.5 gives 12.5 →
        /// 12 → 60.
        /// </summary>
        public static decimal RoundToNearest(decimal pValue, RoundOption pRoundOption)
        {
            if (pRoundOption == RoundOption.None)
                return pValue;
            return (Math.Round((pValue / (int)pRoundOption), 0) * (int)pRoundOption);
        }

        /// <summary>
        /// Inserts a line break after every run of pCharLength characters. Because . does not match
        /// a newline, counting restarts at each existing break. Example: 85 characters at width 40
        /// break after the 40th and the 80th.
        /// </summary>
        public static string WrapText(string pStr, int pCharLength = 40)
        {
            if (string.IsNullOrEmpty(pStr))
                return string.Empty;
            return Regex.Replace(pStr, "(.{" + pCharLength.ToString() + "})", "$1" + System.Environment.NewLine);
        }

        /// <summary>
        /// Current cost price for the product's stock quantity, taking pQty when positive or else
        /// the balance across all storage areas. Falls back to the product's own CostPrice when the
        /// result is zero or less.
        /// </summary>
        public static decimal GetAvgPrice(SdhProduct pProduct, decimal pQty = 0)
        {
            decimal _qty = pQty > 0 ? pQty : SdlDB.DBServer.GetProductBalanceInAllStorageAreas(pProduct.ProductID);
            // Weight quantities are divided by 1000 before the cost lookup.
            if (pProduct.MeasurementTypeID == (int)MeasurementTypes.Weight)
                _qty /= 1000;
            decimal _result = SdlDB.DBServer.GetProductCurrentCostPrice(pProduct, _qty, -1);
            if (_result <= 0)
                _result = pProduct.CostPrice;
            return _result;
        }

        /// <summary>
        /// Whole sellable units of a product in one storage area, rounded down.
        /// </summary>
        public static decimal getUnitsAvailableInStorageArea(SdhProduct pProduct, int pStorageAreaID)
        {
            decimal result = 0;

            if (pProduct.IsSmallProduct)
            {
                result = SdlDB.DBServer.GetCurrentBalanceInStorageAreaForSmaillerUnit(pProduct.ProductID, pStorageAreaID);
            }
            else
            {
                result = SdlDB.DBServer.GetProductBalanceInStorageArea(pProduct.ProductID, pStorageAreaID);
            }

            // Bulk products are converted from ml or mg to litres or kilograms, matching the L and
            // kg that GetProductMeasurementString shows for them.
            if (pProduct.IsBulkProduct)
            {
                if (pProduct.MeasurementTypeID == (int)MeasurementTypes.Volume)
                    result = (result / 1000);
                else if (pProduct.MeasurementTypeID == (int)MeasurementTypes.Weight)
                    result = (result / (1000 * 1000));
            }
            else if (pProduct.SalesQuantity > 0 && !pProduct.IsSmallProduct)
            {
                // Other products are divided by their pack size; for example, 2 250 with a sales
                // quantity of 750 gives 3.
                result = result / pProduct.SalesQuantity;
            }
            // Partial units are dropped, so 2.9 becomes 2.
            return Math.Floor(result);
        }

        /// <summary>
        /// Asks WMI for the computer's workgroup and compares it, ignoring case, with a fixed name.
        /// A missing value fails the match, and any WMI error is logged and gives false.
        /// </summary>
        public static bool IsLordaliaPC()
        {
            try
            {
                SelectQuery _searchQuery = new SelectQuery("Win32_ComputerSystem");
                ManagementObjectSearcher _search = new ManagementObjectSearcher(_searchQuery);
                string _result = string.Empty;
                foreach (ManagementObject _disk in _search.Get())
                {
                    _result = _disk["Workgroup"] as string;
                    if (!string.IsNullOrEmpty(_result) && _result.ToUpper() == "LORDALIA")
                    {
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(_result) && _result.ToUpper() == "LORDALIA")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, SdlDB.LogType.System);
            }
            return false;
        }

        /// <summary>
        /// Compares the upper-cased machine name with a fixed list of names. Errors are logged and
        /// give false.
        /// </summary>
        public static bool IsLordaliaDevelopmentPC()
        {
            bool _result = false;
            try
            {
                string _sDeviceName = System.Environment.MachineName.ToUpper();
                switch (_sDeviceName)
                {
                    case "DEV-PC-01":
                    case "DEV-PC-02":
                    case "DEV-PC-03":
                    case "DEV-PC-04":
                    case "DEV-PC-05":
                    case "DEV-LAPTOP-03":
                    case "DEV-PC-06":
                        _result = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _result = false;
                SdlDB.WriteLog(ex, SdlDB.LogType.System);
            }
            return _result;
        }

        /// <summary>
        /// Copies an object graph by serialising it with BinaryFormatter and reading it back. Every
        /// type in the graph must be marked serialisable, or a SerializationException is thrown.
        /// </summary>
        public static T DeepCopy<T>(T pObject)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter _formatter = new BinaryFormatter();
                _formatter.Serialize(ms, pObject);
                ms.Position = 0;
                return (T)_formatter.Deserialize(ms);
            }
        }

        /// <summary>
        /// Columns of a cached table, loaded from the database the first time they are asked for
        /// and kept on the table entry. Returns null when the table is not listed.
        /// </summary>
        public static List<JalvaVel.LordaliaWCF.Column> TableColumns(string pTableName)
        {
            foreach (Table _table in DatabaseTables)
            {
                if (_table.mName == pTableName)
                {
                    if (_table.mColumns == null || _table.mColumns.Count <= 0)
                        _table.mColumns = DBServer.TableColumns(_table.mName);
                    return _table.mColumns;

                }
            }
            return null;
        }

        /// <summary>
        /// Input length for a column: its declared length for string columns, or 8000 when that
        /// length is negative; 12 for decimal and int; 20 for any other type. Returns 200 when the
        /// table or column is unknown.
        /// </summary>
        public static int UIColumnLength(string pTableName, string pColumnName)
        {
            List<Column> _cols = TableColumns(pTableName);
            if (_cols != null)
                foreach (Column _item in _cols)
                {
                    if (_item.mName == pColumnName)
                    {
                        if (GetCodeDataType(_item.mDataType) == typeof(string).ToString())
                            return (_item.mLength < 0 ? 8000 : _item.mLength);
                        else if (GetCodeDataType(_item.mDataType) == typeof(decimal).ToString())
                            return 12;
                        else if (GetCodeDataType(_item.mDataType) == typeof(int).ToString())
                            return 12;
                        else
                            return 20;
                    }
                }
            return 200;
        }

        /// <summary>
        /// Maps a SQL Server type name to the full name of its .NET type, for example money to
        /// System.Decimal. Names must be lower case as listed, and unknown names map to
        /// System.String.
        /// </summary>
        public static string GetCodeDataType(string pDataType)
        {
            if (pDataType == "int") { return typeof(Int32).ToString(); }
            if (pDataType == "varchar") { return typeof(String).ToString(); }
            if (pDataType == "nvarchar") { return typeof(String).ToString(); }
            if (pDataType == "char") { return typeof(String).ToString(); }
            if (pDataType == "smallint") { return typeof(Int16).ToString(); }
            if (pDataType == "datetime") { return typeof(DateTime).ToString(); }
            if (pDataType == "varbinary") { return typeof(Byte[]).ToString(); }
            if (pDataType == "money") { return typeof(Decimal).ToString(); }
            if (pDataType == "decimal") { return typeof(Decimal).ToString(); }
            if (pDataType == "bit") { return typeof(Boolean).ToString(); }
            if (pDataType == "timestamp") { return typeof(Byte[]).ToString(); }
            if (pDataType == "binary") { return typeof(Byte[]).ToString(); }
            if (pDataType == "numeric") { return typeof(Decimal).ToString(); }
            if (pDataType == "smallmoney") { return typeof(Decimal).ToString(); }
            if (pDataType == "bigint") { return typeof(Int64).ToString(); }
            if (pDataType == "float") { return typeof(Double).ToString(); }
            if (pDataType == "real") { return typeof(Single).ToString(); }
            if (pDataType == "text") { return typeof(String).ToString(); }
            if (pDataType == "tinyint") { return typeof(Byte).ToString(); }
            if (pDataType == "smalldatetime") { return typeof(DateTime).ToString(); }
            if (pDataType == "image") { return typeof(Byte[]).ToString(); }
            if (pDataType == "uniqueidentifier") { return typeof(Guid).ToString(); }
            if (pDataType == "sql_variant") { return typeof(Object).ToString(); }
            if (pDataType == "ntext") { return typeof(String).ToString(); }
            if (pDataType == "nchar") { return typeof(String).ToString(); }
            return typeof(String).ToString();
        }

        /// <summary>
        /// True when a product is not a stock item; a small product is judged by its master product
        /// instead. False for unknown products, or for a small product whose master is not cached.
        /// </summary>
        public static bool IsGeneralExpense(int pProductID)
        {
            if (pProductID <= 0)
                return false;
            for (int i = 0; i < mProducts.Count; i++)
            {
                if (mProducts[i].ProductID == pProductID)
                {
                    if (!mProducts[i].IsSmallProduct)
                        return !mProducts[i].IsStockItem;
                    else
                    {
                        for (int j = 0; j < mProducts.Count; j++)
                        {
                            if (mProducts[j].ProductID == mProducts[i].MasterProductID)
                                return !mProducts[j].IsStockItem;
                        }
                    }
                }
            }
            return false;
        }

        public static bool ListIsNullOrEmpty<T>(List<T> pList)
        {
            return (pList == null || pList.Count <= 0);
        }

        public static bool GuidIsNullOrEmpty(Guid pGuid)
        {
            return (pGuid == Guid.Empty);
        }

        /// <summary>
        /// Draws the image scaled to exactly the given size, without keeping its aspect ratio,
        /// using high-quality settings. The caller owns the returned bitmap and must dispose it.
        /// </summary>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            // Copies the source image's resolution so the new bitmap keeps the same DPI.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    // Mirrors edge pixels beyond the border so interpolation at the edges does not
                    // blend in empty pixels, which would leave a faint frame.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

        /// <summary>
        /// Storage areas with IDs from 1 to 999 can never be deactivated. Any other area can be
        /// deactivated only when it holds no stock, and a message is shown when it does.
        /// </summary>
        public static bool MayDeactivateStorageArea(int pStorageAreaID)
        {
            if (pStorageAreaID < 1000 && pStorageAreaID > 0)
            {
                return false;
            }
            if (DBServer.StorageAreaHasStock(pStorageAreaID))
            {
                MessageBox.Show("The Storage Area still has stock in it.\nFirst transfer the stock to a different storage area or Issue the stock out.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Settings of one terminal, filled from TERM.config or from fixed values by
        /// GetPOSTerminalInfo. As a struct, it is copied on every read of ActiveTerminal.
        /// </summary>
        public struct POSTerminal
        {
            public int RateNameID;
            public int POSTerminalID;
            public string TerminalNo;
            public bool ShowCategoryProductsOnly;
            public bool ShowProductsPrice;
            public bool ShowProductsCode;
            public bool UseWordInvoice;
            public bool AddTextMessageOnProcess;
            public bool ForceCoversOnNewTable;
            public bool CashDrawerExist;
            public bool PermitDuplicateTables;
            public bool ShowSeparator;
            public bool DisableSales;
            public bool ShowStock;
            public string CombinedPrinter;
            public int Layout;
            public bool DescendingOrder;
            public bool UsePredefinedTables;
            public int ChequeRaplacementID;
            public bool ExcludeResSystem;
            public bool IgnorePrintWarnings;
            public bool TableQuickClose;
            public bool ShowGratuityInvoice;
            public bool ShowSignatureInvoice;
            public bool ShowGratuityProForma;
            public bool ShowSignatureProForma;
            public string FooterProForma;
            public string FooterInvoice;
            public bool EnablePlateControl;
            public bool PrintRaw;
            public bool PrintLocal;
            public bool OpenCashDrawerAllPayments;
            public int DefaultPaymentDeviceID;
            public int PosTheme;
            public bool TakeoutsRequireContactDetails;
            public Int64 ZapperSiteID;
            public string ScalePort;
        }

        public static int DefaultScaleProductID = 1000;
        #endregion
    }
}
