using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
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
            return new[]
            {
                new SdlBankTerminals.BankTerminalInfo { mTermName = "Till", mTermID = "P1", mTermType = SdlBankTerminals.BankswitchType.PayNow, mTermURL = "https://paynow.example/" },
                new SdlBankTerminals.BankTerminalInfo { mTermName = "Front desk", mTermID = "V7", mTermType = SdlBankTerminals.BankswitchType.VCS, mTermURL = "https://vcs.example/" }
            };
        }

        public string GetRandomReferenceNumber(Enums.BankswitchType pType)
        {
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

        /// <summary>
        /// A promotion read from the central service (binary list of LANREVO promotions), handed
        /// to the client and uploaded back as ChannelManagement does, keeps the service's fields.
        /// </summary>
        [Fact]
        public void BDCPromotion_RoundTripKeepsTheServicesFields()
        {
            DateTime start = new DateTime(2026, 12, 1);
            LANREVO.BDCPromotion service = new LANREVO.BDCPromotion();
            service.Values["Name"] = "Early booker";
            service.Values["Discount"] = 15m;
            service.Values["StayFrom"] = start;
            BinaryFormatter binary = new BinaryFormatter();
            MemoryStream read = new MemoryStream();
            binary.Serialize(read, new List<LANREVO.BDCPromotion> { service });
            read.Position = 0;
            BelraBex.BDCPromotion mapped = BelraBex.BDCPromotion.Map(((List<LANREVO.BDCPromotion>)binary.Deserialize(read))[0]);

            // To the client (its proxy) and back, as GetBDCPromotions and UploadBDCPromotions carry it.
            MemoryStream wire = new MemoryStream();
            new DataContractSerializer(typeof(BelraBex.BDCPromotion)).WriteObject(wire, mapped);
            wire.Position = 0;
            JalvaVel.LordaliaWCF.BDCPromotion client = (JalvaVel.LordaliaWCF.BDCPromotion)new DataContractSerializer(typeof(JalvaVel.LordaliaWCF.BDCPromotion)).ReadObject(wire);
            wire = new MemoryStream();
            new DataContractSerializer(typeof(JalvaVel.LordaliaWCF.BDCPromotion)).WriteObject(wire, client);
            wire.Position = 0;
            BelraBex.BDCPromotion uploaded = (BelraBex.BDCPromotion)new DataContractSerializer(typeof(BelraBex.BDCPromotion)).ReadObject(wire);

            MemoryStream sent = new MemoryStream();
            binary.Serialize(sent, new List<LANREVO.BDCPromotion> { BelraBex.BDCPromotion.Map(uploaded) });
            sent.Position = 0;
            LANREVO.BDCPromotion back = ((List<LANREVO.BDCPromotion>)binary.Deserialize(sent))[0];
            Assert.Equal("Early booker", back.Values["Name"]);
            Assert.Equal(15m, back.Values["Discount"]);
            Assert.Equal(start, back.Values["StayFrom"]);
        }

        /// <summary>
        /// The channel integrators' log-in: a password that is only blanks matches no user (users
        /// are saved with a password) and is refused before the database; a real one is looked up
        /// there, which this machine's settings do not name.
        /// </summary>
        [Fact]
        public void IntegratorLogin_BlankPasswordIsRefusedBeforeTheDatabase()
        {
            Assert.Equal("ERROR", LANREVO.SRS.LoginAuthenticate("ann", "   "));
            Assert.Throws<ApplicationException>(() => LANREVO.SRS.LoginAuthenticate("ann", "pw1"));
        }
    }
}
