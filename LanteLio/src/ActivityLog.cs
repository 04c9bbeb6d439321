/*
 * Records user actions in the ActivityLog table and reads them back for display. AddActivity
 * inserts one row per call, with an ID from Sequence and the current time. GetActivities returns
 * rows as ActivityDetails values, with the user's name resolved through Users, optionally narrowed
 * to one Tag value and a whole-day range. The instance fields mirror one row, and both
 * constructors finish by resetting them with initialise. Each database method opens its own
 * connection, closes it on success or failure, and logs any exception before throwing a wrapping
 * one.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlTypes;
using System.ComponentModel;
using LanteLio;

namespace LanteLio
{
    [Serializable()]
    public class ActivityLog
    {
        private int mUserID;
        private string mDescription;		
        private DateTime mActionDate;
        private int mCategory;      //Enum
        private int mTag;           //Depending on ActivityCategory, Client_ID, VenueID, AccountID,ProdID, error code, object id etc

        public int UserID
        {
            get { return mUserID; }
            set { mUserID = value; }
        }		
		
		public string Description
		{
			get {
				return mDescription; }
			set {
				mDescription = value; }
		}
		
		public DateTime ActionDate
		{
			get {
				return mActionDate; }
			set {
				mActionDate = value; }
		}

        public int Category
        {
            get { return mCategory; }
            set { mCategory = value; }
        }

        public int Tag
        {
            get { return mTag; }
            set { mTag = value; }
        }	

		public ActivityLog()
		{
		    initialise();
		}

        /// <summary>
        /// A ClientID of zero or above runs GetActivities before the fields are reset. Only a value
        /// above zero adds the Tag filter there, so zero reads every row.
        /// </summary>
        public ActivityLog(DateTime pStart, DateTime pEnd, bool pCheckDates,int ClientID)
        {
            if (ClientID >= 0) GetActivities(pStart, pEnd, pCheckDates, ClientID);
            initialise();
        }


        public void initialise()
		{
			mUserID = -1;
			mDescription = "";
			// SqlDateTime.MinValue is used rather than DateTime.MinValue because DateTime.MinValue
			// lies before the earliest value a SQL Server datetime column accepts.
			mActionDate = SqlDateTime.MinValue.Value;
            mCategory = -1;
            mTag = -1;
		}

        /// <summary>
        /// Values run upward from NewClient = 1, so VenueDeleted is 6. AddActivity stores the cast
        /// number in Category, so reordering or inserting members changes what existing rows mean.
        /// </summary>
        public enum ActivityCategory
        {
            NewClient = 1, 
            StatusChanged ,
            ProductsChange ,
            ProductAmountChanged,
            HistoryRemarkDeleted,
            VenueDeleted
        }        

        public static bool AddActivity(string pDescription, ActivityCategory pCategory, int pTag,int pUserID)
        {
            bool retValue = false;
            OleDbConnection mDataConnection = DBCommands.newConnection();

            try
            {
                int newActivityID = Sequence.getNextValue("ActivityLog");
                // Every value except ActionDate is written into the SQL text. The single ?
                // placeholder is filled by the one parameter added below.
                string sql = "INSERT INTO ActivityLog (ActivityID,UserID,Description,ActionDate,Category,Tag) VALUES(" + DBCommands.SQLSetId(newActivityID)
                    + "," + DBCommands.SQLSetId(pUserID) + "," + DBCommands.SQLSetString(pDescription, true) + ",?,"
                    + DBCommands.SQLSetId((int)pCategory) + "," + DBCommands.SQLSetId(pTag) + ")";                

                mDataConnection.Open();
                OleDbCommand Cmd = new OleDbCommand(sql, mDataConnection);
                Cmd.Parameters.Add("ActionDate", OleDbType.Date).Value = DateTime.Now;
                // Returns true only when the insert reports exactly one affected row.
                retValue = (Cmd.ExecuteNonQuery()==1);
                mDataConnection.Close();
            }
            catch (Exception ex)
            {
                mDataConnection.Close();
                DBCommands.WriteLog(ex);
                throw new Exception("Could not save activity details", ex);
            }
            return retValue;
        }

        [Serializable()]
        public struct ActivityDetails
        {
            public int UserID;
            public string Description;
            public DateTime ActionDate;
            public string UserName;
            public int Category;
            public int Tag;
            /// <summary>
            /// GetActivities does not call this and fills every field straight from the row. A
            /// freshly constructed struct has a null UserName and a zero Category, not these
            /// defaults.
            /// </summary>
            public void InitAll()
            {
                UserID = -1;
                UserName = "Unknown";
                ActionDate = SqlDateTime.MinValue.Value;
                Description = "";
                Category = 1;
                Tag = -1;
            }       
        }

        public static List<ActivityDetails> GetActivities(DateTime pStart, DateTime pEnd, bool pCheckDates, int pClientID)
        {
            List<ActivityDetails> mActivities = new List<ActivityDetails>();
            ActivityDetails mTempActivity = new ActivityDetails();
            OleDbCommand Cmd;
            OleDbConnection mDataConnection = DBCommands.newConnection();

            try
            {
                string sql = "SELECT UserID, Description, ActionDate, Category, Tag FROM ActivityLog WHERE ActivityID IS NOT NULL";
                // Placeholders are appended in the order Tag, start, end. The parameters below are
                // added in that same order because OleDb binds each ? by position, not by name.
                if (pClientID > 0) sql += " AND Tag=?";
                if (pCheckDates) sql += " AND (ActionDate >= ? AND ActionDate <= ?)";

                mDataConnection.Open();
                Cmd = new OleDbCommand(sql, mDataConnection);
                if (pClientID > 0)
                {
                    Cmd.Parameters.Add("ClientID", OleDbType.Integer).Value = pClientID;
                }
                if (pCheckDates)
                {
                    Cmd.Parameters.Add("Start", OleDbType.Date).Value = pStart.Date;
                    // The range covers whole days: pStart is cut to midnight, and the end is
                    // pushed to the last millisecond of pEnd's day, so any time on pEnd becomes
                    // 23:59:59.999.
                    Cmd.Parameters.Add("End", OleDbType.Date).Value = pEnd.Date.AddDays(1).AddMilliseconds(-1);
                }
                OleDbDataReader mData = Cmd.ExecuteReader();
                while (mData.Read())
                {
                    mTempActivity = new ActivityDetails();
                    mTempActivity.UserID = DBCommands.SQLGetId(mData, 0);
                    // A null result from Users.getUser gives "User Removed". Otherwise the first
                    // and last names are joined by one space, with getUser called up to three
                    // times per row.
                    mTempActivity.UserName = (Users.getUser(mTempActivity.UserID)!=null)?Users.getUser(mTempActivity.UserID).FirstName + " " + Users.getUser(mTempActivity.UserID).LastName:"User Removed";
                    mTempActivity.Description = DBCommands.SQLGetString(mData, 1);
                    mTempActivity.ActionDate = DBCommands.SQLGetDateTime(mData, 2);
                    mTempActivity.Category = DBCommands.SQLGetId(mData,3);
                    mTempActivity.Tag = DBCommands.SQLGetId(mData,4);
                    // ActivityDetails is a struct, so Add stores a copy, and reusing the variable
                    // for the next row leaves earlier entries unchanged.
                    mActivities.Add(mTempActivity);
                }
                mData.Close();
                mDataConnection.Close();
            }
            catch (Exception ex)
            {
                mDataConnection.Close();
                DBCommands.WriteLog(ex);
                throw new Exception("Could not load activity details", ex);
            }

            return mActivities;
        }
    }
}
