/*
 * Loads, edits and stores the agent rates kept in the SdlAgentRates table for one account, and
 * offers static queries and bulk updates over that table. An instance holds an account ID and an
 * in-memory list of rate entries: the ID constructor fills the list from the database, InsertRate
 * and RemoveRate change only the list, and Save writes it back by deleting every row of the
 * account and inserting the list again. The static members run their own SQL on their own
 * connections. FixAgentRates and SaveAccountRatesList are built on the instance cycle of load,
 * change the list, then Save.
 */
using System;
using System.Collections.Generic;
using SBase;
using static BelraBex.Structs;
using LANREVO;
using System.Data.SqlClient;

namespace BelraBex
{
    public class SdhAccountRates
    {
        /// <summary>
        /// Stays -1 until an account is loaded or set; Save does nothing and returns false while it
        /// is zero or less.
        /// </summary>
        private int mAccountID = -1;

        /// <summary>
        /// Entries are value types, so changing one means reading it out, editing the copy and
        /// writing it back by index, as InsertRate does. The list can be null: before any load, or
        /// after RemoveRate empties it.
        /// </summary>
        private List<AccountRatesInfo> mAccountRates;

        public int             AccountID          { get { return mAccountID;} set {mAccountID = value;} }
        /// <summary>
        /// Hands out the list itself, not a copy, so changes made through this property are what
        /// Save writes.
        /// </summary>
        public List<AccountRatesInfo> AgentRates { get {return mAccountRates;} set {mAccountRates=value;} }

        /// <summary>
        /// An ID of zero or less skips loading, which leaves AccountID at -1 and the list null. The
        /// result of loadAll is ignored, so an account without rows gives an empty list with
        /// AccountID set.
        /// </summary>
        public SdhAccountRates(int pAccountID)
        {
            if (pAccountID > 0)
            {
                loadAll(pAccountID);
            }
        }

        public SdhAccountRates() { }

        /// <summary>
        /// Replaces the list and sets mAccountID before querying, so even an account without rows
        /// ends with an empty list and a usable ID. Returns true only when at least one row was
        /// read; a database error is rethrown with the account ID in the message.
        /// </summary>
        private bool loadAll(int pAccountID)
        {
            if (pAccountID <= 0)
            {
                return false;
            }

            string sql;
            SqlDataReader sqlRead;


            SqlConnection lConn = SBase.Utils.newConnection();

            mAccountRates = new List<AccountRatesInfo>();
            mAccountID = pAccountID;

            try
            {

                sql = "SELECT AgentRateID,AccountID,RateNameID,CommDeducted,Commission,IsDefaultRate " +
                      "FROM SdlAgentRates (NOLOCK) " +
                      "WHERE AccountID=@AccountID";

                SqlCommand lCmd = new SqlCommand(sql,lConn);
                lCmd.Parameters.AddWithValue("@AccountID", pAccountID);
                lConn.Open();

                sqlRead = lCmd.ExecuteReader();

                while (sqlRead.Read())
                {
                    AccountRatesInfo lRate = new AccountRatesInfo();

                    lRate.mAgentRateID = sqlRead.GetInt32(0);
                    lRate.mAccountID   = sqlRead.GetInt32(1);
                    lRate.mRateNameID  = sqlRead.GetInt32(2);
                    lRate.mCommDeducted= sqlRead.GetBoolean(3);
                    // The column is read as a single-precision float and widened to double.
                    lRate.mCommission  = Convert.ToDouble(sqlRead.GetFloat(4));
                    lRate.mIsDefaultRate=sqlRead.GetBoolean(5);

                    mAccountRates.Add(lRate);
                }

                sqlRead.Close();

                lConn.Close();
            }
            catch (Exception ex)
            {
                lConn.Close();
                throw new Exception("Could not load the Agent's Rate Info for AccountID=" + pAccountID.ToString(), ex);
            }

            return mAccountRates.Count > 0;
        }

