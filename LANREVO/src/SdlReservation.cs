/*
 * Tracks which reservation rows in SdReservations still have to be downloaded or uploaded by
 * channel syncs, and fills a reservation's per-day prices and commission fields. Most static
 * methods open their own connection from newConnection and build the SQL as text. On failure they
 * log through WriteLog and rethrow a new Exception that wraps the original, so callers get an
 * exception rather than a false result. Download sync runs on two flags, WebUpdated and LastSaved
 * versus LastDownloaded: SetLastSaved marks rows pending, getCRSReservation picks one pending row,
 * setWebUpdated marks it done, and ResetWebUpdated puts a batch back in the queue. getActiveRooms,
 * getBookingSuiteReservations and SetUploadedBookingCom choose rooms and reservations for a
 * channel upload and stamp them afterwards.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlTypes;
using System.Transactions;
using System.Data;
using static LANREVO.SdlDB;
using ChID = LANREVO.SdlDB.ChannelID;
using ReservationStatus = LANREVO.SdlDB.SdReservationStatus;


namespace LANREVO
{
    public partial class SdlReservation
    {
        #region//methods
        /// <summary>
        /// 14 Jan 2014 - When a user updates a reservation, this method is called. Sets the WebUpdated to false and applies a last saved timestamp.
        /// </summary>
        /// <param name="pRow_ResID"></param>
        /// <returns></returns>
        public static bool SetLastSaved(int pRow_ResID)
        {
            // Non-positive IDs are not looked up at all; the method returns true without touching
            // the database, so callers cannot tell this case from a real update.
            if (pRow_ResID <= 0)
                return true;

            bool lAns = false;
            //** Refresh the Reservation...
            SqlConnection lSqlConn = newConnection();
            try
            {
                // The WHERE clause matches the row itself and every row whose
                // CRS_GroupReservationID equals the same ID. Saving reservation 42 also stamps
                // each row with CRS_GroupReservationID 42. Clearing WebUpdated makes all of them
                // match the pending filter in getCRSReservation.
                string lSql = "UPDATE SdReservations SET " +
                    "WebUpdated=" + SQLBoolean(false) + "," +
                    "LastSaved=@LastSaved WHERE Row_ReservationID=" + pRow_ResID.ToString() + " OR ((CRS_GroupReservationID IS NOT NULL) AND (CRS_GroupReservationID = " + pRow_ResID.ToString() + "))";
                lSqlConn.Open();
                SqlCommand lSqlComm = new SqlCommand(lSql, lSqlConn);
                // LastSaved is set from DateTime.Now on this machine; getCRSReservation compares
                // it with LastDownloaded, which setWebUpdated also fills from DateTime.Now by
                // default.
                lSqlComm.Parameters.Add("@LastSaved", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                // True when at least one row changed; with group members one call can change
                // several rows.
                lAns = lSqlComm.ExecuteNonQuery() > 0;
                lSqlConn.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed before logging, and the original exception travels on
                // as InnerException of the rethrown one.
                lSqlConn.Close();
                WriteLog(ex, -1, LogType.System);
                throw new Exception("Could not change the value for the reservation", ex);
            }

            return lAns;
        }
        /// <summary>
        /// Marks one downloaded row as done. It sets WebUpdated true, stamps LastDownloaded and
        /// stores resID in ReservationID through SQLSetIdStr. Because the update also requires
        /// VenueID to match, a row ID from another venue changes nothing and returns false.
        /// </summary>
        public static bool setWebUpdated(int row_ResID, int resID, int groupID, int venueID, DateTime? LastDownloaded = null)
        {
            bool lAns = false;
            string lSql = "";
            SqlConnection lSqlConn = newConnection();
            try
            {
                // When no time is given, now is used. Since getCRSReservation re-selects rows
                // whose LastSaved is later than LastDownloaded, passing a time older than the last
                // save leaves the row pending.
                if (!LastDownloaded.HasValue)
                    LastDownloaded = DateTime.Now;
                lSql = "UPDATE SdReservations SET " +
                    "WebUpdated=" + SQLBoolean(true) + ",LastDownloaded=@LastDownloaded,ReservationID=" + SQLSetIdStr(resID);
                // A groupID of zero or less leaves the stored GroupFolio as it is; it is not
                // cleared.
                if (groupID > 0)
                {
                    lSql += ",GroupFolio=" + SQLSetIdStr(groupID);
                }
                // Only this single row is updated, not group members, unlike SetLastSaved.
                lSql += " WHERE Row_ReservationID=" + row_ResID.ToString() + " AND VenueID = " + venueID.ToString();
                lSqlConn.Open();
                SqlCommand lSqlComm = new SqlCommand(lSql, lSqlConn);
                lSqlComm.Parameters.Add("@LastDownloaded", System.Data.SqlDbType.DateTime).Value = LastDownloaded;
                lAns = lSqlComm.ExecuteNonQuery() > 0;
                lSqlConn.Close();
            }
            catch (Exception ex)
            {
                lSqlConn.Close();
                WriteLog(ex, venueID, LogType.System);
                throw new Exception("Could not change the value for the reservation", ex);
            }

            return lAns;
        }
        /// <summary>
        /// Runs two updates for a list of compared reservations on one connection. First it clears
        /// ReservationID and GroupFolio on rows that hold the listed PMS IDs. Then it clears
        /// WebUpdated on the rows whose own key matches the listed CRS IDs. The two statements run
        /// separately, one after the other.
        /// </summary>
        public static bool ResetWebUpdated(List<CRSCompare> pCRSResers, int pVenueID)
        {
            // A null or empty list returns false with no database access.
            if (ListIsNullOrEmpty(pCRSResers))
                return false;

            bool lAns = false;
            string lSql = "";
            try
            {
                using (SqlConnection lSqlConn = newConnection())
                {
                    string lIDs = string.Empty;
                    string lResIDs = string.Empty;
                    // The check only decides whether the first update runs. Once it does, every
                    // entry's PMS_ReservationID goes into the list, zeros included. Entries 15 and
                    // 0 produce "15 , 0".
                    if (pCRSResers.Exists(C => C.PMS_ReservationID > 0))
                    {
                        for (int i = 0; i < pCRSResers.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(lResIDs))
                                lResIDs += " , ";
                            lResIDs += pCRSResers[i].PMS_ReservationID.ToString();
                        }
                        lSql = "UPDATE SdReservations SET ReservationID=NULL, GroupFolio=NULL";
                        // Rows are matched by the stored ReservationID value within the venue, so
                        // any row carrying one of these numbers loses both ReservationID and
                        // GroupFolio.
                        lSql += " WHERE ReservationID IN (" + lResIDs + ") AND VenueID = " + pVenueID.ToString();
                        lSqlConn.Open();
                        using (SqlCommand lSqlComm = new SqlCommand(lSql, lSqlConn))
                        {
                            lAns = lSqlComm.ExecuteNonQuery() > 0;
                        }                        
                    }
                    // CRS_ReservationID values are compared with Row_ReservationID, the table's
                    // own key, so these are the local rows to put back in getCRSReservation's
                    // queue.
                    for (int i = 0; i < pCRSResers.Count; i++)
                    {
                        if (i > 0)
                            lIDs += " , ";
                        lIDs += pCRSResers[i].CRS_ReservationID.ToString();
                    }
                    lSql = "UPDATE SdReservations SET WebUpdated=" + SQLBoolean(false);
                    lSql += " WHERE Row_ReservationID IN (" + lIDs + ") AND VenueID = " + pVenueID.ToString();
                    // The connection is opened here only when the first update was skipped and
                    // left it closed.
                    if (lSqlConn.State == ConnectionState.Closed) lSqlConn.Open();
                    using (SqlCommand lSqlComm = new SqlCommand(lSql, lSqlConn))
                    {                       
                        // lAns is overwritten, so the result reflects only the WebUpdated update;
                        // the first update's row count is dropped.
                        lAns = lSqlComm.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex, pVenueID, LogType.System);
                throw new Exception("Could not change the value for the reservation", ex);
            }

            return lAns;
        }
        /// <summary>
        /// Sets the PricePerDay fields from average prices over mDateArrival to mDateDeparture for
        /// the given rate name. If any of the rate, venue, channel or product IDs is not positive,
        /// it returns at once and the PricePerDay fields keep whatever values they already had.
        /// </summary>
        public void SetRateValues(int pRateNameID, bool pIsBookNow = false)
        {
            //*if no rateName then make the values being 0 and exit...
            if (pRateNameID<=0 || VenueID<=0 || ChannelID<=0 || ProductID<=0)
                return;
            //*
            //** Get Rates... 
            int lPriceMethod = 2;
            // These locals are all passed as out arguments, so getAveragePrice overwrites them;
            // their starting zeros are never read.
            decimal lRoomSingle = 0m;
            decimal lRoomSharing = 0m;
            decimal lRoomExtraADult = 0m;
            decimal lAdult4 = 0m;
            decimal lAdult5 = 0m;
            decimal lAdult6 = 0m;
            decimal lAdult7 = 0m;
            decimal lAdult8 = 0m;
            decimal lAdult9 = 0m;
            decimal lRoomRack = 0m;
            decimal lChild1 = 0m;
            decimal lChild2 = 0m;
            decimal lChild3 = 0m;
            decimal lRoomUnit = 0m;
            // The product type is looked up only when unknown and is stored back in
            // mProductTypeID, so later calls skip the lookup.
            if (mProductTypeID <= 0)
                mProductTypeID = SdlRoom.GetProductTypeID(mProductID, mVenueID);
            // Whether an account is attached (mAccountID > 0) is passed as a boolean next to
            // pIsBookNow; lPriceMethod comes back from the same call and chooses which fields are
            // filled below.
            SdhRatePrices.getAveragePrice(mDateArrival, mDateDeparture, pRateNameID, mVenueID, mChannelID, mProductTypeID, out lRoomSingle, out lRoomSharing, out lRoomExtraADult, out lAdult4, out lAdult5, out lAdult6, out lAdult7, out lAdult8, out lAdult9, out lRoomRack, out lChild1, out lChild2, out lChild3, out lRoomUnit, out lPriceMethod, pIsBookNow, mAccountID > 0, false);
            // Every price field is zeroed first, so nothing from an earlier call or another price
            // method survives. A unit-priced rate ends with Single, Sharing and the adult fields
            // at 0.
            PricePerDayUnit = 0m;
            PricePerDayChild1 = 0m;
            PricePerDayChild2 = 0m;
            PricePerDayChild3 = 0m;
            PricePerDaySingle = 0m;
            PricePerDaySharing = 0m;
            PricePerDayExtraAdult = 0m;
            PricePerDayAdult4 = 0m;
            PricePerDayAdult5 = 0m;
            PricePerDayAdult6 = 0m;
            PricePerDayAdult7 = 0m;
            PricePerDayAdult8 = 0m;
            PricePerDayAdult9p = 0m;
            // Price method 0 fills only PricePerDayUnit. Method 1 fills the children and copies
            // lRoomRack into Single, Sharing and ExtraAdult, so a rack of 120 gives 120 for all
            // three and Adult4 to Adult9p stay 0. Method 2 fills each occupancy price separately.
            // Any other value fills only the child prices.
            if (lPriceMethod == 0)
            {
                PricePerDayUnit = lRoomUnit;
            }
            else
            {
                PricePerDayChild1 = lChild1;
                PricePerDayChild2 = lChild2;
                PricePerDayChild3 = lChild3;
                if (lPriceMethod == 1)
                {
                    PricePerDaySingle = lRoomRack;
                    PricePerDaySharing = lRoomRack;
                    PricePerDayExtraAdult = lRoomRack;
                }
                else if (lPriceMethod == 2)
                {
                    PricePerDaySingle = lRoomSingle;
                    PricePerDaySharing = lRoomSharing;
                    PricePerDayExtraAdult = lRoomExtraADult;
                    PricePerDayAdult4 = lAdult4;
                    PricePerDayAdult5 = lAdult5;
                    PricePerDayAdult6 = lAdult6;
                    PricePerDayAdult7 = lAdult7;
                    PricePerDayAdult8 = lAdult8;
                    PricePerDayAdult9p = lAdult9;
                }
            }
        }
        /// <summary>
        /// Writes the accommodation total on the rows whose WebResNumber equals bookingRef within
        /// the venue. More than one row can match, and the result is true if any row changed.
        /// </summary>
        public static bool setAccommodationTotal(int venueID, string bookingRef, decimal accVal)
        {
            bool lAns = false;
            SqlConnection lSqlConn = newConnection();
            try
            {
                string lSql = "UPDATE SdReservations SET " +
                    "AccommodationTotal=@AccommodationTotal WHERE WebResNumber = @WebResNumber AND VenueID = " + venueID.ToString();
                lSqlConn.Open();
                SqlCommand lSqlComm = new SqlCommand(lSql, lSqlConn);
                lSqlComm.Parameters.Add("@AccommodationTotal", System.Data.SqlDbType.Decimal).Value = accVal;
                // A null bookingRef is sent as an empty string, so the parameter always carries a
                // value and then matches only rows with an empty WebResNumber.
                lSqlComm.Parameters.Add("@WebResNumber", System.Data.SqlDbType.NVarChar).Value = bookingRef ?? string.Empty;
                lAns = lSqlComm.ExecuteNonQuery() > 0;
                lSqlConn.Close();
            }
            catch (Exception ex)
            {
                lSqlConn.Close();
                WriteLog(ex, venueID, LogType.System);
                throw new Exception("Could not change the value for the reservation", ex);
            }
            return lAns;
        }
        /// <summary>
        /// Method is used to download a reservation, this is called repeatedly until it does not pull any reservations back... Returns the first reservation that has not been web updated or was saved after it was last downloaded, or null if there is none.
        /// </summary>
        /// <returns></returns>
        public static SdlReservation getCRSReservation(int venueID)
        {
            // Stays -1 unless a row is read; only a positive ID leads to a load.
            int lResID = -1;
            SqlDataReader lSqlRead;
            SqlConnection lSqlConn;
            SdlReservation lSdlRes = null;

            lSqlConn = newConnection();
            try
            {
                // Picks TOP 1 without ORDER BY, so which pending row comes back is left to SQL
                // Server. A row qualifies if WebUpdated is false or if both timestamps exist and
                // LastSaved is later. LastDownloaded 10:00 and LastSaved 10:05 qualifies even with
                // WebUpdated true. Each returned row must be marked through setWebUpdated, or the
                // same row can keep coming back to a caller that loops until null.
                string lSql = "SELECT TOP 1 Row_ReservationID FROM SdReservations WITH (NOLOCK) WHERE VenueID=" + venueID.ToString() + " " +
                    "AND ((WebUpdated=" + SQLBoolean(false) + ") OR ((LastDownloaded IS NOT NULL) AND (LastSaved IS NOT NULL) AND (LastSaved > LastDownloaded)))";
                lSqlConn.Open();
                SqlCommand lSqlComm = new SqlCommand(lSql, lSqlConn);
                lSqlRead = lSqlComm.ExecuteReader();
                if (lSqlRead.Read())
                {
                    lResID = SQLGetId(lSqlRead, 0);
                    // Null is returned both when nothing is pending and when the found row fails
                    // to load, so a caller that stops on null stops in either case.
                    if (lResID > 0)
                    {
                        lSdlRes = new SdlReservation();
                        if (!lSdlRes.load(lResID))
                            lSdlRes = null;
                    }
                }
                lSqlRead.Close();
                lSqlConn.Close();
            }
            catch (Exception ex)
            {
                lSqlConn.Close();
                WriteLog(ex, venueID, LogType.System);
                throw new Exception("Could not get web reservations", ex);
            }
            return lSdlRes;
        }

        /// <summary>
        /// This is just used for passing back the commission details... Where we do not need all of the other fields...
        /// </summary>
        /// <param name="pRow_ReservationID"></param>
        /// <returns></returns>
        public static CommDetails GetCommDetails(int pRow_ReservationID)
        {
            // CommDetails is never created with new, so it is a value type filled field by field;
            // all three fields must be set before it can be returned.
            SqlDataReader lSqlRead;
            SqlConnection lSqlConn = newConnection();
            CommDetails lAns;
            try
            {
                // Defaults are set before the query, so a missing row returns false, 0 and 0
                // instead of failing.
                lAns.CommissionDeducted = false;
                lAns.CommissionPerc = 0f;
                lAns.CommissionAmount = 0m;
                lSqlConn.Open();
                SqlCommand lSqlComm = new SqlCommand("SELECT CommissionDeducted,CommissionPerc,CommissionAmount FROM SdReservations WITH (NOLOCK) WHERE Row_ReservationID=" + pRow_ReservationID.ToString(), lSqlConn);
                lSqlRead = lSqlComm.ExecuteReader();
                if (lSqlRead.Read())
                {
                    // Each NULL column maps to false or zero. GetFloat here expects CommissionPerc
                    // to be a SQL real column.
                    lAns.CommissionDeducted = !lSqlRead.IsDBNull(0) && lSqlRead.GetBoolean(0);
                    lAns.CommissionPerc = lSqlRead.IsDBNull(1) ? 0f : lSqlRead.GetFloat(1);
                    lAns.CommissionAmount = lSqlRead.IsDBNull(2) ? 0m : lSqlRead.GetDecimal(2);
                }
                lSqlRead.Close();
                lSqlConn.Close();
            }
            catch (Exception ex)
            {
                lSqlConn.Close();
                WriteLog(ex, -1, LogType.System);
                throw new Exception("Could not load commission details...", ex);
            }
            return lAns;
        }
        /// <summary>
        /// Used to populate the commission based on what has come out of lordalia 
        /// </summary>
        private void setCommDetails()
        {
            string lSql;
            SqlDataReader lSqlRead;
            SqlConnection lSqlConn = newConnection();
            try
            {
                // Reset first so that any branch finding no row leaves zero and false rather than
                // earlier values.
                mCommissionAmount = 0m;
                mCommissionPerc = 0f;
                mCommissionDeducted = false;
                lSqlConn.Open();
                if (mFromOwnWebsite)
                {
                    // An attached account gives only its default percentage; the amount stays 0
                    // and the commission is never deducted.
                    if (mAccountID > 0)
                    {
                        lSql = "SELECT DefaultCommissionPercentage FROM SdAccounts a WITH (NOLOCK) " +
                            "WHERE a.Row_AccountID = " + mAccountID.ToString();
                        SqlCommand lSqlCommand = new SqlCommand(lSql, lSqlConn);
                        lSqlRead = lSqlCommand.ExecuteReader();
                        if (lSqlRead.Read())
                        {
                            mCommissionAmount = 0m;
                            mCommissionPerc = lSqlRead.IsDBNull(0) ? 0f : lSqlRead.GetFloat(0);
                            mCommissionDeducted = false;
                        }
                        lSqlRead.Close();
                    }
                    //** When dealing with multiple venues there is no VenueChannel, the commission is applied to the SdChannel...
                    else if (SdlChannels.ShowMultipleVenues(mChannelID))
                    {
                        // The percentage takes priority: the fixed amount is read only when the
                        // percentage is exactly 0. Perc 10 with amount 5 gives 10% and 0; perc 0
                        // with amount 5 gives 0% and 5.
                        lSql = "SELECT LordaliaCommPerc,LordaliaCommAmount,CommissionDeducted FROM SdChannels WITH (NOLOCK) WHERE ChannelID=" + mChannelID.ToString();
                        SqlCommand lSqlCommand = new SqlCommand(lSql, lSqlConn);
                        lSqlRead = lSqlCommand.ExecuteReader();
                        if (lSqlRead.Read())
                        {
                            mCommissionPerc = lSqlRead.IsDBNull(0) ? 0f : lSqlRead.GetFloat(0);
                            mCommissionAmount = 0m;
                            if (mCommissionPerc == 0f)
                                mCommissionAmount = lSqlRead.IsDBNull(1) ? 0m : lSqlRead.GetDecimal(1);
                            mCommissionDeducted = !lSqlRead.IsDBNull(2) && lSqlRead.GetBoolean(2);
                        }
                        lSqlRead.Close();
                    }
                    else
                    {
                        lSql = "SELECT CommissionPerc,CommAmount FROM SdVenueChannels WITH (NOLOCK) " +
                            "WHERE VenueID = " + mVenueID.ToString() + " AND ChannelID = " + mChannelID.ToString();
                        SqlCommand lSqlCommand = new SqlCommand(lSql, lSqlConn);
                        lSqlRead = lSqlCommand.ExecuteReader();
                        if (lSqlRead.Read())
                        {
                            mCommissionPerc = lSqlRead.IsDBNull(0) ? 0f : lSqlRead.GetFloat(0);
                            mCommissionAmount = 0m;
                            if (mCommissionPerc == 0f)
                                mCommissionAmount = lSqlRead.IsDBNull(1) ? 0m : lSqlRead.GetDecimal(1);
                            // Deducted only when the venue's VCS terminal equals one of the two
                            // terminal constants and mDepositTotal is not zero. A matching
                            // terminal with no deposit leaves it false.
                            string lVCSTerminal = SdlVenues.GetVCSTerminal(mVenueID, mChannelID);
                            if ((lVCSTerminal == SdlDB.VCSLordaliaTerminal || lVCSTerminal == SdlDB.VCSLordaliaActivityTerminal) && !SdlDB.IsZero(mDepositTotal))
                                mCommissionDeducted = true;
                            else
                                mCommissionDeducted = false;
                        }
                        lSqlRead.Close();
                    }
                }
                else
                {
                    // Online channels drop the ChannelID filter on SxAccountRateNames and on rate
                    // names. Lite or online channels look up the account by VenueID, and other
                    // channels by ChannelID.
                    bool lIsOnline = SdlDB.IsOnlineChannel(mChannelID);
                    bool lIsLiteChannel = SdlChannels.IsLiteChannel(mChannelID);
                    lSql = "SELECT sx.CommPerc," +
                        "(SELECT a.DeductFromDeposit FROM SdAccounts a WITH (NOLOCK) WHERE a.Row_AccountID = sx.Row_AccountID) " +
                        "FROM SxAccountRateNames AS sx WITH (NOLOCK) " +
                        "WHERE sx.VenueID = " + mVenueID.ToString();
                    if (!lIsOnline)
                        lSql += " AND sx.ChannelID = " + mChannelID.ToString();
                    // The account is the TOP 1 SdAccounts row whose CompanyName equals the booker
                    // name. When several share that name, the row chosen is the one SQL Server
                    // returns first.
                    lSql += " AND sx.Row_AccountID = (SELECT TOP 1 a.Row_AccountID FROM SdAccounts AS a WITH (NOLOCK) WHERE a.CompanyName=@CompanyName AND " + (lIsLiteChannel || lIsOnline ? "a.VenueID=" + mVenueID.ToString() : "a.ChannelID=" + mChannelID.ToString()) + ")";
                    // With a rate name, the rate must belong to the venue. For non-online channels
                    // it must also be linked through SxChannelRates or owned by the channel.
                    // Without a rate name, only rows stored with Row_RateNameID -1 match.
                    if (mRateNameID > 0)
                        lSql += " AND sx.Row_RateNameID = (SELECT r.Row_RateNameID FROM SdRateNames AS r WITH (NOLOCK) WHERE r.RateNameID=" + mRateNameID.ToString() + " AND r.VenueID=" + mVenueID.ToString() + (lIsOnline ? "" : " AND ((r.RateNameID IN (SELECT RateNameID FROM SxChannelRates X WITH (NOLOCK) WHERE X.ChannelID=" + mChannelID.ToString() + ")) OR (r.ChannelID=" + mChannelID.ToString() + "))") + " )";
                    else
                        lSql += " AND sx.Row_RateNameID=-1";
                    SqlCommand lSqlCommand = new SqlCommand(lSql, lSqlConn);
                    // A null booker name is sent as an empty string, which matches only accounts
                    // with an empty CompanyName.
                    lSqlCommand.Parameters.Add("@CompanyName", System.Data.SqlDbType.NVarChar).Value = mBookedByName ?? string.Empty;
                    lSqlRead = lSqlCommand.ExecuteReader();
                    if (lSqlRead.Read())
                    {
                        mCommissionAmount = 0m;
                        // CommPerc is read with GetDouble, so it must be a SQL float column, and
                        // is then narrowed to float, which can drop precision.
                        mCommissionPerc = lSqlRead.IsDBNull(0) ? 0f : (float)lSqlRead.GetDouble(0);
                        // DeductFromDeposit comes from the correlated subquery; NULL, including no
                        // matching account, gives false.
                        mCommissionDeducted = !lSqlRead.IsDBNull(1) && lSqlRead.GetBoolean(1);
                        // Booking.com always has commission marked as deducted whenever a
                        // matching row was found.
                        if (mChannelID == (int)ChID.BookingCom)
                            mCommissionDeducted = true;
                    }
                    lSqlRead.Close();

                }
                lSqlConn.Close();
            }
            catch (Exception ex)
            {
                lSqlConn.Close();
                WriteLog(ex, mVenueID, LogType.System);
                throw new Exception("Could not load commission details...", ex);
            }
        }

        /// <summary>
        /// Returns reservations that have not been uploaded to Booking.com
        /// </summary>
        /// <param name="pVenueID"></param>
        /// <param name="pProductTypeIDs"></param>
        /// <returns></returns>
        public static List<SdlReservation> GetBookingSuiteReservations(int pVenueID, List<int> pProductTypeIDs)
        {
            // Always asks for pending rows only, by passing pCheckWebUpdated as true.
            return getBookingSuiteReservations(pVenueID, pProductTypeIDs, true);
        }
        public static List<availStruct> getReservations2(int pVenueID, SyncType pSyncType)
        {
            // Returns an empty list, not null, when the venue has no active rooms for this sync
            // type, so the four-argument overload is only reached with a non-empty room list.
            List<int> lActiveRooms = getActiveRooms(pVenueID, pSyncType);
            if (lActiveRooms == null || lActiveRooms.Count <= 0)
                return new List<availStruct>();
            return getReservations2(pVenueID, true, pSyncType, lActiveRooms);
        }
        /// <summary>
        /// Returns reservations that have not been uploaded to Booking.com, with or without bookingSuite
        /// </summary>
        /// <param name="pVenueID"></param>
        /// <param name="pProductTypeIDs"></param>
        /// <param name="pCheckWebUpdated"></param>
        /// <returns></returns>
        public static List<SdlReservation> getBookingSuiteReservations(int pVenueID, List<int> pProductTypeIDs, bool pCheckWebUpdated)
        {
            string lSql;
            // This first instance is only a placeholder; each row read creates a new one.
            SdlReservation lSdlRes = new SdlReservation();
            List<SdlReservation> lReservations = new List<SdlReservation>();
            // A non-positive venue returns an empty list without querying.
            if (pVenueID <= 0)
                return lReservations;
            try
            {
                // Column order here sets the ordinals read below (0 to 22), and the ProductTypeID
                // subquery sits at 13. Adding a column in the middle shifts every later index.
                lSql = "SELECT  Row_ReservationID,ReservationID,VenueID,ReservationStatusID,ProductID,ChannelID,GroupFolio,Adults,Child1,Child2,Child3,SourceCode,MarketCode,(SELECT ProductTypeID FROM SdRooms WITH (NOLOCK) WHERE SdRooms.VenueID=" + pVenueID.ToString() + " AND SdRooms.ProductID=SdReservations.ProductID),DateCreated,IsActive,NoShow,Referral,RateNameID,UploadedBookingCom,BookingComMarketCode,DateArrival,DateDeparture FROM SdReservations WITH (NOLOCK) " +
                    "WHERE VenueID=" + pVenueID.ToString();
                // Pending means one of three things. The row was never uploaded and is active and
                // not a no-show; or UploadedBookingCom equals the @UploadedBookingCom parameter,
                // which is set to SqlDateTime.MinValue; or the row was saved after its last
                // upload.
                if (pCheckWebUpdated)
                { lSql += " AND ((UploadedBookingCom IS NULL AND IsActive=" + SQLBoolean(true) + " AND NoShow=" + SQLBoolean(false) + ") OR UploadedBookingCom=@UploadedBookingCom OR UploadedBookingCom < LastSaved)"; }
                lSql += " AND ProductID IN (SELECT SdRooms.ProductID FROM SdRooms WITH (NOLOCK) WHERE SdRooms.VenueID=" + pVenueID.ToString();
                // A null or empty list leaves product types unrestricted; [3, 7] adds "AND
                // ProductTypeID IN ( 3 , 7 )".
                if (pProductTypeIDs != null && pProductTypeIDs.Count > 0)
                {
                    lSql += " AND ProductTypeID IN ( ";
                    for (int i = 0; i < pProductTypeIDs.Count; i++)
                    {
                        if (i > 0)
                            lSql += " , ";
                        lSql += pProductTypeIDs[i].ToString();
                    }
                    lSql += " )";
                }
                // The leading ")" closes the ProductID IN subquery opened above. Failed
                // reservations and rows without a ReservationID are always left out.
                lSql += ")" +
                    " AND ReservationStatusID <> " + ((int)ReservationStatus.Failed).ToString() + " AND ReservationID IS NOT NULL";
                using (SqlConnection lSqlConn = newConnection())
                {
                    using (SqlCommand lSqlComm = new SqlCommand(lSql, lSqlConn))
                    {
                        lSqlComm.Parameters.Add("@UploadedBookingCom", System.Data.SqlDbType.DateTime).Value = System.Data.SqlTypes.SqlDateTime.MinValue;
                        lSqlConn.Open();
                        using (SqlDataReader lSqlRead = lSqlComm.ExecuteReader())
                        {
                            while (lSqlRead.Read())
                            {
                                lSdlRes = new SdlReservation();
                                lSdlRes.Row_ReservationID = SQLGetId(lSqlRead, 0);
                                lSdlRes.ReservationID = SQLGetId(lSqlRead, 1);
                                lSdlRes.VenueID = SQLGetId(lSqlRead, 2);
                                lSdlRes.ReservationStatusID = SQLGetId(lSqlRead, 3);
                                lSdlRes.ProductID = SQLGetId(lSqlRead, 4);
                                lSdlRes.ChannelID = SQLGetId(lSqlRead, 5);
                                lSdlRes.GroupFolio = SQLGetId(lSqlRead, 6);
                                lSdlRes.Adults = lSqlRead.IsDBNull(7) ? (short)0 : lSqlRead.GetInt16(7);
                                lSdlRes.Child1 = lSqlRead.IsDBNull(8) ? (short)0 : lSqlRead.GetInt16(8);
                                lSdlRes.Child2 = lSqlRead.IsDBNull(9) ? (short)0 : lSqlRead.GetInt16(9);
                                lSdlRes.Child3 = lSqlRead.IsDBNull(10) ? (short)0 : lSqlRead.GetInt16(10);
                                lSdlRes.SourceCode = lSqlRead.IsDBNull(11) ? "" : lSqlRead.GetString(11);
                                lSdlRes.MarketCode = lSqlRead.IsDBNull(12) ? "" : lSqlRead.GetString(12);
                                lSdlRes.ProductTypeID = SQLGetId(lSqlRead, 13);
                                // Missing dates fall back to DateTime.Now, a NULL IsActive counts
                                // as true and a NULL NoShow as false.
                                lSdlRes.CreatedOn = lSqlRead.IsDBNull(14) ? DateTime.Now : lSqlRead.GetDateTime(14);
                                lSdlRes.IsActive = lSqlRead.IsDBNull(15) || lSqlRead.GetBoolean(15);
                                lSdlRes.NoShow = !lSqlRead.IsDBNull(16) && lSqlRead.GetBoolean(16);
                                lSdlRes.Referral = lSqlRead.IsDBNull(17) ? "" : lSqlRead.GetString(17);
                                lSdlRes.RateNameID = SQLGetId(lSqlRead, 18);
                                lSdlRes.UploadedBookingCom = lSqlRead.IsDBNull(19) ? DateTime.MinValue : lSqlRead.GetDateTime(19);
                                lSdlRes.BookingComMarketCode = lSqlRead.IsDBNull(20) ? "" : lSqlRead.GetString(20);
                                // A stored SqlDateTime.MinValue is turned into DateTime.MinValue,
                                // so NULL and the SQL minimum both come back as the same value.
                                // The comparison goes through string parsing; if parsing fails,
                                // the empty catch keeps the value read.
                                if (lSdlRes.UploadedBookingCom != DateTime.MinValue)
                                {
                                    try
                                    {
                                        DateTime lMinVal;
                                        SqlDateTime lSqlMinValue = System.Data.SqlTypes.SqlDateTime.MinValue;
                                        lMinVal = DateTime.Parse(lSqlMinValue.ToString());
                                        if (lSdlRes.UploadedBookingCom == lMinVal)
                                            lSdlRes.UploadedBookingCom = DateTime.MinValue;
                                    }
                                    catch { }
                                }
                                // Missing arrival or departure dates become DateTime.Now, as with
                                // CreatedOn above.
                                lSdlRes.DateArrival = lSqlRead.IsDBNull(21) ? DateTime.Now : lSqlRead.GetDateTime(21);
                                lSdlRes.DateDeparture = lSqlRead.IsDBNull(22) ? DateTime.Now : lSqlRead.GetDateTime(22);
                                lReservations.Add(lSdlRes);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex, pVenueID, LogType.System);
                throw new Exception("Could not get reservations", ex);
            }
            return lReservations;
        }
        /// <summary>
        /// Set the value in the Booking.com APIs...
        /// </summary>
        /// <param name="pResers"></param>
        /// <param name="pVenue"></param>
        /// <returns></returns>
        public static bool SetUploadedBookingCom(List<int> pResers, SdlVenues.APIVenue pVenue)
        {
            // Stamps the current time on every listed row. There is no venue filter, so pVenue is
            // only used for logging.
            string lSql;
            bool lAns = false;
            try
            {
                lSql = "UPDATE SdReservations SET UploadedBookingCom = @UploadedBookingCom WHERE Row_ReservationID in (";
                // An empty list yields "IN ( )", which SQL Server rejects, so the call ends in the
                // wrapped exception rather than returning false.
                for (int i = 0; i < pResers.Count; i++)
                {
                    if (i > 0)
                        lSql += " , ";
                    lSql += pResers[i].ToString();
                }
                lSql += " )";
                using (SqlConnection lSqlConn = newConnection())
                {
                    lSqlConn.Open();
                    using (SqlCommand lSqlComm = new SqlCommand(lSql, lSqlConn))
                    {
                        lSqlComm.Parameters.Add("@UploadedBookingCom", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                        lAns = lSqlComm.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex, pVenue.VenueID, LogType.System);
                throw new Exception("Could not update reservation", ex);
            }
            return lAns;
        }
        /// <summary>
        /// Rooms that are being updated by any of the resync methods... The room sync method (availability/rate/pricing) will exclude these rooms OR the market level API This will exclude these rooms...
        /// </summary>
        /// <param name="pVenueID"></param>
        /// <param name="pSyncType"></param>
        /// <returns></returns>
        public static List<int> getActiveRooms(int pVenueID, SyncType pSyncType)
        {
            // Returns the venue's product IDs that take part in the given sync type; the list may
            // be empty but is never null.
            string lSql;
            List<int> lProductIDs = new List<int>();
            // Stays -1 for sync types the switch does not handle, which makes the method return an
            // empty list before any query.
            int lChannelID = -1;
            try
            {
                lSql = "SELECT SdRooms.ProductID from SdRooms WITH (NOLOCK) WHERE SdRooms.VenueID=" + pVenueID.ToString();
                // For every type but BookingSuite, a room qualifies if SxChannelRooms maps it to
                // the channel, or if the venue has no SxChannelRooms rows for that channel at all.
                // This part also opens the SdRoomTypes subquery that each case closes.
                if (pSyncType != SyncType.BookingSuite)
                {
                    lSql += " AND ((SdRooms.ProductID IN (SELECT SxChannelRooms.ProductID FROM SxChannelRooms WITH (NOLOCK) WHERE SxChannelRooms.VenueID=" + pVenueID.ToString() + " AND SxChannelRooms.ChannelID=@ChannelID)) OR ((SELECT COUNT(*) FROM SxChannelRooms WITH (NOLOCK) WHERE VenueID=" + pVenueID.ToString() + " AND ChannelID= @ChannelID) <= 0)) " +
                        "AND SdRooms.ProductTypeID in (SELECT SdRoomTypes.ProductTypeID from SdRoomTypes WITH (NOLOCK) WHERE SdRoomTypes.VenueID=" + pVenueID.ToString();
                }
                // Each case requires its room and hotel code columns to be non-null, non-empty and
                // not "?". Its trailing ")" closes the subquery opened above, so any new case must
                // end the same way.
                switch (pSyncType)
                {
                    case SyncType.In1:
                        lSql += " AND SdRoomTypes.In1RoomCode is not null AND SdRoomTypes.In1RoomCode <> '' AND SdRoomTypes.In1RoomCode <> '?' " +
                            "AND SdRoomTypes.In1HotelCode is not null AND SdRoomTypes.In1HotelCode <> '' AND SdRoomTypes.In1HotelCode <> '?')";
                        lChannelID = (int)ChID.In1;
                        break;
                    case SyncType.eRes:
                        lSql += " AND SdRoomTypes.eResRoomCode is not null AND SdRoomTypes.eResRoomCode <> '' AND SdRoomTypes.eResRoomCode <> '?' " +
                            "AND SdRoomTypes.eResHotelCode is not null AND SdRoomTypes.eResHotelCode <> '' AND SdRoomTypes.eResHotelCode <> '?')";
                        lChannelID = (int)ChID.eRes;
                        break;
                    case SyncType.Agoda:
                        lSql += " AND SdRoomTypes.AgodaRoomCode is not null AND SdRoomTypes.AgodaRoomCode <> '' AND SdRoomTypes.AgodaRoomCode <> '?' " +
                            "AND SdRoomTypes.AgodaHotelCode is not null AND SdRoomTypes.AgodaHotelCode <> '' AND SdRoomTypes.AgodaHotelCode <> '?')";
                        lChannelID = (int)ChID.Agoda;
                        break;
                    case SyncType.Staah:
                        lSql += " AND SdRoomTypes.StaahRoomCode is not null AND SdRoomTypes.StaahRoomCode <> '' AND SdRoomTypes.StaahRoomCode <> '?' " +
                            "AND SdRoomTypes.StaahHotelCode is not null AND SdRoomTypes.StaahHotelCode <> '' AND SdRoomTypes.StaahHotelCode <> '?')";
                        lChannelID = (int)ChID.Staah;
                        break;
                    case SyncType.SiteMinder:
                        lSql += " AND SdRoomTypes.SiteMinderRoomCode is not null AND SdRoomTypes.SiteMinderRoomCode <> '' AND SdRoomTypes.SiteMinderRoomCode <> '?' " +
                            "AND SdRoomTypes.SiteMinderHotelCode is not null AND SdRoomTypes.SiteMinderHotelCode <> '' AND SdRoomTypes.SiteMinderHotelCode <> '?')";
                        lChannelID = (int)ChID.SiteMinder;
                        break;
                    case SyncType.BookingCom:
                        lSql += " AND SdRoomTypes.BookingComRoomCode is not null AND SdRoomTypes.BookingComRoomCode <> '' AND SdRoomTypes.BookingComRoomCode <> '?' " +
                            "AND SdRoomTypes.BookingComHotelCode is not null AND SdRoomTypes.BookingComHotelCode <> '' AND SdRoomTypes.BookingComHotelCode <> '?')";
                        lChannelID = (int)ChID.BookingCom;
                        break;
                    // BookingSuite adds no filter and so returns every room of the venue. The
                    // channel ID is set only to pass the check below, because this SQL never uses
                    // @ChannelID.
                    case SyncType.BookingSuite:
                        lChannelID = (int)ChID.BookingCom;
                        break;
                    case SyncType.NBridge:
                        lSql += " AND SdRoomTypes.NBridgeRoomCode is not null AND SdRoomTypes.NBridgeRoomCode <> '' AND SdRoomTypes.NBridgeRoomCode <> '?' " +
                            "AND SdRoomTypes.NBridgeHotelCode is not null AND SdRoomTypes.NBridgeHotelCode <> '' AND SdRoomTypes.NBridgeHotelCode <> '?')";
                        lChannelID = (int)ChID.NBridge;
                        break;
                    case SyncType.Expedia:
                        lSql += " AND SdRoomTypes.ExpediaRoomCode is not null AND SdRoomTypes.ExpediaRoomCode <> '' AND SdRoomTypes.ExpediaRoomCode <> '?' " +
                        "AND SdRoomTypes.ExpediaHotelCode is not null AND SdRoomTypes.ExpediaHotelCode <> '' AND SdRoomTypes.ExpediaHotelCode <> '?')";
                        lChannelID = (int)ChID.Expedia;
                        break;
                    case SyncType.TripAdvisor:
                        lSql += " AND SdRoomTypes.TripAdvisorRoomCode is not null AND SdRoomTypes.TripAdvisorRoomCode <> '' AND SdRoomTypes.TripAdvisorRoomCode <> '?' " +
                        "AND SdRoomTypes.TripAdvisorHotelCode is not null AND SdRoomTypes.TripAdvisorHotelCode <> '' AND SdRoomTypes.TripAdvisorHotelCode <> '?')";
                        lChannelID = (int)ChID.TripAdvisor;
                        break;
                    case SyncType.Sabre:
                        lSql += " AND SdRoomTypes.SabreRoomCode is not null AND SdRoomTypes.SabreRoomCode <> '' AND SdRoomTypes.SabreRoomCode <> '?' " +
                        "AND SdRoomTypes.SabreHotelCode is not null AND SdRoomTypes.SabreHotelCode <> '' AND SdRoomTypes.SabreHotelCode <> '?')";
                        lChannelID = (int)ChID.Sabre;
                        break;
                    case SyncType.MyAllocator:
                        lSql += " AND SdRoomTypes.MyAllocatorRoomCode is not null AND SdRoomTypes.MyAllocatorRoomCode <> '' AND SdRoomTypes.MyAllocatorRoomCode <> '?' " +
                        "AND SdRoomTypes.MyAllocatorHotelCode is not null AND SdRoomTypes.MyAllocatorHotelCode <> '' AND SdRoomTypes.MyAllocatorHotelCode <> '?')";
                        lChannelID = (int)ChID.MyAllocator;
                        break;
                    case SyncType.HostelWorld:
                        lSql += " AND SdRoomTypes.HostelWorldRoomCode is not null AND SdRoomTypes.HostelWorldRoomCode <> '' AND SdRoomTypes.HostelWorldRoomCode <> '?' " +
                        "AND SdRoomTypes.HostelWorldHotelCode is not null AND SdRoomTypes.HostelWorldHotelCode <> '' AND SdRoomTypes.HostelWorldHotelCode <> '?')";
                        lChannelID = (int)ChID.HostelWorld;
                        break;

                }
                // Unhandled sync types return the empty list without raising an error.
                if (lChannelID <= 0)
                    return lProductIDs;
                using (SqlConnection lSqlConn = newConnection())
                {
                    lSqlConn.Open();
                    using (SqlCommand lSqlComm = new SqlCommand(lSql, lSqlConn))
                    {
                        // @ChannelID occurs twice in the SQL; this one parameter supplies both.
                        lSqlComm.Parameters.Add("@ChannelID", System.Data.SqlDbType.Int).Value = lChannelID;
                        using (SqlDataReader lSqlRead = lSqlComm.ExecuteReader())
                        {
                            while (lSqlRead.Read())
                            {
                                int lProdID = SdlDB.SQLGetId(lSqlRead, 0);
                                // Non-positive IDs from SQLGetId are skipped, so only real product
                                // IDs reach the list.
                                if (lProdID > 0)
                                    lProductIDs.Add(lProdID);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex, pVenueID, LogType.System);
                throw new Exception("Could not get Active Rooms", ex);
            }
            return lProductIDs;
        }
        #endregion
    }
}
