/*
 * Holds one restaurant's name, meal flags, per-day opening hours and cuisine list, and moves that
 * data between the GarletorRestaurants table, a LANREVO.SdlRestaurant object and a cached byte
 * array. Every construction runs Load, which fills the fields from the first row the table
 * returns, so the Map and GetVenueRestaurant paths also query the database before their own values
 * overwrite the loaded ones. Save writes the fields back. It inserts under a new sequence number
 * when RestaurantID is not positive and updates the matching row otherwise. GetVenueRestaurant
 * deserializes cached bytes through RestaurantBinder, which resolves only a fixed set of types,
 * then converts the result with Map.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using SBase;
using System.Collections;

namespace BelraBex
{
    /// <summary>
    /// Cuisines are a list in memory but one comma-separated string in the CuisinesProvided column:
    /// Load splits on commas and Save joins with commas.
    /// </summary>
    public class SdlRestaurant
    {
        /// <summary>
        /// Defaults to false, so when Load finds no row both meal flags stay off.
        /// </summary>
        private bool mOffersBreakfast = false;
        private bool mOffersDinner = false;
        /// <summary>
        /// Load and Save never touch VenueID, and the LANREVO-to-SdlRestaurant Map does not copy
        /// it, so it stays 0 unless a caller sets it.
        /// </summary>
        public int VenueID { get; set; }
        /// <summary>
        /// Not one of the table columns read or written here; it only travels through the two Map
        /// methods.
        /// </summary>
        public int ChannelPropertyID { get; set; }
        /// <summary>
        /// The setter keeps the caller's list reference, so later changes to that list show up in
        /// Save. A null assigned here makes Save's foreach throw.
        /// </summary>
        public List<string> CuisinesProvided
        {
            get
            {
                return mCuisinesProvided;
            }
            set
            {
                mCuisinesProvided = value;
            }
        }

        /// <summary>
        /// Zero or below makes Save take the INSERT branch, which replaces this value with a
        /// sequence number.
        /// </summary>
        public Int32 RestaurantID
        {
            get
            {
                return mRestaurantID;
            }
            set
            {
                mRestaurantID = value;
            }
        }

        public String Name
        {
            get
            {
                return mName;
            }
            set
            {
                mName = value;
            }
        }

        public Boolean OffersBreakfast
        {
            get
            {
                return mOffersBreakfast;
            }
            set
            {
                mOffersBreakfast = value;
            }
        }

        public Boolean OffersDinner
        {
            get
            {
                return mOffersDinner;
            }
            set
            {
                mOffersDinner = value;
            }
        }
        /// <summary>
        /// Hours are free strings. Nothing here checks their format or that From comes before To.
        /// </summary>
        public String MonHoursFrom
        {
            get
            {
                return mMonHoursFrom;
            }
            set
            {
                mMonHoursFrom = value;
            }
        }
        public String MonHoursTo
        {
            get
            {
                return mMonHoursTo;
            }
            set
            {
                mMonHoursTo = value;
            }
        }
        /// <summary>
        /// Tuesday to Sunday follow Monday's From/To pattern, each backed by a field that starts as
        /// an empty string.
        /// </summary>
        public String TueHoursFrom { get { return mTueHoursFrom; } set { mTueHoursFrom = value; } }
        public String TueHoursTo { get { return mTueHoursTo; } set { mTueHoursTo = value; } }
        public String WedHoursFrom { get { return mWedHoursFrom; } set { mWedHoursFrom = value; } }
        public String WedHoursTo { get { return mWedHoursTo; } set { mWedHoursTo = value; } }
        public String ThurHoursFrom { get { return mThurHoursFrom; } set { mThurHoursFrom = value; } }
        public String ThurHoursTo { get { return mThurHoursTo; } set { mThurHoursTo = value; } }
        public String FriHoursFrom { get { return mFriHoursFrom; } set { mFriHoursFrom = value; } }
        public String FriHoursTo { get { return mFriHoursTo; } set { mFriHoursTo = value; } }
        public String SatHoursFrom { get { return mSatHoursFrom; } set { mSatHoursFrom = value; } }
        public String SatHoursTo { get { return mSatHoursTo; } set { mSatHoursTo = value; } }
        public String SunHoursFrom { get { return mSunHoursFrom; } set { mSunHoursFrom = value; } }
        public String SunHoursTo { get { return mSunHoursTo; } set { mSunHoursTo = value; } }

        /// <summary>
        /// Starts empty rather than null, so Load's AddRange and Save's foreach work on a fresh
        /// instance.
        /// </summary>
        List<string> mCuisinesProvided = new List<string>();
        /// <summary>
        /// -1 marks an instance with no row behind it, and Load replaces it only when a row is
        /// read.
        /// </summary>
        private Int32 mRestaurantID = -1;
        private String mName = "";
        private String mMonHoursFrom = "";
        private String mMonHoursTo = "";
        private String mTueHoursFrom = "";
        private String mTueHoursTo = "";
        private String mWedHoursFrom = "";
        private String mWedHoursTo = "";
        private String mThurHoursFrom = "";
        private String mThurHoursTo = "";
        private String mFriHoursFrom = "";
        private String mFriHoursTo = "";
        private String mSatHoursFrom = "";
        private String mSatHoursTo = "";
        private String mSunHoursFrom = "";
        private String mSunHoursTo = "";

        /// <summary>
        /// Load returning false for an empty table is ignored here, but any exception Load throws
        /// leaves this constructor, so creating an instance needs a working database.
        /// </summary>
        public SdlRestaurant()
        {
            Load();
        }

        /// <summary>
        /// Returns true only when a row was read; with no row the fields keep their current values.
        /// Any failure is written to the file log and rethrown wrapped, with the original as the
        /// inner exception.
        /// </summary>
        public Boolean Load()
        {
            Boolean lSuccess = false;
            String lSql = String.Empty;
            String lCuisinesProvided = string.Empty;

            try
            {
                // TOP 1 with no WHERE or ORDER BY reads whichever single row the server returns
                // first. NOLOCK reads without waiting for locks and can see uncommitted changes.
                // The column order here fixes ordinals 0 to 18 used below, so adding or moving a
                // column means shifting every index.
                lSql = "SELECT Top 1 RestaurantID,Name,OffersBreakfast,OffersDinner,MonHoursFrom,MonHoursTo,TueHoursFrom,TueHoursTo,WedHoursFrom,WedHoursTo,";
                lSql = lSql + "ThurHoursFrom,ThurHoursTo,FriHoursFrom,FriHoursTo,SatHoursFrom,SatHoursTo,SunHoursFrom,SunHoursTo,CuisinesProvided ";
                lSql = lSql + "FROM GarletorRestaurants (NOLOCK)";
                using (SqlConnection lConn = Utils.newConnection())
                {
                    lConn.Open();
                    using (SqlCommand lCmd = new SqlCommand(lSql, lConn))
                    {
                        using (SqlDataReader lReader = lCmd.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                mRestaurantID = Utils.SQLGetId(lReader, 0);
                                mName = Utils.SQLGetString(lReader, 1);
                                // GetBoolean reads the raw value, so a NULL in either flag column
                                // throws, and the catch below wraps that error.
                                mOffersBreakfast = lReader.GetBoolean(2);
                                mOffersDinner = lReader.GetBoolean(3);
                                mMonHoursFrom = Utils.SQLGetString(lReader, 4);
                                mMonHoursTo = Utils.SQLGetString(lReader, 5);
                                mTueHoursFrom = Utils.SQLGetString(lReader, 6);
                                mTueHoursTo = Utils.SQLGetString(lReader, 7);
                                mWedHoursFrom = Utils.SQLGetString(lReader, 8);
                                mWedHoursTo = Utils.SQLGetString(lReader, 9);
                                mThurHoursFrom = Utils.SQLGetString(lReader, 10);
                                mThurHoursTo = Utils.SQLGetString(lReader, 11);
                                mFriHoursFrom = Utils.SQLGetString(lReader, 12);
                                mFriHoursTo = Utils.SQLGetString(lReader, 13);
                                mSatHoursFrom = Utils.SQLGetString(lReader, 14);
                                mSatHoursTo = Utils.SQLGetString(lReader, 15);
                                mSunHoursFrom = Utils.SQLGetString(lReader, 16);
                                mSunHoursTo = Utils.SQLGetString(lReader, 17);
                                lCuisinesProvided = "";
                                lCuisinesProvided = Utils.SQLGetString(lReader, 18);
                                // "Thai,Italian" becomes two entries, while an empty column gives
                                // one empty-string entry. AddRange appends, so calling Load again
                                // on the same instance adds the same cuisines a second time.
                                mCuisinesProvided.AddRange(lCuisinesProvided.Split(','));
                                lSuccess = true;
                            }
                        }
                    }
                }
            }
            catch (Exception lEx)
            {
                Utils.WriteLog(lEx, Utils.LogType.File);
                throw new Exception("GarletorRestaurants : Error in Restaurants table, could not load Restaurant", lEx);
            }

            return lSuccess;
        }

        /// <summary>
        /// A null or empty Name returns false before any connection is made. Otherwise the result
        /// is true when the statement touched at least one row, so an UPDATE whose RestaurantID
        /// matches no row returns false.
        /// </summary>
        public Boolean Save()
        {
            if (String.IsNullOrEmpty(this.mName))
            {
                return false;
            }

            Boolean lSuccess = false;
            String lSql = String.Empty;
            lSql = "";
            String lCuisinesProvided = string.Empty;

            try
            {
                using (SqlConnection lConn = Utils.newConnection())
                {

                    String lUpdSql = String.Empty;
                    if (mRestaurantID <= 0)
                    {
                        // The new ID is stored on the instance before the INSERT runs. If the
                        // INSERT then fails, the instance keeps that ID and the next Save takes
                        // the UPDATE branch.
                        this.RestaurantID = GarletorSequence.GetNextValue("GarletorRestaurants");
                        lUpdSql = "INSERT INTO GarletorRestaurants ( RestaurantID,Name,OffersBreakfast,OffersDinner,MonHoursFrom,MonHoursTo,TueHoursFrom,";
                        lUpdSql = lUpdSql + "TueHoursTo,WedHoursFrom,WedHoursTo,ThurHoursFrom,ThurHoursTo,FriHoursFrom,FriHoursTo,";
                        lUpdSql = lUpdSql + "SatHoursFrom,SatHoursTo,SunHoursFrom,SunHoursTo,CuisinesProvided ";
                        // The values follow the column list above one to one, so a column added
                        // there needs its value at the same position here.
                        lUpdSql = lUpdSql + ") VALUES (" + Utils.SQLSetIdParm(mRestaurantID) + "," + Utils.SQLString(mName)
                        + "," + Utils.SQLBoolean(this.mOffersBreakfast)  + "," + Utils.SQLBoolean(this.mOffersDinner)
                        + "," + Utils.SQLString(this.mMonHoursFrom)
                        + "," + Utils.SQLString(this.mMonHoursTo)
                        + "," + Utils.SQLString(this.mTueHoursFrom)
                        + "," + Utils.SQLString(this.mTueHoursTo)
                        + "," + Utils.SQLString(this.mWedHoursFrom)
                        + "," + Utils.SQLString(this.mWedHoursTo)
                        + "," + Utils.SQLString(this.mThurHoursFrom)
                        + "," + Utils.SQLString(this.mThurHoursTo)
                        + "," + Utils.SQLString(this.mFriHoursFrom)
                        + "," + Utils.SQLString(this.mFriHoursTo)
                        + "," + Utils.SQLString(this.mSatHoursFrom)
                        + "," + Utils.SQLString(this.mSatHoursTo)
                        + "," + Utils.SQLString(this.mSunHoursFrom)
                        + "," + Utils.SQLString(this.mSunHoursTo);
                        lCuisinesProvided = "";
                        // ["Thai","Italian"] builds "Thai,Italian," and the trailing comma is cut
                        // to give "Thai,Italian". An empty list stays "" and skips Substring,
                        // which would otherwise be asked for length -1.
                        foreach (string lString in this.mCuisinesProvided)
                        {
                            lCuisinesProvided = lCuisinesProvided + lString + ",";
                        }
                        if (lCuisinesProvided.Length >= 1)
                        {
                            lCuisinesProvided = lCuisinesProvided.Substring(0, lCuisinesProvided.Length - 1);
                        }
                        // Quotes are doubled inside the SQL literal, so "Chef's" is written as
                        // 'Chef''s'. An entry that contains a comma comes back from Load as
                        // separate entries.
                        lUpdSql = lUpdSql + ",'" + lCuisinesProvided.Replace("'", "''") + "'";
                        lUpdSql = lUpdSql + ")";
                    }
                    else
                    {
                        lUpdSql = "UPDATE GarletorRestaurants SET ";
                        // RestaurantID is set to its own value, and the WHERE clause below picks
                        // the row with that same ID.
                        lUpdSql = lUpdSql + "RestaurantID=" + Utils.SQLSetIdParm(mRestaurantID)
                        + ",Name=" + Utils.SQLString(mName)
                        + ",OffersBreakfast=" + Utils.SQLBoolean(this.mOffersBreakfast)
                        + ",OffersDinner=" + Utils.SQLBoolean(this.mOffersDinner)
                        + ",MonHoursFrom=" + Utils.SQLString(this.mMonHoursFrom)
                        + ",MonHoursTo=" + Utils.SQLString(this.mMonHoursTo)
                        + ",TueHoursFrom=" + Utils.SQLString(this.mTueHoursFrom)
                        + ",TueHoursTo=" + Utils.SQLString(this.mTueHoursTo)
                        + ",WedHoursFrom=" + Utils.SQLString(this.mWedHoursFrom)
                        + ",WedHoursTo=" + Utils.SQLString(this.mWedHoursTo)
                        + ",ThurHoursFrom=" + Utils.SQLString(this.mThurHoursFrom)
                        + ",ThurHoursTo=" + Utils.SQLString(this.mThurHoursTo)
                        + ",FriHoursFrom=" + Utils.SQLString(this.mFriHoursFrom)
                        + ",FriHoursTo=" + Utils.SQLString(this.mFriHoursTo)
                        + ",SatHoursFrom=" + Utils.SQLString(this.mSatHoursFrom)
                        + ",SatHoursTo=" + Utils.SQLString(this.mSatHoursTo)
                        + ",SunHoursFrom=" + Utils.SQLString(this.mSunHoursFrom)
                        + ",SunHoursTo=" + Utils.SQLString(this.mSunHoursTo);
                        // Same join as the INSERT branch, so both branches store cuisines in the
                        // same form.
                        lCuisinesProvided = "";
                        foreach (string lString in this.mCuisinesProvided)
                        {
                            lCuisinesProvided = lCuisinesProvided + lString + ",";
                        }
                        if (lCuisinesProvided.Length >= 1)
                        {
                            lCuisinesProvided = lCuisinesProvided.Substring(0, lCuisinesProvided.Length - 1);
                        }
                        lUpdSql = lUpdSql + ",CuisinesProvided='" + lCuisinesProvided.Replace("'", "''") + "'";
                        lUpdSql = lUpdSql + " WHERE RestaurantID=" + Utils.SQLSetIdParm(mRestaurantID);
                    }
                    lSql = lUpdSql;

                    // The connection opens only after the statement text is complete. The sequence
                    // call in the INSERT branch runs before this, outside the open connection.
                    lConn.Open();
                    using (SqlCommand lCmd = new SqlCommand(lSql, lConn))
                    {
                        lSuccess = lCmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception lEx)
            {
                // Logged and rethrown wrapped like Load, so callers see an exception rather than
                // false for database errors.
                Utils.WriteLog(lEx, Utils.LogType.File);
                throw new Exception("GarletorRestaurants : Error in Attractions table, could not save Attraction", lEx);
            }

            return lSuccess;
        }

        /// <summary>
        /// The new SdlRestaurant runs Load first, costing a database read. The initializer then
        /// overwrites each listed property. VenueID is not copied and stays 0.
        /// </summary>
        public static SdlRestaurant Map(LANREVO.SdlRestaurant pRestaurant)
        {
            SdlRestaurant lRestaurant = new SdlRestaurant 
            { 
                FriHoursFrom = pRestaurant.FriHoursFrom,
                FriHoursTo = pRestaurant.FriHoursTo,
                MonHoursFrom = pRestaurant.MonHoursFrom,
                MonHoursTo = pRestaurant.MonHoursTo,
                Name = pRestaurant.Name,
                OffersBreakfast = pRestaurant.OffersBreakfast,
                OffersDinner = pRestaurant.OffersDinner,
                RestaurantID = pRestaurant.RestaurantID,
                SatHoursFrom = pRestaurant.SatHoursFrom,
                SatHoursTo = pRestaurant.SatHoursTo,
                SunHoursFrom = pRestaurant.SunHoursFrom,
                SunHoursTo = pRestaurant.SunHoursTo,
                ThurHoursFrom = pRestaurant.ThurHoursFrom,
                ThurHoursTo = pRestaurant.ThurHoursTo,
                TueHoursFrom = pRestaurant.TueHoursFrom,
                TueHoursTo = pRestaurant.TueHoursTo,
                WedHoursFrom = pRestaurant.WedHoursFrom,
                WedHoursTo = pRestaurant.WedHoursTo,
                ChannelPropertyID = pRestaurant.ChannelPropertyID
            };
            // Replaces the list Load filled, so cuisines from the loaded row do not mix with the
            // source's entries. Each entry is converted with ToString, so a null entry throws.
            lRestaurant.CuisinesProvided = new List<string>();
            if (pRestaurant.CuisinesProvided != null && pRestaurant.CuisinesProvided.Count > 0)
            {
                for (int i = 0; i < pRestaurant.CuisinesProvided.Count;i++)
                {
                    lRestaurant.CuisinesProvided.Add(pRestaurant.CuisinesProvided[i].ToString());
                }
            }
            return lRestaurant;
        }

        /// <summary>
        /// VenueID comes from pVenueID, not from pRestaurant.VenueID, which Load and the other Map
        /// leave at 0.
        /// </summary>
        public static LANREVO.SdlRestaurant Map(SdlRestaurant pRestaurant,int pVenueID)
        {
            LANREVO.SdlRestaurant lRestaurant = new LANREVO.SdlRestaurant
            {
                FriHoursFrom = pRestaurant.FriHoursFrom,
                FriHoursTo = pRestaurant.FriHoursTo,
                MonHoursFrom = pRestaurant.MonHoursFrom,
                MonHoursTo = pRestaurant.MonHoursTo,
                Name = pRestaurant.Name,
                OffersBreakfast = pRestaurant.OffersBreakfast,
                OffersDinner = pRestaurant.OffersDinner,
                RestaurantID = pRestaurant.RestaurantID,
                SatHoursFrom = pRestaurant.SatHoursFrom,
                SatHoursTo = pRestaurant.SatHoursTo,
                SunHoursFrom = pRestaurant.SunHoursFrom,
                SunHoursTo = pRestaurant.SunHoursTo,
                ThurHoursFrom = pRestaurant.ThurHoursFrom,
                ThurHoursTo = pRestaurant.ThurHoursTo,
                TueHoursFrom = pRestaurant.TueHoursFrom,
                TueHoursTo = pRestaurant.TueHoursTo,
                WedHoursFrom = pRestaurant.WedHoursFrom,
                WedHoursTo = pRestaurant.WedHoursTo,
                VenueID = pVenueID,
                ChannelPropertyID = pRestaurant.ChannelPropertyID
            };
            // Filled with the strings from the source list. A null or empty source list leaves it
            // an empty ArrayList.
            lRestaurant.CuisinesProvided= new ArrayList();
            if (pRestaurant.CuisinesProvided != null && pRestaurant.CuisinesProvided.Count > 0)
            {
                for (int i = 0; i < pRestaurant.CuisinesProvided.Count; i++)
                {
                    lRestaurant.CuisinesProvided.Add(pRestaurant.CuisinesProvided[i].ToString());
                }
            }
            return lRestaurant;
        }

        /// <summary>
        /// When the cache call returns false, or deserialization yields null, the result is a plain
        /// new SdlRestaurant. That object holds whatever row Load reads, with no filter by venue or
        /// channel property.
        /// </summary>
        public static SdlRestaurant GetVenueRestaurant(int pVenueID,int pChannelPropertyID)
        {
            LANREVO.SdlRestaurant lRestaurant = null;
            byte[] lRestaurantString = null;
            if (GarletorCache.PMS2WEB.GetVenueRestaurant1(pVenueID, pChannelPropertyID, out lRestaurantString))
            {
                using (System.IO.MemoryStream memStream = new System.IO.MemoryStream(lRestaurantString))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // The binder is attached before Deserialize, so every type name in the stream
                    // passes through BindToType. A rejected type throws SerializationException,
                    // which is not caught here and reaches the caller.
                    binaryFormatter.Binder = new RestaurantBinder();

                    // The cast throws InvalidCastException if the root object is some other
                    // allowed type.
                    lRestaurant = (LANREVO.SdlRestaurant)binaryFormatter.Deserialize(memStream);
                }

                if (lRestaurant != null)
                {
                    return SdlRestaurant.Map(lRestaurant);
                }
            }
            return new SdlRestaurant();
        }

        private sealed class RestaurantBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Type.GetType with throwOnError false returns null for a name it cannot resolve, and
            /// that case ends in the same SerializationException as a disallowed type.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type lType = Type.GetType(typeName + ", " + assemblyName, false);
                if (lType == null || !IsAllowed(lType))
                {
                    throw new System.Runtime.Serialization.SerializationException("Type not allowed: " + typeName);
                }
                return lType;
            }

            /// <summary>
            /// int[] is checked through int, which is primitive, so it passes. List&lt;string&gt;
            /// passes because string is allowed and List&lt;&gt; sits in the core assembly under
            /// System.Collections.Generic. Dictionary&lt;string,Action&gt; fails because Action is
            /// a delegate.
            /// </summary>
            private static bool IsAllowed(Type pType)
            {
                if (pType.IsArray)
                {
                    // Checks only the element type, so nested arrays recurse until a non-array
                    // type is reached.
                    return IsAllowed(pType.GetElementType());
                }
                if (typeof(Delegate).IsAssignableFrom(pType))
                {
                    return false;
                }
                if (pType.IsGenericType)
                {
                    // Generic arguments must each pass before the generic type itself is judged by
                    // the rules below.
                    foreach (Type lArgument in pType.GetGenericArguments())
                    {
                        if (!IsAllowed(lArgument))
                        {
                            return false;
                        }
                    }
                }
                // Types from LANREVO.SdlRestaurant's assembly are decided here alone: only those
                // in its exact namespace pass, and the checks below are skipped.
                if (pType.Assembly == typeof(LANREVO.SdlRestaurant).Assembly)
                {
                    return pType.Namespace == typeof(LANREVO.SdlRestaurant).Namespace;
                }
                // Every other assembly apart from the one defining object is rejected, whatever
                // the type.
                if (pType.Assembly != typeof(object).Assembly)
                {
                    return false;
                }
                // Simple value types and string from the core assembly are accepted outright.
                // Enums are included whatever their namespace, as long as they come from that
                // assembly.
                if (pType.IsPrimitive || pType.IsEnum || pType == typeof(string) || pType == typeof(decimal) || pType == typeof(DateTime) || pType == typeof(TimeSpan) || pType == typeof(Guid))
                {
                    return true;
                }
                // The prefix match covers System.Collections, System.Collections.Generic and other
                // namespaces starting with that text, but only for core-assembly types that are
                // not delegates.
                if (pType.Namespace != null && pType.Namespace.StartsWith("System.Collections") && !typeof(Delegate).IsAssignableFrom(pType))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
