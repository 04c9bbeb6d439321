using System;
using System.Windows.Forms;

namespace WelroVex
{
	/// <summary>
	/// OK and Cancel buttons for a setup form. The form hangs its handlers on mOKFunc and
	/// mCancelFunc; Changed records whether the form holds unsaved edits.
	/// </summary>
	public class FennolioOkCancel : UserControl
	{
		public delegate void FennolioOkCancelClickFunc();

		public event FennolioOkCancelClickFunc mOKFunc;
		public event FennolioOkCancelClickFunc mCancelFunc;

		private Button OKButton;
		private Button CancelButton;

		public FennolioOkCancel()
		{
			OKButton = new Button { Text = "OK", Name = "OKButton", Anchor = AnchorStyles.Top | AnchorStyles.Right };
			CancelButton = new Button { Text = "Cancel", Name = "CancelButton", Anchor = AnchorStyles.Top | AnchorStyles.Right };
			OKButton.SetBounds(0, 0, 80, 25);
			CancelButton.SetBounds(90, 0, 80, 25);
			OKButton.Click += delegate { mOKFunc?.Invoke(); };
			CancelButton.Click += delegate { mCancelFunc?.Invoke(); };
			Controls.Add(OKButton);
			Controls.Add(CancelButton);
			Size = new System.Drawing.Size(170, 25);
		}

		public bool Changed { get; set; }
	}
}
