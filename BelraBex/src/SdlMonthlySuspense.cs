// saves suspense details for gl month end
using System.Data.SqlClient;
using System;
using System.Collections.Generic;
using static BelraBex.Structs;

namespace BelraBex
{
  /// <summary>
  /// Static data access for the SdlMonthlySuspense and SdlMonthEnds tables. Each method opens its
  /// own connection and closes it on both the success path and the failure path.
  /// </summary>
  public class SdlMonthlySuspense
  {
    /// <summary>
    /// Loads every suspense row stored for one month end. Rows come back in whatever order SQL
    /// Server returns them, because the query has no ORDER BY.
    /// </summary>
    public static List<Structs.SuspenseDetails> GetSuspenseDetails(int pMonthEndID)
    {
      List<Structs.SuspenseDetails> ResultSet = new List<Structs.SuspenseDetails>();

      // A non-positive ID returns an empty list without touching the database, so callers never
      // receive null.
      if (pMonthEndID <= 0)
      {
        return ResultSet;
      }

      SuspenseDetails row;
      SqlCommand cmd;
      SqlDataReader OC;
      // The connection is created outside the try so that the catch can close it.
      SqlConnection conn = SBase.Utils.newConnection();

      try
      {
        cmd = new SqlCommand("SELECT SuspenseID,MonthEndID,ReservationID,PosTabID,ContactID,AccountID,Deposits,Payments,CreditNotes,DebtorsBalance,DateEffective" +
         " FROM SdlMonthlySuspense" +
         " WHERE MonthEndID=@MonthEndID", conn);
        cmd.Parameters.Add("@MonthEndID", System.Data.SqlDbType.Int).Value = pMonthEndID;

        conn.Open();
        OC = cmd.ExecuteReader();

        while (OC.Read())
        {
          row = new SuspenseDetails();
          // The ordinals must follow the column order in the SELECT. For example, index 6 is
          // Deposits, so adding or reordering a column means renumbering every read below it.
          row.SuspenseID = SBase.Utils.SQLGetId(OC, 0); //WARNING: getting the correct type e.g. GetXYZ(OC, 0) !
          row.MonthEndID = SBase.Utils.SQLGetId(OC, 1);
          row.ReservationID = SBase.Utils.SQLGetId(OC, 2);
          row.PosTabID = SBase.Utils.SQLGetId(OC, 3);
          row.ContactID = SBase.Utils.SQLGetId(OC, 4);
          row.AccountID = SBase.Utils.SQLGetId(OC, 5);
          row.Deposits = SBase.Utils.SQLGetDecimal(OC, 6);
          row.Payments = SBase.Utils.SQLGetDecimal(OC, 7);
          row.CreditNotes = SBase.Utils.SQLGetDecimal(OC, 8);
          row.DebtorsBalance = SBase.Utils.SQLGetDecimal(OC, 9);
          row.DateEffective = SBase.Utils.SQLGetDateTime(OC, 10);

          ResultSet.Add(row);
        }

        OC.Close();
        // cmd.Connection is the same conn opened above.
        cmd.Connection.Close();
      }
      catch (Exception e)
      {
        conn.Close();
        // The original error is kept as the inner exception.
        throw new Exception("Could not load Suspense Details", e);
      }

      return ResultSet;
    }

