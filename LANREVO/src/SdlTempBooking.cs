using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;
using System.Text;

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
        /// The booking's confirmation: its guest, venue and booking number, then each room's stay
        /// with its amount and deposit, as the online deposits report (SRS) reads them.
        /// </summary>
        private static string getConfirmation(string pVCSRef)
        {
            StringBuilder lText = new StringBuilder();
            using (SqlConnection lConn = SdlDB.newConnection())
            using (SqlCommand lCmd = new SqlCommand("SELECT (TempReservation.Title + ' ' + TempReservation.FirstName + ' ' + TempReservation.LastName)," +
                "(SELECT SdVenues.Name FROM SdVenues (NOLOCK) WHERE SdVenues.VenueID=TempReservation.VenueID),TempReservation.WebResNumber," +
                "TempRoom.DateArrive,TempRoom.DateDepart,TempRoom.Amount,TempRoom.DepositAmount FROM TempReservation " +
                "INNER JOIN TempRoom ON TempReservation.BookID=TempRoom.BookID WHERE TempReservation.VCSRefNum=@VCSRefNum ORDER BY TempRoom.DateArrive", lConn))
            {
                lCmd.Parameters.Add("@VCSRefNum", SqlDbType.NVarChar).Value = pVCSRef ?? string.Empty;
                lConn.Open();
                using (SqlDataReader r = lCmd.ExecuteReader())
                    while (r.Read())
                    {
                        if (lText.Length == 0)
                            lText.AppendLine(SdlDB.SQLGetString(r, 0)).AppendLine(SdlDB.SQLGetString(r, 1) + " " + SdlDB.SQLGetString(r, 2) + " (" + pVCSRef + ")");
                        lText.AppendLine(SdlDB.SQLGetDateTime(r[3]).ToString("d") + " - " + SdlDB.SQLGetDateTime(r[4]).ToString("d") + ": " +
                            SdlDB.SQLGetDecimal(r, 5).ToString("0.00") + " / " + SdlDB.SQLGetDecimal(r, 6).ToString("0.00"));
                    }
            }
            return lText.ToString();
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
                lMail.Body = getConfirmation(pVCSRef);
                lClient.Credentials = new NetworkCredential(SdlDB.APIUser, SdlDB.APIPass);
                lClient.EnableSsl = true;
                lClient.Send(lMail);
            }
        }
    }
}
