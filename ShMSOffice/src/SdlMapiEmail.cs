using System;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;

namespace ShMSOffice
{
    /// <summary>
    /// Sends mail from the workstation over SMTP. The SMTP host, port, sender and credentials, or a
    /// pickup folder, come from the program's App.config (system.net/mailSettings).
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
                // Mono's SmtpClient takes only the network part of mailSettings: a pickup folder
                // set there (relative to the program's folder) is set here.
                SmtpSection settings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                if (settings != null && settings.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                {
                    client.DeliveryMethod = settings.DeliveryMethod;
                    client.PickupDirectoryLocation = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings.SpecifiedPickupDirectory.PickupDirectoryLocation)).FullName;
                }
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
