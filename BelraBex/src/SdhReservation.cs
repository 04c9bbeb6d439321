/*
 * Holds one reservation's state in private fields and exposes it through properties, filled either
 * with defaults or by a load. Both constructors seed a few fields first. They then either call
 * Initialise for defaults or, for a positive ID, try Load and fall back to Initialise if it fails.
 * Most properties are plain pass-throughs, but several carry logic: string properties trim,
 * DepositDate and DepositAmount rewrite their stored fields when read, and RateNameID and
 * CustomRateID set each other. The Load overloads build query text, pass it to doLoad and report
 * success as a non-empty result.
 */
using System;

using System.Collections.Generic;
using LANREVO;
using System.Drawing;
using System.Management;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

using System.Windows.Forms;

namespace BelraBex
{
	/// <summary>
	/// SdhReservation data structure object with COM GUID interface
	/// </summary>
	[System.Runtime.InteropServices.GuidAttribute("DF65BDF0-6E67-4A8C-A13B-2CE12503504B")] 
    public partial class SdhReservation 
	{
        /// <summary>
        /// Initialise sets this to -1. The default constructor does not assign it before calling
        /// Initialise, so -1 is its starting value there.
        /// </summary>
        private int mChannelID;

        private string mCreatedBy;

        #region Class Variables

        /// <summary>
        /// Initialise resets this to -1. DepositAmount compares it with mGroupResID to decide
        /// whether to zero the deposit.
        /// </summary>
        private int		    mReservationID;		
        private int		    mFromVenueID;
        private int		    mResTypeID;	
        private int		    mResReasonID;	
        private int		    mConferenceTypeID;
        private int		    mVenueID;	
        private int		    mContactID;	
        private int		    mBookedByContactID;	
        private int		    mPaymentContactID;
        private int		    mOtherAccID;
        private int         mAgentID;
        private int         mAgentID2;	
        /// <summary>
        /// Exposed as GroupReservationFolio. DepositAmount zeroes the deposit when this is above
        /// zero and differs from mReservationID, mChargeMaster is true and mIsConference is false.
        /// </summary>
        private int		    mGroupResID;	
        private int		    mUserID;
        private int		    mProductID;		
        private int		    mReservationStatusID;
        private int         mReferalID;
        /// <summary>
        /// Linked to mCustomRateID through the two property setters: a rate name other than 1
        /// clears the custom rate, and a positive custom rate forces this to 1. Initialise writes
        /// both fields directly to -1, which bypasses those setters and their delete call.
        /// </summary>
        private int         mRateNameID;
        private int         mConfResID;

		/// <summary>
		/// Initialise gives these dates, plus the deposit and conference dates, one shared
		/// DateTime.Now value.
		/// </summary>
		private	DateTime	mDateCreated;
		private	DateTime	mDateArrival;
		private	DateTime	mDateDeparture;		
        private	DateTime	mCancelDate;
        /// <summary>
        /// Exposed as HoldExpireDate. Initialise sets it to DateTime.MaxValue rather than the
        /// current time.
        /// </summary>
        private DateTime    mHoldExpire;
        private string      mCancelReason;
        private int		    mCancelByUserID;
        private int         mResponsibleUserID;
		
        /// <summary>
        /// Initialise leaves this null. The Contacts getter creates an empty list on first read, so
        /// the property only returns null if a caller assigns null to it.
        /// </summary>
        private List<GarletorContact> mContacts;

        private decimal    mBalanceGuest;
		private decimal	    mBalanceCompany;
		
		private DateTime    mDepositDate;
		/// <summary>
		/// The DepositAmount getter can overwrite this field with zero. Once the group conditions
		/// hold at read time, a value set earlier is gone.
		/// </summary>
		private decimal	    mDepositAmount;
		private float	    mDepositPercentage;

		private DateTime    mConfDepositDate;
		private decimal	    mConfDepositAmount;
		private float	    mConfDepositPercentage;
	
		private DateTime    mConfPaymentDate;
		private decimal	    mConfPaymentAmount;
		private float	    mConfPaymentPercentage;
		
		/// <summary>
		/// Stored trimmed by the setters. The constructors and Initialise set both to empty
		/// strings, not null.
		/// </summary>
		private string	    mETA;
		private string	    mETD;
		
		private short	    mAdults;
		private short       mChild1;
		private short	    mChild2;
		private short	    mChild3;

		private string	    mGroupName;
		private string	    mVATRegNo;
		
		private string      mWebResNumber;
		/// <summary>
		/// Both are reset to Guid.Empty. Load(Guid) returns false without querying when it is given
		/// Guid.Empty.
		/// </summary>
		private Guid        mWebGroupGUID;
		private Guid        mWebGUID;

		private string      mAttention;
		private string      mVoucher;
        private string      mRemarks;
		private string      mUserText1;
		private string      mUserText3;
		
		private bool	    mIsSpecialColor;
		private bool	    mIsTempStorage;
		private bool	    mIsActive;
		/// <summary>
		/// Read by DepositAmount: when this is true, the reservation keeps its deposit even inside
		/// a charge-master group.
		/// </summary>
		private bool        mIsConference;
		private bool        mIsConfRoom;
		private bool        mIsTentative;
		private bool        mIntChecked;
        private bool        mCommRecalc;
        private bool        mDepositRecalc;
        private bool		mNoMove;
        private bool		mPOSBlock;
        private bool        mNoShow;
        private bool        mAcceptPrice;
        private bool        mCommissionRecalc;