        /// <summary>
        /// Deletes all rates for the account
        /// </summary>
        /// <param name="pAccountID"></param>
        public static bool DeleteAllRatesFromAccount(int pAccountID)
        {
            bool lRetVal = false;

            SqlConnection lConn = SBase.Utils.newConnection();

            try
            {
                string lSql = "DELETE FROM SdlAgentRates WHERE AccountID=@AccountID";

                lConn.Open();

                SqlCommand lCmd = new SqlCommand(lSql, lConn);
                lCmd.Parameters.AddWithValue("@AccountID", pAccountID);
                // True when at least one row was deleted; an account without rates gives false,
                // not an error.
                lRetVal = (lCmd.ExecuteNonQuery() > 0);

                lConn.Close();
            }
            catch (Exception ex)
            {
                lConn.Close();

                throw new Exception("Error deleting Rates for AccountID" + pAccountID.ToString(), ex);
            }

            return lRetVal;
        }

        /// <summary>
        /// Removes this rate from every account at once; true when any row was deleted.
        /// </summary>
        public static bool DeleteRateFromAllAccounts(int pRateNameID)
        {
            bool lRetVal = false;

            SqlConnection lConn = SBase.Utils.newConnection();

            try
            {
                string lSql = "DELETE FROM SdlAgentRates WHERE RateNameID=@RateNameID";

                lConn.Open();

                SqlCommand lCmd = new SqlCommand(lSql, lConn);
                lCmd.Parameters.AddWithValue("@RateNameID", pRateNameID);
                lRetVal = (lCmd.ExecuteNonQuery() > 0);

                lConn.Close();
            }
            catch (Exception ex)
            {
                lConn.Close();

                throw new Exception("Error deleting Rates for RateNameID" + pRateNameID.ToString(), ex);
            }

            return lRetVal;
        }

        /// <summary>
        /// Rewrites the account's stored rates to match the list, deleting first and then inserting
        /// each entry. The result is that of the last insert, so a null or empty list returns false
        /// even though the delete has already cleared the account.
        /// </summary>
        public bool Save()
        {
            bool lRetVal = false;

            SqlConnection lConn = SBase.Utils.newConnection();

            if (mAccountID <= 0)
            {
                return false;
            }

            try
            {
                // Delete existing rates
                string lSql = "DELETE FROM SdlAgentRates WHERE AccountID=@AccountID";
                lConn.Open();

                SqlCommand lDelCmd = new SqlCommand(lSql, lConn);
                lDelCmd.Parameters.AddWithValue("@AccountID", mAccountID);
                lDelCmd.ExecuteNonQuery();

                if (mAccountRates != null)
                {
                    for(int i=0; i< mAccountRates.Count; i++)
                    {
                        AccountRatesInfo lRate = mAccountRates[i];

                        // Each inserted row gets a new AgentRateID from SdlSequence, so the -1 set
                        // on new entries elsewhere is never written. The value goes only into the
                        // local copy used for this insert.
                        lRate.mAgentRateID = SdlSequence.GetNextValue("SdlAgentRates");

                        // Insert Into the Database
                        lSql = "INSERT INTO SdlAgentRates ( AgentRateID,AccountID,RateNameID,CommDeducted,Commission,IsDefaultRate) " +
                               "VALUES (@AgentRateID,@AccountID,@RateNameID,@CommDeducted,@Commission,@IsDefaultRate)";

                        SqlCommand lInsCmd = new SqlCommand(lSql, lConn);
                        lInsCmd.Parameters.AddWithValue("@AgentRateID", lRate.mAgentRateID);
                        // The row is stored under this instance's account ID, whatever mAccountID
                        // the entry itself holds.
                        lInsCmd.Parameters.AddWithValue("@AccountID", mAccountID);
                        lInsCmd.Parameters.AddWithValue("@RateNameID", lRate.mRateNameID);
                        lInsCmd.Parameters.AddWithValue("@CommDeducted", lRate.mCommDeducted);
                        lInsCmd.Parameters.AddWithValue("@Commission", lRate.mCommission);
                        lInsCmd.Parameters.AddWithValue("@IsDefaultRate", lRate.mIsDefaultRate);

                        lRetVal = (lInsCmd.ExecuteNonQuery() > 0);
                    }
                }
  
                lConn.Close();
            }
            catch (Exception ex)
            {
                lConn.Close();

                throw new Exception("Error saving Rates for AccountID" + mAccountID.ToString(), ex);
            }

            return lRetVal;
        }

