/*
 * Lets the user pick one backup to restore for a venue. The list comes either from the FileInfo
 * set passed in or, when the checkbox is ticked, from names fetched from the server. Both sources
 * drop the last four characters of each name, and Restore and double-click share one confirmation
 * path. The caller shows the dialog, then reads BackupName and FromInternet; BackupName is cleared
 * by Dismiss.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;

namespace JalvaVel
{
	/// <summary>
	/// Summary description for FennolioBackupDiag.
	/// </summary>
	public class FennolioBackupDiag : FormTemplate
	{
		/// <summary>
		/// Set from the selected item just before the confirmation prompt and cleared by Dismiss;
		/// the caller reads it after the dialog has closed.
		/// </summary>
		public string BackupName { get { return mBackupName; } }
		public bool FromInternet { get { return FromWebCheckBox.Checked; } }
		private System.Windows.Forms.ListView BackupListView;
		private System.Windows.Forms.Button RestoreButton;
		private System.Windows.Forms.Button CloseButton;
		private System.Windows.Forms.ColumnHeader BackupColumnHeader;
		private System.Windows.Forms.CheckBox FromWebCheckBox;
		private int			mVenueID			= -1;
		private string		mBackupName			= "";
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// When SdlDB is not active the list is left empty and the venue ID stays -1.
		/// </summary>
		public FennolioBackupDiag(int venueID, List<FileInfo> pFiles)
		{
			InitializeComponent();

			if (!SdlDB.Active) return;

			mVenueID					= venueID;
			// The web source is queried by venue ID, so the checkbox is only usable for IDs above
			// zero.
			FromWebCheckBox.Enabled		= (mVenueID > 0);
			loadBackups(pFiles);
			// Freshly added items are not selected, so Restore stays disabled until
			// SelectedIndexChanged sees exactly one selection.
			RestoreButton.Enabled		= (BackupListView.SelectedItems.Count == 1);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.BackupListView			= new System.Windows.Forms.ListView();
			this.BackupColumnHeader		= new System.Windows.Forms.ColumnHeader();
			this.RestoreButton			= new System.Windows.Forms.Button();
			this.CloseButton			= new System.Windows.Forms.Button();
			this.FromWebCheckBox		= new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// BackupListView
			// 
			this.BackupListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
					this.BackupColumnHeader				});
			this.BackupListView.FullRowSelect			= true;
			this.BackupListView.GridLines				= true;
			this.BackupListView.HeaderStyle				= System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.BackupListView.HideSelection			= false;
			this.BackupListView.Location				= new System.Drawing.Point(8, 8);
			this.BackupListView.MultiSelect				= false;
			this.BackupListView.Name					= "BackupListView";
			this.BackupListView.Size					= new System.Drawing.Size(176, 272);
			this.BackupListView.Sorting					= System.Windows.Forms.SortOrder.Descending;
			this.BackupListView.TabIndex				= 1;
			this.BackupListView.UseCompatibleStateImageBehavior = false;
			this.BackupListView.View					= System.Windows.Forms.View.Details;
			this.BackupListView.SelectedIndexChanged	+= new System.EventHandler(this.BackupListView_SelectedIndexChanged);
			this.BackupListView.DoubleClick				+= new System.EventHandler(this.BackupListView_DoubleClick);
			// 
			// BackupColumnHeader
			// 
			this.BackupColumnHeader.Text				= "Backups Available";
			this.BackupColumnHeader.Width				= 190;
			// 
			// RestoreButton
			// 
			this.RestoreButton.Location					= new System.Drawing.Point(192, 14);
			this.RestoreButton.Name						= "RestoreButton";
			this.RestoreButton.Size						= new System.Drawing.Size(104, 23);
			this.RestoreButton.TabIndex					= 2;
			this.RestoreButton.Text						= "Restore...";
			this.RestoreButton.Click					+= new System.EventHandler(this.RestoreButton_Click);
			// 
			// CloseButton
			// 
			this.CloseButton.Location					= new System.Drawing.Point(192, 58);
			this.CloseButton.Name						= "CloseButton";
			this.CloseButton.Size						= new System.Drawing.Size(104, 23);
			this.CloseButton.TabIndex					= 3;
			this.CloseButton.Text						= "Dismiss";
			this.CloseButton.Click						+= new System.EventHandler(this.CloseButton_Click);
			// 
			// FromWebCheckBox
			// 
			this.FromWebCheckBox.Location				= new System.Drawing.Point(192, 96);
			this.FromWebCheckBox.Name					= "FromWebCheckBox";
			this.FromWebCheckBox.Size					= new System.Drawing.Size(104, 24);
			this.FromWebCheckBox.TabIndex				= 4;
			this.FromWebCheckBox.Text					= "from website";
			this.FromWebCheckBox.UseVisualStyleBackColor= true;
			this.FromWebCheckBox.CheckedChanged			+= new System.EventHandler(this.FromWebCheckBox_CheckedChanged);
			// 
			// FennolioBackupDiag
			// 
			this.ControlBox								= false;
			this.Controls.Add(this.FromWebCheckBox);
			this.Controls.Add(this.CloseButton);
			this.Controls.Add(this.RestoreButton);
			this.Controls.Add(this.BackupListView);
			this.FormBorderStyle						= System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox							= false;
			this.MinimizeBox							= false;
			this.Name									= "FennolioBackupDiag";
			this.ShowInTaskbar							= false;
			this.SizeGripStyle							= System.Windows.Forms.SizeGripStyle.Hide;
			this.Text									= "LORDALIA Restore";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region helpers and events

		/// <summary>
		/// Shows each file name without its last four characters, e.g. "Night.bak" becomes "Night".
		/// The list sorts this text in descending order, and BeginUpdate/EndUpdate stop redraws
		/// while it is refilled.
		/// </summary>
		private void loadBackups(List<FileInfo> pFiles)
		{
			BackupListView.BeginUpdate();
			BackupListView.Items.Clear();

			foreach (FileInfo aFileInfo in pFiles)
			{
				ListViewItem Item						= new ListViewItem(aFileInfo.Name.Substring(0, aFileInfo.Name.Length - 4));
				BackupListView.Items.Add(Item);
			}

			BackupListView.EndUpdate();
		}

		private void BackupListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			RestoreButton.Enabled					= (BackupListView.SelectedItems.Count == 1);
		}

		private void RestoreButton_Click(object sender, System.EventArgs e)
		{
			restoreBackup();
		}

		private void CloseButton_Click(object sender, System.EventArgs e)
		{
			// Clearing the name tells the caller no restore was chosen, even when an earlier
			// prompt set it and was declined.
			mBackupName								= "";
			Close();
		}

		private void restoreBackup()
		{
			// MultiSelect is off, so this mainly guards against having no selection.
			if (BackupListView.SelectedItems.Count != 1)
				return;

			mBackupName		 						= BackupListView.FocusedItem.Text.Trim();

			// Declining leaves the dialog open with mBackupName still set; only Yes closes it.
			if (MessageBox.Show(this, "Restore Backup (" + mBackupName + ") ?", "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				// Web backups are downloaded here before closing; for a local backup only the name
				// is handed back to the caller.
				if (this.FromWebCheckBox.Checked)
				{
					// The ShRESTORE application downloads through SdlDB itself; every other
					// application goes through DBServer.
					if (SdlDB.CurrentApp != JalvaVel.LordaliaWCF.Enums.ShAppTypes.ShRESTORE)
						SdlDB.DBServer.DownloadBackupFile(mBackupName);
					else
						SdlDB.DownloadBackupFile(mBackupName);
				}
				Close();
			}
		}

		private void BackupListView_DoubleClick(object sender, EventArgs e)
		{
			restoreBackup();
		}

		private void getWebFiles()
		{
			// Disables the dialog and shows the wait cursor for the blocking server call; the
			// dialog is enabled again even when the call fails.
			setState(false);
			try
			{
				// Blocks the UI thread until the server answers with a '|'-separated list of file
				// names.
				String aRetStr = SdlDB.DBServer.GetWebBackups(mVenueID);

				BackupListView.BeginUpdate();
				BackupListView.Items.Clear();
			
			
				// A null reply becomes a single empty entry, which the length test skips. Example:
				// "A.bak|B.bak|" gives "A" and "B", and the trailing empty entry is dropped.
				String[] lTemp = (aRetStr ?? "").Split('|');
				if (lTemp != null)
				{
					for (int x = 0; x < lTemp.Length; x++)
					{
						// Only entries of four or more characters are kept, so cutting four
						// characters below never asks for a negative length.
						if (lTemp[x].Length > 3)
						{
							ListViewItem Item	= new ListViewItem(lTemp[x].Substring(0, lTemp[x].Length - 4));
							BackupListView.Items.Add(Item);
						}
					}
				}
				BackupListView.EndUpdate();
			}
			finally
			{
				setState(true);
			}
		}

		private void setState(bool done)
		{
			if (done)
				this.Cursor						= Cursors.Default;
			else
				this.Cursor						= Cursors.WaitCursor;

			// Disabling the whole form blocks clicks and checkbox toggles while a fetch runs.
			this.Enabled						= done;
		}

		#endregion

		private void FromWebCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Unchecking reloads the local list from SdlCache rather than from the files passed to
			// the constructor.
			if (FromWebCheckBox.Checked)
				getWebFiles();
			else
				loadBackups(SdlCache.GetBackups(mVenueID));
		}
	}
}
