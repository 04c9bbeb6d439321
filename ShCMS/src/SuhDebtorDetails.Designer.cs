using System.Windows.Forms;

namespace SuAccounting
{
    partial class SuhDebtorDetails
    {
        private Label NameLabel;
        private TextBox NameTextBox;
        private Label TelLabel;
        private TextBox TelTextBox;
        private Label CellLabel;
        private TextBox CellTextBox;
        private Label EmailLabel;
        private TextBox EmailTextBox;
        private Button SaveButton;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.NameLabel = new System.Windows.Forms.Label();
            this.NameTextBox = new System.Windows.Forms.TextBox();
            this.TelLabel = new System.Windows.Forms.Label();
            this.TelTextBox = new System.Windows.Forms.TextBox();
            this.CellLabel = new System.Windows.Forms.Label();
            this.CellTextBox = new System.Windows.Forms.TextBox();
            this.EmailLabel = new System.Windows.Forms.Label();
            this.EmailTextBox = new System.Windows.Forms.TextBox();
            this.SaveButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // NameLabel
            // 
            this.NameLabel.AutoSize = true;
            this.NameLabel.Name = "NameLabel";
            this.NameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.NameLabel.Text = "Name";
            // 
            // NameTextBox
            // 
            this.NameTextBox.Name = "NameTextBox";
            this.NameTextBox.Size = new System.Drawing.Size(200, 20);
            // 
            // TelLabel
            // 
            this.TelLabel.AutoSize = true;
            this.TelLabel.Name = "TelLabel";
            this.TelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.TelLabel.Text = "Tel";
            // 
            // TelTextBox
            // 
            this.TelTextBox.Name = "TelTextBox";
            this.TelTextBox.Size = new System.Drawing.Size(110, 20);
            // 
            // CellLabel
            // 
            this.CellLabel.AutoSize = true;
            this.CellLabel.Name = "CellLabel";
            this.CellLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CellLabel.Text = "Cell";
            // 
            // CellTextBox
            // 
            this.CellTextBox.Name = "CellTextBox";
            this.CellTextBox.Size = new System.Drawing.Size(110, 20);
            // 
            // EmailLabel
            // 
            this.EmailLabel.AutoSize = true;
            this.EmailLabel.Name = "EmailLabel";
            this.EmailLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.EmailLabel.Text = "Email";
            // 
            // EmailTextBox
            // 
            this.EmailTextBox.Name = "EmailTextBox";
            this.EmailTextBox.Size = new System.Drawing.Size(200, 20);
            // 
            // SaveButton
            // 
            this.SaveButton.AutoSize = true;
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Text = "Save";
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // SuhDebtorDetails
            // 
            this.ButtonPanel.Controls.Add(this.NameLabel);
            this.ButtonPanel.Controls.Add(this.NameTextBox);
            this.ButtonPanel.Controls.Add(this.TelLabel);
            this.ButtonPanel.Controls.Add(this.TelTextBox);
            this.ButtonPanel.Controls.Add(this.CellLabel);
            this.ButtonPanel.Controls.Add(this.CellTextBox);
            this.ButtonPanel.Controls.Add(this.EmailLabel);
            this.ButtonPanel.Controls.Add(this.EmailTextBox);
            this.ButtonPanel.Controls.Add(this.SaveButton);
            this.Name = "SuhDebtorDetails";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