        /// <summary>
        /// Adds a rate to the list, or updates the entry that has the same RateNameID; the database
        /// is untouched until Save. A RateNameID of zero or less is rejected with false. On a match
        /// only CommDeducted and Commission are copied, so the existing IsDefaultRate and
        /// AgentRateID stay. Example: the list holds rate 7 at 5.0 and the entry for rate 7 at 8.0
        /// comes in, so the commission becomes 8.0 and no second entry is added.
        /// </summary>
        public bool InsertRate(AccountRatesInfo pRateInfo)
        {
            if (pRateInfo.mRateNameID <= 0)
            {
                return false;
            }

            if  (mAccountRates == null || mAccountRates.Count <= 0)
            {
                mAccountRates = new List<AccountRatesInfo>();
                mAccountRates.Add(pRateInfo);
            }
            else
            {
                for (int i=0;i < mAccountRates.Count; i++ )
                {
                    if (mAccountRates[i].mRateNameID == pRateInfo.mRateNameID)
                    {
                        AccountRatesInfo lRate = mAccountRates[i];
                        lRate.mCommDeducted = pRateInfo.mCommDeducted;
                        lRate.mCommission = pRateInfo.mCommission;

                        mAccountRates[i] = lRate;

                        return true;
                    }
                }

                mAccountRates.Add(pRateInfo);
            }

            return true;
        }

        /// <summary>
        /// Removes every entry with the given RateNameID from the list and returns whether any was
        /// found. For example, rate IDs [3, 5, 3] with 3 removed become [5] and return true. A null
        /// list returns false.
        /// </summary>
        public bool RemoveRate(int pRateNameID)
        {
            int i;
            bool lRetVal = false;

            if (mAccountRates == null)
            {
                return false;
            }

            // With no entries, or a single entry with this ID, the list is set to null.
            if (mAccountRates.Count == 0 || (mAccountRates.Count == 1 && mAccountRates[0].mRateNameID == pRateNameID))
            {
                mAccountRates = null;
                return true;
            }

            // The filtered copy replaces the list only when a match was found, so a miss leaves
            // the list as it was.
            List<AccountRatesInfo> lRates = new List<AccountRatesInfo>();
            
            for (i=0; i < mAccountRates.Count; i++)
            {
                if (mAccountRates[i].mRateNameID != pRateNameID)
                {
                    lRates.Add(mAccountRates[i]);
                }
                else
                {
                    lRetVal = true;
                }
            }

            if (lRetVal)
            {
                mAccountRates = lRates;
            }

            return lRetVal;
        }

        /// <summary>
        /// Returns 0.0 when either ID is zero or less, when no row exists for the pair, or when the
        /// stored value is NULL. If several rows match, ExecuteScalar takes the first one.
        /// </summary>
        public static double GetCommPercentage(int pAccountID,int pRateNameID)
        {
            double lRetVal = 0.0;

            if (pAccountID <= 0)
            {
                return lRetVal;
            }

            if (pRateNameID <= 0)
            {
                return lRetVal;
            }

            SqlConnection lConn;
            object lObj = null;

            lConn = SBase.Utils.newConnection();

            try
            {
                string lSql = "SELECT Commission FROM SdlAgentRates WHERE AccountID=@AccountID " +
                              "AND RateNameID=@RateNameID";

                lConn.Open();
                SqlCommand lCmd = new SqlCommand(lSql, lConn);
                lCmd.Parameters.AddWithValue("@AccountID", pAccountID);
                lCmd.Parameters.AddWithValue("@RateNameID", pRateNameID);
                lObj = lCmd.ExecuteScalar();

                if (lObj != DBNull.Value && lObj != null)
                {
                    lRetVal = Convert.ToDouble(lObj);
                }

                lConn.Close();
            }
            catch (Exception ex)
            {
                lConn.Close();

                throw new Exception("Could not get the commission percentage", ex);
            }

            return lRetVal;
        }

