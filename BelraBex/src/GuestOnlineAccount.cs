using System;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class GuestOnlineAccount
    {
        /// <summary>
        /// Guest details passed to SendNotification, which reads only ResID, ContactID, Cell and
        /// Email.
        /// </summary>
        public struct GuestsStruct
        {
            public int ContactID;
            public int ResID;
            public string Room;
            public string Name;
            public string Email;
            public string Cell;
            public bool SendSMS;
            public bool SendEmail;
            public bool LinkIsActive;
        }

        /// <summary>
        /// Base address of the guest account page. When the active venue's CRS address contains the
        /// given host string, a plain-http address on that host is returned; otherwise the https
        /// service address is returned. generateWebLink appends the encoded query to it.
        /// </summary>
        public static string mGuestAccountURL
        {
            get { return (SdlCache.ActiveVenue.CRSAddress.Contains("192.168.0.227")) // debugging
                ? "http://192.168.0.227/GOS/#/account" 
                : "https://services.example/GOS/#/account"; }
        }
        /// <summary>
        /// Registration-form counterpart of mGuestAccountURL. It makes the same host test and is
        /// chosen by generateWebLink when pIsRegForm is true.
        /// </summary>
        public static string mEGuestURL
        {
            get { return (SdlCache.ActiveVenue.CRSAddress.Contains("192.168.0.227")) // debugging
                ? "http://192.168.0.227/GOS/#/registration" 
                : "https://services.example/GOS/#/registration"; }
        }

        /// <summary>
        /// Every member is static, so the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private GuestOnlineAccount() { }       

        /// <summary>
        /// Sends an already built message through the SMS web service. On success, it stores the
        /// message text with the user, name and number through SdlSMS.Save. It returns true only
        /// when the first entry of the result list reports OK, so the service must return at least
        /// one result.
        /// </summary>
        public static bool SendSMS(LANREVO.SMSService.SMSMessage pMessage, int pActiveUserID, string pName, string pNumber)
        {
            // remove excess spaces from cell numbers
            for (int i = 0; i < pMessage.Recipient.Length; i++)
            {
                // Spaces are stripped from every recipient number, not just the first. For
                // example, "082 555 1234" becomes "0825551234".
                pMessage.Recipient[i].Mobile = pMessage.Recipient[i].Mobile.Replace(" ", "");
            }
            LANREVO.SMSService.NuxSMSWebService lSMSService = new LANREVO.SMSService.NuxSMSWebService();
            LANREVO.SMSService.SMSMessageResult[] lResult = lSMSService.SendSMS(pMessage).ResultList;
            if (lResult[0].OK)
            {
                SHD.SdlSMS.Save(pMessage.Data, pActiveUserID, pName, pNumber);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Send Notification of Guest On-line Account
        /// </summary>
        /// <param name="pGuestStruct">Guest Information</param>
        /// <param name="pDoSMS">Send SMS or Email; true=>SMS, false=>Email</param>
        public static bool SendNotification(GuestsStruct pGuestStruct, bool pDoSMS, int pActiveUserID, bool pIsRegForm, out string pErrorMessage)
        {
            // The error message starts empty. If pDoSMS is true but Cell is empty, or pDoSMS is
            // false but Email is empty, neither branch runs, and the method returns false with
            // this empty message.
            pErrorMessage = String.Empty;
            bool lResult = false;
            // Both ids must be positive. ResID is tested first, so ResID=0 with ContactID=0
            // reports the folio message, while ResID=3 with ContactID=0 reports the client-number
            // message.
            if (pGuestStruct.ResID <= 0 || pGuestStruct.ContactID <= 0)
            {
                if(pGuestStruct.ResID <= 0)
                    pErrorMessage = "Folio No. Invalid";
                else
                    pErrorMessage = "Guest's Client No. not valid";
                return lResult;
            }
            // The link and text are built before the SMS permission test below. Any exception from
            // the database fallback in getVenueActivationText therefore reaches the caller even
            // when SMS would be refused.
            Structs.GOSWebLinkData lData = GetWebLinkData(pGuestStruct.ResID, pGuestStruct.ContactID, pIsRegForm);
            string lWebLink = lData.WebLink;
            string lVenueActivationText = lData.VenueActivationText;

            if (pDoSMS && !String.IsNullOrEmpty(pGuestStruct.Cell))
            {
                // The venue-level switch is checked only on the SMS path; email does not depend on
                // it.
                if (!SdlCache.ActiveVenue.AllowSMSWebservice)
                {
                    pErrorMessage = "SMS Service not activated!";
                    return false;
                }

                LANREVO.SMSService.SMSMessage lSMSMessage = new LANREVO.SMSService.SMSMessage()
                {
                    CustomerID = "SMS_CUSTOMER_ID",
                    SenderEMail = "sms-sender@mail.example",
                    Password = "SMS_PASSWORD",
                    AppName = "Hospitality CRM",
                    AppVersion = "1.0",
                    AppBuild = "199",
                    SenderName = "On-line account activation",
                    SenderID = "",
                    SMSCID = "",
                    Type = 0,
                    DataHeader = "",
                    DataEncoding = "A",
                    DataClass = "1",
                    TTL = 6
                };
                lSMSMessage.ToSendDate.Add(new TimeSpan(0));

                LANREVO.SMSService.SMSRecipient lSMSRecipient = new LANREVO.SMSService.SMSRecipient()
                {
                    Name = "",
                    Mobile = pGuestStruct.Cell.Replace(" ",""),
                    Seq_No = 1
                };

                LANREVO.SMSService.SMSRecipient[] Recipients = { lSMSRecipient };
                lSMSMessage.Recipient = Recipients;
                // The SMS body is the activation text, then a newline, then the raw link.
                lSMSMessage.Data = lVenueActivationText + "\n" + lWebLink;
                // The contact's full name is looked up only to be saved with the sent SMS.
                SdlContact lContact = SdlContact.getContact(pGuestStruct.ContactID);
                lResult = SendSMS(lSMSMessage, pActiveUserID, lContact.Firstname + " " + lContact.Lastname, pGuestStruct.Cell);
                if (!lResult)
                {
                    pErrorMessage = "SMS Failed to Send";
                }
            }
            else if (!pDoSMS && !String.IsNullOrEmpty(pGuestStruct.Email))
            {
                // Registration forms get a subject that names the active venue; account
                // activations get a fixed subject.
                string lEmailSubject = (pIsRegForm) ? "We need information for your visit to " + SdlCache.ActiveVenue.Name : "On-line Activation";
                // The body is sent as HTML, so plain newlines in the venue text are turned into
                // line breaks. The link is wrapped in an anchor.
                string lEmailText = lVenueActivationText.Replace("\n", "<br/>") + "<p>Click <a href=\"" + lWebLink + "\">here</a> to view</p>";
                try
                {
                    // The sender is the venue's EmailManager when set, otherwise a fixed no-reply
                    // address. An invalid guest address makes the MailAddress constructor throw,
                    // which the catch below turns into an error message.
                    System.Net.Mail.MailAddress lEmailAddressFrom = new System.Net.Mail.MailAddress((!String.IsNullOrEmpty(SdlCache.ActiveVenue.EmailManager)) ? SdlCache.ActiveVenue.EmailManager : "no-reply@mail.example");
                    System.Net.Mail.MailAddress lEmailAddressTo = new System.Net.Mail.MailAddress(pGuestStruct.Email);
                    System.Net.Mail.MailMessage lMail = new System.Net.Mail.MailMessage(lEmailAddressFrom, lEmailAddressTo);
                    lMail.IsBodyHtml = true;
                    lMail.Subject = lEmailSubject;
                    lMail.Body = lEmailText;
                    System.Net.Mail.SmtpClient lClient = new System.Net.Mail.SmtpClient();
                    lClient.Host = "smtp.mail.example";

                    // Port 587 is used only when a file named "587.port" exists in the
                    // application's base directory; otherwise port 25 is used.
                    lClient.Port = (System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + "\\587.port")) ? 587 : 25;
                    lClient.Credentials = new System.Net.NetworkCredential("SMTP_USERNAME", "SMTP_PASSWORD");
                    lClient.EnableSsl = true;
                    lClient.Send(lMail);
                    lResult = true;
                }
                catch (Exception lEmailEx)
                {
                    pErrorMessage = "Failed to Send Email, \nReason:\n \"" + lEmailEx.Message + "\"";
                    // The exception is logged under the eGuest log for registration forms and the
                    // GOA log otherwise.
                    Utils.WriteLog(lEmailEx, (pIsRegForm) ? Utils.LogType.EGuest : Utils.LogType.GOA);
                    lResult = false;
                }
            }

            if (lResult)
            {
                // Only a successful send records the activation and the two activity entries. The
                // activity entries are attributed to the venue's interface user, not
                // pActiveUserID.
                markGuestActive(pGuestStruct.ResID, pGuestStruct.ContactID);
                string lGuestName = SdlContact.GetTitleNameSurname(pGuestStruct.ContactID);
                string lEvent = ((pIsRegForm) ? "eGuest" : "GOS") + " notification message was sent to guest \"" + lGuestName + "\" on folio #" + pGuestStruct.ResID.ToString() + " via " + ((pDoSMS) ? " SMS" : " Email") + " to " + ((pDoSMS) ? pGuestStruct.Cell : pGuestStruct.Email);
                SdlActivityLog.AddActivity(lEvent, Enums.ActivityCategory.Contact, pGuestStruct.ContactID, SdlCache.ActiveVenue.InterfaceUserID);
                SdlActivityLog.AddActivity(lEvent, Enums.ActivityCategory.Reservation, pGuestStruct.ResID, SdlCache.ActiveVenue.InterfaceUserID);
            }
            return lResult;
        }

        /// <summary>
        /// The payload has the form
        /// "lo=&lt;venue&gt;&amp;resid=&lt;res&gt;&amp;contid=&lt;contact&gt;", for example
        /// "lo=7&amp;resid=12&amp;contid=34". It is base64-encoded from UTF-8 bytes and then
        /// URL-encoded, so base64 characters such as '+', '/' and '=' become %2b, %2f and %3d in
        /// the query string.
        /// </summary>
        private static string generateWebLink(int pResID, int pContactID, bool pIsRegForm)
        {
            string lPayload = "lo=" + SdlCache.ActiveVenue.VenueID.ToString() + "&resid=" + pResID.ToString() + "&contid=" + pContactID.ToString();
            lPayload = System.Web.HttpUtility.UrlEncode(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(lPayload)));
            return ((pIsRegForm) ? mEGuestURL : mGuestAccountURL) + "?p=" + lPayload;
        }

        /// <summary>
        /// Returns the link together with the personalised message text. SendNotification uses
        /// this, and other callers can use it to show the same content.
        /// </summary>
        public static Structs.GOSWebLinkData GetWebLinkData(int pResID, int pContactID, bool pIsRegForm)
        {
            string lWebLink = generateWebLink(pResID, pContactID, pIsRegForm);
            string lVenueActivationText = getVenueActivationText(pIsRegForm);

            // String.Replace substitutes every occurrence of the placeholder, so a text with
            // "#FirstName" twice gets the name twice.
            if (lVenueActivationText.Contains("#FirstName"))
            {
                lVenueActivationText = lVenueActivationText.Replace("#FirstName", SdlContact.GetFirstName(pContactID));
            }
            if (lVenueActivationText.Contains("#LastName"))
            {
                lVenueActivationText = lVenueActivationText.Replace("#LastName", SdlContact.GetLastName(pContactID));
            }
            return new Structs.GOSWebLinkData() { VenueActivationText = lVenueActivationText, WebLink = lWebLink };
        }

        private static string getVenueActivationText(bool pIsRegForm)
        {
            // An empty string is returned when the cached text is empty and the query finds no
            // row.
            string lResult = string.Empty;
            // Text already on the cached venue is preferred: eGuestTextLordalia for registration
            // forms, GOAText otherwise. The database is queried only when the matching cached
            // value is null or empty.
            if (pIsRegForm && !String.IsNullOrEmpty(SdlCache.ActiveVenue.eGuestTextLordalia))
            {
                lResult = SdlCache.ActiveVenue.eGuestTextLordalia;
            }
            else if (!pIsRegForm && !String.IsNullOrEmpty(SdlCache.ActiveVenue.GOAText))
            {
                lResult = SdlCache.ActiveVenue.GOAText;
            }
            else
            {
                // The selected column depends on pIsRegForm: eGuestText or GOAText.
                string lQuery = "SELECT" + (pIsRegForm ? " eGuestText" : " GOAText") + " FROM SdVenues WHERE AccountID>0 AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString();
                SqlDataReader ldr;
                SqlConnection lConn = Utils.newConnection();
                try
                {
                    SqlCommand lCMD = new SqlCommand(lQuery, lConn);
                    lConn.Open();
                    ldr = lCMD.ExecuteReader();
                    // If several rows match, the loop keeps the value of the last one read.
                    while (ldr.Read())
                    {
                        lResult = Utils.SQLGetString(ldr, 0);
                    }
                }
                catch (Exception lEx)
                {
                    lConn.Close();
                    // Failures are rethrown wrapped with a fixed message, so callers see this
                    // message with the database error as the inner exception.
                    throw new Exception("Could not get Venue Activation Text", lEx);
                }
                finally
                {
                    if (lConn.State == System.Data.ConnectionState.Open)
                        lConn.Close();
                }
            }
            return lResult;
        }

        /// <summary>
        /// Returns true when a GOAActivations row exists for this reservation and contact pair,
        /// which markGuestActive writes after a successful notification.
        /// </summary>
        public static bool CheckIfGuestActive(int pResID, int pContactID)
        {
            bool lResult = false;
            string lQuery = "SELECT ReservationID FROM GOAActivations WHERE ReservationID=" + pResID.ToString() + " AND ContactID=" + pContactID.ToString();
            SqlDataReader ldr;
            SqlConnection lConn = Utils.newConnection();
            try
            {
                SqlCommand lCMD = new SqlCommand(lQuery, lConn);
                lConn.Open();
                ldr = lCMD.ExecuteReader();
                if (ldr.HasRows)
                {
                    while (ldr.Read())
                    {
                        // Only the first row is examined. Its ReservationID must be greater than
                        // zero for the result to be true.
                        lResult = Utils.SQLGetId(ldr, 0) > 0;
                        break;
                    }
                }
            }
            catch (Exception lEx)
            {
                lConn.Close();
                throw new Exception("Could not get check if GOA Link has been sent", lEx);
            }
            finally
            {
                if (lConn.State == System.Data.ConnectionState.Open)
                    lConn.Close();
            }
            return lResult;
        }

        private static bool markGuestActive(int pResID, int pContactID)
        {
            bool lResult = false;
            // The insert is guarded by IF NOT EXISTS, so repeated notifications for the same pair
            // leave a single row. The next sequence value is requested while the string is built,
            // before the SQL runs, whether or not the insert then happens.
            string lQuery = "IF NOT EXISTS (SELECT ReservationID FROM GOAActivations WHERE ReservationID=" + pResID.ToString() + " AND ContactID=" + pContactID.ToString() + ") BEGIN "
                + "INSERT INTO GOAActivations (GOAActivationID, ReservationID, ContactID) VALUES (" + SdlSequence.GetNextValue("GOAActivations").ToString() + "," + pResID.ToString() + "," + pContactID.ToString() + ") "
                + "END";
            SqlConnection lConn = Utils.newConnection();
            try
            {
                SqlCommand lCMD = new SqlCommand(lQuery, lConn);
                lConn.Open();
                // ExecuteNonQuery reports 1 when a row is inserted. When the row already exists,
                // no insert runs and the result is false. SendNotification ignores this return
                // value.
                lResult = lCMD.ExecuteNonQuery() > 0;
            }
            catch (Exception lEx)
            {
                lConn.Close();
                throw new Exception("Could not get mark GOA Link as Active", lEx);
            }
            finally
            {
                if (lConn.State == System.Data.ConnectionState.Open)
                    lConn.Close();
            }
            return lResult;
        }
    }
}
