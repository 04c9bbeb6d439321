namespace WelroVex
{
    partial class SuhUploadedRules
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
            this.cmbRoomTypes = new System.Windows.Forms.ComboBox();
            this.lblRoomTypes = new System.Windows.Forms.Label();
            this.pnlModifier = new System.Windows.Forms.Panel();
            this.ViewDeletedCheckBox = new System.Windows.Forms.CheckBox();
            this.buttonDeleteAll = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.rateRuleListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.btnClose = new System.Windows.Forms.Button();
            this.pnlModifier.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmbRoomTypes
            // 
            this.cmbRoomTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRoomTypes.FormattingEnabled = true;
            this.cmbRoomTypes.Location = new System.Drawing.Point(12, 26);
            this.cmbRoomTypes.Name = "cmbRoomTypes";
            this.cmbRoomTypes.Size = new System.Drawing.Size(155, 21);
            this.cmbRoomTypes.TabIndex = 1;
            this.cmbRoomTypes.SelectedIndexChanged += new System.EventHandler(this.cmbRoomTypes_SelectedIndexChanged);
            this.cmbRoomTypes.Click += new System.EventHandler(this.cmbRoomTypes_Click);
            // 
            // lblRoomTypes
            // 
            this.lblRoomTypes.AutoSize = true;
            this.lblRoomTypes.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRoomTypes.Location = new System.Drawing.Point(9, 7);
            this.lblRoomTypes.Name = "lblRoomTypes";
            this.lblRoomTypes.Size = new System.Drawing.Size(127, 15);
            this.lblRoomTypes.TabIndex = 0;
            this.lblRoomTypes.Text = "Select Room Type:";
            // 
            // pnlModifier
            // 
            this.pnlModifier.Controls.Add(this.ViewDeletedCheckBox);
            this.pnlModifier.Controls.Add(this.buttonDeleteAll);
            this.pnlModifier.Controls.Add(this.buttonDelete);
            this.pnlModifier.Controls.Add(this.rateRuleListView);
            this.pnlModifier.Controls.Add(this.btnClose);
            this.pnlModifier.Controls.Add(this.cmbRoomTypes);
            this.pnlModifier.Controls.Add(this.lblRoomTypes);
            this.pnlModifier.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlModifier.Location = new System.Drawing.Point(0, 0);
            this.pnlModifier.MaximumSize = new System.Drawing.Size(592, 471);
            this.pnlModifier.MinimumSize = new System.Drawing.Size(592, 471);
            this.pnlModifier.Name = "pnlModifier";
            this.pnlModifier.Size = new System.Drawing.Size(592, 471);
            this.pnlModifier.TabIndex = 6;
            // 
            // ViewDeletedCheckBox
            // 
            this.ViewDeletedCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ViewDeletedCheckBox.AutoSize = true;
            this.ViewDeletedCheckBox.ForeColor = System.Drawing.Color.Red;
            this.ViewDeletedCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ViewDeletedCheckBox.Location = new System.Drawing.Point(272, 440);
            this.ViewDeletedCheckBox.Name = "ViewDeletedCheckBox";
            this.ViewDeletedCheckBox.Size = new System.Drawing.Size(89, 17);
            this.ViewDeletedCheckBox.TabIndex = 7;
            this.ViewDeletedCheckBox.Text = "View Deleted";
            this.ViewDeletedCheckBox.UseVisualStyleBackColor = true;
            this.ViewDeletedCheckBox.CheckedChanged += new System.EventHandler(this.ViewDeletedCheckBox_CheckedChanged);
            // 
            // buttonDeleteAll
            // 
            this.buttonDeleteAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDeleteAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDeleteAll.Location = new System.Drawing.Point(142, 436);
            this.buttonDeleteAll.Name = "buttonDeleteAll";
            this.buttonDeleteAll.Size = new System.Drawing.Size(124, 23);
            this.buttonDeleteAll.TabIndex = 6;
            this.buttonDeleteAll.Text = "Remove all";
            this.buttonDeleteAll.UseVisualStyleBackColor = true;
            this.buttonDeleteAll.Click += new System.EventHandler(this.buttonDeleteAll_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDelete.Location = new System.Drawing.Point(12, 436);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(124, 23);
            this.buttonDelete.TabIndex = 5;
            this.buttonDelete.Text = "Remove selected";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // rateRuleListView
            // 
            this.rateRuleListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader7});
            this.rateRuleListView.FullRowSelect = true;
            this.rateRuleListView.GridLines = true;
            this.rateRuleListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.rateRuleListView.HideSelection = false;
            this.rateRuleListView.Location = new System.Drawing.Point(12, 57);
            this.rateRuleListView.MultiSelect = false;
            this.rateRuleListView.Name = "rateRuleListView";
            this.rateRuleListView.Size = new System.Drawing.Size(568, 373);
            this.rateRuleListView.TabIndex = 2;
            this.rateRuleListView.UseCompatibleStateImageBehavior = false;
            this.rateRuleListView.View = System.Windows.Forms.View.Details;
            this.rateRuleListView.Click += new System.EventHandler(this.rateRuleListView_Click);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Rule";
            this.columnHeader1.Width = 80;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            this.columnHeader2.Width = 70;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "From Date";
            this.columnHeader3.Width = 100;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "To Date";
            this.columnHeader4.Width = 100;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Date Created";
            this.columnHeader5.Width = 100;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Public Rate ID";
            this.columnHeader6.Width = 0;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "CompanyRateID";
            this.columnHeader7.Width = 0;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(505, 436);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // SuhUploadedRules
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 470);
            this.Controls.Add(this.pnlModifier);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(600, 501);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 501);
            this.Name = "SuhUploadedRules";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Uploaded Rules";
            this.pnlModifier.ResumeLayout(false);
            this.pnlModifier.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ComboBox cmbRoomTypes;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblRoomTypes;
        private System.Windows.Forms.Panel pnlModifier;
        private System.Windows.Forms.ListView rateRuleListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.Button buttonDeleteAll;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.CheckBox ViewDeletedCheckBox;
    }
}
