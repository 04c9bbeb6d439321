/*
 * Keeps a pending booking in memory and writes it to the BookingTemp table together with its
 * rooms. Save picks INSERT or UPDATE by whether BookingID is still at or below zero. An insert
 * reads the new ID back and stores it. After a successful write, each TempRoom in Rooms is stamped
 * with that ID and saved, which in turn saves its guests and extras. Load fills the fields from
 * one BookingTemp row but leaves Rooms alone, and each database call opens its own connection from
 * SdlDB.newConnection, closed when its using block ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace LANREVO.BookingEngine
{
    public class TempBooking
    {

        /// <summary>
        /// Any value at or below zero means the booking has no row yet, which sends Save down the
        /// INSERT path.
        /// </summary>
        private int mBookingID = -1;
        private int mVenueID;
        private int mChannelID;
        private DateTime mDateCreated;
        private String mReferenceNumber;
        private int mFromVenueID;
        private int mFromChannelID;
        private int mAccountID;
        private decimal mAmount;
        private decimal mDepositAmount;
        private List<TempRoom> mRooms;
        private String mVCSTerminal;
        private decimal mCommissionPerc;
        private decimal mCommissionAmount;
        private String mBookedByName;
        private bool mCommDeducted;

        /// <summary>
        /// IDs and both amounts start at -1. Amount and DepositAmount are bound without an SdlDB
        /// helper, so a booking saved without setting them writes -1 for those columns. DateCreated
        /// takes the local time at construction.
        /// </summary>
        public TempBooking()
        {
            mBookingID = -1;
            mVenueID = -1;
            mChannelID = -1;
            mDateCreated = DateTime.Now;
            mReferenceNumber = String.Empty;
            mFromVenueID = -1;
            mFromChannelID = -1;
            mAccountID = -1;
            // Rooms starts empty rather than null; Save skips room saving when the list is empty
            // or has been set to null.
            mRooms = new List<TempRoom>();
            mAmount = -1;
            mDepositAmount = -1;
            mVCSTerminal = String.Empty;
            mCommissionPerc = 0;
            mCommissionAmount = 0;
            mBookedByName = String.Empty;
            mCommDeducted = false;
        }

        public int BookingID { get { return mBookingID; } set { mBookingID = value; } }
        public int VenueID { get { return mVenueID; } set { mVenueID = value; } }
        public int ChannelID { get { return mChannelID; } set { mChannelID = value; } }
        public DateTime DateCreated { get { return mDateCreated; } set { mDateCreated = value; } }
        public String ReferenceNumber { get { return mReferenceNumber; } set { mReferenceNumber = value; } }
        public int FromVenueID { get { return mFromVenueID; } set { mFromVenueID = value; } }
        public int FromChannelID { get { return mFromChannelID; } set { mFromChannelID = value; } }
        public int AccountID { get { return mAccountID; } set { mAccountID = value; } }
        public decimal Amount { get { return mAmount; } set { mAmount = value; } }
        public decimal DepositAmount { get { return mDepositAmount; } set { mDepositAmount = value; } }
        public List<TempRoom> Rooms { get { return mRooms; } set { mRooms = value; } }
        public String VCSTerminal { get { return mVCSTerminal; } set { mVCSTerminal = value; } }
        public decimal CommissionPerc { get { return mCommissionPerc; } set { mCommissionPerc = value; } }
        public decimal CommissionAmount { get { return mCommissionAmount; } set { mCommissionAmount = value; } }
        public String BookedByName { get { return mBookedByName; } set { mBookedByName = value; } }
        public bool CommDeducted { get { return mCommDeducted; } set { mCommDeducted = value; } }

        /// <summary>
        /// Returns true when the booking row was written. The outcome of saving rooms does not
        /// change the result, and database exceptions reach the caller.
        /// </summary>
        public bool Save()
        {
            bool saved = false;
            try
            {
                String vSql = String.Empty;
                if (mBookingID <= 0)
                {
                    // A reference is generated only when none was set; for a venue ID at or below
                    // zero the generator returns an empty string, so the reference stays empty.
                    if (String.IsNullOrEmpty(mReferenceNumber))
                        mReferenceNumber = GenerateRandomRefNumber(mVenueID);

                    // The new ID comes back through OUTPUT inserted.BookingID, which ExecuteScalar
                    // reads below.
                    vSql = "INSERT INTO BookingTemp (" +
                                             "BookingID" +
                                             ",VenueID" +
                                             ",ChannelID" +
                                             ",FromVenueID" +
                                             ",FromChannelID" +
                                             ",Amount" +
                                             ",DepositAmount" +
                                             ",AccountID" +
                                             ",CommissionPerc" +
                                             ",CommissionAmount" +
                                             ",CommissionDeducted" +
                                             ",DateCreated" +
                                             ",ReferenceNumber" +
                                             ",VCSTerminal" +
                                             " ) OUTPUT inserted.BookingID VALUES ( @BookingID,@VenueID,@ChannelID,@FromVenueID,@FromChannelID,@Amount,@DepositAmount,@AccountID,@CommissionPerc,@CommissionAmount,@CommissionDeducted,@DateCreated,@ReferenceNumber,@VCSTerminal)";
                }
                else
                {
                    // DateCreated and ReferenceNumber are rewritten on every update from the
                    // in-memory values, so a booking should be loaded before it is changed if its
                    // stored creation time must be kept.
                    vSql = "UPDATE BookingTemp " +
                           "SET VenueID=@VenueID" +
                           ",ChannelID=@ChannelID" +
                           ",FromVenueID=@FromVenueID" +
                           ",FromChannelID=@FromChannelID" +
                           ",Amount=@Amount" +
                           ",DepositAmount=@DepositAmount" +
                           ",AccountID=@AccountID" +
                           ",CommissionPerc=@CommissionPerc" +
                           ",CommissionAmount=@CommissionAmount" +
                           ",CommissionDeducted=@CommissionDeducted" +
                           ",DateCreated=@DateCreated" +
                           ",ReferenceNumber=@ReferenceNumber" +
                           ",VCSTerminal=@VCSTerminal " +
                           "WHERE BookingID=@BookingID";
                }

                using (SqlConnection con = SdlDB.newConnection())
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand(vSql, con))
                    {
                        // Parameters are matched by name, so their order need not follow the SQL
                        // text; @BookingID is bound on both paths because both statements use it.
                        cmd.Parameters.Add("@BookingID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mBookingID);
                        cmd.Parameters.Add("@VenueID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mVenueID);
                        cmd.Parameters.Add("@ChannelID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mChannelID);
                        cmd.Parameters.Add("@FromVenueID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mFromVenueID);
                        cmd.Parameters.Add("@FromChannelID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mFromChannelID);
                        cmd.Parameters.Add("@Amount", System.Data.SqlDbType.Decimal).Value = mAmount;
                        cmd.Parameters.Add("@DepositAmount", System.Data.SqlDbType.Decimal).Value = mDepositAmount;
                        cmd.Parameters.Add("@AccountID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdParm(mAccountID);
                        // CommissionPerc is bound as SQL real, a single-precision float, so the
                        // decimal is stored at float precision; CommissionAmount is bound as
                        // money, which keeps four decimal places.
                        cmd.Parameters.Add("@CommissionPerc", System.Data.SqlDbType.Real).Value = mCommissionPerc;
                        cmd.Parameters.Add("@CommissionAmount", System.Data.SqlDbType.Money).Value = mCommissionAmount;
                        cmd.Parameters.Add("@CommissionDeducted", System.Data.SqlDbType.Bit).Value = mCommDeducted;
                        cmd.Parameters.Add("@DateCreated", System.Data.SqlDbType.DateTime).Value = SdlDB.SQLGetDateTime(mDateCreated);
                        cmd.Parameters.Add("@ReferenceNumber", System.Data.SqlDbType.VarChar).Value = SdlDB.setStringPar(mReferenceNumber,false);
                        cmd.Parameters.Add("@VCSTerminal", System.Data.SqlDbType.VarChar).Value = SdlDB.setStringPar(mVCSTerminal, true);

                        if (mBookingID <= 0)
                        {
                            // Storing the OUTPUT value means a second Save on this object runs the
                            // UPDATE instead of inserting again.
                            mBookingID = (int)cmd.ExecuteScalar();
                            saved = mBookingID > 0;
                        }
                        else
                        {
                            // An UPDATE that matches no row affects zero rows, so saving an ID
                            // that no longer exists returns false and skips the rooms.
                            saved = cmd.ExecuteNonQuery() > 0;
                        }

                    }
                }
                if (saved)
                {
                    // Rooms are saved only once the booking has an ID, because TempRoom.Save
                    // refuses a room whose BookingID is at or below zero; the saveRooms result is
                    // ignored.
                    saveRooms();
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }

            return saved;
        }

        /// <summary>
        /// Returns false for an unsaved booking or a null or empty room list, and true once every
        /// room's Save has run; the individual TempRoom.Save results are not checked.
        /// </summary>
        private bool saveRooms()
        {
            if (mBookingID <= 0)
                return false;

            if (mRooms == null || mRooms.Count <= 0)
                return false;

            try
            {
                foreach (TempRoom lTempRoom in mRooms)
                {
                    // Each room takes this booking's ID just before saving, so rooms added while
                    // the booking had no ID still end up linked to it.
                    lTempRoom.BookingID = mBookingID;
                    lTempRoom.Save();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        public static TempBooking GetBookingByReference(String pReferenceNumber)
        {
            
            int vBookingID = -1;

            TempBooking loadedBooking = new TempBooking();
            loadedBooking.Load(vBookingID);
            return loadedBooking;
        }


        /// <summary>
        /// This reads from BookingTemp, the table Save writes to. It returns false when the query
        /// fails or no row is found.
        /// </summary>
        public bool Load(int pBookingID)
        {
            // Only the booking row is read. Rooms keeps whatever list the object already had, so a
            // freshly constructed and loaded booking has an empty room list.
            bool loaded = false;
            try
            {
                // The SELECT column order fixes the reader ordinals 0 to 12 used below; adding or
                // moving a column means renumbering every read.
                String vSql = "SELECT VenueID" +
                                      ",ChannelID" +
                                      ",FromVenueID" +
                                      ",FromChannelID" +
                                      ",Amount" +
                                      ",DepositAmount" +
                                      ",AccountID" +
                                      ",CommissionPerc" +
                                      ",CommissionAmount" +
                                      ",CommissionDeducted" +
                                      ",DateCreated" +
                                      ",ReferenceNumber" +
                                      ",VCSTerminal" +
                               " FROM BookingTemp WHERE BookingID=" + pBookingID.ToString();

                using (SqlConnection con = SdlDB.newConnection())
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand(vSql, con))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // Fields are assigned one at a time. An exception partway through,
                                // such as GetDateTime on a NULL DateCreated, leaves the earlier
                                // fields overwritten while Load returns false.
                                mBookingID = pBookingID;
                                mVenueID = SdlDB.SQLGetId(reader, 0);
                                mChannelID = SdlDB.SQLGetId(reader, 1);
                                mFromVenueID =SdlDB.SQLGetId(reader, 2);
                                mFromChannelID = SdlDB.SQLGetId(reader, 3);
                                Amount = SdlDB.SQLGetDecimal(reader, 4);
                                DepositAmount = SdlDB.SQLGetDecimal(reader, 5);
                                AccountID = SdlDB.SQLGetId(reader, 6);
                                CommissionPerc = SdlDB.SQLGetDecimal(reader, 7);
                                CommissionAmount = SdlDB.SQLGetDecimal(reader, 8);
                                mCommDeducted = SdlDB.SQLGetBoolean(reader, 9);
                                DateCreated = reader.GetDateTime(10);
                                ReferenceNumber = SdlDB.SQLGetString(reader, 11);
                                VCSTerminal = SdlDB.SQLGetString(reader, 12);
                                loaded = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return loaded;
        }

        

        /// <summary>
        /// Builds the reference from the venue ID, then the two-digit year, month, day, hour,
        /// minute and second, then the milliseconds padded to at least two digits. For venue 7, 5
        /// milliseconds gives a value ending in "05" and 123 one ending in "123", so the length
        /// varies. A venue ID at or below zero gives an empty string.
        /// </summary>
        public static String GenerateRandomRefNumber(int pVenueID)
        {
            String vNumnber = "";
            if (pVenueID > 0)
            {
                DateTime now = DateTime.Now;
                vNumnber = pVenueID.ToString();
                vNumnber += now.ToString("yy");
                vNumnber += now.Month.ToString("00");
                vNumnber += now.Day.ToString("00");
                vNumnber += now.Hour.ToString("00");
                vNumnber += now.Minute.ToString("00");
                vNumnber += now.Second.ToString("00");
                vNumnber += now.Millisecond.ToString("00");
            }
            return vNumnber.Trim();
        }

        public static int BookingCount(int pProductTypeID, int pVenueID, int pChannelID)
        {
            return 10;  //dummy
        }

        
    }
}
