/*
 * Reads and writes the rows of the [Pre-Defined Tables] table. PredefinedTables.LoadAll returns
 * every row as a PredefinedTable, and PredefinedTable.Save inserts or updates one row and then
 * reloads the full list into SdlCache.PredefinedTables. Errors are thrown wrapped in a new
 * Exception rather than logged.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;
using static BelraBex.Structs;

namespace BelraBex
{
    public class PredefinedTables
    {
        public static List<PredefinedTable> LoadAll()
        {
            SqlDataReader ldr;
            SqlConnection lConn = Utils.newConnection();
            List<PredefinedTable> Tables = new List<PredefinedTable>();
            try
            {
                SqlCommand lCMD = new SqlCommand("SELECT TableID,Name,IsActive FROM [Pre-Defined Tables]", lConn);
                lConn.Open();
                ldr = lCMD.ExecuteReader();
                while (ldr.Read())
                {
                    PredefinedTable lTable = new PredefinedTable();
                    lTable.TableID = Utils.SQLGetId(ldr,0);
                    lTable.Name = Utils.SQLGetString(ldr,1);
                    // Convert.ToBoolean throws for a NULL column, and the catch below turns that
                    // into the load exception, so one bad row fails the whole load.
                    lTable.IsActive = Convert.ToBoolean(ldr[2]);
                    Tables.Add(lTable);
                }                
                // Closed here and again in the catch because neither object is in a using block.
                ldr.Close();
                lConn.Close();
            }
            catch (Exception lEx)
            {
                lConn.Close();
                throw new Exception("Could not load the Tables!", lEx);
            }
            return Tables;
        }
    }
    public class PredefinedTable
    {
        private int mTableID = -1;
        public int TableID
        {
            get { return mTableID; }
            set { mTableID = value; }
        }

        private String mName = "";
        public String Name
        {
            get { return mName; }
            set { mName = value; }
        }

        private bool mIsActive = true;
        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        public PredefinedTable()
        {
            mName = "";
            mTableID = -1;
            mIsActive = true;
        }

        /// <summary>
        /// An ID of 0 or less inserts a row with an ID from SdlSequence; any other ID updates the
        /// row with that ID. Returns whether a row was affected.
        /// </summary>
        public bool Save()
        {
            bool lResult = false;
            string lSQL;
            SqlConnection lConn = Utils.newConnection();
            if (mTableID <= 0)
            {
                // The ID is assigned before the INSERT runs, so if the insert throws, the object
                // keeps the new ID and a later Save takes the UPDATE path.
                mTableID = SdlSequence.GetNextValue("[Pre-Defined Tables]");
                // Only Name is passed as a parameter; the ID and the active flag are formatted
                // into the SQL text by Utils helpers.
                lSQL = "INSERT INTO [Pre-Defined Tables] ( TableID,Name,IsActive)"
                    + " VALUES ("
                    + Utils.SQLSetIdStr(mTableID) + ","
                    + "@Name,"
                    + Utils.SQLBoolean(mIsActive)
                    + ")";
            }
            else
            {
                // Also sets TableID to its own value, which leaves the key unchanged.
                lSQL = "UPDATE [Pre-Defined Tables] SET"
                    + " TableID=" + Utils.SQLSetIdStr(mTableID) + ","
                    + " Name=@Name,"
                    + " IsActive=" + Utils.SQLBoolean(mIsActive)
                    + " WHERE TableID=" + mTableID.ToString();
            }
            try
            {
                lConn.Open();
                SqlCommand Cmd = new SqlCommand(lSQL, lConn);
                Cmd.Parameters.Add("@Name", System.Data.SqlDbType.VarChar).Value = Utils.SQLStringPar(mName, false);
                lResult = Cmd.ExecuteNonQuery() > 0;
                lConn.Close();
            }
            catch (Exception ex)
            {
                lConn.Close();
                throw new Exception("Error saving Table" + ex);
            }
            // Reached only when the write did not throw, including when no row was affected.
            SdlCache.PredefinedTables = PredefinedTables.LoadAll();
            return lResult;
        }          
    }

}
