/*
 * Builds its controls in code, fills the type list from SdlCache.ProductTypes, and on OK checks
 * the input, fills a product object from the server, saves it and closes with OK. A failed check
 * or save leaves the dialog open for another try.
 */
using System;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    /// <summary>
    /// Adds a purchasable stock product: name and product type. In add-only mode
    /// (pAddOnlyMode is -1) the saved product's ID and name are handed back in NewAddedProductID
    /// and AddedProductStr, and the product cache is reloaded so the caller finds it.
    /// </summary>
    public class SuhProduct : FormTemplate
    {
        private readonly int mAddOnlyMode;
        private TextBox NameTextBox;
        private ComboBox ProductTypeComboBox;
        private Button OKButton;
        private Button CancelButton;

        public int NewAddedProductID { get; private set; }
        public string AddedProductStr { get; private set; }

        /// <summary>
        /// The ID starts at -1 and the name at "", so a caller that reads them after Cancel, or
        /// outside add-only mode, gets no product.
        /// </summary>
        public SuhProduct(int pProductID, int pAddOnlyMode)
        {
            mAddOnlyMode = pAddOnlyMode;
            NewAddedProductID = -1;
            AddedProductStr = "";

            Text = "Add Product";
            ClientSize = new System.Drawing.Size(340, 110);
            Label nameLabel = new Label { Text = "Name :", AutoSize = true };
            nameLabel.SetBounds(8, 12, 90, 20);
            NameTextBox = new TextBox { Name = "NameTextBox" };
            NameTextBox.SetBounds(100, 8, 230, 20);
            Label typeLabel = new Label { Text = "Product Type :", AutoSize = true };
            typeLabel.SetBounds(8, 42, 90, 20);
            ProductTypeComboBox = new ComboBox { Name = "ProductTypeComboBox", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" };
            ProductTypeComboBox.SetBounds(100, 38, 230, 21);
            OKButton = new Button { Name = "OKButton", Text = "OK" };
            OKButton.SetBounds(174, 76, 75, 25);
            // Its DialogResult closes the modal dialog with Cancel on click, so no handler is
            // needed.
            CancelButton = new Button { Name = "CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
            CancelButton.SetBounds(255, 76, 75, 25);
            OKButton.Click += OKButton_Click;
            Controls.AddRange(new Control[] { nameLabel, NameTextBox, typeLabel, ProductTypeComboBox, OKButton, CancelButton });
            this.CancelButton = CancelButton;

            foreach (SdhProductType t in SdlCache.ProductTypes)
                ProductTypeComboBox.Items.Add(t);
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Trimming makes a name of only spaces count as empty. Both the name and the type must
            // be given before anything reaches the server.
            if (NameTextBox.Text.Trim() == "" || ProductTypeComboBox.SelectedItem == null)
            {
                MessageBox.Show(this, "Please enter the name and select the product type !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            // The product comes from the server and is then filled in here. SaveProduct takes it
            // by ref, so the ProductID read below is the one the save leaves in it.
            SdhProduct prod = SdlDB.DBServer.LoadProduct2();
            prod.Name = NameTextBox.Text.Trim();
            prod.ProductTypeID = ((SdhProductType)ProductTypeComboBox.SelectedItem).ProductTypeID;
            prod.IsActive = true;
            prod.IsStockItem = true;
            prod.CanBePurchased = true;
            if (!SdlDB.DBServer.SaveProduct(ref prod))
            {
                MessageBox.Show(this, "Could not save the product !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            // The whole product list is reloaded after every successful save, in either mode, so
            // lookups through SdlCache see the new product.
            SdlCache.Products = SdlDB.DBServer.LoadAllProducts();
            if (mAddOnlyMode == -1)
            {
                NewAddedProductID = prod.ProductID;
                AddedProductStr = prod.Name;
            }
            // Setting DialogResult closes the modal form. The failure paths return before this
            // line, which keeps the dialog open.
            DialogResult = DialogResult.OK;
        }
    }
}
