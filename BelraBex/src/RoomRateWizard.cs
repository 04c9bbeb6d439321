/*
 * Turns wizard input, made of month-range periods of room type and product prices with ticked
 * weekdays, into stored monthly rate rows under a rate name. Save checks the input and stores the
 * SdhRateName. It then expands each period into one kRateVals per item per month with 31 day
 * slots, merges rows for the same item and month, groups them by month and saves one SdhMonthRates
 * per month. A rate linked to a parent rate instead gets zeroed room type rows, which are filled
 * from the parent's rows through a LinkedRateRule; the static methods push parent changes into
 * linked child rates or drop a room type from them. The mIsPackage field is set at the start of
 * Save and AddNewPeriod and read by the row builders and savers, so it must be set before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SBase;
using System.Diagnostics.CodeAnalysis;
using System.Data.SqlClient;
using LANREVO;

namespace BelraBex
{
    /// <summary>
    /// Holds the wizard input in public settable properties; Save stores a new rate from them, and
    /// AddNewPeriod writes the first period onto an existing rate.
    /// </summary>
    public class RoomRateWizard
    {
        #region Structs

        /// <summary>
        /// Months are zero-based: saveRatePeriods and AddNewPeriod add 1 before building a
        /// DateTime, so FromMonth 0 means January. The range covers From through To inclusive, and
        /// Days picks which weekdays inside that range receive the prices.
        /// </summary>
        public struct RatePeriod
        {
            public int FromMonth;
            public int FromYear;
            public int ToMonth;
            public int ToYear;
            public List<SelectedDays> Days;
        }

        /// <summary>
        /// One weekday box. applyToDay looks entries up by the exact Name strings "Mon", "Tue",
        /// "Wed", "Thur", "Fri", "Sat" and "Sun". A missing or differently spelled name reads as
        /// unchecked, because FirstOrDefault on this struct yields a default value with Checked
        /// false.
        /// </summary>
        public struct SelectedDays
        {
            public string Name;
            public bool Checked;
        }

        /// <summary>
        /// The prices of one period. Each entry in RateItems becomes one row per month of Period
        /// when saved.
        /// </summary>
        public struct RoomRatePeriodItem
        {
            public RatePeriod Period;
            public List<RoomRateItem> RateItems;
        }

        /// <summary>
        /// A row with ProductTypeID above zero is a room type row, and one with ProductID above
        /// zero is a product row. The join in saveRatePeriods, the linked save and AddNewPeriod's
        /// lookup all key on these IDs. RateType selects which fields of Rates are written.
        /// </summary>
        public struct RoomRateItem
        {
            public string Name;
            public int ProductTypeID;
            public int ProductID;
            public Enums.RateTypeConsts RateType;
            public RoomItemRate Rates;
        }

        /// <summary>
        /// For perUnit only PerUnit is used. For perPerson, PerPerson and Child1 to Child3 go to
        /// the per-person lists. For Sliding, PerPerson through PerPerson9 go to the adult lists 1
        /// to 9p, and Child1 to Child3 go to the child lists. Fields outside the chosen type are
        /// not written.
        /// </summary>
        public struct RoomItemRate
        {
            public decimal PerUnit;
            public decimal PerPerson;
            public decimal PerPerson2;
            public decimal PerPerson3;
            public decimal PerPerson4;
            public decimal PerPerson5;
            public decimal PerPerson6;
            public decimal PerPerson7;
            public decimal PerPerson8;
            public decimal PerPerson9;
            public decimal Child1;
            public decimal Child2;
            public decimal Child3;
        }

        #endregion

        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// A value above zero makes this a linked rate: Save then fills its room type rows from
        /// that rate through LinkedRule, and AddNewPeriod refuses it. Save sets it to -1 when a new
        /// rule fails to save.
        /// </summary>
        public int LinkedToRateID { get; set; }
        /// <summary>
        /// The rule that maps each parent day value to the child value. When its RuleID is zero or
        /// below, Save stores it before the rate name.
        /// </summary>
        public LinkedRateRule LinkedRule { get; set; }
        /// <summary>
        /// For a linked rate, Save removes the room type items from these lists, so the content of
        /// this instance changes after Save.
        /// </summary>
        public List<RoomRatePeriodItem> RatePeriods { get; set; }

        /// <summary>
        /// True when the periods hold both room type and product items. Save and AddNewPeriod set
        /// it before any row is built. getRateForMonth, getEmptyRateVals and the save calls read
        /// it, so reaching them without that step uses the default false.
        /// </summary>
        bool mIsPackage;

        public RoomRateWizard() { }

        /// <summary>
        /// Returns a ResponseStruct whose ID is the new rate name ID when periods were saved, and
        /// -1 otherwise. The order matters: checks first, then mIsPackage before rows are built,
        /// the rule save before its RuleID is copied to the name, and the name save so RateNameID
        /// exists before month rows reference it.
        /// </summary>
        public Structs.ResponseStruct Save(int pActiveUserID)
        {
            Structs.ResponseStruct response = new Structs.ResponseStruct
            {
                ID = -1,
                Result = true,
                CaptionText = string.Empty,
                MessageText = string.Empty
            };

            // doChecks fills response through ref, so the returned value already carries the
            // message and Result false.
            if (!doChecks(ref response))
            {
                return response;
            }

            mIsPackage = hasRoomTypesAndProducts();

            // Only a linked rate whose rule has no stored ID yet saves the rule here. If that save
            // fails, the rate is unlinked and continues as a plain rate with its own prices.
            if (LinkedToRateID > 0 && LinkedRule != null && LinkedRule.RuleID <= 0)
            {
                if (!LinkedRule.Save(pActiveUserID))
                {
                    LinkedToRateID = -1;
                    LinkedRule = null;
                }
            }

            //save the name
            SdhRateName rateName = new SdhRateName();
            // Trim runs after doChecks, so a name made only of spaces passes the check and is
            // stored as an empty string.
            rateName.Name = Name.Trim();
            rateName.Description = Description.Trim();
            rateName.IsMonthRate = true;
            rateName.IsInternet = false;
            rateName.IsPackage = mIsPackage;
            rateName.HasChanged = true;
            // The rate belongs to whichever venue is active in the cache at save time.
            rateName.VenueID = GarletorCache.ActiveVenue.VenueID;
            rateName.ConfOnlyRate = false;
            rateName.ProductTypeIDs = new List<int>();
            rateName.ProductIDs = new List<int>();
            // Collects the IDs of every item across all periods, each ID once.
            foreach (RoomRatePeriodItem periodItem in RatePeriods)
            {
                if (periodItem.RateItems.Count > 0)
                {
                    foreach (RoomRateItem item in periodItem.RateItems)
                    {
                        if (item.ProductID > 0 && !rateName.ProductIDs.Contains(item.ProductID))
                        {
                            rateName.ProductIDs.Add(item.ProductID);
                        }
                        if (item.ProductTypeID > 0 && !rateName.ProductTypeIDs.Contains(item.ProductTypeID))
                        {
                            rateName.ProductTypeIDs.Add(item.ProductTypeID);
                        }
                    }
                }
            }
            rateName.LinkedRateID = this.LinkedToRateID;
            // Read after the rule save above. A rule still without a positive ID leaves -1, and
            // ApplyRuleToRate then refuses every parent row for this rate.
            rateName.LinkedWithRuleID = (this.LinkedRule != null && this.LinkedRule.RuleID > 0) ? this.LinkedRule.RuleID : -1;
            // On failure no month rows are written, but a rule saved above stays stored.
            if (rateName.Save())
            {
                // The activity is logged as soon as the name saves, before any month rows. A later
                // period failure still leaves this entry and the rate name in place.
                GarletorActivityLog.AddActivity("User added rate(s) - " + rateName.Name, Enums.ActivityCategory.Rates, rateName.RateNameID, pActiveUserID);
            }
            else
            {
                response = new Structs.ResponseStruct
                {
                    ID = -1,
                    Result = false,
                    CaptionText = string.Empty,
                    MessageText = "Could not save Rate Name !"
                };

                return response;
            }

            //save the months
            response = doSavePeriods(rateName, response);

            return response;
        }

        /// <summary>
        /// The two kinds can come from different periods: period A with only a room type and period
        /// B with only a product gives true. It returns as soon as both are seen. It gives false
        /// for an empty list, or when no item across all periods has one of the two IDs.
        /// </summary>
        private bool hasRoomTypesAndProducts()
        {
            bool hasTypes = false;
            bool hasProds = false;
            if (RatePeriods.Count > 0)
            {
                foreach (RoomRatePeriodItem periodItem in RatePeriods)
                {
                    if (periodItem.RateItems.Count > 0)
                    {
                        if (!hasTypes)
                        {
                            if (periodItem.RateItems.Any(i => i.ProductTypeID > 0))
                            {
                                hasTypes = true;
                            }
                        }
                        if (!hasProds)
                        {
                            if (periodItem.RateItems.Any(i => i.ProductID > 0))
                            {
                                hasProds = true;
                            }
                        }
                        if (hasTypes && hasProds)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stops at the first failure, in the order name, description, periods, and writes only
        /// MessageText and Result into the caller's response. Periods whose RateItems lists are
        /// empty still pass.
        /// </summary>
        private bool doChecks(ref Structs.ResponseStruct response)
        {
            if (string.IsNullOrEmpty(Name))
            {
                response.MessageText = SBase.SdlResources.getValue("strErrSpecName");
                response.Result = false;
                return false;
            }

            if (string.IsNullOrEmpty(Description))
            {
                response.MessageText = SBase.SdlResources.getValue("strErrSpecDesc");
                response.Result = false;
                return false;
            }

            // Null is caught here, so the loops in Save can iterate RatePeriods without a null
            // test.
            if (RatePeriods == null || RatePeriods.Count <= 0)
            {
                response.MessageText = "Add at least one product type !";
                response.Result = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// For a linked rate, the zeroed room type months are built and filled from the parent
        /// first, and then only product items go through saveRatePeriods. When nothing was saved,
        /// for example when every period has an empty item list, the incoming response comes back
        /// unchanged with ID -1.
        /// </summary>
        private Structs.ResponseStruct doSavePeriods(SdhRateName pRateName, Structs.ResponseStruct response)
        {
            bool saved = false;
            if (RatePeriods.Count > 0)
            {
                if (this.LinkedToRateID > 0)
                {
                    string tmpMsg;
                    // tmpMsg carries extra text, such as the expired-parent notice, which is
                    // appended to the failure message.
                    saved = saveLinkedMonthRate(pRateName, out tmpMsg);
                    if (!saved)
                    {
                        response = new Structs.ResponseStruct
                        {
                            ID = -1,
                            Result = false,
                            CaptionText = string.Empty,
                            MessageText = "Could not save Linked Month Rate !" + tmpMsg
                        };
                        Utils.WriteLog("Could not save Linked Month Rate", Utils.LogType.ApplicationError);
                        return response;
                    }

                    //remove the roomtypes
                    for (int i = 0; i < RatePeriods.Count; i++)
                    {
                        // RatePeriods[i] yields a copy of the struct, but its RateItems field
                        // refers to the same list, so RemoveAll changes the lists held by this
                        // instance. Room type prices of a linked rate come from the parent, so
                        // only product items stay to be saved with their own prices.
                        RatePeriods[i].RateItems.RemoveAll(ri => ri.ProductTypeID > 0);
                    }
                }


                // For a linked rate with only room type items this is false, and saved keeps the
                // true from saveLinkedMonthRate.
                bool hasItemsToSave = RatePeriods.Any(r => r.RateItems.Count > 0);
                if (hasItemsToSave)
                {
                    saved = saveRatePeriods(pRateName);
                    if (!saved)
                    {
                        response = new Structs.ResponseStruct
                        {
                            ID = -1,
                            Result = false,
                            CaptionText = string.Empty,
                            MessageText = "Could not save Rate Periods !"
                        };
                        Utils.WriteLog("Could not save Rate Periods", Utils.LogType.ApplicationError);
                        return response;
                    }
                }
            }

            // Every failure has already returned above, so reaching true here means the rate name
            // ID is the answer.
            if (saved)
            {
                response.ID = pRateName.RateNameID;
                response.Result = true;
            }

            return response;
        }

        /// <summary>
        /// Builds rows for every month of every period, merges rows that share an item and a month,
        /// groups the rows by month and saves each month as one SdhMonthRates. The return value is
        /// the result of the last month's save, because each month overwrites saved. Any exception
        /// is logged and gives false.
        /// </summary>
        private bool saveRatePeriods(SdhRateName pRateName)
        {
            bool saved = false;
            // Rows reference RateNameID, so the rate name must be stored first. An unsaved name
            // gives false before anything is built.
            if (pRateName == null || pRateName.RateNameID <= 0)
            {
                return false;
            }
            try
            {
                List<SdhMonthRates.kRateVals> rateVals = new List<SdhMonthRates.kRateVals>();

                foreach (RoomRatePeriodItem periodItem in RatePeriods)
                {
                    RoomRatePeriodItem period = periodItem;
                    int fromYear = period.Period.FromYear;
                    // Adding 1 converts the zero-based wizard month to a DateTime month.
                    int fromMonth = period.Period.FromMonth + 1;
                    int toYear = period.Period.ToYear;
                    int toMonth = period.Period.ToMonth + 1;

                    DateTime from = new DateTime(fromYear, fromMonth, 1);
                    // Example: FromMonth 10 of one year (November) to ToMonth 1 of the next
                    // (February) gives fromMonth 11 and toMonth 2, so 12 + (2 - 11) + 1 = 4
                    // months: November, December, January, February.
                    int forThisManyMonths = ((toYear - fromYear) * 12) + (toMonth - fromMonth) + 1;
                    // The count is zero only when To is the month just before From, and that case
                    // becomes one month. A To further before From gives a negative count and no
                    // months for that period.
                    if (forThisManyMonths == 0)
                    {
                        forThisManyMonths = 1;
                    }

                    for (int i = 0; i < forThisManyMonths; i++)
                    {
                        // AddMonths from the first of the month steps across year ends, so month
                        // 12 plus one is month 1 of the next year.
                        DateTime ForDate = from.AddMonths(i);
                        var rateVal = getRateForMonth(period, ForDate.Month, ForDate.Year, pRateName.RateNameID);
                        rateVals.AddRange(rateVal);
                    }
                }

                //join rates
                List<int> removeIndexes = new List<int>();
                // Two rows join when they share month and year and either the same positive
                // product ID or the same positive product type ID. Example: one period with Monday
                // to Friday and another with Saturday and Sunday, both covering one month for one
                // room type, give two rows; after the join one row holds the weekday and weekend
                // prices.
                for (int i = 0; i < rateVals.Count; i++)
                {
                    // A row already absorbed by an earlier row is skipped both as a keeper and as
                    // a candidate.
                    if (removeIndexes.Contains(i))
                    {
                        continue;
                    }

                    var firstRateVal = rateVals[i];
                    for (int j = i + 1; j < rateVals.Count; j++)
                    {
                        if (removeIndexes.Contains(j))
                        {
                            continue;
                        }

                        var secondRateVal = rateVals[j];
                        // A row with neither ID positive never absorbs others and stays as it is.
                        if (firstRateVal.mProductID > 0 || firstRateVal.mProductTypeID > 0)
                        {
                            if (((firstRateVal.mProductID > 0 && firstRateVal.mProductID == secondRateVal.mProductID) ||
                                (firstRateVal.mProductTypeID > 0 && firstRateVal.mProductTypeID == secondRateVal.mProductTypeID)))
                            {
                                if (firstRateVal.mYear == secondRateVal.mYear &&
                                    firstRateVal.mMonth == secondRateVal.mMonth)
                                {
                                    // kRateVals holds its day values in lists, so the merge writes
                                    // into the lists of the entry that stays, and those lists are
                                    // what gets saved. The inner loop goes on, so this entry
                                    // absorbs every later duplicate.
                                    UpdateValues(firstRateVal, secondRateVal);
                                    removeIndexes.Add(j);
                                }
                            }
                        }
                    }
                }

                // Removing from the highest index down keeps the remaining indexes valid. Removing
                // index 2 before index 5 would shift the row at 5 to 4.
                foreach (var i in removeIndexes.OrderByDescending(v => v))
                {
                    rateVals.RemoveAt(i);
                }


                // OrderBy and ThenBy are stable, so rows within one month keep their period and
                // item order.
                rateVals = rateVals.OrderBy(rv => rv.mYear).ThenBy(rv => rv.mMonth).ToList();

                List<List<SdhMonthRates.kRateVals>> sortedRateVals = new List<List<SdhMonthRates.kRateVals>>();
                List<int> sortedRateValsIndex = new List<int>();
                // Each unclaimed row starts a group and claims every row with the same month and
                // year, itself included. Every group therefore has at least one row, so keys[0]
                // below is always present.
                for (int i = 0; i < rateVals.Count; i++)
                {
                    if (sortedRateValsIndex.Contains(i))
                        continue;

                    var firstRateVal = rateVals[i];
                    List<SdhMonthRates.kRateVals> sortedList = new List<SdhMonthRates.kRateVals>();
                    for (int j = 0; j < rateVals.Count; j++)
                    {
                        if (sortedRateValsIndex.Contains(j))
                            continue;

                        var secondRateVal = rateVals[j];
                        if (firstRateVal.mYear == secondRateVal.mYear && firstRateVal.mMonth == secondRateVal.mMonth)
                        {
                            sortedList.Add(secondRateVal);
                            sortedRateValsIndex.Add(j);
                        }
                    }

                    sortedRateVals.Add(sortedList);
                }

                for (int i = 0; i < sortedRateVals.Count; i++)
                {
                    var keys = sortedRateVals[i];
                    int sMonth = keys[0].mMonth;
                    int sYear = keys[0].mYear;
                    // All rows in a group share month and year, so the first row supplies them.
                    // mIsPackage goes to both the constructor and SavePeriod.
                    SdhMonthRates monthRate = new SdhMonthRates(mIsPackage, sMonth, sYear);

                    monthRate.mRateVals = new List<SdhMonthRates.kRateVals>();
                    for (int j = 0; j < keys.Count; j++)
                    {
                        var key = keys[j];
                        monthRate.mRateVals.Add(key);
                    }

                    // For a linked rate these are product rows only, because doSavePeriods removed
                    // the room type items. They go through saveLinkedRateExtras.
                    if (this.LinkedToRateID > 0)
                    {
                        saved = saveLinkedRateExtras(monthRate);
                    }
                    else
                    {
                        saved = SavePeriod(monthRate, mIsPackage);
                        //if venues default rate is 0 then update this rate as default
                        if (saved && GarletorCache.ActiveVenue.DefaultRateNameID <= 0)
                        {
                            GarletorCache.ActiveVenue.SetDefaultRate(pRateName.RateNameID);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utils.WriteLog(e, Utils.LogType.Exception);
                return false;
            }

            return saved;
        }

        /// <summary>
        /// Returns one row per item of the period, in item order, for the given month. Each row
        /// gets 31 day slots in every list, index 0 being day 1, whatever the month's length.
        /// Unticked weekdays hold zero in every list. Ticked days hold the item's prices in the
        /// lists of its rate type and zero elsewhere.
        /// </summary>
        private List<SdhMonthRates.kRateVals> getRateForMonth(RoomRatePeriodItem pRatePeriod, int pMonth, int pYear, int pRateNameID)
        {
            var monthRate = new List<SdhMonthRates.kRateVals>();
            foreach (RoomRateItem rateItem in pRatePeriod.RateItems)
            {
                RoomRateItem item = rateItem;

                int productID = item.ProductID;
                int productTypeID = item.ProductTypeID;

                SdhMonthRates.kRateVals val = new SdhMonthRates.kRateVals();
                val.mMonthRateID = -1;
                val.mIsActive = true;
                val.mVenueID = GarletorCache.ActiveVenue.VenueID;
                val.mRateNameID = pRateNameID;
                val.mIsPackage = mIsPackage;
                // Convert.ToInt32 stores the enum as its integer value.
                val.mRateType = Convert.ToInt32(item.RateType);
                val.mProductID = productID;
                val.mProductTypeID = productTypeID;
                val.mMonth = pMonth;
                val.mYear = pYear;
                val.mAdult1 = new List<decimal>();
                val.mAdult2 = new List<decimal>();
                val.mAdult3 = new List<decimal>();
                val.mAdult4 = new List<decimal>();
                val.mAdult5 = new List<decimal>();
                val.mAdult6 = new List<decimal>();
                val.mAdult7 = new List<decimal>();
                val.mAdult8 = new List<decimal>();
                val.mAdult9p = new List<decimal>();
                val.mChild1 = new List<decimal>();
                val.mChild2 = new List<decimal>();
                val.mChild3 = new List<decimal>();
                val.mUnit = new List<decimal>();
                val.mAdultpp = new List<decimal>();
                val.mChild1pp = new List<decimal>();
                val.mChild2pp = new List<decimal>();
                val.mChild3pp = new List<decimal>();
                val.mQuantity = new List<int>();
                val.mChargeExtrasOn = new List<int> { 1 };

                // For days past the month's end, such as day 31 in a 30-day month, the DateTime in
                // applyToDay throws and its catch answers true. Those slots therefore hold the
                // item's prices rather than zero.
                for (int day = 0; day < 31; day++)
                {
                    bool apply = applyToDay(pYear, pMonth, day + 1, pRatePeriod.Period.Days);

                    if (!apply)
                    {
                        val.mUnit.Add(decimal.Zero);
                        val.mAdultpp.Add(decimal.Zero);
                        val.mChild1pp.Add(decimal.Zero);
                        val.mChild2pp.Add(decimal.Zero);
                        val.mChild3pp.Add(decimal.Zero);
                        val.mAdult1.Add(decimal.Zero);
                        val.mAdult2.Add(decimal.Zero);
                        val.mAdult3.Add(decimal.Zero);
                        val.mAdult4.Add(decimal.Zero);
                        val.mAdult5.Add(decimal.Zero);
                        val.mAdult6.Add(decimal.Zero);
                        val.mAdult7.Add(decimal.Zero);
                        val.mAdult8.Add(decimal.Zero);
                        val.mAdult9p.Add(decimal.Zero);
                        val.mChild1.Add(decimal.Zero);
                        val.mChild2.Add(decimal.Zero);
                        val.mChild3.Add(decimal.Zero);
                        val.mQuantity.Add(0);

                        continue;
                    }

                    // A rate type outside these three cases adds nothing for the day, so that
                    // row's lists end up shorter than 31 entries.
                    switch (item.RateType)
                    {
                        case Enums.RateTypeConsts.perUnit:
                            // removeTrailingZeros changes only the scale, so 120.00 is stored as
                            // 120.
                            val.mUnit.Add(removeTrailingZeros(item.Rates.PerUnit));
                            val.mAdultpp.Add(decimal.Zero);
                            val.mChild1pp.Add(decimal.Zero);
                            val.mChild2pp.Add(decimal.Zero);
                            val.mChild3pp.Add(decimal.Zero);
                            val.mAdult1.Add(decimal.Zero);
                            val.mAdult2.Add(decimal.Zero);
                            val.mAdult3.Add(decimal.Zero);
                            val.mAdult4.Add(decimal.Zero);
                            val.mAdult5.Add(decimal.Zero);
                            val.mAdult6.Add(decimal.Zero);
                            val.mAdult7.Add(decimal.Zero);
                            val.mAdult8.Add(decimal.Zero);
                            val.mAdult9p.Add(decimal.Zero);
                            val.mChild1.Add(decimal.Zero);
                            val.mChild2.Add(decimal.Zero);
                            val.mChild3.Add(decimal.Zero);
                            val.mQuantity.Add(0);
                            break;
                        case Enums.RateTypeConsts.perPerson:
                            val.mUnit.Add(decimal.Zero);
                            val.mAdultpp.Add(removeTrailingZeros(item.Rates.PerPerson));
                            val.mChild1pp.Add(removeTrailingZeros(item.Rates.Child1));
                            val.mChild2pp.Add(removeTrailingZeros(item.Rates.Child2));
                            val.mChild3pp.Add(removeTrailingZeros(item.Rates.Child3));
                            val.mAdult1.Add(decimal.Zero);
                            val.mAdult2.Add(decimal.Zero);
                            val.mAdult3.Add(decimal.Zero);
                            val.mAdult4.Add(decimal.Zero);
                            val.mAdult5.Add(decimal.Zero);
                            val.mAdult6.Add(decimal.Zero);
                            val.mAdult7.Add(decimal.Zero);
                            val.mAdult8.Add(decimal.Zero);
                            val.mAdult9p.Add(decimal.Zero);
                            val.mChild1.Add(decimal.Zero);
                            val.mChild2.Add(decimal.Zero);
                            val.mChild3.Add(decimal.Zero);
                            val.mQuantity.Add(0);
                            break;
                        case Enums.RateTypeConsts.Sliding:
                            val.mUnit.Add(decimal.Zero);
                            val.mAdultpp.Add(decimal.Zero);
                            val.mChild1pp.Add(decimal.Zero);
                            val.mChild2pp.Add(decimal.Zero);
                            val.mChild3pp.Add(decimal.Zero);
                            val.mAdult1.Add(removeTrailingZeros(item.Rates.PerPerson));
                            val.mAdult2.Add(removeTrailingZeros(item.Rates.PerPerson2));
                            val.mAdult3.Add(removeTrailingZeros(item.Rates.PerPerson3));
                            val.mAdult4.Add(removeTrailingZeros(item.Rates.PerPerson4));
                            val.mAdult5.Add(removeTrailingZeros(item.Rates.PerPerson5));
                            val.mAdult6.Add(removeTrailingZeros(item.Rates.PerPerson6));
                            val.mAdult7.Add(removeTrailingZeros(item.Rates.PerPerson7));
                            val.mAdult8.Add(removeTrailingZeros(item.Rates.PerPerson8));
                            val.mAdult9p.Add(removeTrailingZeros(item.Rates.PerPerson9));
                            val.mChild1.Add(removeTrailingZeros(item.Rates.Child1));
                            val.mChild2.Add(removeTrailingZeros(item.Rates.Child2));
                            val.mChild3.Add(removeTrailingZeros(item.Rates.Child3));
                            val.mQuantity.Add(0);
                            break;
                    }
                }

                monthRate.Add(val);
            }
            return monthRate;
        }

        /// <summary>
        /// Dividing by one written with 28 zero decimals keeps the numeric value, but the decimal
        /// result takes the smallest scale that holds it. For example, 12.500m becomes 12.5m and
        /// 40.00m becomes 40m.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062")]
        public decimal removeTrailingZeros(decimal value)
        {
            // Returns the value with trailing zeros removed.
            return value / 1.0000000000000000000000000000m;
        } // removeTrailingZeros method  
        

        /// <summary>
        /// Maps the date's weekday to the box with the matching Name. Any exception, such as an
        /// invalid date like day 30 in February or a null days list, answers true, so those days
        /// count as ticked.
        /// </summary>
        private bool applyToDay(int pYear, int pMonth, int pDay, List<SelectedDays> days)
        {
            try
            {
                // Example: pDay 31 with pMonth 4 throws ArgumentOutOfRangeException here, and the
                // catch below returns true.
                DateTime date = new DateTime(pYear, pMonth, pDay);
                switch (date.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        return days.FirstOrDefault(d => d.Name == "Mon").Checked;
                    case DayOfWeek.Tuesday:
                        return days.FirstOrDefault(d => d.Name == "Tue").Checked;
                    case DayOfWeek.Wednesday:
                        return days.FirstOrDefault(d => d.Name == "Wed").Checked;
                    case DayOfWeek.Thursday:
                        return days.FirstOrDefault(d => d.Name == "Thur").Checked;
                    case DayOfWeek.Friday:
                        return days.FirstOrDefault(d => d.Name == "Fri").Checked;
                    case DayOfWeek.Saturday:
                        return days.FirstOrDefault(d => d.Name == "Sat").Checked;
                    case DayOfWeek.Sunday:
                        return days.FirstOrDefault(d => d.Name == "Sun").Checked;
                    default:
                        return true;
                }
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Merges rv2 into rv list by list: each non-zero day value of rv2 replaces rv's value for
        /// that day, and zero days leave rv unchanged. mQuantity and mChargeExtrasOn are not
        /// merged. The writes go into rv's lists, so the change shows wherever those lists are
        /// held.
        /// </summary>
        public static void UpdateValues(SdhMonthRates.kRateVals rv, SdhMonthRates.kRateVals rv2)
        {
            UpdateFieldVals(rv.mAdult1, rv2.mAdult1);
            UpdateFieldVals(rv.mAdult2, rv2.mAdult2);
            UpdateFieldVals(rv.mAdult3, rv2.mAdult3);
            UpdateFieldVals(rv.mAdult4, rv2.mAdult4);
            UpdateFieldVals(rv.mAdult5, rv2.mAdult5);
            UpdateFieldVals(rv.mAdult6, rv2.mAdult6);
            UpdateFieldVals(rv.mAdult7, rv2.mAdult7);
            UpdateFieldVals(rv.mAdult8, rv2.mAdult8);
            UpdateFieldVals(rv.mAdult9p, rv2.mAdult9p);
            UpdateFieldVals(rv.mChild1, rv2.mChild1);
            UpdateFieldVals(rv.mChild2, rv2.mChild2);
            UpdateFieldVals(rv.mChild3, rv2.mChild3);
            UpdateFieldVals(rv.mUnit, rv2.mUnit);
            UpdateFieldVals(rv.mAdultpp, rv2.mAdultpp);
            UpdateFieldVals(rv.mChild1pp, rv2.mChild1pp);
            UpdateFieldVals(rv.mChild2pp, rv2.mChild2pp);
            UpdateFieldVals(rv.mChild3pp, rv2.mChild3pp);
        }

        /// <summary>
        /// Example: pApplyTo [5, 5, 5] and pApplyFrom [0, 7, 0] give [5, 7, 5]. When pApplyTo is
        /// empty, nothing is written. When pApplyFrom is longer than a non-empty pApplyTo, writing
        /// a non-zero value past its end throws.
        /// </summary>
        private static void UpdateFieldVals(List<decimal> pApplyTo, List<decimal> pApplyFrom)
        {
            for (int i = 0; i < pApplyTo.Count; i++)
            {
                for (int j = 0; j < pApplyFrom.Count; j++)
                {
                    if (pApplyFrom[j] != decimal.Zero)
                    {
                        pApplyTo[j] = pApplyFrom[j];
                    }
                }
            }
        }

        /// <summary>
        /// Creates zeroed rows for each of the rate's room types and products in every month from
        /// the current month to the parent's last month, and saves them. It then loads the parent's
        /// room type rows in that range and writes each through ApplyRuleToRate into the matching
        /// child row. Returns false with tmpMsg filled when the parent has expired.
        /// </summary>
        private bool saveLinkedMonthRate(SdhRateName pRateName, out string tmpMsg)
        {
            tmpMsg = string.Empty;
            bool saved = false;

            // A linked rate needs at least one room type, because only room type rows are filled
            // from the parent.
            if (pRateName == null || pRateName.RateNameID <= 0 || pRateName.ProductTypeIDs.Count <= 0)
            {
                return false;    
            }

            try
            {
                SdhMonthRates childRate = new SdhMonthRates();

                DateTime now = DateTime.Now;
                // DateTime.MinValue marks a parent with no stored months. Using today instead
                // gives a single month.
                DateTime date = SdhMonthRates.GetLastDateForRate(LinkedToRateID);
                if (date == DateTime.MinValue)
                {
                    date = now;
                }

                // Example: current month 3 and the parent's last date in month 7 of the same year
                // give 0 * 12 + 7 - 3 + 1 = 5 months, covering months 3 to 7.
                int monthsDiff = ((date.Year - now.Year) * 12) + date.Month - now.Month + 1;
                // The parent counts as expired when its last date is before today and its month
                // number differs from the current one. A last date earlier in the current month
                // passes and gives one month.
                if (date.Date < now.Date && now.Month != date.Month)
                {
                    tmpMsg = "\nThe Rate you are trying to link to (<b>" + SdhRateNames.GetRateName(LinkedToRateID) + "</b>) has Expired, please insert new rates first.";
                    return false;    
                }

                // A zero or negative difference still builds the current month.
                if (monthsDiff <= 0)
                {
                    monthsDiff = 1;
                }

                for (int i = 0; i < monthsDiff; i++)
                {
                    // Months are counted from today's date, not the first of the month. Only Month
                    // and Year of forDate are used.
                    DateTime forDate = now.AddMonths(i);
                    SdhMonthRates monthRate = new SdhMonthRates(mIsPackage, forDate.Month, forDate.Year);
                    monthRate.mRateVals = new List<SdhMonthRates.kRateVals>();

                    foreach (int c in pRateName.ProductTypeIDs)
                    {
                        // Room type rows are created with rate type 2 and no product, and product
                        // rows with rate type 0 and no product type. All 31 days start at zero.
                        monthRate.mRateVals.Add(getEmptyRateVals(-1, c, 2, forDate.Month, forDate.Year, pRateName.RateNameID));
                    }

                    foreach (int ci in pRateName.ProductIDs)
                    {
                        monthRate.mRateVals.Add(getEmptyRateVals(ci, -1, 0, forDate.Month, forDate.Year, pRateName.RateNameID));
                    }

                    // saved is overwritten each month, so the check below sees only the last
                    // month's result.
                    saved = SavePeriod(monthRate, monthRate.IsPackage);
                }

                if (!saved)
                {
                    return false;
                }

                // Loads the parent rows from now to the parent's last date. When there are none,
                // the child keeps its zeroed rows, and the method still reports success.
                SdhMonthRates parentRate = SdhMonthRates.LoadRange(LinkedToRateID, now, date);
                if (parentRate == null || parentRate.mRateVals == null || parentRate.mRateVals.Count <= 0)
                {
                    return true;
                }

                foreach (var rv in parentRate.mRateVals)
                {
                    if (rv.mProductTypeID > 0)
                    {
                        // The same childRate instance is reloaded for each parent room type row
                        // and saved after each one. A month with several parent room types is
                        // therefore loaded and saved once per parent row.
                        childRate.Load(pRateName.RateNameID, rv.mMonth, rv.mYear);
                        if (childRate != null && childRate.mRateVals != null)
                        {
                            for (int i = 0; i < childRate.mRateVals.Count; i++)
                            {
                                var childVal = childRate.mRateVals[i];
                                if (childVal.mProductTypeID > 0 && childVal.mRateNameID > 0)
                                {
                                    if (rv.mProductTypeID == childVal.mProductTypeID)
                                    {
                                        if (childVal.mMonth == rv.mMonth && childVal.mYear == rv.mYear)
                                        {
                                            var tempRateVal = ApplyRuleToRate(pRateName, mIsPackage, rv, LinkedRule);
                                            // A null list means ApplyRuleToRate refused this
                                            // parent row, so the child row keeps its zeros.
                                            if (tempRateVal.mAdult1 == null) break;
                                            childVal.mRateType = tempRateVal.mRateType;
                                            // Only non-zero rule results overwrite; a day whose
                                            // rule result is zero keeps the child's current value.
                                            UpdateValues(childVal, tempRateVal);
                                            break;
                                        }
                                    }
                                }
                            }

                            saved = SavePeriod(childRate, childRate.IsPackage);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utils.WriteLog(e, Utils.LogType.Exception);
                return false;
            }

            return saved;
        }

        /// <summary>
        /// Builds one row with all 31 day slots zero in every list. Callers pass -1 for the ID that
        /// does not apply: product rows get pProdTypeID -1, and room type rows get pProdID -1.
        /// </summary>
        private SdhMonthRates.kRateVals getEmptyRateVals(int pProdID, int pProdTypeID, int pRateType, int pMonth, int pYear, int pRateNameID)
        {
            SdhMonthRates.kRateVals val = new SdhMonthRates.kRateVals();
            val.mMonthRateID = -1;
            val.mIsActive = true;
            val.mVenueID = GarletorCache.ActiveVenue.VenueID;
            val.mRateNameID = pRateNameID;
            val.mIsPackage = mIsPackage;
            val.mRateType = pRateType;
            val.mProductID = pProdID;
            val.mProductTypeID = pProdTypeID;
            val.mMonth = pMonth;
            val.mYear = pYear;
            val.mAdult1 = new List<decimal>();
            val.mAdult2 = new List<decimal>();
            val.mAdult3 = new List<decimal>();
            val.mAdult4 = new List<decimal>();
            val.mAdult5 = new List<decimal>();
            val.mAdult6 = new List<decimal>();
            val.mAdult7 = new List<decimal>();
            val.mAdult8 = new List<decimal>();
            val.mAdult9p = new List<decimal>();
            val.mChild1 = new List<decimal>();
            val.mChild2 = new List<decimal>();
            val.mChild3 = new List<decimal>();
            val.mUnit = new List<decimal>();
            val.mAdultpp = new List<decimal>();
            val.mChild1pp = new List<decimal>();
            val.mChild2pp = new List<decimal>();
            val.mChild3pp = new List<decimal>();
            val.mQuantity = new List<int>();
            val.mChargeExtrasOn = new List<int> { 1 };

            for (int day = 0; day < 31; day++)
            {
                val.mUnit.Add(decimal.Zero);
                val.mAdultpp.Add(decimal.Zero);
                val.mChild1pp.Add(decimal.Zero);
                val.mChild2pp.Add(decimal.Zero);
                val.mChild3pp.Add(decimal.Zero);
                val.mAdult1.Add(decimal.Zero);
                val.mAdult2.Add(decimal.Zero);
                val.mAdult3.Add(decimal.Zero);
                val.mAdult4.Add(decimal.Zero);
                val.mAdult5.Add(decimal.Zero);
                val.mAdult6.Add(decimal.Zero);
                val.mAdult7.Add(decimal.Zero);
                val.mAdult8.Add(decimal.Zero);
                val.mAdult9p.Add(decimal.Zero);
                val.mChild1.Add(decimal.Zero);
                val.mChild2.Add(decimal.Zero);
                val.mChild3.Add(decimal.Zero);
                val.mQuantity.Add(0);
            }

            return val;
        }

        /// <summary>
        /// Derives one child entry from a parent room type entry by passing each day value through
        /// the rule. It returns an empty kRateVals, with null lists, when the rate name is invalid,
        /// when the parent entry is a product row, or when the rate has no linked rule ID. Callers
        /// skip that entry and leave the child row as it is. The parent entry must carry all 31
        /// days in every list.
        /// </summary>
        public static SdhMonthRates.kRateVals ApplyRuleToRate(SdhRateName pRateName, bool pIsPackage, SdhMonthRates.kRateVals pParentRateVal, LinkedRateRule pLinkedRule)
        {
            // A null rule becomes a new LinkedRateRule, so ApplyRule below always has an instance.
            // Whether the rate has a rule at all is decided by LinkedWithRuleID of the rate name,
            // not by this argument.
            if (pLinkedRule == null)
            {
                pLinkedRule = new LinkedRateRule();
            }

            if (pRateName == null || pRateName.RateNameID <= 0)
            {
                return new SdhMonthRates.kRateVals();
            }

            if (pParentRateVal.mProductID > 0)
            {
                return new SdhMonthRates.kRateVals();
            }

            if (pRateName.LinkedWithRuleID <= 0)
            {
                return new SdhMonthRates.kRateVals();                
            }

            SdhMonthRates.kRateVals val = new SdhMonthRates.kRateVals();
            val.mMonthRateID = -1;
            val.mIsActive = true;
            val.mVenueID = GarletorCache.ActiveVenue.VenueID;
            val.mRateNameID = pRateName.RateNameID;
            val.mIsPackage = pIsPackage;
            // Copying the parent's rate type keeps the child's type matching the lists the parent
            // fills.
            val.mRateType = pParentRateVal.mRateType;
            val.mProductID = -1;
            val.mProductTypeID = pParentRateVal.mProductTypeID;
            val.mMonth = pParentRateVal.mMonth;
            val.mYear = pParentRateVal.mYear;
            val.mAdult1 = new List<decimal>();
            val.mAdult2 = new List<decimal>();
            val.mAdult3 = new List<decimal>();
            val.mAdult4 = new List<decimal>();
            val.mAdult5 = new List<decimal>();
            val.mAdult6 = new List<decimal>();
            val.mAdult7 = new List<decimal>();
            val.mAdult8 = new List<decimal>();
            val.mAdult9p = new List<decimal>();
            val.mChild1 = new List<decimal>();
            val.mChild2 = new List<decimal>();
            val.mChild3 = new List<decimal>();
            val.mUnit = new List<decimal>();
            val.mAdultpp = new List<decimal>();
            val.mChild1pp = new List<decimal>();
            val.mChild2pp = new List<decimal>();
            val.mChild3pp = new List<decimal>();
            val.mQuantity = new List<int>();
            val.mChargeExtrasOn = new List<int> { 1 };

            // Each of the 17 price lists is mapped day by day through the same rule, and quantity
            // is reset to zero.
            for (int day = 0; day < 31; day++)
            {
                val.mAdult1.Add(pLinkedRule.ApplyRule(pParentRateVal.mAdult1[day]));
                val.mAdult2.Add(pLinkedRule.ApplyRule(pParentRateVal.mAdult2[day]));
                val.mAdult3.Add(pLinkedRule.ApplyRule(pParentRateVal.mAdult3[day]));
                val.mAdult4.Add(pLinkedRule.ApplyRule(pParentRateVal.mAdult4[day]));
                val.mAdult5.Add(pLinkedRule.ApplyRule(pParentRateVal.mAdult5[day]));
                val.mAdult6.Add(pLinkedRule.ApplyRule(pParentRateVal.mAdult6[day]));
                val.mAdult7.Add(pLinkedRule.ApplyRule(pParentRateVal.mAdult7[day]));
                val.mAdult8.Add(pLinkedRule.ApplyRule(pParentRateVal.mAdult8[day]));
                val.mAdult9p.Add(pLinkedRule.ApplyRule(pParentRateVal.mAdult9p[day]));
                val.mChild1.Add(pLinkedRule.ApplyRule(pParentRateVal.mChild1[day]));
                val.mChild2.Add(pLinkedRule.ApplyRule(pParentRateVal.mChild2[day]));
                val.mChild3.Add(pLinkedRule.ApplyRule(pParentRateVal.mChild3[day]));
                val.mUnit.Add(pLinkedRule.ApplyRule(pParentRateVal.mUnit[day]));
                val.mAdultpp.Add(pLinkedRule.ApplyRule(pParentRateVal.mAdultpp[day]));
                val.mChild1pp.Add(pLinkedRule.ApplyRule(pParentRateVal.mChild1pp[day]));
                val.mChild2pp.Add(pLinkedRule.ApplyRule(pParentRateVal.mChild2pp[day]));
                val.mChild3pp.Add(pLinkedRule.ApplyRule(pParentRateVal.mChild3pp[day]));
                val.mQuantity.Add(0);
            }

            return val;
        }

        /// <summary>
        /// Re-derives the room type rows of every active rate linked to the given parent, from the
        /// parent's rows between today and its last stored date, using each child's own rule. A
        /// parent that is itself linked is skipped, so changes travel one level only.
        /// </summary>
        public static void ApplyRulesToChildRates(int pParentRateNameID)
        {
            if (pParentRateNameID <= 0)
            {
                return;
            }

            var parentRate = SdhRateNames.LoadRateName(pParentRateNameID);
            if (parentRate.LinkedRateID > 0)
            {
                return;
            }

            // The rate name cache is reloaded before it is filtered for active children of this
            // parent.
            SdhRateNames.Reload();
            var childRates = GarletorCache.RateNames.Where(r => r.IsActive && r.LinkedRateID == pParentRateNameID).ToList();
            if (childRates == null || childRates.Count <= 0)
            {
                return;
            }

            // As in saveLinkedMonthRate, a parent without stored months falls back to today, which
            // limits the range to the current date.
            DateTime lastDate = SdhMonthRates.GetLastDateForRate(pParentRateNameID);
            if (lastDate == DateTime.MinValue)
            {
                lastDate = DateTime.Now;
            }

            SdhMonthRates parentRates = SdhMonthRates.LoadRange(pParentRateNameID, DateTime.Now, lastDate);
            if (parentRates == null || parentRates.mRateVals == null || parentRates.mRateVals.Count <= 0)
            {
                return;
            }

            foreach (SdhRateName childRate in childRates)
            {
                // Children without room types are skipped, because only room type rows are
                // derived.
                if (childRate.ProductTypeIDs != null && childRate.ProductTypeIDs.Count > 0)
                {
                    // One SdhMonthRates per child; Load below refills it for each parent row.
                    SdhMonthRates childMonthRates = new SdhMonthRates(DateTime.Now.Month, DateTime.Now.Year, childRate.RateNameID);
                    // The rule comes from the child's LinkedWithRuleID, so each child keeps its
                    // own mapping of the parent's prices.
                    LinkedRateRule childRateRule = new LinkedRateRule(childRate.LinkedWithRuleID);

                    var listOfPTRateVal = parentRates.mRateVals.Where(rv => rv.mProductTypeID > 0).ToList();
                    foreach (var rv in listOfPTRateVal)
                    {
                        if (rv.mProductTypeID > 0)
                        {
                            childMonthRates.Load(childRate.RateNameID, rv.mMonth, rv.mYear);
                            if (childMonthRates != null && childMonthRates.mRateVals != null)
                            {
                                for (int i = 0; i < childMonthRates.mRateVals.Count; i++)
                                {
                                    var childVal = childMonthRates.mRateVals[i];
                                    if (childVal.mProductTypeID > 0 && childVal.mRateNameID > 0)
                                    {
                                        if (rv.mProductTypeID == childVal.mProductTypeID)
                                        {
                                            if (childVal.mMonth == rv.mMonth && childVal.mYear == rv.mYear)
                                            {
                                                var tempRateVal = ApplyRuleToRate(childRate, childRate.IsPackage, rv, childRateRule);
                                                // A null list means this parent row was refused, and
                                                // the child row stays as it is.
                                                if (tempRateVal.mAdult1 == null) break;
                                                childVal.mRateType = tempRateVal.mRateType;
                                                UpdateValues(childVal, tempRateVal);
                                                break;
                                            }
                                        }
                                    }
                                }
                                // The save result is not checked, so a failed month does not stop
                                // the remaining rows or children. The month is saved once per
                                // parent row that reaches it.
                                SavePeriod(childMonthRates, childMonthRates.IsPackage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Targets every active child of the given parent whose ProductTypeIDs contains the room
        /// type, and calls RemoveMonthRates for it. A non-positive ID or a parent that is itself
        /// linked changes nothing.
        /// </summary>
        internal static void RemoveFromChildMonthRates(int pProductTypeID, int pParentRateNameID)
        {
            if (pParentRateNameID <= 0 || pProductTypeID <= 0)
            {
                return;
            }

            var parentRate = SdhRateNames.LoadRateName(pParentRateNameID);
            if (parentRate.LinkedRateID > 0)
            {
                return;
            }

            SdhRateNames.Reload();
            var childRates = GarletorCache.RateNames.Where(r => r.IsActive && r.LinkedRateID == pParentRateNameID).ToList();
            if (childRates == null || childRates.Count <= 0)
            {
                return;
            }

            SdhMonthRates childMonthRates = new SdhMonthRates();
            foreach (SdhRateName childRate in childRates)
            {
                if (childRate.ProductTypeIDs != null && childRate.ProductTypeIDs.Count > 0 && childRate.ProductTypeIDs.Contains(pProductTypeID))
                {
                    // Only the room type ID and the child's rate name ID are passed as real
                    // values; the other two arguments are -1.
                    childMonthRates.RemoveMonthRates(-1, pProductTypeID, childRate.RateNameID, -1);
                }
            }
        }

        /// <summary>
        /// Writes the first period of pRateData onto an existing rate, month by month. Existing
        /// rows get only the ticked weekdays overwritten. Items with no row in a month, and months
        /// with no rows, are built fresh.
        /// Linked rates are refused. Only RatePeriods[0] is used, and it is read from this
        /// instance, not from pRateData.
        /// </summary>
        public Structs.ResponseStruct AddNewPeriod(RoomRateWizard pRateData, int pActiveUserID, int pRateNameID)
        {
            Structs.ResponseStruct response = new Structs.ResponseStruct
            {
                ID = -1,
                Result = true,
                CaptionText = string.Empty,
                MessageText = string.Empty
            };

            // No message text is set for a missing rate name ID; only Result shows the failure.
            if (pRateNameID <= 0)
            {
                response.MessageText = "";
                response.Result = false;
                return response;
            }

            // This checks this instance, not pRateData.
            if (this.LinkedToRateID > 0)
            {
                response.MessageText = "Cannot add to a linked rate";
                response.Result = false;
                return response;    
            }

            if (RatePeriods == null || RatePeriods.Count <= 0)
            {
                response.MessageText = "Add at least one product type !";
                response.Result = false;
                return response;
            }

            // Set here because getRateForMonth and SavePeriod below read it.
            mIsPackage = hasRoomTypesAndProducts();

            // The rate is loaded only to check that it exists; none of its fields are read below.
            SdhRateName rateName = SdhRateNames.LoadRateName(pRateNameID);
            if (rateName != null)
            {
                RatePeriod period = RatePeriods[0].Period;
                List<RoomRateItem> rateItems = RatePeriods[0].RateItems;

                // Uses the same zero-based months and month count as saveRatePeriods, including a
                // zero count treated as one month.
                DateTime from = new DateTime(period.FromYear, period.FromMonth + 1, 1);
                DateTime to = new DateTime(period.ToYear, period.ToMonth + 1, 1);
                int forThisManyMonths = ((to.Year - from.Year) * 12) + (to.Month - from.Month) + 1;
                if (forThisManyMonths == 0)
                {
                    forThisManyMonths = 1;
                }

                DateTime tmpDate = from;
                for (int m = 0; m < forThisManyMonths; m++)
                {
                    // This constructor loads the month's stored rows for the rate; a null
                    // mRateVals means the month has none.
                    SdhMonthRates monthRate = new SdhMonthRates(tmpDate.Month, tmpDate.Year, pRateNameID);
                    //load the existing month vals
                    if (monthRate != null)
                    {
                        //override the old with the new
                        if (monthRate.mRateVals != null)
                        {
                            foreach (SdhMonthRates.kRateVals rateVals in monthRate.mRateVals)
                            {
                                // FirstOrDefault on a struct list yields a default RoomRateItem
                                // with a null Name when no item matches. The Name test below
                                // therefore skips stored rows for items not in the new period, and
                                // those rows stay as they were. An item with an empty Name is
                                // skipped the same way.
                                RoomRateItem item = new RoomRateItem();
                                if (rateVals.mProductID > 0)
                                {
                                    // Product rows match by product ID and other rows by product
                                    // type ID. When IDs repeat, the first item wins.
                                    item = rateItems.FirstOrDefault(r => r.ProductID == rateVals.mProductID);
                                }
                                else
                                {
                                    item = rateItems.FirstOrDefault(r => r.ProductTypeID == rateVals.mProductTypeID);
                                }

                                if (!string.IsNullOrEmpty(item.Name))
                                {
                                    for (int day = 0; day < 31; day++)
                                    {
                                        bool apply = applyToDay(tmpDate.Year, tmpDate.Month, day + 1, period.Days);

                                        // Only ticked weekdays are written, and only in the lists
                                        // of the item's rate type. Every other day and list keeps
                                        // its stored value. Days past the month's end count as
                                        // ticked, as in getRateForMonth.
                                        if (apply)
                                        {
                                            switch (item.RateType)
                                            {
                                                case Enums.RateTypeConsts.perUnit:
                                                    rateVals.mUnit[day] = removeTrailingZeros(item.Rates.PerUnit);
                                                    break;
                                                case Enums.RateTypeConsts.perPerson:
                                                    rateVals.mAdultpp[day] = removeTrailingZeros(item.Rates.PerPerson);
                                                    rateVals.mChild1pp[day] = removeTrailingZeros(item.Rates.Child1);
                                                    rateVals.mChild2pp[day] = removeTrailingZeros(item.Rates.Child2);
                                                    rateVals.mChild3pp[day] = removeTrailingZeros(item.Rates.Child3);
                                                    break;
                                                case Enums.RateTypeConsts.Sliding:
                                                    rateVals.mAdult1[day] = removeTrailingZeros(item.Rates.PerPerson);
                                                    rateVals.mAdult2[day] = removeTrailingZeros(item.Rates.PerPerson2);
                                                    rateVals.mAdult3[day] = removeTrailingZeros(item.Rates.PerPerson3);
                                                    rateVals.mAdult4[day] = removeTrailingZeros(item.Rates.PerPerson4);
                                                    rateVals.mAdult5[day] = removeTrailingZeros(item.Rates.PerPerson5);
                                                    rateVals.mAdult6[day] = removeTrailingZeros(item.Rates.PerPerson6);
                                                    rateVals.mAdult7[day] = removeTrailingZeros(item.Rates.PerPerson7);
                                                    rateVals.mAdult8[day] = removeTrailingZeros(item.Rates.PerPerson8);
                                                    rateVals.mAdult9p[day] = removeTrailingZeros(item.Rates.PerPerson9);
                                                    rateVals.mChild1[day] = removeTrailingZeros(item.Rates.Child1);
                                                    rateVals.mChild2[day] = removeTrailingZeros(item.Rates.Child2);
                                                    rateVals.mChild3[day] = removeTrailingZeros(item.Rates.Child3);
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Items of the new period with no stored row in this month get their
                            // row built from the period, as in a month with no rows.
                            monthRate.mRateVals.AddRange(getRateForMonth(RatePeriods[0], tmpDate.Month, tmpDate.Year, pRateNameID)
                                .Where(n => !monthRate.mRateVals.Any(r => n.mProductID > 0 ? r.mProductID == n.mProductID : r.mProductID <= 0 && r.mProductTypeID == n.mProductTypeID)).ToList());

                            // A failed month sets Result false, but the loop continues, so later
                            // months are still saved. The message is the same whichever month
                            // failed.
                            if (!SavePeriod(monthRate, mIsPackage))
                            {
                                response.MessageText = "Could not save Rate Periods !";
                                response.Result = false;
                            }
                        }
                        else
                        {
                            // A month with no stored rows gets rows for all items of the period,
                            // built fresh, with unticked days set to zero.
                            monthRate.mRateVals = new List<SdhMonthRates.kRateVals>();
                            var rateVals = getRateForMonth(RatePeriods[0], tmpDate.Month, tmpDate.Year, pRateNameID);
                            monthRate.mRateVals.AddRange(rateVals);

                            if (!SavePeriod(monthRate, mIsPackage))
                            {
                                response.MessageText = "Could not save Rate Periods !";
                                response.Result = false;
                            }
                        }

                        // new never yields null, so this block always runs, and tmpDate moves one
                        // month on each pass.
                        tmpDate = tmpDate.AddMonths(1);
                    }
                }
            }
            else
            {
                response.MessageText = "Could not load the rate";
                response.Result = false;
            }

            return response;
        }

        /// <summary>
        /// pHasRoomTypesAndProducts is passed on to Save, and it also decides the first argument.
        /// That argument is true when the rate has both kinds; otherwise it is true only when every
        /// row has a positive product type ID. Example: a month with two room type rows gives true,
        /// and one with a room type row and a product row gives false. An empty row list gives
        /// true.
        /// </summary>
        public static bool SavePeriod(SdhMonthRates monthRate, bool pHasRoomTypesAndProducts)
        {
            bool pSendXmls = true;
            if (!pHasRoomTypesAndProducts)
            {
                //if the rate has NO room type (meaning its all just prods)
                //validate the month values to see if any room types are found
                //in order to send it to the CRS
                pSendXmls = monthRate.mRateVals.All(r => r.mProductTypeID > 0);
            }
            return monthRate.Save(pSendXmls, -1, false, pHasRoomTypesAndProducts);
        }

        /// <summary>
        /// Saves with the first argument false and the third true, where SavePeriod passes the
        /// computed flag and false. The last argument is always false here, whatever mIsPackage
        /// holds.
        /// </summary>
        private bool saveLinkedRateExtras(SdhMonthRates monthRate)
        {
            return monthRate.Save(false, -1, true, false);
        }
    }
}
