/*
 * Reads and writes, per venue and sales channel, the room code and hotel code that each room type
 * carries for that channel, plus the rate code stored for each rate and room type pair. The
 * channel ID picks which pair of SdRoomTypes columns is used, through the two switch methods; a
 * channel with no mapping makes loads return an empty list and saves do nothing. LoadAll runs a
 * room-type query, then a rate query for the room types it found, and attaches the matching rates
 * to each room. SaveRooms first blanks the channel's code columns for the whole venue, then writes
 * each room's codes and replaces its rate codes.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace LANREVO
{
    /// <summary>
    /// One room type of one venue as seen by one channel: its ID and name, the number of rooms
    /// counted for the channel, the channel's room and hotel codes, and the rates offered for it.
    /// </summary>
    [Serializable()]
    public class RoomSetup
    {
        /// <summary>
        /// Value type, so reading an element of a List&lt;Rate&gt; gives a copy; LoadAll builds a
        /// new Rate rather than editing the items it reads.
        /// </summary>
        public struct Rate
        {
            /// <summary>
            /// Key used to delete and reinsert the SxRateCodes row on save; rates with a value of
            /// zero or less are skipped there.
            /// </summary>
            public int RateNameID;
            public string RoomName;
            public string RoomCode;
            public string RateName;
            public string RateCode;
            /// <summary>
            /// Set only by the venue-wide rate query, where it is used to hand each rate to the
            /// room type it belongs to.
            /// </summary>
            public int ProductTypeID;
        }
        #region Initiate Data

        #region Room Setup
        private int mVenueID;
        private int mChannelID;
        private int mProductTypeID;
        private string mProductTypeName;
        /// <summary>
        /// Number of SdRooms rows of this type that the load query counts for the channel.
        /// </summary>
        private int mRoomCount;
        /// <summary>
        /// Read from the channel's own room-code column, whose name comes from
        /// get_SdRoomTypes_RoomCode.
        /// </summary>
        private string mRoomCode;
        private string mHotelCode;
        /// <summary>
        /// Never null after construction; saveRoomSetupRates walks this list inside a single
        /// transaction.
        /// </summary>
        private List<Rate> mRates;
        #endregion

        public int VenueID
        {
            get { return mVenueID; }
            set { mVenueID = value; }
        }
        public int ChannelID
        {
            get { return mChannelID; }
            set { mChannelID = value; }
        }
        public int ProductTypeID
        {
            get { return mProductTypeID; }
            set { mProductTypeID = value; }
        }
        public string ProductTypeName
        {
            get { return mProductTypeName; }
            set { mProductTypeName = value; }
        }
        public int RoomCount
        {
            get { return mRoomCount; }
            set { mRoomCount = value; }
        }
        public string RoomCode
        {
            get { return mRoomCode; }
            set { mRoomCode = value; }
        }
        public string HotelCode
        {
            get { return mHotelCode; }
            set { mHotelCode = value; }
        }
        public List<Rate> Rates
        {
            get { return mRates; }
            set { mRates = value; }
        }

        /// <summary>
        /// Every instance starts from the defaults in initNew, so Rates is always an empty list
        /// rather than null.
        /// </summary>
        public RoomSetup()
        {
            initNew();
        }
        private void initNew()
        {
            #region Room Setup
            // IDs of -1 mean unset; the save methods reject any ID of zero or less, so an
            // untouched instance is never written.
            mVenueID = -1;
            mChannelID = -1;
            mProductTypeID = -1;
            mProductTypeName = "";
            mRoomCount = 0;
            mRoomCode = "";
            mHotelCode = "";
            mRates = new List<Rate>();
            #endregion
        }
        #endregion

        #region Load
        /// <summary>
        /// Returns one RoomSetup per room type of the venue that has rooms open to the channel,
        /// each filled with its channel codes and rates. It returns an empty list when the venue ID
        /// is not positive or the channel has no code columns. Errors are logged and rethrown
        /// wrapped.
        /// </summary>
        internal static List<RoomSetup> LoadAll(int pVenueID, int pChannelID)
        {
            List<RoomSetup> roomsResult = new List<RoomSetup>();
            // rooms gathers the raw query rows; roomsResult receives fresh copies with rates
            // attached, and it is what the method returns.
            List<RoomSetup> rooms = new List<RoomSetup>();
            if (pVenueID <= 0) return rooms;
            string RoomCode = get_SdRoomTypes_RoomCode(pChannelID);
            string HotelCode = get_SdRoomTypes_HotelCode(pChannelID);
            // An unmapped channel gives an empty column name, which would leave a bare comma in
            // the SELECT, so it stops here.
            if (String.IsNullOrEmpty(RoomCode)) return rooms;
            if (String.IsNullOrEmpty(HotelCode)) return rooms;
            // A room counts when its ProductID is listed in SxChannelRooms for this venue and
            // channel, or when the channel has no SxChannelRooms rows for the venue at all, in
            // which case every room counts. The same test limits which room types are listed. The
            // two channel columns are named directly in the SELECT list and appear as columns 3
            // and 4.
            String Sql = "" +
            "SELECT " +
            "        ProductTypeID " +
            "       ,ProductTypeName " +
            "       ,(SELECT COUNT(*) FROM SdRooms P (NOLOCK) WHERE P.ProductTypeID=SdRoomTypes.ProductTypeID AND P.VenueID=SdRoomTypes.VenueID AND (P.ProductID IN (SELECT SxChannelRooms.ProductID FROM SxChannelRooms (NOLOCK) WHERE SxChannelRooms.VenueID=" + pVenueID.ToString() + " AND SxChannelRooms.ChannelID=" + pChannelID.ToString() + ") OR ((SELECT COUNT(*) FROM SxChannelRooms (NOLOCK) WHERE SxChannelRooms.VenueID=" + pVenueID.ToString() + " AND SxChannelRooms.ChannelID=" + pChannelID.ToString() + ") = 0))) AS RoomCount " +
            "       ," + RoomCode +
            "       ," + HotelCode +
            " FROM SdRoomTypes (NOLOCK) WHERE VenueID=" + pVenueID.ToString() + " AND ProductTypeID IN (SELECT ProductTypeID FROM SdRooms (NOLOCK) WHERE SdRooms.VenueID=" + pVenueID.ToString() + " AND (SdRooms.ProductID IN (SELECT SxChannelRooms.ProductID FROM SxChannelRooms (NOLOCK) WHERE SxChannelRooms.VenueID=" + pVenueID.ToString() + " AND SxChannelRooms.ChannelID=" + pChannelID.ToString() + ") OR ((SELECT COUNT(*) FROM SxChannelRooms (NOLOCK) WHERE SxChannelRooms.VenueID=" + pVenueID.ToString() + " AND SxChannelRooms.ChannelID=" + pChannelID.ToString() + ") = 0))) ORDER BY DisplaySequence, ProductTypeID";
            try
            {
                List<int> prodTypes = new List<int>();
                using (System.Data.SqlClient.SqlConnection Conn = SdlDB.newConnection())
                {
                    Conn.Open();
                    using (System.Data.SqlClient.SqlCommand Cmd = new System.Data.SqlClient.SqlCommand(Sql, Conn))
                    {
                        using (System.Data.SqlClient.SqlDataReader R = Cmd.ExecuteReader())
                        {
                            if (R.HasRows)
                            {
                                while (R.Read())
                                {
                                    RoomSetup room = new RoomSetup();

                                    room.VenueID = pVenueID;
                                    room.ChannelID = pChannelID;
                                    room.ProductTypeID = SdlDB.SQLGetId(R, 0);
                                    room.ProductTypeName = SdlDB.SQLGetString(R, 1);
                                    room.RoomCount = SdlDB.SQLGetId(R, 2);
                                    room.RoomCode = SdlDB.SQLGetString(R, 3);
                                    room.HotelCode = SdlDB.SQLGetString(R, 4);
                                    // Only positive IDs go into the rate query's IN list, so rows
                                    // with a missing type ID get no rates.
                                    if (room.ProductTypeID > 0) prodTypes.Add(room.ProductTypeID);
                                    rooms.Add(room);
                                }
                            }
                        }
                    }
                }

                List<Rate> rates = new List<Rate>();
                // This is a second connection, opened after the reader above is closed; it fetches
                // rates for all collected types at once rather than one query per room.
                rates = getProductTypeRates(pChannelID, pVenueID, prodTypes);
                if (rooms != null && rooms.Count > 0)
                {
                    // Example: rooms with types 3 and 7 and rates tagged 3, 7, 7 give room 3 one
                    // rate and room 7 two rates; a rate whose type matches no room is dropped.
                    for (int i = 0; i < rooms.Count; i++)
                    {
                        RoomSetup RecordAdd = new RoomSetup();

                        RecordAdd.VenueID = pVenueID;
                        RecordAdd.ChannelID = pChannelID;
                        RecordAdd.ProductTypeID = rooms[i].ProductTypeID;
                        RecordAdd.ProductTypeName = rooms[i].mProductTypeName;
                        RecordAdd.RoomCount = rooms[i].RoomCount;
                        RecordAdd.RoomCode = rooms[i].RoomCode;
                        RecordAdd.HotelCode = rooms[i].HotelCode;
                        RecordAdd.Rates = new List<Rate>();
                        if (rates != null && rates.Count > 0)
                        {
                            for (int j = 0; j < rates.Count; j++)
                            {
                                if (rates[j].ProductTypeID == rooms[i].ProductTypeID)
                                {
                                    // The copy takes its RoomCode and RoomName from the room; its
                                    // ProductTypeID is not copied and stays 0.
                                    Rate rateadd = new RoomSetup.Rate();
                                    rateadd.RateCode = rates[j].RateCode;
                                    rateadd.RateName = rates[j].RateName;
                                    rateadd.RateNameID = rates[j].RateNameID;
                                    rateadd.RoomCode = rooms[i].RoomCode;
                                    rateadd.RoomName = rooms[i].ProductTypeName;
                                    RecordAdd.Rates.Add(rateadd);
                                }
                            }
                        }
                        roomsResult.Add(RecordAdd);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs against the venue, then throws a generic exception that keeps the original
                // as InnerException.
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Error - Could not Load RoomSetup",ex);
            }

            return roomsResult; 
        }
        /// <summary>
        /// Maps a channel ID to the name of its hotel-code column in SdRoomTypes. Any ID not listed
        /// returns an empty string, which every caller treats as an unsupported channel.
        /// </summary>
        private static string get_SdRoomTypes_HotelCode(int pChannelID)
        {
            string Result = "";
            switch (pChannelID)
            {
                case 293:
                    Result = "AgodaHotelCode";
                    break;
                case 84:
                    Result = "BookingComHotelCode";
                    break;
                case 12:
                    Result = "eResHotelCode";
                    break;
                case 157:
                    Result = "ExpediaHotelCode";
                    break;
                case 512:
                    Result = "HostelWorldHotelCode";
                    break;
                case 11:
                    Result = "In1HotelCode";
                    break;
                case 492:
                    Result = "MyAllocatorHotelCode";
                    break;
                case 156:
                    Result = "NBridgeHotelCode";
                    break;
                case 493:
                    Result = "SabreHotelCode";
                    break;
                case 52:
                    Result = "SiteMinderHotelCode";
                    break;
                case 42:
                    Result = "StaahHotelCode";
                    break;
                case 494:
                    Result = "TripAdvisorHotelCode";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Same channel list as the hotel-code mapping, returning the room-code column name; the
        /// two must stay in step because callers check both.
        /// </summary>
        private static string get_SdRoomTypes_RoomCode(int pChannelID)
        {
            string Result = "";
            switch (pChannelID)
            {
                case 293:
                    Result = "AgodaRoomCode";
                    break;
                case 84:
                    Result = "BookingComRoomCode";
                    break;
                case 12:
                    Result = "eResRoomCode";
                    break;
                case 157:
                    Result = "ExpediaRoomCode";
                    break;
                case 512:
                    Result = "HostelWorldRoomCode";
                    break;
                case 11:
                    Result = "In1RoomCode";
                    break;
                case 492:
                    Result = "MyAllocatorRoomCode";
                    break;
                case 156:
                    Result = "NBridgeRoomCode";
                    break;
                case 493:
                    Result = "SabreRoomCode";
                    break;
                case 52:
                    Result = "SiteMinderRoomCode";
                    break;
                case 42:
                    Result = "StaahRoomCode";
                    break;
                case 494:
                    Result = "TripAdvisorRoomCode";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Loads every rate the channel offers at the venue, paired with each requested room type
        /// and that pair's rate code, if any. A null or empty type list means no type filter, so
        /// all room types of the venue are paired.
        /// </summary>
        private static List<Rate> getProductTypeRates(int pChannelID, int pVenueID, List<int> pProdTypeIDs)
        {
            List<Rate> rateslist = new List<Rate>();
            // The join matches on VenueID alone, so each channel rate is crossed with each room
            // type of the venue. The subquery then picks the SxRateCodes code for that rate,
            // channel and type, giving NULL when none is stored.
            String Sql = " SELECT Rate.RateNameID, Rate.RateName,(SELECT RateCode FROM SxRateCodes (NOLOCK) WHERE Rate.RateNameID=SxRateCodes.RateNameID AND SxRateCodes.VenueID=" + pVenueID.ToString() + " AND SxRateCodes.ChannelID=" + pChannelID.ToString() + " AND SxRateCodes.ProductTypeID=SdRoomTypes.ProductTypeID),SdRoomTypes.ProductTypeID FROM SxChannelRates (NOLOCK) AS Rate INNER JOIN SdRoomTypes (NOLOCK) ON SdRoomTypes.VenueID = Rate.VenueID WHERE Rate.VenueID=" + pVenueID.ToString() + " AND Rate.ChannelID=" + pChannelID.ToString();
            // Example: IDs [3, 7] append " AND SdRoomTypes.ProductTypeID IN ( 3 , 7 )".
            if (pProdTypeIDs != null && pProdTypeIDs.Count > 0)
            {
                Sql += " AND SdRoomTypes.ProductTypeID IN ( ";
                for(int i = 0; i < pProdTypeIDs.Count; i++)
                {
                    if (i > 0) Sql += " , ";
                    Sql += pProdTypeIDs[i].ToString();
                }
                Sql += " )";
            }
            // Grouping on type and rate collapses duplicate rows from the cross join to one row
            // per type and rate pair.
            Sql+= "GROUP BY SdRoomTypes.ProductTypeID,Rate.RateNameID,Rate.RateName,Rate.ChannelID";

            try
            {
                using (System.Data.SqlClient.SqlConnection Conn = SdlDB.newConnection())
                {
                    Conn.Open();
                    using (System.Data.SqlClient.SqlCommand Cmd = new System.Data.SqlClient.SqlCommand(Sql, Conn))
                    {
                        using (System.Data.SqlClient.SqlDataReader R = Cmd.ExecuteReader())
                        {
                            if (R.HasRows)
                            {
                                while (R.Read())
                                {
                                    Rate rate = new Rate();
                                    rate.RateNameID = SdlDB.SQLGetId(R, 0);
                                    rate.RateName = SdlDB.SQLGetString(R, 1);
                                    // The code column is NULL for pairs with no stored rate code;
                                    // what it becomes here depends on SdlDB.SQLGetString.
                                    rate.RateCode = SdlDB.SQLGetString(R, 2);
                                    rate.ProductTypeID = SdlDB.SQLGetId(R, 3);
                                    rateslist.Add(rate);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Error - Could not get rates", ex);
            }

            return rateslist;
        }

        /// <summary>
        /// Single-room form: loads the channel's rates for one room type, with that room's code and
        /// name copied into each rate. ProductTypeID is left unset on the results.
        /// </summary>
        private static List<Rate> getProductTypeRates(RoomSetup pRoom, int pChannelID, int pVenueID)
        {
            List<Rate> rateslist = new List<Rate>();
            // No join is used here; the room's type ID is written straight into the rate-code
            // subquery.
            String Sql = " SELECT Rate.RateNameID, Rate.RateName,(SELECT RateCode FROM SxRateCodes WHERE Rate.RateNameID=SxRateCodes.RateNameID AND SxRateCodes.VenueID=" + pVenueID.ToString() + " AND SxRateCodes.ChannelID=" + pChannelID.ToString() + " AND SxRateCodes.ProductTypeID=" + pRoom.ProductTypeID.ToString() + ") FROM SxChannelRates AS Rate WHERE Rate.VenueID=" + pVenueID.ToString() + " AND Rate.ChannelID=" + pChannelID.ToString();
            try
            {
                using (System.Data.SqlClient.SqlConnection Conn = SdlDB.newConnection())
                {
                    Conn.Open();
                    using (System.Data.SqlClient.SqlCommand Cmd = new System.Data.SqlClient.SqlCommand(Sql, Conn))
                    {
                        using (System.Data.SqlClient.SqlDataReader R = Cmd.ExecuteReader())
                        {
                            if (R.HasRows)
                            {
                                while (R.Read())
                                {
                                    Rate rate = new Rate();
                                    rate.RateNameID = SdlDB.SQLGetId(R, 0);
                                    rate.RateName = SdlDB.SQLGetString(R, 1);
                                    rate.RateCode = SdlDB.SQLGetString(R, 2);
                                    rate.RoomName = pRoom.ProductTypeName;
                                    rate.RoomCode = pRoom.RoomCode;
                                    rateslist.Add(rate);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pRoom.VenueID, SdlDB.LogType.System);
                throw new Exception("Error - Could not get rates", ex);
            }
            return rateslist;
        }
        #endregion

        #region Save
        /// <summary>
        /// Returns false only for a null or empty list; otherwise it returns true, even when single
        /// rooms are skipped. All rooms are assumed to share the first room's venue and channel,
        /// since only that pair is reset.
        /// </summary>
        internal static bool SaveRooms(List<RoomSetup> pRooms)
        {
            if (pRooms == null || pRooms.Count <= 0) return false;

            // Runs before any room is written, so room types missing from the list end with
            // blanked codes for this channel, and listed ones get new values.
            resetRoomCodes(pRooms[0].VenueID, pRooms[0].ChannelID);
            foreach (RoomSetup rm in pRooms)
            {
                // Rates are written only when the product step returns true. That step returns
                // true for rooms without a valid type or venue, but saveRoomSetupRates rejects
                // those same rooms, so nothing is written for them.
                if (saveRoomSetupProduct(rm))
                {
                    saveRoomSetupRates(rm);
                }
            }
            return true;
        }
        /// <summary>
        /// Writes one room's channel codes into its SdRoomTypes row and records a log entry. It
        /// returns true with no write for a null room or invalid IDs, false for an unmapped
        /// channel, and otherwise true after the update.
        /// </summary>
        private static bool saveRoomSetupProduct(RoomSetup pRoom)
        {
            if (pRoom == null ||
                pRoom.ProductTypeID <= 0 ||
                pRoom.VenueID <= 0) return true;
            string RoomCode = get_SdRoomTypes_RoomCode(pRoom.ChannelID);
            string HotelCode = get_SdRoomTypes_HotelCode(pRoom.ChannelID);
            if (String.IsNullOrEmpty(RoomCode)) return false;
            if (String.IsNullOrEmpty(HotelCode)) return false;
            String Sql;
            List<LordaliaLogs> SRSIntegratorLogs = new List<LordaliaLogs>();
            try
            {
                // Column names come only from the fixed switch tables; the code values and keys
                // are passed as parameters.
                Sql = "UPDATE SdRoomTypes SET " +
                            RoomCode + "=@RoomCode, " +
                            HotelCode + "=@HotelCode " +
                            "WHERE ProductTypeID=@ProductTypeID AND VenueID=@VenueID";
                using (System.Data.SqlClient.SqlConnection Conn = SdlDB.newConnection())
                {

                    Conn.Open();
                    using (System.Data.SqlClient.SqlCommand Cmd = new System.Data.SqlClient.SqlCommand(Sql, Conn))
                    {
                        Cmd.Parameters.Add("@RoomCode", System.Data.SqlDbType.VarChar).Value = SdlDB.setStringPar(pRoom.RoomCode, true);
                        Cmd.Parameters.Add("@HotelCode", System.Data.SqlDbType.VarChar).Value = SdlDB.setStringPar(pRoom.HotelCode, true);
                        Cmd.Parameters.Add("@ProductTypeID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pRoom.ProductTypeID);
                        Cmd.Parameters.Add("@VenueID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pRoom.VenueID);
                        Cmd.ExecuteNonQuery();
                    }
                }
                // The log is built and saved only after the update succeeds; a failure here is
                // caught below and reported as a product save error.
                LordaliaLogs.AddLogData(ref SRSIntegratorLogs, pRoom);
                LordaliaLogs.SaveSRSIntegratorLogs(SRSIntegratorLogs, DateTime.Now);
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pRoom.VenueID, SdlDB.LogType.System);
                throw new Exception("Error saving RoomSetup Products", ex);
            }
            return true;
        }
        /// <summary>
        /// Sets this channel's room and hotel code columns, on every room type of the venue, to the
        /// value SdlDB.setStringPar gives for null. Returns false for a venue ID of zero or less or
        /// an unmapped channel.
        /// </summary>
        private static bool  resetRoomCodes(int pVenueID, int pChannelID)
        {
            if (pVenueID <= 0) return false;
            string RoomCode = get_SdRoomTypes_RoomCode(pChannelID);
            string HotelCode = get_SdRoomTypes_HotelCode(pChannelID);
            if (String.IsNullOrEmpty(RoomCode)) return false;
            if (String.IsNullOrEmpty(HotelCode)) return false;

            try
            {
                // The WHERE clause has no ProductTypeID, so every room type of the venue is
                // updated in one statement.
                string Sql = "UPDATE SdRoomTypes SET " +
                            RoomCode + "=@RoomCode, " +
                            HotelCode + "=@HotelCode " +
                            "WHERE VenueID=@VenueID";
                using (System.Data.SqlClient.SqlConnection Conn = SdlDB.newConnection())
                {

                    Conn.Open();
                    using (System.Data.SqlClient.SqlCommand Cmd = new System.Data.SqlClient.SqlCommand(Sql, Conn))
                    {
                        Cmd.Parameters.Add("@RoomCode", System.Data.SqlDbType.VarChar).Value = SdlDB.setStringPar(null, true);
                        Cmd.Parameters.Add("@HotelCode", System.Data.SqlDbType.VarChar).Value = SdlDB.setStringPar(null, true);
                        Cmd.Parameters.Add("@VenueID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pVenueID);
                        Cmd.ExecuteNonQuery();
                    }
                }

            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Error saving RoomSetup Products", ex);
            }
            return true;
        }
        /// <summary>
        /// Replaces the stored rate code for each of the room's rates in one transaction, so either
        /// all rates change or none do. It returns silently for a null room or any non-positive
        /// type, venue or channel ID.
        /// </summary>
        private static void saveRoomSetupRates(RoomSetup pRoom)
        {
            if (pRoom == null ||
                pRoom.ProductTypeID <= 0 ||
                pRoom.VenueID <= 0 ||
                pRoom.ChannelID <= 0) return;

            // Declared outside the inner try so the catch can roll back; it stays null if Open or
            // BeginTransaction fails.
            System.Data.SqlClient.SqlTransaction objTrans = null;
            List<LordaliaLogs> SRSIntegratorLogs = new List<LordaliaLogs>();
            try
            {
                using (System.Data.SqlClient.SqlConnection Conn = SdlDB.newConnection())
                {
                    try
                    {
                        Conn.Open();
                        objTrans = Conn.BeginTransaction();
                        foreach (Rate rtr in pRoom.Rates)
                        {
                            if (rtr.RateNameID > 0)
                            {
                                // The old row is always deleted first, so a rate with an empty
                                // RateCode ends with no stored code, and a filled one never leaves
                                // a duplicate row.
                                new System.Data.SqlClient.SqlCommand("DELETE FROM SxRateCodes WHERE VenueID=" + pRoom.VenueID.ToString() + " AND ChannelID=" + pRoom.ChannelID.ToString() + " AND RateNameID=" + rtr.RateNameID.ToString() + " AND ProductTypeID=" + pRoom.ProductTypeID.ToString(), Conn)
                                {
                                    Transaction = objTrans
                                }.ExecuteNonQuery();

                                // Example: a RateCode of "" deletes only; a non-empty code deletes
                                // and then inserts the new value.
                                if (!String.IsNullOrEmpty(rtr.RateCode))
                                {
                                    using (System.Data.SqlClient.SqlCommand InsCmd = new System.Data.SqlClient.SqlCommand("INSERT INTO SxRateCodes (VenueID, ChannelID, RateNameID, ProductTypeID, RateCode)  VALUES( " + pRoom.VenueID.ToString() + "," + pRoom.ChannelID.ToString() + "," + rtr.RateNameID.ToString() + "," + pRoom.ProductTypeID.ToString() + ",@RateCode)", Conn))
                                    {
                                        InsCmd.Transaction = objTrans;
                                        InsCmd.Parameters.Add("@RateCode", System.Data.SqlDbType.VarChar).Value = rtr.RateCode;
                                        InsCmd.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                        // Nothing is visible to others until this commit; the log below is written
                        // only after it succeeds.
                        objTrans.Commit();
                    }
                    catch (Exception ex)
                    {
                        SdlDB.WriteLog(ex, pRoom.VenueID, SdlDB.LogType.System);
                        // Logs before rolling back, then rethrows with a fixed message that the
                        // outer catch recognises.
                        if (objTrans != null) objTrans.Rollback();
                        throw new Exception("Error saving RoomSetup Rates", ex);
                    }
                }
                // Logs the room together with its full rate list, including rates skipped because
                // their RateNameID was not positive.
                LordaliaLogs.AddLogData(ref SRSIntegratorLogs, pRoom, pRoom.Rates);
                LordaliaLogs.SaveSRSIntegratorLogs(SRSIntegratorLogs, DateTime.Now);
            }
            catch (Exception ex)
            {
                // An exception already logged by the inner catch carries this exact message, so it
                // is not logged twice. Logging failures are logged here, and every error leaves
                // wrapped in the same message.
                if (ex.Message != "Error saving RoomSetup Rates")
                    SdlDB.WriteLog(ex, pRoom.VenueID, SdlDB.LogType.System);
                throw new Exception("Error saving RoomSetup Rates", ex);
            }
        }
        #endregion
    }
}
