/*
 * Hands out new key values from per-table sequence rows through the GetNextvalue stored procedure.
 * GetNextValue strips a name down to its bare table name and picks the sequence table. That table
 * is either the one in a shared contact database or one suffixed with the ID prefix on a
 * replication slave. It then calls the procedure under a static lock and throws when no value
 * comes back.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
  public class SdlSequence
  {
    /// <summary>
    /// Static, so calls are serialized across all threads of this process, but not across
    /// processes.
    /// </summary>
    static private object lockMethod = new object();

    private static string getSequenceFieldName(string pSequenceName)
    {
      // Cuts off database and schema: "[Db].[dbo].[SdSearches]" loses everything up to and
      // including ".[dbo]." (7 characters), then the brackets are removed, giving "SdSearches".
      if (pSequenceName.Contains(".[dbo]."))
        pSequenceName = pSequenceName.Substring(pSequenceName.IndexOf(".[dbo].") + 7);
      return pSequenceName.Replace("[", "").Replace("]", "");
    }

    /// <summary>
    /// Method that will get the correct SsSequences Table name
    /// </summary>
    private static string GetSequenceTableName(string pSequenceName)
    {
      string retval;
      retval = "SsSequences";
      //Is this either the Venue, ContactPerson, Member or UserDefinedField Sequence?
      if (SdlCache.ActiveVenue != null && SdlCache.ActiveVenue.ShareContactDatabase() && SdlCache.IsSharedTable(pSequenceName))
      {
        retval = "[" + SdlCache.ActiveVenue.ContactDatabaseName + "].[dbo].[SsSequences]";
      }

      //Add ID Prefix for SymmetricDS Slave
      if (SdlCache.ActiveVenue != null && SdlCache.ActiveVenue.IsSymDSSlave)
      {
        // With IDPrefix 3, "SsSequences" becomes "SsSequences3", also inside a shared name such as
        // "[X].[dbo].[SsSequences3]".
        retval = retval.Replace("SsSequences", "SsSequences" + SdlCache.ActiveVenue.IDPrefix.ToString());
      }

      return retval;
    }

    /// <summary>
    /// Reads NextValue and Increment straight from the sequence table; returns -1 and leaves
    /// increment unchanged when no row matches.
    /// </summary>
    private static int readNextValue(SqlConnection conn, string sequenceName, ref int increment)
    {
      int retVal = -1;
      SqlCommand cmd = new SqlCommand("SELECT NextValue, Increment FROM " + GetSequenceTableName(sequenceName) +" WHERE TableName = @TableName", conn);
      cmd.Parameters.Add("@TableName", System.Data.SqlDbType.NVarChar).Value = (object)sequenceName ?? DBNull.Value;
      SqlDataReader dr = cmd.ExecuteReader();

      if (dr.Read() == true)
      {
        retVal = dr.GetInt32(0);
        increment = dr.GetInt32(1);
      }
      dr.Close();
      return retVal;
    }

    public static int GetNextValue(string sequenceName)
    {
      SqlConnection conn = Utils.newConnection();
      return GetNextValue(sequenceName, conn);
    }

    public static int GetNextValue(string sequenceName, SqlConnection pConn)
    {
      int retVal = -1;
      bool connectionOpened = false;

      sequenceName = getSequenceFieldName(sequenceName);

      lock (lockMethod)
      {
        // Only a closed connection is opened here, and only that one is closed again, so a
        // connection the caller passes in already open stays open.
        if (pConn.State == System.Data.ConnectionState.Closed)
        {
          pConn.Open();
          connectionOpened = true;
        }
        SqlCommand cmd = new SqlCommand("GetNextvalue", pConn);
        cmd.Parameters.Add("@SequenceTableName", System.Data.SqlDbType.NVarChar).Value = GetSequenceTableName(sequenceName);
        cmd.Parameters.Add("@SequenceName", System.Data.SqlDbType.NVarChar).Value = sequenceName;
        cmd.CommandTimeout = 0;
        cmd.CommandType = System.Data.CommandType.StoredProcedure;

        SqlDataReader dr = cmd.ExecuteReader();
        if (dr.Read())
        {
          retVal = Utils.SQLGetId(dr, 0);
        }
        dr.Close();
        if (connectionOpened)
          pConn.Close();
      }
      // Thrown outside the lock when retVal is still -1, for example when the procedure returned
      // no row.
      if (retVal == -1)
      {
        throw new Exception("Unknown Sequence " + sequenceName);
      }

      return retVal;
    }
  }
}
