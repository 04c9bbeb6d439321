/*
 * Saves and reads the automated-correspondence rules in SdlAutomateEntries and answers whether the
 * feature is on. SaveAutomateEntries replaces the whole table, and LoadAutomateEntries reads every
 * row back in the order the query returns them. The two checks load that list and read the first
 * entry's Active or SendSMS flag, and AutomateCorrespondenceActive can also scan the later
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
  public class AutomateCorrespondence
  {
    /// <summary>
    /// A null or empty list returns false and leaves the table untouched. Each row gets a fresh
    /// sequence ID, and null DOCName or SMSText values are stored as empty text. On failure the
    /// connection is closed before the commit, so the transaction is not kept, and the error is
    /// rethrown wrapped.
    /// </summary>
    public static Boolean SaveAutomateEntries(List<Structs.AutomateEntry> pAutomateEntries)
    {
      SqlConnection mConn = (SqlConnection)Utils.newConnection();
      try
      {
        if (pAutomateEntries != null && pAutomateEntries.Count > 0)
        {
          mConn.Open();
          // The delete and the inserts run in one transaction, so a failure partway leaves the
          // old rows in place.
          SqlTransaction mTrans = mConn.BeginTransaction();
          new SqlCommand("DELETE FROM SdlAutomateEntries", mConn, mTrans).ExecuteNonQuery();
          foreach (Structs.AutomateEntry mEntry in pAutomateEntries)
          {
            SqlCommand mCmd = new SqlCommand("INSERT INTO SdlAutomateEntries" +
              " ( AutomateEntryID" +
              ",Active" +
              ",SendDOC" +
              ",SendSMS" +
              ",DOCName" +
              ",SMSText" +
              ",RuleValue" +
              ",DOCID" +
              ") VALUES (" +
                                          SdlSequence.GetNextValue("SdlAutomateEntries") + "," +
              Utils.SQLBoolean(mEntry.Active) + "," +
              Utils.SQLBoolean(mEntry.SendDOC) + "," +
              Utils.SQLBoolean(mEntry.SendSMS) + ", " +
              "@DOCName," +
              "@SMSText," +
              mEntry.RuleValue + ", " +
              mEntry.DOCID +
              ")", mConn, mTrans);
            mCmd.Parameters.Add("@DOCName", System.Data.SqlDbType.VarChar).Value = mEntry.DOCName ?? string.Empty;
            mCmd.Parameters.Add("@SMSText", System.Data.SqlDbType.VarChar).Value = mEntry.SMSText ?? string.Empty;

            mCmd.ExecuteNonQuery();
          }
          mTrans.Commit();
          mConn.Close();
          return true;
        }
      }
      catch (Exception mEx)
      {
        mConn.Close();
        throw new System.Exception("Could not save settings", mEx);
      }

      return false;
    }
    /// <summary>
    /// Reads every row into a new list with both text fields trimmed. GetBoolean and GetInt32 throw
    /// on a NULL column, and that error comes back wrapped as "Could not load values".
    /// </summary>
    public static List<Structs.AutomateEntry> LoadAutomateEntries()
    {
      List<Structs.AutomateEntry> mAutomateEntries = new List<Structs.AutomateEntry>();

      SqlDataReader mReader;
      SqlConnection mConn = (SqlConnection)Utils.newConnection();

      try
      {
        string mSQLStr =
               " SELECT Active" +
               ",SendDOC" +
               ",SendSMS" +
               ",DOCName" +
               ",SMSText" +
               ",RuleValue" +
               ",DOCID" +
               " FROM SdlAutomateEntries";

        mConn.Open();

        SqlCommand mSQLObj = new SqlCommand(mSQLStr, mConn);

        mReader = mSQLObj.ExecuteReader();

        while (mReader.Read())
        {
          Structs.AutomateEntry mEntry = new Structs.AutomateEntry();

          mEntry.Active = mReader.GetBoolean(0);
          mEntry.SendDOC = mReader.GetBoolean(1);
          mEntry.SendSMS = mReader.GetBoolean(2);
          mEntry.DOCName = Utils.SQLGetString(mReader, 3).Trim();
          mEntry.SMSText = Utils.SQLGetString(mReader, 4).Trim();
          mEntry.RuleValue = mReader.GetInt32(5);
          mEntry.DOCID = mReader.GetInt32(6);

          mAutomateEntries.Add(mEntry);
        }
        mReader.Close();
        mConn.Close();
      }
      catch (Exception mEx)
      {
        mConn.Close();
        throw new System.Exception("Could not load values", mEx);
      }
      return mAutomateEntries;
    }
    /// <summary>
    /// With pCheckStatus set, the result is the first entry's Active flag alone. Otherwise it is
    /// true when any entry after the first is active. An empty table gives false either way.
    /// </summary>
    public static bool AutomateCorrespondenceActive(bool pCheckStatus)
    {
      List<Structs.AutomateEntry> mEntries = new List<Structs.AutomateEntry>();
      mEntries = LoadAutomateEntries();

      if ((mEntries != null) && (mEntries.Count > 0))
      {
        if (pCheckStatus)
          return mEntries[0].Active;

        for (int i = 1; i < mEntries.Count; i++)
        {
          if (mEntries[i].Active)
            return true;
        }
      }
      return false;
    }

    public static bool AutomateCorrespondences()
    {
      List<Structs.AutomateEntry> autoCorrespondenceList = new List<Structs.AutomateEntry>();
      autoCorrespondenceList = BelraBex.AutomateCorrespondence.LoadAutomateEntries();

      // An empty table returns false. Only the first entry's SendSMS flag is read.
      if (autoCorrespondenceList.Count > 0 && autoCorrespondenceList[0].SendSMS)
      {
        return true;
      }

      return false;
    }
  }
}
