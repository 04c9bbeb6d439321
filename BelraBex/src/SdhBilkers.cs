/*
 * Holds one row of the SdBilkers table and moves it to and from SQL Server. Load reads a row by ID
 * together with the venue name and the contact's full name, taken by subqueries from SdVenues and
 * from the shared contacts table that SdlCache names. Save inserts when BilkerID is below 1,
 * taking a new ID from SdlSequence, and otherwise updates the row with that ID. Database errors
 * from either method are rethrown wrapped in an exception that names the bilker ID.
 */
using System;
using System.Data.SqlClient;
/*
    Encapsulation of a Bilkers record.
*/
namespace BelraBex
{
    public class SdhBilkers
    {
        private int mBilkerID;
        private int mContactID;
        private int mVenueID;
        private string mCaseNumber;
        private string mOffence;
        private string mContactDetail;
        private string mVenueName;

        public string VenueName
        {
            get { return mVenueName; }
            set { mVenueName = value; }
        }

        public string ContactDetail
        {
            get { return mContactDetail; }
            set { mContactDetail = value; }
        }

        public int BilkerID
        {
            get { return mBilkerID; }
            set { mBilkerID = value; }
        }
        public int ContactID
        {
            get { return mContactID; }
            set { mContactID = value; }
        }
        public int VenueID
        {
            get { return mVenueID; }
            set { mVenueID = value; }
        }
        public string CaseNumber
        {
            get { return mCaseNumber; }
            set { mCaseNumber = value; }
        }
        public string Offence
        {
            get { return mOffence; }
            set { mOffence = value; }
        }


        public SdhBilkers()
        {

        }

        /// <summary>
        /// Returns false without touching the database for an ID of 0 or less, and false when no
        /// row matches, leaving the fields as they were. NULL columns become -1 for IDs and the
        /// empty string for text.
        /// </summary>
        public bool Load(int pBilkerID)//Loads a record from the database according to the ID
        {
            if (pBilkerID <= 0)
            {
                return false;
            }

            bool RetCode = false;

            SqlDataReader resultsReader;

            SqlConnection OleDbConnection = SBase.Utils.newConnection();

            String strSQL;

            try
            {
                // The contact name is ISNULL(FirstName,'') + ' ' + LastName. A missing first name
                // gives a leading space before the last name, while a NULL LastName makes the
                // whole value NULL, so ContactDetail is empty.
                strSQL = "SELECT BilkerID,ContactID,VenueID,(Select Name From SdVenues Where VenueID = SdBilkers.VenueID),(Select ISNULL(FirstName,'') + ' ' + LastName From " + SdlCache.GetSharedTableName("SdContacts") + " Where Row_ContactID = SdBilkers.ContactID),CaseNumber,Offence FROM SdBilkers WHERE BilkerID=" + pBilkerID.ToString();
                OleDbConnection.Open();

                SqlCommand oleDbCommand = new SqlCommand(strSQL,
                               OleDbConnection);

                resultsReader = oleDbCommand.ExecuteReader();

                if (resultsReader.Read())
                {
                    RetCode = true;
                    mBilkerID = resultsReader.IsDBNull(0) ? -1 : resultsReader.GetInt32(0);
                    mContactID = resultsReader.IsDBNull(1) ? -1 : resultsReader.GetInt32(1);
                    mVenueID = resultsReader.IsDBNull(2) ? -1 : resultsReader.GetInt32(2);
                    mVenueName = resultsReader.IsDBNull(3) ? "" : resultsReader.GetString(3);
                    mContactDetail = resultsReader.IsDBNull(4) ? "" : resultsReader.GetString(4);
                    mCaseNumber = resultsReader.IsDBNull(5) ? "" : resultsReader.GetString(5);
                    mOffence = resultsReader.IsDBNull(6) ? "" : resultsReader.GetString(6);
                }
                resultsReader.Close();

                OleDbConnection.Close();

            }
            catch (System.Exception ex)
            {
                OleDbConnection.Close();
                throw new System.Exception("SdlBilkers : Error in Bilkers table, could not load Bilker  (" + pBilkerID.ToString() + ")'s details...", ex);
            }

            return RetCode;
        }

        /// <summary>
        /// Returns false without saving unless VenueID and ContactID are both positive. VenueName
        /// and ContactDetail are never written; they only come from Load.
        /// </summary>
        public bool Save() // Save a record to the Bilkers table
        {
            if (mVenueID <= 0) { return false; }
            if (mContactID <= 0) { return false; }

            int lOriginalID = mBilkerID;
            try
            {
                SqlConnection OleDbConnection = SBase.Utils.newConnection();
                string SQL = "";


                if (mBilkerID < 1)
                {
                    // The sequence value is taken before the insert, so a failed insert still uses
                    // up an ID; mBilkerID is put back to its previous value on failure.
                    mBilkerID = SdlSequence.GetNextValue("SdBilkers");
                    SQL = "Insert Into SdBilkers" +
                          "(ContactID,VenueID,CaseNumber,Offence,BilkerID)" +
                          "Values(@ContactID,@VenueID,@CaseNumber,@Offence,@BilkerID)";
                }

                else
                {
                    SQL =
                            "Update SdBilkers " +
                            "Set ContactID=@ContactID,VenueID=@VenueID,CaseNumber=@CaseNumber,Offence=@Offence " +
                            "Where BilkerID=@BilkerID";
                }

                SqlCommand cmd = new SqlCommand(SQL, OleDbConnection);
                OleDbConnection.Open();

                cmd.Parameters.Add("@ContactID", System.Data.SqlDbType.Int).Value = mContactID;
                cmd.Parameters.Add("@VenueID", System.Data.SqlDbType.Int).Value = mVenueID;
                // A null CaseNumber or Offence is sent as DBNull.Value, so NULL is written.
                cmd.Parameters.Add("@CaseNumber", System.Data.SqlDbType.VarChar).Value = (object)mCaseNumber ?? DBNull.Value;
                cmd.Parameters.Add("@Offence", System.Data.SqlDbType.VarChar).Value = (object)mOffence ?? DBNull.Value;
                cmd.Parameters.Add("@BilkerID", System.Data.SqlDbType.Int).Value = mBilkerID;

                cmd.ExecuteNonQuery();
                OleDbConnection.Close();
 
                return true;
            }
            catch (System.Exception ex)
            {
                // The message is built before the ID is put back, so it names the ID that was
                // tried, which after a failed insert is the new sequence value.
                System.Exception lError = new System.Exception("SdlBilkers : Error in Bilkers table, could not save Bilker  (" + mBilkerID.ToString() + ")'s details...", ex);
                mBilkerID = lOriginalID;
                throw lError;
            }
        }
    }
}
