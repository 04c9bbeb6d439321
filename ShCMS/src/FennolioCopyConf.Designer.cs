namespace ShCMS
{
    partial class FennolioCopyConf
    {
        private System.Windows.Forms.Label ArrivalLabel;
        private System.Windows.Forms.DateTimePicker ArrivalDateTimePicker;
        private System.Windows.Forms.Label DepartureLabel;
        private System.Windows.Forms.DateTimePicker DepartureDateTimePicker;
        private System.Windows.Forms.Button CopyButton;

        private void InitializeComponent()
        {
            this.ArrivalLabel = new System.Windows.Forms.Label();
            this.ArrivalDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.DepartureLabel = new System.Windows.Forms.Label();
            this.DepartureDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.CopyButton = new System.Windows.Forms.Button();
            // 
            // ArrivalLabel, ArrivalDateTimePicker, DepartureLabel, DepartureDateTimePicker
            // 
            this.ArrivalLabel.Text = "Arrival";
            this.ArrivalLabel.AutoSize = true;
            this.ArrivalDateTimePicker.Name = "ArrivalDateTimePicker";
            this.ArrivalDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.ArrivalDateTimePicker.Width = 110;
            this.DepartureLabel.Text = "Departure";
            this.DepartureLabel.AutoSize = true;
            this.DepartureDateTimePicker.Name = "DepartureDateTimePicker";
            this.DepartureDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DepartureDateTimePicker.Width = 110;
            // 
            // CopyButton
            // 
            this.CopyButton.Name = "CopyButton";
            this.CopyButton.Text = "Copy";
            this.CopyButton.AutoSize = true;
            this.CopyButton.Click += new System.EventHandler(this.CopyButton_Click);
            this.ButtonPanel.Controls.AddRange(new System.Windows.Forms.Control[] { this.ArrivalLabel, this.ArrivalDateTimePicker, this.DepartureLabel, this.DepartureDateTimePicker, this.CopyButton });
        }
    }
}
