/*
 * Loads referral entries from SdlReferals sorted by name and looks up their names in the list
 * cached in SdlCache.Referals, which Reload replaces with a fresh load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using static BelraBex.Structs;
using SBase;
using BelraBex;

namespace BelraBex {
  public class SdlReferals {

    public SdlReferals()
    {
    }

    /// <summary>
    /// Builds a new list on each call; a read failure closes the connection and throws with the
    /// original error as the inner exception.
    /// </summary>
    public static List<SdlReferal> LoadAll() {
      SqlCommand cmd;
      SqlDataReader reader;
      SqlConnection conn = Utils.newConnection();
      List<SdlReferal> retval = new List<SdlReferal>();

      try
      {
        cmd = new SqlCommand("SELECT ReferalID,IsActive,Name FROM SdlReferals ORDER BY Name", conn);
        conn.Open();
        reader = cmd.ExecuteReader();
        while (reader.Read())
        {
          SdlReferal oneReferal = new SdlReferal();
          oneReferal.ReferalID = Utils.SQLGetId(reader, 0);
          oneReferal.IsActive = reader.GetBoolean(1);
          oneReferal.Name = reader.GetString(2);
          retval.Add(oneReferal);
        }
        reader.Close();
        cmd.Connection.Close();
      }
      catch (Exception ex)
      {
        conn.Close();
        throw new Exception("Could not load the Referal Information!", ex);
      }
      return retval;
    }

    /// <summary>
    /// Returns "" when refID is 0 or less, when nothing is cached, or when no entry matches;
    /// otherwise returns the first matching name.
    /// </summary>
    public static string getName(int refID)
    {
      if (SdlCache.Referals != null && refID > 0)
      {
        foreach (SdlReferal oneRef in SdlCache.Referals)
        {
          if (refID == oneRef.ReferalID)
            return oneRef.Name;
        }
      }
      return "";
    }

    public static void Reload()
    {
      SdlCache.Referals = SdlReferals.LoadAll();
    }
  }

}
