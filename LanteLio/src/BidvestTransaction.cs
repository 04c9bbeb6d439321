/*
 * Represents one stored card payment and carries the database operations on the transactions
 * table: listing venues with rows not yet downloaded, loading a venue's rows by the downloaded
 * flag, checking whether a payment already exists, flagging a row as downloaded, and inserting a
 * new row. Save only inserts and refuses objects that already have an ID; MarkDownloaded setting
 * the flag is the only update. The read queries use the NOLOCK hint. Each method opens its own
 * connection and, except Exist, closes it when an exception is caught, then logs it and throws a
 * wrapping one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data.OleDb;

namespace LanteLio
{
    public class BidvestTransaction
    {
        public int TransactionID { get; set; }
        public int AccountID { get; set; }
        public int ReservationID { get; set; }
        public int ContactID { get; set; }
        public int VenueID { get; set; }
        public int Source_VenueID { get; set; }
        public decimal Amount { get; set; }
        public string CreditCardReference { get; set; }
        public DateTime DateCreated { get; set; }
        public string Comments { get; set; }
        public float LordaliaPerc { get; set; }
        public string CurrencyCode { get; set; }
        public decimal ExchangeRate { get; set; }
        public bool Downloaded { get; set; }

        public BidvestTransaction()
        {
            Initialise();
        }

        /// <summary>
        /// IDs start at -1 to mean unset, which Save relies on: any TransactionID of zero or below
        /// is inserted. DateCreated starts at the current time, but Save overwrites it.
        /// </summary>
        public void Initialise()
        {
            TransactionID = -1;
            AccountID = -1;
            ReservationID = -1;
            ContactID = -1;
            VenueID = -1;
            Source_VenueID = -1;
            Amount = 0;
            CreditCardReference = "";
            DateCreated = DateTime.Now;
            Comments = "";
            LordaliaPerc = 0;
            CurrencyCode = "";
            ExchangeRate = 0;
            Downloaded = false;
        }        
        
        /// <summary>
        /// Returns each source venue that still has rows with Downloaded false, listed once.
        /// </summary>
        public static List<int> LoadAllVenueIDs()
        {
            List<int> VenueIDs = new List<int>();
            OleDbConnection PConnection = DBCommands.newConnection();

            try
            {
                PConnection.Open();
                // NOLOCK is a SQL Server table hint that reads without taking shared locks, so the
                // result can include rows written by transactions that have not yet committed.
                OleDbCommand mCmd = new OleDbCommand("SELECT DISTINCT(Source_VenueID) FROM BidvestTransactions WITH (NOLOCK) WHERE Downloaded = " + DBCommands.SQLSetBoolean(false), PConnection);
                OleDbDataReader dr = mCmd.ExecuteReader();

                while (dr.Read())
                {
                    VenueIDs.Add(DBCommands.SQLGetId(dr, 0));
                }
                dr.Close();
                PConnection.Close();
            }
            catch (Exception ex)
            {
                PConnection.Close();
                DBCommands.WriteLog(ex);
                throw new Exception("Could not load Clients", ex);
            }

            return VenueIDs;
        }

        /// <summary>
        /// pDownloaded picks which side of the flag to load; false returns the rows still waiting
        /// to be downloaded.
        /// </summary>
        public static List<BidvestTransaction> LoadAll(int pVenueID, bool pDownloaded)
        {
            BidvestTransaction mTran;
            List<BidvestTransaction> mTransactions = new List<BidvestTransaction>();

            // A venue ID of zero or below returns an empty list without opening a connection.
            if (pVenueID <= 0)
            {
                return mTransactions;
            }

            OleDbConnection PConnection = DBCommands.newConnection();
            try
            {
                // Rows are selected by Source_VenueID, not VenueID. The reader below maps columns
                // by their position in this list, so the two must change together.
                string mSelect = "SELECT TransactionID,VenueID,Amount,CreditCardReference,DateCreated,Comments,LordaliaPerc,CurrencyCode,ExchangeRate,Downloaded,AccountID,ReservationID,ContactID,Source_VenueID " 
                                + "FROM BidvestTransactions WITH (NOLOCK) WHERE Source_VenueID=" + pVenueID.ToString() + " AND Downloaded=" + DBCommands.SQLSetBoolean(pDownloaded);
                OleDbCommand mCmd = new OleDbCommand(mSelect, PConnection);
                PConnection.Open();
                OleDbDataReader dr = mCmd.ExecuteReader();
                while (dr.Read())
                {
                    mTran = new BidvestTransaction();
                    mTran.TransactionID = DBCommands.SQLGetId(dr, 0);
                    mTran.VenueID = DBCommands.SQLGetId(dr, 1);
                    mTran.Amount = dr.GetDecimal(2);
                    mTran.CreditCardReference = dr.GetString(3);
                    mTran.DateCreated = dr.GetDateTime(4);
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
                PConnection.Close();
                DBCommands.WriteLog(ex);
                throw new Exception("Could not load transactions", ex);
            }
            return mTransactions;
        }

        /// <summary>
        /// Matches a payment on card reference, source venue and exact amount, and on currency only
        /// when one is given. InvariantCulture keeps a dot as the decimal separator in the SQL.
        /// </summary>
        public static bool Exist(int pVenueID, string pCreditCardReference, decimal pAmount, string pCurrencyCode = "")
        {
            try
            {
                string whereSql = "WHERE CreditCardReference=" + DBCommands.SQLSetString(pCreditCardReference, false)
                                + " AND Source_VenueID=" + pVenueID.ToString() + " AND Amount=" + pAmount.ToString(CultureInfo.InvariantCulture);
                
                if (!string.IsNullOrEmpty(pCurrencyCode))
                    whereSql += " AND CurrencyCode=" + DBCommands.SQLSetString(pCurrencyCode, false);

                // Any matching row counts as existing, whether or not it has been downloaded.
                return DBCommands.countRows("BidvestTransactions", whereSql) > 0;
            }
            catch (Exception ex)
            {
                DBCommands.WriteLog(ex, pVenueID);
                throw new Exception("Could not check transactions", ex);
            }
        }

        /// <summary>
        /// IDs of zero or below return false without touching the database. Otherwise the result is
        /// true when at least one row was updated.
        /// </summary>
        public static bool MarkDownloaded(int pTranID)
        {
            if (pTranID <= 0)
            {
                return false;
            }

            Boolean retValue = false;
            OleDbConnection PConnection = DBCommands.newConnection();

            try
            {
                String sql = "UPDATE BidvestTransactions SET Downloaded=? WHERE TransactionID=" + pTranID.ToString();
                PConnection.Open();
                OleDbCommand mCmd = new OleDbCommand(sql, PConnection);
                mCmd.Parameters.Add("@Downloaded", OleDbType.Boolean).Value = true;
                retValue = (mCmd.ExecuteNonQuery() > 0);
                PConnection.Close();
            }
            catch (Exception ex)
            {
                PConnection.Close();
                DBCommands.WriteLog(ex);
                throw new Exception("Could not update Transaction", ex);
            }
            return retValue;
        }

        public bool Save()
        {
            // Once TransactionID is positive the object counts as saved, so calling Save again
            // returns false without writing anything.
            if (TransactionID > 0)
                return false; //Changes not allowed

            Boolean retValue = false;
            OleDbConnection PConnection = DBCommands.newConnection();

            try
            {
                // The ID is set before the insert runs. After a failed insert the object already
                // holds a positive ID, so a retry stops at the guard above.
                TransactionID = Sequence.getNextValue("BidvestTransactions");
                string sql = "INSERT INTO BidvestTransactions (TransactionID,VenueID,Source_VenueID,DateCreated,Amount,CreditCardReference,Comments,LordaliaPerc,CurrencyCode,"
                            + "ExchangeRate,Downloaded,AccountID,ReservationID,ContactID ) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

                // DateCreated is reset to the current time on both the object and the row,
                // whatever the caller set.
                DateCreated = DateTime.Now;

                PConnection.Open();
                OleDbCommand Cmd = new OleDbCommand(sql, PConnection);

                // Parameters are added in exactly the column order of the INSERT, because OleDb
                // binds each ? by position. ID and string values pass through DBCommands helpers
                // before binding.
                Cmd.Parameters.Add("@TransactionID", System.Data.OleDb.OleDbType.Integer).Value = DBCommands.SQLSetIdParm(TransactionID);
                Cmd.Parameters.Add("@VenueID", System.Data.OleDb.OleDbType.Integer).Value = DBCommands.SQLSetIdParm(VenueID);
                Cmd.Parameters.Add("@Source_VenueID", System.Data.OleDb.OleDbType.Integer).Value = DBCommands.SQLSetIdParm(Source_VenueID);
                Cmd.Parameters.Add("@DateCreated", System.Data.OleDb.OleDbType.Date).Value = DateCreated;
                Cmd.Parameters.Add("@Amount", System.Data.OleDb.OleDbType.Currency).Value = Amount;              
                Cmd.Parameters.Add("@CreditCardReference", System.Data.OleDb.OleDbType.VarChar).Value = DBCommands.SQLSetStringParm(CreditCardReference, false);
                Cmd.Parameters.Add("@Comments", System.Data.OleDb.OleDbType.VarChar).Value = DBCommands.SQLSetStringParm(Comments, false);
                Cmd.Parameters.Add("@LordaliaPerc", System.Data.OleDb.OleDbType.Double).Value = LordaliaPerc;
                Cmd.Parameters.Add("@CurrencyCode", System.Data.OleDb.OleDbType.VarChar).Value = DBCommands.SQLSetStringParm(CurrencyCode, false);
                Cmd.Parameters.Add("@ExchangeRate", System.Data.OleDb.OleDbType.Currency).Value = ExchangeRate;
                Cmd.Parameters.Add("@Downloaded", System.Data.OleDb.OleDbType.Boolean).Value = Downloaded;
                Cmd.Parameters.Add("@AccountID", System.Data.OleDb.OleDbType.Integer).Value = DBCommands.SQLSetIdParm(AccountID);
                Cmd.Parameters.Add("@ReservationID", System.Data.OleDb.OleDbType.Integer).Value = DBCommands.SQLSetIdParm(ReservationID);
                Cmd.Parameters.Add("@ContactID", System.Data.OleDb.OleDbType.Integer).Value = DBCommands.SQLSetIdParm(ContactID);

                retValue = Cmd.ExecuteNonQuery() == 1;
                PConnection.Close();

                // Logs only after exactly one row was inserted. The amount is formatted to two
                // places, so 12.5 becomes 12.50, and the entry is keyed by VenueID, while the
                // error path logs against Source_VenueID.
                if (retValue)
                    DBCommands.WriteLog("Payment Successful.\nReference: " + CreditCardReference + "\nAmount: " + Amount.ToString("0.00"), VenueID, false);
            }
            catch (Exception ex)
            {
                PConnection.Close();
                DBCommands.WriteLog(ex, Source_VenueID);
                throw new Exception("Error saving Transaction", ex);
            }
            return retValue;
        }
    }
}
