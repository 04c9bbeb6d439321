/*
 * SdlAccount maps one row of the shared SdAccounts table to an object and writes it back. An
 * instance is filled by a constructor or Load, which first resets defaults in initialise and then
 * has doLoad read a single row by account id or web GUID, optionally with its contacts. Save
 * checks the name and hands over to save, which inserts a row under an id from SdlSequence or
 * updates the existing one, logs changed fields against a freshly loaded copy, and then calls
 * Reload. The static helpers either query one column directly or search the shared
 * SdlCache.Accounts list, which GetAccountsStruct fills and Reload replaces.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using SBase;
using System.Collections.Generic;
using static BelraBex.Structs;

namespace BelraBex
{
    /// <summary>
    /// Ids in this class hold -1 while unset. save treats any account id of 0 or below as a new
    /// account and inserts it, so that id decides between INSERT and UPDATE.
    /// </summary>
    public class SdlAccount
    {
        /// <summary>
        /// Holds -1 until doLoad reads a row or save takes a new id from the sequence. The
        /// accountID setter can also set it directly, which makes the next save update that row.
        /// </summary>
        private int mAccountID = -1;
        private int mAccountTypeID = -1;
        /// <summary>
        /// Lazily filled by the AccountType getter. doLoad sets it back to null so that the getter
        /// fetches the type again for the newly read AccountTypeID.
        /// </summary>
        private SdlAccountType mAccountType = null;
        private string mAccountNumber = "";        
        private int mCountryID = -1;                      
        private string mName = "";                        
        private string mDescription = "";                 
        private string mVATRegNo = "";                    
        private string mCompanyRegNo = "";                
        private string mCompanyName = "";
        private string mMerchantNumber = "";        
        private bool mTaxed = true;                       
        private string mComment = "";                     
        private string mEmailAddress = "";                
        private string mAddrWebURL = "";                  
        private bool mRedFlag = false;                    
        private bool mIsActive = true;                   
        /// <summary>
        /// No public property exposes this flag. doLoad reads it and save writes it back unchanged,
        /// so an edit keeps the stored debtor flag; a new account is saved as a debtor.
        /// </summary>
        private bool mIsDebtor = true;
        private int mVenueID = -1;
        private int mCCardID = -1;
        private int mBankID = -1;  
        private int mDefaultContactID = -1;               
        /// <summary>
        /// Like mRealTimeRateNameID below, this has no property. The value doLoad read is written
        /// back by save into the RateNameID column, so it survives a load-edit-save cycle.
        /// </summary>
        private int mDefaultRateNameID = -1;
        private int mRealTimeRateNameID = -1;        
        /// <summary>
        /// Guid.Empty means the account is reached by id only. Load(Guid) refuses Guid.Empty and
        /// returns false without running a query.
        /// </summary>
        private Guid mWebGUID = Guid.Empty;
        private string mFaxNo = "";
        private string mTelNo = "";
        private string mCellNo = "";
        private string mAddressPostalAddress = "";
        private string mAddressPostalProv = "";
        private string mAddressPostalCode = "";
        private string mAddressPostalCity = "";
        private int mAddressPostalCntryID = -1;
        private string mAddressWorkAddress = "";
        private string mAddressWorkProv = "";
        private string mAddressWorkCode = "";
        private string mAddressWorkCity = "";
        private int mAddressWorkCntryID = -1;
        private bool mIsCreditor = false;
        private bool mBlockPos = false;
        /// <summary>
        /// Kept as a float. doLoad reads it with GetFloat, and save widens it to double for a
        /// SqlDbType.Real parameter.
        /// </summary>
        private float mDepositPercentage = 0.0f;
        private bool mSpecialAutoDisplay = false;
        private string mSpecialText = "";
        /// <summary>
        /// Has no initializer and initialise never sets it, so a new object starts at 0. doLoad
        /// sets -1 when the column is NULL.
        /// </summary>
        private int mResponsibleUserID;
        private int mCCardTypeID = -1;
        private string mCCardNumber = "";
        private string mCCardHolderName = "";
        private string mCCardCVVCode = "";
        /// <summary>
        /// Card expiry starts at month 1 and year 2004, the same values initialise sets. doLoad
        /// overwrites them only when the row holds non-NULL values.
        /// </summary>
        private int mCCardExpMonth = 1;
        private int mCCardExpYear = 2004;
        private int mBankAccountTypeID = -1;
        private string mBankName = "";
        private string mBankBranchName = "";
        private string mBankBranchCode = "";
        private string mBankAccountHolder = "";
        private string mBankAccountNumber = "";
        private string mBankSwiftCode = "";
        /// <summary>
        /// Stays null unless doLoad ran with pLoadContacts true and found a row with a positive id.
        /// Callers must handle null here.
        /// </summary>
        private List<SdlContact> mAccountContacts = null;
        /// <summary>
        /// A value type, so it is copied on every get. doLoad fills it from the row only for
        /// account type 7 and resets it to a default otherwise.
        /// </summary>
        private sPosAccount mStaffPosAccount;
        /// <summary>
        /// save stores the limit and its on/off flag together. CreditLimitExceeded reads both back
        /// from the table rather than from these fields, so an edit only affects that check after
        /// the account is saved.
        /// </summary>
        private decimal mCreditLimit = 0.0M;
        private bool mHasCreditLimit = false;

        #region "constructor"
        /// <summary>
        /// Creates an unsaved account filled with the active venue's defaults.
        /// </summary>
        public SdlAccount()
        {
            initialise();
        }

        /// <summary>
        /// Any id of 0 or above goes through Load, and Load itself rejects 0, so an id of 0 ends up
        /// just initialised like a negative id. Load's result is discarded: when no row matches,
        /// the object keeps its defaults and accountID stays -1, so callers should check accountID.
        /// </summary>
        public SdlAccount(int pAccountID)
        {
            if (pAccountID >= 0)
            {
                this.Load(pAccountID, false);
            }
            else
            {
                this.initialise();
            }
        }

        /// <summary>
        /// Same as the single-argument constructor, but pLoadContacts also fills AccountContacts
        /// when the row is found.
        /// </summary>
        public SdlAccount(int pAccountID, bool pLoadContacts)
        {
            if (pAccountID >= 0)
            {
                this.Load(pAccountID, pLoadContacts);
            }
            else
            {
                this.initialise();
            }
        }

        /// <summary>
        /// Resets the address, country, venue, web GUID, email, card, bank, staff POS and
        /// credit-limit fields. It leaves id, name, description, flags, phone numbers, GroupCode
        /// and VenueReference alone, so on an object that was loaded before, those keep their
        /// previous values if the next Load finds no row.
        /// </summary>
        public void initialise()
        {
            mAddressPostalAddress = "";
            mAddressPostalProv = "";
            mAddressPostalCode = "";
            mAddressPostalCity = "";
            // Both addresses and the account country default to the active venue's country, and
            // VenueID defaults to the active venue. Every constructor therefore depends on
            // SdlCache.ActiveVenue being available.
            mAddressPostalCntryID = SdlCache.ActiveVenue.DefaultCountryID;
            mAddressWorkAddress = "";
            mAddressWorkProv = "";
            mAddressWorkCode = "";
            mAddressWorkCity = "";
            mAddressWorkCntryID = SdlCache.ActiveVenue.DefaultCountryID;
            mCountryID = SdlCache.ActiveVenue.DefaultCountryID;
            mVenueID = SdlCache.ActiveVenue.VenueID;
            mWebGUID = Guid.Empty;
            mEmailAddress = "";
            this.CCardTypeID = -1;
            this.CCardNumber = "";
            this.CCardHolderName = "";
            this.CCardCVVCode = "";
            this.CCardExpMonth = 1;
            this.CCardExpYear = 2004;
            this.BankAccountTypeID = -1;
            this.BankName = "";
            this.BankBranchName = "";
            this.BankBranchCode = "";
            this.BankAccountHolder = "";
            this.BankAccountNumber = "";
            this.BankSwiftCode = "";
            // A new sPosAccount has every member at its default: not active, rate name 0, no cost
            // price, percentage 0 and round option 0.
            mStaffPosAccount = new sPosAccount();
            mCreditLimit = 0.0M;
            mHasCreditLimit = false;
        }
        #endregion

        #region "properties"        

        public string AddressPostalAddress
        {
            get
            {
                return mAddressPostalAddress;
            }
            set
            {
                mAddressPostalAddress = value;
            }
        }

        public string AddressPostalProv
        {
            get
            {
                return mAddressPostalProv;
            }
            set
            {
                mAddressPostalProv = value;
            }
        }

        public string AddressPostalCode
        {
            get
            {
                return mAddressPostalCode;
            }
            set
            {
                mAddressPostalCode = value;
            }
        }

        public string AddressPostalCity
        {
            get
            {
                return mAddressPostalCity;
            }
            set
            {
                mAddressPostalCity = value;
            }
        }

        public int AddressPostalCntryID
        {
            get
            {
                return mAddressPostalCntryID;
            }
            set
            {
                mAddressPostalCntryID = value;
            }
        }

        /// <summary>
        /// A read-only view in practice, because the setter discards the value. It turns the postal
        /// country id into a name through SdlCache.GetCountryString, and any id of 0 or below gives
        /// an empty string. doActivityLogs compares accounts by this name, not by the id.
        /// </summary>
        public string AddressPostalCntry
        {
            get
            {
                return (mAddressPostalCntryID > 0 ? SdlCache.GetCountryString(mAddressPostalCntryID) : "");
            }
            set { }
        }

        public string AddressWorkAddress
        {
            get
            {
                return mAddressWorkAddress;
            }
            set
            {
                mAddressWorkAddress = value;
            }
        }

        public string AddressWorkProv
        {
            get
            {
                return mAddressWorkProv;
            }
            set
            {
                mAddressWorkProv = value;
            }
        }

        public string AddressWorkCode
        {
            get
            {
                return mAddressWorkCode;
            }
            set
            {
                mAddressWorkCode = value;
            }
        }

        public string AddressWorkCity
        {
            get
            {
                return mAddressWorkCity;
            }
            set
            {
                mAddressWorkCity = value;
            }
        }

        public int AddressWorkCntryID
        {
            get
            {
                return mAddressWorkCntryID;
            }
            set
            {
                mAddressWorkCntryID = value;
            }
        }

        public string AddressWorkCntry
        {
            get
            {
                return "";
            }
            set { }
        }

        /// <summary>
        /// These two are auto-properties that initialise does not touch, so they are null on a new
        /// object until doLoad sets them through Utils.SQLGetString.
        /// </summary>
        public string GroupCode { get; set; }
        public string VenueReference { get; set; }

        public int CCardTypeID
        {
            get
            {
                return mCCardTypeID;
            }
            set
            {
                mCCardTypeID = value;
            }
        }

        public string CCardNumber
        {
            get
            {
                return mCCardNumber;
            }
            set
            {
                mCCardNumber = value;
            }
        }

        public string CCardHolderName
        {
            get
            {
                return mCCardHolderName;
            }
            set
            {
                mCCardHolderName = value;
            }
        }

        public string CCardCVVCode
        {
            get
            {
                return mCCardCVVCode;
            }
            set
            {
                mCCardCVVCode = value;
            }
        }

        public int CCardExpMonth
        {
            get
            {
                return mCCardExpMonth;
            }
            set
            {
                mCCardExpMonth = value;
            }
        }

        public int CCardExpYear
        {
            get
            {
                return mCCardExpYear;
            }
            set
            {
                mCCardExpYear = value;
            }
        }

        public int BankAccountTypeID
        {
            get
            {
                return mBankAccountTypeID;
            }
            set
            {
                mBankAccountTypeID = value;
            }
        }

        public string BankName
        {
            get
            {
                return mBankName;
            }
            set
            {
                mBankName = value;
            }
        }

        public string BankBranchName
        {
            get
            {
                return mBankBranchName;
            }
            set
            {
                mBankBranchName = value;
            }
        }

        public string BankBranchCode
        {
            get
            {
                return mBankBranchCode;
            }
            set
            {
                mBankBranchCode = value;
            }
        }

        public string BankAccountHolder
        {
            get
            {
                return mBankAccountHolder;
            }
            set
            {
                mBankAccountHolder = value;
            }
        }

        public string BankAccountNumber
        {
            get
            {
                return mBankAccountNumber;
            }
            set
            {
                mBankAccountNumber = value;
            }
        }

        public string BankSwiftCode
        {
            get
            {
                return mBankSwiftCode;
            }
            set
            {
                mBankSwiftCode = value;
            }
        }

        /// <summary>
        /// The next save writes this to the Responsible_UserID column. When it differs from the
        /// stored value, doActivityLogs records the old and new user names.
        /// </summary>
        public int ResponsibleUserID
        {
            get
            {
                return mResponsibleUserID;
            }
            set
            {
                mResponsibleUserID = value;
            }
        }

        public Guid WebGUID
        {
            get
            {
                return mWebGUID;
            }
            set
            {
                mWebGUID = value;
            }
        }

        /// <summary>
        /// Written to the account's ContactID column. GetMainContact prefers it over any other
        /// contact, and RemoveContact clears the stored value when this contact is detached.
        /// </summary>
        public int defaultContactID
        {
            get
            {
                return mDefaultContactID;
            }
            set
            {
                mDefaultContactID = value;
            }
        }

        /// <summary>
        /// Maps to the TelNumberWork column, not a column named after the property.
        /// </summary>
        public string telNo
        {
            get
            {
                return mTelNo;
            }
            set
            {
                mTelNo = value;
            }
        }

        /// <summary>
        /// Maps to the TelNumberCell column. GetAccountEmailCell reads the same column directly.
        /// </summary>
        public string cellNo
        {
            get
            {
                return mCellNo;
            }
            set
            {
                mCellNo = value;
            }
        }

        /// <summary>
        /// Maps to the FaxNumberWork column.
        /// </summary>
        public string faxNo
        {
            get
            {
                return mFaxNo;
            }
            set
            {
                mFaxNo = value;
            }
        }

        public float DepositPercentage
        {
            get { return mDepositPercentage; }
            set { mDepositPercentage = value; }
        }

        /// <summary>
        /// Setting a positive id makes the next save update that row instead of inserting a new
        /// one.
        /// </summary>
        public int accountID
        {
            get { return mAccountID; }
            set { this.mAccountID = value; }
        }

        public int accountTypeID
        {
            get
            {
                return this.mAccountTypeID;
            }
            set
            {
                this.mAccountTypeID = value;
            }
        }

        /// <summary>
        /// The first read fetches the type for mAccountTypeID through
        /// SdlAccountTypes.GetAccountType and keeps it. The accountTypeID setter does not clear
        /// this, so after changing the type id the old object is returned until this setter or
        /// doLoad replaces it.
        /// </summary>
        public SdlAccountType AccountType
        {
            get
            {
                if (this.mAccountType == null)
                {
                    this.mAccountType = SdlAccountTypes.GetAccountType(mAccountTypeID);
                }
                return this.mAccountType;
            }
            set
            {
                this.mAccountType = value;
            }
        }

        public string AccountNumber
        {
            get { return mAccountNumber; }
            set { this.mAccountNumber = value; }
        }

        public string CompanyName
        {
            get
            {
                return this.mCompanyName;
            }
            set
            {
                this.mCompanyName = value;
            }
        }

        public string MerchantNumber
        {
            get
            {
                return this.mMerchantNumber;
            }
            set
            {
                this.mMerchantNumber = value;
            }
        }

        public bool Taxed
        {
            get
            {
                return this.mTaxed;
            }
            set
            {
                this.mTaxed = value;
            }
        }
        
        /// <summary>
        /// Save refuses a null or empty name. CheckIfAccountNameExist compares this value, taken
        /// from the cached list, without regard to case.
        /// </summary>
        public string name
        {
            get { return mName; }
            set { this.mName = value; }
        }

        public string description
        {
            get { return mDescription; }
            set { this.mDescription = value; }
        }

        /// <summary>
        /// initialise sets this to the active venue, so a new account belongs to the current venue
        /// unless it is changed before saving.
        /// </summary>
        public int VenueID
        {
            get { return mVenueID; }
            set { this.mVenueID = value; }
        }        

        public string VATRegNumber
        {
            get
            {
                return this.mVATRegNo;
            }
            set
            {
                this.mVATRegNo = value;
            }
        }

        public string companyRegNumber
        {
            get { return mCompanyRegNo; }
            set { this.mCompanyRegNo = value; }
        }

        public string comment
        {
            get { return mComment; }
            set { this.mComment = value; }
        }

        public string emailAddress
        {
            get { return mEmailAddress; }
            set { this.mEmailAddress = value; }
        }

        public string webURL
        {
            get { return mAddrWebURL; }
            set { this.mAddrWebURL = value; }
        }

        public int countryID
        {
            get { return mCountryID; }
            set { mCountryID = value; }
        }

        /// <summary>
        /// IsRedFlag reads the stored flag directly from the table, so a change made here only
        /// shows there after save.
        /// </summary>
        public bool redFlag
        {
            get { return mRedFlag; }
            set { this.mRedFlag = value; }
        }

        public bool isActive
        {
            get { return mIsActive; }
            set { this.mIsActive = value; }
        }

        /// <summary>
        /// Accounts blocked here are left out of LoadPosAccounts and are never reported by
        /// CreditLimitExceeded.
        /// </summary>
        public bool BlockPos
        {
            get { return this.mBlockPos; }
            set { this.mBlockPos = value; }
        }

        public bool SpecialAutoDisplay
        {
            get { return mSpecialAutoDisplay; }
            set { mSpecialAutoDisplay = value; }
        }

        public string SpecialText
        {
            get { return mSpecialText; }
            set { mSpecialText = value; }
        }      

        /// <summary>
        /// sPosAccount is a struct returned by value, so code such as StaffPosAccount.IsActive =
        /// true does not compile. Callers must build or copy a whole struct and assign it back.
        /// </summary>
        public sPosAccount StaffPosAccount
        {
            get { return this.mStaffPosAccount; }
            set { this.mStaffPosAccount = value; }
        }      

        public List<SdlContact> AccountContacts
        {
            get { return this.mAccountContacts; }
            set { this.mAccountContacts = value; }
        }

        public decimal CreditLimit
        {
            get { return mCreditLimit; }
            set { mCreditLimit = value; }
        }

        public bool HasCreditLimit
        {
            get { return mHasCreditLimit; }
            set { mHasCreditLimit = value; }
        }

        /// <summary>
        /// Each member maps to one PosAcc column of SdAccounts. When UseCostPrice is true, both
        /// doLoad and save force RateNameID to -1. Percentage is stored in a Money column and
        /// RoundOption is saved through Utils.SQLSetIdParm.
        /// </summary>
        public struct sPosAccount
        {
            public bool IsActive;
            public int RateNameID;
            public bool UseCostPrice;
            public double Percentage;
            public int RoundOption;
        }

        #endregion

        #region "methods"
        /// <summary>
        /// Replaces the shared account list with a fresh query. The list becomes null when the
        /// table has no rows, because GetAccountsStruct returns null rather than an empty list.
        /// </summary>
        public static void Reload()
        {
            SdlCache.Accounts = GetAccountsStruct();
        }
        #endregion

        #region "load from database"
        /// <summary>
        /// initialise runs before the GUID check, so even a rejected Guid.Empty leaves the reset
        /// fields at their defaults. doLoad receives -1 as the id, which makes it filter by the web
        /// GUID.
        /// </summary>
        public bool Load(Guid pWebGUID, bool pLoadContacts)
        {
            this.initialise();
            if (pWebGUID == Guid.Empty)
            {
                return false;
            }
            else
            {
                return this.doLoad(-1, pWebGUID, pLoadContacts);
            }
        }

        /// <summary>
        /// An id of 0 or below returns false without any query. A positive id is passed on with
        /// Guid.Empty, and doLoad then filters by that id.
        /// </summary>
        public bool Load(int pAccountID, bool pLoadContacts)
        {
            this.initialise();
            if (pAccountID <= 0)
            {
                return false;
            }
            else
            {
                return this.doLoad(pAccountID, Guid.Empty, pLoadContacts);
            }
        }

        /// <summary>
        /// Reads at most one SdAccounts row into this object and returns true when one was found.
        /// With pLoadContacts it also fills AccountContacts. Any failure, including a NULL in a
        /// column read without a NULL check, is rethrown inside a new Exception that carries the
        /// original as its inner exception.
        /// </summary>
        private bool doLoad(int pAccountID, Guid pWebGUID, bool pLoadContacts)
        {
            string vSqlStr;
            SqlDataReader vSQLReader;

            using (var vSQLConnection = Utils.newConnection())
            {
                var vResult = false;
                try
                {
                    // The reads below take fixed ordinals from this column list: for example
                    // ordinal 25 is RateNameID and 39 is RealTime_RateNameID. The code assumes
                    // each SdlCache.GetFieldName fragment yields exactly one column, so adding or
                    // removing a column here means shifting every later ordinal.
                    vSqlStr = "SELECT AccountID , AccountTypeID, CountryID, Name, Description, VATRegNo, CompanyRegNo, Comment, Email, AddrWebURL, RedFlag, CCardID, BankID, IsActive, IsDebtor, IsCreditor, BlockPos, Taxed, DepositRequired, AccountNumber, CompanyName, MerchantNumber, VenueID, ContactID, WebGUIDno" + SdlCache.GetFieldName(", RateNameID") + ", TelNumberCell, TelNumberWork, FaxNumberWork, AddressPostalAddress, AddressPostalProv, AddressPostalCode, AddressPostalCity, AddressPostalCntryID, AddressWorkAddress, AddressWorkProv, AddressWorkCode, AddressWorkCity, AddressWorkCntryID" + SdlCache.GetFieldName(", RealTime_RateNameID") + ", SpecialAutoDisplay, SpecialText" + SdlCache.GetFieldName(", Responsible_UserID") + ", CCardTypeID, CCardNumber, CCardHolderName, CCardCVVCode, CCardExpMonth, CCardExpYear, BankAccountTypeID, BankName, BankBranchName, BankBranchCode, BankAccountHolder, BankAccountNumber, BankSwiftCode, PosAccIsActive" + SdlCache.GetFieldName(", PosAccRateNameID") + ", PosAccUseCostPrice, PosAccPercIncrement, PosAccRoundOption, GroupCode, VenueReference, CreditLimit, HasCreditLimit" + " FROM " + SdlCache.GetSharedTableName("SdAccounts");

                    // A positive id filters by AccountID. Otherwise the web GUID is compared as
                    // its string form.
                    if (pAccountID > 0)
                    {
                        vSqlStr += " WHERE AccountID=" + pAccountID.ToString();
                    }
                    else
                    {
                        vSqlStr += " WHERE WebGUIDno='" + pWebGUID.ToString() + "'";
                    }

                    vSQLConnection.Open();
                    var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
                    vSQLReader = vSQLCommand.ExecuteReader();
                    // Only the first row is read; any further rows sharing the same web GUID are
                    // ignored. When there is no row, vResult stays false and the fields keep what
                    // initialise set.
                    if (vSQLReader.Read())
                    {
                        this.mAccountID = Utils.SQLGetId(vSQLReader, 0);
                        this.mAccountTypeID = Utils.SQLGetId(vSQLReader, 1);
                        this.mAccountType = null;
                        this.mCountryID = Utils.SQLGetId(vSQLReader, 2);
                        this.mName = vSQLReader.IsDBNull(3) ? "" : vSQLReader.GetString(3);
                        this.mDescription = vSQLReader.IsDBNull(4) ? "" : vSQLReader.GetString(4);
                        this.mVATRegNo = vSQLReader.IsDBNull(5) ? "" : vSQLReader.GetString(5);
                        this.mCompanyRegNo = vSQLReader.IsDBNull(6) ? "" : vSQLReader.GetString(6);
                        this.mComment = vSQLReader.IsDBNull(7) ? "" : vSQLReader.GetString(7);
                        this.mEmailAddress = vSQLReader.IsDBNull(8) ? "" : vSQLReader.GetString(8);
                        this.mAddrWebURL = vSQLReader.IsDBNull(9) ? "" : vSQLReader.GetString(9);
                        // Text columns become an empty string and RedFlag becomes false when NULL,
                        // so the string fields are never null after a successful load.
                        this.mRedFlag = vSQLReader.IsDBNull(10) ? false : vSQLReader.GetBoolean(10);

                        // IsActive, IsDebtor, IsCreditor, BlockPos and Taxed are read without a
                        // NULL check, so these columns are expected to be non-NULL. GetBoolean
                        // throws on NULL, and the catch below then wraps the error.
                        this.mIsActive = vSQLReader.GetBoolean(13);

                        this.mIsDebtor = vSQLReader.GetBoolean(14);
                        this.mIsCreditor = vSQLReader.GetBoolean(15);
                        this.mBlockPos = vSQLReader.GetBoolean(16);
                        this.mTaxed = vSQLReader.GetBoolean(17);

                        // DepositRequired must be a SQL real column: GetFloat does not convert
                        // other numeric types, and it also has no NULL check.
                        this.mDepositPercentage = vSQLReader.GetFloat(18);

                        this.mAccountNumber = vSQLReader.IsDBNull(19) ? "" : vSQLReader.GetString(19);
                        this.mCompanyName = vSQLReader.IsDBNull(20) ? "" : vSQLReader.GetString(20);
                        this.mMerchantNumber = vSQLReader.IsDBNull(21) ? "" : vSQLReader.GetString(21);
                        this.mVenueID = Utils.SQLGetId(vSQLReader, 22);
                        this.mDefaultContactID = Utils.SQLGetId(vSQLReader, 23);
                        // A NULL WebGUIDno becomes Guid.Empty, so Load(Guid) can never find an
                        // account by it afterwards.
                        this.mWebGUID = vSQLReader.IsDBNull(24) ? Guid.Empty : vSQLReader.GetGuid(24);
                        this.mDefaultRateNameID = Utils.SQLGetId(vSQLReader, 25);
                        this.mCellNo = vSQLReader.IsDBNull(26) ? "" : vSQLReader.GetString(26);
                        this.mTelNo = vSQLReader.IsDBNull(27) ? "" : vSQLReader.GetString(27);
                        this.mFaxNo = vSQLReader.IsDBNull(28) ? "" : vSQLReader.GetString(28);
                        this.mAddressPostalAddress = vSQLReader.IsDBNull(29) ? "" : vSQLReader.GetString(29);
                        this.mAddressPostalProv = vSQLReader.IsDBNull(30) ? "" : vSQLReader.GetString(30);
                        this.mAddressPostalCode = vSQLReader.IsDBNull(31) ? "" : vSQLReader.GetString(31);
                        this.mAddressPostalCity = vSQLReader.IsDBNull(32) ? "" : vSQLReader.GetString(32);
                        // A NULL country id here becomes the fixed id 223, not the venue default
                        // that initialise set. The work address at ordinal 38 is handled the same
                        // way.
                        this.mAddressPostalCntryID = vSQLReader.IsDBNull(33) ? 223 : vSQLReader.GetInt32(33);
                        this.mAddressWorkAddress = vSQLReader.IsDBNull(34) ? "" : vSQLReader.GetString(34);
                        this.mAddressWorkProv = vSQLReader.IsDBNull(35) ? "" : vSQLReader.GetString(35);
                        this.mAddressWorkCode = vSQLReader.IsDBNull(36) ? "" : vSQLReader.GetString(36);
                        this.mAddressWorkCity = vSQLReader.IsDBNull(37) ? "" : vSQLReader.GetString(37);
                        this.mAddressWorkCntryID = vSQLReader.IsDBNull(38) ? 223 : vSQLReader.GetInt32(38);
                        this.mRealTimeRateNameID = Utils.SQLGetId(vSQLReader, 39);
                        // SpecialAutoDisplay is read without a NULL check, while the static
                        // GetSpecialAutoDisplay treats NULL as false.
                        this.mSpecialAutoDisplay = vSQLReader.GetBoolean(40);
                        this.mSpecialText = vSQLReader.IsDBNull(41) ? "" : vSQLReader.GetString(41);
                        // A NULL responsible user becomes -1. This differs from the 0 an account
                        // gets when it was never loaded.
                        this.mResponsibleUserID = vSQLReader.IsDBNull(42) ? -1 : vSQLReader.GetInt32(42);
                        this.mCCardTypeID = Utils.SQLGetId(vSQLReader, 43);
                        // Card columns only overwrite when non-NULL. A NULL number, holder or code
                        // leaves an empty string, and NULL expiry values leave month 1 and year
                        // 2004 from initialise.
                        if (!vSQLReader.IsDBNull(44))
                        {
                            this.mCCardNumber = vSQLReader.GetString(44);
                        }
                        if (!vSQLReader.IsDBNull(45))
                        {
                            this.mCCardHolderName = vSQLReader.GetString(45);
                        }
                        if (!vSQLReader.IsDBNull(46))
                        {
                            this.mCCardCVVCode = vSQLReader.GetString(46);
                        }
                        if (!vSQLReader.IsDBNull(47))
                        {
                            // GetByte and, below, GetInt16 require tinyint and smallint columns;
                            // SqlDataReader throws on any other type instead of converting.
                            this.mCCardExpMonth = vSQLReader.GetByte(47);
                        }
                        if (!vSQLReader.IsDBNull(48))
                        {
                            this.mCCardExpYear = vSQLReader.GetInt16(48);
                        }
                        this.mBankAccountTypeID = Utils.SQLGetId(vSQLReader, 49);
                        this.mBankName = Utils.SQLGetString(vSQLReader, 50);
                        this.mBankBranchName = Utils.SQLGetString(vSQLReader, 51);
                        this.mBankBranchCode = Utils.SQLGetString(vSQLReader, 52);
                        this.mBankAccountHolder = Utils.SQLGetString(vSQLReader, 53);
                        this.mBankAccountNumber = Utils.SQLGetString(vSQLReader, 54);
                        this.mBankSwiftCode = Utils.SQLGetString(vSQLReader, 55);

                        // Every loaded account first gets an inactive default. Only account type 7
                        // then reads the PosAcc columns, so for other types the stored POS
                        // settings are replaced by this default in memory and written back that
                        // way by save.
                        this.mStaffPosAccount = new sPosAccount { IsActive = false, RateNameID = -1, UseCostPrice = false, Percentage = 0.0, RoundOption = 0 };
                        if (this.mAccountTypeID == 7)
                        {
                            // When the cost price flag is set, RateNameID is forced to -1.
                            // Otherwise a stored id of 0 or below falls back to the venue's
                            // DefaultRateNameID. Example: UseCostPrice false and PosAccRateNameID
                            // NULL gives the venue default; UseCostPrice true gives -1 whatever is
                            // stored.
                            bool vUseCostPrice = !vSQLReader.IsDBNull(58) && vSQLReader.GetBoolean(58);
                            this.mStaffPosAccount = new sPosAccount
                            {
                                IsActive = (!vSQLReader.IsDBNull(56) && vSQLReader.GetBoolean(56)),
                                RateNameID = vUseCostPrice ? -1 : (Utils.SQLGetId(vSQLReader, 57) <= 0 ? SdlCache.ActiveVenue.DefaultRateNameID : Utils.SQLGetId(vSQLReader, 57)),
                                UseCostPrice = vUseCostPrice,
                                Percentage = vSQLReader.IsDBNull(59) ? 0 : Convert.ToDouble(vSQLReader.GetDecimal(59)),
                                RoundOption = (vSQLReader.IsDBNull(60) ? 0 : vSQLReader.GetInt32(60))
                            };
                        }

                        // GroupCode and VenueReference go through the auto-property setters, so
                        // they are replaced on every successful load.
                        GroupCode = Utils.SQLGetString(vSQLReader, 61);
                        VenueReference = Utils.SQLGetString(vSQLReader, 62);

                        mCreditLimit = Utils.SQLGetDecimal(vSQLReader, 63);
                        mHasCreditLimit = Utils.SQLGetBoolean(vSQLReader, 64);

                        vResult = true;
                    }
                    // The reader and connection are closed before contacts are loaded, so
                    // GetContacts opens its own connection instead of nesting inside this one.
                    vSQLReader.Close();
                    vSQLConnection.Close();

                    // Contacts are fetched only when a row was found, they were asked for, and the
                    // id read back is positive. In every other case AccountContacts keeps its
                    // previous value.
                    if ((vResult) && (pLoadContacts) && (this.mAccountID > 0))
                    {
                        this.mAccountContacts = SdlAccount.GetContacts(this.mAccountID);
                    }
                }
                catch (Exception vException)
                {
                    // Closing here is needed because the reader may still be open. The using block
                    // then disposes the connection as well.
                    vSQLConnection.Close();
                    throw new Exception("SdlAccount : Error in Accounts table, could not load Account (" + accountID.ToString() + ")'s details...", vException);
                }
                return vResult;
            }
        }
        #endregion load from database

        #region "save to database"
        /// <summary>
        /// Returns false with a ValidationError in error when the name is null or empty, and
        /// touches no table in that case. Otherwise error stays null and the result of save is
        /// returned: true when the INSERT or UPDATE changed at least one row.
        /// </summary>
        public bool Save(int pActiveUserID, out object error)
        {
            error = null;

            // Only the name is validated here. Duplicate names or account numbers are checked
            // separately through CheckIfAccountNameExist and CheckAccountExists.
            if (string.IsNullOrEmpty(name))
            {
                error = new ValidationError<string, string>(SBase.SdlResources.getValue("strNoName"), SBase.SdlResources.getValue("strAccounts"));
                return false;
            }

            return this.save("", -1, pActiveUserID);
        }

        /// <summary>
        /// Writes every field in one INSERT or UPDATE, chosen by whether mAccountID is positive.
        /// After an update that changed a row it logs field changes, and it always refreshes the
        /// account cache. Any failure is rethrown wrapped, with the account id in the message.
        /// </summary>
        private bool save(string linkTableName, int linkToID, int pActiveUserID)
        {
            var vResult = false;
            string vSqlStr;
            SqlCommand vSQLCommand;

            var vIsNew = false;

            try
            {
                // The constructor calls initialise, so this copy starts from venue defaults and id
                // -1. It is only filled from the table on the update path, where it serves as the
                // before-image for doActivityLogs.
                SdlAccount vOldAccount = new SdlAccount();

                if (this.mAccountID <= 0)
                {
                    vIsNew = true;

                    // The new id comes from the application sequence and is assigned to the object
                    // before the INSERT runs. AccountID is listed explicitly in the INSERT rather
                    // than generated by the table.
                    this.mAccountID = SdlSequence.GetNextValue("SdAccounts");

                    // The column list and the VALUES list that follows must stay in the same order
                    // and length. The parameters themselves are bound by name, so the order of the
                    // Parameters.Add calls does not matter.
                    vSqlStr = "INSERT INTO " + SdlCache.GetSharedTableName("SdAccounts") + " ( AccountTypeID,CountryID,Name,Description,VATRegNo,CompanyRegNo,Comment,Email,AddrWebURL,RedFlag,CCardID,BankID,IsActive,IsDebtor,IsCreditor,BlockPos,DepositRequired,AccountNumber,ContactID" + SdlCache.GetFieldName(",RateNameID") + SdlCache.GetFieldName(",RealTime_RateNameID") + ",VenueID,Taxed,CompanyName,MerchantNumber,WebGUIDno,TelNumberCell,TelNumberWork,FaxNumberWork,AddressPostalAddress,AddressPostalProv,AddressPostalCode,AddressPostalCity,AddressPostalCntryID,AddressWorkAddress,AddressWorkProv,AddressWorkCode,AddressWorkCity,AddressWorkCntryID,SpecialAutoDisplay,SpecialText" + SdlCache.GetFieldName(",Responsible_UserID") + ",CCardTypeID,CCardNumber,CCardHolderName,CCardCVVCode,CCardExpMonth,CCardExpYear,BankAccountTypeID,BankName,BankBranchName,BankBranchCode,BankAccountHolder,BankAccountNumber,BankSwiftCode,AccountID,PosAccIsActive" + SdlCache.GetFieldName(",PosAccRateNameID") + ", PosAccUseCostPrice, PosAccPercIncrement, PosAccRoundOption, GroupCode, VenueReference, CreditLimit , HasCreditLimit ";
                    vSqlStr += ") VALUES ( @AccountTypeID,@CountryID,@Name,@Description,@VATRegNo,@CompanyRegNo,@Comment,@Email,@AddrWebURL,@RedFlag,@CCardID,@BankID,@IsActive,@IsDebtor,@IsCreditor,@BlockPos,@DepositRequired,@AccountNumber,@ContactID,@RateNameID,@RealTime_RateNameID,@VenueID,@Taxed,@CompanyName,@MerchantNumber,@WebGUIDno,@TelNumberCell,@TelNumberWork,@FaxNumberWork,@AddressPostalAddress,@AddressPostalProv,@AddressPostalCode,@AddressPostalCity,@AddressPostalCntryID,@AddressWorkAddress,@AddressWorkProv,@AddressWorkCode,@AddressWorkCity,@AddressWorkCntryID,@SpecialAutoDisplay,@SpecialText,@Responsible_UserID,@CCardTypeID,@CCardNumber,@CCardHolderName,@CCardCVVCode,@CCardExpMonth,@CCardExpYear,@BankAccountTypeID,@BankName,@BankBranchName,@BankBranchCode,@BankAccountHolder,@BankAccountNumber,@BankSwiftCode,@AccountID,@PosAccIsActive,@PosAccRateNameID,@PosAccUseCostPrice, @PosAccPercIncrement, @PosAccRoundOption,@GroupCode,@VenueReference,@CreditLimit ,@HasCreditLimit )";
                }
                else
                {
                    // The stored row is read before it is overwritten. A failure here is only
                    // logged, so the update still proceeds; if the copy's id stays at -1,
                    // doActivityLogs returns without writing any entries.
                    try { vOldAccount.Load(this.mAccountID, false); } catch (Exception vEx) { Utils.WriteLog(vEx, Utils.LogType.Error); }

                    // Every column is overwritten, including those the UI may not show, such as
                    // IsDebtor, IsCreditor and the PosAcc columns. Fields must therefore hold the
                    // loaded values before saving, or stored data is replaced by defaults.
                    vSqlStr = "UPDATE " + SdlCache.GetSharedTableName("SdAccounts") + " SET AccountTypeID = @AccountTypeID,CountryID=@CountryID,Name=@Name,Description=@Description,VATRegNo=@VATRegNo,CompanyRegNo=@CompanyRegNo,Comment=@Comment,Email=@Email,AddrWebURL=@AddrWebURL,RedFlag=@RedFlag,CCardID=@CCardID,BankID=@BankID,IsActive=@IsActive,IsDebtor=@IsDebtor,IsCreditor=@IsCreditor,BlockPos=@BlockPos,DepositRequired=@DepositRequired,AccountNumber=@AccountNumber,ContactID=@ContactID," + SdlCache.GetFieldName("RateNameID") + "=@RateNameID," + SdlCache.GetFieldName("RealTime_RateNameID") + "=@RealTime_RateNameID,VenueID=@VenueID,Taxed=@Taxed,CompanyName=@CompanyName,MerchantNumber=@MerchantNumber,WebGUIDno=@WebGUIDno,TelNumberCell=@TelNumberCell,TelNumberWork=@TelNumberWork,FaxNumberWork=@FaxNumberWork,AddressPostalAddress=@AddressPostalAddress,AddressPostalProv=@AddressPostalProv,AddressPostalCode=@AddressPostalCode,AddressPostalCity=@AddressPostalCity,AddressPostalCntryID=@AddressPostalCntryID,AddressWorkAddress=@AddressWorkAddress,AddressWorkProv=@AddressWorkProv,AddressWorkCode=@AddressWorkCode,AddressWorkCity=@AddressWorkCity,AddressWorkCntryID=@AddressWorkCntryID,SpecialAutoDisplay=@SpecialAutoDisplay,SpecialText=@SpecialText," + SdlCache.GetFieldName("Responsible_UserID") + "=@Responsible_UserID,CCardTypeID=@CCardTypeID,CCardNumber=@CCardNumber,CCardHolderName=@CCardHolderName,CCardCVVCode=@CCardCVVCode,CCardExpMonth=@CCardExpMonth,CCardExpYear=@CCardExpYear,BankAccountTypeID=@BankAccountTypeID,BankName=@BankName,BankBranchName=@BankBranchName,BankBranchCode=@BankBranchCode,BankAccountHolder=@BankAccountHolder,BankAccountNumber=@BankAccountNumber,BankSwiftCode=@BankSwiftCode,PosAccIsActive=@PosAccIsActive , " + SdlCache.GetFieldName("PosAccRateNameID") + "=@PosAccRateNameID, PosAccUseCostPrice=@PosAccUseCostPrice, PosAccPercIncrement=@PosAccPercIncrement, PosAccRoundOption=@PosAccRoundOption,GroupCode=@GroupCode ,VenueReference=@VenueReference ,CreditLimit=@CreditLimit ,HasCreditLimit=@HasCreditLimit " +
                              " WHERE AccountID=@AccountID";
                }

                using (SqlConnection vSQLConnection = Utils.newConnection())
                {
                    using (vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection))
                    {
                        // The INSERT and the UPDATE share these parameters. Each text value passes
                        // through Tables.SQLStringParm with its table and column names, and ids
                        // pass through Utils.SQLSetIdParm.
                        vSQLCommand.Parameters.Add("@AccountTypeID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mAccountTypeID);
                        vSQLCommand.Parameters.Add("@CountryID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mCountryID);
                        vSQLCommand.Parameters.Add("@Name", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "Name", this.mName, false);
                        vSQLCommand.Parameters.Add("@Description", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "Description", this.mDescription, true);
                        vSQLCommand.Parameters.Add("@VATRegNo", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "VATRegNo", this.mVATRegNo, true);
                        vSQLCommand.Parameters.Add("@CompanyRegNo", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "CompanyRegNo", this.mCompanyRegNo, true);
                        vSQLCommand.Parameters.Add("@Comment", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "Comment", this.mComment, true);
                        vSQLCommand.Parameters.Add("@Email", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "Email", this.mEmailAddress, true);
                        vSQLCommand.Parameters.Add("@AddrWebURL", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "AddrWebURL", this.mAddrWebURL, true);
                        vSQLCommand.Parameters.Add("@RedFlag", System.Data.SqlDbType.Bit).Value = this.mRedFlag;
                        vSQLCommand.Parameters.Add("@CCardID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mCCardID);
                        vSQLCommand.Parameters.Add("@BankID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mBankID);
                        vSQLCommand.Parameters.Add("@IsActive", System.Data.SqlDbType.Bit).Value = this.mIsActive;
                        vSQLCommand.Parameters.Add("@IsDebtor", System.Data.SqlDbType.Bit).Value = this.mIsDebtor;
                        vSQLCommand.Parameters.Add("@IsCreditor", System.Data.SqlDbType.Bit).Value = this.mIsCreditor;
                        vSQLCommand.Parameters.Add("@BlockPos", System.Data.SqlDbType.Bit).Value = this.mBlockPos;
                        // The float is widened to double to match the Real parameter. For example,
                        // 12.5f is passed as 12.5.
                        vSQLCommand.Parameters.Add("@DepositRequired", System.Data.SqlDbType.Real).Value = (double)this.mDepositPercentage;
                        vSQLCommand.Parameters.Add("@AccountNumber", System.Data.SqlDbType.VarChar).Value = Utils.SQLStringPar(this.mAccountNumber, true);
                        vSQLCommand.Parameters.Add("@ContactID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mDefaultContactID);
                        vSQLCommand.Parameters.Add("@RateNameID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(mDefaultRateNameID);
                        vSQLCommand.Parameters.Add("@RealTime_RateNameID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(mRealTimeRateNameID);
                        vSQLCommand.Parameters.Add("@VenueID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mVenueID);
                        vSQLCommand.Parameters.Add("@Taxed", System.Data.SqlDbType.Bit).Value = this.mTaxed;
                        vSQLCommand.Parameters.Add("@CompanyName", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "CompanyName", this.mCompanyName, true);
                        vSQLCommand.Parameters.Add("@MerchantNumber", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "MerchantNumber", this.mMerchantNumber, true);
                        vSQLCommand.Parameters.Add("@WebGUIDno", System.Data.SqlDbType.UniqueIdentifier).Value = this.mWebGUID;
                        vSQLCommand.Parameters.Add("@TelNumberCell", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "TelNumberCell", mCellNo, true);
                        vSQLCommand.Parameters.Add("@TelNumberWork", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "TelNumberWork", mTelNo, true);
                        vSQLCommand.Parameters.Add("@FaxNumberWork", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "FaxNumberWork", mFaxNo, true);
                        vSQLCommand.Parameters.Add("@AddressPostalAddress", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "AddressPostalAddress", mAddressPostalAddress, true);
                        vSQLCommand.Parameters.Add("@AddressPostalProv", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "AddressPostalProv", mAddressPostalProv, true);
                        vSQLCommand.Parameters.Add("@AddressPostalCode", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "AddressPostalCode", mAddressPostalCode, true);
                        vSQLCommand.Parameters.Add("@AddressPostalCity", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "AddressPostalCity", mAddressPostalCity, true);
                        vSQLCommand.Parameters.Add("@AddressPostalCntryID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mAddressPostalCntryID);
                        vSQLCommand.Parameters.Add("@AddressWorkAddress", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "AddressWorkAddress", mAddressWorkAddress, true);
                        vSQLCommand.Parameters.Add("@AddressWorkProv", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "AddressWorkProv", mAddressWorkProv, true);
                        vSQLCommand.Parameters.Add("@AddressWorkCode", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "AddressWorkCode", mAddressWorkCode, true);
                        vSQLCommand.Parameters.Add("@AddressWorkCity", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "AddressWorkCity", mAddressWorkCity, true);
                        vSQLCommand.Parameters.Add("@AddressWorkCntryID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mAddressWorkCntryID);
                        vSQLCommand.Parameters.Add("@SpecialAutoDisplay", System.Data.SqlDbType.Bit).Value = this.mSpecialAutoDisplay;
                        vSQLCommand.Parameters.Add("@SpecialText", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "SpecialText", mSpecialText, true);
                        vSQLCommand.Parameters.Add("@Responsible_UserID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mResponsibleUserID);
                        vSQLCommand.Parameters.Add("@CCardTypeID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mCCardTypeID);
                        vSQLCommand.Parameters.Add("@CCardNumber", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "CCardNumber", this.mCCardNumber, true);
                        vSQLCommand.Parameters.Add("@CCardHolderName", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "CCardHolderName", this.mCCardHolderName, true);
                        // The card's security code is never stored: the column is written empty.
                        vSQLCommand.Parameters.Add("@CCardCVVCode", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "CCardCVVCode", string.Empty, true);
                        vSQLCommand.Parameters.Add("@CCardExpMonth", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mCCardExpMonth);
                        vSQLCommand.Parameters.Add("@CCardExpYear", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mCCardExpYear);
                        vSQLCommand.Parameters.Add("@BankAccountTypeID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mBankAccountTypeID);
                        vSQLCommand.Parameters.Add("@BankName", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "BankName", this.mBankName, true);
                        vSQLCommand.Parameters.Add("@BankBranchName", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "BankBranchName", this.mBankBranchName, true);
                        vSQLCommand.Parameters.Add("@BankBranchCode", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "BankBranchCode", this.mBankBranchCode, true);
                        vSQLCommand.Parameters.Add("@BankAccountHolder", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "BankAccountHolder", this.mBankAccountHolder, true);
                        vSQLCommand.Parameters.Add("@BankAccountNumber", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "BankAccountNumber", this.mBankAccountNumber, true);
                        vSQLCommand.Parameters.Add("@BankSwiftCode", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "BankSwiftCode", this.mBankSwiftCode, true);
                        vSQLCommand.Parameters.Add("@AccountID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(this.mAccountID);

                        vSQLCommand.Parameters.Add("@PosAccIsActive", System.Data.SqlDbType.Bit).Value = this.mStaffPosAccount.IsActive;
                        // Both branches are cast to object because a conditional expression needs
                        // one common type. With UseCostPrice the literal -1 is stored; otherwise
                        // the struct's RateNameID goes through SQLSetIdParm.
                        vSQLCommand.Parameters.Add("@PosAccRateNameID", System.Data.SqlDbType.Int).Value = ((mStaffPosAccount.UseCostPrice) ? (object)(-1) : (object)Utils.SQLSetIdParm(this.mStaffPosAccount.RateNameID));
                        vSQLCommand.Parameters.Add("@PosAccUseCostPrice", System.Data.SqlDbType.Bit).Value = mStaffPosAccount.UseCostPrice;
                        // Percentage is a double and goes into a Money parameter, so the value
                        // stored in the table is limited to Money's scale.
                        vSQLCommand.Parameters.Add("@PosAccPercIncrement", System.Data.SqlDbType.Money).Value = mStaffPosAccount.Percentage;
                        vSQLCommand.Parameters.Add("@PosAccRoundOption", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(mStaffPosAccount.RoundOption);

                        vSQLCommand.Parameters.Add("@GroupCode", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "GroupCode", GroupCode, true);
                        vSQLCommand.Parameters.Add("@VenueReference", System.Data.SqlDbType.VarChar).Value = Tables.SQLStringParm("SdAccounts", "VenueReference", VenueReference, true);

                        vSQLCommand.Parameters.Add("@CreditLimit", System.Data.SqlDbType.Money).Value = mCreditLimit;
                        vSQLCommand.Parameters.Add("@HasCreditLimit", System.Data.SqlDbType.Bit).Value = mHasCreditLimit;

                        vSQLConnection.Open();
                        // ExecuteNonQuery returns the number of affected rows. An UPDATE whose
                        // AccountID no longer exists returns 0, so vResult is false and no
                        // activity is logged.
                        vResult = vSQLCommand.ExecuteNonQuery() > 0;
                    }
                }
                // Only updates are logged, because a new account has no earlier state to compare
                // against.
                if ((!vIsNew) && (vResult)) this.doActivityLogs(vOldAccount, pActiveUserID);
                // Runs after every save, including one that changed no row, so cached lookups such
                // as GetName and IsTaxable see the saved name, Taxed flag and deposit.
                Reload();
            }
            catch (Exception vException)
            {
                throw new Exception("Error updating Account " + this.mAccountID.ToString(), vException);
            }
            return vResult;
        }

        /// <summary>
        /// Writes one activity entry per changed field, comparing the stored copy with this object.
        /// It covers only name, account number, tax and company registration numbers, email, both
        /// addresses, tel and cell numbers and the responsible user; other fields change without an
        /// entry. Any error is logged and swallowed, so logging can never make a save fail.
        /// </summary>
        private void doActivityLogs(SdlAccount pOldAccount, int pActiveUserID)
        {
            try
            {
                // Skips logging when the before-image was never loaded (id 0 or below) or when no
                // acting user was given.
                if ((pOldAccount.accountID <= 0) || (pActiveUserID <= 0))
                {
                    return;
                }
                // The string != operator compares ordinally, so a change only in letter case, such
                // as "acme" to "Acme", is logged.
                if (pOldAccount.name != this.name)
                {
                    SdlActivityLog.AddActivity("User changed account's name from '" + pOldAccount.name + "' to '" + this.name + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.AccountNumber != this.AccountNumber)
                {
                    SdlActivityLog.AddActivity("User changed account's account number from '" + pOldAccount.AccountNumber + "' to '" + this.AccountNumber + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.mVATRegNo != this.mVATRegNo)
                {
                    SdlActivityLog.AddActivity("User changed account's tax reg number from '" + pOldAccount.mVATRegNo + "' to '" + this.mVATRegNo + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.mCompanyRegNo != this.mCompanyRegNo)
                {
                    SdlActivityLog.AddActivity("User changed account's company reg number from '" + pOldAccount.mCompanyRegNo + "' to '" + this.mCompanyRegNo + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.emailAddress != this.emailAddress)
                {
                    SdlActivityLog.AddActivity("User changed account's email address from '" + pOldAccount.emailAddress + "' to '" + this.emailAddress + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.AddressPostalAddress != this.AddressPostalAddress)
                {
                    SdlActivityLog.AddActivity("User changed account's postal address from '" + pOldAccount.AddressPostalAddress + "' to '" + this.AddressPostalAddress + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.AddressPostalCity != this.AddressPostalCity)
                {
                    SdlActivityLog.AddActivity("User changed account's postal address city from '" + pOldAccount.AddressPostalCity + "' to '" + this.AddressPostalCity + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                // Countries are compared by their resolved names, so two different ids that
                // resolve to the same name produce no entry.
                if (pOldAccount.AddressPostalCntry != this.AddressPostalCntry)
                {
                    SdlActivityLog.AddActivity("User changed account's postal address country from '" + pOldAccount.AddressPostalCntry + "' to '" + this.AddressPostalCntry + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.AddressPostalProv != this.AddressPostalProv)
                {
                    SdlActivityLog.AddActivity("User changed account's postal address province from '" + pOldAccount.AddressPostalProv + "' to '" + this.AddressPostalProv + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.AddressPostalCode != this.AddressPostalCode)
                {
                    SdlActivityLog.AddActivity("User changed account's postal address code from '" + pOldAccount.AddressPostalCode + "' to '" + this.AddressPostalCode + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.AddressWorkAddress != this.AddressWorkAddress)
                {
                    SdlActivityLog.AddActivity("User changed account's work address from '" + pOldAccount.AddressWorkAddress + "' to '" + this.AddressWorkAddress + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.AddressWorkCity != this.AddressWorkCity)
                {
                    SdlActivityLog.AddActivity("User changed account's work address city from '" + pOldAccount.AddressWorkCity + "' to '" + this.AddressWorkCity + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.AddressWorkCntry != this.AddressWorkCntry)
                {
                    SdlActivityLog.AddActivity("User changed account's work address country from '" + pOldAccount.AddressWorkCntry + "' to '" + this.AddressWorkCntry + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.AddressWorkProv != this.AddressWorkProv)
                {
                    SdlActivityLog.AddActivity("User changed account's work address province from '" + pOldAccount.AddressWorkProv + "' to '" + this.AddressWorkProv + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.AddressWorkCode != this.AddressWorkCode)
                {
                    SdlActivityLog.AddActivity("User changed account's work address code from '" + pOldAccount.AddressWorkCode + "' to '" + this.AddressWorkCode + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.telNo != this.telNo)
                {
                    SdlActivityLog.AddActivity("User changed account's tel number from '" + pOldAccount.telNo + "' to '" + this.telNo + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                if (pOldAccount.cellNo != this.cellNo)
                {
                    SdlActivityLog.AddActivity("User changed account's cell number from '" + pOldAccount.cellNo + "' to '" + this.cellNo + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
                // Both user ids are looked up in the cached user list in a single pass.
                if (pOldAccount.ResponsibleUserID != ResponsibleUserID)
                {
                    // When SdlCache.Users is null the list stays null, and both names in the
                    // message stay empty.
                    List<SdlUser> vUsers = (SdlCache.Users == null ? null : SdlCache.Users.FindAll(U => (U.UserID == pOldAccount.ResponsibleUserID || U.UserID == ResponsibleUserID)));
                    string vOldUserName = "", vNewUserName = "";
                    if (vUsers != null && vUsers.Count > 0)
                    {
                        for (int i = 0; i < vUsers.Count; i++)
                        {
                            // A user missing from the cache leaves its name empty. Example: old id
                            // 5 is absent and new id 9 is found, so the entry reads "from '' to
                            // 'First Last'".
                            if (vUsers[i].UserID == pOldAccount.ResponsibleUserID) vOldUserName = vUsers[i].Firstname + " " + vUsers[i].Lastname;
                            if (vUsers[i].UserID == ResponsibleUserID) vNewUserName = vUsers[i].Firstname + " " + vUsers[i].Lastname;
                        }
                    }
                    SdlActivityLog.AddActivity("User changed account's responsible person from '" + vOldUserName + "' to '" + vNewUserName + "'", Enums.ActivityCategory.Account, mAccountID, pActiveUserID);
                }
            }
            catch (Exception vEx)
            {
                Utils.WriteLog(vEx, Utils.LogType.Error);
            }
        }
        #endregion save to database

        /// <summary>
        /// Returns true only when the account is active, a debtor, not blocked from POS and has a
        /// credit limit switched on, and the remaining credit is less than pTotal. Example: limit
        /// 1000, current balance 800 and total 250 gives 1000 - 800 = 200, and 200 &lt; 250, so the
        /// result is true.
        /// </summary>
        public static bool CreditLimitExceeded(int pAccID, decimal pTotal)
        {
            // An account that fails any of these filters returns no row, so the method falls
            // through and returns false, meaning not exceeded.
            string vSqlStr = "SELECT CreditLimit, HasCreditLimit FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE BlockPos=" + Utils.SQLBoolean(false) + " AND IsDebtor=" + Utils.SQLBoolean(true) + " AND IsActive=" + Utils.SQLBoolean(true) + " AND AccountID=" + pAccID.ToString();

            decimal currDebtorBalance = 0.0M;
            // The balance comes from the first entry of the debtor ageing list. With no entries
            // the balance counts as 0, so the whole limit is available.
            var vDebtorsAgeging = SdhDebtor.GetDebtorAgeingDebtor(pAccID);
            if (vDebtorsAgeging != null && vDebtorsAgeging.Count > 0) currDebtorBalance = vDebtorsAgeging[0].balance;

            try
            {
                using (SqlConnection vConnection = Utils.newConnection())
                {
                    using (SqlCommand vSQLCommand = new SqlCommand(vSqlStr, vConnection))
                    {
                        vConnection.Open();
                        using (SqlDataReader vReader = vSQLCommand.ExecuteReader())
                        {
                            // At most one row is examined: a row without a credit limit breaks out
                            // and leads to false, and a row with one returns the comparison
                            // directly.
                            while (vReader.Read())
                            {
                                decimal vCreditLimit = Utils.SQLGetDecimal(vReader, 0);
                                bool vHasCreditLimit = Utils.SQLGetBoolean(vReader, 1);
                                if (!vHasCreditLimit)
                                {
                                    break;
                                }
                                else
                                {
                                    //We do have a credit limit.  Check to see if it will be exceeded, then return if so
                                    return ((vCreditLimit - currDebtorBalance) < pTotal);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception vException)
            {
                throw new Exception("SdlAccount : Could not get account names", vException);
            }
            return false;
        }

        /// <summary>
        /// Detaches a contact from an account and returns false only when either id is 0 or below.
        /// Otherwise it returns true regardless of how many rows the updates changed.
        /// </summary>
        public static bool RemoveContact(int pAccountID, int pContactID)
        {
            if ((pContactID <= 0) || (pAccountID <= 0)) return false;

            string vSqlStr = String.Empty;
            // The account is loaded before any change, so its stored default contact id can be
            // compared with pContactID afterwards.
            SdlAccount vOldAccount = new SdlAccount(pAccountID);
            try
            {
                // The contact's AccountID is set to the value Utils.SQLSetIdStr gives for -1, the
                // same id this class uses for unset.
                vSqlStr = "UPDATE " + SdlCache.GetSharedTableName("SdContacts") + " SET AccountID=" + Utils.SQLSetIdStr(-1) + " WHERE ContactID = " + pContactID.ToString();
                using (var vConnection = Utils.newConnection())
                {
                    using (var vSQLCommand = new SqlCommand(vSqlStr, vConnection))
                    {
                        vConnection.Open();
                        vSQLCommand.ExecuteNonQuery();
                    }
                }

                // When the removed contact was the account's default, the account's ContactID is
                // cleared as well. This runs on a second connection, with no transaction tying it
                // to the first update.
                if (pContactID == vOldAccount.defaultContactID)
                {
                    vSqlStr = "UPDATE  " + SdlCache.GetSharedTableName("SdAccounts") + " SET ContactID=" + Utils.SQLSetIdStr(-1) + " WHERE AccountID = " + vOldAccount.accountID.ToString();
                    using (var vConnection = Utils.newConnection())
                    {
                        using (var vSQLCommand = new SqlCommand(vSqlStr, vConnection))
                        {
                            vConnection.Open();
                            vSQLCommand.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception vException)
            {
                throw new Exception("SdlAccount : Could not remove account contact", vException);
            }
            return true;
        }

        /// <summary>
        /// Links the contact to the account and returns true when the contact row was updated. It
        /// does not change the account's default contact.
        /// </summary>
        public static bool AddContact(int pAccountID, int pContactID)
        {
            if ((pContactID <= 0) || (pAccountID <= 0)) return false;

            var vResult = false;
            string vSqlStr = String.Empty;
            SdlAccount vOldAccount = new SdlAccount(pAccountID);
            try
            {
                vSqlStr = "UPDATE " + SdlCache.GetSharedTableName("SdContacts") + " SET AccountID=" + Utils.SQLSetIdStr(pAccountID) + " WHERE ContactID = " + pContactID.ToString();
                using (var vConnection = Utils.newConnection())
                {
                    using (var vSQLCommand = new SqlCommand(vSqlStr, vConnection))
                    {
                        vConnection.Open();
                        vResult = vSQLCommand.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception vException)
            {
                throw new Exception("SdlAccount : Could not add account contact", vException);
            }
            return vResult;
        }

        /// <summary>
        /// Returns an SdlContact built from the chosen contact id, or built from -1 when pAccountID
        /// is negative or no contact is found. Query failures are rethrown wrapped, with the
        /// account id in the message.
        /// </summary>
        public static SdlContact GetMainContact(int pAccountID)
        {
            int vContactID = -1;
            string vSqlStr;
            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();
            if (pAccountID >= 0)
            {
                try
                {
                    // The declared @AccContactID variable holds pAccountID, and @IsActive holds
                    // the true value from Utils.SQLBoolean. Every subquery below reads these two
                    // variables.
                    vSqlStr = "DECLARE @AccContactID AS INT, @IsActive AS BIT " + "SET @AccContactID = " + pAccountID.ToString() + "; " + "SET @IsActive = " + Utils.SQLBoolean(true) + ";";
                    // The CASE picks the account's own ContactID when it is non-NULL and greater
                    // than 0.
                    vSqlStr += " SELECT CASE WHEN (((SELECT Y.ContactID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " AS Y WHERE Y.AccountID = @AccContactID) IS NOT NULL) AND " +
                               " ((SELECT X.ContactID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " AS X WHERE X.AccountID = @AccContactID) > 0))";
                    vSqlStr += " THEN (SELECT Z.ContactID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " AS Z WHERE Z.AccountID = @AccContactID)";
                    // Otherwise it takes one active contact linked to the account. There is no
                    // ORDER BY, so with several active contacts which one is returned is up to the
                    // database.
                    vSqlStr += " ELSE (SELECT TOP 1 Z.ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + " AS Z WHERE Z.AccountID = @AccContactID AND Z.IsActive = @IsActive)";
                    vSqlStr += " END";
                    vSQLConnection.Open();
                    var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
                    vSQLReader = vSQLCommand.ExecuteReader();
                    if (vSQLReader.Read())
                    {
                        vContactID = Utils.SQLGetId(vSQLReader, 0);
                    }
                    vSQLReader.Close();
                    vSQLConnection.Close();
                }
                catch (Exception vException)
                {
                    vSQLConnection.Close();
                    throw new Exception("Error getting main contact for account " + pAccountID.ToString(), vException);
                }
            }
            return new SdlContact(vContactID);
        }

        /// <summary>
        /// Returns the ids of the account's active contacts, or an empty list when pAccountID is
        /// negative.
        /// </summary>
        public static List<int> GetContactIDs(int pAccountID)
        {
            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();
            var vResult = new List<int>();
            if (pAccountID >= 0)
            {
                string vSqlStr = "SELECT ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE AccountID = " + pAccountID.ToString() + " AND IsActive=" + Utils.SQLBoolean(true);
                vSQLConnection.Open();
                var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
                vSQLReader = vSQLCommand.ExecuteReader();
                while (vSQLReader.Read())
                {
                    vResult.Add(Utils.SQLGetId(vSQLReader, 0));
                }
                vSQLReader.Close();
                vSQLConnection.Close();
            }
            return vResult;
        }

        /// <summary>
        /// Builds one summary row per contact from GetContacts. The contact's work address and its
        /// CountryID supply the address and country columns.
        /// </summary>
        public static List<AccountContactDetails> GetContactDetails(int pAccountID)
        {
            var vResult = new List<AccountContactDetails>();
            var vContacts = GetContacts(pAccountID);
            foreach (var vContact in vContacts)
            {
                // GetName is called for every contact, but it only queries the table when the id
                // is missing from the cache.
                vResult.Add(new AccountContactDetails
                {
                    AccountID = pAccountID,
                    AccountName = SdlAccount.GetName(pAccountID),
                    ContactID = vContact.ContactID,
                    ContactName = vContact.Firstname + " " + vContact.Lastname,
                    ContactEmail = vContact.EmailAddress,
                    ContactTelNo = vContact.TelNumberWork,
                    ContactMobile = vContact.TelNumberCell,
                    ContactFax = vContact.FaxNumberWork,
                    ContactCountry = SdlCountries.getName(vContact.CountryID),
                    ContactProv = vContact.AddressWorkProv,
                    ContactCity = vContact.AddressWorkCity,
                    ContactAddress = vContact.AddressWorkAddress,
                    ContactCode = vContact.AddressWorkCode
                });
            }
            return vResult;
        }

        /// <summary>
        /// Passes a WHERE clause on the contacts table's AccountID to SdlContact.Load and returns
        /// whatever list that produces.
        /// </summary>
        public static List<SdlContact> GetContacts(int pAccountID)
        {
            return new SdlContact().Load("WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".AccountID=" + pAccountID.ToString());
        }

        /// <summary>
        /// Narrows the contacts to those whose first and last name joined by one space equal
        /// pBookedByContactPerson exactly. Single quotes are doubled for the SQL literal, so
        /// "O'Neil" is sent as 'O''Neil', and a null name is sent as ''.
        /// </summary>
        public static List<SdlContact> GetContacts(int pAccountID, string pBookedByContactPerson)
        {
            var vResult = new SdlContact();

            var vTableName = SdlCache.GetSharedTableName("SdContacts");
            return vResult.Load("WHERE " + vTableName + ".AccountID=" + pAccountID.ToString() + " and ((" + vTableName + ".Firstname + ' ' + " + vTableName + ".Lastname) = '" + (pBookedByContactPerson ?? "").Replace("'", "''") + "')");
        }

        /// <summary>
        /// Checks the cached list, loading it first when it is null. A null list after that reload,
        /// which means an empty table, gives false.
        /// </summary>
        public static bool CheckIfAccountNameExist(string pAccountName, int pAccountID = -1)
        {
            if (SdlCache.Accounts == null)
            {
                SdlAccount.Reload();
            }
            // The comparison ignores case through ToLower on both sides. An account is never
            // compared with itself when pAccountID is positive: checking "Acme" for account 12
            // ignores account 12's own row.
            var vResult =
                SdlCache.Accounts != null
                ? SdlCache.Accounts.Any(X => (pAccountID <= 0 || pAccountID != X.mAccountID) && X.mName.ToLower() == pAccountName.ToLower())
                : false;
            return vResult;
        }

        /// <summary>
        /// Returns the cached name of the account, reloading the cache once when the id is not
        /// found. An unknown id gives an empty string.
        /// </summary>
        public static string GetName(int accountID)
        {
            return getName(accountID, true);
        }

        private static string getName(int accountID, bool pReload)
        {
            bool vFound = false;
            string vAccountName = "";

            if (SdlCache.Accounts == null)
            {
                SdlAccount.GetAccountsStruct();
            }

            if (SdlCache.Accounts != null)
            {
                // A linear search that stops at the first entry with the same id.
                foreach (AccountsStruct vAccStruct in SdlCache.Accounts)
                {
                    if (vAccStruct.mAccountID == accountID)
                    {
                        vFound = true;
                        vAccountName = vAccStruct.mName;
                        break;
                    }
                }
            }

            //This function returns a blank name if the account does not exist - it doesn't check to see if the account
            //actually has a blank name.  It may seem odd to check for vAccountID > 0, but on the SdlSearchAccount control
            //the AccountID will most likely be -1 if we have entered a new account, resulting in an endless recursive loop
            //and a stack overflow
            if (pReload && accountID > 0 && !vFound)
            {
                //If we failed to find the account we reload all the cache to look for it again.  This is in case the account was added after the cache was created
                SdlAccount.Reload();
                //Then we call this function recursively again with reload flag set to false - all that will be different is that this function will look for the account in the new
                //cache.
                vAccountName = getName(accountID, false);
            }
            return vAccountName;
        }

        /// <summary>
        /// Reads the flag straight from the table. A missing row, a NULL or false all give false.
        /// </summary>
        public static bool GetSpecialAutoDisplay(int accountID)
        {
            bool vSpecialAutoDisplay = false;
            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();

            string vTableName = SdlCache.GetSharedTableName("SdAccounts");
            string vSqlStr = "SELECT SpecialAutoDisplay FROM " + vTableName + " WHERE " + vTableName + ".AccountID=" + accountID.ToString();
            vSQLConnection.Open();
            var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
            vSQLReader = vSQLCommand.ExecuteReader();
            if (vSQLReader.Read())
            {
                vSpecialAutoDisplay = ((vSQLReader.IsDBNull(0)) || (vSQLReader.GetBoolean(0) == false)) ? false : true;
            }
            vSQLReader.Close();
            vSQLConnection.Close();
            return vSpecialAutoDisplay;
        }

        /// <summary>
        /// Reads the text straight from the table. A missing row or NULL gives an empty string.
        /// </summary>
        public static string GetSpecialText(int accountID)
        {
            string vSpecialText = "";
            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();

            string vTableName = SdlCache.GetSharedTableName("SdAccounts");
            string vSqlStr = "SELECT SpecialText FROM " + vTableName + " WHERE " + vTableName + ".AccountID=" + accountID.ToString();
            vSQLConnection.Open();
            var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
            vSQLReader = vSQLCommand.ExecuteReader();
            if (vSQLReader.Read())
            {
                vSpecialText = (vSQLReader.IsDBNull(0) ? "" : vSQLReader.GetString(0));
            }
            vSQLReader.Close();
            vSQLConnection.Close();
            return vSpecialText;
        }

        /// <summary>
        /// True when another account, meaning any row whose id differs from pAccountID, already
        /// uses this account number. Rows with a NULL AccountNumber never match the equality test.
        /// Quotes in the number are doubled before it is put into the filter.
        /// </summary>
        public static bool CheckAccountExists(int pAccountID, string pAccountNumber)
        {
            return (Utils.CountRows(SdlCache.GetSharedTableName("SdAccounts"), "WHERE AccountID<>" + pAccountID.ToString() + " AND AccountNumber='" + (pAccountNumber ?? "").Replace("'", "''") + "'") > 0);
        }

        /// <summary>
        /// Returns the rate name marked as the account's default in SdlAgentRates. It falls back to
        /// the venue's DefaultReservationRateNameID when pAccountID is 0 or below, when no row is
        /// flagged, or when the flagged id is 0 or below.
        /// </summary>
        public static int GetDefaultReservationRateNameID(int pAccountID)
        {
            int vRateNameID = -1;

            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();

            if (pAccountID <= 0) return SdlCache.ActiveVenue.DefaultReservationRateNameID;

            string vSqlStr = "SELECT RateNameID FROM SdlAgentRates WHERE AccountID=" + pAccountID.ToString() + " AND IsDefaultRate=" + Utils.SQLBoolean(true);
            vSQLConnection.Open();
            var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
            vSQLReader = vSQLCommand.ExecuteReader();
            // Only the first flagged row is used if several are marked as default.
            if (vSQLReader.Read())
            {
                vRateNameID = Utils.SQLGetId(vSQLReader, 0);
            }
            vSQLReader.Close();
            vSQLConnection.Close();
            if (vRateNameID <= 0)
            {
                vRateNameID = SdlCache.ActiveVenue.DefaultReservationRateNameID;
            }
            return vRateNameID;
        }

        /// <summary>
        /// Unlike the reservation lookup, this has no venue fallback. It returns -1 when no row is
        /// flagged as the real-time default, otherwise whatever Utils.SQLGetId gives for the first
        /// flagged row.
        /// </summary>
        public static int GetRealTimeRateNameID(int pAccountID)
        {
            int vRateNameID = -1;

            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();

            string vSqlStr = "SELECT RateNameID FROM SdlAgentRates WHERE AccountID=" + pAccountID.ToString() + " AND IsDefaultRealTimeRate=" + Utils.SQLBoolean(true);
            vSQLConnection.Open();
            var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
            vSQLReader = vSQLCommand.ExecuteReader();
            if (vSQLReader.Read())
            {
                 vRateNameID = Utils.SQLGetId(vSQLReader, 0);
            }
            vSQLReader.Close();
            vSQLConnection.Close();
            return vRateNameID;
        }

        /// <summary>
        /// Reads the VAT registration number straight from the table; a missing row or NULL gives
        /// an empty string.
        /// </summary>
        public static string getVatRegNo(int accountID)
        {
            string vVatRegNo = "";
            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();

            string vSqlStr = "SELECT VATRegNo FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=" + accountID.ToString();
            vSQLConnection.Open();
            var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
            vSQLReader = vSQLCommand.ExecuteReader();
            if (vSQLReader.Read())
            {
                vVatRegNo = (vSQLReader.IsDBNull(0) ? "" : vSQLReader.GetString(0));
            }
            vSQLReader.Close();
            vSQLConnection.Close();

            return vVatRegNo;
        }

        /// <summary>
        /// Looks the deposit up in the cached list, loading and storing it first when the cache is
        /// null. An unknown id gives 0.
        /// </summary>
        public static float getDepositPercentage(int accountID)
        {
            float vDepositPercentage = 0;

            if (SdlCache.Accounts == null)
            {
                SdlCache.Accounts = SdlAccount.GetAccountsStruct();
            }

            if (SdlCache.Accounts != null)
            {
                foreach (AccountsStruct vAccStruct in SdlCache.Accounts)
                {
                    if (vAccStruct.mAccountID == accountID)
                    {
                        vDepositPercentage = vAccStruct.mDepositPerc;
                        break;
                    }
                }
            }

            return vDepositPercentage;
        }

        /// <summary>
        /// Reads the account number straight from the table; a missing row or NULL gives an empty
        /// string.
        /// </summary>
        public static string GetAccountNumber(int pAccountID)
        {
            string vAccountNumber = "";

            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();

            string vSqlStr = "SELECT AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=" + pAccountID.ToString();
            vSQLConnection.Open();
            var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
            vSQLReader = vSQLCommand.ExecuteReader();
            if (vSQLReader.Read())
            {
                vAccountNumber = (vSQLReader.IsDBNull(0) ? "" : vSQLReader.GetString(0));
            }
            vSQLReader.Close();
            vSQLConnection.Close();

            return vAccountNumber;
        }

        /// <summary>
        /// Returns the TelNumberWork column, the same value the telNo property holds after a load.
        /// </summary>
        public static string GetTelNumber(int accountID)
        {
            string vTelNumber = "";

            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();

            string vSqlStr = "SELECT TelNumberWork FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=" + accountID.ToString();
            vSQLConnection.Open();
            var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
            vSQLReader = vSQLCommand.ExecuteReader();
            if (vSQLReader.Read())
            {
                vTelNumber = (vSQLReader.IsDBNull(0) ? "" : vSQLReader.GetString(0));
            }
            vSQLReader.Close();
            vSQLConnection.Close();

            return vTelNumber;
        }

        /// <summary>
        /// Reads BlockPos straight from the table. A missing row gives false, and a NULL value
        /// makes GetBoolean throw.
        /// </summary>
        public static bool BlockFromPOS(int pAccID)
        {
            bool vResult = false;

            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();

            string vSqlStr = "SELECT BlockPos FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=" + pAccID.ToString();
            vSQLConnection.Open();
            var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
            vSQLReader = vSQLCommand.ExecuteReader();
            if (vSQLReader.Read())
            {
                vResult = vSQLReader.GetBoolean(0);
            }
            vSQLReader.Close();
            vSQLConnection.Close();

            return vResult;
        }

        /// <summary>
        /// Reads RedFlag straight from the table. A missing row gives false, and a NULL value makes
        /// GetBoolean throw.
        /// </summary>
        public static bool IsRedFlag(int pAccID)
        {
            bool vResult = false;
            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();

            string vSqlStr = "SELECT RedFlag FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=" + pAccID.ToString();
            vSQLConnection.Open();
            var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
            vSQLReader = vSQLCommand.ExecuteReader();
            if (vSQLReader.Read())
            {
                vResult = vSQLReader.GetBoolean(0);
            }
            vSQLReader.Close();
            vSQLConnection.Close();

            return vResult;
        }

        /// <summary>
        /// Reads IsDebtor straight from the table. A missing row gives false, and a NULL value
        /// makes GetBoolean throw.
        /// </summary>
        public static bool IsDebtorAccount(int pAccID)
        {
            bool vResult = false;
            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();

            string vSqlStr = "SELECT IsDebtor FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=" + pAccID.ToString();
            vSQLConnection.Open();
            var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
            vSQLReader = vSQLCommand.ExecuteReader();
            if (vSQLReader.Read())
            {
                vResult = vSQLReader.GetBoolean(0);
            }
            vSQLReader.Close();
            vSQLConnection.Close();
            return vResult;
        }

        /// <summary>
        /// Uses only the cached list and never loads it. A null cache or an unknown id therefore
        /// gives true, so amounts are treated as taxed by default.
        /// </summary>
        public static bool IsTaxable(int pAccountID)
        {
            bool vTaxed = true;
            if (SdlCache.Accounts != null)
            {
                foreach (AccountsStruct vAccStruct in SdlCache.Accounts)
                {
                    if (vAccStruct.mAccountID == pAccountID)
                    {
                        vTaxed = vAccStruct.mTaxed;
                        break;
                    }
                }
            }
            return vTaxed;
        }

        /// <summary>
        /// Reads the lightweight account list that SdlCache.Accounts holds, sorted by account type
        /// and then by name. Callers must handle a null result, because an empty table returns null
        /// rather than an empty list.
        /// </summary>
        public static List<AccountsStruct> GetAccountsStruct()
        {
            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();
            try
            {
                AccountsStruct vAccStruct;
                string vSqlStr = "SELECT AccountID,AccountTypeID,Name,Taxed,IsActive,DepositRequired FROM " + SdlCache.GetSharedTableName("SdAccounts") + " ORDER BY AccountTypeID,Name";
                vSQLConnection.Open();
                var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
                vSQLReader = vSQLCommand.ExecuteReader();
                var vResult = new List<AccountsStruct>();
                while (vSQLReader.Read())
                {
                    vAccStruct = new AccountsStruct();
                    vAccStruct.mAccountID = Utils.SQLGetId(vSQLReader, 0);
                    vAccStruct.mAccountTypeID = Utils.SQLGetId(vSQLReader, 1);
                    vAccStruct.mName = vSQLReader.IsDBNull(2) ? "" : vSQLReader.GetString(2);
                    // Taxed and IsActive are read without a NULL check, while a NULL name becomes
                    // an empty string and a NULL deposit becomes 0.
                    vAccStruct.mTaxed = vSQLReader.GetBoolean(3);
                    vAccStruct.mIsActive = vSQLReader.GetBoolean(4);
                    vAccStruct.mDepositPerc = vSQLReader.IsDBNull(5) ? 0 : vSQLReader.GetFloat(5);
                    vResult.Add(vAccStruct);
                }
                vSQLReader.Close();
                vSQLConnection.Close();
                if (vResult.Count > 0)
                {
                    return vResult;

                }
            }
            catch (Exception vException)
            {
                vSQLConnection.Close();
                // The error is rethrown with the same message and the original as its inner
                // exception.
                throw new Exception(vException.Message, vException);
            }
            return null;
        }

        /// <summary>
        /// Returns an empty list, never null, when GetAccountsStruct finds no accounts.
        /// </summary>
        public static List<AccountsStruct> LoadBookedByPayByAccounts()
        {
            //We want to keep using the SDLAccount.GetAccountsStruct method to avoid keeping two identical queries in two places.
            //This method filters down the result of GetAccountsStruct to the ones that we want to use on BookedBy and Payby.
            var vResult = new List<AccountsStruct>();
            var vAccounts = GetAccountsStruct();
            if (vAccounts == null) return vResult;
            foreach (var vAccount in vAccounts)
            {
                // Keeps active accounts whose type id is 2 or higher, except type 11. Example: an
                // active type 11 account is dropped, and an active type 3 account is kept.
                if (vAccount.mIsActive && vAccount.mAccountTypeID >= 2 && vAccount.mAccountTypeID != 11)
                {
                    vResult.Add(vAccount);
                }
            }
            return vResult;
        }

        /// <summary>
        /// Returns the accounts a POS can charge to, ordered by name, as an empty list when none
        /// match. Failures are rethrown wrapped.
        /// </summary>
        public static List<PosAccount> LoadPosAccounts()
        {
            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();
            try
            {
                PosAccount vPOSAccStruct;
                // Uses the same active, debtor and not-blocked filters as CreditLimitExceeded, and
                // also leaves out account type 11.
                string vSqlStr = "SELECT AccountNumber,Name,AccountID,AccountTypeID  FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE BlockPos=" + Utils.SQLBoolean(false) + " AND IsDebtor=" + Utils.SQLBoolean(true) + " AND IsActive=" + Utils.SQLBoolean(true) + " AND AccountTypeID <> 11 ORDER BY Name";
                vSQLConnection.Open();
                var vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
                vSQLReader = vSQLCommand.ExecuteReader();
                var vResult = new List<PosAccount>();
                while (vSQLReader.Read())
                {
                    vPOSAccStruct = new PosAccount();
                    vPOSAccStruct.Number = Utils.SQLGetString(vSQLReader, 0);
                    vPOSAccStruct.Name = Utils.SQLGetString(vSQLReader, 1);
                    vPOSAccStruct.AccountID = Utils.SQLGetId(vSQLReader, 2);
                    vPOSAccStruct.AccountTypeID = Utils.SQLGetId(vSQLReader, 3);
                    vResult.Add(vPOSAccStruct);
                }
                vSQLReader.Close();
                vSQLConnection.Close();
                return vResult;
            }
            catch (Exception vException)
            {
                vSQLConnection.Close();
                throw new Exception("SdlAccount : Could not load POS accounts", vException);
            }
        }

        /// <summary>
        /// Lists the names of active accounts with a NULL AccountNumber that appear on at least one
        /// transaction not excluded from month ends. Empty names are skipped, and failures are
        /// rethrown wrapped.
        /// </summary>
        public static List<string> GetInValidPastelAccounts(int pReconID, bool pIsDayEnd)
        {
            var vResult = new List<string>();
            // The IN subquery is left open here so the optional reconciliation filters can be
            // appended inside it. The closing parenthesis is added after them.
            string vSqlStr = "SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE AccountNumber IS NULL AND IsActive=" + Utils.SQLBoolean(true) +
             " AND AccountID IN (SELECT DISTINCT T.AccountID FROM " + SdlCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE T.AccountID IS NOT NULL " +
             " AND T.ExcludeMonthEnds=" + Utils.SQLBoolean(false);
            // A pReconID of 0 or below applies no reconciliation filter, so all qualifying
            // transactions count.
            if (pReconID > 0)
            {
                if (pIsDayEnd)
                {
                    vSqlStr += " AND T.SalesReconID=" + pReconID.ToString();
                }
                else
                {
                    // For a month end, the lower and upper bounds are the same id, so only that
                    // single month end matches. Example: pReconID 42 gives MonthEndID>=42 AND
                    // MonthEndID<=42.
                    vSqlStr += " AND T.MonthEndID>=" + pReconID.ToString() + " AND T.MonthEndID<=" + pReconID.ToString();
                }
            }
            vSqlStr += ") ORDER BY Name";
            try
            {
                using (SqlConnection vConnection = Utils.newConnection())
                {
                    using (SqlCommand vSQLCommand = new SqlCommand(vSqlStr, vConnection))
                    {
                        vConnection.Open();
                        using (var vReader = vSQLCommand.ExecuteReader())
                        {
                            while (vReader.Read())
                            {
                                var vAcc = Utils.SQLGetString(vReader, 0);
                                if (!String.IsNullOrEmpty(vAcc))
                                {
                                    vResult.Add(vAcc);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception vException)
            {
                throw new Exception("SdlAccount : Could not get account names", vException);
            }
            return vResult;
        }

        /// <summary>
        /// Both out values are set to empty strings before the query, so they are always assigned.
        /// The method returns true only when the account row exists; NULL columns then give empty
        /// strings.
        /// </summary>
        public static bool GetAccountEmailCell(int pAccountID, out string pEmailAddress, out string pCellNo)
        {
            SqlDataReader vSQLReader;
            SqlConnection vSQLConnection = Utils.newConnection();
            bool vResult = false;
            pEmailAddress = String.Empty;
            pCellNo = String.Empty;
            try
            {
                string vSqlStr = " SELECT  Email,TelNumberCell FROM " + SdlCache.GetSharedTableName("SdAccounts")
                                + " WITH (NOLOCK) WHERE AccountID=" + pAccountID.ToString();
                vSQLConnection.Open();
                SqlCommand vSQLCommand = new SqlCommand(vSqlStr, vSQLConnection);
                vSQLReader = vSQLCommand.ExecuteReader();
                if (vSQLReader.Read())
                {
                    pEmailAddress = vSQLReader.IsDBNull(0) ? "" : vSQLReader.GetString(0);
                    pCellNo = vSQLReader.IsDBNull(1) ? "" : vSQLReader.GetString(1);
                    vResult = true;
                }
                vSQLReader.Close();
                vSQLConnection.Close();
            }
            catch (Exception vException)
            {
                vSQLConnection.Close();
                throw new Exception("SdlAccount : Error in Accounts table, could not load Account Contact Info...", vException);
            }
            return vResult;
        }
    }
}
