/*
 * Holds one room line of a temporary booking and stores it in BookingTempRooms along with the
 * room's guests and extras. Save needs a BookingID above zero, chooses INSERT or UPDATE by RoomID
 * and reads a new room's ID back. It then stamps RoomID and BookingID onto each TempGuest and
 * TempExtra and saves them. Load reads one row by RoomID, then fetches the booking's guests and
 * extras and keeps those belonging to this room. TempBooking.Save supplies BookingID by assigning
 * it to every room before calling Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace LANREVO.BookingEngine
{
    public class TempRoom
    {
        /// <summary>
        /// Leaves every ID at zero, so Save inserts a new row. Guests and Extras stay null, which
        /// the child savers treat as nothing to save.
        /// </summary>
        public TempRoom()
        {

        }

        /// <summary>
        /// A positive ID loads that row, but the Load result is discarded; a missing row leaves
        /// fields at zero or null with RoomID still zero.
        /// </summary>
        public TempRoom(int pRoomID)
        {
            if (pRoomID > 0)
                Load(pRoomID);
        }

        public int RoomID { get; set; }
        public int BookingID { get; set; }
        public int ProductID { get; set; }
        public int VenueID { get; set; }
        public DateTime DateArrive { get; set; }
        public DateTime DateDepart { get; set; }
        public int Adults { get; set; }
        public int Child1 { get; set; }
        public int Child2 { get; set; }
        public int Child3 { get; set; }
        public decimal Amount { get; set; }
        public decimal DepositAmount { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal AdultsAmount { get; set; }
        public decimal ChildrensAmount { get; set; }
        public int RateNameID { get; set; }

        /// <summary>
        /// Stays null unless a caller sets it or Load finds a BookingID; null and empty lists are
        /// both skipped on save.
        /// </summary>
        public List<TempGuest> Guests { get; set; }
        public List<TempExtra> Extras { get; set; }

        /// <summary>
        /// Returns true when the room row was written. Guest and extra save results do not change
        /// it, and database exceptions reach the caller.
        /// </summary>
        public bool Save()
        {
            if (BookingID <= 0)
                return false; // Room booking MUST be linked to a Main BOOKING !!

            bool saved = false;
            try
            {
                String vSql = String.Empty;
                if (RoomID <= 0)
                {
                    // RoomID is not an inserted column; the database assigns it and the OUTPUT
                    // clause hands it to ExecuteScalar below.
                    vSql = "INSERT INTO BookingTempRooms (" +
                                             "BookingID" +
                                             ",ProductID" +
                                             ",VenueID" +
                                             ",DateArrive" +
                                             ",DateDepart" +
                                             ",Adults" +
                                             ",Child1" +
                                             ",Child2" +
                                             ",Child3" +
                                             ",Amount" +
                                             ",DepositAmount" +
                                             ",DiscountAmount" +
                                             ",AdultsAmount" +
                                             ",ChildrensAmount" +
                                             ",RateNameID" +
                                             " ) OUTPUT inserted.RoomID VALUES ( @BookingID,@ProductID,@VenueID,@DateArrive,@DateDepart,@Adults,@Child1,@Child2,@Child3,@Amount,@DepositAmount,@DiscountAmount,@AdultsAmount,@ChildrensAmount,@RateNameID)";
                }
                else
                {
                    // The update also rewrites BookingID, so changing BookingID before saving
                    // moves the room row to another booking.
                    vSql = "UPDATE BookingTempRooms " +
                           "SET BookingID=@BookingID" +
                           ",ProductID=@ProductID" +
                           ",VenueID=@VenueID" +
                           ",DateArrive=@DateArrive" +
                           ",DateDepart=@DateDepart" +
                           ",Adults=@Adults" +
                           ",Child1=@Child1" +
                           ",Child2=@Child2" +
                           ",Child3=@Child3" +
                           ",Amount=@Amount" +
                           ",DepositAmount=@DepositAmount" +
                           ",DiscountAmount=@DiscountAmount" +
                           ",AdultsAmount=@AdultsAmount" +
                           ",ChildrensAmount=@ChildrensAmount" +
                           ",RateNameID=@RateNameID " +
                           "WHERE RoomID=@RoomID";
                }

                using (SqlConnection con = SdlDB.newConnection())
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand(vSql, con))
                    {
                        // RoomID is bound on both paths, even though the INSERT text has no
                        // @RoomID placeholder; a new room's unset ID is bound as NULL.
                        cmd.Parameters.Add("@RoomID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdParm(RoomID);
                        cmd.Parameters.Add("@BookingID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdStr(BookingID);
                        cmd.Parameters.Add("@ProductID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdStr(ProductID);
                        cmd.Parameters.Add("@VenueID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdStr(VenueID);
                        cmd.Parameters.Add("@DateArrive", System.Data.SqlDbType.DateTime).Value = SdlDB.SQLGetDateTime(DateArrive);
                        cmd.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = SdlDB.SQLGetDateTime(DateDepart);
                        cmd.Parameters.Add("@Adults", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdStr(Adults);
                        cmd.Parameters.Add("@Child1", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdStr(Child1);
                        cmd.Parameters.Add("@Child2", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdStr(Child2);
                        cmd.Parameters.Add("@Child3", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdStr(Child3);
                        // The five amounts are bound straight from the properties with no helper,
                        // so an unset amount is written as zero.
                        cmd.Parameters.Add("@Amount", System.Data.SqlDbType.Decimal).Value = Amount;
                        cmd.Parameters.Add("@DepositAmount", System.Data.SqlDbType.Decimal).Value = DepositAmount;
                        cmd.Parameters.Add("@DiscountAmount", System.Data.SqlDbType.Decimal).Value = DiscountAmount;
                        cmd.Parameters.Add("@AdultsAmount", System.Data.SqlDbType.Decimal).Value =AdultsAmount;
                        cmd.Parameters.Add("@ChildrensAmount", System.Data.SqlDbType.Decimal).Value = ChildrensAmount;
                        cmd.Parameters.Add("@RateNameID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdStr(RateNameID);

                        if (RoomID <= 0)
                        {
                            // Storing the returned ID switches later Save calls on this object to
                            // UPDATE and gives the children the ID they need.
                            RoomID = (int)cmd.ExecuteScalar();
                            saved = RoomID > 0;
                        }
                        else
                            saved = cmd.ExecuteNonQuery() > 0;
                        
                    }
                }
                if (saved)
                {
                    // Guests are saved before extras, and both only after the room has an ID,
                    // because each child receives RoomID and BookingID from this room.
                    saveGuestDetails();
                    saveExtras();
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }

            return saved;
        }

        /// <summary>
        /// Returns false when the room or booking has no ID, and true for a null or empty list, so
        /// only a missing ID reports failure; each TempGuest.Save result is not checked.
        /// </summary>
        private bool saveGuestDetails()
        {
            if (RoomID <= 0 || BookingID <= 0)
                return false;

            if (Guests == null || Guests.Count <= 0)
                return true;

            try
            {
                foreach (TempGuest lTempGuest in Guests)
                {
                    // Both IDs overwrite whatever the guest held, so the room's IDs always win.
                    lTempGuest.RoomID = RoomID;
                    lTempGuest.BookingID = BookingID;
                    lTempGuest.Save();
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            
            return true;
        }

        /// <summary>
        /// Follows the same rules as saveGuestDetails, applied to Extras.
        /// </summary>
        private bool saveExtras()
        {
            if (RoomID <= 0 || BookingID <= 0)
                return false;

            if (Extras == null || Extras.Count <= 0)
                return true;

            try
            {
                foreach (TempExtra lTempExtra in Extras)
                {
                    lTempExtra.RoomID = RoomID;
                    lTempExtra.BookingID = BookingID;
                    lTempExtra.Save();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Loads one room by id. It returns false when the row is missing or the database
        /// fails, and the caller should not rely on the fields in that case.
        /// </summary>
        public bool Load(int pRoomID)
        {
            bool loaded = false;
            try
            {
                // Reader ordinals 0 to 14 below follow this column order.
                String vSql = "SELECT BookingID" +
                                      ",ProductID" +
                                      ",VenueID" +
                                      ",DateArrive" +
                                      ",DateDepart" +
                                      ",Adults" +
                                      ",Child1" +
                                      ",Child2" +
                                      ",Child3" +
                                      ",Amount" +
                                      ",DepositAmount" +
                                      ",DiscountAmount" +
                                      ",AdultsAmount" +
                                      ",ChildrensAmount" +
                                      ",RateNameID " +
                               "FROM BookingTempRooms WHERE RoomID=" + pRoomID.ToString();

                using (SqlConnection con = SdlDB.newConnection())
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand(vSql, con))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // RoomID is set only when a row exists, so the guest and extra
                                // filter below matches this room only in that case.
                                RoomID = pRoomID;
                                loaded = true;
                                BookingID = SdlDB.SQLGetId(reader, 0);
                                ProductID = SdlDB.SQLGetId(reader, 1);
                                VenueID = SdlDB.SQLGetId(reader, 2);
                                // Nullable columns are checked with IsDBNull: a missing date
                                // becomes DateTime.MinValue and a missing count becomes -1.
                                DateArrive = reader.IsDBNull(3) ? DateTime.MinValue : reader.GetDateTime(3);
                                DateDepart = reader.IsDBNull(4) ? DateTime.MinValue:reader.GetDateTime(4);
                                Adults = reader.IsDBNull(5) ? -1 : reader.GetInt32(5);
                                Child1 = reader.IsDBNull(6) ? -1 : reader.GetInt32(6);
                                Child2 = reader.IsDBNull(7) ? -1 : reader.GetInt32(7);
                                Child3 = reader.IsDBNull(8) ? -1 : reader.GetInt32(8);
                                Amount = SdlDB.SQLGetDecimal(reader, 9);
                                DepositAmount = SdlDB.SQLGetDecimal(reader, 10);
                                DiscountAmount = SdlDB.SQLGetDecimal(reader, 11);
                                AdultsAmount = SdlDB.SQLGetDecimal(reader, 12);
                                ChildrensAmount = SdlDB.SQLGetDecimal(reader, 13);
                                RateNameID = SdlDB.SQLGetId(reader, 14);
                            }
                        }
                    }
                }
                // Load the guests's details and the extras of the booking

                if (BookingID > 0)
                {
                    // Guests and extras are fetched by BookingID and then narrowed to this room.
                    Guests = TempGuest.LoadGuests(BookingID)?.Where(g => g.RoomID == RoomID).ToList();
                    // When LoadExtras returns null, the null-conditional makes Extras null rather
                    // than an empty list; Guests behaves the same way.
                    Extras = TempExtra.LoadExtras(BookingID)?.Where(e => e.RoomID == RoomID).ToList();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from loading guests or extras, makes Load return
                // false even after the room row was read.
                return false;
            }

            return loaded;
        }
    }
}
