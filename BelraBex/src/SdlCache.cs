/*
 * Holds the application's shared reference data in static fields behind lazily loading properties:
 * each getter calls the matching LoadAll on first use, and setting a property to null makes its
 * next read reload. Constructing an SdlCache sets the current thread's culture, clears the caches
 * through ResetAll and then reloads them eagerly, loading the venue list before mActiveVenueID is
 * taken from its first entry. The first venue acts as the active venue throughout. It supplies the
 * web service address and credentials, the shared contact database name, deposit percentages,
 * currency settings and the server number used in field names. The other static helpers search
 * these cached lists for taxes, products, users, currencies and dates, compute tax and measurement
 * values, flatten transactions together with their levies, and keep a registry of payment-device
 * socket connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Data.SqlClient;
using System.Data;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Management;
using Newtonsoft.Json;
using System.Drawing;
using BelraBex.PMS2WEB;
using System.Threading;
using Utils = SBase.Utils;

namespace BelraBex
{
    #region Content

    // ---------------------------- SdlCache Class ----------------------------------------
    /// <summary>
    /// Summary description for SdlCache.
    /// </summary>
    public class SdlCache
    {
        /// <summary>
        /// Gets the web service
        /// </summary>
        public static BelraBex.PMS2WEB.PMS2WEB PMS2WEB
        {
            // Builds the web service proxy on first use and again whenever mActiveVenueID is not
            // positive. Only the constructor sets mActiveVenueID, so before any SdlCache has been
            // constructed, or after a bare ResetAll, every read rebuilds the proxy and reloads the
            // venues from the database.
            get
            {
                if (mPMS2WEB == null || mActiveVenueID <= 0)
                {
                    // Get authentication credentials from the venue
                    SdlVenueInfo venue = ActiveVenueFromDB;

                    // The venue comes from a forced database reload through ActiveVenueFromDB, so
                    // the proxy uses the current first venue's address and ID rather than a cached
                    // copy.
                    mPMS2WEB = new BelraBex.PMS2WEB.PMS2WEB();
                    mPMS2WEB.Timeout = 300000; //5mins
                    // When the venue list was empty, ActiveVenue returns a default SdlVenueInfo,
                    // and the URL and ID are then whatever that default instance holds.
                    mPMS2WEB.Url = venue.CRSAddress;
                    BelraBex.PMS2WEB.AuthenticationHeader auth = new BelraBex.PMS2WEB.AuthenticationHeader();
                    auth.UserID = venue.VenueID;
                    // The password is the Base64 of the UTF-8 text of the venue ID. For VenueID
                    // 12, the text "12" is the bytes 0x31 0x32, which encode to "MTI=".
                    auth.Password = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(venue.VenueID.ToString()));
                    mPMS2WEB.AuthenticationHeaderValue = auth;
                }
                return mPMS2WEB;
            }
        }

        /// <summary>
        /// Gets or sets the active venue
        /// </summary>
        public static SdlVenueInfo ActiveVenue
        {
            get
            {
                // Venues loads the list on first use; the result can still be null or empty, which
                // the next check handles.
                if (Venues == null)
                {
                    mVenues = SdlVenues.LoadAll();
                }

                // Guarantees a non-null first element. When loading gave no list, an empty list or
                // a null first entry, the cache is replaced by a one-item list holding a default
                // SdlVenueInfo, so callers never see null but may get a venue with default values.
                if (mVenues == null || mVenues.Count <= 0 || mVenues[0] == null)
                {
                    mVenues = new List<SdlVenueInfo>();
                    mVenues.Add(new SdlVenueInfo());
                }
                return mVenues[0];
            }
            set
            {
                // Replaces only the first venue. mVenues must already hold at least one entry, for
                // example after a read of ActiveVenue, or this throws.
                mVenues[0] = value;
            }
        }

        /// <summary>
        /// Gets the active venue from the database
        /// </summary>
        public static SdlVenueInfo ActiveVenueFromDB
        {
            get
            {
                // force refresh from db by  setting the venue to null
                mVenues = null;

                // Reading ActiveVenue after clearing mVenues triggers SdlVenues.LoadAll; every
                // other cached list is left as it was.
                return ActiveVenue;
            }
        }

        /// <summary>
        /// Lazily loaded venue list shared with ActiveVenue; index 0 is treated as the active venue
        /// everywhere in this class, and setting null makes the next read reload from the database.
        /// </summary>
        public static List<SdlVenueInfo> Venues
        {
            get
            {
                if (mVenues == null)
                {
                    mVenues = SdlVenues.LoadAll();
                }
                return mVenues;
            }
            set
            {
                mVenues = value;
            }
        }

        public static SdlLookupList LuLookupTitles
        {
            get
            {
                if (mLookupTitles == null)
                {
                    // Titles can live in the shared contact database, so the table name goes
                    // through GetSharedTableName. The list is built once and kept until ResetAll
                    // or the setter replaces it.
                    mLookupTitles = new SdlLookupList(GetSharedTableName("SdlTitles") ?? "", "TitleID", "Name", "", "ORDER BY NAME");
                }
                return mLookupTitles;
            }
            set { mLookupTitles = value; }
        }

        public static SdlLookupList LuLookupTitlesActive
        {
            get
            {
                if (mLookupTitlesActive == null)
                {
                    // Reads the same table as LuLookupTitles but only its active rows. The two
                    // caches are independent, so resetting one does not refresh the other.
                    mLookupTitlesActive = new SdlLookupList(GetSharedTableName("SdlTitles") ?? "", "TitleID", "Name", "WHERE IsActive=" + Utils.SQLBoolean(true), "ORDER BY Name");
                }
                return mLookupTitlesActive;
            }
            set { mLookupTitlesActive = value; }
        }

        public static SdlLookupList LuLookupPOSRevenueIDs
        {
            get
            {
                if (mLookupPOSRevenueIDs == null)
                {
                    // This table name is passed unchanged because it is not in the IsSharedTable
                    // list and always comes from the venue's own database.
                    mLookupPOSRevenueIDs = new SdlLookupList("SdlPOSRevenueCentres", "POSRevenueID", "Name", "", "ORDER BY Name");
                }
                return mLookupPOSRevenueIDs;
            }
            set { mLookupPOSRevenueIDs = value; }
        }

        public static SdlLookupList LuLookupDependantTypes
        {
            get
            {
                if (mLookupDependantTypes == null)
                {
                    mLookupDependantTypes = new SdlLookupList("SlDependantTypes", "DependantTypeID", "Name", "", "ORDER BY Name");
                }
                return mLookupDependantTypes;
            }
            set { mLookupDependantTypes = value; }
        }

        public static SdlLookupList LuLookupCCardTypes
        {
            get
            {
                if (mLookupCCardTypes == null)
                {
                    mLookupCCardTypes = new SdlLookupList(GetSharedTableName("SdlCCardTypes") ?? "", "CCardTypeID", "Name", "", "ORDER BY Name");
                }
                return mLookupCCardTypes;
            }
            set { mLookupCCardTypes = value; }
        }

        public static SdlLookupList LuLookupTaskStatuses
        {
            get
            {
                if (mLookupTaskStatuses == null)
                {
                    // Task statuses, task types and campaign statuses are ordered by their ID
                    // rather than by name, so their display order follows the stored IDs.
                    mLookupTaskStatuses = new SdlLookupList("SlTaskStatuses", "TaskStatusID", "Name", "", "ORDER BY TaskStatusID");
                }
                return mLookupTaskStatuses;
            }
            set { mLookupTaskStatuses = value; }
        }

        public static SdlLookupList LuLookupTaskTypes
        {
            get
            {
                if (mLookupTaskTypes == null)
                {
                    mLookupTaskTypes = new SdlLookupList("SlTaskTypes", "TaskTypeID", "Name", "", "ORDER BY TaskTypeID");
                }
                return mLookupTaskTypes;
            }
            set { mLookupTaskTypes = value; }
        }

        public static SdlLookupList LuLookupCampaignStatuses
        {
            get
            {
                if (mLookupCampaignStatuses == null)
                {
                    mLookupCampaignStatuses = new SdlLookupList("SlCampaignStatuses", "CampaignStatusID", "Name", "", "ORDER BY CampaignStatusID");
                }
                return mLookupCampaignStatuses;
            }
            set { mLookupCampaignStatuses = value; }
        }

        public static SdlLookupList LuLookupRelationshipTypes
        {
            get
            {
                if (mLookupRelationshipTypes == null)
                {
                    mLookupRelationshipTypes = new SdlLookupList(GetSharedTableName("SdlRelationshipTypes") ?? "", "RelationshipTypeID", "Name", "", "ORDER BY Name");
                }
                return mLookupRelationshipTypes;
            }
            set { mLookupRelationshipTypes = value; }
        }

        public static SdlLookupList LuLookupLanguages
        {
            get
            {
                if (mLookupLanguages == null)
                {
                    mLookupLanguages = new SdlLookupList(GetSharedTableName("SdlLanguages") ?? "", "LanguageID", "Name", "", "ORDER BY Name");
                }
                return mLookupLanguages;
            }
            set { mLookupLanguages = value; }
        }

        public static SdlLookupList LuLookupBankAccountTypes
        {
            get
            {
                if (mLookupBankAccountTypes == null)
                {
                    mLookupBankAccountTypes = new SdlLookupList(GetSharedTableName("SdlBankAccountTypes") ?? "", "BankAccountTypeID", "Name", "", "ORDER BY Name");
                }
                return mLookupBankAccountTypes;
            }
            set { mLookupBankAccountTypes = value; }
        }

        public static SdlLookupList LuLookupEthnicities
        {
            get
            {
                if (mLookupEthnicities == null)
                {
                    mLookupEthnicities = new SdlLookupList(GetSharedTableName("SdlEthnicities") ?? "", "EthnicityID", "Name", "", "ORDER BY Name");
                }
                return mLookupEthnicities;
            }
            set { mLookupEthnicities = value; }
        }

        public static SdlLookupList LuLookupReligions
        {
            get
            {
                if (mLookupReligions == null)
                {
                    mLookupReligions = new SdlLookupList(GetSharedTableName("SdlReligions") ?? "", "ReligionID", "Name", "", "ORDER BY Name");
                }
                return mLookupReligions;
            }
            set { mLookupReligions = value; }
        }

        public static SdlLookupList LuLookupStatus
        {
            get
            {
                if (mLookupStatus == null)
                {
                    // SlStatus is in the shared-table list, so when the venue shares a contact
                    // database this reads the status table from that database.
                    mLookupStatus = new SdlLookupList(GetSharedTableName("SlStatus") ?? "", "StatusID", "Name", "", "ORDER BY Name");
                }
                return mLookupStatus;
            }
            set { mLookupStatus = value; }
        }

        public static List<SdlContactType> LuContactTypes
        {
            get
            {
                if (mContactTypes == null)
                {
                    // Contact and account types are plain lists from their own LoadAll rather than
                    // SdlLookupList instances.
                    mContactTypes = SdlContactTypes.LoadAll();
                }
                return mContactTypes;
            }
            set { mContactTypes = value; }
        }
        public static List<SdlAccountType> LuAccountTypes
        {
            get
            {
                if (mAccountTypes == null)
                {
                    mAccountTypes = SdlAccountTypes.LoadAll();
                }
                return mAccountTypes;
            }
            set { mAccountTypes = value; }
        }

        public static SdhInvoiceLayout InvoiceLayout
        {
            get
            {
                if (mInvoiceLayout == null)
                {
                    // The invoice layout is built by its constructor rather than by a LoadAll;
                    // setting it to null makes the next read construct a new one.
                    mInvoiceLayout = new SdhInvoiceLayout();
                }
                return mInvoiceLayout;
            }
            set { mInvoiceLayout = value; }
        }

        public static List<Structs.AppSecurityInfo> AppSecurities
        {
            get
            {
                if (mAppSecurities == null)
                {
                    mAppSecurities = SdhUserSecurity.LoadAll();
                }
                return mAppSecurities;
            }
            set { mAppSecurities = value; }
        }

        public static List<Structs.TaxInfo> Taxes
        {
            get
            {
                if (mTaxes == null)
                {
                    mTaxes = SdhTaxes.LoadAll();
                }
                return mTaxes;
            }
            set { mTaxes = value; }
        }
        public static List<Structs.TaxInfo> CacheTaxes
        {
            get
            {
                // Unlike Taxes, this getter reloads from the database on every read and overwrites
                // the shared mTaxes, so later reads of Taxes also see the fresh list.
                mTaxes = SdhTaxes.LoadAll();
                return mTaxes;
            }
            set { mTaxes = value; }
        }

        public static List<SdhCurrency> Currencies
        {
            get
            {
                if (mCurrencies == null)
                {
                    mCurrencies = SdhCurrencies.LoadAll();
                }
                return mCurrencies;
            }
            set { mCurrencies = value; }
        }

        public static List<Table> Tables
        {
            get
            {
                if (mTables == null)
                {
                    mTables = BelraBex.Tables.LoadAll();
                }
                return mTables;
            }
            set { mTables = value; }
        }

        public static List<SdhBudget> Budgets
        {
            get
            {
                if (mBudgets == null)
                {
                    mBudgets = SdhBudgets.LoadAll();
                }
                return mBudgets;
            }
            set { mBudgets = value; }
        }

        public static List<SdhBudgetTable> BudgetsTable
        {
            get
            {
                if (mBudgetsTable == null)
                {
                    mBudgetsTable = SdhBudgetsTable.LoadAll();
                }
                return mBudgetsTable;
            }
            set { mBudgetsTable = value; }
        }

        public static List<SdhProductStatus> ProductStatuses
        {
            get
            {
                if (mProductStatuses == null)
                {
                    // The false argument here, and the -1 used for reservation reasons, are passed
                    // exactly as the constructor passes them, so lazy and eager loading give the
                    // same lists.
                    mProductStatuses = SdhProductStatuses.LoadAll(false);
                }
                return mProductStatuses;
            }
            set { mProductStatuses = value; }
        }

        public static List<SdlReservationReason> ReservationReasons
        {
            get
            {
                if (mReservationReasons == null)
                {
                    mReservationReasons = SdlReservationReasons.LoadAll(-1);
                }
                return mReservationReasons;
            }
            set { mReservationReasons = value; }
        }

        public static List<SdlMealCategory> MealCategories
        {
            get
            {
                if (mMealCategory == null)
                {
                    mMealCategory = SdlMealCategories.LoadAll();
                }
                return mMealCategory;
            }
            set { mMealCategory = value; }
        }

        /// <summary>
        /// Gets or sets the terminals
        /// </summary>
        public static List<SdhTerminal> Terminals
        {
            get
            {
                if (mTerminals == null)
                {
                    // The cached terminals are what IsCategoryAndStorageLinkedToTerminal searches.
                    mTerminals = SdhTerminals.LoadAll();
                }
                return mTerminals;
            }
            set
            {
                mTerminals = value;
            }
        }

        public static List<SdlUser> Users
        {
            get
            {
                if (mUsers == null)
                {
                    // Users load with an empty string argument; ReloadUsers, UserDisplayName and
                    // GetUserFromUserID use the same call.
                    mUsers = SdlUsers.LoadAll("");
                }
                return mUsers;
            }
            set { mUsers = value; }
        }

        public static List<SdhRateName> RateNames
        {
            get
            {
                if (mRateNames == null)
                {
                    mRateNames = SdhRateNames.LoadAll(false);
                }
                return mRateNames;
            }
            set { mRateNames = value; }
        }

        public static List<Structs.AccountsStruct> Accounts
        {
            get
            {
                if (mAccounts == null)
                {
                    // The account structures cached here are what GetAccountDepositPercentage
                    // searches for per-account deposit percentages.
                    mAccounts = SdlAccount.GetAccountsStruct();
                }
                return mAccounts;
            }
            set { mAccounts = value; }
        }

        public static List<SdlMarketCategory> MarketCategories
        {
            get
            {
                if (mMarketCategories == null)
                {
                    mMarketCategories = SdlMarketCategories.LoadAll();
                }
                return mMarketCategories;
            }
            set { mMarketCategories = value; }
        }

        public static List<SdlReservationTextThree> ReservationText3s
        {
            get
            {
                if (mReservationText3s == null)
                {
                    mReservationText3s = SdlReservationTextThrees.LoadAll();
                }
                return mReservationText3s;
            }
            set { mReservationText3s = value; }
        }

        public static List<SdhProductType> ProductTypes
        {
            get
            {
                if (mProductTypes == null)
                {
                    mProductTypes = SdhProductTypes.LoadAll();
                }
                return mProductTypes;
            }
            set { mProductTypes = value; }
        }

        public static List<SdlReservationType> ResTypes
        {
            get
            {
                if (mResTypes == null)
                {
                    mResTypes = SdlReservationTypes.LoadAll();
                }
                return mResTypes;
            }
            set { mResTypes = value; }
        }

        public static List<SdhProduct> Products
        {
            get
            {
                if (mProducts == null)
                {
                    // Products is the list that the product helpers further down search linearly
                    // by ProductID.
                    mProducts = SdhProducts.LoadAll();
                }
                return mProducts;
            }
            set { mProducts = value; }
        }

        public static List<SdlReservationStatus> ReservationStatuses
        {
            get
            {
                if (mReservationStatuses == null)
                {
                    mReservationStatuses = SdlReservationStatuses.LoadAll();
                }
                return mReservationStatuses;
            }
            set { mReservationStatuses = value; }
        }

        public static List<SdlContactText1> ContactText1s
        {
            get
            {
                if (mContacText1s == null)
                {
                    mContacText1s = SdlContactText1s.LoadAll();
                }
                return mContacText1s;
            }
            set { mContacText1s = value; }
        }

        public static List<SdlContactText2> ContactText2s
        {
            get
            {
                if (mContacText2s == null)
                {
                    mContacText2s = SdlContactText2s.LoadAll();
                }
                return mContacText2s;
            }
            set { mContacText2s = value; }
        }

        public static List<SdlCountry> Countries
        {
            get
            {
                if (mCountries == null)
                {
                    mCountries = SdlCountries.LoadAll();
                }
                return mCountries;
            }
            set { mCountries = value; }
        }

        public static List<SdlReferal> Referals
        {
            get
            {
                if (mReferals == null)
                {
                    mReferals = SdlReferals.LoadAll();
                }
                return mReferals;
            }
            set { mReferals = value; }
        }

        public static List<SdlPaymentType> PaymentTypes
        {
            get
            {
                if (mPaymentTypes == null)
                {
                    mPaymentTypes = SdlPaymentTypes.LoadAll();
                }
                return mPaymentTypes;
            }
            set { mPaymentTypes = value; }
        }

        public static List<SdlExpenseType> ExpenseTypes
        {
            get
            {
                if (mExpenseTypes == null)
                {
                    mExpenseTypes = SdlExpenseTypes.LoadAll();
                }
                return mExpenseTypes;
            }
            set { mExpenseTypes = value; }
        }

        /// <summary>
        /// Web service proxy cached by the PMS2WEB property. ResetAll does not clear it, so it is
        /// rebuilt only when mActiveVenueID is not positive at the time of a read.
        /// </summary>
        private static BelraBex.PMS2WEB.PMS2WEB mPMS2WEB = null;

        private static List<SdhTerminal> mTerminals = null;

        private static SdlLookupList mLookupTitles = null;

        private static SdlLookupList mLookupTitlesActive = null;

        private static SdlLookupList mLookupPOSRevenueIDs = null;

        private static SdlLookupList mLookupDependantTypes = null;

        private static SdlLookupList mLookupCCardTypes = null;

        private static SdlLookupList mLookupTaskStatuses = null;

        private static SdlLookupList mLookupTaskTypes = null;

        private static SdlLookupList mLookupCampaignStatuses = null;

        private static SdlLookupList mLookupRelationshipTypes = null;

        private static SdlLookupList mLookupLanguages = null;

        private static SdlLookupList mLookupBankAccountTypes = null;

        private static SdlLookupList mLookupEthnicities = null;

        private static SdlLookupList mLookupReligions = null;

        private static SdlLookupList mLookupStatus = null;

        private static List<SdlContactType> mContactTypes = null;

        private static List<SdlAccountType> mAccountTypes = null;

        private static List<SellingOptions> mSellingOptions = null;

        private static List<SdlPOSRateRules> mPosRateRules = null;

        private static List<SdlUser> mUsers = null;

        private static List<SdhRateName> mRateNames = null;

        private static List<Structs.AccountsStruct> mAccounts = null;

        private static List<SdlMarketCategory> mMarketCategories = null;

        private static List<SdlReservationTextThree> mReservationText3s = null;

        private static List<SdhProductType> mProductTypes = null;

        private static List<SdlReservationType> mResTypes = null;

        private static List<SdhProduct> mProducts = null;

        private static List<SdlReservationStatus> mReservationStatuses = null;

        private static List<SdlContactText1> mContacText1s = null;

        private static List<SdlContactText2> mContacText2s = null;

        private static List<SdlCountry> mCountries = null;

        private static List<SdlReferal> mReferals = null;

        private static List<SdlPaymentType> mPaymentTypes = null;

        private static List<SdlExpenseType> mExpenseTypes = null;
        
        private static List<SdlMealCategory> mMealCategory = null;

        private static List<Structs.LevyInfo> mLevies = null;

        private static List<SdlReservationReason> mReservationReasons = null;

        private static List<SdhProductStatus> mProductStatuses = null;

        private static List<SdhBudget> mBudgets = null;

        private static List<SdhBudgetTable> mBudgetsTable = null;

        private static List<Table> mTables = null;

        private static List<SdhCurrency> mCurrencies = null;

        private static List<Structs.TaxInfo> mTaxes = null;

        private static List<Structs.AppSecurityInfo> mAppSecurities = null;

        private static SdhInvoiceLayout mInvoiceLayout = null;

        /// <summary>
        /// Venue list backing Venues and ActiveVenue; its first element is the active venue.
        /// </summary>
        private static List<SdlVenueInfo> mVenues = null;

        /// <summary>
        /// VenueID of the first venue, set by the constructor. -1 means not yet set and makes the
        /// PMS2WEB property rebuild the proxy; IsLockedByCRS uses this value in the web reservation
        /// number prefix.
        /// </summary>
        private static int mActiveVenueID = -1;

        private static List<SalesDepartment> mSalesDepartments = null;

        private static List<SubCategory> mSubCategories = null;

        private static List<StorageArea> mStorageAreas = null;

        private static List<PredefinedTable> mPredefinedTables = null;

        private static List<string> mIssueReasons = null;

        private static List<ProductVolume> mProductVolumes = null;

        private static List<ProductWeight> mProductWeights = null;

        public static List<Structs.LevyInfo> Levies
        {
            get
            {
                if (mLevies == null)
                {
                    mLevies = SdhLevies.LoadAll();
                }
                return mLevies;
            }
            set { mLevies = value; }
        }

        public static List<Structs.LevyInfo> CacheLevies
        {
            get
            {
                // Always reloads levies from the database and stores them in mLevies, so Levies
                // returns the fresh list afterwards as well.
                mLevies = SdhLevies.LoadAll();
                return mLevies;
            }
            set { mLevies = value; }
        }

        public static List<SalesDepartment> SalesDepartments
        {
            get
            {
                if (mSalesDepartments == null)
                {
                    mSalesDepartments = BelraBex.SalesDepartments.LoadAll();
                }
                return mSalesDepartments;
            }
            set { mSalesDepartments = value; }
        }

        public static List<SubCategory> SubCategories
        {
            get
            {
                if (mSubCategories == null)
                {
                    mSubCategories = BelraBex.SubCategories.LoadAll();
                }
                return mSubCategories;
            }
            set { mSubCategories = value; }
        }

        public static List<PredefinedTable> PredefinedTables
        {
            get
            {
                if (mPredefinedTables == null)
                {
                    // Predefined tables are neither cleared by ResetAll nor loaded by the
                    // constructor, so once loaded they stay until the setter is used.
                    mPredefinedTables = BelraBex.PredefinedTables.LoadAll();
                }
                return mPredefinedTables;
            }
            set { mPredefinedTables = value; }
        }

        public static List<StorageArea> StorageAreas
        {
            get
            {
                if (mStorageAreas == null)
                {
                    // Storage areas and selling options load lazily here but are not cleared by
                    // ResetAll; the constructor assigns fresh lists to both.
                    mStorageAreas = BelraBex.StorageAreas.LoadAll();
                }
                return mStorageAreas;
            }
            set { mStorageAreas = value; }
        }

        public static List<SellingOptions> SellingOptions
        {
            get
            {
                if (mSellingOptions == null)
                {
                    mSellingOptions = BelraBex.SellingOptions.LoadAll();
                }
                return mSellingOptions;
            }
            set { mSellingOptions = value; }
        }

        public static List<string> IssueReasons
        {
            get
            {
                if (mIssueReasons == null)
                {
                    mIssueReasons = BelraBex.IssueReasons.LoadAll();
                }
                return mIssueReasons;
            }
            set { mIssueReasons = value; }
        }

        public static List<ProductVolume> ProductVolumes
        {
            get
            {
                if (mProductVolumes == null)
                {
                    // Product volumes and weights are the lookup lists used by
                    // GetProductMeasureValue and GetProductMeasurementString.
                    mProductVolumes = ProductVolume.LoadAll();
                }
                return mProductVolumes;
            }
            set { mProductVolumes = value; }
        }

        public static List<ProductWeight> ProductWeights
        {
            get
            {
                if (mProductWeights == null)
                {
                    mProductWeights = ProductWeight.LoadAll();
                }
                return mProductWeights;
            }
            set { mProductWeights = value; }
        }

        /// <summary>
        /// Registry of payment-device socket connections. Unlike the other caches it is never
        /// loaded from the database; it starts null and only UpdateSocketConection adds to it.
        /// </summary>
        private static List<Structs.PayDeviceSocketStruct> mSocketsConnections = null;

        public static List<Structs.PayDeviceSocketStruct> SocketConnections
        {
            get { return mSocketsConnections; }
            set { mSocketsConnections = value; }
        }

        public static bool SocketExist(int pPort)
        {
            bool result = false;
            try
            {
                // Looks entries up by port, while UpdateSocketConection matches them by DeviceID;
                // a null or empty registry simply reports false.
                if (mSocketsConnections == null || mSocketsConnections.Count <= 0)
                { return result; }

                for (int i = 0; i < mSocketsConnections.Count; i++)
                {
                    if (mSocketsConnections[i].Port == pPort)
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged to the device-post log and the method returns false.
                Utils.WriteLog(ex, Utils.LogType.DevicePost);
            }
            return result;
        }

        public static void UpdateSocketConection(Structs.PayDeviceSocketStruct pSocket)
        {
            try
            {
                // An absent or empty registry is replaced by a new list holding just this socket.
                if (mSocketsConnections == null || mSocketsConnections.Count <= 0)
                {
                    mSocketsConnections = new List<BelraBex.Structs.PayDeviceSocketStruct>();
                    mSocketsConnections.Add(pSocket);
                }
                else
                {
                    bool exist = false;
                    for (int i = 0; i < mSocketsConnections.Count; i++)
                    {
                        // Entries are keyed by DeviceID. An existing entry for the device is
                        // overwritten in place, so a new port replaces the old one; otherwise the
                        // socket is appended, and this method keeps at most one entry per device.
                        if (mSocketsConnections[i].DeviceID == pSocket.DeviceID)
                        {
                            exist = true;
                            mSocketsConnections[i] = pSocket;
                            break;
                        }
                    }

                    if (!exist)
                    {
                        mSocketsConnections.Add(pSocket);
                    }
                }

            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DevicePost);
            }
        }

        public static void RestartSocketConection(Structs.PayDeviceSocketStruct pSocket)
        {
            try
            {
                // Tear-down order: the listener stops accepting new connections first, then the
                // connected handler is shut down in both directions and closed.
                if (pSocket.Listener != null)
                {
                    pSocket.Listener.Stop();
                }

                if (pSocket.Handler != null)
                {
                    Utils.WriteLog("Handler Shutdown (ID:" + pSocket.DeviceID + ",PORT:" + pSocket.Port + ")", Utils.LogType.DevicePost);
                    pSocket.Handler.Shutdown(SocketShutdown.Both);
                    pSocket.Handler.Close();
                }

                if (mSocketsConnections != null)
                {
                    // Removes the registry entry equal to pSocket by its Equals. If the stored
                    // entry differs, for example because UpdateSocketConection replaced it,
                    // nothing is removed.
                    mSocketsConnections.Remove(pSocket);
                }

                Utils.WriteLog("Restart Socket Conection (ID:" + pSocket.DeviceID + ",PORT:" + pSocket.Port + ")", Utils.LogType.DevicePost);
                // A new SuhPayBayInterface is created for the same device and port, and this
                // method keeps no reference to it. A failure anywhere in the sequence is logged
                // and the restart stops at that point.
                new SuhPayBayInterface(pSocket.DeviceID, pSocket.Port);
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DevicePost);
            }
        }

        public static int GetPaymentDeviceType(int pPaymentDeviceID)
        {
            // Returns the ModelID of the device with the given ID. PaymentDevices loads lazily,
            // and 1 is returned when the list is null or no device matches.
            if (PaymentDevices != null)
            {
                foreach (SdlPaymentDevices itm in PaymentDevices)
                {
                    if (itm.PaymentDeviceID == pPaymentDeviceID)
                    {
                        return itm.ModelID;
                    }
                }
            }
            return 1;
        }

        private static List<SdlPaymentDevices> mPaymentDevices = null;

        public static List<SdlPaymentDevices> PaymentDevices
        {
            get
            {
                if (mPaymentDevices == null)
                {
                    // Payment devices are not cleared by ResetAll, so only the setter forces a
                    // reload.
                    mPaymentDevices = SdlPaymentDevices.LoadAll();
                }
                return mPaymentDevices;
            }
            set { mPaymentDevices = value; }
        }

        /// <summary>
        /// Gets or sets the Rate Rules
        /// </summary>
        public static List<SdlPOSRateRules> PosRateRules
        {
            get
            {
                if (mPosRateRules == null)
                {
                    // Rate rules load once with these fixed arguments; ResetAll does not clear
                    // them either.
                    mPosRateRules = SdlPOSRateRules.LoadAll(-1, true, false, string.Empty);
                }
                return mPosRateRules;
            }
            set
            {
                mPosRateRules = value;
            }
        }

        public const int DefaultContactID = 1;
        public static int DefaultScaleProductID = 1000;
        public static bool IsLordaliaPC()
        {
            try
            {
                // Queries WMI for the computer system and reads its Workgroup property. Each
                // returned object is checked against a fixed workgroup name, compared after
                // upper-casing.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem");
                string firstValue = string.Empty;
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    firstValue = queryObj["Workgroup"] as string;
                    if (!string.IsNullOrEmpty(firstValue) && firstValue.ToUpper() == "LORDALIA")
                    {
                        break;
                    }
                }

                // The check is repeated after the loop because firstValue holds the last value
                // examined: the loop either stopped on a match or ran out of objects.
                if (!string.IsNullOrEmpty(firstValue) && firstValue.ToUpper() == "LORDALIA")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // A WMI failure is logged and the method returns false.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Other);
            }

            return false;
        }

        public static bool IsLordaliaDevelopmentPC()
        {
            bool isLordaliaAdmin = false;
            try
            {
                // Compares the upper-cased machine name with eight fixed names; any other name, or
                // an exception while reading it, gives false.
                switch (System.Environment.MachineName.ToUpper())
                {
                    case "DEVA-PC":
                    case "DEVB-PC":
                    case "DEVC-PC":
                    case "DEVD-PC":
                    case "DEVE-PC":
                    case "DEVF-LAPTOP":
                    case "DEVF-PC":
                    case "DEVG-PC":
                        isLordaliaAdmin = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                isLordaliaAdmin = false;
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Other);
            }

            return isLordaliaAdmin;
        }

        public static void ResetAll()
        {
            // The venue ID is reset first so the next PMS2WEB read rebuilds the proxy. Every
            // property below is set to null so that its next read reloads lazily.
            mActiveVenueID = -1;
            Users = null;
            RateNames = null;
            Accounts = null;
            MarketCategories = null;
            ReservationText3s = null;
            ProductTypes = null;
            ResTypes = null;
            Products = null;
            ReservationStatuses = null;
            ContactText1s = null;
            ContactText2s = null;
            Countries = null;
            Referals = null;
            PaymentTypes = null;
            ExpenseTypes = null;
            MealCategories = null;
            Levies = null;
            ReservationReasons = null;
            ProductStatuses = null;
            Budgets = null;
            BudgetsTable = null;
            Tables = null;
            Currencies = null;
            Taxes = null;
            AppSecurities = null;
            InvoiceLayout = null;
            LuContactTypes = null;
            LuAccountTypes = null;
            // Clearing Venues also means ActiveVenue reloads and may return a different first
            // venue on its next read.
            Venues = null;
            SalesDepartments = null;
            SubCategories = null;
            IssueReasons = null;
            ProductVolumes = null;
            ProductWeights = null;
            LuLookupTitles = null;
            LuLookupTitlesActive = null;
            LuLookupPOSRevenueIDs = null;
            LuLookupDependantTypes = null;
            LuLookupCCardTypes = null;
            LuLookupTaskStatuses = null;
            LuLookupTaskTypes = null;
            LuLookupCampaignStatuses = null;
            LuLookupRelationshipTypes = null;
            LuLookupLanguages = null;
            LuLookupBankAccountTypes = null;
            LuLookupEthnicities = null;
            LuLookupReligions = null;
            LuLookupStatus = null;
            // Not cleared here: storage areas, selling options, predefined tables, POS rate rules,
            // payment devices, the socket registry and the proxy field; they keep their current
            // contents.
            Terminals = null;
        }

        public static void ServerMustReloadCache()
        {
            // The instance is created only for the constructor's side effects, which reset the
            // calling thread's culture and reload every cache; the object itself is discarded.
            new SdlCache();
        }

        /// <summary>
        /// Initializes a new instance of the SdlCache class
        /// </summary>
        public SdlCache()
        {
            // set the culture to the English (South Africa) culture
            CultureInfo culture = new CultureInfo("en-ZA");
            // Starting from the en-ZA culture, dates are set to day/month/four-digit year with
            // slashes, and numbers to a point for decimals and a space for thousands, so 1234567.5
            // formatted with N2 reads "1 234 567.50".
            culture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
            culture.NumberFormat.NumberDecimalSeparator = ".";
            culture.NumberFormat.NumberGroupSeparator = " ";
            culture.NumberFormat.CurrencyDecimalSeparator = ".";
            culture.NumberFormat.CurrencyGroupSeparator = " ";
            culture.NumberFormat.PercentDecimalSeparator = ".";
            culture.NumberFormat.PercentGroupSeparator = ".";
            // Only the current thread's culture changes; other threads keep their own culture.
            Thread.CurrentThread.CurrentCulture = culture;

            // Clearing first means every list below is reloaded even if it was already cached.
            ResetAll();

            //Load Data
            Tables = BelraBex.Tables.LoadAll();
            ResTypes = SdlReservationTypes.LoadAll();
            ReservationReasons = SdlReservationReasons.LoadAll(-1);
            ContactText1s = SdlContactText1s.LoadAll();
            ContactText2s = SdlContactText2s.LoadAll();
            MarketCategories = SdlMarketCategories.LoadAll();
            ReservationText3s = SdlReservationTextThrees.LoadAll();
            Currencies = SdhCurrencies.LoadAll();
            Budgets = SdhBudgets.LoadAll();
            BudgetsTable = SdhBudgetsTable.LoadAll();
            ProductTypes = SdhProductTypes.LoadAll();
            ProductStatuses = SdhProductStatuses.LoadAll(false);
            ExpenseTypes = SdlExpenseTypes.LoadAll();
            MealCategories = SdlMealCategories.LoadAll();
            ReservationStatuses = SdlReservationStatuses.LoadAll();
            Referals = SdlReferals.LoadAll();
            Levies = SdhLevies.LoadAll();
            Taxes = SdhTaxes.LoadAll();
            PaymentTypes = SdlPaymentTypes.LoadAll();
            Countries = SdlCountries.LoadAll();
            // The venues must load before mActiveVenueID is read from the first entry a few lines
            // below.
            Venues = SdlVenues.LoadAll();
            Products = SdhProducts.LoadAll();
            Users = SdlUsers.LoadAll("");
            LuContactTypes = SdlContactTypes.LoadAll();
            LuAccountTypes = SdlAccountTypes.LoadAll();
            // Reads the field directly rather than ActiveVenue. An empty or null venue list
            // therefore throws here instead of falling back to a default venue, and the loading
            // stops at this point.
            mActiveVenueID = mVenues[0].VenueID;
            RateNames = SdhRateNames.LoadAll(false);
            Accounts = SdlAccount.GetAccountsStruct();
            AppSecurities = SdhUserSecurity.LoadAll();
            SalesDepartments = BelraBex.SalesDepartments.LoadAll();
            SubCategories = BelraBex.SubCategories.LoadAll();
            InvoiceLayout = new SdhInvoiceLayout();
            StorageAreas = BelraBex.StorageAreas.LoadAll();
            SellingOptions = BelraBex.SellingOptions.LoadAll();
            IssueReasons = BelraBex.IssueReasons.LoadAll();
            ProductVolumes = ProductVolume.LoadAll();
            ProductWeights = ProductWeight.LoadAll();
            Terminals = SdhTerminals.LoadAll();
            // The lookup lists are built after the venues load because GetSharedTableName consults
            // the active venue to decide whether to point at the shared contact database.
            LuLookupTitles = new SdlLookupList(GetSharedTableName("SdlTitles") ?? "", "TitleID", "Name", "", "ORDER BY Name");
            LuLookupTitlesActive = new SdlLookupList(GetSharedTableName("SdlTitles") ?? "", "TitleID", "Name", "WHERE IsActive=" + Utils.SQLBoolean(true), "ORDER BY Name");
            LuLookupPOSRevenueIDs = new SdlLookupList("SdlPOSRevenueCentres", "POSRevenueID", "Name", "", "ORDER BY Name");
            LuLookupDependantTypes = new SdlLookupList("SlDependantTypes", "DependantTypeID", "Name", "", "ORDER BY Name");
            LuLookupCCardTypes = new SdlLookupList(GetSharedTableName("SdlCCardTypes") ?? "", "CCardTypeID", "Name", "", "ORDER BY Name");
            LuLookupTaskStatuses = new SdlLookupList("SlTaskStatuses", "TaskStatusID", "Name", "", "ORDER BY TaskStatusID");
            LuLookupTaskTypes = new SdlLookupList("SlTaskTypes", "TaskTypeID", "Name", "", "ORDER BY TaskTypeID");
            LuLookupCampaignStatuses = new SdlLookupList("SlCampaignStatuses", "CampaignStatusID", "Name", "", "ORDER BY CampaignStatusID");
            LuLookupRelationshipTypes = new SdlLookupList(GetSharedTableName("SdlRelationshipTypes") ?? "", "RelationshipTypeID", "Name", "", "ORDER BY Name");
            LuLookupLanguages = new SdlLookupList(GetSharedTableName("SdlLanguages") ?? "", "LanguageID", "Name", "", "ORDER BY Name");
            LuLookupBankAccountTypes = new SdlLookupList(GetSharedTableName("SdlBankAccountTypes") ?? "", "BankAccountTypeID", "Name", "", "ORDER BY Name");
            LuLookupEthnicities = new SdlLookupList(GetSharedTableName("SdlEthnicities") ?? "", "EthnicityID", "Name", "", "ORDER BY Name");
            LuLookupReligions = new SdlLookupList(GetSharedTableName("SdlReligions") ?? "", "ReligionID", "Name", "", "ORDER BY Name");
            LuLookupStatus = new SdlLookupList(GetSharedTableName("SlStatus") ?? "", "StatusID", "Name", "", "ORDER BY Name");
        }

        /// <summary>
        /// Returns true, if the value is zero at
        /// 2 decimal spaces
        /// </summary>
        /// <param name="pAmount"></param>
        /// <returns></returns>
        public static bool IsZero(decimal pAmount)
        {
            // Truncates toward zero at two decimals and does not round. So 0.009 scales to 0.9,
            // truncates to 0 and counts as zero, and -0.0099 is zero too, while 0.01 and -0.01 are
            // not.
            return (Math.Truncate(pAmount * 100) / 100) == decimal.Zero;
        }

        #region Data Binding

        public static void DataBind(ComboBox cb, object pList)
        {
            // Binds the list without a SelectedValue data binding.
            DataBind(cb, pList, null, "");
        }

        public static void DataBind(ComboBox cb, object pList, object ob, string bindProp)
        {
            // Items in the list must expose properties named val and name, which become the combo
            // box's value and display members.
            cb.DataSource = pList;
            cb.ValueMember = "val";
            cb.DisplayMember = "name";
            // Existing bindings are cleared first so that binding the same combo box again does
            // not add a second SelectedValue binding, which WinForms rejects. A new binding is
            // added only when a source object is given.
            cb.DataBindings.Clear();
            if (ob != null)
            { cb.DataBindings.Add("SelectedValue", ob, bindProp); }
        }

        public static string Search(int pID, List<SdlLookupElement> pList)
        {
            // Returns the name of the first element with the given ID; a null list or no match
            // gives an empty string.
            if (pList != null)
            {
                foreach (SdlLookupElement lel in pList)
                {
                    if (lel.ID == pID)
                    {
                        return lel.name;
                    }
                }
            }
            return "";
        }

        public static SdlLookupElement GetValue(int ID, List<SdlLookupElement> pList)
        {
            // Unlike Search, this does not check for null: a null list throws, and no match
            // returns null.
            foreach (SdlLookupElement s in pList)
            {
                if (s.ID == ID) return s;
            }
            return null;
        }

        public static void SetValue(SdlLookupElement o, int position, List<SdlLookupElement> pList)
        {
            // Overwrites the element at position; the index must lie inside the list or List
            // throws.
            pList[position] = o;
        }

        #endregion

        #region User Management

        public static bool SetIsActive(int pTypeID, List<int> pIDs, bool pIsActive)
        {
            string sqlstr = string.Empty;
            bool result = false;
            try
            {
                // The integer IDs are joined with commas, so {3, 7} gives "3,7". An empty list
                // gives an empty string and returns false without touching the database; a null
                // list throws inside the try, is logged and also gives false.
                string IDs = string.Join(",", pIDs.Select(x => x.ToString()).ToArray());
                if (string.IsNullOrEmpty(IDs))
                {
                    return false;
                }

                string Tablename = "";
                string ID_Field = "";

                // Maps the type ID to a table and key column. Any type not listed leaves both
                // empty and returns false below.
                switch (pTypeID)
                {
                    case (int)Enums.ProductShortcut.Users: // Users
                        Tablename = "SdUsers";
                        ID_Field = "UserID";
                        break;
                    case (int)Enums.ProductShortcut.MarketGroup: // Market Category
                        Tablename = "SdlMarketCategories";
                        ID_Field = "MarketCategoryID";
                        break;
                    case (int)Enums.ProductShortcut.ReservationReasons: // Reservation Reason
                        Tablename = "SdlReservationReasons";
                        ID_Field = "ReservationReasonID";
                        break;
                    case (int)Enums.ProductShortcut.Documents: // Documents
                        Tablename = "SdHTMLDocs";
                        ID_Field = "HTMLDocID";
                        break;
                    case (int)Enums.ProductShortcut.EventType: // Event Type
                        Tablename = "SdlReservationText3s";
                        ID_Field = "ReservationText3ID";
                        break;
                }

                if (string.IsNullOrEmpty(Tablename) || string.IsNullOrEmpty(ID_Field))
                {
                    return false;
                }

                // For Users with IDs {3, 7} this builds UPDATE SdUsers SET IsActive=... WHERE
                // UserID IN (3,7), with the flag value from Utils.SQLBoolean. Only the fixed table
                // and column names above and the integer IDs go into the statement.
                sqlstr = "UPDATE " + Tablename + " SET IsActive=" + Utils.SQLBoolean(pIsActive) + " WHERE " + ID_Field + " IN (" + IDs + ")";

                using (SqlConnection conn = Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sqlstr, conn))
                    {
                        // True when at least one row changed; IDs that match no row do not count.
                        result = cmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection or SQL failures are logged and leave the result false.
                Utils.WriteLog(ex, Utils.LogType.Other);
            }
            return result;
        }

        public static bool UserMayExecute(int pUserID, int pSecurityID)
        {
            return SdhUserSecurity.UserMayExecute(pUserID, pSecurityID);
        }

        /// <summary>
        /// Activate a user
        /// </summary>
        /// <param name="uID"></param>
        /// <returns></returns>
        public static bool ActivateUser(int uID)
        {
            // Searches the cached Users. On a match, the user's open reservations are removed
            // through SdlOpenReservations and true is returned. No user record is changed here,
            // and an unknown ID returns false.
            foreach (SdlUser lu in Users)
            {
                if (lu.UserID == uID)
                {
                    SdlOpenReservations.RemoveUserReservations(lu.UserID);
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region General Cache Functions

        /// <summary>
        /// Gets Default Tax Name if not set "Vat"
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultTaxName()
        {
            // Takes the first active tax with a name, in list order; with no such tax, or no tax
            // list, the name is "Vat".
            string result = "Vat";
            if (Taxes != null)
            {
                foreach (Structs.TaxInfo itm in Taxes)
                {
                    if (itm.mIsActive && itm.mName != null)
                    {
                        result = itm.mName;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets Default Tax ID if not set -1
        /// </summary>
        /// <returns></returns>
        public static int GetDefaultTaxID()
        {
            int result = -1;
            if (Taxes != null)
            {
                foreach (Structs.TaxInfo itm in Taxes)
                {
                    // Stricter than GetDefaultTaxName because the tax must also have a positive
                    // percentage. If the first active tax is at 0%, its name is the default name,
                    // but the ID comes from the next active tax with a positive rate, or is -1.
                    if (itm.mIsActive && itm.mName != null && itm.mPercentage > 0)
                    {
                        result = itm.mTaxID;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets Datatable from Dataset
        /// </summary>
        /// <param name="pDataset"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetDataTable(DataSet pDataset)
        {
            // Returns the first table, or a new empty table when the data set is null or holds
            // none, so callers can read Rows without a null check.
            if (pDataset != null && pDataset.Tables.Count > 0)
            {
                return pDataset.Tables[0];
            }
            else
            {
                return new DataTable();
            }
        }

        /// <summary>
        /// Get Server Field Name
        /// </summary>
        /// <param name="pFieldName"></param>
        /// <returns></returns>
        public static string GetFieldName(string pFieldName)
        {
            // A server number above 1 appends an underscore and the number: with ServerNo 3,
            // "Price" becomes "Price_3". Server 1 or lower leaves the name unchanged.
            if (ActiveVenue != null && ActiveVenue.ServerNo > 1)
            {
                return pFieldName + "_" + ActiveVenue.ServerNo;
            }
            else
            {
                return pFieldName;
            }
        }

        /// <summary>
        /// Check Is Online Channel
        /// </summary>
        /// <param name="pChannelID"></param>
        /// <returns></returns>
        public static bool IsOnlineChannel(int pChannelID)
        {
            // Returns true only for the fixed channel IDs listed; zero, negative and any other ID
            // give false.
            if (pChannelID <= 0)
            {
                return false;
            }
            else if (pChannelID == 11)
            { return true; }
            else if (pChannelID == 12)
            { return true; }
            else if (pChannelID == 42)
            { return true; }
            else if (pChannelID == 52)
            { return true; }
            else if (pChannelID == 84)
            { return true; }
            else if (pChannelID == 156)
            { return true; }
            else if (pChannelID == 157)
            { return true; }
            else if (pChannelID == 293)
            { return true; }
            else if (pChannelID == 494)
            { return true; }
            else if (pChannelID == 493)
            { return true; }
            else if (pChannelID == 492)
            { return true; }
            else if (pChannelID == 495)
            { return true; }
            if (pChannelID == 512)
            { return true; }
            return false;
        }

        /// <summary>
        /// Check Is Shared Table
        /// </summary>
        /// <param name="pTableName"></param>
        /// <returns></returns>
        public static bool IsSharedTable(string pTableName)
        {
            // Matching uses string.Contains, which is case-sensitive and matches substrings, so
            // "[dbo].[SdContacts]" or "SdContactsX" also count as shared. A null name throws.
            if (pTableName.Contains("SdContacts") ||
                pTableName.Contains("SdAccounts") ||
                pTableName.Contains("SdlTitles") ||
                pTableName.Contains("SdlCCardTypes") ||
                pTableName.Contains("SdlContactText1s") ||
                pTableName.Contains("SdlContactText2s") ||
                pTableName.Contains("SdlRelationshipTypes") ||
                pTableName.Contains("SdlLanguages") ||
                pTableName.Contains("SdlBankAccountTypes") ||
                pTableName.Contains("SdlEthnicities") ||
                pTableName.Contains("SdlReligions") ||
                pTableName.Contains("SlStatus") ||
                pTableName.Contains("SlCountries") ||
                pTableName.Contains("SdlProfileClasses") ||
                pTableName.Contains("SxContactProfileInstance") ||
                pTableName.Contains("SdlProfileInstances")
            )
            { return true; }
            return false;
        }

        /// <summary>
        /// Get Server Table Name
        /// </summary>
        /// <param name="pTableName"></param>
        /// <returns></returns>
        public static string GetSharedTableName(string pTableName)
        {
            // Shared tables are redirected only when the active venue shares a contact database:
            // with ContactDatabaseName "ContactsDb", "SdlTitles" becomes
            // "[ContactsDb].[dbo].[SdlTitles]". Otherwise the name is returned unchanged.
            if (IsSharedTable(pTableName) && ActiveVenue != null && ActiveVenue.ShareContactDatabase())
            {
                return "[" + ActiveVenue.ContactDatabaseName + "].[dbo].[" + pTableName + "]";
            }
            else
            {
                return pTableName;
            }
        }


        public static string GetIsDepositString(string pTablePrefix = "")
        {
            string sql = "";
            if (string.IsNullOrEmpty(pTablePrefix))
            {
                // DATEADD(dd, DATEDIFF(dd, 0, x), 0) strips the time from x. The condition
                // therefore selects rows that have a payment type and whose effective calendar day
                // falls after their created calendar day; a row created and effective on the same
                // day does not match.
                sql = "PaymentTypeID IS NOT NULL AND DATEADD(dd, DATEDIFF(dd, 0, DateEffective), 0)>DATEADD(dd, DATEDIFF(dd, 0, DateCreated), 0)";
            }
            else
            {
                // With prefix "t", every column is qualified, as in "t.PaymentTypeID IS NOT NULL
                // AND ...", for use in queries that join several tables.
                sql = pTablePrefix + ".PaymentTypeID IS NOT NULL AND DATEADD(dd, DATEDIFF(dd, 0, " + pTablePrefix + ".DateEffective), 0)>DATEADD(dd, DATEDIFF(dd, 0, " + pTablePrefix + ".DateCreated), 0)";
            }
            return sql;
        }

        /// <summary>
        /// Gets data set from SQL string
        /// </summary>
        /// <param name="pSQLstr"></param>
        /// <returns></returns>
        public static DataSet GetDataSet(string pSQLstr)
        {
            DataSet ds = new DataSet();
            SqlConnection conn = Utils.newConnection();
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(pSQLstr, conn);
                // A command timeout of 0 lets the query run without a time limit.
                cmd.CommandTimeout = 0;
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                // Fill loads every result set of the statement into its own table; GetDataTable
                // returns only the first one.
                da.Fill(ds);
                conn.Close();
            }
            catch (ApplicationException ae)
            {
                // Only ApplicationException is caught and logged, and the method then returns
                // whatever the data set holds. Other exceptions, such as SqlException, propagate
                // to the caller after finally closes the connection.
                conn.Close();
                Utils.WriteLog(ae, Utils.LogType.Other);
            }
            finally
            {
                // Close runs again here; closing an already closed SqlConnection has no effect.
                conn.Close();
            }

            return ds;
        }

        /// <summary>
        /// Load Tax Info from ID
        /// </summary>
        /// <param name="pTaxID"></param>
        /// <returns></returns>
        public static Structs.TaxInfo GetTaxInfo(int pTaxID)
        {
            // When Taxes is null or no active tax has the ID, a newly constructed TaxInfo is
            // returned instead of null, so callers such as CalculateTax get its default field
            // values. Inactive taxes are never returned.
            Structs.TaxInfo result = new Structs.TaxInfo();
            if (Taxes != null)
            {
                foreach (Structs.TaxInfo itm in Taxes)
                {
                    if (itm.mIsActive &&
                        itm.mTaxID == pTaxID
                        )
                    {
                        result = itm;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets Reservation Status
        /// </summary>
        /// <param name="resStatID"></param>
        /// <returns></returns>
        public static SdlReservationStatus GetReservationStatus(int resStatID)
        {
            // Negative IDs return null without searching; ReservationStatuses loads lazily when
            // needed.
            if (resStatID >= 0)
            {
                foreach (SdlReservationStatus rst in ReservationStatuses)
                {
                    if (resStatID == rst.ReservationStatusID)
                    {
                        return rst;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Remove Contact from Reservation
        /// </summary>
        /// <param name="pRes"></param>
        /// <param name="pContactID"></param>
        /// <returns></returns>
        public static bool RemoveContactFromReservation(ref SdhReservation pRes, int pContactID)
        {
            // Removes only the first contact with the ID and reports whether one was removed.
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
        
        /// <summary>
        /// Display Contact Name
        /// </summary>
        /// <param name="pContact"></param>
        /// <returns></returns>
        public static string ContactDisplayName(SdlContact pContact)
        {
            if (pContact == null) return "";
            // Joins the first and last name with one space; the parts are neither trimmed nor
            // checked.
            return pContact.Firstname + " " + pContact.Lastname;
        }

        /// <summary>
        /// Display User Name
        /// </summary>
        /// <param name="pUserID"></param>
        /// <returns></returns>
        public static string UserDisplayName(int pUserID)
        {
            if (Users == null) { Users = SdlUsers.LoadAll(""); }
            // Linear search of the cached users; an unknown ID returns an empty string.
            foreach (SdlUser lu in Users)
            {
                if (pUserID == lu.UserID)
                {
                    return UserDisplayName(lu);
                }
            }
            return "";
        }

        /// <summary>
        /// Display User Name
        /// </summary>
        /// <param name="pUser"></param>
        /// <returns></returns>
        public static string UserDisplayName(SdlUser pUser)
        {
            if (pUser == null) return "";
            return pUser.Firstname + " " + pUser.Lastname;
        }

        /// <summary>
        /// Get User from UserID
        /// </summary>
        public static SdlUser GetUserFromUserID(int userID)
        {
            if (Users == null)
            {
                Users = SdlUsers.LoadAll("");
            }

            // IDs of zero or less return null without searching.
            if (userID > 0)
            {
                foreach (SdlUser user in Users)
                {
                    if (userID == user.UserID)
                    {
                        return user;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get Country String
        /// </summary>
        /// <param name="pCountryID"></param>
        /// <returns></returns>
        public static string GetCountryString(int pCountryID)
        {
            // Returns the name of the first country with the ID, or an empty string.
            foreach (SdlCountry country in Countries)
            {
                if (country.ID == pCountryID)
                {
                    return country.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Get Expense Payment Type
        /// </summary>
        /// <returns></returns>
        public static string GetExpensePayments()
        {
            // Returns the numeric value of the expenses payment type wrapped in spaces and
            // parentheses, ready to follow IN in a SQL condition.
            return " (" + ((int)Enums.PaymentType.Expenses).ToString() + ") ";
        }

        /// <summary>
        /// Get Exact Quantity from ID
        /// </summary>
        /// <param name="pProductID"></param>
        /// <param name="pVolumeID"></param>
        /// <param name="pWeightID"></param>
        /// <returns></returns>
        public static int GetProductMeasureValue(int pProductID, int pVolumeID, int pWeightID)
        {
            // A positive volume ID takes precedence over the weight ID. An unknown ID of the
            // chosen kind returns 0, and -1 is returned when neither ID is positive, so callers
            // can tell no measure apart from a measure that was not found.
            if (pVolumeID > 0)
            {
                foreach (ProductVolume itm in ProductVolumes)
                {
                    if (itm.VolumeID == pVolumeID)
                    {
                        return itm.AmountInML;
                    }
                }
                return 0;
            }
            else if (pWeightID > 0)
            {
                foreach (ProductWeight itm in ProductWeights)
                {
                    if (itm.WeightID == pWeightID)
                    {
                        return itm.AmountInMG;
                    }
                }
                return 0;
            }
            else
            {
                return -1;
            }
        }
        #endregion


        #region Transactions & Reservations & Currencies

        /// <summary>
        /// Get Deposit Percentage
        /// </summary>
        /// <param name="pRes"></param>
        /// <returns></returns>
        public static float GetDepositPerc(SdhReservation pRes)
        {
            // Takes the reservation's other account ID and conference flag and applies the rules
            // of the overload below.
            return GetDepositPerc(pRes.OtherAccID, pRes.IsConference);
        }

        public static float GetDepositPerc(int pOtherAccID, bool pIsConference)
        {
            float result = 0;
            // An account takes precedence. With a positive OtherAccID, the account's percentage is
            // used even when it is 0 or the account is not cached, and both cases give 0. Only
            // without an account does the venue's conference or standard percentage apply.
            if (pOtherAccID > 0)
            {
                result = GetAccountDepositPercentage(pOtherAccID);
            }
            else
            {
                if (pIsConference)
                {
                    result = ActiveVenue.ConfDepositPercentage;
                }
                else
                {
                    result = ActiveVenue.DepositPercentage;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets Account Deposit Percentage
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns></returns>
        public static float GetAccountDepositPercentage(int accountID)
        {
            float result = 0;
            if (Accounts != null)
            {
                // Searches the cached Accounts by ID; no match leaves 0.
                foreach (Structs.AccountsStruct acc in Accounts)
                {
                    if (acc.mAccountID == accountID)
                    {
                        result = acc.mDepositPerc;
                        break;
                    }
                }
            }

            return result;
        }


        public static SdlContact GetReservationMainContact(SdhReservation pRes)
        {
            // With no contacts, a new SdlContact(-1) is returned rather than null.
            if (pRes.Contacts == null || pRes.Contacts.Count <= 0)
            {
                return new SdlContact(-1);
            }

            for (int i = 0; i < pRes.Contacts.Count; i++)
            {
                if (pRes.Contacts[i].ContactID == pRes.ContactID)
                {
                    return pRes.Contacts[i];
                }
            }

            // When no contact has the reservation's ContactID, the first contact serves as the
            // main contact.
            return pRes.Contacts[0];
        }
        #endregion

        #region Class Comparison

        public static bool ClassPropertiesEqual<T>(T pClass1, T pClass2) where T : class
        {
            // Properties with these names are skipped in the comparison.
            List<string> exceptionList = new List<string>();
            exceptionList.Add("OriginalClass");
            exceptionList.Add("ExtensionData");
            exceptionList.Add("Saved");

            if (pClass1 != null && pClass2 != null)
            {
                // Properties come from the static type T, not the runtime type, so properties that
                // exist only on a derived class are not compared.
                Type type = typeof(T);

                foreach (System.Reflection.PropertyInfo pi in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    if (!exceptionList.Contains(pi.Name))
                    {
                        if (pi.Name == "Contacts")
                        {
                            // A property named Contacts is cast to List<SdlContact>. Lists of
                            // different length differ; otherwise their elements are compared
                            // pairwise, in order, with this same method.
                            List<SdlContact> cl1 = (List<SdlContact>)type.GetProperty(pi.Name).GetValue(pClass1, null);
                            List<SdlContact> cl2 = (List<SdlContact>)type.GetProperty(pi.Name).GetValue(pClass2, null);
                            if (cl1 != null && cl2 != null)
                            {
                                if (cl1.Count != cl2.Count)
                                {
                                    return false;
                                }

                                for (int i = 0; i < cl1.Count; i++)
                                {
                                    if (!ClassPropertiesEqual(cl1[i], cl2[i]))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                        else if (pi.Name == "ContactType")
                        {
                            // ContactType is compared recursively: two null values are equal, and
                            // a null on one side makes the objects differ.
                            if (!ClassPropertiesEqual((SdlContactType)type.GetProperty(pi.Name).GetValue(pClass1, null), (SdlContactType)type.GetProperty(pi.Name).GetValue(pClass2, null)))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            object ob1 = type.GetProperty(pi.Name).GetValue(pClass1, null);
                            object ob2 = type.GetProperty(pi.Name).GetValue(pClass2, null);
                            // Reference equality is checked first, then Equals. Boxed value types
                            // and strings therefore compare by value, while other reference types
                            // compare by whatever Equals they define. A null on one side only
                            // makes the objects differ.
                            if (ob1 != ob2)
                            {
                                if (ob1 == null || !ob1.Equals(ob2))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                return true;
            }

            // When either argument is null, the result is true only if both are null.
            return (pClass1 == pClass2);
        }
        #endregion

        #region Expense & Tax

        /// <summary>
        /// Gets ExpenseType Is taxable
        /// </summary>
        /// <param name="expenseID"></param>
        /// <returns></returns>
        public static bool GetExpenseTypeIsTaxable(int expenseID)
        {
            // Returns the expense type's IsTaxable flag; a non-positive ID, a missing list or an
            // unknown ID gives false.
            if (ExpenseTypes != null && expenseID > 0)
            {
                foreach (SdlExpenseType exp in ExpenseTypes)
                {
                    if (expenseID == exp.ExpenseTypeID)
                    {
                        return exp.IsTaxable;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the Expense Tax Infos
        /// </summary>
        /// <param name="pExpenseTypeID"></param>
        /// <returns></returns>
        public static List<Structs.TaxInfo> GetExpenseTaxInfos(int pExpenseTypeID)
        {
            List<Structs.TaxInfo> result = new List<Structs.TaxInfo>();

            // Just apply the first active tax rate in the system
            if (Taxes == null)
            {
                // A missing tax list gives null rather than an empty list; otherwise the result
                // holds at most one tax.
                return null;
            }
            for (int i = 0; i < Taxes.Count; i++)
            {
                if (Taxes[i].mIsActive)
                {
                    result.Add(Taxes[i]);
                    break;
                }
            }

            return result;
        }
        #endregion

        #region Product group

        public static int getProductTypeID(int prodID)
        {
            // Returns -1 for non-positive or unknown IDs. GetProductTypeID further down does the
            // same but also checks Products for null.
            if (prodID > 0)
            {
                foreach (SdhProduct prod in Products)
                {
                    if (prodID == prod.ProductID)
                    {
                        return prod.ProductTypeID;
                    }
                }
            }
            return -1;
        }

        public static bool IsConference(int pProdID)
        {
            // Resolves the product's type and passes it to IsTypeConference; an unknown product
            // gives false.
            foreach (SdhProduct prod in Products)
            {
                if (prod.ProductID == pProdID)
                {
                    return IsTypeConference(prod.ProductTypeID);
                }
            }
            return false;
        }

        public static bool IsTypeConference(int pProductTypeID)
        {
            foreach (SdhProductType pType in ProductTypes)
            {
                if (pType.ProductTypeID == pProductTypeID)
                {
                    // A type counts as conference when its ProductTypeType is IsConference; an
                    // unknown type ID gives false.
                    return pType.ProductTypeType == Enums.ProductTypeTypes.IsConference;
                }
            }
            return false;
        }

        public static bool IsAccommodation(int prodID)
        {
            if (prodID > 0)
            {
                // Non-positive or unknown product IDs give false; otherwise the product's type
                // decides.
                foreach (SdhProduct prod in Products)
                {
                    if (prod.ProductID == prodID)
                    {
                        return IsTypeAccommodation(prod.ProductTypeID);
                    }
                }
            }
            return false;
        }

        public static bool IsTypeAccommodation(int prodTypeID)
        {
            if (prodTypeID > 0)
            {
                foreach (SdhProductType pType in ProductTypes)
                {
                    if (pType.ProductTypeID == prodTypeID)
                    {
                        // Only types whose ProductTypeType is IsAccommodation count; a
                        // non-positive type ID gives false without searching.
                        return pType.ProductTypeType == Enums.ProductTypeTypes.IsAccommodation;
                    }
                }
            }
            return false;
        }

        public static bool IsNonAccommodation(int pProdID)
        {
            foreach (SdhProduct prod in Products)
            {
                if (prod.ProductID == pProdID)
                {
                    return IsTypeNonAccommodation(prod.ProductTypeID);
                }
            }
            return false;
        }

        public static bool IsTypeNonAccommodation(int pProductTypeID)
        {
            foreach (SdhProductType pType in ProductTypes)
            {
                if (pType.ProductTypeID == pProductTypeID)
                {
                    // A type counts when its ProductTypeType is NonAccommodation; an unknown type
                    // ID gives false.
                    return pType.ProductTypeType == Enums.ProductTypeTypes.NonAccommodation;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets if it's a refund
        /// </summary>
        /// <param name="expID"></param>
        /// <returns></returns>
        public static bool IsRefund(int expID)
        {
            // Returns the expense type's ShowAsRefund flag; non-positive or unknown IDs give
            // false.
            if (expID > 0)
            {
                foreach (SdlExpenseType exp in ExpenseTypes)
                {
                    if (exp.ExpenseTypeID == expID)
                    {
                        return exp.ShowAsRefund;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Calculate Tax
        /// </summary>
        /// <param name="pIsLongStay"></param>
        /// <param name="pAmount"></param>
        /// <param name="pTaxID"></param>
        /// <param name="pProductID"></param>
        /// <param name="pDateEffective"></param>
        /// <returns></returns>
        public static decimal CalculateTax(out bool pIsLongStay, decimal pAmount, int pTaxID, int pProductID, DateTime pDateEffective, bool pUseLongStayTax = false, int mRateNameID = -1)
        {
            // Without an accommodation product, both dates are the current time, so the stay is 0
            // days long and only pUseLongStayTax can switch on the long-stay rate. For
            // accommodation, the stay dates come from SdhReservation.GetArrivalDepartureDate for
            // the effective date.
            DateTime mCalcArrivalDate = DateTime.Now;
            DateTime mCalcArrivalDepartureDate = DateTime.Now;
            if (pProductID > 0 && IsAccommodation(pProductID))
            {
                SdhReservation.GetArrivalDepartureDate(pProductID, pDateEffective, out mCalcArrivalDate, out mCalcArrivalDepartureDate);
            }
            return CalculateTax(out pIsLongStay, pAmount, pTaxID, pProductID, mCalcArrivalDate, mCalcArrivalDepartureDate, pUseLongStayTax, mRateNameID);
        }

        public static string GetExpenseTypeDescription(int expenseID)
        {
            // Reads mExpenseTypes directly rather than the ExpenseTypes property, so it returns an
            // empty string while the expense types are not yet loaded.
            if (mExpenseTypes != null && expenseID > 0)
            {
                foreach (SdlExpenseType exp in mExpenseTypes)
                {
                    if (expenseID == exp.ExpenseTypeID)
                    {
                        return exp.Description;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Calculate Tax
        /// </summary>
        /// <param name="pIsLongStay"></param>
        /// <param name="pAmount"></param>
        /// <param name="pTaxID"></param>
        /// <param name="pProductID"></param>
        /// <param name="pDateArrival"></param>
        /// <param name="pDateDeparture"></param>
        /// <param name="mRateNameID"></param>
        /// <returns></returns>
        public static decimal CalculateTax(out bool pIsLongStay, decimal pAmount, int pTaxID, int pProductID, DateTime pDateArrival, DateTime pDateDeparture, bool pUseLongStayTax = false, int mRateNameID = -1)
        {
            // The out flag starts as the caller's pUseLongStayTax and becomes true when the
            // long-stay rate is applied. With a zero amount it is returned unchanged and the tax
            // is 0.
            pIsLongStay = pUseLongStayTax;
            decimal result = 0;
            // An unknown or inactive tax ID yields the newly constructed TaxInfo from GetTaxInfo,
            // with its default percentage and rule settings.
            Structs.TaxInfo tInfo = GetTaxInfo(pTaxID);
            decimal percentage = (decimal)tInfo.mPercentage;

            if (pAmount != 0)
            {
                // The long-stay rule applies when it is active, a product is given, and either the
                // stay is longer than mRuleDays whole days or the caller forces it. With mRuleDays
                // 28, a 29-day stay qualifies but a 28-day stay does not.
                if (tInfo.mRuleActive && pProductID > 0 && ((pDateDeparture - pDateArrival).Days > tInfo.mRuleDays || pUseLongStayTax))
                {
                    // Accommodation products always take the rule percentage. Non-accommodation
                    // products take it only when the rule includes packages and the rate name is a
                    // package; other products keep the normal rate.
                    if (IsAccommodation(pProductID))
                    {
                        pIsLongStay = true;
                        percentage = (decimal)tInfo.mRulePercentage;
                    }
                    else if (tInfo.mRuleInclPackages &&
                        IsNonAccommodation(pProductID) &&
                        GetRateIsPackage(mRateNameID)
                        )
                    {
                        pIsLongStay = true;
                        percentage = (decimal)tInfo.mRulePercentage;
                    }
                }

                // The amount is tax-inclusive, so the tax part is extracted from it: 115 at 15%
                // gives 115 × 15 / 115 = 15, and a negative amount gives a negative tax.
                result = pAmount * percentage / (100 + percentage);
            }
            return result;
        }
        #endregion

        #region Product
        /// <summary>
        /// Gets Product Type
        /// </summary>
        /// <param name="pTypeID"></param>
        /// <returns></returns>
        public static SdhProductType GetProductType(int pTypeID)
        {
            // Loads product types fresh from the database on every call instead of using the
            // ProductTypes cache; non-positive or unknown IDs give null.
            List<SdhProductType> pTypes = new List<SdhProductType>();
            pTypes = SdhProductTypes.LoadAll();

            if (pTypeID > 0)
            {
                foreach (SdhProductType sps in pTypes)
                {
                    if (pTypeID == sps.ProductTypeID)
                    {
                        return sps;
                    }
                }
            }

            return null;
        }
        #endregion

        #region Rate / Monthy Rate
        /// <summary>
        /// Check If Rate Is Package
        /// </summary>
        /// <returns></returns>
        public static bool GetRateIsPackage(int pRateNameID)
        {
            // Reads mRateNames directly, so it gives false until the rate names are loaded by the
            // constructor or a read of RateNames. Non-positive or unknown IDs also give false.
            if (mRateNames != null && mRateNames.Count > 0 && pRateNameID > 0)
            {
                for (int i = 0; i < mRateNames.Count; i++)
                {
                    if (mRateNames[i].RateNameID == pRateNameID)
                    {
                        return mRateNames[i].IsPackage;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Currency

        /// <summary>
        /// Get Alternative Currency String
        /// </summary>
        /// <param name="pInput"></param>
        /// <param name="pAltCurrencyRate"></param>
        /// <param name="formatted"></param>
        /// <param name="pAltCurrSymbol"></param>
        /// <returns></returns>
        public static string GetAltCurr(decimal pInput, decimal pAltCurrencyRate, bool formatted = true, string pAltCurrSymbol = "")
        {
            // Without an explicit symbol, the symbol of the venue's alternative currency is used.
            // When that currency is not found the symbol is null and the string starts with the
            // space.
            string AltCurrSymbol = string.IsNullOrEmpty(pAltCurrSymbol) && ActiveVenue != null ? GetAltCurrency()?.Symbol : pAltCurrSymbol;
            // The amount is converted only for a positive rate; with rate 0 it is shown
            // unconverted. For 100 at rate 0.07, the number part is "7.00".
            if (pInput != decimal.Zero && pAltCurrencyRate > decimal.Zero)
            {
                pInput = pInput * pAltCurrencyRate;
            }
            // Formatting always uses en-US "N" (comma thousands, point decimals, two places),
            // whatever culture the constructor set on the thread: 2469 becomes "2,469.00".
            string strResult = pInput.ToString("N", new CultureInfo("en-US"));
            return AltCurrSymbol + " " + strResult;
        }

        /// <summary>
        /// Gets Venues Alt Currency
        /// </summary>
        /// <returns></returns>
        public static decimal getActiveVenueAltCurrencyRate()
        {
            // Because of the OR, the currency list is searched whenever it has entries, even when
            // foreign currency is not activated. The match is by exact name against the venue's
            // AlternativeCurrencyName, and 0 means no match.
            if (ActiveVenue.ActivateForeignCurrency || SdlCache.Currencies.Count > 0)
            {
                foreach (SdhCurrency curr in SdlCache.Currencies)
                {
                    if (curr.Name == ActiveVenue.AlternativeCurrencyName)
                    {
                        return curr.ExchangeRate;
                    }
                }
            }
            return decimal.Zero;
        }

        /// <summary>
        /// Gets Default Venue Currency
        /// </summary>
        /// <returns></returns>
        public static SdhCurrency GetAltCurrency()
        {
            // Uses the same condition and name match as getActiveVenueAltCurrencyRate but returns
            // the currency itself, or null.
            if (ActiveVenue.ActivateForeignCurrency || SdlCache.Currencies.Count > 0)
            {
                foreach (SdhCurrency curr in SdlCache.Currencies)
                {
                    if (curr.Name == ActiveVenue.AlternativeCurrencyName)
                    {
                        return curr;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Date

        /// <summary>
        /// Gets the dates between Arrival & departure
        /// </summary>
        /// <returns>List of dates</returns>
        public static List<DateTime> GetDates(SdhReservation pRes)
        {
            return GetDates(pRes.DateArrival, pRes.DateDeparture, pRes.IsConfRoom);
        }

        /// <summary>
        /// Gets the dates between arrival & departure
        /// </summary>
        /// <param name="pArrivalDate"></param>
        /// <param name="pDepartDate"></param>
        /// <returns></returns>
        public static List<DateTime> GetDates(DateTime pArrivalDate, DateTime pDepartDate, bool pIsConfRoom)
        {
            // Conference rooms also count the departure day, so one day is added before counting.
            if (pIsConfRoom)
            {
                pDepartDate = pDepartDate.AddDays(1);
            }

            // Counts calendar days and ignores times: arrival on the 1st and departure on the 4th
            // give 3 dates (1st, 2nd, 3rd), or 4 for a conference room.
            int dateCount = (pDepartDate.Date - pArrivalDate.Date).Days;
            List<DateTime> dateList = null;

            if (dateCount > 0)
            {
                dateList = new List<DateTime>();

                for (int i = 0; i < dateCount; i++)
                {
                    // Entries keep the arrival's time of day, since AddDays is applied to the full
                    // arrival value.
                    dateList.Add(pArrivalDate.AddDays(i));
                }
            }
            else
            {
                // A same-day or reversed stay still gives a list holding only the arrival date.
                dateList = new List<DateTime>();
                dateList.Add(pArrivalDate);
            }

            return dateList;
        }
        #endregion

        #region Transaction

        public static void RefreshTranArray(ref List<SdhTransaction> pTranArr)
        {
            // Rebuilds the list without cancelled transactions. pTranArr is set to null first, so
            // an input that is null, empty or wholly cancelled comes back as null rather than as
            // an empty list.
            List<SdhTransaction> oldArray = null;
            oldArray = pTranArr;
            pTranArr = null;

            if (oldArray != null)
            {
                for (int i = 0; i < oldArray.Count; i++)
                {
                    if (!oldArray[i].IsCancelled)
                    {
                        // Each kept transaction goes through AddTranToTranArray, so any levies
                        // still attached to it are flattened into the new list.
                        AddTranToTranArray(oldArray[i], ref pTranArr);
                    }
                }
            }
        }

        /// <summary>
        /// Add Transactions To Trans Array
        /// </summary>
        /// <param name="pTrans"></param>
        /// <param name="pTranArr"></param>
        public static void AddTransToTranArray(List<SdhTransaction> pTrans, ref List<SdhTransaction> pTranArr)
        {
            // The target list is created even when there is nothing to add, so the caller always
            // gets a non-null list.
            if (pTranArr == null)
            {
                pTranArr = new List<SdhTransaction>();
            }

            if (pTrans == null)
            {
                return;
            }

            for (int i = 0; i < pTrans.Count; i++)
            {
                AddTranToTranArray(pTrans[i], ref pTranArr);
            }
        }

        /// <summary>
        /// Add Trans To Trans Array
        /// </summary>
        /// <param name="pTrans"></param>
        /// <param name="pTranArr"></param>
        public static void AddTranToTranArray(SdhTransaction pTrans, ref List<SdhTransaction> pTranArr)
        {
            // Creates the target list before the cancelled check, so even a cancelled transaction
            // leaves the caller with a non-null list.
            if (pTranArr == null)
            {
                pTranArr = new List<SdhTransaction>();
            }

            if (pTrans.IsCancelled)
            {
                return;
            }

            // The levies are detached from the parent before it is added, so each levy appears
            // once as its own entry and no entry in the array still carries levies.
            List<SdhTransaction> levyTrans = pTrans.LevyTrans;
            pTrans.LevyTrans = null;

            pTranArr.Add(pTrans);

            // Send any levies to the same array
            if (pTrans.ProductID > 0 && levyTrans != null)
            {
                // Levies are added only for a parent with a product; for other parents the
                // detached levies are not added. Each levy takes the parent's reservation,
                // account, conference reservation and contact IDs, and the recursive call flattens
                // any levies it has itself.
                foreach (SdhTransaction tr in levyTrans)
                {
                    tr.ReservationID = pTrans.ReservationID;
                    tr.AccountID = pTrans.AccountID;
                    tr.ConfResID = pTrans.ConfResID;
                    tr.ContactID = pTrans.ContactID;

                    AddTranToTranArray(tr, ref pTranArr);
                }
            }
        }
        #endregion

        #region Product

        public static bool IsGeneralExpense(int pProductID)
        {
            // Returns true for products that are not stock items. A small product is judged by its
            // master product's stock flag; if the master is not in Products, the search goes on
            // and the result is false.
            if (pProductID <= 0)
            {
                return false;
            }

            for (int i = 0; i < Products.Count; i++)
            {
                if (Products[i].ProductID == pProductID)
                {
                    if (Products[i].IsSmallProduct)
                    {
                        for (int k = 0; k < Products.Count; k++)
                        {
                            if (Products[k].ProductID == Products[i].MasterProductID)
                            {
                                return !Products[k].IsStockItem;
                            }
                        }
                    }
                    else
                    {
                        return !Products[i].IsStockItem;
                    }
                }
            }

            return false;
        }
        
        public static int GetProductTypeID(int pProdID)
        {
            // Same lookup as getProductTypeID but safe against a null Products list; -1 means not
            // found.
            if (Products != null && pProdID > 0)
            {
                foreach (SdhProduct prod in Products)
                {
                    if (pProdID == prod.ProductID)
                    {
                        return prod.ProductTypeID;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets Custom Rate Extra Products
        /// </summary>
        /// <param name="pCustomRateID"></param>
        /// <returns></returns>
        public static List<Structs.CustomRateExtraProductDisplay> GetExtraCustomRateProducts(int pCustomRateID)
        {
            List<Structs.CustomRateExtraProductDisplay> result = new List<Structs.CustomRateExtraProductDisplay>();
            // The custom rate is loaded by ID, and its ExtraProducts list is read for each product
            // included below.
            SdhCustomRate cr = new SdhCustomRate(pCustomRateID);

            if (Products != null && Products.Count > 0)
            {
                foreach (SdhProduct prod in Products)
                {
                    // Includes every active custom-rate package product, plus any product already
                    // in the custom rate even if it is inactive.
                    if ((prod.IsActive && prod.IsCustomRatePackage) || cr.ProductExist(prod.ProductID))
                    {
                        Structs.CustomRateExtraProductDisplay item = new Structs.CustomRateExtraProductDisplay();

                        item.ProductID = prod.ProductID;
                        item.Name = prod.Description;

                        // Selection and amounts come from the matching extra product of the rate;
                        // products not in the rate keep the item's default values.
                        foreach (Structs.ExtraProduct itm in cr.ExtraProducts)
                        {
                            if (itm.ProductID == item.ProductID)
                            {
                                item.Selected = itm.Selected;
                                item.Ammount = itm.Unit;
                                item.ChildrenAmount = itm.ChildrenAmount;
                                break;
                            }
                        }

                        result.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets Product Typ Pax.
        /// </summary>
        /// <param name="pProdTypeID"></param>
        /// <returns></returns>
        public static int GetMaxPax(int pProdTypeID)
        {
            // Returns the type's MaxPax; a missing list, or a non-positive or unknown type ID,
            // gives 2.
            if (ProductTypes != null && pProdTypeID > 0)
            {
                foreach (SdhProductType pTyp in ProductTypes)
                {
                    if (pProdTypeID == pTyp.ProductTypeID)
                    {
                        return pTyp.MaxPax;
                    }
                }
            }
            return 2;
        }

        /// <summary>
        /// Gets Commission Tran if Exist
        /// </summary>
        /// <param name="pTran"></param>
        /// <param name="pTranArray"></param>
        /// <returns></returns>
        public static decimal CommissionTranExist(ref SdhTransaction pTran, List<SdhTransaction> pTranArray, int pReservationID)
        {
            decimal result = 0;
            if (pTranArray != null)
            {
                for (int i = 0; i < pTranArray.Count; i++)
                {
                    // A transaction belongs to the reservation through OriginalReservationID when
                    // that is positive, and otherwise through ReservationID.
                    if ((pTranArray[i].OriginalReservationID > 0 && pTranArray[i].OriginalReservationID == pReservationID) ||
                        (pTranArray[i].OriginalReservationID <= 0 && pTranArray[i].ReservationID == pReservationID))
                    {
                        if (pTranArray[i].ExpenseTypeID == (int)Enums.ExpenseTypes.Commission)
                        {
                            // Every matching commission transaction is summed, and pTran ends up
                            // as the last one: commissions of 50 and 30 return 80, with pTran set
                            // to the 30 one. With no match, pTran is unchanged and 0 is returned.
                            pTran = pTranArray[i];
                            result += pTranArray[i].Amount;
                        }
                    }
                }
            }
            return result;
        }

        public static bool ListIsNullOrEmpty<T>(List<T> pList)
        {
            return pList == null || pList.Count <= 0;
        }

        public static bool GuidIsNullOrEmpty(Guid pGuid)
        {
            return pGuid == Guid.Empty;
        }

        public static Structs.ActiveTerminalInfo GetTerminalInfo(Enums.ShAppTypes pTerminal)
        {
            // App types other than the three handled return a default-constructed
            // ActiveTerminalInfo.
            Structs.ActiveTerminalInfo result = new Structs.ActiveTerminalInfo();

            if (pTerminal == Enums.ShAppTypes.CMS)
            {
                result.POSTerminalID = (int)Enums.DefaultTerminalNo.Conf;
                // TerminalNo holds the enum member's name from ToString, and POSTerminalID holds
                // its numeric value.
                result.TerminalNo = Enums.DefaultTerminalNo.Conf.ToString();
            }
            else if (pTerminal == Enums.ShAppTypes.RES)
            {
                result.POSTerminalID = (int)Enums.DefaultTerminalNo.Acc;
                result.TerminalNo = Enums.DefaultTerminalNo.Acc.ToString();
            }
            else if (pTerminal == Enums.ShAppTypes.POSAdmin)
            {
                result.POSTerminalID = (int)Enums.DefaultTerminalNo.POSAdmin;
                result.TerminalNo = Enums.DefaultTerminalNo.POSAdmin.ToString();
            }

            return result;
        }

        /// <summary>
        /// Gets Number of Days for Long Stay Tax Rule
        /// </summary>
        /// <returns></returns>
        public static int GetRuleDays(int pTaxID)
        {
            int days = 0;
            if (Taxes != null && Taxes.Count > 0)
            {
                for (int i = 0; i < Taxes.Count; i++)
                {
                    if (Taxes[i].mTaxID == pTaxID)
                    {
                        // An inactive rule or an unknown tax ID gives 0 days.
                        if (!Taxes[i].mRuleActive)
                        {
                            break;
                        }
                        days = Taxes[i].mRuleDays;
                        break;
                    }
                }
            }
            return days;
        }
        #endregion

        #region GP2PC
        /// <summary>
        /// Gets Currency Code
        /// </summary>
        /// <param name="pCurrSymbol"></param>
        /// <returns></returns>
        public static string GetCurrencyCode(string pCurrSymbol)
        {
            try
            {
                // A null or empty symbol defaults to "ZAR".
                if (string.IsNullOrEmpty(pCurrSymbol))
                {
                    pCurrSymbol = "ZAR";
                }
                // Anything longer than two characters after trimming is returned untrimmed as an
                // existing code, so "USD" stays "USD".
                if (pCurrSymbol.Trim().Length > 2)
                {
                    return pCurrSymbol;
                }

                // Symbols are matched exactly, without trimming: "N$" gives "NAD", while " R"
                // matches no case and is returned as given.
                switch (pCurrSymbol)
                {
                    case "R":
                        return "ZAR";
                    case "$":
                        return "USD";
                    case "€":
                        return "EUR";
                    case "£":
                        return "GBP";
                    case "N$":
                        return "NAD";
                    case "P":
                        return "BWP";
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }

            return pCurrSymbol;
        }


        public static bool IsLockedByCRS(SdhReservation pRes)
        {
            // Reservations are never locked when their channel is non-positive, is in the listed
            // IDs (the IsOnlineChannel set without 512, plus 1, 73 and 76), or when their web
            // number starts with "S-" and the active venue ID.
            if (pRes.ChannelID <= 0)
            {
                return false;
            }
            else if (pRes.ChannelID == 1)
            { return false; }
            else if (pRes.ChannelID == 11)
            { return false; }
            else if (pRes.ChannelID == 12)
            { return false; }
            else if (pRes.ChannelID == 42)
            { return false; }
            else if (pRes.ChannelID == 52)
            { return false; }
            else if (pRes.ChannelID == 73)
            { return false; }
            else if (pRes.ChannelID == 76)
            { return false; }
            else if (pRes.ChannelID == 84)
            { return false; }
            else if (pRes.ChannelID == 156)
            { return false; }
            else if (pRes.ChannelID == 157)
            { return false; }
            else if (pRes.ChannelID == 293)
            { return false; }
            else if (pRes.ChannelID == 494)
            { return false; }
            else if (pRes.ChannelID == 493)
            { return false; }
            else if (pRes.ChannelID == 492)
            { return false; }
            else if (pRes.ChannelID == 495)
            { return false; }
            else if (pRes.WebResNumber.StartsWith("S-" + mActiveVenueID))
            { return false; }
            // Any other reservation is locked only while it arrives after today, compared by date,
            // so one arriving today is not locked.
            return pRes.DateArrival.Date > DateTime.Today.Date;
        }

        public static string ConvertJsonToString(object pValue)
        {
            // Serialises without indentation and leaves out null-valued members, so a reader sees
            // a missing property and a null one the same way.
            var settings = new JsonSerializerSettings
            {
                Formatting = Newtonsoft.Json.Formatting.None,
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            return JsonConvert.SerializeObject(pValue, settings);
        }

        /// <summary>
        /// Resizes an image
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="pWidth"></param>
        /// <param name="pHeight"></param>
        /// <returns></returns>
        public static Image ResizeImage(Image pImage, int pWidth, int pHeight)
        {
            // The image is stretched to exactly pWidth by pHeight; the aspect ratio is not kept.
            Rectangle destRect = new Rectangle(0, 0, pWidth, pHeight);
            try
            {
                // Non-positive sizes make the Bitmap constructor throw, and the catch then returns
                // the original image.
                Bitmap destImage = new Bitmap(pWidth, pHeight);
                if (pImage == null)
                {
                    return pImage;
                }
                else
                {
                    // Keeps the source resolution so the output's physical size scales with its
                    // pixel size.
                    destImage.SetResolution(pImage.HorizontalResolution, pImage.VerticalResolution);

                    using (Graphics graphics = Graphics.FromImage(destImage))
                    {
                        // SourceCopy writes pixels over the blank bitmap instead of blending them,
                        // and the high-quality modes favour output quality over speed.
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        using (System.Drawing.Imaging.ImageAttributes wrapMode = new System.Drawing.Imaging.ImageAttributes())
                        {
                            // Tiling with flipped copies gives the bicubic filter mirrored pixels
                            // to sample beyond the edges, which prevents a faded border around the
                            // resized image.
                            wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                            graphics.DrawImage(pImage, destRect, 0, 0, pImage.Width, pImage.Height, GraphicsUnit.Pixel, wrapMode);
                        }
                    }

                    return (Image)destImage.Clone();
                }
            }
            catch (Exception err)
            {
                // Any drawing failure is logged and the original image is returned unchanged.
                SBase.Utils.WriteLog(err, SBase.Utils.LogType.Other);
                return pImage;
            }
        }

        /// <summary>
        /// Gets Storage Area Name
        /// </summary>
        /// <param name="pStorageAreaID"></param>
        /// <returns></returns>
        public static string GetStorageAreaName(int pStorageAreaID)
        {
            // Reads mStorageAreas directly, so it gives an empty string until the storage areas
            // are loaded; unknown IDs also give an empty string.
            if (mStorageAreas != null && mStorageAreas.Count > 0)
            {
                for (int i = 0; i < mStorageAreas.Count; i++)
                {
                    if (mStorageAreas[i].AreaID == pStorageAreaID)
                    {
                        return mStorageAreas[i].Name;
                    }
                }
            }
            return "";
        }

        public static string GetProductMeasurementString(SdhProduct pProduct)
        {
            // Weights are stored in milligrams and volumes in millilitres, as the divisors below
            // show.
            Enums.MeasurementTypes mType = (Enums.MeasurementTypes)pProduct.MeasurementTypeID;
            switch (mType)
            {
                case Enums.MeasurementTypes.Weight:
                    if (pProduct.IsBulkProduct)
                    {
                        // Bulk products are sold per kilogram or litre and show only the unit.
                        return "kg";
                    }
                    else if (pProduct.IsSmallProduct)
                    {
                        // Small products pick a unit by size: 3000000 mg shows "3 kg", 500 mg
                        // shows "500 mg" and 2000 mg shows "2 g". The format "0.####" drops
                        // trailing zeros and keeps up to four decimals.
                        if (pProduct.SalesQuantity >= 1000000)
                        {
                            return (pProduct.SalesQuantity / 1000000).ToString("0.####") + " kg";
                        }
                        else if (pProduct.SalesQuantity <= 999)
                        {
                            return pProduct.SalesQuantity.ToString("0.####") + " mg";
                        }
                        else
                        {
                            return (pProduct.SalesQuantity / 1000).ToString("0.####") + " g";
                        }
                    }
                    else
                    {
                        // Other weighed products show the name of the first ProductWeight with the
                        // same milligram amount; with no match they fall through to the plain
                        // quantity at the end.
                        foreach (ProductWeight pw in ProductWeights.Where(a => a.AmountInMG == pProduct.SalesQuantity))
                        {
                            return pw.Name;
                        }
                    }
                    break;
                case Enums.MeasurementTypes.Volume:
                    if (pProduct.IsBulkProduct)
                    {
                        return "L";
                    }
                    else if (pProduct.IsSmallProduct)
                    {
                        // For small products, 2000 ml shows "2 L" and 750 ml shows "750 ml".
                        if (pProduct.SalesQuantity >= 1000)
                        {
                            return (pProduct.SalesQuantity / 1000).ToString("0.####") + " L";
                        }
                        else
                        {
                            return pProduct.SalesQuantity.ToString("0.####") + " ml";
                        }
                    }
                    else
                    {
                        foreach (ProductVolume pv in ProductVolumes.Where(a => a.AmountInML == pProduct.SalesQuantity))
                        {
                            return pv.Name;
                        }
                    }
                    break;
                case Enums.MeasurementTypes.Unit:
                    // Unit-measured products always show "Units", whatever their quantity.
                    return "Units";
            }

            // Reached for a weight or volume with no matching name and for measurement types not
            // handled above.
            return pProduct.SalesQuantity.ToString("0.####");
        }

        /// <summary>
        /// Get Stock Product Fraction Units
        /// </summary>
        /// <param name="pProduct"></param>
        /// <param name="pProdUnits"></param>
        /// <param name="pSmallProdUnits"></param>
        /// <param name="pSmallProduct"></param>
        public static void doStockProductFractionUnits(SdhProduct pProduct, ref decimal pProdUnits, ref decimal pSmallProdUnits, ref SdhProduct pSmallProduct)
        {
            // pSmallProdUnits is always reset. pProdUnits changes only when it has a fraction, a
            // small-units product is configured and that product has a positive sales quantity.
            pSmallProdUnits = 0.0M;
            if ((pProdUnits % 1.0M) != 0.0M && pProduct.SmallUnitsProductID > 0)
            {
                // The caller can pass the small product in to avoid a lookup; it is fetched only
                // when null and is handed back through the ref.
                if (pSmallProduct == null) { pSmallProduct = SdhProducts.GetProduct(pProduct.SmallUnitsProductID); }
                if (pSmallProduct != null && pSmallProduct.SalesQuantity > 0)
                {
                    // The fraction is turned into base units (mg, ml or plain units) and divided
                    // by the small product's size. With a 750 ml product, a 25 ml small product
                    // and 2.5 units, 0.5 × 750 = 375 ml gives 15 small units, and the product
                    // units become 2. Without a sales quantity, 1000000 is used for weight, 1000
                    // for volume and 1 otherwise.
                    pSmallProdUnits = Math.Round((pProdUnits - (int)pProdUnits) * ((pProduct.SalesQuantity > 0 ? pProduct.SalesQuantity : (pProduct.MeasurementTypeID == (int)Enums.MeasurementTypes.Weight ? 1000000 : pProduct.MeasurementTypeID == (int)Enums.MeasurementTypes.Volume ? 1000 : 1))), 15) / pSmallProduct.SalesQuantity;
                    pProdUnits = decimal.Truncate(pProdUnits);
                }
            }
        }

        public static void AddProductMonthRates(ref SdhMonthRates pMonthRate, int pProdID, int rateType)
        {
            // -1 as the product type means the row is identified only by the product ID.
            add(pProdID, -1, rateType, ref pMonthRate);
        }

        public static void AddProductTypeMonthRates(ref SdhMonthRates pMonthRate, int pProdTypeID, int rateType)
        {
            add(-1, pProdTypeID, rateType, ref pMonthRate);
        }

        private static void add(int pProdID, int pProdTypeID, int rateType, ref SdhMonthRates pMonthRate)
        {
            // Nothing is added when a matching row exists: rows with a product match on product
            // ID, and other rows match on a positive product type ID. Adding product 5 after a row
            // for product 5 does nothing, and adding type 3 is blocked only by a row without a
            // product whose type is 3.
            if (pMonthRate.mRateVals != null)
            {
                for (int i = 0; i < pMonthRate.mRateVals.Count; i++)
                {
                    if (pMonthRate.mRateVals[i].mProductID > 0)
                    {
                        if (pMonthRate.mRateVals[i].mProductID == pProdID)
                        {
                            return;
                        }
                    }
                    else if (pMonthRate.mRateVals[i].mProductTypeID > 0 && pMonthRate.mRateVals[i].mProductTypeID == pProdTypeID)
                    {
                        return;
                    }
                }
            }

            if (pMonthRate.mRateVals == null)
            {
                pMonthRate.mRateVals = new List<SdhMonthRates.kRateVals>();
            }

            if (pMonthRate.mRateVals != null)
            {
                SdhMonthRates.kRateVals newRow = new SdhMonthRates.kRateVals();

                // -1 marks a row not yet saved. The row is dated to the current month and year and
                // uses the active venue and its default rate name.
                newRow.mMonthRateID = -1;
                newRow.mProductID = pProdID;
                newRow.mProductTypeID = pProdTypeID;
                newRow.mVenueID = ActiveVenue.VenueID;
                newRow.mMonth = DateTime.Now.Month;
                newRow.mYear = DateTime.Now.Year;
                newRow.mRateType = rateType;
                newRow.mRateNameID = ActiveVenue.DefaultRateNameID;
                newRow.mIsActive = true;
                newRow.mIsPackage = false;
                // The charge-extras list starts with a single 0 entry.
                newRow.mChargeExtrasOn = new List<int>() { 0 };

                newRow.mQuantity = new List<int>();
                newRow.mAdult1 = new List<decimal>();
                newRow.mAdult2 = new List<decimal>();
                newRow.mAdult3 = new List<decimal>();
                newRow.mAdult4 = new List<decimal>();
                newRow.mAdult5 = new List<decimal>();
                newRow.mAdult6 = new List<decimal>();
                newRow.mAdult7 = new List<decimal>();
                newRow.mAdult8 = new List<decimal>();
                newRow.mAdult9p = new List<decimal>();
                newRow.mChild1 = new List<decimal>();
                newRow.mChild2 = new List<decimal>();
                newRow.mChild3 = new List<decimal>();
                newRow.mUnit = new List<decimal>();
                newRow.mAdultpp = new List<decimal>();
                newRow.mChild1pp = new List<decimal>();
                newRow.mChild2pp = new List<decimal>();
                newRow.mChild3pp = new List<decimal>();

                // Each per-day list gets 31 zero entries, one for every possible day of a month,
                // whatever the current month's length.
                for (int i = 0; i < 31; i++)
                {
                    newRow.mQuantity.Add(0);
                    newRow.mAdult1.Add(0.0M);
                    newRow.mAdult2.Add(0.0M);
                    newRow.mAdult3.Add(0.0M);
                    newRow.mAdult4.Add(0.0M);
                    newRow.mAdult5.Add(0.0M);
                    newRow.mAdult6.Add(0.0M);
                    newRow.mAdult7.Add(0.0M);
                    newRow.mAdult8.Add(0.0M);
                    newRow.mAdult9p.Add(0.0M);
                    newRow.mChild1.Add(0.0M);
                    newRow.mChild2.Add(0.0M);
                    newRow.mChild3.Add(0.0M);
                    newRow.mUnit.Add(0.0M);
                    newRow.mAdultpp.Add(0.0M);
                    newRow.mChild1pp.Add(0.0M);
                    newRow.mChild2pp.Add(0.0M);
                    newRow.mChild3pp.Add(0.0M);
                }

                pMonthRate.mRateVals.Add(newRow);
            }
        }

        public static bool IsCategoryAndStorageLinkedToTerminal(int pProductTypeID, int pStorageAreaID)
        {
            if (Terminals == null)
            {
                return false;
            }
            // True when any terminal lists a category/storage entry whose category equals the
            // product type ID and whose storage area matches; no terminals means false.
            return Terminals.Any(t1 => t1.CategoryStoragePrinterList.Any(t => t.CategoryID == pProductTypeID && t.StorageAreaID == pStorageAreaID));
        }
        #region Updated Currency Methods

        public static decimal RoundToNearest(decimal pValue, Enums.RoundOption pRoundOption)
        {
            switch (pRoundOption)
            {
                case Enums.RoundOption.None:
                    return pValue;
                case Enums.RoundOption.Tenth:
                    // Tenths round half away from zero: 12.25 becomes 12.3 and -12.25 becomes
                    // -12.3.
                    return Math.Round(pValue * 10, MidpointRounding.AwayFromZero) / 10;
                case Enums.RoundOption.Whole:
                default:
                    // Whole rounding, also used for any unlisted option, uses Math.Round's default
                    // banker's rounding: 2.5 becomes 2 and 3.5 becomes 4.
                    return Math.Round(pValue);
            }
        }

        public static string FormatToCurrencyString(decimal pInput)
        {
            // Uses en-US number formatting whatever the thread culture, with the active venue's
            // symbol and a space in front: 1234.5 becomes the symbol followed by " 1,234.50".
            string formattedAmt = pInput.ToString("N", new CultureInfo("en-US"));
            return SdlCache.ActiveVenue.CurrencySymbol + " " + formattedAmt;
        }
        #endregion

        #endregion

        internal static void ReloadUsers()
        {
            // Replaces the user cache with a fresh load and leaves every other cache untouched.
            mUsers = SdlUsers.LoadAll("");
        }
    }


    #endregion
}
