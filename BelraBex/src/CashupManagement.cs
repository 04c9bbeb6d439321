/*
 * Reads cashup records from the SdTransactions table and shapes them for a cashup management
 * screen at three levels of detail. loadCashupUsers fills the user filter, whose "< ALL >" entry
 * is the sentinel the next two loaders compare against. loadCashUpManagement groups cashups by day
 * and collects the user IDs per day. loadPerUserCashUp takes one such day and its user list and
 * returns one row of totals per cashup number. loadDetailedCashUpManagement takes one of those
 * cashup numbers and lists its charges, expenses and payments, each followed by a section total.
 * Each query opens and disposes its own connection, so no connection state is shared between
 * calls.
 */
using SBase;
using static BelraBex.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using static BelraBex.Cashup;

namespace BelraBex
{
    public class CashupManagement
    {
        #region "Struct Search Models "
        /// <summary>
        /// One entry of the user filter list; ID -1 paired with "&lt; ALL &gt;" is the sentinel for
        /// no user filter.
        /// </summary>
        public struct SearchUserComboModel
        {
            public int ID { get; set; }
            public String Description { get; set; }
        }

        /// <summary>
        /// One day in the summary grid, built by loadCashUpManagement.
        /// </summary>
        public struct CashupManagementUsers
        {
            /// <summary>
            /// Day of the cashups, already formatted as "yyyy/MM/dd".
            /// </summary>
            public string Date { get; set; }
            /// <summary>
            /// Distinct user IDs that cashed up on this day, in the order they were first read.
            /// </summary>
            public List<int> Employees { get; set; }
            /// <summary>
            /// Number of rows read for the day as text; each row is one cashup number for one user,
            /// so this counts cashups, not distinct users.
            /// </summary>
            public string EmployeeCount { get; set; }
        }


        /// <summary>
        /// Filter settings passed to loadCashUpManagement: the selected user, the date range and
        /// the state of the application check boxes.
        /// </summary>
        public struct CashUpManagementData
        {
            public string UserDesc { get; set; }
            public int UserID { get; set; }
            public DateTime FromDate { get; set; }
            public DateTime ToDate { get; set; }
            /// <summary>
            /// The four Checked flags only filter rows when ShowAllChecked is false and all four
            /// Enabled flags are true; otherwise every row is kept whatever the Checked flags say.
            /// </summary>
            public bool ShowAllChecked { get; set; }
            public bool AccomChecked { get; set; }
            public bool ConfChecked { get; set; }
            public bool POSChecked { get; set; }
            public bool ShowAllEnabled { get; set; }
            public bool AccomEnabled { get; set; }
            public bool ConfEnabled { get; set; }
            public bool POSEnabled { get; set; }
        }

        /// <summary>
        /// One cashup row for the per-day grid; every amount is stored as text formatted "0.00" by
        /// loadPerUserCashUp.
        /// </summary>
        public struct ManagementUsersData
        {
            public string User { get; set; }
            public int CashupNumberID { get; set; }
            /// <summary>
            /// Time of day of the cashup formatted "HH:mm:ss"; the day itself is the one passed to
            /// loadPerUserCashUp.
            /// </summary>
            public string CashupDate { get; set; }
            public string Sales { get; set; }
            public string Posting { get; set; }
            public string Expenses { get; set; }
            public string Revenue { get; set; }
            public string Cash { get; set; }
            public string CreditCard { get; set; }
            public string Transfer { get; set; }
            public string OtherTotalPayment { get; set; }
            public string Payout { get; set; }
            /// <summary>
            /// Sum of the expense lines with type 19, 17, 18 or 26, under the property name as it
            /// stands.
            /// </summary>
            public string Grautities { get; set; }
            public string Balance { get; set; }
            public string EmployeeComissions { get; set; }
            public string floatReceived { get; set; }
            /// <summary>
            /// Sum of Total over the SXCashUps rows for the cashup number; Over is floatReceived
            /// minus this value.
            /// </summary>
            public string cashupTotal { get; set; }
            public string Over { get; set; }
        }

        /// <summary>
        /// One line of the detail grid; TransTypeID marks whether the line is an item or a section
        /// total, and which section it belongs to.
        /// </summary>
        public struct CashUpManagementDetailedModel
        {
            public string Product { get; set; }
            public string Description { get; set; }
            public decimal Amount { get; set; }
            public tranType TransTypeID { get; set; }
        }
        #endregion

