/*
 * Loads the checklist once in the constructor from the cached product list, keeping products that
 * are active and can be purchased. The result list is built only when OK is clicked, and the
 * caller reads SelectedProducts after the dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    /// <summary>
    /// Lets the user tick the purchasable products to add to a goods-received voucher. Each ticked
    /// product comes back as a zeroed line; units and prices are entered in the GRV grid.
    /// SelectedProducts stays null when the dialog is cancelled.
    /// </summary>
    public class GoodsRecieveProductSelect : FormTemplate
    {
        /// <summary>
        /// One line for the GRV grid. ProdID names the product, the amounts are kept as strings,
        /// and ExVatTick is the only flag.
        /// </summary>
        public class ProductDetails
        {
            public int ProdID { get; set; }
            public string UnitsRecieved { get; set; }
            public string TotalUnitsRecieved { get; set; }
            public string TotalUnits { get; set; }
            public string UnitPriceTaxExcl { get; set; }
            public string UnitPriceTaxExclToolTipText { get; set; }
            public string UnitPriceTaxIncl { get; set; }
            public string TaxAmmount { get; set; }
            public string TotalExcl { get; set; }
            public string TotalIncl { get; set; }
            public bool ExVatTick { get; set; }
            public string Discount { get; set; }
        }

        private readonly string mTaxPerc;
        private CheckedListBox ProductsListBox;
        private Button OKButton;
        private Button CancelButton;

        public List<ProductDetails> SelectedProducts { get; private set; }

        public GoodsRecieveProductSelect(string pTaxPerc)
        {
            mTaxPerc = pTaxPerc;
            Text = "Select Products";
            ClientSize = new System.Drawing.Size(400, 420);
            // CheckOnClick ticks an item with a single click instead of first selecting it, and
            // DisplayMember shows each product's Name property.
            ProductsListBox = new CheckedListBox { Name = "ProductsListBox", CheckOnClick = true, DisplayMember = "Name" };
            ProductsListBox.SetBounds(8, 8, 384, 370);
            OKButton = new Button { Name = "OKButton", Text = "OK" };
            OKButton.SetBounds(232, 388, 75, 25);
            CancelButton = new Button { Name = "CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
            CancelButton.SetBounds(316, 388, 75, 25);
            OKButton.Click += OKButton_Click;
            Controls.Add(ProductsListBox);
            Controls.Add(OKButton);
            Controls.Add(CancelButton);
            // Enter presses OK and Escape cancels.
            AcceptButton = OKButton;
            this.CancelButton = CancelButton;

            foreach (SdhProduct p in SdlCache.Products)
            {
                if (p.IsActive && p.CanBePurchased) ProductsListBox.Items.Add(p);
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // A new list is made on each OK, so with nothing ticked the result is an empty list
            // rather than null, and the dialog still closes with OK.
            SelectedProducts = new List<ProductDetails>();
            foreach (SdhProduct p in ProductsListBox.CheckedItems)
            {
                // Every amount starts as "0" and ExVatTick as false; UnitPriceTaxExclToolTipText
                // is not set and stays null.
                SelectedProducts.Add(new ProductDetails
                {
                    ProdID = p.ProductID,
                    UnitsRecieved = "0",
                    TotalUnitsRecieved = "0",
                    TotalUnits = "0",
                    UnitPriceTaxExcl = "0",
                    UnitPriceTaxIncl = "0",
                    TaxAmmount = "0",
                    TotalExcl = "0",
                    TotalIncl = "0",
                    ExVatTick = false,
                    Discount = "0"
                });
            }
            DialogResult = DialogResult.OK;
        }
    }
}
