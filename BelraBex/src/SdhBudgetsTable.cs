/*
 * Reads and replaces the whole SdlBudgetsTable table as a list of SdhBudgetTable rows, each
 * holding a year, a row number, a description and fifteen string values. LoadAll reads every row
 * in one query. SaveAll deletes all rows and inserts the given list inside a single transaction,
 * then reloads the table through LoadAll into SdlCache.BudgetsTable so the cache matches what is
 * stored. The fifteen values keep their list order: LoadAll appends columns Value1 to Value15 as
 * Value[0] to Value[14], and SaveAll reads the same indices back into @Value1 to @Value15.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using SBase;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace BelraBex
{
    /// <summary>
    /// Holds no state: both methods are static and open their own connection on each call.
    /// </summary>
    public class SdhBudgetsTable
    {
        public SdhBudgetsTable()
        {

        }

        /// <summary>
        /// Returns an empty list, not null, when the table has no rows. Any failure closes the
        /// connection and is rethrown wrapped, with the original as the inner exception, so callers
        /// never receive a partial list.
        /// </summary>
        public static List<SdhBudgetTable> LoadAll()
        {

            SqlDataReader Reader;
            SqlConnection Conn = Utils.newConnection();
            List<SdhBudgetTable> BudgetsTable = new List<SdhBudgetTable>();
            try
            {
                // The column order here fixes the ordinals read below: Year is 0, RowNumber 1,
                // Description 2, and Value1 to Value15 are 3 to 17.
                SqlCommand Cmd = new SqlCommand("SELECT Year,RowNumber,Description,Value1,Value2,Value3,Value4,Value5,Value6,Value7,Value8,Value9,Value10,Value11,Value12,Value13,Value14,Value15 FROM SdlBudgetsTable", Conn);

                Conn.Open();
                Reader = Cmd.ExecuteReader();

                while (Reader.Read())
                {
                    SdhBudgetTable budget = new SdhBudgetTable();
                    // GetInt16 and GetInt32 need Year to be a smallint column and RowNumber an int
                    // column, and neither may be NULL. Otherwise the read throws and the whole
                    // load fails.
                    budget.YearVal = Reader.GetInt16(0);
                    budget.RowVal = Reader.GetInt32(1);
                    budget.Description = Utils.SQLGetString(Reader, 2);
                    // This assumes budget.Value starts empty. SaveAll depends on exactly these
                    // positions, so reordering these calls would move values between columns on
                    // the next save.
                    budget.Value.Add(Utils.SQLGetString(Reader, 3));
                    budget.Value.Add(Utils.SQLGetString(Reader, 4));
                    budget.Value.Add(Utils.SQLGetString(Reader, 5));
                    budget.Value.Add(Utils.SQLGetString(Reader, 6));
                    budget.Value.Add(Utils.SQLGetString(Reader, 7));
                    budget.Value.Add(Utils.SQLGetString(Reader, 8));
                    budget.Value.Add(Utils.SQLGetString(Reader, 9));
                    budget.Value.Add(Utils.SQLGetString(Reader, 10));
                    budget.Value.Add(Utils.SQLGetString(Reader, 11));
                    budget.Value.Add(Utils.SQLGetString(Reader, 12));
                    budget.Value.Add(Utils.SQLGetString(Reader, 13));
                    budget.Value.Add(Utils.SQLGetString(Reader, 14));
                    budget.Value.Add(Utils.SQLGetString(Reader, 15));
                    budget.Value.Add(Utils.SQLGetString(Reader, 16));
                    budget.Value.Add(Utils.SQLGetString(Reader, 17));

                    BudgetsTable.Add(budget);
                }

                // Reader and connection are closed here only when the load succeeds; on an
                // exception the catch closes the connection instead.
                Reader.Close();
                Conn.Close();
            }
            catch (System.Exception e)
            {
                Conn.Close();
                throw new System.Exception("Could not load Budgets", e);
            }

            return BudgetsTable;
        }

        /// <summary>
        /// Returns true when every row was inserted and committed. Returns false when an insert
        /// affected a number of rows other than one, in which case the transaction was rolled back.
        /// A null or empty list commits just the delete and leaves the table empty. Exceptions roll
        /// back, close the connection and are rethrown wrapped.
        /// </summary>
        public static bool SaveAll(List<SdhBudgetTable> pBudgets)
        {
            bool Failed = false;
            SqlConnection Conn = Utils.newConnection();
            SqlTransaction SaveTransaction = null;

            try
            {
                Conn.Open();
                SaveTransaction = Conn.BeginTransaction();

                // The delete runs in the same transaction as the inserts, so a rollback restores
                // the previous rows as well.
                SqlCommand DelCmd = new SqlCommand("DELETE FROM SdlBudgetsTable", Conn, SaveTransaction);
                DelCmd.ExecuteNonQuery();

                if ((pBudgets != null) && (pBudgets.Count > 0))
                {
                    SqlCommand insCmd = new SqlCommand("", Conn, SaveTransaction);
                    insCmd.CommandText = "INSERT INTO SdlBudgetsTable (Year,RowNumber,Description,Value1,Value2,Value3,Value4,Value5,Value6,Value7,Value8,Value9,Value10,Value11,Value12,Value13,Value14,Value15) " +
                                                    "VALUES " +
                                                    "(@Year,@RowNumber,@Description,@Value1,@Value2,@Value3,@Value4,@Value5,@Value6,@Value7,@Value8,@Value9,@Value10,@Value11,@Value12,@Value13,@Value14,@Value15)";
                    // The parameters are created once and only their values change from row to
                    // row, so the same command runs for each budget.
                    insCmd.Parameters.Add("@Year", SqlDbType.SmallInt);
                    insCmd.Parameters.Add("@RowNumber", SqlDbType.Int);
                    insCmd.Parameters.Add("@Description", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value1", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value2", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value3", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value4", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value5", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value6", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value7", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value8", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value9", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value10", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value11", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value12", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value13", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value14", SqlDbType.NVarChar);
                    insCmd.Parameters.Add("@Value15", SqlDbType.NVarChar);

                    foreach (SdhBudgetTable budget in pBudgets)
                    {
                        insCmd.Parameters["@Year"].Value = budget.YearVal;
                        insCmd.Parameters["@RowNumber"].Value = budget.RowVal;
                        insCmd.Parameters["@Description"].Value = budget.Description;
                        // A budget with fewer than fifteen values throws
                        // ArgumentOutOfRangeException here. The catch then rolls back the delete
                        // as well.
                        insCmd.Parameters["@Value1"].Value = budget.Value[0];
                        insCmd.Parameters["@Value2"].Value = budget.Value[1];
                        insCmd.Parameters["@Value3"].Value = budget.Value[2];
                        insCmd.Parameters["@Value4"].Value = budget.Value[3];
                        insCmd.Parameters["@Value5"].Value = budget.Value[4];
                        insCmd.Parameters["@Value6"].Value = budget.Value[5];
                        insCmd.Parameters["@Value7"].Value = budget.Value[6];
                        insCmd.Parameters["@Value8"].Value = budget.Value[7];
                        insCmd.Parameters["@Value9"].Value = budget.Value[8];
                        insCmd.Parameters["@Value10"].Value = budget.Value[9];
                        insCmd.Parameters["@Value11"].Value = budget.Value[10];
                        insCmd.Parameters["@Value12"].Value = budget.Value[11];
                        insCmd.Parameters["@Value13"].Value = budget.Value[12];
                        insCmd.Parameters["@Value14"].Value = budget.Value[13];
                        insCmd.Parameters["@Value15"].Value = budget.Value[14];

                        // Stops at the first insert that does not affect exactly one row. Rows
                        // already inserted are undone by the rollback below.
                        if (insCmd.ExecuteNonQuery() != 1)
                        {
                            Failed = true;
                            break;
                        }
                    }

                }

                if (SaveTransaction != null)
                {
                    if (Failed)
                    {
                        // This rollback path returns false, so callers can tell it apart from a
                        // commit by the result.
                        SaveTransaction.Rollback();
                    }
                    else
                    {
                        SaveTransaction.Commit();
                    }
                }

                Conn.Close();
            }
            catch (System.Exception e)
            {
                // SaveTransaction is still null when Open or BeginTransaction itself threw, and
                // then there is nothing to roll back.
                if (SaveTransaction != null) SaveTransaction.Rollback();
                Conn.Close();
                throw new System.Exception("Could not save Budgets", e);
            }

            // This runs after both a commit and a rollback, so the cache reflects whatever the
            // table now holds. If this reload fails, SaveAll throws even though the save itself
            // has already finished.
            SdlCache.BudgetsTable = LoadAll();

            return !Failed;
        }
    }
}
