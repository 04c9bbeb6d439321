/*
 * Fills the template combo boxes, checks the remote POS IP address, fetches Booking.com guest
 * reviews through the database server, and locks or unlocks a password-guarded group of POS
 * settings for the venue form. Before fetching reviews, the form is saved through OK_Clicked if
 * the chosen review user differs from the venue's stored one. The protected-values button switches
 * between two states, and it unlocks only after the password dialog reports acceptance.
 */
using System;
using System.Net;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    public partial class SuhVenueForm : FormTemplate
    {
        public delegate void SuhCalndrRefreshFunc();

        #region Private structs / enums

        /// <summary>
        /// Pairs a user id with a display name, and ToString returns the name. A ComboBox holding
        /// these shows names, while code reads mID back from SelectedItem.
        /// </summary>
        private struct UserStruct
        {
            #region Public fields

            public int mID;
            public string mName;

            #endregion

            public override string ToString()
            {
                return mName;
            }
        }

        private enum imageType
        { logo, map, brochure, watermark }

        #endregion

        private TextBox AlternativeCurrencyNameTextBox;
        private ComboBox comboBoxZapperCurrencY;
        private ComboBox comboBoxBDCReviewuser;

        private CheckBox POSRemoteResPostCasualSalesCbx;

        private TextBox POSRemoteResIPAddrTextBox;

        private Button ProtectedPosBtn;

        private GroupBox ProtectedPosGroupBox;
        

        #region Private methods

        /// <summary>
        /// Keeps the previous selection index when the new list is long enough, and falls back to 0
        /// otherwise. With no selection (-1), index 0 is used. For example, index 4 selected and
        /// then a PDF reload with 2 items gives 2 &gt; 4 false, so index 0 is chosen.
        /// </summary>
        private void loadTemplates(bool pIsPDF, ComboBox pCombo)
        {
            int tIndex = pCombo.SelectedIndex;
            if (tIndex < 0)
            {
                tIndex = 0;
            }

            // Suspends redrawing while the list is cleared and refilled, and EndUpdate below
            // resumes it.
            pCombo.BeginUpdate();

            pCombo.Items.Clear();
            if (pIsPDF)
            {
                pCombo.Items.AddRange(new object[] { "Template1", "Template2" });
            }
            else
            {
                pCombo.Items.AddRange(new object[] { "Template1", "Template2", "Template3", "Template4", "Template5", "Template6" });
            }

            if (pCombo.Items.Count > tIndex)
            {
                pCombo.SelectedIndex = tIndex;
            }
            else
            {
                pCombo.SelectedIndex = 0;
            }

            pCombo.EndUpdate();
        }

        /// <summary>
        /// Empty text passes without a message and leaves the casual-sales checkbox unchanged.
        /// </summary>
        private void POSResIPAddrTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!string.IsNullOrEmpty(POSRemoteResIPAddrTextBox.Text))
            {
                IPAddress vReturnedIP;
                if (!IPAddress.TryParse(POSRemoteResIPAddrTextBox.Text, out vReturnedIP))
                {
                    MessageBox.Show("The IP Address is NOT Valid !", "Lordalia", 
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    POSRemoteResIPAddrTextBox.Focus();
                    POSRemoteResIPAddrTextBox.Select();
                    return;
                }

                // A non-empty address that parses turns on casual-sale posting. One that fails to
                // parse only warns and refocuses: validation is not cancelled, so the form can still
                // be closed, and OK refuses the address.
                POSRemoteResPostCasualSalesCbx.Checked = true;
            }
        }

        private void buttonCheckBDCReviews_Click(object sender, EventArgs e)
        {
            FennolioWaitDiag vWaitD = null;
            try
            {
                // -1 stands for no review user selected, and is compared with the venue's stored
                // id below.
                int vUserID = -1;
                if (comboBoxBDCReviewuser.SelectedItem != null)
                {
                    vUserID = ((UserStruct)comboBoxBDCReviewuser.SelectedItem).mID;
                }

                // Saves the form first when the selection has changed, so the retrieval below runs
                // after the new user has been stored.
                if (mActiveVenue.BDCReviewUserID != vUserID)
                {
                    OK_Clicked();
                }

                vWaitD = new FennolioWaitDiag("Retrieving Booking.com Reviews...", "Reviews");

                string vResult;
                // On failure vResult holds the error text shown to the user. On success it is
                // either empty, which gives a generic message, or text that is shown as it is.
                if(!SdlDB.DBServer.RetrieveBDCGuestReviews(out vResult))
                {
                    vWaitD.kill();
                    MessageBox.Show($"Error retrieving reviews !\n{vResult} !", "Lordalia",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Closes the wait dialog before any result message box appears.
                vWaitD.kill();

                if(string.IsNullOrEmpty(vResult))
                {
                    MessageBox.Show($"Reviews successfully retrieved.", "Lordalia",
                        MessageBoxButtons.OK, MessageBoxIcon.None);
                }
                else
                {
                    MessageBox.Show(vResult, "Lordalia",
                        MessageBoxButtons.OK, MessageBoxIcon.None);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged and no message is shown, so a failed retrieval can
                // end silently.
                SdlDB.WriteLog(ex, SdlDB.LogType.exclaim);
            }
            finally
            {
                // Closes the wait dialog if an exception left it open, and skips it once it is
                // disposed.
                if ((vWaitD != null) && !vWaitD.IsDisposed)
                {
                    vWaitD.kill();
                }
            }
        }

        /// <summary>
        /// Unlocking needs an accepted super password, while locking again needs none.
        /// </summary>
        private void ProtectedPosBtn_Click(object sender, EventArgs e)
        {
            // If the group box IS NOT ENABLED
            if (!ProtectedPosGroupBox.Enabled)
            {
                FennolioSuperPassword FennolioSuperPassword1 = new FennolioSuperPassword();
                FennolioSuperPassword1.ShowDialog(this);
                if (FennolioSuperPassword1.passwordAccepted)
                {
                    this.ProtectedPosBtn.Text = "Lock Protected Values";
                    this.ProtectedPosGroupBox.Enabled = true;
                }
            }

            else
            {
                this.ProtectedPosBtn.Text="Edit Protected Values";
                this.ProtectedPosGroupBox.Enabled=false;
            };

        }
        #endregion
    }
}
