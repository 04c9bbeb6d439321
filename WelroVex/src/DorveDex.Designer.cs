namespace WelroVex
{
    partial class DorveDex
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            richTextBoxReply = new System.Windows.Forms.RichTextBox();
            buttonClose = new System.Windows.Forms.Button();
            buttonReply = new System.Windows.Forms.Button();
            labelReviewerName = new System.Windows.Forms.Label();
            labelDateReceived = new System.Windows.Forms.Label();
            labelReviewHeader = new System.Windows.Forms.Label();
            labelReviewPositive = new System.Windows.Forms.Label();
            labelNegativeComment = new System.Windows.Forms.Label();
            labelReviewScore = new System.Windows.Forms.Label();
            labelCleanScore = new System.Windows.Forms.Label();
            labelFacilitiesScore = new System.Windows.Forms.Label();
            labelLocationScore = new System.Windows.Forms.Label();
            labelServicesScore = new System.Windows.Forms.Label();
            labelStaffScore = new System.Windows.Forms.Label();
            labelValueScore = new System.Windows.Forms.Label();
            groupBoxScoring = new System.Windows.Forms.GroupBox();
            richTextBoxComfort = new System.Windows.Forms.RichTextBox();
            richTextBoxValue = new System.Windows.Forms.RichTextBox();
            richTextBoxStaff = new System.Windows.Forms.RichTextBox();
            richTextBox1Services = new System.Windows.Forms.RichTextBox();
            richTextBoxLocation = new System.Windows.Forms.RichTextBox();
            richTextBoxFacilities = new System.Windows.Forms.RichTextBox();
            richTextBoxClean = new System.Windows.Forms.RichTextBox();
            richTextBoxReview = new System.Windows.Forms.RichTextBox();
            labelComfortScore = new System.Windows.Forms.Label();
            labelReviewerIsGenius = new System.Windows.Forms.Label();
            richTextBoxHeader = new System.Windows.Forms.RichTextBox();
            richTextBoxPositive = new System.Windows.Forms.RichTextBox();
            richTextBoxNegative = new System.Windows.Forms.RichTextBox();
            richTextBoxReviewer = new System.Windows.Forms.RichTextBox();
            richTBRevrIsGenius = new System.Windows.Forms.RichTextBox();
            richTextBoxReceived = new System.Windows.Forms.RichTextBox();
            groupBoxScoring.SuspendLayout();
            SuspendLayout();
            // 
            // richTextBoxReply
            // 
            richTextBoxReply.Location = new System.Drawing.Point(15, 221);
            richTextBoxReply.Name = "richTextBoxReply";
            richTextBoxReply.Size = new System.Drawing.Size(606, 101);
            richTextBoxReply.TabIndex = 2;
            richTextBoxReply.Text = "";
            richTextBoxReply.TextChanged += richTextBoxReply_TextChanged;
            // 
            // buttonClose
            // 
            buttonClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            buttonClose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            buttonClose.Location = new System.Drawing.Point(541, 328);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new System.Drawing.Size(80, 25);
            buttonClose.TabIndex = 1;
            buttonClose.Text = "Close";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += buttonClose_Click;
            // 
            // buttonReply
            // 
            buttonReply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            buttonReply.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            buttonReply.Location = new System.Drawing.Point(455, 328);
            buttonReply.Name = "buttonReply";
            buttonReply.Size = new System.Drawing.Size(80, 25);
            buttonReply.TabIndex = 3;
            buttonReply.Text = "Reply";
            buttonReply.UseVisualStyleBackColor = true;
            buttonReply.Click += buttonReply_Click;
            // 
            // labelReviewerName
            // 
            labelReviewerName.AutoSize = true;
            labelReviewerName.Location = new System.Drawing.Point(12, 9);
            labelReviewerName.Name = "labelReviewerName";
            labelReviewerName.Size = new System.Drawing.Size(58, 13);
            labelReviewerName.TabIndex = 4;
            labelReviewerName.Text = "Reviewer :";
            // 
            // labelDateReceived
            // 
            labelDateReceived.AutoSize = true;
            labelDateReceived.Location = new System.Drawing.Point(12, 57);
            labelDateReceived.Name = "labelDateReceived";
            labelDateReceived.Size = new System.Drawing.Size(59, 13);
            labelDateReceived.TabIndex = 5;
            labelDateReceived.Text = "Received :";
            // 
            // labelReviewHeader
            // 
            labelReviewHeader.AutoSize = true;
            labelReviewHeader.Location = new System.Drawing.Point(12, 81);
            labelReviewHeader.MaximumSize = new System.Drawing.Size(250, 0);
            labelReviewHeader.Name = "labelReviewHeader";
            labelReviewHeader.Size = new System.Drawing.Size(85, 13);
            labelReviewHeader.TabIndex = 6;
            labelReviewHeader.Text = "Review header :";
            // 
            // labelReviewPositive
            // 
            labelReviewPositive.AutoSize = true;
            labelReviewPositive.Location = new System.Drawing.Point(12, 141);
            labelReviewPositive.MaximumSize = new System.Drawing.Size(250, 0);
            labelReviewPositive.Name = "labelReviewPositive";
            labelReviewPositive.Size = new System.Drawing.Size(97, 13);
            labelReviewPositive.TabIndex = 7;
            labelReviewPositive.Text = "Positive Comment :";
            // 
            // labelNegativeComment
            // 
            labelNegativeComment.AutoSize = true;
            labelNegativeComment.Location = new System.Drawing.Point(315, 141);
            labelNegativeComment.MaximumSize = new System.Drawing.Size(250, 0);
            labelNegativeComment.Name = "labelNegativeComment";
            labelNegativeComment.Size = new System.Drawing.Size(103, 13);
            labelNegativeComment.TabIndex = 8;
            labelNegativeComment.Text = "Negative Comment :";
            // 
            // labelReviewScore
            // 
            labelReviewScore.AutoSize = true;
            labelReviewScore.Location = new System.Drawing.Point(11, 16);
            labelReviewScore.Name = "labelReviewScore";
            labelReviewScore.Size = new System.Drawing.Size(49, 13);
            labelReviewScore.TabIndex = 9;
            labelReviewScore.Text = "Review :";
            // 
            // labelCleanScore
            // 
            labelCleanScore.AutoSize = true;
            labelCleanScore.Location = new System.Drawing.Point(20, 40);
            labelCleanScore.Name = "labelCleanScore";
            labelCleanScore.Size = new System.Drawing.Size(40, 13);
            labelCleanScore.TabIndex = 10;
            labelCleanScore.Text = "Clean :";
            // 
            // labelFacilitiesScore
            // 
            labelFacilitiesScore.AutoSize = true;
            labelFacilitiesScore.Location = new System.Drawing.Point(7, 64);
            labelFacilitiesScore.Name = "labelFacilitiesScore";
            labelFacilitiesScore.Size = new System.Drawing.Size(53, 13);
            labelFacilitiesScore.TabIndex = 11;
            labelFacilitiesScore.Text = "Facilities :";
            // 
            // labelLocationScore
            // 
            labelLocationScore.AutoSize = true;
            labelLocationScore.Location = new System.Drawing.Point(6, 88);
            labelLocationScore.Name = "labelLocationScore";
            labelLocationScore.Size = new System.Drawing.Size(54, 13);
            labelLocationScore.TabIndex = 12;
            labelLocationScore.Text = "Location :";
            // 
            // labelServicesScore
            // 
            labelServicesScore.AutoSize = true;
            labelServicesScore.Location = new System.Drawing.Point(163, 16);
            labelServicesScore.Name = "labelServicesScore";
            labelServicesScore.Size = new System.Drawing.Size(54, 13);
            labelServicesScore.TabIndex = 13;
            labelServicesScore.Text = "Services :";
            // 
            // labelStaffScore
            // 
            labelStaffScore.AutoSize = true;
            labelStaffScore.Location = new System.Drawing.Point(182, 40);
            labelStaffScore.Name = "labelStaffScore";
            labelStaffScore.Size = new System.Drawing.Size(35, 13);
            labelStaffScore.TabIndex = 14;
            labelStaffScore.Text = "Staff :";
            // 
            // labelValueScore
            // 
            labelValueScore.AutoSize = true;
            labelValueScore.Location = new System.Drawing.Point(177, 64);
            labelValueScore.Name = "labelValueScore";
            labelValueScore.Size = new System.Drawing.Size(40, 13);
            labelValueScore.TabIndex = 15;
            labelValueScore.Text = "Value :";
            // 
            // groupBoxScoring
            // 
            groupBoxScoring.Controls.Add(richTextBoxComfort);
            groupBoxScoring.Controls.Add(richTextBoxValue);
            groupBoxScoring.Controls.Add(richTextBoxStaff);
            groupBoxScoring.Controls.Add(richTextBox1Services);
            groupBoxScoring.Controls.Add(richTextBoxLocation);
            groupBoxScoring.Controls.Add(richTextBoxFacilities);
            groupBoxScoring.Controls.Add(richTextBoxClean);
            groupBoxScoring.Controls.Add(richTextBoxReview);
            groupBoxScoring.Controls.Add(labelComfortScore);
            groupBoxScoring.Controls.Add(labelReviewScore);
            groupBoxScoring.Controls.Add(labelValueScore);
            groupBoxScoring.Controls.Add(labelCleanScore);
            groupBoxScoring.Controls.Add(labelStaffScore);
            groupBoxScoring.Controls.Add(labelFacilitiesScore);
            groupBoxScoring.Controls.Add(labelServicesScore);
            groupBoxScoring.Controls.Add(labelLocationScore);
            groupBoxScoring.Location = new System.Drawing.Point(318, 9);
            groupBoxScoring.Name = "groupBoxScoring";
            groupBoxScoring.Size = new System.Drawing.Size(303, 114);
            groupBoxScoring.TabIndex = 16;
            groupBoxScoring.TabStop = false;
            groupBoxScoring.Text = "Scoring";
            // 
            // richTextBoxComfort
            // 
            richTextBoxComfort.Enabled = false;
            richTextBoxComfort.Location = new System.Drawing.Point(223, 86);
            richTextBoxComfort.Name = "richTextBoxComfort";
            richTextBoxComfort.Size = new System.Drawing.Size(50, 18);
            richTextBoxComfort.TabIndex = 28;
            richTextBoxComfort.Text = "";
            // 
            // richTextBoxValue
            // 
            richTextBoxValue.Enabled = false;
            richTextBoxValue.Location = new System.Drawing.Point(223, 62);
            richTextBoxValue.Name = "richTextBoxValue";
            richTextBoxValue.Size = new System.Drawing.Size(50, 18);
            richTextBoxValue.TabIndex = 27;
            richTextBoxValue.Text = "";
            // 
            // richTextBoxStaff
            // 
            richTextBoxStaff.Enabled = false;
            richTextBoxStaff.Location = new System.Drawing.Point(223, 38);
            richTextBoxStaff.Name = "richTextBoxStaff";
            richTextBoxStaff.Size = new System.Drawing.Size(50, 18);
            richTextBoxStaff.TabIndex = 26;
            richTextBoxStaff.Text = "";
            // 
            // richTextBox1Services
            // 
            richTextBox1Services.Enabled = false;
            richTextBox1Services.Location = new System.Drawing.Point(223, 14);
            richTextBox1Services.Name = "richTextBox1Services";
            richTextBox1Services.Size = new System.Drawing.Size(50, 18);
            richTextBox1Services.TabIndex = 25;
            richTextBox1Services.Text = "";
            // 
            // richTextBoxLocation
            // 
            richTextBoxLocation.Enabled = false;
            richTextBoxLocation.Location = new System.Drawing.Point(66, 86);
            richTextBoxLocation.Name = "richTextBoxLocation";
            richTextBoxLocation.Size = new System.Drawing.Size(50, 18);
            richTextBoxLocation.TabIndex = 24;
            richTextBoxLocation.Text = "";
            // 
            // richTextBoxFacilities
            // 
            richTextBoxFacilities.Enabled = false;
            richTextBoxFacilities.Location = new System.Drawing.Point(66, 62);
            richTextBoxFacilities.Name = "richTextBoxFacilities";
            richTextBoxFacilities.Size = new System.Drawing.Size(50, 18);
            richTextBoxFacilities.TabIndex = 23;
            richTextBoxFacilities.Text = "";
            // 
            // richTextBoxClean
            // 
            richTextBoxClean.Enabled = false;
            richTextBoxClean.Location = new System.Drawing.Point(66, 38);
            richTextBoxClean.Name = "richTextBoxClean";
            richTextBoxClean.Size = new System.Drawing.Size(50, 18);
            richTextBoxClean.TabIndex = 22;
            richTextBoxClean.Text = "";
            // 
            // richTextBoxReview
            // 
            richTextBoxReview.Enabled = false;
            richTextBoxReview.Location = new System.Drawing.Point(66, 14);
            richTextBoxReview.Name = "richTextBoxReview";
            richTextBoxReview.Size = new System.Drawing.Size(50, 18);
            richTextBoxReview.TabIndex = 21;
            richTextBoxReview.Text = "";
            // 
            // labelComfortScore
            // 
            labelComfortScore.AutoSize = true;
            labelComfortScore.Location = new System.Drawing.Point(168, 88);
            labelComfortScore.Name = "labelComfortScore";
            labelComfortScore.Size = new System.Drawing.Size(49, 13);
            labelComfortScore.TabIndex = 16;
            labelComfortScore.Text = "Comfort :";
            // 
            // labelReviewerIsGenius
            // 
            labelReviewerIsGenius.AutoSize = true;
            labelReviewerIsGenius.Location = new System.Drawing.Point(12, 33);
            labelReviewerIsGenius.Name = "labelReviewerIsGenius";
            labelReviewerIsGenius.Size = new System.Drawing.Size(105, 13);
            labelReviewerIsGenius.TabIndex = 17;
            labelReviewerIsGenius.Text = "Reviewer Is Genius :";
            // 
            // richTextBoxHeader
            // 
            richTextBoxHeader.Location = new System.Drawing.Point(15, 101);
            richTextBoxHeader.Name = "richTextBoxHeader";
            richTextBoxHeader.ReadOnly = true;
            richTextBoxHeader.Size = new System.Drawing.Size(270, 37);
            richTextBoxHeader.TabIndex = 18;
            richTextBoxHeader.Text = "";
            // 
            // richTextBoxPositive
            // 
            richTextBoxPositive.Location = new System.Drawing.Point(15, 158);
            richTextBoxPositive.Name = "richTextBoxPositive";
            richTextBoxPositive.ReadOnly = true;
            richTextBoxPositive.Size = new System.Drawing.Size(270, 57);
            richTextBoxPositive.TabIndex = 19;
            richTextBoxPositive.Text = "";
            // 
            // richTextBoxNegative
            // 
            richTextBoxNegative.Location = new System.Drawing.Point(318, 158);
            richTextBoxNegative.Name = "richTextBoxNegative";
            richTextBoxNegative.ReadOnly = true;
            richTextBoxNegative.Size = new System.Drawing.Size(273, 57);
            richTextBoxNegative.TabIndex = 20;
            richTextBoxNegative.Text = "";
            // 
            // richTextBoxReviewer
            // 
            richTextBoxReviewer.Enabled = false;
            richTextBoxReviewer.Location = new System.Drawing.Point(125, 7);
            richTextBoxReviewer.Name = "richTextBoxReviewer";
            richTextBoxReviewer.Size = new System.Drawing.Size(160, 18);
            richTextBoxReviewer.TabIndex = 22;
            richTextBoxReviewer.Text = "";
            // 
            // richTBRevrIsGenius
            // 
            richTBRevrIsGenius.Enabled = false;
            richTBRevrIsGenius.Location = new System.Drawing.Point(125, 31);
            richTBRevrIsGenius.Name = "richTBRevrIsGenius";
            richTBRevrIsGenius.Size = new System.Drawing.Size(50, 18);
            richTBRevrIsGenius.TabIndex = 23;
            richTBRevrIsGenius.Text = "";
            // 
            // richTextBoxReceived
            // 
            richTextBoxReceived.Enabled = false;
            richTextBoxReceived.Location = new System.Drawing.Point(125, 55);
            richTextBoxReceived.Name = "richTextBoxReceived";
            richTextBoxReceived.Size = new System.Drawing.Size(100, 18);
            richTextBoxReceived.TabIndex = 24;
            richTextBoxReceived.Text = "";
            // 
            // DorveDex
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(633, 365);
            Controls.Add(richTextBoxReceived);
            Controls.Add(richTBRevrIsGenius);
            Controls.Add(richTextBoxReviewer);
            Controls.Add(richTextBoxNegative);
            Controls.Add(richTextBoxPositive);
            Controls.Add(richTextBoxHeader);
            Controls.Add(labelReviewerIsGenius);
            Controls.Add(groupBoxScoring);
            Controls.Add(labelNegativeComment);
            Controls.Add(labelReviewPositive);
            Controls.Add(labelReviewHeader);
            Controls.Add(labelDateReceived);
            Controls.Add(labelReviewerName);
            Controls.Add(buttonReply);
            Controls.Add(buttonClose);
            Controls.Add(richTextBoxReply);
            MaximumSize = new System.Drawing.Size(641, 396);
            MinimumSize = new System.Drawing.Size(641, 396);
            Name = "DorveDex";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Booking.com Review Details";
            groupBoxScoring.ResumeLayout(false);
            groupBoxScoring.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
        private System.Windows.Forms.RichTextBox richTextBoxReply;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonReply;
        private System.Windows.Forms.Label labelReviewerName;
        private System.Windows.Forms.Label labelDateReceived;
        private System.Windows.Forms.Label labelReviewHeader;
        private System.Windows.Forms.Label labelReviewPositive;
        private System.Windows.Forms.Label labelNegativeComment;
        private System.Windows.Forms.Label labelReviewScore;
        private System.Windows.Forms.Label labelCleanScore;
        private System.Windows.Forms.Label labelFacilitiesScore;
        private System.Windows.Forms.Label labelLocationScore;
        private System.Windows.Forms.Label labelServicesScore;
        private System.Windows.Forms.Label labelStaffScore;
        private System.Windows.Forms.Label labelValueScore;
        private System.Windows.Forms.GroupBox groupBoxScoring;
        private System.Windows.Forms.Label labelReviewerIsGenius;
        private System.Windows.Forms.Label labelComfortScore;
        private System.Windows.Forms.RichTextBox richTextBoxComfort;
        private System.Windows.Forms.RichTextBox richTextBoxValue;
        private System.Windows.Forms.RichTextBox richTextBoxStaff;
        private System.Windows.Forms.RichTextBox richTextBox1Services;
        private System.Windows.Forms.RichTextBox richTextBoxLocation;
        private System.Windows.Forms.RichTextBox richTextBoxFacilities;
        private System.Windows.Forms.RichTextBox richTextBoxClean;
        private System.Windows.Forms.RichTextBox richTextBoxReview;
        private System.Windows.Forms.RichTextBox richTextBoxHeader;
        private System.Windows.Forms.RichTextBox richTextBoxPositive;
        private System.Windows.Forms.RichTextBox richTextBoxNegative;
        private System.Windows.Forms.RichTextBox richTextBoxReviewer;
        private System.Windows.Forms.RichTextBox richTBRevrIsGenius;
        private System.Windows.Forms.RichTextBox richTextBoxReceived;
    }
}