    /// <summary>
    /// Writes a month end's GL balances and its suspense rows in one transaction. It returns false
    /// when the ID is not positive or when no SdlMonthEnds row has that ID. Any other failure is
    /// rethrown.
    /// </summary>
    public static bool SaveGL(List<Structs.SuspenseDetails> pDetails, int pMonthEndID)
    {
      if (pMonthEndID <= 0)
      {
        return false;
      }

      int newSPUID = -1;
      bool Result = false;
      decimal closingBalance = 0;
      string SQLcmd;
      SqlConnection conn = SBase.Utils.newConnection();

      try
      {
        // The closing balance is the sum of DebtorsBalance over all rows. For example, 100.50, -20
        // and 5 give 85.50, and a null or empty list gives 0.
        if (pDetails != null && pDetails.Count > 0)
        {
          foreach (SuspenseDetails suspenseRow in pDetails) // extract closing balance from this row
          {
            closingBalance += suspenseRow.DebtorsBalance;
          }
        }

        // not same as update function in month end, as has to calculate closing balance based on opening balance the belongs to last months(updates first to avoid using parameter more than once - parameter name not unique) gl opening balance
        SQLcmd = "UPDATE SdlMonthEnds" +
          " SET GLOpenBalance=ISNULL((SELECT op.GLCloseBalance FROM SdlMonthEnds as op WHERE op.MonthEndID=@PrevID),0), GLCloseBalance=@CloseBalance, GLDateCreated = @Date" +
          " WHERE MonthEndID = @ID";

        conn.Open();
        SqlTransaction trans = conn.BeginTransaction();
        SqlCommand cmd = new SqlCommand(SQLcmd, conn, trans);

        cmd.Parameters.Add("@Date", System.Data.SqlDbType.DateTime).Value = System.DateTime.Now;
        // The previous month is taken to be the ID minus one. For ID 12, the opening balance is
        // month 11's GLCloseBalance, or 0 through ISNULL when month 11 has no row or a null
        // balance.
        cmd.Parameters.Add("@PrevID", System.Data.SqlDbType.Int).Value = pMonthEndID - 1;
        cmd.Parameters.Add("@CloseBalance", System.Data.SqlDbType.Money).Value = closingBalance;
        cmd.Parameters.Add("@ID", System.Data.SqlDbType.Int).Value = pMonthEndID;

        // Zero affected rows means the month end does not exist. Nothing is committed, so no
        // suspense rows get written.
        if (cmd.ExecuteNonQuery() <= 0)
        {
          conn.Close();
          return false;
        }

        SQLcmd = "INSERT INTO SdlMonthlySuspense (" +
        " SuspenseID,MonthEndID,ReservationID,PosTabID,ContactID,AccountID,Deposits,Payments,CreditNotes,DebtorsBalance,DateEffective)" +
        " VALUES (@SuspenseID,@MonthEndID,@ReservationID,@PosTabID,@ContactID,@AccountID,@Deposits,@Payments,@CreditNotes,@DebtorsBalance,@DateEffective)";

        // A null list is treated as empty, so only the month-end update is committed.
        foreach (SuspenseDetails suspenseRow in pDetails ?? new List<Structs.SuspenseDetails>())
        {
          // A fresh command is built for each row because the parameters are added each iteration,
          // and reusing one command would add duplicate parameter names.
          cmd = new SqlCommand(SQLcmd, conn, trans);

          newSPUID = SdlSequence.GetNextValue("SdlMonthlySuspense");
          // A non-positive ID throws, and the catch wraps the error. The commit below is never
          // reached, so none of this call's updates or inserts are committed.
          if (newSPUID <= 0)
          {
            throw new System.Exception("SdlMonthlySuspense: SuspenseID could not be retrieved from getNextValue() !");
          }

          cmd.Parameters.Add("@SuspenseID", System.Data.SqlDbType.Int).Value = newSPUID;
          // Each row keeps its own MonthEndID rather than pMonthEndID.
          cmd.Parameters.Add("@MonthEndID", System.Data.SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(suspenseRow.MonthEndID);
          cmd.Parameters.Add("@ReservationID", System.Data.SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(suspenseRow.ReservationID);
          cmd.Parameters.Add("@PosTabID", System.Data.SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(suspenseRow.PosTabID);
          cmd.Parameters.Add("@ContactID", System.Data.SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(suspenseRow.ContactID);
          cmd.Parameters.Add("@AccountID", System.Data.SqlDbType.Int).Value = SBase.Utils.SQLSetIdParm(suspenseRow.AccountID);
          
          cmd.Parameters.Add("@Deposits", System.Data.SqlDbType.Money).Value = suspenseRow.Deposits;
          cmd.Parameters.Add("@Payments", System.Data.SqlDbType.Money).Value = suspenseRow.Payments;
          cmd.Parameters.Add("@CreditNotes", System.Data.SqlDbType.Money).Value = suspenseRow.CreditNotes;
          cmd.Parameters.Add("@DebtorsBalance", System.Data.SqlDbType.Money).Value = suspenseRow.DebtorsBalance;
          cmd.Parameters.Add("@DateEffective", System.Data.SqlDbType.DateTime).Value = suspenseRow.DateEffective;

          cmd.ExecuteNonQuery();
        }
        // The commit happens only after the update and every insert have succeeded.
        trans.Commit();
        Result = true;
        conn.Close();
      }
      catch (Exception e)
      {
        conn.Close();
        throw new System.Exception("Could not save Suspense Details", e);
      }
      return Result;
    }

    /// <summary>
    /// Lists month ends still lacking a GL entry, starting from the lowest ID that has one. For
    /// example, if only IDs 3 and 4 have GLDateCreated set, then 5 and 6 are returned but 1 and 2
    /// are not. If no row has a GL date, the subquery falls back to -1, and any row with an ID of
    /// at least -1 and a null GLDateCreated qualifies.
    /// </summary>
    public static List<int> GetOutstandingGLMonthEndIDs()
    {
      List<int> ResultSet = new List<int>();

      SqlDataReader OC;
      SqlConnection conn = SBase.Utils.newConnection();

      try
      {
        SqlCommand cmd = new SqlCommand("SELECT Outstanding.MonthEndID" +
            " FROM SdlMonthEnds AS Outstanding" +
            " WHERE Outstanding.MonthEndID >= ISNULL((SELECT TOP 1 SUB.MonthEndID FROM SdlMonthEnds AS SUB WHERE SUB.GLDateCreated IS NOT NULL ORDER BY SUB.MonthEndID ASC), -1)" +
            " AND Outstanding.GLDateCreated IS NULL", conn);

        conn.Open();
        OC = cmd.ExecuteReader();

        while (OC.Read())
        {
          // Column 0 is the only selected column, Outstanding.MonthEndID.
          ResultSet.Add(SBase.Utils.SQLGetId(OC, 0)); //WARNING: getting the correct type e.g. GetXYZ(OC, 0) !
        }

        OC.Close();
        conn.Close();
      }
      catch (Exception e)
      {
        conn.Close();
        throw new Exception("Could not get outstanding GL MonthEndIDs", e);
      }

      return ResultSet;
    }
  }
}
