/*
 * Lists every active storage area in a grid whose editable units column starts at "0". On OK, it
 * parses each row, keeps the areas with units above zero, and accepts the result only if their sum
 * matches the units returned. Each grid row's Tag carries the area ID from the constructor to the
 * OK handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    /// <summary>
    /// Splits the units of one product returned on a GRV over the storage areas they are taken
    /// from. The split must add up to the units returned; ReturnData stays null when cancelled.
    /// </summary>
    public class GoodsReturnByStorageArea : FormTemplate
    {
        public class ReturnItem
        {
            public int StorageAreaID { get; set; }
            public decimal UnitsToReturn { get; set; }
        }

        private readonly decimal mUnitsReturned;
        private DataGridView AreasDataGrid;
        private Button OKButton;
        private Button CancelButton;

        public List<ReturnItem> ReturnData { get; private set; }

        public GoodsReturnByStorageArea(int pProductID, string pOrderNumber, decimal pUnitsReturned, decimal? pUnitPrice)
        {
            mUnitsReturned = pUnitsReturned;
            // The title shows the units with up to two decimals and, when a price is given, the
            // price with two: 5 units at 12.5 reads "Return 5 x ... @ 12.50".
            Text = "Return " + pUnitsReturned.ToString("0.##") + " x " + SdlCache.GetProductName(pProductID) + " (" + pOrderNumber + ")"
                + (pUnitPrice.HasValue ? " @ " + pUnitPrice.Value.ToString("0.00") : "");
            ClientSize = new System.Drawing.Size(360, 300);
            // Adding and deleting rows is turned off, so the grid holds exactly one row per active
            // area.
            AreasDataGrid = new DataGridView { Name = "AreasDataGrid", AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
            AreasDataGrid.SetBounds(8, 8, 344, 250);
            AreasDataGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = "hdrStorageArea", HeaderText = "Storage Area", ReadOnly = true, Width = 220 });
            AreasDataGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = "hdrUnitsToReturn", HeaderText = "Units To Return", Width = 110 });
            OKButton = new Button { Name = "OKButton", Text = "OK" };
            OKButton.SetBounds(196, 266, 75, 25);
            CancelButton = new Button { Name = "CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
            CancelButton.SetBounds(277, 266, 75, 25);
            OKButton.Click += OKButton_Click;
            Controls.AddRange(new Control[] { AreasDataGrid, OKButton, CancelButton });
            this.CancelButton = CancelButton;

            foreach (StorageArea s in SdlCache.StorageAreas)
            {
                if (!s.IsActive)
                    continue;
                // Rows.Add returns the new row's index, which is used to tag that row with its
                // area ID.
                int row = AreasDataGrid.Rows.Add(s.Name, "0");
                AreasDataGrid.Rows[row].Tag = s.AreaID;
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            List<ReturnItem> items = new List<ReturnItem>();
            decimal total = 0;
            foreach (DataGridViewRow r in AreasDataGrid.Rows)
            {
                decimal units;
                // An empty cell converts to an empty string and fails to parse, so it blocks OK
                // just as text or a negative number does; the user must enter 0 instead.
                if (!decimal.TryParse(Convert.ToString(r.Cells["hdrUnitsToReturn"].Value), out units) || units < 0)
                {
                    MessageBox.Show(this, "Please enter a numeric value !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                // Rows with zero units are left out of the result but still pass the check.
                if (units > 0)
                {
                    items.Add(new ReturnItem { StorageAreaID = (int)r.Tag, UnitsToReturn = units });
                    total += units;
                }
            }
            // The sum must match exactly: returning 5 accepts 2 and 3 but rejects 2 and 2.5.
            if (total != mUnitsReturned)
            {
                MessageBox.Show(this, "The units per storage area must add up to " + mUnitsReturned.ToString("0.##") + " !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            ReturnData = items;
            DialogResult = DialogResult.OK;
        }
    }
}
