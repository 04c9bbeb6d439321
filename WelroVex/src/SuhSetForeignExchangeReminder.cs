using System;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
	/// <summary>
	/// Sets a reminder (a note for the active user) to update the foreign exchange rates on the
	/// chosen day; it opens on the date up to which the current rates apply.
	/// </summary>
	public class SuhSetForeignExchangeReminder : FormTemplate
	{
		private DateTimePicker ReminderDatePicker;
		private TextBox DescriptionTextBox;

		public SuhSetForeignExchangeReminder(DateTime pDate)
		{
			Text = "Set Reminder";
			ClientSize = new System.Drawing.Size(300, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ReminderDatePicker = new DateTimePicker { Location = new System.Drawing.Point(12, 12), Width = 276, Value = pDate };
			DescriptionTextBox = new TextBox { Location = new System.Drawing.Point(12, 42), Width = 276, Text = "Update the foreign exchange rates" };
			Button saveButton = new Button { Text = "Save", Location = new System.Drawing.Point(132, 75) };
			Button closeButton = new Button { Text = "Close", Location = new System.Drawing.Point(213, 75), DialogResult = DialogResult.Cancel };
			saveButton.Click += saveButton_Click;
			Controls.AddRange(new Control[] { ReminderDatePicker, DescriptionTextBox, saveButton, closeButton });
			CancelButton = closeButton;
		}

		private void saveButton_Click(object sender, EventArgs e)
		{
			SdlNote note = new SdlNote
			{
				NoteID = -1,
				Description = DescriptionTextBox.Text,
				DueDate = ReminderDatePicker.Value.Date,
				UserID = SdlCache.ActiveUserID
			};
			if (SdlDB.DBServer.SaveNote(note, SdlCache.ActiveUserID))
				Close();
		}
	}
}
