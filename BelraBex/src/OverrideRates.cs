/*
 * Turns a grid of manually entered per-guest rates into income transactions for a quote, a group
 * of reservations or a single reservation. The constructor fixes the mode from GenerateInfo, with
 * IsQuote taking priority over IsGroup and the single reservation used otherwise. Generate then
 * walks every night of the stay and calls generateTransactions, which picks the matching grid rows
 * and hands each guest type to saveTran. saveTran prices, taxes and stores one transaction and
 * appends it to mTranArray, whose count decides what Generate returns. GetOverrideRatesList is the
 * static helper that builds the starting grid rows from a rate name's month rates.
 */
using SBase;
using System;
using System.Collections.Generic;

namespace BelraBex
{
    public class OverrideRates
    {
        private bool mIsQuote;
        private SdhQuote mQuote;
        private bool mIsGroup;
        private bool mChargeMaster;
        private List<SdhReservation> mGroup;

        private SdhReservation mRes;
        /// <summary>
        /// Stays -1 until the constructor copies RateNameID; saveTran uses it for package
        /// detection, the rate type lookup and the tax calculation of every transaction.
        /// </summary>
        private Int32 mRateNameID = -1;
        /// <summary>
        /// Grid rows shared by all modes. generateTransactions filters them by ReservationID, so
        /// for a quote the rows must carry the quote ID, which is what Generate passes as resID;
        /// GetOverrideRatesList stamps pResID into each row for this.
        /// </summary>
        private List<Item> mDataTableItems;
        /// <summary>
        /// Every saved transaction is collected here, and Generate reports success only when the
        /// list is non-empty.
        /// </summary>
        private List<SdhTransaction> mTranArray = new List<SdhTransaction>();
        /// <summary>
        /// When set, this percentage replaces the looked-up tax rates; 15 means 15% and is applied
        /// in saveTran as tax included in the amount.
        /// </summary>
        private bool mUseCustomTax;
        private decimal mCustomTaxAmount;

        private Int32 mActiveUserID = -1;

        public OverrideRates(GenerateInfo pGenerateInfo)
        {
            mTranArray = new List<SdhTransaction>();
            // Only one mode is taken: a GenerateInfo with both IsQuote and IsGroup set is treated
            // as a quote, and the group list is ignored.
            if (pGenerateInfo.IsQuote)
            {
                mIsQuote = true;
                mQuote = pGenerateInfo.Quote;
            }
            else if (pGenerateInfo.IsGroup)
            {
                mIsGroup = true;
                mGroup = pGenerateInfo.Group;
                mChargeMaster = pGenerateInfo.ChargeMaster;
            }
            else
            {
                // In single-reservation mode Res must be non-null, because Generate reads its
                // dates without a null check.
                mRes = pGenerateInfo.Res;
            }

            mDataTableItems = pGenerateInfo.DataTableItems;
            mRateNameID = pGenerateInfo.RateNameID;

            // mUseCustomTax stays false unless it is requested, and CustomTaxAmount is ignored in
            // that case.
            if (pGenerateInfo.UseCustomTax)
            {
                mUseCustomTax = pGenerateInfo.UseCustomTax;
                mCustomTaxAmount = pGenerateInfo.CustomTaxAmount;
            }

            mActiveUserID = pGenerateInfo.ActiveUserID;
        }

        /// <summary>
        /// Input for the constructor. Only the fields of the chosen mode are read, plus the grid,
        /// rate name, tax and user fields.
        /// </summary>
        public struct GenerateInfo
        {
            public bool IsQuote;
            public SdhQuote Quote;
            public bool IsGroup;
            public bool ChargeMaster;
            public List<SdhReservation> Group;
            public SdhReservation Res;
            public bool UseCustomTax;
            public decimal CustomTaxAmount;
            public Int32 RateNameID;
            public Int32 ActiveUserID;
            public List<Item> DataTableItems;
        }
        /// <summary>
        /// One grid row: per-night unit prices by guest type for one product, tied to a reservation
        /// or quote by ReservationID.
        /// </summary>
        public struct Item
        {
            public Int32 ProductID;
            public Int32 ReservationID;
            public String Description;
            public Decimal Adult;
            public Decimal Child1;
            public Decimal Child2;
            public Decimal Child3;
        }

