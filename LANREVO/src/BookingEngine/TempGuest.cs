/*
 * Keeps the guests and extra products linked to a provisional booking's rooms. TempGuest and
 * TempExtra each pass their own table and key column to TempItems, which does all the SQL. Save
 * inserts when the ID is not positive and keeps the returned key; otherwise it updates the row.
 * Load returns each row for a booking as three ints in the order key, RoomID, BookingID, and the
 * Load methods unpack them by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LANREVO.BookingEngine
{
    /// <summary>A guest of a provisional booking's room (BookingTempGuests).</summary>
    public class TempGuest
    {
        /// <summary>
        /// -1 marks an unsaved item; Save inserts while the ID is 0 or less.
        /// </summary>
        public int GuestID { get; set; } = -1;
        public int RoomID { get; set; } = -1;
        public int BookingID { get; set; } = -1;

        public bool Save()
        {
            // The ID is replaced by the command's result: the new key after an insert (for example
            // -1 becomes 57), or the same ID echoed by SELECT @ID after an update, whether or not
            // the update matched a row.
            GuestID = TempItems.Save("BookingTempGuests", "GuestID", GuestID, RoomID, BookingID);
            // Success means only that a positive ID came back.
            return GuestID > 0;
        }

        /// <summary>The guests of all rooms of a booking.</summary>
        public static List<TempGuest> LoadGuests(int pBookingID)
        {
            List<TempGuest> lGuests = new List<TempGuest>();
            // The query has no ORDER BY, so guests come back in whatever order the database
            // returns them.
            foreach (int[] lRow in TempItems.Load("BookingTempGuests", "GuestID", pBookingID))
                lGuests.Add(new TempGuest { GuestID = lRow[0], RoomID = lRow[1], BookingID = lRow[2] });
            return lGuests;
        }
    }

    /// <summary>An extra product of a provisional booking's room (BookingTempExtras).</summary>
    public class TempExtra
    {
        public int ExtraID { get; set; } = -1;
        public int RoomID { get; set; } = -1;
        public int BookingID { get; set; } = -1;

        public bool Save()
        {
            ExtraID = TempItems.Save("BookingTempExtras", "ExtraID", ExtraID, RoomID, BookingID);
            return ExtraID > 0;
        }

        /// <summary>The extras of all rooms of a booking.</summary>
        public static List<TempExtra> LoadExtras(int pBookingID)
        {
            List<TempExtra> lExtras = new List<TempExtra>();
            foreach (int[] lRow in TempItems.Load("BookingTempExtras", "ExtraID", pBookingID))
                lExtras.Add(new TempExtra { ExtraID = lRow[0], RoomID = lRow[1], BookingID = lRow[2] });
            return lExtras;
        }
    }

    /// <summary>The rows of a booking's guests or extras, each linked to its room and booking.</summary>
    internal static class TempItems
    {
        /// <summary>Inserts the row when pID is not set (returning its new ID), else updates it.</summary>
        internal static int Save(string pTable, string pKey, int pID, int pRoomID, int pBookingID)
        {
            // OUTPUT inserted.<key> makes the insert return the new key as a one-row result, so
            // both branches can be read with ExecuteScalar.
            string lSql = pID <= 0
                ? "INSERT INTO " + pTable + " (RoomID,BookingID) OUTPUT inserted." + pKey + " VALUES (@RoomID,@BookingID)"
                : "UPDATE " + pTable + " SET RoomID=@RoomID,BookingID=@BookingID WHERE " + pKey + "=@ID; SELECT @ID";
            using (SqlConnection lConn = SdlDB.newConnection())
            using (SqlCommand lCmd = new SqlCommand(lSql, lConn))
            {
                // @ID is sent on both branches; the insert text does not reference it.
                lCmd.Parameters.Add("@ID", SqlDbType.Int).Value = pID;
                lCmd.Parameters.Add("@RoomID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pRoomID);
                lCmd.Parameters.Add("@BookingID", SqlDbType.Int).Value = SdlDB.SQLSetIdParm(pBookingID);
                lConn.Open();
                // ExecuteScalar gives the first column of the first row: the output key on insert,
                // @ID on update.
                return Convert.ToInt32(lCmd.ExecuteScalar());
            }
        }

        internal static List<int[]> Load(string pTable, string pKey, int pBookingID)
        {
            List<int[]> lRows = new List<int[]>();
            using (SqlConnection lConn = SdlDB.newConnection())
            using (SqlCommand lCmd = new SqlCommand("SELECT " + pKey + ",RoomID,BookingID FROM " + pTable + " WHERE BookingID=@BookingID", lConn))
            {
                lCmd.Parameters.Add("@BookingID", SqlDbType.Int).Value = pBookingID;
                lConn.Open();
                using (SqlDataReader r = lCmd.ExecuteReader())
                    while (r.Read())
                        lRows.Add(new[] { SdlDB.SQLGetId(r, 0), SdlDB.SQLGetId(r, 1), SdlDB.SQLGetId(r, 2) });
            }
            return lRows;
        }
    }
}