        /// <summary>
        /// Colors are kept as separate red, green and blue bytes with no alpha. Any alpha on a
        /// Color assigned to Forecolor or Backcolor is dropped.
        /// </summary>
        private byte        mColorForeR;
        private byte        mColorForeG;
        private byte        mColorForeB;
        private byte        mColorBackR;
        private byte        mColorBackG;
        private byte        mColorBackB;

		private string      mStartTime;
		private string      mEndTime;
		private bool		mIs24Hours;
        private bool        mAgentAsked;
        private bool        mGuestPays;
        private bool        mIsConverted;
        private bool        mIgnoreAuto;
        private int         mMarketCatID;
        private int         mReservationText3ID;
        private bool        mChargeMaster;

        private bool        mDisableMovingRooms;
        private bool        mDisableDates;
        private bool        mDisableCancelRooms;
        private bool        mDisableSplitRooms;
        private bool        mDisableRemoveFromGroup;

        /// <summary>
        /// Set to -1 in both constructors and again in Initialise.
        /// </summary>
        private int         mCRSFolio;
        private string      mLocalGroundHandler;
        private string      mInternationalGroundHandler;

        private decimal     mPricePerDayChild1;
        private decimal     mPricePerDayChild2;
        private decimal     mPricePerDayChild3;
        private decimal     mPricePerDayExtraAdult;
        private decimal     mPricePerDaySingle;
        private decimal     mPricePerDayUnit;
        private decimal     mPricePerDaySharing;

        private decimal     mAccommodationTotal;
        private int         mCRS_GroupID;
        private bool        mCRS_MustCancelBooking;
        private bool        mAutomateGroupCharges;

        private bool        mNoChargeSingleAdult;
        private bool        mNoChargeSharingAdult;
        private bool        mNoChargeExtraAdult;
        private bool        mNoChargeUnitPrice;
        private bool        mNoChargeChild1;
        private bool        mNoChargeChild2;
        private bool        mNoChargeChild3;

        /// <summary>
        /// Starts at -1. The CustomRateID setter deletes the custom rate stored under this value
        /// before overwriting it when given zero or less.
        /// </summary>
        private int         mCustomRateID;
        private decimal     mRateTotal;
        private int         mIntTourOperatorID;

        private float       mOnlineCommissionPerc;
        private decimal     mOnlineCommissionAmount;
        private decimal     mOnlineDepositTotal;
        private bool        mOnlineCommissionDeducted;
        private bool        mFromOwnWebsite;
        private bool        mSurveyManualControl;
        private bool        mSurveyUploaded;
        private bool        mCustomDeposit;
        private bool        mForceLongStayRule;
        private bool        mExcludeCommission;

        /// <summary>
        /// -1 in both constructors and after Initialise. mCurrencyDateTime starts at
        /// SqlDateTime.MinValue, the earliest value SQL Server's datetime type can store.
        /// </summary>
        private decimal     mCurrencyRate;
        private DateTime    mCurrencyDateTime;              // From SPMS2
        private int         mSplit_ReservationID;
        private bool        mChargeConf;

        private DateTime    mAutoCancelDate;
        private bool        mIsAutoCancel;

        /// <summary>
        /// Static, so attached handlers are shared by every SdhReservation instance, not tied to
        /// one reservation.
        /// </summary>
        public static event delBlockRoomTell evBlockRoomTell;

        #endregion

        #region Additional Class Variables

        /// <summary>
        /// Neither the constructors nor Initialise set this, so it stays null until a caller
        /// assigns it.
        /// </summary>
        public SdhReservation OriginalClass { get; set; }
        
        /// <summary>
        /// Neither the constructors nor Initialise create this list. Unlike Contacts,
        /// ReservationRates returns null until something is assigned.
        /// </summary>
        private List<ReservationRates> mReservationRates;
        public bool KeyCardCreated { get; set; }
        public bool ExcludeLocalPricePDF { get; set; }
        public bool HasVirtualCardPayment { get; set; }

        #endregion

        #region Properties

        public decimal CurrencyRate
        {
            get { return mCurrencyRate; }
            set { mCurrencyRate = value; }
        }
        public DateTime CurrencyDateTime
        {
            get { return mCurrencyDateTime; }
            set { mCurrencyDateTime = value; }
        }

        /// <summary>
        /// After Initialise this is DateTime.MaxValue and IsAutoCancel is true.
        /// </summary>
        public DateTime AutoCancelDate
        {
            get { return mAutoCancelDate; }
            set { mAutoCancelDate = value; }
        }

        public bool IsAutoCancel
        {
            get { return mIsAutoCancel; }
            set { mIsAutoCancel = value; }
        }

        public bool ForceLongStayRule
        {
            get { return mForceLongStayRule; }
            set { mForceLongStayRule = value; }
        }

        public bool ExcludeCommission
        {
            get { return mExcludeCommission; }
            set { mExcludeCommission = value; }
        }

