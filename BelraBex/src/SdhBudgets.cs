/*
 * Reads and rewrites the whole SdlBudgets table as a list of SdhBudget objects. LoadAll returns
 * every row. SaveAll deletes all rows and inserts the given list inside one transaction, so either
 * the full new list is stored or the old rows remain, and then it reloads the table into
 * SdlCache.Budgets.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;

/*
    Encapsulation of a set of SdlBudget records.
*/
namespace BelraBex
{
	public class SdhBudgets
	{
		public SdhBudgets()
        {
		}

		/// <summary>
		/// A NULL TypeID, BudgetID or Amount becomes -1, so a stored -1 and a missing value look
		/// alike. YearVal and MonthVal are read without a NULL check, so a NULL there throws and
		/// the whole load fails with "Could not load Budgets".
		/// </summary>
		public static List<SdhBudget> LoadAll()
		{
            SqlDataReader resultsReader;

            SqlConnection OleDbConnection = SBase.Utils.newConnection();

            List<SdhBudget> BudgetList = new List<SdhBudget>();

            try
            {
                SqlCommand cmd = new SqlCommand("SELECT YearVal,TypeID,BudgetID,MonthVal,Amount FROM SdlBudgets", OleDbConnection);
                OleDbConnection.Open();

                resultsReader = cmd.ExecuteReader();
                while (resultsReader.Read())
                {
                    SdhBudget record = new SdhBudget();

                    record.YearVal = resultsReader.GetInt16(0);
                    record.TypeID = resultsReader.IsDBNull(1) ? -1 : resultsReader.GetInt32(1);
                    record.BudgetID = resultsReader.IsDBNull(2) ? -1 : resultsReader.GetInt32(2);
                    record.MonthVal = resultsReader.GetInt32(3);
                    record.Amount = resultsReader.IsDBNull(4) ? -1 : resultsReader.GetDecimal(4);
                    BudgetList.Add(record);
                }

                resultsReader.Close();

                OleDbConnection.Close();

            }
            catch (System.Exception ex)
            {
                OleDbConnection.Close();
                throw new System.Exception("Could not load Budgets", ex);
            }

            return BudgetList;
		}

        /// <summary>
        /// A null or empty list still runs the delete and commits, leaving the table empty. Each
        /// kept budget gets a fresh BudgetID from SdlSequence whatever its own BudgetID holds, and
        /// budgets with a negative MonthVal are skipped without error.
        /// </summary>
        public static bool SaveAll(List<SdhBudget> pBudgets)
        {
            bool Fail = false;
            SqlTransaction oleDbTransaction = null;
            SqlConnection OleDbConnection = SBase.Utils.newConnection();

            try
            {
                OleDbConnection.Open();

                oleDbTransaction = OleDbConnection.BeginTransaction();

                //start afresh
                SqlCommand oleDbCommand = new SqlCommand("DELETE FROM SdlBudgets", OleDbConnection, oleDbTransaction);
                oleDbCommand.ExecuteNonQuery();

                if ((pBudgets != null) && (pBudgets.Count > 0))  //add new
                {
                    // One command with fixed parameters is reused for every row; only the
                    // parameter values change on each pass.
                    oleDbCommand = new SqlCommand("", OleDbConnection, oleDbTransaction);

                    string SQL = "INSERT INTO SdlBudgets (YearVal,TypeID,BudgetID,MonthVal,Amount)";
                    SQL = SQL.Trim() + " VALUES (@YearVal,@TypeID,@BudgetID,@MonthVal,@Amount)";

                    oleDbCommand.CommandText = SQL;

                    oleDbCommand.Parameters.Add("@YearVal", System.Data.SqlDbType.SmallInt);
                    oleDbCommand.Parameters.Add("@TypeID", System.Data.SqlDbType.Int);
                    oleDbCommand.Parameters.Add("@BudgetID", System.Data.SqlDbType.Int);
                    oleDbCommand.Parameters.Add("@MonthVal", System.Data.SqlDbType.Int);
                    oleDbCommand.Parameters.Add("@Amount", System.Data.SqlDbType.Decimal);

                    foreach (SdhBudget Budget in pBudgets)
                    {
                        if (Budget.MonthVal >= 0)
                        {
                            oleDbCommand.Parameters["@YearVal"].Value = Budget.YearVal;
                            oleDbCommand.Parameters["@TypeID"].Value = Budget.TypeID;
                            oleDbCommand.Parameters["@BudgetID"].Value = SdlSequence.GetNextValue("SdlBudgets");
                            oleDbCommand.Parameters["@MonthVal"].Value = Budget.MonthVal;
                            oleDbCommand.Parameters["@Amount"].Value = Budget.Amount;

                            // Insert a single budget...
                            if (oleDbCommand.ExecuteNonQuery() != 1)
                            {
                                // An insert that does not affect exactly one row stops the loop,
                                // and the rollback below then undoes the delete as well.
                                Fail = true;
                                break;
                            }
                        }
                    }
                }

                if (oleDbTransaction != null)
                {
                    if (Fail == true)
                    {
                        oleDbTransaction.Rollback();
                    }
                    else
                    {
                        oleDbTransaction.Commit();
                    }
                }

                OleDbConnection.Close();
            }
            catch (System.Exception ex)
            {
                // Rolls back the delete and any inserts, then rethrows wrapped; the cache refresh
                // below is not reached on this path.
                if (oleDbTransaction != null)
                    oleDbTransaction.Rollback();

                OleDbConnection.Close();
                throw new System.Exception("Could not save Budgets", ex);
            }

            // Refreshes the cache only after a commit or rollback. It runs even on the rollback
            // path, where the method returns false.
            SdlCache.Budgets = LoadAll();
            return !Fail;
        }
	}
}
