/*
 * Hosts LibraryServer as a local WCF service under the client contract's name, points
 * SdlDB.DBServer at it and opens the VCS payment window to check which terminal and reference it
 * takes. The server returns fixed terminals and a reference built from the switch type. The test
 * clears SdlBankTerminals.mBankTerminals before opening the window and again in finally, then
 * reads the window's private mTerm field by reflection.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using WelroVex;
using Xunit;

namespace Program.Tests
{
    /// <summary>The SelreDor operations the payment window calls, answered on this machine.</summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface ILibraryServer
    {
        [OperationContract]
        SdhBankPayments LoadBankPayments();

        [OperationContract]
        SdlBankTerminals.BankTerminalInfo[] getBankTerminals();

        [OperationContract]
        string GetRandomReferenceNumber(Enums.BankswitchType pType);
    }

    /// <summary>
    /// ServiceHost is given an object instance below, which WCF accepts only with
    /// InstanceContextMode.Single; with UseSynchronizationContext off, calls run on pool threads
    /// rather than being posted to a context the waiting test thread would have to run.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class LibraryServer : ILibraryServer
    {
        public SdhBankPayments LoadBankPayments()
        {
            return new SdhBankPayments();
        }

        /// <summary>A web terminal of another kind first, then the VCS one.</summary>
        public SdlBankTerminals.BankTerminalInfo[] getBankTerminals()
        {
            // The VCS terminal comes second, so only a window that picks by type, not by first
            // entry, gets V7.
            return new[]
            {
                new SdlBankTerminals.BankTerminalInfo { mTermName = "Till", mTermID = "P1", mTermType = SdlBankTerminals.BankswitchType.PayNow, mTermURL = "https://paynow.example/" },
                new SdlBankTerminals.BankTerminalInfo { mTermName = "Front desk", mTermID = "V7", mTermType = SdlBankTerminals.BankswitchType.VCS, mTermURL = "https://vcs.example/" }
            };
        }

        public string GetRandomReferenceNumber(Enums.BankswitchType pType)
        {
            // The enum's member name is appended, so VCS gives REF-VCS, the value asserted below.
            return "REF-" + pType;
        }
    }

    public class LibraryTests
    {
        /// <summary>
        /// The card-terminal branch of the payment window: the terminals come from the server,
        /// and the VCS payment takes the VCS terminal and the server's reference.
        /// </summary>
        [Fact]
        public void VCSPayment_TakesTheServersVCSTerminal()
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped so the service
            // host can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/SelreDor";
            probe.Stop();
            ServiceHost host = new ServiceHost(new LibraryServer(), new Uri(address));
            host.AddServiceEndpoint(typeof(ILibraryServer), new BasicHttpBinding(), "");
            host.Open();
            try
            {
                SdlDB.DBServer = new SelreDorClient(new BasicHttpBinding(), new EndpointAddress(address));
                SdlBankTerminals.mBankTerminals = null;
                using (SuhVCSPayment form = new SuhVCSPayment((int)EVenuePaymentTypes.VCS, "Room 12", 150m, "ann@example.com", new SdlContact(), "crs"))
                {
                    Assert.Equal("REF-VCS", form.Reference);
                    SdlBankTerminals.BankTerminalInfo term = (SdlBankTerminals.BankTerminalInfo)typeof(SuhVCSPayment).GetField("mTerm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    Assert.Equal("V7", term.mTermID);
                    Assert.Equal("Front desk", term.mTermName);
                }
            }
            finally
            {
                SdlBankTerminals.mBankTerminals = null;
                host.Close();
            }
        }
    }
}
