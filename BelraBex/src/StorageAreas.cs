/*
 * Stores storage areas. StorageArea holds one area's ID, name, active flag and product ID list.
 * Its Save method inserts or updates the SdlStorageAreas row, writing the products as one
 * comma-separated string. After the write it reloads SdlCache.StorageAreas through
 * StorageAreas.LoadAll. LoadAll reads every area, active or not, and splits the stored string back
 * into integer IDs.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace BelraBex
{
    public class StorageArea
    {
        private int mAreaID = -1;
        private string mName = "";
        private List<int> mProducts = new List<int>();

        private bool mIsActive = true;

        public StorageArea()
        {
            mName = "";
            mAreaID = -1;
            mIsActive = true;
            mProducts = new List<int>();
        }

        public int AreaID
        {
            get { return mAreaID; }
            set { mAreaID = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public List<int> Products
        {
            get { return mProducts; }
            set { mProducts = value; }
        }

        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        public bool Save()
        {
            bool OK = false;
            string sql;
            string ProductsStr = "";
            SqlConnection myConn = SBase.Utils.newConnection();

            // An ID of zero or less means the area has not been saved yet. The new ID from
            // SdlSequence is assigned to the instance before the insert runs, so it stays set even
            // if the insert throws.
            if (mAreaID <= 0)
            {
                //Create new Storage Area
                mAreaID = SdlSequence.GetNextValue("SdlStorageAreas");


                if (mProducts.Count > 0)
                {

                    // Appends each ID and a comma, then trims the last comma. For example, 4, 9,
                    // 12 becomes "4,9,12", and an empty list leaves "".
                    foreach (int i in mProducts)
                    {
                        ProductsStr = ProductsStr + i.ToString() + ",";
                    }
                    if (!string.IsNullOrEmpty(ProductsStr))
                    {
                        ProductsStr = ProductsStr.Substring(0, ProductsStr.Length - 1);
                    }
                }

                sql = "INSERT INTO SdlStorageAreas (AreaID,Name,Products,IsActive) VALUES (" + SBase.Utils.SQLSetIdParm(mAreaID) + "," + SBase.Utils.SQLString(mName, false)
                    + "," + SBase.Utils.SQLString(ProductsStr, true) + "," + SBase.Utils.SQLBoolean(mIsActive) + ")";
            }
            else
            {
                if (mProducts.Count > 0)
                {
                    foreach (int i in mProducts)
                    {
                        ProductsStr = ProductsStr + i.ToString() + ",";
                    }
                    if (!string.IsNullOrEmpty(ProductsStr))
                    {
                        ProductsStr = ProductsStr.Substring(0, ProductsStr.Length - 1);
                    }
                }

                // The update is keyed by the area's own ID, so the AreaID assignment writes back
                // the same value.
                sql = "UPDATE SdlStorageAreas SET AreaID=" + SBase.Utils.SQLSetIdParm(mAreaID) + ",Name=" + SBase.Utils.SQLString(mName, false)
                    + ",Products=" + SBase.Utils.SQLString(ProductsStr, true) + ",IsActive=" + SBase.Utils.SQLBoolean(mIsActive) + " WHERE AreaID=" + mAreaID.ToString();



            }
            try
            {
                myConn.Open();
                // For an update, false means no row had this ID.
                OK = new SqlCommand(sql, myConn).ExecuteNonQuery() > 0;
                myConn.Close();

            }
            catch (Exception ex)
            {
                myConn.Close();
                // The message embeds the full text of the original exception, which is not kept as
                // an inner exception.
                throw new Exception("Error saving StorageArea" + ex.ToString());
            }
            // The cache is reloaded after every save that did not throw, including one that
            // returned false. A failure in the reload propagates to the caller.
            SdlCache.StorageAreas = BelraBex.StorageAreas.LoadAll();
            return OK;
        }
    }

    public class StorageAreas
    {
        /// <summary>
        /// Returns every area, including inactive ones, with no ordering specified in the query.
        /// </summary>
        public static List<StorageArea> LoadAll()
        {
            SqlDataReader dr;
            SqlConnection myConn;
            List<StorageArea> List = new List<StorageArea>();
            myConn = SBase.Utils.newConnection();

            try
            {
                SqlCommand cmd = new SqlCommand("SELECT AreaID,Name,Products ,IsActive "
                         + " FROM SdlStorageAreas", myConn);

                myConn.Open();
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    StorageArea ST = new StorageArea();
                    ST.AreaID = SBase.Utils.SQLGetId(dr, 0);
                    ST.Name = SBase.Utils.SQLGetString(dr, 1);
                    ST.Products = new List<int>();
                    // Empty pieces are skipped, so "" gives no products and "4,9,12" gives 4, 9
                    // and 12. A piece that is not a number makes Convert.ToInt32 throw, which is
                    // wrapped by the catch below.
                    foreach (string Prd in SBase.Utils.SQLGetString(dr, 2).Split(','))
                    {
                        if (!string.IsNullOrEmpty(Prd))
                            ST.Products.Add(Convert.ToInt32(Prd));
                    }

                    ST.IsActive = Convert.ToBoolean(dr[3]);

                    List.Add(ST);
                }

                dr.Close();
                myConn.Close();
            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not load the Storage Areas!", ex);
            }

            return List;
        }
    }
}
