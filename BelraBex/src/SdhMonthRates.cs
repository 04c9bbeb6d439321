using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace BelraBex
{
    public class SdhMonthRates
    {
        public class kRateVals
        {
            public int mMonthRateID;
            public int mProductID;
            public int mProductTypeID;
            public int mVenueID;
            public int mMonth;
            public int mYear;
            public int mRateType;
            public int mRateNameID;
            public bool mIsActive;
            public bool mIsPackage;
            public List<int> mChargeExtrasOn;
            public string mInvoiceDescription;
            public List<int> mQuantity;
            public List<decimal> mAdult1;
            public List<decimal> mAdult2;
            public List<decimal> mAdult3;
            public List<decimal> mAdult4;
            public List<decimal> mAdult5;
            public List<decimal> mAdult6;
            public List<decimal> mAdult7;
            public List<decimal> mAdult8;
            public List<decimal> mAdult9p;
            public List<decimal> mChild1;
            public List<decimal> mChild2;
            public List<decimal> mChild3;
            public List<decimal> mUnit;
            public List<decimal> mAdultpp;
            public List<decimal> mChild1pp;
            public List<decimal> mChild2pp;
            public List<decimal> mChild3pp;
        }
        public List<kRateVals> mRateVals;
        bool mIsPackage = false;
        public bool IsPackage
        {
            // Read from the first entry, not from the private field. False when nothing is loaded.
            get { return mRateVals != null && mRateVals.Count > 0 ? mRateVals[0].mIsPackage : false; }
        }
        int mRateNameID = -1;
        public int RateNameID
        {
            // Read from the first entry. -1 when nothing is loaded.
            get { return mRateVals != null && mRateVals.Count > 0 ? mRateVals[0].mRateNameID : -1; }
        }
        bool mRangeLoaded = false;

        public SdhMonthRates(int pMonth, int pYear, int pRateNameID, int pProductID, int pProductTypeID)
        {
            mRateNameID = -1;
            mRateVals = null;
            // A rate name ID of 0 or less loads nothing and leaves mRateVals null.
            if (pRateNameID > 0)
            {
                Load(pRateNameID, pMonth, pYear, pProductID, pProductTypeID);
                if (mRateVals != null)
                {
                    mRateNameID = mRateVals[0].mRateNameID;
                    mIsPackage = mRateVals[0].mIsPackage;
                }
            }
        }

        public SdhMonthRates(int pMonth, int pYear, int pRateNameID)
        {
            mRateNameID = -1;
            mRateVals = null;
            if (pRateNameID > 0)
            {
                Load(pRateNameID, pMonth, pYear);
                if (mRateVals != null)
                {
                    mRateNameID = mRateVals[0].mRateNameID;
                    mIsPackage = mRateVals[0].mIsPackage;
                }
            }
        }

        public SdhMonthRates(DateTime pStartDate, DateTime pEndDate, int pRateNameID)
        {
            mRateNameID = -1;
            mRateVals = null;
            if (pRateNameID > 0)
            {
                Load(pRateNameID, pStartDate, pEndDate);
                if (mRateVals != null)
                {
                    mRateNameID = mRateVals[0].mRateNameID;
                    mIsPackage = mRateVals[0].mIsPackage;
                }
            }
        }
        /// <summary>
        /// Starts an empty table. IsPackage still reads false until entries exist, because the
        /// property reads from the list.
        /// </summary>
        public SdhMonthRates(bool pIsPackage, int pMonth, int pYear)
        {
            mIsPackage = pIsPackage;
            mRateNameID = -1;
            mRateVals = null;
        }
        public SdhMonthRates() { }
        private void add(int pProdID, int pProdTypeID, int rateType, int pMonth, int pYear)
        {
            add(pProdID, pProdTypeID, rateType, pMonth, pYear, true, 0);
        }
        private void add(int pProdID, int pProdTypeID, int rateType, int pMonth, int pYear, bool pCheckExist, decimal pPrice)
        {
            kRateVals zRate;
            bool zFound;
            int zIndex;
            // With the check enabled, nothing is added when an entry for the same product, or for
            // the same room type when there is no product, already exists for the month.
            if (pCheckExist)
            {
                if (mRateVals != null)
                {
                    for (int i = 0; i < mRateVals.Count; i++)
                    {
                        if (mRateVals[i].mProductID > 0)
                        {
                            if (mRateVals[i].mProductID == pProdID &&
                                 mRateVals[i].mMonth == pMonth && mRateVals[i].mYear == pYear)
                                return;
                        }
                        else if (mRateVals[i].mProductTypeID > 0)
                        {
                            if (mRateVals[i].mProductTypeID == pProdTypeID &&
                                mRateVals[i].mMonth == pMonth && mRateVals[i].mYear == pYear)
                                return;
                        }
                    }
                }
            }
            if (mRateVals == null)
                mRateVals = new List<kRateVals>();

            zRate = new kRateVals();
            zFound = false;
            zIndex = -1;
            if (mRateVals != null)
            {
                if (pCheckExist)
                {
                    zRate = new kRateVals();
                    zRate.mMonthRateID = -1;
                    zRate.mProductID = pProdID;
                    zRate.mProductTypeID = pProdTypeID;
                    zRate.mVenueID = SdlCache.ActiveVenue.VenueID;
                    zRate.mMonth = pMonth;
                    zRate.mYear = pYear;
                    zRate.mRateType = rateType;
                    //34209 - Setting the default rate name from venue to be able to be able to check rates for sub-companies 
                    //that do not have rate names set. This method still does a check to check whether or not the product that 
                    //the calling method is checking, has a rate or not.
                    zRate.mRateNameID = SdlCache.ActiveVenue.DefaultRateNameID;
                    zRate.mIsActive = true;
                    zRate.mIsPackage = false;
                    zRate.mChargeExtrasOn = new List<int>(1) { 0 };
                    zRate.mQuantity = new List<int>() { };
                    zRate.mAdult1 = new List<decimal>() { };
                    zRate.mAdult2 = new List<decimal>() { };
                    zRate.mAdult3 = new List<decimal>() { };
                    zRate.mAdult4 = new List<decimal>() { };
                    zRate.mAdult5 = new List<decimal>() { };
                    zRate.mAdult6 = new List<decimal>() { };
                    zRate.mAdult7 = new List<decimal>() { };
                    zRate.mAdult8 = new List<decimal>() { };
                    zRate.mAdult9p = new List<decimal>() { };
                    zRate.mChild1 = new List<decimal>() { };
                    zRate.mChild2 = new List<decimal>() { };
                    zRate.mChild3 = new List<decimal>() { };
                    zRate.mUnit = new List<decimal>() { };
                    zRate.mAdultpp = new List<decimal>() { };
                    zRate.mChild1pp = new List<decimal>() { };
                    zRate.mChild2pp = new List<decimal>() { };
                    zRate.mChild3pp = new List<decimal>() { };

                    mRateVals.Add(zRate);
                }
                else
                {
                    if (mRateVals != null)
                    {
                        for (int i = 0; i < mRateVals.Count; i++)
                        {
                            if (mRateVals[i].mProductID > 0)
                            {
                                if (mRateVals[i].mProductID == pProdID &&
                                    mRateVals[i].mMonth == pMonth && mRateVals[i].mYear == pYear)
                                {
                                    zRate = mRateVals[i];
                                    zFound = true;
                                    zIndex = i;
                                    break;
                                }
                            }
                            else if (mRateVals[i].mProductTypeID > 0)
                            {
                                if (mRateVals[i].mProductTypeID == pProdTypeID &&
                                    mRateVals[i].mMonth == pMonth && mRateVals[i].mYear == pYear)
                                {
                                    zRate = mRateVals[i];
                                    zFound = true;
                                    zIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                    if (!zFound)
                    {
                        zRate = new kRateVals();
                        zRate.mMonthRateID = -1;
                        zRate.mProductID = pProdID;
                        zRate.mProductTypeID = pProdTypeID;
                        zRate.mVenueID = SdlCache.ActiveVenue.VenueID;
                        zRate.mMonth = pMonth;
                        zRate.mYear = pYear;
                        zRate.mRateType = rateType;
                        //34209 - Setting the default rate name from venue to be able to be able to check rates for sub-companies 
                        //that do not have rate names set. This method still does a check to check whether or not the product that 
                        //the calling method is checking, has a rate or not.
                        zRate.mRateNameID = SdlCache.ActiveVenue.DefaultRateNameID;
                        zRate.mIsActive = true;
                        zRate.mIsPackage = false;
                        zRate.mChargeExtrasOn = new List<int>(1) { 0 };
                        zRate.mQuantity = new List<int>() { };
                        zRate.mAdult1 = new List<decimal>() { };
                        zRate.mAdult2 = new List<decimal>() { };
                        zRate.mAdult3 = new List<decimal>() { };
                        zRate.mAdult4 = new List<decimal>() { };
                        zRate.mAdult5 = new List<decimal>() { };
                        zRate.mAdult6 = new List<decimal>() { };
                        zRate.mAdult7 = new List<decimal>() { };
                        zRate.mAdult8 = new List<decimal>() { };
                        zRate.mAdult9p = new List<decimal>() { };
                        zRate.mChild1 = new List<decimal>() { };
                        zRate.mChild2 = new List<decimal>() { };
                        zRate.mChild3 = new List<decimal>() { };
                        zRate.mUnit = new List<decimal>() { };
                        zRate.mAdultpp = new List<decimal>() { };
                        zRate.mChild1pp = new List<decimal>() { };
                        zRate.mChild2pp = new List<decimal>() { };
                        zRate.mChild3pp = new List<decimal>() { };

                        mRateVals.Add(zRate);
                    }
                    else
                    {
                        zRate.mChargeExtrasOn = new List<int>(1) { 0 };
                        zRate.mQuantity = new List<int>() { };
                        zRate.mAdult1 = new List<decimal>() { };
                        zRate.mAdult2 = new List<decimal>() { };
                        zRate.mAdult3 = new List<decimal>() { };
                        zRate.mAdult4 = new List<decimal>() { };
                        zRate.mAdult5 = new List<decimal>() { };
                        zRate.mAdult6 = new List<decimal>() { };
                        zRate.mAdult7 = new List<decimal>() { };
                        zRate.mAdult8 = new List<decimal>() { };
                        zRate.mAdult9p = new List<decimal>() { };
                        zRate.mChild1 = new List<decimal>() { };
                        zRate.mChild2 = new List<decimal>() { };
                        zRate.mChild3 = new List<decimal>() { };
                        zRate.mUnit = new List<decimal>() { };
                        zRate.mAdultpp = new List<decimal>() { };
                        zRate.mChild1pp = new List<decimal>() { };
                        zRate.mChild2pp = new List<decimal>() { };
                        zRate.mChild3pp = new List<decimal>() { };

                        mRateVals[zIndex] = zRate;
                    }
                }

                // Every day list gets 31 slots whatever the month's length. The unit price starts
                // at pPrice and everything else starts at 0.
                for (int i = 0; i < 31; i++)
                {
                    if (!zFound)
                    {
                        mRateVals[mRateVals.Count - 1].mQuantity.Add(0);
                        mRateVals[mRateVals.Count - 1].mAdult1.Add(0);
                        mRateVals[mRateVals.Count - 1].mAdult2.Add(0);
                        mRateVals[mRateVals.Count - 1].mAdult3.Add(0);
                        mRateVals[mRateVals.Count - 1].mAdult4.Add(0);
                        mRateVals[mRateVals.Count - 1].mAdult5.Add(0);
                        mRateVals[mRateVals.Count - 1].mAdult6.Add(0);
                        mRateVals[mRateVals.Count - 1].mAdult7.Add(0);
                        mRateVals[mRateVals.Count - 1].mAdult8.Add(0);
                        mRateVals[mRateVals.Count - 1].mAdult9p.Add(0);
                        mRateVals[mRateVals.Count - 1].mChild1.Add(0);
                        mRateVals[mRateVals.Count - 1].mChild2.Add(0);
                        mRateVals[mRateVals.Count - 1].mChild3.Add(0);
                        mRateVals[mRateVals.Count - 1].mUnit.Add(pPrice);
                        mRateVals[mRateVals.Count - 1].mAdultpp.Add(0);
                        mRateVals[mRateVals.Count - 1].mChild1pp.Add(0);
                        mRateVals[mRateVals.Count - 1].mChild2pp.Add(0);
                        mRateVals[mRateVals.Count - 1].mChild3pp.Add(0);
                    }
                    else
                    {
                        zRate.mQuantity.Add(0);
                        zRate.mAdult1.Add(0);
                        zRate.mAdult2.Add(0);
                        zRate.mAdult3.Add(0);
                        zRate.mAdult4.Add(0);
                        zRate.mAdult5.Add(0);
                        zRate.mAdult6.Add(0);
                        zRate.mAdult7.Add(0);
                        zRate.mAdult8.Add(0);
                        zRate.mAdult9p.Add(0);
                        zRate.mChild1.Add(0);
                        zRate.mChild2.Add(0);
                        zRate.mChild3.Add(0);
                        zRate.mUnit.Add(pPrice);
                        zRate.mAdultpp.Add(0);
                        zRate.mChild1pp.Add(0);
                        zRate.mChild2pp.Add(0);
                        zRate.mChild3pp.Add(0);
                        mRateVals[zIndex] = zRate;
                    }
                }
            }
        }
        public void Update(List<int> pIDs, bool pIsAccom)
        {
            if (mRateVals != null)
            {
                List<kRateVals> zRates = new List<kRateVals>();
                for (int i = 0; i < mRateVals.Count; i++)
                {
                    // For accommodation, all product rows are kept and room-type rows are kept
                    // only if listed. Otherwise all room-type rows are kept and product rows are
                    // kept only if listed.
                    if (pIsAccom)
                    {
                        if (mRateVals[i].mProductID > 0)
                            zRates.Add(mRateVals[i]);
                        else if (mRateVals[i].mProductTypeID > 0)
                        {
                            foreach (int zId in pIDs)
                                if (mRateVals[i].mProductTypeID == zId)
                                {
                                    zRates.Add(mRateVals[i]);
                                    break;
                                }
                        }
                    }
                    else if (mRateVals[i].mProductID > 0)
                    {
                        foreach (int zId in pIDs)
                            if (mRateVals[i].mProductID == zId)
                            {
                                zRates.Add(mRateVals[i]);
                                break;
                            }
                    }
                    else if (mRateVals[i].mProductTypeID > 0)
                        zRates.Add(mRateVals[i]);
                }
                mRateVals = zRates;
            }
        }
        public bool Load(int pRateNameID, int pMonth, int pYear)
        {
            if (pRateNameID <= 0)
                return false;
            string zWhere = "WHERE RateNameID=" + pRateNameID.ToString() +
                            " AND MonthVal=" + pMonth.ToString() + " AND YearVal=" + pYear.ToString();
            return Load(zWhere);
        }
        public bool Load(int pRateNameID, int pMonth, int pYear, int pProductID, int pProductTypeID)
        {
            if (pRateNameID <= 0)
                return false;
            string zWhere = "WHERE RateNameID=" + pRateNameID.ToString() +
                            " AND MonthVal=" + pMonth.ToString() + " AND YearVal=" + pYear.ToString();
            if (pProductID > 0)
                zWhere += " AND ProductID=" + pProductID.ToString();
            if (pProductTypeID > 0)
                zWhere += " AND ProductTypeID=" + pProductTypeID.ToString();
            return Load(zWhere);
        }
        public bool Load(int pRateNameID, DateTime pStartDate, DateTime pEndDate)
        {
            if (pRateNameID <= 0)
                return false;
            string zWhere = "WHERE RateNameID=" + pRateNameID.ToString();
            // Only the start and end months are queried. For a span of three or more months, the
            // months in between are not loaded.
            if (pStartDate.Month == pEndDate.Month && pStartDate.Year == pEndDate.Year)
                zWhere += " AND MonthVal=" + pStartDate.Month.ToString() +
                    " AND YearVal=" + pStartDate.Year.ToString();
            else if (pStartDate.Year == pEndDate.Year)
                zWhere += " AND MonthVal IN (" + pStartDate.Month.ToString() + " , " + pEndDate.Month.ToString() +
                    " ) AND YearVal=" + pStartDate.Year.ToString();
            else
            {
                zWhere += " AND ((MonthVal=" + pStartDate.Month.ToString() + " AND YearVal=" + pStartDate.Year.ToString() + ") " +
                    "OR (MonthVal=" + pEndDate.Month.ToString() + " AND YearVal=" + pEndDate.Year.ToString() + "))";
            }
            return Load(zWhere);
        }
        public static SdhMonthRates LoadRange(int pRateNameID, DateTime pStartDate, DateTime pEndDate)
        {
            if (pRateNameID <= 0)
                return new SdhMonthRates();
            // The constructor loads pStartDate's month in pEndDate's year. That list is then
            // replaced by an empty one before the range is filled.
            SdhMonthRates zRates = new SdhMonthRates(pStartDate.Month, pEndDate.Year, pRateNameID);
            zRates.mRateVals = new List<kRateVals>();
            SdhMonthRates zMonthRate;
            string zWhere = "WHERE RateNameID=" + pRateNameID.ToString();
            if (pStartDate.Month == pEndDate.Month && pStartDate.Year == pEndDate.Year)
            {
                zWhere += " AND MonthVal=" + pStartDate.Month.ToString() +
                    " AND YearVal=" + pStartDate.Year.ToString();
                zMonthRate = new SdhMonthRates();
                if (zMonthRate.Load(zWhere))
                {
                    zRates.mRateVals.AddRange(zMonthRate.mRateVals);
                }
            }
            else
            {
                // Both ends are moved to day 1 so that the loop steps whole months and includes
                // the end month. For example, from month 11 of one year to month 2 of the next
                // runs four queries.
                pStartDate = new DateTime(pStartDate.Year, pStartDate.Month, 1);
                pEndDate = new DateTime(pEndDate.Year, pEndDate.Month, 1);

                while (pStartDate.Date <= pEndDate.Date)
                {
                    zMonthRate = new SdhMonthRates();
                    if (zMonthRate.Load(zWhere + " AND MonthVal=" + pStartDate.Month + " AND YearVal=" + pStartDate.Year))
                        zRates.mRateVals.AddRange(zMonthRate.mRateVals);
                    pStartDate = pStartDate.AddMonths(1);
                }
            }
            // Marks the instance so that Save refuses it. Its entries span several months.
            zRates.mRangeLoaded = true;
            return zRates;
        }
        public static DateTime GetLastDateForRate(int pRateNameID)
        {
            DateTime zlastDate = DateTime.MinValue;
            if (pRateNameID <= 0)
                return zlastDate;
            try
            {
                String zSQL = "SELECT TOP 1 MonthVal, YearVal FROM SdMonthRates (NOLOCK) WHERE RateNameID=" +
                              pRateNameID.ToString() + " ORDER BY YearVal DESC, MonthVal DESC";
                using (SqlConnection SQLConn = SBase.Utils.newConnection())
                {
                    using (SqlCommand SQLCmm = new SqlCommand(zSQL, SQLConn))
                    {
                        SQLConn.Open();
                        using (SqlDataReader rdr = SQLCmm.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                // MonthVal is read as a byte and YearVal as a 16-bit integer, so
                                // those column types must match.
                                int month = rdr.GetByte(0);
                                int year = rdr.GetInt16(1);

                                // Day 2 of the latest month stored for this rate name.
                                // DateTime.MinValue is returned when there are no rows, the ID is
                                // not positive, or the query fails (the error is logged).
                                zlastDate = new DateTime(year, month, 2);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
            }
            return zlastDate;
        }
        private bool Load(string pWhere)
        {
            if (string.IsNullOrEmpty(pWhere))
                return false;
            Int32 i = 0;
            Int32 mRateID = 0;
            int zType = 2;
            int zMonth = 0;
            int zYear = 0;
            int zProductId = 0;
            int zProductTypeId = 0;
            bool retVal = false;
            char[] zSplit = { ',' };
            Dictionary<string, string[]> zValues = null;
            SqlConnection SQLArrCon = SBase.Utils.newConnection();
            // The list is cleared before querying. After a load that finds no rows it stays null,
            // and callers test for null rather than for an empty list.
            mRateVals = null;
            try
            {
                String zSQL = "SELECT MonthRateID,ProductID,ProductTypeID,VenueID,MonthVal,YearVal,RateType,RateNameID,IsActive,IsPackage," +
                           "InvoiceDescription,Adult1,Adult2,Adult3,Adult4," +
                           "Adult5,Adult6,Adult7,Adult8,Adult9p,Child1,Child2,Child3,Unit,Adultpp,Child1pp,Child2pp,Child3pp,Quantity,ChargeExtrasOn" +
                           " FROM SdMonthRates (NOLOCK) " + pWhere;
                SQLArrCon.Open();
                SqlCommand cmd = new SqlCommand(zSQL + " ORDER BY YearVal,MonthVal,ProductTypeID,ProductID", SQLArrCon);
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    retVal = true;
                    // Each row sets the month and year reference used for its own entry.
                    if (zMonth != reader.GetByte(4) || zYear != reader.GetInt16(5))
                    {
                        zMonth = reader.GetByte(4);
                        zYear = reader.GetInt16(5);
                    }
                    //2018-06-26 :Fixed the issue where only the first of a year range is loaded instead of all of the months.
                    if (zMonth == reader.GetByte(4) || zYear == reader.GetInt16(5))
                    {
                        mRateID = SBase.Utils.SQLGetId(reader, 0);
                        zProductId = SBase.Utils.SQLGetId(reader, 1);
                        zProductTypeId = SBase.Utils.SQLGetId(reader, 2);
                        zType = reader.GetByte(6);

                        // add() appends an entry with 31 zeroed days. The fields below then
                        // overwrite the last entry in the list with this row's values, so this row
                        // must be the one that add() appended.
                        add(zProductId, zProductTypeId, zType, zMonth, zYear);
                        kRateVals dr = mRateVals[mRateVals.Count - 1];
                        dr.mMonthRateID = mRateID;
                        dr.mProductID = zProductId;
                        dr.mProductTypeID = zProductTypeId;
                        dr.mVenueID = SBase.Utils.SQLGetId(reader, 3);
                        dr.mMonth = reader.GetByte(4);
                        dr.mYear = reader.GetInt16(5);
                        dr.mRateType = zType;
                        dr.mRateNameID = SBase.Utils.SQLGetId(reader, 7);
                        dr.mIsActive = reader.GetBoolean(8);
                        dr.mIsPackage = reader.GetBoolean(9);
                        dr.mInvoiceDescription = SBase.Utils.SQLGetString(reader, 10);
                        // ChargeExtrasOn is kept as a one-element list. A null column reads as 0.
                        dr.mChargeExtrasOn = new List<int>(1) { reader.IsDBNull(29) ? 0 : reader.GetInt32(29) };
                        mRateVals[mRateVals.Count - 1] = dr;
                        if (zValues == null)
                        {
                            zValues = new Dictionary<string, string[]>();

                            zValues.Add("Adult1", new string[0]);
                            zValues.Add("Adult2", new string[0]);
                            zValues.Add("Adult3", new string[0]);
                            zValues.Add("Adult4", new string[0]);
                            zValues.Add("Adult5", new string[0]);
                            zValues.Add("Adult6", new string[0]);
                            zValues.Add("Adult7", new string[0]);
                            zValues.Add("Adult8", new string[0]);
                            zValues.Add("Adult9p", new string[0]);
                            zValues.Add("Child1", new string[0]);
                            zValues.Add("Child2", new string[0]);
                            zValues.Add("Child3", new string[0]);
                            zValues.Add("Unit", new string[0]);
                            zValues.Add("Adultpp", new string[0]);
                            zValues.Add("Child1pp", new string[0]);
                            zValues.Add("Child2pp", new string[0]);
                            zValues.Add("Child3pp", new string[0]);
                            zValues.Add("Quantity", new string[0]);
                        }
                        zValues["Adult1"] = SBase.Utils.SQLGetString(reader, 11).Split(zSplit);
                        zValues["Adult2"] = SBase.Utils.SQLGetString(reader, 12).Split(zSplit);
                        zValues["Adult3"] = SBase.Utils.SQLGetString(reader, 13).Split(zSplit);
                        zValues["Adult4"] = SBase.Utils.SQLGetString(reader, 14).Split(zSplit);
                        zValues["Adult5"] = SBase.Utils.SQLGetString(reader, 15).Split(zSplit);
                        zValues["Adult6"] = SBase.Utils.SQLGetString(reader, 16).Split(zSplit);
                        zValues["Adult7"] = SBase.Utils.SQLGetString(reader, 17).Split(zSplit);
                        zValues["Adult8"] = SBase.Utils.SQLGetString(reader, 18).Split(zSplit);
                        zValues["Adult9p"] = SBase.Utils.SQLGetString(reader, 19).Split(zSplit);
                        zValues["Child1"] = SBase.Utils.SQLGetString(reader, 20).Split(zSplit);
                        zValues["Child2"] = SBase.Utils.SQLGetString(reader, 21).Split(zSplit);
                        zValues["Child3"] = SBase.Utils.SQLGetString(reader, 22).Split(zSplit);
                        zValues["Unit"] = SBase.Utils.SQLGetString(reader, 23).Split(zSplit);
                        zValues["Adultpp"] = SBase.Utils.SQLGetString(reader, 24).Split(zSplit);
                        zValues["Child1pp"] = SBase.Utils.SQLGetString(reader, 25).Split(zSplit);
                        zValues["Child2pp"] = SBase.Utils.SQLGetString(reader, 26).Split(zSplit);
                        zValues["Child3pp"] = SBase.Utils.SQLGetString(reader, 27).Split(zSplit);
                        zValues["Quantity"] = SBase.Utils.SQLGetString(reader, 28).Split(zSplit);

                        i = 0;
                        // Each price column holds 31 comma-separated values, one per day of the
                        // month. A column with fewer than 31 values makes the index fail, and the
                        // catch below rethrows that as "Could not load the Rate".
                        for (; i < 31; i++)
                        {
                            int zRate = mRateVals.Count - 1;
                            mRateVals[zRate].mAdult1[i] = Convert.ToDecimal(zValues["Adult1"][i]);
                            mRateVals[zRate].mAdult2[i] = Convert.ToDecimal(zValues["Adult2"][i]);
                            mRateVals[zRate].mAdult3[i] = Convert.ToDecimal(zValues["Adult3"][i]);
                            mRateVals[zRate].mAdult4[i] = Convert.ToDecimal(zValues["Adult4"][i]);
                            mRateVals[zRate].mAdult5[i] = Convert.ToDecimal(zValues["Adult5"][i]);
                            mRateVals[zRate].mAdult6[i] = Convert.ToDecimal(zValues["Adult6"][i]);
                            mRateVals[zRate].mAdult7[i] = Convert.ToDecimal(zValues["Adult7"][i]);
                            mRateVals[zRate].mAdult8[i] = Convert.ToDecimal(zValues["Adult8"][i]);
                            mRateVals[zRate].mAdult9p[i] = Convert.ToDecimal(zValues["Adult9p"][i]);
                            mRateVals[zRate].mChild1[i] = Convert.ToDecimal(zValues["Child1"][i]);
                            mRateVals[zRate].mChild2[i] = Convert.ToDecimal(zValues["Child2"][i]);
                            mRateVals[zRate].mChild3[i] = Convert.ToDecimal(zValues["Child3"][i]);
                            mRateVals[zRate].mUnit[i] = Convert.ToDecimal(zValues["Unit"][i]);
                            mRateVals[zRate].mAdultpp[i] = Convert.ToDecimal(zValues["Adultpp"][i]);
                            mRateVals[zRate].mChild1pp[i] = Convert.ToDecimal(zValues["Child1pp"][i]);
                            mRateVals[zRate].mChild2pp[i] = Convert.ToDecimal(zValues["Child2pp"][i]);
                            mRateVals[zRate].mChild3pp[i] = Convert.ToDecimal(zValues["Child3pp"][i]);
                            mRateVals[zRate].mQuantity[i] = Convert.ToInt32(zValues["Quantity"][i]);
                        }
                    }
                }
                reader.Close();
                SQLArrCon.Close();
            }
            catch (Exception ex)
            {
                SQLArrCon.Close();
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                // Load errors are logged and then rethrown, so every Load overload and constructor
                // that reaches this point can throw.
                throw new Exception("Could not load the Rate", ex);
            }

            return retVal;
        }
        public void AddNewProductRates(int pProductID, int pProductTypeID, int pRateNameID)
        {
            // Defaults to six months starting with the current month, at a price of 0.
            AddNewProductRates(pProductID, pProductTypeID, pRateNameID, 6, 0);
        }
        public void AddNewProductRates(int pProductID, int pProductTypeID, int pRateNameID, int pMonths, decimal pPrice)
        {
            // Only one of product or product type may be given. When both are positive, nothing is
            // added.
            if (pProductID > 0 && pProductTypeID > 0)
                return;
            DateTime pDate = DateTime.Today;
            for (int i = 0; i < pMonths; i++)
            {
                // Each month is loaded, given the new entry, and saved before moving on. A failure
                // partway leaves the earlier months saved.
                this.Load(pRateNameID, pDate.Month, pDate.Year);
                // pCheckExist is false, so an existing entry for this product in the month has its
                // day lists rebuilt, with the unit price set on every day.
                this.add(pProductID, pProductTypeID, 0, pDate.Month, pDate.Year, false, pPrice);
                // A positive product type saves as accommodation. Otherwise the product ID limits
                // the delete to that product's rows.
                this.Save((pProductTypeID > 0), pProductID);
                pDate = pDate.AddMonths(1);
            }
        }
        public bool Save(bool pIsAccom)
        {
            return this.Save(pIsAccom, -1);
        }
        public bool SaveForTwelveMonths(bool pIsAccom, int pProductID)
        {
            return SaveForTwelveMonths(pIsAccom, pProductID, DateTime.Now);
        }

        public bool SaveForTwelveMonths(bool pIsAccom, int pProductID, DateTime pSatrtDate)
        {
            int i = 0;
            String zSQL;

            SqlConnection SQLc = SBase.Utils.newConnection();

            if (mRateVals == null)
                return false;
            try
            {
                SQLc.Open();
                DateTime startDate = pSatrtDate;
                DateTime zUpdateDate = startDate.Date;
                int zMonth = startDate.Date.Month;
                int zYear = startDate.Date.Year;
                // Repeats the delete and insert for 12 consecutive months starting at pSatrtDate's
                // month. Each entry's stored month and year are ignored in favour of the loop's
                // month. For example, a start in month 11 writes months 11 and 12, then months 1
                // to 10 of the next year.
                for (int j = 0; j < 12; j++)
                {
                    if ((j < 12) && (j > 0))
                    {
                        zUpdateDate = startDate.Date.AddMonths(j);
                        zMonth = zUpdateDate.Date.Month;
                        zYear = zUpdateDate.Date.Year;
                    }

                    if (mRateVals.Count > 0)
                    {
                        // The delete scope follows the same rules as Save, without the
                        // linked-extras and delete-all options.
                        zSQL = "DELETE FROM SdMonthRates WHERE " +
                                    "MonthVal=" + zMonth.ToString() + " AND YearVal=" + zYear.ToString() +
                                    " AND RateNameID=" + mRateVals[0].mRateNameID.ToString();
                        if (!mRateVals[0].mIsPackage)
                        {
                            if (pProductID <= 0)
                            {
                                if (pIsAccom)
                                    zSQL += " AND ProductTypeID IS NOT NULL";
                                else
                                    zSQL += " AND ProductID IS NOT NULL";
                            }
                            else
                                zSQL += " AND ProductID = " + pProductID.ToString();
                        }
                        new SqlCommand(zSQL, SQLc).ExecuteNonQuery();
                    }
                    for (int k = 0; k < mRateVals.Count; k++)
                    {
                        if (pProductID <= 0 || (mRateVals[k].mProductTypeID <= 0 && mRateVals[k].mProductID == pProductID))
                        {
                            //55930 removed condition to not set IsPackage on product rates, there was also an issue with this in Add method above
                            if ((!mRateVals[k].mIsPackage))
                            {
                                if (pIsAccom)
                                {
                                    if (mRateVals[k].mProductID > 0)
                                        continue;
                                }
                                else
                                {
                                    if (mRateVals[k].mProductTypeID > 0)
                                        continue;
                                }
                            }
                            if (mRateVals[k].mProductID > 0 || mRateVals[k].mProductTypeID > 0)
                            {
                                kRateVals dr = mRateVals[k];
                                // As in Save, each row written gets a new sequence ID, once for
                                // each of the 12 months.
                                dr.mMonthRateID = SdlSequence.GetNextValue("SdMonthRates");
                                dr.mVenueID = SdlCache.ActiveVenue.VenueID;

                                mRateVals[k] = dr;

                                zSQL = "INSERT INTO SdMonthRates (MonthRateID,ProductID,ProductTypeID,VenueID," +
                                           "MonthVal,YearVal,RateType,RateNameID,IsActive,IsPackage," +
                                           "Adult1,Adult2,Adult3,Adult4,Adult5,Adult6,Adult7,Adult8,Adult9p," +
                                           "Child1,Child2,Child3,Unit,Adultpp,Child1pp,Child2pp,Child3pp,Quantity,InvoiceDescription,ChargeExtrasOn) VALUES (" +
                                           SBase.Utils.SQLSetIdStr(mRateVals[k].mMonthRateID) + "," +
                                           SBase.Utils.SQLSetIdStr(mRateVals[k].mProductID) + "," +
                                           SBase.Utils.SQLSetIdStr(mRateVals[k].mProductTypeID) + "," +
                                           SBase.Utils.SQLSetIdStr(mRateVals[k].mVenueID) + "," +
                                           ((Byte)zMonth).ToString() + "," + ((Int16)zYear).ToString() + "," +
                                           ((Byte)mRateVals[k].mRateType).ToString() + "," + SBase.Utils.SQLSetIdStr(mRateVals[k].mRateNameID) + "," +
                                           SBase.Utils.SQLBoolean(mRateVals[k].mIsActive) + "," + SBase.Utils.SQLBoolean(mRateVals[k].mIsPackage) +
                                            ",'";
                                for (i = 0; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mAdult1[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mAdult2[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mAdult3[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mAdult4[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mAdult5[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mAdult6[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mAdult7[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mAdult8[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mAdult9p[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mChild1[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mChild2[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mChild3[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mUnit[i]).ToString() + ",";
                                }
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mAdultpp[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mChild1pp[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mChild2pp[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += removeTrailingZeros(mRateVals[k].mChild3pp[i]).ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "','";
                                i = 0;
                                for (; i < 31; i++) //5 to 31 days
                                {
                                    zSQL += mRateVals[k].mQuantity[i].ToString() + ",";
                                }
                                zSQL = zSQL.Substring(0, zSQL.Length - 1);
                                zSQL += "'";
                                zSQL += "," + SBase.Utils.SQLString(mRateVals[k].mInvoiceDescription, true);
                                zSQL += "," + SBase.Utils.SQLSetIdStr(mRateVals[k].mChargeExtrasOn[0]);
                                zSQL += ")";
                                new SqlCommand(zSQL, SQLc).ExecuteNonQuery();
                            }
                        }
                    }
                }

                SQLc.Close();
            }
            catch (Exception ex)
            {
                SQLc.Close();
                throw new Exception("Could not save the Rate", ex);
            }
            return true;
        }
        public static void SetPrivateVarsForSave(ref SdhMonthRates pMonthRates)
        {
            // Copies the first entry's rate name and package flag into the private fields that
            // MayChargePackageExtra and the activity log read.
            pMonthRates.mRateNameID = pMonthRates.RateNameID;
            pMonthRates.mIsPackage = pMonthRates.IsPackage;
        }
        public bool Save(bool pIsAccom, int pProductID)
        {
            return this.Save(pIsAccom, pProductID, false, false);
        }
        public bool Save(bool pIsAccom, int pProductID, bool pIsLinkedRateExtras, bool pDeleteAll)
        {
            // A range-loaded instance can hold several months. The delete below only covers the
            // first entry's month, so saving such an instance is refused.
            if (mRangeLoaded)
                return false;
            int i = 0;
            String zSQL;
            SqlConnection SQLc = SBase.Utils.newConnection();

            if (mRateVals == null)
                return false;
            try
            {
                SQLc.Open();
                // Save is a delete-then-insert. The delete is scoped to the first entry's month,
                // year and rate name, so every entry is assumed to belong to that one month.
                if (mRateVals.Count > 0)
                {
                    zSQL = "DELETE FROM SdMonthRates WHERE " +
                               " MonthVal=" + mRateVals[0].mMonth.ToString() + " AND YearVal=" + mRateVals[0].mYear.ToString() +
                                " AND RateNameID=" + mRateVals[0].mRateNameID.ToString();
                    // pDeleteAll clears the whole month for this rate name. Otherwise linked
                    // extras clear only product rows. Non-package rates clear room-type rows
                    // (accommodation), product rows (non-accommodation), or the single product's
                    // rows. Package rates clear the whole month.
                    if (!pDeleteAll)
                    {
                        if (pIsLinkedRateExtras)
                            zSQL += " AND ProductID IS NOT NULL";
                        else if (!mRateVals[0].mIsPackage)
                        {
                            if (pProductID <= 0)
                            {
                                if (pIsAccom)
                                    zSQL += " AND ProductTypeID IS NOT NULL";
                                else
                                    zSQL += " AND ProductID IS NOT NULL";
                            }
                            else
                                zSQL += " AND ProductID = " + pProductID.ToString();
                        }
                    }

                    new SqlCommand(zSQL, SQLc).ExecuteNonQuery();
                }
                for (int j = 0; j < mRateVals.Count; j++)
                {
                    // When a product ID is given, only product rows for that product are written.
                    // Room-type rows are never written in that case.
                    if (pProductID <= 0 || (mRateVals[j].mProductTypeID <= 0 && mRateVals[j].mProductID == pProductID))
                    {
                        // Non-package rates write only the kind of row that was deleted above:
                        // room types when pIsAccom is set, products otherwise. Package rates write
                        // both kinds.
                        if (!mRateVals[j].mIsPackage)
                        {
                            if (pIsAccom)
                            {
                                if (mRateVals[j].mProductID > 0)
                                    continue;
                            }
                            else
                            {
                                if (mRateVals[j].mProductTypeID > 0)
                                    continue;
                            }
                        }
                        // Entries with neither a product nor a product type are not stored.
                        if (mRateVals[j].mProductID > 0 || mRateVals[j].mProductTypeID > 0)
                        {
                            kRateVals dr = mRateVals[j];
                            // Every save takes a new MonthRateID from the sequence, because the
                            // old rows were deleted. The IDs held in memory are updated to match.
                            dr.mMonthRateID = SdlSequence.GetNextValue("SdMonthRates");
                            dr.mVenueID = SdlCache.ActiveVenue.VenueID;

                            mRateVals[j] = dr;

                            zSQL = "INSERT INTO SdMonthRates (MonthRateID,ProductID,ProductTypeID,VenueID," +
                                       "MonthVal,YearVal,RateType,RateNameID,IsActive,IsPackage," +
                                       "Adult1,Adult2,Adult3,Adult4,Adult5,Adult6,Adult7,Adult8,Adult9p," +
                                       "Child1,Child2,Child3,Unit,Adultpp,Child1pp,Child2pp,Child3pp,Quantity,InvoiceDescription,ChargeExtrasOn) VALUES (" +
                                       SBase.Utils.SQLSetIdStr(mRateVals[j].mMonthRateID) + "," +
                                       SBase.Utils.SQLSetIdStr(mRateVals[j].mProductID) + "," +
                                       SBase.Utils.SQLSetIdStr(mRateVals[j].mProductTypeID) + "," +
                                       SBase.Utils.SQLSetIdStr(mRateVals[j].mVenueID) + "," +
                                       ((Byte)mRateVals[j].mMonth).ToString() + "," + ((Int16)mRateVals[j].mYear).ToString() + "," +
                                       ((Byte)mRateVals[j].mRateType).ToString() + "," + SBase.Utils.SQLSetIdStr(mRateVals[j].mRateNameID) + "," +
                                       SBase.Utils.SQLBoolean(mRateVals[j].mIsActive) + "," + SBase.Utils.SQLBoolean(mRateVals[j].mIsPackage);

                            var strBuilder = new StringBuilder(1213);
                            strBuilder.Append(",'");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mAdult1[i]).ToString() + ",");
                            }
                            // Shortening the length drops the trailing comma after the 31st value.
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mAdult2[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mAdult3[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mAdult4[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mAdult5[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mAdult6[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mAdult7[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mAdult8[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mAdult9p[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mChild1[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mChild2[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mChild3[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mUnit[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mAdultpp[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mChild1pp[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mChild2pp[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mChild3pp[i]).ToString() + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("','");
                            for (i = 0; i < 31; i++) //5 to 31 days
                            {
                                strBuilder.Append(removeTrailingZeros(mRateVals[j].mQuantity[i]) + ",");
                            }
                            strBuilder.Length--;

                            strBuilder.Append("'");

                            zSQL += strBuilder.ToString();

                            zSQL += "," + SBase.Utils.SQLString(mRateVals[j].mInvoiceDescription, true);
                            // Zero or negative ChargeExtrasOn values are written as 0.
                            zSQL += "," + (mRateVals[j].mChargeExtrasOn[0] <= 0 ? 0 : mRateVals[j].mChargeExtrasOn[0]);
                            zSQL += ")";
                            new SqlCommand(zSQL, SQLc).ExecuteNonQuery();
                        }
                    }
                }

                SQLc.Close();
                // Child rates are updated only after the parent rows are committed and the
                // connection is closed. A failure here is also wrapped as "Could not save the
                // Rate".
                RoomRateWizard.ApplyRulesToChildRates(RateNameID);
            }
            catch (Exception ex)
            {
                SQLc.Close();
                throw new Exception("Could not save the Rate", ex);
            }
            return true;
        }
        public decimal removeTrailingZeros(decimal value)
        {
            // Dividing by a one with many trailing zeros drops trailing zeros from the decimal's
            // scale without changing its value, e.g. 12.500m becomes 12.5. This keeps the stored
            // comma lists short.
            return value / 1.000000000000000000000000000000000m;//make a decimal with 28 trailing zero's 
        }
        public static bool productExist(SdhReservation pRes, int rateNameID, out string pMessage)
        {
            return productExist(pRes.ReservationID, pRes.GroupReservationFolio, rateNameID, out pMessage, false);
        }
        public static bool productExist(int prodID, int rateNameID, out string pMessage)
        {
            return productExist(new List<int>() { prodID }, rateNameID, false, out pMessage);
        }
        private static bool productExist(int resID, int groupResID, int rateNameID, out string pMessage, bool pIsQuote)
        {
            List<int> zproducts = null;
            if (groupResID > 0)
            {
                // A group reservation checks every product in the group. Otherwise only this
                // reservation's products are checked.
                zproducts = SdhGroupReservation.GetGroupProducts(groupResID);
            }
            else
            {
                zproducts = new List<int>();
                zproducts.AddRange(SdhReservation.GetProductID(resID, pIsQuote));
            }
            return productExist(zproducts, rateNameID, true, out pMessage);
        }
        private static bool productExist(List<int> products, int rateNameID, bool showMessage, out string pMessage)
        {
            pMessage = "";
            // A rate name ID of 0 or less, or 1, needs no check and always passes.
            if (rateNameID <= 0 || rateNameID == 1)
            {
                return true;
            }
            
            // Only the current month's table is checked, whatever the booking dates are.
            SdhMonthRates zRates = new SdhMonthRates(DateTime.Today.Month, DateTime.Today.Year, rateNameID);
            if (zRates.mRateVals == null)
            {
                return false;
            }
            if (zRates.mRateVals.Count <= 0)
            {
                return false;
            }
            if (SdlCache.ProductTypes == null)
            {
                return false;
            }
            if (SdlCache.ProductTypes.Count <= 0)
            {
                return false;
            }
            if (products == null)
            {
                return false;
            }
            if (products.Count <= 0)
            {
                return false;
            }
            bool retVal = false;
            int zProductTypeID = -1;
            // Fails on the first product whose room type is active but missing from the table. It
            // passes only if at least one product has an active room type. Products with inactive
            // types are skipped.
            foreach (int zProd in products)
            {
                zProductTypeID = SdhProducts.GetProductTypeID(zProd);
                if (SdlCache.ProductTypes.Exists(PT => PT.IsActive && (PT.ProductTypeID == zProductTypeID)))
                {
                    retVal = true;
                    if (!zRates.mRateVals.Exists(R => R.mProductTypeID == zProductTypeID))
                    {
                        if (showMessage)
                        {
                            pMessage = "Warning!\n\nThe room(s) selected (" + SdhProducts.GetProductName(zProd) + ") is not defined in the rate table (" + SdhRateNames.GetRateName(rateNameID) + ") for this company.\n\nThe (" + SdhRateNames.GetRateName(SdlCache.ActiveVenue.DefaultRateNameID) + ") will be used.\n\nYou may:\n\n1. Correct the rate table and re-generate your transactions.\n\n2. Select a different room that is defined and re-generate your transactions\n\n3. Keep (" + SdhRateNames.GetRateName(SdlCache.ActiveVenue.DefaultRateNameID) + ") as selected";
                        }
                        retVal = false;
                        break;
                    }
                }
            }
            return retVal;
        }
        public static void RemoveProductFromAllRates(int prodID)
        {
            removeFromAllRates(prodID, -1);
        }
        public static void RemoveProductTypeFromAllRates(int prodTypeID)
        {
            removeFromAllRates(-1, prodTypeID);
            if (SdlCache.Products != null)
            {
                for (int i = 0; i < SdlCache.Products.Count; i++)
                    if (SdlCache.Products[i].ProductTypeID == prodTypeID)
                        removeFromAllRates(SdlCache.Products[i].ProductID, -1);
            }
        }
        private static void removeFromAllRates(int prodID, int prodTypeID)
        {
            string zSQL = "";
            SqlConnection SQLc = SBase.Utils.newConnection();

            // Returns without touching the database when neither ID is positive.
            if (prodID <= 0 && prodTypeID <= 0)
                return;
            try
            {
                // Product rows are deleted for every rate name and month.
                // RemoveProductTypeFromAllRates also removes the rows of every cached product of
                // that type.
                if (prodID > 0)
                    zSQL = "DELETE FROM SdMonthRates WHERE ProductID IS NOT NULL AND ProductID=" + prodID.ToString();
                else if (prodTypeID > 0)
                    zSQL = "DELETE FROM SdMonthRates WHERE ProductTypeID IS NOT NULL AND ProductTypeID=" + prodTypeID.ToString();

                SQLc.Open();
                new SqlCommand(zSQL, SQLc).ExecuteNonQuery();
                SQLc.Close();
            }
            catch (Exception ex)
            {
                SQLc.Close();
                throw new Exception("Could not delete Rate", ex);
            }
        }
        public static List<DateTime> GetAccomSavedDates(int pRateNameID)
        {
            DateTime zDate;
            List<DateTime> retVal = new List<DateTime>();
            SqlConnection SQLArrCon = SBase.Utils.newConnection();

            if (pRateNameID <= 0)
                return retVal;
            try
            {
                SQLArrCon.Open();
                SqlCommand cmd = new SqlCommand("SELECT YearVal, MonthVal FROM SdMonthRates WHERE RateNameID=" + pRateNameID.ToString() +
                                                " AND ProductTypeID IS NOT NULL " +
                                                "GROUP BY YearVal, MonthVal ORDER BY YearVal, MonthVal", SQLArrCon);
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    zDate = new DateTime(reader.GetInt16(0), reader.GetByte(1), 1);
                    // Months before the current month are left out. The current month and all
                    // later months are kept.
                    if (DateTime.Now.Year <= zDate.Year)
                        if (DateTime.Now.Year == zDate.Year)
                        {
                            if (DateTime.Now.Month <= zDate.Month)
                                retVal.Add(zDate);
                        }
                        else
                            retVal.Add(zDate);
                }
                reader.Close();
                SQLArrCon.Close();
            }
            catch (Exception ex)
            {
                SQLArrCon.Close();
                throw new Exception("Could not load the Dates", ex);
            }
            return retVal;
        }
        public static Enums.RateTypeConsts GetRateType(int pProductID, int pRateNameID, DateTime pDdate)
        {
            int zProductTypeID = -1;
            bool zIsAccom = SdhProducts.IsAccommodation(pProductID);
            // Sliding is the default. For a non-accommodation product, perUnit is used when rates
            // exist but none match the product.
            Enums.RateTypeConsts zRetval = Enums.RateTypeConsts.Sliding;
            SdhMonthRates zMonthRates = null;
            if (zIsAccom)
            {
                // Accommodation is priced by room type. Other products are priced by their own
                // product ID.
                zProductTypeID = SdhProducts.GetProductTypeID(pProductID);
                zMonthRates = new SdhMonthRates(pDdate.Month, pDdate.Year, pRateNameID, -1, zProductTypeID);
            }
            else
            {
                zMonthRates = new SdhMonthRates(pDdate.Month, pDdate.Year, pRateNameID, pProductID, -1);
            }
            if (zMonthRates != null && zMonthRates.mRateVals != null && zMonthRates.mRateVals.Count > 0)
            {
                for (int i = 0; i < zMonthRates.mRateVals.Count; i++)
                {
                    if (zIsAccom)
                    {
                        if (zMonthRates.mRateVals[i].mProductTypeID > 0 &&
                           zMonthRates.mRateVals[i].mProductTypeID == zProductTypeID)
                        {
                            zRetval = (Enums.RateTypeConsts)zMonthRates.mRateVals[i].mRateType;
                            break;
                        }
                    }
                    else
                    {
                        zRetval = Enums.RateTypeConsts.perUnit;
                        if (zMonthRates.mRateVals[i].mProductID > 0 &&
                            zMonthRates.mRateVals[i].mProductID == pProductID)
                        {
                            zRetval = (Enums.RateTypeConsts)zMonthRates.mRateVals[i].mRateType;
                            break;
                        }
                    }
                }
            }
            return zRetval;
        }
        public static void getPrice(int rateNameID, int pProductID, DateTime effectiveDate,
                                out decimal pSinglePrice, out decimal pSharingPrice, out decimal pExtraAdultPrice, out decimal pPerAdultPrice,
                                out decimal pChild1Price, out decimal pChild2Price, out decimal pChild3Price, out decimal pUnitPrice, out int pRateType)
        {
            pSinglePrice = pSharingPrice = pExtraAdultPrice = pPerAdultPrice = pChild1Price = pChild2Price = pChild3Price = pUnitPrice = 0;
            pRateType = (int)Enums.RateTypeConsts.Sliding;
            // Only products with a room type are priced. Everything else returns zeros and the
            // sliding rate type.
            if (pProductID <= 0)
                return;
            int zProductTypeID = SdhProducts.GetProductTypeID(pProductID);
            if (zProductTypeID <= 0)
                return;
            SdhMonthRates zRates = new SdhMonthRates(effectiveDate.Month, effectiveDate.Year, rateNameID);
            if (zRates == null)
                return;
            if (zRates.mRateVals == null)
                return;
            if (zRates.mRateVals.Count <= 0)
                return;
            for (int i = 0; i < zRates.mRateVals.Count; i++)
            {
                // The first entry for the room type in the effective month is used.
                if (zRates.mRateVals[i].mMonth == effectiveDate.Month && zRates.mRateVals[i].mYear == effectiveDate.Year &&
                    zRates.mRateVals[i].mProductTypeID == zProductTypeID)
                {
                    pRateType = zRates.mRateVals[i].mRateType;
                    getRateAmount(effectiveDate, zRates.mRateVals[i], out pSinglePrice, out pSharingPrice, out pExtraAdultPrice, out pPerAdultPrice,
                        out pChild1Price, out pChild2Price, out pChild3Price, out pUnitPrice);
                    break;
                }
            }
        }
        private static void getRateAmount(DateTime effectiveDate, kRateVals rateInfo,
                                    out decimal pSinglePrice, out decimal pSharingPrice, out decimal pExtraAdultPrice, out decimal pPerAdultPrice,
                                    out decimal pChild1Price, out decimal pChild2Price, out decimal pChild3Price, out decimal pUnitPrice)
        {
            pSinglePrice = pSharingPrice = pExtraAdultPrice = pPerAdultPrice = pChild1Price = pChild2Price = pChild3Price = pUnitPrice = 0;
            if (rateInfo.mRateType == (int)Enums.RateTypeConsts.Sliding)
            {
                // Days index from zero, so day 31 reads position 30. Each rate type fills only its
                // own outputs and leaves the rest at 0.
                pSinglePrice = rateInfo.mAdult1[effectiveDate.Day - 1];
                pSharingPrice = rateInfo.mAdult2[effectiveDate.Day - 1];
                pExtraAdultPrice = rateInfo.mAdult3[effectiveDate.Day - 1];
                pChild1Price = rateInfo.mChild1[effectiveDate.Day - 1];
                pChild2Price = rateInfo.mChild2[effectiveDate.Day - 1];
                pChild3Price = rateInfo.mChild3[effectiveDate.Day - 1];
            }
            else if (rateInfo.mRateType == (int)Enums.RateTypeConsts.perPerson)
            {
                pPerAdultPrice = rateInfo.mAdultpp[effectiveDate.Day - 1];
                pChild1Price = rateInfo.mChild1pp[effectiveDate.Day - 1];
                pChild2Price = rateInfo.mChild2pp[effectiveDate.Day - 1];
                pChild3Price = rateInfo.mChild3pp[effectiveDate.Day - 1];
            }
            else if (rateInfo.mRateType == (int)Enums.RateTypeConsts.perUnit)
                pUnitPrice = rateInfo.mUnit[effectiveDate.Day - 1];
        }
        public bool RemoveMonthRates(int pProductID, int pProductTypeID, int pRateNameID, int pActiveUserID = -1)
        {
            if ((pProductID <= 0 && pProductTypeID <= 0) || pRateNameID <= 0)
                return false;
            bool retVal = false;
            try
            {
                string zSQL = "DELETE FROM SdMonthRates WHERE RateNameID = " + pRateNameID.ToString();
                // A product ID takes precedence. Rows are deleted for every month of this rate
                // name.
                if (pProductID > 0)
                    zSQL += " AND ProductID = " + pProductID.ToString();
                else if (pProductTypeID > 0)
                    zSQL += " AND ProductTypeID = " + pProductTypeID.ToString();

                using (SqlConnection sqlConnect = SBase.Utils.newConnection())
                {
                    using (SqlCommand sqlCommand = new SqlCommand(zSQL, sqlConnect))
                    {
                        sqlConnect.Open();
                        retVal = (sqlCommand.ExecuteNonQuery() > 0);
                    }
                }
                // Child rates are only cleaned up when rows were actually deleted. Errors are
                // logged, and false is returned.
                if (retVal)
                {
                    RoomRateWizard.RemoveFromChildMonthRates(pProductTypeID, pRateNameID);
                }
            }
            catch (Exception ex
                   )
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
            }
            // The log runs on a background thread after the delete. It records this instance's
            // rate name ID, not pRateNameID.
            if (retVal && pActiveUserID > 0)
            {                
                System.Threading.Thread pThread;
                System.Threading.ThreadStart ts = new System.Threading.ThreadStart(() =>
                {
                    string ratename = SdhRateNames.GetRateName(pRateNameID);
                    string sProductname = "";
                    if (pProductID > 0)
                    {
                        sProductname = SdhProducts.GetProductName(pProductID);
                    }
                    else if (pProductTypeID > 0)
                    {
                        sProductname = SdhProductTypes.getName(pProductTypeID);                        
                    }
                    SdlActivityLog.AddActivity("User deleted " + sProductname + " from rate (" + ratename + ")", Enums.ActivityCategory.Rates, mRateNameID, pActiveUserID);
                });
                pThread = new System.Threading.Thread(ts) { IsBackground = true, Priority = System.Threading.ThreadPriority.BelowNormal };
                pThread.Start();
            }
            return retVal;
        }
        internal bool MayChargePackageExtra(int pAccomProdID, int pChargeExtrasOn)
        {
            // Only package rates may charge extras. 0 always charges, 1 charges only for
            // accommodation products, 2 charges only for conference products, and any other value
            // never charges.
            if (!mIsPackage)  //not a package
                return false;
            switch (pChargeExtrasOn)
            {
                case 0:
                    return true;
                case 1:
                    if (pAccomProdID > 0)
                        return BelraBex.SdhProducts.IsAccommodation(pAccomProdID);
                    break;
                case 2:
                    if (pAccomProdID > 0)
                        return BelraBex.SdhProducts.IsConference(pAccomProdID);
                    break;
            }
            return false;
        }
        public static List<Structs.RoomRateInfo> GetRoomRateInfo(List<int> pRateNameIDs)
        {
            List<Structs.RoomRateInfo> zRoomRateInfo = new List<Structs.RoomRateInfo>();
            try
            {
                string zSQL = "SELECT ProductTypeID, RateNameID FROM SdMonthRates (NOLOCK) " +
                              "WHERE ((YearVal > YEAR(GETDATE())) OR ((YearVal = YEAR(GETDATE())) AND (MonthVal > MONTH(GETDATE()))))";
                // Without rate name IDs, every rate name is included.
                if (!BelraBex.SdlCache.ListIsNullOrEmpty(pRateNameIDs))
                {
                    zSQL += " AND RateNameID in (";
                    for (int i = 0; i < pRateNameIDs.Count; i++)
                    {
                        if (i > 0)
                            zSQL += " , ";
                        zSQL += pRateNameIDs[i].ToString();
                    }
                    zSQL += ")";
                }
                zSQL += " GROUP BY SdMonthRates.ProductTypeID, SdMonthRates.RateNameID";

                using (SqlConnection SQLConn = SBase.Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(zSQL, SQLConn))
                    {
                        SQLConn.Open();
                        using (var rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                if (SBase.Utils.SQLGetId(rdr, 0) > 0)
                                {
                                    Structs.RoomRateInfo zVal = new Structs.RoomRateInfo();
                                    zVal.ProductTypeID = SBase.Utils.SQLGetId(rdr, 0);
                                    zVal.RateNameID = SBase.Utils.SQLGetId(rdr, 1);
                                    zRoomRateInfo.Add(zVal);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
            }
            return zRoomRateInfo;
        }
        public static List<Structs.RateDisplayDetails> GetRateDisplayDetails(int pRateNameID, int pProductTypeID, DateTime pStartDate, DateTime pEndDate)
        {
            List<Structs.RateDisplayDetails> zRatesLst = new List<Structs.RateDisplayDetails>();

            try
            {
                // Counts days between the dates, excluding the end date, and returns at least one
                // day when the end is on or before the start.
                int zCount = (pEndDate - pStartDate).Days;
                if(zCount <= 0)
                {
                    zCount = 1;
                }
                // Starts one below the zero-based day because it is incremented before first use.
                // For example, a start on day 5 reads index 4 first.
                int zRelativeStartDate = pStartDate.Day - 2;
                SdhMonthRates zRates = new SdhMonthRates(pStartDate.Month,pStartDate.Year, pRateNameID);
                for (int i = 0; i < zCount; i++)
                {
                    zRelativeStartDate++;
                    
                    Structs.RateDisplayDetails zValues = new Structs.RateDisplayDetails();
                    zValues.Date = pStartDate.AddDays(i);
                    if (zRates == null)
                    {
                        zRatesLst.Add(zValues);
                        continue;
                    }
                    // When nothing is loaded or the walk crosses into a new month, the rates are
                    // reloaded and the index restarts at 0, which is day 1.
                    if(zRates.mRateVals == null || zRates.mRateVals[0].mMonth != pStartDate.AddDays(i).Month || zRates.mRateVals[0].mYear != pStartDate.AddDays(i).Year)
                    {
                        if (!zRates.Load(pRateNameID, pStartDate.AddDays(i).Month, pStartDate.AddDays(i).Year))
                        {
                            zRatesLst.Add(zValues);
                            continue;
                        }
                        else
                        {
                            if (zRates == null || zRates.mRateVals == null)
                            {
                                zRatesLst.Add(zValues);
                                continue;
                            }
                            zRelativeStartDate = 0;
                        }
                    }
                    
                    // Only the first entry for the room type is used. An unknown rate type leaves
                    // the day's values at 0.
                    for (int j = 0; j < zRates.mRateVals.Count; j++)
                    {
                        if(zRates.mRateVals[j].mProductTypeID == pProductTypeID)
                        {
                            SdhMonthRates.kRateVals zloadedRates = zRates.mRateVals[j];
                            if (zloadedRates.mRateType == (int)Enums.RateTypeConsts.Sliding)
                            {
                                zValues.RateType = Enums.RateTypeConsts.Sliding;
                                zValues.Adult1 = zloadedRates.mAdult1[zRelativeStartDate];
                                zValues.Adult2 = zloadedRates.mAdult2[zRelativeStartDate];
                                zValues.Adult3 = zloadedRates.mAdult3[zRelativeStartDate];
                                zValues.Adult4 = zloadedRates.mAdult4[zRelativeStartDate];
                                zValues.Adult5 = zloadedRates.mAdult5[zRelativeStartDate];
                                zValues.Adult6 = zloadedRates.mAdult6[zRelativeStartDate];
                                zValues.Adult7 = zloadedRates.mAdult7[zRelativeStartDate];
                                zValues.Adult8 = zloadedRates.mAdult8[zRelativeStartDate];
                                zValues.Adult9p = zloadedRates.mAdult9p[zRelativeStartDate];
                                zValues.Child1 = zloadedRates.mChild1[zRelativeStartDate];
                                zValues.Child2 = zloadedRates.mChild2[zRelativeStartDate];
                                zValues.Child3 = zloadedRates.mChild3[zRelativeStartDate];
                                break;
                            }
                            else if (zloadedRates.mRateType == (int)Enums.RateTypeConsts.perPerson)
                            {
                                zValues.RateType = Enums.RateTypeConsts.perPerson;
                                zValues.Adultpp = zloadedRates.mAdultpp[zRelativeStartDate];
                                zValues.Child1pp = zloadedRates.mChild1pp[zRelativeStartDate];
                                zValues.Child2pp = zloadedRates.mChild2pp[zRelativeStartDate];
                                zValues.Child3pp = zloadedRates.mChild3pp[zRelativeStartDate];
                                break;
                            }
                            else if (zloadedRates.mRateType == (int)Enums.RateTypeConsts.perUnit)
                            {
                                zValues.RateType = Enums.RateTypeConsts.perUnit;
                                zValues.Unit = zloadedRates.mUnit[zRelativeStartDate];
                                break;
                            }
                            else
                                break;
                        }
                    }
                    zRatesLst.Add(zValues);
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
            }

            return zRatesLst;
        }
        public static Structs.ResponseStruct CopyToOtherMonths(DateTime pFromDate, DateTime pStartDate, int pMonths, bool pRetainPattern, int pRateNameID, int pActiveUserID)
        {
            Structs.ResponseStruct zResult = new Structs.ResponseStruct();
            zResult.ID = pRateNameID;
            zResult.Result = false;
            zResult.CaptionText = "";
            zResult.MessageText = "";
            String zMessageText = "";
            bool zRetVal = false;
            int zFromDaysInMonth = 0;
            int zToDaysInMonth = 0;
            int zFromIndex = 0;
            int zToIndex = 0;

            DateTime zDate = pStartDate;
            SdhMonthRates zExistingMonthRate = new SdhMonthRates(pFromDate.Month, pFromDate.Year, pRateNameID);
            // An empty source is reported with a not-found message, as CopyFromOtherMonth does.
            if (zExistingMonthRate.mRateVals == null)
            {
                if (zExistingMonthRate.IsPackage)
                    zResult.MessageText = SBase.SdlResources.getValue("strPackNotFound");
                else
                    zResult.MessageText = SBase.SdlResources.getValue("strRateNotFound");
                return zResult;
            }
            SdhMonthRates zMonthRate = new SdhMonthRates(pFromDate.Month, pFromDate.Year, pRateNameID);
            for (int i = 0; i < pMonths; i++)
            {
                for (int j = 0; j < zExistingMonthRate.mRateVals.Count; j++)
                {
                    // kRateVals is a class, so these edits change the loaded entries in place.
                    // Each later month starts from the previous month's already-edited values.
                    kRateVals ratesToCopy = zExistingMonthRate.mRateVals[j];
                    ratesToCopy.mMonth = zDate.Month;
                    ratesToCopy.mYear = zDate.Year;
                    zFromDaysInMonth = DateTime.DaysInMonth(pFromDate.Year, pFromDate.Month);
                    zToDaysInMonth = DateTime.DaysInMonth(zDate.Year, zDate.Month);
                    // When the target month is longer, its extra days copy the source's last day.
                    // For example, copying 28 days into 31 fills indices 30, 29 and 28 from index
                    // 27.
                    if (zFromDaysInMonth < zToDaysInMonth)
                    {
                         int zDaysDiff = zToDaysInMonth - zFromDaysInMonth;
                        for (int k = 1; k <= zDaysDiff; k++)
                        {
                            zFromIndex = zFromDaysInMonth - 1;
                            zToIndex = zToDaysInMonth - k;
                            ratesToCopy.mQuantity[zToIndex] = ratesToCopy.mQuantity[zFromIndex];
                            ratesToCopy.mAdult1[zToIndex] = ratesToCopy.mAdult1[zFromIndex];
                            ratesToCopy.mAdult2[zToIndex] = ratesToCopy.mAdult2[zFromIndex];
                            ratesToCopy.mAdult3[zToIndex] = ratesToCopy.mAdult3[zFromIndex];
                            ratesToCopy.mAdult4[zToIndex] = ratesToCopy.mAdult4[zFromIndex];
                            ratesToCopy.mAdult5[zToIndex] = ratesToCopy.mAdult5[zFromIndex];
                            ratesToCopy.mAdult6[zToIndex] = ratesToCopy.mAdult6[zFromIndex];
                            ratesToCopy.mAdult7[zToIndex] = ratesToCopy.mAdult7[zFromIndex];
                            ratesToCopy.mAdult8[zToIndex] = ratesToCopy.mAdult8[zFromIndex];
                            ratesToCopy.mAdult9p[zToIndex] = ratesToCopy.mAdult9p[zFromIndex];
                            ratesToCopy.mChild1[zToIndex] = ratesToCopy.mChild1[zFromIndex];
                            ratesToCopy.mChild2[zToIndex] = ratesToCopy.mChild2[zFromIndex];
                            ratesToCopy.mChild3[zToIndex] = ratesToCopy.mChild3[zFromIndex];
                            ratesToCopy.mUnit[zToIndex] = ratesToCopy.mUnit[zFromIndex];
                            ratesToCopy.mAdultpp[zToIndex] = ratesToCopy.mAdultpp[zFromIndex];
                            ratesToCopy.mChild1pp[zToIndex] = ratesToCopy.mChild1pp[zFromIndex];
                            ratesToCopy.mChild2pp[zToIndex] = ratesToCopy.mChild2pp[zFromIndex];
                            ratesToCopy.mChild3pp[zToIndex] = ratesToCopy.mChild3pp[zFromIndex];

                        }
                    }
                    zExistingMonthRate.mRateVals[j] = ratesToCopy;
                    // A second copy of the source month stays unedited, so the weekday pattern is
                    // read from the original values.
                    if (pRetainPattern)
                        linkDays(zExistingMonthRate.mRateVals[j], zMonthRate);
                }
                // Success is reported if any month saved, even when others failed.
                if (RoomRateWizard.SavePeriod(zExistingMonthRate, zExistingMonthRate.IsPackage))
                    zRetVal = true;
                zDate = zDate.AddMonths(1);
            }
            if (zRetVal)
            {
                if (zExistingMonthRate.IsPackage)
                    zMessageText = SBase.SdlResources.getValue("strPackCopied");
                else
                    zMessageText = SBase.SdlResources.getValue("strRateCopied");
                // The activity log is written on a low-priority background thread, so the caller
                // does not wait for it and logging errors do not reach the caller.
                System.Threading.Thread pThread;
                System.Threading.ThreadStart ts = new System.Threading.ThreadStart(() =>
                {
                    SdhRateName zRatename = SdhRateNames.LoadRateName(pRateNameID);
                    string logMessage = "User selected to copy rates from " + new DateTime(pFromDate.Year, pFromDate.Month, 1).ToString("MMM yyyy");
                    if (pMonths == 1)
                        logMessage += " to " + pStartDate.ToString("MMM yyyy");
                    else if (pMonths > 1)
                        logMessage += " to date range " + pStartDate.ToString("MMM yyyy") +
                            " to " + (pStartDate.AddMonths(pMonths - 1)).ToString("MMM yyyy");
                    logMessage += " for all room types" + ((zRatename.ProductIDs.Count > 0) ? " and products" : "") + ".";
                    SdlActivityLog.AddActivity(logMessage, Enums.ActivityCategory.Rates, pRateNameID, pActiveUserID);
                });
                pThread = new System.Threading.Thread(ts) { IsBackground = true, Priority = System.Threading.ThreadPriority.BelowNormal };
                pThread.Start();
            }
            return new Structs.ResponseStruct()
            {
                ID = pRateNameID,
                Result = zRetVal,
                CaptionText = "",
                MessageText = zMessageText
            };
        }
        private static void linkDays(kRateVals newRate, SdhMonthRates oldMonthRate)
        {
            bool zfound = false;
            kRateVals zOldRates = new kRateVals();
            DateTime zOldDate;
            DateTime zNewDate;
            if (oldMonthRate.mRateVals == null)
                oldMonthRate.Load(newRate.mRateNameID, zOldRates.mMonth, zOldRates.mYear);
            if (oldMonthRate != null)
            {
                // Finds the source entry with the same room type, or the same product, as the
                // entry being filled.
                for (int i = 0; i < oldMonthRate.mRateVals.Count; i++)
                {
                    if (newRate.mProductTypeID > 0 && newRate.mProductID <= 0)
                    {
                        if (newRate.mProductTypeID != oldMonthRate.mRateVals[i].mProductTypeID)
                            continue;
                        zOldRates = oldMonthRate.mRateVals[i];
                        zfound = true;
                        break;
                    }
                    else if (newRate.mProductTypeID <= 0 && newRate.mProductID > 0)
                    {
                        if (newRate.mProductID != oldMonthRate.mRateVals[i].mProductID)
                            continue;
                        zOldRates = oldMonthRate.mRateVals[i];
                        zfound = true;
                        break;
                    }
                    // Reached only when the entry is neither type-only nor product-only. In that
                    // case nothing is linked.
                    return;//unknown 
                }
            }
            if (!zfound)
                return;
            // The source month's first seven days contain each weekday exactly once. Every target
            // day takes the values of the source day with the same weekday.
            for (int i = 0; i < 7; i++)
            {
                zOldDate = new DateTime(zOldRates.mYear, zOldRates.mMonth, i + 1);//i gets you a sunday to saturday week
                for (int j = 0; j < 31; j++)
                {
                    // Stops at the target month's real length, so days past it keep their values.
                    if ((j + 1) > DateTime.DaysInMonth(newRate.mYear, newRate.mMonth))
                        break;
                    zNewDate = new DateTime(newRate.mYear, newRate.mMonth, j + 1);
                    if (zOldDate.DayOfWeek == zNewDate.DayOfWeek)
                    {
                        newRate.mQuantity[j] = zOldRates.mQuantity[i];
                        newRate.mAdult1[j] = zOldRates.mAdult1[i];
                        newRate.mAdult2[j] = zOldRates.mAdult2[i];
                        newRate.mAdult3[j] = zOldRates.mAdult3[i];
                        newRate.mAdult4[j] = zOldRates.mAdult4[i];
                        newRate.mAdult5[j] = zOldRates.mAdult5[i];
                        newRate.mAdult6[j] = zOldRates.mAdult6[i];
                        newRate.mAdult7[j] = zOldRates.mAdult7[i];
                        newRate.mAdult8[j] = zOldRates.mAdult8[i];
                        newRate.mAdult9p[j] = zOldRates.mAdult9p[i];
                        newRate.mChild1[j] = zOldRates.mChild1[i];
                        newRate.mChild2[j] = zOldRates.mChild2[i];
                        newRate.mChild3[j] = zOldRates.mChild3[i];
                        newRate.mUnit[j] = zOldRates.mUnit[i];
                        newRate.mAdultpp[j] = zOldRates.mAdultpp[i];
                        newRate.mChild1pp[j] = zOldRates.mChild1pp[i];
                        newRate.mChild2pp[j] = zOldRates.mChild2pp[i];
                        newRate.mChild3pp[j] = zOldRates.mChild3pp[i];
                    }
                }
            }
        }
        public static Structs.ResponseStruct CopyFromOtherMonth(DateTime pRatesDate, DateTime pFromDate, bool pRetainPattern, int pRateNameID, int pActiveUserID)
        {
            Structs.ResponseStruct zResult = new Structs.ResponseStruct();
            zResult.ID = pRateNameID;
            zResult.Result = false;
            zResult.CaptionText = "";
            zResult.MessageText = "";
            String zMessageText = "";
            bool zRetVal = false;
            int zFromDaysInMonth = 0;
            int zToDaysInMonth = 0;
            int zFromIndex = 0;
            int zToIndex = 0;

            // Works like CopyToOtherMonths for a single target month, and an empty source is
            // likewise reported with a not-found message.
            SdhMonthRates zExistingMonthRate = new SdhMonthRates(pFromDate.Month, pFromDate.Year, pRateNameID);
            if (zExistingMonthRate.mRateVals != null)
            {
                SdhMonthRates zMonthRate = new SdhMonthRates(pFromDate.Month, pFromDate.Year, pRateNameID);
                for (int i = 0; i < zExistingMonthRate.mRateVals.Count; i++)
                {
                    kRateVals ratesToCopy = zExistingMonthRate.mRateVals[i];
                    ratesToCopy.mMonth = pRatesDate.Month;
                    ratesToCopy.mYear = pRatesDate.Year;
                    zToDaysInMonth = DateTime.DaysInMonth(pRatesDate.Year, pRatesDate.Month);
                    zFromDaysInMonth = DateTime.DaysInMonth(pFromDate.Year, pFromDate.Month);
                    if (zFromDaysInMonth < zToDaysInMonth)
                    {
                        int zDaysDiff = zToDaysInMonth - zFromDaysInMonth;
                        for (int j = 1; j <= zDaysDiff; j++)
                        {
                            zFromIndex = zFromDaysInMonth - 1;
                            zToIndex = zToDaysInMonth - j;
                            ratesToCopy.mQuantity[zToIndex] = ratesToCopy.mQuantity[zFromIndex];
                            ratesToCopy.mAdult1[zToIndex] = ratesToCopy.mAdult1[zFromIndex];
                            ratesToCopy.mAdult2[zToIndex] = ratesToCopy.mAdult2[zFromIndex];
                            ratesToCopy.mAdult3[zToIndex] = ratesToCopy.mAdult3[zFromIndex];
                            ratesToCopy.mAdult4[zToIndex] = ratesToCopy.mAdult4[zFromIndex];
                            ratesToCopy.mAdult5[zToIndex] = ratesToCopy.mAdult5[zFromIndex];
                            ratesToCopy.mAdult6[zToIndex] = ratesToCopy.mAdult6[zFromIndex];
                            ratesToCopy.mAdult7[zToIndex] = ratesToCopy.mAdult7[zFromIndex];
                            ratesToCopy.mAdult8[zToIndex] = ratesToCopy.mAdult8[zFromIndex];
                            ratesToCopy.mAdult9p[zToIndex] = ratesToCopy.mAdult9p[zFromIndex];
                            ratesToCopy.mChild1[zToIndex] = ratesToCopy.mChild1[zFromIndex];
                            ratesToCopy.mChild2[zToIndex] = ratesToCopy.mChild2[zFromIndex];
                            ratesToCopy.mChild3[zToIndex] = ratesToCopy.mChild3[zFromIndex];
                            ratesToCopy.mUnit[zToIndex] = ratesToCopy.mUnit[zFromIndex];
                            ratesToCopy.mAdultpp[zToIndex] = ratesToCopy.mAdultpp[zFromIndex];
                            ratesToCopy.mChild1pp[zToIndex] = ratesToCopy.mChild1pp[zFromIndex];
                            ratesToCopy.mChild2pp[zToIndex] = ratesToCopy.mChild2pp[zFromIndex];
                            ratesToCopy.mChild3pp[zToIndex] = ratesToCopy.mChild3pp[zFromIndex];

                        }
                    }
                    zExistingMonthRate.mRateVals[i] = ratesToCopy;
                    if (pRetainPattern)
                        linkDays(zExistingMonthRate.mRateVals[i], zMonthRate);
                }
                // The success message is set even when SavePeriod returns false. Only Result
                // reflects the save.
                if (RoomRateWizard.SavePeriod(zExistingMonthRate, zExistingMonthRate.IsPackage))
                    zRetVal = true;
                if (zExistingMonthRate.IsPackage)
                    zMessageText = SBase.SdlResources.getValue("strPackageImp");
                else
                    zMessageText = SBase.SdlResources.getValue("strRateImp");
                
                System.Threading.Thread pThread;
                System.Threading.ThreadStart ts = new System.Threading.ThreadStart(() =>
                {
                    SdlActivityLog.AddActivity(
                        "User selected to copy rates from " + new DateTime(pFromDate.Year, pFromDate.Month, 1).ToString("MMM yyyy") +
                        " to " + new DateTime(pRatesDate.Year, pRatesDate.Month, 1).ToString("MMM yyyy")
                        , Enums.ActivityCategory.Rates, pRateNameID, pActiveUserID);
                });
                pThread = new System.Threading.Thread(ts) { IsBackground = true, Priority = System.Threading.ThreadPriority.BelowNormal };
                pThread.Start();
            }
            else
            {
                if (zExistingMonthRate.IsPackage)
                    zMessageText = SBase.SdlResources.getValue("strPackNotFound");
                else
                    zMessageText = SBase.SdlResources.getValue("strRateNotFound");
            }
            return new Structs.ResponseStruct()
            {
                ID = pRateNameID,
                Result = zRetVal,
                CaptionText = "",
                MessageText = zMessageText
            };
        }
        public static void CheckForEmptyRates(ref SdhMonthRates pMonthRate, int pRateNameID, int pMonth, int pYear)        
        {
            SdhRateName zRateName = null;
            // An empty month is seeded with one sliding entry for each room type and one unit
            // entry for each product of the rate name. Each entry is then stamped with the
            // requested rate name and month.
            if (pMonthRate.mRateVals == null || pMonthRate.mRateVals.Count == 0)
            {
                zRateName = SdhRateNames.LoadRateName(pRateNameID);
                for (int j = 0; j < zRateName.ProductTypeIDs.Count; j++)
                    SdlCache.AddProductTypeMonthRates(ref pMonthRate, zRateName.ProductTypeIDs[j], (int)Enums.RateTypeConsts.Sliding);
                for (int j = 0; j < zRateName.ProductIDs.Count; j++)
                    SdlCache.AddProductMonthRates(ref pMonthRate, zRateName.ProductIDs[j], (int)Enums.RateTypeConsts.perUnit);
                foreach (var item in pMonthRate.mRateVals)
                {
                    item.mRateNameID = pRateNameID;
                    item.mMonth = pMonth;
                    item.mYear = pYear;
                }
            }
            // Sorting by descending product type puts room-type rows ahead of product rows, which
            // have no product type.
            if (pMonthRate.IsPackage || (zRateName != null && zRateName.ProductIDs.Count > 0))//order is probably not required since we are already pulling from the database sorted, as a check here I'm sorting it computationally inlt apparent necessary order
                pMonthRate.mRateVals = pMonthRate.mRateVals.OrderByDescending(r => r.mProductTypeID).ToList();
        }
        public static List<Object> CheckYearForMonthRates(int pRateNameID, int pYear)
        {
            List<object> retval = new List<object>();
            for (int i = 0; i < 12; i++)
            {

                int zMonth = i + 1;
                bool zIsEmpty = !(HasEntry(pRateNameID, pYear, zMonth));
                string zMonthTitle = (new DateTime(pYear, zMonth, 1)).ToString("MMMM");
                // Each of the 12 months pairs its name with true when that month has no rows.
                retval.Add(new Tuple<string, bool>(zMonthTitle, zIsEmpty));
            }
            return retval;
        }
        private static bool HasEntry(int pRateNameID, int pYear, int pMonth)
        {
            bool retVal = false;
            try
            {
                string zSQL = "SELECT COUNT(MonthRateID) FROM SdMonthRates WHERE RateNameID=" +
                              pRateNameID.ToString() + " AND YearVal=" + pYear.ToString() + " AND MonthVal=" + pMonth.ToString();
                using (SqlConnection SQLArrCon = SBase.Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(zSQL, SQLArrCon))
                    {
                        SQLArrCon.Open();
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // A failed count is logged and treated as no entry.
                                retVal = (SBase.Utils.SQLGetId(reader, 0) > 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
            }
            return retVal;
        }
    }
}
