/*
 * Holds venue data and reads and writes the SdVenues table. SdlVenue is a plain serializable
 * carrier, and SdlVenues fills it and the nested log-in classes from SQL through SdlDB
 * connections. loadAPIVenues reads a fixed column list by position into APIVenue, and loadAll
 * reuses it but keeps only the ID and name. getVenueCodes, GetServiceURL and getEmail build column
 * names and share readVenueColumns, which returns one venue row as an object array.
 * UpdateIntegrators runs a caller-built SET list, GetVCSTerminal picks a card terminal by channel
 * and then by venue, and every failure is logged and rethrown wrapped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LANREVO
{
    /// <summary>A venue of the central database, with the details its web pages show.</summary>
    [Serializable]
    public class SdlVenue
    {
        public int VenueID { get; set; }
        public int Rooms { get; set; }
        public string Name { get; set; }
        public string Groupname1 { get; set; }
        public string Groupname2 { get; set; }
        public string Groupname3 { get; set; }
        public string PostalAddress { get; set; }
        public string PostalProv { get; set; }
        public string PostalCode { get; set; }
        public string PostalCity { get; set; }
        public int PostalCountryID { get; set; }
        public string PhysicalAddress { get; set; }
        public string PhysicalProv { get; set; }
        public string PhysicalCode { get; set; }
        public string PhysicalCity { get; set; }
        public int PhysicalCountryID { get; set; }
        public string AdminFirstname { get; set; }
        public string AdminLastname { get; set; }
        public string AdminCell { get; set; }
        public string AdminTell { get; set; }
        public string AdminFax { get; set; }
        public string AdminEmail { get; set; }
        public string TechicalFirstname { get; set; }
        public string TechicalLastname { get; set; }
        public string TechicalCell { get; set; }
        public string TechicalTell { get; set; }
        public string TechicalFax { get; set; }
        public string TechicalEmail { get; set; }
        public float CommPerc { get; set; }
        public decimal CommAmount { get; set; }
        public decimal CommMontlyAmount { get; set; }
        public int CommCurrency { get; set; }
        public int CommAuthorised { get; set; }
        public string Child1Text { get; set; }
        public string Child2Text { get; set; }
        public string Child3Text { get; set; }
        public System.Collections.ArrayList Location { get; set; }
        public System.Collections.ArrayList FacilitiesProvided { get; set; }
        public System.Collections.ArrayList ExtWebsites { get; set; }
        public string VenueType { get; set; }
        public decimal SinglesFrom { get; set; }
        public decimal DormsFrom { get; set; }
        public decimal SharingFrom { get; set; }
        public int StarGrading { get; set; }
        public bool UseTax { get; set; }
        public float TaxPercentage { get; set; }
        public string Website { get; set; }
        public string ChildPolicy { get; set; }
        public string ChildPolicy2 { get; set; }
        public int MaxGuests { get; set; }
        public string WebDescriptionShort { get; set; }
        public string TermsAndConditions { get; set; }
        public string Attractions { get; set; }
        public string EventsAcivities { get; set; }
        public string LanguagesSpoken { get; set; }
        public string TimeArrive { get; set; }
        public string TimeDepart { get; set; }
        public string Directions { get; set; }
        public string WebCancellationPolicy { get; set; }
        public string WebCancellationPolicy2 { get; set; }
        public string DistFromAirport { get; set; }
        public string AirportName { get; set; }
        public string AirportCode { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public string ProvisionalStatusFontColour { get; set; }
        public string ProvisionalStatusFillColour { get; set; }
        public string ConfirmedStatusFontColour { get; set; }
        public string ConfirmedStatusFillColour { get; set; }
        public string InHouseStatusFontColour { get; set; }
        public string InHouseStatusFillColour { get; set; }
        public string CheckedOutStatusFontColour { get; set; }
        public string CheckedOutStatusFillColour { get; set; }
        public string ActiveOutStatusFontColour { get; set; }
        public string ActiveOutStatusFillColour { get; set; }
        public bool GuestIdentification { get; set; }
        public bool InformArrivalTime { get; set; }
        public bool Renovation { get; set; }
        public DateTime RenovationFrom { get; set; }
        public DateTime RenovationTo { get; set; }
        public bool PayBeforeStay { get; set; }
        public bool SecurityDeposit { get; set; }
        public decimal SecurityDepositAmount { get; set; }
        public bool TattooRestriction { get; set; }
        public string PetsPolicy { get; set; }
        public bool HasRestaurant { get; set; }
        public decimal TransportPrice { get; set; }
        public decimal BreakfastPrice { get; set; }
        public string JourneyTime { get; set; }
        public bool TransportArranged { get; set; }
        public string TransportType { get; set; }
        public bool SaveCancelAsNoShow { get; set; }
        /// <summary>
        /// SdlVenue is [Serializable], and this Bitmap, like its ArrayList members, is among the
        /// types ServiceDataBinder lets binary service data carry.
        /// </summary>
        public System.Drawing.Bitmap LogoImage { get; set; }
        public bool EnforceModeOfTravel { get; set; }
        public bool EnforceBusinessSource { get; set; }
        public bool EnforceTelNo { get; set; }
        public bool EnforceMobileNo { get; set; }
        public bool EnforceAddress { get; set; }
        public bool EnforceNationality { get; set; }
        public bool EnforceIDPassport { get; set; }
        public bool ShowModeOfTravel { get; set; }
        public bool ShowBusinessSource { get; set; }
        public bool ShowTelNo { get; set; }
        public bool ShowMobileNo { get; set; }
        public bool ShowAddress { get; set; }
        public bool ShowNationality { get; set; }
        public bool ShowIDPassport { get; set; }
    }

    /// <summary>
    /// The venues of the central database (SdVenues) and their channel settings. The columns of
    /// a channel's settings carry the sync type's name as prefix (BookingComUserName,
    /// SiteMinderServiceURL ...).
    /// </summary>
    public class SdlVenues
    {
        /// <summary>A venue's log-in for one channel.</summary>
        public class VenueCodes
        {
            /// <summary>
            /// Both fields hold whatever DataSetGetString makes of the two columns that
            /// getVenueCodes reads.
            /// </summary>
            public string UserName;
            public string Password;
        }

        /// <summary>A venue with its log-ins for every channel interface.</summary>
        public class APIVenue
        {
            /// <summary>
            /// These fields follow the order of APIVenueColumns, which loadAPIVenues reads by
            /// position.
            /// </summary>
            public int VenueID;
            public string Name;
            public string In1UserName, In1Password;
            public string StaahUserName, StaahPassword;
            public string SiteMinderUserName, SiteMinderPassword, SiteMinderServiceURL;
            public string eResUserName, eResPassword, eResServiceURL;
            public string BookingComUserName, BookingComPassword, BookingComLegalEntityID;
            public bool BookingSuiteAuthorised, BookingComCAPIAuthorised;
            public string ExpediaUserName, ExpediaPassword;
            public bool ExpediaHotelCollect;
            public string TripAdvisorAPIKey;
            public string SabreUserName, SabrePassword;
            public string MyAllocatorUserToken;
            public string HostelWorldUserName, HostelWorldPassword;
        }

        /// <summary>
        /// There are twenty-six columns, read in this order by the i++ sequence in loadAPIVenues.
        /// Adding, removing or moving one here needs the same change there, or every later field
        /// shifts into the wrong member.
        /// </summary>
        private const string APIVenueColumns = "VenueID,Name,In1UserName,In1Password,StaahUserName,StaahPassword,SiteMinderUserName,SiteMinderPassword,SiteMinderServiceURL," +
            "eResUserName,eResPassword,eResServiceURL,BookingComUserName,BookingComPassword,BookingComLegalEntityID,BookingSuiteAuthorised,BookingComCAPIAuthorised," +
            "ExpediaUserName,ExpediaPassword,ExpediaHotelCollect,TripAdvisorAPIKey,SabreUserName,SabrePassword,MyAllocatorUserToken,HostelWorldUserName,HostelWorldPassword";

        /// <summary>The venues (with the given WHERE clause) and their channel log-ins.</summary>
        public static List<APIVenue> loadAPIVenues(string pWhere)
        {
            List<APIVenue> lVenues = new List<APIVenue>();
            try
            {
                using (SqlConnection lConn = SdlDB.newConnection())
                using (SqlCommand lCmd = new SqlCommand("SELECT " + APIVenueColumns + " FROM SdVenues WITH (NOLOCK) " + pWhere + " ORDER BY Name", lConn))
                {
                    lConn.Open();
                    using (SqlDataReader r = lCmd.ExecuteReader())
                        while (r.Read())
                        {
                            // i restarts at the first column for each row, and each read advances
                            // it by one, ending at 26.
                            int i = 0;
                            APIVenue v = new APIVenue();
                            v.VenueID = SdlDB.SQLGetId(r, i++); v.Name = SdlDB.SQLGetString(r, i++);
                            v.In1UserName = SdlDB.SQLGetString(r, i++); v.In1Password = SdlDB.SQLGetString(r, i++);
                            v.StaahUserName = SdlDB.SQLGetString(r, i++); v.StaahPassword = SdlDB.SQLGetString(r, i++);
                            v.SiteMinderUserName = SdlDB.SQLGetString(r, i++); v.SiteMinderPassword = SdlDB.SQLGetString(r, i++); v.SiteMinderServiceURL = SdlDB.SQLGetString(r, i++);
                            v.eResUserName = SdlDB.SQLGetString(r, i++); v.eResPassword = SdlDB.SQLGetString(r, i++); v.eResServiceURL = SdlDB.SQLGetString(r, i++);
                            v.BookingComUserName = SdlDB.SQLGetString(r, i++); v.BookingComPassword = SdlDB.SQLGetString(r, i++); v.BookingComLegalEntityID = SdlDB.SQLGetString(r, i++);
                            v.BookingSuiteAuthorised = SdlDB.SQLGetBoolean(r, i++); v.BookingComCAPIAuthorised = SdlDB.SQLGetBoolean(r, i++);
                            v.ExpediaUserName = SdlDB.SQLGetString(r, i++); v.ExpediaPassword = SdlDB.SQLGetString(r, i++); v.ExpediaHotelCollect = SdlDB.SQLGetBoolean(r, i++);
                            v.TripAdvisorAPIKey = SdlDB.SQLGetString(r, i++);
                            v.SabreUserName = SdlDB.SQLGetString(r, i++); v.SabrePassword = SdlDB.SQLGetString(r, i++);
                            v.MyAllocatorUserToken = SdlDB.SQLGetString(r, i++);
                            v.HostelWorldUserName = SdlDB.SQLGetString(r, i++); v.HostelWorldPassword = SdlDB.SQLGetString(r, i++);
                            lVenues.Add(v);
                        }
                }
            }
            catch (Exception ex)
            {
                // A load that spans many venues has no single venue to log under, so it logs under
                // -1.
                SdlDB.WriteLog(ex, -1, SdlDB.LogType.System);
                // The original error stays as the InnerException of the wrapper; callers see only
                // the generic message.
                throw new Exception("Could not load venues", ex);
            }
            return lVenues;
        }

        /// <summary>Every venue, by name.</summary>
        public static SdlVenue[] loadAll()
        {
            List<SdlVenue> lVenues = new List<SdlVenue>();
            // All the log-in columns are loaded, but only the ID and name are copied; every other
            // SdlVenue member keeps its default.
            foreach (APIVenue v in loadAPIVenues(string.Empty))
                lVenues.Add(new SdlVenue { VenueID = v.VenueID, Name = v.Name });
            return lVenues.ToArray();
        }

        /// <summary>Sets columns of a venue: pSet is the SET list, with its values as parameters.</summary>
        public static bool UpdateIntegrators(int pVenueID, string pSet, List<SqlParameter> pParameters)
        {
            try
            {
                using (SqlConnection lConn = SdlDB.newConnection())
                using (SqlCommand lCmd = new SqlCommand("UPDATE SdVenues SET " + pSet + " WHERE VenueID=@VenueID", lConn))
                {
                    lCmd.Parameters.AddRange(pParameters.ToArray());
                    lCmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = pVenueID;
                    lConn.Open();
                    // This returns true when at least one row changed; an unknown venue gives
                    // false rather than an exception.
                    return lCmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not update venue", ex);
            }
        }

        /// <summary>A venue's log-in for the sync type's channel.</summary>
        public static VenueCodes getVenueCodes(int pVenueID, SdlReservation.SyncType pSyncType)
        {
            // Column names come from the enum member's name: SyncType.SiteMinder reads
            // SiteMinderUserName and SiteMinderPassword. A sync type without such columns makes
            // the query fail and throws.
            object[] lValues = readVenueColumns(pVenueID, pSyncType + "UserName", pSyncType + "Password");
            // When the venue row is missing, both array slots are still null and go to
            // DataSetGetString as they are.
            return new VenueCodes { UserName = SdlDB.DataSetGetString(lValues[0]), Password = SdlDB.DataSetGetString(lValues[1]) };
        }

        /// <summary>The address of the sync type's service for the venue.</summary>
        public static string GetServiceURL(int pVenueID, SdlReservation.SyncType pSyncType)
        {
            // The sync type's name must prefix an existing column, as it does in
            // SiteMinderServiceURL and eResServiceURL from APIVenueColumns.
            return SdlDB.DataSetGetString(readVenueColumns(pVenueID, pSyncType + "ServiceURL")[0]);
        }

        /// <summary>
        /// This is a shortcut for GetServiceURL with the SiteMinder sync type.
        /// </summary>
        public static string getSiteMinderServiceURL(int pVenueID)
        {
            return GetServiceURL(pVenueID, SdlReservation.SyncType.SiteMinder);
        }

        public static string getEmail(int pVenueID)
        {
            // Reads the venue's Email column through the same single-row helper.
            return SdlDB.DataSetGetString(readVenueColumns(pVenueID, "Email")[0]);
        }

        /// <summary>
        /// The card terminal that takes a booking's payment: the channel's own, else the venue's.
        /// </summary>
        public static string GetVCSTerminal(int pVenueID, int pChannelID)
        {
            try
            {
                using (SqlConnection lConn = SdlDB.newConnection())
                using (SqlCommand lCmd = new SqlCommand("SELECT ISNULL((SELECT VCSTerminal FROM SdChannels WITH (NOLOCK) WHERE ChannelID=@ChannelID), " +
                    "(SELECT VCSTerminal FROM SdVenues WITH (NOLOCK) WHERE VenueID=@VenueID))", lConn))
                {
                    lCmd.Parameters.Add("@ChannelID", SqlDbType.Int).Value = pChannelID;
                    lCmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = pVenueID;
                    lConn.Open();
                    // When neither table yields a terminal the result is DBNull, and
                    // Convert.ToString turns that, like null, into an empty string.
                    return Convert.ToString(lCmd.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not load the venue's terminal", ex);
            }
        }

        /// <summary>
        /// Returns one value per requested column, in the order given. The names are spliced into
        /// the SQL, so each must be an existing SdVenues column.
        /// </summary>
        private static object[] readVenueColumns(int pVenueID, params string[] pColumns)
        {
            // The array is sized before the query, so a missing venue row still yields an array of
            // the right length.
            object[] lValues = new object[pColumns.Length];
            try
            {
                using (SqlConnection lConn = SdlDB.newConnection())
                using (SqlCommand lCmd = new SqlCommand("SELECT " + string.Join(",", pColumns) + " FROM SdVenues WITH (NOLOCK) WHERE VenueID=@VenueID", lConn))
                {
                    lCmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = pVenueID;
                    lConn.Open();
                    // At most one row is read, and GetValues fills lValues in column order.
                    using (SqlDataReader r = lCmd.ExecuteReader())
                        if (r.Read())
                            r.GetValues(lValues);
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not load venue details", ex);
            }
            // A missing venue leaves null entries, whereas NULL columns give DBNull.
            return lValues;
        }
    }
}
