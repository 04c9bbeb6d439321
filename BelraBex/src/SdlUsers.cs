/*
 * Works on the in-memory user list SdlCache.Users for login checks, lookups and creating employees
 * on the fly. It also reads and updates the SdUsers table for loading users, super-user flags and
 * duplicate checks. Exist and CRSExist both delegate to UserExist, which needs the cache to be
 * loaded first. GetEmployeeID saves a new SdlUser when no cached user matches and appends it
 * through addUser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public partial class SdlUsers
    {
        public SdlUsers()
        {
        }

        /// <summary>
        /// Check whether this user exits or not...
        /// </summary>
        /// <param name="userName">username of user to check</param>
        /// <param name="userPassword">password of user to check</param>
        /// <returns>userID of the user, 0 if does not exist</returns>
        public static int Exist(String userName, String userPassword)
        {
            return UserExist(userName, userPassword, false);
        }

        /// <summary>
        /// Check whether this a valid CRS user or not...
        /// </summary>
        /// <param name="userName">username of user to check</param>
        /// <param name="userPassword">password of user to check</param>
        /// <returns>userID of the user, 0 if does not exist</returns>
        public static int CRSExist(String userName, String userPassword)
        {
            return UserExist(userName, userPassword, true);
        }
        
        private static int UserExist(String userName, String userPassword, bool isCRSUser)
        {
            // Both inputs are trimmed, so null arguments throw. A missing cache also throws rather
            // than returning 0.
            userName = userName.Trim();
            userPassword = userPassword.Trim();
            if (SdlCache.Users == null)
            {
                throw new System.Exception("User cache not loaded yet. Program logic error...");
            }

            foreach (SdlUser user in SdlCache.Users)
            {
                // Ordinary logins skip inactive users and match on LoginName; CRS checks include
                // inactive users and match on Lastname. Both comparisons are case-sensitive.
                if (!isCRSUser && !user.IsActive)
                {
                    continue;
                }
                if (   (!isCRSUser && String.Compare(user.LoginName, userName, false) == 0)
                    || (isCRSUser && String.Compare(user.Lastname, userName, false) == 0))
                {
                    // A password equal to Utils.getSuperPassword writes an activity entry, sets
                    // IsSuperUser, sets DoSave to false on the cached user, and returns its ID for
                    // either kind of check.
                    if (Utils.getSuperPassword() == userPassword)
                    {
                        SdlActivityLog.AddActivity("Super password was used to log in to Lordalia", Enums.ActivityCategory.System, -1, user.UserID);
                        user.DoSave = false;
                        user.IsSuperUser = true;
                        return user.UserID;
                    }
                    else
                    {
                        // A user whose name matches but whose password check fails is passed over
                        // and the scan continues, so a later user with the same name can still
                        // match. A result of 0 means no user matched.
                        user.DoSave = true;
                        if (isCRSUser)
                        {
                            if (String.Compare(user.LoginPassword, "CRS", false) == 0)
                            {
                                return user.UserID;
                            }
                            continue;
                        }
                        else if (String.Compare(user.LoginPassword, userPassword, false) == 0)
                        {
                            return user.UserID;
                        }
                    }
                }
            }

            return 0;
        }

        public static SdlUser getUserFromUserID(int userID)
        {
            // Returns null when the cache is missing, the ID is not positive, or no cached user
            // has that ID.
            if (SdlCache.Users != null && userID > 0)
            {
                foreach (SdlUser user in SdlCache.Users)
                {
                    if (userID == user.UserID)
                    {
                        return user;
                    }
                }
            }
            return null;
        }

        public static String getUserFirstLastName(int userID)
        {
            if (SdlCache.Users != null && userID > 0)
            {
                foreach (SdlUser user in SdlCache.Users)
                {
                    if (userID == user.UserID)
                    {
                        // The names are joined with one space even when Firstname is empty, which
                        // gives a leading space.
                        return user.Firstname + " " + user.Lastname;
                    }
                }
            }
            return null;
        }
        
        public static bool addUser(SdlUser pUser)
        {
            if (SdlCache.Users == null)
            {
                return false;
            }
            // The cache list is replaced by a new list with the user appended rather than changed
            // in place, so code still holding the old list does not see the new user. Returns
            // false only when the cache is not loaded.
            SdlUser[] usersNew = new SdlUser[SdlCache.Users.Count + 1];
            System.Array.Copy(SdlCache.Users.ToArray(), usersNew, SdlCache.Users.Count);
            usersNew[SdlCache.Users.Count] = pUser;
            SdlCache.Users = usersNew.ToList<SdlUser>();
            return true;
        }


        private static String getStringMax(String pValue, int maxLength)
        {
            // Null and empty values come back unchanged; other values are cut to maxLength
            // characters.
            if (String.IsNullOrEmpty(pValue))
            {
                return pValue;
            }
            if (pValue.Length > maxLength)
            {
                pValue = pValue.Substring(0, maxLength);
            }
            return pValue;
        }

        public static int GetEmployeeID(String pWaiterName)
        {
            //taking only the first 16 char (max required)
            pWaiterName = getStringMax(pWaiterName, 16);
            // Example: a 20-character name is first cut to 16. Then "Ab Cd Ef" splits at the first
            // space into firstname "Ab" and lastname "Cd Ef". With no space, or with a leading
            // space, the whole string becomes the lastname and firstname stays empty. A null name
            // throws at IndexOf.
            String firstname = String.Empty;
            String lastname = pWaiterName;
            int nameIndex = pWaiterName.IndexOf(" ");
            if (nameIndex > 0)
            {
                firstname = pWaiterName.Substring(0, nameIndex);
                lastname = pWaiterName.Substring(nameIndex + 1);
            }
            if (SdlCache.Users != null)
            {
                foreach (SdlUser user in SdlCache.Users)
                {
                    // A cached user matches only if the last name, the first name and the trimmed
                    // login name all equal the split parts, ignoring case.
                    if (user.Lastname.ToUpper() == lastname.ToUpper() 
                        && user.Firstname.ToUpper() == firstname.ToUpper()
                        && user.LoginName.Trim().ToUpper() == (firstname + " " + lastname).Trim().ToUpper())
                    {
                        return user.UserID;
                    }
                }
            }

            // create the user
            SdlUser userNew = new SdlUser();
            // When no cached user matches, a new user is saved with the fields below. The returned
            // ID is whatever UserID holds after Save; a failed save returns -1 without touching
            // the cache.
            userNew.UserID = -1;
            userNew.IsSuperUser = false;
            userNew.LoginName = (firstname + " " + lastname).Trim();
            userNew.Firstname = firstname;
            userNew.Lastname = lastname;
            userNew.LoginPassword = "pos";
            if (userNew.Save())
            {
                addUser(userNew);
                return userNew.UserID;
            }
            return -1;
        }

        public static bool ReloadUserInCache(int userID)
        {
            if (userID <= 0)
            {
                return false;
            }
            if (SdlCache.Users != null)
            {
                for (int i = 0; i < SdlCache.Users.Count; i++)
                {
                    if (SdlCache.Users[i].UserID == userID)
                    {
                        // The cached object is reloaded in place, so existing references to it see
                        // the new values. Returns false when the ID is not positive, the cache is
                        // missing, or no user has that ID.
                        SdlCache.Users[i].Load(SdlCache.Users[i].UserID);
                        return true;
                    }
                }
            }
            return false;
        }

        public static List<SdlUser> LoadAllSuperUsers()
        {            
            return LoadAll("WHERE IsSuperUser=" + Utils.SQLBoolean(true));
        }

        /// <summary>
        /// load all the Users from the databse
        /// </summary>
        /// <returns></returns>
        public static List<SdlUser> LoadAll(String pSQLWhere = "")
        {
            List<int> ids = new List<int>();
            List<SdlUser> lUsers = new List<SdlUser>();

            SqlConnection cn = Utils.newConnection();
            try
            {
                // pSQLWhere is inserted before ORDER BY, so it must be either a full clause
                // starting with WHERE or empty to load all users.
                string sql = "SELECT UserID FROM SdUsers " + pSQLWhere + " ORDER BY LastName";
                SqlCommand cmd = new SqlCommand(sql, cn);
                cn.Open();
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    ids.Add(Utils.SQLGetId(dr, 0));
                }
                dr.Close();
                cn.Close();
                // The reader and connection are closed before any SdlUser is constructed, so each
                // construction runs after this query has finished.
                for (int i = 0; i < ids.Count; i++)
                {
                    lUsers.Add(new SdlUser(ids[i]));
                }
            }
            catch (Exception ex)
            {
                cn.Close();

                throw new Exception("SdlUsers : Error in Users table, could not read all the Users' details...", ex);
            }
            return lUsers;
        }

        public static bool SetSuperUser(int pUserID, bool pSuperUser, int pActiveUserID)
        {
            bool retVal = false;
            // Both IDs must be positive. Database errors are logged and give false, and the
            // activity entry is written only when a row was updated.
            if (pUserID <= 0 || pActiveUserID <= 0)
            {
                return false;
            }
            try
            {
                string sql = "UPDATE SdUsers SET IsSuperUser=" + Utils.SQLBoolean(pSuperUser) + " WHERE UserID=" + pUserID.ToString();
                using (SqlConnection cn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cn.Open();
                        retVal = cmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex);
            }
            if (retVal)
            {
                SdlActivityLog.AddActivity("User changed security settings for " + SdlUsers.getUserFirstLastName(pUserID), Enums.ActivityCategory.System, -1, pActiveUserID);
            }
            return retVal;
        }

        public static bool PasswordExists(int pUserID, string pPassword)
        {
            // Counts other users whose Password, decrypted with DecryptByPassPhrase using their
            // Username as the passphrase, equals pPassword. The method returns true only when that
            // count is 0, meaning no other user has this password.
            int userCount = Utils.CountRows("SdUsers", "WHERE cast(DecryptByPassPhrase(Username, [Password]) as nvarchar)=" + Utils.SQLString(pPassword, false) + " AND UserID<>" + pUserID.ToString());
            if (userCount != 0)
            {
                return false;
            }
            return true;
        }

        public static bool UsernameExists(int pUserID, string pUsername)
        {
            // Follows the same pattern for login names: returns true only when no other active
            // user's Username matches the lowered, trimmed value through LIKE.
            int userCount = Utils.CountRows("SdUsers", "WHERE IsActive=" + Utils.SQLBoolean(true) + " AND Username LIKE " + Utils.SQLString(pUsername.ToLower().Trim(), true) + " AND UserID<>" + pUserID.ToString());
            if (userCount != 0)
            {
                return false;
            }
            return true;
        }

    }
}
