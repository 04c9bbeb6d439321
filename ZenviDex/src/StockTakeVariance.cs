/*
 * Loads the stock-take rows of one schedule into a list, lets the user fill in reason and cost
 * cells for rows that have a variance, and turns those variances into stock movements. The
 * constructor calls loadStockListProducts, which builds one row per product, and then
 * highlightIssues, which marks rows still missing a reason or a cost. A floating TextBox does the
 * cell editing: MouseDown, MouseClick and KeyPress handlers share mLI, mSubItemSelected and the
 * stored mouse coordinates to place it. CreateButton_Click first validates every variance row,
 * then applies shortages straight to stock on hand. It records surpluses as goods-received lines
 * under one prefixed order number, and marks the rows as done in SdlStockTake.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;
using ZenviDex;
using LordaliaWCF = JalvaVel.LordaliaWCF;

namespace SharedUtils
{
	/// <summary>
	/// The form is built for one schedule and storage area, and all of its data is loaded in the
	/// constructor.
	/// </summary>
	public class StockTakeVariance : FormTemplate
	{
		/// <summary>
		/// This permission ID is checked with SdlCache.ActiveUserMayExecute and, together with
		/// CreateButton's state, decides whether Adjust Variances is enabled.
		/// </summary>
		private const int StockTakeAlterEditStockPermission = 916;

		private System.ComponentModel.Container components = null;
		private ScrollListView VarianceListView;
		private ColumnHeader hdrProduct;
		private ColumnHeader hdrDate;
		private ColumnHeader hdrBalanceAvailable;
		private ColumnHeader hdrUnitsRecorded;
		private ColumnHeader hdrVariance;
		private Button CreateButton;
		private Button CloseButton;
		private Button generateButton;
		private ColumnHeader hdrReason;
		private TextBox ReasonTextBox;
		private Button CopyDownButton;
		private Button SaveReasonButton;
		private ColumnHeader hdrSale;
		private ColumnHeader hdrLastCost;
		private ColumnHeader hdrProfit;
		private ColumnHeader hdrNewCost;
		private ColumnHeader hdrSmallUnitsRecorded;
		private ColumnHeader hdrVarianceSmallerUnit;
		private ColumnHeader hdrBalanceSmallerUnit;
		private ColumnHeader hdrProductDescription;
        private Button AdjustVariancesBtn;
		/// <summary>
		/// Set once in the constructor and used in every SdlStockTake query and update, so the form
		/// never switches schedule.
		/// </summary>
		private readonly int mScheduleID = -1;
		/// <summary>
		/// Passed to cost-price lookups and stock-on-hand updates, so all adjustments land in this
		/// one storage area.
		/// </summary>
		private readonly int mStorageAreaID = -1;
		/// <summary>
		/// The row under the last mouse down, or the row moved to after Enter; edited text is
		/// written back into this row.
		/// </summary>
		private ListViewItem mLI;
		/// <summary>
		/// mouseClick hit-tests with these stored coordinates rather than with event arguments, so
		/// KeyPress can move the editor by changing mItemSelectedY.
		/// </summary>
		private int mItemSelectedX;
		private int mItemSelectedY;
		/// <summary>
		/// The column of the cell being edited; it is set only after mayEditCell allows the cell,
		/// and TextChanged uses it to restrict input to the cost column.
		/// </summary>
		private int mSubItemSelected;
		/// <summary>
		/// Set when the user declines the Update Stock confirmation, so closing afterwards does not
		/// ask again.
		/// </summary>
		private bool mIgnore;
		private ColumnHeader hdrVarianceTotalCost;
		
		/// <summary>
		/// The order matters: loadStockListProducts must fill the rows before highlightIssues
		/// colours them. It also sets CreateButton.Enabled, which the last line reads.
		/// </summary>
		public StockTakeVariance(int pScheduleID, int pStorageAreaID)
		{
			InitializeComponent();

			mScheduleID = pScheduleID;
			mStorageAreaID = pStorageAreaID;
			ReasonTextBox.Visible = false;
			loadStockListProducts();
			highlightIssues();
            AdjustVariancesBtn.Enabled = CreateButton.Enabled && SdlCache.ActiveUserMayExecute(StockTakeAlterEditStockPermission);
		}

		/// <summary>
		/// Rebuilds the list from SdlStockTake, one row per product, converting raw amounts to
		/// sales units, splitting off smaller-unit fractions, and adding price and cost columns; it
		/// also decides whether the edit buttons are enabled.
		/// </summary>
		private void loadStockListProducts()
		{
			// The dr[0]..dr[7] indexes below depend on this column order.
			string strSQL = "SELECT ProductID,StockTakeDateTime,BalanceAvailable,UnitsRecorded,IsTransCreated,Reason,CostPrice,VarianceCost "
				+ "FROM SdlStockTake WHERE ScheduleID=" + SdlDB.SQLSetIdStr(mScheduleID);

			DataTable pTable = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(strSQL));
			int varianceCount = 0;
			bool allIsDone = false;

			VarianceListView.BeginUpdate();
		    VarianceListView.Items.Clear();
            foreach (DataRow dr in pTable.Rows)
		    {
				// Remove product from list if it's been deleted
				if (dr[1] == DBNull.Value)
				{
					// A row with no stock-take date is removed from the schedule in the database
					// and is not shown.
					SdlDB.DBServer.RemoveProductFromStockList(mScheduleID, SdlDB.SQLGetId(dr[0]));
					continue;
				}
				SdhProduct product = SdlCache.GetProduct(SdlDB.SQLGetId(dr[0]));
			    SdhProduct smallProduct = null;
			    decimal balanceAvailable, unitsRecorded;
			    // Raw amounts are divided by the product's SalesQuantity, with 1 used when that is
			    // not positive. For example, a raw 2400 with SalesQuantity 750 gives 3.2.
			    balanceAvailable = dr[2] == DBNull.Value ? 0 : Convert.ToDecimal(dr[2]) / (product.SalesQuantity > 0 ? product.SalesQuantity : 1);
			    unitsRecorded = dr[3] == DBNull.Value ? 0 : Convert.ToDecimal(dr[3]) / (product.SalesQuantity > 0 ? product.SalesQuantity : 1);


                // Bulk products are scaled again to the "L" and "kg" labels used below: volume by
                // 1000, weight by 1,000,000.
                if (product.IsBulkProduct)
                {
                    switch (product.MeasurementTypeID)
                    {
                        case (int) MeasurementTypes.Volume:
                            balanceAvailable /= 1000;
                            unitsRecorded /= 1000;
                            break;
                        case (int) MeasurementTypes.Weight:
                            balanceAvailable /= 1000000;
                            unitsRecorded /= 1000000;
                            break;
                    }
                }
				// A positive variance means more was counted than was on hand. For example,
				// recorded 5 against on hand 7 gives -2.
				decimal variance = unitsRecorded - balanceAvailable;
				decimal balanceSmallUnit = 0;
				decimal recordedSmallUnit = 0;
				decimal varianceUnit = 0;
				
				// If the product has fraction product, we need to get it's information.
                SdlCache.doStockProductFractionUnits(product, ref balanceAvailable, ref balanceSmallUnit, ref smallProduct);
                SdlCache.doStockProductFractionUnits(product, ref unitsRecorded, ref recordedSmallUnit, ref smallProduct);
				SdlCache.doStockProductFractionUnits(product, ref variance, ref varianceUnit, ref smallProduct);
               
				// Small Product for display only.
			    string unitType = "";
                // Labels the smaller unit's pack size. Volume 330 gives "330 ml" and 1500 gives
                // "1.5 litre"; weight 500 gives "500 mg", 250000 gives "250 g" and 2000000 gives
                // "2 kg".
                if (smallProduct != null)
                {
			        switch (SdlCache.GetProductMeasurementType(product.ProductID))
			        {
                        case MeasurementTypes.Volume:
                            if (smallProduct.SalesQuantity >= 1000)
                                unitType = (smallProduct.SalesQuantity / 1000).ToString("0.####") + " litre";
                            else
                                unitType = smallProduct.SalesQuantity.ToString("0.####") + " ml";
                            break;
						case MeasurementTypes.Weight:
							if (smallProduct.SalesQuantity >= 1000000)
								unitType = (smallProduct.SalesQuantity / 1000000).ToString("0.####") + " kg";
							else if (smallProduct.SalesQuantity <= 999)
								unitType = smallProduct.SalesQuantity.ToString() + " mg";
							else
								unitType = (smallProduct.SalesQuantity / 1000).ToString("0.####") + " g";
							break;
			        }
                }

                // Labels the main columns. Bulk products get "kg" or "L", other weight and volume
                // products get the name of the first active size whose amount equals
                // SalesQuantity, and unit products get "Units"; with no match the label stays
                // empty.
                string smallUnitType = "";
			    switch ((MeasurementTypes) product.MeasurementTypeID)
			    {
                    case MeasurementTypes.Weight:
                        {
                            if (product.IsBulkProduct) smallUnitType = "kg";
                            else
                            {
                                foreach (ProductWeight weight in SdlCache.ProductWeights)
                                {
                                    if (weight.IsActive && product.SalesQuantity == weight.AmountInMG)
                                    {
                                        smallUnitType = weight.Name;
                                        break;
                                    }
                                }
                            }
                        }
			            break;
			        case MeasurementTypes.Volume:
			        {
                        if (product.IsBulkProduct) smallUnitType = "L";
                        else
                        {
                            foreach (ProductVolume volume in SdlCache.ProductVolumes)
                            {
                                if (volume.IsActive && product.SalesQuantity == volume.AmountInML)
                                {
                                    smallUnitType = volume.Name;
                                    break;
                                }
                            }
                        }
			        }
			            break;
			        case MeasurementTypes.Unit:
			            smallUnitType = "Units";
			            break;
			    }
				// SubItems are added in the same order as the columns in InitializeComponent,
				// because every other method reads cells through the hdr*.Index values.
				ListViewItem li = new ListViewItem(dr[0] == DBNull.Value ? "Unknown" : product.Name);
                li.SubItems.Add(dr[0] == DBNull.Value ? "Unknown" : product.Description);
                li.SubItems.Add(dr[1] == DBNull.Value ? "" : SdlDB.SQLGetDateTime(dr[1]).ToShortDateString());
                // The Tag keeps the decimal value, so CreateButton_Click can read the variance
                // Tags without parsing the display text.
                li.SubItems.Add(balanceAvailable.ToString("0.####") + " x " + smallUnitType).Tag = balanceAvailable;
                li.SubItems.Add(balanceSmallUnit != 0 ? balanceSmallUnit.ToString("0.####") + (smallProduct != null ? " x " + unitType : "") : "").Tag = balanceSmallUnit;
                li.SubItems.Add(unitsRecorded.ToString("0.####") + " x " + smallUnitType);
                li.SubItems.Add(recordedSmallUnit != 0 ? recordedSmallUnit.ToString("0.####") + (smallProduct != null ? " x " + unitType : "") : "");
                li.SubItems.Add(variance.ToString("0.####") + " x " + smallUnitType).Tag = variance;
                li.SubItems.Add(varianceUnit != 0 ? varianceUnit.ToString("0.####") + (smallProduct != null ? " x " + unitType : "") : "").Tag = varianceUnit;

				li.SubItems.Add(dr[5] == DBNull.Value ? "" : SdlDB.SQLGetString(dr[5]));
				// The product ID is kept in the row Tag for per-row SQL and for matching in
				// AdjustVariancesBtn_Click.
				li.Tag = SdlDB.SQLGetId(dr[0]);

				// Counted from the raw database values, so a row counts only when units were
				// recorded and the raw difference is non-zero.
				if (dr[3] != DBNull.Value)
					if ((dr[3] == DBNull.Value ? 0 : Convert.ToDecimal(dr[3])) - (dr[2] == DBNull.Value ? 0 : Convert.ToDecimal(dr[2])) != 0)
						varianceCount++;

				decimal sale = 0;
				float profit = 0;
				decimal lastCost = 0;

				// Reads the first active rate row for the current month and year under the venue's
				// default rate name.
				string strSQLSale = "SELECT TOP 1 Unit FROM SdMonthRates WITH (NOLOCK) WHERE ProductID=" + SdlDB.SQLSetIdParm((int)li.Tag) +
					" AND MonthVal=" + DateTime.Now.Month + " AND YearVal=" + DateTime.Now.Year + 
					" AND RateNameID=" + SdlCache.ActiveVenueDefaultRateNameID + " AND IsActive=" + SdlDB.SQLBoolean(true);

				foreach (DataRow drSale in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(strSQLSale)).Rows)
				{
					// Unit holds comma-separated values, one per day; day 1 of the month reads
					// index 0.
					string[] taxGrp = SdlDB.SQLGetString(drSale[0]).Split(Convert.ToChar(","));
					sale = Convert.ToDecimal(taxGrp[DateTime.Now.Day-1]);
				}

				li.SubItems.Add(sale.ToString("0.00"));

				// Add last cost price
				lastCost = SdlDB.DBServer.GetProductLastPrice((int)li.Tag);
				li.SubItems.Add(lastCost.ToString("0.00"));

				// Add profit
				try
				{
					// Profit is the margin over last cost. For example, sale 12 and cost 8 give
					// 0.5, shown as "50.0%". The profit column has width 0 in InitializeComponent.
					if (lastCost > 0)
						profit = (float)((sale - lastCost) / lastCost);
				}
				catch{profit = 0;}

				li.SubItems.Add(profit.ToString("0.0%"));

				// Cost prices
				decimal costPrice = 0;
				// The flag latches: once one row reports transactions created, every later row in
				// this loop takes the stored cost price, while earlier rows keep the cost chosen
				// by the other branches.
				if (!allIsDone)
					allIsDone = SdlDB.SQLGetBoolean(dr[4]);

				if (allIsDone)
				{
				    costPrice = SdlDB.SQLGetDecimal(dr[6]);
				}
                else if ((variance > 0) || (varianceUnit >0))
				{
				    costPrice = SdlDB.DBServer.GetProductLastPrice(product.ProductID);
				}
				else
				{
				    costPrice = SdlDB.SQLGetDecimal(dr[6]);
				    if (costPrice <= 0) costPrice = SdlDB.DBServer.GetProductCurrentCostPrice(product, 1, -1);
				}

                // Falls back from the chosen price to the product's cost, then to the last cost,
                // then to "0.00" for finished schedules, and otherwise to empty. An empty cost
                // turns the row red and blocks Update Stock.
                string cost = (costPrice > 0) ? costPrice.ToString("0.00") : (product.CostPrice > 0 ? product.CostPrice.ToString("0.00") : (lastCost > 0 ? lastCost.ToString("0.00") : (allIsDone ? "0.00" : "")));
                li.SubItems.Add(cost);
				// True when a cost was found at load time; mayEditCell then refuses to edit this
				// cell and getNextItem skips the row when moving through costs.
				li.SubItems[li.SubItems.Count - 1].Tag = !String.IsNullOrEmpty(cost);

				decimal totalVarianceCost = 0;
				if (!String.IsNullOrEmpty(cost))
				{
					// A stored VarianceCost is used as the price directly; without one, the price
					// is looked up from stock.
					if (dr[7] == DBNull.Value)
						totalVarianceCost = getTotalVarianceCost(li, product);
					else
						totalVarianceCost = getTotalVarianceCost(li, product, Convert.ToDecimal(dr[7]));
				}

				li.SubItems.Add(totalVarianceCost.ToString("0.00"));

				VarianceListView.Items.Add(li);
			}

			VarianceListView.EndUpdate();
			// Both buttons need at least one recorded variance and no finished row.
			SaveReasonButton.Enabled = CreateButton.Enabled = varianceCount > 0 && !allIsDone;
		}

	    /// <summary>
	    /// Returns the price times the signed total variance, so a shortage gives a negative cost.
	    /// When getTotalVariance fails, the price stays 0 and the result is 0. The quantity passed
	    /// to the price lookup is the absolute variance in stock units: bulk ×1000, volume
	    /// ×SalesQuantity, weight ×SalesQuantity/1000. For example, a 750 ml product with variance
	    /// -2 looks up 1500.
	    /// </summary>
	    private decimal getTotalVarianceCost(ListViewItem pItem, SdhProduct pProduct, decimal? pCostPrice = null)
	    {
		    decimal variance;
		    decimal costPrice = 0;
		    if (getTotalVariance(pItem, pProduct, out variance))
		    {
			    decimal costVariance = Math.Abs(variance);
                //CostPrice only saves per 1000ML or 1000 gram. Not per 1ML or 1 gram
                if (pProduct.IsBulkProduct)
                {
                    costVariance *= 1000;
                }
                else if (pProduct.MeasurementTypeID == (int) MeasurementTypes.Volume)
  				{
                    costVariance *= pProduct.SalesQuantity;
				}
				else if (pProduct.MeasurementTypeID == (int) MeasurementTypes.Weight)
				{
                    costVariance *= pProduct.SalesQuantity / 1000;
				}

			    if (pCostPrice == null)
                    costPrice = SdlDB.DBServer.GetProductCurrentCostPrice(pProduct, costVariance, mStorageAreaID);
			    else
			        costPrice = Convert.ToDecimal(pCostPrice);
		    }
		    return costPrice * variance;
	    }

	    /// <summary>
	    /// Parses the Variance and smaller-unit Variance cells and folds the smaller part into main
	    /// units. It multiplies by the small product's SalesQuantity and divides by the main one's,
	    /// falling back to 1000, 1000000 or 1 by measurement type. For example, -1 whole plus -1
	    /// small of 250 against 750 gives -1.3333. Any exception yields false and 0.
	    /// </summary>
	    private bool getTotalVariance(ListViewItem I, SdhProduct pProduct, out decimal pOutVariance)
		{
			// Get the acctual variance.
			try
			{
				pOutVariance = SdlCache.GetStockCellAmount(I.SubItems[hdrVariance.Index].Text);
				decimal varianceSmallUnit = SdlCache.GetStockCellAmount(I.SubItems[hdrVarianceSmallerUnit.Index].Text);
				if (varianceSmallUnit != 0)
				{
                    SdhProduct pSmallProduct = SdlCache.GetProduct(pProduct.SmallUnitsProductID);
                    pOutVariance += varianceSmallUnit * pSmallProduct.SalesQuantity / (pProduct.SalesQuantity > 0 ? pProduct.SalesQuantity : (pProduct.MeasurementTypeID == (int)MeasurementTypes.Volume ? 1000 : (pProduct.MeasurementTypeID == (int)MeasurementTypes.Weight ? 1000000 : 1)));
				}
			}
			catch
			{
				pOutVariance = 0;
				return false;
			}


			return true;
		}

		/// <summary>
		/// Closes the form only when the server reports that the schedule was completed.
		/// </summary>
		private void completeStockTake()
		{
			if (SdlDB.DBServer.CompleteStockTakeSchedule(mScheduleID, SdlCache.ActiveUserID))
			{
				Close();
			}
		}

		/// <summary>
		/// Runs two passes. The first pass validates every row with a variance and stops at the
		/// first problem, before anything is written. The second pass writes stock, SdlStockTake
		/// and goods-received data.
		/// </summary>
		private void CreateButton_Click(object sender, EventArgs e)
		{
			// Check the input fields
			foreach (ListViewItem I in VarianceListView.Items)
			{
				// Rows with no variance in either column need no reason or cost.
				if ((SdlCache.GetStockCellAmount(I.SubItems[hdrVariance.Index].Text) == 0) && (SdlCache.GetStockCellAmount(I.SubItems[hdrVarianceSmallerUnit.Index].Text) == 0))
					continue;
				if (String.IsNullOrEmpty(I.SubItems[hdrReason.Index].Text))
				{
					if ((SdlCache.GetStockCellAmount(I.SubItems[hdrVariance.Index].Text) != 0) || (SdlCache.GetStockCellAmount(I.SubItems[hdrVarianceSmallerUnit.Index].Text) != 0))
					{
						MessageBox.Show(this, "Please fill in a reason where there are stock variances !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						VarianceListView.Select();
						I.Selected = true;
						return;
					}
				}

				// A variance row with an empty cost cell cannot be processed.
				if (String.IsNullOrEmpty(I.SubItems[hdrNewCost.Index].Text))
				{
					MessageBox.Show(this, "Please fill in a cost price where the \"New Cost Price\" fields are empty !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					VarianceListView.Select();
					I.Selected = true;
					return;
				}

                SdhProduct prd = SdlCache.GetProduct(SdlCache.GetProductID(I.SubItems[hdrProduct.Index].Text));
				try
				{
					decimal vCostPrice = SdlCache.GetStockCellAmount(I.SubItems[hdrNewCost.Index].Text);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, "Cost price for product " + prd.Name + " is invalid.\n\nReason : " + ex.Message, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					VarianceListView.Select();
					I.Selected = true;
					return;
				}
                try
                {
                    // Uses the same conversion as the second pass, so a row that would fail there
                    // is reported here instead of being skipped silently.
                    decimal variance = Convert.ToDecimal(I.SubItems[hdrVariance.Index].Tag);
                    decimal varianceSmallerUnit = Convert.ToDecimal(I.SubItems[hdrVarianceSmallerUnit.Index].Tag);
                    if (varianceSmallerUnit != 0)
                        variance += varianceSmallerUnit * SdlCache.GetProduct(prd.SmallUnitsProductID).SalesQuantity / (prd.SalesQuantity > 0 ? prd.SalesQuantity : (prd.MeasurementTypeID == (int)MeasurementTypes.Volume ? 1000 : (prd.MeasurementTypeID == (int)MeasurementTypes.Weight ? 1000000 : 1)));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Could not get variance for product " + prd.Name + "\n\nReason : " + ex.Message, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    VarianceListView.Select();
                    I.Selected = true;
                    return;
                }
			}

			// Big confirmation message.
			if (MessageBox.Show(this, "This will update the stock on hand to balance out the variances and " +
				"update the cost price where applicable.\n\nCreating transactions will affect opening and remaining balances " + 
				"on the Daily Prep Sheet.\n\nStock Variance adjustments will not be permitted once stock is updated.\n\n" + 
				"Continue ?", 
				"Lordalia",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Information) != DialogResult.Yes)
			{
				// Declining here stops CloseButton_Click from asking again.
				mIgnore = true;
				return;
			}
            // Collects one goods-received line per surplus row, with receiptAmount summing cost ×
            // variance over those lines.
            List<LordaliaWCF.Structs.DetailsStruct> gradStock = new List<LordaliaWCF.Structs.DetailsStruct>();
			double receiptAmount = 0;
			int orderNumber = 1;
			string lordaliaVariance = "LORDALIA VARIANCE";
		    // Unlike the validation pass, rows with zero variance are not skipped here; they are
		    // also marked as created once their cost parses.
		    foreach (ListViewItem I in VarianceListView.Items)
		    {
				decimal variance;
		        decimal totalCostOfGoodsSold = 0;
		        SdhProduct prd = SdlCache.GetProduct(SdlCache.GetProductID(I.SubItems[hdrProduct.Index].Text));
		        string reason;
		        decimal costPrice;

		        try
		        {
		            variance = Convert.ToDecimal(I.SubItems[hdrVariance.Index].Tag);
                    decimal varianceSmallerUnit = Convert.ToDecimal(I.SubItems[hdrVarianceSmallerUnit.Index].Tag);
                    if (varianceSmallerUnit != 0)
                        variance += varianceSmallerUnit * SdlCache.GetProduct(prd.SmallUnitsProductID).SalesQuantity / (prd.SalesQuantity > 0 ? prd.SalesQuantity : (prd.MeasurementTypeID == (int)MeasurementTypes.Volume ? 1000 : (prd.MeasurementTypeID == (int)MeasurementTypes.Weight ? 1000000 : 1)));
		        }
		        catch
		        {
                    // A row whose Tags cannot be converted is skipped and is left unmarked in
                    // SdlStockTake.
                    continue;
		        }
		        try
		        {
                    costPrice = SdlCache.GetStockCellAmount(I.SubItems[hdrNewCost.Index].Text);
		        }
		        catch
		        {
                    // A row whose cost text cannot be parsed is skipped in the same way.
                    continue;
		        }
                reason = I.SubItems[hdrReason.Index].Text;
                // The variance is negated, so a shortage gives a positive quantity for the cost
                // lookup; it is scaled the same way as in getTotalVarianceCost.
                decimal costVariance = variance * -1;
                if (prd.IsBulkProduct)
                {
                    costVariance *= 1000;
                }
                else if (prd.MeasurementTypeID == (int)MeasurementTypes.Volume)
                {
                    costVariance *= prd.SalesQuantity;
                }
                else if (prd.MeasurementTypeID == (int)MeasurementTypes.Weight)
                {
                    costVariance *= prd.SalesQuantity / 1000;
                }

                totalCostOfGoodsSold = SdlDB.DBServer.GetProductCurrentCostPrice(prd, costVariance, mStorageAreaID);

				// A shortage lowers stock on hand directly, with no price and no order reference.
				if (variance < 0)
				{
					SdlDB.DBServer.UpdateStockOnHand(prd.ProductID, mStorageAreaID, variance, true, SdlCache.ActiveUserID, 0, "");
				}

				// Reason is written only when it is non-empty, and VarianceCost only when it is
				// positive; otherwise a later load recomputes the cost from the cost column.
				string strSQL = "UPDATE SdlStockTake SET IsTransCreated = " + SdlDB.SQLBoolean(true) +
				    (String.IsNullOrEmpty(reason) ? "" : ",Reason=@Reason") +
				    ",CostPrice=@CostPrice" + ((totalCostOfGoodsSold > 0) ? ",VarianceCost=@VarianceCost" : "") +
				    " WHERE ScheduleID=" + SdlDB.SQLSetIdStr(mScheduleID) +
				    " AND ProductID=" + SdlDB.SQLSetIdStr(prd.ProductID);

				List<LordaliaWCF.Structs.DBParam> vParams = new List<LordaliaWCF.Structs.DBParam>();
				if (!String.IsNullOrEmpty(reason))
					vParams.Add(new LordaliaWCF.Structs.DBParam { DBType = SqlDbType.NVarChar, Name = "@Reason", Value = reason });
				vParams.Add(new LordaliaWCF.Structs.DBParam { DBType = SqlDbType.Decimal, Name = "@CostPrice", Value = costPrice });
				if (totalCostOfGoodsSold > 0)
					vParams.Add(new LordaliaWCF.Structs.DBParam { DBType = SqlDbType.Money, Name = "@VarianceCost", Value = totalCostOfGoodsSold });

                SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(strSQL, vParams));

				// A surplus becomes a goods-received line instead of a plain stock decrease.
				if (variance > 0)
                {
					int measurementTypeID = 0;
					decimal mlgPackSize = 1;

					// get next stock take order number.
					string strSQL2 = "SELECT TOP 1 OrderNumber FROM SdlGoodsReceivedHeader WHERE OrderNumber LIKE '" + lordaliaVariance + "%' " +
						"ORDER BY DateTimeReceived DESC";
					foreach (DataRow dr in SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(strSQL2)).Rows)
						orderNumber = Convert.ToInt32(SdlDB.SQLGetString(dr[0]).Replace(lordaliaVariance, "")) + 1;

				    // Bulk products use ID 0 with a pack size of 1000 or 1000000. Other products
				    // use the matching volume or weight entry; unit products keep 0 and 1.
				    switch (SdlCache.GetProductMeasurementType(prd.ProductID))
				    {
                        case MeasurementTypes.Volume:
                            if (prd.IsBulkProduct)
                            {
                                measurementTypeID = 0;
                                mlgPackSize = 1000;
                            }
							else
							{
								foreach (ProductVolume volume in SdlCache.ProductVolumes)
								{
									if (prd.SalesQuantity == volume.AmountInML)
									{
										measurementTypeID = volume.VolumeID;
                                        mlgPackSize = volume.AmountInML;
										break;
									}
								}
							}
							break;
						case MeasurementTypes.Weight:
                            if (prd.IsBulkProduct)
							{
                                measurementTypeID = 0;
                                mlgPackSize = 1000000;
							}
							else
							{
								foreach (ProductWeight weight in SdlCache.ProductWeights)
								{
									if (prd.SalesQuantity == weight.AmountInMG)
									{
										measurementTypeID = weight.WeightID;
                                        mlgPackSize = weight.AmountInMG;
										break;
									}
								}
							}
							break;
				    }

				    // Units are in pack base units. For example, a variance of 1.5 on a 750 ml
				    // product gives 1125.
				    LordaliaWCF.Structs.DetailsStruct s = new LordaliaWCF.Structs.DetailsStruct {
				                                               OrderNumber = lordaliaVariance + orderNumber.ToString(),
				                                               ProductID = prd.ProductID,
				                                               TaxPercentage = 0,
				                                               TotalUnits = (long) Math.Round(variance*mlgPackSize),
				                                               TotalGoodsOnHand = Math.Round(variance*mlgPackSize),
				                                               UnitPrice = costPrice,
				                                               MeasurementID = measurementTypeID,
				                                               UnitsReceived = variance
				                                           };
					
					receiptAmount += Convert.ToDouble(costPrice * variance);
					gradStock.Add(s);

					// Adds the surplus to stock with its cost and the shared order reference.
					SdlDB.DBServer.UpdateStockOnHand(prd.ProductID, mStorageAreaID, variance, true, SdlCache.ActiveUserID, costPrice, lordaliaVariance + orderNumber.ToString());
				}
			}

			// Disabling the button here blocks a second run from this form.
			CreateButton.Enabled = false;

			// The header is written only when there were surpluses, and it uses the same order
			// number as its lines.
			if (gradStock.Count > 0)
			{
				// Save goods received
				LordaliaWCF.GoodsReceivedHeader header = SdlDB.DBServer.LoadGoodsReceivedHeader();

				header.DeliveryCost = header.DeliveryTaxAmount = 0;
				header.InvoiceInclTax = false;
				header.DeliveryIncludeTax = header.DiscountInclTax = true;
				header.OrderNumber = lordaliaVariance + orderNumber.ToString();
				header.StorageAreaID = mStorageAreaID;
				header.SupplierDiscount = 0;
				header.Supplier = SdlDB.DBServer.LoadAccount(SdlCache.ActiveVenueAccountID);
				header.VenueAccountNumber = "Venue Account";
				header.TaxPercentage = 0;
				header.UserID = SdlCache.ActiveUserID;
				header.DeliveryDate = DateTime.Now;

				// Saves the header first, then the order total, then the detail lines that
				// reference it.
				SdlDB.DBServer.SaveGoodsReceivedHeader(ref header, "");
				SdlDB.DBServer.UpdateOrderTotals(lordaliaVariance + orderNumber.ToString(), receiptAmount, 0);
				SdlDB.DBServer.SaveGoodsReceivedDetails(gradStock);
			}

			AdjustVariancesBtn.Enabled = false;
			MessageBox.Show(this, "Stock updated successfully .", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
			Close();
		}

		/// <summary>
		/// Asks only when rows exist, Update Stock is still possible and the user has not already
		/// declined. On Yes, Update Stock runs instead and closes the form itself when it finishes;
		/// if validation stops it, the form stays open.
		/// </summary>
		private void CloseButton_Click(object sender, EventArgs e)
		{
			if (VarianceListView.Items.Count > 0 && CreateButton.Enabled && !mIgnore)
				if (MessageBox.Show(this, "Transactions must be generated for all variances\n" 
					+ "to ensure accuracy of stock.\n\nCreating transactions will affect opening and\n"
					+ "remaining balances on the Daily Prep Sheet.\n\nStock Variance adjustments will not be permitted\n"
					+ "once stock is updated.\n\nDo you wish to update your stock on hand now ?",
					"Lordalia",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) == DialogResult.Yes)
				{
					CreateButton.PerformClick();
					return;
				}

			Close();
		}

		/// <summary>
		/// Only the Date column sorts as dates; every other column, numeric ones included, sorts as
		/// text.
		/// </summary>
		private void VarianceListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
            FennolioListViewSorterClass.dataType vSortType = FennolioListViewSorterClass.dataType.Text;

            if (e.Column == hdrDate.Index)
                vSortType = FennolioListViewSorterClass.dataType.DateTime;

            FennolioListViewSorterClass.SortListView(sender, e.Column, vSortType);
		}

		private void generateButton_Click(object sender, EventArgs e)
		{
			StockControl.RunStockTakeVarianceReport(mScheduleID);
		}

		/// <summary>
		/// Stores the row and position before MouseClick fires, and recolours rows so that edits
		/// just made are reflected.
		/// </summary>
		private void VarianceListView_MouseDown(object sender, MouseEventArgs e)
		{
			mLI = VarianceListView.GetItemAt(e.X, e.Y);
			mItemSelectedX = e.X;
			mItemSelectedY = e.Y;
			highlightIssues();
		}

		/// <summary>
		/// Enter (13) writes the text into the cell and moves the editor to the same column of the
		/// next row. When editing costs, rows with a preset cost are skipped. Escape (27) hides the
		/// editor.
		/// </summary>
		private void ReasonTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == 13)
			{
				mLI.SubItems[mSubItemSelected].Text = ReasonTextBox.Text;

				closeReasonTextBox();

				ListViewItem NextItem = getNextItem(mLI.Index, mSubItemSelected == hdrNewCost.Index);
                if (NextItem == null)
                    return;

                if (NextItem != null)
				{
					VarianceListView.EnsureVisible(NextItem.Index);
					mLI = NextItem;
					// The X position is kept, so mouseClick hit-tests the same column one row
					// down.
					mItemSelectedY = NextItem.Position.Y;
					mouseClick();
					highlightIssues();
				}
			}

			if (e.KeyChar == 27)
				closeReasonTextBox();
		}

		/// <summary>
		/// Returns the first row after pCurrentIndex that is not skipped, wrapping once by calling
		/// itself with -1, which stops further recursion. With three rows and current index 2, it
		/// returns row 0. It returns null when every row is skipped.
		/// </summary>
		private ListViewItem getNextItem(int pCurrentIndex, bool pIsCostPrice)
		{
			ListViewItem selectedItem = null;

			if ((VarianceListView.Items == null) || (VarianceListView.Items.Count <= 0))
				return selectedItem;

			foreach (ListViewItem li in VarianceListView.Items)
			{
                if (pIsCostPrice && (bool)li.SubItems[hdrNewCost.Index].Tag) continue;

				if (li.Index > pCurrentIndex)
				{
					selectedItem = li;
					break;
				}
			}

			if (selectedItem == null && pCurrentIndex != -1)
				selectedItem = getNextItem(-1, pIsCostPrice);

			return selectedItem;
		}

		/// <summary>
		/// Moving focus to the list takes it from the editor, whose LostFocus handler saves and
		/// hides it, so it does not stay over a cell that has scrolled away.
		/// </summary>
		private void VarianceListView_Scroll(object sender, EventArgs e)
		{
			if (ReasonTextBox.Visible)
				VarianceListView.Focus();
		}

		/// <summary>
		/// Wired to LostFocus, so leaving the editor in any way commits its text to the cell.
		/// </summary>
		private void ReasonTextBox_FocusOver(object sender, EventArgs e)
		{
			mLI.SubItems[mSubItemSelected].Text = ReasonTextBox.Text;
			closeReasonTextBox();
		}

		private void closeReasonTextBox()
		{
			ReasonTextBox.Hide();
		}

		private void VarianceListView_MouseClick(object sender, MouseEventArgs e)
		{
			mouseClick();
		}

		/// <summary>
		/// Places the editor over the clicked cell, sized to the column width and cell height, and
		/// right-aligned for costs; it selects all the text so typing replaces it.
		/// </summary>
		private void mouseClick()
		{
			ListViewHitTestInfo I = VarianceListView.HitTest(mItemSelectedX, mItemSelectedY);
			if (I.SubItem == null)
				return;

			int colIndex = I.Item.SubItems.IndexOf(I.SubItem);
			if (!mayEditCell(colIndex))
				return;

			mSubItemSelected = colIndex;
		    ReasonTextBox.TextAlign = colIndex == hdrNewCost.Index ? HorizontalAlignment.Right : HorizontalAlignment.Left;
			ReasonTextBox.Size = new Size(VarianceListView.Columns[colIndex].Width, I.SubItem.Bounds.Bottom - I.SubItem.Bounds.Top);
			ReasonTextBox.Location = new Point(I.SubItem.Bounds.X + 14, I.SubItem.Bounds.Y + 12);
			ReasonTextBox.Show();
			ReasonTextBox.Text = I.SubItem.Text;
			ReasonTextBox.SelectAll();
			ReasonTextBox.Focus();
		}

		/// <summary>
		/// Allows editing only in the Reason and cost columns, only while Update Stock is enabled,
		/// only for rows with a variance, and not for costs preset at load. It checks the selected
		/// row, not the hit-tested one.
		/// </summary>
		private bool mayEditCell(int pColumnIndex)
		{
            if ((pColumnIndex != hdrReason.Index && pColumnIndex != hdrNewCost.Index) || !CreateButton.Enabled || ((SdlCache.GetStockCellAmount(VarianceListView.SelectedItems[0].SubItems[hdrVariance.Index].Text) == 0)
                && (SdlCache.GetStockCellAmount(VarianceListView.SelectedItems[0].SubItems[hdrVarianceSmallerUnit.Index].Text) == 0)))
                return false;

            if (pColumnIndex == hdrNewCost.Index && (bool)VarianceListView.SelectedItems[0].SubItems[pColumnIndex].Tag)
                return false;
		    return true;
		}

		/// <summary>
		/// Copies the selected row's reason into every later row with a variance, replacing any
		/// reason already there.
		/// </summary>
		private void CopyDownButton_Click(object sender, EventArgs e)
		{
			if (VarianceListView.SelectedItems.Count <= 0)
				return;

			for (int l = 0; l < VarianceListView.Items.Count; l++)
			{
				if (VarianceListView.Items[l].Index <= VarianceListView.SelectedItems[0].Index)
					continue;
				if ((SdlCache.GetStockCellAmount(VarianceListView.Items[l].SubItems[hdrVariance.Index].Text) == 0) && (SdlCache.GetStockCellAmount(VarianceListView.Items[l].SubItems[hdrVarianceSmallerUnit.Index].Text) == 0))
					continue;
				VarianceListView.Items[l].SubItems[hdrReason.Index].Text = VarianceListView.SelectedItems[0].SubItems[hdrReason.Index].Text;
			}
		}

		/// <summary>
		/// Copy-down is offered only for a selected variance row while stock can still be updated.
		/// </summary>
		private void VarianceListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			CopyDownButton.Enabled = (VarianceListView.SelectedItems.Count > 0) 
				&& ((SdlCache.GetStockCellAmount(VarianceListView.SelectedItems[0].SubItems[hdrVariance.Index].Text) != 0) || (SdlCache.GetStockCellAmount(VarianceListView.SelectedItems[0].SubItems[hdrVarianceSmallerUnit.Index].Text) != 0))
				&& CreateButton.Enabled;
		}

		/// <summary>
		/// Saves every non-empty reason on variance rows. On the first failure it stops, and rows
		/// before it stay saved.
		/// </summary>
		private void SaveReasonButton_Click(object sender, EventArgs e)
		{
			if (VarianceListView.Items.Count <= 0)
				return;

			foreach (ListViewItem li in VarianceListView.Items)
			{
                if ((SdlCache.GetStockCellAmount(li.SubItems[hdrVariance.Index].Text) == 0) && 
                    (SdlCache.GetStockCellAmount(li.SubItems[hdrVarianceSmallerUnit.Index].Text) == 0))
                    continue;

                string r = li.SubItems[hdrReason.Index].Text;
                if (!String.IsNullOrEmpty(r))
                {
                    try
                    {
                        string strSQL = "UPDATE SdlStockTake SET Reason=@Reason WHERE ScheduleID=" + SdlDB.SQLSetIdStr(mScheduleID) + " AND ProductID=" + SdlDB.SQLSetIdStr((int)li.Tag);
                        List<LordaliaWCF.Structs.DBParam> vParams = new List<LordaliaWCF.Structs.DBParam>();
                        vParams.Add(new LordaliaWCF.Structs.DBParam { DBType = SqlDbType.NVarChar, Name = "@Reason", Value = r });
                        SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(strSQL, vParams));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, "Error saving the reason for product " + SdlCache.GetProductName((int)li.Tag) + ".\n\nSaving process stopped!\n\n" + ex, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }
                }
            }

            MessageBox.Show(this, "Reason(s) saved successfully!", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// For the cost column, any character outside digits, comma and dot makes the code replace
		/// the whole text with empty, which clears the box.
		/// </summary>
		private void ReasonTextBox_TextChanged(object sender, EventArgs e)
		{
			if (mSubItemSelected == hdrNewCost.Index)
			{
				if (!FennolioValidateText.validateText(ReasonTextBox.Text, "0-9,."))
					ReasonTextBox.Text = ReasonTextBox.Text.Replace(((TextBox)sender).Text, "");
			}
		}

		/// <summary>
		/// Rows with a variance turn red when they lack a reason or a cost, and black otherwise;
		/// rows without a variance keep their colour.
		/// </summary>
		private void highlightIssues()
		{
			VarianceListView.BeginUpdate();

			foreach (ListViewItem li in VarianceListView.Items)
			{
                if ((SdlCache.GetStockCellAmount(li.SubItems[hdrVariance.Index].Text) == 0) &&
                    (SdlCache.GetStockCellAmount(li.SubItems[hdrVarianceSmallerUnit.Index].Text) == 0))
				continue;
				
                if ((String.IsNullOrEmpty(li.SubItems[hdrReason.Index].Text) &&
                    ((SdlCache.GetStockCellAmount(li.SubItems[hdrVariance.Index].Text) != 0) ||
                    (SdlCache.GetStockCellAmount(li.SubItems[hdrVarianceSmallerUnit.Index].Text) != 0))) || 
                    (String.IsNullOrEmpty(li.SubItems[hdrNewCost.Index].Text)))
                    li.ForeColor = Color.Red;
                else
					li.ForeColor = Color.Black;
			}

			VarianceListView.EndUpdate();
		}

        /// <summary>
        /// After the modal dialog changes data, the list is reloaded from the database, which drops
        /// unsaved cell text. Empty reasons and non-preset empty costs are then refilled from the
        /// dialog's items, matched by product ID.
        /// </summary>
        private void AdjustVariancesBtn_Click(object sender, EventArgs e)
        {
			StockTakeAdjustVariance change = new StockTakeAdjustVariance(VarianceListView.Items, mScheduleID, mStorageAreaID);
			change.ShowDialog();

			if (change.HasAltered)
			{
				loadStockListProducts();
				if (CreateButton.Enabled && change.StockListItems != null && change.StockListItems.Count > 0)
				{
					List<StockTakeAdjustVariance.StockListItem> stockItems = change.StockListItems;

					foreach (ListViewItem l in VarianceListView.Items)
					{
						if (l.Tag == null)
							continue;
                        if ((SdlCache.GetStockCellAmount(l.SubItems[hdrVariance.Index].Text) == 0) &&
                            (SdlCache.GetStockCellAmount(l.SubItems[hdrVarianceSmallerUnit.Index].Text) == 0))
                            continue;

						foreach (StockTakeAdjustVariance.StockListItem A in stockItems)
						{
							if ((int)l.Tag != A.ProductID)
								continue;

							if (!Convert.ToBoolean(l.SubItems[hdrNewCost.Index].Tag) && String.IsNullOrEmpty(l.SubItems[hdrNewCost.Index].Text))
								l.SubItems[hdrNewCost.Index].Text = A.CurrentCostPrice;

							if (String.IsNullOrEmpty(l.SubItems[hdrReason.Index].Text))
								l.SubItems[hdrReason.Index].Text = A.Reason;
						}
					}
				}

				highlightIssues();
			}
        }

		#region " Windows Form Designer generated code "

		/// <summary>
		/// Disposes the designer container before the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The column order added here defines the hdr*.Index values used throughout, and must
		/// match the SubItems order in loadStockListProducts.
		/// </summary>
		private void InitializeComponent()
		{
            this.VarianceListView = new ScrollListView();
            this.hdrProduct = new System.Windows.Forms.ColumnHeader();
            this.hdrProductDescription = new System.Windows.Forms.ColumnHeader();
            this.hdrDate = new System.Windows.Forms.ColumnHeader();
            this.hdrBalanceAvailable = new System.Windows.Forms.ColumnHeader();
            this.hdrBalanceSmallerUnit = new System.Windows.Forms.ColumnHeader();
            this.hdrUnitsRecorded = new System.Windows.Forms.ColumnHeader();
            this.hdrSmallUnitsRecorded = new System.Windows.Forms.ColumnHeader();
            this.hdrVariance = new System.Windows.Forms.ColumnHeader();
            this.hdrVarianceSmallerUnit = new System.Windows.Forms.ColumnHeader();
            this.hdrReason = new System.Windows.Forms.ColumnHeader();
            this.hdrSale = new System.Windows.Forms.ColumnHeader();
            this.hdrLastCost = new System.Windows.Forms.ColumnHeader();
            this.hdrProfit = new System.Windows.Forms.ColumnHeader();
            this.hdrNewCost = new System.Windows.Forms.ColumnHeader();
            this.hdrVarianceTotalCost = new System.Windows.Forms.ColumnHeader();
            this.ReasonTextBox = new System.Windows.Forms.TextBox();
            this.CreateButton = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            this.generateButton = new System.Windows.Forms.Button();
            this.CopyDownButton = new System.Windows.Forms.Button();
            this.SaveReasonButton = new System.Windows.Forms.Button();
            this.AdjustVariancesBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // VarianceListView
            // 
            this.VarianceListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.hdrProduct,
            this.hdrProductDescription,
            this.hdrDate,
            this.hdrBalanceAvailable,
            this.hdrBalanceSmallerUnit,
            this.hdrUnitsRecorded,
            this.hdrSmallUnitsRecorded,
            this.hdrVariance,
            this.hdrVarianceSmallerUnit,
            this.hdrReason,
            this.hdrSale,
            this.hdrLastCost,
            this.hdrProfit,
            this.hdrNewCost,
            this.hdrVarianceTotalCost});
            this.VarianceListView.FullRowSelect = true;
            this.VarianceListView.GridLines = true;
            this.VarianceListView.HideSelection = false;
            this.VarianceListView.Location = new System.Drawing.Point(12, 11);
            this.VarianceListView.MultiSelect = false;
            this.VarianceListView.Name = "VarianceListView";
            this.VarianceListView.Size = new System.Drawing.Size(1187, 438);
            this.VarianceListView.TabIndex = 0;
            this.VarianceListView.UseCompatibleStateImageBehavior = false;
            this.VarianceListView.View = System.Windows.Forms.View.Details;
            this.VarianceListView.Scroll += new System.EventHandler(this.VarianceListView_Scroll);
            this.VarianceListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.VarianceListView_ColumnClick);
            this.VarianceListView.SelectedIndexChanged += new System.EventHandler(this.VarianceListView_SelectedIndexChanged);
            this.VarianceListView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.VarianceListView_MouseClick);
            this.VarianceListView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.VarianceListView_MouseDown);
            // 
            // hdrProduct
            // 
            this.hdrProduct.Text = "Product";
            this.hdrProduct.Width = 100;
            // 
            // hdrProductDescription
            // 
            this.hdrProductDescription.Text = "Product Description";
            this.hdrProductDescription.Width = 116;
            // 
            // hdrDate
            // 
            this.hdrDate.Text = "Date";
            this.hdrDate.Width = 76;
            // 
            // hdrBalanceAvailable
            // 
            this.hdrBalanceAvailable.Text = "On Hand";
            this.hdrBalanceAvailable.Width = 80;
            // 
            // hdrBalanceSmallerUnit
            // 
            this.hdrBalanceSmallerUnit.Text = "";
            this.hdrBalanceSmallerUnit.Width = 80;
            // 
            // hdrUnitsRecorded
            // 
            this.hdrUnitsRecorded.Text = "Recorded";
            this.hdrUnitsRecorded.Width = 80;
            // 
            // hdrSmallUnitsRecorded
            // 
            this.hdrSmallUnitsRecorded.Text = "";
            this.hdrSmallUnitsRecorded.Width = 80;
            // 
            // hdrVariance
            // 
            this.hdrVariance.Text = "Variance";
            this.hdrVariance.Width = 80;
            // 
            // hdrVarianceSmallerUnit
            // 
            this.hdrVarianceSmallerUnit.Text = "";
            this.hdrVarianceSmallerUnit.Width = 80;
            // 
            // hdrReason
            // 
            this.hdrReason.Text = "Reason";
            this.hdrReason.Width = 100;
            // 
            // hdrSale
            // 
            this.hdrSale.Text = "Sale";
            this.hdrSale.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // hdrLastCost
            // 
            this.hdrLastCost.Text = "Last Cost";
            this.hdrLastCost.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.hdrLastCost.Width = 58;
            // 
            // hdrProfit
            // 
            this.hdrProfit.Text = "Profit";
            this.hdrProfit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.hdrProfit.Width = 0;
            // 
            // hdrNewCost
            // 
            this.hdrNewCost.Text = "Cost Price (Excl)";
            this.hdrNewCost.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.hdrNewCost.Width = 134;
            // 
            // hdrVarianceTotalCost
            // 
            this.hdrVarianceTotalCost.Text = "Total Variance Cost";
            this.hdrVarianceTotalCost.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.hdrVarianceTotalCost.Width = 120;
            // 
            // ReasonTextBox
            // 
            this.ReasonTextBox.Location = new System.Drawing.Point(0, 0);
            this.ReasonTextBox.Name = "ReasonTextBox";
            this.ReasonTextBox.Size = new System.Drawing.Size(0, 20);
            this.ReasonTextBox.TabIndex = 4;
            this.ReasonTextBox.TextChanged += new System.EventHandler(this.ReasonTextBox_TextChanged);
            this.ReasonTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ReasonTextBox_KeyPress);
            this.ReasonTextBox.LostFocus += new System.EventHandler(this.ReasonTextBox_FocusOver);
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(12, 455);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(115, 25);
            this.CreateButton.TabIndex = 1;
            this.CreateButton.Text = "Update Stock";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CloseButton.Location = new System.Drawing.Point(1119, 455);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(80, 25);
            this.CloseButton.TabIndex = 2;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // generateButton
            // 
            this.generateButton.Location = new System.Drawing.Point(134, 455);
            this.generateButton.Name = "generateButton";
            this.generateButton.Size = new System.Drawing.Size(115, 25);
            this.generateButton.TabIndex = 3;
            this.generateButton.Text = "Generate Report";
            this.generateButton.UseVisualStyleBackColor = true;
            this.generateButton.Click += new System.EventHandler(this.generateButton_Click);
            // 
            // CopyDownButton
            // 
            this.CopyDownButton.Enabled = false;
            this.CopyDownButton.Location = new System.Drawing.Point(733, 455);
            this.CopyDownButton.Name = "CopyDownButton";
            this.CopyDownButton.Size = new System.Drawing.Size(114, 25);
            this.CopyDownButton.TabIndex = 5;
            this.CopyDownButton.Text = "Copy Reason Down";
            this.CopyDownButton.UseVisualStyleBackColor = true;
            this.CopyDownButton.Click += new System.EventHandler(this.CopyDownButton_Click);
            // 
            // SaveReasonButton
            // 
            this.SaveReasonButton.Location = new System.Drawing.Point(853, 455);
            this.SaveReasonButton.Name = "SaveReasonButton";
            this.SaveReasonButton.Size = new System.Drawing.Size(114, 25);
            this.SaveReasonButton.TabIndex = 6;
            this.SaveReasonButton.Text = "Save Reasons";
            this.SaveReasonButton.UseVisualStyleBackColor = true;
            this.SaveReasonButton.Click += new System.EventHandler(this.SaveReasonButton_Click);
            // 
            // AdjustVariancesBtn
            // 
            this.AdjustVariancesBtn.Location = new System.Drawing.Point(255, 455);
            this.AdjustVariancesBtn.Name = "AdjustVariancesBtn";
            this.AdjustVariancesBtn.Size = new System.Drawing.Size(115, 25);
            this.AdjustVariancesBtn.TabIndex = 7;
            this.AdjustVariancesBtn.Text = "Adjust Variances";
            this.AdjustVariancesBtn.UseVisualStyleBackColor = true;
            this.AdjustVariancesBtn.Click += new System.EventHandler(this.AdjustVariancesBtn_Click);
            // 
            // StockTakeVariance
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1211, 489);
            this.Controls.Add(this.AdjustVariancesBtn);
            this.Controls.Add(this.SaveReasonButton);
            this.Controls.Add(this.CopyDownButton);
            this.Controls.Add(this.ReasonTextBox);
            this.Controls.Add(this.generateButton);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.CreateButton);
            this.Controls.Add(this.VarianceListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1217, 518);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1043, 518);
            this.Name = "StockTakeVariance";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Stock Variance";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
	}
}
