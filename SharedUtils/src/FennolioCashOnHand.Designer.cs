namespace SharedUtils
{
	partial class FennolioCashOnHand
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.dataGridViewCashOnHand = new System.Windows.Forms.DataGridView();
			this.Notes = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.NoteValues = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Coins = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.CoinValues = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.OKButton = new System.Windows.Forms.Button();
			this.CancelButton = new System.Windows.Forms.Button();
			this.fennolioKeyboardNumpad = new FennolioKeyboard();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewCashOnHand)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridViewCashOnHand
			// 
			this.dataGridViewCashOnHand.AllowUserToAddRows = false;
			this.dataGridViewCashOnHand.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridViewCashOnHand.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dataGridViewCashOnHand.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGridViewCashOnHand.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewCashOnHand.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Notes,
			this.NoteValues,
			this.Coins,
			this.CoinValues});
			this.dataGridViewCashOnHand.Location = new System.Drawing.Point(12, 12);
			this.dataGridViewCashOnHand.MaximumSize = new System.Drawing.Size(441, 175);
			this.dataGridViewCashOnHand.MinimumSize = new System.Drawing.Size(441, 175);
			this.dataGridViewCashOnHand.Name = "dataGridViewCashOnHand";
			this.dataGridViewCashOnHand.Size = new System.Drawing.Size(441, 175);
			this.dataGridViewCashOnHand.TabIndex = 179;
			this.dataGridViewCashOnHand.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewCashOnHand_CellValueChanged);
			// 
			// Notes
			// 
			this.Notes.HeaderText = "Notes";
			this.Notes.Name = "Notes";
			this.Notes.ReadOnly = true;
			// 
			// NoteValues
			// 
			this.NoteValues.HeaderText = "";
			this.NoteValues.Name = "NoteValues";
			this.NoteValues.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.NoteValues.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Coins
			// 
			this.Coins.HeaderText = "Coins";
			this.Coins.Name = "Coins";
			this.Coins.ReadOnly = true;
			this.Coins.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Coins.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// CoinValues
			// 
			this.CoinValues.HeaderText = "";
			this.CoinValues.Name = "CoinValues";
			// 
			// OKButton
			// 
			this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OKButton.Location = new System.Drawing.Point(459, 288);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(107, 33);
			this.OKButton.TabIndex = 182;
			this.OKButton.Text = "OK";
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// CancelButton
			// 
			this.CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelButton.Location = new System.Drawing.Point(573, 288);
			this.CancelButton.Name = "CancelButton";
			this.CancelButton.Size = new System.Drawing.Size(107, 33);
			this.CancelButton.TabIndex = 181;
			this.CancelButton.Text = "Cancel";
			this.CancelButton.UseVisualStyleBackColor = true;
			this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// fennolioKeyboardNumpad
			// 
			this.fennolioKeyboardNumpad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.fennolioKeyboardNumpad.ForeColor = System.Drawing.Color.White;
			this.fennolioKeyboardNumpad.Location = new System.Drawing.Point(459, 12);
			this.fennolioKeyboardNumpad.MaximumSize = new System.Drawing.Size(221, 270);
			this.fennolioKeyboardNumpad.MinimumSize = new System.Drawing.Size(221, 270);
			this.fennolioKeyboardNumpad.Name = "fennolioKeyboardNumpad";
			this.fennolioKeyboardNumpad.Size = new System.Drawing.Size(221, 270);
			this.fennolioKeyboardNumpad.TabIndex = 183;
			// 
			// FennolioCashOnHand
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(692, 334);
			this.Controls.Add(this.fennolioKeyboardNumpad);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.CancelButton);
			this.Controls.Add(this.dataGridViewCashOnHand);
			this.MaximumSize = new System.Drawing.Size(700, 365);
			this.MinimumSize = new System.Drawing.Size(700, 365);
			this.Name = "FennolioCashOnHand";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FennolioCashOnHand";
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewCashOnHand)).EndInit();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.DataGridView dataGridViewCashOnHand;
		private System.Windows.Forms.DataGridViewTextBoxColumn Notes;
		private System.Windows.Forms.DataGridViewTextBoxColumn NoteValues;
		private System.Windows.Forms.DataGridViewTextBoxColumn Coins;
		private System.Windows.Forms.DataGridViewTextBoxColumn CoinValues;
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.Button CancelButton;
		private FennolioKeyboard fennolioKeyboardNumpad;
	}
}
