using System;
using System.ComponentModel;

namespace WelroVex
{
    partial class GoodsReceive
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle13 = new System.Windows.Forms.DataGridViewCellStyle();
            this.HeaderGroupBox = new System.Windows.Forms.GroupBox();
            this.labelDate = new System.Windows.Forms.Label();
            this.DeliveryDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.DeliveryIncludeTaxCheckBox = new System.Windows.Forms.CheckBox();
            this.HeaderCloseButton = new System.Windows.Forms.Button();
            this.DeliveryTextBox = new System.Windows.Forms.TextBox();
            this.DeliveryLabel = new System.Windows.Forms.Label();
            this.OrderNoTextBox = new System.Windows.Forms.TextBox();
            this.OrderNoLabel = new System.Windows.Forms.Label();
            this.DiscountIncludeTaxCheckBox = new System.Windows.Forms.CheckBox();
            this.SupplierDiscountTextBox = new System.Windows.Forms.TextBox();
            this.SupplierDiscountLabel = new System.Windows.Forms.Label();
            this.InvTaxPercTextBox = new System.Windows.Forms.TextBox();
            this.StorageAreaComboBox = new System.Windows.Forms.ComboBox();
            this.StorageAreaLabel = new System.Windows.Forms.Label();
            this.VenueAccountTextBox = new System.Windows.Forms.TextBox();
            this.VenueAccountLabel = new System.Windows.Forms.Label();
            this.SaveHeaderButton = new System.Windows.Forms.Button();
            this.UsersComboBox = new System.Windows.Forms.ComboBox();
            this.EmployeeLabel = new System.Windows.Forms.Label();
            this.ChangeSupplierButton = new System.Windows.Forms.Button();
            this.SupplierNameTextBox = new System.Windows.Forms.TextBox();
            this.SupplierName = new System.Windows.Forms.Label();
            this.RefNoTextBox = new System.Windows.Forms.TextBox();
            this.InvTaxLabel = new System.Windows.Forms.Label();
            this.InvNoLabel = new System.Windows.Forms.Label();
            this.OrderDataGrid = new SharedUtils.TabDataGridView();
            this.SaveCloseButton = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.OrderTotalLabel = new System.Windows.Forms.Label();
            this.AddProductButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.TotalsGroupBox = new System.Windows.Forms.GroupBox();
            this.LineItemsDiscountTxb = new System.Windows.Forms.TextBox();
            this.InvoiceTaxTextBox = new System.Windows.Forms.TextBox();
            this.InvoiceTotalTextBox = new System.Windows.Forms.TextBox();
            this.PlusDeliveryTextBox = new System.Windows.Forms.TextBox();
            this.PlusDeliveryLabel = new System.Windows.Forms.Label();
            this.LessDiscountTextBox = new System.Windows.Forms.TextBox();
            this.LessDiscountLabel = new System.Windows.Forms.Label();
            this.InvoiceTotalExclTextBox = new System.Windows.Forms.TextBox();
            this.InvoiceTotalLabel = new System.Windows.Forms.Label();
            this.InvoiceTaxLabel = new System.Windows.Forms.Label();
            this.LineItemsLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.DetailsPanel = new System.Windows.Forms.Panel();
            this.buttonDeSelectAll = new System.Windows.Forms.Button();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.RemoveButton = new System.Windows.Forms.Button();
            this.AddProducts = new System.Windows.Forms.Button();
            this.DeliveryIncludingTaxTotalLabel = new System.Windows.Forms.Label();
            this.LineTaxLabel = new System.Windows.Forms.Label();
            this.hdrProduct = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrUnitsToReturn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrMeasurementType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrNumUnitsReturned = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrMeasurement = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrTotNumUnits = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrTotalUnits = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrTaxPerc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrNumUnits = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrUnitPrice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrUnitPriceIncl = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrTotalExcl = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrTaxAmount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrTotal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrExclVat = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.hdrGoodsID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrLineItemDiscountExcl = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hdrLineItemDiscountIncl = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HeaderGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.OrderDataGrid)).BeginInit();
            this.TotalsGroupBox.SuspendLayout();
            this.DetailsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // HeaderGroupBox
            // 
            this.HeaderGroupBox.Controls.Add(this.labelDate);
            this.HeaderGroupBox.Controls.Add(this.DeliveryDatedateTimePicker);
            this.HeaderGroupBox.Controls.Add(this.DeliveryIncludeTaxCheckBox);
            this.HeaderGroupBox.Controls.Add(this.HeaderCloseButton);
            this.HeaderGroupBox.Controls.Add(this.DeliveryTextBox);
            this.HeaderGroupBox.Controls.Add(this.DeliveryLabel);
            this.HeaderGroupBox.Controls.Add(this.OrderNoTextBox);
            this.HeaderGroupBox.Controls.Add(this.OrderNoLabel);
            this.HeaderGroupBox.Controls.Add(this.DiscountIncludeTaxCheckBox);
            this.HeaderGroupBox.Controls.Add(this.SupplierDiscountTextBox);
            this.HeaderGroupBox.Controls.Add(this.SupplierDiscountLabel);
            this.HeaderGroupBox.Controls.Add(this.InvTaxPercTextBox);
            this.HeaderGroupBox.Controls.Add(this.StorageAreaComboBox);
            this.HeaderGroupBox.Controls.Add(this.StorageAreaLabel);
            this.HeaderGroupBox.Controls.Add(this.VenueAccountTextBox);
            this.HeaderGroupBox.Controls.Add(this.VenueAccountLabel);
            this.HeaderGroupBox.Controls.Add(this.SaveHeaderButton);
            this.HeaderGroupBox.Controls.Add(this.UsersComboBox);
            this.HeaderGroupBox.Controls.Add(this.EmployeeLabel);
            this.HeaderGroupBox.Controls.Add(this.ChangeSupplierButton);
            this.HeaderGroupBox.Controls.Add(this.SupplierNameTextBox);
            this.HeaderGroupBox.Controls.Add(this.SupplierName);
            this.HeaderGroupBox.Controls.Add(this.RefNoTextBox);
            this.HeaderGroupBox.Controls.Add(this.InvTaxLabel);
            this.HeaderGroupBox.Controls.Add(this.InvNoLabel);
            this.HeaderGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HeaderGroupBox.Location = new System.Drawing.Point(7, 12);
            this.HeaderGroupBox.Margin = new System.Windows.Forms.Padding(0);
            this.HeaderGroupBox.Name = "HeaderGroupBox";
            this.HeaderGroupBox.Size = new System.Drawing.Size(292, 362);
            this.HeaderGroupBox.TabIndex = 0;
            this.HeaderGroupBox.TabStop = false;
            this.HeaderGroupBox.Text = "Order Header Details";
            // 
            // labelDate
            // 
            this.labelDate.AutoSize = true;
            this.labelDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDate.Location = new System.Drawing.Point(28, 73);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(77, 13);
            this.labelDate.TabIndex = 113;
            this.labelDate.Text = "Delivery Date :";
            // 
            // DeliveryDatedateTimePicker
            // 
            this.DeliveryDatedateTimePicker.AccessibleRole = System.Windows.Forms.AccessibleRole.Clock;
            this.DeliveryDatedateTimePicker.CalendarFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DeliveryDatedateTimePicker.CustomFormat = "dd MMMM yyyy HH:mm:ss";
            this.DeliveryDatedateTimePicker.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DeliveryDatedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.DeliveryDatedateTimePicker.Location = new System.Drawing.Point(111, 67);
            this.DeliveryDatedateTimePicker.Name = "DeliveryDatedateTimePicker";
            this.DeliveryDatedateTimePicker.Size = new System.Drawing.Size(175, 20);
            this.DeliveryDatedateTimePicker.TabIndex = 112;
            // 
            // DeliveryIncludeTaxCheckBox
            // 
            this.DeliveryIncludeTaxCheckBox.AutoSize = true;
            this.DeliveryIncludeTaxCheckBox.Checked = true;
            this.DeliveryIncludeTaxCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.DeliveryIncludeTaxCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DeliveryIncludeTaxCheckBox.Location = new System.Drawing.Point(111, 196);
            this.DeliveryIncludeTaxCheckBox.Name = "DeliveryIncludeTaxCheckBox";
            this.DeliveryIncludeTaxCheckBox.Size = new System.Drawing.Size(141, 17);
            this.DeliveryIncludeTaxCheckBox.TabIndex = 111;
            this.DeliveryIncludeTaxCheckBox.Text = "Delivery inclusive of Tax";
            this.DeliveryIncludeTaxCheckBox.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.DeliveryIncludeTaxCheckBox.UseVisualStyleBackColor = true;
            // 
            // HeaderCloseButton
            // 
            this.HeaderCloseButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HeaderCloseButton.Location = new System.Drawing.Point(206, 325);
            this.HeaderCloseButton.Name = "HeaderCloseButton";
            this.HeaderCloseButton.Size = new System.Drawing.Size(80, 25);
            this.HeaderCloseButton.TabIndex = 13;
            this.HeaderCloseButton.Text = "Close";
            this.HeaderCloseButton.UseVisualStyleBackColor = true;
            this.HeaderCloseButton.Click += new System.EventHandler(this.HeaderCloseButton_Click);
            // 
            // DeliveryTextBox
            // 
            this.DeliveryTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DeliveryTextBox.Location = new System.Drawing.Point(111, 170);
            this.DeliveryTextBox.Name = "DeliveryTextBox";
            this.DeliveryTextBox.Size = new System.Drawing.Size(175, 20);
            this.DeliveryTextBox.TabIndex = 6;
            this.DeliveryTextBox.TextChanged += new System.EventHandler(this.DeliveryTextBox_TextChanged);
            // 
            // DeliveryLabel
            // 
            this.DeliveryLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DeliveryLabel.Location = new System.Drawing.Point(-1, 170);
            this.DeliveryLabel.Name = "DeliveryLabel";
            this.DeliveryLabel.Size = new System.Drawing.Size(106, 20);
            this.DeliveryLabel.TabIndex = 110;
            this.DeliveryLabel.Text = "Delivery Charges :";
            this.DeliveryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // OrderNoTextBox
            // 
            this.OrderNoTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OrderNoTextBox.Location = new System.Drawing.Point(111, 43);
            this.OrderNoTextBox.Name = "OrderNoTextBox";
            this.OrderNoTextBox.Size = new System.Drawing.Size(175, 20);
            this.OrderNoTextBox.TabIndex = 1;
            this.OrderNoTextBox.Leave += new System.EventHandler(this.OrderNoTextBox_Leave);
            // 
            // OrderNoLabel
            // 
            this.OrderNoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OrderNoLabel.Location = new System.Drawing.Point(1, 37);
            this.OrderNoLabel.Name = "OrderNoLabel";
            this.OrderNoLabel.Size = new System.Drawing.Size(103, 26);
            this.OrderNoLabel.TabIndex = 0;
            this.OrderNoLabel.Text = "Internal Order # :";
            this.OrderNoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DiscountIncludeTaxCheckBox
            // 
            this.DiscountIncludeTaxCheckBox.AutoSize = true;
            this.DiscountIncludeTaxCheckBox.Checked = true;
            this.DiscountIncludeTaxCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.DiscountIncludeTaxCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DiscountIncludeTaxCheckBox.Location = new System.Drawing.Point(111, 147);
            this.DiscountIncludeTaxCheckBox.Name = "DiscountIncludeTaxCheckBox";
            this.DiscountIncludeTaxCheckBox.Size = new System.Drawing.Size(145, 17);
            this.DiscountIncludeTaxCheckBox.TabIndex = 5;
            this.DiscountIncludeTaxCheckBox.Text = "Discount inclusive of Tax";
            this.DiscountIncludeTaxCheckBox.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.DiscountIncludeTaxCheckBox.UseVisualStyleBackColor = true;
            this.DiscountIncludeTaxCheckBox.CheckedChanged += new System.EventHandler(this.DiscountIncludeTaxCheckBox_CheckedChanged);
            // 
            // SupplierDiscountTextBox
            // 
            this.SupplierDiscountTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SupplierDiscountTextBox.Location = new System.Drawing.Point(111, 121);
            this.SupplierDiscountTextBox.Name = "SupplierDiscountTextBox";
            this.SupplierDiscountTextBox.Size = new System.Drawing.Size(175, 20);
            this.SupplierDiscountTextBox.TabIndex = 4;
            this.SupplierDiscountTextBox.TextChanged += new System.EventHandler(this.SupplierDiscountTextBox_TextChanged);
            // 
            // SupplierDiscountLabel
            // 
            this.SupplierDiscountLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SupplierDiscountLabel.Location = new System.Drawing.Point(2, 113);
            this.SupplierDiscountLabel.Name = "SupplierDiscountLabel";
            this.SupplierDiscountLabel.Size = new System.Drawing.Size(103, 34);
            this.SupplierDiscountLabel.TabIndex = 107;
            this.SupplierDiscountLabel.Text = "Supplier Discount  \r\nAmount :";
            this.SupplierDiscountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // InvTaxPercTextBox
            // 
            this.InvTaxPercTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InvTaxPercTextBox.Location = new System.Drawing.Point(111, 95);
            this.InvTaxPercTextBox.Name = "InvTaxPercTextBox";
            this.InvTaxPercTextBox.Size = new System.Drawing.Size(46, 20);
            this.InvTaxPercTextBox.TabIndex = 3;
            this.InvTaxPercTextBox.TextChanged += new System.EventHandler(this.InvTaxPercTextBox_TextChanged);
            // 
            // StorageAreaComboBox
            // 
            this.StorageAreaComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StorageAreaComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StorageAreaComboBox.FormattingEnabled = true;
            this.StorageAreaComboBox.Location = new System.Drawing.Point(111, 271);
            this.StorageAreaComboBox.Name = "StorageAreaComboBox";
            this.StorageAreaComboBox.Size = new System.Drawing.Size(175, 21);
            this.StorageAreaComboBox.TabIndex = 9;
            // 
            // StorageAreaLabel
            // 
            this.StorageAreaLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StorageAreaLabel.Location = new System.Drawing.Point(-1, 272);
            this.StorageAreaLabel.Name = "StorageAreaLabel";
            this.StorageAreaLabel.Size = new System.Drawing.Size(106, 20);
            this.StorageAreaLabel.TabIndex = 102;
            this.StorageAreaLabel.Text = "Storage Area :";
            this.StorageAreaLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // VenueAccountTextBox
            // 
            this.VenueAccountTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VenueAccountTextBox.Location = new System.Drawing.Point(111, 219);
            this.VenueAccountTextBox.Name = "VenueAccountTextBox";
            this.VenueAccountTextBox.Size = new System.Drawing.Size(175, 20);
            this.VenueAccountTextBox.TabIndex = 7;
            // 
            // VenueAccountLabel
            // 
            this.VenueAccountLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VenueAccountLabel.Location = new System.Drawing.Point(-1, 218);
            this.VenueAccountLabel.Name = "VenueAccountLabel";
            this.VenueAccountLabel.Size = new System.Drawing.Size(106, 20);
            this.VenueAccountLabel.TabIndex = 101;
            this.VenueAccountLabel.Text = "Venue Account :";
            this.VenueAccountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SaveHeaderButton
            // 
            this.SaveHeaderButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SaveHeaderButton.Location = new System.Drawing.Point(117, 325);
            this.SaveHeaderButton.Name = "SaveHeaderButton";
            this.SaveHeaderButton.Size = new System.Drawing.Size(80, 25);
            this.SaveHeaderButton.TabIndex = 11;
            this.SaveHeaderButton.Text = "Continue";
            this.SaveHeaderButton.UseVisualStyleBackColor = true;
            this.SaveHeaderButton.Click += new System.EventHandler(this.SaveHeaderButton_Click);
            // 
            // UsersComboBox
            // 
            this.UsersComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UsersComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UsersComboBox.FormattingEnabled = true;
            this.UsersComboBox.Location = new System.Drawing.Point(111, 298);
            this.UsersComboBox.Name = "UsersComboBox";
            this.UsersComboBox.Size = new System.Drawing.Size(175, 21);
            this.UsersComboBox.TabIndex = 10;
            // 
            // EmployeeLabel
            // 
            this.EmployeeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.EmployeeLabel.Location = new System.Drawing.Point(2, 297);
            this.EmployeeLabel.Name = "EmployeeLabel";
            this.EmployeeLabel.Size = new System.Drawing.Size(106, 20);
            this.EmployeeLabel.TabIndex = 9;
            this.EmployeeLabel.Text = "Employee :";
            this.EmployeeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ChangeSupplierButton
            // 
            this.ChangeSupplierButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ChangeSupplierButton.Location = new System.Drawing.Point(234, 248);
            this.ChangeSupplierButton.Name = "ChangeSupplierButton";
            this.ChangeSupplierButton.Size = new System.Drawing.Size(52, 20);
            this.ChangeSupplierButton.TabIndex = 8;
            this.ChangeSupplierButton.Text = "Change";
            this.ChangeSupplierButton.UseVisualStyleBackColor = true;
            this.ChangeSupplierButton.Click += new System.EventHandler(this.ChangeSupplierButton_Click);
            // 
            // SupplierNameTextBox
            // 
            this.SupplierNameTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SupplierNameTextBox.Location = new System.Drawing.Point(111, 245);
            this.SupplierNameTextBox.Name = "SupplierNameTextBox";
            this.SupplierNameTextBox.ReadOnly = true;
            this.SupplierNameTextBox.Size = new System.Drawing.Size(120, 20);
            this.SupplierNameTextBox.TabIndex = 100;
            // 
            // SupplierName
            // 
            this.SupplierName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SupplierName.Location = new System.Drawing.Point(-1, 245);
            this.SupplierName.Name = "SupplierName";
            this.SupplierName.Size = new System.Drawing.Size(106, 20);
            this.SupplierName.TabIndex = 6;
            this.SupplierName.Text = "Supplier Name :";
            this.SupplierName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // RefNoTextBox
            // 
            this.RefNoTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RefNoTextBox.Location = new System.Drawing.Point(111, 17);
            this.RefNoTextBox.Name = "RefNoTextBox";
            this.RefNoTextBox.Size = new System.Drawing.Size(175, 20);
            this.RefNoTextBox.TabIndex = 0;
            this.RefNoTextBox.Leave += new System.EventHandler(this.RefNoTextBox_Leave);
            // 
            // InvTaxLabel
            // 
            this.InvTaxLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InvTaxLabel.Location = new System.Drawing.Point(51, 94);
            this.InvTaxLabel.Name = "InvTaxLabel";
            this.InvTaxLabel.Size = new System.Drawing.Size(54, 20);
            this.InvTaxLabel.TabIndex = 105;
            this.InvTaxLabel.Text = "Tax % :";
            this.InvTaxLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // InvNoLabel
            // 
            this.InvNoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InvNoLabel.Location = new System.Drawing.Point(6, 14);
            this.InvNoLabel.Name = "InvNoLabel";
            this.InvNoLabel.Size = new System.Drawing.Size(98, 24);
            this.InvNoLabel.TabIndex = 2;
            this.InvNoLabel.Text = "Supplier Ref # :";
            this.InvNoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // OrderDataGrid
            // 
            this.OrderDataGrid.AllowUserToAddRows = false;
            this.OrderDataGrid.AllowUserToDeleteRows = false;
            this.OrderDataGrid.AllowUserToResizeRows = false;
            this.OrderDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.OrderDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.OrderDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.hdrProduct,
            this.hdrUnitsToReturn,
            this.hdrMeasurementType,
            this.hdrNumUnitsReturned,
            this.hdrMeasurement,
            this.hdrTotNumUnits,
            this.hdrTotalUnits,
            this.hdrTaxPerc,
            this.hdrNumUnits,
            this.hdrUnitPrice,
            this.hdrUnitPriceIncl,
            this.hdrTotalExcl,
            this.hdrTaxAmount,
            this.hdrTotal,
            this.hdrExclVat,
            this.hdrGoodsID,
            this.hdrLineItemDiscountExcl,
            this.hdrLineItemDiscountIncl});
            this.OrderDataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.OrderDataGrid.Location = new System.Drawing.Point(3, 2);
            this.OrderDataGrid.Name = "OrderDataGrid";
            this.OrderDataGrid.Size = new System.Drawing.Size(989, 353);
            this.OrderDataGrid.TabIndex = 12;
            this.OrderDataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OrderDataGrid_CellClick);
            this.OrderDataGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.OrderDataGrid_CellFormatting);
            this.OrderDataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.OrderDataGrid_CellValueChanged);
            this.OrderDataGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.OrderDataGrid_DataError);
            this.OrderDataGrid.SelectionChanged += new System.EventHandler(this.OrderDataGrid_SelectionChanged);
            this.OrderDataGrid.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.OrderDataGrid_PreviewKeyDown);
            // 
            // SaveCloseButton
            // 
            this.SaveCloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.SaveCloseButton.Location = new System.Drawing.Point(816, 422);
            this.SaveCloseButton.Name = "SaveCloseButton";
            this.SaveCloseButton.Size = new System.Drawing.Size(85, 25);
            this.SaveCloseButton.TabIndex = 13;
            this.SaveCloseButton.Text = "Save && Close";
            this.SaveCloseButton.UseVisualStyleBackColor = true;
            this.SaveCloseButton.Click += new System.EventHandler(this.SaveCloseButton_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonCancel.Location = new System.Drawing.Point(904, 422);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(85, 25);
            this.ButtonCancel.TabIndex = 14;
            this.ButtonCancel.Text = "Close";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // OrderTotalLabel
            // 
            this.OrderTotalLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OrderTotalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OrderTotalLabel.Location = new System.Drawing.Point(735, 402);
            this.OrderTotalLabel.Name = "OrderTotalLabel";
            this.OrderTotalLabel.Size = new System.Drawing.Size(254, 15);
            this.OrderTotalLabel.TabIndex = 102;
            this.OrderTotalLabel.Text = "Line Total (Tax incl) : R 0.00";
            this.OrderTotalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AddProductButton
            // 
            this.AddProductButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AddProductButton.Location = new System.Drawing.Point(0, 392);
            this.AddProductButton.Name = "AddProductButton";
            this.AddProductButton.Size = new System.Drawing.Size(105, 25);
            this.AddProductButton.TabIndex = 103;
            this.AddProductButton.Text = "Add New Product";
            this.AddProductButton.UseVisualStyleBackColor = true;
            this.AddProductButton.Click += new System.EventHandler(this.AddProductButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.SaveButton.Location = new System.Drawing.Point(713, 419);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(85, 25);
            this.SaveButton.TabIndex = 105;
            this.SaveButton.Text = "Save";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Visible = false;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // TotalsGroupBox
            // 
            this.TotalsGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.TotalsGroupBox.Controls.Add(this.LineItemsDiscountTxb);
            this.TotalsGroupBox.Controls.Add(this.InvoiceTaxTextBox);
            this.TotalsGroupBox.Controls.Add(this.InvoiceTotalTextBox);
            this.TotalsGroupBox.Controls.Add(this.PlusDeliveryTextBox);
            this.TotalsGroupBox.Controls.Add(this.PlusDeliveryLabel);
            this.TotalsGroupBox.Controls.Add(this.LessDiscountTextBox);
            this.TotalsGroupBox.Controls.Add(this.LessDiscountLabel);
            this.TotalsGroupBox.Controls.Add(this.InvoiceTotalExclTextBox);
            this.TotalsGroupBox.Controls.Add(this.InvoiceTotalLabel);
            this.TotalsGroupBox.Controls.Add(this.InvoiceTaxLabel);
            this.TotalsGroupBox.Controls.Add(this.LineItemsLabel);
            this.TotalsGroupBox.Controls.Add(this.label1);
            this.TotalsGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TotalsGroupBox.Location = new System.Drawing.Point(143, 365);
            this.TotalsGroupBox.Margin = new System.Windows.Forms.Padding(0);
            this.TotalsGroupBox.Name = "TotalsGroupBox";
            this.TotalsGroupBox.Size = new System.Drawing.Size(524, 75);
            this.TotalsGroupBox.TabIndex = 111;
            this.TotalsGroupBox.TabStop = false;
            this.TotalsGroupBox.Text = "Order Totals";
            // 
            // LineItemsDiscountTxb
            // 
            this.LineItemsDiscountTxb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LineItemsDiscountTxb.Enabled = false;
            this.LineItemsDiscountTxb.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LineItemsDiscountTxb.Location = new System.Drawing.Point(426, 16);
            this.LineItemsDiscountTxb.Name = "LineItemsDiscountTxb";
            this.LineItemsDiscountTxb.Size = new System.Drawing.Size(75, 20);
            this.LineItemsDiscountTxb.TabIndex = 11;
            // 
            // InvoiceTaxTextBox
            // 
            this.InvoiceTaxTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.InvoiceTaxTextBox.Enabled = false;
            this.InvoiceTaxTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InvoiceTaxTextBox.Location = new System.Drawing.Point(252, 15);
            this.InvoiceTaxTextBox.Name = "InvoiceTaxTextBox";
            this.InvoiceTaxTextBox.Size = new System.Drawing.Size(75, 20);
            this.InvoiceTaxTextBox.TabIndex = 9;
            // 
            // InvoiceTotalTextBox
            // 
            this.InvoiceTotalTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.InvoiceTotalTextBox.Enabled = false;
            this.InvoiceTotalTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InvoiceTotalTextBox.Location = new System.Drawing.Point(426, 41);
            this.InvoiceTotalTextBox.Name = "InvoiceTotalTextBox";
            this.InvoiceTotalTextBox.Size = new System.Drawing.Size(75, 20);
            this.InvoiceTotalTextBox.TabIndex = 7;
            // 
            // PlusDeliveryTextBox
            // 
            this.PlusDeliveryTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PlusDeliveryTextBox.Enabled = false;
            this.PlusDeliveryTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PlusDeliveryTextBox.Location = new System.Drawing.Point(100, 43);
            this.PlusDeliveryTextBox.Name = "PlusDeliveryTextBox";
            this.PlusDeliveryTextBox.Size = new System.Drawing.Size(75, 20);
            this.PlusDeliveryTextBox.TabIndex = 5;
            // 
            // PlusDeliveryLabel
            // 
            this.PlusDeliveryLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PlusDeliveryLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PlusDeliveryLabel.Location = new System.Drawing.Point(4, 41);
            this.PlusDeliveryLabel.Name = "PlusDeliveryLabel";
            this.PlusDeliveryLabel.Size = new System.Drawing.Size(97, 20);
            this.PlusDeliveryLabel.TabIndex = 4;
            this.PlusDeliveryLabel.Text = "Delivery Charge :";
            this.PlusDeliveryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LessDiscountTextBox
            // 
            this.LessDiscountTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LessDiscountTextBox.Enabled = false;
            this.LessDiscountTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LessDiscountTextBox.Location = new System.Drawing.Point(100, 14);
            this.LessDiscountTextBox.Name = "LessDiscountTextBox";
            this.LessDiscountTextBox.Size = new System.Drawing.Size(75, 20);
            this.LessDiscountTextBox.TabIndex = 3;
            // 
            // LessDiscountLabel
            // 
            this.LessDiscountLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LessDiscountLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LessDiscountLabel.Location = new System.Drawing.Point(14, 12);
            this.LessDiscountLabel.Name = "LessDiscountLabel";
            this.LessDiscountLabel.Size = new System.Drawing.Size(86, 20);
            this.LessDiscountLabel.TabIndex = 2;
            this.LessDiscountLabel.Text = "Discount :";
            this.LessDiscountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // InvoiceTotalExclTextBox
            // 
            this.InvoiceTotalExclTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.InvoiceTotalExclTextBox.Enabled = false;
            this.InvoiceTotalExclTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InvoiceTotalExclTextBox.Location = new System.Drawing.Point(252, 43);
            this.InvoiceTotalExclTextBox.Name = "InvoiceTotalExclTextBox";
            this.InvoiceTotalExclTextBox.Size = new System.Drawing.Size(75, 20);
            this.InvoiceTotalExclTextBox.TabIndex = 1;
            // 
            // InvoiceTotalLabel
            // 
            this.InvoiceTotalLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.InvoiceTotalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InvoiceTotalLabel.Location = new System.Drawing.Point(333, 41);
            this.InvoiceTotalLabel.Name = "InvoiceTotalLabel";
            this.InvoiceTotalLabel.Size = new System.Drawing.Size(87, 20);
            this.InvoiceTotalLabel.TabIndex = 6;
            this.InvoiceTotalLabel.Text = "Incl Total :";
            this.InvoiceTotalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // InvoiceTaxLabel
            // 
            this.InvoiceTaxLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.InvoiceTaxLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InvoiceTaxLabel.Location = new System.Drawing.Point(162, 14);
            this.InvoiceTaxLabel.Name = "InvoiceTaxLabel";
            this.InvoiceTaxLabel.Size = new System.Drawing.Size(90, 20);
            this.InvoiceTaxLabel.TabIndex = 8;
            this.InvoiceTaxLabel.Text = "Invoice Tax :";
            this.InvoiceTaxLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LineItemsLabel
            // 
            this.LineItemsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LineItemsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LineItemsLabel.Location = new System.Drawing.Point(159, 43);
            this.LineItemsLabel.Name = "LineItemsLabel";
            this.LineItemsLabel.Size = new System.Drawing.Size(93, 20);
            this.LineItemsLabel.TabIndex = 0;
            this.LineItemsLabel.Text = "Excl Total :";
            this.LineItemsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(321, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 20);
            this.label1.TabIndex = 10;
            this.label1.Text = "Line Discounts:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DetailsPanel
            // 
            this.DetailsPanel.Controls.Add(this.buttonDeSelectAll);
            this.DetailsPanel.Controls.Add(this.buttonSelectAll);
            this.DetailsPanel.Controls.Add(this.OrderTotalLabel);
            this.DetailsPanel.Controls.Add(this.RemoveButton);
            this.DetailsPanel.Controls.Add(this.AddProducts);
            this.DetailsPanel.Controls.Add(this.OrderDataGrid);
            this.DetailsPanel.Controls.Add(this.AddProductButton);
            this.DetailsPanel.Controls.Add(this.TotalsGroupBox);
            this.DetailsPanel.Controls.Add(this.SaveCloseButton);
            this.DetailsPanel.Controls.Add(this.SaveButton);
            this.DetailsPanel.Controls.Add(this.ButtonCancel);
            this.DetailsPanel.Controls.Add(this.DeliveryIncludingTaxTotalLabel);
            this.DetailsPanel.Controls.Add(this.LineTaxLabel);
            this.DetailsPanel.Location = new System.Drawing.Point(310, 12);
            this.DetailsPanel.Name = "DetailsPanel";
            this.DetailsPanel.Size = new System.Drawing.Size(992, 447);
            this.DetailsPanel.TabIndex = 112;
            // 
            // buttonDeSelectAll
            // 
            this.buttonDeSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDeSelectAll.Location = new System.Drawing.Point(713, 423);
            this.buttonDeSelectAll.Name = "buttonDeSelectAll";
            this.buttonDeSelectAll.Size = new System.Drawing.Size(85, 25);
            this.buttonDeSelectAll.TabIndex = 114;
            this.buttonDeSelectAll.Text = "DeSelect All";
            this.buttonDeSelectAll.UseVisualStyleBackColor = true;
            this.buttonDeSelectAll.Click += new System.EventHandler(this.buttonDeSelectAll_Click);
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSelectAll.Location = new System.Drawing.Point(713, 397);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(85, 25);
            this.buttonSelectAll.TabIndex = 113;
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // RemoveButton
            // 
            this.RemoveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RemoveButton.Enabled = false;
            this.RemoveButton.Location = new System.Drawing.Point(0, 423);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new System.Drawing.Size(104, 25);
            this.RemoveButton.TabIndex = 113;
            this.RemoveButton.Text = "Delete";
            this.RemoveButton.UseVisualStyleBackColor = true;
            this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // AddProducts
            // 
            this.AddProducts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AddProducts.Location = new System.Drawing.Point(0, 361);
            this.AddProducts.Name = "AddProducts";
            this.AddProducts.Size = new System.Drawing.Size(104, 25);
            this.AddProducts.TabIndex = 112;
            this.AddProducts.Text = "Select Products";
            this.AddProducts.UseVisualStyleBackColor = true;
            this.AddProducts.Click += new System.EventHandler(this.AddProducts_Click);
            // 
            // DeliveryIncludingTaxTotalLabel
            // 
            this.DeliveryIncludingTaxTotalLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.DeliveryIncludingTaxTotalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DeliveryIncludingTaxTotalLabel.Location = new System.Drawing.Point(735, 383);
            this.DeliveryIncludingTaxTotalLabel.Name = "DeliveryIncludingTaxTotalLabel";
            this.DeliveryIncludingTaxTotalLabel.Size = new System.Drawing.Size(254, 17);
            this.DeliveryIncludingTaxTotalLabel.TabIndex = 114;
            this.DeliveryIncludingTaxTotalLabel.Text = "Line Tax (Incl Delivery Tax) : R 0.00";
            this.DeliveryIncludingTaxTotalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LineTaxLabel
            // 
            this.LineTaxLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.LineTaxLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LineTaxLabel.Location = new System.Drawing.Point(735, 365);
            this.LineTaxLabel.Name = "LineTaxLabel";
            this.LineTaxLabel.Size = new System.Drawing.Size(254, 18);
            this.LineTaxLabel.TabIndex = 115;
            this.LineTaxLabel.Text = "Line Tax : R 0.00";
            this.LineTaxLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // hdrProduct
            // 
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Gainsboro;
            this.hdrProduct.DefaultCellStyle = dataGridViewCellStyle1;
            this.hdrProduct.HeaderText = "Product";
            this.hdrProduct.Name = "hdrProduct";
            this.hdrProduct.ReadOnly = true;
            this.hdrProduct.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.hdrProduct.Width = 145;
            // 
            // hdrUnitsToReturn
            // 
            this.hdrUnitsToReturn.HeaderText = "Units To Return";
            this.hdrUnitsToReturn.Name = "hdrUnitsToReturn";
            this.hdrUnitsToReturn.ReadOnly = true;
            this.hdrUnitsToReturn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.hdrUnitsToReturn.Visible = false;
            this.hdrUnitsToReturn.Width = 75;
            // 
            // hdrMeasurementType
            // 
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.Gainsboro;
            this.hdrMeasurementType.DefaultCellStyle = dataGridViewCellStyle2;
            this.hdrMeasurementType.HeaderText = "Unit Type";
            this.hdrMeasurementType.Name = "hdrMeasurementType";
            this.hdrMeasurementType.ReadOnly = true;
            this.hdrMeasurementType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.hdrMeasurementType.Visible = false;
            this.hdrMeasurementType.Width = 50;
            // 
            // hdrNumUnitsReturned
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.hdrNumUnitsReturned.DefaultCellStyle = dataGridViewCellStyle3;
            this.hdrNumUnitsReturned.HeaderText = "Units Returned";
            this.hdrNumUnitsReturned.Name = "hdrNumUnitsReturned";
            this.hdrNumUnitsReturned.ReadOnly = true;
            this.hdrNumUnitsReturned.Width = 60;
            // 
            // hdrMeasurement
            // 
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.Gainsboro;
            this.hdrMeasurement.DefaultCellStyle = dataGridViewCellStyle4;
            this.hdrMeasurement.HeaderText = "Measurement";
            this.hdrMeasurement.Name = "hdrMeasurement";
            this.hdrMeasurement.ReadOnly = true;
            this.hdrMeasurement.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.hdrMeasurement.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.hdrMeasurement.Width = 80;
            // 
            // hdrTotNumUnits
            // 
            dataGridViewCellStyle5.BackColor = System.Drawing.Color.Gainsboro;
            this.hdrTotNumUnits.DefaultCellStyle = dataGridViewCellStyle5;
            this.hdrTotNumUnits.HeaderText = "Total Units Received";
            this.hdrTotNumUnits.Name = "hdrTotNumUnits";
            this.hdrTotNumUnits.ReadOnly = true;
            this.hdrTotNumUnits.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.hdrTotNumUnits.Width = 70;
            // 
            // hdrTotalUnits
            // 
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle6.BackColor = System.Drawing.Color.Gainsboro;
            this.hdrTotalUnits.DefaultCellStyle = dataGridViewCellStyle6;
            this.hdrTotalUnits.HeaderText = "Total Units";
            this.hdrTotalUnits.Name = "hdrTotalUnits";
            this.hdrTotalUnits.ReadOnly = true;
            this.hdrTotalUnits.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.hdrTotalUnits.Visible = false;
            this.hdrTotalUnits.Width = 90;
            // 
            // hdrTaxPerc
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle7.BackColor = System.Drawing.Color.Gainsboro;
            this.hdrTaxPerc.DefaultCellStyle = dataGridViewCellStyle7;
            this.hdrTaxPerc.HeaderText = "Tax%";
            this.hdrTaxPerc.Name = "hdrTaxPerc";
            this.hdrTaxPerc.ReadOnly = true;
            this.hdrTaxPerc.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.hdrTaxPerc.Width = 42;
            // 
            // hdrNumUnits
            // 
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.hdrNumUnits.DefaultCellStyle = dataGridViewCellStyle8;
            this.hdrNumUnits.HeaderText = "Units Received";
            this.hdrNumUnits.Name = "hdrNumUnits";
            this.hdrNumUnits.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.hdrNumUnits.Width = 65;
            // 
            // hdrUnitPrice
            // 
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle9.BackColor = System.Drawing.Color.Gainsboro;
            this.hdrUnitPrice.DefaultCellStyle = dataGridViewCellStyle9;
            this.hdrUnitPrice.HeaderText = "Unit Price (Tax Excl)";
            this.hdrUnitPrice.Name = "hdrUnitPrice";
            this.hdrUnitPrice.ReadOnly = true;
            this.hdrUnitPrice.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.hdrUnitPrice.Width = 70;
            // 
            // hdrUnitPriceIncl
            // 
            this.hdrUnitPriceIncl.HeaderText = "Unit Price (Tax Incl)";
            this.hdrUnitPriceIncl.Name = "hdrUnitPriceIncl";
            this.hdrUnitPriceIncl.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.hdrUnitPriceIncl.Width = 80;
            // 
            // hdrTotalExcl
            // 
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle10.BackColor = System.Drawing.Color.Gainsboro;
            this.hdrTotalExcl.DefaultCellStyle = dataGridViewCellStyle10;
            this.hdrTotalExcl.HeaderText = "Total (Tax Excl)";
            this.hdrTotalExcl.Name = "hdrTotalExcl";
            this.hdrTotalExcl.ReadOnly = true;
            this.hdrTotalExcl.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // hdrTaxAmount
            // 
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle11.BackColor = System.Drawing.Color.Gainsboro;
            this.hdrTaxAmount.DefaultCellStyle = dataGridViewCellStyle11;
            this.hdrTaxAmount.HeaderText = "Tax Amount";
            this.hdrTaxAmount.Name = "hdrTaxAmount";
            this.hdrTaxAmount.ReadOnly = true;
            this.hdrTaxAmount.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.hdrTaxAmount.Width = 60;
            // 
            // hdrTotal
            // 
            dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle12.BackColor = System.Drawing.Color.Gainsboro;
            this.hdrTotal.DefaultCellStyle = dataGridViewCellStyle12;
            this.hdrTotal.HeaderText = "Total (Tax Incl)";
            this.hdrTotal.Name = "hdrTotal";
            this.hdrTotal.ReadOnly = true;
            this.hdrTotal.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // hdrExclVat
            // 
            this.hdrExclVat.FalseValue = false;
            this.hdrExclVat.HeaderText = "Ex Vat";
            this.hdrExclVat.IndeterminateValue = "";
            this.hdrExclVat.Name = "hdrExclVat";
            this.hdrExclVat.TrueValue = true;
            this.hdrExclVat.Width = 60;
            // 
            // hdrGoodsID
            // 
            this.hdrGoodsID.HeaderText = "GoodsID";
            this.hdrGoodsID.Name = "hdrGoodsID";
            this.hdrGoodsID.Visible = false;
            // 
            // hdrLineItemDiscountExcl
            // 
            dataGridViewCellStyle13.BackColor = System.Drawing.Color.Gainsboro;
            this.hdrLineItemDiscountExcl.DefaultCellStyle = dataGridViewCellStyle13;
            this.hdrLineItemDiscountExcl.HeaderText = "Discount (Tax Excl)";
            this.hdrLineItemDiscountExcl.Name = "hdrLineItemDiscountExcl";
            this.hdrLineItemDiscountExcl.ReadOnly = true;
            // 
            // hdrLineItemDiscountIncl
            // 
            this.hdrLineItemDiscountIncl.HeaderText = "Discount (Tax Incl)";
            this.hdrLineItemDiscountIncl.Name = "hdrLineItemDiscountIncl";
            // 
            // GoodsReceive
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1520, 689);
            this.Controls.Add(this.HeaderGroupBox);
            this.Controls.Add(this.DetailsPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.Name = "GoodsReceive";
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "New Goods Received Entry";
            this.HeaderGroupBox.ResumeLayout(false);
            this.HeaderGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.OrderDataGrid)).EndInit();
            this.TotalsGroupBox.ResumeLayout(false);
            this.TotalsGroupBox.PerformLayout();
            this.DetailsPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox HeaderGroupBox;
        public System.Windows.Forms.TextBox RefNoTextBox;
        private System.Windows.Forms.Label InvNoLabel;
        private System.Windows.Forms.TextBox OrderNoTextBox;
        private System.Windows.Forms.Label OrderNoLabel;
        private System.Windows.Forms.Button ChangeSupplierButton;
        private System.Windows.Forms.TextBox SupplierNameTextBox;
        private System.Windows.Forms.Label SupplierName;
        private System.Windows.Forms.Label EmployeeLabel;
        private System.Windows.Forms.ComboBox UsersComboBox;
        private SharedUtils.TabDataGridView OrderDataGrid;
        private System.Windows.Forms.Button SaveCloseButton;
        private System.Windows.Forms.Button SaveHeaderButton;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.TextBox VenueAccountTextBox;
        private System.Windows.Forms.Label VenueAccountLabel;
        private System.Windows.Forms.Label OrderTotalLabel;
        private System.Windows.Forms.ComboBox StorageAreaComboBox;
        private System.Windows.Forms.Label StorageAreaLabel;
        private System.Windows.Forms.TextBox InvTaxPercTextBox;
        private System.Windows.Forms.Label InvTaxLabel;
        private System.Windows.Forms.TextBox SupplierDiscountTextBox;
        private System.Windows.Forms.Label SupplierDiscountLabel;
        private System.Windows.Forms.Button AddProductButton;
        private System.Windows.Forms.Button SaveButton;
        private System.Windows.Forms.CheckBox DiscountIncludeTaxCheckBox;
        private System.Windows.Forms.TextBox DeliveryTextBox;
        private System.Windows.Forms.Label DeliveryLabel;
        private System.Windows.Forms.GroupBox TotalsGroupBox;
        private System.Windows.Forms.TextBox InvoiceTotalExclTextBox;
        private System.Windows.Forms.Label LineItemsLabel;
        private System.Windows.Forms.TextBox InvoiceTotalTextBox;
        private System.Windows.Forms.Label InvoiceTotalLabel;
        private System.Windows.Forms.TextBox PlusDeliveryTextBox;
        private System.Windows.Forms.Label PlusDeliveryLabel;
        private System.Windows.Forms.TextBox LessDiscountTextBox;
        private System.Windows.Forms.Label LessDiscountLabel;
        private System.Windows.Forms.Panel DetailsPanel;
        private System.Windows.Forms.Button AddProducts;
        private System.Windows.Forms.Button RemoveButton;
        private System.Windows.Forms.Button HeaderCloseButton;
        private System.Windows.Forms.CheckBox DeliveryIncludeTaxCheckBox;
        private System.Windows.Forms.Label DeliveryIncludingTaxTotalLabel;
        private System.Windows.Forms.TextBox InvoiceTaxTextBox;
        private System.Windows.Forms.Label InvoiceTaxLabel;
        private System.Windows.Forms.Label LineTaxLabel;
        private System.Windows.Forms.Label labelDate;
        private System.Windows.Forms.DateTimePicker DeliveryDatedateTimePicker;
        private System.Windows.Forms.Button buttonDeSelectAll;
        private System.Windows.Forms.Button buttonSelectAll;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrProduct;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrUnitsToReturn;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrMeasurementType;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrNumUnitsReturned;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrMeasurement;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrTotNumUnits;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrTotalUnits;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrTaxPerc;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrNumUnits;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrUnitPrice;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrUnitPriceIncl;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrTotalExcl;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrTaxAmount;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrTotal;
        private System.Windows.Forms.DataGridViewCheckBoxColumn hdrExclVat;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrGoodsID;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrLineItemDiscountExcl;
        private System.Windows.Forms.DataGridViewTextBoxColumn hdrLineItemDiscountIncl;
        private System.Windows.Forms.TextBox LineItemsDiscountTxb;
        private System.Windows.Forms.Label label1;
    }
}
