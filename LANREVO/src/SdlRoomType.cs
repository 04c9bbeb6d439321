/*
 * Stores the room types of a venue in the SdRoomTypes table, together with each type's per-channel
 * room, rate and hotel codes, its facility links, its bed setups and its policy setups. An
 * instance mirrors one row. load fills it by RoomTypeID and also pulls its facilities. save and
 * updateRoomTypeFromChannel first settle ProductTypeID and RoomTypeID, then insert or update, and
 * finally rewrite the facility links through linkFacilitiesToRoomType. Static members work on the
 * table directly by VenueID and ProductTypeID (or RoomTypeID), and pick one channel's columns from
 * a SdlReservation.SyncType or a channel ID. Every database call opens its own connection from
 * SdlDB.newConnection, and failures are rethrown wrapped in a new Exception, most of them after
 * SdlDB.WriteLog.
 */
namespace LANREVO
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>
    /// The class is marked serializable, so every field type must be serializable too; the nested
    /// RoomTypeFacility and RoomTypeBedSetup structs held in the lists carry the same attribute.
    /// The field initialisers and initNew give the same defaults, except that initNew leaves the
    /// channel code fields alone.
    /// </summary>
    [Serializable()]
    public class SdlRoomType
    {
        /// <summary>
        /// Identity fields start at -1, and the database methods treat any value of zero or below
        /// as "not set". save allocates a ProductTypeID for such a value and looks up or inserts a
        /// RoomTypeID, and many static methods return early when given one.
        /// </summary>
        int mProductTypeID = -1;
        int mVenueID = -1;
        bool mAlwaysVisible = true;
        /// <summary>
        /// Kept as text. load and LoadAll put the same "06:00" back when the DisplayTime column is
        /// NULL, and save writes the string as it stands.
        /// </summary>
        string mDisplayTime = "06:00";
        /// <summary>
        /// Channel codes below are plain strings that start empty, and the loaders turn NULL
        /// columns into "". Callers therefore see empty strings rather than null on a loaded
        /// object.
        /// </summary>
        private string mProductTypeName = "";
        private string meResRoomCode = "";
        private string meResRate1Code = "";
        private string meResRate2Code = "";
        private string meResRate3Code = "";
        private string mIn1RoomCode = "";
        private string mStaahRoomCode = "";
        private string mAgodaRoomCode = "";
        private string mAgodaRate1Code = "";
        private string mAgodaRate2Code = "";
        private string mAgodaRate3Code = "";
        private string mSabreRoomCode = "";
        private string mSabreHotelCode = "";
        private string mMyAllocatorRoomCode = "";
        private string mMyAllocatorHotelCode = "";
        private string mHostelWorldRoomCode = "";
        private string mHostelWorldHotelCode = "";
        private string mSiteMinderRoomCode = "";
        private string mSiteMinderRate1Code = "";
        private string mSiteMinderRate2Code = "";
        private string mSiteMinderRate3Code = "";
        private string mProductTypeDescription = "";
        /// <summary>
        /// Holds image slot numbers, not image data or a count. The loaders add 1 to 4 for each
        /// Image1 to Image4 column that is not NULL, so a row with only Image1 and Image3 filled
        /// gives [1, 3] and a Count of 2.
        /// </summary>
        private List<int> mImagesLoaded = new List<int>();
        private bool mShowCRS = true;
        private bool mShowWebsite = true;
        private bool mShowIntegrator = true;
        /// <summary>
        /// Surrogate key of the SdRoomTypes row, separate from ProductTypeID. save and
        /// updateRoomTypeFromChannel use it to choose between UPDATE and INSERT, and after an
        /// insert it holds the value returned by OUTPUT inserted.RoomTypeID.
        /// </summary>
        private int mRoomTypeID = -1;
        /// <summary>
        /// Written by save and updateRoomTypeFromChannel and read back with SdlDB.SQLGetId. The -1
        /// default is the value those methods hand to SdlDB.SQLSetIdParm when nothing was set.
        /// </summary>
        private int mBookingComRoomTypeID = -1;
        /// <summary>
        /// Starts as string.Empty, the same value as "". Besides ProductTypeName, it is the only
        /// text field that updateRoomTypeFromChannel writes.
        /// </summary>
        private string mBookingComName = string.Empty;
        private string mBookingComRoomCode = "";
        private string mBookingComRate1Code = "";
        private string mBookingComRate2Code = "";
        private string mBookingComRate3Code = "";
        private string mNBridgeRoomCode = "";
        private string mExpediaRoomCode = "";
        private string mExpediaRate1Code = "";
        private string mExpediaRate2Code = "";
        private string mExpediaRate3Code = "";
        private string mTripAdvisorRoomCode = "";
        private string mTripAdvisorRate1Code = "";
        private string mTripAdvisorRate2Code = "";
        private string mTripAdvisorRate3Code = "";
        /// <summary>
        /// Hotel codes are stored on every room-type row rather than once per venue. SetHotelCode
        /// without a product type therefore writes the same value to all rows of a venue, and
        /// getHotelCode picks a single row to read it from.
        /// </summary>
        private string mAgodaHotelCode = "";
        private string mBookingComHotelCode = "";
        private string meResHotelCode = "";
        private string mExpediaHotelCode = "";
        private string mIn1HotelCode = "";
        private string mNBridgeHotelCode = "";
        private string mSiteMinderHotelCode = "";
        private string mStaahHotelCode = "";
        private string mTripAdvisorHotelCode = "";
        /// <summary>
        /// The five pax limits default to 0 here, but load turns a NULL column into 2 for all five,
        /// while LoadAll uses 2 only for MaxPax and 0 for the other four. The value seen for a NULL
        /// column therefore depends on which loader filled the object.
        /// </summary>
        private int mMaxPax = 0;
        private int mMaxPaxAdults = 0;
        private int mMaxPaxChild1 = 0;
        private int mMaxPaxChild2 = 0;
        private int mMaxPaxChild3 = 0;
        private string mChildPolicy = "";
        /// <summary>
        /// LoadAll and LoadAllWithoutRoomCodes order rows by DisplaySequence and then
        /// ProductTypeID, so equal sequence numbers fall back to product type order.
        /// </summary>
        private int mDisplaySequence = 0;
        /// <summary>
        /// This field is never written back. The loaders fill it from a COUNT over SdRooms for the
        /// same ProductTypeID and VenueID, and save and UpdateRoomTypesCount store a freshly
        /// computed count in the column instead of this value.
        /// </summary>
        private int mRoomCount = 0;
        /// <summary>
        /// The loaders replace the facility and bed setup lists wholesale rather than merging them.
        /// save persists Facilities through linkFacilitiesToRoomType, while BedSetups are persisted
        /// only by the static SaveRoomTypeBedSetups.
        /// </summary>
        private List<RoomTypeFacility> mFacilities = new List<RoomTypeFacility>();
        private string mVideoLink = "";
        private List<RoomTypeBedSetup> mBedSetups = new List<RoomTypeBedSetup>();
        private bool mSmoking = false;
        /// <summary>
        /// Kept as a double, although load reads the column with GetDecimal and save writes it
        /// through a Decimal parameter. The value is therefore converted between decimal and double
        /// in each direction.
        /// </summary>
        private double mFloorSize = 0;
        /// <summary>
        /// Links the row to an SdChannelProperties entry. initNew sets it to -1, and save and
        /// updateRoomTypeFromChannel turn any value of zero or below into -1 before writing it.
        /// RemoveRoomTypeFromProperty sets the column to NULL, and LoadAll uses the value to scope
        /// the bed setup query.
        /// </summary>
        public int ChannelPropertyID { get; set; }

        /// <summary>
        /// Booking.com RoomCode associated to RoomTypeID
        /// </summary>
        public string BookingComRoomCode { get { return mBookingComRoomCode; } set { mBookingComRoomCode = value; } }

        /// <summary>
        /// Unique Booking.com Room type ID
        /// </summary>
        public int BookingComRoomTypeID { get { return mBookingComRoomTypeID; } set { mBookingComRoomTypeID = value; } }

        /// <summary>
        /// Unique Booking.com Room type Name
        /// </summary>
        public string BookingComName { get { return mBookingComName; } set { mBookingComName = value; } }

        /// <summary>
        /// Booking.com rate1code associated to RoomTypeID
        /// </summary>
        public string BookingComRate1Code { get { return mBookingComRate1Code; } set { mBookingComRate1Code = value; } }

        /// <summary>
        /// Booking.com rate2code associated to RoomTypeID
        /// </summary>
        public string BookingComRate2Code { get { return mBookingComRate2Code; } set { mBookingComRate2Code = value; } }

        /// <summary>
        /// Booking.com rate3code associated to RoomTypeID
        /// </summary>
        public string BookingComRate3Code { get { return mBookingComRate3Code; } set { mBookingComRate3Code = value; } }

        /// <summary>
        /// Room Count
        /// </summary>
        public int RoomCount { get { return mRoomCount; } set { mRoomCount = value; } }

        /// <summary>
        /// Room type id
        /// </summary>
        public int RoomTypeID { get { return mRoomTypeID; } set { mRoomTypeID = value; } }

        /// <summary>
        /// Room display sequence
        /// </summary>
        public int DisplaySequence { get { return mDisplaySequence; } set { mDisplaySequence = value; } }

        /// <summary>
        /// Whether to show room on CRS
        /// </summary>
        public bool ShowCRS { get { return mShowCRS; } set { mShowCRS = value; } }

        /// <summary>
        /// Whether to show room on Website? default = true
        /// </summary>
        public bool ShowWebsite { get { return mShowWebsite; } set { mShowWebsite = value; } }

        /// <summary>
        /// ON\OFF switch to see whether the room will be displayed on integrated websites.
        /// </summary>
        public bool ShowIntegrator { get { return mShowIntegrator; } set { mShowIntegrator = value; } }

        /// <summary>
        /// How many images are loaded
        /// </summary>
        public List<int> ImagesLoaded { get { return mImagesLoaded; } set { mImagesLoaded = value; } }

        /// <summary>
        /// Default = true
        /// </summary>
        public bool AlwaysVisible { get { return mAlwaysVisible; } set { mAlwaysVisible = value; } }

        /// <summary>
        /// Default = loading page 06:00 in the morning showing today
        /// </summary>
        public string DisplayTime { get { return mDisplayTime; } set { mDisplayTime = value; } }

        /// <summary>
        /// Rate/Roomtype name
        /// </summary>
        public string ProductTypeDescription { get { return mProductTypeDescription; } set { mProductTypeDescription = value; } }

        /// <summary>
        /// Max pax
        /// </summary>
        public int MaxPax { get { return mMaxPax; } set { mMaxPax = value; } }

        /// <summary>
        /// Maps to the MaxPaxAdult column (singular) in every statement of this class. Like the
        /// other pax limits, save writes it through SdlDB.SQLSetIdParm.
        /// </summary>
        public int MaxPaxAdults { get { return mMaxPaxAdults; } set { mMaxPaxAdults = value; } }

        /// <summary>
        /// The child maxima are three separate columns. Each is read with GetInt16, so the columns
        /// must hold 16-bit integers, or the read throws an InvalidCastException and the load
        /// fails.
        /// </summary>
        public int MaxPaxChild1 { get { return mMaxPaxChild1; } set { mMaxPaxChild1 = value; } }

        public int MaxPaxChild2 { get { return mMaxPaxChild2; } set { mMaxPaxChild2 = value; } }

        public int MaxPaxChild3 { get { return mMaxPaxChild3; } set { mMaxPaxChild3 = value; } }


        /// <summary>
        /// eRes RoomCode associated to ProductTypeID
        /// </summary>
        public string eResRoomCode { get { return meResRoomCode; } set { meResRoomCode = value; } }

        /// <summary>
        /// eRes Rate1Code associated to ProductTypeID
        /// </summary>
        public string eResRate1Code { get { return meResRate1Code; } set { meResRate1Code = value; } }

        /// <summary>
        /// eRes Rate2Code associated to ProductTypeID
        /// </summary>
        public string eResRate2Code { get { return meResRate2Code; } set { meResRate2Code = value; } }

        /// <summary>
        /// eRes Rate3Code associated to ProductTypeID
        /// </summary>
        public string eResRate3Code { get { return meResRate3Code; } set { meResRate3Code = value; } }

        /// <summary>
        /// The Agoda room code and its three rate codes are written together by setAgodaRoomCodes,
        /// keyed by ProductTypeID and VenueID. save and updateRoomTypeFromChannel never write these
        /// columns.
        /// </summary>
        public string AgodaRoomCode { get { return mAgodaRoomCode; } set { mAgodaRoomCode = value; } }

        public string AgodaRate1Code { get { return mAgodaRate1Code; } set { mAgodaRate1Code = value; } }

        public string AgodaRate2Code { get { return mAgodaRate2Code; } set { mAgodaRate2Code = value; } }

        public string AgodaRate3Code { get { return mAgodaRate3Code; } set { mAgodaRate3Code = value; } }


        /// <summary>
        /// The Sabre, MyAllocator and HostelWorld room codes have no setter method here. They are
        /// read by load and LoadAll, and matched by the sync-type overloads of GetProductTypeID and
        /// GetRoomInfos.
        /// </summary>
        public string SabreRoomCode { get { return mSabreRoomCode; } set { mSabreRoomCode = value; } }

        public string MyAllocatorRoomCode { get { return mMyAllocatorRoomCode; } set { mMyAllocatorRoomCode = value; } }

        public string HostelWorldRoomCode { get { return mHostelWorldRoomCode; } set { mHostelWorldRoomCode = value; } }

        /// <summary>
        /// In1 has a room code and a hotel code but no rate codes. setIn1RoomCodes writes the room
        /// code, and the hotel code is written through SetHotelCode with SyncType.In1.
        /// </summary>
        public string In1RoomCode { get { return mIn1RoomCode; } set { mIn1RoomCode = value; } }


        /// <summary>
        /// Like In1, Staah has no rate codes here. setStaahRoomCodes writes the room code alone.
        /// </summary>
        public string StaahRoomCode { get { return mStaahRoomCode; } set { mStaahRoomCode = value; } }


        /// <summary>
        /// GetRoomInfo strips '?' characters from the rate codes it returns, but the codes held on
        /// this object keep whatever was stored.
        /// </summary>
        public string SiteMinderRoomCode { get { return mSiteMinderRoomCode; } set { mSiteMinderRoomCode = value; } }

        public string SiteMinderRate1Code { get { return mSiteMinderRate1Code; } set { mSiteMinderRate1Code = value; } }

        public string SiteMinderRate2Code { get { return mSiteMinderRate2Code; } set { mSiteMinderRate2Code = value; } }

        public string SiteMinderRate3Code { get { return mSiteMinderRate3Code; } set { mSiteMinderRate3Code = value; } }

        public string NBridgeRoomCode { get { return mNBridgeRoomCode; } set { mNBridgeRoomCode = value; } } // New for NB


        /// <summary>
        /// setExpediaRoomCodes writes these four columns as a group. GetRoomInfos skips rows whose
        /// Expedia room code is NULL or '?' when room codes are requested.
        /// </summary>
        public string ExpediaRoomCode { get { return mExpediaRoomCode; } set { mExpediaRoomCode = value; } }

        public string ExpediaRate1Code { get { return mExpediaRate1Code; } set { mExpediaRate1Code = value; } }

        public string ExpediaRate2Code { get { return mExpediaRate2Code; } set { mExpediaRate2Code = value; } }

        public string ExpediaRate3Code { get { return mExpediaRate3Code; } set { mExpediaRate3Code = value; } }


        /// <summary>
        /// GetRoomInfo and GetRoomInfos select no MaxPax for the TripAdvisor sync type, so
        /// RoomInfo.MaxPax stays 0 for these rows.
        /// </summary>
        public string TripAdvisorRoomCode { get { return mTripAdvisorRoomCode; } set { mTripAdvisorRoomCode = value; } }

        public string TripAdvisorRate1Code { get { return mTripAdvisorRate1Code; } set { mTripAdvisorRate1Code = value; } }

        public string TripAdvisorRate2Code { get { return mTripAdvisorRate2Code; } set { mTripAdvisorRate2Code = value; } }

        public string TripAdvisorRate3Code { get { return mTripAdvisorRate3Code; } set { mTripAdvisorRate3Code = value; } }

        public string AgodaHotelCode { get { return mAgodaHotelCode; } set { mAgodaHotelCode = value; } }

        public string SabreHotelCode
        {
            get { return mSabreHotelCode; }
            set { mSabreHotelCode = value; }
        }

        public string MyAllocatorHotelCode
        {
            get { return mMyAllocatorHotelCode; }
            set { mMyAllocatorHotelCode = value; }
        }

        public string HostelWorldHotelCode { get { return mHostelWorldHotelCode; } set { mHostelWorldHotelCode = value; } }

        /// <summary>
        /// Besides getHotelCode and SetHotelCode, this column is read by GetBDCHotelCodes, by
        /// getVenueIDFromHotelCode for channel 84 and by GetChannelPropertyRoomTypes.
        /// RemoveRoomTypeFromProperty sets it to NULL.
        /// </summary>
        public string BookingComHotelCode
        {
            get { return mBookingComHotelCode; }
            set { mBookingComHotelCode = value; }
        }

        public string eResHotelCode { get { return meResHotelCode; } set { meResHotelCode = value; } }

        public string ExpediaHotelCode
        {
            get { return mExpediaHotelCode; }
            set { mExpediaHotelCode = value; }
        }

        public string In1HotelCode { get { return mIn1HotelCode; } set { mIn1HotelCode = value; } }

        public string NBridgeHotelCode { get { return mNBridgeHotelCode; } set { mNBridgeHotelCode = value; } }

        public string SiteMinderHotelCode { get { return mSiteMinderHotelCode; } set { mSiteMinderHotelCode = value; } }

        public string StaahHotelCode { get { return mStaahHotelCode; } set { mStaahHotelCode = value; } }

        public string TripAdvisorHotelCode { get { return mTripAdvisorHotelCode; } set { mTripAdvisorHotelCode = value; } }


        /// <summary>
        /// Together with VenueID, this is the key most static setters and readers use. Updates
        /// keyed this way change every matching row. save asks SdlDB.getNextValue for a new value
        /// when this is not set.
        /// </summary>
        public int ProductTypeID { get { return mProductTypeID; } set { mProductTypeID = value; } }

        /// <summary>
        /// save and updateRoomTypeFromChannel return false before any database work when this is
        /// zero or below.
        /// </summary>
        public int VenueID { get { return mVenueID; } set { mVenueID = value; } }

        public string ProductTypeName { get { return mProductTypeName; } set { mProductTypeName = value; } }

        public string ChildPolicy { get { return mChildPolicy; } set { mChildPolicy = value; } }

        /// <summary>
        /// Replaced by load and LoadAll with the result of getRoomTypeFacilities. save relinks
        /// facilities only when this list is non-empty.
        /// </summary>
        public List<RoomTypeFacility> Facilities { get { return mFacilities; } set { mFacilities = value; } }
        /// <summary>
        /// Filled only by LoadAll, with one GetRoomTypeBedSetups query per room type. load and save
        /// neither read nor write it.
        /// </summary>
        public List<RoomTypeBedSetup> BedSetups { get { return mBedSetups; } set { mBedSetups = value; } }

        public string VideoLink { get { return mVideoLink; } set { mVideoLink = value; } }

        /// <summary>
        /// The loaders read Smoking with GetBoolean and no NULL check, so a NULL Smoking column
        /// makes the read throw and the whole load fail.
        /// </summary>
        public bool Smoking { get { return mSmoking; } set { mSmoking = value; } }

        public double FloorSize { get { return mFloorSize; } set { mFloorSize = value; } }

        public enum RoomFilter
        {
            All = 0,
            CRS = 1,
            Website = 2,
            Integrator = 3
        }

        /// <summary>
        /// Lightweight projection built by GetProductTypes. Its RoomTypeID field is filled from the
        /// ProductTypeID column, not from the RoomTypeID key.
        /// </summary>
        [Serializable()]
        public struct RoomType
        {
            public string Name;
            public string WebDescription;
            public int MaxPax;
            public int RoomTypeID;
        }

        /// <summary>
        /// One channel's view of a room type, built by GetRoomInfo and GetRoomInfos. Fields that
        /// the chosen sync type does not select keep their struct defaults, so strings may be null
        /// rather than empty and MaxPax may be 0.
        /// </summary>
        public struct RoomInfo
        {
            public int VenueID;
            public string HotelCode;
            public string RoomCode;
            public string Rate1Code;
            public string Rate2Code;
            public string Rate3Code;
            public int MaxPax;
            public int ProductTypeID;
            public string ProductTypeName;
        }

        /// <summary>
        /// Mirrors one row of the SdlRoomTypeFacilities catalogue. Only RoomTypeFacilityID is
        /// stored in the SxRoomTypeFacilities link table; the other fields are read back from the
        /// catalogue.
        /// </summary>
        [Serializable()]
        public struct RoomTypeFacility
        {
            public int BookingComFacilityID;
            public int TripAdvisorFacilityID;
            public int RoomTypeFacilityID;
            public string Description;
        }

        /// <summary>
        /// Mirrors one SdlRoomTypeSetups row. GetRoomTypeBedSetups fills VenueID and ProductTypeID
        /// from its arguments rather than from columns, and fills SubRoomNo as text although it is
        /// read as a number.
        /// </summary>
        [Serializable()]
        public struct RoomTypeBedSetup
        {
            public int BedSetupID;
            public int VenueID;
            public int ProductTypeID;
            public string Description;
            public int Quantity;
            public int Pax;
            public string SubRoomNo;
            public string SubRoomType;
            public bool PrivateBathroom;
        }

        /// <summary>
        /// Result of GetBookingComImageTagIDs: one tag ID and one flag for each of image slots 1 to
        /// 4. A missing row or a NULL flag leaves the flag false.
        /// </summary>
        public struct BDCImageTags
        {
            public int Image1TagID;
            public int Image2TagID;
            public int Image3TagID;
            public int Image4TagID;
            public bool IsMain1;
            public bool IsMain2;
            public bool IsMain3;
            public bool IsMain4;
        }


        /// <summary>
        /// Runs the same reset that load uses, so a new instance starts with the defaults described
        /// on the fields.
        /// </summary>
        public SdlRoomType()
        {
            initNew();
        }

        /// <summary>
        /// Resets the identity, descriptive, capacity, visibility and list fields, and gives each
        /// list a fresh instance, so lists handed out earlier are not cleared. The channel room,
        /// rate and hotel codes, BookingComRoomTypeID and BookingComName are not reset, so an
        /// instance reused for load keeps its earlier codes when no row is found.
        /// </summary>
        private void initNew()
        {
            mRoomTypeID = -1;
            mProductTypeID = -1;
            mVenueID = -1;
            mProductTypeName = "";
            mProductTypeDescription = "";
            mMaxPax = 0;
            mMaxPaxAdults = 0;
            mMaxPaxChild1 = 0;
            mMaxPaxChild2 = 0;
            mMaxPaxChild3 = 0;
            mAlwaysVisible = true;
            mDisplayTime = "06:00";
            mImagesLoaded = new List<int>();
            mShowCRS = true;
            mShowWebsite = true;
            mShowIntegrator = true;
            mDisplaySequence = 0;
            mRoomCount = 0;
            mChildPolicy = "";
            mFacilities = new List<RoomTypeFacility>();
            mBedSetups = new List<RoomTypeBedSetup>();
            mVideoLink = "";
            mSmoking = false;
            mFloorSize = 0;
            ChannelPropertyID = -1;
        }

        /// <summary>
        /// load of the details of a SdlRoomType object.
        /// </summary>
        /// <param name="RoomTypeID">the id of the SdlRoomType you would like to load</param>
        /// <returns>true/false is load was successful</returns>
        public bool load(int RoomTypeID)
        {
            // The reset comes first, so an empty lookup leaves defaults rather than an earlier
            // row's values; the channel codes are the exception, as noted on initNew.
            initNew();
            // null reference or no id passed, lets leave
            if (RoomTypeID <= 0) return false;
            // Stays false unless a row is read, so an ID with no row returns false without an
            // exception, while a database error is rethrown instead.
            bool result = false;
            SqlDataReader rs = null;
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // The ordinal reads below depend on this exact column order. Ordinals 11 to 14 are
                // the image CASE flags (0 or 1), 24 is the sub-select counting SdRooms rows with
                // the same ProductTypeID and VenueID, and 69 is ChannelPropertyID. Inserting or
                // moving a column means renumbering every reader call that follows it.
                SqlCommand comm =
                    new SqlCommand(
                                   "SELECT RoomTypeID,ProductTypeID,VenueID,ProductTypeName,eResRoomCode,In1RoomCode,MaxPax,StaahRoomCode,ProductTypeDescription,AlwaysVisible,DisplayTime,(CASE WHEN (Image1 IS NULL) THEN 0 ELSE 1 end) AS Image1Loaded,(CASE WHEN (Image2 IS NULL) THEN 0 ELSE 1 end) AS Image2Loaded,(CASE WHEN (Image3 IS NULL) THEN 0 ELSE 1 end) AS Image3Loaded,(CASE WHEN (Image4 IS NULL) THEN 0 ELSE 1 end) AS Image4Loaded,SiteMinderRoomCode,MaxPaxChild1,MaxPaxChild2,MaxPaxChild3,MaxPaxAdult,ShowCRS,ShowWebsite,ShowIntegrator,DisplaySequence,(SELECT COUNT(*) FROM SdRooms P (NOLOCK) WHERE P.ProductTypeID=SdRoomTypes.ProductTypeID AND P.VenueID = SdRoomTypes.VenueID),BookingComRoomCode,BookingComRate1Code,BookingComRate2Code,BookingComRate3Code,NBridgeRoomCode,ExpediaRoomCode,ExpediaRate1Code,ExpediaRate2Code,ExpediaRate3Code,TripAdvisorRoomCode,TripAdvisorRate1Code,TripAdvisorRate2Code,TripAdvisorRate3Code,SiteMinderRate1Code,SiteMinderRate2Code,SiteMinderRate3Code,ChildPolicy,VideoLink,eResRate1Code,eResRate2Code,eResRate3Code,AgodaRoomCode,AgodaRate1Code,AgodaRate2Code,AgodaRate3Code,BookingComRoomTypeID,AgodaHotelCode,BookingComHotelCode,eResHotelCode,ExpediaHotelCode,In1HotelCode,NBridgeHotelCode,SiteMinderHotelCode,StaahHotelCode,TripAdvisorHotelCode,SabreRoomCode,SabreHotelCode,MyAllocatorRoomCode,MyAllocatorHotelCode,HostelWorldRoomCode,HostelWorldHotelCode,Smoking,FloorSize,BookingComName,ChannelPropertyID FROM SdRoomTypes (NOLOCK) WHERE RoomTypeID=" +
                                   RoomTypeID, db);
                db.Open();
                rs = comm.ExecuteReader();
                // RoomTypeID is the key, so only the first row is read and any further rows are
                // ignored.
                if (rs.Read())
                {
                    result = true;
                    mRoomTypeID = SdlDB.SQLGetId(rs, 0);
                    mProductTypeID = SdlDB.SQLGetId(rs, 1);
                    mVenueID = SdlDB.SQLGetId(rs, 2);
                    mProductTypeName = (rs.IsDBNull(3) ? "" : rs.GetString(3));
                    meResRoomCode = (rs.IsDBNull(4) ? "" : rs.GetString(4));
                    mIn1RoomCode = (rs.IsDBNull(5) ? "" : rs.GetString(5));
                    // A NULL MaxPax becomes 2. GetInt16 requires a 16-bit integer column, and the
                    // short is widened to the int field.
                    mMaxPax = (rs.IsDBNull(6) ? 2 : rs.GetInt16(6));
                    mStaahRoomCode = (rs.IsDBNull(7) ? "" : rs.GetString(7));
                    mProductTypeDescription = (rs.IsDBNull(8) ? "" : rs.GetString(8));
                    // A NULL AlwaysVisible counts as true, because the || returns before
                    // GetBoolean, which would throw on NULL.
                    mAlwaysVisible = (rs.IsDBNull(9) || rs.GetBoolean(9));

                    mDisplayTime = (rs.IsDBNull(10) ? "06:00" : rs.GetString(10));

                    // The CASE expressions yield non-NULL integers, so GetInt32 needs no IsDBNull
                    // check. For example, flags 1, 0, 1, 0 build the list [1, 3].
                    mImagesLoaded = new List<int>();

                    if (rs.GetInt32(11) > 0) mImagesLoaded.Add(1);
                    if (rs.GetInt32(12) > 0) mImagesLoaded.Add(2);
                    if (rs.GetInt32(13) > 0) mImagesLoaded.Add(3);
                    if (rs.GetInt32(14) > 0) mImagesLoaded.Add(4);

                    mSiteMinderRoomCode = (rs.IsDBNull(15) ? "" : rs.GetString(15));

                    // Unlike LoadAll, which uses 0, load turns a NULL child or adult maximum into
                    // 2.
                    mMaxPaxChild1 = (rs.IsDBNull(16) ? 2 : rs.GetInt16(16));
                    mMaxPaxChild2 = (rs.IsDBNull(17) ? 2 : rs.GetInt16(17));
                    mMaxPaxChild3 = (rs.IsDBNull(18) ? 2 : rs.GetInt16(18));
                    mMaxPaxAdults = (rs.IsDBNull(19) ? 2 : rs.GetInt16(19));

                    // The three visibility flags are read without IsDBNull, so each column must be
                    // non-NULL. A NULL value throws inside the try and surfaces as the wrapped
                    // load exception.
                    mShowCRS = rs.GetBoolean(20);
                    mShowWebsite = rs.GetBoolean(21);
                    mShowIntegrator = rs.GetBoolean(22);
                    // Read through SdlDB.SQLGetId here, while LoadAll reads the same column with
                    // IsDBNull and GetInt32.
                    mDisplaySequence = SdlDB.SQLGetId(rs, 23);

                    // This is the live count from the sub-select, not the stored RoomCount column.
                    // COUNT(*) never returns NULL, so the 0 branch is not taken for this column.
                    mRoomCount = (rs.IsDBNull(24) ? 0 : rs.GetInt32(24));

                    mBookingComRoomCode = (rs.IsDBNull(25) ? "" : rs.GetString(25));
                    mBookingComRate1Code = (rs.IsDBNull(26) ? "" : rs.GetString(26));
                    mBookingComRate2Code = (rs.IsDBNull(27) ? "" : rs.GetString(27));
                    mBookingComRate3Code = (rs.IsDBNull(28) ? "" : rs.GetString(28));

                    mNBridgeRoomCode = (rs.IsDBNull(29) ? "" : rs.GetString(29));

                    mExpediaRoomCode = (rs.IsDBNull(30) ? "" : rs.GetString(30));
                    mExpediaRate1Code = (rs.IsDBNull(31) ? "" : rs.GetString(31));
                    mExpediaRate2Code = (rs.IsDBNull(32) ? "" : rs.GetString(32));
                    mExpediaRate3Code = (rs.IsDBNull(33) ? "" : rs.GetString(33));

                    mTripAdvisorRoomCode = (rs.IsDBNull(34) ? "" : rs.GetString(34));
                    mTripAdvisorRate1Code = (rs.IsDBNull(35) ? "" : rs.GetString(35));
                    mTripAdvisorRate2Code = (rs.IsDBNull(36) ? "" : rs.GetString(36));
                    mTripAdvisorRate3Code = (rs.IsDBNull(37) ? "" : rs.GetString(37));
                    mSiteMinderRate1Code = (rs.IsDBNull(38) ? "" : rs.GetString(38));
                    mSiteMinderRate2Code = (rs.IsDBNull(39) ? "" : rs.GetString(39));
                    mSiteMinderRate3Code = (rs.IsDBNull(40) ? "" : rs.GetString(40));
                    mChildPolicy = (rs.IsDBNull(41) ? "" : rs.GetString(41));
                    mVideoLink = (rs.IsDBNull(42) ? "" : rs.GetString(42));
                    meResRate1Code = (rs.IsDBNull(43) ? "" : rs.GetString(43));
                    meResRate2Code = (rs.IsDBNull(44) ? "" : rs.GetString(44));
                    meResRate3Code = (rs.IsDBNull(45) ? "" : rs.GetString(45));
                    mAgodaRoomCode = (rs.IsDBNull(46) ? "" : rs.GetString(46));
                    mAgodaRate1Code = (rs.IsDBNull(47) ? "" : rs.GetString(47));
                    mAgodaRate2Code = (rs.IsDBNull(48) ? "" : rs.GetString(48));
                    mAgodaRate3Code = (rs.IsDBNull(49) ? "" : rs.GetString(49));
                    mBookingComRoomTypeID = SdlDB.SQLGetId(rs, 50);
                    // Facilities are fetched on a second connection while this reader is still
                    // open on the first. The guard skips that query when the row's key came back
                    // as zero or below.
                    if (mRoomTypeID > 0)
                    {
                        mFacilities = getRoomTypeFacilities(mRoomTypeID);
                    }

                    mAgodaHotelCode = (rs.IsDBNull(51) ? "" : rs.GetString(51));
                    mBookingComHotelCode = (rs.IsDBNull(52) ? "" : rs.GetString(52));
                    meResHotelCode = (rs.IsDBNull(53) ? "" : rs.GetString(53));
                    mExpediaHotelCode = (rs.IsDBNull(54) ? "" : rs.GetString(54));
                    mIn1HotelCode = (rs.IsDBNull(55) ? "" : rs.GetString(55));
                    mNBridgeHotelCode = (rs.IsDBNull(56) ? "" : rs.GetString(56));
                    mSiteMinderHotelCode = (rs.IsDBNull(57) ? "" : rs.GetString(57));
                    mStaahHotelCode = (rs.IsDBNull(58) ? "" : rs.GetString(58));
                    mTripAdvisorHotelCode = (rs.IsDBNull(59) ? "" : rs.GetString(59));

                    mSabreRoomCode = (rs.IsDBNull(60) ? "" : rs.GetString(60));
                    mSabreHotelCode = (rs.IsDBNull(61) ? "" : rs.GetString(61));
                    mMyAllocatorRoomCode = (rs.IsDBNull(62) ? "" : rs.GetString(62));
                    mMyAllocatorHotelCode = (rs.IsDBNull(63) ? "" : rs.GetString(63));
                    mHostelWorldRoomCode = (rs.IsDBNull(64) ? "" : rs.GetString(64));
                    mHostelWorldHotelCode = (rs.IsDBNull(65) ? "" : rs.GetString(65));
                    mSmoking = rs.GetBoolean(66);
                    // FloorSize is a decimal column converted to double, and NULL becomes 0.
                    mFloorSize = (rs.IsDBNull(67) ? 0 : Convert.ToDouble(rs.GetDecimal(67)));
                    mBookingComName = (rs.IsDBNull(68) ? "" : rs.GetString(68));
                    ChannelPropertyID = SdlDB.SQLGetId(rs, 69);
                }
                rs.Close();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                // mVenueID is logged as it stands at the point of failure, which is still -1 from
                // initNew if the error happens before the VenueID column is read.
                SdlDB.WriteLog(error, mVenueID);
                throw new Exception("SdlRoomType : Error in RoomTypes table, could not load RoomType (" + RoomTypeID + ")'s details...", error);
            }

            return result;
        } // END load

        public static bool RemoveRoomTypeFromProperty(int pChannelPropertyID, int pProductTypeID, out string pMessage)
        {
            // Assigned first so the out parameter is set on every path, including the early return
            // below.
            pMessage = string.Empty;
            // Non-positive IDs return true without touching the database, so true does not mean
            // that a row changed.
            if (pChannelPropertyID <= 0 || pProductTypeID <= 0) return true;
            try
            {
                using (SqlConnection db = SdlDB.newConnection())
                {
                    // Detaches every row with this ProductTypeID that is linked to the given
                    // channel property, with no venue filter, by nulling ChannelPropertyID,
                    // BookingComRoomCode and BookingComHotelCode. The row itself stays, and zero
                    // matching rows still returns true.
                    string sql = "UPDATE SdRoomTypes SET ChannelPropertyID = NULL, BookingComRoomCode = NULL, BookingComHotelCode = NULL WHERE ProductTypeID=" + pProductTypeID + " AND ChannelPropertyID=" + pChannelPropertyID;
                    using (SqlCommand comm = new SqlCommand(sql, db))
                    {
                        db.Open();
                        comm.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception error)
            {
                // pMessage receives the error text, but the method throws right after. A normal
                // return therefore always leaves pMessage empty.
                pMessage = error.Message;
                SdlDB.WriteLog(error);
                throw new Exception("SdlRoom Types : Error in Room Types table, could not romove Room Type (" + pProductTypeID + ") from channel property (" + pChannelPropertyID + ")...", error);
            }
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the ImagesLoaded, Facilities and
        /// BedSetups list instances with the original. Adding to a list through one object shows on
        /// both unless the list property is replaced first.
        /// </summary>
        public SdlRoomType Clone()
        {
            return ((SdlRoomType)this.MemberwiseClone());
        }

        private int getRoomTypeID()
        {
            // Finds the RoomTypeID for this object's ProductTypeID and VenueID. It returns -1 when
            // no row exists and the first row read when several do. save and
            // updateRoomTypeFromChannel call it only after ProductTypeID has been settled.
            int result = -1;
            SqlDataReader rs = null;
            SqlConnection db = SdlDB.newConnection();
            try
            {
                db.Open();
                SqlCommand comm =
                    new SqlCommand(
                                   "SELECT RoomTypeID FROM SdRoomTypes WHERE ProductTypeID=" + mProductTypeID + " AND VenueID=" + mVenueID,
                                   db);
                rs = comm.ExecuteReader();
                if (rs.Read())
                {
                    result = SdlDB.SQLGetId(rs, 0);
                }
                rs.Close();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, mVenueID);
                throw new Exception("SdlRoom Types : Error in Room Types table, could not load Room Type (" + mRoomTypeID + ")'s details...", error);
            }
            return result;

        }

        /// <summary>
        /// Saves the details of a SdlRoomType object.
        /// </summary>
        /// <returns>true/false is save was successful</returns>
        public bool save()
        {
            // Stays false until the write reports success: a positive OUTPUT key for an insert, or
            // at least one affected row for an update.
            bool result = false;
            string strSql;
            SqlCommand comm;
            SqlConnection db = SdlDB.newConnection();

            bool isNew = false;
            // Returns false before any database work when no venue is set, since both the
            // ProductTypeID sequence and the RoomTypeID lookup use mVenueID.
            if (mVenueID <= 0) return false;
            // Unset property links are normalised to -1, so only one "no property" value reaches
            // SdlDB.SQLSetIdParm.
            if (ChannelPropertyID <= 0) ChannelPropertyID = -1;
            try
            {
                // A new room type gets its ProductTypeID from SdlDB.getNextValue for this venue.
                // The call is handed the connection object before this method opens it for the
                // write.
                if (mProductTypeID <= 0)
                {
                    mProductTypeID = SdlDB.getNextValue(db, "ProductTypeID", "SdRoomTypes", mVenueID);
                }
                // A negative sequence result aborts the save. The exception is caught below,
                // logged and rethrown wrapped.
                if (mProductTypeID < 0) throw new Exception("SdlRoom Type : Error: Room  Types Sequence returned -1 for ProductTypeID");
                // id not loaded/set, lets look to see if it's in the db?
                if (mRoomTypeID <= 0)
                {
                    // With no RoomTypeID, the object adopts an existing row for the same
                    // ProductTypeID and VenueID, so saving a fresh object for an existing product
                    // type updates that row instead of inserting a second one.
                    mRoomTypeID = getRoomTypeID();
                }
                // else we couldn't find it in the db, so lets reset it to -1
                else if (SdlDB.countRows("SdRoomTypes", " WHERE RoomTypeID=" + mRoomTypeID, SdlDB.newConnection()) <= 0)
                {
                    // A RoomTypeID that no longer exists is dropped, so the object is inserted as
                    // a new row. For example, an object holding RoomTypeID 57 after that row was
                    // deleted gets a new key from OUTPUT inserted.RoomTypeID.
                    mRoomTypeID = -1;
                }
                // BookingComRoomCode is written only when it is non-empty. Saving with an empty
                // code leaves the stored code as it is on update, or at the column default on
                // insert. The @BookingComRoomCode parameter is still added either way.
                bool bHaveBDCCode = !string.IsNullOrEmpty(mBookingComRoomCode);
                // insert
                if (mRoomTypeID <= 0)
                {
                    // The insert writes the core descriptive columns. The other channel room, rate
                    // and hotel codes are not written and stay at their column defaults until the
                    // set*RoomCodes methods or SetHotelCode fill them. RoomCount is computed from
                    // SdRooms inside the statement.
                    isNew = true;
                    strSql =
                        "INSERT INTO SdRoomTypes (VenueID,ProductTypeName,MaxPax,ProductTypeDescription,AlwaysVisible,DisplayTime,MaxPaxChild1,MaxPaxChild2,MaxPaxChild3,MaxPaxAdult,ShowCRS,ShowWebsite,ShowIntegrator,ProductTypeID,DisplaySequence,RoomCount,ChildPolicy,VideoLink,BookingComRoomTypeID,Smoking,FloorSize,BookingComName" +
                        (bHaveBDCCode ? ",BookingComRoomCode" : "") +
                        ",ChannelPropertyID ) OUTPUT inserted.RoomTypeID VALUES (@VenueID,@ProductTypeName,@MaxPax,@ProductTypeDescription,@AlwaysVisible,@DisplayTime,@MaxPaxChild1,@MaxPaxChild2,@MaxPaxChild3,@MaxPaxAdult,@ShowCRS,@ShowWebsite,@ShowIntegrator,@ProductTypeID,@DisplaySequence,(SELECT COUNT(*) FROM SdRooms P WHERE P.ProductTypeID=@ProductTypeID AND P.VenueID = @VenueID),@ChildPolicy,@VideoLink,@BookingComRoomTypeID,@Smoking,@FloorSize,@BookingComName" +
                        (bHaveBDCCode ? ",@BookingComRoomCode" : "") + ",@ChannelPropertyID)";
                }
                else // update
                {
                    // The update also rewrites VenueID and ProductTypeID, keyed by RoomTypeID, and
                    // recounts RoomCount from SdRooms. Channel codes other than BookingComRoomCode
                    // are left as they are.
                    strSql =
                        "UPDATE SdRoomTypes SET VenueID=@VenueID,ProductTypeName=@ProductTypeName,MaxPax=@MaxPax,ProductTypeDescription=@ProductTypeDescription,AlwaysVisible=@AlwaysVisible,DisplayTime=@DisplayTime,MaxPaxChild1=@MaxPaxChild1,MaxPaxChild2=@MaxPaxChild2,MaxPaxChild3=@MaxPaxChild3,MaxPaxAdult=@MaxPaxAdult,ShowCRS=@ShowCRS,ShowWebsite=@ShowWebsite,ShowIntegrator=@ShowIntegrator,ProductTypeID=@ProductTypeID,DisplaySequence=@DisplaySequence,RoomCount=(SELECT COUNT(*) FROM SdRooms P WHERE P.ProductTypeID=SdRoomTypes.ProductTypeID AND P.VenueID = @VenueID),ChildPolicy=@ChildPolicy,VideoLink=@VideoLink,BookingComRoomTypeID=@BookingComRoomTypeID,Smoking=@Smoking,FloorSize=@FloorSize,BookingComName=@BookingComName" +
                        (bHaveBDCCode ? ",BookingComRoomCode=@BookingComRoomCode" : "") +
                        ",ChannelPropertyID=@ChannelPropertyID WHERE RoomTypeID=@RoomTypeID";
                }
                // Parameters are added for both statement forms, so @RoomTypeID is also supplied
                // to the insert, where it carries the unset key.
                db.Open();
                comm = new SqlCommand(strSql, db);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mVenueID);
                comm.Parameters.Add("@ProductTypeName", SqlDbType.VarChar).Value = SdlDB.setStringPar(mProductTypeName, false);
                comm.Parameters.Add("@MaxPax", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mMaxPax);
                comm.Parameters.Add("@ProductTypeDescription", SqlDbType.VarChar).Value = SdlDB.setStringPar(mProductTypeDescription, true);
                comm.Parameters.Add("@AlwaysVisible", SqlDbType.Bit).Value = mAlwaysVisible;
                comm.Parameters.Add("@DisplayTime", SqlDbType.VarChar).Value = SdlDB.setStringPar(mDisplayTime, true);
                comm.Parameters.Add("@MaxPaxChild1", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mMaxPaxChild1);
                comm.Parameters.Add("@MaxPaxChild2", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mMaxPaxChild2);
                comm.Parameters.Add("@MaxPaxChild3", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mMaxPaxChild3);
                comm.Parameters.Add("@MaxPaxAdult", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mMaxPaxAdults);
                comm.Parameters.Add("@ShowCRS", SqlDbType.Bit).Value = mShowCRS;
                comm.Parameters.Add("@ShowWebsite", SqlDbType.Bit).Value = mShowWebsite;
                comm.Parameters.Add("@ShowIntegrator", SqlDbType.Bit).Value = mShowIntegrator;
                comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mProductTypeID);
                comm.Parameters.Add("@DisplaySequence", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mDisplaySequence);
                comm.Parameters.Add("@ChildPolicy", SqlDbType.VarChar).Value = SdlDB.setStringPar(mChildPolicy, true);
                comm.Parameters.Add("@VideoLink", SqlDbType.VarChar).Value = SdlDB.setStringPar(mVideoLink, true);
                comm.Parameters.Add("@BookingComRoomTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mBookingComRoomTypeID);
                comm.Parameters.Add("@RoomTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mRoomTypeID);
                comm.Parameters.Add("@Smoking", SqlDbType.Bit).Value = mSmoking;
                comm.Parameters.Add("@FloorSize", SqlDbType.Decimal).Value = mFloorSize;
                comm.Parameters.Add("@BookingComName", SqlDbType.VarChar).Value = SdlDB.setStringPar(mBookingComName, true);
                comm.Parameters.Add("@BookingComRoomCode", SqlDbType.VarChar).Value = SdlDB.setStringPar(mBookingComRoomCode, true);
                comm.Parameters.Add("@ChannelPropertyID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(ChannelPropertyID);
                if (isNew)
                {
                    // ExecuteScalar returns the OUTPUT inserted.RoomTypeID value, which is unboxed
                    // to int and kept, so the object holds its new key for the facility step
                    // below.
                    mRoomTypeID = (int)comm.ExecuteScalar();
                    result = mRoomTypeID > 0;
                }
                else
                    result = comm.ExecuteNonQuery() > 0;

                db.Close();

                // Facilities are relinked only after a successful write and only when the list has
                // entries. An empty or null list leaves the existing SxRoomTypeFacilities links
                // untouched.
                if (result && mFacilities != null && mFacilities.Count > 0)
                {
                    linkFacilitiesToRoomType();
                }
            }
            catch (Exception error)
            {
                // The connection is closed before logging. The rethrown message carries
                // ProductTypeID, which may already be a newly allocated value.
                db.Close();
                SdlDB.WriteLog(error, mVenueID);
                throw new Exception("Error saving SdRoomType, ID " + mProductTypeID, error);
            }

            return result;
        } // END save

        public bool updateRoomTypeFromChannel()
        {
            // Follows the same identity steps as save: the venue check, ProductTypeID allocation,
            // and RoomTypeID lookup or existence check. The write itself touches only name,
            // MaxPax, RoomCount, BookingComRoomTypeID, BookingComName and ChannelPropertyID.
            bool result = false;
            string strSql;
            SqlCommand comm;
            SqlConnection db = SdlDB.newConnection();

            bool isNew = false;
            if (mVenueID <= 0) return false;
            if (ChannelPropertyID <= 0) ChannelPropertyID = -1;
            try
            {
                if (mProductTypeID <= 0)
                {
                    mProductTypeID = SdlDB.getNextValue(db, "ProductTypeID", "SdRoomTypes", mVenueID);
                }
                if (mProductTypeID < 0) throw new Exception("SdlRoom Type : Error: Room  Types Sequence returned -1 for ProductTypeID");
                // id not loaded/set, lets look to see if it's in the db?
                if (mRoomTypeID <= 0)
                {
                    mRoomTypeID = getRoomTypeID();
                }
                // else we couldn't find it in the db, so lets reset it to -1
                else if (SdlDB.countRows("SdRoomTypes", " WHERE RoomTypeID=" + mRoomTypeID, SdlDB.newConnection()) <= 0)
                {
                    mRoomTypeID = -1;
                }
                // insert
                if (mRoomTypeID <= 0)
                {
                    isNew = true;
                    // The insert leaves every column outside this list at its table default,
                    // including the visibility flags, pax limits other than MaxPax, descriptions
                    // and all channel codes.
                    strSql =
                        "INSERT INTO SdRoomTypes (VenueID,ProductTypeID,ProductTypeName,MaxPax,RoomCount,BookingComRoomTypeID,BookingComName,ChannelPropertyID ) OUTPUT inserted.RoomTypeID VALUES (@VenueID,@ProductTypeID,@ProductTypeName,@MaxPax,(SELECT COUNT(*) FROM SdRooms P WHERE P.ProductTypeID=@ProductTypeID AND P.VenueID = @VenueID),@BookingComRoomTypeID,@BookingComName,@ChannelPropertyID)";
                }
                else // update
                {
                    // The update leaves descriptions, visibility flags, DisplaySequence, the other
                    // pax limits and all channel codes unchanged; only the listed columns and
                    // RoomCount are rewritten.
                    strSql =
                        "UPDATE SdRoomTypes SET VenueID=@VenueID,ProductTypeID=@ProductTypeID,ProductTypeName=@ProductTypeName,MaxPax=@MaxPax,RoomCount=(SELECT COUNT(*) FROM SdRooms P WHERE P.ProductTypeID=SdRoomTypes.ProductTypeID AND P.VenueID = @VenueID),BookingComRoomTypeID=@BookingComRoomTypeID,BookingComName=@BookingComName,ChannelPropertyID=@ChannelPropertyID WHERE RoomTypeID=@RoomTypeID";
                }
                db.Open();
                comm = new SqlCommand(strSql, db);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mVenueID);
                comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mProductTypeID);
                comm.Parameters.Add("@ProductTypeName", SqlDbType.VarChar).Value = SdlDB.setStringPar(mProductTypeName, false);
                comm.Parameters.Add("@MaxPax", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mMaxPax);
                comm.Parameters.Add("@BookingComRoomTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mBookingComRoomTypeID);
                comm.Parameters.Add("@RoomTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mRoomTypeID);
                comm.Parameters.Add("@BookingComName", SqlDbType.VarChar).Value = SdlDB.setStringPar(mBookingComName, false);
                comm.Parameters.Add("@ChannelPropertyID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(ChannelPropertyID);
                if (isNew)
                {
                    mRoomTypeID = (int)comm.ExecuteScalar();
                    result = mRoomTypeID > 0;
                }
                else
                    result = comm.ExecuteNonQuery() > 0;

                db.Close();

                // Facility links are rewritten here too whenever the object already holds
                // facilities, for example from an earlier load.
                if (result && mFacilities != null && mFacilities.Count > 0)
                {
                    linkFacilitiesToRoomType();
                }
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, mVenueID);
                throw new Exception("Error saving SdRoomType, ID " + mProductTypeID, error);
            }

            return result;
        } // END updateRoomTypeFromChannel

        /// <summary>
        /// Saves the details of a SdlRoomType.RoomCount.
        /// </summary>
        /// <returns>true/false is save was successful</returns>
        public static bool UpdateRoomTypesCount(int pVenueID)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Checked inside the try, so for a non-positive venue the connection is created
                // but never opened before false is returned. For a valid venue, one statement
                // recounts RoomCount for all its room types, and true is returned even when the
                // venue has none.
                if (pVenueID <= 0) return false;
                string strSql =
                    "UPDATE SdRoomTypes SET RoomCount=(SELECT COUNT(*) FROM SdRooms P WHERE P.ProductTypeID=SdRoomTypes.ProductTypeID AND P.VenueID = @VenueID) WHERE VenueID=@VenueID";
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error saving SdlRoom ID", error);
            }
            return true;

        } // END UpdateRoomTypesCount

        public static bool seteResRoomCodes(int pVenueID, int pProductTypeID, string peResTypeCode, string peResRate1Code, string peResRate2Code, string peResRate3Code)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Writes all four eRes codes at once, so a null or empty argument replaces the
                // stored value with whatever SdlDB.setStringPar makes of it. Every row with this
                // ProductTypeID and VenueID is updated, pVenueID is not validated, and true is
                // returned even when no row matched.
                if (pProductTypeID <= 0) return false;
                string strSql =
                    "UPDATE SdRoomTypes SET eResRoomCode=@eResRoomCode, eResRate1Code=@eResRate1Code, eResRate2Code=@eResRate2Code, eResRate3Code=@eResRate3Code WHERE ProductTypeID=@ProductTypeID AND VenueID=@VenueID";
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.Parameters.Add("@eResRoomCode", SqlDbType.VarChar).Value = SdlDB.setStringPar(peResTypeCode, false);
                comm.Parameters.Add("@eResRate1Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(peResRate1Code, false);
                comm.Parameters.Add("@eResRate2Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(peResRate2Code, false);
                comm.Parameters.Add("@eResRate3Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(peResRate3Code, false);
                comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pProductTypeID);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error saving SdlRoom ID", error);
            }
            return true;

        }


        public static bool setAgodaRoomCodes(int pVenueID, int pProductTypeID, string pAgodaTypeCode, string pAgodaRate1Code, string pAgodaRate2Code, string pAgodaRate3Code)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Same shape as seteResRoomCodes, applied to the four Agoda columns. Only
                // ProductTypeID is validated, and true reports that no exception occurred rather
                // than that a row changed.
                if (pProductTypeID <= 0) return false;
                string strSql =
                    "UPDATE SdRoomTypes SET AgodaRoomCode=@AgodaRoomCode, AgodaRate1Code=@AgodaRate1Code, AgodaRate2Code=@AgodaRate2Code, AgodaRate3Code=@AgodaRate3Code WHERE ProductTypeID=@ProductTypeID AND VenueID=@VenueID";
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.Parameters.Add("@AgodaRoomCode", SqlDbType.VarChar).Value = SdlDB.setStringPar(pAgodaTypeCode, false);
                comm.Parameters.Add("@AgodaRate1Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pAgodaRate1Code, false);
                comm.Parameters.Add("@AgodaRate2Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pAgodaRate2Code, false);
                comm.Parameters.Add("@AgodaRate3Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pAgodaRate3Code, false);
                comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pProductTypeID);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error saving SdlRoom ID", error);
            }
            return true;

        }

        public static bool setIn1RoomCodes(int pVenueID, int pProductTypeID, string pIn1TypeCode)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Sets only the In1 room code for the ProductTypeID and VenueID pair. The In1
                // hotel code is written separately through SetHotelCode.
                if (pProductTypeID <= 0) return false;
                string strSql =
                    "UPDATE SdRoomTypes SET In1RoomCode=@In1RoomCode WHERE ProductTypeID=@ProductTypeID AND VenueID=@VenueID";
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.Parameters.Add("@In1RoomCode", SqlDbType.VarChar).Value = SdlDB.setStringPar(pIn1TypeCode, false);
                comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pProductTypeID);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error saving SdlRoom", error);
            }
            return true;

        }

        public static bool setStaahRoomCodes(int pVenueID, int pProductTypeID, string pStaahTypeCode)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Single-column variant for the Staah room code. As with the other setters, true
                // reports that no exception occurred, not that a row changed.
                if (pProductTypeID <= 0) return false;
                string strSql =
                    "UPDATE SdRoomTypes SET StaahRoomCode=@StaahRoomCode WHERE ProductTypeID=@ProductTypeID AND VenueID=@VenueID";
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.Parameters.Add("@StaahRoomCode", SqlDbType.VarChar).Value = SdlDB.setStringPar(pStaahTypeCode, false);
                comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pProductTypeID);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error saving SdlRoom", error);
            }
            return true;

        }

        public static bool setSiteMinderRoomCodes(int pVenueID, int pProductTypeID, string pSiteMinderTypeCode,
                                                  string pSiteMinderRate1Code, string pSiteMinderRate2Code, string pSiteMinderRate3Code)
        {
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();

            SqlConnection db = SdlDB.newConnection();

            try
            {
                // Builds the same kind of UPDATE as the other setters, with a StringBuilder, for
                // the SiteMinder room code and its three rate codes. The ProductTypeID guard runs
                // before anything is appended or opened.
                if (pProductTypeID <= 0) return false;
                strSql.Append("UPDATE SdRoomTypes");
                strSql.Append(" SET SiteMinderRoomCode = @SiteMinderRoomCode");
                strSql.Append(", SiteMinderRate1Code = @SiteMinderRate1Code");
                strSql.Append(", SiteMinderRate2Code = @SiteMinderRate2Code");
                strSql.Append(", SiteMinderRate3Code = @SiteMinderRate3Code");
                strSql.Append(" WHERE ProductTypeID = @ProductTypeID AND VenueID = @VenueID");
                db.Open();
                SqlCommand comm = new SqlCommand(strSql.ToString(), db);
                comm.Parameters.Add("@SiteMinderRoomCode", SqlDbType.VarChar).Value = SdlDB.setStringPar(pSiteMinderTypeCode, false);
                comm.Parameters.Add("@SiteMinderRate1Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pSiteMinderRate1Code, false);
                comm.Parameters.Add("@SiteMinderRate2Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pSiteMinderRate2Code, false);
                comm.Parameters.Add("@SiteMinderRate3Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pSiteMinderRate3Code, false);
                comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pProductTypeID);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error saving SdlRoom", error);
            }
            return true;

        }

        public static bool setNBridgeRoomCodes(int pVenueID, int pProductTypeID, string pNBridgeTypeCode)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // This column is also what GetProductTypeID matches for SyncType.NBridge, while
                // NBridgeHotelCode is what getVenueIDFromHotelCode matches for channel 156.
                if (pProductTypeID <= 0) return false;
                string strSql =
                    "UPDATE SdRoomTypes SET NBridgeRoomCode=@NBridgeRoomCode WHERE ProductTypeID=@ProductTypeID AND VenueID=@VenueID";
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.Parameters.Add("@NBridgeRoomCode", SqlDbType.VarChar).Value = SdlDB.setStringPar(pNBridgeTypeCode, false);
                comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pProductTypeID);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error saving SdlRoom", error);
            }
            return true;

        }

        public static bool Delete(int pRoomTypeID)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Deletes by the surrogate key only. This method does not touch
                // SxRoomTypeFacilities, SdlRoomTypeSetups or SdlPolicySetups, and it returns true
                // whether or not a row was deleted.
                if (pRoomTypeID <= 0) return false;
                string strSql =
                    "DELETE FROM SdRoomTypes WHERE RoomTypeID = " + pRoomTypeID;
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error);
                throw new Exception("Error deleting Roomtype \n", error);
            }
            return true;

        } // END Delete

        public static bool Delete(int pProdTypeID, int pVenueID)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Deletes every row with this ProductTypeID and VenueID. Both must be positive,
                // otherwise false is returned without a query.
                if (pProdTypeID <= 0 || pVenueID <= 0) return false;
                string strSql =
                    "DELETE FROM SdRoomTypes WHERE ProductTypeID = " + pProdTypeID + " AND VenueID = " + pVenueID;
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error deleting Roomtype \n", error);
            }
            return true;

        } // END Delete

        public static bool deleteAll(int pVenueID)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Removes every room type of the venue. Like the other deletes, it returns true
                // whether or not any row existed.
                if (pVenueID <= 0) return false;
                string strSql =
                    "DELETE FROM SdRoomTypes WHERE VenueID = " + pVenueID;
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error deleting SdRoomTypes \n", error);
            }
            return true;

        } // END deleteAll

        /// <summary>
        /// Loads all SdlRooms for a particular venue of a SdlRoom object.
        /// </summary>
        /// <param name="">the id of the venue you would like to load</param>

        /// <returns>an array of SdlRoomTypes objects</returns>
        public static SdlRoomType[] LoadAll(int pVenueID, int pChannelID, string pRoomType = "", bool pCheckOldData = true)
        {
            // Reads all room types of a venue into new objects, optionally narrowed to one name
            // and one channel. After the reader is closed it attaches bed setups to each. When a
            // channel filter finds nothing, it either returns an empty array or retries without
            // the channel.
            SdlRoomType lItem = null;
            List<SdlRoomType> loc = new List<SdlRoomType>();

            SqlDataReader rs = null;
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // The column layout matches load except for the count at ordinal 24. With a
                // channel, it counts only rooms whose ProductID is mapped in SxChannelRooms for
                // that venue and channel, or every room of the type when the venue has no
                // SxChannelRooms rows for the channel. For example, if the channel maps two of a
                // type's five rooms the count is 2, and with no mappings it is 5.
                string strSql =
                    "SELECT RoomTypeID,ProductTypeID,VenueID,ProductTypeName,eResRoomCode,In1RoomCode,MaxPax,StaahRoomCode,ProductTypeDescription,AlwaysVisible,DisplayTime,(CASE WHEN (Image1 IS NULL) THEN 0 ELSE 1 end) AS Image1Loaded,(CASE WHEN (Image2 IS NULL) THEN 0 ELSE 1 end) AS Image2Loaded,(CASE WHEN (Image3 IS NULL) THEN 0 ELSE 1 end) AS Image3Loaded,(CASE WHEN (Image4 IS NULL) THEN 0 ELSE 1 end) AS Image4Loaded,SiteMinderRoomCode,MaxPaxChild1,MaxPaxChild2,MaxPaxChild3,MaxPaxAdult,ShowCRS,ShowWebsite,ShowIntegrator,DisplaySequence,(SELECT COUNT(*) FROM SdRooms P (NOLOCK) WHERE P.ProductTypeID=SdRoomTypes.ProductTypeID AND P.VenueID = SdRoomTypes.VenueID AND (ProductID IN (SELECT SxChannelRooms.ProductID FROM SxChannelRooms (NOLOCK) WHERE SxChannelRooms.VenueID=" + pVenueID + " AND SxChannelRooms.ChannelID=" + pChannelID + @") OR ((SELECT COUNT(*) FROM SxChannelRooms (NOLOCK) WHERE SxChannelRooms.VenueID=SdRoomTypes.VenueID AND SxChannelRooms.ChannelID=" + pChannelID + @") = 0))),BookingComRoomCode,BookingComRate1Code,BookingComRate2Code,BookingComRate3Code,NBridgeRoomCode,ExpediaRoomCode,ExpediaRate1Code,ExpediaRate2Code,ExpediaRate3Code,TripAdvisorRoomCode,TripAdvisorRate1Code,TripAdvisorRate2Code,TripAdvisorRate3Code,SiteMinderRate1Code,SiteMinderRate2Code,SiteMinderRate3Code,ChildPolicy,VideoLink,eResRate1Code,eResRate2Code,eResRate3Code,AgodaRoomCode,AgodaRate1Code,AgodaRate2Code,AgodaRate3Code,BookingComRoomTypeID,AgodaHotelCode,BookingComHotelCode,eResHotelCode,ExpediaHotelCode,In1HotelCode,NBridgeHotelCode,SiteMinderHotelCode,StaahHotelCode,TripAdvisorHotelCode,SabreRoomCode,SabreHotelCode,MyAllocatorRoomCode,MyAllocatorHotelCode,HostelWorldRoomCode,HostelWorldHotelCode,Smoking,FloorSize,BookingComName,ChannelPropertyID FROM SdRoomTypes (NOLOCK) WHERE VenueID=" +
                    pVenueID;
                // Name matching is case-insensitive because both sides are lowered, with LOWER in
                // SQL and ToLower on the parameter value.
                if (!string.IsNullOrEmpty(pRoomType))
                {
                    strSql += " AND LOWER(ProductTypeName) = @RoomType";
                }
                // With a positive channel, only product types owning at least one room mapped to
                // that channel in SxChannelRooms are returned. Types with no mapped room disappear
                // rather than showing a count of 0.
                if (pChannelID > 0)
                {
                    strSql += @" AND ProductTypeID IN (SELECT ProductTypeID FROM SdRooms (NOLOCK) WHERE SdRooms.VenueID=" + pVenueID + " AND SdRooms.ProductID IN (SELECT SxChannelRooms.ProductID FROM SxChannelRooms (NOLOCK) WHERE SxChannelRooms.VenueID=" + pVenueID + " AND SxChannelRooms.ChannelID=" + pChannelID + "))";
                }
                // DisplaySequence decides the order, and ProductTypeID breaks ties.
                strSql += " ORDER BY DisplaySequence, ProductTypeID";
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                if (!string.IsNullOrEmpty(pRoomType)) comm.Parameters.Add("@RoomType", SqlDbType.VarChar).Value = pRoomType.ToLower();
                rs = comm.ExecuteReader();
                while (rs.Read())
                {
                    // Each row gets a fresh object whose constructor runs initNew, so any field
                    // not read below keeps its class default.
                    lItem = new SdlRoomType();
                    lItem.RoomTypeID = SdlDB.SQLGetId(rs, 0);
                    lItem.ProductTypeID = SdlDB.SQLGetId(rs, 1);
                    lItem.VenueID = SdlDB.SQLGetId(rs, 2);
                    lItem.ProductTypeName = (rs.IsDBNull(3) ? "" : rs.GetString(3));
                    lItem.eResRoomCode = (rs.IsDBNull(4) ? "" : rs.GetString(4));
                    lItem.In1RoomCode = (rs.IsDBNull(5) ? "" : rs.GetString(5));
                    // MaxPax becomes 2 when NULL, but the child and adult maxima below become 0,
                    // unlike load, where all five become 2.
                    lItem.MaxPax = (rs.IsDBNull(6) ? 2 : rs.GetInt16(6));
                    lItem.StaahRoomCode = (rs.IsDBNull(7) ? "" : rs.GetString(7));
                    lItem.ProductTypeDescription = (rs.IsDBNull(8) ? "" : rs.GetString(8));
                    lItem.AlwaysVisible = (rs.IsDBNull(9) || rs.GetBoolean(9));

                    lItem.DisplayTime = (rs.IsDBNull(10) ? "06:00" : rs.GetString(10));

                    lItem.ImagesLoaded = new List<int>();

                    if (rs.GetInt32(11) > 0) lItem.ImagesLoaded.Add(1);
                    if (rs.GetInt32(12) > 0) lItem.ImagesLoaded.Add(2);
                    if (rs.GetInt32(13) > 0) lItem.ImagesLoaded.Add(3);
                    if (rs.GetInt32(14) > 0) lItem.ImagesLoaded.Add(4);

                    lItem.SiteMinderRoomCode = (rs.IsDBNull(15) ? "" : rs.GetString(15));

                    lItem.MaxPaxChild1 = (rs.IsDBNull(16) ? 0 : rs.GetInt16(16));
                    lItem.MaxPaxChild2 = (rs.IsDBNull(17) ? 0 : rs.GetInt16(17));
                    lItem.MaxPaxChild3 = (rs.IsDBNull(18) ? 0 : rs.GetInt16(18));
                    lItem.MaxPaxAdults = (rs.IsDBNull(19) ? 0 : rs.GetInt16(19));

                    // As in load, the visibility flags have no NULL check, so a NULL flag in any
                    // row fails the whole call.
                    lItem.ShowCRS = rs.GetBoolean(20);
                    lItem.ShowWebsite = rs.GetBoolean(21);
                    lItem.ShowIntegrator = rs.GetBoolean(22);

                    // The IsDBNull and GetInt32 pair requires a 32-bit integer column, whereas
                    // load reads the same value through SdlDB.SQLGetId.
                    lItem.DisplaySequence = (rs.IsDBNull(23) ? 0 : rs.GetInt32(23));
                    lItem.RoomCount = (rs.IsDBNull(24) ? 0 : rs.GetInt32(24));
                    lItem.BookingComRoomCode = (rs.IsDBNull(25) ? "" : rs.GetString(25));
                    lItem.BookingComRate1Code = (rs.IsDBNull(26) ? "" : rs.GetString(26));
                    lItem.BookingComRate2Code = (rs.IsDBNull(27) ? "" : rs.GetString(27));
                    lItem.BookingComRate3Code = (rs.IsDBNull(28) ? "" : rs.GetString(28));
                    lItem.NBridgeRoomCode = (rs.IsDBNull(29) ? "" : rs.GetString(29));

                    lItem.ExpediaRoomCode = (rs.IsDBNull(30) ? "" : rs.GetString(30));
                    lItem.ExpediaRate1Code = (rs.IsDBNull(31) ? "" : rs.GetString(31));
                    lItem.ExpediaRate2Code = (rs.IsDBNull(32) ? "" : rs.GetString(32));
                    lItem.ExpediaRate3Code = (rs.IsDBNull(33) ? "" : rs.GetString(33));

                    lItem.TripAdvisorRoomCode = (rs.IsDBNull(34) ? "" : rs.GetString(34));
                    lItem.TripAdvisorRate1Code = (rs.IsDBNull(35) ? "" : rs.GetString(35));
                    lItem.TripAdvisorRate2Code = (rs.IsDBNull(36) ? "" : rs.GetString(36));
                    lItem.TripAdvisorRate3Code = (rs.IsDBNull(37) ? "" : rs.GetString(37));
                    lItem.SiteMinderRate1Code = (rs.IsDBNull(38) ? "" : rs.GetString(38));
                    lItem.SiteMinderRate2Code = (rs.IsDBNull(39) ? "" : rs.GetString(39));
                    lItem.SiteMinderRate3Code = (rs.IsDBNull(40) ? "" : rs.GetString(40));
                    lItem.ChildPolicy = (rs.IsDBNull(41) ? "" : rs.GetString(41));
                    lItem.VideoLink = (rs.IsDBNull(42) ? "" : rs.GetString(42));
                    lItem.eResRate1Code = (rs.IsDBNull(43) ? "" : rs.GetString(43));
                    lItem.eResRate2Code = (rs.IsDBNull(44) ? "" : rs.GetString(44));
                    lItem.eResRate3Code = (rs.IsDBNull(45) ? "" : rs.GetString(45));
                    lItem.AgodaRoomCode = (rs.IsDBNull(46) ? "" : rs.GetString(46));
                    lItem.AgodaRate1Code = (rs.IsDBNull(47) ? "" : rs.GetString(47));
                    lItem.AgodaRate2Code = (rs.IsDBNull(48) ? "" : rs.GetString(48));
                    lItem.AgodaRate3Code = (rs.IsDBNull(49) ? "" : rs.GetString(49));
                    lItem.BookingComRoomTypeID = SdlDB.SQLGetId(rs, 50);

                    // One facilities query per room type runs on its own connection while the
                    // outer reader stays open, so a venue with 20 room types costs 20 extra round
                    // trips.
                    if (lItem.RoomTypeID > 0)
                    {
                        lItem.Facilities = getRoomTypeFacilities(lItem.RoomTypeID);
                    }

                    lItem.AgodaHotelCode = (rs.IsDBNull(51) ? "" : rs.GetString(51));
                    lItem.BookingComHotelCode = (rs.IsDBNull(52) ? "" : rs.GetString(52));
                    lItem.eResHotelCode = (rs.IsDBNull(53) ? "" : rs.GetString(53));
                    lItem.ExpediaHotelCode = (rs.IsDBNull(54) ? "" : rs.GetString(54));
                    lItem.In1HotelCode = (rs.IsDBNull(55) ? "" : rs.GetString(55));
                    lItem.NBridgeHotelCode = (rs.IsDBNull(56) ? "" : rs.GetString(56));
                    lItem.SiteMinderHotelCode = (rs.IsDBNull(57) ? "" : rs.GetString(57));
                    lItem.StaahHotelCode = (rs.IsDBNull(58) ? "" : rs.GetString(58));
                    lItem.TripAdvisorHotelCode = (rs.IsDBNull(59) ? "" : rs.GetString(59));
                    lItem.SabreRoomCode = (rs.IsDBNull(60) ? "" : rs.GetString(60));
                    lItem.SabreHotelCode = (rs.IsDBNull(61) ? "" : rs.GetString(61));
                    lItem.MyAllocatorRoomCode = (rs.IsDBNull(62) ? "" : rs.GetString(62));
                    lItem.MyAllocatorHotelCode = (rs.IsDBNull(63) ? "" : rs.GetString(63));
                    lItem.HostelWorldRoomCode = (rs.IsDBNull(64) ? "" : rs.GetString(64));
                    lItem.HostelWorldHotelCode = (rs.IsDBNull(65) ? "" : rs.GetString(65));
                    lItem.Smoking = rs.GetBoolean(66);
                    lItem.FloorSize = (rs.IsDBNull(67) ? 0 : Convert.ToDouble(rs["FloorSize"]));
                    lItem.BookingComName = rs.IsDBNull(68) ? "" : rs.GetString(68);
                    lItem.ChannelPropertyID = SdlDB.SQLGetId(rs, 69);

                    loc.Add(lItem);
                }
                rs.Close();
                db.Close();

            }
            catch (Exception error)
            {
                // Bed setups are not attempted after a failed main read. The connection is closed
                // and the wrapped exception propagates.
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("SdlRoom : Error in Rooms table, could not load Rooms...", error);
            }
            // Fallback for a positive channel that matched nothing while pCheckOldData is set.
            // Channels listed in isIntegratorChannel get an empty array. Any other channel is
            // reloaded with -1, which drops the channel filter and, not being positive, cannot
            // trigger this branch again. For example, LoadAll(7, 5) with no matches returns
            // LoadAll(7, -1, name, true), bed setups included.
            if (pCheckOldData && loc.Count <= 0 && pChannelID > 0)
            {
                if (isIntegratorChannel(pChannelID)) return new List<SdlRoomType>().ToArray();
                return LoadAll(pVenueID, -1, pRoomType, true);
            }
            #region Bed Setups
            try
            {
                // Bed setups are read only after the main reader and connection are closed, with
                // one query per room type keyed by that object's VenueID, ChannelPropertyID and
                // ProductTypeID. A ChannelPropertyID of -1 selects setups stored with a NULL
                // property.
                if (!SdlDB.ListIsNullOrEmpty<SdlRoomType>(loc))
                {
                    for (int i = 0; i < loc.Count; i++)
                    {
                        loc[i].BedSetups = GetRoomTypeBedSetups(loc[i].VenueID, loc[i].ChannelPropertyID, loc[i].ProductTypeID);
                    }
                }
            }
            catch (Exception error)
            {
                // Errors in this phase are logged and wrapped with the same message as the main
                // read.
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("SdlRoom : Error in Rooms table, could not load Rooms...", error);
            }
            #endregion
            return loc.ToArray();
        } // END LoadAll

        /// <summary>
        /// Loads all SdlRooms for a particular venue of a SdlRoom object that is missing room codes
        /// </summary>
        /// <param name="">the id of the venue you would like to load</param>

        /// <returns>an array of SdlRoomTypes objects</returns>
        public static SdlRoomType[] LoadAllWithoutRoomCodes(int pVenueID, int pChannelID, string pRoomType = "", bool pCheckOldData = true)
        {
            // Same flow as LoadAll, but with a reduced column list that omits every channel room,
            // rate and hotel code, BookingComRoomTypeID and BookingComName. Those fields keep
            // their field-initialiser defaults, and bed setups are not attached.
            SdlRoomType lItem = null;
            List<SdlRoomType> loc = new List<SdlRoomType>();

            SqlDataReader rs = null;
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Ordinals shift relative to load: MaxPax is 4, the image flags are 8 to 11, the
                // channel-aware count is 20, Smoking is 23, FloorSize is 24 and ChannelPropertyID
                // is 25.
                string strSql =
                    "SELECT RoomTypeID,ProductTypeID,VenueID,ProductTypeName,MaxPax,ProductTypeDescription,AlwaysVisible,DisplayTime,(CASE WHEN (Image1 IS NULL) THEN 0 ELSE 1 end) AS Image1Loaded,(CASE WHEN (Image2 IS NULL) THEN 0 ELSE 1 end) AS Image2Loaded,(CASE WHEN (Image3 IS NULL) THEN 0 ELSE 1 end) AS Image3Loaded,(CASE WHEN (Image4 IS NULL) THEN 0 ELSE 1 end) AS Image4Loaded,MaxPaxChild1,MaxPaxChild2,MaxPaxChild3,MaxPaxAdult,ShowCRS,ShowWebsite,ShowIntegrator,DisplaySequence,(SELECT COUNT(*) FROM SdRooms P (NOLOCK) WHERE P.ProductTypeID=SdRoomTypes.ProductTypeID AND P.VenueID = SdRoomTypes.VenueID AND (ProductID IN (SELECT SxChannelRooms.ProductID FROM SxChannelRooms (NOLOCK) WHERE SxChannelRooms.VenueID=" + pVenueID + " AND SxChannelRooms.ChannelID=" + pChannelID + @") OR ((SELECT COUNT(*) FROM SxChannelRooms (NOLOCK) WHERE SxChannelRooms.VenueID=SdRoomTypes.VenueID AND SxChannelRooms.ChannelID=" + pChannelID + @") = 0))),ChildPolicy,VideoLink,Smoking,FloorSize,ChannelPropertyID FROM SdRoomTypes (NOLOCK) WHERE VenueID=" +
                    pVenueID;
                if (!string.IsNullOrEmpty(pRoomType))
                {
                    strSql += " AND LOWER(ProductTypeName) = @RoomType";
                }
                if(pChannelID > 0)
                {
                    strSql += @" AND ProductTypeID IN (SELECT ProductTypeID FROM SdRooms (NOLOCK) WHERE SdRooms.VenueID=" + pVenueID + " AND SdRooms.ProductID IN (SELECT SxChannelRooms.ProductID FROM SxChannelRooms (NOLOCK) WHERE SxChannelRooms.VenueID=" + pVenueID + " AND SxChannelRooms.ChannelID=" + pChannelID + "))";
                }
                strSql += " ORDER BY DisplaySequence, ProductTypeID";
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                if (!string.IsNullOrEmpty(pRoomType)) comm.Parameters.Add("@RoomType", SqlDbType.VarChar).Value = pRoomType.ToLower();
                rs = comm.ExecuteReader();
                while (rs.Read())
                {
                    lItem = new SdlRoomType();
                    lItem.RoomTypeID = SdlDB.SQLGetId(rs, 0);
                    lItem.ProductTypeID = SdlDB.SQLGetId(rs, 1);
                    lItem.VenueID = SdlDB.SQLGetId(rs, 2);
                    lItem.ProductTypeName = (rs.IsDBNull(3) ? "" : rs.GetString(3));
                    // NULL handling matches LoadAll: MaxPax becomes 2, while the child and adult
                    // maxima below become 0.
                    lItem.MaxPax = (rs.IsDBNull(4) ? 2 : rs.GetInt16(4));
                    lItem.ProductTypeDescription = (rs.IsDBNull(5) ? "" : rs.GetString(5));
                    lItem.AlwaysVisible = (rs.IsDBNull(6) || rs.GetBoolean(6));

                    lItem.DisplayTime = (rs.IsDBNull(7) ? "06:00" : rs.GetString(7));

                    lItem.ImagesLoaded = new List<int>();

                    if (rs.GetInt32(8) > 0) lItem.ImagesLoaded.Add(1);
                    if (rs.GetInt32(9) > 0) lItem.ImagesLoaded.Add(2);
                    if (rs.GetInt32(10) > 0) lItem.ImagesLoaded.Add(3);
                    if (rs.GetInt32(11) > 0) lItem.ImagesLoaded.Add(4);

                    lItem.MaxPaxChild1 = (rs.IsDBNull(12) ? 0 : rs.GetInt16(12));
                    lItem.MaxPaxChild2 = (rs.IsDBNull(13) ? 0 : rs.GetInt16(13));
                    lItem.MaxPaxChild3 = (rs.IsDBNull(14) ? 0 : rs.GetInt16(14));
                    lItem.MaxPaxAdults = (rs.IsDBNull(15) ? 0 : rs.GetInt16(15));

                    lItem.ShowCRS = rs.GetBoolean(16);
                    lItem.ShowWebsite = rs.GetBoolean(17);
                    lItem.ShowIntegrator = rs.GetBoolean(18);

                    lItem.DisplaySequence = (rs.IsDBNull(19) ? 0 : rs.GetInt32(19));
                    lItem.RoomCount = (rs.IsDBNull(20) ? 0 : rs.GetInt32(20));
                    lItem.ChildPolicy = (rs.IsDBNull(21) ? "" : rs.GetString(21));
                    lItem.VideoLink = (rs.IsDBNull(22) ? "" : rs.GetString(22));
                    // Facilities are still loaded per room type, on a separate connection, while
                    // this reader is open.
                    if (lItem.RoomTypeID > 0)
                    {
                        lItem.Facilities = getRoomTypeFacilities(lItem.RoomTypeID);
                    }

                    lItem.Smoking = rs.GetBoolean(23);
                    lItem.FloorSize = (rs.IsDBNull(24) ? 0 : Convert.ToDouble(rs.GetDecimal(24)));
                    lItem.ChannelPropertyID = SdlDB.SQLGetId(rs, 25);

                    loc.Add(lItem);
                }
                rs.Close();
                db.Close();

            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("SdlRoom : Error in Rooms table, could not load Rooms without room codes...", error);
            }
            // Unlike LoadAll, this fallback has no isIntegratorChannel check. Any positive channel
            // with no matches is retried once without the channel filter.
            if (pCheckOldData && loc.Count <= 0 && pChannelID > 0)
            {
                return LoadAllWithoutRoomCodes(pVenueID, -1, pRoomType, true);
            }
            return loc.ToArray();
        } // END LoadAllWithoutRoomCodes

        private static bool isIntegratorChannel(int pChannelID)
        {
            // A fixed set of channel IDs for which LoadAll returns an empty array instead of
            // falling back to the unfiltered list. Any ID not listed gets the fallback, so adding
            // an ID here changes what LoadAll returns for it when its mapping is empty.
            switch (pChannelID)
            {
                case 11:
                case 12:
                case 42:
                case 52:
                case 84:
                case 156:
                case 157:
                case 293:
                case 492:
                case 493:
                case 494:
                case 512:
                    return true;
            }
            
            return false;
        }


        public static bool setBookingComRoomCodes(int pVenueID, int pRoomTypeID, string pBookingComRoomCode)
        {
            try
            {
                // This overload keys on RoomTypeID plus VenueID and writes only the room code. The
                // six-argument overload keys on ProductTypeID and also writes three rate codes.
                // pBookingComRoomCode must not be null, since ToString on null throws; that
                // exception is logged and rethrown wrapped.
                if (pRoomTypeID <= 0) return false;
                string strSql = "UPDATE SdRoomTypes SET BookingComRoomCode = @BookingComRoomCode WHERE RoomTypeID = " + pRoomTypeID + " AND VenueID = " + pVenueID;
                using (SqlConnection db = SdlDB.newConnection())
                {
                    db.Open();
                    SqlCommand comm = new SqlCommand(strSql, db);
                    comm.Parameters.Add("@BookingComRoomCode", SqlDbType.VarChar).Value = pBookingComRoomCode.ToString();
                    comm.ExecuteNonQuery();
                }
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error saving SdlRoom", error);
            }
            return true;
        } // END setBookingComRoomCodes

        public static int GetProductTypeID(int pVenueID, string pRoomCode)
        {
            string strSql;
            int result = -1;
            try
            {
                // An empty code or a non-positive venue returns -1 without a query, and so does a
                // code with no row. Without an ORDER BY, the server decides which row answers when
                // several share the code.
                if (string.IsNullOrEmpty(pRoomCode) || pVenueID <= 0) return result;
                strSql = "SELECT ProductTypeID FROM SdRoomTypes (NOLOCK) WHERE BookingComRoomCode = @RoomCode AND VenueID = " + pVenueID;

                using (SqlConnection db = SdlDB.newConnection())
                {
                    db.Open();
                    using (SqlCommand comm = new SqlCommand(strSql, db))
                    {
                        comm.Parameters.Add("@RoomCode", SqlDbType.VarChar).Value = pRoomCode;
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            if (rs.Read())
                            {
                                // GetInt32 without an IsDBNull check requires ProductTypeID to be
                                // non-NULL on the matched row.
                                result = rs.GetInt32(0);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error getting ProductTypeID", error);
            }
            return result;
        } // END GetProductTypeID



        public static bool setBookingComRoomCodes(int pVenueID, int pProductTypeID, string pBookingComRoomCode,
                                                  string pBookingComRate1Code, string pBookingComRate2Code,
                                                  string pBookingComRate3Code)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Writes the room code and all three rate codes for every row of the ProductTypeID
                // and VenueID pair. save later overwrites this room code only when its own copy is
                // non-empty.
                if (pProductTypeID <= 0) return false;
                string strSql =
                    "UPDATE SdRoomTypes SET BookingComRoomCode=@BookingComRoomCode, BookingComRate1Code=@BookingComRate1Code, BookingComRate2Code=@BookingComRate2Code, BookingComRate3Code=@BookingComRate3Code WHERE ProductTypeID=@ProductTypeID AND VenueID=@VenueID";
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.Parameters.Add("@BookingComRoomCode", SqlDbType.VarChar).Value = SdlDB.setStringPar(pBookingComRoomCode, false);
                comm.Parameters.Add("@BookingComRate1Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pBookingComRate1Code, false);
                comm.Parameters.Add("@BookingComRate2Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pBookingComRate2Code, false);
                comm.Parameters.Add("@BookingComRate3Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pBookingComRate3Code, false);
                comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pProductTypeID);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error saving SdlRoom", error);
            }
            return true;

        } // END setBookingComRoomCodes

        public static bool setExpediaRoomCodes(int pVenueID, int pProductTypeID, string pExpediaRoomCode,
                                               string pExpediaRate1Code, string pExpediaRate2Code,
                                               string pExpediaRate3Code)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Four-column setter for the Expedia codes, keyed by ProductTypeID and VenueID. It
                // returns true when no exception occurs, whether or not a row changed.
                if (pProductTypeID <= 0) return false;
                string strSql =
                    "UPDATE SdRoomTypes SET ExpediaRoomCode=@ExpediaRoomCode, ExpediaRate1Code=@ExpediaRate1Code, ExpediaRate2Code=@ExpediaRate2Code, ExpediaRate3Code=@ExpediaRate3Code WHERE ProductTypeID=@ProductTypeID AND VenueID=@VenueID";
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.Parameters.Add("@ExpediaRoomCode", SqlDbType.VarChar).Value = SdlDB.setStringPar(pExpediaRoomCode, false);
                comm.Parameters.Add("@ExpediaRate1Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pExpediaRate1Code, false);
                comm.Parameters.Add("@ExpediaRate2Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pExpediaRate2Code, false);
                comm.Parameters.Add("@ExpediaRate3Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pExpediaRate3Code, false);
                comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pProductTypeID);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error saving SdlRoom", error);
            }
            return true;
        } // END setExpediaRoomCodes

        public static bool setTripAdvisorRoomCodes(int pVenueID, int pProductTypeID, string pTripAdvisorRoomCode,
                                                   string pTripAdvisorRate1Code, string pTripAdvisorRate2Code,
                                                   string pTripAdvisorRate3Code)
        {
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Four-column setter for the TripAdvisor codes. GetRoomInfo later returns these
                // rate codes with '?' characters removed.
                if (pProductTypeID <= 0) return false;
                string strSql =
                    "UPDATE SdRoomTypes SET TripAdvisorRoomCode=@TripAdvisorRoomCode, TripAdvisorRate1Code=@TripAdvisorRate1Code, TripAdvisorRate2Code=@TripAdvisorRate2Code, TripAdvisorRate3Code=@TripAdvisorRate3Code WHERE ProductTypeID=@ProductTypeID AND VenueID=@VenueID";
                db.Open();
                SqlCommand comm = new SqlCommand(strSql, db);
                comm.Parameters.Add("@TripAdvisorRoomCode", SqlDbType.VarChar).Value = SdlDB.setStringPar(pTripAdvisorRoomCode, false);
                comm.Parameters.Add("@TripAdvisorRate1Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pTripAdvisorRate1Code, false);
                comm.Parameters.Add("@TripAdvisorRate2Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pTripAdvisorRate2Code, false);
                comm.Parameters.Add("@TripAdvisorRate3Code", SqlDbType.VarChar).Value = SdlDB.setStringPar(pTripAdvisorRate3Code, false);
                comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pProductTypeID);
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                comm.ExecuteNonQuery();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("Error saving SdlRoom", error);
            }
            return true;

        } // END setTripAdvisorRoomCodes

        public static List<RoomType> GetProductTypes(int pVenueID)
        {
            List<RoomType> loc = new List<RoomType>();
            RoomType lItem;
            SqlDataReader rs = null;
            SqlConnection db = SdlDB.newConnection();
            // GROUP BY over all four selected columns acts as DISTINCT, so a ProductTypeID whose
            // rows differ in name, MaxPax or description still appears once per variant.
            SqlCommand comm = new SqlCommand("SELECT ProductTypeName, MaxPax, ProductTypeDescription,ProductTypeID FROM SdRoomTypes (NOLOCK) WHERE VenueID=@VenueID GROUP BY ProductTypeID, ProductTypeName, MaxPax, ProductTypeDescription", db);
            try
            {
                db.Open();
                comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = pVenueID;
                rs = comm.ExecuteReader();
                while (rs.Read())
                {
                    // lItem is a single struct variable reused for every row. Add stores a copy,
                    // and all four fields are assigned on each pass, so no value carries over
                    // between entries.
                    lItem.Name = SdlDB.SQLGetString(rs, 0);
                    // MaxPax becomes 0 when NULL here, unlike the loaders' 2.
                    lItem.MaxPax = (rs.IsDBNull(1) ? 0 : rs.GetInt16(1));
                    lItem.WebDescription = (rs.IsDBNull(2) ? "" : rs.GetString(2));
                    lItem.RoomTypeID = (rs.IsDBNull(3) ? 0 : rs.GetInt32(3));
                    loc.Add(lItem);
                }
                rs.Close();
                db.Close();
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("SdlRoom : Error in Rooms table, could not load Product typeID...", error);
            }
            return loc;
        } // END GetProductTypes

        public static BDCImageTags GetBookingComImageTagIDs(int pVenueID, int pProductTypeID)
        {
            // Starts from the default struct, so a venue and product type with no row yields four
            // zero tag IDs and four false flags rather than an error.
            BDCImageTags lImgTagIDs = new BDCImageTags();
            try
            {
                string strSql = "SELECT BDCImage1TagID,BDCImage2TagID,BDCImage3TagID,BDCImage4TagID,IsMain1,IsMain2,IsMain3,IsMain4 FROM SdRoomTypes (NOLOCK) WHERE VenueID=@VenueID AND ProductTypeID=@ProductTypeID";
                using (SqlConnection db = SdlDB.newConnection())
                {
                    using (SqlCommand comm = new SqlCommand(strSql, db))
                    {
                        comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = pVenueID;
                        comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = pProductTypeID;
                        db.Open();
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            if (rs.Read())
                            {
                                lImgTagIDs.Image1TagID = SdlDB.SQLGetId(rs, 0);
                                lImgTagIDs.Image2TagID = SdlDB.SQLGetId(rs, 1);
                                lImgTagIDs.Image3TagID = SdlDB.SQLGetId(rs, 2);
                                lImgTagIDs.Image4TagID = SdlDB.SQLGetId(rs, 3);
                                // A NULL IsMain column counts as false, because the && returns
                                // before GetBoolean.
                                lImgTagIDs.IsMain1 = !rs.IsDBNull(4) && rs.GetBoolean(4);
                                lImgTagIDs.IsMain2 = !rs.IsDBNull(5) && rs.GetBoolean(5);
                                lImgTagIDs.IsMain3 = !rs.IsDBNull(6) && rs.GetBoolean(6);
                                lImgTagIDs.IsMain4 = !rs.IsDBNull(7) && rs.GetBoolean(7);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error, pVenueID);
                throw new Exception("SdlRoom : Error in Rooms table, could not load BDC image tag IDs...", error);
            }
            return lImgTagIDs;
        } //END GetBookingComImageTagIDs


        public static RoomInfo GetRoomInfo(int productTypeID, int venueID, SdlReservation.SyncType pSyncType)
        {
            RoomInfo result = new RoomInfo();
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();
            // Invalid keys are logged as an exception object without throwing, and the empty
            // struct is returned with null strings and zero numbers.
            if (productTypeID <= 0 || venueID <= 0)
            {
                SdlDB.WriteLog(new Exception("ProductTypeID = " + productTypeID + "venueID = " + venueID), venueID);
                return result;
            }
            try
            {
                strSql.Append("SELECT ");
                // The first five selected columns are always hotel code, room code and three rate
                // codes. MaxPax is added as a sixth only for BookingCom, Expedia, eRes and Agoda.
                // Any other sync type leaves the select list empty, the statement is invalid, and
                // the call ends in the wrapped exception.
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.BookingCom:
                        strSql.Append("BookingComHotelCode,BookingComRoomCode, BookingComRate1Code, BookingComRate2Code, BookingComRate3Code, MaxPax");
                        break;
                    case SdlReservation.SyncType.Expedia:
                        strSql.Append("ExpediaHotelCode,ExpediaRoomCode, ExpediaRate1Code, ExpediaRate2Code, ExpediaRate3Code, MaxPax");
                        break;
                    case SdlReservation.SyncType.TripAdvisor:
                        strSql.Append("TripAdvisorHotelCode,TripAdvisorRoomCode, TripAdvisorRate1Code, TripAdvisorRate2Code, TripAdvisorRate3Code");
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        strSql.Append("SiteMinderHotelCode,SiteMinderRoomCode, SiteMinderRate1Code, SiteMinderRate2Code, SiteMinderRate3Code");
                        break;
                    case SdlReservation.SyncType.eRes:
                        strSql.Append("eResHotelCode,eResRoomCode, eResRate1Code, eResRate2Code, eResRate3Code, MaxPax");
                        break;
                    case SdlReservation.SyncType.Agoda:
                        strSql.Append("AgodaHotelCode,AgodaRoomCode, AgodaRate1Code, AgodaRate2Code, AgodaRate3Code, MaxPax");
                        break;
                }
                strSql.Append(" FROM SdRoomTypes");
                strSql.Append(" (NOLOCK) WHERE VenueID = " + venueID);
                strSql.Append(" AND ProductTypeID = " + productTypeID);
                using (SqlConnection db = SdlDB.newConnection())
                {
                    db.Open();
                    using (SqlCommand comm = new SqlCommand(strSql.ToString(), db))
                    {
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            if (rs.Read())
                            {
                                result.HotelCode = (rs.IsDBNull(0) ? "" : rs.GetString(0));
                                result.RoomCode = (rs.IsDBNull(1) ? "" : rs.GetString(1));
                                result.Rate1Code = (rs.IsDBNull(2) ? "" : rs.GetString(2));
                                result.Rate2Code = (rs.IsDBNull(3) ? "" : rs.GetString(3));
                                result.Rate3Code = (rs.IsDBNull(4) ? "" : rs.GetString(4));
                                // This switch must list exactly the sync types whose select
                                // includes MaxPax. Reading ordinal 5 for TripAdvisor or SiteMinder
                                // would throw, because their reader has only five columns.
                                switch (pSyncType)
                                {
                                    case SdlReservation.SyncType.eRes:
                                    case SdlReservation.SyncType.Expedia:
                                    case SdlReservation.SyncType.Agoda:
                                    case SdlReservation.SyncType.BookingCom:
                                        result.MaxPax = (rs.IsDBNull(5) ? 0 : rs.GetInt16(5));
                                        break;
                                }
                                // Question marks are stripped from the three rate codes, so a
                                // stored "?" becomes "" and "AB?C" becomes "ABC". Hotel and room
                                // codes are returned as stored.
                                result.Rate1Code = result.Rate1Code.Replace("?", "");
                                result.Rate2Code = result.Rate2Code.Replace("?", "");
                                result.Rate3Code = result.Rate3Code.Replace("?", "");
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error, venueID);
                throw new Exception("SdlRoom : Error in Rooms table, could not load Room details...", error);
            }
            return result;
        } // END GetRoomInfo

        public static List<string> GetBDCHotelCodes()
        {
            // Collects distinct, non-empty BookingComHotelCode values across all venues, in the
            // order rows arrive. Each duplicate check is a linear List.Contains, so the cost grows
            // with the square of the number of distinct codes.
            List<string> loc = new List<string>();
            const string strSql = "SELECT BookingComHotelCode FROM SdRoomTypes WITH (NOLOCK) WHERE BookingComHotelCode IS NOT NULL";
            string hotelCode;
            try
            {
                using (SqlConnection db = SdlDB.newConnection())
                {
                    using (SqlCommand comm = new SqlCommand(strSql, db))
                    {
                        db.Open();
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            while (rs.Read())
                            {
                                hotelCode = rs.IsDBNull(0) ? "" : rs.GetString(0);
                                if (!string.IsNullOrEmpty(hotelCode) && !loc.Contains(hotelCode))
                                {
                                    loc.Add(hotelCode);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error);
                throw new Exception("SdRoomTypes : Error in SdRoomTypes table, could not load Booking.com Hotelcodes...", error);
            }
            return loc;
        } // END GetBDCHotelCodes


        public static string getHotelCode(int venueID, SdlReservation.SyncType pSyncType, int productTypeID = -1)
        {
            // Returns "" when no row matches or the selected column is NULL.
            string result = "";
            try
            {
                string strSql = "SELECT ";
                // Twelve sync types map to a hotel-code column. Any other leaves the select list
                // empty, so the statement fails and surfaces as the wrapped exception.
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.Agoda:
                        strSql += "AgodaHotelCode ";
                        break;
                    case SdlReservation.SyncType.BookingCom:
                        strSql += "BookingComHotelCode ";
                        break;
                    case SdlReservation.SyncType.eRes:
                        strSql += "eResHotelCode ";
                        break;
                    case SdlReservation.SyncType.Expedia:
                        strSql += "ExpediaHotelCode ";
                        break;
                    case SdlReservation.SyncType.In1:
                        strSql += "In1HotelCode ";
                        break;
                    case SdlReservation.SyncType.NBridge:
                        strSql += "NBridgeHotelCode ";
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        strSql += "SiteMinderHotelCode ";
                        break;
                    case SdlReservation.SyncType.Staah:
                        strSql += "StaahHotelCode ";
                        break;
                    case SdlReservation.SyncType.TripAdvisor:
                        strSql += "TripAdvisorHotelCode ";
                        break;
                    case SdlReservation.SyncType.Sabre:
                        strSql += "SabreHotelCode ";
                        break;
                    case SdlReservation.SyncType.MyAllocator:
                        strSql += "MyAllocatorHotelCode ";
                        break;
                    case SdlReservation.SyncType.HostelWorld:
                        strSql += "HostelWorldHotelCode ";
                        break;
                }
                strSql = strSql + "FROM SdRoomTypes WITH (NOLOCK) WHERE VenueID=" + venueID;
                // With a product type, that row's code is returned even if it is NULL or empty.
                // Without one, rows with a NULL code are skipped and the highest ProductTypeID
                // wins. For example, rows 3 (NULL), 5 (H1) and 8 (H2) give H2 with no product
                // type, and "" for product type 3.
                if (productTypeID > 0)
                {
                    strSql += " AND ProductTypeID = " + productTypeID;
                }
                else
                {
                    switch (pSyncType)
                    {
                        case SdlReservation.SyncType.Agoda:
                            strSql += " AND AgodaHotelCode IS NOT NULL";
                            break;
                        case SdlReservation.SyncType.BookingCom:
                            strSql += " AND BookingComHotelCode IS NOT NULL";
                            break;
                        case SdlReservation.SyncType.eRes:
                            strSql += " AND eResHotelCode IS NOT NULL";
                            break;
                        case SdlReservation.SyncType.Expedia:
                            strSql += " AND ExpediaHotelCode IS NOT NULL";
                            break;
                        case SdlReservation.SyncType.In1:
                            strSql += " AND In1HotelCode IS NOT NULL";
                            break;
                        case SdlReservation.SyncType.NBridge:
                            strSql += " AND NBridgeHotelCode IS NOT NULL";
                            break;
                        case SdlReservation.SyncType.SiteMinder:
                            strSql += " AND SiteMinderHotelCode IS NOT NULL";
                            break;
                        case SdlReservation.SyncType.Staah:
                            strSql += " AND StaahHotelCode IS NOT NULL";
                            break;
                        case SdlReservation.SyncType.TripAdvisor:
                            strSql += " AND TripAdvisorHotelCode IS NOT NULL";
                            break;
                        case SdlReservation.SyncType.Sabre:
                            strSql += " AND SabreHotelCode IS NOT NULL";
                            break;
                        case SdlReservation.SyncType.MyAllocator:
                            strSql += " AND MyAllocatorHotelCode IS NOT NULL";
                            break;
                        case SdlReservation.SyncType.HostelWorld:
                            strSql += " AND HostelWorldHotelCode IS NOT NULL";
                            break;
                    }
                    strSql += " ORDER BY ProductTypeID DESC";
                }
                using (SqlConnection db = SdlDB.newConnection())
                {
                    using (SqlCommand comm = new SqlCommand(strSql, db))
                    {
                        db.Open();
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            if (rs.Read())
                            {
                                result = (rs.IsDBNull(0) ? "" : rs.GetString(0));
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error, venueID);
                throw new Exception("SdlRoom : Error in Venue table, could not load Venue details...", error);
            }
            return result;
        } // END getHotelCode

        public static bool SetHotelCode(int venueID, string pHotelCode, SdlReservation.SyncType pSyncType, int productTypeID = -1)
        {
            // Writes one channel's hotel code to one row, or to every room-type row of the venue
            // when productTypeID is not positive. A null code is stored as an empty string, and
            // true means at least one row changed.
            bool result = false;
            try
            {
                string strSql = "Update SdRoomTypes SET ";
                // The same twelve sync types as getHotelCode are supported. Any other leaves the
                // column name out, so the UPDATE fails and surfaces as the wrapped exception.
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.Agoda:
                        strSql += "AgodaHotelCode ";
                        break;
                    case SdlReservation.SyncType.BookingCom:
                        strSql += "BookingComHotelCode ";
                        break;
                    case SdlReservation.SyncType.eRes:
                        strSql += "eResHotelCode ";
                        break;
                    case SdlReservation.SyncType.Expedia:
                        strSql += "ExpediaHotelCode ";
                        break;
                    case SdlReservation.SyncType.In1:
                        strSql += "In1HotelCode ";
                        break;
                    case SdlReservation.SyncType.NBridge:
                        strSql += "NBridgeHotelCode ";
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        strSql += "SiteMinderHotelCode ";
                        break;
                    case SdlReservation.SyncType.Staah:
                        strSql += "StaahHotelCode ";
                        break;
                    case SdlReservation.SyncType.TripAdvisor:
                        strSql += "TripAdvisorHotelCode ";
                        break;
                    case SdlReservation.SyncType.Sabre:
                        strSql += "SabreHotelCode ";
                        break;
                    case SdlReservation.SyncType.MyAllocator:
                        strSql += "MyAllocatorHotelCode ";
                        break;
                    case SdlReservation.SyncType.HostelWorld:
                        strSql += "HostelWorldHotelCode ";
                        break;
                }
                strSql = strSql + "= @HotelCode WHERE VenueID=" + venueID;
                if (productTypeID > 0)
                {
                    strSql += " AND ProductTypeID = " + productTypeID;
                }
                using (SqlConnection db = SdlDB.newConnection())
                {
                    db.Open();
                    using (SqlCommand comm = new SqlCommand(strSql, db))
                    {
                        comm.Parameters.Add("@HotelCode", SqlDbType.VarChar).Value = pHotelCode ?? "";
                        result = comm.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error, venueID);
                throw new Exception("SdlRoom : Error in Venue table, could not set HotelCode...", error);
            }
            return result;
        } // END SetHotelCode

        public static int getVenueIDFromHotelCode(string pHotelCode, int pChannelID)
        {
            int result = -1;
            string strSql = "SELECT TOP 1 (VenueID) FROM SdRoomTypes WITH (NOLOCK) WHERE ";
            // Only two channel IDs have a hotel-code column here: 84 reads BookingComHotelCode and
            // 156 reads NBridgeHotelCode. Any other ID returns -1 before the database is touched.
            switch (pChannelID)
            {
                case 84:
                    strSql += "BookingComHotelCode = ";
                    break;
                case 156:
                    strSql += "NBridgeHotelCode = ";
                    break;
                default:
                    return -1;
            }
            // TOP 1 with ORDER BY ProductTypeID takes the venue of the row with the lowest
            // ProductTypeID, so a code shared by two venues resolves to whichever owns that row. A
            // null code is searched as "".
            strSql += "@HotelCode ORDER BY ProductTypeID";
            try
            {
                using (SqlConnection db = SdlDB.newConnection())
                {
                    using (SqlCommand comm = new SqlCommand(strSql, db))
                    {
                        comm.Parameters.Add("@HotelCode", SqlDbType.VarChar).Value = pHotelCode ?? "";
                        db.Open();
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            if (rs.Read())
                            {
                                result = SdlDB.SQLGetId(rs, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error, result);
                throw new Exception("SdlRoom : Error in Venue table, could not load Venue details...", error);
            }
            return result;
        } // END getVenueIDFromHotelCode

        /// <summary>
        /// Gets the SdlRoom details of all SdlRooms that have hotelcode and roomcode set, for the specified SyncType.
        /// </summary>
        /// <returns>Returns list of SdlRoomType.RoomInfo - list of SdlRoom details</returns>        
        public static List<RoomInfo> GetRoomInfos(SdlReservation.SyncType pSyncType, int pVenueID, bool pInclRoomCodes)
        {
            // Passes -1 as the product type, which means no product filter.
            return GetRoomInfos(pSyncType, pVenueID, -1, pInclRoomCodes);
        }

        public static List<RoomInfo> GetRoomInfos(SdlReservation.SyncType pSyncType, int pVenueID = -1, int pProductTypeID = -1, bool pInclRoomCodes = true)
        {
            List<RoomInfo> result = new List<RoomInfo>();
            // roomInfo is reused across rows. Each row overwrites every field its sync type
            // selects, and Add stores a copy, so the list entries stay independent.
            RoomInfo roomInfo = new RoomInfo();
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();
            try
            {
                // After VenueID come the hotel code, room code, ProductTypeID, ProductTypeName
                // and, for eight sync types, MaxPax. BookingSuite selects no room code, so its
                // ProductTypeID sits at ordinal 2. Unsupported sync types return the empty list
                // before any query.
                strSql.Append("SELECT VenueID,");
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.BookingCom:
                        strSql.Append("BookingComHotelCode,BookingComRoomCode,ProductTypeID,ProductTypeName, MaxPax");
                        break;
                    case SdlReservation.SyncType.BookingSuite:
                        strSql.Append("BookingComHotelCode,ProductTypeID,ProductTypeName");
                        break;
                    case SdlReservation.SyncType.Expedia:
                        strSql.Append("ExpediaHotelCode,ExpediaRoomCode,ProductTypeID,ProductTypeName, MaxPax");
                        break;
                    case SdlReservation.SyncType.TripAdvisor:
                        strSql.Append("TripAdvisorHotelCode,TripAdvisorRoomCode,ProductTypeID,ProductTypeName");
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        strSql.Append("SiteMinderHotelCode,SiteMinderRoomCode,ProductTypeID,ProductTypeName, MaxPax");
                        break;
                    case SdlReservation.SyncType.eRes:
                        strSql.Append("eResHotelCode,eResRoomCode,ProductTypeID,ProductTypeName, MaxPax");
                        break;
                    case SdlReservation.SyncType.Agoda:
                        strSql.Append("AgodaHotelCode,AgodaRoomCode,ProductTypeID,ProductTypeName, MaxPax");
                        break;
                    case SdlReservation.SyncType.In1:
                        strSql.Append("In1HotelCode,In1RoomCode,ProductTypeID,ProductTypeName");
                        break;
                    case SdlReservation.SyncType.Staah:
                        strSql.Append("StaahHotelCode,StaahRoomCode,ProductTypeID,ProductTypeName");
                        break;
                    case SdlReservation.SyncType.NBridge:
                        strSql.Append("NBridgeHotelCode,NBridgeRoomCode,ProductTypeID,ProductTypeName");
                        break;
                    case SdlReservation.SyncType.Sabre:
                        strSql.Append("SabreHotelCode,SabreRoomCode,ProductTypeID,ProductTypeName, MaxPax");
                        break;
                    case SdlReservation.SyncType.MyAllocator:
                        strSql.Append("MyAllocatorHotelCode,MyAllocatorRoomCode,ProductTypeID,ProductTypeName, MaxPax");
                        break;
                    case SdlReservation.SyncType.HostelWorld:
                        strSql.Append("HostelWorldHotelCode,HostelWorldRoomCode,ProductTypeID,ProductTypeName, MaxPax");
                        break;
                    default:
                        return result;
                }
                strSql.Append(" FROM SdRoomTypes");
                strSql.Append(" (NOLOCK) WHERE ");
                // A row is kept only when its hotel code is neither NULL nor '?', and, if
                // pInclRoomCodes is true, the same holds for its room code. BookingSuite ignores
                // pInclRoomCodes. For example, hotel code H1 with room code '?' is returned when
                // the flag is false and skipped when it is true.
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.BookingCom:
                        if (pInclRoomCodes) strSql.Append("(BookingComRoomCode IS NOT NULL AND BookingComRoomCode <> '?') AND ");
                        strSql.Append("(BookingComHotelCode IS NOT NULL AND BookingComHotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.BookingSuite:
                        strSql.Append("(BookingComHotelCode IS NOT NULL AND BookingComHotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.Expedia:
                        if (pInclRoomCodes) strSql.Append("(ExpediaRoomCode IS NOT NULL AND ExpediaRoomCode <> '?') AND ");
                        strSql.Append("(ExpediaHotelCode IS NOT NULL AND ExpediaHotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.TripAdvisor:
                        if (pInclRoomCodes) strSql.Append("(TripAdvisorRoomCode IS NOT NULL AND TripAdvisorRoomCode <> '?') AND ");
                        strSql.Append("(TripAdvisorHotelCode IS NOT NULL AND TripAdvisorHotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        if (pInclRoomCodes) strSql.Append("(SiteMinderRoomCode IS NOT NULL AND SiteMinderRoomCode <> '?') AND ");
                        strSql.Append("(SiteMinderHotelCode IS NOT NULL AND SiteMinderHotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.eRes:
                        if (pInclRoomCodes) strSql.Append("(eResRoomCode IS NOT NULL AND eResRoomCode <> '?') AND ");
                        strSql.Append("(eResHotelCode IS NOT NULL AND eResHotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.Agoda:
                        if (pInclRoomCodes) strSql.Append("(AgodaRoomCode IS NOT NULL AND AgodaRoomCode <> '?') AND ");
                        strSql.Append("(AgodaHotelCode IS NOT NULL AND AgodaHotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.In1:
                        if (pInclRoomCodes) strSql.Append("(In1RoomCode IS NOT NULL AND In1RoomCode <> '?') AND ");
                        strSql.Append("(In1HotelCode IS NOT NULL AND In1HotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.Staah:
                        if (pInclRoomCodes) strSql.Append("(StaahRoomCode IS NOT NULL AND StaahRoomCode <> '?') AND ");
                        strSql.Append("(StaahHotelCode IS NOT NULL AND StaahHotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.NBridge:
                        if (pInclRoomCodes) strSql.Append("(NBridgeRoomCode IS NOT NULL AND NBridgeRoomCode <> '?') AND ");
                        strSql.Append("(NBridgeHotelCode IS NOT NULL AND NBridgeHotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.Sabre:
                        if (pInclRoomCodes) strSql.Append("(SabreRoomCode IS NOT NULL AND SabreRoomCode <> '?') AND ");
                        strSql.Append("(SabreHotelCode IS NOT NULL AND SabreHotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.MyAllocator:
                        if (pInclRoomCodes) strSql.Append("(MyAllocatorRoomCode IS NOT NULL AND MyAllocatorRoomCode <> '?') AND ");
                        strSql.Append("(MyAllocatorHotelCode IS NOT NULL AND MyAllocatorHotelCode <> '?')");
                        break;
                    case SdlReservation.SyncType.HostelWorld:
                        if (pInclRoomCodes) strSql.Append("(HostelWorldRoomCode IS NOT NULL AND HostelWorldRoomCode <> '?') AND ");
                        strSql.Append("(HostelWorldHotelCode IS NOT NULL AND HostelWorldHotelCode <> '?')");
                        break;
                }
                // The product and venue filters are optional; with both at -1 the query spans
                // every venue in the table.
                if (pProductTypeID > 0)
                {
                    strSql.Append(" AND ProductTypeID = " + pProductTypeID);
                }
                if (pVenueID > 0)
                {
                    strSql.Append(" AND VenueID = " + pVenueID);
                }
                using (SqlConnection db = SdlDB.newConnection())
                {
                    db.Open();
                    using (SqlCommand comm = new SqlCommand(strSql.ToString(), db))
                    {
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            while (rs.Read())
                            {
                                roomInfo.VenueID = SdlDB.SQLGetId(rs, 0);
                                roomInfo.HotelCode = SdlDB.SQLGetString(rs, 1);
                                if (pSyncType != SdlReservation.SyncType.BookingSuite)
                                {
                                    roomInfo.RoomCode = SdlDB.SQLGetString(rs, 2);
                                    roomInfo.ProductTypeID = SdlDB.SQLGetId(rs, 3);
                                    roomInfo.ProductTypeName = SdlDB.SQLGetString(rs, 4);
                                    // MaxPax is read only for the eight sync types that selected
                                    // it, using GetInt16 with no NULL check, so a NULL MaxPax
                                    // throws for those types. The other types leave MaxPax at 0.
                                    switch (pSyncType)
                                    {
                                        case SdlReservation.SyncType.eRes:
                                        case SdlReservation.SyncType.Agoda:
                                        case SdlReservation.SyncType.Expedia:
                                        case SdlReservation.SyncType.SiteMinder:
                                        case SdlReservation.SyncType.BookingCom:
                                        case SdlReservation.SyncType.MyAllocator:
                                        case SdlReservation.SyncType.HostelWorld:
                                        case SdlReservation.SyncType.Sabre:
                                            roomInfo.MaxPax = rs.GetInt16(5);
                                            break;
                                    }
                                }
                                else roomInfo.ProductTypeID = SdlDB.SQLGetId(rs, 2);
                                result.Add(roomInfo);

                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error);
                throw new Exception("SdlRoom : Error in Rooms table, could not load Room details...", error);
            }
            return result;
        } // END GetRoomInfos

        public static List<int> GetChannelPropertyRoomTypes(int pChannelPropertyID)
        {
            // Returns the ProductTypeIDs (read into the variable named hotelCode) of rows whose
            // BookingComHotelCode equals the HotelCode of the given SdChannelProperties row. There
            // is no venue filter, so IDs from several venues, including repeats, can appear.
            // Values of zero or below are skipped.
            List<int> loc = new List<int>();
            int hotelCode;
            try
            {
                System.Text.StringBuilder strSql = new System.Text.StringBuilder();
                strSql.Append("SELECT ProductTypeID FROM SdRoomTypes WITH (NOLOCK) WHERE ");
                strSql.Append("(BookingComHotelCode IS NOT NULL AND BookingComHotelCode <> '?') AND ");
                strSql.Append("BookingComHotelCode IN (SELECT HotelCode FROM SdChannelProperties WITH (NOLOCK) WHERE ChannelPropertyID=" + pChannelPropertyID + ")");
                using (SqlConnection db = SdlDB.newConnection())
                {
                    db.Open();
                    using (SqlCommand comm = new SqlCommand(strSql.ToString(), db))
                    {
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            while (rs.Read())
                            {
                                hotelCode = SdlDB.SQLGetId(rs, 0);
                                if(hotelCode > 0)
                                {
                                    loc.Add(hotelCode);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error);
                throw new Exception("SdlRoom : Error in Rooms table, could not load Room details...", error);
            }
            return loc;
        } // END GetChannelPropertyRoomTypes

        /// <summary>
        /// Gets the product type id of all SdlRooms that have room code set, for the specified SyncType.
        /// </summary>
        /// <returns>Returns an integer the productType ID</returns>
        public static int GetProductTypeID(string pRoomCode, int venueID, SdlReservation.SyncType pSyncType)
        {
            // Returns -1 when no row matches, and a null room code is searched as an empty string.
            int result = -1;
            try
            {
                string strSql = "SELECT ProductTypeID FROM SdRoomTypes (NOLOCK) WHERE VenueID=" + venueID + " AND ";
                // Twelve sync types map to a room-code column. Any other leaves the column name
                // out of the WHERE clause, so the statement fails and surfaces as the wrapped
                // exception.
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.In1:
                        strSql += "In1RoomCode";
                        break;
                    case SdlReservation.SyncType.eRes:
                        strSql += "eResRoomCode";
                        break;
                    case SdlReservation.SyncType.Staah:
                        strSql += "StaahRoomCode";
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        strSql += "SiteMinderRoomCode";
                        break;
                    case SdlReservation.SyncType.BookingCom:
                        strSql += "BookingComRoomCode";
                        break;
                    case SdlReservation.SyncType.NBridge:
                        strSql += "NBridgeRoomCode";
                        break;
                    case SdlReservation.SyncType.Expedia:
                        strSql += "ExpediaRoomCode";
                        break;
                    case SdlReservation.SyncType.TripAdvisor:
                        strSql += "TripAdvisorRoomCode";
                        break;
                    case SdlReservation.SyncType.Agoda:
                        strSql += "AgodaRoomCode";
                        break;
                    case SdlReservation.SyncType.Sabre:
                        strSql += "SabreRoomCode";
                        break;
                    case SdlReservation.SyncType.MyAllocator:
                        strSql += "MyAllocatorRoomCode";
                        break;
                    case SdlReservation.SyncType.HostelWorld:
                        strSql += "HostelWorldRoomCode";
                        break;
                }
                strSql = strSql + "=@RoomCode";
                using (SqlConnection db = SdlDB.newConnection())
                {
                    db.Open();
                    using (SqlCommand comm = new SqlCommand(strSql, db))
                    {
                        comm.Parameters.Add("@RoomCode", SqlDbType.VarChar).Value = pRoomCode ?? "";
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            if (rs.Read())
                            {
                                result = SdlDB.SQLGetId(rs, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                SdlDB.WriteLog(error, venueID);
                throw new Exception("SdlRoomType : Error in Room Types table, could not load Room Type details...", error);
            }
            return result;
        } // END GetProductTypeID

        public static string getProductTypeName(int productID, int venueID)
        {
            // Resolves a room (ProductID in SdRooms) to its type name within one statement. The
            // first SdRooms row for the room supplies the ProductTypeID, which then selects the
            // SdRoomTypes row. An unknown room or type gives "".
            string productTypename = "";
            SqlDataReader rs = null;
            SqlConnection db = SdlDB.newConnection();
            try
            {
                db.Open();
                SqlCommand comm = new SqlCommand("SELECT ProductTypeName FROM SdRoomTypes WHERE VenueID=" + venueID + " AND ProductTypeID = (SELECT TOP 1 R.ProductTypeID FROM SdRooms R WHERE R.VenueID=" + venueID + " AND R.ProductID=" + productID + ")", db);
                rs = comm.ExecuteReader();
                if (rs.Read())
                {
                    productTypename = (rs.IsDBNull(0) ? "" : rs.GetString(0));
                }
                rs.Close();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                SdlDB.WriteLog(error, venueID);
                throw new Exception("SdlRoomType : Error in Room Types table, could not load Room Type details...", error);
            }
            return productTypename;
        } // END getProductTypeName

        public static List<RoomTypeFacility> getAllRoomTypeFacilities()
        {
            // Reads the whole facility catalogue with no filter and no ORDER BY. Unlike most
            // methods here, a failure is wrapped without a WriteLog call.
            RoomTypeFacility current;
            List<RoomTypeFacility> result = new List<RoomTypeFacility>();
            try
            {
                string strSql = "SELECT RoomTypeFacilityID ,Description ,BookingComFacilityID ,TripAdvisorFacilityID FROM SdlRoomTypeFacilities (NOLOCK)";
                using (SqlConnection db = SdlDB.newConnection())
                {
                    db.Open();
                    using (SqlCommand comm = new SqlCommand(strSql, db))
                    {
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            while (rs.Read())
                            {
                                current = new RoomTypeFacility();
                                current.RoomTypeFacilityID = SdlDB.SQLGetId(rs, 0);
                                current.Description = SdlDB.SQLGetString(rs, 1);
                                current.BookingComFacilityID = SdlDB.SQLGetId(rs, 2);
                                current.TripAdvisorFacilityID = SdlDB.SQLGetId(rs, 3);
                                result.Add(current);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                throw new Exception("SdlRoomType : Error in Room Types table, could not load Room Type details...", error);
            }
            return result;
        } // END getAllRoomTypeFacilities

        private bool linkFacilitiesToRoomType()
        {
            // Replaces the room type's facility links: it deletes every SxRoomTypeFacilities row
            // for mRoomTypeID, then inserts one row per facility on the same connection. The
            // delete and the inserts are separate statements with no transaction around them.
            bool result;
            SqlCommand comm;
            SqlConnection db = SdlDB.newConnection();
            try
            {
                // Returns false before opening the connection when the room type has no key. save
                // and updateRoomTypeFromChannel call this only after a successful write, when the
                // key is positive.
                if (mRoomTypeID <= 0) return false;
                db.Open();
                comm =
                    new SqlCommand(
                                   "DELETE FROM SxRoomTypeFacilities WHERE RoomTypeID=" + mRoomTypeID,
                                   db);
                comm.ExecuteNonQuery();
                result = true;
                if (mFacilities != null && mFacilities.Count > 0)
                {
                    foreach (RoomTypeFacility fac in mFacilities)
                    {
                        // The loop stops at the first insert that does not return a positive
                        // RoomTypeID, and the method then returns false while the links inserted
                        // so far remain. Duplicate facility IDs in the list are each inserted.
                        if (!result) break;
                        comm = new SqlCommand("INSERT INTO SxRoomTypeFacilities (RoomTypeID,RoomTypeFacilityID ) OUTPUT inserted.RoomTypeID VALUES (@RoomTypeID,@RoomTypeFacilityID)", db);
                        comm.Parameters.Add("@RoomTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mRoomTypeID);
                        comm.Parameters.Add("@RoomTypeFacilityID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(fac.RoomTypeFacilityID);
                        // The OUTPUT value equals mRoomTypeID, so here it serves only as a success
                        // signal.
                        result = (Int32)comm.ExecuteScalar() > 0;
                    }
                }
                comm.Dispose();
                db.Close();
            }
            catch (Exception error)
            {
                db.Close();
                throw new Exception("SdlRoomType : Error in Room Types table, could not load Room Type details...", error);
            }
            return result;
        } // END linkFacilitiesToRoomType

        public static List<RoomTypeFacility> getRoomTypeFacilities(int pRoomTypeID)
        {
            // Reads the catalogue rows whose ID appears in the link table for the room type. IN
            // collapses duplicate links, so each facility appears once, in whatever order the
            // server returns.
            RoomTypeFacility current;
            List<RoomTypeFacility> result = new List<RoomTypeFacility>();
            try
            {
                string strSql = "SELECT RoomTypeFacilityID ,Description ,BookingComFacilityID ,TripAdvisorFacilityID FROM SdlRoomTypeFacilities (NOLOCK) WHERE RoomTypeFacilityID IN (SELECT RoomTypeFacilityID FROM SxRoomTypeFacilities WHERE RoomTypeID=" + pRoomTypeID + ")";
                using (SqlConnection db = SdlDB.newConnection())
                {
                    db.Open();
                    using (SqlCommand comm = new SqlCommand(strSql, db))
                    {
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            while (rs.Read())
                            {
                                current = new RoomTypeFacility();
                                current.RoomTypeFacilityID = SdlDB.SQLGetId(rs, 0);
                                current.Description = SdlDB.SQLGetString(rs, 1);
                                current.BookingComFacilityID = SdlDB.SQLGetId(rs, 2);
                                current.TripAdvisorFacilityID = SdlDB.SQLGetId(rs, 3);
                                result.Add(current);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                throw new Exception("SdlRoomType : Error in Room Types table, could not load Room Type details...", error);
            }
            return result;
        } // END getRoomTypeFacilities

        public static List<RoomTypeBedSetup> GetRoomTypeBedSetups(int pVenueID, int pChannelPropertyID, int pProductTypeID = -1)
        {
            RoomTypeBedSetup current;
            List<RoomTypeBedSetup> result = new List<RoomTypeBedSetup>();
            try
            {
                // The ChannelPropertyID test changes form: a positive ID matches that property,
                // while zero or below matches rows where the column IS NULL. The -1 that LoadAll
                // passes for unlinked room types therefore reads the setups stored without a
                // property.
                string strSql = "SELECT BedSetupID ,Description ,Quantity ,Pax ,SubRoomNo ,SubRoomType ,PrivateBathroom FROM SdlRoomTypeSetups (NOLOCK) WHERE VenueID=" + pVenueID;
                strSql += " AND ChannelPropertyID" + (pChannelPropertyID > 0 ? "=" + pChannelPropertyID : " IS NULL");
                // Without a product type, setups of every product type in the venue are returned,
                // but each one gets ProductTypeID set to the argument (for example -1), because
                // that column is not selected.
                if (pProductTypeID > 0)
                {
                    strSql += " AND ProductTypeID=" + pProductTypeID;
                }
                using (SqlConnection db = SdlDB.newConnection())
                {
                    using (SqlCommand comm = new SqlCommand(strSql, db))
                    {
                        db.Open();
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            while (rs.Read())
                            {
                                current = new RoomTypeBedSetup();
                                current.VenueID = pVenueID;
                                current.ProductTypeID = pProductTypeID;
                                current.BedSetupID = SdlDB.SQLGetId(rs, 0);
                                current.Description = SdlDB.SQLGetString(rs, 1);
                                current.Quantity = SdlDB.SQLGetId(rs, 2);
                                current.Pax = SdlDB.SQLGetId(rs, 3);
                                // SubRoomNo is read as a number through SdlDB.SQLGetId and turned
                                // into text, so a stored 2 becomes "2".
                                current.SubRoomNo = SdlDB.SQLGetId(rs, 4).ToString();
                                current.SubRoomType = SdlDB.SQLGetString(rs, 5);
                                // PrivateBathroom is read by name and converted with
                                // Convert.ToBoolean, and NULL counts as false.
                                current.PrivateBathroom = (!rs.IsDBNull(6) && Convert.ToBoolean(rs["PrivateBathroom"]));
                                result.Add(current);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                throw new Exception("SdlRoomTypeSetups : Error in Room Types table, could not load Room Type details...", error);
            }
            return result;
        } // END getRoomTypeBedSetup

        public static bool SaveRoomTypeBedSetups(List<RoomTypeBedSetup> pRoomTypeBedSetup, int pVenueID, int pChannelPropertyID, int pProductTypeID = -1)
        {
            // Replaces one scope of setups inside a single transaction. The scope is the venue,
            // the channel property (NULL when pChannelPropertyID is not positive) and, when given,
            // the product type. Every row in scope is deleted, then the list is inserted.
            if (pChannelPropertyID <= 0) pChannelPropertyID = -1;
            string sql;
            bool result = false;
            try
            {
                using (SqlConnection db = SdlDB.newConnection())
                {
                    SqlTransaction trans = null;
                    try
                    {
                        // The delete's row count goes into result but is overwritten by the
                        // inserts and never returned, so an empty scope is not an error.
                        sql = "DELETE FROM SdlRoomTypeSetups WHERE VenueID=" + pVenueID;
                        sql += " AND ChannelPropertyID" + (pChannelPropertyID > 0 ? "=" + pChannelPropertyID : " IS NULL");
                        if (pProductTypeID > 0)
                        {
                            sql += " AND ProductTypeID=" + pProductTypeID;
                        }
                        db.Open();
                        // Every command on this connection must be bound to trans while the
                        // transaction is open, because SqlClient rejects a command without it;
                        // each command below sets Transaction before executing.
                        trans = db.BeginTransaction();
                        using (SqlCommand comm = new SqlCommand(sql, db))
                        {
                            comm.Transaction = trans;
                            result = (comm.ExecuteNonQuery() > 0);
                        }
                        if (!SdlDB.ListIsNullOrEmpty<RoomTypeBedSetup>(pRoomTypeBedSetup))
                        {
                            for (int i = 0; i < pRoomTypeBedSetup.Count; i++)
                            {
                                sql = "INSERT INTO SdlRoomTypeSetups ( ProductTypeID ,VenueID ,Description ,Quantity ,Pax ,SubRoomNo ,SubRoomType ,PrivateBathroom ,ChannelPropertyID ) VALUES ( @ProductTypeID ,@VenueID ,@Description ,@Quantity ,@Pax ,@SubRoomNo ,@SubRoomType ,@PrivateBathroom ,@ChannelPropertyID )";
                                using (SqlCommand comm = new SqlCommand(sql, db))
                                {
                                    comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                                    // Each inserted row takes ProductTypeID from its list item,
                                    // not from pProductTypeID. An item whose ProductTypeID differs
                                    // from pProductTypeID is therefore inserted outside the scope
                                    // that was just deleted.
                                    comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pRoomTypeBedSetup[i].ProductTypeID);
                                    comm.Parameters.Add("@Description", SqlDbType.NVarChar).Value = SdlDB.setStringPar(pRoomTypeBedSetup[i].Description, false);
                                    comm.Parameters.Add("@Quantity", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pRoomTypeBedSetup[i].Quantity);
                                    comm.Parameters.Add("@Pax", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pRoomTypeBedSetup[i].Pax);
                                    comm.Parameters.Add("@SubRoomNo", SqlDbType.NVarChar).Value = SdlDB.setStringPar(pRoomTypeBedSetup[i].SubRoomNo, false);
                                    comm.Parameters.Add("@SubRoomType", SqlDbType.VarChar).Value = SdlDB.setStringPar(pRoomTypeBedSetup[i].SubRoomType, false);
                                    comm.Parameters.Add("@PrivateBathroom", SqlDbType.Bit).Value = pRoomTypeBedSetup[i].PrivateBathroom;
                                    comm.Parameters.Add("@ChannelPropertyID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pChannelPropertyID);
                                    comm.Transaction = trans;
                                    result = (comm.ExecuteNonQuery() > 0);
                                    // A failed insert breaks the loop, but the transaction is
                                    // still committed and true is returned, keeping the rows
                                    // inserted before it.
                                    if(!result) break;
                                }
                            }
                        }
                        trans.Commit();
                        return true;
                    }
                    catch (Exception error)
                    {
                        // An exception here is logged and wrapped, then caught by the outer
                        // handler, which logs and wraps it again. The uncommitted transaction is
                        // discarded when the using block disposes the connection.
                        SdlDB.WriteLog(error, pVenueID);
                        throw new Exception("SdlRoomTypeSetups : Error in Room Types setup table, could not save Room Type details...", error);
                    }
                }
            }
            catch (Exception error1)
            {
                SdlDB.WriteLog(error1, pVenueID);
                throw new Exception("SdlRoomTypeSetups : Error in Room Types setup table, could not save Room Type details...", error1);
            }
        } // END SaveRoomTypeBedSetups

        /// <summary>
        /// One SdlPolicySetups row, keyed by venue, product type, rate name and channel property.
        /// The four string fields are passed through as stored, with no parsing here.
        /// </summary>
        [Serializable]
        public struct PolicySetup
        {
            public int PolicySetupID;
            public int VenueID;
            public int ProductTypeID;
            public int RateNameID;
            public string CancelChargeBefore;
            public string CancelUntil;
            public string CancelChargeAfter;
            public string MealPlan;
        }

        public static List<PolicySetup> GetPolicySetups(int pVenueID, int pChannelPropertyID)
        {
            // Uses the same ChannelPropertyID rule as the bed setups: a positive ID matches that
            // property, anything else matches NULL. There is no product filter, and VenueID comes
            // from the argument.
            PolicySetup current;
            List<PolicySetup> result = new List<PolicySetup>();
            try
            {
                string strSql = "SELECT PolicySetupID ,ProductTypeID ,RateNameID ,CancelChargeBefore ,CancelUntil ,CancelChargeAfter ,MealPlan FROM SdlPolicySetups (NOLOCK) WHERE VenueID=" + pVenueID;
                strSql += " AND ChannelPropertyID" + (pChannelPropertyID > 0 ? "=" + pChannelPropertyID : " IS NULL");
                using (SqlConnection db = SdlDB.newConnection())
                {
                    using (SqlCommand comm = new SqlCommand(strSql, db))
                    {
                        db.Open();
                        using (SqlDataReader rs = comm.ExecuteReader())
                        {
                            while (rs.Read())
                            {
                                current = new PolicySetup();
                                current.VenueID = pVenueID;
                                current.PolicySetupID = SdlDB.SQLGetId(rs, 0);
                                current.ProductTypeID = SdlDB.SQLGetId(rs, 1);
                                current.RateNameID = SdlDB.SQLGetId(rs, 2);
                                current.CancelChargeBefore = SdlDB.SQLGetString(rs, 3);
                                current.CancelUntil = SdlDB.SQLGetString(rs, 4);
                                current.CancelChargeAfter = SdlDB.SQLGetString(rs, 5);
                                current.MealPlan = SdlDB.SQLGetString(rs, 6);
                                result.Add(current);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                throw new Exception("SdlPolicySetups : Error in SdlPolicySetups table, could not load policy setup details...", error);
            }
            return result;
        } // END GetPolicySetups

        public static bool SavePolicySetups(List<PolicySetup> pPolicySetups, int pVenueID, int pChannelPropertyID)
        {
            if (pChannelPropertyID <= 0) pChannelPropertyID = -1;
            bool result = false;
            try
            {
                using (SqlConnection db = SdlDB.newConnection())
                {
                    SqlTransaction transaction = null;
                    try
                    {
                        // Replaces every policy setup of the venue and property in one
                        // transaction. There is no product scope, so product types missing from
                        // the list end up with no setups after the call.
                        string sql = "DELETE FROM SdlPolicySetups WHERE VenueID=" + pVenueID;
                        sql += " AND ChannelPropertyID" + (pChannelPropertyID > 0 ? "=" + pChannelPropertyID : " IS NULL");
                        db.Open();
                        transaction = db.BeginTransaction();
                        using (SqlCommand comm = new SqlCommand(sql, db))
                        {
                            comm.Transaction = transaction;
                            result = (comm.ExecuteNonQuery() > 0);
                        }
                        if (!SdlDB.ListIsNullOrEmpty<PolicySetup>(pPolicySetups))
                        {
                            for (int i = 0; i < pPolicySetups.Count; i++)
                            {
                                using (SqlCommand comm = new SqlCommand("INSERT INTO SdlPolicySetups ( VenueID ,ProductTypeID ,RateNameID ,CancelChargeBefore ,CancelUntil ,CancelChargeAfter ,MealPlan ,ChannelPropertyID ) VALUES ( @VenueID ,@ProductTypeID ,@RateNameID ,@CancelChargeBefore ,@CancelUntil ,@CancelChargeAfter ,@MealPlan ,@ChannelPropertyID )", db))
                                {
                                    comm.Parameters.Add("@VenueID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                                    comm.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pPolicySetups[i].ProductTypeID);
                                    comm.Parameters.Add("@RateNameID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pPolicySetups[i].RateNameID);
                                    comm.Parameters.Add("@CancelChargeBefore", SqlDbType.NVarChar).Value = SdlDB.setStringPar(pPolicySetups[i].CancelChargeBefore, true);
                                    comm.Parameters.Add("@CancelUntil", SqlDbType.NVarChar).Value = SdlDB.setStringPar(pPolicySetups[i].CancelUntil, true);
                                    comm.Parameters.Add("@CancelChargeAfter", SqlDbType.NVarChar).Value = SdlDB.setStringPar(pPolicySetups[i].CancelChargeAfter, true);
                                    comm.Parameters.Add("@MealPlan", SqlDbType.NVarChar).Value = SdlDB.setStringPar(pPolicySetups[i].MealPlan, true);
                                    comm.Parameters.Add("@ChannelPropertyID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pChannelPropertyID);
                                    comm.Transaction = transaction;
                                    result = (comm.ExecuteNonQuery() > 0);
                                    // A failed insert stops the loop, yet the transaction is still
                                    // committed and result is set to true afterwards. The return
                                    // value is therefore true whenever no exception occurred.
                                    if (!result) break;
                                }
                            }
                        }
                        transaction.Commit();
                        result = true;
                    }
                    catch (Exception error)
                    {
                        // On error, the exception is logged with APIWriteLog, the transaction is
                        // rolled back explicitly, and the wrapped exception is wrapped once more
                        // by the outer catch without further logging.
                        SdlDB.APIWriteLog(pVenueID, error);
                        if (transaction != null) transaction.Rollback();
                        throw new Exception("SdlPolicySetups : Error in SdlPolicySetups table, could not save policy setup details...", error);
                    }
                }
            }
            catch (Exception error)
            {
                throw new Exception("SdlPolicySetups : Error in SdlPolicySetups table, could not save policy setup details...", error);
            }
            return result;
        } // END SavePolicySetups
    }
}