        #region Load Search User Combobox
        /// <summary>
        /// Builds the user filter list with the "&lt; ALL &gt;" sentinel first and then one entry
        /// per active cached user, in cache order, with the display name from SdlCache.
        /// </summary>
        public static List<SearchUserComboModel> loadCashupUsers()
        {
            List<SearchUserComboModel> userList = new List<SearchUserComboModel>();
            SearchUserComboModel cashupUser;
            cashupUser = new SearchUserComboModel();
            // The other loaders compare the description text "< ALL >", not this ID, so the
            // description must stay in step with the check in those queries.
            cashupUser.ID = -1;
            cashupUser.Description = "< ALL >";
            userList.Add(cashupUser);

            // Inactive users are left out of the list, though their old cashups can still be
            // loaded with "< ALL >".
            foreach (SdlUser user in SdlCache.Users.Where(U => U.IsActive == true))
            {
                cashupUser = new SearchUserComboModel();
                cashupUser.ID = user.UserID;
                cashupUser.Description = SdlCache.UserDisplayName(user.UserID);
                userList.Add(cashupUser);
            }

            return userList;
        }

        #endregion

        #region Load Grid of Primary Cashup Management Screen

        /// <summary>
        ///     ///Load transations of all cashup users
        /// </summary>
        /// <param name="pData"></param>
        /// <returns>One entry per cashup date with the employees and the number of cashups on that date</returns>
        public static List<CashupManagementUsers> loadCashUpManagement(CashUpManagementData pData)
        {
            // Built in date order from the query; on an exception it is returned holding only the
            // days completed so far.
            List<CashupManagementUsers> cashupUsers = new List<CashupManagementUsers>();

            try
            {

                // Running state for the day being collected: EmployeeCount and _employees belong
                // to CompareCashunDate, and CompareCashunDate starts at DateTime.MinValue to mark
                // that no row has been accepted yet.
                int EmployeeCount = 0;
                System.DateTime CashedUpDate = new DateTime();
                System.DateTime CompareCashunDate = new DateTime();
                List<int> _employees = new List<int>();
                // Grouping by day, CashUpNumber and UserID gives one row per cashup per user,
                // ordered by day so rows for a day arrive together, which the change-of-day logic
                // below depends on. The AuthApps subquery supplies column 1 for the application
                // filter, and the UserID condition is added only when the description is not "<
                // ALL >".
                string Query = "SELECT CAST(datediff(d,0,DateCashedUp) as datetime),(SELECT AuthApps FROM SdUsers WHERE SdUsers.UserID=SdTransactions.UserID),UserID FROM SdTransactions" +
                                 " WHERE DateCashedUp IS NOT NULL AND DateCashedUp >= @DateStart" +
                                 " AND DateCashedUp <= @EndDate" +
                                    ((pData.UserDesc != "< ALL >") ? " AND UserID=" + SBase.Utils.SQLSetIdParm(pData.UserID) : "") +
                                 " GROUP BY CAST(datediff(d,0,DateCashedUp) as datetime), CashUpNumber, UserID ORDER BY CAST(datediff(d,0,DateCashedUp) as datetime)"; //Cashup Date should order by datecashedup
                CashupManagementUsers _cashupUser;

                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(Query, conn))
                    {
                        cmd.Parameters.Add("@DateStart", SqlDbType.DateTime).Value = pData.FromDate.Date;
                        // The upper bound is midnight after ToDate less one millisecond, so
                        // cashups made at any time on ToDate fall inside the range.
                        cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = pData.ToDate.Date.AddDays(1).AddMilliseconds(-1);
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                _cashupUser = new CashupManagementUsers();
                                // The application filter applies only in this exact combination of
                                // flags; a row is kept if the user's AuthApps has any bit whose
                                // matching box is checked.
                                if (!pData.ShowAllChecked && pData.AccomEnabled && pData.ConfEnabled && pData.POSEnabled && pData.ShowAllEnabled)
                                {
                                    int AuthApps = SBase.Utils.SQLGetId(reader, 1);
                                    bool check = false;
                                    // Each condition tests one bit of AuthApps against one check
                                    // box; with AuthApps 130 (bits 2 and 128) and only ConfChecked
                                    // set, the second test passes and the row is kept.
                                    if ((AuthApps & 2) != 0 && pData.AccomChecked)
                                    {
                                        check = true;
                                    }
                                    if ((AuthApps & 128) != 0 && pData.ConfChecked)
                                    {
                                        check = true;
                                    }
                                    if ((AuthApps & 2048) != 0 && pData.POSChecked)
                                    {
                                        check = true;
                                    }
                                    // A skipped row changes none of the running state, so a day
                                    // whose rows are all filtered out produces no entry.
                                    if (!check) { //Ignore users depend on the selected Application 
                                        continue;
                                    }
                                }
                                // Column 2 is the UserID; column 0 is the cashup day with its time
                                // cut off by the datediff cast.
                                int EmployeeID = SBase.Utils.SQLGetId(reader, 2);
                                //Compare Date Cashup Dates
                                CashedUpDate = SBase.Utils.SQLGetDateTime(reader, 0);
                                // The first accepted row and any later row on the same day only
                                // raise the count. A new day closes the previous one: rows (D1,5),
                                // (D1,7), (D2,5) give count 2 with users [5,7] for D1, and then
                                // the final block adds D2 with count 1 and users [5].
                                if (CompareCashunDate == DateTime.MinValue)
                                {
                                    CompareCashunDate = CashedUpDate;
                                    EmployeeCount++;
                                }
                                else if (CashedUpDate == CompareCashunDate)
                                {
                                    CompareCashunDate = CashedUpDate;
                                    EmployeeCount++;
                                }
                                else
                                {
                                    // The finished list goes into the entry and a new list is
                                    // created below, so entries never share one list instance.
                                    _cashupUser.Employees = _employees;
                                    _cashupUser.EmployeeCount = EmployeeCount.ToString();
                                    _cashupUser.Date = CompareCashunDate.ToString("yyyy/MM/dd");
                                    cashupUsers.Add(_cashupUser);
                                    CompareCashunDate = CashedUpDate;
                                    // Set to 1 because the current row is the first of the new
                                    // day; its user is added to the fresh list right after.
                                    EmployeeCount = 1;
                                    _employees = new List<int>();
                                }
                                // A user with several cashups on one day adds to EmployeeCount
                                // each time but appears only once in the list.
                                if (!_employees.Contains(EmployeeID))
                                {
                                    _employees.Add(EmployeeID);//Store Employees per Date
                                }
                            }
                            //Add the last one if cashed up date is not MinValue
                            if (CashedUpDate != DateTime.MinValue)
                            {
                                // The last day is never closed inside the loop, so it is added
                                // here; CashedUpDate is still MinValue only when no row was
                                // accepted, and then nothing is added.
                                _cashupUser = new CashupManagementUsers();
                                _cashupUser.Employees = _employees;
                                _cashupUser.EmployeeCount = EmployeeCount.ToString();
                                _cashupUser.Date = CashedUpDate.ToString("yyyy/MM/dd");
                                cashupUsers.Add(_cashupUser);
                            }
                        }

                    }
                }

                return cashupUsers;
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller gets whatever list was built
                // and cannot tell a failure from a short result.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
            }

            return cashupUsers;
        }

        #endregion

        #region Load Per User Cashup Management Per Date
        /// <summary>
        ///     /// Load Details of one of cashup employees per Cash Date,Float And Cashup
        /// </summary>
        /// <param name="pUserID"></param>
        /// <param name="pUserDesc"></param>
        /// <param name="pDate"></param>
        /// <param name="pUsers"></param>
        /// <returns></returns>
        public static List<ManagementUsersData> loadPerUserCashUp(int pUserID, string pUserDesc, DateTime pDate, List<int> pUsers)
        {
            // Returns one row per cashup number on the given day, with amounts summed from
            // SdTransactions and the float and total from SXCashUps. pDate is compared with the
            // day part of DateCashedUp, so it must be at midnight to match any rows. Rows whose
            // user is not in pUsers are dropped after reading, and pUsers has the same shape as
            // CashupManagementUsers.Employees.
            try
            {
                decimal outFloatReceived = 0;
                decimal outCashupTotal = 0;
                decimal totalSales = 0;
                decimal totalPostings = 0;
                decimal totalExpenses = 0;
                decimal Cash = 0;
                decimal CrediCards = 0;
                decimal Transfer = 0;
                decimal OtherPayments = 0;
                decimal PayoutPayments = 0;
                decimal Gratuities = 0;
                decimal EmployeeComissions = 0;
                // Opens a correlated SUM over all transactions of the outer row's cashup number;
                // each use below appends its own conditions, then closes the parenthesis and adds
                // an alias.
                string subselect = $",(SELECT SUM(Amount) FROM SdTransactions TT WHERE TT.CashUpNumber=T.CashUpNumber";
              

                List<ManagementUsersData> _cashupManagement = new List<ManagementUsersData>();
                ManagementUsersData _cashManagement;


                // The column order fixes the reader indexes used below: 0 UserID, 1 CashUpNumber,
                // 2 first DateCashedUp, 3 to 12 the transaction sums, and 13 and 14 the SXCashUps
                // sums. Sales are product or levy lines not tied through a tab to a reservation or
                // account, while postings are those on a tab that is linked that way. Expense
                // types 19, 17, 18 and 26 go to Gratuities, 27, 28 and 29 go to
                // EmployeeComissions, and Pay_Out is counted under Transfer instead of Expenses.
                string Query = "SELECT UserID,CashUpNumber,(SELECT TOP 1 DateCashedUp FROM SdTransactions TT WHERE TT.CashUpNumber=T.CashUpNumber)" +

                                subselect + " AND (TT.ProductID IS NOT NULL OR TT.LevyID IS NOT NULL)" +
                                
                                   " AND " +
                                   " (TT.PosTabID IS NULL OR TT.ReservationID IS NULL) " +
                                   " AND " +
                                   " (TT.PosTabID IS NULL OR TT.AccountID IS NULL)  " +
                                   " AND " +
                                   " ((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = TT.PosTabID) IS NULL) " +
                                   " AND " +
                                   " ((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = TT.PosTabID) IS NULL)" +

                                 ")" +
                                 " AS CashedUpSales" +
                                subselect + " AND (TT.ProductID IS NOT NULL OR TT.LevyID IS NOT NULL)" +

                                "AND TT.PosTabID IS NOT NULL AND (" +

                                
                                "(((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID = TT.PosTabID) IS NOT NULL)" +
                                        " OR " +
                                        "(((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID = TT.PosTabID) IS NOT NULL) " +
                                        " OR " +
                                        "(TT.ReservationID IS NOT NULL OR TT.AccountID IS NOT NULL))))" +


                                 ")" +
                                 " AS postings" +
                                 subselect + " AND TT.ExpenseTypeID IS NOT NULL AND TT.ExpenseTypeID NOT IN (" + (int)ExpenseTypes.Pay_Out + ",27,28,29,19,17,18,26)" +
                                 
                                 ") AS Expenses" +

                                 subselect + " AND ((TT.PaymentTypeID=" + (int)PaymentTypes.Cash + "))" +
                                 ") AS Cash" +

                                 subselect + " AND ((TT.PaymentTypeID IN (" + (int)PaymentTypes.CreditCard + ",17,19,18)))" +
                                 ") AS CreditCard" +

                                 subselect + " AND ((TT.PaymentTypeID IN (" + (int)PaymentTypes.NormalTransfer + "," + (int)PaymentTypes.ReceivedTransferToAccount + "," + (int)PaymentTypes.ReceivedTransferToRoom + "))" +

                                        " OR " +

                                    "(TT.ExpenseTypeID IN (" + (int)ExpenseTypes.Pay_Out + ")))" +
                                 ") AS Transfer" +

                                 subselect + " AND TT.PaymentTypeID IS NOT NULL AND TT.PaymentTypeID NOT IN (" + (int)PaymentTypes.Cash + "," + (int)PaymentTypes.CreditCard + ",17,19,18," + (int)PaymentTypes.NormalTransfer + "," + (int)PaymentTypes.ReceivedTransferToAccount + "," + (int)PaymentTypes.ReceivedTransferToRoom + "," + (int)PaymentTypes.PayOut + ")" +
                                 ") AS OtherPayments" +

                                 subselect + " AND ((TT.PaymentTypeID IN (" + (int)PaymentTypes.PayOut + ")))" +
                                 ") AS PayoutPayments " +

                                 subselect + " AND ((TT.ExpenseTypeID IN (19,17,18,26)))" +
                                 ") AS Gratuities " +

                                 subselect + " AND ((TT.ExpenseTypeID  IN (27,29,28)))" +
                                 ") AS EmployeeComissions " +

                                 ",(SELECT SUM(FloatReceived) FROM SXCashUps (NOLOCK) WHERE CashUpNumber=T.CashUpNumber)" +
                                 ",(SELECT SUM(Total) FROM SXCashUps (NOLOCK) WHERE CashUpNumber=T.CashUpNumber)" +
                                 " FROM SdTransactions T WHERE CashUpNumber IS NOT NULL " +
                                    " AND CAST(datediff(d,0,DateCashedUp) as datetime)=@Date " +
                                    ((pUserDesc != "< ALL >") ? " AND T.UserID=" + SBase.Utils.SQLSetIdParm(pUserID) : "") +
                                 " GROUP BY CAST(datediff(d,0,DateCashedUp) as datetime), CashUpNumber, UserID ORDER BY CashUpNumber";

                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(Query, conn)) 
                    {
                        // Compared against the day-truncated DateCashedUp, so a value with a time
                        // part matches no rows.
                        cmd.Parameters.Add("@Date", SqlDbType.DateTime).Value = pDate;

                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                           
                            while (reader.Read())
                            {

                                _cashManagement = new ManagementUsersData();
                                // The filter runs in code after the query, so rows for other users
                                // are still read and then discarded.
                                if (pUsers.Contains(SBase.Utils.SQLGetId(reader, 0)))
                                {
                                    int cashupID = SBase.Utils.SQLGetId(reader, 1);
                                     // SQLGetDecimal is used for every sum column, so a column
                                     // order change in the query silently moves values between
                                     // fields.
                                     totalSales = SBase.Utils.SQLGetDecimal(reader, 3);
                                     totalPostings = SBase.Utils.SQLGetDecimal(reader,4);
                                     totalExpenses = SBase.Utils.SQLGetDecimal(reader, 5);
                                     Cash = SBase.Utils.SQLGetDecimal(reader, 6);
                                     CrediCards = SBase.Utils.SQLGetDecimal(reader, 7);
                                     Transfer = SBase.Utils.SQLGetDecimal(reader, 8);
                                     OtherPayments = SBase.Utils.SQLGetDecimal(reader, 9);
                                     PayoutPayments = SBase.Utils.SQLGetDecimal(reader, 10);
                                     Gratuities = SBase.Utils.SQLGetDecimal(reader, 11);
                                     EmployeeComissions = SBase.Utils.SQLGetDecimal(reader, 12);

                                    outFloatReceived = SBase.Utils.SQLGetDecimal(reader, 13);
                                    outCashupTotal = SBase.Utils.SQLGetDecimal(reader, 14);

                                    _cashManagement.User = SdlCache.UserDisplayName(SBase.Utils.SQLGetId(reader, 0));
                                    _cashManagement.CashupNumberID = cashupID;
                                    // Only the time is kept because every row already belongs to
                                    // the single day passed in.
                                    _cashManagement.CashupDate = SBase.Utils.SQLGetDateTime(reader, 2).ToString("HH:mm:ss");
                                    _cashManagement.Sales = totalSales.ToString("0.00");
                                    _cashManagement.Posting = totalPostings.ToString("0.00");
                                    _cashManagement.Expenses = totalExpenses.ToString("0.00");
                                    // Revenue is the plain sum of the three values: Sales 100.00,
                                    // Posting 20.00 and Expenses 5.00 give 125.00.
                                    _cashManagement.Revenue = (totalSales + totalPostings + totalExpenses).ToString("0.00");
                                    _cashManagement.Cash = Cash.ToString("0.00");
                                    _cashManagement.CreditCard = CrediCards.ToString("0.00");
                                    _cashManagement.Transfer = Transfer.ToString("0.00");
                                    _cashManagement.OtherTotalPayment = OtherPayments.ToString("0.00");
                                    _cashManagement.Payout = PayoutPayments.ToString("0.00");
                                    _cashManagement.Grautities = Gratuities.ToString("0.00");
                                    // Balance adds Revenue to six payment sums and leaves employee
                                    // commissions out of the sum.
                                    _cashManagement.Balance = (totalSales + totalPostings + totalExpenses + (Cash + CrediCards + Transfer + OtherPayments + PayoutPayments + Gratuities)).ToString("0.00");
                                    _cashManagement.EmployeeComissions = EmployeeComissions.ToString("0.00");
                                    _cashManagement.floatReceived = outFloatReceived.ToString("0.00");
                                    _cashManagement.cashupTotal = outCashupTotal.ToString("0.00");
                                    // Over is float received minus the cashup total: 500.00 and
                                    // 480.00 give 20.00.
                                    _cashManagement.Over = (outFloatReceived - outCashupTotal).ToString("0.00");
                                    _cashupManagement.Add(_cashManagement);
                                }

                            }
                        }
                    }
                }

                return _cashupManagement;
            }
            catch (Exception ex)
            {
                // Unlike loadCashUpManagement, errors here reach the caller instead of being
                // logged.
                throw ex;
            }
        }

        #endregion

        #region Load Grid of Detailed Cashup Management Screen
        /// <summary>
        /// Lists the lines of one cashup number in four sections, charges, expenses and payments,
        /// with a total row after each of the last three; cashup IDs of zero or less return an
        /// empty list without touching the database.
        /// </summary>
        public static List<CashUpManagementDetailedModel> loadDetailedCashUpManagement(int pcashUpID)
        {
            List<CashUpManagementDetailedModel> cashupDetailData = new List<CashUpManagementDetailedModel>();
            decimal totalPayments = 0;
            decimal totalExpenses = 0;
            decimal sectionTotal = 0;

            string Query;
            CashUpManagementDetailedModel cashupDetail;
            // Any ID of zero or less returns before any query runs.
            if (pcashUpID <= 0)
                return cashupDetailData;

            try
            {
                //Charges
                Query = $"SELECT SdlProducts.ProductID, SdlProducts.Name, SdlProducts.Description,SdTransactions.Amount " +
                        $"FROM SdTransactions INNER JOIN SdlProducts ON SdlProducts.ProductID=SdTransactions.ProductID " +
                        $"WHERE SdTransactions.ProductID IS NOT NULL AND SdTransactions.CashUpNumber=" + pcashUpID + " ORDER BY SdlProducts.Name";
                // Product charges come first and are summed into sectionTotal; the levy query
                // below adds to the same total before the sales total row is written.
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(Query, conn))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                cashupDetail = new CashUpManagementDetailedModel();
                                // Column 0 (the ID) is read by no line of this loop; the name and
                                // description are trimmed for display.
                                decimal amount = SBase.Utils.SQLGetDecimal(reader, 3); 
                                cashupDetail.Product = (SBase.Utils.SQLGetString(reader, 1)).Trim();
                                cashupDetail.Description = (SBase.Utils.SQLGetString(reader, 2)).Trim();
                                cashupDetail.Amount = amount;
                                cashupDetail.TransTypeID = Cashup.tranType.charges;
                                cashupDetailData.Add(cashupDetail);
                                sectionTotal = sectionTotal + amount;
                            }
                        }
                    }
                }
                // Levies share the charges tag and the running sectionTotal, so the later Total
                // Sales row covers products and levies together.
                Query = $"SELECT SdlLevies.LevyID, SdlLevies.Name, SdlLevies.Description,SdTransactions.Amount " +
                        $"FROM SdTransactions INNER JOIN SdlLevies ON SdlLevies.LevyID=SdTransactions.LevyID " +
                        $"WHERE SdTransactions.LevyID IS NOT NULL AND SdTransactions.CashUpNumber=" + pcashUpID + " ORDER BY SdlLevies.Name";
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(Query, conn))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                cashupDetail = new CashUpManagementDetailedModel();
                                decimal amount = SBase.Utils.SQLGetDecimal(reader, 3);
                                cashupDetail.Product = (SBase.Utils.SQLGetString(reader, 1)).Trim();
                                cashupDetail.Description = (SBase.Utils.SQLGetString(reader, 2)).Trim();
                                cashupDetail.Amount = amount;
                                cashupDetail.TransTypeID = Cashup.tranType.charges;
                                cashupDetailData.Add(cashupDetail);
                                sectionTotal = sectionTotal + amount;
                            }
                            // Added even when neither query returned a row, in which case its
                            // Amount is 0.
                            cashupDetail = new CashUpManagementDetailedModel();
                            cashupDetail.Product = "Sales";
                            cashupDetail.Description = "Total Sales";
                            cashupDetail.Amount = sectionTotal;
                            cashupDetail.TransTypeID = Cashup.tranType.totalsales;
                            cashupDetailData.Add(cashupDetail);
                        }
                    }
                }

                //Expenses
                Query = $"SELECT SdTransactions.ExpenseTypeID, SdlExpenseTypes.Name, SdlExpenseTypes.Description,SdTransactions.Amount  " +
                        $"FROM SdTransactions INNER JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID " +
                        $"WHERE SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID NOT IN " + SdlCache.GetExpensePayments() +
                        $" AND SdTransactions.CashUpNumber=" + pcashUpID + " ORDER BY SdlExpenseTypes.Name";
                // Expense types in the GetExpensePayments list are excluded here and reported with
                // the payments instead; the list is pasted straight after NOT IN, so it has to be
                // a valid parenthesized SQL list.
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(Query, conn))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                cashupDetail = new CashUpManagementDetailedModel();
                                decimal amount = SBase.Utils.SQLGetDecimal(reader, 3);
                                cashupDetail.Product = (SBase.Utils.SQLGetString(reader, 1)).Trim();
                                cashupDetail.Description = (SBase.Utils.SQLGetString(reader, 2)).Trim();
                                cashupDetail.Amount = amount;
                                cashupDetail.TransTypeID = Cashup.tranType.expenses;
                                cashupDetailData.Add(cashupDetail);
                                // totalExpenses holds only this section, kept apart from
                                // sectionTotal.
                                totalExpenses = totalExpenses + amount;
                            }
                            //Cashup Detail for expenses
                            cashupDetail = new CashUpManagementDetailedModel();
                            // Like the sales total, this row is added even when the section is
                            // empty.
                            cashupDetail.Product = "Expenses";
                            cashupDetail.Description = "Expenses Made";
                            cashupDetail.Amount = totalExpenses;
                            cashupDetail.TransTypeID = Cashup.tranType.totalexpenses;
                            cashupDetailData.Add(cashupDetail);
                        }
                    }
                }

                //Payments
                Query = $"SELECT SdTransactions.PaymentTypeID, ISNULL(SdlPaymentTypes.Name,SdlExpenseTypes.Name), isnull(SdlPaymentTypes.Description,SdlExpenseTypes.Description),SdTransactions.Amount " +
                        $"FROM SdTransactions LEFT JOIN SdlPaymentTypes ON SdlPaymentTypes.PaymentTypeID=SdTransactions.PaymentTypeID " +
                        $"LEFT JOIN SdlExpenseTypes ON SdlExpenseTypes.ExpenseTypeID=SdTransactions.ExpenseTypeID " +
                        $"WHERE (SdTransactions.PaymentTypeID IS NOT NULL OR (SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID IN " + SdlCache.GetExpensePayments() + ")) " +
                        $"AND SdTransactions.CashUpNumber=" + pcashUpID + " ORDER BY SdlPaymentTypes.Name,SdlExpenseTypes.Name";
                // Payment rows include real payment types and the expense types from
                // GetExpensePayments; the left joins let the name fall back to the expense type
                // name when the row has no payment type.
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(Query, conn))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                cashupDetail = new CashUpManagementDetailedModel();
                                decimal amount = SBase.Utils.SQLGetDecimal(reader, 3);
                                 // A row matching neither left join yields a null name, which
                                 // would make Trim throw; that error ends up in the outer catch.
                                 cashupDetail.Product = (SBase.Utils.SQLGetString(reader, 1)).Trim();
                                cashupDetail.Description = (SBase.Utils.SQLGetString(reader, 2)).Trim();
                                cashupDetail.Amount = amount;
                                cashupDetail.TransTypeID = Cashup.tranType.payments;
                                cashupDetailData.Add(cashupDetail);
                                totalPayments = totalPayments + amount;
                            }
                            //Cashup Detail for Payments
                            cashupDetail = new CashUpManagementDetailedModel();
                            // The last total row, so the list always ends with this section's
                            // total.
                            cashupDetail.Product = "Payments";
                            cashupDetail.Description = "Total Payments Received";
                            cashupDetail.Amount = totalPayments;
                            cashupDetail.TransTypeID = Cashup.tranType.totalpayments;
                            cashupDetailData.Add(cashupDetail);
                        }
                    }
                }
                // Final order: product charges, levy charges, Total Sales, expenses, Expenses
                // Made, payments, Total Payments Received.
                return cashupDetailData;
            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception under a general message for
                // the caller.
                throw new Exception("Could not load transactions", ex);
            }
        }
        #endregion
    }
}
