/*
 * Reports reservations by status, with the money they carry, by building SQL text and running it
 * against SQL Server. A private builder writes a grouped summary query (status, reservation count,
 * summed company and guest balances), and GetAllWebReservationTransactions runs it and maps each
 * group into a struct. The other two public methods build the same per-reservation debtor query:
 * one returns it as a DataTable and the other as a list of structs. Any @DateArrival and
 * @DateDepart placeholders written into the SQL must be bound by the method that runs it. Each
 * public method wraps any failure in a new Exception whose inner exception is the original.
 */
using SBase;
using System;
using System.Web;
using System.Linq;
using System.Data;
using System.Text;
using System.Data.OleDb;
using System.Management;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Collections.Generic;

namespace BelraBex       
{
    public partial class SdhDebtor
    {
        private static String getVerificationTransStatusSQLString(bool pAllReservationsByStatus, bool pDoCount, bool pOnlyHistoric = false)
        {
            String l_Sql = "";
            // Count mode still ends in the same GROUP BY, so it returns one count per group, not
            // one total. In detail mode the columns are NoShow, the effective status id, its
            // description, the reservation count and the summed balances, at indexes 0 to 4.
            if (pDoCount)
                l_Sql += "SELECT COUNT (NoShow)";
            else
                l_Sql += "SELECT DISTINCT (NoShow),case when NoShow = 1 then " + (int)Enums.ReservationStatus.NoShow + 
                    " else SdlReservationStatuses.ReservationStatusID end,case when NoShow = 1 then 'No Show' else SdlReservationStatuses.Description end,COUNT(ReservationID),SUM(BalanceCompany) + SUM(BalanceGuest)";

            // This base filter applies in both modes: only active reservations, and never those in
            // the Cancel_Deleted status.
            String l_Where = " WHERE R.IsActive=" + Utils.SQLBoolean(true) + " AND R.ReservationStatusID <> " + (int)Enums.ReservationStatus.Cancel_Deleted;
            // The broad filter also excludes Blocked reservations. The narrow filter keeps Blocked
            // ones but applies the conditions in the else branch.
            if (pAllReservationsByStatus)
                l_Where += " AND R.ReservationStatusID<>" + (int)Enums.ReservationStatus.Blocked;
            else
            {

                // Keeps reservations that are not no-shows and have an active, non-complimentary
                // type, and whose night count is greater than their non-zero, uncancelled
                // accommodation charges. Example: arrival on the 1st and departure on the 4th
                // gives DATEDIFF 3. With 2 such charges, 3 > 2 and the row is kept; with 3 charges
                // it is dropped.
                l_Where += " AND R.NoShow=" + Utils.SQLBoolean(false) +
                                          " AND R.ReservationTypeID IN (SELECT SdlReservationTypes.ReservationTypeID FROM SdlReservationTypes" +
                                                   " WHERE SdlReservationTypes.IsComplimentary=" + Utils.SQLBoolean(false) + " AND SdlReservationTypes.IsActive=" + Utils.SQLBoolean(true) + ")" +
                                          " AND (DATEDIFF(dd, R.DateArrival, R.DateDepart)" +
                                                  " > (SELECT COUNT(*) FROM SdTransactions INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID" +
                                                                              " INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID" +
                                                                              " WHERE SdlProductTypes.ProductTypeType=" + (int)Enums.ProductTypeTypes.IsAccommodation + 
                                                                              " AND SdTransactions.Amount<>0 AND SdTransactions.Cancel_TransactionID IS NULL" +
                                                                              " AND SdTransactions.TransferedFrom_ReservationID=R.ReservationID))";
                // In historic mode the only date placeholder is @DateArrival: the stay must have
                // ended before it. Otherwise the stay must start on or before @DateArrival and end
                // after @DateDepart, so it spans that point.
                if (pOnlyHistoric)
                    l_Where += " AND R.DateDepart<@DateArrival";
                else
                    l_Where += " AND R.DateDepart>@DateDepart" +
                               " AND R.DateArrival<=@DateArrival";
            }

            // The WHERE text is written against the alias R., but the FROM clause has no alias, so
            // Replace rewrites each R. to the full table name. Grouping by NoShow as well as the
            // status means no-show reservations from two different statuses come back as two rows,
            // both labelled No Show.
            l_Sql += " FROM " + "SdReservations" +
                " INNER JOIN " + "SdlReservationStatuses" + " ON " + "SdReservations" + ".ReservationStatusID=" + "SdlReservationStatuses" + ".ReservationStatusID" +
                l_Where.Replace("R.", "SdReservations.") +
                " GROUP BY NoShow" +
                ",SdlReservationStatuses.ReservationStatusID" +
                ",SdlReservationStatuses.Description";

            return l_Sql;
        }

