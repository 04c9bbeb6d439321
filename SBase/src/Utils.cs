using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net.NetworkInformation;

namespace SBase
{
    /// <summary>
    /// The server's base helpers: the SQL Server connection read from the program's settings,
    /// the SQL literal builders and parameter values, the reader helpers and the log.
    /// A negative ID (-1) means "not set": it is written as NULL, and a NULL ID is read back as
    /// -1 (SQLGetZeroId reads it as 0).
    /// </summary>
    public static partial class Utils
    {
        /// <summary>Name of the connection string in the program's App.config.</summary>
        public const string ConnectionStringName = "SBase";

        public enum LogType
        {
            All, Error, ERROR, Exception, EXCEPTION, Debug, Info, Warning, Status, Other,
            Production, Serious, Fatal, Unexpected, CatchException, UserError, EndUser, DebugCrash,
            ApplicationError, SQL, SqlError, Database, DataBase, LOG_DBERROR, File, FILE, ConsoleLog,
            Audit, Accounting, ACCOUNTING_INTERFACE, AddActivity, Authorize, BackupLog, CONTACT, CRS2PMS,
            CheckIn, DevicePost, DiaSys, EGuest, GOA, Investigate, Library, ManagementAlertsLog,
            PDFMaker, PMS2WEB, PayBayLog, PayRemotely, Payment, ProtX, Report, UserInterFace, Webservice,
            Zapper, ZapperException
        }

        /// <summary>Folder of the standard report layouts, beside the program.</summary>
        public static string DefaultReportsPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports") + Path.DirectorySeparatorChar; }
        }

        #region Connections

        private static string ConnectionString
        {
            get
            {
                ConnectionStringSettings lSettings = ConfigurationManager.ConnectionStrings[ConnectionStringName];
                if (lSettings == null || string.IsNullOrEmpty(lSettings.ConnectionString))
                    throw new ApplicationException("No connection string \"" + ConnectionStringName + "\" in the program's settings");
                return lSettings.ConnectionString;
            }
        }

        /// <summary>A new, closed connection to the program's database.</summary>
        public static SqlConnection newConnection()
        {
            return new SqlConnection(ConnectionString);
        }

        /// <summary>A new, closed connection to another database (the shared contacts database) on the same server.</summary>
        public static SqlConnection newSharedContactsConnection(string pDatabaseName)
        {
            SqlConnectionStringBuilder lBuilder = new SqlConnectionStringBuilder(ConnectionString);
            lBuilder.InitialCatalog = pDatabaseName;
            return new SqlConnection(lBuilder.ConnectionString);
        }

        /// <summary>The name of the program's database, as the connection string names it.</summary>
        public static string DatabaseName()
        {
            return new SqlConnectionStringBuilder(ConnectionString).InitialCatalog;
        }

        /// <summary>True when a connection to the given database (the program's own when empty) opens.</summary>
        public static bool CheckSQLConnection(string pDatabaseName)
        {
            try
            {
                using (SqlConnection lConn = string.IsNullOrEmpty(pDatabaseName) ? newConnection() : newSharedContactsConnection(pDatabaseName))
                {
                    lConn.Open();
                    return true;
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.Database);
                return false;
            }
        }

        /// <summary>Rows of a table that match the WHERE clause (or any other suffix) given.</summary>
        public static int CountRows(string pTableName, string pWhere)
        {
            using (SqlConnection lConn = newConnection())
                return CountRows(pTableName, pWhere, lConn);
        }

        /// <summary>As CountRows; a closed connection is opened for the count and closed again.</summary>
        public static int CountRows(string pTableName, string pWhere, SqlConnection pConn)
        {
            bool lOpened = false;
            if (pConn.State == ConnectionState.Closed)
            {
                pConn.Open();
                lOpened = true;
            }
            try
            {
                SqlCommand lCmd = new SqlCommand("SELECT COUNT(*) FROM " + pTableName + " " + pWhere, pConn);
                return Convert.ToInt32(lCmd.ExecuteScalar());
            }
            finally
            {
                if (lOpened) pConn.Close();
            }
        }

        /// <summary>As CountRows, with one date parameter (named pParamName) that the WHERE clause uses.</summary>
        public static int CountRows(string pTableName, DateTime pDate, string pWhere, string pParamName)
        {
            using (SqlConnection lConn = newConnection())
            {
                lConn.Open();
                SqlCommand lCmd = new SqlCommand("SELECT COUNT(*) FROM " + pTableName + " " + pWhere, lConn);
                lCmd.Parameters.Add(pParamName, SqlDbType.DateTime).Value = pDate;
                return Convert.ToInt32(lCmd.ExecuteScalar());
            }
        }

        /// <summary>True when at least one row of the table matches the WHERE clause.</summary>
        public static bool RowsExist(string pTableName, string pFieldName, string pWhere)
        {
            using (SqlConnection lConn = newConnection())
            {
                lConn.Open();
                SqlCommand lCmd = new SqlCommand("SELECT TOP 1 " + pFieldName + " FROM " + pTableName + " " + pWhere, lConn);
                using (SqlDataReader lReader = lCmd.ExecuteReader())
                    return lReader.Read();
            }
        }

