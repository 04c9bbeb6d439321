using System.Net.Mail;

namespace ShMSOffice
{
    /// <summary>
    /// Sends mail from the workstation over SMTP. The SMTP host, port, sender and credentials come
    /// from the program's App.config (system.net/mailSettings), as SmtpClient reads them.
    /// </summary>
    public class SdlMapiEmail
    {
        /// <summary>
        /// Sends a plain-text mail with the given files attached. Null lists are skipped. Failures
        /// throw to the caller.
        /// </summary>
        public void sendClient(string pBody, string[] pTo, string[] pCC, string[] pBCC, string[] pAttachments)
        {
            using (MailMessage message = new MailMessage { Body = pBody })
            using (SmtpClient client = new SmtpClient())
            {
                addAddresses(message.To, pTo);
                addAddresses(message.CC, pCC);
                addAddresses(message.Bcc, pBCC);

                foreach (string file in pAttachments ?? new string[0])
                {
                    message.Attachments.Add(new Attachment(file));
                }

                client.Send(message);
            }
        }

        private static void addAddresses(MailAddressCollection pList, string[] pAddresses)
        {
            foreach (string address in pAddresses ?? new string[0])
            {
                if (!string.IsNullOrEmpty(address))
                {
                    pList.Add(address);
                }
            }
        }
    }
}
