/*
 * Holds one referral (ID, active flag, trimmed name) and writes it to the GarletorReferals table:
 * an ID of -1 causes an insert under a newly drawn ID, any other ID updates the existing row, and
 * a successful write is followed by GarletorReferals.Reload().
 */
namespace BelraBex
{
    using System;
    using System.Data.SqlClient;
    using SBase;

    public class SdlReferal
    {
        int mReferalID;
        bool mIsActive;
        string mName;
                
        public int ReferalID { set { mReferalID = value; } get { return mReferalID; } }
        public bool IsActive { set { mIsActive = value; } get { return mIsActive; } }
        public string Name { set { mName = value.Trim(); } get { return mName; } }

        public bool Save()
        {
            string _sql;
            SqlConnection _DBCon = Utils.newConnection();

            // A new row draws its ID from GarletorSequence and stores it in mReferalID before the
            // insert, so a second Save on the same object takes the update branch. New rows are
            // written as active whatever mIsActive holds.
            if (mReferalID == -1)
            {
                mReferalID = GarletorSequence.GetNextValue("GarletorReferals");
                _sql = "INSERT INTO GarletorReferals        (ReferalID,IsActive,Name) " +
                                        "VALUES (" + Utils.SQLSetIdStr(mReferalID) + ","+Utils.SQLBoolean(true)+ "," + Tables.SQLString("GarletorReferals", "Name", mName, false) + ")";
            }
            else
            {
                _sql = "UPDATE GarletorReferals SET IsActive=" + Utils.SQLBoolean(mIsActive) + ",Name=" + Tables.SQLString("GarletorReferals", "Name", mName, false) +
                                        " WHERE ReferalID = " + mReferalID.ToString();
            }

            try
            {
                _DBCon.Open();
                SqlCommand _Comm = new SqlCommand(_sql, _DBCon);

                _Comm.ExecuteNonQuery();
                _DBCon.Close();
            }
            catch (Exception exp)
            {
                _DBCon.Close();
                // The message is kept and the original exception is wrapped, so Reload below is
                // skipped when the write fails.
                throw new Exception( exp.Message,exp);
            }

            // Reached only after ExecuteNonQuery returned, so the method returns true whether or
            // not any row was actually affected.
            GarletorReferals.Reload();

            return true;
        }

    }
}
