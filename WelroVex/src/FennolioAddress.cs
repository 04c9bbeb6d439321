/*
 * Binds a venue's address fields to four text boxes and a country list, choosing the work or
 * postal set of venue properties by a name prefix. The constructor only lays out the fixed
 * controls. initialiseComponent is then called with the venue, and after that, edits flow straight
 * into the venue through data binding.
 */
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
	/// <summary>
	/// The address fields of a venue (work or postal address), bound straight to the venue's
	/// AddressWork... or AddressPostal... values.
	/// </summary>
	public class FennolioAddress : UserControl
	{
		public enum AddressType { venueWork, venuePostal }

		private readonly TextBox AddressTextBox = new TextBox { Name = "AddressTextBox", Multiline = true };
		private readonly TextBox CityTextBox = new TextBox { Name = "CityTextBox" };
		private readonly TextBox ProvTextBox = new TextBox { Name = "ProvTextBox" };
		private readonly TextBox CodeTextBox = new TextBox { Name = "CodeTextBox" };
		private readonly ComboBox CountryComboBox = new ComboBox { Name = "CountryComboBox", DropDownStyle = ComboBoxStyle.DropDownList };

		public FennolioAddress()
		{
			AddressTextBox.SetBounds(0, 0, 270, 44);
			CityTextBox.SetBounds(0, 48, 270, 20);
			ProvTextBox.SetBounds(0, 72, 270, 20);
			CodeTextBox.SetBounds(0, 96, 270, 20);
			CountryComboBox.SetBounds(0, 120, 270, 21);
			Controls.AddRange(new Control[] { AddressTextBox, CityTextBox, ProvTextBox, CodeTextBox, CountryComboBox });
			Size = new System.Drawing.Size(270, 144);
		}

		public void initialiseComponent(SdlVenueInfo pVenue, AddressType pType)
		{
			// The prefix plus a field name gives the property that is bound; for example,
			// venuePostal with "City" binds AddressPostalCity.
			string lPrefix = pType == AddressType.venueWork ? "AddressWork" : "AddressPostal";
			// WinForms throws when a second binding is added for the same control property, so
			// this method is meant to be called once per control.
			AddressTextBox.DataBindings.Add("Text", pVenue, lPrefix + "Address");
			CityTextBox.DataBindings.Add("Text", pVenue, lPrefix + "City");
			ProvTextBox.DataBindings.Add("Text", pVenue, lPrefix + "Prov");
			CodeTextBox.DataBindings.Add("Text", pVenue, lPrefix + "Code");
			// The user sees the Name of each cached country, while its ID is what goes into the
			// venue's ...CntryID property.
			CountryComboBox.DataSource = SdlCache.Countries;
			CountryComboBox.ValueMember = "ID";
			CountryComboBox.DisplayMember = "Name";
			CountryComboBox.DataBindings.Add("SelectedValue", pVenue, lPrefix + "CntryID");
		}
	}
}
