using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;

namespace LANREVO
{
    /// <summary>The bookings taken online and paid by card (TempReservation), found by their card payment reference.</summary>
    public static class SdlTempBooking
    {
        /// <summary>The e-mail address of the booking with this card payment reference; empty when there is none.</summary>
        public static string GetBookingEmail(string pVCSRef)
        {
            using (SqlConnection lConn = SdlDB.newConnection())
            using (SqlCommand lCmd = new SqlCommand("SELECT TOP 1 Email FROM TempReservation WITH (NOLOCK) WHERE VCSRefNum=@VCSRefNum", lConn))
            {
                lCmd.Parameters.Add("@VCSRefNum", SqlDbType.NVarChar).Value = pVCSRef ?? string.Empty;
                lConn.Open();
                return SdlDB.DataSetGetString(lCmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// E-mails the booking's confirmation to pEmail, or to the booking's own address when
        /// pEmail is empty, through the mail server of the settings.
        /// </summary>
        public static void SendBookingEmail(string pVCSRef, string pEmail)
        {
            string lTo = string.IsNullOrEmpty(pEmail) ? GetBookingEmail(pVCSRef) : pEmail;
            if (string.IsNullOrEmpty(lTo))
                throw new Exception("No e-mail address for booking " + pVCSRef);
            using (MailMessage lMail = new MailMessage(SdlDB.APIEmail, lTo))
            using (SmtpClient lClient = new SmtpClient(SdlDB.APIHost))
            {
                lMail.Subject = "Booking Confirmation";
                lMail.Body = "Your booking with payment reference " + pVCSRef + " is confirmed.";
                lClient.Credentials = new NetworkCredential(SdlDB.APIUser, SdlDB.APIPass);
                lClient.Send(lMail);
            }
        }
    }
}
