/*
 * Holds one sub-category and writes it to GarletorSubCategories, choosing INSERT or UPDATE by
 * whether it already has an ID. A Save that does not throw reloads SdlCache.SubCategories, so
 * lookups filtered from that cache see the change.
 */
using SBase;
using System;
using System.Data.SqlClient;
namespace BelraBex
{
    public class SubCategory
    {
        int mSubCategoryID = -1;
        public int SubCategoryID
        {
            get { return mSubCategoryID; }
            set {mSubCategoryID = value; }
        }

        string mName = "";
        public string Name
        {
            get { return mName; }
            set {mName = value; }
        }

        string mDescription = "";
        public string Description
        {
            get { return mDescription; }
            set {mDescription = value; }
        }

        int mProductTypeID = -1;
        public int ProductTypeID
        {
            get { return mProductTypeID; }
            set {mProductTypeID = value; }
        }

        bool mIsActive = true;
        public bool IsActive
        {
            get { return mIsActive; }
            set {mIsActive = value; }
        }

        /// <summary>
        /// Repeats the field initialisers: -1 IDs mean unsaved or unlinked, and a new sub-category
        /// starts active.
        /// </summary>
        public SubCategory()
        {
            mSubCategoryID = -1;
            mName = "";
            mDescription = "";
            mProductTypeID = -1;
            mIsActive = true;
        }

        public bool Save()
        {
            bool rc = false;
            string sql;

            SqlConnection conn = Utils.newConnection();

            // A new record takes its ID from the sequence before the insert, so after Save the
            // object carries the stored ID; if the insert fails the object is marked new again.
            bool isNew = mSubCategoryID <= 0;
            if (isNew)
            {
                mSubCategoryID = SdlSequence.GetNextValue("GarletorSubCategories");

                sql = "INSERT INTO GarletorSubCategories "
                    + " (SubCategoryID,Name,Description,ProductTypeID,IsActive)"
                    + " VALUES ("
                    + Utils.SQLSetIdParm(mSubCategoryID)
                    + "," + Utils.SQLString(mName, false)
                    + "," + Utils.SQLString(mDescription, true)
                    + "," + Utils.SQLSetIdParm(mProductTypeID)
                    + "," + Utils.SQLBoolean(mIsActive)
                    + ")";
            }
            else
            {
                // The UPDATE also sets SubCategoryID to its current value, leaving the key
                // unchanged; the WHERE clause does the matching.
                sql = "UPDATE GarletorSubCategories SET"
                    + "  SubCategoryID=" + Utils.SQLSetIdParm(mSubCategoryID)
                    + ",Name=" + Utils.SQLString(mName, false)
                    + ",Description=" + Utils.SQLString(mDescription, true)
                    + ",ProductTypeID=" + Utils.SQLSetIdParm(mProductTypeID)
                    + ",IsActive=" + Utils.SQLBoolean(mIsActive)
                    + " WHERE SubCategoryID=" + mSubCategoryID.ToString();
            }

            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                // True only when a row was affected, so an UPDATE whose ID no longer exists
                // returns false instead of throwing.
                rc = cmd.ExecuteNonQuery() > 0;
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                Exception err = new Exception("Error saving SubCategoryID" + mSubCategoryID.ToString(), ex);
                if (isNew)
                    mSubCategoryID = -1;
                throw err;
            }
            
			// Reached only when the statement did not throw, including an UPDATE that matched
			// nothing; on a thrown error the cache is left as it was.
			SdlCache.SubCategories = SubCategories.LoadAll();
            return rc;
        }
    }
}
