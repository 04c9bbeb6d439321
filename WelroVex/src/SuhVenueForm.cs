/*
 * Builds the venue settings dialog: it loads the active venue record from the server and puts its
 * values into the form's controls. Most fields are two-way data-bound to mActiveVenue by property
 * name. Others are copied once into Text, Checked or SelectedIndex and have to be copied back
 * separately. Each input box also gets a maximum length, and many get a list of allowed
 * characters, through FennolioValidateText. The constructor then wires the OK and Cancel handlers
 * and hides tabs and controls that the current application or its permissions do not use. When
 * SdlDB is not active it stops right after InitializeComponent, and none of this setup runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Net;
using System.Net.Mail;
using System.Linq;
using System.Data;
using System.Net.Mime;
using System.Net.NetworkInformation;
// ReSharper disable once RedundantUsingDirective
using ShMSOffice;
// ReSharper disable once RedundantUsingDirective
using JalvaVel;
using SharedUtils;
using System.Web;
using LordaliaWCF = JalvaVel.LordaliaWCF;
using Enums = JalvaVel.LordaliaWCF.Enums;



namespace WelroVex
{
	public partial class SuhVenueForm : FormTemplate
	{
		public SuhVenueForm()
		{
			// The venue record is fetched before InitializeComponent, so it exists before any
			// control is created, even on the early-return path below. Every binding and copy in
			// this constructor reads from this one object.
			mActiveVenue = SdlDB.DBServer.GetActiveVenue();
            // The replication grid's style and table are created up front so they are never null,
            // including when the constructor returns early. createReplicationGridColumns fills
            // them near the end.
            this.mReplicationTableStyle = new DataGridTableStyle();
            this.mReplicationDataTable = new DataTable();
			this.fieldDataList = new List<LordaliaWCF.SdlVenueInfo.CheckInAppFieldsData>();

			InitializeComponent();

			// Set after InitializeComponent so this position replaces whatever the designer placed
			// there.
			FennolioOkCancel.Location = new Point(599, 697);

			// Without an active database connection the form keeps its designer defaults. There
			// are no bindings, no validators, and the OK and Cancel handlers are never attached.
			if (!SdlDB.Active)
			{
				return;
			}

			// Removes the fourth accounting system entry. AccountingSystem values of 3 or more are
			// mapped back to index 0 further down, so the stored value never points past the
			// shortened list.
			AccountingSystemComboBox.Items.RemoveAt(3);

			// A null or empty CRS address is treated the same way. Either one triggers storing the
			// fixed default service address.
			if ((mActiveVenue.CRSAddress == null) || (mActiveVenue.CRSAddress.Length <= 0))
			{
				// UpdateCRSAddress takes the venue by ref, so mActiveVenue may refer to a
				// different object afterwards. That is why the address is read back only after
				// this call.
				SdlDB.DBServer.UpdateCRSAddress(ref mActiveVenue, "https://services.crs-host.example/crs/pms2web.asmx");
			}

			// The web service proxy URL and the text box both take the address resolved above, so
			// they always agree when the form opens.
			SdlDB.PMS2WEB.Url = mActiveVenue.CRSAddress;
			textBoxCRSWebServer.Text = mActiveVenue.CRSAddress;

			this.loadCRSTimerInfo();



			VenueTabControl.TabPages.Remove(tabGuestRegistrationSetup);

			// Comma-separated list of allowed characters and ranges (for example a-z). It is
			// shared by the company name here and by the interface login fields further down.
			string lNameChars = "a-z,A-Z,0-9,&, ,’,`,´,',.,-,+,(,),/,ß,ê,é,ë,è,ê,â,ä,à,å,Ä,ô,ö,ò,Å,á,ó,ú,û,ù,ü,Ö,Ü";

			// The maximum length comes from SdlCache.UIColumnLength for the named SdVenues column.
			// The text box limit then follows that column's size rather than a hard-coded number.
			FennolioValidateText.initialise(CompNameTxt, SdlCache.UIColumnLength("SdVenues", "CompanyName"), lNameChars, true);
			FennolioValidateText.initialise(RegNoTxt, SdlCache.UIColumnLength("SdVenues", "CompanyRegNo"));
			FennolioValidateText.initialise(TaxRegNoTxt, SdlCache.UIColumnLength("SdVenues", "VATRegNo"));
			FennolioValidateText.initialise(MerchantTxt, SdlCache.UIColumnLength("SdVenues", "MerchantNumber"));
			FennolioValidateText.initialise(WebsiteTextBox, SdlCache.UIColumnLength("SdVenues", "WebSite"), "a-z,A-Z,_,+,\\,0-9,-,?,:,/,=,.,#,%,&,~", true);
			FennolioValidateText.initialise(EmailTextBox, SdlCache.UIColumnLength("SdVenues", "EmailManager"), "a-z,A-Z,0-9,.,&,@,_,;,-", true);
            FennolioValidateText.initialise(BirthdayMessageBox, SdlCache.UIColumnLength("SdVenues", "BirthdayMessage"));
            FennolioValidateText.initialise(BirthdayEmailSubjectBox, SdlCache.UIColumnLength("SdVenues", "BirthdayEmailSubject"));
            FennolioValidateText.initialise(AnniversaryMessageBox, SdlCache.UIColumnLength("SdVenues", "AnniversaryMessage"));
            FennolioValidateText.initialise(AnniversaryEmailSubjectBox, SdlCache.UIColumnLength("SdVenues", "AnniversaryEmailSubject"));
			// Fields with no matching venue column get fixed limits instead. For example,
			// ServerNoTextBox allows at most 2 digits, and DaysTextBox allows 4 characters of
			// digits and minus signs.
			FennolioValidateText.initialise(ServerNoTextBox, 2, "0-9", true);
			FennolioValidateText.initialise(DaysTextBox, 4, "0-9,-", true);
			FennolioValidateText.initialise(ConfDaysTextBox, 4, "0-9,-", true);
			FennolioValidateText.initialise(PercTextBox, 5, "0-9,.", true);
            FennolioValidateText.initialise(LongTextBox, 10, "0-9,.,-", true);
            FennolioValidateText.initialise(LatTextBox, 10, "0-9,.,-", true);
			FennolioValidateText.initialise(ConfPercTextBox, 5, "0-9,.", true);
			FennolioValidateText.initialise(AllocDaysTextBox, 3, "0-9", true);
			FennolioValidateText.initialise(CurrencyTextBox, SdlCache.UIColumnLength("SdVenues", "CurrencySymbol"));
			FennolioValidateText.initialise(Child1TextBox, 8);
			FennolioValidateText.initialise(Child2TextBox, 8);
			FennolioValidateText.initialise(Child3TextBox, 8);
			FennolioValidateText.initialise(ResponsibleTextBox, 40);
			FennolioValidateText.initialise(TentativeTextBox, 40);
			FennolioValidateText.initialise(ExportTextBox, SdlCache.UIColumnLength("SdVenues", "ExportPath"));
			FennolioValidateText.initialise(CelTextBox, SdlCache.UIColumnLength("SdVenues", "TelAfterHours"), "0-9,(,),-, ,+", true);
			FennolioValidateText.initialise(WorkTelTextBox, SdlCache.UIColumnLength("SdVenues", "TelBusiness"), "0-9,(,),-, ,+", true);
			FennolioValidateText.initialise(WorkFaxTextBox, SdlCache.UIColumnLength("SdVenues", "TelFax"), "0-9,(,),-, ,+", true);
			FennolioValidateText.initialise(SurveyEmailTextBox, 250, "a-z,A-Z,0-9,.,&,@,_,;,-", true);
			FennolioValidateText.initialise(eGuestEstIDtextBox, 250, "0-9", true);
			FennolioValidateText.initialise(eGuestUserIDtextBox, 250, "0-9", true);
			FennolioValidateText.initialise(eGuestPasswordtextBox, 250);
			FennolioValidateText.initialise(RevinateUsernameTextBox, 50);
			FennolioValidateText.initialise(RevinatePasswordTextBox, 50);
			FennolioValidateText.initialise(EverlyticUserNameTextBox, 100);
			FennolioValidateText.initialise(EverlyticAPIKeyTextBox, 100);
            FennolioValidateText.initialise(PayNowIDTextBox, 8, "0-9", true);
            FennolioValidateText.initialise(PayGateTokenTextBox, 50, "0-9", true);
            FennolioValidateText.initialise(PayGatePasswordTextBox, 250);
			FennolioValidateText.initialise(textBoxZapperMerchantID, 50, "0-9", true);
			FennolioValidateText.initialise(textBoxZapperSiteID, 50, "0-9", true);
			FennolioValidateText.initialise(textBoxZapperPosKey, 50);
			FennolioValidateText.initialise(textBoxZapperPosToken, 50);
			FennolioValidateText.initialise(textBoxZapperIP, 50);
			FennolioValidateText.initialise(textBoxZapperPort, 5, "0-9", true);

			FennolioBankInfo.initialise(mActiveVenue);
			FennolioPhyAddress.initialiseComponent(mActiveVenue, FennolioAddress.AddressType.venueWork);
			FennolioPosAddress.initialiseComponent(mActiveVenue, FennolioAddress.AddressType.venuePostal);

			this.checkBoxContactText1.Text = mActiveVenue.ContactText1;
			this.checkBoxContactText2.Text = mActiveVenue.ContactText2;
			this.checkBoxReservationText2.Text = mActiveVenue.ReservationText2;
			this.checkBoxReservationText3.Text = mActiveVenue.ReservationText3;
			this.checkBoxReservationText4.Text = mActiveVenue.ReservationText4;
			checkBoxReservationText1.Text = mActiveVenue.ReservationText1;

			this.textBoxZapperMerchantID.Text = mActiveVenue.ZapperMerchantID.ToString();
			this.textBoxZapperSiteID.Text = mActiveVenue.ZapperSiteID.ToString();
			// An empty or missing Zapper key or token is shown as a blank box rather than as the
			// text of an empty Guid.
			this.textBoxZapperPosKey.Text = (SdlCache.GuidIsNullOrEmpty(mActiveVenue.ZapperKey)) ? "" : mActiveVenue.ZapperKey.ToString();
			this.textBoxZapperPosToken.Text = (SdlCache.GuidIsNullOrEmpty(mActiveVenue.ZapperToken)) ? "" : mActiveVenue.ZapperToken.ToString();
			this.textBoxZapperIP.Text = mActiveVenue.ZapperIP;
			// A port of zero or less is shown as blank, so an unset port is not displayed as "0".
			this.textBoxZapperPort.Text = (mActiveVenue.ZapperPort <= 0) ? String.Empty : mActiveVenue.ZapperPort.ToString();

			this.mZapperCurrencies = SdlDB.DBServer.GetZapperCurrencies();
			// The currency combo is filled only when the server returns at least one currency.
			// Otherwise it keeps its designer items.
			if (!SdlCache.ListIsNullOrEmpty(mZapperCurrencies))
			{
				// Sorted by display text so the combo lists currencies alphabetically. Indexes
				// into mZapperCurrencies then match combo item positions.
				this.mZapperCurrencies = this.mZapperCurrencies
					.OrderBy(C => C.Text)
					.ToList();
				// BeginUpdate and EndUpdate suppress repainting while the items are cleared and
				// re-added one at a time.
				this.comboBoxZapperCurrencY.BeginUpdate();
				this.comboBoxZapperCurrencY.Items.Clear();
				for (int index = 0; index < this.mZapperCurrencies.Count; index++)
				{
					this.comboBoxZapperCurrencY.Items.Add(this.mZapperCurrencies[index].Text);
					// A stored currency ID above zero wins. The item just added (always the last
					// one, Count - 1) is selected when its ID matches.
					if (mActiveVenue.ZapperCurrencyID > 0)
					{
						if (mActiveVenue.ZapperCurrencyID == this.mZapperCurrencies[index].ID)
						{
							this.comboBoxZapperCurrencY.SelectedItem = this.comboBoxZapperCurrencY.Items[
								this.comboBoxZapperCurrencY.Items.Count - 1];
						}
					}
					else if (this.mZapperCurrencies[index].Text.ToUpper() == "ZAR")
					{
						this.comboBoxZapperCurrencY.SelectedItem = this.comboBoxZapperCurrencY.Items[
							this.comboBoxZapperCurrencY.Items.Count - 1];
					}
				}
				this.comboBoxZapperCurrencY.EndUpdate();
			}

			this.AutoMoveTempStorage.Checked = mActiveVenue.AutoMoveTempBookings;

			// scalars
			this.NameTxt.DataBindings.Add("Text", mActiveVenue, "Name");
			// Each binding resolves the property name at runtime. A misspelt or renamed property
			// makes DataBindings.Add throw ArgumentException here, when the form is constructed.
			this.EmailTextBox.DataBindings.Add("Text", mActiveVenue, "EmailManager");
			this.WebsiteTextBox.DataBindings.Add("Text", mActiveVenue, "WebSite");
			this.PercTextBox.DataBindings.Add("Text", mActiveVenue, "DepositPercentage");
			this.ConfPercTextBox.DataBindings.Add("Text", mActiveVenue, "ConfDepositPercentage");

			// The deposit day counts are copied as text instead of bound, so edits to these boxes
			// do not reach mActiveVenue through binding.
			this.DaysTextBox.Text = mActiveVenue.DepositDue.ToString();
			this.ConfDaysTextBox.Text = mActiveVenue.ConfDepositDue.ToString();

			FennolioValidateText.initialise(this.AccountNoTextBox, SdlCache.UIColumnLength("SdVenues", "AccountNumber"));
			BlockPosCheckBox.DataBindings.Add("Checked", mActiveVenue, "BlockPos");
			this.AccountNoTextBox.DataBindings.Add("Text", mActiveVenue, "AccountNumber");

			// phone'n'fax
			this.CelTextBox.DataBindings.Add("Text", mActiveVenue, "TelAfterHours");
			this.WorkTelTextBox.DataBindings.Add("Text", mActiveVenue, "TelBusiness");
			this.WorkFaxTextBox.DataBindings.Add("Text", mActiveVenue, "TelFax");

			this.SurveyEmailTextBox.DataBindings.Add("Text", mActiveVenue, "SurveyEmailAddress");

			// eGuest
			this.eGuestEstIDtextBox.Text = mActiveVenue.EstID > 0 ? mActiveVenue.EstID.ToString() : "0";
			this.eGuestUserIDtextBox.Text = mActiveVenue.eGuestSurvUID > 0 ? mActiveVenue.eGuestSurvUID.ToString() : "0";
			this.eGuestPasswordtextBox.Text = mActiveVenue.eGuestSurvPDW != null ? mActiveVenue.eGuestSurvPDW : "";
			this.RevinateUsernameTextBox.DataBindings.Add("Text", mActiveVenue, "RevinateUsername");
			this.RevinatePasswordTextBox.DataBindings.Add("Text", mActiveVenue, "RevinatePassword");
			this.EverlyticUserNameTextBox.DataBindings.Add("Text", mActiveVenue, "EverlyticUserName");
			this.EverlyticAPIKeyTextBox.DataBindings.Add("Text", mActiveVenue, "EverlyticAPIKey");

			// option buttons/check boxes
			this.checkBoxDepositAccomOnly.DataBindings.Add("Checked", mActiveVenue, "DepositAccomOnly");
			this.checkBoxConfDepositAccomConfOnly.DataBindings.Add("Checked", mActiveVenue, "ConfDepositAccomConfOnly");
			this.checkBoxSingleGroupContact.DataBindings.Add("Checked", mActiveVenue, "SingleGroupContact");
			this.checkBoxNoShowCancel.DataBindings.Add("Checked", mActiveVenue, "SaveCancelAsNoShow");

			// Only DepositDateType values 0, 1 and 2 select a radio button. Any other value leaves
			// the group as the designer set it.
			if (mActiveVenue.DepositDateType == 0)
			{
				this.DepositArrivalRadioButton.Checked = true;
			}
			else if (mActiveVenue.DepositDateType == 1)
			{
				this.DepositCreateRadioButton.Checked = true;
			}
			else if (mActiveVenue.DepositDateType == 2)
			{
				this.rdoFirstTransCap.Checked = true;
			}

			// The conference deposit mode comes from the due-days value rather than a separate
			// type field. Zero or negative days selects the arrival-based option; any positive
			// number selects the creation-based one.
			if (mActiveVenue.ConfDepositDue <= 0)
			{
				this.ConfDepositArrivalRadioButton.Checked = true;
			}
			else
			{
				this.ConfDepositCreateRadioButton.Checked = true;
			}

			ArrivalDateTimePicker.DataBindings.Add("Text", mActiveVenue, "TimeArrive");
			DepartureDateTimePicker.DataBindings.Add("Text", mActiveVenue, "TimeDepart");
			CMSArriveDateTimePicker.DataBindings.Add("Text", mActiveVenue, "CMSTimeArrive");
			CMSDepartDateTimePicker.DataBindings.Add("Text", mActiveVenue, "CMSTimeDepart");

			this.checkBoxCMSStartMonday.DataBindings.Add("Checked", mActiveVenue, "CMSStartMonday");

			CurrencyTextBox.DataBindings.Add("Text", mActiveVenue, "CurrencySymbol");
			this.ExportTextBox.Text = mActiveVenue.ExportPath;

			checkBoxEnforceOnCheckIn.DataBindings.Add("Checked", mActiveVenue, "EnforceOnCheckIn");
			checkBoxContactText1.DataBindings.Add("Checked", mActiveVenue, "EnforceContactText1");
			checkBoxContactText2.DataBindings.Add("Checked", mActiveVenue, "EnforceContactText2");
			checkBoxBussSource.DataBindings.Add("Checked", mActiveVenue, "EnforceBussinessSource");
			checkBoxCarReg1.DataBindings.Add("Checked", mActiveVenue, "EnforceCarReg1");
			checkBoxEmail.DataBindings.Add("Checked", mActiveVenue, "EnforceEmail");
			checkBoxFax.DataBindings.Add("Checked", mActiveVenue, "EnforceFax");
			checkBoxFname.DataBindings.Add("Checked", mActiveVenue, "EnforceFname");
			checkBoxLname.DataBindings.Add("Checked", mActiveVenue, "EnforceLname");
			checkBoxMobile.DataBindings.Add("Checked", mActiveVenue, "EnforceMobile");
			checkBoxNationality.DataBindings.Add("Checked", mActiveVenue, "EnforceNationality");
			checkBoxReason.DataBindings.Add("Checked", mActiveVenue, "EnforceReason");
			checkBoxReservationText1.DataBindings.Add("Checked", mActiveVenue, "EnforceReservationText1");
			checkBoxReservationText2.DataBindings.Add("Checked", mActiveVenue, "EnforceReservationText2");
			checkBoxReservationText3.DataBindings.Add("Checked", mActiveVenue, "EnforceReservationText3");
			checkBoxReservationText4.DataBindings.Add("Checked", mActiveVenue, "EnforceReservationText4");
			checkBoxVouchNum.DataBindings.Add("Checked", mActiveVenue, "EnforceVoucherNumber");
			checkBoxTelNo.DataBindings.Add("Checked", mActiveVenue, "EnforceTelNo");
			checkBoxProvinceState.DataBindings.Add("Checked", mActiveVenue, "EnforceProvinceState");

			// The venue type list is rebuilt from SdlDB.GetVenueTypes before binding, so the bound
			// Text can match one of these items.
			comboBoxVenueType.Items.Clear();
			comboBoxVenueType.Items.AddRange(SdlDB.GetVenueTypes());
			comboBoxVenueType.DataBindings.Add("Text", mActiveVenue, "VenueType");

			ProtectInvoicesCheckBox.DataBindings.Add("Checked", mActiveVenue, "ProtectInvoices");

			textBoxIn1Username.DataBindings.Add("Text", mActiveVenue, "In1UserName");
			textBoxIn1Password.DataBindings.Add("Text", mActiveVenue, "In1Password");

			textBoxPort.DataBindings.Add("Text", mActiveVenue, "eResPort");

			textBoxIPAddress.DataBindings.Add("Text", mActiveVenue, "eResIPAddress");

			textBoxPassword.DataBindings.Add("Text", mActiveVenue, "eResPassword");

			textBoxUserName.DataBindings.Add("Text", mActiveVenue, "eResUserName");

			textBoxeResHotelCode.DataBindings.Add("Text", mActiveVenue, "eResHotelCode");
			textBoxIn1HotelCode.DataBindings.Add("Text", mActiveVenue, "In1HotelCode");

			AllocDaysTextBox.DataBindings.Add("Text", mActiveVenue, "AllocationDays");

			ForceDepositCheckBox.DataBindings.Add("Checked", mActiveVenue, "ForceDeposit");
			DepositConfirmCheckBox.DataBindings.Add("Checked", mActiveVenue, "ForceDepositPayment");

			this.ProtectCheckBox.DataBindings.Add("Checked", mActiveVenue, "ProtectReports");

			ResetColorCheckBox.DataBindings.Add("Checked", mActiveVenue, "ResetReserColor");
			ForceRateAskCheckBox.DataBindings.Add("Checked", mActiveVenue, "ForceRateAsk");
			BOSinCMSCheckBox.DataBindings.Add("Checked", mActiveVenue, "BOSinCMS");
			ActiveOutInPOSCheckBox.DataBindings.Add("Checked", mActiveVenue, "ActiveOutsInPOS");
			PrintNotePadCheckBox.DataBindings.Add("Checked", mActiveVenue, "PrintNotePad");
			CommsAccomCheckBox.DataBindings.Add("Checked", mActiveVenue, "CommOnAccomOnly");
			checkBoxFixComms.DataBindings.Add("Checked", mActiveVenue, "FixCommission");
			chkAccLessComm.DataBindings.Add("Checked", mActiveVenue, "DepositLessComm");

			Child1TextBox.DataBindings.Add("Text", mActiveVenue, "Child1Text");
			Child2TextBox.DataBindings.Add("Text", mActiveVenue, "Child2Text");
			Child3TextBox.DataBindings.Add("Text", mActiveVenue, "Child3Text");

            BirthdayMessageBox.DataBindings.Add("Text", this.mActiveVenue, "BirthdayMessage");
            BirthdayEmailSubjectBox.DataBindings.Add("Text", this.mActiveVenue, "BirthdayEmailSubject");
            AnniversaryMessageBox.DataBindings.Add("Text", this.mActiveVenue, "AnniversaryMessage");
            AnniversaryEmailSubjectBox.DataBindings.Add("Text", this.mActiveVenue, "AnniversaryEmailSubject");
			textBoxLevyHeading.DataBindings.Add("Text", mActiveVenue, "LevyHeading");

			ServerNoTextBox.DataBindings.Add("Text", mActiveVenue, "ServerNo");

			// combo boxes
			this.ComboBox_Country.DataSource = SdlCache.Countries;
			ComboBox_Country.ValueMember = "ID";
			ComboBox_Country.DisplayMember = "Name";
			this.ComboBox_Country.DataBindings.Add("SelectedValue", mActiveVenue, "DefaultCountryID");

			SdlCache.DataBind(TitleComboBox, SdlCache.LuLookupTitlesActive.list, mActiveVenue, "DefaultTitleID");

			ResponsibleTextBox.DataBindings.Add("Text", mActiveVenue, "ResResponsibleText");
			TentativeTextBox.DataBindings.Add("Text", mActiveVenue, "TentativeText");
			// These permission flags are copied into Checked once instead of bound. Changing a box
			// does not update mActiveVenue on its own.
			TransReverseAnyCheckBox.Checked = mActiveVenue.AllowTransReverseAny;
			TransEditAnyCheckBox.Checked = mActiveVenue.AllowTransEditAny;
            AllowInviceCancelcheckBox.Checked = this.mActiveVenue.AllowInvoiceCancel;
            AllowCancelPayCheckBox.Checked = this.mActiveVenue.CancelReservationWithPayments;
            CheckOutWithoutInvoiceCheckBox.Checked = this.mActiveVenue.AllowCheckOutWithoutInvoice;
            CheckOutWithoutPaymentCheckBox.Checked = this.mActiveVenue.AllowCheckOutWithBalance;
            ManageByInvoiceControlCheckBox.Checked = this.mActiveVenue.ManageByInvoiceControl; 
			PromptCashupCheckBox.DataBindings.Add("Checked", mActiveVenue, "PromptCashup");
			SMSCheckBox.DataBindings.Add("Checked", mActiveVenue, "AllowSMSWebservice");
			checkBoxForceTaxSelection.DataBindings.Add("Checked", mActiveVenue, "ForceTaxSelection");
			checkBoxGenAccommFromRates.DataBindings.Add("Checked", mActiveVenue, "GenAccommFromRates");
			checkBoxForceCashUp.DataBindings.Add("Checked", mActiveVenue, "ForceCashupsBeforeDayEnd");

			ContactDatabaseNameTextBox.DataBindings.Add("Text", mActiveVenue, "ContactDatabaseName");

			// Passing null returns the server's automation setting. Any value outside the three
			// known constants falls back to the Never option, the same as Disabled.
			switch (SdlDB.DBServer.AutomateVenueTransactions(null))
			{
				case Enums.AutomateTransConsts.Disabled:
					radioButtonAutomateTransactionsNever.Checked = true;
					break;
				case Enums.AutomateTransConsts.Enabled:
					radioButtonAutomateTransactionsAlways.Checked = true;
					break;
				case Enums.AutomateTransConsts.EnableOnDayEnd:
					radioButtonAutomateTransactionsAtDayEnd.Checked = true;
					break;
				default:
					radioButtonAutomateTransactionsNever.Checked = true;
					break;
			}

			// 0 selects month view and 2 selects day view. Every other value, including 1, falls
			// to the default and selects week view.
			switch (mActiveVenue.DefaultCMSCalenderView)
			{
				case 0:
					this.radioButtonCMSMonthView.Checked = true;
					break;
				default:
					this.radioButtonCMSWeekView.Checked = true;
					break;
				case 2:
					this.radioButtonCMSDayView.Checked = true;
					break;
			}

			// These three boxes show the inverse of the stored flags. A checked box means
			// GenerateAllDays, CMSAutomateAccomChg or CMSAutomateConfChg is false, so any code
			// that saves them has to invert them again.
			this.checkBoxGenerateAllDays.Checked = !mActiveVenue.GenerateAllDays;
			this.checkBoxAutomateConfAccom.Checked = !mActiveVenue.CMSAutomateAccomChg;
			this.checkBoxAutomateConfVenue.Checked = !mActiveVenue.CMSAutomateConfChg;

			this.mOriginalSkin = mActiveVenue.SkinType = Enums.SkinTypes.Default;

			UserCatTextBox.BackColor = FennolioValidateText.BackcolorUserFields;
			UserText1TextBox.BackColor = FennolioValidateText.BackcolorUserFields;
			UserText2TextBox.BackColor = FennolioValidateText.BackcolorUserFields;
			UserText3TextBox.BackColor = FennolioValidateText.BackcolorUserFields;
			FennolioValidateText.initialise(UserCatTextBox, SdlCache.UIColumnLength("SdVenues", "UserLabel"));
			FennolioValidateText.initialise(UserText1TextBox, SdlCache.UIColumnLength("SdVenues", "UserField1Label"));
			FennolioValidateText.initialise(UserText2TextBox, SdlCache.UIColumnLength("SdVenues", "UserField2Label"));
			FennolioValidateText.initialise(UserText3TextBox, SdlCache.UIColumnLength("SdVenues", "UserField3Label"));
			// The user field label boxes bind to ReservationText1 to ReservationText4. The check
			// box captions set earlier from the same properties are one-time copies and do not
			// follow edits made here.
			UserCatTextBox.DataBindings.Add("Text", mActiveVenue, "ReservationText1");
			UserText1TextBox.DataBindings.Add("Text", mActiveVenue, "ReservationText2");
			UserText2TextBox.DataBindings.Add("Text", mActiveVenue, "ReservationText3");
			UserText3TextBox.DataBindings.Add("Text", mActiveVenue, "ReservationText4");

			ContactText1TextBox.BackColor = FennolioValidateText.BackcolorUserFields;
			ContactText2TextBox.BackColor = FennolioValidateText.BackcolorUserFields;
			FennolioValidateText.initialise(ContactText1TextBox, SdlCache.UIColumnLength("SdVenues", "ContactText1"));
			FennolioValidateText.initialise(ContactText2TextBox, SdlCache.UIColumnLength("SdVenues", "ContactText2"));
			ContactText1TextBox.DataBindings.Add("Text", mActiveVenue, "ContactText1");
			ContactText2TextBox.DataBindings.Add("Text", mActiveVenue, "ContactText2");

			CompNameTxt.DataBindings.Add("Text", mActiveVenue, "CompanyName");
			MerchantTxt.DataBindings.Add("Text", mActiveVenue, "MerchantNumber");
			RegNoTxt.DataBindings.Add("Text", mActiveVenue, "CompanyRegNumber");
			TaxRegNoTxt.DataBindings.Add("Text", mActiveVenue, "VATRegNo");

			// The tooltip appears with no delay, stays for 5000 ms, and shows even when the form
			// is not the active window.
			ToolTip DepositToolTip = new ToolTip {
				AutoPopDelay = 5000,
				InitialDelay = 0,
				ReshowDelay = 0,
				ShowAlways = true
			};

			// The deposit message can contain the #amount# and #date# placeholders named in this
			// tooltip.
			DepositToolTip.SetToolTip(this.DepositRichTextBox, "Enter #amount# for amount - #date# for date");

			this.CancellationPolicyRichTextBox.DataBindings.Add("Text", mActiveVenue, "CancellationPolicy");
			this.richTextBoxCancelConfPolicy.DataBindings.Add("Text", mActiveVenue, "CancellationPolicyConference");
			this.InvoiceRichTextBox.DataBindings.Add("Text", mActiveVenue, "InvoiceMessage");
			this.ProFormaRichTextBox.DataBindings.Add("Text", mActiveVenue, "ProFormaMessage");
			this.DepositRichTextBox.DataBindings.Add("Text", mActiveVenue, "DepositMessage");
			this.WaitlistRichTextBox.DataBindings.Add("Text", mActiveVenue, "WaitlistMessage");
			this.QuotationRichTextBox.DataBindings.Add("Text", mActiveVenue, "QuotationMessage");
			this.InvoiceTextBox.DataBindings.Add("Text", mActiveVenue, "InvoiceHeader");
			this.ProFormaTextBox.DataBindings.Add("Text", mActiveVenue, "ProFormaHeader");
			this.DepositTextBox.DataBindings.Add("Text", mActiveVenue, "DepositHeader");
			this.WaitlistTextBox.DataBindings.Add("Text", mActiveVenue, "WaitlistHeader");
			this.QuotationTextBox.DataBindings.Add("Text", mActiveVenue, "QuotationHeader");

			this.checkBoxShowSubtotals.DataBindings.Add("Checked", mActiveVenue, "ShowSubTotals");
			this.checkBoxShowCustomHeader.DataBindings.Add("Checked", mActiveVenue, "ShowCustomHeader");
			this.CheckBoxShowSummary.DataBindings.Add("Checked", mActiveVenue, "ShowSummary");
			this.checkBoxShowRatePDF.DataBindings.Add("Checked", mActiveVenue, "ShowRatePDF");
			this.ConvertCustDocPDF.DataBindings.Add("Checked", mActiveVenue, "ConvertCustomDocsPDF");

			this.BankingInvoiceCheckBox.DataBindings.Add("Checked", mActiveVenue, "InvoiceBanking");
			this.BankingProFormaCheckBox.DataBindings.Add("Checked", mActiveVenue, "ProFormaBanking");
			this.BankingDepositCheckBox.DataBindings.Add("Checked", mActiveVenue, "DepositBanking");
			this.BankingWaitlistCheckBox.DataBindings.Add("Checked", mActiveVenue, "WaitlistBanking");
			this.BankingQuotationCheckBox.DataBindings.Add("Checked", mActiveVenue, "QuotationBanking");

			this.CancelInvoiceCheckBox.DataBindings.Add("Checked", mActiveVenue, "InvoiceCancel");
			this.CancelProFormaCheckBox.DataBindings.Add("Checked", mActiveVenue, "ProFormaCancel");
			this.CancelDepositCheckBox.DataBindings.Add("Checked", mActiveVenue, "DepositCancel");
			this.CancelWaitlistCheckBox.DataBindings.Add("Checked", mActiveVenue, "WaitlistCancel");
			this.CancelQuotationCheckBox.DataBindings.Add("Checked", mActiveVenue, "QuotationCancel");

			this.PackageInvoiceCheckBox.DataBindings.Add("Checked", mActiveVenue, "InvoicePackage");
			this.PackageProFormaCheckBox.DataBindings.Add("Checked", mActiveVenue, "ProFormaPackage");
			this.PackageDepositCheckBox.DataBindings.Add("Checked", mActiveVenue, "DepositPackage");
			this.PackageWaitlistCheckBox.DataBindings.Add("Checked", mActiveVenue, "WaitlistPackage");
			this.PackageQuoteCheckBox.DataBindings.Add("Checked", mActiveVenue, "QuotationPackage");

			this.checkBoxSmallForms.DataBindings.Add("Checked", mActiveVenue, "SmallRemarksBox");

			this.LongTextBox.DataBindings.Add("Text", mActiveVenue, "Longitude");
			this.LatTextBox.DataBindings.Add("Text", mActiveVenue, "Latitude");

			this.textBoxSageUserName.Text = mActiveVenue.SageUserName;
			this.textBoxSagePassword.Text = mActiveVenue.SagePassword;

			this.CheckBoxPermitInHouseCheckedOutOnly.DataBindings.Add("Checked", mActiveVenue, "PermitInHouseCheckedOutOnly");
			this.PermitActiveOutDayEndCheckBox.DataBindings.Add("Checked", mActiveVenue, "PermitActiveOutDayEnd");
			this.IndemnityRichTextBox.DataBindings.Add("Text", mActiveVenue, "IndemnityText");

			FennolioValidateText.initialise(GOSMsgCellNo, SdlCache.UIColumnLength("SdVenues", "GOSMsgCellNo"), "0-9,(,),-, ,+", true);
			this.GOSMsgCellNo.DataBindings.Add("Text", this.mActiveVenue, "GOSMsgCellNo");

			BreakfastEndDateTimePicker.DataBindings.Add("Text", mActiveVenue, "BreakFastEnd");
			LunchEndDateTimePicker.DataBindings.Add("Text", mActiveVenue, "LunchEnd");
			DinnerStartDateTimePicker.DataBindings.Add("Text", mActiveVenue, "DinnerStart");
			DinnerEndDateTimePicker.DataBindings.Add("Text", mActiveVenue, "DinnerEnd");

			// Employees and report servers are loaded only after the venue bindings above are in
			// place.
			this.loadEmployees();

			this.loadReportServersTable();

			// YearEnd is stored 1-based. For example, YearEnd 3 selects index 2. Zero or a
			// negative value falls back to index 1.
			if (mActiveVenue.YearEnd <= 0)
			{
				YearEndComboBox.SelectedIndex = 1;
			}
			else
			{
				YearEndComboBox.SelectedIndex = mActiveVenue.YearEnd - 1;
			}

			// The day count is looked up by its text among the combo items. A value that is not
			// listed makes IndexOf return -1, which leaves no selection.
			ForceDayEndDaysCombo.SelectedIndex = ForceDayEndDaysCombo.Items.IndexOf(mActiveVenue.ForceDayEndDays.ToString());
			// PastelCategory and the tax codes below are used as zero-based indexes as they are. A
			// value outside the item range makes SelectedIndex throw ArgumentOutOfRangeException.
			PastelCategoryComboBox.SelectedIndex = mActiveVenue.PastelCategory;

			this.comboBoxPrimaryTaxCode.SelectedIndex = mActiveVenue.PrimaryTaxCode;
			this.comboBoxLongStayTaxCode.SelectedIndex = mActiveVenue.LongStayTaxCode;
			this.comboBoxZeroRatedTaxCode.SelectedIndex = mActiveVenue.ZeroRatedTaxCode;
			this.comboBoxSTDAccomTaxCode.SelectedIndex = mActiveVenue.StandardAccommodationTaxCode;
			this.comboBoxBadDebtTaxCode.SelectedIndex = mActiveVenue.BadDebtTaxCode;

			this.comboBoxGDCCharacter.SelectedItem = mActiveVenue.GDCCharacter;

			// Template and format numbers are stored 1-based, hence the minus one. A stored 0
			// gives index -1, which clears the selection.
			this.WordProformaTemplateComboBox.SelectedIndex = mActiveVenue.WordProformaTemplate - 1;
			this.WordInvoiceTemplateComboBox.SelectedIndex = mActiveVenue.WordInvoiceTemplate - 1;
			this.WordDepositTemplateComboBox.SelectedIndex = mActiveVenue.WordDepositTemplate - 1;
			this.WordQuotationTemplateComboBox.SelectedIndex = mActiveVenue.WordQuotationTemplate - 1;
			this.WordWaitlistTemplateComboBox.SelectedIndex = mActiveVenue.WordWaitlistTemplate - 1;

			this.comboBoxProformaFormat.SelectedIndex = mActiveVenue.ProformaFormat - 1;
			this.comboBoxInvoiceFormat.SelectedIndex = mActiveVenue.InvoiceFormat - 1;
			this.comboBoxDepositFormat.SelectedIndex = mActiveVenue.DepositFormat - 1;
			this.comboBoxQuotationFormat.SelectedIndex = mActiveVenue.QuotationFormat - 1;
			this.comboBoxWaitlistFormat.SelectedIndex = mActiveVenue.WaitlistFormat - 1;

			// Values of 3 or more map to index 0 because item 3 was removed from this list at the
			// start of the constructor.
			this.AccountingSystemComboBox.SelectedIndex = mActiveVenue.AccountingSystem >= 3 ? 0 : mActiveVenue.AccountingSystem;
			// A negative Pastel company ID is shown as an empty box. Zero and above are shown as
			// numbers.
			this.PastelCompanyIDTextBox.Text = mActiveVenue.PastelCompanyID >= 0 ? mActiveVenue.PastelCompanyID.ToString() : "";
			this.UseLiveSystemCheckBox.Checked = mActiveVenue.Pastel_UseLiveSystem;
			this.checkBoxExcludePayments.Checked = mActiveVenue.PastelExcludePayments;
            this.ExcludeSuppliersGRVsCheckBox.Checked = mActiveVenue.PastelExludeSuppliersGRVs;

			// The two radio buttons always get opposite values from the same flag, so exactly one
			// of them is checked.
			this.radioButtonSingleGuestAcc.Checked = mActiveVenue.PostSummary; //true = single guest account
			this.radioButtonNewAcc.Checked = !mActiveVenue.PostSummary; //false = new account per res
			this.radioButtonTotals.Checked = mActiveVenue.PostSummaryTotals;

			// With no remote reservation IP address stored, the box is blank and posting casual
			// sales defaults to checked.
			if (mActiveVenue.POSRemoteRes.IPAddress != null)
			{
				this.POSRemoteResIPAddrTextBox.Text = mActiveVenue.POSRemoteRes.IPAddress.ToString();
				this.POSRemoteResPostCasualSalesCbx.Checked = mActiveVenue.POSRemoteRes.PostCasualSales;
			}
			else
			{
				this.POSRemoteResIPAddrTextBox.Text = String.Empty;
				this.POSRemoteResPostCasualSalesCbx.Checked = true;
			}
			
			this.checkBoxActivateForeignCurrency.Checked = this.mActiveVenue.ActivateForeignCurrency;

			// When foreign currency is off, the alternative name box is cleared and disabled so no
			// stale name is shown or edited.
			if (mActiveVenue.ActivateForeignCurrency)
			{
				this.AlternativeCurrencyNameTextBox.Text = mActiveVenue.AlternativeCurrencyName;
			}
			else
			{
				this.AlternativeCurrencyNameTextBox.Text = String.Empty;
				this.AlternativeCurrencyNameTextBox.Enabled = false;
			}

			this.GOARichTextBox.Text = mActiveVenue.GOAText;
			// IDs of zero or less are shown as blank rather than "0".
			this.PayNowIDTextBox.Text = mActiveVenue.PayNowID > 0 ? mActiveVenue.PayNowID.ToString() : "";
            this.PayGateTokenTextBox.Text = mActiveVenue.PayGateCompanyID > 0 ? mActiveVenue.PayGateCompanyID.ToString() : "";
            this.PayGatePasswordTextBox.Text = mActiveVenue.PayGatePassword;

			// Shows the venue ID with an LO prefix. For example, VenueID 42 shows "LO42".
			this.LOLabel.Text = "LO" + mActiveVenue.VenueID.ToString();

			// Each image is loaded only when its ID is above zero. The loaded image is kept in a
			// field as well as shown in its picture box.
			if (mActiveVenue.LogoImageID > 0)
			{
				LordaliaWCF.SdlImage lReceipt =SdlDB.DBServer.LoadImage(mActiveVenue.LogoImageID);
				mLogoImage = lReceipt.Image;
				this.addImage(LogoPictureBox, lReceipt.Image);
			}
			if (mActiveVenue.MapImageID > 0)
			{
				LordaliaWCF.SdlImage lReceipt =SdlDB.DBServer.LoadImage(mActiveVenue.MapImageID);
				mMapImage = lReceipt.Image;
				this.addImage(MapPictureBox, lReceipt.Image);
			}
			if (mActiveVenue.BrochureImageID > 0)
			{
				LordaliaWCF.SdlImage lReceipt = SdlDB.DBServer.LoadImage(mActiveVenue.BrochureImageID);
				mBrochureImage = lReceipt.Image;
				this.addImage(BrochurePictureBox, lReceipt.Image);
			}

			if (mActiveVenue.WatermarkImageID > 0)
			{
				LordaliaWCF.SdlImage lReceipt = SdlDB.DBServer.LoadImage(mActiveVenue.WatermarkImageID);
				mWatermarkImage = lReceipt.Image;
				this.addImage(WatermarkPictureBox, lReceipt.Image);
			}
			this.checkBoxAllocatePayToWaiter.Checked = this.mActiveVenue.AllocateSupervisorPaymentsToWaiter;

			// The POS settings tab is removed when the server does not allow the POS application
			// to run.
			if (!SdlDB.DBServer.MayExecuteApp((int)Enums.ShAppTypes.POS))
			{
				VenueTabControl.TabPages.Remove(TabPosSettings);
			}

			// The OK and Cancel handlers are attached only after all controls are filled, and
			// Changed is cleared at this point, so the form starts with Changed false.
			this.FennolioOkCancel.mOKFunc += this.OK_Clicked;
			this.FennolioOkCancel.mCancelFunc += this.Cancel_Clicked;
			this.FennolioOkCancel.Changed = false;

			// These validators are set up after the bindings above. Most reuse lNameChars with a
			// 15-character limit; the hotel codes are limited to 10, the port to 6 digits, and the
			// IP address to digits and dots.
			FennolioValidateText.initialise(textBoxIn1Password, 15, lNameChars, true);
			FennolioValidateText.initialise(textBoxIn1Username, 15, lNameChars, true);
			FennolioValidateText.initialise(textBoxPort, 6, "0-9", true);
			FennolioValidateText.initialise(textBoxPassword, 15, lNameChars, true);
			FennolioValidateText.initialise(textBoxIPAddress, 15, "0-9,.", true);
			FennolioValidateText.initialise(textBoxUserName, 15, lNameChars, true);
			FennolioValidateText.initialise(textBoxeResHotelCode, 10, lNameChars, true);
			FennolioValidateText.initialise(textBoxIn1HotelCode, 10, lNameChars, true);
			FennolioValidateText.initialise(PastelCompanyIDTextBox, 9, "0-9", true);
			FennolioValidateText.initialise(AlternativeCurrencyNameTextBox, 50, lNameChars, true);

			this.doACCEnabled(false);

			createReplicationGridColumns();
			
			// A null or empty venue type is shown as "Hotel". Otherwise the stored type is
			// selected among the items loaded from GetVenueTypes.
			if ((mActiveVenue.VenueType == null) || (mActiveVenue.VenueType == ""))
			{
				this.comboBoxVenueType.Text = "Hotel";
			}
			else
			{
				this.comboBoxVenueType.SelectedItem = mActiveVenue.VenueType;
			}

			// The conference calendar view options can be edited only in the CMS or DES
			// applications. In other applications the group is shown but disabled.
			groupBoxCMSCalenderView.Enabled = (SdlDB.CurrentApp == Enums.ShAppTypes.CMS || SdlDB.CurrentApp == Enums.ShAppTypes.DES);

			// The CleanService application hides reservation, deposit, conference and messaging
			// settings. It removes the enforced fields and remote tabs outright, so those tabs are
			// never reachable there.
			if (SdlDB.CurrentApp == Enums.ShAppTypes.CleanService)
			{
				labelVenueType.Visible = false;
				comboBoxVenueType.Visible = false;
				groupBoxAutomateTransactions.Visible = false;
				label35.Visible = false;
				GOSMsgCellNo.Visible = false;
				label20.Visible = false;
				ServerNoTextBox.Visible = false;

				CheckOutWithoutInvoiceCheckBox.Visible = false;
				CheckOutWithoutPaymentCheckBox.Visible = false;
				groupBox3.Visible = false;
				groupBoxCMSCalenderView.Visible = false;
				groupBoxCRSSettings.Visible = false;
				InterfaceLabel.Visible = false;
				InterfaceComboBox.Visible = false;
				AllocDaysLabel.Visible = false;
				AllocDaysTextBox.Visible = false;
				checkBoxSingleGroupContact.Visible = false;
				checkBoxGenAccommFromRates.Visible = false;
				checkBoxCMSStartMonday.Visible = false;
				checkBoxForceTaxSelection.Visible = false;
				ResetColorCheckBox.Visible = false;
				ForceRateAskCheckBox.Visible = false;
				BOSinCMSCheckBox.Visible = false;
				CommsAccomCheckBox.Visible = false;
				checkBoxFixComms.Visible = false;
				ActiveOutInPOSCheckBox.Visible = false;
				DepositsGroupBox.Visible = false;
				ConfDepositsGroupBox.Visible = false;
				groupBoxDepositSettings.Visible = false;
				VenueTabControl.TabPages.Remove(TabEnforcedFields);
				VenueTabControl.TabPages.Remove(tabPageRemote);
				groupBoxDeposit.Visible = false;
				this.PackageProFormaCheckBox.Visible = false;
				this.CancelProFormaCheckBox.Visible = false;
				this.CancelInvoiceCheckBox.Visible = false;
				groupBoxQuotation.Visible = false;
				groupBoxWaitlist.Visible = false;
				label37.Visible = false;
				richTextBoxCancelConfPolicy.Visible = false;
				label6.Visible = false;
				CancellationPolicyRichTextBox.Visible = false;
				TentativeLabel.Visible = false;
				TentativeTextBox.Visible = false;
				groupBox4.Visible = false;
				ResponsibleLabel.Visible = false;
				ResponsibleTextBox.Visible = false;
				UserCatLabel.Visible = false;
				UserCatTextBox.Visible = false;
				UserText1Label.Visible = false;
				UserText1TextBox.Visible = false;
				UserText2Label.Visible = false;
				UserText2TextBox.Visible = false;
				UserText3Label.Visible = false;
				UserText3TextBox.Visible = false;
				this.BirthdayMessagegroupBox.Visible = false;
                this.AnniversaryMessagegroupBox.Visible = false;
				groupBox5.Visible = false;
				checkBoxSmallForms.Visible = false;
				SurveygroupBox.Visible = false;
				eGuestSurvgroupBox.Visible = false;
				CheckBoxPermitInHouseCheckedOutOnly.Visible = false;
				PermitActiveOutDayEndCheckBox.Visible = false;
				PackageInvoiceCheckBox.Visible = false;
				AllowCancelPayCheckBox.Visible = false;
			}

            // Runs last, after every early exit and application check, so it is only reached when
            // SdlDB is active.
            this.autoCancelReservationsSetup.initialize();
		}
	}
}