        /// <summary>
        /// Backs the program's database up to pBackPath\pBackFile on the SQL Server machine. An
        /// empty file name becomes DatabaseName_yyyyMMdd_HHmm.bak, an empty path the server's
        /// default backup folder. A replication slave makes no backup.
        /// </summary>
        public static bool DataBaseBackup(int pVenueID, bool pIsSymDSSlave, ref string pBackPath, ref string pBackFile)
        {
            if (pIsSymDSSlave) return false;
            string lDatabase = DatabaseName();
            if (string.IsNullOrEmpty(pBackFile))
                pBackFile = lDatabase + "_" + DateTime.Now.ToString("yyyyMMdd_HHmm") + ".bak";
            if (pBackPath == null) pBackPath = string.Empty;
            if (pBackPath.Length > 0 && !pBackPath.EndsWith("\\") && !pBackPath.EndsWith("/"))
                pBackPath += "\\";
            using (SqlConnection lConn = newConnection())
            {
                lConn.Open();
                SqlCommand lCmd = new SqlCommand("BACKUP DATABASE [" + lDatabase.Replace("]", "]]") + "] TO DISK = @File WITH INIT", lConn);
                lCmd.Parameters.Add("@File", SqlDbType.NVarChar).Value = pBackPath + pBackFile;
                lCmd.CommandTimeout = 0;
                lCmd.ExecuteNonQuery();
            }
            return true;
        }

        #endregion

        #region SQL literals and parameter values

        public static string SQLBoolean(bool pValue)
        {
            return pValue ? "1" : "0";
        }

        public static string SQLNull()
        {
            return "NULL";
        }

        /// <summary>
        /// A quoted SQL string literal, quotes doubled. An empty or null text gives NULL when
        /// pMayNull is set, else an empty literal.
        /// </summary>
        public static string SQLString(string pValue, bool pMayNull = false)
        {
            if (string.IsNullOrEmpty(pValue))
                return pMayNull ? "NULL" : "''";
            return "'" + pValue.Replace("'", "''") + "'";
        }

        /// <summary>A parameter value: DBNull for an empty text when pMayNull is set, else the text.</summary>
        public static object SQLStringPar(string pValue, bool pMayNull)
        {
            if (string.IsNullOrEmpty(pValue))
                return pMayNull ? (object)DBNull.Value : string.Empty;
            return pValue;
        }

        /// <summary>An ID as SQL text: NULL when it is not set (negative).</summary>
        public static string SQLSetIdStr(int pID)
        {
            return pID < 0 ? "NULL" : pID.ToString();
        }

        public static string SQLSetIDLongStr(long pID)
        {
            return pID < 0 ? "NULL" : pID.ToString();
        }

        /// <summary>An ID as a parameter value: DBNull when it is not set (negative).</summary>
        public static object SQLSetIdParm(int pID)
        {
            return pID < 0 ? (object)DBNull.Value : pID;
        }

        /// <summary>A date as a parameter value: DBNull when it is below SQL Server's smallest date.</summary>
        public static object SQLSetDateTimeParm(DateTime pDate)
        {
            return pDate < System.Data.SqlTypes.SqlDateTime.MinValue.Value ? (object)DBNull.Value : pDate;
        }

        public static object SQLSetBoolParm(bool pValue)
        {
            return pValue;
        }

        /// <summary>The SQL expression of the date part, without the time, of a date expression.</summary>
        public static string SQLSetDateNoTimeStr(string pExpression)
        {
            return "CONVERT(DATE, " + pExpression + ")";
        }

        #endregion

        #region Reader helpers

        public static int SQLGetId(IDataRecord pReader, int pIndex)
        {
            return pReader.IsDBNull(pIndex) ? -1 : Convert.ToInt32(pReader.GetValue(pIndex));
        }

        public static int SQLGetZeroId(IDataRecord pReader, int pIndex)
        {
            return pReader.IsDBNull(pIndex) ? 0 : Convert.ToInt32(pReader.GetValue(pIndex));
        }

        public static long SQLGetLongId(IDataRecord pReader, int pIndex)
        {
            return pReader.IsDBNull(pIndex) ? -1 : Convert.ToInt64(pReader.GetValue(pIndex));
        }

        public static string SQLGetString(IDataRecord pReader, int pIndex)
        {
            return SQLGetString(pReader, pIndex, string.Empty);
        }

        /// <summary>The text of a column, or pDefault when it is NULL.</summary>
        public static string SQLGetString(IDataRecord pReader, int pIndex, string pDefault)
        {
            return pReader.IsDBNull(pIndex) ? pDefault : Convert.ToString(pReader.GetValue(pIndex));
        }

