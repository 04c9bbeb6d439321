/*
 * Searches stored card transactions by venue, amount, card reference and currency, plus a filter
 * supplied by the caller, and returns each row as a transaction object. Failures are logged and
 * not rethrown, so callers get whatever rows were read, possibly none.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data.OleDb;

namespace LanteLio
{
    public class BidvestBanking
    {
        public static List<BidvestTransaction> Search(int VenueID, decimal Amount, string CreditCardReference, string CurrencyCode, string filter, DateTime pDate1, DateTime pDate2)
        {
            BidvestTransaction mTran;            
            List<BidvestTransaction> mTransactions = new List<BidvestTransaction>();
            string sql;
            OleDbConnection PConnection = DBCommands.newConnection();
            OleDbDataReader dr;

            try
            {
                sql = "SELECT TransactionID,VenueID,Amount,CreditCardReference,DateCreated,Comments,LordaliaPerc,CurrencyCode,ExchangeRate,Downloaded,AccountID,ReservationID,ContactID,Source_VenueID"
                                + " FROM BidvestTransactions";

                // The first clause is always a WHERE, so every later criterion can start with AND.
                // A VenueID of zero or below matches any row that has a source venue.
                if (VenueID > 0)
                {
                    sql += " WHERE Source_VenueID = " + VenueID.ToString();
                }
                else
                {
                    sql += " WHERE Source_VenueID IS NOT NULL";
                }
                if (Amount != 0)
                {
                    // InvariantCulture keeps a dot as the decimal separator whatever the server
                    // culture, so 12.5 is written as 12.5 rather than 12,5. An Amount of zero
                    // means no amount filter.
                    sql += " AND Amount=" + Amount.ToString(CultureInfo.InvariantCulture);
                }
                if (!string.IsNullOrEmpty(CreditCardReference))
                {
                    sql += " AND CreditCardReference=" + DBCommands.SQLSetString(CreditCardReference, false);
                }
                if (!string.IsNullOrEmpty(CurrencyCode))
                {
                    sql += " AND CurrencyCode=" + DBCommands.SQLSetString(CurrencyCode, false);
                }

                // filter is appended as raw SQL and should begin with AND. The two date parameters
                // below fill its ? placeholders in order: first pDate1, then pDate2.
                sql += filter;
                PConnection.Open();

                OleDbCommand Cmd = new OleDbCommand(sql, PConnection);
                Cmd.Parameters.Add("@Date1", OleDbType.Date).Value = pDate1;
                Cmd.Parameters.Add("@Date2", OleDbType.Date).Value = pDate2;

                dr = Cmd.ExecuteReader();

                while (dr.Read())
                {
                    mTran = new BidvestTransaction();
                    mTran.TransactionID = DBCommands.SQLGetId(dr, 0);
                    mTran.VenueID = DBCommands.SQLGetId(dr, 1);
                    mTran.Amount = dr.GetDecimal(2);
                    mTran.CreditCardReference = dr.GetString(3);
                    mTran.DateCreated = dr.GetDateTime(4);
                    // A NULL comment becomes an empty string.
                    mTran.Comments = (dr.IsDBNull(5) ? "" : dr.GetString(5));
                    mTran.LordaliaPerc = dr.GetFloat(6);
                    mTran.CurrencyCode = dr.GetString(7);
                    mTran.ExchangeRate = dr.GetDecimal(8);
                    mTran.Downloaded = dr.GetBoolean(9);
                    mTran.AccountID = DBCommands.SQLGetId(dr, 10);
                    mTran.ReservationID = DBCommands.SQLGetId(dr, 11);
                    mTran.ContactID = DBCommands.SQLGetId(dr, 12);
                    mTran.Source_VenueID = DBCommands.SQLGetId(dr, 13);

                    mTransactions.Add(mTran);
                }
                dr.Close();
                PConnection.Close();
                
            }
            catch (Exception ex)
            {
                // The exception is not rethrown. An error after some rows were read returns those
                // rows, and an error before reading returns an empty list.
                DBCommands.WriteLog(ex);
            }
            return mTransactions;
        }
    }
}
