/*
 * Models account types read from the SdlAccountTypes table and finds them by ID. LoadAll builds
 * the full list from the database, while GetAccountType searches only the list already held in
 * SdlCache.LuAccountTypes, so that cache must be filled before a lookup can succeed. Each type
 * decodes its DataFlag bits into the has* properties.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// One account type row. The has* values are computed from DataFlag, so their empty setters
    /// ignore assignments; change DataFlag to change them.
    /// </summary>
    public class SdlAccountType
    {
        private String mName;
        private int mAccountTypeID;
        private int mDataFlag;
        private int mDisplayFlag;
        private bool mInternalAccount;

        /// <summary>
        /// True only when DisplayFlag is positive; zero and negative values both mean false.
        /// </summary>
        public bool mustDisplay
        {
            get
            {
                return mDisplayFlag > 0;
            }
            set { }
        }

        /// <summary>
        /// Each has* property tests one bit of DataFlag: 1 general, 2 bank detail, 4 contact data,
        /// 8 contact info, 16 rate details. For DataFlag 5 (4 + 1), hasGeneralData and
        /// hasContactData are true and the other three are false.
        /// </summary>
        public bool hasGeneralData
        {
            get
            {
                return ((mDataFlag & 1) > 0);
            }
            set { }
        }

        public bool hasBankDetailData
        {
            get
            {
                return ((mDataFlag & 2) > 0);
            }
            set { }
        }

        public bool hasContactData
        {
            get
            {
                return ((mDataFlag & 4) > 0);
            }
            set { }
        }

        public bool hasContactInfo
        {
            get
            {
                return ((mDataFlag & 8) > 0);
            }
            set { }
        }

        public bool hasRateDetails
        {
            get
            {
                return ((mDataFlag & 16) > 0);
            }
            set { }
        }

        public String Name { get { return mName; } set { mName = value; } }
        public int DataFlag { get { return mDataFlag; } set { mDataFlag = value; } }
        public int DisplayFlag { get { return mDisplayFlag; } set { mDisplayFlag = value; } }
        public int AccountTypeID { get { return mAccountTypeID; } set { mAccountTypeID = value; } }
        public bool InternalAccount { get { return mInternalAccount; } set { mInternalAccount = value; } }
    }

    


    public class SdlAccountTypes
    {

        /// <summary>
        /// Linear search of the cached list that returns the first entry with a matching ID. It
        /// returns null when the cache is null, when the ID is zero or negative, or when nothing
        /// matches.
        /// </summary>
        public static SdlAccountType GetAccountType(int accTypeID)
        {
            if (SdlCache.LuAccountTypes != null && accTypeID > 0)
            {
                foreach (SdlAccountType s in SdlCache.LuAccountTypes)
                {
                    if (accTypeID == s.AccountTypeID)
                    {
                        return s;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads every row into a new list, with no ORDER BY, so the order is whatever the database
        /// returns. Only DisplayFlag tolerates NULL and reads it as 0; a NULL in any other column
        /// makes the typed getter throw. Any failure closes the connection and is rethrown wrapped,
        /// so callers never receive a partial list.
        /// </summary>
        public static List<SdlAccountType> LoadAll()
        {
            SqlConnection Conn = Utils.newConnection();
            SqlDataReader DataReader;
            List<SdlAccountType> AccountTypeList = new List<SdlAccountType>();
            try
            {
                string Qry = "SELECT AccountTypeID,Name,DataFlag,DisplayFlag,InternalAccount FROM SdlAccountTypes";
                Conn.Open();
                SqlCommand Cmd = new SqlCommand(Qry, Conn);
                DataReader = Cmd.ExecuteReader();
                while (DataReader.Read())
                {
                    SdlAccountType acc = new SdlAccountType();
                    acc.AccountTypeID = DataReader.GetInt32(0);
                    acc.Name = DataReader.GetString(1);
                    acc.DataFlag = DataReader.GetInt32(2);
                    acc.DisplayFlag = (DataReader.IsDBNull(3)) ? 0 : DataReader.GetInt32(3);
                    acc.InternalAccount = DataReader.GetBoolean(4);
                    AccountTypeList.Add(acc);
                }
                DataReader.Close();
                Conn.Close();
            }
            catch (Exception Ex)
            {
                Conn.Close();
                throw new System.Exception("Could not load all the Account Types", Ex);
            }
            return AccountTypeList;
        }


    }
}
