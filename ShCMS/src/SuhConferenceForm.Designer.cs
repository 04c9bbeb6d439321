namespace ShCMS
{
    partial class SuhConferenceForm
    {
        private System.Windows.Forms.Label ConferenceTypeLabel;
        private System.Windows.Forms.ComboBox ConferenceTypeComboBox;

        private void InitializeComponent()
        {
            this.ConferenceTypeLabel = new System.Windows.Forms.Label();
            this.ConferenceTypeComboBox = new System.Windows.Forms.ComboBox();
            // 
            // ConferenceTypeLabel, ConferenceTypeComboBox
            // 
            this.ConferenceTypeLabel.Text = "Conference Type";
            this.ConferenceTypeLabel.AutoSize = true;
            this.ConferenceTypeComboBox.Name = "ConferenceTypeComboBox";
            this.ConferenceTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ConferenceTypeComboBox.DisplayMember = "Name";
            this.ConferenceTypeComboBox.Width = 200;
            this.ConferenceTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.ConferenceTypeComboBox_SelectedIndexChanged);
            this.ButtonPanel.Controls.AddRange(new System.Windows.Forms.Control[] { this.ConferenceTypeLabel, this.ConferenceTypeComboBox });
            // 
            // SuhConferenceForm
            // 
            this.Load += new System.EventHandler(this.SuhConferenceForm_Load);
        }
    }
}
