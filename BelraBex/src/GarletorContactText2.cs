using System;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// One entry in the second list of contact labels, stored in the shared table named through
    /// GarletorCache.
    /// </summary>
    public class SdlContactText2
    {
        // class variables
        private Int32 mContacText2ID;
        private bool mIsActive;
        private string mName; 

        /// <summary>
        /// Property - Contact text2 id
        /// </summary>
        public Int32 ContactText2ID
        {
            get { return mContacText2ID; }
            set { mContacText2ID = value; }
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
        /// Property - the contact text2 Name
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SdlContactText2()
        {
            // -1 marks an unsaved entry; Save inserts only on exactly -1.
            mContacText2ID = -1;
            mIsActive = true;
            mName = "";
        }

        /// <summary>
        /// Generates a new unique id if required and then saves the Contact Text2 to the system
        /// </summary>
        /// <returns>True once saved</returns>
        public bool Save()
        {
            string sQry;
            SqlConnection oConn = Utils.newConnection();
            if (mContacText2ID == -1)
            {
                // get the next id
                mContacText2ID = GarletorSequence.GetNextValue("GarletorContactText2s");

                sQry = "INSERT INTO " + GarletorCache.GetSharedTableName("GarletorContactText2s") + "    (ContactText2ID,IsActive,Name) VALUES (" +
                        Utils.SQLSetIdStr(mContacText2ID) + "," + Utils.SQLBoolean(true) + ",@Name)";
            }
            else
            {
                sQry = "UPDATE " + GarletorCache.GetSharedTableName("GarletorContactText2s") + " SET "+
                        " IsActive= " + Utils.SQLBoolean(mIsActive) + ","+
                        "Name= @Name"+
                        " WHERE ContactText2ID =" + mContacText2ID.ToString();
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
                throw new Exception("Could not save Contact Text2 " + mContacText2ID.ToString(), ex);
            }

            // reload the cached contact text2s
            GarletorCache.ContactText2s= GarletorContactText2s.LoadAll();

            return true;
        }
    }
}
