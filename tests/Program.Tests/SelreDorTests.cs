/*
 * Checks that the client's SelreDor contract and the server's ISelreDor contract agree on the
 * wire, and makes one real call through the service. Shapes turns each contract's description into
 * one string per operation, and Mismatches compares those strings for operations present on both
 * sides. The contract test also requires every client operation to exist on the server, with
 * exactly five server-only operations. WithService hosts the real service type on a free loopback
 * port for a single call, then aborts the client and closes the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The SelreDor data service hosted on 127.0.0.1 and called through the client of JalvaVel.
    /// </summary>
    public class SelreDorTests
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port. The listener is stopped before returning, so the
        /// caller can bind the port.
        /// </summary>
        internal static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static BasicHttpBinding Binding()
        {
            // Client and server both raise the received-message limit from WCF's 65536-byte
            // default, so large replies are accepted.
            return new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
        }

        private static T WithService<T>(Func<JalvaVel.LordaliaWCF.SelreDorClient, T> pCall)
        {
            Uri address = new Uri("http://127.0.0.1:" + FreePort() + "/SelreDor");
            // Hosted by type, so WCF creates the service instances itself.
            ServiceHost host = new ServiceHost(typeof(global::SelreDor.SelreDor));
            host.AddServiceEndpoint(typeof(global::SelreDor.ISelreDor), Binding(), address);
            host.Open();
            try
            {
                JalvaVel.LordaliaWCF.SelreDorClient client = new JalvaVel.LordaliaWCF.SelreDorClient(Binding(), new EndpointAddress(address));
                try
                {
                    return pCall(client);
                }
                finally
                {
                    client.Abort();
                }
            }
            finally
            {
                host.Close();
            }
        }

        // Each operation as it goes on the wire: its action, the request parts, and the reply
        // parts (return value, then ref and out values), each part by name and, with pTypes, by
        // the data contract it carries.
        private static Dictionary<string, string> Shapes(Type pContract, bool pTypes)
        {
            XsdDataContractExporter exporter = new XsdDataContractExporter();
            Func<MessagePartDescription, string> part = p => p.Name + (pTypes ? ":" + exporter.GetSchemaTypeName(p.Type) : "");
            // The dictionary is keyed by operation name. Messages[0] is the request and
            // Messages[1] the reply. A void or missing return value is dropped, so bool F(ref X a)
            // gives "action (a) -> (FResult, a)".
            return ContractDescription.GetContract(pContract).Operations.ToDictionary(
                o => o.Name,
                o => o.Messages[0].Action + " (" + string.Join(", ", o.Messages[0].Body.Parts.Select(part)) + ") -> ("
                     + string.Join(", ", new[] { o.Messages[1].Body.ReturnValue }.Where(r => r != null && r.Type != typeof(void)).Concat(o.Messages[1].Body.Parts).Select(part)) + ")");
        }

        private static IEnumerable<string> Mismatches(bool pTypes)
        {
            Dictionary<string, string> client = Shapes(typeof(JalvaVel.LordaliaWCF.ISelreDor), pTypes);
            Dictionary<string, string> server = Shapes(typeof(global::SelreDor.ISelreDor), pTypes);
            // Only operations present on both sides are compared. Missing ones are caught by the
            // contract test.
            return client.Where(c => server.ContainsKey(c.Key) && server[c.Key] != c.Value).Select(c => c.Value + "  <>  " + server[c.Key]).ToList();
        }

        [Fact]
        public void ServerContract_ServesEveryOperationOfTheClientContractWithItsMessagesAndDataContracts()
        {
            IEnumerable<string> client = Shapes(typeof(JalvaVel.LordaliaWCF.ISelreDor), false).Keys;
            IEnumerable<string> server = Shapes(typeof(global::SelreDor.ISelreDor), false).Keys;

            // Offered by the service for its other callers (browser apps, tools); the client calls none.
            string[] serverOnly = { "InitAll", "SetDatabaseDataSet", "RateOnAccount", "DeleteAllRatesFromAccount", "RemoveAccountRate" };

            Assert.Empty(client.Except(server).OrderBy(n => n));
            Assert.Equal(serverOnly.OrderBy(n => n), server.Except(client).OrderBy(n => n));
            // With type names included, any part whose data contract differs shows as "client <>
            // server".
            Assert.Empty(Mismatches(true));
        }

        [Fact]
        public void AddReport_RoundTripsTheFavouritesGroupThroughBelraBex()
        {
            JalvaVel.LordaliaWCF.Structs.ReportStruct group = new JalvaVel.LordaliaWCF.Structs.ReportStruct { mReports = new List<int> { 3, 7 } };

            // The struct is passed by ref, so the reply's updated group replaces the local one.
            bool added = WithService(c => c.AddReport(ref group, 9));

            Assert.True(added);
            Assert.Equal(new[] { 3, 7, 9 }, group.mReports);
        }
    }
}
