namespace ShSkins
{
    partial class SuhReserSkin1
    {
        private System.Windows.Forms.Button ConferenceButton;
        private System.Windows.Forms.Button CardPaymentButton;

        private void InitializeComponent()
        {
            this.ConferenceButton = new System.Windows.Forms.Button();
            this.CardPaymentButton = new System.Windows.Forms.Button();
            // 
            // ConferenceButton
            // 
            this.ConferenceButton.Name = "ConferenceButton";
            this.ConferenceButton.Text = "Conference";
            this.ConferenceButton.AutoSize = true;
            this.ConferenceButton.Click += new System.EventHandler(this.ConferenceButton_Click);
            this.ButtonPanel.Controls.Add(this.ConferenceButton);
            // 
            // CardPaymentButton
            // 
            this.CardPaymentButton.Name = "CardPaymentButton";
            this.CardPaymentButton.Text = "Card Payment";
            this.CardPaymentButton.AutoSize = true;
            this.CardPaymentButton.Click += new System.EventHandler(this.CardPaymentButton_Click);
            this.ButtonPanel.Controls.Add(this.CardPaymentButton);
        }
    }
}
