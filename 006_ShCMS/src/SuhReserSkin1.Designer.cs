namespace ShSkins
{
    partial class SuhReserSkin1
    {
        private System.Windows.Forms.Button ConferenceButton;

        private void InitializeComponent()
        {
            this.ConferenceButton = new System.Windows.Forms.Button();
            // 
            // ConferenceButton
            // 
            this.ConferenceButton.Name = "ConferenceButton";
            this.ConferenceButton.Text = "Conference";
            this.ConferenceButton.AutoSize = true;
            this.ConferenceButton.Click += new System.EventHandler(this.ConferenceButton_Click);
            this.ButtonPanel.Controls.Add(this.ConferenceButton);
        }
    }
}
