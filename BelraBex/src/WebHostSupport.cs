/*
 * Serves the Web API's lookups against the venue database and builds its outgoing SMS messages.
 * Terminal clash checks, active revenue centres and recent day ends are each read on a new
 * connection that the call opens just before executing and disposes when its using block ends. The
 * SMS builder turns contacts' mobile numbers into a numbered recipient list, under the active
 * venue's name. A SOAP proxy call asks whether a room is online, and a typed overload forwards an
 * app to the integer licence check. The static methods keep no fields of their own.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using SBase;

// Members the Web API (WEBHOST) calls.
namespace BelraBex
{
    public partial class SdhTerminals
    {
        /// <summary>Number of POS terminals in the database other than pTerminalID.</summary>
        public static int CountTerminalsInDB(int pTerminalID)
        {
            // The using block disposes the connection even when ExecuteScalar throws, so a failed
            // count does not leave a connection open.
            using (SqlConnection lConn = Utils.newConnection())
            {
                // The given terminal is left out so that a caller editing one terminal counts only
                // the others. An ID that no row holds counts every terminal.
                SqlCommand lCmd = new SqlCommand("SELECT COUNT(*) FROM SdPosTerminals WHERE PosTerminalID <> @PosTerminalID", lConn);
                lCmd.Parameters.AddWithValue("@PosTerminalID", pTerminalID);
                lConn.Open();
                // COUNT(*) always yields exactly one row, so ExecuteScalar returns a value here
                // and not null.
                return Convert.ToInt32(lCmd.ExecuteScalar());
            }
        }

        /// <summary>Result is true when no other terminal has the name or number.</summary>
        public static Structs.ResponseStruct CountTerminalsInfoInDB(int pPosTerminalID, string pTerminalName, string pTerminalNo)
        {
            // Result starts true and MessageText empty. The final Result depends only on whether
            // either clash message was appended.
            Structs.ResponseStruct lResponse = new Structs.ResponseStruct() { ID = pPosTerminalID, Result = true, CaptionText = "POS Terminal", MessageText = string.Empty };
            using (SqlConnection lConn = Utils.newConnection())
            {
                // One round trip returns one row of two counts: column 0 for name clashes and
                // column 1 for number clashes. Both exclude the terminal itself, so re-saving an
                // unchanged terminal does not clash with its own row.
                SqlCommand lCmd = new SqlCommand("SELECT (SELECT COUNT(*) FROM SdPosTerminals WHERE PosTerminalID <> @PosTerminalID AND TerminalName = @TerminalName), " +
                                                 "(SELECT COUNT(*) FROM SdPosTerminals WHERE PosTerminalID <> @PosTerminalID AND TerminalNo = @TerminalNo)", lConn);
                lCmd.Parameters.AddWithValue("@PosTerminalID", pPosTerminalID);
                // A parameter whose value is null counts as not supplied and the command fails, so
                // a null name or number is sent as an empty string. That empty string matches only
                // terminals stored with an empty value.
                lCmd.Parameters.AddWithValue("@TerminalName", pTerminalName ?? string.Empty);
                lCmd.Parameters.AddWithValue("@TerminalNo", pTerminalNo ?? string.Empty);
                lConn.Open();
                using (SqlDataReader lReader = lCmd.ExecuteReader())
                {
                    if (lReader.Read())
                    {
                        // Both messages can appear, each ending in a newline. For example, if "Bar
                        // 1" is another terminal's name and "T5" is free, MessageText is the
                        // single name line and Result becomes false.
                        if (lReader.GetInt32(0) > 0) lResponse.MessageText += "A terminal named \"" + pTerminalName + "\" already exists.\n";
                        if (lReader.GetInt32(1) > 0) lResponse.MessageText += "Terminal number \"" + pTerminalNo + "\" is already in use.\n";
                    }
                }
            }
            lResponse.Result = lResponse.MessageText.Length == 0;
            return lResponse;
        }

        /// <summary>The active POS revenue centres.</summary>
        public static List<Structs.POSItem> LoadPOSRevenues()
        {
            List<Structs.POSItem> lResult = new List<Structs.POSItem>();
            using (SqlConnection lConn = Utils.newConnection())
            {
                // Only active centres are returned, sorted by name. With none active, the caller
                // gets an empty list rather than null.
                SqlCommand lCmd = new SqlCommand("SELECT POSRevenueID, Name FROM SdlPOSRevenueCentres WHERE IsActive=1 ORDER BY Name", lConn);
                lConn.Open();
                using (SqlDataReader lReader = lCmd.ExecuteReader())
                {
                    while (lReader.Read())
                        lResult.Add(new Structs.POSItem() { ID = Utils.SQLGetId(lReader, 0), Name = Utils.SQLGetString(lReader, 1) });
                }
            }
            return lResult;
        }
    }

    /// <summary>The day ends (SdSalesRecon) for the day-end analysis table.</summary>
    public class DayEndAnalysisClass
    {
        /// <summary>
        /// One row of the day-end table. ISNULL in the query turns missing totals into 0, so the
        /// three decimals are never filled from a database null.
        /// </summary>
        public class DayEndDataTableModel
        {
            public int SalesReconID { get; set; }
            public DateTime SalesReconDate { get; set; }
            public decimal TotalSales { get; set; }
            public decimal TotalPayments { get; set; }
            public decimal DayEndTotal { get; set; }
        }

        /// <summary>Day ends of the last pFrom days, newest first; pSpecialText filters on the number or the date.</summary>
        public static List<DayEndDataTableModel> loadDayEnds(int pFrom, string pSpecialText)
        {
            List<DayEndDataTableModel> lResult = new List<DayEndDataTableModel>();
            // DATEDIFF(DAY, ...) counts midnight boundaries between the two dates. So @From 0
            // keeps only today's day ends, @From 7 keeps today and the seven days before, and
            // future-dated rows give a negative difference and also pass. NOLOCK reads without
            // shared locks and can include rows not yet committed.
            string lSQL = "SELECT SalesReconID, SalesReconDate, ISNULL(TotalSales,0), ISNULL(TotalPayments,0), ISNULL(DayEndTotal,0) FROM SdSalesRecon (NOLOCK) " +
                          "WHERE DATEDIFF(DAY, SalesReconDate, GETDATE()) <= @From";
            // The filter matches the ID as text or the date in style 106 (for example "12 Mar
            // 2021"). So "Mar" finds any March day end, and "12" finds IDs containing 12 as well
            // as the 12th of any month.
            if (!string.IsNullOrEmpty(pSpecialText))
                lSQL += " AND (CONVERT(VARCHAR(10), SalesReconID) LIKE @Special OR CONVERT(VARCHAR(11), SalesReconDate, 106) LIKE @Special)";
            using (SqlConnection lConn = Utils.newConnection())
            {
                // ORDER BY is appended only after the optional filter so that it stays at the end
                // of the statement.
                SqlCommand lCmd = new SqlCommand(lSQL + " ORDER BY SalesReconID DESC", lConn);
                lCmd.Parameters.AddWithValue("@From", pFrom);
                // This must test the same condition as the SQL filter above. If @Special appeared
                // in the SQL without being added here, the command would fail.
                if (!string.IsNullOrEmpty(pSpecialText))
                    lCmd.Parameters.AddWithValue("@Special", "%" + pSpecialText + "%");
                lConn.Open();
                using (SqlDataReader lReader = lCmd.ExecuteReader())
                {
                    while (lReader.Read())
                        lResult.Add(new DayEndDataTableModel()
                        {
                            SalesReconID = Utils.SQLGetId(lReader, 0),
                            SalesReconDate = Utils.SQLGetDateTime(lReader, 1),
                            TotalSales = Utils.SQLGetDecimal(lReader, 2),
                            TotalPayments = Utils.SQLGetDecimal(lReader, 3),
                            DayEndTotal = Utils.SQLGetDecimal(lReader, 4)
                        });
                }
            }
            return lResult;
        }
    }

    /// <summary>Builds the SMS that the Web API sends through GuestOnlineAccount.SendSMS.</summary>
    public static class SMSMessage
    {
        /// <summary>
        /// An explicit contact list takes precedence. pContactID is used only when the list is null
        /// or empty and the ID is above zero.
        /// </summary>
        public static Base.SdlSMSService.SMSMessage GetSMSMessage(int pActiveUserID, string pBody, int pContactID, List<SdlContact> pContacts)
        {
            if ((pContacts == null || pContacts.Count == 0) && pContactID > 0)
                pContacts = new List<SdlContact>() { new SdlContact(pContactID) };
            List<LANREVO.SMSService.SMSRecipient> lRecipients = new List<LANREVO.SMSService.SMSRecipient>();
            // When there is neither a list nor a positive ID, the loop runs over an empty list.
            // The message is still built, with an empty recipient array.
            foreach (SdlContact lContact in pContacts ?? new List<SdlContact>())
            {
                // Contacts without a cell number are skipped, and Seq_No numbers only the
                // recipients kept. For contacts A (no cell), B and C, B gets 1 and C gets 2. Only
                // spaces are stripped from the number.
                if (string.IsNullOrEmpty(lContact.TelNumberCell)) continue;
                lRecipients.Add(new LANREVO.SMSService.SMSRecipient()
                {
                    Name = lContact.Firstname + " " + lContact.Lastname,
                    Mobile = lContact.TelNumberCell.Replace(" ", ""),
                    Seq_No = lRecipients.Count + 1
                });
            }
            // The sender name comes from the cached active venue. Every other header field is a
            // fixed value, and the body is passed through unchanged.
            return new Base.SdlSMSService.SMSMessage()
            {
                SenderName = SdlCache.ActiveVenue.Name,
                AppName = "Hospitality CRM",
                Type = 0,
                DataHeader = "",
                DataEncoding = "A",
                DataClass = "1",
                TTL = 6,
                Data = pBody,
                Recipient = lRecipients.ToArray()
            };
        }
    }
}

namespace BelraBex.PMS2WEB
{
    public partial class PMS2WEB
    {
        /// <summary>
        /// The SoapHeader attribute sends the AuthenticationHeaderValue member as a header with the
        /// call. Invoke posts the named operation, and results[0] holds its return value, which is
        /// unboxed to bool.
        /// </summary>
        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "IsRoomOnline", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool IsRoomOnline(int pVenueID, int pProductID)
        {
            object[] results = Invoke("IsRoomOnline", new object[] { pVenueID, pProductID });
            return (bool)results[0];
        }
    }
}

namespace Base.SdlSMSService
{
    /// <summary>The SMS the server's callers send (the client's proxy mirrors this name); the SMS web service's message.</summary>
    public class SMSMessage : LANREVO.SMSService.SMSMessage
    {
    }
}

namespace BelraBex
{
    public partial class Devices
    {
        /// <summary>Licensed applications beyond Enums.ShAppTypes, as the serial lists them.</summary>
        public enum ExecutableApps
        {
            CaptainManager = 8227
        }

        /// <summary>
        /// Casts the enum to its underlying int and defers to the integer overload, so each
        /// member's numeric value is exactly what the licence check sees.
        /// </summary>
        public static bool MayExecuteApp(ExecutableApps pApp)
        {
            return MayExecuteApp((int)pApp);
        }
    }
}