        public bool CustomDeposit
        {
            get { return mCustomDeposit; }
            set { mCustomDeposit = value; }
        }

        /// <summary>
        /// Initialise does not touch these auto-properties, so they keep their values when an
        /// object is reset.
        /// </summary>
        public bool Saved { get; set; }
        public string Indemnity { get; set; }

        public string InterNationalGroundHandler
        {
            get
            {
                return mInternationalGroundHandler;
            }
            set
            {
                mInternationalGroundHandler = value;
            }
        }

        public string LocalGroundHandler
        {
            get
            {
                return mLocalGroundHandler;
            }
            set
            {
                mLocalGroundHandler = value;
            }
        }

        public decimal PricePerDayChild1
        {
            get { return mPricePerDayChild1; }
            set { mPricePerDayChild1 = value; }
        }
        public decimal PricePerDayChild2
        {
            get { return mPricePerDayChild2; }
            set { mPricePerDayChild2 = value; }
        }
        public decimal PricePerDayChild3
        {
            get { return mPricePerDayChild3; }
            set { mPricePerDayChild3 = value; }
        }
        public decimal PricePerDayExtraAdult
        {
            get { return mPricePerDayExtraAdult; }
            set { mPricePerDayExtraAdult = value; }
        }
        public decimal PricePerDaySingle
        {
            get { return mPricePerDaySingle; }
            set { mPricePerDaySingle = value; }
        }
        public decimal PricePerDayUnit
        {
            get { return mPricePerDayUnit; }
            set { mPricePerDayUnit = value; }
        }
        public decimal AccommodationTotal
        {
            get { return mAccommodationTotal; }
            set { mAccommodationTotal = value; }
        }

        public float OnlineCommissionPerc
        {
            get { return mOnlineCommissionPerc; }
            set { mOnlineCommissionPerc = value; }
        }
        public decimal OnlineCommissionAmount
        {
            get { return mOnlineCommissionAmount; }
            set { mOnlineCommissionAmount = value; }
        }
        public decimal OnlineDepositTotal
        {
            get { return mOnlineDepositTotal; }
            set { mOnlineDepositTotal = value; }
        }
        public bool OnlineCommissionDeducted
        {
            get { return mOnlineCommissionDeducted; }
            set { mOnlineCommissionDeducted = value; }
        }
        public bool FromOwnWebsite
        {
            get { return mFromOwnWebsite; }
            set { mFromOwnWebsite = value; }
        }

        public int IntTourOperatorID
        {
            get { return mIntTourOperatorID; }
            set { mIntTourOperatorID = value; }
        }

        public decimal RateTotal
        {
            get { return mRateTotal; }
            set { mRateTotal = value; }
        }

        /// <summary>
        /// Setting zero or less first deletes the custom rate stored under the current ID, then
        /// stores the new value. Setting a positive ID switches RateNameID to 1. Trace:
        /// CustomRateID = 7 calls RateNameID = 1; that setter sees 1 and does nothing more, and the
        /// field then becomes 7.
        /// </summary>
        public int CustomRateID
        {
            get { return mCustomRateID; }
            set 
            {
                // Delete runs before the assignment below, so it receives the previous ID. If that
                // ID is already -1, Delete is still called with -1.
                if (value <= 0)
                    SdhCustomRate.Delete(mCustomRateID);
                else
                    RateNameID = 1;
                // This assignment runs last. Given 1, the RateNameID setter never calls back into
                // this one, so it cannot overwrite the new value.
                mCustomRateID = value;
            }
        }

        public bool NoChargeSingleAdult
        {
            get { return mNoChargeSingleAdult; }
            set { mNoChargeSingleAdult = value; }
        }
        public bool NoChargeSharingAdult
        {
            get { return mNoChargeSharingAdult; }
            set { mNoChargeSharingAdult = value; }
        }
        public bool NoChargeExtraAdult
        {
            get { return mNoChargeExtraAdult; }
            set { mNoChargeExtraAdult = value; }
        }
        public bool NoChargeUnitPrice
        {
            get { return mNoChargeUnitPrice; }
            set { mNoChargeUnitPrice = value; }
        }
        public bool NoChargeChild1
        {
            get { return mNoChargeChild1; }
            set { mNoChargeChild1 = value; }
        }
        public bool NoChargeChild2
        {
            get { return mNoChargeChild2; }
            set { mNoChargeChild2 = value; }
        }
        public bool NoChargeChild3
        {
            get { return mNoChargeChild3; }
            set { mNoChargeChild3 = value; }
        }

        public int ChannelID {
            get { return mChannelID; }
            set { mChannelID = value; }
        }
        public string CreatedBy
        {
            get { return mCreatedBy; }
            set { mCreatedBy = value; }
        }


        public decimal PricePerDaySharing
        {
            get { return mPricePerDaySharing; }
            set { mPricePerDaySharing = value; }
        }
        
        public bool CRS_MustCancelBooking
        {
            get { return mCRS_MustCancelBooking; }
            set { mCRS_MustCancelBooking = value; }
        }
        public int CRS_GroupID
        {
            get { return mCRS_GroupID; }
            set { mCRS_GroupID = value; }
        }
        public int CRSFolio
        {
            get { return mCRSFolio; }
            set { mCRSFolio = value; }
        }

