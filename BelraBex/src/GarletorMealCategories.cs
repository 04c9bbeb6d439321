/*
 * Looks up meal categories for products and loads the full category list from the database.
 * LoadAll reads every category row, sorted by description, into new objects. The lookup methods
 * scan the list held in GarletorCache.MealCategories, which they read but never fill.
 * GetMealCategory first queries the product's category ID and then returns the matching active
 * cached entry, so it goes to the database on every call even when the cache already holds that
 * category.
 */
using System;
using System.Collections.Generic;
using SBase;

namespace BelraBex
{
    public class SdlMealCategories
    {
        public SdlMealCategories()
        {
        }
        /// <summary>
        /// Returns the cached description for the ID, or an empty string when the cache is null,
        /// the ID is zero or negative, or no entry matches; inactive categories still match here.
        /// </summary>
        public static string GetMealDescription(int mealCategoryID)
        {
            if (GarletorCache.MealCategories != null && mealCategoryID > 0)
            {
                foreach (GarletorMealCategory mealCategory in GarletorCache.MealCategories)
                {
                    if (mealCategoryID == mealCategory.MealCategoryID)
                    {
                        return mealCategory.Description;
                    }
                }
            }
            return "";
        }
        public static List<GarletorMealCategory> LoadAll()
        {
            System.Data.SqlClient.SqlCommand sqlComm;
            System.Data.SqlClient.SqlDataReader sqlReader;
            System.Data.SqlClient.SqlConnection sqlConn = Utils.newConnection();
            List<GarletorMealCategory> items = new List<GarletorMealCategory>();

            try
            {
                sqlComm = new System.Data.SqlClient.SqlCommand("SELECT MealCategoryID,Description,IsActive,ChargeOnArrival FROM GarletorMealCategory ORDER BY Description", sqlConn);
                sqlConn.Open();
                sqlReader = sqlComm.ExecuteReader();
                while (sqlReader.Read())
                {
                    GarletorMealCategory c = new GarletorMealCategory();
                    c.MealCategoryID = Utils.SQLGetId(sqlReader, 0);
                    c.Description = sqlReader.IsDBNull(1) ? "" : sqlReader.GetString(1);
                    // Only Description is checked with IsDBNull; these two flags are read with
                    // GetBoolean, so a null in either column throws and the catch below wraps it.
                    c.IsActive = sqlReader.GetBoolean(2);
                    c.ChargeOnArrival = sqlReader.GetBoolean(3);
                    items.Add(c);
                }
                sqlReader.Close();

                sqlComm.Connection.Close();
            }
            catch (Exception ex)
            {
                // Closes the connection before rethrowing, keeping the original exception as the
                // inner exception.
                sqlConn.Close();
                throw new Exception("Could not load Meal Category's", ex);
            }

            return items;
        }
        /// <summary>
        /// The argument is a product ID, not a category ID. Returns null when the cache is null,
        /// the product has no row, or its category is inactive or absent from the cache.
        /// </summary>
        public static GarletorMealCategory GetMealCategory(int pProductID)
        {
            if (GarletorCache.MealCategories != null)
            {
                int mealCategoryId = GetMealCategoryID(pProductID);
                if (mealCategoryId > 0)
                {
                    foreach (GarletorMealCategory mealCategory in GarletorCache.MealCategories)
                    {
                        if (mealCategory.IsActive && mealCategory.MealCategoryID == mealCategoryId)
                        {
                            return mealCategory;
                        }
                    }
                }
            }

            return null;
        }
        public static int GetMealCategoryID(int pProductID)
        {
            // Stays -1 when no product row is found, which GetMealCategory treats as no category.
            int common = -1;
            string sql = string.Empty;

            sql = "SELECT MealCategoryID FROM GarletorProducts (NOLOCK) WHERE ProductID=" + pProductID.ToString();
            try
            {
                using (System.Data.SqlClient.SqlConnection conn = Utils.newConnection())
                {
                    conn.Open();

                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(sql, conn))
                    {
                        using (System.Data.SqlClient.SqlDataReader dr = comm.ExecuteReader())
                        {
                            if (dr.HasRows && dr.Read())
                                common = Utils.SQLGetId(dr, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not Get meal category ID", ex);
            }
            return common;
        }
    }
}
