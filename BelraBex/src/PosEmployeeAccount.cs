/*
 * Prices items charged to staff accounts on point-of-sale tabs. GetStaffAmount finds the account,
 * either passed in or read from the open tab. For an active staff account it works out a unit
 * amount in one of two ways: a cost price with an optional markup, or the current day's staff rate
 * with an optional discount. It then multiplies by quantity and rounds. ApplyStaffAmountToTable
 * runs this over a tab's product transactions, recalculates the first tax and saves each edit. The
 * private helpers supply recipe costs, smaller-unit costs and daily rates.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using static BelraBex.Enums;
using SBase;

namespace BelraBex
{
    public class PosEmployeeAccount
    {
        /// <summary>
        /// Returns pAmountPrice unchanged when no account is found, the account is not a staff
        /// account, or its staff settings are inactive. If the account neither uses cost price nor
        /// has a rate name, rAmount stays 0, so the result is 0.
        /// </summary>
        public static decimal GetStaffAmount(SdhProduct pProduct, decimal pAmountPrice, int pQty, int pSelectedPosTabID, int pStorageAreaID, int pAccountID = -1)
        {
            decimal rAmount = 0;
            string sqlQuery = string.Empty;
            int accountID = -1;
            SdlAccount objAccount = null;
            
            // A positive pAccountID skips the database lookup; ApplyStaffAmountToTable passes the
            // tab's AccountID here.
            if(pAccountID > 0)
            {
                accountID = pAccountID;
            }
            else
            {
                try
                {
                    // Only open tabs match, so a closed tab leaves accountID at -1 and the price
                    // is returned unchanged.
                    sqlQuery = @"SELECT AccountID FROM SdPosTabs WHERE PosTabID=@PosTabID AND Closed=" + Utils.SQLBoolean(false);
                    using (SqlConnection conn = Utils.newConnection())
                    using (SqlCommand command = new SqlCommand(sqlQuery, conn))
                    {
                        command.Parameters.AddWithValue("@PosTabID", pSelectedPosTabID);
                        conn.Open();

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader != null && reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    accountID = Utils.SQLGetId(reader, 0);

                                    // Only the first matching row's AccountID is used.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex, Utils.LogType.Error);
                    // The failure is logged first, then rethrown wrapped so the caller still sees
                    // it.
                    throw new Exception("Error getting Held By User ID", ex);
                }
            }
            
            if(accountID <= 0)
                return pAmountPrice;

            objAccount = new SdlAccount(accountID);
            if(objAccount.accountTypeID != (int)Enums.AccountTypeConsts.Staff)
                return pAmountPrice;

            if(!objAccount.StaffPosAccount.IsActive)
                return pAmountPrice;

            if(objAccount.StaffPosAccount.UseCostPrice)
            {
                decimal costPrice = 0;
                if(pProduct.IsRecipe)
                {
                    costPrice = calculateRecipeCostPrice(pProduct, pQty, pStorageAreaID);
                }
                else if(pProduct.IsSmallProduct)
                {
                    costPrice = getSmallerUnitLastCostPrice(pProduct, pQty, pStorageAreaID);
                }
                else
                {
                    costPrice = SdhProduct.GetProductLastPrice(pProduct.ProductID, Utils.newConnection(), null);
                }


                // A last price of zero or less falls back to the product's stored CostPrice; this
                // also covers a recipe with no ingredients or a smaller unit that priced to 0.
                costPrice = (costPrice <= 0) ? pProduct.CostPrice : costPrice;

                // Markup example: a cost of 20 with Percentage 10 becomes 20 + 2 = 22.
                if(objAccount.StaffPosAccount.Percentage != 0)
                {
                    //1. if we have to calculate a percentage amount on top of the amount then we increase the amount by the percentage
                    costPrice = costPrice + (costPrice * Convert.ToDecimal(objAccount.StaffPosAccount.Percentage) / 100);
                }

                rAmount = costPrice;
                
            }
            else if(objAccount.StaffPosAccount.RateNameID > 0)
            {
                //get monthly rates for the staff rate name
                getRate(objAccount.StaffPosAccount.RateNameID, pProduct.ProductID, ref rAmount);

                // Discount example: a rate of 100 with Percentage 10 becomes 90. If getRate found
                // no rate, rAmount is still 0 and stays 0.
                if(objAccount.StaffPosAccount.Percentage != 0)
                {
                    //1. if we have to calculate a percentage discount then we decrease the amount by the percentage
                    rAmount = rAmount - (rAmount * Convert.ToDecimal(objAccount.StaffPosAccount.Percentage) / 100);
                }
            }


            //4. setting transaction amount
            //considering the quantity 
            pAmountPrice = rAmount * ((pQty <= 0) ? 1 : pQty);
            // A quantity of zero or less was counted as 1 above; rounding then follows the
            // account's own round option.
            pAmountPrice = SdlCache.RoundToNearest(pAmountPrice, (Enums.RoundOption)objAccount.StaffPosAccount.RoundOption);

            return pAmountPrice;
        }

        /// <summary>
        /// Loads rates for the current month, year and rate name, and takes the first entry for the
        /// product. Rate type 1 reads the adult per-person array, and any other type reads the unit
        /// array. Both arrays are indexed by day minus one, so the 15th reads index 14. With no
        /// matching product, refPrice keeps its incoming value.
        /// </summary>
        private static void getRate(int pRateNameID, int pProductID, ref decimal refPrice)
        {
            SdhMonthRates objMonthRates = new SdhMonthRates(DateTime.Now.Month, DateTime.Now.Year, pRateNameID);

            if( objMonthRates != null && objMonthRates.mRateVals != null  )
            {
                foreach(SdhMonthRates.kRateVals objRateVals in objMonthRates.mRateVals)
                {
                    if(objRateVals.mProductID == pProductID)
                    {
                        if(objRateVals.mRateType == 1)
                        {
                            //the adult rate per person
                            refPrice = objRateVals.mAdultpp[DateTime.Now.Day - 1];

                            break;
                        }
                        else
                        {
                            //the unit rate
                            refPrice = objRateVals.mUnit[DateTime.Now.Day - 1];

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if at least one transaction edit succeeded; false when the tab has no
        /// matching transactions or every edit fails.
        /// </summary>
        public static bool ApplyStaffAmountToTable(SdhPosTab pPosTab, int pActiveUserID)
        {
            bool isEdited = false;
            SdhProduct objProduct = null;
            SdhTransaction objTransaction = new SdhTransaction(Enums.TransactionTypes.Income);
            // Only uncancelled transactions with a product are loaded for this tab.
            List<SdhTransaction> lsTransactions = objTransaction.LoadTransactions("WHERE PosTabID=" + pPosTab.PosTabID.ToString() + " AND Cancel_TransactionID IS NULL AND ProductID > 0", 0);

            if(lsTransactions != null && lsTransactions.Count > 0)
            {
                foreach(SdhTransaction tran in lsTransactions)
                {
                    if(tran.ProductID <= 0)
                        continue;

                    // Skips lines whose comments start with an asterisk and whose amount is zero
                    // or negative.
                    if(tran.Comments.Trim().StartsWith("*") && tran.Amount <= 0)
                        continue;

                    objProduct = SdhProducts.GetProduct(tran.ProductID);
                    if(objProduct == null || objProduct.ProductID <= 0)
                        continue;

                    // The fallback amount is unit price times quantity (quantity of zero or less
                    // counted as 1), so a non-staff account keeps the line's full total.
                    decimal newAmount = PosEmployeeAccount.GetStaffAmount(objProduct, tran.UnitPrice * ((tran.Quantity <= 0) ? 1 : tran.Quantity), tran.Quantity, pPosTab.PosTabID, tran.StorageAreaID, pPosTab.AccountID);
                    SdhTransaction newTran = tran;
                    newTran.Amount = newAmount;

                    // Tax is reset and recalculated only for a non-zero amount. The first tax info
                    // is used, and only when it is active; a zero amount keeps the existing tax
                    // fields.
                    if(newTran.Amount != 0)
                    {
                        newTran.Tax1ID = -1;
                        newTran.Tax1 = 0;
                        newTran.Tax1Perc = 0;
                        bool isLongStay = false;

                        List<Structs.TaxInfo> lstTaxes = SdhTaxes.GetTaxInfos(SdhProducts.GetProductTypeID( newTran.ProductID ), newTran.ReservationID);

                        if(lstTaxes != null && lstTaxes.Count > 0 && lstTaxes[0].mIsActive)
                        {
                            newTran.Tax1ID = lstTaxes[0].mTaxID;
                            newTran.Tax1 = SdhTransaction.CalcTax(newTran.Amount, lstTaxes[0].mTaxID, newTran.ProductID, newTran.RateNameID, newTran.DateEffective, out isLongStay);
                            // Long-stay transactions record the rule percentage instead of the
                            // standard percentage.
                            newTran.Tax1Perc = ( isLongStay ? lstTaxes[0].mRulePercentage : lstTaxes[0].mPercentage );
                            newTran.IsLongStay = isLongStay;
                        }
                    }

                    // The edit is saved whether or not the amount changed.
                    if(newTran.EditTransaction("Applied Staff Rate", pActiveUserID))
                    {
                        isEdited = true;
                    }
                }
            }


            return isEdited;
        }

        /// <summary>
        /// A product with no master product returns its own CostPrice. Otherwise the master's last
        /// price is scaled by the smaller unit's share, and the result is 0 when SalesQuantity is
        /// zero or less or the measurement type is neither volume nor weight.
        /// </summary>
        private static decimal getSmallerUnitLastCostPrice( SdhProduct pSmallerProduct, decimal pQty, int pStorageAreaID )
        {
            decimal costPrice = 0m;
            decimal totalPrice = 0m;
            SdhProduct masterProduct = null;

            if (pSmallerProduct.MasterProductID <= 0)
            {
                return pSmallerProduct.CostPrice;
            }

            masterProduct = SdhProducts.GetProduct(pSmallerProduct.MasterProductID);
            costPrice = SdhProduct.GetProductLastPrice(masterProduct.ProductID, Utils.newConnection(), null);

            decimal salesQty = pSmallerProduct.SalesQuantity;
            if (salesQty > 0)
            {
                if (masterProduct.IsBulkProduct)
                {
                    switch ((MeasurementTypes)masterProduct.MeasurementTypeID)
                    {
                        // Example: a 250 sales quantity against a master cost of 10 gives 0.25 ×
                        // 10 = 2.5.
                        case MeasurementTypes.Volume:
                            //total Price = (salesQty / 1000 ) * costprice..
                            //1L (1000ml) of wine cost -> 10 rand
                            //1/2 (500ml) of wine cost -> 5 rand
                            //1/4 (250ml) of wine cost -> 2.5 rand
                            //1/6 (150ml) of wine cost -> 1.5 rand

                            totalPrice = (salesQty / 1000) * costPrice;
                            break;
                        case MeasurementTypes.Weight:

                            // Weight divides by 1,000,000: a 500000 sales quantity with a master
                            // cost of 40 gives 20.
                            totalPrice = (salesQty / 1000000) * costPrice;
                            break;
                    }
                }
                else
                {
                    if (masterProduct.SalesQuantity > 0)
                    {
                        // Non-bulk example: a 6 sales quantity against a master of 24 costing 48
                        // gives 0.25 × 48 = 12.
                        totalPrice = (salesQty / masterProduct.SalesQuantity) * costPrice;
                    }
                }
            }

            return totalPrice;
        }

        /// <summary>
        /// Searches all recipes for one whose RecipeID equals the product ID and sums each
        /// ingredient's last price times its units. For example, 2 units at 5 plus 1 unit at 3
        /// gives 13. A matched recipe with no ingredients returns 0; with no match at all, the
        /// product's CostPrice is returned.
        /// </summary>
        private static decimal calculateRecipeCostPrice(SdhProduct pProduct, decimal pRecipeQty, int pStorageAreaID)
        {
            decimal costPrice = 0;

            foreach(Structs.RecipeStruct objRecipe in Recipes.LoadAll(true, DateTime.Now))
            {
                if(objRecipe.RecipeID == pProduct.ProductID)
                {
                    if(objRecipe.Products.Count > 0)
                    {
                        foreach(Structs.RecipeProductDetails objRecipeProd in objRecipe.Products)
                        {
                            costPrice = costPrice + SdhProduct.GetProductLastPrice(objRecipeProd.ProductId, Utils.newConnection(), null) * objRecipeProd.Units;
                        }
                    }
                    return costPrice;
                }
            }

            return pProduct.CostPrice;
        }
    }
}
