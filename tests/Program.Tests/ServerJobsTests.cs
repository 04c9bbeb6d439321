/*
 * Runs jobs of the server's data service in process. A fixture builds the server window without
 * its start, hosts the real service type on a free loopback port and points the shared static
 * client at it. Tests that call the service directly go through InCall, which gives each call an
 * operation context. Tests that drive the window call its private members through the Window
 * helper and reach the service through the shared client. Each test seeds the static SdlCache
 * lists it needs and sets them back to null in finally, because that cache is shared by every
 * test. The FTP test runs the service in a second application domain with its own configuration
 * file, next to a separate FTP site process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using BelraBex;
using Microsoft.Win32;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The server window over the data service hosted here. Its start needs SQL Server, so the window
    /// is built as its InitializeComponent lays it out, without the start.
    /// </summary>
    public class ServerJobsWindow : IDisposable
    {
        /// <summary>
        /// GetUninitializedObject gives an instance with no constructor run, so every control field
        /// is null until the constructor below invokes the base constructor and InitializeComponent
        /// on it by reflection.
        /// </summary>
        public readonly ShSERVER.cShServer Window = (ShSERVER.cShServer)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ShSERVER.cShServer));
        /// <summary>
        /// The real service type is hosted here, so calls the window makes through the shared
        /// client run the service's own code.
        /// </summary>
        private readonly ServiceHost mHost = new ServiceHost(typeof(global::SelreDor.SelreDor));

        public ServerJobsWindow()
        {
            // Invoking the base class's parameterless constructor on the existing instance sets up
            // the form base before InitializeComponent adds controls to it; the window's own
            // constructor is never run.
            typeof(JalvaVel.FormTemplate).GetConstructor(Type.EmptyTypes).Invoke(Window, null);
            typeof(ShSERVER.cShServer).GetMethod("InitializeComponent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Window, null);
            // A port taken from FreePort keeps this host from clashing with hosts opened by other
            // test classes.
            Uri lAddress = new Uri("http://127.0.0.1:" + SelreDorTests.FreePort() + "/SelreDor");
            // The raised size limit lets replies such as data sets pass the binding's default
            // limit on received messages.
            mHost.AddServiceEndpoint(typeof(global::SelreDor.ISelreDor), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, lAddress);
            // The host must be open before the client below is used, since the window and the
            // tests call through it straight away.
            mHost.Open();
            // A fresh connection for each call: Mono's listener can leave a kept-alive one hanging.
            JalvaVel.SdlDB.DBServer = new JalvaVel.LordaliaWCF.SelreDorClient(new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap11, System.Text.Encoding.UTF8), new HttpTransportBindingElement { KeepAliveEnabled = false, MaxReceivedMessageSize = int.MaxValue }), new EndpointAddress(lAddress));
        }

        /// <summary>
        /// The window is disposed first, then the client is aborted so no call is left waiting, and
        /// only then is the host closed.
        /// </summary>
        public void Dispose()
        {
            Window.Dispose();
            JalvaVel.SdlDB.DBServer.Abort();
            mHost.Close();
        }
    }

    /// <summary>
    /// Jobs of the server's data service (SelreDor over BelraBex) that run up to the database:
    /// card payments, CRS users, the venue's interface switches, backups and the support FTP list.
    /// </summary>
    public class ServerJobsTests : IClassFixture<ServerJobsWindow>
    {
        // The service's operations run inside a call's context, as the server host gives them one.
        private static T InCall<T>(Func<global::SelreDor.SelreDor, T> pCall)
        {
            // Nothing listens on this address and no message is ever sent on the channel; it only
            // gives OperationContextScope a channel, so that OperationContext.Current is set while
            // pCall runs.
            ChannelFactory<global::SelreDor.ISelreDor> factory = new ChannelFactory<global::SelreDor.ISelreDor>(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1/SelreDor"));
            try
            {
                using (new OperationContextScope((IContextChannel)factory.CreateChannel()))
                    return pCall(new global::SelreDor.SelreDor());
            }
            finally
            {
                // Abort releases the factory without a close exchange, which this channel never
                // had, and it runs even when pCall throws.
                factory.Abort();
            }
        }

        /// <summary>
        /// Device 4 is cached as a Super model, and SocketConnections is null, so there is no
        /// connection to any terminal; the test expects a failed save that leaves the ID at -1 and
        /// the card reference untouched.
        /// </summary>
        [Fact]
        public void SaveNewTransaction_ACardPaymentGoesToItsTerminalFirstAndIsNotSavedWithoutOne()
        {
            SdlCache.Venues = new List<SdlVenueInfo> { new SdlVenueInfo() };
            SdlCache.PaymentDevices = new List<SdlPaymentDevices> { new SdlPaymentDevices { PaymentDeviceID = 4, ModelID = (int)Enums.PaymentDeviceTypes.Super } };
            SdlCache.SocketConnections = null;
            try
            {
                SdhTransaction lTran = new SdhTransaction { PaymentDeviceID = 4, PaymentTypeID = 2, CreditCardReference = "slip" };
                Assert.False(InCall(S => S.SaveNewTransaction(ref lTran, -1, -1, -1, -1, true, 1)));
                Assert.Equal(-1, lTran.TransactionID);
                Assert.Equal("slip", lTran.CreditCardReference);
            }
            finally
            {
                // Both cache lists are cleared so the next test starts with no venue or device.
                SdlCache.PaymentDevices = null;
                SdlCache.Venues = null;
            }
        }

        [Fact]
        public void CRSUserExist_FindsTheCRSUserByLastnameFromTheUserCache()
        {
            // User 9 is inactive yet is expected to match, which shows that the lookup is not
            // expected to filter on IsActive.
            SdlCache.Users = new List<SdlUser>
            {
                new SdlUser { UserID = 6, Lastname = "Desk", LoginPassword = "secret", IsActive = true },
                new SdlUser { UserID = 9, Lastname = "Online", LoginPassword = "CRS", IsActive = false },
            };
            try
            {
                Assert.Equal(9, InCall(S => S.CRSUserExist("Online", "CRS")));
                // User 6 has the right lastname but a different password, so the expected result
                // is 0, the same as for a lastname that no user has.
                Assert.Equal(0, InCall(S => S.CRSUserExist("Desk", "CRS")));
                Assert.Equal(0, InCall(S => S.CRSUserExist("Nobody", "CRS")));
            }
            finally
            {
                SdlCache.Users = null;
            }
        }

        private readonly ServerJobsWindow mWindow;

        /// <summary>
        /// xUnit passes in the single fixture instance shared by every test of the class, so these
        /// tests reuse one window and one host.
        /// </summary>
        public ServerJobsTests(ServerJobsWindow pWindow)
        {
            mWindow = pWindow;
        }

        /// <summary>
        /// With a non-public instance method named pMember, the method is invoked with pArgs; with
        /// none, the field of that name is read and pArgs is ignored. A name that has neither makes
        /// GetValue run on null and throw, and an overloaded name makes GetMethod throw
        /// AmbiguousMatchException.
        /// </summary>
        private static object Window(ShSERVER.cShServer pWindow, string pMember, params object[] pArgs)
        {
            const BindingFlags lFlags = BindingFlags.NonPublic | BindingFlags.Instance;
            MethodInfo lMethod = typeof(ShSERVER.cShServer).GetMethod(pMember, lFlags);
            return lMethod != null ? lMethod.Invoke(pWindow, pArgs) : typeof(ShSERVER.cShServer).GetField(pMember, lFlags).GetValue(pWindow);
        }

        private static string ShowSurveys(ShSERVER.cShServer pWindow)
        {
            // A venue as read from the database: its texts are set.
            SdlVenueInfo lVenue = new SdlVenueInfo { ActivateSurveyInterface = true, ActivateMajesticInterface = true, ExpireValue = "" };
            // Each name must be a public settable string property of SdlVenueInfo; otherwise
            // GetProperty returns null and the SetValue call throws.
            foreach (string lText in new[] { "PastelDebtorControlAccount", "PastelGuestControlAccount", "PastelSupplierCode", "PastelSupplierDescription", "PastelDepositCode", "PastelDepositDescription" })
                typeof(SdlVenueInfo).GetProperty(lText).SetValue(lVenue, "");
            // The service reads the active venue from this cache when the window asks for it.
            SdlCache.Venues = new List<SdlVenueInfo> { lVenue };
            // What the window's start does: it takes the active venue from the service.
            typeof(ShSERVER.cShServer).GetField("mActiveVenue", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pWindow, JalvaVel.SdlDB.DBServer.GetActiveVenue());
            // doSurveys copies the venue's two switches onto the window's check boxes, so both
            // expected values read "True True".
            Window(pWindow, "doSurveys");
            return ((System.Windows.Forms.CheckBox)Window(pWindow, "checkBoxSurveyInterfaceActive")).Checked + " " + ((System.Windows.Forms.CheckBox)Window(pWindow, "checkBoxMajesticActive")).Checked;
        }

        [Fact]
        public void GetActiveVenue_CarriesTheSurveyAndMajesticSwitchesToTheServerWindow()
        {
            try
            {
                Assert.Equal("True True", ShowSurveys(mWindow.Window));
            }
            finally
            {
                SdlCache.Venues = null;
            }
        }

        private static string BackUp(ShSERVER.cShServer pWindow)
        {
            // A unique folder name keeps runs and parallel tests apart.
            string lFolder = Path.Combine(Path.GetTempPath(), "backups-" + Guid.NewGuid().ToString("N"));
            SdlVenueInfo lSlave = new SdlVenueInfo();
            // The private field is written by reflection; the backup below then takes the slave
            // path described there.
            typeof(SdlVenueInfo).GetField("mIDPrefix", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lSlave, 2);
            SdlCache.Venues = new List<SdlVenueInfo> { lSlave };
            // The folder is chosen with the window's Browse button: its dialog is accepted as opened.
            ((System.Windows.Forms.TextBox)Window(pWindow, "textBoxPath")).Text = Directory.CreateDirectory(lFolder).FullName;
            // The timer ticks on the UI thread while the Browse dialog's modal loop runs. It finds
            // the open modal form that has an accept button, stops itself so it clicks only once,
            // and clicks that button, so the dialog returns as accepted.
            System.Windows.Forms.Timer lAccept = new System.Windows.Forms.Timer { Interval = 200 };
            lAccept.Tick += (s, e) =>
            {
                foreach (System.Windows.Forms.Form lDialog in System.Windows.Forms.Application.OpenForms)
                    if (lDialog.Modal && lDialog.AcceptButton != null)
                    {
                        lAccept.Stop();
                        lDialog.AcceptButton.PerformClick();
                        return;
                    }
            };
            lAccept.Start();
            // The click handler is invoked with a null sender, and the call returns only after the
            // timer has accepted the dialog.
            Window(pWindow, "buttonBrowse_Click", null, EventArgs.Empty);
            // The folder exists only while the dialog needs it; after that only its path is
            // compared.
            Directory.Delete(lFolder);
            string lFile, lDir;
            // A replication slave makes no backup, so the call ends before SQL Server.
            bool lDone = JalvaVel.SdlDB.DBServer.DataBaseBackup(out lFile, out lDir, 7);
            // The expected "False True" means no backup was made, yet the folder reported back is
            // the one chosen in the window.
            return lDone + " " + (lDir == lFolder);
        }

        [Fact]
        public void DataBaseBackup_GoesToTheFolderChosenInTheServerWindow()
        {
            // The current value is kept so it can be restored in finally; a missing value reads as
            // null and is written back as an empty string.
            object lOld = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Lordalia\ShServer", "BackupPath", null);
            try
            {
                Assert.Equal("False True", BackUp(mWindow.Window));
            }
            finally
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Lordalia\ShServer", "BackupPath", lOld ?? "");
                SdlCache.Venues = null;
            }
        }

        private static void ListWebBackups()
        {
            // Runs inside the second domain, so the service reads that domain's configuration. A
            // cross-domain callback cannot return a value, so the result is handed back as domain
            // data under the key "backups".
            AppDomain.CurrentDomain.SetData("backups", InCall(S => S.GetWebBackups(7)));
        }

        [Fact]
        public void GetWebBackups_ListsTheVenuesBackupsOnTheSupportFtpSite()
        {
            string lFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"))).FullName;
            // Only the two files with the venue's prefix and a zip extension should be listed; the
            // one with a longer prefix and the text file must be left out.
            foreach (string lName in new[] { "lo7-20260101.zip", "lo7-20260102.zip", "lo77-20260101.zip", "lo7-notes.txt" })
                File.WriteAllText(Path.Combine(lFolder, lName), lName);
            int lPort = SelreDorTests.FreePort();
            // The FTP site program is built beside the tests, and its path is resolved from the
            // test assembly's base directory.
            string lExe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/FtpSite/bin/Debug/net48/FtpSite.exe"));
            // The support FTP site's address is a setting of the program: the server runs here with
            // settings that point it at the site.
            string lConfig = lFolder + ".config";
            File.WriteAllText(lConfig, "<configuration><appSettings><add key=\"JalvaVel.FTPAddress\" value=\"ftp://127.0.0.1:" + lPort + "/\" /></appSettings></configuration>");
            // The new domain loads the same assemblies from the shared base directory but reads
            // its settings from the file written above.
            AppDomain lServer = AppDomain.CreateDomain("server", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = lConfig });
            // The site is started through the mono command with the folder to serve and the port,
            // and its standard output is redirected so the test can wait on it.
            using (Process lSite = Process.Start(new ProcessStartInfo("mono", "\"" + lExe + "\" \"" + lFolder + "\" " + lPort) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    // Blocks until the site writes its first line, which is taken as the sign that
                    // it is ready before the service connects.
                    lSite.StandardOutput.ReadLine();
                    lServer.DoCallBack(ListWebBackups);
                    // The service's list comes back as one string separated by '|'.
                    string[] lBackups = ((string)lServer.GetData("backups")).Split('|');
                    // Sorted because the order of the FTP listing is not fixed.
                    Array.Sort(lBackups);
                    Assert.Equal(new[] { "lo7-20260101.zip", "lo7-20260102.zip" }, lBackups);
                }
                finally
                {
                    // The cleanup runs even after a failed assertion: it stops the site and waits
                    // for it, unloads the domain, and then deletes the configuration file and the
                    // whole folder.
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