        /// <summary>
        /// Works like GetCommPercentage but reads CommDeducted, returning false for invalid IDs, a
        /// missing row or NULL.
        /// </summary>
        public static bool GetCommDeducted(int pAccountID, int pRateNameID)
        {
            bool lRetVal = false;
            object lObj = null;

            if (pAccountID <= 0)
            {
                return lRetVal;
            }

            if (pRateNameID <= 0)
            {
                return lRetVal;
            }

            SqlConnection lConn = SBase.Utils.newConnection();

            try
            {
                string lSql = "SELECT CommDeducted FROM SdlAgentRates WHERE AccountID=@AccountID " +
                              "AND RateNameID=@RateNameID";

                lConn.Open();
                SqlCommand lCmd = new SqlCommand(lSql, lConn);
                lCmd.Parameters.AddWithValue("@AccountID", pAccountID);
                lCmd.Parameters.AddWithValue("@RateNameID", pRateNameID);
                lObj = lCmd.ExecuteScalar();

                if (lObj != DBNull.Value && lObj != null)
                {
                    lRetVal = Convert.ToBoolean(lObj);
                }

                lConn.Close();
            }
            catch (Exception ex)
            {
                lConn.Close();

                throw new Exception("Could not get the commission deducted value", ex);
            }

            return lRetVal;
        }

        /// <summary>
        /// If the rate is linked to an account, make sure that it is added to the account
        /// </summary>
        public static void FixAgentRates()
        {
            string sql;
            SqlDataReader sqlRead;
            SqlConnection lConn = SBase.Utils.newConnection();

            try
            {
                lConn.Open();

                // Fix the RateNameID's first
                sql = "UPDATE SdReservations SET RateNameID=" + SBase.Utils.SQLSetIdStr(SdlCache.ActiveVenue.DefaultRateNameID) +
                      " WHERE RateNameID IS NULL";

                new SqlCommand(sql, lConn).ExecuteNonQuery();
                
                // Lists each distinct pair of rate and account from reservations where the account
                // has no SdlAgentRates row for that rate; GROUP BY makes each pair appear once.
                sql = "SELECT RateNameID,Other_AccountID FROM SdReservations WHERE " +
                      "(RateNameID NOT IN (SELECT RateNameID FROM SdlAgentRates WHERE AccountID = SdReservations.Other_AccountID)) " +
                      "AND (Other_AccountID IS NOT NULL) AND (RateNameID IS NOT NULL) GROUP BY RateNameID,Other_AccountID";
                
                               
                SqlCommand lCmd = new SqlCommand(sql, lConn);
                sqlRead = lCmd.ExecuteReader();

                while (sqlRead.Read())
                {
                    // Each fix loads and saves through its own connection, because the reader
                    // still holds lConn open.
                    doFix(sqlRead.GetInt32(0),sqlRead.GetInt32(1));
                }

                sqlRead.Close();
  
                lConn.Close();
            }
            catch (Exception ex)
            {
                lConn.Close();
                throw new Exception("Could not fix the Agent Rates", ex);
            }
        }

        /// <summary>
        /// Adds the rate to the account with no commission, not deducted and not default, then
        /// saves. Save deletes and reinserts every row of the account, so rates already there keep
        /// their values but get new AgentRateIDs.
        /// </summary>
        private static void doFix(int rateNameID, int accountID)
        {
            SdhAccountRates AgntRates = new SdhAccountRates(accountID);
            AccountRatesInfo Rate;

            Rate.mAgentRateID = -1; // Just a placeholder
            Rate.mAccountID = accountID;
            Rate.mRateNameID = rateNameID;
            Rate.mCommDeducted = false;
            Rate.mIsDefaultRate = false;
            Rate.mCommission = 0.0;

            // Needed when the account ID is zero or less: the constructor then skips loading and
            // leaves -1. Save still refuses such an ID.
            AgntRates.AccountID = accountID;
            AgntRates.InsertRate(Rate);
            AgntRates.Save();
        }

        /// <summary>
        /// Linear search of the in-memory list, not the database; false when the list is null.
        /// </summary>
        public bool RateOnAccount(int rateNameID)
        {
            bool lRetVal = false;

            if (mAccountRates != null)
            {
                foreach (Structs.AccountRatesInfo rInfo in mAccountRates)
                {
                    if (rInfo.mRateNameID == rateNameID)
                    {
                        lRetVal = true;
                        break;
                    }
                }
            }

            return lRetVal;
        }

        /// <summary>
        /// One row of the account picker for a single rate: whether the account has the rate, plus
        /// its commission settings.
        /// </summary>
        public struct AccountRateVals
        {
            public bool IsSelected;
            public int AccountID;
            public string AccountName;
            public bool CommDeducted;
            public double Commission;
        }