        public bool DisableMovingRooms
        {
            get { return mDisableMovingRooms; }
            set { mDisableMovingRooms = value; }
        }
        public bool DisableDates
        {
            get { return mDisableDates; }
            set { mDisableDates = value; }
        }
        public bool DisableCancelRooms
        {
            get { return mDisableCancelRooms; }
            set { mDisableCancelRooms = value; }
        }
        public bool DisableSplitRooms
        {
            get { return mDisableSplitRooms; }
            set { mDisableSplitRooms = value; }
        }
        public bool DisableRemoveFromGroup
        {
            get { return mDisableRemoveFromGroup; }
            set { mDisableRemoveFromGroup = value; }
        }


        public  int ReservationID
        {
            get {return mReservationID; }
            set {mReservationID = value; }
        }

        public int FromVenueID
        {
            get { return mFromVenueID; }
            set { mFromVenueID = value; }
        }

        public int ConfResID
        {
            get { return mConfResID; }
            set { mConfResID = value; }
        }

        public int ResTypeID
        {
            get { return mResTypeID; }
            set { mResTypeID = value; }
        }

        public int ResReasonID
        {
            get { return mResReasonID; }
            set { mResReasonID = value; }
        }

        public int ConferenceTypeID
        {
            get { return mConferenceTypeID; }
            set { mConferenceTypeID = value; }
        }

        public int VenueID
        {
            get {return mVenueID; }
            set {mVenueID = value; }
        }
        
        public int ContactID
        {
            get {return mContactID; }
            set {mContactID = value; }
        }

        public DateTime CancelDate
        {
            get {return mCancelDate; }
            set {mCancelDate = value; }
        }

        public DateTime HoldExpireDate
        {
            get { return mHoldExpire; }
            set { mHoldExpire = value; }
        }

        public string CancelReason
        {
            get { return mCancelReason; }
            set { mCancelReason = value; }
        }
        
        public int CancelByUserID
        {
            get {return mCancelByUserID; }
            set {mCancelByUserID = value; }
        }

        public int ReferalID
        {
            get { return mReferalID; }
            set { mReferalID = value; }
        }

        /// <summary>
        /// Any value other than 1 goes through the CustomRateID setter with -1, which deletes the
        /// current custom rate and clears the ID. Trace: RateNameID = 3 stores 3, then CustomRateID
        /// = -1 calls SdhCustomRate.Delete with the old custom ID and sets it to -1. RateNameID = 1
        /// leaves the custom rate as it is.
        /// </summary>
        public int RateNameID
        {
            get { return mRateNameID; }
            set 
            { 
                // Stored first. The CustomRateID call below passes -1, which takes that setter's
                // delete branch and does not call back here, so the two setters cannot loop.
                mRateNameID = value;
                if (mRateNameID != 1)
                    CustomRateID = -1;
            }
        }
        
        public int OtherAccID
        {
            get { return mOtherAccID; }
            set { mOtherAccID = value; }
        }

        public int AgentID
        {
            get { return mAgentID; }
            set { mAgentID = value; }
        }

        public int AgentID2
        {
            get { return mAgentID2; }
            set { mAgentID2 = value; }
        }

        /// <summary>
        /// Backed by mGroupResID, which DepositAmount compares with ReservationID.
        /// </summary>
        public int GroupReservationFolio
        {
            get {return mGroupResID; }
            set {mGroupResID = value; }
        }

        public int UserID
        {
            get {return mUserID; }
            set {mUserID = value; }
        }

        public int ResponsibleUserID
        {
            get { return mResponsibleUserID; }
            set { mResponsibleUserID = value; }
        }

        public List<GarletorContact> Contacts
        {
            get 
            {
                if (mContacts == null)
                    mContacts = new List<GarletorContact>();
                return mContacts;
            }
            set {mContacts = value;}
        }
        
        public int ProductID
        {
            get {return mProductID; }
            set {mProductID = value; }
        }
        
        public int ReservationStatusID
        {
            get {return mReservationStatusID; }
            set {mReservationStatusID = value; }
        }

        public DateTime DateCreated
        {
            get {return mDateCreated; }
            set {mDateCreated = value; }
        }

        public DateTime DateArrival
        {
            get {return mDateArrival; }
            set {mDateArrival = value; }
        }

        public DateTime DateDeparture
        {
            get {return mDateDeparture; }
            set {mDateDeparture = value; }
        }

