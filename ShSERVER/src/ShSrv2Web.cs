using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using JalvaVel;
using SdlDB = JalvaVel.SdlDB;

namespace ShSrv2Web
{
    /// <summary>
    /// The server's link to the upgrade site (the FTP site of the setting JalvaVel.FTPAddress): it
    /// reads the newest server version there (ShSERVER.version), downloads its setup
    /// (ShSERVER_&lt;version&gt;.exe) beside the program when the window allows it, and runs it
    /// when the window says an upgrade may run now.
    /// </summary>
    public class cWebVersion
    {
        public enum eWebCheckUpgrades { mNoCheck, mCheckUpgrades }

        public delegate void delTextMessages(String pMessage);
        public delegate Boolean delCheckMayDoUpgrade();
        public delegate Boolean delCheckMayDownload(Version pVersion);

        public event delTextMessages evTextMessages;
        public event delCheckMayDoUpgrade evCheckMayDoUpgrade;
        public event delCheckMayDownload evCheckMayDownload;

        /// <summary>The newest version on the upgrade site; null until read.</summary>
        public Version mWebVersion;
        private Version mInstalled;

        public void activate(Version pInstalled, eWebCheckUpgrades pCheck)
        {
            mInstalled = pInstalled;
            if (pCheck == eWebCheckUpgrades.mCheckUpgrades) checkUpgrades();
        }

        public void checkUpgrades()
        {
            new Thread(doCheckUpgrades) { IsBackground = true }.Start();
        }

        private void say(String pMessage)
        {
            delTextMessages lHandler = evTextMessages;
            if (lHandler != null) lHandler(pMessage);
        }

        private void doCheckUpgrades()
        {
            try
            {
                String lVersionFile = Path.GetTempFileName();
                FTPClient.DownloadFile("ShSERVER.version", lVersionFile, FTPFileType.NONE);
                mWebVersion = new Version(File.ReadAllText(lVersionFile).Trim());
                File.Delete(lVersionFile);
                if (mWebVersion <= mInstalled)
                {
                    say("Server version " + mInstalled + " is up to date");
                    return;
                }
                say("Server version " + mWebVersion + " is available");

                delCheckMayDownload lMayDownload = evCheckMayDownload;
                if (lMayDownload != null && !lMayDownload(mWebVersion)) return;
                String lSetup = Path.Combine(Application.StartupPath, "ShSERVER_" + mWebVersion + ".exe");
                if (!File.Exists(lSetup))
                    FTPClient.DownloadFile(Path.GetFileName(lSetup), lSetup, FTPFileType.NONE);
                say("Downloaded " + Path.GetFileName(lSetup));

                delCheckMayDoUpgrade lMayUpgrade = evCheckMayDoUpgrade;
                if (lMayUpgrade == null || !lMayUpgrade())
                {
                    say("The upgrade waits until no workstation is connected");
                    return;
                }
                Process.Start(lSetup, "/DIR=" + Application.StartupPath);
            }
            catch (Exception e)
            {
                SdlDB.WriteLog(e, SdlDB.LogType.ERROR);
                say("Could not check for upgrades: " + e.Message);
            }
        }

        /// <summary>Shows where this venue gets support: the data service's support address.</summary>
        public void updateVenueSupport()
        {
            say("Support : " + SdlDB.DBServer.GetSupportEmail());
        }
    }
}
