/*
 * Reads one row of the Clients table by ClientID through the SdlDB connection, either as a whole
 * BankClient via Load or as a single column via the static lookups. Each method returns a default
 * without querying when the id is zero or negative, and maps database NULL to that default. On
 * error it closes the connection, logs through SdlDB.WriteLog (ePayActive does not log) and
 * rethrows wrapped in a new Exception.
 */
using System;
using System.Text;
using System.Data.SqlClient;

namespace LANREVO
{
    /// <summary>
    /// Within this code instances come only from Load, and properties stay null on an instance for
    /// which no row was read.
    /// </summary>
    public class BankClient
    {
        public bool SMS { get; set; }
        public string Name { get; set; }
        public string UserGroup { get; set; }
        public string InvoiceText { get; set; }
        public string ApplicationID { get; set; }
        public string InvoiceLogoURL { get; set; }
        public string LiteApplicationID { get; set; }
        /// <summary>
        /// Returns SdlDB.ePayLive when the id is non-positive, when no Clients row matches, or when
        /// LiteApplicationID is NULL; for example, id 0 returns it without opening a connection.
        /// </summary>
        public static string GetePayID(int pVenueID)
        {
            string app = SdlDB.ePayLive;
            if (pVenueID <= 0)
                return app;
            SqlConnection conn1 = SdlDB.SHDConnection;
            try
            {
                string sql = "SELECT LiteApplicationID FROM Clients (NOLOCK) WHERE ClientID = " + pVenueID.ToString();
                conn1.Open();
                SqlCommand command = new SqlCommand(sql, conn1);
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    app = reader.IsDBNull(0) ? SdlDB.ePayLive : reader.GetString(0);
                }
                reader.Close();
                conn1.Close();
            }
            catch (Exception e)
            {
                // The connection is closed here as well because the Close calls in the try block
                // are skipped once a query throws.
                conn1.Close();
                SdlDB.WriteLog(e, pVenueID);
                throw new Exception("Could not load client details", e);
            }
            return app;
        }
        /// <summary>
        /// True only when a row with this ClientID has a non-null LiteApplicationID and an
        /// eCommerce flag that is non-null and true. A missing row, a NULL flag or a non-positive
        /// id all give false.
        /// </summary>
        public static bool ePayActive(int pVenueID)
        {
            bool app = false;
            SqlConnection conn1 = SdlDB.SHDConnection;
            if (pVenueID <= 0)
                return app;
            try
            {
                string sql = "SELECT eCommerce FROM Clients (NOLOCK) WHERE LiteApplicationID IS NOT NULL ";
                sql += "AND ClientID=" + pVenueID.ToString();
                conn1.Open();
                SqlCommand command = new SqlCommand(sql, conn1);
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    app = reader.IsDBNull(0) ? false : reader.GetBoolean(0);
                }
                reader.Close();
                conn1.Close();
            }
            catch (Exception e)
            {
                conn1.Close();
                throw new Exception("Could not load info", e);
            }
            return app;
        }
        /// <summary>
        /// Reads ApplicationID and returns an empty string, with no fallback id, when the id is
        /// non-positive, no row matches or the column is NULL.
        /// </summary>
        public static string GetmPayID(int pVenueID)
        {
            if (pVenueID <= 0)
                return "";
            string app = "";
            SqlDataReader reader;
            SqlConnection conn1 = SdlDB.SHDConnection;
            try
            {
                SqlCommand comm = new SqlCommand("SELECT ApplicationID FROM Clients (NOLOCK) WHERE ClientID = " + pVenueID.ToString(), conn1);
                conn1.Open();
                reader = comm.ExecuteReader();
                if (reader.Read())
                {
                    app = reader.IsDBNull(0) ? "" : reader.GetString(0);
                }
                reader.Close();
                conn1.Close();
            }
            catch (Exception e)
            {
                conn1.Close();
                SdlDB.WriteLog(e, pVenueID);
                throw new Exception("Could not load client details", e);
            }
            return app;
        }
        /// <summary>
        /// Returns an empty string for a non-positive id, a missing row or a NULL Name.
        /// </summary>
        public static string GetName(int pVenueID)
        {
            if (pVenueID <= 0)
                return "";
            string app = "";
            SqlDataReader reader;
            SqlConnection conn1 = SdlDB.SHDConnection;
            try
            {
                SqlCommand comm = new SqlCommand("SELECT Name FROM Clients (NOLOCK) WHERE ClientID = " + pVenueID.ToString(), conn1);
                conn1.Open();
                reader = comm.ExecuteReader();
                if (reader.Read())
                {
                    app = reader.IsDBNull(0) ? "" : reader.GetString(0);
                }
                reader.Close();
                conn1.Close();
            }
            catch (Exception e)
            {
                conn1.Close();
                SdlDB.WriteLog(e, pVenueID);
                throw new Exception("Could not load client details", e);
            }
            return app;
        }
        /// <summary>
        /// Returns a new BankClient whenever it does not throw. For a non-positive id or no
        /// matching row, its properties stay null and SMS false. Otherwise each NULL column becomes
        /// an empty string or false. Unlike the single-column lookups, this query has no NOLOCK
        /// hint.
        /// </summary>
        public static BankClient Load(int pVenueID)
        {
            BankClient mPay = new BankClient();
            if (pVenueID <= 0)
                return mPay;
            SqlConnection conn1 = SdlDB.SHDConnection;
            try
            {
                string sql = "SELECT Name,ApplicationID,InvoiceText,InvoiceLogoURL,BankingUserGroup,BankingSMS,LiteApplicationID ";
                sql += "FROM Clients WHERE ClientID = " + pVenueID.ToString();
                SqlCommand command = new SqlCommand(sql, conn1);
                conn1.Open();
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    mPay.Name = reader.IsDBNull(0) ? "" : reader.GetString(0);
                    mPay.ApplicationID = reader.IsDBNull(1) ? "" : reader.GetString(1);
                    mPay.InvoiceText = reader.IsDBNull(2) ? "" : reader.GetString(2);
                    mPay.InvoiceLogoURL = reader.IsDBNull(3) ? "" : reader.GetString(3);
                    // The BankingUserGroup and BankingSMS columns fill UserGroup and SMS.
                    mPay.UserGroup = reader.IsDBNull(4) ? "" : reader.GetString(4);
                    mPay.SMS = reader.IsDBNull(5) ? false : reader.GetBoolean(5);
                    mPay.LiteApplicationID = reader.IsDBNull(6) ? "" : reader.GetString(6);
                }
                reader.Close();
                conn1.Close();
            }
            catch (Exception e)
            {
                conn1.Close();
                SdlDB.WriteLog(e, pVenueID);
                throw new Exception("Could not load client", e);
            }
            return mPay;
        }
    }
}