        /// <summary>The text of a column cut to at most pMaxLength characters.</summary>
        public static string SQLGetStringMax(IDataRecord pReader, int pIndex, int pMaxLength)
        {
            string lValue = SQLGetString(pReader, pIndex);
            return lValue.Length > pMaxLength ? lValue.Substring(0, pMaxLength) : lValue;
        }

        public static decimal SQLGetDecimal(IDataRecord pReader, int pIndex)
        {
            return pReader.IsDBNull(pIndex) ? 0m : Convert.ToDecimal(pReader.GetValue(pIndex));
        }

        public static DateTime SQLGetDateTime(IDataRecord pReader, int pIndex)
        {
            return pReader.IsDBNull(pIndex) ? DateTime.MinValue : Convert.ToDateTime(pReader.GetValue(pIndex));
        }

        public static bool SQLGetBoolean(IDataRecord pReader, int pIndex)
        {
            return !pReader.IsDBNull(pIndex) && Convert.ToBoolean(pReader.GetValue(pIndex));
        }

        public static Guid SQLGetGuid(IDataRecord pReader, int pIndex)
        {
            if (pReader.IsDBNull(pIndex)) return Guid.Empty;
            object lValue = pReader.GetValue(pIndex);
            return lValue is Guid ? (Guid)lValue : new Guid(Convert.ToString(lValue));
        }

        public static double SQLGetDouble(object pValue)
        {
            return (pValue == null || pValue is DBNull) ? 0d : Convert.ToDouble(pValue);
        }

        public static int SQLObjectGetId(object pValue)
        {
            return (pValue == null || pValue is DBNull) ? -1 : Convert.ToInt32(pValue);
        }

        public static string SQLObjectGetString(object pValue)
        {
            return (pValue == null || pValue is DBNull) ? string.Empty : Convert.ToString(pValue);
        }

        public static decimal SQLObjectGetDecimal(object pValue)
        {
            return (pValue == null || pValue is DBNull) ? 0m : Convert.ToDecimal(pValue);
        }

        public static DateTime SQLObjectGetDateTime(object pValue)
        {
            return (pValue == null || pValue is DBNull) ? DateTime.MinValue : Convert.ToDateTime(pValue);
        }

        #endregion

        #region Log

        private static readonly object mLogLock = new object();

        /// <summary>Folder of the log files, beside the program.</summary>
        public static string LogPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs"); }
        }

        public static void WriteLog(string pMessage)
        {
            WriteLog(pMessage, LogType.Other);
        }

        public static void WriteLog(Exception pEx)
        {
            WriteLog(pEx, LogType.Error);
        }

        public static void WriteLog(Exception pEx, LogType pLogType)
        {
            WriteLog(pEx == null ? string.Empty : pEx.ToString(), pLogType);
        }

        public static void WriteLog(string pMessage, LogType pLogType)
        {
            WriteLog(pMessage, null, pLogType.ToString());
        }

        /// <summary>
        /// Appends a dated line (and the exception, if any) to Logs/&lt;pLogName&gt;_yyyyMMdd.log.
        /// </summary>
        public static void WriteLog(string pMessage, Exception pEx, string pLogName)
        {
            lock (mLogLock)
            {
                Directory.CreateDirectory(LogPath);
                string lFile = Path.Combine(LogPath, pLogName + "_" + DateTime.Today.ToString("yyyyMMdd") + ".log");
                string lText = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + pMessage
                    + (pEx == null ? string.Empty : Environment.NewLine + pEx) + Environment.NewLine;
                File.AppendAllText(lFile, lText);
            }
        }

        #endregion

        #region Installation

        /// <summary>The replication prefix from Lordalia.config beside the program; 0 when none is stored.</summary>
        public static int IDPrefix()
        {
            Config lConfig = new Config();
            lConfig.ReadXml(AppDomain.CurrentDomain.BaseDirectory + "\\Lordalia.config");
            if (lConfig.AppSettings.Count <= 0 || lConfig.AppSettings[0].IsIDPrefixNull())
                return 0;
            return Convert.ToInt32(lConfig.AppSettings[0].IDPrefix);
        }

        public static bool IsConnectedToInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// The vendor's super password. It is not part of this build: there is none, so no
        /// password matches it.
        /// </summary>
        public static string getSuperPassword()
        {
            return null;
        }

        /// <summary>The vendor's support password. It is not part of this build: there is none.</summary>
        public static string GetLordaliaPassword()
        {
            return null;
        }

        /// <summary>Raised when a venue's products or bookings change, for the apps that show them.</summary>
        public static event Action<int, string> AppsDataChanged;

        public static void AppsProductsChanged(int pVenueID)
        {
            Action<int, string> lHandler = AppsDataChanged;
            if (lHandler != null) lHandler(pVenueID, "Products");
        }

        public static void AppsBookingsChanged(int pVenueID)
        {
            Action<int, string> lHandler = AppsDataChanged;
            if (lHandler != null) lHandler(pVenueID, "Bookings");
        }

        #endregion
    }
}
