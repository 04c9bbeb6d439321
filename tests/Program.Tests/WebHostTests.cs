/*
 * Hosts small WCF services on this machine that stand in for the data service's cache reset and
 * for the web service's rate rule, room type, image and product calls, keeping their state in
 * public fields the tests fill and read. withCrs points the server's private static web service
 * client and active venue at such a host through reflection, runs a job, and then restores both.
 * The tests then call WEBController actions, the trust filter and the cache reload, and check both
 * the returned values and what the hosts now hold. One test starts the web host assembly as its
 * own process and queries it over HTTP. Static caches and SdlDB settings changed by a test are
 * reset in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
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
        /// The contract's name and namespace are those of the client contract, so the client's
        /// ResetCache call reaches this operation.
        /// </summary>
        [OperationContract]
        void ResetCache();
    }

    /// <summary>
    /// Single mode makes the test's own object receive every call, so its count can be read
    /// afterwards. Without UseSynchronizationContext, calls run on service threads rather than
    /// being posted to the context of the thread that opened the host.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class WebHostCacheServer : IWebHostCacheServer
    {
        /// <summary>
        /// Counts the ResetCache calls that arrive.
        /// </summary>
        public int Resets;

        public void ResetCache()
        {
            Resets++;
        }
    }

    /// <summary>The web service calls of the channel rate rule and room type jobs, answered on this machine from what it holds.</summary>
    [ServiceContract(Name = "PMS2WEBSoap", Namespace = "http://tempuri.org/")]
    [XmlSerializerFormat]
    public interface IWebHostCrs
    {
        /// <summary>
        /// For WCF to dispatch an incoming call to an operation, the call's SOAP action must equal
        /// that operation's Action. The byte arrays carry BinaryFormatter payloads, written as
        /// serialize below writes them.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/GetVenueChannelRateRules")]
        bool GetVenueChannelRateRules(int pVenueID, int pChannelID, int pPublicRateID, int pCompanyRateID, ref byte[] pData);

        [OperationContract(Action = "http://tempuri.org/DeleteRateRules")]
        bool DeleteRateRules(byte[] pData, bool pDelete);

        [OperationContract(Action = "http://tempuri.org/DownloadRoomTypes")]
        bool DownloadRoomTypes(int pVenueID, ref byte[] pData);

        [OperationContract(Action = "http://tempuri.org/UploadRoomTypeInfo")]
        bool UploadRoomTypeInfo(byte[] pData);

        [OperationContract(Action = "http://tempuri.org/DeleteImageInfo1")]
        bool DeleteImageInfo1(string pTableName, string pFieldName, int pVenueID, int pTagID, string pTagFieldName);

        [OperationContract(Action = "http://tempuri.org/DeleteVenueProducts")]
        bool DeleteVenueProducts(int pVenueID);
    }

    /// <summary>
    /// As with the cache host, a single instance lets the tests fill and read the fields below.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class WebHostCrs : IWebHostCrs
    {
        /// <summary>
        /// The rules held by the web service: GetVenueChannelRateRules filters them, and
        /// DeleteRateRules removes them.
        /// </summary>
        public List<LANREVO.RateRule.Rule> Rules = new List<LANREVO.RateRule.Rule>();
        /// <summary>
        /// A rule id whose delete is refused; the default of 0 matches no rule used here.
        /// </summary>
        public int InUseRuleID;
        public List<LANREVO.SdlRoomType> RoomTypes = new List<LANREVO.SdlRoomType>();
        /// <summary>
        /// When this is set, the download returns bytes that do not deserialize, as a room type
        /// list that cannot be read.
        /// </summary>
        public bool RoomTypesUnreadable;

        private static byte[] serialize(object pValue)
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, pValue);
            return stream.ToArray();
        }

        /// <summary>
        /// Only the channel and the public rate filter the rules; the venue and company rate are
        /// ignored. The result is sent as an array.
        /// </summary>
        public bool GetVenueChannelRateRules(int pVenueID, int pChannelID, int pPublicRateID, int pCompanyRateID, ref byte[] pData)
        {
            pData = serialize(Rules.Where(R => R.ChannelID == pChannelID && R.PublicRateID == pPublicRateID).ToArray());
            return true;
        }

        /// <summary>Deletes the rules sent, or none of them if one is still in use.</summary>
        public bool DeleteRateRules(byte[] pData, bool pDelete)
        {
            // The payload must be a List of Rule, or the cast throws. If any of its ids equals
            // InUseRuleID, nothing is removed and false is returned.
            List<int> ids = ((List<LANREVO.RateRule.Rule>)new BinaryFormatter().Deserialize(new MemoryStream(pData))).Select(R => R.RateRuleID).ToList();
            if (ids.Contains(InUseRuleID))
                return false;
            Rules.RemoveAll(R => ids.Contains(R.RateRuleID));
            return true;
        }

        public bool DownloadRoomTypes(int pVenueID, ref byte[] pData)
        {
            // Only the room types of the requested venue are sent.
            pData = RoomTypesUnreadable ? new byte[] { 1, 2, 3 } : serialize(RoomTypes.Where(RT => RT.VenueID == pVenueID).ToArray());
            return true;
        }

        public bool UploadRoomTypeInfo(byte[] pData)
        {
            LANREVO.SdlRoomType type = (LANREVO.SdlRoomType)new BinaryFormatter().Deserialize(new MemoryStream(pData));
            // An upload replaces the room type with the same venue and product type, so a new one
            // goes to the end of the list, which is where the room type test finds Suite.
            RoomTypes.RemoveAll(RT => RT.VenueID == type.VenueID && RT.ProductTypeID == type.ProductTypeID);
            RoomTypes.Add(type);
            return true;
        }

        // No images are held here, so there is none to delete.
        public bool DeleteImageInfo1(string pTableName, string pFieldName, int pVenueID, int pTagID, string pTagFieldName) { return true; }

        // No products are held here, so their delete is refused, as by a web service that fails.
        public bool DeleteVenueProducts(int pVenueID) { return false; }
    }

    public class WebHostTests
    {
        /// <summary>
        /// Binding port 0 lets the operating system choose an unused port, which is read back
        /// before the probe stops.
        /// </summary>
        private static int freePort()
        {
            TcpListener lProbe = new TcpListener(IPAddress.Loopback, 0);
            lProbe.Start();
            int lPort = ((IPEndPoint)lProbe.LocalEndpoint).Port;
            lProbe.Stop();
            return lPort;
        }

        /// <summary>Runs pJob with the server's web service client pointed at pCrs.</summary>
        private static void withCrs(WebHostCrs pCrs, Action pJob)
        {
            // Hosts pCrs at a free loopback port, which is the address the client proxy below is
            // given.
            string lAddress = "http://127.0.0.1:" + freePort() + "/PMS2WEB";
            ServiceHost lHost = new ServiceHost(pCrs, new Uri(lAddress));
            lHost.AddServiceEndpoint(typeof(IWebHostCrs), new BasicHttpBinding(), "");
            lHost.Open();
            // Both fields are private statics of the server cache, so reflection sets them, and
            // the finally block restores null and -1 so that later tests do not reach this host.
            FieldInfo lClient = typeof(BelraBex.SdlCache).GetField("mPMS2WEB", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo lVenueID = typeof(BelraBex.SdlCache).GetField("mActiveVenueID", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                lClient.SetValue(null, new BelraBex.PMS2WEB.PMS2WEB { Url = lAddress });
                // Venue 1001 is the venue the test data uses.
                lVenueID.SetValue(null, 1001);
                pJob();
            }
            finally
            {
                lClient.SetValue(null, null);
                lVenueID.SetValue(null, -1);
                lHost.Close();
            }
        }

        private static HttpActionContext actionContext(HttpRequestMessage pRequest)
        {
            // A minimal context that holds only the request, which is all the trust filter reads
            // in these tests.
            return new HttpActionContext(new HttpControllerContext { Request = pRequest }, new ReflectedHttpActionDescriptor());
        }

        [Fact]
        public void GeneralSearch_TakesAPhoneNumberBeyondTheIntRangeAsItsKey()
        {
            // 27821234567 is above int.MaxValue, 2147483647, yet the search must take it as its
            // key and return null, not throw.
            Assert.Null(new WEBHOST.WEBController().GeneralSearch(0, "27821234567", 0, 0));
        }

        [Fact]
        public void SelfHost_AnswersAnActionWithJson()
        {
            string lUrl = "http://127.0.0.1:" + freePort();
            // Starts the web host assembly under mono as its own process, passing the base URL.
            // Standard input and output are redirected so the test can read the start line and
            // later ask the host to stop.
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
                    Assert.StartsWith("Web Server running on " + lUrl, lHost.StandardOutput.ReadLine());
                    using (HttpClient lClient = new HttpClient())
                    {
                        // GetServerVersion under /SelreDor/WEB must answer 200 with JSON whose
                        // _Major equals the host assembly's major version.
                        HttpResponseMessage lResponse = lClient.GetAsync(lUrl + "/SelreDor/WEB/GetServerVersion").Result;
                        Assert.Equal(HttpStatusCode.OK, lResponse.StatusCode);
                        Assert.Equal("application/json", lResponse.Content.Headers.ContentType.MediaType);
                        JObject lVersion = JObject.Parse(lResponse.Content.ReadAsStringAsync().Result);
                        Assert.Equal(typeof(TrustRequestActionFilter).Assembly.GetName().Version.Major, (int)lVersion["_Major"]);
                    }
                    // An empty line on standard input makes the host exit; it has 20 seconds, and
                    // the finally block kills it if it is still running.
                    lHost.StandardInput.WriteLine();
                    Assert.True(lHost.WaitForExit(20000));
                }
                finally
                {
                    if (!lHost.HasExited) lHost.Kill();
                }
            }
        }

        [Fact]
        public void TrustFilter_RefusesRequestsNotFromATrustedEndpoint()
        {
            // Three requests: one without an Origin header, one whose Origin is a loopback address
            // and port, and one whose Origin is only the scheme and host of a trusted endpoint.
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
                // The filter leaves Response null for the trusted request only. The other two get
                // 401 set on the context, which stops the action from running.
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
                // The data service client and the Active flag are set so that ReloadCache reaches
                // this host; the finally block clears both.
                SdlDB.DBServer = new SelreDorClient(new BasicHttpBinding(), new EndpointAddress(lAddress));
                SdlDB.Active = true;
                // The private mTaxes field is read through reflection, so the check sees the field
                // itself rather than going through the Taxes property.
                FieldInfo lTaxes = typeof(BelraBex.SdlCache).GetField("mTaxes", BindingFlags.NonPublic | BindingFlags.Static);
                string lWeb = "http://127.0.0.1:" + lPort + "/SelreDor/web/";

                // With Taxes filled first, a GET to GetServerVersion leaves mTaxes null, so the
                // server's caches are reset, while the data service's ResetCache is not called.
                BelraBex.SdlCache.Taxes = new List<BelraBex.Structs.TaxInfo>();
                ReloadCacheActionFilterEvents.ReloadCache(new HttpRequestMessage(HttpMethod.Get, lWeb + "GetServerVersion"));
                Assert.Null(lTaxes.GetValue(null));
                Assert.Equal(0, lServer.Resets);

                // A POST to SaveReservation does not call ResetCache either.
                ReloadCacheActionFilterEvents.ReloadCache(new HttpRequestMessage(HttpMethod.Post, lWeb + "SaveReservation?pActiveUserID=1"));
                Assert.Equal(0, lServer.Resets);

                // A POST to SaveUser calls ResetCache once.
                ReloadCacheActionFilterEvents.ReloadCache(new HttpRequestMessage(HttpMethod.Post, lWeb + "SaveUser"));
                Assert.Equal(1, lServer.Resets);
            }
            finally
            {
                lHost.Close();
                SdlDB.DBServer = null;
                SdlDB.Active = false;
            }
        }

        [Fact]
        public void DeActivateRateRules_ReportsRulesTheWebServiceDidNotDeleteAsNotDone()
        {
            // The web service holds rules 5 and 6 on channel 1 and public rate 3, and it refuses
            // any delete that includes rule 6.
            WebHostCrs lCrs = new WebHostCrs { InUseRuleID = 6 };
            lCrs.Rules.Add(new LANREVO.RateRule.Rule { RateRuleID = 5, ChannelID = 1, PublicRateID = 3 });
            lCrs.Rules.Add(new LANREVO.RateRule.Rule { RateRuleID = 6, ChannelID = 1, PublicRateID = 3 });
            withCrs(lCrs, () =>
            {
                WEBHOST.WEBController lController = new WEBHOST.WEBController();
                Assert.True(lController.DeActivateRateRules(new List<int> { 5 }, 3, 0, 1001, 1, 1));
                // Deactivating rule 6 reports false because the web service refused the delete,
                // and rule 6 is the only rule left.
                Assert.False(lController.DeActivateRateRules(new List<int> { 6 }, 3, 0, 1001, 1, 1));
                Assert.Equal(new[] { 6 }, lCrs.Rules.Select(R => R.RateRuleID));
            });
        }

        [Fact]
        public void UploadLordaliaChannelRoomTypes_UploadsARoomTypeNotYetOnTheWebAsANewOne()
        {
            WebHostCrs lCrs = new WebHostCrs();
            // The web already holds Double, product type 1, for venue 1001. The server's caches
            // hold one venue, one product and product type 2, named Suite, which is not on the
            // web.
            lCrs.RoomTypes.Add(new LANREVO.SdlRoomType { VenueID = 1001, ProductTypeID = 1, ProductTypeName = "Double" });
            BelraBex.SdlCache.Venues = new List<BelraBex.SdlVenueInfo> { new BelraBex.SdlVenueInfo() };
            BelraBex.SdlCache.Products = new List<BelraBex.SdhProduct> { new BelraBex.SdhProduct(2, 20) };
            BelraBex.SdlCache.ProductTypes = new List<BelraBex.SdhProductType> { new BelraBex.SdhProductType { ProductTypeID = 2, Name = "Suite" } };
            try
            {
                withCrs(lCrs, () =>
                {
                    var lSuite = new BelraBex.ChannelManagement.ChannelManagementLordalia.RoomTypeDetails { ProductTypeID = 2, RoomCount = 1, MaxGuests = 3 };
                    // A web list that cannot be read uploads nothing, not every room type as new.
                    lCrs.RoomTypesUnreadable = true;
                    // When the web list cannot be deserialized, the upload throws and the web list
                    // is left as it was.
                    Assert.ThrowsAny<Exception>(() => new WEBHOST.WEBController().UploadLordaliaChannelRoomTypes(new List<BelraBex.ChannelManagement.ChannelManagementLordalia.RoomTypeDetails> { lSuite }, 1001, 1));
                    Assert.Equal(new[] { "Double" }, lCrs.RoomTypes.Select(RT => RT.ProductTypeName));
                    lCrs.RoomTypesUnreadable = false;
                    // The room type's own record is saved after the upload, and that needs the database.
                    Exception lError = Assert.ThrowsAny<Exception>(() => new WEBHOST.WEBController().UploadLordaliaChannelRoomTypes(new List<BelraBex.ChannelManagement.ChannelManagementLordalia.RoomTypeDetails> { lSuite }, 1001, 1));
                    // This failure comes after the upload, so its inner exception is an
                    // ApplicationException, and by then Suite is on the web with a MaxPax of 3,
                    // taken from MaxGuests.
                    Assert.IsType<ApplicationException>(lError.InnerException);
                    Assert.Equal(new[] { "Double", "Suite" }, lCrs.RoomTypes.Select(RT => RT.ProductTypeName));
                    Assert.Equal(3, lCrs.RoomTypes[1].MaxPax);
                });
            }
            finally
            {
                // These caches are static, so they are cleared for the other tests.
                BelraBex.SdlCache.Venues = null;
                BelraBex.SdlCache.Products = null;
                BelraBex.SdlCache.ProductTypes = null;
            }
        }

        [Fact]
        public void UploadLordaliaChannelExtraProducts_ReportsAFailedDeleteOfTheWebsProducts()
        {
            withCrs(new WebHostCrs(), () =>
            {
                var lExtra = new BelraBex.ChannelManagement.ChannelManagementLordalia.ExtraProductDetails { ProductID = 2 };
                // The web service refuses DeleteVenueProducts, so the extra product upload must
                // finish with false.
                Assert.False(new WEBHOST.WEBController().UploadLordaliaChannelExtraProducts(new List<BelraBex.ChannelManagement.ChannelManagementLordalia.ExtraProductDetails> { lExtra }, 1001, 1).Result);
            });
        }
    }
}
