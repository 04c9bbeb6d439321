/*
 * Reads and writes which application security functions each user may execute. LoadAll reads every
 * function from SdlAppSecurity in ID order, logs any error and returns what it read.
 * GetAppSecurityInfo looks a function up in the cached SdlCache.AppSecurities without touching the
 * database. UserMayExecute, GetUsersSecurityIDValues and PutUsersSecurityIDValues work on
 * SxUserAppSecurity rows. The replace runs as a delete followed by inserts in one transaction, and
 * CopyUsers chains the read and the replace. Database errors from every method except LoadAll
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// The application's security functions (SdlAppSecurity) and the functions each user may
    /// execute (SxUserAppSecurity, one row per user and function, as the client reads it). A super
    /// user and a function ID of zero or less always pass.
    /// </summary>
    public class SdhUserSecurity
    {
        public static List<Structs.AppSecurityInfo> LoadAll()
        {
            // Created before the try, so a failure part-way still returns the rows already read,
            // and a failed open returns an empty list.
            var list = new List<Structs.AppSecurityInfo>();
            try
            {
                using (SqlConnection conn = Utils.newConnection())
                using (SqlCommand cmd = new SqlCommand("SELECT AppSecuretyID,Name,Description,Header FROM SdlAppSecurity ORDER BY AppSecuretyID", conn))
                {
                    conn.Open();
                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // Columns are read by position 0 to 3, so the SELECT list must keep
                            // this order.
                            list.Add(new Structs.AppSecurityInfo
                            {
                                mAppSecuretyID = Utils.SQLGetId(rdr, 0),
                                mName = Utils.SQLGetString(rdr, 1),
                                mDescription = Utils.SQLGetString(rdr, 2),
                                mHeader = Utils.SQLGetString(rdr, 3)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so callers cannot tell a failed load from an empty table.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
            return list;
        }

        /// <summary>
        /// The cached function of this ID, or an empty one with ID -1 when there is none.
        /// </summary>
        public static Structs.AppSecurityInfo GetAppSecurityInfo(int pSecurityID)
        {
            // A linear scan in which the first entry with the ID wins if the cache holds
            // duplicates.
            foreach (Structs.AppSecurityInfo info in SdlCache.AppSecurities)
            {
                if (info.mAppSecuretyID == pSecurityID)
                    return info;
            }
            // A miss is recognised by mAppSecuretyID == -1, and its text fields are empty strings
            // rather than null.
            return new Structs.AppSecurityInfo { mAppSecuretyID = -1, mName = "", mDescription = "", mHeader = "" };
        }

        public static bool UserMayExecute(int pUserID, int pSecurityID)
        {
            // IDs of zero or less mean no restriction and are checked before any lookup, so
            // pSecurityID 0 passes even for an unknown user.
            if (pSecurityID <= 0) return true;
            SdlUser user = SdlCache.GetUserFromUserID(pUserID);
            // An unknown user (null) is not refused here; it falls through to the table check,
            // which is false unless rows exist for that user ID.
            if (user != null && user.IsSuperUser) return true;
            using (SqlConnection conn = Utils.newConnection())
            using (SqlCommand cmd = new SqlCommand("SELECT COUNT(*) FROM SxUserAppSecurity WHERE UserID=@UserID AND AppSecuretyID=@AppSecuretyID", conn))
            {
                cmd.Parameters.AddWithValue("@UserID", pUserID);
                cmd.Parameters.AddWithValue("@AppSecuretyID", pSecurityID);
                conn.Open();
                // The count is compared with zero, so duplicate rows for one user and function
                // still give a single true.
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        public static List<int> GetUsersSecurityIDValues(int pUserID)
        {
            var list = new List<int>();
            using (SqlConnection conn = Utils.newConnection())
            using (SqlCommand cmd = new SqlCommand("SELECT AppSecuretyID FROM SxUserAppSecurity WHERE UserID=@UserID", conn))
            {
                cmd.Parameters.AddWithValue("@UserID", pUserID);
                conn.Open();
                using (SqlDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                        list.Add(Utils.SQLGetId(rdr, 0));
                }
            }
            return list;
        }

        /// <summary>
        /// Replaces the user's functions with the given list, in one transaction.
        /// </summary>
        public static bool PutUsersSecurityIDValues(int pUserID, List<int> pSecurities)
        {
            using (SqlConnection conn = Utils.newConnection())
            {
                conn.Open();
                using (SqlTransaction tran = conn.BeginTransaction())
                {
                    // Deleting inside the transaction means that a failed insert leaves the old
                    // set in place, because disposing the transaction without Commit rolls it
                    // back.
                    using (SqlCommand cmd = new SqlCommand("DELETE FROM SxUserAppSecurity WHERE UserID=@UserID", conn, tran))
                    {
                        cmd.Parameters.AddWithValue("@UserID", pUserID);
                        cmd.ExecuteNonQuery();
                    }
                    // A null list simply clears all of the user's functions. Duplicate IDs each
                    // get their own INSERT.
                    foreach (int securityID in pSecurities ?? new List<int>())
                    {
                        using (SqlCommand cmd = new SqlCommand("INSERT INTO SxUserAppSecurity (UserID,AppSecuretyID) VALUES (@UserID,@AppSecuretyID)", conn, tran))
                        {
                            cmd.Parameters.AddWithValue("@UserID", pUserID);
                            cmd.Parameters.AddWithValue("@AppSecuretyID", securityID);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    tran.Commit();
                }
            }
            // Reached only after Commit; any failure throws instead, so false is never returned.
            return true;
        }

        public static bool CopyUsers(int pFromUserID, int pToUserID)
        {
            // The source IDs are read outside the transaction before the target is replaced.
            // Copying a user onto itself deletes and reinserts the same set.
            return PutUsersSecurityIDValues(pToUserID, GetUsersSecurityIDValues(pFromUserID));
        }
    }
}
