/*
 * Serves an administration area through static methods: it checks logins, lists venues with their
 * per-integrator credentials and room-code gaps, saves integrator credentials and venue-channel
 * links sent as JSON arrays, and triggers availability resets and booking callbacks. Many methods
 * open their own connection from SdlDB.newConnection and read columns by index, so a SELECT's
 * column order and the reader indexes must change together. The deposit report runs in two steps:
 * loadOnlineReservations first stamps missing terminal and commission values, then reads and
 * prices each row, and LoadDeposits walks that ordered list to write grouped HTML with venue,
 * channel and grand totals. Integrator names arrive as strings and are matched against the
 * Integrators constants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANREVO
{
    /// <summary>
    /// Every member is static, so callers use the class directly and never need an instance.
    /// </summary>
    [Serializable]
    public class SRS
    {
        #region Constants

        /// <summary>
        /// These texts are the keys that the switches in SaveAuthorisedIntegrators,
        /// getIntegratorChannelID and ResetAvail compare against, so changing a value changes which
        /// branch a caller's name reaches.
        /// </summary>
        private struct Integrators
        {
            /// <summary>
            /// The value differs from the identifier, so callers must send this full text, not the
            /// short constant name.
            /// </summary>
            public const string In1 = "In1 Solutions";
            public const string eRes = "eRes";
            public const string Staah = "Staah";
            public const string SiteMinder = "SiteMinder";
            /// <summary>
            /// Callers must send this exact text with its dot; a name spelled like the identifier
            /// matches no case.
            /// </summary>
            public const string BookingCom = "Booking.com";
            /// <summary>
            /// The value differs from the identifier, so a caller sending the short name reaches
            /// each switch's default branch.
            /// </summary>
            public const string NBridge = "NightsBridge";
            public const string Expedia = "Expedia";
            public const string TripAdvisor = "TripAdvisor";
            public const string Agoda = "Agoda";
            public const string Sabre = "Sabre";
            public const string MyAllocator = "MyAllocator";
            public const string HostelWorld = "HostelWorld";
        }

        #endregion

        #region Structure

        /// <summary>
        /// One priced row of the monthly deposit report. loadOnlineReservations fills it and
        /// LoadDeposits renders it. Because it is a struct, the list holds copies, so changing a
        /// local variable after Add does not change the stored row.
        /// </summary>
        private struct OnlineDeposits
        {
            /// <summary>
            /// False when the room row is flagged as non-accommodation; LoadDeposits then leaves
            /// the arrival and departure cells blank. A null flag in the database is read as true.
            /// </summary>
            public bool IsAccommodation;
            public string VenueName;
            public string ChannelName;
            public DateTime DateCreated;
            public DateTime DateArrival;
            public DateTime DateDeparture;
            /// <summary>
            /// Title, first name and last name joined with spaces inside the SQL query.
            /// </summary>
            public string Guest;
            /// <summary>
            /// Taken from BookedByName and replaced by ChannelName when it is blank or contains
            /// GUEST. LoadDeposits shows the commission cells only when this equals ChannelName,
            /// ignoring case and outer spaces.
            /// </summary>
            public string Company;
            public string WebResNumber;
            /// <summary>
            /// Filled from TempReservation.VCSRefNum.
            /// </summary>
            public string MerchantRef;
            public string IntegratorName;
            public decimal DepositTotal;
            public decimal AccommodationTotal;
            /// <summary>
            /// Either AccommodationTotal times the stored percentage, or the stored flat amount
            /// when the percentage is zero or null.
            /// </summary>
            public decimal LordaliaCommission;
            /// <summary>
            /// Equals the commission when the payment path leaves the money with the venue;
            /// otherwise it stays zero.
            /// </summary>
            public decimal InvoiceClient;
            /// <summary>
            /// Deposit minus commission when the money was collected through the live ePay id or a
            /// matching terminal; otherwise zero.
            /// </summary>
            public decimal PayClient;
            /// <summary>
            /// The VAT contained in the commission. The commission is treated as VAT-inclusive, so
            /// this is a fraction of it rather than an amount added on top.
            /// </summary>
            public decimal VatOnComm;
            /// <summary>
            /// Percentage of the deposit plus a fixed 0.50, charged only on the collected-payment
            /// paths and only when the deposit is non-zero.
            /// </summary>
            public decimal BankFees;
            /// <summary>
            /// Commission minus its VAT minus bank fees, so it can go below zero when fees exceed
            /// the commission net of VAT.
            /// </summary>
            public decimal GrossCommission;
        }

        /// <summary>
        /// Reservation header plus room dates, read from TempReservation joined to TempRoom.
        /// GetReservationDetails and GetUnSavedReservations return it, and GetVCSTransaction reads
        /// its TerminalID and VCSRefNum.
        /// </summary>
        public struct UnsavedReservations
        {
            public string VenueName;
            public string GuestName;
            public string VCSRefNum;
            public DateTime Created;
            /// <summary>
            /// Key shared by TempReservation and TempRoom in the join.
            /// </summary>
            public int BookID;
            public int VenueID;
            /// <summary>
            /// Copied from VCSTerminal; GetVCSTransaction sends it as the terminal id of the
            /// transaction lookup.
            /// </summary>
            public string TerminalID;
            /// <summary>
            /// False both when the column is false and when it is null.
            /// </summary>
            public bool IsActivity;
            /// <summary>
            /// Comes from the joined TempRoom row. When a booking has several rooms, whichever row
            /// is read last sets this value.
            /// </summary>
            public DateTime Arrival;
            public DateTime Departure;
        }

        #endregion

        /// <summary>
        /// LoginAuthenticate user
        /// </summary>
        /// <returns>
        /// 
        /// No user		    - ERROR 
        /// Not Admin user	- UserType=0 integrators
        /// 				- UserType=4 corporate
        /// Admin user		- UserType=2 Manager
        ///                 - UserType=3 admin  
        ///                 - UserType=5 Integrators admin
        ///                 
        /// </returns>
        public static string LoginAuthenticate(string pUsername, string pPassword)
        {
            // Empty input is rejected before any database lookup, and the caller gets the same
            // ERROR token as for wrong credentials.
            if (string.IsNullOrEmpty(pUsername) || string.IsNullOrEmpty(pPassword))
            {
                return "ERROR";
            }

            // A positive id means the username and password matched; zero or a negative id falls
            // through to the final ERROR.
            int userId = SdlUsers.getUserID(pUsername, pPassword);
            if (userId > 0)
            {
                // getUser is called only after getUserID returned a positive id.
                SdlUser user = SdlUsers.getUser(userId);
                // Type 5 is accepted only when it is tied to an integrator that has a name, and
                // its reply gets two extra fields.
                if (user.UserType == 5)
                {
                    // A type-5 user with no positive IntegratorID is refused.
                    if (user.IntegratorID <= 0)
                    {
                        return "ERROR";
                    }

                    // check if integrator is linked
                    SdlIntegrator integrator = SdlIntegrators.getIntegrator(user.IntegratorID);
                    // An integrator lookup that yields no name counts as not linked, and the login
                    // fails.
                    if (string.IsNullOrEmpty(integrator.Name))
                    {
                        return "ERROR";
                    }

                    // The JSON is assembled by string formatting; the doubled braces produce
                    // literal braces. Example: user 7, name Ann, type 5, integrator 3 named X
                    // gives
                    // {"UserID":"7","Name":"Ann","Type":"5","IntegratorID":"3","IntegratorName":"X"}.
                    return string.Format("{{\"UserID\":\"{0}\",\"Name\":\"{1}\",\"Type\":\"{2}\",\"IntegratorID\":\"{3}\",\"IntegratorName\":\"{4}\"}}", user.UserID, user.DisplayName, user.UserType, user.IntegratorID, integrator.Name);
                }
                // Only types 0 and 4 get the short three-field reply. Any other type, including 2
                // and 3 from the summary, ends at ERROR.
                if (user.UserType == 0 || user.UserType == 4)
                {
                    return string.Format("{{\"UserID\":\"{0}\",\"Name\":\"{1}\",\"Type\":\"{2}\"}}", user.UserID, user.DisplayName, user.UserType);
                }
            }
            // Reached for an unknown user and for any user type not accepted above.
            return "ERROR";
        }

        /// <summary>
        /// Load Venues that can be changed
        /// </summary>
        /// <returns>list contain -> pVenueID, pVenueName, pIn1UserName, pIn1Password, pStaahUserName, pStaahPassword, pSiteMinderUserName, pSiteMinderPassword, pSiteMinderServiceURL, pEResUserName, pEResPassword, pEResServiceURL, pAuthorised</returns>
        public static List<object> LoadAuthoriseIntegratorsTable(int pIntegratorID = -1)
        {
            List<object> list = new List<object>();
            string where = string.Empty;
            // With a positive integrator id, only venues linked through SdVenueChannels to a
            // channel of that integrator are loaded. Otherwise the empty filter loads every API
            // venue.
            if (pIntegratorID > 0)
            {
                where = " WHERE VenueID IN (SELECT VenueID FROM SdVenueChannels (NOLOCK) WHERE ChannelID in (SELECT ChannelID FROM SdChannels (NOLOCK) WHERE IntegratorID =" + pIntegratorID.ToString() + "))";
            }
            // The filter text is passed to loadAPIVenues as part of its query.
            List<SdlVenues.APIVenue> venues = SdlVenues.loadAPIVenues(where);
            // With no venues the result is a one-element list holding the string ERROR instead of
            // row objects, so callers must check the first element before treating it as a row.
            if (venues == null || venues.Count <= 0)
            {
                list.Clear();
                list.Add("ERROR");
                return list;
            }

            // Room types of every venue are loaded once and then scanned for each venue, so the
            // work grows as venues times room types.
            List<SdlRoomType> roomTypes = LoadAuthoriseIntegratorsRoomTypes(-1);
            for (int i = 0; i < venues.Count; i++)
            {

                // One flag per integrator. A flag turns true when any room type of this venue
                // lacks both its hotel code and its room code for that integrator.
                bool in1hotelErr = false, staahhotelErr = false, eReshotelErr = false, smhotelErr = false, bchotelErr = false, nbhotelErr = false, exphotelErr = false, tahotelErr = false, agodahotelErr = false, ScabrehotelErr = false, myallhotelErr = false, hwhotelErr = false;

                // The else branch covers only the case where the database holds no room types at
                // all.
                if (roomTypes != null && roomTypes.Count > 0)
                {
                    for (int j = 0; j < roomTypes.Count; j++)
                    {
                        // Only room types of the current venue are checked.
                        if (roomTypes[j].VenueID == venues[i].VenueID)
                        {
                            // A code counts as missing when it is null, empty or "?" after
                            // trimming, and the flag needs both the hotel code and the room code
                            // missing on the same room type. Example: hotel "?" with room "12"
                            // leaves the flag false, while hotel "?" with room "" sets it.
                            if (string.IsNullOrEmpty(roomTypes[j].In1HotelCode) || roomTypes[j].In1HotelCode.Trim() == "?")
                            {
                                if (string.IsNullOrEmpty(roomTypes[j].In1RoomCode) || roomTypes[j].In1RoomCode.Trim() == "?")
                                {
                                    in1hotelErr = true;
                                }
                            }
                            if (string.IsNullOrEmpty(roomTypes[j].StaahHotelCode) || roomTypes[j].StaahHotelCode.Trim() == "?")
                            {
                                if (string.IsNullOrEmpty(roomTypes[j].StaahRoomCode) || roomTypes[j].StaahRoomCode.Trim() == "?")
                                {
                                    staahhotelErr = true;
                                }
                            }
                            if (string.IsNullOrEmpty(roomTypes[j].eResHotelCode) || roomTypes[j].eResHotelCode.Trim() == "?")
                            {
                                if (string.IsNullOrEmpty(roomTypes[j].eResRoomCode) || roomTypes[j].eResRoomCode.Trim() == "?")
                                {
                                    eReshotelErr = true;
                                }
                            }
                            if (string.IsNullOrEmpty(roomTypes[j].SiteMinderHotelCode) || roomTypes[j].SiteMinderHotelCode.Trim() == "?")
                            {
                                if (string.IsNullOrEmpty(roomTypes[j].SiteMinderRoomCode) || roomTypes[j].SiteMinderRoomCode.Trim() == "?")
                                {
                                    smhotelErr = true;
                                }
                            }
                            if (string.IsNullOrEmpty(roomTypes[j].BookingComHotelCode) || roomTypes[j].BookingComHotelCode.Trim() == "?")
                            {
                                if (string.IsNullOrEmpty(roomTypes[j].BookingComRoomCode) || roomTypes[j].BookingComRoomCode.Trim() == "?")
                                {
                                    bchotelErr = true;
                                }
                            }
                            if (string.IsNullOrEmpty(roomTypes[j].NBridgeHotelCode) || roomTypes[j].NBridgeHotelCode.Trim() == "?")
                            {
                                if (string.IsNullOrEmpty(roomTypes[j].NBridgeRoomCode) || roomTypes[j].NBridgeRoomCode.Trim() == "?")
                                {
                                    nbhotelErr = true;
                                }
                            }
                            if (string.IsNullOrEmpty(roomTypes[j].ExpediaHotelCode) || roomTypes[j].ExpediaHotelCode.Trim() == "?")
                            {
                                if (string.IsNullOrEmpty(roomTypes[j].ExpediaRoomCode) || roomTypes[j].ExpediaRoomCode.Trim() == "?")
                                {
                                    exphotelErr = true;
                                }
                            }
                            if (string.IsNullOrEmpty(roomTypes[j].AgodaHotelCode) || roomTypes[j].AgodaHotelCode.Trim() == "?")
                            {
                                if (string.IsNullOrEmpty(roomTypes[j].AgodaRoomCode) || roomTypes[j].AgodaRoomCode.Trim() == "?")
                                {
                                    agodahotelErr = true;
                                }
                            }
                            if (string.IsNullOrEmpty(roomTypes[j].SabreHotelCode) || roomTypes[j].SabreHotelCode.Trim() == "?")
                            {
                                if (string.IsNullOrEmpty(roomTypes[j].SabreRoomCode) || roomTypes[j].SabreRoomCode.Trim() == "?")
                                {
                                    ScabrehotelErr = true;
                                }
                            }
                            // This pair follows the same both-missing rule as the integrators
                            // above.
                            if (string.IsNullOrEmpty(roomTypes[j].MyAllocatorHotelCode) || roomTypes[j].MyAllocatorHotelCode.Trim() == "?")
                            {
                                if (string.IsNullOrEmpty(roomTypes[j].MyAllocatorRoomCode) || roomTypes[j].MyAllocatorRoomCode.Trim() == "?")
                                {
                                    myallhotelErr = true;
                                }
                            }
                            if (string.IsNullOrEmpty(roomTypes[j].HostelWorldHotelCode) || roomTypes[j].HostelWorldHotelCode.Trim() == "?")
                            {
                                if (string.IsNullOrEmpty(roomTypes[j].HostelWorldRoomCode) || roomTypes[j].HostelWorldRoomCode.Trim() == "?")
                                {
                                    hwhotelErr = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no room types loaded, every integrator of every venue is marked. This
                    // branch is the only place in the method that sets tahotelErr.
                    in1hotelErr = true;
                    staahhotelErr = true;
                    eReshotelErr = true;
                    smhotelErr = true;
                    bchotelErr = true;
                    nbhotelErr = true;
                    exphotelErr = true;
                    tahotelErr = true;
                    agodahotelErr = true;
                    ScabrehotelErr = true;
                    myallhotelErr = true;
                    hwhotelErr = true;
                }

                // Each row is an anonymous object, so callers see these property names only
                // through serialization or reflection. "Check Rooms" marks a flagged integrator
                // and an empty string an unflagged one. pAuthorised carries
                // BookingComLegalEntityID rather than a boolean.
                list.Add(new
                {
                    pVenueID = venues[i].VenueID,
                    pVenueName = venues[i].Name,
                    pIn1UserName = venues[i].In1UserName,
                    pIn1Password = venues[i].In1Password,
                    in1hotelErr = (in1hotelErr ? "Check Rooms" : ""),
                    pStaahUserName = venues[i].StaahUserName,
                    pStaahPassword = venues[i].StaahPassword,
                    staahhotelErr = (staahhotelErr ? "Check Rooms" : ""),
                    pSiteMinderUserName = venues[i].SiteMinderUserName,
                    pSiteMinderPassword = venues[i].SiteMinderPassword,
                    pSiteMinderServiceURL = venues[i].SiteMinderServiceURL,
                    smhotelErr = (smhotelErr ? "Check Rooms" : ""),
                    pEResUserName = venues[i].eResUserName,
                    pEResPassword = venues[i].eResPassword,
                    pEResServiceURL = venues[i].eResServiceURL,
                    eReshotelErr = (eReshotelErr ? "Check Rooms" : ""),
                    pAuthorised = venues[i].BookingComLegalEntityID,
                    pBookingComUserName = venues[i].BookingComUserName,
                    pBookingComPassword = venues[i].BookingComPassword,
                    pBookingComCAPIAuthorised = venues[i].BookingComCAPIAuthorised,
                    pBookingSuiteAuthorised = venues[i].BookingSuiteAuthorised,
                    bchotelErr = (bchotelErr ? "Check Rooms" : ""),
                    nbhotelErr = (nbhotelErr ? "Check Rooms" : ""),
                    pExpediaUserName = venues[i].ExpediaUserName,
                    pExpediaPassword = venues[i].ExpediaPassword,
                    exphotelErr = (exphotelErr ? "Check Rooms" : ""),
                    pTAID = venues[i].TripAdvisorAPIKey,
                    tahotelErr = (tahotelErr ? "Check Rooms" : ""),
                    agodahotelErr = (agodahotelErr ? "Check Rooms" : ""),
                    pSabreUserName = venues[i].SabreUserName,
                    pSabrePassword = venues[i].SabrePassword,
                    ScabrehotelErr = (ScabrehotelErr ? "Check Rooms" : ""),
                    myallhotelErr = (myallhotelErr ? "Check Rooms" : ""),
                    pMyAllocatorUserToken = venues[i].MyAllocatorUserToken,
                    pExpediaHotelCollect = venues[i].ExpediaHotelCollect,
                    pHostelWorldUserName = venues[i].HostelWorldUserName,
                    pHostelWorldPassword = venues[i].HostelWorldPassword,
                    hwhotelErr = (hwhotelErr ? "Check Rooms" : "")
                });
            }
            // The list holds one row per loaded venue, in the order loadAPIVenues returned them.
            return list;
        }

        /// <summary>
        /// Load Venues Room Types codes
        /// </summary>
        /// <param name="pVenueID">VenueID, -1 All VenueIDs</param>
        /// <returns>list of object</returns>
        private static List<SdlRoomType> LoadAuthoriseIntegratorsRoomTypes(int pVenueID = -1)
        {
            List<SdlRoomType> roomTypes = new List<SdlRoomType>();

            try
            {
                // The column order here fixes the reader indexes 0 to 25 below, so adding or
                // moving a column means renumbering those reads.
                string query = "SELECT VenueID,ProductTypeID,AgodaRoomCode,AgodaHotelCode,BookingComRoomCode,BookingComHotelCode,eResRoomCode,eResHotelCode,ExpediaRoomCode,ExpediaHotelCode,In1RoomCode,In1HotelCode,NBridgeRoomCode,NBridgeHotelCode,SiteMinderRoomCode,SiteMinderHotelCode,StaahRoomCode,StaahHotelCode,TripAdvisorRoomCode,TripAdvisorHotelCode,SabreRoomCode,SabreHotelCode,MyAllocatorRoomCode,MyAllocatorHotelCode,HostelWorldRoomCode,HostelWorldHotelCode FROM SdRoomTypes (NOLOCK)";
                // The only caller in this class passes -1, so in practice the whole table is read.
                if (pVenueID > 0)
                {
                    query += " WHERE VenueID = " + pVenueID.ToString();
                }

                SdlRoomType data = new SdlRoomType();
                // The using blocks close the reader, command and connection even when a read
                // throws.
                using (SqlConnection conn = SdlDB.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A new SdlRoomType is made for each row before Add, so each list
                                // entry is a separate object.
                                data = new SdlRoomType();
                                // Columns 0 and 1 are ids; every other column is read as a string
                                // code.
                                data.VenueID = SdlDB.SQLGetId(reader, 0);
                                data.ProductTypeID = SdlDB.SQLGetId(reader, 1);
                                data.AgodaRoomCode = SdlDB.SQLGetString(reader, 2);
                                data.AgodaHotelCode = SdlDB.SQLGetString(reader, 3);
                                data.BookingComRoomCode = SdlDB.SQLGetString(reader, 4);
                                data.BookingComHotelCode = SdlDB.SQLGetString(reader, 5);
                                data.eResRoomCode = SdlDB.SQLGetString(reader, 6);
                                data.eResHotelCode = SdlDB.SQLGetString(reader, 7);
                                data.ExpediaRoomCode = SdlDB.SQLGetString(reader, 8);
                                data.ExpediaHotelCode = SdlDB.SQLGetString(reader, 9);
                                data.In1RoomCode = SdlDB.SQLGetString(reader, 10);
                                data.In1HotelCode = SdlDB.SQLGetString(reader, 11);
                                data.NBridgeRoomCode = SdlDB.SQLGetString(reader, 12);
                                data.NBridgeHotelCode = SdlDB.SQLGetString(reader, 13);
                                data.SiteMinderRoomCode = SdlDB.SQLGetString(reader, 14);
                                data.SiteMinderHotelCode = SdlDB.SQLGetString(reader, 15);
                                data.StaahRoomCode = SdlDB.SQLGetString(reader, 16);
                                data.StaahHotelCode = SdlDB.SQLGetString(reader, 17);
                                data.TripAdvisorRoomCode = SdlDB.SQLGetString(reader, 18);
                                data.TripAdvisorHotelCode = SdlDB.SQLGetString(reader, 19);
                                data.SabreRoomCode = SdlDB.SQLGetString(reader, 20);
                                data.SabreHotelCode = SdlDB.SQLGetString(reader, 21);
                                data.MyAllocatorRoomCode = SdlDB.SQLGetString(reader, 22);
                                data.MyAllocatorHotelCode = SdlDB.SQLGetString(reader, 23);
                                data.HostelWorldRoomCode = SdlDB.SQLGetString(reader, 24);
                                data.HostelWorldHotelCode = SdlDB.SQLGetString(reader, 25);

                                roomTypes.Add(data);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown with the cause attached, so
                // LoadAuthoriseIntegratorsTable never works with a partial list.
                SdlDB.WriteLog(ex, -1, SdlDB.LogType.System);
                throw new Exception("SdRoomTypes : Error in RoomTypes table, could not load Integrators RoomTypes...", ex);
            }

            // Empty when the table has no matching rows.
            return roomTypes;
        }

        /// <summary>
        /// Load venue channel info
        /// </summary>
        /// <param name="pChannelID">channelID</param>
        /// <returns>list contain -> pVenueID, pVenueName, pCurrencySymbol, pDepositPerc, pCommPerc, pCommAmount, pCommMonthly, pFacebookID, pRateName, pAuthorised, pIntegratorID</returns>
        public static List<object> LoadAuthoriseChannelsTable(int pChannelID)
        {
            List<object> list = new List<object>();

            // Declared outside the loop; both branches below assign every one of them before the
            // row is added.
            string CurrencySymbol, RateName, FacebookID;
            float DepositPerc, CommPerc;
            decimal CommAmount, CommMonthly;
            bool authorised;

            // A single SdlVenueChannel instance is reused through load for every venue.
            SdlVenueChannel data = new SdlVenueChannel();
            // mChannels is a shared static list; when it is null the result is the single ERROR
            // element.
            if (SdlChannels.mChannels != null)
            {
                foreach (SdlChannel ch in SdlChannels.mChannels)
                {
                    // Only the first channel with this id is used; the break at the end of this
                    // block stops the scan.
                    if (ch.ChannelID == pChannelID)
                    {
                        // All venues are listed, whether or not they are linked to this channel.
                        SdlVenue[] arrVenues = SdlVenues.loadAll();
                        if (arrVenues != null && arrVenues.Length > 0)
                        {
                            foreach (SdlVenue venue in arrVenues)
                            {
                                // A true result from load marks the venue as authorised for this
                                // channel and supplies its stored terms.
                                if (data.load(ch.ChannelID, venue.VenueID))
                                {
                                    CurrencySymbol = data.CurrencySymbol;
                                    DepositPerc = data.DepositPerc;
                                    CommPerc = data.CommissionPerc;
                                    CommAmount = data.CommAmount;
                                    CommMonthly = data.CommMonthly;
                                    FacebookID = data.FacebookPageID;
                                    RateName = data.RateName;
                                    authorised = true;
                                }
                                else
                                {
                                    // Venues without a link still get a row with zero amounts and
                                    // blank texts, so the client sees every venue it could
                                    // authorise.
                                    CurrencySymbol = data.CurrencySymbol;
                                    DepositPerc = 0f;
                                    CommPerc = 0f;
                                    CommAmount = 0m;
                                    CommMonthly = 0m;
                                    FacebookID = "";
                                    RateName = "";
                                    authorised = false;
                                }

                                // The property names here differ from the keys
                                // SaveAuthorisedChannels reads (for example CommPerc and
                                // FacebookPageID), so a client has to map them when sending
                                // changes back.
                                list.Add(new
                                {
                                    pVenueID = venue.VenueID,
                                    pVenueName = venue.Name,
                                    pCurrencySymbol = CurrencySymbol,
                                    pDepositPerc = DepositPerc.ToString("0.0"),
                                    pCommPerc = CommPerc.ToString("0.0"),
                                    pCommAmount = CommAmount.ToString("0.00"),
                                    pCommMonthly = CommMonthly.ToString("0.00"),
                                    pFacebookID = FacebookID,
                                    pRateName = RateName,
                                    pAuthorised = authorised,
                                    pIntegratorID = ch.IntegratorID,
                                    pChannelID = ch.ChannelID
                                });
                            }
                        }
                        else
                        {
                            // Having no venues at all replaces any rows with the single ERROR
                            // element.
                            list.Clear();
                            list.Add("ERROR");
                            break;
                        }
                        // Stops the channel scan once the matching channel has been handled.
                        break;
                    }
                }
            }
            else
            {
                list.Clear();
                list.Add("ERROR");
            }
            // An unknown channel id leaves the list empty rather than holding ERROR.
            return list;

        }

        /// <summary>
        /// Saves Authorised Venues by updating table SdVenues
        /// </summary>
        /// <param name="pIntegratorName">integrator name</param>
        /// <param name="pIntegrator">json data</param>
        /// <returns>true success</returns>
        public static bool SaveAuthorisedIntegrators(string pIntegratorName, string pIntegrator)
        {
            // Missing name or payload returns false before any parsing.
            if (string.IsNullOrEmpty(pIntegratorName) || string.IsNullOrEmpty(pIntegrator))
            {
                return false;
            }

            // The payload must be a JSON array. Each element is turned back into text and parsed
            // as a JObject below, so every element must be a JSON object.
            List<object> rows = JsonConvert.DeserializeObject<List<object>>(pIntegrator);
            if (rows == null || rows.Count <= 0)
            {
                return false;
            }

            // Each case writes only its own integrator's columns through
            // SdlVenues.UpdateIntegrators, one call per row and with no shared transaction. The
            // NBridge and Agoda constants have no case and, like unknown names, reach default and
            // return false without writing.
            switch (pIntegratorName)
            {
                case Integrators.BookingCom:
                    {
                        foreach (object row in rows)
                        {
                            JObject rowobj = JObject.Parse(row.ToString());
                            // Convert.ToInt32 of a missing token gives 0, so such rows are skipped
                            // here rather than failing.
                            int venueID = Convert.ToInt32(rowobj["VenueID"]);
                            if (venueID > 0)
                            {
                                // The SET fragment starts with a space and names each column with
                                // a matching parameter. UpdateIntegrators receives the fragment
                                // and the parameters together, so the names in both must agree.
                                string updatestr = " BookingComLegalEntityID=@BookingComLegalEntityID";
                                updatestr += ",BookingComUserName=@BookingComUserName";
                                updatestr += ",BookingComPassword=@BookingComPassword";
                                updatestr += ",BookingSuiteAuthorised=@BookingSuiteAuthorised";
                                updatestr += ",BookingComCAPIAuthorised=@BookingComCAPIAuthorised";

                                List<SqlParameter> paramlist = new List<SqlParameter>();
                                // The two bit parameters are added first, so the index-based Value
                                // assignments reach them; reordering the Add calls would set the
                                // wrong parameter.
                                paramlist.Add(new SqlParameter("@BookingSuiteAuthorised", SqlDbType.Bit));
                                paramlist[0].Value = Convert.ToBoolean(rowobj["BookingSuiteAuthorised"]);
                                paramlist.Add(new SqlParameter("@BookingComCAPIAuthorised", SqlDbType.Bit));
                                paramlist[1].Value = Convert.ToBoolean(rowobj["BookingComCAPIAuthorised"]);
                                // ToString on a missing key throws, so each row must carry all
                                // five keys; the rows saved before the failing one stay saved.
                                paramlist.Add(new SqlParameter("@BookingComLegalEntityID", rowobj["BookingComLegalEntityID"].ToString()));
                                paramlist.Add(new SqlParameter("@BookingComUserName", rowobj["BookingComUserName"].ToString()));
                                paramlist.Add(new SqlParameter("@BookingComPassword", rowobj["BookingComPassword"].ToString()));

                                // One update per venue row; there is no check of how many rows
                                // were changed.
                                SdlVenues.UpdateIntegrators(venueID, updatestr, paramlist);
                            }
                        }
                    }
                    break;
                case Integrators.eRes:
                    {
                        foreach (object row in rows)
                        {
                            JObject rowobj = JObject.Parse(row.ToString());
                            // Here ToString is called on the token first, so a missing VenueID
                            // throws instead of being skipped as in the case above, and earlier
                            // rows stay saved.
                            int venueID = Convert.ToInt32(rowobj["VenueID"].ToString());
                            if (venueID > 0)
                            {
                                // The same fragment-plus-parameters pattern as the case above,
                                // with three columns.
                                string updatestr = " EResUserName=@EResUserName";
                                updatestr += ",EResPassword=@EResPassword";
                                updatestr += ",EResServiceURL=@EResServiceURL";

                                List<SqlParameter> paramlist = new List<SqlParameter>();
                                paramlist.Add(new SqlParameter("@EResUserName", rowobj["EResUserName"].ToString()));
                                paramlist.Add(new SqlParameter("@EResPassword", rowobj["EResPassword"].ToString()));
                                paramlist.Add(new SqlParameter("@EResServiceURL", rowobj["EResServiceURL"].ToString()));

                                SdlVenues.UpdateIntegrators(venueID, updatestr, paramlist);
                            }
                        }
                    }
                    break;
                case Integrators.Sabre:
                    {
                        foreach (object row in rows)
                        {
                            JObject rowobj = JObject.Parse(row.ToString());
                            int venueID = Convert.ToInt32(rowobj["VenueID"].ToString());
                            if (venueID > 0)
                            {
                                string updatestr = " SabreUserName=@SabreUserName";
                                updatestr += ",SabrePassword=@SabrePassword";

                                List<SqlParameter> paramlist = new List<SqlParameter>();
                                paramlist.Add(new SqlParameter("@SabreUserName", rowobj["SabreUserName"].ToString()));
                                paramlist.Add(new SqlParameter("@SabrePassword", rowobj["SabrePassword"].ToString()));

                                SdlVenues.UpdateIntegrators(venueID, updatestr, paramlist);
                            }
                        }
                    }
                    break;
                case Integrators.HostelWorld:
                    {
                        foreach (object row in rows)
                        {
                            JObject rowobj = JObject.Parse(row.ToString());
                            int venueID = Convert.ToInt32(rowobj["VenueID"].ToString());
                            if (venueID > 0)
                            {
                                string updatestr = " HostelWorldUserName=@HostelWorldUserName";
                                updatestr += ",HostelWorldPassword=@HostelWorldPassword";

                                List<SqlParameter> paramlist = new List<SqlParameter>();
                                paramlist.Add(new SqlParameter("@HostelWorldUserName", rowobj["HostelWorldUserName"].ToString()));
                                paramlist.Add(new SqlParameter("@HostelWorldPassword", rowobj["HostelWorldPassword"].ToString()));

                                SdlVenues.UpdateIntegrators(venueID, updatestr, paramlist);
                            }
                        }
                    }
                    break;
                case Integrators.MyAllocator:
                    {
                        foreach (object row in rows)
                        {
                            JObject rowobj = JObject.Parse(row.ToString());
                            int venueID = Convert.ToInt32(rowobj["VenueID"].ToString());

                            // Only this case checks that the value exists; rows without
                            // MyAllocatorUserToken are skipped instead of causing a throw.
                            if (venueID > 0 && rowobj["MyAllocatorUserToken"] != null)
                            {
                                string updatestr = " MyAllocatorUserToken=@MyAllocatorUserToken";

                                List<SqlParameter> paramlist = new List<SqlParameter>();
                                paramlist.Add(new SqlParameter("@MyAllocatorUserToken", rowobj["MyAllocatorUserToken"].ToString()));

                                SdlVenues.UpdateIntegrators(venueID, updatestr, paramlist);
                            }
                        }
                    }
                    break;
                case Integrators.Expedia:
                    {
                        foreach (object row in rows)
                        {
                            JObject rowobj = JObject.Parse(row.ToString());
                            int venueID = Convert.ToInt32(rowobj["VenueID"].ToString());
                            if (venueID > 0)
                            {
                                string updatestr = " ExpediaUserName=@ExpediaUserName";
                                updatestr += ",ExpediaPassword=@ExpediaPassword";
                                // ExpediaHotelCollect is passed as the token's text, whatever JSON
                                // type the client sent.
                                updatestr += ",ExpediaHotelCollect=@ExpediaHotelCollect";

                                List<SqlParameter> paramlist = new List<SqlParameter>();
                                paramlist.Add(new SqlParameter("@ExpediaUserName", rowobj["ExpediaUserName"].ToString()));
                                paramlist.Add(new SqlParameter("@ExpediaPassword", rowobj["ExpediaPassword"].ToString()));
                                paramlist.Add(new SqlParameter("@ExpediaHotelCollect", rowobj["ExpediaHotelCollect"].ToString()));

                                SdlVenues.UpdateIntegrators(venueID, updatestr, paramlist);
                            }
                        }
                    }
                    break;
                case Integrators.In1:
                    {
                        foreach (object row in rows)
                        {
                            JObject rowobj = JObject.Parse(row.ToString());
                            int venueID = Convert.ToInt32(rowobj["VenueID"].ToString());
                            if (venueID > 0)
                            {
                                string updatestr = " In1UserName=@In1UserName";
                                updatestr += ",In1Password=@In1Password";

                                List<SqlParameter> paramlist = new List<SqlParameter>();
                                paramlist.Add(new SqlParameter("@In1UserName", rowobj["In1UserName"].ToString()));
                                paramlist.Add(new SqlParameter("@In1Password", rowobj["In1Password"].ToString()));

                                SdlVenues.UpdateIntegrators(venueID, updatestr, paramlist);
                            }
                        }
                    }
                    break;
                case Integrators.SiteMinder:
                    {
                        foreach (object row in rows)
                        {
                            JObject rowobj = JObject.Parse(row.ToString());
                            int venueID = Convert.ToInt32(rowobj["VenueID"].ToString());
                            if (venueID > 0)
                            {
                                string updatestr = " SiteMinderUserName=@SiteMinderUserName";
                                updatestr += ",SiteMinderPassword=@SiteMinderPassword";
                                updatestr += ",SiteMinderServiceURL=@SiteMinderServiceURL";

                                List<SqlParameter> paramlist = new List<SqlParameter>();
                                paramlist.Add(new SqlParameter("@SiteMinderUserName", rowobj["SiteMinderUserName"].ToString()));
                                paramlist.Add(new SqlParameter("@SiteMinderPassword", rowobj["SiteMinderPassword"].ToString()));
                                paramlist.Add(new SqlParameter("@SiteMinderServiceURL", rowobj["SiteMinderServiceURL"].ToString()));

                                SdlVenues.UpdateIntegrators(venueID, updatestr, paramlist);
                            }
                        }
                    }
                    break;
                case Integrators.Staah:
                    {
                        foreach (object row in rows)
                        {
                            JObject rowobj = JObject.Parse(row.ToString());
                            int venueID = Convert.ToInt32(rowobj["VenueID"].ToString());
                            if (venueID > 0)
                            {
                                string updatestr = " StaahUserName=@StaahUserName";
                                updatestr += ",StaahPassword=@StaahPassword";

                                List<SqlParameter> paramlist = new List<SqlParameter>();
                                paramlist.Add(new SqlParameter("@StaahUserName", rowobj["StaahUserName"].ToString()));
                                paramlist.Add(new SqlParameter("@StaahPassword", rowobj["StaahPassword"].ToString()));

                                SdlVenues.UpdateIntegrators(venueID, updatestr, paramlist);
                            }
                        }
                    }
                    break;
                case Integrators.TripAdvisor:
                    {
                        foreach (object row in rows)
                        {
                            JObject rowobj = JObject.Parse(row.ToString());
                            int venueID = Convert.ToInt32(rowobj["VenueID"].ToString());
                            if (venueID > 0)
                            {
                                // A single-column update; a missing TripAdvisorAPIKey key throws.
                                string updatestr = " TripAdvisorAPIKey=@TripAdvisorAPIKey";

                                List<SqlParameter> paramlist = new List<SqlParameter>();
                                paramlist.Add(new SqlParameter("@TripAdvisorAPIKey", rowobj["TripAdvisorAPIKey"].ToString()));

                                SdlVenues.UpdateIntegrators(venueID, updatestr, paramlist);
                            }
                        }
                    }
                    break;
                default:
                    return false;
            }
            // True only says the name matched a case. Rows skipped for a non-positive VenueID
            // still count as success.
            return true;
        }

        /// <summary>
        /// Saves Channel employed to Venue by updating table SdVenueChannels
        /// </summary>
        /// <param name="pChannel">json data</param>
        /// <returns>true success</returns>
        public static bool SaveAuthorisedChannels(string pChannel)
        {
            // An empty payload returns false without touching the database.
            if (string.IsNullOrEmpty(pChannel))
            {
                return false;
            }

            List<object> rows = JsonConvert.DeserializeObject<List<object>>(pChannel);
            if (rows == null || rows.Count <= 0)
            {
                return false;
            }

            // ChannelID and IntegratorID come from the first row only and are applied to every
            // row, so one call must carry a single channel.
            JObject rowobj = JObject.Parse(rows[0].ToString());
            int channelID = Convert.ToInt32(rowobj["ChannelID"]);
            int integratorID = Convert.ToInt32(rowobj["IntegratorID"]);
            int venueID = -1;

            foreach (object row in rows)
            {
                rowobj = JObject.Parse(row.ToString());
                // A missing VenueID converts to 0 and is passed on as it is.
                venueID = Convert.ToInt32(rowobj["VenueID"]);

                // Authorised rows are written and all others are deleted, so sending a venue with
                // Authorised false removes its link to the channel.
                if (Convert.ToBoolean(rowobj["Authorised"]))
                {
                    SdlVenueChannel data = new SdlVenueChannel();
                    // load fills stored values first; its result is not checked, so the same path
                    // is taken for linked and unlinked venues.
                    data.load(channelID, venueID);
                    // Each value key must be present in an authorised row, otherwise ToString or
                    // Parse throws and the rows after it are not processed.
                    data.CurrencySymbol = rowobj["CurrencySymbol"].ToString();
                    // float.Parse follows the current culture, so whether "12.5" parses depends on
                    // the decimal separator in use.
                    data.DepositPerc = float.Parse(rowobj["DepositPerc"].ToString());
                    data.CommissionPerc = float.Parse(rowobj["CommPerc"].ToString());
                    data.CommAmount = Convert.ToDecimal(rowobj["CommAmount"]);
                    data.CommMonthly = Convert.ToDecimal(rowobj["CommMonthly"]);
                    // The key read here is FacebookPageID, while LoadAuthoriseChannelsTable sends
                    // pFacebookID.
                    data.FacebookPageID = rowobj["FacebookPageID"].ToString();
                    // The id fields are set after load, so the channel, integrator and venue
                    // written are always those from the payload.
                    data.ChannelID = channelID;
                    data.IntegratorID = integratorID;
                    data.VenueID = venueID;
                    data.save();
                }
                else
                {
                    SdlVenueChannel.Delete(channelID, venueID);
                }
            }
            // True once every row has been processed; failures inside save or Delete surface as
            // exceptions instead.
            return true;
        }

        /// <summary>
        /// Parse MyAllocator Response
        /// </summary>
        /// <param name="responseText">response string</param>
        /// <returns>result</returns>
        public static bool ParseMyAllocatorResponse(string responseText)
        {
            // Text that is not a JSON object makes Parse throw to the caller.
            JObject rowobj = JObject.Parse(responseText);
            // The cast throws when Success is missing or cannot be read as a boolean; a true value
            // returns true.
            return rowobj != null ? (bool)rowobj["Success"] : false;
        }

        /// <summary>
        ///  Send Email For booking
        /// </summary>
        /// <param name="pVCSRef"> VCS Refrence</param>
        /// <returns></returns>
        public static bool SendConfirmation(string pVCSRef)
        {
            // An empty reference returns false without trying to send.
            if (string.IsNullOrEmpty(pVCSRef))
            {
                return false;
            }
            try
            {
                // The second argument is passed as an empty string. Any exception from sending is
                // logged together with the reference and turned into false.
                SdlTempBooking.SendBookingEmail(pVCSRef, "");
                return true;
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog("Email could not Be Sent: pVCSRef=" + pVCSRef + " " + ex, -1, SdlDB.LogType.System, false);
                return false;
            }
        }

        /// <summary>
        /// Creates a booking on lordalia server
        /// </summary>
        /// <param name="pVCSRef">VCS reference</param>
        /// <returns>result</returns>
        public static bool CreateBooking(string pVCSRef, string pBookingEngine)
        {
            // Both arguments are required; either one empty returns false with no request sent.
            if (string.IsNullOrEmpty(pVCSRef) || string.IsNullOrEmpty(pBookingEngine))
            {
                return false;
            }

            // The endpoint is fixed in code.
            string url = "https://www.booking-server.example/booknow/BookSave.aspx";
            string response = string.Empty;
            // Activity is the default type; only the exact text "Accommodation" switches it, so
            // other engine names, including other casing, are sent as activities.
            string bookingType = "LordaliaActivity";
            string vcsRef = pVCSRef;
            string email = string.Empty;
            try
            {

                // The e-mail is looked up first, and without one nothing is posted.
                email = SdlTempBooking.GetBookingEmail(vcsRef);
                if (pBookingEngine == "Accommodation")
                {
                    bookingType = "LordaliaBookNow";
                }
                // vcsRef and bookingType cannot be empty at this point, so in practice only the
                // e-mail decides this check.
                if (string.IsNullOrEmpty(vcsRef) || string.IsNullOrEmpty(bookingType) || string.IsNullOrEmpty(email))
                {
                    return false;
                }

                // The fields p2, m_1 and m_2 carry the reference, booking type and e-mail, and
                // UploadValues sends them as a form-encoded POST.
                using (WebClient client = new WebClient())
                {
                    NameValueCollection data = new NameValueCollection();
                    data["p2"] = vcsRef;
                    data["m_1"] = bookingType;
                    data["m_2"] = email;

                    byte[] result = client.UploadValues(url, "POST", data);
                    // The reply bytes are decoded as UTF-8 before the comparison below.
                    response = Encoding.UTF8.GetString(result);
                }
                // Success needs the whole reply to match exactly, so extra whitespace or different
                // casing counts as failure.
                return response == "<CallBackResponse>Accepted</CallBackResponse>";

            }
            catch (Exception ex)
            {
                // Network and lookup errors are logged with both arguments and reported as false.
                SdlDB.WriteLog("Create Booking Failed: vcsRef=" + vcsRef + ", pBookingEngine=" + pBookingEngine + " " + ex, -1, SdlDB.LogType.System, false);
                return false;
            }
        }

        /// <summary>
        /// Load Room Setup
        /// </summary>
        /// <param name="pVenueID">Venue id</param>
        /// <param name="pIntegratorName">Integrator name</param>
        /// <returns>
        /// Room List
        /// </returns>
        public static List<RoomSetup> RoomSetup(string pIntegratorName, int pVenueID)
        {
            // A missing name or a non-positive venue returns an empty list without a database
            // call.
            if (string.IsNullOrEmpty(pIntegratorName) || pVenueID <= 0)
            {
                return new List<RoomSetup>();
            }
            // An unknown integrator name maps to channel -1, which is passed to LoadAll as it is.
            List<RoomSetup> rooms = LANREVO.RoomSetup.LoadAll(pVenueID, getIntegratorChannelID(pIntegratorName));
            // A null result becomes an empty list, so callers never receive null.
            if (rooms == null || rooms.Count <= 0)
            {
                return new List<RoomSetup>();
            }
            return rooms;
        }

        /// <summary>
        /// Get Integrator channelID
        /// </summary>
        /// <param name="pIntegratorName">Integrator Name</param>
        /// <returns>
        /// Channel ID
        /// </returns>
        private static int getIntegratorChannelID(string pIntegratorName)
        {
            // Fixed mapping from integrator name to the channel id that RoomSetup passes to
            // LoadAll. Names not listed, including spelling variants, give -1.
            switch (pIntegratorName)
            {
                case Integrators.Agoda:
                    return 293;
                case Integrators.BookingCom:
                    return 84;
                case Integrators.eRes:
                    return 12;
                case Integrators.Expedia:
                    return 157;
                case Integrators.HostelWorld:
                    return 512;
                case Integrators.In1:
                    return 11;
                case Integrators.MyAllocator:
                    return 492;
                case Integrators.NBridge:
                    return 156;
                case Integrators.Sabre:
                    return 493;
                case Integrators.SiteMinder:
                    return 52;
                case Integrators.Staah:
                    return 42;
                case Integrators.TripAdvisor:
                    return 494;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Save Room Setup
        /// </summary>
        /// <param name="pRooms">Room List</param>
        /// <returns>
        /// Result
        /// </returns>
        public static bool SaveRoomSetup(List<RoomSetup> pRooms)
        {
            // Null or empty input returns false without calling SaveRooms.
            if (pRooms == null || pRooms.Count <= 0)
            {
                return false;
            }
            return LANREVO.RoomSetup.SaveRooms(pRooms);
        }

        /// <summary>
        /// Load Lordalia Deposit transactions for a certain month 
        /// </summary>
        /// <param name="pYear">Year</param>
        /// <param name="pMonth">Month</param>
        /// <param name="pChannelID">Channel ID</param>
        /// <param name="pVenueID">Venue ID</param>
        /// <returns>
        /// HTML formated string for web viewing positioned in a table
        /// </returns>
        public static string LoadDeposits(int pYear, int pMonth, int pChannelID, int pVenueID)
        {
            DateTime date;
            List<OnlineDeposits> list;

            // The day is fixed to 1, so only year and month matter; values outside the calendar
            // range make the constructor throw ArgumentOutOfRangeException.
            date = new DateTime(pYear, pMonth, 1);
            // The list comes ordered by channel id, venue id, creation time and BookID. The
            // grouping below compares each row only with the previous one, so it depends on that
            // order.
            list = loadOnlineReservations(pChannelID, pVenueID, date);

            if (list == null || list.Count <= 0)
            {
                // An empty month still returns a table element, holding only the message text.
                return "<table class='table table-condensed table-hover table-striped table-bordered'>No online reservations were found for selected Dates.</table>";
            }

            string table = string.Empty;
            int counter = 0;
            // Three levels of running sums: venue sums restart with each venue block, channel sums
            // with each channel, and grand sums are never reset.
            decimal depositVenueTotal = 0, accomVenueTotal = 0, commVenueTotal = 0, invoiceVenueTotal = 0, payVenueTotal = 0, commvatVenueTotal = 0, commbankVenueTotal = 0, commgrossVenueTotal = 0;
            int channelResTotal = 0;
            decimal channelDepositTotal = 0, channelAccomTotal = 0, channelCommTotal = 0, channelInvoiceTotal = 0, channelPayTotal = 0, channelCommvatTotal = 0, channelCommbankTotal = 0, channelCommgrossTotal = 0;
            int grandResTotal = 0;
            decimal grandDepositTotal = 0, grandAccomTotal = 0, grandCommTotal = 0, grandInvoiceTotal = 0, grandPayTotal = 0, grandCommvatTotal = 0, grandCommbankTotal = 0, grandCommgrossTotal = 0;
            // Shading text for odd rows; it is recomputed for each row below.
            string col = " style='background-color:#E8E8E8' ";
            // Set again for every row; it becomes false only in a row that just closed a channel,
            // which forces the venue reset and header below.
            bool noTotals = true;
            string venueName = "", channelName = "";
            // 15 data columns. Totals rows span 6 columns for the count and put the label in the
            // 7th, so the 8 amounts line up under Deposit through Gross Commission.
            int numCols = 15;
            int numColsHalf = 6;
            table = "<table class='table table-hover table-striped table-bordered'>";

            foreach (OnlineDeposits data1 in list)
            {
                // channelName is empty only before the first row, so this writes the table head
                // once, with the first row's integrator, channel and venue headers.
                if (string.IsNullOrEmpty(channelName))
                {
                    venueName = data1.VenueName;
                    channelName = data1.ChannelName;
                    table += "<thead>";
                    table += "<tr class='tableheader'><td align='center' colspan='" + numCols.ToString() + "'><b>" + WebUtility.HtmlEncode(data1.IntegratorName) + " - " + WebUtility.HtmlEncode(data1.ChannelName) + "</b></td></tr>";

                    table += getHeader(data1.VenueName, numCols);

                    table += "</thead><tbody>";
                }

                // The totals of the previous venue are printed before any channel break, so a
                // channel change always closes the venue block first, even when the venue name
                // stays the same.
                if (data1.VenueName != venueName || data1.ChannelName != channelName)
                {
                    // print returning venue totals
                    table += "<tr><td colspan='" + numColsHalf.ToString() + "'>" + counter.ToString() + " reservations recorded</td><td align='right'><b>Venue Total :</b></td><td><b>" + depositVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + accomVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + commVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + invoiceVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + payVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + commvatVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + commbankVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + commgrossVenueTotal.ToString("#,##0.00") + "</b></td></tr>";
                }

                // noTotals is reset for every row so that only a row closing a channel marks it
                // false.
                noTotals = true;
                // A change of channel name closes the channel block; the venue block was already
                // closed just above.
                if (data1.ChannelName != channelName)
                {
                    // print returning channel totals
                    table += "<tr><td colspan='" + numColsHalf.ToString() + "'>" + channelResTotal.ToString() + " reservations recorded</td><td align='right'><b>Channel Total :</b></td><td><b>" + channelDepositTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelAccomTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelCommTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelInvoiceTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelPayTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelCommvatTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelCommbankTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelCommgrossTotal.ToString("#,##0.00") + "</b></td></tr>";
                    // Tells the venue step below to reset and write a venue header even when the
                    // venue name is unchanged.
                    noTotals = false;

                    // Channel sums restart at zero; the current row is added only after it is
                    // written, so it counts toward the new channel.
                    channelResTotal = 0;
                    channelDepositTotal = channelAccomTotal = channelCommTotal = channelInvoiceTotal = channelPayTotal = channelCommvatTotal = channelCommbankTotal = channelCommgrossTotal = 0;

                    // channelName moves on only here, so the next row compares against the new
                    // channel.
                    channelName = data1.ChannelName;
                    // A spacer row and the new channel's heading come before that channel's first
                    // venue header.
                    table += "<tr><td colspan='" + numCols.ToString() + "'><br/></td></tr>";
                    table += "<tr class='tableheader'><td align='center' colspan='" + numCols.ToString() + "'><b>" + WebUtility.HtmlEncode(data1.IntegratorName) + " - " + WebUtility.HtmlEncode(data1.ChannelName) + "</b></td></tr>";
                }

                // The venue counters reset on a name change or after a channel break, so each
                // channel starts its own venue total.
                if (data1.VenueName != venueName || !noTotals)
                {
                    // reset venue variables
                    counter = 0;
                    depositVenueTotal = accomVenueTotal = commVenueTotal = invoiceVenueTotal = payVenueTotal = commvatVenueTotal = commbankVenueTotal = commgrossVenueTotal = 0;

                    venueName = data1.VenueName;
                    // After a channel break the spacer was already written with the channel
                    // heading, so only a venue change within a channel adds one here.
                    if (noTotals)
                    {
                        table += "<tr><td colspan='" + numCols.ToString() + "'><br/></td></tr>";
                    }
                    // Every venue block repeats the column headings.
                    table += getHeader(data1.VenueName, numCols);
                }


                // Shading follows the per-venue counter, so each venue block starts with an
                // unshaded row.
                col = (counter % 2 == 0 ? "" : " style='background-color:#E8E8E8' ");
                table += "<tr " + col + ">";
                table += "<td>" + data1.DateCreated.ToString("dd MMM yyyy HH:mm") + "</td>";
                // Non-accommodation rows leave both date cells blank.
                table += "<td>" + (!data1.IsAccommodation ? "" : data1.DateArrival.ToString("dd MMM yyyy")) + "</td>";
                table += "<td>" + (!data1.IsAccommodation ? "" : data1.DateDeparture.ToString("dd MMM yyyy")) + "</td>";
                table += "<td>" + WebUtility.HtmlEncode(data1.Guest) + "</td>";
                table += "<td>" + WebUtility.HtmlEncode(data1.Company) + "</td>";
                table += "<td>" + WebUtility.HtmlEncode(data1.WebResNumber) + "</td>";
                table += "<td>" + WebUtility.HtmlEncode(data1.MerchantRef) + "</td>";
                table += "<td>" + data1.DepositTotal.ToString("#,##0.00") + "</td>";
                table += "<td>" + data1.AccommodationTotal.ToString("#,##0.00") + "</td>";
                // The commission cells are shown only when the booking company equals the channel
                // name, ignoring case and outer spaces. Other rows show six zero cells, while the
                // sums below add the row's stored values in both cases.
                if (data1.Company.ToUpper().Trim() == data1.ChannelName.ToUpper().Trim())
                {
                    table += "<td>" + data1.LordaliaCommission.ToString("#,##0.00") + "</td>";
                    table += "<td>" + data1.InvoiceClient.ToString("#,##0.00") + "</td>";
                    table += "<td>" + data1.PayClient.ToString("#,##0.00") + "</td>";
                    table += "<td>" + data1.VatOnComm.ToString("#,##0.00") + "</td>";
                    table += "<td>" + data1.BankFees.ToString("#,##0.00") + "</td>";
                    table += "<td>" + data1.GrossCommission.ToString("#,##0.00") + "</td>";
                }
                else
                {
                    table += "<td>0.00</td>";
                    table += "<td>0.00</td>";
                    table += "<td>0.00</td>";
                    table += "<td>0.00</td>";
                    table += "<td>0.00</td>";
                    table += "<td>0.00</td>";
                }
                table += "</tr>";
                // The row's values go into all three levels of sums after the row has been
                // written.
                counter++;
                depositVenueTotal += data1.DepositTotal;
                accomVenueTotal += data1.AccommodationTotal;
                commVenueTotal += data1.LordaliaCommission;
                commvatVenueTotal += data1.VatOnComm;
                commbankVenueTotal += data1.BankFees;
                invoiceVenueTotal += data1.InvoiceClient;
                payVenueTotal += data1.PayClient;
                commgrossVenueTotal += data1.GrossCommission;
                // Counts rows for the channel total line, separately from the per-venue counter.
                channelResTotal++;

                channelDepositTotal += data1.DepositTotal;
                channelAccomTotal += data1.AccommodationTotal;
                channelCommTotal += data1.LordaliaCommission;
                channelCommvatTotal += data1.VatOnComm;
                channelCommbankTotal += data1.BankFees;
                channelInvoiceTotal += data1.InvoiceClient;
                channelPayTotal += data1.PayClient;
                channelCommgrossTotal += data1.GrossCommission;

                // The grand count is never reset, so it equals the number of rows in the list.
                grandResTotal++;
                grandDepositTotal += data1.DepositTotal;
                grandAccomTotal += data1.AccommodationTotal;
                grandCommTotal += data1.LordaliaCommission;
                grandCommvatTotal += data1.VatOnComm;
                grandCommbankTotal += data1.BankFees;
                grandInvoiceTotal += data1.InvoiceClient;
                grandPayTotal += data1.PayClient;
                grandCommgrossTotal += data1.GrossCommission;
            }
            // After the loop the last venue block and the last channel block are closed, since the
            // loop closes a block only when a later row differs.
            table += "<tr><td colspan='" + numColsHalf.ToString() + "'>" + counter.ToString() + " reservations recorded</td><td align='right'><b>Venue Total :</b></td><td><b>" + depositVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + accomVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + commVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + invoiceVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + payVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + commvatVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + commbankVenueTotal.ToString("#,##0.00") + "</b></td><td><b>" + commgrossVenueTotal.ToString("#,##0.00") + "</b></td></tr>";
            table += "<tr><td colspan='" + numColsHalf.ToString() + "'>" + channelResTotal.ToString() + " reservations recorded</td><td align='right'><b>Channel Total :</b></td><td><b>" + channelDepositTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelAccomTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelCommTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelInvoiceTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelPayTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelCommvatTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelCommbankTotal.ToString("#,##0.00") + "</b></td><td><b>" + channelCommgrossTotal.ToString("#,##0.00") + "</b></td></tr>";
            // A spacer row and the grand totals come last, followed by the closing tags.
            table += "<tr><td colspan='" + numCols.ToString() + "'><br/></td></tr><tr><td colspan='" + numColsHalf.ToString() + "'>" + grandResTotal.ToString() + " reservations recorded</td><td align='right'><b>Grand Total :</b></td><td><b>" + grandDepositTotal.ToString("#,##0.00") + "</b></td><td><b>" + grandAccomTotal.ToString("#,##0.00") + "</b></td><td><b>" + grandCommTotal.ToString("#,##0.00") + "</b></td><td><b>" + grandInvoiceTotal.ToString("#,##0.00") + "</b></td><td><b>" + grandPayTotal.ToString("#,##0.00") + "</b></td><td><b>" + grandCommvatTotal.ToString("#,##0.00") + "</b></td><td><b>" + grandCommbankTotal.ToString("#,##0.00") + "</b></td><td><b>" + grandCommgrossTotal.ToString("#,##0.00") + "</b></td></tr>";
            table += "</tbody></table>";

            // The whole report is one HTML string; text fields are HTML-encoded where they are
            // inserted.
            return table;

        }

        /// <summary>
        /// Load Lordalia Deposit transactions for a certain month into OnlineDeposits
        /// </summary>
        /// <param name="pChannelID">Channel ID</param>
        /// <param name="pVenueID">Venue ID</param>
        /// <param name="pDate">Year and month </param>
        /// <returns>
        /// List of OnlineDeposits
        /// </returns>
        private static List<OnlineDeposits> loadOnlineReservations(int pChannelID, int pVenueID, DateTime pDate)
        {
            // Rows are appended in the query's order, which LoadDeposits relies on.
            List<OnlineDeposits> list = new List<OnlineDeposits>();

            OnlineDeposits data;
            data = new OnlineDeposits();

            // open connection
            SqlConnection conn = SdlDB.newConnection();

            // The connection is closed on both the normal path and the error path.
            try
            {
                // Both updates and the read share this one open connection.
                conn.Open();

                // update all the new lordalia venues and channels
                string query = "update tempreservation set VCSTerminal=(SELECT isnull(SdChannels.VCSTerminal, (SELECT isnull(SdVenues.VCSTerminal,'S024') FROM SdVenues (NOLOCK) WHERE SdVenues.VenueID=tempreservation.venueid)) FROM SdChannels WHERE SdChannels.ChannelID=tempreservation.channelid) ," +
                    "CommissionPerc=(SELECT SdVenueChannels.CommissionPerc FROM SdVenueChannels (NOLOCK) WHERE SdVenueChannels.VenueID=tempreservation.venueid AND SdVenueChannels.ChannelID=tempreservation.channelid) ," +
                    "CommissionAmount=(SELECT SdVenueChannels.CommAmount FROM SdVenueChannels (NOLOCK) WHERE SdVenueChannels.VenueID=tempreservation.venueid AND SdVenueChannels.ChannelID=tempreservation.channelid) where ChannelID in " +
                    "(SELECT SdChannels.ChannelID FROM SdChannels (NOLOCK) WHERE SdChannels.ShowMultipleVenues=0) and VCSTerminal is null";

                // This first update touches only rows whose VCSTerminal is still null on channels
                // with ShowMultipleVenues=0. The terminal falls back from the channel to the venue
                // to a fixed default, and commission comes from the venue-channel link. Both
                // updates test for a null VCSTerminal, so each row is stamped once and later
                // report runs keep those values.
                SqlCommand command = new SqlCommand(query, conn);
                command.ExecuteNonQuery();

                // Rows on channels with ShowMultipleVenues=1 take the commission percentage and
                // amount from the channel itself instead of the venue link.
                query = "update tempreservation set VCSTerminal=(SELECT isnull(SdChannels.VCSTerminal, (SELECT isnull(SdVenues.VCSTerminal,'S024') FROM SdVenues (NOLOCK) WHERE SdVenues.VenueID=tempreservation.venueid)) FROM SdChannels WHERE SdChannels.ChannelID=tempreservation.channelid) ," +
                    "CommissionPerc=(SELECT SdChannels.LordaliaCommPerc FROM SdChannels (NOLOCK) WHERE SdChannels.ChannelID=tempreservation.channelid) ," +
                    "CommissionAmount=(SELECT SdChannels.LordaliaCommAmount FROM SdChannels (NOLOCK) WHERE SdChannels.ChannelID=tempreservation.channelid) where ChannelID in " +
                    "(SELECT SdChannels.ChannelID FROM SdChannels (NOLOCK) WHERE SdChannels.ShowMultipleVenues=1) and VCSTerminal is null";

                command = new SqlCommand(query, conn);
                command.ExecuteNonQuery();

                // load all reservations for the selected month
                query = "SELECT " +
                    "(SELECT SdVenues.Name FROM SdVenues (NOLOCK) WHERE SdVenues.VenueID = TempReservation.VenueID)," +
                    "TempReservation.DateCreated," +
                    "TempRoom.DateArrive," +
                    "TempRoom.DateDepart," +
                    "(TempReservation.Title + ' '  + TempReservation.FirstName + ' '  + TempReservation.LastName)," +
                    "TempRoom.DepositAmount," +
                    "TempRoom.Amount," +
                    "TempReservation.WebResNumber," +
                    "(SELECT TOP 1 C.Name FROM SdChannels C (NOLOCK) WHERE C.ChannelID = TempReservation.ChannelID)," +
                    "TempReservation.VCSTerminal," +
                    "TempReservation.CommissionPerc," +
                    "TempReservation.CommissionAmount," +
                    "TempReservation.BookedByName," +
                    "(SELECT TOP 1 I.Name FROM SdIntegrators I (NOLOCK) WHERE I.IntegratorID = (SELECT TOP 1 C.IntegratorID FROM SdChannels C (NOLOCK) WHERE C.ChannelID = TempReservation.ChannelID))," +
                    "TempReservation.VCSRefNum," +
                    "TempRoom.IsAccommodation," +
                    "TempReservation.VenueID " +
                    "FROM TempReservation " +
                    "inner join TempRoom on TempReservation.BookID=TempRoom.BookID " +
                    "WHERE (MONTH(TempReservation.DateCreated) = MONTH(@Date)) " +
                    "AND (YEAR(TempReservation.DateCreated) = YEAR(@Date)) " +
                    "AND TempReservation.Saved=" + SdlDB.SQLBoolean(true) +
                    " AND TempReservation.WebResNumber IS NOT NULL";

                // Venue and channel filters are added only for positive ids; zero or a negative id
                // means all.
                if (pVenueID > 0)
                {
                    query += " AND TempReservation.VenueID=" + pVenueID.ToString();
                }
                if (pChannelID > 0)
                {
                    query += " AND TempReservation.ChannelID=" + pChannelID.ToString();
                }
                // LoadDeposits's grouping depends on this order, so changing it would split one
                // group into several repeated blocks.
                query += " ORDER BY TempReservation.ChannelID, TempReservation.VenueID, TempReservation.DateCreated,TempRoom.BookID";

                command = new SqlCommand(query, conn);
                // The WHERE clause uses only the month and year of @Date, so the day part has no
                // effect.
                command.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDate.Date;
                SqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    data = new OnlineDeposits();
                    data.VenueName = SdlDB.SQLGetString(reader, 0);
                    // GetDateTime throws on a null value, so every selected row needs creation,
                    // arrival and departure dates.
                    data.DateCreated = reader.GetDateTime(1);
                    data.DateArrival = reader.GetDateTime(2);
                    data.DateDeparture = reader.GetDateTime(3);
                    data.Guest = SdlDB.SQLGetString(reader, 4);
                    data.DepositTotal = SdlDB.SQLGetDecimal(reader, 5);
                    data.AccommodationTotal = SdlDB.SQLGetDecimal(reader, 6);
                    data.WebResNumber = SdlDB.SQLGetString(reader, 7);
                    data.ChannelName = SdlDB.SQLGetString(reader, 8);
                    // Read before the payment-path checks below, which compare it with the
                    // configured terminal values.
                    string vcsTerminal = SdlDB.SQLGetString(reader, 9);
                    // A null percentage reads as 0, which selects the flat amount in column 11.
                    float commPerc = (reader.IsDBNull(10) ? 0 : reader.GetFloat(10));
                    if (commPerc != 0)
                    {
                        // A percentage commission is applied to the accommodation total, not to
                        // the deposit. Example: accommodation 2,000.00 at 10 gives 2000 × 0.1 =
                        // 200.00.
                        data.LordaliaCommission = data.AccommodationTotal * (decimal)(commPerc / 100f);
                    }
                    else
                    {
                        data.LordaliaCommission = SdlDB.SQLGetDecimal(reader, 11);
                    }
                    data.Company = SdlDB.SQLGetString(reader, 12);
                    data.IntegratorName = SdlDB.SQLGetString(reader, 13);
                    data.MerchantRef = SdlDB.SQLGetString(reader, 14);
                    // A null flag counts as accommodation, so the report shows the dates.
                    data.IsAccommodation = reader.IsDBNull(15) ? true : reader.GetBoolean(15);
                    // Blank booker names, or names containing GUEST in any case, fall back to the
                    // channel name, which makes LoadDeposits show the commission cells for that
                    // row.
                    if (data.Company.Trim() == "" || data.Company.ToUpper().Contains("GUEST"))
                    {
                        data.Company = data.ChannelName;
                    }

                    // format fields and store values
                    data.BankFees = 0.0m;
                    data.PayClient = 0.0m;
                    data.InvoiceClient = 0.0m;
                    data.VatOnComm = 0.0m;
                    data.GrossCommission = 0.0m;

                    // Column 16 is VenueID; it is used only to choose the payment path.
                    int venueID = SdlDB.SQLGetId(reader, 16);
                    // The money is treated as collected on behalf of the venue when ePay is active
                    // with the live id or when the terminal matches a configured terminal. Those
                    // rows get PayClient and bank fees, while ePay with any other id, or any other
                    // terminal, gets InvoiceClient instead.
                    if (BankClient.ePayActive(venueID))
                    {
                        if (BankClient.GetePayID(venueID) == SdlDB.ePayLive)
                        {
                            // if payment through ePay then not receiving payment
                            data.PayClient = data.DepositTotal - data.LordaliaCommission;
                            // Fees are charged only on a non-zero deposit.
                            if (data.DepositTotal != 0)
                            {
                                // Fee = deposit × percentage + 0.50. Example: with 3.5 percent, a
                                // 1,000.00 deposit gives 35.00 + 0.50 = 35.50, and with a 200.00
                                // commission PayClient is 800.00.
                                data.BankFees = (data.DepositTotal * (decimal)(SdlDB.VCSLordaliaPercentage / 100.0f)) + 0.5m;
                            }
                        }
                        else
                        {
                            // if payment through ePay then our commission needs to be invoiced to client
                            data.InvoiceClient = data.LordaliaCommission;
                        }
                    }
                    else if (vcsTerminal == SdlDB.VCSLordaliaTerminal || vcsTerminal == SdlDB.VCSLordaliaActivityTerminal)
                    {
                        // if the online booking uses the LordaliaBookNow terminal
                        // then admin will collect our commission and then invoice us
                        // else 
                        // client would need to invoice us
                        data.PayClient = data.DepositTotal - data.LordaliaCommission;
                        if (data.DepositTotal != 0)
                        {
                            // The same fee rule as on the live ePay path above.
                            data.BankFees = (data.DepositTotal * (decimal)(SdlDB.VCSLordaliaPercentage / 100.0f)) + 0.5m;
                        }
                    }
                    else
                    {
                        // if payment is not through lordalia then use our commission to invoice client
                        data.InvoiceClient = data.LordaliaCommission;
                    }

                    // calculate the rest given the Client commissions to lordalia then store values
                    if (data.LordaliaCommission != 0)
                    {
                        // The commission is treated as VAT-inclusive, so VAT is rate / (100 +
                        // rate) of it. Example: commission 115.00 at 15 percent gives 115 × 15 /
                        // 115 = 15.00 VAT and 100.00 before fees.
                        data.VatOnComm = data.LordaliaCommission * (decimal)(SdlDB.SAVATPercentage) / (100 + (decimal)(SdlDB.SAVATPercentage));
                        data.GrossCommission = data.LordaliaCommission - data.VatOnComm;
                        // Bank fees come out of the commission, so gross can fall below zero when
                        // the fees exceed the commission net of VAT. A zero commission skips this
                        // block and leaves VAT and gross at 0.
                        data.GrossCommission = data.GrossCommission - data.BankFees;
                    }

                    list.Add(data);

                }
                // The reader is closed before the connection on the normal path.
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                // The caught exception becomes the inner exception of the one thrown here.
                throw new Exception("Could not get details", ex);
            }
            return list;
        }

        /// <summary>
        /// Format a table header
        /// </summary>
        /// <param name="pVenueName">Venue name</param>
        /// <param name="pColCount">Column count</param>
        /// <returns>
        /// Returns a formatted html string
        /// </returns>
        private static string getHeader(string pVenueName, int pColCount)
        {
            string header;
            // Writes the venue name row and the 15 column headings, whose order must match the
            // cell order that LoadDeposits writes.
            header = "<tr class='tableheaderlight'><td align='center' colspan='" + pColCount.ToString() + "'><b>" + WebUtility.HtmlEncode(pVenueName) + "</b></td></tr>";
            header += "<tr class='tableheaderlight'>";
            header += "<th>Created</th><th>Arrival</th><th>Departure</th>";
            header += "<th>Guest</th><th>Booking Company</th><th>Web Reference</th><th>Merchant Reference</th>";
            header += "<th>Deposit</th><th>Accom Total</th><th>Lordalia Commission</th><th>Invoice Client</th><th>Pay To Client</th>";
            header += "<th>Vat on Commission</th><th>Banking Fees</th><th>Gross Commission</th>";
            header += "</tr>";
            return header;
        }

        /// <summary>
        ///  Resets the availability
        /// </summary>
        /// <param name="pName">integrator name</param>
        /// <param name="pVenueID">venue id</param>
        /// <returns>result</returns>
        public static string ResetAvail(string pName, int pVenueID)
        {
            string res = string.Empty;

            // Maps the integrator name to a sync type. A name with no case here, including the
            // TripAdvisor constant, returns an empty string rather than an error text.
            switch (pName)
            {
                case Integrators.Staah:
                    res = doResetAvail(SdlReservation.SyncType.Staah, pVenueID);

                    break;
                case Integrators.In1:
                    res = doResetAvail(SdlReservation.SyncType.In1, pVenueID);

                    break;
                case Integrators.BookingCom:
                    res = doResetAvail(SdlReservation.SyncType.BookingCom, pVenueID);

                    break;
                case Integrators.eRes:
                    res = doResetAvail(SdlReservation.SyncType.eRes, pVenueID);

                    break;
                case Integrators.SiteMinder:
                    res = doResetAvail(SdlReservation.SyncType.SiteMinder, pVenueID);

                    break;
                case Integrators.NBridge:
                    res = doResetAvail(SdlReservation.SyncType.NBridge, pVenueID);

                    break;
                case Integrators.Expedia:
                    res = doResetAvail(SdlReservation.SyncType.Expedia, pVenueID);

                    break;
                case Integrators.Agoda:
                    res = doResetAvail(SdlReservation.SyncType.Agoda, pVenueID);

                    break;
                case Integrators.Sabre:
                    res = doResetAvail(SdlReservation.SyncType.Sabre, pVenueID);

                    break;
                case Integrators.HostelWorld:
                    res = doResetAvail(SdlReservation.SyncType.HostelWorld, pVenueID);

                    break;
                case Integrators.MyAllocator:
                    res = doResetAvail(SdlReservation.SyncType.MyAllocator, pVenueID);

                    break;
                default:
                    break;
            }

            return res;
        }

        /// <summary>
        ///  Resets the availability
        /// </summary>
        /// <param name="pSyncType">sync type</param>
        /// <returns>result</returns>
        private static string doResetAvail(SdlReservation.SyncType pSyncType, int pVenueID)
        {
            // Starts as the failure text, which is returned as it is when no rooms load.
            string res = "ERROR - Could not reset availability";

            try
            {
                int venueID = pVenueID;
                DateTime start, end;
                ArrayList ProdID = new ArrayList();
                ArrayList ProdTypeID = new ArrayList();

                // The window starts today. By default it ends one year ahead less five days, which
                // is 360 days for a span without 29 February.
                start = DateTime.Today.Date;
                end = start.AddYears(1).AddDays(-5).Date;

                // Two sync types get two years less five days, one gets 445 days and one gets 16
                // months less five days; each check overrides only for its own type.
                if (pSyncType == SdlReservation.SyncType.SiteMinder || pSyncType == SdlReservation.SyncType.Staah)
                {
                    end = start.AddYears(2).AddDays(-5).Date;
                }

                if (pSyncType == SdlReservation.SyncType.Agoda)
                {
                    end = start.AddDays(445).Date;
                }

                if (pSyncType == SdlReservation.SyncType.BookingCom)
                {
                    end = start.AddMonths(16).AddDays(-5).Date;
                }

                // A null room array ends with the failure text.
                SdlRoom[] selRooms = SdlRoom.LoadAll(venueID, -1, true);
                if (selRooms == null)
                {
                    return res;
                }

                foreach (SdlRoom ROOM in selRooms)
                {
                    // Keeps the first ProductID met for each ProductTypeID, so availability is
                    // sent once per room type. Example: rooms (product 5, type 1), (6, 1) and (7,
                    // 2) give ProdID [5, 7].
                    if (!ProdTypeID.Contains(ROOM.ProductTypeID))
                    {
                        ProdID.Add(ROOM.ProductID);
                        ProdTypeID.Add(ROOM.ProductTypeID);
                    }
                }

                if (ProdID == null)
                {
                    return res;
                }

                bool passed = false;
                // The foreach casts each ArrayList item to int.
                foreach (int pid in ProdID)
                {
                    passed = false;
                    // A failed update is passed on to the outer handler, which reports the error
                    // instead of retrying.
                    while (!passed)
                    {
                        try
                        {
                            // Each product is updated over the whole window in one call; the first
                            // failure ends the method, so later products are not updated.
                            SdlReservation.UpdateAvail(start, end, pid, venueID, pSyncType);
                            passed = true;
                        }
                        catch { throw; }
                    }
                }
                // Returned only after every product has been updated.
                return res = "Reset Completed !";
            }
            catch (Exception ex)
            {
                // The exception message is appended to the reply text.
                return res = "ERROR - Could not reset availability !  - " + ex.Message;
            }
        }

        /// <summary>
        ///  Check if reservation exists from the CRS table
        /// </summary>
        /// <param name="pWebResNumber">WebRes Number</param>
        /// <param name="pDownloaded">True for historical, false for Row reservations</param>
        /// <returns>String</returns>
        public static string CheckReservationExists(string pWebResNumber, bool pDownloaded = true)
        {
            // Stays -1 when no row is read or the query fails, which the check at the end reports
            // as not found.
            int reservationID = -1;
            SqlConnection conn = SdlDB.newConnection();
            SqlDataReader reader = null;

            try
            {
                conn.Open();
                // The column switches between ReservationID and Row_ReservationID. The LIKE with a
                // leading wildcard matches any WebResNumber that ends with the given text, and
                // only the first row read is used. Example: "123" matches "AB123".
                SqlCommand command = new SqlCommand("SELECT " + (pDownloaded ? "ReservationID" : "Row_ReservationID") + " FROM SdReservations (NOLOCK) WHERE WebResNumber LIKE '%' + @WebResNumber", conn);
                // Null input becomes an empty string, and '%' + '' matches every row, so the first
                // row's id decides the reply.
                command.Parameters.AddWithValue("@WebResNumber", pWebResNumber ?? string.Empty);
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    reservationID = SdlDB.SQLGetId(reader, 0);
                }
            }
            catch
            {
                if (reader != null)
                {
                    reader.Close();
                }
                conn.Close();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                conn.Close();
            }

            // Zero or negative ids count as not found, as do failed queries, since they leave
            // reservationID at -1.
            if (reservationID <= 0)
            {
                return "Reservation not found !";
            }
            else
            {
                return "Reservation exists with folio (" + reservationID.ToString() + ") !";
            }
        }

        #region Unsaved Reservations

        /// <summary>
        /// Returns a default struct, with null strings and zero ids, when nothing matches or the
        /// query fails; errors are logged, not thrown. For a booking with several rooms, the last
        /// row read sets every field.
        /// </summary>
        public static UnsavedReservations GetReservationDetails(string pVCSRefNum)
        {
            UnsavedReservations reservation = new UnsavedReservations();
            string query = "SELECT R.DateCreated, R.BookID, R.VCSRefNum, (SELECT V.Name FROM SdVenues AS V (NOLOCK) WHERE V.VenueID = R.VenueID) AS Venue, " +
                            " (R.FirstName + ' ' + R.LastName) AS Guest, R.VenueID, R.VCSTerminal, R.IsActivity, T.DateArrive, T.DateDepart " +
                            " FROM TempReservation AS R (NOLOCK)" +
                            " INNER JOIN TempRoom AS T (NOLOCK) ON T.BookID = R.BookID" +
                            " WHERE R.VCSRefNum = @VCSRefNum";
            try
            {
                using (SqlConnection conn = SdlDB.newConnection())
                {
                    conn.Open();
                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        // A null reference is sent as an empty string.
                        command.Parameters.AddWithValue("@VCSRefNum", pVCSRefNum ?? string.Empty);
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            // With no rows the loop is skipped and the default struct is returned.
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    reservation.VenueName = SdlDB.SQLGetString(reader, 3);
                                    reservation.GuestName = SdlDB.SQLGetString(reader, 4);
                                    reservation.VCSRefNum = SdlDB.SQLGetString(reader, 2);
                                    reservation.Created = SdlDB.SQLGetDateTime(reader[0]);
                                    reservation.BookID = SdlDB.SQLGetId(reader, 1);
                                    reservation.VenueID = SdlDB.SQLGetId(reader, 5);
                                    reservation.TerminalID = SdlDB.SQLGetString(reader, 6);
                                    reservation.IsActivity = !reader.IsDBNull(7) && reader.GetBoolean(7);
                                    reservation.Arrival = SdlDB.SQLGetDateTime(reader[8]);
                                    reservation.Departure = SdlDB.SQLGetDateTime(reader[9]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so callers cannot tell a failure from a missing
                // reservation.
                SdlDB.APIWriteLog(-1, ex, SdlDB.LogType.System);
            }
            return reservation;
        }

        /// <summary>
        /// Get Not Completed Reservations And Not VCS Transacted
        /// </summary>
        /// <param name="pVCSRefNum">VCSRefNum</param>
        /// <returns>List<UnsavedReservations></returns>
        public static List<UnsavedReservations> GetUnSavedReservations(string pVCSRefNum = "")
        {
            List<UnsavedReservations> reservations = new List<UnsavedReservations>();
            string query = "SELECT R.DateCreated, R.BookID, R.VCSRefNum, (SELECT V.Name FROM SdVenues AS V (NOLOCK) WHERE V.VenueID = R.VenueID) AS Venue, " +
                             "(ISNULL(R.FirstName,'') + ' ' + ISNULL(R.LastName,'')) AS Guest, R.VenueID, R.VCSTerminal, R.IsActivity, T.DateArrive, T.DateDepart" +
                             " FROM TempReservation AS R (NOLOCK)" +
                             " INNER JOIN TempRoom AS T (NOLOCK) ON T.BookID = R.BookID ";
            // Without a reference the query lists bookings from the last seven days that have no
            // WebResNumber, oldest first. With a reference it returns every room row for that
            // reference, in no set order.
            string where = (string.IsNullOrEmpty(pVCSRefNum) ? "WHERE R.WebResNumber IS NULL AND R.DateCreated > DATEADD(DAY,-7,GETDATE()) ORDER BY R.DateCreated" : "WHERE R.VCSRefNum = @VCSRefNum");
            query += where;
            try
            {
                using (SqlConnection conn = SdlDB.newConnection())
                {
                    conn.Open();
                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        // The parameter is added only when the query text uses @VCSRefNum.
                        if (!string.IsNullOrEmpty(pVCSRefNum))
                        {
                            command.Parameters.AddWithValue("@VCSRefNum", pVCSRefNum);
                        }
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // One entry per joined room row, so a booking with two rooms
                                    // appears twice.
                                    UnsavedReservations reservation = new UnsavedReservations();
                                    reservation.VenueName = SdlDB.SQLGetString(reader, 3);
                                    reservation.GuestName = SdlDB.SQLGetString(reader, 4);
                                    reservation.VCSRefNum = SdlDB.SQLGetString(reader, 2);
                                    reservation.Created = SdlDB.SQLGetDateTime(reader[0]);
                                    reservation.BookID = SdlDB.SQLGetId(reader, 1);
                                    reservation.VenueID = SdlDB.SQLGetId(reader, 5);
                                    reservation.TerminalID = SdlDB.SQLGetString(reader, 6);
                                    reservation.IsActivity = !reader.IsDBNull(7) && reader.GetBoolean(7);
                                    reservation.Arrival = SdlDB.SQLGetDateTime(reader[8]);
                                    reservation.Departure = SdlDB.SQLGetDateTime(reader[9]);
                                    reservations.Add(reservation);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an error the rows read so far are still returned, with the error only logged.
                SdlDB.APIWriteLog(-1, ex, SdlDB.LogType.System);
            }
            return reservations;
        }

        /// <summary>
        /// Gets the VCS transaction for the reservation's terminal and reference
        /// </summary>
        /// <param name="pUnsavedRes">UnsavedReservations object</param>
        /// <returns>
        /// true if transacted
        /// </returns>
        public static bool GetVCSTransaction(UnsavedReservations pUnsavedRes, out string pResponse)
        {
            // pResponse is set before any call, so it is empty on every early false.
            pResponse = string.Empty;
            try
            {
                using (LANREVO.VCSQueryService.VCSQueryWCF query = new LANREVO.VCSQueryService.VCSQueryWCF())
                {
                    LANREVO.VCSQueryService.TransactionViewResponse response = new LANREVO.VCSQueryService.TransactionViewResponse();
                    // Looks up the transaction by terminal id and reference, using the configured
                    // query account.
                    response = query.GetTransactionByTIDAndReference(SdlDB.VCSLordaliaQueryUserName, SdlDB.VCSLordaliaQueryPassword, pUnsavedRes.TerminalID, pUnsavedRes.VCSRefNum);
                    // A null reply is logged as an API error and treated as not transacted.
                    if (response == null)
                    {
                        SdlDB.APIWriteLog(pUnsavedRes.VenueID, new Exception("Error in VCS Response"), SdlDB.LogType.API);
                        return false;
                    }
                    // Every reply is logged before its code is checked.
                    SdlDB.WriteLog(response, pUnsavedRes.VenueID, SdlDB.LogType.API);

                    // The bank response text is passed out even when the code below leads to
                    // false.
                    pResponse = response.BankResponse;
                    // Code 9007 returns false without logging. Any other code except 0000 is
                    // logged with the terminal and reference and also returns false.
                    if (response.VCSResponseCode == "9007")
                    {
                        return false;
                    }
                    else if (response.VCSResponseCode != "0000")
                    {
                        string strEx = response.VCSResponseMessage;
                        strEx += " \nTerminalID = " + pUnsavedRes.TerminalID + " \nVCSRefNum = " + pUnsavedRes.VCSRefNum;
                        SdlDB.APIWriteLog(pUnsavedRes.VenueID, new Exception(strEx), SdlDB.LogType.API);
                        return false;
                    }
                    // With code 0000 the result is true only when the bank response contains
                    // "approve" in any case, for example "Approved".
                    return response.BankResponse.ToLower().Contains("approve");
                }
            }
            catch (WebException ex)
            {
                // Only WebException is caught here; other exceptions reach the caller.
                SdlDB.APIWriteLog(pUnsavedRes.VenueID, ex, SdlDB.LogType.API);
            }
            return false;
        }
        #endregion

        /// <summary>
        ///  Get undelivered reservations
        /// </summary>
        /// <returns>object </returns>
        public static List<object> GetUndeliveredReservations()
        {
            // Lists reservations that have no ReservationID yet but do have a WebResNumber, depart
            // now or later, and have HideSupport false. Venues linked to any lite channel are left
            // out, and rows are ordered by venue and arrival.
            string query = @"SELECT
										  (SELECT Name FROM SdVenues (NOLOCK) WHERE VenueID=SdReservations.VenueID) As [Venue Name] 
										,VenueID
										,Row_ReservationID as [CRS Folio]
										,WebResNumber as [Reference]
										,(SELECT FirstName + ' - ' + LastName FROM SdContacts (NOLOCK) WHERE Row_ContactID=(SELECT top 1 Row_ContactID FROM SxReservationContacts (NOLOCK) WHERE Row_ReservationID=SdReservations.Row_ReservationID)) as [Guest Name]
										,DateArrival as [Arrival]
										,DateDeparture as [Departure]
										,DateCreated [Created]
									FROM SdReservations 
									(NOLOCK) WHERE ReservationID IS NULL
									AND WebResNumber IS NOT NULL
									AND DateDeparture >= getdate()
									AND HideSupport=" + SdlDB.SQLBoolean(false) + " AND VenueID NOT IN (SELECT vc.VenueID FROM SdVenueChannels AS vc WHERE vc.VenueID=SdReservations.VenueID AND vc.ChannelID IN (SELECT ChannelID from SdChannels where IsLiteChannel=" + SdlDB.SQLBoolean(true) + ")) ORDER BY VenueID,DateArrival";

            SqlConnection conn = SdlDB.newConnection();
            SqlDataReader reader = null;
            List<object> list = new List<object>();
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(query, conn);
                // The column order of the query fixes the reader indexes 0 to 7 below.
                reader = cmd.ExecuteReader();

                // An empty result gives one placeholder row with VenueName "No Bookings" and empty
                // strings, so the list is never empty.
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        list.Add(new
                        {
                            VenueName = SdlDB.SQLGetString(reader, 0),
                            VenueID = SdlDB.SQLGetId(reader, 1),
                            CRSFolio = SdlDB.SQLGetId(reader, 2),
                            ReservationRef = SdlDB.SQLGetString(reader, 3),
                            GuestName = SdlDB.SQLGetString(reader, 4),
                            ArrivalDate = SdlDB.SQLGetDateTime(reader[5]),
                            DepartureDate = SdlDB.SQLGetDateTime(reader[6]),
                            BookingDate = SdlDB.SQLGetDateTime(reader[7])
                        });
                    }
                }
                else
                {
                    list.Add(new
                    {
                        VenueName = "No Bookings",
                        VenueID = "",
                        CRSFolio = "",
                        ReservationRef = "",
                        GuestName = "",
                        ArrivalDate = "",
                        DepartureDate = "",
                        BookingDate = ""
                    });
                }
            }
            catch (Exception ex)
            {
                // On an error the exception object goes into VenueID, so that property holds an
                // int, a string or an exception depending on the path taken.
                list.Add(new
                {
                    VenueName = "ERROR",
                    VenueID = ex,
                    CRSFolio = "",
                    ReservationRef = "",
                    GuestName = "",
                    ArrivalDate = "",
                    DepartureDate = "",
                    BookingDate = ""
                });
            }
            finally
            {
                // The finally block closes the reader and connection on every path.
                if (reader != null)
                {
                    reader.Close();
                }
                conn.Close();
            }
            return list;
        }

        /// <summary>
        /// Runs the SRSWarnings stored procedure and turns its first result set into Warning and
        /// VenueList pairs. No rows give a single "No Warnings" entry, and an error gives an ERROR
        /// entry carrying the exception.
        /// </summary>
        public static List<object> GetUndeliveredReservationsWarnings()
        {
            List<object> list = new List<object>();
            SqlConnection conn = SdlDB.newConnection();
            SqlDataAdapter read = new SqlDataAdapter("SRSWarnings", conn);
            // A timeout of 0 lets the procedure run without a time limit.
            read.SelectCommand.CommandTimeout = 0;
            read.SelectCommand.CommandType = CommandType.StoredProcedure;
            DataSet data = new DataSet();
            try
            {
                conn.Open();
                // The connection is opened before Fill, so it stays open until the finally block
                // closes it.
                read.Fill(data);
                // Tables[0] throws if the procedure returns no result set, and that lands in the
                // catch.
                if (data != null && data.Tables[0] != null && data.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in data.Tables[0].Rows)
                    {
                        // The first two columns of each row are read as strings.
                        list.Add(new { Warning = SdlDB.DataSetGetString(row[0]), VenueList = SdlDB.DataSetGetString(row[1]) });
                    }
                }
                else
                {
                    list.Add(new { Warning = "No Warnings", VenueList = "" });
                }
            }
            catch (Exception ex)
            {
                list.Add(new { Warning = "ERROR", VenueList = ex });
            }
            finally
            {
                conn.Close();
            }

            return list;
        }

        #region Room Codes Comparison Generation

        /// <summary>
        /// Builds an HTML table of room and rate codes from XML nodes for the Agoda or BookingCom
        /// channel ids; other ids get only the two heading rows. Errors are logged and an empty
        /// string is returned.
        /// </summary>
        public static string GenerateCodesTable(SdlDB.ChannelID pIntegrator, string pVenueName, XmlNodeList pRooms, XmlNodeList pRateplans, string pHotelName)
        {
            string HtmlStr = string.Empty;
            string roomName = "";
            string roomCode = "";
            string rateName = "";
            string rateCode = "";

            try
            {
                //Get the hotel name from the first room node
                if (pIntegrator == SdlDB.ChannelID.BookingCom)
                {
                    string BookingComHotelName = string.Empty;
                    foreach (XmlNode node in pRooms)
                    {
                        // A node without hotel_name throws, and the outer catch turns that into an
                        // empty result.
                        BookingComHotelName = node.Attributes["hotel_name"].Value;
                        if (!string.IsNullOrEmpty(BookingComHotelName))
                            break;
                    }
                    // The first non-empty hotel_name replaces pHotelName in the title.
                    if (!string.IsNullOrEmpty(BookingComHotelName))
                        pHotelName = BookingComHotelName;
                }


                Table table = new Table();
                table.CssClass = "table table-bordered table-hover table-striped";
                TableHeaderRow headerRow = new TableHeaderRow();
                // cell is the header row's own collection, so adding through cell or through
                // headerRow.Cells has the same effect.
                TableCellCollection cell = headerRow.Cells;
                {
                    // The venue and hotel names are HTML-encoded; the integrator part is the enum
                    // name.
                    cell.Add(new TableCell { Text = pIntegrator.ToString() + " Codes: (" + WebUtility.HtmlEncode(pVenueName) + " - " + WebUtility.HtmlEncode(pHotelName) + ")", CssClass = "col-1" });
                    headerRow.Cells.Add(new TableCell { Text = "", CssClass = "col-2" });
                    // For the MyAllocator value the heading row has two cells, while the info row
                    // below always has four.
                    if (pIntegrator != SdlDB.ChannelID.MyAllocator)
                    {
                        headerRow.Cells.Add(new TableCell { Text = "", CssClass = "col-3" });
                        headerRow.Cells.Add(new TableCell { Text = "", CssClass = "col-4" });
                    }
                    headerRow.CssClass = "tableheader";
                    table.Rows.Add(headerRow);

                    TableHeaderRow infoRow = new TableHeaderRow();
                    infoRow.Cells.Add(new TableCell { Text = "Room Name", CssClass = "col-1" });
                    infoRow.Cells.Add(new TableCell { Text = "Room Code", CssClass = "col-2" });
                    infoRow.Cells.Add(new TableCell { Text = "Rate Name", CssClass = "col-3" });
                    infoRow.Cells.Add(new TableCell { Text = "Rate Code", CssClass = "col-4" });
                    infoRow.CssClass = "tableheader";
                    table.Style["border-collapse"] = "collapse";
                    table.Rows.Add(infoRow);
                    #region Agoda

                    // Every room is paired with every rate plan, giving rooms × rate plans rows;
                    // for example, 3 rooms and 2 plans make 6 rows.
                    if (pIntegrator == SdlDB.ChannelID.Agoda)
                    {
                        foreach (XmlNode node in pRooms)
                        {
                            // A missing attribute throws, and the table is dropped through the
                            // catch.
                            roomName = WebUtility.HtmlEncode(node.Attributes["room_name"].Value);
                            roomCode = WebUtility.HtmlEncode(node.Attributes["room_id"].Value);

                            foreach (XmlNode node2 in pRateplans)
                            {
                                rateName = WebUtility.HtmlEncode(node2.Attributes["rateplan_name"].Value);
                                rateCode = WebUtility.HtmlEncode(node2.Attributes["rateplan_id"].Value);

                                TableRow row = new TableRow();
                                row.Cells.Add(new TableCell { Text = roomName, CssClass = "roomName" });
                                row.Cells.Add(new TableCell { Text = roomCode, CssClass = "roomCode" });
                                row.Cells.Add(new TableCell { Text = rateName, CssClass = "rateName" });
                                row.Cells.Add(new TableCell { Text = rateCode, CssClass = "rateCode" });
                                table.Rows.Add(row);
                            }
                        }
                    }
                    #endregion
                    #region BookingCom

                    //<room id="222" room_name="Oak Room" rooms_to_sell="1" max_persons="4">
                    //  <unit id="-1282140" unit_label="Oak Room 1"/>
                    //  <unit id="2119325" unit_label="Yellowwood 1"/>
                    //</room>

                    //<rate id="7451889" rate_description="Bar" rate_name="Bar" room_id="222" room_name="Oak Room" / >

                    else if (pIntegrator == SdlDB.ChannelID.BookingCom)
                    {
                        // Rates are read two levels below each room node, from its children and
                        // then their children, and each element reached there must carry rate_name
                        // and id.
                        foreach (XmlNode node in pRooms)
                        {
                            roomName = WebUtility.HtmlEncode(node.Attributes["room_name"].Value);
                            roomCode = WebUtility.HtmlEncode(node.Attributes["id"].Value);

                            foreach (XmlNode domainUnits in node.ChildNodes)
                            {
                                foreach (XmlNode node2 in domainUnits.ChildNodes)
                                {
                                    rateName = WebUtility.HtmlEncode(node2.Attributes["rate_name"].Value);
                                    rateCode = WebUtility.HtmlEncode(node2.Attributes["id"].Value);

                                    TableRow row = new TableRow();
                                    row.Cells.Add(new TableCell { Text = roomName, CssClass = "roomName" });
                                    row.Cells.Add(new TableCell { Text = roomCode, CssClass = "roomCode" });
                                    row.Cells.Add(new TableCell { Text = rateName, CssClass = "rateName" });
                                    row.Cells.Add(new TableCell { Text = rateCode, CssClass = "rateCode" });
                                    table.Rows.Add(row);
                                }
                            }
                        }
                    }
                    #endregion
                    // The rendered HTML is returned only when the whole build succeeded.
                    HtmlStr = WebUiTableToString(table);
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, -1, SdlDB.LogType.System);
            }
            return HtmlStr;
        }

        /// <summary>
        /// Parses pReturnedXML as a JSON object and lists either its RoomTypes or its Properties
        /// array. Only the MyAllocator value gets data rows; other ids get headings only, and
        /// pHotelName is not used.
        /// </summary>
        public static string GenerateCodesTable(SdlDB.ChannelID pIntegrator, string pVenueName, bool pIsRoom, string pReturnedXML, string pHotelName)
        {
            string HtmlStr = string.Empty;
            string roomName = "";
            string roomCode = "";

            try
            {
                // Text that is not a JSON object throws, ending in the catch with an empty result.
                JObject jsonObj = JObject.Parse(pReturnedXML);
                JArray nodeArr = new JArray();
                // A missing key makes the cast yield null, and the loop below then throws into the
                // catch.
                if (pIsRoom)
                    nodeArr = (JArray)jsonObj["RoomTypes"];
                else
                    nodeArr = (JArray)jsonObj["Properties"];

                Table table = new Table();
                table.CssClass = "table table-bordered table-hover table-striped";
                TableHeaderRow headerRow = new TableHeaderRow();
                headerRow.Cells.Add(new TableCell { Text = pIntegrator.ToString() + " Codes: (" + WebUtility.HtmlEncode(pVenueName) + ")", CssClass = "col-1" });
                headerRow.Cells.Add(new TableCell { Text = "", CssClass = "col-2" });
                if (pIntegrator != SdlDB.ChannelID.MyAllocator)
                {
                    headerRow.Cells.Add(new TableCell { Text = "", CssClass = "col-3" });
                    headerRow.Cells.Add(new TableCell { Text = "", CssClass = "col-4" });
                }
                headerRow.CssClass = "tableheader";
                table.Rows.Add(headerRow);

                TableHeaderRow infoRow = new TableHeaderRow();
                // The headings say Room or Property to match the chosen array.
                infoRow.Cells.Add(new TableCell { Text = (pIsRoom ? "Room" : "Property") + " Name", CssClass = "col-1" });
                infoRow.Cells.Add(new TableCell { Text = (pIsRoom ? "Room" : "Property") + " Code", CssClass = "col-2" });
                // Rate headings are left out for the MyAllocator value, since its rows have only
                // two cells.
                if (pIntegrator != SdlDB.ChannelID.MyAllocator)
                {
                    infoRow.Cells.Add(new TableCell { Text = "Rate Name", CssClass = "col-3" });
                    infoRow.Cells.Add(new TableCell { Text = "Rate Code", CssClass = "col-4" });
                }
                infoRow.CssClass = "tableheader";
                table.Style["border-collapse"] = "collapse";
                table.Rows.Add(infoRow);

                #region MyAllocator
                if (pIntegrator == SdlDB.ChannelID.MyAllocator)
                {
                    if (pIsRoom)
                    {
                        foreach (JObject node in (JToken)nodeArr)
                        {
                            // Entries flagged by the Disabled check are skipped. Label and RoomId
                            // must be present, or the whole table is dropped through the catch.
                            if (node["Disabled"] != null && node["Disabled"].ToString() == "true")
                                continue;

                            roomName = WebUtility.HtmlEncode(node["Label"].ToString());
                            roomCode = WebUtility.HtmlEncode(node["RoomId"].ToString());

                            TableRow row = new TableRow();
                            row.Cells.Add(new TableCell { Text = roomName, CssClass = "roomName" });
                            row.Cells.Add(new TableCell { Text = roomCode, CssClass = "roomCode" });
                            table.Rows.Add(row);
                        }
                    }
                    else
                    {

                        string propName = "";
                        string propCode = "";
                        foreach (JObject node in (JToken)nodeArr)
                        {
                            // Property rows reuse the room CSS classes; name and id must be
                            // present.
                            propName = WebUtility.HtmlEncode(node["name"].ToString());
                            propCode = WebUtility.HtmlEncode(node["id"].ToString());

                            TableRow row = new TableRow();
                            row.Cells.Add(new TableCell { Text = propName, CssClass = "roomName" });
                            row.Cells.Add(new TableCell { Text = propCode, CssClass = "roomCode" });
                            table.Rows.Add(row);
                        }
                    }
                }
                #endregion
                // Rendering happens only after every entry has been read.
                HtmlStr = WebUiTableToString(table);

            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, -1, SdlDB.LogType.System);
            }
            return HtmlStr;
        }

        #endregion

        #region JSON

        /// <summary>
        /// Convert Json to String
        /// </summary>
        /// <param name="pValue">value to convert</param>
        /// <returns>string</returns>
        public static string ConvertJsonToString(object pValue)
        {
            // Compact output with null members left out. MissingMemberHandling applies only when
            // reading, so it does not affect SerializeObject.
            var settings = new JsonSerializerSettings
            {
                Formatting = Newtonsoft.Json.Formatting.None,
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            return JsonConvert.SerializeObject(pValue, settings);
        }

        #endregion

        #region WEB

        /// <summary>
        /// Converts a table to a string
        /// </summary>
        /// <param name="pTable">data to convert</param>
        /// <returns>string</returns>
        private static string WebUiTableToString(Table pTable)
        {
            string html = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                // RenderControl writes the table's HTML through the HtmlTextWriter into the
                // StringWriter, whose text becomes the result.
                pTable.RenderControl(new HtmlTextWriter(sw));
                html = sw.ToString();

            }
            return html;
        }

        #endregion

        #region MyAllocator

        /// <summary>
        /// Chooses which request JSON GetMyAllocatorRequest builds.
        /// </summary>
        public enum MyAllocatorRequests
        {
            VendorSet,
            RoomList,
            PropertyList
        }

        /// <summary>
        /// Get MyAllocator Request
        /// </summary>
        /// <param name="pMyAllocatorRequests">MyAllocator Requests</param>
        /// <param name="pValue1">
        /// VendorSet = URL,
        /// RoomList = userToken,
        /// PropertyList = userToken,
        /// </param>
        /// <param name="pValue2">
        /// VendorSet = Password,
        /// RoomList = PropertyID,
        /// </param>
        /// <returns></returns>
        public static string GetMyAllocatorRequest(MyAllocatorRequests pMyAllocatorRequests, string pValue1, string pValue2)
        {
            // Each value picks one builder; PropertyList ignores pValue2, and an undefined value
            // returns an empty string.
            switch (pMyAllocatorRequests)
            {
                case MyAllocatorRequests.VendorSet:
                    return GetVendorSetRequest(pValue1, pValue2);
                case MyAllocatorRequests.RoomList:
                    return GetRoomListRequest(pValue1, pValue2);
                case MyAllocatorRequests.PropertyList:
                    return GetPropertyListRequest(pValue1);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// define a vendorSet request for MyAllocator
        /// </summary>
        /// <returns>return</returns>
        private static string GetVendorSetRequest(string pURL, string pPassword)
        {
            // Vendor credentials come from the stored integrator codes for this channel, with -1
            // as the second argument.
            RateRule.IntegratorCodes mInt = RateRule.GetIntegratorCodes(SdlDB.ChannelID.MyAllocator, -1);

            // Keys containing slashes are plain property names, so the JSON is flat, shaped like
            // {"Auth/VendorId":…,"Callback/NotifyBooking":false}.
            return ConvertJsonToString(new JObject
            {
                ["Auth/VendorId"] = mInt.UserName,
                ["Auth/VendorPassword"] = mInt.Password,
                ["Callback/URL"] = pURL,
                ["Callback/Password"] = pPassword,
                ["Callback/NotifyBooking"] = false
            });
        }

        /// <summary>
        /// Define a roomList request for MyAllocator
        /// </summary>
        /// <returns></returns>
        private static string GetRoomListRequest(string pMyAllocatorUserToken, string pHotelCode)
        {
            // The same vendor credentials as the other builders, looked up again on each call.
            RateRule.IntegratorCodes mInt = RateRule.GetIntegratorCodes(SdlDB.ChannelID.MyAllocator, -1);

            // The user token and property id are added next to the vendor credentials in the same
            // flat layout.
            return ConvertJsonToString(new JObject
            {
                ["Auth/VendorId"] = mInt.UserName,
                ["Auth/VendorPassword"] = mInt.Password,
                ["Auth/UserToken"] = pMyAllocatorUserToken,
                ["Auth/PropertyId"] = pHotelCode
            });
        }

        /// <summary>
        /// Define a propertyList request for MyAllocator
        /// </summary>
        /// <returns></returns>
        private static string GetPropertyListRequest(string pMyAllocatorUserToken)
        {
            // Repeats the credential lookup; only the user token is added.
            RateRule.IntegratorCodes mInt = RateRule.GetIntegratorCodes(SdlDB.ChannelID.MyAllocator, -1);

            // Like the room list request but without a property id.
            return ConvertJsonToString(new JObject
            {
                ["Auth/VendorId"] = mInt.UserName,
                ["Auth/VendorPassword"] = mInt.Password,
                ["Auth/UserToken"] = pMyAllocatorUserToken
            });
        }

        #endregion
    }
}
