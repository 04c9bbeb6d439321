namespace ShCMS
{
    partial class SuhQuickCheckOut
    {
        private System.Windows.Forms.Button CheckOutButton;

        private void InitializeComponent()
        {
            this.CheckOutButton = new System.Windows.Forms.Button();
            // 
            // CheckOutButton
            // 
            this.CheckOutButton.Name = "CheckOutButton";
            this.CheckOutButton.Text = "Check Out";
            this.CheckOutButton.AutoSize = true;
            this.CheckOutButton.Click += new System.EventHandler(this.CheckOutButton_Click);
            this.ButtonPanel.Controls.Add(this.CheckOutButton);
        }
    }
}
