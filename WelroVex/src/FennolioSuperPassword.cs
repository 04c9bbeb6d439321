using System.Windows.Forms;
using JalvaVel;

namespace WelroVex
{
	/// <summary>
	/// Asks for the supervisor password before protected values may be edited; passwordAccepted
	/// tells the caller whether the password typed was the program's super password.
	/// </summary>
	public class FennolioSuperPassword : FormTemplate
	{
		public bool passwordAccepted;
		private TextBox PasswordTextBox;

		public FennolioSuperPassword()
		{
			PasswordTextBox = new TextBox { Name = "PasswordTextBox", UseSystemPasswordChar = true };
			Button lOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
			Button lCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			PasswordTextBox.SetBounds(12, 12, 200, 20);
			lOK.SetBounds(12, 40, 95, 25);
			lCancel.SetBounds(117, 40, 95, 25);
			lOK.Click += delegate { passwordAccepted = PasswordTextBox.Text == SdlCache.getSuperPassword(); };
			Controls.AddRange(new Control[] { PasswordTextBox, lOK, lCancel });
			AcceptButton = lOK;
			CancelButton = lCancel;
			ClientSize = new System.Drawing.Size(224, 77);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Supervisor Password";
		}
	}
}
