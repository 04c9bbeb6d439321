/*
 * Manages employee groups stored in SdlEmployeeGroups and their member user IDs in the
 * SxEmployeeGroups link table. SdlEmployeeGroup loads one group with its members in a single
 * query. On save it writes the group row and then replaces all of that group's link rows.
 * SdlEmployeeGroups offers static helpers that list groups without members, filter by active state
 * and deactivate a group. Errors from the instance methods are rethrown wrapped, while Deactivate
 * only logs and returns false.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using SBase;

namespace BelraBex
{
    public class SdlEmployeeGroup
    {
        #region Property declarations

        private int mEmployeeGroupID = new int();
        private string mEmployeeGroupName;
        private int mResponsibleEmployeeID = new int();
        private bool mIsActive = new bool();

        /// <summary>
        /// Member user IDs; Load fills it from the link table and linkEmployees writes it back.
        /// </summary>
        private List<int> mEmployeeIDs = new List<int>();
        #endregion

        #region Constructors
        public SdlEmployeeGroup()
        {
            initialize();
        }

        /// <summary>
        /// A positive ID loads that group. Load does not call initialize, so if no row matches the
        /// fields keep their declaration values: name null, both IDs 0 and IsActive false.
        /// </summary>
        public SdlEmployeeGroup(int pGroupID)
        {
            if (pGroupID > 0)
                Load(pGroupID);
            else
                initialize();
        }
        #endregion

        #region Properties
        public int EmployeeGroupID
        {
            get { return mEmployeeGroupID; }
            set { mEmployeeGroupID = value; }
        }

        public string EmployeeGroupName
        {
            get { return mEmployeeGroupName; }
            set { mEmployeeGroupName = value; }
        }

        public int ResponsibleEmployeeID
        {
            get { return mResponsibleEmployeeID; }
            set { mResponsibleEmployeeID = value; }
        }

        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        public List<int> EmployeeIDs
        {
            get { return mEmployeeIDs; }
            set { mEmployeeIDs = value; }
        }
        #endregion



        #region Class methods
        /// <summary>
        /// Resets to a new, active, unsaved group; the ID of -1 makes Save insert.
        /// </summary>
        private void initialize()
        {
            mEmployeeGroupID = -1;
            mEmployeeGroupName = string.Empty;
            mResponsibleEmployeeID = -1;
            mIsActive = true;
            mEmployeeIDs = new List<int>();
        }

        /// <summary>
        /// Returns false only for a non-positive ID; after the query runs it returns true even when
        /// no row matched. Any error is rethrown wrapped, and the connection is closed in the
        /// finally block.
        /// </summary>
        public bool Load(int pGroupID)
        {
            if (pGroupID <= 0)
                return false;

            string sql = string.Empty;
            SqlDataReader dr;
            SqlConnection cn = Utils.newConnection();

            try
            {
                // The correlated subquery uses FOR XML PATH('') to join every member UserID into
                // one string of the form "id, id, ", so the members arrive in the same row as the
                // group.
                sql = " SELECT G.EmployeeGroupID,G.GroupName,G.RespUserID,G.IsActive,(SELECT CAST(Sx.UserID AS NVARCHAR) + ', ' as [text()] "
                        + "FROM SxEmployeeGroups Sx WHERE Sx.EmployeeGroupID = G.EmployeeGroupID  FOR XML PATH('')) "
                       + "FROM SdlEmployeeGroups G WHERE G.EmployeeGroupID=" + pGroupID.ToString();

                cn.Open();
                SqlCommand cmd = new SqlCommand(sql, cn);

                dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        mEmployeeGroupID = Utils.SQLGetId(dr, 0);
                        mEmployeeGroupName = Utils.SQLGetString(dr, 1);
                        mResponsibleEmployeeID = Utils.SQLGetId(dr, 2);
                        mIsActive = (dr.IsDBNull(3) ? false : dr.GetBoolean(3));

                        string ids = Utils.SQLGetString(dr, 4);

                        // When this string is null or empty, EmployeeIDs keeps whatever list it
                        // already held.
                        if (!string.IsNullOrEmpty(ids))
                        {
                            // Remove last comma and white space
                            string[] lstStrArray = ids.Split(',');
                            // For "3, 7, " the split gives "3", " 7" and " "; dropping the last
                            // piece leaves "3" and " 7", and int.Parse accepts the leading space,
                            // giving [3, 7].
                            lstStrArray = lstStrArray.Take(lstStrArray.Count() - 1).ToArray();
                            int[] lstArray = Array.ConvertAll(lstStrArray, s => int.Parse(s));
                            this.EmployeeIDs = lstArray.ToList<int>();
                        }
                    }
                }

                dr.Close();

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load employees group...",ex);
            }
            finally
            {
                cn.Close();
            }
        }

        /// <summary>
        /// Inserts when EmployeeGroupID is negative and updates otherwise, so an ID of 0 takes the
        /// UPDATE path. Success means exactly one row affected, and only then are the member links
        /// rewritten. The method returns the group statement's result, not the link result.
        /// </summary>
        public bool Save()
        {
            bool rtn = false;

            string sql = string.Empty;
            SqlConnection cn = Utils.newConnection();

            try
            {
                if (this.EmployeeGroupID < 0)
                {
                    // New employee group
                    mEmployeeGroupID = SdlSequence.GetNextValue("SdlEmployeeGroups");
                    sql = "INSERT INTO SdlEmployeeGroups ( EmployeeGroupID,GroupName,RespUserID,IsActive) VALUES (" +
                             Utils.SQLSetIdStr(mEmployeeGroupID) + "," + Utils.SQLString(mEmployeeGroupName, false) + "," +
                             Utils.SQLSetIdStr(mResponsibleEmployeeID) + "," + Utils.SQLBoolean(mIsActive) + ")";
                }
                else
                {
                    // Existing employee group
                    sql = "UPDATE SdlEmployeeGroups SET  GroupName=" + Utils.SQLString(mEmployeeGroupName,false) + ",RespUserID=" +
                            Utils.SQLSetIdStr(mResponsibleEmployeeID) + ",IsActive=" + Utils.SQLBoolean(mIsActive) +
                            " WHERE EmployeeGroupID=" + Utils.SQLSetIdStr(mEmployeeGroupID);
                }

                cn.Open();

                rtn = new SqlCommand(sql, cn).ExecuteNonQuery() == 1;

                if (rtn)
                {
                    // Now add the users
                    linkEmployees();
                }

                return rtn;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not save employees group...", ex);
            }
            finally
            {
                cn.Close();
            }
        }

        
        /// <summary>
        /// Replaces the group's links in full: it deletes every SxEmployeeGroups row for the group,
        /// then inserts one row per entry in EmployeeIDs, each with its own LinkID from
        /// SdlSequence. It opens its own connection, separate from the one Save holds open. The
        /// return value reflects only the last statement run: the delete when the list is empty,
        /// otherwise the final insert.
        /// </summary>
        private bool linkEmployees()
        {
            if (this.EmployeeGroupID <= 0)
                return false;

            bool rtn = false;
            string sql = string.Empty;
            SqlConnection cn = Utils.newConnection();

            try
            {
                sql = "DELETE FROM SxEmployeeGroups WHERE EmployeeGroupID = " + this.EmployeeGroupID.ToString();
                cn.Open();
                rtn = new SqlCommand(sql, cn).ExecuteNonQuery() == 1;

                // No point in continuing if user list is empty
                if (EmployeeIDs.Count <= 0)
                    return rtn;

                // Link new employee ids if any
                int nextId = -1;
                foreach (int e in this.EmployeeIDs)
                {
                    nextId = SdlSequence.GetNextValue("SxEmployeeGroups");
                    sql = "INSERT INTO SxEmployeeGroups ( LinkID,UserID,EmployeeGroupID) VALUES (" + Utils.SQLSetIdStr(nextId) + "," + Utils.SQLSetIdStr(e) +
                            "," + Utils.SQLSetIdStr(this.mEmployeeGroupID) + ")";

                    rtn = new SqlCommand(sql, cn).ExecuteNonQuery() == 1;
                }

                return rtn;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not link employees to group...", ex);
            }
            finally
            {
                cn.Close();
            }
        }

        #endregion
    }

    public class SdlEmployeeGroups
    {
        #region Class methods

        /// <summary>
        /// true filters to active groups in SQL; false loads all groups and keeps only the inactive
        /// ones in memory, so neither case returns both.
        /// </summary>
        public static List<SdlEmployeeGroup> LoadGroups(bool pIsActive)
        {
            List<SdlEmployeeGroup> list = new List<SdlEmployeeGroup>();

            if (pIsActive)
            {
                list = LoadAll(true);
            }
            else
            {
                list = LoadAll();
                list = list.Where(g => !g.IsActive).ToList<SdlEmployeeGroup>();
            }

            return list;
        }

        /// <summary>
        /// Builds groups from the group table alone, so EmployeeIDs stays the empty list set by the
        /// constructor; Load on a single group fetches its members. With the default pOnlyActive of
        /// false, every group is returned.
        /// </summary>
        public static List<SdlEmployeeGroup> LoadAll(bool pOnlyActive = false)
        {
            string sql = string.Empty;
            SqlDataReader dr;
            SqlConnection cn = Utils.newConnection();
            SdlEmployeeGroup item;
            List<SdlEmployeeGroup> rtn = new List<SdlEmployeeGroup>();

            try
            {
                sql = " SELECT EmployeeGroupID,GroupName,RespUserID,IsActive FROM SdlEmployeeGroups" + (pOnlyActive ? " WHERE IsActive=" + Utils.SQLBoolean(true) : "");

                cn.Open();
                SqlCommand cmd = new SqlCommand(sql, cn);

                dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        item = new SdlEmployeeGroup();
                        item.EmployeeGroupID = Utils.SQLGetId(dr, 0);
                        item.EmployeeGroupName = Utils.SQLGetString(dr, 1);
                        item.ResponsibleEmployeeID = Utils.SQLGetId(dr, 2);
                        // A NULL IsActive column counts as inactive.
                        item.IsActive = (dr.IsDBNull(3) ? false : dr.GetBoolean(3));
                                                
                        rtn.Add(item);
                    }
                }

                dr.Close();

                return rtn;

            }
            catch (Exception ex)
            {
                throw new Exception("Could not load all employee groups...", ex);
            }
            finally
            {
                cn.Close();
            }
        }

        /// <summary>
        /// Returns false without a query when either ID is zero or below; pActiveUserID is only
        /// checked, not written. Failures are logged as errors and reported as false rather than
        /// thrown.
        /// </summary>
        public static bool Deactivate(int pEmployeeGroupID, int pActiveUserID)
        {
            bool rtn = false;

            if (pEmployeeGroupID <= 0 || pActiveUserID <= 0)
                return false;

            try
            {
                string sql = "UPDATE SdlEmployeeGroups SET IsActive=" + Utils.SQLBoolean(false) + " WHERE EmployeeGroupID=" + pEmployeeGroupID.ToString();

                using (SqlConnection cn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cn.Open();
                        rtn = (cmd.ExecuteNonQuery() > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            return rtn;
        }

        #endregion
    }
}
