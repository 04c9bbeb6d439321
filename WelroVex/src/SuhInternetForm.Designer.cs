namespace WelroVex
{
    partial class SuhInternetForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tabControlInternet = new System.Windows.Forms.TabControl();
            this.tabPageChannels = new System.Windows.Forms.TabPage();
            this.tabPageRoomTypes = new System.Windows.Forms.TabPage();
            this.dataGridViewSetupChannels = new System.Windows.Forms.DataGridView();
            this.ChannelID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ChannelName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SelectRate = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.CurrencySymbol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewOwnWebsiteChannel = new System.Windows.Forms.DataGridView();
            this.OwChannelID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OwChannelName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OwSelectRate = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.OwIncludedPriceText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OwCompanyRate = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.OwCompanyIncludedPriceText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OwCurrencySymbol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonRate = new System.Windows.Forms.Button();
            this.buttonRules = new System.Windows.Forms.Button();
            this.listViewRoomTypes = new System.Windows.Forms.ListView();
            this.columnHeaderRoomType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.buttonRoomType = new System.Windows.Forms.Button();
            this.tabControlInternet.SuspendLayout();
            this.tabPageChannels.SuspendLayout();
            this.tabPageRoomTypes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSetupChannels)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewOwnWebsiteChannel)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControlInternet
            // 
            this.tabControlInternet.Controls.Add(this.tabPageChannels);
            this.tabControlInternet.Controls.Add(this.tabPageRoomTypes);
            this.tabControlInternet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlInternet.Location = new System.Drawing.Point(0, 0);
            this.tabControlInternet.Name = "tabControlInternet";
            this.tabControlInternet.SelectedIndex = 0;
            this.tabControlInternet.Size = new System.Drawing.Size(784, 521);
            this.tabControlInternet.TabIndex = 0;
            // 
            // tabPageChannels
            // 
            this.tabPageChannels.Controls.Add(this.dataGridViewSetupChannels);
            this.tabPageChannels.Controls.Add(this.dataGridViewOwnWebsiteChannel);
            this.tabPageChannels.Controls.Add(this.buttonRate);
            this.tabPageChannels.Controls.Add(this.buttonRules);
            this.tabPageChannels.Location = new System.Drawing.Point(4, 22);
            this.tabPageChannels.Name = "tabPageChannels";
            this.tabPageChannels.Size = new System.Drawing.Size(776, 495);
            this.tabPageChannels.TabIndex = 0;
            this.tabPageChannels.Text = "Channels";
            // 
            // dataGridViewSetupChannels
            // 
            this.dataGridViewSetupChannels.AllowUserToAddRows = false;
            this.dataGridViewSetupChannels.AllowUserToDeleteRows = false;
            this.dataGridViewSetupChannels.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewSetupChannels.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ChannelID,
            this.ChannelName,
            this.SelectRate,
            this.CurrencySymbol});
            this.dataGridViewSetupChannels.Location = new System.Drawing.Point(8, 8);
            this.dataGridViewSetupChannels.MultiSelect = false;
            this.dataGridViewSetupChannels.Name = "dataGridViewSetupChannels";
            this.dataGridViewSetupChannels.Size = new System.Drawing.Size(760, 230);
            this.dataGridViewSetupChannels.TabIndex = 0;
            this.dataGridViewSetupChannels.Enter += new System.EventHandler(this.dataGridViewChannels_Enter);
            // 
            // ChannelID
            // 
            this.ChannelID.HeaderText = "ChannelID";
            this.ChannelID.Name = "ChannelID";
            this.ChannelID.Visible = false;
            // 
            // ChannelName
            // 
            this.ChannelName.HeaderText = "Channel";
            this.ChannelName.Name = "ChannelName";
            this.ChannelName.ReadOnly = true;
            this.ChannelName.Width = 250;
            // 
            // SelectRate
            // 
            this.SelectRate.HeaderText = "Rate";
            this.SelectRate.Name = "SelectRate";
            this.SelectRate.Width = 250;
            // 
            // CurrencySymbol
            // 
            this.CurrencySymbol.HeaderText = "Currency";
            this.CurrencySymbol.Name = "CurrencySymbol";
            // 
            // dataGridViewOwnWebsiteChannel
            // 
            this.dataGridViewOwnWebsiteChannel.AllowUserToAddRows = false;
            this.dataGridViewOwnWebsiteChannel.AllowUserToDeleteRows = false;
            this.dataGridViewOwnWebsiteChannel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewOwnWebsiteChannel.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.OwChannelID,
            this.OwChannelName,
            this.OwSelectRate,
            this.OwIncludedPriceText,
            this.OwCompanyRate,
            this.OwCompanyIncludedPriceText,
            this.OwCurrencySymbol});
            this.dataGridViewOwnWebsiteChannel.Location = new System.Drawing.Point(8, 246);
            this.dataGridViewOwnWebsiteChannel.MultiSelect = false;
            this.dataGridViewOwnWebsiteChannel.Name = "dataGridViewOwnWebsiteChannel";
            this.dataGridViewOwnWebsiteChannel.Size = new System.Drawing.Size(760, 206);
            this.dataGridViewOwnWebsiteChannel.TabIndex = 1;
            this.dataGridViewOwnWebsiteChannel.Enter += new System.EventHandler(this.dataGridViewChannels_Enter);
            // 
            // OwChannelID
            // 
            this.OwChannelID.HeaderText = "ChannelID";
            this.OwChannelID.Name = "OwChannelID";
            this.OwChannelID.Visible = false;
            // 
            // OwChannelName
            // 
            this.OwChannelName.HeaderText = "Own Website";
            this.OwChannelName.Name = "OwChannelName";
            this.OwChannelName.ReadOnly = true;
            // 
            // OwSelectRate
            // 
            this.OwSelectRate.HeaderText = "Public Rate";
            this.OwSelectRate.Name = "OwSelectRate";
            this.OwSelectRate.Width = 130;
            // 
            // OwIncludedPriceText
            // 
            this.OwIncludedPriceText.HeaderText = "Included in public rate";
            this.OwIncludedPriceText.Name = "OwIncludedPriceText";
            this.OwIncludedPriceText.Width = 130;
            // 
            // OwCompanyRate
            // 
            this.OwCompanyRate.HeaderText = "Company Rate";
            this.OwCompanyRate.Name = "OwCompanyRate";
            this.OwCompanyRate.Width = 130;
            // 
            // OwCompanyIncludedPriceText
            // 
            this.OwCompanyIncludedPriceText.HeaderText = "Included in company rate";
            this.OwCompanyIncludedPriceText.Name = "OwCompanyIncludedPriceText";
            this.OwCompanyIncludedPriceText.Width = 130;
            // 
            // OwCurrencySymbol
            // 
            this.OwCurrencySymbol.HeaderText = "Currency";
            this.OwCurrencySymbol.Name = "OwCurrencySymbol";
            this.OwCurrencySymbol.Width = 60;
            // 
            // buttonRate
            // 
            this.buttonRate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRate.Location = new System.Drawing.Point(648, 460);
            this.buttonRate.Name = "buttonRate";
            this.buttonRate.Size = new System.Drawing.Size(120, 25);
            this.buttonRate.TabIndex = 3;
            this.buttonRate.Text = "Upload Rates";
            this.buttonRate.UseVisualStyleBackColor = true;
            this.buttonRate.Click += new System.EventHandler(this.buttonRate_Click);
            // 
            // buttonRules
            // 
            this.buttonRules.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRules.Location = new System.Drawing.Point(522, 460);
            this.buttonRules.Name = "buttonRules";
            this.buttonRules.Size = new System.Drawing.Size(120, 25);
            this.buttonRules.TabIndex = 2;
            this.buttonRules.Text = "Uploaded Rules";
            this.buttonRules.UseVisualStyleBackColor = true;
            this.buttonRules.Click += new System.EventHandler(this.buttonRules_Click);
            // 
            // tabPageRoomTypes
            // 
            this.tabPageRoomTypes.Controls.Add(this.listViewRoomTypes);
            this.tabPageRoomTypes.Controls.Add(this.buttonRoomType);
            this.tabPageRoomTypes.Location = new System.Drawing.Point(4, 22);
            this.tabPageRoomTypes.Name = "tabPageRoomTypes";
            this.tabPageRoomTypes.Size = new System.Drawing.Size(776, 495);
            this.tabPageRoomTypes.TabIndex = 1;
            this.tabPageRoomTypes.Text = "Room Types";
            // 
            // listViewRoomTypes
            // 
            this.listViewRoomTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewRoomTypes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderRoomType,
            this.columnHeaderDescription});
            this.listViewRoomTypes.FullRowSelect = true;
            this.listViewRoomTypes.HideSelection = false;
            this.listViewRoomTypes.Location = new System.Drawing.Point(8, 8);
            this.listViewRoomTypes.MultiSelect = false;
            this.listViewRoomTypes.Name = "listViewRoomTypes";
            this.listViewRoomTypes.Size = new System.Drawing.Size(760, 444);
            this.listViewRoomTypes.TabIndex = 0;
            this.listViewRoomTypes.UseCompatibleStateImageBehavior = false;
            this.listViewRoomTypes.View = System.Windows.Forms.View.Details;
            this.listViewRoomTypes.DoubleClick += new System.EventHandler(this.buttonRoomType_Click);
            // 
            // columnHeaderRoomType
            // 
            this.columnHeaderRoomType.Text = "Room Type";
            this.columnHeaderRoomType.Width = 200;
            // 
            // columnHeaderDescription
            // 
            this.columnHeaderDescription.Text = "Description";
            this.columnHeaderDescription.Width = 540;
            // 
            // buttonRoomType
            // 
            this.buttonRoomType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRoomType.Location = new System.Drawing.Point(648, 460);
            this.buttonRoomType.Name = "buttonRoomType";
            this.buttonRoomType.Size = new System.Drawing.Size(120, 25);
            this.buttonRoomType.TabIndex = 1;
            this.buttonRoomType.Text = "Room Setup";
            this.buttonRoomType.UseVisualStyleBackColor = true;
            this.buttonRoomType.Click += new System.EventHandler(this.buttonRoomType_Click);
            // 
            // SuhInternetForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 521);
            this.Controls.Add(this.tabControlInternet);
            this.Name = "SuhInternetForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Internet";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSetupChannels)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewOwnWebsiteChannel)).EndInit();
            this.tabPageChannels.ResumeLayout(false);
            this.tabPageRoomTypes.ResumeLayout(false);
            this.tabControlInternet.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControlInternet;
        private System.Windows.Forms.TabPage tabPageChannels;
        private System.Windows.Forms.TabPage tabPageRoomTypes;
        private System.Windows.Forms.DataGridView dataGridViewSetupChannels;
        private System.Windows.Forms.DataGridViewTextBoxColumn ChannelID;
        private System.Windows.Forms.DataGridViewTextBoxColumn ChannelName;
        private System.Windows.Forms.DataGridViewComboBoxColumn SelectRate;
        private System.Windows.Forms.DataGridViewTextBoxColumn CurrencySymbol;
        private System.Windows.Forms.DataGridView dataGridViewOwnWebsiteChannel;
        private System.Windows.Forms.DataGridViewTextBoxColumn OwChannelID;
        private System.Windows.Forms.DataGridViewTextBoxColumn OwChannelName;
        private System.Windows.Forms.DataGridViewComboBoxColumn OwSelectRate;
        private System.Windows.Forms.DataGridViewTextBoxColumn OwIncludedPriceText;
        private System.Windows.Forms.DataGridViewComboBoxColumn OwCompanyRate;
        private System.Windows.Forms.DataGridViewTextBoxColumn OwCompanyIncludedPriceText;
        private System.Windows.Forms.DataGridViewTextBoxColumn OwCurrencySymbol;
        private System.Windows.Forms.Button buttonRate;
        private System.Windows.Forms.Button buttonRules;
        private System.Windows.Forms.ListView listViewRoomTypes;
        private System.Windows.Forms.ColumnHeader columnHeaderRoomType;
        private System.Windows.Forms.ColumnHeader columnHeaderDescription;
        private System.Windows.Forms.Button buttonRoomType;
    }
}
