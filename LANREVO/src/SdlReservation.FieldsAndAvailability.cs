/*
 * Holds a reservation's fields and three database paths. load fills the fields from one
 * SdReservations row through a new connection of its own. UpdateAvail writes the SQL minimum date
 * into a channel's upload column for a room's stays over a date span. getReservations2 reads the
 * stays of a list of rooms, either all of them or only those that the same column marks as unsent,
 * reset, or sent before the row was last saved. UploadedColumn gives the write and the read the
 * same column, so the mark UpdateAvail writes is what getReservations2's @Again matches. Each
 * database path logs a failure under a number and rethrows it wrapped in a new Exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using static LANREVO.SdlDB;

namespace LANREVO
{
    /// <summary>
    /// A reservation of the central database (SdReservations, keyed by Row_ReservationID): its
    /// fields, loading, and the channel availability flags.
    /// </summary>
    [Serializable]
    public partial class SdlReservation
    {
        /// <summary>The channel interfaces that availability and rates are synchronised with.</summary>
        public enum SyncType { In1, eRes, Agoda, Staah, SiteMinder, BookingCom, BookingSuite, NBridge, Expedia, TripAdvisor, Sabre, MyAllocator, HostelWorld }

        /// <summary>A pending MyAllocator rate update: its update ID and the hotel's code.</summary>
        public class MyAllocatorQuery
        {
            public string UpdateID;
            public string HotelCode;
        }

        /// <summary>An extra product sent with a channel booking.</summary>
        [Serializable]
        public class AddOn
        {
            public int productID;
            public decimal price_per_unit;
            public decimal totalprice;
            public int price_mode;
            public int persons;
            public int nights;
            public int PackageID;
        }

        /// <summary>
        /// The -1 defaults act as "not set" until load or a caller assigns a real ID; load writes
        /// these backing fields directly rather than through the properties.
        /// </summary>
        private int mVenueID = -1;
        private int mChannelID = -1;
        private int mProductID = -1;
        private int mProductTypeID = -1;
        private int mRateNameID = -1;
        private int mAccountID = -1;
        /// <summary>
        /// Both dates stay DateTime.MinValue until load or a caller sets them.
        /// </summary>
        private DateTime mDateArrival;
        private DateTime mDateDeparture;
        private string mBookedByName = string.Empty;
        private bool mFromOwnWebsite;
        private decimal mDepositTotal;
        private decimal mCommissionAmount;
        private float mCommissionPerc;
        private bool mCommissionDeducted;

        /// <summary>
        /// Every ID starts at -1 and every code string starts empty rather than null. CreatedOn is
        /// the time of construction, the reservation starts active, and AddOns starts as an empty
        /// list.
        /// </summary>
        public SdlReservation()
        {
            Row_ReservationID = -1;
            ReservationID = -1;
            ReservationStatusID = -1;
            GroupFolio = -1;
            SourceCode = MarketCode = Referral = BookingComMarketCode = string.Empty;
            CreatedOn = DateTime.Now;
            IsActive = true;
            AddOns = new List<AddOn>();
        }

        public int Row_ReservationID { get; set; }
        public int ReservationID { get; set; }
        public int VenueID { get { return mVenueID; } set { mVenueID = value; } }
        public int ChannelID { get { return mChannelID; } set { mChannelID = value; } }
        public int ProductID { get { return mProductID; } set { mProductID = value; } }
        public int ProductTypeID { get { return mProductTypeID; } set { mProductTypeID = value; } }
        public int RateNameID { get { return mRateNameID; } set { mRateNameID = value; } }
        public int AccountID { get { return mAccountID; } set { mAccountID = value; } }
        public DateTime DateArrival { get { return mDateArrival; } set { mDateArrival = value; } }
        public DateTime DateDeparture { get { return mDateDeparture; } set { mDateDeparture = value; } }
        public string BookedByName { get { return mBookedByName; } set { mBookedByName = value; } }
        public bool FromOwnWebsite { get { return mFromOwnWebsite; } set { mFromOwnWebsite = value; } }
        public decimal DepositTotal { get { return mDepositTotal; } set { mDepositTotal = value; } }
        public decimal CommissionAmount { get { return mCommissionAmount; } set { mCommissionAmount = value; } }
        public float CommissionPerc { get { return mCommissionPerc; } set { mCommissionPerc = value; } }
        public bool CommissionDeducted { get { return mCommissionDeducted; } set { mCommissionDeducted = value; } }
        public int ReservationStatusID { get; set; }
        public int GroupFolio { get; set; }
        public short Adults { get; set; }
        public short Child1 { get; set; }
        public short Child2 { get; set; }
        public short Child3 { get; set; }
        public string SourceCode { get; set; }
        public string MarketCode { get; set; }
        public string Referral { get; set; }
        public string BookingComMarketCode { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool IsActive { get; set; }
        public bool NoShow { get; set; }
        /// <summary>When the reservation was last sent to Booking.com; MinValue when it must be sent (again).</summary>
        public DateTime UploadedBookingCom { get; set; }
        /// <summary>
        /// Only the constructor sets this list; load leaves it as it is.
        /// </summary>
        public List<AddOn> AddOns { get; set; }

        /// <summary>
        /// The per-day prices are neither read nor written by load, so a loaded reservation keeps
        /// whatever values they held before.
        /// </summary>
        public decimal PricePerDayUnit { get; set; }
        public decimal PricePerDaySingle { get; set; }
        public decimal PricePerDaySharing { get; set; }
        public decimal PricePerDayExtraAdult { get; set; }
        public decimal PricePerDayAdult4 { get; set; }
        public decimal PricePerDayAdult5 { get; set; }
        public decimal PricePerDayAdult6 { get; set; }
        public decimal PricePerDayAdult7 { get; set; }
        public decimal PricePerDayAdult8 { get; set; }
        public decimal PricePerDayAdult9p { get; set; }
        public decimal PricePerDayChild1 { get; set; }
        public decimal PricePerDayChild2 { get; set; }
        public decimal PricePerDayChild3 { get; set; }

        /// <summary>Loads one reservation by its row ID; false when there is none.</summary>
        public bool load(int pRow_ReservationID)
        {
            // A non-positive row ID returns false without a query, and every field keeps its old
            // value.
            if (pRow_ReservationID <= 0)
                return false;
            try
            {
                // The reader uses column ordinals 0-29 in the SELECT's order, and ordinal 13 is
                // the SdRooms subquery that looks up the room's ProductTypeID by venue and
                // product. Inserting a column shifts every later index.
                using (SqlConnection lSqlConn = newConnection())
                using (SqlCommand lSqlComm = new SqlCommand("SELECT Row_ReservationID,ReservationID,VenueID,ReservationStatusID,ProductID,ChannelID,GroupFolio,Adults,Child1,Child2,Child3," +
                    "SourceCode,MarketCode,(SELECT ProductTypeID FROM SdRooms WITH (NOLOCK) WHERE SdRooms.VenueID=SdReservations.VenueID AND SdRooms.ProductID=SdReservations.ProductID)," +
                    "DateCreated,IsActive,NoShow,Referral,RateNameID,UploadedBookingCom,BookingComMarketCode,DateArrival,DateDeparture," +
                    "AccountID,BookedByName,FromOwnWebsite,DepositTotal,CommissionDeducted,CommissionPerc,CommissionAmount " +
                    "FROM SdReservations WITH (NOLOCK) WHERE Row_ReservationID=@Row_ReservationID", lSqlConn))
                {
                    lSqlComm.Parameters.Add("@Row_ReservationID", SqlDbType.Int).Value = pRow_ReservationID;
                    lSqlConn.Open();
                    using (SqlDataReader lRead = lSqlComm.ExecuteReader())
                    {
                        // With no matching row nothing has been assigned yet, so a false result
                        // leaves the object untouched.
                        if (!lRead.Read())
                            return false;
                        Row_ReservationID = SQLGetId(lRead, 0);
                        ReservationID = SQLGetId(lRead, 1);
                        mVenueID = SQLGetId(lRead, 2);
                        ReservationStatusID = SQLGetId(lRead, 3);
                        mProductID = SQLGetId(lRead, 4);
                        mChannelID = SQLGetId(lRead, 5);
                        GroupFolio = SQLGetId(lRead, 6);
                        // Convert.ToInt16 takes whatever integer type the column holds; a NULL
                        // guest count becomes 0.
                        Adults = lRead.IsDBNull(7) ? (short)0 : Convert.ToInt16(lRead.GetValue(7));
                        Child1 = lRead.IsDBNull(8) ? (short)0 : Convert.ToInt16(lRead.GetValue(8));
                        Child2 = lRead.IsDBNull(9) ? (short)0 : Convert.ToInt16(lRead.GetValue(9));
                        Child3 = lRead.IsDBNull(10) ? (short)0 : Convert.ToInt16(lRead.GetValue(10));
                        SourceCode = SQLGetString(lRead, 11);
                        MarketCode = SQLGetString(lRead, 12);
                        mProductTypeID = SQLGetId(lRead, 13);
                        // A NULL creation date falls back to the current time, the same value the
                        // constructor gives.
                        CreatedOn = lRead.IsDBNull(14) ? DateTime.Now : lRead.GetDateTime(14);
                        // A NULL IsActive counts as active, matching the constructor's default.
                        IsActive = lRead.IsDBNull(15) || lRead.GetBoolean(15);
                        NoShow = SQLGetBoolean(lRead, 16);
                        Referral = SQLGetString(lRead, 17);
                        mRateNameID = SQLGetId(lRead, 18);
                        // Both NULL and the SQL minimum date, the mark UpdateAvail writes, come
                        // back as DateTime.MinValue. A reservation reset for sending therefore
                        // reads the same as one never sent.
                        UploadedBookingCom = lRead.IsDBNull(19) || lRead.GetDateTime(19) == SqlDateTime.MinValue.Value ? DateTime.MinValue : lRead.GetDateTime(19);
                        BookingComMarketCode = SQLGetString(lRead, 20);
                        mDateArrival = SQLGetDateTime(lRead[21]);
                        mDateDeparture = SQLGetDateTime(lRead[22]);
                        mAccountID = SQLGetId(lRead, 23);
                        mBookedByName = SQLGetString(lRead, 24);
                        mFromOwnWebsite = SQLGetBoolean(lRead, 25);
                        mDepositTotal = SQLGetDecimal(lRead, 26);
                        mCommissionDeducted = SQLGetBoolean(lRead, 27);
                        // The percentage column is converted to float whatever numeric type it
                        // has; NULL gives 0.
                        mCommissionPerc = lRead.IsDBNull(28) ? 0f : Convert.ToSingle(lRead.GetValue(28));
                        mCommissionAmount = SQLGetDecimal(lRead, 29);
                    }
                }
            }
            catch (Exception ex)
            {
                // The row ID goes where WriteLog takes a venue ID, so the log line reads "Venue "
                // followed by the row ID. The caller then gets an Exception with the database
                // error as its inner exception.
                WriteLog(ex, pRow_ReservationID, LogType.System);
                throw new Exception("Could not load reservation", ex);
            }
            return true;
        }

        /// <summary>
        /// The booking channel a sync type talks to. BookingSuite sends through Booking.com;
        /// every sync type has one.
        /// </summary>
        public static int GetChannelID(SyncType pSyncType)
        {
            // BookingCom and BookingSuite both give 84. Each named member has a case, so only a
            // value cast from an int outside the enum reaches the -1 below.
            switch (pSyncType)
            {
                case SyncType.In1: return (int)SdlDB.ChannelID.In1;
                case SyncType.eRes: return (int)SdlDB.ChannelID.eRes;
                case SyncType.Agoda: return (int)SdlDB.ChannelID.Agoda;
                case SyncType.Staah: return (int)SdlDB.ChannelID.Staah;
                case SyncType.SiteMinder: return (int)SdlDB.ChannelID.SiteMinder;
                case SyncType.BookingCom:
                case SyncType.BookingSuite: return (int)SdlDB.ChannelID.BookingCom;
                case SyncType.NBridge: return (int)SdlDB.ChannelID.NBridge;
                case SyncType.Expedia: return (int)SdlDB.ChannelID.Expedia;
                case SyncType.TripAdvisor: return (int)SdlDB.ChannelID.TripAdvisor;
                case SyncType.Sabre: return (int)SdlDB.ChannelID.Sabre;
                case SyncType.MyAllocator: return (int)SdlDB.ChannelID.MyAllocator;
                case SyncType.HostelWorld: return (int)SdlDB.ChannelID.HostelWorld;
            }
            return -1;
        }

        /// <summary>The SdReservations column that holds when a reservation was last sent to the sync type's channel.</summary>
        private static string UploadedColumn(SyncType pSyncType)
        {
            // The column name is built from the enum member's name, for example SyncType.Expedia
            // gives "UploadedExpedia" and BookingSuite gives "UploadedBookingCom". Renaming a
            // member therefore changes the SQL column used.
            return "Uploaded" + (pSyncType == SyncType.BookingSuite ? SyncType.BookingCom : pSyncType);
        }

        /// <summary>
        /// Marks the product's reservations that touch the dates from pStartDate to pEndDate to be
        /// sent to the channel again (the SQL minimum date is the "send again" mark), so the
        /// channel gets the room's availability of those dates anew.
        /// </summary>
        public static bool UpdateAvail(DateTime pStartDate, DateTime pEndDate, int pProductID, int pVenueID, SyncType pSyncType)
        {
            // Non-positive product or venue IDs return false without touching the database.
            if (pProductID <= 0 || pVenueID <= 0)
                return false;
            string lColumn = UploadedColumn(pSyncType);
            try
            {
                // The overlap test is inclusive at both ends. With a start on the 10th and an end
                // on the 12th, a stay from the 8th to the 10th matches, and so does one from the
                // 12th to the 15th.
                using (SqlConnection lSqlConn = newConnection())
                using (SqlCommand lSqlComm = new SqlCommand("UPDATE SdReservations SET " + lColumn + "=@Again WHERE VenueID=@VenueID AND ProductID=@ProductID " +
                    "AND DateArrival <= @EndDate AND DateDeparture >= @StartDate", lSqlConn))
                {
                    // This is the same value getReservations2 binds to @Again, so rows written
                    // here pass its send-again test.
                    lSqlComm.Parameters.Add("@Again", SqlDbType.DateTime).Value = SqlDateTime.MinValue.Value;
                    lSqlComm.Parameters.Add("@VenueID", SqlDbType.Int).Value = pVenueID;
                    lSqlComm.Parameters.Add("@ProductID", SqlDbType.Int).Value = pProductID;
                    // Only the date parts are compared; time parts of the arguments are dropped.
                    lSqlComm.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pStartDate.Date;
                    lSqlComm.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pEndDate.Date;
                    lSqlConn.Open();
                    // False also covers the ordinary case where no stay overlaps the span, not
                    // just a failure.
                    return lSqlComm.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex, pVenueID, LogType.System);
                throw new Exception("Could not update availability", ex);
            }
        }

        /// <summary>
        /// The stays of the given rooms that the channel must be told of: all active ones, or with
        /// pCheckWebUpdated only those not yet sent, marked to be sent again, or saved after they
        /// were sent.
        /// </summary>
        public static List<availStruct> getReservations2(int pVenueID, bool pCheckWebUpdated, SyncType pSyncType, List<int> pProductIDs)
        {
            // Bad input gives an empty list, never null, and runs no query.
            List<availStruct> lAvail = new List<availStruct>();
            if (pVenueID <= 0 || ListIsNullOrEmpty(pProductIDs))
                return lAvail;
            string lColumn = UploadedColumn(pSyncType);
            // Each product ID gets its own parameter, so [5, 9] produces "IN
            // (@Product0,@Product1)". Rows with the Failed status (12) are always left out.
            string lSql = "SELECT Row_ReservationID,ProductID,DateArrival,DateDeparture,IsActive,NoShow FROM SdReservations WITH (NOLOCK) WHERE VenueID=@VenueID AND ProductID IN (" +
                string.Join(",", pProductIDs.Select((id, i) => "@Product" + i)) + ") AND ReservationStatusID <> @Failed";
            // A row passes when the channel column is NULL (never sent), holds the minimum date
            // that UpdateAvail writes (send again), or is older than LastSaved (changed after it
            // was sent). Without this filter every non-failed row of the rooms is returned.
            if (pCheckWebUpdated)
                lSql += " AND (" + lColumn + " IS NULL OR " + lColumn + "=@Again OR " + lColumn + " < LastSaved)";
            try
            {
                using (SqlConnection lSqlConn = newConnection())
                using (SqlCommand lSqlComm = new SqlCommand(lSql, lSqlConn))
                {
                    lSqlComm.Parameters.Add("@VenueID", SqlDbType.Int).Value = pVenueID;
                    // @Again is bound even when the filter above is off; an unused parameter does
                    // not stop the command.
                    lSqlComm.Parameters.Add("@Again", SqlDbType.DateTime).Value = SqlDateTime.MinValue.Value;
                    lSqlComm.Parameters.Add("@Failed", SqlDbType.Int).Value = (int)SdReservationStatus.Failed;
                    for (int i = 0; i < pProductIDs.Count; i++)
                        lSqlComm.Parameters.Add("@Product" + i, SqlDbType.Int).Value = pProductIDs[i];
                    lSqlConn.Open();
                    // There is no ORDER BY, so rows come back in whatever order the server returns
                    // them. IsActive and NoShow are not filtered in SQL; they are carried in each
                    // entry for the caller to weigh, with a NULL IsActive read as active.
                    using (SqlDataReader lRead = lSqlComm.ExecuteReader())
                        while (lRead.Read())
                            lAvail.Add(new availStruct
                            {
                                Row_ReservationID = SQLGetId(lRead, 0),
                                ProductID = SQLGetId(lRead, 1),
                                DateArrival = SQLGetDateTime(lRead[2]),
                                DateDeparture = SQLGetDateTime(lRead[3]),
                                IsActive = lRead.IsDBNull(4) || lRead.GetBoolean(4),
                                NoShow = SQLGetBoolean(lRead, 5)
                            });
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex, pVenueID, LogType.System);
                throw new Exception("Could not get reservations", ex);
            }
            return lAvail;
        }
    }

    /// <summary>One stay in a room, as the channels' availability needs it.</summary>
    [Serializable]
    public struct availStruct
    {
        public int Row_ReservationID;
        public int ProductID;
        public DateTime DateArrival;
        public DateTime DateDeparture;
        public bool IsActive;
        public bool NoShow;
    }

    /// <summary>The commission of one reservation.</summary>
    public struct CommDetails
    {
        public bool CommissionDeducted;
        public float CommissionPerc;
        public decimal CommissionAmount;
    }
}
