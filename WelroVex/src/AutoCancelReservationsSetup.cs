using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
	/// <summary>
	/// The auto-cancel part of the venue setup: whether provisional reservations are cancelled
	/// automatically, and the stored auto-cancel settings, loaded and saved through the service.
	/// </summary>
	public class AutoCancelReservationsSetup : UserControl
	{
		private readonly CheckBox EnabledCheckBox = new CheckBox { Name = "EnabledCheckBox", Text = "Auto cancel reservations", Width = 270 };
		private AutoCancelReservations mData;

		public AutoCancelReservationsSetup()
		{
			Controls.Add(EnabledCheckBox);
			Size = new System.Drawing.Size(270, 24);
		}

		public bool AutoCancelReservationsEnabled
		{
			get { return EnabledCheckBox.Checked; }
		}

		public void initialize()
		{
			EnabledCheckBox.Checked = SdlCache.ActiveVenueAutoCancelReservations;
			mData = SdlDB.DBServer.LoadAutoCancelReservationsData();
		}

		public void Save()
		{
			if (mData != null)
				SdlDB.DBServer.SaveAutoCancelReservationsData(mData);
		}
	}
}
