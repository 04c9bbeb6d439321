/*
 * Stores and reads card payment records in the SdBankTransactions table, and sends a receipt once
 * a new record is inserted. Load reads one row by id. Exist checks whether a row with the same
 * reference, client and amount already exists, optionally matching the holder email too. Save only
 * inserts: it refuses any object whose TransactionID is already positive, and it sets
 * TransactionID from the inserted row, so calling it twice on one object returns false the second
 * time. Database failures are logged and rethrown wrapped, but email and SMS failures are only
 * logged, so a stored record still reports success.
 */
using System;
using System.Text;
using System.Data.SqlClient;

namespace LANREVO
{
    public class BankTransaction
    {
        public int TransactionID { get; set; }
        public int ClientID { get; set; }
        public DateTime DateCreated { get; set; }
        public decimal Amount { get; set; }
        public string Reference { get; set; }
        public string HolderCell { get; set; }
        public string HolderEmail { get; set; }
        public string CardNumber { get; set; }
        // ----------------- load -------------------------- //
        public static BankTransaction Load(int pTranID)
        {
            // If the id is not positive or no row matches, an empty object with TransactionID 0
            // comes back, so callers can test TransactionID to see whether anything loaded.
            BankTransaction client = new BankTransaction();
            if (pTranID <= 0)
                return client;
            SqlConnection conn1 = SdlDB.newConnection();
            try
            {
                string sql = "SELECT ClientID,DateCreated,Amount,Reference,HolderCell,HolderEmail,CardNumber ";
                sql += "FROM SdBankTransactions WHERE TransactionID = " + pTranID.ToString();
                SqlCommand command = new SqlCommand(sql, conn1);
                conn1.Open();
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    client.ClientID = SdlDB.SQLGetId(reader, 0);
                    // DateCreated and Amount are read without null checks, so a NULL in either
                    // column throws here and the catch below turns it into "Could not load
                    // transaction".
                    client.DateCreated = reader.GetDateTime(1);
                    client.Amount = reader.GetDecimal(2);
                    client.Reference = reader.IsDBNull(3) ? "" : reader.GetString(3);
                    client.HolderCell = reader.IsDBNull(4) ? "" : reader.GetString(4);
                    client.HolderEmail = reader.IsDBNull(5) ? "" : reader.GetString(5);
                    client.CardNumber = reader.IsDBNull(6) ? "" : reader.GetString(6);
                    // TransactionID is set only when a row was found, which keeps the zero marker
                    // for a missing row.
                    client.TransactionID = pTranID;
                }
                reader.Close();
                conn1.Close();
            }
            catch (Exception e)
            {
                // On any failure the connection is closed here instead of in the try block, then
                // the error is logged and rethrown wrapped.
                conn1.Close();
                SdlDB.WriteLog(e);
                throw new Exception("Could not load transaction", e);
            }
            return client;
        }
        public static bool Exist(int pVenueID, string pReference, decimal pAmount, string pEmail = "")
        {
            try
            {
                string criteria = "WHERE Reference=" + SdlDB.setString(pReference) + " AND ClientID=" + pVenueID.ToString();
                criteria += " AND Amount=" + pAmount.ToString();
                if (!string.IsNullOrEmpty(pEmail))
                    criteria += " AND HolderEmail=" + SdlDB.setString(pEmail);
                // Any exception, including a database failure, is swallowed and returns false, so
                // a caller sees the same result as for "no matching transaction".
                return SdlDB.countRows("SdBankTransactions", criteria, SdlDB.newConnection()) > 0;
            }
            catch { return false; }
        }
        // ----------------- save -------------------------- //
        public bool Save()
        {
            // An object that already has an id is treated as saved, and nothing is written.
            if (TransactionID > 0)
                return false;
            bool result = false;
            try
            {
                string sql = "INSERT INTO SdBankTransactions (ClientID,DateCreated,Amount,Reference,HolderCell,HolderEmail,CardNumber ) OUTPUT inserted.TransactionID " +
                    "VALUES (@ClientID,@DateCreated,@Amount,@Reference,@HolderCell,@HolderEmail,@CardNumber)";
                // Any DateCreated the caller set is overwritten. The receipt below takes its own
                // DateTime.Now, so its time can differ slightly from the stored one.
                DateCreated = DateTime.Now;
                using (SqlConnection connection = SdlDB.newConnection())
                {
                    connection.Open();
                    using (SqlCommand command = new SqlCommand(sql, connection))
                    {
                        command.Parameters.Add("@ClientID", System.Data.SqlDbType.Int).Value = SdlDB.SQLSetIdParm(ClientID);
                        command.Parameters.Add("@DateCreated", System.Data.SqlDbType.DateTime).Value = DateCreated;
                        command.Parameters.Add("@Amount", System.Data.SqlDbType.Money).Value = Amount;
                        command.Parameters.Add("@Reference", System.Data.SqlDbType.VarChar).Value = SdlDB.setStringPar(Reference, false);
                        command.Parameters.Add("@HolderCell", System.Data.SqlDbType.VarChar).Value = SdlDB.setStringPar(HolderCell, true);
                        command.Parameters.Add("@HolderEmail", System.Data.SqlDbType.VarChar).Value = SdlDB.setStringPar(HolderEmail, true);
                        command.Parameters.Add("@CardNumber", System.Data.SqlDbType.VarChar).Value = SdlDB.setStringPar(CardNumber, true);
                        // OUTPUT inserted.TransactionID makes the INSERT return the new identity
                        // value, which ExecuteScalar reads as the first column of the first row.
                        TransactionID = (int)command.ExecuteScalar();
                        result = TransactionID > 0;
                    }
                }
                // A receipt is built and sent only after a successful insert.
                if (result)
                {
                    string venue = BankClient.GetName(this.ClientID);
                    string trnx = "Merchant Receipt\r\nVenue : " + venue;
                    trnx += "\r\nDate : " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                    trnx += "\r\nAmount : R " + Amount.ToString("0.00");
                    trnx += "\r\nReference : " + Reference;
                    trnx += "\r\nStatus : Processed Successfully\r\n\r\n\r\n\r\n_______________________________\r\n\r\nGuest Signature";
                    // Both senders catch their own errors, so a failed delivery leaves result
                    // true.
                    sendEmail(HolderEmail, trnx, this.ClientID);
                    sendSMS(venue, HolderCell, trnx);
                }
            }
            catch (Exception e)
            {
                // This also catches an exception from BankClient.GetName, which runs after the row
                // is already inserted.
                SdlDB.WriteLog(e, this.ClientID);
                throw new Exception("Error saving Transaction", e);
            }
            return result;
        }
        /// <summary>
        /// Recipients are chosen as follows. With a customer email and a venue email, the customer
        /// is To, the venue is CC and SdlDB.APIEmail is Bcc. With neither, SdlDB.APIEmail becomes
        /// the only To.
        /// </summary>
        private void sendEmail(string pEmail, string pText, int pVenueID)
        {
            try
            {
                string venueEmail = SdlVenues.getEmail(pVenueID);
                System.Net.Mail.MailMessage mailwithatt = new System.Net.Mail.MailMessage();
                mailwithatt.IsBodyHtml = false;
                mailwithatt.Subject = "Payment Receipt";
                mailwithatt.From = new System.Net.Mail.MailAddress(@"no-reply@receipts.example");
                mailwithatt.Body = pText;
                // SdlDB.APIEmail is the To address only when both other addresses are empty.
                // Otherwise it is a blind copy.
                if (string.IsNullOrEmpty(pEmail) && string.IsNullOrEmpty(venueEmail))
                { mailwithatt.To.Add(new System.Net.Mail.MailAddress(SdlDB.APIEmail)); }
                else mailwithatt.Bcc.Add(new System.Net.Mail.MailAddress(SdlDB.APIEmail));
                // Without a customer email, the venue address becomes the main recipient.
                if (string.IsNullOrEmpty(pEmail))
                    mailwithatt.To.Add(venueEmail);
                else
                {
                    mailwithatt.To.Add(pEmail);
                    if (!string.IsNullOrEmpty(venueEmail))
                        mailwithatt.CC.Add(new System.Net.Mail.MailAddress(venueEmail));
                }
                // The SMTP host and login come from SdlDB settings, and SSL is always turned on.
                System.Net.Mail.SmtpClient mailclient = new System.Net.Mail.SmtpClient();
                mailclient.Host = SdlDB.APIHost;
                mailclient.Credentials = new System.Net.NetworkCredential(SdlDB.APIUser, SdlDB.APIPass);
                mailclient.EnableSsl = true;
                mailclient.Send(mailwithatt);
            }
            catch (Exception e)
            {
                SdlDB.WriteLog(e);
            }
        }
        private void sendSMS(string pMerchant, string pCell, string pText)
        {
            try
            {
                // No cell number means no SMS. This is not treated as an error.
                if (string.IsNullOrEmpty(pCell))
                    return;
                SMSService.SMSMessage sms = new SMSService.SMSMessage();
                sms.CustomerID = pMerchant;
                sms.SenderName = "Lordalia";
                sms.SenderEMail = SdlDB.SMSUserName;
                sms.SenderID = "";
                sms.SMSCID = "";
                sms.Password = SdlDB.SMSPassword;
                sms.AppName = "Lordalia Banking";
                sms.AppVersion = "1.0";
                sms.AppBuild = "199";
                sms.Type = 0;
                sms.ToSendDate.Add(new TimeSpan(0, 0, 0));
                sms.DataHeader = "";
                sms.DataEncoding = "A";
                sms.DataClass = "1";
                sms.TTL = 6;
                // The SMS body is the same receipt text as the email, with leading and trailing
                // whitespace removed.
                sms.Data = pText.Trim();
                // Exactly one recipient is sent, with sequence number 1.
                sms.Recipient = new SMSService.SMSRecipient[1];
                sms.Recipient[0] = new SMSService.SMSRecipient();
                sms.Recipient[0].Name = "";
                sms.Recipient[0].Mobile = pCell;
                sms.Recipient[0].Seq_No = 1;
                SMSService.NuxSMSWebService webSMS = new SMSService.NuxSMSWebService();
                webSMS.SendSMS(sms);
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so Save is not affected by an SMS failure.
                SdlDB.WriteLog(e);
            }
        }

    }
}
