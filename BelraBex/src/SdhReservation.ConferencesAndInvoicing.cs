/*
 * Reads and updates single columns of SdReservations rows, follows the links between the rows of a
 * conference, and turns uninvoiced transactions into invoices. Most database methods open a fresh
 * connection from Utils.newConnection and run one SQL statement built by concatenating integer
 * IDs. They read at most one value, close the connection, and wrap any failure in a new Exception
 * with a short message. Rows that share a Conf_ReservationID form one conference: IsConference
 * marks the header row, IsConfRoom marks venue rows, and a row whose Group_ReservationID equals
 * its own ReservationID is a group master. The three InvoiceAll methods share one loop that reads
 * a stored procedure's rows in order and saves the current SdhInvoice whenever the grouping key
 * changes, so rows of one folio must arrive next to each other or that folio is split over several
 * invoices.
 */
using System;
using System.Linq;
using SBase;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;


namespace BelraBex
{
    public partial class SdhReservation
    {
        /// <summary>
        /// Clears the auto-cancel date of one reservation and sets IsAutoCancel to pIsAutoCancel in
        /// the same UPDATE. Returns true only when at least one row matched pResID, so an unknown
        /// ID gives false rather than an exception.
        /// </summary>
        public static bool CancelAutoCancelDate(int pResID, bool pIsAutoCancel)
        {
            bool res = false;
            string vQueryStr = String.Empty;
            try
            {
                using (SqlConnection Con = Utils.newConnection())
                {
                    // AutoCancelDate is cleared by setting it to NULL, which readers load as
                    // DateTime.MaxValue, "no auto-cancel date".
                    string query = "UPDATE SdReservations SET AutoCancelDate=@AutoCancelDate, IsAutoCancel=" + Utils.SQLBoolean(pIsAutoCancel)
                        + " WHERE ReservationID = " + pResID.ToString();
                    Con.Open();
                    using (SqlCommand cmd = new SqlCommand(query, Con))
                    {
                        // DBNull.Value on a typed parameter writes SQL NULL; leaving Value as a C#
                        // null would count as a missing parameter value in SqlClient and the
                        // command would fail.
                        cmd.Parameters.Add("@AutoCancelDate", System.Data.SqlDbType.DateTime).Value = DBNull.Value;
                        if (cmd.ExecuteNonQuery() > 0)
                        {
                            res = true;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Errors are written to the log at Error level before being rewrapped, so a
                // failure leaves both a log entry and an exception for the caller.
                Utils.WriteLog(Ex, Utils.LogType.Error);
                throw new Exception("Could not Update Reservation details", Ex);
            }
            return res;
        }

        /// <summary>
        /// Returns the ProductID of a venue row (IsConfRoom true) in conference pReservationID, or
        /// -1 when the conference has no venue row. TOP 1 has no ORDER BY, so when several venue
        /// rows exist the database decides which product comes back.
        /// </summary>
        public static int GetFirstVenueProductIDFromConference(int pReservationID)
        {
            int productID = -1;
            SqlConnection Con = Utils.newConnection();

            try
            {
                SqlCommand command = new SqlCommand("SELECT TOP 1 ProductID FROM SdReservations WHERE IsConfRoom = "
                                        + Utils.SQLBoolean(true) + " AND Conf_ReservationID = " + pReservationID.ToString(), Con);
                Con.Open();
                SqlDataReader Reader = command.ExecuteReader();
                if (Reader.Read())
                {
                    productID = Utils.SQLGetId(Reader, 0);
                }
                Reader.Close();
                command.Connection.Close();
            }
            catch (Exception Ex)
            {
                // On success the connection is closed through command.Connection, which is this
                // same Con object; only the error path closes it by name.
                Con.Close();
                throw new System.Exception("Could not load the account details", Ex);
            }


            return productID;
        }

        /// <summary>
        /// Looks up the name of the account in Agent_AccountID through the shared accounts table,
        /// whose physical name SdlCache.GetSharedTableName supplies. Returns an empty string when
        /// pResID does not exist, when the reservation has no matching account (the inner join
        /// yields no row) or when the name is NULL.
        /// </summary>
        public static string GetPayRespName(int pResID)
        {
            string respNameBuff = "";
            SqlConnection Con = Utils.newConnection();

            try
            {
                SqlCommand command = new SqlCommand("SELECT A.Name FROM SdReservations INNER JOIN " + SdlCache.GetSharedTableName("SdAccounts") + " A"
                    + " ON SdReservations.Agent_AccountID=A.AccountID "
                    + " WHERE ReservationID = " + pResID.ToString(), Con);
                Con.Open();
                SqlDataReader Reader = command.ExecuteReader();
                if (Reader.Read())
                {
                    // Trim removes padding from fixed-width or carelessly entered names, so
                    // callers can compare the result directly.
                    respNameBuff = (Reader.IsDBNull(0)) ? "" : Reader.GetString(0).Trim();
                }
                Reader.Close();
                command.Connection.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new System.Exception("Could not load the account details", Ex);
            }


            return respNameBuff;
        }

        /// <summary>
        /// Builds "Firstname Lastname" for the reservation's ContactID from the shared contacts
        /// table. Under SQL Server's default CONCAT_NULL_YIELDS_NULL setting, a NULL first or last
        /// name makes the whole expression NULL, which this method turns into an empty string
        /// rather than a half name.
        /// </summary>
        public static string GetGuestName(int pResID)
        {
            string guestNameBuff = "";
            SqlConnection Con = Utils.newConnection();

            try
            {
                SqlCommand command = new SqlCommand("SELECT (C.Firstname + ' ' + C.Lastname) "
                    + "FROM SdReservations R INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " C"
                    + " ON R.ContactID=C.ContactID "
                    + " WHERE R.ReservationID = " + pResID.ToString(), Con);
                Con.Open();
                SqlDataReader Reader = command.ExecuteReader();
                if (Reader.Read())
                {
                    guestNameBuff = (Reader.IsDBNull(0)) ? "" : Reader.GetString(0).Trim();
                }
                Reader.Close();
                command.Connection.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new System.Exception("Could not load the guest details", Ex);
            }


            return guestNameBuff;
        }

        /// <summary>
        /// Moves payment responsibility for every reservation of conference pConfID to the given
        /// account and payment contact in a single UPDATE. Nothing is returned, so a conference
        /// with no rows passes silently.
        /// </summary>
        public static void SetAllPayRespID(int pConfID, int pPayRespAccountID, int pPayRespContactID, int pBookContactID)
        {
            string queryString = "";
            SqlConnection Con = Utils.newConnection();

            try
            {
                queryString = "UPDATE SdReservations SET Agent_AccountID=" + Utils.SQLSetIdStr(pPayRespAccountID)
                + ",Payment_ContactID=" + Utils.SQLSetIdStr(pPayRespContactID);
                // Only when pPayRespAccountID is negative is the booking ContactID rewritten as
                // well. Example: account -1 with booking contact 7 sets Agent_AccountID,
                // Payment_ContactID and ContactID on each row, while account 55 sets the first two
                // and leaves ContactID unchanged.
                if (pPayRespAccountID < 0)
                    queryString = queryString + ",ContactID=" + Utils.SQLSetIdStr(pBookContactID);
                queryString = queryString + " WHERE Conf_ReservationID=" + pConfID.ToString();
                SqlCommand command = new SqlCommand(queryString, Con);
                Con.Open();
                command.ExecuteNonQuery();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                // Failures are logged under the Audit log type, not Error, before they are
                // rewrapped.
                Utils.WriteLog(Ex, Utils.LogType.Audit);
                throw new System.Exception("Could not change the reservation responsibility", Ex);
            }
        }

        /// <summary>
        /// Marks IntChecked on every listed reservation with one UPDATE. An empty list returns
        /// false without touching the database, because "IN ( )" is not valid SQL. Otherwise the
        /// method returns true when at least one row changed. A null list throws on Count before
        /// the try, so that exception is neither logged nor wrapped.
        /// </summary>
        public static bool SetWebChecked(List<int> pResIDs)
        {
            if (pResIDs.Count <= 0)
                return false;
            bool res = false;
            string queryString = "";
            try
            {
                queryString = "UPDATE SdReservations SET IntChecked=" + Utils.SQLBoolean(true) + " WHERE ReservationID IN ( ";
                // Example: [4, 9, 12] produces "WHERE ReservationID IN ( 4 , 9 , 12 )". A repeated
                // ID does no harm, because IN matches each row only once.
                for (int i = 0; i < pResIDs.Count; i++)
                {
                    if (i > 0)
                        queryString += " , ";
                    queryString += pResIDs[i].ToString();
                }
                queryString += " )";

                using (SqlConnection Con = Utils.newConnection())
                {
                    using (SqlCommand command = new SqlCommand(queryString, Con))
                    {
                        Con.Open();
                        res = command.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception Ex)
            {
                Utils.WriteLog(Ex, Utils.LogType.Audit);
                throw new System.Exception("Could not change the web reservations", Ex);
            }
            return res;
        }

        /// <summary>
        /// Caller must make sure that the reservation is an actual reservationID, not a conferenceID
        /// </summary>
        /// <param name="pResID"></param>
        public static void SetWebChecked(int pResID)
        {
            // The connection is opened before the try, so a failure to connect reaches the caller
            // as the original exception, unlogged. The row count is ignored, so an unknown pResID
            // also passes silently.
            SqlConnection Con = Utils.newConnection();
            Con.Open();

            try
            {
                SqlCommand command = new SqlCommand("UPDATE SdReservations SET IntChecked=" + Utils.SQLBoolean(true) + " WHERE ReservationID=" + pResID.ToString(), Con);
                command.ExecuteNonQuery();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                Utils.WriteLog(Ex, Utils.LogType.Audit);
                throw new System.Exception("Could not change the web reservation", Ex);
            }
        }

        /// <summary>
        /// Sets the CommissionRecalc flag of one reservation. An unknown pResID updates nothing and
        /// reports nothing, and errors are rewrapped without logging.
        /// </summary>
        public static void SetCommissionRecalc(int pResID, bool pMayRecalc)
        {
            SqlConnection Con = Utils.newConnection();
            try
            {
                string query = "UPDATE SdReservations SET CommissionRecalc=" + Utils.SQLBoolean(pMayRecalc)
                    + " WHERE ReservationID=" + pResID.ToString();
                Con.Open();
                SqlCommand Command = new SqlCommand(query, Con);
                Command.ExecuteNonQuery();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new System.Exception("Could not change the commission setting for the reservation", Ex);
            }
        }

        /// <summary>
        /// Sets CCReported on every reservation at venue pVenueID that carries web reservation
        /// number pWebresNumber, and returns true if any row changed.
        /// </summary>
        public static bool SetCCReported(string pWebresNumber, int pVenueID)
        {
            bool res = false;
            try
            {
                using (SqlConnection Con = Utils.newConnection())
                {
                    using (SqlCommand Command = new SqlCommand("UPDATE SdReservations SET CCReported = " + Utils.SQLBoolean(true)
                                + " WHERE WebResNumber = @WebResNumber AND VenueID = " + pVenueID.ToString(), Con))
                    {
                        // The number is sent as a parameter. A null number becomes an empty
                        // string, so it matches only rows whose WebResNumber is empty and never
                        // rows where the column is NULL.
                        Command.Parameters.AddWithValue("@WebResNumber", pWebresNumber ?? String.Empty);
                        Con.Open();
                        res = (Command.ExecuteNonQuery() > 0);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new System.Exception("Could not Set Credit Card Reported", Ex);
            }

            return res;
        }

        /// <summary>
        /// Returns the Group_ReservationID stored on the reservation rather than a yes/no answer: 0
        /// when pResID does not exist, -1 when the column is NULL, otherwise the group master's ID.
        /// A group master returns its own ID, matching the Group_ReservationID=ReservationID
        /// filters used further down.
        /// </summary>
        public static int IsGroupBooking(int pResID)
        {
            int groupResID = 0;
            SqlConnection Con = Utils.newConnection();

            try
            {
                SqlCommand command = new SqlCommand("SELECT Group_ReservationID FROM SdReservations WHERE ReservationID = " + pResID.ToString(), Con);
                Con.Open();
                SqlDataReader Reader = command.ExecuteReader();
                if (Reader.Read())
                {
                    groupResID = (Reader.IsDBNull(0)) ? -1 : Reader.GetInt32(0);
                }
                Reader.Close();
                command.Connection.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new System.Exception("Could not load the guest details", Ex);
            }

            return groupResID;
        }

        /// <summary>
        /// Column list shared by the selectQueryString overloads. Any code that reads the result by
        /// ordinal depends on this order, so inserting or moving a column shifts every later
        /// position and the reading code has to change with it.
        /// </summary>
        static private string getQueryString()
        {
            // The correlated subquery reads ChargeMaster from the row whose ReservationID equals
            // this row's Conf_ReservationID, so each row also carries its conference's value. That
            // value is NULL when the row has no conference or the conference row is missing.
            return
	                "SELECT ReservationID,ReservationTypeID,VenueID,ContactID,Other_AccountID,Agent_AccountID,Group_ReservationID,UserID,"
	                + "ProductID,ReferalID,RateNameID,ReservationStatusID,DateCreated,DateArrival,DateDepart,Adults,Child1,Child2,Child3,"
	                + "DepositAmount,GroupName,VATRegNo,WebResNumber,Attention,Voucher,Remarks,ETA,ETD,DepositPercentage,"
	                + "SpecialColor,TempStorage,ColForeR,ColForeG,ColForeB,ColBackR,ColBackG,ColBackB,StartTime,"
	                + "EndTime,IsActive,Is24Hours,AgentAsked,GuestPays,IsConverted,"
	                + "IgnoreAuto,Account_ContactID,CancelDate,CancelReason,Cancel_UserID,NoMove,"
	                + "UserField1,UserField2,UserField3,MarketCategoryID,"
	                + "Conf_ReservationID,IsConfRoom,IsTentative,ConferenceTypeID,IsConference,CommRecalc,"
	                + "ConfDepositDate,ConfPaymentdate,ConfDepositAmount,ConfPaymentAmount,ConfDepositPercentage,ConfPaymentPercentage,"
	                + "IntChecked,DepositRecalc,Payment_ContactID,BalanceGuest,BalanceCompany,Responsible_UserID,WebGUIDno,WebGroupGUIDno,"
	                + "HoldExpire,DepositDateType,DepositAccType,DepositLessComm,DepositNoDays,ChargeMaster,ReservationReasonID,"
	                + "NoShow,AcceptPrice,CommissionRecalc,DepositDate,DisableMovingRooms,DisableADdates,CRSFolio,InternationalGroundHandler,LocalGroundHandler,"
	                + "PricePerdayChild1,PricePerdayChild2,PricePerdayChild3,PricePerdayExtraAdult,PricePerdaySingle,PricePerdayUnit,AccomodationTotal,"
                    + "Agent2_AccountID,CRS_GroupID,CRS_MustCancell,AutomateGroupCharges,PricePerDaySharing,CreatedBy,ChannelID,"
                    + "NoChargeChild1,NoChargeChild2,NoChargeChild3,NoChargeSingleAdult,NoChargeSharingAdult,NoChargeExtraAdult,NoChargeUnitPrice,"
                    + "DisableCancelRooms,DisableSplitRooms,DisableRemoveFromGroup,CreatedByPMS,POSBlock,CustomRateID,"
                    + "RateTotal,IntTourOperatorID,CreatedVersion,FromVenueID,"
                    + "OnlineCommissionPerc,OnlineCommissionAmount,OnlineDepositTotal,OnlineCommissionDeducted,FromOwnWebsite,"
                    + "SurveyManualControl,SurveyUploaded,"
                    + "CustomDeposit,ForceLongStayRule,ExcludeCommission,ReservationText3ID,CurrencyRate,CurrencyDateTime,Split_ReservationID,"
                    + "(SELECT R.ChargeMaster FROM SdReservations R WHERE R.ReservationID=SdReservations.Conf_ReservationID),"
                    + "KeyCardCreated,ExcludeLocalPricePDF,AutoCancelDate,IsAutoCancel,HasVirtualCardPayment "
                    + "FROM SdReservations ";
        }

        static private string selectQueryString(int pResID)
        {
            // The leading space keeps WHERE apart from the table name, even though the column list
            // already ends with one.
            return getQueryString() + " WHERE ReservationID=" + pResID.ToString();
        }

        static private string selectQueryString(Guid pWebGUID)
        {
            // Guid.ToString uses the hyphenated "D" format, and the value is quoted so that
            // WebGUIDno is compared as text in that form.
            return getQueryString() + " WHERE WebGUIDno='" + pWebGUID.ToString() + "'";
        }

        static private string selectQueryString(List<int> pResIDs)
        {
            // Example: [3, 8] yields "WHERE ReservationID IN (3,8)". An empty list yields "IN ()",
            // which SQL Server rejects, so callers must pass at least one ID.
            return getQueryString() + " WHERE ReservationID IN (" + string.Join(",", pResIDs.Select(x => x.ToString()).ToArray()) + ")";
        }

        /// <summary>
        /// Finds the header row (IsConference true) of conference ConfResID and returns its
        /// ReservationID, or -1 when there is none. The while loop keeps overwriting res, so if
        /// several header rows exist, the last one read wins and the database's row order decides
        /// which that is.
        /// </summary>
        public static int GetConferenceReservationID(int ConfResID)
        {
            int res = -1;
            SqlConnection Con = Utils.newConnection();
            try
            {
                string queryString = "SELECT ReservationID FROM SdReservations WHERE Conf_ReservationID=" + ConfResID.ToString()
                                        + " AND IsConference=" + Utils.SQLBoolean(true);
                Con.Open();
                SqlCommand Command = new SqlCommand(queryString, Con);
                SqlDataReader Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    res = Utils.SQLGetId(Reader, 0);
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not get reservationID", Ex);
            }
            return res;
        }

        /// <summary>
        /// Does the reverse of GetConferenceReservationID: returns the Conf_ReservationID stored on
        /// a reservation, or -1 when pReservationID does not exist.
        /// </summary>
        public static int GetConferenceID(int pReservationID)
        {
            int res = -1;
            SqlConnection Con = Utils.newConnection();
            try
            {
                string queryString = "SELECT Conf_ReservationID FROM SdReservations WHERE ReservationID=" + pReservationID.ToString();
                Con.Open();
                SqlCommand Command = new SqlCommand(queryString, Con);
                SqlDataReader Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    res = Utils.SQLGetId(Reader, 0);
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not get reservationID", Ex);
            }
            return res;
        }

        /// <summary>
        /// Reads ConferenceTypeID from the header row of conference ConfResID, or returns -1 when
        /// there is no header row. As in GetConferenceReservationID, the last row read wins.
        /// </summary>
        public static int GetConferenceTypeID(int ConfResID)
        {
            int res = -1;
            SqlConnection Con = Utils.newConnection();
            try
            {
                string queryString = "SELECT ConferenceTypeID FROM SdReservations WHERE Conf_ReservationID=" + ConfResID.ToString() 
                                        + " AND IsConference=" + Utils.SQLBoolean(true);
                Con.Open();
                SqlCommand Command = new SqlCommand(queryString, Con);
                SqlDataReader Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    res = Utils.SQLGetId(Reader, 0);
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not get Conference Type ID", Ex);
            }
            return res;
        }

        /// <summary>
        /// Returns the ReservationStatusID of one reservation, or -1 when the ID does not exist.
        /// </summary>
        public static int GetReservationStatusID(int pResID)
        {
            int res = -1;
            SqlConnection Con = Utils.newConnection();
            try
            {
                string queryString = "SELECT ReservationStatusID FROM SdReservations WHERE ReservationID=" + pResID.ToString();
                Con.Open();
                SqlCommand Command = new SqlCommand(queryString, Con);
                SqlDataReader Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    res = Utils.SQLGetId(Reader, 0);
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not get Reservation Status ID", Ex);
            }
            return res;
        }

        /// <summary>
        /// Totals the charges posted to conference confID at the active venue. Cancelled
        /// transactions (Cancel_TransactionID set) and payments (PaymentTypeID set) are left out.
        /// Returns 0 for a non-positive confID and also when nothing matches, because SUM over no
        /// rows yields NULL.
        /// </summary>
        public static decimal CalcChargesOnConference(int confID)
        {
            object buff;
            decimal value = 0;
            SqlConnection Con = Utils.newConnection();
            if(confID <=0)
                return 0;
            try
            {
                Con.Open();
                // The venue filter comes from SdlCache.ActiveVenue at call time, so the same
                // conference can give different totals depending on which venue is active.
                SqlCommand command = new SqlCommand("SELECT SUM(Amount) FROM SdTransactions WHERE Conf_ReservationID=" + confID.ToString()
                                                    + " AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString()
                                                    + " AND Cancel_TransactionID IS NULL AND PaymentTypeID IS NULL", Con);
                buff = command.ExecuteScalar();
                Con.Close();
                // ExecuteScalar returns DBNull.Value for the NULL sum. The cast is an unboxing, so
                // it holds only while Amount sums to a decimal; any other SQL type would throw
                // InvalidCastException, which is then rewrapped below.
                if (buff != DBNull.Value)
                    value = (decimal)buff;
                
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not calculate value", Ex);
            }
            return value;
        }

        /// <summary>
        /// Returns GroupName from the first row of conference pConfID that the database returns.
        /// The result is an empty string for a non-positive ID, a conference with no rows or a NULL
        /// name. If rows of one conference carry different names, there is no ORDER BY to decide
        /// which name is returned.
        /// </summary>
        public static string GetConferenceName(int pConfID)
        {
            string name = "";
            SqlConnection Con = Utils.newConnection();
            if(pConfID <=0)
                return "";
            try
            {
                string queryString = "SELECT GroupName FROM SdReservations WHERE Conf_ReservationID=" + pConfID.ToString();
                Con.Open();

                SqlCommand command = new SqlCommand(queryString, Con);
                SqlDataReader Reader = command.ExecuteReader();
                if (Reader.Read())
                {
                    name = (Reader.IsDBNull(0)) ? "" : Reader.GetString(0);
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new System.Exception("Could not get name", Ex);
            }

            return name;
        }

        /// <summary>
        /// Loads the accommodation group master of conference pConfID: an active row that is its
        /// own group master and is neither a venue row nor the conference header. Returns null when
        /// there is no such row.
        /// </summary>
        public static SdhReservation GetConfMasterAccom(int pConfID)
        {
            SdhReservation res = null;
            int id = -1;
            SqlConnection Con = Utils.newConnection();

            try
            {
                string queryString = "SELECT ReservationID FROM SdReservations WHERE Group_ReservationID=ReservationID"
                    + " AND Conf_ReservationID=" + pConfID.ToString() + " AND IsConfRoom=" + Utils.SQLBoolean(false)
                    + " AND IsConference=" + Utils.SQLBoolean(false) + " AND IsActive=" + Utils.SQLBoolean(true);
                Con.Open();

                SqlCommand command = new SqlCommand(queryString, Con);
                SqlDataReader Reader = command.ExecuteReader();
                if (Reader.Read())
                {
                    id = Utils.SQLGetId(Reader, 0);
                }
                Reader.Close();
                Con.Close();
                // The full SdhReservation is built only after the reader and connection are
                // closed. An ID of zero or below counts as not found.
                if (id > 0)
                    res = new SdhReservation(id);

            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new System.Exception("Could not get Reservation", Ex);
            }

            return res;
        }


        /// <summary>
        /// Returns the RateNameID of one reservation, or -1 when the ID does not exist.
        /// </summary>
        public static int GetRateNameID(int pReservationID)
        {
            int res = -1;
            SqlConnection Con = Utils.newConnection();
            try
            {
                string queryString = "SELECT RateNameID FROM SdReservations WHERE ReservationID=" + pReservationID.ToString();
                Con.Open();
                SqlCommand Command = new SqlCommand(queryString, Con);
                SqlDataReader Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    res = Utils.SQLGetId(Reader, 0);
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not get RateNameID", Ex);
            }
            return res;
        }

        /// <summary>
        /// Get the Rate Name ID or the Custom Rate ID of a master complimentary conference reservation
        /// </summary>
        /// <param name="pID"></param>
        /// <param name="pRateNameID"></param>
        /// <param name="pCustomRateID"></param>
        /// <param name="pIsComplimentary"></param>
        /// <param name="pIsVenue"></param>
        public static void GetConfRateIDs(int pID, ref int pRateNameID, out int pCustomRateID, out bool pIsComplimentary, bool pIsVenue)
        {
            // With no matching row, both IDs report -1 and pIsComplimentary reports true. The
            // incoming value of pRateNameID is never read; it is overwritten here.
            pRateNameID = -1;
            pCustomRateID = -1;
            pIsComplimentary = true;
            string queryString;
            SqlConnection Con = Utils.newConnection();
            try
            {
                // if pIsVenue is true, return rate based on venue linked to conference
                // else get the rate for any master accom on the conference
                if (pIsVenue)
                {
                    // Venue branch: takes the first active venue row that is either pID itself or
                    // belongs to conference pID. ReservationTypeID is not selected in this branch.
                    queryString = "SELECT RateNameID, CustomRateID FROM SdReservations WHERE (ReservationID=" 
                        + pID.ToString() + " OR Conf_ReservationID=" + pID.ToString() + ") AND IsConfRoom=" + Utils.SQLBoolean(true) 
                        + " AND IsConference=" + Utils.SQLBoolean(false) + " AND IsActive=" + Utils.SQLBoolean(true);
                }
                else
                {
                    // Accommodation branch: uses the same active group master filter as
                    // GetConfMasterAccom and also reads ReservationTypeID.
                    queryString = "SELECT RateNameID, CustomRateID, ReservationTypeID FROM SdReservations WHERE Group_ReservationID=ReservationID"
                                + " AND Conf_ReservationID=" + pID.ToString() + " AND IsConfRoom=" + Utils.SQLBoolean(false)
                                + " AND IsConference=" + Utils.SQLBoolean(false) + " AND IsActive=" + Utils.SQLBoolean(true);
                }
                Con.Open();
                SqlCommand Command = new SqlCommand(queryString, Con);
                SqlDataReader Reader = Command.ExecuteReader();
                if (Reader.Read())
                {
                    pRateNameID = Utils.SQLGetId(Reader, 0);
                    pCustomRateID = Utils.SQLGetId(Reader, 1);
                    // pIsComplimentary is set only in the accommodation branch, where it is true
                    // exactly when ReservationTypeID reads as 1. For example, type 1 gives true
                    // and type 3 gives false. In the venue branch the flag keeps its default of
                    // true.
                    if (!pIsVenue)
                    {
                        pIsComplimentary = (Utils.SQLGetId(Reader, 2) == 1);
                    }
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not get RateNameID(s)", Ex);
            }
        }

        /// <summary>
        /// Creates invoices for every uninvoiced POS transaction that UnInvoicedPOSTrans returns
        /// for the date range. Consecutive rows with the same account ID and reservation string
        /// share one invoice, dated with the last row of that group. Always returns true; on
        /// failure the error is logged at Error level and rethrown wrapped.
        /// </summary>
        public static bool InvoiceAllPOSHistory(DateTime pStartDate, DateTime pEndDate, int pActiveUserID)
        {
            int transID, accID;
            string resID;
            int preAcc = 0;
            string preRes = "";
            DateTime preAmDate = DateTime.Now;
            string invNum;
            SdhInvoice Inv = new SdhInvoice();
            SqlConnection Con = Utils.newConnection();
            try
            {
                Con.Open();
                SqlCommand Obj = new SqlCommand("UnInvoicedPOSTrans", Con);
                // Both bounds are cut to midnight before being passed in; whether the end day is
                // included is decided inside the procedure.
                Obj.Parameters.Add("@StartDate", System.Data.SqlDbType.DateTime).Value = pStartDate.Date;
                Obj.Parameters.Add("@EndDate", System.Data.SqlDbType.DateTime).Value = pEndDate.Date;
                // A CommandTimeout of 0 removes the time limit, so a long history run is not cut
                // off part way.
                Obj.CommandTimeout = 0;
                Obj.CommandType = CommandType.StoredProcedure;
                SqlDataReader Reader = Obj.ExecuteReader();
                while (Reader.Read())
                {
                    transID = Utils.SQLGetId(Reader, 0);
                    accID = Utils.SQLGetId(Reader, 1);
                    // Here the reservation key is read as a string, unlike the integer keys in the
                    // other two invoicing loops.
                    resID = Utils.SQLGetString(Reader, 2);
                    DateTime amDate = Utils.SQLGetDateTime(Reader, 3);
                    //If next row is a different reservation... Save the current invoice
                    if (preAcc > 0 || !String.IsNullOrEmpty(preRes))
                    {
                        // Example trace with rows (acc 5, res ""), (5, ""), (0, "R1"): the first
                        // two rows go on one invoice; at the third row the account changes, so
                        // that invoice is saved with the comment "Cash Sale - 5" and a new one
                        // starts. The guard above skips this comparison while both previous keys
                        // are still empty, as on the first row.
                        if (preAcc != accID || preRes != resID)
                        {
                            if (Inv.Transactions != null)
                            {
                                // The comment names the account when there is one and otherwise
                                // the reservation string.
                                Inv.Comments = "Cash Sale - " + (preAcc > 0 ? preAcc.ToString() : preRes);
                                Inv.SaveInvoice(pActiveUserID, preAmDate, out invNum);
                                // A new SdhInvoice takes the next group, so rows after the key
                                // change never join the invoice that was just saved.
                                Inv = new SdhInvoice();
                            }
                        }
                    }
                    preAcc = accID;
                    preRes = resID;
                    preAmDate = amDate;
                    // The current row is added after any save, so it always opens or continues the
                    // group for its own key.
                    Inv.AddTransaction(transID);
                }
                //Save Last Invoice
                if (Inv.Transactions != null)
                {
                    // Saves only happen when the key changes, so the last group is still unsaved
                    // when the loop ends and is saved here with the last row's keys.
                    Inv.Comments = "Cash Sale - " + (preAcc > 0 ? preAcc.ToString() : preRes);
                    Inv.SaveInvoice(pActiveUserID, preAmDate, out invNum);
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Utils.WriteLog(Ex, Utils.LogType.Error);
                Con.Close();
                throw new Exception("Could not create invoices", Ex);
            }
            return true;
        }

        /// <summary>
        /// Uses the same grouping loop as InvoiceAllPOSHistory over UnInvoicedTrans for pInvDate.
        /// The key is the triple of reservation, account and contact, and each saved invoice is
        /// stamped with those three IDs and the comment "Folio &lt;reservation&gt;". Always returns
        /// true; errors are rewrapped without logging.
        /// </summary>
        public static bool InvoiceAllHistory(DateTime pInvDate, int pActiveUserID)
        {
            int transID, accID, resID, conID;
            int preAcc = 0, preRes = 0, preCon = 0;
            DateTime preAmDate = DateTime.Now;
            string invNum;
            SdhInvoice Inv = new SdhInvoice();

            SqlConnection Con = Utils.newConnection();
            try
            {
                Con.Open();
                SqlCommand Obj = new SqlCommand("UnInvoicedTrans", Con);
                Obj.Parameters.Add("@InvoiceDate", System.Data.SqlDbType.DateTime).Value = pInvDate.Date;
                Obj.CommandTimeout = 0;
                Obj.CommandType = CommandType.StoredProcedure;
                SqlDataReader Reader = Obj.ExecuteReader();
                while (Reader.Read())
                {
                    transID = Utils.SQLGetId(Reader, 0);
                    resID = Utils.SQLGetId(Reader, 1);
                    accID = Utils.SQLGetId(Reader, 2);
                    conID = Utils.SQLGetId(Reader, 3);
                    DateTime amDate = Utils.SQLGetDateTime(Reader, 4);
                    //If next row is a different folio... Save the current invoice
                    if (preRes > 0)
                    {
                        // The comparison runs only once preRes is positive, so leading rows with a
                        // non-positive reservation ID are gathered into the first real folio's
                        // invoice. Example: (res 10, acc 0, con 4), (10, 0, 4), (10, 7, 4) gives
                        // two invoices for folio 10, one for the contact-only rows and one for
                        // account 7.
                        if (preAcc != accID || preRes != resID || preCon != conID)
                        {
                            if (Inv.Transactions != null)
                            {
                                // The IDs are taken from the previous row's values, because the
                                // current row already belongs to the next folio.
                                Inv.ReservationID = preRes;
                                Inv.AccountID = preAcc;
                                Inv.ContactID = preCon;
                                Inv.Comments = "Folio " + Inv.ReservationID.ToString();
                                Inv.SaveInvoice(pActiveUserID, preAmDate, out invNum);
                                Inv = new SdhInvoice();
                            }
                        }
                    }
                    preAcc = accID;
                    preRes = resID;
                    preCon = conID;
                    preAmDate = amDate;
                    // preAmDate tracks the latest row, so each invoice is saved with the date of
                    // its final transaction.
                    Inv.AddTransaction(transID);
                }
                //Save Last Invoice
                if (Inv.Transactions != null)
                {
                    // Saves the final folio, which no key change triggered.
                    Inv.ReservationID = preRes;
                    Inv.AccountID = preAcc;
                    Inv.ContactID = preCon;
                    Inv.Comments = "Folio " + Inv.ReservationID.ToString();
                    Inv.SaveInvoice(pActiveUserID, preAmDate, out invNum);
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not create invoices", Ex);
            }

            return true;
        }

        /// <summary>
        /// Applies the same folio grouping as InvoiceAllHistory to the cancellation-fee
        /// transactions that UnInvoicedCancellationFees returns from pDate. Errors are rewrapped
        /// without logging.
        /// </summary>
        public static bool InvoiceAllHistoryCancellationFees(DateTime pDate, int pActiveUserID)
        {
            // Only calendar days are compared, so any time today still runs. A future date returns
            // true at once without touching the database.
            if (pDate.Date > DateTime.Now.Date)
                return true;
            
            int transID, accID, resID, conID;
            int preAcc = 0, preRes = 0, preCon = 0;
            DateTime preAmDate = DateTime.Now;
            string invNum;
            SdhInvoice Inv = new SdhInvoice();

            SqlConnection Con = Utils.newConnection();
            SqlDataReader Reader;
            try
            {
                Con.Open();
                SqlCommand Obj = new SqlCommand("UnInvoicedCancellationFees", Con);
                // Only a start date is passed; the procedure decides where the range ends.
                Obj.Parameters.Add("@StartDate", System.Data.SqlDbType.DateTime).Value = pDate.Date;
                Obj.CommandTimeout = 0;
                Obj.CommandType = CommandType.StoredProcedure;
                Reader = Obj.ExecuteReader();
                while (Reader.Read())
                {
                    transID = Utils.SQLGetId(Reader, 0);
                    resID = Utils.SQLGetId(Reader, 1);
                    accID = Utils.SQLGetId(Reader, 2);
                    conID = Utils.SQLGetId(Reader, 3);
                    DateTime amDate = Utils.SQLGetDateTime(Reader, 4);
                    //If next row is a different folio... Save the current invoice
                    if (preRes > 0)
                    {
                        if (preAcc != accID || preRes != resID || preCon != conID)
                        {
                            if (Inv.Transactions != null)
                            {
                                Inv.ReservationID = preRes;
                                Inv.AccountID = preAcc;
                                Inv.ContactID = preCon;
                                Inv.Comments = "Folio " + Inv.ReservationID.ToString();
                                Inv.SaveInvoice(pActiveUserID, preAmDate, out invNum);
                                Inv = new SdhInvoice();
                            }
                        }
                    }
                    preAcc = accID;
                    preRes = resID;
                    preCon = conID;
                    preAmDate = amDate;
                    // The row is added whether or not a save just happened, so no transaction
                    // returned by the procedure is skipped.
                    Inv.AddTransaction(transID);
                }
                //Save Last Invoice
                if (Inv.Transactions != null)
                {
                    Inv.ReservationID = preRes;
                    Inv.AccountID = preAcc;
                    Inv.ContactID = preCon;
                    Inv.Comments = "Folio " + Inv.ReservationID.ToString();
                    // Saves the last folio after the loop, for the same reason as in
                    // InvoiceAllHistory.
                    Inv.SaveInvoice(pActiveUserID, preAmDate, out invNum);
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not create invoices for cancellation fees", Ex);
            }

            return true;
        }

        /// <summary>
        /// Returns product IDs either for quote pReservationID (one per SdQuoteProducts row) or for
        /// the reservation (at most one). IDs of zero or below are skipped, so an empty list means
        /// nothing usable was found. A quote that lists a product twice yields that ID twice.
        /// </summary>
        public static List<int> GetProductID(int pReservationID, bool pIsQoute)
        {
            int id = -1;
            List<int> res = new List<int>();
            string queryString;
            SqlConnection Con = Utils.newConnection();
            try
            {
                if (pIsQoute)
                    queryString = "SELECT ProductID FROM SdQuoteProducts WHERE QuoteID=" + pReservationID.ToString();
                else
                    queryString = "SELECT ProductID FROM SdReservations WHERE ReservationID=" + pReservationID.ToString();
                Con.Open();
                SqlCommand Command = new SqlCommand(queryString, Con);
                SqlDataReader Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    id = Utils.SQLGetId(Reader, 0);
                    if (id > 0)
                        res.Add(id);
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not see if converted", Ex);
            }
            return res;
        }

        /// <summary>
        /// Returns the IsActive flag of one reservation, and true when the reservation does not
        /// exist. GetBoolean throws on a NULL IsActive, and that error surfaces as the wrapped
        /// "Could not get status" exception.
        /// </summary>
        public static bool GetIsActiveStatus(int pReservationID)
        {
            bool res = true;
            SqlConnection Con = Utils.newConnection();
            try
            {
                string queryString = "SELECT IsActive FROM SdReservations WHERE ReservationID=" + pReservationID.ToString();
                Con.Open();
                SqlCommand Command = new SqlCommand(queryString, Con);
                SqlDataReader Reader = Command.ExecuteReader();
                while (Reader.Read())
                {
                    res = Reader.GetBoolean(0);
                }
                Reader.Close();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not get status", Ex);
            }

            return res;
        }


        /// <summary>
        /// Deactivates every reservation in this instance's conference (mConfResID) and records the
        /// cancel date, the cancelling user and the fixed reason "Conference Cancelled". Does
        /// nothing when mConfResID is not positive. Unlike CancelConference, it leaves WebUpdated
        /// as it is and does not call SRSInterface.
        /// </summary>
        public void cancelConference(int pActiveUserID)
        {
            if (mConfResID <= 0)
                return;
            SqlConnection Con = Utils.newConnection();
            try
            {
                string queryStr = "UPDATE SdReservations SET IsActive=" + Utils.SQLBoolean(false) + ",CancelDate=@CancelDate,Cancel_UserID=" + pActiveUserID.ToString()
                    + ",CancelReason=" + Utils.SQLString("Conference Cancelled", true) + " WHERE Conf_ReservationID=" + mConfResID.ToString();
                Con.Open();
                SqlCommand Command = new SqlCommand(queryStr, Con);
                // DateTime.Now.Date drops the time, so CancelDate holds local midnight of the day
                // of cancellation.
                Command.Parameters.Add("@CancelDate", System.Data.SqlDbType.DateTime).Value = DateTime.Now.Date;
                Command.ExecuteNonQuery();
                Con.Close();
            }
            catch (Exception Ex)
            {
                Con.Close();
                throw new Exception("Could not cancel conference reservations", Ex);
            }
        }

        /// <summary>
        /// Runs the same cancellation with a caller-supplied reason and also clears WebUpdated,
        /// then asks SRSInterface.ResendConfReservations to resend the conference. Does nothing
        /// when mConfResID is not positive.
        /// </summary>
        public void CancelConference(string pReason, int pActiveUserID)
        {
            if (mConfResID <= 0)
                return;
            SqlConnection Con = Utils.newConnection();
            try
            {
                string queryStr = "UPDATE SdReservations SET IsActive=" + Utils.SQLBoolean(false) + ",CancelDate=@CancelDate"
                    + ",Cancel_UserID=" + pActiveUserID.ToString() + ",CancelReason=" + Utils.SQLString(pReason, true)
                    + ",WebUpdated=" + Utils.SQLBoolean(false)
                    + " WHERE Conf_ReservationID=" + mConfResID.ToString();
                Con.Open();
                SqlCommand Command = new SqlCommand(queryStr, Con);
                Command.Parameters.Add("@CancelDate", System.Data.SqlDbType.DateTime).Value = DateTime.Now.Date;
                Command.ExecuteNonQuery();
                Con.Close();

                // The resend runs only after the update has succeeded and the connection is
                // closed. If the resend throws, the same handler reports "Could not cancel
                // conference reservations" even though the rows are already cancelled.
                SRSInterface.ResendConfReservations(mConfResID);
            }
            catch (Exception Ex)
            {
                // Closing a connection that is already closed does nothing in SqlClient, so this
                // is harmless when the failure came from the resend.
                Con.Close();
                throw new Exception("Could not cancel conference reservations", Ex);
            }
        }

    }
}
