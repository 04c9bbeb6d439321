/*
 * Builds one SELECT over SdBankTransactions from whichever search criteria are set, runs it on a
 * new SdlDB connection and turns each row into a BankTransaction. A ClientID condition always
 * opens the WHERE clause, the other criteria follow joined with AND, and the caller's filter text
 * is appended last. Errors are logged and not rethrown, so a list is always returned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;

namespace LANREVO
{
    public class Banking
    {
        /// <summary>
        /// A ClientID of zero or less, an Amount of zero, or a null or empty text argument each
        /// leaves that criterion out. For example, ClientID 5, Amount 0 and Reference A1 give WHERE
        /// ClientID = 5 AND Reference= followed by the setString result for A1, then the filter.
        /// </summary>
        public static List<BankTransaction> Search(int ClientID, decimal Amount, string Reference, string HolderCell, string HolderEmail,
            string CardNumber, string filter, DateTime pDate1, DateTime pDate2)
        {
            BankTransaction trans;
            List<BankTransaction> list = new List<BankTransaction>();
            string sql;
            SqlDataReader reader;
            SqlConnection conn1 = SdlDB.newConnection();
            try
            {
                sql = "SELECT TransactionID,ClientID,DateCreated,Amount,Reference,HolderCell,HolderEmail,CardNumber ";
                sql += "FROM SdBankTransactions";
                if (ClientID > 0)
                    sql = sql + " WHERE ClientID = " + ClientID.ToString();
                else
                    sql += " WHERE ClientID IS NOT NULL";
                if (Amount != decimal.Zero)
                    sql = sql + " AND Amount=" + Amount.ToString();
                if (!string.IsNullOrEmpty(Reference))
                    sql = sql + " AND Reference=" + SdlDB.setString(Reference);
                if (!string.IsNullOrEmpty(HolderCell))
                    sql = sql + " AND HolderCell=" + SdlDB.setString(HolderCell);
                if (!string.IsNullOrEmpty(HolderEmail))
                    sql = sql + " AND HolderEmail=" + SdlDB.setString(HolderEmail);
                if (!string.IsNullOrEmpty(CardNumber))
                {
                    // Matches card numbers that begin or end with the given text, so either the
                    // leading or the trailing digits can be searched. The value is bound as
                    // @CardNumber further down.
                    sql = sql + " AND (CardNumber LIKE @CardNumber + '%'";
                    sql = sql + " OR CardNumber LIKE '%' + @CardNumber)";
                }
                // The filter is joined with no separator, so it must begin with its own space and
                // keyword. It is the only part of the text that can refer to @Date1 and @Date2.
                sql += filter;
                SqlCommand command = new SqlCommand(sql, conn1);
                // Both date parameters are bound on every call, although the conditions built
                // above never use them.
                command.Parameters.Add("@Date1", System.Data.SqlDbType.DateTime).Value = pDate1;
                command.Parameters.Add("@Date2", System.Data.SqlDbType.DateTime).Value = pDate2;
                if (!string.IsNullOrEmpty(CardNumber))
                    command.Parameters.Add("@CardNumber", System.Data.SqlDbType.VarChar).Value = CardNumber;
                conn1.Open();
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    trans = new BankTransaction();
                    trans.TransactionID = SdlDB.SQLGetId(reader, 0);
                    trans.ClientID = SdlDB.SQLGetId(reader, 1);
                    trans.DateCreated = reader.GetDateTime(2);
                    trans.Amount = SdlDB.SQLGetDecimal(reader, 3);
                    trans.Reference = reader.IsDBNull(4) ? "" : reader.GetString(4);
                    trans.HolderCell = reader.IsDBNull(5) ? "" : reader.GetString(5);
                    trans.HolderEmail = reader.IsDBNull(6) ? "" : reader.GetString(6);
                    trans.CardNumber  = reader.IsDBNull(7) ? "" : reader.GetString(7);
                    list.Add(trans);
                }
                reader.Close();
                conn1.Close();
            }
            catch (Exception e)
            {
                // The error is only logged. The list is returned with whatever rows were added
                // before the failure, so callers get the same kind of result as from an empty
                // search.
                SdlDB.WriteLog(e);
            }
            return list;
        }
    }
}
