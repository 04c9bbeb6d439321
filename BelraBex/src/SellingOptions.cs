/*
 * Reads and writes rows of the GarletorPOSComments table as SellingOptions objects, each holding a
 * comment, active flag, price, quantity, group and product. LoadAll reads every row into a new
 * list sorted by GroupID. Save inserts or updates one row depending on whether the object has an
 * ID yet. After a save that does not throw, Save reloads the whole table into
 * SdlCache.SellingOptions.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using SBase;

namespace BelraBex
{
    public class SellingOptions
    {
        #region Static
        /// <summary>
        /// Builds one object per row, mapping columns by position in the order of the SELECT list,
        /// so editing that list means editing the indexes below. An empty table yields an empty
        /// list, not null. Any failure closes the connection and is rethrown with the original as
        /// the inner exception.
        /// </summary>
        public static List<SellingOptions> LoadAll()
        {
            SqlDataReader dr;
            SqlConnection cnn;
            SellingOptions sellingOption;

            List<SellingOptions> sellingOptions = new List<SellingOptions>();

            cnn = Utils.newConnection(); //Define connection
            try
            {
                string str = "SELECT POSCommentID,POSComment,IsActive,Price,Quantity,GroupID ,ProductID " +
                    "FROM GarletorPOSComments " +
                    "ORDER BY GroupID";

                SqlCommand cmd = new SqlCommand(str, cnn);
                cnn.Open();
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    sellingOption = new SellingOptions();
                    sellingOption.CommentID = Utils.SQLGetId(dr, 0);
                    sellingOption.Comment = Utils.SQLGetString(dr, 1);
                    // IsActive and Quantity are read with the plain reader getters rather than
                    // Utils helpers, so a NULL in either column makes the read throw.
                    sellingOption.IsActive = dr.GetBoolean(2);
                    sellingOption.Price = Utils.SQLGetDecimal(dr, 3);
                    // The Int32 value widens implicitly into the decimal property.
                    sellingOption.Quantity = dr.GetInt32(4);
                    sellingOption.GroupID = Utils.SQLGetId(dr, 5);
                    sellingOption.ProductID  = Utils.SQLGetId(dr, 6);
                    
                    sellingOptions.Add(sellingOption);
                }
                dr.Close();
                cnn.Close();
            }
            catch (Exception exc)
            {
                cnn.Close();
                throw new Exception("Could not load Modifiers!", exc);
            }

            return sellingOptions;
        }
        #endregion

        #region Intance
        private int mCommentID;
        public int CommentID
        {
            get
            {
                return mCommentID;
            }
            set
            {
                mCommentID = value;
            }
        }
        private string mComment;
        public string Comment
        {
            get
            {
                return mComment;
            }
            set
            {
                mComment = value;
            }
        }
        private bool mIsActive;
        public bool IsActive
        {
            get 
            {
                return mIsActive;
            }
            set 
            {
                mIsActive = value;
            }
        }
        private decimal mPrice;
        public decimal Price
        {
            get
            {
                return mPrice;
            }
            set
            {
                mPrice = value;
            }
        }
        /// <summary>
        /// Stored as decimal although LoadAll reads it from an integer column; Save sends it back
        /// as a decimal parameter.
        /// </summary>
        private decimal mQuantity;
        public decimal Quantity
        {
            get
            {
                return mQuantity;
            }
            set
            {
                mQuantity = value;
            }
        }
        private int mGroupID;
        public int GroupID
        {
            get
            {
                return mGroupID;
            }
            set
            {
                mGroupID = value;
            }
        }
        private int mProductID;
        public int ProductID
        {
            get
            {
                return mProductID;
            }
            set
            {
                mProductID = value;
            }
        }

        /// <summary>
        /// Returns true when the statement affected at least one row; an UPDATE whose ID matches no
        /// row returns false without throwing.
        /// </summary>
        public bool Save()
        {
            bool result = false;
            string s;
            SqlConnection cnn = Utils.newConnection();

            // An ID of zero or less marks a new object. A fresh ID is taken from SdlSequence and
            // stored on the object before the INSERT runs, so a later Save of the same object
            // takes the UPDATE path.
            if (mCommentID <= 0)
            {
                mCommentID = SdlSequence.GetNextValue("GarletorPOSComments");
                s = "INSERT INTO GarletorPOSComments (POSCommentID,POSComment,IsActive,Price,Quantity,GroupID,ProductID) " +
                    "VALUES (" + Utils.SQLSetIdStr(mCommentID) + ",@Comment," + Utils.SQLBoolean(mIsActive) + ",@Price,@Quantity," + Utils.SQLSetIdStr(mGroupID)
                    + "," + Utils.SQLSetIdStr(mProductID) + ")";
            }
            else
            {
                s = "UPDATE GarletorPOSComments SET POSComment=@Comment,"
                    + "IsActive=" + Utils.SQLBoolean(mIsActive) + ",Price=@Price,Quantity=@Quantity,GroupID=" + Utils.SQLSetIdStr(mGroupID) + ",ProductID=" + Utils.SQLSetIdStr(mProductID)
                    + " WHERE POSCommentID=" + mCommentID.ToString();
            }

            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand(s, cnn);
                // Only comment, price and quantity are passed as parameters, with a null comment
                // stored as an empty string; the other values are built into the SQL text.
                cmd.Parameters.AddWithValue("@Comment", mComment ?? string.Empty);
                cmd.Parameters.AddWithValue("@Price", mPrice);
                cmd.Parameters.AddWithValue("@Quantity", mQuantity);
                result = cmd.ExecuteNonQuery() > 0;
                cnn.Close();

            }
            catch (Exception exc)
            {
                cnn.Close();
                throw new Exception("Error saving Modifier!", exc);
            }
            // Replaces the cache even when no row was affected.
            SdlCache.SellingOptions = SellingOptions.LoadAll();
            return result;
        }
        #endregion
    }
}
