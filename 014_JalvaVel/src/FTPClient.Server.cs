using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;

namespace JalvaVel
{
    /// <summary>The folder of a file on the support FTP server: NONE is the top folder (JalvaVel.FTPAddress).</summary>
    public enum FTPFileType
    {
        NONE
    }

    // The server program's transfers: downloads from the upgrade site, and the backup upload that
    // reports its result through evUploadResult.
    public static partial class FTPClient
    {
        public delegate void delUploadResult(String pMessage);
        public static event delUploadResult evUploadResult;

        /// <summary>Downloads pFileName from the folder of pType to pDestination.</summary>
        public static void DownloadFile(string pFileName, string pDestination, FTPFileType pType)
        {
            FtpWebRequest lRequest = (FtpWebRequest)WebRequest.Create(new Uri(new Uri(ConfigurationManager.AppSettings["JalvaVel.FTPAddress"]), pFileName));
            lRequest.Method = WebRequestMethods.Ftp.DownloadFile;
            lRequest.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["JalvaVel.FTPUser"], ConfigurationManager.AppSettings["JalvaVel.FTPPassword"]);
            using (FtpWebResponse lResponse = (FtpWebResponse)lRequest.GetResponse())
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
    }
}
