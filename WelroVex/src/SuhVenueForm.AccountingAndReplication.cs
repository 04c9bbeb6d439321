/*
 * Handles the venue form's accounting, CRS link, database sync, replication, report server and
 * document format settings, and reads and writes the shared mActiveVenue object. The accounting
 * controls follow the selected system and a lock state held in
 * ExcludeSuppliersGRVsCheckBox.Enabled, which doACCEnabled unlocks only after the password dialog
 * accepts. The replication grid turns six power-of-two option IDs into one row each, with three
 * radio columns of which at most one is ticked; leaving the grid folds the ticks back into the
 * venue's master and two slave bitmasks. Report servers pass between the venue and a one-column
 * grid as a comma-separated string, and each document format combo enables its Word template
 * picker only for formats 2 and 4. Database sync checks the server number, saves the form, can
 * repeat a backup until it works, then syncs and rebuilds the cache.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Win32;

using JalvaVel;
using static JalvaVel.SdlDB;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Structs;
using static JalvaVel.LordaliaWCF.Enums;



namespace WelroVex
{
    /// <summary>
    /// This Class shows/updates venue data information
    /// </summary>
    public partial class SuhVenueForm : FormTemplate
    {
        /// <summary>
        /// Select Accounting System
        /// </summary>
        private void AccountingSystemComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While mIgnore is set, a selection change leaves every control as it is, so the
            // resets below run only when the flag is clear.
            if (!mIgnore)
            {
                // Always reset                
                checkBoxExcludePayments.Checked = ExcludeSuppliersGRVsCheckBox.Checked = true;
                UseLiveSystemCheckBox.Checked = false;

                // Reset PMS Consolidation Controls
                switch (AccountingSystemComboBox.SelectedIndex)
                {
                    // With no accounting link, every Pastel-specific control is disabled and the
                    // tax group is editable instead.
                    case 0:     // None
                    case 3:     // Spread Sheet
                        UseLiveSystemCheckBox.Enabled = textBoxSagePassword.Enabled =
                            textBoxSageUserName.Enabled = PastelCompanyIDTextBox.Enabled = false;
                        TaxGroupBox.Enabled = true;
                        PastelCompanyIDTextBox.Text = "";
                        radioButtonSingleGuestAcc.Enabled = radioButtonTotals.Enabled = radioButtonNewAcc.Enabled = false;
                        break;
                    // The assignment chain enables the Sage credentials and the company ID box and
                    // also checks ManageByInvoiceControlCheckBox, while the tax group is disabled.
                    case 1:     // PastelX
                        textBoxSagePassword.Enabled = 
                            textBoxSageUserName.Enabled = ManageByInvoiceControlCheckBox.Checked = PastelCompanyIDTextBox.Enabled = true;
                        TaxGroupBox.Enabled = false;
                        // A negative stored company ID shows as an empty box, so -1 gives "" and 7
                        // gives "7".
                        PastelCompanyIDTextBox.Text = mActiveVenue.PastelCompanyID < 0 ? "" : mActiveVenue.PastelCompanyID.ToString();
                        // doACCEnabled runs only when the accounting combo is enabled, that is
                        // when protected values are unlocked; it then enables
                        // UseLiveSystemCheckBox, which this case alone does not.
                        if (AccountingSystemComboBox.Enabled)
                            doACCEnabled(true);
                        radioButtonSingleGuestAcc.Enabled = radioButtonTotals.Enabled = radioButtonNewAcc.Enabled = true;
                        break;
                    // PastelPartner disables the credentials, the company ID and the tax group,
                    // and clears any company ID left from PastelX.
                    case 2:     // PastelPartner
                        UseLiveSystemCheckBox.Enabled = textBoxSagePassword.Enabled = 
                            textBoxSageUserName.Enabled = TaxGroupBox.Enabled = PastelCompanyIDTextBox.Enabled = false;
                        PastelCompanyIDTextBox.Text="";
						// doACCEnabled(true) keeps the Pastel-specific controls disabled here,
						// because it enables them only when SelectedIndex is 1.
						if (AccountingSystemComboBox.Enabled)
                            doACCEnabled(true);
                        // The posting mode radios are locked for this system, so the totals mode
                        // set on the next line cannot be changed by the user.
                        radioButtonSingleGuestAcc.Enabled = radioButtonTotals.Enabled = radioButtonNewAcc.Enabled = false;
                        radioButtonTotals.Checked = true; //enfore checking for invoices
                        break;
                }
            }
        }
                
        private void checkBoxExcludePayments_CheckedChanged(object sender,
            EventArgs e)
        {
        }

        /// <summary>
        /// The Enabled state of ExcludeSuppliersGRVsCheckBox serves as the lock flag: disabled
        /// means locked, so this click unlocks after a password check and otherwise locks with no
        /// check.
        /// </summary>
        private void buttonAccValues_Click(object sender, EventArgs e)
        {
            if (!ExcludeSuppliersGRVsCheckBox.Enabled)
            {
                FennolioSuperPassword mPasswordDialog = new FennolioSuperPassword();

                mPasswordDialog.ShowDialog(this);

                // If the dialog closes without an accepted password, nothing changes and the
                // values stay locked.
                if (mPasswordDialog.passwordAccepted)
                    doACCEnabled(true);
            }
            else
                doACCEnabled(false);
        }


        /// <summary>
        /// Switches the protected accounting controls between editable and locked and relabels the
        /// button to offer the opposite action.
        /// </summary>
        private void doACCEnabled(Boolean pEnabled)
        {
            if (pEnabled)
            {
                buttonAccValues.Text = "Lock Protected Values";
                // The button width changes with the label, 123 wide for the lock text and 119 for
                // the edit text.
                buttonAccValues.Size = new Size(123, 23);
                
                checkBoxExcludePayments.Enabled = AccountingSystemComboBox.Enabled = ExcludeSuppliersGRVsCheckBox.Enabled = true;

                // The Pastel company ID, live-system and credential controls unlock only when
                // SelectedIndex is 1; for other systems they stay disabled even while unlocked.
                PastelCompanyIDTextBox.Enabled = UseLiveSystemCheckBox.Enabled = textBoxSagePassword.Enabled =
                    textBoxSageUserName.Enabled = (AccountingSystemComboBox.SelectedIndex == 1);

                radioButtonSingleGuestAcc.Enabled = radioButtonTotals.Enabled = radioButtonNewAcc.Enabled = (AccountingSystemComboBox.SelectedIndex == 1);
            }
            else
            {
                buttonAccValues.Text = "Edit Protected Values";
                buttonAccValues.Size = new Size(119, 23);
                // Locking disables every protected control, including
                // ExcludeSuppliersGRVsCheckBox, so buttonAccValues_Click sees the locked state on
                // its next click.
                radioButtonSingleGuestAcc.Enabled = radioButtonTotals.Enabled = radioButtonNewAcc.Enabled =
                    UseLiveSystemCheckBox.Enabled = checkBoxExcludePayments.Enabled = AccountingSystemComboBox.Enabled =
                    PastelCompanyIDTextBox.Enabled = textBoxSagePassword.Enabled = textBoxSageUserName.Enabled =
                    ExcludeSuppliersGRVsCheckBox.Enabled = false;

                                
            }
        }

        #region VAT Settings

        /// <summary>
        /// The name box is editable only while foreign currency is active.
        /// </summary>
        private void checkBoxActivateForeignCurrency_CheckedChanged(object sender, EventArgs e)
        {
            AlternativeCurrencyNameTextBox.Enabled = checkBoxActivateForeignCurrency.Checked;
            // Turning the option on brings back the venue's stored name, and an empty stored name
            // gives an empty box; turning it off clears the box.
            if (checkBoxActivateForeignCurrency.Checked)
                AlternativeCurrencyNameTextBox.Text = mActiveVenue.AlternativeCurrencyName.Length > 0 ? mActiveVenue.AlternativeCurrencyName : string.Empty;
            else
                AlternativeCurrencyNameTextBox.Text = string.Empty;
        }
        #endregion

        /// <summary>
        /// The address and the timer are both written to mActiveVenue before the single
        /// SaveVenueInfo call, so one save stores both changes.
        /// </summary>
        private void buttonWebServerChange_Click(object sender, EventArgs e)
        {
            // The timer is only updated when an item is selected. loadCRSTimerInfo selects nothing
            // when the stored speed is outside 1 to 10.
            object mSelectedSpeed = CRSTimerSpeedComboBox.SelectedItem;
            // The CRS address is always updated from the text box, even when no timer speed is
            // selected.
            DBServer.UpdateCRSAddress(ref mActiveVenue, textBoxCRSWebServer.Text);
            if (mSelectedSpeed != null)
            {
                TimerSpeedStruct mCurrentSpeedSetting = (TimerSpeedStruct)mSelectedSpeed;
                DBServer.UpdateCRSTimer(ref mActiveVenue, mCurrentSpeedSetting.mInterval);
            }
            // The save comes after both update calls, so it stores whatever they set on
            // mActiveVenue.
            DBServer.SaveVenueInfo(ref mActiveVenue);
            // The shared PMS2WEB client is pointed at the address now held on the venue, so the
            // new address is used without reloading the form.
            SdlDB.PMS2WEB.Url = mActiveVenue.CRSAddress;
            MessageBox.Show(this, SdlResources.getValue("strUpdateSucc"), SdlResources.getValue("strResult"));
        }

        /// <summary>
        /// Appends the ten timer choices of 1 to 10 minutes and selects the one equal to
        /// mActiveVenue.CRSTimerSpeed; a stored 3 selects "3 Minutes", while 0 or 15 selects
        /// nothing. It does not clear the list first, so it expects an empty combo.
        /// </summary>
        private void loadCRSTimerInfo()
        {
            // One variable is reused for every entry, and each entry's mInterval is compared with
            // the stored speed right after it is added.
            TimerSpeedStruct mNewSpeed = new TimerSpeedStruct();
            mNewSpeed.mInterval = 1;
            mNewSpeed.mDescription = "1 Minute";
            CRSTimerSpeedComboBox.Items.Add(mNewSpeed);
            if (mNewSpeed.mInterval == mActiveVenue.CRSTimerSpeed)
            {
                CRSTimerSpeedComboBox.SelectedItem = mNewSpeed;
            }
            mNewSpeed.mInterval = 2;
            mNewSpeed.mDescription = "2 Minutes";
            CRSTimerSpeedComboBox.Items.Add(mNewSpeed);
            if (mNewSpeed.mInterval == mActiveVenue.CRSTimerSpeed)
            {
                CRSTimerSpeedComboBox.SelectedItem = mNewSpeed;
            }
            mNewSpeed.mInterval = 3;
            mNewSpeed.mDescription = "3 Minutes";
            CRSTimerSpeedComboBox.Items.Add(mNewSpeed);
            if (mNewSpeed.mInterval == mActiveVenue.CRSTimerSpeed)
            {
                CRSTimerSpeedComboBox.SelectedItem = mNewSpeed;
            }
            mNewSpeed.mInterval = 4;
            mNewSpeed.mDescription = "4 Minutes";
            CRSTimerSpeedComboBox.Items.Add(mNewSpeed);
            if (mNewSpeed.mInterval == mActiveVenue.CRSTimerSpeed)
            {
                CRSTimerSpeedComboBox.SelectedItem = mNewSpeed;
            }
            mNewSpeed.mInterval = 5;
            mNewSpeed.mDescription = "5 Minutes";
            CRSTimerSpeedComboBox.Items.Add(mNewSpeed);
            if (mNewSpeed.mInterval == mActiveVenue.CRSTimerSpeed)
            {
                CRSTimerSpeedComboBox.SelectedItem = mNewSpeed;
            }
            mNewSpeed.mInterval = 6;
            mNewSpeed.mDescription = "6 Minutes";
            CRSTimerSpeedComboBox.Items.Add(mNewSpeed);
            if (mNewSpeed.mInterval == mActiveVenue.CRSTimerSpeed)
            {
                CRSTimerSpeedComboBox.SelectedItem = mNewSpeed;
            }
            mNewSpeed.mInterval = 7;
            mNewSpeed.mDescription = "7 Minutes";
            CRSTimerSpeedComboBox.Items.Add(mNewSpeed);
            if (mNewSpeed.mInterval == mActiveVenue.CRSTimerSpeed)
            {
                CRSTimerSpeedComboBox.SelectedItem = mNewSpeed;
            }
            mNewSpeed.mInterval = 8;
            mNewSpeed.mDescription = "8 Minutes";
            CRSTimerSpeedComboBox.Items.Add(mNewSpeed);
            if (mNewSpeed.mInterval == mActiveVenue.CRSTimerSpeed)
            {
                CRSTimerSpeedComboBox.SelectedItem = mNewSpeed;
            }
            mNewSpeed.mInterval = 9;
            mNewSpeed.mDescription = "9 Minutes";
            CRSTimerSpeedComboBox.Items.Add(mNewSpeed);
            if (mNewSpeed.mInterval == mActiveVenue.CRSTimerSpeed)
            {
                CRSTimerSpeedComboBox.SelectedItem = mNewSpeed;
            }
            // Ten minutes is the longest choice, so any stored speed above 10 leaves the combo
            // with no selection.
            mNewSpeed.mInterval = 10;
            mNewSpeed.mDescription = "10 Minutes";
            CRSTimerSpeedComboBox.Items.Add(mNewSpeed);
            if (mNewSpeed.mInterval == mActiveVenue.CRSTimerSpeed)
            {
                CRSTimerSpeedComboBox.SelectedItem = mNewSpeed;
            }
        }

        /// <summary>
        /// The timer combo becomes editable only after an accepted password; a rejected or
        /// cancelled dialog disables it again even if it was enabled before.
        /// </summary>
        private void buttonChange_Click(object sender, EventArgs e)
        {
            FennolioSuperPassword mPasswordDialog = new FennolioSuperPassword();
            mPasswordDialog.ShowDialog(this);
            if (mPasswordDialog.passwordAccepted)
            {
                CRSTimerSpeedComboBox.Enabled = true;
            }
            else
            {
                CRSTimerSpeedComboBox.Enabled = false;
            }
        }


        #region Database Synchronization

        /// <summary>
        /// Syncs contact and account data from this server after checking the server number, saving
        /// the form and taking an optional backup, then reloads cached data on success.
        /// </summary>
        private void buttonSyncDatabases_Click(object sender, System.EventArgs e)
        {
            string backupFilename, destDir;
            int serverNumber = -1;
            
			// Text that does not parse, such as "abc", stops the sync here.
			if (!int.TryParse(ServerNoTextBox.Text, out serverNumber))
            {
                MessageBox.Show(this, "Please provide a valid Server number.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

			// Server 1 is the master, as the replication label also shows, so "1" and "0" are
			// rejected and only 2 or higher goes on.
			if (serverNumber <= 1)
            {
                MessageBox.Show(this, "Can't sync the master database.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

			// Auto Save
			OK_Clicked();

            // When the contact database is shared, the connection to
            // mActiveVenue.ContactDatabaseName must work before the user is asked anything; if it
            // fails the sync stops.
            if (DBServer.ShareContactDataBase())
            {
                if (!DBServer.CheckSQLConnection(mActiveVenue.ContactDatabaseName))
                {
                    MessageBox.Show(this, "Error connecting to shared database !\n\nPlease verify whether details are correct.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            string msg = "This will Sync all Contact and Account Information and may take a while." +
                         "\n \nPlease ensure your Servers are on the same version as different server versions may result in data loss." +
                         "\nMerging your accounts and contacts beforehand is also advised." +
                         "\n \nSynchronize Database Information?";

            // Choosing No ends the method without syncing, but the form has already been saved
            // above.
            if (MessageBox.Show(this, msg, "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                bool retOK = false;
                FennolioWaitDiag mWaitDiag;


                // The backup is optional; declining goes straight to the sync.
                if (MessageBox.Show(this, "It is advised that you create a local backup before Database Sync,\n Create local backup?", "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    
                    //create a database backup and archive file
                    bool doSave = true;
                    // The loop repeats the backup until it succeeds or the user picks anything
                    // other than Retry on the failure box.
                    do
                    {
                        // A new wait dialog is opened on each attempt and closed as soon as the
                        // backup call returns, whatever the result.
                        mWaitDiag = new FennolioWaitDiag("Creating backup file.\n\nPlease wait...", "Creating Database Backup");

                        retOK = DBServer.DataBaseBackup(out backupFilename, out destDir, SdlCache.ActiveVenueID);

                        mWaitDiag.kill();

                        if (retOK)
                        {
                            MessageBox.Show(this, "Database Backup Successful.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            doSave = false;
                        }

                        else
                        {
                            if (MessageBox.Show(this, "Database Backup unsuccessful.", "Lordalia", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) != DialogResult.Retry)
                                doSave = false;
                        }

                    } while (doSave);
                }

                // retOK is reset so that a successful backup is not mistaken for a successful
                // sync.
                retOK = false;

                mWaitDiag = new FennolioWaitDiag("Syncing Database Information", "Synchronization");

                // Any exception from the sync is swallowed, which leaves retOK false and leads to
                // the failure message below; the finally block closes the wait dialog in every
                // case.
                try
                {
                    retOK = DBServer.SyncDatabaseInfo();
                }

                catch { }

                finally
                {
                    mWaitDiag.kill();
                }

                if (retOK)
                {
                    MessageBox.Show(this, "Database Synchronization Successful!", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    // After a successful sync the shared database name can no longer be edited on
                    // this form.
                    ContactDatabaseNameTextBox.Enabled = false;

                    //reload the cache and force accounts and contacts reload
                    DBServer.ResetCache();
                    // The cache is cleared and a new SdlCache is built for the active venue so
                    // accounts and contacts reload; the new object is not kept in a variable.
                    new SdlCache(false, SdlCache.ActiveVenueID);

                    //reload account and accountfield lists
                    if (callerRefreshFunc != null)
                    {
                        // callerRefreshFunc is optional, and when set it lets the caller reload
                        // its account and account field lists.
                        callerRefreshFunc();
                    }
                }

                else
				{
                    // On failure the user is told to restore a backup, whether or not one was
                    // taken above.
                    MessageBox.Show(this, "Unable to Synchronize Database Info! \nPlease Restore a backup! \nSee system logs for more Information.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
            }
        }

        /// <summary>
        /// The sync button is enabled only while a contact database name is entered; text made only
        /// of spaces still counts as entered.
        /// </summary>
        private void enableDatabaseSync()
        {
            if ((!string.IsNullOrEmpty(ContactDatabaseNameTextBox.Text)) &&
                (ContactDatabaseNameTextBox.Text.Length > 0))
            {
                buttonSyncDatabases.Enabled = true;
            }
            else
            {
                buttonSyncDatabases.Enabled = false;
            }
        }

        /// <summary>
        /// Called on every edit of the name, so the button follows the text as it is typed.
        /// </summary>
        private void ContactDatabaseNameTextBox_TextChanged(object sender, EventArgs e)
        {
            enableDatabaseSync();
        }

        #endregion

        #region Replication Grid and Master/Slave Determination

        /// <summary>
        /// Builds the replication table, its grid style and its view once; if the table already has
        /// columns the method returns at once and does not refresh the label or the rows.
        /// </summary>
        private void createReplicationGridColumns()
        {
            if (mReplicationDataTable.Columns.Count > 0)
                return;

            labelReplicationType.Text = "Current Setup : ";
            // The label comes from IDPrefix: 0 or less shows "None", 1 shows "Master (1)", and 3
            // shows "Slave (3)".
            if (mActiveVenue.IDPrefix <= 0)
                labelReplicationType.Text += "None";
            else if (mActiveVenue.IDPrefix == 1)
                labelReplicationType.Text += "Master (1)";
            else
                labelReplicationType.Text += "Slave (" + mActiveVenue.IDPrefix.ToString() + ")";

            // The column order matters: index 0 holds the option's bit value, index 1 its name,
            // and indexes 2 to 4 the Master, first slave and second slave ticks that deselectAll
            // and DataGridReplication_Leave read by position.
            mReplicationDataTable.Columns.Add(new System.Data.DataColumn("ID", typeof(System.Int32)));
            mReplicationDataTable.Columns.Add(new System.Data.DataColumn("Function", typeof(System.String)));
            mReplicationDataTable.Columns.Add(new System.Data.DataColumn("Master (1)", typeof(System.Boolean)));
            mReplicationDataTable.Columns.Add(new System.Data.DataColumn("Slave (2)", typeof(System.Boolean)));
            mReplicationDataTable.Columns.Add(new System.Data.DataColumn("Slave (3)", typeof(System.Boolean)));


            DataGridTextBoxColumn dc = null;
            FennolioRadioButtonColumn dc1 = null;
            string msColumnName;


            msColumnName = "ID";
            dc = new DataGridTextBoxColumn();
            if (dc != null)
            {
                dc.HeaderText = dc.MappingName = msColumnName;
                dc.ReadOnly = true;
                // A width of 0 hides the ID column but keeps it bound, and
                // DataGridReplication_Leave reads the bit values from it.
                dc.Width = 0;

                mReplicationTableStyle.GridColumnStyles.Add(dc);
            }


            msColumnName = "Function";
            dc = new DataGridTextBoxColumn();
            if (dc != null)
            {
                dc.HeaderText = dc.MappingName = msColumnName;
                dc.ReadOnly = true;
                // The function name is read-only, so only the three tick columns can be edited.
                dc.Width = 180;

                mReplicationTableStyle.GridColumnStyles.Add(dc);
            }


            msColumnName = "Master (1)";
            dc1 = new FennolioRadioButtonColumn();
            if (dc1 != null)
            {
                dc1.HeaderText = dc1.MappingName = msColumnName;
                dc1.ReadOnly = false;
                dc1.Width = 80;
                dc1.Alignment = HorizontalAlignment.Center;
                // ColumnNumber 2 matches the index of "Master (1)" in mReplicationDataTable.
                dc1.ColumnNumber = 2;
                // All three radio columns share DefaultRadioColumnStyle_Click, which keeps one
                // tick per row.
                dc1.Click +=
                    new FennolioRadioButtonColumn.RadioButtonColumnClickHandler(
                        DefaultRadioColumnStyle_Click);
                mReplicationTableStyle.GridColumnStyles.Add(dc1);
            }



            msColumnName = "Slave (2)";
            dc1 = new FennolioRadioButtonColumn();
            if (dc1 != null)
            {
                dc1.HeaderText = dc1.MappingName = msColumnName;
                dc1.ReadOnly = false;
                dc1.Width = 80;
                dc1.Alignment = HorizontalAlignment.Center;
                // ColumnNumber 3 matches "Slave (2)", whose ticks go into ReplicateOptionsSlave1.
                dc1.ColumnNumber = 3;
                dc1.Click +=
                    new FennolioRadioButtonColumn.RadioButtonColumnClickHandler(
                        DefaultRadioColumnStyle_Click);
                mReplicationTableStyle.GridColumnStyles.Add(dc1);
            }


            msColumnName = "Slave (3)";
            dc1 = new FennolioRadioButtonColumn();
            if (dc1 != null)
            {
                dc1.HeaderText = dc1.MappingName = msColumnName;
                dc1.ReadOnly = false;
                dc1.Width = 80;
                dc1.Alignment = HorizontalAlignment.Center;
                // ColumnNumber 4 matches "Slave (3)", whose ticks go into ReplicateOptionsSlave2.
                dc1.ColumnNumber = 4;
                dc1.Click +=
                    new FennolioRadioButtonColumn.RadioButtonColumnClickHandler(
                        DefaultRadioColumnStyle_Click);
                mReplicationTableStyle.GridColumnStyles.Add(dc1);
            }
            //add the table to the grid 
            DataGridReplication.TableStyles.Add(mReplicationTableStyle);

            // The view blocks adding and deleting rows, and sorting is off, so grid rows stay in
            // the same order as table rows, which the click handler indexes with e.RowIndex.
            mReplicationDataView = new DataView(mReplicationDataTable);
            mReplicationDataView.AllowDelete = false;
            mReplicationDataView.AllowNew = false;
            DataGridReplication.AllowSorting = false;
            refreshReplication();
        }

        /// <summary>
        /// Rebuilds the six option rows from the venue's three replication masks, each with a
        /// power-of-two ID of 1, 2, 4, 8, 16 or 32, with one MayExecuteOption result per mask.
        /// </summary>
        private void refreshReplication()
        {
            object[] vrReplicationInfo = null;

            // The grid is unbound while rows are cleared and added, then bound again at the end.
            DataGridReplication.DataSource = null;
            mReplicationDataTable.Rows.Clear();

            // Each row array holds five values in the same order as the five table columns: ID,
            // name, master, first slave and second slave.
            vrReplicationInfo = new object[5];
            vrReplicationInfo[0] = 1;
            vrReplicationInfo[1] = "Setup & Admin";
            vrReplicationInfo[2] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsMaster, ReplicateOptions.Admin);
            vrReplicationInfo[3] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave1, ReplicateOptions.Admin);
            vrReplicationInfo[4] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave2, ReplicateOptions.Admin);
            fillReplicationGrid(vrReplicationInfo);

            vrReplicationInfo = new object[5];
            vrReplicationInfo[0] = 2;
            vrReplicationInfo[1] = "Front Desk";
            vrReplicationInfo[2] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsMaster, ReplicateOptions.FrontDesk);
            vrReplicationInfo[3] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave1, ReplicateOptions.FrontDesk);
            vrReplicationInfo[4] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave2, ReplicateOptions.FrontDesk);
            fillReplicationGrid(vrReplicationInfo);

            vrReplicationInfo = new object[5];
            vrReplicationInfo[0] = 4;
            vrReplicationInfo[1] = "Reservations";
            vrReplicationInfo[2] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsMaster, ReplicateOptions.Reservations);
            vrReplicationInfo[3] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave1, ReplicateOptions.Reservations);
            vrReplicationInfo[4] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave2, ReplicateOptions.Reservations);
            fillReplicationGrid(vrReplicationInfo);

            vrReplicationInfo = new object[5];
            vrReplicationInfo[0] = 8;
            vrReplicationInfo[1] = "Stock Control";
            vrReplicationInfo[2] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsMaster, ReplicateOptions.Stock);
            vrReplicationInfo[3] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave1, ReplicateOptions.Stock);
            vrReplicationInfo[4] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave2, ReplicateOptions.Stock);
            fillReplicationGrid(vrReplicationInfo);

            vrReplicationInfo = new object[5];
            vrReplicationInfo[0] = 16;
            vrReplicationInfo[1] = "Accounting";
            vrReplicationInfo[2] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsMaster, ReplicateOptions.Accounting);
            vrReplicationInfo[3] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave1, ReplicateOptions.Accounting);
            vrReplicationInfo[4] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave2, ReplicateOptions.Accounting);
            fillReplicationGrid(vrReplicationInfo);

            vrReplicationInfo = new object[5];
            vrReplicationInfo[0] = 32;
            vrReplicationInfo[1] = "Day End";
            vrReplicationInfo[2] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsMaster, ReplicateOptions.DayEnd);
            vrReplicationInfo[3] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave1, ReplicateOptions.DayEnd);
            vrReplicationInfo[4] = SdlCache.MayExecuteOption(mActiveVenue.ReplicateOptionsSlave2, ReplicateOptions.DayEnd);
            fillReplicationGrid(vrReplicationInfo);

            // SetDataBinding leaves the grid bound to mReplicationDataView, which carries the
            // no-add and no-delete rules.
            DataGridReplication.DataSource = mReplicationDataTable;
            DataGridReplication.SetDataBinding(mReplicationDataView, "");
        }

        /// <summary>
        /// Clears all three ticks in the clicked row and then ticks the clicked column, so each row
        /// has at most one true value; clicking "Slave (2)" on Front Desk leaves master false,
        /// first slave true and second slave false.
        /// </summary>
        void DefaultRadioColumnStyle_Click(RadioButtonColumnEventArgs e)
        {
            deselectAll(e.RowIndex);

            // DataRow.ItemArray returns a new array, so the change has to be written back by
            // assigning the whole array.
            object[] items = mReplicationDataTable.Rows[e.RowIndex].ItemArray;
            items[e.ColIndex] = true;
            mReplicationDataTable.Rows[e.RowIndex].ItemArray = items;
        }

        /// <summary>
        /// Sets columns 2 to 4 of the given row to false and writes the array back to the row.
        /// </summary>
        private void deselectAll(int pRow)
        {
            object[] items = mReplicationDataTable.Rows[pRow].ItemArray;
            items[2] = false;
            items[3] = false;
            items[4] = false;
            mReplicationDataTable.Rows[pRow].ItemArray = items;
        }

        /// <summary>
        /// Expects five values in column order; the name is trimmed before the row is added.
        /// </summary>
        private void fillReplicationGrid(object[] pReplicationInfo)
        {
            mReplicationDataTable.Rows.Add(new object[] {
                    pReplicationInfo[0], pReplicationInfo[1].ToString().Trim(), pReplicationInfo[2], pReplicationInfo[3], pReplicationInfo[4]
                        });
        }

        /// <summary>
        /// Ends any edit in each column of the current row without cancelling it, so values shown
        /// in the grid are committed to mReplicationDataTable.
        /// </summary>
        private void DataGridReplication_MouseLeave(object sender, EventArgs e)
        {
            foreach (DataGridColumnStyle dc in DataGridReplication.TableStyles[0].GridColumnStyles)
            {
                DataGridReplication.EndEdit(dc, DataGridReplication.CurrentRowIndex, false);
            }
        }

        /// <summary>
        /// Rebuilds all three masks from zero by OR-ing each row's ID into the mask of its first
        /// ticked column, in the order master, first slave, second slave. Ticking Master on Setup
        /// &amp; Admin (1) and Reservations (4) gives ReplicateOptionsMaster 5, and a row with no
        /// tick adds nothing.
        /// </summary>
        private void DataGridReplication_Leave(object sender, EventArgs e)
        {
            mActiveVenue.ReplicateOptionsMaster = 0;
            mActiveVenue.ReplicateOptionsSlave1 = 0;
            mActiveVenue.ReplicateOptionsSlave2 = 0;
            
            foreach (DataRow dr in mReplicationDataTable.Rows)
            {
                // The ID is taken from the hidden column as text and converted, giving the bit
                // value for that row.
                int vnVal = Convert.ToInt32(dr.ItemArray[0].ToString());

                if ((bool)dr.ItemArray[2])
                {
                    mActiveVenue.ReplicateOptionsMaster |= vnVal;
                }
                else if ((bool)dr.ItemArray[3])
                {
                    mActiveVenue.ReplicateOptionsSlave1 |= vnVal;
                }
                else if ((bool)dr.ItemArray[4])
                {
                    mActiveVenue.ReplicateOptionsSlave2 |= vnVal;
                }
            }
        }

        #endregion

        #region Report Servers

        /// <summary>
        /// Joins the non-empty first-cell values of the grid with commas and no spaces, so rows
        /// "alpha", empty and "beta" give "alpha,beta", and an empty grid gives "".
        /// </summary>
        private string getReportServers()
        {
            string reportServers = "";

            if (DataGridViewReportServers.RowCount >= 0)
            {
                foreach (DataGridViewRow row in DataGridViewReportServers.Rows)
                {
                    // A cell whose value is not a string becomes null through "as", so it is
                    // skipped just like an empty cell.
                    if (!string.IsNullOrEmpty(row.Cells[0].Value as string))
                    {
                        if (!string.IsNullOrEmpty(reportServers))
                        {
                            reportServers += ",";
                        }
                        reportServers += row.Cells[0].Value.ToString();
                    }
                }


            }
            return reportServers;
        }

        /// <summary>
        /// Splits the venue's comma list, trims each entry and adds one grid row per entry, so "
        /// alpha, beta" gives rows "alpha" and "beta". A null or empty list adds nothing, and
        /// existing rows are not cleared.
        /// </summary>
        private void loadReportServersTable()
        {
            if (string.IsNullOrEmpty(mActiveVenue.ReportServers))
            {
                return;
            }

            //split it
            string[] servers = mActiveVenue.ReportServers.Split(',').Select(sValue => sValue.Trim()).ToArray();

            foreach (var ip in servers)
            {
                DataGridViewReportServers.Rows.Add(new object[] { ip });
            }

        }

        #endregion

        #region print format chnged

        /// <summary>
        /// SelectedIndex + 1 gives a 1-based format code: code 4 calls loadTemplates with true, and
        /// codes 2 and 4 enable the Word template combo. Index 3 gives code 4, and index -1 gives
        /// code 0, which disables the combo.
        /// </summary>
        private void comboBoxProformaFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadTemplates(comboBoxProformaFormat.SelectedIndex + 1 == 4, WordProformaTemplateComboBox);
            WordProformaTemplateComboBox.Enabled =
                ((comboBoxProformaFormat.SelectedIndex + 1) == 2 ||
                 (comboBoxProformaFormat.SelectedIndex + 1) == 4);

            // Both branches enable every direct child of TabInvoices; format 1 also enables the
            // PDF option, this combo, the levy heading and the PDF settings group.
            if ((comboBoxProformaFormat.SelectedIndex + 1) == 1)
            {
                foreach (Object o in TabInvoices.Controls)
                {
                    ((Control)o).Enabled = true;
                }
                ConvertCustDocPDF.Enabled = true;
                comboBoxProformaFormat.Enabled = true;
                textBoxLevyHeading.Enabled = true;
                groupBoxPDFSettings.Enabled = true;
            }
            else
            {
                foreach (Object o in TabInvoices.Controls)
                {
                    ((Control)o).Enabled = true;
                }
            }
        }

        /// <summary>
        /// Same rule as the proforma handler for invoices: codes 2 and 4 enable the Word invoice
        /// template combo, and code 4 loads templates with true.
        /// </summary>
        private void comboBoxInvoiceFormat_SelectedIndexChanged(object sender, EventArgs e)
        {

            loadTemplates(comboBoxInvoiceFormat.SelectedIndex + 1 == 4, WordInvoiceTemplateComboBox);
            WordInvoiceTemplateComboBox.Enabled =
                ((comboBoxInvoiceFormat.SelectedIndex + 1) == 2 ||
                 (comboBoxInvoiceFormat.SelectedIndex + 1) == 4);

            // Format code 1, at index 0, also enables the PDF controls and the levy heading.
            if ((comboBoxInvoiceFormat.SelectedIndex + 1) == 1)
            {
                foreach (Object o in TabInvoices.Controls)
                {
                    ((Control)o).Enabled = true;
                }
                ConvertCustDocPDF.Enabled = true;
                comboBoxInvoiceFormat.Enabled = true;
                textBoxLevyHeading.Enabled = true;
                groupBoxPDFSettings.Enabled = true;
            }
            else
            {
                foreach (Object o in TabInvoices.Controls)
                {
                    ((Control)o).Enabled = true;
                }
            }
        }

        /// <summary>
        /// Same rule for deposits: a 1-based code of 2 or 4 enables the Word deposit template
        /// combo, and code 4 passes true to loadTemplates.
        /// </summary>
        private void comboBoxDepositFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadTemplates(comboBoxDepositFormat.SelectedIndex + 1 == 4, WordDepositTemplateComboBox);
            WordDepositTemplateComboBox.Enabled =
                ((comboBoxDepositFormat.SelectedIndex + 1) == 2 ||
                 (comboBoxDepositFormat.SelectedIndex + 1) == 4);

            // Format code 1 also enables the PDF option, the levy heading and the PDF settings
            // group.
            if ((comboBoxDepositFormat.SelectedIndex + 1) == 1)
            {
                foreach (Object o in TabInvoices.Controls)
                {
                    ((Control)o).Enabled = true;
                }
                ConvertCustDocPDF.Enabled = true;
                comboBoxDepositFormat.Enabled = true;
                textBoxLevyHeading.Enabled = true;
                groupBoxPDFSettings.Enabled = true;
            }
            else
            {
                foreach (Object o in TabInvoices.Controls)
                {
                    ((Control)o).Enabled = true;
                }
            }
        }

        /// <summary>
        /// Same rule for quotations: codes 2 and 4 enable the Word quotation template combo, and
        /// code 4 loads templates with true.
        /// </summary>
        private void comboBoxQuotationFormat_SelectedIndexChanged(object sender, EventArgs e)
        {

            loadTemplates(comboBoxQuotationFormat.SelectedIndex + 1 == 4, WordQuotationTemplateComboBox);
            WordQuotationTemplateComboBox.Enabled =
                ((comboBoxQuotationFormat.SelectedIndex + 1) == 2 ||
                 (comboBoxQuotationFormat.SelectedIndex + 1) == 4);

            // Format code 1 also enables the PDF controls, this combo and the levy heading.
            if ((comboBoxQuotationFormat.SelectedIndex + 1) == 1)
            {
                foreach (Object o in TabInvoices.Controls)
                {
                    ((Control)o).Enabled = true;
                }
                ConvertCustDocPDF.Enabled = true;
                comboBoxQuotationFormat.Enabled = true;
                textBoxLevyHeading.Enabled = true;
                groupBoxPDFSettings.Enabled = true;
            }
            else
            {
                foreach (Object o in TabInvoices.Controls)
                {
                    ((Control)o).Enabled = true;
                }
            }
        }

        /// <summary>
        /// Same rule for waitlists: codes 2 and 4 enable the Word waitlist template combo, and code
        /// 4 passes true to loadTemplates.
        /// </summary>
        private void comboBoxWaitlistFormat_SelectedIndexChanged(object sender, EventArgs e)
        {

            loadTemplates(comboBoxWaitlistFormat.SelectedIndex + 1 == 4, WordWaitlistTemplateComboBox);
            WordWaitlistTemplateComboBox.Enabled =
                ((comboBoxWaitlistFormat.SelectedIndex + 1) == 2 ||
                 (comboBoxWaitlistFormat.SelectedIndex + 1) == 4);

            // Format code 1 also enables the PDF option, this combo, the levy heading and the PDF
            // settings group.
            if ((comboBoxWaitlistFormat.SelectedIndex + 1) == 1)
            {
                foreach (Object o in TabInvoices.Controls)
                {
                    ((Control)o).Enabled = true;
                }
                ConvertCustDocPDF.Enabled = true;
                comboBoxWaitlistFormat.Enabled = true;
                textBoxLevyHeading.Enabled = true;
                groupBoxPDFSettings.Enabled = true;
            }
            else
            {
                foreach (Object o in TabInvoices.Controls)
                {
                    ((Control)o).Enabled = true;
                }
            }
        }
        #endregion

    }
}
