/*
 * Sends a message to a fixed support address through SdlMapiEmail. When SdlCache.ActiveVenue is
 * set, SendToSupport prefixes the subject and body with the venue's name and ID. Send then
 * converts line breaks and dispatches the message.
 */
using System;

namespace BelraBex
{
    public class SdlEmailMessage
    {
        /// <summary>
        /// Creates a new message addressed to the software support email address 
        /// and sends it.
        /// </summary>
        /// <param name="emailSubject"></param>
        /// <param name="emailMessage"></param>
        public static void SendToSupport(String emailSubject, String emailMessage)
        {
            if (SdlCache.ActiveVenue != null)
            {
                emailSubject = "Lordalia Support: " + SdlCache.ActiveVenue.Name + " - " + emailSubject;
                // With an active venue, emailMessage must not be null, since its Length is read.
                // An empty body gets only the venue line, without the blank lines.
                if (emailMessage.Length > 0)
                {
                    emailMessage = SdlCache.ActiveVenue.Name + " (LO" + SdlCache.ActiveVenue.VenueID.ToString() + ")\n\n" + emailMessage;
                }
                else
                {
                    emailMessage = SdlCache.ActiveVenue.Name + " (LO" + SdlCache.ActiveVenue.VenueID.ToString() + ")";
                }
            }
            Send(emailSubject, emailMessage);
        }

        private static void Send(String emailSubject, String emailMessage)
        {
            try
            {
                // Bare newlines become CRLF pairs before sending.
                emailSubject = emailSubject.Replace("\n", "\r\n");
                emailMessage = emailMessage.Replace("\n", "\r\n");
                String[] sendTo = new String[] { "support@helpdesk.example" };
                SdlMapiEmail message = new SdlMapiEmail();
                message.sendDirect(emailSubject, emailMessage, sendTo, null, null, null);
            }
            catch { throw; }
        }
    }
}