        /// <summary>
        /// Returns one struct per status group from the broad summary, covering every active
        /// reservation except Cancel_Deleted and Blocked ones. It takes no parameters because the
        /// broad filter has no date placeholders.
        /// </summary>
        public static List<Structs.AllResersTransactionsStruct> GetAllWebReservationTransactions()
        {
            List<Structs.AllResersTransactionsStruct> Result = new List<Structs.AllResersTransactionsStruct> ();
            Structs.AllResersTransactionsStruct _TransactionsStruct = new Structs.AllResersTransactionsStruct();
            SqlDataReader l_Reader;

            StringBuilder l_Sql = new StringBuilder();

            StringBuilder l_Where = new StringBuilder();
            try
            {
                // The arguments (true, false) select the broad filter and detail columns, so the
                // query has no parameters to bind.
                l_Sql.Append(getVerificationTransStatusSQLString(true, false));
                using (SqlConnection l_Conn = Utils.newConnection())
                {
                    l_Conn.Open();
                    using (SqlCommand l_Cmd = new SqlCommand(l_Sql.ToString(), l_Conn))
                    {
                        // The reader is read to the end inside the connection's using block, so
                        // every row is mapped before the connection closes.
                        l_Reader = l_Cmd.ExecuteReader();
                        while (l_Reader.Read())
                        {
                            _TransactionsStruct = new Structs.AllResersTransactionsStruct();
                            // Column 0 (the NoShow flag) is not read. Column 1 already holds the
                            // NoShow status id when NoShow is 1, so no-show groups show up under
                            // that status.
                            _TransactionsStruct.ReservationStatusID = Utils.SQLGetId(l_Reader, 1);
                            _TransactionsStruct.ReservationStatusName = Utils.SQLGetString(l_Reader,2);
                            _TransactionsStruct.ReservationsCount = Utils.SQLGetId(l_Reader,3);
                            _TransactionsStruct.AmountDuo = Utils.SQLGetDecimal(l_Reader, 4);
                            Result.Add(_TransactionsStruct);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any failure, whether in building the SQL, opening the connection or reading
                // rows, surfaces as this exception, with the original kept as its inner exception.
                throw new Exception("BelraBex.SdhDebtors : Error getting Verification Transactions DataSet...", Ex);
            }

            return Result;
        }

        /// <summary>
        /// Lists or counts active reservations of one status as a DataTable, optionally narrowed to
        /// an agent account and a date window. In detail mode each row holds: reservation id, guest
        /// name, product label, arrival, departure, amount and status id.
        /// </summary>
        public static DataTable GetResDebtorsByResStatusDataTable(bool pDoCount, bool pVerifyZeroValueAccom,int pReservationStatusID,int pAccountID,DateTime pStartDate, DateTime pEndDate)
        {
            DataTable l_Result = new DataTable();
            StringBuilder l_Result2 = new System.Text.StringBuilder();
            StringBuilder l_SubSql = new System.Text.StringBuilder();
            
            try
            {
                // Correlated subquery that sums allocated, uncancelled payment lines on
                // uncancelled invoices of the outer reservation. ISNULL makes it 0 when no lines
                // match, so the addition in the amount column never yields NULL because of this
                // part.
                l_SubSql.Append("(SELECT ISNULL(SUM(SxInvoiceTransaction.Amount), 0) FROM " + "SxInvoiceTransaction");
                l_SubSql.Append(" INNER JOIN " + "SdInvoices" + " ON " + "SxInvoiceTransaction" + ".InvoiceID = " + "SdInvoices" + ".InvoiceID");
                l_SubSql.Append(" INNER JOIN " + "SdTransactions" + " ON " + "SxInvoiceTransaction" + ".TransactionID = " + "SdTransactions" + ".TransactionID");
                l_SubSql.Append(" WHERE (" + "SdInvoices" + ".AccountID IS NOT NULL) AND (" + "SdInvoices" + ".AccountID IS NOT NULL) AND (" + "SdInvoices" + ".ReservationID IS NOT NULL) AND (" + "SdInvoices.ReservationID = " + "SdReservations.ReservationID)");
                l_SubSql.Append(" AND (" + "SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false)+ ") AND (" + "SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ")");
                l_SubSql.Append(" AND (" + "SdTransactions.Cancel_TransactionID IS NULL) AND (" + "SdTransactions.PaymentTypeID IS NOT NULL) AND (" + "SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ")");

                l_SubSql.Append(" AND (" + "SdInvoices.AccountID IS NOT NULL) AND (" + "SdInvoices.AccountID IS NOT NULL) AND (" + "SdInvoices.ReservationID IS NOT NULL) AND (" + "SdInvoices.ReservationID = " + "SdReservations.ReservationID)");
                l_SubSql.Append(" AND (" + "SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ")");
                // Because SQL gives AND higher precedence than OR, this OR splits the WHERE into
                // two alternatives. The first needs a PaymentTypeID on the transaction; the second
                // needs an ExpenseTypeID. Both need an uncancelled transaction and allocated,
                // uncancelled payment lines on an uncancelled invoice of this reservation.
                l_SubSql.Append(" OR (" + "SdInvoices.AccountID IS NOT NULL) AND (" + "SdInvoices.AccountID IS NOT NULL) AND (" + "SdInvoices.ReservationID IS NOT NULL) AND (" + "SdInvoices.ReservationID = " + "SdReservations.ReservationID)");

                l_SubSql.Append(" AND (" + "SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ")");
                l_SubSql.Append(" AND (" + "SdTransactions.Cancel_TransactionID IS NULL) AND (" + "SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ") AND (" + "SdInvoices.AccountID IS NOT NULL)");

                l_SubSql.Append(" AND (" + "SdInvoices.AccountID IS NOT NULL) AND (" + "SdInvoices.ReservationID IS NOT NULL) AND (" + "SdInvoices.ReservationID = " + "SdReservations.ReservationID) AND (" + "SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ")");
                l_SubSql.Append(" AND (" + "SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ") AND (" + "SdTransactions.ExpenseTypeID IS NOT NULL))");

                // Count mode returns a single COUNT column. Detail mode builds seven columns, at
                // indexes 0 to 6.
                if (pDoCount)
                    l_Result2.Append("SELECT COUNT(" + "SdReservations" + ".ReservationID)");
                else
                {
                    l_Result2.Append("SELECT " + "SdReservations" + ".ReservationID");
                    // ISNULL covers only Firstname, so a missing first name gives a leading space
                    // before the last name. The contacts table name is resolved through SdlCache
                    // rather than written in directly.
                    l_Result2.Append(",(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM "+SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID=" + "SdReservations" + ".ContactID)");
                    l_Result2.Append(",(SELECT P.Name + ' - ' + P.Description FROM SdlProducts P WHERE P.ProductID=" + "SdReservations" + ".ProductID)");
                    l_Result2.Append(",SdReservations.DateArrival");
                    l_Result2.Append(",SdReservations.DateDepart");
                    // Sums the reservation's uncancelled transactions. When pAccountID is
                    // positive, only that account's transactions count; otherwise all accounts
                    // count.
                    String l_Subquery = "SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NULL" +
                        " AND SdTransactions.ReservationID = SdReservations.ReservationID" + ((pAccountID > 0) ? " AND SdTransactions.AccountID = " + pAccountID.ToString() : "");
                    // The amount column adds the transaction sum to the invoice payment sum. Both
                    // sides fall back to 0 through ISNULL.
                    l_Result2.Append(",((" + l_Subquery + ") + " + l_SubSql.ToString() + ")");
                    l_Result2.Append(",SdReservations.ReservationStatusID");
                }

                l_Result2.Append(" FROM " + "SdReservations" +
                    " INNER JOIN " + "SdlReservationStatuses" + " ON " + "SdReservations.ReservationStatusID=" + "SdlReservationStatuses.ReservationStatusID" +
                    " WHERE " + "SdReservations.IsActive=" + Utils.SQLBoolean(true));

                // NoShow is treated as a virtual status: it matches no-show reservations in any
                // status except Blocked. Any other id must match the stored status exactly, and
                // no-shows are excluded.
                if (pReservationStatusID == (int)Enums.ReservationStatus.NoShow)
                    l_Result2.Append(" AND SdReservations.NoShow=" + Utils.SQLBoolean(true) + " AND SdlReservationStatuses.ReservationStatusID <>" + (int)Enums.ReservationStatus.Blocked);
                else
                    l_Result2.Append(" AND SdReservations.ReservationStatusID=" + pReservationStatusID + " AND " + "SdReservations.NoShow=" + Utils.SQLBoolean(false));

                // A positive pAccountID filters on the reservation's agent account. Zero or a
                // negative value applies no account filter.
                if (pAccountID > 0)
                    l_Result2.Append(" AND SdReservations.Agent_AccountID=" + pAccountID.ToString());

                // This branch requires stays that span the whole window: arrival on or before
                // pStartDate and departure after pEndDate. Example: with a window from the 10th to
                // the 12th, a stay from the 9th to the 13th matches, but one from the 11th to the
                // 15th does not.
                if (pVerifyZeroValueAccom)
                {
                    l_Result2.Append(" AND SdReservations.DateDepart>@DateDepart" +
                               " AND SdReservations.DateArrival<=@DateArrival");
                    l_Result2.Append(" AND SdReservations.ReservationTypeID IN (SELECT SdlReservationTypes.ReservationTypeID FROM SdlReservationTypes");
                    l_Result2.Append(" WHERE SdlReservationTypes.IsComplimentary=" + Utils.SQLBoolean(false));
                    l_Result2.Append(" AND SdlReservationTypes.IsActive=" + Utils.SQLBoolean(true) + ")");
                    // The same nights-versus-charges test as in the summary builder: the row is
                    // kept only if the stay has more nights than non-zero, uncancelled
                    // accommodation charges transferred from it.
                    l_Result2.Append(" AND (DATEDIFF(dd, SdReservations.DateArrival, SdReservations.DateDepart) >");
                    l_Result2.Append(" (SELECT COUNT(*) FROM SdTransactions");
                    l_Result2.Append(" INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID");
                    l_Result2.Append(" INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID");
                    l_Result2.Append(" WHERE SdlProductTypes.ProductTypeType=" + (int)Enums.ProductTypeTypes.IsAccommodation);
                    l_Result2.Append(" AND SdTransactions.Amount<>0 AND SdTransactions.Cancel_TransactionID IS NULL");
                    l_Result2.Append(" AND SdTransactions.TransferedFrom_ReservationID=SdReservations.ReservationID))");

                }
                else
                {
                    // A date filter applies only when both dates are set. DateTime.MinValue for
                    // the start or DateTime.MaxValue for the end means no filter, and so does
                    // setting just one of the two.
                    if (pStartDate.Date != DateTime.MinValue.Date && pEndDate.Date != DateTime.MaxValue.Date)
                    {
                        // Unlike the spanning test above, this is an overlap test. Example: with a
                        // window from the 10th to the 12th, a stay from the 11th to the 15th
                        // matches because it departs on or after the 10th and arrives before the
                        // 12th.
                        l_Result2.Append(" AND SdReservations.DateDepart >= @DateArrival AND SdReservations.DateArrival < @DateDepart");
                        l_Result2.Append(" AND SdReservations.ReservationTypeID IN (SELECT SdlReservationTypes.ReservationTypeID FROM SdlReservationTypes");
                        l_Result2.Append(" WHERE SdlReservationTypes.IsComplimentary=" + Utils.SQLBoolean(false));
                        l_Result2.Append(" AND SdlReservationTypes.IsActive=" + Utils.SQLBoolean(true) + ")");
                    }
                }

                using (SqlConnection l_Conn = Utils.newConnection())
                {
                    l_Conn.Open();
                    using (SqlCommand l_Cmd = new SqlCommand(l_Result2.ToString(), l_Conn))
                    {
                        // The parameters are added under the same condition that wrote the
                        // placeholders into the SQL. If the two conditions drift apart, the query
                        // either refers to an undeclared parameter or carries an unused one. Only
                        // the date part is sent.
                        if (pVerifyZeroValueAccom || (pStartDate.Date != DateTime.MinValue.Date && pEndDate.Date != DateTime.MaxValue.Date))
                            l_Cmd.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = pStartDate.Date;
                        if (pVerifyZeroValueAccom || (pStartDate.Date != DateTime.MinValue.Date && pEndDate.Date != DateTime.MaxValue.Date))
                            l_Cmd.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = pEndDate.Date;

                        DataSet l_DataSet = new DataSet();
                        using (SqlDataAdapter adapter = new SqlDataAdapter(l_Cmd))
                        {
                            // The adapter opens no connection of its own here, because l_Conn is
                            // already open. It runs the command and puts the result into the
                            // DataSet's first table.
                            adapter.Fill(l_DataSet);
                        }

                        // If no table comes back, the empty DataTable created at the start is
                        // returned instead of null.
                        if (l_DataSet != null && l_DataSet.Tables != null && l_DataSet.Tables.Count > 0)
                            l_Result = l_DataSet.Tables[0];
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("BelraBex.SdhDebtors : Error getting Res DebtorsBy Res Status DataTable...", Ex);
            }
            return l_Result;
        }

        /// <summary>
        /// Builds exactly the same query as GetResDebtorsByResStatusDataTable from the same
        /// arguments, but reads the rows into DebtorReservationsByStatus structs instead of
        /// returning a DataTable.
        /// </summary>
        public static List<Structs.DebtorReservationsByStatus> GetWebResDebtorsByResStatus(bool pDoCount, bool pVerifyZeroValueAccom, int pReservationStatusID, int pAccountID, DateTime pStartDate, DateTime pEndDate)
        {
            List<Structs.DebtorReservationsByStatus> Result = new List<Structs.DebtorReservationsByStatus>();
            Structs.DebtorReservationsByStatus l_DebtorReservationsStatus = new Structs.DebtorReservationsByStatus();
            SqlDataReader l_Reader;

            StringBuilder l_Sql = new StringBuilder();
            StringBuilder l_SubSql = new System.Text.StringBuilder();

            try
            {
                // Same payment subquery as in the DataTable method. If the two are changed
                // separately, the two methods will report different amounts for the same
                // reservation.
                l_SubSql.Append("(SELECT ISNULL(SUM(SxInvoiceTransaction.Amount), 0) FROM " + "SxInvoiceTransaction");
                l_SubSql.Append(" INNER JOIN " + "SdInvoices" + " ON " + "SxInvoiceTransaction" + ".InvoiceID = " + "SdInvoices" + ".InvoiceID");
                l_SubSql.Append(" INNER JOIN " + "SdTransactions" + " ON " + "SxInvoiceTransaction" + ".TransactionID = " + "SdTransactions" + ".TransactionID");
                l_SubSql.Append(" WHERE (" + "SdInvoices" + ".AccountID IS NOT NULL) AND (" + "SdInvoices" + ".AccountID IS NOT NULL) AND (" + "SdInvoices" + ".ReservationID IS NOT NULL) AND (" + "SdInvoices.ReservationID = " + "SdReservations.ReservationID)");
                l_SubSql.Append(" AND (" + "SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ")");
                l_SubSql.Append(" AND (" + "SdTransactions.Cancel_TransactionID IS NULL) AND (" + "SdTransactions.PaymentTypeID IS NOT NULL) AND (" + "SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ")");

                l_SubSql.Append(" AND (" + "SdInvoices.AccountID IS NOT NULL) AND (" + "SdInvoices.AccountID IS NOT NULL) AND (" + "SdInvoices.ReservationID IS NOT NULL) AND (" + "SdInvoices.ReservationID = " + "SdReservations.ReservationID)");
                l_SubSql.Append(" AND (" + "SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ")");
                l_SubSql.Append(" OR (" + "SdInvoices.AccountID IS NOT NULL) AND (" + "SdInvoices.AccountID IS NOT NULL) AND (" + "SdInvoices.ReservationID IS NOT NULL) AND (" + "SdInvoices.ReservationID = " + "SdReservations.ReservationID)");

                l_SubSql.Append(" AND (" + "SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ")");
                l_SubSql.Append(" AND (" + "SdTransactions.Cancel_TransactionID IS NULL) AND (" + "SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(true) + ") AND (" + "SdInvoices.AccountID IS NOT NULL)");

                l_SubSql.Append(" AND (" + "SdInvoices.AccountID IS NOT NULL) AND (" + "SdInvoices.ReservationID IS NOT NULL) AND (" + "SdInvoices.ReservationID = " + "SdReservations.ReservationID) AND (" + "SdInvoices.IsCancelled=" + Utils.SQLBoolean(false) + ")");
                l_SubSql.Append(" AND (" + "SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ") AND (" + "SxInvoiceTransaction.IsPayment=" + Utils.SQLBoolean(true) + ") AND (" + "SdTransactions.ExpenseTypeID IS NOT NULL))");

                if (pDoCount)
                    l_Sql.Append("SELECT COUNT(" + "SdReservations" + ".ReservationID)");
                else
                {
                    l_Sql.Append("SELECT " + "SdReservations" + ".ReservationID");
                    l_Sql.Append(",(SELECT ISNULL(Firstname,'') + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID=" + "SdReservations" + ".ContactID)");
                    l_Sql.Append(",(SELECT P.Name + ' - ' + P.Description FROM SdlProducts P WHERE P.ProductID=" + "SdReservations" + ".ProductID)");
                    l_Sql.Append(",SdReservations.DateArrival");
                    l_Sql.Append(",SdReservations.DateDepart");
                    String l_Subquery = "SELECT ISNULL(SUM(Amount), 0) FROM SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NULL" +
                        " AND SdTransactions.ReservationID = SdReservations.ReservationID" + ((pAccountID > 0) ? " AND SdTransactions.AccountID = " + pAccountID.ToString() : "");
                    l_Sql.Append(",((" + l_Subquery + ") + " + l_SubSql.ToString() + ")");
                    l_Sql.Append(",SdReservations.ReservationStatusID");
                }

                l_Sql.Append(" FROM " + "SdReservations" +
                    " INNER JOIN " + "SdlReservationStatuses" + " ON " + "SdReservations.ReservationStatusID=" + "SdlReservationStatuses.ReservationStatusID" +
                    " WHERE " + "SdReservations.IsActive=" + Utils.SQLBoolean(true));

                // NoShow acts as a virtual status here as well: no-show reservations in any status
                // except Blocked. Any other id means that exact status with no-shows excluded.
                if (pReservationStatusID == (int)Enums.ReservationStatus.NoShow)
                    l_Sql.Append(" AND SdReservations.NoShow=" + Utils.SQLBoolean(true) + " AND SdlReservationStatuses.ReservationStatusID <>" + (int)Enums.ReservationStatus.Blocked);
                else
                    l_Sql.Append(" AND SdReservations.ReservationStatusID=" + pReservationStatusID + " AND " + "SdReservations.NoShow=" + Utils.SQLBoolean(false));

                if (pAccountID > 0)
                    l_Sql.Append(" AND SdReservations.Agent_AccountID=" + pAccountID.ToString());

                // Spanning window (arrival on or before pStartDate, departure after pEndDate) plus
                // the nights-versus-accommodation-charges test, the same as in the DataTable
                // method.
                if (pVerifyZeroValueAccom)
                {
                    l_Sql.Append(" AND SdReservations.DateDepart>@DateDepart" +
                               " AND SdReservations.DateArrival<=@DateArrival");
                    l_Sql.Append(" AND SdReservations.ReservationTypeID IN (SELECT SdlReservationTypes.ReservationTypeID FROM SdlReservationTypes");
                    l_Sql.Append(" WHERE SdlReservationTypes.IsComplimentary=" + Utils.SQLBoolean(false));
                    l_Sql.Append(" AND SdlReservationTypes.IsActive=" + Utils.SQLBoolean(true) + ")");
                    l_Sql.Append(" AND (DATEDIFF(dd, SdReservations.DateArrival, SdReservations.DateDepart) >");
                    l_Sql.Append(" (SELECT COUNT(*) FROM SdTransactions");
                    l_Sql.Append(" INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID");
                    l_Sql.Append(" INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID");
                    l_Sql.Append(" WHERE SdlProductTypes.ProductTypeType=" + (int)Enums.ProductTypeTypes.IsAccommodation);
                    l_Sql.Append(" AND SdTransactions.Amount<>0 AND SdTransactions.Cancel_TransactionID IS NULL");
                    l_Sql.Append(" AND SdTransactions.TransferedFrom_ReservationID=SdReservations.ReservationID))");

                }
                else
                {
                    // Overlap window, applied only when neither date is its sentinel (MinValue for
                    // the start, MaxValue for the end).
                    if (pStartDate.Date != DateTime.MinValue.Date && pEndDate.Date != DateTime.MaxValue.Date)
                    {
                        l_Sql.Append(" AND SdReservations.DateDepart >= @DateArrival AND SdReservations.DateArrival < @DateDepart");
                        l_Sql.Append(" AND SdReservations.ReservationTypeID IN (SELECT SdlReservationTypes.ReservationTypeID FROM SdlReservationTypes");
                        l_Sql.Append(" WHERE SdlReservationTypes.IsComplimentary=" + Utils.SQLBoolean(false));
                        l_Sql.Append(" AND SdlReservationTypes.IsActive=" + Utils.SQLBoolean(true) + ")");
                    }
                }


                using (SqlConnection l_Conn = Utils.newConnection())
                {
                    l_Conn.Open();
                    using (SqlCommand l_Cmd = new SqlCommand(l_Sql.ToString(), l_Conn))
                    {
                        // These bindings must keep the same condition as the placeholders added
                        // above, so that every placeholder written into the SQL has a value.
                        if (pVerifyZeroValueAccom || (pStartDate.Date != DateTime.MinValue.Date && pEndDate.Date != DateTime.MaxValue.Date))
                            l_Cmd.Parameters.Add("@DateArrival", SqlDbType.DateTime).Value = pStartDate.Date;
                        if (pVerifyZeroValueAccom || (pStartDate.Date != DateTime.MinValue.Date && pEndDate.Date != DateTime.MaxValue.Date))
                            l_Cmd.Parameters.Add("@DateDepart", SqlDbType.DateTime).Value = pEndDate.Date;

                        // The mapping follows the column order of the detail select: id, guest
                        // name, product, arrival, departure, amount, status id.
                        l_Reader = l_Cmd.ExecuteReader();
                        while (l_Reader.Read())
                        {
                            l_DebtorReservationsStatus = new Structs.DebtorReservationsByStatus();
                            l_DebtorReservationsStatus.ReservationID = Utils.SQLGetId(l_Reader,0);
                            l_DebtorReservationsStatus.GuestName = Utils.SQLGetString(l_Reader, 1);
                            l_DebtorReservationsStatus.ProductName = Utils.SQLGetString(l_Reader, 2);
                            l_DebtorReservationsStatus.DateArrival = Utils.SQLGetDateTime(l_Reader, 3);
                            l_DebtorReservationsStatus.DateDepart = Utils.SQLGetDateTime(l_Reader, 4);
                            l_DebtorReservationsStatus.Amount = Utils.SQLGetDecimal(l_Reader, 5);
                            l_DebtorReservationsStatus.ReservationStatusID = Utils.SQLGetId(l_Reader, 6);
                            Result.Add(l_DebtorReservationsStatus);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Wraps any failure from building, connecting or reading in a new exception, with
                // the original as its inner exception.
                throw new Exception("BelraBex.SdhDebtors : Error GetWebResDebtorsByResStatus()...", Ex);
            }

            return Result;
        }

    }

}
