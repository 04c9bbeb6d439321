/*
 * Reads the second list of contact labels from the shared table that
 * GarletorCache.GetSharedTableName names, and converts between ids and names. LoadAll builds the
 * name-ordered list that SdlContactText2.Save puts into GarletorCache.ContactText2s after every
 * write. GetContactText2Name looks only at that cached list, so it gives an empty result until the
 * cache has been loaded. GetContactText2ID goes to the table for each non-empty name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlContactText2s
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SdlContactText2s()
        {
        }

        /// <summary>
        /// Loads the Contact_text2s 
        /// </summary>
        /// <returns>The contact text2s ordered by name</returns>
        public static List<GarletorContactText2> LoadAll()
        {
            // Inactive entries are returned along with active ones, and ordering by Name in SQL
            // fixes the order of the list.
            string sQry = "SELECT ContactText2ID,IsActive,Name FROM " + GarletorCache.GetSharedTableName("GarletorContactText2s") + " ORDER BY Name";  
                
            SqlCommand oCom;
            SqlDataReader objReader;
            SqlConnection oConn = Utils.newConnection();

            // The list starts empty, so no rows means an empty list, never null.
            List<GarletorContactText2> oText2 = new List<GarletorContactText2>();
            try
            {
                oCom = new SqlCommand(sQry, oConn);
                oConn.Open();
                objReader = oCom.ExecuteReader();
                while (objReader.Read())
                {
                    GarletorContactText2 oReason = new GarletorContactText2();

                    oReason.ContactText2ID = Utils.SQLGetId(objReader, 0);
                    oReason.IsActive = objReader.GetBoolean(1);
                    // A null name in the table becomes an empty string in the object.
                    oReason.Name = objReader.IsDBNull(2) ? "" : objReader.GetString(2);
                    oText2.Add(oReason);
                }
                objReader.Close();
                oCom.Connection.Close();
            }
            catch (Exception ex)
            {
                
                // The connection is closed first, then the error is logged and rethrown with the
                // original as its inner exception.
                oConn.Close();
                Utils.WriteLog(ex, Utils.LogType.Unexpected);
                throw (new Exception("Could not load Contact Text2s", ex));
            }
            return oText2;
        }
       
        /// <summary>
        /// Get the name
        /// </summary>
        /// <param name="pID">The contact text2 id</param>
        /// <returns>The cached name, or empty if not found</returns>
        public static string GetContactText2Name(int pID)
        {
            // A null cache or an unknown id both give an empty string; for example, pID 9 against
            // cached ids 2 and 4 returns "".
            if (GarletorCache.ContactText2s != null)
            {
                foreach (GarletorContactText2 oKv in GarletorCache.ContactText2s)
                {
                    // The first entry with a matching id wins. Because the list is sorted by name,
                    // the search may have to visit every entry.
                    if (oKv.ContactText2ID == pID)
                    {
                        return oKv.Name;
                    }
                }
            }
            return "";
         }
        /// <summary>
        ///  Gets the id of the contact text2 with the given name
        /// </summary>
        /// <param name="pContactText2">The contact text2 name</param>
        /// <returns>The id, or -1 if not found</returns>
        public static int GetContactText2ID(string pContactText2)
        {
            string sQry;
            int iContactText2ID = -1;
            // An empty or null name returns -1 without touching the database.
            if (string.IsNullOrEmpty(pContactText2))
            {
                return iContactText2ID;
            }
            try
            {
                // check if it exists
                sQry = "SELECT ContactText2ID FROM " + GarletorCache.GetSharedTableName("GarletorContactText2s") + " (NOLOCK) WHERE Name = @Name";
                // Disposal by the using blocks closes the reader, command and connection on both
                // the success and error paths.
                using (SqlConnection oConn = Utils.newConnection())
                {
                        using (SqlCommand oCom = new SqlCommand(sQry, oConn))
                        
                    {
                        oCom.Parameters.AddWithValue("@Name", pContactText2);
                        oConn.Open();
                        using (SqlDataReader objReader = oCom.ExecuteReader())
                        {
                            // At most one row is read. With no row, -1 is returned; with duplicate
                            // names, the server's row order decides which id comes back.
                            if (objReader.Read())
                            {
                                iContactText2ID = Utils.SQLGetId(objReader, 0);
                            }
                            objReader.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, then wrapped and rethrown, so a query error is never
                // reported as the -1 not-found result.
                Utils.WriteLog(ex, Utils.LogType.Unexpected);
                throw new Exception("Could not load Contact Text1s", ex);
            }
            return iContactText2ID;
        }
    
    }
}
