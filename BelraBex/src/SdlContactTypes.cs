/*
 * Holds contact types read from the shared contact-type table and reports which data sections each
 * type carries. LoadAll reads every row into a fresh list. GetContactType searches
 * SdlCache.LuContactTypes, so that cache must already hold such a list for lookups to succeed.
 * Each SdlContactType decodes its DataFlag bit mask and its DisplayFlag into read-only booleans.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlContactType : SdlLookupElement
    {
        private string mName;
        private int mContactTypeID;
        private int mDataFlag;
        private int mDisplayFlag;

        /// <summary>
        /// True for any positive DisplayFlag; zero and negative values both read as false.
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
        /// Each has… property tests one bit of DataFlag, doubling from 1 for hasGeneralData up to
        /// 128 for hasTasksData. For example, DataFlag 5 sets bits 1 and 4, so hasGeneralData and
        /// hasFamilyData are true and the rest are false. Values assigned to these properties are
        /// ignored; change DataFlag instead.
        /// </summary>
        public bool hasGeneralData
        {
            get { return (mDataFlag & 1) > 0; }
            set { }
        }

        public bool hasEmployeeData
        {
            get { return (mDataFlag & 2) > 0; }
            set { }
        }

        public bool hasFamilyData
        {
            get { return (mDataFlag & 4) > 0; }
            set { }
        }

        public bool hasCommHistData
        {
            get { return (mDataFlag & 8) > 0; }
            set { }
        }

        public bool hasAddressData
        {
            get { return (mDataFlag & 16) > 0; }
            set { }
        }

        public bool hasProfileData
        {
            get { return (mDataFlag & 32) > 0; }
            set { }
        }

        public bool hasInterestData
        {
            get {return (mDataFlag & 64) > 0; }
            set { }
        }
        public bool hasTasksData
        {
            get { return (mDataFlag & 128) > 0; }
            set { }
        }

        public String ContactTypeName
        {
            get { return mName; }
            set { mName = value; }
        }

        public int DataFlag
        {
            get { return mDataFlag; }
            set { mDataFlag = value; }
        }
        public int DisplayFlag
        {
            get { return mDisplayFlag; }
            set { mDisplayFlag = value; }
        }
        public int ContactTypeID
        {
            get { return mContactTypeID; }
            set { mContactTypeID = value; }
        }

    }

    public class SdlContactTypes
    {
        public SdlContactTypes()
        {
        }

        public static SdlContactType GetContactType(int contTypeID)
        {

            // Returns null when the cache is not loaded, the ID is negative, or no cached type has
            // that ID. ID 0 is still searched, and the first match wins.
            if (SdlCache.LuContactTypes != null && contTypeID >= 0)
            {
                foreach (SdlContactType ct in SdlCache.LuContactTypes)
                {
                    if (contTypeID == ct.ContactTypeID)
                    {
                        return ct;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// load all the SdlContactType objects from the database..
        /// </summary>
        /// <returns></returns>
        public static List<SdlContactType> LoadAll()
        {
            SqlDataReader reader;
            SqlConnection cn = Utils.newConnection();
            List<SdlContactType> tempContactTypes = new List<SdlContactType>();
            try
            {

                // The table name comes from SdlCache.GetSharedTableName rather than being fixed in
                // the query.
                string sql = "SELECT ContactTypeID, Name, DataFlag, DisplayFlag FROM " + SdlCache.GetSharedTableName("SdlContactTypes");
                cn.Open();
                SqlCommand cmd = new SqlCommand(sql, cn);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    SdlContactType toAdd = new SdlContactType();
                    toAdd.ContactTypeID = reader.GetInt32(0);
                    // ContactTypeID, Name and DataFlag are read without NULL checks, so a NULL in
                    // any of them fails the whole load. Only DisplayFlag defaults to 0.
                    toAdd.ContactTypeName = reader.GetString(1);
                    toAdd.DataFlag = reader.GetInt32(2);
                    toAdd.DisplayFlag = reader.IsDBNull(3) ? 0 : reader.GetInt32(3);
                    tempContactTypes.Add(toAdd);
                }

                reader.Close();
                cn.Close();

            }
            catch (Exception ex)
            {
                cn.Close();
                throw new Exception("Could not load all the Contact Types", ex);
            }
            // The list is created anew on every call and is not stored in the cache here.
            return tempContactTypes;
        }

    }

}
