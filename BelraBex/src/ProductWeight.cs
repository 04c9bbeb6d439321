/*
 * Represents one named product weight, with its amount in milligrams and an active flag, stored in
 * SdlProductWeights. LoadAll reads every row into a list. Save inserts or updates a single row and
 * then reloads the full list into SdlCache.ProductWeights, so later readers of the cache see the
 * change.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using SBase;

namespace BelraBex
{
    public class ProductWeight
    {
        private int mWeightID;
        private string mName;
        private bool mIsActive;
        private int mAmountInMG;

        public int WeightID
        {
            get { return mWeightID; }
            set { mWeightID = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        /// <summary>
        /// Stored as whole milligrams. LoadAll places negative values after all other values.
        /// </summary>
        public int AmountInMG
        {
            get { return mAmountInMG; }
            set { mAmountInMG = value; }
        }

        /// <summary>
        /// Returns weights with AmountInMG of zero or more first, in ascending order, and then
        /// negative ones, also ascending. For example, 500, -1 and 100 load as 100, 500, -1. A NULL
        /// IsActive or AmountInMG makes GetBoolean or Convert.ToInt32 throw, and that surfaces as a
        /// load failure.
        /// </summary>
        public static List<ProductWeight> LoadAll()
        {
            SqlDataReader reader;
            SqlConnection conn;
            List<ProductWeight> weights = new List<ProductWeight>();

            conn = Utils.newConnection();
            try
            {
                SqlCommand cmdLoadProductWeights = new SqlCommand(" SELECT WeightID, " +
                                                                   " Name, " +
                                                                   " IsActive, " +
                                                                   " AmountInMG FROM SdlProductWeights order by " +
                                                                   " case when AmountInMG >= 0 then 1 else 2 end," +
                                                                   " AmountInMG", 
                                                                   conn);
                conn.Open();
                reader = cmdLoadProductWeights.ExecuteReader();

                while (reader.Read())
                {
                    ProductWeight _dbWeight = new ProductWeight();
                    _dbWeight.mWeightID = Utils.SQLGetId(reader, 0);
                    _dbWeight.mName = Utils.SQLGetString(reader, 1);
                    _dbWeight.mIsActive = reader.GetBoolean(2);
                    _dbWeight.mAmountInMG = Convert.ToInt32(reader[3]);
                    weights.Add(_dbWeight);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load Product Weights!", ex);
            }

            return weights;
        }
        public bool Save()
        {
            bool bRet = false;
            string sSQL;
            SqlConnection c = Utils.newConnection();

            // A WeightID of zero or less marks a new weight. The next SdlSequence value is stored
            // on the object before the INSERT runs and stays there even if the INSERT fails.
            if (this.mWeightID <= 0)
            {
                this.mWeightID = SdlSequence.GetNextValue("SdlProductWeights");
                sSQL = "INSERT INTO SdlProductWeights " +
                    "( WeightID,Name,AmountInMG,IsActive) VALUES (" +
                    Utils.SQLSetIdParm(this.mWeightID) + 
                    "," + Utils.SQLString(this.mName, false) +
                    "," + this.mAmountInMG.ToString() +
                    "," + Utils.SQLBoolean(this.mIsActive) +
                    ")";
            }
            else
            {
                // Matches on WeightID. It returns false when no row has that ID.
                sSQL = "UPDATE SdlProductWeights SET " +
                    "Name=" + Utils.SQLString(this.mName, false) +
                    ",AmountInMG=" + this.mAmountInMG.ToString() +
                    ",IsActive=" + Utils.SQLBoolean(this.mIsActive) +
                    " WHERE WeightID=" + this.mWeightID.ToString();
            }
            try
            {
                c.Open();
                SqlCommand cmd = new SqlCommand(sSQL, c);
                bRet = cmd.ExecuteNonQuery() > 0;
                c.Close();
            }
            catch (Exception ex)
            {
                c.Close();
                // The message carries the ID, which after a failed insert is the one just
                // assigned.
                throw new Exception("Error saving WeightID " + this.mWeightID.ToString(), ex);
            }
            // The cache is rebuilt only when the save did not throw, by re-reading every row
            // through LoadAll.
            SdlCache.ProductWeights = LoadAll();
            return bRet;
        }
    }
}
