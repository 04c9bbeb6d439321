/*
 * Reads, edits, saves and prepares for channel upload the monthly rate rows of the SdMonthRates
 * table, where each row stores one month of per-day prices as comma-separated text lists of 31
 * values per occupancy column. The private static load turns query results into RateValues
 * structs; the loading constructors, the load methods, the getRate overloads, getCRSRates and
 * getPackageExtras each build a WHERE clause and hand it to load, while save writes an instance's
 * mRateVals back by deleting the month and inserting every row again. For upload,
 * bundleRatesPerRateCode joins consecutive months into BundleMessage date ranges and bundleRates
 * splits a range into runs of equal price, both clipped to a per-channel day limit. The
 * setRateUpdated overloads then set per-channel Updated_ flags, which the getRate overloads read
 * as false for rows still to send; further static helpers handle rate codes, MyAllocator update
 * IDs, package extras and reservation transactions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.Xml.Schema;

using Newtonsoft.Json;

namespace LANREVO
{
    /// <summary>
    /// An instance holds one set of month rows in mRateVals, filled by the loading constructors,
    /// load, addProduct, addProductType or getCRSRates, and written back by save; most other
    /// members are static and work on RateValues or BundleMessage values passed in and returned.
    /// </summary>
    [Serializable]
    public class SdhRate
    {

        /// <summary>
        /// Starts empty: mRateNameID -1 means no rate name has been taken from loaded rows, and
        /// mRateVals stays null until rows are added or loaded, which save treats as nothing to
        /// write.
        /// </summary>
        public SdhRate()
        {
            mRateNameID = -1;
            this.mRateVals = null;
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so the clone refers to the same mRateVals array
        /// and, through it, the same day arrays; changing a row's prices through either instance
        /// shows in both, while methods that assign a new array to mRateVals (add, Update, load)
        /// detach only the instance they run on.
        /// </summary>
        public SdhRate Clone()
        {
            return (SdhRate)this.MemberwiseClone();
        }

        /// <summary>
        /// Taken from the first loaded row by the loading constructors.
        /// </summary>
        bool mIsPackage;
        /// <summary>
        /// Rows of the current rate, one per product or product type and month; null means none.
        /// Update filters it, add appends to it, load replaces it and save writes it.
        /// </summary>
        public RateValues[] mRateVals;
        /// <summary>
        /// Rate name of the loaded rows, -1 while nothing is loaded; set from the first row after a
        /// successful load.
        /// </summary>
        int mRateNameID = -1;

        /// <summary>
        /// Loads every row for one rate name, venue, month and year with the book-now channel
        /// filter switched off, so pChannelID has no effect here. A rateNameID of zero or less
        /// skips the database and leaves the instance empty; after a load that found nothing,
        /// mRateVals stays null and mRateNameID -1.
        /// </summary>
        public SdhRate(int pVenueID, int pChannelID, int pMonth, int pYear,int rateNameID)
        {
            this.mRateNameID = -1;
            this.mRateVals = null;

            if (rateNameID > 0)
            {
                // load clears mRateVals first and rethrows database errors wrapped, so a failed
                // query propagates out of the constructor.
                load(rateNameID, pVenueID, pChannelID, pMonth, pYear, false, false);
                if (mRateVals != null)
                {
                    // The rows were filtered on rateNameID, so the first row carries that same
                    // rate name; the package flag is taken from the first row alone.
                    mRateNameID = mRateVals[0].mRateNameID;
                    mIsPackage = mRateVals[0].mIsPackage;
                }
            }
        }

        /// <summary>
        /// Returns the API-shaped prices for one rate name, venue, month and year, or null when
        /// pRateNameID is zero or less or no row matches. The query keeps active, non-package rows
        /// tied to a room type (ProductTypeID set), so per-product rows are left out.
        /// </summary>
        public static APIRateValues[] GetAPIRate(int pVenueID, int pMonth, int pYear, int pRateNameID)
        {
            if (pRateNameID <= 0)
                return null;

            // Only integer IDs and SdlDB.SQLBoolean literals are joined into the clause;
            // APILoadRates appends its own ORDER BY.
            return APILoadRates(" WHERE VenueID=" + pVenueID.ToString() + " AND MonthVal=" + pMonth.ToString() + " AND YearVal=" + pYear.ToString() + " AND RateNameID=" + pRateNameID.ToString() + " AND ProductTypeID IS NOT NULL AND IsActive = " + SdlDB.SQLBoolean(true) + " AND IsPackage = " + SdlDB.SQLBoolean(false));
        }

        /// <summary>
        /// Same as the short constructor, but passes pIsCompanyRate and pFromBookNow through to
        /// load: with pFromBookNow true the rate name must also be one of the rate names assigned
        /// to pChannelID at the venue, so a rate the channel does not offer loads nothing.
        /// </summary>
        public SdhRate(int pVenueID, int pChannelID, int pMonth, int pYear,int rateNameID,bool pIsCompanyRate,bool pFromBookNow)
        {
            this.mRateNameID = -1;
            this.mRateVals = null;

            if (rateNameID > 0)
            {
                load(rateNameID, pVenueID, pChannelID, pMonth, pYear, pIsCompanyRate, pFromBookNow);
                if (mRateVals != null)
                {
                    mRateNameID = mRateVals[0].mRateNameID;
                    mIsPackage = mRateVals[0].mIsPackage;
                }
            }
        }

        /// <summary>
        /// Merges one BundleMessage range into pRateVals as month rows for its product type,
        /// filling the days in range with the message's single prices. A range whose end lies in
        /// another month is split into two rows: starting on day 28 of a 31-day month and ending on
        /// day 3 of the next, the first row gets indexes 27 to 30 and the second indexes 0 to 2.
        /// Only the start month and the end month receive rows.
        /// </summary>
        public static void AddRate(ref RateValues[] pRateVals, BundleMessage pUpdatedRate)
        {
            if (pUpdatedRate.EndDate.Month != pUpdatedRate.StartDate.Month)
            {
                // The new row is a product-type row with ProductID -1; add skips the append when
                // an equal row already exists, and addValues then writes into whichever row is
                // last in the array.
                add(ref pRateVals, -1, pUpdatedRate.ProductTypeID, pUpdatedRate.VenueID, pUpdatedRate.RateNameID, pUpdatedRate.RateType, pUpdatedRate.StartDate.Month, pUpdatedRate.StartDate.Year);
                // start is the zero-based index of the start day; end is the month length, and
                // addValues stops before it, so the last filled index is the final day of the
                // month.
                int start = pUpdatedRate.StartDate.Day - 1;
                int end = DateTime.DaysInMonth(pUpdatedRate.StartDate.Year, pUpdatedRate.StartDate.Month);
                addValues(ref pRateVals, pUpdatedRate, start, end);

                add(ref pRateVals, -1, pUpdatedRate.ProductTypeID, pUpdatedRate.VenueID, pUpdatedRate.RateNameID, pUpdatedRate.RateType, pUpdatedRate.EndDate.Month, pUpdatedRate.EndDate.Year);
                start = 0;
                // The end day itself is included: with EndDate on day 3 the loop fills indexes 0,
                // 1 and 2.
                end = pUpdatedRate.EndDate.Day;
                addValues(ref pRateVals, pUpdatedRate, start, end);
            }
            else
            {
                add(ref pRateVals, -1, pUpdatedRate.ProductTypeID, pUpdatedRate.VenueID, pUpdatedRate.RateNameID, pUpdatedRate.RateType, pUpdatedRate.StartDate.Month, pUpdatedRate.StartDate.Year);
                int start = pUpdatedRate.StartDate.Day - 1;
                // Same month: indexes run from StartDate.Day - 1 to EndDate.Day - 1 inclusive,
                // e.g. days 5 to 9 fill indexes 4 to 8.
                int end = pUpdatedRate.EndDate.Day;
                addValues(ref pRateVals, pUpdatedRate, start, end);
            }
        }

        /// <summary>
        /// Copies the message's single prices into indexes pStart to pEnd - 1 of the last row's
        /// arrays; the Adultpp, child and quantity arrays are not written, so they keep what they
        /// already hold (zeros for a fresh row). pEnd must not exceed 31, the length add gives each
        /// array.
        /// </summary>
        private static void addValues(ref RateValues[] pRateVals, BundleMessage pUpdatedRate, int pStart, int pEnd)
        {
            for (int i = pStart; i < pEnd; i++)
            {
                pRateVals[pRateVals.Length - 1].mUnit[i] = pUpdatedRate.Unit;
                pRateVals[pRateVals.Length - 1].mSingle[i] = pUpdatedRate.Single;
                pRateVals[pRateVals.Length - 1].mSharing[i] = pUpdatedRate.Sharing;
                pRateVals[pRateVals.Length - 1].mExtraAdult[i] = pUpdatedRate.ExtraAdult;
                pRateVals[pRateVals.Length - 1].mAdult4[i] = pUpdatedRate.Adult4;
                pRateVals[pRateVals.Length - 1].mAdult5[i] = pUpdatedRate.Adult5;
                pRateVals[pRateVals.Length - 1].mAdult6[i] = pUpdatedRate.Adult6;
                pRateVals[pRateVals.Length - 1].mAdult7[i] = pUpdatedRate.Adult7;
                pRateVals[pRateVals.Length - 1].mAdult8[i] = pUpdatedRate.Adult8;
                pRateVals[pRateVals.Length - 1].mAdult9p[i] = pUpdatedRate.Adult9p;
            }
        }

        /// <summary>
        /// Appends a product-type row (ProductID -1) for the current calendar month to mRateVals,
        /// unless one with the same type, month, year, venue and rate name is already there.
        /// </summary>
        public void addProductType(int pProdTypeID,int pRateType, int pVenueID, int pRateNameID)
        {
            this.add(-1, pProdTypeID, pVenueID, pRateNameID, pRateType);
        }

        /// <summary>
        /// Appends a per-product row (ProductTypeID -1) for the current month; the duplicate check
        /// then compares product IDs instead of product types.
        /// </summary>
        public void addProduct(int pProdID, int pVenueID, int pRateNameID, int rateType)
        {
            add(pProdID, -1, pVenueID, pRateNameID, rateType);
        }

        /// <summary>
        /// Month and year come from the application clock; Update and save later treat these rows
        /// like loaded ones.
        /// </summary>
        private void add(int pProdID, int pProdTypeID, int pVenueID,int pRateNameID, int pRateType)
        {
            add(ref mRateVals, pProdID, pProdTypeID, pVenueID, pRateNameID, pRateType, DateTime.Now.Month, DateTime.Now.Year);
        }
        /// <summary>
        /// Appends one zero-priced row to pVals unless a matching row exists. A row matches through
        /// its own positive key: rows with ProductID above zero compare ProductID, rows without one
        /// but with a positive ProductTypeID compare ProductTypeID, and both also need the same
        /// month, year, venue and rate name; rows with neither key positive never match. The array
        /// grows by one copied element per call, so building n rows copies about n*(n-1)/2
        /// elements.
        /// </summary>
        private static void add(ref RateValues[] pVals, int pProdID, int pProdTypeID, int pVenueID, int pRateNameID, int pRateType, int pMonth, int pYear)
        {

            if (pVals != null)
            {
                for (int i = 0; i < pVals.Length; i++)
                {
                    if (pVals[i].mProductID > 0)
                    {
                        if (pVals[i].mProductID == pProdID
                            && pVals[i].mMonth == pMonth
                            && pVals[i].mYear == pYear
                            && pVals[i].mVenueID == pVenueID
                            && pVals[i].mRateNameID == pRateNameID)
                            return;
                    }
                    else if (pVals[i].mProductTypeID > 0)
                    {
                        if (pVals[i].mProductTypeID == pProdTypeID
                            && pVals[i].mMonth == pMonth
                            && pVals[i].mYear == pYear
                            && pVals[i].mVenueID == pVenueID
                            && pVals[i].mRateNameID == pRateNameID)
                            return;
                    }
                }
            }
            // A null array starts with one element; otherwise Array.Copy moves the structs into an
            // array one longer, and the caller sees the new array through the ref parameter.
            if (pVals == null)
                pVals = new RateValues[1];
            else
            {
                RateValues[] vals = new RateValues[pVals.Length + 1];
                Array.Copy(pVals, vals, pVals.Length);
                pVals = vals;
            }

            if (pVals != null)
            {
                // MonthRateID -1 marks a row not yet stored; save replaces it with the ID its
                // INSERT returns. Each occupancy, unit and per-person array gets 31 slots, one per
                // possible day whatever the month length, with index 0 for day 1.
                pVals[pVals.Length - 1].mMonthRateID = -1;
                pVals[pVals.Length - 1].mProductID = pProdID;
                pVals[pVals.Length - 1].mProductTypeID = pProdTypeID;
                pVals[pVals.Length - 1].mVenueID = pVenueID;
                pVals[pVals.Length - 1].mMonth = pMonth;
                pVals[pVals.Length - 1].mYear = pYear;
                pVals[pVals.Length - 1].mRateType = pRateType;
                pVals[pVals.Length - 1].mRateNameID = pRateNameID;  
                // New rows start active and not a package; load overwrites both from the database
                // row.
                pVals[pVals.Length - 1].mIsActive = true;
                pVals[pVals.Length - 1].mIsPackage = false;
                pVals[pVals.Length - 1].mQuantity = new int[31];
                pVals[pVals.Length - 1].mSingle = new decimal[31];
                pVals[pVals.Length - 1].mSharing = new decimal[31];
                pVals[pVals.Length - 1].mExtraAdult = new decimal[31];
                pVals[pVals.Length - 1].mAdult4 = new decimal[31];
                pVals[pVals.Length - 1].mAdult5 = new decimal[31];
                pVals[pVals.Length - 1].mAdult6 = new decimal[31];
                pVals[pVals.Length - 1].mAdult7 = new decimal[31];
                pVals[pVals.Length - 1].mAdult8 = new decimal[31];
                pVals[pVals.Length - 1].mAdult9p = new decimal[31];
                pVals[pVals.Length - 1].mChild1 = new decimal[31];
                pVals[pVals.Length - 1].mChild2 = new decimal[31];
                pVals[pVals.Length - 1].mChild3 = new decimal[31];
                pVals[pVals.Length - 1].mUnit = new decimal[31];
                pVals[pVals.Length - 1].mAdultpp = new decimal[31];
                pVals[pVals.Length - 1].mChild1pp = new decimal[31];
                pVals[pVals.Length - 1].mChild2pp = new decimal[31];
                pVals[pVals.Length - 1].mChild3pp = new decimal[31];
                for (int i = 0; i < 31; i++)
                {
                    pVals[pVals.Length - 1].mQuantity[i] = 0;
                    pVals[pVals.Length - 1].mSingle[i] = 0m;
                    pVals[pVals.Length - 1].mSharing[i] = 0m;
                    pVals[pVals.Length - 1].mExtraAdult[i] = 0m;
                    pVals[pVals.Length - 1].mAdult4[i] = 0m;
                    pVals[pVals.Length - 1].mAdult5[i] = 0m;
                    pVals[pVals.Length - 1].mAdult6[i] = 0m;
                    pVals[pVals.Length - 1].mAdult7[i] = 0m;
                    pVals[pVals.Length - 1].mAdult8[i] = 0m;
                    pVals[pVals.Length - 1].mAdult9p[i] = 0m;
                    pVals[pVals.Length - 1].mChild1[i] = 0m;
                    pVals[pVals.Length - 1].mChild2[i] = 0m;
                    pVals[pVals.Length - 1].mChild3[i] = 0m;
                    pVals[pVals.Length - 1].mUnit[i] = 0m;
                    pVals[pVals.Length - 1].mAdultpp[i] = 0m;
                    pVals[pVals.Length - 1].mChild1pp[i] = 0m;
                    pVals[pVals.Length - 1].mChild2pp[i] = 0m;
                    pVals[pVals.Length - 1].mChild3pp[i] = 0m;
                }
            }
        }

        /// <summary>
        /// Returns one accommodation charge per reservation and night for a venue's reservations,
        /// optionally limited to rooms of the given product types; a null or empty pProductTypeIDs
        /// applies no product-type filter. Errors are logged against the venue and rethrown
        /// wrapped.
        /// </summary>
        public static List<SdlTransaction> GetResTransactions(int pVenueID, List<int> pProductTypeIDs)
        {
            List<SdlTransaction> pTransactions = new List<SdlTransaction>();
            string SQLStr = string.Empty;
            try
            {
                SQLStr = "SELECT T.Row_ReservationID,T.DateEffective,T.Amount,T.Quantity,T.Tax FROM SdTransactions T (NOLOCK) " +
                    "INNER JOIN SdReservations R (NOLOCK) ON R.Row_ReservationID=T.Row_ReservationID " +
                    "WHERE R.VenueID=" + pVenueID.ToString();
                // A reservation is included when it has never been uploaded (UploadedBookingCom
                // NULL) and is active and not a no-show, when its upload stamp equals the
                // @UploadedBookingCom parameter, or when it was saved again after its last upload
                // (stamp earlier than LastSaved).
                SQLStr += " AND ((R.UploadedBookingCom IS NULL AND R.IsActive=" + SdlDB.SQLBoolean(true) + " AND R.NoShow=" + SdlDB.SQLBoolean(false) + ")" +
                    " OR R.UploadedBookingCom=@UploadedBookingCom OR R.UploadedBookingCom < R.LastSaved)";
                // Restricts to reservations whose ProductID is a room of this venue.
                SQLStr += " AND R.ProductID IN (SELECT SdRooms.ProductID FROM SdRooms (NOLOCK) WHERE SdRooms.VenueID=" + pVenueID.ToString();
                // Type IDs are integers joined into an IN list, e.g. 3 and 8 give "IN ( 3 , 8 )".
                if (pProductTypeIDs != null && pProductTypeIDs.Count > 0)
                {
                    SQLStr += " AND SdRooms.ProductTypeID IN ( ";
                    for (int x = 0; x < pProductTypeIDs.Count; x++)
                    {
                        if (x > 0)
                            SQLStr += " , ";

                        SQLStr += pProductTypeIDs[x].ToString();
                    }
                    SQLStr += " )";
                }
                // The reservation must not be cancelled and must have a ReservationID; the
                // transaction must not be cancelled, must be accommodation and must not be a
                // payment. The TOP 1 subquery keeps, per reservation and DateEffective, only the
                // transaction with the highest Amount, so two charges for one night yield one row.
                // Only nights from arrival up to but not including departure remain, e.g. arrival
                // day 1 and departure day 4 give days 1, 2 and 3.
                SQLStr += ") AND R.ReservationStatusID <> " + ((Int32)SdlDB.SdReservationStatus.Cancelled).ToString() 
                    + " AND R.ReservationID IS NOT NULL"
                    + " AND T.Cancel_TransactionID IS NULL" 
                    + " AND T.IsAccommodation = " + SdlDB.SQLBoolean(true)
                    + " AND T.PaymentTypeID IS NULL" 
                    + " AND T.TransactionID = (SELECT TOP 1 S.TransactionID FROM SdTransactions S (NOLOCK)" 
                    + " WHERE S.DateEffective = T.DateEffective AND Row_ReservationID = T.Row_ReservationID" 
                    + " AND Cancel_TransactionID IS NULL AND IsAccommodation = " + SdlDB.SQLBoolean(true) 
                    + " AND PaymentTypeID IS NULL ORDER BY S.Amount DESC)"
                    + " AND DateEffective >= R.DateArrival AND DateEffective < R.DateDeparture";

                using (SqlConnection SQLCN = SdlDB.newConnection())
                using (SqlCommand SQLCMD = new SqlCommand(SQLStr, SQLCN))
                {
                    // Bound to SQL Server's lowest datetime value, so the second OR branch picks
                    // reservations carrying that stamp.
                    SQLCMD.Parameters.Add("@UploadedBookingCom", System.Data.SqlDbType.DateTime).Value = SqlDateTime.MinValue;
                    SQLCN.Open();
                    using (SqlDataReader SQLRD = SQLCMD.ExecuteReader())
                    {
                        while (SQLRD.Read())
                        {
                            SdlTransaction pT = new SdlTransaction();

                            pT.Row_ReservationID = SdlDB.SQLGetId(SQLRD, 0);
                            pT.DateEffective = SdlDB.SQLGetDateTime(SQLRD[1]);
                            pT.Amount = SdlDB.SQLGetDecimal(SQLRD, 2);
                            // Quantity is read as a 16-bit integer; NULL becomes 0.
                            pT.Quantity = SQLRD.IsDBNull(3) ? Convert.ToInt16(0) : SQLRD.GetInt16(3);
                            pT.Tax = SdlDB.SQLGetDecimal(SQLRD, 4);

                            pTransactions.Add(pT);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not get reservation transactions",ex);
            }
            return pTransactions;
        }
        /// <summary>
        /// The APIRateValues counterpart of the RateValues add: it skips the append only when a row
        /// with the same positive RoomTypeID, month and year exists, then appends a row whose 17
        /// price arrays each hold 31 zeros. RateType is stored as the text given, and MonthRateID
        /// stays -1 until APILoadRates sets it.
        /// </summary>
        private static void add(ref APIRateValues[] pVals, int pProdTypeID, string pRateType, int pMonth, int pYear)
        {
            if (pVals != null)
                for (int i = 0; i < pVals.Length; i++)
                {
                    if (pVals[i].RoomTypeID > 0)
                    {
                        if (pVals[i].RoomTypeID == pProdTypeID
                            && pVals[i].Month == pMonth
                            && pVals[i].Year == pYear)
                            return;
                    }
                }
            if (pVals == null)
                pVals = new APIRateValues[1];
            else
            {
                APIRateValues[] vals = new APIRateValues[pVals.Length + 1];
                Array.Copy(pVals, vals, pVals.Length);
                pVals = vals;
            }

            if (pVals != null)
            {
                pVals[pVals.Length - 1].MonthRateID = -1;
                pVals[pVals.Length - 1].RoomTypeID = pProdTypeID;
                pVals[pVals.Length - 1].Month = pMonth;
                pVals[pVals.Length - 1].Year = pYear;
                pVals[pVals.Length - 1].RateType = pRateType;
                pVals[pVals.Length - 1].Single = new decimal[31];
                pVals[pVals.Length - 1].Sharing = new decimal[31];
                pVals[pVals.Length - 1].Adult3 = new decimal[31];
                pVals[pVals.Length - 1].Adult4 = new decimal[31];
                pVals[pVals.Length - 1].Adult5 = new decimal[31];
                pVals[pVals.Length - 1].Adult6 = new decimal[31];
                pVals[pVals.Length - 1].Adult7 = new decimal[31];
                pVals[pVals.Length - 1].Adult8 = new decimal[31];
                pVals[pVals.Length - 1].Adult9p = new decimal[31];
                pVals[pVals.Length - 1].Child1 = new decimal[31];
                pVals[pVals.Length - 1].Child2 = new decimal[31];
                pVals[pVals.Length - 1].Child3 = new decimal[31];
                pVals[pVals.Length - 1].Unit = new decimal[31];
                pVals[pVals.Length - 1].Adultpp = new decimal[31];
                pVals[pVals.Length - 1].Child1pp = new decimal[31];
                pVals[pVals.Length - 1].Child2pp = new decimal[31];
                pVals[pVals.Length - 1].Child3pp = new decimal[31];
                for (int i = 0; i < 31; i++)
                {
                    pVals[pVals.Length - 1].Single[i] = 0m;
                    pVals[pVals.Length - 1].Sharing[i] = 0m;
                    pVals[pVals.Length - 1].Adult3[i] = 0m;
                    pVals[pVals.Length - 1].Adult4[i] = 0m;
                    pVals[pVals.Length - 1].Adult5[i] = 0m;
                    pVals[pVals.Length - 1].Adult6[i] = 0m;
                    pVals[pVals.Length - 1].Adult7[i] = 0m;
                    pVals[pVals.Length - 1].Adult8[i] = 0m;
                    pVals[pVals.Length - 1].Adult9p[i] = 0m;
                    pVals[pVals.Length - 1].Child1[i] = 0m;
                    pVals[pVals.Length - 1].Child2[i] = 0m;
                    pVals[pVals.Length - 1].Child3[i] = 0m;
                    pVals[pVals.Length - 1].Unit[i] = 0m;
                    pVals[pVals.Length - 1].Adultpp[i] = 0m;
                    pVals[pVals.Length - 1].Child1pp[i] = 0m;
                    pVals[pVals.Length - 1].Child2pp[i] = 0m;
                    pVals[pVals.Length - 1].Child3pp[i] = 0m;
                }
            }
        }

        /// <summary>
        /// Sets one channel's Updated_ flag to true on a venue's rows, so getRate with
        /// pCheckWebUpdated stops returning them. Only the ten sync types listed append a column;
        /// for any other, no assignment is appended to the UPDATE. Returns true when at least one
        /// row changed; errors close the connection, are logged and rethrown wrapped.
        /// </summary>
        public static bool setRateUpdated(int pMonthRateID, int pVenueID, SdlReservation.SyncType pSyncType, int pRatenameID = -1, int pProductTypeID = -1)
        {
            bool pIsOk = false;
            System.Text.StringBuilder pSqlStr = new System.Text.StringBuilder();
            SqlConnection pSqlcon = SdlDB.newConnection();
            try
            {
                pSqlStr.Append("UPDATE SdMonthRates SET ");
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.In1:
                        pSqlStr.Append("Updated_In1 = @Updated");
                        break;
                    case SdlReservation.SyncType.eRes:
                        pSqlStr.Append("Updated_eRes = @Updated");
                        break;
                    case SdlReservation.SyncType.Staah:
                        pSqlStr.Append("Updated_Staah = @Updated");
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        pSqlStr.Append("Updated_SiteMinder = @Updated");
                        break;
                    case SdlReservation.SyncType.BookingCom:
                        pSqlStr.Append("Updated_BookingCom = @Updated");
                        break;
                    case SdlReservation.SyncType.NBridge:
                        pSqlStr.Append("Updated_NBridge = @Updated");
                        break;
                    case SdlReservation.SyncType.Expedia:
                        pSqlStr.Append("Updated_Expedia = @Updated");
                        break;
                    case SdlReservation.SyncType.TripAdvisor:
                        pSqlStr.Append("Updated_TripAdvisor = @Updated");
                        break;
                    case SdlReservation.SyncType.Agoda:
                        pSqlStr.Append("Updated_Agoda = @Updated");
                        break;
                    case SdlReservation.SyncType.Sabre:
                        pSqlStr.Append("Updated_Sabre = @Updated");
                        break;
                }
                // MonthRateID <= the given ID flags that row and every row of the venue with a
                // lower ID in one statement; rate name and product type narrow it only when
                // positive, so the defaults of -1 leave them out. For example pMonthRateID 500
                // with pProductTypeID 7 flags rows 1 to 500 of type 7 at the venue.
                pSqlStr.Append(" WHERE MonthRateID <= " + pMonthRateID.ToString() + " AND VenueID = " + pVenueID.ToString());
                if (pRatenameID > 0) pSqlStr.Append(" AND RatenameID = " + pRatenameID.ToString());
                if (pProductTypeID > 0) pSqlStr.Append(" AND ProductTypeID = " + pProductTypeID.ToString());
                pSqlcon.Open();

                SqlCommand pSqlcmd = new SqlCommand(pSqlStr.ToString(), pSqlcon);
                pSqlcmd.CommandTimeout = 0; //increases the timeout to infinite (or max 32767 seconds)
                // The flag is bound as a bit parameter set to true.
                pSqlcmd.Parameters.Add("@Updated", System.Data.SqlDbType.Bit).Value = true;

                pIsOk = pSqlcmd.ExecuteNonQuery() > 0;
                pSqlcon.Close();
            }
            catch (Exception ex)
            {
                pSqlcon.Close();
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not update Rate",ex);
            }
            return pIsOk;
        }

        /// <summary>
        /// Takes package extras out of a reservation's nightly price and records each extra product
        /// as an add-on. For the month and year of rate.EffectiveDate, each package row supplies
        /// that day's price: the Adultpp array for per-person rows, or for Sliding rows the array
        /// chosen by the adult count; rows of any other rate type add nothing. Each price times the
        /// adult count is summed and subtracted from the chosen amount, which is floored at zero.
        /// </summary>
        public static void getExtraProductAmounts(RateValues[] packages, ref SdlReservation newRes, ref rateInfo rate) 
        { 
            decimal extra_amount = 0;
            // Nights default to 1 and are counted from the dates only when arrival is set and
            // departure is set and later, e.g. arrival day 3 and departure day 7 give 4 nights;
            // the count is only written into new add-ons.
            int NumNights = 1;
            if (newRes.DateArrival > DateTime.MinValue)
            {
                if (newRes.DateDeparture > DateTime.MinValue && newRes.DateDeparture > newRes.DateArrival)
                    NumNights = (newRes.DateDeparture - newRes.DateArrival).Days;
            }

            // The after-tax amount is used when positive, otherwise the before-tax amount, and the
            // result goes back into that same field at the end.
            decimal tmpAmt = rate.AmountAfterTax > 0 ? rate.AmountAfterTax : rate.AmountBeforeTax;

            // Nothing is subtracted without packages, a rate name on the reservation or a positive
            // amount; the zero floor below still runs.
            if (packages != null && packages.Length > 0 && newRes.RateNameID > 0 && tmpAmt > 0)
            {
                foreach (RateValues _package in packages)
                {
                    // Only package rows for the month of the effective date count, and
                    // EffectiveDate.Day - 1 indexes their 31-slot arrays.
                    if (_package.mMonth == rate.EffectiveDate.Month && _package.mYear == rate.EffectiveDate.Year)
                    {
                        decimal amount = 0;
                        switch (_package.mRateType)
                        {
                            case (int)SdlDB.RateTypeConsts.Adultpp:
                                amount += _package.mAdultpp[rate.EffectiveDate.Day - 1];
                                break;
                            case (int)SdlDB.RateTypeConsts.Sliding:
                                // The adult count picks the column: 1 Single, 2 Sharing, 3
                                // ExtraAdult, 4 to 8 the matching AdultN column, 9 or more and
                                // negative counts Adult9p; zero adults adds nothing.
                                switch (newRes.Adults)
                                {
                                    case 0:
                                        break;
                                    case 1:
                                        amount += _package.mSingle[rate.EffectiveDate.Day - 1];
                                        break;
                                    case 2:
                                        amount += _package.mSharing[rate.EffectiveDate.Day - 1];
                                        break;
                                    case 3:
                                        amount += _package.mExtraAdult[rate.EffectiveDate.Day - 1];
                                        break;
                                    case 4:
                                        amount += _package.mAdult4[rate.EffectiveDate.Day - 1];
                                        break;
                                    case 5:
                                        amount += _package.mAdult5[rate.EffectiveDate.Day - 1];
                                        break;
                                    case 6:
                                        amount += _package.mAdult6[rate.EffectiveDate.Day - 1];
                                        break;
                                    case 7:
                                        amount += _package.mAdult7[rate.EffectiveDate.Day - 1];
                                        break;
                                    case 8:
                                        amount += _package.mAdult8[rate.EffectiveDate.Day - 1];
                                        break;
                                    default:
                                        amount += _package.mAdult9p[rate.EffectiveDate.Day - 1];
                                        break;
                                }
                                break;
                        }
                        // The per-day price is multiplied by the adult count for both rate types,
                        // e.g. a Sharing price of 30 with 2 adults subtracts 60.
                        extra_amount += amount * newRes.Adults;
                        // Only rows tied to a product (mProductID above zero) with a positive
                        // price become add-ons; product-type rows still lower the amount above.
                        if (amount > 0 && _package.mProductID > 0)
                        {
                            bool foundAlready = false; //Check if the extra product has been added into views
                            // An add-on for a product already on the reservation is not added
                            // again, so repeated calls for further nights leave one add-on per
                            // product.
                            if (newRes.AddOns != null && newRes.AddOns.Count > 0)
                                foreach (SdlReservation.AddOn ad in newRes.AddOns)
                                    if (ad.productID == _package.mProductID)
                                    {
                                        foundAlready = true;
                                        break;
                                    }

                            if (!foundAlready)
                            {
                                // The add-on stores the one-day price as both unit and total
                                // price, together with the adult count, the night count and the
                                // reservation's rate name as PackageID.
                                SdlReservation.AddOn addon = new SdlReservation.AddOn();
                                addon.productID = _package.mProductID;
                                addon.price_per_unit = amount;
                                addon.totalprice = amount;
                                addon.price_mode = (int)SdlDB.SdProductPriceMode.PerPersonPerDay;
                                addon.persons = newRes.Adults;
                                addon.nights = NumNights;
                                addon.PackageID = newRes.RateNameID; //Also returning packageID, since reservation is for a package.
                                newRes.AddOns.Add(addon);
                            }
                        }
                    }
                    
                }
            }
            
            // Example: AmountAfterTax 200 and extras totalling 60 leave 140 in AmountAfterTax;
            // extras of 250 would leave 0 because of the floor.
            if (extra_amount > 0)
                tmpAmt = tmpAmt - extra_amount;

            if (tmpAmt < 0)
                tmpAmt = 0;

            if (rate.AmountAfterTax > 0)
                rate.AmountAfterTax = tmpAmt;
            else
                rate.AmountBeforeTax = tmpAmt;
        }

        /// <summary>
        /// Stores the MyAllocator update ID from a JSON response on a venue's rows for one product
        /// type, and for one rate name when pRateNameID is positive. Returns false without touching
        /// the database when the venue or product type is zero or less, the response is null or
        /// empty, or the JSON has no UpdateId; true when at least one row changed. Invalid JSON
        /// makes JObject.Parse throw, which is logged and rethrown wrapped.
        /// </summary>
        public static bool SetMyAllocatorUpdateID(int pVenueID, string pResponse, int pProductTypeID, int pRateNameID)
        {
            bool pIsOk = false;
            if (pVenueID <= 0 || pProductTypeID <= 0 || string.IsNullOrEmpty(pResponse))
                return pIsOk;
            try
            {
                var JsonRS = Newtonsoft.Json.Linq.JObject.Parse(pResponse);
                Newtonsoft.Json.Linq.JToken UpdateJT = JsonRS["UpdateId"];
                // UpdateId is taken as the token's text; an empty text also leaves the rows
                // unchanged.
                if (UpdateJT != null)
                {
                    string updateID = UpdateJT.ToString();
                    if (!string.IsNullOrEmpty(updateID))
                    {
                        // The ID goes in as a parameter and the other values are integers. Rows
                        // holding an ID are skipped by the MyAllocator branch of getRate until
                        // setRateUpdated with success or error IDs settles them.
                        string pSqlStr = "UPDATE SdMonthRates SET MyAllocatorUpdateID = @UpdateID" +
                            " WHERE VenueID = " + pVenueID.ToString() + " AND ProductTypeID = " + pProductTypeID.ToString();
                        if (pRateNameID > 0)
                            pSqlStr += " AND RateNameID = " + pRateNameID.ToString();

                        using (SqlConnection pSqlcon = SdlDB.newConnection())
                        using (SqlCommand pSqlcmd = new SqlCommand(pSqlStr, pSqlcon))
                        {
                            pSqlcmd.Parameters.AddWithValue("@UpdateID", updateID);
                            pSqlcon.Open();
                            pIsOk = pSqlcmd.ExecuteNonQuery() > 0;
                        }
                    }
                }
            }
            catch (Exception myEx)
            {
                SdlDB.WriteLog(myEx, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not update Rate", myEx);
            }
            return pIsOk;
        }

        /// <summary>
        /// Lists the MyAllocator update IDs of a venue that still await confirmation
        /// (Updated_MyAllocator false), each with the hotel code of its room type, or null when
        /// pVenueID is zero or less. Rows missing either value are left out; errors are logged and
        /// rethrown wrapped.
        /// </summary>
        public static List<SdlReservation.MyAllocatorQuery> getMyAllocatorUpdateIDs(int pVenueID)
        {
            if (pVenueID <= 0) return null;
            List<SdlReservation.MyAllocatorQuery> updateIDs = new List<SdlReservation.MyAllocatorQuery>();
            try
            {
                // GROUP BY yields one row per update ID and product type; the correlated subquery
                // reads MyAllocatorHotelCode from the venue's room type with the same
                // ProductTypeID.
                string pSQLStr = "SELECT MyAllocatorUpdateID,(SELECT MyAllocatorHotelCode FROM SdRoomTypes (NOLOCK) WHERE SdRoomTypes.VenueID = SdMonthRates.VenueID AND SdRoomTypes.ProductTypeID = SdMonthRates.ProductTypeID) FROM SdMonthRates (NOLOCK) " +
                                                 "WHERE VenueID = " + pVenueID.ToString() + " AND MyAllocatorUpdateID IS NOT NULL AND " +
                                                 "Updated_MyAllocator=@Updated GROUP BY MyAllocatorUpdateID, VenueID, ProductTypeID";
                using (SqlConnection pSqlCon = SdlDB.newConnection())
                using (SqlCommand pCmd = new SqlCommand(pSQLStr, pSqlCon))
                {
                    // Bound as bit false, so rows already confirmed are excluded.
                    pCmd.Parameters.Add("@Updated", System.Data.SqlDbType.Bit).Value = false;
                    pSqlCon.Open();
                    using (SqlDataReader pRd = pCmd.ExecuteReader())
                    {
                        while (pRd.Read())
                        {
                            SdlReservation.MyAllocatorQuery newUpd = new SdlReservation.MyAllocatorQuery();
                            newUpd.UpdateID = SdlDB.SQLGetString(pRd, 0);
                            newUpd.HotelCode = SdlDB.SQLGetString(pRd, 1);
                            if (!string.IsNullOrEmpty(newUpd.UpdateID) && !string.IsNullOrEmpty(newUpd.HotelCode))
                                updateIDs.Add(newUpd);
                        }
                    }
                }
            }
            catch (Exception pEx)
            {
                SdlDB.WriteLog(pEx, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not load MyAllocator UpdateID's", pEx);
            }
            return updateIDs;
        }

        /// <summary>
        /// Settles MyAllocator update IDs after the channel has reported on them. Success IDs set
        /// Updated_MyAllocator true on the venue's rows carrying them; error IDs clear the ID, so
        /// rows whose flag is still false become pending again for the MyAllocator getRate query.
        /// Each list runs as its own UPDATE on its own connection, and the return value reflects
        /// only the last statement run: true when it changed a row, false when neither list had
        /// entries.
        /// </summary>
        public static bool setRateUpdated(int pVenueID, List<string> pSuccessIDs, List<string> pErrorIDs)
        {
            bool pIsOk = false;
            string pSqlStr = "";
            try
            {
                if (pSuccessIDs != null && pSuccessIDs.Count > 0)
                {
                    pSqlStr = "UPDATE SdMonthRates SET ";
                    pSqlStr += "Updated_MyAllocator=@Updated WHERE VenueID = " + pVenueID.ToString() + " AND MyAllocatorUpdateID IN ( ";
                    for (int x = 0; x < pSuccessIDs.Count; x++)
                    {
                        if (x > 0)
                            pSqlStr += " , ";

                        // Each ID gets its own parameter, so three IDs give "IN ( @ID0 , @ID1 ,
                        // @ID2 )", and the values are bound by AddWithValue below.
                        pSqlStr += "@ID" + x.ToString();
                    }
                    pSqlStr += " )";

                    using (SqlConnection pSqlcon = SdlDB.newConnection())
                    using (SqlCommand pSqlcmd = new SqlCommand(pSqlStr, pSqlcon))
                    {
                        pSqlcmd.CommandTimeout = 0; //increases the timeout to infinite (or max 32767 seconds)
                        pSqlcmd.Parameters.Add("@Updated", System.Data.SqlDbType.Bit).Value = true;
                        for (int x = 0; x < pSuccessIDs.Count; x++)
                            pSqlcmd.Parameters.AddWithValue("@ID" + x.ToString(), pSuccessIDs[x]);
                        pSqlcon.Open();
                        pIsOk = pSqlcmd.ExecuteNonQuery() > 0;
                    }
                }
                if (pErrorIDs != null && pErrorIDs.Count > 0)
                {
                    pSqlStr = "UPDATE SdMonthRates SET ";
                    // Parameter names restart at @ID0 because this is a new command.
                    pSqlStr += "MyAllocatorUpdateID = NULL WHERE VenueID = " + pVenueID.ToString() + " AND MyAllocatorUpdateID IN ( ";
                    for (int x = 0; x < pErrorIDs.Count; x++)
                    {
                        if (x > 0)
                            pSqlStr += " , ";

                        pSqlStr += "@ID" + x.ToString();
                    }
                    pSqlStr += " )";

                    using (SqlConnection pSqlcon = SdlDB.newConnection())
                    using (SqlCommand pSqlcmd = new SqlCommand(pSqlStr, pSqlcon))
                    {
                        pSqlcmd.CommandTimeout = 0; //increases the timeout to infinite (or max 32767 seconds)
                        for (int x = 0; x < pErrorIDs.Count; x++)
                            pSqlcmd.Parameters.AddWithValue("@ID" + x.ToString(), pErrorIDs[x]);
                        pSqlcon.Open();
                        // Overwrites the result of the success UPDATE when both lists were given.
                        pIsOk = pSqlcmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception pEx)
            {
                SdlDB.WriteLog(pEx, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not update availability", pEx);
            }
            return pIsOk;
        }

        /// <summary>
        /// Sets one channel's Updated_ flag for the rows of a sent batch: for each RateValues entry
        /// it flags, at the venue, rows of the same rate name and product type whose MonthRateID is
        /// at most the entry's. The conditions are joined with OR into a single UPDATE. An unlisted
        /// sync type returns false before the connection is opened; errors are logged and rethrown
        /// wrapped.
        /// </summary>
        public static bool setRateUpdated(RateValues[] pRates, int pVenueID, SdlReservation.SyncType pSyncType)
        {
            bool pIsOk = false;
            System.Text.StringBuilder pSqlStr = new System.Text.StringBuilder();
            SqlConnection pSqlcon = SdlDB.newConnection();
            try
            {
                pSqlStr.Append("UPDATE SdMonthRates SET ");
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.In1:
                        pSqlStr.Append("Updated_In1 = @Updated");
                        break;
                    case SdlReservation.SyncType.eRes:
                        pSqlStr.Append("Updated_eRes = @Updated");
                        break;
                    case SdlReservation.SyncType.Staah:
                        pSqlStr.Append("Updated_Staah = @Updated");
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        pSqlStr.Append("Updated_SiteMinder = @Updated");
                        break;
                    case SdlReservation.SyncType.BookingCom:
                        pSqlStr.Append("Updated_BookingCom = @Updated");
                        break;
                    case SdlReservation.SyncType.NBridge:
                        pSqlStr.Append("Updated_NBridge = @Updated");
                        break;
                    case SdlReservation.SyncType.Expedia:
                        pSqlStr.Append("Updated_Expedia = @Updated");
                        break;
                    case SdlReservation.SyncType.TripAdvisor:
                        pSqlStr.Append("Updated_TripAdvisor = @Updated");
                        break;
                    case SdlReservation.SyncType.Agoda:
                        pSqlStr.Append("Updated_Agoda = @Updated");
                        break;
                    case SdlReservation.SyncType.Sabre:
                        pSqlStr.Append("Updated_Sabre = @Updated");
                        break;
                    case SdlReservation.SyncType.MyAllocator:
                        pSqlStr.Append("Updated_MyAllocator = @Updated");
                        break;
                    default:
                        return false;
                }
                pSqlStr.Append(" WHERE (");
                for (int i = 0; i < pRates.Length; i++)
                {
                    if (i > 0) pSqlStr.Append(" OR");
                    // Two entries give WHERE ( (MonthRateID <= 10 AND VenueID = 1 AND RatenameID =
                    // 4 AND ProductTypeID = 7) OR (MonthRateID <= 12 AND …) ); an entry whose
                    // ProductTypeID is -1 matches no row.
                    pSqlStr.Append(" (MonthRateID <= " + pRates[i].mMonthRateID.ToString() + " AND VenueID = " + pVenueID.ToString() + " AND RatenameID = " + pRates[i].mRateNameID.ToString() + " AND ProductTypeID = " + pRates[i].mProductTypeID.ToString() + ")");
                }
                pSqlStr.Append(")");
                pSqlcon.Open();

                SqlCommand pSqlcmd = new SqlCommand(pSqlStr.ToString(), pSqlcon);
                pSqlcmd.CommandTimeout = 0; //increases the timeout to infinite (or max 32767 seconds)
                pSqlcmd.Parameters.Add("@Updated", System.Data.SqlDbType.Bit).Value = true;

                pIsOk = pSqlcmd.ExecuteNonQuery() > 0;

                pSqlcon.Close();
            }
            catch (Exception ex)
            {
                pSqlcon.Close();
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not update Rate",ex);
            }
            return pIsOk;
        }

        /// <summary>
        /// Marks only the Lordalia flag for one rate and month. getCRSRates selects rows where this
        /// flag is still false.
        /// </summary>
        public static bool setRateUpdated(int pRateNameID, int pMonth, int pYear, int pVenueID)
        {
            // The update keys on rate name, month, year and venue only, so every product and
            // product-type row of that rate month is flagged; false when no row matched.
            bool pIsOk = false;
            System.Text.StringBuilder pSqlStr = new System.Text.StringBuilder();
            try
            {
                pSqlStr.Append("UPDATE SdMonthRates SET ");
                pSqlStr.Append("Updated_Lordalia = @Updated ");
                pSqlStr.Append("WHERE RateNameID = " + pRateNameID.ToString()
                    + " AND MonthVal = " + pMonth.ToString()
                    + " AND YearVal = " + pYear.ToString()
                    + " AND VenueID = " + pVenueID.ToString());

                using (SqlConnection pSqlcon = SdlDB.newConnection())
                {
                    pSqlcon.Open();
                    using (SqlCommand pSqlcmd = new SqlCommand(pSqlStr.ToString(), pSqlcon))
                    {
                        pSqlcmd.CommandTimeout = 0; //increases the timeout to infinite (or max 32767 seconds)
                        pSqlcmd.Parameters.Add("@Updated", System.Data.SqlDbType.Bit).Value = true;

                        pIsOk = pSqlcmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not update Rate",ex);
            }
            return pIsOk;
        }

        /// <summary>
        /// Filters mRateVals by the IDs in pIDs. With pIsAccom true every per-product row stays and
        /// product-type rows stay only when their type is in pIDs; with false every product-type
        /// row stays and per-product rows stay only when their product is in pIDs. Rows with
        /// neither key positive are dropped in both modes, order is kept, and a null mRateVals is
        /// left as it is.
        /// </summary>
        public void Update(List<int> pIDs, bool pIsAccom)
        {
            if (mRateVals != null)
            {
                List<RateValues> vals = new List<RateValues>();
                for (int i = 0; i < mRateVals.Length; i++)
                {
                    if (pIsAccom)
                    {
                        if (this.mRateVals[i].mProductID > 0)
                            vals.Add(this.mRateVals[i]);
                        else if (this.mRateVals[i].mProductTypeID > 0)
                        {
                            foreach (int ID in pIDs)
                            {
                                if (this.mRateVals[i].mProductTypeID == ID)
                                {
                                    vals.Add(this.mRateVals[i]);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (this.mRateVals[i].mProductID > 0)
                        {
                            foreach (int ID in pIDs)
                            {
                                if (this.mRateVals[i].mProductID == ID)
                                {
                                    vals.Add(this.mRateVals[i]);
                                    break;
                                }
                            }
                        }
                        else  if (this.mRateVals[i].mProductTypeID > 0)
                            vals.Add(this.mRateVals[i]);
                    }
                  
                }
                // A new array replaces the old one, so a Clone taken before this call keeps the
                // unfiltered rows.
                this.mRateVals = vals.ToArray();
            }
        }

        /// <summary>
        /// Loads one rate name's rows with VenueOnlyRates false, so the rate name is part of the
        /// filter.
        /// </summary>
        public bool load(int pRateNameID, int pVenueID, int pChannelID, int pMonth, int pYear, bool pIsCompanyRate, bool pFromBookNow)
        {
            return this.load(pRateNameID, pVenueID, pChannelID, pMonth, pYear, pIsCompanyRate, pFromBookNow, false);
        }

        /// <summary>
        /// Replaces mRateVals with the rows for a venue, month and year and returns whether any
        /// were found. With VenueOnlyRates true every rate name of the venue for that month is
        /// loaded and the channel flags are ignored; otherwise only pRateNameID is loaded, and with
        /// pFromBookNow that rate name must also be offered to the channel. A pRateNameID of zero
        /// or less returns false even when VenueOnlyRates is set. Errors are logged and rethrown
        /// wrapped, leaving mRateVals null.
        /// </summary>
        public bool load(int pRateNameID, int pVenueID, int pChannelID, int pMonth, int pYear, bool pIsCompanyRate, bool pFromBookNow, bool VenueOnlyRates)
        {
            // Cleared first, so an empty or failed load leaves null rather than the previous rows.
            mRateVals = null;
            if (pRateNameID <= 0)
                return false;
            try
            {
                string pWhere = " WHERE VenueID=" + pVenueID.ToString() + " AND MonthVal=" + pMonth.ToString() + " AND YearVal=" + pYear.ToString();
                if (!VenueOnlyRates)
                {
                    pWhere += " AND RateNameID=" + pRateNameID.ToString();
                    // The RateNameID equality above still applies, so this OR group acts as a
                    // check: the rate name must appear in one of the channel's four rate-name
                    // slots (the company slots when pIsCompanyRate is true) or in a channel
                    // special; otherwise nothing loads.
                    if (pFromBookNow)
                    {
                        pWhere += " AND (RateNameID IN (SELECT SdVenueChannels." + (pIsCompanyRate ? "CompanyRateNameID" : "RateNameID")
                            + " FROM SdVenueChannels (NOLOCK) WHERE SdVenueChannels.VenueID=" + pVenueID.ToString() + " AND SdVenueChannels.ChannelID=" + pChannelID.ToString() + ")";
                        pWhere += " OR RateNameID IN (SELECT SdVenueChannels." + (pIsCompanyRate ? "CompanyRateNameID2" : "RateNameID2")
                            + " FROM SdVenueChannels (NOLOCK) WHERE SdVenueChannels.VenueID=" + pVenueID.ToString() + " AND SdVenueChannels.ChannelID=" + pChannelID.ToString() + ")";
                        pWhere += " OR RateNameID IN (SELECT SdVenueChannels." + (pIsCompanyRate ? "CompanyRateNameID3" : "RateNameID3")
                            + " FROM SdVenueChannels (NOLOCK) WHERE SdVenueChannels.VenueID=" + pVenueID.ToString() + " AND SdVenueChannels.ChannelID=" + pChannelID.ToString() + ")";
                        pWhere += " OR RateNameID IN (SELECT SdVenueChannels." + (pIsCompanyRate ? "CompanyRateNameID4" : "RateNameID4")
                            + " FROM SdVenueChannels (NOLOCK) WHERE SdVenueChannels.VenueID=" + pVenueID.ToString() + " AND SdVenueChannels.ChannelID=" + pChannelID.ToString() + ")";
                        // The special branch takes rate names from the venue's
                        // SdChannelVenueSpecials rows with SpecialID 18 whose StartDate month is
                        // at least pMonth and whose StartDate year is at least pYear.
                        pWhere += " OR RateNameID IN (SELECT RateNameID FROM SdChannelVenueSpecials WHERE SdChannelVenueSpecials.VenueID=" + pVenueID.ToString()
                            + " AND SdChannelVenueSpecials.RateNameID IS NOT NULL AND SdChannelVenueSpecials.SpecialID=18 AND (MONTH(SdChannelVenueSpecials.StartDate)>=" + pMonth.ToString()
                            + " AND YEAR(SdChannelVenueSpecials.StartDate)>=" + pYear.ToString() + "))";
                        pWhere += ")";
                    }
                }
                mRateVals = load(pWhere);
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not load the Rate", ex);
            }
            // True when at least one row came back.
            return mRateVals != null;
        }

        /// <summary>
        /// One SdMonthRates row: a month of day prices for either one product (mProductID positive,
        /// mProductTypeID -1 when created by add) or one product type (the reverse). Every array
        /// has 31 slots with index 0 for day 1, whatever the month length. Copying the struct
        /// copies the fields, but the copies share the same arrays.
        /// </summary>
        [Serializable]
        public struct RateValues
        {
            /// <summary>
            /// Database ID, or -1 for a row not yet saved.
            /// </summary>
            public int mMonthRateID;
            public int mProductID;
            public int mProductTypeID;
            public int mVenueID;
            /// <summary>
            /// Read by load from the ChannelID column and written back by save; rows made by add
            /// leave it 0.
            /// </summary>
            public int mChannelID;
            public int mMonth;
            public int mYear;
            /// <summary>
            /// A SdlDB.RateTypeConsts value kept as int; load reads it from a byte column and save
            /// writes it as a byte.
            /// </summary>
            public int mRateType;
            public int mRateNameID;
            public bool mIsActive;
            public bool mIsPackage;
            /// <summary>
            /// Per-day integer counts from the Quantity column.
            /// </summary>
            public int[] mQuantity;
            /// <summary>
            /// Single to Adult9p hold the sliding-scale prices by number of adults: Single one
            /// adult, Sharing two, ExtraAdult three, then AdultN up to Adult9p for nine or more.
            /// </summary>
            public decimal[] mSingle;
            public decimal[] mSharing;
            public decimal[] mExtraAdult;
            public decimal[] mAdult4;
            public decimal[] mAdult5;
            public decimal[] mAdult6;
            public decimal[] mAdult7;
            public decimal[] mAdult8;
            public decimal[] mAdult9p;
            public decimal[] mChild1;
            public decimal[] mChild2;
            public decimal[] mChild3;
            /// <summary>
            /// Flat price per unit per day, used by Unit rate rows.
            /// </summary>
            public decimal[] mUnit;
            /// <summary>
            /// Adultpp and the ChildNpp arrays hold per-person prices, used by Adultpp rate rows.
            /// </summary>
            public decimal[] mAdultpp;
            public decimal[] mChild1pp;
            public decimal[] mChild2pp;
            public decimal[] mChild3pp;
        }

        /// <summary>
        /// One price per occupancy for a product type, venue, channel, rate type and rate name, as
        /// single values rather than 31-day arrays.
        /// </summary>
        [Serializable]
        public struct RateValuePrices
        {
            public int ProductTypeID;
            public int VenueID;
            public int ChannelID;
            public int RateType;
            public int RateNameID;
            public decimal PricePerDaySingle;
            public decimal PricePerDaySharing;
            public decimal PricePerDayExtraAdult;
            public decimal PricePerDayAdult4;
            public decimal PricePerDayAdult5;
            public decimal PricePerDayAdult6;
            public decimal PricePerDayAdult7;
            public decimal PricePerDayAdult8;
            public decimal PricePerDayAdult9p;
            public decimal PricePerDayPerAdult;
            public decimal PricePerDayChild1;
            public decimal PricePerDayChild2;
            public decimal PricePerDayChild3;
            public decimal PricePerDayUnit;
            public decimal ProductPricePerDayPerAdult;
            public decimal ProductPricePerDayChild1;
            public decimal ProductPricePerDayChild2;
            public decimal ProductPricePerDayChild3;
            public decimal ProductPricePerDayUnit;
        }

        /// <summary>
        /// The API-facing form of a month row, filled by APILoadRates: room type instead of product
        /// type, the rate type as its enum name, and only the arrays for the row's rate type
        /// parsed, the others left at zero.
        /// </summary>
        [Serializable]
        public struct APIRateValues
        {
            public int MonthRateID;
            public string RateName;
            public string RoomTypeName;
            public int RoomTypeID;
            public int Month;
            public int Year;
            public string RateType;
            public decimal[] Single;
            public decimal[] Sharing;
            /// <summary>
            /// Holds the ExtraAdult column, the three-adult price.
            /// </summary>
            public decimal[] Adult3;
            public decimal[] Adult4;
            public decimal[] Adult5;
            public decimal[] Adult6;
            public decimal[] Adult7;
            public decimal[] Adult8;
            public decimal[] Adult9p;
            public decimal[] Child1;
            public decimal[] Child2;
            public decimal[] Child3;
            public decimal[] Unit;
            public decimal[] Adultpp;
            public decimal[] Child1pp;
            public decimal[] Child2pp;
            public decimal[] Child3pp;
        }

        /// <summary>
        /// One upload unit: a date range from StartDate to EndDate with its prices and
        /// restrictions. The single-value fields (Unit, Single and so on) hold the one price of a
        /// run produced by bundleRates, while the day arrays hold a price per day counted from
        /// StartDate. Copying the struct copies the fields but shares its arrays and lists.
        /// </summary>
        public struct BundleMessage
        {
            /// <summary>
            /// Single prices of one run; the BundleMessage form of setRateBundleMessage fills them
            /// from one day.
            /// </summary>
            public decimal Unit;
            public decimal Single;
            public decimal Sharing;
            public decimal ExtraAdult;
            public decimal Adult4;
            public decimal Adult5;
            public decimal Adult6;
            public decimal Adult7;
            public decimal Adult8;
            public decimal Adultpp;
            public decimal Adult9p;
            /// <summary>
            /// Per-day arrays with index 0 at StartDate; only those of the message's rate type are
            /// set.
            /// </summary>
            public decimal[] mUnit;
            public decimal[] mSingle;
            public decimal[] mSharing;
            public decimal[] mExtraAdult;
            public decimal[] mAdult4;
            public decimal[] mAdult5;
            public decimal[] mAdult6;
            public decimal[] mAdult7;
            public decimal[] mAdult8;
            public decimal[] mAdultpp;
            public decimal[] mAdult9p;
            /// <summary>
            /// Both ends are inclusive; bundleRates counts the days as (EndDate - StartDate).Days +
            /// 1.
            /// </summary>
            public DateTime StartDate;
            public DateTime EndDate;
            public int RateType;
            public int ProductTypeID;
            public int RateNameID;
            public int VenueID;
            public int ChannelID;
            /// <summary>
            /// Restriction values copied into each run by the BundleMessage form of
            /// setRateBundleMessage.
            /// </summary>
            public bool UploadMaxLOS;
            public bool UploadMinLOS;
            public bool Closed;
            public int MaxLos;
            public int MinLos;
            public bool COA;
            public bool COD;
            public bool IsPackage;
            /// <summary>
            /// Filled by bundleWeekDayRates and the weekday branch of setRateBundleMessage instead
            /// of the single prices.
            /// </summary>
            public List<WeekDayRates> WeekDayRates;
        }

        /// <summary>
        /// A group of weekdays inside one weekday bundle sharing the same price; Unit or Adultpp is
        /// used depending on the rate type.
        /// </summary>
        public struct WeekDayRates
        {
            public List<DayOfWeek> DayOfWeeks;
            public decimal Unit;
            public decimal Adultpp;
        }

        public static bool deleteAll(int pVenueID)
        {
            return true;
        }

        /// <summary>
        /// Returns a venue's rows to upload to one channel, from the current month on by the
        /// database server clock, or null when none match. Active rows are kept when not a package,
        /// or a package whose rate type is not Unit; Expedia and Agoda are further limited to Unit
        /// or Sliding rows, SiteMinder and Staah to Unit rows. With pCheckWebUpdated only rows
        /// whose flag for this channel is still false are returned; errors are logged and rethrown
        /// wrapped.
        /// </summary>
        public static RateValues[] getRate(int pVenueID, bool pCheckWebUpdated, SdlReservation.SyncType pSyncType)
        {
            RateValues[] pVals = null;
            System.Text.StringBuilder pSqlStr = new System.Text.StringBuilder();
            try
            {
                pSqlStr.Append(" WHERE VenueID = " + pVenueID.ToString());
                //we are not supposed to upload deactive rates/restrictions.
                pSqlStr.Append(" AND IsActive = " + SdlDB.SQLBoolean(true));
                // Parenthesised so the OR between the package cases stays one AND term: (IsPackage
                // false) OR (IsPackage true AND RateType not Unit).
                pSqlStr.Append(" AND ((IsPackage = " + SdlDB.SQLBoolean(false));
                pSqlStr.Append(") OR (IsPackage = " + SdlDB.SQLBoolean(true));
                pSqlStr.Append(" AND RateType <> " + ((int)SdlDB.RateTypeConsts.Unit).ToString() + "))");
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.Expedia:
                    case SdlReservation.SyncType.Agoda:
                        pSqlStr.Append(" AND (RateType = " + ((byte)SdlDB.RateTypeConsts.Unit).ToString() + " OR RateType = " + ((byte)SdlDB.RateTypeConsts.Sliding).ToString() + ")");
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        pSqlStr.Append(" AND RateType = " + ((byte)SdlDB.RateTypeConsts.Unit).ToString());
                        break;
                    case SdlReservation.SyncType.Staah:
                        pSqlStr.Append(" AND RateType = " + ((byte)SdlDB.RateTypeConsts.Unit).ToString());
                        break;
                }

                // The rate name must equal the RateNameID slot of the venue's SdVenueChannels row
                // for the sync type's channel; only that first slot is read here, while load also
                // reads the second to fourth.
                pSqlStr.Append(" AND RateNameID IN (SELECT RateNameID FROM SdVenueChannels WHERE VenueID = " + pVenueID.ToString());
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.BookingCom:
                        pSqlStr.Append(" AND ChannelID = " + ((Int32)SdlDB.ChannelID.Booking_COM).ToString() + ")");
                        break;
                    case SdlReservation.SyncType.Expedia:
                        pSqlStr.Append(" AND ChannelID = " + ((Int32)SdlDB.ChannelID.Expedia_Collect).ToString() + ")");
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        pSqlStr.Append(" AND ChannelID = " + ((Int32)SdlDB.ChannelID.Site_Minder).ToString() + ")");
                        break;
                    case SdlReservation.SyncType.Staah:
                        //UFS In House
                        pSqlStr.Append(" AND ChannelID = " + ((Int32)SdlDB.ChannelID.UFS_In_House).ToString() + ")");
                        break;
                    case SdlReservation.SyncType.Agoda:
                        pSqlStr.Append(" AND ChannelID = " + ((Int32)SdlDB.ChannelID.Agoda).ToString() + ")");
                        break;
                    case SdlReservation.SyncType.eRes:
                        pSqlStr.Append(" AND ChannelID = " + ((Int32)SdlDB.ChannelID.BookingSuite).ToString() + ")");
                        break;
                }
                // A room type qualifies when the channel's room code and hotel code are both set
                // and not the placeholder '?'; for BookingCom, Expedia, SiteMinder, Agoda and eRes
                // the Rate1Code must be set as well.
                pSqlStr.Append(" AND ProductTypeID IN (SELECT ProductTypeID FROM SdRoomTypes (NOLOCK) WHERE VenueID = " + pVenueID.ToString());
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.In1:
                        pSqlStr.Append(" AND (In1RoomCode IS NOT NULL AND In1RoomCode <> '?' AND In1HotelCode IS NOT NULL AND In1HotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.NBridge:
                        pSqlStr.Append(" AND (NBridgeRoomCode IS NOT NULL AND NBridgeRoomCode <> '?' AND NBridgeHotelCode IS NOT NULL AND NBridgeHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.Staah:
                        pSqlStr.Append(" AND (StaahRoomCode IS NOT NULL AND StaahRoomCode <> '?' AND StaahHotelCode IS NOT NULL AND StaahHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.BookingCom:
                        pSqlStr.Append(" AND (BookingComRoomCode IS NOT NULL AND BookingComRoomCode <> '?' AND BookingComRate1Code IS NOT NULL AND BookingComRate1Code <> '?' AND BookingComHotelCode IS NOT NULL AND BookingComHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.Expedia:
                        pSqlStr.Append(" AND (ExpediaRoomCode IS NOT NULL AND ExpediaRoomCode <> '?' AND ExpediaRate1Code IS NOT NULL AND ExpediaRate1Code <> '?' AND ExpediaHotelCode IS NOT NULL AND ExpediaHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        pSqlStr.Append(" AND (SiteMinderRoomCode IS NOT NULL AND SiteMinderRoomCode <> '?' AND SiteMinderRate1Code IS NOT NULL AND SiteMinderRate1Code <> '?' AND SiteMinderHotelCode IS NOT NULL AND SiteMinderHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.Agoda:
                        pSqlStr.Append(" AND (AgodaRoomCode IS NOT NULL AND AgodaRoomCode <> '?' AND AgodaRate1Code IS NOT NULL AND AgodaRate1Code <> '?' AND AgodaHotelCode IS NOT NULL AND AgodaHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.eRes:
                        pSqlStr.Append(" AND (eResRoomCode IS NOT NULL AND eResRoomCode <> '?' AND eResRate1Code IS NOT NULL AND eResRate1Code <> '?' AND eResHotelCode IS NOT NULL AND eResHotelCode <> '?'))");
                        break;
                }

                //UploadMonths
                pSqlStr.Append(" AND (YearVal>DATEPART(YEAR, GETDATE()) OR (YearVal=DATEPART(YEAR, GETDATE()) AND MonthVal>= DATEPART(MONTH, GETDATE())))");

                // Without pCheckWebUpdated rows come back whatever their flags; @Updated is then
                // bound but not referenced by the SQL.
                if (pCheckWebUpdated)
                {
                    switch (pSyncType)
                    {
                        case SdlReservation.SyncType.In1:
                            pSqlStr.Append(" AND Updated_In1 = @Updated");
                            break;
                        case SdlReservation.SyncType.eRes:
                            pSqlStr.Append(" AND Updated_eRes = @Updated");
                            break;
                        case SdlReservation.SyncType.Staah:
                            pSqlStr.Append(" AND Updated_Staah = @Updated");
                            break;
                        case SdlReservation.SyncType.SiteMinder:
                            pSqlStr.Append(" AND Updated_SiteMinder = @Updated");
                            break;
                        case SdlReservation.SyncType.BookingCom:
                            pSqlStr.Append(" AND Updated_BookingCom = @Updated");
                            break;
                        case SdlReservation.SyncType.NBridge:
                            pSqlStr.Append(" AND Updated_NBridge = @Updated");
                            break;
                        case SdlReservation.SyncType.Expedia:
                            pSqlStr.Append(" AND Updated_Expedia = @Updated");
                            break;
                        case SdlReservation.SyncType.Agoda:
                            pSqlStr.Append(" AND Updated_Agoda = @Updated");
                            break;
                    }
                }
                // @Updated = false selects rows not yet sent; save inserts rows with the eRes,
                // Staah, SiteMinder, BookingCom, NBridge, Expedia, Agoda and Sabre flags false, so
                // a re-saved month is sent again.
                List<SqlParameter> pSqlParms = new List<SqlParameter>();
                pSqlParms.Add(new SqlParameter("@Updated", System.Data.SqlDbType.Bit));
                pSqlParms[0].Value = false;

                pVals = load(pSqlStr.ToString(), pSqlParms);
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not get web reservations",ex);
            }
            
            return pVals;
        }


        /// <summary>
        /// Like the three-argument getRate, but rate names and product types come from
        /// pRateNameCodes instead of the channel's venue setup, and MyAllocator and HostelWorld are
        /// supported. Returns null when no row matches, and also when pCheckWebUpdated is set for a
        /// sync type with no flag column below.
        /// </summary>
        public static RateValues[] getRate(int pVenueID, bool pCheckWebUpdated, SdlReservation.SyncType pSyncType,
            List<RateCodeInfo> pRateNameCodes)
        {
            RateValues[] pVals = null;
            System.Text.StringBuilder pSqlStr = new System.Text.StringBuilder();
            try
            {
                pSqlStr.Append(" WHERE VenueID = " + pVenueID.ToString());
                //we are not supposed to upload deactive rates/restrictions.
                pSqlStr.Append(" AND IsActive = " + SdlDB.SQLBoolean(true));
                pSqlStr.Append(" AND ((IsPackage = " + SdlDB.SQLBoolean(false));
                pSqlStr.Append(") OR (IsPackage = " + SdlDB.SQLBoolean(true));
                pSqlStr.Append(" AND RateType <> " + ((int)SdlDB.RateTypeConsts.Unit).ToString() + "))");
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.Expedia:
                    case SdlReservation.SyncType.Agoda:
                        pSqlStr.Append(" AND (RateType = " + ((byte)SdlDB.RateTypeConsts.Unit).ToString() + " OR RateType = " + ((byte)SdlDB.RateTypeConsts.Sliding).ToString() + ")");
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        pSqlStr.Append(" AND RateType = " + ((byte)SdlDB.RateTypeConsts.Unit).ToString());
                        break;
                    case SdlReservation.SyncType.Staah:
                        pSqlStr.Append(" AND RateType = " + ((byte)SdlDB.RateTypeConsts.Unit).ToString());
                        break;
                    // MyAllocator accepts Unit and per-person rows, while Expedia and Agoda take
                    // Unit or Sliding.
                    case SdlReservation.SyncType.MyAllocator:
                        pSqlStr.Append(" AND (RateType = " + ((byte)SdlDB.RateTypeConsts.Unit).ToString() + " OR RateType = " + ((byte)SdlDB.RateTypeConsts.Adultpp).ToString() + ")");
                        break;
                    default:
                        break;
                }

                // Every entry's RateNameID is written even when repeated, e.g. 4, 4, 9 give "IN (
                // 4 , 4 , 9 )", which SQL treats like "IN ( 4 , 9 )".
                pSqlStr.Append(" AND RateNameID IN ( ");
                for (int i = 0; i < pRateNameCodes.Count; i++)
                {
                    if (i > 0)
                        pSqlStr.Append(" , ");
                    pSqlStr.Append(pRateNameCodes[i].RateNameID);
                }
                pSqlStr.Append(" ) AND ProductTypeID IN ( ");
                // A product type is skipped only when equal to the entry just before it, so a list
                // ordered by product type yields each type once; e.g. 5, 5, 7, 5 give "5 , 7 , 5".
                // Rate names and product types are filtered separately, so any listed rate name
                // combines with any listed product type.
                for (int i = 0; i < pRateNameCodes.Count; i++)
                {
                    if (i > 0 && pRateNameCodes[i].ProductTypeID == pRateNameCodes[i - 1].ProductTypeID)
                        continue;
                    else
                    {
                        if (i > 0)
                            pSqlStr.Append(" , ");
                        pSqlStr.Append(pRateNameCodes[i].ProductTypeID);
                    }
                }

                //UploadMonths
                pSqlStr.Append(" ) AND (YearVal>DATEPART(YEAR, GETDATE()) OR (YearVal=DATEPART(YEAR, GETDATE()) AND MonthVal>= DATEPART(MONTH, GETDATE())))");

                if (pCheckWebUpdated)
                {
                    switch (pSyncType)
                    {
                        case SdlReservation.SyncType.In1:
                            pSqlStr.Append(" AND Updated_In1 = @Updated");
                            break;
                        case SdlReservation.SyncType.eRes:
                            pSqlStr.Append(" AND Updated_eRes = @Updated");
                            break;
                        case SdlReservation.SyncType.Staah:
                            pSqlStr.Append(" AND Updated_Staah = @Updated");
                            break;
                        case SdlReservation.SyncType.SiteMinder:
                            pSqlStr.Append(" AND Updated_SiteMinder = @Updated");
                            break;
                        case SdlReservation.SyncType.BookingCom:
                            pSqlStr.Append(" AND Updated_BookingCom = @Updated");
                            break;
                        case SdlReservation.SyncType.NBridge:
                            pSqlStr.Append(" AND Updated_NBridge = @Updated");
                            break;
                        case SdlReservation.SyncType.Expedia:
                            pSqlStr.Append(" AND Updated_Expedia = @Updated");
                            break;
                        case SdlReservation.SyncType.TripAdvisor:
                            pSqlStr.Append(" AND Updated_TripAdvisor = @Updated");
                            break;
                        case SdlReservation.SyncType.Agoda:
                            pSqlStr.Append(" AND Updated_Agoda = @Updated");
                            break;
                        case SdlReservation.SyncType.Sabre:
                            pSqlStr.Append(" AND Updated_Sabre = @Updated");
                            break;
                        case SdlReservation.SyncType.MyAllocator:
                            // Rows already sent to MyAllocator and still holding an update ID are
                            // excluded until setRateUpdated with success or error IDs settles
                            // them.
                            pSqlStr.Append(" AND Updated_MyAllocator = @Updated AND MyAllocatorUpdateID IS NULL");
                            break;
                        case SdlReservation.SyncType.HostelWorld:
                            pSqlStr.Append(" AND Updated_HostelWorld = @Updated");
                            break;
                        // Unlisted sync types return null here, before any query runs.
                        default:
                            return pVals;
                    }
                }

                List<SqlParameter> pSqlParms = new List<SqlParameter>();
                pSqlParms.Add(new SqlParameter("@Updated", System.Data.SqlDbType.Bit));
                pSqlParms[0].Value = false;

                pVals = load(pSqlStr.ToString(), pSqlParms);
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not get web reservations",ex);
            }
            return pVals;
        }

        /// <summary>
        /// Returns the upload rows for one rate name and one product type at a venue from the
        /// current month on, or null when either ID is zero or less or nothing matches. Packages
        /// are excluded entirely; BookingCom, Expedia and Agoda are limited to Unit or Sliding
        /// rows, SiteMinder and Staah to Unit rows, and no channel room-code check is applied.
        /// </summary>
        public static RateValues[] getRate(int pVenueID, bool pCheckWebUpdated, SdlReservation.SyncType pSyncType, Int32 pRateNameID, 
            Int32 pProductTypeID)
        {
            RateValues[] pVals = null;
            if (pRateNameID <= 0 || pProductTypeID <= 0)
                return pVals;
            System.Text.StringBuilder pSqlStr = new System.Text.StringBuilder();
            try
            {
                pSqlStr.Append(" WHERE VenueID = " + pVenueID.ToString());
                //we are not supposed to upload deactive rates/restrictions.
                pSqlStr.Append(" AND IsActive = " + SdlDB.SQLBoolean(true));
                pSqlStr.Append(" AND IsPackage = " + SdlDB.SQLBoolean(false));
                switch(pSyncType)
                {
                    case SdlReservation.SyncType.BookingCom:
                    case SdlReservation.SyncType.Expedia:
                    case SdlReservation.SyncType.Agoda:
                        pSqlStr.Append(" AND (RateType = " + ((byte)SdlDB.RateTypeConsts.Unit).ToString() + " OR RateType = " + ((byte)SdlDB.RateTypeConsts.Sliding).ToString() + ")");
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        pSqlStr.Append(" AND RateType = " + ((byte)SdlDB.RateTypeConsts.Unit).ToString());
                        break;
                    case SdlReservation.SyncType.Staah:
                        pSqlStr.Append(" AND RateType = " + ((byte)SdlDB.RateTypeConsts.Unit).ToString());
                        break;
                }

                pSqlStr.Append(" AND RateNameID = " + pRateNameID.ToString());
                pSqlStr.Append(" AND ProductTypeID = " + pProductTypeID.ToString());
                
                //UploadMonths
                pSqlStr.Append(" AND (YearVal>DATEPART(YEAR, GETDATE()) OR (YearVal=DATEPART(YEAR, GETDATE()) AND MonthVal>= DATEPART(MONTH, GETDATE())))");

                // For a sync type without a flag column here the check is skipped, and rows come
                // back whatever their flags.
                if(pCheckWebUpdated)
                {
                    switch(pSyncType)
                    {
                        case SdlReservation.SyncType.In1:
                            pSqlStr.Append(" AND Updated_In1 = @Updated");
                            break;
                        case SdlReservation.SyncType.eRes:
                            pSqlStr.Append(" AND Updated_eRes = @Updated");
                            break;
                        case SdlReservation.SyncType.Staah:
                            pSqlStr.Append(" AND Updated_Staah = @Updated");
                            break;
                        case SdlReservation.SyncType.SiteMinder:
                            pSqlStr.Append(" AND Updated_SiteMinder = @Updated");
                            break;
                        case SdlReservation.SyncType.BookingCom:
                            pSqlStr.Append(" AND Updated_BookingCom = @Updated");
                            break;
                        case SdlReservation.SyncType.NBridge:
                            pSqlStr.Append(" AND Updated_NBridge = @Updated");
                            break;
                        case SdlReservation.SyncType.Expedia:
                            pSqlStr.Append(" AND Updated_Expedia = @Updated");
                            break;
                        case SdlReservation.SyncType.TripAdvisor:
                            pSqlStr.Append(" AND Updated_TripAdvisor = @Updated");
                            break;
                        case SdlReservation.SyncType.Agoda:
                            pSqlStr.Append(" AND Updated_Agoda = @Updated");
                            break;
                        case SdlReservation.SyncType.Sabre:
                            pSqlStr.Append(" AND Updated_Sabre = @Updated");
                            break;
                    }
                }
                List<SqlParameter> pSqlParms = new List<SqlParameter>();
                pSqlParms.Add(new SqlParameter("@Updated", System.Data.SqlDbType.Bit));
                pSqlParms[0].Value = false;

                pVals = load(pSqlStr.ToString(), pSqlParms);
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not get web reservations",ex);
            }
            return pVals;
        }

        /// <summary>
        /// Runs a SELECT on SdMonthRates with the given WHERE clause and optional parameters and
        /// turns each row into a RateValues entry; returns null when nothing matches. Any error,
        /// including a day list with fewer than 31 values or a value that is not a number, is
        /// logged without a venue and rethrown wrapped.
        /// </summary>
        private static RateValues[] load(string pWhere, List<SqlParameter> pParms = null)
        {
            int i = 0;
            int pMonthRateID = 0;
            int pProductID = 0;
            int pProductTypeID = 0;
            int pRateNameID = 0;
            int pVenueID = 0;
            // Working values only; each is overwritten from the current row before use.
            int pRateType = (int)SdlDB.RateTypeConsts.Sliding;
            int pMonth = 0;
            int pYear = 0;
            char[] p = new Char[] { ',' };
            string[] ratelist = null;
            string tmp = "";
            string RateList = "";
            string RateList2 = "";
            string RateList3 = "";
            string RateList4 = "";
            string RateList5 = "";
            string RateList6 = "";
            string RateList7 = "";
            string RateList8 = "";
            string RateList9p = "";
            string ChildList = "";
            string ChildList2 = "";
            string ChildList3 = "";
            string UnitList = "";
            string AdultppList = "";
            string Child1ppList = "";
            string Child2ppList = "";
            string Child3ppList = "";
            bool pIsActive = false;
            bool pIsPackage = false;
            RateValues[] pVals = null;
            try
            {
                string SQLStr = "SELECT MonthRateID,ProductID,ProductTypeID,VenueID,MonthVal,YearVal,RateType,IsActive,IsPackage,Single,Sharing,ExtraAdult,Adult4,Adult5,Adult6,Adult7,Adult8,Adult9p,Child1,Child2,Child3,Unit,Adultpp,Child1pp,Child2pp,Child3pp,Quantity,ChannelID,RateNameID FROM SdMonthRates (NOLOCK) " + pWhere;

                using (SqlConnection pSqlCon = SdlDB.newConnection())
                {
                    pSqlCon.Open();

                    // The ordering keeps rows of one product type and rate name together in month
                    // order, which bundleRatesPerRateCode relies on to join consecutive months.
                    SQLStr += " ORDER BY ProductTypeID,RateNameID,ProductID,YearVal,MonthVal";

                    using (SqlCommand pSqlCmd = new SqlCommand(SQLStr, pSqlCon))
                    {
                        // The SqlParameter objects are attached to this command; ADO.NET lets a
                        // parameter belong to one collection at a time, so the callers build new
                        // parameter objects on every call.
                        if (pParms != null)
                            foreach (SqlParameter pParm in pParms)
                                pSqlCmd.Parameters.Add(pParm);

                        using (SqlDataReader pSqlRead = pSqlCmd.ExecuteReader())
                        {
                            while (pSqlRead.Read())
                            {
                                // MonthVal is read with GetByte and YearVal with GetInt16, so
                                // those columns must stay tinyint and smallint or the reads throw.
                                pMonth = pSqlRead.GetByte(4);
                                pYear = pSqlRead.GetInt16(5);
                                pMonthRateID = SdlDB.SQLGetId(pSqlRead, 0);
                                pProductID = SdlDB.SQLGetId(pSqlRead, 1);
                                pProductTypeID = SdlDB.SQLGetId(pSqlRead, 2);
                                pVenueID = SdlDB.SQLGetId(pSqlRead, 3);
                                pRateType = pSqlRead.GetByte(6);
                                pRateNameID = SdlDB.SQLGetId(pSqlRead, 28);
                                // add appends a zeroed row with 31-slot arrays, or nothing when an
                                // equal row exists; the assignments below fill whichever row is
                                // last.
                                add(ref pVals, pProductID, pProductTypeID, pVenueID, pRateNameID, pRateType, pMonth, pYear);
                                pVals[pVals.Length - 1].mMonthRateID = pMonthRateID;
                                pVals[pVals.Length - 1].mProductID = pProductID;
                                pVals[pVals.Length - 1].mProductTypeID = pProductTypeID;
                                pVals[pVals.Length - 1].mVenueID = pVenueID;
                                pVals[pVals.Length - 1].mMonth = pSqlRead.GetByte(4);
                                pVals[pVals.Length - 1].mYear = pSqlRead.GetInt16(5);
                                pVals[pVals.Length - 1].mRateType = pRateType;
                                pVals[pVals.Length - 1].mRateNameID = pRateNameID;
                                pIsActive = pSqlRead.GetBoolean(7);
                                pVals[pVals.Length - 1].mIsActive = pIsActive;
                                pIsPackage = pSqlRead.GetBoolean(8);
                                pVals[pVals.Length - 1].mIsPackage = pIsPackage;
                                // The list variables hold the columns at the indexes read: value0
                                // Single (9), RateList Sharing (10), RateList2 ExtraAdult (11),
                                // RateList3 to RateList8 Adult4 to Adult9p (12–17), RateList9p
                                // Child1, ChildList and ChildList2 Child2 and Child3, ChildList3
                                // Unit, UnitList Adultpp, AdultppList to Child2ppList Child1pp to
                                // Child3pp, Child3ppList Quantity; the loops below put each into
                                // the array of its column.
                                string value0 = SdlDB.SQLGetString(pSqlRead, 9);
                                RateList = SdlDB.SQLGetString(pSqlRead, 10);
                                RateList2 = SdlDB.SQLGetString(pSqlRead, 11);
                                RateList3 = SdlDB.SQLGetString(pSqlRead, 12);
                                RateList4 = SdlDB.SQLGetString(pSqlRead, 13);
                                RateList5 = SdlDB.SQLGetString(pSqlRead, 14);
                                RateList6 = SdlDB.SQLGetString(pSqlRead, 15);
                                RateList7 = SdlDB.SQLGetString(pSqlRead, 16);
                                RateList8 = SdlDB.SQLGetString(pSqlRead, 17);
                                RateList9p = SdlDB.SQLGetString(pSqlRead, 18);
                                ChildList = SdlDB.SQLGetString(pSqlRead, 19);
                                ChildList2 = SdlDB.SQLGetString(pSqlRead, 20);
                                ChildList3 = SdlDB.SQLGetString(pSqlRead, 21);
                                UnitList = SdlDB.SQLGetString(pSqlRead, 22);
                                AdultppList = SdlDB.SQLGetString(pSqlRead, 23);
                                Child1ppList = SdlDB.SQLGetString(pSqlRead, 24);
                                Child2ppList = SdlDB.SQLGetString(pSqlRead, 25);
                                Child3ppList = SdlDB.SQLGetString(pSqlRead, 26);
                                pVals[pVals.Length - 1].mChannelID = SdlDB.SQLGetId(pSqlRead, 27);
                                // FORMAT '1,2,3,4,5,6'
                                tmp = value0;
                                // Split on commas gives one string per day and the loop reads the
                                // first 31; fewer entries throw and extra ones are ignored.
                                // Convert.ToDecimal parses with the current culture, the same
                                // culture save uses when it writes the values with ToString.
                                ratelist = tmp.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    // 22/10/09 - Single can be negative, when a restriction discount applies
                                    pVals[pVals.Length - 1].mSingle[i] = Convert.ToDecimal(ratelist[i]);
                                }
                                ratelist = RateList.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    // 22/10/09 - Sharing can be negative, when a restriction discount applies
                                    pVals[pVals.Length - 1].mSharing[i] = Convert.ToDecimal(ratelist[i]);
                                }
                                ratelist = RateList2.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    // 22/10/09 - ExtraAdult can be negative, when a restriction discount applies
                                    pVals[pVals.Length - 1].mExtraAdult[i] = Convert.ToDecimal(ratelist[i]);
                                }
                                // Adult4 to Adult9p may be empty; an empty list is skipped and
                                // keeps the zeros add put in, while an empty value in the other
                                // columns fails the load.
                                if (!string.IsNullOrEmpty(RateList3))
                                {
                                    ratelist = RateList3.Split(p);
                                    i = 0;
                                    for (; i < 31; i++)
                                    {
                                        pVals[pVals.Length - 1].mAdult4[i] = Convert.ToDecimal(ratelist[i]);
                                    }
                                }
                                if (!string.IsNullOrEmpty(RateList4))
                                {
                                    ratelist = RateList4.Split(p);
                                    i = 0;
                                    for (; i < 31; i++)
                                    {
                                        pVals[pVals.Length - 1].mAdult5[i] = Convert.ToDecimal(ratelist[i]);
                                    }
                                }
                                if (!string.IsNullOrEmpty(RateList5))
                                {
                                    ratelist = RateList5.Split(p);
                                    i = 0;
                                    for (; i < 31; i++)
                                    {
                                        pVals[pVals.Length - 1].mAdult6[i] = Convert.ToDecimal(ratelist[i]);
                                    }
                                }
                                if (!string.IsNullOrEmpty(RateList6))
                                {
                                    ratelist = RateList6.Split(p);
                                    i = 0;
                                    for (; i < 31; i++)
                                    {
                                        pVals[pVals.Length - 1].mAdult7[i] = Convert.ToDecimal(ratelist[i]);
                                    }
                                }
                                if (!string.IsNullOrEmpty(RateList7))
                                {
                                    ratelist = RateList7.Split(p);
                                    i = 0;
                                    for (; i < 31; i++)
                                    {
                                        pVals[pVals.Length - 1].mAdult8[i] = Convert.ToDecimal(ratelist[i]);
                                    }
                                }
                                if (!string.IsNullOrEmpty(RateList8))
                                {
                                    ratelist = RateList8.Split(p);
                                    i = 0;
                                    for (; i < 31; i++)
                                    {
                                        pVals[pVals.Length - 1].mAdult9p[i] = Convert.ToDecimal(ratelist[i]);
                                    }
                                }
                                ratelist = RateList9p.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].mChild1[i] = Convert.ToDecimal(ratelist[i]);
                                }
                                ratelist = ChildList.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].mChild2[i] = Convert.ToDecimal(ratelist[i]);
                                }
                                ratelist = ChildList2.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].mChild3[i] = Convert.ToDecimal(ratelist[i]);
                                }
                                ratelist = ChildList3.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    // 22/10/09 - Unit can be negative, when a restriction discount applies
                                    pVals[pVals.Length - 1].mUnit[i] = Convert.ToDecimal(ratelist[i]);
                                }
                                ratelist = UnitList.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].mAdultpp[i] = Convert.ToDecimal(ratelist[i]);
                                }
                                ratelist = AdultppList.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].mChild1pp[i] = Convert.ToDecimal(ratelist[i]);
                                }
                                ratelist = Child1ppList.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].mChild2pp[i] = Convert.ToDecimal(ratelist[i]);
                                }
                                ratelist = Child2ppList.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].mChild3pp[i] = Convert.ToDecimal(ratelist[i]);
                                }
                                ratelist = Child3ppList.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    // Quantity values are parsed as integers.
                                    pVals[pVals.Length - 1].mQuantity[i] = Convert.ToInt32(ratelist[i]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // No venue is known here, so the log entry carries -1.
                SdlDB.WriteLog(ex, -1, SdlDB.LogType.System);
                throw new Exception("Could not load the Rate",ex);
            }
            return pVals;
        }

        /// <summary>
        /// The API counterpart of load: selects with the given WHERE clause and returns
        /// APIRateValues rows, or null when none match. Each row's RateType becomes its
        /// RateTypeConsts name, and only that type's arrays are parsed: Sliding fills Single to
        /// Child3, Unit fills Unit, Adultpp fills Adultpp and Child1pp to Child3pp, and every other
        /// array keeps the zeros from add. Errors close the connection, are logged without a venue
        /// and rethrown wrapped.
        /// </summary>
        private static APIRateValues[] APILoadRates(string pWhereSTR)
        {
            int i = 0;
            int pMonthRateID = 0;
            int pProductTypeID = 0;
            int pMonth = 0;
            int pYear = 0;
            string pRateType = SdlDB.RateTypeConsts.Sliding.ToString();
            char[] p = new Char[] { ',' };
            string[] ratelist = null;
            string tmp = "";
            string RateList = "";
            string RateList2 = "";
            string RateList3 = "";
            string RateList4 = "";
            string RateList5 = "";
            string RateList6 = "";
            string RateList7 = "";
            string RateList8 = "";
            string RateList9p = "";
            string ChildList = "";
            string ChildList2 = "";
            string ChildList3 = "";
            string UnitList = "";
            string AdultppList = "";
            string Child1ppList = "";
            string Child2ppList = "";
            string Child3ppList = "";
            SqlConnection pSqlCon = SdlDB.newConnection();
            SqlDataReader pSqlRead = null;
            APIRateValues[] pVals = null;
            try
            {
                string SQLStr = "SELECT MonthRateID,ProductTypeID,MonthVal,YearVal,RateType,Single,Sharing,ExtraAdult,Adult4,Adult5,Adult6,Adult7,Adult8,Adult9p,Child1,Child2,Child3,Unit,Adultpp,Child1pp,Child2pp,Child3pp FROM SdMonthRates (NOLOCK) " + pWhereSTR;

                pSqlCon.Open();
                SqlCommand pSqlCmd = new SqlCommand(SQLStr + " ORDER BY ProductTypeID,RateNameID,ProductID,YearVal,MonthVal", pSqlCon);
                pSqlRead = pSqlCmd.ExecuteReader();
                while (pSqlRead.Read())
                {
                    pMonth = pSqlRead.GetByte(2);
                    pYear = pSqlRead.GetInt16(3);
                    pMonthRateID = SdlDB.SQLGetId(pSqlRead, 0);
                    pProductTypeID = SdlDB.SQLGetId(pSqlRead, 1);
                    // Enum.Parse on the numeric text gives the enum value with that number and
                    // ToString its name; a number with no defined name stays as digits.
                    pRateType = Enum.Parse(typeof(SdlDB.RateTypeConsts), Convert.ToString(pSqlRead.GetByte(4))).ToString();
                    add(ref pVals, pProductTypeID, pRateType, pMonth, pYear);
                    pVals[pVals.Length - 1].MonthRateID = pMonthRateID;
                    pVals[pVals.Length - 1].RoomTypeID = pProductTypeID;
                    pVals[pVals.Length - 1].Month = pMonth;
                    pVals[pVals.Length - 1].Year = pYear;
                    pVals[pVals.Length - 1].RateType = pRateType;
                    // Columns by variable: ChildList Single (5), RateList Sharing (6), RateList2
                    // ExtraAdult (7), RateList3 to RateList8 Adult4 to Adult9p, RateList9p Child1,
                    // ChildList2 and ChildList3 Child2 and Child3, UnitList Unit, AdultppList
                    // Adultpp, and the ChildNppList variables their own columns.
                    ChildList = SdlDB.SQLGetString(pSqlRead, 5);
                    RateList = SdlDB.SQLGetString(pSqlRead, 6);
                    RateList2 = SdlDB.SQLGetString(pSqlRead, 7);
                    RateList3 = SdlDB.SQLGetString(pSqlRead, 8);
                    RateList4 = SdlDB.SQLGetString(pSqlRead, 9);
                    RateList5 = SdlDB.SQLGetString(pSqlRead, 10);
                    RateList6 = SdlDB.SQLGetString(pSqlRead, 11);
                    RateList7 = SdlDB.SQLGetString(pSqlRead, 12);
                    RateList8 = SdlDB.SQLGetString(pSqlRead, 13);
                    RateList9p = SdlDB.SQLGetString(pSqlRead, 14);
                    ChildList2 = SdlDB.SQLGetString(pSqlRead, 15);
                    ChildList3 = SdlDB.SQLGetString(pSqlRead, 16);
                    UnitList = SdlDB.SQLGetString(pSqlRead, 17);
                    AdultppList = SdlDB.SQLGetString(pSqlRead, 18);
                    Child1ppList = SdlDB.SQLGetString(pSqlRead, 19);
                    Child2ppList = SdlDB.SQLGetString(pSqlRead, 20);
                    Child3ppList = SdlDB.SQLGetString(pSqlRead, 21);
                    // The rate type is read again as a byte and compared with the enum's integer
                    // values.
                    switch (pSqlRead.GetByte(4))
                    {
                        case (int)SdlDB.RateTypeConsts.Sliding:
                            tmp = ChildList;// FORMAT '1,2,3,4,5,6'
                            ratelist = tmp.Split(p);
                            i = 0;
                            for (; i < 31; i++)
                            {
                                pVals[pVals.Length - 1].Single[i] = Convert.ToDecimal(ratelist[i]);
                            }
                            ratelist = RateList.Split(p);
                            i = 0;
                            for (; i < 31; i++)
                            {
                                pVals[pVals.Length - 1].Sharing[i] = Convert.ToDecimal(ratelist[i]);
                            }
                            ratelist = RateList2.Split(p);
                            i = 0;
                            for (; i < 31; i++)
                            {
                                // The ExtraAdult column fills Adult3.
                                pVals[pVals.Length - 1].Adult3[i] = Convert.ToDecimal(ratelist[i]);
                            }
                            if (!string.IsNullOrEmpty(RateList3))
                            {
                                ratelist = RateList3.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].Adult4[i] = Convert.ToDecimal(ratelist[i]);
                                }
                            }
                            if (!string.IsNullOrEmpty(RateList4))
                            {
                                ratelist = RateList4.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].Adult5[i] = Convert.ToDecimal(ratelist[i]);
                                }
                            }
                            if (!string.IsNullOrEmpty(RateList5))
                            {
                                ratelist = RateList5.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].Adult6[i] = Convert.ToDecimal(ratelist[i]);
                                }
                            }
                            if (!string.IsNullOrEmpty(RateList6))
                            {
                                ratelist = RateList6.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].Adult7[i] = Convert.ToDecimal(ratelist[i]);
                                }
                            }
                            if (!string.IsNullOrEmpty(RateList7))
                            {
                                ratelist = RateList7.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].Adult8[i] = Convert.ToDecimal(ratelist[i]);
                                }
                            }
                            if (!string.IsNullOrEmpty(RateList8))
                            {
                                ratelist = RateList8.Split(p);
                                i = 0;
                                for (; i < 31; i++)
                                {
                                    pVals[pVals.Length - 1].Adult9p[i] = Convert.ToDecimal(ratelist[i]);
                                }
                            }
                            ratelist = RateList9p.Split(p);
                            i = 0;
                            for (; i < 31; i++)
                            {
                                pVals[pVals.Length - 1].Child1[i] = Convert.ToDecimal(ratelist[i]);
                            }
                            ratelist = ChildList2.Split(p);
                            i = 0;
                            for (; i < 31; i++)
                            {
                                pVals[pVals.Length - 1].Child2[i] = Convert.ToDecimal(ratelist[i]);
                            }
                            ratelist = ChildList3.Split(p);
                            i = 0;
                            for (; i < 31; i++)
                            {
                                pVals[pVals.Length - 1].Child3[i] = Convert.ToDecimal(ratelist[i]);
                            }
                            break;
                        case (int)SdlDB.RateTypeConsts.Unit:
                            ratelist = UnitList.Split(p);
                            i = 0;
                            for (; i < 31; i++)
                            {
                                pVals[pVals.Length - 1].Unit[i] = Convert.ToDecimal(ratelist[i]);
                            }
                            break;
                        case (int)SdlDB.RateTypeConsts.Adultpp:
                            ratelist = AdultppList.Split(p);
                            i = 0;
                            for (; i < 31; i++)
                            {
                                pVals[pVals.Length - 1].Adultpp[i] = Convert.ToDecimal(ratelist[i]);
                            }
                            ratelist = Child1ppList.Split(p);
                            i = 0;
                            for (; i < 31; i++)
                            {
                                pVals[pVals.Length - 1].Child1pp[i] = Convert.ToDecimal(ratelist[i]);
                            }
                            ratelist = Child2ppList.Split(p);
                            i = 0;
                            for (; i < 31; i++)
                            {
                                pVals[pVals.Length - 1].Child2pp[i] = Convert.ToDecimal(ratelist[i]);
                            }
                            ratelist = Child3ppList.Split(p);
                            i = 0;
                            for (; i < 31; i++)
                            {
                                pVals[pVals.Length - 1].Child3pp[i] = Convert.ToDecimal(ratelist[i]);
                            }
                            break;
                    }
                }
                pSqlRead.Close();
                pSqlCon.Close();
            }
            catch (Exception ex)
            {
                pSqlCon.Close();
                SdlDB.WriteLog(ex, -1, SdlDB.LogType.System);
                throw new Exception("Could not load the Rate",ex);
            }
            return pVals;
        }

        /// <summary>
        /// Writes mRateVals back for one month of one rate name at one venue: that month's stored
        /// rows are deleted, then each row with a product or product type is inserted and its new
        /// MonthRateID written back into mRateVals. The delete key comes from the first row, so all
        /// rows are expected to share its month, year, rate name and venue. Returns false when
        /// mRateVals is null or the first row has neither venue nor channel, otherwise true; errors
        /// close the connection, are logged and rethrown wrapped.
        /// </summary>
        public bool save(bool pUpdatedLordalia = true)
        {
            int i = 0;
            string pSqlStr;
            SqlCommand pSqlCmd;
            SqlConnection pSqlCon = SdlDB.newConnection();
            if (mRateVals == null)
                return false;
            try
            {
                pSqlCon.Open();
                // to drop 
                if (this.mRateVals.Length > 0)
                {
                    // Stops only when both the venue and the channel of the first row are zero or
                    // less.
                    if (this.mRateVals[0].mVenueID <= 0 && this.mRateVals[0].mChannelID <= 0)
                        return false;

                    // Removes every product and product-type row of that month and rate name at
                    // the venue, including rows not present in mRateVals.
                    pSqlStr = "DELETE FROM SdMonthRates WHERE MonthVal=" + mRateVals[0].mMonth.ToString() + " AND YearVal=" + mRateVals[0].mYear.ToString() + " AND RateNameID=" + mRateVals[0].mRateNameID.ToString() + " AND VenueID=" + mRateVals[0].mVenueID.ToString();
                    pSqlCmd = new SqlCommand(pSqlStr, pSqlCon);
                    // The delete and the inserts run as separate statements without a transaction,
                    // so an error part-way leaves the month deleted with only the rows inserted
                    // before the error.
                    pSqlCmd.ExecuteNonQuery();
                }
                for (int x = 0; x < mRateVals.Length; x++)
                {
                    // Rows with neither key set are skipped and keep their old MonthRateID.
                    if(mRateVals[x].mProductTypeID <= 0 && mRateVals[x].mProductID <= 0)
                        continue;

                    // Adult4 to Adult9p are named only when their arrays exist, so the VALUES list
                    // below adds a value for exactly the same arrays, in the same order.
                    pSqlStr = "INSERT INTO SdMonthRates (ProductID,ProductTypeID,VenueID,MonthVal,YearVal,RateType,RateNameID,IsActive,IsPackage,Single,Sharing,ExtraAdult";
                    pSqlStr += mRateVals[x].mAdult4 != null ? ",Adult4" : "";
                    pSqlStr += mRateVals[x].mAdult5 != null ? ",Adult5" : "";
                    pSqlStr += mRateVals[x].mAdult6 != null ? ",Adult6" : "";
                    pSqlStr += mRateVals[x].mAdult7 != null ? ",Adult7" : "";
                    pSqlStr += mRateVals[x].mAdult8 != null ? ",Adult8" : "";
                    pSqlStr += mRateVals[x].mAdult9p != null ? ",Adult9p" : "";
                    // The channel flags follow the price columns; the In1, TripAdvisor,
                    // MyAllocator and HostelWorld flag columns are not named, so they take
                    // whatever the table supplies.
                    pSqlStr += ",Child1,Child2,Child3,Unit,Adultpp,Child1pp,Child2pp,Child3pp,Quantity,ChannelID,Updated_eRes,Updated_Staah,Updated_SiteMinder,Updated_BookingCom,Updated_NBridge,Updated_Expedia,Updated_Agoda,Updated_Lordalia,Updated_Sabre) OUTPUT inserted.MonthRateID " +
                    "VALUES (" + SdlDB.SQLSetIdStr(mRateVals[x].mProductID) + "," + SdlDB.SQLSetIdStr(mRateVals[x].mProductTypeID) + "," + SdlDB.SQLSetIdStr(mRateVals[x].mVenueID) +
                    "," + ((byte)mRateVals[x].mMonth).ToString() + "," + ((short)mRateVals[x].mYear).ToString() + "," + ((byte)mRateVals[x].mRateType).ToString() + "," + SdlDB.SQLSetIdStr(mRateVals[x].mRateNameID) + 
                    "," + SdlDB.SQLBoolean(mRateVals[x].mIsActive) + "," + SdlDB.SQLBoolean(mRateVals[x].mIsPackage);
                    // Each array becomes one quoted text of 31 comma-joined values; the loop adds
                    // a comma after every value and Substring removes the last one. Decimal
                    // ToString uses the current culture.
                    pSqlStr += ",'";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mSingle[i].ToString() + ",";
                    }
                    pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    pSqlStr += "','";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mSharing[i].ToString() + ",";
                    }
                    pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    pSqlStr += "','";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mExtraAdult[i].ToString() + ",";
                    }
                    pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    if (mRateVals[x].mAdult4 != null)
                    {
                        pSqlStr += "','";
                        i = 0;
                        for (; i < 31; i++)
                        {
                            pSqlStr += mRateVals[x].mAdult4[i].ToString() + ",";
                        }
                        pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    }
                    if (mRateVals[x].mAdult5 != null)
                    {
                        pSqlStr += "','";
                        i = 0;
                        for (; i < 31; i++)
                        {
                            pSqlStr += mRateVals[x].mAdult5[i].ToString() + ",";
                        }
                        pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    }
                    if (mRateVals[x].mAdult6 != null)
                    {
                        pSqlStr += "','";
                        i = 0;
                        for (; i < 31; i++)
                        {
                            pSqlStr += mRateVals[x].mAdult6[i].ToString() + ",";
                        }
                        pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    }
                    if (mRateVals[x].mAdult7 != null)
                    {
                        pSqlStr += "','";
                        i = 0;
                        for (; i < 31; i++)
                        {
                            pSqlStr += mRateVals[x].mAdult7[i].ToString() + ",";
                        }
                        pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    }
                    if (mRateVals[x].mAdult8 != null)
                    {
                        pSqlStr += "','";
                        i = 0;
                        for (; i < 31; i++)
                        {
                            pSqlStr += mRateVals[x].mAdult8[i].ToString() + ",";
                        }
                        pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    }
                    if (mRateVals[x].mAdult9p != null)
                    {
                        pSqlStr += "','";
                        i = 0;
                        for (; i < 31; i++)
                        {
                            pSqlStr += mRateVals[x].mAdult9p[i].ToString() + ",";
                        }
                        pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    }
                    pSqlStr += "','";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mChild1[i].ToString() + ",";
                    }
                    pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    pSqlStr += "','";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mChild2[i].ToString() + ",";
                    }
                    pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    pSqlStr += "','";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mChild3[i].ToString() + ",";
                    }
                    pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    pSqlStr += "','";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mUnit[i].ToString() + ",";
                    }
                    pSqlStr += "','";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mAdultpp[i].ToString() + ",";
                    }
                    pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    pSqlStr += "','";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mChild1pp[i].ToString() + ",";
                    }
                    pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    pSqlStr += "','";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mChild2pp[i].ToString() + ",";
                    }
                    pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    pSqlStr += "','";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mChild3pp[i].ToString() + ",";
                    }
                    pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    pSqlStr += "','";
                    i = 0;
                    for (; i < 31; i++)
                    {
                        pSqlStr += mRateVals[x].mQuantity[i].ToString() + ",";
                    }
                    pSqlStr = pSqlStr.Substring(0, pSqlStr.Length - 1);
                    // Every channel's Updated_* flag is written as false, so the new rows are
                    // picked up again by the getRate queries with pCheckWebUpdated set.
                    // Updated_Lordalia follows pUpdatedLordalia.
                    pSqlStr += "'," + SdlDB.SQLSetIdStr(mRateVals[x].mChannelID) + "," + SdlDB.SQLBoolean(false) + "," + SdlDB.SQLBoolean(false) + 
                        "," + SdlDB.SQLBoolean(false) + "," + SdlDB.SQLBoolean(false) + "," + SdlDB.SQLBoolean(false) + "," + SdlDB.SQLBoolean(false) + 
                        "," + SdlDB.SQLBoolean(false) + "," + SdlDB.SQLBoolean(pUpdatedLordalia) + "," + SdlDB.SQLBoolean(false) + ")";
                    pSqlCmd = new SqlCommand(pSqlStr, pSqlCon);
                    // OUTPUT inserted.MonthRateID makes the INSERT return the new ID as a scalar;
                    // storing it lets the RateValues form of setRateUpdated flag these rows later.
                    this.mRateVals[x].mMonthRateID = (int)pSqlCmd.ExecuteScalar();
                }
                pSqlCon.Close();
            }
            catch (Exception ex)
            {
                pSqlCon.Close();
                SdlDB.WriteLog(ex, -1, SdlDB.LogType.System);
                throw new Exception("Could not save the Rate",ex);
            }
            return true;
        }

        /// <summary>
        /// Rows still to send to BookingSuite (Updated_Lordalia false), from this month on. A venue
        /// that is not authorised yields none. Unlike the other queries, the date cut-off uses the
        /// application server clock.
        /// </summary>
        public static SdhRate getCRSRates(int pVenueID)
        {
            // The returned instance is never null; its mRateVals is null when no row qualifies,
            // and mRateNameID stays -1 because the empty constructor is used.
            SdhRate pRate = new SdhRate();
            System.Text.StringBuilder pSqlStr = new System.Text.StringBuilder();
            try
            {
                pSqlStr.Append(" WHERE VenueID = " + pVenueID.ToString());
                //venue is authorised or not ... 
                pSqlStr.Append(" AND ((SELECT BookingSuiteAuthorised FROM SdVenues (NOLOCK) WHERE VenueID = " + pVenueID.ToString() + ") = " + SdlDB.SQLBoolean(true) + ")");
                // remaining scenarios
                pSqlStr.Append(" AND IsActive = " + SdlDB.SQLBoolean(true));
                pSqlStr.Append(" AND Updated_Lordalia = " + SdlDB.SQLBoolean(false));
                pSqlStr.Append(" AND ((Yearval = " + DateTime.Now.Year.ToString() + " AND MonthVal >= " + DateTime.Now.Month.ToString()
                    + ") OR YearVal > " + DateTime.Now.Year.ToString() + ")");
                pRate.mRateVals = load(pSqlStr.ToString());
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not get CRS Rates",ex);
            }
            return pRate;
        }


        /// <summary>
        /// Lists the first day of each month, from the current month on by the application clock,
        /// that has product-type rows for a rate name at a venue, in ascending order. A rate name
        /// of zero or less gives an empty list; errors close the connection and are rethrown
        /// wrapped without being logged.
        /// </summary>
        public static List<DateTime> getAccomSavedDates(int pRateNameID, int pVenueID)
        {
            DateTime pDate;
            List<DateTime> pDates = new List<DateTime>();

            SqlConnection pSqlCon = SdlDB.newConnection();
            SqlDataReader pSqlRead = null;

            if (pRateNameID <= 0)
                return pDates;

            try
            {
                // GROUP BY YearVal, MonthVal gives one row per month however many room types it
                // has.
                string SQLStr = "SELECT YearVal, MonthVal FROM SdMonthRates (NOLOCK) WHERE RateNameID=" + pRateNameID.ToString() + 
                    " AND ProductTypeID IS NOT NULL AND VenueID = " + pVenueID.ToString() + " GROUP BY YearVal, MonthVal ORDER BY YearVal, MonthVal";

                pSqlCon.Open();
                SqlCommand pSqlCmd = new SqlCommand(SQLStr, pSqlCon);
                pSqlRead = pSqlCmd.ExecuteReader();
                while (pSqlRead.Read())
                {
                    // YearVal (16-bit) and MonthVal (byte) build the first day of that month.
                    pDate = new DateTime(pSqlRead.GetInt16(0), pSqlRead.GetByte(1), 1);
                    // Past months are dropped here rather than in SQL: rows of an earlier year, or
                    // of this year before the current month, are skipped.
                    if (DateTime.Now.Year > pDate.Year)
                        continue;
                    if (DateTime.Now.Year == pDate.Year && DateTime.Now.Month > pDate.Month)
                        continue;

                    pDates.Add(pDate);
                }
                pSqlRead.Close();
                pSqlCon.Close();
            }
            catch (Exception ex)
            {
                pSqlCon.Close();
                throw new Exception("Could not load the Dates",ex);
            }
            return pDates;
        }

        /// <summary>
        /// Reads the rate type stored for one product type, rate name, month and venue, defaulting
        /// to Sliding when an ID is zero or less, no row exists, the value is NULL or the query
        /// fails. pChannelID and pIsLiteChannel only appear in the error log text.
        /// </summary>
        public static SdlDB.RateTypeConsts getRateType(int pProductTypeID, int pRateNameID, DateTime pDate, int pVenueID, int pChannelID, bool pIsLiteChannel)
        {
            SdlDB.RateTypeConsts pVal = SdlDB.RateTypeConsts.Sliding;

            if (pRateNameID <= 0)
                return pVal;
            if (pProductTypeID <= 0 || pVenueID <= 0)
                return pVal;
            try
            {
                // The day of pDate is ignored; only its month and year select the row.
                string SQLStr = "SELECT RateType FROM SdMonthRates (NOLOCK) WHERE VenueID = " + pVenueID.ToString() + " AND RateNameID=" + pRateNameID.ToString() + " AND MonthVal=" + pDate.Month.ToString() + " AND YearVal=" + pDate.Year.ToString() + " AND ProductTypeID=" + pProductTypeID.ToString();

                using (SqlConnection pSqlCon = SdlDB.newConnection())
                using (SqlCommand pSqlCmd = new SqlCommand(SQLStr, pSqlCon))
                {
                    pSqlCon.Open();

                    using (SqlDataReader pSqlRead = pSqlCmd.ExecuteReader())
                    {
                        // Only the first row returned is read.
                        if (pSqlRead.Read() && pSqlRead.IsDBNull(0) == false)
                            pVal = (SdlDB.RateTypeConsts)Convert.ToInt32(pSqlRead.GetValue(0));
                    }
                }
            }
            catch (Exception ex)
            {
                string pExMsg = "Could not get RateType\n" +
                    "ProductTypeID=" + pProductTypeID.ToString() + "\n" +
                    "RateNameID=" + pRateNameID.ToString() + "\n" +
                    "Date=" + pDate.ToString() + "\n" +
                    "ChannelID=" + pChannelID.ToString() + "\n" +
                    "IsLiteChannel=" + (pIsLiteChannel == true ? "True" : "False") + "\n" +
                    "Defaulting to Sliding Rate";
                // The error is logged through APIWriteLog and not rethrown, so callers continue
                // with Sliding.
                SdlDB.APIWriteLog(pVenueID, new Exception(pExMsg, ex), SdlDB.LogType.System);
            }
            return pVal;
        }

        //Gets the rate name for the specified channelID by checking the rate codes first, then falling back to the channel's rate.
        public static int getRateNameID(int pVenueID, string pRateCode, int pProductTypeID, SdlDB.ChannelID pChannelID)
        {
            // Returns -1 for a null or empty code, and also when neither lookup finds a rate name;
            // both lookups accept only rate names with at least one SdMonthRates row at the venue.
            // When several rows match, the first one the database returns is used.
            int pRateNameID = -1;
            if (string.IsNullOrEmpty(pRateCode))
                return pRateNameID;

            System.Text.StringBuilder pSqlStr = new System.Text.StringBuilder();
            try
            {
                using (SqlConnection pSqlCon = SdlDB.newConnection())
                {
                    pSqlCon.Open();

                    pSqlStr.Append("SELECT RateNameID FROM SXRateCodes (NOLOCK)");
                    pSqlStr.Append(" WHERE VenueID = " + pVenueID.ToString());
                    pSqlStr.Append(" AND ChannelID = " + ((int)pChannelID).ToString());
                    pSqlStr.Append(" AND ProductTypeID = " + pProductTypeID.ToString());
                    // The rate code is the only text value and is passed as a parameter.
                    pSqlStr.Append(" AND RateCode = @RateCode");
                    pSqlStr.Append(" AND RateNameID IN (SELECT RateNameID FROM SdMonthRates (NOLOCK) WHERE VenueID = " + pVenueID.ToString() + ")");

                    using (SqlCommand pSqlCmd = new SqlCommand(pSqlStr.ToString(), pSqlCon))
                    {
                        pSqlCmd.Parameters.AddWithValue("@RateCode", pRateCode);
                        using (SqlDataReader pSqlRead = pSqlCmd.ExecuteReader())
                        {
                            if (pSqlRead.Read())
                                pRateNameID = SdlDB.SQLGetId(pSqlRead, 0);
                        }
                    }

                    // The fallback ignores the product type and the code and takes the RateNameID
                    // slot of the channel's venue row.
                    if (pRateNameID <= 0)
                    {
                        //no rate for the channel is selected so check channel rates
                        pSqlStr = new System.Text.StringBuilder();
                        pSqlStr.Append("SELECT RateNameID FROM SdVenueChannels (NOLOCK)");
                        pSqlStr.Append(" WHERE VenueID = " + pVenueID.ToString());
                        pSqlStr.Append(" AND ChannelID = " + ((int)pChannelID).ToString());
                        pSqlStr.Append(" AND RateNameID IN (SELECT RateNameID FROM SdMonthRates (NOLOCK) WHERE VenueID = " + pVenueID.ToString() + ")");


                        using (SqlCommand pSqlCmd = new SqlCommand(pSqlStr.ToString(), pSqlCon))
                        using (SqlDataReader pSqlRead = pSqlCmd.ExecuteReader())
                        {
                            if (pSqlRead.Read())
                                pRateNameID = SdlDB.SQLGetId(pSqlRead, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Error getting RateNameID", ex);
            }
            return pRateNameID;
        }

        /// <summary>
        /// One rate code a channel uses for a rate name and product type at a venue, as read by
        /// getRateCodeInfos; RateName is the channel's own name for the rate.
        /// </summary>
        public struct RateCodeInfo
        {
            public int VenueID;
            public int ChannelID;
            public int RateNameID;
            public int ProductTypeID;
            public string RateCode;
            public string RateName;
        }

        /// <summary>
        /// Carries a rate, rate name, product and venue together with arrival and departure dates.
        /// </summary>
        public struct RateStruct
        {
            public int RateID;
            public int RateNameID;
            public int ProductID;
            public int VenueID;
            public DateTime DateArrival;
            public DateTime DateDeparture;
        }

        //Loads rate info for the specified channel
        public static List<RateCodeInfo> getRateCodeInfos(int pVenueID, SdlReservation.SyncType pSyncType)
        {
            // Returns an empty list when the sync type maps to no channel or is not listed below;
            // errors are logged and rethrown wrapped.
            List<RateCodeInfo> pInfos = new List<RateCodeInfo>();
            System.Text.StringBuilder pSqlStr = new System.Text.StringBuilder();
            try
            {
                // SdlReservation.GetChannelID maps the sync type to a channel ID; zero or less
                // yields the empty list.
                int pChannelID = SdlReservation.GetChannelID(pSyncType);
                if (pChannelID <= 0) return pInfos;
                
                // The rate name text comes from SxChannelRates by a TOP 1 subquery, and only rate
                // names with a SxChannelRates row for the channel are included. @ChannelID appears
                // three times but is bound once.
                pSqlStr.Append("SELECT RateNameID,ProductTypeID,RateCode,(SELECT TOP 1 RateName FROM SxChannelRates (NOLOCK) WHERE SxChannelRates.VenueID=SxRateCodes.VenueID AND SxChannelRates.RateNameID=SxRateCodes.RateNameID AND ChannelID = @ChannelID) FROM SxRateCodes (NOLOCK) WHERE VenueID = " + pVenueID.ToString() + " AND ChannelID = @ChannelID");
                pSqlStr.Append(" AND RateNameID IN (SELECT RateNameID FROM SXChannelRates (NOLOCK) WHERE VenueID = " + pVenueID.ToString() + " AND ChannelID = @ChannelID)");
                // MyAllocator rows with a NULL code pass the SQL filter, but the loop below drops
                // every row whose code is empty, for all sync types.
                if (pSyncType != SdlReservation.SyncType.MyAllocator)
                    pSqlStr.Append(" AND RateCode IS NOT NULL ");
                // The room type needs the channel's room and hotel codes set and not '?'; unlike
                // getRate, no Rate1Code is required.
                pSqlStr.Append(" AND ProductTypeID IN (SELECT ProductTypeID FROM SdRoomTypes (NOLOCK) WHERE VenueID = " + pVenueID.ToString());
                switch (pSyncType)
                {
                    case SdlReservation.SyncType.In1:
                        pSqlStr.Append(" AND (In1RoomCode IS NOT NULL AND In1RoomCode <> '?' AND (In1HotelCode IS NOT NULL AND In1HotelCode <> '?')))");
                        break;
                    case SdlReservation.SyncType.NBridge:
                        pSqlStr.Append(" AND (NBridgeRoomCode IS NOT NULL AND NBridgeRoomCode <> '?' AND (NBridgeHotelCode IS NOT NULL AND NBridgeHotelCode <> '?')))");
                        break;
                    case SdlReservation.SyncType.Staah:
                        pSqlStr.Append(" AND (StaahRoomCode IS NOT NULL AND StaahRoomCode <> '?' AND (StaahHotelCode IS NOT NULL AND StaahHotelCode <> '?')))");
                        break;
                    case SdlReservation.SyncType.BookingCom:
                        pSqlStr.Append(" AND (BookingComRoomCode IS NOT NULL AND BookingComRoomCode <> '?') AND (BookingComHotelCode IS NOT NULL AND BookingComHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.Expedia:
                        pSqlStr.Append(" AND (ExpediaRoomCode IS NOT NULL AND ExpediaRoomCode <> '?') AND (ExpediaHotelCode IS NOT NULL AND ExpediaHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.SiteMinder:
                        pSqlStr.Append(" AND (SiteMinderRoomCode IS NOT NULL AND SiteMinderRoomCode <> '?') AND (SiteMinderHotelCode IS NOT NULL AND SiteMinderHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.Agoda:
                        pSqlStr.Append(" AND (AgodaRoomCode IS NOT NULL AND AgodaRoomCode <> '?') AND (AgodaHotelCode IS NOT NULL AND AgodaHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.eRes:
                        pSqlStr.Append(" AND (eResRoomCode IS NOT NULL AND eResRoomCode <> '?') AND (eResHotelCode IS NOT NULL AND eResHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.Sabre:
                        pSqlStr.Append(" AND (SabreRoomCode IS NOT NULL AND SabreRoomCode <> '?') AND (SabreHotelCode IS NOT NULL AND SabreHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.MyAllocator:
                        pSqlStr.Append(" AND (MyAllocatorRoomCode IS NOT NULL AND MyAllocatorRoomCode <> '?') AND (MyAllocatorHotelCode IS NOT NULL AND MyAllocatorHotelCode <> '?'))");
                        break;
                    case SdlReservation.SyncType.HostelWorld:
                        pSqlStr.Append(" AND (HostelWorldRoomCode IS NOT NULL AND HostelWorldRoomCode <> '?') AND (HostelWorldHotelCode IS NOT NULL AND HostelWorldHotelCode <> '?'))");
                        break;
                    default:
                        return pInfos; //User is requesting for rates of a very odd channel so just quit
                }

                using (SqlConnection pSqlCon = SdlDB.newConnection())
                {
                    pSqlCon.Open();

                    using (SqlCommand pSqlCmd = new SqlCommand(pSqlStr.ToString(), pSqlCon))
                    {
                        pSqlCmd.Parameters.Add(new SqlParameter("@ChannelID", System.Data.SqlDbType.Int));
                        pSqlCmd.Parameters[0].Value = pChannelID;
                        
                        using (SqlDataReader pSqlRead = pSqlCmd.ExecuteReader())
                        {
                            while (pSqlRead.Read())
                            {
                                string pRateCode = SdlDB.SQLGetString(pSqlRead, 2);
                                if (!string.IsNullOrEmpty(pRateCode))
                                {
                                    RateCodeInfo pInfo = new RateCodeInfo();
                                    pInfo.VenueID = pVenueID;
                                    pInfo.ChannelID = pChannelID;
                                    pInfo.RateNameID = SdlDB.SQLGetId(pSqlRead, 0);
                                    pInfo.ProductTypeID = SdlDB.SQLGetId(pSqlRead, 1);
                                    pInfo.RateCode = pRateCode;
                                    pInfo.RateName = SdlDB.SQLGetString(pSqlRead, 3);
                                    pInfos.Add(pInfo);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not get RateNameID's", ex);
            }
            return pInfos;
        }

        /// <summary>
        /// Replaces the Booking_COM rate code for one rate name at a venue: one transaction deletes
        /// the existing codes and inserts one row per qualifying room type, all with pRateCode.
        /// Returns false for a negative rate name or an empty code, true after commit. On error the
        /// transaction is rolled back and the exception logged, then logged again and rethrown
        /// wrapped.
        /// </summary>
        public static bool saveBookingComRateCodes(int pVenueID, int pChannelPropertyID, int pRateNameID, string pRateCode)
        {
            if (pRateNameID < 0 || string.IsNullOrEmpty(pRateCode))
                return false;

            string pSqlStr = string.Empty;
            try
            {
                SqlTransaction pTrn = null;
                using (SqlConnection pSqlCon = SdlDB.newConnection())
                {
                    pSqlCon.Open();
                    // The delete and the cursor insert share this transaction, so on error neither
                    // is kept.
                    pTrn = pSqlCon.BeginTransaction();
                    try
                    {
                        //clear old rate code ids
                        pSqlStr = "DELETE FROM SxRateCodes WHERE VenueID=" + pVenueID.ToString() + " AND ChannelID=" + ((int)SdlDB.ChannelID.Booking_COM).ToString() + " AND RateNameID=" + pRateNameID.ToString();
                        // With a channel property the delete removes codes only when the rate name
                        // is linked to that property in SxChannelRates.
                        if (pChannelPropertyID > 0)
                        {
                            pSqlStr += " AND SxRateCodes.RateNameID IN " +
                                "(SELECT SxChannelRates.RateNameID FROM SxChannelRates WITH (NOLOCK) WHERE SxChannelRates.ChannelPropertyID=" + pChannelPropertyID.ToString() +
                                " and SxChannelRates.VenueID=" + pVenueID.ToString() + " AND ChannelID=" + ((int)SdlDB.ChannelID.Booking_COM).ToString() + ")";
                        }
                        using (SqlCommand pSqlCmd = new SqlCommand(pSqlStr, pSqlCon))
                        {
                            pSqlCmd.Transaction = pTrn;
                            pSqlCmd.ExecuteNonQuery();
                        }

                        //insert new rate code ids
                        pSqlStr = "BEGIN " +
                        "SET NOCOUNT ON; " +
                        "DECLARE tnames_cursor CURSOR FOR " +
                        "SELECT SdRoomTypes.ProductTypeID FROM SxChannelRates WITH (NOLOCK) " +
                        "inner join SdMonthRates WITH (NOLOCK) ON SdMonthRates.RateNameID = SxChannelRates.RateNameID AND SdMonthRates.VenueID = SxChannelRates.VenueID " +
                        "inner join SdRoomTypes WITH (NOLOCK) ON SdMonthRates.ProductTypeID = SdRoomTypes.ProductTypeID AND SdMonthRates.VenueID = SdRoomTypes.VenueID " +
                        "inner join SdRooms WITH (NOLOCK) ON SdRooms.ProductTypeID = SdRoomTypes.ProductTypeID AND SdRooms.VenueID = SdRoomTypes.VenueID " +
                        "inner join SxChannelRooms WITH (NOLOCK) ON SdRooms.ProductID = SxChannelRooms.ProductID AND SxChannelRooms.VenueID = SdRooms.VenueID " +
                        "WHERE SxChannelRates.VenueID = " + pVenueID.ToString() + " AND SxChannelRates.RateNameID = " + pRateNameID.ToString() + " AND SdMonthRates.IsActive = " + SdlDB.SQLBoolean(true);
                        // Room types qualify when the rate has an active month row for them from
                        // the current month on (database clock), they have rooms linked through
                        // SxChannelRooms, and their ChannelPropertyID equals pChannelPropertyID,
                        // or is NULL when no property is given; GROUP BY lists each room type
                        // once.
                        pSqlStr += " AND ((SdMonthRates.YearVal > YEAR(GETDATE())) OR ((SdMonthRates.YearVal = YEAR(GETDATE())) AND (SdMonthRates.MonthVal >= MONTH(GETDATE())))) AND SdRoomTypes.ProductTypeID IS NOT NULL";
                        // The T-SQL cursor walks those room types and inserts one SxRateCodes row
                        // each with @RateCode; SET NOCOUNT ON keeps row-count messages out of the
                        // batch.
                        pSqlStr += " AND SdRoomTypes.ChannelPropertyID" + (pChannelPropertyID > 0 ? "=" + pChannelPropertyID.ToString() : " IS NULL") +
                        " GROUP BY SdRoomTypes.ProductTypeID " +
                        "OPEN tnames_cursor " +
                        "DECLARE @ProductTypeID INT " +
                        "FETCH NEXT FROM tnames_cursor INTO @ProductTypeID " +
                        "WHILE(@@FETCH_STATUS <> -1) " +
                        "BEGIN IF(@@FETCH_STATUS <> -2) BEGIN " +
                        "INSERT INTO SxRateCodes (VenueID, ChannelID, RateNameID, ProductTypeID, RateCode) " +
                        "VALUES (" + pVenueID.ToString() + "," + ((int)SdlDB.ChannelID.Booking_COM).ToString() + "," + pRateNameID.ToString() + ",@ProductTypeID,@RateCode) " +
                        "END FETCH NEXT FROM tnames_cursor INTO @ProductTypeID " +
                        "END CLOSE tnames_cursor " +
                        "DEALLOCATE tnames_cursor " +
                        "END";
                        using (SqlCommand pSqlCmd = new SqlCommand(pSqlStr, pSqlCon))
                        {
                            pSqlCmd.Transaction = pTrn;
                            // The code is sent as a varchar parameter of size 20.
                            pSqlCmd.Parameters.Add("@RateCode", System.Data.SqlDbType.VarChar, 20).Value = pRateCode;
                            pSqlCmd.ExecuteNonQuery();
                        }
                        pTrn.Commit();
                    }
                    catch (Exception ex)
                    {
                        // pTrn is assigned before this inner try, so the rollback covers a failure
                        // of either statement.
                        if (pTrn != null)
                            pTrn.Rollback();
                        SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                        throw ex;
                    }
                }
                return true;
            }
            catch(Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Error saving Booking.Com Rate Codes", ex);
            }
        }

        
        /// <summary>
        /// Joins consecutive month rows into BundleMessages no longer than the channel's day limit.
        /// pRates must be ordered by product type, rate name and month, as load returns them. A row
        /// opens a bundle, and the next row is appended when it has the same product type, rate
        /// name and rate type, is the following calendar month, and the span allows it. Past months
        /// are skipped, and a bundle opened on the current month starts today.
        /// </summary>
        public static List<BundleMessage> bundleRatesPerRateCode(RateValues[] pRates, int pChannelID)
        {
            // RateRule.getMaxDays gives the longest span in days a bundle may cover for this
            // channel; it is passed on to setRateBundleMessage.
            int maxDays = RateRule.getMaxDays(pChannelID);
            List<BundleMessage> pRateVals = new List<BundleMessage>();

            BundleMessage pRateMessage = new BundleMessage();
            bool newBundle = true;
            for (int i = 0; i < pRates.Length; i++)
            {
                // Past months are skipped: this year before the current month, or any earlier
                // year.
                if (pRates[i].mMonth < DateTime.Today.Month && pRates[i].mYear == DateTime.Today.Year)
                    continue;

                if (pRates[i].mYear < DateTime.Today.Year)
                    continue;

                // A fresh bundle takes the row's product type, rate name, rate type and prices;
                // setRateBundleMessage moves its start to today when the month has begun.
                if (newBundle)
                {
                    pRateMessage = new BundleMessage();
                    setRateBundleMessage(ref pRateMessage, pRates[i], true, maxDays);
                    newBundle = false;
                }
                // Decides whether row i+1 extends the bundle. It closes and is added at the last
                // row, on a change of product type, rate name or rate type, or when row i+1 is not
                // the month after EndDate. It continues when the whole next month fits within
                // maxDays, or when the span so far is still below maxDays, in which case only the
                // part that fits is appended. Example: days 1–31, maxDays 45, a 28-day next month:
                // 58 > 45 but 30 < 45, so 15 days are appended.
                while (true)
                {
                    if (newBundle)
                    {
                        pRateVals.Add(pRateMessage);
                        break;
                    }
                    else if (i + 1 >= pRates.Length)
                        newBundle = true;
                    else if (pRates[i + 1].mProductTypeID != pRateMessage.ProductTypeID
                        || pRates[i + 1].mRateNameID != pRateMessage.RateNameID)
                        newBundle = true;
                    else if (pRates[i + 1].mRateType != pRateMessage.RateType)
                        newBundle = true;
                    else if (new DateTime(pRates[i + 1].mYear, pRates[i + 1].mMonth, 1).Date != new DateTime(pRateMessage.EndDate.Year, pRateMessage.EndDate.Month, 1).AddMonths(1).Date)
                        newBundle = true;//not the following month
                    else if ((pRateMessage.EndDate.AddDays(DateTime.DaysInMonth(pRates[i + 1].mYear, pRates[i + 1].mMonth)) - pRateMessage.StartDate).Days <= maxDays)
                        break;
                    else if ((pRateMessage.EndDate - pRateMessage.StartDate).Days < maxDays)
                        break;
                    else newBundle = true;
                }

                // The closed bundle is already in the list, so row i+1 is handled by the next
                // iteration, where it opens a new bundle.
                if (newBundle)
                    continue;

                // Appends row i+1's days, or the part that fits, and moves EndDate; on the next
                // iteration i points at that row and the same check runs for the row after it.
                setRateBundleMessage(ref pRateMessage, pRates[i + 1], false, maxDays);

            }

            return pRateVals;
        }

        /// <summary>
        /// Prepares one BundleMessage range for upload. For a package not rated by Unit, each day's
        /// prices first get the package extras added. The range is then split into runs of equal
        /// price, or grouped by weekday when pWeekDayRates is set; with a positive channel day
        /// limit, runs starting after today plus the limit are dropped and runs ending after it are
        /// cut there. For channel 512, runs longer than 360 days are further split into consecutive
        /// pieces.
        /// </summary>
        public static List<BundleMessage> bundleRates(BundleMessage pRate, int pChannelID, bool pWeekDayRates = false)
        {
            // pRateMessage is a struct copy but shares pRate's arrays, so the extras added below
            // also change the arrays the caller passed in.
            BundleMessage pRateMessage = pRate;
            // Inclusive day count, e.g. StartDate on day 1 and EndDate on day 30 give 30; the
            // range arrays are indexed 0 to MonthDays - 1 from StartDate.
            int MonthDays = (pRate.EndDate - pRate.StartDate).Days + 1;

            // Add Extras into the basic rate if it's a package rate
            if (pRate.IsPackage && pRate.RateType != (int)SdlDB.RateTypeConsts.Unit)
            {
                // Extras are the rate's package rows without a product type, from the start month
                // on.
                SdhRate.RateValues[] packages = SdhRate.getPackageExtras(pRate.VenueID, pRate.RateNameID, pRate.StartDate);
                if (packages != null && packages.Length > 0)
                {
                    for (int _dayIndex = 0; _dayIndex < MonthDays; _dayIndex++)
                    {
                        foreach (SdhRate.RateValues _extra in packages)
                        {
                            // Each day index is matched to extra rows of its own month and year,
                            // so a range crossing a month end reads the next month's extras for
                            // its later days.
                            if (_extra.mMonth == pRate.StartDate.AddDays(_dayIndex).Month)
                            {
                                if (_extra.mYear == pRate.StartDate.AddDays(_dayIndex).Year)
                                {
                                    // Day_Of_Month is the zero-based day in the month, e.g. the
                                    // 15th gives 14; it indexes the 31-slot extra arrays while
                                    // _dayIndex indexes the range arrays.
                                    int Day_Of_Month = (pRate.StartDate.AddDays(_dayIndex) - new DateTime(pRate.StartDate.AddDays(_dayIndex).Year, pRate.StartDate.AddDays(_dayIndex).Month, 1)).Days;
                                    if (Day_Of_Month >= 0)
                                    {
                                        // Adultpp and Sliding main rates each take Adultpp and
                                        // Sliding extras; a Unit main rate never reaches this
                                        // code, and other combinations add nothing.
                                        switch (pRateMessage.RateType)
                                        {
                                            case (int)SdlDB.RateTypeConsts.Adultpp:
                                                switch (_extra.mRateType)
                                                {
                                                    case (int)SdlDB.RateTypeConsts.Adultpp:
                                                        pRateMessage.mAdultpp[_dayIndex] += _extra.mAdultpp[Day_Of_Month];
                                                        break;
                                                    case (int)SdlDB.RateTypeConsts.Sliding:
                                                        // The Adultpp main rate turns into Sliding, with
                                                        // each adult slot seeded from Adultpp. This runs once:
                                                        // the switch follows the converted rate, so later days
                                                        // and extras go to the Sliding case below and extras
                                                        // added on earlier days are kept.
                                                        convertPPRateToSliding(ref pRateMessage, MonthDays);//Convert main rate
                                                        pRateMessage.mSingle[_dayIndex] += _extra.mSingle[Day_Of_Month];
                                                        pRateMessage.mSharing[_dayIndex] += _extra.mSharing[Day_Of_Month];

                                                        pRateMessage.mExtraAdult[_dayIndex] += _extra.mExtraAdult[Day_Of_Month];

                                                        pRateMessage.mAdult4[_dayIndex] += _extra.mAdult4[Day_Of_Month];
                                                        pRateMessage.mAdult5[_dayIndex] += _extra.mAdult5[Day_Of_Month];
                                                        pRateMessage.mAdult6[_dayIndex] += _extra.mAdult6[Day_Of_Month];
                                                        pRateMessage.mAdult7[_dayIndex] += _extra.mAdult7[Day_Of_Month];
                                                        pRateMessage.mAdult8[_dayIndex] += _extra.mAdult8[Day_Of_Month];
                                                        pRateMessage.mAdult9p[_dayIndex] += _extra.mAdult9p[Day_Of_Month];
                                                        break;
                                                }
                                                break;
                                            case (int)SdlDB.RateTypeConsts.Sliding:
                                                switch (_extra.mRateType)
                                                {
                                                    case (int)SdlDB.RateTypeConsts.Adultpp:
                                                        // A per-person extra is added to every adult column
                                                        // of the Sliding main rate, e.g. an extra of 10
                                                        // raises Single, Sharing and every AdultN price of
                                                        // that day by 10.
                                                        pRateMessage.mSingle[_dayIndex] += _extra.mAdultpp[Day_Of_Month];
                                                        pRateMessage.mSharing[_dayIndex] += _extra.mAdultpp[Day_Of_Month];

                                                        pRateMessage.mExtraAdult[_dayIndex] += _extra.mAdultpp[Day_Of_Month];

                                                        pRateMessage.mAdult4[_dayIndex] += _extra.mAdultpp[Day_Of_Month];
                                                        pRateMessage.mAdult5[_dayIndex] += _extra.mAdultpp[Day_Of_Month];
                                                        pRateMessage.mAdult6[_dayIndex] += _extra.mAdultpp[Day_Of_Month];
                                                        pRateMessage.mAdult7[_dayIndex] += _extra.mAdultpp[Day_Of_Month];
                                                        pRateMessage.mAdult8[_dayIndex] += _extra.mAdultpp[Day_Of_Month];
                                                        pRateMessage.mAdult9p[_dayIndex] += _extra.mAdultpp[Day_Of_Month];
                                                        break;
                                                    case (int)SdlDB.RateTypeConsts.Sliding:
                                                        pRateMessage.mSingle[_dayIndex] += _extra.mSingle[Day_Of_Month];
                                                        pRateMessage.mSharing[_dayIndex] += _extra.mSharing[Day_Of_Month];

                                                        pRateMessage.mExtraAdult[_dayIndex] += _extra.mExtraAdult[Day_Of_Month];

                                                        pRateMessage.mAdult4[_dayIndex] += _extra.mAdult4[Day_Of_Month];
                                                        pRateMessage.mAdult5[_dayIndex] += _extra.mAdult5[Day_Of_Month];
                                                        pRateMessage.mAdult6[_dayIndex] += _extra.mAdult6[Day_Of_Month];
                                                        pRateMessage.mAdult7[_dayIndex] += _extra.mAdult7[Day_Of_Month];
                                                        pRateMessage.mAdult8[_dayIndex] += _extra.mAdult8[Day_Of_Month];
                                                        pRateMessage.mAdult9p[_dayIndex] += _extra.mAdult9p[Day_Of_Month];
                                                        break;
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // pRateMessageTemp is a working copy used while cutting runs.
            List<BundleMessage> pTempRateVals = new List<BundleMessage>();
            BundleMessage pRateMessageTemp = new BundleMessage();
            // first bundle's the rates
            if (pWeekDayRates)
                pTempRateVals = bundleWeekDayRates(pRateMessage, MonthDays, pChannelID);
            else
                pTempRateVals = bundleRates(pRateMessage, MonthDays, pChannelID);

            List<BundleMessage> pRateVals = new List<BundleMessage>();
            // RateRule.getMaxDays gives the channel's limit; zero or less keeps all runs uncut.
            int maxDays = RateRule.getMaxDays(pChannelID);
            if (maxDays > 0)
            {
                // Example with maxDays 365: a run starting 400 days from today is dropped, and one
                // ending 400 days out is cut to end 365 days from today.
                for (int i = 0; i < pTempRateVals.Count; i++)
                {
                    //if the bundle start date is beyond the max days get rid of it
                    if (pTempRateVals[i].StartDate > DateTime.Today.AddDays(maxDays))
                        continue;

                    //if bundle end date is beyond the max days, force it to end within max days
                    if (pTempRateVals[i].EndDate > DateTime.Today.AddDays(maxDays))
                    {
                        // Only the copy's EndDate changes; it keeps the same day arrays as the run
                        // it came from.
                        pRateMessageTemp = pTempRateVals[i];
                        pRateMessageTemp.EndDate = DateTime.Today.AddDays(maxDays);
                        // The cut run is split further when it spans more than 360 days: each
                        // piece ends at its StartDate plus 360, the next starts the following day,
                        // and any remainder ends at the cut date. Every piece keeps the same day
                        // arrays and prices as the original run.
                        if (pChannelID == 512)
                        {
                            DateTime endDate = pRateMessageTemp.EndDate;
                            // Example: a run from today to today + 400 gives pieces covering days
                            // 0–360 and 361–400.
                            while ((endDate - pRateMessageTemp.StartDate).Days > 360)
                            {
                                pRateMessageTemp.EndDate = pRateMessageTemp.StartDate.AddDays(360);
                                pRateVals.Add(pRateMessageTemp);
                                pRateMessageTemp.StartDate = pRateMessageTemp.EndDate.AddDays(1);
                            }
                            if ((endDate - pRateMessageTemp.StartDate).Days >= 0)
                            {
                                pRateMessageTemp.EndDate = endDate;
                                pRateVals.Add(pRateMessageTemp);
                            }
                        }
                        else
                            pRateVals.Add(pRateMessageTemp);
                    }
                    else
                    {
                        //booking.com can only accept data for maximum of 360 days
                        if (pChannelID == 512)
                        {
                            // Same splitting for a run that was not cut; runs of 360 days or less
                            // are added unchanged below.
                            if ((pTempRateVals[i].EndDate - pTempRateVals[i].StartDate).Days > 360)
                            {
                                pRateMessageTemp = pTempRateVals[i];
                                // Each pass adds a 361-day piece and moves the start one day past
                                // it, until the rest is 360 days or less.
                                while ((pTempRateVals[i].EndDate - pRateMessageTemp.StartDate).Days > 360)
                                {
                                    pRateMessageTemp.EndDate = pRateMessageTemp.StartDate.AddDays(360);
                                    pRateVals.Add(pRateMessageTemp);
                                    pRateMessageTemp.StartDate = pRateMessageTemp.EndDate.AddDays(1);
                                }
                                // A start that has moved past the end leaves no remainder to add.
                                if ((pTempRateVals[i].EndDate - pRateMessageTemp.StartDate).Days < 0)
                                    continue;
                                pRateMessageTemp.EndDate = pTempRateVals[i].EndDate;
                                pRateVals.Add(pRateMessageTemp);
                                continue;
                            }
                        }
                        pRateVals.Add(pTempRateVals[i]);
                    }
                }
            }
            else
                pRateVals = pTempRateVals;

            return pRateVals;
        }

        /// <summary>
        /// Turns a per-person BundleMessage into a Sliding one: every adult column from Single to
        /// Adult9p gets the day's Adultpp price for pDays days, the Adultpp array itself is kept,
        /// and RateType becomes Sliding, which bundleRates and setRateBundleMessage then follow.
        /// </summary>
        private static void convertPPRateToSliding(ref BundleMessage rate, int pDays)
        {
            rate.RateType = (int)SdlDB.RateTypeConsts.Sliding;
            // Fresh arrays start at zero, so the += below simply copies Adultpp, and any earlier
            // Sliding values in the message are replaced.
            rate.mSingle = new decimal[pDays];
            rate.mSharing = new decimal[pDays];
            rate.mExtraAdult = new decimal[pDays];
            rate.mAdult4 = new decimal[pDays];
            rate.mAdult5 = new decimal[pDays];
            rate.mAdult6 = new decimal[pDays];
            rate.mAdult7 = new decimal[pDays];
            rate.mAdult8 = new decimal[pDays];
            rate.mAdult9p = new decimal[pDays];
            for (int i = 0; i < pDays; i++)
            {
                rate.mSingle[i] += rate.mAdultpp[i];
                rate.mSharing[i] += rate.mAdultpp[i];
                rate.mExtraAdult[i] += rate.mAdultpp[i];
                rate.mAdult4[i] += rate.mAdultpp[i];
                rate.mAdult5[i] += rate.mAdultpp[i];
                rate.mAdult6[i] += rate.mAdultpp[i];
                rate.mAdult7[i] += rate.mAdultpp[i];
                rate.mAdult8[i] += rate.mAdultpp[i];
                rate.mAdult9p[i] += rate.mAdultpp[i];
            }
        }

        /// <summary>
        /// Groups the days of a Unit or Adultpp rate into bundles where each weekday has one price,
        /// kept in WeekDayRates as weekday sets sharing a price; a Sliding rate yields an empty
        /// list. A bundle closes on the day before a weekday returns with a different price, or
        /// before a day whose price matches one group while its weekday already belongs to another;
        /// that day then opens a new bundle.
        /// </summary>
        private static List<BundleMessage> bundleWeekDayRates(BundleMessage pRate, int pDays, int pChannelID)
        {
            bool pNewBundle = true;
            List<BundleMessage> mBundleVals = new List<BundleMessage>();
            if (pRate.RateType == (int)SdlDB.RateTypeConsts.Sliding)
            {
                return mBundleVals;
            }
            BundleMessage mRateMessage = new BundleMessage();
            mRateMessage.StartDate = pRate.StartDate;
            bool found = false;
            DateTime mStartDate = pRate.StartDate;
            for (int i = 0; i < pDays; i++)
            {
                // Days before today are skipped without closing the current bundle.
                if (mStartDate.AddDays(i).Date < DateTime.Today.Date)
                    continue;

                // A zero price counts as no rate and is skipped; the bundle stays open across it.
                switch (pRate.RateType)
                {
                    case (int)SdlDB.RateTypeConsts.Unit:
                        if (pRate.mUnit[i] == 0)
                            continue;
                        break;
                    case (int)SdlDB.RateTypeConsts.Adultpp:
                        if (pRate.mAdultpp[i] == 0)
                            continue;
                        break;
                    case (int)SdlDB.RateTypeConsts.Sliding:
                        if (pRate.mSingle[i] == 0 && pRate.mSharing[i] == 0 && pRate.mExtraAdult[i] == 0 && pRate.mAdult4[i] == 0
                            && pRate.mAdult5[i] == 0 && pRate.mAdult6[i] == 0 && pRate.mAdult7[i] == 0 && pRate.mAdult8[i] == 0)
                            continue;
                        break;
                }
                // pRestart makes the same day run again after the previous bundle was closed, so
                // it becomes the first day of the new one.
                bool pRestart = true;
                while (pRestart)
                {
                    pRestart = false;
                    if (pNewBundle)
                    {
                        // The new bundle gets a fresh WeekDayRates list holding this day's weekday
                        // and price, so the bundle just added to mBundleVals keeps its own list.
                        setRateBundleMessage(ref mRateMessage, pRate, i, true);
                        pNewBundle = false;

                        mRateMessage.StartDate = mStartDate.AddDays(i);
                        // On the last day the bundle is closed at once; otherwise a later day
                        // closes it.
                        if (i + 1 >= pDays)
                        {
                            mRateMessage.EndDate = mStartDate.AddDays(i);
                            mBundleVals.Add(mRateMessage);
                        }
                    }
                    else
                    {
                        found = false;
                        switch (pRate.RateType)
                        {
                            case (int)SdlDB.RateTypeConsts.Sliding:
                                break;
                            case (int)SdlDB.RateTypeConsts.Unit:
                                if (mRateMessage.WeekDayRates != null && mRateMessage.WeekDayRates.Count > 0)
                                {
                                    for (int x = 0; x < mRateMessage.WeekDayRates.Count; x++)
                                    {
                                        // Example with Unit prices: Monday to Friday at 100 and
                                        // Saturday at 150 form {Mon–Fri: 100} and {Sat: 150}; a
                                        // following Monday at 100 joins, while one at 110 ends the
                                        // bundle on the day before and restarts.
                                        if (mRateMessage.WeekDayRates[x].DayOfWeeks.Exists(D => D == mStartDate.AddDays(i).DayOfWeek))
                                        {
                                            found = true;
                                            if (mRateMessage.WeekDayRates[x].Unit != pRate.mUnit[i])
                                            {
                                                mRateMessage.EndDate = mStartDate.AddDays(i - 1);
                                                mBundleVals.Add(mRateMessage);
                                                pNewBundle = true;
                                                pRestart = true;
                                            }
                                            else if (i + 1 >= pDays)
                                            {
                                                mRateMessage.EndDate = mStartDate.AddDays(i);
                                                mBundleVals.Add(mRateMessage);
                                            }
                                            break;
                                        }
                                        // The weekday is new to group x but the price matches; it
                                        // may join only if no other group already lists this
                                        // weekday, which the inner loop checks.
                                        if (mRateMessage.WeekDayRates[x].Unit == pRate.mUnit[i])
                                        {
                                            if (mRateMessage.WeekDayRates.Count > 1)
                                            {
                                                for (int z = 0; z < mRateMessage.WeekDayRates.Count; z++)
                                                {
                                                    if (z != x && mRateMessage.WeekDayRates[z].DayOfWeeks.Exists(D => D == mStartDate.AddDays(i).DayOfWeek))
                                                    {
                                                        mRateMessage.EndDate = mStartDate.AddDays(i - 1);
                                                        mBundleVals.Add(mRateMessage);
                                                        pNewBundle = true;
                                                        pRestart = true;
                                                        break;
                                                    }
                                                }
                                                if (pRestart)
                                                    break;
                                            }
                                            found = true;
                                            // The indexer returns a copy of the WeekDayRates
                                            // struct, but DayOfWeeks is a shared list, so Add
                                            // changes the group stored in the bundle.
                                            mRateMessage.WeekDayRates[x].DayOfWeeks.Add(mStartDate.AddDays(i).DayOfWeek);
                                            break;
                                        }
                                    }
                                }
                                // A weekday that matched no group, with no restart, starts its own
                                // group with this day's price.
                                if (found || pRestart)
                                    break;
                                if (mRateMessage.WeekDayRates == null || mRateMessage.WeekDayRates.Count <= 0)
                                    mRateMessage.WeekDayRates = new List<WeekDayRates>();
                                WeekDayRates pWD = new WeekDayRates();
                                pWD.Unit = pRate.mUnit[i];
                                pWD.DayOfWeeks = new List<DayOfWeek>();
                                pWD.DayOfWeeks.Add(mStartDate.AddDays(i).DayOfWeek);
                                mRateMessage.WeekDayRates.Add(pWD);

                                break;
                            case (int)SdlDB.RateTypeConsts.Adultpp:
                                if (mRateMessage.WeekDayRates != null && mRateMessage.WeekDayRates.Count > 0)
                                {
                                    for (int x = 0; x < mRateMessage.WeekDayRates.Count; x++)
                                    {
                                        if (mRateMessage.WeekDayRates[x].DayOfWeeks.Exists(D => D == mStartDate.AddDays(i).DayOfWeek))
                                        {
                                            found = true;
                                            if (mRateMessage.WeekDayRates[x].Adultpp != pRate.mAdultpp[i])
                                            {
                                                mRateMessage.EndDate = mStartDate.AddDays(i - 1);
                                                mBundleVals.Add(mRateMessage);
                                                pNewBundle = true;
                                                pRestart = true;
                                            }
                                            else if (i + 1 >= pDays)
                                            {
                                                mRateMessage.EndDate = mStartDate.AddDays(i);
                                                mBundleVals.Add(mRateMessage);
                                            }
                                            break;
                                        }
                                        if (mRateMessage.WeekDayRates[x].Adultpp == pRate.mAdultpp[i])
                                        {
                                            if (mRateMessage.WeekDayRates.Count > 1)
                                            {
                                                for (int z = 0; z < mRateMessage.WeekDayRates.Count; z++)
                                                {
                                                    if (z != x && mRateMessage.WeekDayRates[z].DayOfWeeks.Exists(D => D == mStartDate.AddDays(i).DayOfWeek))
                                                    {
                                                        mRateMessage.EndDate = mStartDate.AddDays(i - 1);
                                                        mBundleVals.Add(mRateMessage);
                                                        pNewBundle = true;
                                                        pRestart = true;
                                                        break;
                                                    }
                                                }
                                                if (pRestart)
                                                    break;
                                            }
                                            found = true;
                                            mRateMessage.WeekDayRates[x].DayOfWeeks.Add(mStartDate.AddDays(i).DayOfWeek);
                                            break;
                                        }
                                    }
                                }
                                // Same steps as the Unit case, keyed on Adultpp.
                                if (!found && !pRestart)
                                {
                                    if (mRateMessage.WeekDayRates == null || mRateMessage.WeekDayRates.Count <= 0)
                                        mRateMessage.WeekDayRates = new List<WeekDayRates>();
                                    WeekDayRates pWDpp = new WeekDayRates();
                                    pWDpp.Adultpp = pRate.mAdultpp[i];
                                    pWDpp.DayOfWeeks = new List<DayOfWeek>();
                                    pWDpp.DayOfWeeks.Add(mStartDate.AddDays(i).DayOfWeek);
                                    mRateMessage.WeekDayRates.Add(pWDpp);
                                }

                                break;
                        }
                    }
                }
            }
            return mBundleVals;
        }

        /// <summary>
        /// Splits a range of daily prices into runs of equal price for Unit, Adultpp or Sliding
        /// rates, each run a BundleMessage with its single price and its StartDate and EndDate.
        /// Past days and zero-priced days are skipped. Example with Unit prices 100, 100, 120, 120,
        /// 0 over five future days: day 0 opens a run at 100; day 2 differs, so days 0–1 are added
        /// and a run at 120 opens; day 3 sees a zero next day and adds days 2–3; the result is two
        /// bundles.
        /// </summary>
        private static List<BundleMessage> bundleRates(BundleMessage pRate, int pDays, int pChannelID)
        {
            bool pNewBundle = true;
            List<BundleMessage> mBundleVals = new List<BundleMessage>();
            BundleMessage mRateMessage = new BundleMessage();
            mRateMessage.StartDate = pRate.StartDate;
            DateTime mStartDate = pRate.StartDate;
            for (int i = 0; i < pDays; i++)
            {
                if (mStartDate.AddDays(i).Date < DateTime.Today.Date)
                    continue;

                switch (pRate.RateType)
                {
                    case (int)SdlDB.RateTypeConsts.Unit:
                        if (pRate.mUnit[i] == 0) continue;
                        break;
                    case (int)SdlDB.RateTypeConsts.Adultpp:
                        if (pRate.mAdultpp[i] == 0) continue;
                        break;
                    case (int)SdlDB.RateTypeConsts.Sliding:
                        if (pRate.mSingle[i] == 0 && pRate.mSharing[i] == 0 && pRate.mExtraAdult[i] == 0 && pRate.mAdult4[i] == 0
                            && pRate.mAdult5[i] == 0 && pRate.mAdult6[i] == 0 && pRate.mAdult7[i] == 0 && pRate.mAdult8[i] == 0)
                            continue;
                        break;
                }
                // StartDate is set to DateTime.MinValue after a run closes before an empty day;
                // the next priced day then opens a new run here.
                if (mRateMessage.StartDate == DateTime.MinValue)
                {
                    setRateBundleMessage(ref mRateMessage, pRate, i, false);//new entry
                    mRateMessage.StartDate = mStartDate.AddDays(i);
                    if (i + 1 >= pDays)
                    {
                        mRateMessage.EndDate = mStartDate.AddDays(i);
                        mBundleVals.Add(mRateMessage);
                    }
                }
                // The first priced day opens a run and looks one day ahead: when that day has no
                // price the run is closed at once as a one-day bundle.
                if (pNewBundle && i + 1 < pDays)
                {
                    setRateBundleMessage(ref mRateMessage, pRate, i, false);//new entry
                    mRateMessage.StartDate = mStartDate.AddDays(i);
                    pNewBundle = false;
                    switch (pRate.RateType)
                    {
                        case (int)SdlDB.RateTypeConsts.Unit:
                            if (pRate.mUnit[(i + 1)] <= 0)
                            {
                                mRateMessage.EndDate = mStartDate.AddDays(i);
                                mBundleVals.Add(mRateMessage);
                            }
                            break;
                        case (int)SdlDB.RateTypeConsts.Adultpp:
                            if (pRate.mAdultpp[(i + 1)] <= 0)
                            {
                                mRateMessage.EndDate = mStartDate.AddDays(i);
                                mBundleVals.Add(mRateMessage);
                            }
                            break;
                        case (int)SdlDB.RateTypeConsts.Sliding:
                            if (pRate.mSingle[(i + 1)] == 0 && pRate.mSharing[(i + 1)] == 0 && pRate.mExtraAdult[(i + 1)] == 0 && pRate.mAdult4[(i + 1)] == 0
                            && pRate.mAdult5[(i + 1)] == 0 && pRate.mAdult6[(i + 1)] == 0 && pRate.mAdult7[(i + 1)] == 0 && pRate.mAdult8[(i + 1)] == 0)
                            {
                                mRateMessage.EndDate = mStartDate.AddDays(i);
                                mBundleVals.Add(mRateMessage);
                            }
                            break;
                    }


                    continue;
                }
                // A later day with the same price extends the run; with a different price the run
                // ends the day before, is added below, and a new run starts on this day.
                switch (pRate.RateType)
                {
                    case (int)SdlDB.RateTypeConsts.Unit:
                        if (i + 1 < pDays)
                        {
                            // Same price and a zero or negative next day: the run ends today and
                            // StartDate goes to MinValue, so the next priced day starts afresh.
                            if (pRate.mUnit[i] == mRateMessage.Unit)
                            {
                                if (pRate.mUnit[(i + 1)] <= 0)
                                {
                                    mRateMessage.EndDate = mStartDate.AddDays(i);
                                    mBundleVals.Add(mRateMessage);
                                    mRateMessage.StartDate = DateTime.MinValue;
                                }
                                continue;
                            }
                            else { mRateMessage.EndDate = mStartDate.AddDays(i - 1); }
                        }
                        else
                            if (pRate.mUnit[i] == mRateMessage.Unit)
                            {
                                // On the last day an equal price ends the run today; a different
                                // price first adds the run up to yesterday and then this day as a
                                // one-day bundle.
                                mRateMessage.EndDate = mStartDate.AddDays(i);
                            }
                            else
                            {
                                if (pDays > 1)
                                {
                                    mRateMessage.EndDate = mStartDate.AddDays(i - 1);
                                    mBundleVals.Add(mRateMessage);
                                    mRateMessage.StartDate = mStartDate.AddDays(i);
                                }
                                setRateBundleMessage(ref mRateMessage, pRate, i, false);//new entry
                                mRateMessage.EndDate = mStartDate.AddDays(i);
                            }
                        // Adds the finished run; when more days follow, the message is reset to
                        // this day's start and price so the next day compares against it.
                        mBundleVals.Add(mRateMessage);
                        if (i + 1 < pDays)
                        {
                            mRateMessage.StartDate = mStartDate.AddDays(i);
                            setRateBundleMessage(ref mRateMessage, pRate, i, false);//new entry
                        }
                        break;
                    case (int)SdlDB.RateTypeConsts.Adultpp:
                        // Adultpp follows the same steps, comparing Adultpp.
                        if (i + 1 < pDays)
                        {
                            if (pRate.mAdultpp[i] == mRateMessage.Adultpp)
                            {
                                if (pRate.mAdultpp[(i + 1)] <= 0)
                                {
                                    mRateMessage.EndDate = mStartDate.AddDays(i);
                                    mBundleVals.Add(mRateMessage);
                                    mRateMessage.StartDate = DateTime.MinValue;
                                }
                                continue;
                            }
                            else
                            {
                                mRateMessage.EndDate = mStartDate.AddDays(i - 1);
                            }
                        }
                        else
                            if (pRate.mAdultpp[i] == mRateMessage.Adultpp)
                            {
                                mRateMessage.EndDate = mStartDate.AddDays(i);
                            }
                            else
                            {
                                if (pDays > 1)
                                {
                                    mRateMessage.EndDate = mStartDate.AddDays(i - 1);
                                    mBundleVals.Add(mRateMessage);
                                    mRateMessage.StartDate = mStartDate.AddDays(i);
                                }
                                setRateBundleMessage(ref mRateMessage, pRate, i, false);//new entry
                                mRateMessage.EndDate = mStartDate.AddDays(i);
                            }
                        mBundleVals.Add(mRateMessage);
                        if (i + 1 < pDays)
                        {
                            mRateMessage.StartDate = mStartDate.AddDays(i);
                            setRateBundleMessage(ref mRateMessage, pRate, i, false);//new entry
                        }
                        break;
                    // For Sliding the prices from Single to Adult8 must all match for the run to
                    // continue; Adult9p is not compared.
                    case (int)SdlDB.RateTypeConsts.Sliding:
                        if (i + 1 < pDays)
                        {
                            if (pRate.mSingle[i] == mRateMessage.Single
                               && pRate.mSharing[i] == mRateMessage.Sharing
                               && pRate.mExtraAdult[i] == mRateMessage.ExtraAdult
                               && pRate.mAdult4[i] == mRateMessage.Adult4
                               && pRate.mAdult5[i] == mRateMessage.Adult5
                               && pRate.mAdult6[i] == mRateMessage.Adult6
                               && pRate.mAdult7[i] == mRateMessage.Adult7
                               && pRate.mAdult8[i] == mRateMessage.Adult8)
                            {
                                // The next day counts as empty only when all eight compared prices
                                // are zero or less.
                                if (pRate.mSingle[(i + 1)] <= 0 && pRate.mSharing[(i + 1)] <= 0 && pRate.mExtraAdult[(i + 1)] <= 0 && pRate.mAdult4[(i + 1)] <= 0
                                && pRate.mAdult5[(i + 1)] <= 0 && pRate.mAdult6[(i + 1)] <= 0 && pRate.mAdult7[(i + 1)] <= 0 && pRate.mAdult8[(i + 1)] <= 0)
                                {
                                    mRateMessage.EndDate = mStartDate.AddDays(i);
                                    mBundleVals.Add(mRateMessage);
                                    mRateMessage.StartDate = DateTime.MinValue;
                                }
                                continue;
                            }
                            else { mRateMessage.EndDate = mStartDate.AddDays(i - 1); }
                        }
                        else
                            if (pRate.mSingle[i] == mRateMessage.Single
                               && pRate.mSharing[i] == mRateMessage.Sharing
                               && pRate.mExtraAdult[i] == mRateMessage.ExtraAdult
                               && pRate.mAdult4[i] == mRateMessage.Adult4
                               && pRate.mAdult5[i] == mRateMessage.Adult5
                               && pRate.mAdult6[i] == mRateMessage.Adult6
                               && pRate.mAdult7[i] == mRateMessage.Adult7
                               && pRate.mAdult8[i] == mRateMessage.Adult8)
                            {
                                mRateMessage.EndDate = mStartDate.AddDays(i);
                            }
                            else
                            {
                                if (pDays > 1)
                                {
                                    mRateMessage.EndDate = mStartDate.AddDays(i - 1);
                                    mBundleVals.Add(mRateMessage);
                                    mRateMessage.StartDate = mStartDate.AddDays(i);
                                }
                                setRateBundleMessage(ref mRateMessage, pRate, i, false);//new entry
                                mRateMessage.EndDate = mStartDate.AddDays(i);
                            }
                        mBundleVals.Add(mRateMessage);
                        if (i + 1 < pDays)
                        {
                            mRateMessage.StartDate = mStartDate.AddDays(i);
                            setRateBundleMessage(ref mRateMessage, pRate, i, false);//new entry
                        }
                        break;
                }
            }
            return mBundleVals;
        }

        /// <summary>
        /// new entry method
        /// </summary>
        private static void setRateBundleMessage(ref BundleMessage message, BundleMessage rate, int i, bool pWeekDayRates)
        {
            // Copies day i of rate into message: the Unit or Adultpp price (or, with
            // pWeekDayRates, a new one-entry WeekDayRates list holding that day's weekday and
            // price) or all Sliding prices from Single to Adult9p; Sliding ignores pWeekDayRates.
            // It also copies restrictions, rate type, product type and venue; StartDate and
            // EndDate are left to the caller.
            switch (rate.RateType)
            {
                case (int)SdlDB.RateTypeConsts.Unit:
                    if (pWeekDayRates)
                    {
                        message.WeekDayRates = new List<WeekDayRates>();
                        WeekDayRates pWD = new WeekDayRates();
                        pWD.Unit = rate.mUnit[i];
                        pWD.DayOfWeeks = new List<DayOfWeek>();
                        // The weekday is rate.StartDate plus i days, the same date the callers
                        // give the bundle.
                        pWD.DayOfWeeks.Add(rate.StartDate.AddDays(i).DayOfWeek);
                        message.WeekDayRates.Add(pWD);
                    }
                    else
                        message.Unit = rate.mUnit[i];
                    break;
                case (int)SdlDB.RateTypeConsts.Adultpp:
                    if (pWeekDayRates)
                    {
                        message.WeekDayRates = new List<WeekDayRates>();
                        WeekDayRates pWD = new WeekDayRates();
                        pWD.Adultpp = rate.mAdultpp[i];
                        pWD.DayOfWeeks = new List<DayOfWeek>();
                        pWD.DayOfWeeks.Add(rate.StartDate.AddDays(i).DayOfWeek);
                        message.WeekDayRates.Add(pWD);
                    }
                    else
                        message.Adultpp = rate.mAdultpp[i];
                    break;
                case (int)SdlDB.RateTypeConsts.Sliding:
                    message.Single = rate.mSingle[i];
                    message.Sharing = rate.mSharing[i];
                    message.ExtraAdult = rate.mExtraAdult[i];
                    message.Adult4 = rate.mAdult4[i];
                    message.Adult5 = rate.mAdult5[i];
                    message.Adult6 = rate.mAdult6[i];
                    message.Adult7 = rate.mAdult7[i];
                    message.Adult8 = rate.mAdult8[i];
                    message.Adult9p = rate.mAdult9p[i];
                    break;
            }
            message.Closed = rate.Closed;
            message.COA = rate.COA;
            message.COD = rate.COD;
            message.MaxLos = rate.MaxLos;
            message.MinLos = rate.MinLos;
            message.RateType = rate.RateType;
            message.ProductTypeID = rate.ProductTypeID;
            message.VenueID = rate.VenueID;
        }

        /// <summary>
        /// Copies a month row into a BundleMessage. With pNewBundle it opens the bundle on the
        /// first of the row's month, or today when that has passed, and copies the rate type's
        /// arrays from that day to the month's end. Without it, it appends the row's days to the
        /// bundle's arrays, cut so the span stays within pMaxDays, and moves EndDate. Only the
        /// arrays of the row's rate type are touched.
        /// </summary>
        private static void setRateBundleMessage(ref BundleMessage message, RateValues pRate, bool pNewBundle, int pMaxDays)
        {
            int i = 0;
            // pLengthTemp starts as the month's real length, e.g. 28 or 29 for February, so slots
            // past it in the 31-slot arrays are not copied.
            int pLengthTemp = DateTime.DaysInMonth(pRate.mYear, pRate.mMonth);
            if (!pNewBundle)
            {
                // When the whole month would pass pMaxDays only pMaxDays minus the current span is
                // taken, e.g. a span of 30 days and a limit of 45 leave 15.
                if ((message.EndDate.AddDays(pLengthTemp) - message.StartDate).Days > pMaxDays)
                    pLengthTemp = pMaxDays - (message.EndDate - message.StartDate).Days;
            }
            else
            {
                message.StartDate = new DateTime(pRate.mYear, pRate.mMonth, 1);
                // A month already under way starts today: on day 10 of a 30-day month i is 9 and
                // 21 days are copied from index 9.
                if (message.StartDate.Date < DateTime.Today.Date)
                {
                    message.StartDate = DateTime.Today.Date;           //reasigned
                    i = (DateTime.Today.Date - new DateTime(pRate.mYear, pRate.mMonth, 1)).Days;
                    pLengthTemp = pLengthTemp - i;
                }
            }
            // The append happens only when the span afterwards stays within pMaxDays and at least
            // one day remains; otherwise the message is left unchanged.
            if (pNewBundle || ((message.EndDate.AddDays(pLengthTemp) - message.StartDate).Days <= pMaxDays && pLengthTemp > 0))
            {
                if (pNewBundle)
                {
                    message.RateType = pRate.mRateType;
                    message.ProductTypeID = pRate.mProductTypeID;
                    message.RateNameID = pRate.mRateNameID;
                    message.VenueID = pRate.mVenueID;
                    message.ChannelID = pRate.mChannelID;
                    message.IsPackage = pRate.mIsPackage;
                    switch (pRate.mRateType)
                    {
                        case (int)SdlDB.RateTypeConsts.Unit:
                            message.mUnit = new decimal[pLengthTemp];
                            // A full 31-day month shares the row's array instead of copying it, so
                            // the bundle and the RateValues row hold the same array.
                            if (pLengthTemp != 31)
                            {
                                for (int x = 0; x < pLengthTemp; x++)
                                    message.mUnit[x] = pRate.mUnit[x + i];
                            }
                            else message.mUnit = pRate.mUnit;
                            break;
                        case (int)SdlDB.RateTypeConsts.Adultpp:
                            message.mAdultpp = new decimal[pLengthTemp];
                            if (pLengthTemp != 31)
                            {
                                for (int x = 0; x < pLengthTemp; x++)
                                    message.mAdultpp[x] = pRate.mAdultpp[x + i];
                            }
                            else message.mAdultpp = pRate.mAdultpp;
                            break;
                        case (int)SdlDB.RateTypeConsts.Sliding:
                            message.mSingle = new decimal[pLengthTemp];
                            message.mSharing = new decimal[pLengthTemp];
                            message.mExtraAdult = new decimal[pLengthTemp];
                            message.mAdult4 = new decimal[pLengthTemp];
                            message.mAdult5 = new decimal[pLengthTemp];
                            message.mAdult6 = new decimal[pLengthTemp];
                            message.mAdult7 = new decimal[pLengthTemp];
                            message.mAdult8 = new decimal[pLengthTemp];
                            message.mAdult9p = new decimal[pLengthTemp];
                            if (pLengthTemp != 31)
                            {
                                for (int x = 0; x < pLengthTemp; x++)
                                {
                                    message.mSingle[x] = pRate.mSingle[x + i];
                                    message.mSharing[x] = pRate.mSharing[x + i];
                                    message.mExtraAdult[x] = pRate.mExtraAdult[x + i];
                                    message.mAdult4[x] = pRate.mAdult4[x + i];
                                    message.mAdult5[x] = pRate.mAdult5[x + i];
                                    message.mAdult6[x] = pRate.mAdult6[x + i];
                                    message.mAdult7[x] = pRate.mAdult7[x + i];
                                    message.mAdult8[x] = pRate.mAdult8[x + i];
                                    message.mAdult9p[x] = pRate.mAdult9p[x + i];
                                }
                            }
                            else
                            {
                                message.mSingle = pRate.mSingle;
                                message.mSharing = pRate.mSharing;
                                message.mExtraAdult = pRate.mExtraAdult;
                                message.mAdult4 = pRate.mAdult4;
                                message.mAdult5 = pRate.mAdult5;
                                message.mAdult6 = pRate.mAdult6;
                                message.mAdult7 = pRate.mAdult7;
                                message.mAdult8 = pRate.mAdult8;
                                message.mAdult9p = pRate.mAdult9p;
                            }
                            break;
                    }
                }
                else
                    switch (pRate.mRateType)
                    {
                        case (int)SdlDB.RateTypeConsts.Unit:
                            // Appended days are copied from index 0, since an appended month
                            // always starts on its first day.
                            decimal[] pUnit = new decimal[(message.mUnit.Length + pLengthTemp)];
                            decimal[] pTempUnit = new decimal[pLengthTemp];
                            if (pLengthTemp != 31)
                            {
                                for (int x = 0; x < pLengthTemp; x++)
                                    pTempUnit[x] = pRate.mUnit[x];
                            }
                            else pTempUnit = pRate.mUnit;

                            Array.Copy(message.mUnit, 0, pUnit, 0, message.mUnit.Length);
                            Array.Copy(pTempUnit, 0, pUnit, message.mUnit.Length, (pTempUnit.Length));
                            message.mUnit = pUnit;
                            break;
                        case (int)SdlDB.RateTypeConsts.Adultpp:
                            decimal[] pTempAdultpp = new decimal[(message.mAdultpp.Length + pLengthTemp)];
                            decimal[] Adultpp = new decimal[pLengthTemp];
                            if (pLengthTemp != 31)
                            {
                                for (int x = 0; x < pLengthTemp; x++)
                                    Adultpp[x] = pRate.mAdultpp[x];
                            }
                            else Adultpp = pRate.mAdultpp;

                            Array.Copy(message.mAdultpp, 0, pTempAdultpp, 0, message.mAdultpp.Length);
                            Array.Copy(Adultpp, 0, pTempAdultpp, message.mAdultpp.Length, Adultpp.Length);
                            message.mAdultpp = pTempAdultpp;
                            break;
                        case (int)SdlDB.RateTypeConsts.Sliding:
                            decimal[] pTemp = new decimal[pLengthTemp];
                            decimal[] pTemp2 = new decimal[pLengthTemp];
                            decimal[] pTemp3 = new decimal[pLengthTemp];
                            decimal[] pTemp4 = new decimal[pLengthTemp];
                            decimal[] pTemp5 = new decimal[pLengthTemp];
                            decimal[] pTemp6 = new decimal[pLengthTemp];
                            decimal[] pTemp7 = new decimal[pLengthTemp];
                            decimal[] pTemp8 = new decimal[pLengthTemp];
                            decimal[] pTemp9 = new decimal[pLengthTemp];
                            if (pLengthTemp != 31)
                            {
                                for (int x = 0; x < pLengthTemp; x++)
                                {
                                    pTemp[x] = pRate.mSingle[x];
                                    pTemp2[x] = pRate.mSharing[x];
                                    pTemp3[x] = pRate.mExtraAdult[x];
                                    pTemp4[x] = pRate.mAdult4[x];
                                    pTemp5[x] = pRate.mAdult5[x];
                                    pTemp6[x] = pRate.mAdult6[x];
                                    pTemp7[x] = pRate.mAdult7[x];
                                    pTemp8[x] = pRate.mAdult8[x];
                                    pTemp9[x] = pRate.mAdult9p[x];
                                }
                            }
                            else
                            {
                                pTemp = pRate.mSingle;
                                pTemp2 = pRate.mSharing;
                                pTemp3 = pRate.mExtraAdult;
                                pTemp4 = pRate.mAdult4;
                                pTemp5 = pRate.mAdult5;
                                pTemp6 = pRate.mAdult6;
                                pTemp7 = pRate.mAdult7;
                                pTemp8 = pRate.mAdult8;
                                pTemp9 = pRate.mAdult9p;
                            }
                            decimal[] pTempSingle = new decimal[(message.mSingle.Length + pLengthTemp)];
                            Array.Copy(message.mSingle, 0, pTempSingle, 0, message.mSingle.Length);
                            Array.Copy(pTemp, 0, pTempSingle, message.mSingle.Length, (pTemp.Length));
                            message.mSingle = pTempSingle;
                            decimal[] pTempSharing = new decimal[(message.mSharing.Length + pLengthTemp)];
                            Array.Copy(message.mSharing, 0, pTempSharing, 0, message.mSharing.Length);
                            Array.Copy(pTemp2, 0, pTempSharing, message.mSharing.Length, (pTemp2.Length));
                            message.mSharing = pTempSharing;
                            decimal[] pTempExtraAdult = new decimal[(message.mExtraAdult.Length + pLengthTemp)];
                            Array.Copy(message.mExtraAdult, 0, pTempExtraAdult, 0, message.mExtraAdult.Length);
                            Array.Copy(pTemp3, 0, pTempExtraAdult, message.mExtraAdult.Length, (pTemp3.Length));
                            message.mExtraAdult = pTempExtraAdult;
                            decimal[] pTempAdult4 = new decimal[(message.mAdult4.Length + pLengthTemp)];
                            Array.Copy(message.mAdult4, 0, pTempAdult4, 0, message.mAdult4.Length);
                            Array.Copy(pTemp4, 0, pTempAdult4, message.mAdult4.Length, (pTemp4.Length));
                            message.mAdult4 = pTempAdult4;
                            decimal[] pTempAdult5 = new decimal[(message.mAdult5.Length + pLengthTemp)];
                            Array.Copy(message.mAdult5, 0, pTempAdult5, 0, message.mAdult5.Length);
                            Array.Copy(pTemp5, 0, pTempAdult5, message.mAdult5.Length, (pTemp5.Length));
                            message.mAdult5 = pTempAdult5;
                            decimal[] pTempAdult6 = new decimal[(message.mAdult6.Length + pLengthTemp)];
                            Array.Copy(message.mAdult6, 0, pTempAdult6, 0, message.mAdult6.Length);
                            Array.Copy(pTemp6, 0, pTempAdult6, message.mAdult6.Length, (pTemp6.Length));
                            message.mAdult6 = pTempAdult6;
                            decimal[] pTempAdult7 = new decimal[(message.mAdult7.Length + pLengthTemp)];
                            Array.Copy(message.mAdult7, 0, pTempAdult7, 0, message.mAdult7.Length);
                            Array.Copy(pTemp7, 0, pTempAdult7, message.mAdult7.Length, (pTemp7.Length));
                            message.mAdult7 = pTempAdult7;
                            decimal[] pTempAdult8 = new decimal[(message.mAdult8.Length + pLengthTemp)];
                            Array.Copy(message.mAdult8, 0, pTempAdult8, 0, message.mAdult8.Length);
                            Array.Copy(pTemp8, 0, pTempAdult8, message.mAdult8.Length, (pTemp8.Length));
                            message.mAdult8 = pTempAdult8;
                            decimal[] pTempAdult9p = new decimal[(message.mAdult9p.Length + pLengthTemp)];
                            Array.Copy(message.mAdult9p, 0, pTempAdult9p, 0, message.mAdult9p.Length);
                            Array.Copy(pTemp9, 0, pTempAdult9p, message.mAdult9p.Length, (pTemp9.Length));
                            message.mAdult9p = pTempAdult9p;
                            break;
                    }
                // With no skipped days the bundle ends on day pLengthTemp of the row's month, e.g.
                // day 15 of the appended month after a cut; when the start was moved to today it
                // ends pLengthTemp - 1 days after StartDate, the month's last day.
                if (i == 0)
                    message.EndDate = new DateTime(pRate.mYear, pRate.mMonth, pLengthTemp);
                else
                    message.EndDate = message.StartDate.AddDays(pLengthTemp - 1);
            }
        }

        /// <summary>
        /// Copies pLength days from index pIndex of each of pRate's arrays for its rate type into
        /// new arrays on message, and takes its rate type, venue, rate name and package flag; dates
        /// and restrictions are left as they are. pIndex + pLength must not exceed the source
        /// length, or Array.Copy throws.
        /// </summary>
        public static void setRateBundleMessage(ref BundleMessage message, BundleMessage pRate, int pIndex, int pLength)
        {
            switch (pRate.RateType)
            {
                case (int)SdlDB.RateTypeConsts.Unit:
                    message.mUnit = new decimal[pLength];
                    Array.Copy(pRate.mUnit, pIndex, message.mUnit, 0, pLength);
                    break;
                case (int)SdlDB.RateTypeConsts.Adultpp:
                    message.mAdultpp = new decimal[pLength];
                    Array.Copy(pRate.mAdultpp, pIndex, message.mAdultpp, 0, pLength);
                    break;
                case (int)SdlDB.RateTypeConsts.Sliding:
                    message.mSingle = new decimal[pLength];
                    message.mSharing = new decimal[pLength];
                    message.mExtraAdult = new decimal[pLength];
                    message.mAdult4 = new decimal[pLength];
                    message.mAdult5 = new decimal[pLength];
                    message.mAdult6 = new decimal[pLength];
                    message.mAdult7 = new decimal[pLength];
                    message.mAdult8 = new decimal[pLength];
                    message.mAdult9p = new decimal[pLength];
                    Array.Copy(pRate.mSingle, pIndex, message.mSingle, 0, pLength);
                    Array.Copy(pRate.mSharing, pIndex, message.mSharing, 0, pLength);
                    Array.Copy(pRate.mExtraAdult, pIndex, message.mExtraAdult, 0, pLength);
                    Array.Copy(pRate.mAdult4, pIndex, message.mAdult4, 0, pLength);
                    Array.Copy(pRate.mAdult5, pIndex, message.mAdult5, 0, pLength);
                    Array.Copy(pRate.mAdult6, pIndex, message.mAdult6, 0, pLength);
                    Array.Copy(pRate.mAdult7, pIndex, message.mAdult7, 0, pLength);
                    Array.Copy(pRate.mAdult8, pIndex, message.mAdult8, 0, pLength);
                    Array.Copy(pRate.mAdult9p, pIndex, message.mAdult9p, 0, pLength);
                    break;
            }
            message.RateType = pRate.RateType;
            message.VenueID = pRate.VenueID;
            message.RateNameID = pRate.RateNameID;
            message.IsPackage = pRate.IsPackage;
        }

        /// <summary>
        /// Lists, for each rate name used in a venue's month rows, the channels that offer it, as
        /// text "RateNameID-Names", e.g. "12-A , B". A channel counts when it has a SxChannelRates
        /// row for the rate, or it is an own-website channel whose venue row names the rate in any
        /// of its eight rate-name slots. Rate names with no such channel are left out; errors are
        /// logged and rethrown wrapped.
        /// </summary>
        public static List<string> GetVenueRateChannels(int pVenueID)
        {
            List<string> pRateChannels = new List<string>();
            try
            {
                int pRateNameID;
                string pChannelNames;
                // FOR XML PATH('') joins the names, each prefixed with ' , '; SUBSTRING from
                // position 4 drops the first three-character separator and keeps at most 1000
                // characters, and REPLACE removes the text ' - All Channels' from each name.
                string pSqlStr = "SELECT  M.RateNameID,(SUBSTRING((SELECT ' , ' + (REPLACE(C.Name,' - All Channels','')) FROM SdChannels C (NOLOCK) " +
                    "WHERE ChannelID IN (SELECT X.ChannelID FROM SxChannelRates X (NOLOCK) WHERE X.RateNameID=M.RateNameID AND X.VenueID=M.VenueID) " +
                    "OR ChannelID IN (SELECT S.ChannelID FROM SdVenueChannels S (NOLOCK) INNER JOIN SdChannels (NOLOCK) ON SdChannels.ChannelID= S.ChannelID " +
                    "WHERE SdChannels.OwnWebsiteChannel=" + SdlDB.SQLBoolean(true) +
                    " AND ((S.RateNameID=M.RateNameID) OR (S.RateNameID2=M.RateNameID) OR (S.RateNameID3=M.RateNameID) OR (S.RateNameID4=M.RateNameID)" +
                    " OR (S.CompanyRateNameID=M.RateNameID) OR (S.CompanyRateNameID2=M.RateNameID) OR (S.CompanyRateNameID3=M.RateNameID) OR (S.CompanyRateNameID4=M.RateNameID))" +
                    " AND S.VenueID=M.VenueID) FOR XML PATH ('')), 4, 1000)) FROM SdMonthRates M (NOLOCK) WHERE M.VenueID=" + pVenueID.ToString() +
                    " GROUP BY M.VenueID,M.RateNameID ORDER BY M.RateNameID";

                using (SqlConnection pSqlCon = SdlDB.newConnection())
                using (SqlCommand pSqlCmd = new SqlCommand(pSqlStr, pSqlCon))
                {
                    pSqlCon.Open();
                    using (SqlDataReader pSqlRead = pSqlCmd.ExecuteReader())
                    {
                        while (pSqlRead.Read())
                        {
                            pRateNameID = SdlDB.SQLGetId(pSqlRead, 0);
                            pChannelNames = SdlDB.SQLGetString(pSqlRead, 1);
                            // Lists holding only spaces are dropped as well.
                            if (pRateNameID > 0 && !string.IsNullOrEmpty(pChannelNames) && !string.IsNullOrEmpty(pChannelNames.Trim()))
                                pRateChannels.Add(pRateNameID.ToString() + "-" + pChannelNames.Trim());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, pVenueID, SdlDB.LogType.System);
                throw new Exception("Could not get Venue Channel Rates", ex);
            }
            return pRateChannels;
        }

        /// <summary>
        /// Returns a rate name's package extra rows at a venue (IsPackage set, no product type)
        /// from pStartDate's month onward, in load's usual order, or null when either ID is zero or
        /// less or none exist; bundleRates adds them onto package prices.
        /// </summary>
        public static SdhRate.RateValues[] getPackageExtras(int pVenueID, int pRateNameID, DateTime pStartDate)
        {
            RateValues[] pVals = null;
            if (pRateNameID <= 0 || pVenueID <= 0)
                return pVals;
            System.Text.StringBuilder pSqlStr = new System.Text.StringBuilder();
            pSqlStr.Append(" WHERE VenueID = " + pVenueID.ToString());
            pSqlStr.Append(" AND RateNameID = " + pRateNameID.ToString());
            pSqlStr.Append(" AND IsPackage = " + SdlDB.SQLBoolean(true));
            pSqlStr.Append(" AND ProductTypeID IS NULL");
            // The month cut-off comes from the @StartDate parameter rather than the database
            // clock, so the extras follow the range being bundled.
            pSqlStr.Append(" AND (YearVal>DATEPART(YEAR, @StartDate) OR (YearVal=DATEPART(YEAR, @StartDate) AND MonthVal>= DATEPART(MONTH, @StartDate)))");
            List<SqlParameter> pSqlParms = new List<SqlParameter>();
            pSqlParms.Add(new SqlParameter("@StartDate", System.Data.SqlDbType.DateTime));
            pSqlParms[0].Value = pStartDate;
            
            pVals = load(pSqlStr.ToString(), pSqlParms);
            return pVals;
        }
    }
}
