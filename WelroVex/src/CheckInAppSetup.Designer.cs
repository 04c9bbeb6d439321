namespace WelroVex
{
    partial class CheckInAppSetup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.IndemnityRichTextBox = new System.Windows.Forms.RichTextBox();
            this.IndemnityLabel = new System.Windows.Forms.Label();
            this.GuestRegFormGroupBox = new System.Windows.Forms.GroupBox();
            this.tickAllGuestRegistrationFormButton = new System.Windows.Forms.Button();
            this.unTickAllGuestRegistrationFormButton = new System.Windows.Forms.Button();
            this.guestRegFormDataGridView = new System.Windows.Forms.DataGridView();
            this.FennolioOkCancel = new WelroVex.FennolioOkCancel();
            this.checkBoxIgnoreDates = new System.Windows.Forms.CheckBox();
            this.PersonalAuthRichTextBox = new System.Windows.Forms.RichTextBox();
            this.PersonalInfoAuthLbl = new System.Windows.Forms.Label();
            this.MarketingAuthRichTextBox = new System.Windows.Forms.RichTextBox();
            this.MarketingMaterialAuthLbl = new System.Windows.Forms.Label();
            this.GuestRegFormGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.guestRegFormDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // IndemnityRichTextBox
            // 
            this.IndemnityRichTextBox.Location = new System.Drawing.Point(14, 466);
            this.IndemnityRichTextBox.Name = "IndemnityRichTextBox";
            this.IndemnityRichTextBox.Size = new System.Drawing.Size(601, 60);
            this.IndemnityRichTextBox.TabIndex = 47;
            this.IndemnityRichTextBox.Text = "";
            // 
            // IndemnityLabel
            // 
            this.IndemnityLabel.AutoSize = true;
            this.IndemnityLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.IndemnityLabel.Location = new System.Drawing.Point(14, 450);
            this.IndemnityLabel.Name = "IndemnityLabel";
            this.IndemnityLabel.Size = new System.Drawing.Size(85, 13);
            this.IndemnityLabel.TabIndex = 46;
            this.IndemnityLabel.Text = "Indemnity Text : ";
            // 
            // GuestRegFormGroupBox
            // 
            this.GuestRegFormGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.GuestRegFormGroupBox.Controls.Add(this.tickAllGuestRegistrationFormButton);
            this.GuestRegFormGroupBox.Controls.Add(this.unTickAllGuestRegistrationFormButton);
            this.GuestRegFormGroupBox.Controls.Add(this.guestRegFormDataGridView);
            this.GuestRegFormGroupBox.Location = new System.Drawing.Point(149, 12);
            this.GuestRegFormGroupBox.Name = "GuestRegFormGroupBox";
            this.GuestRegFormGroupBox.Size = new System.Drawing.Size(336, 434);
            this.GuestRegFormGroupBox.TabIndex = 45;
            this.GuestRegFormGroupBox.TabStop = false;
            this.GuestRegFormGroupBox.Text = "Set Field Properties For Check In App";
            // 
            // tickAllGuestRegistrationFormButton
            // 
            this.tickAllGuestRegistrationFormButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tickAllGuestRegistrationFormButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.tickAllGuestRegistrationFormButton.Location = new System.Drawing.Point(157, 405);
            this.tickAllGuestRegistrationFormButton.Name = "tickAllGuestRegistrationFormButton";
            this.tickAllGuestRegistrationFormButton.Size = new System.Drawing.Size(75, 23);
            this.tickAllGuestRegistrationFormButton.TabIndex = 2;
            this.tickAllGuestRegistrationFormButton.Text = "Tick All";
            this.tickAllGuestRegistrationFormButton.UseVisualStyleBackColor = true;
            this.tickAllGuestRegistrationFormButton.Click += new System.EventHandler(this.tickAllGuestRegistrationFormButton_Click);
            // 
            // unTickAllGuestRegistrationFormButton
            // 
            this.unTickAllGuestRegistrationFormButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.unTickAllGuestRegistrationFormButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.unTickAllGuestRegistrationFormButton.Location = new System.Drawing.Point(238, 405);
            this.unTickAllGuestRegistrationFormButton.Name = "unTickAllGuestRegistrationFormButton";
            this.unTickAllGuestRegistrationFormButton.Size = new System.Drawing.Size(75, 23);
            this.unTickAllGuestRegistrationFormButton.TabIndex = 1;
            this.unTickAllGuestRegistrationFormButton.Text = "Un-tick All";
            this.unTickAllGuestRegistrationFormButton.UseVisualStyleBackColor = true;
            this.unTickAllGuestRegistrationFormButton.Click += new System.EventHandler(this.unTickAllGuestRegistrationFormButton_Click);
            // 
            // guestRegFormDataGridView
            // 
            this.guestRegFormDataGridView.AllowUserToAddRows = false;
            this.guestRegFormDataGridView.AllowUserToDeleteRows = false;
            this.guestRegFormDataGridView.AllowUserToResizeColumns = false;
            this.guestRegFormDataGridView.AllowUserToResizeRows = false;
            this.guestRegFormDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.guestRegFormDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.guestRegFormDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.guestRegFormDataGridView.GridColor = System.Drawing.SystemColors.Window;
            this.guestRegFormDataGridView.Location = new System.Drawing.Point(25, 20);
            this.guestRegFormDataGridView.MultiSelect = false;
            this.guestRegFormDataGridView.Name = "guestRegFormDataGridView";
            this.guestRegFormDataGridView.RowHeadersVisible = false;
            this.guestRegFormDataGridView.Size = new System.Drawing.Size(288, 379);
            this.guestRegFormDataGridView.TabIndex = 0;
            this.guestRegFormDataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.guestRegFormDataGridView_CellContentClick);
            this.guestRegFormDataGridView.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.guestRegFormDataGridView_CellContentDoubleClick);
            // 
            // FennolioOkCancel
            // 
            this.FennolioOkCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FennolioOkCancel.Changed = false;
            this.FennolioOkCancel.Location = new System.Drawing.Point(445, 700);
            this.FennolioOkCancel.Name = "FennolioOkCancel";
            this.FennolioOkCancel.Size = new System.Drawing.Size(170, 25);
            this.FennolioOkCancel.TabIndex = 4;
            // 
            // checkBoxIgnoreDates
            // 
            this.checkBoxIgnoreDates.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxIgnoreDates.AutoSize = true;
            this.checkBoxIgnoreDates.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.checkBoxIgnoreDates.Location = new System.Drawing.Point(12, 702);
            this.checkBoxIgnoreDates.Name = "checkBoxIgnoreDates";
            this.checkBoxIgnoreDates.Size = new System.Drawing.Size(120, 17);
            this.checkBoxIgnoreDates.TabIndex = 48;
            this.checkBoxIgnoreDates.Text = "Ignore Arrival Date  ";
            this.checkBoxIgnoreDates.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxIgnoreDates.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            this.checkBoxIgnoreDates.UseVisualStyleBackColor = true;
            // 
            // PersonalAuthRichTextBox
            // 
            this.PersonalAuthRichTextBox.Location = new System.Drawing.Point(12, 554);
            this.PersonalAuthRichTextBox.Name = "PersonalAuthRichTextBox";
            this.PersonalAuthRichTextBox.Size = new System.Drawing.Size(603, 60);
            this.PersonalAuthRichTextBox.TabIndex = 50;
            this.PersonalAuthRichTextBox.Text = "";
            // 
            // PersonalInfoAuthLbl
            // 
            this.PersonalInfoAuthLbl.AutoSize = true;
            this.PersonalInfoAuthLbl.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.PersonalInfoAuthLbl.Location = new System.Drawing.Point(8, 538);
            this.PersonalInfoAuthLbl.Name = "PersonalInfoAuthLbl";
            this.PersonalInfoAuthLbl.Size = new System.Drawing.Size(197, 13);
            this.PersonalInfoAuthLbl.TabIndex = 49;
            this.PersonalInfoAuthLbl.Text = "Personal Information Authorisation Text :";
            // 
            // MarketingAuthRichTextBox
            // 
            this.MarketingAuthRichTextBox.Location = new System.Drawing.Point(12, 636);
            this.MarketingAuthRichTextBox.Name = "MarketingAuthRichTextBox";
            this.MarketingAuthRichTextBox.Size = new System.Drawing.Size(603, 60);
            this.MarketingAuthRichTextBox.TabIndex = 52;
            this.MarketingAuthRichTextBox.Text = "";
            // 
            // MarketingMaterialAuthLbl
            // 
            this.MarketingMaterialAuthLbl.AutoSize = true;
            this.MarketingMaterialAuthLbl.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.MarketingMaterialAuthLbl.Location = new System.Drawing.Point(8, 620);
            this.MarketingMaterialAuthLbl.Name = "MarketingMaterialAuthLbl";
            this.MarketingMaterialAuthLbl.Size = new System.Drawing.Size(193, 13);
            this.MarketingMaterialAuthLbl.TabIndex = 51;
            this.MarketingMaterialAuthLbl.Text = "Marketing Materials Authorisation Text :";
            // 
            // CheckInAppSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(627, 750);
            this.Controls.Add(this.MarketingAuthRichTextBox);
            this.Controls.Add(this.MarketingMaterialAuthLbl);
            this.Controls.Add(this.PersonalAuthRichTextBox);
            this.Controls.Add(this.PersonalInfoAuthLbl);
            this.Controls.Add(this.checkBoxIgnoreDates);
            this.Controls.Add(this.FennolioOkCancel);
            this.Controls.Add(this.IndemnityRichTextBox);
            this.Controls.Add(this.IndemnityLabel);
            this.Controls.Add(this.GuestRegFormGroupBox);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(635, 781);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(635, 615);
            this.Name = "CheckInAppSetup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Check In App Setup";
            this.GuestRegFormGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.guestRegFormDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RichTextBox IndemnityRichTextBox;
        private System.Windows.Forms.Label IndemnityLabel;
        private System.Windows.Forms.GroupBox GuestRegFormGroupBox;
        private System.Windows.Forms.Button tickAllGuestRegistrationFormButton;
        private System.Windows.Forms.Button unTickAllGuestRegistrationFormButton;
        private System.Windows.Forms.DataGridView guestRegFormDataGridView;
        private FennolioOkCancel FennolioOkCancel;
        private System.Windows.Forms.CheckBox checkBoxIgnoreDates;
        private System.Windows.Forms.RichTextBox PersonalAuthRichTextBox;
        private System.Windows.Forms.Label PersonalInfoAuthLbl;
        private System.Windows.Forms.RichTextBox MarketingAuthRichTextBox;
        private System.Windows.Forms.Label MarketingMaterialAuthLbl;
    }
}
