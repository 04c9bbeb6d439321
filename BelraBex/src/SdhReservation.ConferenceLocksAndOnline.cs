/*
 * Static data-access helpers for reservation rows in SdReservations. They cover cancelling a
 * single reservation and restoring a cancelled conference, reading per-conference lock flags, and
 * listing unchecked online bookings with channel, status and free-text filters. They also look up
 * dates for the booking that occupies a product on a given day, and resolve contact names and
 * guest details. Most methods build their own SQL, open a fresh connection from
 * Utils.newConnection, read at most the first matching row, and wrap database errors in a new
 * Exception. Shared state is limited to SdlCache (the active venue, the product list and shared
 * table names) and, for the two instance methods, the loaded mContacts list.
 */
using SBase;
using static BelraBex.Structs;
using static BelraBex.Enums;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;

namespace BelraBex
{
    public partial class SdhReservation
    {
        /// <summary>
        /// Marks one reservation as inactive and records the cancel date, user and reason in a
        /// single UPDATE. Returns false without touching the database when the id or user is not
        /// positive or the reason is empty. Returns true once the statement runs, even when no row
        /// matched the id, because the affected-row count is not checked.
        /// </summary>
        public static bool CancelReservation(int pReservationID, string pReason, int pActiveUserID)
        {
            if (pReservationID <= 0 || string.IsNullOrEmpty(pReason) || pActiveUserID <= 0)
            {
                return false;
            }

            try
            {
                string statement = "UPDATE SdReservations SET " +
                    "IsActive=" + Utils.SQLBoolean(false) + "," +
                    "CancelDate=@CancelDate," +
                    "Cancel_UserID=" + pActiveUserID.ToString() + "," +
                    "CancelReason=" + Utils.SQLString(pReason, true) + "," +
                    "WebUpdated=" + Utils.SQLBoolean(false) + " " +
                    "WHERE ReservationID=" + pReservationID.ToString();

                using (SqlConnection conn = Utils.newConnection())
                {
                    using (SqlCommand command = new SqlCommand(statement, conn))
                    {
                        // Only the calendar date is stored as the cancel date, so a cancel at
                        // 15:40 is saved as midnight of that day.
                        command.Parameters.Add("@CancelDate", System.Data.SqlDbType.DateTime).Value = DateTime.Now.Date;
                        conn.Open();
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure from opening the connection or running the update comes back as this
                // wrapper, with the database error as InnerException.
                throw new Exception("Could not cancel conference reservations", exc);
            }

            return true;
        }

        /// <summary>
        /// Returns the reservations linked to a conference through Conf_ReservationID, filtered to
        /// active or inactive ones by pActive. It returns null both for a non-positive id and for
        /// no matches, never an empty list, so callers must test for null.
        /// </summary>
        public static List<SdhReservation> GetConfResers(int pConfID, bool pActive)
        {
            if (pConfID <= 0)
            {
                return null;
            }

            List<SdhReservation> reservations = new List<BelraBex.SdhReservation>();

            try
            {
                // A throwaway instance is created only to reach the instance LoadReservations,
                // which receives the WHERE clause as text.
                reservations = new SdhReservation().LoadReservations(" WHERE " +
                    "Conf_ReservationID=" + pConfID.ToString() + " AND " +
                    "IsActive=" + Utils.SQLBoolean(pActive));
            }
            catch (Exception exc)
            {
                throw new Exception("Could not load the ConfResers", exc);
            }

            if (reservations.Count > 0)
            {
                return reservations;
            }

            return null;
        }

        /// <summary>
        /// Reactivates the inactive reservations of a conference where the space is still free.
        /// Conference rows are restored unconditionally. Other rows are restored only when their
        /// product has no other booking in the same period. The result lists the ProductID of each
        /// reservation left cancelled because of a clash, or is null when the id is invalid or
        /// nothing clashed.
        /// </summary>
        public static List<int> RestoreConference(int pConfID, int pActiveUserID)
        {
            List<int> resultList = null;
            List<int> resultTotals = null;
            if (pConfID <= 0)
            {
                return resultList;
            }

            // Passing false selects only the cancelled (inactive) members of the conference, which
            // are the ones that may need restoring.
            List<SdhReservation> reservations = GetConfResers(pConfID, false);

            if (reservations != null)
            {
                for (int i = 0; i < reservations.Count; i++)
                {
                    // Counts bookings per product for this reservation's dates and times, passing
                    // its own ReservationID so that it is not counted against itself. The count is
                    // computed for conference rows too, but only the non-conference branch reads
                    // it.
                    resultTotals = SdlCache.ActiveVenue.CountReservationsOnAllProducts(reservations[i].DateArrival, reservations[i].DateDeparture, reservations[i].StartTime, reservations[i].EndTime, reservations[i].ReservationID);
                    if (!reservations[i].IsConference)
                    {
                        // When no totals come back, a non-conference reservation is neither
                        // restored nor reported, so it stays cancelled without appearing in the
                        // result.
                        if (resultTotals != null)
                        {
                            for (int j = 0; j < SdlCache.Products.Count; j++)
                            {
                                // resultTotals is read at index j, the position of the product in
                                // SdlCache.Products, so the counts are taken to follow the order
                                // of that cache.
                                if (SdlCache.Products[j].ProductID == reservations[i].ProductID)
                                {
                                    // Zero means no other booking holds this product for the
                                    // period. For example, a room with one overlapping booking
                                    // gives 1, so the reservation stays inactive and its product
                                    // is reported.
                                    if (resultTotals[j] == 0)
                                    {
                                        reservations[i].IsActive = true;
                                        reservations[i].Save(pActiveUserID);
                                    }
                                    else
                                    {
                                        // resultList starts as null, and passing it by ref lets
                                        // the helper assign the list it fills.
                                        addResIDToResIDArray(reservations[i].ProductID, ref resultList);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Conference rows are reactivated without any availability check.
                        reservations[i].IsActive = true;
                        reservations[i].Save(pActiveUserID);
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Reads IsConference for one reservation id and returns false when the row is missing or
        /// the column is NULL. The loop keeps the last row read; for a unique ReservationID that is
        /// the only row.
        /// </summary>
        public static bool IsConferenceReservation(int pResID)
        {
            bool isConf = false;
            SqlConnection conn = Utils.newConnection();
            try
            {
                string sql = "SELECT IsConference " +
                    "FROM SdReservations WHERE ReservationID=" + pResID.ToString();
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    isConf = !reader.IsDBNull(0) && reader.GetBoolean(0);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not get reservationID", exc);
            }
            return isConf;
        }

        /// <summary>
        /// Reads DisableADdates from the conference row itself (IsConference true) that carries
        /// this Conf_ReservationID. Returns false for a negative id or when no such row exists. An
        /// id of zero is still queried.
        /// </summary>
        public static bool IsDatesLockedFromConferences(int pConfID)
        {
            if (pConfID < 0)
            {
                return false;
            }

            bool locked = false;
            string sql = "SELECT DisableADdates From SdReservations Where Conf_ReservationID = " +
                pConfID.ToString() +
                " AND IsConference = " + Utils.SQLBoolean(true);

            SqlConnection conn = Utils.newConnection();

            try
            {
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    // Only the first matching row is used. A NULL in the column makes
                    // Convert.ToBoolean throw, which reaches the caller as the wrapped exception
                    // below.
                    locked = Convert.ToBoolean(reader[0]);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not load the conference details", exc);
            }

            return locked;
        }

        /// <summary>
        /// Reads the DisableRemoveFromGroup flag from the conference row for this id, with the same
        /// rules as the date lock: negative id or no row gives false, and only the first row
        /// counts.
        /// </summary>
        public static bool IsDisableRemoveFromGroup(int pConfID)
        {
            if (pConfID < 0)
            {
                return false;
            }

            bool locked = false;
            string sql = "SELECT DisableRemoveFromGroup FROM " +
                "SdReservations WHERE Conf_ReservationID = " + pConfID.ToString() +
                " AND IsConference = " + Utils.SQLBoolean(true);

            SqlConnection conn = Utils.newConnection();

            try
            {
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    locked = Convert.ToBoolean(reader[0]);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not load the conference details", exc);
            }

            return locked;
        }

        /// <summary>
        /// Reads DisableSplitRooms from the conference row for this id, returning false for a
        /// negative id or a missing row.
        /// </summary>
        public static bool IsDisableSplitRooms(int pConfID)
        {
            if (pConfID < 0)
            {
                return false;
            }

            bool locked = false;
            string sql = "SELECT DisableSplitRooms FROM SdReservations WHERE Conf_ReservationID = " +
                pConfID.ToString() +
                " AND IsConference = " + Utils.SQLBoolean(true);

            SqlConnection conn = Utils.newConnection();

            try
            {
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    locked = Convert.ToBoolean(reader[0]);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not load the conference details", exc);
            }

            return locked;
        }

        /// <summary>
        /// Reads DisableCancelRooms from the conference row for this id. Unlike the other flag
        /// readers, an id of zero is also rejected here without a query.
        /// </summary>
        public static bool IsDisableCancelRooms(int pConfID)
        {
            if (pConfID <= 0)
            {
                return false;
            }

            bool locked = false;
            string sql = "SELECT DisableCancelRooms FROM " +
                "SdReservations WHERE Conf_ReservationID = " + pConfID.ToString() +
                " AND IsConference = " + Utils.SQLBoolean(true);

            SqlConnection conn = Utils.newConnection();

            try
            {
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    locked = Convert.ToBoolean(reader[0]);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not load the conference details", exc);
            }

            return locked;
        }

        /// <summary>
        /// Reads DisableMovingRooms, the room-moving lock, from the conference row for this id,
        /// returning false for a negative id or a missing row.
        /// </summary>
        public static bool IsRoomsLocked(int pConfID)
        {
            if (pConfID < 0)
            {
                return false;
            }

            bool locked = false;
            string sql = "SELECT DisableMovingRooms FROM " +
                "SdReservations WHERE Conf_ReservationID = " + pConfID.ToString() +
                " AND IsConference = " + Utils.SQLBoolean(true);

            SqlConnection conn = Utils.newConnection();

            try
            {
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    locked = Convert.ToBoolean(reader[0]);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not load the conference details", exc);
            }

            return locked;
        }

        /// <summary>
        /// Overwrites RateTotal for one reservation and returns true only when at least one row was
        /// updated, so an unknown id yields false. A negative id returns false before connecting,
        /// while zero is sent to the database.
        /// </summary>
        public static bool ChangeRateTotal(int pResID, decimal pRateTotal)
        {
            bool changed = false;
            if (pResID < 0)
            {
                return changed;
            }
            SqlConnection conn = Utils.newConnection();
            try
            {
                string sql = "UPDATE SdReservations " +
                    "SET RateTotal = @RateTotal " +
                    "WHERE ReservationID= @ReservationID";
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                // The value is bound as SQL money, which keeps four decimal places, so finer
                // fractions of pRateTotal are rounded by the server.
                command.Parameters.Add("@RateTotal", System.Data.SqlDbType.Money).Value = pRateTotal;
                command.Parameters.Add("@ReservationID", System.Data.SqlDbType.Int).Value = pResID;
                changed = command.ExecuteNonQuery() > 0;
                conn.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not change rate total for reservation folio " + pResID.ToString(), exc);
            }
            return changed;
        }

        /// <summary>
        /// Returns the ReservationStatusID of one reservation: 0 when no row matches and -1 when
        /// the column is NULL, so callers can tell a missing row from a row without status.
        /// </summary>
        public static int GetReservationStatus(int pResID)
        {
            int result = 0;
            SqlDataReader reader;
            SqlConnection conn = Utils.newConnection();
            try
            {
                string sql = "SELECT ReservationStatusID " +
                    "FROM SdReservations " +
                    "WHERE ReservationID=" + pResID.ToString();
                SqlCommand command = new SqlCommand(sql, conn);
                conn.Open();
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    result = reader.IsDBNull(0) ? -1 : reader.GetInt32(0);
                }
                reader.Close();
                command.Connection.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not get the reservation status", exc);
            }
            return result;
        }

        /// <summary>
        /// Lists online reservations (those with a WebResNumber) that have not been checked yet
        /// (IntChecked false), newest first. Optional filters cover date overlap, channel, status
        /// and a free-text search. The SQL is assembled in pieces, and the order of the pieces
        /// matters because the search clause opens a parenthesis that is closed further down.
        /// </summary>
        public static List<OnlineReservationsStruct> LoadOnlineReservations(DateTime pArriveDate, DateTime pDepartDate, bool pDatesChanged, int pChannelID = -1, string pSearchVal = "", int pStatusID = -1)
        {
            string sql = string.Empty;
            List<OnlineReservationsStruct> res = new List<OnlineReservationsStruct>();
            OnlineReservationsStruct value;
            int statusId = 0;
            try
            {
                // searchInt stays -1 unless the search text is all digits and fits in an int. For
                // example, "1234" gives 1234, while "99999999999" overflows, the exception is
                // swallowed, and the text is then searched as a name.
                int searchInt = -1;
                if (!string.IsNullOrEmpty(pSearchVal))
                {
                    if (pSearchVal.All(char.IsDigit))
                    {
                        try
                        {
                            searchInt = Convert.ToInt32(pSearchVal);
                        }
                        catch { }
                    }
                }

                // Text searches first copy every contact's full name into #Temp, using ISNULL so
                // that a missing first or last name does not blank out the whole name. The name
                // filter further down reads from that table. The table is created and dropped
                // within the same batch.
                if (!string.IsNullOrEmpty(pSearchVal) && searchInt < 0)
                {
                    sql = " CREATE TABLE #Temp(Name varchar(500),ContactID INT)" +
                    " INSERT INTO #Temp SELECT ISNULL(C.FirstName,'') + ' ' + ISNULL(C.Lastname,'')," +
                    "ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) ";
                }

                // The correlated subqueries supply the guest name, the booking account name and a
                // paid amount. The paid amount is one payment transaction (PaymentTypeID set)
                // whose DateEffective is later than its BankDate.
                sql += " SELECT R.ReservationID,R.WebResNumber,R.DateArrival,"
                    + "R.DateDepart,R.DateCreated,(SELECT C.FirstName +  ' ' +  C.Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID=R.ContactID),(SELECT A.Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " A (NOLOCK) WHERE A.AccountID=R.Other_AccountID),"
                    + "R.ChannelID,R.Adults,(R.Child1+R.Child2+R.Child3),R.AccomodationTotal,"
                    + "R.ReservationStatusID,R.DepositAmount,(SELECT TOP 1 T.Amount FROM SdTransactions T WHERE T.ReservationID = R.ReservationID AND T.PaymentTypeID IS NOT NULL AND T.DateEffective > T.BankDate),R.HasVirtualCardPayment  FROM SdReservations R WITH (NOLOCK) " +
                    "WHERE R.WebResNumber IS NOT NULL AND R.IntChecked=" + Utils.SQLBoolean(false);

                if (pDatesChanged)
                {
                    // This keeps stays that overlap the window, including the end days. For
                    // example, with a window of the 10th to the 12th, a stay arriving on the 12th
                    // and one departing on the 10th both match.
                    sql += " AND (R.DateArrival<=@EndDate AND R.DateDepart>=@StartDate)";
                }

                // NBridge also pulls in rows whose web number contains "NB ", whatever channel
                // they are on.
                if (pChannelID == (int)Enums.ChannelID.NBridge)
                {
                    sql += " AND ((R.ChannelID = " + pChannelID.ToString() + ") OR (R.WebResNumber LIKE '%NB %'))";
                }
                else if (pChannelID > 0)
                {
                    sql += " AND R.ChannelID = " + pChannelID.ToString();
                }

                // Status codes 0 to 5 map to Web, Option, Confirmed, Arrived, Departed and
                // Canceled. Any other value, including the default -1, adds no status filter.
                if (pStatusID == 0)
                {
                    sql += " AND R.ReservationStatusID=" + ((int)ReservationStatus.Web).ToString();
                }
                else if (pStatusID == 1)
                {
                    sql += " AND R.ReservationStatusID=" + ((int)ReservationStatus.Option).ToString();
                }
                else if (pStatusID == 2)
                {
                    sql += " AND R.ReservationStatusID=" + ((int)ReservationStatus.Confirmed).ToString();
                }
                else if (pStatusID == 3)
                {
                    sql += " AND R.ReservationStatusID=" + ((int)ReservationStatus.Arrived).ToString();
                }
                else if (pStatusID == 4)
                {
                    sql += " AND R.ReservationStatusID=" + ((int)ReservationStatus.Departed).ToString();
                }
                else if (pStatusID == 5)
                {
                    sql += " AND R.ReservationStatusID=" + ((int)ReservationStatus.Canceled).ToString();
                }

                if (!string.IsNullOrEmpty(pSearchVal))
                {
                    // This opens the search group after the status filter above, so that filter
                    // binds to every match: the web number and the OR branches that follow.
                    sql += " AND ((R.WebResNumber LIKE '%' + @SearchVal + '%')";
                }

                // Name and account matching applies only to non-numeric text, because #Temp exists
                // only in that case.
                if (!string.IsNullOrEmpty(pSearchVal) && searchInt < 0)
                {
                    sql += " OR (R.ContactID IN ( SELECT ContactID FROM #Temp (nolock) WHERE Name " +
                    " LIKE '%' + @SearchVal + '%')) OR (R.Other_AccountID IN (SELECT AccountID " +
                    " FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (nolock) WHERE NAME LIKE '%' + @SearchVal + '%')) ";
                }

                // A positive number is also compared with the reservation id, adult count, child
                // total and accommodation total. The text "0" gives searchInt 0 and is matched
                // only against the web number.
                if (searchInt > 0)
                {
                    sql += " OR (R.ReservationID  = @SearchInt)" +
                           " OR (R.Adults  = @SearchInt)" +
                           " OR ((R.Child1+R.Child2+R.Child3)  = @SearchInt)" +
                           " OR (R.AccomodationTotal  = @SearchInt)";
                }

                // This closes the parenthesis opened with the web-number match, so all the OR
                // branches sit inside one AND condition.
                if (!string.IsNullOrEmpty(pSearchVal))
                {
                    sql += ")";
                }

                sql += "  ORDER BY R.DateCreated DESC";

                if (!string.IsNullOrEmpty(pSearchVal) && searchInt < 0)
                {
                    // The drop follows the SELECT in the same batch, so the temp table is removed
                    // only after the rows have been produced.
                    sql += " Begin Drop Table #Temp End";
                }               

                using (SqlConnection conn = Utils.newConnection())
                {
                    conn.Open();
                    using (SqlCommand command = new SqlCommand(sql, conn))
                    {
                        // All four parameters are bound whichever of them the text uses;
                        // unreferenced ones have no effect on the query.
                        command.Parameters.Add("@StartDate", System.Data.SqlDbType.DateTime).Value = pArriveDate.Date;
                        command.Parameters.Add("@EndDate", System.Data.SqlDbType.DateTime).Value = pDepartDate.Date;
                        command.Parameters.Add("@SearchInt", System.Data.SqlDbType.Int).Value = searchInt;
                        command.Parameters.Add("@SearchVal", System.Data.SqlDbType.NVarChar).Value = pSearchVal ?? string.Empty;
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                value = new OnlineReservationsStruct();
                                value.ReservationID = Utils.SQLGetId(reader, 0);
                                value.WebNo = Utils.SQLGetString(reader, 1);
                                value.Arrive = Utils.SQLGetDateTime(reader, 2);
                                value.Depart = Utils.SQLGetDateTime(reader, 3);
                                value.DateCreated = Utils.SQLGetDateTime(reader, 4);
                                value.Guest = Utils.SQLGetString(reader, 5);
                                value.BookedBy = Utils.SQLGetString(reader, 6);
                                value.ChannelID = Utils.SQLGetId(reader, 7);
                                // GetInt16 expects the adult and child columns as 16-bit integers
                                // and reads them without a NULL check, so a NULL there throws and
                                // ends the whole load.
                                value.Adults = reader.GetInt16(8);
                                value.Children = reader.GetInt16(9);
                                value.Total = Utils.SQLGetDecimal(reader, 10);
                                statusId = Utils.SQLGetId(reader, 11);
                                value.ReservationStatusID = statusId;
                                value.DepositRequired = Utils.SQLGetDecimal(reader, 12);
                                value.DepositPaid = Utils.SQLGetDecimal(reader, 13);
                                value.HasVirtualCardPayment = Utils.SQLGetBoolean(reader, 14);
                                res.Add(value);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The error is logged here and then rethrown wrapped, so the caller still has to
                // handle it.
                Utils.WriteLog(exc, Utils.LogType.Error);
                throw new Exception("Could not get the reservation status", exc);
            }
            return res;
        }

        /// <summary>
        /// Reads CCReported for the reservation with this web number in the active venue. Returns
        /// false when none exists; a null number is sent as an empty string. Only the first row is
        /// read if several share the number.
        /// </summary>
        public static bool CheckCCReported(string pWebresNumber)
        {
            bool reported = false;
            try
            {
                string sql = "SELECT CCReported FROM SdReservations WHERE " +
                    "WebResNumber = @WebResNumber" +
                    " AND VenueID = " + SdlCache.ActiveVenue.VenueID.ToString();
                using (SqlConnection conn = Utils.newConnection())
                {
                    using (SqlCommand command = new SqlCommand(sql, conn))
                    {
                        command.Parameters.Add("@WebResNumber", System.Data.SqlDbType.NVarChar).Value = pWebresNumber ?? string.Empty;
                        conn.Open();
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                reported = Utils.SQLGetBoolean(reader, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Utils.WriteLog(exc, Utils.LogType.Error);
                throw new Exception("Could not get the reservation status", exc);
            }
            return reported;
        }

        /// <summary>
        /// Returns true when the non-cancelled transactions of this reservation, posted to the
        /// active venue's account, do not sum to zero. For example, a 500 charge and a -500 payment
        /// sum to 0, so the HAVING clause drops the group and the result is false.
        /// </summary>
        public static bool CheckRefund(int pResID)
        {
            string option = " INNER JOIN SdReservations AS SdReservations " +
                "ON SdReservations.ReservationID=SdTransactions.ReservationID " +
                "WHERE SdTransactions.Cancel_TransactionID IS NULL AND " +
                "SdTransactions.AccountID=" + SdlCache.ActiveVenue.AccountID.ToString() +
                " AND SdTransactions.ReservationID=" + pResID.ToString() + " " +
                "HAVING SUM(SdTransactions.Amount) <> 0";
            return Utils.CountRows("SdTransactions", option) > 0;
        }

        /// <summary>
        /// True when the reservation has at least one transaction that has not been cancelled; the
        /// row count comes from Utils.CountRows.
        /// </summary>
        public static bool checkGroupResCharges(int pResID)
        {
            bool res = true;
            if (Utils.CountRows("SdTransactions", " WHERE ReservationID=" + pResID.ToString() + " AND Cancel_TransactionID IS NULL") <= 0)
            {
                res = false;
            }
            return res;
        }

        /// <summary>
        /// True when the contact is on any active reservation in SdReservations. It does not count
        /// past stays or cancelled ones.
        /// </summary>
        public static bool CheckReturningGuest(int pContactID)
        {
            bool returningGuest = true;
            if (Utils.CountRows("SdReservations",
                    " WHERE ContactID=" + pContactID.ToString() + " AND IsActive=" + Utils.SQLBoolean(true)) <= 0)
            {
                returningGuest = false;
            }
            return returningGuest;
        }

        /// <summary>
        /// Returns the departure date of one reservation. A missing row or NULL date gives the
        /// current date and time, so callers cannot tell those cases from a real departure.
        /// </summary>
        public static DateTime GetDepartureDate(int pResID)
        {
            DateTime result = DateTime.Now;
            SqlDataReader reader;
            SqlConnection conn = Utils.newConnection();
            try
            {
                string sql = "SELECT DateDepart " +
                    "FROM SdReservations " +
                    "WHERE ReservationID=" + pResID.ToString();
                SqlCommand command = new SqlCommand(sql, conn);
                conn.Open();
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    result = reader.IsDBNull(0) ? DateTime.Now : reader.GetDateTime(0);
                }
                reader.Close();
                command.Connection.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not get the reservation status", exc);
            }
            return result;
        }

        /// <summary>
        /// Finds the active, non-no-show booking that occupies a product on pDate, meaning it
        /// arrived on or before that day and departs after it. With arrival on the 10th and
        /// departure on the 12th, dates 10 and 11 match but 12 does not. The out dates fall back to
        /// the current time, and the return value tells whether a booking was found.
        /// </summary>
        public static bool GetArrivalDepartureDate(int pProductID, DateTime pDate, out DateTime pArrivalDate, out DateTime pDepartureDate)
        {
            bool result = false;
            pArrivalDate = DateTime.Now;
            pDepartureDate = DateTime.Now;
            SqlDataReader reader;
            SqlConnection conn = Utils.newConnection();
            try
            {
                string sql = "SELECT DateArrival,DateDepart " +
                    "FROM SdReservations " +
                    "WHERE ProductID=" + pProductID.ToString() + " " +
                    "AND DateDepart>@DateDepart AND DateArrival<=@DateArrival " +
                    "AND IsActive=" + Utils.SQLBoolean(true) + " " +
                    "AND NoShow=" + Utils.SQLBoolean(false);
                SqlCommand command = new SqlCommand(sql, conn);
                // Both parameters carry the same date with its time removed, so the day is tested
                // against both ends of the stay.
                command.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = pDate.Date;
                command.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = pDate.Date;
                conn.Open();
                reader = command.ExecuteReader();
                // Only the first row is read; if several bookings hold the product that day, which
                // one is returned depends on the server's row order.
                if (reader.Read())
                {
                    pArrivalDate = reader.IsDBNull(0) ? DateTime.Now : reader.GetDateTime(0);
                    pDepartureDate = reader.IsDBNull(1) ? DateTime.Now : reader.GetDateTime(1);
                    result = true;
                }
                reader.Close();
                command.Connection.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not get the reservation date", exc);
            }
            return result;
        }

        /// <summary>
        /// Returns the arrival date of the booking occupying the product on pDate, using the same
        /// day test as above. Falls back to the current date and time when no booking holds it.
        /// </summary>
        public static DateTime GetArrivalDate(int pProductID, DateTime pDate)
        {
            DateTime result = DateTime.Now;
            SqlDataReader reader;
            SqlConnection conn = Utils.newConnection();
            try
            {
                string sql = "SELECT DateArrival " +
                    "FROM SdReservations " +
                    "WHERE ProductID=" + pProductID.ToString() + " " +
                    "AND DateDepart>@DateDepart AND DateArrival<=@DateArrival " +
                    "AND IsActive=" + Utils.SQLBoolean(true) + " " +
                    "AND NoShow=" + Utils.SQLBoolean(false);
                SqlCommand command = new SqlCommand(sql, conn);
                command.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = pDate.Date;
                command.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = pDate.Date;
                conn.Open();
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    result = reader.IsDBNull(0) ? DateTime.Now : reader.GetDateTime(0);
                }
                reader.Close();
                command.Connection.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not get the reservation date", exc);
            }
            return result;
        }

        /// <summary>
        /// Same lookup as GetArrivalDate but returns the departure date, with the current date and
        /// time when the product is free that day.
        /// </summary>
        public static DateTime GetDepartureDate(int pProductID, DateTime pDate)
        {
            DateTime result = DateTime.Now;
            SqlDataReader reader;
            SqlConnection conn = Utils.newConnection();
            try
            {
                string sql = "SELECT DateDepart " +
                    "FROM SdReservations " +
                    "WHERE ProductID=" + pProductID.ToString() + " " +
                    "AND DateDepart>@DateDepart AND DateArrival<=@DateArrival " +
                    "AND IsActive=" + Utils.SQLBoolean(true) + " " +
                    "AND NoShow=" + Utils.SQLBoolean(false);
                SqlCommand command = new SqlCommand(sql, conn);
                command.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = pDate.Date;
                command.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = pDate.Date;
                conn.Open();
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    result = reader.IsDBNull(0) ? DateTime.Now : reader.GetDateTime(0);
                }
                reader.Close();
                command.Connection.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not get the reservation date", exc);
            }
            return result;
        }

        /// <summary>
        /// Reads ForceLongStayRule from the booking occupying the product on pDate. False when the
        /// product is free that day or the flag is NULL.
        /// </summary>
        public static bool getForceLongStayRule(int pProductID, DateTime pDate)
        {
            bool result = false;
            SqlDataReader reader;
            SqlConnection conn = Utils.newConnection();
            try
            {
                string sql = "SELECT ForceLongStayRule " +
                    "FROM SdReservations " +
                    "WHERE ProductID=" + pProductID.ToString() + " " +
                    "AND DateDepart>@DateDepart AND DateArrival<=@DateArrival " +
                    "AND IsActive=" + Utils.SQLBoolean(true) + " " +
                    "AND NoShow=" + Utils.SQLBoolean(false);
                SqlCommand command = new SqlCommand(sql, conn);
                command.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = pDate.Date;
                command.Parameters.Add("@DateArrival", System.Data.SqlDbType.DateTime).Value = pDate.Date;
                conn.Open();
                reader = command.ExecuteReader();
                if (reader.Read())
                {
                    result = !reader.IsDBNull(0) && reader.GetBoolean(0);
                }
                reader.Close();
                command.Connection.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception("Could not get the reservation date", exc);
            }
            return result;
        }

        /// <summary>
        /// Resolves a contact's full name from this reservation's loaded contacts first and falls
        /// back to SdlContact.GetNameSurname when the id is not among them. The first match wins,
        /// and names are joined with one space.
        /// </summary>
        public string GetContactDisplayName(int pContactID)
        {
            bool foundReservedList = false;
            string result = "";
            if (mContacts != null)
            {
                for (int i = 0; i < mContacts.Count; i++)
                {
                    if (mContacts[i].ContactID == pContactID)
                    {
                        foundReservedList = true;
                        result = mContacts[i].Firstname + " " + mContacts[i].Lastname;
                        break;
                    }
                }
            }
            if (!foundReservedList)
            {
                result = SdlContact.GetNameSurname(pContactID);
            }
            return result;
        }

        /// <summary>
        /// Returns the main ContactID of a reservation, or -1 for a non-positive id or when no row
        /// matches.
        /// </summary>
        public static int GetContactID(int pResID)
        {
            if (pResID <= 0)
            {
                return -1;
            }

            int cID = -1;
            SqlConnection conn = Utils.newConnection();
            try
            {
                string sql = "SELECT ContactID " +
                    "FROM SdReservations WHERE " +
                    "ReservationID=" + pResID.ToString();
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    cID = Utils.SQLGetId(reader, 0);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                // Only the message is kept at the top level, with the original exception attached
                // as InnerException.
                throw new Exception(exc.Message, exc);
            }
            return cID;
        }

        /// <summary>
        /// Finds the contact for a survey by web reservation number and returns the ContactID,
        /// setting the reservation id and trimmed display name through the out parameters. The out
        /// values are assigned before any checks so they are set on every path. Every miss or error
        /// yields -1, because exceptions are logged and not rethrown.
        /// </summary>
        public static int GetSurveyContact(string pWebreference, string pName, out int pReservationID, out string pDisplayName)
        {
            pReservationID = -1;
            pDisplayName = string.Empty;
            if (string.IsNullOrEmpty(pWebreference))
            {
                return -1;
            }

            int resultId = -1;
            try
            {
                using (SqlConnection conn = Utils.newConnection())
                {
                    string sql = "";
                    string contactTable = SdlCache.GetSharedTableName("SdContacts");
                    // Without a name, the reservation's main contact is used. With a name, any
                    // contact linked through SxReservationContacts whose full name contains the
                    // text is accepted.
                    if (string.IsNullOrEmpty(pName))
                    {
                        sql = "SELECT ContactID, ReservationID, " +
                              "(SELECT ISNULL(FirstName,'') + ' ' + ISNULL(LastName,'') FROM " + contactTable + " WITH (NOLOCK) WHERE " + contactTable + ".ContactID=SdReservations.ContactID) " +
                              "FROM SdReservations WITH (NOLOCK) " +
                              "WHERE SdReservations.WebResNumber=" + Utils.SQLString(pWebreference, false);
                    }
                    else
                    {
                        sql = "SELECT SxReservationContacts.ContactID, SxReservationContacts.ReservationID, " +
                              "(ISNULL(" + contactTable + ".FirstName,'') + ' ' + ISNULL(" + contactTable + ".LastName,'')) " +
                              "FROM SdReservations WITH (NOLOCK) " +
                              "INNER JOIN SxReservationContacts WITH (NOLOCK) ON SdReservations.ReservationID=SxReservationContacts.ReservationID " +
                              "INNER JOIN " + contactTable + " WITH (NOLOCK) ON SxReservationContacts.ContactID=" + contactTable + ".ContactID " +
                              "WHERE SdReservations.WebResNumber=" + Utils.SQLString(pWebreference, false) +
                              " AND (TRIM(ISNULL(SdContacts.FirstName,'') + ' ' + ISNULL(SdContacts.LastName,'')) LIKE '%' + @Name + '%')";
                    }

                    using (SqlCommand command = new SqlCommand(sql, conn))
                    {
                        // @Name is bound in both branches, but only the name query refers to it.
                        command.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar).Value = pName ?? string.Empty;
                        conn.Open();
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                resultId = Utils.SQLGetId(reader, 0);
                                pReservationID = Utils.SQLGetId(reader, 1);
                                pDisplayName = Utils.SQLGetString(reader, 2);
                                // Trimming removes the leading space left when the first name is
                                // empty, since the query joins the names with a space.
                                if (!string.IsNullOrEmpty(pDisplayName))
                                {
                                    pDisplayName = pDisplayName.Trim();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Swallowing the error here means callers see the same -1 as for a reservation
                // that was not found.
                Utils.WriteLog(exc, Utils.LogType.Error);
            }
            return resultId;
        }

        /// <summary>
        /// Returns the loaded contact whose id equals the reservation's mContactID. Falls back to
        /// the first loaded contact when none matches, and returns null when no contacts are
        /// loaded.
        /// </summary>
        public SdlContact GetMainContact()
        {
            if ((this.mContacts == null) || (this.mContacts.Count <= 0))
            {
                return null;
            }
            for (int i = 0; i < this.mContacts.Count; i++)
            {
                if (this.mContacts[i].ContactID == this.mContactID)
                {
                    return this.mContacts[i];
                }
            }
            return this.mContacts[0];
        }

        /// <summary>
        /// Builds one GuestInfo per contact linked to the reservation through
        /// SxReservationContacts. Returns an empty list, not null, for a non-positive id or when
        /// there are no contacts.
        /// </summary>
        public static System.Collections.Generic.List<Structs.GuestInfo> GetContactsArray(int pResID)
        {
            System.Collections.Generic.List<Structs.GuestInfo> infoList = new System.Collections.Generic.List<Structs.GuestInfo>();
            if (pResID <= 0)
            {
                return infoList;
            }
            Structs.GuestInfo info;
            System.Data.SqlClient.SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                // The title join is an inner join, so contacts without a matching title row are
                // left out. Under SQL Server's default null handling, a NULL title name or last
                // name makes the whole name NULL, while a missing first name is replaced by ''.
                string sql = @"SELECT (" + SdlCache.GetSharedTableName("SdlTitles") + ".Name + ' ' + isnull(" + SdlCache.GetSharedTableName("SdContacts") + ".Firstname,'') + ' ' + " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname)" +
                      ",TelNumberCell,TelNumberHome,ContactText1ID,ContactText2ID,CarRegistration1,CarRegistration2,EmailAddress" +
                      ",(SELECT TOP 1 " + SdlCache.GetSharedTableName("SlCountries") + ".Name FROM " + SdlCache.GetSharedTableName("SlCountries") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SlCountries") + ".CountryID = " + SdlCache.GetSharedTableName("SdContacts") + ".CountryID) " +
                      "FROM " + SdlCache.GetSharedTableName("SdContacts") + " INNER JOIN " + SdlCache.GetSharedTableName("SdlTitles") + " ON " + SdlCache.GetSharedTableName("SdContacts") + ".TitleID=" + SdlCache.GetSharedTableName("SdlTitles") + ".TitleID " +
                      "INNER JOIN SxReservationContacts ON " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SxReservationContacts.ContactID WHERE SxReservationContacts.ReservationID=" + pResID.ToString();
                conn.Open();
                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sql, conn);
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    info = new Structs.GuestInfo();
                    info.Name = SBase.Utils.SQLGetString(reader, 0);
                    info.Cell = SBase.Utils.SQLGetString(reader, 1);
                    info.Tel = SBase.Utils.SQLGetString(reader, 2);
                    // The two contact-text ids are turned into names by separate lookups for each
                    // guest row.
                    info.ContactText1 = SdlContactText1s.GetContactText1Name(SBase.Utils.SQLGetId(reader, 3));
                    info.ContactText2 = SdlContactText2s.GetContactText2Name(SBase.Utils.SQLGetId(reader, 4));
                    info.CarReg1No = SBase.Utils.SQLGetString(reader, 5);
                    info.CarReg2No = SBase.Utils.SQLGetString(reader, 6);
                    info.Email = SBase.Utils.SQLGetString(reader, 7);
                    info.Nationality = SBase.Utils.SQLGetString(reader, 8);
                    infoList.Add(info);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception exc)
            {
                conn.Close();
                throw new Exception(exc.Message, exc);
            }
            return infoList;
        }
    }
}
