/*
 * Gathers reservation data for the point-of-sale side, copies contact comments into reservation
 * remarks, saves deposit values, reports uninvoiced folios, builds change-log lines between a
 * stored and an edited reservation, and validates a reservation. Each static method opens its own
 * SqlConnection from Utils.newConnection and builds its SQL text by concatenation. Shared contact
 * and account tables are named through SdlCache.GetSharedTableName. The database methods rethrow
 * any failure wrapped in a new Exception that carries a short message and the original error.
 * Venue settings from SdlCache.ActiveVenue change what the report, log and check methods produce,
 * and DoAllChecks, the only instance method, returns the first failing check for this reservation.
 */
using SBase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace BelraBex
{
    using static BelraBex.Enums;
    using SdlEnums = BelraBex.Enums;
    using static BelraBex.Structs;

    public partial class SdhReservation
    {
        /// <summary>
        /// Returns one ReserTagInfo per chargeable party on each reservation that is active,
        /// checked in, not a conference room and not POS-blocked. Parties are the Other, Agent and
        /// Agent2 accounts, the main contact, extra bill accounts for conferences, and further
        /// linked contacts. The main query yields one row per linked contact, so only a
        /// reservation's first row produces the account entries and later rows add contact names.
        /// Accounts or contacts with their POS block flag set are left out.
        /// </summary>
        public static List<ReserTagInfo> LoadPosReservations()
        {
            // Entries are added in reader order with no sorting, so one account can appear under
            // several reservations.
            List<ReserTagInfo> retRes = new List<ReserTagInfo>();

            // Two connections are held because conn keeps resReader open for the whole loop while
            // the bill-account query needs a reader of its own. SqlClient allows one open reader
            // per connection unless multiple active result sets are enabled.
            using (SqlConnection conn = Utils.newConnection())
            using (SqlConnection posConn = Utils.newConnection())
            {
                try
                {
                    // Columns are read by index below: 0 reservation id, 1 conference flag, 2-3
                    // product name and description, 4-5 arrival and departure, 6 linked contact,
                    // 7-9 Other, Agent and Agent2 accounts, 10 group name, 11-12 linked contact
                    // first and last name, 13-15 POS block flags of accounts 7-9, and 16 the block
                    // flag of the contact stored on the reservation itself. Moving or adding a
                    // column shifts every index. Non-conference rows also need HaveAccount set on
                    // the link.
                    string sqlString = "SELECT " +
                        "SdReservations.ReservationID," +
                        "SdReservations.IsConference," +
                        "SdlProducts.Name," +
                        "SdlProducts.Description," +
                        "SdReservations.DateArrival," +
                        "SdReservations.DateDepart," +
                        "SxReservationContacts.ContactID," +
                        "SdReservations.Other_AccountID," +
                        "SdReservations.Agent_AccountID," +
                        "SdReservations.Agent2_AccountID," +
                        "SdReservations.GroupName," +
                        "(SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".Firstname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SxReservationContacts.ContactID)," +
                        "(SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SxReservationContacts.ContactID)," +
                        "(SELECT BlockPOS FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdReservations.Other_AccountID) AS BlockOtherFromPOS," +
                        "(SELECT BlockPOS FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdReservations.Agent_AccountID) AS BlockAgentFromPOS," +
                        "(SELECT BlockPOS FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdReservations.Agent2_AccountID) AS BlockAgent2FromPOS," +
                        "(SELECT BlockFromPOS FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdReservations.ContactID) AS BlockContactFromPOS " +
                        "FROM SdReservations " +
                        "INNER JOIN SxReservationContacts ON SxReservationContacts.ReservationID=SdReservations.ReservationID " +
                        "FULL OUTER JOIN SdlProducts ON SdlProducts.ProductID=SdReservations.ProductID " +
                        "WHERE " +
                        "SdReservations.IsActive=" + Utils.SQLBoolean(true) + " " +
                        "AND SdReservations.IsConfRoom=" + Utils.SQLBoolean(false) + " " +
                        "AND SdReservations.POSBlock=" + Utils.SQLBoolean(false) + " " +
                        "AND (SdReservations.IsConference=" + Utils.SQLBoolean(true) + " OR (SdReservations.IsConference=" + Utils.SQLBoolean(false) + " AND SxReservationContacts.HaveAccount=" + Utils.SQLBoolean(true) + "))" +
                        " AND SdReservations.ReservationStatusID=" + (int)ReservationStatus.CheckedIn + "";

                    int resId;
                    bool isConference;
                    string room;
                    DateTime arr, dep;
                    ReserTagInfo resInfo;
                    // Holds the reservation ids already expanded, so a reservation with several
                    // linked contacts gets its account entries only once.
                    List<int> usedReservations = new List<int>();

                    conn.Open();

                    using (SqlCommand resCmd = new SqlCommand(sqlString, conn))
                    using (SqlDataReader resReader = resCmd.ExecuteReader())
                    {
                        while (resReader.Read())
                        {
                            resId = Utils.SQLGetId(resReader, 0);
                            // GetBoolean is read directly, so this column must hold a value rather
                            // than NULL.
                            isConference = resReader.GetBoolean(1);
                            // The room label joins product name and description with ' - '.
                            // Conference entries use the fixed text 'Conference' instead.
                            room = Utils.SQLGetString(resReader, 2).Trim() + " - " + Utils.SQLGetString(resReader, 3).Trim(); // Product Details
                            arr = Utils.SQLGetDateTime(resReader, 4);
                            dep = Utils.SQLGetDateTime(resReader, 5);

                            // This is the first row of this reservation, so the account-level and
                            // main-contact entries are built here.
                            if (!usedReservations.Contains(resId))
                            {
                                usedReservations.Add(resId);

                                // For a conference, the Other account is billed when set and the
                                // contact is used otherwise. The Agent account and the extra
                                // bill-account rows are added in both cases.
                                if (isConference)
                                {
                                    int accId = Utils.SQLGetId(resReader, 7);
                                    if (accId > 0)
                                    {
                                        // Column 13 is the Other account's POS block flag. A
                                        // blocked Other account is skipped without falling back to
                                        // the contact.
                                        if (!resReader.GetBoolean(13))// Dont Block FromPOS
                                        {
                                            resInfo = new ReserTagInfo()
                                            {
                                                ResID = resId,
                                                IsConference = true,
                                                Room = "Conference",
                                                Arrival = arr,
                                                Departure = dep,
                                                ContactID = Utils.SQLGetId(resReader, 6),
                                                AccountID = accId,//Account
                                                Name = SdlAccount.GetName(accId).Trim()
                                            };

                                            retRes.Add(resInfo);
                                        }
                                    }
                                    else
                                    {
                                        // With no Other account, the entry uses the linked contact
                                        // from column 6 and the names in columns 11-12. The skip
                                        // test reads column 16, the block flag of the contact
                                        // stored on the reservation.
                                        if (!resReader.GetBoolean(16))  // Dont Block FromPOS
                                        {
                                            resInfo = new ReserTagInfo()
                                            {
                                                ResID = resId,
                                                IsConference = true, //In this case its aconference
                                                Room = "Conference",
                                                Arrival = arr,
                                                Departure = dep,
                                                ContactID = Utils.SQLGetId(resReader, 6),
                                                AccountID = -1,
                                                Name = resReader.GetString(11).Trim() + " " + resReader.GetString(12).Trim()
                                            };
                                            retRes.Add(resInfo);
                                        }
                                    }

                                    // The Agent account is added only when it is set, not blocked
                                    // (column 14) and different from the Other account, so an
                                    // account holding both roles is listed once. Example: Other 12
                                    // and Agent 12 give one entry, while Other 12 and Agent 30
                                    // give two.
                                    int acc2Id = Utils.SQLGetId(resReader, 8);
                                    if ((acc2Id > 0) && !resReader.GetBoolean(14) && accId != acc2Id)
                                    {
                                        resInfo = new ReserTagInfo()
                                        {
                                            ResID = resId,
                                            IsConference = true,
                                            Room = "Conference",
                                            Arrival = arr,
                                            Departure = dep,
                                            ContactID = Utils.SQLGetId(resReader, 6),
                                            AccountID = acc2Id, //Account
                                            Name = SdlAccount.GetName(acc2Id).Trim()
                                        };
                                        retRes.Add(resInfo);
                                    }

                                    // These are the conference's extra bill accounts. A row is
                                    // kept when either its contact or its account is not
                                    // POS-blocked. The reservation id is formatted into the SQL
                                    // text by Utils.SQLSetIdParm.
                                    string sqlBills = "SELECT S.ContactID,S.AccountID " +
                                        "FROM SxReservationBillAccounts S " +
                                        "WHERE S.ReservationID=" + Utils.SQLSetIdParm(resId) + " " +
                                        "AND (S.ContactID IN (SELECT ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE C.ContactID=S.ContactID AND BlockFromPOS=" + Utils.SQLBoolean(false) + ") " +
                                        "OR S.AccountID IN (SELECT AccountID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " A WHERE A.AccountID=S.AccountID AND BlockPOS=" + Utils.SQLBoolean(false) + "))";

                                    // posConn is opened and closed once per conference
                                    // reservation, so it is already closed when the next
                                    // conference opens it again.
                                    posConn.Open();
                                    using (SqlCommand billsCmd = new SqlCommand(sqlBills, posConn))
                                    using (SqlDataReader billsReader = billsCmd.ExecuteReader())
                                    {
                                        while (billsReader.Read())
                                        {
                                            resInfo = new ReserTagInfo()
                                            {
                                                ResID = resId,
                                                IsConference = true,
                                                Room = "Conference",
                                                Arrival = arr,
                                                Departure = dep,
                                                ContactID = Utils.SQLGetId(billsReader, 0),
                                                AccountID = Utils.SQLGetId(billsReader, 1)
                                            };

                                            // The name prefers the account. A contact name is used
                                            // only when no account id is set, and with neither id
                                            // the Name stays at its default.
                                            if (resInfo.AccountID > 0)
                                            {
                                                resInfo.Name = SdlAccount.GetName(resInfo.AccountID).Trim();
                                            }
                                            else if (resInfo.ContactID > 0)
                                            {
                                                resInfo.Name = SdlContact.GetNameSurname(resInfo.ContactID);
                                            }
                                            retRes.Add(resInfo);
                                        }
                                    }
                                    posConn.Close();
                                }
                                else
                                {
                                    // For a non-conference booking, up to three account entries
                                    // (Other, Agent, Agent2) are built, then the main-contact
                                    // entry. Account entries carry ContactID -1, so they point at
                                    // the account alone.
                                    if ((Utils.SQLGetId(resReader, 7) > 0) && !resReader.GetBoolean(13))// Dont Block FromPOS
                                    {
                                        int accID = Utils.SQLGetId(resReader, 7);
                                        resInfo = new ReserTagInfo()
                                        {
                                            ResID = resId,
                                            IsConference = false,
                                            Room = room,
                                            Arrival = arr,
                                            Departure = dep,
                                            ContactID = -1,
                                            AccountID = accID, //Account
                                            Name = SdlAccount.GetName(accID).Trim()
                                        };

                                        retRes.Add(resInfo);
                                    }

                                    // The Agent account is added only when it differs from the
                                    // Other account. Column 14 is its block flag.
                                    if (Utils.SQLGetId(resReader, 8) > 0 && Utils.SQLGetId(resReader, 7) != Utils.SQLGetId(resReader, 8))
                                    {
                                        if (!resReader.GetBoolean(14))// Dont Block FromPOS
                                        {
                                            int accId = Utils.SQLGetId(resReader, 8);
                                            resInfo = new ReserTagInfo()
                                            {
                                                ResID = resId,
                                                IsConference = isConference,
                                                Room = room,
                                                Arrival = arr,
                                                Departure = dep,
                                                ContactID = -1,
                                                AccountID = accId, //Account
                                                Name = SdlAccount.GetName(accId).Trim()
                                            };
                                            retRes.Add(resInfo);
                                        }
                                    }

                                    // Agent2 must differ from both Other and Agent. Example: Other
                                    // 5, Agent 7 and Agent2 7 add entries for 5 and 7 only, and
                                    // column 15 can still skip Agent2.
                                    if (Utils.SQLGetId(resReader, 9) > 0 && Utils.SQLGetId(resReader, 9) != Utils.SQLGetId(resReader, 7) && Utils.SQLGetId(resReader, 9) != Utils.SQLGetId(resReader, 8)) //Payment responsibled2
                                    {
                                        if (!resReader.GetBoolean(15))// Dont Block FromPOS
                                        {
                                            int accId = Utils.SQLGetId(resReader, 9);
                                            resInfo = new ReserTagInfo()
                                            {
                                                ResID = resId,
                                                IsConference = false,
                                                Room = room,
                                                Arrival = arr,
                                                Departure = dep,
                                                ContactID = -1,
                                                AccountID = accId, //Account
                                                Name = SdlAccount.GetName(accId).Trim()
                                            };
                                            retRes.Add(resInfo);
                                        }
                                    }

                                    // The block flag of the reservation's own contact (column 16)
                                    // gates the entry built from the linked contact in column 6
                                    // and the names in 11-12.
                                    if (!resReader.GetBoolean(16))// Dont Block FromPOS
                                    {
                                        resInfo = new ReserTagInfo()
                                        {
                                            ResID = resId,
                                            IsConference = false,
                                            Room = room,
                                            Arrival = arr,
                                            Departure = dep,
                                            ContactID = Utils.SQLGetId(resReader, 6),
                                            AccountID = -1,
                                            Name = Utils.SQLGetString(resReader, 11).Trim() + " " + Utils.SQLGetString(resReader, 12).Trim()
                                        };
                                        retRes.Add(resInfo);
                                    }
                                }
                            }
                            else
                            {
                                //We just need contact names
                                resInfo = new ReserTagInfo()
                                {
                                    ResID = resId,
                                    IsConference = isConference,
                                    Room = room,
                                    Arrival = arr,
                                    Departure = dep,
                                    ContactID = Utils.SQLGetId(resReader, 6),
                                    AccountID = -1,
                                };

                                // Later rows of the same reservation add one entry per further
                                // linked contact, with no POS-block test. Conferences label these
                                // entries with the group name from column 10 instead of the
                                // contact name.
                                if (isConference)
                                    resInfo.Name = Utils.SQLGetString(resReader, 10).Trim();
                                else
                                    resInfo.Name = Utils.SQLGetString(resReader, 11).Trim() + " " + Utils.SQLGetString(resReader, 12).Trim();

                                retRes.Add(resInfo);
                            }
                        }
                    }

                    conn.Close();
                }
                catch (Exception e)
                {
                    // On any failure both connections are closed, the error is logged to the
                    // DiaSys log and rethrown wrapped. Callers therefore get either the full list
                    // or an exception, never a partial list.
                    conn.Close();
                    posConn.Close();
                    Utils.WriteLog(e, Utils.LogType.DiaSys);
                    throw new Exception("Could not find reservations", e);
                }
            }

            return retRes;
        }
        /// <summary>
        /// Copies a contact's comment into the Remarks of every reservation linked to that contact,
        /// as a line 'Firstname Lastname comment'. When the contact's previous comment line is
        /// found in a reservation's remarks, it is replaced in place; otherwise the new line is
        /// appended. Returns true when each UPDATE changed a row, or when no linked reservation
        /// exists.
        /// </summary>
        public static bool UpdateContactRemarks(SdlContact pContact, string pOldSpecReq)
        {
            // Nothing is attempted when the contact is unsaved or when both the old and new
            // comments are empty, and false here means no database work was done.
            if (pContact.ContactID <= 0 ||
                (string.IsNullOrEmpty(pOldSpecReq) && string.IsNullOrEmpty(pContact.Comment)))
                return false;

            // The old and new lines are built the same way, so the old one can be found by plain
            // substring search. Example: Firstname X, Lastname Y, old 'Early' and new 'Late' give
            // 'X Y Early' and 'X Y Late'. An empty old comment stays empty and so never matches.
            pOldSpecReq = string.IsNullOrEmpty(pOldSpecReq) ? string.Empty : pContact.Firstname + " " + pContact.Lastname + " " + pOldSpecReq;
            string sNewSpecReq = pContact.Firstname + " " + pContact.Lastname + " " + pContact.Comment;

            // Gets an entry for each UPDATE that changed no rows, so an empty list at the end
            // means success.
            List<bool> Result = new List<bool>();
            string sql;
            List<SdhReservation> dbRes = new List<SdhReservation>();
            try
            {
                // Reads each linked reservation's id and current remarks with NOLOCK hints. All
                // rows are buffered into dbRes before any update runs, so this reader is closed
                // before writing starts.
                sql = "SELECT ReservationID, Remarks FROM SdReservations (NOLOCK) " +
                    "WHERE ReservationID IN (SELECT ReservationID FROM SxReservationContacts (NOLOCK) " +
                    "WHERE ContactID = " + pContact.ContactID + ")";

                using (SqlConnection conn = Utils.newConnection())
                {
                    using (SqlCommand comm = new SqlCommand(sql, conn))
                    {
                        conn.Open();
                        using (SqlDataReader reader = comm.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                SdhReservation curRes = new SdhReservation();
                                curRes.ReservationID = Utils.SQLGetId(reader, 0);
                                curRes.Remarks = Utils.SQLGetString(reader, 1);
                                dbRes.Add(curRes);
                            }
                        }
                    }
                }

                // A second connection is opened for the updates and reused for each of them.
                if (dbRes != null && dbRes.Count > 0)
                {
                    using (SqlConnection conn = Utils.newConnection())
                    {
                        conn.Open();

                        foreach (SdhReservation res in dbRes)
                        {
                            string sNewResRemarks = string.Empty;

                            // When remarks exist, the new line is appended if no old line is known
                            // or the old line is not in the text; the text is left unchanged if
                            // the new comment is empty. Otherwise the old line is replaced.
                            // Example: 'VIP\r\nX Y Early' becomes 'VIP\r\nX Y Late', and 'VIP'
                            // becomes 'VIP\r\nX Y Late'.
                            if (!string.IsNullOrEmpty(res.Remarks))
                            {
                                if (string.IsNullOrEmpty(pOldSpecReq) || !res.Remarks.Contains(pOldSpecReq))
                                {
                                    if (string.IsNullOrEmpty(pContact.Comment))
                                    {
                                        sNewResRemarks = res.Remarks;
                                    }
                                    else
                                        sNewResRemarks = res.Remarks + "\r\n" + sNewSpecReq;
                                }
                                else
                                    sNewResRemarks = res.Remarks.Replace(pOldSpecReq, sNewSpecReq);
                            }
                            else
                            {
                                // Empty remarks get a leading CRLF that the trimming below strips
                                // again, leaving just the new line.
                                sNewResRemarks = "\r\n" + sNewSpecReq;
                            }

                            // Each of these tests removes two characters, which treats line ends
                            // as CRLF pairs. A leading or trailing '\r\n' is removed once.
                            if (sNewResRemarks.StartsWith("\r"))
                            {
                                sNewResRemarks = sNewResRemarks.Substring(2);
                            }
                            if (sNewResRemarks.StartsWith("\n"))
                            {
                                sNewResRemarks = sNewResRemarks.Substring(2);
                            }
                            if (sNewResRemarks.EndsWith("\n"))
                            {
                                sNewResRemarks = sNewResRemarks.Substring(0, sNewResRemarks.Length - 2);
                            }
                            if (sNewResRemarks.EndsWith("\r"))
                            {
                                sNewResRemarks = sNewResRemarks.Substring(0, sNewResRemarks.Length - 2);
                            }

                            // The remarks text is sent as an NVarChar parameter, so quotes and
                            // line breaks in it need no escaping. The reservation id is
                            // concatenated into the SQL.
                            sql = "UPDATE SdReservations SET Remarks = @Remarks " +
                                "WHERE ReservationID = " + res.ReservationID;

                            using (SqlCommand comm = new SqlCommand(sql, conn))
                            {
                                comm.Parameters.Add("@Remarks", SqlDbType.NVarChar).Value = sNewResRemarks;
                                // An update that changes no rows, such as one for a reservation
                                // deleted since the read, records a failure while the loop carries
                                // on with the rest.
                                if (comm.ExecuteNonQuery() <= 0)
                                    Result.Add(true);
                            }
                        }
                    }
                }

                return Result.Count == 0;
            }
            catch (Exception e)
            {
                // A failure part-way through is rethrown wrapped. Updates already executed stay
                // written, because no transaction surrounds the loop.
                throw new Exception("Could not Update Contact Remarks", e);
            }
        }
        /// <summary>
        /// Writes the deposit date, percentage, amount and custom flag for one reservation. Returns
        /// false without touching the database when the id is not positive. Otherwise returns true
        /// only when exactly one row was updated.
        /// </summary>
        public static bool SaveDepositValues(ReservationDepositValues pDepVals)
        {
            if (pDepVals.ReservationID <= 0)
                return false;

            bool sqlResult = false;

            try
            {
                using (SqlConnection conn = Utils.newConnection())
                {
                    conn.Open();

                    // The CASE tests the new deposit date. If the new date is after arrival,
                    // arrival is written instead.
                    SqlCommand cmd = new SqlCommand("UPDATE SdReservations SET " +
                        "DepositDate=(CASE When @DepositDate > DateArrival THEN DateArrival Else @DepositDate END)," +
                        "DepositPercentage=@DepositPercentage," +
                        "DepositAmount=@DepositAmount," +
                        "CustomDeposit=" + Utils.SQLBoolean(pDepVals.CustomDeposit) + " " +
                        "WHERE ReservationID=" + pDepVals.ReservationID, conn);
                    // Only the date part is sent, so the time of day is dropped before the CASE
                    // compares it with DateArrival. Example: a deposit date after arrival saves
                    // the arrival value instead, while a date on or before arrival is saved as
                    // given.
                    cmd.Parameters.Add("@DepositDate", SqlDbType.DateTime).Value = pDepVals.DepositDate.Date;
                    // The percentage goes in as SQL real, a single-precision float, while the
                    // amount is sent as decimal.
                    cmd.Parameters.Add("@DepositPercentage", SqlDbType.Real).Value = pDepVals.DepositPercentage;
                    cmd.Parameters.Add("@DepositAmount", SqlDbType.Decimal).Value = pDepVals.DepositAmount;

                    sqlResult = (cmd.ExecuteNonQuery() == 1);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not Update Reservation Deposit Values", e);
            }
            return sqlResult;
        }
        /// <summary>
        /// Lists reservations that still have uninvoiced charges, one entry per folio, or returns
        /// their count. The return type is object: an int when pDoCount is true and a
        /// List&lt;UnInvoicedCheckedOutReservations&gt; otherwise, so callers must cast to match.
        /// With both include flags false no query runs, and the result is an empty list or 0.
        /// </summary>
        public static object GetUnInvoicedCheckedOutResers(bool pDoCount, DateTime pStartDate, bool pInclActiveOut, bool pInclInHouse)
        {
            string whereCheckOutResStat = string.Empty;
            string sql = string.Empty;
            List<UnInvoicedCheckedOutReservations> dbResults = new List<UnInvoicedCheckedOutReservations>();
            UnInvoicedCheckedOutReservations res = new UnInvoicedCheckedOutReservations();
            // Holds the folios already added. Together with the GROUP BY, this keeps one entry per
            // reservation.
            List<int> usedFolios = new List<int>();

            if (pInclInHouse || pInclActiveOut)
            {
                // Columns are read by index below: 0 id, 1 product label, 2 guest name, 3 group
                // name, 4-5 dates, 6 status, 7 uninvoiced total, 8 Agent account. The guest name
                // is the Agent account's name followed by the contact's name in brackets when an
                // Agent account is set, and the contact's name alone otherwise. The total sums
                // non-cancelled reservation transactions that are not on a non-cancelled invoice,
                // with no expense or payment type filter, unlike the outer WHERE.
                sql = "SELECT " +
                    "SdReservations.ReservationID," +
                    "(SELECT P.Name + ' - ' + P.Description FROM SdlProducts P WHERE P.ProductID=SdReservations.ProductID)," +
                    "CASE WHEN (SdReservations.Agent_AccountID IS NOT NULL AND SdReservations.Agent_AccountID > 0) THEN A.Name + ' (' + C.Firstname + ' ' + C.Lastname + ')'  " +
                    "ELSE " +
                    " (C.Firstname + ' ' + C.Lastname) END," +
                    "SdReservations.GroupName," +
                    "SdReservations.DateArrival," +
                    "SdReservations.DateDepart," +
                    "SdReservations.ReservationStatusID," +
                    "(SELECT SUM(T.Amount) FROM SdTransactions T " +
                    "WHERE T.Cancel_TransactionID IS NULL AND T.ReservationID IS NOT NULL AND T.ReservationID=SdReservations.ReservationID AND " +
                    "T.TransactionID NOT IN (SELECT SX.TransactionID FROM SxInvoiceTransaction SX WHERE SX.IsCancelled=" + Utils.SQLBoolean(false) + ") AND " +
                    "(ReservationstatusID=" + (int)ReservationStatus.CheckedOut + " OR ReservationStatusID=" + (int)ReservationStatus.CheckedIn + ")) " +
                    "AS TotalUninvoicedBalance,SdReservations.Agent_AccountID";

                // The account join matches only the agent account column. Any repeated rows of a
                // booking are collapsed by folio further down.
                sql += " FROM SdTransactions " +
                    "INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID " +
                    "INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " C ON SdReservations.ContactID=C.ContactID " +
                    "LEFT JOIN " + SdlCache.GetSharedTableName("SdAccounts") + " A ON SdReservations.Agent_AccountID=A.AccountID " +
                    "WHERE SdTransactions.Cancel_TransactionID IS NULL AND ExpenseTypeID IS NULL AND PaymentTypeID IS NULL AND SdTransactions.ReservationID IS NOT NULL AND NOT EXISTS " +
                    "(SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) +
                    " AND SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID)";

                // A start date keeps only reservations departing strictly before that day, and
                // DateTime.MinValue means no date limit. The @Date parameter is added below under
                // the same test, so the two conditions must stay in step.
                if (pStartDate != DateTime.MinValue)
                {
                    sql += " AND SdReservations.DateDepart < @Date";
                }

                // The status filter depends on the flags: active-out alone gives CheckedOut,
                // in-house alone gives CheckedIn, and both give either. When the venue does not
                // allow check-out without an invoice, ActiveIn is added to each set.
                if (pInclActiveOut)
                {
                    if (pInclInHouse)
                    {
                        if (SdlCache.ActiveVenue.AllowCheckOutWithoutInvoice)
                        {
                            whereCheckOutResStat = " AND (ReservationstatusID=" + (int)ReservationStatus.CheckedOut + " OR ReservationStatusID=" + (int)ReservationStatus.CheckedIn + ")";
                        }
                        else
                        {
                            whereCheckOutResStat = " AND (ReservationstatusID=" + (int)ReservationStatus.CheckedOut + " OR ReservationStatusID=" + (int)ReservationStatus.CheckedIn + " OR ReservationStatusID=" + (int)ReservationStatus.ActiveIn + ")";
                        }
                    }
                    else
                    {
                        if (SdlCache.ActiveVenue.AllowCheckOutWithoutInvoice)
                        {
                            whereCheckOutResStat = " AND ReservationstatusID=" + (int)ReservationStatus.CheckedOut;
                        }
                        else
                        {
                            whereCheckOutResStat = " AND (ReservationstatusID=" + (int)ReservationStatus.CheckedOut + " OR ReservationStatusID=" + (int)ReservationStatus.ActiveIn + ")";
                        }
                    }
                }
                else
                {
                    if (pInclInHouse)
                    {
                        if (SdlCache.ActiveVenue.AllowCheckOutWithoutInvoice)
                        {
                            whereCheckOutResStat = " AND ReservationstatusID=" + (int)ReservationStatus.CheckedIn;
                        }
                        else
                        {
                            whereCheckOutResStat = " AND (ReservationstatusID=" + (int)ReservationStatus.CheckedIn + " OR ReservationStatusID=" + (int)ReservationStatus.ActiveIn + ")";
                        }
                    }
                }

                sql += whereCheckOutResStat;
                // Grouping collapses the one-row-per-transaction join to one row per reservation.
                // SQL requires every non-aggregated selected column to be in this list, so any new
                // column must be added here too.
                sql += " GROUP BY SdReservations.ReservationID, SdReservations.ProductID, A.Name, C.Firstname, C.Lastname, SdReservations.GroupName, SdReservations.DateArrival, SdReservations.DateDepart, SdReservations.ReservationStatusID, SdReservations.Agent_AccountID " +
                    "ORDER BY SdReservations.ReservationID";

                try
                {
                    using (SqlConnection conn = Utils.newConnection())
                    {
                        conn.Open();
                        using (SqlCommand comm = new SqlCommand(sql, conn))
                        {
                            // A timeout of 0 lets the command run with no time limit.
                            comm.CommandTimeout = 0;
                            if (pStartDate != DateTime.MinValue)
                            {
                                comm.Parameters.Add("@Date", SqlDbType.DateTime).Value = pStartDate.Date;
                            }

                            using (SqlDataReader dataReader = comm.ExecuteReader())
                            {
                                while (dataReader.Read())
                                {
                                    res = new UnInvoicedCheckedOutReservations();
                                    res.Folio = Utils.SQLGetId(dataReader, 0);
                                    res.Room = Utils.SQLGetString(dataReader, 1);
                                    res.GuestName = Utils.SQLGetString(dataReader, 2);
                                    res.GroupName = Utils.SQLGetString(dataReader, 3);
                                    res.ArrivalDate = Utils.SQLGetDateTime(dataReader, 4);
                                    res.DepartureDate = Utils.SQLGetDateTime(dataReader, 5);
                                    res.ReservationStatusID = Utils.SQLGetId(dataReader, 6);
                                    res.Amount = Utils.SQLGetDecimal(dataReader, 7);
                                    res.AgentAccountID = Utils.SQLGetId(dataReader, 8);

                                    // Each folio is taken once. When the venue allows check-out
                                    // without an invoice, rows with a total of 0 are dropped and
                                    // their folio is not marked as used.
                                    if (!usedFolios.Contains(res.Folio))
                                    {
                                        if (!(SdlCache.ActiveVenue.AllowCheckOutWithoutInvoice &&
                                            res.Amount == 0))
                                        {
                                            usedFolios.Add(res.Folio);
                                            dbResults.Add(res);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Could not Get UnInvoicedCheckedOut Reservations", e);
                }
            }

            // The count is taken from the filtered list, so for the same data it matches the
            // length of the list this method would otherwise return.
            if (pDoCount) // return the count
            {
                return dbResults.Count();
            }

            return dbResults; // return the list
        }

        /// <summary>
        /// Builds readable change lines by comparing a stored reservation with an edited one. It
        /// also alters the edited reservation: an OtherAccID, AgentID or AgentID2 of -2 is set to
        /// -1 before comparing. Null input returns null rather than an empty list.
        /// </summary>
        public static List<string> GetActivityLogs(SdhReservation pDBReservation, SdhReservation pReservation)
        {
            if (pDBReservation == null || pReservation == null)
                return null;

            List<string> storedLogs = new List<string>();

            // When either reservation is unsaved, only the four pax counts are compared; dates,
            // remarks, accounts and rate are not logged.
            if (pDBReservation.ReservationID <= 0 || pReservation.ReservationID <= 0)// some validations
            {
                if (pReservation.Adults != pDBReservation.Adults)
                {
                    storedLogs.Add("Reservation adults changed from " + pDBReservation.Adults + " to " + pReservation.Adults);
                }
                if (pReservation.Child1 != pDBReservation.Child1)
                {
                    storedLogs.Add("Reservation child1 changed from " + pDBReservation.Child1 + " to " + pReservation.Child1);
                }
                if (pReservation.Child2 != pDBReservation.Child2)
                {
                    storedLogs.Add("Reservation child2 changed from " + pDBReservation.Child2 + " to " + pReservation.Child2);
                }
                if (pReservation.Child3 != pDBReservation.Child3)
                {
                    storedLogs.Add("Reservation child3 changed from " + pDBReservation.Child3 + " to " + pReservation.Child3);
                }

                return storedLogs;
            }

            // Only calendar dates are compared, so a change to the time of day alone logs nothing.
            if (pReservation.DateArrival.Date != pDBReservation.DateArrival.Date) // dates are diferrent
            {
                storedLogs.Add("User changed arrival date from " + pDBReservation.DateArrival.ToString("dd MMMM yyyy") + " to " + pReservation.DateArrival.ToString("dd MMMM yyyy"));
            }

            // Departure changes are not logged for venues whose type is exactly 'Activities'.
            if (pReservation.DateDeparture.Date != pDBReservation.DateDeparture.Date && SdlCache.ActiveVenue.VenueType != "Activities")
            {
                storedLogs.Add("User changed departure date from " + pDBReservation.DateDeparture.ToString("dd MMMM yyyy") + " to " + pReservation.DateDeparture.ToString("dd MMMM yyyy"));
            }

            if (pReservation.Adults != pDBReservation.Adults)
            {
                storedLogs.Add("Reservation adults changed from " + pDBReservation.Adults + " to " + pReservation.Adults);
            }
            if (pReservation.Child1 != pDBReservation.Child1)
            {
                storedLogs.Add("Reservation child1 changed from " + pDBReservation.Child1 + " to " + pReservation.Child1);
            }
            if (pReservation.Child2 != pDBReservation.Child2)
            {
                storedLogs.Add("Reservation child2 changed from " + pDBReservation.Child2 + " to " + pReservation.Child2);
            }
            if (pReservation.Child3 != pDBReservation.Child3)
            {
                storedLogs.Add("Reservation child3 changed from " + pDBReservation.Child3 + " to " + pReservation.Child3);
            }

            // Remarks are compared after replacing line breaks and tabs with spaces and ignoring
            // case; only the stored text is trimmed first. Example: stored 'Late\narrival' against
            // edited 'late arrival' logs nothing, but a trailing space on the edited text counts
            // as a change.
            if (pDBReservation.Remarks != pReservation.Remarks)
            {
                string newRemarks = System.Text.RegularExpressions.Regex.Replace(pReservation.Remarks, @"[\n\r\t]", " ");
                string sOldRemarks = System.Text.RegularExpressions.Regex.Replace(pDBReservation.Remarks.Trim(), @"[\n\r\t]", " ");

                if (string.Compare(sOldRemarks, newRemarks, true) != 0) // comparasion ignoring case-sensitive
                {
                    // Stored remarks that are blank after trimming are logged as an addition
                    // rather than a change.
                    if (string.IsNullOrEmpty(pDBReservation.Remarks.Trim()))
                        storedLogs.Add("User added reservation remarks '" + newRemarks + "'");
                    else
                        storedLogs.Add("User changed reservation remarks from '" + sOldRemarks + "'  to  '" + newRemarks + "'");
                }
            }

            // Tour operator names come from SdlCache.Accounts by id. A side whose name is empty is
            // left out of the message, so the line may read with only 'from', only 'to', or
            // neither.
            if (pDBReservation.IntTourOperatorID != pReservation.IntTourOperatorID)
            {
                if (pDBReservation.IntTourOperatorID > 0 || pReservation.IntTourOperatorID > 0)
                {
                    string OldInt = string.Empty;
                    string NewInt = string.Empty;

                    if (pDBReservation.IntTourOperatorID > 0)
                    {
                        OldInt = SdlCache.Accounts.FirstOrDefault(A => A.mAccountID == pDBReservation.IntTourOperatorID).mName;
                    }
                    if (pReservation.IntTourOperatorID > 0)
                    {
                        NewInt = SdlCache.Accounts.FirstOrDefault(A => A.mAccountID == pReservation.IntTourOperatorID).mName;
                    }

                    string msg = "User changed Int tour operator ";

                    if (pDBReservation.IntTourOperatorID > 0 && !string.IsNullOrEmpty(OldInt))
                    {
                        msg += " from '" + OldInt + "'";
                    }
                    if (pReservation.IntTourOperatorID > 0 && !string.IsNullOrEmpty(NewInt))
                    {
                        msg += " to '" + NewInt + "'";
                    }
                    storedLogs.Add(msg);
                }
            }
            // The -2 to -1 rewrite runs before the comparison, so a stored -1 and an edited -2
            // count as the same 'Guest' value. The rewritten value stays on pReservation for the
            // caller.
            if (pReservation.OtherAccID == -2)
            {
                pReservation.OtherAccID = -1;
            }
            if (pDBReservation.OtherAccID != pReservation.OtherAccID)
            {
                // Any id of 0 or less is shown as 'Guest'; positive ids are named through
                // SdlAccount.GetName.
                string oldOtherAcc = "Guest"; string newOtherAcc = "Guest";

                if (pDBReservation.OtherAccID > 0)
                    oldOtherAcc = SdlAccount.GetName(pDBReservation.OtherAccID);

                if (pReservation.OtherAccID > 0)
                    newOtherAcc = SdlAccount.GetName(pReservation.OtherAccID);

                storedLogs.Add("User changed booked by from " + oldOtherAcc + " to " + newOtherAcc);
            }

            if (pReservation.AgentID == -2)
            {
                pReservation.AgentID = -1;
            }
            // This follows the same pattern as the booked-by check, for AgentID.
            if (pDBReservation.AgentID != pReservation.AgentID)
            {
                string oldAgentAcc = "Guest";
                string newAgentAcc = "Guest";

                if (pDBReservation.AgentID > 0)
                    oldAgentAcc = SdlAccount.GetName(pDBReservation.AgentID);

                if (pReservation.AgentID > 0)
                    newAgentAcc = SdlAccount.GetName(pReservation.AgentID);

                storedLogs.Add("User changed payment responsibility from " + oldAgentAcc + " to " + newAgentAcc);
            }

            if (pReservation.AgentID2 == -2)
            {
                pReservation.AgentID2 = -1;
            }
            // This follows the same pattern again, for AgentID2.
            if (pDBReservation.AgentID2 != pReservation.AgentID2)
            {
                string oldAgentAcc = "Guest";
                string newAgentAcc = "Guest";

                if (pDBReservation.AgentID2 > 0)
                    oldAgentAcc = SdlAccount.GetName(pDBReservation.AgentID2);

                if (pReservation.AgentID2 > 0)
                    newAgentAcc = SdlAccount.GetName(pReservation.AgentID2);

                storedLogs.Add("User changed payment responsibility 2 from " + oldAgentAcc + " to " + newAgentAcc);
            }

            // Any rate change looks up both rate names through SdhRateNames.
            if (pDBReservation.RateNameID != pReservation.RateNameID)
            {
                storedLogs.Add("User changed rate from " + SdhRateNames.GetRateName(pDBReservation.RateNameID) + " to " + SdhRateNames.GetRateName(pReservation.RateNameID));
            }
            return storedLogs;
        }
        /// <summary>
        /// Validates this reservation in a fixed order and returns the first failure, with Result
        /// false and a resource message, sometimes with a caption. When every check passes, Result
        /// is true and both texts are empty.
        /// </summary>
        public ResponseStruct DoAllChecks()
        {
            ResponseStruct retVal = new ResponseStruct();
            retVal.Result = false;
            retVal.CaptionText = string.Empty;
            retVal.MessageText = string.Empty;

            // Pax must be at least one unless the reservation belongs to a group folio. Example: 0
            // adults and 0 children on a non-group booking fails here.
            if ((GroupReservationFolio <= 0) && (mAdults + mChild1 + mChild2 + mChild3 <= 0))
            {
                retVal.MessageText = SdlResources.getValue("strNoOfAdults");
                return retVal;
            }

            // Contacts must be loaded; a null list fails before the enforced custom fields are
            // checked.
            if (Contacts == null)
            {
                retVal.CaptionText = SdlResources.getValue("strContactProfile");
                retVal.MessageText = SdlResources.getValue("strErrNoLink");
                return retVal;
            }

            // CheckEnforcedFields returns its own ResponseStruct, which is passed back unchanged
            // when it fails.
            ResponseStruct customeFields = CheckEnforcedFields();

            if (!customeFields.Result)
            {
                return customeFields;
            }

            // Capacity is checked only for new reservations: the product's type is found in
            // SdlCache.ProductTypes and the pax total is compared with its MaxPax. Example: MaxPax
            // 2 with 2 adults and 1 child stops here with the max-pax caption and message and
            // Result set to true. With no product or no matching type, the check is skipped.
            if (ReservationID <= 0)
            {
                if (SdlCache.ProductTypes != null && ProductID > 0 && SdlCache.GetProductTypeID(ProductID) > 0)
                {
                    for (int i = 0; i < SdlCache.ProductTypes.Count; i++)
                    {
                        if (SdlCache.ProductTypes[i].ProductTypeID == SdlCache.GetProductTypeID(ProductID))
                        {
                            if ((Adults + Child1 + Child2 + Child3) <= SdlCache.ProductTypes[i].MaxPax)
                            {
                                break;
                            }
                            else
                            {
                                retVal.CaptionText = SdlResources.getValue("strMaxPax");
                                retVal.MessageText = SdlResources.getValue("strMaxPaxRooms");
                                retVal.Result = true;
                                return retVal;
                            }
                        }
                    }
                }
            }

            // A reservation with no main contact id fails even when the Contacts list was loaded.
            if (ContactID <= 0)
            {
                retVal.CaptionText = SdlResources.getValue("strConctactProfile");
                retVal.MessageText = SdlResources.getValue("strErrSelectContact");
                return retVal;
            }

            // Availability is skipped for no-shows. Otherwise any count above 0 from
            // CountReservationsOnProduct blocks the save; the dates, times, product and this
            // reservation's id are passed to it.
            if (!NoShow)
            {
                if (SdlCache.ActiveVenue.CountReservationsOnProduct(DateArrival, DateDeparture, ETA, ETD, ProductID, ReservationID) > 0)
                {
                    retVal.MessageText = SdlResources.getValue("strErrRoomNotAvail");
                    return retVal;
                }
            }

            // A 24-hour reservation needs departure on a later calendar day. Other reservations
            // may depart on the arrival day but not before it.
            if (Is24Hours)
            {
                if (DateDeparture.Date <= DateArrival.Date)
                {
                    retVal.MessageText = SdlResources.getValue("strErrDepDateIncorr");
                    return retVal;
                }
            }

            if (DateDeparture.Date < DateArrival.Date)
            {
                retVal.MessageText = SdlResources.getValue("strErrDepDateIncorr");
                return retVal;
            }

            // Check for Is24Hours in case user is not changing the checkout date (for leftover reservations)
            DateTime MEta, METd = DateTime.MinValue;
            // ETA and ETD are read as 24-hour 'HH:mm' text in the invariant culture, and ETD is
            // parsed only when ETA parsed.
            bool METaConverted = DateTime.TryParseExact(ETA.Trim(), "HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out MEta);
            bool METdConverted = METaConverted && DateTime.TryParseExact(ETD.Trim(), "HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out METd);

            // Check that there is more than 23 hours of hole, If yes ? Is24Hours is max 23 hours
            if (METaConverted && METdConverted && (MEta.Hour - METd.Hour) > 23)
            {
                Is24Hours = true;
            }

            // Unless AgentAsked is set, a booked-by account (OtherAccID) and then a payment
            // account (AgentID) are both required, checked in that order.
            if (!AgentAsked)
            {
                if (OtherAccID <= 0)
                {
                    retVal.MessageText = SdlResources.getValue("strSelectBookedBy");
                    return retVal;
                }
            }

            if (!AgentAsked)
            {
                if (AgentID <= 0)
                {
                    retVal.MessageText = SdlResources.getValue("strRespPayment");
                    return retVal;
                }
            }

            // check for inhouse status
            if (ReservationStatusID == (int)SdlEnums.ReservationStatus.CheckedIn)
            {
                // A checked-in reservation fails when CountReservationStatusOnProduct, given this
                // reservation's id, counts a checked-in reservation on the same product.
                if (SdlCache.ActiveVenue.CountReservationStatusOnProduct(ProductID, (int)SdlEnums.ReservationStatus.CheckedIn, ReservationID) > 0)
                {
                    retVal.MessageText = SdlResources.getValue("strErrInHouseRes");
                    return retVal;
                }
            }

            // An unset rate blocks the save only when the venue's ForceRateAsk setting is on.
            if (RateNameID <= 0)
            {
                if (SdlCache.ActiveVenue.ForceRateAsk)
                {
                    retVal.CaptionText = SdlResources.getValue("strSelectRate2");
                    retVal.MessageText = SdlResources.getValue("strSelectRate");
                    return retVal;
                }
            }

            // Every failing check above returns early, so reaching this point with no message
            // means success.
            if (string.IsNullOrEmpty(retVal.MessageText))
            {
                retVal.Result = true;
            }
            return retVal;
        }
    }
}
