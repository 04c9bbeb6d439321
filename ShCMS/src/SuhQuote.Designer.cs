using System.Windows.Forms;

namespace ShSkins
{
    partial class SuhQuote
    {
        private Label GroupNameLabel;
        private TextBox GroupNameTextBox;
        private Label ArrivalLabel;
        private DateTimePicker ArrivalDateTimePicker;
        private Label DepartureLabel;
        private DateTimePicker DepartureDateTimePicker;
        private Label RemarksLabel;
        private TextBox RemarksTextBox;
        private Button SaveButton;
        private Button BookingButton;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.GroupNameLabel = new System.Windows.Forms.Label();
            this.GroupNameTextBox = new System.Windows.Forms.TextBox();
            this.ArrivalLabel = new System.Windows.Forms.Label();
            this.ArrivalDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.DepartureLabel = new System.Windows.Forms.Label();
            this.DepartureDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.RemarksLabel = new System.Windows.Forms.Label();
            this.RemarksTextBox = new System.Windows.Forms.TextBox();
            this.SaveButton = new System.Windows.Forms.Button();
            this.BookingButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // GroupNameLabel
            // 
            this.GroupNameLabel.AutoSize = true;
            this.GroupNameLabel.Name = "GroupNameLabel";
            this.GroupNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.GroupNameLabel.Text = "Group";
            // 
            // GroupNameTextBox
            // 
            this.GroupNameTextBox.Name = "GroupNameTextBox";
            this.GroupNameTextBox.Size = new System.Drawing.Size(200, 20);
            // 
            // ArrivalLabel
            // 
            this.ArrivalLabel.AutoSize = true;
            this.ArrivalLabel.Name = "ArrivalLabel";
            this.ArrivalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ArrivalLabel.Text = "Arrival";
            // 
            // ArrivalDateTimePicker
            // 
            this.ArrivalDateTimePicker.Name = "ArrivalDateTimePicker";
            this.ArrivalDateTimePicker.Size = new System.Drawing.Size(110, 20);
            this.ArrivalDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // DepartureLabel
            // 
            this.DepartureLabel.AutoSize = true;
            this.DepartureLabel.Name = "DepartureLabel";
            this.DepartureLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.DepartureLabel.Text = "Departure";
            // 
            // DepartureDateTimePicker
            // 
            this.DepartureDateTimePicker.Name = "DepartureDateTimePicker";
            this.DepartureDateTimePicker.Size = new System.Drawing.Size(110, 20);
            this.DepartureDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // RemarksLabel
            // 
            this.RemarksLabel.AutoSize = true;
            this.RemarksLabel.Name = "RemarksLabel";
            this.RemarksLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RemarksLabel.Text = "Remarks";
            // 
            // RemarksTextBox
            // 
            this.RemarksTextBox.Name = "RemarksTextBox";
            this.RemarksTextBox.Size = new System.Drawing.Size(250, 20);
            // 
            // SaveButton
            // 
            this.SaveButton.AutoSize = true;
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Text = "Save";
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // BookingButton
            // 
            this.BookingButton.AutoSize = true;
            this.BookingButton.Name = "BookingButton";
            this.BookingButton.Text = "Booking";
            this.BookingButton.Click += new System.EventHandler(this.BookingButton_Click);
            // 
            // SuhQuote
            // 
            this.ButtonPanel.Controls.Add(this.GroupNameLabel);
            this.ButtonPanel.Controls.Add(this.GroupNameTextBox);
            this.ButtonPanel.Controls.Add(this.ArrivalLabel);
            this.ButtonPanel.Controls.Add(this.ArrivalDateTimePicker);
            this.ButtonPanel.Controls.Add(this.DepartureLabel);
            this.ButtonPanel.Controls.Add(this.DepartureDateTimePicker);
            this.ButtonPanel.Controls.Add(this.RemarksLabel);
            this.ButtonPanel.Controls.Add(this.RemarksTextBox);
            this.ButtonPanel.Controls.Add(this.SaveButton);
            this.ButtonPanel.Controls.Add(this.BookingButton);
            this.Name = "SuhQuote";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
