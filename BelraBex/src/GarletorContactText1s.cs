/*
 * Reads the first list of contact labels from the shared table whose name comes from
 * GarletorCache.GetSharedTableName, and maps between their ids and names. LoadAll reads every row
 * in name order and builds the list that SdlContactText1.Save assigns to
 * GarletorCache.ContactText1s after each write. GetContactText1Name searches only that cached
 * list, so it finds nothing until a load has filled the cache. GetContactText1ID instead queries
 * the table for each non-empty name it gets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlContactText1s
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SdlContactText1s()
        {
        }
        /// <summary>
        /// Loads the Contact_text1s 
        /// </summary>
        /// <returns>The contact text1s ordered by name</returns>
        public static List<GarletorContactText1> LoadAll()
        {
            // Rows come back sorted by Name and inactive rows are included, so callers that want
            // only active labels must filter on IsActive themselves.
            string sQry = "SELECT ContactText1ID,IsActive,Name FROM " + GarletorCache.GetSharedTableName("GarletorContactText1s") + " ORDER BY Name";  
                
            SqlCommand oCom;
            SqlDataReader objReader;
            SqlConnection oConn = Utils.newConnection();

            // The list starts empty, so an empty table gives an empty list rather than null.
            List<GarletorContactText1> oText1 = new List<GarletorContactText1>();
            try
            {
                oCom = new SqlCommand(sQry, oConn);
                oConn.Open();
                objReader = oCom.ExecuteReader();
                while (objReader.Read())
                {
                    GarletorContactText1 oReason = new GarletorContactText1();

                    oReason.ContactText1ID = Utils.SQLGetId(objReader, 0);
                    oReason.IsActive = objReader.GetBoolean(1);
                    // A null Name is stored as an empty string, so callers can compare names
                    // without null checks.
                    oReason.Name = objReader.IsDBNull(2) ? "" : objReader.GetString(2);
                    oText1.Add(oReason);
                }
                objReader.Close();
                oCom.Connection.Close();
            }
            catch (Exception ex)
            {
                
                // The connection is closed before the error is logged and rethrown, and the
                // original error is kept as the inner exception.
                oConn.Close();
                Utils.WriteLog(ex, Utils.LogType.Unexpected);
                throw (new Exception("Could not load Contact Text1s", ex));
            }
            return oText1;
        }
        /// <summary>
        /// Get the name
        /// </summary>
        /// <param name="pID">The contact text1 id</param>
        /// <returns>The cached name, or empty if not found</returns>
        public static string GetContactText1Name(int pID)
        {
            // The cache stays null until a list has been assigned to it. In that case, or when no
            // entry has the id, the result is an empty string; for example, pID 7 with cached ids
            // 3 and 5 returns "".
            if (GarletorCache.ContactText1s != null)
            {
                foreach (GarletorContactText1 oKv in GarletorCache.ContactText1s)
                {
                    // This is a linear scan that returns the first match. The cached list is in
                    // name order, not id order, so the whole list may be walked.
                    if (oKv.ContactText1ID == pID)
                    {
                        return oKv.Name;
                    }
                }
            }
            return "";
         }
        /// <summary>
        ///  Gets the id of the contact text1 with the given name
        /// </summary>
        /// <param name="pContactText1">The contact text1 name</param>
        /// <returns>The id, or -1 if not found</returns>
        public static int GetContactText1ID(string pContactText1)
        {
            string sQry;
            int iContactText1ID = -1;
            // Null or empty names get -1 straight away, without opening a connection.
            if (string.IsNullOrEmpty(pContactText1))
            {
                return iContactText1ID;
            }
            try
            {
                // check if it exists
                sQry = "SELECT ContactText1ID FROM " + GarletorCache.GetSharedTableName("GarletorContactText1s") + " (NOLOCK) WHERE Name = @Name";
                // The using blocks dispose of the reader, command and connection even when the
                // query throws, so the error path needs no explicit Close.
                using (SqlConnection oConn = Utils.newConnection())
                {
                        using (SqlCommand oCom = new SqlCommand(sQry, oConn))
                        
                    {
                        oCom.Parameters.AddWithValue("@Name", pContactText1);
                        oConn.Open();
                        using (SqlDataReader objReader = oCom.ExecuteReader())
                        {
                            // Only the first returned row is read, so if several rows share the
                            // name, the id depends on the order the server returns them. With no
                            // match, the -1 default stays.
                            if (objReader.Read())
                            {
                                iContactText1ID = Utils.SQLGetId(objReader, 0);
                            }
                            objReader.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Database errors are logged and rethrown wrapped, so a caller can tell a name
                // that is simply absent (-1) from a failed query (exception).
                Utils.WriteLog(ex, Utils.LogType.Unexpected);
                throw new Exception("Could not load Contact Text1s", ex);
            }
            return iContactText1ID;
        }
    }
}
