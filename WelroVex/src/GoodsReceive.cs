/*
 * Captures a goods received entry against a supplier reference, or in supplier return mode records
 * units sent back, through a two-stage form. First the header group is validated by doChecks and
 * checkHeaderDetails and the delivery tax is computed. Then changeFormSize(false) swaps to the
 * details panel and may open product selection at once. Products enter the grid through
 * addGRVProducts, which stores each product ID in the row Tag that the save, return and
 * recalculation code read back. OrderDataGrid_CellValueChanged keeps each row's prices, tax and
 * discounts in step and calls updateOrderTotal, whose formatted totals doSave later parses back
 * with getTotal. Re-entrant cell events are steered by the shared flags mUpdate, mIgnore and
 * mDoDataChangeCheck, which handlers set and restore around their own cell writes.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using JalvaVel;
using SharedUtils;
using JalvaVel.LordaliaWCF;     //SWCF ws
using static JalvaVel.LordaliaWCF.Structs;
using static JalvaVel.LordaliaWCF.Enums;
using ShMSOffice;
using System.Xml.Serialization;
using System.Linq;

namespace WelroVex
{
    public partial class GoodsReceive : FormTemplate
    {
        /// <summary>
        /// Account chosen in ChangeSupplierButton_Click. Its name is used in the window title built
        /// by changeFormSize(false) and in the return confirmation in saveGoodsReturned, so it must
        /// be loaded before either runs.
        /// </summary>
        private SdlAccount mAccount;
        /// <summary>
        /// When false, OrderDataGrid_CellValueChanged goes past its early checks only for changes
        /// in the hdrNumUnits column. addGRVProducts clears it while filling new rows and sets it
        /// again once every row is added.
        /// </summary>
        private bool mDoDataChangeCheck;
        /// <summary>
        /// Gate for the column recalculations in OrderDataGrid_CellValueChanged. Each column
        /// handler clears it before writing related cells, so those writes re-enter the handler and
        /// stop at this check, and sets it again afterwards. It also lifts the purchase order
        /// checks in doChecks while true.
        /// </summary>
        private bool mUpdate;
        /// <summary>
        /// One-shot skip flag. When true, the next OrderDataGrid_CellValueChanged that passes the
        /// mUpdate check clears it and returns without recalculating. It is set before invalid
        /// values are reset programmatically.
        /// </summary>
        private bool mIgnore;
        /// <summary>
        /// When set, SaveHeaderButton_Click only handles a changed reference and opens the details
        /// panel, bypassing doChecks and checkHeaderDetails.
        /// </summary>
        private bool mViewPrevEntry;
        private bool mCopyGRV;
        /// <summary>
        /// Supplier return mode. Saving goes through saveGoodsReturned instead of the receipt
        /// chain, closing never prompts or deletes, and units to return are limited to units
        /// received minus units already returned.
        /// </summary>
        private bool mSupplierReturn;
        /// <summary>
        /// Wait dialog shown during a reference rename and during doSave. saveDetails and
        /// saveGoodsReturned kill it themselves when a row fails validation.
        /// </summary>
        private FennolioWaitDiag wait;
        /// <summary>
        /// Reference number the form was opened with, read-only after construction. A differing
        /// reference box means a rename in the header checks. Only while this is empty can rows be
        /// deleted (see OrderDataGrid_SelectionChanged).
        /// </summary>
        private readonly string mOrderNumber;
        /// <summary>
        /// Delivery tax worked out by SaveHeaderButton_Click from the delivery box and tax
        /// percentage. updateOrderTotal adds it to delivery and to the line tax label, and doSave
        /// shows it in the confirmation.
        /// </summary>
        private decimal mDeliveryTaxAmount;
        /// <summary>
        /// Set after SaveButton_Click saves successfully, so CancelButton_Click no longer deletes
        /// the header row when the form closes.
        /// </summary>
        private bool mSaved;

        public delegate void refreshFunc();
        /// <summary>
        /// Static, so subscribers stay attached across every form instance until removed. It is
        /// raised only by SaveCloseButton_Click, after a successful save has closed the form.
        /// </summary>
        public static event refreshFunc callerRefreshFunc;

        /// <summary>
        /// Sealed override that only forwards to base.Text. changeFormSize sets the window title
        /// through it.
        /// </summary>
        public sealed override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        private void setDataGridTypes()
        {
            //Add CheckBox Column as last column.
            // NOTE - this is done in the Designer
        }

        /// <summary>
        /// Binds each header text box to the length of its database column, read through
        /// SdlCache.UIColumnLength, and to a list of allowed characters. The delivery box is
        /// limited to digits and dots.
        /// </summary>
        private void doEnforcing()
        {
            //NOTE: the check for length is done only when saving a clean Ref.Nr. because
            //      current rules don't allow for checking while typing...

            FennolioValidateText.initialise(RefNoTextBox, SdlCache.UIColumnLength("SdlGoodsReceivedHeader", "InvoiceNumber"), "a-z,A-Z,0-9,&, ,’,`,´,',.,-,+,(,),/,ß,ê,é,ë,è,ê,â,ä,à,å,Ä,ô,ö,ò,Å,á,ó,ú,û,ù,ü,Ö,Ü", false);
            FennolioValidateText.initialise(OrderNoTextBox, SdlCache.UIColumnLength("SdlGoodsReceivedHeader", "OrderNumber"), "a-z,A-Z,0-9,&, ,’,`,´,',.,-,+,(,),/,ß,ê,é,ë,è,ê,â,ä,à,å,Ä,ô,ö,ò,Å,á,ó,ú,û,ù,ü,Ö,Ü", true);
            FennolioValidateText.initialise(VenueAccountTextBox, SdlCache.UIColumnLength("SdlGoodsReceivedHeader", "VenueAccountNumber"), "a-z,A-Z,0-9,&, ,’,`,´,',.,-,+,(,),/,ß,ê,é,ë,è,ê,â,ä,à,å,Ä,ô,ö,ò,Å,á,ó,ú,û,ù,ü,Ö,Ü", true);
            FennolioValidateText.initialise(DeliveryTextBox, SdlCache.UIColumnLength("SdlGoodsReceivedHeader", "DeliveryCost"), "0-9,.", false);
        }

        /// <summary>
        /// Adds one entry per active user, labelled with SdlCache.DisplayName, and selects the
        /// entry of SdlCache.ActiveUserID. If that user is inactive nothing is preselected, and
        /// doChecks then asks for an employee.
        /// </summary>
        private void loadUsers()
        {
            SdlCache.EmployeeInfo be = new SdlCache.EmployeeInfo();
            foreach (SdlUser u in SdlCache.Users)
            {
                if (u.IsActive)
                {
                    be.mName = SdlCache.DisplayName(u.UserID);
                    be.mUserID = u.UserID;
                    UsersComboBox.Items.Add(be);
                    if (u.UserID == SdlCache.ActiveUserID) UsersComboBox.SelectedItem = be;
                }
            }
        }

        /// <summary>
        /// Adds every active storage area and preselects the one whose AreaID is 1. If that area is
        /// inactive the box stays unselected, and doChecks refuses to continue until one is chosen.
        /// </summary>
        private void loadStorageAreas()
        {
            SdlCache.ComboStruct sa = new SdlCache.ComboStruct();
            foreach (StorageArea s in SdlCache.StorageAreas)
            {
                if (s.IsActive)
                {
                    sa.mID = s.AreaID;
                    sa.mDesc = s.Name;
                    StorageAreaComboBox.Items.Add(sa);
                    if (s.AreaID == 1) StorageAreaComboBox.SelectedItem = sa;
                }
            }
        }

        /// <summary>
        /// Second header check for new entries, run after doChecks. The reference is compared
        /// trimmed and upper-cased with mOrderNumber. Only a changed reference is looked up in
        /// SdlGoodsReceivedHeader, so an entry reopened under its own number is not rejected as a
        /// duplicate.
        /// </summary>
        private bool checkHeaderDetails()
        {
            if (mOrderNumber != RefNoTextBox.Text.Trim().ToUpper())
            {
                if (SdlDB.DBServer.CountRows("SdlGoodsReceivedHeader", "WHERE OrderNumber=" + SdlDB.SQLString(RefNoTextBox.Text.Trim().ToUpper())) > 0)
                {
                    MessageBox.Show(this, "The Reference Number already exists !\nPlease enter another Reference Number .", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    RefNoTextBox.Focus();
                    return false;
                }
            }

            // The tax percentage and delivery amount are converted for both tax modes only to
            // prove they parse. An empty or non-numeric value in either box makes Convert throw,
            // which shows the delivery message and puts focus on the delivery box.
            try
            {
                double taxperc = Convert.ToDouble(InvTaxPercTextBox.Text.Trim());
                if (!DeliveryIncludeTaxCheckBox.Checked)
                {
                    decimal deliveryTax = Convert.ToDecimal(DeliveryTextBox.Text) * (Convert.ToDecimal(taxperc) / 100);
                }
                else
                {
                    decimal deliveryTax = Convert.ToDecimal(DeliveryTextBox.Text) * Convert.ToDecimal(taxperc) / (100 + Convert.ToDecimal(taxperc));
                }
            }
            catch
            {
                MessageBox.Show(this, "Please enter a valid delivery cost amount!", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                DeliveryTextBox.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handler for the header's Continue button. It computes mDeliveryTaxAmount, then either
        /// handles a changed reference for an existing entry or validates a new header. On success
        /// it shows the details panel through changeFormSize(false), which sets mUpdate and may
        /// open product selection.
        /// </summary>
        private void SaveHeaderButton_Click(object sender, EventArgs e)
        {
            // Stores the delivery tax that is shown in the confirmation and totals. Inclusive
            // example: 115 at 15% gives 115 × 15 / 115 = 15; exclusive: 100 × 0.15 = 15. Delivery
            // or tax text that does not parse gets the delivery message before any check.
            try
            {
                mDeliveryTaxAmount = DeliveryIncludeTaxCheckBox.Checked ? Convert.ToDecimal(DeliveryTextBox.Text) * Convert.ToDecimal(InvTaxPercTextBox.Text.Trim()) / (100 + Convert.ToDecimal(InvTaxPercTextBox.Text.Trim())) : Convert.ToDecimal(DeliveryTextBox.Text) * (Convert.ToDecimal(InvTaxPercTextBox.Text.Trim()) / 100);
            }
            catch
            {
                MessageBox.Show(this, "Please enter a valid delivery cost amount!", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                DeliveryTextBox.Focus();
                return;
            }
            // When viewing an existing entry, a changed reference is renamed in the header, detail
            // and goods-on-hand tables in one transaction, provided no other header already uses
            // it. A failed rename changes none of them and keeps the header open.
            if (mViewPrevEntry)
            {
                try
                {
                    // The raw box text is compared and written here, unlike the trimmed and
                    // upper-cased form used by checkHeaderDetails. RefNoTextBox_Leave has normally
                    // upper-cased it already.
                    if (mOrderNumber != RefNoTextBox.Text)
                    {
                        if (SdlDB.DBServer.CountRows("SdlGoodsReceivedHeader", "WHERE OrderNumber=" + SdlDB.SQLString(RefNoTextBox.Text)) > 0)
                        {
                            MessageBox.Show(this, "Reference number already exists! \nPlease correct this before continuing.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            RefNoTextBox.Focus();
                            RefNoTextBox.SelectAll();
                            return;
                        }
                        wait = new FennolioWaitDiag("Updating Reference Number...", "Updating");
                        this.Cursor = Cursors.WaitCursor;
                        SdlDB.DBServer.SetDataSet1("SET XACT_ABORT ON; BEGIN TRAN; UPDATE SdlGoodsReceivedHeader SET OrderNumber=" + SdlDB.SQLString(RefNoTextBox.Text) + " WHERE OrderNumber=" + SdlDB.SQLString(mOrderNumber)
                            + "; UPDATE SdlGoodsReceivedDetail SET OrderNumber=" + SdlDB.SQLString(RefNoTextBox.Text) + " WHERE OrderNumber=" + SdlDB.SQLString(mOrderNumber)
                            + "; UPDATE SdlGoodsOnHand SET OrderNumber=" + SdlDB.SQLString(RefNoTextBox.Text) + " WHERE OrderNumber=" + SdlDB.SQLString(mOrderNumber) + "; COMMIT TRAN;");
                        wait.kill();
                        this.Cursor = Cursors.Default;
                    }
                }
                catch (Exception ex)
                {
                    if (wait != null)
                        wait.kill();
                    this.Cursor = Cursors.Default;
                    MessageBox.Show(this, "The Reference Number could not be updated !\n" + ex.Message, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                // Whether or not the reference changed, the totals are refreshed and the details
                // panel is shown without running doChecks or checkHeaderDetails.
                updateOrderTotal();
                changeFormSize(false);
                return;
            }

            // A new entry must pass doChecks and then checkHeaderDetails. Only then is the grid
            // enabled and the header group disabled, so tax percentage, delivery and discount
            // cannot be edited while rows are being priced.
            if (doChecks())
            {
                if (checkHeaderDetails())
                {
                    OrderDataGrid.Enabled = true;
                    HeaderGroupBox.Enabled = false;
                    updateOrderTotal();
                    changeFormSize(false);
                }
            }
        }

        /// <summary>
        /// Builds one DetailsStruct per grid row and stores them all with a single
        /// SaveGoodsReceivedDetails call. It returns false at the first row lacking a product,
        /// units or unit price, after a message and closing the wait dialog. Each product's cost
        /// price is saved row by row before the batch call, so those updates stand even if the
        /// batch save later fails.
        /// </summary>
        private bool saveDetails()
        {
            var recordSet = new List<DetailsStruct>();

            //load data
            foreach (DataGridViewRow r in OrderDataGrid.Rows)
            {
                if (!r.IsNewRow)
                {
                    DetailsStruct detail = new DetailsStruct
                    {
                        OrderNumber = RefNoTextBox.Text.Trim(),
                        // Proper fix for Bug SPMS-9921 - this handles setting the ProductID in tag
                        ProductID = r.Cells[hdrProduct.Index].Value != null ? (int)r.Tag : 0
                    };

                    if (r.Cells["hdrProduct"].Value == null)
                    {
                        MessageBox.Show("Please select a product first !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        wait.kill();
                        return false;
                    }

                    if (r.Cells["hdrNumUnits"].Value == null)
                    {
                        MessageBox.Show("Please enter the number of units received !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        wait.kill();
                        return false;
                    }

                    if (r.Cells["hdrUnitPrice"].Value == null)
                    {
                        MessageBox.Show("Please enter the unit price !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        wait.kill();
                        return false;
                    }

                    // Unit cost is the exclusive line total divided by units received, less the
                    // per-unit share of the exclusive line discount. Example: total excl 100, 4
                    // units, discount excl 8 gives 25 − 2 = 23. This discounted figure also
                    // becomes the product's cost price below.
                    detail.UnitsReceived = Convert.ToDecimal(r.Cells["hdrNumUnits"].Value);
                    detail.UnitPrice = Convert.ToDecimal(r.Cells["hdrTotalExcl"].Value) / Convert.ToDecimal(r.Cells["hdrNumUnits"].Value);
                    // hdrTotalUnits is used when positive, otherwise units received. For example,
                    // 4 bottles measured at 750 ml give 3000, and 4 plain units give 4. Goods on
                    // hand starts at the same amount.
                    detail.TotalUnits = Convert.ToDecimal(Convert.ToDecimal(r.Cells["hdrTotalUnits"].Value.ToString()) > 0 ? r.Cells["hdrTotalUnits"].Value.ToString() : r.Cells["hdrNumUnits"].Value.ToString());
                    detail.TotalGoodsOnHand = detail.TotalUnits;
                    detail.TaxPercentage = Convert.ToDouble(r.Cells["hdrTaxPerc"].Value);

                    //Measurements: Either mg, ml or Units
                    if (r.Cells["hdrMeasurement"].Value != null)
                    {
                        // The measurement type text picks a weight or volume ID lookup by the
                        // measurement text. "Units", or no measurement at all, stores 0.
                        if (r.Cells["hdrMeasurementType"].Value.ToString() == "mg") detail.MeasurementID = SdlCache.GetProductWeightID(r.Cells["hdrMeasurement"].Value.ToString());
                        else if (r.Cells["hdrMeasurementType"].Value.ToString() == "ml") detail.MeasurementID = SdlCache.GetProductVolumeID(r.Cells["hdrMeasurement"].Value.ToString());
                        else if (r.Cells["hdrMeasurementType"].Value.ToString() == "Units") detail.MeasurementID = 0;

                    }
                    else detail.MeasurementID = 0;

                    detail.Discount = Convert.ToDecimal(r.Cells["hdrLineItemDiscountExcl"].Value.ToString());

                    detail.UnitPrice -= detail.Discount / Convert.ToDecimal(r.Cells["hdrNumUnits"].Value);
                    //Retrive product
                    recordSet.Add(detail);

                    // The cached product object gets the discounted unit cost and is saved
                    // immediately through SaveProduct. The detail is added to the record set
                    // first, so the batch still contains it if this call throws.
                    SdhProduct localprod = SdlCache.GetProduct(detail.ProductID);
                    localprod.CostPrice = detail.UnitPrice;

                    SdlDB.DBServer.SaveProduct(ref localprod);
                }
            }

            //save all the details in one transaction
            return SdlDB.DBServer.SaveGoodsReceivedDetails(recordSet);
        }

        /// <summary>
        /// Records supplier returns in two passes. First every row must have a product, units and a
        /// unit price. Then a return record is built for each row with positive units to return.
        /// The user must confirm the full list before SaveGoodsReturnedDetails runs. It returns
        /// false when nothing qualifies, when the user declines, or when a stock item lacks enough
        /// balance.
        /// </summary>
        private bool saveGoodsReturned()
        {
            // get the storage area
            SdlCache.ComboStruct sad = (SdlCache.ComboStruct)StorageAreaComboBox.SelectedItem;
            // Header storage area used as the default source of returned stock. The cast needs a
            // selected ComboStruct; doChecks enforces a selection for new entries.
            int tempSAID = Convert.ToInt32(sad.mID.ToString());

            List<GoodsReturnDetailsStruct> recordSet = new List<GoodsReturnDetailsStruct>();
            List<string> lsProductInstructions = new List<string>();
            GoodsReturnDetailsStruct grDetails;
            string orderNumber = RefNoTextBox.Text.Trim();
            SdhProduct prod = null;
            decimal unitsReturned = 0;
            int goodsID = -1;
            double taxPerc = 0;
            decimal totalGoodsOnHand = 0;
            int measurementID = 0;

            // defend against edge case
            foreach (DataGridViewRow r in OrderDataGrid.Rows)
            {
                if (!r.IsNewRow)
                {
                    if (r.Cells[this.hdrProduct.Index].Value == null)
                    {
                        MessageBox.Show("Please select a product first !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        wait.kill();
                        return false;
                    }

                    if (r.Cells[this.hdrNumUnits.Index].Value == null)
                    {
                        MessageBox.Show("Please enter the number of units received !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        wait.kill();
                        return false;
                    }

                    if (r.Cells[this.hdrUnitPrice.Index].Value == null)
                    {
                        MessageBox.Show("Please enter the unit price !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        wait.kill();
                        return false;
                    }
                }
            }

            foreach (DataGridViewRow r in OrderDataGrid.Rows)
            {
                // Rows with zero, negative or empty units to return are skipped. Convert.ToDecimal
                // turns a null cell into 0.
                unitsReturned = Convert.ToDecimal(r.Cells[this.hdrUnitsToReturn.Index].Value);
                if (unitsReturned <= 0)
                {
                    continue;
                }

                // The product comes from the row Tag set by addGRVProducts. Rows whose product is
                // not in the cache are skipped without a message.
                prod = SdlCache.GetProduct((int)r.Tag);
                if (prod == null)
                {
                    continue;
                }

                goodsID = Convert.ToInt32(r.Cells[hdrGoodsID.Index].Value);
                taxPerc = Convert.ToDouble(r.Cells[hdrTaxPerc.Index].Value);
                // Same rule as saveDetails: total measured units when positive, otherwise units
                // received.
                totalGoodsOnHand = Convert.ToDecimal((Convert.ToDecimal(r.Cells[this.hdrTotalUnits.Index].Value) > 0) ? r.Cells[this.hdrTotalUnits.Index].Value : r.Cells[hdrNumUnits.Index].Value);
                measurementID = 0;

                //Measurements: Either mg, ml or Units
                if (r.Cells[this.hdrMeasurement.Index].Value != null)
                {
                    if (r.Cells[this.hdrMeasurementType.Index].Value.ToString() == "mg") measurementID = SdlCache.GetProductWeightID(r.Cells[this.hdrMeasurement.Index].Value.ToString());
                    else if (r.Cells[this.hdrMeasurementType.Index].Value.ToString() == "ml") measurementID = SdlCache.GetProductVolumeID(r.Cells[this.hdrMeasurement.Index].Value.ToString());
                    else if (r.Cells[this.hdrMeasurementType.Index].Value.ToString() == "Units") measurementID = 0;
                }

                decimal unitPrice;
                // TryParse leaves the price at 0 instead of throwing when the unit price text does
                // not parse.
                decimal.TryParse(r.Cells[this.hdrUnitPrice.Index].Value.ToString(), out unitPrice);
                grDetails = new GoodsReturnDetailsStruct();
                grDetails.GoodsID = goodsID;
                grDetails.OrderNumber = orderNumber;
                grDetails.ProductID = prod.ProductID;
                grDetails.UnitPrice = unitPrice;
                grDetails.TaxPercentage = taxPerc;
                grDetails.TotalGoodsOnHand = totalGoodsOnHand;
                grDetails.MeasurementID = measurementID;
                grDetails.UnitsReturned = unitsReturned;

                if (prod.IsStockItem)
                {
                    // Both sides are measured amounts: the summed goods on hand balance, and the
                    // units converted by unitsToMeasurement. For example, returning 2 bulk volume
                    // units needs a balance of at least 2000 in the selected area.
                    decimal grvUnitsRemaining = getRemainingGRVAmmount(grDetails.OrderNumber, grDetails.ProductID, tempSAID);
                    decimal measureUnitsReturn = unitsToMeasurement(grDetails.ProductID, grDetails.UnitsReturned);

                    // check first if the GRV amount is big enough to return the product...
                    if (grvUnitsRemaining < measureUnitsReturn)
                    {
                        // check if the GRV has the product, without specifying the storage area...
                        decimal grvProductBalance = SdlDB.DBServer.GetGRVProductBalanceInAllStorageAreas(grDetails.ProductID, grDetails.OrderNumber);
                        // When even all storage areas together lack the balance, the user is
                        // warned and false is returned. Records built for earlier rows are dropped
                        // and nothing is saved.
                        if (grvProductBalance < measureUnitsReturn)
                        {
                            // warn user that there is not enough stock to return on the GRV
                            MessageBox.Show("Can not return stock amount as there is only " + grvProductBalance.ToString("0.00") + " " + r.Cells[hdrMeasurementType.Index].Value.ToString()
                                          + " of stock remaining for this product (" + r.Cells[hdrProduct.Index].Value.ToString() + ") for the GRV!", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }
                        else
                        {
                            // the GRV has the product but this was not in the relevant storage area... ask the user where to take stock from for each product on the returns list
                            var mustOpenGrvSaForm =
                                (from DataGridViewRow row in OrderDataGrid.Rows
                                 where (int)row.Tag == grDetails.ProductID
                                 select row)
                                 .Count() > 0;

                            // open the form to allow user to specify the storage areas for returns. This might initiate multiple entries into the goods return
                            var frmGrvSa = new GoodsReturnByStorageArea(grDetails.ProductID, grDetails.OrderNumber, grDetails.UnitsReturned,
                               mustOpenGrvSaForm ? (decimal?)grDetails.UnitPrice : null);
                            // The dialog lets the user split the units over storage areas. Each
                            // ReturnData entry becomes its own record, so one grid row can yield
                            // several. If the dialog returns nothing, this row adds no record and
                            // does not appear in the confirmation.
                            frmGrvSa.ShowDialog();
                            if ((frmGrvSa.ReturnData != null) && (frmGrvSa.ReturnData.Count > 0))
                            {
                                foreach (var rets in frmGrvSa.ReturnData)
                                {
                                    // A separate copy per entry keeps each record's storage area
                                    // and units independent of the others built from the same row.
                                    GoodsReturnDetailsStruct grDetails2 = cloneGoodsReturnDetails(grDetails);
                                    grDetails2.StorageAreaID = rets.StorageAreaID;
                                    grDetails2.UnitsReturned = rets.UnitsToReturn;
                                    recordSet.Add(grDetails2);
                                    lsProductInstructions.Add(r.Cells[hdrProduct.Index].Value.ToString() + " (" + grDetails2.UnitsReturned.ToString() + " units - " + SdlCache.GetStorageAreaName(grDetails2.StorageAreaID) + ") \n");
                                }
                            }
                        }
                    }
                    else 
                    {
                        // the GRV has the required amount in the relevant storage area... continue
                        grDetails.StorageAreaID = tempSAID;
                        // Enough balance in the header's storage area: the whole return is taken
                        // from it.
                        recordSet.Add(grDetails);
                        lsProductInstructions.Add(r.Cells[hdrProduct.Index].Value.ToString() + " (" + grDetails.UnitsReturned.ToString() + " units) \n");
                    }
                }
                else
                {
                    // Non-stock items skip every balance check and carry storage area -1.
                    grDetails.StorageAreaID = -1; // not a stock item...
                    recordSet.Add(grDetails); 
                    lsProductInstructions.Add(r.Cells[hdrProduct.Index].Value.ToString() + " (" + grDetails.UnitsReturned.ToString() + " units) \n");
                }
            }

            // The confirmation lists one line per record, with storage areas for split returns.
            // Only Yes saves, under the active user.
            if (recordSet.Count > 0)
            {
                StringBuilder sAgreement = new StringBuilder();
                sAgreement.Append("The following products will be returned to " + mAccount.name + " :\n");
                foreach (string producs in lsProductInstructions)
                {
                    sAgreement.Append(producs.ToString());
                }
                sAgreement.Append("\nContinue ?");

                if (MessageBox.Show(this, sAgreement.ToString(), "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    return SdlDB.DBServer.SaveGoodsReturnedDetails(recordSet, SdlCache.ActiveUserID);
                }
            }
            return false;
        }

        /// <summary>
        /// Copies every field one by one. A field added to GoodsReturnDetailsStruct must be copied
        /// here too, or the split records built in saveGoodsReturned lose it.
        /// </summary>
        private GoodsReturnDetailsStruct cloneGoodsReturnDetails(GoodsReturnDetailsStruct pGrDetails)
        {
            GoodsReturnDetailsStruct grds = new GoodsReturnDetailsStruct();
            grds.GoodsID = pGrDetails.GoodsID;
            grds.OrderNumber = pGrDetails.OrderNumber;
            grds.ProductID = pGrDetails.ProductID;
            grds.UnitsReturned = pGrDetails.UnitsReturned;
            grds.UnitPrice = pGrDetails.UnitPrice;
            grds.TaxPercentage = pGrDetails.TaxPercentage;
            grds.MeasurementID = pGrDetails.MeasurementID;
            grds.TotalGoodsOnHand = pGrDetails.TotalGoodsOnHand;
            grds.StorageAreaID = pGrDetails.StorageAreaID;
            return grds;
        }

        /// <summary>
        /// Converts a unit count to the measured amount compared with goods on hand balances. Bulk
        /// weight multiplies by 1,000,000, bulk volume by 1000, and other weight or volume products
        /// by their SalesQuantity. Anything else is returned unchanged. Example: 3 non-bulk volume
        /// units with SalesQuantity 750 give 2250.
        /// </summary>
        private decimal unitsToMeasurement(int pProductID, decimal pUnits)
        {
            decimal retVal = 0;
            switch (SdlCache.GetProductMeasurementType(pProductID))
            {
                case MeasurementTypes.Weight:
                    // weight...
                    SdhProduct prodWgt = SdlCache.GetProduct(pProductID);
                    if (prodWgt.IsBulkProduct)
                    {
                        retVal = pUnits * 1000000;
                    }
                    else
                    {
                        retVal = pUnits * prodWgt.SalesQuantity;
                    }
                    break;
                case MeasurementTypes.Volume:
                    // volume...
                    SdhProduct prodVol = SdlCache.GetProduct(pProductID);
                    if (prodVol.IsBulkProduct)
                    {
                        retVal = pUnits * 1000;
                    }
                    else
                    {
                        retVal = pUnits * prodVol.SalesQuantity;
                    }
                    break;

                default:
                    // assume units
                    retVal = pUnits;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Sums BalanceAvail for one order, product and storage area, ignoring negative balances.
        /// It returns 0 when the query gives no table or no rows; two rows of 500 and 250 give 750.
        /// NOLOCK reads without waiting on other transactions' locks.
        /// </summary>
        private decimal getRemainingGRVAmmount(string pOrderNumber, int pProductID, int pStorageAreaID)
        {
            decimal balance = 0;
            string stQry = "SELECT BalanceAvail "
                + "FROM SdlGoodsOnHand (NOLOCK) "
                + "WHERE OrderNumber=" + SdlDB.SQLString(pOrderNumber) + " AND BalanceAvail>=0 AND ProductID=" + pProductID.ToString()
                + " AND StorageAreaID=" + pStorageAreaID.ToString();

            DataTable dt = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(stQry));
            if (dt == null)
                return 0;
            foreach (DataRow r in dt.Rows)
            {
                balance = balance + SdlDB.SQLGetDecimal(r[0]);
            }
            return balance;
        }

        /// <summary>
        /// Pre-save check for receipts. It fails on an empty grid, on a product cell holding an
        /// empty string, or on units received of 0 or less; an empty units cell converts to 0. A
        /// null product cell passes here, but saveDetails rejects it.
        /// </summary>
        private bool inputOK()
        {
            if (OrderDataGrid.Rows.Count <= 0)
            {
                MessageBox.Show("Please select a product first !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }

            foreach (DataGridViewRow r in OrderDataGrid.Rows)
            {
                if (r.IsNewRow)
                    continue;

                if (r.Cells[hdrProduct.Index].Value != null && r.Cells[hdrProduct.Index].Value.ToString() == "")
                {
                    MessageBox.Show("Please select a product first !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    hdrProduct.Selected = true;
                    return false;
                }

                if (Convert.ToDecimal(r.Cells[hdrNumUnits.Index].Value) <= 0)
                {
                    MessageBox.Show("Please make sure the Units Received column is completed !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    hdrNumUnits.Selected = true;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Header validation for new entries, done in a fixed order. The first failing check shows
        /// its message, focuses the field to correct and returns false. The order is: reference
        /// present, reference unique, internal order unique, stock not closed, discount numeric,
        /// supplier, storage area, employee.
        /// </summary>
        private bool doChecks()
        {
            bool valid = false;

            if (RefNoTextBox.Text == "")
            {
                MessageBox.Show("First enter the reference number !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                RefNoTextBox.Focus();
                return false;
            }


            // The trimmed reference must not exist in the received header table. While mUpdate is
            // false, its upper-cased form must also not exist as a purchase order number.
            if (SdlDB.DBServer.CountRows("SdlGoodsReceivedHeader", "WHERE OrderNumber=" + SdlDB.SQLString(RefNoTextBox.Text.Trim())) > 0 || (SdlDB.DBServer.CountRows("SdlPurchaseOrderHeader", "WHERE OrderNumber=" + SdlDB.SQLString(RefNoTextBox.Text.Trim().ToUpper())) > 0 && !mUpdate))
            {
                MessageBox.Show("The reference number already exists !\nReference numbers cannot be the same !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                RefNoTextBox.Focus();
                return false;
            }

            // Internal order numbers are checked only against purchase orders, and only while
            // mUpdate is false.
            if (SdlDB.DBServer.CountRows("SdlPurchaseOrderHeader", "WHERE InternalOrderNumber=" + SdlDB.SQLString(OrderNoTextBox.Text.Trim().ToUpper())) > 0 && !mUpdate)
            {
                MessageBox.Show("The Internal Order Number already exits on a Purchase Order !\nInternal Order Numbers cannot be the same !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                OrderNoTextBox.Focus();
                return false;
            }

            // Any closing stock row dated at or after the chosen delivery moment blocks the entry.
            // Stock closed later that day or on any later day counts; a closing dated earlier does
            // not.
            if (SdlDB.DBServer.CountRows1("SdClosingStock", DeliveryDatedateTimePicker.Value, "WHERE DateClosed >=@SelectedDate", "@SelectedDate") > 0)
            {
                MessageBox.Show("Stock has already been closed for this day, please select a different delivery date !",
                                        "Lordalia",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Stop);
                DeliveryDatedateTimePicker.Focus();
                return false;
            }


            // IsDouble reports through the ref flag, which starts false, so the flag is true only
            // if it accepts the discount text.
            FennolioValidate.mFennolioValidate.IsDouble(SupplierDiscountTextBox, ref valid);

            if (!valid)
            {
                MessageBox.Show("Supplier Discount is in incorrect format !\nPlease use '0.00' format !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                SupplierDiscountTextBox.Focus();
                return false;
            }


            if (SupplierNameTextBox.Text == "")
            {
                MessageBox.Show("First select the supplier !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                ChangeSupplierButton.Focus();
                return false;
            }

            if (StorageAreaComboBox.SelectedIndex < 0)
            {
                MessageBox.Show("First select the storage area !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                StorageAreaComboBox.Focus();
                return false;
            }

            if (UsersComboBox.SelectedIndex < 0)
            {
                MessageBox.Show("First select the employee !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                UsersComboBox.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closing while Save &amp; Close is enabled, outside supplier return mode, deletes the
        /// header row for the current reference after confirmation, unless Save has saved the entry.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            if (!mSupplierReturn)
            {
                // With Save & Close enabled, closing asks for confirmation first; answering No
                // keeps the form open with nothing deleted.
                if (SaveCloseButton.Enabled)
                {
                    if (MessageBox.Show(this, "Closing this window will cause you to lose all entries that you have entered so far and cannot be undone !\nContinue ?",
                        "Lordalia",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        if (!mSupplierReturn && !mSaved)
                        {
                            //delete the unsaved master record
                            SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1("DELETE FROM SdlGoodsReceivedHeader WHERE OrderNumber=" + SdlDB.SQLString(RefNoTextBox.Text.Trim())));
                        }

                        Close();
                        return;
                    }
                }
                else
                {
                    // With Save & Close disabled, the form closes at once without a prompt and
                    // without deleting anything.
                    Close();
                    return;
                }
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Opens the account picker and applies the chosen account to the header. A non-positive ID
        /// that is not the active venue account leaves mAccount and every field unchanged.
        /// </summary>
        private void ChangeSupplierButton_Click(object sender, EventArgs e)
        {
            SuhAccountsContacts AccContacts = new SuhAccountsContacts(SuhAccountsContacts.AccountTypes.SupplierAndVenue);
            AccContacts.ShowDialog(this);

            // Choosing the venue's own account sets tax to 0 and delivery and discount to 0.00. It
            // then disables those fields, the venue account box and both tax check boxes, so the
            // totals carry no tax, delivery or discount.
            if (AccContacts.AccountID == SdlCache.ActiveVenueAccountID)
            {
                mAccount = SdlDB.DBServer.LoadAccount(AccContacts.AccountID);

                this.SupplierNameTextBox.Text = mAccount.name;
                this.VenueAccountTextBox.Text = "Venue Account";
                this.InvTaxPercTextBox.Text = "0";
                this.DeliveryTextBox.Text = this.SupplierDiscountTextBox.Text = "0.00";

                DeliveryTextBox.Enabled = VenueAccountTextBox.Enabled = this.DeliveryIncludeTaxCheckBox.Enabled = DeliveryTextBox.Enabled = this.SupplierDiscountTextBox.Enabled = this.DiscountIncludeTaxCheckBox.Enabled = this.InvTaxPercTextBox.Enabled = false;
            }
            else if (AccContacts.AccountID > 0)
            {
                mAccount = SdlDB.DBServer.LoadAccount(AccContacts.AccountID);

                this.SupplierNameTextBox.Text = mAccount.name;
                this.VenueAccountTextBox.Text = "Venue Account";
                // The default tax rate is filled in only when the box reads exactly "0", for
                // example after switching away from the venue account. A rate the user typed is
                // kept.
                if (this.InvTaxPercTextBox.Text == "0")
                {
                    this.InvTaxPercTextBox.Text = SdlCache.GetTaxInfo(SdlCache.GetDefaultTaxID()).mPercentage.ToString();
                }

                // Re-enables every field the venue branch disabled, plus the reference box. A
                // delivery box left empty is set to 0.00 so later conversions do not throw.
                SupplierDiscountTextBox.Enabled = VenueAccountTextBox.Enabled = this.DiscountIncludeTaxCheckBox.Enabled = this.DeliveryIncludeTaxCheckBox.Enabled = this.RefNoTextBox.Enabled = this.DeliveryTextBox.Enabled = this.InvTaxPercTextBox.Enabled = true;
                if (string.IsNullOrEmpty(DeliveryTextBox.Text))
                {
                    DeliveryTextBox.Text = "0.00";
                }
            }
        }

        /// <summary>
        /// Saves in the current mode and closes only on success. The static refresh event is raised
        /// after Close.
        /// </summary>
        private void SaveCloseButton_Click(object sender, EventArgs e)
        {
            try
            {
                //Check whether all values are selected
                foreach (DataGridViewRow r in OrderDataGrid.Rows)
                {
                    bool exclVAT = (bool)r.Cells[this.hdrExclVat.Index].Value;
                }
            }
            catch { }

            if (this.doSave(this.mSupplierReturn))
            {
                Close();
                if (callerRefreshFunc != null)
                {
                    callerRefreshFunc();
                }
            }
        }

        /// <summary>
        /// A successful save here sets mSaved, which stops CancelButton_Click from deleting the
        /// header row on close.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (doSave(this.mSupplierReturn))
                mSaved = true;
        }

        /// <summary>
        /// In receipt mode it checks inputOK, asks for confirmation, then runs saveHeader,
        /// saveDetails, saveGoodsOnHand and UpdateOrderTotals, each only after the one before
        /// succeeds. In return mode it runs saveGoodsReturned and writes totals only if that
        /// succeeds. The result is true only when the whole chain for the mode succeeded.
        /// </summary>
        private bool doSave(bool isReturn = false)
        {
            bool saved = false;

            if (!isReturn)
            {
                if (!inputOK())
                {
                    return false;
                }

                // The amounts shown are the current totals boxes parsed back with getTotal, plus
                // mDeliveryTaxAmount. Answering No returns false with nothing saved.
                if (MessageBox.Show("Please verify that the information below is correct as per supplier invoice. Once captured, this cannot be reversed.\n\nOrder Total : " + this.InvoiceTotalTextBox.Text.Trim()
                        + "\nTax Total : " + this.getTotal(this.InvoiceTaxTextBox.Text).ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00")
                        + "\nDelivery Tax : " + mDeliveryTaxAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00")
                        + "\nLine Item Discount : " + this.getTotal(this.LineItemsDiscountTxb.Text).ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00")
                        + "\n\nContinue ?", "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    wait = new FennolioWaitDiag("Saving entry...", "Saving");
                    this.Cursor = Cursors.WaitCursor;
                    if (saveHeader())
                    {
                        if (saveDetails())
                        {
                            if (saveGoodsOnHand())
                            {
                                if (SdlDB.DBServer.UpdateOrderTotals(RefNoTextBox.Text.Trim(), getTotal(InvoiceTotalTextBox.Text), getTotal(InvoiceTaxTextBox.Text)))
                                {
                                    //check if update prods failed, reload prods
                                    if (SdlDB.DBServer.ReloadProducts())
                                    {
                                        // When ReloadProducts returns true, the whole product list
                                        // in SdlCache is replaced from the database.
                                        SdlCache.Products = SdlDB.DBServer.LoadAllProducts();
                                    }


                                    wait.kill();
                                    this.Cursor = Cursors.Default;

                                    // The activity entry records the delivery date and the
                                    // upper-cased reference under the active user.
                                    SdlDB.DBServer.AddActivity(string.Format("Goods Received was saved for the Delivery Date : {0}, Supplier Ref Number : {1}", DeliveryDatedateTimePicker.Value, RefNoTextBox.Text.Trim().ToUpper()), ActivityCategory.GoodsReceive, -1, SdlCache.ActiveUserID);

                                    saved = true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                saved = saveGoodsReturned();
                if (saved)
                {
                    // Totals stored for a return come from the totals boxes as currently
                    // displayed.
                    SdlDB.DBServer.UpdateOrderTotals(RefNoTextBox.Text.Trim(), getTotal(InvoiceTotalTextBox.Text), getTotal(InvoiceTaxTextBox.Text));
                }
            }
            return saved;
        }

        /// <summary>
        /// Strips everything except digits, commas, dots and minus signs, then converts in the
        /// current culture. So "R 1234.50" becomes 1234.5, and a negative total keeps its sign.
        /// Text with no digits leaves an empty string, which makes Convert throw.
        /// </summary>
        private double getTotal(string pAmount)
        {
            return Convert.ToDouble(Regex.Replace(pAmount, "[^0-9,.-]", ""));
        }

        /// <summary>
        /// Recomputes every total label and totals box from the grid rows and the header fields. It
        /// returns false only when a row's values fail to convert. In that case it resets that
        /// row's exclusive total to 0 under mIgnore and leaves the displays unchanged.
        /// </summary>
        private bool updateOrderTotal()
        {
            double linesTax = 0;
            double totalExcl = 0;
            double totalReturnUnits = 0;
            double avgcost = 0;
            double addDiscount = 0;
            double addTax = 0;
            double grandTotal = 0;
            // The header discount defaults to 0 when empty, and the tax percentage becomes a
            // fraction, so 15 gives 0.15.
            double disc = SupplierDiscountTextBox.Text.Trim().Length > 0 ? Convert.ToDouble(SupplierDiscountTextBox.Text.Trim()) : 0;
            double taxp = (Convert.ToDouble(InvTaxPercTextBox.Text.Trim().Length > 0 ? InvTaxPercTextBox.Text.Trim() : "0") / 100);

            foreach (DataGridViewRow r in OrderDataGrid.Rows)
            {
                if (r.IsNewRow)
                    continue;

                // Line tax counts only rows not ticked Ex Vat. A ticked row adds 0 even if its tax
                // cell holds a value.
                if (r.Cells[this.hdrTaxAmount.Index].Value != null)
                    linesTax += (r.Cells[this.hdrExclVat.Index].Value != null && r.Cells[this.hdrExclVat.Index].Value.ToString() != "" && (bool)r.Cells[this.hdrExclVat.Index].Value) ? 0 : Convert.ToDouble(r.Cells[this.hdrTaxAmount.Index].Value);


                if (r.Cells[this.hdrTotalExcl.Index].Value != null)
                {
                    try
                    {
                        //Calculate totals
                        totalExcl = totalExcl + Convert.ToDouble(r.Cells[this.hdrTotalExcl.Index].Value);
                        totalReturnUnits = totalReturnUnits + Convert.ToDouble(r.Cells[this.hdrNumUnitsReturned.Index].Value ?? 0);
                        avgcost = avgcost + Convert.ToDouble(r.Cells[this.hdrUnitPrice.Index].Value);
                        // Line discounts are summed inclusive of tax. The tax part of each taxed
                        // row's inclusive discount is summed separately into addTax; for example,
                        // 11.50 at 15% adds 1.50.
                        addDiscount = addDiscount + Convert.ToDouble(r.Cells[this.hdrLineItemDiscountIncl.Index].Value ?? 0);
                        if (Convert.ToDouble(r.Cells[this.hdrTaxPerc.Index].Value) > 0)
                        {
                            addTax = addTax + getTaxAmount(Convert.ToDouble(r.Cells[this.hdrTaxPerc.Index].Value), Convert.ToDouble(r.Cells[this.hdrLineItemDiscountIncl.Index].Value ?? 0));
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(this, "The value inserted is not valid!", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        mIgnore = true;
                        r.Cells[this.hdrTotalExcl.Index].Value = 0;
                        return false;
                    }
                }
            }

            // The three labels show line tax, line total with tax, and line tax plus delivery tax.
            this.LineTaxLabel.Text = "Line Tax : " + linesTax.ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00");

            this.OrderTotalLabel.Text = "Line Total (Tax incl) : " + (totalExcl + linesTax).ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00");

            this.DeliveryIncludingTaxTotalLabel.Text = "Line Tax (Incl Delivery Tax) : " + (Convert.ToDecimal(linesTax) + mDeliveryTaxAmount).ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00");

            if (SupplierDiscountTextBox.Text.Length > 0)
            {
                // The discount box always shows the discount inclusive of tax. An exclusive
                // discount of 100 at 15% is shown as 115.
                if (DiscountIncludeTaxCheckBox.Checked)
                {
                    LessDiscountTextBox.Text = disc.ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00");
                }
                else
                {
                    LessDiscountTextBox.Text = (disc * (1 + taxp)).ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00");
                }
            }
            else
            {
                LessDiscountTextBox.Text = SdlCache.ActiveVenueCurrencySymbol + " 0.00";
            }

            LineItemsDiscountTxb.Text = addDiscount.ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00");

            if (DeliveryTextBox.Text.Length > 0)
            {
                // The delivery box shows delivery inclusive of tax. An inclusive amount is shown
                // as entered; an exclusive 100 at 15% shows 100 + 15 = 115.
                PlusDeliveryTextBox.Text = (this.DeliveryIncludeTaxCheckBox.Checked ? Convert.ToDecimal(DeliveryTextBox.Text) : Convert.ToDecimal(this.DeliveryTextBox.Text) + mDeliveryTaxAmount).ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00");
            }
            else
            {
                PlusDeliveryTextBox.Text = SdlCache.ActiveVenueCurrencySymbol + " 0.00";
            }

            // Grand total = lines excl + line tax − discount (grossed up when exclusive) − line
            // discounts + delivery + delivery tax (only when delivery is exclusive). Example: 100
            // excl with 15 tax and an inclusive delivery of 115 gives 115 + 115 = 230.
            double subTotal = totalExcl + linesTax;
            double del = DeliveryTextBox.Text.Trim().Length > 0 ? Convert.ToDouble(DeliveryTextBox.Text.Trim()) : 0;
            double delTax = DeliveryIncludeTaxCheckBox.Checked ? 0 : Convert.ToDouble(mDeliveryTaxAmount);
            if (DiscountIncludeTaxCheckBox.Checked)
            {
                grandTotal = subTotal - disc - addDiscount + del + delTax;
            }
            else
            {
                grandTotal = subTotal - (disc + (disc * taxp)) - addDiscount + del + delTax;
            }

            InvoiceTotalTextBox.Text = grandTotal.ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00");

            // Tax share of an inclusive amount, p / (100 + p); at 15% this is 15/115.
            double tax = (Convert.ToDouble(InvTaxPercTextBox.Text) / (Convert.ToDouble(InvTaxPercTextBox.Text) + 100));

            double lessDiscTax = getTotal(LessDiscountTextBox.Text) * tax + addTax;
            double plusDelTax = getTotal(PlusDeliveryTextBox.Text) * tax;
            // Invoice tax = line tax + tax inside delivery − tax inside the header discount − tax
            // inside line discounts. Continuing the example: 15 + 115 × 15/115 − 0 = 30, leaving
            // 230 − 30 = 200 exclusive.
            double invoicetax = linesTax + plusDelTax - lessDiscTax;
            InvoiceTaxTextBox.Text = invoicetax.ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00");


            // For a negative grand total the exclusive figure is grand total + invoice tax. A
            // total of −50 with tax 10 shows −40, where the other branch would give −60.
            if (grandTotal < 0)
            {
                double temp = grandTotal * -1;
                temp = (temp - invoicetax) * -1;
                InvoiceTotalExclTextBox.Text = temp.ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00");
            }
            else
            {
                InvoiceTotalExclTextBox.Text = (grandTotal - invoicetax).ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00");
            }

            return true;
        }

        /// <summary>
        /// Runs after every grid cell change, including the handler's own writes. hdrTotal and
        /// hdrUnitsToReturn are validated first. Then changes are filtered by mDoDataChangeCheck,
        /// mUpdate and mIgnore. Finally totals are refreshed and the edited column's dependants
        /// recomputed, with mUpdate cleared around those writes so they stop early when they
        /// re-enter.
        /// </summary>
        private void OrderDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            double temp = 0;
            int RowIndex = e.RowIndex;
            string col = OrderDataGrid.Columns[e.ColumnIndex].Name;

            // A non-numeric inclusive total resets the row's total, tax and exclusive total to 0.
            // mIgnore is set so the reset does not trigger a recalculation.
            if (e.RowIndex > -1 && col == "hdrTotal" && OrderDataGrid.CurrentRow != null)
            {
                if (OrderDataGrid.CurrentRow.Cells["hdrTotal"].Value == null)
                    return;

                if (!Double.TryParse(OrderDataGrid.CurrentRow.Cells["hdrTotal"].Value.ToString(), out temp))
                {
                    MessageBox.Show(this, "The value inserted is not valid!", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    mIgnore = true;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value = 0;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxAmount"].Value = 0;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value = 0;
                    return;
                }
            }
            if (e.RowIndex > -1 && col == "hdrUnitsToReturn")
            {
                //Do not let users return items to supplier that have not been received.
                mUpdate = true;
                // Empty units-to-return cells in every row are set to "0" first. A non-numeric
                // value resets the edited row to 0, and in return mode Save & Close is disabled.
                for (int r = 0; r < OrderDataGrid.Rows.Count; r++)
                {
                    if (OrderDataGrid.Rows[r].Cells["hdrUnitsToReturn"].Value == null)
                    {
                        OrderDataGrid.Rows[r].Cells["hdrUnitsToReturn"].Value = "0";
                    }

                    if (!Double.TryParse(OrderDataGrid.Rows[r].Cells["hdrUnitsToReturn"].Value.ToString(), out temp))
                    {
                        OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitsToReturn"].Value = 0;
                        if (mSupplierReturn)
                            SaveCloseButton.Enabled = false;
                        return;
                    }
                }

                double retUnits = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitsToReturn"].Value);
                double returnedUnits = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrNumUnitsReturned.Index].Value);
                double unitsReceived = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrNumUnits.Index].Value);
                // In return mode the units to return may not exceed units received minus units
                // already returned. With 10 received and 2 returned, entering 9 resets the cell to
                // 0 and disables Save & Close. Outside return mode Save & Close is re-enabled.
                if (retUnits > (unitsReceived - returnedUnits) & mSupplierReturn)
                {
                    OrderDataGrid.Rows[RowIndex].Cells["hdrUnitsToReturn"].Value = "0";
                    MessageBox.Show(this, "Please enter valid amount of units to return !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    OrderDataGrid.CurrentCell = OrderDataGrid.Rows[RowIndex].Cells["hdrUnitsToReturn"];
                    mUpdate = true;
                    SaveCloseButton.Enabled = false;
                    return;
                }
                else
                {
                    SaveCloseButton.Enabled = true;
                }
            }

            // During addGRVProducts only hdrNumUnits writes go further, so each new row's unit
            // totals are derived while the row is filled.
            int chkValindex = OrderDataGrid.Columns["hdrNumUnits"] != null ? OrderDataGrid.Columns["hdrNumUnits"].Index : 9;
            if (!mDoDataChangeCheck && e.ColumnIndex != chkValindex)
            {
                return;
            }

            // Cleared by the column handlers below while they write dependent cells, so those
            // writes end here.
            if (mUpdate == false)
                return;

            if (mIgnore == true)
            {
                mIgnore = false;
                return;
            }

            if ((e.ColumnIndex >= 0) && (e.RowIndex >= 0))
            {
                if (e.ColumnIndex < 0 || e.RowIndex < 0)
                    return;
                if (!updateOrderTotal())
                    return;

                // Empty numeric cells of the edited row are set to zero, so the conversions in the
                // column cases read 0 instead of failing.
                if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value == null || OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value == DBNull.Value)
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value = 0;

                if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value == null || OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value == DBNull.Value)
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value = 0.00;

                if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].Value == null || OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value == DBNull.Value)
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].Value = 0.00;

                if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value == null || OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value == DBNull.Value)
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value = 0.00;

                if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxAmount"].Value == null || OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxAmount"].Value == DBNull.Value)
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxAmount"].Value = 0.00;

                if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value == null || OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value == DBNull.Value)
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value = 0.00;

                if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value == null || OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value == DBNull.Value)
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value = 0.00;

                if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitsToReturn"].Value == null || OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitsToReturn"].Value == DBNull.Value)
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitsToReturn"].Value = 0;

                try
                {
                    double dUnitsRecieved;
                    double invoicePrice;
                    switch (OrderDataGrid.Columns[e.ColumnIndex].Name)
                    {
                        // Reprices the remaining units after a return: remaining = received − to
                        // return − already returned. With 10 received, 2 returned, 3 to return,
                        // price 20 and 15% tax, 5 units give 100 excl, 115 incl and 15 tax. The
                        // unit price is read from the price cell's Tag, not its value.
                        case "hdrUnitsToReturn":
                            mUpdate = false;
                            double unitsToReturn = 0;
                            if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitsToReturn"].Value != null)
                            {
                                try
                                {
                                    unitsToReturn = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrUnitsToReturn.Index].Value);

                                    double pret = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrNumUnitsReturned.Index].Value);
                                    double nums = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrNumUnits.Index].Value) - unitsToReturn - pret;
                                    double price = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrUnitPrice.Index].Tag);
                                    double perc = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTaxPerc.Index].Value);
                                    double total = nums * price * (100 + perc) / 100;
                                    double totalex = nums * price;
                                    double texttax = total - totalex;

                                    OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotalExcl.Index].Value = totalex.ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotal.Index].Value = total.ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTaxAmount.Index].Value = texttax.ToString();

                                    this.updateOrderTotal();
                                }
                                catch
                                {
                                    OrderDataGrid.Rows[RowIndex].Cells["hdrUnitsToReturn"].Value = "0";
                                    MessageBox.Show(this, "Please enter a numeric value !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                    OrderDataGrid.CurrentCell = OrderDataGrid.Rows[RowIndex].Cells["hdrUnitsToReturn"];
                                    mUpdate = true;
                                    return;
                                }
                            }
                            break;
                        // When the product changes, the row takes the rate of the product type's
                        // first tax ID. Its tax amount treats units × unit price as inclusive: 4 ×
                        // 25 at 15% gives 100 × 15 / 115 ≈ 13.04.
                        case "hdrProduct":
                            SdhProduct selProduct = SdlCache.GetProduct((int)(OrderDataGrid.Rows[e.RowIndex].Tag));
                            if (selProduct == null)
                                return;
                            List<int> taxIDs = SdlDB.DBServer.GetTaxIDs(selProduct.ProductTypeID);

                            if (taxIDs != null && taxIDs.Count > 0)
                            {
                                OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value = SdlCache.GetTaxInfo(taxIDs[0]).mPercentage.ToString();
                                OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxAmount"].Value = (((Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value) * Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value)) * SdlCache.GetTaxInfo(taxIDs[0]).mPercentage) / (100 + SdlCache.GetTaxInfo(taxIDs[0]).mPercentage)).ToString();
                            }

                            break;
                        // Recomputes the measured total from the chosen volume or weight: the
                        // amount per unit times units received. "< None >" sets the total to 0.
                        case "hdrMeasurement":
                            if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrMeasurementType"].Value.ToString() == "ml")
                            {
                                if (OrderDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != "< None >")
                                {
                                    int vol = SdlCache.GetProductVolume(SdlCache.GetProductVolumeID(OrderDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString())).AmountInML;
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value = vol * Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value);
                                }
                                else OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value = 0;
                            }
                            else if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrMeasurementType"].Value.ToString() == "mg")
                            {
                                if (OrderDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != "< None >")
                                {
                                    int wgt = SdlCache.GetProductWeight(SdlCache.GetProductWeightID(OrderDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString())).AmountInMG;
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value = wgt * Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value);
                                }
                                else OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value = 0;
                            }
                            break;
                        // Checks that units received parse, then derives the measured total and
                        // its display text, then the row's exclusive total, inclusive total and
                        // tax. Finally it refreshes the order totals.
                        case "hdrNumUnits":
                            mUpdate = false;
                            temp = 0;
                            if (e.RowIndex > -1 && (OrderDataGrid.Columns[e.ColumnIndex].Name == "hdrNumUnits") && (OrderDataGrid.CurrentRow != null))
                            {
                                if (OrderDataGrid.CurrentRow.Cells["hdrNumUnits"].Value == null)
                                    return;

                                if (!Double.TryParse(OrderDataGrid.CurrentRow.Cells["hdrNumUnits"].Value.ToString(), out temp))
                                {
                                    MessageBox.Show(this, "Please enter only numbers!", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value = 0;
                                    mUpdate = true;
                                    return;
                                }
                            }


                            if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrMeasurementType"].Value.ToString().ToUpper().Contains("ML"))
                            {
                                if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrMeasurement"].Value.ToString() != "< None >")
                                {
                                    int amountMentioned = 0;
                                    try
                                    {
                                        amountMentioned = SdlCache.GetProductVolume(SdlCache.GetProductVolumeID(OrderDataGrid.Rows[e.RowIndex].Cells["hdrMeasurement"].Value.ToString())).AmountInML;
                                    }
                                    catch
                                    {
                                        amountMentioned = -1;
                                    }

                                    // When the volume lookup fails, 1000 is used per unit. The
                                    // display text is in ML under 1000 and in litres from 1000 up:
                                    // 4 × 750 = 3000 shows "3 Litres", 1.5 litres shows "1.5
                                    // Litre".
                                    if (amountMentioned < 0) amountMentioned = 1000;
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value = amountMentioned * Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value);

                                }

                                if (Convert.ToDecimal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value) < 1000)
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotNumUnits"].Value = Convert.ToDecimal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value).ToString() + " ML";
                                else
                                {
                                    decimal lts = Convert.ToDecimal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value) / 1000;
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotNumUnits"].Value = lts >= 2 ? lts.ToString() + " Litres" : lts.ToString() + " Litre";
                                }
                            }
                            else if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrMeasurementType"].Value.ToString().ToUpper().Contains("MG"))
                            {
                                if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrMeasurement"].Value.ToString() != "< None >")
                                {
                                    int amountMentioned = 0;
                                    try
                                    {
                                        amountMentioned = SdlCache.GetProductWeight(SdlCache.GetProductWeightID(OrderDataGrid.Rows[e.RowIndex].Cells["hdrMeasurement"].Value.ToString())).AmountInMG;
                                    }
                                    catch
                                    {
                                        amountMentioned = -1;
                                    }

                                    // When the weight lookup fails, 1,000,000 is used per unit.
                                    // The display is in grams below 1,000,000 and in KG from
                                    // there: 500,000 shows "500 Grams", 2,000,000 shows "2 KG".
                                    if (amountMentioned < 0) amountMentioned = 1000000;

                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value = amountMentioned * Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value);
                                }

                                if (Convert.ToDecimal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value) < 1000000)
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotNumUnits"].Value = (Convert.ToDecimal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value) / 1000).ToString() + " Grams";
                                else
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotNumUnits"].Value = (Convert.ToDecimal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value) / 1000000).ToString() + " KG";
                            }
                            else
                            {
                                // Plain unit products use units received as their total.
                                OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value = OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value;
                                OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotNumUnits"].Value = Convert.ToDecimal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalUnits"].Value).ToString() + " Units";
                            }

                            dUnitsRecieved = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value);
                            invoicePrice = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value);
                            OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value = (dUnitsRecieved * invoicePrice).ToString();
                            // The inclusive total uses the header tax rate, not the row's
                            // hdrTaxPerc. 4 units at 25 with 15% give 100 excl and 115 incl. The
                            // tax amount is the difference, 15, or 0 for an Ex Vat row.
                            OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value = this.addTax(Convert.ToDouble(InvTaxPercTextBox.Text), dUnitsRecieved * invoicePrice).ToString();
                            OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxAmount"].Value = (Convert.ToBoolean(OrderDataGrid.Rows[e.RowIndex].Cells["hdrExclVat"].Value) ? 0 : Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotal.Index].Value) - Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotalExcl.Index].Value)).ToString();

                            updateOrderTotal();
                            mUpdate = true;
                            break;

                        // Editing the inclusive total derives everything else from it at the
                        // header tax rate. Example: 115 over 4 units at 15% gives tax 15, excl
                        // 100, unit price 25, unit incl 28.75. With zero units the total is reset
                        // to 0 and the user asked for units first.
                        case "hdrTotal":
                            mUpdate = false;
                            if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value != null)
                            {
                                if (Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value) > 0)
                                {
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value = Convert.ToDouble(InvTaxPercTextBox.Text);
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxAmount"].Value = ((Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotal.Index].Value) * Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value)) / (100 + Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value))).ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value = (Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotal.Index].Value) - Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTaxAmount.Index].Value)).ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value = (Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotalExcl.Index].Value) / Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrNumUnits.Index].Value)).ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].Value = this.addTax(Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value), Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value)).ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotal.Index].Value).ToString();
                                }
                                else
                                {
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value = 0;
                                    MessageBox.Show(this, "Please enter the number of units first !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                            }

                            updateOrderTotal();
                            mUpdate = true;
                            break;


                        // Editing the exclusive total of an Ex Vat row sets tax and tax rate to 0,
                        // so the inclusive total equals it. The unit price becomes the total
                        // divided by units, for example 100 / 4 = 25, and the inclusive unit price
                        // equals it.
                        case "hdrTotalExcl":
                            mUpdate = false;
                            if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value != null)
                            {
                                if (Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value) > 0)
                                {

                                    if (((string)OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value).Contains("."))
                                        OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value = (Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value) * 1).ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotalExcl.Index].Value).ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxAmount"].Value = 0;
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value = 0;
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value =
                                        (Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotalExcl.Index].Value) / Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrNumUnits.Index].Value)).ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].Value = this.addTax(Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value), Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value)).ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotalExcl.Index].Value).ToString();

                                }
                                else
                                {
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value = 0;
                                    MessageBox.Show(this, "Please enter the number of units first !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                            }

                            updateOrderTotal();
                            mUpdate = true;
                            break;

                        // Editing the inclusive unit price multiplies it by units into the
                        // inclusive total, then derives tax, exclusive total and exclusive unit
                        // price at the header rate. Example: 28.75 × 4 = 115, tax 15, excl 100,
                        // unit 25.
                        case "hdrUnitPriceIncl":
                            mUpdate = false;
                            if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value != null && OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value != DBNull.Value)
                            {
                                double num = getTotal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value.ToString());

                                if (num > 0)
                                {

                                    double totalIncl = getTotal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].Value.ToString()) * num;
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value = totalIncl.ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value = Convert.ToDouble(InvTaxPercTextBox.Text);
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxAmount"].Value = ((Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotal.Index].Value) * Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value)) / (100 + Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value))).ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value = (Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotal.Index].Value) - Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTaxAmount.Index].Value)).ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value = (Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotalExcl.Index].Value) / Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrNumUnits.Index].Value)).ToString();

                                }
                                else
                                {
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].Value = 0.00;
                                    MessageBox.Show(this, "Please enter the number of units first !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                            }

                            updateOrderTotal();
                            mUpdate = true;
                            break;

                        // Editing the exclusive unit price multiplies it by units into the
                        // exclusive total. Tax and tax rate become 0, so the inclusive total and
                        // inclusive unit price equal the exclusive ones.
                        case "hdrUnitPrice":
                            mUpdate = false;
                            if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value != null && OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value != DBNull.Value)
                            {
                                double num = getTotal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrNumUnits"].Value.ToString());

                                if (num > 0)
                                {

                                    double total = getTotal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value.ToString()) * num;
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value = total.ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotalExcl.Index].Value).ToString();
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxAmount"].Value = 0;
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value = 0;
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].Value = this.addTax(Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value), Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value)).ToString();

                                }
                                else
                                {
                                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value = 0.00;
                                    MessageBox.Show(this, "Please enter the number of units first !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                            }

                            updateOrderTotal();
                            mUpdate = true;
                            break;

                        // The inclusive line discount is re-stored as a plain number and its
                        // exclusive counterpart derived at the row's tax rate; 11.50 at 15% gives
                        // 10.
                        case "hdrLineItemDiscountIncl":
                            mUpdate = false;
                            if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountIncl"].Value != null && OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountIncl"].Value != DBNull.Value)
                            {
                                double inclDiscountAmt = getTotal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountIncl"].Value.ToString());
                                double inclDiscountPerc = getTotal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value.ToString());

                                OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountIncl"].Value = inclDiscountAmt.ToString();
                                OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountExcl"].Value = removeTax(inclDiscountPerc, inclDiscountAmt).ToString();
                            }

                            updateOrderTotal();
                            mUpdate = true;
                            break;
                        // The exclusive line discount gets its inclusive counterpart at the row's
                        // tax rate; 10 at 15% gives 11.50.
                        case "hdrLineItemDiscountExcl":
                            mUpdate = false;
                            if (OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountExcl"].Value != null && OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountExcl"].Value != DBNull.Value)
                            {
                                double exclDiscountAmt = getTotal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountExcl"].Value.ToString());
                                double exclDiscountPerc = getTotal(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value.ToString());

                                OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountExcl"].Value = exclDiscountAmt.ToString();
                                OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountIncl"].Value = addTax(exclDiscountPerc, exclDiscountAmt).ToString();
                            }

                            updateOrderTotal();
                            mUpdate = true;
                            break;
                    }
                }
                catch
                {
                    // Any conversion failure inside the column cases restores mUpdate so later
                    // edits still recalculate. Cells already written before the failure keep their
                    // new values.
                    mUpdate = true;
                }
            }
        }

        /// <summary>
        /// Every grid data error shows the whole-numbers message and resets the editor text to "0".
        /// Units cells typed as int in addGRVProducts are one source of such errors.
        /// </summary>
        private void OrderDataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(this, "Please enter only whole numbers when the measurement is in units !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            OrderDataGrid.EditingControl.Text = "0";
        }

        /// <summary>
        /// Requires the user to hold the permission checked by ActiveUserMayExecute. After a
        /// product is created, it is added to the grid as one zero-valued selection through
        /// addGRVProducts, so the new row gets the same tag, colours and measurement setup as
        /// selected products.
        /// </summary>
        private void AddProductButton_Click(object sender, EventArgs e)
        {
            if (!SdlCache.ActiveUserMayExecute(917, this))
                return;

            SuhProduct prod = new SuhProduct(-1, -1); //Second parameter indicate an add only mode is to be used
            prod.ShowDialog(this);

            if (prod.NewAddedProductID > 0)
            {
                SdhProduct tmpAddedProduct = SdlCache.GetProduct(prod.NewAddedProductID);
                // The new product must already be in the cache with a positive ID. Otherwise the
                // failure is logged and reported, and no row is added.
                if ((tmpAddedProduct == null) || (tmpAddedProduct.ProductID <= 0))
                {
                    SdlDB.WriteLog("Could NOT find product in Cache after user added it from GRV 'AddProductButton_Click()' (Name: " + 
                                   prod.AddedProductStr + ", ID: " + prod.NewAddedProductID + ")", SdlDB.LogType.Error);
                    MessageBox.Show(this, "Could not add '" + prod.AddedProductStr + "' to GRV !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }

                // This section fixes 'SPMS-9921'
                List<GoodsRecieveProductSelect.ProductDetails> tmpSelectedProducts = new List<GoodsRecieveProductSelect.ProductDetails>();
                tmpSelectedProducts.Add(new GoodsRecieveProductSelect.ProductDetails
                {
                    ProdID = prod.NewAddedProductID,
                    UnitsRecieved = "0",
                    TotalUnitsRecieved = "0",
                    UnitPriceTaxExcl = "0",
                    TaxAmmount = "0",
                    TotalExcl = "0",
                    TotalIncl = "0",
                    TotalUnits = "0",
                    ExVatTick = false,
                    Discount = "0"
                });

                if ((tmpSelectedProducts != null) && (tmpSelectedProducts.Count > 0))
                {
                    addGRVProducts(tmpSelectedProducts);
                }
            }
        }

        /// <summary>
        /// Reference and order number boxes are upper-cased when focus leaves them. The duplicate
        /// checks compare upper-cased text against the database.
        /// </summary>
        private void OrderNoTextBox_Leave(object sender, EventArgs e)
        {
            OrderNoTextBox.Text = OrderNoTextBox.Text.ToUpper();
        }

        private void DeliveryTextBox_TextChanged(object sender, EventArgs e)
        {

        }

        private void SupplierDiscountTextBox_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// An empty tax box is set to 0.00 at once, so the tax conversions in updateOrderTotal and
        /// the column handlers never see an empty string.
        /// </summary>
        private void InvTaxPercTextBox_TextChanged(object sender, EventArgs e)
        {
            if (InvTaxPercTextBox.Text.Trim().Length <= 0)
                InvTaxPercTextBox.Text = "0.00";
        }

        private void DiscountIncludeTaxCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Changing how the header discount is treated only redisplays totals; no row is
            // changed.
            updateOrderTotal();
        }

        /// <summary>
        /// Switches between the small header layout and the large details layout, then centres the
        /// form on the primary screen's working area. With a working width of 1920 and a form width
        /// of 958, X is 481.
        /// </summary>
        public void changeFormSize(bool pShowHeader)
        {
            if (pShowHeader)
            {
                Size = new Size(312, 409);
                HeaderGroupBox.Visible = true;
                DetailsPanel.Visible = false;
            }
            else
            {
                // Entering the details view turns on recalculation in
                // OrderDataGrid_CellValueChanged. The title reads mAccount.name, so an account
                // must have been chosen.
                mUpdate = true;
                Size = new Size(958, 700);
                DetailsPanel.Size = new Size(940, 648);
                HeaderGroupBox.Visible = false;
                DetailsPanel.Visible = true;
                // Centres the details panel inside the form, leaving 10 pixels across and 20 down
                // for the window frame.
                DetailsPanel.Location = new Point((this.Width - DetailsPanel.Width - 10) / 2, (this.Height - DetailsPanel.Height - 20) / 2);
                Text = "Goods Receive Entry - " + OrderNoLabel.Text + " " + OrderNoTextBox.Text + " / Supplier Ref : " + RefNoTextBox.Text + " / Supplier Name : " + mAccount.name;
            }

            Location = new Point((System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - Width) / 2, (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - Height) / 2);

            // An empty grid opens product selection straight away through the Select Products
            // button.
            if (OrderDataGrid.Rows.Count <= 0)
                AddProducts.PerformClick();
        }

        private void AddProducts_Click(object sender, EventArgs e)
        {
            List<int> currentProductsInGrv = new List<int>();
            foreach (DataGridViewRow row in OrderDataGrid.Rows)
            {
                currentProductsInGrv.Add((int)row.Tag);
            }

            // Product selection receives the header tax text. Its chosen products are added only
            // when the dialog returns a list, so cancelling adds nothing.
            GoodsRecieveProductSelect frm = new GoodsRecieveProductSelect(InvTaxPercTextBox.Text);
            frm.ShowDialog(this);
 
            if(frm.SelectedProducts != null)
                addGRVProducts(frm.SelectedProducts);
         
        }

        /// <summary>
        /// Appends one grid row per selected product, filling the cell values, tax rate, inclusive
        /// discount, editable cells, product tag and measurement columns. mDoDataChangeCheck is
        /// cleared during the fill, so only units writes trigger recalculation. Totals are
        /// refreshed once all rows are in.
        /// </summary>
        private void addGRVProducts(List<GoodsRecieveProductSelect.ProductDetails> pSelectedProducts)
        {
            if ((pSelectedProducts == null) || (pSelectedProducts.Count <= 0))
            {
                return;
            }

            mDoDataChangeCheck = false;

            foreach (GoodsRecieveProductSelect.ProductDetails pd in pSelectedProducts)
            {
                OrderDataGrid.ReadOnly = false;

                OrderDataGrid.Rows.Add();
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrProduct"].Value = SdlCache.GetProductName(pd.ProdID);
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrNumUnits"].Value = pd.UnitsRecieved;
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotalUnits"].Value = pd.TotalUnits;
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotNumUnits"].Value = pd.TotalUnitsRecieved;
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotal"].Value = pd.TotalIncl;
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrUnitPrice"].Value = pd.UnitPriceTaxExcl;
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrUnitPrice"].ToolTipText = pd.UnitPriceTaxExclToolTipText;
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrUnitPriceIncl"].Value = pd.UnitPriceTaxIncl;
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTaxAmount"].Value = pd.TaxAmmount;
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotalExcl"].Value = pd.TotalExcl;
                // Ex Vat rows get a 0% rate; other rows take the header tax rate.
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTaxPerc"].Value = pd.ExVatTick ? 0 : Convert.ToDouble(InvTaxPercTextBox.Text);
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrExclVat"].Value = pd.ExVatTick;
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrLineItemDiscountExcl"].Value = pd.Discount;
                DataGridViewCell discountAmtIncl = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrLineItemDiscountIncl"];
                // The inclusive discount is the exclusive discount grossed up at the row's rate;
                // 10 at 15% gives 11.50.
                discountAmtIncl.Value = addTax(pd.ExVatTick ? 0 : Convert.ToDouble(InvTaxPercTextBox.Text), Convert.ToDouble(pd.Discount)).ToString();

                // Ex Vat rows are edited in exclusive terms: inclusive cells are grey and
                // read-only, exclusive cells white and editable. Other rows are the reverse,
                // matching the switch done later by exclVatChanged.
                if (pd.ExVatTick)
                {
                    OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotal"].Style.BackColor = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrUnitPriceIncl"].Style.BackColor = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrLineItemDiscountIncl"].Style.BackColor = Color.Gainsboro;
                    OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotal"].ReadOnly = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrUnitPriceIncl"].ReadOnly = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrLineItemDiscountIncl"].ReadOnly = true;

                    OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotalExcl"].Style.BackColor = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrUnitPrice"].Style.BackColor = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrLineItemDiscountExcl"].Style.BackColor = Color.White;
                    OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotalExcl"].ReadOnly = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrUnitPrice"].ReadOnly = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrLineItemDiscountExcl"].ReadOnly = false;
                }
                else
                {
                    OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotal"].Style.BackColor = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrUnitPriceIncl"].Style.BackColor = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrLineItemDiscountIncl"].Style.BackColor = Color.White;
                    OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotal"].ReadOnly = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrUnitPriceIncl"].ReadOnly = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrLineItemDiscountIncl"].ReadOnly = false;

                    OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotalExcl"].Style.BackColor = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrUnitPrice"].Style.BackColor = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrLineItemDiscountExcl"].Style.BackColor = Color.Gainsboro;
                    OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrTotalExcl"].ReadOnly = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrUnitPrice"].ReadOnly = OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrLineItemDiscountExcl"].ReadOnly = true;
                }

                //NOTE: tag is set to productID
                OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Tag = pd.ProdID;

                //Get unit measures
                if (SdlCache.GetProduct(pd.ProdID).MeasurementTypeID == 0) OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrNumUnits"].ValueType = typeof(int);

                // The measurement type text set here ("ml", "mg" or "Units") is what the save,
                // return and unit handlers test. Just before it, products with MeasurementTypeID 0
                // get an int-typed units cell, so fractional entries raise
                // OrderDataGrid_DataError.
                switch (SdlCache.GetProductMeasurementType(pd.ProdID))
                {
                    case MeasurementTypes.Volume:
                        OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrMeasurementType"].Value = "ml";
                        OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrMeasurement"].Value = SdlCache.GetProductMeasurementString(SdlCache.GetProduct(pd.ProdID));
                        // A volume or weight product without a defined measure shows an entry
                        // hint, and its units cell is made editable.
                        if (OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrMeasurement"].Value.ToString() == "Unspecified")
                        {
                            OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrMeasurement"].Value = "Enter in Litre";
                            OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrNumUnits"].ReadOnly = false;

                        }
                        break;
                    case MeasurementTypes.Weight:
                        OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrMeasurementType"].Value = "mg";
                        OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrMeasurement"].Value = SdlCache.GetProductMeasurementString(SdlCache.GetProduct(pd.ProdID));
                        if (OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrMeasurement"].Value.ToString() == "Unspecified")
                        {
                            OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrMeasurement"].Value = "Enter in KG";
                            OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrNumUnits"].ReadOnly = false;
                        }
                        break;
                    default:
                        OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrMeasurementType"].Value = "Units";
                        OrderDataGrid.Rows[OrderDataGrid.Rows.Count - 1].Cells["hdrMeasurement"].Value = "Units";
                        break;
                }
            }

            mDoDataChangeCheck = true;

            //NOTE: moved here for better performance...
            hdrProduct.ReadOnly = true;

            // Column index 2 in the designer order is hdrMeasurementType. It is narrowed once the
            // grid holds more than 24 rows.
            if (OrderDataGrid.Rows.Count > 24)
            {
                OrderDataGrid.Columns[2].Width = 58;
            }

            updateOrderTotal();
        }

        /// <summary>
        /// Removes every selected row, resets the width of column 2 to suit the new row count, and
        /// redisplays totals.
        /// </summary>
        private void RemoveButton_Click(object sender, EventArgs e)
        {
            if (OrderDataGrid.SelectedRows.Count <= 0)
                return;

            foreach (DataGridViewRow r in OrderDataGrid.SelectedRows)
            {
                OrderDataGrid.Rows.Remove(r);
            }

            if (OrderDataGrid.Rows.Count > 24)
            {
                OrderDataGrid.Columns[2].Width = 58;
            }
            else
            {
                OrderDataGrid.Columns[2].Width = 75;
            }

            updateOrderTotal();
        }

        private void OrderDataGrid_SelectionChanged(object sender, EventArgs e)
        {
            // Deleting is allowed only while mOrderNumber is empty and at least one row is
            // selected.
            RemoveButton.Enabled = mOrderNumber == "" && OrderDataGrid.SelectedRows.Count > 0;
        }

        private void HeaderCloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// See OrderNoTextBox_Leave: the reference is upper-cased on leaving the box.
        /// </summary>
        private void RefNoTextBox_Leave(object sender, EventArgs e)
        {
            RefNoTextBox.Text = RefNoTextBox.Text.ToUpper();
        }

        /// <summary>
        /// Applies an Ex Vat tick state to one row. It recomputes the inclusive total, tax and tax
        /// rate, and swaps which price, total and discount cells are editable. It acts only for the
        /// hdrExclVat column and valid indexes. mIgnore is held while it writes, and mUpdate is
        /// cleared around the inclusive price and discount writes so those do not start their
        /// column recalculations.
        /// </summary>
        private void exclVatChanged(bool pCellValue, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
                return;


            if (OrderDataGrid.Columns[e.ColumnIndex].Name == "hdrExclVat")
            {
                DataGridViewTextBoxCell excl;
                DataGridViewTextBoxCell incl;

                mIgnore = true;

                excl = (DataGridViewTextBoxCell)OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"];
                incl = (DataGridViewTextBoxCell)OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"];

                double percentTax = 0;

                OrderDataGrid.Rows[e.RowIndex].Cells["hdrExclVat"].Value = pCellValue;

                // Unticking taxes the row at the header rate. An exclusive total of 100 at 15%
                // becomes 115 inclusive with tax 115 × 15 / 115 = 15. Inclusive price and discount
                // become the editable cells.
                if (!pCellValue)
                {
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Style.BackColor = Color.White;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Style.BackColor = Color.Gainsboro;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].ReadOnly = false;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].ReadOnly = true;

                    percentTax = Convert.ToDouble(InvTaxPercTextBox.Text);
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value = percentTax;
                    OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotal.Index].Value = (Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotalExcl.Index].Value) * (1 + percentTax / 100)).ToString();
                    OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTaxAmount.Index].Value = (Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotal.Index].Value) * percentTax / (100 + percentTax)).ToString();

                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Style.BackColor = Color.Gainsboro;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].ReadOnly = true;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].Style.BackColor = Color.White;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].ReadOnly = false;

                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountExcl"].Style.BackColor = Color.Gainsboro;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountExcl"].ReadOnly = true;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountIncl"].Style.BackColor = Color.White;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountIncl"].ReadOnly = false;

                    mUpdate = false;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].Value = addTax(percentTax, Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value)).ToString();
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountIncl"].Value = addTax(percentTax, Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountExcl"].Value)).ToString();
                    mUpdate = true;
                }
                else
                {
                    // Ticking removes tax: the inclusive total takes the exclusive value, the tax
                    // becomes 0.00 and the rate 0. Inclusive price and discount copy their
                    // exclusive values and become read-only.
                    OrderDataGrid.Columns["hdrTotalExcl"].ReadOnly = false;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Style.BackColor = Color.Gainsboro;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Style.BackColor = Color.White;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].ReadOnly = true;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].ReadOnly = false;

                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotalExcl"].Value).ToString();
                    OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTotalExcl.Index].Value = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTotal"].Value).ToString();
                    OrderDataGrid.Rows[e.RowIndex].Cells[this.hdrTaxAmount.Index].Value = "0.00";
                    percentTax = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value);
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrTaxPerc"].Value = 0;

                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Style.BackColor = Color.White;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].ReadOnly = false;

                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].Style.BackColor = Color.Gainsboro;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].ReadOnly = true;

                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountExcl"].Style.BackColor = Color.White;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountExcl"].ReadOnly = false;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountIncl"].Style.BackColor = Color.Gainsboro;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountIncl"].ReadOnly = true;

                    mUpdate = false;
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPriceIncl"].Value = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrUnitPrice"].Value).ToString();
                    OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountIncl"].Value = Convert.ToDouble(OrderDataGrid.Rows[e.RowIndex].Cells["hdrLineItemDiscountExcl"].Value).ToString();
                    mUpdate = true;
                }

                mIgnore = false;
            }
        }

        private void OrderDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
                return;

            if (e.ColumnIndex == OrderDataGrid.Rows[e.RowIndex].Cells["hdrExclVat"].ColumnIndex)
            {
                DataGridViewCell c = ((DataGridView)sender)[e.ColumnIndex, e.RowIndex];
                bool click = false;

                // The new state is the inverse of the cell's current value; an empty cell yields
                // false.
                if (c.Value != null && !String.IsNullOrEmpty(c.Value.ToString()))
                {
                    click = !Convert.ToBoolean(c.Value);
                }
                exclVatChanged(click, e);
            }
        }

        /// <summary>
        /// The Delete key removes the selected rows only when the Delete button is enabled, which
        /// keeps the same rules as the button.
        /// </summary>
        private void OrderDataGrid_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            //The Delete key was pressed
            if (Keys.Delete == e.KeyCode && this.RemoveButton.Enabled)
            {
                this.RemoveButton.PerformClick();
            }
        }

        /// <summary>
        /// Ticks Ex Vat on every row through exclVatChanged, so each row's cells, colours and tax
        /// are recomputed as on a click. buttonDeSelectAll_Click does the same with the tick
        /// cleared.
        /// </summary>
        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            mIgnore = true;
            foreach (DataGridViewRow r in OrderDataGrid.Rows)
            {
                exclVatChanged(true, new DataGridViewCellEventArgs(hdrExclVat.Index, r.Index));
            }
            mIgnore = false;
        }

        private void buttonDeSelectAll_Click(object sender, EventArgs e)
        {
            mIgnore = true;
            foreach (DataGridViewRow r in OrderDataGrid.Rows)
            {
                exclVatChanged(false, new DataGridViewCellEventArgs(hdrExclVat.Index, r.Index));
            }
            mIgnore = false;
        }

        /// <summary>
        /// Totals the stored line discounts of an order inclusive of tax. Each taxed line is
        /// grossed up and rounded to 2 decimals before summing, and the sum is rounded again.
        /// Example: 10 at 15% plus 5 untaxed gives 11.50 + 5 = 16.50. It returns 0 when the query
        /// yields no table.
        /// </summary>
        private double getDetailsDiscount(string pOrderNumber)
        {
            double discount = 0;
            string stQry = "SELECT Discount, TaxPerc FROM SdlGoodsReceivedDetail (NOLOCK) WHERE OrderNumber=" + SdlDB.SQLString(pOrderNumber);
            DataTable dt = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(stQry));
            if (dt == null)
                return 0;

            double discounted = 0;
            double taxIncluded = 0;
            foreach (DataRow r in dt.Rows)
            {
                discounted = SdlDB.SQLGetDouble(r[0]);
                taxIncluded = SdlDB.SQLGetDouble(r[1]);
                discount += taxIncluded <= 0 ? discounted : Math.Round(addTax(taxIncluded, discounted), 2);
            }
            return Math.Round(discount, 2);
        }

        /// <summary>
        /// Grosses an exclusive amount up by a percentage: 100 at 15 gives 115.
        /// </summary>
        private double addTax(double pTaxPercentage, double pAmountExcl)
        {
            return pAmountExcl * (1 + pTaxPercentage / 100);
        }

        /// <summary>
        /// Strips tax from an inclusive amount: 115 at 15 gives 115 − 15 = 100.
        /// </summary>
        private double removeTax(double pTaxPercentage, double pAmountInc)
        {
            return pAmountInc - getTaxAmount(pTaxPercentage, pAmountInc);
        }

        /// <summary>
        /// Tax contained in an inclusive amount: 115 − 115 / 1.15 = 15.
        /// </summary>
        private double getTaxAmount(double pTaxPercentage, double pAmountIncl)
        {
            return pAmountIncl - (pAmountIncl / (1 + pTaxPercentage / 100));
        }

        /// <summary>
        /// Shows the money columns with two decimals without changing the stored values; a stored
        /// 28.7500001 displays as 28.75. Text that does not convert to decimal is shown as entered.
        /// </summary>
        private void OrderDataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            switch (OrderDataGrid.Columns[e.ColumnIndex].Name)
            {
                case "hdrTotal":
                case "hdrTotalExcl":
                case "hdrUnitPriceIncl":
                case "hdrUnitPrice":
                case "hdrLineItemDiscountIncl":
                case "hdrLineItemDiscountExcl":
                case "hdrTaxAmount":
                    try
                    {
                        if (e != null && e.Value != null)
                        {
                            e.Value = Convert.ToDecimal(e.Value).ToString("0.00");
                            e.FormattingApplied = true;
                        }
                    }
                    catch (System.FormatException)
                    {
                        e.FormattingApplied = false;
                    }
                    break;
            }
        }
    }
}
