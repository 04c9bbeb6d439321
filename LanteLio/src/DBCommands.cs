/*
 * Opens OLE DB connections to the support database and wraps SBase.Utils helpers for SQL literals,
 * parameters, reader values and logging. countRows builds a COUNT(*) query from caller text and
 * binds a date only through its private overload. Sequence.getNextValue hands out row numbers from
 * a counter table. countRows and getNextValue each open and dispose their own connection, so no
 * connection is shared between calls.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using SBase;

namespace LanteLio
{
    /// <summary>
    /// The support database's link (OLE DB, connection string "LanteLio" in the program's
    /// settings) and its SQL helpers; the literal rules are the server's own (SBase.Utils).
    /// </summary>
    public static class DBCommands
    {
        public const string ConnectionStringName = "LanteLio";

        public static OleDbConnection newConnection()
        {
            ConnectionStringSettings lSettings = ConfigurationManager.ConnectionStrings[ConnectionStringName];
            // A missing or empty connection string fails here, before any connection is made, and
            // the error names the setting.
            if (lSettings == null || string.IsNullOrEmpty(lSettings.ConnectionString))
                throw new ApplicationException("No connection string \"" + ConnectionStringName + "\" in the program's settings");
            return new OleDbConnection(lSettings.ConnectionString);
        }

        public static string SQLSetId(int pID) { return Utils.SQLSetIdStr(pID); }

        public static object SQLSetIdParm(int pID) { return Utils.SQLSetIdParm(pID); }

        public static string SQLSetBoolean(bool pValue) { return Utils.SQLBoolean(pValue); }

        public static string SQLSetString(string pValue, bool pMayNull) { return Utils.SQLString(pValue, pMayNull); }

        public static object SQLSetStringParm(string pValue, bool pMayNull) { return Utils.SQLStringPar(pValue, pMayNull); }

        public static int SQLGetId(IDataRecord pReader, int pIndex) { return Utils.SQLGetId(pReader, pIndex); }

        public static string SQLGetString(IDataRecord pReader, int pIndex) { return Utils.SQLGetString(pReader, pIndex); }

        public static DateTime SQLGetDateTime(IDataRecord pReader, int pIndex) { return Utils.SQLGetDateTime(pReader, pIndex); }

        public static int countRows(string pTableName, string pFilter)
        {
            // A null date selects the private DateTime? overload, which then adds no parameter, so
            // pFilter must contain no "?".
            return countRows(pTableName, null, pFilter);
        }

        /// <summary>Rows of a table matching the filter, whose one "?" takes pDate.</summary>
        public static int countRows(string pTableName, DateTime pDate, string pFilter)
        {
            // The cast is what picks the private overload; without it, this call would resolve to
            // itself and recurse.
            return countRows(pTableName, (DateTime?)pDate, pFilter);
        }

        private static int countRows(string pTableName, DateTime? pDate, string pFilter)
        {
            using (OleDbConnection lConn = newConnection())
            {
                lConn.Open();
                // pFilter follows the table name as it is, so it must be empty or begin with
                // WHERE. OLE DB binds "?" by position, so the parameter's name plays no part in
                // matching.
                OleDbCommand lCmd = new OleDbCommand("SELECT COUNT(*) FROM " + pTableName + " " + pFilter, lConn);
                if (pDate.HasValue)
                    lCmd.Parameters.Add("Date", OleDbType.Date).Value = pDate.Value;
                return Convert.ToInt32(lCmd.ExecuteScalar());
            }
        }

        public static void WriteLog(Exception pEx)
        {
            Utils.WriteLog(pEx.Message, pEx, "LanteLio");
        }

        /// <summary>Logs into the venue's own log.</summary>
        public static void WriteLog(Exception pEx, int pVenueID)
        {
            // For example, venue 42 writes to the log named LanteLio-Venue42.
            Utils.WriteLog(pEx.Message, pEx, "LanteLio-Venue" + pVenueID);
        }

        public static void WriteLog(string pMessage, int pVenueID, bool pIsError)
        {
            Utils.WriteLog((pIsError ? "ERROR: " : string.Empty) + pMessage, null, "LanteLio-Venue" + pVenueID);
        }
    }

    /// <summary>Numbers new rows of the support database from its Sequences table.</summary>
    public static class Sequence
    {
        public static int getNextValue(string pTableName)
        {
            using (OleDbConnection lConn = DBCommands.newConnection())
            {
                lConn.Open();
                // OUTPUT deleted.NextValue returns the value before the increment: a row holding
                // 100 becomes 101 and the call returns 100. Reading and incrementing in one UPDATE
                // keeps two callers from getting the same number.
                OleDbCommand lCmd = new OleDbCommand("UPDATE Sequences SET NextValue = NextValue + 1 OUTPUT deleted.NextValue WHERE TableName = ?", lConn);
                lCmd.Parameters.Add("TableName", OleDbType.VarChar).Value = pTableName;
                object lValue = lCmd.ExecuteScalar();
                // A table name with no row gives a null scalar, which throws instead of returning
                // a number.
                if (lValue == null || lValue is DBNull)
                    throw new Exception("Unknown Sequence " + pTableName);
                return Convert.ToInt32(lValue);
            }
        }
    }
}
