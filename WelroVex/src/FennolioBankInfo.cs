/*
 * Builds one label and one text box per venue bank property, and binds each box to its property
 * when initialise is called with the venue.
 */
using System.Windows.Forms;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
	/// <summary>
	/// The venue's bank details, bound straight to the venue's Bank... values.
	/// </summary>
	public class FennolioBankInfo : UserControl
	{
		private static readonly string[] mFields = { "BankName", "BankBranchName", "BankBranchCode", "BankAccountHolder", "BankAccountNumber", "BankSwiftCode" };

		public FennolioBankInfo()
		{
			for (int i = 0; i < mFields.Length; i++)
			{
				// Labels drop the four-letter prefix, so "BankSwiftCode" shows as "SwiftCode";
				// rows sit 24 pixels apart, which makes six fields 144 pixels high.
				Controls.Add(new Label { Text = mFields[i].Substring(4), Bounds = new System.Drawing.Rectangle(0, i * 24, 100, 20) });
				Controls.Add(new TextBox { Name = mFields[i] + "TextBox", Bounds = new System.Drawing.Rectangle(104, i * 24, 166, 20) });
			}
			Size = new System.Drawing.Size(270, mFields.Length * 24);
		}

		public void initialise(SdlVenueInfo pVenue)
		{
			foreach (string lField in mFields)
				Controls[lField + "TextBox"].DataBindings.Add("Text", pVenue, lField);
		}
	}
}
