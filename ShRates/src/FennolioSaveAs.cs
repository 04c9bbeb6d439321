namespace ShRates
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using JalvaVel;
	using static JalvaVel.LordaliaWCF.Enums;
	using static JalvaVel.LordaliaWCF.Structs;

	public class FennolioSaveAs : JalvaVel.FormTemplate
	{
		private System.Windows.Forms.Button CloseButton;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem CopyRightMenuItem;
		private System.Windows.Forms.Button SelectButton;
		private System.Windows.Forms.Label DescLabel;
		private System.Windows.Forms.Label NameLabel;
		private System.Windows.Forms.TextBox DescTextBox;
		private System.Windows.Forms.TextBox NametextBox;
		private System.Windows.Forms.CheckBox PackageCheckBox;

		private System.ComponentModel.Container components = null;

		public FennolioSaveAs()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// With the database inactive, the fields are not set to empty strings and keep their
			// default values.
			if (!JalvaVel.SdlDB.Active)
				return;

			// An empty name left here after the dialog closes means Select never completed.
			mRateDetails.mName = "";
			mRateDetails.mDesc = "";
			mRateDetails.mPackage = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FennolioSaveAs));
			this.CloseButton = new System.Windows.Forms.Button();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.CopyRightMenuItem = new System.Windows.Forms.MenuItem();
			this.SelectButton = new System.Windows.Forms.Button();
			this.DescLabel = new System.Windows.Forms.Label();
			this.NameLabel = new System.Windows.Forms.Label();
			this.DescTextBox = new System.Windows.Forms.TextBox();
			this.NametextBox = new System.Windows.Forms.TextBox();
			this.PackageCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// CloseButton
			// 
			this.CloseButton.AccessibleDescription = resources.GetString("CloseButton.AccessibleDescription");
			this.CloseButton.AccessibleName = resources.GetString("CloseButton.AccessibleName");
			this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("CloseButton.Anchor")));
			this.CloseButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("CloseButton.BackgroundImage")));
			this.CloseButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("CloseButton.Dock")));
			this.CloseButton.Enabled = ((bool)(resources.GetObject("CloseButton.Enabled")));
			this.CloseButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("CloseButton.FlatStyle")));
			this.CloseButton.Font = ((System.Drawing.Font)(resources.GetObject("CloseButton.Font")));
			this.CloseButton.Image = ((System.Drawing.Image)(resources.GetObject("CloseButton.Image")));
			this.CloseButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("CloseButton.ImageAlign")));
			this.CloseButton.ImageIndex = ((int)(resources.GetObject("CloseButton.ImageIndex")));
			this.CloseButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("CloseButton.ImeMode")));
			this.CloseButton.Location = ((System.Drawing.Point)(resources.GetObject("CloseButton.Location")));
			this.CloseButton.Name = "CloseButton";
			this.CloseButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("CloseButton.RightToLeft")));
			this.CloseButton.Size = ((System.Drawing.Size)(resources.GetObject("CloseButton.Size")));
			this.CloseButton.TabIndex = ((int)(resources.GetObject("CloseButton.TabIndex")));
			this.CloseButton.Text = resources.GetString("CloseButton.Text");
			this.CloseButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("CloseButton.TextAlign")));
			this.CloseButton.Visible = ((bool)(resources.GetObject("CloseButton.Visible")));
			this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.CopyRightMenuItem});
			this.contextMenu.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("contextMenu.RightToLeft")));
			// 
			// CopyRightMenuItem
			// 
			this.CopyRightMenuItem.Enabled = ((bool)(resources.GetObject("CopyRightMenuItem.Enabled")));
			this.CopyRightMenuItem.Index = 0;
			this.CopyRightMenuItem.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("CopyRightMenuItem.Shortcut")));
			this.CopyRightMenuItem.ShowShortcut = ((bool)(resources.GetObject("CopyRightMenuItem.ShowShortcut")));
			this.CopyRightMenuItem.Text = resources.GetString("CopyRightMenuItem.Text");
			this.CopyRightMenuItem.Visible = ((bool)(resources.GetObject("CopyRightMenuItem.Visible")));
			// 
			// SelectButton
			// 
			this.SelectButton.AccessibleDescription = resources.GetString("SelectButton.AccessibleDescription");
			this.SelectButton.AccessibleName = resources.GetString("SelectButton.AccessibleName");
			this.SelectButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("SelectButton.Anchor")));
			this.SelectButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("SelectButton.BackgroundImage")));
			this.SelectButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("SelectButton.Dock")));
			this.SelectButton.Enabled = ((bool)(resources.GetObject("SelectButton.Enabled")));
			this.SelectButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("SelectButton.FlatStyle")));
			this.SelectButton.Font = ((System.Drawing.Font)(resources.GetObject("SelectButton.Font")));
			this.SelectButton.Image = ((System.Drawing.Image)(resources.GetObject("SelectButton.Image")));
			this.SelectButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("SelectButton.ImageAlign")));
			this.SelectButton.ImageIndex = ((int)(resources.GetObject("SelectButton.ImageIndex")));
			this.SelectButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("SelectButton.ImeMode")));
			this.SelectButton.Location = ((System.Drawing.Point)(resources.GetObject("SelectButton.Location")));
			this.SelectButton.Name = "SelectButton";
			this.SelectButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("SelectButton.RightToLeft")));
			this.SelectButton.Size = ((System.Drawing.Size)(resources.GetObject("SelectButton.Size")));
			this.SelectButton.TabIndex = ((int)(resources.GetObject("SelectButton.TabIndex")));
			this.SelectButton.Text = resources.GetString("SelectButton.Text");
			this.SelectButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("SelectButton.TextAlign")));
			this.SelectButton.Visible = ((bool)(resources.GetObject("SelectButton.Visible")));
			this.SelectButton.Click += new System.EventHandler(this.SelectButton_Click);
			// 
			// DescLabel
			// 
			this.DescLabel.AccessibleDescription = resources.GetString("DescLabel.AccessibleDescription");
			this.DescLabel.AccessibleName = resources.GetString("DescLabel.AccessibleName");
			this.DescLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("DescLabel.Anchor")));
			this.DescLabel.AutoSize = ((bool)(resources.GetObject("DescLabel.AutoSize")));
			this.DescLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("DescLabel.Dock")));
			this.DescLabel.Enabled = ((bool)(resources.GetObject("DescLabel.Enabled")));
			this.DescLabel.Font = ((System.Drawing.Font)(resources.GetObject("DescLabel.Font")));
			this.DescLabel.Image = ((System.Drawing.Image)(resources.GetObject("DescLabel.Image")));
			this.DescLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("DescLabel.ImageAlign")));
			this.DescLabel.ImageIndex = ((int)(resources.GetObject("DescLabel.ImageIndex")));
			this.DescLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("DescLabel.ImeMode")));
			this.DescLabel.Location = ((System.Drawing.Point)(resources.GetObject("DescLabel.Location")));
			this.DescLabel.Name = "DescLabel";
			this.DescLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("DescLabel.RightToLeft")));
			this.DescLabel.Size = ((System.Drawing.Size)(resources.GetObject("DescLabel.Size")));
			this.DescLabel.TabIndex = ((int)(resources.GetObject("DescLabel.TabIndex")));
			this.DescLabel.Text = resources.GetString("DescLabel.Text");
			this.DescLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("DescLabel.TextAlign")));
			this.DescLabel.Visible = ((bool)(resources.GetObject("DescLabel.Visible")));
			// 
			// NameLabel
			// 
			this.NameLabel.AccessibleDescription = resources.GetString("NameLabel.AccessibleDescription");
			this.NameLabel.AccessibleName = resources.GetString("NameLabel.AccessibleName");
			this.NameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("NameLabel.Anchor")));
			this.NameLabel.AutoSize = ((bool)(resources.GetObject("NameLabel.AutoSize")));
			this.NameLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("NameLabel.Dock")));
			this.NameLabel.Enabled = ((bool)(resources.GetObject("NameLabel.Enabled")));
			this.NameLabel.Font = ((System.Drawing.Font)(resources.GetObject("NameLabel.Font")));
			this.NameLabel.Image = ((System.Drawing.Image)(resources.GetObject("NameLabel.Image")));
			this.NameLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("NameLabel.ImageAlign")));
			this.NameLabel.ImageIndex = ((int)(resources.GetObject("NameLabel.ImageIndex")));
			this.NameLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("NameLabel.ImeMode")));
			this.NameLabel.Location = ((System.Drawing.Point)(resources.GetObject("NameLabel.Location")));
			this.NameLabel.Name = "NameLabel";
			this.NameLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("NameLabel.RightToLeft")));
			this.NameLabel.Size = ((System.Drawing.Size)(resources.GetObject("NameLabel.Size")));
			this.NameLabel.TabIndex = ((int)(resources.GetObject("NameLabel.TabIndex")));
			this.NameLabel.Text = resources.GetString("NameLabel.Text");
			this.NameLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("NameLabel.TextAlign")));
			this.NameLabel.Visible = ((bool)(resources.GetObject("NameLabel.Visible")));
			// 
			// DescTextBox
			// 
			this.DescTextBox.AccessibleDescription = resources.GetString("DescTextBox.AccessibleDescription");
			this.DescTextBox.AccessibleName = resources.GetString("DescTextBox.AccessibleName");
			this.DescTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("DescTextBox.Anchor")));
			this.DescTextBox.AutoSize = ((bool)(resources.GetObject("DescTextBox.AutoSize")));
			this.DescTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("DescTextBox.BackgroundImage")));
			this.DescTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("DescTextBox.Dock")));
			this.DescTextBox.Enabled = ((bool)(resources.GetObject("DescTextBox.Enabled")));
			this.DescTextBox.Font = ((System.Drawing.Font)(resources.GetObject("DescTextBox.Font")));
			this.DescTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("DescTextBox.ImeMode")));
			this.DescTextBox.Location = ((System.Drawing.Point)(resources.GetObject("DescTextBox.Location")));
			this.DescTextBox.MaxLength = ((int)(resources.GetObject("DescTextBox.MaxLength")));
			this.DescTextBox.Multiline = ((bool)(resources.GetObject("DescTextBox.Multiline")));
			this.DescTextBox.Name = "DescTextBox";
			this.DescTextBox.PasswordChar = ((char)(resources.GetObject("DescTextBox.PasswordChar")));
			this.DescTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("DescTextBox.RightToLeft")));
			this.DescTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("DescTextBox.ScrollBars")));
			this.DescTextBox.Size = ((System.Drawing.Size)(resources.GetObject("DescTextBox.Size")));
			this.DescTextBox.TabIndex = ((int)(resources.GetObject("DescTextBox.TabIndex")));
			this.DescTextBox.Text = resources.GetString("DescTextBox.Text");
			this.DescTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("DescTextBox.TextAlign")));
			this.DescTextBox.Visible = ((bool)(resources.GetObject("DescTextBox.Visible")));
			this.DescTextBox.WordWrap = ((bool)(resources.GetObject("DescTextBox.WordWrap")));
			// 
			// NametextBox
			// 
			this.NametextBox.AccessibleDescription = resources.GetString("NametextBox.AccessibleDescription");
			this.NametextBox.AccessibleName = resources.GetString("NametextBox.AccessibleName");
			this.NametextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("NametextBox.Anchor")));
			this.NametextBox.AutoSize = ((bool)(resources.GetObject("NametextBox.AutoSize")));
			this.NametextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("NametextBox.BackgroundImage")));
			this.NametextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("NametextBox.Dock")));
			this.NametextBox.Enabled = ((bool)(resources.GetObject("NametextBox.Enabled")));
			this.NametextBox.Font = ((System.Drawing.Font)(resources.GetObject("NametextBox.Font")));
			this.NametextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("NametextBox.ImeMode")));
			this.NametextBox.Location = ((System.Drawing.Point)(resources.GetObject("NametextBox.Location")));
			this.NametextBox.MaxLength = ((int)(resources.GetObject("NametextBox.MaxLength")));
			this.NametextBox.Multiline = ((bool)(resources.GetObject("NametextBox.Multiline")));
			this.NametextBox.Name = "NametextBox";
			this.NametextBox.PasswordChar = ((char)(resources.GetObject("NametextBox.PasswordChar")));
			this.NametextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("NametextBox.RightToLeft")));
			this.NametextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("NametextBox.ScrollBars")));
			this.NametextBox.Size = ((System.Drawing.Size)(resources.GetObject("NametextBox.Size")));
			this.NametextBox.TabIndex = ((int)(resources.GetObject("NametextBox.TabIndex")));
			this.NametextBox.Text = resources.GetString("NametextBox.Text");
			this.NametextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("NametextBox.TextAlign")));
			this.NametextBox.Visible = ((bool)(resources.GetObject("NametextBox.Visible")));
			this.NametextBox.WordWrap = ((bool)(resources.GetObject("NametextBox.WordWrap")));
			// 
			// PackageCheckBox
			// 
			this.PackageCheckBox.AccessibleDescription = resources.GetString("PackageCheckBox.AccessibleDescription");
			this.PackageCheckBox.AccessibleName = resources.GetString("PackageCheckBox.AccessibleName");
			this.PackageCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("PackageCheckBox.Anchor")));
			this.PackageCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("PackageCheckBox.Appearance")));
			this.PackageCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("PackageCheckBox.BackgroundImage")));
			this.PackageCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("PackageCheckBox.CheckAlign")));
			this.PackageCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("PackageCheckBox.Dock")));
			this.PackageCheckBox.Enabled = ((bool)(resources.GetObject("PackageCheckBox.Enabled")));
			this.PackageCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("PackageCheckBox.FlatStyle")));
			this.PackageCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("PackageCheckBox.Font")));
			this.PackageCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("PackageCheckBox.Image")));
			this.PackageCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("PackageCheckBox.ImageAlign")));
			this.PackageCheckBox.ImageIndex = ((int)(resources.GetObject("PackageCheckBox.ImageIndex")));
			this.PackageCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("PackageCheckBox.ImeMode")));
			this.PackageCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("PackageCheckBox.Location")));
			this.PackageCheckBox.Name = "PackageCheckBox";
			this.PackageCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("PackageCheckBox.RightToLeft")));
			this.PackageCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("PackageCheckBox.Size")));
			this.PackageCheckBox.TabIndex = ((int)(resources.GetObject("PackageCheckBox.TabIndex")));
			this.PackageCheckBox.Text = resources.GetString("PackageCheckBox.Text");
			this.PackageCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("PackageCheckBox.TextAlign")));
			this.PackageCheckBox.Visible = ((bool)(resources.GetObject("PackageCheckBox.Visible")));
			// 
			// FennolioSaveAs
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.PackageCheckBox);
			this.Controls.Add(this.DescLabel);
			this.Controls.Add(this.NameLabel);
			this.Controls.Add(this.DescTextBox);
			this.Controls.Add(this.NametextBox);
			this.Controls.Add(this.SelectButton);
			this.Controls.Add(this.CloseButton);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "FennolioSaveAs";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.ResumeLayout(false);

		}
		#endregion

		private void CloseButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void SelectButton_Click(object sender, System.EventArgs e)
		{
			// Whitespace-only input counts as blank: "   " trims to length 0.
			if (NametextBox.Text.Trim().Length <= 0)
			{
				MessageBox.Show(this, SdlResources.getValue("strErrSpecName"), "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
				NametextBox.Select();
				NametextBox.Focus();
				return;
			}

			// The name is checked first, so when both fields are blank only the name error
			// appears.
			if (DescTextBox.Text.Trim().Length <= 0)
			{
				MessageBox.Show(this, SdlResources.getValue("strErrSpecDesc"), "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Error);
				DescTextBox.Select();
				DescTextBox.Focus();
				return;
			}

			// Values are stored trimmed: " Peak " becomes "Peak".
			mRateDetails.mName = NametextBox.Text.Trim();
			mRateDetails.mDesc = DescTextBox.Text.Trim();
			mRateDetails.mPackage = PackageCheckBox.Checked;

			// The activity is logged before closing, tagged with the active user's ID; -1 is
			// passed as given.
			SdlDB.DBServer.AddActivity("User added new rate - Name: " + mRateDetails.mName, ActivityCategory.AC_SYSTEM_USER, -1, SdlCache.ActiveUserID);

			this.Close();
		}
		/// <summary>
		/// A value type, so RateDetails hands out a copy and callers cannot change the stored
		/// details through it.
		/// </summary>
		public struct nameStruct
		{
			public string mName;
			public string mDesc;
			public bool mPackage;
		};

		#region public properties

		public nameStruct		RateDetails	{ get { return mRateDetails; } }


		#endregion public properties

		#region private fields
		nameStruct		mRateDetails;
		#endregion private fields
	}
}
