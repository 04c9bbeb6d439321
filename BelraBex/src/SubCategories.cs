/*
 * Reads sub-categories from GarletorSubCategories and selects the active ones that apply to a POS
 * terminal. LoadAll reads the whole table and is what feeds SdlCache.SubCategories.
 * LoadPosSubCategories filters that cache using the category IDs linked to a terminal in
 * SxCategoryStorageArea, so it depends on the cache having been filled first.
 */
using SBase;
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
namespace BelraBex
{
    public class SubCategories
    {
        public SubCategories()
        {
        }

        //---------------------------------------------------------------------

        public static List<SubCategory> LoadAll()
        {
            // Reads every row, active or not, into new SubCategory objects. On failure it closes
            // the connection and rethrows the error wrapped.
            SubCategory SubCategory;
            SqlConnection conn;
            SqlDataReader reader;

            List<SubCategory> loadedlist = new List<SubCategory>();

            conn = Utils.newConnection();
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT SubCategoryID,Name," +
                                                      "Description,ProductTypeID " +
                                                      ",IsActive" +
                                                " FROM GarletorSubCategories", conn);
                conn.Open();
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    SubCategory = new SubCategory();
                    SubCategory.SubCategoryID = Utils.SQLGetId(reader, 0);

                    SubCategory.Name = Utils.SQLGetString(reader, 1);
                    SubCategory.Description = Utils.SQLGetString(reader, 2);

                    SubCategory.ProductTypeID = Utils.SQLGetId(reader, 3);
                    SubCategory.IsActive = Convert.ToBoolean(reader[4]);
                    loadedlist.Add(SubCategory);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load the Sub Categories!", ex);
            }
            return loadedlist;
        }

        //---------------------------------------------------------------------

        public static List<SubCategory> LoadPosSubCategories(int ternimalId)
        {
            // Each CategoryID linked to the terminal is matched against SubCategory.ProductTypeID
            // in the cache, keeping only active entries. An ID that appears in several
            // storage-area rows adds its sub-categories once per row: two rows with ID 4 add every
            // active type-4 sub-category twice.
            List<SubCategory> loadedlist = new List<SubCategory>();
            var TerminalProductTypes = new List<int>();
            SqlConnection conn = Utils.newConnection();
            SqlDataReader reader;

            string subCategorySQL = "SELECT CategoryID FROM SxCategoryStorageArea WHERE TerminalID=" + Utils.SQLSetIdStr(ternimalId);

            try
            {
                conn.Open();
                SqlCommand subCategorycmd = new SqlCommand(subCategorySQL, conn);
                reader = subCategorycmd.ExecuteReader();
                while (reader.Read())
                {
                    var id = Utils.SQLGetId(reader, 0);
                    TerminalProductTypes.Add(id);

                }
                reader.Close();
                conn.Close();

                // With no linked categories, an empty list is returned without consulting the
                // cache.
                if (TerminalProductTypes.Count <= 0)
                {
                    return loadedlist;
                }
                
                foreach (var typeId in TerminalProductTypes)
                {
                    var filteredSubCat = SdlCache.SubCategories.Where(a => a.ProductTypeID == typeId && a.IsActive).ToList();
                    foreach (var item in filteredSubCat)
                    {
                        loadedlist.Add(item);
                    }
                    
                }
                
            }
			catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load terminal sub categories", ex);
            }
            
            return loadedlist;
        }
    }
}
