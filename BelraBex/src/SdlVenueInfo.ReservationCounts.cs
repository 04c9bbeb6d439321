/*
 * Counts reservations on venue products over date ranges, lists free accommodation products for a
 * stay, and saves the venue's serial and expiry settings, all through direct SqlClient queries on
 * connections from Utils.newConnection. Each public method opens its own connection and runs its
 * query; on failure it logs the exception and rethrows it wrapped in a message naming the product,
 * status or venue. CountReservationsOnAllProducts and GetReservationsOnAllProducts normalise
 * times, call the private getReservationsOnAllProducts for one grouped row per booked product, and
 * then align those rows with SdlCache.Products. Missing times fall back to SdlCache.ActiveVenue
 * arrival and departure times, so that cache must be populated before these methods run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows.Forms;

using System.Data;
using System.Data.SqlClient;

using Microsoft.Win32;

using SBase;

namespace BelraBex {
    public partial class SdlVenueInfo {
        //***************************
        // Database functions: save check etc.
        //***************************
        public bool saveSerial() {
            // Returns true only when exactly one SdVenues row matched VenueID=mVenueID; a missing
            // venue gives false rather than an exception.
            bool okSave = false;
            string sqlstr;
            SqlConnection myConnection = Utils.newConnection();
            // mExpiryValue must not be null, because Trim runs before the try block and an
            // exception here would not be logged or wrapped. The trimmed value is sent as an
            // NVarChar parameter, while the flags are spliced in as literals from
            // Utils.SQLBoolean.
            string expiryValue = mExpiryValue.Trim();
            // Column and field names differ: IsTrail takes mIsTrail, SuppOpt1 takes mHasSupport1
            // and DisallowUpgrade takes mDisallowUpgrade, so keep this pairing when adding
            // columns.
            sqlstr = "UPDATE SdVenues SET ExpiryValue=@ExpiryValue,IsTrail=" + Utils.SQLBoolean(mIsTrail) + ",SuppOpt1=" + Utils.SQLBoolean(mHasSupport1) + "," +
                "DisallowUpgrade=" + Utils.SQLBoolean(mDisallowUpgrade) + " WHERE VenueID=" + mVenueID.ToString();
            try {
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand(sqlstr, myConnection);
                myCommand.Parameters.Add("@ExpiryValue", SqlDbType.NVarChar).Value = expiryValue;
                // ExecuteNonQuery returns the number of affected rows; 0, or more than 1 if
                // VenueID matched several rows, makes okSave false.
                okSave = (myCommand.ExecuteNonQuery() == 1);

                myConnection.Close();

                // The cached active venue is replaced by this instance only when one is already
                // cached, so saving never sets an active venue where none existed; the replacement
                // happens whether or not okSave is true.
                if (SdlCache.ActiveVenue != null) {
                    SdlCache.ActiveVenue = this;
                }
            } catch (Exception ex) {
                // The connection is closed before logging so it is released even on failure;
                // callers then get the VenueID in the message and the original error as
                // InnerException.
                myConnection.Close();
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Could not save Venue information for VenueID=" + mVenueID.ToString(), ex);
            }
            return okSave;
        }

        /// <summary>
        /// Counts active, non-no-show reservations of this venue on one product that have the given
        /// status, excluding the reservation whose ID is ignoreResID; unlike the date-based counts
        /// it applies no TempStorage or date filter.
        /// </summary>
        public int CountReservationStatusOnProduct(int prodID, int resStatusID, int ignoreResID) {
            // -1 would be returned only if the reader produced no row, but a plain COUNT with no
            // GROUP BY always yields one row, so a completed query gives 0 or more.
            int foundCount = -1;
            SqlDataReader myReader;
            SqlConnection myConnection = Utils.newConnection();
            string sqlstr;

            // A non-positive product ID or a negative status returns 0 without touching the
            // database; a status of 0 is still queried.
            if ((prodID <= 0) || (resStatusID < 0)) {
                return 0;
            }
            sqlstr = "SELECT COUNT(ReservationID) FROM SdReservations WHERE SdReservations.IsActive=" + Utils.SQLBoolean(true) + " AND SdReservations.NoShow=" + Utils.SQLBoolean(false) + " AND SdReservations.VenueID=" + VenueID.ToString() + " AND ProductID=" + prodID.ToString() + " AND ReservationStatusID=" + resStatusID.ToString() + " AND ReservationID<>" + ignoreResID.ToString();

            try {
                SqlCommand myCommand = new SqlCommand(sqlstr, myConnection);
                myConnection.Open();
                myReader = myCommand.ExecuteReader();
                if (myReader.Read()) {
                    foundCount = myReader.GetInt32(0);
                }
                myReader.Close();
                myConnection.Close();
            } catch (Exception ex) {
                myConnection.Close();
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Could not get reservation statuses on ProductID=" + prodID.ToString() + " for ReservationStatusID=" + resStatusID.ToString(), ex);
            }
            return foundCount;
        }

        /// <summary>
        /// Maps each product ID to its overlapping reservation count, using the time of day of
        /// pStartDate and pEndDate as the start and end times.
        /// </summary>
        public Dictionary<int, int> CountReservationsOnProduct(List<int> pProductIDs, DateTime pStartDate, DateTime pEndDate) {
            Dictionary<int, int> allReservations = new Dictionary<int, int>();
            string startTime;
            string endTime;
            // Each ID costs one database round trip; a duplicate ID in pProductIDs makes
            // Dictionary.Add throw ArgumentException, which is not caught here.
            foreach (int oneID in pProductIDs) {
                // HH:mm always yields five non-empty characters, e.g. 14:00, even at midnight
                // (00:00), so timed products on this path always use these explicit times and
                // never the venue defaults.
                startTime = pStartDate.ToString("HH:mm");
                endTime = pEndDate.ToString("HH:mm");
                int resCount = CountReservationsOnProduct(pStartDate, pEndDate, startTime, endTime, oneID);
                allReservations.Add(oneID, resCount);
            }
            return allReservations;
        }

        /// <summary>
        /// Passes -1 as ignoreResID to the full overload.
        /// </summary>
        public int CountReservationsOnProduct(DateTime arrive, DateTime depart, string startTime, string endTime, int prodID) {
            return CountReservationsOnProduct(arrive, depart, startTime, endTime, prodID, -1);
        }

        /// <summary>
        /// Counts active, non-no-show, non-temporary reservations on prodID that overlap the stay,
        /// using a night-based rule for 24-hour products and a date-plus-time rule for timed
        /// products; the connection is closed only if this method opened it.
        /// </summary>
        public int CountReservationsOnProduct(DateTime arrive, DateTime depart, string startTime, string endTime, int prodID, int ignoreResID) {
            int foundCount = 0;
            // Whether the product is 24-hour decides both the early exit below and which query is
            // built; it is looked up before prodID is checked.
            bool is24Hour = SdhProducts.Is24Hours(prodID);

            // For 24-hour products an arrive or depart at or before SQL Server's minimum datetime
            // is treated as no dates and yields 0, so no out-of-range parameter is sent.
            if (is24Hour && ((arrive <= System.Data.SqlTypes.SqlDateTime.MinValue.Value) || (depart <= System.Data.SqlTypes.SqlDateTime.MinValue.Value))) {
                return foundCount;
            }
            SqlCommand myCommand;
            SqlDataReader myReader;
            SqlConnection myConnection = Utils.newConnection();
            bool isOpened = false;

            // Non-positive product IDs count as 0; this runs after the 24-hour lookup, so that
            // lookup has already been made for such IDs.
            if (prodID <= 0) {
                return 0;
            }

            //Check times, if times exist
            if (!is24Hour && !string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime)) {
                if (startTime.Length >= 5 && endTime.Length >= 5) {
                    startTime = startTime.Trim();
                    endTime = endTime.Trim();
                }
            } else if (SdhProducts.IsConference(prodID)) {
                //If is a conference, select conference times
                startTime = SdlCache.ActiveVenue.CMSTimeArrive;
                // Reached also for 24-hour products, whose query ignores these times. When either
                // caller time is empty, both are replaced, so a lone start time is dropped. This
                // runs outside the try block, so a null SdlCache.ActiveVenue throws unwrapped.
                endTime = SdlCache.ActiveVenue.CMSTimeDepart;
            } else {
                //If check times are empty, select venue times
                startTime = SdlCache.ActiveVenue.TimeArrive;
                // Non-conference products fall back to the venue's standard arrival and departure
                // times.
                endTime = SdlCache.ActiveVenue.TimeDepart;
            }

            try {
                // Night rule: a booking occupies each night from DateArrival up to the night
                // before DateDepart, so it clashes when it departs after our arrival date and
                // arrives on or before our last night.
                if (is24Hour) {
                    myCommand = new SqlCommand("SELECT COUNT(ReservationID) FROM SdReservations WHERE SdReservations.IsActive=" + Utils.SQLBoolean(true) + " AND SdReservations.NoShow=" + Utils.SQLBoolean(false) +
                        " AND SdReservations.TempStorage=" + Utils.SQLBoolean(false) + " AND SdReservations.VenueID=" + VenueID.ToString() + " AND DateDepart>@DateDepart AND DateArrival<=@DateArrival AND" +
                        " Is24Hours=" + Utils.SQLBoolean(true) + " AND ProductID=" + prodID.ToString() + " AND ReservationID<>" + ignoreResID.ToString(), myConnection);
                    // Both bounds are truncated to midnight. With arrive 10 Mar 15:00 and depart
                    // 13 Mar 11:00, the query tests DateDepart > 10 Mar and DateArrival <= 12 Mar:
                    // a booking departing on 10 Mar is not counted, but one arriving on 12 Mar is.
                    myCommand.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = arrive.Date;
                    myCommand.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = (depart.AddDays(-1)).Date;
                } else {
                    DateTime newStartDate;
                    DateTime newEndDate;
                    // A parsed time keeps only its clock part and takes its date from arrive, so
                    // arrive 5 May with 09:30 gives 5 May 09:30; TryParse follows the current
                    // culture.
                    if (DateTime.TryParse(startTime, out newStartDate)) {
                        newStartDate = new DateTime(arrive.Year, arrive.Month, arrive.Day, newStartDate.Hour, newStartDate.Minute, newStartDate.Second, newStartDate.Millisecond);
                    } else {
                        // If the start time does not parse, the window starts at midnight of the
                        // arrival date, which covers the whole day.
                        newStartDate = new DateTime(arrive.Year, arrive.Month, arrive.Day);
                    }
                    if (DateTime.TryParse(endTime, out newEndDate)) {
                        newEndDate = new DateTime(depart.Year, depart.Month, depart.Day, newEndDate.Hour, newEndDate.Minute, newEndDate.Second, newEndDate.Millisecond);
                    } else {
                        // If the end time does not parse, the window ends at midnight at the start
                        // of the departure day, so bookings starting later that day fall outside
                        // it.
                        newEndDate = new DateTime(depart.Year, depart.Month, depart.Day);
                    }

                    // A timed booking counts when its start (DateArrival with StartTime) is at or
                    // before our end and its end (DateDepart with EndTime) is at or after our
                    // start; the comparisons are inclusive, so a booking ending at 12:00 clashes
                    // with one starting at 12:00. A NULL time falls back to the bare date column.
                    myCommand = new SqlCommand("SELECT COUNT(ReservationID) FROM SdReservations WHERE SdReservations.IsActive=" + Utils.SQLBoolean(true) + " AND SdReservations.NoShow=" + Utils.SQLBoolean(false) +
                        " AND SdReservations.TempStorage=" + Utils.SQLBoolean(false) + " AND SdReservations.VenueID=" + VenueID.ToString() + " AND Is24Hours=" + Utils.SQLBoolean(false) +
                        " AND ProductID=" + prodID.ToString() + " AND ReservationID<>" + ignoreResID.ToString() +
                        " AND (CONVERT(DATETIME, (CASE WHEN StartTime IS NULL THEN (DateArrival) ELSE (DateArrival + ' ' + StartTime) END)) <= @paramDateDep)" +
                        " AND (CONVERT(DATETIME, (CASE WHEN EndTime IS NULL THEN (DateDepart) ELSE (DateDepart + ' ' + EndTime) END)) >= @paramDateArr)", myConnection);
                    // The parameters cross over: @paramDateArr holds our start and is compared
                    // with booking ends, and @paramDateDep holds our end and is compared with
                    // booking starts.
                    myCommand.Parameters.Add("@paramDateArr", SqlDbType.DateTime).Value = newStartDate;
                    myCommand.Parameters.Add("@paramDateDep", SqlDbType.DateTime).Value = newEndDate;
                }

                // isOpened records whether this method opened the connection, and only in that
                // case is it closed, both after reading and in the catch.
                if (myConnection.State == ConnectionState.Closed) {
                    myConnection.Open();
                    isOpened = true;
                }
                myReader = myCommand.ExecuteReader();
                if (myReader.Read()) {
                    foundCount = myReader.GetInt32(0);
                }
                myReader.Close();
                if (isOpened) {
                    myConnection.Close();
                }
            } catch (Exception ex) {
                if (isOpened) {
                    myConnection.Close();
                }
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Could not get reservations for ProductID=" + prodID.ToString(), ex);
            }
            return foundCount;
        }

        /// <summary>
        /// Fills per-day counts for one month of 24-hour bookings on every cached product of a
        /// product type, split by whether WebResNumber is NULL. Returns false when the type has no
        /// cached products or no reservation row was read.
        /// </summary>
        public bool CountReservationOnProductType(int productTypeID, int month, int year, List<int> nonInternetBookings, List<int> internetBookings) {
            bool first = true;
            bool internetFound = false;
            string sqlStr;
            SqlConnection myConnection = Utils.newConnection();
            SqlDataReader myReader;
            DateTime startDate;
            DateTime endDate;
            DateTime thisDay;
            // Both lists must already hold at least 31 elements. Index 0 is day 1, and all 31
            // slots are zeroed first so earlier contents never carry over.
            for (int i = 0; i < 31; i++) {
                nonInternetBookings[i] = internetBookings[i] = 0;
            }
            try {
                myConnection.Open();
                // Selects active, non-temporary, non-no-show 24-hour bookings of this venue that
                // touch the month; the parenthesised ProductID OR list is appended below.
                sqlStr = "SELECT DateArrival,DateDepart,WebResNumber FROM SdReservations WHERE SdReservations.IsActive=" + Utils.SQLBoolean(true) + " AND SdReservations.TempStorage=" + Utils.SQLBoolean(false) + " AND SdReservations.VenueID=" + VenueID.ToString() + " AND DateDepart>=@DateDepart AND DateArrival<=@DateArrival AND Is24Hours=" + Utils.SQLBoolean(true) + " AND SdReservations.NoShow=" + Utils.SQLBoolean(false) + " AND (";
                // Product IDs come from SdlCache.Products rather than the database, so the cache
                // decides which products belong to the type.
                foreach (SdhProduct oneProduct in SdlCache.Products) {
                    if (oneProduct.ProductTypeID == productTypeID) {
                        if (first) {
                            first = false;
                            sqlStr += "ProductID=" + oneProduct.ProductID.ToString();
                        } else {
                            sqlStr += " OR ProductID=" + oneProduct.ProductID.ToString();
                        }
                    }
                }
                sqlStr += ")";
                // If first is still true, no product matched and the SQL would end in an empty
                // "()" group, so the method returns false before building a command.
                if (first) {
                    myConnection.Close();
                    return false;   //No products found
                }
                // Bounds the month. For month 2 of 2024 the query keeps bookings with DateDepart
                // on or after 1 Feb and DateArrival on or before 29 Feb.
                startDate = new DateTime(year, month, 1);
                SqlCommand myCommand = new SqlCommand(sqlStr, myConnection);
                myCommand.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = startDate;
                myCommand.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = startDate.AddMonths(1).AddDays(-1);
                myReader = myCommand.ExecuteReader();
                while (myReader.Read()) {
                    startDate = myReader.GetDateTime(0);
                    endDate = myReader.GetDateTime(1);
                    // A booking that began in an earlier month is moved to the first of the target
                    // month by stepping forward a month at a time from the first of its own month;
                    // arrival 28 Jan for month 2 becomes 1 Feb.
                    if (startDate.Month != month) {
                        startDate = new DateTime(startDate.Year, startDate.Month, 1);
                        startDate = startDate.AddMonths(1);
                        while (startDate.Month != month) {
                            startDate = startDate.AddMonths(1);
                        }
                    }
                    thisDay = startDate;
                    // Each night from the start date up to, but not including, the departure date
                    // adds one to that day's slot. The loop stops at the first day outside the
                    // month, so a stay from 30 Jan to 3 Feb counted for month 1 marks only days 30
                    // and 31.
                    while (thisDay < endDate) {
                        if (thisDay.Month != month) {
                            break;
                        }
                        // A NULL WebResNumber counts as a non-internet booking; any non-NULL value
                        // counts as internet.
                        if (myReader.IsDBNull(2)) {
                            nonInternetBookings[thisDay.Day - 1] += 1;
                        } else {
                            internetBookings[thisDay.Day - 1] += 1;
                        }
                        thisDay = thisDay.AddDays(1);
                    }
                    // This is set for any row read, internet or not, so true means only that at
                    // least one booking was found.
                    internetFound = true;
                }
                myReader.Close();
                myConnection.Close();
            } catch (Exception ex) {
                myConnection.Close();
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Could not get Internet reservations for ProductTypeID=" + productTypeID.ToString(), ex);
            }
            return internetFound;
        }

        public List<int> CountReservationsOnAllProducts(DateTime arrive, DateTime depart, string startTime, string endTime, int ignoreResID) {
            // Passes an empty pWhereStr, adding no filter.
            return CountReservationsOnAllProducts(arrive, depart, startTime, endTime, ignoreResID, "");
        }

        /// <summary>
        /// Returns one count per product in SdlCache.Products order, with 0 for products that have
        /// no overlapping reservation, so index i matches the i-th cached product.
        /// </summary>
        public List<int> CountReservationsOnAllProducts(DateTime arrive, DateTime depart, string startTime, string endTime, int ignoreResID, string pWhereStr) {
            List<int> allProductsCount = new List<int>();
            List<Structs.AvailableProductType> foundTypes = new List<Structs.AvailableProductType>();
            if (startTime != null && endTime != null) {
                if (startTime.Length >= 5 && endTime.Length >= 5) {
                    // Both times are cut to their first five characters only when both are at
                    // least that long, so 09:30:00 becomes 09:30; the helper applies the same step
                    // again.
                    startTime = startTime.Substring(0, 5).Trim();
                    endTime = endTime.Substring(0, 5).Trim();
                }
            }
            bool hasTimes = (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime));
            if (string.IsNullOrEmpty(startTime)) {
                // Missing times are filled from the venue's standard times before the helper runs.
                // When the venue values are non-empty, the helper's hasTimes is therefore true and
                // its SQL uses these times rather than per-type venue times.
                startTime = SdlCache.ActiveVenue.TimeArrive;
            }
            if (string.IsNullOrEmpty(endTime)) {
                endTime = SdlCache.ActiveVenue.TimeDepart;
            }
            try {
                // The helper returns rows only for products that have matching reservations.
                foundTypes = getReservationsOnAllProducts(arrive, depart, startTime, endTime, ignoreResID, pWhereStr);

                bool productFound;
                // For each cached product, the first result row whose first ProductID matches
                // supplies the count; rows with a null or empty ProductID list are skipped.
                foreach (SdhProduct onePr in SdlCache.Products) {
                    productFound = false;
                    foreach (Structs.AvailableProductType oneType in foundTypes) {
                        if (!(SdlCache.ListIsNullOrEmpty<Int32>(oneType.ProductID))) {
                            if (onePr.ProductID == oneType.ProductID[0]) {
                                productFound = true;
                                allProductsCount.Add(oneType.Count);
                                break;
                            }
                        }
                    }
                    if (!productFound) {
                        // Products missing from the query result get 0, so the list length equals
                        // the number of cached products.
                        allProductsCount.Add(0);
                    }
                }
            } catch (Exception ex) {
                // The helper has already logged and wrapped its own failure, so a query error is
                // logged twice and reaches the caller wrapped twice.
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Could not count reservations for all the Products from " + arrive.ToShortDateString() + " to " + depart.ToShortDateString(), ex);
            }
            return allProductsCount;
        }

        /// <summary>
        /// Aligns the helper's rows with SdlCache.Products like CountReservationsOnAllProducts but
        /// returns whole entries. A product with no reservations gets a placeholder holding its
        /// product and type IDs, Count 0, an empty Rooms list and an empty description.
        /// </summary>
        public List<Structs.AvailableProductType> GetReservationsOnAllProducts(DateTime arrive, DateTime depart, string startTime, string endTime, int ignoreResID, string pWhereStr) {
            List<Structs.AvailableProductType> allProductsCount = new List<Structs.AvailableProductType>();
            List<Structs.AvailableProductType> foundTypes = new List<Structs.AvailableProductType>();

            if (startTime != null && endTime != null) {
                if (startTime.Length >= 5 && endTime.Length >= 5) {
                    startTime = startTime.Substring(0, 5).Trim();
                    endTime = endTime.Substring(0, 5).Trim();
                }
            }

            bool hasTimes = (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime));
            if (string.IsNullOrEmpty(startTime)) {
                startTime = SdlCache.ActiveVenue.TimeArrive;
            }
            if (string.IsNullOrEmpty(endTime)) {
                endTime = SdlCache.ActiveVenue.TimeDepart;
            }
            try {
                foundTypes = getReservationsOnAllProducts(arrive, depart, startTime, endTime, ignoreResID, pWhereStr);
                bool productFound;
                foreach (SdhProduct onePr in SdlCache.Products) {
                    productFound = false;
                    foreach (Structs.AvailableProductType oneType in foundTypes) {
                        if (!(SdlCache.ListIsNullOrEmpty<Int32>(oneType.ProductID))) {
                            if (onePr.ProductID == oneType.ProductID[0]) {
                                productFound = true;
                                // Found entries are added as the helper built them, so all of them
                                // share that helper's single Rooms list.
                                allProductsCount.Add(oneType);
                                break;
                            }
                        }
                    }
                    if (!productFound) {
                        allProductsCount.Add(new Structs.AvailableProductType() { ProductID = new List<int>() { onePr.ProductID }, ProductTypeID = onePr.ProductTypeID, Count = 0, Rooms = new List<string>(), Description = "" });
                    }
                }
            } catch (Exception ex) {
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Could not count reservations for all the Products from " + arrive.ToShortDateString() + " to " + depart.ToShortDateString(), ex);
            }
            return allProductsCount;
        }

        /// <summary>
        /// Runs one grouped query that returns the product ID, type ID and reservation count for
        /// each product with at least one overlapping reservation; products without matches produce
        /// no row.
        /// </summary>
        private List<Structs.AvailableProductType> getReservationsOnAllProducts(DateTime arrive, DateTime depart, string startTime, string endTime, int ignoreResID, string pWhereStr) {
            List<Structs.AvailableProductType> foundTypes = new List<Structs.AvailableProductType>();

            bool hasTimes = false;
            if (startTime != null && endTime != null) {
                hasTimes = true;
                if (startTime.Length >= 5 && endTime.Length >= 5) {
                    startTime = startTime.Substring(0, 5).Trim();
                    endTime = endTime.Substring(0, 5).Trim();
                }
            }
            // Only this second value of hasTimes is used: true requires both times to be
            // non-empty, whereas the first assignment required only non-null.
            hasTimes = (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime));
            if (string.IsNullOrEmpty(startTime)) {
                startTime = SdlCache.ActiveVenue.TimeArrive;
            }
            if (string.IsNullOrEmpty(endTime)) {
                // Empty times still get venue defaults for @pTimeArr and @pTimeDepart. With
                // hasTimes false, though, the SQL ignores those parameters and looks up times per
                // row from SdVenues.
                endTime = SdlCache.ActiveVenue.TimeDepart;
            }

            SqlConnection myConnection = Utils.newConnection();
            try {

                SqlDataReader myReader;
                // Joins reservations to products and product types; the type table is needed
                // because the timed rules pick conference or standard venue times from
                // PT.ProductTypeType.
                string sqlStr = "SELECT P.ProductID, P.ProductTypeID, COUNT(ReservationID) AS ResersOnProduct FROM SdReservations R, SdlProducts P, SdlProductTypes PT" +
                    " WHERE R.ProductID = P.ProductID AND PT.ProductTypeID = P.ProductTypeID";
                // pWhereStr is appended straight after the join conditions, so it must begin with
                // a connector such as AND. It is trimmed only for the emptiness test, and a null
                // value throws inside the try block.
                if (!(string.IsNullOrEmpty(pWhereStr.Trim()))) {
                    sqlStr += pWhereStr;
                }
                // 24-hour bookings follow the night rule: they depart after @pDateArr and arrive
                // on or before the day before @pDateDep. Timed bookings are matched case by case
                // on dates. Bookings spanning or inside the range count outright; same-day or
                // boundary-day bookings must also overlap in time, with EndTime after our start or
                // StartTime before our end. When @pHasTimes is false those times come from
                // SdVenues, using the CMS times for conference product types.
                sqlStr += " AND R.IsActive = " + Utils.SQLBoolean(true) + " AND R.NoShow = " + Utils.SQLBoolean(false) + " AND R.TempStorage = " + Utils.SQLBoolean(false) +
                    " AND R.VenueID = " + VenueID.ToString() + " AND R.ReservationID <> " + ignoreResID.ToString() + 
                    " AND P.ProductID IS NOT NULL AND (" +
                    "(R.Is24Hours=" + Utils.SQLBoolean(true) + " AND R.DateDepart > @pDateArr AND R.DateArrival<=DATEADD(D,-1,@pDateDep))" +
                    " OR (R.Is24Hours=" + Utils.SQLBoolean(false) + " AND (" +
                    "(R.DateArrival = R.DateDepart AND  R.DateArrival = @pDateArr AND R.DateDepart = @pDateDep AND (R.EndTime > (CASE WHEN (@pHasTimes = " + Utils.SQLBoolean(true) + ") THEN @pTimeArr ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ") THEN V.CMSTimeArrive ELSE V.TimeArrive end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID.ToString() + ") end) AND R.StartTime < (CASE WHEN (@pHasTimes = " + Utils.SQLBoolean(true) + ") THEN @pTimeDepart ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ") THEN V.CMSTimeDepart ELSE V.TimeDepart end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID.ToString() + ") end)))" +
                    " OR (R.DateArrival = R.DateDepart AND R.DateArrival = @pDateArr AND R.DateArrival <> @pDateDep AND (R.EndTime > (CASE WHEN (@pHasTimes = " + Utils.SQLBoolean(true) + ") THEN @pTimeArr ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ") THEN V.CMSTimeArrive ELSE V.TimeArrive end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID.ToString() + ") end)))" +
                    " OR (R.DateArrival = R.DateDepart AND R.DateArrival = @pDateDep AND R.DateArrival <> @pDateArr AND (R.StartTime < (CASE WHEN (@pHasTimes = " + Utils.SQLBoolean(true) + ") THEN @pTimeDepart ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ") THEN V.CMSTimeDepart ELSE V.TimeDepart end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID.ToString() + ") end)))" +
                    " OR ((R.DateArrival < @pDateArr AND R.DateDepart > @pDateDep) OR (R.DateArrival > @pDateArr AND R.DateDepart < @pDateDep) OR (R.DateArrival <> R.DateDepart AND R.DateArrival = @pDateArr AND R.DateDepart = @pDateDep))" +
                    " OR (R.DateArrival = @pDateArr AND R.DateArrival = @pDateDep AND R.DateDepart <> @pDateArr AND (R.StartTime < (CASE WHEN (@pHasTimes = " + Utils.SQLBoolean(true) + ") THEN @pTimeDepart ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ") THEN V.CMSTimeDepart ELSE V.TimeDepart end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID.ToString() + ") end)))" +
                    " OR (R.DateArrival <> @pDateArr AND R.DateArrival = @pDateDep AND R.DateDepart <> @pDateArr AND R.DateDepart <> @pDateDep AND (R.StartTime < (CASE WHEN (@pHasTimes = " + Utils.SQLBoolean(true) + ") THEN @pTimeDepart ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ") THEN V.CMSTimeDepart ELSE V.TimeDepart end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID.ToString() + ") end)))" +
                    " OR (R.DateArrival = @pDateArr AND R.DateArrival <> @pDateDep AND R.DateDepart <> @pDateArr AND R.DateDepart <> @pDateDep)" +
                    " OR (R.DateDepart = @pDateArr AND R.DateDepart = @pDateDep AND R.DateArrival <> @pDateArr AND R.DateArrival <> @pDateDep AND (R.EndTime > (CASE WHEN (@pHasTimes = " + Utils.SQLBoolean(true) + ") THEN @pTimeArr ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ") THEN V.CMSTimeArrive ELSE V.TimeArrive end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID.ToString() + ") end)))" +
                    " OR (R.DateDepart <> @pDateArr AND R.DateDepart = @pDateDep AND R.DateArrival <> @pDateArr AND R.DateArrival <> @pDateDep)" +
                    " OR (R.DateDepart = @pDateArr AND R.DateDepart <> @pDateDep AND R.DateArrival <> @pDateArr AND R.DateArrival <> @pDateDep AND (R.EndTime > (CASE WHEN (@pHasTimes = " + Utils.SQLBoolean(true) + ") THEN @pTimeArr ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ") THEN V.CMSTimeArrive ELSE V.TimeArrive end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID.ToString() + ") end)))))) GROUP BY P.ProductID, P.ProductTypeID";
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand(sqlStr, myConnection);
                // arrive and depart are passed unchanged, time part included, into every date
                // comparison, including the equality tests on DateArrival and DateDepart.
                myCommand.Parameters.Add("@pDateArr", SqlDbType.DateTime).Value = arrive;
                myCommand.Parameters.Add("@pDateDep", SqlDbType.DateTime).Value = depart;
                // @pHasTimes is a bit, which the SQL compares with the Utils.SQLBoolean(true)
                // literal to choose between caller times and venue times.
                myCommand.Parameters.Add("@pHasTimes", SqlDbType.Bit).Value = hasTimes;
                myCommand.Parameters.Add("@pTimeArr", SqlDbType.NVarChar).Value = startTime;
                myCommand.Parameters.Add("@pTimeDepart", SqlDbType.NVarChar).Value = endTime;
                myReader = myCommand.ExecuteReader();
                Structs.AvailableProductType oneAvail;
                // One empty list is assigned as Rooms to every row, so all returned entries share
                // it, and adding to one entry's Rooms changes them all.
                List<string> noRoomsList = new List<string>();
                while (myReader.Read()) {
                    oneAvail = new Structs.AvailableProductType() { ProductID = new List<int>() };
                // ID columns are read through Utils.SQLGetId; the count is read directly as Int32,
                // which is the type COUNT returns.
                oneAvail.ProductID.Add(Utils.SQLGetId(myReader, 0));
                oneAvail.ProductTypeID = Utils.SQLGetId(myReader, 1);
                oneAvail.Count = myReader.GetInt32(2);
                oneAvail.Rooms = noRoomsList;
                oneAvail.Description = "";
                foundTypes.Add(oneAvail);
            }
                myConnection.Close();
        } catch (Exception ex) {
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Could not count reservations for all the Products from " + arrive.ToShortDateString() + " to " + depart.ToShortDateString(), ex);
            }
            return foundTypes;
        }

        /// <summary>
        /// Lists active, visible accommodation products that are free for every night of the stay,
        /// grouped into one entry per product type that holds its product IDs, room names and
        /// count.
        /// </summary>
        public List<Structs.AvailableProductType> GetAvailWizardProductTypes(DateTime pStartDate, DateTime pEndDate) {
            int prodTypeId = 0;
            int prodId = 0;
            string roomName = "";
            List<Structs.AvailableProductType> allAvailable = new List<Structs.AvailableProductType>();
            Structs.AvailableProductType oneAvail;
            SqlDataReader myReader;
            SqlConnection myConnection = Utils.newConnection();
            try {
                // oneAvail is a struct accumulator; a ProductTypeID of -1 marks it empty, so the
                // first row never flushes it.
                oneAvail.ProductID = new List<int>();
                oneAvail.Count = 0;
                oneAvail.Rooms = new List<string>();
                oneAvail.Description = "";
                oneAvail.ProductTypeID = -1;
                // A product is free when no active, non-temporary, non-no-show, non-conference
                // 24-hour reservation overlaps the stay under the night rule; only product types
                // of this venue that are active, 24-hour and of the accommodation type qualify.
                SqlCommand mySqlcmd = new SqlCommand("SELECT ProductID,ProductTypeID,Name,Description FROM SdlProducts WHERE VenueID = " + VenueID.ToString()
                    + " AND IsActive = " + Utils.SQLBoolean(true) + " AND IsHidden = " + Utils.SQLBoolean(false) + " AND ProductID NOT IN (SELECT ProductID FROM SdReservations WHERE DateDepart > @DateDepart"
                    + " AND DateArrival <= @DateArrival AND VenueID = " + VenueID.ToString() + " AND SdReservations.Is24Hours=" + Utils.SQLBoolean(true) + " AND TempStorage = " + Utils.SQLBoolean(false)
                    + " AND NoShow = " + Utils.SQLBoolean(false) + " AND IsActive = " + Utils.SQLBoolean(true) + " AND IsConference = " + Utils.SQLBoolean(false) + ") AND ProductTypeID"
                    + " IN (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() + " AND VenueID = " + VenueID.ToString()
                    + " AND Is24Hours=" + Utils.SQLBoolean(true) + " AND IsActive = " + Utils.SQLBoolean(true) + ") ORDER BY ProductTypeID", myConnection);
                mySqlcmd.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = pStartDate.Date;
                // For a stay from 1 Jun to 4 Jun, a product is blocked by any reservation
                // departing after 1 Jun and arriving on or before 3 Jun.
                mySqlcmd.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = pEndDate.AddDays(-1).Date;
                myConnection.Open();
                myReader = mySqlcmd.ExecuteReader();
                while (myReader.Read()) {
                    prodId = Utils.SQLGetId(myReader, 0);
                    prodTypeId = Utils.SQLGetId(myReader, 1);
                    roomName = Utils.SQLGetString(myReader, 2);
                    // Grouping relies on the ORDER BY ProductTypeID: when the type changes, the
                    // finished group is flushed and a new one starts.
                    if (oneAvail.ProductTypeID > 0 && oneAvail.ProductTypeID != prodTypeId) {
                        allAvailable.Add(oneAvail);
                        // Adding the struct copies its fields but not its lists, so new lists are
                        // created rather than clearing the ones just stored.
                        oneAvail.ProductID = new List<int>();
                        oneAvail.Count = 0;
                        oneAvail.Rooms = new List<string>();
                        oneAvail.Description = "";
                        oneAvail.ProductTypeID = -1;
                    }
                    oneAvail.ProductID.Add(prodId);
                    oneAvail.Count++;
                    oneAvail.Rooms.Add(roomName);
                    // Description is overwritten on every row, so each group keeps the description
                    // of its last product.
                    oneAvail.Description = Utils.SQLGetString(myReader, 3);
                    oneAvail.ProductTypeID = prodTypeId;
                }
                // The last group is flushed after the loop; when no rows are returned, nothing is
                // added and the list stays empty.
                if (oneAvail.ProductTypeID > 0) {
                    allAvailable.Add(oneAvail);
                }
                myReader.Close();
                myConnection.Close();
            } catch (Exception ex) {
                myConnection.Close();
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Could not count product types", ex);
            }
            return allAvailable;
        }

        /// <summary>
        /// Runs the same availability query as GetAvailWizardProductTypes but builds one entry per
        /// product rather than per type.
        /// </summary>
        public List<Structs.AllAvailableWizardRooms> GetAvailableWizardRooms(DateTime pStartDate, DateTime pEndDate) {
            int prodId = 0;
            List<Structs.AllAvailableWizardRooms> allAvailable = new List<Structs.AllAvailableWizardRooms>();
            Structs.AllAvailableWizardRooms oneAvail;
            SqlDataReader myReader;
            SqlConnection myConnection = Utils.newConnection();
            try {
                oneAvail.Count = 0;
                oneAvail.Rooms = "";
                oneAvail.Description = "";
                // A ProductID of -1 marks the accumulator as empty.
                oneAvail.ProductID = -1;
                oneAvail.ProductTypeID = -1;
                SqlCommand mySqlcmd = new SqlCommand("SELECT ProductID,Name,Description,ProductTypeID FROM SdlProducts WHERE VenueID = " + VenueID.ToString()
                    + " AND IsActive = " + Utils.SQLBoolean(true) + " AND IsHidden = " + Utils.SQLBoolean(false) + " AND ProductID NOT IN (SELECT ProductID FROM SdReservations WHERE DateDepart > @DateDepart"
                    + " AND DateArrival <= @DateArrival AND VenueID = " + VenueID.ToString() + " AND SdReservations.Is24Hours=" + Utils.SQLBoolean(true) + " AND TempStorage = " + Utils.SQLBoolean(false)
                    + " AND NoShow = " + Utils.SQLBoolean(false) + " AND IsActive = " + Utils.SQLBoolean(true) + " AND IsConference = " + Utils.SQLBoolean(false) + ") AND ProductTypeID"
                    + " IN (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() + " AND VenueID = " + VenueID.ToString()
                    + " AND Is24Hours=" + Utils.SQLBoolean(true) + " AND IsActive = " + Utils.SQLBoolean(true) + ") ORDER BY ProductTypeID", myConnection);
                mySqlcmd.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = pStartDate.Date;
                mySqlcmd.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = pEndDate.AddDays(-1).Date;
                myConnection.Open();
                myReader = mySqlcmd.ExecuteReader();
                while (myReader.Read()) {
                    prodId = Utils.SQLGetId(myReader, 0);
                    // A new entry starts whenever ProductID changes. Rows are ordered by
                    // ProductTypeID, not ProductID, so only consecutive rows of the same product
                    // merge into one entry.
                    if (oneAvail.ProductID > 0 && oneAvail.ProductID != prodId) {
                        allAvailable.Add(oneAvail);
                        oneAvail.Count = 0;
                        oneAvail.Rooms = "";
                        oneAvail.Description = "";
                        oneAvail.ProductID = -1;
                        oneAvail.ProductTypeID = -1;
                    }
                    oneAvail.Count++;
                    // Names are appended with no separator, so merged rows give run-together room
                    // names.
                    oneAvail.Rooms += Utils.SQLGetString(myReader, 1);
                    oneAvail.Description = Utils.SQLGetString(myReader, 2);
                    oneAvail.ProductID = prodId;
                    oneAvail.ProductTypeID = Utils.SQLGetId(myReader, 3);
                }
                // The final entry is flushed after the loop; when no rows are returned, the list
                // stays empty.
                if (oneAvail.ProductID > 0) {
                    allAvailable.Add(oneAvail);
                }
                myReader.Close();
                myConnection.Close();
            } catch (Exception ex) {
                myConnection.Close();
                Utils.WriteLog(ex, Utils.LogType.Error);
                throw new Exception("Could not count product types", ex);
            }
            return allAvailable;
        }
    }   //Class SdlVenueInfo
}
