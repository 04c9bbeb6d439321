using System.Windows.Forms;

namespace ShCMS
{
    partial class FennolioTablesSetup
    {
        private ComboBox TableComboBox;
        private Button AddButton;
        private Button SaveButton;
        private Button ReloadButton;
        private BindingSource RecordsBinding;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.TableComboBox = new System.Windows.Forms.ComboBox();
            this.AddButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.ReloadButton = new System.Windows.Forms.Button();
            this.RecordsBinding = new System.Windows.Forms.BindingSource();
            this.SuspendLayout();
            // 
            // TableComboBox
            // 
            this.TableComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TableComboBox.Items.AddRange(new object[] { "SdlReservationTypes", "SdlReservationStatuses", "SdlReferals", "SdlTitles", "SdlMarketCategories", "SdlPaymentTypes", "SdlExpenseTypes" });
            this.TableComboBox.SelectedIndex = 0;
            this.TableComboBox.Name = "TableComboBox";
            this.TableComboBox.Size = new System.Drawing.Size(180, 21);
            this.TableComboBox.SelectedIndexChanged += new System.EventHandler(this.TableComboBox_SelectedIndexChanged);
            // 
            // AddButton
            // 
            this.AddButton.AutoSize = true;
            this.AddButton.Name = "AddButton";
            this.AddButton.Text = "Add";
            this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.AutoSize = true;
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Text = "Save";
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // ReloadButton
            // 
            this.ReloadButton.AutoSize = true;
            this.ReloadButton.Name = "ReloadButton";
            this.ReloadButton.Text = "Reload";
            this.ReloadButton.Click += new System.EventHandler(this.ReloadButton_Click);
            // 
            // RecordsGrid
            // 
            this.RecordsGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.RecordsGrid_CellValueChanged);
            // 
            // FennolioTablesSetup
            // 
            this.ButtonPanel.Controls.Add(this.TableComboBox);
            this.ButtonPanel.Controls.Add(this.AddButton);
            this.ButtonPanel.Controls.Add(this.SaveButton);
            this.ButtonPanel.Controls.Add(this.ReloadButton);
            this.Name = "FennolioTablesSetup";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
