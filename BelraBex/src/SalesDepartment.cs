/*
 * Holds one sales department as plain properties over private fields and writes it to
 * SdlSalesDepartments. Save chooses by id: a non-positive id takes the next value from the
 * SdlSalesDepartments sequence and inserts, while a positive id updates the row with that
 * DepartmentID. After a save that did not throw, the whole SdlCache.SalesDepartments list is
 * reloaded through SalesDepartments.LoadAll, so code reading the cache sees the change.
 */
using System;
using System.Web;
using SBase;

namespace BelraBex
{
    public class SalesDepartment
    {
        /// <summary>
        /// Gets/sets the name
        /// </summary>
        public string Name { get { return mName; } set { mName = value; } }

        /// <summary>
        /// Gets/sets the description
        /// </summary>
        public string Description { get { return mDescription; } set { mDescription = value; } }

        /// <summary>
        /// Gets/sets the Location
        /// </summary>
        public string Location { get { return mLocation; } set { mLocation = value; } }

        /// <summary>
        /// Gets/sets the Printer
        /// </summary>
        public string Printer { get { return mPrinter; } set { mPrinter = value; } }

        /// <summary>
        /// Gets/sets the ID
        /// </summary>
        public int SalesDepartmentID { get { return mSalesDepartmentID; } set { mSalesDepartmentID = value; } }

        /// <summary>
        /// Gets/sets the StorageAreaID
        /// </summary>
        public int StorageAreaID { get { return mStorageAreaID; } set { mStorageAreaID = value; } }

        /// <summary>
        /// Gets/Sets whether active
        /// </summary>
        public bool IsActive { get { return mIsActive; } set { mIsActive = value; } }




        /// <summary>
        /// -1 marks a department that has not been saved yet. Save treats any value of zero or
        /// below as new.
        /// </summary>
        private int mSalesDepartmentID = -1;
        private string mName = "";
        private string mDescription = "";
        private string mLocation = "";
        private string mPrinter = "";
        private int mStorageAreaID = -1;
        private bool mIsActive = true;
        /// <summary>
        /// Sets again the same defaults the field initializers already give. Location goes through
        /// its property, which writes the same field.
        /// </summary>
        public SalesDepartment()
        {
            mName = "";
            Location = "";
            mPrinter = "";
            mIsActive = true;
            mDescription = "";
            mSalesDepartmentID = -1;
            mStorageAreaID = -1;
        }

        /// <summary>
        /// Save the sales Department
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            bool Result = false;
            string vSQL;
            System.Data.SqlClient.SqlConnection connection = Utils.newConnection();

            if (mSalesDepartmentID <= 0)
            {
                // The id is assigned before the INSERT text is built, so the new id is written
                // into the row and stays on the object afterwards.
                mSalesDepartmentID = SdlSequence.GetNextValue("SdlSalesDepartments");
                vSQL = "INSERT INTO SdlSalesDepartments " +
                    " ( DepartmentID,Name,Description,Location,Printer,IsActive,StorageAreaID) " +
                    " VALUES (" + Utils.SQLSetIdStr(mSalesDepartmentID) + "," +
                    Utils.SQLString(mName, false) + "," +
                    Utils.SQLString(mDescription, true) + "," +
                    Utils.SQLString(mLocation, true) + "," +
                    Utils.SQLString(mPrinter, true) + "," +
                    Utils.SQLBoolean(mIsActive) + "," +
                    Utils.SQLSetIdStr(mStorageAreaID) + ")";
            }
            else
            {
                // The UPDATE also rewrites DepartmentID to its own value and matches the row by
                // that same id.
                vSQL = "UPDATE SdlSalesDepartments SET" +
                    " DepartmentID=" + Utils.SQLSetIdStr(mSalesDepartmentID) + "," +
                    " Name=" + Utils.SQLString(mName, false) + "," +
                    " Description=" + Utils.SQLString(mDescription, true) + "," +
                    " Location=" + Utils.SQLString(mLocation, true) + "," +
                    " Printer=" + Utils.SQLString(mPrinter, true) + "," +
                    " IsActive=" + Utils.SQLBoolean(mIsActive) + "," +
                    " StorageAreaID=" + Utils.SQLSetIdStr(mStorageAreaID) +
                    " WHERE DepartmentID=" + mSalesDepartmentID.ToString();
            }
            try
            {
                connection.Open();
                // Result is true when the statement affected at least one row. An update for an id
                // with no row gives false without an error.
                Result = (new System.Data.SqlClient.SqlCommand(vSQL, connection)).ExecuteNonQuery() > 0;
                connection.Close();
            }
            catch (Exception ex)
            {
                connection.Close();
                throw new Exception("Error saving SalesDepartmentID " + mSalesDepartmentID.ToString(), ex);
            }
            // The reload runs only when the save did not throw. It replaces the whole cached list
            // rather than patching one entry, so each save costs a full table read.
            SdlCache.SalesDepartments = BelraBex.SalesDepartments.LoadAll();
            return Result;
        }
    }
}
