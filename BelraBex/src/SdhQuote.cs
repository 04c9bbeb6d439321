/*
 * Keeps a quote or waitlist entry for accommodation and conference bookings in memory, and reads
 * and writes it in the SdQuotes and SdQuoteProducts tables. An instance is filled either by
 * initialise, which uses venue defaults, or by load, which reads the quote row and then splits its
 * product rows into an accommodation list and a non-accommodation list. Save writes the quote row
 * first and then deletes and rewrites every product row. The rate name and custom rate properties
 * are coupled, so setting one can clear the other and delete a stored custom rate. Static helpers
 * work by quote id without an instance. ConvertToReservation ends by calling
 * UpdateConvertedQuoteToReservation, after which the quote appears only under LoadQuotesList's
 * converted filter.
 */
namespace BelraBex
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.SqlTypes;
    using System.Collections.Generic;
    using System.Linq;

    using SBase;

    /// <summary>
    /// The load, Save and product helper methods each open and close their own SqlConnection, so an
    /// instance holds no connection between calls and can be kept and saved later.
    /// </summary>
    public class SdhQuote
    {
        /// <summary>
        /// Any value of zero or below marks a quote that is not in the database yet. Save inserts
        /// when it is zero or below and updates otherwise. load sets it to -1 before reading, so a
        /// missing row leaves the quote unsaved.
        /// </summary>
        private int mQuoteID;
        private int mContactID;
        private int mBookedByContactID;
        private int mOtherAccID;
        /// <summary>
        /// Coupled with mCustomRateID through the two properties. initialise and load write these
        /// fields directly, so neither of them triggers the custom-rate clearing in the setters.
        /// </summary>
        private int mRateNameID;
        private int mConfRateNameID;
        private int mConfTypeID;
        private int mUserID;
        private bool mIsActive;
        private bool mIsWaitlist;
        private string mGroupName;
        private string mRemarks;
        private DateTime mDateCreated;
        private DateTime mDateArrival;
        private DateTime mDateDeparture;
        /// <summary>
        /// Null rather than empty when the quote has no such products, because loadProducts turns
        /// zero rows into null. saveProducts and ConvertToReservation test for null before walking
        /// this list.
        /// </summary>
        private List<SdhQuoteProduct> mAccProducts;
        /// <summary>
        /// Holds the non-accommodation rows and follows the same null-for-empty rule as
        /// mAccProducts. Rates for these products are neither loaded nor saved.
        /// </summary>
        private List<SdhQuoteProduct> mProducts;
        private int mCustomRateID;
        private int mConfCustomRateID;
        private int mReferralID;
        private DateTime mAccomDepartureDateTime;
        private DateTime mAccomArrivalDateTime;
        private bool mAccomIs24Hours;
        private string mAccomRemarks;
        private DateTime mConfArrivalDateTime;
        private DateTime mConfDepartureDateTime;
        private bool mIsConverted;
        /// <summary>
        /// UpdateConvertedQuoteToReservation sets this to the last reservation's id when the quote
        /// is converted. initialise sets it to -1.
        /// </summary>
        private int mFolioNumber;
        private int mConvertedByID;
        /// <summary>
        /// When this holds DateTime.MinValue, Save writes SqlDateTime.MinValue instead, because SQL
        /// datetime cannot hold year 1.
        /// </summary>
        private DateTime mConvertedDate;

        public int ReferralID
        {
            get { return mReferralID; }
            set { mReferralID = value; }
        }

        public int ConfCustomRateID
        {
            get { return mConfCustomRateID; }
            set
            {
                // A value of zero or below clears the conference custom rate. The stored rate is
                // deleted using the id the field still holds, which is why the field is assigned
                // only after this branch. Example: with 42 held, setting -1 calls
                // DeleteQuoteConf(42) and leaves -1. The delete call is made even when the field
                // already holds -1.
                if (value <= 0)
                {
                    SdhCustomRate.DeleteQuoteConf(mConfCustomRateID);
                }
                else
                {
                    // A positive custom rate sets the conference rate name to 1 through the
                    // ConfRateNameID setter. Because that value is 1, that setter does not call
                    // back into this property, so the two setters do not recurse.
                    ConfRateNameID = 1;
                }
                mConfCustomRateID = value; 
            }
        }

        public int CustomRateID
        {
            get { return mCustomRateID; }
            set
            {
                // Works the same way as the conference pair: the stored rate is deleted by the id
                // held before the assignment, so setting -1 while 42 is held deletes rate 42.
                if (value <= 0)
                {
                    SdhCustomRate.DeleteQuote(mCustomRateID);
                }
                else
                {
                    // Sets the reservation rate name to 1. The RateNameID setter then sees 1 and
                    // leaves the custom rate alone, so there is no loop.
                    RateNameID = 1;
                }
                mCustomRateID = value; 
            }
        }

        public int ConfTypeID
        {
            get { return mConfTypeID; }
            set { mConfTypeID = value; }
        }

        public int QuoteID
        {
            get { return mQuoteID; }
            set { mQuoteID = value; }
        }

        public int BookedByContactID
        {
            get { return mBookedByContactID; }
            set { mBookedByContactID = value; }
        }

        public int ContactID
        {
            get { return mContactID; }
            set { mContactID = value; }
        }

        public int OtherAccID
        {
            get { return mOtherAccID; }
            set { mOtherAccID = value; }
        }

        public int RateNameID
        {
            get { return mRateNameID; }
            set
            {
                mRateNameID = value;
                // Any rate name other than 1 drops the custom rate by setting CustomRateID to -1,
                // which deletes the rate held in mCustomRateID. Example: with mCustomRateID 42,
                // setting RateNameID to 5 deletes rate 42 and leaves -1, while setting it to 1
                // keeps 42.
                if (mRateNameID != 1)
                {
                    CustomRateID = -1;
                }
            }
        }

        public int ConfRateNameID
        {
            get { return mConfRateNameID; }
            set
            {
                mConfRateNameID = value;
                // Same rule for the conference side: any value other than 1 clears
                // ConfCustomRateID and deletes the conference custom rate held at that moment.
                if (mConfRateNameID != 1)
                {
                    ConfCustomRateID = -1;
                }
            }
        }

        public int UserID
        {
            get { return mUserID; }
            set { mUserID = value; }
        }

        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        public bool IsWaitlist
        {
            get { return mIsWaitlist; }
            set { mIsWaitlist = value; }
        }

        public string GroupName
        {
            get { return mGroupName; }
            set { mGroupName = value; }
        }

        public string Remarks
        {
            get { return mRemarks; }
            set { mRemarks = value; }
        }

        public string AccomRemarks
        {
            get { return mAccomRemarks; }
            set { mAccomRemarks = value; }
        }

        public DateTime DateCreated
        {
            get { return mDateCreated; }
            set { mDateCreated = value; }
        }

        public DateTime DateArrival
        {
            get { return mDateArrival; }
            set { mDateArrival = value; }
        }

        public DateTime DateDeparture
        {
            get { return mDateDeparture; }
            set { mDateDeparture = value; }
        }

        public DateTime AccomArrivalDateTime
        {
            get { return mAccomArrivalDateTime; }
            set { mAccomArrivalDateTime = value; }
        }

        public DateTime AccomDepartureDateTime
        {
            get { return mAccomDepartureDateTime; }
            set { mAccomDepartureDateTime = value; }
        }

        public bool AccomIs24Hours
        {
            get { return mAccomIs24Hours; }
            set { mAccomIs24Hours = value; }
        }

        /// <summary>
        /// List of accommodation products
        /// </summary>
        public List<SdhQuoteProduct> AccProducts
        {
            get { return mAccProducts; }
            set { mAccProducts = value; }
        }

        /// <summary>
        /// List of transactions for this quote
        /// </summary>
        public List<SdhTransaction> Transactions { get; set; }

        /// <summary>
        /// List of non accommodation products
        /// </summary>
        public List<SdhQuoteProduct> Products
        {
            get { return mProducts; }
            set { mProducts = value; }
        }

        public DateTime ConfArrivalDateTime
        {
            get { return mConfArrivalDateTime; }
            set { mConfArrivalDateTime = value; }
        }

        public DateTime ConfDepartureDateTime
        {
            get { return mConfDepartureDateTime; }
            set { mConfDepartureDateTime = value; }
        }

        public bool IsConverted
        {
            get { return mIsConverted; }
            set { mIsConverted = value; }
        }

        public int FolioNumber
        {
            get { return mFolioNumber; }
            set { mFolioNumber = value; }
        }

        public int ConvertedByID
        {
            get { return mConvertedByID; }
            set { mConvertedByID = value; }
        }

        public DateTime ConvertedDate
        {
            get { return mConvertedDate; }
            set { mConvertedDate = value; }
        }

        /// <summary>
        /// One row of SdQuoteProducts. ProductTypeID is not stored in the row; load looks it up
        /// from the cache by product. ReservationRates is filled only for products in the
        /// accommodation list.
        /// </summary>
        public class SdhQuoteProduct
        {
            public int ProductID;
            public int ProductTypeID;
            public Int16 Adults;
            public Int16 Child1;
            public Int16 Child2;
            public Int16 Child3;
            public DateTime ArrivalDate;
            public DateTime DepartureDate;
            public int RateNameID;
            public int CustomRateNameID;
            /// <summary>
            /// Rates are kept per day. On every save, saveProducts trims them to the stay's dates
            /// and attaches them to the product row's new QuoteProductID.
            /// </summary>
            public List<ReservationRates> ReservationRates;
        }

        /// <summary>
        /// One row of LoadQuotesList's result. The SQL query turns the ids into names for display.
        /// </summary>
        public class SdhQuotesList
        {
            public int QuoteID;
            public string Title;
            public int OtherAccID;
            public string AccountName;
            public string AccountContactName;
            public string ContactName;
            public DateTime DateArrival;
            public DateTime DateDeparture;
            public string CreatedBy;
            public string Remarks;
            public bool IsActive;
            public int UserID;
            public int ContactID;
            public bool IsConverted;
            public int Folio;
            public string ConvertedBy;
            public DateTime ConvertedDate;
        }

        /// <summary>
        /// One active room product of an active accommodation type, built from the cache by
        /// GetQuoteAccommodationRooms.
        /// </summary>
        public class SdhQuoteAccommRoom
        {
            public int ProductID;
            public int ProductTypeID;
            public string ProductName;
            public string ProductDescription;
            public string ProductTypeName;
            public string ProductTypeDescription;
        }





        /// <summary>
        /// A positive id loads the quote, and an id of zero or below starts a new quote with
        /// defaults for the given application. If a positive id has no row, load returns false and
        /// the object keeps mQuoteID -1. Every other field stays at its type default, because
        /// initialise is not run on that path.
        /// </summary>
        public SdhQuote(int pQuoteID, Enums.ShAppTypes pCurrentApp = Enums.ShAppTypes.RES)
        {
            if (pQuoteID > 0)
            {
                load(pQuoteID);
            }
            else
            {
                initialise(pCurrentApp);
            }
        }


        /// <summary>
        /// Leaves every field at its type default, including null strings and lists. Code that uses
        /// this constructor must set the fields itself or call initialise or load.
        /// </summary>
        public SdhQuote() { }

        public void initialise(Enums.ShAppTypes pCurrentApp)
        {
            this.mQuoteID = -1;
            this.mContactID = -1;
            this.mBookedByContactID = -1;
            this.mOtherAccID = -1;
            // The reservation rate always comes from the active venue. The conference rate is
            // defaulted only for the CMS application; otherwise it keeps what the field held,
            // which is 0 for a new object.
            this.mRateNameID = BelraBex.SdlCache.ActiveVenue.DefaultReservationRateNameID;
            if (pCurrentApp == Enums.ShAppTypes.CMS)
            {
                this.mConfRateNameID = BelraBex.SdlCache.ActiveVenue.DefaultConferenceRateNameID;
            }
            this.mConfTypeID = -1;
            this.mUserID = -1;
            mGroupName = "";
            mRemarks = "";
            mAccomRemarks = "";
            mIsActive = true;
            mIsWaitlist = false;
            // The lists start as null rather than empty, which matches what load produces for a
            // quote without products.
            Transactions = null;
            mAccProducts = null;
            mProducts = null;
            mDateCreated = DateTime.Now;
            mDateArrival = DateTime.Now;
            // These fields are set directly, not through the properties, so the -1 here does not
            // run the custom-rate deletion in the setters.
            mCustomRateID = -1;
            mConfCustomRateID = -1;
            mReferralID = 0;
            mAccomArrivalDateTime = DateTime.Now;
            mAccomDepartureDateTime = DateTime.Now;
            mConfArrivalDateTime = DateTime.Now;
            mConfDepartureDateTime = DateTime.Now;
            mIsConverted = false;
            mFolioNumber = -1;
            mConvertedByID = -1;
            mConvertedDate = DateTime.Now;
            mAccomIs24Hours = true;

            // A CMS quote departs on the same day. Any other application gets a default stay that
            // ends at the same time on the next day.
            if (pCurrentApp == Enums.ShAppTypes.CMS)
            {
                this.mDateDeparture = DateTime.Now;
            }
            else
            {
                this.mDateDeparture = DateTime.Now.AddDays(1);
            }
        }

        public bool load(int pQuoteID)
        {
            bool IsLoaded = false;
            SqlDataReader dr;
            SqlConnection srvConn = Utils.newConnection();

            // An id of zero or below returns false before the connection is opened and without
            // changing any field.
            if (pQuoteID <= 0)
            {
                return false;
            }
            // Reset before the query so that a missing row leaves the object marked as unsaved. A
            // later Save on it then takes the insert path.
            this.mQuoteID = -1;
            try
            {
                // TOP 1 with a key filter returns at most the one matching row. The order of
                // columns here fixes the ordinals read below (QuoteID is 0, ConvertedDate is 27),
                // so adding or moving a column means renumbering every Get call.
                string sql = "SELECT TOP 1 QuoteID,ContactID,OtherAccID,RateNameID,UserID,GroupName,Remarks,IsActive,IsWaitlist,DateArrival,DateDeparture,DateCreated,BookedByContactID,ConfRateNameID,ConfTypeID,CustomRateID,ConfCustomRateID,ReferralID,AccomArrivalDateTime,AccomDepartureDateTime,AccomIs24Hours,AccomRemarks,ConfArrivalDateTime,ConfDepartureDateTime,IsConverted,FolioNumber,ConvertedByID,ConvertedDate FROM SdQuotes WHERE QuoteID=" + pQuoteID.ToString();
                srvConn.Open();
                SqlCommand srvCmd = new SqlCommand(sql, srvConn);
                dr = srvCmd.ExecuteReader();
                if (dr.Read())
                {
                    IsLoaded = true;
                    this.mQuoteID = Utils.SQLGetId(dr, 0);
                    this.mContactID = Utils.SQLGetId(dr, 1);
                    this.mOtherAccID = Utils.SQLGetId(dr, 2);
                    this.mRateNameID = Utils.SQLGetId(dr, 3);
                    this.mUserID = Utils.SQLGetId(dr, 4);
                    // Text columns accept NULL and are trimmed. The booleans and dates at ordinals
                    // 7 to 11 and 18 to 20 have no NULL check, so a NULL in any of them makes the
                    // reader throw, and the catch rewraps that error.
                    this.mGroupName = dr.IsDBNull(5) ? "" : dr.GetString(5).Trim();
                    this.mRemarks = dr.IsDBNull(6) ? "" : dr.GetString(6).Trim();
                    this.mIsActive = dr.GetBoolean(7);
                    this.mIsWaitlist = dr.GetBoolean(8);
                    this.mDateArrival = dr.GetDateTime(9);
                    this.mDateDeparture = dr.GetDateTime(10);
                    this.mDateCreated = dr.GetDateTime(11);
                    this.mBookedByContactID = Utils.SQLGetId(dr, 12);
                    this.mConfRateNameID = Utils.SQLGetId(dr, 13);
                    this.mConfTypeID = Utils.SQLGetId(dr, 14);
                    this.mCustomRateID = Utils.SQLGetId(dr, 15);
                    this.mConfCustomRateID = Utils.SQLGetId(dr, 16);
                    this.mReferralID = Utils.SQLGetId(dr, 17);
                    this.mAccomArrivalDateTime = dr.GetDateTime(18);
                    this.mAccomDepartureDateTime = dr.GetDateTime(19);
                    this.mAccomIs24Hours = dr.GetBoolean(20);
                    this.mAccomRemarks = dr.IsDBNull(21) ? "" : dr.GetString(21).Trim();
                    // The conference times and the conversion fields accept NULL. A NULL time
                    // falls back to the current time and a NULL IsConverted falls back to false.
                    this.mConfArrivalDateTime = dr.IsDBNull(22) ? DateTime.Now : dr.GetDateTime(22);
                    this.mConfDepartureDateTime = dr.IsDBNull(23) ? DateTime.Now : dr.GetDateTime(23);
                    this.mIsConverted = dr.IsDBNull(24) ? false : dr.GetBoolean(24);
                    this.mFolioNumber = Utils.SQLGetId(dr, 25);
                    this.mConvertedByID = Utils.SQLGetId(dr, 26);
                    this.mConvertedDate = dr.IsDBNull(27) ? DateTime.Now : dr.GetDateTime(27);
                }
                dr.Close();
                srvConn.Close();
                // The quote's own connection is closed first. Products and transactions are then
                // fetched only when a row was found, so a miss leaves both product lists and
                // Transactions as they were.
                if (IsLoaded)
                {
                    // The same SdQuoteProducts rows are read twice, once for each list. Each call
                    // keeps only the rows on its side of the IsNonAccommodation test, so every row
                    // ends up in exactly one of the two lists.
                    mAccProducts = loadProducts(true);
                    mProducts = loadProducts(false);
                    Transactions = SdhTransaction.GetQuoteTransactions(mQuoteID);
                }
            }
            catch (Exception ex)
            {
                srvConn.Close();
                // Any failure, including a NULL in a read that has no check, comes out as this
                // exception with the original error as the inner exception.
                throw new Exception("Could not load the Quote", ex);
            }
            return IsLoaded;
        }

        /// <summary>
        /// Save the quote
        /// </summary>
        public bool Save()
        {
            bool SavedOK = false;
            bool IsNew = false;
            string sql;
            SqlCommand srvCmd;
            SqlConnection srvConn = Utils.newConnection();
            // A quote needs either a guest contact or an account. With neither, Save returns false
            // before any database work and changes nothing, not even mQuoteID.
            if (this.mContactID <= 0 && this.mOtherAccID <= 0)
            {
                return false;
            }
            try
            {
                if (this.mQuoteID <= 0)
                {
                    IsNew = true;
                    // The new id comes from SdlSequence before the insert runs. It stays in
                    // mQuoteID even if the insert then throws, so a later Save takes the update
                    // path for that id.
                    mQuoteID = SdlSequence.GetNextValue("SdQuotes");
                    // Ids and text are built into the statement through the Utils and Tables
                    // helpers, while dates, some flags and the remaining ids are sent as
                    // parameters. Every @name used here is added below.
                    sql = "INSERT INTO SdQuotes (QuoteID,ContactID,OtherAccID,RateNameID,UserID,GroupName,Remarks,IsActive,IsWaitlist,DateArrival,DateDeparture,BookedByContactID,DateCreated,ConfRateNameID,ConfTypeID,CustomRateID,ConfCustomRateID,ReferralID,AccomArrivalDateTime,AccomDepartureDateTime,AccomIs24Hours,AccomRemarks,ConfArrivalDateTime,ConfDepartureDateTime,IsConverted,FolioNumber,ConvertedByID,ConvertedDate) " +
                        "VALUES (" + Utils.SQLSetIdStr(mQuoteID) + "," + Utils.SQLSetIdStr(mContactID) + "," + Utils.SQLSetIdStr(mOtherAccID) + "," + Utils.SQLSetIdStr(mRateNameID) + "," + Utils.SQLSetIdStr(mUserID) + "," + Tables.SQLString("SdQuotes", "GroupName", mGroupName, true) + "," +
                        Tables.SQLString("SdQuotes", "Remarks", mRemarks, true) + "," + Utils.SQLBoolean(mIsActive) + "," + Utils.SQLBoolean(mIsWaitlist) + ",@DateArrival,@DateDeparture,@BookedByContactID,@DateCreated,@ConfRateNameID,@ConfTypeID,@CustomRateID,@ConfCustomRateID," +
                        "@ReferralID,@AccomArrivalDateTime,@AccomDepartureDateTime,@AccomIs24Hours," + Tables.SQLString("SdQuotes", "AccomRemarks", mAccomRemarks, true) + ",@ConfArrivalDateTime,@ConfDepartureDateTime,@IsConverted,@FolioNumber,@ConvertedByID,@ConvertedDate)";
                }
                else
                {
                    // The update never writes DateCreated or QuoteID, so the creation time stays
                    // as it was first saved. IsConverted is written inline from mIsConverted.
                    sql = "UPDATE SdQuotes SET ContactID=" + Utils.SQLSetIdStr(mContactID) + ",OtherAccID=" + Utils.SQLSetIdStr(mOtherAccID) + ",RateNameID=" + Utils.SQLSetIdStr(mRateNameID) + ",UserID=" + Utils.SQLSetIdStr(mUserID) + ",GroupName=" +
                        Tables.SQLString("SdQuotes", "GroupName", mGroupName, true) + ",Remarks=" + Tables.SQLString("SdQuotes", "Remarks", mRemarks, true) + ",IsActive=" + Utils.SQLBoolean(mIsActive) + ",IsWaitlist=" + Utils.SQLBoolean(mIsWaitlist) +
                        ",DateArrival=@DateArrival,DateDeparture=@DateDeparture,BookedByContactID=@BookedByContactID," +
                        "ConfRateNameID=@ConfRateNameID,ConfTypeID=@ConfTypeID,CustomRateID=@CustomRateID,ConfCustomRateID=@ConfCustomRateID,ReferralID=" +
                        "@ReferralID,AccomArrivalDateTime=@AccomArrivalDateTime,AccomDepartureDateTime=@AccomDepartureDateTime,AccomIs24Hours=@AccomIs24Hours,AccomRemarks=" + Tables.SQLString("SdQuotes", "AccomRemarks", mAccomRemarks, true) + ",ConfArrivalDateTime=@ConfArrivalDateTime,ConfDepartureDateTime=@ConfDepartureDateTime,IsConverted=" +
                        Utils.SQLBoolean(mIsConverted) + "," +
                        "FolioNumber=@FolioNumber,ConvertedByID=@ConvertedByID,ConvertedDate=@ConvertedDate WHERE QuoteID=" + this.mQuoteID.ToString();
                }
                srvConn.Open();
                srvCmd = new SqlCommand(sql, srvConn);
                // Arrival and departure are stored as dates only, so any time of day on these two
                // fields is dropped. The Accom and Conf date-times below keep their times.
                srvCmd.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = mDateArrival.Date;
                srvCmd.Parameters.Add("@DateDeparture", SqlDbType.DateTime).Value = mDateDeparture.Date;
                srvCmd.Parameters.Add("@BookedByContactID", SqlDbType.Int).Value = mBookedByContactID;
                // @DateCreated appears only in the insert statement, so it is added only for new
                // quotes. The DateCreated held in memory is updated to the time of the save.
                if (IsNew)
                {
                    mDateCreated = DateTime.Now;
                    srvCmd.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = mDateCreated;
                }
                srvCmd.Parameters.Add("@ConfRateNameID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mConfRateNameID);
                srvCmd.Parameters.Add("@ConfTypeID", SqlDbType.Int).Value = mConfTypeID;
                srvCmd.Parameters.Add("@CustomRateID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mCustomRateID);
                srvCmd.Parameters.Add("@ConfCustomRateID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mConfCustomRateID);
                srvCmd.Parameters.Add("@ReferralID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mReferralID);
                srvCmd.Parameters.Add("@ConfArrivalDateTime", SqlDbType.DateTime).Value = mConfArrivalDateTime;
                srvCmd.Parameters.Add("@ConfDepartureDateTime", SqlDbType.DateTime).Value = mConfDepartureDateTime;
                // Bit parameters are filled by converting the result of Utils.SQLBoolean to Int16.
                srvCmd.Parameters.Add("@IsConverted", SqlDbType.Bit).Value = Convert.ToInt16(Utils.SQLBoolean(mIsConverted));
                srvCmd.Parameters.Add("@FolioNumber", SqlDbType.Int).Value = Utils.SQLSetIdParm(mFolioNumber);
                srvCmd.Parameters.Add("@ConvertedByID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mConvertedByID);
                // DateTime.MinValue (year 1) is outside the range of SQL datetime, so it is
                // replaced with SqlDateTime.MinValue before the command runs.
                srvCmd.Parameters.Add("@ConvertedDate", SqlDbType.DateTime).Value = (mConvertedDate == DateTime.MinValue) ? SqlDateTime.MinValue.Value : mConvertedDate; 
                srvCmd.Parameters.Add("@AccomArrivalDateTime", SqlDbType.DateTime).Value = mAccomArrivalDateTime;
                srvCmd.Parameters.Add("@AccomDepartureDateTime", SqlDbType.DateTime).Value = mAccomDepartureDateTime;
                srvCmd.Parameters.Add("@AccomIs24Hours", SqlDbType.Bit).Value = Convert.ToInt16(Utils.SQLBoolean(mAccomIs24Hours));
                // Success means exactly one row was affected. An update whose QuoteID no longer
                // exists affects zero rows, returns false and skips the products.
                SavedOK = (srvCmd.ExecuteNonQuery() == 1);
                srvConn.Close();

                if (SavedOK)
                {
                    // Products are rewritten on a separate connection after the quote row is
                    // written. An exception there is reported as 'Could not save Quote' even
                    // though the quote row has already been saved.
                    saveProducts();
                }
            }
            catch (Exception ex)
            {
                srvConn.Close();
                throw new Exception("Could not save Quote", ex);
            }
            return SavedOK;
        }

        /// <summary>
        /// Load the quotes as a list
        /// </summary>
        public static List<SdhQuotesList> LoadQuotesList(bool IsActive, bool ConfOnly, bool AccomOnly, bool IsWaitlist, bool IsConverted)
        {
            string sql;
            SqlDataReader dr;
            SqlConnection cnn = Utils.newConnection();
            List<SdhQuotesList> quotes = new List<SdhQuotesList>();
            SdhQuotesList quote = null;

            try
            {
                // The query turns ids into names itself. TitleSurname joins the contact's title.
                // The account subquery gives the account name. The booked-by name is found only
                // when that contact belongs to the quote's account. The two SdUsers subqueries
                // name the user who created the quote and the user who converted it. Contact and
                // account tables are named through GetSharedTableName, while SdUsers is used by
                // its plain name.
                sql = "SELECT "
                        +" QuoteID"
                        +",ContactID"
                        +",OtherAccID"
                        +",BookedByContactID"
                        +",DateArrival"
                        +",DateDeparture"
                        +",Remarks"
                        +",IsActive"
                        +",UserID"
                        +",(SELECT ISNULL(T.Name, '') + ' ' + C.LastName FROM " + (SdlCache.GetSharedTableName("SdContacts")) + " C INNER JOIN " + (SdlCache.GetSharedTableName("SdlTitles")) + " T ON C.TitleID= T.TitleID WHERE C.ContactID = SdQuotes.ContactID) AS TitleSurname "
                        +",(SELECT A.Name  FROM " + SdlCache.GetSharedTableName("SdAccounts") + " A WHERE A.AccountID = SdQuotes.OtherAccID)"
                        +",(SELECT  ISNULL(C.Firstname, '') + ' ' + C.Lastname FROM " + (SdlCache.GetSharedTableName("SdContacts")) + " C WHERE C.ContactID = SdQuotes.BookedByContactID AND C.AccountID = SdQuotes.OtherAccID) "
                        +",(SELECT ISNULL(U.Firstname, '') + ' ' + U.Lastname FROM SdUsers U WHERE U.UserID = SdQuotes.UserID)"
                        +",FolioNumber"
                        +",IsConverted"
                        +",(SELECT ISNULL(U.Firstname, '') + ' ' + U.Lastname FROM SdUsers U WHERE U.UserID = SdQuotes.ConvertedByID)"
                        +",ConvertedDate FROM SdQuotes";
                       

                // Status filter. When IsConverted is true, the result is active converted quotes.
                // Otherwise, IsActive true gives active quotes that are not converted, and
                // IsActive false gives inactive quotes, converted or not. Example: IsActive false
                // with IsConverted true still returns active converted quotes, because IsConverted
                // is checked first.
                if (!IsConverted)
                {
                    if (IsActive)
                    {
                        sql = sql + " WHERE IsActive=" + Utils.SQLBoolean(true) + " AND IsConverted=" + Utils.SQLBoolean(false);
                    }
                    else
                    {
                        sql = sql + " WHERE IsActive=" + Utils.SQLBoolean(false);
                    }
                }
                else
                {
                    sql = sql + " WHERE IsActive=" + Utils.SQLBoolean(true) + " AND IsConverted=" + Utils.SQLBoolean(true);
                }
             
                // ConfOnly wins when both flags are set. With neither flag set, both conference
                // and accommodation quotes are returned. Every status branch above adds a WHERE,
                // so these clauses can start with AND.
                if (ConfOnly)
                {
                    sql = sql + " AND ConfTypeID > 0";
                }
                else if (AccomOnly)
                {
                    sql = sql + " AND ConfTypeID <= 0"; 
                }

                // The waitlist flag is always matched exactly, so quotes and waitlist entries
                // never appear in the same list.
                sql = sql + " AND IsWaitlist=" + Utils.SQLBoolean(IsWaitlist);
                sql = sql + " ORDER BY QuoteID ASC";

                cnn.Open();
                SqlCommand cmd = new SqlCommand(sql, cnn);
                dr = cmd.ExecuteReader();
                // Rows come back in QuoteID order. Ordinals follow the SELECT list: 9 is title and
                // surname, 11 is the booked-by contact, 12 is the creating user and 15 is the
                // converting user.
                while (dr.Read())
                {
                    // AccountName is the account name selected in column 10, which is also
                    // stored in AccountContactName.
                    string AcctName = Utils.SQLGetString(dr, 10);
                    quote = new SdhQuotesList();
                    quote.QuoteID = Utils.SQLGetId(dr, 0);
                    quote.ContactID = Utils.SQLGetId(dr, 1);
                    quote.OtherAccID = Utils.SQLGetId(dr, 2);
                    quote.AccountName = AcctName;
                    quote.DateArrival = Utils.SQLGetDateTime(dr, 4);
                    quote.DateDeparture = Utils.SQLGetDateTime(dr, 5);
                    quote.Remarks = Utils.SQLGetString(dr, 6);
                    quote.IsActive = Utils.SQLGetBoolean(dr, 7);
                    quote.UserID = Utils.SQLGetId(dr, 8);
                    quote.Title = Utils.SQLGetString(dr, 9);
                    quote.AccountContactName = Utils.SQLGetString(dr, 10);
                    // ContactName holds the booked-by contact's name from ordinal 11, not the
                    // guest in ContactID. The subquery finds no name when that contact belongs to
                    // a different account.
                    quote.ContactName = Utils.SQLGetString(dr, 11);
                    quote.CreatedBy = Utils.SQLGetString(dr, 12);
                    quote.Folio = Utils.SQLGetId(dr, 13);
                    quote.IsConverted = Utils.SQLGetBoolean(dr, 14);
                    quote.ConvertedBy = Utils.SQLGetString(dr, 15);
                    quote.ConvertedDate = Utils.SQLGetDateTime(dr, 16);
                    quotes.Add(quote);
                }
                dr.Close();
                cnn.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load Quotes", ex);
            }
            // When nothing matches, the result is an empty list, not null.
            return quotes;
        }

        /// <summary>
        /// Load the products for this quote
        /// </summary>
        /// <param name="pIsAccommodation">True to load accommodation products</param>
        /// <returns>List of products or null</returns>
        private List<SdhQuoteProduct> loadProducts(bool pIsAccommodation)
        {
            SqlDataReader dr;
            SqlConnection srvConn = Utils.newConnection();
            SdhQuoteProduct prod = null;
            List<SdhQuoteProduct> products = new List<SdhQuoteProduct>();

            try
            {
                // Reads every product row of the quote by mQuoteID, so mQuoteID must already be
                // set. Each call reads all the rows and filters them in code.
                string sql = "SELECT QuoteProductID,ProductID,Adults,Child1,Child2,Child3,ArrivalDate,DepartureDate,RateNameID,CustomRateNameID FROM SdQuoteProducts WHERE QuoteID=" + mQuoteID.ToString();
                srvConn.Open();
                SqlCommand srvCmd = new SqlCommand(sql, srvConn);
                dr = srvCmd.ExecuteReader();
                while (dr.Read())
                {
                    prod = new SdhQuoteProduct();
                    // QuoteProductID is used only to fetch this row's rates and is not kept on the
                    // product, because saveProducts assigns new ids on every save.
                    int id = Utils.SQLGetId(dr, 0);
                    prod.ProductID = Utils.SQLGetId(dr, 1);
                    // Guest counts are read with GetInt16 and no NULL check, so these columns must
                    // be non-NULL smallint values.
                    prod.Adults = dr.GetInt16(2);
                    prod.Child1 = dr.GetInt16(3);
                    prod.Child2 = dr.GetInt16(4);
                    prod.Child3 = dr.GetInt16(5);
                    prod.ArrivalDate = Utils.SQLGetDateTime(dr, 6);
                    prod.DepartureDate = Utils.SQLGetDateTime(dr, 7);
                    prod.RateNameID = Utils.SQLGetId(dr, 8);
                    prod.CustomRateNameID = Utils.SQLGetId(dr, 9);
                    // The product type is not stored in SdQuoteProducts, so it is looked up from
                    // the cache by product id.
                    prod.ProductTypeID = SdlCache.getProductTypeID(prod.ProductID);
                    if (pIsAccommodation)
                    {
                        // In the accommodation pass, rates are loaded for every row, including
                        // rows that the next test then drops.
                        prod.ReservationRates = ReservationRates.LoadQuoteRates(id);
                        if (!BelraBex.SdhProducts.IsNonAccommodation(prod.ProductID))
                        {
                            products.Add(prod);
                        }
                    }
                    else
                    {
                        if (BelraBex.SdhProducts.IsNonAccommodation(prod.ProductID))
                        {
                            products.Add(prod);
                        }
                    }
                }
                dr.Close();
                srvConn.Close();
            }
            catch (Exception ex)
            {
                srvConn.Close();
                throw new Exception("Could not load products", ex);
            }
            // An empty result is returned as null, so callers treat null as "no products".
            return (products.Count > 0) ? products : null;
        }

        private void saveProducts()
        {
            int id = -1;
            SqlConnection srvConn = Utils.newConnection();
            try
            {
                srvConn.Open();

                // The quote's product rows are replaced as a whole: every row is deleted and the
                // current lists are inserted again. These are separate commands with no
                // transaction, so an exception partway through leaves only the rows inserted
                // before it.
                string sql = "DELETE FROM SdQuoteProducts WHERE QuoteID=" + mQuoteID.ToString();
                SqlCommand srvCmd = new SqlCommand(sql, srvConn);
                srvCmd.ExecuteNonQuery();

                if (mAccProducts != null)
                {
                    for (int i = 0; i < mAccProducts.Count; i++)
                    {
                        var prod = mAccProducts[i];
                        // Each insert takes a new id from SdlSequence, so ids change on every
                        // save. Anything keyed by the old id must be moved to the new one, as the
                        // rates are below.
                        id = SdlSequence.GetNextValue("SdQuoteProducts");
                        sql = "INSERT INTO SdQuoteProducts (QuoteProductID,QuoteID,ProductID,Adults,Child1,Child2,Child3,ArrivalDate,DepartureDate,RateNameID,CustomRateNameID) VALUES (" +
                            Utils.SQLSetIdStr(id) + "," + Utils.SQLSetIdStr(mQuoteID) + "," + Utils.SQLSetIdStr(prod.ProductID) + "," + prod.Adults.ToString() + "," +
                            prod.Child1.ToString() + "," + prod.Child2.ToString() + "," + prod.Child3.ToString() + ",@ArrivalDate,@DepartureDate,"
                            + Utils.SQLSetIdStr(prod.RateNameID) + "," + Utils.SQLSetIdStr(prod.CustomRateNameID) + ")";
                        srvCmd = new SqlCommand(sql, srvConn);
                        srvCmd.Parameters.Add("@ArrivalDate", SqlDbType.DateTime).Value = prod.ArrivalDate;
                        srvCmd.Parameters.Add("@DepartureDate", SqlDbType.DateTime).Value = prod.DepartureDate;
                        // Rates are handled only when the row was inserted and the cache classes
                        // the product as accommodation.
                        if (srvCmd.ExecuteNonQuery() > 0)
                        {
                            if (SdlCache.IsAccommodation(prod.ProductID))
                            {
                                if (prod.ReservationRates != null)
                                {
                                    List<ReservationRates> Removals = new List<ReservationRates>();
                                    // Rates outside the stay are removed from the database and
                                    // from the list. For a multi-day stay the departure day is
                                    // excluded: arrival day 1 and departure day 4 keep days 1, 2
                                    // and 3. When arrival and departure fall on the same day, that
                                    // day is kept.
                                    if (prod.ArrivalDate.Date != prod.DepartureDate.Date)
                                    {
                                        Removals = prod.ReservationRates.Where(RR => RR.Date < prod.ArrivalDate.Date || RR.Date >= prod.DepartureDate.Date).ToList();
                                    }
                                    else
                                    {
                                        Removals = prod.ReservationRates.Where(RR => RR.Date < prod.ArrivalDate.Date || RR.Date > prod.DepartureDate.Date).ToList();
                                    }
                                    // The removals were already copied into their own list by
                                    // ToList, so removing from prod.ReservationRates inside this
                                    // loop does not disturb the enumeration.
                                    foreach(ReservationRates Rem in Removals)
                                    {
                                        Rem.Delete();
                                        prod.ReservationRates.Remove(Rem);
                                    }
                                    // The remaining rates are attached to the new QuoteProductID
                                    // and given ReservationID -1 before each one is saved.
                                    for (int RateQty = 0; RateQty < prod.ReservationRates.Count; RateQty++)
                                    {
                                        prod.ReservationRates[RateQty].QuoteProductID = id;
                                        prod.ReservationRates[RateQty].ReservationID = -1;
                                        prod.ReservationRates[RateQty].Save();
                                    }
                                }
                            }
                        }
                    }
                }
                if (mProducts != null)
                {
                    for (int i = 0; i < mProducts.Count; i++)
                    {
                        var prod = mProducts[i];
                        id = SdlSequence.GetNextValue("SdQuoteProducts");
                        // Non-accommodation rows are written without CustomRateNameID and without
                        // any rates.
                        sql = "INSERT INTO SdQuoteProducts (QuoteProductID,QuoteID,ProductID,Adults,Child1,Child2,Child3,ArrivalDate,DepartureDate,RateNameID) VALUES (" +
                            Utils.SQLSetIdStr(id) + "," + Utils.SQLSetIdStr(mQuoteID) + "," + Utils.SQLSetIdStr(prod.ProductID) + "," + prod.Adults.ToString() + "," +
                            prod.Child1.ToString() + "," + prod.Child2.ToString() + "," + prod.Child3.ToString() + ",@ArrivalDate,@DepartureDate,"
                            + Utils.SQLSetIdStr(prod.RateNameID) + ")";
                        srvCmd = new SqlCommand(sql, srvConn);
                        srvCmd.Parameters.Add("@ArrivalDate", SqlDbType.DateTime).Value = prod.ArrivalDate;
                        srvCmd.Parameters.Add("@DepartureDate", SqlDbType.DateTime).Value = prod.DepartureDate;
                        // The affected-row count is not checked here, unlike in the accommodation
                        // loop.
                        srvCmd.ExecuteNonQuery();
                    }

                }
                srvConn.Close();
            }
            catch (Exception ex)
            {
                srvConn.Close();
                throw new Exception("Could not save products", ex);
            }
        }

        /// <summary>
        /// Delete the transactions
        /// </summary>
        public static bool DeleteTransaction(List<int> IDs)
        {
            // Deletes each id in turn and returns true whenever no exception escapes. Ids of zero
            // or below are skipped by the single-id overload. A null list throws at the foreach.
            foreach(int ID in IDs)
            {
                DeleteTransaction(ID);
            }
            return true;
        }
        public static void DeleteTransaction(int pQuoteTransactionID)
        {
            SqlConnection srvConn = Utils.newConnection();

            // An id of zero or below returns without running any SQL.
            if (pQuoteTransactionID <= 0)
            {
                return;
            }
            try
            {
                // Removes the transaction and every transaction whose LevySource_TransactionID
                // points to it. Example: id 50 deletes row 50 and any row with
                // LevySource_TransactionID 50.
                string sql = "DELETE FROM SdQuoteTransactions WHERE QuoteTransactionID=" + pQuoteTransactionID.ToString() + " OR LevySource_TransactionID=" + pQuoteTransactionID.ToString();
                srvConn.Open();
                SqlCommand srvCmd = new SqlCommand(sql, srvConn);
                srvCmd.ExecuteNonQuery();
                srvConn.Close();
            }
            catch (Exception ex)
            {
                srvConn.Close();
                throw new Exception("Could not delete transaction", ex);
            }
        }

        /// <summary>
        /// Move the quote transactions from one product to another
        /// </summary>
        public static bool ChangeQuoteTransID(int pQuoteID, int pOldProductID, int pNewProductID)
        {
            SqlConnection srvConn = Utils.newConnection();

            try
            {
                // Moves every transaction of the quote from the old product to the new one and
                // overwrites its Comments with the new product's description. Returns true in all
                // cases that do not throw.
                string NewComment = BelraBex.SdhProducts.GetProductDescription(pNewProductID);
                string sql = "UPDATE SdQuoteTransactions SET ProductID=" + pNewProductID.ToString() 
                    + ",Comments=" + Utils.SQLString(NewComment, false) + " WHERE QuoteID=" + pQuoteID.ToString() + " AND ProductID=" + pOldProductID.ToString();
                srvConn.Open();
                SqlCommand srvCmd = new SqlCommand(sql, srvConn);
                srvCmd.ExecuteNonQuery();
                srvConn.Close();
            }
            catch (Exception ex)
            {
                srvConn.Close();
                throw new Exception("Could not delete transaction", ex);
            }
            return true;
        
        }


        public static bool DeRegisterQuote(int pQuoteID, int pActiveUserID, bool pIsWaitlist, bool pRegister)
        {
            bool Saved = false;
            SqlConnection srvConn = Utils.newConnection();
            try
            {
                // pRegister is written straight into IsActive: true reactivates the quote and
                // false deactivates it. The row count is not checked, so an unknown quote id still
                // returns true and is still logged.
                string sql = "UPDATE SdQuotes SET IsActive =" + Utils.SQLBoolean(pRegister) + " WHERE QuoteID=" + pQuoteID.ToString();
                SqlCommand srvCmd = new SqlCommand(sql, srvConn);
                srvConn.Open();
                srvCmd.ExecuteReader().Close();
                srvCmd.Connection.Close();
                Saved = true;
                // Example of the log text: pRegister false, pIsWaitlist true and id 12 give 'User
                // Deactivated waitlist # 12'. pIsWaitlist affects only this text.
                string Activity = "User ";
                Activity += pRegister ? "Reactivated " : "Deactivated ";
                Activity += (pIsWaitlist) ? "waitlist" : "quote";
                Activity += " # " + pQuoteID.ToString();
                // The log entry is written after the update's connection is closed. An exception
                // from AddActivity is also rewrapped by the catch below.
                SdlActivityLog.AddActivity(Activity, Enums.ActivityCategory.Reservation, pQuoteID, pActiveUserID);
            }
            catch (Exception ex)
            {
                srvConn.Close();
                throw new Exception("Could not Deregister quote", ex);
            }
            return Saved;
        }


        public static bool UpdateConvertedQuoteToReservation(int pQuoteID, int pResID, int pUserID)
        {
            bool Saved = false;
            SqlConnection srvConn = Utils.newConnection();
            DateTime ConvertedDate = DateTime.Now;

            try
            {
                // Marks the quote as converted and records the reservation id in FolioNumber,
                // along with who converted it and when. IsActive is also set to true, which
                // LoadQuotesList's converted filter requires.
                string sql = "UPDATE SdQuotes SET IsActive= "+ Utils.SQLBoolean(true) +", IsConverted= "+ Utils.SQLBoolean(true) + ", FolioNumber= " + pResID.ToString()
                              + ", ConvertedByID= " + pUserID.ToString() + ", ConvertedDate=@ConvertedDate WHERE QuoteID= " + pQuoteID.ToString();

                SqlCommand _cmd = new SqlCommand(sql, srvConn);
                _cmd.Parameters.Add("@ConvertedDate", SqlDbType.DateTime).Value = ConvertedDate;
                srvConn.Open();
                // The reader is closed immediately because the statement returns no rows. Saved is
                // true whenever no exception occurs, however many rows matched.
                _cmd.ExecuteReader().Close();
                _cmd.Connection.Close();
                Saved = true;
            }
            catch (Exception ex)
            {
                srvConn.Close();
                throw new Exception("Could not delete transaction", ex);
            }
            return Saved;
        }

        /// <summary>
        /// Delete a quote
        /// </summary>
        public static bool Deleted(int pQuoteID)
        {
            // Calls Delete and always returns true. Any failure inside Delete still throws.
            SdhQuote.Delete(pQuoteID);
            return true;
        }




        public static bool checkIsConverted(int pQuoteID)
        {
            bool IsConverted = false;
            SqlDataReader dr;
            SqlConnection srvConn = Utils.newConnection();

            try
            {
                string sql = "SELECT IsConverted FROM SdQuotes WHERE QuoteID=" + pQuoteID.ToString();
                srvConn.Open();
                SqlCommand srvCmd = new SqlCommand(sql, srvConn);
                dr = srvCmd.ExecuteReader();
                // When the quote row does not exist, this returns false, the same as for a quote
                // that is not converted.
                if (dr.Read())
                {
                    IsConverted = Utils.SQLGetBoolean(dr, 0);
                }
                srvConn.Close();
            }
            catch (Exception ex)
            {
                srvConn.Close();
                throw new Exception("Could not delete transaction", ex);
            }
            return IsConverted;
        }


        /// <summary>
        /// Delete a quote
        /// </summary>
        public static void Delete(int pQuoteID)
        {
            bool CustomRatesFound = false;
            int CustomRateID = -1;
            int ConfRateID = -1;
            string sql;
            SqlConnection srvConn = Utils.newConnection();

            // An id of zero or below returns before the connection is opened.
            if (pQuoteID <= 0)
            {
                return;
            }
            try
            {
                // Child rows are deleted first (notes, transactions and product rows), then the
                // quote itself. All statements share one open connection but no transaction, so an
                // error partway through leaves the earlier deletes in place.
                srvConn.Open();

                //DELETE NOTES 
                sql = "DELETE FROM SdNotes WHERE QuoteID=" + pQuoteID.ToString();
                new SqlCommand(sql, srvConn).ExecuteNonQuery();

                //DELETE TRANSACTIONS
                sql = "DELETE FROM SdQuoteTransactions WHERE QuoteID=" + pQuoteID.ToString();
                new SqlCommand(sql, srvConn).ExecuteNonQuery();

                //DELETE PRODUCTS
                sql = "DELETE FROM SdQuoteProducts WHERE QuoteID=" + pQuoteID.ToString();
                new SqlCommand(sql, srvConn).ExecuteNonQuery();

                //GET CUSTOM RATES BEFORE DELETING THE QUOTE
                sql = "SELECT CustomRateID, ConfCustomRateID FROM SdQuotes WHERE QuoteID=" + pQuoteID.ToString();
                SqlCommand _cmd = new SqlCommand(sql, srvConn);
                SqlDataReader dr = _cmd.ExecuteReader();
                // CustomRatesFound stays false when the quote row is already gone, and in that
                // case no custom rate is deleted.
                if (dr.Read())
                {
                    CustomRateID = Utils.SQLGetId(dr, 0);
                    ConfRateID = Utils.SQLGetId(dr, 1);
                    CustomRatesFound = true;
                }
                dr.Close();

                //DELETE THE QUOTE
                sql = "DELETE FROM SdQuotes WHERE QuoteID=" + pQuoteID.ToString();
                new SqlCommand(sql, srvConn).ExecuteNonQuery();

                //DELETE CUSTOM RATES
                if (CustomRatesFound)
                {
                    // When both custom rate ids are set, both are removed in one statement.
                    // Example: CustomRateID 7 and ConfCustomRateID 9 give 'WHERE CustomRateID = 7
                    // OR CustomRateID = 9'. When only 9 is set, the else branch runs; when neither
                    // is set, nothing is deleted. Here the rates are deleted by SQL, not through
                    // SdhCustomRate as in the property setters.
                    if (CustomRateID > 0)
                    {
                        sql = "DELETE FROM SdCustomRates WHERE CustomRateID = " + CustomRateID.ToString();
                        if(ConfRateID > 0)
                        {
                            sql += " OR CustomRateID = " + ConfRateID.ToString();
                        }
                        new SqlCommand(sql, srvConn).ExecuteNonQuery();
                    }
                    else if (ConfRateID > 0)
                    {
                        sql = "DELETE FROM SdCustomRates WHERE CustomRateID = " + ConfRateID.ToString();
                        new SqlCommand(sql, srvConn).ExecuteNonQuery();
                    }
                }
                dr.Close();
                srvConn.Close();
            }
            catch (Exception ex)
            {
                srvConn.Close();
                throw new Exception("Could not delete quote", ex);
            }
        }

        public static string GetGuestDisplayName(int pQuoteID)
        {
            string GuestName = "";
            SqlDataReader dr;
            SqlConnection srvConn = Utils.newConnection();

            try
            {
                // Finds the quote's guest contact through a subquery on SdQuotes and builds "first
                // last", using an empty first name when it is NULL.
                SqlCommand _cmd = new SqlCommand("SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = (SELECT ContactID FROM SdQuotes WHERE QuoteID = " + pQuoteID.ToString() + ")", srvConn);
                srvConn.Open();

                dr = _cmd.ExecuteReader();
                if (dr.Read())
                {
                    // The name is trimmed, so a missing first name leaves no leading space. A
                    // missing quote or contact, or a NULL result, gives an empty string.
                    GuestName = dr.IsDBNull(0) ? "" : dr.GetString(0).Trim();
                }
                dr.Close();
                _cmd.Connection.Close();
            }
            catch (Exception ex)
            {
                srvConn.Close();
                throw new Exception("Could not load the guest details", ex);
            }
            return GuestName;
        }

        internal static bool GetQuoteReservationDates(int pQuoteID, int pProductID, out DateTime pDateArrive, out DateTime pDateDepart)
        {
            bool DatesFound = false;
            string sql = string.Empty;
            // Both out values start as the current time, so they hold a value on every return
            // path, including the early returns of false.
            pDateArrive = DateTime.Now;
            pDateDepart = DateTime.Now;

            if (pQuoteID <= 0)
            {
                return false;
            }
            // Only accommodation products have stay dates here. Any other product returns false
            // without running a query.
            if (!BelraBex.SdhProducts.IsAccommodation(pProductID))
            {
                return false;
            }
            try
            {
                sql = "SELECT ArrivalDate, DepartureDate FROM SdQuoteProducts WHERE ProductID=" + Utils.SQLSetIdStr(pProductID)
                        + " AND QuoteID=" + Utils.SQLSetIdStr(pQuoteID);
                // The using blocks close the reader, command and connection on every path,
                // including when the catch rewraps an error.
                using (SqlConnection cnn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sql, cnn))
                    {
                        cnn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            // If the product appears on the quote more than once, only the first
                            // row read is used. NULL dates fall back to the current time but still
                            // count as found.
                            if (dr.HasRows && dr.Read())
                            {
                                pDateArrive = dr.IsDBNull(0) ? DateTime.Now : dr.GetDateTime(0);
                                pDateDepart = dr.IsDBNull(1) ? DateTime.Now : dr.GetDateTime(1);
                                DatesFound = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get the quote product dates", ex);
            }
            return DatesFound;
        }

        public static List<SdhQuoteAccommRoom> GetQuoteAccommodationRooms(bool p24HourRooms)
        {
            List<SdhQuoteAccommRoom> roomsList = new List<SdhQuoteAccommRoom>();

            foreach (SdhProductType type in SdlCache.ProductTypes)
            {
                // These two checks keep only the types whose Is24Hours equals p24HourRooms, so one
                // call returns either the 24-hour rooms or the others, never both.
                if (p24HourRooms && !type.Is24Hours)
                {
                    continue;
                }
                if (!p24HourRooms && type.Is24Hours)
                {
                    continue;
                }
                // Inactive types and non-accommodation types are skipped along with all their
                // products.
                if (type.IsActive && type.IsAccommodation)
                {
                    // Every cached product is scanned for each matching type. The result is
                    // ordered by type, then by product, in the order the cache lists them.
                    foreach (SdhProduct prod in SdlCache.Products)
                    {
                        if (prod.IsActive && prod.ProductTypeID == type.ProductTypeID)
                        {
                            roomsList.Add(new SdhQuoteAccommRoom
                            {
                                ProductID = prod.ProductID
                             ,ProductTypeID = prod.ProductTypeID
                             ,ProductName = prod.Name
                             ,ProductDescription = prod.Description
                             ,ProductTypeName = type.Name
                             ,ProductTypeDescription = type.Description
                            });
                        }
                    }
                }
            }
            return roomsList;
        }

        /// <summary>
        /// Convert a quote to reservations.
        /// </summary>
        /// <param name="pQuote">Quote to convert.</param>
        /// <param name="pActiveUserID">ID of user doing the changes.</param>
        /// <param name="pActiveTerminalID">Active terminal that converted the quote to a reservation.</param>
        /// <returns>
        /// Reservation ID of the last reservation.
        /// </returns>
        public static int ConvertToReservation(SdhQuote pQuote, int pActiveUserID, string pActiveTerminalID)
        {
            // One SdhReservation instance is reused for every reservation this method saves.
            // Before each save, ReservationID is set back to -1 so that Save creates a new row.
            // ResList therefore keeps a copy of each saved reservation, with its own values.
            SdhReservation res = new SdhReservation();
            List<SdhReservation> ResList = new List<SdhReservation>();
            SdhTransaction comm;
            // Used after each accommodation save to work out that reservation's rate total.
            SdhTransactionGenerate tranGen = new SdhTransactionGenerate(pActiveTerminalID);
            bool SavedOK = false;
            bool ConfFound = false;
            // Sum of all guests on conference products, used as the head count of the conference
            // reservation. Example: two conference rooms, one with 10 adults plus 2 Child1 and one
            // with 5 adults, give 17.
            int UnitsUsed = 0;
            // Stays -1 unless the conference header saves. After that it links every later
            // reservation and transaction to that conference.
            int ConfResID = -1;

            if (pQuote.AccProducts != null)
            {
                for (int i = 0; i < pQuote.AccProducts.Count; i++)
                {
                    // AccProducts mixes conference rooms and accommodation. This loop looks only
                    // at the conference products.
                    if (BelraBex.SdlCache.IsConference(pQuote.AccProducts[i].ProductID))
                    {
                        ConfFound = true;
                        UnitsUsed += pQuote.AccProducts[i].Adults;
                        UnitsUsed += pQuote.AccProducts[i].Child1;
                        UnitsUsed += pQuote.AccProducts[i].Child2;
                        UnitsUsed += pQuote.AccProducts[i].Child3;
                    }
                }
            }

            // A group contact is only made when the quote has no guest contact, has an account,
            // and has more than one accommodation product. A null product list counts as none.
            if (pQuote.ContactID <= 0 && pQuote.OtherAccID > 0 && pQuote.AccProducts != null && pQuote.AccProducts.Count > 1)
            {
                if (!BelraBex.SdlCache.ActiveVenue.SingleGroupContact)
                {
                    SdlContact cnt = new SdlContact();
                    cnt.Lastname = pQuote.GroupName;
                    cnt.Save(pActiveUserID);
                    res.ContactID = cnt.ContactID;
                    res.Contacts.Add(cnt);
                }
                else
                {
                    // When the venue uses a single group contact, the fixed contact id 1 is used
                    // instead of creating a new contact.
                    res.ContactID = 1;
                    res.Contacts.Add(new SdlContact(1));
                }
            }
            else
            {
                // In every other case the quote's own contact is used as it is, even when
                // ContactID is zero or below, for example with no account or with only one
                // product.
                res.ContactID = pQuote.ContactID;
                res.Contacts.Add(new SdlContact(pQuote.ContactID));
            }

            res.BookedByContactID = pQuote.BookedByContactID;
            // The booked-by contact is also the paying contact, and the quote's account is used
            // both as the other account and as the agent. AgentID later decides whether
            // transactions go to an account or to a contact.
            res.PaymentContactID = pQuote.BookedByContactID;
            res.AgentAsked = true;
            res.OtherAccID = pQuote.OtherAccID;
            res.AgentID = pQuote.OtherAccID;
            res.UserID = pQuote.UserID;
            res.Remarks = pQuote.Remarks;
            res.DateArrival = pQuote.DateArrival;
            res.DateDeparture = pQuote.DateDeparture;
            // The contact pair is copied because the conference branch may swap them. They are
            // restored after that branch, so the accommodation reservations use the original
            // contacts.
            int TempBookedByID = res.BookedByContactID;
            int TempContactID = res.ContactID;

            if (ConfFound)
            {
                // For the conference, the contact and the booked-by contact become the same
                // person. A missing booked-by contact takes the guest contact; otherwise the guest
                // contact becomes the booked-by contact. Example: ContactID 5 with BookedBy 0
                // gives 5 for both, and ContactID 5 with BookedBy 8 gives 8 for both.
                if (res.BookedByContactID <= 0)
                {
                    res.BookedByContactID = res.ContactID;
                }
                else
                {
                    res.ContactID = res.BookedByContactID;
                }
                res.GroupName = pQuote.GroupName;
                res.RateNameID = pQuote.ConfRateNameID;
                res.IsConference = true;
                res.IsConfRoom = false;
                // The first save is the conference header. It has no product and carries the total
                // head count, the conference rate and type, and start and end times taken as HH:mm
                // from the quote's conference date-times.
                res.ProductID = -1;
                res.Adults = (short)UnitsUsed;
                res.StartTime = pQuote.ConfArrivalDateTime.ToString("HH:mm");
                res.EndTime = pQuote.ConfDepartureDateTime.ToString("HH:mm");
                res.ConfResID = ConfResID;
                res.ConferenceTypeID = pQuote.ConfTypeID;
                res.ReservationID = -1;
                if (res.Save(pActiveUserID))
                {
                    // ConfResID is read back from res after the header save. It is then put on
                    // every conference room reservation and, later, on every accommodation
                    // reservation.
                    ConfResID = res.ConfResID;
                    if (pQuote.AccProducts != null)
                    {
                        foreach (SdhQuote.SdhQuoteProduct Res in pQuote.AccProducts)
                        {
                            // Each conference product becomes its own conference-room reservation
                            // under the header, with that product's dates, times and rate. Only
                            // these reservations are added to ResList, not the header.
                            if (BelraBex.SdlCache.IsConference(Res.ProductID))
                            {
                                res.IsConference = false;
                                res.IsConfRoom = true;
                                res.ProductID = Res.ProductID;
                                res.Adults = (short)(Res.Adults + Res.Child1 + Res.Child2 + Res.Child3);
                                res.DateArrival = Res.ArrivalDate;
                                res.DateDeparture = Res.DepartureDate;
                                res.StartTime = Res.ArrivalDate.ToString("HH:mm");
                                res.EndTime = Res.DepartureDate.ToString("HH:mm");
                                res.RateNameID = Res.RateNameID;
                                res.ConfResID = ConfResID;
                                res.ReservationID = -1;
                                if (res.Save(pActiveUserID))
                                {
                                    ResList.Add(res.Clone());
                                }
                            }
                        }
                    }
                    // SavedOK becomes true as soon as the header is saved, even if every room save
                    // then fails.
                    SavedOK = true;
                }
                res.BookedByContactID = TempBookedByID;
                res.ContactID = TempContactID;
            }

            // ContactID is copied after the restore, so transactions without an agent go to the
            // quote's original contact.
            int ContactID = res.ContactID;
            res.GroupName = "";
            // Accommodation uses the quote's reservation rate name and starts with no group name,
            // so the conference's values do not carry over.
            res.RateNameID = pQuote.RateNameID;
            bool FirstAccommodation = true;
            if (pQuote.AccProducts != null)
            {
                foreach (SdhQuote.SdhQuoteProduct Res in pQuote.AccProducts)
                {
                    if (BelraBex.SdlCache.IsAccommodation(Res.ProductID))
                    {
                        // With 24-hour accommodation, when the quote's accommodation arrival and
                        // departure fall on the same day, each reservation departs one day after
                        // the product's departure. Example: product arrival day 1 and departure
                        // day 1 give a stay from day 1 to day 2. The test uses the quote-level
                        // dates, not each product's dates. In all other cases the product's dates
                        // are used as they are.
                        if (pQuote.AccomIs24Hours)
                        {
                            if (pQuote.AccomArrivalDateTime.Date == pQuote.AccomDepartureDateTime.Date)
                            {
                                res.DateArrival = Res.ArrivalDate;
                                res.DateDeparture = Res.DepartureDate.AddDays(1);
                            }
                            else
                            {
                                res.DateArrival = Res.ArrivalDate;
                                res.DateDeparture = Res.DepartureDate;
                            }
                        }
                        else
                        {
                            res.DateArrival = Res.ArrivalDate;
                            res.DateDeparture = Res.DepartureDate;
                        }

                        res.IsConference = false;
                        res.IsConfRoom = false;
                        // Only the first accommodation reservation keeps the contact chosen
                        // earlier. Each later one drops the contact list and gets either a newly
                        // saved contact named after the group or the fixed contact id 1.
                        if (!FirstAccommodation)
                        {
                            res.Contacts = null;
                            if (!BelraBex.SdlCache.ActiveVenue.SingleGroupContact)
                            {
                                SdlContact cnt = new SdlContact(-1);
                                cnt.Lastname = pQuote.GroupName;
                                cnt.Save(pActiveUserID);
                                res.ContactID = cnt.ContactID;
                            }
                            else
                            {
                                res.ContactID = 1;
                            }
                        }
                        res.ProductID = Res.ProductID;
                        res.Adults = Res.Adults;
                        res.Child1 = Res.Child1;
                        res.Child2 = Res.Child2;
                        res.Child3 = Res.Child3;
                        // Rebuilding the DateTime from its parts and formatting it as HH:mm gives
                        // the same text as formatting DateArrival directly. Only hours and minutes
                        // reach StartTime and EndTime.
                        res.StartTime = new DateTime(res.DateArrival.Date.Year, res.DateArrival.Date.Month, res.DateArrival.Date.Day, res.DateArrival.Hour, res.DateArrival.Minute, res.DateArrival.Second).ToString("HH:mm");
                        res.EndTime = new DateTime(res.DateDeparture.Date.Year, res.DateDeparture.Date.Month, res.DateDeparture.Date.Day, res.DateDeparture.Hour, res.DateDeparture.Minute, res.DateDeparture.Second).ToString("HH:mm");
                        res.ConfResID = ConfResID;
                        res.ReservationID = -1;
                        // Accommodation reservations take the quote's accommodation remarks,
                        // replacing the general remarks used for the conference.
                        res.Remarks = pQuote.AccomRemarks;
                        // The reservation is given the product's rate list object itself, not a
                        // copy of it.
                        res.ReservationRates = Res.ReservationRates;
                        if (res.Save(pActiveUserID))
                        {
                            ResList.Add(res.Clone());
                            // After the save, the rate total is worked out from the reservation
                            // and written back using its id.
                            SdhReservation.ChangeRateTotal(res.ReservationID, tranGen.GetReservationRateAmount(res));

                            if (FirstAccommodation)
                            {
                                // When AccProducts holds more than one product (conference rooms
                                // count too), the first saved accommodation reservation becomes
                                // the group folio. It takes the trimmed group name, or the guest
                                // contact's last name when the group name is blank, points
                                // GroupReservationFolio at its own id and is saved again. Because
                                // res is reused, later reservations keep this group name and
                                // folio.
                                if (pQuote.AccProducts.Count > 1)
                                {
                                    res.GroupName = ((pQuote.GroupName.Trim() != "") ? pQuote.GroupName.Trim() : (new SdlContact(pQuote.ContactID)).Lastname);
                                    res.GroupReservationFolio = res.ReservationID;
                                    res.Save(pActiveUserID);
                                }
                            }
                            SavedOK = true;
                        }
                        // This is cleared even when the save failed. So a first product that fails
                        // to save never becomes the folio, and the next product gets its own
                        // contact.
                        FirstAccommodation = false;
                    }
                }
            }

            // Transactions, notes and the converted mark are handled only when at least one
            // reservation or the conference header was saved.
            if (SavedOK)
            {
                int ResID = -1;
                List<SdhTransaction> trans = SdhTransaction.GetQuoteTransactions(pQuote.QuoteID);
                if (trans != null)
                {
                    for (int i = 0; i < trans.Count; i++)
                    {
                        // Old commission transactions are deleted from the database and from the
                        // list before a new one is worked out. The i-- keeps the loop on the
                        // element that moved into the removed slot. Example: removing index 2 of 5
                        // moves the old index 3 to 2, which is checked next.
                        if (trans[i].ExpenseTypeID == (int)Enums.ExpenseTypeConsts.Commissions)
                        {
                            DeleteTransaction(trans[i].TransactionID);
                            trans.Remove(trans[i]);
                            i--;
                        }
                    }
                }
                // A commission is worked out only for a saved quote that has an account and a rate
                // name, and only when the venue automates commission.
                if ((pQuote.QuoteID > 0) && (pQuote.OtherAccID > 0) && (pQuote.RateNameID > 0)
                     && (BelraBex.SdlCache.ActiveVenue.CommAutomate))
                {
                    comm = new SdhTransaction(Enums.TransactionTypes.Income);
                    comm.Initialise(Enums.TransactionTypes.Expense);
                    // This reservation object is filled only to pass the quote id, account,
                    // departure and rate into SetCommissionValues. The conference rate name is
                    // preferred when one is set.
                    SdhReservation resAgent = new SdhReservation();
                    resAgent.ReservationID = pQuote.QuoteID;
                    resAgent.OtherAccID = pQuote.OtherAccID;
                    resAgent.DateDeparture = pQuote.DateDeparture;
                    if (pQuote.ConfRateNameID > 0)
                    {
                        resAgent.RateNameID = pQuote.ConfRateNameID;
                    }
                    else
                    {
                        resAgent.RateNameID = pQuote.RateNameID;
                    }
                    comm.AccountID = resAgent.OtherAccID;
                    // SetCommissionValues fills comm through ref and receives the remaining
                    // transactions. Its return value becomes the commission's terminal id.
                    comm.TerminalID = SdhCommission.SetCommissionValues(ref comm, resAgent, trans);
                    comm.ExpenseTypeID = 2;
                    comm.DateEffective = pQuote.DateDeparture;
                    // A zero amount creates nothing. A non-zero commission is inserted against the
                    // quote and added to trans, so it is moved to the reservations along with the
                    // rest.
                    if (comm.Amount != decimal.Zero)
                    {
                        if (comm.InsertQuote(DateTime.Now, pQuote.OtherAccID, pQuote.QuoteID, pActiveUserID))
                        {
                            trans.Add(comm);
                        }
                    }
                }
                if (trans != null)
                {
                    foreach (SdhTransaction t in trans)
                    {
                        // Levy transactions are skipped and not copied. Every other transaction is
                        // saved as a new row, because TransactionID is set to -1.
                        if (t.LevyID <= 0)
                        {
                            // ResID is reset for each transaction, so the reservation lookup below
                            // runs every time.
                            ResID = -1;
                            t.TransactionID = -1;
                            t.ConfResID = ConfResID;
                            // A transaction goes to the agent's account when there is one, and
                            // otherwise to the copied guest contact.
                            if (res.AgentID > 0)
                            {
                                t.AccountID = res.AgentID;
                            }
                            else
                            {
                                t.ContactID = ContactID;
                            }
                            // The transaction's own ReservationID uses the conference header
                            // first, then the group folio, then the last reservation saved.
                            if (ConfResID > 0)
                            {
                                t.ReservationID = ConfResID;
                            }
                            else if (res.GroupReservationFolio > 0)
                            {
                                t.ReservationID = res.GroupReservationFolio;
                            }
                            else
                            {
                                t.ReservationID = res.ReservationID;
                            }
                            if (ResID <= 0)
                            {
                                // A reservation whose product matches the transaction's product is
                                // used first.
                                foreach (SdhReservation RS in ResList)
                                {
                                    // Matching is by product id only, so when two reservations
                                    // share a product, the first one in ResList is used.
                                    if (RS.ProductID == t.ProductID)
                                    {
                                        ResID = RS.ReservationID;
                                        break;
                                    }
                                }
                                if (ResID <= 0)
                                {
                                    // When no product matches, a package rate goes to the
                                    // conference header if one exists and res.ChargeConference is
                                    // set, and otherwise to the last reservation. Any other
                                    // transaction keeps ResID -1 when it is passed to SaveResTran.
                                    if ((t.PackageID > 0) && BelraBex.SdlCache.GetRateIsPackage(t.PackageID))
                                    {
                                        if ((res.ConfResID > 0) && res.ChargeConference)
                                        {
                                            ResID = res.ConfResID;
                                        }
                                        else
                                        {
                                            ResID = res.ReservationID;
                                        }
                                    }
                                }
                            }

                            t.TerminalID = pActiveTerminalID;
                            t.SaveResTran(ResID, pActiveUserID);
                        }
                    }
                }
                // Notes go to the conference header when there was a conference, and otherwise to
                // the last reservation saved.
                if (ConfFound)
                {
                    SdlNote.TransferNoteFromQuoteToReservation(pQuote.QuoteID, res.ConfResID);
                }
                else
                {
                    SdlNote.TransferNoteFromQuoteToReservation(pQuote.QuoteID, res.ReservationID); 
                }
                // The quote's FolioNumber is set to the last reservation's id, not to the
                // conference header or the group folio.
                SdhQuote.UpdateConvertedQuoteToReservation(pQuote.QuoteID, res.ReservationID, pActiveUserID);
                if (pQuote.IsWaitlist)
                {
                    SdlActivityLog.AddActivity("User Converted waitlist  # " + pQuote.QuoteID.ToString() + " to reservation # " + res.ReservationID.ToString(), Enums.ActivityCategory.Reservation, res.ReservationID, pActiveUserID);
                }
                else
                {
                    SdlActivityLog.AddActivity("User Converted quote # " + pQuote.QuoteID.ToString() + " to reservation # " + res.ReservationID.ToString(), Enums.ActivityCategory.Reservation, res.ReservationID, pActiveUserID);
                }
            }
            // Returns the id that res holds after the last save attempt, which is the last
            // reservation processed.
            return res.ReservationID;
        }
    }
}
