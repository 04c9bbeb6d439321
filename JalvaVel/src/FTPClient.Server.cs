using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace JalvaVel
{
    /// <summary>
    /// The folder of a file on the support FTP server: NONE is the top folder (JalvaVel.FTPAddress),
    /// the only one the programs name.
    /// </summary>
    public enum FTPFileType
    {
        NONE
    }

    // The server programs' transfers: downloads from the upgrade site, the venues' backups, and
    // the backup upload that reports its result through evUploadResult.
    public static partial class FTPClient
    {
        public delegate void delUploadResult(String pMessage);
        public static event delUploadResult evUploadResult;

        /// <summary>Downloads pFileName from the folder of pType (the top folder, NONE) to pDestination.</summary>
        public static void DownloadFile(string pFileName, string pDestination, FTPFileType pType)
        {
            using (WebResponse lResponse = request(pFileName, WebRequestMethods.Ftp.DownloadFile).GetResponse())
            using (Stream lDownload = lResponse.GetResponseStream())
            using (Stream lFile = File.Create(pDestination))
                lDownload.CopyTo(lFile);
        }

        /// <summary>Uploads the venue's newest backup on a background thread; evUploadResult tells how it went.</summary>
        public static void SendBackup(int pVenueID)
        {
            new Thread(() =>
            {
                string lMessage;
                try
                {
                    lMessage = UploadBackup(pVenueID) ? "Backup sent to support" : "No backup to send";
                }
                catch (Exception e)
                {
                    lMessage = "Backup could not be sent: " + e.Message;
                }
                delUploadResult lHandler = evUploadResult;
                if (lHandler != null) lHandler(lMessage);
            }) { IsBackground = true }.Start();
        }

        /// <summary>The names of the venue's backups on the server, joined by '|'.</summary>
        public static string GetWebBackups(int pVenueID)
        {
            List<string> lNames = new List<string>();
            using (WebResponse lResponse = request("", WebRequestMethods.Ftp.ListDirectory).GetResponse())
            using (StreamReader lReader = new StreamReader(lResponse.GetResponseStream()))
            {
                string lLine;
                while ((lLine = lReader.ReadLine()) != null)
                {
                    string lName = Path.GetFileName(lLine.Trim());
                    if (lName.StartsWith("lo" + pVenueID.ToString() + "-", StringComparison.OrdinalIgnoreCase) && lName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                        lNames.Add(lName);
                }
            }
            return string.Join("|", lNames);
        }

        /// <summary>
        /// Brings a backup (its name as GetWebBackups lists it, without ".zip") into the server's
        /// backup folder, Database\Backup beside the program, where the restore looks for it.
        /// </summary>
        public static void DownloadBackupFile(string pBackupName)
        {
            string lFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "Backup");
            Directory.CreateDirectory(lFolder);
            string lFile = pBackupName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? pBackupName : pBackupName + ".zip";
            DownloadFile(lFile, Path.Combine(lFolder, lFile), FTPFileType.NONE);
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
            string lSetup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(pFileName));
            try
            {
                if (!File.Exists(lSetup))
                {
                    DownloadFile(Path.GetFileName(pFileName), lSetup + ".part", FTPFileType.NONE);
                    File.Move(lSetup + ".part", lSetup);
                }
                pFileData = File.ReadAllBytes(lSetup);
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, SdlDB.LogType.Error);
            }
        }
    }
}