        /// <summary>
        /// The getter enforces two rules when read. First, a deposit date on or after departure is
        /// replaced by the arrival date, and the field itself is changed, so the change persists.
        /// Second, a date outside SQL Server's datetime range is returned as today but not stored.
        /// Example: arrival on day 10, departure on day 12, stored deposit on day 15; the field
        /// becomes day 10 and that is returned.
        /// </summary>
        public DateTime DepositDate
        {
            get
            {
                // The comparison is >=, so a deposit date equal to departure is also moved to
                // arrival.
                if (mDepositDate >= mDateDeparture)
                    mDepositDate = mDateArrival;

                // DateTime can hold values, such as the default DateTime.MinValue, that the SQL
                // datetime type cannot. A field left at that default reads as today.
                if (mDepositDate > System.Data.SqlTypes.SqlDateTime.MaxValue.Value)
                    return System.DateTime.Today;
                else if (mDepositDate < System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                    return System.DateTime.Today;

                return mDepositDate;
            }
            set { mDepositDate = value; }
        }

        /// <summary>
        /// Reading this can zero the stored amount. That happens when the reservation is not a
        /// conference, GroupReservationFolio is above zero, ChargeMaster is true and ReservationID
        /// differs from the group ID. Example: ReservationID 105, GroupReservationFolio 100,
        /// ChargeMaster true and IsConference false read 0. ReservationID 100 with the same group
        /// keeps its amount.
        /// </summary>
        public decimal DepositAmount
        {
            get
            {
                // The zero is written to the field, not just returned, so turning ChargeMaster off
                // afterwards does not bring the earlier amount back.
                if (!mIsConference && mGroupResID > 0 && mChargeMaster && mReservationID != mGroupResID)
                    mDepositAmount = 0;
                return mDepositAmount;
            }
            set { mDepositAmount = value; }
        }
	
        public float DepositPercentage
        {
            get {return mDepositPercentage; }
            set {mDepositPercentage = value; }
        }

        public decimal BalanceGuest
        {
            get {return mBalanceGuest; }
            set {mBalanceGuest = value; }
        }

        public decimal BalanceCompany
        {
            get {return mBalanceCompany; }
            set {mBalanceCompany = value; }
        }
                
        /// <summary>
        /// Trims on both set and get and passes null through unchanged. Several string properties
        /// below, such as GroupName, Remarks and StartTime, follow the same pattern.
        /// </summary>
        public string ETA
        {
            get
            {
                if (mETA != null)
                    return mETA.Trim();
                else
                    return mETA;
            }
            set
            {
                // Null stays null and is not turned into an empty string, so the getter still
                // needs its null check.
                mETA = (value == null) ? value : value.Trim();
            }
        }

        public string ETD
        {
            get
            {
                if (mETD != null)
                    return mETD.Trim();
                else
                    return mETD;
            }
            set
            {
                mETD = (value == null) ? value : value.Trim();
            }
        }


        public string GroupName
        {
            get
            {
                if (mGroupName != null)
                    return mGroupName.Trim();
                else
                    return mGroupName;
            }
            set
            {
                mGroupName = (value == null) ? value : value.Trim();
            }
        }
		
        public string VATRegNo
        {
            get
            {
                if (mVATRegNo != null)
                    return mVATRegNo.Trim();
                else
                    return mVATRegNo;
            }
            set
            {
                mVATRegNo = (value == null) ? value : value.Trim();
            }
        }
		
        public short Adults
        {
            get {return mAdults; }
            set {mAdults = value; }
        }

        public short Child1
        {
            get {return mChild1; }
            set {mChild1 = value; }
        }

        public short Child2
        {
            get {return mChild2; }
            set {mChild2 = value; }
        }

        public short Child3
        {
            get {return mChild3; }
            set {mChild3 = value; }
        }
		
        public string WebResNumber
        {
            get
            {
                if (mWebResNumber != null)
                    return mWebResNumber.Trim();
                else
                    return mWebResNumber;
            }
            set
            {
                mWebResNumber = (value == null) ? value : value.Trim();
            }
        }
		
        public Guid WebGUID
        {
            get {return mWebGUID; }
            set {mWebGUID = value; }
        }
		
        public Guid WebGroupGUID
        {
            get {return mWebGroupGUID; }
            set {mWebGroupGUID = value; }
        }
		
        public string Attention
        {
            get
            {
                if (mAttention != null)
                    return mAttention.Trim();
                else
                    return mAttention;
            }
            set
            {
                mAttention = (value == null) ? value : value.Trim();
            }
        }
		
        public string Voucher
        {
            get
            {
                if (mVoucher != null)
                    return mVoucher.Trim();
                else
                    return mVoucher;
            }
            set
            {
                mVoucher = (value == null) ? value : value.Trim();
            }
        }

        public string UserText1
        {
            get
            {
                if (mUserText1 != null)
                    return mUserText1.Trim();
                else
                    return mUserText1;
            }
            set
            {
                mUserText1 = (value == null) ? value : value.Trim();
            }
        }

        public string UserText3
        {
            get
            {
                if (mUserText3 != null)
                    return mUserText3.Trim();
                else
                    return mUserText3;
            }
            set
            {
                mUserText3 = (value == null) ? value : value.Trim();
            }
        }

        public string Remarks
        {
            get
            {
                if (mRemarks != null)
                    return mRemarks.Trim();
                else
                    return mRemarks;
            }
            set
            {
                mRemarks = (value == null) ? value : value.Trim();
            }
        }

        public int BookedByContactID
        {
            get {return mBookedByContactID; }
            set {mBookedByContactID = value; }
        }

        public int PaymentContactID
        {
            get {return mPaymentContactID; }
            set {mPaymentContactID = value; }
        }

        public  bool IsSpecialColor
        {
            get {return mIsSpecialColor; }
            set {mIsSpecialColor = value; }
        }

        public bool IsTentative
        {
            get { return mIsTentative; }
            set { mIsTentative = value; }
        }

        public bool IntChecked
        {
            get { return mIntChecked; }
            set { mIntChecked = value; }
        }

        public bool CommissionRecalc
        {
            get { return mCommissionRecalc; }
            set { mCommissionRecalc = value; }
        }

        public bool IsActive
        {
            get {return mIsActive; }
            set {mIsActive = value; }
        }

        public bool IsConference
        {
            get { return mIsConference; }
            set { mIsConference = value; }
        }

        public bool IsConfRoom
        {
            get { return mIsConfRoom; }
            set { mIsConfRoom = value; }
        }

        public bool IsTempStorage
        {
            get {return mIsTempStorage; }
            set {mIsTempStorage = value; }
        }

        /// <summary>
        /// Built from the three stored bytes with Color.FromArgb, which gives full opacity. A named
        /// Color set here reads back as an unnamed color with the same RGB values.
        /// </summary>
        public Color Forecolor
        {
            get { return System.Drawing.Color.FromArgb(mColorForeR, mColorForeG, mColorForeB); }
            set 
            { 
                mColorForeR = value.R;
                mColorForeG = value.G;
                mColorForeB = value.B;
            }
        }
        /// <summary>
        /// Read-only. ColorTranslator.ToHtml on an unnamed color gives a hex string; for example,
        /// red 255, green 0, blue 0 becomes #FF0000.
        /// </summary>
        public string HTMLForecolor
        {
            get { return System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(mColorForeR, mColorForeG, mColorForeB)); }
        }

