/*
 * Shows a modal form with the contact's cell number and a prefilled message, both editable. On
 * Send, it fills a message object obtained from the server with the edited text and one recipient,
 * and passes it to the server for sending. The contact is loaded once in the constructor and
 * supplies the title, the recipient name and the starting cell number. The form closes with OK
 * only after the server reports success; a validation or send failure keeps it open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    /// <summary>
    /// Sends one SMS to a contact's cell number through the server, with the message prefilled
    /// and editable; the message is built as SdlCache.SendSMS builds a reservation's.
    /// </summary>
    public class FennolioSendSMS : FormTemplate
    {
        private readonly SdlContact mContact;
        private TextBox CellTextBox;
        private TextBox MessageTextBox;
        private Button SendButton;
        private Button CancelButton;

        /// <summary>
        /// pMessage is only the starting text; what gets sent is whatever the message box holds
        /// when Send is clicked.
        /// </summary>
        public FennolioSendSMS(int pContactID, string pMessage)
        {
            mContact = SdlDB.DBServer.LoadContact(pContactID);
            Text = "Send SMS - " + mContact.Firstname + " " + mContact.Lastname;
            ClientSize = new System.Drawing.Size(340, 200);
            Label cellLabel = new Label { Text = "Cell No. :", AutoSize = true };
            cellLabel.SetBounds(8, 12, 80, 20);
            // An edited cell number is used for this send only; nothing here writes it back to the
            // contact.
            CellTextBox = new TextBox { Name = "CellTextBox", Text = mContact.TelNumberCell };
            CellTextBox.SetBounds(90, 8, 240, 20);
            MessageTextBox = new TextBox { Name = "MessageTextBox", Multiline = true, Text = pMessage };
            MessageTextBox.SetBounds(8, 36, 322, 120);
            SendButton = new Button { Name = "SendButton", Text = "Send" };
            SendButton.SetBounds(174, 166, 75, 25);
            CancelButton = new Button { Name = "CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
            CancelButton.SetBounds(255, 166, 75, 25);
            SendButton.Click += SendButton_Click;
            Controls.AddRange(new Control[] { cellLabel, CellTextBox, MessageTextBox, SendButton, CancelButton });
            this.CancelButton = CancelButton;
        }

        private void SendButton_Click(object sender, EventArgs e)
        {
            // Both values are trimmed before the test, so text made only of spaces counts as
            // empty.
            if (CellTextBox.Text.Trim() == "" || MessageTextBox.Text.Trim() == "")
            {
                MessageBox.Show(this, "Please enter the cell number and the message !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            SMSMessage msg = SdlDB.DBServer.LoadSMSMessage();
            msg.customerIDField = "Lordalia CRM";
            msg.senderNameField = SdlCache.DisplayName(SdlCache.ActiveUserID);
            msg.senderEMailField = "sms.sender@mail.example";
            msg.senderIDField = "";
            msg.sMSCIDField = "";
            msg.passwordField = "<SMS_PASSWORD>";
            msg.appNameField = "Lordalia CRM";
            msg.appVersionField = "1.0";
            msg.appBuildField = "199";
            msg.typeField = 0;
            msg.toSendDateField.Add(new TimeSpan(0));
            msg.dataHeaderField = "";
            msg.dataEncodingField = "A";
            msg.dataClassField = "1";
            msg.tTLField = 6;
            msg.dataField = MessageTextBox.Text.Trim();
            // The recipient list holds exactly one entry, the contact, with sequence number 1.
            msg.recipientField = new List<SMSRecipient>();
            msg.recipientField.Add(SdlDB.DBServer.LoadSMSRecipient());
            msg.recipientField[0].nameField = mContact.Firstname + " " + mContact.Lastname;
            msg.recipientField[0].mobileField = CellTextBox.Text.Trim();
            msg.recipientField[0].seq_NoField = 1;
            // The sending user, the recipient name and the number are passed alongside the message
            // itself. A false result shows an error and leaves the form open for another try.
            if (!SdlDB.DBServer.SendSMS(msg, SdlCache.ActiveUserID, msg.recipientField[0].nameField, msg.recipientField[0].mobileField))
            {
                MessageBox.Show(this, "The SMS could not be sent !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            // Setting DialogResult closes the modal form and tells the caller the SMS went out.
            DialogResult = DialogResult.OK;
        }
    }
}