        /// <summary>
        /// Lists each active account whose type is TravelAgent or higher, by name, marked with
        /// whether it has the given rate. Returns an empty list if the account cache is null. On a
        /// database error the error is logged and the rows read so far are returned, not rethrown.
        /// </summary>
        public static List<AccountRateVals> GetAccountRatesList(int pRateNameID)
        {
            string sql = string.Empty;
            List<AccountRateVals> lAccountRates = new List<AccountRateVals>();
            AccountRateVals lRateVals = new AccountRateVals();

            if (SdlCache.Accounts == null)
            {
                return new List<AccountRateVals>();
            }

            try
            {

                sql = " SELECT " +
                      " A.AccountID, " +
                      " A.Name, " +
                      " CAST((CASE WHEN AR.RateNameID=@RateNameID THEN " + SBase.Utils.SQLBoolean(true) + " ELSE " + SBase.Utils.SQLBoolean(false) +
                      " END) AS BIT) AS IsSelected, " +
                      " AR.CommDeducted, " +
                      " AR.Commission "+
                      " FROM SdAccounts A " +
                      " LEFT JOIN SdlAgentRates AR ON AR.AccountID=A.AccountID AND AR.RateNameID=@RateNameID" +
                      " WHERE IsActive=" + SBase.Utils.SQLBoolean(true) +
                      " AND AccountTypeID >= " + ((int)Enums.AccountTypeConsts.TravelAgent).ToString() +
                      " ORDER BY A.Name";

                using (SqlConnection lConn = SBase.Utils.newConnection())
                {
                    using (SqlCommand lCmd = new SqlCommand(sql, lConn))
                    {
                        lCmd.Parameters.AddWithValue("@RateNameID", pRateNameID);
                        lConn.Open();

                        using (SqlDataReader lRdr = lCmd.ExecuteReader())
                        {
                            if (lRdr != null && lRdr.HasRows)
                            {
                                while (lRdr.Read())
                                {
                                    lRateVals = new AccountRateVals();

                                    lRateVals.AccountID = SBase.Utils.SQLGetId(lRdr, 0);
                                    lRateVals.AccountName = SBase.Utils.SQLGetString(lRdr, 1).Trim();
                                    lRateVals.IsSelected = SBase.Utils.SQLGetBoolean(lRdr, 2);
                                    // For accounts without the rate these two columns are NULL,
                                    // and the values come from however the SBase helpers read
                                    // NULL.
                                    lRateVals.CommDeducted = SBase.Utils.SQLGetBoolean(lRdr, 3);
                                    lRateVals.Commission = SBase.Utils.SQLGetDouble(lRdr[4]);

                                    lAccountRates.Add(lRateVals);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.Error);
            }

            return lAccountRates;
        }

        /// <summary>
        /// Writes the picker back one account at a time: a selected account gets the rate added or
        /// its values updated, and an unselected one has the rate removed. Each account is loaded,
        /// changed and saved separately, so each is a separate delete and insert on the database.
        /// Returns without any change when the rate ID is zero or less or the list is null or
        /// empty.
        /// </summary>
        public static void SaveAccountRatesList(List<AccountRateVals> pAccountRates, int pRateNameID, int pActiveUserID)
        {
            if (pRateNameID <= 0)
            {
                return;
            }

            if (pAccountRates == null || pAccountRates.Count <= 0)
            {
                return;
            }

            AccountRatesInfo lRate = new AccountRatesInfo();
            
            foreach (AccountRateVals val in pAccountRates)
            {
                // Loads the account's current rates so that Save, which rewrites every row of the
                // account, keeps the other rates.
                SdhAccountRates agentRate = new SdhAccountRates(val.AccountID);

                if(agentRate != null)
                {
                    if (val.IsSelected)
                    {
                        lRate = new AccountRatesInfo();
                        lRate.mAgentRateID = -1; // just a placeholder, as it will anyway be deleted
                        lRate.mIsDefaultRate = false;
                        lRate.mAccountID = val.AccountID;
                        lRate.mRateNameID = pRateNameID;
                        lRate.mCommDeducted = val.CommDeducted;
                        lRate.mCommission = val.Commission;

                        agentRate.InsertRate(lRate);
                    }
                    else
                    {
                        agentRate.RemoveRate(pRateNameID);
                    }

                    // Runs for unselected accounts too. If RemoveRate left a null list, Save only
                    // deletes the account's rows.
                    agentRate.Save();
                }
            }
        }

    }
}
