/*
 * Holds one row of GarletorProductStatuses in memory and writes it back. An ID of -1 marks a
 * status not yet stored: Save then draws a new ID from GarletorSequence and inserts, otherwise it
 * updates the row with that ID. After the main statement succeeds, Save clears OnCheckIn and
 * OnCheckOut on every other row when this status sets them. It then calls
 * SdhProductStatuses.Reload so the shared GarletorCache list matches the table. MayDeactivate is a
 * separate static check against GarletorProducts.
 */
using System;
using System.Data.SqlClient;
using SBase;
using static BelraBex.Structs;
using LanteLio;

namespace BelraBex
{
    /// <summary>
    /// SdhProductStatus holds a single product status
    /// </summary>
    public class SdhProductStatus
    {
        #region SdhProductStatus Properties
        /// <summary>
        /// -1 means the status has not been stored yet, and Save uses this to choose between INSERT
        /// and UPDATE.
        /// </summary>
        public int ProductStatusID
        {
            get { return mProductStatusID; }
            set { mProductStatusID = value; }
        }
        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }
        /// <summary>
        /// When true, Save clears this flag on every other status row, and SdhProductStatuses
        /// assigns a status with this flag to a product on check-in.
        /// </summary>
        public bool OnCheckIn
        {
            get { return mOnCheckIn; }
            set { mOnCheckIn = value; }
        }
        public bool OnCheckOut
        {
            get { return mOnCheckOut; }
            set { mOnCheckOut = value; }
        }
        /// <summary>
        /// Stored in the Code column, which LoadAll reads back into Name and also uses to order the
        /// statuses.
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }
        /// <summary>
        /// The six colour bytes are the foreground and background RGB of the status, and the
        /// defaults give white text on black.
        /// </summary>
        public byte ForeColorR
        {
            get { return mColorForeR; }
            set { mColorForeR = value; }
        }
        public byte ForeColorG
        {
            get { return mColorForeG; }
            set { mColorForeG = value; }
        }
        public byte ForeColorB
        {
            get { return mColorForeB; }
            set { mColorForeB = value; }
        }
        public byte BackColorR
        {
            get { return mColorBackR; }
            set { mColorBackR = value; }
        }
        public byte BackColorG
        {
            get { return mColorBackG; }
            set { mColorBackG = value; }
        }
        public byte BackColorB
        {
            get { return mColorBackB; }
            set { mColorBackB = value; }
        }
        public string ForeColorStr
        {
            // Color.FromArgb with three bytes uses full alpha and gives an unnamed colour, so with
            // the default foreground the text reads Color [A=255, R=255, G=255, B=255].
            get { return System.Drawing.Color.FromArgb(this.ForeColorR, this.ForeColorG, this.ForeColorB).ToString(); }
        }
        public string BackColorStr
        {
            get { return System.Drawing.Color.FromArgb(this.BackColorR, this.BackColorG, this.BackColorB).ToString(); }
        }
        #endregion SdhProductStatus Properties

        #region SdhProductStatus Attributes
        /// <summary>
        /// These defaults match initialise, so a new instance is an unsaved, active status flagged
        /// for neither check-in nor check-out.
        /// </summary>
        private int mProductStatusID = -1;
        private bool mOnCheckIn = false;
        private bool mOnCheckOut = false;
        private string mName = "";
        private string mDescription = "";
        private bool mIsActive = true;
        private byte mColorForeR = 255;
        private byte mColorForeG = 255;
        private byte mColorForeB = 255;
        private byte mColorBackR = 0;
        private byte mColorBackG = 0;
        private byte mColorBackB = 0;
        #endregion SdhProductStatus Attributes

        /// <summary>
        /// Class constructor
        /// </summary>
        public SdhProductStatus()
        {
            this.initialise();
        }
        /// <summary>
        /// Initialise attributes
        /// </summary>
        public void initialise()
        {
            // Because this method is public it can also reset an existing instance, and a later
            // Save would then insert a new row instead of updating the old one.
            mProductStatusID = -1;
            mName = "";
            mDescription = "";
            mIsActive = true;
            mOnCheckIn = false;
            mOnCheckOut = false;
            this.ForeColorR = 255;
            this.ForeColorG = 255;
            this.ForeColorB = 255;
            this.BackColorR = 0;
            this.BackColorG = 0;
            this.BackColorB = 0;
        }
        /// <summary>
        /// Save the current SdhProductStatus attributes to the database
        /// </summary>
        /// <returns>bool successful</returns>
        public bool Save()
        {
            bool lSuccessful = false;
            string lCommand;
            bool lInsertPending = false;
            SqlConnection lCon = Utils.newConnection();
            if (this.ProductStatusID == -1)
            {
                // The ID is set before the insert runs; if the insert fails the ID goes back to -1
                // so that a later Save inserts again.
                this.ProductStatusID = GarletorSequence.GetNextValue("GarletorProductStatuses");
                lInsertPending = true;
                // The column list must match the order of the values that follow: ID, Code from
                // Name, IsActive, Description, the six colour bytes, then the two flags.
                lCommand = "INSERT INTO GarletorProductStatuses "
                + " ( ProductStatusID,Code,IsActive,Description,ColForeR,ColForeG,ColForeB,ColBackR,ColBackG,ColBackB,OnCheckIn,OnCheckOut) VALUES ("
                + Utils.SQLSetIdStr(this.ProductStatusID) + "," + Tables.SQLString("GarletorProducts", "Name", this.Name, false)
                + "," + Utils.SQLBoolean(this.IsActive) + "," + Tables.SQLString("GarletorProducts", "Description", this.Description, true)
                + "," + this.ForeColorR.ToString()
                + "," + this.ForeColorG.ToString()
                + "," + this.ForeColorB.ToString()
                + "," + this.BackColorR.ToString()
                + "," + this.BackColorG.ToString()
                + "," + this.BackColorB.ToString()
                + "," + Utils.SQLBoolean(this.OnCheckIn)
                + "," + Utils.SQLBoolean(this.OnCheckOut)
                + ")";
            }
            else
            {
                // The UPDATE matches only the row with this ID. If no row has it, ExecuteNonQuery
                // returns 0 and Save returns false without throwing.
                lCommand = "UPDATE GarletorProductStatuses SET IsActive=" + Utils.SQLBoolean(this.IsActive)
                + ",Code=" + Utils.SQLString(this.Name, false)
                + ",Description=" + Utils.SQLString(this.Description, true)
                + ",ColForeR=" + this.ForeColorR.ToString()
                + ",ColForeG=" + this.ForeColorG.ToString()
                + ",ColForeB=" + this.ForeColorB.ToString()
                + ",ColBackR=" + this.BackColorR.ToString()
                + ",ColBackG=" + this.BackColorG.ToString()
                + ",ColBackB=" + this.BackColorB.ToString()
                + ",OnCheckIn=" + Utils.SQLBoolean(this.OnCheckIn)
                + ",OnCheckOut=" + Utils.SQLBoolean(this.OnCheckOut)
                + " WHERE ProductStatusID=" + this.ProductStatusID.ToString();
            }
            try
            {
                lCon.Open();
                // Success means exactly one row was affected. lInsertPending is cleared right
                // after because the row now exists, so a failure in the clearing statements below
                // does not reset the ID.
                lSuccessful = new System.Data.SqlClient.SqlCommand(lCommand, lCon).ExecuteNonQuery() == 1;
                lInsertPending = false;
                //clear others if necessary
                if (this.OnCheckIn)
                {
                    lCommand = "UPDATE GarletorProductStatuses SET OnCheckIn=" + Utils.SQLBoolean(false) + " WHERE ProductStatusID<>" + this.ProductStatusID.ToString();
                    new System.Data.SqlClient.SqlCommand(lCommand, lCon).ExecuteNonQuery();
                }
                if (this.OnCheckOut)
                {
                    lCommand = "UPDATE GarletorProductStatuses SET OnCheckOut=" + Utils.SQLBoolean(false) + " WHERE ProductStatusID<>" + this.ProductStatusID.ToString();
                    new System.Data.SqlClient.SqlCommand(lCommand, lCon).ExecuteNonQuery();
                }
                lCon.Close();
                // Runs even when the main statement affected no rows, and refreshes the cache with
                // all statuses, active or not.
                SdhProductStatuses.Reload();
            }
            catch (Exception ex)
            {
                lCon.Close();
                // The message uses the ID before it is reset, so a failed insert reports the
                // sequence value it tried.
                Exception exc = new Exception("Could not save Product StatusID=" + this.ProductStatusID.ToString(), ex);
                if (lInsertPending)
                    this.ProductStatusID = -1;
                throw exc;
            }
            return lSuccessful;
        }
        /// <summary>
        /// May deactivate the pProductStatusID
        /// </summary>
        /// <param name="pProductStatusID"></param>
        /// <returns></returns>
        public static bool MayDeactivate(int pProductStatusID)
        {
            string lWhereSql = "WHERE IsActive=" + Utils.SQLBoolean(true);
            lWhereSql += " AND ProductStatusID=" + pProductStatusID.ToString();
            // Counts active products that reference this status, and deactivation is allowed only
            // at zero. For example, one active product with this ProductStatusID gives a count of
            // 1 and the result false. Inactive products do not block it.
            return Utils.CountRows("GarletorProducts", lWhereSql) <= 0;
        }
    }
}
