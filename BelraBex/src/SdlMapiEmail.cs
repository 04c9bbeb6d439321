using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Text;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Sends mail from the server over SMTP. The SMTP host, port, sender and credentials, or a pickup
    /// folder, come from the program's App.config (system.net/mailSettings).
    /// </summary>
    public class SdlMapiEmail
    {
        /// <summary>
        /// Sends a plain-text mail at once. Null lists are skipped. Failures throw to the caller.
        /// </summary>
        public void sendDirect(string pSubject, string pBody, string[] pTo, string[] pCC, string[] pBCC, string[] pAttachments)
        {
            using (MailMessage message = createMessage(pSubject, pBody, false, pTo, pCC, pBCC, pAttachments))
            using (SmtpClient client = newClient())
            {
                client.Send(message);
            }
        }

        /// <summary>
        /// Sends an HTML mail; each attached HTML document goes along as an .html file. Returns
        /// false, after logging, when the mail could not be sent.
        /// </summary>
        public static bool SendServer(Structs.Email pEmail)
        {
            try
            {
                using (MailMessage message = createMessage(pEmail.Subject, pEmail.Body, true, pEmail.TO?.ToArray(), pEmail.CC?.ToArray(), pEmail.BCC?.ToArray(), pEmail.AttachFile?.ToArray()))
                {
                    if (pEmail.AttachHTML != null)
                    {
                        foreach (SdhHTMLDoc doc in pEmail.AttachHTML)
                            message.Attachments.Add(Attachment.CreateAttachmentFromString(doc.HTMLBody, doc.Name + ".html", Encoding.UTF8, "text/html"));
                    }
                    using (SmtpClient client = newClient())
                    {
                        client.Send(message);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                return false;
            }
        }

        /// <summary>
        /// The SMTP client of the program's settings. Mono's SmtpClient takes only the network part
        /// of mailSettings, so a pickup folder set there (relative to the program's folder) is set
        /// here: each mail then lands in it as an .eml file.
        /// </summary>
        private static SmtpClient newClient()
        {
            SmtpClient client = new SmtpClient();
            SmtpSection settings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            if (settings != null && settings.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
            {
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings.SpecifiedPickupDirectory.PickupDirectoryLocation)).FullName;
            }
            return client;
        }

        private static MailMessage createMessage(string pSubject, string pBody, bool pIsHtml, string[] pTo, string[] pCC, string[] pBCC, string[] pAttachments)
        {
            MailMessage message = new MailMessage { Subject = pSubject, Body = pBody, IsBodyHtml = pIsHtml };
            addAddresses(message.To, pTo);
            addAddresses(message.CC, pCC);
            addAddresses(message.Bcc, pBCC);
            if (pAttachments != null)
            {
                foreach (string file in pAttachments)
                    message.Attachments.Add(new Attachment(file));
            }
            return message;
        }

        private static void addAddresses(MailAddressCollection pList, IEnumerable<string> pAddresses)
        {
            if (pAddresses == null)
                return;
            foreach (string address in pAddresses)
            {
                if (!string.IsNullOrEmpty(address))
                    pList.Add(address);
            }
        }
    }
}
