using System.Windows.Forms;

namespace ShCMS
{
    partial class SuhOnlineReservations
    {
        private Button CheckedButton;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CheckedButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // CheckedButton
            // 
            this.CheckedButton.AutoSize = true;
            this.CheckedButton.Name = "CheckedButton";
            this.CheckedButton.Text = "Checked";
            this.CheckedButton.Click += new System.EventHandler(this.CheckedButton_Click);
            // 
            // SuhOnlineReservations
            // 
            this.ButtonPanel.Controls.Add(this.CheckedButton);
            this.Name = "SuhOnlineReservations";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
