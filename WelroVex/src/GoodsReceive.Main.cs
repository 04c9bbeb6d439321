/*
 * Starts a new goods-received entry with only the header group showing and the product grid
 * disabled. saveHeader writes the header from the form's fields, and saveGoodsOnHand writes goods
 * on hand from the grid rows, both through the server. Both methods read the selected storage area
 * and receiving user from the combo boxes, so each combo box needs a selection before either
 * method runs. Both return the server's success flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    /// <summary>
    /// A new goods-received entry: the header is captured first (SaveHeaderButton), then the
    /// products in the grid; Save writes header, details and goods on hand.
    /// </summary>
    public partial class GoodsReceive
    {
        public GoodsReceive()
        {
            InitializeComponent();

            mOrderNumber = "";
            mViewPrevEntry = false;
            mCopyGRV = false;
            mSupplierReturn = false;
            mDoDataChangeCheck = true;
            mUpdate = true;

            setDataGridTypes();
            doEnforcing();
            loadUsers();
            loadStorageAreas();

            // The numeric boxes start at zero so the Convert calls in saveHeader parse even if the
            // user never touches them; non-numeric text in these boxes makes those calls throw.
            InvTaxPercTextBox.Text = "0";
            DeliveryTextBox.Text = SupplierDiscountTextBox.Text = "0.00";
            DeliveryDatedateTimePicker.Value = DateTime.Now;
            OrderDataGrid.Enabled = false;

            // The small size fits the header group alone, and the details panel is hidden.
            Size = new Size(312, 409);
            HeaderGroupBox.Visible = true;
            DetailsPanel.Visible = false;
        }

        /// <summary>
        /// Writes the header from the header fields under the reference number.
        /// </summary>
        private bool saveHeader()
        {
            GoodsReceivedHeader header = SdlDB.DBServer.LoadGoodsReceivedHeader();
            header.OrderNumber = RefNoTextBox.Text.Trim();
            header.InvoiceNumber = OrderNoTextBox.Text.Trim();
            header.Supplier = mAccount;
            header.VenueAccountNumber = VenueAccountTextBox.Text.Trim();
            header.StorageAreaID = ((SdlCache.ComboStruct)StorageAreaComboBox.SelectedItem).mID;
            header.UserID = ((SdlCache.EmployeeInfo)UsersComboBox.SelectedItem).mUserID;
            header.TaxPercentage = Convert.ToDouble(InvTaxPercTextBox.Text.Trim());
            header.SupplierDiscount = Convert.ToDouble(SupplierDiscountTextBox.Text.Trim());
            header.DiscountInclTax = DiscountIncludeTaxCheckBox.Checked;
            header.DeliveryCost = Convert.ToDecimal(DeliveryTextBox.Text);
            header.DeliveryIncludeTax = DeliveryIncludeTaxCheckBox.Checked;
            header.DeliveryTaxAmount = mDeliveryTaxAmount;
            header.DeliveryDate = DeliveryDatedateTimePicker.Value;
            // The header is passed by ref, with its reference number also passed separately; the
            // server's boolean result is returned unchanged.
            return SdlDB.DBServer.SaveGoodsReceivedHeader(ref header, header.OrderNumber);
        }

        /// <summary>
        /// Books each stock item's received units into the selected storage area at the net unit
        /// price that saveDetails stores as its cost price.
        /// </summary>
        private bool saveGoodsOnHand()
        {
            int storageAreaID = ((SdlCache.ComboStruct)StorageAreaComboBox.SelectedItem).mID;
            foreach (DataGridViewRow r in OrderDataGrid.Rows)
            {
                // The grid's blank new-row placeholder carries no product Tag to cast, so it is
                // skipped before the Tag is read.
                if (r.IsNewRow)
                    continue;

                SdhProduct prod = SdlCache.GetProduct((int)r.Tag);
                // Products that are not found or are not stock items are left out, so only stock
                // items get goods on hand.
                if (prod == null || !prod.IsStockItem)
                    continue;

                decimal units = Convert.ToDecimal(r.Cells["hdrNumUnits"].Value);
                decimal totalUnits = Convert.ToDecimal(r.Cells["hdrTotalUnits"].Value);
                // UnitsReceived takes the total units when above zero, or else the units column:
                // units 2 with total 24 books 24. UnitPrice is the line's total excluding tax,
                // less its line discount, divided by units: (120 - 20) / 10 gives 10.
                GoodsOnHand goods = new GoodsOnHand
                {
                    OrderNumber = RefNoTextBox.Text.Trim(),
                    ProductID = prod.ProductID,
                    StorageAreaID = storageAreaID,
                    UnitsReceived = totalUnits > 0 ? totalUnits : units,
                    UnitPrice = Convert.ToDouble((Convert.ToDecimal(r.Cells["hdrTotalExcl"].Value) - Convert.ToDecimal(r.Cells["hdrLineItemDiscountExcl"].Value)) / units),
                    TaxPercentage = Convert.ToDouble(r.Cells["hdrTaxPerc"].Value),
                    ReceivingUserID = ((SdlCache.EmployeeInfo)UsersComboBox.SelectedItem).mUserID
                };
                // The first failed save stops the loop and returns false; rows saved before it are
                // not undone here.
                if (!SdlDB.DBServer.SaveGoodsOnHand(goods, 0))
                    return false;
            }
            return true;
        }
    }
}
