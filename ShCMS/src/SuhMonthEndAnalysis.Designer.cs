using System.Windows.Forms;

namespace SuAccounting
{
    partial class SuhMonthEndAnalysis
    {
        private Button AllReservationsButton;
        private Button RunMonthEndButton;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.AllReservationsButton = new System.Windows.Forms.Button();
            this.RunMonthEndButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // AllReservationsButton
            // 
            this.AllReservationsButton.AutoSize = true;
            this.AllReservationsButton.Name = "AllReservationsButton";
            this.AllReservationsButton.Text = "All Reservations";
            this.AllReservationsButton.Click += new System.EventHandler(this.AllReservationsButton_Click);
            // 
            // RunMonthEndButton
            // 
            this.RunMonthEndButton.AutoSize = true;
            this.RunMonthEndButton.Name = "RunMonthEndButton";
            this.RunMonthEndButton.Text = "Run Month End";
            this.RunMonthEndButton.Click += new System.EventHandler(this.RunMonthEndButton_Click);
            // 
            // SuhMonthEndAnalysis
            // 
            this.ButtonPanel.Controls.Add(this.AllReservationsButton);
            this.ButtonPanel.Controls.Add(this.RunMonthEndButton);
            this.Name = "SuhMonthEndAnalysis";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
