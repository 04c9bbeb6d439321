using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace LANREVO
{
    /// <summary>
    /// The central reservation database's link and helpers. Connections come from the program's
    /// settings (connection strings "LANREVO" for the reservation database and "SHD" for the
    /// clients database); the service accounts and rates below are appSettings "LANREVO.&lt;Name&gt;".
    /// The SQL literal rules are the server's own (SBase.Utils).
    /// </summary>
    public static class SdlDB
    {
        public enum LogType { System, API, Debug }

        /// <summary>Booking channel IDs (SdChannels.ChannelID); some channels go by two names.</summary>
        public enum ChannelID
        {
            In1 = 11,
            eRes = 12,
            BookingSuite = eRes,
            Staah = 42,
            UFS_In_House = Staah,
            SiteMinder = 52,
            Site_Minder = SiteMinder,
            BookingCom = 84,
            Booking_COM = BookingCom,
            NBridge = 156,
            Expedia = 157,
            Expedia_Collect = Expedia,
            Agoda = 293,
            MyAllocator = 492,
            Sabre = 493,
            TripAdvisor = 494,
            TripConnect = TripAdvisor,
            TravelClick = 496,
            HBooking = 497,
            HostelWorld = 512
        }

        /// <summary>How a rate is charged: per unit, per adult, or sliding by the number of guests.</summary>
        public enum RateTypeConsts { Unit = 0, Adultpp = 1, Sliding = 2 }

        /// <summary>The kinds of channel rate rule (RateRules.RuleType).</summary>
        public enum RateRuleType { Closed = 1, MinimumStay, MaximumStay, ClosedOnArrival, ClosedOnDeparture, MinAdvance, MaxAdvance }

        /// <summary>
        /// Reservation statuses that the central database's own code names: Cancelled as the
        /// property's (SBase.enumReservationStatus), Failed (an online booking whose payment
        /// failed) after the property's codes 0-11.
        /// </summary>
        public enum SdReservationStatus { Cancelled = SBase.enumReservationStatus.CancelledResCode, Failed = 12 }

        /// <summary>How an add-on is priced on a channel booking.</summary>
        public enum SdProductPriceMode { PerPersonPerDay = 3 }

        /// <summary>A venue's Booking.com property as the property system sends it.</summary>
        [Serializable]
        public struct PropertyInfoStruct
        {
            public ChannelProperty ChannelProperty;
            public List<SdlRoomType> Rooms;
            public List<SdlRoomType.PolicySetup> RoomRateSetups;
            public SdlRestaurant Restaurant;
            public List<SdlFeePolicies> FeePolicies;
        }

        /// <summary>What the property system sends to set a venue up on Booking.com.</summary>
        [Serializable]
        public struct BDCUploadStruct
        {
            public int VenueID;
            public string GeneralFirstname;
            public string GeneralLastname;
            public List<string> PaymentTypes;
            public ChannelProperty ChannelProperty;
            public bool UploadInfoToBookingCom;
            public List<SdlRoomType.PolicySetup> RoomTypeRateSetup;
        }

        #region Settings

        private static string Setting(string pName)
        {
            return ConfigurationManager.AppSettings["LANREVO." + pName] ?? string.Empty;
        }

        private static SqlConnection Connection(string pName)
        {
            ConnectionStringSettings lSettings = ConfigurationManager.ConnectionStrings[pName];
            if (lSettings == null || string.IsNullOrEmpty(lSettings.ConnectionString))
                throw new ApplicationException("No connection string \"" + pName + "\" in the program's settings");
            return new SqlConnection(lSettings.ConnectionString);
        }

        /// <summary>A new, closed connection to the central reservation database.</summary>
        public static SqlConnection newConnection() { return Connection("LANREVO"); }

        /// <summary>A new, closed connection to the clients database.</summary>
        public static SqlConnection SHDConnection { get { return Connection("SHD"); } }

        /// <summary>The LiteApplicationID of a client that pays through the live ePay application.</summary>
        public static string ePayLive { get { return Setting("ePayLive"); } }

        public static string VCSLordaliaTerminal { get { return Setting("VCSLordaliaTerminal"); } }
        public static string VCSLordaliaActivityTerminal { get { return Setting("VCSLordaliaActivityTerminal"); } }
        public static string VCSLordaliaQueryUserName { get { return Setting("VCSLordaliaQueryUserName"); } }
        public static string VCSLordaliaQueryPassword { get { return Setting("VCSLordaliaQueryPassword"); } }

        /// <summary>The bank's fee on deposits taken through the terminal, in percent.</summary>
        public static float VCSLordaliaPercentage
        {
            get { float lValue; return float.TryParse(Setting("VCSLordaliaPercentage"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lValue) ? lValue : 0f; }
        }

        /// <summary>South African VAT in percent.</summary>
        public const float SAVATPercentage = 15f;

        public static string APIEmail { get { return Setting("APIEmail"); } }
        public static string APIHost { get { return Setting("APIHost"); } }
        public static string APIUser { get { return Setting("APIUser"); } }
        public static string APIPass { get { return Setting("APIPass"); } }
        public static string SMSUserName { get { return Setting("SMSUserName"); } }
        public static string SMSPassword { get { return Setting("SMSPassword"); } }

        /// <summary>Folder of the trace files, ending with a separator.</summary>
        public static string TraceFileDirectory
        {
            get
            {
                string lDir = Setting("TraceFileDirectory");
                if (lDir.Length == 0) lDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Trace");
                return lDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? lDir : lDir + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>True on the machine that the settings name as the test machine: it uses the services' test accounts.</summary>
        public static bool IsLordaliaPC()
        {
            return string.Equals(Setting("TestMachineName"), Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region SQL helpers

        public static string SQLBoolean(bool pValue) { return SBase.Utils.SQLBoolean(pValue); }
        public static string SQLSetIdStr(int pID) { return SBase.Utils.SQLSetIdStr(pID); }
        public static object SQLSetIdParm(int pID) { return SBase.Utils.SQLSetIdParm(pID); }
        public static int SQLGetId(IDataRecord pReader, int pIndex) { return SBase.Utils.SQLGetId(pReader, pIndex); }
        public static string SQLGetString(IDataRecord pReader, int pIndex) { return SBase.Utils.SQLGetString(pReader, pIndex); }
        public static decimal SQLGetDecimal(IDataRecord pReader, int pIndex) { return SBase.Utils.SQLGetDecimal(pReader, pIndex); }
        public static bool SQLGetBoolean(IDataRecord pReader, int pIndex) { return SBase.Utils.SQLGetBoolean(pReader, pIndex); }
        public static DateTime SQLGetDateTime(object pValue) { return SBase.Utils.SQLObjectGetDateTime(pValue); }
        public static string DataSetGetString(object pValue) { return SBase.Utils.SQLObjectGetString(pValue); }

        /// <summary>A quoted literal of a text, quotes doubled; NULL for an empty one.</summary>
        public static string setString(string pValue) { return SBase.Utils.SQLString(pValue, true); }

        /// <summary>A parameter value of a text: DBNull for an empty one when pMayNull is set.</summary>
        public static object setStringPar(string pValue, bool pMayNull) { return SBase.Utils.SQLStringPar(pValue, pMayNull); }

        public static int countRows(string pTableName, string pWhere, SqlConnection pConn)
        {
            return SBase.Utils.CountRows(pTableName, pWhere, pConn);
        }

        /// <summary>
        /// The next value of a per-venue number (MAX + 1 of the column over the venue's rows),
        /// read through the given connection; a closed connection is opened and closed again.
        /// </summary>
        public static int getNextValue(SqlConnection pConn, string pFieldName, string pTableName, int pVenueID)
        {
            bool lOpened = false;
            if (pConn.State == ConnectionState.Closed) { pConn.Open(); lOpened = true; }
            try
            {
                SqlCommand lCmd = new SqlCommand("SELECT ISNULL(MAX(" + pFieldName + "),0) + 1 FROM " + pTableName + " WHERE VenueID=@VenueID", pConn);
                lCmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = pVenueID;
                return Convert.ToInt32(lCmd.ExecuteScalar());
            }
            finally
            {
                if (lOpened) pConn.Close();
            }
        }

        public static bool ListIsNullOrEmpty<T>(List<T> pList) { return pList == null || pList.Count == 0; }

        public static bool IsZero(decimal pValue) { return pValue == 0m; }

        /// <summary>A channel that the central database links to an online booking service.</summary>
        public static bool IsOnlineChannel(int pChannelID) { return Enum.IsDefined(typeof(ChannelID), pChannelID); }

        #endregion

        #region Log

        public static void WriteLog(Exception pEx) { WriteLog(pEx, -1, LogType.System); }
        public static void WriteLog(string pMessage) { WriteLog(pMessage, -1, LogType.System, false); }
        public static void WriteLog(Exception pEx, int pVenueID) { WriteLog(pEx, pVenueID, LogType.System); }
        public static void WriteLog(string pMessage, int pVenueID) { WriteLog(pMessage, pVenueID, LogType.System, false); }

        /// <summary>Logs an exception, a text, or any other object as its text, for a venue (-1: none).</summary>
        public static void WriteLog(object pValue, int pVenueID, LogType pLogType)
        {
            Exception lEx = pValue as Exception;
            SBase.Utils.WriteLog("Venue " + pVenueID + ": " + (lEx != null ? lEx.Message : Convert.ToString(pValue)), lEx, "LANREVO-" + pLogType);
        }

        public static void WriteLog(string pMessage, int pVenueID, LogType pLogType, bool pIsError)
        {
            WriteLog((object)((pIsError ? "ERROR: " : string.Empty) + pMessage), pVenueID, pLogType);
        }

        /// <summary>Logs an error of the channel interfaces (the API log).</summary>
        public static void APIWriteLog(int pVenueID, Exception pEx, LogType pLogType = LogType.API)
        {
            WriteLog(pEx, pVenueID, pLogType);
        }

        #endregion
    }
}
