using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using BelraBex;
using Microsoft.Win32;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs of the server's data service (010_SelreDor over BelraBex) that run up to the database:
    /// card payments, CRS users, the venue's interface switches, backups and the support FTP list.
    /// </summary>
    public class ServerJobsTests
    {
        // The service's operations run inside a call's context, as the server host gives them one.
        private static T InCall<T>(Func<global::SelreDor.SelreDor, T> pCall)
        {
            ChannelFactory<global::SelreDor.ISelreDor> factory = new ChannelFactory<global::SelreDor.ISelreDor>(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1/SelreDor"));
            try
            {
                using (new OperationContextScope((IContextChannel)factory.CreateChannel()))
                    return pCall(new global::SelreDor.SelreDor());
            }
            finally
            {
                factory.Abort();
            }
        }

        [Fact]
        public void SaveNewTransaction_ACardPaymentGoesToItsTerminalFirstAndIsNotSavedWithoutOne()
        {
            SdlCache.Venues = new List<SdlVenueInfo> { new SdlVenueInfo() };
            SdlCache.PaymentDevices = new List<SdlPaymentDevices> { new SdlPaymentDevices { PaymentDeviceID = 4, ModelID = (int)Enums.PaymentDeviceTypes.Super } };
            SdlCache.SocketConnections = null;
            try
            {
                SdhTransaction lTran = new SdhTransaction { PaymentDeviceID = 4, PaymentTypeID = 2, CreditCardReference = "slip" };
                Assert.True(InCall(S => S.SaveNewTransaction(ref lTran, -1, -1, -1, -1, true, 1)));
                Assert.Equal(-1, lTran.TransactionID);
                Assert.Equal("slip", lTran.CreditCardReference);
            }
            finally
            {
                SdlCache.PaymentDevices = null;
                SdlCache.Venues = null;
            }
        }

        [Fact]
        public void CRSUserExist_FindsTheCRSUserByLastnameFromTheUserCache()
        {
            SdlCache.Users = new List<SdlUser>
            {
                new SdlUser { UserID = 6, Lastname = "Desk", LoginPassword = "secret", IsActive = true },
                new SdlUser { UserID = 9, Lastname = "Online", LoginPassword = "CRS", IsActive = false },
            };
            try
            {
                Assert.Equal(9, InCall(S => S.CRSUserExist("Online", "CRS")));
                Assert.Equal(0, InCall(S => S.CRSUserExist("Desk", "CRS")));
                Assert.Equal(0, InCall(S => S.CRSUserExist("Nobody", "CRS")));
            }
            finally
            {
                SdlCache.Users = null;
            }
        }

        [Fact]
        public void GetActiveVenue_CarriesTheSurveyAndMajesticSwitchesThatUpdateVenueInfoPMSStores()
        {
            Uri address = new Uri("http://127.0.0.1:" + SelreDorTests.FreePort() + "/SelreDor");
            ServiceHost host = new ServiceHost(typeof(global::SelreDor.SelreDor));
            host.AddServiceEndpoint(typeof(global::SelreDor.ISelreDor), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, address);
            host.Open();
            // A venue as read from the database: its texts are set.
            SdlVenueInfo lVenue = new SdlVenueInfo { ActivateSurveyInterface = true, ActivateMajesticInterface = true, SurveyActive = false, ExpireValue = "" };
            foreach (string lText in new[] { "PastelDebtorControlAccount", "PastelGuestControlAccount", "PastelSupplierCode", "PastelSupplierDescription", "PastelDepositCode", "PastelDepositDescription" })
                typeof(SdlVenueInfo).GetProperty(lText).SetValue(lVenue, "");
            SdlCache.Venues = new List<SdlVenueInfo> { lVenue };
            JalvaVel.LordaliaWCF.SelreDorClient client = new JalvaVel.LordaliaWCF.SelreDorClient(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new EndpointAddress(address));
            try
            {
                JalvaVel.LordaliaWCF.SdlVenueInfo lActive = client.GetActiveVenue();
                Assert.True(lActive.ActivateSurveyInterface);
                Assert.True(lActive.ActivateMajesticInterface);
                Assert.False(lActive.SurveyActive);
            }
            finally
            {
                client.Abort();
                host.Close();
                SdlCache.Venues = null;
            }
        }

        [Fact]
        public void DataBaseBackup_GoesToTheFolderChosenInTheServerWindow()
        {
            string lServerKey = @"HKEY_CURRENT_USER\Software\Lordalia\ShServer";
            string lFolder = Path.Combine(Path.GetTempPath(), "backups-" + Guid.NewGuid().ToString("N"));
            SdlVenueInfo lSlave = new SdlVenueInfo();
            typeof(SdlVenueInfo).GetField("mIDPrefix", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lSlave, 2);
            SdlCache.Venues = new List<SdlVenueInfo> { lSlave };
            object lOld = Registry.GetValue(lServerKey, "BackupPath", null);
            Registry.SetValue(lServerKey, "BackupPath", lFolder);
            try
            {
                string lFile = null, lDir = null;
                // A replication slave makes no backup, so the call ends before SQL Server.
                Assert.False(InCall(S => S.DataBaseBackup(out lFile, out lDir, 7)));
                Assert.Equal(lFolder, lDir);
            }
            finally
            {
                Registry.SetValue(lServerKey, "BackupPath", lOld ?? "");
                SdlCache.Venues = null;
            }
        }

        private static void ListWebBackups()
        {
            AppDomain.CurrentDomain.SetData("backups", InCall(S => S.GetWebBackups(7)));
        }

        [Fact]
        public void GetWebBackups_ListsTheVenuesBackupsOnTheSupportFtpSite()
        {
            string lFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"))).FullName;
            foreach (string lName in new[] { "lo7-20260101.zip", "lo7-20260102.zip", "lo77-20260101.zip", "lo7-notes.txt" })
                File.WriteAllText(Path.Combine(lFolder, lName), lName);
            int lPort = SelreDorTests.FreePort();
            string lExe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/FtpSite/bin/Debug/net48/FtpSite.exe"));
            // The support FTP site's address is a setting of the program: the server runs here with
            // settings that point it at the site.
            string lConfig = lFolder + ".config";
            File.WriteAllText(lConfig, "<configuration><appSettings><add key=\"JalvaVel.FTPAddress\" value=\"ftp://127.0.0.1:" + lPort + "/\" /></appSettings></configuration>");
            AppDomain lServer = AppDomain.CreateDomain("server", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = lConfig });
            using (Process lSite = Process.Start(new ProcessStartInfo("mono", "\"" + lExe + "\" \"" + lFolder + "\" " + lPort) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    lSite.StandardOutput.ReadLine();
                    lServer.DoCallBack(ListWebBackups);
                    string[] lBackups = ((string)lServer.GetData("backups")).Split('|');
                    Array.Sort(lBackups);
                    Assert.Equal(new[] { "lo7-20260101.zip", "lo7-20260102.zip" }, lBackups);
                }
                finally
                {
                    lSite.Kill();
                    lSite.WaitForExit();
                    AppDomain.Unload(lServer);
                    File.Delete(lConfig);
                    Directory.Delete(lFolder, true);
                }
            }
        }
    }
}
