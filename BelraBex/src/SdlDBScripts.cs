/*
 * Runs pending database update scripts stored in the SsScripts table and records their outcome
 * there. ExecuteScripts calls LoadScripts to fill mScripts with every unexecuted row in ScriptID
 * order. It then drops constraints through the MetaDropConstraints procedure and runs each script
 * with its placeholders filled in. The same list then goes to updateExecutions, which writes
 * flags, dates and errors back. When asked, it starts DoMetaUpdate, which runs the
 * MetaUpdateSequences and MetaReindex procedures on a background thread, with progress text and
 * the final result sent through the two static events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using static BelraBex.Structs;
using SBase;

namespace BelraBex
{
  public class SdlDBScripts
  {
    /// <summary>
    /// Signature of the completion event; ex is null when the meta update ended without an
    /// exception.
    /// </summary>
    public delegate void finishExecFunc(bool retval, Exception ex);
    public delegate void showExecStringFunc(string str);

    /// <summary>
    /// Static, so one handler receives progress text from all instances; each raise checks for null
    /// first because there may be no subscriber.
    /// </summary>
    public static event showExecStringFunc mExecFunc = null;
    public static event finishExecFunc mDoneExecFunc = null;

    /// <summary>
    /// Set by DoMetaUpdate before the thread starts and cleared in finishedMetaUpdate, so a second
    /// DoMetaUpdate call during a run returns false without starting another.
    /// </summary>
    private bool mMetaUpdateRunning;
    /// <summary>
    /// Result of the last finished meta update; false until one has completed.
    /// </summary>
    private bool mMetaUpdateRetval;

    private System.Threading.Thread mMaintenanceThread;

    /// <summary>
    /// Filled by LoadScripts and changed in place by ExecuteScripts and updateExecutions, which
    /// both address entries by list index.
    /// </summary>
    private List<DBScriptInfo> mScripts;
    public List<DBScriptInfo> Scripts
    {
      get { return mScripts; }
      set { mScripts = value; }
    }

    /// <summary>
    /// Leaves mSharedDBName null, so newConnection uses the program's own database.
    /// </summary>
    public SdlDBScripts()
    {
    }

    /// <summary>Scripts of the shared database pSharedDBName; an empty name is the program's own database.</summary>
    public SdlDBScripts(string pSharedDBName)
    {
      mSharedDBName = pSharedDBName;
    }

    private string mSharedDBName;

    private SqlConnection newConnection()
    {
      // Picks the connection for every method here, so all reads and writes of one instance go to
      // the same database.
      return String.IsNullOrEmpty(mSharedDBName) ? Utils.newConnection() : Utils.newSharedContactsConnection(mSharedDBName);
    }

    public int LoadScripts()
    {
      SqlDataReader reader;
      SqlConnection SQLcon = newConnection();

      try
      {
        // A new list is made before the query, so after a failure mScripts holds only the rows
        // read before the error.
        mScripts = new List<DBScriptInfo>();
        SqlCommand cmd = new SqlCommand("SELECT ScriptID,Name,ReplicationOnly,Script FROM SsScripts "
                                      + " WHERE Executed=" + Utils.SQLBoolean(false)
                                      + " ORDER BY ScriptID", SQLcon);
        SQLcon.Open();
        reader = cmd.ExecuteReader();
        while (reader.Read())
        {
          DBScriptInfo oneInfo = new DBScriptInfo();
          oneInfo.mScriptID = reader.GetInt32(0);
          oneInfo.mName = reader.GetString(1);
          oneInfo.mReplicationOnly = reader.GetBoolean(2);
          oneInfo.mScript = reader.GetString(3);

          // Placeholder values; ExecuteScripts overwrites the date and the flags once the script
          // has been run or has failed.
          oneInfo.mDateExecuted = DateTime.Now;
          oneInfo.mExecuted = false;
          oneInfo.mErrorMessage = "";
          oneInfo.mWritten = false;

          mScripts.Add(oneInfo);
        }
        reader.Close();
        SQLcon.Close();    	
      }
      catch (Exception ex)
      {
    	  SQLcon.Close();
        throw new Exception("SdlDBScripts : Error in SsScripts table, could not read all DB Scripts...", ex);
      }

      // Returns the number of pending scripts; 0 means nothing is waiting.
      return mScripts.Count;
    }

    /// <summary>
    /// Writes the outcome of each script back to SsScripts. An entry is skipped if it was already
    /// written, or if it was neither executed nor given an error. A write failure is only reported
    /// through mExecFunc and leaves mWritten false, so a later call tries that entry again.
    /// </summary>
    private void updateExecutions(SqlConnection SQLcon)
    {
      DBScriptInfo oneInfo;

      for (int i = 0; i < mScripts.Count; i++)
      {
        oneInfo = mScripts[i];
        if (oneInfo.mWritten)
          continue;
        if (!oneInfo.mExecuted && oneInfo.mErrorMessage.Length <= 0)
          continue;
        try
        {
          if (SQLcon.State != System.Data.ConnectionState.Open)
            SQLcon.Open();

          // Replication-only scripts are recorded only on the master; elsewhere the entry is still
          // marked written but SsScripts is not touched.
          if (!oneInfo.mReplicationOnly || IsSymDSMaster())
          {
            if (mExecFunc != null)
              mExecFunc("\nUpdating Script " + oneInfo.mScriptID.ToString());
            // Keeps at most 245 characters of the error; a 300-character message is stored as its
            // first 245.
            if (oneInfo.mErrorMessage.Length > 245)
              oneInfo.mErrorMessage = oneInfo.mErrorMessage.Substring(0, 245);

            SqlCommand cmd = new SqlCommand("UPDATE SsScripts SET Executed=" + Utils.SQLBoolean(oneInfo.mExecuted)
                                          + ",ExecDate=@ExecDate,ErrorMessage=" + Utils.SQLString(oneInfo.mErrorMessage, true)
                                          + " WHERE ScriptID=" + oneInfo.mScriptID.ToString(), SQLcon);
            cmd.Parameters.Add("@ExecDate", System.Data.SqlDbType.DateTime).Value = oneInfo.mDateExecuted;
            cmd.ExecuteNonQuery();
          }
          oneInfo.mWritten = true;
        }
        catch (Exception ex)
        {
          if (mExecFunc != null)
            mExecFunc("\nError=" + ex.Message);
        }
        // Stores the changed entry back at index i so mWritten is kept for later calls.
        mScripts[i] = oneInfo;
      }
    }

    /// <summary>
    /// Starts the meta update on a background thread and returns at once. The returned value is
    /// mMetaUpdateRetval from the previous finished run, not from the one just started; the new
    /// result arrives through mDoneExecFunc.
    /// </summary>
    public bool DoMetaUpdate()
    {
      if (mMetaUpdateRunning)
        return false;

      if (mExecFunc != null)
        mExecFunc("\nUpdating MetaData,  please wait...");
      mMetaUpdateRunning = true;
      mMaintenanceThread = new System.Threading.Thread(runMetaUpdate);
      // A background thread does not keep the process alive if the application exits during the
      // update.
      mMaintenanceThread.IsBackground = true;
      mMaintenanceThread.Start();

      return mMetaUpdateRetval;
    }

    /// <summary>
    /// Runs on the maintenance thread, so mDoneExecFunc handlers are called on that thread, not on
    /// the thread that called DoMetaUpdate.
    /// </summary>
    private void finishedMetaUpdate(bool retval, Exception ex)
    {
      if (mExecFunc != null)
        mExecFunc("\nFinished MetaUpdate...\n");
      mMetaUpdateRetval = retval;
      // Cleared before the event is raised, so a handler may call DoMetaUpdate again.
      mMetaUpdateRunning = false;
      if (mDoneExecFunc != null)
        mDoneExecFunc(mMetaUpdateRetval, ex);
    }

    private void runMetaUpdate()
    {
      bool retval = true;
      SqlConnection SQLcon = newConnection();
      
      try
      {
        SQLcon.Open();
        SqlCommand cmd = new SqlCommand("MetaUpdateSequences", SQLcon);

        cmd.CommandType = System.Data.CommandType.StoredProcedure;
        // Passes the ID prefix from Utils as the procedure's sequence id.
        cmd.Parameters.Add("@SeqID", System.Data.SqlDbType.Int).Value = Utils.IDPrefix();
        // A timeout of 0 lets the procedure run without a time limit.
        cmd.CommandTimeout = 0;
        // Reindexing runs only when MetaUpdateSequences reports at least one affected row;
        // otherwise the result is false.
        if (cmd.ExecuteNonQuery() > 0)
          retval = true;
        else
          retval = false;
        if (retval)
        {
          if (mExecFunc != null)
            mExecFunc("\nReindexing,  please wait...");
          SqlCommand cmdIndex = new SqlCommand("MetaReindex", SQLcon);

          cmdIndex.CommandType = System.Data.CommandType.StoredProcedure;
          cmdIndex.CommandTimeout = 0;

          cmdIndex.ExecuteNonQuery();
        }
        SQLcon.Close();
        finishedMetaUpdate(retval, null);
      }
      catch (Exception ex)
      {
        SQLcon.Close();
        // Any failure, including failing to open the connection, still ends through
        // finishedMetaUpdate so the running flag is cleared.
        finishedMetaUpdate(false, ex);
      }
    }

    /// <summary>
    /// Runs pending scripts and then starts the meta update.
    /// </summary>
    public bool ExecuteScripts(int venueID)
    {
      return ExecuteScripts(venueID, true);
    }

    /// <summary>
    /// Reads IDPrefix from Lordalia.config in the application folder; a missing value counts as 1,
    /// and only prefixes up to 1 count as master.
    /// </summary>
    private bool IsSymDSMaster()
    {
      int iDPrefix = 1;

      Config configFile = new Config();
      // Reads the config file on each call, so it is read again for every replication-only script.
      configFile.ReadXml(System.AppDomain.CurrentDomain.BaseDirectory + "\\Lordalia.config");
      if (!configFile.AppSettings[0].IsIDPrefixNull())
        iDPrefix = Convert.ToInt32(configFile.AppSettings[0].IDPrefix);

      return iDPrefix <= 1;
    }

    /// <summary>
    /// Returns true without opening a connection when no script is pending. LoadScripts errors pass
    /// to the caller; errors of single scripts are logged and stored per entry, and the return
    /// value stays true.
    /// </summary>
    public bool ExecuteScripts(int venueID, bool pRunMetaUpdate)
    {
      bool retval = true;
      string sqlText;
      SqlCommand cmd;
      SqlConnection SQLcon = newConnection();

      LoadScripts();
      if (mScripts == null || mScripts.Count <= 0)
        return true;
      SQLcon.Open();
      DBScriptInfo oneInfo;

      try
      {
        sqlText = "exec MetaDropConstraints";
        cmd = new SqlCommand(sqlText, SQLcon);
        if(mExecFunc != null)
          mExecFunc("\nDropping constraints...");
        // A failure here is only reported, and the scripts still run.
        cmd.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        if (mExecFunc != null)
          mExecFunc("\nException " + ex.Message);
      }

      for (int i = 0; i < mScripts.Count; i++)
      {
        oneInfo = mScripts[i];
        try
        {
          if (SQLcon.State != System.Data.ConnectionState.Open)
            SQLcon.Open();

          if (!oneInfo.mReplicationOnly || IsSymDSMaster())
          {
            sqlText = oneInfo.mScript;
            // Placeholders are plain text replacements: with venueID 12, "#VENUEID#" becomes "12",
            // and "#DATABASE#" becomes the name of the connected database.
            sqlText = sqlText.Replace("#VENUEID#", venueID.ToString());
            sqlText = sqlText.Replace("#DATABASE#", SQLcon.Database);
            cmd = new SqlCommand(sqlText, SQLcon);
            cmd.CommandTimeout = 0;
            if (mExecFunc != null)
              mExecFunc("\nRunning Script " + oneInfo.mScriptID.ToString() + " - \"" + sqlText + "\"");
            cmd.ExecuteNonQuery();
          }
          oneInfo.mDateExecuted = DateTime.Now;
          // Replication-only scripts skipped on a non-master also reach this point and count as
          // executed.
          oneInfo.mExecuted = true;
        }
        catch (Exception ex)
        {
          Utils.WriteLog(ex, Utils.LogType.LOG_DBERROR);

          // A failed script is still marked executed, so updateExecutions writes Executed as true
          // with the error text and LoadScripts will not pick it up again.
          oneInfo.mExecuted = true;
          oneInfo.mErrorMessage = ex.Message;
        }
        mScripts[i] = oneInfo;
      }
      // Writes all outcomes once after the loop, on the same connection.
      updateExecutions(SQLcon);
      SQLcon.Close();
      if (pRunMetaUpdate)
        DoMetaUpdate();

      return retval;
    }
  }
}