        public byte ForecolorR
        {
            get { return mColorForeR; }
            set { mColorForeR = value; }
        }
        public byte ForecolorG
        {
            get { return mColorForeG; }
            set { mColorForeG = value; }
        }
        public byte ForecolorB
        {
            get { return mColorForeB; }
            set { mColorForeB = value; }
        }

        /// <summary>
        /// Stored the same way as Forecolor but in the mColorBack bytes. Setting BackcolorR,
        /// BackcolorG or BackcolorB on its own changes what this returns.
        /// </summary>
        public Color Backcolor
        {
            get { return System.Drawing.Color.FromArgb(mColorBackR, mColorBackG, mColorBackB); }
            set
            {
                mColorBackR = value.R;
                mColorBackG = value.G;
                mColorBackB = value.B;
            }
        }
        public string HTMLBackcolor
        {
            get { return System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(mColorBackR, mColorBackG, mColorBackB)); }
        }

        public byte BackcolorR
        {
            get { return mColorBackR; }
            set { mColorBackR = value; }
        }
        public byte BackcolorG
        {
            get { return mColorBackG; }
            set { mColorBackG = value; }
        }
        public byte BackcolorB
        {
            get { return mColorBackB; }
            set { mColorBackB = value; }
        }

        public string StartTime
        {
            get
            {
                if (mStartTime != null)
                    return mStartTime.Trim();
                else
                    return mStartTime;
            }
            set
            {
                mStartTime = (value == null) ? value : value.Trim();
            }
        }

        public string EndTime
        {
            get 
            {
                if (mEndTime != null)
                    return mEndTime.Trim();
                else
                    return mEndTime;
            }
            set
            {
                mEndTime = (value == null) ? value : value.Trim(); 
            }
        }

        public bool Is24Hours
        {
            get {return mIs24Hours; }
            set {mIs24Hours = value; }
        }

        public bool NoMove
        {
            get { return mNoMove; }
            set { mNoMove = value; }
        }

        public bool POSBlock
        {
            get { return mPOSBlock; }
            set { mPOSBlock = value; }
        }

        public bool NoShow
        {
            get { return mNoShow; }
            set { mNoShow = value; }
        }

        public bool AgentAsked
        {
            get { return mAgentAsked; }
            set { mAgentAsked = value; }
        }

        public bool GuestPays
        {
            get { return mGuestPays; }
            set { mGuestPays = value; }
        }

        public bool IsConverted
        {
            get { return mIsConverted; }
            set { mIsConverted = value; }
        }

        public bool IgnoreAuto
        {
            get { return mIgnoreAuto; }
            set { mIgnoreAuto = value; }
        }

        public int MarketCatID
        {
            get { return mMarketCatID; }
            set { mMarketCatID = value; }
        }

        public int ReservationText3ID
        {
            get { return mReservationText3ID; }
            set { mReservationText3ID = value; }
        }

        /// <summary>
        /// Feeds DepositAmount: while this is true, group members that are not conferences read a
        /// zero deposit. Both constructors and Initialise start it as true.
        /// </summary>
        public bool ChargeMaster
        {
            get { return mChargeMaster; }
            set 
            { 
                mChargeMaster = value;
            }
        }

        public bool SurveyManualControl
        {
            get { return mSurveyManualControl; }
            set { mSurveyManualControl = value; }
        }
        public bool SurveyUploaded
        {
            get { return mSurveyUploaded; }
            set { mSurveyUploaded = value; }
        }



        public int Split_ReservationID
        {
            get { return mSplit_ReservationID; }
            set { mSplit_ReservationID = value; }
        }
        public bool ChargeConference
        {
            get { return mChargeConf; }
            set { mChargeConf = value; }
        }
        #endregion

