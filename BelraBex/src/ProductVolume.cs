/*
 * Represents one named product volume, with its size in millilitres and an active flag, stored in
 * SdlProductVolumes. LoadAll reads every row into a list. Save inserts or updates one row and then
 * reloads the whole list into SdlCache.ProductVolumes, keeping the cache in step with the table.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using SBase;

namespace BelraBex
{
    public class ProductVolume
    {
        private int mVolumeID;
        private string mName;
        private bool mIsActive;
        private int mAmountInML;

        public int VolumeID
        {
            get { return mVolumeID; }
            set { mVolumeID = value; }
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
        /// Stored as whole millilitres. LoadAll sorts negative values after all other values.
        /// </summary>
        public int AmountInML
        {
            get { return mAmountInML; }
            set { mAmountInML = value; }
        }

        /// <summary>
        /// Returns volumes with AmountInML of zero or more first, in ascending order, followed by
        /// negative ones, also ascending. For example, amounts 750, -1 and 330 load as 330, 750,
        /// -1. A NULL IsActive or AmountInML makes GetBoolean or Convert.ToInt32 throw, and that is
        /// reported as a load failure.
        /// </summary>
        public static List<ProductVolume> LoadAll()
        {
            SqlDataReader reader;
            SqlConnection conn;
            List<ProductVolume> volumes = new List<ProductVolume>();

            conn = Utils.newConnection();
            try
            {
                SqlCommand cmdLoadProductVolumes = new SqlCommand( " SELECT VolumeID, " +
                                                                   " Name, " +
                                                                   " IsActive, " +
                                                                   " AmountInML FROM SdlProductVolumes order by  " +
                                                                   " case when AmountInML >= 0 then 1 else 2 end," +
                                                                   " AmountInML", 
                                                                   conn );
                conn.Open();
                reader = cmdLoadProductVolumes.ExecuteReader();

                while (reader.Read())
                {
                    ProductVolume _dbVolume = new ProductVolume();
                    _dbVolume.mVolumeID = Utils.SQLGetId(reader, 0);
                    _dbVolume.mName = Utils.SQLGetString(reader, 1);
                    _dbVolume.mIsActive = reader.GetBoolean(2);
                    _dbVolume.mAmountInML = Convert.ToInt32(reader[3]);
                    volumes.Add(_dbVolume);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load Product Volumes!", ex);
            }

            return volumes;
        }
        public bool Save()
        {
            bool bRet = false;
            string sSQL;
            SqlConnection c = Utils.newConnection();
            
            // An ID of zero or less means a new volume. The object receives its new ID from
            // SdlSequence before the INSERT runs and keeps that ID even if the INSERT fails.
            if (this.mVolumeID <= 0)
            {
                this.mVolumeID = SdlSequence.GetNextValue("SdlProductVolumes");
                sSQL = "INSERT INTO SdlProductVolumes " +
                    "( VolumeID,Name,AmountInML,IsActive) VALUES (" + 
                    Utils.SQLSetIdParm(this.mVolumeID) + 
                    "," + Utils.SQLString(this.mName, false) +
                    "," + this.mAmountInML.ToString() +
                    "," + Utils.SQLBoolean(this.mIsActive) +
                    ")";
            }
            else
            {
                // Updates by VolumeID. It returns false when no row has that ID.
                sSQL = "UPDATE SdlProductVolumes SET " +
                    "Name=" + Utils.SQLString(this.mName, false) +
                    ",AmountInML=" + this.mAmountInML.ToString() +
                    ",IsActive=" + Utils.SQLBoolean(this.mIsActive) + 
                    " WHERE VolumeID=" + this.mVolumeID.ToString();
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
                // The message names the ID, which after a failed insert is the newly assigned one.
                throw new Exception("Error saving VolumeID " + this.mVolumeID.ToString(), ex);
            }
            // The shared cache is refreshed only after a save that did not throw, and that refresh
            // re-reads the whole table.
            SdlCache.ProductVolumes = LoadAll();
            return bRet;
        }
    }
}
