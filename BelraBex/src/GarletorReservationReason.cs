/*
 * Holds one reservation reason (id, active flag and description) and writes it to the
 * GarletorReservationReasons table. A new object carries id -1, which Save turns into an insert
 * using an id taken from GarletorSequence; any other id updates the row with that id. After a
 * successful write, Save replaces GarletorCache.ReservationReasons with a fresh LoadAll so that
 * cached readers see the change.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlReservationReason
    {
        // class variables
        private Int32 mResReasonID;
        private bool mIsActive;
        private string mDescription; 

        /// <summary>
        /// Property - Reservation reason id
        /// </summary>
        public Int32 ReservationReasonID
        {
            get { return mResReasonID; }
            set { mResReasonID = value; }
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
        /// Property - the res reason description
        /// </summary>
        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SdlReservationReason()
        {
            // -1 marks an unsaved reason, and Save relies on exactly this value to choose an
            // insert over an update.
            mResReasonID = -1;
            mIsActive = true;
            mDescription = "";
        }

        /// <summary>
        /// Generates a new unique id if required and then saves the reservation reason to the system
        /// </summary>
        /// <returns>True once saved</returns>
        public bool Save()
        {
            string sQry;
            SqlConnection oConn = Utils.newConnection();
            // Only -1 leads to an insert; any other id, including 0, is treated as an existing row
            // to update.
            if (mResReasonID == -1)
            {
                // get the next id
                mResReasonID = GarletorSequence.GetNextValue("GarletorReservationReasons");

                // The insert writes IsActive as true whatever mIsActive holds, while the update
                // path below writes the current flag.
                sQry = "INSERT INTO GarletorReservationReasons " +
                        "(ReservationReasonID,IsActive,Description) VALUES (" +
                        Utils.SQLSetIdStr(mResReasonID) + "," + Utils.SQLBoolean(true) + ",@Description)";
            }
            else
            {
                sQry = "UPDATE GarletorReservationReasons SET " +
                        "IsActive=" + Utils.SQLBoolean(mIsActive) + "," +
                        "Description =@Description" +
                        " WHERE ReservationReasonID =" + mResReasonID.ToString();
            }

            try
            {
                oConn.Open();

                SqlCommand oCom = new SqlCommand(sQry, oConn);
                // The description travels as a parameter, and a null description is stored as an
                // empty string.
                oCom.Parameters.AddWithValue("@Description", mDescription ?? "");
                oCom.ExecuteNonQuery();

                oConn.Close();

            }
            catch (Exception ex)
            {
                // The connection is closed only if it got as far as opening, and the error is then
                // wrapped with the id. For a new reason, mResReasonID already holds the sequence
                // value at this point.
                if (oConn.State == ConnectionState.Open)
                {
                    oConn.Close();
                }
                throw new Exception("Could not save Reservation Reason " + mResReasonID.ToString(), ex);
            }

            // reload the cached res reasons
            GarletorCache.ReservationReasons= GarletorReservationReasons.LoadAll();

            return true;
        }
    }
}
