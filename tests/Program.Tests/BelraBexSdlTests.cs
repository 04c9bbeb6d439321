/*
 * Checks BelraBex rules that run without SQL Server: report favourites, SdlCache rounding, stay
 * dates and SQL text, venue rules, room-type mapping, a Zapper QR-code request, JSON output and
 * the accounting exports. Tests whose code reads the venue list set SdlCache.Venues to venues
 * built in memory and reset it in a finally block. The Zapper test also answers its requests with
 * a local HTTP listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using BelraBex;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Rules of the BelraBex Sdl*/S*-Z* files that run without SQL Server.
    /// </summary>
    public class BelraBexSdlTests
    {
        [Fact]
        public void ReportFavorites_AddKeepsOneCopyAndRemoveTakesOnlyThatReport()
        {
            Structs.ReportStruct favorites = new Structs.ReportStruct();
            favorites.AddReport(3);
            favorites.AddReport(7);
            // Adding 3 again keeps a single copy and the order 3, 7.
            favorites.AddReport(3);
            Assert.Equal(new List<int> { 3, 7 }, favorites.mReports);

            favorites.RemoveReport(3);
            Assert.Equal(new List<int> { 7 }, favorites.mReports);

            favorites.RemoveReport(8);
            Assert.Equal(new List<int> { 7 }, favorites.mReports);

            // Removing the last report leaves mReports null, not an empty list.
            favorites.RemoveReport(7);
            Assert.Null(favorites.mReports);
        }

        [Fact]
        public void RoundToNearest_TenthRoundsHalfAwayWholeRoundsToEven()
        {
            // Tenth takes the midpoint 12.35 up to 12.4, away from zero, while Whole takes
            // midpoints to the even neighbour: 2.5 to 2 and 3.5 to 4.
            Assert.Equal(12.4m, SdlCache.RoundToNearest(12.35m, Enums.RoundOption.Tenth));
            Assert.Equal(2m, SdlCache.RoundToNearest(2.5m, Enums.RoundOption.Whole));
            Assert.Equal(4m, SdlCache.RoundToNearest(3.5m, Enums.RoundOption.Whole));
            Assert.Equal(12.35m, SdlCache.RoundToNearest(12.35m, Enums.RoundOption.None));
        }

        [Fact]
        public void GetDates_ListsTheNightsOfAStay()
        {
            DateTime arrive = new DateTime(2026, 3, 1, 14, 0, 0);
            DateTime depart = new DateTime(2026, 3, 4, 10, 0, 0);

            // From 14:00 on the 1st to 10:00 on the 4th gives three nights, the 1st to the 3rd,
            // each keeping the arrival's time of day; the departure day is not among them.
            List<DateTime> nights = SdlCache.GetDates(arrive, depart, false);

            Assert.Equal(new[] { arrive, arrive.AddDays(1), arrive.AddDays(2) }, nights);
        }

        [Fact]
        public void GetDates_ConferenceRoomCountsTheLastDayAndAShortStayGivesTheArrival()
        {
            DateTime arrive = new DateTime(2026, 3, 1);

            // For a conference room the last day counts too, so a one-day span gives two dates; a
            // stay of no length, or one ending before it starts, gives the arrival alone.
            Assert.Equal(2, SdlCache.GetDates(arrive, arrive.AddDays(1), true).Count);
            Assert.Equal(new[] { arrive }, SdlCache.GetDates(arrive, arrive, false));
            Assert.Equal(new[] { arrive }, SdlCache.GetDates(arrive, arrive.AddDays(-2), false));
        }

        [Fact]
        public void GetAltCurr_ConvertsOnlyWithAPositiveRate()
        {
            // A positive rate multiplies, 2469 × 0.5 = 1234.5, written as symbol, space, grouped
            // digits and two decimals; a rate of 0 leaves the amount unconverted.
            Assert.Equal("$ 1,234.50", SdlCache.GetAltCurr(2469m, 0.5m, true, "$"));
            Assert.Equal("$ 10.00", SdlCache.GetAltCurr(10m, 0m, true, "$"));
        }

        [Fact]
        public void SharedTables_AreTheContactDatabaseTables()
        {
            Assert.True(SdlCache.IsSharedTable("SdContacts"));
            Assert.True(SdlCache.IsSharedTable("[Contacts].[dbo].[SlCountries]"));
            Assert.False(SdlCache.IsSharedTable("SdReservations"));
        }

        [Fact]
        public void IsDepositString_PrefixesEveryColumn()
        {
            // A deposit row has a payment type and an effective day after its created day;
            // DATEADD(dd, DATEDIFF(dd, 0, x), 0) drops the time so that only days compare. The
            // alias goes before every column, and without one the columns stand bare.
            Assert.Equal("T.PaymentTypeID IS NOT NULL AND DATEADD(dd, DATEDIFF(dd, 0, T.DateEffective), 0)>DATEADD(dd, DATEDIFF(dd, 0, T.DateCreated), 0)",
                SdlCache.GetIsDepositString("T"));
            Assert.StartsWith("PaymentTypeID IS NOT NULL", SdlCache.GetIsDepositString());
        }

        [Fact]
        public void AutomateTransactions_ACheckedOutOrCancelledBookingGetsNone()
        {
            SdlVenueInfo venue = new SdlVenueInfo();
            venue.AutomateTrans = Enums.AutomateTransConsts.Always;

            // A reservation's constructor reads the active venue from the database; the rule needs only its status.
            foreach (Enums.ReservationStatus status in new[] { Enums.ReservationStatus.CheckedOut, Enums.ReservationStatus.Cancelled })
            {
                // GetUninitializedObject creates the object without running any constructor, so
                // only ReservationStatusID, set next, has a value.
                SdhReservation res = (SdhReservation)FormatterServices.GetUninitializedObject(typeof(SdhReservation));
                res.ReservationStatusID = (int)status;
                Assert.Equal(Enums.AutomateTransConsts.None, venue.AutomateTransactions(res));
            }
        }

        [Fact]
        public void WebRoomType_MapsTheRoomTypeWithItsListsBothWays()
        {
            LANREVO.SdlRoomType roomType = new LANREVO.SdlRoomType { RoomTypeID = 6, VenueID = 2, BookingComRoomCode = "DBL", MaxPax = 3 };
            roomType.BedSetups = null;
            roomType.Facilities = new List<LANREVO.SdlRoomType.RoomTypeFacility>
            {
                new LANREVO.SdlRoomType.RoomTypeFacility { RoomTypeFacilityID = 1, BookingComFacilityID = 11, Description = "Balcony" }
            };

            WebRoomType web = WebRoomType.Map(roomType);

            Assert.Empty(web.BedSetups);
            Assert.Equal("Balcony", Assert.Single(web.Facilities).Description);
            Assert.Equal(new object[] { 6, 2, "DBL", 3 }, new object[] { web.RoomTypeID, web.VenueID, web.BookingComRoomCode, web.MaxPax });

            web.BedSetups.Add(new WebRoomType.RoomTypeBedSetup { BedSetupID = 4, Pax = 2, Description = "Queen" });
            // Mapping back keeps the bed setup added on the web side and the facility's
            // BookingComFacilityID.
            LANREVO.SdlRoomType back = WebRoomType.Map(web);

            Assert.Equal(4, Assert.Single(back.BedSetups).BedSetupID);
            Assert.Equal(11, Assert.Single(back.Facilities).BookingComFacilityID);
            Assert.Equal("DBL", back.BookingComRoomCode);
        }

        [Fact]
        public void ZapperQRCode_ReachesTheGatewayOnItsPort()
        {
            // Random.Next excludes its upper bound, so the port lies from 20000 to 39999.
            int lPort = new Random().Next(20000, 40000);
            List<string> lPaths = new List<string>();
            // The private static mVenues is read by reflection so that its value can be put back
            // in the finally block after Venues is replaced by one venue pointing at the loopback
            // listener.
            FieldInfo lVenues = typeof(SdlCache).GetField("mVenues", BindingFlags.NonPublic | BindingFlags.Static);
            object lOldVenues = lVenues.GetValue(null);
            SdlCache.Venues = new List<SdlVenueInfo> { new SdlVenueInfo { ZapperIP = "127.0.0.1", ZapperPort = lPort } };
            try
            {
                using (HttpListener lListener = new HttpListener())
                {
                    lListener.Prefixes.Add("http://127.0.0.1:" + lPort + "/");
                    lListener.Start();
                    // The server thread records each request's path and answers with the same JSON
                    // holding a base64Code; GetContext throws once the using block disposes the
                    // listener, and the catch lets the thread end.
                    Thread lServer = new Thread(() =>
                    {
                        try
                        {
                            while (true)
                            {
                                HttpListenerContext lContext = lListener.GetContext();
                                lPaths.Add(lContext.Request.Url.AbsolutePath);
                                byte[] lReply = Encoding.UTF8.GetBytes("{\"base64Code\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes("RES_5")) + "\"}");
                                lContext.Response.OutputStream.Write(lReply, 0, lReply.Length);
                                lContext.Response.Close();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    });
                    lServer.IsBackground = true;
                    lServer.Start();

                    SdhTransaction lTran = new SdhTransaction { ReservationID = 5, Comments = "Dinner", Quantity = 1, UnitPrice = 10m };
                    // The last argument, 7, is the site ID that appears in every request path.
                    System.Drawing.Image lCode = SuhZapperInterFace.GetZapperQRCode(new List<SdhTransaction> { lTran }, 10m, 7);

                    // The requests must arrive in this order: reset the invoice, add the line,
                    // then send the total.
                    Assert.Equal(new[] { "/v1/sites/7/invoice/reset", "/v1/sites/7/invoice/line", "/v1/sites/7/invoice/total" }, lPaths);
                    Assert.NotNull(lCode);
                }
            }
            finally
            {
                lVenues.SetValue(null, lOldVenues);
            }
        }

        [Fact]
        public void ConvertJsonToString_WritesCompactJsonWithoutNulls()
        {
            // The output has no spaces or line breaks, the null property is left out, and the
            // decimal 25.5 is written as a plain number.
            Assert.Equal("{\"amount\":25.5}", SdlCache.ConvertJsonToString(new { amount = 25.5m, reference = (string)null }));
        }

        [Fact]
        public void AccountingSummarySalesExport_WritesEachTaxRateOfAGLCode()
        {
            string folder = Path.Combine(Path.GetTempPath(), "SalesExport" + Guid.NewGuid().ToString("N"));
            SdlVenueInfo venue = new SdlVenueInfo();
            venue.ExportPath = folder + "\\";
            venue.PastelDebtorControlAccount = "8400";
            SdlCache.Venues = new List<SdlVenueInfo> { venue };
            try
            {
                List<Structs.AccountingTransStruct> sales = new List<Structs.AccountingTransStruct>
                {
                    new Structs.AccountingTransStruct { GLCode = "1000", GLDescription = "Sales", Amount = 115m, TaxAmount = 15m, TaxPercentage = 15 },
                    new Structs.AccountingTransStruct { GLCode = "1000", GLDescription = "Sales", Amount = 40m, TaxAmount = 0m, TaxPercentage = 0 }
                };

                Assert.True(new SdlPastelExport().AccountingSummarySalesExport(sales, new DateTime(2026, 3, 1)));

                string[] lines = File.ReadAllLines(Assert.Single(Directory.GetFiles(folder)));
                // The two sales share GL code 1000 at tax rates of 15 and 0 percent and stay on
                // separate lines. The file holds a first line not checked here, then one line per
                // rate, with amounts that include tax, as 115 shows.
                Assert.Equal(3, lines.Length);
                Assert.EndsWith("\"115.00\"", lines[1]);
                Assert.EndsWith("\"40.00\"", lines[2]);
            }
            finally
            {
                SdlCache.Venues = null;
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UpdateAccountingData_KeepsAnEscapedQuoteInAWrappedValue()
        {
            // The string value holds escaped double quotes; the call must still succeed and give
            // an empty message.
            JObject data = JObject.Parse("{\"pAccountingData\":{\"Reference\":\"The \\\"Oak\\\" Room\"}}");
            string message;

            Assert.True(SdlAccountingExports.UpdateAccountingData(data, out message));
            Assert.Equal(string.Empty, message);
        }
    }
}
