using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;

namespace SharedUtils
{
    /// <summary>
    /// The adjust-variances dialog of the stock-take variance window: one row for each product of
    /// its list whose recorded units differ from the balance on hand. The units recorded can be
    /// corrected, and are saved to the stock-take list (SdlStockTake) of the schedule; the cost
    /// price (the product's current cost price) and the reason go back to the variance window
    /// through StockListItems, which fills its empty cells with them.
    /// </summary>
    public class StockTakeAdjustVariance : FormTemplate
    {
        /// <summary>The cost price and reason chosen for one product.</summary>
        public class StockListItem
        {
            public int ProductID;
            public string CurrentCostPrice;
            public string Reason;
        }

        private readonly int mScheduleID;
        private DataGridView VarianceDataGridView;
        private Button SaveButton;
        private Button CancelChangesButton;

        /// <summary>True once the dialog has saved.</summary>
        public bool HasAltered { get; private set; }

        /// <summary>
        /// This stays null until a Save succeeds, then holds one item per row in grid order.
        /// </summary>
        public List<StockListItem> StockListItems { get; private set; }

        public StockTakeAdjustVariance(ListView.ListViewItemCollection pItems, int pScheduleID, int pStorageAreaID)
        {
            InitializeComponent();
            mScheduleID = pScheduleID;

            // Names are keyed by product ID from the list items' tags. Untagged items are ignored,
            // and a later item with the same ID replaces the name.
            Dictionary<int, string> lNames = new Dictionary<int, string>();
            foreach (ListViewItem lItem in pItems)
                if (lItem.Tag != null) lNames[(int)lItem.Tag] = lItem.Text;

            string strSQL = "SELECT ProductID,BalanceAvailable,UnitsRecorded FROM SdlStockTake WHERE ScheduleID=@ScheduleID";
            List<Structs.DBParam> vScheduleParams = new List<Structs.DBParam> { new Structs.DBParam { DBType = SqlDbType.Int, Name = "@ScheduleID", Value = mScheduleID } };
            foreach (DataRow dr in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(strSQL, vScheduleParams)).Rows)
            {
                int lProductID = SdlDB.SQLGetId(dr[0]);
                // This skips products not in the list, products not yet counted (units recorded
                // NULL), and products whose count matches the balance.
                if (!lNames.ContainsKey(lProductID) || dr[2] == DBNull.Value || SdlDB.SQLGetDecimal(dr[2]) == SdlDB.SQLGetDecimal(dr[1]))
                    continue;

                SdhProduct lProduct = SdlCache.GetProduct(lProductID);
                // Stored values are divided by the factor, so a bulk volume product of pack size 1
                // stored as 2500 shows as 2.5.
                decimal lFactor = unitFactor(lProduct);
                decimal lRecorded = SdlDB.SQLGetDecimal(dr[2]) / lFactor;
                int lRow = VarianceDataGridView.Rows.Add(lNames[lProductID], (SdlDB.SQLGetDecimal(dr[1]) / lFactor).ToString("0.####"), lRecorded.ToString("0.####"),
                    SdlDB.DBServer.GetProductCurrentCostPrice(lProduct, 1, pStorageAreaID).ToString("0.00"), "");
                VarianceDataGridView.Rows[lRow].Tag = lProductID;
                // The shown value is kept in the cell's tag so that Save writes back only rows the
                // user changed.
                VarianceDataGridView.Rows[lRow].Cells[2].Tag = lRecorded;
            }
        }

