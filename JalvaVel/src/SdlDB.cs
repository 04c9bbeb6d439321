using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;

namespace JalvaVel
{
    /// <summary>
    /// The client's link to the server: the SelreDor WCF client (its endpoint comes from the
    /// program's App.config), the running application, the log, the helpers that turn DataRow
    /// values and SQL literals, and the open windows.
    /// A negative ID (-1) means "not set": it is written as NULL and a NULL ID reads back as -1.
    /// </summary>
    public partial class SdlDB
    {
        public enum LogType
        {
            System, Inteface, Error, ERROR, ErrorLog, Exception, exclaim, Database, Debug, ENTERPRISE_APP, PayNow, Pos, ConsoleLog
        }

        private static readonly object mLogLock = new object();
        private static readonly Dictionary<int, Form> mResForms = new Dictionary<int, Form>();
        private static JalvaVel.PMS2WEB.PMS2WEB mPMS2WEB;

        /// <summary>The SelreDor service; the endpoint is the program's App.config entry for LordaliaWCF.ISelreDor.</summary>
        public static SelreDorClient DBServer { get; set; }

        /// <summary>False until the program has connected; forms check it before loading data.</summary>
        public static bool Active { get; set; }

        public static ShAppTypes CurrentApp { get; set; }

        /// <summary>
        /// Programs that CurrentApp tells apart beside ShAppTypes. The purchasing program's
        /// number follows the client-only editions (DES, CleanService).
        /// </summary>
        public static class AppValue
        {
            public const ShAppTypes Purchasing = (ShAppTypes)0x40000;
        }

        /// <summary>The central reservation web service; SdlCache points its Url at the venue's CRSAddress.</summary>
        public static JalvaVel.PMS2WEB.PMS2WEB PMS2WEB
        {
            get
            {
                if (mPMS2WEB == null)
                    mPMS2WEB = new JalvaVel.PMS2WEB.PMS2WEB();
                return mPMS2WEB;
            }
        }

        /// <summary>When set, a lost connection to the server is not reported to the user.</summary>
        public static bool IgnoreException { get; set; }

        public SdlDB(ShAppTypes pApp)
        {
            CurrentApp = pApp;
            DBServer = new SelreDorClient();
        }

        /// <summary>Folder of the report layouts, beside the program.</summary>
        public static string DefaultReportsPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports") + Path.DirectorySeparatorChar; }
        }

        #region Log

        public static void WriteLog(Exception pEx, LogType pLogType)
        {
            WriteLog(string.Empty, pEx, pLogType);
        }

        public static void WriteLog(string pMessage, LogType pLogType)
        {
            WriteLog(pMessage, null, pLogType);
        }