        public List<ReservationRates> ReservationRates
        {
            get { return mReservationRates; }
            set { mReservationRates = value; }
        }
        public bool UpdateAvailability { get; set; }

        #region Constructors

        /// <summary>
        /// Seeds a few fields, then calls Initialise, which assigns most of them again. The seeding
        /// matters only where Initialise does not reach, as with mIntTourOperatorID.
        /// </summary>
        public SdhReservation()
		{
            mETA = "";
            mETD = "";
            mGroupName = "";
            mDepositRecalc = true;
            mCommissionRecalc = true;

            mChargeMaster = true;
            mCRSFolio = -1;
            mLocalGroundHandler = "";
            mInternationalGroundHandler = "";

            mCustomRateID = -1;
            // Initialise does not reset mIntTourOperatorID, so this constructor and the ID
            // constructor are the only places that give it -1.
            mIntTourOperatorID = -1;

            mCurrencyRate = -1;
            mCurrencyDateTime = System.Data.SqlTypes.SqlDateTime.MinValue.Value;

            mSplit_ReservationID = -1;

			Initialise();
		}
		
		/// <summary>
		/// Seeds the same fields as the default constructor, then tries Load for a positive ID.
		/// Initialise runs only when the ID is zero or less or Load returns false, so a successful
		/// load is not overwritten by defaults. If Load throws, the constructor throws too.
		/// </summary>
		public SdhReservation
			(
			int pResID
			)
		{
            mETA = "";
            mETD = "";
            mGroupName = "";
            mDepositRecalc = true;
            mCommissionRecalc = true;
            mChargeMaster = true;
            mCRSFolio = -1;
            mLocalGroundHandler = "";
            mInternationalGroundHandler = "";

            mCustomRateID = -1;
            mIntTourOperatorID = -1;

            mCurrencyRate = -1;
            mCurrencyDateTime = System.Data.SqlTypes.SqlDateTime.MinValue.Value;

            mSplit_ReservationID = -1;

			// Load(int) also rejects IDs of zero or less; this check sends such IDs straight to
			// Initialise without calling it.
			if( pResID > 0 )
			{
				// When the load finds nothing, the object falls back to defaults, so ReservationID
				// reads -1 instead of pResID.
				if( ! Load(pResID) )
				{
					Initialise();		
				}
			}
			else
			{
				Initialise();
			}
		}

        /// <summary>
        /// An empty ID list gives a new empty list without querying. A null list throws
        /// NullReferenceException at the Count check.
        /// </summary>
        public List<SdhReservation> LoadReservations(List<int> pResIDs)
        {
            if (pResIDs.Count > 0)
                return Load(pResIDs);
            else
                return new List<SdhReservation>();
        }
        /// <summary>
        /// Null or empty filter text gives an empty list and never an unfiltered load.
        /// </summary>
        public List<SdhReservation> LoadReservations(string pWhere)
        {
            if (!string.IsNullOrEmpty(pWhere))
                return Load(pWhere);
            else
                return new List<SdhReservation>();
        }
        #endregion

        #region Private Methods

        #region Initialise

