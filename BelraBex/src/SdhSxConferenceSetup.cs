/*
 * Inserts link rows into SxConferenceSetup. Each row ties a conference setup to a conference
 * reservation, product and reservation, with quantity, start time, description, a catering menu
 * item and running-order ids. Save only inserts, and only while LinkID is -1, drawing the key from
 * SdlSequence; there is no load or update. DeleteAllonProduct removes the rows for a conference
 * reservation and product, so stored rows change through this class only by deleting them and
 * saving new objects.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using SBase;

namespace BelraBex
{
    #region "Class SdhSxConferenceSetup"
        public class SdhSxConferenceSetup
	{
        #region "Public Properties"
            public int LinkID
            {
                get { return mLinkID; }
                set { mLinkID = value; }
            }
            public int ConferenceSetupID
            {
                get { return mConferenceSetupID; }
                set { mConferenceSetupID = value; }
            }
        
            public int ConfResID
            {
                get { return mConfResID; }
                set { mConfResID = value; }
            }
            
            public int ProductID
            {
                get { return mProductID; }
                set { mProductID = value; }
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

            public int CateringMenuItemID
            {
                get { return mCateringMenuItemID; }
                set { mCateringMenuItemID = value; }
            }

            public int RunningOrderMenuItemID
            {
                get { return mRunningOrderMenuItemID; }
                set { mRunningOrderMenuItemID = value; }
            }

            public int RunningOrderConferenceSetupID
            {
                get { return mRunningOrderConferenceSetupID; }
                set { mRunningOrderConferenceSetupID = value; }
            }
            public int ReservationID
            {
                get { return mReservationID; }
                set { mReservationID = value; }
            }
        #endregion

        #region "Private Variables"
            /// <summary>
            /// -1 marks an object not yet saved. Save sets it to the new key and refuses to run
            /// again while it holds any other value.
            /// </summary>
            int   mLinkID = -1;
            int   mConferenceSetupID = -1;
            /// <summary>
            /// Written to the Conf_ReservationID column; DeleteAllonProduct matches on it.
            /// </summary>
            int   mConfResID = -1;
            int   mProductID = -1;
            int   mConferenceSetupTypeID = -1;
            int   mQTY = 1;
            string mStartTime = "10:00";
            string mDescription = "";
            int    mCateringMenuItemID = -1;
            int    mRunningOrderMenuItemID = -1;
            int    mRunningOrderConferenceSetupID = -1;
            /// <summary>
            /// DeleteAllonProduct matches this column, and also treats rows where it is NULL as
            /// matching.
            /// </summary>
            int    mReservationID = -1;
            #endregion

        public SdhSxConferenceSetup()
		{
			Initialise();
		}
        /// <summary>
        /// Public, and resets every field including mLinkID. This lets the same object be saved
        /// again as a further new row.
        /// </summary>
        public void Initialise()
        {
            mLinkID = -1;
            mConferenceSetupID = -1;
            mProductID = -1;
            mConfResID = -1;
            mConferenceSetupTypeID = -1;
            mQTY = 1;
            mStartTime = "10:00";
            mDescription = "";
            mCateringMenuItemID = -1;
            mRunningOrderMenuItemID = -1;
            mRunningOrderConferenceSetupID = -1;
            mReservationID = -1;
        }
        /// <summary>
        /// pConfID is matched against Conf_ReservationID and pProdID against ProductID. Rows with
        /// the given ReservationID or a NULL one are removed: for pReservationID 12, rows with 12
        /// or NULL go and rows with 13 stay. Returns false when nothing matched; database errors
        /// are thrown.
        /// </summary>
        public static Boolean DeleteAllonProduct(int pConfID, int pProdID, int pReservationID)
        {
            Boolean success = false;
            SqlConnection conn = Utils.newConnection();
            try
            {
                conn.Open();
                success = new SqlCommand("DELETE FROM SxConferenceSetup " +
                                         "WHERE Conf_ReservationID=" + pConfID.ToString()+
                                         " AND ProductID="+pProdID.ToString()+
                                         " AND (ReservationID=" + pReservationID.ToString() 
                                         + " OR ReservationID IS NULL)", conn).ExecuteNonQuery() > 0;
                conn.Close();
            }
            catch (Exception e)
            {
                conn.Close();
                throw new Exception("Could not delete Conference Setups", e);
            }

            return success;
        }
        public bool Save()
		{
			bool lSuccess = false;
            string       ls;
			SqlConnection lCursor = Utils.newConnection(); 


            // must be new record to save.. otherwise will lose/confuse SetupID
            if (mLinkID != -1) return false;

            // The key is assigned before the INSERT runs and stays set even if it throws, so this
            // object will then refuse to save until Initialise is called.
            mLinkID = SdlSequence.GetNextValue("SxConferenceSetup");
            ls = "INSERT INTO SxConferenceSetup " +
                    "(LinkID,ConferenceSetupID,Conf_ReservationID,ConferenceSetupTypeID,ProductID,QTY,StartTime,Description,CateringMenuItemID,RunningOrderMenuItemID,RunningOrderConferenceSetupID,ReservationID) " +
                    "VALUES (" + Utils.SQLSetIdStr(mLinkID) + "," +
                        Utils.SQLSetIdStr(mConferenceSetupID) + "," +
                        Utils.SQLSetIdStr(mConfResID) + "," + 
                        Utils.SQLSetIdStr(mConferenceSetupTypeID) + "," + 
                        Utils.SQLSetIdStr(mProductID) + "," +
                        Utils.SQLSetIdStr(mQTY) + "," +
                        Tables.SQLString("SdlConferenceSetups", "StartTime", mStartTime, true) + "," +
                        Tables.SQLString("SdlConferenceSetups", "Description", mDescription, false) + "," +
                        Utils.SQLSetIdStr(mCateringMenuItemID) + "," +
                        Utils.SQLSetIdStr(mRunningOrderMenuItemID) + "," +
                        Utils.SQLSetIdStr(mRunningOrderConferenceSetupID) + "," +
                        Utils.SQLSetIdStr(mReservationID) +
                     ")";
			try
			{
				lCursor.Open();
                // Returns true when the INSERT added a row.
                lSuccess = new SqlCommand(ls, lCursor).ExecuteNonQuery() > 0;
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
