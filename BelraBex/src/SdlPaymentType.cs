/*
 * Loads payment types from the SdlPaymentTypes table into a list, which callers keep in
 * SdlCache.PaymentTypes, and answers lookups by id by scanning that cached list. SdlPaymentType
 * holds one row. Its Save either inserts or updates, then reloads the whole list into the cache
 * through LoadAll, so a lookup done after Save returns sees the saved values. TransExist is
 * computed at load time from the transactions table and is never written by Save.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using SBase;

namespace BelraBex
{
    public class SdlPaymentTypes
    {
        public SdlPaymentTypes()
        {
        }

        public static Boolean Reload() {
            return true;
        }

        /// <summary>
        /// Linear scan of the cached list. Returns null when the cache is null, when the id is zero
        /// or negative, or when no entry matches; if ids repeat, the first match in list order
        /// wins.
        /// </summary>
        public static SdlPaymentType GetPaymentType(Int32 pPayTypeID) {
            if (SdlCache.PaymentTypes != null && pPayTypeID > 0)
                foreach (SdlPaymentType lPaymentType in SdlCache.PaymentTypes)
                    if (pPayTypeID == lPaymentType.PaymentTypeID)
                        return lPaymentType;
            return null;
        }

        /// <summary>
        /// Same scan as GetPaymentType, but every no-match case returns "", so a caller cannot tell
        /// a missing type from one whose Name is empty.
        /// </summary>
        public static String GetPaymentTypeName(Int32 pPayTypeID) {
            if (SdlCache.PaymentTypes != null && pPayTypeID > 0)
                foreach (SdlPaymentType lPaymentType in SdlCache.PaymentTypes)
                    if (pPayTypeID == lPaymentType.PaymentTypeID)
                        return lPaymentType.Name;
            return "";
        }

        /// <summary>
        /// Same scan again, returning Description; types stored with a NULL description were loaded
        /// as "", so they also give "".
        /// </summary>
        public static String GetPaymentTypeDescription(Int32 pPayTypeID) {
            if (SdlCache.PaymentTypes != null && pPayTypeID > 0)
                foreach (SdlPaymentType lPaymentType in SdlCache.PaymentTypes)
                    if (pPayTypeID == lPaymentType.PaymentTypeID)
                        return lPaymentType.Description;
            return "";
        }

        /// <summary>
        /// Uses a fresh connection on every call and returns rows sorted by PaymentTypeID, then
        /// Name. Any failure is logged and rethrown wrapped, so a caller gets either the full list
        /// or an exception, never a partial list.
        /// </summary>
        public static List<SdlPaymentType> LoadAll()
        {
            SqlConnection lConnection = SBase.Utils.newConnection();
            List<SdlPaymentType> lList = new List<SdlPaymentType>();
            try
            {
                // The TransExist column is the id of any one SdTransactions row using this payment
                // type, or NULL when none exists; the reader below only checks whether SQLGetId
                // turns it into a positive value.
                SqlCommand lCommand = new SqlCommand("SELECT " +
                                " SdlPaymentTypes.PaymentTypeID,SdlPaymentTypes.Name,SdlPaymentTypes.Description,SdlPaymentTypes.IsActive,SdlPaymentTypes.DispSelection,(SELECT TOP 1 SdTransactions.TransactionID FROM SdTransactions WITH (NOLOCK) WHERE SdTransactions.PaymentTypeID=SdlPaymentTypes.PaymentTypeID) AS TransExist,SdlPaymentTypes.PosSelectable" +
                                " FROM SdlPaymentTypes ORDER BY PaymentTypeID,Name", lConnection);
                lConnection.Open();
                SqlDataReader lData = lCommand.ExecuteReader();
                while (lData.Read())
                {
                    SdlPaymentType lPaymentType = new SdlPaymentType();
                    lPaymentType.PaymentTypeID = Utils.SQLGetId(lData, 0);
                    // Name is read without a DBNull check, so every row needs a non-NULL Name.
                    // Description maps NULL to "", matching how Save writes a blank description as
                    // NULL.
                    lPaymentType.Name = lData.GetString(1).Trim();
                    lPaymentType.Description = lData.IsDBNull(2) ? "" : lData.GetString(2).Trim();
                    // The three bit columns are read straight as Boolean, so they must be non-NULL
                    // in every row.
                    lPaymentType.IsActive = lData.GetBoolean(3);
                    lPaymentType.DispSelection = lData.GetBoolean(4);
                    // True only when SQLGetId returns a value above zero for the subquery column.
                    lPaymentType.TransExist = (Utils.SQLGetId(lData, 5) > 0);
                    lPaymentType.PosSelectable = lData.GetBoolean(6);
                    lList.Add(lPaymentType);
                }
                lData.Close();
                lConnection.Close();
            }
            catch (Exception e)
            {
                lConnection.Close();
                Utils.WriteLog(e, Utils.LogType.Error);
                throw new Exception("Could not load all the Payment Types", e);
            }
            return lList;
        }
    }

    /// <summary>
    /// One payment type row. A PaymentTypeID of zero or below marks a record that has not been
    /// inserted yet, and Save uses exactly that test to choose INSERT over UPDATE.
    /// </summary>
    public class SdlPaymentType
    {
        private Int32 mPaymentTypeID = -1;
        private String mName = "";
        private String mDescription = "";
        private Boolean mIsActive = true;
        private Boolean mDispSelection = true;
        private Boolean mTransExist = true;
        private Boolean mPosSelectable = false;
        public Int32 PaymentTypeID { get { return mPaymentTypeID; } set { mPaymentTypeID = value; } }
        public String Name { get { return mName; } set { mName = value; } }
        public String Description { get { return mDescription; } set { mDescription = value; } }
        public Boolean IsActive { get { return mIsActive; } set { mIsActive = value; } }
        public Boolean TransExist { get { return mTransExist; } set { mTransExist = value; } }
        public Boolean DispSelection { get { return mDispSelection; } set { mDispSelection = value; } }
        public Boolean PosSelectable { get { return mPosSelectable; } set { mPosSelectable = value; } }


        /// <summary>
        /// Repeats the field initializers. TransExist is not set here, so a new object keeps its
        /// initializer value of true until LoadAll sets it from the database.
        /// </summary>
        public SdlPaymentType()
        {
            mPaymentTypeID = -1;
            mName = "";
            mDescription = "";
            mIsActive = true;
            mDispSelection = true;
            mPosSelectable = false;
        }
        /// <summary>
        /// Returns true only when the statement affects exactly one row. An UPDATE with an unknown
        /// id returns false without throwing. The cache is refreshed after any statement that runs
        /// without an exception, including one that affected no rows.
        /// </summary>
        public Boolean Save()
        {
            Boolean lOK = false;
            String lSQL;
            String lName;
            Boolean lInsert = mPaymentTypeID <= 0;

            SqlConnection lConnection = SBase.Utils.newConnection();
            if (mPaymentTypeID <= 0)
            {
                // The id is taken from the sequence before the insert runs and is cleared again if the
                // insert fails, so a retry will insert again.
                mPaymentTypeID = SdlSequence.GetNextValue("SdlPaymentTypes");
                // The insert path trims Name, while the update path below stores mName exactly as
                // it is.
                lName = mName.Trim();
                lSQL = "INSERT INTO SdlPaymentTypes (PaymentTypeID,Name,Description,IsActive,DispSelection,PosSelectable) VALUES (" +
                   mPaymentTypeID.ToString() + "," +
                   "@Name," +
                   (mDescription == null || mDescription.Trim().Length == 0 ? "NULL" : "@Description") + "," +
                   Utils.SQLBoolean(mIsActive) + "," +
                   Utils.SQLBoolean(mDispSelection) + "," +
                   Utils.SQLBoolean(mPosSelectable) +
                   ")";
            }
            else
            {
                lName = mName;
                lSQL = "UPDATE SdlPaymentTypes SET " +
                    "Name=@Name," +
                    "Description=" + (mDescription == null || mDescription.Trim().Length == 0 ? "NULL" : "@Description") + "," +
                    "IsActive=" + Utils.SQLBoolean(mIsActive) + "," +
                    "DispSelection=" + Utils.SQLBoolean(mDispSelection) + "," +
                    "PosSelectable=" + Utils.SQLBoolean(mPosSelectable) +
                    " WHERE PaymentTypeID=" + mPaymentTypeID.ToString();
            }
            try
            {
                lConnection.Open();
                SqlCommand lCommand = new SqlCommand(lSQL, lConnection);
                lCommand.Parameters.Add("@Name", SqlDbType.VarChar).Value = (object)lName ?? DBNull.Value;
                // The parameter is added even when the SQL text uses the NULL literal; in that
                // case the text does not reference it.
                lCommand.Parameters.Add("@Description", SqlDbType.VarChar).Value = mDescription == null ? "" : mDescription.Trim();
                lOK = lCommand.ExecuteNonQuery() == 1;
                if (lInsert && !lOK) mPaymentTypeID = -1;
                lConnection.Close();
                // If LoadAll throws after a successful insert, control goes to the catch below
                // with lOK already true, so the new id is kept even though Save throws.
                SdlCache.PaymentTypes = SdlPaymentTypes.LoadAll();
            }
            catch (Exception e)
            {
                lConnection.Close();
                // The message is built before the id reset, so on a failed insert it names the
                // sequence id that was tried.
                Exception lEx = new Exception("Could not save PaymentTypeID=" + mPaymentTypeID.ToString(), e);
                if (lInsert && !lOK) mPaymentTypeID = -1;
                throw lEx;
            }
            return lOK;
        }
    }
}
