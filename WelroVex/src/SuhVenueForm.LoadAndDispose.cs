/*
 * Venue settings form logic: filling two user pickers from the cached user list, gating the form
 * on a permission check when it loads, and detaching the OK/Cancel handlers on disposal. Both
 * pickers are filled in the same way: each active user is wrapped with an ID and display name, and
 * the entry whose ID matches the corresponding user ID on mActiveVenue is preselected.
 * mActiveVenue must be set before either the load handler or loadEmployees runs, because both read
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    public partial class SuhVenueForm : FormTemplate
    {
        /// <summary>
        /// The venue being edited; its user IDs choose the preselected picker entries, and its
        /// accounting system decides whether the tax group box is enabled.
        /// </summary>
        private SdlVenueInfo mActiveVenue;
        private DataTable mReplicationDataTable = null;
        private DataGridTableStyle mReplicationTableStyle = null;

        private List<SdlVenueInfo.CheckInAppFieldsData> fieldDataList = null;
        private void populateGuestRegistrationFormGridView()
        {
        }

        private void setGuestFormCheckBocValues(object sender, DataGridViewBindingCompleteEventArgs e)
        {
        }

        private void guestRegFormDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void guestRegFormDataGridView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void tickAllGuestRegistrationFormButton_Click(object sender, EventArgs e)
        {
        }
        private void unTickAllGuestRegistrationFormButton_Click(object sender, EventArgs e)
        {
        }

        private void saveGuestResgistrationFormDetais()
        {
        }

        private void loadEmployees()
        {
            // With no cached user list, both pickers keep their existing items rather than being
            // cleared.
            if (SdlCache.Users == null)
                return;

            // BeginUpdate and EndUpdate suspend redrawing while the list is rebuilt item by item.
            InterfaceComboBox.BeginUpdate();
            InterfaceComboBox.Items.Clear();
            UserStruct tempStruct = new UserStruct();
            foreach (SdlUser lUser in SdlCache.Users)
            {
                // Inactive users are skipped, so a venue whose interface user is inactive ends up
                // with no matching entry selected.
                if (lUser.IsActive)
                {
                    tempStruct.mID = lUser.UserID;
                    tempStruct.mName = SdlCache.DisplayName(lUser.UserID);
                    InterfaceComboBox.Items.Add(tempStruct);
                    if (tempStruct.mID == mActiveVenue.InterfaceUserID)
                        InterfaceComboBox.SelectedItem = tempStruct;
                }
            }
            InterfaceComboBox.EndUpdate();

            // The same fill-and-select pass is repeated for the review user picker, matched
            // against BDCReviewUserID instead.
            comboBoxBDCReviewuser.BeginUpdate();
            comboBoxBDCReviewuser.Items.Clear();
            UserStruct tempBDCReviewuserStruct = new UserStruct();
            foreach (SdlUser sUser in SdlCache.Users)
            {
                if (sUser.IsActive)
                {
                    tempBDCReviewuserStruct.mID = sUser.UserID;
                    tempBDCReviewuserStruct.mName = SdlCache.DisplayName(sUser.UserID);
                    comboBoxBDCReviewuser.Items.Add(tempBDCReviewuserStruct);
                    if (tempBDCReviewuserStruct.mID == mActiveVenue.BDCReviewUserID)
                        comboBoxBDCReviewuser.SelectedItem = tempBDCReviewuserStruct;
                }
            }
            comboBoxBDCReviewuser.EndUpdate();
        }

        private void SuhVenueForm_Load(object sender, EventArgs e)
        {
            // The permission check comes first; on failure the form closes and none of the
            // remaining load steps run.
            if (!SdlCache.ActiveUserMayExecute(713, this))
            {
                Close();
                return;
            }

            // The tax group box is editable only when AccountingSystem is 0; for example, a value
            // of 1 disables it.
            TaxGroupBox.Enabled = mActiveVenue.AccountingSystem == 0;
            // The Changed flag is cleared as the last load step, so the form starts out
            // unmodified.
            this.FennolioOkCancel.Changed = false;
        }

        protected override void Dispose(bool disposing)
        {
            // Removing delegates built from the same target and method detaches the OK and Cancel
            // handlers from the shared control.
            this.FennolioOkCancel.mOKFunc -= new FennolioOkCancel.FennolioOkCancelClickFunc(this.OK_Clicked);
            this.FennolioOkCancel.mCancelFunc -= new FennolioOkCancel.FennolioOkCancelClickFunc(this.Cancel_Clicked);
            // The components container is disposed only on explicit disposal, not when disposing
            // is false.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
