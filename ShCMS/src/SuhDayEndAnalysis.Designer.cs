using System.Windows.Forms;

namespace SuAccounting
{
    partial class SuhDayEndAnalysis
    {
        private Button AllReservationsButton;
        private CheckBox IncludeAccommCheckBox;
        private CheckBox ClosingStockCheckBox;
        private Button RunDayEndButton;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.AllReservationsButton = new System.Windows.Forms.Button();
            this.IncludeAccommCheckBox = new System.Windows.Forms.CheckBox();
            this.ClosingStockCheckBox = new System.Windows.Forms.CheckBox();
            this.RunDayEndButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // AllReservationsButton
            // 
            this.AllReservationsButton.AutoSize = true;
            this.AllReservationsButton.Name = "AllReservationsButton";
            this.AllReservationsButton.Text = "All Reservations";
            this.AllReservationsButton.Click += new System.EventHandler(this.AllReservationsButton_Click);
            // 
            // IncludeAccommCheckBox
            // 
            this.IncludeAccommCheckBox.AutoSize = true;
            this.IncludeAccommCheckBox.Name = "IncludeAccommCheckBox";
            this.IncludeAccommCheckBox.Text = "Include accommodation";
            // 
            // ClosingStockCheckBox
            // 
            this.ClosingStockCheckBox.AutoSize = true;
            this.ClosingStockCheckBox.Name = "ClosingStockCheckBox";
            this.ClosingStockCheckBox.Text = "Closing stock";
            // 
            // RunDayEndButton
            // 
            this.RunDayEndButton.AutoSize = true;
            this.RunDayEndButton.Name = "RunDayEndButton";
            this.RunDayEndButton.Text = "Run Day End";
            this.RunDayEndButton.Click += new System.EventHandler(this.RunDayEndButton_Click);
            // 
            // SuhDayEndAnalysis
            // 
            this.ButtonPanel.Controls.Add(this.AllReservationsButton);
            this.ButtonPanel.Controls.Add(this.IncludeAccommCheckBox);
            this.ButtonPanel.Controls.Add(this.ClosingStockCheckBox);
            this.ButtonPanel.Controls.Add(this.RunDayEndButton);
            this.Name = "SuhDayEndAnalysis";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
