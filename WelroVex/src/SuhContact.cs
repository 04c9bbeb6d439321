/*
 * Loads one contact from the server and copies its name, email and two phone numbers into five
 * labelled text boxes. On OK, it writes the trimmed box texts back onto the loaded contact and
 * saves it through the server. The contact is loaded after the controls exist because its values
 * fill them straight away, and the title is then replaced with the contact's name.
 */
using System;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    /// <summary>
    /// Shows one contact's name and contact numbers for editing; OK saves the contact.
    /// </summary>
    public class SuhContact : FormTemplate
    {
        private readonly SdlContact mContact;
        private TextBox FirstnameTextBox;
        private TextBox LastnameTextBox;
        private TextBox EmailTextBox;
        private TextBox CellTextBox;
        private TextBox WorkTelTextBox;
        private Button OKButton;
        private Button CancelButton;

        public SuhContact(int pContactID)
        {
            Text = "Contact";
            ClientSize = new System.Drawing.Size(340, 190);
            // Each call places its row 28 pixels below the one before, with rows numbered from 0.
            FirstnameTextBox = addField("Firstname", "First Name :", 0);
            LastnameTextBox = addField("Lastname", "Last Name :", 1);
            EmailTextBox = addField("Email", "Email :", 2);
            CellTextBox = addField("Cell", "Cell No. :", 3);
            WorkTelTextBox = addField("WorkTel", "Work Tel. :", 4);
            OKButton = new Button { Name = "OKButton", Text = "OK" };
            OKButton.SetBounds(174, 158, 75, 25);
            CancelButton = new Button { Name = "CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
            CancelButton.SetBounds(255, 158, 75, 25);
            OKButton.Click += OKButton_Click;
            Controls.Add(OKButton);
            Controls.Add(CancelButton);
            this.CancelButton = CancelButton;

            mContact = SdlDB.DBServer.LoadContact(pContactID);
            FirstnameTextBox.Text = mContact.Firstname;
            LastnameTextBox.Text = mContact.Lastname;
            EmailTextBox.Text = mContact.EmailAddress;
            CellTextBox.Text = mContact.TelNumberCell;
            WorkTelTextBox.Text = mContact.TelNumberWork;
            Text = "Contact - " + mContact.Firstname + " " + mContact.Lastname;
        }

        private TextBox addField(string pName, string pLabel, int pRow)
        {
            Label label = new Label { Text = pLabel, AutoSize = true };
            // The label sits 4 pixels lower than its box; for example, row 3 puts the label at 96
            // and the box at 92.
            label.SetBounds(8, 12 + pRow * 28, 90, 20);
            TextBox box = new TextBox { Name = pName + "TextBox" };
            box.SetBounds(100, 8 + pRow * 28, 230, 20);
            Controls.Add(label);
            Controls.Add(box);
            return box;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // The edits go onto the loaded contact, which SaveContact takes by ref along with the
            // active user ID.
            SdlContact contact = mContact;
            contact.Firstname = FirstnameTextBox.Text.Trim();
            contact.Lastname = LastnameTextBox.Text.Trim();
            contact.EmailAddress = EmailTextBox.Text.Trim();
            contact.TelNumberCell = CellTextBox.Text.Trim();
            contact.TelNumberWork = WorkTelTextBox.Text.Trim();
            // A failed save shows an error and keeps the form open with the edits intact; only a
            // successful save closes it with OK.
            if (!SdlDB.DBServer.SaveContact(ref contact, SdlCache.ActiveUserID))
            {
                MessageBox.Show(this, "Could not save the contact !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
