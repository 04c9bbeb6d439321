using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;

namespace JalvaVel
{
    /// <summary>
    /// Transfers files to and from the support FTP server. The server's address (ftp://host/folder/)
    /// and its user and password are the program's settings JalvaVel.FTPAddress, JalvaVel.FTPUser
    /// and JalvaVel.FTPPassword. The server keeps the venues' uploaded backups
    /// (lo&lt;VenueID&gt;-*.zip) and the program setups of the upgrade site.
    /// </summary>
    public static partial class FTPClient
    {
        private static FtpWebRequest request(string pFileName, string pMethod)
        {
            FtpWebRequest lRequest = (FtpWebRequest)WebRequest.Create(new Uri(new Uri(ConfigurationManager.AppSettings["JalvaVel.FTPAddress"]), pFileName));
            lRequest.Method = pMethod;
            lRequest.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["JalvaVel.FTPUser"], ConfigurationManager.AppSettings["JalvaVel.FTPPassword"]);
            return lRequest;
        }

        /// <summary>Uploads the venue's newest backup (SdlCache.GetBackups); false when there is none.</summary>
        public static bool UploadBackup(int pVenueID)
        {
            FileInfo lBackup = SdlCache.GetBackups(pVenueID).OrderByDescending(F => F.LastWriteTime).FirstOrDefault();
            if (lBackup == null)
                return false;
            FtpWebRequest lRequest = request(lBackup.Name, WebRequestMethods.Ftp.UploadFile);
            using (Stream lFile = lBackup.OpenRead())
            using (Stream lUpload = lRequest.GetRequestStream())
                lFile.CopyTo(lUpload);
            using (FtpWebResponse lResponse = (FtpWebResponse)lRequest.GetResponse())
                return lResponse.StatusCode == FtpStatusCode.ClosingData || lResponse.StatusCode == FtpStatusCode.FileActionOK;
        }
    }
}