        /// <summary>
        /// Resets the object to default values: ID fields to -1, counts and amounts to 0, text to
        /// empty strings, dates to now, and flags to fixed defaults. It writes the fields directly,
        /// so setter side effects such as the CustomRateID delete do not run. It is public, so
        /// callers can also use it to clear a loaded object.
        /// </summary>
        public void Initialise()
		{

            mChannelID = -1;
			// Chained assignment gives each field in this chain -1. Just below, mResTypeID and
			// mReferalID get 0 while mResReasonID gets -1.
			mReservationID			=
            mGroupResID             =
            mRateNameID             =
			mContactID				=
			mProductID				=
			mOtherAccID		        =
            mConfResID              = 
            mConferenceTypeID       =
            mAgentID                =
            mAgentID2               = -1;

            mResTypeID              = 0;
            mResReasonID            = -1;
            mReferalID              = 0;

            mAdults                 = 
            mChild1                 =
            mChild2                 = 
            mChild3                 = 0;
			mReservationStatusID	= 0;
            // Reads the active venue from GarletorCache. If ActiveVenue is null this throws, which
            // makes both constructors throw too.
            mVenueID                = GarletorCache.ActiveVenue.VenueID;

			// This chain ends in mCreatedBy = "", so every listed text field, CancelReason and
			// CreatedBy included, becomes an empty string, not null.
			mAttention				=	
			mRemarks				=	
			mVoucher				= 
			mWebResNumber			=	
			mGroupName				= 
			mVATRegNo				=	
			mUserText1				=	
			mUserText3				=	
			mETA					=	
			mETD					=	
			mStartTime				= 
            mCancelReason           =
			mEndTime				= mCreatedBy = "";

			mWebGroupGUID			= System.Guid.Empty;
			mWebGUID				= System.Guid.Empty;

            mCancelByUserID         =
            mBookedByContactID      = 
			mPaymentContactID		= -1;

            mContacts = null;
			
			// DateTime.Now is read once and the same value passes through the whole chain, so
			// arrival, departure, creation, cancel and deposit dates are identical. Because
			// deposit then equals departure, DepositDate reads back as the arrival date, which is
			// that same moment.
			mDepositDate			= mConfDepositDate = mConfPaymentDate =
			mDateArrival			= mDateDeparture = mCancelDate = mDateCreated = DateTime.Now;
            // Set to MaxValue rather than now, as is mAutoCancelDate further down.
            mHoldExpire = DateTime.MaxValue;

			mIsSpecialColor			= false;
			mIsTempStorage			= false;
			mIsTentative			= false;
            mIntChecked             = false;
            mCommRecalc             = true;
            mDepositRecalc          = true;
            mCommissionRecalc       = true;
			
            mAgentAsked             = false;
            mGuestPays              = true;
            mIsConverted            = false;

			mIsActive				= true;
			mIs24Hours				= true;

			mNoMove					=mPOSBlock = mNoShow = mAcceptPrice = false;

			mIsActive				= true;
			mIsConfRoom				= false;
			mIsConference			= false;

            mIgnoreAuto             = false;
			mMarketCatID			=
            mReservationText3ID     = 0;
			
			mDepositPercentage		=
			mConfDepositPercentage	= 
			mConfPaymentPercentage	= 0;

			mDepositAmount			=
			mConfDepositAmount		=
			mConfPaymentAmount		= 0;

			mBalanceGuest			=
			mBalanceCompany			= 0;

			mReservationStatusID	= 0;

            mAutomateGroupCharges   = false;
            mChargeMaster = true;
            mDisableDates = 
            mDisableMovingRooms = 
            mDisableCancelRooms = 
            mDisableSplitRooms = 
            mDisableRemoveFromGroup = false;

            mCRSFolio = -1;
            mLocalGroundHandler = "";
            mInternationalGroundHandler = "";

            mPricePerDayChild1 = 0;
            mPricePerDayChild2 = 0;
            mPricePerDayChild3 = 0;
            mPricePerDayExtraAdult = 0;
            mPricePerDaySingle = 0;
            mPricePerDayUnit = 0;
            mAccommodationTotal = 0;

            mNoChargeSingleAdult = false;
            mNoChargeSharingAdult = false;
            mNoChargeExtraAdult = false;
            mNoChargeUnitPrice = false;
            mNoChargeChild1 = false;
            mNoChargeChild2 = false;
            mNoChargeChild3 = false;

            mCustomRateID = -1;
            mRateTotal = 0;
            mFromVenueID = -1;

            mOnlineCommissionPerc = 0;
            mOnlineCommissionAmount = 0;
            mOnlineDepositTotal = decimal.Zero;
            mOnlineCommissionDeducted = false;
            mFromOwnWebsite = false;
            
            mSurveyManualControl = false;
            mSurveyUploaded = false;

            mCustomDeposit = false;
            mForceLongStayRule = false;
            mExcludeCommission = false;

            // Matches the constructors' values, so a reset object and a new one have the same
            // currency defaults.
            mCurrencyRate = -1;
            mCurrencyDateTime = System.Data.SqlTypes.SqlDateTime.MinValue.Value;

            mSplit_ReservationID = -1;

            KeyCardCreated = false;
            ExcludeLocalPricePDF = false;
            HasVirtualCardPayment = false;
            // UpdateAvailability starts as true, while the other auto-properties set just above
            // start as false.
            UpdateAvailability = true;

            mAutoCancelDate = DateTime.MaxValue;
            mIsAutoCancel = true;
        }

        #endregion

        #region doLoad

        /// <summary>
        /// Guid.Empty is rejected without a query. Otherwise success means doLoad returned at least
        /// one item; the returned list is not kept here.
        /// </summary>
        public bool Load(System.Guid pWebGUID)
        {
            if (pWebGUID == System.Guid.Empty)
                return false;

            List<SdhReservation> aList = this.doLoad(selectQueryString(pWebGUID));

            return (aList.Count > 0);
        }



        /// <summary>
        /// IDs of zero or less return false without a query. Otherwise it works like the Guid
        /// overload, reporting whether doLoad returned anything.
        /// </summary>
        public bool Load(int pResID)
        {
            if (pResID <= 0)
                return false;

            List<SdhReservation> aList = this.doLoad(selectQueryString(pResID));
            return (aList.Count > 0);
        }

        /// <summary>
        /// Appends pWhere exactly as given to the text from getQueryString, so it must be written
        /// to follow that text directly. Null or empty returns an empty list instead of running the
        /// base query alone.
        /// </summary>
        public List<SdhReservation> Load(string pWhere)
        {
            List<SdhReservation> aList;

            if (string.IsNullOrEmpty(pWhere))
                return new List<SdhReservation>();

            aList = doLoad(getQueryString() + pWhere);

            return aList;
        }

        /// <summary>
        /// An empty list returns an empty result without a query. A null list throws
        /// NullReferenceException at the Count check, as in LoadReservations.
        /// </summary>
        public List<SdhReservation> Load(List<int> pReserIDs)
        {
            List<SdhReservation> aList;

            if (pReserIDs.Count <= 0)
                return new List<SdhReservation>();

            aList = doLoad(selectQueryString(pReserIDs));

            return aList;
        }

        #endregion

        #endregion
    }
}
