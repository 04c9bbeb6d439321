using System;
using System.Collections.Generic;

namespace LANREVO
{
    /// <summary>A rate's nightly prices averaged over a stay.</summary>
    public static class SdhRatePrices
    {
        /// <summary>
        /// Averages the rate's month prices of the product type over the nights from pArrival to
        /// pDeparture (one night when they fall on one day). pPriceMethod is the rate's type
        /// (SdlDB.RateTypeConsts: 0 unit, 1 per adult, 2 sliding); the per-adult price comes back
        /// as pRack, and with it the per-child prices. Nights without prices count as zero; a rate
        /// without prices leaves everything zero and the method at 2.
        /// </summary>
        public static void getAveragePrice(DateTime pArrival, DateTime pDeparture, int pRateNameID, int pVenueID, int pChannelID, int pProductTypeID,
            out decimal pSingle, out decimal pSharing, out decimal pExtraAdult, out decimal pAdult4, out decimal pAdult5, out decimal pAdult6,
            out decimal pAdult7, out decimal pAdult8, out decimal pAdult9, out decimal pRack, out decimal pChild1, out decimal pChild2,
            out decimal pChild3, out decimal pUnit, out int pPriceMethod, bool pFromBookNow, bool pIsCompanyRate, bool pVenueOnlyRates)
        {
            decimal[] lSum = new decimal[14];
            pPriceMethod = (int)SdlDB.RateTypeConsts.Sliding;
            int lNights = Math.Max(1, (pDeparture.Date - pArrival.Date).Days);
            Dictionary<int, SdhRate.RateValues?> lMonths = new Dictionary<int, SdhRate.RateValues?>();
            for (int n = 0; n < lNights; n++)
            {
                DateTime lDay = pArrival.Date.AddDays(n);
                int lKey = lDay.Year * 100 + lDay.Month;
                if (!lMonths.ContainsKey(lKey))
                {
                    SdhRate lRate = new SdhRate();
                    lRate.load(pRateNameID, pVenueID, pChannelID, lDay.Month, lDay.Year, pIsCompanyRate, pFromBookNow, pVenueOnlyRates);
                    SdhRate.RateValues? lFound = null;
                    if (lRate.mRateVals != null)
                        foreach (SdhRate.RateValues v in lRate.mRateVals)
                            if (v.mProductTypeID == pProductTypeID && v.mRateNameID == pRateNameID) { lFound = v; break; }
                    lMonths[lKey] = lFound;
                }
                if (!lMonths[lKey].HasValue)
                    continue;
                SdhRate.RateValues r = lMonths[lKey].Value;
                pPriceMethod = r.mRateType;
                bool lPerAdult = r.mRateType == (int)SdlDB.RateTypeConsts.Adultpp;
                int d = lDay.Day - 1;
                decimal[][] lDays = { r.mSingle, r.mSharing, r.mExtraAdult, r.mAdult4, r.mAdult5, r.mAdult6, r.mAdult7, r.mAdult8, r.mAdult9p, r.mAdultpp,
                    lPerAdult ? r.mChild1pp : r.mChild1, lPerAdult ? r.mChild2pp : r.mChild2, lPerAdult ? r.mChild3pp : r.mChild3, r.mUnit };
                for (int i = 0; i < lDays.Length; i++)
                    if (lDays[i] != null && d < lDays[i].Length)
                        lSum[i] += lDays[i][d];
            }
            for (int i = 0; i < lSum.Length; i++)
                lSum[i] = Math.Round(lSum[i] / lNights, 2);
            pSingle = lSum[0]; pSharing = lSum[1]; pExtraAdult = lSum[2]; pAdult4 = lSum[3]; pAdult5 = lSum[4]; pAdult6 = lSum[5];
            pAdult7 = lSum[6]; pAdult8 = lSum[7]; pAdult9 = lSum[8]; pRack = lSum[9]; pChild1 = lSum[10]; pChild2 = lSum[11]; pChild3 = lSum[12]; pUnit = lSum[13];
        }
    }
}
