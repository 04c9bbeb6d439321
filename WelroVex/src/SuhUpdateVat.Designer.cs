using System.Drawing;
using System.Windows.Forms;

namespace WelroVex
{
    partial class SuhUpdateVat
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label EffectiveDateLabel;
        private TextBox textBoxNewTaxPercentage;
        private Label labelNewTaxPercentage;
        private DateTimePicker datePickerEffectiveDate;
        private Button buttonUpdateTaxPercentages;
        private Button buttonClose;
        private Label labelOldTaxPercentage;
        private TextBox textBoxOldTaxPercentage;
        private Label labelOldLongTaxPercentage;
        private TextBox textBoxOldLongTaxPercentage;
        private Label labelNewLongTaxPercentage;
        private TextBox textBoxNewLongTaxPercentage;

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
            this.EffectiveDateLabel = new System.Windows.Forms.Label();
            this.textBoxNewTaxPercentage = new System.Windows.Forms.TextBox();
            this.labelNewTaxPercentage = new System.Windows.Forms.Label();
            this.datePickerEffectiveDate = new System.Windows.Forms.DateTimePicker();
            this.buttonUpdateTaxPercentages = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelOldTaxPercentage = new System.Windows.Forms.Label();
            this.textBoxOldTaxPercentage = new System.Windows.Forms.TextBox();
            this.labelOldLongTaxPercentage = new System.Windows.Forms.Label();
            this.textBoxOldLongTaxPercentage = new System.Windows.Forms.TextBox();
            this.labelNewLongTaxPercentage = new System.Windows.Forms.Label();
            this.textBoxNewLongTaxPercentage = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // EffectiveDateLabel
            // 
            this.EffectiveDateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.EffectiveDateLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.EffectiveDateLabel.Location = new System.Drawing.Point(73, 14);
            this.EffectiveDateLabel.Name = "EffectiveDateLabel";
            this.EffectiveDateLabel.Size = new System.Drawing.Size(99, 20);
            this.EffectiveDateLabel.TabIndex = 11;
            this.EffectiveDateLabel.Text = "Effective Date :";
            this.EffectiveDateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxNewTaxPercentage
            // 
            this.textBoxNewTaxPercentage.Location = new System.Drawing.Point(178, 66);
            this.textBoxNewTaxPercentage.Name = "textBoxNewTaxPercentage";
            this.textBoxNewTaxPercentage.Size = new System.Drawing.Size(145, 20);
            this.textBoxNewTaxPercentage.TabIndex = 10;
            // 
            // labelNewTaxPercentage
            // 
            this.labelNewTaxPercentage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelNewTaxPercentage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelNewTaxPercentage.Location = new System.Drawing.Point(36, 64);
            this.labelNewTaxPercentage.Name = "labelNewTaxPercentage";
            this.labelNewTaxPercentage.Size = new System.Drawing.Size(136, 20);
            this.labelNewTaxPercentage.TabIndex = 12;
            this.labelNewTaxPercentage.Text = "New Tax Percentage :";
            this.labelNewTaxPercentage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // datePickerEffectiveDate
            // 
            this.datePickerEffectiveDate.Location = new System.Drawing.Point(179, 14);
            this.datePickerEffectiveDate.Name = "datePickerEffectiveDate";
            this.datePickerEffectiveDate.Size = new System.Drawing.Size(145, 20);
            this.datePickerEffectiveDate.TabIndex = 13;
            // 
            // buttonUpdateTaxPercentages
            // 
            this.buttonUpdateTaxPercentages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUpdateTaxPercentages.Enabled = true;
            this.buttonUpdateTaxPercentages.Location = new System.Drawing.Point(152, 153);
            this.buttonUpdateTaxPercentages.Name = "buttonUpdateTaxPercentages";
            this.buttonUpdateTaxPercentages.Size = new System.Drawing.Size(86, 25);
            this.buttonUpdateTaxPercentages.TabIndex = 14;
            this.buttonUpdateTaxPercentages.Text = "Update";
            this.buttonUpdateTaxPercentages.UseVisualStyleBackColor = true;
            this.buttonUpdateTaxPercentages.Click += new System.EventHandler(this.buttonUpdateTaxPercentages_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(244, 153);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(80, 25);
            this.buttonClose.TabIndex = 15;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // labelOldTaxPercentage
            // 
            this.labelOldTaxPercentage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelOldTaxPercentage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelOldTaxPercentage.Location = new System.Drawing.Point(40, 37);
            this.labelOldTaxPercentage.Name = "labelOldTaxPercentage";
            this.labelOldTaxPercentage.Size = new System.Drawing.Size(132, 20);
            this.labelOldTaxPercentage.TabIndex = 17;
            this.labelOldTaxPercentage.Text = "Old Tax Percentage :";
            this.labelOldTaxPercentage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxOldTaxPercentage
            // 
            this.textBoxOldTaxPercentage.Location = new System.Drawing.Point(178, 40);
            this.textBoxOldTaxPercentage.Name = "textBoxOldTaxPercentage";
            this.textBoxOldTaxPercentage.Size = new System.Drawing.Size(145, 20);
            this.textBoxOldTaxPercentage.TabIndex = 16;
            // 
            // labelOldLongTaxPercentage
            // 
            this.labelOldLongTaxPercentage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelOldLongTaxPercentage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelOldLongTaxPercentage.Location = new System.Drawing.Point(9, 91);
            this.labelOldLongTaxPercentage.Name = "labelOldLongTaxPercentage";
            this.labelOldLongTaxPercentage.Size = new System.Drawing.Size(163, 20);
            this.labelOldLongTaxPercentage.TabIndex = 21;
            this.labelOldLongTaxPercentage.Text = "Old Rule Tax Percentage :";
            this.labelOldLongTaxPercentage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxOldLongTaxPercentage
            // 
            this.textBoxOldLongTaxPercentage.Location = new System.Drawing.Point(178, 93);
            this.textBoxOldLongTaxPercentage.Name = "textBoxOldLongTaxPercentage";
            this.textBoxOldLongTaxPercentage.Size = new System.Drawing.Size(145, 20);
            this.textBoxOldLongTaxPercentage.TabIndex = 20;
            // 
            // labelNewLongTaxPercentage
            // 
            this.labelNewLongTaxPercentage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelNewLongTaxPercentage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelNewLongTaxPercentage.Location = new System.Drawing.Point(6, 116);
            this.labelNewLongTaxPercentage.Name = "labelNewLongTaxPercentage";
            this.labelNewLongTaxPercentage.Size = new System.Drawing.Size(166, 20);
            this.labelNewLongTaxPercentage.TabIndex = 19;
            this.labelNewLongTaxPercentage.Text = "New Rule Tax Percentage :";
            this.labelNewLongTaxPercentage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxNewLongTaxPercentage
            // 
            this.textBoxNewLongTaxPercentage.Location = new System.Drawing.Point(178, 119);
            this.textBoxNewLongTaxPercentage.Name = "textBoxNewLongTaxPercentage";
            this.textBoxNewLongTaxPercentage.Size = new System.Drawing.Size(145, 20);
            this.textBoxNewLongTaxPercentage.TabIndex = 18;
            // 
            // SuhUpdateVat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(351, 190);
            this.Controls.Add(this.labelOldLongTaxPercentage);
            this.Controls.Add(this.textBoxOldLongTaxPercentage);
            this.Controls.Add(this.labelNewLongTaxPercentage);
            this.Controls.Add(this.textBoxNewLongTaxPercentage);
            this.Controls.Add(this.labelOldTaxPercentage);
            this.Controls.Add(this.textBoxOldTaxPercentage);
            this.Controls.Add(this.buttonUpdateTaxPercentages);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.datePickerEffectiveDate);
            this.Controls.Add(this.labelNewTaxPercentage);
            this.Controls.Add(this.EffectiveDateLabel);
            this.Controls.Add(this.textBoxNewTaxPercentage);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(359, 221);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(359, 221);
            this.Name = "SuhUpdateVat";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Update Vat";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
