/*
 * Holds one row of the SdConferenceReservations table in memory and moves it to and from SQL
 * Server. The int constructor either loads an existing row by its ConferenceReservationID or fills
 * defaults from SdlCache.ActiveVenue. load copies the row's columns into the fields, then fills
 * any blank start or end time from the venue: conference times when IsConfRoom is set, the
 * ordinary arrive and depart times when it is not. Save inserts when the key is zero or below,
 * drawing the new key from SdlSequence, and otherwise updates that row; the static Delete removes
 * a row by key.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using SBase;

namespace BelraBex
{
    #region "Class SdhConferenceReservation"
        public class SdhConferenceReservation
	{
     
        /// <summary>
        /// Row key of SdConferenceReservations. Save treats any value of zero or below as a new row
        /// and replaces it with the next sequence value.
        /// </summary>
        int   mConferenceReservationID;
        /// <summary>
        /// Written to the Conf_ReservationID column. It is separate from the row key, even though
        /// the constructor, load and Delete name their row-key parameter pConfResID.
        /// </summary>
        int   mConfResID;
        int   mVenueID;
        int   mOtherAccID;
        int   mAgentID;
        int   mUserID;
        int   mProductID;
        int   mRateNameID;
        /// <summary>
        /// DateCreated is written only by an INSERT; the UPDATE statement leaves the stored value
        /// alone.
        /// </summary>
        DateTime mDateCreated;
        /// <summary>
        /// Save stores only the date part of arrival and departure, so any time of day held here is
        /// dropped in the database.
        /// </summary>
        DateTime mDateArrival;
        DateTime mDateDeparture;
        /// <summary>
        /// The four counts are read with GetInt16, so their columns must be smallint; a NULL in any
        /// of them makes load throw.
        /// </summary>
        Int16   mAdults;
        Int16   mChild1;
        Int16   mChild2;
        Int16   mChild3;
        Boolean mIsActive;
        /// <summary>
        /// Picks which pair of venue times load uses to fill a blank start or end time, and is
        /// written to the IsConfRoom column.
        /// </summary>
        Boolean mIsConfRoom;
        /// <summary>
        /// Start and end times are kept as text. The properties trim them on both read and write.
        /// </summary>
        string  mStartTime;
        string  mEndTime;

        #region "Public Properties"

            public int ConferenceReservationID
            {
                get { return mConferenceReservationID; }
                set { mConferenceReservationID = value; }
            }
            public int ConfResID
            {
                get { return mConfResID; }
                set { mConfResID = value; }
            }
            public int VenueID
            {
                get { return mVenueID; }
                set { mVenueID = value; }
            }
            public int RateNameID
            {
                get { return mRateNameID; }
                set { mRateNameID = value; }
            }
        /// <summary>Put in to allow us to link to another guest account ID (usually Event organiser/agent).</summary> 
        public int OtherAccID
            {
                get { return mOtherAccID; }
                set { mOtherAccID = value; }
            }
        /// <summary>Put in to allow us to link to an agent account ID.</summary> 
        public int AgentID
            {
                get { return mAgentID; }
                set { mAgentID = value; }
            }
        /// <summary>-1:'<see cref="BelraBex.SdlUserChoice"/>.ActiveUser.UserID'.<para/>
        ///                      For when the user making the change is different to the Account's usual UserID.</summary> 
        public int UserID
            {
                get { return mUserID; }
                set { mUserID = value; }
            }

            public int ProductID
            {
                get { return mProductID; }
                set { mProductID = value; }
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

            public Int16 Adults
            {
                get { return mAdults; }
                set { mAdults = value; }
            }

            public Int16 Child1
            {
                get { return mChild1; }
                set { mChild1 = value; }
            }

            public Int16 Child2
            {
                get { return mChild2; }
                set { mChild2 = value; }
            }

            public Int16 Child3
            {
                get { return mChild3; }
                set { mChild3 = value; }
            }

            public Boolean IsActive
            {
                get { return mIsActive; }
                set { mIsActive = value; }
            }
            public Boolean IsConfRoom
            {
                get { return mIsConfRoom; }
                set { mIsConfRoom = value; }
            }
            public string StartTime
            {
                // Trim on a null field throws. The parameterless constructor leaves this field
                // null, so call initialise or load before reading.
                get { return mStartTime.Trim(); }
                // A null assignment is ignored and the previous value is kept.
                set { if (value!=null) mStartTime = value.Trim(); }
            }
            public string EndTime
            {
                get { return mEndTime.Trim(); }
                // Unlike StartTime, this setter has no null check, so assigning null throws.
                set { mEndTime = value.Trim(); }
            }

		#endregion
        #region "Constructors"

            /// <summary>
            /// pConfResID is matched against ConferenceReservationID. A positive key loads that
            /// row; zero or below gives initialise's defaults instead.
            /// </summary>
            public SdhConferenceReservation(int pConfResID)
            {
                if (pConfResID>0)
                    load(pConfResID);
                else 
                    initialise();
            }
            /// <summary>
            /// Leaves every field at its CLR default (0, null, false, DateTime.MinValue). A key of
            /// 0 still makes Save insert, but the time properties throw until they are set.
            /// </summary>
            public SdhConferenceReservation()
            {
            }
        #endregion

        #region "Public Methods"
            /// <summary>
            /// Sets the defaults for a new reservation. It reads SdlCache.ActiveVenue, so an active
            /// venue must be available.
            /// </summary>
            public void initialise()
            {
        
                // With -1 as the key, a later Save takes the INSERT path.
                mConferenceReservationID = mConfResID = mOtherAccID = mAgentID =
                 mProductID = mRateNameID = -1;
                mVenueID = SdlCache.ActiveVenue.VenueID;
                mUserID = -1;
                // All three dates start at the current moment; Save later strips the time from
                // arrival and departure.
                mDateCreated = mDateArrival = mDateDeparture = DateTime.Now;
                mAdults = mChild1 = mChild2 = mChild3 = 0;
                // New reservations default to conference rooms, so their times come from the
                // venue's CMS arrive and depart times.
                mIsActive = mIsConfRoom = true;
                mStartTime = SdlCache.ActiveVenue.CMSTimeArrive;
                mEndTime = SdlCache.ActiveVenue.CMSTimeDepart;
        }
        /// <summary>
        /// Returns true only when a row matched. A non-positive key returns false before any field
        /// changes or any connection opens.
        /// </summary>
        public bool load(int pConfResID)
		{
			bool success = false;

			SqlDataReader drResults;
			SqlConnection conn = Utils.newConnection();
			
			if (pConfResID<=0) return false;
            
            // Clears the key first, so when no row matches, a later Save inserts rather than
            // overwriting the previously loaded row.
            mConferenceReservationID = -1;

			try
			{
                // The key is appended as integer text. Columns are read back by ordinal, so the
                // SELECT order must match indexes 0 to 18 below.
                string ls = "SELECT TOP 1 ConferenceReservationID,VenueID,Conf_ReservationID,Other_AccountID,Agent_AccountID,UserID,ProductID," +
                            "RateNameID,IsActive,IsConfRoom,DateCreated,DateArrival,DateDepart,StartTime,EndTime,Adults,Child1,Child2,Child3 " +
							"FROM SdConferenceReservations WHERE ConferenceReservationID="+pConfResID.ToString();

				conn.Open();
				SqlCommand cmd = new SqlCommand(ls,conn);
				drResults = cmd.ExecuteReader();

				// TOP 1 means at most one row is read. With no row, the fields keep their earlier
				// values, apart from the key reset above.
				if (drResults.Read())
				{
                 	success = true;
					mConferenceReservationID = Utils.SQLGetId(drResults, 0);
                    mVenueID = Utils.SQLGetId(drResults, 1);
                    mConfResID = Utils.SQLGetId(drResults, 2);
                    mOtherAccID = Utils.SQLGetId(drResults, 3);
                    mAgentID = Utils.SQLGetId(drResults, 4);
                    mUserID = Utils.SQLGetId(drResults, 5);
					mProductID = Utils.SQLGetId(drResults, 6);
                    mRateNameID = Utils.SQLGetId(drResults, 7);
                    mIsActive = drResults.GetBoolean(8);
                    mIsConfRoom = drResults.GetBoolean(9);
                    mDateCreated = drResults.GetDateTime(10);
                    mDateArrival = drResults.GetDateTime(11);
                    mDateDeparture = drResults.GetDateTime(12);
                    mStartTime = Utils.SQLGetString(drResults, 13); 
                    mEndTime = Utils.SQLGetString(drResults, 14);
                    mAdults = drResults.GetInt16(15);
                    mChild1 = drResults.GetInt16(16);
                    mChild2 = drResults.GetInt16(17);
                    mChild3 = drResults.GetInt16(18);

				}
				drResults.Close();
				conn.Close();

                // The time defaults run after the connection is closed, whether or not a row was
                // found. If nothing was read on a fresh object, mIsConfRoom is false, so
                // TimeArrive and TimeDepart are used.
                if (mIsConfRoom)
                {
                    // Assigning through the property trims the venue value; if that venue value is
                    // null, the StartTime setter ignores it.
                    if (StartTime == "" || StartTime == null)
                        StartTime = SdlCache.ActiveVenue.CMSTimeArrive;
                    if (EndTime == "" || StartTime == null)
                        EndTime = SdlCache.ActiveVenue.CMSTimeDepart;
                }
                else
                {
                    // Non-conference bookings fall back to the venue's ordinary arrival and
                    // departure times.
                    if (mStartTime == null || mStartTime.Trim() == "")
                        StartTime = SdlCache.ActiveVenue.TimeArrive;
                    if (mEndTime == null || mEndTime.Trim() == "")
                        EndTime = SdlCache.ActiveVenue.TimeDepart;
                }
            }
			catch (Exception e)
			{
				conn.Close();
				// Closes the connection, then rethrows with the same message and the original
				// exception as inner.
				throw new Exception(e.Message,e);
			}

			return success;
		}

        /// <summary>WARNING: This method currently relies on a StartTime and EndTime being assigned to it.</summary>
        public bool Save()
		{
            // Returns true when the command affected at least one row. Database errors surface as
            // an exception, not as false.
            bool lSuccess = false;
            bool lNew = false;
            string ls;
 			SqlCommand lCmd;

			SqlConnection lCursor = Utils.newConnection();
            try
            {
                // Zero or any negative key is treated as new. For example, an object loaded from a
                // missing row has key -1 and inserts.
                if (mConferenceReservationID <= 0)
                {
                    lNew = true;
                    // The key is assigned before the INSERT runs and stays set even if the INSERT
                    // throws, so the next call takes the UPDATE path.
                    mConferenceReservationID = SdlSequence.GetNextValue("SdConferenceReservations");
                    ls = "INSERT INTO SdConferenceReservations (ConferenceReservationID,VenueID,Conf_ReservationID,Other_AccountID,Agent_AccountID,UserID,ProductID," +
                         "RateNameID,IsActive,IsConfRoom,DateCreated,DateArrival,DateDepart,StartTime,EndTime,Adults,Child1,Child2,Child3) " +
                         "VALUES (" + Utils.SQLSetIdStr(mConferenceReservationID) + "," + Utils.SQLSetIdStr(mVenueID) + "," +
                                       Utils.SQLSetIdStr(mConfResID) + "," + Utils.SQLSetIdStr(mOtherAccID) + "," + Utils.SQLSetIdStr(mAgentID) + "," +
                                       Utils.SQLSetIdStr(mUserID) + "," + Utils.SQLSetIdStr(mProductID) + "," + Utils.SQLSetIdStr(mRateNameID) + "," +
                                       Utils.SQLBoolean(mIsActive) + "," + Utils.SQLBoolean(mIsConfRoom) + "," +
                                       "@DateCreated,@DateArrival,@DateDepart" + "," +
                                       Tables.SQLString("SdConferenceReservations", "StartTime", mStartTime, true) + "," +
                                       Tables.SQLString("SdConferenceReservations", "EndTime", mEndTime, true) + "," +
                                       mAdults.ToString() + "," + mChild1.ToString() + "," + mChild2.ToString() + "," + mChild3.ToString() + ")";
                }
                else
                {
                    // The UPDATE rewrites every column except ConferenceReservationID and
                    // DateCreated.
                    ls = "UPDATE SdConferenceReservations SET VenueID=" + Utils.SQLSetIdStr(mVenueID) + "," +
                                                            "Conf_ReservationID=" +  Utils.SQLSetIdStr(mConfResID) + "," +
                                                            "Other_AccountID=" + Utils.SQLSetIdStr(mOtherAccID) + "," +
                                                            "Agent_AccountID=" + Utils.SQLSetIdStr(mAgentID) + "," +
                                                            "UserID=" + Utils.SQLSetIdStr(mUserID) + "," +
                                                            "ProductID=" + Utils.SQLSetIdStr(mProductID) + "," +
                                                            "RateNameID=" + Utils.SQLSetIdStr(mRateNameID) + "," +
                                                            "IsActive=" + Utils.SQLBoolean(mIsActive) + "," +
                                                            "IsConfRoom=" + Utils.SQLBoolean(mIsConfRoom) + "," +
                                                            "DateArrival=@DateArrival" + "," +
                                                            "DateDepart=@DateDepart" + "," +
                                                            "StartTime=" + Tables.SQLString("SdConferenceReservations", "StartTime", mStartTime, true) + "," +
                                                            "EndTime=" + Tables.SQLString("SdConferenceReservations", "EndTime", mEndTime, true) + "," +
                                                            "Adults=" + mAdults.ToString() + "," +
                                                            "Child1=" + mChild1.ToString() + "," +
                                                            "Child2=" + mChild2.ToString() + "," +
                                                            "Child3=" + mChild3.ToString() +
                                                            " WHERE ConferenceReservationID=" + mConferenceReservationID.ToString();
                }
                
                lCursor.Open();
                lCmd = new SqlCommand(ls, lCursor);
                // @DateCreated is bound only for inserts, because only the INSERT text contains
                // that placeholder.
                if (lNew)
                {
                    // The creation time is reset to the moment of insertion, replacing whatever
                    // initialise or a caller set.
                    mDateCreated = DateTime.Now;
                    lCmd.Parameters.Add("@DateCreated", System.Data.SqlDbType.DateTime).Value = mDateCreated;
                }
                // .Date keeps only the calendar day. For example, 14:30 on a given day is stored
                // as 00:00 on that day.
                lCmd.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = mDateArrival.Date;
                lCmd.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = mDateDeparture.Date;

                lSuccess = lCmd.ExecuteNonQuery() > 0;
                lCursor.Close();
            }
            catch (Exception e)
            {
                lCursor.Close();
                throw new Exception("Could not save conference reservation", e);
            }
            return lSuccess;
		}

        /// <summary>
        /// Static; pConfResID is the row key. A non-positive key returns false without opening the
        /// connection, and the result is true only when a row was deleted.
        /// </summary>
        public static Boolean Delete(int pConfResID)
        {
            bool lSuccess = false;

            SqlConnection lCursor = Utils.newConnection();
            if (pConfResID <= 0) return lSuccess;
            lCursor.Open();
            lSuccess = new SqlCommand("DELETE FROM SdConferenceReservations WHERE ConferenceReservationID=" + pConfResID.ToString(), lCursor).ExecuteNonQuery() > 0;
            lCursor.Close();
            return lSuccess;
        }

        #endregion // SdhConferenceReservation Public Methods
	}
	#endregion
}
