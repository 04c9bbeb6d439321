using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using LANREVO;
using SdlDB = JalvaVel.SdlDB;

namespace ShCRSInterface
{
    public partial class ShCRSInterface
    {
        /// <summary>
        /// Takes the venue's rates that were changed on the central system (a serialized
        /// LANREVO.SdhRate of month rate rows) into the property's month rates, one rate and month
        /// at a time, and marks each month as taken on the central system once it is saved.
        /// </summary>
        private void downloadRates(SdlVenueInfo pActiveVenue)
        {
            try
            {
                byte[] data = null;
                if (!SdlDB.PMS2WEB.GetCRSRates(pActiveVenue.VenueID, ref data) || data == null || data.Length == 0)
                    return;

                this.writeLog("Downloading Rates" + this.getDataUsed(data.Length), null);

                this.memStream = new MemoryStream(data);
                this.binFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                SdhRate crsRates = (SdhRate)this.binFormatter.Deserialize(this.memStream);
                this.memStream.Close();

                if (crsRates.mRateVals == null)
                    return;

                foreach (SdhRate.RateValues[] month in groupByRateMonth(crsRates.mRateVals))
                {
                    SdhRate.RateValues first = month[0];
                    SdhMonthRates monthRates = new SdhMonthRates();
                    SdlDB.DBServer.LoadMonthRates(ref monthRates, first.mRateNameID, first.mMonth, first.mYear);
                    foreach (SdhRate.RateValues rate in month)
                        MergeRate(monthRates, rate);

                    // The whole month of the rate is written again, so rows the central system did
                    // not send stay as they were.
                    if (SdlDB.DBServer.SaveMonthRates(ref monthRates, first.mProductTypeID > 0, -1, false, true)
                        && SdlDB.PMS2WEB.SetRateUpdated(first.mRateNameID, first.mMonth, first.mYear, pActiveVenue.VenueID))
                    {
                        this.writeLog("Downloaded Rate - (" + SdlCache.GetRateName(first.mRateNameID) + " " + first.mMonth.ToString() + "/" + first.mYear.ToString() + ")", null);
                    }
                }
            }
            catch (Exception ex)
            {
                this.writeLog("", ex);
            }
        }

        /// <summary>The central rate rows, one array per rate, month and year, in the order they came.</summary>
        private static List<SdhRate.RateValues[]> groupByRateMonth(SdhRate.RateValues[] pRates)
        {
            List<SdhRate.RateValues[]> months = new List<SdhRate.RateValues[]>();
            List<string> keys = new List<string>();
            List<List<SdhRate.RateValues>> rows = new List<List<SdhRate.RateValues>>();
            foreach (SdhRate.RateValues rate in pRates)
            {
                string key = rate.mRateNameID + "/" + rate.mMonth + "/" + rate.mYear;
                int i = keys.IndexOf(key);
                if (i < 0)
                {
                    keys.Add(key);
                    rows.Add(new List<SdhRate.RateValues>());
                    i = keys.Count - 1;
                }
                rows[i].Add(rate);
            }
            foreach (List<SdhRate.RateValues> month in rows)
                months.Add(month.ToArray());
            return months;
        }

        /// <summary>
        /// Puts one central rate row into the property's month rates: it replaces the row of the
        /// same room type and product, or is added. Single, sharing and extra adult are the
        /// property's prices for one, two and three adults.
        /// </summary>
        public static void MergeRate(SdhMonthRates pMonthRates, SdhRate.RateValues pRate)
        {
            if (pMonthRates.mRateVals == null)
                pMonthRates.mRateVals = new List<SdhMonthRates.kRateVals>();

            SdhMonthRates.kRateVals row = pMonthRates.mRateVals.Find(r => r.mProductTypeID == pRate.mProductTypeID && r.mProductID == pRate.mProductID);
            if (row == null)
            {
                row = new SdhMonthRates.kRateVals();
                pMonthRates.mRateVals.Add(row);
            }

            row.mProductID = pRate.mProductID;
            row.mProductTypeID = pRate.mProductTypeID;
            row.mVenueID = pRate.mVenueID;
            row.mMonth = pRate.mMonth;
            row.mYear = pRate.mYear;
            row.mRateType = pRate.mRateType;
            row.mRateNameID = pRate.mRateNameID;
            row.mIsActive = pRate.mIsActive;
            row.mIsPackage = pRate.mIsPackage;
            row.mQuantity = toList(pRate.mQuantity);
            row.mAdult1 = toList(pRate.mSingle);
            row.mAdult2 = toList(pRate.mSharing);
            row.mAdult3 = toList(pRate.mExtraAdult);
            row.mAdult4 = toList(pRate.mAdult4);
            row.mAdult5 = toList(pRate.mAdult5);
            row.mAdult6 = toList(pRate.mAdult6);
            row.mAdult7 = toList(pRate.mAdult7);
            row.mAdult8 = toList(pRate.mAdult8);
            row.mAdult9p = toList(pRate.mAdult9p);
            row.mChild1 = toList(pRate.mChild1);
            row.mChild2 = toList(pRate.mChild2);
            row.mChild3 = toList(pRate.mChild3);
            row.mUnit = toList(pRate.mUnit);
            row.mAdultpp = toList(pRate.mAdultpp);
            row.mChild1pp = toList(pRate.mChild1pp);
            row.mChild2pp = toList(pRate.mChild2pp);
            row.mChild3pp = toList(pRate.mChild3pp);
        }

        private static List<T> toList<T>(T[] pValues)
        {
            return pValues == null ? new List<T>() : new List<T>(pValues);
        }
    }
}
