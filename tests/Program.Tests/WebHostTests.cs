using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Web.Http.Controllers;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using Newtonsoft.Json.Linq;
using WEBHOST.Attributes;
using Xunit;

namespace Program.Tests
{
    /// <summary>The data service's cache reset, answered on this machine under the client contract's name.</summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface IWebHostCacheServer
    {
        /// <summary>
        /// The contract name and namespace above must match the client's, so the client's
        /// ResetCache call is dispatched to this operation.
        /// </summary>
        [OperationContract]
        void ResetCache();
    }

    /// <summary>
    /// Single is required by a ServiceHost built around an existing instance. With no
    /// synchronization context, calls run on the host's own threads.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class WebHostCacheServer : IWebHostCacheServer
    {
        public int Resets;

        public void ResetCache()
        {
            // Counts every reset the client sends; the test reads the count after each
            // ReloadCache.
            Resets++;
        }
    }

    public class WebHostTests
    {
        /// <summary>
        /// Binding to port 0 lets the system pick an unused port. The probe is stopped again so the
        /// host under test can bind that port.
        /// </summary>
        private static int freePort()
        {
            TcpListener lProbe = new TcpListener(IPAddress.Loopback, 0);
            lProbe.Start();
            int lPort = ((IPEndPoint)lProbe.LocalEndpoint).Port;
            lProbe.Stop();
            return lPort;
        }

        /// <summary>
        /// The filter only needs the request; the descriptor is an empty reflected one.
        /// </summary>
        private static HttpActionContext actionContext(HttpRequestMessage pRequest)
        {
            return new HttpActionContext(new HttpControllerContext { Request = pRequest }, new ReflectedHttpActionDescriptor());
        }

        [Fact]
        public void GeneralSearch_TakesAPhoneNumberBeyondTheIntRangeAsItsKey()
        {
            // 27821234567 is above int.MaxValue (2147483647), so a key parsed as int would
            // overflow. The call has to return null rather than throw.
            Assert.Null(new WEBHOST.WEBController().GeneralSearch(0, "27821234567", 0, 0));
        }

        [Fact]
        public void SelfHost_AnswersAnActionWithJson()
        {
            string lUrl = "http://127.0.0.1:" + freePort();
            // The path is quoted so a space in it stays one argument. The URL is the host's only
            // argument.
            ProcessStartInfo lStart = new ProcessStartInfo("mono", "\"" + typeof(TrustRequestActionFilter).Assembly.Location + "\" " + lUrl)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process lHost = Process.Start(lStart))
            {
                try
                {
                    // Reading the first line blocks until the host reports it is running, so the
                    // request below is not sent too early.
                    Assert.StartsWith("Web Server running on " + lUrl, lHost.StandardOutput.ReadLine());
                    using (HttpClient lClient = new HttpClient())
                    {
                        HttpResponseMessage lResponse = lClient.GetAsync(lUrl + "/SelreDor/WEB/GetServerVersion").Result;
                        Assert.Equal(HttpStatusCode.OK, lResponse.StatusCode);
                        Assert.Equal("application/json", lResponse.Content.Headers.ContentType.MediaType);
                        JObject lVersion = JObject.Parse(lResponse.Content.ReadAsStringAsync().Result);
                        Assert.Equal(typeof(TrustRequestActionFilter).Assembly.GetName().Version.Major, (int)lVersion["_Major"]);
                    }
                    // An empty line on its input asks the host to stop; it gets 20 seconds to
                    // exit.
                    lHost.StandardInput.WriteLine();
                    Assert.True(lHost.WaitForExit(20000));
                }
                finally
                {
                    // The host is killed only if it is still running, so a failed assertion does
                    // not leave it holding the port.
                    if (!lHost.HasExited) lHost.Kill();
                }
            }
        }

        [Fact]
        public void TrustFilter_RefusesRequestsNotFromATrustedEndpoint()
        {
            HttpRequestMessage lNoOrigin = new HttpRequestMessage(HttpMethod.Get, "http://services.example/LordaliaWEB/SelreDor/WEB/GetServerVersion");
            HttpRequestMessage lUntrusted = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1:8085/SelreDor/WEB/GetServerVersion");
            lUntrusted.Headers.Add("Origin", "http://127.0.0.1:8085");
            // A page served from a trusted endpoint sends only its scheme and host as the Origin; that is let through.
            HttpRequestMessage lTrusted = new HttpRequestMessage(HttpMethod.Get, "http://services.example/LordaliaWEB/SelreDor/WEB/GetServerVersion");
            lTrusted.Headers.Add("Origin", "http://services.example");
            foreach (HttpRequestMessage lRequest in new[] { lNoOrigin, lUntrusted, lTrusted })
            {
                HttpActionContext lContext = actionContext(lRequest);
                new TrustRequestActionFilter().OnActionExecuting(lContext);
                // A null Response lets the action run. The request with no Origin and the one
                // whose Origin carries a port both get 401.
                if (lRequest == lTrusted) Assert.Null(lContext.Response);
                else Assert.Equal(HttpStatusCode.Unauthorized, lContext.Response.StatusCode);
            }
        }

        [Fact]
        public void ReloadCache_ResetsTheServerCachesAndOnlyDataChangesResetTheDataService()
        {
            int lPort = freePort();
            string lAddress = "http://127.0.0.1:" + lPort + "/SelreDor";
            WebHostCacheServer lServer = new WebHostCacheServer();
            ServiceHost lHost = new ServiceHost(lServer, new Uri(lAddress));
            lHost.AddServiceEndpoint(typeof(IWebHostCacheServer), new BasicHttpBinding(), "");
            lHost.Open();
            try
            {
                SdlDB.DBServer = new SelreDorClient(new BasicHttpBinding(), new EndpointAddress(lAddress));
                SdlDB.Active = true;
                // The private field is read directly, so the check does not go through the Taxes
                // property.
                FieldInfo lTaxes = typeof(BelraBex.SdlCache).GetField("mTaxes", BindingFlags.NonPublic | BindingFlags.Static);
                string lWeb = "http://127.0.0.1:" + lPort + "/SelreDor/web/";

                // A non-null list makes the clearing below observable.
                BelraBex.SdlCache.Taxes = new List<BelraBex.Structs.TaxInfo>();
                // A read still clears the server caches but does not reset the data service.
                ReloadCacheActionFilterEvents.ReloadCache(new HttpRequestMessage(HttpMethod.Get, lWeb + "GetServerVersion"));
                Assert.Null(lTaxes.GetValue(null));
                Assert.Equal(0, lServer.Resets);

                // A reservation save is a POST, but it still leaves the data service alone.
                ReloadCacheActionFilterEvents.ReloadCache(new HttpRequestMessage(HttpMethod.Post, lWeb + "SaveReservation?pActiveUserID=1"));
                Assert.Equal(0, lServer.Resets);

                ReloadCacheActionFilterEvents.ReloadCache(new HttpRequestMessage(HttpMethod.Post, lWeb + "SaveUser"));
                Assert.Equal(1, lServer.Resets);
            }
            finally
            {
                lHost.Close();
                // These data service settings are static. They are put back so later tests do not
                // reach a closed host.
                SdlDB.DBServer = null;
                SdlDB.Active = false;
            }
        }
    }
}
