/*
 * Holds one reservation type (code, description, active and complimentary flags) and saves it to
 * the GarletorReservationTypes table. An id of -1 marks an unsaved type: Save then takes a new id
 * from GarletorSequence and inserts, and otherwise updates the row by id. Both paths write VenueID
 * as 0. After a successful write, Save reloads GarletorCache.ResTypes through
 * GarletorReservationTypes.LoadAll.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlReservationType
    {
        // class variables
        private Int32 mResTypeID;
        private bool mIsActive;
        private string mCode;
        private string mDescription; 
        private bool mIsComplimentary; 

        /// <summary>
        /// Property - Reservation type id
        /// </summary>
        public Int32 ReservationTypeID
        {
            get { return mResTypeID; }
            set { mResTypeID = value; }
        }
        /// <summary>
        /// Property - the is active
        /// </summary>
        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }
        /// <summary>
        /// Property - the res type code
        /// </summary>
        public string Code
        {
            get { return mCode; }
            set { mCode = value; }
        }
        /// <summary>
        /// Property - the res type description
        /// </summary>
        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }
        /// <summary>
        /// Property - is complimentary
        /// </summary>
        public bool IsComplimentary
        {
            get { return mIsComplimentary; }
            set { mIsComplimentary = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SdlReservationType()
        {
            // -1 is the value Save tests for when choosing between insert and update.
            mResTypeID = -1;
            mIsActive = true;
            mCode = "";
            mDescription = "";
            mIsComplimentary = false;
        }

        /// <summary>
        /// Generates a new unique id if required and then saves the reservation type to the system
        /// </summary>
        /// <returns>True once saved</returns>
        public bool Save()
        {
            string sQry;
            SqlConnection oConn = Utils.newConnection();
            // Any id other than -1, including 0, takes the update path.
            if (mResTypeID == -1)
            {
                // get the next id
                mResTypeID = GarletorSequence.GetNextValue("GarletorReservationTypes");

                // The insert fixes VenueID at 0 and IsActive at true, so mIsActive is not used for
                // new rows, while IsComplimentary is taken from the object.
                sQry = "INSERT INTO GarletorReservationTypes " +
                        "(ReservationTypeID,VenueID,IsActive,Code,Description,IsComplimentary ) VALUES (" +
                        Utils.SQLSetIdStr(mResTypeID) + "," + 0 + "," + Utils.SQLBoolean(true) + ",@Code," +
                        "@Description," + Utils.SQLBoolean(mIsComplimentary) + ")";
            }
            else
            {
                // The update also sets VenueID back to 0 and, unlike the insert, writes the
                // current IsActive value.
                sQry = "UPDATE GarletorReservationTypes SET " +
                        " VenueID=0," + "IsActive=" + Utils.SQLBoolean(mIsActive) + "," + "Code =@Code," + "Description =@Description," +"IsComplimentary=" + Utils.SQLBoolean(mIsComplimentary) +
                        " WHERE ReservationTypeID =" + mResTypeID.ToString();
            }

            try
            {
                oConn.Open();

                SqlCommand oCom = new SqlCommand(sQry, oConn);
                // Code and Description are sent as parameters, with null replaced by an empty
                // string; the two flags are built into the SQL text through Utils.SQLBoolean.
                oCom.Parameters.AddWithValue("@Code", mCode ?? "");
                oCom.Parameters.AddWithValue("@Description", mDescription ?? "");
                oCom.ExecuteNonQuery();

                oConn.Close();

            }
            catch (Exception ex)
            {
                // Only an opened connection is closed. The error is then wrapped with the type id,
                // which after an insert attempt already holds the new sequence value.
                if (oConn.State == ConnectionState.Open)
                {
                    oConn.Close();
                }
                throw new Exception("Could not save Reservation Type " + mResTypeID.ToString(), ex);
            }

            // reload the cached res types
            GarletorCache.ResTypes= GarletorReservationTypes.LoadAll();

            // True is returned only after both the write and the cache reload have succeeded; any
            // failure throws instead.
            return true;
        }
    }
}
