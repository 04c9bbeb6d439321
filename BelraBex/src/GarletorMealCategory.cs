/*
 * Keeps one meal category in memory and writes it to the GarletorMealCategory table. A new object
 * carries ID -1, and Save reads that as "not yet stored": it takes the next sequence value and
 * inserts a row. Any other ID makes Save update the existing row for that ID. After a successful
 * write, Save reloads the cached list of all meal categories, so readers of GarletorCache see the
 * change.
 */
namespace BelraBex
{
    using System;
    using System.Data.SqlClient;

    public class SdlMealCategory
    {
        int mMealCategoryID;
        bool mIsActive;
        bool mChargeOnArrival;
        string mDescription;

        #region PROPERTIES
        #region MealCategoryID
        public int MealCategoryID
        {
            get
            {
                return this.mMealCategoryID;
            }
            set
            {
                mMealCategoryID = value;
            }
        }
        #endregion

        #region IsActive
        public bool IsActive
        {
            get
            {
                return this.mIsActive;
            }
            set
            {
                this.mIsActive = value;
            }
        }
        #endregion

        #region Description
        public string Description
        {
            get
            {
                return this.mDescription;
            }
            set
            {
                this.mDescription = value;
            }
        }
        #endregion

        #region ChargeOnArrival
        public bool ChargeOnArrival
        {
            get
            {
                return this.mChargeOnArrival;
            }
            set
            {
                this.mChargeOnArrival = value;
            }
        }
        #endregion

        #endregion
        /// <summary>
        /// A fresh category is active, charged on arrival and has an empty description. The ID -1
        /// is the marker Save checks to choose an insert over an update.
        /// </summary>
        public SdlMealCategory()
        {
            this.mMealCategoryID = -1;
            this.mIsActive = true;
            this.mChargeOnArrival = true;
            this.mDescription = "";
        }
        public bool Save()
        {
            string sql;
            // Captured before the ID is replaced by a sequence value, because after that the ID no
            // longer shows whether this call inserted. The catch block relies on it to restore -1.
            bool isNew = this.mMealCategoryID == -1;
            SqlConnection conn = SBase.Utils.newConnection();
            if (this.mMealCategoryID == -1)
            {
                // The ID is assigned before the insert runs; if the insert fails the ID is
                // reset to -1 so the next save inserts again.
                this.mMealCategoryID = GarletorSequence.GetNextValue("GarletorMealCategory");
                // The insert writes IsActive as true whatever mIsActive holds; only the update
                // writes the field's value.
                sql = "INSERT INTO GarletorMealCategory (MealCategoryID,Description,IsActive,ChargeOnArrival) VALUES (" + SBase.Utils.SQLSetIdStr(this.mMealCategoryID) + ",@Description," + SBase.Utils.SQLBoolean(true) + "," + SBase.Utils.SQLBoolean(mChargeOnArrival) + ")";
            }
            else
            {
                sql = "UPDATE GarletorMealCategory SET Description =@Description ,IsActive=" + SBase.Utils.SQLBoolean(mIsActive) + " ,ChargeOnArrival=" + SBase.Utils.SQLBoolean(mChargeOnArrival) + " WHERE MealCategoryID =" + mMealCategoryID.ToString();
            }
            try
            {
                conn.Open();
                SqlCommand comm = new SqlCommand(sql, conn);
                // The description is the only value sent as a parameter, and a null description is
                // stored as an empty string.
                comm.Parameters.AddWithValue("@Description", this.mDescription ?? "");
                comm.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                int failedID = this.mMealCategoryID;
                if (isNew)
                    this.mMealCategoryID = -1;
                // The message carries the ID that was tried, read before the reset, and the
                // original exception is kept as the inner exception.
                throw new Exception("Could not save Meal Category " + failedID.ToString(), ex);
            }
            // Runs only after the statement succeeded. A failure throws first, so the cache is not
            // reloaded, and Save never returns false.
            GarletorCache.MealCategories = GarletorMealCategories.LoadAll();
            return true;
        }

    }
}