        /// <summary>Appends a dated line (and the exception, if any) to Logs/&lt;LogType&gt;_yyyyMMdd.log beside the program.</summary>
        public static void WriteLog(string pMessage, Exception pEx, LogType pLogType)
        {
            try
            {
                lock (mLogLock)
                {
                    string lPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                    Directory.CreateDirectory(lPath);
                    string lText = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + pMessage;
                    if (pEx != null)
                        lText += (string.IsNullOrEmpty(pMessage) ? "" : System.Environment.NewLine) + pEx;
                    File.AppendAllText(Path.Combine(lPath, pLogType + "_" + DateTime.Today.ToString("yyyyMMdd") + ".log"), lText + System.Environment.NewLine);
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        #endregion

        #region DataRow values and SQL literals

        private static bool IsNull(object pValue)
        {
            return pValue == null || pValue is DBNull;
        }

        public static string SQLGetString(object pValue)
        {
            return IsNull(pValue) ? string.Empty : Convert.ToString(pValue);
        }

        public static decimal SQLGetDecimal(object pValue)
        {
            return IsNull(pValue) ? 0m : Convert.ToDecimal(pValue);
        }

        public static double SQLGetDouble(object pValue)
        {
            return IsNull(pValue) ? 0d : Convert.ToDouble(pValue);
        }

        public static int SQLGetId(object pValue)
        {
            return IsNull(pValue) ? -1 : Convert.ToInt32(pValue);
        }

        public static DateTime SQLGetDateTime(object pValue)
        {
            return IsNull(pValue) ? DateTime.MinValue : Convert.ToDateTime(pValue);
        }

        public static bool SQLGetBoolean(object pValue)
        {
            return !IsNull(pValue) && Convert.ToBoolean(pValue);
        }

        public static string SQLBoolean(bool pValue)
        {
            return pValue ? "1" : "0";
        }

        /// <summary>A quoted SQL text literal, its quotes doubled.</summary>
        public static string SQLString(string pValue)
        {
            return "'" + (pValue ?? string.Empty).Replace("'", "''") + "'";
        }

        public static string SQLSetIdStr(int pID)
        {
            return pID < 0 ? "NULL" : pID.ToString();
        }

        public static object SQLSetIdParm(int pID)
        {
            return pID < 0 ? (object)DBNull.Value : pID;
        }

        /// <summary>The SQL expression of the date part, without the time, of a date expression.</summary>
        public static string SQLSetDateNoTimeStr(string pExpression)
        {
            return "CONVERT(DATE, " + pExpression + ")";
        }

        /// <summary>The first table of a data set the server returned, or null when there is none.</summary>
        public static DataTable GetDataSetTable(DataSet pDataSet)
        {
            return (pDataSet == null || pDataSet.Tables.Count == 0) ? null : pDataSet.Tables[0];
        }

        #endregion

        #region Machine

        public static bool IsConnectedToInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public static string GetCurrentIP()
        {
            IPAddress lAddress = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return lAddress == null ? IPAddress.Loopback.ToString() : lAddress.ToString();
        }

        private static string GetMacAddress()
        {
            NetworkInterface lNic = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length > 0)
                .OrderByDescending(n => n.OperationalStatus == OperationalStatus.Up).FirstOrDefault();
            return lNic == null ? string.Empty : lNic.GetPhysicalAddress().ToString();
        }

        /// <summary>Registers this machine for the application with the server, which says whether it may run.</summary>
        public static DevicesDeviceExecuteInfo InsertNewDevice(ShAppTypes pApp)
        {
            DevicesDeviceInfo lDevice = new DevicesDeviceInfo();
            lDevice.AppType = (int)pApp;
            lDevice.MacAddress = GetMacAddress();
            return DBServer.InsertNewDevice(lDevice);
        }

        public static bool Is64bitOS()
        {
            return System.Environment.Is64BitOperatingSystem;
        }

        /// <summary>Runs the database scripts the server has not run yet; pDoRestart comes back true when the program must restart.</summary>
        public static bool UpdateDBScripts(int pVenueID, string pSharedDBName, ref bool pDoRestart)
        {
            return DBServer.UpdateDBScripts(pVenueID, pSharedDBName, ref pDoRestart);
        }

        /// <summary>Fetches a backup from the web store onto the server.</summary>
        public static void DownloadBackupFile(string pBackupName)
        {
            DBServer.DownloadBackupFile(pBackupName);
        }

        /// <summary>The venue types offered for a venue: "Hotel" and those the venues already use.</summary>
        public static object[] GetVenueTypes()
        {
            List<string> lTypes = new List<string> { "Hotel" };
            DataTable lTable = GetDataSetTable(DBServer.GetDataSet1("SELECT DISTINCT VenueType FROM SdVenues WHERE VenueType IS NOT NULL"));
            if (lTable != null)
                foreach (DataRow lRow in lTable.Rows)
                {
                    string lType = SQLGetString(lRow[0]).Trim();
                    if (lType.Length > 0 && !lTypes.Contains(lType))
                        lTypes.Add(lType);
                }
            return lTypes.ToArray();
        }

        /// <summary>Ends the other running Lordalia programs from this program's folder, so that an upgrade can replace them.</summary>
        public static void killLordaliaApps()
        {
            Process lCurrent = Process.GetCurrentProcess();
            string lFolder = Path.GetDirectoryName(Application.ExecutablePath);
            foreach (Process lProcess in Process.GetProcesses())
            {
                try
                {
                    if (lProcess.Id == lCurrent.Id)
                        continue;
                    string lFile = lProcess.MainModule.FileName;
                    if (string.Equals(Path.GetDirectoryName(lFile), lFolder, StringComparison.OrdinalIgnoreCase)
                        && lFile.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                        lProcess.Kill();
                }
                catch (Exception) { }
            }
        }

        #endregion

        #region Windows

        /// <summary>Shows a form, modal or not.</summary>
        public static void OpenForm(Form pForm, bool pModal)
        {
            if (pModal)
                pForm.ShowDialog();
            else
                pForm.Show();
        }

        /// <summary>Shows the form of a reservation; when that reservation is already open, its form comes to the front instead.</summary>
        public static void OpenResForm(Form pForm, int pReservationID)
        {
            Form lOpen;
            if (mResForms.TryGetValue(pReservationID, out lOpen) && !lOpen.IsDisposed)
            {
                if (lOpen.WindowState == FormWindowState.Minimized)
                    lOpen.WindowState = FormWindowState.Normal;
                lOpen.Activate();
                pForm.Dispose();
                return;
            }
            mResForms[pReservationID] = pForm;
            pForm.FormClosed += (s, e) => { Form f; if (mResForms.TryGetValue(pReservationID, out f) && f == pForm) mResForms.Remove(pReservationID); };
            pForm.Show();
        }

        /// <summary>Closes every open form except pKeep (the main window).</summary>
        public static void killOpenForms(Form pKeep)
        {
            foreach (Form lForm in Application.OpenForms.Cast<Form>().ToList())
                if (lForm != pKeep && !lForm.IsDisposed)
                    lForm.Close();
        }

        public static void SendAllFormsToBack()
        {
            foreach (Form lForm in Application.OpenForms.Cast<Form>().ToList())
                if (!lForm.IsDisposed && lForm.Owner == null && !lForm.IsMdiChild)
                    lForm.SendToBack();
        }

        #endregion
    }
}
