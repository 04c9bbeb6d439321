using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static BelraBex.Structs;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Collections;
using SBase;

namespace BelraBex
{
  /// <summary>
  /// This class can be used to check whether locally cached data has to be refreshed
  /// </summary>
  public class SdlRefresh
  {
    /// <summary>
    /// Keyed by refresh name; each value holds the RefreshID and the last timestamp this instance
    /// has seen.
    /// </summary>
    Hashtable mRefreshList = new Hashtable();

    public SdlRefresh()
    {
      // The snapshot taken here is the baseline, so the first MustRefresh call reports only
      // changes made after construction.
      loadRefreshList();
    }

    /// <summary>
    /// Loads the Refresh List from the SsRefreshes  table int the Hashtable
    /// </summary>
    /// <returns>true, if the Refreshes were loaded, false if no Refreshes are fetched</returns>
    private bool loadRefreshList()
    {
      string refreshname;
      SdlOneRefresh oneRefresh;
      bool retval = false;
      SqlConnection SQLcon = Utils.newConnection();

      SQLcon.Open();

      SqlCommand cmd = new SqlCommand("SELECT RefreshID, [Name], LastUpdate FROM SsRefreshes", SQLcon);
      SqlDataReader dr = cmd.ExecuteReader();
      while (dr.Read())
      {
        oneRefresh = new SdlOneRefresh();
        oneRefresh.refreshID = dr.GetInt32(0);
        refreshname = dr.GetString(1);
        oneRefresh.refreshStamp = dr.GetDateTime(2);
        // Hashtable.Add throws on a duplicate key, so two SsRefreshes rows with the same Name make
        // construction fail.
        mRefreshList.Add(refreshname, oneRefresh);
        retval = true;
      }
      dr.Close();
      SQLcon.Close();
      return retval;
    }

    /// <summary>
    /// This Method will check whether a Refresh is necessary by comparing the local Refresh Timestamp with the 
    /// global Timestamp. If it finds a global newer Timestamp it updates the local Timestamp and returns true,
    /// otherwise it returns false
    /// </summary>
    /// <param name="pRefreshName">the Table that has been changed</param>
    /// <returns>true, if a Refresh is necessary, otherwise false</returns>
    public bool MustRefresh(string pRefreshName)
    {
      SdlOneRefresh localRefreshStamp;
      bool retval = false;
      SqlConnection SQLcon = Utils.newConnection();

      // A name not loaded at construction gives null here, and the next line that reads refreshID
      // then throws.
      localRefreshStamp = (SdlOneRefresh)mRefreshList[pRefreshName];
      SQLcon.Open();
      SqlCommand cmd = new SqlCommand("SELECT LastUpdate FROM SsRefreshes WHERE RefreshID = @RefreshID", SQLcon);
      cmd.Parameters.Add("@RefreshID", System.Data.SqlDbType.Int).Value = localRefreshStamp.refreshID;
      DateTime dbTimestamp;
      SqlDataReader dr = cmd.ExecuteReader();
      if (dr.Read())
      {
        dbTimestamp = dr.GetDateTime(0);
        if (dbTimestamp > localRefreshStamp.refreshStamp)
        {
          retval = true;
          // The stored stamp is advanced, so the same change is reported once and later calls
          // return false until the table changes again.
          localRefreshStamp.refreshStamp = dbTimestamp;
          // Written back to the table because the value is assigned whole and may be a copy.
          mRefreshList[pRefreshName] = localRefreshStamp;
          Trace.WriteLine("Must update " + pRefreshName);
        }
        else
          Trace.WriteLine("Must NOT update " + pRefreshName);
      }
      dr.Close();
      SQLcon.Close();
      return retval;
    }

  }
}
