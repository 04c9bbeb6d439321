namespace ShCMS
{
    partial class ReservationEditForm
    {
        private System.Windows.Forms.Panel DetailsPanel;
        private System.Windows.Forms.Label GroupNameLabel;
        private System.Windows.Forms.TextBox GroupNameTextBox;
        private System.Windows.Forms.Label AccountLabel;
        private System.Windows.Forms.ComboBox AccountComboBox;
        private System.Windows.Forms.Label GuestLabel;
        private System.Windows.Forms.TextBox GuestFirstNameTextBox;
        private System.Windows.Forms.TextBox GuestLastNameTextBox;
        private System.Windows.Forms.Label ProductLabel;
        private System.Windows.Forms.ComboBox ProductComboBox;
        private System.Windows.Forms.Label ArrivalLabel;
        private System.Windows.Forms.DateTimePicker ArrivalDateTimePicker;
        private System.Windows.Forms.Label DepartureLabel;
        private System.Windows.Forms.DateTimePicker DepartureDateTimePicker;
        private System.Windows.Forms.Label AdultsLabel;
        private System.Windows.Forms.NumericUpDown AdultsNumericUpDown;
        protected System.Windows.Forms.FlowLayoutPanel ButtonPanel;
        private System.Windows.Forms.Button SaveButton;
        protected System.Windows.Forms.DataGridView RecordsGrid;

        private void InitializeComponent()
        {
            this.DetailsPanel = new System.Windows.Forms.Panel();
            this.GroupNameLabel = new System.Windows.Forms.Label();
            this.GroupNameTextBox = new System.Windows.Forms.TextBox();
            this.AccountLabel = new System.Windows.Forms.Label();
            this.AccountComboBox = new System.Windows.Forms.ComboBox();
            this.GuestLabel = new System.Windows.Forms.Label();
            this.GuestFirstNameTextBox = new System.Windows.Forms.TextBox();
            this.GuestLastNameTextBox = new System.Windows.Forms.TextBox();
            this.ProductLabel = new System.Windows.Forms.Label();
            this.ProductComboBox = new System.Windows.Forms.ComboBox();
            this.ArrivalLabel = new System.Windows.Forms.Label();
            this.ArrivalDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.DepartureLabel = new System.Windows.Forms.Label();
            this.DepartureDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.AdultsLabel = new System.Windows.Forms.Label();
            this.AdultsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.ButtonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SaveButton = new System.Windows.Forms.Button();
            this.RecordsGrid = new System.Windows.Forms.DataGridView();
            this.DetailsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // DetailsPanel
            // 
            this.DetailsPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.GroupNameLabel, this.GroupNameTextBox, this.AccountLabel, this.AccountComboBox, this.GuestLabel, this.GuestFirstNameTextBox, this.GuestLastNameTextBox, this.ProductLabel, this.ProductComboBox,
                this.ArrivalLabel, this.ArrivalDateTimePicker, this.DepartureLabel, this.DepartureDateTimePicker, this.AdultsLabel, this.AdultsNumericUpDown});
            this.DetailsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.DetailsPanel.Name = "DetailsPanel";
            this.DetailsPanel.Size = new System.Drawing.Size(800, 130);
            this.GroupNameLabel.Text = "Group";
            this.GroupNameLabel.SetBounds(8, 11, 80, 20);
            this.GroupNameTextBox.Name = "GroupNameTextBox";
            this.GroupNameTextBox.SetBounds(90, 8, 250, 20);
            this.AccountLabel.Text = "Account";
            this.AccountLabel.SetBounds(8, 41, 80, 20);
            this.AccountComboBox.Name = "AccountComboBox";
            this.AccountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AccountComboBox.DisplayMember = "mName";
            this.AccountComboBox.SetBounds(90, 38, 250, 20);
            this.GuestLabel.Text = "Guest";
            this.GuestLabel.SetBounds(8, 101, 80, 20);
            this.GuestFirstNameTextBox.Name = "GuestFirstNameTextBox";
            this.GuestFirstNameTextBox.SetBounds(90, 98, 122, 20);
            this.GuestLastNameTextBox.Name = "GuestLastNameTextBox";
            this.GuestLastNameTextBox.SetBounds(218, 98, 122, 20);
            this.ProductLabel.Text = "Venue / Room";
            this.ProductLabel.SetBounds(8, 71, 80, 20);
            this.ProductComboBox.Name = "ProductComboBox";
            this.ProductComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ProductComboBox.DisplayMember = "Description";
            this.ProductComboBox.SetBounds(90, 68, 250, 20);
            this.ArrivalLabel.Text = "Arrival";
            this.ArrivalLabel.SetBounds(360, 11, 70, 20);
            this.ArrivalDateTimePicker.Name = "ArrivalDateTimePicker";
            this.ArrivalDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.ArrivalDateTimePicker.CustomFormat = "yyyy-MM-dd HH:mm";
            this.ArrivalDateTimePicker.SetBounds(432, 8, 150, 20);
            this.DepartureLabel.Text = "Departure";
            this.DepartureLabel.SetBounds(360, 41, 70, 20);
            this.DepartureDateTimePicker.Name = "DepartureDateTimePicker";
            this.DepartureDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.DepartureDateTimePicker.CustomFormat = "yyyy-MM-dd HH:mm";
            this.DepartureDateTimePicker.SetBounds(432, 38, 150, 20);
            this.AdultsLabel.Text = "Pax";
            this.AdultsLabel.SetBounds(360, 71, 70, 20);
            this.AdultsNumericUpDown.Name = "AdultsNumericUpDown";
            this.AdultsNumericUpDown.Maximum = short.MaxValue;
            this.AdultsNumericUpDown.SetBounds(432, 68, 80, 20);
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add(this.SaveButton);
            this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ButtonPanel.AutoSize = true;
            this.ButtonPanel.Padding = new System.Windows.Forms.Padding(6);
            this.ButtonPanel.Name = "ButtonPanel";
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Text = "Save";
            this.SaveButton.AutoSize = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // RecordsGrid
            // 
            this.RecordsGrid.Name = "RecordsGrid";
            this.RecordsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RecordsGrid.ReadOnly = true;
            this.RecordsGrid.AllowUserToAddRows = false;
            this.RecordsGrid.AllowUserToDeleteRows = false;
            this.RecordsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.RecordsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            // 
            // ReservationEditForm
            // 
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.RecordsGrid);
            this.Controls.Add(this.ButtonPanel);
            this.Controls.Add(this.DetailsPanel);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.ReservationEditForm_Load);
            this.DetailsPanel.ResumeLayout(false);
            this.DetailsPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