        /// <summary>
        /// Stored units per shown unit, as the variance window shows them: the pack size
        /// (SalesQuantity, 1 when none), and for bulk products the ml in a litre or the mg in a kg.
        /// </summary>
        private static decimal unitFactor(SdhProduct pProduct)
        {
            // A pack size of zero or below counts as 1, so the divisions by this factor never
            // divide by zero.
            decimal lFactor = pProduct.SalesQuantity > 0 ? pProduct.SalesQuantity : 1;
            if (pProduct.IsBulkProduct && pProduct.MeasurementTypeID == (int)MeasurementTypes.Volume) lFactor *= 1000;
            else if (pProduct.IsBulkProduct && pProduct.MeasurementTypeID == (int)MeasurementTypes.Weight) lFactor *= 1000000;
            return lFactor;
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // EndEdit commits the cell still being edited, so its value is the one read below.
            VarianceDataGridView.EndEdit();
            List<StockListItem> lItems = new List<StockListItem>();
            foreach (DataGridViewRow lRow in VarianceDataGridView.Rows)
            {
                int lProductID = (int)lRow.Tag;
                decimal lRecorded;
                // An invalid value stops the save at this row. Rows before it have already been
                // written and their tags updated.
                if (!decimal.TryParse(Convert.ToString(lRow.Cells[2].Value), out lRecorded))
                {
                    MessageBox.Show(this, "Units recorded for product " + lRow.Cells[0].Value + " is invalid.", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }

                if (lRecorded != (decimal)lRow.Cells[2].Tag)
                {
                    List<Structs.DBParam> vParams = new List<Structs.DBParam>
                    {
                        new Structs.DBParam { DBType = SqlDbType.Decimal, Name = "@UnitsRecorded", Value = lRecorded * unitFactor(SdlCache.GetProduct(lProductID)) },
                        new Structs.DBParam { DBType = SqlDbType.Int, Name = "@ScheduleID", Value = mScheduleID },
                        new Structs.DBParam { DBType = SqlDbType.Int, Name = "@ProductID", Value = lProductID }
                    };
                    SdlDB.DBServer.GetDataSet2("UPDATE SdlStockTake SET UnitsRecorded=@UnitsRecorded WHERE ScheduleID=@ScheduleID AND ProductID=@ProductID", vParams);
                    // This keeps a later Save from writing the row again once it is stored.
                    lRow.Cells[2].Tag = lRecorded;
                }

                // Every row is returned, changed or not, with its cost price and reason as text.
                lItems.Add(new StockListItem { ProductID = lProductID, CurrentCostPrice = Convert.ToString(lRow.Cells[3].Value), Reason = Convert.ToString(lRow.Cells[4].Value) });
            }

            StockListItems = lItems;
            HasAltered = true;
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // HasAltered stays false and StockListItems null. Units written by an earlier Save
            // that stopped on an invalid value stay in the database.
            Close();
        }

        private void InitializeComponent()
        {
            VarianceDataGridView = new DataGridView();
            SaveButton = new Button();
            CancelChangesButton = new Button();
            SuspendLayout();
            VarianceDataGridView.Name = "VarianceDataGridView";
            VarianceDataGridView.AllowUserToAddRows = false;
            VarianceDataGridView.AllowUserToDeleteRows = false;
            VarianceDataGridView.Location = new Point(12, 12);
            VarianceDataGridView.Size = new Size(660, 300);
            VarianceDataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            VarianceDataGridView.Columns.Add("Product", "Product");
            VarianceDataGridView.Columns.Add("BalanceAvailable", "Balance Available");
            VarianceDataGridView.Columns.Add("UnitsRecorded", "Units Recorded");
            VarianceDataGridView.Columns.Add("CostPrice", "Cost Price");
            VarianceDataGridView.Columns.Add("Reason", "Reason");
            VarianceDataGridView.Columns[0].ReadOnly = VarianceDataGridView.Columns[1].ReadOnly = true;
            VarianceDataGridView.Columns[4].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            SaveButton.Name = "SaveButton";
            SaveButton.Text = "Save";
            SaveButton.Location = new Point(516, 322);
            SaveButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            SaveButton.Click += new EventHandler(SaveButton_Click);
            CancelChangesButton.Text = "Cancel";
            CancelChangesButton.Location = new Point(597, 322);
            CancelChangesButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CancelChangesButton.Click += new EventHandler(CancelButton_Click);
            ClientSize = new Size(684, 357);
            Controls.Add(VarianceDataGridView);
            Controls.Add(SaveButton);
            Controls.Add(CancelChangesButton);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Adjust Variances";
            ResumeLayout(false);
        }
    }
}
