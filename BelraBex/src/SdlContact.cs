/*
 * Maps one row of the shared contacts table to an in-memory object and back, and adds static
 * helpers that query contacts and store guest review records. A contact is reset by InitNew,
 * filled by Load through doLoad, and written by Save. doLoad reads each matching row into this
 * object's fields and keeps a copy of each. Save inserts under a new sequence ID or updates the
 * row, then logs changes to title, names, phones, email and addresses against the user. Many
 * defaults come from SdlCache.ActiveVenue, so an active venue must exist before any contact is
 * built. The review methods exchange binary-serialized data with SdlCache.PMS2WEB, store reviews
 * as SdSurveys rows with a note each, and send replies back.
 */
using System;
using System.Collections.Generic;
using SBase;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;
using System.Text;
using System.Linq;
using LANREVO;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BelraBex
{
    /// <summary>
    /// Keeps every contact value in a private m-prefixed field behind a plain get/set property, so
    /// reading or writing a property never touches the database; only Load, Save and the static
    /// helpers do. Both constructors end up running InitNew, and a positive ID additionally pulls
    /// the stored row over those defaults.
    /// </summary>
    public class SdlContact
    {
        /// <summary>Contacts the program keeps under fixed IDs (SdlCache.DefaultContactID).</summary>
        public enum SpecialContactIDs
        {
            /// <summary>
            /// The member's value is SdlCache.DefaultContactID itself, so casting it back to int
            /// yields the cache constant rather than a number fixed in this file.
            /// </summary>
            GeneralContact = SdlCache.DefaultContactID
        }

        #region Glabals
        /// <summary>
        /// -1 marks an unsaved contact: Save inserts whenever this is 0 or below, and Load(int)
        /// refuses any non-positive ID without querying.
        /// </summary>
        private int mContactID = -1;
        /// <summary>
        /// -1 stands for no CRS link; SearchGuest only queries CRSContactID when its argument is
        /// positive, and Save passes this value through SQLSetIdParm.
        /// </summary>
        private int mCRSContactID = -1;
        private int mContactTypeID = 1;
        /// <summary>
        /// This instance is always replaced by null in InitNew, which every constructor path
        /// reaches, so ContactType resolves lazily from ContactTypeID on its first read.
        /// </summary>
        private SdlContactType mContactType = new SdlContactType();
        private int mCountryID;
        private int mMarketCategoryID = -1;
        private int mCCardID = -1;
        private int mBankID = -1;
        /// <summary>
        /// Field initializers read SdlCache.ActiveVenue, so an active venue must be available
        /// before any SdlContact is constructed, including the blank ones that GetSearchGuest,
        /// SaveESPGuests and Save itself create.
        /// </summary>
        private int mTitleID = SdlCache.ActiveVenue.DefaultTitleID;
        private string mLastname = "";
        private string mFirstname = "";
        private string mNickname = "";
        private string mIDNo = "";
        private string mPassportNo = "";
        private string mCarRegistration1 = "";
        private string mCarRegistration2 = "";
        private string mComment = "";
        /// <summary>
        /// Stored in a tinyint column by Save, so it holds 0 to 255; doLoad reads NULL back as 0.
        /// </summary>
        private byte mContactFlag;
        private bool mIsMale = true;
        private bool mHaveAccount;
        private bool mRedFlag;
        /// <summary>
        /// mBirthdate always holds some date; whether it is meaningful lives in mBirthDateKnown,
        /// and Save writes NULL whenever that flag is false, whatever date sits here.
        /// </summary>
        private DateTime mBirthdate;
        private bool mBirthDateKnown;
        /// <summary>
        /// A positive value links the contact to an account row: checkContactInfo then copies that
        /// account's work phone and fax into blank fields, and doLoad takes CompanyName from the
        /// account's name.
        /// </summary>
        private int mAccountID = -1;
        private int mRelationshipTypeID = -1;
        private string mCompanyName = "";
        /// <summary>
        /// -1 means no image; Save binds it through SQLSetIdParm like the other ID fields.
        /// </summary>
        private int mImageID=-1;
        private bool mAnniversaryKnown;
        private int mLanguageID;
        /// <summary>
        /// InitNew does not touch this starting value, so a blank contact keeps it until doLoad
        /// replaces it with the stored column.
        /// </summary>
        private int mSecondLanguageID = 28;
        private int mReligionID;
        private int mEthnicityID;
        private DateTime mAnniversary;
        /// <summary>
        /// InitNew does not reset this, nor mLanguageID, mReligionID, mEthnicityID or mAccountID;
        /// they change only through doLoad or the setters.
        /// </summary>
        private int mStatusID = 0;
        private string mStatusComment = "";
        private int mContactText1ID = -1;
        private int mContactText2ID = -1;
        private string mTelNumberCell = "";
        private string mTelNumberHome = "";
        private string mTelNumberWork = "";
        private string mFaxNumberHome = "";
        private string mFaxNumberWork = "";
        private string mAddressHomeAddress = "";
        private string mAddressHomeProv = "";
        private string mAddressHomeCode = "";
        private string mAddressHomeCity = "";
        private int mAddressHomeCntryID = -1;
        private string mAddressHomeCntry = "";
        private string mAddressPostalAddress = "";
        private string mAddressPostalProv = "";
        private string mAddressPostalCode = "";
        private string mAddressPostalCity = "";
        private int mAddressPostalCntryID = -1;
        private string mAddressPostalCntry = "";
        private string mAddressWorkAddress = "";
        private string mAddressWorkProv = "";
        private string mAddressWorkCode = "";
        private string mAddressWorkCity = "";
        private int mAddressWorkCntryID = -1;
        /// <summary>
        /// Load(Guid) looks a contact up by this value and refuses Guid.Empty, which InitNew
        /// assigns.
        /// </summary>
        private Guid mWebGUID = Guid.Empty;
        private DateTime mDateCreated;
        /// <summary>
        /// A public field rather than a property; doLoad reads a NULL column as false and InitNew
        /// resets it to false.
        /// </summary>
        public bool IsCRSContact = false;
        private int mVenueID = -1;
        private bool mIsActive = true;
        private int mCCardTypeID;
        private string mCCardNumber = "";
        private string mCCardHolderName = "";
        private string mCCardCVVCode = "";
        /// <summary>
        /// InitNew sets the month to -1, and every constructor runs InitNew, so a fresh object
        /// reports -1 rather than this initializer value.
        /// </summary>
        private int mCCardExpMonth = 1;
        private int mCCardExpYear = 2004;
        private int mBankAccountTypeID;
        private string mBankName = "";
        private string mBankBranchName = "";
        private string mBankBranchCode = "";
        private string mBankAccountHolder = "";
        private string mBankAccountNumber = "";
        private string mBankSwiftCode = "";
        private string mEmailAddress = "";
        /// <summary>
        /// Filled only by doLoad from a subquery counting active, non-no-show reservations, the
        /// same rule CountReservations uses; Save never writes it back.
        /// </summary>
        private int mContactReservationCount = 0;
        /// <summary>
        /// Three states: null is unknown and is saved as NULL, true and false are saved as bit
        /// values.
        /// </summary>
        private bool? mResidentialStatus;
        private bool mPersonalAuth = false;
        /// <summary>
        /// Both coordinates default to 0 and are sent to the database as SQL float, which holds a
        /// double without loss.
        /// </summary>
        private double mGPSLatitude;
        private double mGPSLongitude;
        #endregion
        #region Properties
        /// <summary>
        /// SearchGuest and SaveESPGuests match this column by exact text, so spacing or case
        /// differences make a stored contact unfound.
        /// </summary>
        public string EmailAddress
        {
            get { return this.mEmailAddress; }
            set { this.mEmailAddress = value; }
        }
        public int CCardTypeID
        {
            get { return this.mCCardTypeID; }
            set { this.mCCardTypeID = value; }
        }
        public string CCardNumber
        {
            get { return this.mCCardNumber; }
            set { this.mCCardNumber = value; }
        }
        public string CCardHolderName
        {
            get { return this.mCCardHolderName; }
            set { this.mCCardHolderName = value; }
        }
        /// <summary>
        /// doLoad fills this only when the column is not NULL; the value Save writes for it is
        /// described at the parameter binding.
        /// </summary>
        public string CCardCVVCode
        {
            get { return this.mCCardCVVCode; }
            set { this.mCCardCVVCode = value; }
        }
        /// <summary>
        /// Saved through SQLSetIdParm like an ID and read back by doLoad as a single byte.
        /// </summary>
        public int CCardExpMonth
        {
            get { return this.mCCardExpMonth; }
            set { this.mCCardExpMonth = value; }
        }
        public int CCardExpYear
        {
            get { return this.mCCardExpYear; }
            set { this.mCCardExpYear = value; }
        }

        public int BankAccountTypeID
        {
            get { return this.mBankAccountTypeID; }
            set { this.mBankAccountTypeID = value; }
        }
        public string BankName
        {
            get { return this.mBankName; }
            set { this.mBankName = value; }
        }
        public string BankBranchName
        {
            get { return this.mBankBranchName; }
            set { this.mBankBranchName = value; }
        }
        public string BankBranchCode
        {
            get { return this.mBankBranchCode; }
            set { this.mBankBranchCode = value; }
        }
        public string BankAccountHolder
        {
            get { return this.mBankAccountHolder; }
            set { this.mBankAccountHolder = value; }
        }
        public string BankAccountNumber
        {
            get { return this.mBankAccountNumber; }
            set { this.mBankAccountNumber = value; }
        }
        public string BankSwiftCode
        {
            get { return this.mBankSwiftCode; }
            set { this.mBankSwiftCode = value; }
        }
        /// <summary>
        /// An auto-property with no backing m-field; doLoad reads it with GetBoolean and Save
        /// writes it as a bit, and InitNew resets it to false.
        /// </summary>
        public bool BlockFromPOS
        {
            get;
            set;
        }
        #region Addresses
        public string AddressHomeAddress
        {
            get { return this.mAddressHomeAddress; }
            set { this.mAddressHomeAddress = value; }
        }
        public string AddressHomeProv
        {
            get { return this.mAddressHomeProv; }
            set { this.mAddressHomeProv = value; }
        }
        public string AddressHomeCode
        {
            get { return this.mAddressHomeCode; }
            set { this.mAddressHomeCode = value; }
        }
        public string AddressHomeCity
        {
            get { return this.mAddressHomeCity; }
            set { this.mAddressHomeCity = value; }
        }
        /// <summary>
        /// A plain ID; the matching country name in AddressHomeCntry is not recalculated when this
        /// changes.
        /// </summary>
        public int AddressHomeCntryID
        {
            get { return this.mAddressHomeCntryID; }
            set { this.mAddressHomeCntryID = value; }
        }
        /// <summary>
        /// Holds the country name that doLoad looks up in SlCountries from the home country ID;
        /// Save never writes it, and doActivityLogs compares this text rather than the ID.
        /// </summary>
        public string AddressHomeCntry
        {
            get { return this.mAddressHomeCntry; }
            set { this.mAddressHomeCntry = value; }
        }
        public string AddressPostalAddress
        {
            get { return this.mAddressPostalAddress; }
            set { this.mAddressPostalAddress = value; }
        }
        public string AddressPostalProv
        {
            get { return this.mAddressPostalProv; }
            set { this.mAddressPostalProv = value; }
        }
        public string AddressPostalCode
        {
            get { return this.mAddressPostalCode; }
            set { this.mAddressPostalCode = value; }
        }
        public string AddressPostalCity
        {
            get { return this.mAddressPostalCity; }
            set { this.mAddressPostalCity = value; }
        }
        public int AddressPostalCntryID
        {
            get { return this.mAddressPostalCntryID; }
            set { this.mAddressPostalCntryID = value; }
        }
        /// <summary>
        /// Same lookup rule as the home country name, using the postal country ID.
        /// </summary>
        public string AddressPostalCntry
        {
            get { return this.mAddressPostalCntry; }
            set { this.mAddressPostalCntry = value; }
        }
        public string AddressWorkAddress
        {
            get { return this.mAddressWorkAddress; }
            set { this.mAddressWorkAddress = value; }
        }
        public string AddressWorkProv
        {
            get { return this.mAddressWorkProv; }
            set { this.mAddressWorkProv = value; }
        }
        public string AddressWorkCode
        {
            get { return this.mAddressWorkCode; }
            set { this.mAddressWorkCode = value; }
        }
        public string AddressWorkCity
        {
            get { return this.mAddressWorkCity; }
            set { this.mAddressWorkCity = value; }
        }
        public int AddressWorkCntryID
        {
            get { return this.mAddressWorkCntryID; }
            set { this.mAddressWorkCntryID = value; }
        }
        public string AddressWorkCntry
        {
            get { return ""; }
            set { }
        }
        /// <summary>
        /// Save writes this value as a uniqueidentifier on both insert and update.
        /// </summary>
        public Guid WebGUID
        {
            get { return mWebGUID; }
            set { mWebGUID = value; }
        }
        #endregion

        /// <summary>
        /// Value indicating whether the Birthdate has been set. If this flag is not TRUE, the Birthdate is
        /// considered to have a NULL (unknown) value.
        /// </summary>
        public bool birthDateKnown
        {
            get { return mBirthDateKnown; }
            set { mBirthDateKnown = value; }
        }
        /// <summary>
        /// Value indicating whether the AnniversaryDate has been set. If this flag is not TRUE, the AnniversaryDate is
        /// considered to have a NULL (unknown) value.
        /// </summary>
        public bool anniversaryKnown
        {
            get { return mAnniversaryKnown; }
            set { mAnniversaryKnown = value; }
        }
        /// <summary>
        /// The anniversary date, never earlier than the minimum SQL date
        /// </summary>
        public DateTime anniversary
        {
            // An unset field holds default(DateTime), which is earlier than SqlDateTime.MinValue,
            // so it reads back as SqlDateTime.MinValue, a value a SQL Server datetime parameter
            // accepts; any later date passes through unchanged.
            get { return mAnniversary > (DateTime)SqlDateTime.MinValue ? mAnniversary : (DateTime)SqlDateTime.MinValue; }
            set { mAnniversary = value; }
        }
        public int ethnicity
        {
            get { return mEthnicityID; }
            set { mEthnicityID = value; }
        }

        public string statusComment
        {
            get { return mStatusComment; }
            set { mStatusComment = value; }
        }
        public int ContactText1ID
        {
            get { return this.mContactText1ID; }
            set { this.mContactText1ID = value; }
        }
        public int ContactText2ID
        {
            get { return this.mContactText2ID; }
            set { this.mContactText2ID = value; }
        }
        public string TelNumberCell
        {
            get { return mTelNumberCell; }
            set { mTelNumberCell = value; }
        }
        public string TelNumberHome
        {
            get { return this.mTelNumberHome; }
            set { this.mTelNumberHome = value; }
        }
        public string TelNumberWork
        {
            get { return this.mTelNumberWork; }
            set { this.mTelNumberWork = value; }
        }
        public string FaxNumberHome
        {
            get { return mFaxNumberHome; }
            set { mFaxNumberHome = value; }
        }
        public string FaxNumberWork
        {
            get { return mFaxNumberWork; }
            set { mFaxNumberWork = value; }
        }
        public int religion
        {
            get { return mReligionID; }
            set { mReligionID = value; }
        }
        public int status
        {
            get { return mStatusID; }
            set { mStatusID = value; }
        }
        public int language
        {
            get { return mLanguageID; }
            set { mLanguageID = value; }
        }

        public int secondLanguage
        {
            get { return mSecondLanguageID; }
            set { mSecondLanguageID = value; }
        }
        public int accountID
        {
            get { return mAccountID; }
            set { mAccountID = value; }
        }
        /// <summary>
        /// -1 stands for no image, the value InitNew assigns.
        /// </summary>
        public int image { get { return mImageID; } set { mImageID = value; } }

        /// <summary>
        /// relationshipTypeID: -1 if relationship is unknown
        /// </summary>
        public int relationshipTypeID
        {
            get { return mRelationshipTypeID; }
            set { mRelationshipTypeID = value; }
        }
        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }
        public DateTime DateCreated
        {
            // Clamped in the same way as the anniversary; InitNew sets the field to the current
            // time, and Save stores only its date part on insert.
            get { return mDateCreated > (DateTime)SqlDateTime.MinValue ? mDateCreated : (DateTime)SqlDateTime.MinValue; }
            set { mDateCreated = value; }
        }
        public int VenueID
        {
            get { return this.mVenueID; }
            set { this.mVenueID = value; }
        }
        public int ContactID
        {
            get { return mContactID; }
            set { mContactID = value; }
        }
        public int CRSContactID
        {
            get { return mCRSContactID; }
            set { mCRSContactID = value; }
        }        
        public int ContactTypeID
        {
            get { return mContactTypeID; }
            set { mContactTypeID = value; }
        }
        public SdlContactType ContactType
        {
            get
            {
                // The type is fetched for ContactTypeID only while no type is cached. InitNew and
                // doLoad clear the cache, but the ContactTypeID setter does not, so a type read
                // before the ID changes keeps describing the old ID.
                if (mContactType == null)
                    mContactType = SdlContactTypes.GetContactType(ContactTypeID);
                return mContactType;
            }
            set { mContactType = value; }
        }
        public int CountryID
        {
            get { return mCountryID; }
            set { mCountryID = value; }
        }
        public int MarketCategoryID
        {
            get { return mMarketCategoryID; }
            set { mMarketCategoryID = value; }
        }
        public int CCardID
        {
            get { return mCCardID; }
            set { mCCardID = value; }
        }
        public int BankID
        {
            get { return mBankID; }
            set { mBankID = value; }
        }
        public int TitleID
        {
            get { return this.mTitleID; }
            set { this.mTitleID = value; }
        }
        public bool HaveAccount
        {
            get { return this.mHaveAccount; }
            set { this.mHaveAccount = value; }
        }
        public DateTime Birthdate
        {
            // Clamped like the anniversary. doLoad stores the current time for a NULL birthdate,
            // so callers must check birthDateKnown before treating this value as a real birthday.
            get { return mBirthdate > (DateTime)SqlDateTime.MinValue ? mBirthdate : (DateTime)SqlDateTime.MinValue; }
            set { mBirthdate = value; }
        }
        public string Lastname
        {
            get { return mLastname; }
            set { mLastname = value; }
        }
        public string Firstname
        {
            get { return mFirstname; }
            set { mFirstname = value; }
        }
        public string Nickname
        {
            get { return mNickname; }
            set { mNickname = value; }
        }
        public string CompanyName
        {
            get { return this.mCompanyName; }
            set { this.mCompanyName = value; }
        }
        public string IDNo
        {
            get { return mIDNo; }
            set { mIDNo = value; }
        }
        public string PassportNo
        {
            get { return mPassportNo; }
            set { mPassportNo = value; }
        }
        public string CarRegistration1
        {
            get { return mCarRegistration1; }
            set { mCarRegistration1 = value; }
        }
        public string CarRegistration2
        {
            get { return mCarRegistration2; }
            set { mCarRegistration2 = value; }
        }
        public string Comment
        {
            get { return mComment; }
            set { mComment = value; }
        }
        public byte ContactFlag
        {
            get { return this.mContactFlag; }
            set { this.mContactFlag = value; }
        }
        public bool IsMale
        {
            get { return this.mIsMale; }
            set { this.mIsMale = value; }
        }
        /// <summary>
        /// Shares mIsMale with IsMale, so setting IsFemale true makes IsMale false; the pair has no
        /// unknown state.
        /// </summary>
        public bool IsFemale
        {
            get { return !this.mIsMale; }
            set { this.mIsMale = !value; }
        }
        public bool RedFlag
        {
            get { return this.mRedFlag; }
            set { this.mRedFlag = value; }
        }
        public int ContactReservationCount
        {
            get { return this.mContactReservationCount; }
            set { this.mContactReservationCount = value; }
        }
        /// <summary>
        /// Null is kept through Save as a database NULL and restored as null by doLoad.
        /// </summary>
        public bool? ResidentialStatus
        {
            get {return this.mResidentialStatus;}
            set { this.mResidentialStatus = value; }
        }
        public bool PersonalAuth
        {
            get { return this.mPersonalAuth; }
            set { this.mPersonalAuth = value; }
        }
        public double GPSLatitude
        {
            get { return this.mGPSLatitude; }
            set { mGPSLatitude = value; }
        }
        public double GPSLongitude
        {
            get { return this.mGPSLongitude; }
            set { mGPSLongitude = value; }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Blanks addresses and phones, then either loads the row for a positive ID or resets to
        /// defaults. Load itself starts with InitNew, so both branches leave InitNew defaults in
        /// any field the row does not supply. A database error inside doLoad propagates as an
        /// exception out of this constructor.
        /// </summary>
        public SdlContact(int pContactID)
        {
            mContactFlag = 0;
            mAddressHomeAddress = ""; mAddressHomeProv = ""; mAddressHomeCode = ""; mAddressHomeCity = ""; mAddressHomeCntryID = -1;
            mAddressPostalAddress = ""; mAddressPostalProv = ""; mAddressPostalCode = ""; mAddressPostalCity = "";
            mAddressPostalCntryID = -1; mAddressWorkAddress = ""; mAddressWorkProv = ""; mAddressWorkCode = ""; mAddressWorkCity = "";
            mAddressWorkCntryID = -1; mTelNumberCell = ""; mTelNumberHome = ""; mTelNumberWork = ""; mFaxNumberHome = ""; mFaxNumberWork = "";

            // Zero and negative IDs, including the -1 used for new contacts, never reach the
            // database.
            if (pContactID > 0)
            {
                Load(pContactID);
            }
            else
                this.InitNew();
        }

        /// <summary>
        /// Produces a blank, unsaved contact with ContactID -1 and the active venue's defaults.
        /// </summary>
        public SdlContact()
        {
            this.InitNew();
        }
        #endregion
        #region Fields, Properties and Methods
        /// <summary>
        /// Initialize all object fields to their default values
        /// </summary>
        public virtual void InitNew()
        {
            ContactID = -1;
            mCRSContactID = -1;
            // New contacts belong to whichever venue is active when they are reset, and Save
            // writes this VenueID unchanged.
            VenueID = SdlCache.ActiveVenue.VenueID;
            IsCRSContact = false;
            IsActive = true;
            mDateCreated = DateTime.Now;
            // Clearing mContactType forces ContactType to look up type 1 on its next read.
            mContactTypeID = 1; mContactType = null;this.mCountryID = 0;
            mBirthdate = DateTime.Now;this.mLastname = "";this.mFirstname = "";this.mNickname = "";
            mIDNo = "";          this.mImageID = -1;this.mIsMale = true;this.mBirthDateKnown = false;
            mAnniversaryKnown = false;
            mRedFlag = false;
            mStatusComment = "";
            mContactText1ID = -1; mContactText2ID = -1;
            mPassportNo = "";
            mCarRegistration1 = ""; mCarRegistration2 = ""; mComment = "";
            mDateCreated = DateTime.Now;
            // New contacts take the venue's default country for each of the three addresses,
            // whereas doLoad substitutes a fixed ID when a stored country is NULL.
            mAddressHomeAddress = ""; mAddressHomeProv = ""; mAddressHomeCode = ""; mAddressHomeCity = ""; mAddressHomeCntryID = SdlCache.ActiveVenue.DefaultCountryID;
            mAddressPostalAddress = ""; mAddressPostalProv = ""; mAddressPostalCode = ""; mAddressPostalCity = ""; mAddressPostalCntryID = SdlCache.ActiveVenue.DefaultCountryID;
            mAddressWorkAddress = ""; mAddressWorkProv = ""; mAddressWorkCode = ""; mAddressWorkCity = ""; mAddressWorkCntryID = SdlCache.ActiveVenue.DefaultCountryID;
            mTelNumberCell = ""; mTelNumberHome = ""; mTelNumberWork = ""; mFaxNumberHome = ""; mFaxNumberWork = "";
            this.mTitleID = SdlCache.ActiveVenue.DefaultTitleID;

            this.CCardTypeID = -1;
            this.CCardNumber = "";
            this.CCardHolderName = "";
            this.CCardCVVCode = "";
            // -1 replaces the field initializer's month, so a blank contact reports no expiry
            // month.
            this.CCardExpMonth = -1;
            this.CCardExpYear = 2004;
            this.BankAccountTypeID = -1;
            this.BankName = "";
            this.BankBranchName = "";
            this.BankBranchCode = "";
            this.BankAccountHolder = "";
            this.BankAccountNumber = "";
            this.BankSwiftCode = "";
            this.mEmailAddress = "";
            mWebGUID = Guid.Empty;
            // BlockFromPOS has no field initializer, so this line is what gives blank contacts a
            // defined false.
            this.BlockFromPOS = false;
            mResidentialStatus = null;
            this.PersonalAuth = false;
            mGPSLatitude = 0;
            mGPSLongitude = 0;
        }

        /// <summary>
        /// Returns the number of active reservations of the contact that are not no-shows
        /// </summary>
        public static int CountReservations(int pContactID)
        {
            int count = 0;
            if (pContactID >= 0)
                count = Utils.CountRows("SxReservationContacts", "WHERE ContactID=" + pContactID.ToString() + " AND ReservationID IN (SELECT ReservationID FROM SdReservations WHERE IsActive=" + Utils.SQLBoolean(true) + " AND NoShow=" + Utils.SQLBoolean(false) + ")");
            return count;
        }

        /// <summary>
        /// Fills in missing work telephone and fax numbers from the linked account
        /// </summary>
        private void checkContactInfo()
        {
            // Contacts without a positive account ID keep their own blank numbers.
            if (mAccountID <= 0) return;
            // Trim means a value made only of spaces counts as blank and gets replaced. The
            // account object is built only when at least one of the checked fields is blank.
            if (mTelNumberWork.Trim().Length <= 0 || mFaxNumberWork.Trim().Length <= 0 || mEmailAddress != null && EmailAddress.Trim().Length <= 0)
            {
                // The account's telNo and faxNo are copied as they are, so a blank number on the
                // account leaves the contact's field blank too.
                SdlAccount account = new SdlAccount(mAccountID);
                if (mTelNumberWork.Trim().Length <= 0)
                    mTelNumberWork = account.telNo;
                if (mFaxNumberWork.Trim().Length <= 0)
                    mFaxNumberWork = account.faxNo;
            }
        }

        /// <summary>
        /// Same as new SdlContact(contactID): a positive ID that matches no row still yields a
        /// blank contact with ContactID -1, so callers must test ContactID rather than null.
        /// </summary>
        public static SdlContact getContact(int contactID)
        {
            return new SdlContact(contactID);
        }

        /// <summary>
        /// Returns the ID of the contact used for blocked (out of service) rooms, creating it if it does not exist
        /// </summary>
        public static int GetBlockedRoomContactID(int pActiveUserID)
        {
            int contactID = -1;
            object result;
            SqlConnection oCon = Utils.newConnection();
            oCon.Open();
            result = new SqlCommand("SELECT ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE Firstname='Blocked' AND Lastname='Out of Service' AND IsActive=" + Utils.SQLBoolean(true) + " AND ContactTypeID=" + 1.ToString(), oCon).ExecuteScalar();
            // ExecuteScalar returns null for no rows and DBNull for a NULL value; both cases leave
            // -1 and lead to creation below.
            if (result != null && result != DBNull.Value)
                contactID = (int)result;
            oCon.Close();
            if (contactID <= 0)
            {
                // new SdlContact(-1) runs InitNew, so the created contact is active with
                // ContactTypeID 1, matching the lookup's filters; the next call finds it instead
                // of creating another.
                SdlContact contact = new SdlContact(-1) { TitleID = SdlCache.ActiveVenue.DefaultTitleID, Firstname = "Blocked", Lastname = "Out of Service" };
                contact.Save(pActiveUserID);
                return contact.ContactID;
            }
            return contactID;
        }

        /// <summary>
        /// Saves the given survey (review)
        /// </summary>
        public static bool AddSurvey(Structs.Survey pSurvey)
        {
            bool pblnReturn = false;
            SqlConnection oCon = Utils.newConnection();
            try
            {
                string strsql = "INSERT INTO SdSurveys(SurveyID,VenueID,ContactID,ReservationID,CompletedDate,Result1,Result2,Result3,Link,ReviewScore,ValueScore,CleanScore,FacilitiesScore,LocationScore,ServiceScore,StaffScore,ComfortScore," +
                    "BDCReviewID,Reviewer,ReviewHeader,Positive,Negative,ReviewerIsGenius,Source,Reply,RepliedUserID,DateReplied,HotelCode ) " +
                    "VALUES (@SurveyID,@VenueID,@ContactID,@ReservationID,@CompletedDate,@Result1,@Result2,@Result3,@Link,@ReviewScore,@ValueScore,@CleanScore,@FacilitiesScore,@LocationScore,@ServiceScore,@StaffScore,@ComfortScore," +
                    "@BDCReviewID,@Reviewer,@ReviewHeader,@Positive,@Negative,@ReviewerIsGenius,@Source,@Reply,@RepliedUserID,@DateReplied,@HotelCode)";
                oCon.Open();
                SqlCommand oCmd = new SqlCommand(strsql, oCon);
                // The ID comes from the SdSurveys sequence, so any SurveyID the caller set on
                // pSurvey is ignored for the insert.
                oCmd.Parameters.Add("@SurveyID", SqlDbType.Int).Value = Utils.SQLSetIdParm(SdlSequence.GetNextValue("SdSurveys"));
                oCmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = Utils.SQLSetIdParm(pSurvey.VenueID);
                oCmd.Parameters.Add("@ContactID", SqlDbType.Int).Value = Utils.SQLSetIdParm(pSurvey.ContactID);
                oCmd.Parameters.Add("@ReservationID", SqlDbType.Int).Value = Utils.SQLSetIdParm(pSurvey.ReservationID);
                oCmd.Parameters.Add("@CompletedDate", SqlDbType.DateTime).Value = pSurvey.CompletedDate;
                oCmd.Parameters.Add("@Result1", SqlDbType.Int).Value = Utils.SQLSetIdParm(pSurvey.Result1);
                oCmd.Parameters.Add("@Result2", SqlDbType.Int).Value = Utils.SQLSetIdParm(pSurvey.Result2);
                oCmd.Parameters.Add("@Result3", SqlDbType.Int).Value = Utils.SQLSetIdParm(pSurvey.Result3);
                oCmd.Parameters.Add("@Link", SqlDbType.VarChar).Value = Utils.SQLStringPar(pSurvey.Link, true);
                // The scores are bound as SQL real, the single-precision type that GetSurvey casts
                // back to float.
                oCmd.Parameters.Add("@ReviewScore", SqlDbType.Real).Value = pSurvey.ReviewScore;
                oCmd.Parameters.Add("@ValueScore", SqlDbType.Real).Value = pSurvey.ValueScore;
                oCmd.Parameters.Add("@CleanScore", SqlDbType.Real).Value = pSurvey.CleanScore;
                oCmd.Parameters.Add("@FacilitiesScore", SqlDbType.Real).Value = pSurvey.FacilitiesScore;
                oCmd.Parameters.Add("@LocationScore", SqlDbType.Real).Value = pSurvey.LocationScore;
                oCmd.Parameters.Add("@ServiceScore", SqlDbType.Real).Value = pSurvey.ServiceScore;
                oCmd.Parameters.Add("@StaffScore", SqlDbType.Real).Value = pSurvey.StaffScore;
                oCmd.Parameters.Add("@ComfortScore", SqlDbType.Real).Value = pSurvey.ComfortScore;
                oCmd.Parameters.Add("@BDCReviewID", SqlDbType.NVarChar).Value = Utils.SQLStringPar(pSurvey.BDCReviewID, true);
                oCmd.Parameters.Add("@Reviewer", SqlDbType.NVarChar).Value = Utils.SQLStringPar(pSurvey.Reviewer, true);
                oCmd.Parameters.Add("@ReviewHeader", SqlDbType.NVarChar).Value = Utils.SQLStringPar(pSurvey.ReviewHeader, true);
                oCmd.Parameters.Add("@Positive", SqlDbType.NVarChar).Value = Utils.SQLStringPar(pSurvey.Positive, true);
                oCmd.Parameters.Add("@Negative", SqlDbType.NVarChar).Value = Utils.SQLStringPar(pSurvey.Negative, true);
                oCmd.Parameters.Add("@ReviewerIsGenius", SqlDbType.Bit).Value = pSurvey.ReviewerIsGenius;
                oCmd.Parameters.Add("@Source", SqlDbType.NVarChar).Value = Utils.SQLStringPar(pSurvey.Source, true);
                oCmd.Parameters.Add("@Reply", SqlDbType.NVarChar).Value = Utils.SQLStringPar(pSurvey.Reply, true);
                oCmd.Parameters.Add("@RepliedUserID", SqlDbType.Int).Value = Utils.SQLSetIdParm(pSurvey.RepliedUserID);
                // The reply date goes through SQLSetDateTimeParm while CompletedDate is bound
                // directly, so only the reply date gets that helper's handling.
                oCmd.Parameters.Add("@DateReplied", SqlDbType.DateTime).Value = Utils.SQLSetDateTimeParm(pSurvey.DateReplied);
                oCmd.Parameters.Add("@HotelCode", SqlDbType.NVarChar).Value = Utils.SQLStringPar(pSurvey.HotelCode, true);
                pblnReturn = oCmd.ExecuteNonQuery() == 1;
                oCon.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed before logging so that the rethrow below does not leave
                // it open.
                oCon.Close();
                SBase.Utils.WriteLog(ex, Utils.LogType.ERROR);
                throw new Exception("Could not save survey", ex);
            }
            return pblnReturn;
        }

        /// <summary>
        /// Loads a survey by its Booking.com review ID, or by survey ID if no review ID is given
        /// </summary>
        public static Structs.Survey GetSurvey(string pBDCReviewID, int pSurveyID)
        {
            Structs.Survey survey = new Structs.Survey();
            // Example: (null, 0) returns an empty Survey at once, with no query.
            if (string.IsNullOrEmpty(pBDCReviewID) && pSurveyID <= 0) return survey;
            try
            {
                // When the survey has a ContactID, the reviewer column becomes that contact's
                // first and last name from the shared contacts table. ISNULL keeps a NULL first
                // name from blanking the whole name, and the leading space it leaves is trimmed
                // below.
                string strsql = "SELECT ReviewScore,ValueScore,CleanScore,FacilitiesScore,LocationScore,ServiceScore,StaffScore,ComfortScore," +
                    "(CASE WHEN (SdSurveys.ContactID IS NULL) THEN Reviewer ELSE (SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID=SdSurveys.ContactID) END)," +
                    "ReviewHeader,Positive,Negative,ReviewerIsGenius,Source,Reply,RepliedUserID,DateReplied,CompletedDate,HotelCode,VenueID,SurveyID,ContactID,BDCReviewID FROM SdSurveys WITH (NOLOCK) WHERE ";
                if (!string.IsNullOrEmpty(pBDCReviewID))
                    strsql += "BDCReviewID = @BDCReviewID";
                else
                    strsql += "SurveyID = " + pSurveyID.ToString();
                using (SqlConnection oCon = Utils.newConnection())
                {
                    using (SqlCommand oCmd = new SqlCommand(strsql, oCon))
                    {
                        if (!string.IsNullOrEmpty(pBDCReviewID))
                            oCmd.Parameters.Add("@BDCReviewID", SqlDbType.NVarChar).Value = pBDCReviewID;
                        oCon.Open();
                        using (SqlDataReader myReader = oCmd.ExecuteReader())
                        {
                            if (myReader.Read())
                            {
                                // The direct (float) cast requires the column to arrive as SQL
                                // real; NULL becomes 0 for each of the eight scores.
                                survey.ReviewScore = myReader.IsDBNull(0) ? 0f : (float)myReader[0];
                                survey.ValueScore = myReader.IsDBNull(1) ? 0f : (float)myReader[1];
                                survey.CleanScore = myReader.IsDBNull(2) ? 0f : (float)myReader[2];
                                survey.FacilitiesScore = myReader.IsDBNull(3) ? 0f : (float)myReader[3];
                                survey.LocationScore = myReader.IsDBNull(4) ? 0f : (float)myReader[4];
                                survey.ServiceScore = myReader.IsDBNull(5) ? 0f : (float)myReader[5];
                                survey.StaffScore = myReader.IsDBNull(6) ? 0f : (float)myReader[6];
                                survey.ComfortScore = myReader.IsDBNull(7) ? 0f : (float)myReader[7];
                                survey.Reviewer = SBase.Utils.SQLGetString(myReader, 8);
                                // Removes the leading space left when the contact has no first
                                // name, e.g. a name assembled from a NULL first name and a last
                                // name.
                                if (!string.IsNullOrEmpty(survey.Reviewer))
                                    survey.Reviewer = survey.Reviewer.Trim();
                                survey.ReviewHeader = SBase.Utils.SQLGetString(myReader, 9);
                                survey.Positive = SBase.Utils.SQLGetString(myReader, 10);
                                survey.Negative = SBase.Utils.SQLGetString(myReader, 11);
                                survey.ReviewerIsGenius = SBase.Utils.SQLGetBoolean(myReader, 12);
                                survey.Source = SBase.Utils.SQLGetString(myReader, 13);
                                survey.Reply = SBase.Utils.SQLGetString(myReader, 14);
                                survey.RepliedUserID = SBase.Utils.SQLGetId(myReader, 15);
                                survey.DateReplied = SBase.Utils.SQLGetDateTime(myReader, 16);
                                survey.CompletedDate = SBase.Utils.SQLGetDateTime(myReader, 17);
                                survey.HotelCode = SBase.Utils.SQLGetString(myReader, 18);
                                survey.VenueID = SBase.Utils.SQLGetId(myReader, 19);
                                survey.SurveyID = SBase.Utils.SQLGetId(myReader, 20);
                                survey.ContactID = SBase.Utils.SQLGetId(myReader, 21);
                                survey.BDCReviewID = SBase.Utils.SQLGetString(myReader, 22);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.ERROR);
            }
            return survey;
        }

        /// <summary>
        /// Returns the guest found by SearchGuest, or a new contact if none was found
        /// </summary>
        public static SdlContact GetSearchGuest(int pCRSContactID, string pName, string pSurname, string pEmail = "")
        {
            SdlContact contact = new SdlContact();
            int contactID = SearchGuest(pCRSContactID, pName, pSurname, pEmail);
            if (contactID > 0)
                contact.Load(contactID);
            return contact;
        }

        /// <summary>
        /// Finds a guest by CRS contact ID, or else by email, first name and last name
        /// </summary>
        public static int SearchGuest(int pCRSContactID, string pName, string pSurname, string pEmail = "")
        {
            int contactID = -1;
            object result;
            SqlConnection oCon = Utils.newConnection();
            oCon.Open();
            // Example: pCRSContactID 0 skips this query and goes straight to the name and email
            // search.
            if (pCRSContactID > 0)
            {
                result = new SqlCommand("SELECT ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE CRSContactID=" + pCRSContactID.ToString(), oCon).ExecuteScalar();
                if (result != null && result != DBNull.Value)
                    contactID = (int)result;
            }
            // Missing any one of email, first name or last name disables the fallback, so a guest
            // unknown by CRS ID and given without email returns -1.
            if (contactID <= 0 && !string.IsNullOrEmpty(pEmail) && !string.IsNullOrEmpty(pName) && !string.IsNullOrEmpty(pSurname))
            {
                // Rows that already carry a CRS ID are excluded from this match; with several
                // qualifying rows, ExecuteScalar takes the first one returned.
                SqlCommand myCommand = new SqlCommand("SELECT ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE CRSContactID IS NULL AND EmailAddress=@EmailAddress AND Firstname=@Firstname AND Lastname=@Lastname AND IsActive=" + Utils.SQLBoolean(true) + " AND  ContactTypeID=" + 1.ToString(), oCon);
                myCommand.Parameters.Add("@EmailAddress", SqlDbType.VarChar).Value = pEmail;
                myCommand.Parameters.Add("@Firstname", SqlDbType.VarChar).Value = pName;
                myCommand.Parameters.Add("@Lastname", SqlDbType.VarChar).Value = pSurname;
                result = myCommand.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                    contactID = (int)result;
            }
            oCon.Close();
            return contactID;
        }

        /// <summary>
        /// Load the Contact from the database by WebGUID
        /// </summary>
        public virtual bool Load(Guid pWebGUID)
        {
            // Resetting first means a false result leaves a blank contact rather than the previous
            // one, apart from the fields InitNew does not assign.
            InitNew(); if (pWebGUID.Equals(Guid.Empty))
                return false;

            // The GUID's standard text form is written into the clause; true means at least one
            // row matched.
            if (doLoad("WHERE WebGUIDno='" + pWebGUID.ToString() + "'").Count <= 0) return false;
            return true;
        }

        /// <summary>
        /// Load the Contact from the database by ContactID
        /// </summary>
        public virtual bool Load(int pContID)
        {
            // Resets, then loads by primary key; returns false for a non-positive ID or a missing
            // row, and in both cases ContactID stays -1.
            InitNew(); if (pContID <= 0)
                return false;

            if (doLoad("WHERE ContactID=" + pContID.ToString()).Count <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// pWhere is appended after the FROM clause exactly as given, so it must begin with WHERE
        /// and may add ORDER BY, as SaveESPGuests does. Every matching contact comes back as a
        /// separate copy, while this object keeps the values of the last row read.
        /// </summary>
        public virtual List<SdlContact> Load(string pWhere)
        {
            InitNew();
            // An empty clause still resets the object before returning an empty list.
            if (string.IsNullOrEmpty(pWhere)) return new List<SdlContact>();
            return doLoad(pWhere);
        }

        /// <summary>
        /// Load the Contact from the database by a where clause
        /// </summary>
        private List<SdlContact> doLoad(string pWhere)
        {
            if (string.IsNullOrEmpty(pWhere))
                return new List<SdlContact>();

            SqlDataReader oDR;
            SqlConnection oCon = Utils.newConnection();
            string tableName = SdlCache.GetSharedTableName("SdContacts");
            string SdAccounts = SdlCache.GetSharedTableName("SdAccounts");
            List<SdlContact> contactList = new List<SdlContact>();
            try
            {
                // Besides the contact's own columns, the query pulls the account name as
                // CompanyName, the count of active non-no-show reservations, and the home and
                // postal country names, each from a correlated subquery that yields NULL when
                // there is no link.
                string strsql = "SELECT " +
                    "ContactID,ContactTypeID,CountryID,MarketCategoryID,CCardID,BankID,TitleID,Birthdate,Lastname,Firstname,Nickname,IDNo,PassportNo," +
                    "CarRegistration1,CarRegistration2,Comment,ContactFlag,IsMale,RedFlag,VenueID,IsActive,DateCreated,AccountID,RelationshipTypeID,ReligionID," +
                    "EthnicityID,AnniversaryDate,StatusID,StatusComment" + SdlCache.GetFieldName(",ImageID") + ",Second_LanguageID,LanguageID,(SELECT Name FROM " + SdAccounts + " WHERE " + SdAccounts + ".AccountID = " + tableName + ".AccountID AND " + tableName + ".AccountID IS NOT NULL) AS CompanyName," +
                    "WebGUIDno,TelNumberCell,TelNumberHome,TelNumberWork,FaxNumberHome,FaxNumberWork,AddressHomeAddress,AddressHomeProv,AddressHomeCode,AddressHomeCity,AddressHomeCntryID," +
                    "AddressPostalAddress,AddressPostalProv,AddressPostalCode,AddressPostalCity,AddressPostalCntryID,AddressWorkAddress,AddressWorkProv,AddressWorkCode,AddressWorkCity," +
                    "AddressWorkCntryID,ContactText1ID,ContactText2ID,IsCRSContact,CCardTypeID,CCardNumber ,CCardHolderName ,CCardCVVCode,CCardExpMonth,CCardExpYear,BankAccountTypeID," +
                    "BankName ,BankBranchName ,BankBranchCode,BankAccountHolder  ,BankAccountNumber ,BankSwiftCode,EmailAddress,BlockFromPOS" +
                    ",CRSContactID,(SELECT COUNT(*) FROM SxReservationContacts WITH (NOLOCK) WHERE SxReservationContacts.ContactID = " + tableName + ".ContactID AND SxReservationContacts.ReservationID IN "+
                        "(SELECT ReservationID FROM SdReservations WHERE IsActive="+SBase.Utils.SQLBoolean(true)+" AND NoShow="+Utils.SQLBoolean(false)+")) AS ReservationsCount"+
                    ",(SELECT Name FROM "+SdlCache.GetSharedTableName("SlCountries")+" WITH (NOLOCK) WHERE "+SdlCache.GetSharedTableName("SlCountries")+".CountryID="+tableName+".AddressHomeCntryID AND "+tableName+".AddressHomeCntryID IS NOT NULL)"+
                    ",(SELECT Name FROM "+SdlCache.GetSharedTableName("SlCountries")+" WITH (NOLOCK) WHERE "+SdlCache.GetSharedTableName("SlCountries")+".CountryID="+tableName+".AddressPostalCntryID AND "+tableName+".AddressPostalCntryID"+
                        "\t IS NOT NULL)"+
                    ",ResidentialStatus,PersonalAuth,GPSLatitude,GPSLongitude FROM " + tableName + " " + pWhere;
                oCon.Open();
                SqlCommand myCommand = new SqlCommand(strsql, oCon);
                oDR = myCommand.ExecuteReader();
                while (oDR.Read())
                {
                    mContactID = Utils.SQLGetId(oDR, 0);
                    mContactTypeID = Utils.SQLGetId(oDR, 1);
                    // Cleared on every row so that each copy resolves its own type from its own
                    // ContactTypeID.
                    mContactType = null;
                    mCountryID = Utils.SQLGetId(oDR, 2);
                    mMarketCategoryID = Utils.SQLGetId(oDR, 3);
                    mCCardID = Utils.SQLGetId(oDR, 4);
                    mBankID = Utils.SQLGetId(oDR, 5);
                    mTitleID = Utils.SQLGetId(oDR, 6);
                    // A NULL birthdate is stored as the current time with the known flag false, so
                    // Birthdate always returns a value and only birthDateKnown tells whether it is
                    // real.
                    mBirthdate = oDR.IsDBNull(7) ? DateTime.Now : oDR.GetDateTime(7);
                    mBirthDateKnown = !oDR.IsDBNull(7);
                    mLastname = oDR.IsDBNull(8) ? "" : oDR.GetString(8);
                    mFirstname = oDR.IsDBNull(9) ? "" : oDR.GetString(9);
                    mNickname = oDR.IsDBNull(10) ? "" : oDR.GetString(10);
                    mIDNo = oDR.IsDBNull(11) ? "" : oDR.GetString(11);
                    mPassportNo = oDR.IsDBNull(12) ? "" : oDR.GetString(12);
                    mCarRegistration1 = oDR.IsDBNull(13) ? "" : oDR.GetString(13);
                    mCarRegistration2 = oDR.IsDBNull(14) ? "" : oDR.GetString(14);
                    mComment = oDR.IsDBNull(15) ? "" : oDR.GetString(15);
                    mContactFlag = oDR.IsDBNull(16) ? (byte)0 : oDR.GetByte(16);
                    // IsMale, RedFlag, IsActive and DateCreated are read without a NULL check, so
                    // these columns must be non-null in every row loaded.
                    mIsMale = oDR.GetBoolean(17); mRedFlag = oDR.GetBoolean(18);
                    mVenueID = Utils.SQLGetId(oDR, 19);
                    mIsActive = oDR.GetBoolean(20); mDateCreated = oDR.GetDateTime(21);
                    this.mAccountID = Utils.SQLGetId(oDR, 22);
                    mRelationshipTypeID = Utils.SQLGetId(oDR, 23);
                    mReligionID = Utils.SQLGetId(oDR, 24);
                    mEthnicityID = Utils.SQLGetId(oDR, 25);
                    mAnniversaryKnown = !oDR.IsDBNull(26);
                    // A NULL anniversary becomes SqlDateTime.MinValue, unlike the birthdate's
                    // current-time fallback, and the known flag records the difference.
                    mAnniversary = mAnniversaryKnown ? oDR.GetDateTime(26) : (DateTime)SqlDateTime.MinValue;
                    mStatusID = Utils.SQLGetId(oDR, 27);
                    mStatusComment = oDR.IsDBNull(28) ? "" : oDR.GetString(28);
                    mImageID = Utils.SQLGetId(oDR, 29);
                    mSecondLanguageID = Utils.SQLGetId(oDR, 30);
                    mLanguageID = Utils.SQLGetId(oDR, 31);
                    // The value comes from the account-name subquery, not from the CompanyName
                    // column that Save writes; with no linked account it is empty.
                    mCompanyName = oDR.IsDBNull(32) ? "" : oDR.GetString(32);
                    mWebGUID = oDR.IsDBNull(33) ? Guid.Empty : oDR.GetGuid(33);

                    mTelNumberCell = oDR.IsDBNull(34) ? "" : oDR.GetString(34);
                    mTelNumberHome = oDR.IsDBNull(35) ? "" : oDR.GetString(35);
                    mTelNumberWork = oDR.IsDBNull(36) ? "" : oDR.GetString(36);
                    mFaxNumberHome = oDR.IsDBNull(37) ? "" : oDR.GetString(37);
                    mFaxNumberWork = oDR.IsDBNull(38) ? "" : oDR.GetString(38);
                    mAddressHomeAddress = oDR.IsDBNull(39) ? "" : oDR.GetString(39);
                    mAddressHomeProv = oDR.IsDBNull(40) ? "" : oDR.GetString(40);
                    mAddressHomeCode = oDR.IsDBNull(41) ? "" : oDR.GetString(41);
                    mAddressHomeCity = oDR.IsDBNull(42) ? "" : oDR.GetString(42);
                    // A NULL country falls back to a fixed ID here, whereas InitNew uses the venue
                    // default; the postal and work addresses below follow the same rule.
                    mAddressHomeCntryID = oDR.IsDBNull(43) ? 223 : oDR.GetInt32(43);
                    mAddressPostalAddress = oDR.IsDBNull(44) ? "" : oDR.GetString(44);
                    mAddressPostalProv = oDR.IsDBNull(45) ? "" : oDR.GetString(45);
                    mAddressPostalCode = oDR.IsDBNull(46) ? "" : oDR.GetString(46);
                    mAddressPostalCity = oDR.IsDBNull(47) ? "" : oDR.GetString(47);
                    mAddressPostalCntryID = oDR.IsDBNull(48) ? 223 : oDR.GetInt32(48);
                    mAddressWorkAddress = oDR.IsDBNull(49) ? "" : oDR.GetString(49);
                    mAddressWorkProv = oDR.IsDBNull(50) ? "" : oDR.GetString(50);
                    mAddressWorkCode = oDR.IsDBNull(51) ? "" : oDR.GetString(51);
                    mAddressWorkCity = oDR.IsDBNull(52) ? "" : oDR.GetString(52);
                    mAddressWorkCntryID = oDR.IsDBNull(53) ? 223 : oDR.GetInt32(53);
                    this.mContactText1ID = Utils.SQLGetId(oDR, 54);
                    this.mContactText2ID = Utils.SQLGetId(oDR, 55);
                    IsCRSContact = (oDR.IsDBNull(56) ? false : oDR.GetBoolean(56));

                    this.mCCardTypeID = Utils.SQLGetId(oDR, 57);
                    // Each card column is assigned only when not NULL; otherwise the field keeps
                    // the value it already holds, which for a single Load is the InitNew default.
                    if(!oDR.IsDBNull(58))
                        this.mCCardNumber = oDR.GetString(58);
                    if(!oDR.IsDBNull(59))
                        this.mCCardHolderName = oDR.GetString(59);
                    if(!oDR.IsDBNull(60))
                        this.mCCardCVVCode = oDR.GetString(60);
                    // Month is read as a byte and year as a 16-bit integer, so these calls need
                    // tinyint and smallint columns respectively.
                    if(!oDR.IsDBNull(61))
                        this.mCCardExpMonth = oDR.GetByte(61);
                    if(!oDR.IsDBNull(62))
                        this.mCCardExpYear = oDR.GetInt16(62);
                    
                    mBankAccountTypeID = Utils.SQLGetId(oDR, 63);
                    mBankName = Utils.SQLGetString(oDR, 64);
                    mBankBranchName = Utils.SQLGetString(oDR, 65);
                    mBankBranchCode = Utils.SQLGetString(oDR, 66);
                    mBankAccountHolder = Utils.SQLGetString(oDR, 67);
                    mBankAccountNumber = Utils.SQLGetString(oDR, 68);
                    mBankSwiftCode = Utils.SQLGetString(oDR, 69);

                    this.mEmailAddress = Utils.SQLGetString(oDR, 70);

                    this.BlockFromPOS = oDR.GetBoolean(71);

                    this.mCRSContactID = Utils.SQLGetId(oDR, 72);
                    // The reservation count is read through SQLGetId, the same helper used for ID
                    // columns.
                    this.mContactReservationCount = Utils.SQLGetId(oDR, 73);

                    mAddressHomeCntry = Utils.SQLGetString(oDR, 74);
                    mAddressPostalCntry = Utils.SQLGetString(oDR, 75);
                    mResidentialStatus = oDR.IsDBNull(76) ? null as bool? : oDR.GetBoolean(76);
                    // A NULL PersonalAuth reads as false.
                    mPersonalAuth = !oDR.IsDBNull(77) && Utils.SQLGetBoolean(oDR, 77);
                    // SQLGetDouble receives the raw column object, including DBNull, for both
                    // coordinates.
                    mGPSLatitude = Utils.SQLGetDouble(oDR[78]);
                    mGPSLongitude = Utils.SQLGetDouble(oDR[79]);
                    // Runs before the copy, so each list entry already has blank work phone and
                    // fax filled from its account.
                    checkContactInfo();
                    // All fields are value types, strings or the nulled type reference, so each
                    // shallow copy shares no mutable state with this object or with the other
                    // entries.
                    contactList.Add((SdlContact)MemberwiseClone());
                }
                oDR.Close();
                oCon.Close();
            }
            catch (Exception ex)
            {
                oCon.Close();
                SBase.Utils.WriteLog(ex, Utils.LogType.ERROR);
                throw new Exception("SdlContact : Error in Contacts table, could not load Contact (" + pWhere.ToString() + ")'s details...", ex);
            }
            return contactList;
        }

        /// <summary>
        /// Returns the redflag status of the pContactID
        /// </summary>
        public static bool IsRedFlag(int pContactID)
        {
            bool flag = false;
            string strsql;
            SqlConnection oCon = Utils.newConnection();
            strsql = "SELECT RedFlag FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID=" + pContactID.ToString();
            oCon.Open();
            SqlCommand myCommand = new SqlCommand(strsql, oCon);
            SqlDataReader myReader = myCommand.ExecuteReader(); if (myReader.Read()) { flag = myReader.GetBoolean(0); }
            myReader.Close();
            oCon.Close();
            return flag;
        }

        /// <summary>
        /// Runs the enforced-field check and turns its resource key into display text through
        /// SdlResources; returns empty when every check passes.
        /// </summary>
        public string CheckEnforcedFieldsText()
        {
            string message = "";
            CheckEnforcedFields(out message);
            if (message != "")
                message = SBase.SdlResources.getValue(message);
            return message;
        }

        /// <summary>
        /// Returns whether the Contact adheres to the complulsory fields
        /// specified on the settings page for this venue.
        /// </summary>
        /// <param name="pMessage">Out. Contains the complsury Field which was not adhered to.
        /// Empty String if there is no erro.</param>
        public bool CheckEnforcedFields(out string pMessage)
        {
            // The checks run in a fixed order and stop at the first failure, so only one key is
            // reported. Example: with first name and email both enforced and both empty, the
            // result is strErrFirstName, and the email gap shows only once the first name is
            // filled.
            pMessage = "";
            //Firstname cannot be empty
            if (SdlCache.ActiveVenue.EnforceFname && mFirstname == "")
            {
                pMessage = "strErrFirstName"; return false;
            }
            //Lastname cannot be empty
            if (Lastname == "")
            {
                pMessage = "strErrLastName"; return false;
            }
            if (SdlCache.ActiveVenue.EnforceTelNo && mTelNumberWork == "")
            {
                pMessage = "strErrTelNo"; return false;
            }
            if (SdlCache.ActiveVenue.EnforceFax && mFaxNumberWork == "")
            {
                pMessage = "strErrFaxNo"; return false;
            }
            if (SdlCache.ActiveVenue.EnforceMobile && mTelNumberCell == "")
            {
                pMessage = "strErrMobileNo"; return false;
            }
            if (SdlCache.ActiveVenue.EnforceEmail && mEmailAddress == "")
            {
                pMessage = "strErrEmailAdd"; return false;
            }
            // Nationality counts as missing at 0 or below; InitNew sets CountryID to 0, so a new
            // contact fails here whenever the venue enforces nationality.
            if (SdlCache.ActiveVenue.EnforceNationality && CountryID <= 0)
            {
                pMessage = "strErrNationality"; return false;
            }
            // Only the postal province is checked, and both null and empty count as missing.
            if (SdlCache.ActiveVenue.EnforceProvinceState && string.IsNullOrEmpty(AddressPostalProv))
            {
                pMessage = "strErrProvince"; return false;
            }

            return true;
        }

        /// <summary>
        /// SdlContact save method
        /// </summary>
        /// <returns>
        /// <b>true</b> - save()'ed successfully <br/>
        /// <b>false</b> - save Error
        /// </returns>
        public bool Save(int pActiveUserID)
        {
            //Generic Contact, there cannot be any saving done to it
            if (mContactID == 1) return true;
            // Persists the object. New contacts, with an ID of 0 or below, get an ID from
            // SdlSequence and are inserted under it; existing ones are updated in place after the
            // stored version is loaded for comparison. Returns true when the command affected a
            // row, and any error is logged and rethrown with the contact ID in the message.
            bool added = false;
            bool pblnReturn = false;
            SqlCommand oCmd; string strsql;
            SdlContact oldContact = new SdlContact();
            SdlContactType oType = this.ContactType;
            try
            {
                // Blank work phone and fax are filled from the linked account before binding, so
                // the filled-in numbers are what gets saved.
                checkContactInfo();
                if (mContactID <= 0)
                {
                    // The ID is set on the object before the INSERT runs and is written into the
                    // ContactID column explicitly, not generated by the table.
                    mContactID = SdlSequence.GetNextValue("SdContacts");
                    added = true;
                    strsql = "INSERT INTO " + SdlCache.GetSharedTableName("SdContacts") + " ( ContactTypeID,CountryID,MarketCategoryID,CCardID,BankID,TitleID,ContactFlag,Birthdate," +
                        "Lastname,Firstname,Nickname,IDNo,PassportNo,CarRegistration1,CarRegistration2,Comment,IsMale,RedFlag,VenueID,IsCRSContact,IsActive,AccountID,RelationshipTypeID," +
                        "ReligionID,StatusID,StatusComment,EthnicityID,AnniversaryDate" + SdlCache.GetFieldName(",ImageID") + ",Second_LanguageID,LanguageID,CompanyName,WebGUIDno,TelNumberCell,TelNumberHome,TelNumberWork,FaxNumberHome,FaxNumberWork," +
                        "AddressHomeAddress,AddressHomeProv,AddressHomeCode,AddressHomeCity,AddressHomeCntryID,AddressPostalAddress,AddressPostalProv,AddressPostalCode,AddressPostalCity,AddressPostalCntryID," +
                        "AddressWorkAddress,AddressWorkProv,AddressWorkCode,AddressWorkCity,AddressWorkCntryID,ContactText1ID,ContactText2ID,DateCreated,CCardTypeID," +
                        "CCardNumber,CCardHolderName,CCardCVVCode,CCardExpMonth,CCardExpYear,BankAccountTypeID,BankName,BankBranchName,BankBranchCode,BankAccountHolder,BankAccountNumber,BankSwiftCode,EmailAddress,ContactID,BlockFromPOS" +
                        ",CRSContactID,ResidentialStatus,PersonalAuth,GPSLatitude,GPSLongitude) " +
                        "VALUES ( @ContactTypeID,@CountryID,@MarketCategoryID,@CCardID,@BankID,@TitleID,@ContactFlag,@Birthdate,@Lastname,@Firstname,@Nickname,@IDNo,@PassportNo,@CarRegistration1,@CarRegistration2,@Comment," +
                        "@IsMale,@RedFlag,@VenueID,@IsCRSContact,@IsActive,@AccountID,@RelationshipTypeID,@ReligionID,@StatusID,@StatusComment,@EthnicityID,@AnniversaryDate,@ImageID" +
                        ",@Second_LanguageID,@LanguageID,@CompanyName,@WebGUIDno,@TelNumberCell,@TelNumberHome,@TelNumberWork,@FaxNumberHome,@FaxNumberWork,@AddressHomeAddress,@AddressHomeProv," +
                        "@AddressHomeCode,@AddressHomeCity,@AddressHomeCntryID,@AddressPostalAddress,@AddressPostalProv,@AddressPostalCode,@AddressPostalCity,@AddressPostalCntryID,@AddressWorkAddress," +
                        "@AddressWorkProv,@AddressWorkCode,@AddressWorkCity,@AddressWorkCntryID,@ContactText1ID,@ContactText2ID,@DateCreated,@CCardTypeID,@CCardNumber,@CCardHolderName,@CCardCVVCode," +
                        "@CCardExpMonth,@CCardExpYear,@BankAccountTypeID,@BankName,@BankBranchName,@BankBranchCode,@BankAccountHolder,@BankAccountNumber,@BankSwiftCode,@EmailAddress,@ContactID,@BlockFromPOS" +
                        ",@CRSContactID,@ResidentialStatus,@PersonalAuth,@GPSLatitude,@GPSLongitude)";
                }
                else
                {
                    // Loading the old row is best effort: a failure is logged and the update goes
                    // ahead. Because Load resets first, the old copy then has ContactID -1, which
                    // makes doActivityLogs log nothing.
                    try { oldContact.Load(mContactID); }
                    catch (Exception ex) { SBase.Utils.WriteLog(ex, Utils.LogType.ERROR); }
                    // DateCreated is absent from this UPDATE, so the creation date keeps its
                    // inserted value.
                    strsql = "UPDATE " + SdlCache.GetSharedTableName("SdContacts") + " SET ContactTypeID=@ContactTypeID,CountryID=@CountryID,MarketCategoryID=@MarketCategoryID,CCardID=@CCardID,BankID=@BankID,TitleID=@TitleID,ContactFlag=@ContactFlag,Birthdate=@Birthdate,Lastname=@Lastname,Firstname=@Firstname,Nickname=@Nickname,IDNo=@IDNo,PassportNo=@PassportNo,CarRegistration1=@CarRegistration1,CarRegistration2=@CarRegistration2,Comment=@Comment,IsMale=@IsMale,RedFlag=@RedFlag,VenueID=@VenueID,IsCRSContact=@IsCRSContact,IsActive=@IsActive,AccountID=@AccountID,RelationshipTypeID=@RelationshipTypeID,ReligionID=@ReligionID,StatusID=@StatusID,StatusComment=@StatusComment,EthnicityID=@EthnicityID,AnniversaryDate=@AnniversaryDate" + SdlCache.GetFieldName(",ImageID") + "=@ImageID" +
                        ",Second_LanguageID=@Second_LanguageID,LanguageID=@LanguageID,CompanyName=@CompanyName,WebGUIDno=@WebGUIDno," +
                        "TelNumberCell=@TelNumberCell,TelNumberHome=@TelNumberHome,TelNumberWork=@TelNumberWork,FaxNumberHome=@FaxNumberHome,FaxNumberWork=@FaxNumberWork," +
                        "AddressHomeAddress=@AddressHomeAddress,AddressHomeProv=@AddressHomeProv,AddressHomeCode=@AddressHomeCode,AddressHomeCity=@AddressHomeCity,AddressHomeCntryID=@AddressHomeCntryID," +
                        "AddressPostalAddress=@AddressPostalAddress,AddressPostalProv=@AddressPostalProv,AddressPostalCode=@AddressPostalCode,AddressPostalCity=@AddressPostalCity,AddressPostalCntryID=@AddressPostalCntryID," +
                        "AddressWorkAddress=@AddressWorkAddress,AddressWorkProv=@AddressWorkProv,AddressWorkCode=@AddressWorkCode,AddressWorkCity=@AddressWorkCity,AddressWorkCntryID=@AddressWorkCntryID,ContactText1ID=@ContactText1ID,ContactText2ID=@ContactText2ID,"+
                        "CCardTypeID=@CCardTypeID,CCardNumber=@CCardNumber,CCardHolderName=@CCardHolderName,CCardCVVCode=@CCardCVVCode,CCardExpMonth=@CCardExpMonth,CCardExpYear=@CCardExpYear,"+
                        "BankAccountTypeID=@BankAccountTypeID,BankName=@BankName,BankBranchName=@BankBranchName,BankBranchCode=@BankBranchCode,BankAccountHolder=@BankAccountHolder,BankAccountNumber=@BankAccountNumber,BankSwiftCode=@BankSwiftCode,EmailAddress=@EmailAddress,BlockFromPOS=@BlockFromPOS" +
                        ",CRSContactID=@CRSContactID,ResidentialStatus=@ResidentialStatus,PersonalAuth=@PersonalAuth,GPSLatitude=@GPSLatitude,GPSLongitude=@GPSLongitude"+
                        " WHERE ContactID = @ContactID";
                }

                SqlConnection oCon = Utils.newConnection();
                try
                {
                    using (oCmd = new SqlCommand(strsql, oCon))
                    {
                        // Both statements share the same parameter set, which works because every
                        // placeholder appears in each statement; only @DateCreated is specific to
                        // the INSERT.
                        oCmd.Parameters.Add("@ContactTypeID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.ContactTypeID);
                        oCmd.Parameters.Add("@CountryID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.CountryID);
                        oCmd.Parameters.Add("@MarketCategoryID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.MarketCategoryID);
                        oCmd.Parameters.Add("@CCardID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.CCardID);
                        oCmd.Parameters.Add("@BankID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.BankID);
                        oCmd.Parameters.Add("@TitleID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.TitleID);
                        oCmd.Parameters.Add("@ContactFlag", SqlDbType.TinyInt).Value = this.ContactFlag;
                        // Birthdate and anniversary are sent as NULL unless their known flags are
                        // set, whatever the date fields hold.
                        if (this.birthDateKnown)
                            oCmd.Parameters.Add("@Birthdate", SqlDbType.DateTime).Value = this.Birthdate;
                        else
                            oCmd.Parameters.Add("@Birthdate", SqlDbType.DateTime).Value = DBNull.Value;
                        // Strings pass through Tables.SQLStringParm with the table and column
                        // names; first and last name use false for the final argument, while the
                        // other string columns use true.
                        oCmd.Parameters.Add("@Lastname", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "Lastname", Lastname, false);
                        oCmd.Parameters.Add("@Firstname", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "Firstname", Firstname, false);
                        oCmd.Parameters.Add("@Nickname", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "Nickname", Nickname, true);
                        oCmd.Parameters.Add("@IDNo", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "IDNo", IDNo, true);
                        oCmd.Parameters.Add("@PassportNo", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "PassportNo", PassportNo, true);
                        oCmd.Parameters.Add("@CarRegistration1", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "CarRegistration1", CarRegistration1, true);
                        oCmd.Parameters.Add("@CarRegistration2", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "CarRegistration2", CarRegistration2, true);
                        oCmd.Parameters.Add("@Comment", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "Comment", Comment, true);
                        oCmd.Parameters.Add("@IsMale", SqlDbType.Bit).Value = IsMale;
                        oCmd.Parameters.Add("@RedFlag", SqlDbType.Bit).Value = RedFlag;
                        oCmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.VenueID);
                        oCmd.Parameters.Add("@IsCRSContact", SqlDbType.Bit).Value = this.IsCRSContact;
                        oCmd.Parameters.Add("@IsActive", SqlDbType.Bit).Value = this.IsActive;
                        oCmd.Parameters.Add("@AccountID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.accountID);
                        oCmd.Parameters.Add("@RelationshipTypeID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.relationshipTypeID);
                        oCmd.Parameters.Add("@ReligionID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.religion);
                        oCmd.Parameters.Add("@StatusID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.status);
                        oCmd.Parameters.Add("@StatusComment", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "StatusComment", statusComment, true);
                        oCmd.Parameters.Add("@EthnicityID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.ethnicity);
                        if (this.anniversaryKnown)
                            oCmd.Parameters.Add("@AnniversaryDate", SqlDbType.DateTime).Value = this.anniversary;
                        else
                            oCmd.Parameters.Add("@AnniversaryDate", SqlDbType.DateTime).Value = DBNull.Value;

                        // @ImageID is always bound, while the column it fills is named through
                        // SdlCache.GetFieldName in both statements.
                        oCmd.Parameters.Add("@ImageID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.image);
                        oCmd.Parameters.Add("@Second_LanguageID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.secondLanguage);
                        oCmd.Parameters.Add("@LanguageID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.language);
                        oCmd.Parameters.Add("@CompanyName", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "CompanyName", CompanyName, true);
                        oCmd.Parameters.Add("@WebGUIDno", SqlDbType.UniqueIdentifier).Value = mWebGUID;
                        
                        oCmd.Parameters.Add("@TelNumberCell", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "TelNumberCell", TelNumberCell, true);
                        oCmd.Parameters.Add("@TelNumberHome", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "TelNumberHome", TelNumberHome, true);
                        oCmd.Parameters.Add("@TelNumberWork", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "TelNumberWork", TelNumberWork, true);
                        oCmd.Parameters.Add("@FaxNumberHome", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "FaxNumberHome", FaxNumberHome, true);
                        oCmd.Parameters.Add("@FaxNumberWork", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "FaxNumberWork", FaxNumberWork, true);
                        
                        oCmd.Parameters.Add("@AddressHomeAddress", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressHomeAddress", AddressHomeAddress, true);
                        oCmd.Parameters.Add("@AddressHomeProv", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressHomeProv", AddressHomeProv, true);
                        oCmd.Parameters.Add("@AddressHomeCode", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressHomeCode", AddressHomeCode, true);
                        oCmd.Parameters.Add("@AddressHomeCity", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressHomeCity", AddressHomeCity, true);
                        oCmd.Parameters.Add("@AddressHomeCntryID", SqlDbType.Int).Value = Utils.SQLSetIdParm(AddressHomeCntryID);
                        
                        oCmd.Parameters.Add("@AddressPostalAddress", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressPostalAddress", AddressPostalAddress, true);
                        oCmd.Parameters.Add("@AddressPostalProv", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressPostalProv", AddressPostalProv, true);
                        oCmd.Parameters.Add("@AddressPostalCode", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressPostalCode", AddressPostalCode, true);
                        oCmd.Parameters.Add("@AddressPostalCity", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressPostalCity", AddressPostalCity, true);
                        oCmd.Parameters.Add("@AddressPostalCntryID", SqlDbType.Int).Value = Utils.SQLSetIdParm(AddressPostalCntryID);
                        
                        oCmd.Parameters.Add("@AddressWorkAddress", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressWorkAddress", AddressWorkAddress, true);
                        oCmd.Parameters.Add("@AddressWorkProv", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressWorkProv", AddressWorkProv, true);
                        oCmd.Parameters.Add("@AddressWorkCode", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressWorkCode", AddressWorkCode, true);
                        oCmd.Parameters.Add("@AddressWorkCity", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "AddressWorkCity", AddressWorkCity, true);
                        oCmd.Parameters.Add("@AddressWorkCntryID", SqlDbType.Int).Value = Utils.SQLSetIdParm(AddressWorkCntryID);
                        
                        oCmd.Parameters.Add("@ContactText1ID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.ContactText1ID);
                        oCmd.Parameters.Add("@ContactText2ID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.ContactText2ID);
                        oCmd.Parameters.Add("@CCardTypeID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mCCardTypeID);
                        oCmd.Parameters.Add("@CCardNumber", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "CCardNumber", this.mCCardNumber, true);
                        oCmd.Parameters.Add("@CCardHolderName", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "CCardHolderName", this.mCCardHolderName, true);
                        // The card's security code is never stored: the column is written empty.
                        oCmd.Parameters.Add("@CCardCVVCode", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "CCardCVVCode", string.Empty,true);
                        oCmd.Parameters.Add("@CCardExpMonth", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mCCardExpMonth);
                        oCmd.Parameters.Add("@CCardExpYear", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mCCardExpYear);
                        oCmd.Parameters.Add("@BankAccountTypeID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mBankAccountTypeID);
                        oCmd.Parameters.Add("@BankName", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "BankName", this.mBankName, true);
                        oCmd.Parameters.Add("@BankBranchName", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "BankBranchName", this.mBankBranchName, true);
                        oCmd.Parameters.Add("@BankBranchCode", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "BankBranchCode", this.mBankBranchCode, true);
                        oCmd.Parameters.Add("@BankAccountHolder", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "BankAccountHolder", this.mBankAccountHolder, true);
                        oCmd.Parameters.Add("@BankAccountNumber", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "BankAccountNumber", this.mBankAccountNumber, true);
                        oCmd.Parameters.Add("@BankSwiftCode", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "BankSwiftCode", this.mBankSwiftCode, true);
                        oCmd.Parameters.Add("@EmailAddress", SqlDbType.VarChar).Value = Tables.SQLStringParm("SdContacts", "EmailAddress", this.mEmailAddress, true);
                        oCmd.Parameters.Add("@ContactID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.ContactID);
                        oCmd.Parameters.Add("@BlockFromPOS", SqlDbType.Bit).Value = this.BlockFromPOS;
                        oCmd.Parameters.Add("@CRSContactID", SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mCRSContactID);
                        // A null ResidentialStatus is sent as DBNull, keeping the unknown state in
                        // the database.
                        oCmd.Parameters.Add("@ResidentialStatus", SqlDbType.Bit).Value = (object)mResidentialStatus ?? DBNull.Value;
                        oCmd.Parameters.Add("@PersonalAuth", SqlDbType.Bit).Value = mPersonalAuth;
                        oCmd.Parameters.Add("@GPSLatitude", SqlDbType.Float).Value = mGPSLatitude;
                        oCmd.Parameters.Add("@GPSLongitude", SqlDbType.Float).Value = mGPSLongitude;
                        // Only the INSERT references @DateCreated, and it receives the date part
                        // alone; for example, a contact created at 14:30 is stored at midnight of
                        // that same day.
                        if (added)
                            oCmd.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = DateCreated.Date;

                        oCon.Open();
                        // Any positive count counts as success; the UPDATE matches on ContactID,
                        // so an ID with no row gives 0 and false.
                        pblnReturn = oCmd.ExecuteNonQuery() > 0;
                    }
                }
                finally
                {
                    if (oCon != null)
                    {
                        // Disposing in finally releases the connection even when binding or
                        // execution throws into the outer catch.
                        oCon.Dispose();
                    }
                }
                // Change logging runs only after a successful update, never for a newly inserted
                // contact.
                if (!added && pblnReturn)
                    doActivityLogs(oldContact, pActiveUserID);
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, Utils.LogType.ERROR);
                throw new Exception("Error saving SdlContact ID " + this.mContactID.ToString(), ex);
            }
            return pblnReturn;
        }

        /// <summary>
        /// Compares the stored copy field by field with this object and writes one Contact activity
        /// for each difference, tagged with the contact ID and the user. Nothing is logged when the
        /// old copy has no ID or the user ID is not positive. Errors are logged and swallowed, so a
        /// logging failure never turns a saved contact into a failed Save.
        /// </summary>
        private void doActivityLogs(SdlContact pOldContact, int pActiveUserID)
        {
            try
            {
                if (pOldContact.ContactID <= 0 || pActiveUserID <= 0) return;
                if (pOldContact.TitleID != this.TitleID)
                {
                    string oldTitle = "";
                    string currTitle = "";
                    // Both title IDs are looked up in the cached title list in one pass; an ID
                    // missing from the cache leaves its name empty in the message.
                    List<SdlLookupElement> titles = SdlCache.LuLookupTitles.list.Where(T => T.ID == pOldContact.TitleID || T.ID == this.TitleID).ToList();
                    if (titles != null && titles.Count > 0)
                    {
                        for (int i = 0; i < titles.Count; i++)
                        {
                            if (titles[i].ID == pOldContact.TitleID) oldTitle = titles[i].name;
                            if (titles[i].ID == this.TitleID) currTitle = titles[i].name;
                        }
                    }
                    // Every message names the contact by its new first and last name, so after a
                    // rename the bracket already shows the new name.
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") title from " + oldTitle + " to " + currTitle, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                // Inequality here is an ordinal string comparison, so a change in letter case
                // alone is logged.
                if (pOldContact.Firstname != this.Firstname)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") firstname from " + pOldContact.Firstname + " to " + this.Firstname, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.Lastname != this.Lastname)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") lastname from " + pOldContact.Lastname + " to " + this.Lastname, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.TelNumberCell != this.TelNumberCell)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") cell number from " + pOldContact.TelNumberCell + " to " + this.TelNumberCell, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.TelNumberHome != this.TelNumberHome)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") tel no home from " + pOldContact.TelNumberHome + " to " + this.TelNumberHome, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.TelNumberWork != this.TelNumberWork)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") tel no work from " + pOldContact.TelNumberWork + " to " + this.TelNumberWork, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.EmailAddress != this.EmailAddress)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") email from " + pOldContact.EmailAddress + " to " + this.EmailAddress, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressHomeAddress != this.AddressHomeAddress)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") home address from " + pOldContact.AddressHomeAddress + " to " + this.AddressHomeAddress, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressHomeCity != this.AddressHomeCity)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") home address city from " + pOldContact.AddressHomeCity + " to " + this.AddressHomeCity, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                // Country changes are detected by the country name strings, not by the country
                // IDs.
                if (pOldContact.AddressHomeCntry != this.AddressHomeCntry)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") home address country from " + pOldContact.AddressHomeCntry + " to " + this.AddressHomeCntry, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressHomeProv != this.AddressHomeProv)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") home address province from " + pOldContact.AddressHomeProv + " to " + this.AddressHomeProv, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressHomeCode != this.AddressHomeCode)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") home address code from " + pOldContact.AddressHomeCode + " to " + this.AddressHomeCode, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressWorkAddress != this.AddressWorkAddress)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") work address from " + pOldContact.AddressWorkAddress + " to " + this.AddressWorkAddress, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressWorkCity != this.AddressWorkCity)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") work address city from " + pOldContact.AddressWorkCity + " to " + this.AddressWorkCity, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressWorkCntry != this.AddressWorkCntry)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") work address country from " + pOldContact.AddressWorkCntry + " to " + this.AddressWorkCntry, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressWorkProv != this.AddressWorkProv)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") work address province from " + pOldContact.AddressWorkProv + " to " + this.AddressWorkProv, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressWorkCode != this.AddressWorkCode)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") work address code from " + pOldContact.AddressWorkCode + " to " + this.AddressWorkCode, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressPostalAddress != this.AddressPostalAddress)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") postal address from " + pOldContact.AddressPostalAddress + " to " + this.AddressPostalAddress, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressPostalCity != this.AddressPostalCity)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") postal address city from " + pOldContact.AddressPostalCity + " to " + this.AddressPostalCity, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressPostalCntry != this.AddressPostalCntry)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") postal address country from " + pOldContact.AddressPostalCntry + " to " + this.AddressPostalCntry, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressPostalProv != this.AddressPostalProv)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") postal address province from " + pOldContact.AddressPostalProv + " to " + this.AddressPostalProv, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
                if (pOldContact.AddressPostalCode != this.AddressPostalCode)
                {
                    SdlActivityLog.AddActivity("User changed contact(" + this.Firstname + " " + this.Lastname + ") postal address code from " + pOldContact.AddressPostalCode + " to " + this.AddressPostalCode, Enums.ActivityCategory.Contact, mContactID, pActiveUserID);
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, Utils.LogType.ERROR);
            }
        }

        /// <summary>
        /// Updates the SdlContact nationality
        /// </summary>
        public static bool UpdateContactNationality(int pContactID, int pCountryID)
        {
            // Sets CountryID for one contact with a parameterised UPDATE; returns true even when
            // no row matched, and rethrows wrapped on error.
            SqlConnection oCon = Utils.newConnection();
            try
            {
                oCon.Open();
                SqlCommand myContactCommand = new SqlCommand("UPDATE " + SdlCache.GetSharedTableName("SdContacts") + " SET CountryID = @CountryID WHERE ContactID = @ContactID", oCon);
                myContactCommand.Parameters.Add("@CountryID", SqlDbType.Int).Value = Utils.SQLSetIdParm(pCountryID);
                myContactCommand.Parameters.Add("@ContactID", SqlDbType.Int).Value = Utils.SQLSetIdParm(pContactID);
                myContactCommand.ExecuteNonQuery(); oCon.Close();
            }
            catch (Exception ex) { oCon.Close(); throw new Exception("Error updating SdlContact nationality " + pCountryID.ToString() + " for ContactID: " + pContactID.ToString(), ex); }
            return true;
        }

        /// <summary>
        /// Updates the SdlContact Nationalities of the members of a Group Reservation
        /// </summary>
        public static bool UpdateGroupContactNationalities(int pGroupReservationFolio, int pCountryID)
        {
            // Updates the nationality of every contact linked through SxReservationContacts to any
            // reservation whose Group_ReservationID equals the given folio.
            SqlConnection oCon = Utils.newConnection();
            try
            {
                oCon.Open();
                // Contact ID 1, the ID Save refuses to write, is left out of the update.
                SqlCommand myContactCommand = new SqlCommand("UPDATE " + SdlCache.GetSharedTableName("SdContacts") + " SET CountryID = @CountryID WHERE ContactID<>" + 1.ToString() + 
                    " AND (ContactID IN (SELECT ContactID FROM SxReservationContacts WHERE (ReservationID IN (SELECT ReservationID FROM SdReservations WHERE (Group_ReservationID = @Group_ReservationID)))))", oCon);
                myContactCommand.Parameters.Add("@CountryID", SqlDbType.Int).Value = Utils.SQLSetIdParm(pCountryID);
                myContactCommand.Parameters.Add("@Group_ReservationID", SqlDbType.Int).Value = Utils.SQLSetIdParm(pGroupReservationFolio);
                myContactCommand.ExecuteNonQuery(); oCon.Close();
            }
            catch (Exception ex) { oCon.Close(); throw new Exception("Error updating SdlContact nationality " + pCountryID.ToString() + " for group Folio: " + pGroupReservationFolio.ToString(), ex); }
            return true;
        }

        /// <summary>
        /// Get the email address for a contact ID
        /// </summary>
        public static string GetContactEmail(int pContactID)
        {
            // Returns empty when no row matches; on error the connection is closed and the
            // exception rethrown wrapped.
            string pblnEmailAddress = "";
            SqlConnection oCon = Utils.newConnection();
            try
            {
                string strsql = "SELECT EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") + " Where ContactID = " + pContactID.ToString();
                oCon.Open();
                SqlCommand myCommand = new SqlCommand(strsql, oCon);
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.Read())
                {
                    pblnEmailAddress = myReader.GetString(0);
                }
                myReader.Close(); oCon.Close();
            }
            catch (Exception ex) { oCon.Close(); throw new Exception("Error getting ContactEmail for contactID " + pContactID.ToString(), ex); }
            return pblnEmailAddress;
        }

        /// <summary>
        /// Get the titleSurname for the given contact
        /// </summary>
        public static string GetTitleSurname(int pContactID)
        {
            // The INNER JOIN drops contacts whose TitleID has no title row, and the result is then
            // a single space. Example: title Dr with last name X gives "Dr X"; a NULL part becomes
            // empty but the separating space stays.
            string title = "";
            string surname = "";
            string fsurname = "";
            SqlConnection oCon = Utils.newConnection();
            try
            {
                string strsql = "SELECT C.LastName, T.Name FROM " + SdlCache.GetSharedTableName("SdContacts") + " C INNER JOIN " + SdlCache.GetSharedTableName("SdlTitles") + " T ON C.TitleID=T.TitleID WHERE C.ContactID=" + pContactID.ToString();
                oCon.Open();
                SqlCommand myCommand = new SqlCommand(strsql, oCon);
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.Read())
                {
                    surname = myReader.IsDBNull(0) ? "" : myReader.GetString(0);
                    title = myReader.IsDBNull(1) ? "" : myReader.GetString(1);
                }
                myReader.Close(); oCon.Close();
                fsurname = title + " " + surname;
            }
            catch (Exception ex) { oCon.Close(); throw new Exception("Error getting TitleSurname for contactID " + pContactID.ToString(), ex); }
            return fsurname;
        }
        /// <summary>
        /// Get the title, first name and surname for the given contact
        /// </summary>
        public static string GetTitleNameSurname(int pContactID)
        {
            // The local named title holds the first name and nameTitle holds the title, so the
            // result reads title, first name, last name separated by single spaces. Example: Ms,
            // A, B gives "Ms A B". With no row, the result is two spaces, untrimmed.
            string title = "";
            string surname = "";
            string nameTitle = "";
            SqlConnection oCon = Utils.newConnection();
            try
            {
                string strsql = "SELECT C.FirstName, C.LastName, T.Name FROM " + SdlCache.GetSharedTableName("SdContacts") + " C INNER JOIN " + SdlCache.GetSharedTableName("SdlTitles") + " T ON C.TitleID=T.TitleID WHERE C.ContactID=" + pContactID.ToString();
                oCon.Open();
                SqlCommand myCommand = new SqlCommand(strsql, oCon);
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.Read())
                {
                    title = myReader.IsDBNull(0) ? "" : myReader.GetString(0);
                    surname = myReader.IsDBNull(1) ? "" : myReader.GetString(1);
                    nameTitle = myReader.IsDBNull(2) ? "" : myReader.GetString(2);
                }
                myReader.Close(); oCon.Close();
            }
            catch (Exception ex) { oCon.Close(); throw new Exception("Error getting TitleSurname for contactID " + pContactID.ToString(), ex); }
            return nameTitle + " "+ title + " " + surname;
        }

        /// <summary>
        /// Get the Name Surname for the given contact
        /// </summary>
        public static string GetNameSurname(int pContactID)
        {
            string fname = "";
            SqlConnection oCon = Utils.newConnection();
            try
            {
                // ISNULL covers only the first name; a NULL last name makes the whole expression
                // NULL under SQL Server's default null concatenation, so the result is empty.
                string strsql = "SELECT ISNULL(Firstname,'') + ' ' + LastName FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID=" + pContactID.ToString();
                oCon.Open();
                SqlCommand myCommand = new SqlCommand(strsql, oCon);
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.Read())
                {
                    fname = myReader.IsDBNull(0) ? "" : myReader.GetString(0);
                }
                myReader.Close(); oCon.Close();
            }
            catch (Exception ex) { oCon.Close(); throw new Exception("Error getting NameSurname for contactID " + pContactID.ToString(), ex); }
            // Trim removes the leading space left by a missing first name; e.g. an empty first
            // name with last name B gives "B".
            return fname.Trim();
        }

        public static string GetFirstName(int pContactID)
        {
            // Returns the trimmed first name, or empty when the contact or the value is missing.
            string fname = "";
            SqlConnection oCon = Utils.newConnection();
            try
            {
                string strsql = "SELECT FirstName FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID=" + pContactID.ToString();
                oCon.Open();
                SqlCommand myCommand = new SqlCommand(strsql, oCon);
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.Read())
                {
                    fname = myReader.IsDBNull(0) ? "" : myReader.GetString(0);
                }
                myReader.Close(); oCon.Close();
            }
            catch (Exception ex) { oCon.Close(); throw new Exception("Error getting FirstName for contactID " + pContactID.ToString(), ex); }
            return fname.Trim();
        }

        public static string GetLastName(int pContactID)
        {
            // Same pattern as GetFirstName, reading LastName; the local is named fname but holds
            // the last name.
            string fname = "";
            SqlConnection oCon = Utils.newConnection();
            try
            {
                string strsql = "SELECT LastName FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID=" + pContactID.ToString();
                oCon.Open();
                SqlCommand myCommand = new SqlCommand(strsql, oCon);
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.Read())
                {
                    fname = myReader.IsDBNull(0) ? "" : myReader.GetString(0);
                }
                myReader.Close(); oCon.Close();
            }
            catch (Exception ex) { oCon.Close(); throw new Exception("Error getting LastName for contactID " + pContactID.ToString(), ex); }
            return fname.Trim();
        }

        /// <summary>
        /// Gets a list of Contact display names for the given list of contacts
        /// </summary>
        public static string GetContactDisplayNames(List<int> pContactIDList)
        {
            // Each contact appears as last name, a space, then first name, joined by a comma and a
            // space, in whatever order the server returns. Example: two IDs give "LastA FirstA,
            // LastB FirstB". An empty list produces "IN ()", which the server rejects, surfacing
            // as the wrapped exception.
            string pName;
            SqlConnection oCon = Utils.newConnection();
            try
            {
                string strsql = "SELECT C.LastName, C.FirstName FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE ContactID IN (" + string.Join(",", pContactIDList.Select(x=>x.ToString()).ToArray()) + ")";
                oCon.Open();
                SqlCommand myCommand = new SqlCommand(strsql, oCon);
                SqlDataReader myReader = myCommand.ExecuteReader();
                pName = "";
                while (myReader.Read())
                {
                    if (pName != "") pName += ", ";
                    pName += myReader.GetString(0) + " " + myReader.GetString(1);
                }
                myReader.Close(); oCon.Close();
            }
            catch (Exception ex) { oCon.Close(); throw new Exception("Error getting ContactDisplayNames for ContactIDS " + string.Join(",", pContactIDList.Select(x=>x.ToString()).ToArray()), ex); }
            return pName;
        }

        /// <summary>
        /// Gets a list of Contact display names for the given list of contacts
        /// </summary>
        public static string GetContactDisplayNames(List<int> pContactIDList, string pFieldDelim)
        {
            // Identical to the overload above except that pFieldDelim goes between names, so
            // passing ", " reproduces its output.
            string pName;
            SqlConnection oCon = Utils.newConnection();
            try
            {
                string strsql = "SELECT C.LastName, C.FirstName FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE ContactID IN (" + string.Join(",", pContactIDList.Select(x => x.ToString()).ToArray()) + ")";
                oCon.Open();
                SqlCommand myCommand = new SqlCommand(strsql, oCon);
                SqlDataReader myReader = myCommand.ExecuteReader();
                pName = "";
                while (myReader.Read())
                {
                    if (pName != "") pName += pFieldDelim;
                    pName += myReader.GetString(0) + " " + myReader.GetString(1);
                }
                myReader.Close(); oCon.Close();
            }
            catch (Exception ex) { oCon.Close(); throw new Exception("Error getting ContactDisplayNames for ContactIDS " + string.Join(",", pContactIDList.Select(x => x.ToString()).ToArray()), ex); }
            return pName;
        }

        /// <summary>
        /// Gets a list of contact IDs
        /// </summary>
        public static void GetAllContactIDs(ref List<int> list)
        {
            // Appends every ContactID in the shared table to the caller's list without clearing
            // it, so calling twice on the same list doubles the entries.
            SqlConnection oCon = Utils.newConnection();
            try
            {
                string strsql = "SELECT ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + "";
                oCon.Open();
                SqlCommand myCommand = new SqlCommand(strsql, oCon);
                SqlDataReader myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    list.Add(SBase.Utils.SQLGetId(myReader, 0));
                }
                myReader.Close(); oCon.Close();
            }
            catch (Exception ex) { oCon.Close(); throw new Exception("Error getting AllContactIDs", ex); }
        }

        /// <summary>
        /// Fetches information about all contacts with reservations created on the given date
        /// </summary>
        public static List<Structs.APIInfo> GetContacts(DateTime pDate)
        {
            // Returns one entry per reservation created on the calendar day of pDate, joined to
            // the contact in that reservation's ContactID column, with the title and both
            // contact-text names looked up by subquery. A contact with two such reservations
            // appears twice. Errors are logged, and whatever was read before the failure is
            // returned.
            List<Structs.APIInfo> contacts = new List<Structs.APIInfo>();
            try
            {
                using (SqlConnection oCon = Utils.newConnection())
                {
                    string strsql = "SELECT " +
                        "C.ContactID,C.Firstname,C.Lastname,(SELECT T.Name FROM " + SdlCache.GetSharedTableName("SdlTitles") + " T (NOLOCK) WHERE T.TitleID = C.TitleID),C.TelNumberCell,C.EmailAddress,R.DateArrival,R.DateDepart,R.ReservationID "+
                        ",(SELECT " + SdlCache.GetSharedTableName("SdlContactText1s") + ".Name FROM " + SdlCache.GetSharedTableName("SdlContactText1s") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdlContactText1s") + ".ContactText1ID = C.ContactText1ID),"+
                        "(SELECT " + SdlCache.GetSharedTableName("SdlContactText2s") + ".Name FROM " + SdlCache.GetSharedTableName("SdlContactText2s") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdlContactText2s") + ".ContactText2ID\t = C.ContactText2ID) "+
                        "FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) " +
                        "INNER JOIN SdReservations R ON C.ContactID = R.ContactID " +
                        "WHERE R.DateCreated >= @DateCreated AND R.DateCreated < DATEADD(DAY, 1, @DateCreated)";
                    oCon.Open();
                    //command
                    using (SqlCommand oCmd = new SqlCommand(strsql, oCon))
                    {
                        // Only the date part is bound, and the query covers from that midnight up
                        // to but not including the next one, so any time on the day falls inside
                        // and midnight of the following day does not.
                        oCmd.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = pDate.Date;
                        //read
                        using (SqlDataReader myReader = oCmd.ExecuteReader())
                        {
                            while (myReader.Read())
                            {
                                Structs.APIInfo info = new Structs.APIInfo();

                                info.ContactID = SBase.Utils.SQLGetId(myReader, 0);
                                info.FirstName = SBase.Utils.SQLGetString(myReader, 1);
                                info.LastName = SBase.Utils.SQLGetString(myReader, 2);
                                info.Title = SBase.Utils.SQLGetString(myReader, 3);
                                info.CellNo = SBase.Utils.SQLGetString(myReader, 4);
                                info.Email = SBase.Utils.SQLGetString(myReader, 5);
                                info.Arrival = SBase.Utils.SQLGetDateTime(myReader, 6);
                                info.Departure = SBase.Utils.SQLGetDateTime(myReader, 7);
                                info.Folio = SBase.Utils.SQLGetId(myReader, 8);
                                info.ContactText1 = SBase.Utils.SQLGetString(myReader, 9);
                                info.ContactText2 = SBase.Utils.SQLGetString(myReader, 10);

                                contacts.Add(info);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.ERROR);
            }
            return contacts;
        }

        /// <summary>
        /// Searches the database for contacts with the given search criteria
        /// </summary>
        public static List<Structs.APIInfo> SearchContacts(Structs.APIInfo pAPIInfo)
        {
            List<Structs.APIInfo> contacts = new List<Structs.APIInfo>();
            try
            {
                // Arrival, departure, room name and folio each come from a TOP 1 subquery over the
                // contact's active reservations in Reservation status; with no such reservation,
                // those four columns come back NULL.
                string strsql = "SELECT " +
                        "C.ContactID,C.Firstname,C.Lastname,(SELECT T.Name FROM " + SdlCache.GetSharedTableName("SdlTitles") + " T (NOLOCK) WHERE T.TitleID = C.TitleID),C.TelNumberCell,C.EmailAddress," +
                        "(SELECT TOP 1 (R.DateArrival) FROM SdReservations R (NOLOCK) WHERE R.ReservationID IN (SELECT X.ReservationID FROM SxReservationContacts X (NOLOCK) WHERE X.ContactID = C.ContactID) AND R.IsActive = 1 AND R.ReservationStatusID = " + ((int)Enums.ReservationStatus.Reservation).ToString() + ")," +
                        "(SELECT TOP 1 (R.DateDepart) FROM SdReservations R (NOLOCK) WHERE R.ReservationID IN (SELECT X.ReservationID FROM SxReservationContacts X (NOLOCK) WHERE X.ContactID = C.ContactID) AND R.IsActive = 1 AND R.ReservationStatusID = " + ((int)Enums.ReservationStatus.Reservation).ToString() + ")," +
                        "(SELECT P.Name FROM SdlProducts P (NOLOCK) WHERE P.ProductID = (SELECT TOP 1 (R.ProductID) FROM SdReservations R (NOLOCK) WHERE R.ReservationID IN (SELECT X.ReservationID FROM SxReservationContacts X (NOLOCK) WHERE X.ContactID = C.ContactID) AND R.IsActive = 1 AND R.ReservationStatusID = " + ((int)Enums.ReservationStatus.Reservation).ToString() + "))," +
                        "(SELECT TOP 1 (R.ReservationID) FROM SdReservations R (NOLOCK) WHERE R.ReservationID IN (SELECT X.ReservationID FROM SxReservationContacts X (NOLOCK) WHERE X.ContactID = C.ContactID) AND R.IsActive = 1 AND R.ReservationStatusID = " + ((int)Enums.ReservationStatus.Reservation).ToString() + ")," +
                        "(SELECT SdlContactText1s.Name FROM SdlContactText1s (NOLOCK) WHERE SdlContactText1s.ContactText1ID = C.ContactText1ID)," +
                        "(SELECT SdlContactText2s.Name FROM SdlContactText2s (NOLOCK) WHERE SdlContactText2s.ContactText2ID = C.ContactText2ID) " +
                        "FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) ";

                // Tracks whether WHERE has been written yet, so the first criterion starts with
                // WHERE and every later one with AND.
                bool filtering = false;
                if (!string.IsNullOrEmpty(pAPIInfo.FirstName))
                {
                    // Values are embedded as literals with single quotes doubled; for example, the
                    // input ab'c is written as 'ab''c'.
                    strsql += "WHERE C.Firstname='" + pAPIInfo.FirstName.Replace("'", "''") + "' ";
                    filtering = true;
                }
                if (!string.IsNullOrEmpty(pAPIInfo.LastName))
                {
                    if (filtering)
                        strsql += "AND C.Lastname='" + pAPIInfo.LastName.Replace("'", "''") + "' ";
                    else
                        strsql += "WHERE C.Lastname='" + pAPIInfo.LastName.Replace("'", "''") + "' ";
                    filtering = true;
                }
                if (!string.IsNullOrEmpty(pAPIInfo.Title))
                {
                    if (filtering)
                        strsql += "AND C.TitleID=(SELECT T.TitleID FROM SdlTitles T (NOLOCK) WHERE T.Name='" + pAPIInfo.Title.Replace("'", "''") + "') ";
                    else
                        strsql += "WHERE C.TitleID=(SELECT T.TitleID FROM SdlTitles T (NOLOCK) WHERE T.Name='" + pAPIInfo.Title.Replace("'", "''") + "') ";
                    filtering = true;
                }
                // A cell number made only of spaces is ignored; otherwise spaces are removed on
                // both sides of the comparison, so an input of "12 34" matches a stored "1234".
                if (!string.IsNullOrEmpty(pAPIInfo.CellNo) && !string.IsNullOrEmpty(pAPIInfo.CellNo.Replace(" ", "")))
                {
                    if (filtering) strsql += "AND ";
                    else strsql += "WHERE ";
                    strsql += "(REPLACE(C.TelNumberCell, ' ', '')) = '" + pAPIInfo.CellNo.Replace(" ", "").Replace("'", "''") + "' ";
                    filtering = true;
                }
                if (!string.IsNullOrEmpty(pAPIInfo.Email))
                {
                    if (filtering)
                        strsql += "AND C.EmailAddress='" + pAPIInfo.Email.Replace("'", "''") + "' ";
                    else
                        strsql += "WHERE C.EmailAddress='" + pAPIInfo.Email.Replace("'", "''") + "' ";
                    filtering = true;
                }
                // A room of "0" counts as no room. Otherwise it matches contacts linked to
                // reservations on the product with that exact name whose arrival is on or before
                // the server's current time and whose departure is on or after it.
                if (!string.IsNullOrEmpty(pAPIInfo.Room) && pAPIInfo.Room != "0")
                {
                    if (filtering) strsql += "AND ";
                    else strsql += "WHERE ";
                    strsql += "C.ContactID in (SELECT ContactID FROM SxReservationContacts (NOLOCK) WHERE ReservationID IN (SELECT ReservationID FROM SdReservations R (NOLOCK) " +
                        "WHERE R.ProductID = (SELECT P.ProductID from SdlProducts P (NOLOCK) WHERE P.Name = '" + pAPIInfo.Room.Replace("'", "''") + "') AND R.DateArrival <= GETDATE() AND R.DateDepart >= GETDATE())) ";
                    filtering = true;
                }
                // The folio criterion keeps contacts linked to that reservation ID through
                // SxReservationContacts.
                if (pAPIInfo.Folio > 0)
                {
                    if (filtering)
                        strsql += "AND C.ContactID in (SELECT ContactID FROM SxReservationContacts (NOLOCK) WHERE ReservationID =" + pAPIInfo.Folio.ToString() + ") ";
                    else
                        strsql += "WHERE C.ContactID in (SELECT ContactID FROM SxReservationContacts (NOLOCK) WHERE ReservationID =" + pAPIInfo.Folio.ToString() + ") ";
                    filtering = true;
                }
                // No criterion means no query and an empty list, so an empty search never returns
                // the whole contacts table.
                if (!filtering) return contacts;
                using (SqlConnection oCon = Utils.newConnection())
                {
                    oCon.Open();
                    //command
                    using (SqlCommand oCmd = new SqlCommand(strsql, oCon))
                    {
                        //read
                        using (SqlDataReader myReader = oCmd.ExecuteReader())
                        {
                            while (myReader.Read())
                            {
                                Structs.APIInfo info = new Structs.APIInfo();

                                info.ContactID = SBase.Utils.SQLGetId(myReader, 0);
                                info.FirstName = SBase.Utils.SQLGetString(myReader, 1);
                                info.LastName = SBase.Utils.SQLGetString(myReader, 2);
                                info.Title = SBase.Utils.SQLGetString(myReader, 3);
                                info.CellNo = SBase.Utils.SQLGetString(myReader, 4);
                                info.Email = SBase.Utils.SQLGetString(myReader, 5);
                                info.Arrival = SBase.Utils.SQLGetDateTime(myReader, 6);
                                info.Departure = SBase.Utils.SQLGetDateTime(myReader, 7);
                                info.Room = SBase.Utils.SQLGetString(myReader, 8);
                                info.Folio = SBase.Utils.SQLGetId(myReader, 9);
                                info.ContactText1 = SBase.Utils.SQLGetString(myReader, 10);
                                info.ContactText2 = SBase.Utils.SQLGetString(myReader, 11);

                                contacts.Add(info);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.ERROR);
            }
            return contacts;
        }

        public static int GetTitleID(string pTitle)
        {
            // The venue's default title is the result when no title has this exact name, when
            // pTitle is null (bound as empty) or when the query fails.
            int titleID = SdlCache.ActiveVenue.DefaultTitleID;
            try
            {
                using (SqlConnection oCon = Utils.newConnection())
                {
                    string strsql = "SELECT T.TitleID " +
                        "FROM " + SdlCache.GetSharedTableName("SdlTitles") + " T (NOLOCK) " +
                        "WHERE T.Name=@Name";
                    oCon.Open();
                    //command
                    using (SqlCommand oCmd = new SqlCommand(strsql, oCon))
                    {
                        oCmd.Parameters.Add("@Name", SqlDbType.VarChar).Value = pTitle ?? "";
                        //read
                        using (SqlDataReader myReader = oCmd.ExecuteReader())
                        {
                            if (myReader.Read())
                            {
                                titleID = SBase.Utils.SQLGetId(myReader, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.ERROR);
            }
            return titleID;
        }

        /// <summary>
        /// Save all the given Guests
        /// </summary>
        public static bool SaveESPGuests(List<Structs.APIInfo> pGuests)
        {
            // Creates or updates a contact for each guest, then overwrites the title, names, cell,
            // email and both contact texts with the incoming values, even blank ones. Processing
            // stops with false at the first guest that lacks a last name or fails to save, and
            // guests before it stay saved. A null or empty list returns false.
            if (pGuests != null && pGuests.Count > 0)
            {
                foreach (Structs.APIInfo APIInfo in pGuests)
                {
                    if (string.IsNullOrEmpty(APIInfo.LastName)) return false;
                    SdlContact contact = new SdlContact();
                    string orerString = string.Empty;
                    // Cell and email together take precedence, then cell alone, then email alone;
                    // with neither, no lookup clause is built.
                    if (!string.IsNullOrEmpty(APIInfo.CellNo) && !string.IsNullOrEmpty(APIInfo.Email))
                        orerString = "WHERE TelNumberCell='" + APIInfo.CellNo.Replace("'", "''") + "' AND EmailAddress='" + APIInfo.Email.Replace("'", "''") + "'";
                    else if (!string.IsNullOrEmpty(APIInfo.CellNo))
                        orerString = "WHERE TelNumberCell='" + APIInfo.CellNo.Replace("'", "''") + "'";
                    else if (!string.IsNullOrEmpty(APIInfo.Email))
                        orerString = "WHERE EmailAddress='" + APIInfo.Email.Replace("'", "''") + "'";
                    if (!string.IsNullOrEmpty(orerString)) orerString += " ORDER BY ContactID DESC";
                    // A positive ContactID wins over the cell and email lookup; if no row has that
                    // ID the contact stays new with ContactID -1, and Save inserts it.
                    if (APIInfo.ContactID > 0)
                        contact.Load(APIInfo.ContactID);
                    else if (!string.IsNullOrEmpty(orerString))
                        contact.Load(orerString);
                    // The title name is resolved with GetTitleID, so an unknown or empty title
                    // becomes the venue's default title.
                    contact.TitleID = SdlContact.GetTitleID(APIInfo.Title);
                    contact.Firstname = APIInfo.FirstName;
                    contact.Lastname = APIInfo.LastName;
                    contact.TelNumberCell = APIInfo.CellNo;
                    contact.EmailAddress = APIInfo.Email;
                    contact.ContactText1ID = SdlContactText1s.GetContactText1ID(APIInfo.ContactText1);
                    contact.ContactText2ID = SdlContactText2s.GetContactText2ID(APIInfo.ContactText2);

                    // Saved under the venue's interface user, so for an existing contact the field
                    // changes are logged against that user.
                    if (!contact.Save(SdlCache.ActiveVenue.InterfaceUserID)) return false;
                }
                return true;
            }
            return false;
        }
        #region Reviews
        public static bool RetrieveBDCGuestReviews(out string pMessage)
        {
            pMessage = string.Empty;
            try
            {
                byte[] reviews = null;
                // Both the downloaded bytes and the message come from SdlCache.PMS2WEB; a false
                // result skips straight to the final return.
                if (SdlCache.PMS2WEB.GetBDCGuestReviews(SdlCache.ActiveVenue.VenueID, out reviews, out pMessage))
                {
                    //convert
                    List<BDCGuestReviews> guestReviews = null;
                    using (MemoryStream stream = new MemoryStream(reviews))
                    {
                        // The formatter is given the LANREVO.ServiceDataBinder before it
                        // deserializes the downloaded bytes into a list of BDCGuestReviews.
                        BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                        guestReviews = (List<BDCGuestReviews>)binaryFormatter.Deserialize(stream);
                    }
                    int count = 0;
                    if (!SdlCache.ListIsNullOrEmpty<BDCGuestReviews>(guestReviews))
                    {
                        for (int i = 0; i < guestReviews.Count; i++)
                        {
                            //check if the review already exists
                            string oldReply = string.Empty; int surveyID = -1;
                            using (SqlConnection oCon = Utils.newConnection())
                            {
                                using (SqlCommand oCom = new SqlCommand("SELECT SurveyID, Reply FROM SdSurveys WITH (NOLOCK)  WHERE BDCReviewID=@BDCReviewID", oCon))
                                {
                                    oCom.Parameters.Add("@BDCReviewID", SqlDbType.NVarChar).Value = guestReviews[i].ReviewID;
                                    oCon.Open();
                                    using (SqlDataReader sqlDataReader = oCom.ExecuteReader())
                                    {
                                        if (sqlDataReader.Read())
                                        {
                                            // surveyID stays -1 when no stored survey carries this
                                            // review ID, which sends the review down the insert
                                            // path below.
                                            surveyID = Utils.SQLGetId(sqlDataReader, 0);
                                            oldReply = Utils.SQLGetString(sqlDataReader, 1);
                                        }
                                    }
                                }

                                //// if it already exists check if the reply from the extranet is the same as ours
                                if (surveyID > 0)
                                {
                                    // An existing review's stored reply is overwritten only when
                                    // the downloaded reply has text and the stored one is empty or
                                    // different; a blank reply from the service never clears a
                                    // stored one.
                                    if (!string.IsNullOrEmpty(guestReviews[i].Reply.Text))
                                    {
                                        //update the reply if different
                                        if (string.IsNullOrEmpty(oldReply) || oldReply != guestReviews[i].Reply.Text)
                                        {
                                            // The reader above has already been disposed, so this
                                            // UPDATE can run on the same open connection.
                                            using (SqlCommand oCom = new SqlCommand("UPDATE SdSurveys SET Reply=@Reply WHERE BDCReviewID=@BDCReviewID", oCon))
                                            {
                                                oCom.Parameters.Add("@Reply", SqlDbType.NVarChar).Value = Utils.SQLStringPar(guestReviews[i].Reply.Text, true);
                                                oCom.Parameters.Add("@BDCReviewID", SqlDbType.NVarChar).Value = guestReviews[i].ReviewID;
                                                oCom.ExecuteNonQuery();
                                            }
                                        }
                                        // The activity is written only when a previous non-empty
                                        // reply is replaced, not when a reply is filled in for the
                                        // first time.
                                        if (!string.IsNullOrEmpty(oldReply) && oldReply != guestReviews[i].Reply.Text)
                                            SdlActivityLog.AddActivity("Booking.com Reviews - Recieve was updated on Booking.com extranet", Enums.ActivityCategory.Reviews, surveyID, SdlCache.ActiveVenue.BDCReviewUserID);
                                    }
                                    //if it already exists move on to the next one
                                    continue;
                                }
                            }
                            //recieve the reviews
                            Structs.Survey pSurvey = new Structs.Survey();
                            pSurvey.VenueID = guestReviews[i].VenueID;
                            pSurvey.BDCReviewID = guestReviews[i].ReviewID;
                            //determine the reservation and contact
                            int reservationID = -1;
                            string contactName = string.Empty;
                            // The contact is searched by reservation number and reviewer name,
                            // then by reservation number alone; if both fail, contact ID 1 is
                            // used, the same ID Save treats as the generic contact.
                            pSurvey.ContactID = SdhReservation.GetSurveyContact(guestReviews[i].WebResNumber, guestReviews[i].Reviewer.Name, out reservationID, out contactName);
                            if (pSurvey.ContactID < 0) //cotact not found
                                pSurvey.ContactID = SdhReservation.GetSurveyContact(guestReviews[i].WebResNumber, "", out reservationID, out contactName);
                            //if still	not found
                            if (pSurvey.ContactID < 0)
                                pSurvey.ContactID = 1;
                            //if the reservation was not found
                            if (string.IsNullOrEmpty(contactName))
                                contactName = guestReviews[i].Reviewer.Name;
                            pSurvey.ReservationID = reservationID;
                            pSurvey.Link = string.Empty;
                            pSurvey.CompletedDate = guestReviews[i].CreatedDate;
                            pSurvey.ReviewScore = guestReviews[i].Scoring.Score;
                            pSurvey.ValueScore = guestReviews[i].Scoring.Value;
                            pSurvey.CleanScore = guestReviews[i].Scoring.Clean;
                            pSurvey.FacilitiesScore = guestReviews[i].Scoring.Facilities;
                            pSurvey.LocationScore = guestReviews[i].Scoring.Location;
                            pSurvey.ServiceScore = guestReviews[i].Scoring.Service;
                            pSurvey.StaffScore = guestReviews[i].Scoring.Staff;
                            pSurvey.ComfortScore = guestReviews[i].Scoring.Comfort;
                            pSurvey.Reply = guestReviews[i].Reply.Text;
                            // A reply date later than SqlDateTime.MinValue with no reply text
                            // means a reply exists elsewhere, so the stored reply becomes a fixed
                            // notice instead of being left empty.
                            if (guestReviews[i].Reply.DateLastChanged > (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue && string.IsNullOrEmpty(guestReviews[i].Reply.Text))
                                pSurvey.Reply = "A reply already exists for this review. Please check your Booking.com extranet.";
                            pSurvey.DateReplied = guestReviews[i].Reply.DateLastChanged;
                            pSurvey.RepliedUserID = -1;
                            pSurvey.Source = "Booking.com";
                            pSurvey.ReviewHeader = guestReviews[i].Content.Headline;
                            pSurvey.Positive = guestReviews[i].Content.Positive;
                            pSurvey.Negative = guestReviews[i].Content.Negative;
                            pSurvey.Reviewer = guestReviews[i].Reviewer.Name;
                            pSurvey.ReviewerIsGenius = guestReviews[i].Reviewer.IsGenius;
                            pSurvey.HotelCode = guestReviews[i].HotelCode;
                            //save
                            if (!AddSurvey(pSurvey))
                            {
                                pMessage = "Error saving review"; return false;
                            }

                            //add  a note informing a user that a new review exists
                            string guestTitle = string.Empty;
                            if (!string.IsNullOrEmpty(contactName))
                            {
                                guestTitle = " from " + contactName;
                                if (pSurvey.ReservationID > 0)
                                    guestTitle += " (folio - " + pSurvey.ReservationID.ToString() + ")";
                            }
                            // The note is assigned to the venue's review user, is due immediately,
                            // and carries the review, reservation and contact IDs.
                            SdlNote note = new SdlNote()
                            {
                                UserID = SdlCache.ActiveVenue.BDCReviewUserID,
                                Description = "A review has been received" + guestTitle + ". Please click on Open to open the Review and reply to the review to ensure you receive a high rating within Booking.com and counter any negative perceptions of your venue.",
                                BDCReviewID = pSurvey.BDCReviewID,
                                ReservationID = pSurvey.ReservationID,
                                ContactID = pSurvey.ContactID,
                                IsReminded = false,
                                DueDate = DateTime.Now
                            };
                            if (!note.Save(note.UserID))
                            {
                                pMessage = "Error generating note for review"; return false;
                            }
                            // Only newly stored reviews are counted; existing ones take the
                            // continue above.
                            count++;
                        }
                    }
                    pMessage = "Recieved " + count.ToString() + " reviews from Booking.com";
                    SdlActivityLog.AddActivity("Booking.com Reviews - Recieved " + count.ToString() + " reviews from Booking.com", Enums.ActivityCategory.Reviews, -1, SdlCache.ActiveVenue.BDCReviewUserID);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR); pMessage = ex.Message;
            }
            // Reached after an exception or when the service call returned false; the result is
            // true only when pMessage is empty.
            return string.IsNullOrEmpty(pMessage);
        }
        /// <summary>
        /// Downloads the overall review scores for the active venue, writes five of them onto a
        /// venue record read fresh from the database, and saves it. With no CRS address configured
        /// it does nothing and returns true. A false service result or an exception leaves a
        /// message, and the result is true only when pMessage is empty.
        /// </summary>
        public static bool RetrieveBDCGRPropertyScores(out string pMessage)
        {
            try
            {
                byte[] propertyScores = null;
                pMessage = string.Empty;
                if (string.IsNullOrEmpty(SdlCache.ActiveVenue.CRSAddress)) return true;
                if (SdlCache.PMS2WEB.GetBDCPropertyScores(SdlCache.ActiveVenue.VenueID, out propertyScores, out pMessage))
                {
                    //convert
                    BDCGuestReviews.BDCOvarallScore oScores = new BDCGuestReviews.BDCOvarallScore();
                    using (MemoryStream stream = new MemoryStream(propertyScores))
                    {
                        BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                        oScores = (BDCGuestReviews.BDCOvarallScore)binaryFormatter.Deserialize(stream);
                    }
                    // The scores go onto the record from ActiveVenueFromDB rather than the cached
                    // ActiveVenue, and venue.Save persists that record.
                    SdlVenueInfo venue = SdlCache.ActiveVenueFromDB;
                    venue.ReviewTotalScore = oScores.ReviewScore.Score;
                    venue.ReviewCleanScore = oScores.Clean.Score;
                    venue.ReviewComfortScore = oScores.Comfort.Score;
                    venue.ReviewLocationScore = oScores.Location.Score;
                    venue.ReviewValueScore = oScores.Value.Score;
                    venue.Save();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR); pMessage = ex.Message;
            }
            return string.IsNullOrEmpty(pMessage);
        }
        /// <summary>
        /// Serialises a BDCGuestReviews object holding only the reply text, review ID, venue and
        /// hotel code, and uploads it. On success it records the reply, the user and the current
        /// time on the local survey row, then logs the activity. Returns true when that local row
        /// was updated.
        /// </summary>
        public static bool ReplyToBDCReview(Structs.Survey pSurvey, int pActiveUserID, out string pMessage)
        {
            bool pblnReturn = false;
            pMessage = string.Empty;
            try
            {
                BDCGuestReviews bdcRev = new BDCGuestReviews()
                {
                    Reply = new BDCGuestReviews.BDCReply() { Text = pSurvey.Reply },
                    ReviewID = pSurvey.BDCReviewID,
                    VenueID = pSurvey.VenueID,
                    HotelCode = pSurvey.HotelCode
                };

                //convert
                byte[] review;
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    // Unlike the download methods, this formatter is used without a custom binder.
                    bf.Serialize(ms, bdcRev);
                    review = ms.ToArray();
                }
                if (!SdlCache.PMS2WEB.UploadBDCGuestReview(review, out pMessage))
                {
                    //although this is an error it actually means that there is a reply already
                    //so we will remove the old reply and save a new one
                    if (pMessage.ToLower().Contains("reply already exists"))
                    {
                        string replystr = "A reply already exists for this review. Please check your Booking.com extranet.";
                        using (SqlConnection oCon = Utils.newConnection())
                        {
                            using (SqlCommand oCom = new SqlCommand("UPDATE SdSurveys SET DateReplied=@DateReplied,RepliedUserID=@RepliedUserID,Reply=@Reply WHERE BDCReviewID=@BDCReviewID", oCon))
                            {
                                oCom.Parameters.Add("@DateReplied", SqlDbType.DateTime).Value = DateTime.Now;
                                oCom.Parameters.Add("@RepliedUserID", SqlDbType.Int).Value = pActiveUserID;
                                oCom.Parameters.Add("@Reply", SqlDbType.NVarChar).Value = Utils.SQLStringPar(replystr, true);
                                oCom.Parameters.Add("@BDCReviewID", SqlDbType.NVarChar).Value = pSurvey.BDCReviewID;
                                oCon.Open();
                                pblnReturn = oCom.ExecuteNonQuery() > 0;
                            }
                        }
                    }
                    return false;
                }
                using (SqlConnection oCon = Utils.newConnection())
                {
                    using (SqlCommand oCom = new SqlCommand("UPDATE SdSurveys SET DateReplied=@DateReplied,RepliedUserID=@RepliedUserID,Reply=@Reply WHERE BDCReviewID=@BDCReviewID", oCon))
                    {
                        oCom.Parameters.Add("@DateReplied", SqlDbType.DateTime).Value = DateTime.Now;
                        oCom.Parameters.Add("@RepliedUserID", SqlDbType.Int).Value = pActiveUserID;
                        oCom.Parameters.Add("@Reply", SqlDbType.NVarChar).Value = Utils.SQLStringPar(pSurvey.Reply, true);
                        oCom.Parameters.Add("@BDCReviewID", SqlDbType.NVarChar).Value = pSurvey.BDCReviewID;
                        oCon.Open();
                        pblnReturn = oCom.ExecuteNonQuery() > 0;
                    }
                }
                // The activity is logged under the venue's review user, while pActiveUserID is
                // recorded only on the survey row.
                SdlActivityLog.AddActivity("User replied to Booking.com Review", Enums.ActivityCategory.Reviews, pSurvey.SurveyID, SdlCache.ActiveVenue.BDCReviewUserID);
            }
            catch (Exception ex)
            {
                // pMessage carries the exception text, and the result keeps whatever pblnReturn
                // held when the failure happened.
                pMessage = ex.Message;
                Utils.WriteLog(ex, Utils.LogType.ERROR);
            }
            return pblnReturn;
        }
        #endregion
        #endregion
    }
}
