/*
 * Holds one user's account, calendar-display preferences, commission settings and recent-folio
 * lists, and moves them to and from the SdUsers table. The int constructor calls Load, which reads
 * one row by column position and then fetches the dashboard layout through Dashboard. Save builds
 * an INSERT when UserID is 0 or less and an UPDATE otherwise, then saves the dashboard and puts
 * this instance into SdlCache.Users. Static helpers work on a few columns without a full instance:
 * calendar preferences, the two recent-folio lists and the float amount. Some sentinels (-1 for
 * FloatAmount and RoomsVisibleSimultaneously, the SQL minimum date for LastLogin) carry meaning
 * between Load, Save and the callers.
 */
using System;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace BelraBex
{
	/// <summary>
	/// Summary for SdlUser.
	/// </summary>
	[DataContract]
	public class SdlUser
	{
		#region Fields

		/// <summary>
		/// Read from the ThemeSelection column, with NULL loading as 0, and written back as a plain
		/// integer by both INSERT and UPDATE.
		/// </summary>
		private int mThemeSelection;
		/// <summary>
		/// A value of 0 or less marks a user that is not yet in the table; Save uses that to pick
		/// INSERT and then fills it from the SdUsers sequence.
		/// </summary>
		private int mUserID;
		/// <summary>
		/// Starts at DateTime.MinValue from the field default; the LastLogin getter lifts anything
		/// below the SQL Server minimum date up to that minimum before it is used or saved.
		/// </summary>
		private DateTime mLastLogin;
		private bool mTCsAccepted;
		/// <summary>
		/// Stored in the AuthApps column as the enum's integer value and cast back to the enum on
		/// Load.
		/// </summary>
		private Enums.ShAppTypes mAuthApps;
		/// <summary>
		/// Raw bytes of the FingerPrintImage columns; null until loaded or set, and Save swaps a
		/// null for a one-byte array before writing.
		/// </summary>
		private byte[] mFingerprint1;
		private byte[] mFingerprint2;
		private byte[] mFingerprint3;
		private bool mFloatControl;
		private bool mCommCalculateExclTaxes;
		/// <summary>
		/// The four commission figures are written with invariant culture, so the SQL text gets a
		/// dot as the decimal separator on any machine; NULL in the table loads as 0.
		/// </summary>
		private double mCommDeductCCPerc;
		private double mCommPercOnPosSales;
		private double mCommPercOnAccomSales;
		private double mCommPercOnConfSales;
		private bool mCommInclResExtras;
		private bool mCommInclConfExtras;
		/// <summary>
		/// Login name; the setter trims it, and Save refuses to write when it is empty after
		/// trimming.
		/// </summary>
		private string mUserName			= "";
		/// <summary>
		/// Reservation IDs kept as strings, newest first when added through AddRecentFolio;
		/// persisted as one comma-joined value in the RecentFolios column.
		/// </summary>
		private System.Collections.Generic.List<string> mRecentFolios = new System.Collections.Generic.List<string>();
		private System.Collections.Generic.List<string> mRecentCMSFolios = new System.Collections.Generic.List<string>();
		/// <summary>
		/// Holds the password as text: Load gets it through DecryptByPassPhrase keyed on the
		/// username, and Save passes it through EncryptByPassPhrase with the same key, so changing
		/// LoginName and saving re-encrypts under the new name.
		/// </summary>
		private string mUserPassword		= "";
		/// <summary>
		/// When false, Save returns false without touching the database, and a later Load sets
		/// IsSuperUser to true whatever the column holds.
		/// </summary>
		private bool mDoSave				= true;
		private string mRibbonSettings		= "";
		private string mRibbonSettingsCMS	= "";
		private string mRibbonSettingsCSS	= "";
		/// <summary>
		/// Written to PrefTreeView only by the UPDATE branch of Save; the INSERT column list does
		/// not include it.
		/// </summary>
		private string mTreeLayout			= "";
		private bool mMaySwitchVenues		= true;
		private bool mDraw3D				= true;
		private bool mShowGroupNames		= true;
		/// <summary>
		/// Read with GetByte, so the PrefCellSize column has to be a one-byte type for Load and
		/// GetCalendarProperties to work.
		/// </summary>
		private byte mCellSize				= 18;
		private int mRoomDescSize			= 160;
		/// <summary>
		/// A NULL PrefTheme loads as Modern, matching this default.
		/// </summary>
		private CalendarClass.CalendarThemes mCalendarTheme = CalendarClass.CalendarThemes.Modern;
		private string mFirstname			= "";
		private string mLastname			= "";
		private bool mIsActive				= true;
		/// <summary>
		/// Load writes this field directly and skips the setter's floor of 60, which is why the
		/// getter applies the floor a second time.
		/// </summary>
		private int mRefreshSpeed			= 60;
		/// <summary>
		/// -1 means no float amount: Save writes NULL for it and Load turns a NULL column back into
		/// -1.
		/// </summary>
		private decimal mFloatAmount		= -1;
		/// <summary>
		/// Filled by Dashboard.LoadUsersDashboardSetup after the user row is read and saved
		/// separately by Dashboard.SaveUsersDashboardSetup.
		/// </summary>
		private System.Collections.Generic.List<Structs.DashboardItem> mDashboardItems = new System.Collections.Generic.List<Structs.DashboardItem>();
		/// <summary>
		/// Load overwrites this default with whatever SQLGetId returns for the WebHomePageID
		/// column.
		/// </summary>
		private int mWebHomePageID			= 1;
		/// <summary>
		/// -1 is also what Load returns for a NULL PrefRoomsVisibleSimultaneously column.
		/// </summary>
		private	int mRoomsVisibleSimultaneously = -1;
		#endregion

		#region SdlUser
		/// <summary>
		/// SdlUser
		/// </summary>
		public SdlUser()
		{
			// Gives a blank, unsaved user with UserID 0, so a later Save takes the INSERT path.
			Initialise();
		}
		/// <summary>
		/// Loads the user when the ID is positive; no local try/catch, so a database failure in
		/// Load reaches the caller as the wrapped exception Load throws.
		/// </summary>
		public SdlUser(int userID)
		{
			mRefreshSpeed = 60;	//In case the User doesn't have an entry in the database

			// Load does not call Initialise, so any field it does not read, and every field when
			// no row matches, keeps its field-initialiser value.
			if (userID > 0)
			{
				Load(userID);
			}
			else
			{
				// Zero or negative IDs give the same blank state as the parameterless constructor.
				Initialise();
			}
		}
		#endregion

		#region Public Properties
		public int WebHomePageID
		{
			set
			{
				mWebHomePageID = value;
			}
			get
			{
				return mWebHomePageID;
			}
		}

		/// <summary>
		/// Kept only in memory: neither Load nor Save reads or writes it, so it resets to false on
		/// every new instance.
		/// </summary>
		public bool RateNotified 
		{
			get { return mRateNotified; }
			set { mRateNotified = value; }
		}

		/// <summary>
		/// Loaded through SQLGetBoolean from the FloatControl column and written back by both
		/// INSERT and UPDATE.
		/// </summary>
		public bool FloatControl
		{
			get { return mFloatControl; }
			set { mFloatControl = value; }
		}

		/// <summary>
		/// UpdateFloatAmount changes this column and the cached user's value without a full Save;
		/// setting -1 here makes the next Save write NULL.
		/// </summary>
		public decimal FloatAmount
		{
			set
			{
				mFloatAmount = value;
			}
			get
			{
				return mFloatAmount;
			}
		}

		/// <summary>
		/// The list is saved only after the SdUsers row itself has been written successfully;
		/// replacing it here does not touch the database until Save.
		/// </summary>
		public System.Collections.Generic.List<Structs.DashboardItem> DashboardItems
		{
			set
			{
				mDashboardItems = value;
			}
			get
			{
				return mDashboardItems;
			}
		}

		/// <summary>
		/// A NULL column here is not guarded in Load, unlike the percentage columns that follow it.
		/// </summary>
		public bool CommCalculateExclTaxes
		{
			set
			{
				mCommCalculateExclTaxes = value;
			}
			get
			{
				return mCommCalculateExclTaxes;
			}
		}

		/// <summary>
		/// Loads as 0.0 when the column is NULL.
		/// </summary>
		public double CommDeductCCPerc
		{
			set
			{
				mCommDeductCCPerc = value;
			}
			get
			{
				return mCommDeductCCPerc;
			}
		}
        
		public double CommPercOnPosSales
		{
			set
			{
				mCommPercOnPosSales = value;
			}
			get
			{
				return mCommPercOnPosSales;
			}
		}

		public double CommPercOnAccomSales
		{
			set
			{
				mCommPercOnAccomSales = value;
			}
			get
			{
				return mCommPercOnAccomSales;
			}
		}

		public double CommPercOnConfSales
		{
			set
			{
				mCommPercOnConfSales = value;
			}
			get
			{
				return mCommPercOnConfSales;
			}
		}

		/// <summary>
		/// Loads as false when the column is NULL.
		/// </summary>
		public bool CommInclResExtras
		{
			set
			{
				mCommInclResExtras = value;
			}
			get
			{
				return mCommInclResExtras;
			}
		}

		public bool CommInclConfExtras
		{
			set
			{
				mCommInclConfExtras = value;
			}
			get
			{
				return mCommInclConfExtras;
			}
		}
        /// <summary>
        /// Save replaces a null with new byte[1] through this property, so after any Save attempt
        /// that passes the DoSave check the property is no longer null.
        /// </summary>
        public byte[] Fingerprint1
		{
			set
			{
				mFingerprint1 = value;
			}
			get
			{
				return mFingerprint1;
			}
		}
        
		public byte[] Fingerprint2
		{
			set
			{
				mFingerprint2 = value;
			}
			get
			{
				return mFingerprint2;
			}
		}
        
		public byte[] Fingerprint3
		{
			set
			{
				mFingerprint3 = value;
			}
			get
			{
				return mFingerprint3;
			}
		}
        
		/// <summary>
		/// The setter floors the value at 60: assigning 45 stores 60, assigning 90 stores 90.
		/// </summary>
		public int RefreshSpeed
		{
			set
			{
				//No refresh speed less than 60 seems to make sense in the current context
				//so a check has been implemented to never allow anything less than 60!
				mRefreshSpeed = value < 60 ? 60 : value;
			}
			get
			{
				// Covers values that reach the field through Load; a row holding 30 reads back as
				// 60 here, although Save writes the raw field and so stores 30 again.
				if (mRefreshSpeed < 60)
					return 60;
				return mRefreshSpeed;
			}
		}

		/// <summary>
		/// Cast from the integer column; Save writes it back with SQLSetIdStr on the integer value.
		/// </summary>
		public Enums.ShAppTypes AuthApps
		{
			set
			{
				mAuthApps = value;
			}
			get
			{
				return mAuthApps;
			}
		}
		
		public string Firstname
		{
			set
			{
				mFirstname = value;
			}
			get
			{
				return mFirstname;
			}
		}
		public string Lastname
		{
			set
			{
				mLastname = value;
			}
			get
			{
				return mLastname;
			}
		}
        /// <summary>
        /// Joins the parts with a space only when the first name is present: "Ann" and "Lee" give
        /// "Ann Lee", an empty first name and "Lee" give "Lee", both empty give "".
        /// </summary>
        public string FullName
        {
            get
            {
                return (string.IsNullOrEmpty(mFirstname) ? "" : mFirstname + " ") + (string.IsNullOrEmpty(mLastname) ? "" : mLastname);
            }
        }
		/// <summary>
		/// Defaults to true for new users and is written to IsActive by both INSERT and UPDATE.
		/// </summary>
		public bool IsActive
		{
			set
			{
				mIsActive = value;
			}
			get
			{
				return mIsActive;
			}
		}
		public bool TCsAccepted
		{
			set
			{
				mTCsAccepted = value;
			}
			get
			{
				return mTCsAccepted;
			}
		}

		public int ThemeSelection
		{
			set
			{
				mThemeSelection = value;
			}
			get
			{
				return mThemeSelection;
			}
		}

		/// <summary>
		/// Setting a positive ID on a blank instance makes the next Save run an UPDATE against that
		/// row instead of inserting.
		/// </summary>
		public int UserID
		{
			set
			{
				mUserID = value;
			}
			get
			{
				return mUserID;
			}
		}

		/// <summary>
		/// The setter calls Trim on the incoming value, so assigning null throws a
		/// NullReferenceException.
		/// </summary>
		public string LoginName
		{
			set
			{
				mUserName = value.Trim();
			}
			get
			{
				return mUserName;
			}
		}

		/// <summary>
		/// The setter accepts null; Save then writes an empty string for RecentFolios.
		/// </summary>
		public System.Collections.Generic.List<string> RecentFolios
		{
			set
			{
				mRecentFolios = value;
			}
			get
			{
				return mRecentFolios;
			}
		}

		public System.Collections.Generic.List<string> RecentCMSFolios
		{
			set
			{
				mRecentCMSFolios = value;
			}
			get
			{
				return mRecentCMSFolios;
			}
		}

		/// <summary>
		/// Trimmed on set and again in Save; an empty password after trimming makes Save return
		/// false.
		/// </summary>
		public string LoginPassword
		{
			set
			{
				mUserPassword = value.Trim();
			}
			get
			{
				return mUserPassword;
			}
		}

		/// <summary>
		/// Checked at the very start of Save and also read during Load for IsSuperUser.
		/// </summary>
		public bool DoSave
		{
			set
			{
				mDoSave = value;
			}
			get
			{
				return mDoSave;
			}
		}

		/// <summary>
		/// Set to true by Load whenever DoSave is false at that moment, regardless of the
		/// IsSuperUser column.
		/// </summary>
		private bool mIsSuperUser = false;
		public bool IsSuperUser
		{
			set
			{
				mIsSuperUser = value;
			}
			get
			{
				return mIsSuperUser;
			}
		}
		public string RibbonSettings
		{
			set
			{
				mRibbonSettings = value;
			}
			get
			{
				return mRibbonSettings;
			}
		}

		public string RibbonSettingsCMS
		{
			set
			{
				mRibbonSettingsCMS = value;
			}
			get
			{
				return mRibbonSettingsCMS;
			}
		}

		public string RibbonSettingsCSS
		{
			set
			{
				mRibbonSettingsCSS = value;
			}
			get
			{
				return mRibbonSettingsCSS;
			}
		}

		/// <summary>
		/// The setter trims, so assigning null throws a NullReferenceException.
		/// </summary>
		public string TreeLayout
		{
			set
			{
				mTreeLayout = value.Trim();
			}
			get
			{
				return mTreeLayout;
			}
		}

		public bool MaySwitchVenues
		{
			set
			{
				mMaySwitchVenues = value;
			}
			get
			{
				return mMaySwitchVenues;
			}
		}


		/// <summary>
		/// The INSERT branch of Save always writes true for Pref3DView; this value is only
		/// persisted by UPDATE or SaveCalendarProperties.
		/// </summary>
		public bool Draw3D
		{
			set
			{
				mDraw3D = value;
			}
			get
			{
				return mDraw3D;
			}
		}

		/// <summary>
		/// The INSERT branch always writes false for PrefShowSurname; only UPDATE and
		/// SaveCalendarProperties store this value.
		/// </summary>
		private bool mShowSurname = false;
		public bool ShowSurname
		{
			set
			{
				mShowSurname = value;
			}
			get
			{
				return mShowSurname;
			}
		}

		/// <summary>
		/// The INSERT branch always writes true for PrefShowGroupName, whatever this property
		/// holds.
		/// </summary>
		public bool ShowGroupNames
		{
			set
			{
				mShowGroupNames = value;
			}
			get
			{
				return mShowGroupNames;
			}
		}

		private bool mShowName = false;
		/// <summary>
		/// The INSERT branch always writes false for PrefShowName, whatever this property holds.
		/// </summary>
		public bool ShowName
		{
			set
			{
				mShowName = value;
			}
			get
			{
				return mShowName;
			}
		}

		/// <summary>
		/// A byte, so 0 to 255; the INSERT branch writes 18 for a new user whatever this holds.
		/// </summary>
		public byte CellSize
		{
			set
			{
				mCellSize = value;
			}
			get
			{
				return mCellSize;
			}
		}

		/// <summary>
		/// Declared as int but loaded with GetByte, so the stored column holds 0 to 255; the INSERT
		/// branch writes 160 for a new user.
		/// </summary>
		public int RoomDescSize
		{
			get
			{
				return mRoomDescSize;
			}
			set
			{
				mRoomDescSize = value;
			}
		}

		/// <summary>
		/// -1 is the value used when the column is NULL; both Save branches format it through
		/// SQLSetIdStr.
		/// </summary>
		public int RoomsVisibleSimultaneously
		{
			set
			{
				mRoomsVisibleSimultaneously = value;
			}
			get
			{
				return mRoomsVisibleSimultaneously;
			}
		}

		/// <summary>
		/// Persisted as the enum's integer value in PrefTheme by both Save branches and by
		/// SaveCalendarProperties.
		/// </summary>
		public CalendarClass.CalendarThemes CalendarTheme
		{
			set
			{
				mCalendarTheme = value;
			}
			get
			{
				return mCalendarTheme;
			}
		}

		public DateTime LastLogin
		{
			get
			{
                // SqlDateTime.MinValue is 1 January 1753, so an unset DateTime.MinValue is
                // reported as that date and can be sent to a SQL Server datetime column.
                return mLastLogin <= SqlDateTime.MinValue.Value ? SqlDateTime.MinValue.Value : mLastLogin;
			}
			set
			{
				mLastLogin = value;
			}
		}

		/// <summary>
		/// Read through SQLGetId from column 36 and saved through SQLSetIdStr; Initialise does not
		/// reset it, so a blank user keeps the default 0.
		/// </summary>
		private int mAutoLogOffTime;
		public int AutoLogOffTime
		{
			get
			{
				return this.mAutoLogOffTime;
			}
			set
			{
				mAutoLogOffTime = value;
			}
		}
		private bool mRateNotified = false;
		#endregion

		#region Private member functions
		/// <summary>
		/// Puts every field back to the blank-user defaults and creates new list instances, so
		/// lists handed out earlier are not cleared by a reset.
		/// </summary>
		private void Initialise()
		{
			mRefreshSpeed		= 60;	//In case the User doesn't have an entry in the database
			// Uses the SQL Server minimum date rather than DateTime.MinValue, so a new user's
			// LastLogin parameter is within the datetime range.
			mLastLogin			= SqlDateTime.MinValue.Value;
			mThemeSelection		= 0;
			mUserID				= 0;
			mUserName			= "";
			mRecentFolios       = new System.Collections.Generic.List<string>();
			mRecentCMSFolios	= new System.Collections.Generic.List<string>();
			mUserPassword		= "";
			mDoSave				= true;
			mIsSuperUser		= false;
			mRibbonSettings		= "";
			mRibbonSettingsCMS	= "";
			mRibbonSettingsCSS	= "";
			mTreeLayout			= "";
			mMaySwitchVenues	= true;
			mDraw3D				= true;
			mShowSurname		= false;
			mShowGroupNames		= true;
			mShowName			= false;
			mCellSize			= 18;
			mRoomDescSize		= 160;
			mRoomsVisibleSimultaneously = -1;
			mCalendarTheme		= CalendarClass.CalendarThemes.Modern;
			mFirstname			= "";
			mLastname			= "";
			mIsActive			= true;
			mTCsAccepted		= false;
			mFingerprint1		= null;
			mFingerprint2		= null;
			mFingerprint3		= null;
			mCommCalculateExclTaxes = false;
			mCommDeductCCPerc	= 0;
			mCommPercOnPosSales	= 0;
			mCommPercOnAccomSales=0;
			mCommPercOnConfSales= 0;
			mCommInclResExtras	= false;
			mCommInclConfExtras = false;
			mDashboardItems     = new System.Collections.Generic.List<Structs.DashboardItem>();
			mFloatControl       = false;
			mRateNotified		= false;
			// -1 again marks no float amount, so a new user is inserted with NULL FloatAmount.
			mFloatAmount		= -1;
			mWebHomePageID		= 1;
		}
		#endregion

        #region Public Member functions

        #region Load
        /// <summary>
        /// Load
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public bool Load(int userID)
        {
            // The reader is not wrapped in using; it is closed explicitly after the row is read.
            System.Data.SqlClient.SqlDataReader aReader;

            // The connection object is created before the ID check but only opened inside the try
            // block.
            System.Data.SqlClient.SqlConnection aConnection = SBase.Utils.newConnection();

            // Returns false for 0 or negative IDs without querying, leaving every field unchanged.
            if (userID <= 0)
            {
                return false;
            }
            try
            {
                // Every index read below is the column's position in this SELECT list, so adding
                // or removing a column shifts all later reads.
                System.Data.SqlClient.SqlCommand aCommand = new System.Data.SqlClient.SqlCommand(" SELECT " +
                                                                                "UserID," +
                                                                            "Username," +
                                                                            "cast(DecryptByPassPhrase(Username, [Password]) as nvarchar)," +
                                                                            "IsSuperUser," +
                                                                            "Pref3DView," +
                                                                            "PrefCellSize," +
                                                                            "PrefRoomDescSize," +
                                                                            "PrefShowSurname," +
                                                                            "PrefShowName," +
                                                                            "PrefShowGroupName," +
                                                                            "MaySwitchVenues," +
                                                                            "PrefTreeView," +
                                                                            "Last_VenueID," +
                                                                            "RibbonSettings," +
                                                                            "RibbonSettingsCMS," +
                                                                            "RibbonSettingsCSS," +
                                                                            "ThemeSelection," +
                                                                            "RecentFolios," +
                                                                            "LastLogin," +
                                                                            "Lastname," +
                                                                            "Firstname," +
                                                                            "IsActive," +
                                                                            "AuthApps," +
                                                                            "RefreshSpeed," +
                                                                            "FingerPrintImage1," +
                                                                            "FingerPrintImage2," +
                                                                            "FingerPrintImage3," +
                                                                            "RecentCMSFolios," +
                                                                            "AcceptedTerms," +
                                                                            "CommCalculateExclTaxes," +
                                                                            "CommDeductCCPerc," +
                                                                            "CommPercOnPosSales," +
                                                                            "CommPercOnAccomSales," +
                                                                            "CommPercOnConfSales," +
                                                                            "CommInclResExtras," +
                                                                            "CommInclConfExtras," +
                                                                            "AutoLogOffTime," +
                                                                            "FloatControl," +
                                                                            "FloatAmount," +
                                                                            "WebHomePageID," +
                                                                            "PrefTheme," +
                                                                            "PrefRoomsVisibleSimultaneously" +
                                                                            " FROM SdUsers" +
                                                                            " WHERE UserID=" + userID.ToString(), aConnection);
                aConnection.Open();
                aReader = aCommand.ExecuteReader();

                // When no row matches, every field keeps its previous value and the method still
                // goes on to load the dashboard and return true.
                if (aReader.Read())
                {
                    // SQLGetId reads an integer ID at the given ordinal; the same helper is used
                    // for AuthApps, RefreshSpeed, AutoLogOffTime and WebHomePageID.
                    mUserID = SBase.Utils.SQLGetId(aReader, 0);
                    mUserName = aReader.GetString(1);
                    mUserPassword = aReader.GetString(2);
                    // With the default DoSave of true this simply copies the IsSuperUser column.
                    mIsSuperUser = mDoSave ? aReader.GetBoolean(3) : true;
                    mDraw3D = aReader.GetBoolean(4);
                    // GetByte requires one-byte columns; PrefRoomDescSize is also read this way
                    // and widened to int.
                    mCellSize = aReader.GetByte(5);
                    mRoomDescSize = aReader.GetByte(6);
                    mShowSurname = aReader.GetBoolean(7);
                    mShowName = aReader.GetBoolean(8);
                    mShowGroupNames = aReader.GetBoolean(9);
                    mMaySwitchVenues = aReader.GetBoolean(10);
                    // Nullable text columns load as the empty string when NULL, so later string
                    // operations on these fields never see null from Load.
                    mTreeLayout = (aReader.IsDBNull(11) ? "" : aReader.GetString(11));
                    mRibbonSettings = (aReader.IsDBNull(13) ? "" : aReader.GetString(13));
                    mRibbonSettingsCMS = (aReader.IsDBNull(14) ? "" : aReader.GetString(14));
                    mRibbonSettingsCSS = (aReader.IsDBNull(15) ? "" : aReader.GetString(15));
                    mThemeSelection = aReader.IsDBNull(16) ? 0 : aReader.GetInt32(16);

                    // Kept as a local until after the remaining scalar columns are read, then
                    // parsed into the list below.
                    string recentFolios = (aReader.IsDBNull(17) ? "" : aReader.GetString(17));
                    // A NULL LastLogin becomes the SQL minimum date, matching Initialise and the
                    // getter's floor.
                    mLastLogin = aReader.IsDBNull(18) ? SqlDateTime.MinValue.Value : aReader.GetDateTime(18);
                    mLastname = (aReader.IsDBNull(19) ? "" : aReader.GetString(19));
                    mFirstname = (aReader.IsDBNull(20) ? "" : aReader.GetString(20));
                    mIsActive = aReader.GetBoolean(21);
                    // Cast straight to the enum, so an integer with no named member is kept as is.
                    mAuthApps = (Enums.ShAppTypes)SBase.Utils.SQLGetId(aReader, 22);
                    // Written to the field directly, so a stored value below 60 is held here and
                    // only floored by the getter.
                    mRefreshSpeed = SBase.Utils.SQLGetId(aReader, 23);

                    #region Parse mRecentFolios
                    // Cleared first so loading twice into the same instance does not append
                    // duplicates; "12,7" becomes the entries "12" and "7".
                    mRecentFolios.Clear();
                    if (recentFolios != "")
                    {
                        // Split keeps empty pieces, so a stored value such as "12,,7" yields three
                        // entries with an empty one in the middle.
                        string[] surr = recentFolios.Split(new Char[] { ',' });
                        if (surr != null)
                        {
                            for (int i = 0; i < surr.Length; i++)
                            {
                                mRecentFolios.Add(surr[i]);
                            }
                        }
                    }
                    #endregion
                // A NULL fingerprint column leaves the existing array in place instead of clearing
                // it.
                if (!aReader.IsDBNull(24))
                {
                    mFingerprint1 = (byte[])aReader.GetValue(24);
                }
                if (!aReader.IsDBNull(25))
                {
                    mFingerprint2 = (byte[])aReader.GetValue(25);
                }
                if (!aReader.IsDBNull(26))
                {
                    mFingerprint3 = (byte[])aReader.GetValue(26);
                }
                // The CMS list is parsed the same way as RecentFolios, from column 27.
                string RecentCMSFolios = (aReader.IsDBNull(27) ? "" : aReader.GetString(27));

                #region Parse mRecentCMSFolios
                mRecentCMSFolios.Clear();
                if (RecentCMSFolios != "")
                {
                    string[] surr = RecentCMSFolios.Split(new Char[] { ',' });
                    if (surr != null)
                    {
                        for (int i = 0; i < surr.Length; i++)
                        {
                            mRecentCMSFolios.Add(surr[i]);
                        }
                    }
                }
                #endregion

                // AcceptedTerms and CommCalculateExclTaxes are read without a NULL check, so a
                // NULL in either throws and is wrapped by the catch below.
                mTCsAccepted = aReader.GetBoolean(28);
                mCommCalculateExclTaxes = aReader.GetBoolean(29);
                mCommDeductCCPerc = aReader.IsDBNull(30) ? 0.0d : aReader.GetDouble(30);
                mCommPercOnPosSales = aReader.IsDBNull(31) ? 0.0d : aReader.GetDouble(31);
                mCommPercOnAccomSales = aReader.IsDBNull(32) ? 0.0d : aReader.GetDouble(32);
                mCommPercOnConfSales = aReader.IsDBNull(33) ? 0.0d : aReader.GetDouble(33);
                mCommInclResExtras = aReader.IsDBNull(34) ? false : aReader.GetBoolean(34);
                mCommInclConfExtras = aReader.IsDBNull(35) ? false : aReader.GetBoolean(35);
                mAutoLogOffTime = SBase.Utils.SQLGetId(aReader, 36);
                mFloatControl = SBase.Utils.SQLGetBoolean(aReader, 37);
                // A NULL FloatAmount becomes the -1 sentinel.
                mFloatAmount = aReader.IsDBNull(38) ? -1 : aReader.GetDecimal(38);
                mWebHomePageID = SBase.Utils.SQLGetId(aReader, 39);
                // A NULL PrefTheme falls back to Modern; otherwise the stored integer is cast to
                // the enum.
                mCalendarTheme = (CalendarClass.CalendarThemes)(aReader.IsDBNull(40) ? (int)CalendarClass.CalendarThemes.Modern : aReader.GetInt32(40));
                mRoomsVisibleSimultaneously = aReader.IsDBNull(41) ? -1 : aReader.GetInt32(41);
                }

                // The reader and connection are closed before the dashboard load, which uses
                // UserID, so a missing row loads the dashboard for whatever ID the instance
                // already held.
                aReader.Close();
                aConnection.Close();

                //Now load the users dashboard
                mDashboardItems = Dashboard.LoadUsersDashboardSetup(this.UserID);
            }
            catch (Exception anException)
            {
                // Closes the connection on failure and rethrows with the original exception kept
                // as InnerException.
                aConnection.Close();
                throw new Exception("SdlUsers : Error in Users table, could not load User with ContactID(" + UserID.ToString() + ")'s details...", anException);
            }

            // Returns true whenever the query ran without error, including when no row was found.
            return true;
        }
        /// <summary>
        /// Get Calendar Properties from SDUsers
        /// </summary>
        /// <param name="pUserID"></param>
        /// <returns></returns>
        public static CalendarClass.CalendarProperties GetCalendarProperties(int pUserID)
        {
            // Returned with its default values when no row matches pUserID.
            CalendarClass.CalendarProperties aProperties = new CalendarClass.CalendarProperties();

            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("SELECT");
                sb.Append(" Pref3DView");
                sb.Append(",PrefShowName");
                sb.Append(",PrefShowSurname");
                sb.Append(",PrefShowGroupName");
                sb.Append(",PrefTheme");
                sb.Append(",PrefCellSize");
                sb.Append(",PrefRoomDescSize");
                sb.Append(",PrefRoomsVisibleSimultaneously");
                sb.Append(",UserID");
                sb.Append(" FROM SdUsers");
                sb.Append(" WHERE UserID=@UserID");

                using (System.Data.SqlClient.SqlConnection Connection = SBase.Utils.newConnection())
                {
                    Connection.Open();

                    using (System.Data.SqlClient.SqlCommand Command = new System.Data.SqlClient.SqlCommand(sb.ToString(), Connection))
                    {
                        // The user ID is passed as a typed parameter rather than spliced into the
                        // SQL text.
                        Command.Parameters.Add("@UserID", System.Data.SqlDbType.Int).Value = pUserID;

                        using (System.Data.SqlClient.SqlDataReader Reader = Command.ExecuteReader())
                        {
                            if (Reader.Read())
                            {
                                // SQLGetBoolean is used for these flags, whereas Load reads the
                                // same columns with GetBoolean directly.
                                aProperties.Draw3D = SBase.Utils.SQLGetBoolean(Reader, 0);
                                aProperties.ShowName = SBase.Utils.SQLGetBoolean(Reader, 1);
                                aProperties.ShowSurname = SBase.Utils.SQLGetBoolean(Reader, 2);
                                aProperties.ShowGroupNames = SBase.Utils.SQLGetBoolean(Reader, 3);
                                // The theme is read through SQLGetId and cast to the enum.
                                aProperties.Theme = (CalendarClass.CalendarThemes)SBase.Utils.SQLGetId(Reader, 4);
                                // GetByte again requires a one-byte column; the byte is widened to
                                // int for the properties object.
                                aProperties.CellSize = Convert.ToInt32(Reader.GetByte(5));
                                aProperties.RoomDescSize = Convert.ToInt32(Reader.GetByte(6));
                                // A NULL column gives -1, the same sentinel Load uses.
                                aProperties.RoomsVisibleSimultaneously = Reader.IsDBNull(7) ? -1 : Reader.GetInt32(7);
                                aProperties.UserID = SBase.Utils.SQLGetId(Reader, 8);
                            }
                        }//Using Reader
                    }//Using Command
                }//Using Connection
            }
            catch (Exception ex)
            {
                // Wraps any failure with the requested user ID and keeps the original exception as
                // InnerException.
                throw new Exception("Could not get Users Calendar Properties, UserID: " + pUserID.ToString(), ex);
            }

            return aProperties;
        }
        #endregion

        #region Save
        /// <summary>
        /// Save
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            // Stays false unless exactly one row is written and the dashboard save also reports
            // success.
            bool success = false;

            #region Setup
            string SQLStr;
            string RecentFoliosValue = "";
            string RecentCMSFoliosValue = "";

            System.Data.SqlClient.SqlConnection aConnection = SBase.Utils.newConnection();

            // With DoSave off the method returns false before any validation or database work.
            if (!mDoSave)
            {
                return false;
            }
            // Null arrays are replaced through the properties, so the instance itself changes and
            // each VarBinary parameter below gets a non-null value.
            if (this.Fingerprint1 == null)
            {
                Fingerprint1 = new byte[1];
            }
            if (this.Fingerprint2 == null)
            {
                Fingerprint2 = new byte[1];
            }
            if (this.Fingerprint3 == null)
            {
                Fingerprint3 = new byte[1];
            }
            // Trimmed again here although the setters already trim, so both values used in the SQL
            // are the trimmed forms.
            string Username = this.LoginName.Trim();
            string Password = this.LoginPassword.Trim();
            // Blank credentials stop the save with false instead of an exception.
            if ((Username.Length <= 0) || (Password.Length <= 0))
            {
                return false;
            }
            #endregion

            try
            {
                #region Insert/Update
                // The sign of UserID alone picks INSERT for new users and UPDATE for existing
                // ones.
                if (UserID <= 0)
                {
                    // The new ID is assigned before the INSERT runs so the same value goes into
                    // the VALUES list, the dashboard save and the cache lookup.
                    mUserID = SdlSequence.GetNextValue("SdUsers");
                    // The VALUES list must follow the column list in the same order; the
                    // preference columns from PrefCellSize to MaySwitchVenues get fixed values
                    // here rather than the properties.
                    SQLStr = "INSERT INTO SdUsers (UserID,Username,Password," +
                        "PrefCellSize,PrefRoomDescSize,IsActive,IsSuperUser,Pref3DView," +
                        "PrefShowSurname,PrefShowName,PrefShowGroupName,MaySwitchVenues," +
                        "RibbonSettings,RibbonSettingsCMS,RibbonSettingsCSS,ThemeSelection,LastLogin," +
                        "Lastname,Firstname,AuthApps,RefreshSpeed,RecentFolios" +
                        ",FingerPrintImage1,FingerPrintImage2,FingerPrintImage3,AcceptedTerms " +
                        ",CommCalculateExclTaxes, CommDeductCCPerc, CommPercOnPosSales, CommPercOnAccomSales, CommPercOnConfSales, CommInclResExtras, CommInclConfExtras " +
                        ",AutoLogOffTime " +
                        ",FloatControl " +
                        ",FloatAmount " +
                        ",WebHomePageID " +
                        ",PrefTheme " +
                        ",PrefRoomsVisibleSimultaneously" +
                        ") VALUES (" +
                        SBase.Utils.SQLSetIdStr(mUserID) + "," +
                        Tables.SQLString("SdUsers", "Username", Username, false) + "," +
                        "EncryptByPassPhrase(" + Tables.SQLString("SdUsers", "Username", Username, false) + ", " +
                        "CONVERT(nvarchar" + ", " + Tables.SQLString("SdUsers", "Password", Password, false) + "))," +
                        "18,160," +
                        SBase.Utils.SQLBoolean(IsActive) + "," +
                        SBase.Utils.SQLBoolean(IsSuperUser) + "," +
                        SBase.Utils.SQLBoolean(true) + "," +
                        SBase.Utils.SQLBoolean(false) + "," +
                        SBase.Utils.SQLBoolean(false) + "," +
                        SBase.Utils.SQLBoolean(true) + "," +
                        SBase.Utils.SQLBoolean(true) + "," +
                        SBase.Utils.SQLString(RibbonSettings) + "," +
                        SBase.Utils.SQLString(RibbonSettingsCMS) + "," +
                        SBase.Utils.SQLString(RibbonSettingsCSS) + "," +
                        ThemeSelection.ToString() + "," +
                        "@LastLogin," +
                        Tables.SQLString("SdUsers", "Lastname", Lastname, false) + "," +
                        Tables.SQLString("SdUsers", "Firstname", Firstname, false) + "," +
                        SBase.Utils.SQLSetIdStr((int)mAuthApps) + "," +
                        SBase.Utils.SQLSetIdStr(mRefreshSpeed);

                    //Save Recent Folios
                    string Folios = "";
                    // Only the first 20 entries are kept: a 25-entry list saves entries 0 to 19.
                    if (RecentFolios != null)
                    {
                        int num = RecentFolios.Count;
                        if (num > 20) { num = 20; }
                        for (int i = 0; i < num; i++)
                        {
                            Folios = Folios + RecentFolios[i] + ",";
                        }
                    }
                    // Drops the trailing comma, so the entries "12" and "7" become "12,7"; an
                    // empty list stays "".
                    if (Folios.Length > 0) { Folios = Folios.Substring(0, Folios.Length - 1); }
                    RecentFoliosValue = Folios;
                    SQLStr = SQLStr + "," + "@RecentFolios";

                    // The fingerprints are bound as parameters; AcceptedTerms follows them as a
                    // literal in the same order as the column list.
                    SQLStr = SQLStr + ",@Fingerprint1,@Fingerprint2,@Fingerprint3," + SBase.Utils.SQLBoolean(mTCsAccepted);

                    // Doubles and the decimal float amount use invariant culture so the SQL
                    // literal uses a dot; a FloatAmount of -1 is written as NULL.
                    SQLStr = SQLStr + "," + SBase.Utils.SQLBoolean(mCommCalculateExclTaxes) +
                        "," + mCommDeductCCPerc.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        "," + mCommPercOnPosSales.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        "," + mCommPercOnAccomSales.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        "," + mCommPercOnConfSales.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        "," + SBase.Utils.SQLBoolean(mCommInclResExtras) +
                        "," + SBase.Utils.SQLBoolean(mCommInclConfExtras) +
                        "," + SBase.Utils.SQLSetIdStr(mAutoLogOffTime) +
                        "," + SBase.Utils.SQLBoolean(mFloatControl) +
                        "," + (mFloatAmount == -1 ? "null" : mFloatAmount.ToString(System.Globalization.CultureInfo.InvariantCulture)) + "," + mWebHomePageID.ToString() +
                        "," + Convert.ToInt32(mCalendarTheme).ToString() +
                        "," + SBase.Utils.SQLSetIdStr(mRoomsVisibleSimultaneously) + ")";
                }
                else
                {
                    // Unlike the INSERT, the UPDATE writes every preference property, including
                    // PrefTreeView and the current cell and room-description sizes.
                    SQLStr = "UPDATE SdUsers SET " +
                        "Username=" + Tables.SQLString("SdUsers", "Username", Username, false) + "," +
                        "Password=EncryptByPassPhrase(" + Tables.SQLString("SdUsers", "Username", Username, false) + ", " +
                        "CONVERT(nvarchar" + ", " + Tables.SQLString("SdUsers", "Password", Password, false) + "))," +
                        "PrefTreeView=" + Tables.SQLString("SdUsers", "PrefTreeView", TreeLayout, false) + "," +
                        "PrefCellSize=" + CellSize.ToString() + "," +
                        "PrefRoomDescSize=" + RoomDescSize.ToString() + "," +
                        "IsActive=" + SBase.Utils.SQLBoolean(IsActive) + "," +
                        "IsSuperUser=" + SBase.Utils.SQLBoolean(IsSuperUser) + "," +
                        "Pref3DView=" + SBase.Utils.SQLBoolean(Draw3D) + "," +
                        "PrefShowSurname=" + SBase.Utils.SQLBoolean(ShowSurname) + "," +
                        "PrefShowName=" + SBase.Utils.SQLBoolean(ShowName) + "," +
                        "RibbonSettings=" + SBase.Utils.SQLString(RibbonSettings) + "," +
                        "RibbonSettingsCMS=" + SBase.Utils.SQLString(RibbonSettingsCMS) + "," +
                        "RibbonSettingsCSS=" + SBase.Utils.SQLString(RibbonSettingsCSS) + "," +
                        "PrefShowGroupName=" + SBase.Utils.SQLBoolean(ShowGroupNames) + "," +
                        "MaySwitchVenues=" + SBase.Utils.SQLBoolean(MaySwitchVenues) + "," +
                        "ThemeSelection=" + ThemeSelection.ToString() + "," +
                        "LastLogin=@LastLogin," +
                        "Firstname=" + Tables.SQLString("SdUsers", "Firstname", Firstname, false) + "," +
                        "Lastname=" + Tables.SQLString("SdUsers", "Lastname", Lastname, false) + "," +
                        "AuthApps=" + SBase.Utils.SQLSetIdStr((int)mAuthApps) + "," +
                        "RefreshSpeed=" + SBase.Utils.SQLSetIdStr(mRefreshSpeed) + "," +
                        "AcceptedTerms=" + SBase.Utils.SQLBoolean(mTCsAccepted);

                    //Save Recent Folios
                    string Folios = "";
                    // Same join as in the INSERT branch: up to 20 entries, comma-separated,
                    // trailing comma removed.
                    if (RecentFolios != null)
                    {
                        int num = RecentFolios.Count;
                        if (num > 20) { num = 20; }
                        for (int i = 0; i < num; i++)
                        {
                            Folios = Folios + RecentFolios[i] + ",";
                        }
                    }
                    if (Folios.Length > 0) { Folios = Folios.Substring(0, Folios.Length - 1); }
                    RecentFoliosValue = Folios;
                    SQLStr = SQLStr + ",RecentFolios=@RecentFolios";
                    SQLStr = SQLStr + ",FingerPrintImage1=@Fingerprint1,FingerPrintImage2=@Fingerprint2,FingerPrintImage3=@Fingerprint3";
                    //RecentCMSFolios
                    Folios = "";
                    // The CMS list is joined with the same 20-entry cap and bound through
                    // @RecentCMSFolios.
                    if (RecentCMSFolios != null)
                    {
                        int num = RecentCMSFolios.Count;
                        if (num > 20) { num = 20; }
                        for (int i = 0; i < num; i++)
                        {
                            Folios = Folios + RecentCMSFolios[i] + ",";
                        }
                    }
                    if (Folios.Length > 0) { Folios = Folios.Substring(0, Folios.Length - 1); }
                    RecentCMSFoliosValue = Folios;
                    SQLStr = SQLStr + ",RecentCMSFolios=@RecentCMSFolios";

                    // The commission, float and calendar columns follow the same formatting rules
                    // as in the INSERT branch.
                    SQLStr = SQLStr + ",CommCalculateExclTaxes=" + SBase.Utils.SQLBoolean(mCommCalculateExclTaxes) +
                        ",CommDeductCCPerc=" + mCommDeductCCPerc.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        ",CommPercOnPosSales=" + mCommPercOnPosSales.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        ",CommPercOnAccomSales=" + mCommPercOnAccomSales.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        ",CommPercOnConfSales=" + mCommPercOnConfSales.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        ",CommInclResExtras=" + SBase.Utils.SQLBoolean(mCommInclResExtras) +
                        ",CommInclConfExtras=" + SBase.Utils.SQLBoolean(mCommInclConfExtras) +
                        ",AutoLogOffTime=" + SBase.Utils.SQLSetIdStr(mAutoLogOffTime) +
                        ",FloatControl=" + SBase.Utils.SQLBoolean(mFloatControl) +
                        ",FloatAmount=" + (mFloatAmount == -1 ? "null" : mFloatAmount.ToString(System.Globalization.CultureInfo.InvariantCulture)) +
                        ",WebHomePageID=" + mWebHomePageID.ToString() +
                        ",PrefTheme=" + Convert.ToInt32(mCalendarTheme).ToString() +
                        ",PrefRoomsVisibleSimultaneously=" + SBase.Utils.SQLSetIdStr(mRoomsVisibleSimultaneously);

                    // The WHERE clause targets the instance's current UserID, so a positive ID
                    // with no matching row updates nothing and Save returns false.
                    SQLStr = SQLStr + " WHERE UserID=" + UserID.ToString();

                }
                // The connection is opened only after the SQL text is fully built.
                aConnection.Open();

                System.Data.SqlClient.SqlCommand aCommand = new System.Data.SqlClient.SqlCommand(SQLStr, aConnection);
                // Only the date part is stored: a LastLogin of 14:30 on some day is saved as
                // midnight of that day.
                aCommand.Parameters.Add("@LastLogin", System.Data.SqlDbType.DateTime).Value = this.LastLogin.Date;

                // Fingerprints go in as VarBinary parameters, which by this point are at least one
                // byte long.
                aCommand.Parameters.Add("@Fingerprint1", System.Data.SqlDbType.VarBinary).Value = Fingerprint1;
                aCommand.Parameters.Add("@Fingerprint2", System.Data.SqlDbType.VarBinary).Value = Fingerprint2;
                aCommand.Parameters.Add("@Fingerprint3", System.Data.SqlDbType.VarBinary).Value = Fingerprint3;

                // Both folio strings are bound as parameters, so commas and other characters in
                // them are not part of the SQL text.
                aCommand.Parameters.Add("@RecentFolios", System.Data.SqlDbType.NVarChar).Value = RecentFoliosValue;
                aCommand.Parameters.Add("@RecentCMSFolios", System.Data.SqlDbType.NVarChar).Value = RecentCMSFoliosValue;

                // Success requires exactly one affected row; zero rows, or more than one, counts
                // as failure.
                success = (aCommand.ExecuteNonQuery() == 1);
                aConnection.Close();

                if (success)
                {
                    // The dashboard is saved only after the user row succeeded, and its result
                    // replaces success, so a dashboard failure makes Save return false.
                    success = Dashboard.SaveUsersDashboardSetup(mDashboardItems, UserID);
                }

                #endregion
            } //End of the Try
            catch (Exception anException)
            {
                // Closes the connection and rethrows with the original error as InnerException;
                // the cache is not touched on this path.
                aConnection.Close();
                throw new Exception("SdlUsers : Error in Users table, could not save the User's details...", anException);
            } //End of the Catch
            //***********************KEEP CACHE UPDATED !!!!!!!!*****************************
            if (success)
            {
                // On success the cache holds this exact instance for the user: an existing entry
                // with the same UserID is replaced, otherwise the instance is appended.
                bool isThere = false;
                for (int i = 0; i < SdlCache.Users.Count; i++)
                {
                    if (SdlCache.Users[i].UserID == this.mUserID)
                    {
                        isThere = true;
                        // Stores the reference itself, so later changes to this object are seen
                        // through the cache without another Save.
                        SdlCache.Users[i] = this;
                        break;
                    }
                }
                if (!isThere)
                {
                    SdlCache.Users.Add(this);
                }
            }

            // False covers DoSave off, blank credentials, no row written and a failed dashboard
            // save; database errors throw instead.
            return success;
        }

        /// <summary>
        /// Save Calendar Properties in SDUsers
        /// </summary>
        /// <param name="pCalendarProperties"></param>
        /// <returns></returns>
        public static bool SaveCalendarProperties(CalendarClass.CalendarProperties pCalendarProperties)
        {
            // True only when exactly one row was updated.
            bool Success = false;

            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("UPDATE SdUsers SET");
                // Only the calendar columns are changed; cached SdlUser instances are not updated
                // and keep their previous calendar values.
                sb.Append(" Pref3DView=" + SBase.Utils.SQLBoolean(pCalendarProperties.Draw3D));
                sb.Append(",PrefShowName=" + SBase.Utils.SQLBoolean(pCalendarProperties.ShowName));
                sb.Append(",PrefShowSurname=" + SBase.Utils.SQLBoolean(pCalendarProperties.ShowSurname));
                sb.Append(",PrefShowGroupName=" + SBase.Utils.SQLBoolean(pCalendarProperties.ShowGroupNames));
                sb.Append(",PrefTheme=" + Convert.ToInt32(pCalendarProperties.Theme).ToString());
                sb.Append(",PrefCellSize=" + pCalendarProperties.CellSize.ToString());
                sb.Append(",PrefRoomDescSize=" + pCalendarProperties.RoomDescSize.ToString());
                // Written with int.ToString, so -1 is stored as -1.
                sb.Append(",PrefRoomsVisibleSimultaneously=" + pCalendarProperties.RoomsVisibleSimultaneously.ToString());
                sb.Append(" WHERE UserID=@UserID");

                using (System.Data.SqlClient.SqlConnection Connection = SBase.Utils.newConnection())
                {
                    Connection.Open();

                    using (System.Data.SqlClient.SqlCommand Command = new System.Data.SqlClient.SqlCommand(sb.ToString(), Connection))
                    {
                        // The user ID is bound as a parameter while the preference values are
                        // formatted into the SQL text.
                        Command.Parameters.Add("@UserID", System.Data.SqlDbType.Int).Value = pCalendarProperties.UserID;

                        // An unknown UserID updates no rows and returns false.
                        Success = (Command.ExecuteNonQuery() == 1);
                    }//Using Command
                }//Using Connection
            }
            catch (Exception ex)
            {
                // Wraps any failure with the user ID and keeps the original exception as
                // InnerException.
                throw new Exception("Could not get Users Calendar Properties, UserID: " + pCalendarProperties.UserID.ToString(), ex);
            }

            return Success;
        }
        #endregion


        #region RecentFolios
        /// <summary>
        /// AddRecentFolio
        /// </summary>
        /// <param name="pReservationID"></param>
        /// <param name="pUserID"></param>
        /// <returns></returns>
        public static bool AddRecentFolio(int pReservationID, int pUserID)
        {
            // Non-positive reservation IDs are rejected before any database access.
            if (pReservationID <= 0)
            {
                return false;
            }
            try
            {
                // Loads the full user; a non-positive pUserID gives a blank user with an empty
                // login name, so the Save below returns false.
                SdlUser Users = new SdlUser(pUserID);
                // Removing the existing entry first moves it to the front instead of duplicating
                // it: ["7","12"] with 12 added becomes ["12","7"].
                if (Users.RecentFolios.Contains(pReservationID.ToString()))
                {
                    Users.RecentFolios.Remove(pReservationID.ToString());
                }
                Users.RecentFolios.Insert(0, pReservationID.ToString());

                // Save writes only the first 20 entries, so the oldest folio drops off once the
                // list passes 20, and it also refreshes the cached user.
                return Users.Save();
            }
            catch (Exception anException)
            {
                // Wraps both load and save failures with the user ID.
                throw new Exception("Could not save Users RecentFolios, UserID: " + pUserID.ToString(), anException);
            }
        }

        /// <summary>
        /// LoadRecentFolios
        /// </summary>
        /// <param name="pUserID"></param>
        /// <returns></returns>
        public static System.Collections.Generic.List<Structs.RecentFolioInfo> LoadRecentFolios(int pUserID)
        {
            // An empty list is returned for non-positive IDs, for a missing row and for a NULL or
            // empty column.
            System.Collections.Generic.List<Structs.RecentFolioInfo> resp = new System.Collections.Generic.List<Structs.RecentFolioInfo>();

            if (pUserID <= 0)
            {
                return resp;
            }

            try
            {
                // Reads only the RecentFolios column instead of loading the whole user.
                string SQLStr = " SELECT RecentFolios FROM SdUsers WHERE UserID=" + pUserID.ToString();
                using (System.Data.SqlClient.SqlConnection aConnection = SBase.Utils.newConnection())
                {
                    aConnection.Open();
                    using (System.Data.SqlClient.SqlCommand aCommand = new System.Data.SqlClient.SqlCommand(SQLStr, aConnection))
                    {
                        using (System.Data.SqlClient.SqlDataReader aReader = aCommand.ExecuteReader())
                        {
                            if (aReader.Read())
                            {
                                string recentfolios = (aReader.IsDBNull(0) ? "" : aReader.GetString(0));

                                #region Parse recent folios
                                // The stored value is split on commas in the order Save wrote it,
                                // newest first when AddRecentFolio was used.
                                if (recentfolios != "")
                                {
                                    string[] surr = recentfolios.Split(new Char[] { ',' });
                                    if (surr != null)
                                    {
                                        for (int i = 0; i < surr.Length; i++)
                                        {
                                            // Each entry costs one SdhReservation.GetGuestName
                                            // call; "12" becomes ReservationID 12 with DisplayText
                                            // "12 - " followed by the guest name, and a
                                            // non-numeric entry makes Convert.ToInt32 throw, which
                                            // the catch wraps.
                                            resp.Add(new Structs.RecentFolioInfo { ReservationID = Convert.ToInt32(surr[i]), DisplayText = surr[i] + " - " + SdhReservation.GetGuestName(Convert.ToInt32(surr[i])) });
                                        }
                                    }
                                }
                                #endregion
                            }
                        } //Using aReader
                    } //Using aCommand
                } //Using aConnection
            }
            catch (Exception anException)
            {
                // Wraps any failure, including a bad entry, with the user ID.
                throw new Exception("Could not get recent folios for User (" + pUserID.ToString() + ")...", anException);
            }

            return resp;
        }

        /// <summary>
        /// LoadRecentCMSFolios
        /// </summary>
        /// <param name="pUserID"></param>
        /// <returns></returns>
        public static System.Collections.Generic.List<Structs.RecentFolioInfo> LoadRecentCMSFolios(int pUserID)
        {
            // Works like LoadRecentFolios but reads the RecentCMSFolios column.
            System.Collections.Generic.List<Structs.RecentFolioInfo> resp = new System.Collections.Generic.List<Structs.RecentFolioInfo>();

            if (pUserID <= 0)
            {
                return resp;
            }

            try
            {
                // Only the RecentCMSFolios column is read.
                string SQLStr = " SELECT RecentCMSFolios FROM SdUsers WHERE UserID=" + pUserID.ToString();
                using (System.Data.SqlClient.SqlConnection aConnection = SBase.Utils.newConnection())
                {
                    aConnection.Open();
                    using (System.Data.SqlClient.SqlCommand aCommand = new System.Data.SqlClient.SqlCommand(SQLStr, aConnection))
                    {
                        using (System.Data.SqlClient.SqlDataReader aReader = aCommand.ExecuteReader())
                        {
                            if (aReader.Read())
                            {
                                string recentfolios = (aReader.IsDBNull(0) ? "" : aReader.GetString(0));

                                #region Parse recent folios
                                if (recentfolios != "")
                                {
                                    string[] surr = recentfolios.Split(new Char[] { ',' });
                                    if (surr != null)
                                    {
                                        for (int i = 0; i < surr.Length; i++)
                                        {
                                            // Same conversion as LoadRecentFolios, one guest-name
                                            // lookup per entry.
                                            resp.Add(new Structs.RecentFolioInfo { ReservationID = Convert.ToInt32(surr[i]), DisplayText = surr[i] + " - " + SdhReservation.GetGuestName(Convert.ToInt32(surr[i])) });
                                        }
                                    }
                                }
                                #endregion
                            }
                        } //Using aReader
                    } //Using aCommand
                } //Using aConnection
            }
            catch (Exception anException)
            {
                // Wraps any failure with the user ID.
                throw new Exception("Could not get recent CMS folios for User (" + pUserID.ToString() + ")...", anException);
            }

            return resp;
        }
        #endregion

        #region UpdateUserFloat

        /// <summary>
        /// Changes just FloatAmount in the table and in the cached user, without a full Save or
        /// dashboard write.
        /// </summary>
        public static bool UpdateFloatAmount(decimal pFloatAmount, int pUserID)
        {
            bool success = false;

            try
            {
                using (SqlConnection aConnection = SBase.Utils.newConnection())
                {
                    // The amount is formatted with invariant culture so the SQL literal uses a dot
                    // as the decimal separator.
                    using (System.Data.SqlClient.SqlCommand aCommand = new SqlCommand(
                        "UPDATE SdUsers " +
                        "SET FloatAmount = " + pFloatAmount.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        " where UserID = " + pUserID.ToString(), aConnection))
                    {
                        aConnection.Open();
                        // Any affected row counts as success here, unlike Save, which needs
                        // exactly one.
                        success = aCommand.ExecuteNonQuery() > 0;
                    }
                }

                if (success)
                {
                    // Only the first cached entry with the matching UserID is updated; nothing is
                    // added to the cache when the user is not there.
                    for (int i = 0; i < SdlCache.Users.Count; i++)
                    {
                        if (SdlCache.Users[i].UserID == pUserID)
                        {

                            SdlUser User = SdlCache.Users[i];
                            User.FloatAmount = pFloatAmount;
                            // SdlUser is a class, so the property change above already reached the
                            // cached object; this assignment stores the same reference again.
                            SdlCache.Users[i] = User;

                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false instead of being thrown, unlike the
                // other methods here.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.SqlError);
            }

            // False covers no matching row as well as any database error.
            return success;
        }

        #endregion

        #endregion

    }
}
