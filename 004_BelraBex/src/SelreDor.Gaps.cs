using System;
using System.Data;
using System.Data.SqlClient;
using SBase;

// Work that operations of the SelreDor data service ask of BelraBex and that no other file holds.
namespace BelraBex
{
    public partial class SdlVenueInfo
    {
        /// <summary>
        /// Stores the server program's interface switches (survey and Majestic) on this venue.
        /// </summary>
        public void UpdateVenueInfoPMS(bool pSurveyInterfaceActive, bool pMajesticActive)
        {
            using (SqlConnection cn = Utils.newConnection())
            {
                SqlCommand cmd = new SqlCommand("UPDATE SdVenues SET ActivateSurveyInterface=@Survey, ActivateMajesticInterface=@Majestic WHERE VenueID=@VenueID", cn);
                cmd.Parameters.Add("@Survey", SqlDbType.Bit).Value = pSurveyInterfaceActive;
                cmd.Parameters.Add("@Majestic", SqlDbType.Bit).Value = pMajesticActive;
                cmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = mVenueID;
                cn.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}

namespace BelraBex
{
    /// <summary>
    /// The support FTP server (the settings JalvaVel.FTPAddress, JalvaVel.FTPUser and
    /// JalvaVel.FTPPassword, as the client and server programs use them): it keeps the venues'
    /// uploaded backups (lo&lt;VenueID&gt;-*.zip) and the program setups of the upgrade site.
    /// </summary>
    public static class SdlSupportFTP
    {
        private static System.Net.FtpWebRequest request(string pFileName, string pMethod)
        {
            System.Net.FtpWebRequest lRequest = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(new Uri(new Uri(System.Configuration.ConfigurationManager.AppSettings["JalvaVel.FTPAddress"]), pFileName));
            lRequest.Method = pMethod;
            lRequest.Credentials = new System.Net.NetworkCredential(System.Configuration.ConfigurationManager.AppSettings["JalvaVel.FTPUser"], System.Configuration.ConfigurationManager.AppSettings["JalvaVel.FTPPassword"]);
            return lRequest;
        }

        /// <summary>The names of the venue's backups on the server, joined by '|'.</summary>
        public static string GetWebBackups(int pVenueID)
        {
            System.Collections.Generic.List<string> lNames = new System.Collections.Generic.List<string>();
            using (System.Net.WebResponse lResponse = request("", System.Net.WebRequestMethods.Ftp.ListDirectory).GetResponse())
            using (System.IO.StreamReader lReader = new System.IO.StreamReader(lResponse.GetResponseStream()))
            {
                string lLine;
                while ((lLine = lReader.ReadLine()) != null)
                {
                    string lName = System.IO.Path.GetFileName(lLine.Trim());
                    if (lName.StartsWith("lo" + pVenueID.ToString() + "-", StringComparison.OrdinalIgnoreCase) && lName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                        lNames.Add(lName);
                }
            }
            return string.Join("|", lNames);
        }

        /// <summary>Copies pFileName from the FTP server to pDestination.</summary>
        public static void Download(string pFileName, string pDestination)
        {
            using (System.Net.WebResponse lResponse = request(pFileName, System.Net.WebRequestMethods.Ftp.DownloadFile).GetResponse())
            using (System.IO.Stream lDownload = lResponse.GetResponseStream())
            using (System.IO.Stream lFile = System.IO.File.Create(pDestination))
                lDownload.CopyTo(lFile);
        }

        /// <summary>
        /// Brings a backup (its name as GetWebBackups lists it, without ".zip") into the server's
        /// backup folder, Database\Backup beside the program, where the restore looks for it.
        /// </summary>
        public static void DownloadBackupFile(string pBackupName)
        {
            string lFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "Backup");
            System.IO.Directory.CreateDirectory(lFolder);
            string lFile = pBackupName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? pBackupName : pBackupName + ".zip";
            Download(lFile, System.IO.Path.Combine(lFolder, lFile));
        }

        /// <summary>
        /// The client setup of pVersion (pFileName, by default ShCMS_&lt;version&gt;.exe as the
        /// upgrade site names setups): taken from beside the server program, else fetched from the
        /// upgrade site. pFileData stays null when neither has it.
        /// </summary>
        public static void GetUpgradeInfo(Version pVersion, ref string pFileName, out byte[] pFileData)
        {
            pFileData = null;
            if (string.IsNullOrEmpty(pFileName))
                pFileName = "ShCMS_" + pVersion.ToString() + ".exe";
            string lSetup = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, System.IO.Path.GetFileName(pFileName));
            try
            {
                if (!System.IO.File.Exists(lSetup))
                {
                    Download(System.IO.Path.GetFileName(pFileName), lSetup + ".part");
                    System.IO.File.Move(lSetup + ".part", lSetup);
                }
                pFileData = System.IO.File.ReadAllBytes(lSetup);
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
        }
    }
}
