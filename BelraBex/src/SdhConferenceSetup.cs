/*
 * Represents one row of SdlConferenceSetups (setup type id, quantity, start time text, description
 * and active flag) and reads or writes it over SQL Server. The int constructor loads the row for a
 * positive key and otherwise resets to defaults. Save inserts when the key is exactly -1, drawing
 * the next key from SdlSequence, and otherwise updates the row with that key. After either
 * statement runs, Save adds an activity log entry for the user id passed in.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using SBase;

namespace BelraBex
{
    #region "Class ConferenceSetup"
        public class SdhConferenceSetup
	{
        #region "Public Properties"
            public Boolean IsActive
            {
                get { return mIsActive; }
                set { mIsActive = value; }
            }

            public int ConferenceSetupID
            {
                get { return mConferenceSetupID; }
                set { mConferenceSetupID = value; }
            }

            public int ConferenceSetupTypeID
            {
                get { return mConferenceSetupTypeID; }
                set { mConferenceSetupTypeID = value; }
            }

            public int QTY
            {
                get { return mQTY; }
                set { mQTY = value; }
            }

            public string StartTime
            {
                get { return mStartTime; }
                set { mStartTime = value; }
            }

            public string Description
            {
                get { return mDescription; }
                set { mDescription = value; }
            }

		#endregion

        /// <summary>
        /// The field initialisers match initialise's values, so both constructors start from the
        /// same defaults.
        /// </summary>
        int   mConferenceSetupID = -1;
        int   mConferenceSetupTypeID = -1;
        int   mQTY = 1;
        string mStartTime = "10:00";
        string mDescription = "";
        /// <summary>
        /// initialise does not reset this flag, so it keeps its initialiser value of true until
        /// load or the property changes it.
        /// </summary>
        Boolean mIsActive = true;

        public SdhConferenceSetup()
		{
			initialise();
		}
        public SdhConferenceSetup(int setupID)
		{
			if (setupID>0)
			{
				load(setupID);	
			}
			else
			{
				initialise();
			}
		}
        /// <summary>
        /// Private. It resets every field except mIsActive.
        /// </summary>
        void initialise()
        {
            mConferenceSetupID = -1;
            mConferenceSetupTypeID = -1;
            mQTY = 1;
            mStartTime = "10:00";
            mDescription = "";
        }
        /// <summary>
        /// Returns true only when a row is found. A non-positive key returns false with no field
        /// changed.
        /// </summary>
        public bool load(int pConfSetupID)
		{
			bool success = false;

			SqlDataReader drResults;
			SqlConnection conn = Utils.newConnection();

			if (pConfSetupID<=0) return false;
            
            // With no matching row, the key stays -1, so a later Save inserts a new row.
            mConferenceSetupID = -1;

			try
			{
                string ls = "SELECT TOP 1 ConferenceSetupID,ConferenceSetupTypeID,QTY,StartTime,Description,IsActive " +
							"FROM SdlConferenceSetups WHERE ConferenceSetupID="+pConfSetupID.ToString();

				conn.Open();
				SqlCommand cmd = new SqlCommand(ls,conn);
				drResults = cmd.ExecuteReader();

				if (drResults.Read())
				{
					success = true;
                    mConferenceSetupID = Utils.SQLGetId(drResults, 0);
                    mConferenceSetupTypeID = Utils.SQLGetId(drResults, 1);
                    // The quantity is read with the same SQLGetId helper used for the id columns.
                    mQTY = Utils.SQLGetId(drResults, 2);
                    mStartTime = Utils.SQLGetString(drResults, 3);
                    mDescription = Utils.SQLGetString(drResults, 4);
                    mIsActive = drResults.GetBoolean(5);
				}
				drResults.Close();

				conn.Close();
			}
			catch (Exception e)
			{
				conn.Close();
				// Closes the connection and rethrows, with the original exception kept as inner.
				throw new Exception("Could not load ConferenceSetup", e);
			}  

			return success;
		}

        /// <summary>
        /// Returns true when a row was written. pActiveUserID is used only for the activity log
        /// entry.
        /// </summary>
        public bool Save(int pActiveUserID)
		{
			bool lSuccess = false;
            string       ls;
			SqlConnection lCursor = Utils.newConnection(); 
			// Only exactly -1 inserts. A key of 0 or -5 takes the UPDATE path, matches no row and
			// returns false.
			if (mConferenceSetupID == -1)
			{
                mConferenceSetupID = SdlSequence.GetNextValue("SdlConferenceSetups");
                ls = "INSERT INTO SdlConferenceSetups " +
                     "(ConferenceSetupID,ConferenceSetupTypeID,QTY,StartTime,Description,IsActive) " +
                     "VALUES (" + Utils.SQLSetIdStr(mConferenceSetupID) + "," +
                                  Utils.SQLSetIdStr(mConferenceSetupTypeID) + "," +
                                  Utils.SQLSetIdStr(mQTY) + "," +
                                  Tables.SQLString("SdlConferenceSetups", "StartTime", mStartTime, true) + "," +
     					          Tables.SQLString("SdlConferenceSetups", "Description", mDescription, false) + "," +
                                  Utils.SQLBoolean(mIsActive)+
								 ")";
			}
			else
			{
                // The SET clause also writes the key back to its own value; the WHERE clause
                // selects the same key.
                ls = "UPDATE SdlConferenceSetups SET ConferenceSetupID=" + Utils.SQLSetIdStr(mConferenceSetupID) + "," +
                                                "ConferenceSetupTypeID=" + Utils.SQLSetIdStr(mConferenceSetupTypeID) + "," +
                                                "QTY=" + Utils.SQLSetIdStr(mQTY) + "," +
                                                "StartTime=" + Tables.SQLString("SdlConferenceSetups", "StartTime", mStartTime, true) + "," +
                                                "Description=" + Tables.SQLString("SdlConferenceSetups", "Description", mDescription, false) + "," +
                                                "IsActive=" + Utils.SQLBoolean(mIsActive) +
                                                " WHERE ConferenceSetupID=" + Utils.SQLSetIdStr(mConferenceSetupID);
            }

			try
			{
				lCursor.Open();
				lSuccess=new SqlCommand(ls,lCursor).ExecuteNonQuery() > 0;
                // Logged after both inserts and updates, even when no row was affected. A failure
                // while logging goes to the catch below.
                SdlActivityLog.AddActivity("User set up new conference: #" + mConferenceSetupID.ToString(), Enums.ActivityCategory.System, -1, pActiveUserID);
				lCursor.Close();
			}
			catch (Exception e)
			{
				lCursor.Close();
				throw new Exception("Could not save ConferenceSetupID="+mConferenceSetupID.ToString(), e);
			}
			return lSuccess;
		}
	}
	#endregion
}
