/*
 * Reads a venue's rooms from the SdRooms table through a connection from SdlDB. LoadAll builds its
 * SELECT from optional pieces and maps each row by column position. getProductID and
 * GetProductTypeID both hand their query to readID, which returns one number or -1. LoadAll and
 * getProductID append the same ChannelRoomsFilter text, which needs the @VenueID and @ChannelID
 * parameters on the command. Every database failure is logged under the venue and rethrown wrapped
 * in a new exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LANREVO
{
    /// <summary>A room (product) of a venue in the central database (SdRooms).</summary>
    [Serializable]
    public class SdlRoom
    {
        public int RoomID { get; set; }
        public int RoomTypeID { get; set; }
        public int ProductID { get; set; }
        public int ProductTypeID { get; set; }
        public int VenueID { get; set; }
        public int DispSequence { get; set; }
        public string ProductName { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// A venue's rooms in display order. With a channel, only the rooms linked to it in
        /// SxChannelRooms, or all rooms when the channel has none linked; with pOrdered the rooms
        /// come in display order.
        /// </summary>
        public static SdlRoom[] LoadAll(int pVenueID, int pChannelID, bool pOrdered)
        {
            List<SdlRoom> lRooms = new List<SdlRoom>();
            // NOLOCK lets the read go ahead without waiting on locks held by other sessions, at
            // the cost of possibly seeing uncommitted rows.
            string lSql = "SELECT RoomID,RoomTypeID,ProductID,ProductTypeID,VenueID,DispSequence,ProductName,Description FROM SdRooms WITH (NOLOCK) WHERE VenueID=@VenueID";
            // A channel ID of zero or less skips the filter and returns every room of the venue.
            if (pChannelID > 0)
                lSql += ChannelRoomsFilter;
            // ProductID breaks ties between rooms that share a DispSequence; without pOrdered the
            // rows come in the server's order.
            if (pOrdered)
                lSql += " ORDER BY DispSequence, ProductID";
            try
            {
                using (SqlConnection lConn = SdlDB.newConnection())
                using (SqlCommand lCmd = new SqlCommand(lSql, lConn))
                {
                    lCmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = pVenueID;
                    // This parameter is added even when the filter was not appended; the statement
                    // then does not use it.
                    lCmd.Parameters.Add("@ChannelID", SqlDbType.Int).Value = pChannelID;
                    lConn.Open();
                    // The indexes 0 to 7 below follow the SELECT list, so both must change
                    // together.
                    using (SqlDataReader r = lCmd.ExecuteReader())
                        while (r.Read())
                            lRooms.Add(new SdlRoom
                            {
                                RoomID = SdlDB.SQLGetId(r, 0), RoomTypeID = SdlDB.SQLGetId(r, 1), ProductID = SdlDB.SQLGetId(r, 2), ProductTypeID = SdlDB.SQLGetId(r, 3),
                                VenueID = SdlDB.SQLGetId(r, 4), DispSequence = SdlDB.SQLGetId(r, 5), ProductName = SdlDB.SQLGetString(r, 6), Description = SdlDB.SQLGetString(r, 7)
                            });
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not load rooms", ex);
            }
            return lRooms.ToArray();
        }

        /// <summary>
        /// A room passes when its product is linked to the channel at this venue, or when the
        /// channel has no links there at all. Example: if channel 5 is linked to products 10 and
        /// 12, only those two rooms are kept; if the channel has no rows in SxChannelRooms, the
        /// count is 0 and the second test holds for every room.
        /// </summary>
        private const string ChannelRoomsFilter = " AND ((ProductID IN (SELECT X.ProductID FROM SxChannelRooms X WITH (NOLOCK) WHERE X.VenueID=@VenueID AND X.ChannelID=@ChannelID))" +
            " OR ((SELECT COUNT(*) FROM SxChannelRooms X WITH (NOLOCK) WHERE X.VenueID=@VenueID AND X.ChannelID=@ChannelID) <= 0))";

        /// <summary>The first room (in display order) of a room type that the channel sells; -1 when there is none.</summary>
        public static int getProductID(int pProductTypeID, int pVenueID, int pChannelID)
        {
            // This uses the same filter and ordering as LoadAll, so TOP 1 is the first matching
            // room that list would show.
            return readID("SELECT TOP 1 ProductID FROM SdRooms WITH (NOLOCK) WHERE VenueID=@VenueID AND ProductTypeID=@ID" + ChannelRoomsFilter + " ORDER BY DispSequence, ProductID",
                pVenueID, pProductTypeID, pChannelID);
        }

        /// <summary>The room type of a room; -1 when the room is not known.</summary>
        public static int GetProductTypeID(int pProductID, int pVenueID)
        {
            // There is no channel filter here, so the -1 channel is bound but unused.
            return readID("SELECT ProductTypeID FROM SdRooms WITH (NOLOCK) WHERE VenueID=@VenueID AND ProductID=@ID", pVenueID, pProductID, -1);
        }

        private static int readID(string pSql, int pVenueID, int pID, int pChannelID)
        {
            try
            {
                using (SqlConnection lConn = SdlDB.newConnection())
                using (SqlCommand lCmd = new SqlCommand(pSql, lConn))
                {
                    lCmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = pVenueID;
                    lCmd.Parameters.Add("@ID", SqlDbType.Int).Value = pID;
                    lCmd.Parameters.Add("@ChannelID", SqlDbType.Int).Value = pChannelID;
                    lConn.Open();
                    object lValue = lCmd.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches and DBNull when the column is
                    // NULL. Both become -1, so an unknown room and a NULL value give the same
                    // result.
                    return (lValue == null || lValue is DBNull) ? -1 : Convert.ToInt32(lValue);
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not load room", ex);
            }
        }
    }
}
