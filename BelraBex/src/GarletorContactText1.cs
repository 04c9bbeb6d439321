using System;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// One entry in the first list of contact labels, stored in the shared table named through
    /// GarletorCache.
    /// </summary>
    public class SdlContactText1
    {
        // class variables
        private Int32 mContacText1ID;
        private bool mIsActive;
        private string mName; 

        /// <summary>
        /// Property - Contact text1 id
        /// </summary>
        public Int32 ContactText1ID
        {
            get { return mContacText1ID; }
            set { mContacText1ID = value; }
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
        /// Property - the contact text1 Name
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SdlContactText1()
        {
            // -1 marks an unsaved entry; Save inserts only on exactly -1.
            mContacText1ID = -1;
            mIsActive = true;
            mName = "";
        }

        /// <summary>
        /// Generates a new unique id if required and then saves the Contact Text1 to the system
        /// </summary>
        /// <returns>True once saved</returns>
        public bool Save()
        {
            string sQry;
            SqlConnection oConn = Utils.newConnection();
            bool bNew = (mContacText1ID == -1);
            if (bNew)
            {
                // get the next id
                mContacText1ID = GarletorSequence.GetNextValue("GarletorContactText1s");

                sQry = "INSERT INTO " + GarletorCache.GetSharedTableName("GarletorContactText1s") + "    (ContactText1ID,IsActive,Name) VALUES (" +
                        Utils.SQLSetIdStr(mContacText1ID) + "," + Utils.SQLBoolean(mIsActive) + ",@Name)";
            }
            else
            {
                sQry = "UPDATE " + GarletorCache.GetSharedTableName("GarletorContactText1s") + " SET  IsActive=" + Utils.SQLBoolean(mIsActive) + ",Name =@Name WHERE ContactText1ID =" + mContacText1ID.ToString();
            }

            try
            {
                oConn.Open();

                SqlCommand oCom = new SqlCommand(sQry, oConn);
                oCom.Parameters.AddWithValue("@Name", mName ?? "");
                oCom.ExecuteNonQuery();

                oConn.Close();

            }
            catch (Exception ex)
            {
                // The connection is closed unconditionally before the error is logged and
                // rethrown.
                oConn.Close();
                Utils.WriteLog(ex, Utils.LogType.Unexpected);
                Exception oErr = new Exception("Could not save Contact Text1 " + mContacText1ID.ToString(), ex);
                if (bNew)
                    mContacText1ID = -1;
                throw oErr;
            }

            // reload the cached contact text1s
            GarletorCache.ContactText1s= GarletorContactText1s.LoadAll();

            return true;
        }
    }
}
