using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using JalvaVel.LordaliaWCF;

namespace Program.Tests
{
    /// <summary>
    /// A test's SelreDor service (TServer, under the client contract's name TContract) on a free port
    /// of 127.0.0.1, and the client for it.
    /// </summary>
    public class SelreDorServiceFixture<TContract, TServer> : IDisposable where TServer : TContract, new()
    {
        public readonly TServer Server = new TServer();
        public readonly SelreDorClient Client;
        private readonly ServiceHost mHost;

        public SelreDorServiceFixture()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            mHost = new ServiceHost(Server, new Uri(root));
            mHost.AddServiceEndpoint(typeof(TContract), new BasicHttpBinding(), "SelreDor");
            mHost.Open();
            // A fresh connection for each call: Mono's listener can leave a kept-alive one hanging.
            System.ServiceModel.Channels.CustomBinding binding = new System.ServiceModel.Channels.CustomBinding(
                new System.ServiceModel.Channels.TextMessageEncodingBindingElement(System.ServiceModel.Channels.MessageVersion.Soap11, System.Text.Encoding.UTF8),
                new System.ServiceModel.Channels.HttpTransportBindingElement { KeepAliveEnabled = false });
            Client = new SelreDorClient(binding, new EndpointAddress(root + "SelreDor"));
        }

        public void Dispose()
        {
            Client.Abort();
            mHost.Close();
        }
    }
}
