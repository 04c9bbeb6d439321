/*
 * Reads dashboard figures for a lodging business from SQL Server and returns them as small structs
 * and model classes. The figures cover reservation status counts, arrivals and departures, daily
 * income and occupancy, three-month revenue, management alert counts, projected income by GL code,
 * employee notes, booking analysis, cash flow, recent day ends and headline stats. Most public
 * methods open their own connection through SBase.Utils.newConnection. They build the SQL text
 * from enum values and filters, bind date parameters, read columns with the SBase.Utils SQLGet
 * helpers and wrap any failure in an Exception whose message starts "BelraBex.Dashboard". Many
 * paths read SdlCache, such as products, product types, reservation statuses and the active venue,
 * so that cache must be loaded before these methods are called. DashStats reuses several of these
 * queries to compare a period with the one just before it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace BelraBex {
    /// <summary>
    /// Every member here is static, and the class keeps no state of its own; results go back
    /// through the nested structs and model classes, and only DashStats builds per-instance
    /// figures.
    /// </summary>
    public class Dashboard {

        /// <summary>
        /// Returns one entry per row of DashboardItems with ID, name and description; DisplayIndex
        /// stays at its default because the query does not select it. An empty table gives an empty
        /// list, and any connection or read error is rethrown wrapped with the original as inner
        /// exception.
        /// </summary>
        public static List<Structs.DashboardItem> LoadAllDashboardItems() {
            List<Structs.DashboardItem> o_list = new List<Structs.DashboardItem>();
            try {
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    // No ORDER BY, so the list order is whatever order SQL Server returns the rows
                    // in.
                    string sql = "SELECT DashboardItemID,ItemName,ItemDescription FROM DashboardItems";
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn)) {
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            while (rdr.Read()) {
                                Structs.DashboardItem o_DashboardItem = new Structs.DashboardItem();
                                o_DashboardItem.DashboardItemID = SBase.Utils.SQLGetId(rdr,0);
                                o_DashboardItem.Name = SBase.Utils.SQLGetString(rdr, 1);
                                o_DashboardItem.Description = SBase.Utils.SQLGetString(rdr,2);
                                o_list.Add(o_DashboardItem);
                            }
                        }
                    }
                }
            } catch (Exception e) {
                // The catch wraps every failure, including a failed Open, so callers see one
                // exception type with the cause kept as InnerException.
                throw new Exception("BelraBex.Dashboard : Error in DashboardItems table, could not load the dashboard Items...",e);
            }
            return o_list;
        }


        /// <summary>
        /// Returns the items a user has placed on the dashboard, in ascending DisplayIndex order.
        /// Name and description come from DashboardItems through correlated subqueries, so a link
        /// row whose item no longer exists still appears, with NULL text columns. A user with no
        /// link rows gets an empty list.
        /// </summary>
        public static List<Structs.DashboardItem> LoadUsersDashboardSetup(int pUserID) {
            List<Structs.DashboardItem> o_list = new List<Structs.DashboardItem>();
            try {
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    // Each subquery picks the DashboardItems row matching the link's
                    // DashboardItemID; the user ID is written into the WHERE text as its integer
                    // string.
                    string sql = "SELECT DashboardItemID," +
                                 "DisplayIndex," +
                                 "(SELECT DI.ItemName FROM DashboardItems DI WHERE DI.DashboardItemID=SxDashboardItems.DashboardItemID)," +
                                 "(SELECT DI.ItemDescription FROM DashboardItems DI WHERE DI.DashboardItemID=SxDashboardItems.DashboardItemID)" +
                                 " FROM SxDashboardItems WHERE UserID=" + pUserID.ToString() + " ORDER BY DisplayIndex ASC";
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn)) {
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            while (rdr.Read()) {
                                Structs.DashboardItem o_DashboardItem = new Structs.DashboardItem();
                                o_DashboardItem.DashboardItemID = SBase.Utils.SQLGetId(rdr,0);
                                // DisplayIndex is read with the same integer helper used for IDs,
                                // so it follows that helper's handling of NULL.
                                o_DashboardItem.DisplayIndex = SBase.Utils.SQLGetId(rdr,1);
                                o_DashboardItem.Name = SBase.Utils.SQLGetString(rdr,2);
                                o_DashboardItem.Description = SBase.Utils.SQLGetString(rdr,3);
                                o_list.Add(o_DashboardItem);
                            }
                        }
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error in DashboardItems table, could not load users dashboard Items...",e);
            }
            return o_list;
        }

        /// <summary>
        /// Replaces a user's layout. A null or empty list only deletes the existing rows and
        /// returns that method's result. Otherwise it deletes, then inserts one row per item in a
        /// single batch and returns true when the batch reported any affected rows. The delete and
        /// the insert batch run on separate connections with no shared transaction, so if the batch
        /// throws, the delete already done stays in effect.
        /// </summary>
        public static bool SaveUsersDashboardSetup(List<Structs.DashboardItem> pDashboardItems, int pUserID) {
            // The empty case is handled before any sequence values are taken, so clearing a layout
            // uses no LinkIDs.
            if (pDashboardItems == null || pDashboardItems.Count <= 0) {
                return RemoveUsersDashboardItems(pUserID);
            }
            bool b_Saved = false;
            string sql = "";
            try {
                // The delete comes first so that saving the same item IDs again does not leave
                // duplicate link rows; its return value is ignored because
                // RemoveUsersDashboardItems returns true whenever it does not throw.
                RemoveUsersDashboardItems(pUserID);
                foreach (Structs.DashboardItem pDI in pDashboardItems) {
                    // Each item takes its own LinkID from SdlSequence before any insert runs. With
                    // two items, two sequence values are drawn and the string holds two INSERT
                    // statements, each ending in a semicolon.
                    int i_LinkID = SdlSequence.GetNextValue("SxDashboardItems");
                    // DisplayIndex is copied from each item as given, so the caller decides the
                    // order that LoadUsersDashboardSetup later sorts by.
                    sql += " INSERT INTO SxDashboardItems (LinkID,DashboardItemID,UserID,DisplayIndex)" +
                            " VALUES (" + i_LinkID.ToString() + "," + pDI.DashboardItemID.ToString() + "," + pUserID.ToString() + "," + pDI.DisplayIndex.ToString() + ");";
                }
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                        conn.Open();
                        // ExecuteNonQuery on the batch reports the rows affected across all its
                        // statements, so a single successful insert makes the result true.
                        b_Saved = cmd.ExecuteNonQuery() > 0;
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error in DashboardItems table, could not save users dashboard Items...",e);
            }
            return b_Saved;
        }

        /// <summary>
        /// Deletes every SxDashboardItems row for the user. IDs of zero or below skip the delete
        /// entirely, and the method returns true in both cases, so only a thrown exception signals
        /// failure.
        /// </summary>
        public static bool RemoveUsersDashboardItems(int pUserID) {
            if (pUserID > 0) {
                try {
                    // The delete matches only on UserID, so every item the user had is removed in
                    // one statement.
                    string sql = "DELETE FROM SxDashboardItems WHERE UserID=" + pUserID.ToString();
                    using (SqlConnection conn = SBase.Utils.newConnection()) {
                        using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                            conn.Open();
                            cmd.ExecuteNonQuery();
                        }
                    }
                } catch (Exception e) {
                    throw new Exception("BelraBex.Dashboard : Error in DashboardItems table, could not remove users dashboard Items...",e);
                }
            }
            // Reached both after a delete and when the ID check skipped it.
            return true;
        }

        /// <summary>
        /// Gives the same result as LoadUsersDashboardSetup, including its ordering and its wrapped
        /// exceptions.
        /// </summary>
        public static List<Structs.DashboardItem> GetUserDashboardItems(int pUserID) {
            return LoadUsersDashboardSetup(pUserID);
        }


        /// <summary>
        /// One entry of the reservations summary: a status ID, the status description from the
        /// cache, how many reservations hold that status, and CSS rgba() strings built from the
        /// status font and fill colors.
        /// </summary>
        public struct AllReservationsStruct {
            public int StatusID { get; set; }
            public string StatusName { get; set; }
            public int Count { get; set; }
            public string HtmlForeColor { get; set; }
            public string HtmlBackColor { get; set; }
        }

        /// <summary>
        /// Counts reservations overlapping the date range for six statuses: Provisional, Confirmed,
        /// Active, CheckedOut, ActiveOut and Blocked. One batch holds six SELECT statements, each
        /// grouped by status with a single fixed status filter, so each result set has no rows or
        /// exactly one. A status with no matching reservations adds nothing, so the list holds zero
        /// to six entries in that status order.
        /// </summary>
        public static List<AllReservationsStruct> GetAllReservationsSummary(DateTime pStartDate, DateTime pEndDate) {
            AllReservationsStruct o_Data;
            List<AllReservationsStruct> o_List = new List<AllReservationsStruct>();
            try {
                // The filter keeps active, non-no-show, non-temporary reservations whose product
                // belongs to an accommodation product type, found through nested subqueries from
                // reservation to product to product type.
                string where = " R.IsActive=" + SBase.Utils.SQLBoolean(true) +
                               " AND R.NoShow = " + SBase.Utils.SQLBoolean(false) +
                               " AND R.TempStorage=" + SBase.Utils.SQLBoolean(false) +
                               " AND (SELECT PT.ProductTypeType FROM SdlProductTypes PT WHERE PT.ProductTypeID = (SELECT P.ProductTypeID FROM SdlProducts P WHERE P.ProductID = R.ProductID))=" + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() +
                               " AND R.DateArrival <= @EndDate" + " AND R.DateDepart >= @StartDate" +
                               " AND R.ReservationStatusID = ";
                // Six statements share one command, so the whole summary costs one round trip and
                // the reader walks them in this order.
                string sql = " SELECT R.ReservationStatusID,COUNT(*) FROM SdReservations R WHERE " + where + ((int)Enums.ReservationStatus.Provisional).ToString() + " GROUP BY R.ReservationStatusID;" +
                             " SELECT R.ReservationStatusID,COUNT(*) FROM SdReservations R WHERE " + where + ((int)Enums.ReservationStatus.Confirmed).ToString() + " GROUP BY R.ReservationStatusID;" +
                             " SELECT R.ReservationStatusID,COUNT(*) FROM SdReservations R WHERE " + where + ((int)Enums.ReservationStatus.Active).ToString() + "  GROUP BY R.ReservationStatusID;" +
                             " SELECT R.ReservationStatusID,COUNT(*) FROM SdReservations R WHERE " + where + ((int)Enums.ReservationStatus.CheckedOut).ToString() + " GROUP BY R.ReservationStatusID;" +
                             " SELECT R.ReservationStatusID,COUNT(*) FROM SdReservations R WHERE " + where + ((int)Enums.ReservationStatus.ActiveOut).ToString() + " GROUP BY R.ReservationStatusID;" +
                             " SELECT R.ReservationStatusID,COUNT(*) FROM SdReservations R WHERE " + where + ((int)Enums.ReservationStatus.Blocked).ToString() + " GROUP BY R.ReservationStatusID;";


                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                        // The start is truncated to midnight so a time part on pStartDate cannot
                        // drop reservations departing that day.
                        cmd.Parameters.Add("@StartDate",SqlDbType.DateTime).Value = pStartDate.Date;
                        // The end bound goes through ToEndOfDay rather than .Date because the
                        // arrival test uses <= against it.
                        cmd.Parameters.Add("@EndDate",SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();

                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            // The reader begins on the first result set, so that set is read here
                            // before NextResult moves through the other five.
                            if (rdr.Read()) {
                                o_Data = new AllReservationsStruct();
                                o_Data.StatusID = SBase.Utils.SQLGetId(rdr,0);
                                o_Data.Count = SBase.Utils.SQLGetId(rdr,1);
                                // Description and colors come from the cached status list, not the
                                // database row, so each counted status must be present in
                                // SdlCache.ReservationStatuses.
                                SdlReservationStatus o_SRS = SdlCache.ReservationStatuses.FirstOrDefault(S => S.ReservationStatusID == o_Data.StatusID);
                                o_Data.StatusName = o_SRS.Description;
                                // Writes the System.Drawing.Color bytes in order R, G, B, A, each
                                // 0 to 255; an opaque pure red gives "rgba(255,0,0,255)".
                                o_Data.HtmlForeColor = "rgba(" +
                                                       o_SRS.FontColor.R.ToString() + "," +
                                                       o_SRS.FontColor.G.ToString() + "," +
                                                       o_SRS.FontColor.B.ToString() + "," +
                                                       o_SRS.FontColor.A.ToString() + ")";
                                o_Data.HtmlBackColor = "rgba(" +
                                                       o_SRS.FillColor.R.ToString() + "," +
                                                       o_SRS.FillColor.G.ToString() + "," +
                                                       o_SRS.FillColor.B.ToString() + "," +
                                                       o_SRS.FillColor.A.ToString() + ")";
                                o_List.Add(o_Data);
                            }
                            // NextResult returns false after the sixth statement, which ends the
                            // loop; each later set is mapped the same way as the first.
                            while (rdr.NextResult()) {
                                // An empty result set means that status had no reservations, so
                                // nothing is added for it.
                                if (rdr.Read()) {
                                    o_Data = new AllReservationsStruct();
                                    o_Data.StatusID = SBase.Utils.SQLGetId(rdr,0);
                                    o_Data.Count = SBase.Utils.SQLGetId(rdr,1);
                                    SdlReservationStatus o_SRS = SdlCache.ReservationStatuses.FirstOrDefault(S => S.ReservationStatusID == o_Data.StatusID);
                                    o_Data.StatusName = o_SRS.Description;
                                    o_Data.HtmlForeColor = "rgba(" +
                                                           o_SRS.FontColor.R.ToString() + "," +
                                                           o_SRS.FontColor.G.ToString() + "," +
                                                           o_SRS.FontColor.B.ToString() + "," +
                                                           o_SRS.FontColor.A.ToString() + ")";
                                    o_Data.HtmlBackColor = "rgba(" +
                                                           o_SRS.FillColor.R.ToString() + "," +
                                                           o_SRS.FillColor.G.ToString() + "," +
                                                           o_SRS.FillColor.B.ToString() + "," +
                                                           o_SRS.FillColor.A.ToString() + ")";
                                    o_List.Add(o_Data);
                                }
                            }
                        }
                    }
                }
            } catch (Exception e) {
                // Any failure, including a database error or a failed lookup, leaves no partial
                // list; only the wrapped exception comes back.
                throw new Exception("BelraBex.Dashboard : Could not GetAllReservationsSummary...",e);
            }
            return o_List;
        }


        /// <summary>
        /// One entry of the arrivals summary; StatusID and StatusName come from
        /// ReservationBreakdownType, not from the reservation status enum.
        /// </summary>
        public struct ArrivalsDeparturesStruct {
            public int StatusID { get; set; }
            public string StatusName { get; set; }
            public int Count { get; set; }
        }
        /// <summary>
        /// Counts arrivals, stay-overs and departures in one row built from three scalar subqueries
        /// over active accommodation reservations that are not Blocked. Only non-zero counts are
        /// added, so the list holds zero to three entries, always in the order arrivals,
        /// stay-overs, departures.
        /// </summary>
        public static List<ArrivalsDeparturesStruct> GetArrivalDeparturesSummary(DateTime pStartDate,DateTime pEndDate) {
            ArrivalsDeparturesStruct o_Data;
            List<ArrivalsDeparturesStruct> o_List = new List<ArrivalsDeparturesStruct>();
            try {
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    // Same base filter as the status summary, except that Blocked reservations are
                    // excluded instead of being counted per status.
                    string where = " SdReservations.IsActive= " + SBase.Utils.SQLBoolean(true) +
                                   " AND SdReservations.NoShow= " + SBase.Utils.SQLBoolean(false) +
                                   " AND SdReservations.TempStorage=" + SBase.Utils.SQLBoolean(false) +
                                   " AND (SELECT PT.ProductTypeType FROM SdlProductTypes PT WHERE PT.ProductTypeID = (SELECT P.ProductTypeID FROM SdlProducts P WHERE P.ProductID = SdReservations.ProductID))=" + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() +
                                   " AND SdReservations.ReservationStatusID<>" + ((int)Enums.ReservationStatus.Blocked).ToString();
                    // Arrivals have DateArrival inside the range. Stay-overs depart after the
                    // start, arrived by the end and did not arrive exactly at the start.
                    // Departures have DateDepart inside the range. For a one-day range on day 10
                    // with midnight dates, a stay from day 8 to day 12 is a stay-over, one from
                    // day 10 to day 12 is only an arrival, and one from day 8 to day 10 is only a
                    // departure.
                    string sql = " SELECT" +
                                 " (SELECT COUNT(*) FROM SdReservations WHERE" + where + " AND SdReservations.DateArrival>=@StartDate AND SdReservations.DateArrival<=@EndDate) AS Arrivals" +
                                 ",(SELECT COUNT(*) FROM SdReservations WHERE" + where + "  AND SdReservations.DateDepart>@StartDate AND SdReservations.DateArrival<=@EndDate AND SdReservations.DateArrival<>@StartDate) AS StayOvers" +
                                 ",(SELECT COUNT(*) FROM SdReservations WHERE" + where + " AND SdReservations.DateDepart>=@StartDate AND SdReservations.DateDepart<=@EndDate) AS Departures";
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                        cmd.Parameters.Add("@StartDate",SqlDbType.DateTime).Value = pStartDate.Date;
                        cmd.Parameters.Add("@EndDate",SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            // A SELECT of scalar subqueries with no FROM always yields exactly one
                            // row, so this branch runs whenever the query succeeds.
                            if (rdr.Read()) {
                                // Each count is read once for the test and again for Count; zero
                                // counts are skipped so empty categories do not show.
                                if (SBase.Utils.SQLGetId(rdr,0) > 0) {
                                    o_Data = new ArrivalsDeparturesStruct() {
                                        StatusID = (int)Enums.ReservationBreakdownType.Arrivals,
                                        StatusName = Enums.ReservationBreakdownType.Arrivals.ToString(),
                                        Count = SBase.Utils.SQLGetId(rdr,0)
                                    };
                                    o_List.Add(o_Data);
                                }
                                if (SBase.Utils.SQLGetId(rdr,1) > 0) {
                                    o_Data = new ArrivalsDeparturesStruct() {
                                        StatusID = (int)Enums.ReservationBreakdownType.StayOvers,
                                        StatusName = Enums.ReservationBreakdownType.StayOvers.ToString(),
                                        Count = SBase.Utils.SQLGetId(rdr,1)
                                    };
                                    o_List.Add(o_Data);
                                }
                                if (SBase.Utils.SQLGetId(rdr,2) > 0) {
                                    o_Data = new ArrivalsDeparturesStruct() {
                                        StatusID = (int)Enums.ReservationBreakdownType.Departures,
                                        StatusName = Enums.ReservationBreakdownType.Departures.ToString(),
                                        Count = SBase.Utils.SQLGetId(rdr,2)
                                    };
                                    o_List.Add(o_Data);
                                }
                            }
                        }
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Could not GetArrivalDeparturesSummary...",e);
            }
            return o_List;
        }



        /// <summary>
        /// One deposit line: reservation, payment type, guest name, account name, amount rounded to
        /// two places, and the active venue's currency symbol.
        /// </summary>
        public struct DepositAnalysisStruct {
            public int ReservationID { get; set; }
            public int PaymentTypeID { get; set; }
            public string Guest { get; set; }
            public string Company { get; set; }
            public decimal Amount { get; set; }
            public string Currency { get; set; }
        }
        /// <summary>
        /// Lists deposit transactions tied to a reservation; which rows count as deposits is
        /// decided by the SQL fragment from SdlCache.GetIsDepositString. A positive pDayEndID
        /// filters by that day end's SalesReconID and ignores the dates; otherwise DateCreated must
        /// fall inside the range. Errors are written to the error log before being rethrown
        /// wrapped.
        /// </summary>
        public static List<DepositAnalysisStruct> GetDepositAnalysisSummary(int pDayEndID,DateTime pStartDate,DateTime pEndDate) {
            List<DepositAnalysisStruct> o_DataList = new List<DepositAnalysisStruct>();

            try {
                string strSQL = string.Empty;
                // Read once from the active venue and copied to every row, so all lines carry the
                // venue currency symbol whatever the transaction.
                string currencySymbol = SdlCache.ActiveVenue.CurrencySymbol;
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    strSQL = "SELECT ReservationID," +
                             "PaymentTypeID," +
                             "(SELECT ISNULL(FirstName,'') + ' ' + ISNULL(LastName,'') FROM SdContacts WITH (NOLOCK) WHERE SdContacts.ContactID = SdTransactions.ContactID)," +
                             "(SELECT Name FROM SdAccounts WITH (NOLOCK) WHERE SdAccounts.AccountID = SdTransactions.AccountID)," +
                             "Amount " +
                             "FROM SdTransactions WITH (NOLOCK) WHERE " +
                             SdlCache.GetIsDepositString("") +
                             " AND ReservationID IS NOT NULL";
                    // The day-end filter replaces the date filter rather than adding to it, so the
                    // dates play no part when a day end is chosen.
                    if (pDayEndID > 0) {
                        strSQL += " AND SalesReconID=" + pDayEndID.ToString();
                    } else {
                        strSQL += " AND DateCreated >= @StartDate AND DateCreated <= @EndDate";
                    }

                    using (SqlCommand cmd = new SqlCommand(strSQL,conn)) {
                        // Both date parameters are added in every case; SQL Server accepts
                        // declared parameters the text never uses, so the day-end branch still
                        // runs.
                        cmd.Parameters.Add("@StartDate",SqlDbType.DateTime).Value = pStartDate.Date;
                        cmd.Parameters.Add("@EndDate",SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();
                        // Opens only when the connection from newConnection is not already open.
                        if (conn.State != ConnectionState.Open) {
                            conn.Open();
                        }
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            while (rdr.Read()) {
                                DepositAnalysisStruct o_DepositAnalysis = new DepositAnalysisStruct();
                                o_DepositAnalysis.ReservationID = SBase.Utils.SQLGetId(rdr,0);
                                o_DepositAnalysis.PaymentTypeID = SBase.Utils.SQLGetId(rdr,1);
                                o_DepositAnalysis.Guest = SBase.Utils.SQLGetString(rdr,2);
                                // Removes the padding left by the concatenation; a NULL first name
                                // and a last name of "Smith" arrive as " Smith" and leave as
                                // "Smith".
                                if (!string.IsNullOrEmpty(o_DepositAnalysis.Guest)) { o_DepositAnalysis.Guest = o_DepositAnalysis.Guest.Trim(); }
                                o_DepositAnalysis.Company = SBase.Utils.SQLGetString(rdr,3);
                                o_DepositAnalysis.Amount = SBase.Utils.SQLGetDecimal(rdr,4);
                                // Math.Round on a decimal uses banker's rounding by default, so
                                // 12.345 becomes 12.34 and 12.355 becomes 12.36.
                                o_DepositAnalysis.Amount = Math.Round(o_DepositAnalysis.Amount,2);
                                o_DepositAnalysis.Currency = currencySymbol;
                                o_DataList.Add(o_DepositAnalysis);
                            }
                        }
                    }
                }
            } catch (Exception e) {
                // Logged here as well as rethrown, so the failure is recorded even if a caller
                // swallows the exception.
                SBase.Utils.WriteLog(e,SBase.Utils.LogType.Error);
                throw new Exception("BelraBex.Dashboard : Could not GetDepositAnalysisSummary...",e);
            }

            return o_DataList;
        }



        /// <summary>
        /// Income analysis for one day: sales by category with a total, expenses, payments by type
        /// with a total, and room and guest occupancy breakdowns. GetIncomeAnalysisData fills the
        /// money fields rounded to two places and creates both detail objects.
        /// </summary>
        public class IncomeAnalysisModel {
            public bool IncludeComplimentaryTypes { get; set; }

            public decimal Accommodation { get; set; }
            public decimal Conference { get; set; }
            public decimal OtherSales { get; set; }
            public decimal TotalSales { get; set; }

            public decimal Expenses { get; set; }

            public decimal Cash { get; set; }
            public decimal CreditCard { get; set; }
            public decimal Forex { get; set; }
            public decimal Change { get; set; }
            public decimal OtherPayments { get; set; }
            public decimal BankTransfer { get; set; }
            public decimal TotalPayments { get; set; }

            /// <summary>
            /// Room figures count reservations as rooms; each percentage is a share of Total, the
            /// number of bookable accommodation rooms.
            /// </summary>
            public Rooms RoomsDetail { get; set; }
            public class Rooms {
                public int Total { get; set; }
                public int CheckingIn { get; set; }
                public decimal CheckingInPercentage { get; set; }
                public int InHouse { get; set; }
                public decimal InHousePercentage { get; set; }
                public int CheckingOut { get; set; }
                public decimal CheckingOutPercentage { get; set; }
                public int OutOfService { get; set; }
                public decimal OutOfServicePercentage { get; set; }
                public int Available { get; set; }
                public decimal AvailablePercentage { get; set; }
                public decimal Occupancy { get; set; }
            }

            /// <summary>
            /// Guest figures count people; each percentage is a share of MaximumBeds, the summed
            /// MaxPax of those rooms.
            /// </summary>
            public Guests GuestsDetail { get; set; }
            public class Guests {
                public int MaximumBeds { get; set; }
                public int CheckingIn { get; set; }
                public decimal CheckingInPercentage { get; set; }
                public int InHouse { get; set; }
                public decimal InHousePercentage { get; set; }
                public int CheckingOut { get; set; }
                public decimal CheckingOutPercentage { get; set; }
                public int AvailableBeds { get; set; }
                public decimal AvailableBedsPercentage { get; set; }
                public decimal Occupancy { get; set; }
            }
        }
        /// <summary>
        /// Builds the income analysis for a single day. With a day end whose date is found, that
        /// date replaces pStartDate; pEndDate is not read anywhere below. Room and bed totals come
        /// from the product cache, occupancy from reservation queries for that day, and money from
        /// one ten-column query, after which every figure is copied into the model with percentages
        /// from getPercentage.
        /// </summary>
        public static IncomeAnalysisModel GetIncomeAnalysisData(int pDayEndID,DateTime pStartDate,DateTime pEndDate,bool pIncludeCompTypes) {
            IncomeAnalysisModel o_Data = new IncomeAnalysisModel();

            if (pDayEndID > 0) {
                // getSalesReconDate returns DateTime.MinValue when the day end is missing or the
                // lookup fails, and then the date passed in is kept.
                DateTime dt_SalesReconDate = getSalesReconDate(pDayEndID);
                if (dt_SalesReconDate != DateTime.MinValue) {
                    pStartDate = dt_SalesReconDate;
                }
            }

            // Several locals receive values whose meaning differs from their names; the comments
            // on the calls below say what each output holds.
            int i_Avail,i_Blocked,i_TotRooms,i_TotPax,i_Reservations,i_Guests,i_InHouseRes,i_InHouseGuests,i_CheckOutRes,i_CheckOutGuests,i_BlockedRooms,i_BlockedPax,i_BlockedGuests;
            // From the cache only: rooms are visible active products in active 24-hour
            // accommodation types, and pax is the sum of their types' MaxPax.
            getTotalRooms(out i_TotRooms,out i_TotPax);
            // Rooms with no reservation at all for the night starting on the chosen date.
            getAvailStatistics(pStartDate,pIncludeCompTypes,out i_Avail);
            // i_Blocked and i_BlockedPax receive the reservations and guests whose status is not
            // Blocked and who are in house across the date; i_BlockedRooms and i_BlockedGuests
            // receive the Blocked rooms and their full MaxPax.
            getBlockedStatistics(pStartDate,pIncludeCompTypes,out i_Blocked,out i_BlockedPax,out i_BlockedRooms,out i_BlockedGuests);
            // Check-ins, in-house and check-outs for the date, each as a reservation count and a
            // guest count.
            getReservedStatistics(pStartDate,pIncludeCompTypes,out i_Reservations,out i_Guests,out i_InHouseRes,out i_InHouseGuests,out i_CheckOutRes,out i_CheckOutGuests);

            decimal accommodation,conferenceInc,misc,expenses;
            decimal cash,card,forex,change,other,bankTransfer;

            // With a day end, sums come from that SalesReconID; otherwise they come from
            // transactions dated on pStartDate.
            getFinancialStats(pDayEndID,pStartDate,
                              out accommodation,out conferenceInc,out misc,out expenses,
                              out cash,out card,out forex,out change,out other,out bankTransfer);

            // Despite its name this value counts beds: total pax minus guests on non-Blocked
            // reservations minus the capacity of Blocked rooms. With 40 beds, 22 guests and one
            // blocked room whose type holds 2, the result is 16.
            int availableRooms = i_TotPax - i_BlockedPax - i_BlockedGuests;
            // Each money value is rounded to two places separately before being stored.
            o_Data.Accommodation = Math.Round(accommodation,2);
            o_Data.Conference = Math.Round(conferenceInc,2);
            o_Data.OtherSales = Math.Round(misc,2);
            // The total rounds the raw sum, not the rounded parts. Parts of 0.005, 0.005 and 0
            // each round to 0.00 under banker's rounding, yet the total stays 0.01.
            o_Data.TotalSales = Math.Round(accommodation + conferenceInc + misc,2);
            o_Data.Expenses = Math.Round(expenses,2);
            o_Data.Cash = Math.Round(cash,2);
            o_Data.CreditCard = Math.Round(card,2);
            o_Data.Forex = Math.Round(forex,2);
            o_Data.Change = Math.Round(change,2);
            o_Data.OtherPayments = Math.Round(other,2);
            o_Data.BankTransfer = Math.Round(bankTransfer,2);
            // Change and forex sums are added with whatever sign they carry in the transactions.
            o_Data.TotalPayments = Math.Round(cash + card + forex + change + other + bankTransfer,2);
            o_Data.RoomsDetail = new IncomeAnalysisModel.Rooms();
            o_Data.RoomsDetail.Total = i_TotRooms;
            o_Data.RoomsDetail.CheckingIn = i_Reservations;
            // Check-ins as a share of all rooms; 6 of 24 gives 25.
            o_Data.RoomsDetail.CheckingInPercentage = getPercentage(i_Reservations,i_TotRooms);
            o_Data.RoomsDetail.InHouse = i_InHouseRes;
            o_Data.RoomsDetail.InHousePercentage = getPercentage(i_InHouseRes,i_TotRooms);
            o_Data.RoomsDetail.CheckingOut = i_CheckOutRes;
            o_Data.RoomsDetail.CheckingOutPercentage = getPercentage(i_CheckOutRes,i_TotRooms);
            o_Data.RoomsDetail.OutOfService = i_BlockedRooms;
            o_Data.RoomsDetail.OutOfServicePercentage = getPercentage(i_BlockedRooms,i_TotRooms);
            o_Data.RoomsDetail.Available = i_Avail;
            o_Data.RoomsDetail.AvailablePercentage = getPercentage(i_Avail,i_TotRooms);
            // Occupancy is non-Blocked in-house reservations over total rooms times 100, left
            // unrounded: 18 of 24 gives 75.
            o_Data.RoomsDetail.Occupancy = ((decimal)i_Blocked / (decimal)i_TotRooms) * 100;
            o_Data.GuestsDetail = new IncomeAnalysisModel.Guests();
            o_Data.GuestsDetail.MaximumBeds = i_TotPax;
            o_Data.GuestsDetail.CheckingIn = i_Guests;
            o_Data.GuestsDetail.CheckingInPercentage = getPercentage(i_Guests,i_TotPax);
            o_Data.GuestsDetail.InHouse = i_InHouseGuests;
            o_Data.GuestsDetail.InHousePercentage = getPercentage(i_InHouseGuests,i_TotPax);
            o_Data.GuestsDetail.CheckingOut = i_CheckOutGuests;
            o_Data.GuestsDetail.CheckingOutPercentage = getPercentage(i_CheckOutGuests,i_TotPax);
            // Beds left after guests and blocked rooms are subtracted, from availableRooms above.
            o_Data.GuestsDetail.AvailableBeds = availableRooms;
            o_Data.GuestsDetail.AvailableBedsPercentage = getPercentage(availableRooms,i_TotPax);
            // Guest occupancy is guests in house over total beds times 100, unrounded: 30 of 48
            // gives 62.5.
            o_Data.GuestsDetail.Occupancy = ((decimal)i_BlockedPax / (decimal)i_TotPax) * 100;
            return o_Data;
        }
        /// <summary>
        /// Returns the SalesReconDate of one day end, or DateTime.MinValue when no row matches; any
        /// exception is swallowed and also yields MinValue, so callers cannot tell a failure from
        /// an unknown ID.
        /// </summary>
        private static DateTime getSalesReconDate(int pDayEndID) {
            DateTime dt_SalesReconDate = DateTime.MinValue;
            try {
                string sqlSales = "SELECT SalesReconDate FROM SdSalesRecon WHERE SalesReconID=" + pDayEndID.ToString();
                using (SqlConnection connSales = SBase.Utils.newConnection()) {
                    connSales.Open();
                    using (SqlCommand cmdSales = new SqlCommand(sqlSales,connSales)) {
                        using (SqlDataReader rd = cmdSales.ExecuteReader()) {
                            if (rd.Read()) {
                                dt_SalesReconDate = SBase.Utils.SQLGetDateTime(rd,0);
                            }
                        }
                    }
                }
            } catch { }
            return dt_SalesReconDate;
        }
        /// <summary>
        /// Percentage of pVal in pTotal, rounded to two places. Integer arguments convert to
        /// decimal, so there is no integer division: 1 of 3 gives 33.33. A zero total makes decimal
        /// division throw DivideByZeroException.
        /// </summary>
        private static decimal getPercentage(decimal pVal,decimal pTotal) {
            return Math.Round((pVal / pTotal) * 100,2);
        }
        /// <summary>
        /// Counts rooms and beds from the cache with no database call. A product counts when it is
        /// active, not hidden and in an active 24-hour accommodation type, and each counted room
        /// adds its type's MaxPax. Ten rooms of a type holding 2 plus five of a type holding 4 give
        /// 15 rooms and 40 pax. If either cache list is null both outputs stay 0.
        /// </summary>
        private static void getTotalRooms(out int pTotalRooms,out int pTotalMaxPax) {
            pTotalRooms = 0;
            pTotalMaxPax = 0;
            // Guards against an unloaded cache; the outputs were already set to zero above, as out
            // parameters require.
            if (SdlCache.Products != null && SdlCache.ProductTypes != null) {
                foreach (SdhProductType o_PT in SdlCache.ProductTypes) {
                    if (o_PT.IsActive && o_PT.Is24Hours && o_PT.ProductTypeType == Enums.ProductTypeTypes.IsAccommodation) {
                        foreach (SdhProduct o_Prod in SdlCache.Products) {
                            // Products are matched to the type by ProductTypeID, so each product
                            // is counted at most once, under its own type.
                            if (o_PT.ProductTypeID == o_Prod.ProductTypeID && o_Prod.IsActive && o_Prod.IsHidden == false) {
                                pTotalRooms += 1;
                                pTotalMaxPax = pTotalMaxPax + o_PT.MaxPax;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Counts rooms free for the night starting on pForDate. CountReservationsOnAllProducts
        /// returns a count per product, and index c is read as SdlCache.Products[c], so that list
        /// must follow the cache's product order. A product with zero reservations counts when it
        /// is active, visible and of an active 24-hour accommodation type belonging to the active
        /// venue. A null result leaves 0.
        /// </summary>
        private static void getAvailStatistics(DateTime pForDate,bool pIncludeCompTypes,out int pRooms) {
            pRooms = 0;

            DateTime dt_ArrivalDate = pForDate.Date;
            // A one-night window: arrival at midnight of the date and departure at midnight of the
            // next day.
            DateTime dt_DepartureDate = dt_ArrivalDate.AddDays(1);

            List<int> resCount;
            // The product filter restricts to active visible accommodation products and, unless
            // comps are included, leaves out complimentary reservations, using table alias "R".
            if ((resCount = SdlCache.ActiveVenue.CountReservationsOnAllProducts(dt_ArrivalDate,dt_DepartureDate,"","",-1,getSelectedParametersString("R",pIncludeCompTypes))) != null) {
                for (int c = 0; c < resCount.Count; c++) {
                    // Only products with no overlapping reservation are candidates for being free.
                    if (resCount[c] == 0) {
                        if (SdlCache.Products[c].IsActive && SdlCache.Products[c].IsHidden == false) {
                            foreach (SdhProductType o_PT in SdlCache.ProductTypes) {
                                if (o_PT.ProductTypeID == SdlCache.Products[c].ProductTypeID) {
                                    if (o_PT.IsActive && o_PT.Is24Hours && o_PT.ProductTypeType == Enums.ProductTypeTypes.IsAccommodation && o_PT.VenueID == SdlCache.ActiveVenue.VenueID) {
                                        pRooms += 1;
                                    }
                                    // Each product has one type, so the scan stops at the first
                                    // matching type whether or not that type qualified.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds an " AND (...)" SQL fragment restricting ProductID to every active, visible
        /// product that SdlCache does not class as non-accommodation, joined with OR. With no such
        /// product it emits "ProductID IS NULL" so the statement stays valid. When
        /// pIncludeCompTypes is false it also excludes the Complimentary reservation type. Alias
        /// "R" with products 4 and 9 gives " AND (R.ProductID = 4 OR R.ProductID = 9)" followed by
        /// the reservation type test.
        /// </summary>
        private static string getSelectedParametersString(string pTableAlias,bool pIncludeCompTypes) {
            string sql = "";
            // pTableAlias must not be null because Trim is called on it; a blank alias leaves the
            // column names unqualified.
            if (!string.IsNullOrEmpty(pTableAlias.Trim())) {
                pTableAlias += ".";
            }
            // Reads SdlCache.Products directly, so the cache must be loaded before this is called.
            foreach (SdhProduct o_Prod in SdlCache.Products) {
                if (o_Prod.IsActive && o_Prod.IsHidden == false) {
                    if (SdlCache.IsNonAccommodation(o_Prod.ProductID) == false) {
                        sql += pTableAlias + "ProductID = " + o_Prod.ProductID.ToString() + " OR ";
                    }
                }
            }
            if (!string.IsNullOrEmpty(sql.Trim())) {
                // Removes the trailing " OR " of four characters left after the last product.
                sql = sql.Substring(0,sql.Length - 4);
                sql = " AND (" + sql + ")";
            } else {
                sql = " AND " + pTableAlias + "ProductID IS NULL";
            }
            // Comps are dropped with an inequality on ReservationTypeID, added after the product
            // list.
            if (!pIncludeCompTypes) {
                sql = sql + " AND " + pTableAlias + "ReservationTypeID <>" + ((int)Enums.ReservationTypes.Complimentary).ToString();
            }
            return sql;
        }
        /// <summary>
        /// Reads active, non-conference, non-no-show, non-temporary 24-hour reservations that
        /// arrived by midnight of pForDate and depart after that day's end-of-day bound.
        /// Non-Blocked rows add one reservation and their people to pAllResers and pAllGuests;
        /// Blocked rows add one room and the full MaxPax of the room's type. The product filter
        /// from getSelectedParametersString also applies.
        /// </summary>
        private static void getBlockedStatistics(DateTime pForDate,bool pIncludeCompTypes,out int pAllResers,out int pAllGuests,out int pBlockedRoomsTotal,out int pBlockedGuestsTotal) {
            pAllResers = 0;
            pAllGuests = 0;
            pBlockedRoomsTotal = 0;
            pBlockedGuestsTotal = 0;

            try {
                // People are Adults plus the three child columns, cast to int; in SQL the sum is
                // NULL if any of the four columns is NULL.
                string sql = "SELECT ReservationStatusID,CAST((Adults+Child1+Child2+Child3) AS int) ,ProductID FROM SdReservations WHERE" +
                             " SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true) +
                             " AND SdReservations.IsConference=" + SBase.Utils.SQLBoolean(false) +
                             " AND SdReservations.NoShow=" + SBase.Utils.SQLBoolean(false) +
                             " AND SdReservations.TempStorage=" + SBase.Utils.SQLBoolean(false) +
                             " AND SdReservations.DateArrival<=@DateArrival" + " AND SdReservations.DateDepart>@DateDepart" +
                             " AND SdReservations.Is24Hours=" + SBase.Utils.SQLBoolean(true) +
                             getSelectedParametersString("SdReservations", pIncludeCompTypes);


                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                        // The arrival bound is midnight of the date and the departure bound is its
                        // end of day, so only stays continuing past that day are counted.
                        cmd.Parameters.Add("@DateArrival",SqlDbType.DateTime).Value = pForDate.Date;
                        cmd.Parameters.Add("@DateDepart",SqlDbType.DateTime).Value = pForDate.ToEndOfDay();
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            while (rdr.Read()) {
                                // Blocked reservations stand for rooms taken out of use rather
                                // than guests, so they go to separate totals.
                                if (SBase.Utils.SQLGetId(rdr,0) != (int)Enums.ReservationStatus.Blocked) {
                                    pAllResers += 1;
                                    // A value of -1 from SQLGetId is counted as zero guests.
                                    pAllGuests += (SBase.Utils.SQLGetId(rdr,1) == -1 ? 0 : SBase.Utils.SQLGetId(rdr,1));
                                } else {
                                    pBlockedRoomsTotal += 1;
                                    // A blocked room is charged its type's full capacity, looked
                                    // up through the product's type in the cache, whatever people
                                    // the row records.
                                    pBlockedGuestsTotal += SdlCache.GetMaxPax(SdlCache.GetProductTypeID(SBase.Utils.SQLGetId(rdr,2)));
                                }
                            }
                        }
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Could not getBlockedStatistics...",e);
            }
        }
        /// <summary>
        /// Reads reservations whose stay covers pForDate, excluding Blocked ones and the same
        /// inactive, conference, no-show and temporary rows. Active reservations departing that day
        /// are check-outs, and other Active ones are in-house. A reservation of another status
        /// counts as a check-in only when it arrives that day and its status value is lower than
        /// Active. An Active stay departing on pForDate is a check-out; a status below Active
        /// arriving that day is a check-in.
        /// </summary>
        private static void getReservedStatistics(DateTime pForDate,bool pIncludeCompTypes,out int pCheckInResers,out int pCheckInGuests,out int pInHouseResers,out int pInHouseGuests,out int pCheckOutResers,out int pCheckOutGuests) {
            // All six outputs start at zero, as out parameters must be assigned before any return
            // or throw.
            pCheckOutGuests = pCheckOutResers = pInHouseGuests = pInHouseResers = pCheckInGuests = pCheckInResers = 0;
            int i_ResStatus = -1;

            string sql = "";
            DateTime dt_Arrival,dt_Departure;

            try {
                // People are the four person columns summed and cast to int, as in
                // getBlockedStatistics.
                sql = "SELECT CAST((Adults+Child1+Child2+Child3) AS int), ReservationStatusID, DateArrival, DateDepart" +
                      " FROM SdReservations WHERE" +
                      " SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true) +
                      " AND SdReservations.IsConference=" + SBase.Utils.SQLBoolean(false) +
                      " AND SdReservations.NoShow=" + SBase.Utils.SQLBoolean(false) +
                      " AND SdReservations.TempStorage=" + SBase.Utils.SQLBoolean(false) +
                      " AND SdReservations.DateArrival<=@DateArrival" + " AND SdReservations.DateDepart>=@DateDepart" +
                      " and ReservationStatusID<>" + ((int)Enums.ReservationStatus.Blocked).ToString() +
                      " AND SdReservations.Is24Hours=" + SBase.Utils.SQLBoolean(true) +
                      getSelectedParametersString("SdReservations", pIncludeCompTypes);
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                        cmd.Parameters.Add("@DateArrival",SqlDbType.DateTime).Value = pForDate.Date;
                        // Both bounds are the same midnight, giving arrival on or before the day
                        // and departure on or after it, which keeps stays departing that day so
                        // they can be counted as check-outs.
                        cmd.Parameters.Add("@DateDepart",SqlDbType.DateTime).Value = pForDate.Date;
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            while (rdr.Read()) {
                                // Status and both dates are read once per row for the
                                // classification below.
                                i_ResStatus = SBase.Utils.SQLGetId(rdr,1);
                                dt_Arrival = SBase.Utils.SQLGetDateTime(rdr,2);
                                dt_Departure = SBase.Utils.SQLGetDateTime(rdr,3);
                                if (i_ResStatus == (int)Enums.ReservationStatus.Active) {
                                    // Only the date parts are compared, so a time on DateDepart
                                    // does not matter.
                                    if (dt_Departure.Date == pForDate.Date) {
                                        pCheckOutResers += 1;
                                        pCheckOutGuests += (SBase.Utils.SQLGetId(rdr,0) == -1 ? 0 : SBase.Utils.SQLGetId(rdr,0));
                                    } else {
                                        pInHouseResers += 1;
                                        pInHouseGuests += (SBase.Utils.SQLGetId(rdr,0) == -1 ? 0 : SBase.Utils.SQLGetId(rdr,0));
                                    }
                                } else {
                                    // The less-than test relies on the numeric order of
                                    // Enums.ReservationStatus; statuses above Active that are not
                                    // Active itself are never counted here.
                                    if (dt_Arrival.Date == pForDate.Date && i_ResStatus < (int)Enums.ReservationStatus.Active) {
                                        pCheckInResers += 1;
                                        pCheckInGuests += (SBase.Utils.SQLGetId(rdr,0) == -1 ? 0 : SBase.Utils.SQLGetId(rdr,0));
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Could not getReservedStatistics...",e);
            }
        }
        /// <summary>
        /// One SELECT of ten scalar subqueries over SdTransactions for the active venue returns a
        /// single row. The columns are accommodation sales, non-accommodation sales, conference
        /// sales, expenses, cash, card, forex, change, other payments and bank transfers. With a
        /// day end each subquery filters by SalesReconID; otherwise by the selected day, excluding
        /// cancelled transactions. Sales and expenses match on DateEffective, payments on
        /// DateCreated.
        /// </summary>
        private static void getFinancialStats(int pDayEndID,DateTime pForDate,out decimal pAccom,out decimal pConf,out decimal pOtherSales,out decimal pExpenses,out decimal pCash,out decimal pCard,out decimal pForex,out decimal pChange,out decimal pOtherPayments,out decimal pBankTransfer) {
            // All ten outputs start at zero, so they stay zero if the query returns no row.
            pAccom = pConf = pOtherSales = pExpenses = pCash = pCard = pForex = pChange = pOtherPayments = pBankTransfer = 0;
            string sql = "";

            try {
                sql = "SELECT";
                // Sales columns join each transaction to its product and product type and differ
                // only in the ProductTypeType they sum.
                sql = sql + " ISNULL((SELECT SUM(SdTransactions.Amount) " +
                            " FROM SdTransactions AS SdTransactions " +
                            " INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID" +
                            " INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID" +
                            " WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + " AND SdTransactions.ProductID IS NOT NULL";
                // The day-end branch has no cancellation test; the date branch excludes rows with
                // a Cancel_TransactionID.
                if (pDayEndID > 0) {
                    sql += " AND SalesReconID=" + pDayEndID.ToString();
                } else {
                    // CONVERT to VARCHAR in the default style writes the month, day and year
                    // first, and SUBSTRING from 0 for 12 keeps those first 11 characters.
                    // Converting back gives midnight of the same day to compare with
                    // @DateSelected.
                    sql += " AND CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SdTransactions.DateEffective),0,12)) = @DateSelected AND SdTransactions.Cancel_TransactionID IS NULL";
                }
                // ISNULL around the subquery turns "no rows" into 0.00; the later columns get the
                // same effect by putting isnull around SUM.
                sql += " AND SdlProductTypes.ProductTypeType=" + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() + "),0.00)";
                sql += ",(SELECT isnull(SUM(SdTransactions.Amount), 0) " +
                   " FROM SdTransactions AS SdTransactions " +
                   " INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID" +
                   " INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID" +
                   " WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + " AND SdTransactions.ProductID IS NOT NULL";
                if (pDayEndID > 0) {
                    sql += " AND SalesReconID=" + pDayEndID.ToString();
                } else {
                    sql += " AND CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SdTransactions.DateEffective),0,12)) = @DateSelected AND SdTransactions.Cancel_TransactionID IS NULL";
                }
                sql += " AND SdlProductTypes.ProductTypeType=" + ((int)Enums.ProductTypeTypes.NonAccommodation).ToString() + ")";
                sql += ",(SELECT isnull(SUM(SdTransactions.Amount), 0) " +
                   " FROM SdTransactions AS SdTransactions " +
                   " INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID" +
                   " INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID" +
                   " WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + " AND SdTransactions.ProductID IS NOT NULL";
                if (pDayEndID > 0) {
                    sql += " AND SalesReconID=" + pDayEndID.ToString();
                } else {
                    sql += " AND CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SdTransactions.DateEffective),0,12)) = @DateSelected AND SdTransactions.Cancel_TransactionID IS NULL";
                }
                sql += " AND SdlProductTypes.ProductTypeType=" + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ")";
                // Expenses are any transaction with an ExpenseTypeID, with no join to products.
                sql += ",(SELECT isnull(SUM(SdTransactions.Amount), 0) " +
                    " FROM SdTransactions AS SdTransactions " +
                    " WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + " AND SdTransactions.ExpenseTypeID IS NOT NULL";
                if (pDayEndID > 0) {
                    sql += " AND SalesReconID=" + pDayEndID.ToString();
                } else {
                    sql += " AND CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SdTransactions.DateEffective),0,12)) = @DateSelected AND SdTransactions.Cancel_TransactionID IS NULL";
                }
                sql += ")";
                sql += ",(SELECT isnull(SUM(SdTransactions.Amount), 0) " +
                        " FROM SdTransactions AS SdTransactions" +
                        " WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + " AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.PaymentTypeID=" + ((int)Enums.PaymentTypes.Cash).ToString();
                if (pDayEndID > 0) {
                    sql += " AND SalesReconID=" + pDayEndID.ToString();
                } else {
                    // Payment columns test DateCreated, not DateEffective, so a payment counts on
                    // the day it was recorded.
                    sql += " AND CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SdTransactions.DateCreated),0,12)) = @DateSelected AND SdTransactions.Cancel_TransactionID IS NULL";
                }
                sql += ")";
                sql += ",(SELECT isnull(SUM(SdTransactions.Amount), 0) " +
                        " FROM SdTransactions AS SdTransactions" +
                        " WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + " AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.PaymentTypeID=" + ((int)Enums.PaymentTypes.CreditCard).ToString();
                if (pDayEndID > 0) {
                    sql += " AND SalesReconID=" + pDayEndID.ToString();
                } else {
                    sql += " AND CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SdTransactions.DateCreated),0,12)) = @DateSelected AND SdTransactions.Cancel_TransactionID IS NULL";
                }
                sql += ")";
                // Forex sums both the Forex and ForexChanged payment types.
                sql += ",(SELECT isnull(SUM(SdTransactions.Amount), 0) " +
                        " FROM SdTransactions AS SdTransactions" +
                        " WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + " AND (SdTransactions.PaymentTypeID=" + ((int)Enums.PaymentTypes.Forex).ToString() + " OR SdTransactions.PaymentTypeID=" + ((int)Enums.PaymentTypes.ForexChanged).ToString() + ")";
                if (pDayEndID > 0) {
                    sql += " AND SalesReconID=" + pDayEndID.ToString();
                } else {
                    sql += " AND CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SdTransactions.DateCreated),0,12)) = @DateSelected AND SdTransactions.Cancel_TransactionID IS NULL";
                }
                sql += ")";
                sql += ",(SELECT isnull(SUM(SdTransactions.Amount), 0) " +
                        " FROM SdTransactions AS SdTransactions" +
                        " WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + " AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.PaymentTypeID=" + ((int)Enums.PaymentTypes.Change).ToString();
                if (pDayEndID > 0) {
                    sql += " AND SalesReconID=" + pDayEndID.ToString();
                } else {
                    sql += " AND CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SdTransactions.DateCreated),0,12)) = @DateSelected AND SdTransactions.Cancel_TransactionID IS NULL";
                }
                sql += ")";
                // Other payments exclude exactly the six types with their own columns, so every
                // payment with a PaymentTypeID falls into exactly one of the six payment columns.
                sql += ",(SELECT isnull(SUM(SdTransactions.Amount), 0) " +
                       " FROM SdTransactions AS SdTransactions" +
                       " WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + " AND SdTransactions.PaymentTypeID IS NOT NULL" +

                       " AND SdTransactions.PaymentTypeID<>" + ((int)Enums.PaymentTypes.Cash).ToString() +
                       " AND SdTransactions.PaymentTypeID<>" + ((int)Enums.PaymentTypes.CreditCard).ToString() +
                       " AND SdTransactions.PaymentTypeID<>" + ((int)Enums.PaymentTypes.Forex).ToString() +
                       " AND SdTransactions.PaymentTypeID<>" + ((int)Enums.PaymentTypes.ForexChanged).ToString() +
                       " AND SdTransactions.PaymentTypeID<>" + ((int)Enums.PaymentTypes.Change).ToString() +
                       " AND SdTransactions.PaymentTypeID<>" + ((int)Enums.PaymentTypes.BankTransfer).ToString();
                if (pDayEndID > 0) {
                    sql += " AND SalesReconID=" + pDayEndID.ToString();
                } else {
                    sql += " AND CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SdTransactions.DateCreated),0,12)) = @DateSelected AND SdTransactions.Cancel_TransactionID IS NULL";
                }
                sql += ")";
                sql += ",(SELECT isnull(SUM(SdTransactions.Amount), 0) " +
                        " FROM SdTransactions AS SdTransactions WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() + " AND SdTransactions.PaymentTypeID IS NOT NULL" +
                        " AND SdTransactions.PaymentTypeID=" + ((int)Enums.PaymentTypes.BankTransfer).ToString();
                if (pDayEndID > 0) {
                    sql += " AND SalesReconID=" + pDayEndID.ToString();
                } else {
                    sql += " AND CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SdTransactions.DateCreated),0,12)) = @DateSelected AND SdTransactions.Cancel_TransactionID IS NULL";
                }
                sql += ")";

                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                        // @DateSelected is added only when the SQL text references it, which is
                        // the no-day-end case.
                        if (pDayEndID <= 0) {
                            cmd.Parameters.Add("@DateSelected",SqlDbType.DateTime).Value = pForDate.Date;
                        }
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            // The scalar SELECT always returns one row, so this branch runs
                            // whenever the query succeeds.
                            if (rdr.Read()) {
                                pAccom = SBase.Utils.SQLGetDecimal(rdr,0);
                                // Column 2 is the conference subquery and column 1 the
                                // non-accommodation one, matching the order in which they were
                                // appended.
                                pConf = SBase.Utils.SQLGetDecimal(rdr,2);
                                pOtherSales = SBase.Utils.SQLGetDecimal(rdr,1);
                                pExpenses = SBase.Utils.SQLGetDecimal(rdr,3);
                                pCash = SBase.Utils.SQLGetDecimal(rdr,4);
                                pCard = SBase.Utils.SQLGetDecimal(rdr,5);
                                pForex = SBase.Utils.SQLGetDecimal(rdr,6);
                                pChange = SBase.Utils.SQLGetDecimal(rdr,7);
                                pOtherPayments = SBase.Utils.SQLGetDecimal(rdr,8);
                                pBankTransfer = SBase.Utils.SQLGetDecimal(rdr,9);
                            }
                        }
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Could not getFinancialStats...",e);
            }
        }






        /// <summary>
        /// One reservation row for the breakdown drill-down, with contact details, party size and
        /// stay dates.
        /// </summary>
        public class ReservationsBreakdownModel {
            public int ReservationID { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string EmailAddress { get; set; }
            public string ContactNumber { get; set; }
            public string BookedBy { get; set; }
            public string GroupName { get; set; }
            public int Adults { get; set; }
            public int Children { get; set; }
            public DateTime ArrivalDate { get; set; }
            public DateTime DepartureDate { get; set; }
            public int NoOfDays { get; set; }
        }
        /// <summary>
        /// Lists reservations for one breakdown type with guest contact details. The six status
        /// types filter overlapping stays by a ReservationStatusID equal to the enum's own integer,
        /// so those ReservationBreakdownType values must equal the matching ReservationStatus
        /// numbers. Arrivals, stay-overs and departures use date rules and exclude Blocked. The
        /// active accommodation filter added after the switch applies to every type.
        /// </summary>
        public static List<ReservationsBreakdownModel> GetReservationsBreakdownData(Enums.ReservationBreakdownType pResType,DateTime pStartDate,DateTime pEndDate) {
            List<ReservationsBreakdownModel> o_DataList = new List<ReservationsBreakdownModel>();
            try {
                string strSQL;
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    strSQL = "SELECT R.ReservationID," +
                             "C.Firstname," +
                             "C.Lastname," +
                             "C.EmailAddress," +
                             "(CASE WHEN(COALESCE(NULLIF(C.TelNumberCell, ''), NULL) IS NULL)" +
                             " THEN (CASE WHEN(COALESCE(NULLIF(C.TelNumberHome, ''), NULL) IS NULL)" +
                             " THEN (CASE WHEN(COALESCE(NULLIF(C.TelNumberWork, ''), NULL) IS NULL) THEN NULL ELSE C.TelNumberWork END) ELSE C.TelNumberHome END) ELSE C.TelNumberCell END) AS ContactNo," +
                             "(SELECT Name FROM SdAccounts WHERE AccountID = R.Other_AccountID) AS BookedBy," +
                             "R.GroupName," +
                             "R.Adults," +
                             "(R.Child1 + R.Child2 + R.Child3) AS Children," +
                             "R.DateArrival," +
                             "R.DateDepart " +
                             "FROM SdReservations R INNER JOIN SdContacts C ON C.ContactID = R.ContactID";
                    // A type outside these cases adds no WHERE, so the filters appended below join
                    // the ON clause of the contact join and no date filter applies.
                    switch (pResType) {
                        case Enums.ReservationBreakdownType.Provisional:
                        case Enums.ReservationBreakdownType.Confirmed:
                        case Enums.ReservationBreakdownType.InHouse:
                        case Enums.ReservationBreakdownType.CheckedOut:
                        case Enums.ReservationBreakdownType.ActiveOut:
                        case Enums.ReservationBreakdownType.Blocked:
                            // Overlap test: arrived by the end and departing on or after the
                            // start.
                            strSQL += " WHERE R.DateArrival <= @EndDate" + " AND R.DateDepart >= @StartDate" +
                                   " AND ReservationStatusID=" + ((int)pResType).ToString();
                            break;
                        // Arrivals have DateArrival inside the range.
                        case Enums.ReservationBreakdownType.Arrivals:
                            strSQL += " WHERE R.DateArrival >= @StartDate" +
                                      " AND R.DateArrival <= @EndDate" +
                                      " AND R.ReservationStatusID <> " + ((int)Enums.ReservationStatus.Blocked).ToString();
                            break;
                        // Stay-overs here have arrival strictly before the end and departure
                        // strictly after the start.
                        case Enums.ReservationBreakdownType.StayOvers:
                            strSQL += " WHERE R.DateArrival < @EndDate" +
                                      " AND R.DateDepart > @StartDate" +
                                      " AND R.ReservationStatusID <> " + ((int)Enums.ReservationStatus.Blocked).ToString();
                            break;
                        // Departures have DateDepart inside the range.
                        case Enums.ReservationBreakdownType.Departures:
                            strSQL += " WHERE R.DateDepart>=@StartDate" +
                                      " AND R.DateDepart<=@EndDate" +
                                      " AND R.ReservationStatusID <> " + ((int)Enums.ReservationStatus.Blocked).ToString();
                            break;
                    }
                    // The leading AND works because every case above has already opened the WHERE
                    // clause.
                    strSQL += " AND R.IsActive=" + SBase.Utils.SQLBoolean(true) +
                              " AND R.NoShow = " + SBase.Utils.SQLBoolean(false) +
                              " AND R.TempStorage=" + SBase.Utils.SQLBoolean(false) +
                              " AND (SELECT PT.ProductTypeType FROM SdlProductTypes PT WHERE PT.ProductTypeID = (SELECT P.ProductTypeID FROM SdlProducts P WHERE P.ProductID = R.ProductID))=" + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString();

                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(strSQL,conn)) {
                        // Start at midnight and end through ToEndOfDay, as in the other range
                        // queries.
                        cmd.Parameters.Add("@StartDate",SqlDbType.DateTime).Value = pStartDate.Date;
                        cmd.Parameters.Add("@EndDate",SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            while (rdr.Read()) {
                                ReservationsBreakdownModel o_Data = new ReservationsBreakdownModel();
                                o_Data.ReservationID = SBase.Utils.SQLGetId(rdr,0);
                                o_Data.FirstName = SBase.Utils.SQLGetString(rdr,1);
                                o_Data.LastName = SBase.Utils.SQLGetString(rdr,2);
                                o_Data.EmailAddress = SBase.Utils.SQLGetString(rdr,3);
                                o_Data.ContactNumber = SBase.Utils.SQLGetString(rdr,4);
                                o_Data.BookedBy = SBase.Utils.SQLGetString(rdr,5);
                                o_Data.GroupName = SBase.Utils.SQLGetString(rdr,6);
                                // GetInt16 needs these columns to be non-NULL smallint values; the
                                // three-child sum stays smallint in SQL Server when the columns
                                // are smallint.
                                o_Data.Adults = rdr.GetInt16(7);
                                o_Data.Children = rdr.GetInt16(8);
                                o_Data.ArrivalDate = SBase.Utils.SQLGetDateTime(rdr,9);
                                o_Data.DepartureDate = SBase.Utils.SQLGetDateTime(rdr,10);
                                // Convert.ToInt16 rounds the day difference to the nearest whole
                                // number, halves to even; midnight to midnight a day later gives
                                // 1, and 2.5 days gives 2.
                                o_Data.NoOfDays = Convert.ToInt16((o_Data.DepartureDate - o_Data.ArrivalDate).TotalDays);
                                o_DataList.Add(o_Data);
                            }
                        }
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error in DashboardItems table, could not GetReservationsBreakdownData...",e);
            }
            return o_DataList;
        }


        /// <summary>
        /// One day of the occupancy chart: arrivals, departures, people in house, and the same
        /// people count one month and one year earlier.
        /// </summary>
        public class OccupancyAnalysisModel {
            public DateTime Date { get; set; }
            public int Arrivals { get; set; }
            public int Departures { get; set; }
            public int Occupancy { get; set; }
            public int OccupancyMonthAgo { get; set; }
            public int OccupancyYearAgo { get; set; }
        }
        public static List<OccupancyAnalysisModel> GetOccupancyAnalysisData(DateTime pStartDate,DateTime pEndDate) {
            OccupancyAnalysisModel o_Data = new OccupancyAnalysisModel();
            List<OccupancyAnalysisModel> l_Data = new List<OccupancyAnalysisModel>();
            try {
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    // The filter has no table alias, so inside the subqueries aliased R its
                    // columns resolve to R.
                    string where = " AND IsActive= " + SBase.Utils.SQLBoolean(true) +
                                   " AND NoShow= " + SBase.Utils.SQLBoolean(false) +
                                   " AND ReservationStatusID<>" + ((int)Enums.ReservationStatus.Blocked).ToString() +
                                   " AND Conf_ReservationID IS NULL";
                    // Each pass of the loop runs one SELECT, giving as many result sets as there
                    // are days in the range.
                    string sql = " WHILE(@StartDate <= @EndDate)" +
                                 " BEGIN" +
                                 " (SELECT @StartDate" +

                                 " ,(SELECT COUNT(ReservationID) FROM SdReservations WHERE DateArrival=@StartDate" + where + ")" +

                                 " ,(SELECT COUNT(ReservationID) FROM SdReservations WHERE DateDepart=@StartDate" + where + ")" +

                                                                  ",( " +
                                                                  "(SELECT SUM(R.Adults + R.Child1 + R.Child2 + R.Child3) FROM SdReservations R WHERE R.DateArrival < DATEADD(DAY, 1, @StartDate)" +
                                                                  " AND R.DateDepart > @StartDate" + where +
                                                                 " AND R.ReservationID NOT IN(SELECT SxR.ReservationID FROM SxReservationRates SxR WHERE CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SxR.Date),0,12)) = CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,@StartDate),0,12))))" +

                                                                 "+ (SELECT SUM(SxR.Adults + SxR.Child1 + SxR.Child2 + SxR.Child3) FROM SxReservationRates SxR WHERE  CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SxR.Date),0,12)) = CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,@StartDate),0,12))))" +

                                                                  ",( " +
                                                                 "(SELECT SUM(R.Adults + R.Child1 + R.Child2 + R.Child3) FROM SdReservations R WHERE R.DateArrival < DATEADD(DAY, 1, DATEADD(MONTH, -1, @StartDate))" +
                                                                 " AND R.DateDepart > DATEADD(MONTH, -1, @StartDate)" + where +
                                                                 " AND R.ReservationID NOT IN (SELECT SxR.ReservationID FROM SxReservationRates SxR WHERE CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SxR.Date),0,12))=CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,DATEADD(MONTH, -1, @StartDate)),0,12))))" +

                                                                 "+" +
                                                                 " (SELECT SUM(SxR.Adults + SxR.Child1 + SxR.Child2 + SxR.Child3) FROM SxReservationRates SxR WHERE  CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SxR.Date),0,12))=CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,DATEADD(MONTH, -1, @StartDate)),0,12))))" +

                                                                  ",( " +
                                                                 "(SELECT SUM(R.Adults + R.Child1 + R.Child2 + R.Child3) FROM SdReservations R WHERE R.DateArrival < DATEADD(DAY, 1, DATEADD(YEAR, -1, @StartDate))" +
                                                                 " AND R.DateDepart > DATEADD(YEAR, -1, @StartDate)" + where +
                                                                 " AND R.ReservationID NOT IN (SELECT SxR.ReservationID FROM SxReservationRates SxR WHERE CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SxR.Date),0,12))=CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,DATEADD(YEAR, -1, @StartDate)),0,12))))" +

                                                                 "+ (SELECT SUM(SxR.Adults + SxR.Child1 + SxR.Child2 + SxR.Child3) FROM SxReservationRates SxR WHERE  CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,SxR.Date),0,12))=CONVERT(DATETIME,SUBSTRING(CONVERT(VARCHAR,DATEADD(YEAR, -1, @StartDate)),0,12))))" +

                                 " )" +
                                 " SET @StartDate = DATEADD(DAY, 1, @StartDate) END";
                    // @StartDate is the bound parameter itself; the SET inside the batch changes
                    // it only for the rest of that batch.
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                        cmd.Parameters.Add("@StartDate",SqlDbType.DateTime).Value = pStartDate.Date;
                        // The end passes through ToEndOfDay so the last midnight still passes the
                        // <= test.
                        cmd.Parameters.Add("@EndDate",SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            if (rdr.Read()) {
                                o_Data = new OccupancyAnalysisModel();
                                o_Data.Date = SBase.Utils.SQLGetDateTime(rdr,0);
                                // COUNT returns int, and SUM of int or smaller integer columns
                                // returns int in SQL Server, so GetInt32 matches each non-NULL
                                // column.
                                o_Data.Arrivals = rdr.IsDBNull(1) ? 0 : rdr.GetInt32(1);
                                o_Data.Departures = rdr.IsDBNull(2) ? 0 : rdr.GetInt32(2);
                                o_Data.Occupancy = rdr.IsDBNull(3) ? 0 : rdr.GetInt32(3);
                                o_Data.OccupancyMonthAgo = rdr.IsDBNull(4) ? 0 : rdr.GetInt32(4);
                                o_Data.OccupancyYearAgo = rdr.IsDBNull(5) ? 0 : rdr.GetInt32(5);
                                l_Data.Add(o_Data);
                            }
                            // Each later result set holds one day's row; NextResult returns false
                            // after the last day.
                            while (rdr.NextResult()) {
                                if (rdr.Read()) {
                                    o_Data = new OccupancyAnalysisModel();
                                    o_Data.Date = SBase.Utils.SQLGetDateTime(rdr,0);
                                    o_Data.Arrivals = rdr.IsDBNull(1) ? 0 : rdr.GetInt32(1);
                                    o_Data.Departures = rdr.IsDBNull(2) ? 0 : rdr.GetInt32(2);
                                    o_Data.Occupancy = rdr.IsDBNull(3) ? 0 : rdr.GetInt32(3);
                                    o_Data.OccupancyMonthAgo = rdr.IsDBNull(4) ? 0 : rdr.GetInt32(4);
                                    o_Data.OccupancyYearAgo = rdr.IsDBNull(5) ? 0 : rdr.GetInt32(5);
                                    l_Data.Add(o_Data);
                                }
                            }
                        }
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Could not GetOccupancyAnalysisData...",e);
            }
            // The loop already emits days in ascending order, so sorting keeps that order and
            // guards the display order.
            return l_Data.OrderBy(A => A.Date).ToList();
        }


        /// <summary>
        /// Gives midnight on the first of pDate's month and one second before midnight of the next
        /// month, the last day at 23:59:59.
        /// </summary>
        private static void getStartEndOfMonth(DateTime pDate,out DateTime pStartOfMonth,out DateTime pEndOfMonth) {
            DateTime firstDayOfMonth = new DateTime(pDate.Year,pDate.Month,1);
            // Adding a month and subtracting one second gives the right last day for any month
            // length, including February in a leap year.
            DateTime lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddSeconds(-1);
            pStartOfMonth = firstDayOfMonth;
            pEndOfMonth = lastDayOfMonth;
        }


        /// <summary>
        /// The three-month revenue report for one room type or "All": FirstMonth is the oldest,
        /// ThirdMonth the chosen range, and Totals combines the three.
        /// </summary>
        public class RevenueReportModel {
            public string RoomTypeName { get; set; }
            public RevenueReportMonthData FirstMonth { get; set; }
            public RevenueReportMonthData SecondMonth { get; set; }
            public RevenueReportMonthData ThirdMonth { get; set; }
            public RevenueReportMonthData Totals { get; set; }
        }

        /// <summary>
        /// Figures for one period; Headding holds its month and year label, and the three
        /// *MonthDate strings are filled only on the Totals entry, which copies the monthly
        /// headings.
        /// </summary>
        public class RevenueReportMonthData {
            public string Headding { get; set; }
            public decimal OccupancyPercentage { get; set; }
            public int Available { get; set; }
            public int Occupied { get; set; }
            public int OutOfService { get; set; }
            public decimal TotalAccomRevenue { get; set; }
            public decimal RevenuePerAvailable { get; set; }
            public decimal AverageNightRate { get; set; }
            public string FirstMonthDate { get; set; }
            public string SecondMonthDate { get; set; }
            public string ThirdMonthDate { get; set; }
            public decimal Revenue { get; set; }
        }

        /// <summary>
        /// ThirdMonth covers the given range from the start date to one second before the day after
        /// the end date. SecondMonth and FirstMonth cover the whole calendar months one and two
        /// before the start date's month. Totals adds counts and revenue, also adds the per-month
        /// RevenuePerAvailable and AverageNightRate, and averages OccupancyPercentage. A
        /// pProductTypeID of zero or less means all room types.
        /// </summary>
        public static RevenueReportModel GetRevenueReportData(int pProductTypeID,bool pIncludeCommission,DateTime pStartDate,DateTime pEndDate) {
            RevenueReportModel o_Data = new RevenueReportModel();
            pStartDate = pStartDate.Date;
            pEndDate = pEndDate.Date;
            // Moves the end to 23:59:59 of the end date so transactions later on that day are
            // included.
            pEndDate = pEndDate.AddDays(1).AddSeconds(-1);
            DateTime _StartDate = pStartDate;
            DateTime _EndDate = pStartDate;
            try {
                // A product type missing from the cache gives an empty name rather than an
                // exception.
                if (pProductTypeID > 0) {
                    SdhProductType pt = SdlCache.ProductTypes.FirstOrDefault(PT => PT.ProductTypeID == pProductTypeID);
                    o_Data.RoomTypeName = (pt == null ? "" : pt.Name);
                } else {
                    o_Data.RoomTypeName = "All";
                }
                // The chosen range is queried first, and pStartDate is then stepped back to reach
                // the earlier months.
                o_Data.ThirdMonth = getRevenueMonthData(pProductTypeID,pIncludeCommission,pStartDate,pEndDate);
                // AddMonths keeps a valid day, shortening it if needed, and only the year and
                // month are used by getStartEndOfMonth.
                pStartDate = pStartDate.AddMonths(-1);
                getStartEndOfMonth(pStartDate,out _StartDate,out _EndDate);
                o_Data.SecondMonth = getRevenueMonthData(pProductTypeID,pIncludeCommission,_StartDate,_EndDate);
                pStartDate = pStartDate.AddMonths(-1);
                getStartEndOfMonth(pStartDate,out _StartDate,out _EndDate);
                o_Data.FirstMonth = getRevenueMonthData(pProductTypeID,pIncludeCommission,_StartDate,_EndDate);

                o_Data.Totals = new RevenueReportMonthData();
                o_Data.Totals.Headding = "Totals";
                // Counts and money are simple sums across the three periods.
                o_Data.Totals.Available = o_Data.FirstMonth.Available + o_Data.SecondMonth.Available + o_Data.ThirdMonth.Available;
                o_Data.Totals.Occupied = o_Data.FirstMonth.Occupied + o_Data.SecondMonth.Occupied + o_Data.ThirdMonth.Occupied;
                o_Data.Totals.OutOfService = o_Data.FirstMonth.OutOfService + o_Data.SecondMonth.OutOfService + o_Data.ThirdMonth.OutOfService;
                o_Data.Totals.TotalAccomRevenue = o_Data.FirstMonth.TotalAccomRevenue + o_Data.SecondMonth.TotalAccomRevenue + o_Data.ThirdMonth.TotalAccomRevenue;
                // Rates are added as they are, so Totals holds the sum of the three monthly rates.
                o_Data.Totals.RevenuePerAvailable = o_Data.FirstMonth.RevenuePerAvailable + o_Data.SecondMonth.RevenuePerAvailable + o_Data.ThirdMonth.RevenuePerAvailable;
                o_Data.Totals.AverageNightRate = o_Data.FirstMonth.AverageNightRate + o_Data.SecondMonth.AverageNightRate + o_Data.ThirdMonth.AverageNightRate;
                // An unweighted mean: months at 60, 80 and 70 percent give 70 whatever their room
                // nights.
                o_Data.Totals.OccupancyPercentage = (o_Data.FirstMonth.OccupancyPercentage + o_Data.SecondMonth.OccupancyPercentage + o_Data.ThirdMonth.OccupancyPercentage) / 3;
                o_Data.Totals.Revenue = o_Data.FirstMonth.Revenue + o_Data.SecondMonth.Revenue + o_Data.ThirdMonth.Revenue;

                // Copies each month's heading so a total column can be labelled with all three
                // months.
                o_Data.Totals.FirstMonthDate = o_Data.FirstMonth.Headding;
                o_Data.Totals.SecondMonthDate = o_Data.SecondMonth.Headding;
                o_Data.Totals.ThirdMonthDate = o_Data.ThirdMonth.Headding;
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error in GetRevenueReportData(), could not get Data...",e);
            }
            return o_Data;
        }
        /// <summary>
        /// Sends six statements in one batch and fills a DataSet with one table each: room count,
        /// non-Blocked stays, Blocked stays, accommodation revenue, conference revenue and expenses
        /// with refunds. The switch below picks the meaning by table index, so the statements must
        /// keep this order. From these it works out available, occupied and out-of-service nights,
        /// then the average rates and occupancy.
        /// </summary>
        private static RevenueReportMonthData getRevenueMonthData(int pProductTypeID,bool pIncludeCommission,DateTime pStartDate,DateTime pEndDate) {
            StringBuilder sql;
            DataSet ds = new DataSet();
            RevenueReportMonthData data = new RevenueReportMonthData();
            try {
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    // Reservation filter: active, not no-show, not conference, not temporary,
                    // 24-hour, and of the chosen room type when one is given.
                    string whereP = " AND R.IsActive= " + SBase.Utils.SQLBoolean(true) +
                                    " AND R.NoShow= " + SBase.Utils.SQLBoolean(false) +
                                    (pProductTypeID > 0 ? " AND (SELECT P.ProductTypeID FROM SdlProducts P WHERE P.ProductID = R.ProductID) = @ProductTypeID" : "") +
                                    " AND R.IsConference=" + SBase.Utils.SQLBoolean(false) +
                                    " AND R.TempStorage=" + SBase.Utils.SQLBoolean(false) +
                                    " AND R.Is24Hours=" + SBase.Utils.SQLBoolean(true);
                    // Overlap with the period: arrived by the end and departing after the start.
                    string whereT = " AND R.DateArrival <= @EndDate" + " AND R.DateDepart > @StartDate";

                    sql = new StringBuilder();
                    // Statement 0 counts visible products in active accommodation types,
                    // optionally of the chosen type.
                    sql.Append("SELECT COUNT(*) FROM SdlProducts P WHERE ");
                    sql.Append("P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WHERE PT.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() +
                               " AND PT.IsActive=" + SBase.Utils.SQLBoolean(true) + ") AND P.IsHidden=" + SBase.Utils.SQLBoolean(false) +
                               (pProductTypeID > 0 ? " AND P.ProductTypeID = @ProductTypeID" : ""));
                    sql.Append(";");
                    sql.AppendLine();
                    // Statement 1 lists non-Blocked stays overlapping the period.
                    sql.Append("SELECT R.DateArrival,R.DateDepart FROM SdReservations R WHERE R.ReservationStatusID <> " + ((int)Enums.ReservationStatus.Blocked).ToString());
                    sql.Append(whereP);
                    sql.Append(whereT);
                    sql.Append(";");
                    sql.AppendLine();
                    // Statement 2 lists Blocked stays, which count as out-of-service nights.
                    sql.Append("SELECT R.DateArrival,R.DateDepart FROM SdReservations R WHERE R.ReservationStatusID = " + ((int)Enums.ReservationStatus.Blocked).ToString());
                    sql.Append(whereP);
                    sql.Append(whereT);
                    sql.Append(";");
                    sql.AppendLine();
                    // Without commission the revenue is wrapped as "SELECT ((revenue) +
                    // ISNULL(levy discount sum, 0))", adding RoomLevyDiscount expense transactions
                    // of matching reservations; with commission the plain SUM stands alone.
                    if (!pIncludeCommission) {
                        sql.Append("SELECT ((");
                    }
                    // Statement 3 sums uncancelled transactions effective in the period, for the
                    // chosen type or, for all types, every type that is not conference.
                    sql.Append("SELECT SUM(T.Amount) FROM SdTransactions T WHERE");
                    sql.Append(" (T.DateEffective >= @StartDate AND  T.DateEffective <= @EndDate)");
                    sql.Append(" AND T.Cancel_TransactionID IS NULL");
                    if (pProductTypeID > 0) {
                        sql.Append(" AND (SELECT P.ProductTypeID FROM SdlProducts P WHERE P.ProductID = T.ProductID) = @ProductTypeID");
                    } else {
                        sql.Append(" AND (SELECT P.ProductTypeID FROM SdlProducts P WHERE P.ProductID = T.ProductID) IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WHERE PT.ProductTypeType <> " + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ")");
                    }
                    if (!pIncludeCommission) {
                        sql.Append(")");
                        sql.Append(" + ");
                        sql.Append("ISNULL(");
                        // The levy discount part is limited to transactions of reservations that
                        // match the same reservation and period filters.
                        sql.Append("(SELECT SUM(T.Amount) FROM SdTransactions T WHERE ");
                        sql.Append(" (T.DateEffective >= @StartDate AND  T.DateEffective <= @EndDate)");
                        sql.Append(" AND T.Cancel_TransactionID IS NULL AND T.ExpenseTypeID =" + ((int)Enums.ExpenseTypes.RoomLevyDiscount).ToString());
                        sql.Append(" AND T.ReservationID IN (SELECT R.ReservationID FROM SdReservations R WHERE R.ReservationStatusID <> " + ((int)Enums.ReservationStatus.Blocked).ToString());
                        sql.Append(whereP);
                        sql.Append(whereT);
                        sql.Append("))");
                        sql.Append(",0))");
                    }
                    sql.Append(";");
                    // Statement 4 sums conference transactions; it is not filtered by room type.
                    sql.Append("SELECT SUM(T.Amount) FROM SdTransactions T WHERE");
                    sql.Append(" (T.DateEffective >= @StartDate AND  T.DateEffective <= @EndDate)");
                    sql.Append(" AND T.Cancel_TransactionID IS NULL");
                    sql.Append(" AND (SELECT P.ProductTypeID FROM SdlProducts P WHERE P.ProductID = T.ProductID) IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WHERE PT.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() + ")");
                    sql.Append(";");
                    // Statement 5 sums Expense and Refund transactions, whose magnitudes are
                    // subtracted from revenue below.
                    sql.Append("SELECT SUM(T.Amount) FROM SdTransactions T WHERE");
                    sql.Append(" (T.DateEffective >= @StartDate AND  T.DateEffective <= @EndDate)");
                    sql.Append(" AND T.Cancel_TransactionID IS NULL");
                    sql.Append(" AND T.ExpenseTypeID IS NOT NULL AND T.ExpenseTypeID IN (" + ((int)Enums.ExpenseTypes.Expense).ToString() + "," + ((int)Enums.ExpenseTypes.Refund).ToString() + ")");
                    sql.Append(";");
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql.ToString(),conn)) {
                        // Start and end are passed as they are, so the caller's times set the
                        // window.
                        cmd.Parameters.Add("@StartDate",SqlDbType.DateTime).Value = pStartDate;
                        cmd.Parameters.Add("@EndDate",SqlDbType.DateTime).Value = pEndDate;
                        // @ProductTypeID is always bound, and SQL Server ignores it when the text
                        // does not use it.
                        cmd.Parameters.Add("@ProductTypeID",SqlDbType.Int).Value = pProductTypeID;
                        // Fill adds one DataTable per result set in statement order, which is what
                        // the table index in the switch relies on.
                        using (SqlDataAdapter adap = new SqlDataAdapter(cmd)) { adap.Fill(ds); }
                    }
                }
                // The heading is the full month name and year of pStartDate.
                data.Headding = pStartDate.ToString("MMMM yyyy");
                decimal convRevenue = new decimal(),expense = new decimal();
                if (ds != null && ds.Tables != null && ds.Tables.Count > 0) {
                    for (int t = 0; t < ds.Tables.Count; t++) {
                        foreach (DataRow r in ds.Tables[t].Rows) {
                            switch (t) {
                                case 0:
                                    // Nights in the period: from the 1st at 00:00 to the 30th at
                                    // 23:59:59 is 29.99 days, which Convert.ToInt32 rounds to 30;
                                    // a one-day period gives 1.
                                    int days = pStartDate.Date == pEndDate.Date ? 1 : Convert.ToInt32((pEndDate - pStartDate).TotalDays);
                                    int avail = r[0] == null || r[0] == DBNull.Value ? 0 : Convert.ToInt32(r[0]);
                                    // Available nights are rooms times days; 20 rooms over 30 days
                                    // give 600.
                                    data.Available = avail * days;
                                    break;
                                case 1:
                                case 2:
                                    // && binds tighter than ||, so the row is used when either
                                    // date column has a value.
                                    if (r[0] != null && r[0] != DBNull.Value || r[1] != null && r[1] != DBNull.Value) {
                                        DateTime start = Convert.ToDateTime(r[0]);
                                        DateTime end = Convert.ToDateTime(r[1]);
                                        // Stays are clipped to the period. A stay from day 28 of
                                        // the previous month to day 3 of this one, with the period
                                        // starting on the 1st, is cut to the 1st and gives 2
                                        // nights.
                                        if (start.Date < pStartDate.Date)
                                            start = pStartDate;
                                        if (end.Date > pEndDate.Date)
                                            end = pEndDate;
                                        // A clipped stay whose ends fall on the same date counts
                                        // as one night; fractional spans are rounded by
                                        // Convert.ToInt32.
                                        double days2 = end.Date == start.Date ? 1 : (end - start).TotalDays;
                                        if (t == 1) { data.Occupied += Convert.ToInt32(days2); } else { data.OutOfService += Convert.ToInt32(days2); }
                                    }
                                    break;
                                case 3:
                                    // Each sum table has one row; a NULL sum, meaning no matching
                                    // transactions, adds zero.
                                    data.TotalAccomRevenue += r[0] == null || r[0] == DBNull.Value ? Decimal.Zero : Convert.ToDecimal(r[0]);
                                    break;
                                case 4:
                                    convRevenue += r[0] == null || r[0] == DBNull.Value ? Decimal.Zero : Convert.ToDecimal(r[0]);
                                    break;
                                case 5:
                                    // Math.Abs makes expenses and refunds subtract the same way
                                    // whatever sign they are stored with.
                                    expense += Math.Abs(r[0] == null || r[0] == DBNull.Value ? Decimal.Zero : Convert.ToDecimal(r[0]));
                                    break;
                            }
                        }
                    }
                    // Out-of-service nights come off the available nights before any rate is
                    // worked out.
                    data.Available = data.Available - data.OutOfService;
                    // Revenue per available night, average rate per occupied night and occupancy
                    // percent, each zero when its divisor is zero. Revenue of 30000 over 580
                    // available and 435 occupied nights gives about 51.72, about 68.97 and 75.
                    data.RevenuePerAvailable = data.Available > 0 ? data.TotalAccomRevenue / data.Available : Decimal.Zero;
                    data.AverageNightRate = data.Occupied > 0 ? data.TotalAccomRevenue / data.Occupied : Decimal.Zero;
                    data.OccupancyPercentage = data.Available > 0 ? ((decimal)data.Occupied / (decimal)data.Available) * 100 : Decimal.Zero;
                    // Revenue is accommodation plus conference minus the expense magnitudes; the
                    // += starts from zero on this new object.
                    data.Revenue += data.TotalAccomRevenue + convRevenue - expense;
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error in getRevenueMonthData(), could not get Data...",e);
            }
            return data;
        }


        #region ManagementAlerts

        /// <summary>
        /// Management alert values: three dates formatted as text, "Never" or, for the backup,
        /// "ERROR", and counts of items needing attention. ZeroAccomBalanceReservations holds its
        /// count as a string.
        /// </summary>
        public class ManagementAlerts {
            public string LastBackupDate { get; set; }

            public string LastDayEnd { get; set; }
            public string LastStockClose { get; set; }
            public int UnInvoicedCheckedOut { get; set; }
            public int UnAllocatedPaymentsExpenses { get; set; }
            public int UnprocessedConfirmedProvisional { get; set; }
            public string ZeroAccomBalanceReservations { get; set; }
            public int ActiveOutReservations { get; set; }
            public int OutOfDateNotes { get; set; }
            public int SuperUserCount { get; set; }
            public int ExpiringRates { get; set; }
            public int IncompleteStockTakes { get; set; }
            public int ProductsNoCostPrice { get; set; }

            /// <summary>
            /// Adds the numeric alerts, converting ZeroAccomBalanceReservations back to int;
            /// SuperUserCount and the three dates are not part of the total. Convert.ToInt32 of a
            /// null string gives 0, and a non-numeric string throws FormatException.
            /// </summary>
            internal int GetTotal() {
                return (UnInvoicedCheckedOut + UnAllocatedPaymentsExpenses + UnprocessedConfirmedProvisional +
                       Convert.ToInt32(ZeroAccomBalanceReservations) + ActiveOutReservations + OutOfDateNotes +
                       ExpiringRates + IncompleteStockTakes + ProductsNoCostPrice);
            }
        }

        /// <summary>
        /// One product listed by the no-cost-price alert, with its type name and sub-category name.
        /// </summary>
        public class ProductNoCostPriceModel {
            public string ProductName { get; set; }
            public string ProductDescription { get; set; }
            public string Category { get; set; }
            public string SubCategory { get; set; }
        }

        /// <summary>
        /// Starts thirteen Task.Run jobs, one per alert, so the queries run concurrently, then
        /// waits on each in turn and copies its result. Every count-returning method is called in
        /// count mode. If any wait throws, the error is written to the management alerts log and a
        /// new ManagementAlerts with default values is returned, so callers get no exception from
        /// this part.
        /// </summary>
        public static ManagementAlerts GetManagementAlerts(DateTime pStartDate,DateTime pEndDate) {
            // The end is widened through ToEndOfDay once, and the tasks below capture that value.
            pEndDate = pEndDate.ToEndOfDay();
            ManagementAlerts o_Data = new ManagementAlerts();
            try {
                // The backup lookup logs its own failure to the backup log and returns null, so a
                // backup error shows as "ERROR" instead of discarding the other alerts.
                Task<object> lastBackupTask = Task.Run(() => {
                    object o_Backup = null;
                    try {
                        o_Backup = BelraBex.SHD.PMS2SHD.GetLatestBackupDataFromLordalia(SdlCache.ActiveVenue.VenueID);
                    } catch (Exception e) {
                        SBase.Utils.WriteLog(e,SBase.Utils.LogType.BackupLog);
                    }
                    return o_Backup;
                });
                Task<int> productsNoCostPriceTask = Task.Run(() => {
                    // The alert methods return object, which in count mode holds an int, and
                    // Convert.ToInt32 turns it back into a number.
                    return Convert.ToInt32(GetProductsNoCostPrice(true,pStartDate));
                });
                Task<int> unallocatedPayExpTask = Task.Run(() => {
                    return Convert.ToInt32(GetUnAllocatedPaymentsExpenses(true,pStartDate));
                });
                Task<int> unprocessedProvConfTask = Task.Run(() => {
                    return Convert.ToInt32(GetUnprocessedProvisionalConfirmed(true,pStartDate,pEndDate,-1));
                });
                Task<string> zeroAccomBalanceResTask = Task.Run(() => {
                    // The zero-balance count is kept as text because the ManagementAlerts property
                    // is a string.
                    return Convert.ToString(GetZeroAccomBalanceReservations(true,pStartDate,pEndDate));
                });
                Task<DateTime> stockCloseDateTask = Task.Run(() => {
                    return GetStockCloseDate();
                });
                Task<DateTime> dayEndDateTask = Task.Run(() => {
                    return GetLastDayEndDate();
                });
                Task<int> activeOutResTask = Task.Run(() => {
                    return Convert.ToInt32(GetActiveOutReservations(true,pStartDate,pEndDate));
                });
                Task<int> outOfDateNotesTask = Task.Run(() => {
                    return Convert.ToInt32(GetOutOfDateNotes(true,pStartDate));
                });
                Task<int> superUserTask = Task.Run(() => {
                    return Convert.ToInt32(GetSuperUsers(true));
                });
                Task<int> expiringRatesTask = Task.Run(() => {
                    return Convert.ToInt32(GetExpiryRates(true,pStartDate));
                });
                Task<int> incStockTakeTask = Task.Run(() => {
                    return Convert.ToInt32(GetIncompleteStockTakes(true,pStartDate));
                });
                Task<int> unInvoicedCheckedOut = Task.Run(() => {
                    // Counts checked-out reservations not yet invoiced, from pStartDate, through
                    // SdhReservation.
                    return Convert.ToInt32(SdhReservation.GetUnInvoicedCheckedOutResers(true,pStartDate,true,false));
                });

                // The waits run in sequence but the tasks already run side by side, so the order
                // only decides which failure reaches the catch first; Wait throws
                // AggregateException for a faulted task.
                stockCloseDateTask.Wait();
                DateTime o_SCDT = stockCloseDateTask.Result;
                // MinValue means no stock close exists, which is shown as "Never".
                o_Data.LastStockClose = o_SCDT == DateTime.MinValue ? "Never" : o_SCDT.ToString("dd MMM yyyy");

                dayEndDateTask.Wait();
                DateTime o_DEDT = dayEndDateTask.Result;
                o_Data.LastDayEnd = o_DEDT == DateTime.MinValue ? "Never" : o_DEDT.ToString("dd MMM yyyy");
                outOfDateNotesTask.Wait();
                o_Data.OutOfDateNotes = outOfDateNotesTask.Result;
                superUserTask.Wait();
                o_Data.SuperUserCount = superUserTask.Result;
                expiringRatesTask.Wait();
                o_Data.ExpiringRates = expiringRatesTask.Result;
                incStockTakeTask.Wait();
                o_Data.IncompleteStockTakes = incStockTakeTask.Result;
                unInvoicedCheckedOut.Wait();
                o_Data.UnInvoicedCheckedOut = unInvoicedCheckedOut.Result;
                productsNoCostPriceTask.Wait();
                o_Data.ProductsNoCostPrice = productsNoCostPriceTask.Result;
                unallocatedPayExpTask.Wait();
                o_Data.UnAllocatedPaymentsExpenses = unallocatedPayExpTask.Result;
                unprocessedProvConfTask.Wait();
                o_Data.UnprocessedConfirmedProvisional = unprocessedProvConfTask.Result;
                zeroAccomBalanceResTask.Wait();
                o_Data.ZeroAccomBalanceReservations = zeroAccomBalanceResTask.Result;

                lastBackupTask.Wait();
                // A null result means the backup lookup failed or returned nothing.
                if (lastBackupTask.Result == null) {
                    o_Data.LastBackupDate = "ERROR";
                } else {
                    // The cast expects that backup details type; any other type throws
                    // InvalidCastException into the catch.
                    LanteLio.Client.ClientBackupDetails o_BackupData = (LanteLio.Client.ClientBackupDetails)lastBackupTask.Result;
                    o_Data.LastBackupDate = o_BackupData.LastWriteTime == DateTime.MinValue ? "Never" : o_BackupData.LastWriteTime.ToString("dd MMM yyyy");
                }
                activeOutResTask.Wait();
                o_Data.ActiveOutReservations = activeOutResTask.Result;
            } catch (Exception e) {
                SBase.Utils.WriteLog("BelraBex.Dashboard : Error getting Management Alerts...",SBase.Utils.LogType.ManagementAlertsLog);
                SBase.Utils.WriteLog(e,SBase.Utils.LogType.ManagementAlertsLog);
                // Replaces any values filled before the failure, so a partial set is never
                // returned.
                o_Data = new ManagementAlerts();
            }
            return o_Data;
        }

        /// <summary>
        /// Returns the newest SalesReconDate, or DateTime.MinValue when SdSalesRecon is empty;
        /// errors are rethrown wrapped.
        /// </summary>
        private static DateTime GetLastDayEndDate() {
            DateTime dt_ReturnValue = DateTime.MinValue;
            try {
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    // TOP 1 with a descending order means the read loop sees at most one row.
                    string sql = "SELECT TOP 1 SalesReconDate FROM SdSalesRecon ORDER BY SalesReconDate DESC";

                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            while (rdr.Read()) {
                                dt_ReturnValue = SBase.Utils.SQLGetDateTime(rdr,0);
                            }
                        }
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error getting Last DayEnd Date...",e);
            }
            return dt_ReturnValue;
        }

        /// <summary>
        /// Passes straight through to StockClose; MinValue from there means no stock close has been
        /// done.
        /// </summary>
        private static DateTime GetStockCloseDate() {
            return StockClose.GetLastStockCloseDate();
        }


        /// <summary>
        /// Returns an int count when pDoCount is true, otherwise a List of UnAllocatedPayExp. Rows
        /// come from SdhDebtor's verification query limited to payments and expenses, starting at
        /// pDate with DateTime.MinValue as the end date. Callers must cast the result to the type
        /// matching pDoCount.
        /// </summary>
        public static object GetUnAllocatedPaymentsExpenses(bool pDoCount,DateTime pDate) {
            int count = 0;
            DataTable dtbl = new DataTable();
            Structs.UnAllocatedPayExp pUnAllocPayExp;
            pUnAllocPayExp = new Structs.UnAllocatedPayExp();
            List<Structs.UnAllocatedPayExp> pUnAllocPayExpList = new List<Structs.UnAllocatedPayExp>();
            try {
                Structs.TransactionsVerifyStruct o_Verify = new Structs.TransactionsVerifyStruct() {
                    pVerifyZeroValueAccom = false,pPayments = true,pExpenses = true,pStartDate = pDate,pEndDate = DateTime.MinValue
                };
                // In count mode the count is taken from the first cell of the first row returned.
                dtbl = SdhDebtor.GetVerificationTransactionsDataTable(pDoCount,o_Verify);
                if (pDoCount) {
                    if (dtbl != null && dtbl.Rows != null && dtbl.Rows.Count > 0) {
                        count = Convert.ToInt32(dtbl.Rows[0][0]);
                    }
                } else {
                    // Columns are read by position: 0 folio, 1 account, 2 type, 3 amount.
                    foreach (DataRow row in dtbl.Rows) {
                        pUnAllocPayExp.Account = Convert.ToString(row.ItemArray[1]);
                        pUnAllocPayExp.Folio = Convert.ToInt32(row.ItemArray[0]);
                        pUnAllocPayExp.Type = Convert.ToString(row.ItemArray[2]);
                        pUnAllocPayExp.Amount = Convert.ToDecimal(row.ItemArray[3]);
                        pUnAllocPayExpList.Add(pUnAllocPayExp);
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error getting Un-Allocated Payments/Expenses...",e);
            }

            // The return type depends only on pDoCount, not on whether any rows were found.
            if (pDoCount) {
                return count;
            } else {
                return pUnAllocPayExpList;
            }
        }

        /// <summary>
        /// In count mode it adds the Provisional and Confirmed counts from two separate SdhDebtor
        /// queries. In list mode it returns rows for only the status in pReservationStatusID, and
        /// any other value, including the default -1, gives an empty list. The result is a boxed
        /// int or a List, depending on pDoCount.
        /// </summary>
        public static object GetUnprocessedProvisionalConfirmed(bool pDoCount,DateTime pStartDate,DateTime pEndDate,int pReservationStatusID = -1) {
            DataTable dtbl = new DataTable();
            Structs.UnprocessedConfirmedProvisional o_ProcConfProv;
            o_ProcConfProv = new Structs.UnprocessedConfirmedProvisional();

            List<Structs.UnprocessedConfirmedProvisional> pProcConfProvList = new List<Structs.UnprocessedConfirmedProvisional>();

            int i_Count = 0;
            try {
                if (pDoCount) {
                    // Each status count is read from the first cell of its own table, and a
                    // missing table or empty table adds nothing.
                    dtbl = SdhDebtor.GetResDebtorsByResStatusDataTable(pDoCount,false,(int)Enums.ReservationStatus.Provisional,-1,pStartDate,pEndDate);
                    if (dtbl != null && dtbl.Rows != null && dtbl.Rows.Count > 0) {
                        i_Count += Convert.ToInt32(dtbl.Rows[0][0]);
                    }
                    dtbl = SdhDebtor.GetResDebtorsByResStatusDataTable(pDoCount,false,(int)Enums.ReservationStatus.Confirmed,-1,pStartDate,pEndDate);
                    if (dtbl != null && dtbl.Rows != null && dtbl.Rows.Count > 0) {
                        i_Count += Convert.ToInt32(dtbl.Rows[0][0]);
                    }
                } else {
                    // List rows are read by position: folio, guest name, room, arrival, departure,
                    // amount.
                    if (pReservationStatusID == (int)Enums.ReservationStatus.Provisional) {
                        dtbl = SdhDebtor.GetResDebtorsByResStatusDataTable(pDoCount,false,(int)Enums.ReservationStatus.Provisional,-1,pStartDate,pEndDate);
                        foreach (DataRow row in dtbl.Rows) {
                            o_ProcConfProv.Folio = Convert.ToInt32(row.ItemArray[0]);
                            o_ProcConfProv.GuestName = Convert.ToString(row.ItemArray[1]);
                            o_ProcConfProv.Room = Convert.ToString(row.ItemArray[2]);
                            o_ProcConfProv.ArrivalDate = Convert.ToDateTime(row.ItemArray[3]);
                            o_ProcConfProv.DepartureDate = Convert.ToDateTime(row.ItemArray[4]);
                            o_ProcConfProv.Amount = Convert.ToDecimal(row.ItemArray[5]);
                            pProcConfProvList.Add(o_ProcConfProv);
                        }
                    } else if (pReservationStatusID == (int)Enums.ReservationStatus.Confirmed) {
                        dtbl = SdhDebtor.GetResDebtorsByResStatusDataTable(pDoCount,false,(int)Enums.ReservationStatus.Confirmed,-1,pStartDate,pEndDate);
                        foreach (DataRow row in dtbl.Rows) {
                            o_ProcConfProv.Folio = Convert.ToInt32(row.ItemArray[0]);
                            o_ProcConfProv.GuestName = Convert.ToString(row.ItemArray[1]);
                            o_ProcConfProv.Room = Convert.ToString(row.ItemArray[2]);
                            o_ProcConfProv.ArrivalDate = Convert.ToDateTime(row.ItemArray[3]);
                            o_ProcConfProv.DepartureDate = Convert.ToDateTime(row.ItemArray[4]);
                            o_ProcConfProv.Amount = Convert.ToDecimal(row.ItemArray[5]);
                            pProcConfProvList.Add(o_ProcConfProv);
                        }
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error getting Unprocessed Confirmed/Provisional...",e);
            }

            if (pDoCount) {
                return i_Count;
            } else {
                return pProcConfProvList;
            }
        }


        /// <summary>
        /// Count mode sums the first column over every returned row rather than reading one cell.
        /// List mode maps columns 2, 3 and 4 to name, reservation count and total due, where
        /// Convert.ToInt32 rounds a fractional total to the nearest whole number. The verification
        /// query is limited to zero-value accommodation checks between the two dates.
        /// </summary>
        public static object GetZeroAccomBalanceReservations(bool pDoCount,DateTime pStartDate,DateTime pEndDate) {
            int count = 0;
            DataTable dtbl = new DataTable();
            Structs.zeroAccomReservations pZeroAccomRes;
            pZeroAccomRes = new Structs.zeroAccomReservations();
            List<Structs.zeroAccomReservations> zeroAccomResList = new List<Structs.zeroAccomReservations>();
            try {
                Structs.TransactionsVerifyStruct o_Verify = new Structs.TransactionsVerifyStruct() {
                    pVerifyZeroValueAccom = true,pPayments = false,pExpenses = false,pStartDate = pStartDate.Date,pEndDate = pEndDate.Date
                };
                dtbl = SdhDebtor.GetVerificationTransactionsDataTable(pDoCount,o_Verify);
                if (pDoCount) {
                    if (dtbl != null && dtbl.Rows != null && dtbl.Rows.Count > 0) {
                        // All rows are summed, so a result split into several rows still gives one
                        // total.
                        foreach (DataRow row in dtbl.Rows) {
                            count += Convert.ToInt32(row.ItemArray[0]);
                        }
                    }
                } else {
                    foreach (DataRow row in dtbl.Rows) {
                        pZeroAccomRes.Name = Convert.ToString(row.ItemArray[2]);
                        pZeroAccomRes.Reservations = Convert.ToInt32(row.ItemArray[3]);
                        pZeroAccomRes.TotalDue = Convert.ToInt32(row.ItemArray[4]);
                        zeroAccomResList.Add(pZeroAccomRes);
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error getting Un-Allocated Payments/Expenses...",e);
            }
            if (pDoCount) {
                return count;
            } else {
                return zeroAccomResList;
            }
        }


        /// <summary>
        /// Reservations with ActiveOut status between the dates, as a boxed int count or a List
        /// depending on pDoCount; the count comes from the first cell of the first row.
        /// </summary>
        public static object GetActiveOutReservations(bool pDoCount,DateTime pStartDate,DateTime pEndDate) {
            DataTable dtbl = new DataTable();
            Structs.ActiveOutReservations o_ActiveOutRes;
            o_ActiveOutRes = new Structs.ActiveOutReservations();

            List<Structs.ActiveOutReservations> pActiveOutResList = new List<Structs.ActiveOutReservations>();

            int i_Count = 0;
            try {
                dtbl = SdhDebtor.GetResDebtorsByResStatusDataTable(pDoCount,false,(int)Enums.ReservationStatus.ActiveOut,-1,pStartDate,pEndDate);
                if (pDoCount) {
                    if (dtbl != null && dtbl.Rows != null && dtbl.Rows.Count > 0) {
                        i_Count += Convert.ToInt32(dtbl.Rows[0][0]);
                    }
                } else {
                    foreach (DataRow row in dtbl.Rows) {
                        o_ActiveOutRes.Folio = Convert.ToInt32(row.ItemArray[0]);
                        o_ActiveOutRes.GuestName = Convert.ToString(row.ItemArray[1]);
                        o_ActiveOutRes.Room = Convert.ToString(row.ItemArray[2]);
                        o_ActiveOutRes.ArrivalDate = Convert.ToDateTime(row.ItemArray[3]);
                        o_ActiveOutRes.DepartureDate = Convert.ToDateTime(row.ItemArray[4]);
                        o_ActiveOutRes.Amount = Convert.ToDecimal(row.ItemArray[5]);
                        pActiveOutResList.Add(o_ActiveOutRes);
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error getting ActiveOut Reservations...",e);
            }
            if (pDoCount) {
                return i_Count;
            } else {
                return pActiveOutResList;
            }
        }

        public static object GetOutOfDateNotes(bool pDoCount,DateTime pStartDate) {
            List<SdlNote> o_SdlNote = new List<SdlNote>();
            int count = 0;
            try {
                if (pDoCount) {
                    count = SBase.Utils.CountRows("SdNotes",pStartDate.Date," WHERE Reminded = " + SBase.Utils.SQLBoolean(false) + " AND DueDate <= @DueDate","@DueDate");
                } else {
                    o_SdlNote = SdlNote.LoadAllOverdue(-1,pStartDate);
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error getting Out Of Date Notes...",e);
            }
            if (pDoCount) {
                return count;
            } else {
                return o_SdlNote;
            }
        }

        /// <summary>
        /// Count mode counts active super users in SdUsers; list mode loads all super users and
        /// keeps the active ones, so both modes apply the same rule.
        /// </summary>
        public static object GetSuperUsers(bool pDoCount) {
            List<SdlUser> o_SdlUser = new List<SdlUser>();
            int count = 0;
            try {
                if (pDoCount) {
                    count = SBase.Utils.CountRows("SdUsers"," WHERE IsSuperUser = " + SBase.Utils.SQLBoolean(true) + " AND IsActive=" + SBase.Utils.SQLBoolean(true));
                } else {
                    o_SdlUser = SdlUsers.LoadAllSuperUsers().Where(U => U.IsActive == true).ToList();
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error getting Super Users...",e);
            }
            if (pDoCount) {
                return count;
            } else {
                return o_SdlUser;
            }
        }

        /// <summary>
        /// Works on cached rate names only. A rate counts when its LastDate falls from pDate
        /// through one month later inclusive, its RateNameID is at least 1000 and it is active. The
        /// ?: has lower precedence than &amp;&amp;, so the three tests decide whether IsActive is
        /// checked at all. With pDate on day 10 of a month the window runs to day 10 of the next
        /// month.
        /// </summary>
        public static object GetExpiryRates(bool pDoCount,DateTime pDate) {
            List<SdhRateName> o_SdhRateName = new List<SdhRateName>();
            int count = 0;
            try {
                if (pDoCount) {
                    count = SdlCache.RateNames.Count(R => R.LastDate.Date <= pDate.Date.AddMonths(1).Date && R.LastDate.Date >= pDate.Date && R.RateNameID >= 1000 ? R.IsActive : false);
                } else {
                    o_SdhRateName = SdlCache.RateNames.Where(R => R.LastDate.Date <= pDate.Date.AddMonths(1).Date && R.LastDate.Date >= pDate.Date && R.RateNameID >= 1000 ? R.IsActive : false).ToList();
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error getting Expiry Rates...",e);
            }
            if (pDoCount) {
                return count;
            } else {
                return o_SdhRateName;
            }
        }

        /// <summary>
        /// The loading call runs outside the try, so its errors reach the caller unwrapped.
        /// Schedules count when completed, dated on or before pDate, and their first stock-take
        /// line with a variance has IsTransCreated not true; ISNULL treats "no variance line" as
        /// true, which excludes those schedules. In count mode CountRows runs once per loaded row
        /// and the last value is kept, and an empty table leaves 0 without any count query.
        /// </summary>
        public static object GetIncompleteStockTakes(bool pDoCount,DateTime pDate) {
            DataTable dtbl = new DataTable();
            int count = 0;
            Structs.IncompleteStockTakes o_IncStockTakes;
            o_IncStockTakes = new Structs.IncompleteStockTakes();
            dtbl = StockTakeSchedule.LoadStockTakes(true," AND IsCompleted=" + SBase.Utils.SQLBoolean(true) + " AND ScheduledDateTime<=@Date"
                                                          + " AND ISNULL((SELECT TOP 1 IsTransCreated FROM SdlStockTake WHERE SdlStockTake.ScheduleID=SdlStockSchedule.ScheduleID AND BalanceAvailable <> UnitsRecorded),"
                                                          + SBase.Utils.SQLBoolean(true) + ")<>" + SBase.Utils.SQLBoolean(true),pDate);
            List<Structs.IncompleteStockTakes> pIncStockTakesList = new List<Structs.IncompleteStockTakes>();

            try {
                foreach (DataRow row in dtbl.Rows) {
                    if (pDoCount) {
                        count = SBase.Utils.CountRows("SdlStockSchedule",pDate,
                                                      " WHERE IsActive = " + SBase.Utils.SQLBoolean(true) + " AND IsCompleted=" + SBase.Utils.SQLBoolean(true) + " AND ScheduledDateTime<=@Date"
                                                      + " AND ISNULL((SELECT TOP 1 IsTransCreated FROM SdlStockTake WHERE SdlStockTake.ScheduleID=SdlStockSchedule.ScheduleID AND BalanceAvailable <> UnitsRecorded),"
                                                      + SBase.Utils.SQLBoolean(true) + ")<>" + SBase.Utils.SQLBoolean(true)
                                                      ,"@Date");
                    } else {
                        // List rows are read by position: storage area, scheduled date, list
                        // creation date and employee, stock take date and employee.
                        o_IncStockTakes.StorageArea = Convert.ToString(row.ItemArray[0]);
                        o_IncStockTakes.ScheduledDate = Convert.ToDateTime(row.ItemArray[1]);
                        o_IncStockTakes.StockListCreatedDate = Convert.ToDateTime(row.ItemArray[2]);
                        o_IncStockTakes.StockListEmployee = Convert.ToString(row.ItemArray[3]);
                        o_IncStockTakes.StockTakeDate = Convert.ToDateTime(row.ItemArray[4]);
                        o_IncStockTakes.StockTakeEmployee = Convert.ToString(row.ItemArray[5]);
                        pIncStockTakesList.Add(o_IncStockTakes);
                    }
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error getting Incomplete StockTakes...",e);
            }
            if (pDoCount) {
                return count;
            } else {
                return pIncStockTakesList;
            }
        }

        /// <summary>
        /// Gets the product IDs from SdhProducts; count mode returns their number as a boxed int
        /// straight away. List mode keeps cached products whose ID is in that list, so IDs missing
        /// from the cache are skipped. The category is the name of the product's active type, or
        /// empty, and the sub-category is matched by comparing a sub-category's ProductTypeID with
        /// the product's SubCategoryID, defaulting to "&lt; None &gt;".
        /// </summary>
        public static object GetProductsNoCostPrice(bool pDoCount,DateTime pStartDate) {
            List<ProductNoCostPriceModel> prodList = new List<ProductNoCostPriceModel>();
            try {
                List<int> prodIDs = SdhProducts.GetProductsNoCostPrice(pDoCount);
                // The early return skips the cache lookups entirely when only a count is wanted.
                if (pDoCount) { return prodIDs.Count; }

                foreach (SdhProduct prod in SdlCache.Products.Where(P => prodIDs.Contains(P.ProductID)).ToList()) {
                    ProductNoCostPriceModel o_Data = new ProductNoCostPriceModel();
                    o_Data.ProductName = prod.Name;
                    o_Data.ProductDescription = prod.Description;
                    SdhProductType pt = SdlCache.ProductTypes.FirstOrDefault(PT => PT.IsActive && PT.ProductTypeID == prod.ProductTypeID);
                    o_Data.Category = (pt == null ? "" : pt.Name);
                    SubCategory sc = SdlCache.SubCategories.FirstOrDefault(PT => PT.IsActive && PT.ProductTypeID == prod.SubCategoryID);
                    o_Data.SubCategory = (sc == null ? "< None >" : sc.Name);
                    prodList.Add(o_Data);
                }
            } catch (Exception e) {
                throw new Exception("BelraBex.Dashboard : Error getting Products with Not CostPrice...",e);
            }
            return prodList;
        }
        #endregion ManagementAlerts


        #region Projected Income

        /// <summary>
        /// One projected income line: GlCode or GlCategory names the group, and the amounts give
        /// totals before tax, the tax itself, and totals including tax.
        /// </summary>
        public struct ProjectedTypesModel {
            public string ProjectedTypes { get; set; }

            public string GlCode { get; set; }
            public string GlCategory { get; set; }

            public decimal AmountExcl { get; set; }
            public decimal Tax { get; set; }
            public decimal AmountIncl { get; set; }
        }


        /// <summary>
        /// Always starts with the unspecified line or lines from GetGlUnspecified over the
        /// start-to-end range. Type 1 then adds one line per GL account and type 2 one per product
        /// type name, both using pPeriodTypeID. Any other type returns only the unspecified lines.
        /// The unspecified part ignores pPeriodTypeID.
        /// </summary>
        public static List<ProjectedTypesModel> GetProjectedTypes(int pTypeID, DateTime pStartDate, DateTime pEndDate, int pPeriodTypeID) {
            List<ProjectedTypesModel> o_Data = new List<ProjectedTypesModel>();
            o_Data.AddRange(GetGlUnspecified(pStartDate, pEndDate));
            switch (pTypeID) {
                case 1:
                    o_Data.AddRange(GetGlCodes(pStartDate, pEndDate, pPeriodTypeID));
                    break;
                case 2:
                    o_Data.AddRange(GetGlCategorys(pStartDate, pEndDate, pPeriodTypeID));
                    break;
                default:
                    return o_Data;
            }

            return o_Data;
        }

        public static List<ProjectedTypesModel> GetGlCodes(DateTime pStartDate, DateTime pEndDate, int pPeriodTypeID) {
            try {
                string sql = string.Empty;
                ProjectedTypesModel o_Data;

                o_Data = new ProjectedTypesModel();
                List<ProjectedTypesModel> results = new List<ProjectedTypesModel>();

                // AmountExcl is Amount minus Tax1, so Amount includes tax: 115 with Tax1 of 15
                // gives 100. Only transactions whose product has a GL account are grouped.
                sql = "SELECT  G.GLAccount,SUM(T.Amount - Tax1) AS AmountExcl,SUM(T.Tax1) AS Tax1,SUM(T.Amount) AS Amount FROM SdTransactions AS T (NOLOCK) LEFT JOIN SdlGLCodes AS G (NOLOCK) ON G.ProductID=T.ProductID WHERE G.GLAccount IN (SELECT DISTINCT GLAccount FROM SdlGLCodes WITH (NOLOCK) WHERE ProductID IS NOT NULL AND GLAccount IS NOT NULL) AND T.Cancel_TransactionID IS NULL AND T.VenueID=" + SdlCache.ActiveVenue.VenueID.ToString();
                // Period 1 uses the given range, period 2 six months from the start and period 3 a
                // year from the start; any other value adds no date filter.
                switch (pPeriodTypeID) {
                    case 1:
                        sql += " AND DateEffective >= @StartDate AND DateEffective <= @EndDate";
                        break;
                    case 2:
                        sql += " AND DateEffective >= @StartDate AND DateEffective <= DATEADD(MONTH,6,@StartDate)";
                        break;
                    case 3:
                        sql += " AND DateEffective >= @StartDate AND DateEffective  <=  DATEADD(YEAR,1,@StartDate)";
                        break;                   
                }
                sql += " GROUP BY G.GLAccount ORDER BY G.GLAccount ASC";

                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        // @EndDate is bound only for period 1, the only case whose text names it.
                        cmd.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pStartDate.Date;
                        if (pPeriodTypeID == 1) { 
                            cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();
                        }
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            if (rdr != null) {
                                while (rdr.Read()) {
                                    o_Data = new ProjectedTypesModel();
                                    o_Data.GlCode = SBase.Utils.SQLGetString(rdr, 0);
                                    o_Data.AmountExcl = SBase.Utils.SQLGetDecimal(rdr, 1);
                                    o_Data.Tax = SBase.Utils.SQLGetDecimal(rdr, 2);
                                    o_Data.AmountIncl = SBase.Utils.SQLGetDecimal(rdr, 3);
                                    // GL accounts whose tax-inclusive total is zero are left out.
                                    if (o_Data.AmountIncl != 0m) {
                                        results.Add(o_Data);
                                    }
                                }
                            }
                        }
                    }
                }
                return results;

            } catch (Exception ex) {
                throw new Exception("GlCodes Error", ex);
            }
        }

        public static List<ProjectedTypesModel> GetGlCategorys(DateTime pStartDate, DateTime pEndDate, int pPeriodTypeID) {
            
            try
            {
                // Groups by product type name; product type, GL code and venue are reached by LEFT
                // JOINs, with the venue taken from the GL code row.
                string sql = "SELECT PT.Name, SUM(T.Amount - T.Tax1) AS AmountExcl, SUM(T.Tax1) AS Tax, SUM(T.Amount) AS AmountIncl FROM SdTransactions AS T (NOLOCK) LEFT JOIN SdlGLCodes AS G (NOLOCK) ON T.ProductID=G.ProductID LEFT JOIN SdlProducts AS P (NOLOCK) ON G.ProductID=P.ProductID LEFT JOIN SdlProductTypes AS PT (NOLOCK) ON P.ProductTypeID=PT.ProductTypeID WHERE T.ProductID IS NOT NULL AND G.GLAccount IS NOT NULL AND T.Cancel_TransactionID IS NULL AND G.VenueID=" + SdlCache.ActiveVenue.VenueID.ToString();
                switch (pPeriodTypeID) {
                    case 1:
                        sql += " AND DateEffective >= @StartDate AND DateEffective <= @EndDate";
                        break;
                    case 2:
                        sql += " AND DateEffective >= @StartDate AND DateEffective <= DATEADD(MONTH,6,@StartDate)";
                        break;
                    case 3:
                        sql += " AND DateEffective >= @StartDate AND DateEffective  <=  DATEADD(YEAR,1,@StartDate)";
                        break;                    

                }
                // No zero-total filter here, so a group with a zero sum is still listed.
                sql += " GROUP BY PT.Name";
                ProjectedTypesModel o_Data;
                o_Data = new ProjectedTypesModel();
                List<ProjectedTypesModel> results = new List<ProjectedTypesModel>();
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        cmd.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pStartDate.Date;
                        if (pPeriodTypeID == 1) { 
                            cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();
                        }
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            if (rdr != null) {
                                while (rdr.Read()) {
                                    o_Data = new ProjectedTypesModel();
                                    o_Data.GlCategory = SBase.Utils.SQLGetString(rdr, 0);
                                    o_Data.AmountExcl = SBase.Utils.SQLGetDecimal(rdr, 1);
                                    o_Data.Tax = SBase.Utils.SQLGetDecimal(rdr, 2);
                                    o_Data.AmountIncl = SBase.Utils.SQLGetDecimal(rdr, 3);
                                    results.Add(o_Data);
                                }
                            }
                        }
                    }
                }
                return results;
            } catch (Exception ex) {
                throw new Exception("GlCodes Error", ex);
            }
        }

        /// <summary>
        /// Sums transactions whose product has no GL code, over the full date range and excluding
        /// cancelled ones. An aggregate with no GROUP BY always returns one row, so the list holds
        /// one entry even when nothing matches. A transaction with a NULL ProductID fails NOT IN
        /// whenever the subquery returns any row.
        /// </summary>
        public static List<ProjectedTypesModel> GetGlUnspecified(DateTime pStartDate, DateTime pEndDate) {
            ProjectedTypesModel o_Data;
            o_Data = new ProjectedTypesModel();
            List<ProjectedTypesModel> results = new List<ProjectedTypesModel>();
            try
            {
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    string sql = " SELECT SUM(T.Amount - Tax1) AS Amount, SUM(T.Tax1),  SUM(T.Amount) FROM SdTransactions T WITH (NOLOCK) WHERE " +
                                 " T.ProductID NOT IN (SELECT SdlGLCodes.ProductID FROM SdlGLCodes WITH (NOLOCK) WHERE SdlGLCodes.ProductID is not null) AND " +
                                 " DateEffective >= @StartDate AND DateEffective <= @EndDate AND Cancel_TransactionID IS NULL";

                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn)) {
                        cmd.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = pStartDate.Date;
                        cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            if (rdr != null) {
                                while (rdr.Read()) {
                                    o_Data = new ProjectedTypesModel();
                                    // The label marks this line as the total for products with no
                                    // GL code.
                                    o_Data.GlCategory = "< Unspecified >";
                                    o_Data.AmountExcl = SBase.Utils.SQLGetDecimal(rdr, 0);
                                    o_Data.Tax = SBase.Utils.SQLGetDecimal(rdr, 1);
                                    o_Data.AmountIncl = SBase.Utils.SQLGetDecimal(rdr, 2);
                                    results.Add(o_Data);
                                }
                            }
                        }
                    }
                }

            } catch (Exception ex) {
                throw new Exception("GlCodes Error", ex);
            }
            return results;
        }

        #endregion Projected Income



        #region Employee Tasks/Notes

        /// <summary>
        /// One note row for the task list, with its entity, due date, assignees and the creator's
        /// display name.
        /// </summary>
        public class EmployeeTaskNotesModel {
            public int NoteID { get; set; }
            public string Description { get; set; }
            public int UserID { get; set; }
            public DateTime DueDate { get; set; }
            public Boolean IsReminded { get; set; }
            public int EmployeeGroupID { get; set; }
            public int UserCreatedID { get; set; }
            public string CreatedByName { get; set; }
            public int NoteEntityID { get; set; }
            public string NoteEntityText { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public Boolean Complete { get; set; }
        }



        /// <summary>
        /// One summary count: TypeID is a NoteEntityStatusTypes value, Name its display text and
        /// Total the count.
        /// </summary>
        public struct EmployeeTasksStruct {
            public int TypeID { get; set; }
            public string Name { get; set; }
            public int Total { get; set; }
        }
        /// <summary>
        /// Returns three counts read from one row: unreminded notes due exactly on pDate, overdue
        /// notes with no employee group, and overdue group notes. Overdue means due before pDate
        /// and not yet reminded. When the row is read the list always holds three entries in that
        /// fixed order.
        /// </summary>
        public static List<EmployeeTasksStruct> GetEmployeeTaskNotesSummary(DateTime pDate) {
            List<EmployeeTasksStruct> o_List = new List<EmployeeTasksStruct>();
            EmployeeTasksStruct o_Data;
            int i_Already = 0;
            string s_NewTasksToday = "New tasks today";
            string s_OverdueTasks = "No. of overdue tasks";
            string s_OverdueGroupTasks = "No. of overdue group tasks";

            try {
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    // New tasks match the date with equality, so only notes whose DueDate is
                    // exactly midnight of pDate count.
                    string sql = "SELECT (SELECT COUNT(NoteID) FROM SdNotes WHERE SdNotes.DueDate = @Date" +
                                                                                 " AND Reminded = " + SBase.Utils.SQLBoolean(false) + ")" +
                                 " AS NewTasksToday," +
                                 "(SELECT COUNT(NoteID) FROM SdNotes WHERE SdNotes.DueDate < @Date AND EmployeeGroupID IS NULL AND Reminded = " + SBase.Utils.SQLBoolean(false) + ") AS OverdueTasks," +
                                 "(SELECT COUNT(NoteID) FROM SdNotes WHERE SdNotes.DueDate < @Date AND EmployeeGroupID IS NOT NULL AND Reminded = " + SBase.Utils.SQLBoolean(false) + ") AS OverdueGroupTasks";

                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn)) {
                        // The time part is dropped so the equality and less-than tests compare
                        // against midnight.
                        cmd.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDate.Date;
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            if (rdr.Read()) {
                                i_Already = SBase.Utils.SQLGetId(rdr, 0);
                                // Values at or below zero are stored as 0.
                                i_Already = (i_Already <= 0 ? 0 : i_Already);
                                o_Data = new EmployeeTasksStruct() {
                                    Name = s_NewTasksToday,
                                    Total = i_Already,
                                    TypeID = (int)Enums.NoteEntityStatusTypes.New
                                };
                                o_List.Add(o_Data);

                                i_Already = SBase.Utils.SQLGetId(rdr, 1);
                                i_Already = (i_Already <= 0 ? 0 : i_Already);
                                o_Data = new EmployeeTasksStruct() {
                                    Name = s_OverdueTasks,
                                    Total = i_Already,
                                    TypeID = (int)Enums.NoteEntityStatusTypes.OverdueSingle
                                };
                                o_List.Add(o_Data);

                                i_Already = SBase.Utils.SQLGetId(rdr, 2);
                                i_Already = (i_Already <= 0 ? 0 : i_Already);
                                o_Data = new EmployeeTasksStruct() {
                                    Name = s_OverdueGroupTasks,
                                    Total = i_Already,
                                    TypeID = (int)Enums.NoteEntityStatusTypes.OverdueGroup
                                };
                                o_List.Add(o_Data);
                            }
                        }
                    }
                }
            } catch (Exception e) {
                // The failure is logged before it is rethrown wrapped.
                SBase.Utils.WriteLog(e,SBase.Utils.LogType.Error);
                throw new Exception("BelraBex.Dashboard : Could not GetEmployeeTaskNotesSummary...",e);
            }

            return o_List;
        }

        /// <summary>
        /// New loads a user's notes for the date with LoadAllNotes; every other type loads overdue
        /// notes with LoadAllOverdue. OverdueSingle then keeps notes with EmployeeGroupID at or
        /// below 0, and OverdueGroup keeps those above 0. Complete is left at its default. The
        /// creator's name is looked up once per note.
        /// </summary>
        public static List<EmployeeTaskNotesModel> EmployeeTaskNotes(int pUserID,Enums.NoteEntityStatusTypes pTypeID,DateTime pDate) {
            List<SdlNote> o_Notes = new List<SdlNote>();
            List<EmployeeTaskNotesModel> l_Data = new List<EmployeeTaskNotesModel>();
            try {
                if (pTypeID == Enums.NoteEntityStatusTypes.New) {
                    o_Notes = SdlNote.LoadAllNotes(pUserID,pDate);
                } else {
                    o_Notes = SdlNote.LoadAllOverdue(pUserID,pDate);
                }
                // Other types, including New, keep the loaded list as it is.
                switch (pTypeID) {
                    case Enums.NoteEntityStatusTypes.OverdueSingle:
                        o_Notes = o_Notes.Where(n => n.EmployeeGroupID <= 0).ToList();
                        break;
                    case Enums.NoteEntityStatusTypes.OverdueGroup:
                        o_Notes = o_Notes.Where(n => n.EmployeeGroupID > 0).ToList();
                        break;
                }
                foreach (SdlNote o_Note in o_Notes) {
                    EmployeeTaskNotesModel o_Data = new EmployeeTaskNotesModel();
                    o_Data.Description = o_Note.Description;
                    o_Data.NoteID = o_Note.NoteID;
                    o_Data.IsReminded = o_Note.IsReminded;
                    o_Data.NoteEntityID = o_Note.NoteEntityID;
                    o_Data.NoteEntityText = o_Note.EntityText;
                    o_Data.UserID = o_Note.UserID;
                    o_Data.UserCreatedID = o_Note.UserCreatedID;
                    o_Data.EmployeeGroupID = o_Note.EmployeeGroupID;
                    o_Data.DueDate = o_Note.DueDate;
                    o_Data.FirstName = o_Note.FirstName;
                    o_Data.LastName = o_Note.Lastname;
                    // One lookup per note, so a long list makes one call for every note.
                    o_Data.CreatedByName = SdlUsers.getUserFirstLastName(o_Note.UserCreatedID);
                    l_Data.Add(o_Data);
                }
            } catch (Exception ex) {
                throw new Exception("BelraBex.Dashboard : Could not load the notes out of the database...",ex);
            }

            return l_Data;
        }

        /// <summary>
        /// Returns what SdlNote.MarkCompleted returns for the given IDs.
        /// </summary>
        public static bool CompleteEmployeeTaskNotes(List<int> pNoteIDs,int pActiveUserID) {
            return SdlNote.MarkCompleted(pNoteIDs);
        }

        /// <summary>
        /// Builds combo entries from cached accommodation product types in cache order. When
        /// pOnlyActive is false inactive types are included too.
        /// </summary>
        public static List<Structs.ComboStruct> GetRoomTypesSelection(bool pOnlyActive) {
            List<Structs.ComboStruct> o_List = new List<Structs.ComboStruct>();
            Structs.ComboStruct o_Data;
            foreach (SdhProductType o_PT in SdlCache.ProductTypes) {
                if (o_PT.ProductTypeType == Enums.ProductTypeTypes.IsAccommodation) {
                    if (!pOnlyActive || o_PT.IsActive) {
                        o_Data = new Structs.ComboStruct();
                        o_Data.ID = o_PT.ProductTypeID;
                        o_Data.Text = o_PT.Name;
                        o_List.Add(o_Data);
                    }
                }
            }
            return o_List;
        }

        #endregion Employee Tasks/Notes


        #region Graphing

        /// <summary>
        /// Chart colors for the payment groups; getPaymentTypeColor passes them through
        /// ColorTranslator.ToHtml, which gives "#RRGGBB" text for colors made with FromArgb.
        /// </summary>
        public static class Colors {
            public static Color Cash = Color.FromArgb(255,206,86);
            public static Color CreditCard = Color.FromArgb(54,162,235);
            public static Color BankTransfers = Color.FromArgb(38,201,1);
            public static Color Other = Color.FromArgb(255,0,13);
        }

        #endregion Graphing


        #region BookingAnalysis

        /// <summary>
        /// Booking analysis queries grouped by reservation type, referral, reason or booked-by
        /// account, with per-day counts and per-reservation details.
        /// </summary>
        public class BookingAnalysis {

            /// <summary>
            /// Reservations in house on one date.
            /// </summary>
            public struct BookingAnalysisCount {
                public DateTime Date { get; set; }
                public int Reservations { get; set; }
            }

            /// <summary>
            /// One group of the analysis, with its accommodation and conference sums and its
            /// reservation count.
            /// </summary>
            public struct BookingAnalysisModel {
                public BookingAnalysisType BookingAnalysisType { get; set; }
                public decimal AccomValue { get; set; }
                public decimal OtherSales { get; set; }
                public int Count { get; set; }
            }

            /// <summary>
            /// ID is the grouping key from the joined table, and TypeID says which grouping
            /// produced it.
            /// </summary>
            public struct BookingAnalysisType {
                public int ID { get; set; }
                /// <summary>
                /// 0=All Types, 1=By Type, 2= By Referral, 3=By Reason, 4=By Booked By
                /// </summary>
                public int TypeID { get; set; }
                public string Name { get; set; }
            }

            public struct ReservationDetails {
                public int Folio { get; set; }
                public int RoomCode { get; set; }
                public DateTime ArrivalDate { get; set; }
                public DateTime DepartureDate { get; set; }
                public string GuestName { get; set; }
                public string CompanyName { get; set; }
                public decimal AccomValue { get; set; }
                public decimal OtherSales { get; set; }
            }

            /// <summary>
            /// Values match the TypeID numbers used by GetReservationDetails and
            /// GetBookingAnalysis.
            /// </summary>
            public enum BookingAnalysisTypes {
                All = 0,
                ByType = 1,
                ByReferal = 2,
                ByReason = 3,
                ByBookedBy = 4
            }

            private static string getResWhereStr(string pTableAlias = "SdReservations") {
                return pTableAlias + ".IsActive = " + SBase.Utils.SQLBoolean(true) +
                       " AND " + pTableAlias + ".NoShow = " + SBase.Utils.SQLBoolean(false) +
                       " AND " + pTableAlias + ".TempStorage = " + SBase.Utils.SQLBoolean(false) +
                       " AND " + pTableAlias + ".ReservationStatusID<>" + ((int)Enums.ReservationStatus.Blocked).ToString() +
                       " AND R.DateArrival <= @DateDepart" + " AND R.DateDepart > @DateArrival";
            }

            /// <summary>
            /// A T-SQL WHILE loop emits one row per day with the number of accommodation
            /// reservations in house that night, meaning arrived by the day and departing after it.
            /// Each day is its own result set, read with NextResult.
            /// </summary>
            public static List<BookingAnalysisCount> GetBookingAnalysisCount(DateTime pStartDate,DateTime pEndDate) {
                BookingAnalysisCount bac;
                List<BookingAnalysisCount> results = new List<BookingAnalysisCount>();
                try {
                    using (SqlConnection conn = SBase.Utils.newConnection()) {
                        // @DateArrival is advanced inside the batch, so one command produces every
                        // day of the range.
                        string sql = "WHILE(@DateArrival <= @DateDepart)" +
                                     " BEGIN" +
                                     " SELECT @DateArrival, COUNT(R.ReservationID) FROM SdReservations AS R (NOLOCK) WHERE" +
                                     " (SELECT PT.ProductTypeType FROM SdlProductTypes PT WHERE PT.ProductTypeID=(SELECT P.ProductTypeID FROM SdlProducts P WHERE P.ProductID=R.ProductID))=" + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() + " AND R.IsActive = " + SBase.Utils.SQLBoolean(true) +
                                     " AND R.NoShow = " + SBase.Utils.SQLBoolean(false) +
                                     " AND R.TempStorage = " + SBase.Utils.SQLBoolean(false) +
                                     " AND R.ReservationStatusID<>" + ((int)Enums.ReservationStatus.Blocked).ToString() +
                                     " AND R.DateArrival <= @DateArrival" + " AND R.DateDepart > @DateArrival" +
                                     " SET @DateArrival = DATEADD(DAY, 1, @DateArrival)" +
                                     " END";
                        conn.Open();
                        using (SqlCommand cmd = new SqlCommand(sql, conn)) {
                            cmd.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = pStartDate.Date;
                            // The end goes through ToEndOfDay so the last day passes the <= test
                            // in the loop condition.
                            cmd.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();

                            using (SqlDataReader rdr = cmd.ExecuteReader()) {
                                if (rdr != null) {
                                    // The first set is read before NextResult, as in the other
                                    // loop queries.
                                    if (rdr.Read()) {
                                        bac = new BookingAnalysisCount();
                                        bac.Date = SBase.Utils.SQLGetDateTime(rdr, 0);
                                        bac.Reservations = (rdr.IsDBNull(1) ? 0 : rdr.GetInt32(1));
                                        results.Add(bac);
                                    }
                                    while (rdr.NextResult()) {
                                        if (rdr.Read()) {
                                            bac = new BookingAnalysisCount();
                                            bac.Date = SBase.Utils.SQLGetDateTime(rdr, 0);
                                            bac.Reservations = (rdr.IsDBNull(1) ? 0 : rdr.GetInt32(1));
                                            results.Add(bac);
                                        }
                                    }
                                }
                            }

                        }
                    }

                } catch (Exception ex) {
                    throw new Exception("Reservations Count Error", ex);
                }
                return results;
            }

            /// <summary>
            /// Maps type 1 to 4 to the column, joined table and key used for grouping; any other
            /// type returns null rather than an empty list.
            /// </summary>
            public static List<BookingAnalysisModel> GetBookingAnalysis(int pTypeID, DateTime pStartDate, DateTime pEndDate) {

                switch (pTypeID) {
                    case 1: return getBookingAnalysis(BookingAnalysisTypes.ByType, pStartDate, pEndDate, "RT.Code", "SdlReservationTypes AS RT", "ReservationTypeID", "RT.ReservationTypeID");
                    case 2: return getBookingAnalysis(BookingAnalysisTypes.ByReferal, pStartDate, pEndDate, "RF.Name", "SdlReferals AS RF", "ReferalID", "RF.ReferalID");
                    case 3: return getBookingAnalysis(BookingAnalysisTypes.ByReason, pStartDate, pEndDate, "RR.Description", "SdlReservationReasons AS RR", "ReservationReasonID", "RR.ReservationReasonID");
                    case 4: return getBookingAnalysis(BookingAnalysisTypes.ByBookedBy, pStartDate, pEndDate, "A.Name", "SdAccounts AS A", "Other_AccountID", "A.AccountID");
                    default: return null;
                }
            }

            /// <summary>
            /// Returns the five groups with the most reservations overlapping the window. The
            /// string arguments are spliced into the SQL, so they must be column and table names
            /// like those passed by GetBookingAnalysis. Each group's sums take transactions
            /// effective in the window that belong to any reservation sharing the group's key, or
            /// having a NULL key for the unspecified group, not only the reservations counted.
            /// </summary>
            private static List<BookingAnalysisModel> getBookingAnalysis(BookingAnalysisTypes pType, DateTime pStartDate, DateTime pEndDate, string pSelect, string pTableToJoin, string pOnResColumn, string pOnTableColumn) {
                BookingAnalysisModel bam;
                List<BookingAnalysisModel> results = new List<BookingAnalysisModel>();
                try {
                    using (SqlConnection conn = SBase.Utils.newConnection()) {
                        // When the LEFT JOIN finds no row the name shows as "< Unspecified >".
                        string sql = "SELECT TOP 5 " + pOnTableColumn + ", ISNULL(" + pSelect + ", '< Unspecified >')," +
                                     "(SELECT ISNULL(SUM(T.Amount), 0)" +
                                     " FROM SdTransactions AS T (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON T.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID AND T.Cancel_TransactionID IS NULL AND T.ProductID IS NOT NULL" +
                                     " AND T.DateEffective >= @DateArrival AND T.DateEffective <= @DateDepart" +
                                     " AND SdlProductTypes.ProductTypeType <> " + ((int)Enums.ProductTypeTypes.IsConference).ToString() +
                                     " AND ((R." + pOnResColumn + " IS NOT NULL AND T.ReservationID IN (SELECT ReservationID FROM SdReservations RES (NOLOCK) WHERE RES." + pOnResColumn + "=R." + pOnResColumn + "))" +
                                     " OR (R." + pOnResColumn + " IS NULL AND T.ReservationID IN (SELECT ReservationID FROM SdReservations RES (NOLOCK) WHERE RES." + pOnResColumn + " IS NULL)))" +
                                     ") AS Accom," +
                                     "(SELECT ISNULL(SUM(T.Amount), 0)" +
                                     " FROM SdTransactions AS T (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON T.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID AND T.Cancel_TransactionID IS NULL AND T.ProductID IS NOT NULL" +
                                     " AND T.DateEffective >= @DateArrival AND T.DateEffective <= @DateDepart" +
                                     " AND SdlProductTypes.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() +
                                     " AND ((R." + pOnResColumn + " IS NOT NULL AND T.ReservationID IN (SELECT ReservationID FROM SdReservations RES (NOLOCK) WHERE RES." + pOnResColumn + "=R." + pOnResColumn + "))" +
                                     " OR (R." + pOnResColumn + " IS NULL AND T.ReservationID IN (SELECT ReservationID FROM SdReservations RES (NOLOCK) WHERE RES." + pOnResColumn + " IS NULL)))" +
                                     ") AS Other," +
                                     "COUNT(R.ReservationID) AS ResCount" +
                                     " FROM SdReservations AS R (NOLOCK) LEFT JOIN " + pTableToJoin + " (NOLOCK) ON R." + pOnResColumn + "=" + pOnTableColumn +
                                     " WHERE " + getResWhereStr("R") +
                                     " GROUP BY R." + pOnResColumn + ", " + pOnTableColumn + ", " + pSelect +
                                     " ORDER BY ResCount DESC";
                        // Reservations are grouped by their key and the joined name, then ordered
                        // by count, largest first.
                        conn.Open();
                        using (SqlCommand cmd = new SqlCommand(sql, conn)) {
                            cmd.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = pStartDate.Date;
                            cmd.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();
                            using (SqlDataReader rdr = cmd.ExecuteReader()) {
                                if (rdr != null) {
                                    // BookingAnalysisType is a struct, so assigning it to each
                                    // model copies it, and changing bat for the next row leaves
                                    // earlier entries as they were.
                                    BookingAnalysisType bat = new BookingAnalysisType();
                                    bat.TypeID = (int)pType;
                                    while (rdr.Read()) {
                                        bat.ID = SBase.Utils.SQLGetId(rdr, 0);
                                        bat.Name = SBase.Utils.SQLGetString(rdr, 1);
                                        bam = new BookingAnalysisModel();
                                        bam.BookingAnalysisType = bat;
                                        bam.AccomValue = SBase.Utils.SQLGetDecimal(rdr, 2);
                                        bam.OtherSales = SBase.Utils.SQLGetDecimal(rdr, 3);
                                        bam.Count = SBase.Utils.SQLGetId(rdr, 4);
                                        results.Add(bam);
                                    }
                                }
                            }
                        }
                    }
                } catch (Exception ex) {
                    throw ex;
                }
                return results;
            }

            /// <summary>
            /// Lists reservations overlapping the window, ordered by arrival, with accommodation
            /// and conference sums for each reservation. pTypeID picks an extra filter on the
            /// reservation's key: types 1 and 2 with a negative ID return an empty list, and types
            /// 3 and 4 with an ID of zero or less select reservations whose key is NULL. Type 0 and
            /// unknown types add no filter.
            /// </summary>
            public static List<ReservationDetails> GetReservationDetails(DateTime pStartDate, DateTime pEndDate, int pTypeID, int pID) {
                List<ReservationDetails> results = new List<ReservationDetails>();
                string sql = string.Empty;
                string where = string.Empty;
                switch (pTypeID) {
                    case 0: //All
                        where = "";
                        break;
                    case 1: //By Type
                        // A negative ID stops the lookup before any query runs.
                        if (pID < 0) { return results; }
                        where = " AND R.ReservationTypeID = " + pID.ToString();
                        break;
                    case 2: //By Referal
                        if (pID < 0) { return results; }
                        where = " AND R.ReferalID = " + pID.ToString();
                        break;
                    case 3: //By Reason
                        where = " AND R.ReservationReasonID " + (pID > 0 ? "=" + pID.ToString() : "IS NULL");
                        break;
                    case 4: //By Booked By
                        where = " AND R.Other_AccountID " + (pID > 0 ? "=" + pID.ToString() : "IS NULL");
                        break;
                }
                try {
                    using (SqlConnection conn = SBase.Utils.newConnection()) {
                        // The guest name joins first and last name with NULL parts made empty; the
                        // booked-by name comes from the other account.
                        sql = "SELECT R.ReservationID,R.ProductID,R.DateArrival,R.DateDepart,(ISNULL(C.Firstname, '') + ' ' + ISNULL(C.Lastname, '')),(SELECT Name FROM SdAccounts WHERE AccountID = R.Other_AccountID)";
                        // Accommodation here means every product type other than conference.
                        sql += " ,(SELECT ISNULL(SUM(T.Amount), 0)" +
                               " FROM SdTransactions AS T (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON T.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID AND SdlProductTypes.ProductTypeType <> " + ((int)Enums.ProductTypeTypes.IsConference).ToString() +
                               " AND T.Cancel_TransactionID IS NULL AND T.ProductID IS NOT NULL" +
                               " AND T.DateEffective >= @DateArrival AND T.DateEffective <= @DateDepart AND T.ReservationID=R.ReservationID)";
                        sql += " ,(SELECT ISNULL(SUM(T.Amount), 0)" +
                               " FROM SdTransactions AS T (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON T.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID AND SdlProductTypes.ProductTypeType = " + ((int)Enums.ProductTypeTypes.IsConference).ToString() +
                               " AND T.Cancel_TransactionID IS NULL AND T.ProductID IS NOT NULL" +
                               " AND T.DateEffective >= @DateArrival AND T.DateEffective <= @DateDepart AND T.ReservationID=R.ReservationID)";
                        // getResWhereStr expects alias R, which is the alias used here.
                        sql += " FROM SdReservations R INNER JOIN SdContacts C ON C.ContactID = R.ContactID WHERE " + getResWhereStr("R") +
                               where +
                               " ORDER BY R.DateArrival ASC";
                        conn.Open();
                        using (SqlCommand cmd = new SqlCommand(sql, conn)) {
                            cmd.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = pStartDate.Date;
                            cmd.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();

                            using (SqlDataReader rdr = cmd.ExecuteReader()) {
                                while (rdr.Read()) {
                                    ReservationDetails rd;
                                    rd = new ReservationDetails();
                                    rd.Folio = SBase.Utils.SQLGetId(rdr, 0);
                                    // RoomCode holds the reservation's ProductID.
                                    rd.RoomCode = SBase.Utils.SQLGetId(rdr, 1);
                                    rd.ArrivalDate = SBase.Utils.SQLGetDateTime(rdr, 2);
                                    rd.DepartureDate = SBase.Utils.SQLGetDateTime(rdr, 3);
                                    rd.GuestName = SBase.Utils.SQLGetString(rdr, 4);
                                    // An empty booked-by name is shown as "Guest".
                                    rd.CompanyName = SBase.Utils.SQLGetString(rdr, 5) == "" ? "Guest" : SBase.Utils.SQLGetString(rdr, 5);
                                    rd.AccomValue = SBase.Utils.SQLGetDecimal(rdr, 6);
                                    rd.OtherSales = SBase.Utils.SQLGetDecimal(rdr, 7);
                                    results.Add(rd);
                                }
                            }
                        }
                    }
                } catch (Exception ex) {
                    throw new Exception("BelraBex.Dashboard : Error in DashboardItems table, could not GetReservationsDetails...", ex);
                }

                return results;
            }
        }

        #endregion BookingAnalysis


        #region CashFlow

        /// <summary>
        /// Cash flow figures: totals per payment type for charts, and the payments behind one
        /// total.
        /// </summary>
        public class CashFlow {
            /// <summary>
            /// One payment. IsDeposit is true when its effective date is a later day than its bank
            /// date.
            /// </summary>
            public struct Payment {
                public int TransactionID;
                public int PaymentTypeID;
                public int ReservationID;
                public int GuestContactID;
                public string GuestName;
                public int CompanyAccountID;
                public string CompanyName;
                public decimal Amount;
                public bool IsDeposit;
            }
            /// <summary>
            /// One chart slice: a payment type, its name, its total and an HTML color.
            /// </summary>
            public struct SummaryData {
                public int PaymentTypeID;
                public string PaymentName;
                public decimal Total;
                public string Color;
            }

            private static string getPaymentWhereStr(string pPaymentTypeStr,int pDayEndID) {
                string str = " WITH (NOLOCK) WHERE VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + " AND PaymentTypeID IS NOT NULL " + pPaymentTypeStr;
                if (pDayEndID > 0) {
                    str += " AND SalesReconID=" + pDayEndID.ToString();
                } else {
                    str += " AND Cancel_TransactionID IS NULL AND (DateCreated >= @StartDate AND DateCreated <= @EndDate)";
                }
                return str;
            }
            /// <summary>
            /// One statement summing payments per type with the type's name; GROUP BY gives one row
            /// per type present and none when no payments match.
            /// </summary>
            private static string getPaymentAmountSQL(string pPaymentTypeStr,int pDayEndID) {
                string str = " SELECT PaymentTypeID" +
                             " ,ISNULL(SUM(Amount), 0)" +
                             " ,(SELECT Name FROM SdlPaymentTypes WHERE PaymentTypeID=SdTransactions.PaymentTypeID) FROM SdTransactions"
                             + getPaymentWhereStr(pPaymentTypeStr,pDayEndID) +
                             " GROUP BY PaymentTypeID ";

                return str;
            }
            /// <summary>
            /// The first batch holds three statements for cash, card and bank transfer, each giving
            /// an entry when it has rows. A second query groups all other types and adds them into
            /// one "Other" entry with PaymentTypeID -1, only when any such row exists. There is no
            /// try here, so database errors reach the caller unwrapped.
            /// </summary>
            public static List<SummaryData> GetCashFlowSummary(int pDayEndID,DateTime pStartDate,DateTime pEndDate) {
                List<SummaryData> payments = new List<SummaryData>();
                string sql = string.Empty;
                sql += getPaymentAmountSQL("AND PaymentTypeID=" + ((int)Enums.PaymentTypes.Cash).ToString(),pDayEndID);
                sql += getPaymentAmountSQL("AND PaymentTypeID=" + ((int)Enums.PaymentTypes.CreditCard).ToString(),pDayEndID);
                sql += getPaymentAmountSQL("AND PaymentTypeID=" + ((int)Enums.PaymentTypes.BankTransfer).ToString(),pDayEndID);

                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                        cmd.Parameters.Add("@StartDate",SqlDbType.DateTime).Value = pStartDate.Date;
                        cmd.Parameters.Add("@EndDate",SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            // do-while reads every result set, including empty ones, until
                            // NextResult returns false.
                            do {
                                while (rdr.Read()) {
                                    int i_TypeID = SBase.Utils.SQLGetId(rdr,0);
                                    SummaryData o_Payment = new SummaryData() {
                                        PaymentTypeID = i_TypeID,
                                        Total = SBase.Utils.SQLGetDecimal(rdr,1),
                                        PaymentName = SBase.Utils.SQLGetString(rdr,2),
                                        Color = getPaymentTypeColor(i_TypeID)
                                    };
                                    payments.Add(o_Payment);
                                }
                            } while (rdr.NextResult());
                        }
                    }
                }

                // Excludes exactly the three types queried above, so no payment is counted twice.
                sql = getPaymentAmountSQL(" AND PaymentTypeID<>" + ((int)Enums.PaymentTypes.Cash).ToString() +
                                          " AND PaymentTypeID<>" + ((int)Enums.PaymentTypes.CreditCard).ToString() +
                                          " AND PaymentTypeID<>" + ((int)Enums.PaymentTypes.BankTransfer).ToString(),pDayEndID);
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                        cmd.Parameters.Add("@StartDate",SqlDbType.DateTime).Value = pStartDate.Date;
                        cmd.Parameters.Add("@EndDate",SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            bool b_HasResult = false;
                            // -1 is not one of the three types, so the color lookup returns the
                            // Other color.
                            SummaryData smd = new SummaryData() { PaymentTypeID = -1, Total = new decimal(), PaymentName = "Other", Color = getPaymentTypeColor(-1) };
                            do {
                                while (rdr.Read()) {
                                    // Marks that at least one other type had payments, which
                                    // decides whether the Other slice is added.
                                    b_HasResult = true;
                                    smd.Total += SBase.Utils.SQLGetDecimal(rdr,1);
                                }
                            } while (rdr.NextResult());
                            if (b_HasResult) { payments.Add(smd); }
                        }
                    }
                }

                return payments;
            }
            /// <summary>
            /// Cash, card and bank transfer get their own colors; every other ID, including -1,
            /// gets the Other color.
            /// </summary>
            private static string getPaymentTypeColor(int pPaymentTypeID) {
                string color = ColorTranslator.ToHtml(Colors.Other);
                switch (pPaymentTypeID) {
                    case (int)Enums.PaymentTypes.Cash:
                        color = ColorTranslator.ToHtml(Colors.Cash);
                        break;
                    case (int)Enums.PaymentTypes.CreditCard:
                        color = ColorTranslator.ToHtml(Colors.CreditCard);
                        break;
                    case (int)Enums.PaymentTypes.BankTransfer:
                        color = ColorTranslator.ToHtml(Colors.BankTransfers);
                        break;
                    default:
                        color = ColorTranslator.ToHtml(Colors.Other);
                        break;
                }

                return color;
            }

            /// <summary>
            /// Builds one statement listing payments with contact and account names. Missing names
            /// read "Unknown", and an account without a company name gets a trailing space.
            /// </summary>
            private static string getPaymentDetailsSQL(string pPaymentTypeStr,int pDayEndID) {
                string str = " SELECT TransactionID" +
                             " ,PaymentTypeID" +
                             " ,ReservationID" +
                             " ,ContactID" +
                             " ,(SELECT ISNULL(Firstname, 'Unknown') + ' ' + ISNULL(Lastname, 'Unknown') FROM SdContacts WHERE ContactID=SdTransactions.ContactID) AS ContactName" +
                             " ,AccountID" +
                             " ,(SELECT ISNULL(Name, 'Unknown') + ' ' + ISNULL(CompanyName, '') FROM SdAccounts WHERE AccountID=SdTransactions.AccountID) AS AccountName" +
                             " ,Amount" +
                             " ,CAST((CASE WHEN DATEADD(dd, DATEDIFF(dd, 0, DateEffective), 0) > DATEADD(dd, DATEDIFF(dd, 0, BankDate), 0) THEN 1 ELSE 0 END) AS BIT) AS IsDeposit"
                             + " FROM SdTransactions"
                             + getPaymentWhereStr(pPaymentTypeStr,pDayEndID) +
                             " ";

                return str;
            }
            /// <summary>
            /// The three known payment types select their own rows; any other value, such as -1
            /// from the Other slice, selects every payment not of those three types. Rows with
            /// neither a contact nor an account are named "Casual Sale". There is no try here, so
            /// errors reach the caller unwrapped.
            /// </summary>
            public static List<Payment> GetCashFlowDetails(int pDayEndID,int pPaymentTypeID,DateTime pStartDate,DateTime pEndDate) {
                string sql = string.Empty;
                Payment pmt;
                List<Payment> results = new List<Payment>();
                switch (pPaymentTypeID) {
                    case (int)Enums.PaymentTypes.Cash:
                        sql += getPaymentDetailsSQL("AND PaymentTypeID=" + ((int)Enums.PaymentTypes.Cash).ToString(),pDayEndID);
                        break;
                    case (int)Enums.PaymentTypes.CreditCard:
                        sql += getPaymentDetailsSQL("AND PaymentTypeID=" + ((int)Enums.PaymentTypes.CreditCard).ToString(),pDayEndID);
                        break;
                    case (int)Enums.PaymentTypes.BankTransfer:
                        sql += getPaymentDetailsSQL("AND PaymentTypeID=" + ((int)Enums.PaymentTypes.BankTransfer).ToString(),pDayEndID);
                        break;
                    default:
                        sql += getPaymentDetailsSQL(" AND PaymentTypeID<>" + ((int)Enums.PaymentTypes.Cash).ToString() +
                                                " AND PaymentTypeID<>" + ((int)Enums.PaymentTypes.CreditCard).ToString() +
                                                " AND PaymentTypeID<>" + ((int)Enums.PaymentTypes.BankTransfer).ToString(),pDayEndID);
                        break;
                }
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql,conn)) {
                        cmd.Parameters.Add("@StartDate",SqlDbType.DateTime).Value = pStartDate.Date;
                        cmd.Parameters.Add("@EndDate",SqlDbType.DateTime).Value = pEndDate.ToEndOfDay();
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            while (rdr.Read()) {
                                pmt = new Payment();
                                pmt.TransactionID = SBase.Utils.SQLGetId(rdr,0);
                                pmt.PaymentTypeID = SBase.Utils.SQLGetId(rdr,1);
                                pmt.ReservationID = SBase.Utils.SQLGetId(rdr,2);
                                pmt.GuestContactID = SBase.Utils.SQLGetId(rdr,3);
                                pmt.GuestName = SBase.Utils.SQLGetString(rdr,4);
                                pmt.CompanyAccountID = SBase.Utils.SQLGetId(rdr,5);
                                pmt.CompanyName = SBase.Utils.SQLGetString(rdr,6);
                                pmt.Amount = SBase.Utils.SQLGetDecimal(rdr,7);
                                pmt.IsDeposit = SBase.Utils.SQLGetBoolean(rdr,8);
                                // A zero or negative ID from SQLGetId counts as no contact or no
                                // account.
                                if (pmt.GuestContactID <= 0 && pmt.CompanyAccountID <= 0) {
                                    pmt.GuestName = "Casual Sale";
                                }
                                results.Add(pmt);
                            }
                        }
                    }
                }

                return results;
            }
        }

        #endregion CashFlow


        #region DayEndPicker

        /// <summary>
        /// Day end choices for the dashboard.
        /// </summary>
        public class DayEndPicker {
            public struct DayEndInfo {
                public int DayEndID;
                public DateTime Date;
            }

            /// <summary>
            /// Gets the most recent day ends, if any day end was done within the last week
            /// </summary>
            /// <returns>The day end IDs and dates</returns>
            public static List<DayEndInfo> GetDashboardDayEnds() {
                // When SdSalesRecon has a row dated within seven day boundaries of the server's
                // GETDATE, up to fifteen day ends are returned, newest SalesReconID first, older
                // ones included. Otherwise SELECT NULL returns one NULL row, which the ID check
                // drops, giving an empty list.
                List<DayEndInfo> results = new List<DayEndInfo>();
                string strSQL = string.Empty;
                int id = 0;
                strSQL += "IF ((SELECT COUNT(SalesReconID) FROM SdSalesRecon WHERE (DATEDIFF(DAY, SalesReconDate, GETDATE()) <= 7)) > 0)" +
                            " BEGIN" +
                            " SELECT TOP 15 SalesReconID, SalesReconDate FROM SdSalesRecon ORDER BY SalesReconID DESC" +
                            " END" +
                            " ELSE SELECT NULL";
                DateTime recDate;
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(strSQL, conn)) {
                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            while (rdr.Read()) {
                                id = SBase.Utils.SQLGetId(rdr, 0);
                                // Skips the NULL row of the ELSE branch and any row whose ID reads
                                // as zero or less.
                                if (id > 0) {
                                    recDate = SBase.Utils.SQLGetDateTime(rdr, 1);
                                    results.Add(new DayEndInfo() { DayEndID = id, Date = recDate });
                                }
                            }
                        }
                    }
                }

                return results;
            }
        }

        #endregion DayEndPicker


        #region DashStats
        /// <summary>
        /// Headline figures with a percentage change against the previous period of equal length,
        /// all worked out in the constructor. With pIsGeneral true it fills CheckIn and
        /// ManagementAlerts; otherwise TotalRevenue and MoneyRecieved. Fields not filled stay at
        /// zero.
        /// </summary>
        public class DashStats {
            /// <summary>
            /// Value is the current figure and Percentage its change from the previous one.
            /// </summary>
            public struct DailyStatsItem {
                public decimal Value;
                public decimal Percentage;
            }

            public DailyStatsItem TotalRevenue { get; set; }
            public DailyStatsItem MoneyRecieved { get; set; }
            public DailyStatsItem CheckIn { get; set; }
            public DailyStatsItem ManagementAlerts { get; set; }

            /// <summary>
            /// Shared parameter list passed to every stat query; each query uses only the names it
            /// mentions.
            /// </summary>
            private List<Structs.DBParam> DBParameters { get; set; }
            private DateTime StartDate { get; set; }
            private DateTime EndDate { get; set; }
            /// <summary>
            /// Steps back by the range's whole days plus one. Start on day 10 at midnight and end
            /// on day 16 gives 6 days, so the previous start is day 3.
            /// </summary>
            private DateTime PreviousStartDate {
                get {
                    DateTime dt = StartDate;
                    return dt.AddDays(-((EndDate - StartDate).Days + 1));

                }
            }
            /// <summary>
            /// One tick before the current start, which puts the previous end on the last instant
            /// of the day before.
            /// </summary>
            private DateTime PreviousEndDate {
                get {
                    DateTime dt = StartDate;
                    dt = dt.Date;
                    return dt.AddTicks(-1);
                }
            }

            public DashStats(int pDayEndID, DateTime pStartDate, DateTime pEndDate, bool pIsGeneral) {
                this.StartDate = pStartDate.Date;
                // Start and end must be set before the previous-period properties are read, since
                // those are worked out from them.
                this.EndDate = pEndDate.ToEndOfDay();

                TotalRevenue = new DailyStatsItem() { Value = 0, Percentage = 0 };
                MoneyRecieved = new DailyStatsItem() { Value = 0, Percentage = 0 };
                CheckIn = new DailyStatsItem() { Value = 0, Percentage = 0 };
                ManagementAlerts = new DailyStatsItem() { Value = 0, Percentage = 0 };

                DBParameters = new List<Structs.DBParam>();
                DBParameters.Add(new Structs.DBParam() { Name = "@DayEndID", Value = pDayEndID, DBType = System.Data.SqlDbType.Int });
                // The previous day end is taken as the ID minus one; IDs of 1 or below reuse the
                // same ID.
                DBParameters.Add(new Structs.DBParam() { Name = "@PreviousDayEndID", Value = (pDayEndID > 1 ? pDayEndID - 1 : pDayEndID), DBType = System.Data.SqlDbType.Int });
                DBParameters.Add(new Structs.DBParam() { Name = "@StartDate", Value = StartDate, DBType = System.Data.SqlDbType.DateTime });
                DBParameters.Add(new Structs.DBParam() { Name = "@EndDate", Value = EndDate, DBType = System.Data.SqlDbType.DateTime });
                DBParameters.Add(new Structs.DBParam() { Name = "@PreviousStartDate", Value = PreviousStartDate, DBType = System.Data.SqlDbType.DateTime });
                DBParameters.Add(new Structs.DBParam() { Name = "@PreviousEndDate", Value = PreviousEndDate, DBType = System.Data.SqlDbType.DateTime });

                if (pIsGeneral) {
                    getCheckIns();
                    getManagementAlerts();
                } else {
                    // A day end ID above zero is passed on; anything else is replaced by -1, which
                    // picks the date-range queries.
                    if (pDayEndID > 0) {
                        getTotalRevenue(pDayEndID);
                        getMoneyRecieved(pDayEndID);
                    } else {
                        getTotalRevenue(-1);
                        getMoneyRecieved(-1);
                    }
                }
            }

            /// <summary>
            /// Revenue is the sum of product, levy and non-refund expense transactions, minus the
            /// sum of expense transactions whose type has ShowRefund set. Column 0 is the current
            /// period and column 1 the previous one, matched by day end IDs when one is given,
            /// otherwise by DateEffective within the two ranges, excluding cancelled transactions.
            /// </summary>
            private void getTotalRevenue(int pDayEndID) {
                string sql = string.Empty;
                if (pDayEndID > 0) {
                    sql = "SELECT ";
                    sql += "((SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE (ProductID IS NOT NULL OR LevyID IS NOT NULL OR (ExpenseTypeID IN (SELECT E.ExpenseTypeID FROM SdlExpenseTypes AS E WHERE E.ShowRefund=" + SBase.Utils.SQLBoolean(false) + "))) AND SalesReconID=@DayEndID)" +

                        " - (SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE ExpenseTypeID IN (SELECT E.ExpenseTypeID FROM SdlExpenseTypes AS E WHERE E.ShowRefund=" + SBase.Utils.SQLBoolean(true) + ") AND SalesReconID=@DayEndID)" +
                        ") AS FirstDayEnd";
                    sql += ",((SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE (ProductID IS NOT NULL OR LevyID IS NOT NULL OR (ExpenseTypeID IN (SELECT E.ExpenseTypeID FROM SdlExpenseTypes AS E WHERE E.ShowRefund=" + SBase.Utils.SQLBoolean(false) + "))) AND SalesReconID=@PreviousDayEndID)" +

                        " - (SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE ExpenseTypeID IN (SELECT E.ExpenseTypeID FROM SdlExpenseTypes AS E WHERE E.ShowRefund=" + SBase.Utils.SQLBoolean(true) + ") AND SalesReconID=@PreviousDayEndID)" +
                        ") AS PreviousDayEnd";
                } else {
                    sql = "SELECT ";
                    sql += "((SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE (ProductID IS NOT NULL OR LevyID IS NOT NULL OR (ExpenseTypeID IN (SELECT E.ExpenseTypeID FROM SdlExpenseTypes AS E WHERE E.ShowRefund=" + SBase.Utils.SQLBoolean(false) + "))) AND DateEffective >= @StartDate AND DateEffective <= @EndDate AND Cancel_TransactionID IS NULL)" +

                        " - (SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE ExpenseTypeID IN (SELECT E.ExpenseTypeID FROM SdlExpenseTypes AS E WHERE E.ShowRefund=" + SBase.Utils.SQLBoolean(true) + ") AND DateEffective >= @StartDate AND DateEffective <= @EndDate AND Cancel_TransactionID IS NULL)" +
                        ") AS First";
                    sql += ",((SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE (ProductID IS NOT NULL OR LevyID IS NOT NULL OR (ExpenseTypeID IN (SELECT E.ExpenseTypeID FROM SdlExpenseTypes AS E WHERE E.ShowRefund=" + SBase.Utils.SQLBoolean(false) + "))) AND DateEffective >= @PreviousStartDate AND DateEffective <= @PreviousEndDate AND Cancel_TransactionID IS NULL)" +

                        " - (SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE ExpenseTypeID IN (SELECT E.ExpenseTypeID FROM SdlExpenseTypes AS E WHERE E.ShowRefund=" + SBase.Utils.SQLBoolean(true) + ") AND DateEffective >= @PreviousStartDate AND DateEffective <= @PreviousEndDate AND Cancel_TransactionID IS NULL)" +
                        ") AS Previous";
                }
                TotalRevenue = getStatItem(sql, DBParameters);
            }
            /// <summary>
            /// Totals all payments, by day end or by creation date within the range. For day end 1
            /// no previous column is added, so getStatItem keeps previous at zero and a non-zero
            /// current gives 100 percent.
            /// </summary>
            private void getMoneyRecieved(int pDayEndID) {
                string sql = string.Empty;
                sql = "SELECT";
                sql += "(SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE PaymentTypeID IS NOT NULL" + (pDayEndID > 0 ? " AND SalesReconID=@DayEndID" : " AND DateCreated >= @StartDate AND DateCreated <= @EndDate AND Cancel_TransactionID IS NULL") + ") AS First";
                // Adds the previous column for date ranges and for day end IDs above 1.
                if (pDayEndID <= 0 || pDayEndID > 1) {
                    sql += ",(SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE PaymentTypeID IS NOT NULL" + (pDayEndID > 0 ? " AND SalesReconID=@PreviousDayEndID" : " AND DateCreated >= @PreviousStartDate AND DateCreated <= @PreviousEndDate AND Cancel_TransactionID IS NULL") + ") AS Previous";
                }
                MoneyRecieved = getStatItem(sql, DBParameters);
            }
            /// <summary>
            /// Counts non-Blocked accommodation arrivals in the current and previous ranges, using
            /// a strict less-than on the end bound.
            /// </summary>
            private void getCheckIns() {
                string sql = string.Empty;

                string where = " SdReservations.IsActive= " + SBase.Utils.SQLBoolean(true) +
                               " AND SdReservations.NoShow= " + SBase.Utils.SQLBoolean(false) +
                               " AND SdReservations.TempStorage=" + SBase.Utils.SQLBoolean(false) +
                               " AND (SELECT PT.ProductTypeType FROM SdlProductTypes PT WHERE PT.ProductTypeID = (SELECT P.ProductTypeID FROM SdlProducts P WHERE P.ProductID = SdReservations.ProductID))=" + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() +
                               " AND SdReservations.ReservationStatusID<>" + ((int)Enums.ReservationStatus.Blocked).ToString();
                sql = "SELECT (SELECT COUNT(ReservationID) FROM SdReservations WHERE " + where + " AND SdReservations.DateArrival >= @StartDate" +
                                                                                                 " AND SdReservations.DateArrival <  @EndDate) AS First" +
                            ",(SELECT COUNT(ReservationID) FROM SdReservations WHERE " + where + " AND SdReservations.DateArrival >= @PreviousStartDate" +
                                                                        " AND SdReservations.DateArrival <  @PreviousEndDate) AS Previous";
                CheckIn = getStatItem(sql, DBParameters);
            }

            /// <summary>
            /// Runs GetManagementAlerts for the current and previous ranges on two threads at once.
            /// Each thread is joined before its result is read, which also makes the assigned value
            /// visible here. GetManagementAlerts replaces a failed result with a default object, so
            /// GetTotal has an object to work on.
            /// </summary>
            private void getManagementAlerts() {
                ManagementAlerts maToday = null, maYesterday = null;
                Thread th1 = new Thread(() => {
                    maToday = Dashboard.GetManagementAlerts(StartDate, EndDate);
                });
                Thread th2 = new Thread(() => {
                    maYesterday = Dashboard.GetManagementAlerts(PreviousStartDate, PreviousEndDate);
                });

                th1.Start();
                th2.Start();

                th1.Join();
                int currentAlerts = maToday.GetTotal();
                th2.Join();
                int previousAlerts = maYesterday.GetTotal();

                // Value is today's total and Percentage the change from the previous period's
                // total.
                ManagementAlerts = new DailyStatsItem() { Value = currentAlerts, Percentage = this.getPercentageDifference(currentAlerts, previousAlerts) };
            }

            /// <summary>
            /// Runs one query and reads column 0 as current and, if present, column 1 as previous.
            /// Empty SQL returns a value of 0 and -100 percent without touching the database. When
            /// no row comes back the item stays at its default of zero and zero.
            /// </summary>
            private DailyStatsItem getStatItem(string pSQLStr, List<Structs.DBParam> pParameters = null) {
                DailyStatsItem dsi;
                if (string.IsNullOrEmpty(pSQLStr)) {
                    return new DailyStatsItem() { Value = 0, Percentage = -100 };
                }
                dsi = new DailyStatsItem();
                decimal current = new decimal(), previous = new decimal();
                using (SqlConnection conn = SBase.Utils.newConnection()) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(pSQLStr, conn)) {
                        if (pParameters != null) {
                            // Every shared parameter is bound; SQL Server ignores those the text
                            // never references.
                            foreach (Structs.DBParam par in pParameters) {
                                cmd.Parameters.Add(par.Name, par.DBType).Value = par.Value;
                            }
                        }

                        using (SqlDataReader rdr = cmd.ExecuteReader()) {
                            if (rdr.Read()) {
                                // NULL reads as 0, and Convert.ToDecimal accepts any numeric
                                // column type the query returns.
                                current = Convert.ToDecimal(rdr.IsDBNull(0) ? 0 : rdr.GetValue(0));
                                if (rdr.FieldCount > 1) {
                                    previous = Convert.ToDecimal(rdr.IsDBNull(1) ? 0 : rdr.GetValue(1));
                                }
                                dsi = new DailyStatsItem() { Value = current, Percentage = getPercentageDifference(current, previous) };
                            }
                        }
                    }
                }
                return dsi;
            }
            /// <summary>
            /// Percentage change from pPrevious to pCurrent, rounded to two places. Both zero gives
            /// 0, current zero gives -100 and previous zero gives 100, which avoids dividing by
            /// zero. 120 against 80 gives 50, and 60 against 80 gives -25.
            /// </summary>
            private decimal getPercentageDifference(decimal pCurrent, decimal pPrevious) {
                if (pCurrent == decimal.Zero && pPrevious == decimal.Zero) {
                    return decimal.Zero;
                } else if (pCurrent == decimal.Zero) {
                    return new decimal(-100);
                } else if (pPrevious == decimal.Zero) {
                    return new decimal(100);
                }

                // Reached only when both values are non-zero, so the division cannot fail.
                return Math.Round(((pCurrent - pPrevious) / pPrevious) * 100, 2);
            }
        }

        #endregion DashStats
    }
}