        /// <summary>
        /// Returns true when at least one transaction was produced. A stay where every price is
        /// zero, or with no matching rows, returns false even though nothing failed. Transactions
        /// are saved one by one inside saveTran, not in a batch at the end.
        /// </summary>
        public bool Generate()
        {
            SdhTransaction lTran = new SdhTransaction(Enums.TransactionTypes.Income);
            List<DateTime> lDates = null;
            Int32 j = 0;
            if (mIsQuote)
            {
                // Every night from arrival to departure gets its own set of transactions, so a
                // three-night quote with two products makes 3 × 2 passes over the grid, each
                // charging only that product's rows.
                lDates = SdlCache.GetDates(mQuote.DateArrival, mQuote.DateDeparture, false);
                // With no quote dates or no products nothing is generated, and the call returns
                // false.
                if (lDates != null && mQuote.AccProducts != null)
                {
                    for (Int32 i = 0; i < mQuote.AccProducts.Count; i++)
                    {
                        j = 0;
                        while (j < lDates.Count)
                        {
                            // prodID is the quote product, so only that product's rows are
                            // charged. The group folio is -1 because quotes have no master folio.
                            generateTransactions(mQuote.QuoteID, -1, mQuote.OtherAccID, mQuote.AccProducts[i].Adults, mQuote.AccProducts[i].Child1, mQuote.AccProducts[i].Child2, mQuote.AccProducts[i].Child3, lDates[j], mQuote.AccProducts[i].ProductID);
                            j++;
                        }
                    }
                }
            }
            else if (mIsGroup)
            {
                if (mGroup != null)
                {
                    // Each reservation uses its own arrival and departure, so members with
                    // different stays get different numbers of nights.
                    foreach (var lRes in mGroup)
                    {
                        lDates = SdlCache.GetDates(lRes.DateArrival, lRes.DateDeparture, false);
                        if (lDates != null)
                        {
                            j = 0;
                            while (j < lDates.Count)
                            {
                                // prodID -1 charges every positive product row for this
                                // reservation. GroupReservationFolio is used only when charges go
                                // to the master.
                                generateTransactions(lRes.ReservationID, lRes.GroupReservationFolio, lRes.AgentID, lRes.Adults, lRes.Child1, lRes.Child2, lRes.Child3, lDates[j], -1);
                                j++;
                            }

                            // Logged once per reservation after all its nights, and only when its
                            // date list was not null.
                            SdlActivityLog.AddActivity("User overrode rates", Enums.ActivityCategory.Reservation, lRes.ReservationID, mActiveUserID);
                        }
                    }
                }
            }
            else
            {
                lDates = SdlCache.GetDates(mRes.DateArrival, mRes.DateDeparture, false);
                if (lDates != null)
                {
                    j = 0;
                    while (j < lDates.Count)
                    {
                        // saveTran replaces mRes with a new SdhReservation built from resID. Once
                        // it has run, these arguments are read from that object rather than from
                        // the one passed in GenerateInfo.
                        generateTransactions(mRes.ReservationID, -1, mRes.AgentID, mRes.Adults, mRes.Child1, mRes.Child2, mRes.Child3, lDates[j], -1);
                        j++;
                    }
                    SdlActivityLog.AddActivity("User overrode rates", Enums.ActivityCategory.Reservation, mRes.ReservationID, mActiveUserID);
                }
            }
            return (mTranArray != null && mTranArray.Count > 0);
        }
        /// <summary>
        /// Only grid rows whose ReservationID equals resID and whose ProductID is positive are
        /// charged, and with a positive prodID (a quote's product) only that product's rows.
        /// Guest types with a count of zero are skipped.
        /// </summary>
        private void generateTransactions(Int32 resID, Int32 groupFolio, Int32 accID, Int32 adults, Int16 child1, Int16 child2, Int16 child3, DateTime curDate, Int32 prodID)
        {
            // An empty grid produces nothing. Each guest type with a count becomes its own
            // transaction, so a row charged for 2 adults and 1 Child1 yields two transactions for
            // every night.
            if (mDataTableItems != null && mDataTableItems.Count > 0)
            {
                foreach (var lItem in mDataTableItems)
                {
                    if (lItem.ReservationID == resID && (prodID <= 0 || lItem.ProductID == prodID))
                    {
                        if (lItem.ProductID > 0)
                        {
                            if (adults > 0)
                            {
                                saveTran(lItem.ProductID, resID, groupFolio, accID, curDate, adults, lItem.Adult, Enums.GuestTypes.Adults);
                            }
                            if (child1 > 0)
                            {
                                saveTran(lItem.ProductID, resID, groupFolio, accID, curDate, child1, lItem.Child1, Enums.GuestTypes.Child1);
                            }
                            if (child2 > 0)
                            {
                                saveTran(lItem.ProductID, resID, groupFolio, accID, curDate, child2, lItem.Child2, Enums.GuestTypes.Child2);
                            }
                            if (child3 > 0)
                            {
                                saveTran(lItem.ProductID, resID, groupFolio, accID, curDate, child3, lItem.Child3, Enums.GuestTypes.Child3);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds one income transaction for qty guests of one type on effDate. A zero amount,
        /// which comes from a zero price, skips tax, saving and mTranArray entirely.
        /// </summary>
        private void saveTran(Int32 prodID, Int32 resID, Int32 groupFolio, Int32 accID, DateTime effDate, Int32 qty, Decimal unitPrice, Enums.GuestTypes pTypeOfGuest)
        {
            mRes = new SdhReservation(resID);

            SdhTransaction lTran = null;
            lTran = new SdhTransaction(Enums.TransactionTypes.Income);
            lTran.ProductID = prodID;
            lTran.DateEffective = effDate;
            // The package ID is set only when the rate name is a package; otherwise PackageID is
            // left untouched.
            if (SdhRateNames.IsPackage(mRateNameID))
            {
                lTran.PackageID = mRateNameID;
            }
            SdhMonthRates.GetRateType(lTran.ProductID, mRateNameID, lTran.DateEffective);
            // Convert.ToInt16 throws OverflowException when qty is above 32767.
            lTran.Quantity = Convert.ToInt16(qty);
            // The price is per guest: 450.00 for 2 adults gives 900.00.
            lTran.Amount = unitPrice * qty;
            if (lTran.Amount != 0)
            {
                if (lTran.ProductID > 0)
                {
                    List<Structs.TaxInfo> lTaxes = SdhTaxes.GetTaxInfos(SdhProducts.GetProductTypeID(lTran.ProductID), resID);
                    if (lTaxes != null)
                    {
                        // Only the first tax entry is applied, and only if it is active. Later
                        // entries pass through the loop without effect, so a product type with two
                        // taxes still carries one.
                        for (Int32 i = 0; i < lTaxes.Count; i++)
                        {
                            if (mUseCustomTax)
                            {
                                Decimal lCustomTaxAmount = mCustomTaxAmount;
                                if (i == 0 && lTaxes[i].mIsActive)
                                {
                                    lTran.Tax1ID = lTaxes[i].mTaxID;
                                    // Extracts tax from an amount that already includes it: 900.00
                                    // at 15 gives 900 × 15 / 115 = 117.39, and Amount itself is
                                    // unchanged.
                                    lTran.Tax1 = lTran.Amount * lCustomTaxAmount / (100 + lCustomTaxAmount);
                                    lTran.Tax1Perc = Convert.ToDouble(lCustomTaxAmount);
                                }
                            }
                            else
                            {
                                if (i == 0 && lTaxes[i].mIsActive)
                                {
                                    lTran.Tax1ID = lTaxes[i].mTaxID;
                                    bool lIsLongStay;
                                    // Quotes pass the whole stay's arrival and departure to the
                                    // tax calculation, while reservations pass only this night's
                                    // date.
                                    if (mIsQuote)
                                    {
                                        lTran.Tax1 = SdlCache.CalculateTax(out lIsLongStay, lTran.Amount, lTaxes[i].mTaxID, lTran.ProductID, mQuote.DateArrival, mQuote.DateDeparture, false, mRateNameID);
                                    }
                                    else
                                    {
                                        lTran.Tax1 = SdlCache.CalculateTax(out lIsLongStay, lTran.Amount, lTaxes[i].mTaxID, lTran.ProductID, lTran.DateEffective, false, mRateNameID);
                                    }
                                    // The stored percentage comes from the tax entry, not from the
                                    // calculation.
                                    lTran.Tax1Perc = lTaxes[i].mPercentage;
                                    lTran.IsLongStay = lIsLongStay;
                                }
                            }
                        }
                    }
                }
                lTran.AccountID = accID;
                lTran.ReservationID = resID;
                lTran.RateNameID = mRateNameID;
                // All four counts are cleared first so the transaction records only the guest type
                // it charges, for example Child2 = 3 and the rest 0.
                lTran.Adults = 0;
                lTran.Child1 = 0;
                lTran.Child2 = 0;
                lTran.Child3 = 0;
                switch (pTypeOfGuest)
                {
                    case Enums.GuestTypes.Adults:
                        lTran.Adults = Convert.ToInt16(qty);
                        break;
                    case Enums.GuestTypes.Child1:
                        lTran.Child1 = Convert.ToInt16(qty);
                        break;
                    case Enums.GuestTypes.Child2:
                        lTran.Child2 = Convert.ToInt16(qty);
                        break;
                    case Enums.GuestTypes.Child3:
                        lTran.Child3 = Convert.ToInt16(qty);
                        break;
                }
                // Quotes are stored as quote transactions stamped with the current time. Group
                // charges with ChargeMaster go to the reservation loaded from groupFolio, using
                // its AgentID as the account and passing resID alongside. Everything else is saved
                // against its own reservation.
                if (mIsQuote)
                {
                    lTran.InsertQuote(DateTime.Now, lTran.AccountID, lTran.ReservationID, mActiveUserID);
                }
                else if (mIsGroup)
                {
                    if (mChargeMaster)
                    {
                        SdhReservation lResMaster = new SdhReservation(groupFolio);
                        lTran.Create(lResMaster.AgentID, lResMaster.ReservationID, resID, lTran.ProductID, -1, false, false, false, false, mActiveUserID);
                    }
                    else
                    {
                        SdhTransaction.SaveReservationTransaction(ref lTran, mActiveUserID);
                    }
                }
                else 
                {
                    SdhTransaction.SaveReservationTransaction(ref lTran, mActiveUserID);
                }
                // The transaction is added to mTranArray only after it is saved, and LevyTrans is
                // cleared afterwards on the object that was added.
                SdlCache.AddTranToTranArray(lTran, ref mTranArray);
                lTran.LevyTrans = null;
            }
        }
        /// <summary>
        /// Builds grid rows priced for pAdults from the rate name's rates for the arrival month;
        /// every row uses arrival-date pricing. Returns an empty list when no rate values exist.
        /// </summary>
        public static List<Item> GetOverrideRatesList(Int32 pRateNameID, DateTime pDateArrival, Int32 pProductID, Int32 pAdults, Int32 pResID)
        {
            List<Item> lReturnList = new List<Item>();
            SdhMonthRates lMonthRates = new SdhMonthRates(pDateArrival.Month, pDateArrival.Year, pRateNameID);


            if (lMonthRates == null)
                return lReturnList;
            if (lMonthRates.mRateVals == null)
                return lReturnList;
            if (lMonthRates.mRateVals.Count <= 0)
                return lReturnList;

            for (Int32 i = 0; i < lMonthRates.mRateVals.Count; i++)
            {
                // Only rate values for the arrival's month and year count, so a stay that runs
                // into the next month still gets arrival-month prices.
                if (lMonthRates.mRateVals[i].mMonth == pDateArrival.Month && lMonthRates.mRateVals[i].mYear == pDateArrival.Year)
                {
                    // A rate value with a product type yields a row for pProductID when that
                    // product has the same type. Several matching rate values give several rows
                    // for the same product.
                    if (lMonthRates.mRateVals[i].mProductTypeID > 0)
                    {
                        if (SdhProducts.GetProductTypeID(pProductID) == lMonthRates.mRateVals[i].mProductTypeID)
                        {
                            Structs.RateAmmountValuesStruct lGuestRateVals = SdhTransactionGenerate.getRateAmount(pAdults, pDateArrival, lMonthRates.mRateVals[i]);
                            // ReservationID is stamped with pResID so that generateTransactions
                            // later matches these rows.
                            lReturnList.Add(new Item()
                            {
                                ProductID = pProductID,
                                Description = SdhProducts.GetProductDescription(pProductID),
                                Adult = lGuestRateVals.Adult,
                                Child1 = lGuestRateVals.Child1,
                                Child2 = lGuestRateVals.Child2,
                                Child3 = lGuestRateVals.Child3,
                                ReservationID = pResID
                            });
                        }
                    }
                    else if (SdhRateNames.IsPackage(pRateNameID))
                    {
                        // Rate values without a product type count only for package rate names,
                        // and each such row uses the rate value's own product, so one call can
                        // return rows for several products. Non-package rate values without a type
                        // are dropped.
                        Structs.RateAmmountValuesStruct lGuestRateVals = SdhTransactionGenerate.getRateAmount(pAdults, pDateArrival, lMonthRates.mRateVals[i]);
                        lReturnList.Add(new Item()
                        {
                            ProductID = lMonthRates.mRateVals[i].mProductID,
                            Description = SdhProducts.GetProductDescription(lMonthRates.mRateVals[i].mProductID),
                            Adult = lGuestRateVals.Adult,
                            Child1 = lGuestRateVals.Child1,
                            Child2 = lGuestRateVals.Child2,
                            Child3 = lGuestRateVals.Child3,
                            ReservationID = pResID
                        });
                    }

                }
            }

            return lReturnList;
        }
    }
}
