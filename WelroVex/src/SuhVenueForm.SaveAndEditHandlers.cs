/*
 * Event handlers for the venue settings form, split into saving and editing. OK_Clicked runs the
 * input checks first and returns at the first failure, before anything is written. It then copies
 * the form's values into mActiveVenue, stores pending images, replaces the alternative currency
 * when its name changed, saves the venue, resets the venue cache and deletes images the user
 * removed. The picture handlers share mPictureBox and mImageType: the context menu popup sets
 * them, and the file dialog and remove handlers use them. The other handlers keep related controls
 * consistent, rewrite deposit-day signs and unlock protected groups behind a password dialog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;
using SharedUtils;

using static JalvaVel.LordaliaWCF.Structs;

namespace WelroVex
{
    public partial class SuhVenueForm : FormTemplate
    {
        /// <summary>
        /// Validates the form, writes its values into mActiveVenue, persists it through
        /// SdlDB.DBServer and closes the form. Each failed check shows a message, switches to the
        /// tab holding the bad field, focuses it and returns, so a rejected save changes neither
        /// the venue nor the database.
        /// </summary>
        private void OK_Clicked()
        {
            // Hold the IDs of images the user removed; they stay -1 unless an old image must be
            // deleted after the venue is saved.
            Int32 lLogoImageID, lMapImageID, lBrochureImageID, lWatermarkImageID;
            SdlImage lImage;
            UserStruct lUser;
            // Stays null when the remote reservation IP box is empty, because TryParse only runs
            // for non-empty text; that null is what POSRemoteRes receives.
            IPAddress lIPAddress = null;
            String lStrNewAltCurrName;
            if (mActiveVenue == null)
                return;

            // The connection to the contact database named on the venue is tested only when the
            // server reports a shared contact database.
            if (SdlDB.DBServer.ShareContactDataBase())
                if (SdlDB.DBServer.CheckSQLConnection(mActiveVenue.ContactDatabaseName) == false)
                {
                    MessageBox.Show(this, "Error connecting to shared contacts database !\n\nPlease verify whether details are correct.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

            // Accounting system index 1 needs a company ID before saving.
            if (AccountingSystemComboBox.SelectedIndex == 1 && string.IsNullOrEmpty(PastelCompanyIDTextBox.Text))
            {
                MessageBox.Show(this, "Please enter the Company ID.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                VenueTabControl.SelectedTab = TabSettings2;
                PastelCompanyIDTextBox.Focus();
                return;
            }

            if (checkBoxActivateForeignCurrency.Checked)
            {
                if (string.IsNullOrEmpty(AlternativeCurrencyNameTextBox.Text.Trim()))
                {
                    MessageBox.Show(this, "Please enter the Alternative Currency Name.", "Lordalia", MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                    VenueTabControl.SelectedTab = TabSystem;
                    AlternativeCurrencyNameTextBox.Focus();
                    return;
                }

                // Finds the record of the venue's current alternative currency by name so it can
                // be left out of the duplicate check. For example, if the current alternative
                // currency is "USD" with ID 5, re-entering "USD" passes because ID 5 is excluded,
                // while entering a name held by another record is rejected.
                if (SdlCache.Currencies.Count > 0)
                {
                    int lAltCurrID = -1;
                    foreach (var lAltCurr in SdlCache.Currencies)
                        if (lAltCurr.Name == SdlCache.ActiveVenueAltCurrencyName)
                        {
                            lAltCurrID = lAltCurr.CurrencyID;
                            break;
                        }

                    // Only other currency records count as duplicates; lAltCurrID stays -1 when no
                    // record matches the current name, and then every record is checked.
                    if (SdlCache.Currencies.Where(C => C.CurrencyID != lAltCurrID).Any(
                        C => C.Name == AlternativeCurrencyNameTextBox.Text.Trim()))
                    {
                        MessageBox.Show(this, "Currency name already used. First delete the same name entry in the Foreign Exchange function (under the Front Desk tab) and then try again.", "Lordalia", MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                        VenueTabControl.SelectedTab = TabSystem;
                        AlternativeCurrencyNameTextBox.Focus();
                        return;
                    }
                }
            }

            // An empty box is allowed and means no remote address; only non-empty text that does
            // not parse as an IP address is rejected.
            if (string.IsNullOrEmpty(POSRemoteResIPAddrTextBox.Text) == false && IPAddress.TryParse(POSRemoteResIPAddrTextBox.Text, out lIPAddress) == false)
            {
                MessageBox.Show("The IP Address is invalid !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                VenueTabControl.SelectedTab = TabPosSettings;
                POSRemoteResIPAddrTextBox.Focus();
                POSRemoteResIPAddrTextBox.Select();
                return;
            }

            // The activity is recorded as soon as validation passes, before any venue field is
            // assigned.
            SdlDB.DBServer.AddActivity("User updated venue settings", ActivityCategory.UnlockScreen, -1, SdlCache.ActiveUserID);

            mActiveVenue.SkinType = SkinTypes.DevX;
            mActiveVenue.ExportPath = ExportTextBox.Text.Trim();
            // The combo index is zero-based and the stored values are one-based, so the first
            // entry (index 0) is saved as 1; the Word template and format fields below use the
            // same +1 rule.
            mActiveVenue.YearEnd = YearEndComboBox.SelectedIndex + 1;
            mActiveVenue.PastelCategory = PastelCategoryComboBox.SelectedIndex;
            mActiveVenue.PrimaryTaxCode = comboBoxPrimaryTaxCode.SelectedIndex;
            mActiveVenue.LongStayTaxCode = comboBoxLongStayTaxCode.SelectedIndex;
            mActiveVenue.ZeroRatedTaxCode = comboBoxZeroRatedTaxCode.SelectedIndex;
            mActiveVenue.StandardAccommodationTaxCode = comboBoxSTDAccomTaxCode.SelectedIndex;
            mActiveVenue.BadDebtTaxCode = comboBoxBadDebtTaxCode.SelectedIndex;
            mActiveVenue.GDCCharacter = comboBoxGDCCharacter.SelectedItem.ToString();
            mActiveVenue.WordProformaTemplate = WordProformaTemplateComboBox.SelectedIndex + 1;
            mActiveVenue.WordInvoiceTemplate = WordInvoiceTemplateComboBox.SelectedIndex + 1;
            mActiveVenue.WordDepositTemplate = WordDepositTemplateComboBox.SelectedIndex + 1;
            mActiveVenue.WordQuotationTemplate = WordQuotationTemplateComboBox.SelectedIndex + 1;
            mActiveVenue.WordWaitlistTemplate = WordWaitlistTemplateComboBox.SelectedIndex + 1;
            mActiveVenue.ProformaFormat = comboBoxProformaFormat.SelectedIndex + 1;
            mActiveVenue.InvoiceFormat = comboBoxInvoiceFormat.SelectedIndex + 1;
            mActiveVenue.DepositFormat = comboBoxDepositFormat.SelectedIndex + 1;
            mActiveVenue.QuotationFormat = comboBoxQuotationFormat.SelectedIndex + 1;
            mActiveVenue.WaitlistFormat = comboBoxWaitlistFormat.SelectedIndex + 1;
            // Index 3 is stored as 0, so the last two options of this combo map to the same value.
            mActiveVenue.AccountingSystem = AccountingSystemComboBox.SelectedIndex == 3 ? 0 : AccountingSystemComboBox.SelectedIndex;
            // An empty box is stored as -1; the Zapper, eGuest and payment IDs below use -1 the
            // same way for an unset value.
            mActiveVenue.PastelCompanyID = string.IsNullOrEmpty(PastelCompanyIDTextBox.Text) ? -1 : Convert.ToInt32(PastelCompanyIDTextBox.Text);

            mActiveVenue.ZapperMerchantID = string.IsNullOrEmpty(textBoxZapperMerchantID.Text) ? Convert.ToInt64(-1) : Convert.ToInt64(textBoxZapperMerchantID.Text);
            mActiveVenue.ZapperSiteID = string.IsNullOrEmpty(textBoxZapperSiteID.Text) ? Convert.ToInt64(-1) : Convert.ToInt64(textBoxZapperSiteID.Text);
            mActiveVenue.ZapperIP = textBoxZapperIP.Text;
            mActiveVenue.ZapperPort = string.IsNullOrEmpty(textBoxZapperPort.Text) ? Convert.ToInt32(-1) : Convert.ToInt32(textBoxZapperPort.Text);
            // A token that is not a valid GUID is stored as Guid.Empty and logged rather than
            // stopping the save; the key below is handled the same way.
            try
            {
                mActiveVenue.ZapperToken = string.IsNullOrEmpty(textBoxZapperPosToken.Text) ? Guid.Empty : new Guid(textBoxZapperPosToken.Text);
            }
            catch (Exception ex)
            {
                mActiveVenue.ZapperToken = Guid.Empty;
                SdlDB.WriteLog(new Exception("Error parsing Zapper pos token - " + textBoxZapperPosToken.Text, ex), SdlDB.LogType.ErrorLog);
            }
            try
            {
                mActiveVenue.ZapperKey = string.IsNullOrEmpty(textBoxZapperPosKey.Text) ? Guid.Empty : new Guid(textBoxZapperPosKey.Text);
            }
            catch (Exception ex)
            {
                mActiveVenue.ZapperKey = Guid.Empty;
                SdlDB.WriteLog(new Exception("Error parsing Zapper pos key - " + textBoxZapperPosKey.Text, ex), SdlDB.LogType.ErrorLog);
            }
            try
            {
                // The currency ID is looked up by matching the selected item's text against
                // mZapperCurrencies; it is left unchanged when nothing is selected or the list is
                // empty, and any exception is only logged.
                if (comboBoxZapperCurrencY.SelectedItem != null && !SdlCache.ListIsNullOrEmpty(mZapperCurrencies))
                {
                    ComboStruct currency = mZapperCurrencies.Find(C => C.Text == comboBoxZapperCurrencY.SelectedItem.ToString());
                    mActiveVenue.ZapperCurrencyID = currency.ID;
                }
            }
            catch (Exception ex) { SdlDB.WriteLog(ex, SdlDB.LogType.ErrorLog); }

            mActiveVenue.AutoMoveTempBookings = AutoMoveTempStorage.Checked;

            #region Images
            lLogoImageID = -1;
            lMapImageID = -1;
            lBrochureImageID = -1;
            lWatermarkImageID = -1;

            // A pending bitmap is written into the image record the venue already points at:
            // LoadImage fetches it, SaveImage stores it and returns the ID through ref, and that
            // ID goes back onto the venue. When the user removed the image, the old ID is kept for
            // deletion and the venue's ID is set to -1. The map, brochure and watermark images
            // follow the same steps.
            if (mLogoImage != null)
            {
                lImage = SdlDB.DBServer.LoadImage(mActiveVenue.LogoImageID);
                lImage.Image = mLogoImage;
                SdlDB.DBServer.SaveImage(ref lImage);
                mActiveVenue.LogoImageID = lImage.ImageID;
            }
            else if (mActiveVenue.LogoImageID > 0)
            {
                lLogoImageID = mActiveVenue.LogoImageID;
                mActiveVenue.LogoImageID = -1;
            }

            if (mMapImage != null)
            {
                lImage = SdlDB.DBServer.LoadImage(mActiveVenue.MapImageID);
                lImage.Image = mMapImage;
                SdlDB.DBServer.SaveImage(ref lImage);
                mActiveVenue.MapImageID = lImage.ImageID;
            }
            else if (mActiveVenue.MapImageID > 0)
            {
                lMapImageID = mActiveVenue.MapImageID;
                mActiveVenue.MapImageID = -1;
            }

            if (mBrochureImage != null)
            {
                lImage = SdlDB.DBServer.LoadImage(mActiveVenue.BrochureImageID);
                lImage.Image = mBrochureImage;
                SdlDB.DBServer.SaveImage(ref lImage);
                mActiveVenue.BrochureImageID = lImage.ImageID;
            }
            else if (mActiveVenue.BrochureImageID > 0)
            {
                lBrochureImageID = mActiveVenue.BrochureImageID;
                mActiveVenue.BrochureImageID = -1;
            }

            if (mWatermarkImage != null)
            {
                lImage = SdlDB.DBServer.LoadImage(mActiveVenue.WatermarkImageID);
                lImage.Image = mWatermarkImage;
                SdlDB.DBServer.SaveImage(ref lImage);
                mActiveVenue.WatermarkImageID = lImage.ImageID;
            }
            else if (mActiveVenue.WatermarkImageID > 0)
            {
                lWatermarkImageID = mActiveVenue.WatermarkImageID;
                mActiveVenue.WatermarkImageID = -1;
            }
            #endregion

            // The combo items are UserStruct values, so the selected item is cast to read the user
            // ID; with nothing selected, the stored user is kept.
            if (InterfaceComboBox.SelectedItem != null)
            {
                lUser = (UserStruct)InterfaceComboBox.SelectedItem;
                mActiveVenue.InterfaceUserID = lUser.mID;
            }

            if (comboBoxBDCReviewuser.SelectedItem != null)
            {
                lUser = (UserStruct)comboBoxBDCReviewuser.SelectedItem;
                mActiveVenue.BDCReviewUserID = lUser.mID;
            }

            //Transactions check boxes
            mActiveVenue.AllowTransReverseAny = TransReverseAnyCheckBox.Checked;
            mActiveVenue.AllowTransEditAny = TransEditAnyCheckBox.Checked;
            mActiveVenue.AllowInvoiceCancel = AllowInviceCancelcheckBox.Checked;
            mActiveVenue.CancelReservationWithPayments = AllowCancelPayCheckBox.Checked;
            mActiveVenue.AllowCheckOutWithoutInvoice = CheckOutWithoutInvoiceCheckBox.Checked;
            mActiveVenue.AllowCheckOutWithBalance = CheckOutWithoutPaymentCheckBox.Checked;
            mActiveVenue.ManageByInvoiceControl = ManageByInvoiceControlCheckBox.Checked;

            //Payment days
            mActiveVenue.DepositDue = string.IsNullOrEmpty(DaysTextBox.Text) ? 0 : Convert.ToInt32(DaysTextBox.Text);
            mActiveVenue.ConfDepositDue = string.IsNullOrEmpty(ConfDaysTextBox.Text) ? 0 : Convert.ToInt32(ConfDaysTextBox.Text);

            //eGuestSurvey
            mActiveVenue.EstID = (eGuestEstIDtextBox.Text == "" || eGuestEstIDtextBox.Text == "0") ? -1 : Convert.ToInt32(eGuestEstIDtextBox.Text);
            mActiveVenue.eGuestSurvUID = (eGuestUserIDtextBox.Text == "" || eGuestUserIDtextBox.Text == "0") ? -1 : Convert.ToInt32(eGuestUserIDtextBox.Text);
            mActiveVenue.eGuestSurvPDW = eGuestPasswordtextBox.Text;

            //Sage username & pwd
            mActiveVenue.SagePassword = textBoxSagePassword.Text;
            mActiveVenue.SageUserName = textBoxSageUserName.Text;

            //CMS Settings
            if (radioButtonAutomateTransactionsAlways.Checked == true)
                mActiveVenue.AutomateTrans = AutomateTransConsts.AlwaysAutoTrans;
            else if (radioButtonAutomateTransactionsAtDayEnd.Checked == true)
                mActiveVenue.AutomateTrans = AutomateTransConsts.AutoTransDayEnd;
            else
                mActiveVenue.AutomateTrans = AutomateTransConsts.NoAutoTrans;

            // Day view is stored as 2, week view as 1 and anything else as 0.
            if (radioButtonCMSDayView.Checked == true)
                mActiveVenue.DefaultCMSCalenderView = 2;
            else if (radioButtonCMSWeekView.Checked == true)
                mActiveVenue.DefaultCMSCalenderView = 1;
            else
                mActiveVenue.DefaultCMSCalenderView = 0;

            // These three venue flags store the opposite of their check boxes: a ticked box saves
            // false.
            mActiveVenue.GenerateAllDays = !checkBoxGenerateAllDays.Checked;

            mActiveVenue.CMSAutomateAccomChg = !checkBoxAutomateConfAccom.Checked;
            mActiveVenue.CMSAutomateConfChg = !checkBoxAutomateConfVenue.Checked;

            // Falls back to "Hotel" when no venue type is selected.
            if (comboBoxVenueType != null && comboBoxVenueType.SelectedItem != null)
                mActiveVenue.VenueType = comboBoxVenueType.SelectedItem.ToString();
            else
                mActiveVenue.VenueType = "Hotel";

            //Pastel Accounting
            mActiveVenue.Pastel_UseLiveSystem = UseLiveSystemCheckBox.Checked;
            mActiveVenue.PastelExcludePayments = checkBoxExcludePayments.Checked;
            mActiveVenue.PastelExludeSuppliersGRVs = ExcludeSuppliersGRVsCheckBox.Checked;
            // The two radio buttons are stored independently as the posting summary flags.
            mActiveVenue.PostSummary = radioButtonSingleGuestAcc.Checked;
            mActiveVenue.PostSummaryTotals = radioButtonTotals.Checked;

            //CC Accounting
            mActiveVenue.PayNowID = string.IsNullOrEmpty(PayNowIDTextBox.Text) ? -1 : Convert.ToInt32(PayNowIDTextBox.Text);
            mActiveVenue.PayGateCompanyID = string.IsNullOrEmpty(PayGateTokenTextBox.Text) ? -1 : Convert.ToInt64(PayGateTokenTextBox.Text);
            mActiveVenue.PayGatePassword = PayGatePasswordTextBox.Text;

            mActiveVenue.PermitInHouseCheckedOutOnly = CheckBoxPermitInHouseCheckedOutOnly.Checked;
            mActiveVenue.ForceDayEndDays = ForceDayEndDaysCombo.SelectedIndex;

            mActiveVenue.ActivateForeignCurrency = checkBoxActivateForeignCurrency.Checked;
            lStrNewAltCurrName = AlternativeCurrencyNameTextBox.Text.Trim();
            mActiveVenue.AlternativeCurrencyName = lStrNewAltCurrName;

            // Runs only when foreign currency is active and the name differs from the cached one.
            // The old alternative currency record is deleted first, and a new one is created with
            // ID -1, the "$" symbol and a rate of 1.0. The cached currency list is reloaded only
            // when the save succeeds.
            if (checkBoxActivateForeignCurrency.Checked && lStrNewAltCurrName != SdlCache.ActiveVenueAltCurrencyName)
            {
                foreach (var lCurr in SdlCache.Currencies)
                    if (lCurr.Name == SdlCache.ActiveVenueAltCurrencyName)
                    {
                        SdlDB.DBServer.DeleteCurrency(lCurr);
                        break;
                    }

                var lNewCurr = SdlDB.DBServer.LoadCurrency();
                lNewCurr.CurrencyID = -1;
                lNewCurr.Name = lStrNewAltCurrName;
                lNewCurr.Symbol = "$";
                lNewCurr.ExchangeRate = (decimal)1.0;
            
                if (SdlDB.DBServer.SaveCurrency(ref lNewCurr))
                    SdlCache.Currencies = SdlDB.DBServer.LoadAllCurrencies();
            }

            mActiveVenue.ReportServers = getReportServers();
            mActiveVenue.GOAText = GOARichTextBox.Text.Trim();

            // A venue with a message cell number but no SMS service gets a Yes/No prompt. No
            // clears the cell number. Yes shows the SMS warning and turns the service on, so both
            // are saved together below.
            if (!String.IsNullOrEmpty(mActiveVenue.GOSMsgCellNo) && mActiveVenue.AllowSMSWebservice == false)
            {
                var lResult = MessageBox.Show("The sms can only be sent if sms account has been activated.\nMust it be activated now?", "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (lResult == DialogResult.No)
                    mActiveVenue.GOSMsgCellNo = string.Empty;
                if (lResult == DialogResult.Yes)
                {
                    MessageBox.Show(this,
                                    SdlResources.getValue("strWarning") + "\n\n" + SdlResources.getValue("strSmsMsg") +
                                    "\n\n" + SdlResources.getValue("strNoAction"),
                                    SdlResources.getValue("strSmsStatus"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    mActiveVenue.AllowSMSWebservice = true;
                }
            }

            // A new POSRemoteRes is built on each save from the address parsed during validation,
            // which is null for an empty box.
            mActiveVenue.POSRemoteRes = new POSRemoteRes
            {
                IPAddress = lIPAddress,
                PostCasualSales = POSRemoteResPostCasualSalesCbx.Checked
            };

            mActiveVenue.AutoCancelReservations = autoCancelReservationsSetup.AutoCancelReservationsEnabled;
            // The auto-cancel setup saves its own settings here, before the venue itself is
            // stored.
            autoCancelReservationsSetup.Save();
            mActiveVenue.AllocateSupervisorPaymentsToWaiter = checkBoxAllocatePayToWaiter.Checked;

            // After saving, the venue cache is reset so later reads take the updated venue.
            SdlDB.DBServer.SaveVenueInfo(ref mActiveVenue);
            SdlCache.ResetVenue();

            #region Delete Obsolete Images
            // Removed images are deleted only after SaveVenueInfo has stored the venue with -1 in
            // their place, so the saved venue no longer points at them when they go.
            if (lLogoImageID > 0)
            {
                lImage = SdlDB.DBServer.LoadImage(lLogoImageID);
                SdlDB.DBServer.DeleteImage(lImage);
            }
            if (lMapImageID > 0)
            {
                lImage = SdlDB.DBServer.LoadImage(lMapImageID);
                SdlDB.DBServer.DeleteImage(lImage);
            }
            if (lBrochureImageID > 0)
            {
                lImage = SdlDB.DBServer.LoadImage(lBrochureImageID);
                SdlDB.DBServer.DeleteImage(lImage);
            }
            if (lWatermarkImageID > 0)
            {
                lImage = SdlDB.DBServer.LoadImage(lWatermarkImageID);
                SdlDB.DBServer.DeleteImage(lImage);
            }
            #endregion

            // The form closes only on this successful path; every validation failure above returns
            // with the form still open.
            Close();
        }

        /// <summary>
        /// Closes without saving; values already copied into mActiveVenue by the deposit,
        /// percentage and similar handlers are not rolled back here.
        /// </summary>
        private void Cancel_Clicked()
        {  
            Close();
        }

        private void Txt_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A trailing backslash is added to the chosen folder; an empty SelectedPath leaves the
        /// export box unchanged.
        /// </summary>
        private void BrowseDirButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog.ShowDialog();
            if (FolderBrowserDialog.SelectedPath != "")
                ExportTextBox.Text = FolderBrowserDialog.SelectedPath + "\\";
        }

        /// <summary>
        /// Choosing "before arrival" makes a positive day count negative, e.g. 7 becomes -7, in
        /// both the text box and the venue, and sets DepositDateType to 0. Zero and negative values
        /// stay as they are.
        /// </summary>
        private void DepositArrivalRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            Int32 ln, lm = 0;

            ln = string.IsNullOrEmpty(DaysTextBox.Text) ? 0 : Convert.ToInt32(DaysTextBox.Text);

            if (DepositArrivalRadioButton.Checked == true)
            {
                if (ln > 0)
                {
                    lm = ln * -1;
                    DaysTextBox.Text = lm.ToString();
                    mActiveVenue.DepositDue = lm;
                }
                mActiveVenue.DepositDateType = 0;
            }
        }

        /// <summary>
        /// Choosing "after creation" makes a negative day count positive, e.g. -7 becomes 7, and
        /// sets DepositDateType to 1.
        /// </summary>
        private void DepositCreateRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            Int32 ln, lm = 0;

            ln = string.IsNullOrEmpty(DaysTextBox.Text) ? 0 : Convert.ToInt32(DaysTextBox.Text);

            if (DepositCreateRadioButton.Checked == true)
            {
                if (ln < 0)
                {
                    lm = ln * -1;
                    DaysTextBox.Text = lm.ToString();
                    mActiveVenue.DepositDue = lm;
                }
                mActiveVenue.DepositDateType = 1;
            }
        }

        /// <summary>
        /// Makes a negative day count positive like the creation option, and sets DepositDateType
        /// to 2.
        /// </summary>
        private void rdoFirstTransCap_CheckedChanged(object sender, EventArgs e)
        {
            Int32 ln, lm = 0;

            ln = string.IsNullOrEmpty(DaysTextBox.Text) ? 0 : Convert.ToInt32(DaysTextBox.Text);

            if (rdoFirstTransCap.Checked)
            {
                if (ln < 0)
                {
                    lm = ln * -1;
                    DaysTextBox.Text = lm.ToString();
                    mActiveVenue.DepositDue = lm;
                }

            }
            // This assignment sits outside the Checked test, so it also runs when this radio
            // button is being unchecked.
            mActiveVenue.DepositDateType = 2;
        }
        
        /// <summary>
        /// Same sign rule as the deposit arrival handler, applied to the conference day box and
        /// ConfDepositDue; no date type is set for conference deposits.
        /// </summary>
        private void ConfDepositArrivalRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            Int32 ln, lm = 0;

            ln = string.IsNullOrEmpty(ConfDaysTextBox.Text) ? 0 : Convert.ToInt32(ConfDaysTextBox.Text);

            if (ConfDepositArrivalRadioButton.Checked == true)
            {
                if (ln > 0)
                {
                    lm = ln * -1;
                    ConfDaysTextBox.Text = lm.ToString();
                    mActiveVenue.ConfDepositDue = lm;
                }
            }
        }

        /// <summary>
        /// Makes a negative conference day count positive, e.g. -3 becomes 3.
        /// </summary>
        private void ConfDepositCreateRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            Int32 ln, lm = 0;

            ln = string.IsNullOrEmpty(ConfDaysTextBox.Text) ? 0 : Convert.ToInt32(ConfDaysTextBox.Text);

            if (ConfDepositCreateRadioButton.Checked == true)
            {
                if (ln < 0)
                {
                    lm = ln * -1;
                    ConfDaysTextBox.Text = lm.ToString();
                    mActiveVenue.ConfDepositDue = lm;
                }
            }
        }

        /// <summary>
        /// Only opens the dialog; the chosen file is handled in OpenFileDialog_FileOk, which uses
        /// the picture box and image type set when the context menu popped up.
        /// </summary>
        private void AddMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog.Multiselect = false;
            OpenFileDialog.Title = "Select an image file.";
            OpenFileDialog.Filter = "All Image Files (*.bmp;*.jpg;*.png;*.gif)|*.bmp;*.jpg;*.png;*.gif";
            OpenFileDialog.ShowDialog(this);
        }

        /// <summary>
        /// Clears the shown picture and the pending bitmap for the current image type. A null
        /// bitmap makes OK_Clicked treat that image as removed and delete it after saving.
        /// </summary>
        private void RemoveMenuItem_Click(object sender, EventArgs e)
        {
            mPictureBox.Image = null;
            switch (mImageType)
            {
                case imageType.logo:
                    mLogoImage = null;
                    break;
                case imageType.map:
                    mMapImage = null;
                    break;
                case imageType.brochure:
                    mBrochureImage = null;
                    break;
                case imageType.watermark:
                    mWatermarkImage = null;
                    break;
            }
        }

        /// <summary>
        /// Shows the bitmap in the picture box, doing nothing when either argument is null.
        /// </summary>
        private void addImage(PictureBox pPictureBox, Bitmap pBitmap)
        {
            if (pPictureBox == null)
                return;
            if (pBitmap == null)
                return;

            pPictureBox.Image = pBitmap;
        }

        /// <summary>
        /// Loads the chosen file as a Bitmap, shows it, and stores it as the pending image for
        /// mImageType. OK_Clicked writes it to the database only when the form is saved.
        /// </summary>
        private void OpenFileDialog_FileOk(object sender, CancelEventArgs e)
        {
            Bitmap lBitmap;

            lBitmap = new Bitmap(OpenFileDialog.FileName);

            if (mPictureBox == null)
                return;
            if (lBitmap == null)
                return;

            addImage(mPictureBox, lBitmap);
            switch (mImageType)
            {
                case imageType.logo:
                    mLogoImage = lBitmap;
                    break;
                case imageType.map:
                    mMapImage = lBitmap;
                    break;
                case imageType.brochure:
                    mBrochureImage = lBitmap;
                    break;
                case imageType.watermark:
                    mWatermarkImage = lBitmap;
                    break;
            }
        }

        /// <summary>
        /// Works out which picture the menu was opened on: the first control of the parent of the
        /// clicked control is taken as the picture box, and mImageType is set by comparing it with
        /// the four known picture boxes.
        /// </summary>
        private void PictureContextMenu_Popup(object sender, EventArgs e)
        {
            ContextMenu lPopupMenu;
            lPopupMenu = (ContextMenu)sender;
            mPictureBox = (PictureBox)lPopupMenu.SourceControl.Parent.Controls[0];

            if (mPictureBox == LogoPictureBox)
                mImageType = imageType.logo;
            else if (mPictureBox == MapPictureBox)
                mImageType = imageType.map;
            else if (mPictureBox == BrochurePictureBox)
                mImageType = imageType.brochure;
            else if (mPictureBox == WatermarkPictureBox)
                mImageType = imageType.watermark;
        }

        /// <summary>
        /// Only values above 100 are capped; an empty box counts as 0. Non-numeric text makes
        /// Convert.ToSingle throw, and values at or below 100 are not written to the venue here.
        /// </summary>
        private void ConfPercTextBox_Leave(object sender, EventArgs e)
        {
            if ((string.IsNullOrEmpty(ConfPercTextBox.Text) ? 0 : Convert.ToSingle(ConfPercTextBox.Text)) > 100)
            {
                ConfPercTextBox.Text = "100";
                mActiveVenue.ConfDepositPercentage = 100;
            }
        }

        /// <summary>
        /// Same rule as the conference percentage box: for example, 150 becomes 100 in the box and
        /// on the venue, while 80 is left for the save to handle.
        /// </summary>
        private void PercTextBox_Leave(object sender, EventArgs e)
        {
            if ((string.IsNullOrEmpty(PercTextBox.Text) ? 0 : Convert.ToSingle(PercTextBox.Text)) > 100)
            {
                PercTextBox.Text = "100";
                mActiveVenue.DepositPercentage = 100;
            }
        }

        /// <summary>
        /// Toggles the protected group. Unlocking needs the super password dialog to accept the
        /// password; a rejected password leaves everything locked.
        /// </summary>
        private void EnableButton_Click(object sender, EventArgs e)
        {
            FennolioSuperPassword lSuperPassword;

            if (ActivateGroupBox.Enabled == false)
            {
                lSuperPassword = new FennolioSuperPassword();
                lSuperPassword.ShowDialog(this);

                if (lSuperPassword.passwordAccepted == true)
                {
                    EnableButton.Text = "Lock Protected Values";
                    ActivateGroupBox.Enabled = true;
                    // The contact database name can be edited only while it is still empty.
                    ContactDatabaseNameTextBox.Enabled = String.IsNullOrEmpty(ContactDatabaseNameTextBox.Text);
                    // Invoice control management can be changed only when the first accounting
                    // system is selected.
                    ManageByInvoiceControlCheckBox.Enabled = (AccountingSystemComboBox.SelectedIndex == 0);
                }
                else
                    return;
            }
            else
            {
                EnableButton.Text = "Edit Protected Values";
                ActivateGroupBox.Enabled = false;
            }
        }

        /// <summary>
        /// Shows the activation warning when SMS is ticked, and the liability notice when it is
        /// cleared.
        /// </summary>
        private void SMSCheckBox_Click(object sender, EventArgs e)
        {
            if (SMSCheckBox.Checked)
                MessageBox.Show(this,
                                SdlResources.getValue("strWarning") + "\n\n" + SdlResources.getValue("strSmsMsg") +
                                "\n\n" + SdlResources.getValue("strNoAction"), SdlResources.getValue("strSmsStatus"),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else
                MessageBox.Show(this,
                                SdlResources.getValue("strNotifySemp") + "\n\n" + SdlResources.getValue("strLiableAmt"),
                                SdlResources.getValue("strSmsStatus"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Generating all days is enabled only for the day-end option and is cleared on every
        /// change. The conference automation boxes are enabled only for the always option;
        /// otherwise they are disabled and cleared.
        /// </summary>
        private void radioButtonAutomateTransactionsAlways_CheckedChanged(object sender, EventArgs e)
        {
            checkBoxGenerateAllDays.Enabled = radioButtonAutomateTransactionsAtDayEnd.Checked;
            checkBoxGenerateAllDays.Checked = false;
            if (radioButtonAutomateTransactionsAlways.Checked == false)
            {
                checkBoxAutomateConfAccom.Enabled = checkBoxAutomateConfAccom.Checked = false;
                checkBoxAutomateConfVenue.Enabled = checkBoxAutomateConfVenue.Checked = false;
            }
            else
            {
                checkBoxAutomateConfAccom.Enabled = true;
                checkBoxAutomateConfVenue.Enabled = true;
            }
        }

        /// <summary>
        /// Same lock and unlock flow as EnableButton_Click for the accounting group; the button
        /// width changes between 123 and 119 with its text.
        /// </summary>
        private void buttonEditDayEnd_Click(object sender, EventArgs e)
        {
            FennolioSuperPassword lSuperPassword;

            if (groupBoxAccountingProtectedValues.Enabled == false)
            {
                lSuperPassword = new FennolioSuperPassword();
                lSuperPassword.ShowDialog(this);
                if (lSuperPassword.passwordAccepted == true)
                {
                    buttonEditDayEnd.Text = "Lock Protected Values";
                    groupBoxAccountingProtectedValues.Enabled = true;
                    buttonEditDayEnd.Size = new Size(123, 23);
                }
            }
            else
            {
                buttonEditDayEnd.Text = "Edit Protected Values";
                groupBoxAccountingProtectedValues.Enabled = false;
                buttonEditDayEnd.Size = new Size(119, 23);
            }
            // The day-end controls below follow the group's enabled state, including after a
            // rejected password, when the group stays disabled.
            ForceDayEndDaysCombo.Enabled = groupBoxAccountingProtectedValues.Enabled;
            checkBoxForceCashUp.Enabled = groupBoxAccountingProtectedValues.Enabled;

            PermitActiveOutDayEndCheckBox.Enabled = groupBoxAccountingProtectedValues.Enabled;
            CheckBoxPermitInHouseCheckedOutOnly.Enabled = groupBoxAccountingProtectedValues.Enabled;
        }

        /// <summary>
        /// mIgnore is raised while the check-out boxes are set in code and lowered once they are
        /// done.
        /// </summary>
        private void ManageByInvoiceControlCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            mIgnore = true;
            if (ManageByInvoiceControlCheckBox.Checked)
            {
                // Under invoice control, both check-out options are locked: checking out without
                // an invoice is off and checking out with a balance is on.
                CheckOutWithoutPaymentCheckBox.Enabled = CheckOutWithoutInvoiceCheckBox.Enabled =
                CheckOutWithoutInvoiceCheckBox.Checked = false;
                CheckOutWithoutPaymentCheckBox.Checked = true;
            }
            else
            {
                CheckOutWithoutInvoiceCheckBox.Enabled = true;
                CheckOutWithoutPaymentCheckBox.Enabled = true;
                // Leaving invoice control restores both boxes from the venue's stored values, not
                // from their previous on-screen state.
                CheckOutWithoutPaymentCheckBox.Checked = mActiveVenue.AllowCheckOutWithBalance;
                CheckOutWithoutInvoiceCheckBox.Checked = mActiveVenue.AllowCheckOutWithoutInvoice;
            }

            mIgnore = false;
        }
    }
}
