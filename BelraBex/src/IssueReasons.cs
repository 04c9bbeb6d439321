/*
 * Keeps the list of issue reasons in SdlIssueReasons. LoadAll returns the text of the active
 * reasons in ReasonID order. SaveNewReason either reactivates a row that already has the same text
 * or inserts a new active row whose ID comes from SdlSequence. Each method opens its own
 * connection. Any database failure is rethrown as a new exception that keeps the original as its
 * inner exception.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace BelraBex
{
    public class IssueReasons
    {
        /// <summary>
        /// Returns an empty list when no row is active. On any failure the connection is closed
        /// before the wrapped exception is thrown.
        /// </summary>
        public static List<string> LoadAll()
        {
            SqlDataReader dr;
            SqlConnection myConn = SBase.Utils.newConnection();

            List<string> mUStoreageAreasList = new List<string>();
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT Reason FROM SdlIssueReasons WHERE IsActive=" + SBase.Utils.SQLBoolean(true) + "ORDER BY ReasonID", myConn);

                myConn.Open();
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    mUStoreageAreasList.Add(SBase.Utils.SQLGetString(dr, 0));
                }
                dr.Close();
                myConn.Close();
            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not load all the Levies", ex);
            }
            return mUStoreageAreasList;
        }

        public static bool SaveNewReason(string pReason)
        {
            bool OK = false;
            string sql = "";
            SqlConnection myConn = SBase.Utils.newConnection();
            // Matching is on the exact reason text. If a row with that text exists, even an
            // inactive one, it is switched back to active, so saving the same reason twice does
            // not add a second row.
            if (SBase.Utils.CountRows("SdlIssueReasons", "WHERE Reason=" + SBase.Utils.SQLString(pReason,false)) > 0)
            {
                sql = "UPDATE SdlIssueReasons SET IsActive=" + SBase.Utils.SQLBoolean(true) + " WHERE Reason=" + SBase.Utils.SQLString(pReason,false);
            }
            else
            {


                // The new key comes from SdlSequence, keyed by the table name, not from the
                // database insert.
                int ReasonID = SdlSequence.GetNextValue("SdlIssueReasons");
                sql = "INSERT INTO SdlIssueReasons (ReasonID,Reason,IsActive) VALUES (" + SBase.Utils.SQLSetIdStr(ReasonID)
                    + "," + SBase.Utils.SQLString(pReason,false) + "," + SBase.Utils.SQLBoolean(true) + ")";
            }
            try
            {
                myConn.Open();
                new SqlCommand(sql, myConn).ExecuteNonQuery();

                myConn.Close();
                OK = true;
            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not save Issue Reason", ex);
            }
            // The method never returns false: it either returns true after the statement runs or
            // throws.
            return OK;
        }

    }
}
