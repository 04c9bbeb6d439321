using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static BelraBex.Structs;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
  /// <summary>
  /// This class is using the SdlReportFavorites table 
  /// </summary>
  public class SdlReportFavorites
  {
    private List<ReportStruct> mReportFavorites;
    /// <summary>
    /// This property holds an array of selected Headings and Reports
    /// </summary>
    public List<ReportStruct> ReportFavorites
    {
      get { return mReportFavorites; }
      set { mReportFavorites = value; }
    }

    /// <summary>
    /// Stays -1 until a constructor or method is given a user.
    /// </summary>
    private int mUserID = -1;

    /// <summary>
    /// This constructor is used to load data. The Data will be available in the mReportFavorites array ( property ReportFavorites )
    /// </summary>
    /// <param name="pUserID">Identifies the user</param>
    public SdlReportFavorites(int pUserID)
    {
      mUserID = pUserID;
      // Always true at this point, so constructing with a user always loads from the database.
      if (mReportFavorites == null)
        loadAll(mUserID);
    }

    /// <summary>
    /// This constructor is used for adding and deleting headings
    /// </summary>
    public SdlReportFavorites() 
    {
    }

    /// <summary>
    /// Load all report favorites
    /// </summary>
    /// <returns>true, if one or more reports could be read</returns>
    public bool loadAll(int pUserID)
    {
      int i = 0;
      int k = 0;
      int count;
      char[] sep = { ',' };
      string s;
      string[] myIDs = null;
      SqlDataReader reader;
      SqlConnection SQLcon = Utils.newConnection();
      // Cleared first, so a user with no rows leaves ReportFavorites null rather than empty.
      mReportFavorites = null;
      
      try
      {
        // The row count caps the read loop below, so rows added between the count and the select
        // are ignored.
        count = Convert.ToInt32(Utils.CountRows("SdlReportFavorites", "WHERE UserID=" + pUserID.ToString()));
        if (count > 0)
        {
          mReportFavorites = new List<ReportStruct>();

          SqlCommand cmd = new SqlCommand("SELECT ReportFavoriteID,Name,Reports FROM SdlReportFavorites WHERE UserID=" + pUserID.ToString(), SQLcon);
          SQLcon.Open();
          reader = cmd.ExecuteReader();
          i = 0;
          k = 0;
          while (reader.Read())
          {
            // Stops at the counted number of rows.
            if (i >= count)
              break;
            ReportStruct oneReport = new ReportStruct();
            oneReport.mReportFavoriteID = Utils.SQLGetId(reader,0);
            if (reader.IsDBNull(1))
              oneReport.mName = "Unknown";
            else
              oneReport.mName = reader.GetString(1);
            oneReport.mReports = null;
            if (!reader.IsDBNull(2))
            {
              s = reader.GetString(2);
              // Reports is a comma separated list of report IDs, for example "3,7,12" gives [3, 7,
              // 12]; a blank or null value leaves mReports null.
              if (s.Trim().Length > 0)
              {
                myIDs = s.Split(sep);
                oneReport.mReports = new List<int>();
                for (k = 0; k < myIDs.Length; k++)
                  oneReport.mReports.Add(Convert.ToInt32(myIDs[k]));
              }
            }
            mReportFavorites.Add(oneReport);
            i++;
          }
          reader.Close();
          SQLcon.Close();
        }
      }
      catch (Exception ex)
      {
        SQLcon.Close();
        throw new Exception("Could not load Reports", ex);
      }
      return i > 0;
    }

    /// <summary>
    /// This Method will be used to save all report favorites for the selected user
    /// </summary>
    /// <param name="pUserID">identifies the user</param>
    /// <returns>true, if the save worked, otherwise false</returns>
    public bool SaveAll(int pUserID)
    {
      int i = 0;
      string sql;
      SqlConnection SQLcon = Utils.newConnection();

      // An empty list is never saved, so the user's existing rows are kept when every heading is
      // gone.
      if (mReportFavorites == null || mReportFavorites.Count <= 0)
        return false;
      mUserID = pUserID;
      try
      {
        SQLcon.Open();
        if (mReportFavorites.Count > 0)
        {
          // The user's rows are deleted and all reinserted, so every save gives every heading a
          // new ReportFavoriteID.
          sql = "DELETE FROM SdlReportFavorites WHERE ReportFavoriteID IS NOT NULL AND UserID=" + mUserID.ToString();
          SqlCommand SQLcmd = new SqlCommand(sql, SQLcon);
          SQLcmd.ExecuteNonQuery();
        }
        for (int j = 0; j < mReportFavorites.Count; j++)
        {
          ReportStruct rs = mReportFavorites[j];
          rs.mReportFavoriteID = SdlSequence.GetNextValue("SdlReportFavorites");
          // Stored back because the element is assigned whole; callers holding the old IDs must
          // re-read ReportFavorites.
          mReportFavorites[j] = rs;
          sql = "INSERT INTO SdlReportFavorites (ReportFavoriteID,Name,UserID,Reports) VALUES ("
              + Utils.SQLSetIdStr(mReportFavorites[j].mReportFavoriteID) + ","
              + Tables.SQLString("SdlReportFavorites", "Name", mReportFavorites[j].mName, false) + ","
              + Utils.SQLSetIdStr(mUserID);
          sql += ",'";
          if (mReportFavorites[j].mReports != null && mReportFavorites[j].mReports.Count > 0)
          {
            for (i = 0; i < mReportFavorites[j].mReports.Count; i++)
              sql += mReportFavorites[j].mReports[i].ToString() + ",";
            // Drops the trailing comma, so [3, 7] is stored as "3,7".
            sql = sql.Substring(0, sql.Length - 1);
          }
          sql += "')";
          SqlCommand SQLcmd = new SqlCommand(sql, SQLcon);
          SQLcmd.ExecuteNonQuery();
        }
        SQLcon.Close();
      }
      catch (Exception ex)
      {
        SQLcon.Close();
        throw new Exception("Could not save the Rate", ex);
      }
      return true;
    }

    /// <summary>
    /// This Method will add a Heading 
    /// </summary>
    /// <param name="pUserID">identifies the user</param>
    /// <returns>true, if the save worked</returns>
    public bool AddHeader(int pUserID)
    {
      mUserID = pUserID;
      ReportStruct rs = new ReportStruct();

      // The name is built from the current count, so with two headings the new one is "Heading 3",
      // even if that name is already used.
      if (mReportFavorites == null || mReportFavorites.Count <= 0)
      {
        mReportFavorites = new List<ReportStruct>();
        // Placeholder ID; SaveAll assigns the real one from the sequence.
        rs.mReportFavoriteID = -1;
        rs.mName = "Heading 1";
        rs.mReports = null;
        mReportFavorites.Add(rs);
      }
      else
      {
        List<ReportStruct> tmpReports = new List<ReportStruct>();

        for (int j = 0; j < mReportFavorites.Count; j++)
          tmpReports.Add(mReportFavorites[j]);
        rs.mReportFavoriteID = -1;
        rs.mName = "Heading " + (mReportFavorites.Count + 1).ToString();
        rs.mReports = null;
        tmpReports.Add(rs);
        mReportFavorites = tmpReports;
      }
      return SaveAll(mUserID);
    }

    /// <summary>
    /// This Method will remove the selected Heading and all reports
    /// </summary>
    /// <param name="pReportFavoriteID">identifies the particular entry</param>
    /// <param name="pUserID">identifies the user</param>
    /// <returns>true, if the Report could be deleted</returns>
    public bool RemoveHeader(int pReportFavoriteID, int pUserID)
    {
      SqlConnection SQLcon = Utils.newConnection();
      // Only positive IDs reach the database; unsaved headings carry -1.
      if (pReportFavoriteID <= 0)
        return false;
      try
      {
        SQLcon.Open();
        SqlCommand SQLcmd = new SqlCommand("DELETE FROM SdlReportFavorites WHERE ReportFavoriteID=" + pReportFavoriteID.ToString(), SQLcon);
        SQLcmd.ExecuteNonQuery();
        SQLcon.Close();
      }
      catch (Exception ex)
      {
        SQLcon.Close();
        throw new Exception("Could not delete the report", ex);
      }
      // Reloads so the in-memory list matches the table; the result is false once the user has no
      // headings left.
      return loadAll(pUserID);
    }

    /// <summary>
    /// This Method will rename the Heading
    /// </summary>
    /// <param name="pReportFavoriteID">identifies the particular entry</param>
    /// <param name="pName">New Name for the Heading</param>
    /// <param name="pUserID">identifies the user</param>
    public void RenameHeader(int pReportFavoriteID, string pName, int pUserID)
    {
      if (mReportFavorites == null || mReportFavorites.Count <= 0)
        return;
      for (int j = 0; j < mReportFavorites.Count; j++)
      {
        if (mReportFavorites[j].mReportFavoriteID == pReportFavoriteID)
        {
          // Nothing is written when the name is unchanged.
          if (mReportFavorites[j].mName == pName)
            break;
          mUserID = pUserID;
          ReportStruct rs = mReportFavorites[j];
          rs.mName = pName;
          mReportFavorites[j] = rs;
          // Saving rewrites all headings, so every ReportFavoriteID changes, not only the renamed
          // one.
          SaveAll(mUserID);
          return;
        }
      }
    }

  }
}
