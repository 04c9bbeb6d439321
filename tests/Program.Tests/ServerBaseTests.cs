/*
 * Checks, without a database, the SBase helpers that turn values into SQL literals and parameter
 * values and read typed columns, along with its message lookup, typed settings file, log writing
 * and web requests. It also checks the LANREVO rules for package extras, spreading a bundle over
 * months, channel upload horizons, rule text, time stamps and the merging of closed rules. Rows
 * are built in memory as one-column DataTables, and the settings file and the web server exist
 * only on this machine and only for the test. Dates in the rule tests are offsets from today, so
 * they stay in range on any run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using LANREVO;
using SBase;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The server base's rules that run without a database: SBase's SQL literals and reader
    /// helpers, its messages, settings file and web requests, and LANREVO's rate and date rules.
    /// </summary>
    public class ServerBaseTests
    {
        #region SBase: SQL text and parameter values

        [Fact]
        public void SqlLiterals_QuoteTextAndWriteUnsetIdsAsNull()
        {
            // A quote inside the text is doubled, so O'Brien stays one literal; booleans are
            // written as 1 and 0.
            Assert.Equal("'O''Brien'", Utils.SQLString("O'Brien", false));
            Assert.Equal("1", Utils.SQLBoolean(true));
            Assert.Equal("0", Utils.SQLBoolean(false));
            // -1 marks an unset id and becomes NULL, while 0 is a real id and stays 0. The
            // parameter form gives DBNull.Value for -1 and the id itself otherwise.
            Assert.Equal("NULL", Utils.SQLSetIdStr(-1));
            Assert.Equal("0", Utils.SQLSetIdStr(0));
            Assert.Equal("42", Utils.SQLSetIdStr(42));
            Assert.Equal(DBNull.Value, Utils.SQLSetIdParm(-1));
            Assert.Equal(7, Utils.SQLSetIdParm(7));
        }

        [Fact]
        public void SqlLiterals_EmptyTextIsNullOnlyWhereNullIsAllowed()
        {
            // Empty text becomes NULL only when the second argument allows it. With false, or with
            // the one-argument overload, null becomes an empty quoted literal. The parameter form
            // likewise gives DBNull.Value or an empty string.
            Assert.Equal("NULL", Utils.SQLString("", true));
            Assert.Equal("''", Utils.SQLString(null, false));
            Assert.Equal("''", Utils.SQLString(null));
            Assert.Equal(DBNull.Value, Utils.SQLStringPar("", true));
            Assert.Equal(string.Empty, Utils.SQLStringPar(null, false));
        }

        #endregion

        #region SBase: reading rows

        /// <summary>
        /// Builds a reader already positioned on a single row whose only column, C, has the given
        /// type, so each helper can read column 0 without calling Read. A null value is stored as
        /// DBNull.Value, which is what the helpers see for a SQL NULL.
        /// </summary>
        private static DataTableReader OneRow(object pValue, Type pType)
        {
            DataTable lTable = new DataTable();
            lTable.Columns.Add("C", pType);
            lTable.Rows.Add(pValue ?? DBNull.Value);
            DataTableReader lReader = lTable.CreateDataReader();
            lReader.Read();
            return lReader;
        }

        [Fact]
        public void ReaderHelpers_ReadColumnValues()
        {
            Guid lGuid = Guid.NewGuid();
            Assert.Equal(12, Utils.SQLGetId(OneRow(12, typeof(int)), 0));
            Assert.Equal("abc", Utils.SQLGetString(OneRow("abc", typeof(string)), 0));
            Assert.Equal(12.5m, Utils.SQLGetDecimal(OneRow(12.5m, typeof(decimal)), 0));
            Assert.Equal(new DateTime(2024, 3, 1), Utils.SQLGetDateTime(OneRow(new DateTime(2024, 3, 1), typeof(DateTime)), 0));
            Assert.True(Utils.SQLGetBoolean(OneRow(true, typeof(bool)), 0));
            Assert.Equal(lGuid, Utils.SQLGetGuid(OneRow(lGuid, typeof(Guid)), 0));
            Assert.Equal(123456789012L, Utils.SQLGetLongId(OneRow(123456789012L, typeof(long)), 0));
            // The last argument caps the length: abcdef read with a maximum of 3 gives abc.
            Assert.Equal("abc", Utils.SQLGetStringMax(OneRow("abcdef", typeof(string)), 0, 3));
            // SQLGetDouble takes a plain object rather than a reader, so the decimal 2.5 converts
            // to 2.5d.
            Assert.Equal(2.5d, Utils.SQLGetDouble(2.5m));
        }

        [Fact]
        public void ReaderHelpers_NullColumnsGiveTheUnsetValues()
        {
            // Each NULL reads as its type's unset value: -1 for an id, though SQLGetZeroId gives
            // 0; an empty string, unless a default such as Guest is passed; 0; DateTime.MinValue;
            // false; and Guid.Empty.
            Assert.Equal(-1, Utils.SQLGetId(OneRow(null, typeof(int)), 0));
            Assert.Equal(0, Utils.SQLGetZeroId(OneRow(null, typeof(int)), 0));
            Assert.Equal(string.Empty, Utils.SQLGetString(OneRow(null, typeof(string)), 0));
            Assert.Equal("Guest", Utils.SQLGetString(OneRow(null, typeof(string)), 0, "Guest"));
            Assert.Equal(0m, Utils.SQLGetDecimal(OneRow(null, typeof(decimal)), 0));
            Assert.Equal(DateTime.MinValue, Utils.SQLGetDateTime(OneRow(null, typeof(DateTime)), 0));
            Assert.False(Utils.SQLGetBoolean(OneRow(null, typeof(bool)), 0));
            Assert.Equal(Guid.Empty, Utils.SQLGetGuid(OneRow(null, typeof(Guid)), 0));
            // The object forms follow the same rule for a bare DBNull.Value.
            Assert.Equal(-1, Utils.SQLObjectGetId(DBNull.Value));
            Assert.Equal(0d, Utils.SQLGetDouble(DBNull.Value));
        }

        [Fact]
        public void Connection_WithoutTheSettingIsRefusedWithItsName()
        {
            // The test expects no connection string setting in its configuration, so newConnection
            // throws ApplicationException, and the message names the missing setting.
            ApplicationException lEx = Assert.Throws<ApplicationException>(() => Utils.newConnection());
            Assert.Contains(Utils.ConnectionStringName, lEx.Message);
        }

        #endregion

        #region SBase: messages, settings file, log, web requests

        [Fact]
        public void Resources_LookUpMessagesAndPassOtherTextThrough()
        {
            // A known key returns its message. strSelDisplay holds a placeholder that
            // string.Format fills, and the argument's own trailing period gives the double period.
            // Text that is not a key comes back unchanged.
            Assert.Equal("Move Booking", SdlResources.GetStringValue("strMoveBooking"));
            Assert.Equal("Please enter the Voucher No..", string.Format(SdlResources.getValue("strSelDisplay"), "Voucher No."));
            Assert.Equal("Rooms are full", SdlResources.getValue("Rooms are full"));
        }

        [Fact]
        public void Config_ReadsPrefixAndTerminalsFromTheSettingsFile()
        {
            // A unique name in the temp folder keeps one run from reading another's file, and the
            // finally block deletes it.
            string lFile = Path.Combine(Path.GetTempPath(), "Lordalia-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(lFile, "<Config><AppSettings><IDPrefix>2</IDPrefix></AppSettings>" +
                "<TerminalSettings><TerminalName> Front </TerminalName><TerminalID>T1</TerminalID><TerminalType>VCS</TerminalType><PortNumber>4001</PortNumber></TerminalSettings></Config>");
            try
            {
                Config lConfig = new Config();
                lConfig.ReadXml(lFile);
                // IDPrefix is present in the file, so its null check is false and it reads back as
                // 2.
                Assert.False(lConfig.AppSettings[0].IsIDPrefixNull());
                Assert.Equal(2, Convert.ToInt32(lConfig.AppSettings[0].IDPrefix));
                Assert.Equal(1, lConfig.TerminalSettings.Count);
                Assert.Equal(4001, lConfig.TerminalSettings[0].PortNumber);
                // The name is stored with its surrounding spaces, so it is trimmed before the
                // comparison.
                Assert.Equal("Front", lConfig.TerminalSettings[0].TerminalName.Trim());
                // TerminalURL is absent from the file, so the typed row reports it as null.
                Assert.True(lConfig.TerminalSettings[0].IsTerminalURLNull());
            }
            finally
            {
                File.Delete(lFile);
            }
        }

        [Fact]
        public void WriteLog_AppendsToTheLogOfItsType()
        {
            // A fresh GUID as the exception message picks out this call's entry among whatever the
            // day's log already holds.
            string lMark = Guid.NewGuid().ToString();
            Utils.WriteLog(new InvalidOperationException(lMark), Utils.LogType.Zapper);
            // The log file lies under LogPath and is named by its type, an underscore and today's
            // date as yyyyMMdd.
            string lFile = Path.Combine(Utils.LogPath, "Zapper_" + DateTime.Today.ToString("yyyyMMdd") + ".log");
            Assert.Contains(lMark, File.ReadAllText(lFile));
        }

        [Fact]
        public void WebRequest_PostsWithBasicAuthAndReadsTheXmlReply()
        {
            // Next has an exclusive upper bound, so the listener's port falls between 20000 and
            // 39999.
            int lPort = new Random().Next(20000, 40000);
            string lAuth = null, lBody = null;
            using (HttpListener lListener = new HttpListener())
            {
                lListener.Prefixes.Add("http://127.0.0.1:" + lPort + "/");
                lListener.Start();
                // The thread answers exactly one request: it keeps the request's Authorization
                // header and body for the asserts and replies with a fixed XML document.
                Thread lServer = new Thread(() =>
                {
                    HttpListenerContext lContext = lListener.GetContext();
                    lAuth = lContext.Request.Headers["Authorization"];
                    lBody = new StreamReader(lContext.Request.InputStream).ReadToEnd();
                    byte[] lReply = Encoding.UTF8.GetBytes("<Redirect><UrlParams><key>PAY_ID</key><value>77</value></UrlParams><RedirectUrl>https://pay</RedirectUrl></Redirect>");
                    lContext.Response.OutputStream.Write(lReply, 0, lReply.Length);
                    lContext.Response.Close();
                });
                lServer.Start();

                string lResponse = WebRequests.DoWebRequest(new WebRequests.RequestStruct
                {
                    URL = "http://127.0.0.1:" + lPort + "/pay",
                    Method = "POST",
                    ContentType = "text/xml",
                    Data = "<Order/>",
                    AuthorizeHeader = true,
                    UserName = "10011",
                    Password = "secret",
                    LogType = Utils.LogType.Library
                });
                // Joining the thread, for up to five seconds, lets the captured header and body be
                // read after the handler has finished.
                lServer.Join(5000);

                // With AuthorizeHeader set, the header must be Basic followed by the base64 of
                // user name, colon and password in UTF-8.
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("10011:secret")), lAuth);
                Assert.Equal("<Order/>", lBody);
                // GetNodes finds the reply's UrlParams elements, and GetSingleNode reads a child's
                // text, giving an empty string when that child is missing.
                System.Xml.XmlNodeList lParams = WebRequests.GetNodes(lResponse, "UrlParams");
                Assert.Equal(1, lParams.Count);
                Assert.Equal("PAY_ID", WebRequests.GetSingleNode(lParams.Item(0), "key"));
                Assert.Equal(string.Empty, WebRequests.GetSingleNode(lParams.Item(0), "missing"));
            }
        }

        [Fact]
        public void WebRequest_WithoutAddressSaysSoInsteadOfCalling()
        {
            // With no URL, the call returns the text URL not Specified instead of making a request
            // or throwing.
            Assert.Equal("URL not Specified", WebRequests.DoWebRequest(new WebRequests.RequestStruct { Method = "GET" }));
        }

        #endregion

        #region LANREVO: rate and date rules

        /// <summary>
        /// Builds one month of rate values for a rate type and product. The 31-day arrays are
        /// indexed by day minus one, only the given day's adult and sharing amounts are set, and
        /// Single stays all zero.
        /// </summary>
        private static SdhRate.RateValues PackageMonth(int pRateType, int pProductID, DateTime pDay, decimal pAdultpp, decimal pSharing)
        {
            SdhRate.RateValues lValues = new SdhRate.RateValues
            {
                mMonth = pDay.Month, mYear = pDay.Year, mRateType = pRateType, mProductID = pProductID,
                mAdultpp = new decimal[31], mSingle = new decimal[31], mSharing = new decimal[31]
            };
            lValues.mAdultpp[pDay.Day - 1] = pAdultpp;
            lValues.mSharing[pDay.Day - 1] = pSharing;
            return lValues;
        }

        [Fact]
        public void PackageExtras_AreTakenOffTheRateAndSentAsAddOns()
        {
            DateTime lDay = new DateTime(2024, 3, 10);
            SdlReservation lRes = new SdlReservation { Adults = 2, RateNameID = 9, DateArrival = lDay, DateDeparture = lDay.AddDays(3) };
            rateInfo lRate = new rateInfo { EffectiveDate = lDay, AmountAfterTax = 500m };

            // The rate has an Adultpp extra of 30 on its effective date: 30 for each of 2 adults
            // is 60, so 500 after tax becomes 440. One add-on records the product, the price per
            // unit, the persons, the 3 nights from arrival to departure and the rate name as its
            // PackageID.
            SdhRate.getExtraProductAmounts(new[] { PackageMonth((int)SdlDB.RateTypeConsts.Adultpp, 31, lDay, 30m, 0m) }, ref lRes, ref lRate);

            Assert.Equal(440m, lRate.AmountAfterTax);
            SdlReservation.AddOn lAddOn = Assert.Single(lRes.AddOns);
            Assert.Equal(31, lAddOn.productID);
            Assert.Equal(30m, lAddOn.price_per_unit);
            Assert.Equal(2, lAddOn.persons);
            Assert.Equal(3, lAddOn.nights);
            Assert.Equal(9, lAddOn.PackageID);
        }

        [Fact]
        public void PackageExtras_SlidingRateUsesTheAdultsBandAndNeverGoesBelowZero()
        {
            DateTime lDay = new DateTime(2024, 3, 10);
            SdlReservation lRes = new SdlReservation { Adults = 2, RateNameID = 9, DateArrival = lDay, DateDeparture = lDay };
            rateInfo lRate = new rateInfo { EffectiveDate = lDay, AmountBeforeTax = 150m };

            // Here the extra is a Sliding rate whose only amount, 100, is in the Sharing column,
            // and it comes off the before-tax amount. The 150 must end at 0, not below it, and a
            // stay whose arrival equals its departure still gives an add-on of one night.
            SdhRate.getExtraProductAmounts(new[] { PackageMonth((int)SdlDB.RateTypeConsts.Sliding, 31, lDay, 0m, 100m) }, ref lRes, ref lRate);

            Assert.Equal(0m, lRate.AmountBeforeTax);
            Assert.Equal(1, Assert.Single(lRes.AddOns).nights);
        }

        [Fact]
        public void AddRate_SpreadsABundleOverTheDaysOfItsMonths()
        {
            SdhRate.RateValues[] lVals = null;
            // Starting from a null array, AddRate creates one RateValues for each month the bundle
            // touches, and its end date is included.
            SdhRate.AddRate(ref lVals, new SdhRate.BundleMessage
            {
                StartDate = new DateTime(2024, 1, 30), EndDate = new DateTime(2024, 2, 2),
                ProductTypeID = 4, VenueID = 1, RateNameID = 9, Single = 80m, Sharing = 120m
            });

            // 30 January to 2 February spans two months. January's indexes 29 and 30, the 30th and
            // 31st, hold Single 80, while index 28 stays 0. February's indexes 0 and 1 hold
            // Sharing 120, while index 2, the 3rd, stays 0.
            Assert.Equal(2, lVals.Length);
            Assert.Equal(1, lVals[0].mMonth);
            Assert.Equal(new[] { 0m, 80m, 80m }, new[] { lVals[0].mSingle[28], lVals[0].mSingle[29], lVals[0].mSingle[30] });
            Assert.Equal(2, lVals[1].mMonth);
            Assert.Equal(new[] { 120m, 120m, 0m }, new[] { lVals[1].mSharing[0], lVals[1].mSharing[1], lVals[1].mSharing[2] });
        }

        [Fact]
        public void MaxDays_FollowTheChannelsUploadHorizon()
        {
            // Two channels have fixed horizons of 445 and 745 days. A third channel gets 16 months
            // less 5 days from today, and any other id, here -1, gets a year less 5 days, so these
            // last two vary with today's date.
            Assert.Equal(445, RateRule.getMaxDays((int)SdlDB.ChannelID.SiteMinder));
            Assert.Equal(745, RateRule.getMaxDays((int)SdlDB.ChannelID.HostelWorld));
            Assert.Equal((DateTime.Today.AddMonths(16).AddDays(-5) - DateTime.Today).Days, RateRule.getMaxDays((int)SdlDB.ChannelID.BookingCom));
            Assert.Equal((DateTime.Today.AddYears(1).AddDays(-5) - DateTime.Today).Days, RateRule.getMaxDays(-1));
        }

        [Fact]
        public void RateRuleText_NamesTheRuleAndItsDates()
        {
            // Month names follow the current culture, so the invariant culture is set to get
            // English names, and the original culture is put back in the finally block.
            CultureInfo lCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                RateRule lRule = new RateRule { Type = SdlDB.RateRuleType.ClosedOnArrival, FromDate = new DateTime(2024, 3, 1), ToDate = new DateTime(2024, 3, 5) };
                // A rule type with no name gives text that starts directly with its date part.
                Assert.Equal("Closed on Arrival from 1 March 2024 to 5 March 2024.", lRule.ToString());
                lRule.Type = (SdlDB.RateRuleType)99;
                Assert.StartsWith(" from 1 March", lRule.ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = lCulture;
            }
        }

        [Fact]
        public void TimeStamp_EndsWithTheMachinesWholeHourOffset()
        {
            string lStamp = RateRule.getTimeStamp();

            // The stamp must be local time to the minute with seconds of 00, followed by a sign
            // and the hours of the UTC offset with minutes of 00.
            Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:00[+-]\d\d:00$", lStamp);
            // yyyy-MM-ddTHH:mm:ss fills indexes 0 to 18, so index 19 is the offset's sign and
            // indexes 20 and 21 are its hours; only the whole hours are compared.
            Assert.Equal(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now) < TimeSpan.Zero ? '-' : '+', lStamp[19]);
            Assert.Equal(Math.Abs(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours), int.Parse(lStamp.Substring(20, 2)));
        }

        /// <summary>
        /// Builds a Closed rule for product type 4, venue 1 and channel 2, with its dates as day
        /// offsets from today. In the asserts below, a value of 1 closes days and 0 opens them, and
        /// pCreatedDaysAgo decides which rule is the newer one.
        /// </summary>
        private static RateRule.Rule ClosedRule(int pRateRuleID, int pValue, int pFromDay, int pToDay, int pCreatedDaysAgo)
        {
            return new RateRule.Rule
            {
                RateRuleID = pRateRuleID, ProductTypeID = 4, VenueID = 1, ChannelID = 2, RuleType = (int)SdlDB.RateRuleType.Closed, RuleValue = pValue,
                FromDate = DateTime.Today.AddDays(pFromDay), ToDate = DateTime.Today.AddDays(pToDay), DateCreated = DateTime.Today.AddDays(-pCreatedDaysAgo)
            };
        }

        [Fact]
        public void ClosedRules_AnOlderRuleOverTheSameDatesAsANewerOpposite_IsDropped()
        {
            // Rule 2, created a day ago, opens days 10 to 15; rule 1, created five days ago,
            // closes the same days.
            List<RateRule.Rule> lRules = new List<RateRule.Rule> { ClosedRule(2, 0, 10, 15, 1), ClosedRule(1, 1, 10, 15, 5) };

            List<SdhRate.BundleMessage> lBlocks = RateRule.bundleClosedRateRules(lRules, DateTime.Today.AddDays(10), DateTime.Today.AddDays(15), 4);

            // bundleClosedRateRules changes the list it is given: only rule 2 is left, and it
            // yields a single open block.
            Assert.Equal(2, Assert.Single(lRules).RateRuleID);
            Assert.False(Assert.Single(lBlocks).Closed);
        }

        [Fact]
        public void ClosedRules_AnOlderRuleEndingInsideANewerOpposite_EndsTheDayBeforeIt()
        {
            // The newer rule opens days 13 to 20, and the older one closes days 10 to 15, so the
            // two overlap on days 13 to 15.
            List<RateRule.Rule> lRules = new List<RateRule.Rule> { ClosedRule(2, 0, 13, 20, 1), ClosedRule(1, 1, 10, 15, 5) };

            List<SdhRate.BundleMessage> lBlocks = RateRule.bundleClosedRateRules(lRules, DateTime.Today.AddDays(10), DateTime.Today.AddDays(20), 4);

            // The older rule stays in the list but now ends on day 12, so one block is closed from
            // day 10 and the next is open from day 13.
            Assert.Equal(DateTime.Today.AddDays(12), lRules[1].ToDate);
            Assert.Equal(new[] { true, false }, lBlocks.ConvertAll(lBlock => lBlock.Closed).ToArray());
            Assert.Equal(DateTime.Today.AddDays(13), lBlocks[1].StartDate);
        }

        #endregion
    }
}
